/*
 * Draws one frame of the monster book screen for the entry in app.have_item_list[app.itemIdx], in
 * one of two modes picked by app.otomon_zukan_flg: an enemy record or a buddy record. The entry
 * value sets what can be shown. Values below -1 get no stat window text. In buddy mode -1 marks an
 * unreleased buddy. Real entries (0 or more) show numbers only once the save state marks them as
 * recorded; other entries get dashes or question marks. Drawing runs from the 3D view or pattern,
 * through the stat window and the bottom buttons or description, to the scrolling list, and ends
 * with the selection window or world map, so those cover everything drawn earlier. Every label and
 * name table switches on japan.
 */
using System;
using System.Collections.Generic;

public partial class gameSystem {
    // キー割り当ての移動状態 (ON 256 / OFF 512 と組み)。図鑑では右欄の中央 x にも使う
    public const int SYS_KEY_BUTTON_MOVE = 768;
    // 属性名 (monster_dat_tbl[0][13]) と仲間モンスター属性名
    private static string[] zukan_zoku_name_tbl = fill_tbl(6, "");	// 名前は失われた
    /// <summary>
    /// These three fields are the same array object as zukan_zoku_name_tbl, not copies. Japanese
    /// and English, enemy and buddy element names therefore all read the same six slots, and a
    /// write to any one shows in all four. Any element index passed in must be 0 to 5.
    /// </summary>
    private static string[] e_zukan_zoku_name_tbl = zukan_zoku_name_tbl;
    private static string[] zukan_zoku_name_tbl2 = zukan_zoku_name_tbl;
    private static string[] e_zukan_zoku_name_tbl2 = e_zukan_zoku_name_tbl;
    // 仲間モンスター 38 体の説明 2 行ずつ
    private static string[] otomon_memo = fill_tbl(38 * 2, "");
    /// <summary>
    /// e_otomon_memo is a separate array of the same size and uses the same layout: entry * 2 holds
    /// the first line and entry * 2 + 1 the second. A buddy entry must therefore be 0 to 37.
    /// </summary>
    private static string[] e_otomon_memo = fill_tbl(38 * 2, "");
    /// <summary>
    /// Reads its state from app and the static tables and draws. In its own lines it writes only
    /// app.genFlg2 and app.genCnt2, and it passes app.itemIdxSta by ref to item_list_draw, which
    /// may move the list's first visible row.
    /// </summary>
    private void menu_zukan_draw(gameSystem.GameLib app) {
        int i;
        int exp;
        int gold;
        int cursorMode;
        long hp;
        string str = string.Empty;
        // Only real entries (0 or more) get the upper view. A nonzero genCnt means data is still
        // loading, so the loading text is drawn in place of the model.
        if (app.have_item_list[app.itemIdx] > -1) {
            if (app.genCnt == 0) {
                // In buddy mode the model is drawn only when otomon_haken_chk returns 0. Otherwise
                // pattern 423 is drawn at 220,350.
                if (!app.otomon_zukan_flg || otomon_haken_chk(app, app.have_item_list[app.itemIdx]) == 0) {
                    if (app.otomon_zukan_flg) {
                        // The buddy camera takes row 0 of zukan_mon_cam_tbl. Entries at or above
                        // KEY_DIR_22 override x with -2.8.
                        _cam.x = zukan_mon_cam_tbl[0, 0];
                        if (app.have_item_list[app.itemIdx] >= KEY_DIR_22) {
                            _cam.x = -2.8f;
                        }
                        _cam.y = zukan_mon_cam_tbl[0, 1];
                    }
                    // Opens a full-screen 960 by 640 3D pass. The model request is skipped while
                    // object slot 9 is null, but the pass is still ended so start and end stay
                    // paired.
                    draw3d_start(0, 0, 960, 640);
                    draw3d_camera2(_cam, _rot, app._up, field_of_view);
                    if (GSYS.cobj_data_obj[9] != null) {
                        g3d_req(GSYS.cobj_data_obj[9]);
                    }
                    draw3d_end();
                    // Steps genFlg2 through 0 to 3 by wall-clock seconds rather than by frame
                    // count. After each step genCnt2 is set to one less than the current seconds
                    // digit, wrapping 0 to 9, so the next match comes nine seconds later. For
                    // example, a step at second 47 sets genCnt2 to 6, and the next step happens at
                    // second 56.
                    if (app.otomon_zukan_flg && app.have_item_list[app.itemIdx] >= KEY_DIR_22) {
                        DateTime now = DateTime.Now;
                        if (now.Second % 10 == app.genCnt2) {
                            app.genFlg2++;
                            if (app.genFlg2 > 3) {
                                app.genFlg2 = 0;
                            }
                            app.genCnt2 = (DateTime.Now.Second % 10) - 1;
                            if (app.genCnt2 < 0) {
                                app.genCnt2 += 10;
                            }
                        }
                        menu_bup_draw(app, 250, 154, 6, app.genFlg2, 0, 100);
                    }
                } else {
                    draw_ptn(app, 423, 220, 350);
                }
            } else {
                __setColor(app, 16777215);
                drawStringCenter("Now Loading...", 280, 320);
            }
        }
        // The top stat window is drawn whether or not the entry is valid. All text below is laid
        // over it.
        window_draw(app, 6, 8, 944, 142, KEY_DIR_2, 0, 100);
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        // The book number shows for entries of -1 or more in enemy mode only. zukan_no_get
        // receives the list position itemIdx, not the entry value.
        if (app.have_item_list[app.itemIdx] >= -1 && !app.otomon_zukan_flg) {
            if (japan) {
                drawString_sub(app, "Ｎｏ．", KEY_DIR_8, KEY_DIR_6, 8);
                draw_kazu_str_sub(app, zukan_no_get(app, app.itemIdx), 3, 118, KEY_DIR_6, 1, 8, KEY_DIR_2);
            } else {
                drawString_sub(app, "No.", KEY_DIR_8, KEY_DIR_6, 8);
                draw_kazu_str_sub(app, zukan_no_get(app, app.itemIdx), 3, 108, KEY_DIR_6, 1, 8, 14);
            }
        }
        // Enemy entries count as recorded when bit (entry << 1) is set in the scr_flg bit area
        // read from offset 1331. Buddy entries count as recorded when scr_hensu[3591 + entry] is
        // nonzero. Every other entry of -1 or more falls through to the placeholder branch further
        // down.
        if (app.have_item_list[app.itemIdx] > -1 && (!app.otomon_zukan_flg && byte_bit_get(app, app.scr_flg, 1331, 100, app.have_item_list[app.itemIdx] << 1) != 0 || app.otomon_zukan_flg && app.scr_hensu[3591 + app.have_item_list[app.itemIdx]] != 0)) {
            if (app.otomon_zukan_flg) {
                if (japan) {
                    drawString_sub(app, "ＬＶ", KEY_DIR_8, KEY_DIR_8, 8);
                    // The buddy blocks in scr_hensu are 38 apart: 3591 holds the recorded flag,
                    // 3629 the zero-based level and 3667 the next value. A stored 4 therefore
                    // shows as level 5.
                    draw_kazu_str_sub(app, app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 1, 1, 86, KEY_DIR_8, 0, 8, -1);
                    drawString_sub(app, "ＮＥＸＴ", 136, KEY_DIR_8, 8);
                    // The next value is shown only below level 99. At 99 a short run of dashes
                    // takes its place.
                    if (app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 1 < 99) {
                        draw_kazu_str_sub(app, app.scr_hensu[3667 + app.have_item_list[app.itemIdx]], 1, 272, KEY_DIR_8, 0, 8, -1);
                    } else {
                        minus_draw_str(app, 272, KEY_DIR_8, 2, 1, 8, KEY_DIR_2);
                    }
                    drawString_sub(app, "戦闘", 296, KEY_DIR_8, 8);
                    drawString_sub(app, "ＨＰ", 360, KEY_DIR_8, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 1), 1, 490, KEY_DIR_8, 0, 8, -1);
                    drawString_sub(app, "ＭＰ", 530, KEY_DIR_8, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 2), 1, 626, KEY_DIR_8, 0, 8, -1);
                    drawString_sub(app, "属性：" + zukan_zoku_name_tbl2[otomon_para_get(app, app.have_item_list[app.itemIdx], 0)], KEY_DIR_8, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "ＳＴＲ", 136, KEY_DIR_ANA_ALL, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 3), 1, 255, KEY_DIR_ANA_ALL, 0, 8, -1);
                    drawString_sub(app, "ＶＩＴ", 338, KEY_DIR_ANA_ALL, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 4), 1, 457, KEY_DIR_ANA_ALL, 0, 8, -1);
                    drawString_sub(app, "ＩＮＴ", 540, KEY_DIR_ANA_ALL, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 5), 1, 659, KEY_DIR_ANA_ALL, 0, 8, -1);
                    drawString_sub(app, "ＳＰＤ", 742, KEY_DIR_ANA_ALL, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 6), 1, 861, KEY_DIR_ANA_ALL, 0, 8, -1);
                    drawString_sub(app, "特技", KEY_DIR_9, 99, 8);
                    drawString_sub(app, "レア度：", 703, KEY_DIR_6, 8);
                } else {
                    drawString_sub(app, "Lv: ", KEY_DIR_8, KEY_DIR_8, 8);
                    draw_kazu_str_sub(app, app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 1, 1, 84, KEY_DIR_8, 0, 8, -1);
                    drawString_sub(app, "Next: ", 136, KEY_DIR_8, 8);
                    if (app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 1 < 99) {
                        draw_kazu_str_sub(app, app.scr_hensu[3667 + app.have_item_list[app.itemIdx]], 1, 272, KEY_DIR_8, 0, 8, -1);
                    } else {
                        minus_draw_str(app, 272, KEY_DIR_8, 2, 1, 8, KEY_DIR_2);
                    }
                    drawString_sub(app, "Battle", 296, KEY_DIR_8, 8);
                    drawString_sub(app, "HP: ", 370, KEY_DIR_8, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 1), 1, 500, KEY_DIR_8, 0, 8, -1);
                    drawString_sub(app, "MP: ", 540, KEY_DIR_8, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 2), 1, 636, KEY_DIR_8, 0, 8, -1);
                    drawString_sub(app, "ELM: " + e_zukan_zoku_name_tbl2[otomon_para_get(app, app.have_item_list[app.itemIdx], 0)], KEY_DIR_8, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "STR: ", 156, KEY_DIR_ANA_ALL, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 3), 1, 275, KEY_DIR_ANA_ALL, 0, 8, -1);
                    drawString_sub(app, "VIT: ", 358, KEY_DIR_ANA_ALL, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 4), 1, 477, KEY_DIR_ANA_ALL, 0, 8, -1);
                    drawString_sub(app, "INT: ", 560, KEY_DIR_ANA_ALL, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 5), 1, 679, KEY_DIR_ANA_ALL, 0, 8, -1);
                    drawString_sub(app, "SPD: ", 762, KEY_DIR_ANA_ALL, 8);
                    draw_kazu_str_sub(app, otomon_para_get(app, app.have_item_list[app.itemIdx], 6), 1, 881, KEY_DIR_ANA_ALL, 0, 8, -1);
                    drawString_sub(app, "Skill: ", KEY_DIR_9, 99, 8);
                    drawString_sub(app, "Rarity: ", 707, KEY_DIR_6, 8);
                }
                // Skill slots are otomon_para_get indexes 8 to 13. Drawing stops at the first -1,
                // so skills must be packed from slot 8 with no gaps. Each slot is placed at column
                // (i - 8) % 3, 283 px apart, and row (i - 8) / 3; for example, i = 12 lands in
                // column 1 (x 422) on row 1.
                i = 8;
                while (i < 14) {
                    if (otomon_para_get(app, app.have_item_list[app.itemIdx], i) != -1) {
                        // A skill's name shows once scr_hensu[739] + 1 reaches that slot's entry
                        // in otomon_skill_kaihou_lv_tbl. Until then question marks are drawn in
                        // its place.
                        if (app.scr_hensu[739] + 1 >= otomon_skill_kaihou_lv_tbl[i - 8]) {
                            if (japan) {
                                drawString_sub(app, skill_name_tbl[otomon_para_get(app, app.have_item_list[app.itemIdx], i)], 139 + ((i - 8) % 3 * 283), 83 + ((i - 8) / 3 * KEY_DIR_18), 8);
                            } else {
                                drawString_sub(app, e_skill_name_tbl[otomon_para_get(app, app.have_item_list[app.itemIdx], i)], 139 + ((i - 8) % 3 * 283), 83 + ((i - 8) / 3 * KEY_DIR_18), 8);
                            }
                        } else if (japan) {
                            drawString_sub(app, "？？？？？？？？", 139 + ((i - 8) % 3 * 283), 83 + ((i - 8) / 3 * KEY_DIR_18), 8);
                        } else {
                            drawString_sub(app, "???", 139 + ((i - 8) % 3 * 283), 83 + ((i - 8) / 3 * KEY_DIR_18), 8);
                        }
                        i++;
                    } else {
                        break;
                    }
                }
                // Icons are drawn in a second pass over the same packed slots. They appear even
                // for skills whose names are still hidden, and their offsets and size differ
                // between the two languages.
                i = 8;
                while (i < 14) {
                    if (otomon_para_get(app, app.have_item_list[app.itemIdx], i) != -1) {
                        if (japan) {
                            draw_ptn_sub(app, get_skill_icon(otomon_para_get(app, app.have_item_list[app.itemIdx], i)), 108 + ((i - 8) % 3 * 283), 80 + ((i - 8) / 3 * KEY_DIR_18), KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
                        } else {
                            draw_ptn_sub(app, get_skill_icon(otomon_para_get(app, app.have_item_list[app.itemIdx], i)), 106 + ((i - 8) % 3 * 283), 83 + ((i - 8) / 3 * KEY_DIR_18), KEY_DIR_20, KEY_DIR_20, 0);
                        }
                        i++;
                    } else {
                        break;
                    }
                }
                // Five rating slots are drawn from otomon_para_tbl[entry][7], counted in halves of
                // a slot. A slot whose remaining count is exactly 1 layers KEY_DIR_21 over the
                // empty pattern KEY_DIR_22. A value of 7, for example, gives three full slots, one
                // half slot and one empty slot.
                i = 0;
                while (i < 5) {
                    if (i * 2 < otomon_para_tbl[app.have_item_list[app.itemIdx]][7]) {
                        if (otomon_para_tbl[app.have_item_list[app.itemIdx]][7] - (i * 2) == 1) {
                            draw_ptn_sub(app, KEY_DIR_22, 798 + (i * KEY_DIR_13), KEY_DIR_7, 100, 100, 0);
                            draw_ptn_sub(app, KEY_DIR_21, 798 + (i * KEY_DIR_13), KEY_DIR_7, 100, 100, 0);
                        } else {
                            draw_ptn_sub(app, KEY_DIR_20, 798 + (i * KEY_DIR_13), KEY_DIR_7, 100, 100, 0);
                        }
                        i++;
                    } else {
                        draw_ptn_sub(app, KEY_DIR_22, 798 + (i * KEY_DIR_13), KEY_DIR_7, 100, 100, 0);
                        i++;
                    }
                }
            } else {
                // Row 0 of monster_dat_tbl holds the shown enemy's data. HP is kept as a long so
                // the x10 flag and the difficulty scaling cannot overflow int before the clamp.
                hp = app.monster_dat_tbl[0][6];
                if ((app.monster_dat_tbl[0][KEY_DIR_7] & 1) != 0) {
                    hp *= 10L;
                }
                // When tougijyou_monster_chk returns 0, HP is scaled by the game_lv_late entry for
                // difficulty scr_flg[140]. Because rate is 100, the expression reduces to hp *
                // late / 100; for example, 500 HP with a late of 150 gives 750.
                if (tougijyou_monster_chk(app.now_monster_group_tbl[0]) == 0) {
                    int rate = 100;
                    hp = (hp * ((rate * game_lv_late[app.scr_flg[140]]) / 100)) / 100L;
                }
                // The clamp keeps HP within eight digits for the number drawer.
                if (hp > 99999999L) {
                    hp = 99999999L;
                }
                if (japan) {
                    str = string.Format("属性：{0}", zukan_zoku_name_tbl[app.monster_dat_tbl[0][KEY_DIR_SC_DN]]);
                    drawString_sub(app, str, 153, KEY_DIR_6, 8);
                } else {
                    str = string.Format("ELM: {0}", e_zukan_zoku_name_tbl[app.monster_dat_tbl[0][KEY_DIR_SC_DN]]);
                    drawString_sub(app, str, 137, KEY_DIR_6, 8);
                }
                if (japan) {
                    drawString_sub(app, "ＨＰ", 269, KEY_DIR_6, 8);
                } else {
                    drawString_sub(app, "HP: ", 269, KEY_DIR_6, 8);
                }
                // Entry 5 shows the infinity sign in place of any HP value.
                if (app.have_item_list[app.itemIdx] == 5) {
                    drawString_sub(app, "∞", 429, KEY_DIR_6, 8);
                } else {
                    draw_kazu_str_sub(app, hp, 1, 429, KEY_DIR_6, 1, 8, KEY_DIR_2);
                }
                exp = 0;
                gold = 0;
                // Flag bit 2048 multiplies both EXP and gold by ten. The * 100 / 100 leaves a
                // value unchanged as long as the product fits in an int.
                if ((app.monster_dat_tbl[0][KEY_DIR_7] & 2048) != 0) {
                    exp = (app.monster_dat_tbl[0][14] * 100 / 100) * 10;
                    gold = gold + ((app.monster_dat_tbl[0][KEY_DIR_1] * 100 / 100) * 10);
                } else {
                    exp = app.monster_dat_tbl[0][14] * 100 / 100;
                    gold = gold + (app.monster_dat_tbl[0][KEY_DIR_1] * 100 / 100);
                }
                // The same difficulty index scr_flg[140] also raises rewards: at 2 they are
                // multiplied by 1.5 with integer rounding down (33 becomes 49), and at 3 they are
                // doubled.
                if (app.scr_flg[140] == 2) {
                    exp = (exp * 150) / 100;
                    gold = (gold * 150) / 100;
                } else if (app.scr_flg[140] == 3) {
                    exp = exp + exp;
                    gold = gold + gold;
                }
                if (japan) {
                    drawString_sub(app, "ＥＸＰ", 466, KEY_DIR_6, 8);
                } else {
                    drawString_sub(app, "EXP:", 466, KEY_DIR_6, 8);
                }
                // A zero EXP or gold shows dashes in place of the digit 0.
                if (exp != 0) {
                    draw_kazu_str_sub(app, exp, 1, 653, KEY_DIR_6, 1, 8, KEY_DIR_2);
                } else {
                    minus_draw_str(app, 646, KEY_DIR_6, 5, 1, 8, KEY_DIR_2);
                }
                if (japan) {
                    drawString_sub(app, "ＧＯＬＤ", 688, KEY_DIR_6, 8);
                } else {
                    drawString_sub(app, "Gold:", 688, KEY_DIR_6, 8);
                }
                if (gold != 0) {
                    draw_kazu_str_sub(app, gold, 1, 895, KEY_DIR_6, 1, 8, KEY_DIR_2);
                } else {
                    minus_draw_str(app, 884, KEY_DIR_6, 5, 1, 8, KEY_DIR_2);
                }
                if (japan) {
                    drawString_sub(app, "ドロップアイテム", KEY_DIR_10, KEY_DIR_MOVE, 8);
                    drawString_sub(app, "：", 295, KEY_DIR_MOVE, 8);
                } else {
                    drawString_sub(app, "Drop item: ", KEY_DIR_10, KEY_DIR_MOVE, 8);
                    drawString_sub(app, " ", 295, KEY_DIR_MOVE, 8);
                }
                // In each of the three drop slots (KEY_DIR_2, KEY_DIR_3, KEY_DIR_4), -1 means no
                // item. Any other value indexes both the icon lookup and the name tables.
                if (app.monster_dat_tbl[0][KEY_DIR_2] == -1) {
                    if (japan) {
                        drawString_sub(app, "なし", 343, KEY_DIR_MOVE, 8);
                    } else {
                        drawString_sub(app, "None", 343, KEY_DIR_MOVE, 8);
                    }
                } else {
                    draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_2]), 309, KEY_DIR_MENU, KEY_DIR_31, KEY_DIR_31, 0);
                    if (japan) {
                        drawString_sub(app, item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_2]], 343, KEY_DIR_MOVE, 8);
                    } else {
                        drawString_sub(app, e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_2]], 343, KEY_DIR_MOVE, 8);
                    }
                }
                if (japan) {
                    drawString_sub(app, "レアドロップアイテム", KEY_DIR_10, 81, 8);
                    drawString_sub(app, "：", 295, 81, 8);
                } else {
                    drawString_sub(app, "Rare drop item: ", KEY_DIR_10, 81, 8);
                    drawString_sub(app, " ", 295, 81, 8);
                }
                if (app.monster_dat_tbl[0][KEY_DIR_3] == -1) {
                    if (japan) {
                        drawString_sub(app, "なし", 343, 81, 8);
                    } else {
                        drawString_sub(app, "None", 343, 81, 8);
                    }
                } else {
                    draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_3]), 309, 78, KEY_DIR_31, KEY_DIR_31, 0);
                    if (japan) {
                        drawString_sub(app, item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_3]], 343, 81, 8);
                    } else {
                        drawString_sub(app, e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_3]], 343, 81, 8);
                    }
                }
                if (japan) {
                    drawString_sub(app, "激レアドロップアイテム", KEY_DIR_10, 113, 8);
                    drawString_sub(app, "：", 295, 113, 8);
                } else {
                    drawString_sub(app, "Ultra rare drop item: ", KEY_DIR_10, 113, 8);
                    drawString_sub(app, " ", 295, 113, 8);
                }
                if (app.monster_dat_tbl[0][KEY_DIR_4] == -1) {
                    if (japan) {
                        drawString_sub(app, "なし", 343, 113, 8);
                    } else {
                        drawString_sub(app, "None", 343, 113, 8);
                    }
                } else {
                    draw_ptn_sub(app, get_item_icon(app.monster_dat_tbl[0][KEY_DIR_4]), 309, 110, KEY_DIR_31, KEY_DIR_31, 0);
                    if (japan) {
                        drawString_sub(app, item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_4]], 343, 113, 8);
                    } else {
                        drawString_sub(app, e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_4]], 343, 113, 8);
                    }
                }
                if (japan) {
                    drawString_sub(app, "おおよその出現エリア", SYS_KEY_BUTTON_MOVE, KEY_DIR_ANA_ALL2, 9);
                } else {
                    drawString_sub(app, "General location: ", SYS_KEY_BUTTON_MOVE, KEY_DIR_ANA_ALL2, 9);
                }
                // Index 5 holds the location name index, and -1 shows as unknown. Its value also
                // greys out the location button further down.
                if (app.monster_dat_tbl[0][5] != -1) {
                    if (japan) {
                        drawString_sub(app, seisoku_point_name[app.monster_dat_tbl[0][5]], SYS_KEY_BUTTON_MOVE, 83, 9);
                        drawString_sub(app, seisoku_point_name[app.monster_dat_tbl[0][5]], SYS_KEY_BUTTON_MOVE, 83, 9);
                    } else {
                        int newlinePos;
                        string text = e_seisoku_point_name[app.monster_dat_tbl[0][5]];
                        // English location names may hold a line break. The text is then split and
                        // drawn on two lines, at y 83 and 105, since the call below is given one y
                        // per string.
                        if ((newlinePos = text.IndexOf("\n")) >= 0) {
                            drawString_sub(app, text.Substring(0, newlinePos), SYS_KEY_BUTTON_MOVE, 83, 9);
                            newlinePos += 2;
                            int textLength = text.Length;
                            drawString_sub(app, text.Substring(newlinePos, textLength - newlinePos), SYS_KEY_BUTTON_MOVE, 105, 9);
                        } else {
                            drawString_sub(app, e_seisoku_point_name[app.monster_dat_tbl[0][5]], SYS_KEY_BUTTON_MOVE, 83, 9);
                        }
                    }
                } else if (japan) {
                    drawString_sub(app, "不明", SYS_KEY_BUTTON_MOVE, 83, 9);
                } else {
                    drawString_sub(app, "Unknown", SYS_KEY_BUTTON_MOVE, 83, 9);
                }
            }
        } else if (app.have_item_list[app.itemIdx] >= -1) {
            // This branch is for entries the save state has not recorded, and for -1. It draws the
            // full layout with question marks or dashes so the window keeps its shape.
            if (app.otomon_zukan_flg) {
                if (japan) {
                    drawString_sub(app, "ＬＶ１", KEY_DIR_8, KEY_DIR_8, 8);
                    drawString_sub(app, "ＮＥＸＴ", 136, KEY_DIR_8, 8);
                    drawString_sub(app, "？？戦闘", 248, KEY_DIR_8, 8);
                    drawString_sub(app, "ＨＰ\u3000？？？", 360, KEY_DIR_8, 8);
                    drawString_sub(app, "ＭＰ\u3000？？？", 530, KEY_DIR_8, 8);
                    drawString_sub(app, "ＳＴＲ\u3000？？？", 94, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "ＶＩＴ\u3000？？？", 296, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "ＩＮＴ\u3000？？？", 498, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "ＳＰＤ\u3000？？？", 700, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "特技", KEY_DIR_9, 99, 8);
                } else {
                    drawString_sub(app, "Lv. 1", KEY_DIR_8, KEY_DIR_8, 8);
                    drawString_sub(app, "Next: ", 136, KEY_DIR_8, 8);
                    drawString_sub(app, "??? Battle", 248, KEY_DIR_8, 8);
                    drawString_sub(app, "HP: ???", 360, KEY_DIR_8, 8);
                    drawString_sub(app, "MP: ???", 530, KEY_DIR_8, 8);
                    drawString_sub(app, "STR: ???", 94, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "VIT: ???", 296, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "INT: ???", 498, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "SPD: ???", 700, KEY_DIR_ANA_ALL, 8);
                    drawString_sub(app, "Skills: ", KEY_DIR_9, 99, 8);
                }
                // Unlike the recorded branch, this branch always draws all six skill slots as
                // hidden, because the buddy's real skill count is not revealed.
                i = 8;
                while (i < 14) {
                    if (japan) {
                        drawString_sub(app, "？？？？？？？？", 139 + ((i - 8) % 3 * 283), 83 + ((i - 8) / 3 * KEY_DIR_18), 8);
                    } else {
                        drawString_sub(app, "???", 139 + ((i - 8) % 3 * 283), 83 + ((i - 8) / 3 * KEY_DIR_18), 8);
                    }
                    i++;
                }
                if (japan) {
                    drawString_sub(app, "レア度：？？", 703, KEY_DIR_6, 8);
                } else {
                    drawString_sub(app, "Rarity: ???", 703, KEY_DIR_6, 8);
                }
            } else {
                if (japan) {
                    drawString_sub(app, "属性：－", 153, KEY_DIR_6, 8);
                    drawString_sub(app, "ＨＰ", 294, KEY_DIR_6, 8);
                    minus_draw_str(app, 439, KEY_DIR_6, 5, 1, 8, KEY_DIR_2);
                    drawString_sub(app, "ＥＸＰ", 484, KEY_DIR_6, 8);
                    minus_draw_str(app, 646, KEY_DIR_6, 5, 1, 8, KEY_DIR_2);
                    drawString_sub(app, "ＧＯＬＤ", 688, KEY_DIR_6, 8);
                    minus_draw_str(app, 884, KEY_DIR_6, 5, 1, 8, KEY_DIR_2);
                } else {
                    drawString_sub(app, "ELM: －", 137, KEY_DIR_6, 8);
                    drawString_sub(app, "HP: ", 294, KEY_DIR_6, 8);
                    minus_draw_str(app, 439, KEY_DIR_6, 5, 1, 8, KEY_DIR_2);
                    drawString_sub(app, "EXP: ", 484, KEY_DIR_6, 8);
                    minus_draw_str(app, 646, KEY_DIR_6, 5, 1, 8, KEY_DIR_2);
                    drawString_sub(app, "Gold: ", 688, KEY_DIR_6, 8);
                    minus_draw_str(app, 884, KEY_DIR_6, 5, 1, 8, KEY_DIR_2);
                }
                if (japan) {
                    drawString_sub(app, "ドロップアイテム", KEY_DIR_10, KEY_DIR_MOVE, 8);
                    drawString_sub(app, "：", 295, KEY_DIR_MOVE, 8);
                    drawString_sub(app, "－－－－－－－－", 343, KEY_DIR_MOVE, 8);
                    drawString_sub(app, "レアドロップアイテム", KEY_DIR_10, 81, 8);
                    drawString_sub(app, "：", 295, 81, 8);
                    drawString_sub(app, "－－－－－－－－", 343, 81, 8);
                    drawString_sub(app, "激レアドロップアイテム", KEY_DIR_10, 113, 8);
                    drawString_sub(app, "：", 295, 113, 8);
                    drawString_sub(app, "－－－－－－－－", 343, 113, 8);
                    drawString_sub(app, "おおよその出現エリア", SYS_KEY_BUTTON_MOVE, KEY_DIR_ANA_ALL2, 9);
                    drawString_sub(app, "－－－－－－－－", SYS_KEY_BUTTON_MOVE, 83, 9);
                } else {
                    drawString_sub(app, "Drop item: ", KEY_DIR_10, KEY_DIR_MOVE, 8);
                    drawString_sub(app, " ", 295, KEY_DIR_MOVE, 8);
                    drawString_sub(app, "---", 343, KEY_DIR_MOVE, 8);
                    drawString_sub(app, "Rare drop item: ", KEY_DIR_10, 81, 8);
                    drawString_sub(app, " ", 295, 81, 8);
                    drawString_sub(app, "---", 343, 81, 8);
                    drawString_sub(app, "Ultra-rare drop item: ", KEY_DIR_10, 113, 8);
                    drawString_sub(app, " ", 295, 113, 8);
                    drawString_sub(app, "---", 343, 113, 8);
                    drawString_sub(app, "General location: ", SYS_KEY_BUTTON_MOVE, KEY_DIR_ANA_ALL2, 9);
                    drawString_sub(app, "---", SYS_KEY_BUTTON_MOVE, 83, 9);
                }
            }
        }
        // The buddy description window is drawn only for entries of -1 or more. The skill list
        // button is pulsed by icade_col_par_get while selGrp is set, and drawn at half that alpha
        // for an unreleased (-1) entry.
        if (app.otomon_zukan_flg) {
            if (app.have_item_list[app.itemIdx] >= -1) {
                int alpha = 100;
                window_draw(app, 11, 528, 500, 84, KEY_DIR_2, 0, 100);
                if (app.selGrp != 0) {
                    alpha = icade_col_par_get();
                    __setColor(app, 16776960);
                }
                if (app.have_item_list[app.itemIdx] == -1) {
                    alpha /= 2;
                    __setColor(app, 9737364);
                }
                draw_ptn_sub2(app, KEY_DIR_25, 11, 473, 75, 75, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                if (japan) {
                    drawString_sub(app, "特技リスト", 161, 488, 9);
                } else {
                    drawString_sub(app, "Skill List: ", 161, 488, 9);
                }
                // The colour is reset before the description text, so the button highlight above
                // does not spill into it.
                __setColor(app, 16777215);
                if (app.have_item_list[app.itemIdx] != -1) {
                    if (japan) {
                        // get_pname_chg is applied only to the first description line, at index
                        // entry * 2. The second line at entry * 2 + 1 is drawn as stored.
                        drawString_sub(app, get_pname_chg(app, otomon_memo[app.have_item_list[app.itemIdx] * 2]), KEY_DIR_19, 542, 8);
                        drawString_sub(app, otomon_memo[(app.have_item_list[app.itemIdx] * 2) + 1], KEY_DIR_19, 574, 8);
                    } else {
                        drawString_sub(app, get_pname_chg(app, e_otomon_memo[app.have_item_list[app.itemIdx] * 2]), KEY_DIR_19, 542, 8);
                        drawString_sub(app, e_otomon_memo[(app.have_item_list[app.itemIdx] * 2) + 1], KEY_DIR_19, 574, 8);
                    }
                    // The key request for the skill list button is made only while no selection
                    // window is open (selUse == 0).
                    if (app.selUse == 0) {
                        sys_key_req(KEY_DIR_6, 11, 473, 300, KEY_DIR_ALL, 1, 2);
                    }
                } else if (japan) {
                    drawString_sub(app, "まだ解放されていないともモンです。", KEY_DIR_19, 542, 8);
                } else {
                    drawString_sub(app, "Unreleased buddy.", KEY_DIR_19, 542, 8);
                }
            }
        } else {
            // Three buttons sit 170 px apart, each 164 px wide. Each label is drawn at the
            // button's left edge + 82, which is half the button's width.
            string[] jpLabels = {"ＮＥＷ検索", "頭出し検索", "出現場所"};
            string[] enLabels = {"New search", "A-Z", "Location: "};
            i = 0;
            while (i < 3) {
                int cursorFlags = 1;
                int cursorState = 0;
                int buttonAlpha = 100;
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                // Only the button at selAsk is highlighted, and only while selGrp is set and
                // sys_save[KEY_DIR_17] is nonzero. Cursor flag 16384 is added unless the world map
                // jump is active.
                if (app.selGrp != 0 && i == app.selAsk && app.sys_save[KEY_DIR_17] != 0) {
                    if (app.zukan_jump_flg == 0) {
                        cursorFlags |= 16384;
                    }
                    __setColor(app, 16776960);
                }
                // Button 2 (location) is greyed and drawn at alpha KEY_DIR_ANA_ALL when the entry
                // is negative or index 5 holds -1, because there is no area for it to show.
                if (i == 2 && (app.have_item_list[app.itemIdx] < 0 || app.monster_dat_tbl[0][5] == -1)) {
                    __setColor(app, 9737364);
                    buttonAlpha = KEY_DIR_ANA_ALL;
                }
                // With the map jump active, 0 is passed in place of the button's KEY_DIR_6 + i
                // value, so the three buttons are drawn without their key values.
                draw_win_cur_area(app, 14 + (i * 170), 542, 164, 66, cursorFlags, cursorState, buttonAlpha, app.zukan_jump_flg != 0 ? 0 : KEY_DIR_6 + i);
                if (japan) {
                    drawString_sub(app, jpLabels[i], 14 + (i * 170) + 82, 561, 9);
                } else {
                    drawString_sub(app, enLabels[i], 14 + (i * 170) + 82, 561, 9);
                }
                i++;
            }
        }
        // The scroll bar range is (have_item_list_max - 5) rows of 74 px, clamped to 0 for short
        // lists. For example, 12 entries give 7 * 74 = 518, and the thumb position is itemIdxSta *
        // 74.
        i = app.have_item_list_max - 5;
        if (i < 0) {
            i = 0;
        }
        draw_item_bar_analog(app, 892, 198, 324, i * 74, 74, app.itemIdxSta * 74);
        if (app.selUse == 0) {
            // The drag area is registered only while no selection window is open, so dragging
            // cannot scroll the list behind a selection window.
            drag_area_set(0, 534, 122, 320, 544, 0, KEY_DIR_ANA_ALL, 6, 1, 320, 66, 0, 74);
        }
        // The list cursor mode is -1 normally and -2 while selGrp is set. The two modes differ
        // only in the list kind passed last but one: 9 for enemies and 10 for buddies.
        cursorMode = -1;
        if (app.selGrp != 0) {
            cursorMode = -2;
        }
        if (!app.otomon_zukan_flg) {
            item_list_draw(app, 534, 172, 320, 66, 0, 74, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, cursorMode, 9, -1);
        } else {
            item_list_draw(app, 534, 172, 320, 66, 0, 74, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 6, app.have_item_list_max, 1, app.itemIdx, cursorMode, 10, -1);
            // The buddy selection window appears only while selUse is set. Its question and answer
            // texts come from row KEY_DIR_ALL, or from row 58 when otomon_haken_flg is true.
            if (app.selUse != 0) {
                if (japan) {
                    if (!app.otomon_haken_flg) {
                        sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_ALL], menu_sel_ans_str_tbl[KEY_DIR_ALL], 2, app.selOdr, KEY_DIR_7, 0);
                    } else {
                        sel_window_draw(app, 8, 205, menu_sel_str_tbl[58], menu_sel_ans_str_tbl[58], 2, app.selOdr, KEY_DIR_7, 0);
                    }
                } else if (!app.otomon_haken_flg) {
                    sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_ALL], e_menu_sel_ans_str_tbl[KEY_DIR_ALL], 2, app.selOdr, KEY_DIR_7, 0);
                } else {
                    sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[58], e_menu_sel_ans_str_tbl[58], 2, app.selOdr, KEY_DIR_7, 0);
                }
            }
        }
        // The world map is drawn last, so that while zukan_jump_flg is set it covers the whole
        // book screen.
        if (app.zukan_jump_flg != 0) {
            world_map_show(app);
        }
    }
}
