public partial class gameSystem {
    /// <summary>
    /// Per-map sprite rows read by map_chr_img_set and map_chr_img_set2.
    /// </summary>
    // by map (none known: -1 ends the row at once)
    private short[][] map_mon_png_tbl = fill_rows(KEY_DIR_27, new short[] { -1 });

    // by enemy group 0..127 (map_emy_data is sbyte): the battle parties of the group
    private short[][] map_monster_group_tbl = monster_group_tbl_make();
    /// <summary>
    /// Builds 128 rows, one for each value an sbyte group id can take from 0 upward. Each row holds
    /// one party equal to its own index, so srnd % Length is always 0 and group n yields party n.
    /// </summary>
    private static short[][] monster_group_tbl_make() {
        // One party a group, the group's own number.
        short[][] tbl = new short[128][];
        for (int i = 0; i < tbl.Length; i++) {
            tbl[i] = new short[] { (short)i };
        }
        return tbl;
    }

    /// <summary>
    /// Rows of lowest tile, highest tile and rate bonus, searched in order by encounter_chk.
    /// </summary>
    // no tile range known: the base rate applies
    private short[,] world_ptn_enc_tbl = new short[0, 3];




    /// <summary>
    /// Banner texts by map name index, used when japan is true; e_map_str is used otherwise.
    /// </summary>
    // by map name index 0..36 (scr_hensu[260]), 41: an empty save slot (save_item_make) (no names known)
    private static string[] map_str = fill_tbl(42, "？？？");

    /// <summary>
    /// It has the same 42 slots as map_str, so any index that is valid for one banner table is
    /// valid for the other.
    /// </summary>
    private static string[] e_map_str = fill_tbl(42, "???");

