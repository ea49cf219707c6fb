/*
 * Runs the equipment screen. menu_soubi_ctrl reads key and touch input each frame and updates
 * cursor and mode fields on app, and menu_soubi_draw renders from those same fields.
 * soubi_param_draw shows the character's stats and, while the item sub-list is open, the change
 * the highlighted item would make. selEqu (slot or button focus), selOptSta (0 = character row,
 * otherwise slot area), show_chr (party position) and the mnuFlg modal bits 131072 (jewel unlock)
 * and 524288 (strongest equipment) carry the state between them. A confirm dialog moves selAsk
 * from 1 (yes/no) to 2 (result notice) and back to 0, and menu_soubi_ret unwinds the modal, then
 * the sub-list, then the screen.
 */
using UnityEngine;
using System;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine.UI;

public partial class gameSystem {

	//-------- 装備画面コントロール --------
	private void menu_soubi_ctrl(GameLib app) {
	
		// fl passes a pending action from touch input to the cursor logic below: 1 means the
		// already-selected slot was tapped again and should be confirmed, 2 means a different
		// character portrait was tapped.
		int fl, n, k;
		// chr_up is set when a slot touch was handled this frame, so the cursor-key block below is
		// skipped for that frame.
		int chr_up = 0;
		// sel_equ holds show_chr as it was on entry, not a slot, so any change of character during
		// this frame can be detected and given a sound.
		int sel_equ;
		// Navigation table indexed by current selEqu (0 weapon, 1 shield, 2 jewel screen, 3 jewel
		// unlock, 4 and 5 the strongest-equipment buttons) and direction (0 up, 1 down, 2 left, 3
		// right); 6 means go back to the character row. Example: from the shield (1), down gives
		// 4; from 3, down gives 6.
		int[,] idx_tbl = { { 6, 1, 2, 2 }, { 0, 4, 2, 2 }, { 6, 3, 0, 0 },
							{ 2, 6, 5, 4 }, { 1, 6, 3, 5 }, { 1, 6, 4, 3 } };
	
		sel_equ = app.show_chr;
	
		// Both modal bits clear means no yes/no dialog or notice is open; otherwise all input goes
		// to the modal branch.
		if ( (app.mnuFlg & 655360) == 0) {		//装備画面
		
		//キャラ、スロット選択カーソル移動
		if (app.dialogFlg == 0) {
		
			fl = 0;
			// Touch handling runs only while none of the joyCnt bits in mask 1225 are set; the
			// modal branch uses the same guard.
			if ((app.joyCnt & 1225L) == 0) {
				if ((app.joyTrg & 1032192L) != 0) {
					// Indices below 4 are treated here as the slot areas and 4 and above as the
					// strongest-equipment buttons.
					n = get_sc_key_idx((app.joyTrg & 1032192L));
		
					chr_up = 1;
		
					// A strongest-equipment button opens the yes/no dialog at once with the answer
					// on 0, and selEqu keeps which button it was, so the confirm step can choose
					// one character or the whole party.
					if (n >= 4) {
						//最強装備キー
						snd_req_sub(app, KEY_DIR_10, 1);
						app.selAsk = 1;
						app.selOdr = 0;
						app.selEqu = n;
						app.mnuFlg |= 524288;
						
					} else if (app.selEqu != n) {
						app.selEqu = n;
						snd_req_sub(app, KEY_DIR_9, 1);
		
					} else {
						// Tapping the slot that is already selected counts as a confirm; chr_up is
						// cleared so the block below runs and sees fl == 1.
						fl = 1;
						chr_up = 0;
					}
					
				} else if ( (app.joyTrg & 520093696L) != 0) {
					// Subtracting 10 turns the area index into a party position, e.g. index 11
					// gives show_chr 1.
					k = get_sc_key_idx((app.joyTrg & 520093696L)) - 10;
					if (app.show_chr != k) {
						app.show_chr = (sbyte)k;
						// fl = 2 lets the character-row block run once more this frame even though
						// selOptSta is now 1, so the change sound plays.
						fl = 2;
						app.selOptSta = 1;
					}
				}
			}
		
			if (chr_up == 0) {		//変更画面表示前はスロット選択不可
				if (app.selOptSta == 0 || fl == 2) {
					if ((app.joyTrg & 128L) != 0) {
						// Left steps back through party positions and wraps from 0 to player_max -
						// 1.
						app.show_chr--;
						if (app.show_chr < 0) {
							app.show_chr += app.player_max;
						}
					} else if ((app.joyTrg & 64L) != 0) {
						// Right wraps from the last party position back to 0.
						app.show_chr++;
						if (app.show_chr >= app.player_max) {
							app.show_chr = 0;
						}
		
					} else if ((app.joyTrg & 1L) != 0) {
						//上方向からのキー入力は最後部
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selOptSta = 1;
						app.selEqu = 4;
		
					} else if ((app.joyTrg & 8L) != 0) {
						//下方向からのキー入力は先頭部
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selOptSta = 1;
						app.selEqu = 0;
						
					}
		
					// Comparing with the value saved on entry gives one sound for any change,
					// whether it came from keys or from a portrait tap.
					if (sel_equ != app.show_chr) {
						snd_req_sub(app, KEY_DIR_9, 1);
					}
		
				} else {
					// fl == 1 is the repeated slot tap from above, handled the same as the select
					// key.
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || fl == 1) {
						snd_req_sub(app, KEY_DIR_10, 1);
		
						// Slot 3 is the jewel-frame unlock; the other choices open a dialog, the
						// jewel screen or the item list directly.
						if (app.selEqu != 3) {
							if (app.selEqu >= 4) {
								//最強装備
								app.selAsk = 1;
								app.selOdr = 0;
								app.mnuFlg |= 524288;
		
							} else if (app.selEqu == 2) {
								//宝石所持装備画面
								menu_jewel_init(app);
		
							} else {
								menu_soubi_sub_init(app);
							}
						} else {
							//ジュエル解放
							if (app.sys_save[135+app.scr_hensu[269+app.show_chr]] == 0) {
								// The unlock needs a balance of at least 100 from kakin_dat_get;
								// the amount is only deducted after the player answers yes in the
								// modal branch.
								if (kakin_dat_get(app) >= 100) {
									app.selAsk = 1;
									app.selOdr = 0;
									app.mnuFlg |= 131072;
								} else {
									// dialogFlg = 2 keeps this whole cursor block from running
									// until the dialog closes, since the outer check requires
									// dialogFlg == 0.
									app.dialogFlg = 2;
									if ( japan ) {
										dialog(app, "所持している神聖石が足りません！");
									}
									else {
										dialog(app, "Insufficient Holy Stones!");
									}
								}
							} else {
								app.dialogFlg = 2;
								if ( japan ) {
									dialog(app, "既に"+app.ply_name_tbl[app.scr_hensu[269+app.show_chr]]+"の全てのジュエル枠は解放されています。");
								}
								else {
									dialog(app, "All rubixes have been unlocked." + app.ply_name_tbl[app.scr_hensu[269+app.show_chr]]+"");
								}
							}
						}
		
					} else {
						// Held direction bits in joyCnt pick the idx_tbl column; the first match
						// wins, in the order up, down, left, right.
						n = -1;
						if ((app.joyCnt & 1L) != 0) {
							n = 0;
						} else if ((app.joyCnt & 8L) != 0) {
							n = 1;
						} else if ((app.joyCnt & 128L) != 0) {
							n = 2;
						} else if ((app.joyCnt & 64L) != 0) {
							n = 3;
						}
		
						if (n >= 0) {
							// Example: selEqu 2 with right held gives idx_tbl[2,3] = 0, moving the
							// cursor to the weapon slot.
							n = idx_tbl[app.selEqu, n];
							if (n == 6) {			//ステータス選択へ
								snd_req_sub(app, KEY_DIR_9, 1);
								// Leaving the slot area sets selOptSta = 0, which hands input to
								// the character-row logic above.
								app.selOptSta = 0;
							} else if (n != -1) {
								app.selEqu = n;
								snd_req_sub(app, KEY_DIR_9, 1);
							}
						}
					}
				}
			}
		}
		
		} else {
			//装備画面モーダル
			fl = 0;
			if ((app.joyCnt & 1225L) == 0) {
				if (app.selAsk == 1) {
					if ((app.joyTrg & 6291456L) != 0) {
						// Subtracting 7 maps the two answer areas to 0 and 1 in selOdr.
						n = get_sc_key_idx((app.joyTrg & 6291456L)) - 7;
						if (app.selOdr != n) {
							app.selOdr = n;
							// With keys, a tap on the other answer only moves the cursor; in touch
							// mode it confirms at once, as does a tap on the answer already
							// selected.
							if (touch_mode == 0) {
								snd_req_sub(app, KEY_DIR_9, 1);
							} else {
								fl = 1;
							}
						} else {
							fl = 1;
						}
					}
				} else if ((app.joyTrg & _KEY_DIR_9) != 0) {
					// In the notice state (selAsk 2) a trigger in this mask forces the confirm
					// path, which closes the notice.
					fl = 1;
				}
			}
		
			if ((app.joyTrg & 1280L) != 0 || fl != 0) {
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || fl != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
		
					if (app.selAsk == 1) {
						// Answer 0 is the default and closes the dialog with no change, so
						// confirming without moving the cursor applies nothing.
						if (app.selOdr == 0) {
							app.mnuFlg &= ~(655360);
						} else {
							// The 131072 bit tells the unlock dialog from the strongest-equipment
							// one; it stays set through the notice so the draw code shows the
							// matching message.
							if ((app.mnuFlg & 131072) != 0) {
								app.sys_save[135+app.scr_hensu[269+app.show_chr]] = 1;		//宝石一括解放済みフラグをON
								// sys_save is written right after the flag is set; then 100 is
								// deducted and set_hurts_chk runs for the same character id.
								data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
								kakin_dat_add(app, -100, 1);
								set_hurts_chk(app, app.scr_hensu[269+app.show_chr]);
								analytics_send_idx(app, 61, 1);	//課金
							} else if (app.selEqu == 4) {
								n = app.scr_hensu[269+app.show_chr];
								saikyou_soubi_set(app, n, 0);
							} else {
								//全員一括最強装備
								for (int i=0; i<player_num_get(app); i++) {
									// Each party position i is mapped to a character id the same
									// way show_chr is.
									n = app.scr_hensu[269+i];
									saikyou_soubi_set(app, n, 0);
								}
							}
							// Moves to the notice; the modal bits stay set until it is dismissed.
							app.selAsk = 2;
						}
					} else if (app.selAsk == 2) {
						// Dismissing the notice clears both modal bits and resets selAsk and
						// selOdr for the next request.
						app.mnuFlg &= ~(655360);
						app.selAsk = 0;
						app.selOdr = 0;
					}
				} else if ((app.joyTrg & (_KEY_DIR_SOFT1)) != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					// This key closes the modal at once, yes/no or notice, without applying
					// anything.
					app.mnuFlg &= ~(655360);
				}
		
				app.cptDrw |= 2;
				
			} else if ((app.joyCnt & 192L) != 0 && app.selAsk == 1) {
				snd_req_sub(app, KEY_DIR_9, 1);
				// Left or right swaps the two answers: 0 becomes 1 and 1 becomes 0.
				app.selOdr = (app.selOdr+1) & 1;
			}
		}
	}

	//----------------------------

	//-------- 装備画面描画 --------
	private void menu_soubi_draw(GameLib app) {
	
		int rt, n, c, i, f, fl;
		// chr is the character id behind the shown party position; every per-character array below
		// is indexed by it.
		int chr = app.scr_hensu[269+app.show_chr];
	
		window_draw(app, 6, 8, 948, 74, KEY_DIR_2, 0, 100);
		// The upper info window is left out for the jewel unlock slot; the balance window drawn
		// near the end takes its place.
		if (app.selEqu != 3) {
			window_draw(app, 6, 88, 948, 110, KEY_DIR_2, 0, 100);
		}
		
		for (int m=0; m<app.player_max; m++) {
			// Centres the portraits 118 apart around x 435. Example with player_max 3: x 317, 435
			// and 553, so the 90-wide middle portrait is centred on x 480.
			n = 435 - ((app.player_max - 1)*59) + m * 118;
			rt = 0;
			// rt = 2 marks the portrait under the cursor only while the character row has focus
			// and sys_save[KEY_DIR_17] is nonzero.
			if (m == app.show_chr && app.selOptSta == 0 && app.sys_save[KEY_DIR_17] != 0) {
				rt = 2;
			}
			menu_bup_draw_sub(app, n, 560, app.scr_hensu[269+m], 4, 0, rt, 0, -1, 0, 0);
			// Each portrait becomes a touch area with id KEY_DIR_10 + m; menu_soubi_ctrl turns the
			// index back into a party position.
			sys_key_req(KEY_DIR_10+m, n, 560, 90, 66, 1, 2);
		
			if (m == app.show_chr) {
				window_draw(app, n, 560, 90, 66, SYS_KEY_BUTTON_ON, 11, 100);
			}
		}
		
		// Four slot entries: m 0 weapon, 1 shield, 2 jewel screen, 3 jewel unlock; c and i are the
		// position, rt and fl the size of the cursor and touch area.
		for (int m=0; m<4; m++) {
			n = -1;
			if (m == 0) {
				//武器
				c = KEY_DIR_MAX;
				i = 210;
				rt = 400;
				fl = 155;
				n = KEY_DIR_23;
			} else if (m == 1) {
				//盾
				c = KEY_DIR_MAX;
				i = 374;
				rt = 400;
				fl = 74;
				n = KEY_DIR_25;
			} else if (m == 2) {
				//ジュエル画面へ
				c = 580;
				i = 212;
				rt = 430;
				fl = 60;
			} else {
				//一括最強装備ボタン
				c = 587;
				i = 486;
				rt = 246;
				fl = USER_KEY_BUTTON_MAX;
			}
		
			// Bit 16384 of f marks the highlighted slot and is set only when no modal or dialog is
			// open, while the yellow text colour applies whenever the slot is selected with the
			// slot area in focus.
			f = 1;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (m == app.selEqu && app.selOptSta != 0) {
				if (( (app.mnuFlg & 655360) == 0) && app.dialogFlg == 0) {
					f |= 16384;
				}
				__setColor(app, 16776960);
			}
			if (m == 3) {
				//宝石箱解放ボタン
				if (app.sys_save[135+chr] == 0) {
					// While the frames are locked and nothing modal is open, the button gets touch
					// id 14 + m; once unlocked it is drawn without one.
					draw_win_cur_area(app, c, i, rt, fl, f, 1, 100, ((app.mnuFlg & 655360) != 0 || app.dialogFlg != 0) ? 0 : 14 + m);
				} else {
					draw_win_cur_area(app, c, i, rt, fl, f, 0, 100, 0);
				}
			} else if (m == 2) {
				//ジュエル一括装備ボタン
				__setColor(app, 16777215);
				n = 100;
				if ((f & 16384) != 0) {
					// The highlighted jewel panel is drawn with the value from icade_col_par_get
					// instead of 100.
					n = icade_col_par_get();
				}
				draw_hurts(app, 580, 212, chr, 1, n, 0);
		
				if (app.sys_save[135+chr] == 0) {
					// An overlay pattern covers the jewel panel while the character's frames are
					// still locked.
					draw_ptn_sub2(app, 313, 676, 421, 100, 100, 0, 100, n, 0, 0, 0, 0, 0, 0);
				}
				if ((app.mnuFlg & 655360) == 0 && app.dialogFlg == 0) {
					// The jewel panel registers a 260 by 260 touch area instead of using rt and
					// fl.
					sys_key_req(14 + m, c, i, 260, 260, 1, 2);
				}
			} else {
				if ((f & 16384) == 0) {
					draw_ptn_sub2(app, n, c, i, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				} else {
					draw_ptn_sub2(app, n, c, i, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0);
				}
				if ((app.mnuFlg & 655360) == 0 && app.dialogFlg == 0) {
					sys_key_req(14 + m, c, i, rt, fl, 1, 2);
				}
			}
		
			if (m < 2) {
				// Equipped item id for this slot; values below 100 mean the slot is empty.
				n = app.scr_hensu[soubi_idx_tbl[m]+(chr)];
				if (n >= 100) {
					if (m < 2) {
						//基本アイテムはランダムアイテムではないので単純に描画
						draw_ptn_sub2(app, get_item_icon(n), c + KEY_DIR_SC_DN, i + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0); 
					} else {
						draw_ptn_sub2(app, get_item_icon(n), c + KEY_DIR_SC_DN, i + 10, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0); 
					}
		
					// Id ranges choose the layout: 100 to 199 weapons (ATK from wep_str_tbl[n -
					// 100]), 200 to 249 armour (DEF from amr_def_tbl[n - 200]), 250 and up the
					// name only.
					if (n < 200) {
						wep_name_draw(app, 150+chr, c + 60, i + KEY_DIR_12, 0, 8);
						wep_option_draw(app, c + KEY_DIR_26, i + 60, app.scr_hensu[1694+chr], 0);
		
						if ( japan ) {
							drawString_sub(app, "ＡＴＫ", c + 97, i + 125, 8);
						}
						else {
							drawString_sub(app, "ATK", c + 97, i + 125, 8);
						}
						draw_kazu_str_sub(app, wep_str_tbl[n - 100], 1, c + 292 - 80, i + 125, 1, 8, KEY_DIR_2);		//ATK値
						// With third argument 2, get_equ_wep_atk gives an amount drawn after the
						// base ATK as a plus value; nothing is drawn when it is 0 or less.
						rt = get_equ_wep_atk(app, chr, 2);
						if (rt > 0) {
							if ( japan ) {
								drawString_sub(app, "＋", c + 292 - USER_KEY_BUTTON_MAX + 4, i + 125, 8);
								draw_kazu_str_sub(app, rt, 1, c + 292, i + 125, 1, 8, KEY_DIR_2);
							}
							else {
								drawString_sub(app, "+", c + 292 - USER_KEY_BUTTON_MAX + 4, i + 125, 8);
								draw_kazu_str_sub(app, rt, 1, c + 292, i + 125, 1, 8, KEY_DIR_2);
							}
						}
					} else if (n < 250) {
						if ( japan ) {
							drawString_sub(app, item_nam_tbl[n], c + 60, i + 10, 8);
							drawString_sub(app, "ＤＥＦ", c + 260, i + KEY_DIR_31, 8);
						}
						else {
							drawString_sub(app, e_item_nam_tbl[n], c + 60, i + 10, 8);
							drawString_sub(app, "DEF", c + 260, i + KEY_DIR_31, 8);
						}
						draw_kazu_str_sub(app, amr_def_tbl[n - 200], 1, c + 260 + 96, i + KEY_DIR_31, 1, 8,
		KEY_DIR_2);
		
					} else {
						if ( japan ) {
							drawString_sub(app, item_nam_tbl[n], c + 60, i + KEY_DIR_3, 8);
						}
						else {
							drawString_sub(app, e_item_nam_tbl[n], c + 60, i + KEY_DIR_3, 8);
						}
					}
				} else {
					if ( japan ) {
						if (m == 0) {
							// An empty weapon slot shows a per-character icon at KEY_SENSOR_INIT +
							// chr; an empty shield slot uses pattern 59.
							draw_ptn_sub2(app, KEY_SENSOR_INIT + chr, c + KEY_DIR_SC_DN, i + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0); 
							drawString_sub(app, "未装備", c + 60, i + KEY_DIR_12, 8);
						} else if (m == 1) {
							draw_ptn_sub2(app, 59, c + KEY_DIR_SC_DN, i + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0); 
							drawString_sub(app, "未装備", c + 60, i + KEY_DIR_11, 8);
						}
					} else {
						if (m == 0) {
							draw_ptn_sub2(app, KEY_SENSOR_INIT + chr, c + KEY_DIR_SC_DN, i + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0); 
							drawString_sub(app, "Empty", c + 60, i + KEY_DIR_12, 8);
						} else if (m == 1) {
							draw_ptn_sub2(app, 59, c + KEY_DIR_SC_DN, i + KEY_DIR_3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0); 
							drawString_sub(app, "Empty", c + 60, i + KEY_DIR_11, 8);
						}
					}
				}
			} else if (m == 3) {					//宝石箱解放ボタン
				if ( japan ) {
					if (app.sys_save[135+chr] != 0) {
						drawString_sub(app, "解放済みです", c + 123, i + KEY_DIR_4, 9);
					} else {
						draw_ptn(app, 293, c + 11, i + KEY_DIR_2);		//宝石の穴
						// The cost text is built with get_str_large_num for 100, the same amount
						// menu_soubi_ctrl checks and deducts.
						drawString_sub(app, get_str_large_num(app, 100, 1) + "で枠全解放", c + KEY_DIR_26, i + KEY_DIR_5, 8);
					}
				} else {
					if (app.sys_save[135+chr] != 0) {
						drawString_sub(app, "Unlocked", c + 123, i + KEY_DIR_4, 9);
					} else {
						draw_ptn_sub(app, 293, c + 11, i + KEY_DIR_2 + 2, 90, 90, 0);		//宝石の穴
						drawString_sub(app, get_str_large_num(app, 100, 1) + " to unlock.", c + KEY_DIR_26, i + KEY_DIR_5, 8);
					}
				}
			}
		}
		
		// Two strongest-equipment buttons placed 208 apart: m 0 for the shown character, m 1 for
		// the whole party, matching selEqu 4 and 5.
		for (int m=0; m<2; m++) {
			if (m == 0) {
				n = KEY_DIR_26;
			} else {
				n = KEY_DIR_27;
			}
		
			rt = KEY_DIR_2;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (m+4 == app.selEqu && app.selOptSta != 0) {
				if (( (app.mnuFlg & 655360) == 0) && app.dialogFlg == 0) {
					rt |= 16384;
				}
				__setColor(app, 16776960);
			}
			if ((rt & 16384) == 0) {
				draw_ptn_sub2(app, n, KEY_DIR_MAX+(m * 208), 459, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			} else {
				draw_ptn_sub2(app, n, KEY_DIR_MAX+(m * 208), 459, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0);
			}
		
			if ((app.mnuFlg & 655360) == 0 && app.dialogFlg == 0) {
				// Touch ids KEY_DIR_4 + m are registered only while no modal or dialog is open.
				sys_key_req(KEY_DIR_4 + m, KEY_DIR_MAX + (m * 208), 459, 190, 82, 1, 2);
			}
			if (m == 0) {
				drawString_sub(app, get_chr_name(app, app.scr_hensu[269+app.show_chr]), 151 + (m * 208), 472, 9);
			} else {
				if ( japan ) {
					drawString_sub(app, "全員", 151 + (m * 208), 472, 9);
				}
				else {
					drawString_sub(app, "Party", 151 + (m * 208), 472, 9);
				}
			}
			if ( japan ) {
				drawString_sub(app, "最強装備", 151 + (m * 208), 472+36, 9);
			}
			else {
				drawString_sub(app, "Strongest", 151 + (m * 208), 472+36, 9);
			}
		}
		
		// Help text appears only while a slot, not a strongest button, has focus.
		if (app.selEqu < 4 && app.selOptSta != 0) {
			n = app.scr_hensu[soubi_idx_tbl[app.selEqu]+(chr)];
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (n >= 100) {
				// Each item has two description lines at n*2 and n*2 + 1; e.g. item 120 uses
				// entries 240 and 241. Ids of 394 and above get none.
				if (n < 394) {				//アイテムの説明文
					for (int m=0; m<2; m++) {
						if ( japan ) {
							drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[(n<< 1)+m]), 480, KEY_DIR_2 + (m * KEY_DIR_16), 9);
						}
						else {
							drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(n<< 1)+m]), 480, KEY_DIR_2 + (m * KEY_DIR_16), 9);
						}
					}
				}
			} else {
				// Ids below 100 fall through to fixed texts for the jewel screen and the unlock
				// slot, which changes once the frames are unlocked.
				if (app.selEqu < 4) {
					if ( japan ) {
						if (app.selEqu == 3 && app.sys_save[135+chr] == 0) {
							drawString_sub(app, app.ply_name_tbl[chr] + "のジュエル枠を全て使えるように解放します。", 480, KEY_DIR_2, 9);
						} else {
							if (app.selEqu != 3) {
								drawString_sub(app, "ジュエルの装備や解除などが行えます。", 480, KEY_DIR_2, 9);
							} else {
								drawString_sub(app, "既に"+app.ply_name_tbl[chr]+"の全てのジュエル枠は解放されています。", 480, KEY_DIR_2, 9);
							}
						}
					}
					else {
						if (app.selEqu == 3 && app.sys_save[135+chr] == 0) {
							drawString_sub(app, app.ply_name_tbl[chr] + "'s rubix will be unlocked.", 480, KEY_DIR_2, 9);
						} else {
							if (app.selEqu != 3) {
								drawString_sub(app, "Equip or unlock the rubix.", 480, KEY_DIR_2, 9);
							} else {
								drawString_sub(app, ""+app.ply_name_tbl[chr]+"'s rubix is already unlocked.", 480, KEY_DIR_2, 9);
							}
						}
					}
				}
			}
		}
		
		// The jewel unlock slot replaces the stats panel with the paid balance from kakin_dat_get.
		if (app.selEqu != 3) {
			soubi_param_draw(app, 6, 88, chr);		//パラメータ等
		} else {
			window_draw(app, 758, 88, 194, KEY_DIR_ALL, KEY_DIR_2, 0, 100);
			if ( japan ) {
				draw_ptn(app, 293, 796, 100);				//金を表示
			}
			else {
				draw_ptn_sub(app, 293, 796, 102, 90, 90, 0);				//金を表示
			}
			__setColor(app, 16777215);
			draw_kazu_str_sub(app, kakin_dat_get(app), 1, 901, 104, 1, 8, KEY_DIR_5);
		}
		
		if ((app.mnuFlg & 655360) != 0) {
			//モーダル
			fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
		
			if (app.selAsk == 1) {
				//YNウィンドウ表示
				if ( japan ) {
					//モーダルメニュー選択
					if ((app.mnuFlg & 131072) != 0) {
						// Question chosen by mode: the unlock bit first, else selEqu 4 for one
						// character, else the party question; selOdr marks the current answer.
						sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_SENSOR_INIT], menu_sel_ans_str_tbl[KEY_SENSOR_INIT], 2, app.selOdr, KEY_DIR_7, 0);
					} else if (app.selEqu == 4) {
						sel_window_draw(app, 8, 205, menu_sel_str_tbl[KEY_DIR_SC_DN], menu_sel_ans_str_tbl[KEY_DIR_SC_DN], 2, app.selOdr, KEY_DIR_7, 0);
					} else {
						sel_window_draw(app, 8, 205, menu_sel_str_tbl[14], menu_sel_ans_str_tbl[14], 2, app.selOdr, KEY_DIR_7, 0);
					}
				} else {
					//モーダルメニュー選択
					if ((app.mnuFlg & 131072) != 0) {
						sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_SENSOR_INIT], e_menu_sel_ans_str_tbl[KEY_SENSOR_INIT], 2, app.selOdr, KEY_DIR_7, 0);
					} else if (app.selEqu == 4) {
						sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[KEY_DIR_SC_DN], e_menu_sel_ans_str_tbl[KEY_DIR_SC_DN], 2, app.selOdr, KEY_DIR_7, 0);
					} else {
						sel_window_draw(app, 8, 205, e_menu_sel_str_tbl[14], e_menu_sel_ans_str_tbl[14], 2, app.selOdr, KEY_DIR_7, 0);
					}
				}
		
			} else if (app.selAsk == 2) {
				//通知ウィンドウ表示
				window_draw(app, 8, 205, 944, 230, 1, 2, 100);
		
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				if ( japan ) {
					if ((app.mnuFlg & 131072) != 0) {
						drawString_sub(app, "ジュエル枠を開放しました。", 480, 307, 9);
					} else if (app.selEqu == 4) {
						drawString_sub(app, "装備を最強にしました。", 480, 307, 9);
					} else {
						drawString_sub(app, "全員の装備を最強にしました。", 480, 307, 9);
					}
				}
				else {
					if ((app.mnuFlg & 131072) != 0) {
						drawString_sub(app, "Unlocked the rubix!", 480, 307, 9);
					} else if (app.selEqu == 4) {
						drawString_sub(app, "Equipped strongest equipment!", 480, 307, 9);
					} else {
						drawString_sub(app, "The party's strongest equipment was equipped!", 480, 307, 9);
					}
				}
				// The arrow pattern 225 moves by (sysTim / 4) % 5, one pixel every 4 ticks over 5
				// steps.
				draw_ptn(app, 225, 758+48+96, 355 + ((app.sysTim / 4) % 5));
				// During the notice a touch area covering the whole screen is registered under
				// KEY_DIR_9.
				sys_key_req(KEY_DIR_9, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
		
			// The clrDrw bit set depends on which of the two modals is open.
			if ((app.mnuFlg & 131072) != 0) {
				app.clrDrw |= 131072;
			} else {
				app.clrDrw |= 524288;
			}
		}
	}

	//----------------------------

	//-------- 装備パラメータ描画 --------
	private void soubi_param_draw(GameLib app, int x, int y, int chr) {
	
		int i, n, c, rt;
		int nAtk = 0;
		// Per-stat offsets into scr_hensu: MP to SPD show the sum of three arrays indexed by
		// character id; row 0 (HP) has one entry and is read through chr_para_get instead.
		int[][] idx_tbl = { new int[] {402}, new int[] {418, 554, 730}, new int[] {474, 562, 936}, new int[] {490, 570, 944}, new int[] {498, 586, 960}, new int[] {506, 578, 952} };
		string[] para_tbl = { "ＨＰ", "ＭＰ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
		string[] e_para_tbl = { "HP", "MP", "STR", "VIT", "INT", "SPD" };
		// old_skt keeps the values drawn first, 0 to 5 the stats, 6 ATK and 7 DEF, so the preview
		// can compare them after a trial equip.
		int[] old_skt = new int[8];
	
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		for (i=0; i<6; i++) {
			if ( japan ) {
				// Three columns 300 apart and two rows; e.g. i = 4 (INT) lands in column 1 of row
				// 1.
				drawString_sub(app, para_tbl[i], x + 79 + ((i % 3) * 300), y + 8 + ((i / 3) * KEY_DIR_19), 9, KEY_DIR_6);
			}
			else {
				drawString_sub(app, e_para_tbl[i], x + 79 + ((i % 3) * 300), y + 8 + ((i / 3) * KEY_DIR_19), 9, KEY_DIR_6);
			}
			if (i == 0) {
				n = chr_para_get(app, chr, 8);
			} else {
				n = app.scr_hensu[idx_tbl[i][0] + chr] + app.scr_hensu[idx_tbl[i][1] + chr] + app.scr_hensu[idx_tbl[i][2] + chr];
				// Sums are capped at 9999 so the figure stays at most four digits.
				if (n > 9999) {
					n = 9999;
				}
			}
			old_skt[i] = n;
			draw_kazu_str_sub(app, n, 1, x + 298-4-112 + ((i % 3) * 300), y + 8 + ((i / 3) * KEY_DIR_19), 1, 8, KEY_DIR_2);
		}
	
		if ( japan ) {
			drawString_sub(app, "ＡＴＫ", x + 79, y + 80, 9, KEY_DIR_6);
		}
		else {
			drawString_sub(app, "ATK", x + 79, y + 80, 9, KEY_DIR_6);
		}
		c = get_equ_wep_atk(app, chr, 0);
		old_skt[6] = c;
		draw_kazu_str_sub(app, c, 1, x + 298-4-112, y + 80, 1, 8, KEY_DIR_2);
		if ( japan ) {
			drawString_sub(app, "ＤＥＦ", x + 79 + 300, y + 80, 9, KEY_DIR_6);
		}
		else {
			drawString_sub(app, "DEF", x + 79 + 300, y + 80, 9, KEY_DIR_6);
		}
		// DEF sums four arrays, plus the armour table value when slot 522 holds an id of 200 or
		// more.
		c = app.scr_hensu[490+chr] + app.scr_hensu[570+chr] + app.scr_hensu[944+chr] + app.scr_hensu[976+chr];		//防具値合計
		if (app.scr_hensu[522+chr] >= 200) {
			c += amr_def_tbl[app.scr_hensu[522+chr] - 200];
		}
		old_skt[7] = c;
		draw_kazu_str_sub(app, c, 1, x + 298-4-112 + 300, y + 80, 1, 8, KEY_DIR_2);
	
	
		draw_ptn_sub(app, 79 + app.scr_hensu[864+chr*4], x + 104 + 600-60, y + 6 + 66, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);		//属性

		for (i=0; i<3; i++) {
			draw_ptn_sub(app, job_icon_tbl[i], x + 114 + 600+(i * 68), y + 6 + 66, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);		//職業種値
			// Job levels are shown as the stored value plus one.
			draw_kazu_str_sub(app, app.scr_hensu[zoku_lv_idx[i]+chr]+1, 1, x + 158 + 600+(i * 68), y + 6 + 5 + 66, 1, 8, KEY_DIR_2);
		}
	
		// The preview runs only while the item sub-list is open with entries and menu_pos_add_x is
		// 0.
		if (app.have_item_list_max > 0 && app.show_equ_sel != 0 && app.menu_pos_add_x == 0) {
			// rt saves the id currently equipped in the focused slot so it can be restored after
			// the trial.
			rt = app.scr_hensu[soubi_idx_tbl[app.selEqu]+(chr)];
			n = app.have_item_list[app.itemIdx];
		
			if (app.selEqu == 0) {
				// nAtk keeps the current weapon ATK bonus, which the restore step must put back.
				nAtk = app.scr_hensu[1694+chr];
				if (n != 9999) {
					// For a real entry (not 9999) scr_hensu[1700 + entry] is packed: low byte is
					// the item id minus 100, next byte the ATK bonus; it is repacked as bonus
					// shifted by KEY_DIR_2 OR the item id. Example: 0x0305 gives item 105 with
					// bonus 3.
					n = (short)(app.scr_hensu[1700+app.have_item_list[app.itemIdx]] & 0xff);
					n = (((short)(app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0xff) << KEY_DIR_2) | ((n & 0xff) + 100);		//武器ATK值補正がある
				}
			}
			// Equips the candidate for a moment so the same stat reads below return the would-be
			// values; this is undone before the method returns.
			item_soubi_sub(app, app.selEqu, n, app.scr_hensu[269+app.show_chr], -1, 1, 1);
		
			for (i=0; i<6; i++) {
				if (i == 0) {
					n = chr_para_get(app, chr, 8);
				} else {
					n = app.scr_hensu[idx_tbl[i][0] + chr] + app.scr_hensu[idx_tbl[i][1] + chr] + app.scr_hensu[idx_tbl[i][2] + chr];
					if (n > 9999) {
						n = 9999;
					}
				}
				// Only changed stats get a sign and the new value: cyan plus for a rise, red minus
				// for a fall.
				if (n-old_skt[i] != 0) {
					if (n-old_skt[i] > 0) {
						__setColor(app, 65535);
						if ( japan ) {
							drawString_sub(app, "＋", x + 298-KEY_DIR_SC_UP-80 + ((i % 3) * 300), y + 8 + ((i / 3) * KEY_DIR_19), 8);
						}
						else {
							drawString_sub(app, "+", x + 298-KEY_DIR_SC_UP-80 + ((i % 3) * 300), y + 8 + ((i / 3) * KEY_DIR_19), 8);
						}
					} else {
						__setColor(app, 16711680);
						if ( japan ) {
							drawString_sub(app, "－", x + 298-KEY_DIR_SC_UP-80 + ((i % 3) * 300), y + 8 + ((i / 3) * KEY_DIR_19), 8);
						}
						else {
							drawString_sub(app, "-", x + 298-KEY_DIR_SC_UP-80 + ((i % 3) * 300), y + 8 + ((i / 3) * KEY_DIR_19), 8);
						}
					}
					para_num_str_draw(app, n, old_skt[i], x + 298-8 + ((i % 3) * 300), y + 8 + ((i / 3) * KEY_DIR_19), 1, 8, KEY_DIR_2);
				}
			}
		
			c = get_equ_wep_atk(app, chr, 0);
			if (c-old_skt[6] != 0) {
				if (c-old_skt[6] > 0) {
					__setColor(app, 65535);
					if ( japan ) {
						drawString_sub(app, "＋", x + 298-KEY_DIR_SC_UP-80, y + 80, 8);
					}
					else {
						drawString_sub(app, "+", x + 298-KEY_DIR_SC_UP-80, y + 80, 8);
					}
				} else {
					__setColor(app, 16711680);
					if ( japan ) {
						drawString_sub(app, "－", x + 298-KEY_DIR_SC_UP-80, y + 80, 8);
					}
					else {
						drawString_sub(app, "-", x + 298-KEY_DIR_SC_UP-80, y + 80, 8);
					}
				}
				para_num_str_draw(app, c, old_skt[6], x + 298-8, y + 80, 1, 8, KEY_DIR_2);
			}
		
			c = app.scr_hensu[490+chr] + app.scr_hensu[570+chr] + app.scr_hensu[944+chr] + app.scr_hensu[976+chr];		//防具値合計
			if (app.scr_hensu[522+chr] >= 200) {
				c += amr_def_tbl[app.scr_hensu[522+chr] - 200];
			}
			if (c-old_skt[7] != 0) {
				if (c-old_skt[7] > 0) {
					__setColor(app, 65535);
					if ( japan ) {
						drawString_sub(app, "＋", x + 298-KEY_DIR_SC_UP-80 + 300, y + 80, 8);
					}
					else {
						drawString_sub(app, "+", x + 298-KEY_DIR_SC_UP-80 + 300, y + 80, 8);
					}
				} else {
					__setColor(app, 16711680);
					if ( japan ) {
						drawString_sub(app, "－", x + 298-KEY_DIR_SC_UP-80 + 300, y + 80, 8);
					}
					else {
						drawString_sub(app, "-", x + 298-KEY_DIR_SC_UP-80 + 300, y + 80, 8);
					}
				}
				para_num_str_draw(app, c, old_skt[7], x + 298-8 + 300, y + 80, 1, 8, KEY_DIR_2);
			}
		
			//武器ATK値補正を含めて元の装備に戻す
			if (rt >= 0) {
				// Restores the original equipment; for the weapon the saved bonus is repacked with
				// the low 16 bits of the old id, and an old id below 0 is restored by equipping
				// 9999.
				if (app.selEqu == 0) {
					rt = ((nAtk & 0xff) << KEY_DIR_2) | (rt & 0xffff);
				}
				item_soubi_sub(app, app.selEqu, rt, app.scr_hensu[269+app.show_chr], -1, 1, 1);
			} else {
				item_soubi_sub(app, app.selEqu, 9999, app.scr_hensu[269+app.show_chr], -1, 1, 1);
			}
		}
	
	}

	/// <summary>
	/// Back handler that undoes one layer per call: an open modal first, then the item sub-list,
	/// and only then the whole equipment screen.
	/// </summary>
	private void menu_soubi_ret(GameLib app) {
	
		if ((app.mnuFlg & 655360) != 0) {
			app.mnuFlg &= ~(655360);
			return;
		}
	
		if (app.show_equ_sel != 0) {
			app.show_equ_sel = 0;
			// Closing the sub-list puts the slot cursor back on selEqu with 5 entries.
			sel_ctrl_init(app, 0, app.selEqu, 5);
		} else {
			app.sftKeyChg2 = 0;
			app.genCnt = 0;
			image_delete(app, 4);	//立ち絵２キャラ分
			app.sub_cock_draw_cancel_flg = 0;							//サブポーズ（ニワトリ、バタフライ）描画停止リセット
			app.show_chr_sel = 0;
			// Returns the main menu cursor to selMnu before kill_menu removes this screen.
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			otomon_hp_mp_max_reset(app);
			kill_menu();
		}
	}

	//-------- 左下、装備品の一覧の処理初期化 --------
	private void menu_soubi_sub_init(GameLib app) {
	
		app.joy_wait = 5;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		// show_equ_sel = 1 is what soubi_param_draw checks for its preview and what makes
		// menu_soubi_ret close only the list.
		app.show_equ_sel = 1;
		// Builds the item list for the shown character's id and the chosen slot.
		soubi_list_set(app, app.scr_hensu[269+app.show_chr], app.selEqu);
		menu_flick_init(app);
		page_window_touch_init(app);
	
		// Pushes the sub-list's control, draw and return handlers, which take over from this
		// screen until menu_soubi_ret closes the list.
		add_menu(new Delegate(menu_soubi_sub_ctrl), new Delegate(menu_soubi_sub_draw), new Delegate(menu_soubi_sub_ret));
	}

}
