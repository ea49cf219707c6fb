/*
 * Queues and plays delayed 2D effects, picks auto commands for semi-auto battles and describes
 * them, and draws the battle command panel with its touch keys. draw_2d_req fills a ten-slot table
 * in GameLib; draw_2d_req_draw_sub counts those slots down and fires them on each call. A slot is
 * free only while its first entry is -1, which draw_2d_req_init sets. semi_auto_com_chk rewrites
 * each party member's stored command by formation area, semi_auto_msg_get turns that command and
 * the planned skill or item into app.semi_auto_msg, and btl_cock_draw shows that text with the
 * buttons, target portraits and dialogs of the current battle phase. Each drawn button that is
 * usable also gets a touch area through sys_key_req.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	// Touch keys of the command buttons, by layout row (row 1 is the left column, shown beside each of the
	// others): one key per action, so 66 guard 14, 61 item 15, 65 skill 16, 63 attack 17, 74 auto 18 (the
	// key of the auto button that takes its place), 67 flee 20, 73 the planned action 21, 88 the pair action 22.
	private int[][] b_key_tbl = { new int[]{ 14, 15, 16, 17 }, new int[]{ 20, 18, 21 }, new int[]{ 14, 16, 17 }, new int[]{ 15, 16, 22 } };
	/// <summary>
	/// Enemy formation areas walked, in this order, by the phase 7 target grid; area n gets touch
	/// key 19 + (n - 6), so areas 6 to 9 map to keys 19 to 22.
	/// </summary>
	private int[] b_chk_area = { 6, 7, 8, 9 };
	/// <summary>
	/// Choice labels for the flee confirmation window; btl_cock_draw passes this array when
	/// gameSystem.japan is set and e_esc_ask_str otherwise, both with a count of 2.
	/// </summary>
	private static string[] esc_ask_str = { "はい", "いいえ" };
	private static string[] e_esc_ask_str = { "Yes", "No" };
	/// <summary>
	/// Queues a 2D effect at (x, y) in the first free slot of app.draw_2d_req_efe_tbl, whose rows
	/// hold effect, x, y and a delay in draw calls. Numbers from 5100 up select row efe_no - 5100
	/// of anime_link_tbl instead, read as (effect, delay) pairs up to a -1 effect entry; e.g. 5103
	/// reads row 3. A request that finds all ten slots taken is dropped.
	/// </summary>
	private void draw_2d_req(GameLib app, int efe_no, int x, int y) {
		int a;
		if (efe_no >= 5100) {
			int b;
			int c = efe_no - 5100;
			a = 0;
			while (this.anime_link_tbl[c][a * 2] != -1) {
				efe_no = this.anime_link_tbl[c][a * 2];
				// Negative effects other than the -1 terminator are stored as their absolute
				// value.
				if (efe_no < 0) {
					efe_no *= -1;
				}
				for (b = 0; b < 10; b++) {
					if (app.draw_2d_req_efe_tbl[b][0] == -1) {
						app.draw_2d_req_efe_tbl[b][0] = efe_no;
						app.draw_2d_req_efe_tbl[b][1] = x;
						app.draw_2d_req_efe_tbl[b][2] = y;
						app.draw_2d_req_efe_tbl[b][3] = this.anime_link_tbl[c][1 + a * 2];
						// req_efe_idx counts only linked entries that found a slot; the
						// single-effect path leaves it alone.
						this.req_efe_idx++;
						break;
					}
				}
				a++;
			}
		} else {
			a = 0;
			while (a < 10) {
				if (app.draw_2d_req_efe_tbl[a][0] == -1) {
					app.draw_2d_req_efe_tbl[a][0] = efe_no;
					app.draw_2d_req_efe_tbl[a][1] = x;
					app.draw_2d_req_efe_tbl[a][2] = y;
					// A direct request has no delay, so it fires on the next draw call.
					app.draw_2d_req_efe_tbl[a][3] = 0;
					break;
				}
				a++;
			}
		}
	}
	/// <summary>
	/// Frees all ten slots (effect -1) and resets both request counters; draw_2d_req treats only -1
	/// as free.
	/// </summary>
	private void draw_2d_req_init(GameLib app) {
		for (int a = 0; a < 10; a++) {
			app.draw_2d_req_efe_tbl[a][0] = -1;
			app.draw_2d_req_efe_tbl[a][1] = -1;
			app.draw_2d_req_efe_tbl[a][2] = -1;
			app.draw_2d_req_efe_tbl[a][3] = 0;
		}
		this.req_efe_idx = 0;
		this.req_efe_idx2 = 0;
	}
	/// <summary>
	/// Plays queued effects on camera layer 2.
	/// </summary>
	private void draw_2d_req_draw(GameLib app) {
		this.draw_2d_req_draw_sub(app, 2);
	}
	/// <summary>
	/// Each call spawns every slot whose delay has reached 0 as a "2D" particle and frees it, and
	/// counts the other occupied slots down by one, so a delay of 2 fires on the third call.
	/// cam_layer is set to layer only for these spawns and restored afterwards.
	/// </summary>
	private void draw_2d_req_draw_sub(GameLib app, int layer) {
		int b = this.cam_layer;
		this.cam_layer = layer;
		for (int a = 0; a < 10; a++) {
			if (app.draw_2d_req_efe_tbl[a][0] != -1) {
				if (app.draw_2d_req_efe_tbl[a][3] == 0) {
					this.efe_particle_set(app.draw_2d_req_efe_tbl[a][0], app.draw_2d_req_efe_tbl[a][1], app.draw_2d_req_efe_tbl[a][2], 0f, 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), "2D");
					app.draw_2d_req_efe_tbl[a][0] = -1;
				} else {
					app.draw_2d_req_efe_tbl[a][3]--;
				}
			}
		}
		this.cam_layer = b;
	}
	/// <summary>
	/// Acts only when scr_hensu[20] is 100 or more. For each party member it reads the character in
	/// their area from scr_hensu[1050 + area] and rewrites that character's command in
	/// scr_hensu[984 + id], using the codes semi_auto_msg_get labels: in areas 0 to 2 Item (1) and
	/// Support (7) become Attack (3); in areas 3 and up Guard (0), Attack and Flee (4) become
	/// Support. Other codes are kept.
	/// </summary>
	private void semi_auto_com_chk(GameLib app) {
		if (app.scr_hensu[20] >= 100) {
			for (int a = 0; a < app.btl_ply_max; a++) {
				int b = app.scr_hensu[1050 + app.btl_chr_area[a]];
				if (app.btl_chr_area[a] < 3) {
					if (app.scr_hensu[984 + b] == 1) {
						app.scr_hensu[984 + b] = 3;
					} else if (app.scr_hensu[984 + b] == 7) {
						app.scr_hensu[984 + b] = 3;
					}
				} else if (app.scr_hensu[984 + b] == 0 || app.scr_hensu[984 + b] == 3) {
					app.scr_hensu[984 + b] = 7;
				} else if (app.scr_hensu[984 + b] == 4) {
					app.scr_hensu[984 + b] = 7;
				}
			}
		}
	}
	/// <summary>
	/// Builds app.semi_auto_msg for the party member at slot idx from their command (scr_hensu[984
	/// + id]) and planned number (scr_hensu[992 + id]). It first fills app.have_item_list for the
	/// plan's range: below 72 one attribute from use_zoku_set at a time, stopping at the first list
	/// that holds the plan; 72 to 113 with mode 5; 114 and up with the first attribute and mode 14.
	/// A command code not handled below leaves the message empty.
	/// </summary>
	private void semi_auto_msg_get(GameLib app, int idx) {
		int a;
		int b;
		int c;
		int d = app.scr_hensu[1050 + app.btl_chr_area[idx]];
		if (app.scr_hensu[992 + d] < 72) {
			this.use_zoku_set(app, d, 0);
			a = 0;
			while (a < app.use_zoku_max) {
				this.use_skill_list_set(app, 1 << app.use_zoku_tbl[a], d, 1);
				if (have_item_list_idx_get(app, app.scr_hensu[992 + d]) != -1) {
					break;
				}
				a++;
			}
		} else if (app.scr_hensu[992 + d] < 114) {
			this.use_skill_list_set(app, -1, d, 5);
		} else {
			this.use_skill_list_set(app, 1 << app.use_zoku_tbl[0], d, 14);
		}
		app.semi_auto_msg = string.Empty;
		if (app.scr_hensu[984 + d] == 3) {
			if (gameSystem.japan) {
				app.semi_auto_msg += "通常攻撃";
			} else {
				app.semi_auto_msg += "Attack";
			}
		} else if (app.scr_hensu[984 + d] == 0) {
			if (gameSystem.japan) {
				app.semi_auto_msg += "防御";
			} else {
				app.semi_auto_msg += "Guard";
			}
		} else if (app.scr_hensu[984 + d] == 4) {
			if (gameSystem.japan) {
				app.semi_auto_msg += "逃走";
			} else {
				app.semi_auto_msg += "Flee";
			}
		} else if (app.scr_hensu[984 + d] == 7) {
			if (gameSystem.japan) {
				app.semi_auto_msg += "援護";
			} else {
				app.semi_auto_msg += "Support";
			}
		} else {
			bool e;
			if (app.scr_hensu[984 + d] == 1) {
				// Item command: the list is rebuilt from the 100 item flags, keeping items held
				// (scr_flg[660 + n] > 0) whose item_dat_tbl[n][0] has bit 128; the item name shows
				// only if the planned item is in that list.
				app.have_item_list_max = 0;
				for (a = 0; a < 100; a++) {
					if (app.scr_flg[660 + a] > 0 && (this.item_dat_tbl[a][0] & 128) != 0) {
						short[] i = app.have_item_list;
						short f;
						app.have_item_list_max = (short)((f = app.have_item_list_max) + 1);
						i[(int)f] = (short)a;
					}
				}
				a = have_item_list_idx_get(app, app.scr_hensu[992 + d]);
				if (a != -1) {
					if (gameSystem.japan) {
						app.semi_auto_msg += gameSystem.item_nam_tbl[(int)app.scr_hensu[992 + d]];
					} else {
						app.semi_auto_msg += gameSystem.e_item_nam_tbl[(int)app.scr_hensu[992 + d]];
					}
				} else if (gameSystem.japan) {
					app.semi_auto_msg += "アイテム";
				} else {
					app.semi_auto_msg += "Item";
				}
			} else if (app.scr_hensu[984 + d] == 99 || app.scr_hensu[984 + d] == 2) {
				e = false;
				c = -1;
				if (app.scr_hensu[992 + d] < 114) {
					if (app.scr_hensu[992 + d] < 72) {
						this.use_zoku_set(app, d, 0);
						a = 0;
						while (a < app.use_zoku_max) {
							c |= 1 << app.use_zoku_tbl[a];
							a++;
						}
						this.use_skill_list_set(app, c, d, 1);
					} else {
						this.use_skill_list_set(app, c, d, 5);
					}
					a = have_item_list_idx_get(app, app.scr_hensu[992 + d]);
					if (a != -1) {
						// Effect type 22 (skill_data_tbl[n][8]) is refused when living plus
						// excluded members equal btl_ply_max, and type 117 unless btl_esc_flg is
						// set.
						if (((int)this.skill_data_tbl[(int)app.have_item_list[a]][8] != 22 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max) && ((int)this.skill_data_tbl[(int)app.have_item_list[a]][8] != 117 || app.btl_esc_flg)) {
							int g = app.btl_chr_sp_write[idx];
							app.btl_com_dat = this.btl_com_dat_get(app, (int)app.have_item_list[a]);
							// Numbers 72 to 113 are checked against the member's BP instead of SP.
							if (app.have_item_list[a] >= 72 && app.have_item_list[a] < 114) {
								g = app.btl_chr_bp_write[idx];
							}
							if (this.skill_use_chk(app, d, (int)app.have_item_list[a], g, 1) == 0) {
								if (app.koudou_nyuuryoku_idx != 0) {
									// With a partner action being input (koudou_nyuuryoku_idx
									// nonzero), the name shown is gattai_magic_chk's result for
									// this plan and the partner's plan main_koudou_data[0, 3]; a
									// changed result shows question marks while scr_hensu[4119 +
									// result - 48] is 0.
									b = this.gattai_magic_chk(app, app.scr_hensu[992 + d], (int)app.main_koudou_data[0, 3]);
									if (b != app.scr_hensu[992 + d]) {
										if (app.scr_hensu[4119 + (b - 48)] == 0) {
											if (gameSystem.japan) {
												app.semi_auto_msg += "？？？？？？？？？";
											} else {
												app.semi_auto_msg += "???";
											}
										} else if (gameSystem.japan) {
											app.semi_auto_msg += gameSystem.skill_name_tbl[b];
										} else {
											app.semi_auto_msg += gameSystem.e_skill_name_tbl[b];
										}
									} else if (gameSystem.japan) {
										app.semi_auto_msg += gameSystem.skill_name_tbl[b];
									} else {
										app.semi_auto_msg += gameSystem.e_skill_name_tbl[b];
									}
								} else if (gameSystem.japan) {
									app.semi_auto_msg += gameSystem.skill_name_tbl[(int)app.scr_hensu[992 + d]];
								} else {
									app.semi_auto_msg += gameSystem.e_skill_name_tbl[(int)app.scr_hensu[992 + d]];
								}
							} else {
								e = true;
							}
						} else {
							e = true;
						}
					} else {
						e = true;
					}
					if (e) {
						if (gameSystem.japan) {
							if (app.scr_hensu[992 + d] < 72) {
								app.semi_auto_msg += "魔法スキル";
							} else {
								app.semi_auto_msg += "ビートスキル";
							}
						} else if (app.scr_hensu[992 + d] < 72) {
							app.semi_auto_msg += "Magic";
						} else {
							app.semi_auto_msg += "Skill";
						}
					}
				} else if (app.scr_hensu[992 + d] < 147) {
					if (app.scr_hensu[393] == 100) {
						if (gameSystem.japan) {
							app.semi_auto_msg += gameSystem.skill_name_tbl[(int)app.scr_hensu[992 + d]];
						} else {
							app.semi_auto_msg += gameSystem.e_skill_name_tbl[(int)app.scr_hensu[992 + d]];
						}
					} else if (app.scr_hensu[992 + d] < 142) {
						if (gameSystem.japan) {
							app.semi_auto_msg += "ぷちトラ";
						} else {
							app.semi_auto_msg += "Microburst";
						}
					} else if (gameSystem.japan) {
						app.semi_auto_msg += "トラストチャージ";
					} else {
						app.semi_auto_msg += "Trust Charge";
					}
				} else if ((int)this.skill_data_tbl[(int)app.scr_hensu[992 + d]][8] != 22 || living_chr_get(app, 0) + jyogai_chk(app, 0) != app.btl_ply_max) {
					if ((int)this.skill_data_tbl[(int)app.scr_hensu[992 + d]][8] != 117 || app.btl_esc_flg) {
						int h = app.btl_chr_sp_write[idx];
						app.btl_com_dat = this.btl_com_dat_get(app, app.scr_hensu[992 + d]);
						if (this.skill_use_chk(app, d, app.scr_hensu[992 + d], h, 1) == 0 && have_item_list_idx_get(app, app.scr_hensu[992 + d]) != -1) {
							if (gameSystem.japan) {
								app.semi_auto_msg += gameSystem.skill_name_tbl[(int)app.scr_hensu[992 + d]];
							} else {
								app.semi_auto_msg += gameSystem.e_skill_name_tbl[(int)app.scr_hensu[992 + d]];
							}
						} else {
							e = true;
						}
						if (e) {
							if (gameSystem.japan) {
								if (app.btl_com_dat == 2) {
									app.semi_auto_msg += "敵魔法スキル";
								} else {
									app.semi_auto_msg += "敵物理スキル";
								}
							} else if (app.btl_com_dat == 2) {
								app.semi_auto_msg += "Enemy Magic";
							} else {
								app.semi_auto_msg += "Enemy Skill";
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Draws the battle command panel for the current phase and registers touch keys, and draws
	/// nothing while app.cptDrw has bit 2048. Rows of l hold (pattern, x, y) triples in the same
	/// row order as b_key_tbl, so button a of row i uses b_key_tbl[i][a]; right-column x grows with
	/// screen_ofx, left-column x shrinks with it. Besides the command menu (phase 2) it draws the
	/// flee dialog (49), ally targets (6) and enemy targets (7), plus the auto button and a
	/// full-screen key outside those checks.
	/// </summary>
	private void btl_cock_draw(GameLib app) {
		int a;
		int b;
		int c;
		int d;
		int e;
		int f;
		int g;
		int h;
		int i;
		int j;
		int[][] l = new int[][] {
			new int[] {
				66,
				870+this.screen_ofx,
				142+this.screen_ofy-29,
				61,
				870+this.screen_ofx,
				254+this.screen_ofy-29,
				65,
				870+this.screen_ofx,
				366+this.screen_ofy-29,
				63,
				870+this.screen_ofx,
				478+this.screen_ofy-29
			},
			new int[] {
				67,
				10-this.screen_ofx,
				181-this.screen_ofy,
				74,
				10-this.screen_ofx,
				387+this.screen_ofy,
				73,
				10-this.screen_ofx,
				477+this.screen_ofy
			},
			new int[] {
				66,
				870+this.screen_ofx,
				254+this.screen_ofy-29,
				65,
				870+this.screen_ofx,
				366+this.screen_ofy-29,
				63,
				870+this.screen_ofx,
				478+this.screen_ofy-29
			},
			new int[] {
				61,
				870+this.screen_ofx,
				254+this.screen_ofy-29,
				65,
				870+this.screen_ofx,
				366+this.screen_ofy-29,
				88,
				870+this.screen_ofx,
				478+this.screen_ofy-29
			}
		};
		if ((app.cptDrw & 2048) != 0) {
			return;
		}
		if (!app.btl_auto_flg) {
			// The menu shows only in phase 2 with no combo playing and the start movement over,
			// and only for the actor at the head of btl_act_que_tbl who passes berserker_chk, is a
			// party member and has flag bit 4 clear.
			if (app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov) {
				if (this.berserker_chk(app, (int)app.btl_act_que_tbl[0]) == 0) {
					if ((int)app.btl_act_que_tbl[0] < app.btl_ply_max && ((int)app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0) {
						// btl_menu_move_time (0 to 6) slides the panel off screen by 81 px per
						// step, up to 486 px.
						d = app.btl_menu_move_time * 81;
						if (app.btl_msg_log_time == 0 && app.btl_msg_log_time2 == 0) {
							this.set_font_type2(24);
						}
						// The message box width percent is (text width + 100) * 100 / 184, so a
						// 200 px message gives 300 * 100 / 184 = 163.
						this.draw_ptn_sub(app, 11, 10-this.screen_ofx+68-d, 477+this.screen_ofy+40, (this.str_getWidth(app.semi_auto_msg)+100)*100/184, 100, 0);
						this.setFont(0, 24);
						__setColor(app, 16777215);
						this._drawString(app.semi_auto_msg, 10-this.screen_ofx+68+4-d, 479+this.screen_ofy+40);
						// Below 100 in scr_hensu[20] four buttons come from row 0; otherwise the
						// portrait panel shows three buttons from row 2, or row 3 while a partner
						// action is being input.
						if (app.scr_hensu[20] < 100) {
							this.draw_ptn_sub(app, 290, 865+this.screen_ofx+d, 141+this.screen_ofy-29, 100, 800, 0);
							h = 4;
							i = 0;
						} else {
							this.draw_ptn_sub(app, 290, 865+this.screen_ofx+d, 141+this.screen_ofy+112-29, 100, 581, 0);
							this.draw_ptn_center2(app, this.btl_cmd_bup_tbl[(int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]], 858+this.screen_ofx+d+5+35+8, 174+this.screen_ofy+6-24);
							this.draw_ptn(app, 172, 858+this.screen_ofx+d, 174+this.screen_ofy-24);
							this.draw_ptn_center2(app, 173+app.koudou_nyuuryoku_idx, 858+this.screen_ofx+d+46, 174+this.screen_ofy+48-24);
							if (app.koudou_nyuuryoku_idx != 0) {
								// The partner message box scales the same way with 184 added
								// instead and is capped at 180 percent; x moves left by 184 * m /
								// 100 so the right edge stays fixed.
								int m = (this.str_getWidth(app.kp_semi_auto_msg)+184)*100/184;
								if (m >= 180) {
									m = 180;
								}
								this.draw_ptn_sub(app, 10, 960+this.screen_ofx+d-184*m/100, 97+this.screen_ofy, m, 165, 0);
								this.draw_ptn(app, this.btl_cmd_bup_tbl[(int)app.scr_hensu[1050 + app.btl_chr_area[(int)app.main_koudou_data[0, 0]]]], 874+this.screen_ofx+d, 97+this.screen_ofy);
								this.setFont(0, 20);
								this._drawString(app.kp_semi_auto_msg, 870+this.screen_ofx+d-this.str_getWidth(app.kp_semi_auto_msg), 97+this.screen_ofy+12);
								this.setFont(0, 24);
								this.draw_ptn(app, 398, 874+this.screen_ofx+d+86-70, 97+this.screen_ofy+46-17);
								this.draw_ptn_center2(app, 173, 874+this.screen_ofx+d+86-35, 97+this.screen_ofy+46-17+5);
							}
							h = 3;
							i = 2+app.koudou_nyuuryoku_idx;
						}
						a = 0;
						while (a < h) {
							c = 100;
							d = app.btl_menu_move_time * 81;
							// Patterns 74 and 73 slide left by 71 px per step instead of right by
							// 81.
							if (l[i][a * 3] == 74 || l[i][a * 3] == 73) {
								d = app.btl_menu_move_time * 71 * -1;
							}
							// When scr_hensu[317] is 150, every button but 65 is dimmed and 65
							// gets a pointer moving with curTim2; otherwise bit 1073741824 from
							// btl_flg_chk dims all but 63, 74, 73 and 88, and btl_stat_chk bit
							// 2048 dims 65.
							if (app.scr_hensu[317] == 150) {
								if (l[i][a * 3] != 65) {
									c = 50;
								} else {
									this.draw_ptn_sub2(app, 144, 870+this.screen_ofx-50-10-app.curTim2*2, 366+this.screen_ofy, 100, 100, 0, 100, this.icade_col_par_get(), 0, 0, 0, 0, 0, 0);
								}
							} else if (l[i][a * 3] != 63 && l[i][a * 3] != 74 && l[i][a * 3] != 73 && l[i][a * 3] != 88 && this.btl_flg_chk(app, (int)app.btl_act_que_tbl[0], 1073741824, 2) != 0) {
								c = 50;
							} else if (l[i][a * 3] == 65 && this.btl_stat_chk(app, (int)app.btl_act_que_tbl[0], 2048) != 0) {
								c = 50;
							}
							b = l[i][a * 3];
							// Pattern 88 follows the partner plan: 350 when main_koudou_data[0, 1]
							// is 0, 348 or 349 for main_koudou_data[0, 3] below or from 72 unless
							// [0, 1] is 3, which keeps 88.
							if (b == 88) {
								if (app.main_koudou_data[0, 1] == 0) {
									b = 350;
								} else if (app.main_koudou_data[0, 1] != 3) {
									if (app.main_koudou_data[0, 3] < 72) {
										b = 348;
									} else {
										b = 349;
									}
								}
							}
							// The selected right-column button (btl_com_pha 0) uses the pulsing
							// alpha of b_icade_col_par_get, halved when dimmed.
							if (app.selBtlBk == a && app.btl_com_pha == 0) {
								this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], l[i][a * 3 + 1] + d, l[i][a * 3 + 2], app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, this.b_icade_col_par_get()*c/100);
							} else {
								this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], l[i][a * 3 + 1] + d, l[i][a * 3 + 2], app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, c);
							}
							// Dimmed buttons get no touch key, so they cannot be pressed.
							if (c != 50) {
								this.sys_key_req(this.b_key_tbl[i][a], l[i][a * 3 + 1] + d, l[i][a * 3 + 2], this.get_ptn_width(app, b), this.get_ptn_height(app, b), 1, 2);
							}
							a++;
						}
						d = app.btl_menu_move_time * 81;
						a = 0;
						// Left column, row 1: the flee button (slot 0) appears only when
						// btl_esc_flg is set; these slide left, and btl_com_pha 1 marks their
						// selection.
						while (a < 3) {
							if (app.btl_esc_flg || a != 0) {
								c = 100;
								if (app.scr_hensu[317] == 150) {
									c = 50;
								}
								if (app.selBtlBk == a && app.btl_com_pha == 1) {
									b = l[1][a * 3];
									this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], l[1][a * 3 + 1] - d, l[1][a * 3 + 2], app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, this.b_icade_col_par_get()*c/100);
								} else {
									b = l[1][a * 3];
									this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], l[1][a * 3 + 1] - d, l[1][a * 3 + 2], app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, c);
								}
								if (c == 100) {
									this.sys_key_req(this.b_key_tbl[1][a], l[1][a * 3 + 1] - d, l[1][a * 3 + 2], this.get_ptn_width(app, b), this.get_ptn_height(app, b), 1, 2);
								}
							}
							a++;
						}
					}
					// One step per frame: toward 6 while btl_menu_move_set_flg is set, toward 0
					// otherwise.
					if (!app.btl_menu_move_set_flg) {
						if (app.btl_menu_move_time != 0) {
							app.btl_menu_move_time--;
						}
					} else if (app.btl_menu_move_time < 6) {
						app.btl_menu_move_time++;
					}
				} else {
					// An actor failing berserker_chk resets the slide to 0.
					app.btl_menu_move_time = 0;
				}
			} else if (app.btl_pha == 49) {
				string[] n = new string[2];
				if (gameSystem.japan) {
					n[0] = "戦闘から離脱しますか？";
					n[1] = string.Empty;
				} else {
					n[0] = "Flee from battle?";
					n[1] = string.Empty;
				}
				this.set_font_type2(24);
				if (gameSystem.japan) {
					this.sel_window_draw(app, 0, 205, n, gameSystem.esc_ask_str, 2, app.genFlg & 1, 18, 0);
				} else {
					this.sel_window_draw(app, 0, 205, n, gameSystem.e_esc_ask_str, 2, app.genFlg & 1, 18, 0);
				}
			} else if (app.btl_pha == 6 && app.selBtl != 7) {
				// Ally target list: the panel grows by 177 px and rises by 90 px for each leader
				// past one from leader_num_get; each of the three front slots holding a character
				// (scr_hensu[1050 + slot] != -1) gets a portrait.
				int o = leader_num_get(app);
				this.draw_ptn_sub(app, 290, 834+this.screen_ofx, 464-(o-1)*90+this.screen_ofy, 140, 177+(o-1)*177, 0);
				f = app.skillIdxSta;
				a = 0;
				while (a < 3) {
					e = 100;
					c = a;
					if (app.scr_hensu[1050 + c] != -1) {
						b = menu_bup_start_tbl[(int)app.scr_hensu[1050 + c]];
						if (app.scr_hensu[20] >= 100) {
							b = this.btl_cmd_bup_tbl[(int)app.scr_hensu[1050 + c]] + 1;
						}
						// e = 50 dims an invalid target: item effect 39 allows only targets
						// without flag bit 524288; item effects 27 and 28 and skill effect 22
						// allow only downed targets without that bit; otherwise downed targets
						// need skill effect 92, and skill field 11 of -6 excludes targets
						// act_chr_chk reports.
						if (app.btl_com_dat != 3 || (int)this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] != 39) {
							if ((app.btl_com_dat == 3 && ((int)this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 27 || (int)this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 28)) || (app.btl_com_dat != 3 && (int)this.skill_data_tbl[f][8] == 22)) {
								if (app.btl_chr_hp[c] > 0 || ((int)app.btl_chr_flg[c] & 524288) != 0) {
									e = 50;
								}
							} else if (app.btl_chr_hp[c] <= 0 && (int)this.skill_data_tbl[f][8] != 92) {
								e = 50;
							} else if ((int)this.skill_data_tbl[f][11] == -6 && this.act_chr_chk(app, c) != 0) {
								e = 50;
							}
						} else if (((int)app.btl_chr_flg[c] & 524288) != 0) {
							e = 50;
						}
						// Below 100 in scr_hensu[20] portraits are drawn at 68 percent; otherwise
						// at full size, with the back-row partner at slot + 3 drawn beside them.
						if (app.scr_hensu[20] < 100) {
							if (e == 100 && this.target_set_chk(app, c) != 0) {
								this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], 857+this.screen_ofx, 464-(o-1)*90+this.screen_ofy+14+a*90, app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 68, 68, 0, -1, 0, 100, this.b_icade_col_par_get());
								this.draw_ptn_sub(app, 146, 857+this.screen_ofx+6, 464-(o-1)*90+this.screen_ofy+14+a*90-26+app.curTim2, 100, 100, 0);
							} else {
								this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], 857+this.screen_ofx, 464-(o-1)*90+this.screen_ofy+14+a*90, app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 68, 68, 0, -1, 0, 100, e);
							}
						} else if (e == 100 && this.target_set_chk(app, c) != 0) {
							this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], 857+this.screen_ofx-23, 464-(o-1)*90+this.screen_ofy+14+a*90-12, app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, this.b_icade_col_par_get());
							if (c < 3 && app.scr_hensu[1050 + c + 3] != -1) {
								j = 0;
								b = this.btl_cmd_bup_tbl[(int)app.scr_hensu[1050 + c + 3]] + 1;
								if (app.scr_hensu[1050 + c + 3] == 6) {
									// Character 6's portrait is centred in a 70 px space: a 50 px
									// wide pattern gives j = 10.
									j = (70-(int)app.all_ptn[b*4+2])/2;
								}
								this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], 857+this.screen_ofx-23+40+j, 464-(o-1)*90+this.screen_ofy+14+a*90-12+44, app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, this.b_icade_col_par_get());
							}
							this.draw_ptn_sub(app, 146, 857+this.screen_ofx+6, 464-(o-1)*90+this.screen_ofy+14+a*90-26+app.curTim2, 100, 100, 0);
						} else {
							this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], 857+this.screen_ofx-23, 464-(o-1)*90+this.screen_ofy+14+a*90-12, app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, e);
							if (c < 3 && app.scr_hensu[1050 + c + 3] != -1) {
								j = 0;
								b = this.btl_cmd_bup_tbl[(int)app.scr_hensu[1050 + c + 3]] + 1;
								if (app.scr_hensu[1050 + c + 3] == 6) {
									j = (70-(int)app.all_ptn[b*4+2])/2;
								}
								this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], 857+this.screen_ofx-23+40+j, 464-(o-1)*90+this.screen_ofy+14+a*90-12+44, app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, e);
							}
						}
						if (e == 100) {
							// Valid targets get keys 14 to 16, one 112 x 90 area per slot.
							this.sys_key_req(14+c, 834+this.screen_ofx, 464-(o-1)*90+this.screen_ofy+a*90, 112, 90, 1, 2);
						}
					}
					a++;
				}
			} else if (app.btl_pha == 7 && app.selBtl != 7) {
				f = app.skillIdxSta;
				this.draw_ptn_sub(app, 290, 742+this.screen_ofx, 304+this.screen_ofy, 260, 400, 0);
				a = 0;
				// Enemy targets form a 2 x 2 grid: a / 2 picks the column (x offset 224 or 112)
				// and a % 2 the row, 112 px apart. Dead or empty areas show pattern 46 on 102 px
				// spacing and get no key.
				while (a < 4) {
					c = this.area_emy_idx_get(app, this.b_chk_area[a]);
					if (c != -1 && app.btl_chr_hp[c] > 0) {
						e = 100;
						g = 100;
						// e and g stay 100 here, so every living enemy is drawn at full size and
						// opacity.
						b = 295+a;
						if (e == 100 && this.target_set_chk(app, c) != 0) {
							this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], 630+this.screen_ofx+21+(224-a/2*112), 324+this.screen_ofy+a%2*112, app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, g, g, 0, -1, 0, 100, this.b_icade_col_par_get());
							this.draw_ptn_sub(app, 146, 650+this.screen_ofx+13+(224-a/2*112), 290+this.screen_ofy+a%2*112+app.curTim2, 100, 100, 0);
						} else {
							this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[b]], 630+this.screen_ofx+21+(224-a/2*112), 324+this.screen_ofy+a%2*112, app.all_ptn[b * 4], app.all_ptn[b * 4 + 1], app.all_ptn[b * 4 + 2], app.all_ptn[b * 4 + 3], 0, 0, g, g, 0, -1, 0, 100, e);
						}
						if (e == 100) {
							this.sys_key_req(19+(this.b_chk_area[a]-6), 630+this.screen_ofx+(224-a/2*112)-10, 304+this.screen_ofy+a%2*112-10, 112, 112, 1, 2);
						}
					} else {
						this.draw_ptn(app, 46, 630+this.screen_ofx+13+(224-a/2*102), 321+this.screen_ofy+a%2*102);
					}
					a++;
				}
			}
		}
		// While auto battle is on and kept, pattern 64 (its all_ptn entries 256 to 259 start at 64
		// * 4) marks the auto button with key 18.
		if (app.btl_auto_flg && app.btl_auto_flg_keep) {
			this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[64]], 10-this.screen_ofx, 387+this.screen_ofy, app.all_ptn[256], app.all_ptn[257], app.all_ptn[258], app.all_ptn[259], 0, 0, 100, 100, 0, -1, 0, 100, this.b_icade_col_par_get());
			this.sys_key_req(18, 10-this.screen_ofx, 387+this.screen_ofy, 68, 68, 1, 2);
		}
		// btl_moji_flg bit 131072 turns the whole screen into key 19.
		if ((app.btl_moji_flg & 131072) != 0) {
			this.sys_key_req(19, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
		}
	}
}
