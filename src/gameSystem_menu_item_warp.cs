/*
 * Runs the menu step for a warp item or warp skill. The player picks a destination from a list,
 * then answers a two-choice prompt, and then a screen effect plays. When the effect finishes, the
 * item or SP cost is spent, and the warp target and any vehicle positions are set from four
 * per-destination tables. State moves through genCnt, genFlg, selAsk and efe_draw_flg on the
 * shared GameLib, and menu_item_warp_ret steps back through the same states.
 */
using UnityEngine;
using System;

public partial class gameSystem {

	// 町 (mini_map_str の番号) ごとのワープ先 { x, y } (60 ドット単位): 人, 船, 飛空艇, 陸上の乗り物
	short[][] map_jump_pos_tbl = jump_pos_tbl_make();
	short[][] ship_jump_pos_tbl = jump_pos_tbl_make();
	short[][] air_ship_jump_pos_tbl = jump_pos_tbl_make();
	short[][] rikka_jump_pos_tbl = jump_pos_tbl_make();

	/// <summary>
	/// Builds one zeroed {x, y} row per mini_map_str entry. Each field calls this separately, so
	/// the four tables never share rows.
	/// </summary>
	static short[][] jump_pos_tbl_make() {
		short[][] tbl = new short[mini_map_str.Length][];
		for (int i = 0; i < tbl.Length; i++) tbl[i] = new short[2];
		return tbl;
	}

