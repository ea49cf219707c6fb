/*
 * Draws the party status cards for menus and battle, and builds the equipment candidate list and
 * the use_zoku_tbl list. ply_stat_one_draw_sub works out each slot's screen position and highlight
 * flag, then calls ply_stat_one_draw for every occupied slot. In battle it makes two passes: the
 * first draws portraits and gauges with mode 1, and the second draws labels and numbers with mode
 * 12. ply_stat_one_draw finds the character from the slot and reads hp, sp, bp and ailment bits
 * from save data, field variables or battle arrays. It adds in the partner held three slots
 * further on, then lays out one of several card styles. soubi_list_set and soubi_list_set_sub fill
 * app.have_item_list and its count, and use_zoku_set fills app.use_zoku_tbl and app.use_zoku_max.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

	// ailment bits drawn as icons and their patterns, same order (none known)
	private int[] stat_darw_list = new int[0];
	/// <summary>
	/// Entry t is the pattern that draw_ptn_sub draws when bit stat_darw_list[t] is set in the
	/// status word. The two arrays must stay the same length, because both icon loops bound t by
	/// stat_darw_list.Length alone.
	/// </summary>
	private short[] stat_darw_icon_tbl = new short[0];
	
	/// <summary>
	/// Lays out the status cards for one screen. Mode 1 is the battle row, mode 7 is a horizontal
	/// strip, mode 2 stacks every card at 0,0, and any other mode makes a vertical list. act_flg
	/// marks the one card drawn highlighted, and ply_stat_one_draw receives it.
	/// </summary>
	private void ply_stat_one_draw_sub (gameSystem.GameLib app, int xx, int yy, int mode)
	{
		int loop_max, draw_x, draw_y, use_chr, act_flg, act_num, party_num;

		if (mode == 1) {

			// In battle the highlighted slot is the head of the action queue. It is cleared to -1
			// while btl_scr_ofs_x differs from btl_scr_ofs_x_sub, or when the head is not a player
			// index below btl_ply_max.
			act_num = app.btl_act_que_tbl [0];
			if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl [0] >= app.btl_ply_max) {
				act_num = -1;
			}
			loop_max = app.btl_ply_max;

		} else {

			// In menus the highlight follows the cursor, and the loop always covers six slots
			// taken from scr_hensu[269..274].
			act_num = app.selCurPos;
			loop_max = 6;

		}
		

		if (mode != 1) {

			for (int i = 0; i < loop_max; i++) {

				act_flg = 0;
				use_chr = app.scr_hensu [269 + i];
				party_num = use_chr;
				int chr = use_chr;

				if (mode == 7) {
					
					// Cards sit 186 px apart. Slot 2, for example, starts at xx + 372. The filled
					// 186x90 rectangle is drawn before the card, so the card appears on top of it.
					draw_x = xx + i * 186;
					draw_y = yy;
					
					if (chr != -1) {
						
						fillRectRGB (draw_x, draw_y, 186, 90, -1090519040, 0, 1);
						
					}
					
				} else if (mode == 2) {
					
					draw_x = draw_y = 0;
					
				} else {
					
					draw_x = xx;
					// In the vertical list cards are 144 px apart, and only an occupied slot under
					// the cursor is highlighted.
					draw_y = yy + i * 144;
					
					if (party_num >= 0) {
						if (i == act_num && mode != 7 && mode != 8) {
							act_flg = 1;
						}
					}
				}
				
				// A negative entry in scr_hensu[269 + i] means the slot is empty, so nothing is
				// drawn for it.
				if (party_num >= 0) {
					ply_stat_one_draw (app, draw_x, draw_y, i, mode, act_flg);
				}
			}
			
		} else {
			
			for (int i = 0; i < loop_max; i++) {
				
				act_flg = 0;
				// Positions wrap every leader_num_get slots, each 258 px wide. With 3 leaders,
				// slot 4 gives 4 % 3 = 1 and is drawn at xx + 258, on top of slot 1's position.
				draw_x = xx + i % leader_num_get (app) * 258;
				draw_y = yy;
				bool act = false;

				if (app.btl_pha == 6) {
					
					// In btl_pha 6 a card is highlighted when its slot is targeted. A slot whose
					// area is 3 or more is also highlighted when the character in the area three
					// lower is targeted, so both members of a pair light up together.
					if (target_set_chk (app, i) != 0 || (app.btl_chr_area [i] >= 3 && target_set_chk (app, btl_tidx_get (app, app.scr_hensu [1050 + app.btl_chr_area [i] - 3])) != 0)) {
						
						act = true;
						
					}
					
				} else if (i < app.btl_ply_max && app.act_chr_flg && act_num != -1 && i == act_num) {
					
					act = true;
					
				}

				if(act){
					act_flg = 1;
				}
				
				// A slot is drawn only when its area in scr_hensu[1050 + area] holds a character,
				// meaning a value of zero or more.
				if (app.scr_hensu [1050 + app.btl_chr_area [i]] >= 0) {
					
					ply_stat_one_draw (app, draw_x, draw_y, i, mode, act_flg);
				}
			}
			
			// The second pass repeats the same position, highlight and occupancy tests but draws
			// with mode 12. As a result every slot's labels and numbers are drawn after every
			// slot's portrait and gauges from the first pass.
			for (int i = 0; i < loop_max; i++) {

				act_flg = 0;
				draw_x = xx + i % leader_num_get (app) * 258;
				draw_y = yy;
				
				if (app.scr_hensu [1050 + app.btl_chr_area [i]] >= 0) {
					bool act = false;
					if (app.btl_pha == 6) {
						
						if (target_set_chk (app, i) != 0 || (app.btl_chr_area [i] >= 3 && target_set_chk (app, btl_tidx_get (app, app.scr_hensu [1050 + app.btl_chr_area [i] - 3])) != 0)) {
							
							act = true;
							
						}
						
					} else if (i < app.btl_ply_max && app.act_chr_flg && act_num != -1 && i == act_num) {
						
						act = true;
						
					}

					if(act){
						act_flg = 1;
					}

					ply_stat_one_draw (app, draw_x, draw_y, i, 12, act_flg);
				}
			}
		}
		
		// ply_stat_draw_flg counts down by one per call, and only while not_flip_cnt is zero. It
		// stops at zero.
		if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0) {
			app.ply_stat_draw_flg--;
		}
	}


	/// <summary>
	/// Draws one status card at x, y. party_idx is a slot index, except in mode 10, where it is the
	/// character itself. Nothing is drawn when the resolved character is negative.
	/// </summary>
	void ply_stat_one_draw (gameSystem.GameLib app, int x, int y, int party_idx, int mode, int act_flg)
	{
		int hp, hp_max, sp, sp_max, stat, bp, bp_max, lv;
		int t = 0;
		int aj_y2 = 0;
		
		int ptn2_no;
		int bup_lv = 0;
		int text_base_col;
		int i, j, aj_x = 0, aj_y = 0;
		int flp_flg;
		int chr, tmp_chr;
		int tairetu_num, bup_x, bup_y;

		string dat = "";
		
		if (mode == 10) {
			
			// Mode 7 reads the slot list at scr_hensu[269..], modes 1 and 12 map the slot through
			// btl_chr_area into scr_hensu[1050..], and every other mode reads scr_hensu[1050 +
			// party_idx] directly.
			chr = party_idx;
			
		} else if(mode == 7){
			
			chr = app.scr_hensu[269+party_idx];
			
		}else if(mode == 1 || mode == 12){
			
			chr = app.scr_hensu[1050+app.btl_chr_area[party_idx]];
			
		}else{
			
			chr = app.scr_hensu[1050+party_idx];
		}
			tmp_chr = chr;
			
		// Formation slots below 3 can have a partner in the slot three higher. The pair then
		// shares one card, and flp_flg records that the partner exists.
		tairetu_num = tairetu_idx_get(app, chr);
		
		flp_flg = 0;
		
		if(chr >= 0){
		
		if (mode == 10) {
			
			// Mode 10 reads everything from the save record under the cursor. save_item_chr_idx
			// picks the column, and the partner's values sit 3 entries later in each field.
			t = app.save_item_chr_idx;
			
			hp = sint_get2 (app, app.sav_tmp_dat[app.menu_csr], 24+t, 89+t);
			sp = app.sav_tmp_dat[app.menu_csr][32+t];
			hp_max = sint_get2 (app, app.sav_tmp_dat[app.menu_csr], 48+t, 97+t);
			sp_max = app.sav_tmp_dat[app.menu_csr][56+t];
			
			tairetu_num = sav_tairetu_idx_get (app, chr, app.menu_csr);
			
			// The partner's hp and hp_max are added to the front character's own. A front card
			// therefore shows the pair's combined HP, and a back-row card shows no HP of its own.
			if (tairetu_num < 3 && app.sav_tmp_dat[app.menu_csr][113 + tairetu_num + 3] != -1) {
				
				hp += sint_get2 (app, app.sav_tmp_dat[app.menu_csr], 24+t+3, 89+t+3);
				hp_max += sint_get2 (app, app.sav_tmp_dat[app.menu_csr], 48+t+3, 97+t+3);
				
			}
			
			stat = app.sav_tmp_dat[app.menu_csr][40+t];
			lv = app.sav_tmp_dat[app.menu_csr][16+t]+1;
			
			ptn2_no = 766+chr*6;
			
			bp = app.sav_tmp_dat[app.menu_csr][105+t];
			bp_max = 100;
			bup_lv = app.sav_tmp_dat[app.menu_csr][64+t];

			if (app.sav_tmp_dat[app.menu_csr][113 + tairetu_num + 3] != -1) {
				
				flp_flg = 1;
				
			}
			
		}else {
			
			// Outside battle, and for modes other than 1 and 12, values come from the field
			// variables indexed by character. sp_max is the sum of three separate entries.
			if(mode != 1 && mode != 12 && app.battle_flg == false){
					
					hp = sint_get2(app, app.scr_hensu, 394+chr, 1115+chr);
					sp = app.scr_hensu[410+chr];
					hp_max = chr_para_get(app, chr, 8);
					sp_max = 	app.scr_hensu[418+chr]+app.scr_hensu[554+chr]+app.scr_hensu[730+chr];
						
					if (tairetu_num < 3 && app.scr_hensu [1050 + tairetu_num + 3] != -1) {
						hp += sint_get2 (app, app.scr_hensu, 394 + app.scr_hensu [1050 + tairetu_num + 3], 1115 + app.scr_hensu [1050 + tairetu_num + 3]);
						hp_max += chr_para_get (app, app.scr_hensu [1050 + tairetu_num + 3], 8);
								
					}
						
					stat = app.scr_hensu[1040+chr];
					
					lv = app.scr_hensu[738+chr]+1;
						
					ptn2_no = 766+chr*6;

					bp = app.scr_hensu[800+chr];
					
					bp_max = 100;

					if (tairetu_num < 3 && app.scr_hensu [1050 + tairetu_num + 3] != -1) {
						
						flp_flg = 1;
						
					}
				
			} else {
				
			// Battle values come from the per-slot battle arrays. A back-row slot (formation 3 or
			// more) shows the status bits of the front character it pairs with.
			hp = btl_chr_hpw_get (app, party_idx);
			sp = app.btl_chr_sp_write [party_idx];
			hp_max = btl_chr_hpmax_get (app, party_idx);
			sp_max = app.btl_chr_sp_max [party_idx];
			stat = app.btl_chr_stat [party_idx];
				
			if (tairetu_num >= 3) {
				
				stat = app.btl_chr_stat [btl_area_chr_get (app, tairetu_num - 3)];
				
			}
				
			lv = app.scr_hensu [738 + chr] + 1;
			
			bp = app.btl_chr_bp_write [party_idx];
			bp_max = 100;

			if (tairetu_num < 3 && app.scr_hensu [1050 + tairetu_num + 3] != -1) {
				
				flp_flg = 1;
				
			}
			}

		}
		
		
		
		if (mode == 10) {
			
			dat = app.sav_tmp_dat_name[app.menu_csr][t];

		} else {
			
			dat = get_chr_name (app, chr);
			
		}
		
		// The item-use preview applies only in mode 6 with mnuFlg bit 128 set, and only for item
		// kinds 31 to 37, 71, 74 and 75 in column 2 of the item table.
		if (mode == 6 && (app.mnuFlg & 128) != 0
			&& ((item_dat_tbl[app.use_item_num][2] >= 31 && item_dat_tbl[app.use_item_num][2] < 38)
				 || (item_dat_tbl[app.use_item_num][2] == 74
				 || item_dat_tbl[app.use_item_num][2] == 75
				 || item_dat_tbl[app.use_item_num][2] == 37
				 || item_dat_tbl[app.use_item_num][2] == 71))) {
				
				// A front slot without a partner gets the variant-6 portrait with a 96 px tall
				// overlay and text pushed down 25 px. A paired front slot or a back slot gets a 46
				// px overlay band instead.
				if (tairetu_num != -1 && tairetu_num < 3 && flp_flg == 0) {
					
					menu_bup_draw_sub (app, x, y, tmp_chr, 6, 0, t, 0, -1, 0, 0);
					
					fillRectRGB (x, y, 256, 96, 1711276032, 0, 1);
					aj_y = 25;
					
				} else {
					
					if (tairetu_num < 3) {
						
						menu_bup_draw_sub (app, x, y, tmp_chr, 0, 0, t, 0, -1, 0, 0);
						
						draw_ptn (app, 347, x, y + 46);
						
						draw_ptn_sub (app, 347, x, y + 46, 233, 100, 0); 
					}else {
						// Character 6 in a back slot is shifted a further 48 px right, and its
						// last argument is set to 1.
						if(tmp_chr == 6){
							menu_bup_draw_sub (app, x+13+48, y+49, tmp_chr, 0, 0, t, 0, -1, 0, 1);
						}else{menu_bup_draw_sub (app, x+13, y+49, tmp_chr, 0, 0, t, 0, -1, 0, 0);
						}
						aj_y = 49;
					}
					
					fillRectRGB (x, y+aj_y, 256, 46, 1711276032, 0, 1);
					
				}

				if (tmp_chr != 6) {
					
					__setColor (app, 16777215);
					
					setShadowColor (app, 0);
					
					setFont (0, 20);
					
					// Item kinds 31, 32, 71 and 75 show HP and MP. Every other kind listed above
					// shows the four stats from get_stat indices 2 to 5, laid out in a 2x2 grid 97
					// px wide and 18 px tall.
					if (item_dat_tbl[app.use_item_num][2] != 31 && item_dat_tbl[app.use_item_num][2] != 32 && item_dat_tbl[app.use_item_num][2] != 75 && item_dat_tbl[app.use_item_num][2] != 71) {
						if (japan == true) {
							drawString_sub (app, "ＳＴＲ", x + 172 - 13 - 97, y + 2 + aj_y, 8, 14);
						} else {
							drawString_sub (app, "STR", x + 172 - 13 - 97, y + 2 + aj_y, 8, 14);
						}
						
						t = get_stat (app, tmp_chr, 2, 2);
						
						draw_kazu_str_sub (app, t, 1, x + 172 + 78 - 10 - 97, y + 2 + aj_y, 1, 8, 13);
						
						if (japan == true) {
							drawString_sub (app, "ＶＩＴ", x + 172 - 13, y + 2 + aj_y, 8, 14);
						} else {
							drawString_sub (app, "VIT", x + 172 - 13, y + 2 + aj_y, 8, 14);
						}
						
						t = get_stat (app, tmp_chr, 3, 2);
						
						draw_kazu_str_sub (app, t, 1, x + 172 + 78 - 10, y + 2 + aj_y, 1, 8, 13);
						if (japan == true) {
							drawString_sub (app, "ＩＮＴ", x + 172 - 13 - 97, y + 20 + aj_y, 8, 14);
						} else {
							drawString_sub (app, "INT", x + 172 - 13 - 97, y + 20 + aj_y, 8, 14);
						}
						
						t = get_stat (app, tmp_chr, 4, 2);
						
						draw_kazu_str_sub (app, t, 1, x + 172 + 78 - 10 - 97, y + 2 + 20 + aj_y, 1, 8, 13);
						
						if (japan == true) {
							drawString_sub (app, "ＳＰＤ", x + 172 - 13, y + 2 + 20 + aj_y, 8, 14);
						} else {
							drawString_sub (app, "SPD", x + 172 - 13, y + 2 + 20 + aj_y, 8, 14);
						}
						
						t = get_stat (app, tmp_chr, 5, 2);
						
						draw_kazu_str_sub (app, t, 1, x + 172 + 78 - 10, y + 2 + 20 + aj_y, 1, 8, 13);
					} else {
						
						// hp is re-read from the field variables for the gauge, then reused at 410
						// to hold get_stat index 1 for the second number.
						hp = sint_get2 (app, app.scr_hensu, 394+chr, 1115+chr);
						
						hp_max = chr_para_get (app, chr, 8);
						
						stat_gage_draw (app, hp, hp_max, x + 127 - 10, y + 14 + 2 + aj_y, 0);
						stat_gage_draw (app, sp, sp_max, x + 127 + 14 - 10, y + 37 + 2 + aj_y, 1);

						__setColor (app, 16768512);
						
						if(japan == true){
							
							drawString_sub (app, "Ｈ", x + 127 - 10 , y - 1 +aj_y, 8);
							drawString_sub (app, "Ｐ", x + 127 + 14 - 10, y - 1 +aj_y, 8);

							drawString_sub (app, "Ｍ", x + 127 + 14 - 10, y + 22 +aj_y, 8);
							drawString_sub (app, "Ｐ", x + 127 + 28 - 10, y + 22 +aj_y, 8);

						}else{
							
							drawString_sub (app, "H", x + 127 - 10 , y - 1 +aj_y, 8);
							drawString_sub (app, "P", x + 127 + 14 - 10, y - 1 +aj_y, 8);

							drawString_sub (app, "M", x + 127 + 14 - 10, y + 22 +aj_y, 8);
							drawString_sub (app, "P", x + 127 + 28 - 10, y + 22 +aj_y, 8);
						}
						
						text_base_col = 16777215;
						
						// The number colour has three states: one for zero HP, one when hp is
						// under a fifth of hp_max, and a base colour otherwise. The check uses
						// integer division, so with hp_max 99 the limit is 19: hp 18 takes the low
						// colour and hp 19 does not.
						if (hp <= 0) {
							
							text_base_col = 9737364;
							
						} else if(hp_max/5 > hp) {
							
							text_base_col = 16711680;
							
						}
						
						t = get_stat (app, chr, 0, 2);
						
						hp = get_stat (app, chr, 1, 2);
						

						__setColor (app, text_base_col);
						
						draw_kazu_str_sub (app, t, 1, x + 136 + 78 - 10, y - 1 + aj_y, 1, 8, 13);
						
						// The low-HP colour applies only to the HP figure. The zero-HP colour
						// carries on to the next number.
						if (text_base_col != 9737364) {
							
							text_base_col = 16777215;
							
						}
						
						__setColor (app, text_base_col);
						
						draw_kazu_str_sub (app, hp, 1, x + 132 + 78 - 10, y + 22 + aj_y, 1, 8, 13);
						
						if (text_base_col != 9737364) {
							
							text_base_col = 16777215;
							
						}

					}



					// The font is set back to size 24 on the way out, as every text-drawing branch
					// here does.
					setFont (0, 24);
				}
				
			} else if (mode != 1 && mode != 12 && mode != 7 && mode != 8) {
						
					// Menu card. act shifts the gauges and text down 17 px on a front card with no
					// partner, and t = 2 passes the highlight to menu_bup_draw_sub.
					int act = 0;
					t = 0;
					
						if (act_flg != 0) {
							
							t = 2;

						}
						

						if (mode != 10) {

							// bup_lv is -1 except in mode 10, where it keeps the value read from
							// the save record.
							bup_lv = -1;

						}
							
						if (tairetu_num != -1 && tairetu_num < 3 && flp_flg == 0) {
							
							menu_bup_draw_sub (app, x, y, tmp_chr, 6, 0, t, 0, bup_lv, 0, 0);
							
							if (mode != 10) {
								
								// When scr_hensu[1058] equals this character, pattern 34 is drawn
								// over the portrait's corner. This is skipped for save previews.
								if (app.scr_hensu [1058] == chr) {
									
									draw_ptn_sub (app, 34, x, y, 75, 75, 0);
									
								}
								
							}
							
							act = 17;
							
						} else if (tairetu_num < 3) {
							
							menu_bup_draw_sub (app, x, y, tmp_chr, 0, 0, t, 0, bup_lv, 0, 0);
							
							draw_ptn (app, 347, x, y + 46);
							
							if (mode != 10) {
								
								if (app.scr_hensu [1058] == chr) {
									
									draw_ptn_sub (app, 34, x, y, 75, 75, 0);
									
								}
								
							}
							
						} else {
							
							if(tmp_chr == 6){

								menu_bup_draw_sub (app, x + 13 + 48, y + 49, tmp_chr, 0, 0, t, 0, bup_lv, 0, 1);
								
							}else{
								
								menu_bup_draw_sub (app, x+ 13, y+ 49, tmp_chr, 0, 0, t, 0, bup_lv, 0, 0);
							}
							
							if (mode != 10) {
								
								if (app.scr_hensu  [1058] == chr) {

									draw_ptn_sub (app, 34, x + 13, y + 49, 75, 75, 0);
									
								}
								
							}

							// Back-row cards offset the MP and BG block by 7, 33 to sit beside the
							// portrait drawn at 13, 49.
							aj_x = 7;
							aj_y = 33;
						}
						
					
						setFont (0, 22);
						
						setShadowColor (app, 0);
						
						// The HP gauge and number appear only on front cards, since a back-row
						// character's HP is already summed into its partner's card.
						if (tairetu_num < 3) {

							stat_gage_draw (app, hp, hp_max, x + aj_x + 132, y + aj_y + 22 + act, 0);
						}

						stat_gage_draw (app, sp, sp_max, x + aj_x + 110, y + aj_y + 55 + act, 1);
						
						// Only characters 0 to 5 get the BG gauge and number.
						if (chr < 6){ 
							
							bg_gauge_draw (app, bp, bp_max, x + aj_x + 201, y + aj_y + 55 + act);
							
						}
						
						__setColor (app, 16768512);
						
						if (japan == true) {
							
							if (tairetu_num < 3) {
							
								drawString_sub (app, "Ｈ", x + 125, y + act, 8);
								drawString_sub (app, "Ｐ", x + 125 + 14, y + act, 8);

							}

							drawString_sub (app, "Ｍ", x + aj_x + 110, y + aj_y + 33 + act, 8);
							drawString_sub (app, "Ｐ", x + aj_x + 110 + 15, y + aj_y + 33 + act, 8);
								
							if (chr < 6) {
									
								drawString_sub (app, "Ｂ", x + aj_x + 200, y + aj_y + 33 + act, 8);
								drawString_sub (app, "Ｇ", x + aj_x + 200 + 15, y + aj_y + 33 + act, 8);

							}
								
						} else {

							if (tairetu_num < 3) {
								
							drawString_sub (app, "H", x + 125, y + act, 8);
							drawString_sub (app, "P", x + 125 + 14, y + act, 8);

							}

							drawString_sub (app, "M", x + aj_x + 110, y + aj_y + 33 + act, 8);
							drawString_sub (app, "P", x + aj_x + 110 + 15, y + aj_y + 33 + act, 8);
							
							if (chr < 6) {
								
								drawString_sub (app, "B", x + aj_x + 200, y + aj_y + 33 + act, 8);
								drawString_sub (app, "G", x + aj_x + 200 + 15, y + aj_y + 33 + act, 8);
							}
						}
						
						text_base_col = 16777215;

						if (tairetu_num < 3) {
							if (hp <= 0) {
								
								text_base_col = 9737364;
								
							} else if(hp_max/5 > hp) {
								
								text_base_col = 16711680;
							}
							
							__setColor (app, text_base_col);
							
							draw_kazu_str_sub (app, hp, 1, x + 126 + 90, y + act, 1, 8, 13);

							if (text_base_col != 9737364) {
								
								text_base_col = 16777215;
								
							}
						}

						__setColor (app, text_base_col);
						
						draw_kazu_str_sub (app, sp, 1, x + aj_x + 110 + 69, y + aj_y + 32 + act, 1, 8, 13);
						
						if (text_base_col != 9737364) {
							
							text_base_col = 16777215;
							
						}

						if (chr < 6) {
							
							__setColor (app, text_base_col);
							
							// The number shows bp divided by 100 with truncation, so a bp of 250
							// shows as 2.
							draw_kazu_str_sub (app, bp/100, 1, x + aj_x + 198 + 33, y + aj_y + 33 + act, 1, 8, 13);
							
						}
						
						i = 0;
						
						j = stat_darw_list.Length;
						
						// i counts the icons drawn so far, and they wrap four to a row on a 22 px
						// grid. The fifth icon (i = 4) goes to column 0, row 1, at x - 1, y + 21.
						for (t = 0; t < j; t++) {
							
							if ((stat & stat_darw_list [t]) != 0) {
								
								draw_ptn_sub (app, stat_darw_icon_tbl [t], x - 1 + (i % 4) * 22, y - 1 + (i / 4) * 22, 66, 66, 0);
								
								i++;
								
							}
						}
					
						setFont (0, 24);
					
			} else if (mode != 7) {
								
								// In battle modes nothing is drawn while bit 0x80000 of
								// btl_chr_flg is set for the slot.
								if ((app.btl_chr_flg [party_idx] & 0x80000) == 0) {

								
								int aj_m = 0;

								int flp_flg2 = 0;
								int bup_x2 = 0;
								
								if (act_flg != 0) {
									aj_y2 = 2;

								}

								// Bit 0x200000 of btl_chr_flg2 forces hp to 0. The portrait, the
								// gauge and the number colour then all take their zero-HP forms.
								if((app.btl_chr_flg2[party_idx] & 0x200000) != 0){
									
									hp = 0;
									
								}

								
								bup_x = x;
								bup_y = y;
								flp_flg2 = bup_x2 = 0;
								
																
								// ptn2_no is reused as the portrait variant: 6 for an unpaired
								// front slot, which also shifts it down 17 px through aj_m, and 0
								// otherwise.
								if (tairetu_num != -1 && tairetu_num < 3 && flp_flg == 0) {

									ptn2_no = 6;

									aj_m = 17;
									
								} else {
									
									
									ptn2_no = 0;
									
									
									if (tairetu_num >= 3) {

										bup_x = x + 13;
										bup_y = y + 49;

										aj_x = 7;
										aj_y = 33;
										
										
										if (tmp_chr == 6) {
										
										flp_flg2 = 1;
										bup_x2 = 48;
										
										}
									}
									
								}
								
								if (mode == 1) {
									
									if (tairetu_num < 3) {
									
									draw_ptn_sub2 (app, 127, x, y, 2560, 120, 0, 100, 100, 0, 0, 0, 0, 0, 0);

									}
									
									if (ptn2_no == 0) {
										
										if (tairetu_num < 3) {
											
											draw_ptn (app, 347, x, y + 46);
											
										}
									}
									
									// The portrait expression is chosen in this order: zero HP
									// first, then the acting character during btl_pha 4 or 32 or a
									// combo, then battle end, then low HP or any status bit in
									// 0xbf00, then the default. A character at 0 HP who is also
									// acting therefore shows the zero-HP form.
									if (hp <= 0) {
										
										menu_bup_draw_sub (app, bup_x + bup_x2, bup_y, tmp_chr, ptn2_no, 2, 1, 0, -2, 0, flp_flg2);
										
										
									} else if ((app.btl_pha == 4 || app.btl_pha == 32 || (app.bcombo_ply_flg == true)) && app.btl_act_que_tbl [0] == party_idx) {
												
										menu_bup_draw_sub (app, bup_x + bup_x2, bup_y, tmp_chr, ptn2_no, 1, aj_y2, 0, -2, 0, flp_flg2);
											
									} else if(app.btl_end_flg == true){
											
										menu_bup_draw_sub (app, bup_x + bup_x2, bup_y, tmp_chr, ptn2_no, 3, aj_y2, 0, -2, 0, flp_flg2);
											
									}else if(hp_max/5 > hp || btl_stat_chk(app, party_idx, 0xbf00) != 0){
											
										menu_bup_draw_sub (app, bup_x + bup_x2, bup_y, tmp_chr, ptn2_no, 2, aj_y2, 0, -2, 0, flp_flg2);

									} else {
											
										menu_bup_draw_sub (app, bup_x + bup_x2, bup_y, tmp_chr, ptn2_no, 0, aj_y2, 0, -2, 0, flp_flg2);

									}

									if (tairetu_num < 3) {
										
										stat_gage_draw (app, hp, hp_max, x + aj_x + 132, y + aj_y + 22 + aj_m, 0);
										
									}
									
									// The battle MP gauge uses x + 110 without aj_x, while its
									// labels in mode 12 do include aj_x.
									stat_gage_draw (app, sp, sp_max, x + 110, y + aj_y + 55 + aj_m, 1);
									
									if (chr < 6) {
										
										bg_gauge_draw (app, bp, bp_max, x + aj_x + 201, y + aj_y + 55 + aj_m);
										
									}
								}
								
								
								
								if (mode == 12) {

									setFont (0, 22);
									
									__setColor (app, 16768512);
									
									setShadowColor (app, 0);
									
									if (japan == true) {
										
										if (tairetu_num < 3) {
										
										drawString_sub (app, "Ｈ", x + 125, y + aj_m, 8);
										drawString_sub (app, "Ｐ", x + 125 + 14, y + aj_m, 8);
											
										}
										
										drawString_sub (app, "Ｍ", x + aj_x + 110, y + aj_y + 33 + aj_m, 8);
										drawString_sub (app, "Ｐ", x + aj_x + 110 + 15, y + aj_y + 33 + aj_m, 8);
										
										if (chr < 6) {
											
											drawString_sub (app, "Ｂ", x + aj_x + 200, y + aj_y + 33 + aj_m, 8);
											drawString_sub (app, "Ｇ", x + aj_x + 200 + 15, y + aj_y + 33 + aj_m, 8);
											
										}
										
									} else {
										
										if (tairetu_num < 3) {
										
											drawString_sub (app, "H", x + 125, y + aj_m, 8);
											drawString_sub (app, "P", x + 125 + 14, y + aj_m, 8);

										}
										
											drawString_sub (app, "M", x + aj_x + 110, y + aj_y + 33 + aj_m, 8);
											drawString_sub (app, "P", x + aj_x + 110 + 15, y + aj_y + 33 + aj_m, 8);
										
											if (chr < 6) {
											
											drawString_sub (app, "B", x + aj_x + 200, y + aj_y + 33 + aj_m, 8);
											drawString_sub (app, "G", x + aj_x + 200 + 15, y + aj_y + 33 + aj_m, 8);
										
											}

									}
									
									text_base_col = 16777215;

									if (tairetu_num < 3) {

										if (hp <= 0) {
											
											text_base_col = 9737364;
											
										} else if(hp_max/5 > hp) {
											
											text_base_col = 16711680;

										}
										
										
										__setColor (app, text_base_col);
										
										draw_kazu_str_sub (app, hp, 1, x + 126 + 90, y + aj_m, 1, 8, 13);
										
										if (text_base_col != 9737364) {
											
											text_base_col = 16777215;
											
										}
									}else{

										// On a back card, zero HP changes the colour of the MP and
										// BG numbers, since that card has no HP figure of its own.
										if (hp <= 0) {
											
											text_base_col = 9737364;
											
										}
									}

										__setColor (app, text_base_col);
										
										draw_kazu_str_sub (app, sp, 1, x + aj_x + 110 + 69, y + aj_y + 32 + aj_m, 1, 8, 13);
										
										if (text_base_col != 9737364) {
											
											text_base_col = 16777215;
											
										}
										if (chr < 6) {
											
											__setColor (app, text_base_col);
											
											draw_kazu_str_sub (app, bp/100, 1, x + aj_x + 198 + 33, y + aj_y + 33 + aj_m, 1, 8, 13);
											
										}
										
										setFont (0, 24);
										
									}
							
									if (mode == 1) {
										
										
										// Status patterns are drawn for every slot while
										// scr_hensu[20] is below 100. Otherwise they are drawn
										// only for slots at or past leader_num_get, and use the
										// status of the paired front character.
										if (app.scr_hensu [20] < 100|| party_idx >= leader_num_get(app)) {
											
									
											if (app.scr_hensu [20] < 100) {
												
												btl_stat_ptn_draw (app, party_idx, x, y, stat);
												
											} else {
												
												btl_stat_ptn_draw (app, btl_area_chr_get(app,tairetu_num-3), x, y, stat);
												
											}
											
										}
										
									}
								}
							}else{
								
								
								// Mode 7 draws the variant-7 portrait with ailment icons on a
								// larger 25 px grid, still four to a row.
								menu_bup_draw_sub (app, x, y, tmp_chr, 7, 0, 0, 0, -1, 0, 0);
								
								i = 0;
								j = stat_darw_list.Length;
								for (t = 0; t < j; t++) {
									
									if ((stat & stat_darw_list [t]) != 0) {
										
										draw_ptn_sub (app, stat_darw_icon_tbl [t], x - 1 + (i % 4) * 25, y - 1 + (i / 4) * 25, 38, 38, 0);
										i++;
										
									}
								}
							

							}
		
		}
		
	}
	
	/// <summary>
	/// Rebuilds have_item_list for equipment slot mode and character soubi_chr. soubi_chr -1 skips
	/// the per-character check. soubi_attri is the bit mask the item's column 0 must share.
	/// </summary>
	void soubi_list_set (gameSystem.GameLib app, int soubi_chr, int mode)
	{
		int wep_num, i, j;
		int aj_wep_num = 0;
		int soubi_attri = item_type_tbl [soubi_type_tbl [mode]];
		
		app.have_item_list_max = 0;
		if (app.scr_hensu [soubi_idx_tbl [mode] + soubi_chr] != -1) {
			
			// When the slot is already filled, entry 9999 goes first. aj_wep_num = 1 then keeps
			// the sort from moving it.
			app.have_item_list[app.have_item_list_max++] =9999;
			aj_wep_num = 1;
			
		}

		if (mode == 0) {

			for (i = 0; i < get_now_wep_have_max (app); i++) {

				if (app.scr_hensu [1700 + i] != -1) {

					// Only the low 8 bits of a held weapon entry pick its row, offset by 100. A
					// stored 261 gives 261 & 255 = 5, which is row 105. The list stores the
					// holding index i, not the item row.
					j = (short)(app.scr_hensu [1700 + i] & 255) + 100;
					
					if ((item_dat_tbl [j][0] & soubi_attri) != 0) {
						
						// Bit soubi_chr of column 3 allows the character. Character 2, for
						// example, needs bit 4 set.
						if (soubi_chr == -1 || (item_dat_tbl [j][3] & (1 << soubi_chr)) != 0) {

							app.have_item_list[app.have_item_list_max++] =  (short)i;

						}
					}
						
				}
			}

			wep_sort_list (app, app.have_item_list, aj_wep_num, app.have_item_list_max);
			
		}else {

			// Other slots scan item ids 0 to 338 that scr_flg marks as owned. An item with bit 4
			// set in column 0 is accepted for any character, and the item id itself is stored
			// without sorting.
			for (wep_num = 0; wep_num < 339; wep_num++) {
				
				if (app.scr_flg [660 + wep_num] > 0) {
					
					if ((item_dat_tbl [wep_num][0] & soubi_attri) != 0) {
						
						if ((soubi_chr == -1 ||(item_dat_tbl [wep_num][3] & (1 << soubi_chr)) != 0) || (item_dat_tbl [wep_num][0] & 4) != 0) {
							
							app.have_item_list[app.have_item_list_max++] =  (short)wep_num;		
						}
					}
				}
			}
			
		}
	}

	/// <summary>
	/// Same filters as soubi_list_set, but 9999 is always listed first, soubi_chr must be a real
	/// character, and nothing is sorted.
	/// </summary>
	void soubi_list_set_sub (gameSystem.GameLib app, int soubi_chr, int mode)
	{
		int wep_num, i, j;
		int soubi_attri = item_type_tbl [soubi_type_tbl [mode]];

		app.have_item_list_max = 0;
		
		app.have_item_list[app.have_item_list_max++] =9999;

		if (mode == 0) {
			
			for (i = 0; i < get_now_wep_have_max (app); i++) {
				
				if (app.scr_hensu [1700 + i] != -1) {

					j = (short)(app.scr_hensu [1700 + i] & 255) + 100;
					
					if ((item_dat_tbl [j][0] & soubi_attri) != 0 && (item_dat_tbl [j][3] & (1 << soubi_chr)) != 0) {
						
						// In modes 0 and 1 with something equipped, only items whose column 1
						// matches the equipped item's column 1 are listed. The equipped value is
						// used directly as an item table row for that comparison.
						if (mode > 1 || app.scr_hensu [soubi_idx_tbl [mode]+soubi_chr] < 0 || (item_dat_tbl [j][1] == item_dat_tbl [app.scr_hensu [soubi_idx_tbl [mode]+soubi_chr] ][1])) {
							
							app.have_item_list[app.have_item_list_max++] =  (short)i;

						}

					}
						
				}
			}
			
		}else {

			for (wep_num = 0; wep_num < 339; wep_num++) {
				
				if (app.scr_flg[660+wep_num] > 0) {
					
					if ((item_dat_tbl [wep_num][0] & soubi_attri) != 0) {
						
						if (((item_dat_tbl [wep_num][3] & (1 << soubi_chr)) != 0) || (item_dat_tbl [wep_num][0] & 4) != 0) {
							
							if (mode > 1 || app.scr_hensu [soubi_idx_tbl [mode]+soubi_chr] < 0 || (item_dat_tbl [wep_num][1] == item_dat_tbl [app.scr_hensu [soubi_idx_tbl [mode]+soubi_chr] ][1])) {
								
								app.have_item_list[app.have_item_list_max++] =  (short)wep_num;
								
							}
							
						}

					}
				}
			}
			
		}
}
	
	/// <summary>
	/// Fills use_zoku_tbl with distinct values. Character 6 leaves the list empty with a count of
	/// 0.
	/// </summary>
	void use_zoku_set (gameSystem.GameLib app, int chr, int mode)
	{
		int i, j;
		
		int[] zoku_sake = {864, 865, 866, 867};

		app.use_zoku_max = 0;
		
		if (chr != 6) {
			if (mode == 0 || mode == 2) {
				
				// Each character has four entries at 864 + chr * 4 to 867 + chr * 4. Entries of -1
				// are skipped and repeats are dropped by a linear search, so 2, -1, 2, 0 yields
				// the list 2, 0.
				for (i = 0; i < 4; i++) {
					
					if (app.scr_hensu [zoku_sake [i] + chr * 4] != -1) {
						
						
						for (j = 0; j < app.use_zoku_max; j++) {
							
							if (app.use_zoku_tbl [j] == app.scr_hensu [zoku_sake [i] + chr * 4]) {
								
								break;
								
							}
						}
						
						if (j == app.use_zoku_max) {
							
							app.use_zoku_tbl[app.use_zoku_max++] =  app.scr_hensu [zoku_sake [i] + chr * 4];
							
						}
					}
					
				}
				
				// mode is reused here to hold the party index. If equipment 256, 257 or 258 is
				// worn, the collected list is replaced by 0, 1, 2.
				mode = get_party_idx (app, chr);
				
				if (chr_soubi_chk (app, mode, 256) != 0 || chr_soubi_chk (app, mode, 257) != 0 || chr_soubi_chk (app, mode, 258) != 0) {
					
					app.use_zoku_max = 0;
					app.use_zoku_tbl[app.use_zoku_max++] =  0;
					app.use_zoku_tbl[app.use_zoku_max++] =  1;
					app.use_zoku_tbl[app.use_zoku_max++] =  2;
					
				}
				
			}else {

					// Every other mode always yields exactly 0, 1, 2.
					app.use_zoku_max = 0;
					app.use_zoku_tbl[app.use_zoku_max++] =  0;
					app.use_zoku_tbl[app.use_zoku_max++] =  1;
					app.use_zoku_tbl[app.use_zoku_max++] =  2;
				
			}
			
		}
		
	}

}