    /// <summary>
    /// Runs the random-encounter step for one call. It returns at once while scr_hensu[3] is
    /// non-zero. Otherwise it works out a per-step rate, walks a countdown in scr_hensu[1092] and a
    /// party-pick trigger in scr_hensu[1106] for each step taken, and picks a battle party into
    /// scr_hensu[317]. It ends by advancing the step counters 1097, 1094 and 1096.
    /// </summary>
    private void encounter_chk(GameLib app) {
        int work;
        int work2;
        int ptn_typ;
        int enc_off = 0;
        int ptn;
        int nx;
        int ny;
        int move_num;
        int move_x;
        int move_y;
        int flg2 = 0;
        int emy_num = 0;
        // flg is 1 only when scr_flg[KEY_DIR_23] is 1. That is the same value that makes party
        // selection below use sea_monster_group_get instead of monster_group_get.
        int flg = app.scr_flg[gameSystem.KEY_DIR_23] != 1 ? 0 : 1;
        int ply_move_mode = 0;
        int move_for_num = 1;
        // Base rate that every step subtracts from the encounter countdowns; later code only
        // scales it or adds a tile bonus.
        int enc_ritu = 8;
        if (app.scr_hensu[3] != 0) {
            return;
        }

        // The tile bonus applies only while scr_hensu[299] is 2 or less. The tile comes from the
        // low 16 bits of map_data_put at 60-pixel cells, and the first row whose range holds it
        // adds its bonus. With the empty table no row matches and the rate stays 8.
        if (app.scr_hensu[299] <= 2) {
            nx = app.gchr_x[app.plyIdx] / 60;
            ny = app.gchr_y[app.plyIdx] / 60;
            ptn = (int)(app.map_data_put[nx][ny] & 65535);
            work = 0;
            while (work < world_ptn_enc_tbl.GetLength(0)) {
                if (ptn >= (int)world_ptn_enc_tbl[work, 0] && ptn <= (int)world_ptn_enc_tbl[work, 1]) {
                    enc_ritu += (int)world_ptn_enc_tbl[work, 2];
                    break;
                }
                work++;
            }
        }
        // Setting 1 halves the rate (8 becomes 4), with a floor of 1 so the countdowns never stall
        // (1 / 2 = 0 becomes 1). Setting 3 doubles it (8 becomes 16). Any other value leaves the
        // rate unchanged.
        if (app.sys_save[gameSystem.KEY_SENSOR_INIT] == 1) {
            enc_ritu /= 2;
            if (enc_ritu == 0) {
                enc_ritu = 1;
            }
        } else if (app.sys_save[gameSystem.KEY_SENSOR_INIT] == 3) {
            enc_ritu *= 2;
        }
        // enc_off skips the whole encounter block. The counter updates at the end still run, with
        // move_for_num left at 1.
        if (app.scr_flg[93] == 1 || all_chr_soubi_chk(app, 247, 0) != 0) {
            enc_off = 1;
        }
        if (enc_off == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0 && app.scr_flg[gameSystem.KEY_DIR_23] != 2 && app.scr_flg[gameSystem.KEY_DIR_23] != 5) {
            // Set only when both x and y changed since the last position. A move along a single
            // axis leaves move_num at 1 step.
            if (app.ply_old_x != app.gchr_x[app.plyIdx] && app.ply_old_y != app.gchr_y[app.plyIdx]) {
                ply_move_mode = 1;
            }
            app.enco_chk_flg = 1;
            // A non-negative index means a character was found near the player. emy_num 1 then
            // skips both the step counter and the countdown, and move_for_num stays 1.
            work = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            if (work >= 0) {
                emy_num = 1;
            }
            if (emy_num == 0) {
                work = app.gchr_x[app.plyIdx] / app.map_cel_size;
                work2 = app.gchr_y[app.plyIdx] / app.map_cel_size;
                // No monster group at this cell, outside the flg case, counts steps in
                // scr_flg[KEY_DIR_14] instead of rolling an encounter.
                if (monster_group_get(app, work, work2) < 0 && flg == 0) {
                    emy_num = 2;
                    move_num = 1;
                    if (ply_move_mode != 0) {
                        // This divides the pixel delta by the per-step distance and uses the
                        // absolute value, with 0 raised to 1. For example, if 60 /
                        // (int)cel_move_cnt were 15, a delta of -30 would give -2, which becomes
                        // 2.
                        move_x = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / (int)cel_move_cnt);
                        if (move_x < 0) {
                            move_x *= -1;
                        } else if (move_x == 0) {
                            move_x = 1;
                        }
                        move_y = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / (int)cel_move_cnt);
                        if (move_y < 0) {
                            move_y *= -1;
                        } else if (move_y == 0) {
                            move_y = 1;
                        }
                        move_num = move_x + move_y;
                    }
                    // The counter grows by the whole move_num once it is below 16, so it can pass
                    // 16. For example, 15 plus 3 steps gives 18. move_for_num ends equal to
                    // move_num in both branches.
                    if (app.scr_flg[gameSystem.KEY_DIR_14] < 16) {
                        move_for_num = 0;
                        work = 0;
                        while (work < move_num) {
                            app.scr_flg[gameSystem.KEY_DIR_14]++;
                            move_for_num++;
                            work++;
                        }
                    } else {
                        move_for_num = move_num;
                    }
                }
                // Reached when the cell has a group, or when flg is 1. Leaving group-free ground
                // resets the step counter to 0.
                if (emy_num == 0) {
                    app.scr_flg[gameSystem.KEY_DIR_14] = 0;
                    // With effect 76 present, all three counters are zeroed. If debBtlFlg is 0,
                    // the loop below then sets n_flg and reaches encounter_init on its first step,
                    // since 0 minus the rate is at most 0.
                    if (soubi_kouka_chk(app, -1, 76) != 0) {
                        app.scr_hensu[310] = 0;
                        app.scr_hensu[1106] = 0;
                        app.scr_hensu[1092] = 0;
                    }
                    // scr_hensu[310] is a grace count. It drops once per call, or twice on a
                    // two-axis move, never below 0, and while it is positive no countdown runs.
                    if (app.scr_hensu[310] > 0) {
                        app.scr_hensu[310]--;
                        if (ply_move_mode != 0 && app.scr_hensu[310] > 0) {
                            app.scr_hensu[310]--;
                        }
                    } else if (app.debBtlFlg == 0) {
                        int n_flg = 0;
                        move_num = 1;
                        if (ply_move_mode != 0) {
                            move_x = (app.gchr_x[app.plyIdx] - app.ply_old_x) / (60 / (int)cel_move_cnt);
                            if (move_x < 0) {
                                move_x *= -1;
                            } else if (move_x == 0) {
                                move_x = 1;
                            }
                            move_y = (app.gchr_y[app.plyIdx] - app.ply_old_y) / (60 / (int)cel_move_cnt);
                            if (move_y < 0) {
                                move_y *= -1;
                            } else if (move_y == 0) {
                                move_y = 1;
                            }
                            move_num = move_x + move_y;
                        }
                        // Per step, scr_hensu[1106] is checked for 0 before it is reduced, so
                        // reaching 0 fires n_flg only on a later step. For example, with 1106 at
                        // 10 and a rate of 8, it goes 2, then 0 (clamped), then fires and becomes
                        // -1. At -1 it stays put, because only values of 0 or more are touched.
                        move_for_num = 0;
                        work = 0;
                        while (work < move_num) {
                            work++;
                            move_for_num++;
                            if (app.scr_hensu[1106] == 0) {
                                n_flg = 1;
                            }
                            if (app.scr_hensu[1106] >= 0) {
                                if (app.scr_hensu[1106] == 0) {
                                    app.scr_hensu[1106] = -1;
                                } else {
                                    app.scr_hensu[1106] -= (short)enc_ritu;
                                    if (app.scr_hensu[1106] < 0) {
                                        app.scr_hensu[1106] = 0;
                                    }
                                }
                            }
                            // For example, with 1092 at 20, a rate of 8 and 3 steps, it goes 12,
                            // 4, then -4 and calls encounter_init. The break stops the loop, so
                            // move_for_num counts only the steps up to that one.
                            app.scr_hensu[1092] -= (short)enc_ritu;
                            if (app.scr_hensu[1092] <= 0) {
                                encounter_init(app);
                                break;
                            }
                        }
                        // Party choice depends on n_flg alone, not on whether the 1092 countdown
                        // reached encounter_init on this call.
                        if (n_flg != 0) {
                            work = app.gchr_x[app.plyIdx] / app.map_cel_size;
                            work2 = app.gchr_y[app.plyIdx] / app.map_cel_size;
                            // -1 means no battle. It stays -1 when the cell has no group and the
                            // sea case does not apply.
                            app.scr_hensu[317] = -1;
                            if (app.scr_flg[gameSystem.KEY_DIR_23] == 1) {
                                app.scr_hensu[1107] = 0;
                                ptn = sea_monster_group_get(app, work, work2);
                                // Picks a random party from the group's row. With the one-entry
                                // rows from monster_group_tbl_make this is always the group's own
                                // number.
                                ptn_typ = srnd(app) % map_monster_group_tbl[ptn].Length;
                                app.scr_hensu[317] = map_monster_group_tbl[ptn][ptn_typ];
                            } else if (monster_group_get(app, work, work2) >= 0) {
                                app.scr_hensu[1107] = 0;
                                ptn = monster_group_get(app, work, work2);
                                ptn_typ = srnd(app) % map_monster_group_tbl[ptn].Length;
                                app.scr_hensu[317] = map_monster_group_tbl[ptn][ptn_typ];
                            }
                            // The chosen party is dropped if scr_hensu[1094] is non-zero and
                            // monster_lv_chk rejects the cell's group, or if equipment 247 is
                            // worn.
                            if ((app.scr_hensu[1094] != 0 && monster_lv_chk(app, app.map_emy_data[work][work2]) == 0) || all_chr_soubi_chk(app, 247, 0) != 0) {
                                app.scr_hensu[317] = -1;
                            }
                            // Starting a battle sets flg2, which stops the 1094 and 1096
                            // countdowns for this call.
                            if (app.scr_hensu[317] >= 0) {
                                efe_set(app, gameSystem.KEY_DIR_8, gameSystem.KEY_DIR_SC_UP, 0, 0, 0);
                                app.map_effect_mode = 1;
                                snd_req_sub(app, gameSystem.KEY_DIR_16, 1);
                                flg2 = 1;
                                ply_next_pos_init(app);
                            }
                        }
                    }
                }
            }
        }
        // This runs whenever no message is waiting and no character is moving, even if the
        // encounter block was skipped. In that case 1 step is counted.
        if (app.scr_msg_wait == 0 && app.chr_mov_flg == 0) {
            Update_Counter(app, 1097, move_for_num);
            // When the 1094 count runs out, set_eat_data is called with arguments chosen by
            // encount_off_mode. Both values are then cleared and encounter_init runs.
            if (app.scr_hensu[1094] > 0 && flg2 == 0) {
                app.scr_hensu[1094] -= (short)move_for_num;
                if (app.scr_hensu[1094] <= 0) {
                    if (app.encount_off_mode == 0) {
                        set_eat_data(app, 0, gameSystem.KEY_DIR_14);
                    } else {
                        set_eat_data(app, 1, 999);
                    }
                    app.scr_hensu[1094] = 0;
                    app.encount_off_mode = 0;
                    encounter_init(app);
                }
            }
            // Same countdown on scr_hensu[1096], but its expiry does not call encounter_init.
            if (app.scr_hensu[1096] > 0 && flg2 == 0) {
                app.scr_hensu[1096] -= (short)move_for_num;
                if (app.scr_hensu[1096] <= 0) {
                    set_eat_data(app, 0, gameSystem.KEY_DIR_MOVE);
                    app.scr_hensu[1096] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Starts the map-name banner when the index changes and no cancel is pending. Indices 2 and
    /// below are recorded without a banner. The other branch stops any banner and clears the
    /// cancel, so a cancel suppresses exactly one change, and the new index is still stored so the
    /// same index does not show it later.
    /// </summary>
    private void map_name_chk(GameLib app, int idx) {
        if (app.map_name_idx != idx && app.map_name_cancel == 0) {
            app.map_name_idx = idx;
            if (idx <= 2) {
                app.map_name_pha = 0;
                return;
            }
            // Phase 1 starts with the text at scale 0 (map_disp_col_time 0), fully transparent,
            // and with map_name_cnt at KEY_DIR_SHARP frames.
            app.map_name_pos_x = 480;
            app.map_name_pos_x2 = 0;
            app.map_disp_col = 0;
            app.map_disp_col_time = 0;
            app.map_name_x = 79;
            app.map_name_y = 226;
            app.map_name_pha = 1;
            app.map_name_cnt = gameSystem.KEY_DIR_SHARP;
            app.map_name_alpha = 0;
            return;
        } else {
            app.map_name_pha = 0;
            app.map_name_idx = idx;
            app.map_name_cancel = 0;
            return;
        }
    }

    /// <summary>
    /// Advances the banner one frame. Phase 1 slides in and brightens, phase 2 holds, phase 3
    /// slides out and fades, and phase 0 is idle. Nothing happens while eveChrCnt is 0 or less, and
    /// each positive scr_flg[71] delays it by one frame.
    /// </summary>
    private void map_name_ctrl(GameLib app) {
        if (app.map_name_pha == 0 || app.eveChrCnt <= 0) {
            return;
        }
        if (app.scr_flg[71] > 0) {
            app.scr_flg[71]--;
            return;
        }
        if (app.map_name_pha == 1) {
            // Phase 1 ends once the count drops below KEY_DIR_20. At that point the line width
            // snaps to its end value and the text becomes full white at full scale and alpha.
            if (app.map_name_cnt < gameSystem.KEY_DIR_20) {
                app.map_name_x = app.map_name_pos_x;
                app.map_name_pha = 2;
                app.map_disp_col = 16777215;
                app.map_disp_col_time = 14;
                app.map_name_alpha = 100;
            } else {
                app.map_name_x += gameSystem.KEY_DIR_16;
                if (app.map_name_x > app.map_name_pos_x) {
                    app.map_name_x = app.map_name_pos_x;
                }
                app.map_name_cnt--;
                // The same grey level, 18 times map_disp_col_time, goes into all three colour
                // bytes. For example, time 5 gives 90, which is 0x5A5A5A. Alpha rises by 10 each
                // frame and is capped at 100.
                int cols = 18 * app.map_disp_col_time;
                int rows = cols;
                int depth = cols;
                app.map_disp_col = (depth << 8 | rows) << 8 | cols;
                app.map_disp_col_time++;
                app.map_name_alpha += 10;
                if (app.map_name_alpha > 100) {
                    app.map_name_alpha = 100;
                }
            }
        } else if (app.map_name_pha == 2) {
            // Phase 2 only counts down; it hands over to phase 3 once the count is below 14.
            if (app.map_name_cnt < 14) {
                app.map_name_pha = 3;
            } else {
                app.map_name_cnt--;
            }
        } else if (app.map_name_pha == 3) {
            // Phase 3 runs until the count goes negative. Each frame it narrows the lines by
            // KEY_DIR_16, darkens the grey and shrinks the text spread. Alpha falls by 10 only
            // while the count is below 10, so 10 frames are needed to reach 0.
            if (app.map_name_cnt < 0) {
                app.map_name_pha = 0;
                app.map_disp_col = 0;
            } else {
                app.map_name_x -= gameSystem.KEY_DIR_16;
                app.map_name_cnt--;
                int cols = 18 * app.map_disp_col_time;
                int rows = cols;
                int depth = cols;
                app.map_disp_col = (depth << 8 | rows) << 8 | cols;
                app.map_disp_col_time--;
                if (app.map_name_cnt < 10) {
                    app.map_name_alpha -= 10;
                    if (app.map_name_alpha < 0) {
                        app.map_name_alpha = 0;
                    }
                }
            }
        }
        // Redraws every frame that a banner is active, and flags the map for rewrite so the banner
        // is composited.
        if (app.map_name_pha != 0) {
            map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);
            app.map_rewrite_flg = 1;
        }
    }

    private void map_name_draw(GameLib app, int idx, int x, int x2, int y) {
        __setColor(app, 16777215);
        fillRectRGB(480 - (x >> 1), y, x >> 1, 2, 16777215 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480, y, x >> 1, 2, 16777215 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480 - (x >> 1), y + 32 + 4, x >> 1, 2, 16777215 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480, y + 32 + 4, x >> 1, 2, 16777215 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);

        __setColor(app, 0);
        fillRectRGB(480 - (x >> 1), y + 2, x >> 1, 2, 0 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480, y + 2, x >> 1, 2, 0 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480 - (x >> 1), y + 32 + 2 + 4, x >> 1, 2, 0 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);
        fillRectRGB(480, y + 32 + 2 + 4, x >> 1, 2, 0 | (255 * app.map_name_alpha / 100 & 255) << 24, 0, 1);

        // Letters are placed 24 pixels apart, centred on 480 and scaled by idx2 / 14, and are
        // drawn in pairs from both ends with an odd middle letter at 480. For example, 4 letters
        // at scale 14 sit at 444, 468, 492 and 516, and at scale 7 at 462, 474, 486 and 498.
        if (app.map_name_cnt >= 1) {
            __setColor(app, app.map_disp_col);
            setHutiColor(app, 0);
            int idx2 = app.map_disp_col_time;
            if (idx2 >= 14) {
                idx2 = gameSystem.KEY_DIR_SC_DN;
            }
            if (gameSystem.japan) {
                int len = gameSystem.map_str[idx].Length;
                int idx3 = 0;
                while (idx3 < (len >> 1)) {
                    string text = gameSystem.map_str[idx].Substring(idx3, 1);
                    drawString_sub(app, text, 480 + ((idx3 * 24) - (len - 1) * 12) * idx2 / 14, 230, 5);
                    text = gameSystem.map_str[idx].Substring(len - idx3 - 1, 1);
                    drawString_sub(app, text, 480 + (((len - idx3 - 1) * 24) - (len - 1) * 12) * idx2 / 14, 230, 5);
                    idx3++;
                }
                if ((len & 1) != 0) {
                    string text = gameSystem.map_str[idx].Substring(len >> 1, 1);
                    drawString_sub(app, text, 480, 230, 5);
                }
            } else {
                // The English branch switches to font KEY_DIR_14 and draws 2 pixels lower. The
                // font is reset to KEY_DIR_18 after either branch.
                setFont(0, gameSystem.KEY_DIR_14);
                int len = gameSystem.e_map_str[idx].Length;
                int idx3 = 0;
                while (idx3 < (len >> 1)) {
                    string text = gameSystem.e_map_str[idx].Substring(idx3, 1);
                    drawString_sub(app, text, 480 + ((idx3 * 24) - (len - 1) * 12) * idx2 / 14, 232, 5);
                    text = gameSystem.e_map_str[idx].Substring(len - idx3 - 1, 1);
                    drawString_sub(app, text, 480 + (((len - idx3 - 1) * 24) - (len - 1) * 12) * idx2 / 14, 232, 5);
                    idx3++;
                }
                if ((len & 1) != 0) {
                    string text = gameSystem.e_map_str[idx].Substring(len >> 1, 1);
                    drawString_sub(app, text, 480, 232, 5);
                }
            }
        }
        setFont(0, gameSystem.KEY_DIR_18);
    }

    /// <summary>
    /// Releases slot 0 and slot KEY_DIR_SC_UP, which map_chr_img_set loads, plus slot 14, the first
    /// of the monster slots (14 + slot). It also releases the slots KEY_DIR_SC_DN, KEY_DIR_1 and
    /// KEY_DIR_2.
    /// </summary>
    private void map_chr_img_free(GameLib app) {
        image_delete(app, 0);
        image_delete(app, gameSystem.KEY_DIR_SC_UP);
        image_delete(app, gameSystem.KEY_DIR_SC_DN);
        image_delete(app, 14);
        image_delete(app, gameSystem.KEY_DIR_1);
        image_delete(app, gameSystem.KEY_DIR_2);
    }

    /// <summary>
    /// Reads a row of triples (sprite, placement value, palette), up to 6 of them, into put
    /// entries. It shares at most 3 image slots, numbered 14 to 16, keyed by sprite | pal_key
    /// &lt;&lt; 8. For example, sprite 5 with palette 2 gives 5 | 3 &lt;&lt; 8 = 773. Palette 120
    /// gives key 0, so it never collides with another palette.
    /// </summary>
    private void map_chr_img_set2(GameLib app, int map_num) {
        int i = 0;
        while (i < 6) {
            app.map_mon_put_dat[i][0] = 9999;
            i++;
        }
        i = 0;
        while (i < 3) {
            app.map_mon_use_img[i] = 9999;
            i++;
        }
        i = 0;
        // The loop stops at a -1 sprite, after 6 triples, or when map_num is outside the table. A
        // row shorter than 18 entries must end with -1 for the reads to stay within it. The
        // default rows {-1} place nothing.
        while (i / 3 < 6 && map_num < map_mon_png_tbl.Length && (int)map_mon_png_tbl[map_num][i] != -1) {
            int idx = 9999 + (int)map_mon_png_tbl[map_num][i];
            int pal = (int)map_mon_png_tbl[map_num][i + 2];
            int pal_key;
            if (pal == 120) {
                pal_key = 0;
            } else {
                pal_key = pal + 1;
            }
            int slot = 0;
            while (slot < 3) {
                // Takes the first empty slot or the slot already holding this key. If all 3 hold
                // other keys, the whole loop stops, and the remaining put entries stay 9999.
                if (app.map_mon_use_img[slot] == 9999 || (int)app.map_mon_use_img[slot] == ((int)map_mon_png_tbl[map_num][i] | pal_key << 8)) {
                    break;
                }
                slot++;
            }
            if (slot >= 3) {
                break;
            }
            // Sprites below 28 map palette p to sprite + p * 16 (sprite 5 with palette 2 gives
            // 37). Sprite 28 asks bos_pal_num_get, turning -1 into 120. Higher sprites use 120.
            if (pal != 120) {
                if ((int)map_mon_png_tbl[map_num][i] < 28) {
                    pal = idx - 9999 + pal * 16;
                } else if ((int)map_mon_png_tbl[map_num][i] < 29) {
                    pal = bos_pal_num_get(app, (int)map_mon_png_tbl[map_num][i] - 28, pal);
                    if (pal == -1) {
                        pal = 120;
                    }
                } else {
                    pal = 120;
                }
            }
            // Only an empty slot loads the image, so entries repeating a sprite and palette pair
            // share one image. The size rows below are rewritten either way.
            if (app.map_mon_use_img[slot] == 9999) {
                image_ptn_set_name(app, "set", 14 + slot, null, -1, idx, pal);
                app.map_mon_use_img[slot] = (short)((int)map_mon_png_tbl[map_num][i] | pal_key << 8);
            }
            app.map_mon_put_dat[i / 3][0] = (short)(14 + slot);
            app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];
            app.map_mon_pat_tbl[slot][0] = 0;
            app.map_mon_pat_tbl[slot][1] = 0;
            app.map_mon_pat_tbl[slot][2] = (short)get_mon_image_size(idx - 9999, 0);
            app.map_mon_pat_tbl[slot][3] = (short)get_mon_image_size(idx - 9999, 1);
            app.map_mon_pat_tbl[slot][4] = 0;
            app.map_mon_pat_tbl[slot][5] = 0;
            i += 3;
        }
    }

    /// <summary>
    /// Loads the two base images into slots 0 and KEY_DIR_SC_UP, then places sprites the same way
    /// as map_chr_img_set2. It lacks that method's length test, so map_num must be a valid row of
    /// map_mon_png_tbl.
    /// </summary>
    private void map_chr_img_set(GameLib app, int map_num) {
        image_ptn_set_name_png(app, "set", 0, null, -1, 2, 120);
        image_ptn_set_name_png(app, "set1", gameSystem.KEY_DIR_SC_UP, null, -1, gameSystem.KEY_DIR_6, 120);
        int i = 0;
        while (i < 6) {
            app.map_mon_put_dat[i][0] = 9999;
            i++;
        }
        i = 0;
        while (i < 3) {
            app.map_mon_use_img[i] = 9999;
            i++;
        }
        i = 0;
        while (i / 3 < 6 && (int)map_mon_png_tbl[map_num][i] != -1) {
            int idx = 9999 + (int)map_mon_png_tbl[map_num][i];
            int pal = (int)map_mon_png_tbl[map_num][i + 2];
            int pal_key;
            if (pal == 120) {
                pal_key = 0;
            } else {
                pal_key = pal + 1;
            }
            int slot = 0;
            while (slot < 3) {
                if (app.map_mon_use_img[slot] == 9999 || (int)app.map_mon_use_img[slot] == ((int)map_mon_png_tbl[map_num][i] | pal_key << 8)) {
                    break;
                }
                slot++;
            }
            if (slot >= 3) {
                break;
            }
            if (pal != 120) {
                if ((int)map_mon_png_tbl[map_num][i] < 28) {
                    pal = idx - 9999 + pal * 16;
                } else if ((int)map_mon_png_tbl[map_num][i] < 29) {
                    pal = bos_pal_num_get(app, (int)map_mon_png_tbl[map_num][i] - 28, pal);
                    if (pal == -1) {
                        pal = 120;
                    }
                } else {
                    pal = 120;
                }
            }
            if (app.map_mon_use_img[slot] == 9999) {
                image_ptn_set_name(app, "set", 14 + slot, null, -1, idx, pal);
                app.map_mon_use_img[slot] = (short)((int)map_mon_png_tbl[map_num][i] | pal_key << 8);
            }
            app.map_mon_put_dat[i / 3][0] = (short)(14 + slot);
            app.map_mon_put_dat[i / 3][1] = map_mon_png_tbl[map_num][i + 1];
            app.map_mon_pat_tbl[slot][0] = 0;
            app.map_mon_pat_tbl[slot][1] = 0;
            app.map_mon_pat_tbl[slot][2] = (short)get_mon_image_size(idx - 9999, 0);
            app.map_mon_pat_tbl[slot][3] = (short)get_mon_image_size(idx - 9999, 1);
            app.map_mon_pat_tbl[slot][4] = 0;
            app.map_mon_pat_tbl[slot][5] = 0;
            i += 3;
        }
    }

    /// <summary>
    /// Rebuilds the held-item list at scr_hensu[1238 + n], with its count in scr_hensu[1237]. It
    /// takes ids 0 to 338 whose flag is set and whose item_dat_tbl mask shares a bit with 176, then
    /// ids 339 to 393 from flags 600 to 654. That gives at most 394 entries.
    /// </summary>
    private void have_item_list_init(GameLib app) {
        int cnt = 0;
        app.scr_hensu[1237] = 0;
        int i = 0;
        while (i < 339) {
            if (app.scr_flg[660 + i] != 0 && ((int)item_dat_tbl[i][0] & 176) != 0) {
                app.scr_hensu[1238 + cnt] = (short)i;
                app.scr_hensu[1237] += 1;
                cnt++;
            }
            i++;
        }
        i = 0;
        while (i < 55) {
            if (app.scr_flg[600 + i] != 0) {
                app.scr_hensu[1238 + cnt] = (short)(i + 339);
                app.scr_hensu[1237] += 1;
                cnt++;
            }
            i++;
        }
    }

    /// <summary>
    /// Linear search over the first scr_hensu[1237] entries. It returns 1 on a match and 0
    /// otherwise, including when the list is empty.
    /// </summary>
    private int have_item_list_chk(GameLib app, int item_no) {
        int found = 0;
        int i = 0;
        while (i < (int)app.scr_hensu[1237]) {
            if ((int)app.scr_hensu[1238 + i] == item_no) {
                found = 1;
                break;
            }
            i++;
        }
        return found;
    }

    /// <summary>
    /// Appends without checking for duplicates. Once the count reaches 450 the item is silently not
    /// added.
    /// </summary>
    private void have_item_list_add(GameLib app, int item_no) {
        if ((int)app.scr_hensu[1237] < 450) {
            int cnt = (int)app.scr_hensu[1237];
            app.scr_hensu[1238 + cnt] = (short)item_no;
            app.scr_hensu[1237] += 1;
        }
    }

    /// <summary>
    /// Compacts the list in place, keeping the original order. It keeps only entries whose flag is
    /// above 0, so negative flags are dropped here even though have_item_list_init's non-zero test
    /// admits them.
    /// </summary>
    private void have_item_list_reset(GameLib app) {
        short[] list = new short[(int)app.scr_hensu[1237]];
        int cnt = 0;
        int i = 0;
        while (i < (int)app.scr_hensu[1237]) {
            int have;
            // Ids below 339 are looked up at scr_flg[660 + id], and all other ids at scr_flg[600 +
            // id - 339].
            if ((int)app.scr_hensu[1238 + i] < 339) {
                have = (int)app.scr_flg[660 + (int)app.scr_hensu[1238 + i]];
            } else {
                have = (int)app.scr_flg[600 + ((int)app.scr_hensu[1238 + i] - 339)];
            }
            if (have > 0) {
                list[cnt] = app.scr_hensu[1238 + i];
                cnt++;
            }
            i++;
        }
        i = 0;
        while (i < cnt) {
            app.scr_hensu[1238 + i] = list[i];
            i++;
        }
        app.scr_hensu[1237] = (short)cnt;
    }

    /// <summary>
    /// Fills have_item_list for one group, with have_item_list_max as its count. Group 0 covers ids
    /// 0 to 99, group 3 ids 250 to 338, and group 4 ids 339 to 393 from the 600 flags. Any other
    /// group except 1 covers item_base_tbl[grp] up to, but not including, item_base_tbl[grp + 1].
    /// </summary>
    private void item_list_make(GameLib app, int item_grp) {
        app.have_item_list_max = 0;
        if (item_grp == 0) {
            int num;
            for (num = 0; num < 100; num++) {
                if (app.scr_flg[660 + num] > 0) {
                    app.have_item_list[(int)app.have_item_list_max] = (short)num;
                    app.have_item_list_max += 1;
                }
            }
            return;
        }
        if (item_grp == 4) {
            int num;
            for (num = 0; num < 55; num++) {
                if (app.scr_flg[600 + num] != 0) {
                    app.have_item_list[(int)app.have_item_list_max] = (short)(num + 339);
                    app.have_item_list_max += 1;
                }
            }
            return;
        }
        if (item_grp == 3) {
            int num;
            for (num = 250; num < 339; num++) {
                if (app.scr_flg[660 + num] > 0) {
                    app.have_item_list[(int)app.have_item_list_max] = (short)num;
                    app.have_item_list_max += 1;
                }
            }
            return;
        }
        // Weapon slots not equal to -1 are gathered into shop_item_list and sorted by
        // wep_sort_list. Each is then mapped to its low byte plus 100; for example, slot value
        // 0x0107 becomes 107. Prices are zeroed.
        if (item_grp == 1) {
            int num;
            for (num = 0; num < get_now_wep_have_max(app); num++) {
                if ((int)app.scr_hensu[1700 + num] != -1) {
                    app.shop_item_list[(int)app.have_item_list_max] = (short)num;
                    app.have_item_list_max += 1;
                }
            }
            wep_sort_list(app, app.shop_item_list, 0, (int)app.have_item_list_max);
            for (num = 0; num < (int)app.have_item_list_max; num++) {
                app.have_item_list[num] = (short)((int)(app.scr_hensu[1700 + (int)app.shop_item_list[num]] & 255) + 100);
                app.shop_price_list[num] = 0;
            }
            return;
        }
        int start = (int)item_base_tbl[item_grp];
        int end = (int)item_base_tbl[item_grp + 1];
        int item;
        for (item = start; item < end; item++) {
            if (app.scr_flg[660 + item] != 0) {
                app.have_item_list[(int)app.have_item_list_max] = (short)item;
                app.have_item_list_max += 1;
            }
        }
    }

    /// <summary>
    /// Updates one statistic by index, then runs the trophy check. 1003 is overwritten rather than
    /// added to. 1009, 1012 and 1103 keep a best value, only while scr_hensu[20] is at least 100,
    /// and 1010 keeps a best without that test. All others add and clamp; for example, 1038 at 22
    /// plus 5 clamps to 24.
    /// </summary>
    private void Update_Counter(GameLib app, int idx, int data) {
        switch (idx) {
            case 1003:
                sint_set(app, app.scr_hensu, 1003, data);
                if (sint_get(app, app.scr_hensu, 1003) >= 99999999) {
                    sint_set(app, app.scr_hensu, 1003, 99999999);
                }
                break;
            case 1007:
                sint_add(app, app.scr_hensu, 1007, data);
                if (sint_get(app, app.scr_hensu, 1007) >= 99999999) {
                    sint_set(app, app.scr_hensu, 1007, 99999999);
                }
                break;
            case 1009:
                if (app.scr_hensu[20] >= 100 && data > (int)app.scr_hensu[1009]) {
                    app.scr_hensu[1009] = (short)data;
                    if ((int)app.scr_hensu[1009] >= 9999) {
                        app.scr_hensu[1009] = 9999;
                    }
                }
                break;
            case 1010:
                if (data > 9999999) {
                    data = 9999999;
                }
                if (data > sint_get(app, app.scr_hensu, 1010)) {
                    sint_set(app, app.scr_hensu, 1010, data);
                }
                break;
            case 1012:
                if (app.scr_hensu[20] >= 100 && data > (int)app.scr_hensu[1012]) {
                    app.scr_hensu[1012] = (short)data;
                    if ((int)app.scr_hensu[1012] >= 9999) {
                        app.scr_hensu[1012] = 9999;
                    }
                }
                break;
            case 1037:
                app.scr_hensu[1037] += (short)data;
                if ((int)app.scr_hensu[1037] >= 9999) {
                    app.scr_hensu[1037] = 9999;
                }
                break;
            case 1038:
                app.scr_hensu[1038] += (short)data;
                if ((int)app.scr_hensu[1038] >= 24) {
                    app.scr_hensu[1038] = 24;
                }
                break;
            case 1039:
                app.scr_hensu[1039] += (short)data;
                if ((int)app.scr_hensu[1039] >= 38) {
                    app.scr_hensu[1039] = 38;
                }
                break;
            case 1048:
                app.scr_hensu[1048] += (short)data;
                if ((int)app.scr_hensu[1048] >= 999) {
                    app.scr_hensu[1048] = 999;
                }
                break;
            case 1049:
                app.scr_hensu[1049] += (short)data;
                if ((int)app.scr_hensu[1049] >= 9999) {
                    app.scr_hensu[1049] = 9999;
                }
                break;
            case 1073:
                sint_add(app, app.scr_hensu, 1073, data);
                if (sint_get(app, app.scr_hensu, 1073) >= 99999999) {
                    sint_set(app, app.scr_hensu, 1073, 99999999);
                }
                break;
            case 1075:
                sint_add(app, app.scr_hensu, 1075, data);
                if (sint_get(app, app.scr_hensu, 1075) >= 99999999) {
                    sint_set(app, app.scr_hensu, 1075, 99999999);
                }
                break;
            case 1085:
                sint_add(app, app.scr_hensu, 1085, data);
                if (sint_get(app, app.scr_hensu, 1085) >= 99999999) {
                    sint_set(app, app.scr_hensu, 1085, 99999999);
                }
                break;
            case 1097:
                sint_add(app, app.scr_hensu, 1097, data);
                if (sint_get(app, app.scr_hensu, 1097) >= 99999999) {
                    sint_set(app, app.scr_hensu, 1097, 99999999);
                }
                break;
            case 1099:
                sint_add(app, app.scr_hensu, 1099, data);
                if (sint_get(app, app.scr_hensu, 1099) >= 99999999) {
                    sint_set(app, app.scr_hensu, 1099, 99999999);
                }
                break;
            case 1101:
                sint_add(app, app.scr_hensu, 1101, data);
                if (sint_get(app, app.scr_hensu, 1101) >= 99999999) {
                    sint_set(app, app.scr_hensu, 1101, 99999999);
                }
                break;
            case 1103:
                if (app.scr_hensu[20] >= 100) {
                    if (data > 9999999) {
                        data = 9999999;
                    }
                    int best = sint_get(app, app.scr_hensu, 1103);
                    if (data > best) {
                        sint_set(app, app.scr_hensu, 1103, data);
                    }
                }
                break;
            case 1105:
                app.scr_hensu[1105] += (short)data;
                if ((int)app.scr_hensu[1105] >= 9999) {
                    app.scr_hensu[1105] = 9999;
                }
                break;
            case 3590:
                app.scr_hensu[3590] += (short)data;
                if ((int)app.scr_hensu[3590] >= 999) {
                    app.scr_hensu[3590] = 999;
                }
                break;
        }
        // Runs for every index, including one matched by no case, which leaves the values
        // unchanged.
        trophy_data_chk(app, idx);
    }
}
