/*
 * Runs the skill list screen, the tactics screen and the setup of the equipment screen, all on the
 * shared GameLib fields. The skill and equipment init routines reset cursor fields and push ctrl,
 * draw and ret handlers with add_menu. After that, ctrl and draw run each frame, and ret runs when
 * the screen is closed and ends with kill_menu. The skill screen has two modes, chosen by selMnu
 * equal to KEY_DIR_6 or by otomon_haken_flg: one lists otomon_para_get values in have_item_list2,
 * the other lists the shown character's skills in have_item_list. Because itemIdx, itemIdxSta,
 * selPos, selGrp and show_chr are shared with the calling menu, init parks the values that ret
 * must put back.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Prepares the skill screen. In the KEY_DIR_6 / otomon_haken_flg mode, the caller's list
    /// cursor is copied to itemIdxKeep and itemIdxStaKeep, because this screen reuses itemIdx and
    /// itemIdxSta and menu_stat_skill_ret copies them back. In the other mode the skill list is
    /// emptied so that use_skill_list_set starts from zero entries.
    /// </summary>
    private void menu_stat_skill_init(gameSystem.GameLib app)
    {
        if (app.selMnu == KEY_DIR_6 || app.otomon_haken_flg)
        {
            app.itemIdxKeep = app.itemIdx;
            app.itemIdxStaKeep = app.itemIdxSta;
        }
        else
        {
            app.have_item_list_max = 0;
        }
        // From here the cursor, page start and focus start fresh; selPos is 1 while the flick and
        // page-touch state is reset, then 0 before each mode picks its starting focus.
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.selUse = 0;
        app.selPos = 1;
        // selEqu keeps the caller's selGrp and selOpt keeps the caller's show_chr. ret copies
        // selEqu back into selGrp and compares selOpt with the restored show_chr.
        app.selEqu = app.selGrp;
        app.selGrp = 0;
        app.selOpt = app.show_chr;
        app.bcombo_list_show = 0;
        menu_flick_init(app);
        page_window_touch_init(app);
        app.selPos = 0;
        if (app.selMnu == KEY_DIR_6 || app.otomon_haken_flg)
        {
            app.have_item_list_max2 = 0;
            // Parameters 8 to 13 of the entry at itemIdxKeep are copied in order into
            // have_item_list2. The loop stops at the first parameter that is -1 or whose level in
            // otomon_skill_kaihou_lv_tbl[i - 8] is above scr_hensu[739] + 1, so nothing after a
            // gap is listed. Example: scr_hensu[739] = 4 and table values 1, 3, 6 list the first
            // two (5 ≥ 1, 5 ≥ 3, 5 < 6).
            for (int i = 8; i < 14; i++)
            {
                if (otomon_para_get(app, (int)app.have_item_list[(int)app.itemIdxKeep], i) != -1 && (int)(app.scr_hensu[739] + 1) >= (int)this.otomon_skill_kaihou_lv_tbl[i - 8])
                {
                    app.have_item_list2[(int)app.have_item_list_max2++] = (short)otomon_para_get(app, (int)app.have_item_list[(int)app.itemIdxKeep], i);
                }
                else
                {
                    break;
                }
            }
            // use_zoku_max is cleared and focus goes straight to the list (selPos 1), even when
            // have_item_list2 is empty.
            app.use_zoku_max = 0;
            app.selPos = 1;
        }
        else
        {
            // Group tabs are built only when selSys is 0. use_zoku_set sets use_zoku_max for the
            // character at scr_hensu[269 + show_chr], group 0 is listed with mask 1 and mode
            // KEY_DIR_3, and the selector gets use_zoku_max + 1 entries. Focus starts on the
            // selector (2) and moves to the list if it got entries. With any other selSys no list
            // is built, so focus stays on the character row (0).
            if (app.selSys == 0)
            {
                use_zoku_set(app, (int)app.scr_hensu[269 + (int)app.show_chr], 1);
                use_skill_list_set(app, 1, (int)app.scr_hensu[269 + (int)app.show_chr], gameSystem.KEY_DIR_3);
                sel_ctrl_init(app, 1, (int)app.selGrp, (int)(app.use_zoku_max + 1));
                app.selPos = 2;
            }
            if (app.have_item_list_max > 0)
            {
                app.selPos = 1;
            }
            // From here on, show_chr is a position in the table at scr_hensu[1050 + …] rather than
            // scr_hensu[269 + …]. tairetu_idx_get turns the character id into that position, and
            // menu_stat_skill_ret converts it back with btl_narabi_idx_get.
            app.show_chr = (sbyte)tairetu_idx_get(app, (int)app.scr_hensu[269 + (int)app.show_chr]);
        }
        add_menu(new gameSystem.Delegate(this.menu_stat_skill_ctrl), new gameSystem.Delegate(this.menu_stat_skill_draw), new gameSystem.Delegate(this.menu_stat_skill_ret));
    }
    /// <summary>
    /// Handles one frame of input for the skill screen. selPos chooses the focus: 0 is the
    /// character row, 1 the list and 2 the group selector. Touch shortcuts are read first and may
    /// set handled to skip everything else. chr_touch and prev_chr let the character branch detect
    /// a change made by touch or key this frame and rebuild the list.
    /// </summary>
    private void menu_stat_skill_ctrl(gameSystem.GameLib app)
    {
        int idx = 0;
        int chr_touch = 0;
        int last_page_top = 0;
        int flick_res = 0;
        // Each page holds 8 entries. The cursor code below steps by 2 and uses itemIdx % 2,
        // treating the list as two columns.
        int page_size = 8;
        int handled = 0;
        // chr_id is read before show_chr can change this frame, so group rebuilds in this frame
        // use the character shown at its start.
        int chr_id = (int)app.scr_hensu[1050 + (int)app.show_chr];
        sbyte prev_chr = app.show_chr;
        // While the bcombo list is open it takes all input here. menu_stat_skill_ret restores the
        // four fields saved in bcombo_work_bk if the screen closes with it open.
        if (app.bcombo_list_show != 0)
        {
            menu_bcombo_ctrl(app);
        }
        else
        {
            // Touch shortcuts are ignored while any joyCnt bit in 1225 is held or while the menu
            // is sliding (menu_pos_add_x non-zero).
            if ((app.joyCnt & 1225L) == 0L && app.menu_pos_add_x == 0)
            {
                if ((app.joyTrg & 507904L) != 0L && app.selSys == 0)
                {
                    // A tab tap gives the group index directly. A new group resets the cursor and
                    // page to the top and rebuilds the list; focus goes to the selector, or to the
                    // list if it has entries.
                    idx = get_sc_key_idx(app.joyTrg & 507904L);
                    if (app.selGrp != idx)
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                        app.selGrp = idx;
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        if (app.selSys == 0)
                        {
                            // The tab equal to use_zoku_max is the extra last entry; it lists with
                            // chr_id as the mask argument and mode KEY_DIR_4. Other tabs pass the
                            // single bit 1 << selGrp, so tab 2 gives mask 4.
                            if (app.selGrp == app.use_zoku_max)
                            {
                                use_skill_list_set(app, chr_id, chr_id, gameSystem.KEY_DIR_4);
                            }
                            else
                            {
                                use_skill_list_set(app, 1 << (int)app.selGrp, chr_id, gameSystem.KEY_DIR_3);
                            }
                            sel_ctrl_init(app, 1, (int)app.selGrp, (int)(app.use_zoku_max + 1));
                        }
                        else
                        {
                            use_skill_list_set(app, 0, chr_id, 9 + (int)app.selGrp);
                            sel_ctrl_init(app, 1, (int)app.selGrp, 5);
                        }
                        app.selPos = 2;
                        if (app.have_item_list_max > 0)
                        {
                            app.selPos = 1;
                        }
                    }
                    else if (app.selPos == 0 && app.have_item_list_max > 0)
                    {
                        app.selPos = 1;
                    }
                    // handled skips the flick, cursor and selector code for this frame.
                    handled = 1;
                }
                else
                {
                    if ((app.joyTrg & 267386880L) != 0L)
                    {
                        // The key index minus 6 is the slot on the visible page, and itemIdxSta
                        // adds the page start. For example, slot 3 on the page starting at 8
                        // selects entry 11.
                        idx = get_sc_key_idx(app.joyTrg & 267386880L) - 6 + (int)app.itemIdxSta;
                        if (app.itemIdx != idx)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                            app.itemIdx = idx;
                        }
                        else
                        {
                            // A tap on the entry already under the cursor marks the frame handled,
                            // so it does not also move the cursor or start a flick.
                            handled = 1;
                        }
                        app.selPos = 1;
                    }
                    else
                    {
                        if ((app.joyTrg & 16911433728L) != 0L)
                        {
                            // The key index minus 14 is a position in the scr_hensu[1050 + …]
                            // table. Setting chr_touch to 2 sends this frame into the character
                            // branch below, which rebuilds the list for the new character.
                            idx = get_sc_key_idx(app.joyTrg & 16911433728L) - 14;
                            if ((int)app.show_chr != idx)
                            {
                                app.show_chr = (sbyte)idx;
                                chr_touch = 2;
                                app.selPos = 1;
                            }
                        }
                    }
                }
            }
            if (handled == 0)
            {
                // The KEY_DIR_6 / otomon_haken_flg mode pages through have_item_list2.
                if (app.selMnu == KEY_DIR_6 || app.otomon_haken_flg)
                {
                    // last_page_top is the first index of the last page: 10 entries give 8, 6 give
                    // 0, and an exact multiple such as 16 gives 8 after the subtraction; 0 entries
                    // give -8.
                    last_page_top = (int)app.have_item_list_max2 / page_size * page_size;
                    if (last_page_top == (int)app.have_item_list_max2)
                    {
                        last_page_top -= page_size;
                    }
                    // A menu_flick_chk result of 0 means no flick was started, so the page buttons
                    // are polled. They receive the page count rounded up (10 entries → 2) and the
                    // current page, and a result n > 0 names page n - 1. Picking the current page
                    // only resets the page touch.
                    flick_res = menu_flick_chk(app, (int)app.itemIdxSta, last_page_top);
                    if (flick_res == 0)
                    {
                        flick_res = page_window_touch_ctrl(app, 480, 184, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, ((int)app.have_item_list_max2 + page_size - 1) / page_size, (int)app.itemIdxSta / page_size);
                        if (flick_res > 0)
                        {
                            if (flick_res - 1 != (int)app.itemIdxSta / page_size)
                            {
                                snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                                menu_flick_set(app, flick_res - 1, (int)app.itemIdxSta, page_size, 0);
                            }
                            else
                            {
                                page_window_touch_init(app);
                            }
                        }
                    }
                    else if (flick_res == 2)
                    {
                        menu_flick_set(app, 0, (int)app.itemIdxSta, page_size, 1);
                    }
                    else if (flick_res == 3)
                    {
                        menu_flick_set(app, last_page_top / page_size, (int)app.itemIdxSta, page_size, 1);
                    }
                    // Cursor keys are read only when no flick started, joyTrg bit 1024 is clear
                    // and no character was tapped.
                    if (flick_res == 0 && (app.joyTrg & 1024L) == 0L && chr_touch == 0)
                    {
                        idx = (int)app.itemIdx;
                        item_csr_ctrl3(app, 4, (int)app.have_item_list_max2, 2, ref app.itemIdx, ref app.itemIdxSta);
                        // If item_csr_ctrl3 left the cursor in place, a held joyCnt bit 1 wraps it
                        // down the same column: itemIdx + 6, then back 2 at a time until it is
                        // inside the list. With itemIdx 1 and 5 entries this goes 7 → 5 → 3. A
                        // held bit 8 wraps it to the top row of its column with itemIdx % 2.
                        if (idx == (int)app.itemIdx)
                        {
                            if ((app.joyCnt & 1L) != 0L)
                            {
                                snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                app.itemIdx = app.itemIdx + 8 - 2;
                                while (app.itemIdx >= (int)app.have_item_list_max2)
                                {
                                    app.itemIdx -= 2;
                                }
                            }
                            else
                            {
                                if ((app.joyCnt & 8L) != 0L)
                                {
                                    snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                    app.itemIdx = app.itemIdx % 2;
                                }
                            }
                        }
                    }
                    // menu_flick_ctrl moves itemIdxSta during a flick. When it reports a change, a
                    // pending jump (menu_flick_jump_idx / menu_flick_jump_csr, -1 when unused)
                    // sets the page start and cursor and is then cleared. Otherwise the cursor
                    // shifts by the same amount as the page start, so it keeps its slot on the
                    // page. Either way it is then limited to have_item_list_max - 1.
                    idx = (int)app.itemIdxSta;
                    flick_res = menu_flick_ctrl(app, ref app.itemIdxSta, page_size);
                    if (flick_res != 0)
                    {
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                            if (app.menu_flick_jump_csr >= 0)
                            {
                                app.itemIdx = app.menu_flick_jump_csr;
                            }
                            app.menu_flick_jump_idx = -1;
                            app.menu_flick_jump_csr = -1;
                        }
                        else
                        {
                            app.itemIdx += app.itemIdxSta - idx;
                        }
                        if (app.itemIdx >= (int)app.have_item_list_max)
                        {
                            app.itemIdx = (int)(app.have_item_list_max - 1);
                        }
                    }
                }
                else
                {
                    // Group selector focus, only when selSys is 0 and the menu is not sliding.
                    if (app.selSys == 0 && app.selPos == 2 && app.menu_pos_add_x == 0)
                    {
                        idx = sel_ctrl(app);
                        // sel_ctrl picked another group, so the list is rebuilt from its top as
                        // for a tab tap, but focus stays on the selector.
                        if (idx != (int)app.selGrp)
                        {
                            app.selGrp = idx;
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            if (app.selSys == 0)
                            {
                                if (app.selGrp == app.use_zoku_max)
                                {
                                    use_skill_list_set(app, chr_id, chr_id, gameSystem.KEY_DIR_4);
                                }
                                else
                                {
                                    use_skill_list_set(app, 1 << (int)app.selGrp, chr_id, gameSystem.KEY_DIR_3);
                                }
                            }
                            else
                            {
                                use_skill_list_set(app, 0, chr_id, 9 + (int)app.selGrp);
                            }
                        }
                        else
                        {
                            // When the group is unchanged, trigger bit 1 moves focus to the
                            // character row, and bit 8 enters the list at the first visible entry.
                            // With an empty list, either bit goes to the character row.
                            if (app.have_item_list_max > 0)
                            {
                                if ((app.joyTrg & 1L) != 0L)
                                {
                                    snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                    app.selPos = 0;
                                }
                                else
                                {
                                    if ((app.joyTrg & 8L) != 0L)
                                    {
                                        snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                        app.selPos = 1;
                                        app.itemIdx = app.itemIdxSta;
                                    }
                                }
                            }
                            else
                            {
                                if ((app.joyTrg & 9L) != 0L)
                                {
                                    snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                    app.selPos = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Character row focus. This branch is also entered for the frame of a
                        // character tap (chr_touch 2), so the rebuild below runs for it.
                        if ((app.selPos == 0 || chr_touch == 2) && app.menu_pos_add_x == 0)
                        {
                            // Bits 128 and 64 move left and right inside a row of leader_num
                            // positions, wrapping at the row ends. With leader_num 3 and show_chr
                            // 3, row 1 column 0 steps left to column 2, giving 5; stepping right
                            // from 5 gives 3.
                            int leader_num = leader_num_get(app);
                            if ((app.joyTrg & 128L) != 0L)
                            {
                                idx = (int)(app.show_chr / (sbyte)leader_num);
                                app.show_chr -= (sbyte)(idx * leader_num);
                                app.show_chr -= 1;
                                if (app.show_chr < 0)
                                {
                                    app.show_chr += (sbyte)leader_num;
                                }
                                app.show_chr += (sbyte)(idx * leader_num);
                            }
                            else
                            {
                                if ((app.joyTrg & 64L) != 0L)
                                {
                                    idx = (int)(app.show_chr / (sbyte)leader_num);
                                    app.show_chr -= (sbyte)(idx * leader_num);
                                    app.show_chr += 1;
                                    if (app.show_chr >= (sbyte)leader_num)
                                    {
                                        app.show_chr = 0;
                                    }
                                    app.show_chr += (sbyte)(idx * leader_num);
                                }
                                else
                                {
                                    if ((app.joyTrg & 1L) != 0L)
                                    {
                                        // Bit 1 moves up by a fixed 3. From the first three
                                        // positions it instead enters the list at itemIdxSta + 6,
                                        // stepped back by 2 until inside the list (page start 0
                                        // with 5 entries gives 4). If the list is empty it goes to
                                        // the group selector, but only with selSys 0.
                                        if (app.show_chr >= 3)
                                        {
                                            app.show_chr -= 3;
                                        }
                                        else
                                        {
                                            if (app.have_item_list_max > 0)
                                            {
                                                snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                                app.selPos = 1;
                                                app.itemIdx = app.itemIdxSta + 8 - 2;
                                                while (app.itemIdx >= (int)app.have_item_list_max)
                                                {
                                                    app.itemIdx -= 2;
                                                }
                                            }
                                            else
                                            {
                                                if (app.selSys == 0)
                                                {
                                                    snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                                    app.selPos = 2;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if ((app.joyTrg & 8L) != 0L)
                                        {
                                            // Bit 8 moves down by 3 only from the first three
                                            // positions and only if that slot in the 1050 table is
                                            // not -1. Otherwise focus goes to the list, or to the
                                            // group selector when the list is empty and selSys is
                                            // 0.
                                            if (app.show_chr < 3 && app.scr_hensu[1050 + (int)(app.show_chr + 3)] != -1)
                                            {
                                                app.show_chr += 3;
                                            }
                                            else
                                            {
                                                if (app.have_item_list_max > 0)
                                                {
                                                    snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                                    app.selPos = 1;
                                                }
                                                else
                                                {
                                                    if (app.selSys == 0)
                                                    {
                                                        snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                                        app.selPos = 2;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Any change of show_chr this frame resets paging, empties the list
                            // and rebuilds it for the new character. With selSys 0 the build
                            // starts at group 0 with mask 1, and a character id of 6 gets a
                            // one-entry selector instead of use_zoku_max + 1. selSys 1 uses mode
                            // 3; other values use KEY_DIR_2.
                            if ((int)prev_chr != (int)app.show_chr)
                            {
                                snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                menu_flick_init(app);
                                page_window_touch_init(app);
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                app.have_item_list_max = 0;
                                if (app.selSys == 0)
                                {
                                    use_zoku_set(app, (int)app.scr_hensu[1050 + (int)app.show_chr], 1);
                                    use_skill_list_set(app, 1, (int)app.scr_hensu[1050 + (int)app.show_chr], gameSystem.KEY_DIR_3);
                                    app.selGrp = 0;
                                    if (app.scr_hensu[1050 + (int)app.show_chr] == 6)
                                    {
                                        sel_ctrl_init(app, 1, (int)app.selGrp, 1);
                                    }
                                    else
                                    {
                                        sel_ctrl_init(app, 1, (int)app.selGrp, (int)(app.use_zoku_max + 1));
                                    }
                                }
                                else
                                {
                                    if (app.selSys == 1)
                                    {
                                        use_skill_list_set(app, 0, (int)app.scr_hensu[1050 + (int)app.show_chr], 3);
                                    }
                                    else
                                    {
                                        use_skill_list_set(app, 0, (int)app.scr_hensu[1050 + (int)app.show_chr], gameSystem.KEY_DIR_2);
                                    }
                                }
                                // A change made by touch moves focus to the group selector, or to
                                // the list when it has entries. A change made by keys keeps focus
                                // on the character row.
                                if (chr_touch == 2)
                                {
                                    app.selPos = 2;
                                    if (app.have_item_list_max > 0)
                                    {
                                        app.selPos = 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // List focus in the normal mode: the same paging as above, but over
                            // have_item_list_max.
                            last_page_top = (int)app.have_item_list_max / page_size * page_size;
                            if (last_page_top == (int)app.have_item_list_max)
                            {
                                last_page_top -= page_size;
                            }
                            flick_res = menu_flick_chk(app, (int)app.itemIdxSta, last_page_top);
                            if (flick_res == 0)
                            {
                                flick_res = page_window_touch_ctrl(app, 480, 184, gameSystem.KEY_DIR_14, gameSystem.KEY_DIR_22, ((int)app.have_item_list_max + page_size - 1) / page_size, (int)app.itemIdxSta / page_size);
                                if (flick_res > 0)
                                {
                                    if (flick_res - 1 != (int)app.itemIdxSta / page_size)
                                    {
                                        snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                                        menu_flick_set(app, flick_res - 1, (int)app.itemIdxSta, page_size, 0);
                                    }
                                    else
                                    {
                                        page_window_touch_init(app);
                                    }
                                }
                            }
                            else
                            {
                                if (flick_res == 2)
                                {
                                    menu_flick_set(app, 0, (int)app.itemIdxSta, page_size, 1);
                                }
                                else
                                {
                                    if (flick_res == 3)
                                    {
                                        menu_flick_set(app, last_page_top / page_size, (int)app.itemIdxSta, page_size, 1);
                                    }
                                }
                            }
                            if (flick_res == 0 && (app.joyTrg & 1024L) == 0L && chr_touch == 0)
                            {
                                idx = (int)app.itemIdx;
                                item_csr_ctrl3(app, 4, (int)app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                                // Edge wraps are off in battle. When the cursor did not move, a
                                // held bit 1 leaves the list for the group selector (selSys 0) or
                                // else the character row. A held bit 8 leaves it for the character
                                // row, or for the group selector when the list is empty.
                                if (idx == (int)app.itemIdx && app.battle_flg == false)
                                {
                                    if ((app.joyCnt & 1L) != 0L)
                                    {
                                        snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                        if (app.selSys == 0)
                                        {
                                            app.selPos = 2;
                                        }
                                        else
                                        {
                                            app.selPos = 0;
                                        }
                                    }
                                    else
                                    {
                                        if ((app.joyCnt & 8L) != 0L)
                                        {
                                            snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                                            if (app.have_item_list_max > 0)
                                            {
                                                app.selPos = 0;
                                            }
                                            else
                                            {
                                                app.selPos = 2;
                                            }
                                        }
                                    }
                                }
                            }
                            // Applies the flick result the same way as in the other mode: a
                            // pending jump is used once and cleared, otherwise the cursor follows
                            // the page start; the cursor is then limited to the last entry.
                            idx = (int)app.itemIdxSta;
                            flick_res = menu_flick_ctrl(app, ref app.itemIdxSta, page_size);
                            if (flick_res != 0)
                            {
                                if (app.menu_flick_jump_idx >= 0)
                                {
                                    app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
                                    if (app.menu_flick_jump_csr >= 0)
                                    {
                                        app.itemIdx = app.menu_flick_jump_csr;
                                    }
                                    app.menu_flick_jump_idx = -1;
                                    app.menu_flick_jump_csr = -1;
                                }
                                else
                                {
                                    app.itemIdx += app.itemIdxSta - idx;
                                }
                                if (app.itemIdx >= (int)app.have_item_list_max)
                                {
                                    app.itemIdx = (int)(app.have_item_list_max - 1);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Battle draws only chr_skill_draw mode 1. The KEY_DIR_6 / otomon_haken_flg mode uses
    /// KEY_DIR_2. The normal mode uses 4 and also draws the party status strip unless mnuFlg bit
    /// 8192 is set.
    /// </summary>
    private void menu_stat_skill_draw(gameSystem.GameLib app)
    {
        if (app.battle_flg)
        {
            chr_skill_draw(app, 1);
        }
        else
        {
            if (app.selMnu == gameSystem.KEY_DIR_6 || app.otomon_haken_flg)
            {
                chr_skill_draw(app, gameSystem.KEY_DIR_2);
            }
            else
            {
                chr_skill_draw(app, 4);
                if ((app.mnuFlg & 8192) == 0)
                {
                    sbyte cur_chr = app.show_chr;
                    int cursor_chr = (int)cur_chr;
                    int draw_chr = (int)cur_chr;
                    // Passing -1 as the cursor character hides the cursor mark when focus is off
                    // the character row or sys_save[KEY_DIR_17] is 0; draw_chr still selects the
                    // shown character.
                    if (app.selPos != 0 || app.sys_save[gameSystem.KEY_DIR_17] == 0)
                    {
                        cursor_chr = -1;
                    }
                    party_stat_draw(app, cursor_chr, draw_chr, 0, 2, 0, 1);
                }
            }
        }
    }
    /// <summary>
    /// Closes the skill screen, undoing what init changed, then removes it with kill_menu in every
    /// mode.
    /// </summary>
    private void menu_stat_skill_ret(gameSystem.GameLib app)
    {
        if (app.selMnu == gameSystem.KEY_DIR_6 || app.otomon_haken_flg)
        {
            app.itemIdx = app.itemIdxKeep;
            app.itemIdxSta = app.itemIdxStaKeep;
        }
        else
        {
            // If the bcombo list is still open, its four saved fields are restored first. selEqu
            // has to be restored before it is copied into selGrp below.
            if (app.bcombo_list_show != 0)
            {
                app.selEqu = app.bcombo_work_bk[0];
                app.selOpt = app.bcombo_work_bk[1];
                app.selSys = app.bcombo_work_bk[2];
                app.selOptSta = app.bcombo_work_bk[3];
                app.bcombo_list_show = 0;
            }
            app.selPos = 0;
            app.selGrp = app.selEqu;
            // The caller's selector is re-initialised on selSys with one entry, after selGrp gets
            // back the group saved in selEqu.
            sel_ctrl_init(app, 0, (int)app.selSys, 1);
            // show_chr goes back to a position in the 269 table: character id 6 maps to 0, and
            // other ids go through btl_narabi_idx_get. If this differs from the show_chr saved in
            // selOpt, the status image is reloaded for the character now shown.
            if (app.scr_hensu[1050 + (int)app.show_chr] == 6)
            {
                app.show_chr = 0;
            }
            else
            {
                app.show_chr = (sbyte)btl_narabi_idx_get(app, (int)app.scr_hensu[1050 + (int)app.show_chr]);
            }
            if ((int)app.selOpt != (int)app.show_chr)
            {
                menu_stat_img_set(app, (int)app.scr_hensu[269 + (int)app.show_chr]);
            }
        }
        kill_menu();
    }
    /// <summary>
    /// Opens the tactics screen with focus on the column row. selSys picks the column: 0 is the
    /// collective setting and 1 to player_max are party members. selGrp 0 means the columns have
    /// focus, and non-zero means the five-entry tactic list has focus. The list holds ids 0 to 4,
    /// one per tactic in the text tables of menu_tactics_draw.
    /// </summary>
    private void menu_tactics_init(gameSystem.GameLib app)
    {
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selGrp = 0;
        app.selCurPos = -1;
        app.selPosIdxY = 0;
        app.selPos = app.selPosIdxX = 0;
        app.sub_cock_draw_cancel_flg = 1;
        sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
        app.have_item_list_max = 0;
        for (int i = 0; i < 5; i++)
        {
            app.have_item_list[(int)app.have_item_list_max++] = (short)i;
        }
        app.list_camera_cancel = 0;
    }
    /// <summary>
    /// Handles tactics input. key_res ends up 0 for no tap, 1 for a tap on the current column, and
    /// 2 for a tap on another column, which has already been switched to.
    /// </summary>
    private void menu_tactics_ctrl(gameSystem.GameLib app)
    {
        int key_res = 0;
        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 1032192L) != 0L)
        {
            key_res = get_sc_key_idx(app.joyTrg & 1032192L);
            if (app.selSys != key_res)
            {
                app.selSys = key_res;
                sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
                snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                key_res = 2;
            }
            else
            {
                key_res = 1;
            }
        }
        // Switching column by tap reloads the list cursor from that column's stored tactic.
        if (key_res == 2)
        {
            tactics_cur_init(app);
        }
        if (app.selGrp == 0)
        {
            // On the column row, joyTrg bit 1024 or a second tap on the same column enters the
            // list. Without a tap, sel_ctrl moves between the player_max + 1 columns.
            if (key_res != 2 && ((app.joyTrg & 1024L) != 0L || key_res == 1))
            {
                snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                app.selGrp = 1;
                tactics_cur_init(app);
            }
            else
            {
                if (key_res == 0)
                {
                    key_res = (int)app.selSys;
                    app.selSys = sel_ctrl(app);
                    if (key_res != (int)app.selSys)
                    {
                        // A wrap from column 0 to player_max with bit 1, or the reverse with bit
                        // 8, clears selOpt and selOptSta instead of reloading the cursor. The draw
                        // code marks the selected column only while selOptSta is non-zero.
                        if ((key_res == 0 && (int)app.selSys == (int)app.player_max && (app.joyTrg & 1L) != 0L) || (key_res == (int)app.player_max && (int)app.selSys == 0 && (app.joyTrg & 8L) != 0L))
                        {
                            app.selOptSta = (sbyte)(app.selOpt = 0);
                        }
                        else
                        {
                            tactics_cur_init(app);
                        }
                    }
                }
            }
        }
        else
        {
            if (key_res == 0)
            {
                // With list focus, item_list_ctrl moves the cursor over the five entries, and bit
                // 1024 confirms the entry under it.
                app.itemIdx = (short)item_list_ctrl(app, (int)app.itemIdx, (int)app.itemIdxSta, 0, 5, 0);
                if ((app.joyTrg & 1024L) != 0L)
                {
                    snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                    int i;
                    // Confirming on column 0 writes the tactic to scr_hensu[1013 + id] for every
                    // party member, with ids read from scr_hensu[269 + i]. Any other column writes
                    // only for the member at position selSys - 1. Focus then returns to the column
                    // row.
                    if ((int)app.selSys == 0)
                    {
                        i = 0;
                        while (i < (int)app.player_max)
                        {
                            int chr_id = (int)app.scr_hensu[269 + i];
                            app.scr_hensu[1013 + chr_id] = (short)((int)app.itemIdx);
                            i++;
                        }
                    }
                    else
                    {
                        int sel_chr_id = (int)app.scr_hensu[269 + (int)(app.selSys - 1)];
                        app.scr_hensu[1013 + sel_chr_id] = (short)((int)app.itemIdx);
                    }
                    app.selGrp = 0;
                }
                else
                {
                    // Without a confirm, the cursor keys are read and the drag buttons are kept in
                    // step with itemIdxSta.
                    item_csr_ctrl(app, 5, (int)app.have_item_list_max, 1);
                    drag_button_idx_chk(0, (int)app.itemIdxSta);
                }
            }
        }
    }
    private void menu_tactics_draw(gameSystem.GameLib app)
    {
        int i = 0;
        int cur_flg = 0;
        int cur_sub = 0;
        // Each table holds five tactics as three strings each: name, description and action rates.
        // Tactic t starts at index t * 3, so tactic 2 has its name at index 6.
        string[] text = new string[]
        {
            "全力で戦え！", "スキルを多用し戦う。", "攻撃：○\u3000スキル：◎\u3000アイテム：×", "バランス重視で！", "攻守バランス良く戦う。", "攻撃：○\u3000スキル：○\u3000アイテム：△", "殴りに専念しろ！", "通常攻撃のみで戦う。", "攻撃：◎\u3000スキル：×\u3000アイテム：×", "体力に気をつけろ！", "ＨＰを良くみて、戦う。", "攻撃：△\u3000スキル：○\u3000アイテム：○", "防御に徹せよ！", "攻撃せず、防御・回復に徹する。", "攻撃：×\u3000スキル：○\u3000アイテム：○"
        };
        string[] text2 = new string[]
        {
            "Onslaught", "Goes all out using magic.", "Attack: ○\u3000Magic/Skill: ◎\u3000Item: ×", "Balanced Strike", "Balances attack and defense.", "Attack: ○\u3000Magic/Skill: ○\u3000Item: △", "Pulverize", "Uses only physical attacks.", "Attack: ◎\u3000Magic/Skill: ×\u3000Item: ×", "Life Watcher", "Fights while watching HP.", "Attack: △\u3000Magic/Skill: ○\u3000Item: ○", "Defender", "Manages recovery and defense.", "Attack: ×\u3000Magic/Skill: ○\u3000Item: ○"
        };
        window_draw(app, 6, 8, 948, 74, gameSystem.KEY_DIR_2, 0, 100);
        // Draws one header column for the collective setting plus one per party member, i.e.
        // player_max + 1 columns.
        for (i = 0; i < (int)(app.player_max + 1); i++)
        {
            cur_flg = 1;
            cur_sub = 0;
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // The selected column is drawn in yellow with cur_flg bit 16384, but only while
            // selOptSta is non-zero. The bit is removed again while the list has focus, leaving
            // only the yellow text.
            if (i == (int)app.selSys && app.selOptSta != 0)
            {
                cur_flg |= 16384;
                if (app.selGrp != 0)
                {
                    cur_flg &= -16385;
                }
                __setColor(app, 16776960);
            }
            // Column 0 sits at x 87 with width 62. Column i ≥ 1 starts at 87 + (i - 1) * 78 + 66,
            // giving 153, 231 and so on, with width 74. Each area is drawn with id 14 + i.
            if (i == 0)
            {
                draw_win_cur_area(app, gameSystem.KEY_DIR_11, 87, 280, 62, cur_flg, cur_sub, 100, (long)(14 + i));
            }
            else
            {
                draw_win_cur_area(app, gameSystem.KEY_DIR_11, 87 + (i - 1) * 78 + 66, 280, 74, cur_flg, cur_sub, 100, (long)(14 + i));
            }
            if (i == 0)
            {
                if (gameSystem.japan)
                {
                    drawString_sub(app, "一括設定", gameSystem.KEY_DIR_31, 96, 8);
                }
                else
                {
                    drawString_sub(app, "Collective Settings", gameSystem.KEY_DIR_31, 96, 8);
                }
            }
            else
            {
                // A member column shows the member's name and, below it, the name string of the
                // tactic stored at scr_hensu[1013 + id].
                int chr_id = (int)app.scr_hensu[269 + (i - 1)];
                drawString_sub(app, get_chr_name(app, chr_id), gameSystem.KEY_DIR_31, 96 + (i - 1) * 78 + 66, 8);
                if (gameSystem.japan)
                {
                    drawString_sub(app, text[(int)app.scr_hensu[1013 + chr_id] * 3], gameSystem.KEY_DIR_31, 123 + (i - 1) * 78 + 66, 8);
                }
                else
                {
                    drawString_sub(app, text2[(int)app.scr_hensu[1013 + chr_id] * 3], gameSystem.KEY_DIR_31, 123 + (i - 1) * 78 + 66, 8);
                }
            }
        }
        __setColor(app, 16777215);
        setHutiColor(app, 0);
        if (gameSystem.japan)
        {
            drawString_sub(app, "作戦を変更するキャラを選んでください。", 480, gameSystem.KEY_DIR_2, 9);
            drawString_sub(app, "行動率\u3000◎高い\u3000〇普通\u3000△低い\u3000×しない", 480, gameSystem.KEY_DIR_MENU, 9);
        }
        else
        {
            drawString_sub(app, "Choose a tactic for a character.", 480, gameSystem.KEY_DIR_2, 9);
            drawString_sub(app, "Action rate: ◎High\u3000〇Normal\u3000△Low\u3000×None", 480, gameSystem.KEY_DIR_MENU, 9);
        }
        drag_area_set(0, 335, gameSystem.KEY_DIR_23, 600, 530, 0, gameSystem.KEY_DIR_ANA_ALL, 5, 1, 600, 86, 0, 92);
        // cur_mode is -2 while the column row has focus and -1 while the list has focus; the list
        // draw receives it with the cursor index.
        int cur_mode = -1;
        if (app.selGrp == 0)
        {
            cur_mode = -2;
        }
        if (gameSystem.japan)
        {
            item_list_draw(app, 335, 87, 600, 86, 0, 92, app.have_item_list, text, ref app.itemIdxSta, 5, app.have_item_list_max, 1, (int)app.itemIdx, cur_mode, 0, -1);
        }
        else
        {
            item_list_draw(app, 335, 87, 600, 86, 0, 92, app.have_item_list, text2, ref app.itemIdxSta, 5, app.have_item_list_max, 1, (int)app.itemIdx, cur_mode, 0, -1);
        }
        // While the column row has focus, a filled rectangle is drawn over the list area after the
        // list.
        if (app.selGrp == 0)
        {
            fillRectRGB(335, 87, 600, 458, 2130706432, 0, 1);
        }
    }
    /// <summary>
    /// Back from the list only returns focus to the column row. Back from the column row sets the
    /// caller's fields (selSys 1, selMnu 6, a three-entry selector) and closes the screen.
    /// </summary>
    private void menu_tactics_ret(gameSystem.GameLib app)
    {
        if (app.selGrp != 0)
        {
            app.selGrp = 0;
            sel_ctrl_sub_init(app, 0, (int)app.selSys, (int)(app.player_max + 1), 1, 1);
        }
        else
        {
            app.selSys = 1;
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            app.selMnu = 6;
            sel_ctrl_sub_init(app, 1, (int)app.selSys, 3, 1, 1);
            kill_menu();
        }
    }
    /// <summary>
    /// Points the list cursor at the column's stored tactic, or 0 for the collective column, and
    /// scrolls the five-row window to show it. An itemIdx at or past itemIdxSta + 5 makes
    /// itemIdxSta = itemIdx - 4, and one above the window makes itemIdxSta = itemIdx. With five
    /// entries in five rows, a tactic from 0 to 4 leaves a start of 0 unchanged. drag_button_init
    /// then matches the drag state to that start.
    /// </summary>
    private void tactics_cur_init(gameSystem.GameLib app)
    {
        if (app.selSys == 0)
        {
            app.itemIdx = 0;
        }
        else
        {
            app.itemIdx = (short)((int)app.scr_hensu[1013 + (int)app.scr_hensu[269 + (int)(app.selSys - 1)]]);
        }
        if (app.itemIdx >= (short)((int)app.itemIdxSta + 5))
        {
            app.itemIdxSta = (short)((int)(app.itemIdx - 5 + 1));
        }
        else
        {
            if (app.itemIdx < (short)((int)app.itemIdxSta))
            {
                app.itemIdxSta = app.itemIdx;
            }
        }
        drag_button_init(0, 1, 524, 100, (int)app.have_item_list_max, 5, 1, (int)app.itemIdxSta);
    }
    /// <summary>
    /// Opens the equipment screen on the first party member. set_hurts_chk runs for every member
    /// first; then the status image and the equipment list for member 0 and slot 0 are loaded
    /// before the handlers are pushed with add_menu.
    /// </summary>
    private void menu_soubi_init(gameSystem.GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.show_chr_sel = 1;
        app.show_chr = 0;
        for (int i = 0; i < (int)app.player_max; i++)
        {
            set_hurts_chk(app, (int)app.scr_hensu[269 + i]);
        }
        app.show_equ_sel = 0;
        app.selEqu = 0;
        app.selAsk = 0;
        app.genCnt = 0;
        app.selOptSta = 1;
        int chr_idx = (int)app.scr_hensu[269 + (int)app.show_chr];
        app.sub_cock_draw_cancel_flg = 1;
        menu_stat_img_set(app, chr_idx);
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        soubi_list_set(app, (int)app.scr_hensu[269 + (int)app.show_chr], (int)app.selEqu);
        add_menu(new gameSystem.Delegate(this.menu_soubi_ctrl), new gameSystem.Delegate(this.menu_soubi_draw), new gameSystem.Delegate(this.menu_soubi_ret));
    }
}
