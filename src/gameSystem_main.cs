/*
 * Builds the confirmation-text, answer and buddy-name tables, and draws and unwinds the garden
 * screen. menu_farm_draw paints one of two views picked by app.genCnt: the six-plot grid with its
 * two bottom buttons and overlays, or an item list. menu_farm_ret undoes one level of that state
 * per call and finally tears the menu down. Both share state through app: mnuFlg bit 29
 * (536870912) marks an open confirmation dialog, the SYS_KEY_BUTTON_ON bit marks the plot-edit
 * chooser, and selOpt, selAsk, selOdr, selPos and selCurPos pick the sub-step and the cursors.
 * farm_syuukaku_chk scans the same plot data with the grid's ready tests, and menu_jewel_init
 * resets state, sizes the jewel board and registers the jewel menu.
 */
using UnityEngine;

public partial class gameSystem
{
    // 確認ウィンドウの文 (行ごとに 2 行), menu_sel_ans_str_tbl と同じ行番号
    string[][] menu_sel_str_tbl = sel_str_tbl_make("よろしいですか？", "{0}でよろしいですか？");
    /// <summary>
    /// English counterpart of menu_sel_str_tbl. Every draw path picks one of the two by the japan
    /// flag, so both must keep the same rows and the same {0} placeholder in the formatted text.
    /// </summary>
    string[][] e_menu_sel_str_tbl = sel_str_tbl_make("Are you sure?", "{0}: are you sure?");

    /// <summary>
    /// One row per index 0..USER_KEY_BUTTON_MAX. Any row number used to index these tables, such as
    /// 57 and 59 in menu_farm_draw, must be below this count.
    /// </summary>
    const int SEL_STR_TBL_NUM = USER_KEY_BUTTON_MAX + 1;
    // [0] に {0} を埋める行
    static int[] sel_str_fmt_rows = { 16, KEY_DIR_ANA_ALL3, KEY_DIR_MAX, 57, 59 };
    // 仲間を選ぶ行 (答えは %P; 0, 3 は menu_main_draw の仲間選び, 0 は能力を変えるアイテムの仲間選びも)
    static int[] sel_ans_party_rows = { 0, 3, 10, KEY_DIR_19, KEY_DIR_20, KEY_DIR_MENU, KEY_DIR_MOVE };
    // 答え 0 が「いいえ」の行: 16 はワープ先の確認 (menu_item_warp_ctrl は 0 で取りやめ; 名前入力の仲間選びも 16 を読む), 24 は武器を捨てる確認
    static int[] sel_ans_no_yes_rows = { 16, 0x18 };

    /// <summary>
    /// Builds SEL_STR_TBL_NUM rows of two strings. The first string is fmt for rows listed in
    /// sel_str_fmt_rows and str for any other row; the second is always empty. Example: row 16 gets
    /// "{0}でよろしいですか？". Array.IndexOf returns -1 for an absent row, so a listed row number at or
    /// above SEL_STR_TBL_NUM just never matches. sel_str_fmt_rows is static, so it is filled before
    /// the instance field initialisers above call this method.
    /// </summary>
    static string[][] sel_str_tbl_make(string str, string fmt)
    {
        string[][] tbl = new string[SEL_STR_TBL_NUM][];
        for (int i = 0; i < tbl.Length; i++)
        {
            tbl[i] = new string[] { (System.Array.IndexOf(sel_str_fmt_rows, i) >= 0) ? fmt : str, "" };
        }
        return tbl;
    }

    // head の行の後ろを def (仲間を選ぶ行は %P, いいえ・はいの行は逆順) で埋め, 作戦メニューの行 (KEY_DIR_7) はタブ名 tab
    static string[][] sel_ans_tbl_make(string[][] head, string[] def, string[] tab)
    {
        // Rows are filled by priority. head wins for the indexes it covers, unless the row is a
        // party row. Next, row KEY_DIR_7 gets tab. Party rows always get {"%P"}, even inside head.
        // Rows in sel_ans_no_yes_rows get def's first two entries swapped, and every other row
        // gets def. Example with def {A, B}: row 3 becomes {%P}, and a no-yes row beyond head
        // becomes {B, A} unless it is KEY_DIR_7.
        string[][] tbl = new string[SEL_STR_TBL_NUM][];
        for (int i = 0; i < tbl.Length; i++)
        {
            // head[i] is stored by reference, so the result shares row arrays with head.
            if (i < head.Length && System.Array.IndexOf(sel_ans_party_rows, i) < 0) tbl[i] = head[i];
            else if (i == KEY_DIR_7) tbl[i] = tab;
            else if (System.Array.IndexOf(sel_ans_party_rows, i) >= 0) tbl[i] = new string[] { "%P" };
            else if (System.Array.IndexOf(sel_ans_no_yes_rows, i) >= 0) tbl[i] = new string[] { def[1], def[0] };
            else tbl[i] = def;
        }
        return tbl;
    }
    // ともモン 0..37 の名前 (1..33 は otomon_para_tbl の並び)
    string[] otomon_name = otomon_name_make(new string[] {
        "ギンギン", "アラアラ", "リキリキ", "ドキドキ", "ルンルン", "クキクキ", "ゾクゾク", "コドコド",
        "バビバビ", "ユラユラ", "タプタプ", "ヌラヌラ", "ユルユル", "ムカムカ", "ヤルヤル", "ヌルヌル",
        "ギリギリ", "グフグフ", "ネムネム", "ムキムキ", "イラ", "ピュンピュン", "ヘラヘラ", "キビキビ",
        "ムキムキ", "モテモテ", "モゾムゾ", "ユルユル", "ノロノロ", "イライラ", "ビュンビュン", "ムラムラ", "ユルユル" }, "ともモン");
    /// <summary>
    /// Built from the English list in the same order, with "Buddy " as head. The placeholder
    /// entries therefore read "Buddy 0", "Buddy 34" and so on, and menu_farm_draw indexes this
    /// array exactly like otomon_name.
    /// </summary>
    string[] e_otomon_name = otomon_name_make(new string[] {
        "Gingin", "Araara", "Rikiriki", "Dokidoki", "Runrun", "Kukikuki", "Zokuzoku", "Kodokodo",
        "Babibabi", "Yurayura", "Taputapu", "Nuranura", "Yuruyuru", "Mukamuka", "Yaruyaru", "Nurunuru",
        "Girigiri", "Gufugufu", "Nemunemu", "Mukimuki", "Ira", "Pyunpyun", "Herahera", "Kibikibi",
        "Mukimuki", "Motemote", "Mozomuzo", "Yuruyuru", "Noronoro", "Iraira", "Byunbyun", "Muramura", "Yuruyuru" }, "Buddy ");

