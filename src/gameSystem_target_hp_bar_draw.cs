public partial class gameSystem {
	/// <summary>
	/// Tap-area corrections, one 5-entry row per image number (btl_chr_img_no). Entry 0 shifts x,
	/// entry 1 shifts y, entry 2 widens the area, and entry 4 is added to y only for oversized
	/// enemies whose flag2 has 4194304 set.
	/// </summary>
	short[][] btl_mon_tap_aera_ofs_tbl = fill_rows(256, new short[5]);	// 画像番号ごとのタップ枠補正
	/// <summary>
	/// One entry per skill, indexed by app.skillIdxSta. btl_skl_motion_reset branches on whether
	/// the entry is zero.
	/// </summary>
	short[] skl_hatudou_motion_type = new short[137];	// skill_data_tbl の行数
	/// <summary>
	/// Reapplies each character's stored colour and current alpha. Once btl_short_cut_num reaches
	/// KEY_DIR_2, only party slots (below btl_ply_max) are refreshed.
	/// </summary>
	void btl_chr_icade_reset(GameLib app) {
		for (int a = 0; a < app.btl_chr_max; a++) {
			if (app.btl_short_cut_num < KEY_DIR_2 || a < app.btl_ply_max) {
				g3d_col_set_chr(app, app.btl_chr_area[a], app.btl_chr_col[a, 0], app.btl_chr_col[a, 1], app.btl_chr_col[a, 2], app.btl_chr_alpha_now[a], 0);
			}
		}
	}
	/// <summary>
	/// For party members the draw offset is zeroed here and restored to screen_ofx/screen_ofy at
	/// the end. Any early exit added between those points would leave the offset at zero.
	/// </summary>
	void tag_area_draw(GameLib app, int idx, int mode) {
		int a;
		int b;
		int c;
		int d;
		float e;
		if (idx < app.btl_ply_max) {
			set_draw_ofs(0f, 0f);
		}
		// Phase 6 qualifies only when the selected skill's columns 11 and 3 are not the excluded
		// values. Phase 4 qualifies only when bit 2048 of btl_moji_flg is set.
		if (app.btl_pha == 7 || app.btl_pha == KEY_DIR_9 || app.btl_pha == 2 || (app.btl_pha == 6 && skill_data_tbl[app.skillIdxSta][11] != -2 && skill_data_tbl[app.skillIdxSta][3] != 2 || app.btl_pha == 4 && (app.btl_moji_flg & 2048) != 0)) {
			a = pos_x_get(app, idx, app.btl_chr_down_x[idx]);
			b = pos_y_get(app, idx, app.btl_chr_down_y[idx]);
			if (mode == 0) {
				app.Attack_Target = (sbyte)idx;
			}
			if (app.btl_pha == 7 || app.btl_pha == KEY_DIR_9 || app.btl_pha == 6 || app.btl_pha == 2) {
				// Only in mode 0, outside phase KEY_DIR_9, and when no bit of mask 16785408 is
				// already set, does this raise the flag and restart moji_time at 1.
				if ((app.btl_moji_flg & 16785408) == 0 && app.btl_pha != KEY_DIR_9 && mode == 0) {
					app.btl_moji_flg |= SYS_KEY_BUTTON_OFF;
					app.moji_time = 1;
				}
				if (idx < app.btl_ply_max) {
					//Ally
					b = b - app.btl_chr_height[idx] - 70;
				}
				else {
					//Enemy
					a  = app.btl_chr_down_x[idx] - (app.btl_chr_width[idx] >> 1) * emy_draw_rate_get(app, idx) / 100 + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0];
					// Enemy anchor uses the same formula as emy_hp_bar_draw, but without
					// btl_scr_ofs_x.
					b  = app.btl_chr_down_y[idx] - app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100 + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1] + KEY_DIR_6;
					d = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];
					var x = 1.5f;
					var y = 1.5f;
					if(app.btl_chr_size[idx] == 2) {
						x = 1.3f;
						y = 1.2f;
					}
					// The threshold is 1.5, or 1.3 for x and 1.2 for y when btl_chr_size is 2. For
					// example, with width 100, d 20, scale 2.0 and threshold 1.5: a moves left by
					// 25, c becomes 120 + 60 = 180, and a then gains 90.
					if (app.btl_chr_scale[idx, 0] <= x) {
						b -= (int)(app.btl_chr_pos_ofsz[idx] * 90);
						c = app.btl_chr_width[idx] + d;
					}
					else {
						if ((app.btl_chr_flg2[idx] & 4194304) != 0) {
							b += btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4];
						}
						if (app.big_emy_flg && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 4096) != 0) {
							b -= KEY_DIR_26;
						}
						a -= (int)((app.btl_chr_scale[idx, 0]- x) * app.btl_chr_width[idx]) / 2;
						// The depth term sits inside the subtracted expression, so here it raises
						// b by pos_ofsz*90. The unscaled branch lowers b by the same term.
						b -= (int)((app.btl_chr_scale[idx, 1] - y) * app.btl_chr_height[idx]) / 2 - (int)(app.btl_chr_pos_ofsz[idx] * 90);
						c = app.btl_chr_width[idx] + d + (int)((app.btl_chr_scale[idx, 0] - x) * (app.btl_chr_width[idx] + d));
					}
					a += c / 2;
					b -= 90;
				}
				// Clamped so the marker is never drawn above y 105. Its y also shifts by
				// app.curTim2.
				if (b < 105) {
					b = 105;
				}
				draw_ptn_sub(app, 264, a - KEY_DIR_3 + 9, b + KEY_DIR_6 + app.curTim2, 100, KEY_DIR_ANA_ALL, 0);
			}
			// e is fixed at 1, so the colour is reapplied unchanged.
			e = 1f;
			g3d_col_set_chr(app, app.btl_chr_area[idx], app.btl_chr_col[idx, 0] * e, app.btl_chr_col[idx, 1] * e, app.btl_chr_col[idx, 2] * e, app.btl_chr_alpha_now[idx], 0);
		}
		if (idx < app.btl_ply_max) {
			set_draw_ofs(screen_ofx, screen_ofy);
		}
	}
	/// <summary>
	/// Nonzero zoku selects icon 75+zoku-1 (zoku 1 gives 75), and zero selects 77. The gauge always
	/// starts KEY_DIR_4 to the right of the icon, and x is clamped to 0.
	/// </summary>
	void stat_emy_hp_draw(GameLib app, int num, int num_max, int zoku, int x, int y, int idx) {
		int a;
		int b = 100;
		int c = 100;
		a = KEY_DIR_4;
		if (x < 0) {
			x = 0;
		}
		if (zoku != 0) {
			draw_ptn_sub(app, 75 + zoku - 1, x, y - 4, KEY_DIR_13, KEY_DIR_13, 0);
			stat_gage_draw_sub(app, num, num_max, x + a, y, 0, b, c);
		}
		else {
			draw_ptn_sub(app, 77, x, y - 4, KEY_DIR_13, KEY_DIR_13, 0);
			stat_gage_draw_sub(app, num, num_max, x + a, y, 0, b, c);
		}
	}
	/// <summary>
	/// Anchors the bar from the same geometry as tag_area_draw, adds btl_scr_ofs_x, and centres it
	/// by subtracting KEY_DIR_ANA_ALL4. y is clamped to at least 159.
	/// </summary>
	void emy_hp_bar_draw(GameLib app, int idx) {
		int a = 10;
		int b = app.btl_chr_down_x[idx] - (app.btl_chr_width[idx] >> 1) * emy_draw_rate_get(app, idx) / 100 + shared_data.btl_scr_ofs_x + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][0];
		int c = app.btl_chr_down_y[idx] - app.btl_chr_height[idx] * emy_draw_rate_get(app, idx) / 100 + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][1] + KEY_DIR_6;
		int d = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][2];
		int e;
		float x = 1.5f;
		float y = 1.5f;
		if (app.btl_chr_size[idx] == 2) {
			x = 1.3f;
			y = 1.2f;
		}

		if (app.btl_chr_scale[idx, 0] <= x) {
			c -= (int)(app.btl_chr_pos_ofsz[idx] * 90);
			e = app.btl_chr_width[idx] + d;
		}
		else {
			if ((app.btl_chr_flg2[idx] & 4194304) != 0) {
				c += btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[idx]][4];
			}
			if (app.big_emy_flg && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 4096) != 0) {
				c -= KEY_DIR_26;
			}

			b -= (int)((app.btl_chr_scale[idx, 0] - x) * app.btl_chr_width[idx]) / 2;
			c -= (int)((app.btl_chr_scale[idx, 1] - y) * app.btl_chr_height[idx]) / 2 - (int)(app.btl_chr_pos_ofsz[idx] * 90);
			e = app.btl_chr_width[idx] + d + (int)((app.btl_chr_scale[idx, 0] - x) * (app.btl_chr_width[idx] + d));
		}
		b += e / 2 - KEY_DIR_ANA_ALL4;
		if (c < 159) {
			c = 159;
		}
		// If either flag is set, the gauge shows 0 against the maximum instead of
		// btl_chr_hp_write.
		if ((app.btl_chr_flg2[idx] & 2097152) != 0 || (app.btl_chr_flg[idx] & 131072) != 0) {
			// idx - btl_ply_max indexes enemy-only tables, so idx must be an enemy slot.
			stat_emy_hp_draw(app, 0, app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], b, c, idx);
		}
		else {
			stat_emy_hp_draw(app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], b, c, idx);
		}
		btl_stat_ptn_draw(app, idx, b + 65, c + KEY_DIR_SC_DN, app.btl_chr_stat[idx]);
	}
	void btl_skl_motion_reset(GameLib app) {
		// Acts only when the first queued actor is a party member and other_flg lacks the
		// KEY_DIR_2 bit.
		if (app.btl_act_que_tbl[0] < app.btl_ply_max && ((int)app.other_flg & KEY_DIR_2) == 0) {
			if (skl_hatudou_motion_type[app.skillIdxSta] == 0) {
				// Motion 7 plays when status bits 48896 are set or HP falls below a fifth of max.
				// For example, with max 503 the limit is 100, so HP 99 triggers it.
				if (btl_stat_chk(app, app.btl_act_que_tbl[0], 48896) != 0 || btl_chr_hp_get(app, app.btl_act_que_tbl[0]) < btl_chr_hpmax_get(app, app.btl_act_que_tbl[0]) / 5) {
					btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]]], 7, 0f, 0);
				}
				else {
					btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]]], motion_chg_chk(app, app.btl_act_que_tbl[0], 0), 0f, 0);
				}
			}
			else {
				if (btl_stat_chk(app, app.btl_act_que_tbl[0], 48896) != 0 || btl_chr_hp_get(app, app.btl_act_que_tbl[0]) < btl_chr_hpmax_get(app, app.btl_act_que_tbl[0]) / 5) {
					btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]]], 7, 0f, 0);
				}
				else {
					btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]]], motion_chg_chk(app, app.btl_act_que_tbl[0], 0), 0f, 0);
				}
			}
		}
	}
	void cha_btl_trans_obj_reset(GameLib app, int chr) {
	}
	/// <summary>
	/// Returns 1 if flag2 has any bit of 2304 or the equipment check for KEY_DIR_8 is nonzero,
	/// otherwise 0.
	/// </summary>
	int berserker_chk(GameLib app, int idx) {
		int a = 0;
		if ((app.btl_chr_flg2[idx] & 2304) != 0 || soubi_kouka_chk(app, idx, KEY_DIR_8) != 0) {
			a = 1;
		}
		return a;
	}
	void ran_critical_flash_req(GameLib app, int wait) {
		// Stored as a byte, so values above 255 wrap.
		app.ran_critical_flash_wait = (byte)wait;
	}
	/// <summary>
	/// Each call counts the wait down by one. The call that reaches zero sets the other_flg bit and
	/// requests 3 vibration ticks, so a request of 1 fires on the next call. A wait of 0 does
	/// nothing.
	/// </summary>
	void ran_critical_flash_chk(GameLib app) {
		if (app.ran_critical_flash_wait != 0) {
			app.ran_critical_flash_wait--;
			if (app.ran_critical_flash_wait == 0) {
				app.other_flg |= SYS_KEY_BUTTON_OFF;
				vib_time_set(app, 3);
			}
		}
	}
}