	/// <summary>
	/// While genCnt is above zero, each call only counts it down. After that, genFlg 0 means the
	/// list is active and genFlg 1 means the prompt is active.
	/// </summary>
	void menu_item_warp_ctrl(GameLib app) {
		int i;
		int iconTouchFlg = 0;

		if (app.genCnt == 0) {
			if (app.efe_draw_flg == 0) {
				if (app.genFlg == 0) {
					app.selOpt = dram_item_list_ctrl(app, 0, app.joyCnt);
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
						snd_req_sub(app, KEY_DIR_10, 1);
						app.genFlg = 1;
						app.selAsk = 0;
					}
				} else {
					// A touch counts only when no bit of mask 1225 is held. It sets the answer and
					// acts as a confirm.
					if ((app.joyCnt & 1225L) == 0) {
						if ((app.joyTrg & 49152L) != 0) {
							app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
							iconTouchFlg = 1;
						}
					}
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || iconTouchFlg != 0) {
						snd_req_sub(app, KEY_DIR_10, 1);
						// Answer 0 goes back through menu_item_warp_ret, which returns from the
						// prompt to the list. Any other answer starts the effect.
						if (app.selAsk == 0) {
							menu_item_warp_ret(app);
						} else {
							efe_set(app, 14, 10, 0, 0, 0);
							app.sftKeyChg = 0;
						}
					} else if ((app.joyCnt & 192L) != 0) {
						// Toggles the answer between 0 and 1. For example, (1 + 1) & 1 gives 0.
						app.selAsk = (app.selAsk + 1) & 1;
						snd_req_sub(app, KEY_DIR_9, 1);
					}
				}
			} else {
				disp_efe_ctrl(app);
				// Bit 0x80 marks the effect as finished. Clearing the flag makes this block run
				// only once.
				if ((app.efe_draw_flg & 0x80) != 0) {
					app.efe_draw_flg = 0;
					if (app.item_use_mode == 1) {
						item_chk(app, app.use_item_num, 0);
					} else {
						// In skill mode, the SP cost is taken from scr_hensu[410 + character]
						// instead of using up an item.
						i = ace_shouhi_sp_get(app, btl_tairetu_idx_get(app, app.use_item_chr), skill_data_tbl[app.use_item_num][0], app.use_item_num);
						Update_Counter(app, 1101 /* F_ACE_GET_WARP_DEPARTURE_SP */, 1);
						app.scr_hensu[410 + app.use_item_chr] -= (short)i;
						bskill_exp_add(app, btl_tairetu_idx_get(app, app.use_item_chr), app.use_item_num);
					}
					i = app.shop_item_list[app.selOpt];
					kill_menu_ret_all(app);
					app.gamPha = 11;
					// Table units are 60 dots, so an entry of {12, 5} becomes 720, 300.
					app.worpPosX = (int)map_jump_pos_tbl[i][0] * 60;
					app.worpPosY = (int)map_jump_pos_tbl[i][1] * 60;
					app.worpMuki = 3;
					app.scr_hensu[260] = (short)get_now_world(app);
					app.worpMap = get_now_world(app) * 4;
					app.worpFlg = 2;
					app.scr_hensu[6] = 6;

					app.map_warp_fade_in_req = 1;
					app.map_effect_mode = 2;

					// Each vehicle that is in use or flagged in KEY_DIR_23 is moved to its own
					// table entry. The player's position is moved there too. If several blocks
					// apply, the last one decides gchr_x[plyIdx] and gchr_y[plyIdx].
					if (world_flg_ride_map_get(app, 1) != 0 || app.scr_flg[KEY_DIR_23] == 1) {
						app.scr_flg[KEY_DIR_25] = 3;
						app.scr_flg[KEY_SENSOR_INIT] = 1;
						app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] = (short)((int)ship_jump_pos_tbl[i][0] * 60);
						app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] = (short)((int)ship_jump_pos_tbl[i][1] * 60);
						world_flg_ride_map_set(app, 1, 1);
						world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
						world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
						world_ride_pos_set(app, 0, 2, app.scr_flg[KEY_DIR_25]);
					}
					if (world_flg_ride_map_get(app, 2) != 0 || app.scr_flg[KEY_DIR_23] == 2
							|| app.scr_flg[KEY_DIR_23] == 3 || app.scr_flg[KEY_DIR_23] == 4) {
						app.air_ship_addy = 0;
						app.air_ship_ofy = 0;
						app.scr_flg[KEY_DIR_26] = 3;
						app.scr_flg[58] = 1;
						app.scr_hensu[243] = app.gchr_x[2] = app.gchr_x[app.plyIdx] = (short)((int)air_ship_jump_pos_tbl[i][0] * 60);
						app.scr_hensu[244] = app.gchr_y[2] = app.gchr_y[app.plyIdx] = (short)((int)air_ship_jump_pos_tbl[i][1] * 60);
						world_flg_ride_map_set(app, 2, 1);
						world_ride_pos_set(app, 1, 0, app.scr_hensu[243]);
						world_ride_pos_set(app, 1, 1, app.scr_hensu[244]);
						world_ride_pos_set(app, 1, 2, app.scr_flg[KEY_DIR_26]);
					}
					if (world_flg_ride_map_get(app, 3) != 0 || app.scr_flg[KEY_DIR_23] == 5) {
						app.air_ship_addy = 0;
						app.air_ship_ofy = 0;
						app.scr_flg[KEY_DIR_17] = 3;
						app.scr_flg[65] = 1;
						app.scr_hensu[245] = app.gchr_x[3] = app.gchr_x[app.plyIdx] = (short)((int)rikka_jump_pos_tbl[i][0] * 60);
						app.scr_hensu[246] = app.gchr_y[3] = app.gchr_y[app.plyIdx] = (short)((int)rikka_jump_pos_tbl[i][1] * 60);
						world_flg_ride_map_set(app, 3, 1);
						world_ride_pos_set(app, 2, 0, app.scr_hensu[245]);
						world_ride_pos_set(app, 2, 1, app.scr_hensu[246]);
						world_ride_pos_set(app, 2, 2, app.scr_flg[KEY_DIR_17]);
					}
					// Cleared only after all three vehicle checks have read it.
					app.scr_flg[KEY_DIR_23] = 0;
					shared_data.key_spr_not_draw = 0;
				}
			}
		} else {
			app.genCnt--;
		}

	}

	/// <summary>
	/// While the effect plays, only the cancel flag is set. From the prompt, this returns to the
	/// list. From the list, it clears the item, mode and character selection and closes the menu.
	/// </summary>
	void menu_item_warp_ret(GameLib app) {
		if (app.efe_draw_flg == 0) {
			if (app.genFlg == 0) {
				image_delete(app, 1);
				// 操作を受け付けない状態で終了させちゃうのを解除
				app.mnuFlg &= ~0x00100000;
				app.use_item_num = -1;
				app.item_use_mode = -1;
				app.use_item_chr = -1;
				kill_menu();
			} else {
				app.genFlg = 0;
			}
		} else {
			menu_ret_snd_cancel_flg = 1;
		}
	}

	void menu_custom_init(GameLib app) {
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		app.show_chr = 0;
		app.selEqu = 0;
		app.selGrp = 0;
		app.selOptSta = 1;
		// show_chr is set first, so the selector starts on character 0 out of player_max.
		sel_ctrl_init(app, 1, app.show_chr, app.player_max);
		menu_flick_init(app);
		page_window_touch_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		add_menu(new Delegate(menu_custom_ctrl), new Delegate(menu_custom_draw), new Delegate(menu_custom_ret));
	}
}
