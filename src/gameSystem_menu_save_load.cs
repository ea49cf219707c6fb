/*
 * Runs the save and load screens as per-frame state machines driven by app.sys_menu_pha. For
 * saving, the player browses file pages in KEY_DIR_11, confirms in KEY_DIR_12, and then sees a
 * failure message in KEY_DIR_14 or a success message in the remaining phase. menu_save_draw
 * renders whichever phase is current, and menu_save_ret handles the back action. Loading starts in
 * menu_load_init, which snapshots the selection state into the bk_* fields. menu_load_ctrl then
 * runs a browse phase (KEY_DIR_7) and a confirm phase (KEY_DIR_8) that ends in game_load. Both
 * paths map the chosen file index to a storage slot the same way: 0 to 2 map directly and higher
 * values add one, and every confirmed save also writes slot 3.
 */
using System;
using System.IO;
using UnityEngine;

public partial class gameSystem 
{
	/// <summary>
	/// This file only ever sets this to 1, on the exits from the save menu into the shop, gatya and
	/// review flows and in menu_save_ret.
	/// </summary>
	int interstitial_request_cancel_flg = 0;	// 1:次のインタースティシャル広告を出さない
	/// <summary>
	/// Set to 1 once a save has been attempted in the confirm phase, and cleared when the failure
	/// or success message is dismissed.
	/// </summary>
	int menu_ret_cancel_flg = 0;			// 1:メニューから戻れない
	/// <summary>
	/// Read by menu_save_ret, where the value 2 together with kakin_shop_flg 2 routes the exit
	/// through menu_kakin_ret; nothing in this file assigns it.
	/// </summary>
	int menu_func_exec_idx;					// 実行中のメニュー機能番号
    #region VARIABLE


    /// <summary>
    /// Built by sel_ans_tbl_make from seven two-entry rows plus a two-entry and a three-entry list.
    /// menu_save_draw uses row 6, or row USER_KEY_BUTTON_MAX in the shop flow, as the answer pair
    /// of the save confirmation, so row positions must stay aligned with e_menu_sel_ans_str_tbl.
    /// </summary>
    string[ ][ ] menu_sel_ans_str_tbl = sel_ans_tbl_make( new string[ 7 ][ ]{
        new string[ 2 ]{ "誑げ", "冪" },
        new string[ 2 ]{ "冪k", "誑げ" },
        new string[ 2 ]{ "冪k", "誑げ" },
        new string[ 2 ]{ "冪k", "誑げ" },
        new string[ 2 ]{ "冪k", "誑げ" },
        new string[ 2 ]{ "?||", "冪k" },
        new string[ 2 ]{ "冪k", "誑げ?羚s?v?C?‗?M?修択?オ譽汚?蟯?＠?H" }
    }, new string[ 2 ]{ "はい", "いいえ" }, new string[ 3 ]{ "並び順", "作戦", "隊列" } );
    /// <summary>
    /// English counterpart of menu_sel_ans_str_tbl; it is indexed with the same txt_y, so its rows
    /// must stay in the same order.
    /// </summary>
    string[ ][ ] e_menu_sel_ans_str_tbl = sel_ans_tbl_make( new string[ 7 ][ ]{
        new string[ 2 ]{ "Yes", "No" },
        new string[ 2 ]{ "No", "Yes" },
        new string[ 2 ]{ "No", "Yes" },
        new string[ 2 ]{ "No", "Yes" },
        new string[ 2 ]{ "No", "Yes" },
        new string[ 2 ]{ "||", "No" },
        new string[ 2 ]{ "No", "Continue with me?" }
    }, new string[ 2 ]{ "Yes", "No" }, new string[ 3 ]{ "Order", "Tactics", "Formation" } );


    /// <summary>
    /// Answer pair of the return-to-title dialog, drawn with the highlighted index computed as
    /// (genFlg + 1) &amp; 1.
    /// </summary>
    static string[] ask_str = new string[2]{ "タイトルに戻る", "キャンセル" };
    static string[] e_ask_str = new string[2]{ "Back to Title", "Cancel" };
    #endregion

