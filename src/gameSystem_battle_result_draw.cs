public partial class gameSystem
{

	// ビット 0x40 (mnuFlg で 0x40 を消す箇所、char_font_set のエフェクト入力ビット) として使われる値
	public const int USER_KEY_BUTTON_MAX = 64;
	// 属性名 (6 属性、アイコン 75-80 の順)
	private string[] zoku_name_tbl = { "属性１", "属性２", "属性３", "属性４", "属性５", "属性６" };
	private string[] e_zoku_name_tbl = { "Element 1", "Element 2", "Element 3", "Element 4", "Element 5", "Element 6" };
	// 属性ランク 0-98 から次のランクまでに要るポイント: 失われた、どのランクも 1 (0 では上がり続ける)
	private short[] ply_next_skill_lv = fill_tbl(99, (short)1);
	/// <summary>
	/// Draws the battle result screen for one frame and also moves the result animations forward,
	/// applying each finished level-up, skill or rank-up to the party data. The passes run in this
	/// order: header totals, a panel for each party member, HP windows for the leaders, banners for
	/// animations already finished, a str_canvas_flush call, then the sliding banners that change
	/// state, and last the item list. Between frames the state lives in app.lvup_ani, app.lvup_cnt,
	/// the app.btl_chr_flg bits and app.btlaniTime, so the method must be called once per frame
	/// until the counters run out.
	/// </summary>
	void btl_draw_result(gameSystem.GameLib app)
	{
		int i;
		int pos_x;
		int pos_y;
		int dy;
		int hp_win_x;
		int hp_win_y;
		int ofs_x;
		int ofs_y;
		int zoku0;
		int icon_idx;
		int zoku1;
		int zoku2;
		// leader_num is both the number of leaders and the row divisor in the later loops (area %
		// leader_num). When every member is a leader (btl_ply_max == leader_num), the layout
		// switches to one centered column.
		int leader_num = this.leader_num_get(app);
		// Shared by all members within one call. A member whose element slot is -1 therefore
		// reuses whatever an earlier member stored there, or 0.
		int[] slot_zoku = new int[4];
		if (app.gamPha != KEY_DIR_ASTER)
		{
			shared_data.sys_window_flg |= KEY_DIR_18;
		}
		else
		{
			// -33 is ~32, so this clears only bit 0x20 of sys_window_flg.
			shared_data.sys_window_flg &= -33;
		}
		this.sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		this.window_draw(app, 0, 0, 960, 80, KEY_DIR_2, 1, 100);
		// Three rows 174 px apart, starting at y = 83 (row 2 is at 83 + 348 = 431). An all-leader
		// party gets a 492 px panel at x = 234; otherwise each panel spans 892 px with pattern
		// 1230 as a separator.
		for (i = 0; i < 3; i++)
		{
			if (app.btl_ply_max == leader_num)
			{
				this.window_draw(app, 234, 83 + i * 174, 492, 168, 1, 0, 100);
			}
			else
			{
				this.window_draw(app, KEY_DIR_20, 83 + i * 174, 892, 168, 1, 0, 100);
				this.draw_ptn_sub(app, 186, 477, 88 + i * 174, 100, 1230, 0);
				hp_win_x = 410;
				hp_win_y = 211 + i * 174;
				// Rows at or past the leader count get an extra small window at x = 410. A later
				// loop draws leader HP windows at separate positions.
				if (i >= leader_num)
				{
					this.window_draw(app, hp_win_x, hp_win_y, 140, KEY_DIR_26, 1, 1, 100);
				}
			}
		}
		this.set_font_type2(KEY_DIR_10);
		this.__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "ＲＥＳＵＬＴ", KEY_DIR_9, KEY_DIR_SC_UP, 8);
			this.drawString_sub(app, "ＥＸＰ", 191, KEY_DIR_SC_UP, 8);
			// The highest total damage from one action is right-aligned so that it ends at x =
			// 882.
			this.drawStringRight_sub(app, "１行動最大与ダメージ：" + app.btl_high_total_dam2, 882, 605 + screen_ofy, 8);
		}
		else
		{
			this.drawString_sub(app, "Results: ", KEY_DIR_9, KEY_DIR_SC_UP, 8);
			this.drawString_sub(app, "Exp: ", 191, KEY_DIR_SC_UP, 8);
			this.drawStringRight_sub(app, "Max turn damage: " + app.btl_high_total_dam2, 882, 605 + screen_ofy, 8);
		}
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "ＳＰ", 414, KEY_DIR_SC_UP, 8);
			this.drawString_sub(app, "ＧＯＬＤ", 551, KEY_DIR_SC_UP, 8);
			this.drawString_sub(app, "ＭＡＸＨＩＴ", 791, KEY_DIR_SC_UP, 8);
			this.drawString_sub(app, "ＨＩＴ", 856, KEY_DIR_MENU, 8);
		}
		else
		{
			this.drawString_sub(app, "Sp: ", 414, KEY_DIR_SC_UP, 8);
			this.drawString_sub(app, "Gold: ", 551, KEY_DIR_SC_UP, 8);
			this.drawString_sub(app, "Max hit: ", 791, KEY_DIR_SC_UP, 8);
			this.drawString_sub(app, " hits", 856, KEY_DIR_MENU, 8);
		}
		// Experience, skill points, gold and the best combo count share one baseline, with their
		// values drawn at the fixed columns 383, 508, 755 and 831.
		this.draw_kazu_str_sub(app, app.btl_get_exp, 1, 383, KEY_DIR_SC_DN, 1, 8, KEY_DIR_2);
		this.draw_kazu_str_sub(app, app.btl_get_skill_point, 1, 508, KEY_DIR_SC_DN, 1, 8, KEY_DIR_2);
		this.draw_kazu_str_sub(app, app.btl_get_gold, 1, 755, KEY_DIR_SC_DN, 1, 8, KEY_DIR_2);
		this.draw_kazu_str_sub(app, app.skl_combo_draw_num_max, 1, 831, KEY_DIR_ASTER, 1, 8, KEY_DIR_2);
		// The bonus row uses the same 383 / 508 / 755 columns as the totals above it, so each
		// bonus sits under its base value.
		this.__setColor(app, 16773120);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "ＢＯＮＵＳＰＯＩＮＴ", KEY_DIR_9, KEY_DIR_MENU, 8);
		}
		else
		{
			this.drawString_sub(app, "Bonus: ", KEY_DIR_9, KEY_DIR_MENU, 8);
		}
		this.draw_kazu_str_sub(app, app.btl_get_exp_bonus, 1, 383, KEY_DIR_MENU, 1, 8, KEY_DIR_2);
		this.draw_kazu_str_sub(app, app.btl_get_skill_point_bonus, 1, 508, KEY_DIR_MENU, 1, 8, KEY_DIR_2);
		this.draw_kazu_str_sub(app, app.btl_get_gold_bonus, 1, 755, KEY_DIR_MENU, 1, 8, KEY_DIR_2);
		// Everything from here until setClipPop near the end is clipped to the panel area, which
		// includes the sliding banners that start off screen.
		this.setClipPush();
		this.setClip(KEY_DIR_20, 83 - screen_ofy, 892, 640 + screen_ofy * 2);
		for (i = 0; i < app.btl_ply_max; i++)
		{
			this.set_font_type2(KEY_DIR_14);
			// Members with bit 0x80000 set in btl_chr_flg get no portrait, gauges or text in this
			// loop. The HP and banner loops below do not check this bit.
			if ((app.btl_chr_flg[i] & 524288) == 0)
			{
				// btl_chr_area picks the slot: area / 3 gives the column and area % 3 the row. For
				// example, area 4 gives x = KEY_DIR_20 + 447 and y = 83 + 174 = 257.
				// scr_hensu[1050 + area] holds the character number in that slot.
				int chr_no = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[i]];
				dy = 0;
				pos_x = KEY_DIR_20 + 447 * (int)(app.btl_chr_area[i] / 3);
				if (app.btl_ply_max == leader_num)
				{
					pos_x += 246;
				}
				pos_y = 83 + ((int)app.btl_chr_area[i] % 3 * 174);
				int bup_dx = 0;
				// A portrait is used for characters below 6, or for any character once
				// scr_hensu[249] reaches KEY_DIR_19. Otherwise pattern 675 is drawn, with
				// different last values for a downed member and a living one.
				if (chr_no < 6 || (int)app.scr_hensu[249] >= KEY_DIR_19)
				{
					if (chr_no == 6 && (int)app.scr_hensu[249] >= KEY_DIR_22)
					{
						bup_dx = KEY_DIR_16;
					}
					// One of three portrait variants is chosen by HP. Zero or less picks the
					// first. Below a fifth of max picks the second; with max 100 and HP 19, 100 /
					// 5 = 20 > 19 picks it. Any higher HP picks the third.
					if (this.btl_chr_hp_get(app, i) <= 0)
					{
						this.menu_bup_draw_sub(app, pos_x + 6 + bup_dx, pos_y + 5, chr_no, 2, 2, 1, 0, -2, 0, 0);
					}
					else if (this.btl_chr_hpmax_get(app, i) / 5 > this.btl_chr_hp_get(app, i))
					{
						this.menu_bup_draw_sub(app, pos_x + 6 + bup_dx, pos_y + 5, chr_no, 2, 2, 0, 0, -2, 0, 0);
					}
					else
					{
						this.menu_bup_draw_sub(app, pos_x + 6 + bup_dx, pos_y + 5, chr_no, 2, 3, 0, 0, -2, 0, 0);
					}
				}
				else if (this.btl_chr_hp_get(app, i) <= 0)
				{
					this.draw_ptn_sub2(app, 675, pos_x + 6 + bup_dx + KEY_DIR_29, pos_y + 5 + KEY_DIR_21, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
				}
				else
				{
					this.draw_ptn_sub2(app, 675, pos_x + 6 + bup_dx + KEY_DIR_29, pos_y + 5 + KEY_DIR_21, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				}
				// The SP gauge is drawn for every member. The second gauge, scr_hensu[800 +
				// chr_no] out of 100, is left out for character 6.
				this.stat_gage_draw(app, app.btl_chr_sp[i], app.btl_chr_sp_max[i], pos_x + 203, pos_y + 84, 1);
				if (chr_no != 6)
				{
					this.bg_gauge_draw(app, app.scr_hensu[800 + chr_no], 100L, pos_x + 203 + 132, pos_y + 84);
				}
				this.__setColor(app, 16777215);
				// 9737364 is the color used throughout this method for members with zero or
				// negative HP.
				if (this.btl_chr_hp_get(app, i) <= 0)
				{
					this.__setColor(app, 9737364);
				}
				this.set_font_type2(KEY_DIR_6);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, "ＮＥＸＴ", pos_x + 187, pos_y + KEY_DIR_26, 8);
					this.drawString_sub(app, "Ｌｖ．", pos_x + 308, pos_y + KEY_DIR_SC_DN, 8);
				}
				else
				{
					this.drawString_sub(app, "Next: ", pos_x + 187, pos_y + KEY_DIR_26, 8);
					this.drawString_sub(app, "Lv．", pos_x + 308, pos_y + KEY_DIR_SC_DN, 8);
				}
				// The next-experience value comes from sint_get at 746 + chr_no * 2. The level is
				// stored zero-based at 738 + chr_no and shown plus one.
				if (chr_no != 6)
				{
					// (x, y) offset pairs for up to three element icons, indexed by icon_idx.
					// Each of the three slots increments it at most once, so the index stays
					// within 0 to 2.
					int[] icon_ofs = new int[]
					{
						0,
						0,
						KEY_ALL_WORK_IDX,
						0,
						60,
						KEY_DIR_18
					};
					icon_idx = 0;
					this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 746 + chr_no * 2), 1, pos_x + 359, pos_y + KEY_DIR_26, 1, 8, KEY_DIR_SC_UP);
					this.draw_kazu_str_sub(app, (int)(app.scr_hensu[738 + chr_no] + 1), 1, pos_x + 385, pos_y + KEY_DIR_SC_DN, 1, 8, KEY_DIR_SC_UP);
					// A character has three element slots at 864 + chr_no * 4 to 866 + chr_no * 4,
					// where -1 means empty. For each element the rank is stored zero-based at 896
					// + chr_no + element * 8 and its points at 426 + chr_no + element * 8.
					zoku0 = (int)app.scr_hensu[864 + chr_no * 4];
					if (zoku0 != -1)
					{
						// While bit 0 of result_phase is clear, lvup_cnt[0] counts pending
						// character level-ups (see the level-up block below). Slot 0 therefore
						// adds it to its rank only once bit 0 is set; slots 1 and 2 always add
						// their own counts.
						if ((app.result_phase & 1) == 0)
						{
							this.draw_kazu_str_sub(app, (int)(app.scr_hensu[896 + chr_no + zoku0 * 8] + 1), 1, pos_x + 233, pos_y + 105, 1, 9, KEY_DIR_SC_UP);
							// Remaining points = ply_next_skill_lv[rank] - current points. When
							// the shown rank reaches 99 (stored 98), dashes are drawn instead;
							// stored 97 still shows a number. This also keeps the table index
							// below 98.
							if ((int)(app.scr_hensu[896 + chr_no + zoku0 * 8] + 1) < 99)
							{
								this.draw_kazu_str_sub(app, (int)(this.ply_next_skill_lv[(int)app.scr_hensu[896 + chr_no + zoku0 * 8]] - app.scr_hensu[426 + chr_no + zoku0 * 8]), 1, pos_x + 283, pos_y + 105, 1, 9, KEY_DIR_SC_UP);
							}
							else
							{
								this.minus_draw_str(app, pos_x + 283, pos_y + 105, 3, 1, 8, KEY_DIR_2);
							}
						}
						else
						{
							this.draw_kazu_str_sub(app, (int)(app.scr_hensu[896 + chr_no + zoku0 * 8] + app.lvup_cnt[0][i] + 1), 1, pos_x + 233, pos_y + 105, 1, 9, KEY_DIR_SC_UP);
							if ((int)(app.scr_hensu[896 + chr_no + zoku0 * 8] + app.lvup_cnt[0][i] + 1) < 99)
							{
								this.draw_kazu_str_sub(app, (int)(this.ply_next_skill_lv[(int)(app.scr_hensu[896 + chr_no + zoku0 * 8] + app.lvup_cnt[0][i])] - app.scr_hensu[426 + chr_no + zoku0 * 8]), 1, pos_x + 283, pos_y + 105, 1, 9, KEY_DIR_SC_UP);
							}
							else
							{
								this.minus_draw_str(app, pos_x + 283, pos_y + 105, 3, 1, 8, KEY_DIR_2);
							}
						}
						this.draw_ptn_sub(app, 75 + zoku0, pos_x + 193, pos_y + 100, KEY_DIR_26, KEY_DIR_26, 0);
						icon_idx++;
					}
					zoku1 = (int)app.scr_hensu[865 + chr_no * 4];
					// A slot that repeats an element already drawn is skipped. icon_idx only moves
					// on when something is drawn, so the next icon takes the next free position in
					// icon_ofs.
					if (zoku1 != -1 && zoku0 != zoku1)
					{
						this.draw_kazu_str_sub(app, (int)(app.scr_hensu[896 + chr_no + zoku1 * 8] + app.lvup_cnt[1][i] + 1), 1, pos_x + 233 + icon_ofs[icon_idx * 2], pos_y + 105 + icon_ofs[icon_idx * 2 + 1], 1, 9, KEY_DIR_SC_UP);
						if ((int)(app.scr_hensu[896 + chr_no + zoku1 * 8] + app.lvup_cnt[1][i] + 1) < 99)
						{
							this.draw_kazu_str_sub(app, (int)(this.ply_next_skill_lv[(int)(app.scr_hensu[896 + chr_no + zoku1 * 8] + app.lvup_cnt[1][i])] - app.scr_hensu[426 + chr_no + zoku1 * 8]), 1, pos_x + 283 + icon_ofs[icon_idx * 2], pos_y + 105 + icon_ofs[icon_idx * 2 + 1], 1, 9, KEY_DIR_SC_UP);
						}
						else
						{
							this.minus_draw_str(app, pos_x + 283 + icon_ofs[icon_idx * 2], pos_y + 105 + icon_ofs[icon_idx * 2 + 1], 3, 1, 8, KEY_DIR_2);
						}
						this.draw_ptn_sub(app, 75 + zoku1, pos_x + 193 + icon_ofs[icon_idx * 2], pos_y + 100 + icon_ofs[icon_idx * 2 + 1], KEY_DIR_26, KEY_DIR_26, 0);
						icon_idx++;
					}
					zoku2 = (int)app.scr_hensu[866 + chr_no * 4];
					if (zoku2 != -1 && zoku2 != zoku0 && zoku2 != zoku1)
					{
						this.draw_kazu_str_sub(app, (int)(app.scr_hensu[896 + chr_no + zoku2 * 8] + app.lvup_cnt[2][i] + 1), 1, pos_x + 233 + icon_ofs[icon_idx * 2], pos_y + 105 + icon_ofs[icon_idx * 2 + 1], 1, 9, KEY_DIR_SC_UP);
						if ((int)(app.scr_hensu[896 + chr_no + zoku2 * 8] + app.lvup_cnt[2][i] + 1) < 99)
						{
							this.draw_kazu_str_sub(app, (int)(this.ply_next_skill_lv[(int)(app.scr_hensu[896 + chr_no + zoku2 * 8] + app.lvup_cnt[2][i])] - app.scr_hensu[426 + chr_no + zoku2 * 8]), 1, pos_x + 283 + icon_ofs[icon_idx * 2], pos_y + 105 + icon_ofs[icon_idx * 2 + 1], 1, 9, KEY_DIR_SC_UP);
						}
						else
						{
							this.minus_draw_str(app, pos_x + 283 + icon_ofs[icon_idx * 2], pos_y + 105 + icon_ofs[icon_idx * 2 + 1], 3, 1, 8, KEY_DIR_2);
						}
						this.draw_ptn_sub(app, 75 + zoku2, pos_x + 193 + icon_ofs[icon_idx * 2], pos_y + 100 + icon_ofs[icon_idx * 2 + 1], KEY_DIR_26, KEY_DIR_26, 0);
						icon_idx++;
					}
				}
				else
				{
					// Character 6 keeps its level at 3629 + scr_hensu[249] and its next value at
					// 3667 + scr_hensu[249]. The number is shifted left by KEY_DIR_10 to make room
					// for the word "Battle".
					this.draw_kazu_str_sub(app, (int)(app.scr_hensu[3629 + (int)app.scr_hensu[249]] + 1), 1, pos_x + 385, pos_y + KEY_DIR_SC_DN, 1, 8, KEY_DIR_SC_UP);
					if ((int)(app.scr_hensu[3629 + (int)app.scr_hensu[249]] + 1) < 99)
					{
						this.draw_kazu_str_sub(app, (int)app.scr_hensu[3667 + (int)app.scr_hensu[249]], 1, pos_x + 359 - KEY_DIR_10, pos_y + KEY_DIR_26, 1, 8, KEY_DIR_SC_UP);
					}
					else
					{
						this.minus_draw_str(app, pos_x + 359 - KEY_DIR_10, pos_y + KEY_DIR_26, 2, 1, 8, KEY_DIR_SC_UP);
					}
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "戦闘", pos_x + 359, pos_y + KEY_DIR_26, 8);
					}
					else
					{
						this.drawString_sub(app, "Battle", pos_x + 359, pos_y + KEY_DIR_26, 8);
					}
				}
				this.setHutiColor(app, 0);
				this.setShadowColor(app, 0);
				// The MP / BG labels use 16768512, or the downed color when HP is zero or less.
				int str_col = 16768512;
				if (this.btl_chr_hp_get(app, i) <= 0)
				{
					str_col = 9737364;
				}
				this.__setColor(app, str_col);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, "Ｍ", pos_x + 201, pos_y + 66, 8);
					this.drawString_sub(app, "Ｐ", pos_x + 201 + 14, pos_y + 66, 8);
					if (chr_no != 6)
					{
						this.drawString_sub(app, "Ｂ", pos_x + 201 + 130, pos_y + 66, 8);
						this.drawString_sub(app, "Ｇ", pos_x + 201 + 130 + 14, pos_y + 66, 8);
					}
				}
				else
				{
					this.drawString_sub(app, "M", pos_x + 201, pos_y + 66, 8);
					this.drawString_sub(app, "P", pos_x + 201 + 14, pos_y + 66, 8);
					if (chr_no != 6)
					{
						this.drawString_sub(app, "B", pos_x + 201 + 130, pos_y + 66, 8);
						this.drawString_sub(app, "G", pos_x + 201 + 130 + 14, pos_y + 66, 8);
					}
				}
				// The name uses the same three HP bands as the portrait: downed color, 16711680
				// below a fifth of max HP, and 16777215 otherwise.
				if (this.btl_chr_hp_get(app, i) <= 0)
				{
					str_col = 9737364;
				}
				else if (this.btl_chr_hpmax_get(app, i) / 5 > this.btl_chr_hp_get(app, i))
				{
					str_col = 16711680;
				}
				else
				{
					str_col = 16777215;
				}
				this.__setColor(app, str_col);
				if (chr_no == 6)
				{
					if (gameSystem.japan)
					{
						// For character 6 the name comes from otomon_name indexed by
						// scr_hensu[249], passed through get_pname_chg.
						this.drawString_sub(app, this.get_pname_chg(app, this.otomon_name[(int)app.scr_hensu[249]]), pos_x + 228, pos_y + KEY_DIR_SC_DN, 9);
					}
					else
					{
						this.drawString_sub(app, this.get_pname_chg(app, this.e_otomon_name[(int)app.scr_hensu[249]]), pos_x + 228, pos_y + KEY_DIR_SC_DN, 9);
					}
				}
				else
				{
					this.drawString_sub(app, this.get_chr_name(app, chr_no), pos_x + 228, pos_y + KEY_DIR_SC_DN, 9);
				}
				// The numbers after the name go back to 16777215 unless the member is downed, so
				// the low-HP color only marks the name.
				if (str_col != 9737364)
				{
					str_col = 16777215;
				}
				this.__setColor(app, str_col);
				this.draw_kazu_str_sub(app, app.btl_chr_sp[i], 1, pos_x + 276, pos_y + 66, 1, 8, KEY_DIR_SC_UP);
				if (chr_no != 6)
				{
					// Integer division shows the gauge value in units of 100, so 250 is drawn as
					// 2.
					this.draw_kazu_str_sub(app, (int)(app.scr_hensu[800 + chr_no] / 100), 1, pos_x + 276 + 91, pos_y + 66, 1, 8, KEY_DIR_SC_UP);
				}
			}
		}
		// Only the first leader_num members get HP windows. Position uses area / leader_num and
		// area % leader_num with a 442 px column step; with leader_num 3, area 4 gives column 1,
		// row 1.
		for (i = 0; i < leader_num; i++)
		{
			int chr_no = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[i]];
			pos_x = KEY_DIR_20 + 442 * (int)(app.btl_chr_area[i] / leader_num);
			if (app.btl_ply_max == leader_num)
			{
				pos_x += 246;
			}
			pos_y = 83 + ((int)app.btl_chr_area[i] % leader_num * 174);
			this.set_font_type2(KEY_DIR_6);
			hp_win_x = pos_x + 376;
			hp_win_y = pos_y + 128;
			// In the all-leader layout the HP window moves to the left edge of the centered panel
			// instead of x + 376.
			if (app.btl_ply_max == leader_num)
			{
				hp_win_x = pos_x + 6 + KEY_DIR_6;
				hp_win_y = pos_y + 128;
			}
			this.window_draw(app, hp_win_x, hp_win_y, 140, KEY_DIR_26, 1, 1, 100);
			this.stat_gage_draw(app, app.btl_chr_hp[i], app.btl_chr_hp_max[i], hp_win_x + KEY_DIR_10, hp_win_y + KEY_DIR_13, 0);
			this.setHutiColor(app, 0);
			this.setShadowColor(app, 0);
			int str_col = 16768512;
			if (app.btl_chr_hp[i] <= 0)
			{
				str_col = 9737364;
			}
			this.__setColor(app, str_col);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "Ｈ", hp_win_x + KEY_DIR_SC_UP, hp_win_y + 8, 8);
				this.drawString_sub(app, "Ｐ", hp_win_x + KEY_DIR_SC_UP + 14, hp_win_y + 8, 8);
			}
			else
			{
				this.drawString_sub(app, "H", hp_win_x + KEY_DIR_SC_UP, hp_win_y + 8, 8);
				this.drawString_sub(app, "P", hp_win_x + KEY_DIR_SC_UP + 14, hp_win_y + 8, 8);
			}
			if (app.btl_chr_hp[i] <= 0)
			{
				str_col = 9737364;
			}
			else if (app.btl_chr_hp_max[i] / 5 > app.btl_chr_hp[i])
			{
				str_col = 16711680;
			}
			else
			{
				str_col = 16777215;
			}
			this.__setColor(app, str_col);
			this.draw_kazu_str_sub(app, app.btl_chr_hp[i], 1, hp_win_x + 107, hp_win_y + 8, 1, 8, KEY_DIR_SC_UP);
		}
		// Static banners for finished animations. Each drawn banner moves the next one up by 52
		// px, so skill, level-up and rank-up stack upward from y = pos_y + 116.
		for (i = 0; i < app.btl_ply_max; i++)
		{
			int chr_no = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[i]];
			dy = 0;
			pos_x = KEY_DIR_20;
			if (app.btl_ply_max == leader_num)
			{
				pos_x += 246;
			}
			pos_y = 83 + ((int)app.btl_chr_area[i] % leader_num * 174);
			this.set_font_type2(KEY_DIR_10);
			// The SYS_KEY_BUTTON_MOVE_END bit is set by the skill slide-in further down once it
			// finishes. From then on this pass draws the banner in place.
			if ((app.btl_chr_flg[i] & SYS_KEY_BUTTON_MOVE_END) != 0)
			{
				ofs_x = 0;
				// Members at index leader_num or later put banners on the right. 478 + 414, 702 +
				// 190 and 630 + 262 all equal 892, so every banner's right edge lines up with the
				// panel edge.
				if (i >= leader_num)
				{
					ofs_x = 478;
				}
				string text = string.Empty;
				// Once the slide counter has reached KEY_DIR_2, the entry at get_skill_tbl_idx is
				// shown. Otherwise the previous entry (index − 1) is shown if one exists. Skill
				// ids are stored plus one, hence the −1 before looking up the name table.
				if (app.lvup_ani[0][i] >= KEY_DIR_2)
				{
					if (gameSystem.japan)
					{
						text = string.Format("{0}を習得！", skill_name_tbl[(int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)]);
					}
					else
					{
						text = string.Format("{0} learned!", e_skill_name_tbl[(int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)]);
					}
					this.window_draw(app, pos_x + ofs_x, pos_y + 116, 414, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.draw_ptn_sub2(app, this.get_skill_icon((int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)), pos_x + KEY_DIR_20 + ofs_x, pos_y + 116 + 6, KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					this.__setColor(app, 16776960);
					this.drawString_sub(app, text, pos_x + 81 + ofs_x, pos_y + 116 + KEY_DIR_1, 0);
					dy = -52;
				}
				else if ((int)(app.get_skill_tbl_idx[i] - 1) != -1)
				{
					if (gameSystem.japan)
					{
						text = string.Format("{0}を習得！", skill_name_tbl[(int)(app.btl_get_skill[i][(int)(app.get_skill_tbl_idx[i] - 1)] - 1)]);
					}
					else
					{
						text = string.Format("{0} learned!", e_skill_name_tbl[(int)(app.btl_get_skill[i][(int)(app.get_skill_tbl_idx[i] - 1)] - 1)]);
					}
					this.window_draw(app, pos_x + ofs_x, pos_y + 116, 414, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.draw_ptn_sub2(app, this.get_skill_icon((int)(app.btl_get_skill[i][(int)(app.get_skill_tbl_idx[i] - 1)] - 1)), pos_x + KEY_DIR_20 + ofs_x, pos_y + 116 + 6, KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					this.__setColor(app, 16776960);
					this.drawString_sub(app, text, pos_x + 81 + ofs_x, pos_y + 116 + KEY_DIR_1, 0);
					dy = -52;
				}
			}
			// The USER_KEY_BUTTON_MAX bit is set when a level-up slide finishes (see below). The
			// banner moves up by dy when a skill banner was drawn.
			if ((app.btl_chr_flg[i] & USER_KEY_BUTTON_MAX) != 0)
			{
				ofs_x = 0;
				if (i >= leader_num)
				{
					ofs_x = 702;
				}
				this.window_draw(app, pos_x + ofs_x, pos_y + 116 + dy, 190, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this._drawString("レベルＵＰ！", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + dy);
				}
				else
				{
					this._drawString("Level up!", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + dy);
				}
				dy = -52;
			}
			if (chr_no != 6)
			{
				ofs_x = 0;
				if (i >= leader_num)
				{
					ofs_x = 630;
				}
				// A slot of -1 leaves slot_zoku unchanged, so it keeps the value from an earlier
				// member in this call, or 0.
				if (app.scr_hensu[864 + chr_no * 4] != -1)
				{
					slot_zoku[0] = (int)app.scr_hensu[864 + chr_no * 4];
				}
				if (app.scr_hensu[865 + chr_no * 4] != -1)
				{
					slot_zoku[1] = (int)app.scr_hensu[865 + chr_no * 4];
				}
				if (app.scr_hensu[866 + chr_no * 4] != -1)
				{
					slot_zoku[2] = (int)app.scr_hensu[866 + chr_no * 4];
				}
				// Only the first set rank-up bit is drawn: 128 for slot 0, then SYS_KEY_BUTTON_ON
				// for slot 1, then SYS_KEY_BUTTON_OFF for slot 2. The element name comes from
				// slot_zoku.
				if ((app.btl_chr_flg[i] & 128) != 0)
				{
					this.window_draw(app, pos_x + ofs_x, pos_y + 116 + dy, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.__setColor(app, 16777215);
					if (gameSystem.japan)
					{
						this._drawString(this.zoku_name_tbl[slot_zoku[0]] + "ランクＵＰ！", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + dy);
					}
					else
					{
						this._drawString(this.e_zoku_name_tbl[slot_zoku[0]] + " rank up!", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + dy);
					}
				}
				else if ((app.btl_chr_flg[i] & SYS_KEY_BUTTON_ON) != 0)
				{
					this.window_draw(app, pos_x + ofs_x, pos_y + 116 + dy, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.__setColor(app, 16777215);
					if (gameSystem.japan)
					{
						this._drawString(this.zoku_name_tbl[slot_zoku[1]] + "ランクＵＰ！", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + dy);
					}
					else
					{
						this._drawString(this.e_zoku_name_tbl[slot_zoku[1]] + " rank up!", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + dy);
					}
				}
				else if ((app.btl_chr_flg[i] & SYS_KEY_BUTTON_OFF) != 0)
				{
					this.window_draw(app, pos_x + ofs_x, pos_y + 116 + dy, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.__setColor(app, 16777215);
					if (gameSystem.japan)
					{
						this._drawString(this.zoku_name_tbl[slot_zoku[2]] + "ランクＵＰ！", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + dy);
					}
					else
					{
						this._drawString(this.e_zoku_name_tbl[slot_zoku[2]] + " rank up!", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + dy);
					}
				}
			}
		}
		// Called between the static banners and the animated pass.
		this.str_canvas_flush();
		for (i = 0; i < app.btl_ply_max; i++)
		{
			int chr_no = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[i]];
			pos_x = KEY_DIR_20;
			if (app.btl_ply_max == leader_num)
			{
				pos_x += 246;
			}
			pos_y = 83 + ((int)app.btl_chr_area[i] % leader_num * 174);
			this.set_font_type2(KEY_DIR_10);
			// The skill slide-in runs only while bit 2 of result_phase is set and skills remain
			// (get_skill_tbl_idx below now_get_skill_max). ofs_x = −(320 − counter * KEY_DIR_6),
			// so at counter 0 the banner starts 320 px left and reaches 0 as the counter grows.
			// Right-side members use the same offset added to 478.
			if ((app.result_phase & 4) != 0 && (int)app.get_skill_tbl_idx[i] < this.now_get_skill_max(app, i))
			{
				ofs_x = (320 - (int)app.lvup_ani[0][i] * KEY_DIR_6) * -1;
				if (i >= leader_num)
				{
					ofs_x = 478 + (320 - (int)app.lvup_ani[0][i] * KEY_DIR_6);
				}
				// A -1 entry is skipped, but the counter below still advances.
				if ((int)app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] != -1 && (int)app.lvup_ani[0][i] < KEY_DIR_2)
				{
					string text = string.Empty;
					if (gameSystem.japan)
					{
						text = string.Format("{0}を習得！", skill_name_tbl[(int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)]);
					}
					else
					{
						text = string.Format("{0} learned!", e_skill_name_tbl[(int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)]);
					}
					this.window_draw(app, pos_x + ofs_x, pos_y + 116, 414, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.draw_ptn_sub2(app, this.get_skill_icon((int)(app.btl_get_skill[i][(int)app.get_skill_tbl_idx[i]] - 1)), pos_x + KEY_DIR_20 + ofs_x, pos_y + 116 + 6, KEY_DIR_ALL, KEY_DIR_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					this.__setColor(app, 16776960);
					this.drawString_sub(app, text, pos_x + 81 + ofs_x, pos_y + 116 + KEY_DIR_1, 0);
				}
				// The counter stops at KEY_DIR_2. Only the frame where it first equals KEY_DIR_2
				// resets lvup_ani[1] and sets MOVE_END, which hands drawing over to the static
				// pass. lvup_ani[0] is also the level-up and slot-0 rank counter.
				app.lvup_ani[0][i] += 1;
				if ((int)app.lvup_ani[0][i] >= KEY_DIR_2)
				{
					if ((int)app.lvup_ani[0][i] == KEY_DIR_2)
					{
						app.lvup_ani[1][i] = 0;
						app.btl_chr_flg[i] |= SYS_KEY_BUTTON_MOVE_END;
					}
					app.lvup_ani[0][i] = KEY_DIR_2;
				}
			}
			// The level-up slide drops by KEY_DIR_ANA_ALL3 when a finished skill banner sits above
			// it. ofs_x = −(64 − counter * 4), so counter 0 gives −64 and counter 16 gives 0.
			if ((app.result_phase & 1) == 0 && (int)app.lvup_cnt[0][i] > 0)
			{
				ofs_y = 0;
				if ((app.btl_chr_flg[i] & SYS_KEY_BUTTON_MOVE_END) != 0)
				{
					ofs_y -= KEY_DIR_ANA_ALL3;
				}
				if ((app.btl_chr_flg[i] & USER_KEY_BUTTON_MAX) == 0)
				{
					ofs_x = ((int)(USER_KEY_BUTTON_MAX - (int)app.lvup_ani[0][i] * 4) * -1);
					if (i >= leader_num)
					{
						ofs_x = 702 + (USER_KEY_BUTTON_MAX - (int)app.lvup_ani[0][i] * 4);
					}
					this.window_draw(app, pos_x + ofs_x, pos_y + 116 + ofs_y, 190, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.__setColor(app, 16777215);
					if (gameSystem.japan)
					{
						this._drawString("レベルＵＰ！", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + ofs_y);
					}
					else
					{
						this._drawString("Level up!", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + ofs_y);
					}
				}
				// When the counter passes KEY_DIR_2, one pending level-up is used up and applied.
				// The counter resets to 0 for any further level-up, and the flag switches the
				// banner to the static pass.
				app.lvup_ani[0][i] += 1;
				if ((int)app.lvup_ani[0][i] > KEY_DIR_2)
				{
					app.lvup_cnt[0][i] -= 1;
					app.lvup_ani[0][i] = 0;
					app.btl_chr_flg[i] |= USER_KEY_BUTTON_MAX;
					if (chr_no != 6)
					{
						// The stored zero-based level goes up by one. bskill_master_chk runs only
						// when scr_hensu[KEY_DIR_6] is at least 100.
						app.scr_hensu[738 + chr_no] += 1;
						if ((int)app.scr_hensu[KEY_DIR_6] >= 100)
						{
							this.bskill_master_chk(app, i, 0);
						}
						this.lvup_dat_set(app, chr_no, 1);
						this.bpw_gauge_add_sub(app, i, 900, 1);
						// For character 1, values are copied from the tables at 4005 / 4043 / 4081
						// + scr_hensu[249] into slots 400/1121, 408/1129, 424 and 416. Then for l
						// = 8 to 13 the new level + 1 is compared with
						// otomon_skill_kaihou_lv_tbl[l − 8], and each match appends a skill (id +
						// 1) to the member found by btl_tidx_get(app, 6).
						if (chr_no == 1)
						{
							this.otomon_hp_mp_reset(app);
							this.sint_set2(app, app.scr_hensu, 400, 1121, this.sint_get2(app, app.scr_hensu, 4005 + (int)app.scr_hensu[249], 4043 + (int)app.scr_hensu[249]));
							this.sint_set2(app, app.scr_hensu, 408, 1129, this.sint_get2(app, app.scr_hensu, 4005 + (int)app.scr_hensu[249], 4043 + (int)app.scr_hensu[249]));
							app.scr_hensu[424] = app.scr_hensu[4081 + (int)app.scr_hensu[249]];
							app.scr_hensu[416] = app.scr_hensu[4081 + (int)app.scr_hensu[249]];
							for (int l = 8; l < 14; l++)
							{
								if ((int)(app.scr_hensu[738 + chr_no] + 1) == this.otomon_skill_kaihou_lv_tbl[l - 8] && this.otomon_para_get(app, (int)app.scr_hensu[249], l) != -1)
								{
									int oto_idx = this.btl_tidx_get(app, 6);
									app.btl_get_skill[oto_idx][this.now_get_skill_max(app, oto_idx)] = (short)(this.otomon_para_get(app, (int)app.scr_hensu[249], l) + 1);
								}
							}
						}
					}
					else
					{
						// With chr_no 6 the offsets are 394 + 6 = 400, 1115 + 6 = 1121, 402 + 6 =
						// 408, 1123 + 6 = 1129, 418 + 6 = 424 and 410 + 6 = 416. These are the
						// same slots the character-1 branch writes, here after raising the level
						// at 3629 + scr_hensu[249].
						app.scr_hensu[3629 + (int)app.scr_hensu[249]] += 1;
						this.otomon_hp_mp_reset(app);
						this.sint_set2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no, this.sint_get2(app, app.scr_hensu, 4005 + (int)app.scr_hensu[249], 4043 + (int)app.scr_hensu[249]));
						this.sint_set2(app, app.scr_hensu, 402 + chr_no, 1123 + chr_no, this.sint_get2(app, app.scr_hensu, 4005 + (int)app.scr_hensu[249], 4043 + (int)app.scr_hensu[249]));
						app.scr_hensu[418 + chr_no] = app.scr_hensu[4081 + (int)app.scr_hensu[249]];
						app.scr_hensu[410 + chr_no] = app.scr_hensu[4081 + (int)app.scr_hensu[249]];
					}
					// Max HP is rebuilt as parameter 6 of the character in the paired slot plus
					// parameter 8 of this character. A front member (area < 3) writes its own
					// entry and adds the partner at area + 3 only if one exists. A back member
					// writes the entry of the front member at area − 3.
					int hp_idx = 0;
					if ((int)app.btl_chr_area[i] < 3)
					{
						hp_idx = i;
						app.btl_chr_hp_write[hp_idx] = 0;
						if (app.scr_hensu[1050 + (int)app.btl_chr_area[i] + 3] != -1)
						{
							app.btl_chr_hp_write[hp_idx] = this.chr_para_get(app, (int)app.scr_hensu[1050 + (int)app.btl_chr_area[i] + 3], 6);
						}
						app.btl_chr_hp_write[hp_idx] += this.chr_para_get(app, chr_no, 8);
					}
					else
					{
						hp_idx = this.btl_area_chr_get(app, (int)((int)app.btl_chr_area[i] - 3));
						app.btl_chr_hp_write[hp_idx] = this.chr_para_get(app, (int)app.scr_hensu[1050 + (int)app.btl_chr_area[i] - 3], 6);
						app.btl_chr_hp_write[hp_idx] += this.chr_para_get(app, chr_no, 8);
					}
					// HP and SP are both set equal to their new maximums, so a level-up fully
					// restores them.
					app.btl_chr_hp[hp_idx] = (app.btl_chr_hp_max[hp_idx] = app.btl_chr_hp_write[hp_idx]);
					int sp = app.btl_chr_sp_max[i] = (app.btl_chr_sp_write[i] = (int)app.scr_hensu[410 + chr_no]);
					app.btl_chr_sp[i] = sp;
				}
			}
			// While bit 0 of result_phase is set, element rank-ups animate one slot at a time.
			// Each branch needs the other slots' lvup_ani counters and lvup_ani[3] to be zero, so
			// a slot's slide finishes before the next one starts.
			if ((app.result_phase & 1) != 0)
			{
				if (app.scr_hensu[864 + chr_no * 4] != -1)
				{
					slot_zoku[0] = (int)app.scr_hensu[864 + chr_no * 4];
				}
				if (app.scr_hensu[865 + chr_no * 4] != -1)
				{
					slot_zoku[1] = (int)app.scr_hensu[865 + chr_no * 4];
				}
				if (app.scr_hensu[866 + chr_no * 4] != -1)
				{
					slot_zoku[2] = (int)app.scr_hensu[866 + chr_no * 4];
				}
				// The rank-up slide drops by KEY_DIR_ANA_ALL3 for each level-up or skill banner
				// already finished above it.
				ofs_y = 0;
				if ((app.btl_chr_flg[i] & USER_KEY_BUTTON_MAX) != 0)
				{
					ofs_y -= KEY_DIR_ANA_ALL3;
				}
				if ((app.btl_chr_flg[i] & SYS_KEY_BUTTON_MOVE_END) != 0)
				{
					ofs_y -= KEY_DIR_ANA_ALL3;
				}
				if ((int)app.lvup_cnt[0][i] > 0 && (int)app.lvup_ani[1][i] == 0 && (int)app.lvup_ani[2][i] == 0 && (int)app.lvup_ani[3][i] == 0)
				{
					ofs_x = ((int)(USER_KEY_BUTTON_MAX - (int)app.lvup_ani[0][i] * 4) * -1);
					if (i >= leader_num)
					{
						ofs_x = 702 + (USER_KEY_BUTTON_MAX - (int)app.lvup_ani[0][i] * 4);
					}
					this.window_draw(app, pos_x + ofs_x, pos_y + 116 + ofs_y, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.__setColor(app, 16777215);
					if (gameSystem.japan)
					{
						this._drawString(this.zoku_name_tbl[slot_zoku[0]] + "ランクＵＰ！", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + ofs_y);
					}
					else
					{
						this._drawString(this.e_zoku_name_tbl[slot_zoku[0]] + " rank up!", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + ofs_y);
					}
					app.lvup_ani[0][i] += 1;
					if ((int)app.lvup_ani[0][i] > KEY_DIR_2)
					{
						zoku0 = slot_zoku[0];
						app.lvup_cnt[0][i] -= 1;
						app.lvup_ani[0][i] = 0;
						// -4865 is ~4864, which clears bits 256, 512 and 4096. Then 128 is set, so
						// only this slot's rank-up flag stays for the static pass.
						app.btl_chr_flg[i] &= -4865;
						app.btl_chr_flg[i] |= 128;
						// The stored rank for this element goes up by one. magic_master_chk runs
						// under the same scr_hensu[KEY_DIR_6] >= 100 gate used for level-ups.
						app.scr_hensu[896 + chr_no + zoku0 * 8] += 1;
						if ((int)app.scr_hensu[KEY_DIR_6] >= 100)
						{
							this.magic_master_chk(app, i, zoku0);
						}
					}
				}
				else if ((int)app.lvup_cnt[1][i] > 0 && (int)app.lvup_ani[0][i] == 0 && (int)app.lvup_ani[2][i] == 0 && (int)app.lvup_ani[3][i] == 0)
				{
					ofs_x = ((int)(USER_KEY_BUTTON_MAX - (int)app.lvup_ani[1][i] * 4) * -1);
					if (i >= leader_num)
					{
						ofs_x = 702 + (USER_KEY_BUTTON_MAX - (int)app.lvup_ani[1][i] * 4);
					}
					this.window_draw(app, pos_x + ofs_x, pos_y + 116 + ofs_y, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.__setColor(app, 16777215);
					if (gameSystem.japan)
					{
						this._drawString(this.zoku_name_tbl[slot_zoku[1]] + "ランクＵＰ！", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + ofs_y);
					}
					else
					{
						this._drawString(this.e_zoku_name_tbl[slot_zoku[1]] + " rank up!", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + ofs_y);
					}
					app.lvup_ani[1][i] += 1;
					if ((int)app.lvup_ani[1][i] > KEY_DIR_2)
					{
						zoku1 = slot_zoku[1];
						app.lvup_cnt[1][i] -= 1;
						app.lvup_ani[1][i] = 0;
						// -4737 is ~4736, which clears bits 128, 512 and 4096 before the slot-1
						// flag is set.
						app.btl_chr_flg[i] &= -4737;
						app.btl_chr_flg[i] |= SYS_KEY_BUTTON_ON;
						app.scr_hensu[896 + chr_no + zoku1 * 8] += 1;
						if ((int)app.scr_hensu[KEY_DIR_6] >= 100)
						{
							this.magic_master_chk(app, i, zoku1);
						}
					}
				}
				else if ((int)app.lvup_cnt[2][i] > 0 && (int)app.lvup_ani[0][i] == 0 && (int)app.lvup_ani[1][i] == 0 && (int)app.lvup_ani[3][i] == 0)
				{
					ofs_x = ((int)(USER_KEY_BUTTON_MAX - (int)app.lvup_ani[2][i] * 4) * -1);
					if (i >= leader_num)
					{
						ofs_x = 702 + (USER_KEY_BUTTON_MAX - (int)app.lvup_ani[2][i] * 4);
					}
					this.window_draw(app, pos_x + ofs_x, pos_y + 116 + ofs_y, 262, KEY_DIR_ANA_ALL4, KEY_DIR_2, 3, 100);
					this.__setColor(app, 16777215);
					if (gameSystem.japan)
					{
						this._drawString(this.zoku_name_tbl[slot_zoku[2]] + "ランクＵＰ！", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + ofs_y);
					}
					else
					{
						this._drawString(this.e_zoku_name_tbl[slot_zoku[2]] + " rank up!", pos_x + KEY_DIR_6 + ofs_x, pos_y + 116 + KEY_DIR_1 + ofs_y);
					}
					app.lvup_ani[2][i] += 1;
					if ((int)app.lvup_ani[2][i] > KEY_DIR_2)
					{
						zoku2 = slot_zoku[2];
						app.lvup_cnt[2][i] -= 1;
						app.lvup_ani[2][i] = 0;
						// -4481 is ~4480, which clears bits 128, 256 and 4096 before the slot-2
						// flag is set.
						app.btl_chr_flg[i] &= -4481;
						app.btl_chr_flg[i] |= SYS_KEY_BUTTON_OFF;
						app.scr_hensu[896 + chr_no + zoku2 * 8] += 1;
						if ((int)app.scr_hensu[KEY_DIR_6] >= 100)
						{
							this.magic_master_chk(app, i, zoku2);
						}
					}
				}
			}
		}
		// The item list needs bit 2 of result_phase and at least one item, and waits while the
		// battle effect slot (if any) still holds an effect.
		if ((app.result_phase & 2) != 0 && app.get_item_cnt > 0 && (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1))
		{
			int item_h = 0;
			// Longer lists start higher: 120 px up for more than 7 items and 40 px up for more
			// than 5. Rows are 32 px apart (row << 5).
			int list_y = KEY_DIR_26;
			if (app.get_item_cnt > 7)
			{
				list_y = -120;
			}
			else if (app.get_item_cnt > 5)
			{
				list_y = -40;
			}
			// btlaniTime runs from 0 to 8. Each step adds one eighth of (KEY_DIR_ANA_ALL + item_h
			// * KEY_DIR_22) to the window height, and at 8 the height is the full 70 + item_h *
			// KEY_DIR_22. At 0 nothing is drawn on this frame.
			if (app.btlaniTime != 0)
			{
				item_h = this.get_item_draw_height(app) - 1;
				dy = (KEY_DIR_ANA_ALL + item_h * KEY_DIR_22) / 8;
				this.window_draw(app, 80, 226 + list_y, 800, 70 + item_h * KEY_DIR_22 - dy * (8 - (int)app.btlaniTime), 8, 1, 100);
				this.set_font_type2(KEY_DIR_22);
				this.__setColor(app, 16776960);
				if (gameSystem.japan)
				{
					this.drawStringCenter("獲得アイテム", 480, 240 + list_y);
				}
				else
				{
					this.drawStringCenter("Battle Spoils: ", 480, 240 + list_y);
				}
			}
			// Item names appear only after the window has fully opened.
			if ((int)app.btlaniTime == 8)
			{
				int row = 0;
				string item_name = string.Empty;
				this.set_font_type2(KEY_DIR_10);
				this.__setColor(app, 16777215);
				for (i = 0; i < (int)app.get_item_cnt; i++)
				{
					// Ids outside 100 to 199 are looked up in the item name tables. Ids from 100
					// to 199 use the weapon name from getWepSetIdx, or the "cannot carry" text
					// when that index is negative, and are drawn with _code_drawString2.
					if ((int)app.getItem[i] < 100 || (int)app.getItem[i] >= 200)
					{
						if (gameSystem.japan)
						{
							item_name = item_nam_tbl[(int)app.getItem[i]];
						}
						else
						{
							item_name = e_item_nam_tbl[(int)app.getItem[i]];
						}
					}
					else if ((int)app.getWepSetIdx[i] >= 0)
					{
						item_name = this.get_have_wep_name_code(app, (int)app.getWepSetIdx[i], 0);
					}
					else if (gameSystem.japan)
					{
						item_name = item_nam_tbl[(int)app.getItem[i]] + " は持ちきれない";
					}
					else
					{
						item_name = e_item_nam_tbl[(int)app.getItem[i]] + " is at max capacity...";
					}
					if ((int)app.getItem[i] < 100 || (int)app.getItem[i] >= 200)
					{
						this.drawStringCenter(item_name, 480, 290 + (row << 5) + list_y);
					}
					else
					{
						this._code_drawString2(app, item_name, 480, 290 + (row << 5) + list_y, 0, 1, 0);
					}
					row++;
				}
			}
			// The counter is clamped at 8, so once the window is open it stays open on later
			// frames.
			app.btlaniTime += 1;
			if ((int)app.btlaniTime > 8)
			{
				app.btlaniTime = 8;
			}
		}
		// Matches the setClipPush before the member panels.
		this.setClipPop();
		shared_data.draw_counter = 0;
	}
}
