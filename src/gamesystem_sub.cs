/*
 * Battle helpers that work on the shared GameLib state passed in as app. They decide counters and
 * follow-up attacks, fill the target table, pick cursor positions, count living characters, tick
 * queued sounds, clamp damage and split numbers into digits for drawing. Target building goes
 * through btl_target_set_sub, which writes one index into the first -1 slot of btl_tag_set_tbl.
 * skl_target_set_sub turns a range code into repeated calls to it. btl_target_reset refills the
 * table with -1, so it must run before a new list is built or old entries stay in front. Indices
 * below btl_ply_max are players, and those from btl_ply_max up to btl_chr_max are enemies.
 */
using UnityEngine;

using UnityEngine.UI;

public partial class gameSystem {

	
	
	
	/// <summary>
	/// Runs after a hit on idx. While idx is alive it may start a counter by idx against the acting
	/// character btl_act_que_tbl[0]. If idx is down or carries flag 0x20000, it may start a
	/// follow-up attack instead. Bit 8 of other_flg marks a counter in progress: it blocks a second
	/// counter and is cleared again when a follow-up is prepared.
	/// </summary>
	void btl_tuigeki_chk(GameLib app , int idx){
		int j = 0;
		int dat;
		// プレイヤー反撃判定
		if(app.btl_chr_hp[idx] > 0 && (app.other_flg & KEY_DIR_2) == 0){
			// Any one of four sources allows a counter: flag 2048, equipment effect 77, status bit
			// 65536 or flag 1048576.
			if((app.btl_chr_flg[idx] & 2048) != 0 || soubi_kouka_chk_sub(app , idx , 77 , 1) != 0 || (app.btl_chr_stat[idx] & 65536) != 0 || (app.btl_chr_flg[idx] & 1048576) != 0){
				if((app.other_flg & 8) == 0 && btl_vector_flg_chk(app , idx) == 0 && btl_stat_chk(app , idx , 9472) == 0){
					// The counter starts with a clean combo count and damage total and switches to
					// phase 4. It saves the current target in keep_Target so the follow-up branch
					// can return to it.
					app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
					app.btl_total_dam2 = 0;
					app.btl_pha = 4;
					app.other_flg |= 8;
					app.keep_Target = app.Attack_Target;
					app.btl_act_chr_idx = app.Attack_Target;
					app.btl_com_dat = 1;
					
					app.moji_time = 12;
					// Hit flags are worked out per enemy so the effect loop below knows whom to
					// animate. Range code 1 tests every enemy passing zen_tag_chk. Code 0 tests
					// those whose column (area-6)%3 matches the acting character's, so areas 7 and
					// 10 both give column 1. Code 2 tests those sharing its btl_chr_pos. With no
					// range change only the acting character is tested.
					if(atk_hani_chg_soubi_chk(app , idx , 1) != 0){
						for(j = app.btl_ply_max ; j < app.btl_chr_max ; j++){
							app.nor_atk_hit_flg[j] = false;
							if(zen_tag_chk(app , j) != 0){
								atk_hit_chk(app , idx , j , 1);
								app.nor_atk_hit_flg[j] = app.attack_hit_flg;
							}
						}
					}
					else if(atk_hani_chg_soubi_chk(app , idx , 0) != 0){
						for(j = app.btl_ply_max ; j < app.btl_chr_max ; j++){
							app.nor_atk_hit_flg[j] = false;
							if(((app.btl_chr_area[(short)app.btl_act_que_tbl[0]] - 6) % 3) == ((app.btl_chr_area[j] - 6) % 3) && zen_tag_chk(app , j) != 0){
								atk_hit_chk(app , idx , j , 1);
								app.nor_atk_hit_flg[j] = app.attack_hit_flg;
							}
						}
					}
					else if(atk_hani_chg_soubi_chk(app , idx , 2) != 0){
						for(j = app.btl_ply_max ; j < app.btl_chr_max ; j++){
							app.nor_atk_hit_flg[j] = false;
							if(app.btl_chr_pos[j] == app.btl_chr_pos[(short)app.btl_act_que_tbl[0]] && zen_tag_chk(app , j) != 0){
								atk_hit_chk(app , idx , j , 1);
								app.nor_atk_hit_flg[j] = app.attack_hit_flg;
							}
						}
					}
					else{
						atk_hit_chk(app , idx , (short)app.btl_act_que_tbl[0] , 1);
						app.nor_atk_hit_flg[(short)app.btl_act_que_tbl[0]] = app.attack_hit_flg;
					}
					
					// Auto battle keeps the same start time but sets btlaniTime to 8.
					app.startbtlaniTime = app.btlaniTime = KEY_DIR_2;
					app.atk_btl_wait = 0;
					if(app.btl_auto_flg == true){
						app.startbtlaniTime = KEY_DIR_2;
						app.btlaniTime = 8;
						app.atk_btl_wait = 0;
					}
					// Player counters set flag 2 and spawn a hit effect. With a changed range the
					// effect goes to each enemy whose hit flag is set, and battle_efe_idx keeps
					// the last one. They then log the counter text and queue animations 42, 43 and
					// the object's own type from cobj_ani_type.
					if(idx < app.btl_ply_max){
						app.btl_chr_flg[idx] |= 2;
						app.btl_effect = KEY_DIR_SC_DN;
						if(atk_hani_chg_soubi_chk(app , idx , -1) != 0){
							for(j = app.btl_ply_max ; j < app.btl_chr_max ; j++){
								if(app.nor_atk_hit_flg[j] == true){
									app.battle_efe_idx = (short)btl_nor_atk_efe_set(app , idx , j + 1 , 0);
								}
							}
						}
						else{
							app.battle_efe_idx = (short)btl_nor_atk_efe_set(app , idx , app.btl_act_que_tbl[0] + 1 , 0);
						}
						app.btl_keep_sp = app.btl_chr_sp_write[idx];
						string t00;
						if(japan){
							t00 = string.Format("{0}の" , get_chr_name(app , app.scr_hensu[1050 + app.btl_chr_area[idx]]));
							btl_msg_log_set(app , t00 , "カウンター！" , KEY_DIR_26);
						}else{
							t00 = string.Format("{0} " , get_chr_name(app , app.scr_hensu[1050 + app.btl_chr_area[idx]]));
							btl_msg_log_set(app , t00 , "countered!" , KEY_DIR_26);
						}
						app.act_chr_idx = (short)idx;
						app.non_pos_reset_flg = false;
						dat = cobj_ani_type[app.scr_hensu[1050 + app.btl_chr_area[idx]]];
						
						btl_animation_req2(app , (short)app.scr_hensu[1050 + app.btl_chr_area[idx]] , 42 , 0 , 0 , 0);	
						btl_animation_req2(app , (short)app.scr_hensu[1050 + app.btl_chr_area[idx]] , 43 , 0 , 0 , 6);
						btl_animation_req2(app , (short)app.scr_hensu[1050 + app.btl_chr_area[idx]] , dat , 0 , 0 , KEY_DIR_6);
					}
					else{
						// Enemy counters clear flag 2 on the acting character and use a shorter
						// enemy timer: 4, or 2 under auto battle.
						app.btl_effect = KEY_DIR_6;
						app.btl_chr_flg[(short)app.btl_act_que_tbl[0]] &= ~2;
						app.btlemyTime = 4;
						if(app.btl_auto_flg == true){
							app.btlemyTime = 2;
						}
						app.battle_efe_idx = (short)btl_nor_atk_efe_set(app , idx , app.btl_act_que_tbl[0] + 1 , 0);
						string t01;
						if(japan){
							t01 = string.Format("{0}の" , emy_name_get(app , idx));
							btl_msg_log_set(app , t01 , "カウンター！" , KEY_DIR_26);
						}else{
							t01 = string.Format("{0} " , emy_name_get(app , idx));
							btl_msg_log_set(app , t01 , "countered!" , KEY_DIR_26);
						}	
						app.act_chr_idx = (short)idx;
						
					}
					// Records who countered. Returning here skips the follow-up check for this
					// hit.
					app.btl_counter_use_idx = (short)idx;
					// 反撃発動
					return;
				}
			}
		}
		if(app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 0x00020000) != 0){
			// The follow-up chance is a percentage: srnd modulo 100 must fall below datk_rand_get
			// for the acting character, so a value of 30 lets rolls 0 to 29 pass.
			if((app.other_flg & KEY_DIR_SHARP) == 0 && (srnd(app) % 100) < datk_rand_get(app , (short)app.btl_act_que_tbl[0])){
				// dat counts living enemies minus opened treasure boxes. Boxes with enemy numbers
				// 220 to 225 are subtracted only while their btl_chr_agl is 0. For example, three
				// living enemies and one opened box numbered 221 with agility 5 leave dat at 3.
				dat = living_chr_get(app , 1);
				if(app.kibako_open_flg == true){
					for(j = app.btl_ply_max ; j < app.btl_chr_max ; j++){
						if(app.kibako_open_chr_flg[j - app.btl_ply_max] == true){
							if(app.btl_emy_no[j - app.btl_ply_max] >= 220 && app.btl_emy_no[j - app.btl_ply_max] < 226){
								if(app.btl_chr_agl[j] == 0){
									dat--;
								}
							}
							else{
								dat--;
							}
						}
					}
				}
				// With dat at 0 no follow-up is prepared and the method just returns.
				if(dat != 0){
					// Characters saved in tuigeki_tag_keep, or idx when none were saved, get alpha
					// and scale requests with value 42 that double scale component 1. The saved
					// list is then emptied.
					if(app.tuigeki_tag_keep_idx != 0){
						for(j = 0 ; j < app.tuigeki_tag_keep_idx ; j++){
							btl_chr_alpha_req_set(app , (short)app.tuigeki_tag_keep[j] , 0 , 42 , 0);
							btl_chr_scale_req_set2(app , (short)app.tuigeki_tag_keep[j] , 0 , app.btl_chr_scale[(short)app.tuigeki_tag_keep[j] , 1] * 2 , app.btl_chr_scale[(short)app.tuigeki_tag_keep[j] , 2] , 42 , 0);
						}
					}
					else{
						btl_chr_alpha_req_set(app , (short)idx , 0 , 42 , 0);
						btl_chr_scale_req_set2(app , (short)idx , 0 , app.btl_chr_scale[(short)idx , 1] * 2 , app.btl_chr_scale[(short)idx , 2] , 42 , 0);
					}
					app.tuigeki_tag_keep_idx = 0;
					app.btl_chr_flg3[idx] |= KEY_DIR_18;
					// Damage, overkill and combo buffers are cleared for every character so the
					// follow-up carries no earlier totals.
					for(j = 0 ; j < app.btl_chr_max ; j++){
						app.dam_keep_tbl[j] = 0;
						app.over_kill_num[j] = 0;
						app.renkei_atk_chr_idx[j] = 0;
						app.btl_chr_flg2[j] &= ~0x00080000;
					}
					app.other_flg |= KEY_DIR_18;
					app.other_flg &= ~0x00000008;
					app.atk_tuigeki_flg = false;
					// From here idx is the target saved when the counter began, if one was saved.
					// keep_Target then goes back to -1.
					if(app.keep_Target != -1){
						idx = app.keep_Target;
					}
					app.atk_btl_wait = 0;
					app.damage_wait = 0;
					app.keep_Target = -1;
					// 追撃準備
					// 死亡チェック
					if(app.btl_chr_hp[idx] <= 0 || (app.btl_chr_flg[idx] & 0x00020000) != 0){
						// 攻撃して倒れたときに出るメッセージ
						item_kouka_msg_set(app , (short)app.kouka_hatudou_soubi , 0);
						// When that target is a player, Attack_Target becomes selUse. When it is
						// an enemy, it becomes selUse offset by btl_ply_max, and commands 3 and
						// then 7 are queued for the acting character, leaving selBtl at 7 and
						// opening a one-step combo. Both sides then set the attack distance and
						// normal target.
						if(idx < app.btl_ply_max){
							fast_tag_set(app , 0);
							app.Attack_Target = (short)app.selUse;											// 選択していたキャラ
							btl_attack_dat_set(app);												// 攻撃の距離の設定
							app.Attack_Target = (short)nor_atk_tag_set(app , app.btl_act_que_tbl[0] , app.Attack_Target);	// 攻撃のターゲットの設定
						}
						else{
							fast_tag_set(app , 1);
							app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
							app.koudou_nyuuryoku_idx = 0;
							app.selBtl = 3;
							
							btl_main_char_cmd_keep(app , app.btl_act_que_tbl[0] , app.selBtl , 0 , (short)(app.selUse + app.btl_ply_max));
							app.selBtl = 7;
							btl_main_char_cmd_keep(app , app.btl_act_que_tbl[0] , app.selBtl , 0 , (short)(app.selUse + app.btl_ply_max));
							
							
							if(app.selBtl == 7){
								app.bcombo_ply_flg = true;
								app.bcombo_num_idx = 0;
								app.bcombo_num_max = 1;
								app.tuigeki_set_flg = true;
							}
							btl_attack_dat_set(app);												// 攻撃の距離の設定
							app.Attack_Target = (short)nor_atk_tag_set(app , app.btl_act_que_tbl[0] , app.Attack_Target);	// 攻撃のターゲットの設定
							
						}
						return;
					}
				}
			}
			return;
		}
	}
	
	/// <summary>
	/// Mode 0 adds the target without drawing a reflection effect.
	/// </summary>
	short btl_target_set(GameLib app , int idx){
		return btl_target_set_sub(app , idx , 0);
	}
	
	/// <summary>
	/// Stores idx in the first free (-1) slot of the 4000-entry target table and returns the index
	/// actually stored. Outside phases 6, 7 and KEY_DIR_8, a reflecting target other than the
	/// acting character sends the entry back to the acting character and adds 10 to reflect_cnt.
	/// When mode is nonzero it also plays effect 438 for a player or 439 for an enemy. If every
	/// slot is taken nothing is stored and idx comes back unchanged.
	/// </summary>
	short btl_target_set_sub(GameLib app , int idx , int mode){
		int i;
		bool ref_chk = false;
		
		// An enemy targeted by a player's action sets emy_attack_flg. btl_target_reset clears it
		// again except in phase 5.
		if(idx >= app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max){
			app.emy_attack_flg = true;
		}
		for(i = 0 ; i < 4000 ; i++){
			if(app.btl_tag_set_tbl[i] == -1){
				if(app.btl_pha != 7 && app.btl_pha != 6 && app.btl_pha != KEY_DIR_8){
					// "魔法反射"状態を反映させる
					if(idx != app.btl_act_que_tbl[0] && reflect_chk(app , idx) != 0){
						if(mode != 0){
							efe_pos_set(app , idx , 0);
							if(idx < app.btl_ply_max){
								effect_request(438 , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , idx + 1 , 0 , btl_efe_size_get(app , idx) , tag_pos_vec_get(app , idx) , tag_pos_vec_get(app , idx));
							}
							else{
								effect_request(439 , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] , idx + 1 , 0 , btl_efe_size_get(app , idx) , tag_pos_vec_get(app , idx) , tag_pos_vec_get(app , idx));
							}
						}
						app.btl_ref_draw_time[idx] = 6;
						idx = app.btl_act_que_tbl[0];
						app.reflect_cnt += 10;
						ref_chk = true;
					}
				}
				app.btl_tag_set_tbl[i] = (short)idx;				// ***** ターゲットをセットする
				// tag_set_idx_max stays one past the highest slot filled, so after three entries
				// it is 3.
				if(app.tag_set_idx_max < (i + 1)){					// ターゲットの数 + 1が多かったら
					app.tag_set_idx_max = (short)(i + 1);					// 更新する
				}
				// top_tag_idx keeps the entry with the lowest column (area-6)%3 seen so far; on a
				// tie the earlier entry stays.
				if(app.top_tag_idx == -1 || ((app.btl_chr_area[idx] - 6) % 3) < ((app.btl_chr_area[(short)app.top_tag_idx] - 6) % 3)){
					app.top_tag_idx = (sbyte)idx;
				}
				// For front/back targeting of an entry that was not reflected and sits in area 0
				// to 2, the character in area+3 is added too. A recursive call places it in the
				// next free slot. For example, area 1 also pulls in the occupant of area 4 when
				// scr_hensu[1054] is not -1.
				if(ref_chk == false && btl_target_mode(app , idx , app.skillIdxSta) == 1){			// "前列/後列"モードだったら
					if(app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1){					// 一番前にいなかったら
						// 一番前のキャラクターのターゲット情報をセットする
						btl_target_set_sub(app , btl_area_chr_get(app , app.btl_chr_area[idx] + 3) , mode);	
					}
				}
				break;
			}
		}
		return (short)idx;
	}
	
	void btl_target_reset(GameLib app){
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		if(app.btl_pha != 5){
			app.emy_attack_flg = false;
		}
		for(int i = 0 ; i < 4000 ; i++){
			app.btl_tag_set_tbl[i] = -1;
		}
		app.tag_set_idx_max = 0;
		app.top_tag_idx = -1;
	}
	
	void skl_target_set(GameLib app , int idx , int tag){
		skl_target_set_sub(app , idx , tag , 0);
	}
	
	/// <summary>
	/// Turns the range code tag into calls to btl_target_set_sub. dam to dam_max is the side of
	/// idx: enemies from btl_ply_max to btl_chr_max, or players from 0 up to leader_num_get.
	/// </summary>
	void skl_target_set_sub(GameLib app , int idx , int tag , int mode){
		int i;
		int j = 0;
		
		int dam = 0;
		int dam_max = app.btl_ply_max;
		
		if(idx >= app.btl_ply_max){
			dam = app.btl_ply_max;
			dam_max = app.btl_chr_max;
		}
		else{
			dam = 0;
			dam_max = leader_num_get(app);
		}
		
		// 敵単体攻撃があたりはずれの変更
		if(app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max){
			// A player's normal attack ignores tag and takes its range from equipment: 0 single,
			// KEY_DIR_SC_UP whole side, 7 row, 10 column. An actor with flag 2097152 in phase 6 or
			// 7 is reduced to a single target.
			tag = 0;
			if(atk_hani_chg_soubi_chk(app , app.btl_act_que_tbl[0] , 1) != 0){
				tag = KEY_DIR_SC_UP;
			}
			else if(atk_hani_chg_soubi_chk(app , app.btl_act_que_tbl[0] , 0) != 0){
				tag = 7;
			}
			else if(atk_hani_chg_soubi_chk(app , app.btl_act_que_tbl[0] , 2) != 0){
				tag = 10;
			}
		}
		else if((app.btl_chr_flg[(short)app.btl_act_que_tbl[0]] & 2097152) != 0){
			if(app.btl_pha == 7 || app.btl_pha == 6){
				tag = 0;
			}
		}
		switch(tag){
			case 0:
			case 2:
			case 5:
			case 1:
				// Codes 0, 1, 2 and 5 add only idx.
				btl_target_set_sub(app , idx , mode);
				break;
			case 14:
			case KEY_DIR_1:
				// Codes 14 and KEY_DIR_1 walk every character on both sides.
				for(i = 0 ; i < app.btl_chr_max ; i++){
					if(zen_tag_chk(app , i) != 0){
						btl_target_set_sub(app , i , mode);
					}
				}
				break;
			case KEY_DIR_SC_UP:
			case KEY_DIR_SC_DN:
			default:
				// Codes not matched by a case and below KEY_DIR_SC_UP add nothing. Higher codes
				// add every character on the side of idx that passes zen_tag_chk.
				if(tag < KEY_DIR_SC_UP){
					break;
				}
				if(skill_data_tbl[app.skillIdxSta][2] >= 10){
					if(idx < app.btl_ply_max){
						dam = 0;
						dam_max = leader_num_get(app);
					}else{
						dam = app.btl_ply_max;
						dam_max = app.btl_chr_max;
					}
				}
				for(i = dam ; i < dam_max ; i++){
					if(zen_tag_chk(app , i) != 0){
						btl_target_set_sub(app , i , mode);
					}
				}
				break;
			case 10:
			case 11:
				for(i = dam ; i < dam_max ; i++){
					// Column members share btl_chr_pos with idx, have size 2, or have size 4 with
					// (area+3-6)/3 equal to the target's row (area-6)/3. For example, a size-4
					// character in area 7 gives (7+3-6)/3 = 1 and matches a target in area 9.
					if(app.btl_chr_pos[idx] == app.btl_chr_pos[i] || app.btl_chr_size[i] == 2 || (app.btl_chr_size[i] == 4 && (((app.btl_chr_area[i] + 3) - 6) / 3) == ((app.btl_chr_area[idx] - 6) / 3))){
						if(zen_tag_chk(app , i) != 0){
							btl_target_set_sub(app , i , mode);
						}
					}
				}
				break;
			case 7:
			case 8:
				// Row ranges aimed at a player shrink to that player alone.
				if(idx < app.btl_ply_max){
					btl_target_set_sub(app , idx , mode);
				}
				else if(tag == 7 || tag == 8){
					for(i = dam ; i < dam_max ; i++){
						// For enemies, j is the target's column. Members of that column match, and
						// so does a size-3 character one column lower. A target in area 8 (column
						// 2) therefore also takes a size-3 enemy in area 7 (column 1).
						j = (app.btl_chr_area[idx] - 6) % 3;
						if(j == ((app.btl_chr_area[i] - 6) % 3) || (j != 0 && (j - 1) == ((app.btl_chr_area[i] - 6) % 3) && app.btl_chr_size[i] == 3)){
							if(zen_tag_chk(app , i) != 0){
								btl_target_set_sub(app , i , mode);
							}
						}
					}
				}
				break;
			case 4:
			case 6:
				for(i = dam ; i < dam_max ; i++){
					// Front row means btl_chr_pos 0 or size 2, alive, with none of the flag bits
					// 0x01080000, and not the opened treasure box.
					if(app.btl_chr_pos[i] == 0 || app.btl_chr_size[i] == 2){
						if(app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x01080000) == 0){
							if(app.kibako_open_flg == false || app.kibako_idx != i){
								btl_target_set_sub(app , i , mode);
							}
						}
					}
				}
				break;
		}
	}
	
	/// <summary>
	/// Mode 0 sets the status bits and, for an enemy, restarts its status icon timer at 80. Any
	/// other mode clears them.
	/// </summary>
	void btl_stat_flg_set(GameLib app , int idx , int flg , int mode){
		if(mode == 0){
			app.btl_chr_stat[idx] |= flg;
			if(idx >= app.btl_ply_max){
				app.stat_icon_draw_time[idx - app.btl_ply_max] = 80;
			}
		}
		else{
			app.btl_chr_stat[idx] &= ~flg;
		}
	}
	
	/// <summary>
	/// Counts learned skills as the leading run of nonzero entries, at most KEY_DIR_16. Entries
	/// after the first 0 are not checked.
	/// </summary>
	int now_get_skill_max(GameLib app , int idx){
		int i;
		for(i = 0 ; i < KEY_DIR_16 ; i++){
			if(app.btl_get_skill[idx][i] == 0){
				break;
			}
		}
		return i;
	}
	/// <summary>
	/// Mode 0 counts living players, but only in slots 0 to 2; mode 1 counts living enemies. Any
	/// other mode scans the player slots without counting anything, so it returns 0.
	/// </summary>
	int living_chr_get(GameLib app , int mode){
		int i = 0;
		int lmax = app.btl_ply_max;
		int num = 0;
		if(mode == 1){
			i = app.btl_ply_max;
			lmax = app.btl_chr_max;
		}
		for( ; i < lmax ; i++){
			if(app.btl_chr_hp[i] > 0){
				if((mode == 0 && i < 3) || mode == 1){
					num++;
				}
			}
		}
		return num;
	}
	/// <summary>
	/// Same scan as living_chr_get, but counts flag 0x80000 instead of positive hp.
	/// </summary>
	int jyogai_chk(GameLib app , int mode){
		int i = 0;
		int lmax = app.btl_ply_max;
		int num = 0;
		
		if(mode == 1){
			i = app.btl_ply_max;
			lmax = app.btl_chr_max;
		}
		for( ; i < lmax ; i++){
			if((app.btl_chr_flg[i] & 0x80000) != 0){
				if((mode == 0 && i < 3) || mode == 1){
					num++;
				}
			}
		}
		return num;
	}
	/// <summary>
	/// The three setters differ only in which flag array they write. Each also marks the attack as
	/// hit. When the head of req_dam_tbl is -1 it ends the animation wait and moves to phase 5,
	/// unless a level-up effect is pending.
	/// </summary>
	void btl_chr_flg_set(GameLib app , int idx , int flg){
		app.btl_chr_flg[idx] |= flg;
		app.attack_hit_flg = true;
		if(app.req_dam_tbl[0][0] == -1){
			
			app.btlaniTime = 0;
			if(app.blvup_efe_req_flg == false){
				app.btl_pha = 5;
			}
		}
	}
	void btl_chr_flg_set2(GameLib app , int idx , int flg){
		app.btl_chr_flg2[idx] |= flg;
		app.attack_hit_flg = true;
		if(app.req_dam_tbl[0][0] == -1){
			
			app.btlaniTime = 0;
			if(app.blvup_efe_req_flg == false){
				app.btl_pha = 5;
			}
		}

	}
	void btl_chr_flg_set3(GameLib app , int idx , int flg){
		app.btl_chr_flg3[idx] |= flg;
		app.attack_hit_flg = true;
		if(app.req_dam_tbl[0][0] == -1){
			
			app.btlaniTime = 0;
			if(app.blvup_efe_req_flg == false){
				app.btl_pha = 5;
			}
		}

	}
	
	void btl_emy_pos_chg_chk(GameLib app){
	}
	
	/// <summary>
	/// Picks the next cursor position after a move, with ret left at area_check - 1 when nothing
	/// alive is found. Mode 0 steps across enemy columns (area-6)%3 and mode 1 across enemy rows
	/// (area-6)/3. Mode 2 and any other mode step across player btl_chr_pos values and return a
	/// player index.
	/// </summary>
	int emy_pos_sel_get(GameLib app , int mode , int add){
		int i = 0;
		int l;
		int j;
		int ret = app.area_check - 1;
		if(mode == 0){
			// add 1 walks columns 0, 1, 2 and wraps; any other add walks 0, 2, 1. Up to three
			// columns are tried, and the first living enemy found gives ret = area - 6 + add. For
			// example, add 1 with area_check 3 starts at column 1, and a living enemy in area 7
			// returns 2.
			if(add != 1){
				i = 1;
				if((app.area_check % 3) == 0){
					i = 2;
				}
				else if((app.area_check % 3) == 1){
					i = 0;
				}
			}
			else{
				if((app.area_check % 3) == 0){
					i = 1;
				}
				else if((app.area_check % 3) == 1){
					i = 2;
				}
			}
			
			for(l = 0 ; l < 3 ; l++){
				for(j = app.btl_ply_max ; j < app.btl_chr_max ; j++){
					if((((app.btl_chr_area[j] - 6) % 3)) == i && app.btl_chr_hp[j] > 0){
						ret = app.btl_chr_area[j] - 6 + add;
						break;
					}
				}
				// j stops short of btl_chr_max only when the inner loop broke on a match.
				if(j != app.btl_chr_max){
					break;
				}
				if(add != 1){
					if(i % 3 == 0){
						i = 2;
					}
					else if(i % 3 == 1){
						i = 0;
					}
					else{
						i = 1;
					}
				}
				else{
					if(i % 3 == 0){
						i = 1;
					}
					else if(i % 3 == 1){
						i = 2;
					}
					else{
						i = 0;
					}
				}
			}
		}
		else if(mode == 1){
			// Rows are tried from row 1 when area_check is below 3, and from row 0 otherwise. A
			// match returns area - 7.
			i = 0;
			if((app.area_check / 3) == 0){
				i = 1;
			}
			for(l = 0 ; l < 2 ; l++){
				for(j = app.btl_ply_max ; j < app.btl_chr_max ; j++){
					if(((((app.btl_chr_area[j] - 6) / 3)) == i) && (app.btl_chr_hp[j] > 0)){
						ret = app.btl_chr_area[j] - 6 - 1;
						break;
					}
				}
				if(j != app.btl_chr_max){
					break;
				}
				if(i == 0){
					i = 1;
				}
				else if(i == 1){
					i = 0;
				}
			}
		}
		else if(mode == 2){
			// Same column walk as mode 0, started from the selected player's btl_chr_pos.
			if(add != 1){
				i = 1;
				if(app.btl_chr_pos[app.selUse] == 0){
					i = 2;
				}
				else if(app.btl_chr_pos[app.selUse] == 1){
					i = 0;
				}
			}
			else{
				 i = 0;
				if(app.btl_chr_pos[app.selUse] == 0){
					i = 1;
				}
				else if(app.btl_chr_pos[app.selUse] == 1){
					i = 2;
				}
			}
			for(l = 0 ; l < 3 ; l++){
				for(j = 0 ; j < app.btl_ply_max ; j++){
					if((app.btl_chr_pos[j] % 3) == i && app.btl_chr_hp[j] > 0){
						ret = j;
						break;
					}
				}
				if(j != app.btl_ply_max){
					break;
				}
				if(add != 1){
					if(i % 3 == 0){
						i = 2;
					}
					else if(i % 3 == 1){
						i = 0;
					}
					else{
						i = 1;
					}
				}
				else{
					if(i % 3 == 0){
						i = 1;
					}
					else if(i % 3 == 1){
						i = 2;
					}
					else{
						i = 0;
					}
				}
			}
		}
		else{
			if(add != 1){
				i = 1;
				if(app.btl_chr_pos[app.selUse] == 0){
					i = 2;
				}
				else if(app.btl_chr_pos[app.selUse] == 1){
					i = 0;
				}
			}
			else{
				i = 0;
				if(app.btl_chr_pos[app.selUse] == 0){
					i = 1;
				}
				else if(app.btl_chr_pos[app.selUse] == 1){
					i = 2;
				}
			}
			for(l = 0 ; l < 3 ; l++){
				for(j = 0 ; j < app.btl_ply_max ; j++){
					if((app.btl_chr_pos[j] % 3) == i && app.btl_chr_hp[j] > 0){
						ret = j;
						break;
					}
				}
				if(j != app.btl_ply_max){
					break;
				}
				if(add != 1){
					if(i % 3 == 0){
						i = 2;
					}
					else if(i % 3 == 1){
						i = 0;
					}
					else{
						i = 1;
					}
				}
				else{
					if(i % 3 == 0){
						i = 1;
					}
					else if(i % 3 == 1){
						i = 2;
					}
					else{
						i = 0;
					}
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Queues one sound, replacing any pending request. Under auto battle the wait is divided by 4,
	/// so 20 becomes 5. Both values are stored as sbyte, so they must fit in -128 to 127.
	/// </summary>
	void snd_req_set(GameLib app , int no , int wait){
		if(app.btl_auto_flg == true){
			wait /= 4;
		}
		app.req_sound[0] = (sbyte)no;
		app.req_sound[1] = (sbyte)wait;
	}
	
	/// <summary>
	/// Called once per tick. A queued sound with wait 2 plays on the third call: 2 becomes 1, then
	/// 0, then it goes to snd_req_sub and the slot returns to -1.
	/// </summary>
	void snd_req_chk(GameLib app){
		if(app.req_sound[0] != -1){
			if(app.req_sound[1] <= 0){
				app.req_sound[1] = 0;
				snd_req_sub(app , app.req_sound[0] , 1);		// 次のBGM情報をセットする
				app.req_sound[0] = -1;							// 要求しているＢＧＭをなかった事にする
			}
			else{
				app.req_sound[1]--;
			}
		}
		// keep_bgm_wait counts down the same way and calls bgm_req when it reaches 0.
		if(app.keep_bgm_wait != 0){
			app.keep_bgm_wait--;
			if(app.keep_bgm_wait == 0){
				bgm_req(app , app.keep_bgm_no);
			}
		}
	}
	
	/// <summary>
	/// For players with the top flag bit set, a pattern change is requested with value 5 until
	/// btl_chr_ptn_chg equals the base pattern plus 4 or plus 6. Then the change state is cleared,
	/// the top bit is dropped and other_flg bit 512 is set.
	/// </summary>
	void btl_chr_ptn_chg_chk(GameLib app){
		int i;
		int j;
		int k;
		for(i = 0 ; i < app.btl_ply_max ; i++){
			if((app.btl_chr_flg[i] & 0x80000000) != 0){
				j = app.btl_chr_ptn[i];
				k = get_wep_type(app , (short)app.scr_hensu[1050 + app.btl_chr_area[i]] , 0);
				if(app.btl_chr_ptn_chg[i] != j + 4 && app.btl_chr_ptn_chg[i] != j + 6){
					app.btl_chr_ptn_chg_req[i] = 5;
				}
				else{
					app.btl_chr_ptn_chg[i] = -1;
					app.btl_chr_ptn_chg_req[i] = -1;
					app.btl_chr_flg[i] &= 0x7fffffff;
					app.other_flg |= 512;
				}
			}
		}
	}
	
	/// <summary>
	/// Clamps damage into 1 to 9999999, so 0 or a negative value becomes 1.
	/// </summary>
	long long_damage_counter_stop(GameLib app , long damage){
		if(damage > 9999999){
			damage = 9999999;
		}
		if(damage <= 0){
			damage = 1;
		}
		return damage;
	}
	/// <summary>
	/// Mode 1 keeps zero and negative values and applies only the upper cap.
	/// </summary>
	int damage_counter_stop(GameLib app , int damage , int mode){
		if(damage > 9999999){
			damage = 9999999;
		}
		if(mode != 1 && damage <= 0){
			damage = 1;
		}
		return damage;
	}
	
	/// <summary>
	/// Draws the target label for the pending action: a dark box, then text starting with Ally
	/// (Enemy in phase 7) followed by the range name.
	/// </summary>
	void skill_target_name_draw(GameLib app , int target){
		
		int psX;
		int psY = 95 - screen_ofy + 2;
		int ofsX = 0;
		int ofsY = 0;
		int fH = 0;
		string texts;
		string textT = string.Empty;
		int begin_col = 1;
		
		
		Color c_temp;
		
		psX = -screen_ofx;
		// While a battle log message is shown, the box and text move down by KEY_DIR_14.
		if(app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0){
			fH += KEY_DIR_14;
		}
		psY += ofsY;
		// req_col2 is saved before the box is drawn and put back afterwards.
		c_temp = req_col2;
		setColor(0);
		draw_ptn_sub2(app , KEY_DIR_ANA_ALL4 , 305 , (95 - screen_ofy + fH) , 180 , 100 , 0 , 100 , 100 , 0 , 0 , 0 , 0 , 0 , 0); 
		req_col2 = c_temp;
		psX = 480;
		__setColor(app ,0x00ffffff );
		
		// 味方への魔法の場合
		if(japan){
			texts = "味方";
			if(app.btl_pha == 7){
				texts = "敵";
			}
		}else{
			texts = "Ally";
			if(app.btl_pha == 7){
				texts = "Enemy";
			}
		}
		// The range code is overridden from equipment with the same rules as skl_target_set_sub,
		// so the label matches the targets actually set.
		if(app.btl_com_dat == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max){
			target = 0;
			if(atk_hani_chg_soubi_chk(app , app.btl_act_que_tbl[0] , 1) != 0){
				target = KEY_DIR_SC_UP;
			}
			else if(atk_hani_chg_soubi_chk(app , app.btl_act_que_tbl[0] , 0) != 0){
				target = 7;
			}
			else if(atk_hani_chg_soubi_chk(app , app.btl_act_que_tbl[0] , 2) != 0){
				target = 10;
			}
		}
		// In phase 2, when the actor lacks flag 4 and a command target is set, that enemy's name
		// is shown instead of a range.
		if(app.btl_pha  == 2 && (app.btl_chr_flg[(short)app.btl_act_que_tbl[0]] & 4) == 0 && app.com_set_selUse != -1){  
			texts = textT;
			texts += emy_name_get(app , app.com_set_selUse + app.btl_ply_max);
			drawString_sub(app , texts , psX + ofsX , psY + fH , begin_col);
		}
		else{
			switch(target){
				case 0:
				case 5:
				case 1:
					// Single-target label: the selected player's name in phase 6, otherwise the
					// selected enemy's name. The Ally/Enemy prefix is dropped.
					if(app.btl_pha == 6){
						texts = string.Format("{0}{1}" , textT , get_chr_name(app , app.scr_hensu[1050 + app.btl_chr_area[app.selUse]]));
						drawString_sub(app , texts , psX + ofsX , psY + fH , begin_col);
					}
					else{
						texts = textT;
						texts += emy_name_get(app , app.selUse + app.btl_ply_max);
						drawString_sub(app , texts , psX + ofsX , psY + fH , begin_col);
					}
					break;
				case KEY_DIR_SC_UP:
				case KEY_DIR_SC_DN:
					if(japan){
						texts += "全体";
					}else{
						texts += " All";
					}
					drawString_sub(app , texts , psX + ofsX , psY + fH , begin_col);
					break;
				case 14:
				case KEY_DIR_1:
					if(japan){
						texts = string.Format("{0}敵味方全体" , textT);
					}else{
						texts = string.Format("{0} All Allies/All Enemies" , textT);
					}
					drawString_sub(app , texts , psX + ofsX , psY + fH , begin_col);
					break;
				case 4:
				case 6:
					if(japan){
						texts += "前列";
					}else{
						texts += " Vanguard";
					}
					drawString_sub(app , texts , psX + ofsX , psY + fH , begin_col);
					break;
				case 10:
				case 11:
					if(japan){
						texts += "縦列";
					}else{
						texts += " Column";
					}
					drawString_sub(app , texts , psX + ofsX , psY + fH , begin_col);
					break;
				case 7:
				case 8:
					if(japan){
						texts += "横列";
					}else{
						texts += " Row";
					}
					drawString_sub(app , texts , psX + ofsX , psY + fH , begin_col);
					break;
				default: break;
			}
		}
	}
	
	/// <summary>
	/// Splits the absolute damage into decimal digits, lowest first, into btl_dam_moji[idx]. Entry
	/// 0 holds the digit, entry 1 is 1 only for the lowest digit, and entry 2 is the digit index
	/// minus 1, with the lowest digit set to 0. For 305 the digits 5, 0, 3 are stored and 3 is
	/// returned; 0 stores nothing and returns 0.
	/// </summary>
	int damage_bunkai_set(GameLib app , int idx , int dam){
		int tD;
		int i = 0;
		if(dam < 0){
			dam *= -1;
		}
		while(dam != 0){
			tD = dam % 10;
			dam /= 10;
			app.btl_dam_moji[idx][i][0] = (sbyte)tD;
			app.btl_dam_moji[idx][i][1] = 0;
			app.btl_dam_moji[idx][i][2] = (sbyte)(i - 1);
			if(i == 0){
				app.btl_dam_moji[idx][i][1] = 1;
				app.btl_dam_moji[idx][i][2] = 0;
			}
			i++;
		}
		return i;
	}
	
	/// <summary>
	/// Draws data right to left, moving left by the digit width w = num_size_tbl2[img_no,1], scaled
	/// by 1 + ofs_size, after each digit. With ofs_size 0 and three digits of width 10, the lowest
	/// digit lands at psX + 10 - 5 = psX + 5, then psX - 5 and psX - 15.
	/// </summary>
	void draw_btl_kazu_img(GameLib app , int data , int zketa , int psX , int psY , int col , int img_no , int ofs_size){
		int z;
		psX += (num_size_tbl2[img_no,1] * (kazu_keta_get(app,data) - 1) >> 1) - (num_size_tbl2[img_no,1] >> 1) - ofs_size * num_size_tbl2[img_no,1]/2 + ofs_size * num_size_tbl2[img_no,1]/2 * (kazu_keta_get(app,data) - 1);
		// zketa sets a minimum digit count, padded with zeros: data 7 with zketa 3 draws 7, 0, 0.
		// The do-while draws a single 0 when data is 0.
		do{
			z = data % 10;
			data /= 10;
			draw_ptn_sub_rgb(app , z , psX , psY , num_size_tbl2[img_no,0] + ofs_size , num_size_tbl2[img_no,0] + ofs_size , 0 , ptn_col_tbl[col]);
			psX -= num_size_tbl2[img_no,1] + ofs_size * num_size_tbl2[img_no,1];
			if(zketa != 0) {
				zketa--;
			}
		}while(data != 0 || zketa != 0);
	}
	/// <summary>
	/// Counts the decimal digits of the absolute value: 0 has no digits and returns 0, and 1234
	/// returns 4.
	/// </summary>
	int kazu_keta_get(GameLib app , int num){
		int i = 0;
		if(num < 0){
			num *= -1;
		}
		while(num != 0){
			num /= 10;
			i++;
		}
		return i;
	}
	/// <summary>
	/// long version of kazu_keta_get with the same rules.
	/// </summary>
	int kazu_keta_getL(GameLib app , long num){
		int i = 0;
		if(num < 0){
			num *= -1;
		}
		while(num != 0){
			num /= 10;
			i++;
		}
		return i;
	}

}
