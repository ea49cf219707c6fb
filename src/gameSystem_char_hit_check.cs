public partial class gameSystem {
    /* 爆発の弾 {dx, dy, 時間, 角度, 速さ}; 行 0 だけ使う。中心に 1 発、dx -1 で終端 */
    private short[][][] mag_bom_tbl = { new short[][]{ new short[]{ 0, 0, 16, 0, 0 }, new short[]{ -1, 0, 0, 0, 0 } } };

    /// <summary>
    /// Works out where an object thrown by character oya lands when it travels up to masu cells in
    /// oya's facing direction. On success it stores the landing point in app.throw_chk_pos and
    /// returns 1. Negative returns mean the throw fails: -1 when the first probe leaves the map, -4
    /// when a one-level rise ends the throw, and -5 when the travel is shorter than one cell or the
    /// object would land where oya already stands.
    /// </summary>
    private int chr_throw_chk_sub(GameLib app, int gchr_idx, int masu, int ofsy, int oya) {
        int muki, chk_x, chk_y, chk_bx, chk_by, pos_x, pos_y, base_x, base_y, w, h, map_x, map_y;
        int wlk, ext, pt, dis, ret, step, flat, step_max, dif, stop;
        int[] hgt = new int[2];
        int[] old_hgt = new int[2];
        int[] atr = new int[2];
        int[] res = new int[2];

        pos_x = pos_y = 0;
        ret = 0;
        wlk = flat = ext = stop = dif = 0;
        muki = app.gchr_muki[oya];
        w = app.gchr_atr_size_x[gchr_idx] - 1;
        h = app.gchr_atr_size_y[gchr_idx] - 1;
        int cx = app.gchr_object_x[oya];
        int cy = app.gchr_object_y[oya];
        int grid = 30;
        int lo, hi;

        // Snaps the thrower's x to the nearest multiple of 30 by comparing the distance down (lo)
        // with the distance up (hi), and rounds up on a tie. For example, 47 gives lo 17 and hi
        // 13, so it becomes 60; 40 becomes 30; 45 becomes 60. The absolute values keep both
        // distances non-negative when cx is negative.
        lo = cx - cx / grid * grid;
        if (lo < 0)
            lo *= -1;
        hi = (cx / grid + 1) * grid - cx;
        if (hi < 0)
            hi *= -1;
        if (lo < hi) {
            if (lo < grid)
                cx = cx / grid * grid;
        } else if (hi < grid) {
            cx = (cx + grid - 1) / grid * grid;
        }
        base_x = cx;
        // The y origin is shifted by ofsy before it is snapped the same way, so the probes start
        // from the offset row rather than from the thrower's own row.
        cy += ofsy;
        lo = cy - cy / grid * grid;
        if (lo < 0)
            lo *= -1;
        hi = (cy / grid + 1) * grid - cy;
        if (hi < 0)
            hi *= -1;
        if (lo < hi) {
            if (lo < grid)
                cy = cy / grid * grid;
        } else if (hi < grid) {
            cy = (cy + grid - 1) / grid * grid;
        }
        base_y = cy;
        // A zero-cell throw by character 0 or 1, or by the current bomb character, needs no
        // probing: it lands on the thrower's current gchr position.
        if (masu == 0)
            if (gchr_idx < 2 || (app.bomb_chr_idx != -1 && gchr_idx == app.bomb_chr_idx)) {
                app.throw_chk_pos[0] = app.gchr_x[oya];
                app.throw_chk_pos[1] = app.gchr_y[oya];
                return 1;
            }
        // Each cell takes six steps, plus two spare. dis grows by 60/cel_move_cnt per step and is
        // capped at masu*60. With masu=2, step_max is 14 and dis never exceeds 120. Setting
        // step_max = step anywhere below makes the current step the last one.
        step_max = masu * 6 + 2;
        for (step = 0; step < step_max; step++) {
            // ext counts extra steps granted by rises marked 99. Adding it to step moves the probe
            // further out without using up a step.
            dis = 60 / cel_move_cnt * (step + ext);
            if (dis >= masu * 60)
                dis = masu * 60;
            pos_x = muki_pos_get(app, 0, (short)cx, (sbyte)muki, dis);
            pos_y = muki_pos_get(app, 1, (short)cy, (sbyte)muki, dis);
            res[0] = res[1] = stop = 0;
            // Each step tests two corners of the object's box. Corner codes from move_point_tbl
            // are 0 for top-left, 1 for +w, 2 for +h and 3 for both, the same layout
            // chr_height_set uses for gchr_height. The probe point and the base point get the same
            // corner offset.
            for (pt = 0; pt < 2; pt++) {
                chk_x = pos_x;
                chk_y = pos_y;
                chk_bx = base_x;
                chk_by = base_y;
                switch (move_point_tbl[muki][pt]) {
                    case 1:
                        chk_x += w;
                        chk_bx += w;
                        break;
                    case 2:
                        chk_y += h;
                        chk_by += h;
                        break;
                    case 3:
                        chk_x += w;
                        chk_y += h;
                        chk_bx += w;
                        chk_by += h;
                        break;
                }
                map_x = chk_x / 60;
                map_y = chk_y / 60;
                // Leaving the map before any extension breaks out of the corner loop with -1, and
                // the pt<2 check below returns it. After an extension it only ends the throw at
                // this step.
                if (chk_x < 0 || chk_y < 0 || map_over_chk(app, gchr_idx, map_x, map_y)) {
                    if (ext == 0) {
                        res[pt] = ret = -1;
                        break;
                    }
                    step_max = step;
                    stop = -1;
                    continue;
                }
                // The low 12 bits of a map cell hold its attribute. Values above atrWlk[KEY_DIR_6]
                // block the probe (-2), unless the hedge, L-shape or block test for the matching
                // attribute range returns a negative value, which lets the probe pass (res 0).
                atr[pt] = app.map_data[map_x][map_y] & 4095;
                if (atr[pt] > app.atrWlk[KEY_DIR_6]) {
                    res[pt] = -2;
                    if (atr[pt] > app.atrWlk[KEY_DIR_8]) {
                        if (atr[pt] <= app.atrWlk[11]) {
                            if (hedge_hit_chk(app, atr[pt], move_point_tbl[muki][pt], chk_bx, chk_by, chk_x, chk_y, map_x, map_y) < 0)
                                res[pt] = 0;
                        } else if (atr[pt] <= app.atrWlk[KEY_DIR_1]) {
                            if (L_hit_chk(app, atr[pt], move_point_tbl[muki][pt], chk_bx, chk_by, chk_x, chk_y, map_x, map_y) < 0)
                                res[pt] = 0;
                        } else if (atr[pt] <= app.atrWlk[KEY_DIR_5]) {
                            if (blk_hit_chk(app, atr[pt], move_point_tbl[muki][pt], pos_x, pos_y, w, h, map_x, map_y) < 0)
                                res[pt] = 0;
                        }
                    }
                    if (res[pt] < 0) {
                        step_max = step;
                        stop = -1;
                    }
                }
                // The collision test runs on the probe corner, not on the base point. A character
                // hit here truncates step_max, so the fallback at the stop branch below takes
                // effect.
                if (gchr_idx >= 2) {
                    // Step 0 is skipped because the object starts overlapping its thrower. For
                    // gchr_idx>=2 the thrower, the sub player and char_type 1 never stop it.
                    if (step > 0) {
                        int hit = chr_hit_chk_throw(app, gchr_idx, (short)chk_x, (short)chk_y, 1);
                        if (hit >= 0 && hit != oya && hit != app.ply_sub_num && app.gchr_char_type[hit] != 1) {
                            step_max = step;
                            stop = -2;
                        }
                    }
                } else if (step > 0 && chr_hit_chk_throw(app, gchr_idx, (short)chk_x, (short)chk_y, 1) >= 0) {
                    step_max = step;
                    stop = -2;
                }
                // Height is compared with the thrower's own corner height at the same corner code.
                // dif==888 is a latch meaning a one-level rise has already been met, which turns
                // off further height checks.
                hgt[pt] = app.map_dat_height[map_x][map_y] & KEY_DIR_1;
                if (hgt[pt] != app.gchr_height[oya][(int)move_point_tbl[muki][pt]] && dif != 888 && res[pt] >= 0 && stop >= 0) {
                    dif = hgt[pt] - app.gchr_height[oya][(int)move_point_tbl[muki][pt]];
                    if (dif > 0) {
                        // A rise onto a tile in the atrWlk[1]..atrWlk[KEY_DIR_6] range is passable
                        // as a step-up (99) only for odd directions with at least six steps left.
                        // Otherwise it stops the throw (-3). Other tiles stop on any rise, except
                        // a one-level rise at step 0 or 1.
                        if (atr[pt] >= app.atrWlk[1] && atr[pt] <= app.atrWlk[KEY_DIR_6]) {
                            if (step_max - step >= 6 && (muki & 1) == 1)
                                res[pt] = 99;
                            else {
                                step_max = step;
                                stop = -3;
                            }
                        } else if (step > 1 || dif != 1) {
                            step_max = step;
                            stop = -4;
                        }
                        if (dif == 1)
                            res[pt] = 888;
                    } else {
                        // app.oldMapX/oldMapY remember, per corner, the last cell seen while over
                        // lower ground. They persist across calls until ply_status_init clears
                        // them. old_hgt is local and starts at 0, so the first new cell compares
                        // against 0. A height change within the last six steps stops the throw (-5
                        // internally).
                        if (app.oldMapX[pt] != map_x || app.oldMapY[pt] != map_y) {
                            if (old_hgt[pt] != hgt[pt] && step_max - step < 6) {
                                step_max = step;
                                stop = -5;
                            }
                            app.oldMapX[pt] = map_x;
                            app.oldMapY[pt] = map_y;
                            old_hgt[pt] = hgt[pt];
                            flat = 0;
                        }
                        // 999 marks a corner as being over lower ground. The step-level code uses
                        // it to count flat.
                        res[pt] = 999;
                    }
                }
            }
            // pt is below 2 only after the off-map break above, so this returns -1 from the first
            // step.
            if (pt < 2) {
                return res[pt];
            }
            // wlk drops below atrWlk[KEY_DIR_9] only when the step has not stopped and at least
            // one corner sits on a lower attribute. The mismatch branch below uses that to decide
            // whether to fall back.
            wlk = app.atrWlk[KEY_DIR_9];
            if (stop >= 0)
                if (atr[0] < app.atrWlk[KEY_DIR_9] || atr[1] < app.atrWlk[KEY_DIR_9])
                    wlk = app.atrWlk[KEY_DIR_9] - 1;
            if (stop >= 0)
                if (res[0] == 888 || res[1] == 888)
                    dif = 888;
            if (res[0] == 999 || res[1] == 999)
                flat++;
            // When the two corners disagree in height near the end of travel, or both sit on low
            // attributes, the throw falls back to the last accepted base point. It does so unless
            // a lower-attribute corner kept wlk below the threshold. A latched rise turns the
            // result into -4.
            if (hgt[0] != hgt[1] && (step_max - step < 6 || (atr[0] < app.atrWlk[KEY_DIR_9] && atr[1] < app.atrWlk[KEY_DIR_9]))) {
                if (wlk == app.atrWlk[KEY_DIR_9] || dif == 888) {
                    pos_x = base_x;
                    pos_y = base_y;
                    if (dif == 888)
                        ret = -4;
                    break;
                }
            } else if (stop < 0) {
                pos_x = base_x;
                pos_y = base_y;
                if (dif == 888) {
                    dif = 0;
                    ret = -4;
                    break;
                }
            } else if (hgt[0] == hgt[1] && res[0] != 99 && res[1] != 99) {
                // The base advances on level steps, except during steps 1 through 5 of a run over
                // lower ground, so a landing just past a drop falls back to before it.
                if (flat == 0 || flat >= 6) {
                    base_x = pos_x;
                    base_y = pos_y;
                }
            }
            if (res[0] == 99 || res[1] == 99) {
                // For directions 1 and 3, decrementing both step and step_max repeats this step
                // index with one more ext. The probe advances while the number of steps left stays
                // the same.
                if (muki == 1 || muki == 3) {
                    ext++;
                    step_max--;
                    step--;
                }
            } else if (dif == 888) {
                // Once a one-level rise is latched, travel is limited to seven steps in total.
                step_max = 7;
            }
        }
        if (ret < 0)
            return ret;
        // Rejects throws shorter than one 60-pixel cell. For example, if 60/cel_move_cnt is 10, a
        // step_max of 5 covers 50 pixels and returns -5.
        if (step_max * (60 / cel_move_cnt) < 60)
            return -5;
        if (pos_x == app.gchr_object_x[oya] && pos_y == app.gchr_object_y[oya])
            return -5;
        app.throw_chk_pos[0] = (short)pos_x;
        app.throw_chk_pos[1] = (short)pos_y;
        return 1;
    }

    /// <summary>
    /// Clears the per-corner last-cell memory that chr_throw_chk_sub keeps in oldMapX/oldMapY,
    /// along with the six ply_act_mov_sub entries.
    /// </summary>
    private void ply_status_init(GameLib app) {
        int i;

        for (i = 0; i < 2; i++)
            app.oldMapX[i] = app.oldMapY[i] = 0;

        for (i = 0; i < 6; i++)
            app.ply_act_mov_sub[i] = 0;
    }

    private bool psh_chk(GameLib app, int gchr_idx) {
        // Every call answers true; neither argument is read.
        return true;
    }

    /// <summary>
    /// Normal collision lookup: chk_mode 0 scans indices upward, and not_chk is -1, so no index is
    /// excluded by number.
    /// </summary>
    public int chr_hit_chk(GameLib app, int gchr_idx, short x, short y, int mod) {
        return chr_hit_chk_sub(app, gchr_idx, x, y, mod, 0, -1);
    }

    /// <summary>
    /// Throw-mode lookup: chk_mode 1 scans downward and also skips move type 9 characters.
    /// </summary>
    private int chr_hit_chk_throw(GameLib app, int gchr_idx, short x, short y, int mod) {
        return chr_hit_chk_sub(app, gchr_idx, x, y, mod, 1, -1);
    }

    /// <summary>
    /// Returns the index of the first character whose box contains the point (x,y), tested against
    /// gchr_idx's rules, or -1 when none does. The left and top edges of a box are inside it; the
    /// right and bottom edges are not.
    /// </summary>
    private int chr_hit_chk_sub(GameLib app, int gchr_idx, short x, short y, int mod, int chk_mode, int not_chk) {
        int i, start, end, muki, counta;

        int col = 1;
        if (chk_mode == 1) {
            col = 0;
        }
        if (col == 0) {
            // counta is eveChrCnt-1 in both scan directions. It is 1 only for move type 11, or
            // when eveChrCnt is 2. When it is 1, the screen-area, life and flag filters further
            // down are skipped for every candidate.
            start = app.eveChrCnt - 1;
            end = 0;
            muki = -1;
            counta = start;
        } else {
            start = 0;
            end = app.eveChrCnt - 1;
            muki = 1;
            counta = end;
        }

        // A move type 11 mover only ever checks indices 1 and then 0.
        if (app.gchr_move_type[gchr_idx] == 11) {
            start = 1;
            end = 0;
            muki = -1;
            counta = start;
        }

        // The loop condition handles both directions. A downward scan that finds nothing ends with
        // i at -1; an upward one ends at end+1, which is turned into -1 after the loop.
        for (i = start; muki > 0 ? !(i > end) : !(i < end); i += muki) {
            if (i == not_chk) {
                continue;
            }
            if (app.gchr_move_type[i] == 9 && chk_mode != 0) {
                continue;
            }
            if (i == gchr_idx) {
                continue;
            }
            if (i == app.ply_act_num) {
                continue;
            }
            // The sub player never blocks on the main player. The NPC partner returned by
            // ply_npc_get never blocks the main player either.
            if ((gchr_idx == app.ply_sub_num && i == app.plyIdx) || (ply_npc_chk(app) != 0 && ply_npc_get(app) == i && gchr_idx == app.plyIdx)) {
                continue;
            }
            if (app.gchr_char_type[i] == 14) {
                continue;
            }
            // The sub player is ignored unless the mover is move type 5 or char type 4. The
            // exception is any mod other than 0 or 2 while bit value 2 of scr_hensu[4000] is set.
            if (i == app.ply_sub_num && app.gchr_move_type[gchr_idx] != 5 && app.gchr_char_type[gchr_idx] != 4) {
                bool hit_sub = false;
                switch (mod) {
                    case 0:
                    case 2:
                        break;
                    default:
                        if ((app.scr_hensu[4000] & 2) != 0) {
                            hit_sub = true;
                        }
                        break;
                }
                if (!hit_sub) {
                    continue;
                }
            }
            // A mover with flag bit 131072 passes through the character recorded in gchr_bur_chr.
            // A mover with flg2 bit 128 skips every candidate, so the call returns -1 (or the
            // airship result below).
            if ((app.gchr_flg[gchr_idx] & 131072) != 0 && app.gchr_bur_chr[gchr_idx] == i) {
                continue;
            }
            if ((app.gchr_flg2[gchr_idx] & 128) != 0) {
                continue;
            }
            if (counta != 1) {
                if (!chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], KEY_ALL_WORK_IDX, 0)) {
                    continue;
                }
                if (!gchr_chk_life(app, i)) {
                    continue;
                }
                if ((app.gchr_flg[i] & KEY_DIR_18) != 0) {
                    continue;
                }
                if ((app.gchr_flg2[i] & 128) != 0) {
                    continue;
                }
            }
            int _x = 0;
            int _y = 0;
            // A move type 9 mover also tests a point corrected by bos_correc_pos on one axis. x is
            // tried first and y only when the x correction is 0. If the corrected point misses,
            // the plain test below still runs.
            if (app.gchr_move_type[gchr_idx] == 9) {
                _x = bos_correc_pos(app, gchr_idx, 0, x);
                _y = bos_correc_pos(app, gchr_idx, 1, y);
                if (_x != 0) {
                    if (_x >= app.gchr_x[i] && _x < (app.gchr_x[i] + app.gchr_atr_size_x[i]) && y >= app.gchr_y[i] && y < (app.gchr_y[i] + app.gchr_atr_size_y[i])) {
                        break;
                    }
                } else if (_y != 0) {
                    if (x >= app.gchr_x[i] && x < (app.gchr_x[i] + app.gchr_atr_size_x[i]) && _y >= app.gchr_y[i] && _y < (app.gchr_y[i] + app.gchr_atr_size_y[i])) {
                        break;
                    }
                }
            }
            // Char types 2, 9, 11 and KEY_DIR_SC_UP are excluded from the normal test. Only a char
            // type 1 mover with mod 2 can hit them, in the branch below.
            if (app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 9 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP) {
                if (x >= app.gchr_x[i] && x < (app.gchr_x[i] + app.gchr_atr_size_x[i])) {
                    if (y >= app.gchr_y[i] && y < (app.gchr_y[i] + app.gchr_atr_size_y[i])) {
                        bool ekusin = false;

                        // When either character has the SYS_KEY_BUTTON_OFF bit in flg2, they
                        // collide only if some corner height of one equals some corner height of
                        // the other. That is all 16 pairs.
                        if ((app.gchr_flg2[gchr_idx] & SYS_KEY_BUTTON_OFF) != 0 || (app.gchr_flg2[i] & SYS_KEY_BUTTON_OFF) != 0) {
                            for (int sui = 0; sui < 4; sui++) {
                                for (int scl = 0; scl < 4; scl++) {
                                    if (app.gchr_height[gchr_idx][sui] == app.gchr_height[i][scl]) {
                                        ekusin = true;
                                    }
                                }
                            }
                        } else {
                            ekusin = true;
                        }
                        // An overlapping candidate still counts only if it has a nonzero image, is
                        // char type 3 or 10, or stands on a tile that nul_floor_chk does not treat
                        // as a hole.
                        if (ekusin && (app.gchr_image_num[i] != 0 || app.gchr_char_type[i] == 3 || app.gchr_char_type[i] == 10 || nul_floor_chk(app, app.gchr_x[i], app.gchr_y[i]))) {
                            break;
                        }
                    }
                }
            } else if (app.gchr_char_type[gchr_idx] == 1) {
                if (mod == 2) {
                    if ((app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 || app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == KEY_DIR_SC_UP)) {
                        if (x >= app.gchr_x[i] && x < (app.gchr_x[i] + app.gchr_atr_size_x[i])) {
                            if (y >= app.gchr_y[i] && y < (app.gchr_y[i] + app.gchr_atr_size_y[i])) {
                                break;
                            }
                        }
                    }
                }
            }
        }

        if (muki > 0) {
            if (i > end) {
                i = -1;
            }
        }

        // While the airship offset is positive and scr_flg[KEY_DIR_23] is 2, the main player
        // collides only with char type 10. Any other hit is reported as -1.
        if (app.air_ship_ofy > 0) {
            if (gchr_idx == app.plyIdx) {
                if (app.scr_flg[KEY_DIR_23] == 2) {
                    if (i >= 0) {
                        if (app.gchr_char_type[i] == 10) {
                            return i;
                        }
                    }
                    return -1;
                }
            }
        }
        return i;
    }

    /// <summary>
    /// Overlap test of gchr_idx's own box placed at (x,y). Edges are exclusive, so boxes that only touch
    /// do not collide. Returns -1 when nothing overlaps.
    /// </summary>
    private int chr_hit_chk2(GameLib app, int gchr_idx, int x, int y) {
        int i;

        int r = x + app.gchr_atr_size_x[gchr_idx];
        int b = y + app.gchr_atr_size_y[gchr_idx];
        // The scan runs from the highest index down, so when several boxes overlap, the highest
        // index is returned. The exclusions match chr_hit_chk_sub, but without its screen-area
        // filter or height rules.
        i = app.eveChrCnt - 1;
        for (; i >= 0; i--) {
            if (i == gchr_idx)
                continue;
            if (i == app.ply_act_num||i == app.ply_sub_num)
                continue;
            if (app.gchr_char_type[i] == 14)
                continue;
            int _r=r;
            int _b=b;
            if (gchr_chk_life(app, i) == false)
                continue;
            if ((app.gchr_flg[i] & KEY_DIR_18) != 0)
                continue;
            if (app.gchr_char_type[i] == 2 || app.gchr_char_type[i] == 9 || app.gchr_char_type[i] == 11 || app.gchr_char_type[i] == KEY_DIR_SC_UP)
                    continue;
            int r2 = app.gchr_x[i] + app.gchr_atr_size_x[i];
            int b2 = app.gchr_y[i] + app.gchr_atr_size_y[i];
            // Standard rectangle-overlap test on both axes. _r and _b are copies of r and b and
            // are equal to them here.
            if (x < r2 && _r > app.gchr_x[i] && y < b2 && _b > app.gchr_y[i])
                break;
        }
        return i;
    }

    /// <summary>
    /// Looks for a live character with image number 65 through 70 whose fixed 60x60 box overlaps a
    /// 60x60 box at (x,y), regardless of either character's attribute size. It returns the highest
    /// such index or -1.
    /// </summary>
    public int chr_box_hit_chk(GameLib app,int gchr_idx,int x,int y)
	{
		int chk;
		int idx;
		int r,b;
		int r2,b2;
		int rc,bc;
		
		chk=0;
		rc=x+60;
		bc=y+60;
		for(idx=app.eveChrCnt-1;idx>=0;idx--)
		{
			if(idx==gchr_idx)
				continue;
			if(idx==app.ply_act_num || idx==app.ply_sub_num)
					continue;
			if(app.gchr_char_type[idx]==14)
					continue;
			chk=0;
			r=rc;
			b=bc;
			if(gchr_chk_life(app,idx)==true)
			{
				switch(app.gchr_image_num[idx])
				{
					case 65:
						chk=1;
					break;
					case 66:
						chk=1;
					break;
					case 67:
						chk=1;
					break;
					case 68:
						chk=1;
					break;
					case 69:
						chk=1;
					break;
					case 70:
						chk=1;
					break;
					default :
						chk=0;
					break;
				}
				if(chk!=0)
				{
					r2=app.gchr_x[idx]+60;
					b2=app.gchr_y[idx]+60;
					// Boxes that only touch do not count. With x=100, a candidate at x 150
					// overlaps because 100<210 and 160>150, but one at x 160 does not because
					// 160>160 fails.
					if(x<r2 && r>app.gchr_x[idx] && y<b2 && b>app.gchr_y[idx])
						return idx;
				}
			}
		}
		return -1;
	}

    /// <summary>
    /// Works like chr_hit_chk2, but both boxes are a fixed 60x60 instead of using attribute sizes.
    /// chk ends at -1 when the loop finds nothing.
    /// </summary>
    public int chr_hit_chk3(GameLib app, int gchr_idx, int x, int y) {
        int chk;

        int r = x + 60;
        int b = y + 60;
        chk = app.eveChrCnt - 1;
        for (; chk >= 0; chk--) {
            if (chk == gchr_idx)
                continue;
            if (chk==app.ply_act_num||chk==app.ply_sub_num)
                    continue;
            if (app.gchr_char_type[chk] == 14)
                continue;
            int _r=r;
            int _b=b;
            if (gchr_chk_life(app, chk) == false)
                continue;
            if ((app.gchr_flg[chk] & KEY_DIR_18) != 0)
                continue;
            if (app.gchr_char_type[chk] == 2 || app.gchr_char_type[chk] == 9 || app.gchr_char_type[chk] == 11 || app.gchr_char_type[chk] == KEY_DIR_SC_UP)
                    continue;
            int r2 = app.gchr_x[chk] + 60;
            int b2 = app.gchr_y[chk] + 60;
            if (x < r2 && _r > app.gchr_x[chk] && y < b2 && _b > app.gchr_y[chk])
                break;
        }
        return chk;
    }

    /// <summary>
    /// Returns chk when the distance between the two box centres, as measured by sub_dis_get, is at
    /// most par percent of their average width. Otherwise it returns -1, which includes dead,
    /// KEY_DIR_18-flagged and excluded-type characters.
    /// </summary>
    private int chr_area_hit_chk(GameLib app, int gchr_idx, int x, int y, int chk, int par) {
        int rng;
        int _x, _y, a, b, rc;
        int ret = -1;

        if (gchr_chk_life(app, chk)) {
            if ((app.gchr_flg[chk] & KEY_DIR_18) == 0) {
                if (app.gchr_char_type[chk] != 2 && app.gchr_char_type[chk] != 9 && app.gchr_char_type[chk] != 11 && app.gchr_char_type[chk] != KEY_DIR_SC_UP) {
                    // For example, widths of 60 and 60 give an average of 60. par 50 then allows
                    // 30, and par 80 allows 48.
                    rng = (app.gchr_atr_size_x[gchr_idx] + app.gchr_atr_size_x[chk]) / 2;
                    rng = (rng * par) / 100;

                    a = x + app.gchr_atr_size_x[gchr_idx] / 2;
                    b = y + app.gchr_atr_size_y[gchr_idx] / 2;
                    _x = app.gchr_x[chk] + app.gchr_atr_size_x[chk] / 2;
                    _y = app.gchr_y[chk] + app.gchr_atr_size_y[chk] / 2;
                    rc = sub_dis_get(app, a, b, _x, _y);
                    if (rc <= rng) {
                        ret = chk;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Drives a floor switch from characters 0 and 1. It builds a bitmask r of which of them stand
    /// on gchr_idx, and fires the switch's script event when the mask changes between empty and
    /// non-empty.
    /// </summary>
    private void switch_on_chr_chk(GameLib app, int gchr_idx) {
        int i, r = 0, flg = 0, eve = 6, ply2 = app.scr_hensu[269 + app.ply_sub_num];

        // Runs only when the player's 16.16 fixed-point position equals its pixel position shifted
        // left 16, meaning the player is not between pixels.
        if (app.ply_fmov_x[app.plyIdx] == (app.gchr_x[app.plyIdx] << 16) && app.ply_fmov_y[app.plyIdx] == (app.gchr_y[app.plyIdx] << 16)) {
            for (i = 0; i < 2; i++) {
                // The active player is always tested. The other of the two is tested only when
                // ply2 is 0 or 1 and bit value 2 of scr_hensu[4000] is set.
                if (i == app.plyIdx || (ply2 >= 0 && ply2 < 2 && (app.scr_hensu[4000] & 2) != 0)) {
                    int par = 50;
                    // 1 << 1 + i parses as 1 << (1+i), so character 0 uses bit 2 and character 1
                    // uses bit 4. A character already on the switch gets the larger 80 percent
                    // radius, so it must move further off to release it than it needed to press
                    // it.
                    if ((app.scr_flg[eve] & (1 << 1 + i)) != 0) {
                        par = 80;
                    }
                    if (chr_area_hit_chk(app, gchr_idx, app.gchr_x[gchr_idx], app.gchr_y[gchr_idx], i, par) != -1) {
                        r |= 1 << 1 + i;
                    }
                    flg = 1;
                }
            }
        }
        if (flg != 0) {
            int sw = -1;
            // The event fires only on a change from nothing pressing to something pressing, or
            // back. A change from one presser to the other with the mask non-empty on both sides
            // fires nothing. scr_flg[6] keeps the mask for the next call.
            if (app.scr_flg[eve] == 0) {
                if (r != 0) {
                    sw = gchr_idx;
                }
            } else {
                if (r == 0) {
                    sw = gchr_idx;
                }
            }
            app.scr_flg[eve] = (sbyte)r;
            if (sw != -1) {
                app.scr_hensu[KEY_DIR_SC_DN] = 1;
                Scr_event_go_chk(app, (short)gchr_idx);
            }
        }
    }

    /// <summary>
    /// Marks the bomb as spent. Setting bit 16 is what bomb_chr_think checks, so the explosion
    /// happens once until the flag is cleared elsewhere.
    /// </summary>
    private void bomb_mag_reset(GameLib app, int gchr_idx) {
        app.gchr_flg[gchr_idx] &= ~(1 << 16);
        app.gchr_flg[gchr_idx] |= 16;
    }

    /// <summary>
    /// When the bomb is not spent, bit 1&lt;&lt;16 is clear and no player action is active, it
    /// spawns the explosion shots from mag_bom_tbl at its centre. Then it marks itself spent.
    /// </summary>
    private void bomb_chr_think(GameLib app, int gchr_idx) {
        if ((app.gchr_flg[gchr_idx] & 16) == 0) {
            int ene = -1;
            int tt = 0;
            if ((app.gchr_flg[gchr_idx] & (1 << 16)) == 0) {
                if (app.ply_act_num == -1) {
                    ene = app.plyIdx;
                    tt = USER_KEY_BUTTON_MAX;
                }
            }
            if (ene != -1) {
                int j, i;
                int efe = 0;
                // Only row 0 is read. The loop ends at the entry whose dx is -1, so the current
                // table spawns exactly one shot at the centre.
                for (i = 0, j = 0; mag_bom_tbl[i][j][0] != -1; j++) {
                    int x, y, tmp;
                    x = app.gchr_x[gchr_idx] + app.gchr_atr_size_x[gchr_idx] / 2 + mag_bom_tbl[i][j][0];
                    y = app.gchr_y[gchr_idx] + app.gchr_atr_size_y[gchr_idx] / 2 + mag_bom_tbl[i][j][1];
                    tmp = time_tama_make(app, (short)x, (short)y, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, app.gchr_str[gchr_idx], mag_bom_tbl[i][j][2],
                        tt | 329224);

                    if (tmp != -1) {
                        app.tama_efe[tmp] = 11;
                        app.tama_img[tmp] = KEY_DIR_19;
                        app.tama_img_pat[tmp] = 395;
                        app.tama_ofs_chr[tmp] = -1;
                        // The first shot in the table starts at once; later ones wait 4.
                        if (j != 0) {
                            app.tama_wait[tmp] = 4;
                        }
                        app.tama_deg[tmp] = mag_bom_tbl[i][j][3];
                        int sp = mag_bom_tbl[i][j][4];
                        // A table speed of 0 becomes 1; other speeds are scaled by KEY_DIR_18.
                        if (sp == 0) {
                            sp = 1;
                        } else {
                            sp *= KEY_DIR_18;
                        }
                        app.tama_spd[tmp] = sp;
                        tama_spd_set(app, tmp, app.tama_deg[tmp], app.tama_spd[tmp]);
                        // The sound and screen effect play once, for the first shot that spawns.
                        if (efe == 0) {
                            snd_req_sub(app, KEY_DIR_19, 1);
                            efe_set(app, 7, 10, 0, 0, 0);
                            efe = 1;
                        }
                    }
                }
                // The bomb is marked spent even if every spawn returned -1.
                bomb_mag_reset(app, gchr_idx);
            }
        }
    }

    /// <summary>
    /// Counts gchr_think_cnt down once per call until it reaches 0. Bit 32 is cleared each call and
    /// set only on even counts below 6, so it toggles on 4, 2 and 0. At 0, bit 16 is set, which
    /// also ends further countdown.
    /// </summary>
    private void tbox_tmp_think(GameLib app, int gchr_idx) {
        if ((app.gchr_flg[gchr_idx] & 16) == 0 && app.gchr_think_cnt[gchr_idx] > 0) {
            app.gchr_think_cnt[gchr_idx]--;
            app.gchr_flg[gchr_idx] &= ~32;

            if (app.gchr_think_cnt[gchr_idx] < 6 && (app.gchr_think_cnt[gchr_idx] & 1) == 0) {
                app.gchr_flg[gchr_idx] |= 32;
            }
            if (app.gchr_think_cnt[gchr_idx] == 0) {
                app.gchr_flg[gchr_idx] |= 16;
            }
        }
    }

    /// <summary>
    /// Returns false when the tile under pixel (x,y) has an attribute in
    /// atrWlk[KEY_DIR_7]..atrWlk[3], the same range map_fal_chk treats as a drop. Any other tile
    /// returns true.
    /// </summary>
    private bool nul_floor_chk(GameLib app, int x, int y) {
        int n;
        int xx = x / 60;
        int yy = y / 60;

        n = app.map_data[xx][yy] & 4095;
        if (n >= app.atrWlk[KEY_DIR_7] && n <= app.atrWlk[3]) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Finds a live move type 5 character (a moving platform) under a probe point. The probe is at
    /// gchr_idx's horizontal centre plus ofsx, and either its top plus ofsy or, for ofsy &gt;= 0,
    /// one step above its bottom edge plus ofsy. It returns that platform's index or -1.
    /// </summary>
    private int mov_flo_dis_chk(GameLib app, int gchr_idx, int ofsx, int ofsy) {
        int chk;
        int tx = app.gchr_x[gchr_idx] + app.gchr_atr_size_x[gchr_idx] / 2 + ofsx;
        int ty;
        int yo = -1;
        if (ofsy < 0) {
            ty = app.gchr_y[gchr_idx] + ofsy;
        } else {
            // yo is the bottom edge only in the ofsy >= 0 case. With ofsy < 0 it stays -1, which
            // passes the player's depth checks for any platform at a non-negative y.
            ty = app.gchr_y[gchr_idx] + (app.gchr_atr_size_y[gchr_idx] - 60 / cel_move_cnt) + ofsy;
            yo = app.gchr_y[gchr_idx]+app.gchr_atr_size_y[gchr_idx];
        }
        for (chk = app.eveChrCnt - 1; chk >= 0; chk--) {
            if (app.gchr_move_type[chk] != 5)
                continue;
            if (!gchr_chk_life(app, chk))
                continue;

            if (app.plyIdx == gchr_idx) {
                int wk = app.gchr_atr_size_x[chk];
                int hk = app.gchr_atr_size_y[chk];

                if (tx >= app.gchr_x[chk] && tx <= (app.gchr_x[chk] + wk)) {
                    if (ty >= app.gchr_y[chk] && ty <= (app.gchr_y[chk] + hk)) {
                        // For the main player the bottom edge may hang at most three steps below
                        // the platform's bottom when now_mov_flg is 0, and at most one step
                        // otherwise.
                        if (app.now_mov_flg == 0) {
                            if (yo <= app.gchr_y[chk] + hk + 60 / cel_move_cnt * 3)
                                return chk;
                        } else {
                            if (yo <= app.gchr_y[chk] + hk + 60 / cel_move_cnt)
                                return chk;
                        }
                    }
                }
            } else if (app.lif_thw_flg == 0) {
                int _wk = app.gchr_atr_size_x[chk];
                int _hk = app.gchr_atr_size_y[chk];

                if (tx >= app.gchr_x[chk] && tx <= (app.gchr_x[chk] + _wk)) {
                    if (gchr_idx == app.plyIdx || gchr_idx == app.ply_sub_num) {
                        // With zero offsets the probe is tested one step lower when it is in the
                        // platform's upper half. It is tested one step higher, against a band
                        // reaching two steps past the half, when it is in the lower half.
                        if (ofsy == 0 && ofsx == 0) {
                            if (ty <= app.gchr_y[chk] + _hk / 2) {
                                if ((ty + 60 / cel_move_cnt) >= app.gchr_y[chk] && (ty + 60 / cel_move_cnt) <= (app.gchr_y[chk] + _hk))
                                    return chk;
                                continue;
                            } else if ((ty - 60 / cel_move_cnt) >= app.gchr_y[chk] && (ty - 60 / cel_move_cnt) <= (app.gchr_y[chk] + _hk / 2 + 60 / cel_move_cnt * 2)) {
                                return chk;
                            }
                        } else {
                            if ((ty + 60 / cel_move_cnt) >= app.gchr_y[chk] && (ty + 60 / cel_move_cnt) <= (app.gchr_y[chk] + _hk)) {
                                return chk;
                            }
                        }
                        continue;
                    }
                    // Other characters need the probe moved one step down to fall inside the
                    // platform's height, with both ends inclusive.
                    if ((ty + 60 / cel_move_cnt) < app.gchr_y[chk] || (ty + 60 / cel_move_cnt) >(app.gchr_y[chk] + _hk))
                        continue;
                    return chk;
                }
            } else if (app.gchr_char_type[gchr_idx] == 0) {
                int __wk = app.gchr_atr_size_x[chk];
                int __hk = app.gchr_atr_size_y[chk];

                // While lif_thw_flg is set, only char type 0 is tested, and strictly inside the
                // box.
                if (tx > app.gchr_x[chk] && tx < (app.gchr_x[chk] + __wk)) {
                    if (ty > app.gchr_y[chk] && ty < (app.gchr_y[chk] + __hk)) {
                        return chk;
                    }
                }
            }
            else {
                // Any other character while lif_thw_flg is set returns -1 at the first live
                // platform without testing it.
                return -1;
            }
        }
        return chk;
    }

    /// <summary>
    /// Returns 1 when the character should fall. That requires both the cell under its centre and
    /// the cell at three quarters of its height to lie in the atrWlk[KEY_DIR_7]..atrWlk[3] range,
    /// and no cobweb at the centre cell. The menu state and ply_ent_flg suppress falling.
    /// </summary>
    private int map_fal_chk(GameLib app, int gchr_idx) {
        if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0)
            return 0;

        int x = (app.gchr_x[gchr_idx]+app.gchr_atr_size_x[gchr_idx]/2)/60;
        int y = (app.gchr_y[gchr_idx]+app.gchr_atr_size_y[gchr_idx]/2)/60;
        int n = map_hit_get(app,gchr_idx, x, y, 0);
        if (n >= app.atrWlk[KEY_DIR_7] && n <= app.atrWlk[3]) {
            // Both samples share column x. For example, y=100 and height 60 give row (130)/60=2 at
            // the centre and (145)/60=2 at three quarters.
            int _y = (app.gchr_y[gchr_idx] + app.gchr_atr_size_y[gchr_idx] * 3 / 4) / 60;
            int _n = map_hit_get(app, gchr_idx, x, _y, 0);
            if (!(_n >= app.atrWlk[KEY_DIR_7] && _n <= app.atrWlk[3])) {
                return 0;
            }
            if (cobweb_pos_chk(app, x * 60, y * 60) != -1)
                return 0;
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Returns how far gchr_idx may move this frame. mod 0 probes the box centre after moving spd
    /// along gchr_move_muki. Other mods probe the midpoint of the leading edge along gchr_muki and
    /// clamp movement to the cell boundary.
    /// </summary>
    private int mov_srp_chk(GameLib app, int gchr_idx, int spd, int mod) {
        int wk;
        int x, y;
        int x2, y2;
        int map;
        int m;

        if (mod != 0) {
            m = app.gchr_muki[gchr_idx];
        } else {
            m = app.gchr_move_muki[gchr_idx];
        };
        x = muki_pos_get2(app, 0, app.gchr_x[gchr_idx], (sbyte)m, spd);
        y = muki_pos_get2(app, 1, app.gchr_y[gchr_idx], (sbyte)m, spd);
        // The -1 and +1 nudges for the listed directions move the sampled pixel just inside before
        // the centre is taken.
        if (mod == 0) {
            switch (m) {
                case 1:
                case 5:
                case 4:
                    y--;
                    break;
            }

            switch (m) {
                case 2:
                case 5:
                case 6:
                    x--;
                    break;
            }

            if (m == 4) {
                x++;
            }

            x2 = x + app.gchr_atr_size_x[gchr_idx] / 2;
            y2 = y + app.gchr_atr_size_y[gchr_idx] / 2;
        } else {
            if ((m & 1) == 0) {
                y += app.gchr_atr_size_y[gchr_idx] / 2;
            } else {
                x += app.gchr_atr_size_x[gchr_idx] / 2;
            }

            if (m == 0) {
                x += app.gchr_atr_size_x[gchr_idx] - 1;
            }

            if (m == 3) {
                y += app.gchr_atr_size_y[gchr_idx] - 1;
            }
            x2 = x;
            y2 = y;
        }
        
        x2 /= 60;
        y2 /= 60;
        // 8447 is the attribute mask used here instead of the 4095 used elsewhere in this class.
        map = app.map_data[x2][y2] & 8447;
        if (mod == 0) {
            // In mod 0, tiles in atrWlk[3]..atrWlk[5] (exclusive of atrWlk[3]) allow full speed;
            // anything else falls through to half speed.
            if (map > app.atrWlk[3] && (map <= app.atrWlk[5])) {
                return spd;
            }
        } else {
            if (map > app.atrWlk[3]) {
                if ((m & 1) == 0) {
                    // Even directions measure on x and odd ones on y. wk is the distance back to
                    // the current cell's lower edge, and for directions 0 and 3 it becomes the
                    // distance forward to the next edge. For example, gchr_x=130 gives wk 10, or
                    // 50 for direction 0. An aligned position gives 0.
                    wk = app.gchr_x[gchr_idx] / 60 * 60 - app.gchr_x[gchr_idx];
                } else {
                    wk = app.gchr_y[gchr_idx] / 60 * 60 - app.gchr_y[gchr_idx];
                }
                if (wk < 0) {
                    wk *= -1;
                }
                if (m == 0 || m == 3) {
                    if (wk > 0) {
                        wk = 60 - wk;
                    }
                }
                return wk;
            }
            return spd;
        }
        return spd / 2;
    }

    /// <summary>
    /// Returns pos-60 when gchr_idx moves along this axis (odd direction for x, even for y) and pos is
    /// past its origin. Otherwise returns 0, which callers read as no correction.
    /// </summary>
    private int bos_correc_pos(GameLib app, int gchr_idx, int cod, int pos) {
        int ret = 0;

        if (cod == 0) {
            if ((app.gchr_move_muki[gchr_idx] & 1) == 1) {
                if ((pos - app.gchr_x[gchr_idx]) > 0) {
                    // For example, pos 150 with gchr_x 100 and an odd direction returns 90.
                    ret = pos - 60;
                }
            }
        } else if (cod == 1) {
            if ((app.gchr_move_muki[gchr_idx] & 1) == 0) {
                if ((pos - app.gchr_y[gchr_idx]) > 0) {
                    ret = pos - 60;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Samples the tile height under the four corners into gchr_height[gchr_idx][0..3]. Corners off the
    /// map keep their previous values.
    /// </summary>
    private void chr_height_set(GameLib app, int gchr_idx) {
        int i;
        int x, y;

        // A character with the SYS_KEY_BUTTON_MOVE_END bit keeps its stored heights untouched.
        if ((app.gchr_flg2[gchr_idx] & SYS_KEY_BUTTON_MOVE_END) != 0)
            return;

        int w = app.gchr_atr_size_x[gchr_idx] - 1;
        int h = app.gchr_atr_size_y[gchr_idx] - 1;
        for (i = 0; i < 4; i++) {
            x = app.gchr_object_x[gchr_idx];
            y = app.gchr_object_y[gchr_idx];

            switch (i) {
                case 1:
                    x += w;
                    break;
                case 2:
                    y += h;
                    break;
                case 3:
                    x += w;
                    y += h;
                    break;
            }

            int map_x = x / 60;
            int map_y = y / 60;

            if (map_x < 0 || map_x >= app.map_size_x) {
                continue;
            }
            if (map_y < 0 || map_y >= app.map_size_y) {
                continue;
            }

            // The corner indices follow the same 0..3 layout that chr_throw_chk_sub and
            // chr_hit_chk_sub read from gchr_height.
            app.gchr_height[gchr_idx][i] = (sbyte)(app.map_dat_height[map_x][map_y] & KEY_DIR_1);

        }
    }

    /// <summary>
    /// Sums map_flo_max_tbl[map][0..pla-1] when mod is 0. Any other mod, or pla 0, returns 0.
    /// </summary>
    private int get_map_item_num2(GameLib app, int map, int pla, int mod) {
        int i;
        int ret;

        ret = 0;
        for (i = 0; i < pla; i++) {
            if (mod == 0) {
                ret += map_flo_max_tbl[map][i];
            }
        }

        return ret;
    }

    /// <summary>
    /// scr_hensu holds a slot table of saved characters. The count is at 3736, and each slot has a
    /// character index at 3780+i, x at 3740+i, y at 3760+i, image at 3800+i and direction at
    /// 3820+i, for up to KEY_DIR_6 slots. Only the index column and the count are cleared here.
    /// </summary>
    private void sp_chr_init(GameLib app) {
        for (int i = 0; i < KEY_DIR_6; i++) {
            app.scr_hensu[3780 + i] = 0;
        }
        app.scr_hensu[3736] = 0;
    }

    /// <summary>
    /// If gchr_idx already has a slot, its saved position, image and direction are copied back onto
    /// the character. Otherwise a new slot is appended from its current state, as long as fewer
    /// than KEY_DIR_6 slots are in use.
    /// </summary>
    private void sp_chr_req(GameLib app, int gchr_idx) {
        int i, sp_cnt;
        int new_pos = 0;

        sp_cnt = app.scr_hensu[3736];
        for (i = 0; i < sp_cnt; i++) {
            new_pos = i;
            if (app.scr_hensu[3780 + new_pos] == gchr_idx) {
                // Both the draw position and the object position receive the saved coordinates.
                // Image and direction keep only their low byte.
                app.gchr_x[gchr_idx] = app.gchr_object_x[gchr_idx] = app.scr_hensu[3740 + new_pos];
                app.gchr_y[gchr_idx] = app.gchr_object_y[gchr_idx] = app.scr_hensu[3760 + new_pos];
                app.gchr_image_num[gchr_idx] = (sbyte)(app.scr_hensu[3800 + new_pos] & 0xff);
                app.gchr_move_muki[gchr_idx] = app.gchr_muki[gchr_idx] = (sbyte)(app.scr_hensu[3820 + new_pos] & 0xff);
                break;
            }
        }

        if (i == sp_cnt && i < KEY_DIR_6) {
            new_pos = i;
            app.scr_hensu[3780 + new_pos] = (short)gchr_idx;
            app.scr_hensu[3740 + new_pos] = app.gchr_object_x[gchr_idx];
            app.scr_hensu[3760 + new_pos] = app.gchr_object_y[gchr_idx];
            app.scr_hensu[3800 + new_pos] = (short)(app.gchr_image_num[gchr_idx] & 0xff);
            app.scr_hensu[3820 + new_pos] = (short)(app.gchr_muki[gchr_idx] & 0xff);
            app.scr_hensu[3736]++;
        }
    }

    /// <summary>
    /// Returns gchr_idx's slot number or -1. A slot holding index 0 is passed over, so character 0
    /// never matches here, although sp_chr_req can still register and restore it.
    /// </summary>
    private int sp_chr_idx_get(GameLib app, int gchr_idx) {
        int i, sp_cnt;
        int idx = -1;

        sp_cnt = app.scr_hensu[3736];
        for (i = 0; i < sp_cnt; i++) {
            int tmp = app.scr_hensu[3780 + i];
            if (tmp == 0) {
                continue;
            } else if (tmp == gchr_idx) {
                idx = i;
                break;
            }
        }

        return idx;
    }

    /// <summary>
    /// Refreshes an existing slot from the character's current gchr position, image and direction.
    /// Characters without a slot are left unrecorded.
    /// </summary>
    private void sp_chr_hensu_set(GameLib app, int gchr_idx) {
        int idx = sp_chr_idx_get(app, gchr_idx);

        if (idx >= 0) {
            app.scr_hensu[3740 + idx] = app.gchr_x[gchr_idx];
            app.scr_hensu[3760 + idx] = app.gchr_y[gchr_idx];
            app.scr_hensu[3800 + idx] = (short)(app.gchr_image_num[gchr_idx] & 0xff);
            app.scr_hensu[3820 + idx] = (short)(app.gchr_muki[gchr_idx] & 0xff);
        }
    }
}
