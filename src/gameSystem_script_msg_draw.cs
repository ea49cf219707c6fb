/*
 * Draws the on-screen script message: a speaker name plate, up to three lines of text revealed a
 * few characters at a time, a backup copy of the previous message shown above choice buttons, shop
 * or inn money headers, and a page-wait cursor. The game's GameLib `app` holds all of this state,
 * and it is read and written every frame. scr_msg_draw runs down scr_msg_draw_chk; when it reaches
 * zero, the text gathered in now_scr_msg is handed to msg_rireki_set and then cleared. Script
 * commands set flags and variables through scr_flg_set and scr_hensu_set. These limit writes to
 * protected index ranges, and some writes also update ride maps, analytics, trophies or saves.
 * Helpers parse parenthesised move parameters, clamp variables from a table, and pack colour, bold
 * and centring bits for _code_drawString.
 */
using System.Text;

public partial class gameSystem { 
    /// <summary>
    /// Twelve entries, all created with 0xffffff by fill_tbl; scr_name_draw indexes it with
    /// name_win_idx directly below 11 and uses entry 11 for any index other than 110.
    /// </summary>
    private int[]					 chr_name_col = fill_tbl(12, 0xffffff);	// name plate colour: speakers 0..10, 11 the others
    // shop greeting line by shop (scr_hensu[250], one per item_shop_tbl bit): inn, buy, sell, other (none known)
    private string[,]		shop_sel_msg_tbl = fill_tbl2(32, new string[] { "", "", "", "" });
    /// <summary>
    /// English greeting table, read instead of shop_sel_msg_tbl when japan is false; both are
    /// indexed [scr_hensu[250], shop_kind], so scr_hensu[250] must stay within 0..31.
    /// </summary>
    private string[,]		e_shop_sel_msg_tbl = fill_tbl2(32, new string[] { "", "", "", "" });
    /// <summary>
    /// hensu_min_max_chk reads Length / 3 whole triples, so a trailing partial triple is ignored
    /// and an empty table leaves every value unclamped.
    /// </summary>
    private short[]			hensu_min_max_chk_tbl = new short[0];	// (variable, min, max) triples (none known)
    /// <summary>
    /// Static, so one value is shared by every gameSystem; scr_hensu_set stores it on index 3998
    /// and uses it and resets it to 0 on index 3999.
    /// </summary>
    private static int		code_analytics_value;
    /// <summary>
    /// Draws the speaker plate and name only while name_win_cod is not 999 and no blocking effect
    /// or effect backlog is in progress, and also records the name for the message history.
    /// </summary>
    private void scr_name_draw(gameSystem.GameLib app) {
        int scr_x = -this.screen_ofx;
        // The plate sits at the screen's left edge, measured up from the bottom of the 480-pixel
        // base height plus the vertical screen offset.
        int scr_y = 480 + this.screen_ofy - KEY_DIR_ANA_ALL3;
        if (app.name_win_cod != 999) {
            // The low seven bits of efe_draw_flg hold the effect mode; modes 1, 2 and 3 hide the
            // plate unless mov_next_flg is set, while bit 128 is masked off and has no effect
            // here.
            if (app.efe_draw_flg == 0 || app.mov_next_flg || ((app.efe_draw_flg & 127) != 2 && (app.efe_draw_flg & 127) != 3 && (app.efe_draw_flg & 127) != 1)) {
                // Draws only when pending effect requests do not exceed tefe_lock_cnt, or when the
                // game phase equals KEY_DIR_MAX.
                if (this.shared_data.effect_req_cnt <= (int)app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX) {
                    name_window_draw(app, scr_x, scr_y, 0, 0);
                    setFont(0, KEY_DIR_18);
                    int name_x = scr_x + KEY_DIR_6 + 4;
                    int y = scr_y + 8;
                    // Speakers 0..10 take their own colour, index 110 is drawn in pure red
                    // (16711680 is 0xFF0000), and every other index takes entry 11.
                    if (app.name_win_idx < 11) {
                        this.__setColor(app, this.chr_name_col[(int)app.name_win_idx]);
                    } else {
                        if (app.name_win_idx == 110) {
                            this.__setColor(app, 16711680);
                        } else {
                            this.__setColor(app, this.chr_name_col[11]);
                        }
                    }
                    this.setShadowColor(app, 0);
                    this.drawString_sub(app, get_chr_name(app, (int)app.name_win_idx), name_x, y, 8);
                    // Slot 0 of the pending history text gets the speaker name, but it is blanked
                    // when the name equals keep_scr_name, so a repeated speaker leaves the slot
                    // empty.
                    app.now_scr_msg[0] = get_chr_name(app, (int)app.name_win_idx);
                    if (app.now_scr_msg[0].Equals(app.keep_scr_name)) {
                        app.now_scr_msg[0] = string.Empty;
                    }
                    // The name uses the KEY_DIR_18 font, so the KEY_DIR_10 font is set back
                    // afterwards for whatever is drawn next.
                    this.setFont(0, KEY_DIR_10);
                }
            }
        }
    }
    /// <summary>
    /// Draws one frame of the message window: the position is worked out first, then choice buttons
    /// or backup lines, then the current lines up to the revealed length, then the wait cursor, and
    /// last the history countdown.
    /// </summary>
    private void scr_msg_draw(gameSystem.GameLib app)
    {
        int add_y = 0;
        int csr_add_y = 0;
        int def_x = KEY_DIR_11;
        int ofs_y = KEY_DIR_10;
        this.msg_show_flg = 4;
        app.scr_msg_draw_cnt++;
        // Clears the four line markers every frame; a draw check of 100 or more also blanks the
        // pending and saved history text.
        for (int i = 0; i < 4; i++)
        {
            app.scr_keep_msg_line[i] = 0;
            if (app.scr_msg_draw_chk >= 100)
            {
                app.now_scr_msg[i] = string.Empty;
                app.save_now_scr_msg[i] = string.Empty;
            }
        }
        setFont(0, KEY_DIR_18);
        // The up flag and user x are saved here because the restore below overwrites them only
        // while positions are computed; they are put back after the layout, but scr_msg_user_y is
        // not.
        sbyte scr_msg_up_flg = app.scr_msg_up_flg;
        int scr_msg_user_x = app.scr_msg_user_x;
        // Matches the frame where wait just went from 1 to 0 outside a shop or inn plate state 1,
        // with a message present; the backup position is then used so the old message redraws
        // where it was.
        if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1)
        {
            app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
            app.scr_msg_user_x = app.bk_scr_msg_user_x;
            app.scr_msg_user_y = app.bk_scr_msg_user_y;
        }
        // A raised window moves text up by 10 when uin_cnt_max is 2, otherwise by KEY_DIR_6.
        if (app.scr_msg_up_flg != 0)
        {
            if (app.uin_cnt_max == 2)
            {
                ofs_y -= 10;
            }
            else
            {
                ofs_y -= KEY_DIR_6;
            }
        }
        int msg_x = def_x;
        int base_y = 480 + this.screen_ofy + ofs_y + add_y;
        int top_y = base_y;
        int sel_msg_y = base_y;
        int scr_y = base_y;
        int line_pitch = KEY_DIR_30;
        int row_pitch = line_pitch;
        int add_x = 0;
        int pitch_add = 0;
        // Choice mode: backup lines use their own raised offset in scr_y, while buttons start at
        // top_y 195 when there are two of them (uin_cnt_copy / 2 == 2), otherwise 180, spaced 80
        // apart.
        if (app.scr_msg_wait == 2)
        {
            int bk_ofs_y = KEY_DIR_10;
            if (app.bk_scr_msg_up_flg != 0)
            {
                bk_ofs_y -= KEY_DIR_6;
            }
            scr_y = 480 + this.screen_ofy + bk_ofs_y + add_y;
            if (app.uin_cnt_copy / 2 == 2)
            {
                top_y = 195;
            }
            else
            {
                top_y = 180;
            }
            row_pitch = 80;
        }
        else
        {
            // A non-negative user x places the text at a script-given position; otherwise text-box
            // mode uses top_y 248 when scr_msg_line is 1 and 226 otherwise, with the smaller font.
            if (app.scr_msg_user_x >= 0)
            {
                msg_x = app.scr_msg_user_x;
                top_y = 480 + this.screen_ofy + app.scr_msg_user_y;
            }
            else
            {
                if (app.scr_tbox_msg_flg != 0)
                {
                    if (app.scr_msg_line == 1)
                    {
                        top_y = 248;
                    }
                    else
                    {
                        top_y = 226;
                    }
                    setFont(0, KEY_DIR_10);
                }
            }
        }
        app.scr_msg_up_flg = scr_msg_up_flg;
        app.scr_msg_user_x = scr_msg_user_x;
        // Set to 9999 while backup lines are drawn, then reset to 1 before the current lines, and
        // raised by one after each current line.
        app.scr_keep_msg_idx2 = 9999;
        // Choices are drawn only when the selected entry's third uin_posi value is nonzero.
        if (app.scr_msg_wait == 2 && app.uin_posi[(int)app.sel_idx][2] != 0)
        {
            // Rows are picked by icon_row below: row 1 for scr_hensu[303] of 0 or 1, row 3 for
            // those when scr_hensu[287] is also set, and row 2 for 303 equal to 3; row 2 holds two
            // icons, the others three.
            int[][] icon_tbl = new int[][]
            {
                new int[] { -1, -1, -1 },
                new int[] { 399, 400, 401 },
                new int[] { 441, 401 },
                new int[] { 402, 403, 404 }
            };
            // Shop header: scr_hensu[303] equal to 3 means coins, read from variable 255; any
            // other value means gold, read from 308. Label and unit text follow the japan flag.
            if (app.scr_msg_shop_msg_flg != 0)
            {
                setFont(0, KEY_DIR_10);
                this.__setColor(app, 16759296);
                this.setShadowColor(app, 0);
                bool coin = app.scr_hensu[303] == 3;
                string label;
                string unit;
                if (japan)
                {
                    label = coin ? "所持コイン" : "所持金";
                    unit = coin ? "枚" : "ＧＯＬＤ";
                }
                else
                {
                    label = coin ? "Coins: " : "Gold: ";
                    unit = coin ? " " : string.Empty;
                }
                this.drawString_sub(app, label, 639, 9, 8);
                this.__setColor(app, 16777215);
                draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, coin ? 255 : 308), 1, 842, 9, 1, 8, KEY_DIR_2);
                this.__setColor(app, 16759296);
                this.drawString_sub(app, unit, coin ? 865 : 863, 9, 8);
                setFont(0, KEY_DIR_18);
            }
            else
            {
                // Without a shop or inn plate, a gradient dims the screen; normal mode covers 480
                // plus twice screen_ofy in height, while text-box mode covers the full
                // screen_height.
                if (app.yad_plate_flg == 0)
                {
                    if (app.scr_tbox_msg_flg == 0)
                    {
                        fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, 480 + this.screen_ofy + this.screen_ofy, 127, 0, KEY_DIR_16, KEY_DIR_16, 0);
                    }
                    else
                    {
                        fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 127, 0, KEY_DIR_16, KEY_DIR_16, 0);
                    }
                }
            }
            // The inn plate shows gold from variable 308 at the same header position as the shop
            // header.
            if (app.yad_plate_flg != 0)
            {
                this.__setColor(app, 16777215);
                this.setShadowColor(app, 0);
                setFont(0, KEY_DIR_10);
                this.setShadowColor(app, 0);
                this.__setColor(app, 16759296);
                this.drawString_sub(app, japan ? "所持金" : "Gold: ", 639, 9, 8);
                this.__setColor(app, 16777215);
                draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2);
                this.__setColor(app, 16759296);
                this.drawString_sub(app, japan ? "ＧＯＬＤ" : string.Empty, 863, 9, 8);
                setFont(0, KEY_DIR_18);
            }
            // Centres the buttons 200 apart around x 505: with uin_cnt_copy 4 there are two
            // buttons, btn_x is 305 and they sit at 305 and 505; with 6 there are three, at 205,
            // 405 and 605.
            int btn_x = 405 - (app.uin_cnt_copy / 2 - 1) * 100;
            for (int i = 0; i < app.uin_cnt_copy / 2; i++)
            {
                // Buy, sell and coin shops draw icon buttons instead of windows; only the selected
                // one gets the pulsing colour from icade_col_par_get, and each uses key id 14 + i.
                if (app.scr_msg_shop_msg_flg == 1 && (app.scr_hensu[303] == 0 || app.scr_hensu[303] == 1 || app.scr_hensu[303] == 3))
                {
                    int col_par = 100;
                    int icon_row = 0;
                    if (i == (int)app.sel_idx)
                    {
                        col_par = icade_col_par_get();
                    }
                    if (app.scr_hensu[303] == 0 || app.scr_hensu[303] == 1)
                    {
                        icon_row = 1;
                        if (app.scr_hensu[287] != 0)
                        {
                            icon_row = 3;
                        }
                    }
                    if (app.scr_hensu[303] == 3)
                    {
                        icon_row = 2;
                    }
                    draw_menu_icon_button(app, icon_tbl[icon_row][i], btn_x + i * 200, 175, 100, 14 + i, 100, col_par, 0, 0, 0, 0);
                    continue;
                }
                // Other choices are window strips; the selected one adds state bit 1048576 while
                // scr_msg_sel_wait is positive, otherwise 16384.
                int stateno = USER_KEY_BUTTON_MAX;
                if (i == (int)app.sel_idx)
                {
                    if (app.scr_msg_sel_wait > 0)
                    {
                        stateno |= 1048576;
                    }
                    else
                    {
                        stateno |= 16384;
                    }
                }
                this.window_draw(app, -this.screen_ofx, top_y - 10 + i * row_pitch, this.screen_width, KEY_SENSOR_INIT, stateno, 11, 100);
                // Touch areas are registered only while the history view is off, 4 pixels above
                // each strip and 62 high, with the same key ids 14 + i.
                if (app.rireki_disp_flg == 0)
                {
                    sys_key_req(14 + i, -this.screen_ofx, top_y - 10 + i * row_pitch - 4, this.screen_width, 62, 1, 2);
                }
            }
            // Redraws the up to three backup lines above the choices; uin_cnt_max is zeroed around
            // each draw call and then restored.
            if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && app.scr_tbox_msg_flg == 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (app.bk_scr_msg[i] != null && app.bk_scr_msg[i].Length > 0)
                    {
                        short uin_cnt_max = app.uin_cnt_max;
                        app.uin_cnt_max = 0;
                        // cur_msg_len is set before every _code_drawString call, from the tag-free
                        // text, and grows by KEY_DIR_31 when the tagged line contains "%C7".
                        app.cur_msg_len = (short)get_str_width(app.bk_a_msg[i]);
                        if (app.bk_scr_msg[i].IndexOf("%C7") >= 0)
                        {
                            app.cur_msg_len += KEY_DIR_31;
                        }
                        // When the font differs from KEY_DIR_18, the size difference is added to
                        // the line pitch; it is never reset within the frame, so later lines keep
                        // it.
                        if (this.font_size != KEY_DIR_18)
                        {
                            pitch_add = this.font_size - KEY_DIR_18;
                        }
                        this._code_drawString(app, app.bk_scr_msg[i], 0, 65535, msg_x, scr_y + i * (line_pitch + pitch_add), 0, 65533, 0, 0);
                        app.uin_cnt_max = uin_cnt_max;
                    }
                }
            }
            this.shared_data.sys_window_flg |= KEY_DIR_18;
        }
        else
        {
            // Wait state 5 skips the window flag and any backup redraw.
            if (app.scr_msg_wait != 5)
            {
                this.shared_data.sys_window_flg |= 1;
                // Same condition as the position restore above; the backup voice flag is swapped
                // in for these draws, the live one is restored after, and the backup is cleared to
                // 0.
                if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1)
                {
                    int scr_voice_req_flg = (int)app.scr_voice_req_flg;
                    app.scr_voice_req_flg = app.scr_voice_req_flg_bk;
                    for (int i = 0; i < 3; i++)
                    {
                        if (app.bk_scr_msg[i] != null && app.bk_scr_msg[i].Length > 0)
                        {
                            app.cur_msg_len = (short)get_str_width(app.bk_a_msg[i]);
                            if (app.bk_scr_msg[i].IndexOf("%C7") >= 0)
                            {
                                app.cur_msg_len += KEY_DIR_31;
                            }
                            if (this.font_size != KEY_DIR_18)
                            {
                                pitch_add = this.font_size - KEY_DIR_18;
                             }
                            this._code_drawString(app, app.bk_scr_msg[i], 0, 65535, msg_x, top_y + i * (row_pitch + pitch_add), 0, 65533, 0, 0);
                        }
                    }
                    app.scr_voice_req_flg = (short)scr_voice_req_flg;
                    app.scr_voice_req_flg_bk = 0;
                }
            }
        }
        // Characters revealed so far. passed_len is the total length of the lines already passed.
        int put_chr = app.scr_msg_put_cnt / 6;		// 6 units a character (scr_go_sub)
        int passed_len = 0;
        app.scr_keep_msg_idx2 = 1;
        int full_lines = 0;
        int drawn_lines = 0;
        for (int i = 0; i < 3 && i <= app.scr_msg_line; i++)
        {
            if (i == 0 || put_chr > passed_len)
            {
                drawn_lines++;
                int draw_len = put_chr - passed_len;
                if (draw_len >= app.scr_msg_cnt[i])
                {
                    draw_len = (int)app.scr_msg_cnt[i];
                    full_lines++;
                }
                if (i == 0 && (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5))
                {
                    int shop_kind;
                    if (app.yad_plate_flg != 0)
                    {
                        shop_kind = 0;
                    }
                    else
                    {
                        if (app.scr_hensu[303] == 0)
                        {
                            shop_kind = 1;
                        }
                        else
                        {
                            if (app.scr_hensu[303] == 1)
                            {
                                shop_kind = 2;
                            }
                            else
                            {
                                shop_kind = 3;
                            }
                        }
                    }
                    if (japan)
                    {
                        this._code_drawString(app, this.shop_sel_msg_tbl[(int)app.scr_hensu[250], shop_kind], 0, 65535, msg_x, sel_msg_y, 0, 65535, 0, 0);
                    }
                    else
                    {
                        this._code_drawString(app, this.e_shop_sel_msg_tbl[(int)app.scr_hensu[250], shop_kind], 0, 65535, msg_x, sel_msg_y, 0, 65535, 0, 0);
                    }
                }

                app.cur_msg_len = (short)get_str_width(app.a_msg[i].ToString());
                if (app.scr_msg[i].IndexOf("%C7") >= 0) {
                    app.cur_msg_len += KEY_DIR_31;
                }
                    
                // In choice mode the current lines keep the fixed pitch of 80 and do not take a
                // font-size adjustment.
                if (this.font_size != KEY_DIR_18 && app.scr_msg_wait != 2)
                {
                    pitch_add = this.font_size - KEY_DIR_18;
                }
                
                this._code_drawString(app, app.scr_msg[i], 0, 65535, msg_x + add_x, top_y + i * (row_pitch + pitch_add), 0, draw_len, 0, 0);
                
                passed_len += (int)app.scr_msg_cnt[i];
                put_chr = app.scr_msg_put_cnt / 6;
                app.scr_keep_msg_idx2 += 1;
            }
            // Once all text is revealed, a draw check above 4 is cut to 4 if it is below 900, or
            // if every drawn line is full. Example: 950 with all lines full becomes 4, so the
            // history commit follows within four frames.
            if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max && ((app.scr_msg_draw_chk >= 0 && app.scr_msg_draw_chk < 900) || full_lines == drawn_lines) && app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 4)
            {
                app.scr_msg_draw_chk = 4;
            }
        }
        // The page cursor shows only in wait state 1 with scr_hensu[7] zero, effects permitting,
        // no pending move, and the whole message revealed.
        if (app.scr_msg_wait == 1 && app.scr_hensu[7] == 0 && (app.efe_draw_flg == 0 || (app.msg_null_flg == 0 && (app.efe_draw_flg & 128) != 0) || ((app.efe_draw_flg & 128) != 0 && (int)app.efe_draw_key_wait == 2)) && !app.mov_next_flg && app.scr_msg_put_cnt == app.scr_msg_cnt_max)
        {
            if (app.scr_tbox_msg_flg == 0)
            {
                // sysTim / 4 % 5 makes the cursor bob by 0..4 pixels, changing every four ticks.
                this.draw_ptn(app, 225, 894 + this.screen_ofx, 480 + this.screen_ofy + 104 + csr_add_y - KEY_DIR_SC_UP + app.sysTim / 4 % 5);
            }
            else
            {
                this.draw_ptn(app, 225, 790, 328 + app.sysTim / 4 % 5);
            }
        }
        mes_chr_make_chk(app);
        // Counts the draw check down once per frame; at zero, the pending text is copied into
        // save_now_scr_msg before msg_rireki_set runs, and only after that are both arrays and the
        // draw counters cleared.
        if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0)
        {
            app.scr_msg_draw_chk -= 1;
            if (app.scr_msg_draw_chk == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    app.save_now_scr_msg[i] = app.now_scr_msg[i];
                }
                this.msg_rireki_set(app);
                for (int i = 0; i < 4; i++)
                {
                    app.save_now_scr_msg[i] = string.Empty;
                    app.now_scr_msg[i] = string.Empty;
                }
                app.scr_msg_draw_flg_cnt = 0;
                app.scr_msg_draw_flg_cnt_max = 0;
            }
        }
        setFont(0, KEY_DIR_10);
    }
    /// <summary>
    /// Resets the tag counters, then passes each line up to scr_msg_line through _code_drawString
    /// at scr_msg_x and scr_msg_y, one fontHeight apart, with 65534 as the length argument.
    /// </summary>
    private void scr_msg_code_set(gameSystem.GameLib app)
    {
        app.mes_fuki_cnt = 0;
        app.mes_flg_cnt = (app.mes_hen_cnt = (app.mes_befe_cnt = (app.item_set_cnt = (app.item_clr_cnt = (app.top_msg_set_cnt = (app.tefe_set_cnt = 0))))));
        for (int i = 0; i < 3; i++)
        {
            if (i > (int)app.scr_msg_line)
            {
                return;
            }
            app.cur_msg_len = (short)get_str_width(app.a_msg[i].ToString());
            if (app.scr_msg[i].IndexOf("%C7") >= 0)
            {
                app.cur_msg_len += KEY_DIR_31;
            }
            this._code_drawString(app, app.scr_msg[i], 0, 65535, (int)app.scr_msg_x, app.scr_msg_y + i * (int)app.fontHeight, 0, 65534, 0, 0);
        }
    }
    /// <summary>
    /// Runs only for flags 500..514 that changed and now hold 2 or 3; if all fifteen then hold 2 or
    /// 3, one analytics event and trophy KEY_DIR_15 are sent, and this repeats on any later such
    /// change.
    /// </summary>
    private void scr_flg_set_analytics_achivement_chk(gameSystem.GameLib app, int idx, int fmem)
    {
        int now_val = (int)(app.scr_flg[idx] & 255);
        if (now_val == fmem || idx < 500 || idx > 514)
        {
            return;
        }
        if (now_val != 2 && now_val != 3)
        {
            return;
        }
        bool all_set = true;
        for (int i = 500; i <= 514; i++)
        {
            if ((int)app.scr_flg[i] != 2 && (int)app.scr_flg[i] != 3)
            {
                all_set = false;
                break;
            }
        }
        if (all_set)
        {
            analytics_send_idx(app, KEY_DIR_16, 1L);
            this.scr_trophy_set(app, 0, KEY_DIR_15);
        }
    }

    /// <summary>
    /// Writes only inside KEY_DIR_ANA_ALL4..599, at KEY_DIR_13, or while unprotect is on; data is
    /// stored as sbyte, so 255 is stored as -1 and read back through &amp; 255 as 255.
    /// </summary>
    private void scr_flg_set(gameSystem.GameLib app, int idx, int data)
    {
        if (idx >= KEY_DIR_ANA_ALL4 && idx <= 599 || idx == KEY_DIR_13 || app.scr_unprotect_flg == 1)
        {
            int old_val = (int)(app.scr_flg[idx] & 255);
            app.scr_flg[idx] = (sbyte)data;
            // Flags 65, 54 and 58 update ride maps 3, 1 and 2; setting 65 to 1 also sets flag
            // KEY_DIR_17 to 2. Flag 62 set to 2 while scr_hensu[299] is at most 2 is undone at
            // once: it is reset to 0, flag 58 and ride map 2 are cleared, and flag KEY_DIR_23
            // becomes 2.
            if (idx != 62)
            {
                 {
                    if (idx == 65)
                    {
                        this.world_flg_ride_map_set(app, 3, data);
                        if (data == 1)
                        {
                            app.scr_flg[KEY_DIR_17] = 2;
                        }
                    }
                    else
                    {
                        if (idx == 54)
                        {
                            this.world_flg_ride_map_set(app, 1, data);
                        }
                        else
                        {
                            if (idx == 58)
                            {
                                this.world_flg_ride_map_set(app, 2, data);
                            }
                        }
                    }
                }
            }
            else
            {
                if ((int)app.scr_flg[62] == 2 && app.scr_hensu[299] <= 2)
                {
                    app.air_ship_ofy = KEY_DIR_4;
                    app.scr_flg[62] = 0;
                    app.scr_flg[KEY_DIR_23] = 2;
                    app.scr_flg[58] = 0;
                    this.world_flg_ride_map_set(app, 2, 0);
                }
            }
            // The achievement check gets the value from before the write, so it fires only on a
            // real change.
            this.scr_flg_set_analytics_achivement_chk(app, idx, old_val);
        }
    }
    private void scr_hensu_set_analytics_achivement_chk(gameSystem.GameLib app, int idx, int hmem)
    {
        int now_val = (int)app.scr_hensu[idx];
        if (now_val == hmem)
        {
            return;
        }
    }
    /// <summary>
    /// Some indices are commands rather than storage: 3998 stages an analytics value and 3999 sends
    /// it (value 0 becomes 1) and then records a check point; 3996 stages a trophy number and 3997
    /// awards it; 9999 sets unprotect. Each pair needs its staging call first.
    /// </summary>
    private void scr_hensu_set(gameSystem.GameLib app, int idx, int data)
    {
        if (idx == 3998)
        {
            code_analytics_value = data;
        }
        else
        {
            if (idx == 3999)
            {
                if (data != 0)
                {
                    if (code_analytics_value == 0)
                    {
                        code_analytics_value = 1;
                    }
                    analytics_send_idx(app, data, (long)code_analytics_value);
                    code_analytics_value = 0;
                }
                analytics_check_point(app, data);
            }
            else
            {
                if (idx == 3996)
                {
                    code_trophy_num = data;
                }
                else
                {
                    if (idx == 3997)
                    {
                        this.scr_trophy_set(app, code_trophy_num, data);
                    }
                    else
                    {
                        // A reward-video request also stores the value, without the range check
                        // below.
                        if (isRequestRewardBasedVideo(idx, data))
                        {
                            if (ChartboostMain.GetInstance() != null)
                            {
                                ChartboostMain.GetInstance().RequestRewardBasedVideoDraw();
                            }
                            app.scr_hensu[idx] = (short)data;
                        }
                        else
                        {
                            if (idx == 9999)
                            {
                                app.scr_unprotect_flg = (sbyte)data;
                            }
                            else
                            {
                                // Stored values are cast to short, so 70000 becomes 70000 - 65536
                                // = 4464.
                                if (idx >= KEY_DIR_4 && idx <= 268 || app.scr_unprotect_flg == 1)
                                {
                                    int old_val = (int)app.scr_hensu[idx];
                                    app.scr_hensu[idx] = (short)data;
                                    this.scr_hensu_set_analytics_achivement_chk(app, idx, old_val);
                                    // The first write after flag 229 becomes nonzero sets
                                    // sys_save[70] and saves sys_save once.
                                    if ((int)app.scr_flg[229] != 0 && app.sys_save[70] == 0)
                                    {
                                        app.sys_save[70] = 1;
                                        this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads comma-separated numbers from menustr, starting one character past str_num_idx, until
    /// str_num_get reports ')'. Values at index pmax or higher are read but not stored. For 'V' the
    /// code itself fills slot 0, so the values start at slot 1.
    /// </summary>
    private void scr_eve_move_para_set(gameSystem.GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax)
    {
        int val = 0;
        int para_idx = 0;
        if (cod == 'V')
        {
            app.wk_move_cmd_para[(int)pcnt][(int)idxcnt][para_idx] = (short)cod;
            para_idx++;
            pmax++;
        }
        app.str_num_idx++;
        app.str_end_cod = '\0';
        while (app.str_end_cod != ')')
        {
            val = str_num_get(app, menustr, app.str_num_idx, ",)");
            if (para_idx < pmax)
            {
                switch (cod)
                {
                    case 'E':
                        // Slot 0 holds the effect kind, written on the first value. For kind
                        // KEY_DIR_3, the fourth value also puts bits shifted by 8 and by KEY_DIR_2
                        // into slots 5 and 6; kinds KEY_DIR_SC_UP and 11 put the high byte of
                        // values 2 and 3 there. Example: 0x1234 at index 2 gives slot 5 0x12, and
                        // slot 2 keeps 0x34.
                        if (para_idx == 3 && (int)app.wk_move_efe_para[(int)pcnt][0] == KEY_DIR_3)
                        {
                            app.wk_move_efe_para[(int)pcnt][5] = (sbyte)(val >> 8 & 255);
                            app.wk_move_efe_para[(int)pcnt][6] = (sbyte)(val >> KEY_DIR_2 & 255);
                        }
                        else
                        {
                            if ((int)app.wk_move_efe_para[(int)pcnt][0] == KEY_DIR_SC_UP || (int)app.wk_move_efe_para[(int)pcnt][0] == 11)
                            {
                                if (para_idx == 2)
                                {
                                    app.wk_move_efe_para[(int)pcnt][5] = (sbyte)(val >> 8 & 255);
                                }
                                else
                                {
                                    if (para_idx == 3)
                                    {
                                        app.wk_move_efe_para[(int)pcnt][6] = (sbyte)(val >> 8 & 255);
                                    }
                                }
                            }
                        }
                        app.wk_move_efe_para[(int)pcnt][para_idx] = (sbyte)val;
                        break;
                    case 'D':
                    case 'F':
                    case 'U':
                        app.wk_move_fset_para[(int)pcnt][(int)idxcnt][para_idx] = (short)val;
                        break;
                    case 'H':
                        app.wk_move_hset_para[(int)pcnt][(int)idxcnt][para_idx] = (short)val;
                        break;
                    case 'V':
                        // With slot 0 taken by 'V', only the first value, at index 1, is kept.
                        if (para_idx < 2)
                        {
                            app.wk_move_cmd_para[(int)pcnt][(int)idxcnt][para_idx] = (short)val;
                        }
                        break;
                } 
            }
            para_idx++;
        }
        // The end code is read again from cp_str at the current index, and the index moves past
        // it.
        app.str_end_cod = cp_str[app.str_num_idx];
        app.str_num_idx++;
        // 'D' and 'U' append 0 or 1 after the last value read, at index para_idx. That index counts
        // discarded values too, so the row needs room past pmax.
        switch (cod)
        {
            case 'D':
                app.wk_move_fset_para[(int)pcnt][(int)idxcnt][(int)para_idx] = 0;
                return;
            case 'U':
                app.wk_move_fset_para[(int)pcnt][(int)idxcnt][(int)para_idx] = 1;
                return;
            default:
                return;
        }
    }
    /// <summary>
    /// Clamps hiki to the min and max of the first triple whose variable equals hikisu. Example:
    /// triple (5, 0, 99) turns 120 into 99 and -3 into 0; without a match the value is returned
    /// unchanged.
    /// </summary>
    private int hensu_min_max_chk(int hikisu, int hiki)
    {
        int tbl_cnt = this.hensu_min_max_chk_tbl.Length / 3;
        for (int i = 0; i < tbl_cnt; i++)
        {
            if ((int)this.hensu_min_max_chk_tbl[i * 3 + 0] == hikisu)
            {
                if ((int)this.hensu_min_max_chk_tbl[i * 3 + 1] > hiki)
                {
                    hiki = (int)this.hensu_min_max_chk_tbl[i * 3 + 1];
                }
                else
                {
                    if ((int)this.hensu_min_max_chk_tbl[i * 3 + 2] < hiki)
                    {
                        hiki = (int)this.hensu_min_max_chk_tbl[i * 3 + 2];
                    }
                }
                break;
            }
        }
        return hiki;
    }
    /// <summary>
    /// del_com_str splits base_str into width text and tag-free text; the width drives cur_msg_len.
    /// The tag-free text is drawn at full length with packed bold, colour (at most 9) and centre
    /// bits, and the saved colour and outline colour are restored afterwards.
    /// </summary>
    private int _code_drawString2(gameSystem.GameLib app, string base_str, int x, int y, int col_num, int cen_flg, int bold_num)
    {
        StringBuilder sb_huti = new StringBuilder();
        StringBuilder sb_without_tag = new StringBuilder();
        int now_col = this.shared_data.now_col;
        int huti_col = app.huti_col;
        if (col_num > 9)
        {
            col_num = 9;
        }
        del_com_str(app, sb_huti, sb_without_tag, base_str);
        app.cur_msg_len = (short)this.get_str_width(sb_huti.ToString());
        if (base_str.IndexOf("%C7") >= 0)
        {
            app.cur_msg_len += KEY_DIR_31; 
        }

        int ret = this._code_drawString(app, sb_without_tag.ToString(), 0, 65535, x, y, bold_num << KEY_DIR_SC_UP | col_num << 8 | (cen_flg & 1), 65535, 0, 0);
        __setColor(app, now_col);
        setHutiColor(app, huti_col);
        return ret;
    }
    
    /// <summary>
    /// Packs the flags like _code_drawString2 and adds bit 0 of put_flg shifted by KEY_DIR_1; only
    /// the low bit of cen_flg counts, so 3 acts as 1.
    /// </summary>
    private int get_put_flg(int cen_flg, int col_num = 0, int bold_num = 0, int put_flg = 0)
    {
        return (put_flg & 1) << KEY_DIR_1 | bold_num << KEY_DIR_SC_UP | col_num << 8 | (cen_flg & 1);
    }

}
