public partial class gameSystem
{
    // Pages of weapon odds in the draw list (ceiling of rarity rows / gatya_item_draw_cnt).
    private int gatya_item_page;
    // Rarity labels, lowest first; weapon draws read them one entry further on.
    private string[] gatya_rare_str_tbl = new string[] { "★", "★★", "★★★", "★★★★", "★★★★★" };
    /// <summary>
    /// English rarity labels, read with the same index as gatya_rare_str_tbl wherever japan is
    /// false. Every lookup indexes both tables the same way (idx, idx + 1, i + ofs, selOpt + i,
    /// gatya_rare + grarParam), so the two arrays have to keep the same length and order.
    /// </summary>
    private string[] e_gatya_rare_str_tbl = new string[] { "★", "★★", "★★★", "★★★★", "★★★★★" };
    // First-visit notes of the shop, one per group (exchange, draws, purchase).
    private string[] kakinShopMessageTable = new string[]
    {
        "神聖石と便利アイテムを\n交換できます。",
        "アクアチケットや神聖石を使用して\n強力な武器・ジュエル・ともモンジュエルを\n練成することができます。",
        "神聖石の購入はこちらから行えます。\n神聖石の購入は有料コンテンツです。",
    };
    /// <summary>
    /// English first-visit notes, drawn in place of kakinShopMessageTable when japan is false.
    /// Entries 0 to 2 are read by fixed index on the first-visit screen, so this array needs at
    /// least three entries in the same group order.
    /// </summary>
    private string[] e_kakinShopMessageTable = new string[]
    {
        "Use Holy Stones to purchase an item.",
        "Various weapons and jewels can be won playing Safe\nCrackers through the use of Tickets or Holy Stones.",
        "Purchase the Ad Eliminator or Holy Stones.\nBoth of these are paid download content.",
    };
    // Rules page of the weapon draws (categories 0 and 2) and of the jewel draw (category 1).
    private string[] gatya_help = new string[]
    {
        "アクアチケットや神聖石を使用して武器の練成に挑戦できます。",
        "出現するアイテムと確率は「リスト」で確認できます。",
    };
    /// <summary>
    /// English rules lines for the weapon draws. The drawing loop runs over this array's own
    /// Length, so it may hold a different number of lines from the Japanese one; each line is drawn
    /// KEY_DIR_16 lower, starting at y 76.
    /// </summary>
    private string[] e_gatya_help = new string[]
    {
        "Play Safe Crackers for weapons using Tickets or Holy Stones.",
        "Check the items and their rates in the List.",
    };
    /// <summary>
    /// Rules lines used when the selected draw's category in gatya_category_tbl is 1. In that case
    /// the first-draw bonus notice is drawn at y 376 instead of 496.
    /// </summary>
    private string[] gatya_ace_help = new string[]
    {
        "神聖石を使用してジュエルの練成に挑戦できます。",
        "出現するアイテムと確率は「リスト」で確認できます。",
    };
    /// <summary>
    /// English rules lines for category 1, drawn by their own Length just like e_gatya_help.
    /// </summary>
    private string[] e_gatya_ace_help = new string[]
    {
        "Play Safe Crackers for jewels using Holy Stones.",
        "Check the items and their rates in the List.",
    };

