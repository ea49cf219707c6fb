using UnityEngine;
using System;

public partial class gameSystem {
	private int player_move_flg;
	public const int KEY_DIR_14 = 28;
	public const int KEY_DIR_18 = 32;
	public const int KEY_DIR_20 = 34;
	public const int KEY_DIR_26 = 40;
	public const int KEY_DIR_ASTER = 47;
	public const int KEY_SENSOR_INIT = 54;
	public const int KEY_DIR_ALL = 55;
	public const int SYS_KEY_BUTTON_OFF = (1 << 9);
	public Vector3 _cam;
	public Quaternion _rot;
	public float field_of_view;
	private int screen_width;
	private int screen_height;
	private int fonty;
	private Color req_col2;
	private long game_q_save_flg;
	public byte[] cam_flush_num = new byte[10];	// cam_flush_flg と同じ数
	public byte[] cam_flush_tim = new byte[10];
	public Color[] cam_flush_col = new Color[10];
	private short[,] btl_bgm_bos_tbl = new short[0, 2];	// [戦闘番号, 曲]
	private static string[] ask_str2 = { "はい", "いいえ" };
	private static string[] e_ask_str2 = { "Yes", "No" };
	private void pha_btl_ini3(GameLib app) {
		app.gamPha = KEY_DIR_20;
		int i;
		// Entry walk-in: each party model starts 5 units left of its position and is sent back to
		// it.
		if (app.btl_short_cut_num < KEY_DIR_2) {
			app.btl_start_mov_wait = KEY_DIR_2;
			for (i = 0;i < app.btl_chr_max;i++) {
				if (i < app.btl_ply_max) {
					if (GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[i]]] != null) {
						Vector3 pos = GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[i]]].transform.position;
						GSYS.cobj_data_obj[app.scr_hensu[1050 + app.btl_chr_area[i]]].transform.position = new Vector3(pos.x - 5, pos.y, pos.z);
						btl_chr_trans_req_set(app,i,pos,20,app.btl_start_mov_wait,0);
					}
				}
			}
		} else {
			app.btl_start_mov_wait = 0;
		}
		if (app.btl_retry_flg == 0) {
			btl_voi_data_set(app, app.scr_hensu[317]);
		}
		app.btl_in_voi_req_flg = false;
		if (app.fuiuchi_flg) {
			app.btl_in_voi_req_flg = true;
		}
		app.btl_gcam_type = -1;
		app._up = new Vector3(0, 1, 0);
		set_3d_camera(app, 0, 0, 0, 0);
		app.btl_start_mov = true;
		app.gcam_angle = 6.0f;
		app.gcam_angle_add = -0.01f;
		app.chr_move_flg = false;
		app.kp_ye_cam = new Vector3(0, 0, 0);
		player_move_flg = 0;
		GSYS.btl_release_tex_flg2 = false;
		btl_chr_icade_reset(app);
		semi_auto_com_chk(app);
		// The second collect reclaims objects whose finalizers ran during the first pass;
		// WaitForPendingFinalizers between them is what makes that possible.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		draw_now_loading(app, app.sysTim, b_icade_col_par_get());
		GSYS.res_unload_req_flg = 1;
		app.bk_bgm2 = shared_data.bgm_no;
		// If no boss row matches scr_hensu[317], the loop leaves i at len2 and track 3 plays.
		// Table values must fit in sbyte for keep_bgm_no.
		int len2 = btl_bgm_bos_tbl.GetLength(0);
		for (i = 0;i < len2;i++) {
			if (btl_bgm_bos_tbl[i, 0] == app.scr_hensu[317]) {
				break;
			}
		}
		if (i < len2) {
			bgm_req(app, btl_bgm_bos_tbl[i, 1]);
			app.keep_bgm_no = (sbyte)btl_bgm_bos_tbl[i,1];
		} else {
			bgm_req(app, 3);
			app.keep_bgm_no = 3;
		}
		// Formation slots 3 to 5 that hold a character leave the turn queue and count as deaths.
		if (app.btl_short_cut_num < KEY_DIR_2) {
			for(i = 3;i < 6;i++) {
				if (app.scr_hensu[1050 + i] != -1) {
					btl_que_chr_del(app, btl_area_chr_get(app, i));
					app.btl_ply_death++;
					app.btl_chr_death++;
				}
			}
		}
		app.now_loading_type = 0;
		// Stretches the 2D layer over the top and bottom margins, e.g. screen_ofy 40 gives a y
		// scale of 1 + 80/640 = 1.125. pha_btl_end resets it to 1.
		gobj2d_tbl[1].transform.localScale = new Vector3(1.0f, 1.0f + screen_ofy * 2.0f / 640,1.0f);
	}
	private void pha_btl(GameLib app) {
		int i;
		app.cptDrw |= (1 << 1);
		// btl_main is skipped while either bit of KEY_DIR_SC_UP (12) is set in btl_moji_flg, but a
		// retry always runs it.
		if ((app.btl_moji_flg & KEY_DIR_SC_UP) == 0 || app.btl_retry_flg != 0) {
			srnd(app);
			i = 0;
			btl_main(app);
			i++;
		}
		// A load raised inside btl_main ends this frame before any battle drawing.
		if (app.game_load_flg != 0) {
			app.game_load_flg = 0;
			return;
		}
		if (app.gamPha != KEY_DIR_ASTER) {
			int disp_col = 100;
			ran_critical_flash_chk(app);
			// One-frame white flash, shown only when atk_btl_wait is 0. It replaces the map pass,
			// and req_col2 is restored around the fill. The bit is cleared so the flash lasts a
			// single frame.
			if ((app.other_flg & SYS_KEY_BUTTON_OFF) != 0 && app.atk_btl_wait == 0) {
				Color fill_col_old = req_col2;
				req_flush(1);
				g2d_req_init(1.0f);
				setColor(0xffffff);
				fillRect_half(-screen_ofx, -screen_ofy, screen_width, 640 + screen_ofy * 2, 70);
				req_col2 = fill_col_old;
				app.other_flg &= (int)~SYS_KEY_BUTTON_OFF;
				draw3d_start(0, 0, 960, 640);
				draw3d_camera2(_cam, _rot, app._up, field_of_view);
			} else {
				req_flush(1);
				g2d_req_init(1.0f);
				app.chr_move_flg = false;
				if (app.skl_effect_on) {
					// Dimming: kp_p = 1 - (20 - tim) * 0.7 / 20, so tim 20 gives 100 and tim 0
					// gives 30. The timer stops at 0, so the map stays at 30 while the effect
					// lasts.
					float kp_p = 1.0f - (KEY_DIR_6 - app.ambient_light_chg_tim) * (0.7f - 0.0f) / 20;
					disp_col = (int)(kp_p * 100);
					// ambient_light_chg_tim is a byte; checking for zero first keeps it from
					// wrapping to 255.
					if (app.ambient_light_chg_tim != 0) {
						app.ambient_light_chg_tim = (byte)(app.ambient_light_chg_tim - 1);
					}
				} else if (app.ambient_light_chg_tim != 0) {
					// Brightening back: 0.3 + (20 - tim) * 0.7 / 20, so tim 20 gives 30 and tim 1
					// gives 96. Once tim reaches 0, disp_col stays at 100.
					float kp_p = 0.3f + ((KEY_DIR_6 - app.ambient_light_chg_tim) * (0.7f - 0.0f) / 20);
					disp_col = (int)(kp_p * 100);
					app.ambient_light_chg_tim = (byte)(app.ambient_light_chg_tim - 1);
				}
				// The map is drawn in two passes, before and after the characters.
				btl_map_draw(app, 0, disp_col, 0);
				draw3d_start(0, 0, 960, 640);
				draw3d_camera2(_cam, _rot, app._up, field_of_view);
			}
			app.chr_move_flg = false;
			btl_chr_color_req_chk(app);
			btl_chr_alpha_req_chk(app);
			btl_chr_trans_req_chk(app);
			btl_chr_rotate_req_chk(app);
			btl_chr_scale_req_chk(app);
			btl_chr_scale_req_chk2(app);
			obj_ani_end_set_chk(app);
			btl_obj_animation_chk(app);
			btl_char_disp(app);
			btl_map_draw(app, 0, disp_col, 1);
			if (app.skl_combo_draw_num > 1) {
				string str;
				if (japan) {
					str = get_str_large_num(app, app.skl_combo_draw_num, 1) + "ＨＩＴ";
				} else {
					str = get_str_large_num(app, app.skl_combo_draw_num, 1) + " hits!";
				}
				set_font_type2(KEY_DIR_16);
				// Box width from text width, e.g. 268 gives (268 + 100) * 100 / 184 = 200.
				int width2 = ((str_getWidth(str) + 100) * 100 / 184);
				draw_ptn_sub(app, 11, 960 - 383, 640 + screen_ofy - 40, width2, 143, 0);
				__setColor(app, 0xffffff);
				_drawString(str, 960 - 379, 644 + screen_ofy - 40);
			}
			if (app.btl_total_dam2 > 1) {
				string str;
				string sv;
				if (japan) {
					str = "総ダメージ：";
					sv = get_str_large_numL(app, app.btl_total_dam2, 1);
				} else {
					str = "Total damage: ";
					sv = get_str_large_numL(app, app.btl_total_dam2, 1);
				}
				set_font_type2(KEY_DIR_16);
				int width2 = ((((str_getWidth(str) + (str_getWidth(sv) / 2)) + 100) * 100 / 184));
				i = 0;
				// With the combo counter on screen, the total-damage box moves up 40 so the two
				// don't overlap.
				if(app.skl_combo_draw_num>1){
					i = KEY_DIR_26;
				}
				draw_ptn_sub(app, 11, 960 - 383, 640 + screen_ofy - 40 - i, width2, 143, 0);
				__setColor(app, 0xffffff);
				_drawString(str, 960 - 379, 644 + screen_ofy - 40 - i);
				// x moves right 10 per extra digit, e.g. five digits gives 793.
				draw_kazu_str_sub(app, app.btl_total_dam2, 1, 753 + (kazu_keta_getL(app, app.btl_total_dam2) - 1) * KEY_DIR_10, 644 + screen_ofy - 40 -i, 1, 0, KEY_DIR_4);
			}
			draw_2d_req_draw_sub(app, 3);
			// Three flash channels. cam_flush_num is the count of fills still to draw, so it must
			// be at least 1 when the flag is set. A fill happens every fourth tick, e.g. num 3
			// from tim 0 fills at tim 0, 4 and 8, and the flag clears on the tim 8 frame.
			for (i = 0;i < 3;i++) {
				if (cam_flush_flg[i]) {
					if (cam_flush_tim[i] % 4 == 0) {
						// Packs the 0..1 colour channels into 0xRRGGBB.
						__setColor(app, ((int)(cam_flush_col[i].r * 255) << 16) | ((int)(cam_flush_col[i].g * 255) << 8) | ((int)(cam_flush_col[i].b * 255)));
						_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
						cam_flush_num[i] = (byte)(cam_flush_num[i] - 1);
					}
					if (cam_flush_num[i] != 0) {
						cam_flush_tim[i] = (byte)(cam_flush_tim[i] + 1);
					} else {
						cam_flush_flg[i] = false;
					}
				}
			}
			efe_control();
			draw_req_effect(0, 500);	// the requested effects start after their waits, as paint_scr runs them on the field
			dam_draw(app);
			// The shown combo catches up to the real count by at most two per frame.
			if(app.skl_combo_draw_num_sub>app.skl_combo_draw_num){
				app.skl_combo_draw_num++;
				if(app.skl_combo_draw_num_sub>app.skl_combo_draw_num){
					app.skl_combo_draw_num++;
				}
			}
			if (app.result_start_flg == false && app.btl_end_flg == false && app.btl_short_cut_num < KEY_DIR_2) {
				que_tbl_move_draw(app);
			}
			app.dram_draw_flg = false;
			if (app.btl_jump != 1) {
				btl_cock_draw(app);
			}
		}
		// In btl_pha 14 the battle text is drawn under the cockpit frame; in other phases it is
		// drawn over it.
		if (app.btl_pha == KEY_DIR_14 && app.btl_retry_flg == 0) {
			btl_moji_disp(app);
		}
		cock_disp(app);
		cock_waku_draw(app, 1);
		if (app.btl_pha == KEY_DIR_24) {
			btl_chart_draw(app);
		}
		obj_ani_end_chk(app);
		if (app.btl_pha != KEY_DIR_14 && app.btl_retry_flg == 0) {
			btl_moji_disp(app);
		}
		if (app.gamPha != KEY_DIR_ASTER) {
			btl_chr_ptn_chg_chk(app);
			snd_req_chk(app);
		} else {
			if (app.gamPha == KEY_DIR_ASTER) {
				__setColor(app, 0x0);
				_fillRect(0, 0, 960, 640);
				btl_eve_work_init(app);
			}
		}
		game_end_chk(app);
		// The pause flag lasts a single frame.
		app.btl_pause_flg = 0;
	}
	/// <summary>
	/// One step of the battle: runs the handler of the current btl_pha (the phase list heads
	/// gameSystem_BattleProc.cs). Phase 24 (KEY_DIR_24, a tutorial chart) is run by btl_chart_draw.
	/// The auto button (key 18, shown while auto battle is on) turns it off in any phase.
	/// </summary>
	private void btl_main(GameLib app) {
		int i, j, n;
		long k;
		if (app.btl_auto_flg_keep && (app.joyTrg & (1L << 18)) != 0) {
			app.btl_auto_flg_keep = false;
		}
		switch (app.btl_pha) {
		case 0:		// entry walk-in: ends once no move request is pending
			if (!app.chr_move_flg) {
				app.btl_start_mov = false;
				app.btl_pha = 5;
			}
			break;
		case 5:		// [26] next actor: wipe-outs end the battle, else the turn clock runs
			if (living_chr_get(app, 1) == 0) {
				btl_pha_result_ini_set(app);
				break;
			}
			if (living_chr_get(app, 0) == 0) {
				app.zenmetu_flg = true;
				app.battle_end_flg = true;
				app.gamPha = 38;	// the game-over menu (revive, retry, quit), which clears zenmetu_flg on revival
				break;
			}
			if (app.koudou_nyuuryoku_idx != 0) {
				// The partner's part is done: back to the front member (btl_main_char_ret), whose kept action the pair
				// then takes; after "with the first action" (7) its attack ends the combo, whose held hits land with it.
				app.bcombo_ply_flg = false;
				btl_main_char_ret(app, 1);
				if (app.main_koudou_data[0, 1] == 3) {
					fast_tag_set(app, 1);
					btl_attack_dat_set(app);
					app.Attack_Target = target_reset(app, app.main_koudou_data[0, 2], 0);
					app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);
					break;
				} else if (app.main_koudou_data[0, 1] == 2) {
					app.have_item_list[0] = app.main_koudou_data[0, 3];
					btl_skill_use_dat_set(app, 0, app.main_koudou_data[0, 2]);
					break;
				} else if (app.main_koudou_data[0, 1] == 0) {
					def_action_set(app);
				}
			}
			que_tbl_move_chk(app);
			if (!app.act_chr_flg) {
				break;
			}
			app.act_chr_flg = false;
			btl_data_ini(app);
			i = app.btl_act_que_tbl[0];
			// The actor's next wait starts over from the full bar (as for a revived fighter); a guard lasts until here.
			app.btl_act_que_time_cnt[i] = app.btl_act_stn_time * KEY_DIR_26;
			app.btl_chr_flg[i] &= ~1;
			if (i >= app.btl_ply_max) {
				// Enemy turn: each of its own skills (btl_emy_skill, where -120 and 0 are none) and the normal
				// attack are equally likely. A skill takes the party's skill path on the side its type aims at
				// (10 and 11, the healing types, at its own), the attack the front target as btl_tuigeki_chk sets it.
				for (j = n = 0; n < 5; n++) {
					if (app.btl_emy_skill[i - app.btl_ply_max][n] > 0) {
						app.have_item_list[j++] = app.btl_emy_skill[i - app.btl_ply_max][n];
					}
				}
				n = (int)((uint)srnd(app) % (uint)(j + 1));
				if (n < j) {
					app.skillIdxSta = app.have_item_list[n];
					j = (skill_data_tbl[app.skillIdxSta][2] == 10 || skill_data_tbl[app.skillIdxSta][2] == 11) ? 1 : 0;
					fast_tag_set(app, j);
					btl_skill_use_dat_set(app, n, app.selUse + j * app.btl_ply_max);
				} else {
					fast_tag_set(app, 0);
					app.Attack_Target = (short)app.selUse;
					btl_attack_dat_set(app);
					app.Attack_Target = (short)nor_atk_tag_set(app, i, app.Attack_Target);
				}
			} else if (app.btl_auto_flg) {
				auto_brain_set(app, i);
				btl_auto_skill_chk(app, i);
			} else {
				semi_auto_msg_get(app, i);
				// The chosen enemy (com_set_selUse, cleared when it falls) is the front one until another is chosen.
				if (app.com_set_selUse == -1) {
					app.com_set_selUse = fast_area_tag_get(app, 1, 0, 0) - app.btl_ply_max;
					app.com_set_area_check = (sbyte)(app.btl_chr_area[app.com_set_selUse + app.btl_ply_max] - 6);
				}
				app.btl_pha = 2;
				btl_chart_draw_chk(app, 0);
			}
			break;
		case 2:		// [02][07] command window (btl_cock_draw): up/down move the cursor, left/right switch columns,
					// select or a button's key (b_key_tbl) acts; a berserker attacks
			i = app.btl_act_que_tbl[0];
			if (app.btl_auto_flg) {		// auto on at the partner's input (btl_main_char_cmd_keep's hand-off): the auto brain answers
				auto_brain_set(app, i);
				btl_auto_skill_chk(app, i);
				break;
			}
			if (app.koudou_nyuuryoku_idx != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {	// back from the partner to the front member
				btl_main_char_ret(app, 0);
				app.sftKeyChg = 0;
				break;
			}
			if ((app.joyCnt & 192) != 0) {
				app.btl_com_pha ^= 1;
				sel_ctrl_sub_init(app, 0, app.selBtlBk, (app.btl_com_pha == 0 && app.scr_hensu[KEY_DIR_6] < 100) ? 4 : 3, 1, 1);
			}
			app.selBtlBk = sel_ctrl(app);
			k = app.joyTrg;
			if ((k & _KEY_DIR_SELECT) != 0) {
				j = b_key_tbl[app.btl_com_pha == 1 ? 1 : app.scr_hensu[KEY_DIR_6] < 100 ? 0 : 2 + app.koudou_nyuuryoku_idx][app.selBtlBk];
				// unless the button is greyed or hidden, by btl_cock_draw's rules
				if ((app.scr_hensu[317] != 150 || j == 16) && (j == 17 || j == 18 || j > 20 || btl_flg_chk(app, i, 1073741824, 2) == 0)
						&& (j != 16 || btl_stat_chk(app, i, 2048) == 0) && (j != 20 || app.btl_esc_flg)) {
					k = 1L << j;
				}
			}
			if (berserker_chk(app, i) != 0) {
				k = 1L << 17;
			}
			if ((k & (1L << 21)) != 0) {	// 73: the planned action of semi_auto_msg (scr_hensu[984 + member]) takes its button's way
				j = app.scr_hensu[984 + app.scr_hensu[1050 + app.btl_chr_area[i]]];
				k = 1L << btl_semi_auto_key_tbl[j < btl_semi_auto_key_tbl.Length ? j : 2];
			}
			switch (get_sc_key_idx(k & 0x7FC000L) + 14) {
			case 17:	// 63 attack: the normal attack on the chosen enemy
				if (app.koudou_nyuuryoku_idx == 0 && pair_cmd_keep(app, i, 3, 0, app.selUse + app.btl_ply_max)) {
					break;
				}
				app.btl_com_dat = 1;
				fast_tag_set(app, 1);
				btl_attack_dat_set(app);
				btl_target_reset(app);
				app.Attack_Target = target_reset(app, app.selUse + app.btl_ply_max, 0);
				app.Attack_Target = (short)nor_atk_tag_set(app, i, app.Attack_Target);
				break;
			case 14:	// 66 guard, as auto_brain_set's guard
				if (app.koudou_nyuuryoku_idx == 0 && pair_cmd_keep(app, i, 0, 0, app.selUse + app.btl_ply_max)) {
					break;
				}
				def_action_set(app);
				app.btl_pha = 5;
				break;
			case 16:	// 65 skill: the skill menu on the member's last skill, on to phases 6/7
			case 15:	// 61 item: the item menu, on to phases 6/7
				btl_menu_open(app, i, (k & (1L << 16)) != 0);
				break;
			case 20:	// 67 flee: its window
				app.btl_pha = 49;
				app.genFlg = 0;
				break;
			case 18:	// 74 auto: auto battle from this turn on, until its key
				app.btl_auto_flg = app.btl_auto_flg_keep = true;
				auto_brain_set(app, i);
				break;
			case 22:	// 88 with the first entered action (pair input), as auto_brain_set's action 7: beside a guard it
						// guards, else it is kept as action 7 of a combo, which beside an attack attacks at once
				if (app.main_koudou_data[0, 1] == 0) {
					goto case 14;
				}
				btl_main_char_cmd_keep(app, i, 7, 0, app.selUse + app.btl_ply_max);
				app.bcombo_ply_flg = true;
				app.bcombo_num_idx = 0;
				app.bcombo_num_max = 1;
				if (app.main_koudou_data[0, 1] == 3) {
					goto case 17;
				}
				app.btl_pha = 5;
				break;
			}
			break;
		case 8:		// [03][04] the skill and item menus, drawn by cptDrw 4 (btl_skill_item_menu) while they are open;
		case 9:		// back (the return button) brings back the command window and its cursor
			app.cptDrw |= 4;
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				app.btl_pha = 2;
				app.sftKeyChg = 0;
				sel_ctrl_sub_init(app, 0, app.selBtlBk, (app.scr_hensu[KEY_DIR_6] < 100) ? 4 : 3, 1, 1);
			} else if (app.btl_pha == 8) {
				menu_skill_ctrl(app);
			} else {
				menu_item_ctrl(app);
			}
			break;
		case 6:		// [08] target choice (tag_sel_draw sets the targets from selUse): keys 14 to 16 the members,
		case 7:		// 19 to 22 the enemies by area, the cursor keys step; select or a second tap uses it, back returns
			j = get_sc_key_idx(app.joyTrg & (app.btl_pha == 6 ? 0x1C000L : 0x780000L));
			k = app.joyTrg & _KEY_DIR_SELECT;
			if (j != -1) {
				j = (app.btl_pha == 6) ? j : area_emy_idx_get(app, j + 1) - app.btl_ply_max;
				if (j == app.selUse) {
					k = _KEY_DIR_SELECT;
				}
				app.selUse = j;
			} else if ((app.joyCnt & DEF_KEY_MOVE) != 0) {
				app.selUse = btl_tag_sel_step(app, (app.joyCnt & 129) != 0 ? -1 : 1);
			}
			i = (app.btl_pha == 6) ? app.selUse : app.selUse + app.btl_ply_max;
			if (k != 0) {
				if (app.btl_pha == 7) {		// the enemy chosen is the one phase 2 and the next choice start from
					app.com_set_selUse = app.selUse;
					app.com_set_area_check = (sbyte)(app.btl_chr_area[i] - 6);
				}
				app.sftKeyChg = 0;			// the return button goes, unless the partner's input shows it again
				if (pair_cmd_keep(app, app.btl_act_que_tbl[0], app.btl_com_dat == 3 ? 1 : 2, app.btl_com_dat == 3 ? app.itemIdx : app.skillIdxSta, i)) {
				} else if (app.btl_com_dat == 3) {
					btl_item_use_dat_set(app, app.itemIdx, 1, i);
				} else {
					btl_skill_use_dat_set(app, app.itemIdx, i);
				}
			} else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
				app.btl_pha = app.ret_btl_pha[--app.ret_btl_pha_idx];
			}
			break;
		case 49:	// [05] flee window (keys 18 yes, 19 no; genFlg bit 0 the cursor): after yes btl_escape_set
					// runs each frame until it ends in 16, or in 5 when cut off
			if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 24) != 0 || (app.joyTrg & (1L << 18)) != 0 || ((app.joyTrg & _KEY_DIR_SELECT) != 0 && (app.genFlg & 1) == 0)) {
				btl_escape_set(app, 0);
			} else if ((app.joyTrg & ((1L << 19) | _KEY_DIR_SELECT | _KEY_DIR_SOFT1)) != 0) {
				app.btl_pha = 2;
			} else if ((app.joyCnt & 192) != 0) {
				app.genFlg ^= 1;
			}
			break;
		case 4:		// [13][16] attack: each target's effect resolves as btlaniTime runs out (an item's once its
					// effect has played: btl_efe_draw then ends the phase itself)
			if (app.btlaniTime > 0) {
				app.btlaniTime--;
			}
			for (i = 0;i < app.tag_set_idx_max;i++) {
				if (app.btl_tag_set_tbl[i] != -1) {
					btl_efe_draw(app, app.btl_tag_set_tbl[i]);
				}
			}
			if (app.btlaniTime == 0 && app.btl_effect != 14) {
				app.btl_pha = KEY_DIR_18;
			}
			break;
		case KEY_DIR_18:	// [14][17] damage shown: the action ends when numbers and moves are done
			if (!app.draw_dam_num_chk && !app.chr_move_flg) {
				btl_act_end(app, 0);
			}
			break;
		case 16:	// fled: the battle ends, its HP kept as after a won battle
			btl_hp_hensu_set(app);
			app.gamPha = KEY_DIR_ASTER;
			break;
		case 19:	// [18][19] results: drawn by cock_wrt (0x800); the first tap hands each member the battle's
					// experience (exp_dat_set counts the levels, which the draw then raises one by one with their
					// stats); once they are shown (party_lvup_ani_end_chk), the next tap ends the battle
			app.result_start_flg = true;
			app.cptDrw |= 0x800;
			if ((app.joyTrg & (1 << 14)) != 0 && party_lvup_ani_end_chk(app, -1) == 0) {
				if (app.genCnt == 0) {
					for (i = 0;i < app.btl_ply_max;i++) {
						exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
					}
					app.genCnt = 1;
				} else {
					app.gamPha = KEY_DIR_ASTER;
					app.battle_flg = false;		// back to the field's rules, as on fleeing
				}
			}
			break;
		}
	}
	/// <summary>
	/// Pair input (story progress 100 and up): the command is kept in main_koudou_data (btl_main_char_cmd_keep, as
	/// auto_brain_set keeps it); true when that passed the input from the front member to its partner, whose own
	/// command then completes the pair.
	/// </summary>
	private bool pair_cmd_keep(GameLib app, int idx, int cmd_type, int dat, int tag) {
		if (app.scr_hensu[KEY_DIR_6] < 100) {
			return false;
		}
		btl_main_char_cmd_keep(app, idx, cmd_type, dat, tag);
		if (app.btl_act_que_tbl[0] == idx) {
			return false;
		}
		app.sftKeyChg = 3;		// the return button, back to the front member
		return true;
	}
	/// <summary>
	/// A skill the auto brain set for use now (btl_skill_use_dat_set, flag 4, under the same condition) and left in
	/// phase 5 is carried out; a command it kept for a partner (story progress 100 and up) where none stands behind
	/// the member, on the command window or on a later turn's phase 5, goes to phase 5, which carries it out as the pair's.
	/// </summary>
	private void btl_auto_skill_chk(GameLib app, int idx) {
		if (app.btl_pha == 5 && (app.btl_chr_flg[idx] & 4) != 0 && app.btl_com_dat == 2 && (app.scr_hensu[KEY_DIR_6] < 100 || app.koudou_nyuuryoku_idx != 0)) {
			app.btl_pha = 4;
		} else if (app.scr_hensu[KEY_DIR_6] >= 100 && app.koudou_nyuuryoku_idx == 0 && (app.btl_pha == 2 || app.btl_pha == 5) && app.main_koudou_data[0, 0] == idx) {
			app.main_koudou_data[1, 1] = 0;
			app.koudou_nyuuryoku_idx = 1;
			app.btl_pha = 5;
		}
	}
	// Button key of each planned command of semi_auto_msg_get: 0 guard, 1 item, 2 skill, 3 attack, 4 flee,
	// 7 support (others, as 99, are skills)
	private int[] btl_semi_auto_key_tbl = { 14, 15, 16, 17, 20, 16, 16, 22 };
	/// <summary>
	/// Opens the battle's skill menu (skl_pos_dat_get: the member's list, on its last skill) or item menu
	/// (the held items) for fighter idx, with the return button; phase 8 or 9 runs it.
	/// </summary>
	private void btl_menu_open(GameLib app, int idx, bool skill) {
		app.show_chr = (sbyte)idx;
		if (skill) {
			use_zoku_set(app, app.scr_hensu[1050 + app.btl_chr_area[idx]], 0);
			skl_pos_dat_get(app, idx, 0);
			app.btl_pha = 8;
		} else {
			app.selGrp = 0;
			item_list_make(app, 0);
			sel_ctrl_init(app, 1, 0, 5);
			app.item_show_mode = 1;
			app.btl_pha = 9;
		}
		app.selSys = (app.have_item_list_max > 0) ? 1 : 0;
		menu_flick_init(app);
		page_window_touch_init(app);
		app.sftKeyChg = 3;
	}
	/// <summary>
	/// Steps the target of phases 6 and 7 by dir to the next one that can be chosen: a party slot that holds a
	/// member (phase 6, selUse a party index) or a living enemy (phase 7, selUse an enemy index).
	/// </summary>
	private int btl_tag_sel_step(GameLib app, int dir) {
		int n = (app.btl_pha == 6) ? leader_num_get(app) : app.btl_chr_max - app.btl_ply_max;
		int i = app.selUse;
		do {
			i = (i + dir + n) % n;
		} while (i != app.selUse && ((app.btl_pha == 6) ? app.scr_hensu[1050 + i] == -1 : app.btl_chr_hp[i + app.btl_ply_max] <= 0));
		return i;
	}
	/// <summary>
	/// Per-frame drawing of the fighters: screen points from their models, the party's idle
	/// loops, the enemies through emy_draw_ptn_sub with their HP bars, then the target marks.
	/// </summary>
	private void btl_char_disp(GameLib app) {
		int i, obj;
		for (i = 0;i < app.btl_chr_max;i++) {
			if (i < app.btl_ply_max) {
				obj = app.scr_hensu[1050 + app.btl_chr_area[i]];
				btl_chr_2d_pos_set(app, i, obj);
				g3d_req(GSYS.cobj_data_obj[obj]);
				btl_chr_ani_ctrl(app, obj, 0);
			} else {
				btl_chr_2d_pos_set(app, i, 9 + i - app.btl_ply_max);
				emy_draw_ptn_sub(app, i, app.btl_chr_img_no[i], 0, app.btl_chr_down_x[i], app.btl_chr_down_y[i], 0, 0);
				if (app.btl_chr_hp[i] > 0) {
					emy_hp_bar_draw(app, i);
				}
			}
		}
		tag_sel_draw(app);
	}
	private void pha_btl_end_ini(GameLib app) {
		app.gamPha = KEY_DIR_23;
		__setColor(app, 0x000000);
		_fillRect(0, 0, 960, 640);
		GSYS.game_btl_flg = false;
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}
	private void pha_btl_end(GameLib app) {
		int i;
		app.sync_time = KEY_DIR_ALL;
		snd_stop(app, 1);
		app.result_start_flg = false;
		app.snow_btl_map_flg = false;
		if (app.scr_hensu[276] == 0) {
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (world_flg_ride_map_get(app, 0) != 0) {
				app.sftKeyChg2 = 5;
			}
			map_bgm_req_set(app);
			app.joy_wait = 12;
		} else {
			app.scr_hensu[276] = 1;
			bgm_stop(app);
		}
		// Enemy slots follow the party slots, so btl_ply_max is subtracted to index enemy effects.
		for (i = app.btl_ply_max ;i < app.btl_chr_max;i++) {
			if (app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null) {
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
			}
		}
		efe_all_reset(0, 0);	// the battle's effects end with it, as on its defeat and escape paths
		for (i = 0;i < app.btl_ply_max;i++) {
			// Clamps each member's 394/1115 value to chr_para 8, and the 410 value to the sum of
			// 418, 554 and 730.
			if (chr_para_get(app, app.scr_hensu[1050 + app.btl_chr_area[i]], 6) > chr_para_get(app, app.scr_hensu[1050 + app.btl_chr_area[i]], 8)) {
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + app.btl_chr_area[i]], 1115 + app.scr_hensu[1050 + app.btl_chr_area[i]], chr_para_get(app, app.scr_hensu[1050 + app.btl_chr_area[i]], 8));
			}
			if (app.scr_hensu[410 + app.scr_hensu[1050 + app.btl_chr_area[i]]] > (app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[i]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[i]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[i]]])) {
				app.scr_hensu[410 + app.scr_hensu[1050 + app.btl_chr_area[i]]] = (short)(app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[i]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[i]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[i]]]);
			}
			// A member at 0 or below returns with 1. Otherwise equipment effect 54 sets both
			// values to a percentage, e.g. 500 * 30 / 100 = 150.
			if (sint_get2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + app.btl_chr_area[i]], 1115 + app.scr_hensu[1050 + app.btl_chr_area[i]]) <= 0) {
				sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + app.btl_chr_area[i]], 1115 + app.scr_hensu[1050 + app.btl_chr_area[i]], 1);
			} else {
				int trg_chk2 = soubi_kouka_chk(app, i, KEY_SENSOR_INIT);
				if (trg_chk2 != 0) {
					sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + app.btl_chr_area[i]], 1115 + app.scr_hensu[1050 + app.btl_chr_area[i]], chr_para_get(app, app.scr_hensu[1050 + app.btl_chr_area[i]], 8) * trg_chk2 / 100);
					app.scr_hensu[410 + app.scr_hensu[1050 + app.btl_chr_area[i]]] = (short)((app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[i]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[i]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[i]]]) * trg_chk2 / 100);
				}
			}
		}
		// Restores the formation that was saved before the battle.
		for (i = 0;i < 6;i++) {
			app.scr_hensu[269 + i] = app.keep_chr_narabi[i];
			app.scr_hensu[1050 + i] = app.keep_chr_tairetu[i];
		}
		GSYS.res_unload_req_flg = 1;
		btl_chr_img_init(app);
		btl_voi_all_release();
		app.gamPha = 71;
		app.genCnt = 5;
		app.player_max = (sbyte)player_num_get(app);
		app.battle_end_flg = false;
		// scr_flg[142] queues a quick save.
		if (app.scr_flg[142] != 0) {
			game_q_save_flg = 1;
		}
		gobj2d_tbl[1].transform.localScale = new Vector3(1.0f, 1.0f,1.0f);
		__setColor(app, 0x000000);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, icade_col_par_get());
	}
	private void pha_btl_game_over(GameLib app) {
		shared_data.sys_window_flg = KEY_DIR_2;
		app.genCnt = (byte)(app.genCnt + 1);
		// The menu opens only once genCnt has passed 5, and the cursor starts on the second
		// button.
		if (app.q_active == 0 && app.genCnt > 5) {
			app.q_active = 1;
			app.selAsk = 0;
			app.q_selAsk = 1;
		}
		__setColor(app, 0x000000);
		_fillRect(0, 0, 960, 640);
		req_flush(1);
		g2d_req_init(1.0f);
		__setColor(app, 0xffffff);
		setFont(0, KEY_DIR_18);
		if (japan) {
			if (app.q_active2 == 0) {
				_drawStringWidthCenter("ゲームオーバー",240 * 2, 102 * 2 + app.fonty);
			}
			// Item 393 is offered when held; otherwise the premium count plus btl_shouhi_agp_num
			// is shown.
			if (get_have_item_num(app,393,1) > 0) {
				_drawStringWidthCenter("「全快復活の人形」の所持数：" + get_str_large_num(app,get_have_item_num(app,393,1),1), 240 * 2, 489 + app.fonty);
			} else {
				_drawStringWidthCenter("現在の所持神聖石：" + (kakin_dat_get(app) + app.btl_shouhi_agp_num), 240 * 2, 489 + app.fonty);
			}
		} else {
			if (app.q_active2 == 0) {
				_drawStringWidthCenter("Game Over",240 * 2, 102 * 2 + app.fonty);
			}
			if (get_have_item_num(app,393,1) > 0) {
				_drawStringWidthCenter("Scapegoat Doll: " + get_str_large_num(app,get_have_item_num(app,393,1),1), 240 * 2, 489 + app.fonty);
			} else {
				_drawStringWidthCenter("Current Holy Stones: " + (kakin_dat_get(app) + app.btl_shouhi_agp_num), 240 * 2, 489 + app.fonty);
			}
		}
		setFont(0, KEY_DIR_10);
		if (app.q_active == 1) {
			// The option list runs only while no confirmation is open or while an effect plays.
			if (app.q_active2 == 0 || app.efe_draw_flg != 0) {
				q_select(app);
			}
			if (app.q_active2 != 0) {
				int i;
				int ptnOne = 0;
				int ptnFlg;
				int anm;
				setFont(0, KEY_DIR_16);
				if (app.q_active2 == 1) {
					if (japan) {
						if (get_have_item_num(app,393,1) > 0) {
							_drawStringWidthCenter("「全快復活の人形」で全回復し、途中から戦闘を再開します。", 240 * 2, 63 * 2 + app.fonty);
						} else {
							_drawStringWidthCenter("神聖石１２０個で全回復し、途中から戦闘を再開します。", 240 * 2, 63 * 2 + app.fonty);
						}
					} else {
						if (get_have_item_num(app,393,1) > 0) {
							_drawStringWidthCenter("Resume battle fully restored (Cost: Scapegoat Doll)", 240 * 2, 63 * 2 + app.fonty);
						} else {
							_drawStringWidthCenter("Resume battle fully restored (Cost: 120 Holy Stones)", 240 * 2, 63 * 2 + app.fonty);
						}
					}
				} else if (app.q_active2 == 2) {
					if (japan) {
						_drawStringWidthCenter("この戦闘の始めから再挑戦します。", 240 * 2, 63 * 2 + app.fonty);
						__setColor(app, 0xff0000);
						_drawStringWidthCenter("※この戦闘で得た経験値やアイテムは全て失われます。", 240 * 2, 125 * 2 + app.fonty);
						__setColor(app, 0xffffff);
					} else {
						_drawStringWidthCenter("Retry", 240 * 2, 63 * 2 + app.fonty);
						__setColor(app, 0xff0000);
						_drawStringWidthCenter("※All experience and items gained in this battle will be lost.", 240 * 2, 125 * 2 + app.fonty);
						__setColor(app, 0xffffff);
					}
				} else if (app.q_active2 == 3) {
					if (japan) {
						if (app.btl_esc_flg || (app.scr_hensu[276] != 0 && app.scr_hensu[277] != 2)) {
							_drawStringWidthCenter("タイトルへ戻ります。", 240 * 2, 63 * 2 + app.fonty);
							__setColor(app, 0xff0000);
							_drawStringWidthCenter("※この戦闘で得た経験値やアイテム全ては失われます。", 240 * 2, 125* 2 + app.fonty);
						} else {
							_drawStringWidthCenter("このまま戦闘を終了します。", 240 * 2, 63 * 2 + app.fonty);
							__setColor(app, 0xff0000);
							_drawStringWidthCenter("※瀕死の状態でマップに戻りますので、ご注意下さい。", 240 * 2, 125 * 2 + app.fonty);
						}
					} else {
						if (app.btl_esc_flg || (app.scr_hensu[276] != 0 && app.scr_hensu[277] != 2)) {
							_drawStringWidthCenter("Return to title", 240 * 2, 63 * 2 + app.fonty);
							__setColor(app, 0xff0000);
							_drawStringWidthCenter("※All experience and items gained in this battle will be lost.", 240 * 2, 125 * 2 + app.fonty);
						} else {
							_drawStringWidthCenter("Quit battle", 240 * 2, 63 * 2 + app.fonty);
							__setColor(app, 0xff0000);
							_drawStringWidthCenter("※The party is returned to the map with 1 HP.", 240 * 2, 125 * 2 + app.fonty);
						}
					}
					__setColor(app, 0xffffff);
				}
				if (japan) {
					_drawStringWidthCenter("よろしいですか？", 240 * 2, 94 * 2 + app.fonty);
				} else {
					_drawStringWidthCenter("Is this okay?", 240 * 2, 94 * 2 + app.fonty);
				}
				for (i = 0;i < 2;i++) {
					ptnFlg = 8;
					anm = 0;
					ptnOne = 1;
					__setColor(app, 0xffffff);
					if (i == app.q_selAsk) {
						ptnFlg |= 16384;
						__setColor(app, 0xffff00);
						anm = 3;
						ptnOne |= 4;
						setHutiColor(app, 0);
					}
					// The correction flag is off only while the button frame is drawn.
					app.sys_key_req_hosei_flg = 0;
					draw_win_cur_area(app, 40 * 2, 156 * 2 + i * 82 - 7, 400 * 2, 66, ptnFlg, anm, 100, 14 + i);
					app.sys_key_req_hosei_flg = 1;
					if (japan) {
						drawString_sub(app, ask_str2[i], 240 * 2, 161 * 2 + i * 82, ptnOne);
					} else {
						drawString_sub(app, e_ask_str2[i], 240 * 2, 161 * 2 + i * 82, ptnOne);
					}
				}
				setFont(0, KEY_DIR_10);
				if (app.efe_draw_flg == 0) {
					int fl = 0;
					// Direct selection. Touching the button already under the cursor confirms (fl
					// 1). Touching the other one only moves the cursor (fl 2), and fl 2 blocks
					// confirmation on that frame.
					if ((app.joyCnt & 1225) == 0 && (app.joyTrg & 49152) != 0) {
						i = app.q_selAsk;
						app.q_selAsk = (sbyte)get_sc_key_idx(app.joyTrg & 49152);
						if (i == app.q_selAsk) {
							fl = 1;
						} else {
							snd_req_sub(app, KEY_DIR_9, 1);
							fl = 2;
						}
					}
					if (fl != 2) {
						if ((app.joyTrg & (long)(_KEY_DIR_SELECT)) != 0 || fl != 0) {
							snd_req_sub(app, KEY_DIR_10, 1);
							// Button 0 confirms through effect 14; the other button returns to the
							// option list.
							if (app.q_selAsk == 0) {
								efe_set(app, 14, 5, 0, 0, 0);
							} else {
								app.q_active2 = 0;
							}
						} else if ((app.joyCnt & 9) != 0) {
							snd_req_sub(app, KEY_DIR_9, 1);
							// The "& 1" keeps the cursor toggling between the two buttons.
							app.q_selAsk = (sbyte)((app.q_selAsk + 1) & 1);
						}
					}
				}
			}
		}
		cock_waku_draw(app, 1);
		if (app.efe_draw_flg != 0) {
			disp_efe_ctrl(app);
			if ((app.efe_draw_flg & 128) != 0) {
				__setColor(app, 0x000000);
				_fillRect(0, 0, 960, 640);
			} else {
				efe_draw(app);
			}
		} else if (app.gamPha != KEY_DIR_25) {
			__setColor(app, 0x000000);
			_fillRect(0, 0, 960, 640);
			app.scr_flg[59] = 0;
		}
	}
	private void btl_skill_item_menu(GameLib app) {
		if (app.item_show_mode == 1) {
			menu_item_draw(app);
		} else {
			menu_stat_skill_draw(app);
		}
	}
}