    // 0 と 34..37 は head + 番号
    static string[] otomon_name_make(string[] names, string head)
    {
        // Always returns 38 entries, whatever the length of names. Index i from 1 to names.Length
        // takes names[i - 1]; every other index becomes head followed by i. With the 33 names
        // passed above, index 1 is the first name and index 33 the last. Indexes 0 and 34..37 are
        // placeholders such as "ともモン0". Names beyond the 37th would be dropped.
        string[] ret = new string[38];
        for (int i = 0; i < ret.Length; i++)
        {
            ret[i] = (i >= 1 && i <= names.Length) ? names[i - 1] : head + i;
        }
        return ret;
    }
    // 宝石盤の形 0, 1 の大きさ { 幅, 高さ }
    short[,] hurts_type_size_tbl = { { 4, 4 }, { 5, 5 } };




    // アイテムごとに 2 行の説明 (番号 * 2 + 行)
    static string[] item_setumei_tbl = fill_tbl(400 * 2, "");

    /// <summary>
    /// English description lines, indexed like item_setumei_tbl as (item &lt;&lt; 1) + line in
    /// menu_farm_draw. An item number must be under 400 for both of its lines to fall inside the
    /// 400 * 2 size requested.
    /// </summary>
    static string[] e_item_setumei_tbl = fill_tbl(400 * 2, "");