    /// <summary>
    /// Draws one frame of the shop menu entirely from the state held on app, and returns at once
    /// when bit 4096 of flg is set. It first paints the background, then, while title_jump is 0,
    /// the header band and the currency counter, and for some states it stops there. After that,
    /// selSys 0 gives the top level: the first-visit notes, or the description of group selGrp.
    /// selSys 1 gives the screen of group selGrp: 0 is the exchange steps chosen by selItm, 1 the
    /// draw screens, 2 and 3 drawPointIn, 4 the web view, and 5 the review prompt. Touch areas for
    /// the frame are requested here through sys_key_req and drag_area_set.
    /// </summary>
    private void kakin_menu_draw(GameLib app, int flg)
    {
        // Index of the page drawn in the current pass of a page loop. It starts at itemIdxSta and
        // moves by one, or jumps to menu_flick_jump_idx, for the second pass.
        int pageIdx;
        // Number of pages drawn per frame. It stays 1 when the list is at rest and becomes 2 while
        // menu_pos_add_x is nonzero, so that the neighbouring page slides in beside the current
        // one.
        var pageCnt = 1;
        // Direction of the neighbouring page. At +1 the next page sits 960 to the right; it is set
        // to -1 when the slide offset is positive, so that the previous page is drawn 960 to the
        // left instead.
        var pageDir = 1;
        // Scratch text, holding either a rarity label for the odds list or the cost sentence of
        // the draw confirmation.
        string code_preset_str;

        // Group descriptions for the top screen, three rows per group read at selGrp * 3. Group 0
        // uses rows 0 to 2, group 1 rows 3 to 5 and group 2 rows 6 to 8; group 3 would read rows 9
        // to 11 and group 4 rows 12 to 14. An empty string leaves that row blank, and the array
        // must stay at 15 entries for selGrp up to 4.
        string[] sub_str = new string[15]
        {
            "神聖石と便利アイテムを",
            "交換できます。",
            "",
            "アクアチケットや神聖石を使用して",
            "強力な武器・ジュエル・ともモンジュエルを",
            "練成することができます。",
            "神聖石の購入はこちらから行えます。",
            "神聖石の購入は有料コンテンツです。",
            "",
            "神聖石購入後に、反映されていない場合は",
            "こちらから情報取得のため通信を行ってください。",
            "未反映の神聖石があればアプリへ反映させます。",
            "Google Playにアクセスします。",
            "",
            "",
        };

        // English group descriptions with the same three-rows-per-group layout as sub_str. Blank
        // entries pad groups whose text fits in fewer rows, so every group still starts at selGrp
        // * 3.
        string[] e_sub_str = new string[15]
        {
            "Use Holy Stones to purchase an item.",
            "",
            "",
            "Various weapons and jewels can be won playing Safe",
            "Crackers through the use of Tickets or Holy Stones.",
            "",
            "Purchase the Ad Eliminator or Holy Stones.",
            "Both of these are paid download content.",
            "",
            "If a purchase is not reflected in-game, tapping this",
            "will transmit the relevant information in order for",
            "it to be listed in the application.",
            "Accesses Google Play.",
            "",
            "",
        };

        // Text shown on the top screen in place of the draw group's description when selGrp is 1
        // and scr_hensu[KEY_DIR_6] is below 88. Its third row is drawn in yellow.
        string[] _etr_ar = new string[3]
        {
            "アクアチケットや神聖石で、強力なジュエルなどを",
            "入手できます。データセーブ後に、練成画面にうつります。",
            "神聖石をつかった武器練成は、後ほど解放されます。",
        };

        string[] e_etr_ar = new string[3]
        {
            "Weapons and jewels can be won using Tickets or Holy Stones.",
            "Once saved, you will be transferred to the Safe Crackers screen.",
            "The Safe Crackers menu will be unlocked at a later time.",
        };

        // Button labels for the review prompt (selGrp 5), indexed by pos so that selAsk 0
        // highlights the first one.
        string[] revstr = new string[2]
        {
            "レビューを書く",
            "戻る"
        };

        string[] e_revstr = new string[2]
        {
            "Write a review",
            "Return"
        };

        // Entries 0 and 1 label the two tabs above the draw screen, and entries 2 and 3 label the
        // two large buttons of a category-2 (ticket) draw. Both uses index the array by loop
        // position.
        string[] kaisetsu_str = new string[4]
        {
            "説明",
            "リスト",
            "アクアチケット１枚で１回挑戦！",
            "アクアチケット１０枚で１１回挑戦！"
        };

        string[] e_kaisetsu_str = new string[4]
        {
            "Rules",
            "List: ",
            "Use 1 Ticket and play Safe Crackers once!",
            "Use 11 Tickets and play Safe Crackers 11 times!"
        };
        // Receives the value from isActiveKoukoku and is passed to drawLayoutKakinMenuTop.
        int yj;
        // Bit 4096 of flg suppresses the whole frame, including the background.
        if ((flg & 4096) != 0)
        {
            return;
        }

        // The shop uses its own background when isKakinShop is true and the shared menu background
        // otherwise. All later layers draw over it.
        if (isKakinShop(app))
        {
            drawKakinShopBack(app);
        }
        else
        {
            draw_menu_back(app);
        }

        // The header band and currency counter appear only when title_jump is 0. The review prompt
        // reached with title_jump set skips them and goes straight to the body.
        if (app.title_jump == 0)
        {
            // On the top screen after the first visit (sys_save[KEY_DIR_ASTER] nonzero), the wide
            // band at the top is drawn in two states: shop flag 0 with mnuFlg 0, or shop flag 1
            // with no draw running.
            if (app.selSys == 0 && app.sys_save[KEY_DIR_ASTER] != 0)
            {
                if ((app.kakin_shop_flg == 0 && app.mnuFlg == 0) || (app.kakin_shop_flg == 1 && app.kakin_gatya_flg == 0))
                {
                    window_draw(app, 6, 8, 948, 102, KEY_DIR_2, 0, 100);
                }
            }

            // The counter is hidden entirely while scr_hensu[277] equals 9.
            if (app.scr_hensu[277] != 9)
            {
                // The counter is shown with the shop open and no draw running, or inside the draw
                // group on sub-screens other than rules (3) and odds list (4) off the top level,
                // or with shop flag 0 and mnuFlg 0.
                if ((app.kakin_shop_flg == 1 && (app.kakin_gatya_flg == 0 || (app.selGrp == 1 && app.selItm != 4 && app.selItm != 3 && app.selSys != 0))) || (app.kakin_shop_flg == 0 && app.mnuFlg == 0))
                {
                    // Outside the draw group, or with no draw running, the wide bottom-right
                    // counter shows kakin_dat_get. Inside a running draw group, a smaller
                    // top-right counter is used instead, and only while the page is not sliding.
                    if (app.selGrp != 1 || app.kakin_gatya_flg == 0)
                    {
                        window_draw(app, 627, 581, 194, KEY_DIR_ALL, KEY_DIR_2, 0, 100);
                        if (japan)
                        {
                            // Japanese builds draw the icon pattern 293 at full size; other builds
                            // scale it to 90 by 90 and place it two pixels lower.
                            draw_ptn(app, 293, 655, 593);
                        }
                        else
                        {
                            draw_ptn_sub(app, 293, 655, 595, 90, 90, 0);
                        }

                        __setColor(app, 16777215);
                        draw_kazu_str_sub(app, kakin_dat_get(app), 1, 770, 597, 1, 8, KEY_DIR_5);
                    }
                    else if (app.menu_pos_add_x == 0)
                    {
                        // Top-right counter window, drawn only when menu_pos_add_x is 0 so that it
                        // does not appear during a page slide.
                        window_draw(app, 766, 0, 194, 62, KEY_DIR_2, 0, 100);
                        // Row of gatya_category_tbl, chosen by the same rule as ra below: row 0
                        // while scr_hensu[KEY_DIR_6] is below 88, otherwise row 1.
                        int row = 1;
                        if (app.scr_hensu[KEY_DIR_6] < 88)
                        {
                            row = 0;
                        }

                        // A category-2 draw costs tickets, so the counter shows the held count of
                        // item 379 with pattern 294. Every other category shows kakin_dat_get with
                        // pattern 293.
                        if (gatya_category_tbl[row, app.itemIdxSta] == 2)
                        {
                            draw_ptn(app, 294, 792, KEY_DIR_3);
                            __setColor(app, 16777215);
                            draw_kazu_str_sub(app, get_have_item_num(app, 379, 0), 1, 878, KEY_DIR_7, 1, 8, KEY_DIR_5);
                            // Japanese builds append a counter word after the number; other builds
                            // draw an empty string, so the number stands alone.
                            if (japan)
                            {
                                drawString_sub(app, "枚", 902, KEY_DIR_7, 8);
                            }
                            else
                            {
                                drawString_sub(app, "", 902, KEY_DIR_7, 8);
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                draw_ptn(app, 293, 792, KEY_DIR_6);
                            }
                            else
                            {
                                draw_ptn_sub(app, 293, 792, KEY_DIR_8, 90, 90, 0);
                            }

                            __setColor(app, 16777215);
                            draw_kazu_str_sub(app, kakin_dat_get(app), 1, 902, KEY_DIR_7, 1, 8, KEY_DIR_5);
                        }
                    }
                }
            }

            // These states only need the background and header drawn above: shop flag 0 with a
            // menu open, shop flags 2 and 3, and the draw group's top-level item 0 while a draw is
            // running.
            if ((app.kakin_shop_flg == 0 && app.mnuFlg != 0) || app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || (app.selGrp == 1 && app.selItm == 0 && app.selSys == 0 && app.kakin_gatya_flg > 0))
            {
                return;
            }
        }

        int ox;
        int oy;
        int px;
        int py;
        // selSys 0 is the shop's top level; selSys 1 is the screen of the chosen group.
        if (app.selSys == 0)
        {
            // sys_save[KEY_DIR_ASTER] at 0 marks the first visit. It shows the three group notes
            // and a single OK button instead of the normal top screen.
            if (app.sys_save[KEY_DIR_ASTER] == 0)
            {
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                int textX;
                int textY;
                // The value 65535 is passed here as the clip width, and also as two further
                // arguments to _code_drawString, on each of the three calls below.
                int clipW = 65535;
                textX = 480;
                textY = 160;
                int lineH = font_size + 2;
                // Each note gets three text rows plus 10 pixels of gap. With a font_size of 22,
                // for example, lineH is 24 and lineStep 82, so the notes start at y 160, 242 and
                // 324.
                int lineStep = lineH * 3 + 10;
                int putFlg = get_put_flg(1, 1, 0, 0);
                if (japan)
                {
                    // Each note string carries its own line breaks, and _code_drawString is given
                    // lineH as the row height, so each note uses up to three rows of its lineStep
                    // slot.
                    _code_drawString(app, kakinShopMessageTable[0], 0, 65535, textX, textY + lineStep * 0, putFlg, 65535, lineH, clipW);
                    _code_drawString(app, kakinShopMessageTable[1], 0, 65535, textX, textY + lineStep, putFlg, 65535, lineH, clipW);
                    _code_drawString(app, kakinShopMessageTable[2], 0, 65535, textX, textY + lineStep * 2, putFlg, 65535, lineH, clipW);
                }
                else
                {
                    _code_drawString(app, e_kakinShopMessageTable[0], 0, 65535, textX, textY + lineStep * 0, putFlg, 65535, lineH, clipW);
                    _code_drawString(app, e_kakinShopMessageTable[1], 0, 65535, textX, textY + lineStep, putFlg, 65535, lineH, clipW);
                    _code_drawString(app, e_kakinShopMessageTable[2], 0, 65535, textX, textY + lineStep * 2, putFlg, 65535, lineH, clipW);
                }

                // OK button centred on x 480 (left edge 480 - 342, width 684). Its flag 16400
                // includes bit 16384, which the selection loops below also OR in to mark the
                // highlighted window.
                draw_win_cur_area(app, 480 - 342, 420, 684, 80, 16400, 3, 100, 14);
                __setColor(app, 16776960);
                if (japan)
                {
                    drawString_sub(app, "ＯＫ", 480, 448, 9);
                }
                else
                {
                    drawString_sub(app, "OK", 480, 448, 9);
                }
            }
            else
            {
                // Set to 0 when isActiveKoukoku returns true and to 1 otherwise, then handed to
                // drawLayoutKakinMenuTop through yj.
                int koukokuActive;
                if (isActiveKoukoku(app))
                {
                    koukokuActive = 0;
                }
                else
                {
                    koukokuActive = 1;
                }

                yj = koukokuActive;
                drawLayoutKakinMenuTop(app, yj);
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                // In the purchase group, a kakin_dat_get value of 15000 or more replaces the
                // description with the holding-limit message across the same three rows.
                if (app.selGrp == 2 && kakin_dat_get(app) >= 15000)
                {
                    if (japan)
                    {
                        drawString_sub(app, "神聖石の所持制限を超えています。", 480, KEY_DIR_1, 9);
                        drawString_sub(app, "神聖石を消費した後、新たに神聖石を", 480, KEY_DIR_ASTER, 9);
                        drawString_sub(app, "ご購入ください。", 480, 79, 9);
                    }
                    else
                    {
                        drawString_sub(app, "Too many Holy Stones!", 480, KEY_DIR_1, 9);
                        drawString_sub(app, "Please use some before trying to purchase more.", 480, KEY_DIR_ASTER, 9);
                        drawString_sub(app, "", 480, 79, 9);
                    }
                }
                else if (app.scr_hensu[KEY_DIR_6] < 88 && app.selGrp == 1)
                {
                    if (japan)
                    {
                        drawString_sub(app, _etr_ar[0], 480, KEY_DIR_1, 9);
                        drawString_sub(app, _etr_ar[1], 480, KEY_DIR_ASTER, 9);
                        __setColor(app, 16776960);
                        drawString_sub(app, _etr_ar[2], 480, 79, 9);
                    }
                    else
                    {
                        drawString_sub(app, e_etr_ar[0], 480, KEY_DIR_1, 9);
                        drawString_sub(app, e_etr_ar[1], 480, KEY_DIR_ASTER, 9);
                        __setColor(app, 16776960);
                        drawString_sub(app, e_etr_ar[2], 480, 79, 9);
                    }
                }
                else
                {
                    // In English the whole description uses colour 16775047. In Japanese the first
                    // row stays white, and only groups above 1 switch to that colour for rows two
                    // and three.
                    if (!japan)
                    {
                        __setColor(app, 16775047);
                    }

                    if (japan)
                    {
                        // Rows are read at selGrp * 3 + 0, 1 and 2. For selGrp 2, for example,
                        // rows 6, 7 and 8 are drawn at y KEY_DIR_1, KEY_DIR_ASTER and 79.
                        drawString_sub(app, sub_str[app.selGrp * 3], 480, KEY_DIR_1, 9);
                    }
                    else
                    {
                        drawString_sub(app, e_sub_str[app.selGrp * 3], 480, KEY_DIR_1, 9);
                    }

                    if (japan && app.selGrp > 1)
                    {
                        __setColor(app, 16775047);
                    }

                    if (japan)
                    {
                        drawString_sub(app, sub_str[app.selGrp * 3 + 1], 480, KEY_DIR_ASTER, 9);
                        drawString_sub(app, sub_str[app.selGrp * 3 + 2], 480, 79, 9);
                    }
                    else
                    {
                        drawString_sub(app, e_sub_str[app.selGrp * 3 + 1], 480, KEY_DIR_ASTER, 9);
                        drawString_sub(app, e_sub_str[app.selGrp * 3 + 2], 480, 79, 9);
                    }
                }
            }
        }
        else if (app.selSys == 1)
        {
            // Exchange group. selItm 0 is the save notice, 1 the buy-or-quit menu, 5 the save
            // prompt and 6 the cancellation notice; any other selItm draws nothing here.
            if (app.selGrp == 0)
            {
                if (app.selItm == 0)
                {
                    // Window behind the two-line notice that shopping with stones ends with a data
                    // save.
                    window_draw(app, 6, 192, 948, 62, KEY_DIR_2, 0, 100);
                    __setColor(app, 16777215);

                    if (japan)
                    {
                        drawStringCenter("神聖石での買い物終了後", 480, 200);
                        drawStringCenter("データのセーブが必要となります。", 480, 224);
                    }
                    else
                    {
                        drawStringCenter("Point purchases will be confirmed once saved.", 480, 200);
                        drawStringCenter("", 480, 224);
                    }

                    // Window flag with bit 16384 set and bit 1, drawn with cursor type 1. The
                    // single button is always shown highlighted.
                    var tp5 = 16384 | 1;
                    draw_win_cur_area(app, 480 - 342, 320, 684, 80, tp5, 1, 100, 14);
                    __setColor(app, 16776960);
                    setShadowColor(app, 0);
                    if (japan)
                    {
                        drawString_sub(app, "買い物画面へ進む", 480, 348, 9);
                    }
                    else
                    {
                        drawString_sub(app, "Proceed to purchase screen", 480, 348, 9);
                    }
                }
                else if (app.selItm == 1)
                {
                    // Labels are built in lists and copied into two-element arrays, so strphys and
                    // strphys2 must keep exactly the two entries the loop below reads.
                    System.Collections.Generic.List<string> strarrA
                            = new System.Collections.Generic.List<string>();
                    System.Collections.Generic.List<string> strarrB
                            = new System.Collections.Generic.List<string>();
                    strarrA.Add("アイテム購入");
                    strarrA.Add("買い物終了");
                    strarrB.Add("Buy items");
                    strarrB.Add("Quit shopping");
                    string[] strphys
                            = new string[2];
                    strphys[0] = strarrA[0];
                    strphys[1] = strarrA[1];
                    string[] strphys2
                            = new string[2];
                    strphys2[0] = strarrB[0];
                    strphys2[1] = strarrB[1];
                    int pos;
                    // Two stacked buttons 90 pixels apart (tops at 270 and 360). The one whose
                    // index equals selAsk turns yellow, gets window bit 16384 and uses cursor type
                    // 3. The last argument of draw_win_cur_area is 14 + pos, the same numbers this
                    // method registers elsewhere through sys_key_req for its two large buttons.
                    for (pos = 0; pos < 2; ++pos)
                    {
                        int curType = 0;
                        int winFlg = KEY_DIR_2;
                        __setColor(app, 16777215);
                        setShadowColor(app, 0);
                        if (app.selAsk == pos)
                        {
                            __setColor(app, 16776960);
                            winFlg |= 16384;
                            curType = 3;
                        }

                        draw_win_cur_area(app, 480 - 342, 270 + pos * 90, 684, 80, winFlg, curType, 100, pos + 14);
                        if (japan)
                        {
                            drawString_sub(app, strphys[pos], 480, 298 + pos * 90, 9);
                        }
                        else
                        {
                            drawString_sub(app, strphys2[pos], 480, 298 + pos * 90, 9);
                        }
                    }
                }
                else if (app.selItm == 5)
                {
                    __setColor(app, 16777215);

                    if (japan)
                    {
                        // Three lines of the save prompt. In English the third row is empty
                        // because the message fits in two.
                        drawStringCenter("現在のデータをセーブします。", 480, 150);
                        drawStringCenter("｢いいえ｣を選ぶと購入結果は", 480, 280);
                        drawStringCenter("全てキャンセルされます。　", 480, 304);
                    }
                    else
                    {
                        drawStringCenter("Save the current game data?", 480, 150);
                        drawStringCenter("Selecting ”No” will cancel the current purchase.", 480, 280);
                        drawStringCenter("", 480, 304);
                    }

                    int pos;
                    for (pos = 0; pos < 2; ++pos)
                    {
                        var curType = 0;
                        var winFlg = KEY_DIR_2;
                        __setColor(app, 16777215);
                        setShadowColor(app, 0);
                        if (app.selAsk == pos)
                        {
                            __setColor(app, 16776960);
                            winFlg |= 16384;
                            curType = 3;
                        }

                        draw_win_cur_area(app, 480 - 342, 370 + pos * 90, 684, 80, winFlg, curType, 100, pos + 14);
                        if (japan)
                        {
                            // The label index is reversed: button 0 shows ask_str[1] and button 1
                            // shows ask_str[0]. A selAsk of 0 therefore highlights the entry
                            // stored second in ask_str.
                            drawString_sub(app, ask_str[1 - pos], 480, 398 + pos * 90, 9);
                        }
                        else
                        {
                            drawString_sub(app, e_ask_str[1 - pos], 480, 398 + pos * 90, 9);
                        }
                    }
                }
                else if (app.selItm == 6)
                {
                    __setColor(app, 16777215);
                    if (japan)
                    {
                        drawStringCenter("データのセーブを", 480, 150);
                        drawStringCenter("キャンセルしました。", 480, 174);
                        __setColor(app, 16776960);
                        setHutiColor(app, 0);
                        var size = 5;
                        drawString_sub(app, "アイテムの購入は", 480, 250, size);
                        drawString_sub(app, "キャンセルされました。", 480, 274, size);
                    }
                    else
                    {
                        drawStringCenter("Data save canceled.", 480, 150);
                        drawStringCenter(" ", 480, 174);
                        __setColor(app, 16776960);
                        setHutiColor(app, 0);
                        var size = 5;
                        drawString_sub(app, "Item purchase canceled.", 480, 250, size);
                        drawString_sub(app, " ", 480, 274, size);
                    }

                    draw_win_cur_area(app, 480 - 342, 420, 684, 80, 16400, 3, 100, 14);
                    __setColor(app, 16776960);
                    setHutiColor(app, 0);
                    if (japan)
                    {
                        drawString_sub(app, "購入選択画面に戻る", 480, 448, 5);
                    }
                    else
                    {
                        drawString_sub(app, "Return to selection screen", 480, 448, 5);
                    }
                }
            }
            else if (app.selGrp == 1)
            {
                // Draw group. selItm 8 draws nothing; 3 is the rules page, 4 the odds list, 5 and
                // 6 a draw in progress, and every other value the main draw screen.
                if (app.selItm != 8)
                {
                    // Row of gatya_category_tbl: 0 while scr_hensu[KEY_DIR_6] is below 88,
                    // otherwise 1. All category checks in this group read gatya_category_tbl[ra,
                    // …].
                    int ra = 1;
                    if (app.scr_hensu[KEY_DIR_6] < 88)
                    {
                        ra = 0;
                    }

                    if (app.selItm == 3)
                    {
                        __setColor(app, 0);
                        setShadowColor(app, 16777215);
                        // Any category other than 1 uses the weapon rules text; category 1 uses
                        // gatya_ace_help. In both cases the category is looked up by itemIdxSta,
                        // the page shown on the main draw screen.
                        if (gatya_category_tbl[ra, app.itemIdxSta] != 1)
                        {
                            if (japan)
                            {
                                int pos;
                                for (pos = 0; pos < this.gatya_help.Length; pos++)
                                {
                                    drawString_sub(app, this.gatya_help[pos], 480, 76 + pos * KEY_DIR_16, 9);
                                }
                            }
                            else
                            {
                                int pos;
                                for (pos = 0; pos < this.e_gatya_help.Length; pos++)
                                {
                                    drawString_sub(app, this.e_gatya_help[pos], 480, 76 + pos * KEY_DIR_16, 9);
                                }
                            }

                            // While gatya_event_flg is set, a red line states that this first
                            // bonus draw only yields rare items.
                            if (app.gatya_event_flg != 0)
                            {
                                __setColor(app, 16711680);
                                if (japan)
                                {
                                    drawString_sub(app, "初回サービスの練成ではレアのアイテムしか当たりません。", 480, 496, 9);
                                }
                                else
                                {
                                    drawString_sub(app, "A rare item will pop up this once as a bonus for playing!", 480, 496, 9);
                                }
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                int pos;
                                for (pos = 0; pos < this.gatya_ace_help.Length; pos++)
                                {
                                    drawString_sub(app, this.gatya_ace_help[pos], 480, 76 + pos * KEY_DIR_16, 9);
                                }
                            }
                            else
                            {
                                int pos;
                                for (pos = 0; pos < this.e_gatya_ace_help.Length; pos++)
                                {
                                    drawString_sub(app, this.e_gatya_ace_help[pos], 480, 76 + pos * KEY_DIR_16, 9);
                                }
                            }

                            if (app.gatya_event_flg != 0)
                            {
                                __setColor(app, 16711680);
                                if (japan)
                                {
                                    drawString_sub(app, "初回サービスの練成ではレアのアイテムしか当たりません。", 480, 376, 9);
                                }
                                else
                                {
                                    drawString_sub(app, "A rare item will pop up this once as a bonus for playing!", 480, 376, 9);
                                }
                            }
                        }

                        setShadowColor(app, 0);
                    }
                    else if (app.selItm == 4)
                    {
                        string mark_str;
                        int textColor = 0; // black
                        int shadowColor = 16777215; // white
                        int noteColor = 16711680; // red
                        // mnuMax is passed to page_window_draw as the page count. When
                        // menu_flick_jump_idx is 0 or more, the page indicator shows that target
                        // with no slide offset; otherwise it shows itemIdxSta with the current
                        // menu_pos_add_x.
                        int mnuMax = app.mnuMax;
                        if (app.menu_flick_jump_idx >= 0)
                        {
                            page_window_draw(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, mnuMax,
                                    app.menu_flick_jump_idx,
                                    0, 960);
                        }
                        else
                        {
                            page_window_draw(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, mnuMax,
                                    app.itemIdxSta,
                                    app.menu_pos_add_x, 960);
                        }

                        // Panel behind the odds list. The slide below can move the page text
                        // outside this panel.
                        window_draw(app, 6, USER_KEY_BUTTON_MAX, 948, 480, KEY_DIR_2, 0, 100);
                        // Page origin. Both stay 0 unless a slide shifts them by the screen
                        // offsets.
                        px = ox = 0;
                        py = oy = 0;
                        // Registers the whole visible screen as a drag area with all remaining
                        // parameters at 0.
                        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
                        // While sliding, req_flush(1) is called before g2d_req_init switches the
                        // 2D request state, so the switch falls between the panel drawn above and
                        // the page content. Clipping is turned off so that a page can be drawn
                        // partly off the panel. ox and oy absorb the screen offsets, and two pages
                        // are drawn.
                        if (app.menu_pos_add_x != 0)
                        {
                            req_flush(1);
                            g2d_req_init(layer_zoom[cam_layer], ox + screen_ofx, oy - screen_ofy, 960, 640, 480, 320);
                            clip_enable_flg = false;
                            ox -= screen_ofx;
                            oy -= screen_ofy;
                            pageCnt = 2;
                        }

                        __setColor(app, 16777215);
                        setShadowColor(app, 0);
                        pageIdx = app.itemIdxSta;
                        int page;
                        // Each pass draws one page 960 pixels wide. Pass 0 draws itemIdxSta at the
                        // slide offset. Pass 1 draws the neighbour: with menu_pos_add_x at +100
                        // and itemIdxSta at 2, page 1 is drawn at x 100 - 960 = -860; with
                        // menu_pos_add_x at -100, page 3 is drawn at x -100 + 960 = 860.
                        for (page = 0; page < pageCnt; page++)
                        {
                            px = ox + app.menu_pos_add_x;
                            if (page != 0 && app.menu_pos_add_x > 0)
                            {
                                pageDir = -1;
                            }

                            // A pending flick jump replaces the neighbour page with
                            // menu_flick_jump_idx, so the slide shows the page being jumped to
                            // rather than the adjacent one.
                            if (app.menu_flick_jump_idx >= 0 && page > 0)
                            {
                                pageIdx = app.menu_flick_jump_idx;
                            }
                            else
                            {
                                pageIdx = pageIdx + (page * pageDir);
                            }

                            px = px + (960 * (page * pageDir));
                            py = oy;
                            // The odds list depends on the category of selEqu, not of the shown
                            // page. Any category other than 1 uses pages as follows: pages below
                            // gatya_item_page list weapons by rarity, page gatya_item_page lists
                            // effects, and later pages list strength and rarity bonuses.
                            if (gatya_category_tbl[ra, app.selEqu] != 1)
                            {
                                if (pageIdx < gatya_item_page)
                                {
                                    __setColor(app, 16776960);
                                    if (japan)
                                    {
                                        drawString_sub(app, "出現する武器", px + 480, py + 76 - 2, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Weapon: ", px + 480, py + 76 - 2, 9);
                                    }

                                    // The first rarity row of this page is pageIdx *
                                    // gatya_item_page, and up to gatya_item_draw_cnt rows are then
                                    // tried from there.
                                    int itemBase = pageIdx * gatya_item_page;
                                    // line is a grid cell counter four cells per row: line / 4
                                    // gives the row (times KEY_DIR_14 pixels) and line % 4 the
                                    // column (205 pixels wide, starting at x 80).
                                    int line = 0;
                                    int i;
                                    for (i = 0; i < gatya_item_draw_cnt; i++)
                                    {
                                        var idx = itemBase + i;
                                        // shop_price_list[idx] holds the number of items in that
                                        // rarity row; rows with 0 items are skipped and take no
                                        // space.
                                        if (app.shop_price_list[idx] > 0)
                                        {
                                            if (japan)
                                            {
                                                code_preset_str = gatya_rare_str_tbl[idx];
                                            }
                                            else
                                            {
                                                code_preset_str = e_gatya_rare_str_tbl[idx];
                                            }

                                            // Category 0 shows the label one step higher than the
                                            // row index, so for that category row 0 is shown as
                                            // two stars.
                                            if (gatya_category_tbl[ra, app.selEqu] == 0)
                                            {
                                                if (japan)
                                                {
                                                    code_preset_str = gatya_rare_str_tbl[idx + 1];
                                                }
                                                else
                                                {
                                                    code_preset_str = e_gatya_rare_str_tbl[idx + 1];
                                                }
                                            }

                                            __setColor(app, 16776960);
                                            if (japan)
                                            {
                                                // The heading for a rarity row fills a whole grid
                                                // row and shows the rate from
                                                // gatya_rare_tbl[0][selOpt][idx] through
                                                // get_str_large_num.
                                                drawString_sub(app, code_preset_str + "出現確率【" + get_str_large_num(app, gatya_rare_tbl[0][app.selOpt][idx], 1) + "％】", px + 480, py + 102 - 2 + (line / 4 * KEY_DIR_14), 9);
                                            }
                                            else
                                            {
                                                drawString_sub(app, code_preset_str + " Rate: 【" + get_str_large_num(app, gatya_rare_tbl[0][app.selOpt][idx], 1) + "％】", px + 480, py + 102 - 2 + (line / 4 * KEY_DIR_14), 9);
                                            }

                                            // Skips the four cells taken by the heading, so the
                                            // item names start in the next row.
                                            line += 4;
                                            setFont(0, KEY_DIR_4);
                                            __setColor(app, 16777215);
                                            int k;
                                            // Item names come from have_item_list at idx *
                                            // KEY_DIR_6 + k, so each rarity row owns a block of
                                            // KEY_DIR_6 slots, and shop_price_list[idx] must not
                                            // exceed that block.
                                            for (k = 0; k < app.shop_price_list[idx]; k++)
                                            {
                                                if (japan)
                                                {
                                                    drawString_sub(app, item_nam_tbl[(int)app.have_item_list[idx * KEY_DIR_6 + k]], px + 80 + (line % 4) * 205, py + 102 - 2 + (line / 4 * KEY_DIR_14), 8);
                                                }
                                                else
                                                {
                                                    drawString_sub(app, e_item_nam_tbl[(int)app.have_item_list[idx * KEY_DIR_6 + k]], px + 80 + (line % 4) * 205, py + 102 - 2 + (line / 4 * KEY_DIR_14), 8);
                                                }

                                                // When tex_fbx_chg_soubi_chk is nonzero for the
                                                // item, the KEY_DIR_20 marker is drawn just left of
                                                // the name, scaled to 70. It is the same marker
                                                // explained by the footnote below.
                                                if (tex_fbx_chg_soubi_chk(app.have_item_list[idx * KEY_DIR_6 + k]) != 0)
                                                {
                                                    draw_ptn_sub2(app, KEY_DIR_20, px + 80 + (line % 4) * 205 - KEY_DIR_6, py + 102 - 2 + (line / 4 * KEY_DIR_14) + 1, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                                }

                                                line += 1;
                                            }

                                            setFont(0, KEY_DIR_10);
                                            line = (line + 3) / 4 * 4;
                                            line += 4;
                                        }
                                    }
                                }
                                else if (pageIdx == gatya_item_page)
                                {
                                    __setColor(app, 16776960);
                                    if (japan)
                                    {
                                        drawString_sub(app, "付与される効果", px + 536 - KEY_DIR_MAX, py + 76, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Effects: ", px + 536 - KEY_DIR_MAX, py + 76, 9);
                                    }

                                    int line = 0;
                                    int i;
                                    // Here line counts cells three per row, each 200 pixels wide.
                                    // The heading takes three cells and the effect names fill the
                                    // columns after it. Each block also moves down by a further i
                                    // * KEY_DIR_15 on top of its row.
                                    for (i = 0; i < gatya_op_tbl[app.selOpt].Length; i++)
                                    {
                                        __setColor(app, 16776960);
                                        if (japan)
                                        {
                                            drawString_sub(app, "付与確率【" + get_str_large_num(app, gatya_rare_tbl[1][app.selOpt][i], 1) + "％】", px + 536 - KEY_DIR_MAX, py + 102 + ((line / 3) * KEY_DIR_15) + (i * KEY_DIR_15), 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, " Rate: 【" + get_str_large_num(app, gatya_rare_tbl[1][app.selOpt][i], 1) + "％】", px + 536 - KEY_DIR_MAX, py + 102 + ((line / 3) * KEY_DIR_15) + (i * KEY_DIR_15), 9);
                                        }

                                        line += 3;
                                        int k;
                                        for (k = 0; k < gatya_op_tbl[app.selOpt][i].Length; k++)
                                        {
                                            __setColor(app, 16777215);
                                            if (japan)
                                            {
                                                // gatya_op_tbl holds 1-based effect numbers, so 1
                                                // picks add_para_name[0]. A value of 0 would index
                                                // -1.
                                                drawString_sub(app, add_para_name[gatya_op_tbl[app.selOpt][i][k] - 1], px + 536 - KEY_DIR_MAX - 200 + ((line % 3) * 200), py + 102 + ((line / 3) * KEY_DIR_15) + (i * KEY_DIR_15), 9);
                                            }
                                            else
                                            {
                                                drawString_sub(app, e_add_para_name[gatya_op_tbl[app.selOpt][i][k] - 1], px + 536 - KEY_DIR_MAX - 200 + ((line % 3) * 200), py + 102 + ((line / 3) * KEY_DIR_15) + (i * KEY_DIR_15), 9);
                                            }

                                            line += 1;
                                        }

                                        // Rounds line as (line + 1) / 3 * 3 before the next block.
                                        // For example, 5 becomes 6 and 6 stays 6, while 4 becomes
                                        // 3.
                                        line = ((line + 1) / 3) * 3;
                                    }
                                }
                                else
                                {
                                    __setColor(app, 16776960);
                                    if (japan)
                                    {
                                        drawString_sub(app, "付与される強さ", px + 400 - KEY_DIR_ANA_ALL, py + 76, 9);
                                        drawString_sub(app, "付与されるレア度", px + 400 - KEY_DIR_ANA_ALL + 260, py + 76, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Strength: ", px + 400 - KEY_DIR_ANA_ALL, py + 76, 9);
                                        drawString_sub(app, "Rarity: ", px + 400 - KEY_DIR_ANA_ALL + 260, py + 76, 9);
                                    }

                                    // Category 0 shifts the rarity labels up by one, as on the
                                    // weapon pages, so strength row 0 reads two stars.
                                    int ofs = 0;
                                    if (gatya_category_tbl[ra, app.selEqu] == 0)
                                    {
                                        ofs = 1;
                                    }

                                    __setColor(app, 16777215);
                                    int i;
                                    // Left column: the strength bonus from gatya_atk_tbl; right
                                    // column (260 pixels further): its rarity label. Rows start
                                    // one KEY_DIR_15 below the header.
                                    for (i = 0; i < gatya_atk_tbl[app.selOpt].Length; i++)
                                    {
                                        if (japan)
                                        {
                                            drawString_sub(app, gatya_rare_str_tbl[i + ofs], px + 400 - KEY_DIR_ANA_ALL + 260, py + 76 + KEY_DIR_15 + (i * KEY_DIR_15), 9);
                                            drawString_sub(app, "＋" + get_str_large_num(app, gatya_atk_tbl[app.selOpt][i], 1), px + 400 - KEY_DIR_ANA_ALL, py + 76 + KEY_DIR_15 + (i * KEY_DIR_15), 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, e_gatya_rare_str_tbl[i + ofs], px + 400 - KEY_DIR_ANA_ALL + 260, py + 76 + KEY_DIR_15 + (i * KEY_DIR_15), 9);
                                            drawString_sub(app, "+" + get_str_large_num(app, gatya_atk_tbl[app.selOpt][i], 1), px + 400 - KEY_DIR_ANA_ALL, py + 76 + KEY_DIR_15 + (i * KEY_DIR_15), 9);
                                        }
                                    }

                                    __setColor(app, 16776960);
                                    if (japan)
                                    {
                                        drawString_sub(app, "付与される効果の数値", px + 400 - KEY_DIR_ANA_ALL, py + 76 + 174, 9);
                                        drawString_sub(app, "付与確率", px + 400 - KEY_DIR_ANA_ALL + 260, py + 76 + 174, 9);

                                        __setColor(app, 16777215);
                                        // Second table 174 pixels lower: effect values from
                                        // gatya_op_lv_tbl on the left and their rates from
                                        // gatya_rare_tbl[2] on the right. Both are indexed by i up
                                        // to the length of gatya_rare_tbl[2][selOpt], so
                                        // gatya_op_lv_tbl[selOpt] needs at least that many
                                        // entries.
                                        for (i = 0; i < gatya_rare_tbl[2][app.selOpt].Length; i++)
                                        {
                                            drawString_sub(app, get_str_large_num(app, gatya_rare_tbl[2][app.selOpt][i], 1) + "％", px + 400 - KEY_DIR_ANA_ALL + 260, py + 76 + 203 + (i * KEY_DIR_15), 9);
                                            drawString_sub(app, "" + get_str_large_num(app, gatya_op_lv_tbl[app.selOpt][i], 1), px + 400 - KEY_DIR_ANA_ALL, py + 76 + 203 + (i * KEY_DIR_15), 9);
                                        }
                                    }
                                    else
                                    {
                                        drawString_sub(app, "Effects' values: ", px + 400 - KEY_DIR_ANA_ALL, py + 76 + 174, 9);
                                        drawString_sub(app, "Rate: ", px + 400 - KEY_DIR_ANA_ALL + 260, py + 76 + 174, 9);

                                        __setColor(app, 16777215);
                                        for (i = 0; i < gatya_rare_tbl[2][app.selOpt].Length; i++)
                                        {
                                            drawString_sub(app, get_str_large_num(app, gatya_rare_tbl[2][app.selOpt][i], 1) + "％", px + 400 - KEY_DIR_ANA_ALL + 260, py + 76 + 203 + (i * KEY_DIR_15), 9);
                                            drawString_sub(app, "" + get_str_large_num(app, gatya_op_lv_tbl[app.selOpt][i], 1), px + 400 - KEY_DIR_ANA_ALL, py + 76 + 203 + (i * KEY_DIR_15), 9);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Category-1 list: exactly four rarity rows, with counts in
                                // shop_price_list[0..3] and rates in gatya_rare_tbl[3][selOpt].
                                // pageIdx is not used, so every page shows the same list.
                                int itemBase = 0;
                                int line = 0;
                                int itemOfs = 0;
                                int i;
                                for (i = 0; i < 4; i++)
                                {
                                    if (app.shop_price_list[itemBase + i] > 0)
                                    {
                                        __setColor(app, 16776960);
                                        if (japan)
                                        {
                                            drawString_sub(app, "出現するアクセサリ", px + 480, py + 76 - 2, 9);

                                            // The label index starts at selOpt, so a higher selOpt
                                            // shifts all four labels up. For example, selOpt 1
                                            // with i 3 reads entry 4, the last of the five labels.
                                            code_preset_str = gatya_rare_str_tbl[app.selOpt + i];

                                            drawString_sub(app, code_preset_str + "の出現確率【" + get_str_large_num(app, gatya_rare_tbl[3][app.selOpt][i], 1) + "％】", px + 480, py + 102 - 2 + ((line / 4) * KEY_DIR_14), 9);
                                        }
                                        else
                                        {
                                            __setColor(app, 16776960);
                                            drawString_sub(app, "Accessory: ", px + 480, py + 76 - 2, 9);

                                            code_preset_str = e_gatya_rare_str_tbl[app.selOpt + i];

                                            drawString_sub(app, code_preset_str + " Rate: 【" + get_str_large_num(app, gatya_rare_tbl[3][app.selOpt][i], 1) + "％】", px + 480, py + 102 - 2 + ((line / 4) * KEY_DIR_14), 9);
                                        }

                                        line += 4;
                                        __setColor(app, 16777215);
                                        setFont(0, KEY_DIR_4);
                                        int k;
                                        for (k = 0; k < app.shop_price_list[itemBase + i]; k++)
                                        {
                                            if (japan)
                                            {
                                                // Names are read from have_item_list with a stride
                                                // of 7: the k-th item of a row sits at (itemOfs + k)
                                                // * 7, where itemOfs counts the items of all earlier
                                                // rows.
                                                drawString_sub(app, item_nam_tbl[(int)app.have_item_list[itemOfs * 7 + k * 7]],
                                                px + 80 + line % 4 * 205, py + 102 - 2 + (line / 4) * KEY_DIR_14, 8);
                                            }
                                            else
                                            {
                                                drawString_sub(app, e_item_nam_tbl[(int)app.have_item_list[itemOfs * 7 + k * 7]],
                                                px + 80 + line % 4 * 205, py + 102 - 2 + (line / 4) * KEY_DIR_14, 8);
                                            }

                                            if (tex_fbx_chg_soubi_chk(app.have_item_list[itemOfs * 7 + k * 7]) != 0)
                                            {
                                                draw_ptn_sub2(app, KEY_DIR_20, px + 80 + line % 4 * 205 - KEY_DIR_6, py + 102 - 2 + (line / 4) * KEY_DIR_14 + 1, 70, 70, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                            }

                                            line += 1;
                                        }

                                        // After the inner loop k equals the row's item count, so
                                        // itemOfs moves past this row's items. Unlike the weapon
                                        // list, no blank row is added between rarity rows here.
                                        itemOfs += k;
                                        setFont(0, KEY_DIR_10);
                                        line = ((line + 3) / 4) * 4;
                                    }
                                }
                            }
                        }

                        // Undoes the slide setup after the page loop: req_flush(1), then
                        // g2d_req_init with only the zoom argument, then clipping turned back on.
                        if (app.menu_pos_add_x != 0)
                        {
                            req_flush(1);
                            g2d_req_init(layer_zoom[cam_layer]);
                            clip_enable_flg = true;
                        }

                        __setColor(app, textColor);
                        setShadowColor(app, shadowColor);
                        if (japan)
                        {
                            mark_str = "　付きのものは、装備時に戦闘中のキャラの見た目が変わります。";
                        }
                        else
                        {
                            mark_str = "-marked equipment will change appearance.";
                        }

                        // Footer below the list. Categories other than 1 get the quarter-value
                        // note and the page arrows; category 1 gets only the marker note at y 565.
                        if (gatya_category_tbl[ra, app.selEqu] != 1)
                        {
                            __setColor(app, textColor);
                            if (japan)
                            {
                                // The Japanese note is drawn twice at the same spot. First comes
                                // the full sentence with full-width spaces in black, then the key
                                // words, padded with full-width spaces, in red with no shadow, so
                                // the red words fill the gaps. Both strings must keep their widths
                                // aligned.
                                drawString_sub(app, "「　　　　　」は「　　　　　　　　　　」が「　　　　」になります。", 480, 565, 9);
                                __setColor(app, noteColor);
                                setShadowColor(app, 0);
                                drawString_sub(app, "　気絶・回避　　　付与される効果の数値　　　４分の１　　　　　　　", 480, 565, 9);
                            }
                            else
                            {
                                __setColor(app, noteColor);
                                setShadowColor(app, 0);
                                drawString_sub(app, "Swoon/Evade effect value will be reduced to 1/4.", 480, 565, 9);
                            }

                            // Only category 0 adds the appearance-marker note at y 595, with the
                            // marker drawn in front of it.
                            if (gatya_category_tbl[ra, app.selEqu] == 0)
                            {
                                __setColor(app, textColor);
                                setShadowColor(app, shadowColor);
                                drawString_sub(app, mark_str, 480, 595, 9);
                                if (japan)
                                {
                                    // The marker is placed 5 pixels left of the centred text's
                                    // left edge, get_str_width(mark_str) / 2 left of centre. The
                                    // Japanese text begins with a full-width space for it to sit
                                    // in; the English text has no space, so the marker goes a
                                    // further KEY_DIR_26 left.
                                    draw_ptn_sub2(app, KEY_DIR_20, 480 - get_str_width(mark_str) / 2 - 5, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                }
                                else
                                {
                                    draw_ptn_sub2(app, KEY_DIR_20, 480 - get_str_width(mark_str) / 2 - 5 - KEY_DIR_26, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                                }
                            }

                            // Left and right page arrows. Their x shifts by sysTim / 4 % 4, which
                            // changes every 4 ticks through 0 to 3, and each arrow moves outward.
                            // Each arrow also registers its touch key, KEY_DIR_SC_UP or
                            // KEY_DIR_SC_DN.
                            draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                            sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);

                            draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                            sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
                        }
                        else
                        {
                            __setColor(app, textColor);
                            drawString_sub(app, mark_str, 480, 565, 9);
                            if (japan)
                            {
                                draw_ptn_sub2(app, KEY_DIR_20, 480 - get_str_width(mark_str) / 2 - 5, 565, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            }
                            else
                            {
                                draw_ptn_sub2(app, KEY_DIR_20, 480 - get_str_width(mark_str) / 2 - 5 - KEY_DIR_26, 565, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            }
                        }

                        setShadowColor(app, 0);
                    }
                    else if (app.selItm == 5 || app.selItm == 6)
                    {
                        if (japan)
                        {
                            drawString_sub(app, "練成中････", 480, KEY_DIR_ASTER, 9);
                        }
                        else
                        {
                            drawString_sub(app, "Playing...", 480, KEY_DIR_ASTER, 9);
                        }

                        if (app.selItm == 6)
                        {
                            // Covers the full 960 by 640 area before the notice window. Key 14 is
                            // registered over the whole screen so that any tap dismisses the
                            // notice.
                            fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
                            window_draw(app, 8, 205, 944, 230, 8, 1, 100);
                            __setColor(app, 16777215);
                            if (japan)
                            {
                                drawString_sub(app, "武器がいっぱいなので武器練成を終了します。", 480, 307, 9);
                            }
                            else
                            {
                                drawString_sub(app, "Carrying too many weapons to continue.", 480, 307, 9);
                            }

                            // The indicator pattern 225 bobs vertically by sysTim / 4 % 5,
                            // changing every 4 ticks through 0 to 4.
                            draw_ptn(app, 225, 860, 358 - 3 + app.sysTim / 4 % 5);
                            sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                        }
                        else
                        {
                            if (app.genCnt == 0)
                            {
                                int curType = 0;
                                var winFlg = KEY_DIR_2;
                                __setColor(app, 16777215);
                                setShadowColor(app, 0);
                                // The skip button is highlighted only while sys_save[KEY_DIR_17]
                                // is nonzero, the same condition that gates cursor highlights
                                // elsewhere in the draw group.
                                if (app.sys_save[KEY_DIR_17] != 0)
                                {
                                    __setColor(app, 16776960);
                                    winFlg |= 16384;
                                    curType = 3;
                                }

                                draw_win_cur_area(app, 750, 480, 200, 70, winFlg, curType, 100, 18);
                                if (japan)
                                {
                                    drawString_sub(app, "スキップ", 850, 480 + 22, 9);
                                }
                                else
                                {
                                    drawString_sub(app, "Skip", 850, 480 + 22, 9);
                                }
                            }
                            else if (app.genCnt == 1)
                            {
                                fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
                                window_draw(app, 8, 205, 944, 230, KEY_DIR_2, 0, 100);
                                // The rarity label and pattern for the result are offset by 1
                                // except in ticket mode (kakin_gatya_flg 1). For example,
                                // gatya_rare 2 shows label 3 and pattern 455 outside ticket mode.
                                int grarParam = 0;
                                if (app.kakin_gatya_flg != 1)
                                {
                                    grarParam = 1;
                                }

                                __setColor(app, 16776960);
                                if (japan)
                                {
                                    drawString_sub(app, "【" + gatya_rare_str_tbl[app.gatya_rare + grarParam] + "】", 480, 227, 9);
                                }
                                else
                                {
                                    drawString_sub(app, "【" + e_gatya_rare_str_tbl[app.gatya_rare + grarParam] + "】", 480, 227, 9);
                                }

                                draw_ptn(app, 452 + app.gatya_rare + grarParam, KEY_DIR_MOVE, 281);

                                __setColor(app, 16777215);
                                // kakin_gatya_mode 0 shows one weapon with its option slots and
                                // description. Any other mode lists generate_data[0] result lines
                                // followed by a received message.
                                if (app.kakin_gatya_mode == 0)
                                {
                                    _code_drawString2(app, app.code_put_work_str[0], 480, 279, 0, 1, 0);
                                    draw_ptn(app, 225, 860, 358 - 3 + app.sysTim / 4 % 5);
                                    // scr_hensu[1700 + selUse] is packed: bits 8 to 15 go to
                                    // get_wep_slot_num and wep_option_draw, and the low byte plus
                                    // 100 is the item number. For example, 0x0305 gives slot value
                                    // 3 and item 105.
                                    int slotNum = get_wep_slot_num(app, (short)(app.scr_hensu[1700 + app.selUse] >> 8 & 255));
                                    if (slotNum > 0)
                                    {
                                        // The slot row starts 60 pixels further left for each slot
                                        // beyond the first, so with three slots it starts at x
                                        // 360.
                                        wep_option_draw(app, 480 - (slotNum - 1) * 60, 316, (short)(app.scr_hensu[1700 + app.selUse] >> 8 & 255), 3);
                                    }

                                    window_draw(app, 6, 123, 948, 74, KEY_DIR_2, 0, 100);

                                    int itemNo = (short)(app.scr_hensu[1700 + app.selUse] & 255) + 100;

                                    int k;
                                    for (k = 0; k < 2; k++)
                                    {
                                        if (japan)
                                        {
                                            // Each item owns two description rows at
                                            // item_setumei_tbl[itemNo * 2] and [itemNo * 2 + 1].
                                            // Item 105, for example, reads rows 210 and 211, each
                                            // passed through get_quest_setumei_chg.
                                            drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(itemNo << 1) + k]), 480, 138 + k * KEY_DIR_18 - 6, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(itemNo << 1) + k]), 480, 138 + k * KEY_DIR_18 - 6, 9);
                                        }
                                    }
                                }
                                else
                                {
                                    int pos;
                                    for (pos = 0; pos < app.generate_data[0]; pos++)
                                    {
                                        // The block of result lines moves up by KEY_DIR_2 for each
                                        // line beyond the first, and the lines are KEY_DIR_18
                                        // apart.
                                        drawString_sub(app, app.code_put_work_str[pos], 480, 279 - (app.generate_data[0] - 1) * KEY_DIR_2 + pos * KEY_DIR_18, 9);
                                    }

                                    if (japan)
                                    {
                                        drawString_sub(app, "を手に入れました！", 480, 327, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, " received!", 480, 327, 9);
                                    }

                                    draw_ptn(app, 225, 860, 358 - 3 + app.sysTim / 4 % 5);
                                }

                                // After a result, key 14 covers the whole screen, so any tap
                                // advances.
                                sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                            }
                            else if (app.dialogFlg == 0)
                            {
                                fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);

                                if (japan)
                                {
                                    // The continue dialog uses entry KEY_DIR_26 of the selection
                                    // tables, with selPos as the highlighted answer.
                                    sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_26], menu_sel_ans_str_tbl[KEY_DIR_26], 2, app.selPos, 14, 0);
                                }
                                else
                                {
                                    sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_26], e_menu_sel_ans_str_tbl[KEY_DIR_26], 2, app.selPos, 14, 0);
                                }

                                __setColor(app, 16777215);
                                if (japan)
                                {
                                    drawString_sub(app, "続けて、挑戦しますか？", 480, 227, 9);
                                }
                                else
                                {
                                    drawString_sub(app, "Continue playing?", 480, 227, 9);
                                }

                                __setColor(app, 16775047);
                                // The cost line picks its price by currency and size. Ticket mode
                                // uses gatya_10_price_tbl[0] or one ticket. Mode 0 uses
                                // gatya_10_price_tbl[1] or gatya_price_tbl[selOpt]. Other modes
                                // use gatya_10_price_tbl[2] or gatya_price_tbl[3]. A nonzero
                                // gatya_renzoku_flg selects the bulk price.
                                if (app.kakin_gatya_flg == 1)
                                {
                                    if (japan)
                                    {
                                        if (app.gatya_renzoku_flg != 0)
                                        {
                                            drawString_sub(app, "アクアチケット" + get_str_large_num(app, gatya_10_price_tbl[0], 1) + "枚消費", 480, 259, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "アクアチケット１枚消費", 480, 259, 9);
                                        }
                                    }
                                    else
                                    {
                                        if (app.gatya_renzoku_flg != 0)
                                        {
                                            drawString_sub(app, "Cost: " + get_str_large_num(app, gatya_10_price_tbl[0], 1) + " Tickets", 480, 259, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Cost: 1 Ticket", 480, 259, 9);
                                        }
                                    }
                                }
                                else if (app.kakin_gatya_mode == 0)
                                {
                                    if (japan)
                                    {
                                        if (app.gatya_renzoku_flg != 0)
                                        {
                                            drawString_sub(app, get_str_large_num(app, gatya_10_price_tbl[1], 1) + "神聖石消費", 480, 259, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, get_str_large_num(app, gatya_price_tbl[app.selOpt], 1) + "神聖石消費", 480, 259, 9);
                                        }
                                    }
                                    else
                                    {
                                        if (app.gatya_renzoku_flg != 0)
                                        {
                                            drawString_sub(app, "Cost: " + get_str_large_num(app, gatya_10_price_tbl[1], 1) + " Holy Stones", 480, 259, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Cost: " + get_str_large_num(app, gatya_price_tbl[app.selOpt], 1) + " Holy Stones", 480, 259, 9);
                                        }
                                    }
                                }
                                else
                                {
                                    if (japan)
                                    {
                                        if (app.gatya_renzoku_flg != 0)
                                        {
                                            drawString_sub(app, get_str_large_num(app, gatya_10_price_tbl[2], 1) + "神聖石消費", 480, 259, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, get_str_large_num(app, gatya_price_tbl[3], 1) + "神聖石消費", 480, 259, 9);
                                        }
                                    }
                                    else
                                    {
                                        if (app.gatya_renzoku_flg != 0)
                                        {
                                            drawString_sub(app, "Cost: " + get_str_large_num(app, gatya_10_price_tbl[2], 1) + " Holy Stones", 480, 259, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Cost: " + get_str_large_num(app, gatya_price_tbl[3], 1) + " Holy Stones", 480, 259, 9);
                                        }
                                    }
                                }
                            }

                            // The queued 2D requests are drawn through draw_2d_req_draw_sub with 3
                            // while gatya_event_flg is set, and through draw_2d_req_draw
                            // otherwise.
                            if (app.gatya_event_flg != 0)
                            {
                                draw_2d_req_draw_sub(app, 3);
                            }
                            else
                            {
                                draw_2d_req_draw(app);
                            }
                        }
                    }
                    else
                    {
                        if (app.scr_hensu[KEY_DIR_6] < 88)
                        {
                            ra = 0;
                        }

                        px = ox = 0;
                        py = oy = 0;

                        int pos;
                        // The tabs (rules and list) are drawn only when no slide is running.
                        // During the bonus event only the first tab is shown, because the loop
                        // stops before pos 1.
                        if (app.menu_pos_add_x == 0)
                        {
                            for (pos = 0; pos < 2; pos++)
                            {
                                if (pos != 0 && app.gatya_event_flg != 0)
                                {
                                    break;
                                }

                                __setColor(app, 16777215);

                                var winFlg = 1;
                                int curType = 1;
                                // A tab is highlighted only when selBtl matches it, selCurSubPos
                                // is 3 and sys_save[KEY_DIR_17] is nonzero.
                                if (app.selBtl == pos && app.selCurSubPos == 3 && app.sys_save[KEY_DIR_17] != 0)
                                {
                                    winFlg |= 16384;
                                    __setColor(app, 16776960);
                                }

                                // Tabs are KEY_ALL_WORK_IDX apart starting at x 14. Each registers
                                // touch key KEY_DIR_2 + pos, but only on the top item with no
                                // dialog open.
                                int bestX = 14 + pos * KEY_ALL_WORK_IDX;
                                window_draw(app, bestX, KEY_DIR_SC_DN, 116, 62, winFlg, curType, 100);

                                if (japan)
                                {
                                    drawString_sub(app, kaisetsu_str[pos], bestX + 58, KEY_DIR_17, 9);
                                }
                                else
                                {
                                    drawString_sub(app, e_kaisetsu_str[pos], bestX + 58, KEY_DIR_17, 9);
                                }

                                if (app.selItm == 0 && app.dialogFlg == 0)
                                {
                                    sys_key_req(KEY_DIR_2 + pos, bestX, KEY_DIR_SC_DN, 116, 62, 1, 2);
                                }
                            }
                        }

                        drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
                        // Same slide setup as the odds list: flush, re-initialise the 2D requests,
                        // disable clipping, shift the origin, draw two pages.
                        if (app.menu_pos_add_x != 0)
                        {
                            req_flush(1);
                            g2d_req_init(layer_zoom[cam_layer], screen_ofx, oy - screen_ofy, 960, 640, 480, 320);
                            clip_enable_flg = false;
                            ox -= screen_ofx;
                            oy -= screen_ofy;
                            pageCnt = 2;
                        }

                        __setColor(app, 16777215);
                        setShadowColor(app, 0);
                        pageIdx = app.itemIdxSta;

                        int page;
                        // Same two-pass page walk as the odds list. Here each page is one draw,
                        // and its category comes from gatya_category_tbl[ra, pageIdx].
                        for (page = 0; page < pageCnt; page++)
                        {
                            px = ox + app.menu_pos_add_x;
                            if (page != 0 && app.menu_pos_add_x > 0)
                            {
                                pageDir = -1;
                            }

                            if (app.menu_flick_jump_idx >= 0 && page > 0)
                            {
                                pageIdx = app.menu_flick_jump_idx;
                            }
                            else
                            {
                                pageIdx = pageIdx + (page * pageDir);
                            }

                            px = px + (960 * (page * pageDir));
                            py = oy;
                            // The banner pattern is 487 plus the page's category, so categories 0,
                            // 1 and 2 use patterns 487, 488 and 489.
                            draw_ptn(app, 487 + gatya_category_tbl[ra, pageIdx], px + KEY_ALL_WORK_IDX, py + 84);
                            // Categories 0 and 1 draw their two buttons as patterns 490 and 491,
                            // 616 by 100 pixels and KEY_ALL_WORK_IDX apart. The one matching
                            // selCurSubPos takes icade_col_par_get as its colour value when
                            // sys_save[KEY_DIR_17] is nonzero.
                            if (gatya_category_tbl[ra, pageIdx] == 0)
                            {
                                for (pos = 0; pos < 2; pos++)
                                {
                                    int col = 100;
                                    if (app.selCurSubPos == pos && app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        col = icade_col_par_get();
                                    }

                                    // During the bonus event the second button is drawn with
                                    // colour value KEY_DIR_16 and gets no touch key, and the first
                                    // button switches to pattern 492.
                                    if (pos == 1 && app.gatya_event_flg != 0)
                                    {
                                        col = KEY_DIR_16;
                                    }

                                    var ptnNo = 490 + pos;
                                    if (pos == 0 && app.gatya_event_flg != 0)
                                    {
                                        ptnNo = 492;
                                    }

                                    draw_ptn_sub2(app, ptnNo, px + 172, py + 390 + pos * KEY_ALL_WORK_IDX, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);

                                    // Buttons register keys 14 and 15 only on the top item, when
                                    // not sliding and with no dialog open, so a page passing by
                                    // during a slide cannot be tapped.
                                    if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
                                    {
                                        if (pos == 0 || app.gatya_event_flg == 0)
                                        {
                                            sys_key_req(14 + pos, px + 172, py + 390 + pos * KEY_ALL_WORK_IDX, 616, 100, 1, 2);
                                        }
                                    }
                                }
                            }
                            else if (gatya_category_tbl[ra, pageIdx] == 1)
                            {
                                for (pos = 0; pos < 2; pos++)
                                {
                                    int col = 100;
                                    if (app.selCurSubPos == pos && app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        col = icade_col_par_get();
                                    }

                                    if (pos == 1 && app.gatya_event_flg != 0)
                                    {
                                        col = KEY_DIR_16;
                                    }

                                    var ptnNo = 490 + pos;
                                    if (pos == 0 && app.gatya_event_flg != 0)
                                    {
                                        ptnNo = 492;
                                    }

                                    draw_ptn_sub2(app, ptnNo, px + 172, py + 390 + pos * KEY_ALL_WORK_IDX, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);

                                    if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
                                    {
                                        if (pos == 0 || app.gatya_event_flg == 0)
                                        {
                                            sys_key_req(14 + pos, px + 172, py + 390 + pos * KEY_ALL_WORK_IDX, 616, 100, 1, 2);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (pos = 0; pos < 2; pos++)
                                {
                                    __setColor(app, 16777215);

                                    var winFlg = 1;
                                    int curType = 1;
                                    if (app.selCurSubPos == pos && app.sys_save[KEY_DIR_17] != 0)
                                    {
                                        winFlg |= 16384;
                                        __setColor(app, 16776960);
                                    }

                                    int bestX = px + 172;
                                    window_draw(app, bestX, py + 390 + pos * KEY_ALL_WORK_IDX, 616, 100, winFlg, curType, 100);
                                    if (japan)
                                    {
                                        drawString_sub(app, kaisetsu_str[2 + pos], bestX + 308, py + 390 + pos * KEY_ALL_WORK_IDX + KEY_DIR_24, 9);
                                    }
                                    else
                                    {
                                        drawString_sub(app, e_kaisetsu_str[2 + pos], bestX + 308, py + 390 + pos * KEY_ALL_WORK_IDX + KEY_DIR_24, 9);
                                    }

                                    if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
                                    {
                                        sys_key_req(14 + pos, px + 172, py + 390 + pos * KEY_ALL_WORK_IDX, 616, 100, 1, 2);
                                    }
                                }
                            }
                        }

                        if (app.menu_pos_add_x != 0)
                        {
                            req_flush(1);
                            g2d_req_init(layer_zoom[cam_layer]);
                            clip_enable_flg = true;
                        }

                        // The page arrows and their keys are left out during the bonus event,
                        // which keeps the player on the current draw.
                        if (app.gatya_event_flg == 0)
                        {
                            draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 170, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                            draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 170, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);

                            if (app.selItm == 0 && app.menu_pos_add_x == 0 && app.dialogFlg == 0)
                            {
                                sys_key_req(KEY_DIR_SC_UP, 10, 172, KEY_DIR_ANA_ALL, 60, 1, 2);
                                sys_key_req(KEY_DIR_SC_DN, 895, 172, KEY_DIR_ANA_ALL, 60, 1, 2);
                            }
                        }

                        // Confirmation layer for selItm 1 and 9, drawn only when no other dialog
                        // is open. With genFlg set, only ticket mode adds the table KEY_DIR_ASTER
                        // question over the dimmed screen; selItm 9 without genFlg uses table
                        // KEY_DIR_SHARP.
                        if (app.selItm == 1 || app.selItm == 9)
                        {
                            if (app.dialogFlg == 0)
                            {
                                if (app.genFlg != 0)
                                {
                                    fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);

                                    if (app.kakin_gatya_flg == 1)
                                    {
                                        if (japan)
                                        {
                                            sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_ASTER], menu_sel_ans_str_tbl[KEY_DIR_ASTER], 2, app.selEqu, 14, 0);
                                        }
                                        else
                                        {
                                            sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_ASTER], e_menu_sel_ans_str_tbl[KEY_DIR_ASTER], 2, app.selEqu, 14, 0);
                                        }

                                        __setColor(app, 16777215);
                                        if (japan)
                                        {
                                            drawString_sub(app, "アクアチケットを消費して挑戦します。", 480, 227, 9);
                                            __setColor(app, 16776960);
                                            drawString_sub(app, "（挑戦するを選択するとチケットを消費します。）", 480, 259, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Use a ticket and do some safe cracking?", 480, 227, 9);
                                            __setColor(app, 16776960);
                                            drawString_sub(app, "(Selecting ”Play” uses a Ticket.)", 480, 259, 9);
                                        }
                                    }
                                }
                                else if (app.selItm == 9)
                                {
                                    fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
                                    if (japan)
                                    {
                                        sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_SHARP], menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selEqu, 14, 0);
                                    }
                                    else
                                    {
                                        sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_SHARP], e_menu_sel_ans_str_tbl[KEY_DIR_SHARP], 2, app.selEqu, 14, 0);
                                    }

                                    if (app.kakin_gatya_flg == 1)
                                    {
                                        __setColor(app, 16777215);
                                        if (japan)
                                        {
                                            drawString_sub(app, "アクアチケットを消費して挑戦します。", 480, 227, 9);
                                            __setColor(app, 16776960);
                                            drawString_sub(app, "（挑戦するを選択するとチケットを消費します。）", 480, 259, 9);
                                        }
                                        else
                                        {
                                            drawString_sub(app, "Use a ticket and do some safe cracking?", 480, 227, 9);
                                            __setColor(app, 16776960);
                                            drawString_sub(app, "(Selecting ”Play” uses a Ticket.)", 480, 259, 9);
                                        }
                                    }
                                    else
                                    {
                                        __setColor(app, 16777215);
                                        // Stone draws spell out the cost and the number of tries,
                                        // while the bonus event asks only whether to play.
                                        if (app.gatya_event_flg == 0)
                                        {
                                            if (app.kakin_gatya_mode == 0)
                                            {
                                                if (japan)
                                                {
                                                    if (app.gatya_renzoku_flg == 0)
                                                    {
                                                        code_preset_str = get_str_large_num(app, gatya_price_tbl[app.selOpt], 1) + "神聖石を消費して１回挑戦します。";
                                                    }
                                                    else
                                                    {
                                                        // A bulk draw is announced as 11 tries for the
                                                        // gatya_10_price_tbl price, matching the
                                                        // eleven-for-ten ticket label.
                                                        code_preset_str = get_str_large_num(app, gatya_10_price_tbl[1], 1) + "神聖石を消費して" + get_str_large_num(app, 11, 1) + "回挑戦します。";
                                                    }
                                                }
                                                else
                                                {
                                                    if (app.gatya_renzoku_flg == 0)
                                                    {
                                                        code_preset_str = "Use " + get_str_large_num(app, gatya_price_tbl[app.selOpt], 1) + " Holy Stones and play Safe Crackers once?";
                                                    }
                                                    else
                                                    {
                                                        code_preset_str = "Use " + get_str_large_num(app, gatya_10_price_tbl[1], 1) + " Holy Stones and play Safe Crackers 11 times?";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (japan)
                                                {
                                                    if (app.gatya_renzoku_flg == 0)
                                                    {
                                                        code_preset_str = get_str_large_num(app, gatya_price_tbl[3], 1) + "神聖石を消費して１回挑戦します。";
                                                    }
                                                    else
                                                    {
                                                        code_preset_str = get_str_large_num(app, gatya_10_price_tbl[2], 1) + "神聖石を消費して" + get_str_large_num(app, 11, 1) + "回挑戦します。";
                                                    }
                                                }
                                                else
                                                {
                                                    if (app.gatya_renzoku_flg == 0)
                                                    {
                                                        code_preset_str = "Use " + get_str_large_num(app, gatya_price_tbl[3], 1) + " Holy Stones and play Safe Crackers once?";
                                                    }
                                                    else
                                                    {
                                                        code_preset_str = "Use " + get_str_large_num(app, gatya_10_price_tbl[2], 1) + " Holy Stones and play Safe Crackers 11 times?";
                                                    }
                                                }
                                            }

                                            drawString_sub(app, code_preset_str, 480, 227, 9);
                                            __setColor(app, 16776960);
                                            if (japan)
                                            {
                                                drawString_sub(app, "（挑戦するを選択すると神聖石を消費します。）", 480, 259, 9);
                                            }
                                            else
                                            {
                                                drawString_sub(app, "(Selecting ”Play” uses Holy Stones.)", 480, 259, 9);
                                            }
                                        }
                                        else
                                        {
                                            __setColor(app, 16777215);
                                            if (japan)
                                            {
                                                drawString_sub(app, "挑戦しますか？", 480, 243, 9);
                                            }
                                            else
                                            {
                                                drawString_sub(app, "Play Safe Crackers?", 480, 243, 9);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The stone shop button is highlighted when selCurSubPos is 2.
                        if (app.selCurSubPos == 2)
                        {
                            drawButtonKakinPointShop(app, true);
                        }
                        else
                        {
                            drawButtonKakinPointShop(app, false);
                        }
                    }
                }
            }
            else if (app.selGrp == 2)
            {
                // Set to 0 when isActiveKoukoku returns true and to 1 otherwise, in both branches,
                // then passed to drawPointIn. Group 3 passes a fixed 2 instead.
                int koukokuFlg;
                if (japan)
                {
                    int activeFlg;
                    if (isActiveKoukoku(app))
                    {
                        activeFlg = 0;
                    }
                    else
                    {
                        activeFlg = 1;
                    }

                    koukokuFlg = activeFlg;
                }
                else
                {
                    int activeFlg;
                    if (isActiveKoukoku(app))
                    {
                        activeFlg = 0;
                    }
                    else
                    {
                        activeFlg = 1;
                    }

                    koukokuFlg = activeFlg;
                }

                drawPointIn(app, koukokuFlg);
            }
            else if (app.selGrp == 3)
            {
                drawPointIn(app, 2);
            }
            else if (app.selGrp == 4)
            {
                // Group 4 hands the whole body to web_view_ctrl_draw.
                web_view_ctrl_draw(app);
            }
            else if (app.selGrp == 5)
            {
                // The review window is taller when title_jump is 0, because that case adds two
                // lines saying the save screen comes first.
                if (app.title_jump == 0)
                {
                    window_draw(app, 6, 130, 948, 158, 1, 1, 100);
                }
                else
                {
                    window_draw(app, 6, 130, 948, 62, 1, 1, 100);
                }

                __setColor(app, 16777215);
                if (japan)
                {
                    drawStringCenter("このアプリのレビューを書いてみませんか？", 480, 138);
                    drawStringCenter("あなたのご意見・ご感想はゲームの発展に役立てられます！", 480, 162);
                }
                else
                {
                    drawStringCenter("Your ideas will help make our games even better!", 480, 138);
                    drawStringCenter(" ", 480, 162);
                }

                if (app.title_jump == 0)
                {
                    if (japan)
                    {
                        drawStringCenter("｢レビューを書く｣を選択すると､セーブ画面に", 480, 234);
                        drawStringCenter("移行し､セーブ完了後に通信を行います。", 480, 258);
                    }
                    else
                    {
                        drawStringCenter("Selecting ”Write a review” will take you to the save", 480, 234);
                        drawStringCenter("screen and after saving a transmission will occur.", 480, 258);
                    }
                }

                int pos;
                // Review and return buttons, stacked 90 pixels apart from y 320. The one at selAsk
                // is highlighted yellow with window bit 16384 and cursor type 3.
                for (pos = 0; pos < 2; pos++)
                {
                    __setColor(app, 16777215);
                    setShadowColor(app, 0);
                    int winFlg = KEY_DIR_2;
                    int curType = 0;
                    if (app.selAsk == pos)
                    {
                        __setColor(app, 16776960);
                        winFlg |= 16384;
                        curType = 3;
                    }

                    draw_win_cur_area(app, 480 - 342, 320 + pos * 90, 684, 80, winFlg, curType, 100, 14 + pos);
                    if (japan)
                    {
                        drawString_sub(app, revstr[pos], 480, 348 + pos * 90, 9);
                    }
                    else
                    {
                        drawString_sub(app, e_revstr[pos], 480, 348 + pos * 90, 9);
                    }
                }
            }
        }
    }
}
