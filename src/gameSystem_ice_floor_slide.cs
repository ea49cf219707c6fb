/*
 * Gameplay helpers that work on a shared GameLib state, most of them reading and writing its
 * numbered scr_hensu and scr_flg slots. They cover a per-call slide step for a character standing
 * on a map's configured tile pattern, skill cost calculation, equipment-slot repair, stat sums,
 * gold and counter updates, the status and play-time panel, a quick-save copy, and script setup
 * and operand decoding. The slide step works out a vector with mov_hit_chk and stores it per midx
 * in mov_yuka_x/mov_yuka_y. Later calls add that vector to the character's object position until
 * the slide is blocked or the tile is left. chr_soubi_keep must snapshot equipment before
 * ijyou_soubi_chk can restore from it, and scr_init must fill scr_label from markers in scr_data
 * before get_scr_code can resolve label references; set_scr_work writes the two-byte layout that
 * get_scr_code reads back.
 */
using UnityEngine;

public partial class gameSystem
{

    // weapon type by character 0..12 (none known: 0)
    private sbyte[] chr_soubi_wep_tbl = new sbyte[13];




    /// <summary>
    /// Runs one slide step for character cidx using slide slot midx; nothing at all happens while
    /// the KEY_DIR_18 bit of mnuFlg is set.
    /// </summary>
    private void ice_yuka_mov_chk_sub(gameSystem.GameLib app, int cidx, int midx)
    {
        if ((app.mnuFlg & gameSystem.KEY_DIR_18) == 0)
        {
            int put_cod;
            int w2;
            int w3;
            int vx;
            int vy;
            int i;
            int j;
            int st;
            // cs_no is one cell of 60 units, so cs_no / 2 = 30 offsets the probe to the
            // character's centre and the rounding below snaps to multiples of 60.
            int cs_no = 60;
            // While scr_hensu[299] is 2 or less the routine returns here, which also stops an
            // already stored vector from being applied.
            if (app.scr_hensu[299] <= 2)
            {
                return;
            }
            int mi = this.gctrl_map_png_idx_get(app);
            // put_cod is the tile pattern under the character's centre on the layer given by
            // KyukaTbl[mi][1]; KyukaTbl[mi][0] is the pattern compared against it.
            put_cod = this.map_ptn_no_get(app, app.gchr_x[cidx] + cs_no / 2, app.gchr_y[cidx] + cs_no / 2, this.KyukaTbl[mi][1]);
            vx = 0;
            vy = 0;
            i = 0;
            j = 0;
            st = 0;
            // The block is entered when the map's pattern is not -1 or a vector is still stored,
            // so a running slide can be ended below once the character is off the pattern.
            if (this.KyukaTbl[mi][0] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
            {
                // st, j and i are all 0 at this point, so besides an exact tile match this test
                // also passes whenever KyukaTbl[mi][0] is 0.
                if (put_cod == this.KyukaTbl[mi][0] || st == this.KyukaTbl[mi][0] || j == this.KyukaTbl[mi][0] || i == this.KyukaTbl[mi][0])
                {
                    vx = (vy = 0);
                    // route_ctrl_init(1) and ply_next_pos_init run on every step taken on the
                    // tile, before the vector is chosen.
                    GSYS.route_ctrl_init(1);
                    this.ply_next_pos_init(app);
                    // Direction codes map to vectors: 0 is +x, 1 is -y, 2 is -x, 3 is +y, 4 is
                    // +x-y, 5 is -x-y, 6 is -x+y and 7 is +x+y; any other code leaves the vector
                    // at 0,0.
                    if (app.gchr_move_muki[cidx] == 0)
                    {
                        vx = cs_no;
                        vy = 0;
                    }
                    else if (app.gchr_move_muki[cidx] == 1)
                    {
                        vx = 0;
                        vy = -cs_no;
                    }
                    else if (app.gchr_move_muki[cidx] == 2)
                    {
                        vx = -cs_no;
                        vy = 0;
                    }
                    else if (app.gchr_move_muki[cidx] == 3)
                    {
                        vx = 0;
                        vy = cs_no;
                    }
                    else if (app.gchr_move_muki[cidx] == 4)
                    {
                        vx = cs_no;
                        vy = -cs_no;
                    }
                    else if (app.gchr_move_muki[cidx] == 7)
                    {
                        vx = cs_no;
                        vy = cs_no;
                    }
                    else if (app.gchr_move_muki[cidx] == 5)
                    {
                        vx = -cs_no;
                        vy = -cs_no;
                    }
                    else if (app.gchr_move_muki[cidx] == 6)
                    {
                        vx = -cs_no;
                        vy = cs_no;
                    }
                    w2 = 0;
                    i = 0;
                    // Tries the full vector, then shorter ones, until a free target is found; if
                    // cel_move_cnt is zero or negative the loop never runs and w2 stays 0, so the
                    // full vector is accepted unchecked.
                    for (; i < (int)cel_move_cnt; i++)
                    {
                        w2 = this.mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + vx), (short)(app.gchr_y[cidx] + vy), app.gchr_move_muki[cidx], 0);
                        // A hit result at or above atrWlk[1], or with bit 8192 set, counts as
                        // blocked; anything lower is walkable and ends the search with w2 = 0.
                        if (w2 >= (int)app.atrWlk[1] || ((int)w2 & 8192) != 0)
                        {
                            w2 = 1;
                        }
                        else
                        {
                            w2 = 0;
                            break;
                        }
                        if (w2 != 0)
                        {
                            // Each blocked try moves every nonzero axis one step of 60 /
                            // cel_move_cnt toward zero: with cel_move_cnt 6 a blocked 60 becomes
                            // 50, then 40. After cel_move_cnt blocked tries the last shortened
                            // vector is never tested, so w2 stays 1.
                            if (vx != 0)
                            {
                                if (vx > 0)
                                {
                                    vx -= 60 / (int)cel_move_cnt;
                                }
                                else
                                {
                                    vx += 60 / (int)cel_move_cnt;
                                }
                            }
                            if (vy != 0)
                            {
                                if (vy > 0)
                                {
                                    vy -= 60 / (int)cel_move_cnt;
                                }
                                else
                                {
                                    vy += 60 / (int)cel_move_cnt;
                                }
                            }
                        }
                    }
                    // A blocked diagonal gets a second chance as a straight slide: a single x step
                    // is tested first, and a single y step only if x is also blocked.
                    if (w2 != 0 && app.gchr_move_muki[cidx] >= 4 && app.gchr_move_muki[cidx] <= 7)
                    {
                        w2 = 0;
                        // For each diagonal, w3 and st are one step of 60 / cel_move_cnt with the
                        // diagonal's x and y signs, j is the straight code for its y sign (1 or 3)
                        // and i the straight code for its x sign (0 or 2).
                        if (app.gchr_move_muki[cidx] == 4)
                        {
                            vx = cs_no;
                            vy = -cs_no;
                            w3 = 60 / (int)cel_move_cnt;
                            st = -(60 / (int)cel_move_cnt);
                            j = 1;
                            i = 0;
                        }
                        else if (app.gchr_move_muki[cidx] == 7)
                        {
                            vx = cs_no;
                            vy = cs_no;
                            w3 = 60 / (int)cel_move_cnt;
                            st = 60 / (int)cel_move_cnt;
                            j = 3;
                            i = 0;
                        }
                        else if (app.gchr_move_muki[cidx] == 5)
                        {
                            vx = -cs_no;
                            vy = -cs_no;
                            w3 = -(60 / (int)cel_move_cnt);
                            st = -(60 / (int)cel_move_cnt);
                            j = 1;
                            i = 2;
                        }
                        else
                        {
                            vx = -cs_no;
                            vy = cs_no;
                            w3 = -(60 / (int)cel_move_cnt);
                            st = 60 / (int)cel_move_cnt;
                            j = 3;
                            i = 2;
                        }
                        // If the x step is free the direction becomes i and vy is dropped, so the
                        // slide continues along x only.
                        w2 = this.mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + w3), app.gchr_y[cidx], app.gchr_move_muki[cidx], 0);
                        if (w2 >= (int)app.atrWlk[1] || ((int)w2 & 8192) != 0)
                        {
                            // If only the y step is free the direction becomes j and vx is
                            // dropped; if both are blocked w2 stays 1 and the slide stops.
                            w2 = this.mov_hit_chk(app, cidx, app.gchr_x[cidx], (short)(app.gchr_y[cidx] + st), app.gchr_move_muki[cidx], 0);
                            if (w2 >= (int)app.atrWlk[1] || ((int)w2 & 8192) != 0)
                            {
                                w2 = 1;
                            }
                            else
                            {
                                w2 = 0;
                                app.gchr_move_muki[cidx] = (sbyte)j;
                                vx = 0;
                            }
                        }
                        else
                        {
                            w2 = 0;
                            app.gchr_move_muki[cidx] = (sbyte)i;
                            vy = 0;
                        }
                        // The straight vector chosen above is shortened by the same rules as the
                        // first loop.
                        if (w2 == 0)
                        {
                            i = 0;
                            for (; i < (int)cel_move_cnt; i++)
                            {
                                w2 = this.mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + vx), (short)(app.gchr_y[cidx] + vy), app.gchr_move_muki[cidx], 0);
                                if (w2 >= (int)app.atrWlk[1] || ((int)w2 & 8192) != 0)
                                {
                                    w2 = 1;
                                }
                                else
                                {
                                    w2 = 0;
                                    break;
                                }
                                if (w2 != 0)
                                {
                                    if (vx != 0)
                                    {
                                        if (vx > 0)
                                        {
                                            vx -= 60 / (int)cel_move_cnt;
                                        }
                                        else
                                        {
                                            vx += 60 / (int)cel_move_cnt;
                                        }
                                    }
                                    if (vy != 0)
                                    {
                                        if (vy > 0)
                                        {
                                            vy -= 60 / (int)cel_move_cnt;
                                        }
                                        else
                                        {
                                            vy += 60 / (int)cel_move_cnt;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Success stores the vector for midx so later calls keep applying it. Failure
                    // ends the slide by clearing route_key_wait, the stored vector and flag bits
                    // 2048 and 64 (2112 combined).
                    if (w2 == 0)
                    {
                        app.mov_yuka_x[midx] = (short)vx;
                        app.mov_yuka_y[midx] = (short)vy;
                    }
                    else
                    {
                        GSYS.route_key_wait = 0;
                        app.mov_yuka_x[midx] = (app.mov_yuka_y[midx] = 0);
                        app.gchr_flg[cidx] &= ~2112;
                    }
                }
                else if ((app.gchr_flg[cidx] & 2048) != 0)
                {
                    // Off the matching tile while bit 2048 is still set, the slide ends and
                    // ply_old_x/ply_old_y take the current object position.
                    app.mov_yuka_x[midx] = (app.mov_yuka_y[midx] = 0);
                    app.gchr_flg[cidx] &= ~2112;
                    app.ply_old_x = app.gchr_object_x[cidx];
                    app.ply_old_y = app.gchr_object_y[cidx];
                }
            }
            // The stored vector is added on every call unless bit 1024 is set, even on calls where
            // it was not recomputed.
            if ((app.gchr_flg[cidx] & 1024) == 0)
            {
                if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
                {
                    app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
                    app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
                    // Straight slides are rounded to the nearest multiple of 60 on x for codes 0
                    // and 2 and on y for 1 and 3, using (v + 30) / 60 * 60: 150 becomes 180 and
                    // 140 becomes 120, so a shortened step under half a cell is undone. Diagonals
                    // are not rounded, and integer division truncates toward zero for negative
                    // values.
                    if ((int)app.gchr_move_muki[cidx] == 0 || (int)app.gchr_move_muki[cidx] == 2)
                    {
                        app.gchr_object_x[cidx] = (short)((int)(app.gchr_object_x[cidx] + cs_no / 2) / cs_no * cs_no);
                    }
                    else if ((int)app.gchr_move_muki[cidx] == 1 || (int)app.gchr_move_muki[cidx] == 3)
                    {
                        app.gchr_object_y[cidx] = (short)((int)(app.gchr_object_y[cidx] + cs_no / 2) / cs_no * cs_no);
                    }
                    // Bits 2048 and 64 are set while moving, and this is what lets the off-tile
                    // branch above detect the slide and end it.
                    app.gchr_flg[cidx] |= 2112;
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                }
            }
        }
    }

    /// <summary>
    /// Returns a skill's cost after equipment and battle modifiers, or, when sp is -1, the
    /// character's current pool instead.
    /// </summary>
    private int ace_shouhi_sp_get(gameSystem.GameLib app, int idx, int sp, int skl_idx)
    {
        // sp == -1 is a query. In battle it reads the live SP, or BP for skills 72..113. Outside
        // battle it reads scr_hensu[410 + scr_hensu[1050 + idx]], the same slot chr_para_get mode
        // 7 reads for that character number.
        if (sp == -1)
        {
            if (app.battle_flg)
            {
                sp = (int)app.btl_chr_sp_write[idx];
                if (skl_idx >= 72 && skl_idx < 114)
                {
                    sp = (int)app.btl_chr_bp_write[idx];
                }
            }
            else
            {
                sp = (int)app.scr_hensu[410 + (int)app.scr_hensu[1050 + idx]];
            }
            return sp;
        }
        // Skills 114..146, and any skill while otomon_zukan_flg is set, keep the given cost and
        // skip the 999 cap.
        if ((skl_idx >= 114 && skl_idx < 147) || app.otomon_zukan_flg)
        {
            return sp;
        }
        // Skills 72..113, and skills 147 and up whose btl_com_dat_get is 9, apply the percentage
        // from soubi_kouka_chk code 1 as a reduction: cost 40 with a value of 25 becomes 40 -
        // 40*25/100 = 30 using integer division.
        if ((skl_idx >= 72 && skl_idx < 114) || (skl_idx >= 147 && this.btl_com_dat_get(app, skl_idx) == 9))
        {
            sp -= sp * this.soubi_kouka_chk(app, idx, 1) / 100;
            if (app.battle_flg)
            {
                // While ouen_flg is set, skills whose skill_data_tbl column 2 is 9 or more cost
                // half, or a quarter with ouen_flg2, so 30 becomes 15 or 7.
                if ((int)this.skill_data_tbl[skl_idx][2] >= 9 && app.ouen_flg)
                {
                    if (app.ouen_flg2)
                    {
                        sp /= 4;
                    }
                    else
                    {
                        sp /= 2;
                    }
                }
                // On this path the negative clamp and the btl_flg_chk zero-cost check only run in
                // battle.
                if (sp < 0)
                {
                    sp = 0;
                }
                else if (this.btl_flg_chk(app, idx, 150994944, 3) != 0)
                {
                    sp = 0;
                }
            }
        }
        else if (skl_idx < 72 || (skl_idx >= 147 && this.btl_com_dat_get(app, skl_idx) == 2))
        {
            // Skills below 72, and skills 147 and up whose command is 2, apply three percentages
            // in turn, each to the running value: cost 100 with +20 (code 99), -10 (code 135) and
            // -50 (code 63) gives 120, then 108, then 54.
            sp += sp * this.soubi_kouka_chk(app, idx, 99) / 100;
            sp -= sp * this.soubi_kouka_chk(app, idx, 135) / 100;
            sp -= sp * this.soubi_kouka_chk(app, idx, 63) / 100;
            if (app.battle_flg && (int)this.skill_data_tbl[skl_idx][2] >= 9 && app.ouen_flg)
            {
                if (app.ouen_flg2)
                {
                    sp /= 4;
                }
                else
                {
                    sp /= 2;
                }
            }
            // Column 1 of skill_data_tbl selects which equipment effect makes the skill free: the
            // value 1 checks code 154, and the value 2 checks code 155.
            if ((int)this.skill_data_tbl[skl_idx][1] == 1)
            {
                if (this.soubi_kouka_chk(app, idx, 154) != 0)
                {
                    sp = 0;
                }
            }
            else if ((int)this.skill_data_tbl[skl_idx][1] == 2 && this.soubi_kouka_chk(app, idx, 155) != 0)
            {
                sp = 0;
            }
            // Unlike the other path, this clamp and the btl_flg_chk check also run outside battle.
            if (sp < 0)
            {
                sp = 0;
            }
            else if (this.btl_flg_chk(app, idx, 83886080, 3) != 0)
            {
                sp = 0;
            }
        }
        // Skills 147 and up with any other command value reach this point unchanged apart from the
        // cap.
        if (sp > 999)
        {
            sp = 999;
        }
        return sp;
    }

    /// <summary>
    /// Reads chr_soubi_wep_tbl for chr; because the table has 13 entries, a chr outside 0..12
    /// throws IndexOutOfRangeException.
    /// </summary>
    private int get_wep_type(gameSystem.GameLib app, int chr, int mode)
    {
        return (int)this.chr_soubi_wep_tbl[chr];
    }

    /// <summary>
    /// Draws h:m:s with fields at fixed offsets left of x, digits 19 apart: hours at x-114, a
    /// separator at x-95, minutes at x-57, a separator at x-38 and seconds at x. With mode 0 and x
    /// = 10, x becomes 180, so hours sit at 66 and seconds at 180. hour == -1 replaces every field
    /// with dashes, which are full-width when japan is set.
    /// </summary>
    private void time_draw(gameSystem.GameLib app, int x, int y, int mode, int hour, int minute, int second)
    {
        // Mode 0 draws its own 212 by 54 window and moves x 170 to the right so the fields land
        // inside it; other modes draw only the text.
        if (mode == 0)
        {
            this.window_draw(app, x, y, 212, 54, 1024, 0, 100);
            x += 170;
        }
        this.__setColor(app, 16777215);
        if (hour == -1)
        {
            if (gameSystem.japan)
            {
                // Dashes step leftward from each field's position, 19 apart: three for hours
                // (x-114, x-133, x-152) and two for minutes.
                for (int i = 0; i < 3; i++)
                {
                    this.drawString_sub(app, "－", x - 114 - i * 19, y + 14, 8);
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    this.drawString_sub(app, "-", x - 114 - i * 19, y + 14, 8);
                }
            }
        }
        else
        {
            this.draw_kazu_str_sub(app, hour, 1, x - 114, y + 14, 1, 8, 19);
        }
        if (gameSystem.japan)
        {
            this.drawString_sub(app, "：", x - 95, y + 14, 8);
            if (hour == -1)
            {
                for (int i = 0; i < 2; i++)
                {
                    this.drawString_sub(app, "－", x - 57 - i * 19, y + 14, 8);
                }
            }
            else
            {
                this.draw_kazu_str_sub(app, minute, 2, x - 57, y + 14, 1, 8, 19);
            }
            this.drawString_sub(app, "：", x - 38, y + 14, 8);
        }
        else
        {
            this.drawString_sub(app, ": ", x - 95, y + 14, 8);
            if (hour == -1)
            {
                for (int i = 0; i < 2; i++)
                {
                    this.drawString_sub(app, "-", x - 57 - i * 19, y + 14, 8);
                }
            }
            else
            {
                this.draw_kazu_str_sub(app, minute, 2, x - 57, y + 14, 1, 8, 19);
            }
            this.drawString_sub(app, ": ", x - 38, y + 14, 8);
            if (hour == -1)
            {
                for (int i = 0; i < 2; i++)
                {
                    this.drawString_sub(app, "-", x - i * 19, y + 14, 8);
                }
            }
            else
            {
                this.draw_kazu_str_sub(app, second, 2, x, y + 14, 1, 8, 19);
            }
        }
        // Seconds, or their dashes, are drawn here for both language settings.
        if (hour == -1)
        {
            if (gameSystem.japan)
            {
                for (int i = 0; i < 2; i++)
                {
                    this.drawString_sub(app, "－", x - i * 19, y + 14, 8);
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    this.drawString_sub(app, "-", x - i * 19, y + 14, 8);
                }
            }
        }
        else
        {
            this.draw_kazu_str_sub(app, second, 2, x, y + 14, 1, 8, 19);
        }
    }

    /// <summary>
    /// Draws the status panel: a 227 by 102 window with its top-left at (x-104, y-12), three icon
    /// patterns and three numbers in rows, and a separate play-time box.
    /// </summary>
    private void time_gold_draw(gameSystem.GameLib app, int x, int y)
    {
        int go;
        int mi;
        int can_exp = 0;
        int can_exp_w = 0;
        this.window_draw(app, x - 104, y - 12, 227, 102, 16, 0, 100);
        this.__setColor(app, 16777215);
        this.setShadowColor(app, 0);
        if (!app.battle_flg)
        {
            // The third row (y+56) shows kakin_dat_get; in battle btl_shouhi_agp_num is added to
            // it.
            this.draw_kazu_str_sub(app, this.kakin_dat_get(app), 1, x - 14 + 95, y + 28 + 28, 1, 8, 19);
        }
        else
        {
            this.draw_kazu_str_sub(app, this.kakin_dat_get(app) + app.btl_shouhi_agp_num, 1, x - 14 + 95, y + 28 + 28, 1, 8, 19);
        }
        // x - 14 + 95 - 180 + 17 works out to x - 82, so icons sit at column x-82 in rows y-4,
        // y+24 and y+54, while the numbers use column x+81. When japan is not set, the third icon
        // is drawn 2 lower through draw_ptn_sub.
        this.draw_ptn(app, 292, x - 14 + 95 - 180 + 17, y - 4);
        this.draw_ptn(app, 332, x - 14 + 95 - 180 + 17, y - 4 + 28);
        if (gameSystem.japan)
        {
            this.draw_ptn(app, 293, x - 14 + 95 - 180 + 17, y + 26 + 28);
        }
        else
        {
            this.draw_ptn_sub(app, 293, x - 14 + 95 - 180 + 17, y + 26 + 28 + 2, 90, 90, 0);
        }
        this.__setColor(app, 16777215);
        // Row y shows the 32-bit value at scr_hensu 308, the same value hen_gold_add updates; row
        // y+28 shows scr_hensu 255.
        this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 308), 1, x - 14 + 95, y, 1, 8, 19);
        this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 255), 1, x - 14 + 95, y + 28, 1, 8, 19);
        // Game time arrives in milliseconds and is split into hours, minutes and seconds, so
        // 3,723,000 ms gives 1, 2 and 3; hours are not capped.
        long all_sec = this.now_get_game_time(app);
        all_sec /= 1000L;
        go = (int)(all_sec / 3600L);
        all_sec %= 3600L;
        mi = (int)(all_sec / 60L);
        all_sec %= 60L;

        int mid_pos_w = 0;
        // menu_act_time slides the time box: a positive t gives the offset 10 - t (not below 0),
        // squared and times 4, so t = 7 gives 3*3*4 = 36 and the box moves from x 10 to -26. At t
        // of 10 or more it rests at 10. A negative t is squared the same way, so -3 also gives 36.
        if (app.menu_act_time > 0)
        {
            mid_pos_w = 10 - app.menu_act_time;
            if (mid_pos_w < 0)
            {
                mid_pos_w = 0;
            }
        }
        else if (app.menu_act_time < 0)
        {
            mid_pos_w = (int)app.menu_act_time;
            if (mid_pos_w > 0)
            {
                mid_pos_w = 0;
            }
        }
        mid_pos_w *= mid_pos_w;

        mid_pos_w *= 4;

        // The time box uses fixed screen coordinates (x of 10 minus the offset, y of 454)
        // regardless of x and y; can_exp and can_exp_w add nothing.
        this.time_draw(app, 10 - mid_pos_w + can_exp, 0 + 458 + can_exp_w + 8 - 12, 0, go, mi, (int)all_sec);
    }

    /// <summary>
    /// Repairs slots for entries 0..5 whose value is outside the range of its group: the 514 group
    /// must be 100..199, the 522 group 200..249, and the 530, 466 and 594 groups 250..338. A bad
    /// value is replaced by the matching keep table entry if that is in range, otherwise by -1.
    /// </summary>
    private void ijyou_soubi_chk(gameSystem.GameLib app)
    {
        for (int i = 0; i < 6; i++)
        {
            // A negative value is never changed. Example: 514 holding 205 while keep_wep_tbl holds
            // 120 is set back to 120.
            if (app.scr_hensu[514 + i] >= 0)
            {
                if ((int)app.scr_hensu[514 + i] < 100 || (int)app.scr_hensu[514 + i] >= 200)
                {
                    if ((int)app.keep_wep_tbl[i] < 100 || (int)app.keep_wep_tbl[i] >= 200)
                    {
                        app.scr_hensu[514 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[514 + i] = app.keep_wep_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[522 + i] >= 0)
            {
                if ((int)app.scr_hensu[522 + i] < 200 || (int)app.scr_hensu[522 + i] >= 250)
                {
                    if ((int)app.keep_amr_tbl[i] < 200 || (int)app.keep_amr_tbl[i] >= 250)
                    {
                        app.scr_hensu[522 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[522 + i] = app.keep_amr_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[530 + i] >= 0)
            {
                if ((int)app.scr_hensu[530 + i] < 250 || (int)app.scr_hensu[530 + i] >= 339)
                {
                    if ((int)app.keep_ace_tbl[i] < 250 || (int)app.keep_ace_tbl[i] >= 339)
                    {
                        app.scr_hensu[530 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[530 + i] = app.keep_ace_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[466 + i] >= 0)
            {
                if ((int)app.scr_hensu[466 + i] < 250 || (int)app.scr_hensu[466 + i] >= 339)
                {
                    if ((int)app.keep_ace2_tbl[i] < 250 || (int)app.keep_ace2_tbl[i] >= 339)
                    {
                        app.scr_hensu[466 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[466 + i] = app.keep_ace2_tbl[i];
                    }
                }
            }
            if (app.scr_hensu[594 + i] >= 0)
            {
                if ((int)app.scr_hensu[594 + i] < 250 || (int)app.scr_hensu[594 + i] >= 339)
                {
                    if ((int)app.keep_ace3_tbl[i] < 250 || (int)app.keep_ace3_tbl[i] >= 339)
                    {
                        app.scr_hensu[594 + i] = -1;
                    }
                    else
                    {
                        app.scr_hensu[594 + i] = app.keep_ace3_tbl[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snapshots the same 30 slots that ijyou_soubi_chk checks, so it must run first for a restore
    /// to have a source; values are copied as they are, including out-of-range ones.
    /// </summary>
    private void chr_soubi_keep(gameSystem.GameLib app)
    {
        for (int i = 0; i < 6; i++)
        {
            app.keep_wep_tbl[i] = app.scr_hensu[514 + i];
            app.keep_amr_tbl[i] = app.scr_hensu[522 + i];
            app.keep_ace_tbl[i] = app.scr_hensu[530 + i];
            app.keep_ace2_tbl[i] = app.scr_hensu[466 + i];
            app.keep_ace3_tbl[i] = app.scr_hensu[594 + i];
        }
    }

    /// <summary>
    /// Sums one stat for chr from three scr_hensu blocks indexed by character number; modes 0 and 1
    /// add the equipment bonus that modes 2 and 3 leave out.
    /// </summary>
    private int chr_para_get(gameSystem.GameLib app, int chr, int mode)
    {
        int ret = 0;
        if (mode == 6)
        {
            // Modes 6 and 8 read through sint_get2, which takes two slot indexes per value, for
            // example 394+chr and 1115+chr.
            ret = this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr);
        }
        else if (mode == 8)
        {
            ret = this.sint_get2(app, app.scr_hensu, 402 + chr, 1123 + chr) + this.sint_get2(app, app.scr_hensu, 546 + chr, 1131 + chr) + this.sint_get2(app, app.scr_hensu, 722 + chr, 1139 + chr);
        }
        else if (mode == 7)
        {
            // Mode 7 is the single slot 410+chr that ace_shouhi_sp_get also reads outside battle.
            ret = (int)app.scr_hensu[410 + chr];
        }
        else if (mode == 9)
        {
            ret = (int)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
        }
        else if (mode == 0 || mode == 2)
        {
            ret = (int)(app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr]);
            // The weapon bonus is only added when slot 514+chr is 100 or more, so a negative slot
            // adds nothing.
            if (mode == 0 && app.scr_hensu[514 + chr] >= 100)
            {
                ret += this.get_equ_wep_atk(app, chr, 3);
            }
        }
        else if (mode == 1 || mode == 3)
        {
            ret = (int)(app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr]);
            if (mode == 1 && app.scr_hensu[522 + chr] >= 200)
            {
                // The armour table is indexed from 200, so a slot value of 203 reads
                // amr_def_tbl[3].
                ret += (int)this.amr_def_tbl[(int)app.scr_hensu[522 + chr] - 200];
            }
        }
        else if (mode == 4)
        {
            ret = (int)(app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr]);
        }
        else if (mode == 5)
        {
            ret = (int)(app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr]);
        }
        // Modes 6 and 8 cap at 99999, and every other mode caps at 9999, including an unknown mode
        // that returns 0. There is no lower bound, so negative sums pass through.
        if (mode == 2 || mode == 3 || mode == 4 || mode == 5)
        {
            if (ret > 9999)
            {
                ret = 9999;
            }
        }
        else if (mode == 6 || mode == 8)
        {
            if (ret > 99999)
            {
                ret = 99999;
            }
        }
        else if (ret > 9999)
        {
            ret = 9999;
        }
        return ret;
    }

    /// <summary>
    /// Adds one to the count for a place in a four-entry table of (place, count) pairs and records
    /// the place in tbox_map_idx_tbl[tbox_idx].
    /// </summary>
    private void map_item_max_add(gameSystem.GameLib app, int tbox_pla_no, int tbox_idx)
    {
        // -1 selects the current place held in scr_hensu[260].
        if (tbox_pla_no == -1)
        {
            tbox_pla_no = (int)app.scr_hensu[260];
        }
        for (int i = 0; i < 4; i++)
        {
            // The first entry whose place is 0 or already equals this place is used. If all four
            // entries hold other places, nothing is recorded. A place number of 0 cannot be told
            // apart from an unused entry.
            if (app.map_item_max_keep_tbl[i][0] == 0 || (int)app.map_item_max_keep_tbl[i][0] == tbox_pla_no || tbox_pla_no == -1)
            {
                app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
                // The explicit sbyte cast means only place numbers in -128..127 are stored
                // unchanged.
                app.map_item_max_keep_tbl[i][0] = (sbyte)tbox_pla_no;
                app.map_item_max_keep_tbl[i][1] += 1;
                break;
            }
        }
    }

    /// <summary>
    /// Returns the count of the first entry whose place equals sav_pla_no, or 0 when no entry
    /// matches.
    /// </summary>
    private int map_item_max_get(gameSystem.GameLib app, int sav_pla_no)
    {
        int ret = 0;
        for (int i = 0; i < 4; i++)
        {
            if ((int)app.map_item_max_keep_tbl[i][0] == sav_pla_no)
            {
                ret = (int)app.map_item_max_keep_tbl[i][1];
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Adds gold to the 32-bit value at scr_hensu 308, capped at 99,999,999; for spending it also
    /// adds the amount spent to the counter at 1005, capped the same way, and runs trophy_data_chk
    /// on it.
    /// </summary>
    private void hen_gold_add(gameSystem.GameLib app, int gold)
    {
        int set_gold = this.sint_get(app, app.scr_hensu, 308);
        set_gold += gold;
        if (set_gold >= 99999999)
        {
            set_gold = 99999999;
        }
        // Gains do not touch 1005. When spending exceeds the balance, the balance floors at 0 and
        // gold is reset to minus the old balance, so the counter grows only by what was really
        // spent: with 500 held and -800 requested, the balance becomes 0 and the counter gains
        // 500.
        if (gold < 0)
        {
            if (set_gold <= 0)
            {
                set_gold = 0;
                gold = this.sint_get(app, app.scr_hensu, 308) * -1;
            }
            this.sint_add(app, app.scr_hensu, 1005, gold * -1);

            if (this.sint_get(app, app.scr_hensu, 1005) > 99999999)
            {
                this.sint_set(app, app.scr_hensu, 1005, 99999999);
            }

            this.trophy_data_chk(app, 1005);
        }

        this.sint_set(app, app.scr_hensu, 308, set_gold);
    }

    /// <summary>
    /// Sets one bit in the scr_flg field that byte_bit_set addresses with 1331 and 100; the bit
    /// position is mon_num * 2, so consecutive monster numbers are two positions apart.
    /// </summary>
    private void mon_zukan_set(gameSystem.GameLib app, int mon_num, int flg)
    {
        this.byte_bit_set(app, app.scr_flg, 1331, 100, mon_num * 2, 1);
    }

    /// <summary>
    /// Copies the first 2000 flags and 4500 variables into the quick-save buffers, then stores x, y
    /// and muki in slots 294, 295 and 1110 of the copy only; the live scr_hensu keeps its own
    /// values.
    /// </summary>
    private void q_save(gameSystem.GameLib app, int x, int y, int muki)
    {
        int i = 0;
        i = 0;
        for (; i < 2000; i++)
        {
            app.mem_flg_q[i] = app.scr_flg[i];
        }
        i = 0;
        for (; i < 4500; i++)
        {
            app.mem_hensu_q[i] = app.scr_hensu[i];
        }
        app.mem_hensu_q[294] = (short)x;
        app.mem_hensu_q[295] = (short)y;
        app.mem_hensu_q[1110] = (short)muki;
    }

    /// <summary>
    /// Reads the list in scr_hensu 269..274 up to its first negative entry and lowers each listed
    /// character's value at 538 + character to at most 2. For example, the list 3, 0, -1 checks
    /// slots 541 and 538, turning a 5 into 2 and leaving 0 or 1 as they are.
    /// </summary>
    private void narabi_chk(gameSystem.GameLib app)
    {
        int i = 0;
        for (; i < 6; i++)
        {
            if ((int)app.scr_hensu[269 + i] < 0)
            {
                break;
            }
        }
        for (int j = 0; j < i; j++)
        {
            if (app.scr_hensu[538 + (int)app.scr_hensu[269 + j]] >= 2)
            {
                app.scr_hensu[538 + (int)app.scr_hensu[269 + j]] = 2;
            }
        }
    }

    /// <summary>
    /// Resets message, window and per-script state, then scans the first scr_size bytes of scr_data
    /// for label markers to fill scr_label and pick the starting position.
    /// </summary>
    private void scr_init(gameSystem.GameLib app, int datIdx, int scr_size)
    {
        this.scr_msg_clr(app);
        app.uin_cnt_copy = 0;
        app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
        app.scr_idx = -1;
        app.scr_msg_idx_mem = -1;
        app.scr_msg_idx = -1;
        app.scr_msg_wait_cnt = 0;
        app.scr_msg_wait = (app.old_scr_msg_wait = 0);
        app.scr_msg_spd = 0;
        app.mes_fuki_bit = 0;
        app.mes_fuki_cnt = 0;
        app.mes_flg_bit = (app.mes_hen_bit = (app.mes_befe_cnt = (app.item_set_cnt = (app.item_clr_cnt = (app.top_msg_set_cnt = (app.tefe_set_cnt = 0))))));
        app.mes_flg_cnt = (app.mes_hen_cnt = (app.mes_befe_bit = (app.item_set_flg = (app.item_clr_flg = (app.top_msg_set_flg = (app.tefe_set_flg = 0))))));
        app.mes_flg_hen_rnd_bit = (app.mes_flg_hen_rnd_cnt = 0);
        app.mes_medal_flg = 0;
        app.mes_vib_flg = (app.mes_gold_flg = 0);
        app.scr_voice_req_flg_bk = 0;
        app.scr_snd_req_flg = (app.scr_bgm_req_flg = (app.scr_voice_req_flg = 0));
        app.mes_clear_save_flg = 0;
        app.mes_kakin_point_flg = 0;
        int i = 0;
        for (; i < 200; i++)
        {
            app.tefe_lock_tbl[i] = -1;
        }
        app.tefe_lock_cnt = 0;
        i = 0;
        for (; i < 30; i++)
        {
            app.top_msg_tbl[i][0] = 9999;
            app.top_msg[i] = string.Empty;
        }
        app.top_msg_tbl_cnt = 0;
        app.top_msg_flg = 0;
        app.top_msg_id = 0;
        app.mes_worp_flg = 0;
        app.msg_null_flg = 1;
        app.mini_map_wait = 0;
        // txt_spd_chg runs after scr_msg_spd has been zeroed above.
        this.txt_spd_chg(app);

        int scr_len = scr_size;
        i = 0;
        // Label positions are cleared before the scan, so any label absent from this script reads
        // as position 0.
        for (; i < 200; i++)
        {
            app.scr_label[i] = 0;
        }

        i = 0;
        for (; i < 4; i++)
        {
            app.now_scr_msg[i] = string.Empty;
            app.save_now_scr_msg[i] = string.Empty;
            app.scr_keep_msg_line[i] = 0;
        }

        app.scr_keep_msg_idx2 = 0;
        i = 0;
        int j;
        // A label is the byte pair 255, 252 followed by its number, and scr_label gets the
        // position just after that number. Because 252 & 3 is 0, the number is simply the third
        // byte, 0..255: bytes 255, 252, 5 at 10..12 set scr_label[5] = 13. A marker starting in
        // the final three bytes is not found.
        for (; i < scr_len - 3; i++)
        {
            if ((int)(app.scr_data[i] & 255) == 255 && (int)(app.scr_data[i + 1] & 255) == 252)
            {
                j = ((int)app.scr_data[i + 1] & 3) * 256 + (int)(app.scr_data[i + 2] & 255);
                app.scr_label[j] = i + 3;

                // The first label found sets scr_idx and scr_idxw; with no label at all, scr_idx
                // stays -1.
                if (app.scr_idx == -1)
                {
                    app.scr_idxw = (app.scr_idx = i + 3);
                }

                // Jumping past the marker keeps its label-number byte from being read as the start
                // of another marker.
                i += 2;
            }
        }

        app.chrMakChk = false;

        app.mov_next_chk = false;
        app.mov_next_flg = false;

        app.bup_not_clr = false;

        app.ret_cnt = 0;

        // These scr_flg and scr_hensu slots are reset for every script; scr_hensu[278] is set to
        // 9999 rather than 0.
        app.scr_flg[17] = 0;
        app.scr_flg[36] = (app.scr_flg[0] = (app.scr_flg[13] = (app.scr_flg[16] = 0)));
        i = 6;
        for (; i <= 9; i++)
        {
            app.scr_flg[i] = 0;
        }

        app.scr_hensu[0] = 0;
        app.scr_hensu[6] = 0;
        app.scr_hensu[7] = 0;
        app.scr_hensu[278] = 9999;
        app.makParCnt = 0;
        app.set_par_flg = 0;

        app.name_win_cod = 999;
        app.yad_plate_flg = 0;
        app.scr_msg_disp_up_flg = 0;
        app.scr_msg_win_put_flg = 0;
        app.msg_jmp_flg = 0;
        app.msg_if_jyoken = -1;

        app.msg_jmp_x = (app.msg_jmp_y = (app.msg_jmp_muki = -1));

        app.ply_atr_now_eve_set_flg = true;

        app.scr_msg_fuki_cancel_flg = 0;
        app.scr_msg_fuki_pos_x = 0;

        app.scr_hensu[250] = 0;
        app.scr_unprotect_flg = 0;
        app.scr_work32 = 0;

        app.scr_hensu[318] = 0;

        app.data_FlgHalfDrawAlphaWait = 0;

        app.rireki_disp_flg = 0;
        // initScrSub and delete_eve_field_map_tbl run last, after all of the state above has been
        // reset.
        this.initScrSub(app);
        this.delete_eve_field_map_tbl(app);
    }

    /// <summary>
    /// Stores num as two bytes, low byte first, in the layout get_scr_code reads for modes other
    /// than 0; bits above 16 are dropped, so 1000 is stored as 232 and 3 (signed bytes -24 and 3).
    /// </summary>
    private void set_scr_work(gameSystem.GameLib app, int idx, int num)
    {
        app.scr_data[idx] = (sbyte)(num & 255);
        app.scr_data[idx + 1] = (sbyte)(num >> 8 & 255);
    }

    /// <summary>
    /// Decodes a script operand at idx and leaves the raw bytes in app.get_w and app.get_w2, and
    /// any label number in app.get_lidx, for callers to read afterward.
    /// </summary>
    private int get_scr_code(gameSystem.GameLib app, int idx, int mode)
    {
        app.get_w = (int)(app.scr_data[idx] & 255);
        app.get_w2 = (int)(app.scr_data[idx + 1] & 255);
        // Mode 0 returns a single byte: 255 for a label marker, otherwise the first byte, unless
        // that byte is 252..254, in which case it refers to a label and the byte stored at that
        // label is returned.
        if (mode == 0)
        {
            if (app.get_w == 255 && app.get_w2 == 252)
            {
                return 255;
            }
            if (app.get_w != 255 && app.get_w >= 252)
            {
                // A reference uses the low two bits of the first byte as the high part of a 10-bit
                // label number, so 253 followed by 2 gives (1 << 8) + 2 = 258.
                app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                app.get_w = (int)(app.scr_data[app.scr_label[app.get_lidx]] & 255);
            }
        }
        else if (app.get_w != 255 && app.get_w >= 252)
        {
            // Other modes resolve the same kind of reference: mode 2 returns the label's position
            // in scr_data, and the remaining modes read the little-endian 16-bit value stored
            // there.
            app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
            if (mode == 2)
            {
                return app.scr_label[app.get_lidx];
            }
            app.get_w = (int)(app.scr_data[app.scr_label[app.get_lidx]] & 255);
            app.get_w += (int)(app.scr_data[app.scr_label[app.get_lidx] + 1] & 255) << 8;
            app.get_w &= 65535;
        }
        else
        {
            // In these modes a first byte of 255 counts as plain. A plain operand has no label
            // position, so mode 2 returns -1; otherwise the two bytes form a little-endian value,
            // so 232, 3 gives 1000.
            if (mode == 2)
            {
                return -1;
            }
            app.get_w += app.get_w2 << 8;
            app.get_w &= 65535;
        }
        return app.get_w;
    }

    /// <summary>
    /// Returns one script byte as 0..255; the mask turns a stored signed byte such as -24 back into
    /// 232.
    /// </summary>
    private int get_byte_code(gameSystem.GameLib app, int idx)
    {
        return (int)(app.scr_data[idx] & 255);
    }
}
