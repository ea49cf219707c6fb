public partial class gameSystem
{
	
	// price, item pairs (none known)
	private short[] item_guild_shop_tbl = new short[0];
	// the shipped stock of shop 0 (the message command's): HP item, world map item, seed, jewels (heal, attack skill), weapon, armour
	private static readonly int[] shop_stock = { 3, 23, 29, 62, 63, 100, 200 };
	// shop bits by item 0..338
	private int[] item_shop_tbl = stock_tbl(339, 0, 1);
	// price by item (-1, not sold)
	private int[] item_price_tbl = stock_tbl(400, -1, 10);
	static int[] stock_tbl(int size, int none, int val) {
		int[] tbl = fill_tbl(size, none);
		foreach (int i in shop_stock) tbl[i] = val;
		return tbl;
	}
	// point shop rows: price, -, item, set size, cap (none known)
	private static short[, ] kakin_item_para = new short[0, 5];
	private int msg_skip_wait;		// frames that still swallow keys after a message line (5 at a new message)

	
	/// <summary>
	/// Fills the shop menu's parallel lists (name, item number, price, buy count), each indexed by
	/// mnuMax, for menu types 1, 2, 7 and 9. Type 1 lists stock at full price, type 2 lists held
	/// goods at half price, and types 7 and 9 copy table prices as they stand. The tail then resets
	/// cursor and input state.
	/// </summary>
	private void shop_menu_make(gameSystem.GameLib app, int menu_type, int shop_no) {
		// Every branch appends from index 0, so the count must be reset first. An unknown menu_type
		// leaves an empty list but still resets the cursor.
		app.mnuMax = 0;
		// Type 9 writes 0 back here before returning.
		app.scr_hensu[301] = (short)menu_type;
		if (menu_type == 1) {
			for (int i = 0; i < 339; i++) {
				// & binds looser than <<, so this tests bit shop_no. stock_tbl sets the value 1
				// (bit 0) on each stocked item, so for shop_no 0 the mask is 1 and item 23
				// matches.
				if ((item_shop_tbl[i] & 1 << shop_no) != 0) {
					// && binds tighter than ||. Filter 0 keeps items whose first data word has any
					// of bits 16, 32 or 128 (mask 176). Filter 1 keeps items with any of the low
					// three bits (mask 7). Any other value in scr_hensu[303] lists nothing.
					if (app.scr_hensu[303] == 0 && (item_dat_tbl[i][0] & 176) != 0 || app.scr_hensu[303] == 1 && (item_dat_tbl[i][0] & 7) != 0) {
						if (japan) {
							app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[i];
						}
						else {
							app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[i];
						}
						app.shop_item_list[(int)app.mnuMax] = (short)i;
						app.shop_price_list[(int)app.mnuMax] = item_price_tbl[i];
						app.shop_buy_num_list[(int)app.mnuMax] = 0;
						app.mnuMax += 1;
					}
				}
			}
			app.shop_mode = 0;
			app.shop_all_price = 0;
			app.selSubMnu = 0;
		}
		else if (menu_type == 2) {
			app.selGrp = 0;
			app.selOdr = 0;
			// A value of 1 in scr_hensu[287] gives type 0, the weapon list. Any other value takes
			// the item path below.
			app.shop_sell_type = (sbyte)(app.scr_hensu[287] - 1);
			if (app.shop_sell_type == 0) {
				// Collects the indices of the weapon slots that are not -1, then sorts them. A
				// slot's index, not its value, goes into have_item_list.
				for (int j = 0; j < get_now_wep_have_max(app); j++) {
					if (app.scr_hensu[1700 + j] != -1) {
						short[] have_list = app.have_item_list;
						short idx;
						// Post-increment: the old count is the write index.
						app.mnuMax = (short)((idx = app.mnuMax) + 1);
						have_list[(int)idx] = (short)j;
					}
				}
				wep_sort_list(app, app.have_item_list, 0, (short)app.mnuMax);
				for (int j = 0; j < app.mnuMax; j++) {
					// The low byte of the slot value plus 100 gives the item number, and the high
					// byte is passed to get_wep_slot_num. For example, 0x0200 gives item 100 with
					// byte 2.
					int item_no = (int)(app.scr_hensu[1700 + app.have_item_list[j]] & 255) + 100;
					app.shop_item_list[j] = (short)item_no;
					if (item_price_tbl[item_no] >= 0) {
						app.shop_price_list[j] = item_price_tbl[item_no] / 2;
						// This adds 5% per count returned, in integer arithmetic. With a base of
						// 10, half is 5; a count of 2 adds 5*10/100 = 0, so the price stays 5.
						app.shop_price_list[j] += app.shop_price_list[j] * (int)(get_wep_slot_num(app, (short)((int)(app.scr_hensu[1700 + (int)app.have_item_list[j]] >> 8 & 255))) * 5) / 100;
					}
					else {
						app.shop_price_list[j] = -1;
					}
					app.shop_buy_num_list[j] = 0;
				}
			}
			else {
				for (int j = 0; j < 339; j++) {
					// Lists owned items, taken from the flags at 660 and up, whose data word has
					// bit 0 clear. A price of -1 (not sold) stays -1 rather than being halved.
					if (app.scr_flg[660 + j] != 0 && (item_dat_tbl[j][0] & 1) == 0) {
						if (japan) {
							app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[j];
						}
						else {
							app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[j];
						}
						app.shop_item_list[(int)app.mnuMax] = (short)j;
						if (item_price_tbl[j] >= 0) {
							app.shop_price_list[(int)app.mnuMax] = item_price_tbl[j] / 2;
						}
						else {
							app.shop_price_list[(int)app.mnuMax] = -1;
						}
						app.shop_buy_num_list[(int)app.mnuMax] = 0;
						app.mnuMax += 1;
					}
				}
				// Covers 55 more items, numbered 339 to 393, from the flags at 600 to 654. These
				// numbers still fit in the 400-entry price table.
				for (int j = 0; j < 55; j++) {
					if (app.scr_flg[600 + j] != 0) {
						app.shop_item_list[(int)app.mnuMax] = (short)(j + 339);
						if (japan) {
							app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
						}
						else {
							app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
						}
						if (item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] >= 0) {
							app.shop_price_list[(int)app.mnuMax] = item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] / 2;
						}
						else {
							app.shop_price_list[(int)app.mnuMax] = -1;
						}
						app.shop_buy_num_list[(int)app.mnuMax] = 0;
						app.mnuMax += 1;
					}
				}
			}
			app.shop_mode = 1;
			app.shop_all_price = 0;
			app.sftKeyChg2 = KEY_DIR_16;
		}
		else if (menu_type == 7) {
			// Each row is a price, item pair. When scr_hensu[99] is 0, the count becomes
			// KEY_DIR_28 whatever the table length.
			int row_cnt = (int)this.item_guild_shop_tbl.Length / 2;
			if (app.scr_hensu[99] == 0) {
				row_cnt = KEY_DIR_28;
			}
			int j = 0;
			app.shop_mode = 4;
			while (j < row_cnt) {
				if (japan) {
					app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[(int)this.item_guild_shop_tbl[j * 2 + 1]];
				}
				else {
					app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[(int)this.item_guild_shop_tbl[j * 2 + 1]];
				}
				app.shop_item_list[(int)app.mnuMax] = this.item_guild_shop_tbl[j * 2 + 1];
				// These prices are used unhalved.
				app.shop_price_list[(int)app.mnuMax] = this.item_guild_shop_tbl[j * 2];
				app.shop_buy_num_list[(int)app.mnuMax] = 0;
				app.mnuMax += 1;
				j++;
			}
			app.shop_all_price = 0;
		}
		else if (menu_type == 9) {
			// One menu row is made per point-shop row, with the item from column 2 and the price
			// from column 0. With zero rows the list stays empty.
			int row_cnt = kakin_item_para.GetLength(0);
			for (int j = 0; j < row_cnt; j++) {
				if (japan) {
					app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[(int)kakin_item_para[j, 2]];
				}
				else {
					app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[(int)kakin_item_para[j, 2]];
				}
				app.shop_item_list[(int)app.mnuMax] = (short)kakin_item_para[j, 2];
				app.shop_price_list[(int)app.mnuMax] = (int)kakin_item_para[j, 0];
				app.shop_buy_num_list[(int)app.mnuMax] = 0;
				app.mnuMax += 1;
			}
			app.shop_mode = 8;
			app.shop_all_price = 0;
			app.selSubMnu = 0;
			app.scr_hensu[301] = 0;
			analytics_item_init();
		}
		// Runs for every menu_type, including unknown ones, so the cursor and page always start at
		// the first row. The flick and touch input are set up again for the new list.
		app.shop_sel_flg = 0;
		app.shop_sel_wait = 0;
		app.menu_csr = 0;
		app.menu_idx_start = 0;
		app.player_max = (sbyte)player_num_get(app);
		menu_flick_init(app);
		page_window_touch_init(app);
		return;
	}
	/// <summary>
	/// Clears the per-line message flags. If a wait is pending, it ends the current line, and it
	/// also restores map, window and character state when scr_msg_idx is -1. Without a wait, it
	/// only drops a nonzero message speed to 0.
	/// </summary>
	private void next_msg_set(gameSystem.GameLib app, int snd_flg) {
		// The voice request is kept in the _bk field before being cleared.
		app.scr_voice_req_flg_bk = (short)app.scr_voice_req_flg;
		app.scr_voice_req_flg = 0;
		app.scr_snd_req_flg = (app.scr_bgm_req_flg = 0);
		app.mes_vib_flg = 0;
		app.mes_gold_flg = 0;
		app.mes_medal_flg = 0;
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		app.bup_not_clr = false;
		// Effect drawing survives into the next line while mov_next_flg is set.
		if (!app.mov_next_flg) {
			app.efe_draw_flg = 0;
			app.efe_draw_key_wait = 0;
		}
		app.msg_null_flg = 1;
		if (app.scr_msg_wait != 0) {
			if (app.gamPha == 13) {
				app.joy_wait = 3L;
			}
			else {
				app.not_flip_cnt = 2;
			}
			app.mes_fuki_bit = 0;
			app.mes_flg_bit = (app.mes_hen_bit = (app.mes_befe_bit = (app.item_set_flg = (app.item_clr_flg = (app.top_msg_set_flg = (app.tefe_set_flg = 0))))));
			app.mes_flg_hen_rnd_bit = (app.mes_flg_hen_rnd_cnt = 0);
			app.old_scr_msg_wait = 1;
			scr_msg_clr(app);
			if (app.scr_msg_idx == -1) {
				// -9 clears only the bit of value 8.
				app.cptDrw &= -9;
				if (app.scr_hensu[7] == 0) {
					app.map_rewrite_flg = 1;
				}
				app.name_win_cod = 999;
				bup_set(app, 0, 3);
				app.scr_hensu[286] = 0;
				app.yad_plate_flg = 0;
				app.scr_msg_disp_up_flg = 0;
				app.scr_msg_win_put_flg = 0;
				fukidasi_ctrl(app, 253);
				app.scr_hensu[97] = -1;
				app.scr_msg_fuki_cancel_flg = 0;
				app.scr_msg_fuki_pos_x = 0;
				// Turns the event character back to its starting direction, but only when it is
				// not the player, flag bits 64 and 128 are clear, and its image number is within 0
				// to 60.
				if (app.eve_chr_num != app.plyIdx && (app.gchr_flg[app.eve_chr_num] & 192) == 0 && app.gchr_image_num[app.eve_chr_num] >= 0 && app.gchr_image_num[app.eve_chr_num] <= 60) {
					app.gchr_muki[app.eve_chr_num] = app.gchr_make_muki[app.eve_chr_num];
				}
				if (app.gamPha == 10) {
					app.not_flip_cnt = 3;
					image_delete(app, 4);
				}
				else if (app.gamPha == 13) {
					ctl_img_free(app);
					if (shared_data.all_img[34] != -1) {
						image_delete(app, 34);
					}
					if (shared_data.all_img[8] != -1) {
						image_delete(app, 8);
					}
				}
				// While characters are still moving, the wait is set to 3 instead of ending.
				if (app.move_chr_cnt > 0 && (app.move_aft_eve == -1 || app.move_chr_cnt > 1)) {
					app.scr_msg_wait = 3;
				}
				else if (app.scr_flg[13] != 0) {
					app.scr_flg[13] = 0;
				}
				app.scr_unprotect_flg = 0;
				// -33 clears only bit 32.
				shared_data.sys_window_flg &= -33;
				app.ply_next_pos_wait = 5;
				app.scr_hensu[318] = 0;
				if (sp_chr_save_chk(app) != 0 && app.scr_hensu[261] == 0) {
					game_q_save_flg = 0L;
					game_save(app, now_get_game_time(app), 3);
				}
				app.player_walk_end_flg_bk = 0;
				app.player_walk_end_flg = 0;
				// Recomputes the talk target from the player's current position and facing.
				app.bk_talk_id = talk_chk(app, (int)app.plyIdx, app.gchr_x[(int)app.plyIdx], app.gchr_y[(int)app.plyIdx], app.gchr_move_muki[(int)app.plyIdx], 0);
				app.scr_voice_req_flg = 0;
				app.scr_tbox_msg_flg = 0;
			}
			mes_worp_chk(app);
			msg_jmp_chk(app);
			app.scr_now_chk_msg = -1;
			app.tbox_wep_idx = 0;
		}
		else if (app.scr_msg_spd > 0) {
			app.scr_msg_spd = 0;
		}
		return;
	}
	/// <summary>
	/// Clears the msgFlg bits from cptDrw and sets bit 512 when bupNotClr is true. For example,
	/// cptDrw 0x20F with msgFlg 0x0F becomes 0x200.
	/// </summary>
	private void cptDraw_clr(gameSystem.GameLib app, bool bupNotClr) {
		app.cptDrw &= ~app.msgFlg;
		if (bupNotClr) {
			app.cptDrw |= 512;
		}
		return;
	}
	/// <summary>
	/// Calls scr_go_sub with input hidden during several countdowns, then restores the real input
	/// so later code in the frame still sees it.
	/// </summary>
	private int scr_go(gameSystem.GameLib app, int mode) {
		// When drawing starts after a frame without it, input is hidden for 3 calls.
		if (app.scr_msg_draw_cnt_old == 0 && app.scr_msg_draw_cnt != 0) {
			app.spc_key_zero_cnt_time = 3;
		}
		long joyTrg = app.joyTrg;
		long joyCnt = app.joyCnt;
		if (app.not_key_zero_cnt_time > 0) {
			app.not_key_zero_cnt_time--;
			if (app.scr_msg_draw_cnt_old == 0 && app.not_key_zero_cnt_time > 10) {
				app.not_key_zero_cnt_time = 10;
			}
		}
		// Counts the calls since drawing stopped, capped at 2.
		if (app.scr_msg_draw_cnt_old == 0) {
			if (app.not_scr_msg_draw_cnt < 2) {
				app.not_scr_msg_draw_cnt++;
			}
		}
		else {
			app.not_scr_msg_draw_cnt = 0;
		}
		int scr_msg_put_cnt = app.scr_msg_put_cnt;
		// When nothing is printed and no exemption is running, input is muted for 2 calls, unless
		// drawing has been off for 2 calls.
		if (app.scr_msg_put_cnt <= 0 && app.not_key_zero_cnt_time == 0 && app.not_scr_msg_draw_cnt < 2) {
			app.key_zero_cnt_time = 2;
		}
		if (app.key_zero_cnt_time > 0 || (app.scr_msg_draw_flg_cnt != 0 && app.scr_msg_draw_flg_cnt_max > 0)) {
			if (app.scr_msg_draw_flg_cnt_max > 0) {
				app.scr_msg_draw_flg_cnt_max--;
			}
			app.key_zero_cnt_time--;
			app.joyTrg = 0L;
			app.joyCnt = 0L;
		}
		if (app.spc_key_zero_cnt_time > 0) {
			app.spc_key_zero_cnt_time--;
			app.joyTrg = 0L;
			app.joyCnt = 0L;
		}
		// msg_skip_wait only counts down while msg_null_flg is 0.
		if (app.msg_null_flg == 0 && this.msg_skip_wait > 0) {
			this.msg_skip_wait--;
			app.joyTrg = 0L;
			app.joyCnt = 0L;
		}
		int ret = scr_go_sub(app, mode);
		// When this call printed the last character of a line, 2 more muted calls are added.
		if (scr_msg_put_cnt != app.scr_msg_cnt_max && app.scr_msg_put_cnt == app.scr_msg_cnt_max) {
			this.msg_skip_wait += 2;
		}
		if ((app.scr_msg_record == 0 || scr_msg_put_cnt != app.scr_msg_cnt_max) && app.scr_msg_put_cnt != 0 && app.scr_msg_put_cnt == app.scr_msg_cnt_max && app.scr_msg_draw_chk == 0) {
			app.scr_msg_record = 1;
			app.scr_msg_draw_chk = 999;
		}
		app.joyTrg = joyTrg;
		app.joyCnt = joyCnt;
		// The draw count is moved to _old so the next call can see a start of drawing.
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt;
		app.scr_msg_draw_cnt = 0;
		return ret;
	}

}
