/*
 * Runs a party status viewer and the last step of a weapon customization screen, all on the shared
 * GameLib state and its scr_hensu array. menu_stat_init sets up the selection fields, loads the
 * member image and registers menu_stat_ctrl, menu_stat_draw and menu_stat_ret through add_menu.
 * Each frame the ctrl method reads joyTrg and joyCnt bits to change the shown member, slide
 * between pages or open the skill view, and the draw method renders the pages, drawing two side by
 * side while a slide is in progress. custom_end writes level, experience and slot values into
 * weapon parameters, consumes the chosen items, rebuilds the weapon list and clamps HP, MP and the
 * item cursor. menu_custom_ret steps back through the custom menu's selection levels.
 */
using System;

public partial class gameSystem {
    // 属性 0..2 のアイコン (属性アイコンは 79 + 属性)
    private int[] job_icon_tbl = { 79, 80, 81 };
    // 見出し 3 つと仲間 0..5 の 5 項目 (3 身長, 4 体重): 文面は失われた、名前不明の印
    private string[] personal_data_idx = fill_tbl(3, "");
    /// <summary>
    /// The e_ tables mirror the tables above them and are read instead whenever gameSystem.japan is
    /// false.
    /// </summary>
    private string[] e_personal_data_idx = fill_tbl(3, "");
    /// <summary>
    /// Rows are indexed by chr_no and columns 0..4. The draw code shows columns 0..2 as texts under
    /// the three headings and columns 3 and 4 as height and weight.
    /// </summary>
    private string[,] personal_data = fill_tbl2(6, fill_tbl(5, "？？？"));
    private string[,] e_personal_data = fill_tbl2(6, fill_tbl(5, "???"));
    /// <summary>
    /// Indexed by chr_no and drawn as the title line of the trust charge page.
    /// </summary>
    private string[] trust_skl_name_str = fill_tbl(6, "？？？");
    private string[] e_trust_skl_name_str = fill_tbl(6, "???");
    // 仲間ごとに 5 行の説明 (chr_no * 5 + 行)
    private string[] trust_skl_str = fill_tbl(6 * 5, "");
    private string[] e_trust_skl_str = fill_tbl(6 * 5, "");

    /// <summary>
    /// Back or cancel handler for the custom menu, chosen by selSys. At level 0 it either leaves
    /// the menu or moves selEqu one step back. At level 3 a selGrp of 0 commits the edit through
    /// custom_end mode 0. Level 7 returns to 6, and every other level returns to 0.
    /// </summary>
    private void menu_custom_ret( GameLib app )
    {
        if ( app.selSys == 0 ) {
            // selEqu 0 is the outermost level, so cancelling here restores the parent selection
            // and removes this menu.
            if ( app.selEqu == 0 ) {
                app.sftKeyChg2 = 0;
                app.genCnt     = 0;
                app.show_chr_sel = 0;
                sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
                app.sub_cock_draw_cancel_flg = 0;
                // The shared fields are reset before kill_menu removes this menu's handlers.
                kill_menu();
            }
            else {
                if ( app.selGrp == 0 ) {
                    app.selEqu--;
                    app.selOpt = 0;
                }
                else {
                    if ( app.selEqu != 0 ) {
                        app.selEqu--;
                    }
                    app.selOpt = 0;
                }
            }
        }
        else if ( app.selSys == 3 ){
            // When selGrp is 0, the customization is applied. Otherwise selEqu is set to 1 and
            // nothing is written.
            if ( app.selGrp == 0 ) {
                custom_end( app, 0 );
            }
            else {
                app.selEqu = 1;
                app.selOpt = 0;
            }
            // Both outcomes of level 3 end back at level 0.
            app.selSys = 0;
        }
        else if ( app.selSys == 7 ) {
            app.selSys = 6;
        }
        else {
            app.selSys = 0;
        }
    }

    private void menu_custom_sub_init( GameLib app )
    {
        // Follows the same registration pattern as menu_stat_init: one control, one draw and one
        // return handler.
        add_menu( menu_custom_sub_ctrl, menu_custom_sub_draw, menu_custom_sub_ret );
    }
    private void menu_custom_sub_ctrl( GameLib app )
    {
    }
    private void menu_custom_sub_draw( GameLib app )
    {
    }
    private void menu_custom_sub_ret( GameLib app )
    {
    }