    /// <summary>
    /// Draws one frame of the garden menu. With app.genCnt at 0 it shows the header, the 3 x 2 plot
    /// grid and the two bottom buttons. On top of those it shows either the confirmation dialog
    /// (mnuFlg bit 29) or the plot-edit chooser (SYS_KEY_BUTTON_ON bit). With genCnt non-zero it
    /// shows an item list with a two-line description of the highlighted item. Touch areas are
    /// registered through sys_key_req only while no dialog is open, app.dialogFlg is 0 and selOpt
    /// is 0.
    /// </summary>
    void menu_farm_draw(GameLib app)
    {
        int i;
        int x;
        int y;
        int tx;
        int alpha;
        int hour;
        int min;
        int sec;
        string[] sys_sel_tbl;
        string[] e_sys_sel_tbl;
        string str;
        sys_sel_tbl = new string[]
        {
        "管　理",
        "設備編集"
        };
        e_sys_sel_tbl = new string[]
        {
        "Manage",
        "Convert plot"
        };
        // Stretches 2D object 3 vertically by the extra screen height. With screen_ofy 40 the y
        // scale is 1 + 80 / 640 = 1.125. menu_farm_ret sets it back to 1.
        gobj2d_tbl[3].transform.localScale = new Vector3(1.0f, 1.0f + (float)(screen_ofy * 2.0f / 640.0f), 1.0f);
        btl_map_draw(app, 0, 0 + 100, 0);
        req_flush(1);
        g2d_req_init(1.0f);
        // genCnt 0 is the plot grid. Any other value is the item-list step, which menu_farm_ret
        // steps back from by decrementing genCnt.
        if (app.genCnt == 0)
        {
            window_draw(app, 0, 0 + 4, 960, 640 - 538, 4, 5, 75);
            x = 7;
            y = 557;
            window_draw(app, x, y, 244, 74, KEY_DIR_2, 0, 100);
            if (japan)
            {
                draw_ptn(app, 293, x + (+KEY_DIR_27), y + 6);
            }
            else
            {
                draw_ptn_sub(app, 293, x + (+KEY_DIR_27), y + 6 + 2, 90, 90, 0);
            }
            __setColor(app, 16777215);
            setShadowColor(app, 0);
            // Header box: the kakin_dat_get count beside pattern 293. Below it is the number of
            // item 377 held, labelled 加速器Ω / Accelerator.
            draw_kazu_str_sub(app, kakin_dat_get(app), 1, x + 180, y + 10, 1, 8, KEY_DIR_5);

            if (japan)
            {
                drawString_sub(app, "加速器Ω", x + (+KEY_DIR_28), y + 11 + (+KEY_DIR_16), 8);

                draw_kazu_str_sub(app, get_have_item_num(app, 377, 1), 1, x + 180, y + 10 + (+KEY_DIR_16), 1, 8, KEY_DIR_5);

                drawString_sub(app, "■　ＧＡＲＤＥＮ　■", 480, 0 + (+KEY_DIR_1), 9);
                drawString_sub(app, "画面下部の『設備編集』から「プランター」などを設置し、『管理』から利用出来ます。", 480, 0 + (+KEY_DIR_ASTER), 9);
                drawString_sub(app, "「すぐに収穫！！」「すぐに帰還！」を選択すると加速器Ωを使って即回収も可能です。", 480, 0 + (79), 9);
            }
            else
            {
                drawString_sub(app, "Accelerator", x + (+KEY_DIR_28), y + 11 + (+KEY_DIR_16), 8);

                draw_kazu_str_sub(app, get_have_item_num(app, 377, 1), 1, x + 180, y + 10 + (+KEY_DIR_16), 1, 8, KEY_DIR_5);

                drawString_sub(app, "■　Garden　■", 480, 0 + (+KEY_DIR_1), 9);
                drawString_sub(app, "”Convert plot” allows planters, etc. to be set. ”Manage” uses plots.", 480, 0 + (+KEY_DIR_ASTER), 9);
                drawString_sub(app, "”Harvest now!” Or ”Return now!” uses Accelerators to move time forward.", 480, 0 + (79), 9);
            }

            // Six plots in three columns and two rows, 252 pixels apart horizontally and 204
            // vertically. For i = 4: x = 104 + 1 * 252 = 356 and y = 123 + 1 * 204 = 327. Plot i
            // reads sys_save[129 + i], its type from scr_hensu[3530 + i] and its content from
            // scr_hensu[3536 + i].
            for (i = 0; i < 6; i++)
            {
                x = 0 + (104 + i % 3 * 252);
                y = 0 + (123 + i / 3 * 204);
                // A non-zero sys_save[129 + i] selects the alternate plot art here and the
                // fixed-value panel further down. Only plots with 0 show their type and contents.
                if (app.sys_save[129 + i] == 0)
                {
                    draw_ptn(app, 468, x + 8, y);
                }
                else
                {
                    draw_ptn_sub2(app, 468, x + 8, y, 100, 100, 0, KEY_DIR_ANA_ALL, 100, 0, 0, 0, 0, 0, 0);
                }
                // The cursor plot's label bar is highlighted only while selSys is 0. A non-zero
                // selSys moves the highlight to the bottom buttons instead.
                if (i == app.selCurPos && app.selSys == 0)
                {
                    draw_ptn_sub2(app, 467, x + 2, y + 154, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0);
                }
                else
                {
                    draw_ptn(app, 467, x + 2, y + 154);
                }

                if (app.sys_save[129 + i] == 0)
                {
                    // Type 0 is an empty plot. Its label depends on selPos: 0 for 管理/Manage, 1 for
                    // 設備編集/Convert plot, matching the bottom button order. akichi_tap_flg keeps
                    // the empty-plot label even when selPos is not 0.
                    if (app.scr_hensu[3530 + i] == 0)
                    {
                        __setColor(app, 16777215);

                        if (japan)
                        {
                            if (app.selPos == 0 || app.akichi_tap_flg)
                            {
                                drawString_sub(app, "空き地", x + 124, y + 154 + 11, 9);
                            }
                            else
                            {
                                drawString_sub(app, "設備をセット", x + 124, y + 154 + 11, 9);
                            }
                        }
                        else
                        {
                            if (app.selPos == 0 || app.akichi_tap_flg)
                            {
                                drawString_sub(app, "Empty plot", x + 124, y + 154 + 11, 9);
                            }
                            else
                            {
                                drawString_sub(app, "Set", x + 124, y + 154 + 11, 9);
                            }
                        }
                    }
                    else if (app.scr_hensu[3530 + i] == 2)
                    {
                        // Type 2 has no timer; only its art and a selPos-dependent label are
                        // drawn.
                        draw_ptn(app, 477, x + +KEY_DIR_MAX - 6, y + +KEY_DIR_20 - 14);
                        __setColor(app, 16777215);

                        if (japan)
                        {
                            if (app.selPos == 0)
                            {
                                drawString_sub(app, "武器庫", x + 124, y + 154 + 11, 9);
                            }
                            else
                            {
                                drawString_sub(app, "設備を入れ替え", x + 124, y + 154 + 11, 9);
                            }
                        }
                        else
                        {
                            if (app.selPos == 0)
                            {
                                drawString_sub(app, "Shed", x + 124, y + 154 + 11, 9);
                            }
                            else
                            {
                                drawString_sub(app, "Convert plot", x + 124, y + 154 + 11, 9);
                            }
                        }
                    }
                    else
                    {
                        // Type 1: scr_hensu[3536 + i] at or above KEY_DIR_15 means a seed is
                        // planted, and its art is pattern 457 plus the offset from KEY_DIR_15.
                        // Below KEY_DIR_15, the plot only offers planting or conversion.
                        if (app.scr_hensu[3530 + i] == 1)
                        {
                            draw_ptn(app, 476, x + +KEY_DIR_1, y + 72);
                            if (app.scr_hensu[3536 + i] >= KEY_DIR_15)
                            {
                                // ueki_time_get with 0, 1 and 2 gives the hours, minutes and
                                // seconds left for plot i. All three at zero means ready, the same
                                // test farm_syuukaku_chk uses.
                                hour = ueki_time_get(app, i, 0);
                                min = ueki_time_get(app, i, 1);
                                sec = ueki_time_get(app, i, 2);

                                draw_ptn(app, 457 + (+app.scr_hensu[3536 + i] - KEY_DIR_15), x + KEY_DIR_MAX, y + 110);
                                if (min == 0 && hour == 0 && sec == 0)
                                {
                                    // The in-progress text replaces the ready pattern only for the
                                    // cursor plot, and only while both farm_efe_set and
                                    // req_efe_idx are non-zero. Other ready plots keep showing
                                    // pattern 481.
                                    if (app.farm_efe_set != 0 && req_efe_idx != 0 && i == app.selCurPos)
                                    {
                                        __setColor(app, 16776960);
                                        setShadowColor(app, 0);

                                        if (japan)
                                        {
                                            drawString_sub(app, "収穫中・・・", x + 124, y + 154 + 11, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Harvesting...", x + 124, y + 154 + 11, 9);
                                        }
                                    }
                                    else
                                    {
                                        draw_ptn_center2(app, 481, x + 124, y + 154 + 11);
                                    }
                                    draw_ptn(app, 470, x + 72 - 10, y + KEY_DIR_5 - KEY_DIR_21);
                                }
                                else
                                {
                                    // A running timer shows pattern 486 on the label bar and the
                                    // time left above the art.
                                    draw_ptn_center2(app, 486, x + 124, y + 154 + 9);
                                    draw_ptn(app, 469, x + 110, y + 78);
                                    draw_ptn(app, 479, x + 110, y + 0);
                                    __setColor(app, 16777215);
                                    // Zero-padded with full-width colons: 1 hour 5 minutes 9
                                    // seconds gives "01：05：09".
                                    str = string.Format("{0:D2}：{1:D2}：{2:D2}", hour, min, sec);//U+FF1A
                                    drawString_sub(app, str, x + (110 + 14 + 57), y + 10, 9);
                                }
                            }
                            else
                            {
                                __setColor(app, 16777215);
                                setShadowColor(app, 0);

                                if (japan)
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "シードを植える", x + 124, y + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "設備を入れ替え", x + 124, y + 154 + 11, 9);
                                    }
                                }
                                else
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "Plant seed", x + 124, y + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Convert plot", x + 124, y + 154 + 11, 9);
                                    }
                                }
                            }
                        }
                        else if (app.scr_hensu[3530 + i] == 3)
                        {
                            // Type 3 art pulses on a 60-tick cycle of app.sysTim. Alpha rises by 2
                            // per tick before KEY_DIR_17 and falls by 2 per tick after it.
                            if (((int)app.sysTim % 60) < KEY_DIR_17)
                            {
                                draw_ptn_sub2(app, 478, x + 0 + (+KEY_DIR_10 + 8), y + 72, 100, 100, 0, 100, +KEY_DIR_26 + ((int)app.sysTim % 60) * 2, 0, 0, 0, 0, 0, 0);
                            }
                            else
                            {
                                draw_ptn_sub2(app, 478, x + +KEY_DIR_10 + 8, y + 72, 100, 100, 0, 100, 100 - (int)((app.sysTim % 60) - KEY_DIR_16) * 2, 0, 0, 0, 0, 0, 0);
                            }
                            draw_ptn(app, 474, x + +KEY_DIR_9, y + 128);

                            // A positive scr_hensu[3536 + i] is a dispatched buddy. Value v shows
                            // name v - 1, so v = 2 shows otomon_name[1], the first listed name
                            // "ギンギン".
                            if (app.scr_hensu[3536 + i] > 0)
                            {
                                hour = ueki_time_get(app, i, 0);
                                min = ueki_time_get(app, i, 1);
                                sec = ueki_time_get(app, i, 2);
                                if (sec == 0 && min == 0 && hour == 0)
                                {
                                    if (app.farm_efe_set != 0 && req_efe_idx != 0 && i == app.selCurPos)
                                    {
                                        __setColor(app, 16776960);
                                        setShadowColor(app, 0);

                                        if (japan)
                                        {
                                            drawString_sub(app, "報酬確認中････", x + 124, y + 154 + 11, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Checking rewards...", x + 124, y + 154 + 11, 9);
                                        }
                                    }
                                    else
                                    {
                                        draw_ptn_center2(app, 484, x + 124, y + 154 + 11);
                                    }
                                    draw_ptn(app, 471 + app.sysTim % KEY_DIR_10 / KEY_DIR_SC_UP, x + USER_KEY_BUTTON_MAX, y + KEY_DIR_4);
                                }
                                else
                                {
                                    // A dispatch still running shows pattern 483 and its timer,
                                    // laid out like a growing planter.
                                    draw_ptn_center2(app, 483, x + 124, y + 154 + 9);
                                    draw_ptn(app, 423, x + 10, y + KEY_DIR_12);
                                    draw_ptn(app, 479, x + 110, y + 0);
                                    __setColor(app, 16777215);
                                    str = string.Format("{0:D2}：{1:D2}：{2:D2}", hour, min, sec);
                                    drawString_sub(app, str, x + (110 + 14 + 57), y + 10, 9);
                                }
                                // The buddy name is drawn for every dispatched plot, finished or
                                // not, after get_pname_chg processes it.
                                __setColor(app, 0);

                                if (japan)
                                {
                                    drawString_sub(app, get_pname_chg(app, otomon_name[app.scr_hensu[3536 + i] - 1]), x + KEY_DIR_9 + 102, y + 128, 1);
                                }
                                else
                                {
                                    drawString_sub(app, get_pname_chg(app, e_otomon_name[app.scr_hensu[3536 + i] - 1]), x + KEY_DIR_9 + 102, y + 128, 1);
                                }
                            }
                            else
                            {
                                __setColor(app, 16777215);

                                if (japan)
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "ともモンを派遣", x + 124, y + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "設備を入れ替え", x + 124, y + 154 + 11, 9);
                                    }
                                }
                                else
                                {
                                    if (app.selPos == 0)
                                    {
                                        drawString_sub(app, "Dispatch buddy", x + 124, y + 154 + 11, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Convert plot", x + 124, y + 154 + 11, 9);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Alternate-state panel: pattern 485 centred on the label bar. Beside it is
                    // the fixed value 100 next to pattern 293, the pattern the header pairs with
                    // the kakin_dat_get count.
                    draw_ptn(app, 473, x - 3 + 10, y + 9);
                    draw_ptn_center2(app, 485, x + 124, y + 154 + 11);
                    draw_ptn(app, 475, x + 78, y + 122);

                    if (japan)
                    {
                        draw_ptn(app, 293, x + 78 + 6, y + 122 - 1);
                    }
                    else
                    {
                        draw_ptn_sub(app, 293, x + 78 + 6, y + 122 - 1 + 2, 90, 90, 0);
                    }
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    draw_kazu_str_sub(app, 100, 1, x + 78 + 66, y + 122 + 3, 1, 8, KEY_DIR_5);
                }
                // Plot i gets key id 14 + i. Registration is skipped while the dialog bit is set,
                // a dialog is showing or a sub-step (selOpt) is active, so grid taps are not
                // registered during those steps.
                if ((app.mnuFlg & 536870912) == 0 && app.dialogFlg == 0 && app.selOpt == 0)
                {
                    sys_key_req(14 + i, x + 2, y + 4, 248, 200, 1, 2);
                }
            }

            // Bottom buttons 0 (管理/Manage) and 1 (設備編集/Convert plot), 238 pixels apart, with key
            // ids KEY_DIR_6 + i. The button at selPos gets an extra frame. While selSys is
            // non-zero it also gets alpha bit 16384 and the highlight colour.
            for (i = 0; i < 2; i++)
            {
                alpha = 1;
                __setColor(app, 16777215);
                if (app.selSys != 0 && app.selPos == i)
                {
                    alpha |= 16384;
                    __setColor(app, 16776960);
                }
                window_draw(app, SYS_KEY_BUTTON_ON + (i * 238), 0 + 556, 218, 70, alpha, 1, 100);

                if (japan)
                {
                    drawString_sub(app, sys_sel_tbl[i], SYS_KEY_BUTTON_ON + (i * 238) + 109, 577, 9);
                }
                else
                {
                    drawString_sub(app, e_sys_sel_tbl[i], SYS_KEY_BUTTON_ON + (i * 238) + 109, 577, 9);
                }

                if (app.selPos == i)
                {
                    window_draw(app, SYS_KEY_BUTTON_ON + (i * 238), 0 + 556, 218, 70, SYS_KEY_BUTTON_ON, 1, 100);
                }
                if ((app.mnuFlg & 536870912) == 0 && app.dialogFlg == 0 && app.selOpt == 0)
                {
                    sys_key_req(KEY_DIR_6 + i, SYS_KEY_BUTTON_ON + (i * 238), 0 + 556, 218, 70, 1, 2);
                }
            }
            // Dialog overlay drawn over everything else. selAsk 1 is the yes/no question; selAsk 2
            // is the result notice, which closes on a tap anywhere.
            if ((app.mnuFlg & 536870912) != 0)
            {
                fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                if (app.selAsk == 1)
                {
                    string[] msgary = new string[2];
                    if (app.selOpt == 1)
                    {
                        hour = ueki_time_get(app, app.selCurPos, 0);
                        min = ueki_time_get(app, app.selCurPos, 1);
                        sec = ueki_time_get(app, app.selCurPos, 2);
                        // tx is the hours left, rounded up, and is the number the question shows.
                        // 2:00:01 left gives 3; exactly 2:00:00 gives 2.
                        tx = hour;
                        if (min != 0 || sec != 0)
                        {
                            tx++;
                        }
                        // Planter plots (type 1) use question row KEY_DIR_ANA_ALL3, and other
                        // plots use row 59. Both rows are in sel_str_fmt_rows, so their first line
                        // carries the {0} that tx fills. The answer cursor is app.selOdr.
                        if (app.scr_hensu[3530 + app.selCurPos] == 1)
                        {
                            if (japan)
                            {
                                msgary[0] = string.Format(menu_sel_str_tbl[KEY_DIR_ANA_ALL3][0], tx);
                                msgary[1] = menu_sel_str_tbl[KEY_DIR_ANA_ALL3][1];
                                sel_window_draw(app, 8, 0 + 205, msgary, menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL3], 2, app.selOdr, KEY_DIR_7, 0);
                            }
                            else
                            {
                                msgary[0] = string.Format(e_menu_sel_str_tbl[KEY_DIR_ANA_ALL3][0], tx);
                                msgary[1] = e_menu_sel_str_tbl[KEY_DIR_ANA_ALL3][1];
                                sel_window_draw(app, 8, 0 + 205, msgary, e_menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL3], 2, app.selOdr, KEY_DIR_7, 0);
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                msgary[0] = string.Format(menu_sel_str_tbl[59][0], tx);
                                msgary[1] = menu_sel_str_tbl[59][1];
                                sel_window_draw(app, 8, 0 + 205, msgary, menu_sel_ans_str_tbl[59], 2, app.selOdr, KEY_DIR_7, 0);
                            }
                            else
                            {
                                msgary[0] = string.Format(e_menu_sel_str_tbl[59][0], tx);
                                msgary[1] = e_menu_sel_str_tbl[59][1];
                                sel_window_draw(app, 8, 0 + 205, msgary, e_menu_sel_ans_str_tbl[59], 2, app.selOdr, KEY_DIR_7, 0);
                            }
                        }
                    }
                    else if (app.selOpt == 2)
                    {
                        // selOpt 2 asks with row KEY_DIR_ANA_ALL4 as stored, with no value
                        // formatted in.
                        if (japan)
                        {
                            sel_window_draw(app, 8, 0 + 205, menu_sel_str_tbl[KEY_DIR_ANA_ALL4], menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL4], 2, app.selOdr, KEY_DIR_7, 0);
                        }
                        else
                        {
                            sel_window_draw(app, 8, 0 + 205, e_menu_sel_str_tbl[KEY_DIR_ANA_ALL4], e_menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL4], 2, app.selOdr, KEY_DIR_7, 0);
                        }
                    }
                }
                else if (app.selAsk == 2)
                {
                    window_draw(app, 8, 0 + 205, 944, 640 - 410, 1, 2, 100);
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);

                    if (japan)
                    {
                        // The notice follows the same selOpt split. 1 reports the accelerator
                        // result, worded by whether the cursor plot is type 3; 2 reports the
                        // unlocked plot.
                        if (app.selOpt == 1)
                        {
                            if (app.scr_hensu[3530 + app.selCurPos] == 3)
                            {
                                drawString_sub(app, "加速器Ωで作業を一気に終わらせ帰還した！", 480, 0 + 307, 9);
                            }
                            else
                            {
                                drawString_sub(app, "加速器Ωで急速に成長した！", 480, 0 + 307, 9);
                            }
                        }
                        else if (app.selOpt == 2)
                        {
                            drawString_sub(app, "土地を解放しました！", 480, 0 + 307, 9);
                        }
                    }
                    else
                    {
                        if (app.selOpt == 1)
                        {
                            if (app.scr_hensu[3530 + app.selCurPos] == 3)
                            {
                                drawString_sub(app, "Work finished quicker using Accelerator!", 480, 0 + 307, 9);
                            }
                            else
                            {
                                drawString_sub(app, "Growth sped up using Accelerator!", 480, 0 + 307, 9);
                            }
                        }
                        else if (app.selOpt == 2)
                        {
                            drawString_sub(app, "Unlocked plot!", 480, 0 + 307, 9);
                        }
                    }

                    // Continue marker bobbing down 0 to 4 pixels, one step every 4 ticks of
                    // sysTim.
                    draw_ptn(app, 225, 902, 0 + 355 + app.sysTim / 4 % 5);
                    if (app.dialogFlg == 0)
                    {
                        // Key KEY_DIR_9 spans the whole screen_width by screen_height, starting at
                        // -screen_ofx, -screen_ofy, so a tap anywhere closes the notice.
                        sys_key_req(KEY_DIR_9, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                    }
                }
                app.clrDrw |= 536870912;
            }
            else if ((app.mnuFlg & SYS_KEY_BUTTON_ON) != 0)
            {
                // Plot-edit chooser. It covers the screen only from y 106 down, leaving the header
                // uncovered.
                fillRectRGB(0, 0 + 106, 960, 640 - 106, 2130706432, 0, 1);
                if (app.selOpt == 1)
                {
                    string[] msg_ary = new string[2];
                    // Confirmation for the chosen type. Row KEY_DIR_MAX is used when the plot is
                    // empty (type 0), row 57 when it replaces an existing facility; both are
                    // format rows filled with set_garden_type_name[selOdr]. Here the yes/no cursor
                    // is app.selAsk, because selOdr holds the chosen type.
                    if (app.scr_hensu[3530 + app.selCurPos] == 0)
                    {
                        if (japan)
                        {
                            msg_ary[0] = string.Format(menu_sel_str_tbl[KEY_DIR_MAX][0], set_garden_type_name[app.selOdr]);
                            msg_ary[1] = menu_sel_str_tbl[KEY_DIR_MAX][1];
                            sel_window_draw(app, 8, 0 + 205, msg_ary, menu_sel_ans_str_tbl[KEY_DIR_MAX], 2, app.selAsk, KEY_DIR_7, 0);
                        }
                        else
                        {
                            msg_ary[0] = string.Format(e_menu_sel_str_tbl[KEY_DIR_MAX][0], e_set_garden_type_name[app.selOdr]);
                            msg_ary[1] = e_menu_sel_str_tbl[KEY_DIR_MAX][1];
                            sel_window_draw(app, 8, 0 + 205, msg_ary, e_menu_sel_ans_str_tbl[KEY_DIR_MAX], 2, app.selAsk, KEY_DIR_7, 0);
                        }
                    }
                    else
                    {
                        if (japan)
                        {
                            msg_ary[0] = string.Format(menu_sel_str_tbl[57][0], set_garden_type_name[app.selOdr]);
                            msg_ary[1] = menu_sel_str_tbl[57][1];
                            sel_window_draw(app, 8, 0 + 205, msg_ary, menu_sel_ans_str_tbl[57], 2, app.selAsk, KEY_DIR_7, 0);
                        }
                        else
                        {
                            msg_ary[0] = string.Format(e_menu_sel_str_tbl[57][0], e_set_garden_type_name[app.selOdr]);
                            msg_ary[1] = e_menu_sel_str_tbl[57][1];
                            sel_window_draw(app, 8, 0 + 205, msg_ary, e_menu_sel_ans_str_tbl[57], 2, app.selAsk, KEY_DIR_7, 0);
                        }
                    }
                }
                else
                {
                    // Minimum values of scr_hensu[KEY_DIR_6] for the three types. With 140, types
                    // 0 and 1 draw normally, while type 2 draws in colour 9737364 with its alpha
                    // halved (an unselected 100 becomes 50).
                    int[] ykn_tbl = new int[]
                    {
                        100,
                        135,
                        185
                    };
                    window_draw(app, 8, 0 + 205, 944, 640 - 410, KEY_DIR_2, 0, 100);

                    for (i = 0; i < 3; i++)
                    {
                        __setColor(app, 16777215);
                        alpha = 100;
                        // The cursor entry takes the highlight colour and blinking alpha first.
                        // The threshold check comes after, so an entry below its minimum stays
                        // grey even when selected.
                        if (i == app.selOdr)
                        {
                            __setColor(app, 16776960);
                            alpha = icade_col_par_get();
                        }
                        if (app.scr_hensu[KEY_DIR_6] < ykn_tbl[i])
                        {
                            __setColor(app, 9737364);
                            alpha /= 2;
                        }

                        if (japan)
                        {
                            drawString_sub(app, set_garden_type_name[i], 193 + (i * 288), 0 + 394, 9);
                        }
                        else
                        {
                            drawString_sub(app, e_set_garden_type_name[i], 193 + (i * 288), 0 + 394, 9);
                        }
                        // Entry i uses pattern 476 + i, the same art the grid draws for plot types
                        // 1, 2 and 3.
                        draw_ptn_center3(app, 476 + i, 188 + (i * 288), 0 + 320, alpha);
                        if (i == app.selOdr)
                        {
                            window_draw(app, 188 + (i * 288) - 115, 0 + 255, 230, 130, SYS_KEY_BUTTON_ON, 11, 100);
                        }
                        // Chooser entries reuse key ids 14 to 16, the ids of grid plots 0 to 2.
                        if ((app.mnuFlg & 536870912) == 0 && app.dialogFlg == 0 && app.selOpt == 0)
                        {
                            sys_key_req(14 + i, 188 + (i * 288) - 115, 0 + 255, 230, 130, 1, 2);
                        }
                    }

                    __setColor(app, 16777215);

                    if (japan)
                    {
                        drawString_sub(app, "何をセットしますか？", 480, 0 + 221, 9);
                    }
                    else
                    {
                        drawString_sub(app, "Set what?", 480, 0 + 221, 9);
                    }
                }
            }
            draw_2d_req_draw_sub(app, 4);
        }
        else
        {
            // Item-list step: a description box at the top, then the list below it.
            window_draw(app, 6, 0 + 8, 948, 640 - 566, KEY_DIR_2, 1, 100);
            // Skipped for an empty list, where have_item_list[itemIdx] has nothing to read. Each
            // item supplies two lines at (item << 1) + 0 and + 1; for example, item 5 uses entries
            // 10 and 11.
            if (app.have_item_list_max != 0)
            {
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                for (i = 0; i < 2; i++)
                {
                    if (japan)
                    {
                        drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[((int)app.have_item_list[app.itemIdx] << 1) + i]), 480, 0 + (+KEY_DIR_2 + i * KEY_DIR_16), 9);
                    }
                    else
                    {
                        drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[((int)app.have_item_list[app.itemIdx] << 1) + i]), 480, 0 + (+KEY_DIR_2 + i * KEY_DIR_16), 9);
                    }
                }
            }
            // With the dialog bit set, the list is drawn with different mode arguments and a last
            // argument of -1 instead of 14. It is then covered and overlaid with question row
            // KEY_DIR_ANA_ALL2, answer in selOdr.
            if ((app.mnuFlg & 536870912) != 0)
            {
                if (japan)
                {
                    item_list_draw2(app, 69, 0 + 156, 400, 640 - 564, 421, 0 + 82, app.have_item_list, item_nam_tbl,
                  app.itemIdxSta, 10, app.have_item_list_max, 2, app.itemIdx, 2, 0, 0, -1);
                }
                else
                {
                    item_list_draw2(app, 69, 0 + 156, 400, 640 - 564, 421, 0 + 82, app.have_item_list, e_item_nam_tbl,
                  app.itemIdxSta, 10, app.have_item_list_max, 2, app.itemIdx, 2, 0, 0, -1);
                }

                fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
                if (japan)
                {
                    sel_window_draw(app, 8, 0 + 205, menu_sel_str_tbl[KEY_DIR_ANA_ALL2],
                  menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL2], 2, app.selOdr, KEY_DIR_7, 0);
                }
                else
                {
                    sel_window_draw(app, 8, 0 + 205, e_menu_sel_str_tbl[KEY_DIR_ANA_ALL2],
                  e_menu_sel_ans_str_tbl[KEY_DIR_ANA_ALL2], 2, app.selOdr, KEY_DIR_7, 0);
                }
                app.clrDrw |= 536870912;
            }
            else
            {
                if (japan)
                {
                    item_list_draw2(app, 69, 0 + 156, 400, 640 - 564, 421, 0 + 82, app.have_item_list, item_nam_tbl,
                  app.itemIdxSta, 10, app.have_item_list_max, 2, app.itemIdx, 0, 0, 0, 0 + 14);
                }
                else
                {
                    item_list_draw2(app, 69, 0 + 156, 400, 640 - 564, 421, 0 + 82, app.have_item_list, e_item_nam_tbl,
                  app.itemIdxSta, 10, app.have_item_list_max, 2, app.itemIdx, 0, 0, 0, 0 + 14);
                }
            }
        }
    }

    /// <summary>
    /// Undoes one level per call, checked in this order: open dialog, plot-edit chooser, item-list
    /// step, and only then leaving the garden menu. Whichever branch runs, syuukaku_time_err_chk is
    /// called afterwards and the vertical stretch applied by menu_farm_draw is removed.
    /// </summary>
    void menu_farm_ret(GameLib app)
    {
        if ((app.mnuFlg & 536870912) != 0)
        {
            // -536870913 is ~536870912, so only bit 29 is cleared. The dialog's sub-state is reset
            // so the next dialog starts from answer 0.
            app.mnuFlg &= -536870913;
            app.selAsk = 0;
            app.selOdr = 0;
            app.selOpt = 0;
        }
        else if ((app.mnuFlg & SYS_KEY_BUTTON_ON) != 0)
        {
            // From the type chooser (selOpt 0), this leaves edit mode by clearing mask 256 (-257
            // is ~256). From the confirmation step it goes back to the chooser.
            if (app.selOpt == 0)
            {
                app.mnuFlg &= -257;
            }
            else
            {
                app.selOpt = 0;
            }
            // When the edit started through akichi_tap_flg, that flag is dropped and focus returns
            // to bottom button 0.
            if (app.akichi_tap_flg)
            {
                app.akichi_tap_flg = false;
                app.selPos = 0;
            }
        }
        else if (app.genCnt != 0)
        {
            // Steps back through the item-list levels. Reaching 0 returns to the grid with selOpt
            // cleared.
            app.genCnt -= 1;
            if (app.genCnt == 0)
            {
                app.selOpt = 0;
            }
        }
        else
        {
            // Leaving the menu: restores the soft-key state and the menu cursor, removes this menu
            // and two images, and requests a resource unload.
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
            kill_menu();
            image_delete(app, KEY_DIR_SHARP);
            image_delete(app, KEY_DIR_18);
            GSYS.res_unload_req_flg = 1;
            // Collect, wait for finalizers, then collect again. Objects that become unreachable
            // only after their finalizers run are reclaimed by the second pass.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
        syuukaku_time_err_chk(app);
        // Reset on every call. menu_farm_draw reapplies the stretch on its next frame if the menu
        // is still shown.
        gobj2d_tbl[3].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Returns 1 as soon as one plot is ready to collect, and 0 otherwise. A plot counts only when
    /// sys_save[129 + i] is 0 and its timer reads 0:00:00. It must also be either a planted type 1
    /// plot (content at least KEY_DIR_15) or a type 3 plot with a buddy out (content above 0).
    /// These are the same conditions under which the grid shows its ready pattern, so type 0 and
    /// type 2 plots never count.
    /// </summary>
    int farm_syuukaku_chk(GameLib app)
    {
        int ret = 0;
        int i;
        int hour;
        int min;
        int sec;
        for (i = 0; i < 6; i++)
        {
            if (app.sys_save[129 + i] == 0)
            {
                if (app.scr_hensu[3530 + i] == 1)
                {
                    if (app.scr_hensu[3536 + i] >= KEY_DIR_15)
                    {
                        hour = ueki_time_get(app, i, 0);
                        min = ueki_time_get(app, i, 1);
                        sec = ueki_time_get(app, i, 2);
                        if (min == 0 && hour == 0 && sec == 0)
                        {
                            ret = 1;
                            break;
                        }
                    }
                }
                else
                {
                    // Reached for every type except 1; only type 3 can match here.
                    if (app.scr_hensu[3530 + i] == 3 && app.scr_hensu[3536 + i] > 0)
                    {
                        hour = ueki_time_get(app, i, 0);
                        min = ueki_time_get(app, i, 1);
                        sec = ueki_time_get(app, i, 2);
                        if (min == 0 && hour == 0 && sec == 0)
                        {
                            ret = 1;
                            break;
                        }
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Resets the cursor, selection and sub-menu state, builds the jewel list for the shown
    /// character and sets up the jewel board before registering the jewel menu.
    /// </summary>
    void menu_jewel_init(GameLib app)
    {
        app.show_equ_sel = 0;
        app.selEqu = 0;
        app.selAsk = 0;
        app.genCnt = 0;
        app.genFlg = 0;
        app.selSys = 0;
        app.selOpt = 0;
        app.selGrp = 0;
        app.selSubMnu = 0;
        app.selSubPos = 0;
        app.selCurPos = 0;
        app.selCurSubPos = 0;
        app.selOptSta = 0;
        app.jewel_sub_button_max = 0;
        app.sub_cock_draw_cancel_flg = 1;
        // scr_hensu[269 + show_chr] is passed to jewel_list_set. The same value also selects the
        // sys_save[135 + value] flag below.
        jewel_list_set(app, app.scr_hensu[269 + app.show_chr]);
        // Reads have_item_list_max and itemIdxSta after jewel_list_set has run, so the drag
        // buttons are set up with the list that call leaves.
        drag_button_init(1, 1, 358, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
        app.jewel_drag_flg = 0;
        int arrayIndex = 0;
        // Board shape 1 (5 x 5) when sys_save[135 + value] is non-zero, otherwise shape 0 (4 x 4),
        // both taken from hurts_type_size_tbl.
        if (app.sys_save[135 + app.scr_hensu[269 + app.show_chr]] != 0)
        {
            arrayIndex = 1;
        }
        app.hurts_size_x = hurts_type_size_tbl[arrayIndex, 0];
        app.hurts_size_y = hurts_type_size_tbl[arrayIndex, 1];
        app.list_camera_cancel = 0;
        // Registered last, once every field the three handlers read has been set.
        add_menu(new Delegate(menu_jewel_ctrl), new Delegate(menu_jewel_draw), new Delegate(menu_jewel_ret));
    }
}
