/*
 * Draws one page of a grid list of items, weapons, skills or shop entries, one frame per cell, and
 * can register a touch or key region for each cell. draw_type picks which per-row availability
 * checks run and how each row's contents are laid out. Each row computes an opacity percentage f
 * and a highlight bit (16384) in attr; these shape the frame, icons and text colour. keyitem_flg,
 * set from menu and dialog state before the loop, decides whether sys_key_req runs per cell. When
 * app.menu_pos_add_x is nonzero, drawing goes into a requested 2D layer and two pages are drawn
 * side by side; the opening and closing blocks that switch this layer must stay paired.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

	/// <summary>
	/// Cells are laid out x_line per row at pitch xwh by yht, starting at list index draw_idx_sta,
	/// draw_dip_max cells per page. Indexes at or beyond list_max get an empty frame. now_sel is
	/// the selected list index: stop_sel 0 highlights it and colours it yellow, 2 only colours it
	/// yellow. Key ids start at sys_key_st, and a negative value turns key registration off.
	/// </summary>
	private void item_list_draw2 (GameLib app, int sx, int sy, int wh, int ht, int xwh, int yht, short[] list, string[] draw_str_tbl, int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int option, int sys_key_st) {
		int i, j, x, y, f, num, sub_num, no, attr, icon_no;
		int key_x, key_y, ng_flg;
		int keyitem_flg, disp_max, island_y, frame_w, tmp_num;
		int bg, bg_pos_x, bg_pos_y, bg_x, top_y, draw_x, draw_y, ofs_x, ofs_y, frame_ptn;
		int weapon_idx, have_idx, tmp_a;
		
		// Defaults: keyitem_flg 0 allows key regions, disp_max -1, one page (bg 1) drawn forward
		// (bg_pos_y 1), and frame width scale 100.
		keyitem_flg = 0;
		disp_max = -1;
		island_y = -1;
		frame_w = 100;
		bg = 1;
		bg_pos_y = 1;
		weapon_idx = 0;
		tmp_a = 0;
		// Any setting of keyitem_flg to 1 stops sys_key_req for every cell on this call, though
		// type 9 can recompute it per row further down.
		if (draw_type == 0 || draw_type == 9) {
			if ((app.mnuFlg & 0x18102080) != 0) {
				keyitem_flg = 1;
			}
		} else if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == 11) {
			if ((app.mnuFlg & 0x00002080) != 0) {
				keyitem_flg = 1;
			}
			// For these types disp_max holds a per-character value read at scr_hensu[1050 +
			// show_chr]. It is later passed to skill_use_chk and compared with 6.
			disp_max = app.scr_hensu [1050 + app.show_chr];
			island_y = app.show_chr;
		} else if (draw_type == 6) {
			if (app.shop_sel_flg != 0) {
				keyitem_flg = 1;
			}
		} else if (draw_type == 10) {
			if (app.selOpt > 0) {
				keyitem_flg = 1;
			}
			disp_max = app.scr_hensu [269 + app.show_chr];
			island_y = app.show_chr;
		} else if (draw_type == KEY_DIR_2 || draw_type == KEY_DIR_3) {
			if (app.selSys != 0) {
				keyitem_flg = 1;
			}
		} else if (draw_type == KEY_DIR_5) {
			tmp_a = app.now_max_cost - combo_cost_get (app, app.scr_hensu [269 + app.show_chr], -1);
		}
		
		// An open dialog blocks key registration whatever the draw_type.
		if (app.dialogFlg != 0) {
			keyitem_flg = 1;
		}
		
		x = sx;
		y = sy;
		
		// lib_room移動時の対処 ----▼
		if (app.menu_pos_add_x != 0) {
			// Pending requests are flushed before a new layer starts, so earlier drawing does not
			// land in it. The layer is 960 wide and as tall as the page's whole rows. For example,
			// draw_dip_max 8 and x_line 2 give 4 rows of yht; integer division drops a partial
			// row.
			req_flush (1);
			g2d_req_init (layer_zoom [cam_layer], (float)screen_ofx, (float)(y - screen_ofy), 960, yht * (draw_dip_max / x_line), 480, (yht * (draw_dip_max / x_line) / 2));
			clip_enable_flg = false;
			// Draw coordinates become layer-local: y works out to -screen_ofy, and x is shifted by
			// screen_ofx.
			x -= screen_ofx;
			y -= (sy + screen_ofy);
			// Two pages are drawn while the list slides, and no key regions are registered during
			// the slide.
			bg = 2;
			keyitem_flg = 1;
		}
		// lib_room移動時の対処 ----▲
		
		top_y = y;
		tmp_num = draw_idx_sta;
		
		// Runs once normally, or twice during a slide, where pass 1 draws the neighbouring page.
		for (bg_pos_x = 0; bg_pos_x < bg; bg_pos_x++) {
			bg_x = x + app.menu_pos_add_x;
			// A positive slide offset makes the second page the previous one, placed to the left.
			// For example, with draw_dip_max 6 the start index drops by 6 and bg_x moves by -960.
			// A negative offset gives the next page at +960.
			if (bg_pos_x != 0 && app.menu_pos_add_x > 0) {
				bg_pos_y = -1;
			}
			// A flick jump index, when set, replaces the computed start of the second page.
			if (app.menu_flick_jump_idx >= 0 && bg_pos_x > 0) {
				tmp_num = app.menu_flick_jump_idx;
			} else {
				tmp_num += draw_dip_max * bg_pos_x * bg_pos_y;
			}
			bg_x += 960 * (bg_pos_x * bg_pos_y);
			j = tmp_num;
			frame_ptn = KEY_DIR_25;
			if (draw_type == 14 || draw_type == KEY_DIR_1 || draw_type == KEY_DIR_2 || draw_type == KEY_DIR_3 || draw_type == KEY_DIR_4 || draw_type == 9 || draw_type == 6) {
				frame_ptn = KEY_DIR_24;
			}
			if (draw_type == 11) {
				frame_w = 150;
			}
			
			// i is the cell position on the page and j is the list index it shows; both advance
			// together.
			for (i = 0; i < draw_dip_max; i++, j++) {
				// Example with x_line 2: i = 3 gives column 1, row 1, so ofs_x = xwh and ofs_y =
				// yht.
				ofs_x = i % x_line * xwh;
				ofs_y = i / x_line * yht;
				key_x = sx + ofs_x;
				key_y = sy + ofs_y;
				draw_x = bg_x + ofs_x;
				draw_y = top_y + ofs_y;
				
				// Past the end of the list a cell gets only a dimmed frame. continue skips the key
				// registration at the loop's end, so these cells are never selectable.
				if (j >= list_max) {
					draw_ptn_sub2 (app, frame_ptn, draw_x, draw_y, 100, 100, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
					continue;
				}
				
				// f is an opacity percentage: 100 is full, and any other value greys the row's
				// text further down. attr starts without the highlight bit.
				f = 100;
				no = list [j];
				attr = KEY_DIR_2;
				// Colours are reset for every row so that a yellow or grey colour from the
				// previous row does not carry over.
				__setColor (app, 0xFFFFFF);
				setShadowColor (app, 0);
				// The selection highlight is skipped while the page slides.
				if (j == now_sel && (stop_sel == 0 || stop_sel == 2) && app.menu_pos_add_x == 0) {
					if (stop_sel == 0) {
						attr |= 16384;
					}
					__setColor (app, 0xFFFF00);
				}
				
				if (draw_type == 0) {
					// Outside battle with selGrp 0, items lacking the KEY_DIR_2 bit in
					// item_dat_tbl[no][0] are dimmed. In battle the checks run in order and the
					// first that matches dims the row.
					if ((item_dat_tbl [no][0] & KEY_DIR_2) == 0 && app.selGrp == 0 && !app.battle_flg) {
						attr = KEY_DIR_2 | (attr & 16384);
						f = KEY_DIR_ANA_ALL;
					}
					if (app.battle_flg && item_dat_tbl [no][2] != KEY_DIR_25) {
						if ((item_dat_tbl [no][2] == KEY_DIR_13 || item_dat_tbl [no][2] == KEY_DIR_14) && living_chr_get (app, 0) + jyogai_chk (app, 0) == app.btl_ply_max) {
							f = KEY_DIR_ANA_ALL;
						} else if (exp_up_item_use_chk (app, no) == 0) {
							f = KEY_DIR_ANA_ALL;
						} else if ((item_effect_no_tbl [no][2] & 65536) != 0) {
							if (app.scr_hensu [317] == 999 || app.scr_hensu [317] == 171 || app.scr_hensu [317] == 166) {
								f = KEY_DIR_ANA_ALL;
							}
						}
					}
				} else if (draw_type == 2 || draw_type == 1) {
					// option 0 checks the skill for the disp_max character against scr_hensu[410 +
					// disp_max]. option 1 checks it against the acting battler's value taken from
					// btl_act_que_tbl[0].
					ng_flg = 0;
					if (option == 0) {
						ng_flg = skill_use_chk (app, disp_max, no, app.scr_hensu [410 + disp_max], 0);
					} else if (option == 1) {
						int sp = app.btl_chr_sp_write [app.btl_act_que_tbl [0]];
						// Skill ids 72 to 113 are checked against the bp array instead of sp.
						if (no >= 72 && no < 114) {
							sp = app.btl_chr_bp_write [app.btl_act_que_tbl [0]];
						}
						// The row starts disabled and is enabled only by the combo flag or a
						// passing check. When scr_hensu[317] is 150 every row stays disabled.
						ng_flg = 1;
						if (app.scr_hensu [317] != 150) {
							if (app.bcombo_ply_flg || skill_use_chk (app, disp_max, no, sp, 1) == 0) {
								ng_flg = 0;
							}
						}
					}
					if (ng_flg != 0) {
						f = KEY_DIR_ANA_ALL;
						attr = KEY_DIR_2 | (attr & 16384);
					}
					if (app.battle_flg && skill_data_tbl [no][8] == KEY_DIR_8 && living_chr_get (app, 0) + jyogai_chk (app, 0) == app.btl_ply_max) {
						f = KEY_DIR_ANA_ALL;
						attr = KEY_DIR_2 | (attr & 16384);
					}
				} else if (draw_type == 6) {
					// The shop row is dimmed for a negative price, or per mode when the price
					// cannot be paid or the purchase would hit a stock limit. Queued amounts in
					// shop_buy_num_list[j] count toward the limit. For example, 97 held plus 2
					// queued reaches 99 and dims the row. Mode 0 splits weapons (bit 1 of
					// item_dat_tbl) from other items, and mode 8 uses kakin_item_para[j, 4] as its
					// limit.
					if (app.shop_price_list [j] < 0
						|| (app.shop_mode == 0 && (sint_cmp (app, app.scr_hensu, 308, app.shop_price_list [j]) < 0
							|| (item_dat_tbl [list [j]][0] & 1) == 0 && get_have_item_num (app, list [j], 0) + app.shop_buy_num_list [j] >= 99
							|| (item_dat_tbl [list [j]][0] & 1) != 0 && get_have_wep_num (app) + app.shop_buy_num_list [j] >= get_now_wep_have_max (app)))
						|| (app.shop_mode == 4 && (sint_get (app, app.scr_hensu, 255) - app.shop_price_list [j] < 0
							|| get_have_item_num (app, no, 0) + app.shop_buy_num_list [j] >= 99))
						|| (app.shop_mode == 8 && (kakin_dat_get (app) - app.shop_price_list [j] < 0
							|| get_have_item_num (app, no, 0) + app.shop_buy_num_list [j] >= kakin_item_para [j, 4]))
						|| (app.shop_mode == 8 && app.scr_hensu [99] == 0 && j >= kakin_item_para.GetLength (0))) {
						f = KEY_DIR_ANA_ALL;
						attr = KEY_DIR_2 | (attr & 16384);
					}
					// In these states the highlight and yellow colour are removed from the
					// selected row.
					if (app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0 && app.sys_save [KEY_DIR_17] != 0) {
						attr &= ~16384;
						__setColor (app, 0xFFFFFF);
					}
					if (app.shop_mode == 1 && app.shop_sell_type == 0) {
						// The entry at scr_hensu[1700 + index] packs two bytes: bits 8 to 15 are
						// read as the weapon parameter index, and the low byte plus 100 is the
						// item id. For example, 0x0305 gives weapon_idx 3 and item id 105.
						weapon_idx = app.scr_hensu [1700 + app.have_item_list [j]] >> 8 & 255;
						// In this sell list, weapons whose parameter 14 is nonzero are dimmed.
						if (get_wep_param (app, weapon_idx, 14) != 0) {
							f = KEY_DIR_ANA_ALL;
							attr = KEY_DIR_2 | (attr & 16384);
						}
					}
					if (app.shop_mode == 8 && app.selOdr != 0 && app.sys_save [KEY_DIR_17] != 0) {
						attr &= ~16384;
						__setColor (app, 0xFFFFFF);
					}
				} else if (draw_type == 10) {
					if (app.selOpt > 0) {
						attr &= ~16384;
					}
				} else if (draw_type == 11) {
					// A type 11 skill is dimmed when its cost from ace_shouhi_sp_get exceeds
					// scr_hensu[393].
					if (ace_shouhi_sp_get (app, app.show_chr, skill_data_tbl [no][0], no) > app.scr_hensu [393] * 100 / 100) {
						f = KEY_DIR_ANA_ALL;
					}
				} else if (draw_type == KEY_DIR_SC_UP) {
					if (app.selAsk == 0 && app.selEqu == 0) {
						attr &= ~16384;
						__setColor (app, 0xFFFFFF);
					}
				} else if (draw_type == KEY_DIR_SC_DN) {
					// no packs fields: its low 12 bits minus 1, and the bits above KEY_DIR_SC_UP
					// masked by KEY_DIR_1, are both passed to chr_zoku_chk. The row is dimmed only
					// when the first skill_gousei entry's low 12 bits minus 1 is below 72.
					if ((app.skill_gousei [0] & 4095) - 1 < 72 && chr_zoku_chk (app, (short)((no >> KEY_DIR_SC_UP) & KEY_DIR_1), (short)((no & 4095) - 1)) == 0) {
						f = KEY_DIR_ANA_ALL;
					}
				} else if (draw_type == KEY_DIR_2 || draw_type == KEY_DIR_3) {
					if (app.selOpt != 0 && app.sys_save [KEY_DIR_17] != 0) {
						attr &= ~16384;
						__setColor (app, 0xFFFFFF);
					}
				}
				
				// A highlighted frame scales the icade_col_par_get() percentage by f. For example,
				// 80 with f 50 gives 40.
				if ((attr & 16384) != 0) {
					draw_ptn_sub2 (app, frame_ptn, draw_x, draw_y, frame_w, 100, 0, 100, icade_col_par_get () * f / 100, 0, 0, 0, 0, 0, 0);
				} else {
					draw_ptn_sub2 (app, frame_ptn, draw_x, draw_y, frame_w, 100, 0, 100, f, 0, 0, 0, 0, 0, 0);
				}
				// Every dimmed row draws all its remaining text in grey.
				if (f != 100) {
					__setColor (app, 0x949494);
				}
				
				if (draw_type == 0 || draw_type == 5 || draw_type == 9) {
					if (draw_type == 9) {
						// Type 9 rows list weapons from shop_item_list[j], with the parameter byte
						// unpacked as described above.
						icon_no = get_item_icon (no);
						if (icon_no >= 0) {
							draw_ptn_sub2 (app, icon_no, draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_17, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
						}
						wep_name_draw (app, app.shop_item_list [j], draw_x + 60, draw_y + 10, 0, 8);
						wep_option_draw (app, draw_x + 58, draw_y + KEY_DIR_24, (short)(app.scr_hensu [1700 + app.shop_item_list [j]] >> 8 & 255), 0);
						if (japan) {
							drawString_sub (app, "ＡＴＫ", draw_x + 189 - KEY_DIR_2, draw_y + 72, 8);
						} else {
							drawString_sub (app, "ATK", draw_x + 189 - KEY_DIR_2, draw_y + 72, 8);
						}
						// Weapon item ids start at 100, so wep_str_tbl is indexed by no - 100.
						draw_kazu_str_sub (app, wep_str_tbl [no - 100], 1, draw_x + 366 - 80, draw_y + 72, 1, 8, KEY_DIR_2);
						// The attack bonus and its plus sign are drawn only when the bonus is
						// positive.
						num = get_have_wep_atk (app, app.shop_item_list [j], 2);
						if (num > 0) {
							if (japan) {
								drawString_sub (app, "＋", draw_x + 366 + 6 - USER_KEY_BUTTON_MAX, draw_y + 72, 8);
							} else {
								drawString_sub (app, "+", draw_x + 366 + 6 - USER_KEY_BUTTON_MAX, draw_y + 72, 8);
							}
							draw_kazu_str_sub (app, num, 1, draw_x + 366, draw_y + 72, 1, 8, KEY_DIR_2);
						}
						if (get_wep_param (app, (short)(app.scr_hensu [1700 + app.shop_item_list [j]] >> 8 & 255), 14) != 0) {
							// For type 9, keyitem_flg is reset on every row, so touch registration
							// follows parameter 14 of each weapon. A dialog, a slide or the
							// mnuFlg bits still block every row.
							keyitem_flg = 1;
							draw_ptn (app, 141, draw_x + 390 + 3, draw_y + KEY_DIR_23);
						} else {
							keyitem_flg = (app.dialogFlg != 0 || app.menu_pos_add_x != 0 || (app.mnuFlg & 0x18102080) != 0) ? 1 : 0;
							// When parameter 14 is zero, a red marker is filled if the row's price
							// entry is nonzero, then pattern 195 is drawn over it.
							if (app.shop_price_list [j] != 0) {
								__setColor (app, 0xFF0700);
								_fillRect (draw_x + 390 + 6, draw_y + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
							}
							draw_ptn (app, 195, draw_x + 390, draw_y + KEY_DIR_23);
						}
					} else if (draw_type == 0 || no != 9999) {
						if (draw_type == 5 && app.selEqu == 0) {
							// For type 5 with selEqu 0, the list holds owned-weapon indexes, which
							// are turned into item ids through the low byte plus 100.
							no = (app.scr_hensu [1700 + list [j]] & 255) + 100;
						}
						icon_no = get_item_icon (no);
						if (icon_no >= 0) {
							draw_ptn_sub2 (app, icon_no, draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
						}
						// The count lookup splits at id 339. For example, id 340 reads
						// scr_flg[601].
						if (no < 339) {
							num = app.scr_flg [660 + no];
						} else {
							num = app.scr_flg [600 + no - 339];
						}
						// Ids 200 to 249 draw a name, a count and DEF from amr_def_tbl[id - 200];
						// ids 100 to 199 draw a weapon name and its options; other ids draw a name
						// and a count.
						if (no >= 200 && no < 250) {
							draw_kazu_str_sub (app, num, 1, draw_x + 357 - KEY_DIR_2, draw_y + 10, 1, 8, KEY_DIR_2);
							drawString_sub (app, draw_str_tbl [no], draw_x + 60, draw_y + 10, 8);
							if (japan) {
								drawString_sub (app, "ＤＥＦ", draw_x + 260 - KEY_DIR_18, draw_y + KEY_DIR_28, 8);
							} else {
								drawString_sub (app, "DEF", draw_x + 260 - KEY_DIR_18, draw_y + KEY_DIR_28, 8);
							}
							draw_kazu_str_sub (app, amr_def_tbl [list [j] - 200], 1, draw_x + 260 + 97 - KEY_DIR_2, draw_y + KEY_DIR_28, 1, 8, KEY_DIR_2);
						} else if (no >= 100 && no < 200) {
							wep_name_draw (app, list [j], draw_x + 60, draw_y + 10, 0, 8);
							wep_option_draw (app, draw_x + 58, draw_y + KEY_DIR_24, (short)(app.scr_hensu [1700 + list [j]] >> 8 & 255), 0);
						} else {
							draw_kazu_str_sub (app, num, 1, draw_x + 360 - KEY_DIR_2, draw_y + KEY_DIR_11, 1, 8, KEY_DIR_2);
							drawString_sub (app, draw_str_tbl [no], draw_x + 60, draw_y + KEY_DIR_11, 8);
						}
					} else if (japan) {
						drawString_sub (app, "装備を外す", draw_x + 60, draw_y + KEY_DIR_11, 8);
					} else {
						drawString_sub (app, "Unequip", draw_x + 60, draw_y + KEY_DIR_11, 8);
					}
				} else if (draw_type == KEY_DIR_7) {
					// A negative no marks an entry that is not yet shown by name: pattern 422 and
					// question marks are drawn, and -no is the skill id used for the icon.
					if (no <= -1) {
						draw_ptn_sub2 (app, 422, draw_x + 73, draw_y, 100, 100, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
						if (japan) {
							drawString_sub (app, "？？？？？？？？？", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
						} else {
							drawString_sub (app, "???", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
						}
						if (japan) {
							// Icon size and vertical offset differ between the Japanese and other
							// layouts.
							draw_ptn_sub2 (app, get_skill_icon (-no), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
						} else {
							draw_ptn_sub2 (app, get_skill_icon (-no), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3 + 2, KEY_DIR_ANA_ALL3, KEY_DIR_ANA_ALL3, 0, 100, f, 0, 0, 0, 0, 0, 0);
						}
					} else {
						if (japan) {
							drawString_sub (app, skill_name_tbl [no], draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
						} else {
							drawString_sub (app, e_skill_name_tbl [no], draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
						}
						if (japan) {
							draw_ptn_sub2 (app, get_skill_icon (no), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
						} else {
							draw_ptn_sub2 (app, get_skill_icon (no), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3 + 2, KEY_DIR_ANA_ALL3, KEY_DIR_ANA_ALL3, 0, 100, f, 0, 0, 0, 0, 0, 0);
						}
					}
				} else if (draw_type == 2 || draw_type == 1 || draw_type == 3 || draw_type == KEY_DIR_6) {
					if (no <= -1) {
						draw_ptn_sub2 (app, 422, draw_x + 73, draw_y, 100, 100, 0, 100, KEY_DIR_ANA_ALL, 0, 0, 0, 0, 0, 0);
						// For ids from 72 upward, the learn level from skill_data_tbl[-no][6] is
						// shown only when scr_hensu[KEY_DIR_6] is at least 100. Otherwise a
						// not-yet-learned text is shown.
						if (-no >= 72) {
							if (japan) {
								if (app.scr_hensu [KEY_DIR_6] >= 100) {
									drawString_sub (app, "ＬＶ" + get_str_large_num (app, skill_data_tbl [-no][6], 1) + "で習得", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
								} else {
									drawString_sub (app, "まだ習得できません。", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
								}
							} else if (app.scr_hensu [KEY_DIR_6] >= 100) {
								drawString_sub (app, "Learned at level " + get_str_large_num (app, skill_data_tbl [-no][6], 1) + ".", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
							} else {
								drawString_sub (app, "Not yet learned.", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
							}
						} else if (-no < KEY_DIR_SHARP) {
							// When disp_max is 6 the level comes from the id: (-no - 1) *
							// KEY_DIR_6. For example, no = -3 gives 2 * KEY_DIR_6.
							if (disp_max == 6) {
								if (japan) {
									drawString_sub (app, app.ply_name_tbl [1] + "がＬＶ" + get_str_large_num (app, (-no - 1) * KEY_DIR_6, 1) + "で習得", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
								} else {
									drawString_sub (app, app.ply_name_tbl [1] + " is learned at level " + get_str_large_num (app, (-no - 1) * KEY_DIR_6, 1) + ".", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
								}
							} else if (japan) {
								if (app.scr_hensu [KEY_DIR_6] >= 100) {
									drawString_sub (app, zoku_name_tbl [math_log (skill_data_tbl [-no][1])] + "ＬＶ" + get_str_large_num (app, skill_data_tbl [-no][6], 1) + "で習得", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
								} else {
									drawString_sub (app, "まだ習得できません", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
								}
							} else if (app.scr_hensu [KEY_DIR_6] >= 100) {
								drawString_sub (app, e_zoku_name_tbl [math_log (skill_data_tbl [-no][1])] + "Learned at level " + get_str_large_num (app, skill_data_tbl [-no][6], 1) + ".", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
							} else {
								drawString_sub (app, "Not yet learned.", draw_x + 60 - 8, draw_y + KEY_DIR_11, 8);
							}
						}
						if (japan) {
							if (disp_max == 6) {
								// When disp_max is 6 the icon id comes from otomon_para_get with 8
								// - no. For example, no = -3 passes 11.
								draw_ptn_sub2 (app, get_skill_icon (otomon_para_get (app, app.scr_hensu [249], 8 - no)), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
							} else {
								draw_ptn_sub2 (app, get_skill_icon (-no), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
							}
						} else if (disp_max == 6) {
							draw_ptn_sub2 (app, get_skill_icon (otomon_para_get (app, app.scr_hensu [249], 8 - no)), draw_x + KEY_DIR_SC_DN + 2, draw_y + KEY_DIR_3, KEY_DIR_ANA_ALL3, KEY_DIR_ANA_ALL3, 0, 100, f, 0, 0, 0, 0, 0, 0);
						} else {
							draw_ptn_sub2 (app, get_skill_icon (-no), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3 + 2, KEY_DIR_ANA_ALL3, KEY_DIR_ANA_ALL3, 0, 100, f, 0, 0, 0, 0, 0, 0);
						}
					} else {
						// Entries that can be shown are drawn by skill_data_draw, which receives
						// the row's opacity f and option.
						skill_data_draw (app, draw_x, draw_y, app.show_chr, no, f, option);
					}
				} else if (draw_type == 11 || draw_type == 10) {
					if (japan) {
						draw_ptn_sub2 (app, get_skill_icon (no), draw_x + KEY_DIR_4, draw_y + KEY_DIR_3, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
					} else {
						draw_ptn_sub2 (app, get_skill_icon (no), draw_x + KEY_DIR_4, draw_y + KEY_DIR_3 + 2, KEY_DIR_ANA_ALL3, KEY_DIR_ANA_ALL3, 0, 100, f, 0, 0, 0, 0, 0, 0);
					}
					if (japan) {
						// The font is changed for this row's name and cost, then set to KEY_DIR_10
						// at the end of the branch before any later drawing.
						setFont (0, KEY_DIR_18);
						drawString_sub (app, draw_str_tbl [no], draw_x + 65, draw_y + KEY_DIR_8, 8);
						drawString_sub (app, "ＴＧ", draw_x + 291 - KEY_DIR_22 + 180 - KEY_DIR_11, draw_y + KEY_DIR_8, 8, KEY_DIR_6);
						drawString_sub (app, "％", draw_x + 360 - KEY_DIR_2 + 4 + 180, draw_y + KEY_DIR_8, 8, KEY_DIR_6);
						draw_kazu_str_sub (app, ace_shouhi_sp_get (app, app.show_chr, skill_data_tbl [no][0], no), 1, draw_x + 360 - KEY_DIR_2 + 5 + 180 - KEY_DIR_11, draw_y + KEY_DIR_8, 1, 8, KEY_DIR_6);
					} else {
						setFont (0, KEY_DIR_16);
						drawString_sub (app, draw_str_tbl [no], draw_x + 65, draw_y + KEY_DIR_9, 8);
						drawString_sub (app, "TG", draw_x + 291 - KEY_DIR_22 + 180 - KEY_DIR_11 + KEY_DIR_16, draw_y + KEY_DIR_10, 8, KEY_DIR_4);
						drawString_sub (app, "%", draw_x + 360 - KEY_DIR_2 + 4 + 180 + KEY_DIR_4, draw_y + KEY_DIR_10, 8, KEY_DIR_6);
						draw_kazu_str_sub (app, ace_shouhi_sp_get (app, app.show_chr, skill_data_tbl [no][0], no), 1, draw_x + 360 - KEY_DIR_2 + 5 + 180 - KEY_DIR_11 + KEY_DIR_8, draw_y + KEY_DIR_10, 1, 8, KEY_DIR_4);
					}
					setFont (0, KEY_DIR_18);
					if (app.scr_hensu [317] == 150) {
						// Pattern 143 is drawn only when scr_hensu[317] is 150; its x moves by
						// curTim2 * 2.
						draw_ptn_sub2 (app, 143, draw_x + 600 + 10 + app.curTim2 * 2, draw_y + KEY_DIR_9, 100, 100, 0, 100, icade_col_par_get (), 0, 0, 0, 0, 0, 0);
					}
					setFont (0, KEY_DIR_10);
				} else if (draw_type == 14 || draw_type == 16 || draw_type == KEY_DIR_3 || draw_type == KEY_DIR_1) {
					// Types 14 and KEY_DIR_1 read owned-weapon indexes; types 16 and KEY_DIR_3
					// read shop indexes.
					if (draw_type == 14 || draw_type == KEY_DIR_1) {
						have_idx = app.have_item_list [j];
					} else {
						have_idx = app.shop_item_list [j];
					}
					// Id 9999 is shown with item id 380. Ids from 150 up read their item id from
					// scr_hensu[514 + no - 150] and their parameter index from scr_hensu[1694 +
					// have_idx - 150], and get an E mark. Other ids unpack the two bytes at 1700 +
					// have_idx.
					if (no == 9999) {
						no = 380;
					} else if (no >= 150) {
						no = app.scr_hensu [514 + (no - 150)];
						weapon_idx = app.scr_hensu [1694 + (have_idx - 150)];
						if (japan) {
							drawString_sub (app, "Ｅ", draw_x + 60 - KEY_DIR_16, draw_y + 10, 8);
						} else {
							drawString_sub (app, "E", draw_x + 60 - KEY_DIR_16, draw_y + 10, 8);
						}
					} else {
						no = (app.scr_hensu [1700 + have_idx] & 255) + 100;
						weapon_idx = app.scr_hensu [1700 + have_idx] >> 8 & 255;
					}
					icon_no = get_item_icon (no);
					if (icon_no >= 0) {
						draw_ptn_sub2 (app, icon_no, draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_17, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
					}
					// When have_idx is 9999 the row shows a count and name for no, with the count
					// read from scr_flg[600 + no - 339].
					if (have_idx != 9999) {
						wep_name_draw (app, have_idx, draw_x + 60, draw_y + 10, 0, 8);
						wep_option_draw (app, draw_x + 58, draw_y + KEY_DIR_24, weapon_idx, 0);
						if (japan) {
							drawString_sub (app, "ＡＴＫ", draw_x + 189 - KEY_DIR_2, draw_y + 72, 8);
						} else {
							drawString_sub (app, "ATK", draw_x + 189 - KEY_DIR_2, draw_y + 72, 8);
						}
						draw_kazu_str_sub (app, wep_str_tbl [no - 100], 1, draw_x + 366 - 80, draw_y + 72, 1, 8, KEY_DIR_2);
						num = get_have_wep_atk (app, have_idx, 2);
						if (num > 0) {
							if (japan) {
								drawString_sub (app, "＋", draw_x + 366 - USER_KEY_BUTTON_MAX + 4, draw_y + 72, 8);
							} else {
								drawString_sub (app, "+", draw_x + 366 - USER_KEY_BUTTON_MAX + 4, draw_y + 72, 8);
							}
							draw_kazu_str_sub (app, num, 1, draw_x + 366, draw_y + 72, 1, 8, KEY_DIR_2);
						}
						draw_ptn (app, 277, draw_x + KEY_DIR_27, draw_y + 76);
						draw_kazu_str_sub (app, get_wep_param (app, weapon_idx, 0), 1, draw_x + 58 + 61 - 4, draw_y + KEY_DIR_24 + 5 + KEY_DIR_15, 1, 8, KEY_DIR_2);
						if (draw_type == KEY_DIR_2) {
							if (get_wep_param (app, weapon_idx, 14) != 0) {
								draw_ptn (app, 141, draw_x + 390 + 3, draw_y + KEY_DIR_23);
							} else {
								if (app.shop_buy_num_list [j] != 0) {
									__setColor (app, 0xFF0700);
									_fillRect (draw_x + 390 + 6, draw_y + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
								}
								draw_ptn (app, 195, draw_x + 390, draw_y + KEY_DIR_23);
							}
						} else if (draw_type == KEY_DIR_3) {
							if (get_wep_param (app, weapon_idx, 14) != 0) {
								draw_ptn (app, 141, draw_x + 390 + 3, draw_y + KEY_DIR_23);
							}
						} else if (draw_type == KEY_DIR_1) {
							// Pattern 142 is used when parameter 14 is zero. Otherwise pattern 141
							// is drawn, shaken while lock_ani_time runs for the matching weapon:
							// times 4 to 1 give offsets 1, -1, 1, -1. The shared counter drops
							// once per matching row drawn, so the table index stays within 0 to 3
							// only while the counter starts at 4 or less.
							if (get_wep_param (app, weapon_idx, 14) == 0) {
								draw_ptn (app, 142, draw_x + 390 - 2, draw_y + KEY_DIR_23 - 2);
							} else if (app.lock_ani_time != 0 && app.lock_ani_wep_idx == weapon_idx) {
								int[] shake_tbl = new int[] { -1, 1, -1, 1 };
								draw_ptn (app, 141, draw_x + 390 - 1 + shake_tbl [app.lock_ani_time - 1], draw_y + KEY_DIR_23 + 2);
								app.lock_ani_time--;
							} else {
								draw_ptn (app, 141, draw_x + 390 - 1, draw_y + KEY_DIR_23 + 2);
							}
						}
					} else {
						draw_kazu_str_sub (app, app.scr_flg [600 + no - 339], 1, draw_x + 360, draw_y + KEY_DIR_24, 1, 8, KEY_DIR_2);
						drawString_sub (app, draw_str_tbl [no], draw_x + 60, draw_y + KEY_DIR_24, 8);
					}
				} else if (draw_type == 6) {
					icon_no = get_item_icon (no);
					if (icon_no >= 0) {
						draw_ptn_sub2 (app, icon_no, draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_17, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
					}
					// In this sell list the weapon name gets flag 1 when the row is dimmed.
					if (app.shop_mode == 1 && app.shop_sell_type == 0) {
						num = 0;
						if (f != 100) {
							num = 1;
						}
						wep_name_draw (app, app.have_item_list [j], draw_x + 60, draw_y + 10, num, 8);
					} else {
						// Here the name table is indexed by the row j, not by the item id.
						drawString_sub (app, draw_str_tbl [j], draw_x + 60, draw_y + KEY_DIR_9, 8);
					}
					// Uses the same condition as the last dimming check above, and explains the
					// dimmed row with a text note.
					if (app.shop_mode == 8 && app.scr_hensu [99] == 0 && j >= kakin_item_para.GetLength (0)) {
						if (japan) {
							drawString_sub (app, "■付きデータの物語終盤で利用可", draw_x + 60, draw_y + 60, 8);
						} else {
							drawString_sub (app, "Data marked by a ■ can be used in the epilogue.", draw_x + 60, draw_y + 60, 8);
						}
					} else if ((item_dat_tbl [no][0] & 3) != 0) {
						if (app.shop_mode == 1 && app.shop_sell_type == 0) {
							wep_option_draw (app, draw_x + 58, draw_y + KEY_DIR_24, (short)(app.scr_hensu [1700 + app.have_item_list [j]] >> 8 & 255), 0);
							if (japan) {
								drawString_sub (app, "ＡＴＫ", draw_x + 189 - KEY_DIR_2 - 126, draw_y + 72, 8, KEY_DIR_6);
							} else {
								drawString_sub (app, "ATK", draw_x + 189 - KEY_DIR_2 - 126, draw_y + 72, 8, KEY_DIR_6);
							}
							draw_kazu_str_sub (app, wep_str_tbl [no - 100], 1, draw_x + 366 - 80 - 126, draw_y + 72, 1, 8, KEY_DIR_2);
							num = get_have_wep_atk (app, app.have_item_list [j], 2);
							if (num > 0) {
								if (japan) {
									drawString_sub (app, "＋", draw_x + 366 - USER_KEY_BUTTON_MAX - 121, draw_y + 72, 8);
								} else {
									drawString_sub (app, "+", draw_x + 366 - USER_KEY_BUTTON_MAX - 121, draw_y + 72, 8);
								}
								draw_kazu_str_sub (app, num, 1, draw_x + 366 - 130, draw_y + 72, 1, 8, KEY_DIR_2);
							}
							// The sell list draws its price here; a negative price is drawn with
							// minus_draw_str instead of a number.
							if (app.shop_price_list [j] >= 0) {
								draw_kazu_str_sub (app, app.shop_price_list [j], 1, draw_x + 372, draw_y + 71, 1, 8, KEY_DIR_2);
							} else {
								minus_draw_str (app, draw_x + 372, draw_y + 71, 5, 1, 8, KEY_DIR_2);
							}
							__setColor (app, 0xFFBA00);
							if (japan) {
								drawString_sub (app, "Ｇ", draw_x + 372 + KEY_DIR_2 + 5, draw_y + 71, 8);
							} else {
								drawString_sub (app, "G", draw_x + 372 + KEY_DIR_2 + 5, draw_y + 71, 8);
							}
							weapon_idx = app.scr_hensu [1700 + app.have_item_list [j]] >> 8 & 255;
							if (get_wep_param (app, weapon_idx, 14) != 0) {
								draw_ptn (app, 141, draw_x + 390 + 3, draw_y + KEY_DIR_23);
							} else {
								if (app.shop_buy_num_list [j] != 0) {
									__setColor (app, 0xFF0700);
									_fillRect (draw_x + 390 + 6, draw_y + KEY_DIR_23 + 6, KEY_DIR_2, KEY_DIR_2);
								}
								draw_ptn (app, 195, draw_x + 390, draw_y + KEY_DIR_23);
							}
						} else {
							if ((item_dat_tbl [no][0] & 1) != 0) {
								if (japan) {
									drawString_sub (app, "ＡＴＫ", draw_x + 270, draw_y + 60, 8, KEY_DIR_6);
								} else {
									drawString_sub (app, "ATK", draw_x + 270, draw_y + 60, 8, KEY_DIR_6);
								}
								draw_kazu_str_sub (app, wep_str_tbl [no - 100], 1, draw_x + 372, draw_y + 60, 1, 8, KEY_DIR_2);
								num = get_have_wep_num (app, no, 0);
								sub_num = get_have_wep_num (app, no, 1);
							} else {
								if (japan) {
									drawString_sub (app, "ＤＥＦ", draw_x + 270, draw_y + 60, 8, KEY_DIR_6);
								} else {
									drawString_sub (app, "DEF", draw_x + 270, draw_y + 60, 8, KEY_DIR_6);
								}
								draw_kazu_str_sub (app, amr_def_tbl [no - 200], 1, draw_x + 372, draw_y + 60, 1, 8, KEY_DIR_2);
								num = get_have_item_num (app, no, 0);
								sub_num = get_have_item_num (app, no, 1);
							}
							// Mode 8 shows the equipped amount as num - sub_num beside the total
							// num. The other modes show num and sub_num separated by a slash.
							if (app.shop_mode == 8) {
								if (japan) {
									drawString_sub (app, "装備中", draw_x + 60, draw_y + 60, 8);
									draw_kazu_str_sub (app, num - sub_num, 1, draw_x + 60 + 90, draw_y + 60, 1, 8, KEY_DIR_2);
									drawString_sub (app, "総数", draw_x + 178, draw_y + 60, 8);
									draw_kazu_str_sub (app, num, 1, draw_x + 178 + 70, draw_y + 60, 1, 8, KEY_DIR_2);
								} else {
									drawString_sub (app, "Equip", draw_x + 60, draw_y + 60, 8);
									draw_kazu_str_sub (app, num - sub_num, 1, draw_x + 60 + 90, draw_y + 60, 1, 8, KEY_DIR_2);
									drawString_sub (app, "Total: ", draw_x + 178, draw_y + 60, 8);
									draw_kazu_str_sub (app, num, 1, draw_x + 178 + 70, draw_y + 60, 1, 8, KEY_DIR_2);
								}
							} else if (japan) {
								if ((item_dat_tbl [no][0] & 1) != 0) {
									drawString_sub (app, "所持数", draw_x + 84 - KEY_DIR_9, draw_y + 60, 8);
									draw_kazu_str_sub (app, num, 1, draw_x + 240, draw_y + 60, 1, 8, KEY_DIR_2);
									drawString_sub (app, "／", draw_x + 240 - KEY_DIR_18 - 4 - KEY_DIR_4, draw_y + 60, 8);
									draw_kazu_str_sub (app, sub_num, 1, draw_x + 240 - KEY_DIR_SHARP - 8 - KEY_DIR_4, draw_y + 60, 1, 8, KEY_DIR_2);
								} else {
									drawString_sub (app, "所持数", draw_x + 84, draw_y + 60, 8);
									draw_kazu_str_sub (app, num, 1, draw_x + 240, draw_y + 60, 1, 8, KEY_DIR_2);
									drawString_sub (app, "／", draw_x + 240 - KEY_DIR_18 - 4, draw_y + 60, 8);
									draw_kazu_str_sub (app, sub_num, 1, draw_x + 240 - KEY_DIR_SHARP - 8, draw_y + 60, 1, 8, KEY_DIR_2);
								}
							} else if ((item_dat_tbl [no][0] & 1) != 0) {
								drawString_sub (app, "Stock: ", draw_x + 84 - KEY_DIR_9, draw_y + 60, 8);
								draw_kazu_str_sub (app, num, 1, draw_x + 240, draw_y + 60, 1, 8, KEY_DIR_2);
								drawString_sub (app, "/", draw_x + 240 - KEY_DIR_18 - 4 - KEY_DIR_4, draw_y + 60, 8);
								draw_kazu_str_sub (app, sub_num, 1, draw_x + 240 - KEY_DIR_SHARP - 8 - KEY_DIR_4, draw_y + 60, 1, 8, KEY_DIR_2);
							} else {
								drawString_sub (app, "Stock: ", draw_x + 84, draw_y + 60, 8);
								draw_kazu_str_sub (app, num, 1, draw_x + 240, draw_y + 60, 1, 8, KEY_DIR_2);
								drawString_sub (app, "/", draw_x + 240 - KEY_DIR_18 - 4, draw_y + 60, 8);
								draw_kazu_str_sub (app, sub_num, 1, draw_x + 240 - KEY_DIR_SHARP - 8, draw_y + 60, 1, 8, KEY_DIR_2);
							}
						}
					} else if (japan) {
						// Items with any bit of 260 set in item_dat_tbl[no][0] show a second count
						// taken with argument 1. In mode 8 that becomes the equipped and total
						// pair.
						if (app.shop_mode == 8 && (item_dat_tbl [no][0] & 260) != 0) {
							drawString_sub (app, "装備中", draw_x + 84, draw_y + 60, 8);
							draw_kazu_str_sub (app, get_have_item_num (app, no, 0) - get_have_item_num (app, no, 1), 1, draw_x + 84 + 90, draw_y + 60, 1, 8, KEY_DIR_2);
							drawString_sub (app, "総数", draw_x + 84 + 90 + KEY_DIR_26, draw_y + 60, 8);
							draw_kazu_str_sub (app, get_have_item_num (app, no, 0), 1, draw_x + 84 + 90 + KEY_DIR_26 + 70, draw_y + 60, 1, 8, KEY_DIR_2);
						} else {
							draw_kazu_str_sub (app, get_have_item_num (app, no, 0), 1, draw_x + 240, draw_y + 60, 1, 8, KEY_DIR_2);
							if ((item_dat_tbl [no][0] & 260) != 0) {
								drawString_sub (app, "／", draw_x + 240 - KEY_DIR_18 - 4, draw_y + 60, 8);
								draw_kazu_str_sub (app, get_have_item_num (app, no, 1), 1, draw_x + 240 - KEY_DIR_SHARP - 8, draw_y + 60, 1, 8, KEY_DIR_2);
							} else if (app.shop_mode == 8 && kakin_item_para [j, 3] > 1) {
								drawString_sub (app, kakin_item_para [j, 3] + "個セット", draw_x + 290, draw_y + 60, 8);
							}
							drawString_sub (app, "所持数", draw_x + 84, draw_y + 60, 8);
						}
					} else if (app.shop_mode == 8 && (item_dat_tbl [no][0] & 260) != 0) {
						drawString_sub (app, "Equip", draw_x + 84, draw_y + 60, 8);
						draw_kazu_str_sub (app, get_have_item_num (app, no, 0) - get_have_item_num (app, no, 1), 1, draw_x + 84 + 90, draw_y + 60, 1, 8, KEY_DIR_2);
						drawString_sub (app, "Total: ", draw_x + 84 + 90 + KEY_DIR_26, draw_y + 60, 8);
						draw_kazu_str_sub (app, get_have_item_num (app, no, 0), 1, draw_x + 84 + 90 + KEY_DIR_26 + 70, draw_y + 60, 1, 8, KEY_DIR_2);
					} else {
						draw_kazu_str_sub (app, get_have_item_num (app, no, 0), 1, draw_x + 240, draw_y + 60, 1, 8, KEY_DIR_2);
						if ((item_dat_tbl [no][0] & 260) != 0) {
							drawString_sub (app, "/", draw_x + 240 - KEY_DIR_18 - 4, draw_y + 60, 8);
							draw_kazu_str_sub (app, get_have_item_num (app, no, 1), 1, draw_x + 240 - KEY_DIR_SHARP - 8, draw_y + 60, 1, 8, KEY_DIR_2);
						} else if (app.shop_mode == 8 && kakin_item_para [j, 3] > 1) {
							drawString_sub (app, kakin_item_para [j, 3] + "-Count Set", draw_x + 290, draw_y + 60, 8);
						}
						drawString_sub (app, "Stock: ", draw_x + 84, draw_y + 60, 8);
					}
					// The price column is drawn for every shop row except the sell list, which
					// drew its price earlier.
					if (app.shop_mode != 1 || app.shop_sell_type != 0) {
						if (app.shop_price_list [j] >= 0) {
							if (app.shop_mode == 8) {
								draw_kazu_str_sub (app, app.shop_price_list [j], 1, draw_x + 372 + KEY_DIR_2, draw_y + KEY_DIR_13, 1, 8, KEY_DIR_2);
							} else {
								draw_kazu_str_sub (app, app.shop_price_list [j], 1, draw_x + 372, draw_y + KEY_DIR_13, 1, 8, KEY_DIR_2);
							}
						} else {
							minus_draw_str (app, draw_x + 372, draw_y + KEY_DIR_13, 5, 1, 8, KEY_DIR_2);
						}
						// Mode 8 marks the price with pattern 293, mode 4 with its own suffix, and
						// every other mode with G.
						if (app.shop_mode == 8) {
							if (japan) {
								draw_ptn (app, 293, draw_x + 372 - KEY_DIR_29, draw_y + KEY_DIR_8);
							} else {
								draw_ptn_sub (app, 293, draw_x + 372 - KEY_DIR_29, draw_y + KEY_DIR_8 + 2, 90, 90, 0);
							}
						} else if (app.shop_mode == 4) {
							__setColor (app, 0xFFBA00);
							if (japan) {
								drawString_sub (app, "枚", draw_x + 372 + KEY_DIR_2 + 7, draw_y + KEY_DIR_13, 8);
							} else {
								drawString_sub (app, " ", draw_x + 372 + KEY_DIR_2 + 7, draw_y + KEY_DIR_13, 8);
							}
						} else {
							__setColor (app, 0xFFBA00);
							if (japan) {
								drawString_sub (app, "Ｇ", draw_x + 372 + KEY_DIR_2 + 5, draw_y + KEY_DIR_13, 8);
							} else {
								drawString_sub (app, "G", draw_x + 372 + KEY_DIR_2 + 5, draw_y + KEY_DIR_13, 8);
							}
						}
					}
				} else if (draw_type == KEY_DIR_5) {
					if (japan) {
						draw_ptn_sub2 (app, get_skill_icon (no), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3, 60, 60, 0, 100, f, 0, 0, 0, 0, 0, 0);
					} else {
						draw_ptn_sub2 (app, get_skill_icon (no), draw_x + KEY_DIR_SC_DN, draw_y + KEY_DIR_3 + 2, KEY_DIR_ANA_ALL3, KEY_DIR_ANA_ALL3, 0, 100, f, 0, 0, 0, 0, 0, 0);
					}
					drawString_sub (app, draw_str_tbl [no], draw_x + KEY_DIR_SHARP + 5, draw_y + 11, 8);
				}
				
				// Each cell's region gets id sys_key_st + i, so ids restart from the same base on
				// every page. The region uses screen coordinates key_x and key_y and size wh by
				// ht.
				if (sys_key_st >= 0 && keyitem_flg == 0) {
					sys_key_req (sys_key_st + i, key_x, key_y, wh, ht, 1, 2);
				}
			}
		}
		
		// lib_room移動時の対処 ----▼
		if (app.menu_pos_add_x != 0) {
			// Flushes what was drawn into the slide layer, returns to the default layer and
			// re-enables clipping, undoing the setup at the top.
			req_flush (1);
			g2d_req_init (layer_zoom [cam_layer]);
			clip_enable_flg = true;
		}
		// lib_room移動時の対処 ----▲
	}

}