    /// <summary>
    /// Per-frame input handler for the save menu. Depending on sys_menu_pha it moves between pages,
    /// opens the confirmation, writes the chosen slot plus slot 3, and handles dismissal of the
    /// result message, which can leave the menu for the shop, review or gatya flows. fly_k marks
    /// that this frame's input has been consumed, so the title_jump block at the end does not act
    /// on the same press.
    /// </summary>
    private void menu_save_ctrl( gameSystem.GameLib app )
    {
        int sc_key_idx;
        int fly_k = 0;
        long save_st;
        long save_ed;
        int ok_flg = 0;

        // Sets this cptDrw bit on every frame while in shop states 2 or 3 or in gatya mode;
        // menu_save_ret repeats the same check.
        if ( ( app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 ) || app.kakin_gatya_flg > 0 ) {
            app.cptDrw |= 0x4000000;
        }

        // All phase handling is skipped while menu_act_time is non-zero or a title exit is
        // pending; the title_jump block at the end also requires menu_act_time to be 0.
        if ( app.menu_act_time == 0 && app.title_menu_end_flg == 0 ) {
            if ( app.sys_menu_pha == KEY_DIR_11 ) {
                int touch_rslt;

                // A page-edge flick is checked first. Only when there is none (0) is a tap on the
                // page window tested. Results 2 and 3 jump to the first page or the last page
                // (selEqu - 1).
                touch_rslt = menu_flick_chk( app, app.menu_csr, app.selEqu - 1 );
                if ( touch_rslt == 0 ) {
                    touch_rslt = page_window_touch_ctrl( app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr );
                    // The page-window result is 1-based, so a result of 3 selects page 2. A tap on
                    // the page already shown only resets the touch state.
                    if ( touch_rslt > 0 ) {
                        if ( touch_rslt - 1 != app.menu_idx_start ) {
                            snd_req_sub( app, KEY_DIR_10, 1 );
                            menu_flick_set( app, touch_rslt - 1, app.menu_idx_start, 1, 0 );
                        }
                        else {
                            page_window_touch_init( app );
                        }
                    }
                }
                else if ( touch_rslt == 2 ) {
                    menu_flick_set( app, 0, app.menu_idx_start, 1, 1 );
                }
                else if ( touch_rslt == 3 ) {
                    menu_flick_set( app, app.selEqu - 1, app.menu_idx_start, 1, 1 );
                }

                // Item selection is processed only while no return-to-title dialog is open (genCnt
                // 0) and selGrp or title_jump is set. Otherwise menu_sel is forced to -1, so
                // nothing can be confirmed this frame.
                if ( app.genCnt == 0 && ( app.selGrp != 0 || app.title_jump != 0 ) ) {
                    app.menu_sel =  menu_proc( app, 
                        app.menu_one_page_data,			/* send_data		*/
                        app.selEqu,						/* sendnum			*/
                        app.selEqu,						/* showmax			*/
                        -1,							/* nokori			*/
                        -1,							/* setcursor		*/
                        95,							/* whigt			*/
                        0,							/* colmax			*/
                        -1,						/* colx				*/
                        app.cur_col,				/* coly				*/
                        -1,							/* colw				*/
                        USER_KEY_BUTTON_MAX,			/* btncnt			*/
                        3				/* flg				*/
                        );
                }
                else {
                    app.menu_sel = -1;
                }

                // When the flick animation finishes, the cursor and menu_idx_start are
                // resynchronised. A pending jump target takes priority and is reset to -1, which
                // menu_save_draw also checks.
                touch_rslt = menu_flick_ctrl( app, ref app.menu_csr, 1 );
                if ( touch_rslt != 0 ) {
                    if ( app.menu_flick_jump_idx >= 0 ) {
                        app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
                        app.menu_flick_jump_idx = -1;
                    }
                    else {
                        app.menu_idx_start = app.menu_csr;
                    }
                }


                {
                    if ( app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0 || app.genCnt != 0 ) {
                        // A slot pick opens the confirmation only if no key in mask 0x300
                        // triggered this frame and no dialog is open. selAsk starts at 0, and the
                        // confirm phase treats 0 as agreeing to save.
                        if ( app.menu_sel != -1 && ( app.joyTrg & 0x300L ) == 0 && app.genCnt == 0 ) {
                            app.selAsk = 0;
                            sel_ctrl_init( app, 1, app.selAsk, 2 );
                            app.sys_menu_pha = KEY_DIR_12;
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            app.joy_wait = 3;
                        }
                        else if ( app.genCnt != 0 ) {
                            // Handles the return-to-title dialog. A direct choice key from mask
                            // 0xC0000 maps to 0 or 1 through get_sc_key_idx minus 4. Picking a
                            // different value moves the highlight. Picking the highlighted one, or
                            // any pick in touch mode, sets fly_k and confirms.
                            if ( ( app.joyCnt & 0x4C9L ) == 0 &&
                                ( app.joyTrg & 0xC0000L ) != 0 ) {
                                sc_key_idx = get_sc_key_idx( app.joyTrg & 0xC0000L ) - 4;
                                if ( app.genFlg != sc_key_idx ) {
                                    app.genFlg = ( sbyte ) sc_key_idx;
                                    if ( touch_mode == 0 ) {
                                        snd_req_sub( app, KEY_DIR_9, 1 );
                                    }
                                    else {
                                        fly_k = 1;
                                    }
                                }
                                else {
                                    fly_k = 1;
                                }
                            }

                            if ( ( app.joyTrg & ( _KEY_DIR_SOFT1 | _KEY_DIR_SELECT ) ) != 0 || fly_k != 0 ) {
                                if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || fly_k != 0 ) {
                                    snd_req_sub( app, KEY_DIR_10, 1 );
                                    // Confirming with genCnt 1 and genFlg 0 switches gamPha to 5.
                                    // Any other combination closes one dialog level by
                                    // decrementing genCnt, clamped at 0.
                                    if ( app.genCnt == 1 && app.genFlg == 0 ) {
                                        app.gamPha = 5;
                                    }
                                    else {
                                        // Soft-key layout 3 is the default. Layout 9 applies when
                                        // saving from a clear or taiken save; the taiken check
                                        // comes second, so it wins.
                                        if ( app.clr_save_flg == 0 ) {
                                            app.sftKeyChg = 3;
                                        } else {
                                            app.sftKeyChg = 9;
                                            app.sftKeyChg2 = 0;
                                        }
                                        if ( app.taiken_save_flg != 0 ) {
                                            app.sftKeyChg = 9;
                                            app.sftKeyChg2 = 0;
                                        }
                                        app.genCnt--;
                                        if ( app.genCnt < 0 ) app.genCnt = 0;
                                    }
                                }
                                else {
                                    // SOFT1 without SELECT also closes one dialog level, but never
                                    // changes gamPha.
                                    snd_req_sub( app, KEY_DIR_10, 1 );
                                    if ( app.clr_save_flg == 0 ) {
                                        app.sftKeyChg = 3;
                                    } else {
                                        app.sftKeyChg = 9;
                                        app.sftKeyChg2 = 0;
                                    }
                                    if ( app.taiken_save_flg != 0 ) {
                                        app.sftKeyChg = 9;
                                        app.sftKeyChg2 = 0;
                                    }
                                    app.genCnt--;
                                    if ( app.genCnt < 0 ) app.genCnt = 0;
                                }
                            }
                            else if ( ( app.joyCnt & 0xC0L ) != 0 && app.genCnt <= 2 ) {
                                // Holding a key in mask 0xC0 toggles genFlg: (0 + 1) & 1 gives 1
                                // and (1 + 1) & 1 gives 0. This works only while genCnt is at most
                                // 2.
                                app.genFlg = ( sbyte ) ( ( app.genFlg + 1 ) & 1 );
                                snd_req_sub( app, KEY_DIR_9, 1 );
                            }

                            // Unless the dialog is at level 1, the method stops here, skipping the
                            // title_jump soft-key block below.
                            if ( app.genCnt != 1 ) {
                                return;
                            }
                        }
                    }
                }
            }
            else if ( app.sys_menu_pha == KEY_DIR_12 ) {
                // Both save calls below receive the same timestamp: save_st goes to the chosen
                // slot and save_ed to slot 3.
                save_st = save_ed = now_get_game_time( app );
                // Uses the same direct-choice rule as the dialog: a new value moves the highlight,
                // and a repeated value or a touch-mode pick confirms through fly_k.
                if ( ( app.joyTrg & 0xC0000L ) != 0 ) {
                    sc_key_idx = get_sc_key_idx( app.joyTrg & 0xC0000L ) - 4;
                    if ( app.selAsk != sc_key_idx ) {
                        app.selAsk = sc_key_idx;
                        sel_ctrl_init( app, 1, app.selAsk, 2 );
                        if ( touch_mode == 0 ) {
                            snd_req_sub( app, KEY_DIR_9, 1 );
                        }
                        else {
                            fly_k = 1;
                        }
                    }
                    else {
                        fly_k = 1;
                    }
                }
                else {
                    app.selAsk = sel_ctrl( app );
                }

                // SOFT1 cancels back to browsing. Setting fly_k keeps the title_jump block at the
                // end from reading the same SOFT1 press as a title exit.
                if ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
                    snd_req_sub( app, KEY_DIR_10, 1 );
                    app.sys_menu_pha = KEY_DIR_11;
                    fly_k = 1;
                    if ( app.clr_save_flg != 0 ) {
                        app.sftKeyChg = 9;
                    }
                    app.sftKeyChg2 = 0;
                }
                else if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || fly_k != 0 ) {
                    app.sys_menu_pha = KEY_DIR_11;
                    fly_k = 1;
                    app.joy_wait = 3;
                    snd_req_sub(app, KEY_DIR_10, 1);
                    if (app.clr_save_flg != 0 || app.taiken_save_flg != 0) {
                        app.sftKeyChg = 9;
                    }
                    // Only answer 0 saves. Any other answer just returns to browsing with the soft
                    // keys updated above.
                    if ( app.selAsk == 0 ) {
                        // In the shop-jump or review flow outside the shop, scr_hensu 7, 276 and
                        // 277 are overwritten before saving. They are restored from
                        // keep_msg_game[2], [0] and [1] right after, so only the written file
                        // holds the overwritten values.
                        if ( app.kakin_jump_flg != 0 || app.review_flg != 0 ) {
                            if ( app.kakin_shop_flg == 0 ) {
                                app.scr_hensu[ 7 ] = 1;
                                app.scr_hensu[ 276 ] = 0;
                                app.scr_hensu[ 277 ] = 0;
                            }
                        }
                        // In the shop flow the target slot index is stored with the same mapping.
                        // The KEY_DIR_13 phase set here is overwritten below by the save result.
                        if (isKakinShop(app))
                        {
                            if (app.menu_sel < 3)
                            {
                                indexAutoSaveKakinShop = app.menu_sel;
                            }
                            else{
                                indexAutoSaveKakinShop = app.menu_sel + 1;
                            }
                            app.sys_menu_pha = KEY_DIR_13;
                        }
                        app.startGameTime = currentTimeMillis();
                        // The file index skips slot 3. For example, menu_sel 2 writes slot 2,
                        // menu_sel 3 writes slot 4, and menu_sel 4 writes slot 5.
                        if ( app.menu_sel < 3 ) {
                            ok_flg = game_save( app, save_st, app.menu_sel );
                        }
                        else {
                            ok_flg = game_save( app, save_st, app.menu_sel + 1 );
                        }

                        // This second write to slot 3 happens after every confirmed save. Its
                        // result is not checked; only ok_flg decides success.
                        game_save( app, save_ed, 3 );

                        // The page item data is rebuilt after the writes. menu_load_init likewise
                        // calls this before reading sav_tmp_dat.
                        save_item_make( app );

                        // A positive ok_flg means success: the phase becomes KEY_DIR_13 and
                        // analytics are sent. Zero or a negative value shows the failure message
                        // in KEY_DIR_14.
                        if ( ok_flg > 0 ) {
                            app.sys_menu_pha = KEY_DIR_13;

                            analytics_item_send( app );
                        }
                        else {
                            app.sys_menu_pha = KEY_DIR_14;
                        }
                        menu_ret_cancel_flg = 1;

                        if ( app.kakin_jump_flg != 0 || app.review_flg != 0 ) {
                            if ( app.kakin_shop_flg == 0 ) {
                                app.scr_hensu[ 276 ] = app.keep_msg_game[ 0 ];
                                app.scr_hensu[ 277 ] = app.keep_msg_game[ 1 ];
                                app.scr_hensu[ 7 ] = app.keep_msg_game[ 2 ];
                            }
                            else {
                                // Shop state 3 later makes menu_save_ret set selMnu 9, and it also
                                // triggers the cptDrw bit at the top of this method.
                                app.kakin_shop_flg = 3;
                            }
                        }
                    }
                }
            }
            else if ( app.sys_menu_pha == KEY_DIR_14 ) {
                // The failure message is dismissed by mask 0x4000, SOFT1 or SELECT, all with the
                // same sound. The menu returns to browsing with any dialog and menu_ret_cancel_flg
                // cleared.
                if ( ( app.joyTrg & ( 0x4000L | _KEY_DIR_SOFT1 | _KEY_DIR_SELECT ) ) != 0 ) {
                    if ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
                        snd_req_sub( app, KEY_DIR_10, 1 );
                    }
                    else {
                        snd_req_sub( app, KEY_DIR_10, 1 );
                    }

                    if ( app.clr_save_flg == 0 ) {
                        app.sftKeyChg = 3;
                    }
                    else {
                        app.sftKeyChg = 9;
                    }

                    if ( app.taiken_save_flg != 0 ) {
                        app.sftKeyChg = 9;
                    }

                    app.genCnt = 0;
                    app.sftKeyChg2 = 0;
                    app.sys_menu_pha = KEY_DIR_11;
                    app.joy_wait = 3;
                    menu_ret_cancel_flg = 0;
                    fly_k = 1;

                    // In the shop-jump or review flow, a shop state other than 0 returns to 2,
                    // which menu_save_ret treats as a return to the shop.
                    if ( app.kakin_jump_flg != 0 || app.review_flg != 0 ) {
                        if ( app.kakin_shop_flg != 0 ) {
                            app.kakin_shop_flg = 2;
                        }
                    }
                }
            }
            else {
                // Any other phase is the success message. It is dismissed the same way, but the
                // shop, review and gatya flows also leave the menu here. Because sys_menu_pha is
                // already KEY_DIR_11, menu_save_ret takes its full-exit branch.
                if ( ( app.joyTrg & ( 0x4000L | _KEY_DIR_SOFT1 | _KEY_DIR_SELECT ) ) != 0 ) {
                    if ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
                        snd_req_sub( app, KEY_DIR_10, 1 );
                    }
                    else {
                        snd_req_sub( app, KEY_DIR_10, 1 );
                    }

                    if ( app.clr_save_flg == 0 ) {
                        app.sftKeyChg = 3;
                    }
                    else {
                        app.sftKeyChg = 9;
                    }

                    if ( app.taiken_save_flg != 0 ) {
                        app.sftKeyChg = 9;
                    }

                    app.genCnt = 0;
                    app.sftKeyChg2 = 0;
                    app.sys_menu_pha = KEY_DIR_11;
                    app.joy_wait = 3;
                    menu_ret_cancel_flg = 0;
                    fly_k = 1;

                    if ( app.kakin_jump_flg != 0 || app.review_flg != 0 ) {
                        // The next interstitial is suppressed only when leaving for the shop, not
                        // for review.
                        if (app.review_flg == 0)
                        {
                            interstitial_request_cancel_flg = 1;
                        }
                        menu_save_ret(app);
                        app.selSys = 0;
                        app.selGrp = 0;
                        app.kakin_jump_flg = 0;
                        // Outside the shop this clears mnuFlg, cptDrw bit 0x20 and scr_hensu[7].
                        // Inside the shop it moves the shop to state 1.
                        if (app.kakin_shop_flg == 0)
                        {
                            app.mnuFlg = 0;
                            app.cptDrw &= ~0x00000020;
                            app.scr_hensu[7] = 0;
                        }
                        else{
                            app.kakin_shop_flg = 1;
                        }
                        app.sftKeyChg = 3;
                        app.sftKeyChg2 = 0;
                        // Review takes precedence over the ad-clear case. isKoukokuClear is
                        // consumed once, before switching the shop to phase 2.
                        if (app.review_flg != 0)
                        {
                            review_jump_set(app);
                        }
                        else if (isKoukokuClear)
                        {
                            isKoukokuClear = false;
                            changePhaseKakinShop(app, 2);
                        }
                        kakin_sel_ctrl_init(app, app.selGrp);
                    }
                    else if ( app.kakin_gatya_flg > 0 ) {
                        // selOpt is set to 1 so that menu_save_ret copies it into selSys and keeps
                        // kakin_gatya_flg, which it clears only when selSys is 0. selOpt is reset
                        // afterwards.
                        app.selOpt = 1;
                        interstitial_request_cancel_flg = 1;
                        menu_save_ret( app );
                        app.selOpt = 0;
                        app.sftKeyChg = 3;
                        app.sftKeyChg2 = 0;
                    }
                }
            }
        }

        // A title-entered save menu can be left with SOFT1 only while browsing with no dialog
        // open, and only if no earlier branch consumed input this frame (fly_k 0).
        if ( app.title_jump != 0 && app.menu_act_time == 0 && fly_k == 0 && app.sys_menu_pha == KEY_DIR_11 && app.genCnt == 0 ) {
            if ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
                snd_req_sub( app, KEY_DIR_10, 1 );

                if ( app.clr_save_flg == 0 && app.taiken_save_flg == 0 ) {
                    // A normal save restores the bk_* selection snapshot, the previous game phase
                    // and the previous BGM, and redraws the map.
                    app.selNum = app.bk_selNum;
                    app.selVec = app.bk_selVec;
                    app.selMax = app.bk_selMax;
                    app.selXlen = app.bk_selXlen;
                    app.selLoopMode = app.bk_selLoopMode;

                    app.gamPha = app.bk_gamPha;
                    bgm_req( app, app.bk_bgm );

                    app.sftKeyChg = 3;
                    app.sftKeyChg2 = 0;
                    if ( app.title_jump != 0 ) {
                        app.sftKeyChg2 = KEY_DIR_6;
                        app.sync_time = KEY_DIR_ALL;
                        app.mnuFlg &= ~(0x00000030);
                        app.map_rewrite_flg = 1;
                        app.scr_hensu[7] = 0;
                    }

                    sel_ctrl_sub_init( app, 2, app.selSys, 8, 4, 1 );
                    app.title_jump = 0;
                }
                else {
                    // After a clear or taiken save, SOFT1 opens the return-to-title dialog with
                    // genFlg 1. Confirming it unchanged decrements genCnt to 0 instead of setting
                    // gamPha 5, so the player must toggle to 0 to leave.
                    app.genCnt = 1;
                    app.genFlg = 1;
                    app.sftKeyChg = 3;
                    app.sftKeyChg2 = 0;
                }
            }
        }
    }

    /// <summary>
    /// Draws the save menu frame by frame. It draws the window, the page indicator, one or two file
    /// pages depending on whether a slide is in progress, and the page arrows with their touch
    /// zones. It then adds the overlay for the current phase: the return-to-title dialog, the save
    /// confirmation, the failure message, or the success message.
    /// </summary>
    private void menu_save_draw( gameSystem.GameLib app )
    {
        string[] str = new string[ 2 ];
        int i;
        int LOOP_CNT;
        // The page drawn is the cursor page, unless a flick jump is pending; in that case the jump
        // target is drawn.
        int save_idx = app.menu_csr;

        int selx_l;
        int selx_r;
        int slide_dir = 1;
        int draw_base_x = 0;
        int draw_base_y = 0;
        RectInt clip;
        int sCNT = 2;

        // Arrow offsets are filled from aPos by getPosision only in the shop flow; entry 0 shifts
        // the left arrow and entry 1 the right arrow.
        Pos2Int[] vPos = new Pos2Int[sCNT];
        for (i = 0; i < sCNT; i++) { vPos[i] = new Pos2Int(); }
        Pos2Int[] aPos = new Pos2Int[] { new Pos2Int(0, 30), new Pos2Int(-504, 32) };

        if (isKakinShop(app)) {
            getPosision( ref vPos , aPos );
        }

        // The clip rectangle is inset 6 px on each side horizontally and 12 px vertically from a
        // 960x480 area, giving 948x456 at (6, 66).
        clip = new RectInt( 6, 66, 960 - 12, 480 - 24 );

        selx_r = 900 + vPos[1].x;
        selx_l = 10 + vPos[0].x;

        if ( app.menu_flick_jump_idx >= 0 ) {
            save_idx = app.menu_flick_jump_idx;
        }


        window_draw( app, clip.x, clip.y, clip.width, clip.height, KEY_DIR_2, 0, 100 );

        // During a flick jump the page indicator shows the jump target with no slide offset;
        // otherwise it follows the cursor and the current slide.
        if ( app.menu_flick_jump_idx >= 0 ) {
            page_window_draw( app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_flick_jump_idx, 0, 960 );
        }
        else {
            page_window_draw( app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr, app.menu_pos_add_x, 960 );
        }
        drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0 );

        {
            // When not sliding, one page is drawn. While sliding, two pages are drawn: the draw
            // queue is flushed and reinitialised with the screen offset, and clipping is turned
            // off until the block after the loop restores both.
            if ( app.menu_pos_add_x == 0 ) {
                LOOP_CNT = 1;
            }
            else {
                req_flush( 1 );
                g2d_req_init( layer_zoom[cam_layer], draw_base_x + screen_ofx, draw_base_y - screen_ofy, 960, 640, 480, 320 );
                clip_enable_flg = false;
                draw_base_x -= screen_ofx;
                draw_base_y -= screen_ofy;
                LOOP_CNT = 2;
            }

            for ( int i2 = 0; i2 < LOOP_CNT; i2++ ) {
                int page_x;
                int page_y;

                // Example with menu_pos_add_x -200 and offset 0: the current page sits at x 280,
                // and the second pass draws cursor + 1 at 280 + 960 = 1240. With +200, slide_dir
                // becomes -1 and cursor - 1 is drawn at 680 - 960 = -280.
                page_x = draw_base_x + 480 + app.menu_pos_add_x;
                if ( i2 != 0 && app.menu_pos_add_x > 0 ) {
                    slide_dir = -1;
                }

                // During a jump, the neighbour page is the jump target rather than the adjacent
                // file.
                if ( app.menu_flick_jump_idx >= 0 && i2 > 0 ) {
                    save_idx = app.menu_flick_jump_idx;
                }
                else {
                    save_idx += ( i2 * slide_dir );
                }

                page_x += ( 960 * ( i2 * slide_dir ) );
                page_y = draw_base_y + 106 - 40;

                save_item_draw( app, save_idx, page_x, page_y, save_idx );
            }

            if ( app.menu_pos_add_x != 0 ) {
                req_flush( 1 );
                g2d_req_init( layer_zoom[cam_layer] );
                clip_enable_flg = true;
            }
        }

        {
            // The arrows bob 0 to 3 px outward using sysTim / 4 % 4. The left arrow and the right
            // arrow also register the SC_UP and SC_DN touch zones at nearly the same spots.
            draw_ptn_sub2( app, 265, selx_l - app.sysTim / 4 % 4, 288 + vPos[0].y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
            sys_key_req( KEY_DIR_SC_UP, selx_l, 288 + vPos[0].y + 2, KEY_DIR_ANA_ALL, 60, 1, 2 );

            draw_ptn_sub2( app, 266, selx_r + app.sysTim / 4 % 4, 288 + vPos[1].y, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
            sys_key_req( KEY_DIR_SC_DN, selx_r - 5, 288 + vPos[1].y + 2, KEY_DIR_ANA_ALL, 60, 1, 2 );

            if (isKakinShop(app))
            {
                drawSaveChar(app, 0, 0, clip);
            }
        }
        if ( app.sys_menu_pha == KEY_DIR_11 ) {
            // The return-to-title dialog is drawn only at dialog level 1, over a half-transparent
            // black fill (alpha 0x7F).
            if ( app.genCnt != 0 && app.genCnt == 1 ) {
                if (  japan )
                {
                    str[ 0 ] = "タイトルに戻りますか？";
                    str[ 1 ] = "";
                }
                else {
                    str[ 0 ] = "Return to title?";
                    str[ 1 ] = "";
                }

                fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1 );

                if ( japan ) {
                    sel_window_draw( app, 8, 205, str, ask_str, 2, ( app.genFlg + 1 ) & 1, KEY_DIR_5, 1 );
                }
                else {
                    sel_window_draw( app, 8, 205, str, e_ask_str, 2, ( app.genFlg + 1 ) & 1, KEY_DIR_5, 1 );
                }
            }
        }
        else if ( app.sys_menu_pha == KEY_DIR_12 ) {
            // Answer row 6 is the default; the shop flow uses row USER_KEY_BUTTON_MAX of the same
            // table.
            int txt_y = 6;

            if (isKakinShop(app))
            {
                txt_y = USER_KEY_BUTTON_MAX;

                if (  japan )
                {
                    str[ 0 ] = string.Format("データ．{0}をセーブ場所にしますか？", get_str_large_num( app, app.menu_sel + 1, 1) );
                }
                else {
                    str[ 0 ] = string.Format("Use File {0} as a save space?", get_str_large_num( app, app.menu_sel + 1, 1) );
                }
            }
            else {
                if (  japan )
                {
                    // The overwrite wording is chosen when the first entry of sav_tmp_dat for
                    // menu_sel is non-zero. The number shown is menu_sel + 1, not the mapped slot.
                    if ( app.sav_tmp_dat[ app.menu_sel ][ 0 ] != 0 ) {
                        str[ 0 ] = string.Format("データ．{0}を上書きしてセーブしますか？", get_str_large_num( app, app.menu_sel + 1, 1) );
                    }
                    else {
                        str[ 0 ] = string.Format("データ．{0}にセーブしますか？", get_str_large_num( app, app.menu_sel + 1, 1) );
                    }
                }
                else {
                    if ( app.sav_tmp_dat[ app.menu_sel ][ 0 ] != 0 ) {
                        str[ 0 ] = string.Format( "Overwrite File {0}?", get_str_large_num( app, app.menu_sel + 1, 1) );
                    }
                    else {
                        str[ 0 ] = string.Format( "Save to File {0}?", get_str_large_num( app, app.menu_sel + 1, 1) );
                    }
                }
            }

            str[ 1 ] = "";

            fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1 );

            if ( japan ) {
                sel_window_draw( app, 8, 205, str, menu_sel_ans_str_tbl[ txt_y ], 2, ( app.selAsk + 1 ) & 1, KEY_DIR_5, 1 );
            }
            else {
                sel_window_draw( app, 8, 205, str, e_menu_sel_ans_str_tbl[ txt_y ], 2, ( app.selAsk + 1 ) & 1, KEY_DIR_5, 1 );
            }

            // In gatya mode, an extra yellow line under the confirmation explains the auto-save.
            if ( app.kakin_gatya_flg != 0 ) {
                __setColor( app, 0xffff00 );
                if ( japan ) {
                    drawString_sub( app, "（挑戦１回ごとに、このデータに自動でセーブされます）", 480, 257, 9 );
                }
                else {
                    drawString_sub( app, "(Each time the game is challenged, the game will be auto-saved.)", 480, 257, 9 );
                }
            }
        }
        else if ( app.sys_menu_pha == KEY_DIR_14 ) {
            // The failure message shows a blinking pattern 225 whose y cycles through sysTim / 4 %
            // 5. It registers key 14 across the whole screen; the dismissal mask 0x4000 in
            // menu_save_ctrl is 1 << 14.
            fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1 );

            window_draw( app, 8, 205, 944, 230, 1, 2, 100 );
            __setColor(app, 0xffffff);
            setShadowColor( app, 0 );

            if ( japan ) {
                str[ 0 ] = string.Format("データ．{0}にセーブできませんでした。", get_str_large_num( app, app.menu_sel + 1, 1) );
                drawString_sub( app, str[ 0 ], 480, 294, 9 );
                drawString_sub( app, "空き容量や設定等をご確認ください。", 480, 320, 9 );
            }
            else {
                str[ 0 ] = string.Format("Cannot save to File {0}.", get_str_large_num( app, app.menu_sel + 1, 1) );
                drawString_sub( app, str[ 0 ], 480, 294, 9 );
                drawString_sub( app, "Please check available space or device settings.", 480, 320, 9 );
            }

            draw_ptn( app, 225, 900 + 2, 355 + app.sysTim / 4 % 5 );

            sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
        }
        else {
            // Success message: the shop flow and plain saves print one line at y 307. Gatya mode
            // moves it up to 277 to fit a two-line red warning.
            fillRectRGB( 0, 0, 960, 640, 0x7F000000, 0, 1 );

            window_draw( app, 8, 205, 944, 230, 1, 2, 100 );
            __setColor(app, 0xffffff);
            setShadowColor( app, 0 );

            if (isKakinShop(app)) {
                if ( japan ) {
                    str[ 0 ] = string.Format("データ．{0}をセーブ場所にしました。", get_str_large_num( app, app.menu_sel + 1, 1) );
                    drawString_sub( app, str[ 0 ], 480, 307, 9 );
                }
                else {
                    str[ 0 ] = string.Format("Used File {0} as save space.", get_str_large_num( app, app.menu_sel + 1, 1) );
                    drawString_sub( app, str[ 0 ], 480, 307, 9 );
                }
            }
            else
            if ( app.kakin_gatya_flg == 0 ) {

                if ( japan ) {
                    str[ 0 ] = string.Format("データ．{0}にセーブしました。", get_str_large_num( app, app.menu_sel + 1, 1) );
                    drawString_sub( app, str[ 0 ], 480, 307, 9 );
                }
                else {
                    str[ 0 ] = string.Format("Saved to File {0}.", get_str_large_num( app, app.menu_sel + 1, 1) );
                    drawString_sub( app, str[ 0 ], 480, 307, 9 );
                }
            }
            else {
                if ( japan ) {
                    str[ 0 ] = string.Format("データ．{0}にセーブしました。", get_str_large_num( app, app.menu_sel + 1, 1) );
                    drawString_sub( app, str[ 0 ], 480, 277, 9 );
                }
                else {
                    str[ 0 ] = string.Format("Saved to File {0}.", get_str_large_num( app, app.menu_sel + 1, 1) );
                    drawString_sub( app, str[ 0 ], 480, 277, 9 );
                }

                __setColor( app, 0xFF7676 );

                if ( japan ) {
                    drawString_sub( app, "（練成に１回挑戦するたびにセーブが行われます。データ破損を防ぐため、", 480, 307, 9 );
                    drawString_sub( app, "練成中は電源を切ったりしないようお願いします）", 480, 337, 9 );
                }
                else {
                    drawString_sub( app, "(Each time the game is challenged, the game will be auto-saved.", 480, 307, 9 );
                    drawString_sub( app, "To prevent data corruption, do not turn off the device while playing.)", 480, 337, 9 );
                }
            }

            draw_ptn( app, 225, 900 + 2, 355 + app.sysTim / 4 % 5 );

            sys_key_req( 14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2 );
        }
    }

    /// <summary>
    /// Back action of the save menu. From browsing, it restores the bk_* selection snapshot and
    /// leaves through one of the shop, review, gatya or normal routes, then requests an
    /// interstitial and closes the menu. From the confirmation, it returns to browsing. In other
    /// phases it only resets kakin_point_henkou and the cptDrw bit.
    /// </summary>
    private void menu_save_ret( gameSystem.GameLib app )
    {
        kakin_point_henkou = false;
        if ( ( app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 ) || app.kakin_gatya_flg > 0 ) {
            app.cptDrw |= 0x4000000;
        }

        if ( app.sys_menu_pha == KEY_DIR_11 ) {
            app.selNum = app.bk_selNum;
            app.selVec = app.bk_selVec;
            app.selMax = app.bk_selMax;
            app.selXlen = app.bk_selXlen;
            app.selLoopMode = app.bk_selLoopMode;

            sel_ctrl_sub_init( app, 2, app.selSys, 8, 4, 1 );
            app.sub_cock_draw_cancel_flg = 0;

            // This check must come before the plain shop-state-2 branch; otherwise menu_kakin_ret
            // would never be reached.
            if ( app.kakin_shop_flg == 2 && menu_func_exec_idx == 2 )
            {
                menu_kakin_ret(app);
                app.review_flg = 0;
                app.kakin_jump_flg = 0;
                interstitial_request_cancel_flg = 1;
            }
            else if ( app.kakin_shop_flg == 2 ) {
                app.kakin_shop_flg = 1;
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;

                app.review_flg = 0;
                app.kakin_jump_flg = 0;
                app.map_rewrite_flg = 1;

                // Restores the shop cursor state from selOpt, selUse and selSubMnu, then rebuilds
                // the shop selection for selGrp.
                app.selSys = app.selOpt;
                app.selGrp = app.selUse;
                app.selAsk = app.selSubMnu;

                kakin_sel_ctrl_init( app, app.selGrp );

                interstitial_request_cancel_flg = 1;
            }
            else if (app.review_flg != 0)
            {
            }
            else if ( app.kakin_gatya_flg > 0 ) {
                app.selSys = app.selOpt;
                app.selGrp = app.selUse;

                // Gatya mode stays active unless the restored selSys is 0.
                if ( app.selSys == 0 ) {
                    app.kakin_gatya_flg = 0;
                }

                kakin_sel_ctrl_init( app, app.selGrp );
                interstitial_request_cancel_flg = 1;
            }
            else {
                // The normal exit sets selMnu 7, or 9 when the save came from shop state 3.
                app.selMnu = 7;
                if ( app.kakin_shop_flg == 3 ) {
                    app.selMnu = 9;
                }
                app.not_flip_cnt = 4;
            }

            // The interstitial is requested on every exit from browsing; some branches above also
            // set the cancel flag first.
            interstitial_request_flg = 1;
            interstitial_req( app, -1, 0 );

            // The return sound is suppressed before the menu is removed.
            menu_ret_snd_cancel_flg = 1;
            kill_menu();
        }
        else if ( app.sys_menu_pha == KEY_DIR_12 ) {
            app.sys_menu_pha = KEY_DIR_11;
            if ( app.clr_save_flg != 0 ) {
                app.sftKeyChg = 9;
            }
            app.sftKeyChg2 = 0;
        }
    }

    /// <summary>
    /// Prepares the load menu. It snapshots the selection fields into bk_* for later restoration,
    /// places the cursor on the file index in sys_save[4], and builds the item data so the cursor
    /// file's image can be set. From in-game it pushes the ctrl/draw/ret trio onto the menu stack;
    /// from the title it switches gamPha to KEY_DIR_7 instead.
    /// </summary>
    private void menu_load_init( gameSystem.GameLib app )
    {
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;

        app.menu_csr = app.sys_save[ 4 ];
        app.selSys = 1;
        app.menu_idx_start = app.menu_csr;

        save_item_make( app );
        menu_mbup_img_set( app, app.sav_tmp_dat[ app.menu_csr ][ 122 ] );

        app.sftKeyChg = 3;

        app.genFlg = 0;
        app.selGrp = 1;
        app.loadAsk = 0;

        if ( app.title_jump == 0 ) {
            add_menu(new gameSystem.Delegate(menu_load_ctrl), new gameSystem.Delegate(menu_load_draw), new gameSystem.Delegate(menu_load_ret));
            app.sub_cock_draw_cancel_flg = 1;
        }
        else {
            app.sftKeyChg2 = 0;
            app.gamPha = KEY_DIR_7;
        }

        // Five pages are shown, so a stored cursor of 5 or more falls back to page 0.
        app.selEqu = 5;
        if ( app.menu_csr >= app.selEqu ) {
            app.menu_csr = 0;
        }

        // Flick and page-touch state are cleared, so no stale slide or tap carries into the new
        // menu.
        menu_flick_init( app );
        page_window_touch_init( app );

        app.sys_menu_pha = KEY_DIR_7;
    }

    /// <summary>
    /// Per-frame input handler for the load menu. KEY_DIR_7 browses pages the same way as the save
    /// menu and opens the confirmation only for non-empty files. KEY_DIR_8 either goes back or
    /// tears down sound and images and loads the mapped slot. Title-entered menus exit in two steps
    /// through title_menu_end_flg.
    /// </summary>
    private void menu_load_ctrl( gameSystem.GameLib app )
    {
        int sc_key_idx;
        int fly_k = 0;

        if ( app.menu_act_time == 0 && app.title_menu_end_flg == 0 ) {
            if ( app.sys_menu_pha == KEY_DIR_7 ) {
                int touch_rslt;

                touch_rslt = menu_flick_chk( app, app.menu_csr, app.selEqu - 1 );
                if ( touch_rslt == 0 ) {
                    touch_rslt = page_window_touch_ctrl( app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr );
                    if ( touch_rslt > 0 ) {
                        if ( touch_rslt - 1 != app.menu_idx_start ) {
                            snd_req_sub( app, KEY_DIR_10, 1 );
                            menu_flick_set( app, touch_rslt - 1, app.menu_idx_start, 1, 0 );
                        }
                        else {
                            page_window_touch_init( app );
                        }
                    }
                }
                else if ( touch_rslt == 2 ) {
                    menu_flick_set( app, 0, app.menu_idx_start, 1, 1 );
                }
                else if ( touch_rslt == 3 ) {
                    menu_flick_set( app, app.selEqu - 1, app.menu_idx_start, 1, 1 );
                }

                if ( app.genCnt == 0 && ( app.selGrp != 0 || app.title_jump != 0 ) ) {
                    app.menu_sel = menu_proc( app, 
                        app.menu_one_page_data,			/* send_data		*/
                        app.selEqu,						/* sendnum			*/
                        app.selEqu,						/* showmax			*/
                        -1,							/* nokori			*/
                        -1,							/* setcursor		*/
                        95,							/* whigt			*/
                        0,							/* colmax			*/
                        -1,						/* colx				*/
                        app.cur_col,				/* coly				*/
                        -1,							/* colw				*/
                        USER_KEY_BUTTON_MAX,			/* btncnt			*/
                        3				/* flg				*/
                        );
                }
                else {
                    app.menu_sel = -1;
                }

                touch_rslt = menu_flick_ctrl( app, ref app.menu_csr, 1 );
                if ( touch_rslt != 0 ) {
                    if ( app.menu_flick_jump_idx >= 0 ) {
                        app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
                        app.menu_flick_jump_idx = -1;
                    }
                    else {
                        app.menu_idx_start = app.menu_csr;
                    }

                    // The preview image is updated after a page change only when the new file is
                    // non-empty.
                    if ( app.sav_tmp_dat[ app.menu_csr ][ 0 ] != 0 ) {
                        menu_mbup_img_set( app, app.sav_tmp_dat[ app.menu_csr ][ 122 ] );
                    }
                }

                if ( app.selGrp != 0 || app.title_jump != 0 ) {
                    // Picking an empty file, whose first sav_tmp_dat entry is 0, does nothing, so
                    // the confirmation only ever targets loadable data.
                    if ( app.menu_sel != -1 && ( app.joyTrg & 0x300L ) == 0 && app.sav_tmp_dat[ app.menu_sel ][ 0 ] != 0 ) {
                        app.selAsk = 0;

                        sel_ctrl_init( app, 1, app.selAsk, 2 );
                        app.sys_menu_pha = KEY_DIR_8;
                        app.sftKeyChg2 = 0;
                    }
                }
            }
            else if ( app.sys_menu_pha == KEY_DIR_8 ) {
                if ( ( app.joyTrg & 0xC0000L ) != 0 ) {
                    sc_key_idx = get_sc_key_idx( app.joyTrg & 0xC0000L ) - 4;
                    if ( app.selAsk != sc_key_idx ) {
                        app.selAsk = sc_key_idx;
                        sel_ctrl_init( app, 1, app.selAsk, 2 );
                        if ( touch_mode == 0 ) {
                            snd_req_sub( app, KEY_DIR_9, 1 );
                        }
                        else {
                            fly_k = 1;
                        }
                    }
                    else {
                        fly_k = 1;
                    }
                }
                else {
                    app.selAsk = sel_ctrl( app );
                }

                if ( ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
                    snd_req_sub( app, KEY_DIR_10, 1 );
                    app.sys_menu_pha = KEY_DIR_7;
                    fly_k = 1;
                    app.sftKeyChg2 = 0;
                }
                else if ( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || fly_k != 0 ) {
                    // Answer 1 goes back to browsing; any other answer loads.
                    if ( app.selAsk == 1 ) {
                        snd_req_sub( app, KEY_DIR_10, 1 );
                    }

                    fly_k = 1;

                    if ( app.selAsk == 1 ) {
                        app.sys_menu_pha = KEY_DIR_7;
                        app.sftKeyChg2 = 0;
                    }
                    else {
                        // The confirm sound plays only when interstitial_req_chk returns false.
                        if ( !interstitial_req_chk( app ) ) {
                            snd_req_sub( app, KEY_DIR_10, 1 );
                        }

                        // Sound is stopped and image sets 1, 2, 9, 3 and 10 are released before
                        // game_load runs.
                        app.sync_time = KEY_DIR_ALL;
                        snd_stop( app, 0 );

                        image_delete( app, 1 );
                        image_delete( app, 2 );
                        image_delete( app, 9 );
                        image_delete(app, 3);
                        image_delete(app, 10);

                        // Points recorded as spent during a battle jump are added back through
                        // kakin_dat_add, and the counter is cleared so they are not added twice.
                        if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
                        {
                            kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
                            kakin_point_update(app);
                            app.btl_shouhi_agp_num = 0;
                        }

                        if ( app.title_jump == 0 ) {
                            game_load_admob_cancel_flg = 1;
                        }

                        // Same mapping as saving: menu_sel 3 and above load slot menu_sel + 1, so
                        // slot 3 is never chosen here.
                        if ( app.menu_sel < 3 ) {
                            game_load( app, app.menu_sel );
                        }
                        else {
                            game_load( app, app.menu_sel + 1 );
                        }

                        app.not_flip_cnt = 1;

                        // Only an in-game load closes the menu stack; a title-entered load never
                        // added a menu.
                        if ( app.title_jump == 0 ) {
                            kill_menu_all();
                        }
                    }
                }
            }
        }

        // The title exit takes two frames. SOFT1 first sets title_menu_end_flg, which blocks the
        // phase handling above. On a later frame with menu_act_time 0, this branch restores the
        // snapshot, phase and BGM and clears both flags.
        if ( app.title_jump != 0 && app.menu_act_time == 0 ) {

            if ( app.title_menu_end_flg != 0 )
            {
                app.selNum = app.bk_selNum;
                app.selVec = app.bk_selVec;
                app.selMax = app.bk_selMax;
                app.selXlen = app.bk_selXlen;
                app.selLoopMode = app.bk_selLoopMode;

                app.gamPha = app.bk_gamPha;
                bgm_req( app, app.bk_bgm );

                app.sftKeyChg = 3;

                app.sftKeyChg2 = 0;

                if ( app.title_jump != 0 ) {
                    app.sftKeyChg2 = 7;
                }

                sel_ctrl_sub_init( app, 2, app.selSys, 8, 4, 1 );
                app.map_rewrite_flg = 1;

                app.title_jump = 0;
                app.title_menu_end_flg = 0;
            }
            else if ( fly_k == 0 && app.sys_menu_pha == KEY_DIR_7 && app.genCnt == 0 && ( app.joyTrg & _KEY_DIR_SOFT1 ) != 0 ) {
                snd_req_sub( app, KEY_DIR_10, 1 );

                app.title_menu_end_flg = 1;
                app.sftKeyChg = 0;
            }
        }
    }
}
