/*
 * Battle helpers for gameSystem that queue stat-change animations, roll evasion, run the wipeout
 * retry menu and track experience and level-ups for characters, skills, element levels and the
 * companion. State lives in GameLib app, mainly in the scr_hensu and scr_flg arrays, which are
 * addressed by fixed offsets plus a character number taken from scr_hensu[1050+btl_chr_area[idx]].
 * btl_retry_data_init must run before btl_retry, because btl_retry copies back whatever the last
 * snapshot holds. The experience routines count a remaining-exp value down and add the next
 * level's cost from a table each time it reaches zero. lvup_cnt holds pending levels on top of the
 * stored level.
 */
using UnityEngine;

using UnityEngine.UI;

using System.Security.Cryptography;

public partial class gameSystem {

	// 全滅メニュー [0:復活 1:リトライ 2:終了 3:アイテムで復活]。2 は逃走可の戦闘でタイトルへ、それ以外はあきらめる
	private string[] retry_str = { "復活する", "リトライ", "タイトルへ", "アイテムで復活" };
	/// <summary>
	/// English rows, with the same indices as retry_str.
	/// </summary>
	private string[] e_retry_str = { "Revive", "Retry", "Back to title", "Revive with item" };
	/// <summary>
	/// Used instead of retry_str when btl_esc_flg is false and the scr_hensu[276]/[277] test fails;
	/// in either table, index 3 replaces row 0 while item 393 is held.
	/// </summary>
	private string[] retry_str2 = { "復活する", "リトライ", "あきらめる", "アイテムで復活" };
	private string[] e_retry_str2 = { "Revive", "Retry", "Give up", "Revive with item" };
/// <summary>
/// Rolls srnd%100 against rnd, so rnd of 100 or more always succeeds. On success it queues four
/// decreases of dat on stat slots 4, 5, 7 and 6, staggered by the wait offsets. For example, rnd 30
/// with a roll of 42 changes nothing.
/// </summary>
void para_all_down_set(GameLib app,int idx,int dat,int rnd,int wait,int mode) {
	if ((GSYS.srnd(app) % 100) < rnd) {
		int nage_sita;
		
		nage_sita = - 50;
		
		// The -50 default becomes -25 only for an enemy target (idx >= btl_ply_max) in a battle
		// without btl_esc_flg, and never when rnd is 200.
		if ((app.btl_esc_flg ==false) && (idx >= app.btl_ply_max) && (rnd != 200)) {
			nage_sita = - 25;
		}
		int minus_num;
		
		minus_num = dat * -1;
		
		para_chg_dat_set(app,idx,minus_num,wait,4,5,8,KEY_DIR_1,nage_sita,1);
		para_chg_dat_set(app,idx,minus_num,wait+KEY_DIR_SC_UP,5,5,8,KEY_DIR_2,nage_sita,1);
		para_chg_dat_set(app,idx,minus_num,wait+KEY_DIR_10,7,5,8,KEY_DIR_4,nage_sita,1);
		para_chg_dat_set(app,idx,minus_num,wait+KEY_DIR_22,6,5,8,KEY_DIR_3,nage_sita,1);
		
		app.attack_hit_flg = true;
		
	}
}

/// <summary>
/// Queues the four matching increases on slots 0–3 with no random roll.
/// </summary>
void para_all_up_set(GameLib app,int idx,int dat,int wait) {
	
	para_chg_dat_set(app,idx,dat,wait,0,5,8,11,KEY_DIR_ANA_ALL,1);
	para_chg_dat_set(app,idx,dat,wait+KEY_DIR_SC_UP,1,5,8,KEY_DIR_SC_UP,KEY_DIR_ANA_ALL,1);
	para_chg_dat_set(app,idx,dat,wait+KEY_DIR_10,2,5,8,KEY_DIR_SC_DN,KEY_DIR_ANA_ALL,1);
	para_chg_dat_set(app,idx,dat,wait+KEY_DIR_22,3,5,8,14,KEY_DIR_ANA_ALL,1);
	
}
	/// <summary>
	/// Returns 0 while equipment effect 69 is active, otherwise 1.
	/// </summary>
	int fly_down_chk(GameLib app,int idx) {
	int ret;
	ret = 1;
	if (soubi_kouka_chk(app,idx,69) != 0) {
		ret = 0;
	}
	return ret;
}
	/// <summary>
	/// Sets btl_kaihi_flg for targeted party members by summing KEY_DIR_5 weapon values from the
	/// character's two weapon entries and rolling srnd%100 against the sum. The roll only happens
	/// when the second entry (offset +3) is between 0 and 5; otherwise the flag stays false. For
	/// example, 10 + 15 = 25 means a roll of 0–24 evades.
	/// </summary>
	void target_kaihi_chk(GameLib app) {
	int i;
	int rate;
	
	// Clears every party flag first, so results from an earlier target set do not carry over.
	for (i = 0;i < app.btl_ply_max;i++) {
		app.btl_kaihi_flg[i] = false;
	}
	
	for (i = 0;i < app.tag_set_idx_max;i++) {
		// Skips empty entries (-1) and enemy slots.
		if ((app.btl_tag_set_tbl[i] != -1) && (app.btl_tag_set_tbl[i] < app.btl_ply_max)) {
			rate = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]]],KEY_DIR_5);
			
			if ((app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]+3] != -1) && (app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]+3] < 6)) {
				rate += get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]]+3],KEY_DIR_5);
				
				if ((GSYS.srnd(app) % 100) < rate) {
					app.btl_kaihi_flg[app.btl_tag_set_tbl[i]] = true;
				}
			}
		}
	}
}
	/// <summary>
	/// Returns 1 when idx avoids the current command; only commands 1, 2 and 9 are checked, and any
	/// other command gives 0. A forced avoid from flags or equipment also plays effect 437 on a
	/// party member or 440 on an enemy. Otherwise the result falls back to the btl_kaihi_flg rolled
	/// in target_kaihi_chk.
	/// </summary>
	int ace_shade_chk(GameLib app,int idx,int mode) {
	int ret;
	
	ret = 0;
	
	if (app.btl_com_dat == 2) {
		if (((app.btl_chr_flg[idx]&17317888) != 0) || (soubi_kouka_chk(app,idx,65) != 0)) {
			ret = 1;
			
			efe_pos_set(app,idx,0);
			if (idx < app.btl_ply_max) {
				effect_request(437,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
			}
			else {
				effect_request(440,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
			}
		}
		else if (app.btl_kaihi_flg[idx]) {
			ret = 1;
		}
	}
	else if ((app.btl_com_dat == 9) || (app.btl_com_dat == 1)) {
		// The btl_chr_flg3 bit only counts when mode is 0. Equipment effect 126 only counts for
		// command 9 and while brave_arts_use is false.
		if ((((app.btl_chr_flg3[idx]&1048576) != 0) && (mode == 0)) || ((app.btl_com_dat == 9) && (GSYS.soubi_kouka_chk_sub(app,idx,126,1) != 0) && (app.brave_arts_use ==false))) {
			ret = 1;
			
			efe_pos_set(app,idx,0);
			if (idx < app.btl_ply_max) {
				effect_request(437,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
			}
			else {
				effect_request(440,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],idx+1,0,btl_efe_size_get(app,idx),tag_pos_vec_get(app,idx),tag_pos_vec_get(app,idx));
			}
		}
		else if (app.btl_kaihi_flg[idx]) {
			ret = 1;
		}
	}
	
	return ret;
	
}

/// <summary>
/// Zeroes negative temporary stat additions but keeps positive ones, then sets four status flags
/// for idx.
/// </summary>
void bad_stat_del(GameLib app,int idx) {
	if (app.btl_chr_add_agl[idx] < 0) {
		app.btl_chr_add_agl[idx] = 0;
	}
	if (app.btl_chr_add_str[idx] < 0) {
		app.btl_chr_add_str[idx] = 0;
	}
	if (app.btl_chr_add_def[idx] < 0) {
		app.btl_chr_add_def[idx] = 0;
	}
	if (app.btl_chr_add_mnd[idx] < 0) {
		app.btl_chr_add_mnd[idx] = 0;
	}
	
	btl_stat_flg_set(app,idx,KEY_DIR_2,1);
	btl_stat_flg_set(app,idx,KEY_DIR_18,1);
	btl_stat_flg_set(app,idx,USER_KEY_BUTTON_MAX,1);
	btl_stat_flg_set(app,idx,128,1);
}

	/// <summary>
	/// Per-frame handler for the wipeout menu. While efe_draw_flg is 0 it reads input and sets
	/// q_active2 on confirm. When bit 128 of efe_draw_flg is set, it carries out the choice held in
	/// selAsk and then resets efe_draw_flg. The three rows are drawn only while q_active2 is 0.
	/// </summary>
	void q_select(GameLib app) {
	int i;
	int touch_flg = 0;
	
	if (app.efe_draw_flg == 0) {
		// A touch on the row that is already selected confirms it (touch_flg 1). A touch on
		// another row only moves the cursor with a sound (touch_flg 2), unless touch_mode is
		// nonzero, in which case it confirms directly.
		if (((app.joyCnt&1225L) == 0) && ((app.joyTrg&114688L) != 0)) {
			i = app.selAsk;
			app.selAsk = get_sc_key_idx(app.joyTrg&114688L);
			if (i == app.selAsk) {
				touch_flg = 1;
			}
			else {
				if (touch_mode == 0) {
					snd_req_sub(app,KEY_DIR_9,1);
					touch_flg = 2;
				}
				else {
					touch_flg = 1;
				}
			}
		}
		
		if (touch_flg != 2) {
			if (((app.joyTrg&_KEY_DIR_SELECT) != 0) || (touch_flg != 0)) {
				// Rows 1 and 2 always confirm. Row 0 needs item 393, or kakin_dat_get plus the
				// pending btl_shouhi_agp_num to reach KEY_ALL_WORK_IDX with llboss_death_flg
				// false.
				if ((app.selAsk != 0) || (GSYS.get_have_item_num(app,393,1) > 0) || (((GSYS.kakin_dat_get(app) + app.btl_shouhi_agp_num) >= KEY_ALL_WORK_IDX) && (app.llboss_death_flg ==false))) {
					snd_req_sub(app,KEY_DIR_10,1);
					// A nonzero q_active2 stops the menu draw at the bottom of this method.
					app.q_active2 = (short)(1 + app.selAsk);
					app.q_selAsk = 1;
					app.joyTrg &= -50177L;
					app.not_flip_cnt = 2;
				}
			}
			else if ((app.joyCnt&1L) != 0) {
				snd_req_sub(app,KEY_DIR_9,1);
				app.selAsk -=1;
				// The cursor wraps around, so moving up from row 0 lands on row 2.
				if (app.selAsk < 0) {
					app.selAsk = 2;
				}
			}
			else if ((app.joyCnt&8L) != 0) {
				snd_req_sub(app,KEY_DIR_9,1);
				app.selAsk +=1;
				if (app.selAsk >= 3) {
					app.selAsk = 0;
				}
			}
		}
	}
	else if ((app.efe_draw_flg&128) != 0) {
		// Retry first commits the pending btl_shouhi_agp_num through kakin_dat_add, then restores
		// the snapshot taken by btl_retry_data_init.
		if (app.selAsk == 1) {
			btl_end_fbx_mov_reset(app);
			if (app.btl_shouhi_agp_num != 0) {
				GSYS.kakin_dat_add(app,app.btl_shouhi_agp_num,1);
				GSYS.kakin_point_update(app);
				app.btl_shouhi_agp_num = 0;
			}
			btl_retry(app);
		}
		else if (app.selAsk == 0) {
			if ((GSYS.get_have_item_num(app,393,1) > 0) || ((GSYS.kakin_dat_get(app) + app.btl_shouhi_agp_num) >= KEY_ALL_WORK_IDX)) {
				if (app.llboss_death_flg ==false) {
					// Revive returns every leader at full HP, fills the tr gauge, clears the
					// wipeout flags and resumes the battle at btl_pha 5.
					app.gamPha = KEY_DIR_20;
					app.btl_pha = 5;
					btl_end_fbx_mov_reset(app);
					if (((app.btl_chr_flg2[app.btl_act_que_tbl[0]]&262144) != 0) || (app.two_active_flg)) {
						if (((app.action_two_flg[app.btl_act_que_tbl[0]]) ==false) && ((app.other_flg&KEY_DIR_2) == 0)) {
							app.action_two_flg[app.btl_act_que_tbl[0]] = true;
						}
					}
					for (i = 0;i < GSYS.leader_num_get(app);i++) {
						revival_set(app,i,100);		// full HP, back in the turn queue
						app.btl_chr_flg3[i] |= 128;
					}
					GSYS.tr_gauge_add(app,100,0,0);
					app.zenmetu_flg = false;
					app.battle_flg = true;
					app.battle_end_flg = false;
					app.scr_flg[KEY_DIR_24] = 0;
					if (japan) {
						btl_msg_log_set(app,"全回復で復活！！",string.Empty,60);
					}
					else {
						btl_msg_log_set(app,"Revived with full HP!",string.Empty,60);
					}
					app.btl_auto_flg = app.btl_auto_flg_keep = false;
					// One item 393 is used first, through scr_flg[654]. Without the item, 120 is
					// added as a negative pending amount, so later checks use kakin_dat_get minus
					// 120. For example, 300 stored leaves 180 available.
					if (GSYS.get_have_item_num(app,393,1) > 0) {
						app.scr_flg[654]--;
					}
					else {
						app.btl_shouhi_agp_num += -1*120;
					}
					bgm_stop(app);
					bgm_req(app,app.keep_bgm_no);
					analytics_send_idx_label_num(app,66,1,app.scr_hensu[317]);
					analytics_send_idx(app,60,1);
					
					
				}
			}
		}
		else {
			if (GSYS.btl_ad_show_type == 1) {
				ad_banner_request(app,0,0,0);
			}
			// The same escape test that chooses the row labels also chooses phase 5 or
			// KEY_DIR_ASTER here.
			if ((app.btl_esc_flg) || ((app.scr_hensu[276] != 0) && (app.scr_hensu[277] != 2))) {
				app.gamPha = 5;
			}
			else {
				app.gamPha = KEY_DIR_ASTER;
				btl_hp_hensu_set(app);
			}
			app.fade_cnt = 5;
			// Reloads the image sets and restarts the snow effect when map_op_del_flg was set
			// earlier.
			if (app.map_op_del_flg) {
				image_ptn_set_name_png(app,"set1",KEY_DIR_25,null,-1,KEY_DIR_11,KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app,"set",KEY_DIR_31,sys02_ptn,452,KEY_DIR_4,KEY_ALL_WORK_IDX);
				GSYS.app_image_load();
				app.map_op_del_flg = false;
				btl_snow_restart(app);
			}
			
			if (app.btl_shouhi_agp_num != 0) {
				GSYS.kakin_dat_add(app,app.btl_shouhi_agp_num,1);
				GSYS.kakin_point_update(app);
				app.btl_shouhi_agp_num = 0;
			}
		}
		
		// For retry and give-up, clears battle rewards and destroys the per-enemy and lboss effect
		// objects, setting res_unload_req_flg whenever something was destroyed.
		if (app.selAsk != 0) {
			app.skl_combo_draw_num=app.skl_combo_num =app.skl_combo_draw_num_sub=0;
			app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
			app.btl_get_exp = 0;
			app.btl_get_gold = 0;
			app.get_item_cnt = 0;
			
			
			for (i = 0;i < app.btl_chr_max;i++) {
				if (i >= app.btl_ply_max) {
					if (app.btl_efe_obj_id_emy[i-app.btl_ply_max]) {
						GameObject.Destroy(app.btl_efe_obj_id_emy[i-app.btl_ply_max]);
						app.btl_efe_obj_id_emy[i-app.btl_ply_max] = null;
						GSYS.res_unload_req_flg = 1;
						
					}
				}
			}
			if (app.lboss_gokou_id) {
				GameObject.Destroy(app.lboss_gokou_id);
				app.lboss_gokou_id = null;
				GSYS.res_unload_req_flg = 1;
				
			}
			if (app.lboss_gokou_id2) {
				GameObject.Destroy(app.lboss_gokou_id2);
				app.lboss_gokou_id2 = null;
				GSYS.res_unload_req_flg = 1;
			}
			
			
			efe_all_reset(0,0);
			
		}
		
		// Resetting efe_draw_flg makes the choice run only once.
		app.efe_draw_flg = 0;
	}


	// The rows start 82 pixels down and step 82 apart: boxes sit at y 249, 331 and 413, with text
	// at y 268, 350 and 432. The selected row is drawn in yellow.
	if (app.q_active2 == 0) {
		setFont(0,KEY_DIR_12);

		for(i = 0;i < 3;i++) {
			int col;
			int cmode;
			int cursor;

			col = 0;
			cursor = 8;
			cmode = 1;
			__setColor(app,0xFFFFFF);
			if (i == app.selAsk) {
				col = 3;
				cursor |= 16384;
				__setColor(app,0xFFFF00);
				setHutiColor(app,0);
				cmode |= 4;
			}
			if (i == 0) {
				// Because && binds tighter than ||, row 0 is greyed when neither the points nor
				// the item suffice, or whenever llboss_death_flg is set.
				if (((GSYS.kakin_dat_get(app)+app.btl_shouhi_agp_num) < KEY_ALL_WORK_IDX) && (GSYS.get_have_item_num(app,393,1) == 0) || (app.llboss_death_flg)) {
					if (i == app.selAsk) {
						cmode &= ~4;
					}
					__setColor(app,0x808080);
				}
			}
			app.sys_key_req_hosei_flg = 0;
			window_draw(app,80,174+i*82-7+82,800,65,cursor,col,100);
			GSYS.sys_key_req(14+i,80,184+i*82-9+82,800,KEY_DIR_MOVE,1,2);
			app.sys_key_req_hosei_flg = 1;
			if ((app.btl_esc_flg) || ((app.scr_hensu[276] != 0) && (app.scr_hensu[277] != 2))) {
				if (japan) {
					if ((GSYS.get_have_item_num(app,393,1) > 0) && (i == 0)) {
						drawString_sub(app,retry_str[3],480,186+i*82+82,cmode);
					}
					else {
						drawString_sub(app,retry_str[i],480,186+i*82+82,cmode);
					}
				}
				else {
					if ((GSYS.get_have_item_num(app,393,1) > 0) && (i == 0)) {
						drawString_sub(app,e_retry_str[3],480,186+i*82+82,cmode);
					}
					else {
						drawString_sub(app,e_retry_str[i],480,186+i*82+82,cmode);
					}
				}
			}
			else {
				if (japan) {
					if ((GSYS.get_have_item_num(app,393,1) > 0) && (i == 0)) {
						drawString_sub(app,retry_str2[3],480,186+i*82+82,cmode);
					}
					else {
						drawString_sub(app,retry_str2[i],480,186+i*82+82,cmode);
					}
				}
				else {
					if ((GSYS.get_have_item_num(app,393,1) > 0) && (i == 0)) {
						drawString_sub(app,e_retry_str2[3],480,186+i*82+82,cmode);
					}
					else {
						drawString_sub(app,e_retry_str2[i],480,186+i*82+82,cmode);
					}
				}
			}
		}
		setFont(0,KEY_DIR_10);
	}
}

/// <summary>
/// Snapshots scr_flg[0..1999], scr_hensu[0..4499] and scr_btl_field, which btl_retry later copies
/// back, and clears btl_retry_flg.
/// </summary>
void btl_retry_data_init(GameLib app) {
	int i;

	for(i = 0;i < 2000;i++) {
		app.mem_flg_btl[i] = app.scr_flg[i];
	}
	for(i = 0;i < 4500;i++) {
		app.mem_hensu_btl[i] = app.scr_hensu[i];
	}
	
	app.mem_scr_btl_field = app.scr_btl_field;

	app.btl_retry_flg = 0;

}
/// <summary>
/// Restores the snapshot, sets btl_retry_flg, and deletes objects 9–12 and textures 108–111.
/// Objects 126–129 are deleted too, except when shadows are in use and scr_hensu[317] is 166 or
/// 171.
/// </summary>
void btl_retry(GameLib app) {
	int i;
	
	for(i = 0;i < 2000;i++) {
		app.scr_flg[i] = app.mem_flg_btl[i];
	}
	for(i = 0;i < 4500;i++) {
		app.scr_hensu[i] = app.mem_hensu_btl[i];
	}
	app.gamPha = KEY_DIR_MOVE;
	app.scr_btl_field = app.mem_scr_btl_field;
	
	bgm_stop(app);
	app.btl_retry_flg = 1;
	for(i = 0;i < 4;i++) {
		deleteGameObjectRec(9+i);

		if (app.shadow_use_flg ==false) {
			deleteGameObjectRec(126+i);
		}
		else {
			if ((app.scr_hensu[317] != 166) && (app.scr_hensu[317] != 171)) {
				deleteGameObjectRec(126+i);			
			}
		}
		deleteTexRec(108+i);
	}

	gobj2d_tbl[1].transform.localScale=new Vector3(1.0f,1.0f,1.0f);
}
/// <summary>
/// Returns 1 if tag appears anywhere in the first 4000 entries of btl_tag_set_tbl.
/// </summary>
int tag_sel_chk(GameLib app,int tag) {
	int i;
	int ret;
	
	ret = 0;
	
	for (i = 0;i < 4000;i++) {
		if (app.btl_tag_set_tbl[i] == tag) {
			ret = 1;
			break;
		}
	}
	
	return ret;
}

/// <summary>
/// With time -1, returns 1 while any party member has a nonzero animation or a pending count on any
/// of the four tracks. With any other time, returns 1 when any track-0 animation equals time.
/// </summary>
int party_lvup_ani_end_chk(GameLib app,int time) {
	int i;
	int ret;
	
	ret = 0;
	
	for (i = 0;i < app.btl_ply_max;i++) {
		if (time == -1) {
			if ((app.lvup_ani[0][i] > 0) || (app.lvup_cnt[0][i] > 0) || (app.lvup_ani[1][i] > 0) || (app.lvup_cnt[1][i] > 0) ||
			 (app.lvup_ani[2][i] > 0) || (app.lvup_cnt[2][i] > 0) || (app.lvup_ani[3][i] > 0) || (app.lvup_cnt[3][i] > 0)) {
				ret = 1;
				break;
			}
		}
		else {
			if (app.lvup_ani[0][i] == time) {
				ret = 1;
				break;
			}
		}
	}
	
	return ret;
}

/// <summary>
/// Mode 0 returns 1 if any member gained a skill. Any other mode counts the members whose
/// get_skill_tbl_idx has reached now_get_skill_max.
/// </summary>
int party_skill_get_chk(GameLib app,int mode) {
	int i;
	int ret;
	
	ret = 0;
	
	if (mode == 0) {
		for (i = 0;i < app.btl_ply_max;i++) {
			if (now_get_skill_max(app,i) != 0) {
				ret = 1;
				break;
			}
		}
	}
	else {
		for (i = 0;i < app.btl_ply_max;i++) {
			if (app.get_skill_tbl_idx[i] >= now_get_skill_max(app,i)) {
				ret++;
			}
		}
		
	}
	
	return ret;
}

/// <summary>
/// Marks every move and rotate request slot empty with -1, and zeroes the float vectors or sets
/// them to identity.
/// </summary>
void mov_rol_req_reset(GameLib app) {
	int i;
	int j;
	
	for (i = 0;i < KEY_DIR_16;i++) {
		for (j = 0;j < 6;j++) {
			app.btl_chr_trans_req[i,j] = -1;
		}
		for (j = 0;j < 2;j++) {
			app.btl_chr_trans_reqf[i,j].x = 0.0f;
			app.btl_chr_trans_reqf[i,j].y = 0.0f;
			app.btl_chr_trans_reqf[i,j].z = 0.0f;
		}
	}
	
	for (i = 0;i < KEY_DIR_16;i++) {
		for (j = 0;j < 4;j++) {
			app.btl_chr_rotate_req[i,j] = -1;
		}
		for (j = 0;j < 2;j++) {
			app.btl_chr_rotate_reqf[i,j] = Quaternion.identity;
		}
	}
}

/// <summary>
/// Mode 0 caps at a fixed level 99. Modes 1–4 read the cap from scr_hensu[840+chr+(mode-1)*8]. For
/// example, mode 2 with chr 3 reads index 851; a cap of 40 and a lv of 40 give 1.
/// </summary>
int lv_up_cap_chk(GameLib app,int chr,int lv,int mode) {
	int ret = 0;
	
	if (mode != 0) {
		if (app.scr_hensu[840+chr+(mode-1)*8] <= lv) {
			ret = 1;
		}
	}
	else {
		if (lv >= 99) {
			ret = 1;
		}
	}
	
	return ret;
}

/// <summary>
/// Adds skill-level strength bpw to pow. Mode 0 adds pow*bpw/KEY_DIR_6, mode 1 adds bpw/2 and mode
/// 2 adds bpw/6. Mode 3 subtracts bpw percent, so pow 100 with bpw 50 gives 50, and it gives 0 once
/// bpw reaches 98. With chr -1 outside the zukan, pow comes back unchanged.
/// </summary>
int bskill_pw_get(GameLib app,int chr,int skl_idx,int pow,int mode) {
	int bpw=0;
	
	if ((chr != -1) || app.otomon_zukan_flg) {
		if ((chr != 6) && (app.otomon_zukan_flg == false)) {
			if ((skl_idx >= 72) && (skl_idx < 112)) {
				bpw = app.scr_hensu[1155+skl_idx-72];
			}
			else if (skl_idx < 72) {
				if (skl_idx < KEY_DIR_SHARP) {
					bpw = app.scr_hensu[3050+chr*KEY_DIR_SHARP+skl_idx];
				}
				else {
					// For joint skills, bpw is the average of the two participants' levels from
					// main_koudou_data; a companion participant contributes its own level instead.
					bpw = app.scr_hensu[3050+app.scr_hensu[1050+app.btl_chr_area[app.main_koudou_data[0,0]]]*KEY_DIR_SHARP+app.main_koudou_data[0,3]];
					if (app.scr_hensu[1050+app.btl_chr_area[app.main_koudou_data[1,0]]] != 6) {
						bpw += app.scr_hensu[3050+app.scr_hensu[1050+app.btl_chr_area[app.main_koudou_data[1,0]]]*KEY_DIR_SHARP+app.main_koudou_data[1,3]];
					}
					else {
						bpw += app.scr_hensu[3629+app.scr_hensu[249]];
					}
					bpw /= 2;
				}
			}
		}
		else {
			if (app.otomon_zukan_flg ==false) {
				bpw = app.scr_hensu[3629+app.scr_hensu[249]];
			}
			else {
				bpw = app.scr_hensu[3629+app.have_item_list[app.itemIdxKeep]];
			}
			// The companion value is capped at (scr_hensu[739]+1)/5. For example, 49 there caps it
			// at 10.
			if (bpw > ((app.scr_hensu[739]+1)/5)) {
				bpw = (app.scr_hensu[739]+1)/5;
			}
		}
		if (mode == 0) {
			pow += ((pow*bpw)/KEY_DIR_6);
		}
		else if (mode == 1) {
			pow += bpw/2;
		}
		else if (mode == 2) {
			pow += bpw/6;
		}
		else if (mode == 3) {
			pow -= ((pow*bpw)/100);
			if ((bpw+1) >= 99) {
				pow = 0;
			}
		}
	}

	return pow;
}
/// <summary>
/// Shared skills from 72 up use levels at 1155+ and exp at 1195+. Per-character skills below
/// KEY_DIR_SHARP use a stride of KEY_DIR_SHARP from 3050 and 3290. For joint skills, exp_base 0
/// only marks the skill as valid, and the exp goes to both participants by recursion. Skill types 9
/// and 11 gain nothing.
/// </summary>
void bskill_exp_add(GameLib app,int idx,int skl_idx) {
	int chr = app.scr_hensu[1050+app.btl_chr_area[idx]];
	int lvup_base;
	int exp_base;
	short num = 1;
	
	lvup_base = 3050;
	exp_base = -1;
	

	if (chr != 6) {

		if (skl_idx >= 72) {
			lvup_base = 1155 + (skl_idx - 72);
			exp_base = 1195 + (skl_idx - 72);
		}
		else if (skl_idx < KEY_DIR_SHARP) {
			lvup_base = 3050 + chr * KEY_DIR_SHARP + skl_idx;
			exp_base = 3290 + chr * KEY_DIR_SHARP + skl_idx;
		}
		else if ((skl_idx >= KEY_DIR_SHARP) && (skl_idx < 72)) {
			exp_base = 0;
		}
		


		if ((exp_base != -1) && (skill_data_tbl[skl_idx][2] != 11) && (skill_data_tbl[skl_idx][2] != 9)) {
			app.blvup_efe_req_flg = false;
			if ((skl_idx >= KEY_DIR_SHARP) && (skl_idx < 72)) {
				bskill_exp_add(app,app.main_koudou_data[0,0],app.main_koudou_data[0,3]);
				bskill_exp_add(app,app.main_koudou_data[1,0],app.main_koudou_data[1,3]);
			}
			else if ((app.scr_hensu[lvup_base]+1) < 99) {
				if (GSYS.get_have_item_num(app,387,1) > 0) {
					// Each held item 387 adds one more point, and debBSklExpFlg multiplies the
					// total. For example, two items with the flag at 0 give 3.
					num += (short)(num*GSYS.get_have_item_num(app,387,1));
				}
				app.scr_hensu[exp_base] += (short)(num*(app.debBSklExpFlg+1));
				
				// Several levels can be gained in one call, but only the first plays the effect: a
				// 3D effect during btl_pha 4 of a battle, otherwise a 2D sprite. Exp is zeroed
				// once the stored level plus one reaches 99.
				while(skl_next_exp_tbl[skl_idx] <= app.scr_hensu[exp_base]) {
					app.scr_hensu[exp_base] -= skl_next_exp_tbl[skl_idx];
					app.scr_hensu[lvup_base] += 1;
					if (app.blvup_efe_req_flg ==false) {
						app.blvup_efe_req_flg = true;
						if ((app.battle_flg) && (app.btl_pha == 4)) {
							efe_pos_set(app,idx,0);
							effect_request2(197,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],0,0,1.0f,new Vector3(0,0,0),new Vector3(0,0,0));
						}
						else {
							GSYS.draw_2d_req_init(app);
							GSYS.draw_2d_req(app,87,500+GSYS.screen_ofx,490+GSYS.screen_ofy);
						}
					}
					
					if ((app.scr_hensu[lvup_base]+1) >= 99) {
						app.scr_hensu[exp_base] = 0;
						break;
					}
				}
			}
		}
	}
}
/// <summary>
/// Mode 2 takes idx as a character number; other modes map a battle slot to one. Every skill in the
/// weapon type's range whose required level (column 6) is at most the current level plus one has
/// bit i+1 set at 602+chr*KEY_DIR_1. Mode 0 also appends the skill to btl_get_skill[idx], up to
/// KEY_DIR_16 entries.
/// </summary>
void bskill_master_chk(GameLib app,int idx,int mode) {
	int i;
	int chr;
	int get_idx;
	
	if (mode == 2) {
		chr = idx;
	}
	else {
		chr = app.scr_hensu[1050+app.btl_chr_area[idx]];
	}
	
	if (chr != 6) {
		int wep_type = get_wep_type(app,chr,0);
		
		for (i = skl_start_tbl[4+wep_type];i < (skl_start_tbl[4+wep_type]+skl_max_tbl[4+wep_type]);i++) {
			if (((app.scr_hensu[738+chr]+1) >= skill_data_tbl[i][6]) && (GSYS.sint_bit_get(app,app.scr_hensu,602+chr*KEY_DIR_1,KEY_DIR_1,i+1) == 0)) {
				GSYS.sint_bit_set(app,app.scr_hensu,602+chr*KEY_DIR_1,KEY_DIR_1,i+1,1);
				if (mode == 0) {
					get_idx = now_get_skill_max(app,idx);
					if (get_idx < KEY_DIR_16) {
						app.btl_get_skill[idx][get_idx] = (short)(i+1);
					}
				}
			}
		}
	}
	
}

/// <summary>
/// cnt is the number of levels already pending. While the exp at 426+chr+h_zoku*8 covers
/// ply_next_skill_lv[level+cnt], that cost is subtracted and cnt grows; the method returns the new
/// cnt. For example, at level 10 with exp 250 and costs of 100 and 120, exp becomes 30 and cnt
/// becomes 2 (if the next cost is over 30). Exp is zeroed at level 99 or at the mode's cap.
/// </summary>
int magic_lv_up_chk(GameLib app,int chr,int h_zoku,int cnt,int mode) {
	while(app.scr_hensu[426+chr+h_zoku*8] >= ply_next_skill_lv[app.scr_hensu[896+chr+h_zoku*8]+cnt]) {
		if (((app.scr_hensu[896+chr+h_zoku*8]+cnt+1) >= 99) || (lv_up_cap_chk(app,chr,app.scr_hensu[896+chr+h_zoku*8]+cnt+1,mode) != 0)) {
			app.scr_hensu[426+chr+h_zoku*8] = 0;
			break;
		}
		app.scr_hensu[426+chr+h_zoku*8] -= ply_next_skill_lv[app.scr_hensu[896+chr+h_zoku*8]+cnt];
		cnt ++;
		if (((app.scr_hensu[896+chr+h_zoku*8]+cnt+1) >= 99) || (lv_up_cap_chk(app,chr,app.scr_hensu[896+chr+h_zoku*8]+cnt+1,mode) != 0)) {
			app.scr_hensu[426+chr+h_zoku*8] = 0;
			break;
		}
	}
	
	return cnt;
}

/// <summary>
/// Sums jewel bonuses for element row zoku plus row 3, which applies to every element. Column 1
/// counts below level 99, and column 0 only below KEY_DIR_ANA_ALL. The result is 0 from level 99
/// up.
/// </summary>
int zoku_exp_get(GameLib app,int chr,int zoku,int lv) {
	int [,] idx_table = new int[4,2]{
		{250,251},
		{252,253},
		{254,255},
		{257,258}
	};
	int r = 0;

	if (lv < 99) {
		
		r += chk_jewel_set(app,chr,idx_table[zoku,1],0)+chk_jewel_set(app,chr,idx_table[3,1],0);
			
		if (lv < (KEY_DIR_ANA_ALL)) {
			r += chk_jewel_set(app,chr,idx_table[zoku,0],0)+chk_jewel_set(app,chr,idx_table[3,0],0);
		}
	}
	
	return r;
}

/// <summary>
/// Compacts the character's element entries at 864+i+chr*4 that are not -1. hensu holds the element
/// value, and hensu_tbl holds slot 0–3, which is both the lvup_cnt track and the cap mode. Each of
/// the num rounds gives every element zoku_exp_get, plus 1 on slot 0, and then adds the levels
/// reported by magic_lv_up_chk.
/// </summary>
void skl_point_dat_set(GameLib app,int idx,int num) {
	int i;
	int j;
	int l;
	int chr;
	int chr_cnt=0;
	int [] hensu = new int[4]{-1,-1,-1,-1};
	int [] hensu_tbl = new int[4]{0,1,2,3};
	int [] h_zoku = new int[4]{864,865,866,867};
	
	chr = app.scr_hensu[1050+app.btl_chr_area[idx]];
	
	if ((btl_chr_hp_get(app,idx) > 0) && ((app.btl_chr_flg[idx]&524288) == 0) && (chr != 6)) {
		for (i = 0;i < 4;i++) {
			hensu[i] = -1;
			if (app.scr_hensu[h_zoku[i]+chr*4] != -1) {
				hensu_tbl[chr_cnt] = i;
				hensu[chr_cnt++] = app.scr_hensu[h_zoku[i]+chr*4];
			}
		}
		
		
		for (i = 0;i < num;i++) {
			for (j = 0;j < chr_cnt;j++) {
				if (hensu[j] != -1) {
					l = app.lvup_cnt[hensu_tbl[j]][idx];
					if (lv_up_cap_chk(app,chr,app.scr_hensu[896+chr+hensu[j]*8]+1+l,hensu_tbl[j]) == 0) {
						int h_dat = zoku_exp_get(app,chr,hensu[j],app.scr_hensu[896+chr+hensu[j]*8]+1+l);
						
						if (hensu_tbl[j] == 0) {
							h_dat ++;
						}
						
						app.scr_hensu[426+chr+hensu[j]*8] += (short)h_dat;
					
						app.lvup_cnt[hensu_tbl[j]][idx] += (sbyte)(magic_lv_up_chk(app,chr,hensu[j],l,hensu_tbl[j])-l);
					}
				}
			}
		}
	}
}
/// <summary>
/// Remaining exp is kept as a two-slot int at 746+chr*2. num is subtracted, and each time the value
/// is zero or below, one level is counted and the next cost is added. Levels below 98 use
/// ply_next_lv; higher ones use ply_next_lv2 per band of 100, clamped to the table. Levels stop at
/// 998. Total exp at 808+chr*2 is capped at 999999999. Returns the levels gained in this call.
/// </summary>
int exp_dat_set(GameLib app,int i,int num) {
	int chr;
	int ans2 = 0;
	
	chr = app.scr_hensu[1050+app.btl_chr_area[i]];
	
	if ((btl_chr_hp_get(app,i) > 0) && ((app.btl_chr_flg[i]&524288) == 0) && (chr != 6)) {
		GSYS.sint_add(app,app.scr_hensu,746+chr*2,-1*num);
		while(GSYS.sint_get(app,app.scr_hensu,746+chr*2) <= 0) {
			if ((app.scr_hensu[738+chr]+app.lvup_cnt[0][i]) >= 998) {
				GSYS.sint_set(app,app.scr_hensu,746+chr*2,0);
				break;
			}
			app.lvup_cnt[0][i] ++;
			if ((app.scr_hensu[738+chr]+app.lvup_cnt[0][i]) < 98) {
				GSYS.sint_add(app,app.scr_hensu,746+chr*2,ply_next_lv[app.scr_hensu[738+chr]+app.lvup_cnt[0][i]]);
			}
			else {
				// For example, level 250 gives (250-99)/100 = 1, so the cost comes from
				// ply_next_lv2[1].
				int hosei_idx = (int)(app.scr_hensu[738+chr]+app.lvup_cnt[0][i]-99)/100;
				if (hosei_idx < 0) {
					hosei_idx = 0;
				}
				else if (hosei_idx >= ply_next_lv2.Length) {
					hosei_idx = ply_next_lv2.Length-1;
				}
				GSYS.sint_add(app,app.scr_hensu,746+chr*2,ply_next_lv2[hosei_idx]);
			}
			ans2++;
		}
		
		GSYS.sint_add(app,app.scr_hensu,808+chr*2,num);
		if (GSYS.sint_get(app,app.scr_hensu,808+chr*2) > 999999999) {
			GSYS.sint_set(app,app.scr_hensu,808+chr*2,999999999);
		}
	}
	return ans2;
}
/// <summary>
/// Each held item 388 gives 1 exp to every companion up to KEY_DIR_24, levelling the stored value
/// directly to at most 98. The active companion (scr_hensu[249]) is skipped while it is in
/// formation. When in formation and alive, it instead receives num plus the item count as pending
/// levels in lvup_cnt[0][tidx].
/// </summary>
void otomo_exp_dat_set(GameLib app,int num) {
	int tairetu_no,tidx;
	int i;
	
	tairetu_no = btl_tairetu_idx_get2(app,6);
	if (GSYS.get_have_item_num(app,388,1) != 0) {
		int otomo_item_num = GSYS.get_have_item_num(app,388,1);
		
		for (i = 0;i < KEY_DIR_24;i++) {
			if ((app.scr_hensu[249] != i) || (tairetu_no == -1)) {
				if ((app.scr_hensu[3629+i]+1) < 99) {
					app.scr_hensu[3667+i] -= (short)otomo_item_num;
					while (app.scr_hensu[3667+i] <= 0) {
						if ((app.scr_hensu[3629+i]) >= 98) {
							app.scr_hensu[3667+i] = 0;
							break;
						}
						app.scr_hensu[3629+i] ++;
						if (app.scr_hensu[3629+i] < 98) {
							app.scr_hensu[3667+i] += (short)otomon_next_lv[app.scr_hensu[3629+i]];
						}
					}
				}
			}
		}
	}
	if (tairetu_no != -1) {
		tidx = btl_tidx_get(app,6);
		
		num += GSYS.get_have_item_num(app,388,1);
		if ((btl_chr_hp_get(app,tidx) > 0) && ((app.scr_hensu[3629+app.scr_hensu[249]]+1) < 99)) {
			app.scr_hensu[3667+app.scr_hensu[249]] -= (short)num;
			while (app.scr_hensu[3667+app.scr_hensu[249]] <= 0) {
				if ((app.scr_hensu[3629+app.scr_hensu[249]]+app.lvup_cnt[0][tidx]) >= 98) {
					app.scr_hensu[3667+app.scr_hensu[249]] = 0;
					break;
				}
				app.lvup_cnt[0][tidx] ++;
				if ((app.scr_hensu[3629+app.scr_hensu[249]]+app.lvup_cnt[0][tidx]) < 98) {
					app.scr_hensu[3667+app.scr_hensu[249]] += (short)otomon_next_lv[app.scr_hensu[3629+app.scr_hensu[249]]+app.lvup_cnt[0][tidx]];
				}
			}
		}
	}
}
}
