public partial class gameSystem
{

    // 装備・宝石 (アイテム番号 - 100) の効果 { 効果 1 の種類, 効果 2 の種類, 効果 1 の量, 効果 2 の量 }, 種類 -1 はなし
    private int[][] soubi_kouka_tbl = soubi_kouka_tbl_make();

    /// <summary>
    /// Builds the table behind soubi_kouka_tbl: each of the 300 rows is its own array set to {-1,
    /// -1, 0, 0}, so both effect kinds read as none and both amounts as zero. Rows are indexed by
    /// item number minus 100, so they cover items 100 to 399.
    /// </summary>
    private static int[][] soubi_kouka_tbl_make()
    {
        int[][] tbl = new int[300][];
        for (int i = 0; i < tbl.Length; i++) tbl[i] = new int[] { -1, -1, 0, 0 };
        return tbl;
    }



    /// <summary>
    /// Per-frame control of the equipment list, shown as pages of 8 entries in 2 columns, where
    /// itemIdxSta is the first entry of the page and itemIdx is the cursor. Paging input is handled
    /// first, cursor and confirm input only on frames with no page change, and the slide animation
    /// is advanced last.
    /// </summary>
    void menu_soubi_sub_ctrl(GameLib app)
    {
        int idx; int idx_sta;
        int jumpFlg = 0;
        
        // Start index of the last page. For example, 20 items gives 16, while exactly 16 items
        // gives 16, which is corrected to 8 because the page starting at 16 would be empty.
        idx = app.have_item_list_max / 8 * 8;
        if (idx == app.have_item_list_max) idx -= 8;
        // A result of 0 means no flick. A result of 2 jumps to page 0 and 3 jumps to the last page
        // computed above.
        idx_sta = menu_flick_chk(app, app.itemIdxSta, idx);
        if (idx_sta == 0)
        {
            // Page count is the ceiling of items over 8 (17 items gives 3 pages). A positive
            // return is the touched page, numbered from 1.
            idx_sta = page_window_touch_ctrl(app, 480, 561, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8);
            if (idx_sta > 0)
            {
                // Touching another page starts a slide to it; touching the current page only
                // resets the touch state.
                if (idx_sta - 1 != app.itemIdxSta / 8)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    menu_flick_set(app, idx_sta - 1, app.itemIdxSta, 8, 0);
                }
                else
                {
                    page_window_touch_init(app);
                }
            }
        }
        else if (idx_sta == 2)
        {
            menu_flick_set(app, 0, app.itemIdxSta, 8, 1);
        }
        else if (idx_sta == 3)
        {
            menu_flick_set(app, idx / 8, app.itemIdxSta, 8, 1);
        }
        if (idx_sta == 0)
        {
            // A screen-key trigger picks one of the 8 slots, offset from the page start. Tapping
            // the slot already under the cursor sets jumpFlg, so a second tap confirms like the
            // select key.
            if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 4177920L) != 0)
            {
                idx = get_sc_key_idx(app.joyTrg & 4177920L) + app.itemIdxSta;
                if (app.itemIdx != idx)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    app.itemIdx = idx;
                }
                else
                {
                    jumpFlg = 1;
                }
            }
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || jumpFlg != 0)
            {
                // The change is accepted when the list is non-empty and any one test holds: the
                // entry is 9999, selEqu is below 2, the item's item_dat_tbl column 2 is non-zero,
                // chr_soubi_chk returns 0, or the slot already holds this item. The slot is read
                // at soubi_idx_tbl[selEqu] plus the member number stored at scr_hensu[269 +
                // show_chr].
                if (app.have_item_list_max > 0 && (app.have_item_list[app.itemIdx] == 9999 || app.selEqu < 2 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 0 || chr_soubi_chk(app, app.show_chr, app.have_item_list[app.itemIdx]) == 0 || app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] == app.have_item_list[app.itemIdx]))
                {
                    idx = 0;
                    if (idx == 0)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        idx = app.have_item_list[app.itemIdx];
                        // For selEqu 0, list entries are keys into scr_hensu[1700 + key]. The low
                        // byte plus 100 gives the item number, and the high byte is shifted by
                        // KEY_DIR_2 and ORed in. For example, a stored value of 0x0305 gives (3 <<
                        // KEY_DIR_2) | 105.
                        if (app.selEqu == 0 && idx != 9999)
                        {
                            idx = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255);
                            idx = (((short)((app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8) & 255) & 255) << KEY_DIR_2) | ((idx & 255) + 100);
                        }
                        // This runs before item_soubi replaces the old item. If the item being
                        // removed has effect kind 69 in either column, bit 16384 of scr_hensu[1040
                        // + member] is cleared and scr_hensu[1029 + member] is zeroed. Doing this
                        // after equipping would test the new item instead.
                        if (app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] > 100)
                        {
                            if (soubi_kouka_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] - 100][0] == 69 || soubi_kouka_tbl[app.scr_hensu[soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] - 100][1] == 69)
                            {
                                app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] &= ~16384;
                                app.scr_hensu[1029 + app.scr_hensu[269 + app.show_chr]] = 0;
                            }
                        }
                        item_soubi(app, app.selEqu, idx, app.scr_hensu[269 + app.show_chr], -1, 0);
                        soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                        // Runs after equipping, so fly_down_chk sees the new equipment; a result
                        // of 0 sets bit 16384 again and zeroes the same counter.
                        if (fly_down_chk(app, app.show_chr) == 0)
                        {
                            app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] |= 16384;
                            app.scr_hensu[1029 + app.scr_hensu[269 + app.show_chr]] = 0;
                        }
                        // The cursor and page are reset and the menu is closed, so the next
                        // opening starts at the top.
                        app.itemIdx = (app.itemIdxSta = 0);
                        app.show_equ_sel = 0;
                        app.joy_wait = 5;
                        kill_menu();
                    }
                }
            }
            else
            {
                idx = app.itemIdx;
                // When item_csr_ctrl3 leaves the cursor where it was, joyCnt bit 1 and bit 8 are
                // handled here instead.
                item_csr_ctrl3(app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
                if (idx == app.itemIdx) {
                    if ((app.joyCnt & 1) != 0)
                    {
                        // Jumps 3 rows down in the same column, then steps back 2 until inside the
                        // list. For example, with cursor 1 and 5 items: 7 becomes 5, then 3.
                        app.itemIdx = app.itemIdx + 8 - 2;
                        while (app.itemIdx >= app.have_item_list_max) app.itemIdx -= 2;
                    } else if ((app.joyCnt & 8) != 0)
                    {
                        // Goes to the top row of the page in the same column; this relies on
                        // itemIdxSta being a multiple of 8.
                        app.itemIdx = app.itemIdxSta + (app.itemIdx % 2);
                    }
                    // The sound plays only if one of the two jumps actually moved the cursor.
                    if (idx != app.itemIdx) snd_req_sub(app, KEY_DIR_9, 1);
                }
            }
        }
        // The old page start is kept so the cursor can be shifted by the same amount the slide
        // moves the page.
        idx = app.itemIdxSta;
        idx_sta = menu_flick_ctrl(app, ref app.itemIdxSta, 8);
        if (idx_sta != 0)
        {
            // A pending jump puts both the page start and the cursor on the target
            // (menu_flick_jump_csr overrides the cursor when set), and both markers are cleared to
            // -1.
            if (app.menu_flick_jump_idx >= 0)
            {
                app.itemIdx = (app.itemIdxSta = app.menu_flick_jump_idx);
                if (app.menu_flick_jump_csr >= 0)
                {
                    app.itemIdx = app.menu_flick_jump_csr;
                }
                app.menu_flick_jump_idx = -1;
                app.menu_flick_jump_csr = -1;
            }
            else
            {
                // Keeps the cursor at the same place on the page. For example, cursor 3 with the
                // start moving from 0 to 8 gives 11; with 10 items it is then clamped to 9.
                app.itemIdx += app.itemIdxSta - idx;
            }
            if (app.itemIdx >= app.have_item_list_max) app.itemIdx = app.have_item_list_max - 1;
        }
    }

    /// <summary>
    /// Draws the equipment list that menu_soubi_sub_ctrl drives, plus the description of the entry
    /// under the cursor and the member's stats panel.
    /// </summary>
    void menu_soubi_sub_draw(GameLib app)
    {
        int i;
        int idx;
        int parNo = app.scr_hensu[269 + app.show_chr];

        // While a jump is pending, the page window already shows the target page with no slide
        // offset.
        if (app.menu_flick_jump_idx >= 0)
        {
            page_window_draw(app, 480, 561, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.menu_flick_jump_idx / 8, 0, 960);
        }
        else
        {
            page_window_draw(app, 480, 561, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1) / 8, app.itemIdxSta / 8, app.menu_pos_add_x, 960);
        }
        window_draw(app, 6, 8, 948, 74, KEY_DIR_2, 1, 100);
        window_draw(app, 6, 88, 948, 110, KEY_DIR_2, 0, 100);
        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
        if (japan) item_list_draw2(app, 69, 211, 400, 76, 421, 82, app.have_item_list, item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
        else item_list_draw2(app, 69, 211, 400, 76, 421, 82, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, 8, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
        // Scroll arrows appear only with more than one page, and they bob 0 to 3 pixels using
        // sysTim / 4 % 4.
        if (app.have_item_list_max > 8)
        {
            draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
            sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
            draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
            sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
        }
        // The description is skipped for an empty list and while the page is sliding
        // (menu_pos_spd_x non-zero).
        if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
        {
            idx = app.have_item_list[app.itemIdx];
            // Applies the same low-byte-plus-100 decoding as the control code, without the high
            // byte, because only the item number is needed to look up text.
            if (app.selEqu == 0 && idx != 9999)
            {
                idx = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255) + 100;
            }
            __setColor(app, 0xFFFFFF);
            setShadowColor(app, ((0x000000)));
            if (idx != 9999)
            {
                // The description tables hold two lines per item at idx * 2 and idx * 2 + 1, and
                // only items 100 to 393 are drawn.
                if (idx >= 100 && idx < 394)
                {
                    for (i = 0; i < 2; i++)
                    {
                        if (japan) drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(idx << 1) + i]), 480, KEY_DIR_2 + i * KEY_DIR_16, 9);
                        else drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(idx << 1) + i]), 480, KEY_DIR_2 + i * KEY_DIR_16, 9);
                    }
                }
            }
            else
            {
                if (japan) drawString_sub(app, "装備を外します", 480, KEY_DIR_2, 9);
                else drawString_sub(app, "Removes current equipment.", 480, KEY_DIR_2, 9);
            }
        }
        soubi_param_draw(app, 6, 88, parNo);
    }

    /// <summary>
    /// Backs out of the list without equipping anything, clearing show_equ_sel just as a confirmed
    /// change does.
    /// </summary>
    void menu_soubi_sub_ret(GameLib app)
    {
        app.show_equ_sel = 0;
        kill_menu();
    }

    /// <summary>
    /// Opens the three-tab quest memo. selOptSta 1 puts focus on the quest list rather than on the
    /// tab row, and tab 0's list is loaded at once.
    /// </summary>
    void menu_memo_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selOpt = 0;
        app.selOptSta = 1;
        sel_ctrl_init(app, 1, app.selOpt, 2);
        menu_quest_init(app);
        app.sub_cock_draw_cancel_flg = 1;
        add_menu(menu_memo_ctrl, menu_memo_draw, menu_memo_ret);
    }

    /// <summary>
    /// Per-frame control of the memo. While selOptSta is 0, or a tab was tapped this frame, input
    /// moves between tabs; otherwise it goes to menu_quest_ctrl.
    /// </summary>
    void menu_memo_ctrl(GameLib app)
    {
        int idx = 0;
        int sel;
        int i = app.selOpt;
        Delegate[] menu_memo_proc;

        if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 229376L) != 0)
        {
            // The screen-key index minus 1 gives the tab, 0 to 2. Tapping a different tab sets idx
            // to 1, which forces the tab branch this frame and gives focus to the list.
            sel = get_sc_key_idx(app.joyTrg & 229376L) - 1;
            if (sel != app.selOpt)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.selOpt = sel;
                sel_ctrl_sub_init(app, 1, app.selOpt, 3, 1, 1);
                idx = 1;
                app.selOptSta = 1;
            }
        }
        if (app.selOptSta == 0 || idx != 0)
        {
            // Keys in mask 9 move focus into the list. Without them, and with no tap, sel_ctrl
            // moves along the tab row.
            if ((app.joyCnt & 9L) != 0) app.selOptSta = 1;
            else if (idx == 0) app.selOpt = sel_ctrl(app);
            if (i != app.selOpt)
            {
                app.selSys = app.selOpt;
                // All three entries are menu_quest_init; selSys is what tells it which tab to
                // load.
                menu_memo_proc = new Delegate[]
                        {
                            menu_quest_init, menu_quest_init, menu_quest_init
                        };
                app.sub_cock_draw_cancel_flg = 1;
                menu_memo_proc[app.selSys](app);
            }
            if (app.selOptSta != 0)
            {
                // Focus falls back to the tab row when the new tab has no quests. A tap already
                // played its own sound, so the sound here is only for key entry.
                if (app.have_item_list_max == 0) app.selOptSta = 0;
                else if (idx == 0) snd_req_sub(app, KEY_DIR_9, 1);
            }
        }
        else
        {
            menu_quest_ctrl(app);
        }
    }

    /// <summary>
    /// Draws the three tab buttons at x 150, 394 and 638, highlighting the selected tab, then draws
    /// the quest view below them.
    /// </summary>
    void menu_memo_draw(GameLib app)
    {
        int i; int x; int y;
        int tmpC;
        for (i = 0; i < 3; i++)
        {
            x = 150 + i * 244;
            y = 547;
            tmpC = 100;
            
            if (i == app.selOpt) tmpC = icade_col_par_get();
            draw_ptn_sub2(app, 405 + i, x, y, 100, 100, 0, 100, tmpC, 0, 0, 0, 0, 0, 0);
            sys_key_req(KEY_DIR_1 + i, x, y, 171, 82, 1, 2);
        }
        menu_quest_draw(app);
    }

    /// <summary>
    /// Closes the memo: it restores the main menu selector at selMnu and clears the draw-cancel
    /// flag and genCnt that the quest view set.
    /// </summary>
    void menu_memo_ret(GameLib app)
    {
        sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
        app.sub_cock_draw_cancel_flg = 0;
        app.genCnt = 0;
        kill_menu();
    }

    /// <summary>
    /// Draws the quest tab: the page window that menu_quest_ctrl reads (ten quests a page, one on
    /// tab 1) and the text of the quest under the cursor, greyed once cleared (flag 2).
    /// </summary>
    void menu_quest_draw(GameLib app)
    {
        int pages = app.show_quest != 1 ? (app.have_item_list_max + 10 - 1) / 10 : app.have_item_list_max;
        int cur = app.show_quest != 1 ? app.itemIdxSta / 10 : app.itemIdxSta;
        page_window_draw(app, 480, 94, KEY_DIR_14, KEY_DIR_22, pages, cur, app.menu_pos_add_x, 960);
        window_draw(app, 0, 140, 960, 380, KEY_DIR_2, 0, 100);
        // The return comes before have_item_list[itemIdx] is read, so an empty list shows only the
        // empty windows.
        if (app.have_item_list_max == 0) return;
        int q = app.have_item_list[app.itemIdx];
        // Each quest has its own array of text lines, drawn 30 pixels apart starting at y 170.
        string[] lines = japan ? quest_setumei_tbl[q] : e_quest_setumei_tbl[q];
        __setColor(app, app.scr_flg[400 + q] == 2 ? 0x949494 : 0xffffff);
        for (int w = 0; w < lines.Length; w++)
        {
            drawString_sub(app, get_quest_setumei_chg(app, lines[w]), 480, 170 + w * 30, 9);
        }
        // The colour is set back to white so that later drawing is not greyed.
        __setColor(app, 0xffffff);
    }

    /// <summary>
    /// Loads the quest list for tab selSys into have_item_list and places the cursor and view
    /// start. It then counts cleared quests, and for tab 1 counts quests whose flag is 1 into
    /// genCnt, which menu_quest_ctrl reads.
    /// </summary>
    void menu_quest_init(GameLib app)
    {
        app.show_quest = (sbyte)app.selSys;
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.selCurPos = -1;
        if (app.show_quest != 1)
        {
            app.itemIdx = 0;
            app.itemIdxSta = 0;
            app.have_item_list_max = 0;
            set_quest_list(app, app.selSys);
            // A negative result from get_top_quest_no puts the cursor on 0. Otherwise the view
            // starts at the cursor, or at the last entry when the cursor is at or past it. For
            // example, with 5 quests a top of 4 gives start 4, a top of 2 gives 2, and a top of 0
            // gives 0.
            app.itemIdx = get_top_quest_no(app);
            
            if (app.itemIdx < 0)
            {
                app.itemIdx = 0;
            }
            else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
            {
                app.itemIdxSta = app.have_item_list_max - 1;
            }
            else if (app.itemIdx >= 1)
            {
                app.itemIdxSta = app.itemIdx;
            }
        }
        else
        {
            // Unlike the other branch, this one does not zero the index and count fields before
            // set_quest_list; both branches place the cursor with the same rules.
            set_quest_list(app, app.selSys);
            app.itemIdxSta = 0;
            app.itemIdx = get_top_quest_no(app);
            if (app.itemIdx < 0)
            {
                app.itemIdx = 0;
            }
            else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
            {
                app.itemIdxSta = app.have_item_list_max - 1;
            }
            else if (app.itemIdx >= 1)
            {
                app.itemIdxSta = app.itemIdx;
            }
        }
        app.quest_clear_num = 0;
        int i = 0;
        for (; i < app.have_item_list_max; i++)
        {
            if (app.scr_flg[400 + app.have_item_list[i]] == 2) app.quest_clear_num++;
        }
        app.genCnt = 0;
        if (app.show_quest == 1)
        {
            i = 0;
            for (; i < app.have_item_list_max; i++)
            {
                if (app.scr_flg[400 + app.have_item_list[i]] == 1) app.genCnt++;
            }
        }
        // The slide and page-touch state are reset, so nothing from the previous tab carries over.
        menu_flick_init(app);
        page_window_touch_init(app);
        app.sub_cock_draw_cancel_flg = 1;
    }

    /// <summary>
    /// Per-frame control of the quest view, which moves one quest per step (slide size 1) and keeps
    /// the cursor equal to the view start.
    /// </summary>
    void menu_quest_ctrl(GameLib app)
    {
        int idx; int idx2; int idx3; int idx_sta;
        int tmpMax;
        int showQuest = app.show_quest;
        idx_sta = menu_flick_chk(app, app.itemIdxSta, app.have_item_list_max - 1);
        if (idx_sta == 0)
        {
            if (app.show_quest != 1)
            {
                // Tabs other than 1 show pages of 10 in the page window; tab 1 has one page per
                // quest. A touched page p targets start (p - 1) * 10 or p - 1 respectively.
                idx_sta = page_window_touch_ctrl(app, 480, 94, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 10 - 1) / 10, app.itemIdxSta / 10);
            }
            else
            {
                idx_sta = page_window_touch_ctrl(app, 480, 94, KEY_DIR_14, KEY_DIR_22, app.have_item_list_max, app.itemIdxSta);
            }
            if (idx_sta > 0)
            {
                if (app.show_quest != 1)
                {
                    if ((idx_sta - 1) * 10 != app.itemIdxSta)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        menu_flick_set(app, (idx_sta - 1) * 10, app.itemIdxSta, 1, 0);
                    }
                    else
                    {
                        page_window_touch_init(app);
                    }
                }
                else
                {
                    if (idx_sta - 1 != app.itemIdxSta)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        menu_flick_set(app, idx_sta - 1, app.itemIdxSta, 1, 0);
                    }
                    else
                    {
                        page_window_touch_init(app);
                    }
                }
            }
        }
        else if (idx_sta == 2)
        {
            menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
        }
        else if (idx_sta == 3)
        {
            menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
        }
        if (idx_sta == 0)
        {
            idx = 0;
            // The _KEY_DIR_0 screen key counts as select when none of the masked keys are held.
            if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & _KEY_DIR_0) != 0)
            {
                idx = 1;
            }
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || idx != 0)
            {
                // On tabs 0 and 2, select works unless the cursor is on the last quest. On tab 1
                // it needs genCnt of at least 2, or genCnt of 1 with the current quest not at flag
                // 1.
                if (((showQuest == 0 && app.itemIdx != app.have_item_list_max - 1) || (showQuest == 2 && app.itemIdx != app.have_item_list_max - 1)) ||
                    (showQuest == 1 && ((app.genCnt >= 2) || (app.genCnt == 1 && app.scr_flg[400 + app.have_item_list[app.itemIdx]] != 1))))
                {
                    // A negative result from get_quest_no_end_num means there is no target, and
                    // nothing happens.
                    tmpMax = get_quest_no_end_num(app, 0, app.itemIdx, 1);
                    if (tmpMax >= 0)
                    {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        idx2 = app.itemIdx;
                        idx3 = app.itemIdxSta;
                        app.itemIdx = tmpMax;

                        // Works out the view start for the target, stores it as the jump target,
                        // then restores itemIdx and itemIdxSta so the slide begins from the
                        // current view. For example, cursor 2 with target 5 stores 5, and target 0
                        // stores 0.
                        if (app.have_item_list_max > 1)
                        {
                            if (app.itemIdx > app.itemIdxSta)
                            {
                                app.itemIdxSta = app.itemIdx;
                            }
                            else if (app.itemIdx < app.itemIdxSta)
                            {
                                if (app.itemIdx < 1)
                                {
                                    app.itemIdxSta = 0;
                                }
                                else
                                {
                                    app.itemIdxSta = app.itemIdx;
                                }
                            }
                        }
                        app.menu_flick_jump_idx = app.itemIdxSta;
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;
                        app.itemIdx = idx2;
                        app.itemIdxSta = idx3;
                    }
                }
            }
            else if ((app.joyCnt & 9L) != 0)
            {
                snd_req_sub(app, KEY_DIR_9, 1);
                app.selOptSta = 0;
                app.selOpt = app.selSys;
                sel_ctrl_sub_init(app, 1, app.selOpt, 3, 1, 1);
            }
            else if (app.have_item_list_max > 1)
            {
                // Up slides one quest backward (speed 1) and wraps from the first quest to the
                // last with a slide. Down uses speed -1 and wraps from the last quest to 0.
                if ((app.joyCnt & 128) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.itemIdx > 0)
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = 1;
                    }
                    else
                    {
                        menu_flick_set(app, app.have_item_list_max - 1, app.itemIdxSta, 1, 1);
                    }
                }
                else if ((app.joyCnt & 64) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
                {
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.itemIdx < app.have_item_list_max - 1)
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;
                    }
                    else
                    {
                        menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
                    }
                }
            }
        }
        // When the slide reports a change, the cursor follows the view start, or both take the
        // pending jump target, which is then cleared.
        idx_sta = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
        if (idx_sta != 0)
        {
            if (app.menu_flick_jump_idx >= 0)
            {
                app.itemIdx = (app.itemIdxSta = app.menu_flick_jump_idx);
                app.menu_flick_jump_idx = -1;
            }
            else
            {
                app.itemIdx = app.itemIdxSta;
            }
        }
    }
}