    /// <summary>
    /// mode 0 applies the level, experience and slot level gains of a customization to the weapon
    /// item_no. Any other mode either deletes a slot, when the cursor entry is 9999, or copies
    /// chosen slots from another weapon. Both paths end by clamping the shown member's HP and MP
    /// and repairing the item cursor.
    /// </summary>
    private void custom_end( GameLib app, int mode )
    {
        int i, k, l, sta_wep, m, ans_wep,set_slot_flg, chg_wep,item_no;
        int wep_base = 0;
        int wep_knd = 0;
        // Item values of 150 and above are looked up directly at scr_hensu[1694 + value - 150].
        // Lower values take the high byte of scr_hensu[1700 + value]. For example, value 152 reads
        // scr_hensu[1696], and value 3 holding 0x1234 gives 0x12 = 18.
        if ( app.have_item_list[ app.itemIdx ] >= 150 ) {
            item_no = app.scr_hensu[ 1694 + ( app.have_item_list[ app.itemIdx ] - 150 ) ];
        }
        else {
            item_no = ( app.scr_hensu[ 1700 + app.have_item_list[ app.itemIdx ] ] >> 8 ) & 255;
        }
        if ( mode == 0 ) {
            // For items of 150 and above, the two values are saved before item_soubi_sub is called
            // with 9999. They are packed and passed back to item_soubi_sub once the parameters
            // have been written.
            if ( app.have_item_list[ app.itemIdx ] >= 150 ) {
                wep_base = app.scr_hensu[ 514 + ( app.have_item_list[ app.itemIdx ] - 150 ) ];
                wep_knd  = app.scr_hensu[ 1694 + ( app.have_item_list[ app.itemIdx ] - 150 ) ];
                item_soubi_sub( app, 0, 9999, app.have_item_list[ app.itemIdx ] - 150, -1, 1, 1 );
            }
            // Once the combined level reaches 999, all experience parts are zeroed, so the
            // experience stored next becomes 0.
            if ( app.custom_base_lv + app.custom_add_lv >= 999 ) {
                app.custom_base_exp = 0;
                app.custom_add_exp = 0;
                app.custom_sub_exp = 0;
            }
            // Parameter 1 holds the level and parameter 0 the net experience, which is base plus
            // added minus subtracted.
            set_wep_param( app, item_no, 1, app.custom_base_lv + app.custom_add_lv );
            set_wep_param( app, item_no, 0, app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp );
            // scr_hensu[1078] keeps the highest combined level reached. trophy_data_chk runs only
            // when that record rises.
            if ( app.scr_hensu[ 1078 ] < app.custom_base_lv + app.custom_add_lv ) {
                app.scr_hensu[ 1078 ] = (short)( app.custom_base_lv + app.custom_add_lv );
                trophy_data_chk( app, 1078 );
            }
            // Each of the four slots keeps its value in parameter 2+i and its kind in 10+i. The
            // gain slot_param_lv[i] is added, but the value never goes past the cap: 25 for kinds
            // 11 and 19, otherwise 100. Example: value 90, gain 15, cap 100 gives k = 10 and a
            // result of 100. A slot already at or above its cap, or with a gain of 0 or less, is
            // left unchanged.
            for ( i = 0; i < 4; i++ ) {
                m = get_wep_param( app, item_no, 2 + i );
                l = get_wep_param( app, item_no, 10 + i );
                ans_wep = 100;
                if ( l == 11 || l == 19 ) {
                    ans_wep = 25;
                }
                if ( app.slot_param_lv[ i ] > 0 && m < ans_wep ) {
                    if ( m + app.slot_param_lv[ i ] > ans_wep ) {
                        k = ans_wep - m;
                    }
                    else {
                        k = app.slot_param_lv[ i ];
                    }
                    set_wep_param( app, item_no, 2 + i, m + k );
                }
            }
            if ( app.have_item_list[ app.itemIdx ] >= 150 ) {
                // Packs the kind's low byte into bits 16..23 above the base's low 16 bits. For
                // example, kind 3 and base 0x0123 give 0x030123.
                wep_base = ( ( wep_knd & 255 ) << 16 ) | ( ( wep_base & 65535 ) );
                item_soubi_sub( app, 0, wep_base, app.scr_hensu[ 269 + app.show_chr ], -1, 1, 1 );
            }
            m = 0;
            chg_wep = 0;
            // Each shop entry with a nonzero buy count is used up. Items below 150 go to
            // del_have_wep_item_list, and items of 150 and above are kept in chg_wep, where the
            // last such entry wins.
            for ( i = 0; i < app.mnuMax; i++ ) {
                if ( app.shop_buy_num_list[ i ] != 0 ) {
                    if ( app.shop_item_list[ i ] < 150 ) {
                        del_have_wep_item_list( app, app.shop_item_list[ i ], 0 );
                    }
                    else {
                        chg_wep = app.shop_item_list[ i ];
                    }
                    m++;
                }
            }
            if ( chg_wep >= 150 ) {
                item_soubi_sub( app, 0, 9999, chg_wep - 150, -1, 0, 2 );
            }
            // Called once after the per-item deletions, with -1 and mode 1.
            del_have_wep_item_list( app, -1, 1 );
            app.selEqu = 1;
            app.selOpt = 0;
            // Rebuilds the weapon list for the shown member so that it reflects the changed
            // parameters.
            wep_list_set( app, app.scr_hensu[ 269 + app.show_chr ] );
        }
        else {
            // The 9999 cursor entry removes slot slot_param_lv[0]. Later slots shift down one
            // place and the last slot is cleared. For example, a value of 1 copies slot 2 into 1
            // and slot 3 into 2, then clears slot 3, because i leaves the loop at 3.
            if ( app.shop_item_list[ app.menu_csr ] == 9999 ) {
                if ( app.have_item_list[ app.itemIdx ] >= 150 ) {
                    wep_base = app.scr_hensu[ 514 + ( app.have_item_list[ app.itemIdx ] - 150 ) ];
                    wep_knd  = app.scr_hensu[ 1694 + ( app.have_item_list[ app.itemIdx ] - 150 ) ];
                    item_soubi_sub( app, 0, 9999, app.have_item_list[ app.itemIdx ] - 150, -1, 1, 1 );
                }
                for ( i = app.slot_param_lv[ 0 ]; i < 3; i++ ) {
                    l = get_wep_param( app, item_no, 10 + i + 1 );
                    set_wep_param( app, item_no, 10 + i, l );
                    l = get_wep_param( app, item_no, 2 + i + 1 );
                    set_wep_param( app, item_no, 2 + i, l );
                }
                set_wep_param( app, item_no, 10 + i, 0 );
                set_wep_param( app, item_no, 2 + i, 0 );
                if ( app.have_item_list[ app.itemIdx ] >= 150 ) {
                    wep_base = ( ( wep_knd & 255 ) << 16 ) | ( ( wep_base & 65535 ) );
                    item_soubi_sub( app, 0, wep_base, app.scr_hensu[ 269 + app.show_chr ], -1, 1, 1 );
                }
                // item_chk runs only after a slot has been removed, with 380 and 0 as its
                // arguments.
                item_chk(app, 380, 0);
            }
            else {
                if ( app.have_item_list[ app.itemIdx ] >= 150 ) {
                    wep_base = app.scr_hensu[ 514 + ( app.have_item_list[ app.itemIdx ] - 150 ) ];
                    wep_knd  = app.scr_hensu[ 1694 + ( app.have_item_list[ app.itemIdx ] - 150 ) ];
                    item_soubi_sub( app, 0, 9999, app.have_item_list[ app.itemIdx ] - 150, -1, 1, 1 );
                }
                // Source weapon for the transfer, worked out the same way as item_no.
                if ( app.shop_item_list[ app.menu_csr ] >= 150 ) {
                    sta_wep = app.scr_hensu[ 1694 + ( app.shop_item_list[ app.menu_csr ] - 150 ) ];
                }
                else {
                    sta_wep = ( app.scr_hensu[ 1700 + app.shop_item_list[ app.menu_csr ] ] >> 8 ) & 255;
                }
                // Here each slot_param_lv entry names a source slot, and a negative entry means
                // unused. Chosen slots are written to consecutive target slots starting at
                // shop_all_price. Example: {2,-1,0,-1} with shop_all_price 1 copies source slot 2
                // into target 1 and source slot 0 into target 2.
                set_slot_flg = 0;
                for ( i = 0; i < 4; i++ ) {
                    if ( app.slot_param_lv[ i ] >= 0 ) {
                        l = get_wep_param( app, sta_wep, 10 + app.slot_param_lv[ i ] );
                        set_wep_param( app, item_no, 10 + app.shop_all_price + set_slot_flg, l );
                        l = get_wep_param( app, sta_wep, 2 + app.slot_param_lv[ i ] );
                        set_wep_param( app, item_no, 2 + app.shop_all_price + set_slot_flg, l );
                        set_slot_flg++;
                    }
                }
                if ( app.have_item_list[ app.itemIdx ] >= 150 ) {
                    wep_base = ( ( wep_knd & 255 ) << 16 ) | ( ( wep_base & 65535 ) );
                    item_soubi_sub( app, 0, wep_base, app.scr_hensu[ 269 + app.show_chr ], -1, 1, 1 );
                }
                // The source item is then consumed in the same way as in mode 0.
                chg_wep = 0;
                if ( app.shop_item_list[ app.menu_csr ] < 150 ) {
                    del_have_wep_item_list( app, app.shop_item_list[ app.menu_csr ], 0 );
                }
                else {
                    chg_wep = app.shop_item_list[ app.menu_csr ];
                }
                if ( chg_wep >= 150 ) {
                    item_soubi_sub( app, 0, 9999, chg_wep - 150, -1, 0, 2 );
                }
                del_have_wep_item_list( app, -1, 1 );
                wep_list_set( app, app.scr_hensu[ 269 + app.show_chr ] );
            }
        }
        // i is the character id of the shown member. Current HP, parameter 6, is lowered to
        // parameter 8 when it is above it; these are the same values that the status page draws as
        // the HP number and its gauge limit.
        i = app.scr_hensu[ 269 + app.show_chr ];
        if ( chr_para_get( app, i, 8 ) < chr_para_get( app, i, 6 ) ) {
            sint_set2( app, app.scr_hensu, 394 + i, 1115 + i, chr_para_get( app, i, 8 ) );
        }
        // MP at scr_hensu[410 + i] is clamped to the sum of three parts, which is the same sum the
        // status page uses as the MP gauge limit.
        if ( app.scr_hensu[ 418 + i ] + app.scr_hensu[ 554 + i ] + app.scr_hensu[ 730 + i ] < app.scr_hensu[ 410 + i ] ) {
            app.scr_hensu[ 410 + i ] = (short)( app.scr_hensu[ 418 + i ] + app.scr_hensu[ 554 + i ] + app.scr_hensu[ 730 + i ] );
        }
        // Pages hold 6 items. When the page start would run past the end of a shrunken list, it
        // snaps to the last full multiple of 6. Example: max 12, start 12 gives 12 / 6 * 6 = 12,
        // which equals max, so the start becomes 6 and itemIdx moves back one. Max 10, start 6
        // gives 6, which is unchanged.
        if ( app.have_item_list_max <= 6 ) {
            app.itemIdxSta = 0;
        }
        else if ( app.itemIdxSta + 6 > app.have_item_list_max ) {
            app.itemIdxSta = ( app.have_item_list_max / 6 ) * 6;
            if ( app.itemIdxSta == app.have_item_list_max ) {
                app.itemIdxSta -= 6;
                app.itemIdx--;
            }
        }
        // Pulls itemIdx back inside the list. When the list is empty, the loop is skipped so
        // itemIdx cannot run below zero.
        while( app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max ) {
            app.itemIdx--;
        }
    }
    /// <summary>
    /// Opens the status menu on party slot 0. selOptSta is set to 1, which starts in page mode,
    /// where ctrl slides pages; 0 means member selection mode.
    /// </summary>
    private void menu_stat_init( GameLib app )
    {
        app.sftKeyChg  = 3;
        app.sftKeyChg2 = 0;
        app.show_chr_sel = 1;    // キャラ変更可能
        app.show_chr     = 0;
        int i = app.scr_hensu[ 269 + app.show_chr ];
        app.selGrp         = 0;
        app.selSys         = 0;
        app.selOpt         = 0;
        app.selOptSta      = 1;
        // The last digit of the clock second minus one, wrapped into 0..9. For example, second 40
        // gives -1, which wraps to 9. menu_stat_draw advances genFlg when the clock reaches that
        // digit.
        app.genCnt         = ( DateTime.Now.Second % 10 ) - 1;
        if ( app.genCnt < 0 ) {
            app.genCnt = app.genCnt + 10;
        }
        app.genFlg         = 0;
        sel_ctrl_init( app, 0, app.selSys, 1 );
        app.sub_cock_draw_cancel_flg = 1;
        menu_stat_img_set( app, i );
        menu_flick_init( app );
        page_window_touch_init( app );
        add_menu( menu_stat_ctrl, menu_stat_draw, menu_stat_ret );
    }

    /// <summary>
    /// Restores the parent menu's selection with selMnu 7 and the current selSys, then deletes
    /// image 4 and clears the portrait timing before kill_menu.
    /// </summary>
    private void menu_stat_ret( GameLib app )
    {
        app.sftKeyChg2 = 0;
        app.selOpt       = 0;
        app.show_chr_sel = 0;
        app.selMnu       = 7;
        sel_ctrl_sub_init( app, 2, app.selSys, 8, 4, 1 );
        image_delete( app, 4 );
        app.sub_cock_draw_cancel_flg = 0;
        app.genFlg     = 0;
        app.genCnt     = 0;
        kill_menu();
    }


    /// <summary>
    /// No input is handled while scr_hensu[305] is 1. The member that was shown at entry is kept in
    /// bf_chr_sel so that any change made this frame reloads the image once.
    /// </summary>
    private void menu_stat_ctrl( GameLib app )
    {
        int i;
        int sel_guard = 0;
        int sel_skl = 0;
        if ( app.scr_hensu[ 305 ] != 1 ) {
            int bf_chr_sel;
            bf_chr_sel = app.show_chr;
            // The shortcut masks are checked only while none of the held bits in 1225 are set. The
            // offsets 8 and 3 turn the returned key index into a 0-based selSys or party slot.
            if ( ( app.joyCnt & 1225L ) == 0 ) {
                if ( ( app.joyTrg & 29360128L ) != 0 ) {
                    i = get_sc_key_idx( app.joyTrg & 29360128L ) - 8;
                    app.selSys = i;
                    sel_ctrl_init( app, 0, app.selSys, 1 );
                    // sel_skl 1 makes the page branch below open the skill view in this same
                    // frame.
                    sel_skl = 1;
                    app.selOptSta = 1;
                }
                else if ( ( app.joyTrg & 4063232L ) != 0 ) {
                    i = get_sc_key_idx( app.joyTrg & 4063232L ) - 3;
                    if ( i != app.show_chr ) {
                        app.show_chr = (sbyte)i;
                        // sel_skl 2 runs the member-change block in this frame even though
                        // selOptSta has just been set to 1.
                        sel_skl = 2;
                    }
                    app.selOptSta = 1;
                }
            }
            // Member selection mode. Bit 128 steps back and bit 64 steps forward through the
            // party, with wraparound. Example: player_max 3 and show_chr 0 step back to -1 + 3 =
            // 2. Bits 1 and 8 return to page mode.
            if ( app.selOptSta == 0 || sel_skl == 2 ) {
                if ( ( app.joyTrg & 128L ) != 0 ) {
                    app.show_chr--;
                    if ( app.show_chr < 0 ) {
                        app.show_chr = (sbyte)( app.show_chr + app.player_max );
                    }
                }
                else if ( ( app.joyTrg & 64L ) != 0 ) {
                    app.show_chr++;
                    if ( app.show_chr >= app.player_max ) {
                        app.show_chr = 0;
                    }
                }
                else if ( ( app.joyTrg & 1L ) != 0 ) {
                    snd_req_sub( app, KEY_DIR_9, 1 );
                    app.selOptSta = 1;
                    app.selSys = 0;
                    sel_ctrl_init( app, 0, app.selSys, 1);
                }
                else if ( ( app.joyTrg & 8L ) != 0 ) {
                    snd_req_sub( app, KEY_DIR_9, 1 );
                    app.selOptSta = 1;
                    app.selSys = 0;
                    sel_ctrl_init( app, 0, app.selSys, 1);
                }
                // Reached after a shortcut pick or a step. It resets selOpt and reloads the image,
                // flick state and page touch state for the new member.
                if ( bf_chr_sel != app.show_chr ) {
                    snd_req_sub( app, KEY_DIR_9, 1 );
                    i = app.scr_hensu[ 269 + app.show_chr ];
                    app.selOpt = 0;
                    menu_stat_img_set( app, i );
                    menu_flick_init( app );
                    page_window_touch_init( app );
                }
            }
            else {
                // The third page, trust charge, exists only while scr_flg[89] is nonzero. The same
                // test sets the page count in menu_stat_draw.
                int max_grp_num = 3;
                if ( app.scr_flg[ 89 ] == 0 ) {
                    max_grp_num = 2;
                }
                // A result of 0 means no flick is active. Results 2 and 3 jump to the first and
                // the last page.
                i = menu_flick_chk( app, app.selGrp, max_grp_num - 1 );
                if ( i == 0 ) {
                    // Returns the tapped page as 1-based. Tapping the page already shown only
                    // resets the touch state.
                    i = page_window_touch_ctrl( app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, max_grp_num, app.selGrp );
                    if ( i > 0 ) {
                        if ( i - 1 != app.selGrp ) {
                            snd_req_sub( app, KEY_DIR_10, 1 );
                            menu_flick_set( app, i - 1, app.selGrp, 1, 0 );
                        }
                        else {
                            page_window_touch_init( app );
                        }
                    }
                }
                else if ( i == 2 ) {
                    menu_flick_set( app, 0, app.selGrp, 1, 1 );
                }
                else if ( i == 3 ) {
                    menu_flick_set( app, max_grp_num - 1, app.selGrp, 1, 1 );
                }
                if ( i == 0 ) {
                    // Only when no flick is active: the select key, or a shortcut this frame,
                    // opens the skill view. Otherwise sel_ctrl moves selSys.
                    if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || sel_skl == 1 ) {
                        snd_req_sub( app, KEY_DIR_10, 1 );
                        menu_stat_skill_init( app );
                        sel_guard = 1;
                    }
                    else {
                        i = app.selSys;
                        app.selSys = sel_ctrl( app );
                        if ( ( app.joyTrg & 1L ) != 0 ) {
                            snd_req_sub( app, KEY_DIR_9, 1 );
                            app.selOptSta = 0;
                        }
                        else if ( ( app.joyTrg & 8L ) != 0 ) {
                            snd_req_sub( app, KEY_DIR_9, 1 );
                            app.selOptSta = 0;
                        }
                        else if ( ( app.joyCnt & 128L ) != 0 || ( app.joyTrg & _KEY_DIR_SC_UP ) != 0 ) {
                            snd_req_sub( app, KEY_DIR_9, 1 );
                            if ( app.selGrp > 0 ) {
                                app.menu_pos_add_x = 0;
                                app.menu_pos_spd_x = 1;
                            }
                            else {
                                menu_flick_set( app, max_grp_num - 1, app.selGrp, 1, 1 );
                            }
                        }
                        else if ( ( app.joyCnt & 64L ) != 0 || ( app.joyTrg & _KEY_DIR_SC_DN ) != 0 ) {
                            snd_req_sub( app, KEY_DIR_9, 1 );
                            if ( app.selGrp < max_grp_num - 1 ) {
                                app.menu_pos_add_x = 0;
                                app.menu_pos_spd_x = -1;
                            }
                            else {
                                menu_flick_set( app, 0, app.selGrp, 1, 1 );
                            }
                        }
                    }
                }
                // menu_flick_ctrl moves the slide forward and may update selGrp. A pending jump
                // index of 0 or more overrides selGrp once and is then cleared to -1, which means
                // no jump is pending.
                i = menu_flick_ctrl( app, ref app.selGrp, 1 );
                if ( i != 0 && app.menu_flick_jump_idx >= 0 ) {
                    app.selGrp = app.menu_flick_jump_idx;
                    app.menu_flick_jump_idx = -1;
                }
            }
        }
    }

    /// <summary>
    /// Draws the status menu from the state that ctrl leaves behind. While menu_pos_add_x is
    /// nonzero, two pages are drawn 960 pixels apart so that they slide together.
    /// </summary>
    private void menu_stat_draw( GameLib app )
    {
        int i, j, k, l, m, chk, img_siz;
        int draw_cnt = 1;
        int draw_num;
        int jump_add = 1;
        int base_x = 480 - 24;
        int base_y = 100;
        int chr_no;
        int chr_bup_ofs_y = 0;
        int chr_bup_add_y = 0;
        int[] chr_bup_ptn             = new int[] {   765, 818, 871, 926, 979  };
        int[][] para_skl_small_tbl    = new int[][] { new int[]{474, 562, 936},   // STR
                                                      new int[]{490, 570, 944},   // VIT
                                                      new int[]{498, 586, 960},   // INT
                                                      new int[]{506, 578, 952} }; // SPD
        string[] para_name_tbl        = new string[] { "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
        string[] e_para_name_tbl      = new string[] { "STR", "VIT", "INT", "SPD" };
        int[] key1_par_y              = new int[]{    426, 434, 442, 450, 458, };
        int[] key2_ptn_col            = new int[]{    0xfffc00, 0xff8caf, 0xfff0};
        int[] key3_ptn                = new int[]{    65};
        int[] key4_ptn                = new int[]{    307};

        chr_no = app.scr_hensu[ 269 + app.show_chr ];
        i = 3;
        if ( app.scr_flg[ 89 ] == 0 ) {
            i = 2;
        }
        // The page indicator shows a pending jump target instead of the slide position.
        if ( app.menu_flick_jump_idx >= 0 ) {
            page_window_draw( app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, i, app.menu_flick_jump_idx, 0, 960 );
        }
        else {
            page_window_draw( app, 480, KEY_DIR_4, KEY_DIR_14, KEY_DIR_22, i, app.selGrp, app.menu_pos_add_x, 960 );
        }
        // When the clock digit reaches genCnt, genFlg steps through 0..3 and genCnt is set one
        // digit behind the current second. Example: a trigger at second 49 sets genCnt to 8, so
        // the next step comes at second 58, about 9 seconds later.
        if ( DateTime.Now.Second % 10 == app.genCnt ) {
            app.genFlg++;
            if ( app.genFlg > 3 ) {
                app.genFlg = 0;
            }
            app.genCnt = ( DateTime.Now.Second % 10 ) - 1;
            if ( app.genCnt < 0 ) {
                app.genCnt = app.genCnt + 10;
            }
        }
        // While menu_stat_img_set_flg is nonzero, loading text is drawn in place of the portrait.
        if ( menu_stat_img_set_flg != 0 ) {
    	    __setColor( app,0xffffff );
			setHutiColor( app,0 );
            if ( gameSystem.japan ) {
    			drawString_sub( app,"Ｎｏｗ Ｌｏａｄｉｎｇ", 246, 300, 9);
            }
            else {
    			drawString_sub( app,"Now loading...", 246, 300, 9);
            }
        }
        else {
            img_siz = 0;
            // Member 0 has no value at scr_hensu[39 + chr_no - 1]. For the others, a value of at
            // least 185 selects image size 1; the same value is drawn as the trust level, with a
            // gauge limit of 200, on page 1.
            if ( chr_no > 0 && app.scr_hensu[ 39 + chr_no - 1 ] >= 185 ) {
                img_siz = 1;
            }
            // The y value of 634 minus the pattern height keeps the portrait's bottom edge at 634.
            // chr_bup_ptn has 5 entries, so chr_no must be 0..4 here.
            menu_bup_draw( app, 10 + chr_bup_ofs_y, 634 - get_ptn_height( app, chr_bup_ptn[ chr_no ] ), chr_no, app.genFlg, img_siz, 100);
        }
        int contents_margin_x = 490;
        int draw_x = contents_margin_x;
        int contents_margin_y = 60;
        int draw_y = contents_margin_y;
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        // Runs once, for a single button. It is tinted with icade_col_par_get while selSys 0 is
        // highlighted in page mode with sys_save[31] set.
        for ( i = 0; i < 1; i++ ) {
            j = 100;
            int button_param_scale = 100;
            chr_bup_ofs_y = 0;
            chr_bup_add_y = 0;
            if ( i == app.selSys && app.selOptSta != 0 && app.sys_save[ 31 ] != 0 ) {
                j = icade_col_par_get();
            }
            // While the key is held, the button is scaled to KEY_ALL_WORK_IDX percent and shifted
            // by half of the lost size to stay centred. chr_bup_ofs_y is reused as the x shift and
            // chr_bup_add_y as the y shift. Example: width 80 at 90 percent gives (80 - 72) / 2 =
            // 4.
            if ( ( app.joy & key_idx_flg_tbl[ KEY_DIR_8 + i ] ) != 0 ) {
                button_param_scale = KEY_ALL_WORK_IDX;
                k = (int)( get_ptn_width( app, key3_ptn[ i ] ) );
                l = (int)( get_ptn_height( app, key3_ptn[ i ] ) );
                chr_bup_ofs_y = (int)( ( k - ( k * button_param_scale / 100 ) ) / 2 );
                chr_bup_add_y = (int)( ( l - ( l * button_param_scale / 100 ) ) / 2 );
            }
            draw_ptn_sub2( app, key3_ptn[ i ], 868 + chr_bup_ofs_y,  46 + i * 70 + chr_bup_add_y, button_param_scale, button_param_scale, 0, 100, j, 0, 0, 0, 0, 0, 0 );
            draw_ptn_sub2( app, key4_ptn[ i ], 868 + chr_bup_ofs_y + 6,  46 + i * 70 + chr_bup_add_y + 50, button_param_scale, button_param_scale, 0, 100, j, 0, 0, 0, 0, 0, 0 );
            // The touch area is registered at the unscaled position and size, so the hit box does
            // not shrink while the button is pressed.
            sys_key_req( KEY_DIR_8 + i, 868, 46 + i * 70, (int)( get_ptn_width( app, key3_ptn[ i ] ) ), (int)( get_ptn_height( app, key3_ptn[ i ] ) ), 1, 2 );
        }
        for ( i = 0; i < app.player_max; i++ ) {
            // Portraits are spaced 100 apart, with the last always at 757. Example: player_max 3
            // gives 557, 657 and 757.
            k = ( 480 + 277 ) - ( app.player_max - 1 ) * 100 + i * 100;
            j = 0;
            // Highlight style 2 marks the shown member only in member selection mode with
            // sys_save[31] set.
            if ( i == app.show_chr && app.selOptSta == 0 && app.sys_save[ 31 ] != 0 ) {
                j = 2;
            }
            menu_bup_draw_sub( app, k, 555, app.scr_hensu[ 269 + i ], 4, 0, j, 0, -1, 0, 0 );
            sys_key_req( KEY_DIR_3 + i, k, 555, 90, 66, 1, 2 );
            if ( i == app.show_chr ) {
                    window_draw( app, k, 555, 90, 66, 0x100, 11, 100 );
            }
        }
        if ( app.menu_pos_add_x != 0 ) {
            draw_cnt = 2;
        }
        draw_num = app.selGrp;
        for ( m = 0; m < draw_cnt; m++ ) {
            base_x = draw_x + app.menu_pos_add_x;
            // When the slide offset is positive, the second page is the previous one, drawn 960 to
            // the left. Otherwise it is the next one, drawn 960 to the right. A pending jump index
            // replaces the second page's number. Example: selGrp 1 and offset 200 draw page 1 at
            // draw_x + 200 and page 0 at draw_x - 760.
            if ( m != 0 && app.menu_pos_add_x > 0 ) {
                jump_add = -1;
            }
            if ( app.menu_flick_jump_idx >= 0 && m > 0 ) {
                draw_num = app.menu_flick_jump_idx;
            }
            else {
                draw_num += ( m * jump_add );
            }
            base_x += ( ( 480 * 2 ) * ( m * jump_add ) );
            base_y = draw_y;
            window_draw( app, base_x, base_y, 28 * 12 + 18, 472, 16, 0, 100 );
            if ( draw_num == 0 ) {                          // ステータス
                setFont( 0,30 );
                __setColor( app, 0xffffff );
                setShadowColor( app, 0x000000 );
                drawString_sub( app, get_chr_name( app, chr_no ), base_x + 92, base_y + 14, 9 );
                // The icon is pattern 79 plus the member's attribute value. The three attribute
                // levels are shown plus 1.
                draw_ptn_sub( app, 79 + app.scr_hensu[ 864 + chr_no * 4 ],base_x + 41,base_y + 51, 50, 50, 0 );
                for ( i = 0; i < 3; i++ ) {
                    draw_ptn_sub( app, job_icon_tbl[ i ], base_x + 80 + i * 80, base_y + 52, 50, 50, 0 );
                    draw_kazu_str_sub( app, app.scr_hensu[ zoku_lv_idx[ i ] + chr_no ] + 1, 1, base_x + 132 + i * 80, base_y + 54, 1, 8, 22 );
                }
                if ( gameSystem.japan ) {
                    drawString_sub( app, "ＬＶ", base_x + 202, base_y + 14, 8 );
                    drawString_sub( app, "ＮＥＸＴ", base_x + 35, base_y + 90, 8 );
                }
                else {
                    drawString_sub( app, "Ｌｖ", base_x + 202, base_y + 14, 8 );
                    drawString_sub( app, "Next", base_x + 35, base_y + 90, 8 );
                }
                // Level is shown plus 1. Experience to the next level is drawn only while the
                // stored level is below 998; otherwise minus_draw_str is drawn in its place.
                draw_kazu_str_sub( app, app.scr_hensu[ 738 + chr_no ] + 1, 1, base_x + 304, base_y + 14, 1, 8, 22 );
                if ( app.scr_hensu[ 738 + chr_no ] < 998 ) {
                    draw_kazu_str_sub( app, sint_get( app, app.scr_hensu, 746 + chr_no * 2 ), 1, base_x + 288, base_y + 90, 1, 8, 22 );
                }
                else {
                    minus_draw_str( app, base_x + 288, base_y + 90, 7, 1, 8, 22 );
                }
                if ( gameSystem.japan ) {
                    drawString_sub( app, "ＨＰ", base_x + 35, base_y + 90 + 38, 8 );
                }
                else {
                    drawString_sub( app, "HP", base_x + 35, base_y + 90 + 38, 8 );
                }
                // chk is the HP limit and parameter 6 is current HP. The number turns red when
                // current HP is below a fifth of the limit in integer terms. Example: limit 500
                // and current 99 give 100 > 99, so it is red.
                chk = chr_para_get( app, chr_no, 8 );
                j = 0xffffff;
                if ( chk / 5 > chr_para_get( app, chr_no, 6 ) ) {
                    j = 0xff0000;
                }
                __setColor( app,j );
                stat_gage_draw( app, chr_para_get( app, chr_no, 6 ), chk, base_x + 195, base_y + 90 + 68, 0 );
                draw_kazu_str_sub( app, chr_para_get( app, chr_no, 6 ), 1, base_x + 288, base_y + 90 + 38, 1, 8, 22 );
                
                __setColor( app,0xffffff );
                if ( gameSystem.japan ) {
                    drawString_sub( app, "ＭＰ", base_x + 35, base_y + 90 + 76, 8 );
                }
                else {
                    drawString_sub( app, "MP", base_x + 35, base_y + 90 + 76, 8 );
                }
                chk = app.scr_hensu[ 418 + chr_no ] + app.scr_hensu[ 554 + chr_no ] + app.scr_hensu[ 730 + chr_no ];
                stat_gage_draw( app, app.scr_hensu[ 410 + chr_no], chk, base_x + 209, base_y + 90 + 106, 1 );
                draw_kazu_str_sub( app, app.scr_hensu[ 410 + chr_no], 1, base_x + 288, base_y + 90 + 76, 1, 8, 22 );
                if ( gameSystem.japan ) {
                    drawString_sub( app, "ＢＧ", base_x + 35, base_y + 90 + 114, 8 );
                }
                else {
                    drawString_sub( app, "BG", base_x + 35, base_y + 90 + 114, 8 );
                }
                // BG is drawn as a gauge and as the value divided by 100.
                bg_gauge_draw( app, app.scr_hensu[ 800 + chr_no ], 100, base_x + 248, base_y + 90 + 144 );
                draw_kazu_str_sub( app, app.scr_hensu[ 800 + chr_no ]/100, 1, base_x + 288, base_y + 90 + 114, 1, 8, 12 );
                for ( i = 0; i < 4; i++ ) {
                    if ( gameSystem.japan ) {
                        drawString_sub( app, para_name_tbl[ i ], base_x + 35, base_y + 90 + 152 + i * 38, 8 );
                    }
                    else {
                        drawString_sub( app, e_para_name_tbl[ i ], base_x + 35, base_y + 90 + 152 + i * 38, 8 );
                    }
                    // Each stat is the sum of the three scr_hensu tables in its row, capped at
                    // 9999 for display only.
                    chk = app.scr_hensu[ para_skl_small_tbl[ i ][ 0 ] + chr_no ] + app.scr_hensu[ para_skl_small_tbl[ i ][ 1 ] + chr_no ] + app.scr_hensu[ para_skl_small_tbl[ i ][ 2 ] + chr_no ];
                    if ( chk > 9999 ) {
                        chk = 9999;
                    }
                    draw_kazu_str_sub( app, chk, 1, base_x + 288, base_y + 90 + 152 + i * 38, 1, 8, 22 );
                }
                if ( gameSystem.japan ) {
                    drawString_sub( app, "ＡＴＫ", base_x + 35, base_y + 90 + 304, 8 );
                }
                else {
                    drawString_sub( app, "ATK", base_x + 35, base_y + 90 + 304, 8 );
                }
                k = get_equ_wep_atk( app, chr_no, 0 );
                draw_kazu_str_sub( app, k, 1, base_x + 288, base_y + 90 + 304, 1, 8, 22 );
                if ( gameSystem.japan ) {
                    drawString_sub( app, "ＤＥＦ", base_x + 35, base_y + 90 + 342, 8 );
                }
                else {
                    drawString_sub( app, "DEF", base_x + 35, base_y + 90 + 342, 8 );
                }
                // DEF starts from the same three sums as VIT, without the cap. It adds amr_def_tbl
                // only when the armor value is 200 or more, using that value minus 200 as the
                // index.
                k = app.scr_hensu[ 490 + chr_no ] + app.scr_hensu[ 570 + chr_no ] + app.scr_hensu[ 944 + chr_no ];
                if ( app.scr_hensu[ 522 + chr_no ] >= 200 ) {
                    k += amr_def_tbl[ app.scr_hensu[ 522 + chr_no ] - 200 ];
                }
                draw_kazu_str_sub( app, k, 1, base_x + 288, base_y + 90 + 342, 1, 8, 22 );
            }
            else if ( draw_num == 1 ) {
                setFont( 0,30 );
                // The value that setFont(0, 999) returns is kept in ch. It is lowered by 2 for
                // English text and passed back to setFont at the end of the page.
                int ch = setFont(0, 999);
                if (!gameSystem.japan) {
                    setFont(0, ch - 2);
                }
                j = 0;
                __setColor( app,0xffffff );
                if ( chr_no != 0 ) {
                    if ( gameSystem.japan ) {
                        drawString_sub( app, "◆信頼度", base_x + 35, base_y + 11 + 10, 8 );
                    }
                    else {
                        drawString_sub( app, "◆Trust Level", base_x + 35, base_y + 11 + 10, 8 );
                    }
                    draw_ptn( app, 212, base_x + 52 - 43 + 27, base_y + 51 + 10 );
                    draw_ptn( app, 213, base_x + 52 + 186 - 43 + 27, base_y + 51 + 10 );
                    stat_gage_draw( app, app.scr_hensu[ 39 + chr_no - 1 ], 200, base_x + 96 - 43 + 27, base_y + 58 + 10, 4 );
                    draw_kazu_str_sub( app, app.scr_hensu[ 39 + chr_no - 1 ], 1, base_x + 96 + 186 + 40 - 43 + 27, base_y + 51 + 10 + 3, 1, 8, 22 );
                    // Shifts every following row down by 93 to make room for the trust row, which
                    // is drawn only for members other than 0.
                    j = 93;
                }
                __setColor( app,0xffffff );
                if ( gameSystem.japan ) {
                    drawString_sub( app, "身長", base_x + 35, base_y + 11 + 10 + j, 8);
                    drawString_sub( app, personal_data[ chr_no, 3 ] + "ｃｍ", base_x + 35 + 81, base_y + 11 + 10 + j, 8);
                    drawString_sub( app, "体重", base_x + 35, base_y + 11 + 40 + 10 + j, 8);
                    drawString_sub( app, personal_data[ chr_no, 4 ], base_x + 35 + 81, base_y + 11 + 40 + 10 + j, 8);
                }
                else {
                    drawString_sub( app, "Height: ", base_x + 35, base_y + 11 + 10 + j, 8);
                    drawString_sub( app, e_personal_data[ chr_no, 3 ] + " ", base_x + 20 + 35 + 81, base_y + 11 + 10 + j, 8);
                    drawString_sub( app, "Weight: ", base_x + 35, base_y + 11 + 40 + 10 + j, 8);
                    drawString_sub( app, e_personal_data[ chr_no, 4 ], base_x + 20 + 35 + 81, base_y + 11 + 40 + 10 + j, 8);
                }
                // Three headings 88 apart, each coloured from key2_ptn_col, with the member's text
                // drawn 44 below in white after get_pname_chg.
                for ( i = 0; i < 3; i++ ) {
                    __setColor( app, key2_ptn_col[ i ] );
                    if ( gameSystem.japan ) {
                        drawString_sub( app, personal_data_idx[ i ], base_x + 35, base_y + 11 + 87 + 10 + i * 88 + j, 8);
                        __setColor( app, 0xffffff );
                        drawString_sub( app, get_pname_chg( app, personal_data[ chr_no, i ] ), base_x + 35, base_y + 11 + 87 + 10 + 44 + i * 88 + j, 8);
                    }
                    else {
                        drawString_sub( app, e_personal_data_idx[ i ], base_x + 35, base_y + 11 + 87 + 10 + i * 88 + j, 8);
                        __setColor( app, 0xffffff );
                        drawString_sub( app, get_pname_chg( app, e_personal_data[ chr_no, i ] ), base_x + 35, base_y + 11 + 87 + 10 + 44 + i * 88 + j, 8);
                    }
                }
                setFont(0,ch);
            }
            else if ( draw_num == 2 ) {
                setFont( 0,24 );
                __setColor( app,0xffff00 );
                if ( gameSystem.japan ) {
                    drawString_sub( app, "トラストチャージ", base_x + 177, base_y + 11, 9 );
                }
                else {
                    drawString_sub( app, "Trust Charge: ", base_x + 177, base_y + 11, 9 );
                }
                __setColor( app, 0xffffff );
                if ( gameSystem.japan ) {
                    drawString_sub( app, trust_skl_name_str[ chr_no ], base_x + 177, base_y + 79, 9 );
                    // Each member owns five description lines starting at chr_no * 5. For example,
                    // chr_no 2 reads entries 10..14.
                    for ( i = 0; i < 5; i++ ) {
                        drawString_sub( app, trust_skl_str[ chr_no * 5 + i ], base_x + 177, base_y + 113 + i * 34, 9 );
                    }
                }
                else {
                    drawString_sub( app, e_trust_skl_name_str[ chr_no ], base_x + 177, base_y + 79, 9 );
                    for ( i = 0; i < 5; i++ ) {
                        drawString_sub( app, e_trust_skl_str[ chr_no * 5 + i ], base_x + 177, base_y + 113 + i * 34, 9 );
                    }
                }
            }
        }
        setFont( 0,24 );
        // After a frame with a slide, queued requests are flushed and the 2D request state is set
        // up again with the camera layer zoom before the arrows are drawn.
        if ( app.menu_pos_add_x != 0 ) {
            req_flush( 1 );
            g2d_req_init( layer_zoom[ cam_layer ] );
            clip_enable_flg = true;
        }
        // Page arrows are drawn only in page mode. They shift 0..3 pixels, one step every 4 sysTim
        // ticks, and register the SC_UP and SC_DN touch areas that ctrl reads.
        if ( app.selOptSta != 0 ) {
            draw_ptn_sub2( app, 265, 10 - app.sysTim/4%4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
            sys_key_req( KEY_DIR_SC_UP, 10, 290, 50, 60, 1, 2 );
            draw_ptn_sub2( app, 266, 900 + app.sysTim/4%4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
            sys_key_req( KEY_DIR_SC_DN, 895, 290, 50, 60, 1, 2 );
        }
    }
} // end of class gameSystem
