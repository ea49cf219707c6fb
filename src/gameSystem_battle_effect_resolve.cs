/*
 * Resolves what a battle effect does to one character, idx, once its animation reaches the right
 * frame, and queues the popups and status changes that follow. The switch on app.btl_effect has
 * three paths. Case 14 applies the item at app.have_item_list[app.itemIdx], using the flag bits
 * and argument columns of item_effect_no_tbl. KEY_DIR_10 applies a skill's damage or healing.
 * Cases 13 and 20 run a normal attack of one or more hits, followed by the attacker's equipment
 * effects read through soubi_kouka_chk. Results go out through dam_draw_req and dam_draw_req_sub
 * with a growing delay f, and most paths end by setting app.btl_pha to KEY_DIR_18.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public partial class gameSystem{

	/// <summary>
	/// idx is the character being hit; indexes at or above app.btl_ply_max also index the per-enemy
	/// tables at idx - app.btl_ply_max.
	/// </summary>
	void btl_efe_draw(GameLib app,int idx)
	{
		int		c,b,g,h;
		int		d,j,k;
		int		e,f;
		int		i;
		int		l;
		int		n,o;
		bool	m;

		// d is reused as the attacker or as a second character index. f starts at
		// app.keep_atk_wait and grows as each popup is queued, so later numbers appear after
		// earlier ones. l is 1 in the item path and becomes the hit counter in the attack path.
		d = -1;
		e = 0;
		f = app.keep_atk_wait;
		l = 1;

		// m records whether any hit of the attack landed; after the loop it decides whether
		// attack_hit_flg is cleared.
		m = false;

		// The call does nothing when all of these hold: the enemy timer is running, the head of
		// the action queue is at or above btl_ply_max, this target is an enemy at 0 HP or less,
		// auto battle is off, and the KEY_DIR_8 save setting is nonzero.
		if( (app.btlemyTime != 0) && (app.btl_act_que_tbl[0] >= app.btl_ply_max) && (app.btl_chr_hp[idx] <= 0) && (idx >= app.btl_ply_max) && !app.btl_auto_flg && (app.sys_save[KEY_DIR_8] != 0) ){
		} else {
			c = app.btl_chr_down_x[idx];
			b = app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1);
			switch( app.btl_effect ){
				case 	14:
					// Items resolve only on the frame btlaniTime reaches 0, and only while no
					// buffered effect is pending, meaning battle_efe_idx is -1 or its
					// efe_buff_data_efe_no entry is -1.
					if( app.btlaniTime == 0 ){
						if( (app.battle_efe_idx == -1) || (shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1) ){
							// An enemy whose emy_req_use_item entry equals the item just used gets
							// bit 16384 set in btl_chr_flg3.
							if( (idx >= app.btl_ply_max) && (app.emy_req_use_item[idx-app.btl_ply_max] == app.have_item_list[app.itemIdx]) ){
								app.btl_chr_flg3[idx] |= 16384;
							}

							app.attack_hit_flg = true;

							// A target whose btl_chr_def is -1 gets no item effect unless the item
							// carries bit 8388608. A zero popup is shown, except when
							// skill_data_tbl type 1 or 2 is current.
							if( (app.btl_chr_def[idx] == -1) && ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 8388608) == 0) ){
								if( (skill_data_tbl[app.skillIdxSta][2] != 2) && (skill_data_tbl[app.skillIdxSta][2] != 1) ){
									dam_draw_req(app,idx,0,0,KEY_DIR_6,0);
								}

								app.btl_pha = KEY_DIR_18;
							} else if( app.btl_chr_hp[idx] > 0 ){
								app.dam_draw_position = 0;

								// For living targets, btl_damage_point of -1 with none of the bits
								// in 1078460416 means a non-numeric effect. The else branch below
								// shows a numeric result instead.
								if( (app.btl_damage_point == -1) && ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1078460416) == 0) ){
									app.btl_pha = KEY_DIR_18;

									// The bit tests run in order, and only the first matching bit
									// acts, so an item carrying several bits gets only the
									// earliest. Items with SYS_KEY_BUTTON_OFF skip the whole
									// chain.
									if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) == 0 ){
										if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 268435456) != 0 ){
											d = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
											para_all_up_set(app,idx,d,0);
										} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2097152) != 0 ){
											// Bit 2097152 toggles flg2 bit 4. The first use sets
											// it together with status bit 16384 and starts a
											// counter via stat_counter_set. A later use clears
											// both only when fly_down_chk is nonzero; otherwise a
											// zero popup is shown.
											if( (app.btl_chr_flg2[idx] & 4) == 0 ){
												app.btl_chr_flg2[idx] |= 4;
												app.btl_chr_stat[idx] |= 16384;
												stat_counter_set(app,idx,KEY_DIR_17,5,5);
											} else if( fly_down_chk(app,idx) != 0 ){
												btl_fuyuu_pos_reset(app,idx);
												app.btl_chr_flg2[idx] &= ~4;
												app.btl_chr_stat[idx] &= ~16384;
											} else {
												dam_draw_req(app,idx,0,0,KEY_DIR_6,0);
											}

											app.btl_pha = KEY_DIR_18;
										} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 65536) != 0 ){
											// Column 3 is added to rare_percentage_up, which is
											// clamped at 100; for example, 90 plus 20 gives 100.
											app.rare_percentage_up += (short)item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];

											if( app.rare_percentage_up > 100 ){
												app.rare_percentage_up = 100;
											}

											btl_target_reset(app);
										} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 128) != 0 ){
											kyoutuu_stat_set(app,idx,KEY_DIR_2,0,item_effect_no_tbl[app.have_item_list[app.itemIdx]][3],0,1);
										} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_ON) != 0 ){
											kyoutuu_stat_set(app,idx,8,0,item_effect_no_tbl[app.have_item_list[app.itemIdx]][3],0,1);
										} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & USER_KEY_BUTTON_MAX) != 0 ){
											// The masks -1040187392 and 1040187391 are bitwise
											// complements, so the AND clears exactly the bits that
											// were tested. Position and scale are then restored
											// from btl_chr_scale_kp.
											if( (app.btl_chr_flg2[idx] & -1040187392) != 0 ){
												app.btl_chr_flg2[idx] &= 1040187391;
												btl_mini_pos_reset(app,idx);
												btl_chr_scale_req_set(app,idx,(int)(app.btl_chr_scale_kp[idx,0]*100f),60,KEY_DIR_6);

												// A character in area 0 to 2 whose scr_hensu[1053 +
												// area] entry is not -1 also resets the character
												// found at area + 3.
												if( (app.btl_chr_area[idx] < 3) && (app.scr_hensu[1050+app.btl_chr_area[idx]+3] != -1) ){
													d = btl_area_chr_get(app,app.btl_chr_area[idx]+3);
													btl_mini_pos_reset(app,d);
													btl_chr_scale_req_set(app,d,(int)(app.btl_chr_scale_kp[idx,0]*100f),60,KEY_DIR_6);
												}
											}
										} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & KEY_DIR_18) != 0 ){
											btl_statu_reset(app,idx,40960);
										} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2048) != 0 ){
											// Column 3 selects an EXP (0), SP (1) or gold (2)
											// bonus, and column 4 is the amount. EXP and gold are
											// capped at 9999999 and SP at 9999. The item number
											// then decides which of the two used flags is set.
											if( item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0 ){
												app.btl_get_exp_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];

												if( app.btl_get_exp_bonus > 9999999 ){
													app.btl_get_exp_bonus = 9999999;
												}

												if(japan){
													btl_msg_log_set2(app,"ボーナスＥＸＰが増加した！",KEY_DIR_MAX);
												} else {
													btl_msg_log_set2(app,"EXP bonus!",KEY_DIR_MAX);
												}

												if( app.have_item_list[app.itemIdx] == KEY_DIR_MAX ){
													app.exp_up_item_use = true;
												} else {
													app.exp_up_item_use2 = true;
												}
											} else if( item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1 ){
												app.btl_get_skill_point_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];

												if( app.btl_get_skill_point_bonus >= 9999 ){
													app.btl_get_skill_point_bonus = 9999;
												}

												if(japan){
													btl_msg_log_set2(app,"ボーナスＳＰが増加した！",KEY_DIR_MAX);
												} else {
													btl_msg_log_set2(app,"SP bonus!",KEY_DIR_MAX);
												}

												if( app.have_item_list[app.itemIdx] == 58 ){
													app.sp_up_item_use = true;
												} else {
													app.sp_up_item_use2 = true;
												}
											} else if( item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 2 ){
												app.btl_get_gold_bonus += item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];

												if( app.btl_get_gold_bonus > 9999999 ){
													app.btl_get_gold_bonus = 9999999;
												}

												if(japan){
													btl_msg_log_set2(app,"ボーナスＧＯＬＤが増加した！",KEY_DIR_MAX);
												} else {
													btl_msg_log_set2(app,"Gold bonus!",KEY_DIR_MAX);
												}

												if( app.have_item_list[app.itemIdx] == 60 ){
													app.gold_up_item_use = true;
												} else {
													app.gold_up_item_use2 = true;
												}
											}

											btl_target_reset(app);
										} else {
											// Any other item passes column 3 to btl_statu_reset as
											// its status bits, the same kind of argument as the
											// fixed 40960 above.
											btl_statu_reset(app,idx,item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
										}
									}

									// Both the non-numeric path and the revive path clear bit
									// 268435456 of the actor's btl_chr_flg.
									app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~268435456;
								} else {
									// Bit 2 shows btl_damage_point as a type 1 popup. With bit 1
									// also set, targets in areas below 3 first get a type 0 popup
									// from item_heal_hmp_add_tbl[0], indexed by item_dat_tbl
									// column 2 minus 14. dam_draw_position is reset to 0 between
									// the two popups.
									if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2) != 0 ){
										if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1) != 0 ){
											if( app.btl_chr_area[idx] < 3 ){
												dam_draw_req(app,idx,item_heal_hmp_add_tbl[0][item_dat_tbl[app.have_item_list[app.itemIdx]][2]-14]*l,0,KEY_DIR_6,0);
											}

											app.dam_draw_position = 0;
											dam_draw_req(app,idx,app.btl_damage_point*l,1,KEY_DIR_26,KEY_DIR_2);
										} else {
											dam_draw_req(app,idx,app.btl_damage_point*l,1,KEY_DIR_26,0);
										}
									} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 536870912) != 0 ){
										if(japan){
											btl_msg_log_set2(app,"ＢＧが回復した！",KEY_DIR_MAX);
										} else {
											btl_msg_log_set2(app,"BG restored!",KEY_DIR_MAX);
										}

										// Type KEY_DIR_13 popups are skipped when scr_hensu[1050 +
										// area] equals 6.
										if( app.scr_hensu[1050+app.btl_chr_area[idx]] != 6 ){
											dam_draw_req(app,idx,app.btl_damage_point,KEY_DIR_13,KEY_DIR_26,0);
										}
									} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1074266112) != 0 ){
										if( app.btl_chr_area[idx] < 3 ){
											dam_draw_req(app,idx,app.btl_chr_hp_max[idx],0,KEY_DIR_6,0);
										}

										app.dam_draw_position = 0;
										dam_draw_req(app,idx,app.btl_chr_sp_max[idx],1,KEY_DIR_26,KEY_DIR_2);

										if( app.scr_hensu[1050+app.btl_chr_area[idx]] != 6 ){
											dam_draw_req(app,idx,900,KEY_DIR_13,KEY_DIR_26,KEY_DIR_MAX);
										}

										btl_statu_reset(app,idx,48896);

										if( (app.btl_chr_flg2[idx] & -1040187392) != 0 ){
											app.btl_chr_flg2[idx] &= 1040187391;
											btl_mini_pos_reset(app,idx);
											btl_chr_scale_req_set(app,idx,(int)(app.btl_chr_scale_kp[idx,0]*100f),60,KEY_DIR_6);

											if( (app.btl_chr_area[idx] < 3) && (app.scr_hensu[1050+app.btl_chr_area[idx]+3] != -1) ){
												d = btl_area_chr_get(app,app.btl_chr_area[idx]+3);
												btl_mini_pos_reset(app,d);
												btl_chr_scale_req_set(app,d,(int)(app.btl_chr_scale_kp[idx,0]*100f),60,KEY_DIR_6);
											}
										}

										if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 524288) != 0 ){
											bad_stat_del(app,idx);
										}
									} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 8388608) != 0 ){
										// Bit 8388608 acts only on enemy numbers 226 to 231. It
										// zeroes the timers, kills the target through
										// btl_death_set and logs the unlock message. Any other
										// target gets a zero popup.
										if( (idx >= app.btl_ply_max) && (app.btl_emy_no[idx-app.btl_ply_max] >= 226) && (app.btl_emy_no[idx-app.btl_ply_max] < 232) ){
											app.attack_hit_flg = true;
											app.btlaniTime = 0;
											app.dam_ani_time = 0;
											app.turuhasi_flg = true;
											btl_death_set(app,idx,0);

											if(japan){
												btl_msg_log_set2(app,"金庫をうまく開錠した！",KEY_ALL_WORK_IDX);
											} else {
												btl_msg_log_set2(app,"Unlocked the safe!",KEY_ALL_WORK_IDX);
											}
										} else {
											dam_draw_req(app,idx,0,0,KEY_DIR_6,KEY_DIR_6);
										}
									} else if( app.btl_chr_area[idx] < 3 ){
										dam_draw_req(app,idx,app.btl_damage_point*l,0,KEY_DIR_26,0);
									}

									app.btl_pha = KEY_DIR_18;
								}
							} else if( ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0) && ((app.btl_chr_flg3[idx] & 65536) == 0) ){
								e = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
								revival_set(app,idx,e);
								app.btl_pha = KEY_DIR_18;
								btl_msg_log_clear(app);
								app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~268435456;
							} else if( (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1074266112) != 0 ){
								revival_set(app,idx,100);
								dam_draw_req(app,idx,app.btl_chr_sp_max[idx],1,KEY_DIR_26,KEY_DIR_2);
								dam_draw_req(app,idx,900,KEY_DIR_13,KEY_DIR_26,KEY_DIR_MAX);
							} else {
								app.btl_pha = KEY_DIR_18;
							}
						}
					}
					break;
				case 	KEY_DIR_10:
					// Skills resolve once, on the frame the animation timer reaches 0: the healing types (10 and
					// 11) restore heel_hp_damage_get's amount, the others deal btl_damage_get's skill damage, at
					// least 1 to a target with a defence.
					if( app.btlaniTime == 0 ){
						d = app.btl_act_que_tbl[0];
						if( (skill_data_tbl[app.skillIdxSta][2] == 10) || (skill_data_tbl[app.skillIdxSta][2] == 11) ){
							app.btl_damage_point = -heel_hp_damage_get(app,app.btl_chr_mnd[d],app.skillIdxSta,d);
						} else {
							app.btl_damage_point = btl_damage_get(app,d,idx,0);
							if( (app.btl_damage_point <= 0) && (app.btl_chr_def[idx] > -1) ){
								app.btl_damage_point = 1;
							}
						}
						dam_draw_req_sub(app,idx,app.btl_damage_point*-1,f,2);
					}
					break;
				case 	13:
					goto case 20;
				case 	20:
					// d is the attacker and e the defender. With other_flg bit 8 the roles change
					// to Attack_Target attacking the queue head, and the case leaves at once
					// unless that attacker is btl_counter_use_idx.
					d = app.btl_act_que_tbl[0];
					e = idx;
					if( (app.other_flg & 8) != 0 ){
						d = app.Attack_Target;
						e = app.btl_act_que_tbl[0];

						if( d != app.btl_counter_use_idx ){
							break;
						}
					}

					app.other_flg &= ~512;

					// While a hit is being drawn, or while an enemy attacker is on frame
					// KEY_DIR_SC_UP, a critical raises SYS_KEY_BUTTON_OFF in other_flg. A critical
					// here means other_flg SYS_KEY_BUTTON_ON or nor_atk_cri_flg. A party
					// attacker's atk_critical_flg is cleared at this point.
					if( (app.atk_hit_draw_flg) || (app.atk_hit_draw_flg2) || ((d >= app.btl_ply_max) && (app.btlaniTime == KEY_DIR_SC_UP)) ){
						if( ((app.other_flg & SYS_KEY_BUTTON_ON) != 0) || (app.nor_atk_cri_flg[e] == true) ){
							app.other_flg |= SYS_KEY_BUTTON_OFF;

							if( (d < app.btl_ply_max) && (app.atk_critical_flg == true) ){
								app.atk_critical_flg = false;
							}
						}
					}

					// Damage is computed on the last frame, or on any frame when atk_hit_draw_flg2
					// is set. i is the hit count, which equipment effect 7 forces to 2. h starts
					// at KEY_DIR_19 and is the chance rolled at the end of each hit; the swoon
					// path sets it to 0.
					if( (app.btlaniTime == 0) || (app.atk_hit_draw_flg2) ){
						i = app.nor_atk_num;
						h = KEY_DIR_19;
						g = 0;

						if( soubi_kouka_chk(app,d,7) != 0 ){
							i = 2;
						}

						for( l = 0; l < i; l++ ){
							app.btl_damage_point = btl_damage_get(app,d,e,0);
							app.atk_dam_late = 1;

							// A miss, a defender with any bit of 17301504 set, or a nonzero
							// ace_shade_chk makes the damage 0. A landed hit sets m, and for a
							// defender with a defence value it lifts damage of 0 or less to 1.
							if( (app.nor_atk_hit_flg[e] == false) || ((app.btl_chr_flg[e] & 17301504) != 0) || (ace_shade_chk(app,e,0) != 0) ){
								app.btl_damage_point = 0;
							} else {
								m = true;

								if( (app.btl_damage_point <= 0) && (app.btl_chr_def[e] > -1) ){
									app.btl_damage_point = 1;
								}
							}

							// Only damage above 1 goes through nor_atk_dam_chk_chk.
							// damage_counter_stop is applied afterwards only under the same miss
							// or flag condition as above.
							if( app.btl_damage_point > 1 ){
								app.btl_damage_point = nor_atk_dam_chk_chk(app,d,e,app.btl_damage_point);

								if( (app.nor_atk_hit_flg[e] == false) || ((app.btl_chr_flg[e] & 17301504) != 0) ){
									app.btl_damage_point = damage_counter_stop(app,app.btl_damage_point,0);
								}
							}

							app.dam_non_hendou = false;

							if( app.btl_damage_point >= 1 ){
								if( app.btl_chr_def[e] != -1 ){
									// Equipment effect 93 replaces the damage with a random value.
									// 5 rolls in 100 draw up to 999999 or 499999, the rest up to
									// 99999 or 9999, and a KEY_DIR_11-in-100 roll picks the larger
									// range each time. For example, a roll of 12345 in the 9999
									// range gives 12345 % 9999 + 1 = 2347.
									n = soubi_kouka_chk(app,d,93);

									if( n != 0 ){
										if( (srnd(app)%100) < 5 ){
											if( (srnd(app)%100) < KEY_DIR_11 ){
												app.btl_damage_point = (srnd(app)%999999)+1;
											} else {
												app.btl_damage_point = (srnd(app)%499999)+1;
											}
										} else {
											if( (srnd(app)%100) < KEY_DIR_11 ){
												app.btl_damage_point = (srnd(app)%99999)+1;
											} else {
												app.btl_damage_point = (srnd(app)%9999)+1;
											}
										}

										app.dam_non_hendou = true;
									}
								}

								// Effect 10 overrides the damage with its own value n and clears
								// dam_non_hendou, so the 81 check below treats it normally.
								n = soubi_kouka_chk(app,d,10);

								if( n != 0 ){
									app.btl_damage_point = n;
									app.dam_non_hendou = false;
								}
							
								// The attacker's effect KEY_DIR_25 is a percent chance to negate
								// the damage, turning it into a heal. Failing that, the defender's
								// KEY_DIR_ANA_ALL4 effect negates it outright. kouka_hatudou_soubi
								// supplies the item name for the log.
								if( ( app.btl_damage_point >= 1 ) && ( (srnd(app)%100) < soubi_kouka_chk(app,d,KEY_DIR_25) ) ){
									app.btl_damage_point *= -1;

									if(japan){
										btl_msg_log_set2(app,item_nam_tbl[app.kouka_hatudou_soubi]+"の効果でダメージが回復になってしまった・・・",KEY_DIR_MAX);
									} else {
										btl_msg_log_set2(app,e_item_nam_tbl[app.kouka_hatudou_soubi]+" damage healed...",KEY_DIR_MAX);
									}
								} else {
									if( soubi_kouka_chk(app,e,KEY_DIR_ANA_ALL4) != 0 ){
										app.btl_damage_point *= -1;

										if(japan){
											btl_msg_log_set2(app,item_nam_tbl[app.kouka_hatudou_soubi]+"の効果でダメージが回復になった",KEY_DIR_MAX);
										} else {
											btl_msg_log_set2(app,e_item_nam_tbl[app.kouka_hatudou_soubi]+" damage healed!",KEY_DIR_MAX);
										}
									}
								}
							}

							// k is the popup style passed on with the hit: 2 normally, or 6 for
							// criticals or renkei_atk_clr_flg. The style-6 case also vibrates and
							// pushes f back by KEY_DIR_2.
							k = 2;

							if( ((app.other_flg & SYS_KEY_BUTTON_ON) != 0) || (app.renkei_atk_clr_flg[d] == true) || (app.nor_atk_cri_flg[e] == true) ){
								vib_time_set(app,6);
								k = 6;
								f += KEY_DIR_2;
							}

							if( app.btl_damage_point >= 1 ){
								// Applies on the first hit of a party attacker whose area value is
								// below 6. Weapon parameter KEY_DIR_SC_UP of the weapon at
								// scr_hensu[1694 + area value] is then a percent chance to steal
								// through skill_steal_set with skillIdxSta 88. g is reloaded with
								// parameter 11 for the swoon roll next.
								if( (d < app.btl_ply_max) && (l == 0) && (app.scr_hensu[1050+app.btl_chr_area[d]] < 6) ){
									g = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[d]]],KEY_DIR_SC_UP);

									if( (srnd(app)%100) < g ){
										app.skillIdxSta = 88;
										skill_steal_set(app,e,1);
										if(japan){
											btl_msg_log_set2(app,"武器の盗む効果が発動した！",KEY_DIR_MAX);
										} else {
											btl_msg_log_set2(app,"Stole!",KEY_DIR_MAX);
										}
									}

									g = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[d]]],11);
								}

								// A successful swoon on the first hit kills a defender that has a
								// defence value, but only for party targets or when btl_esc_flg is
								// true. It then sets h to 0 and jumps past the popups to the
								// after-hit effects.
								if( (srnd(app)%100) < g && l == 0 ){
									if( (app.btl_esc_flg == true) || (e < app.btl_ply_max) ){
										if( (app.btl_chr_def[e] != -1) ){
											btl_death_set(app,e,0);
											if(japan){
												btl_msg_log_set(app,"武器の気絶効果が発動した！","",KEY_DIR_MAX);
											} else {
												btl_msg_log_set(app,"Swoon!","",KEY_DIR_MAX);
											}
											h = 0;
											goto JUMP;
										}
									}
								}

								// With effect 81, the hit goes through plu_hit_dam_set, and damage
								// not above n becomes 0 unless dam_non_hendou is set. Otherwise
								// dam_draw_req_sub shows the hit, with an enemy attacker's popup
								// delayed a further KEY_DIR_16. Its return value, negated back,
								// becomes both btl_damage_point and all_damage_point.
								n = soubi_kouka_chk(app,d,81);

								if( n != 0 ){
									if( (app.btl_damage_point > n) || (app.dam_non_hendou == true) ){
										plu_hit_dam_set(app,e,app.btl_damage_point,f,n,1,d,k);
									} else {
										app.btl_damage_point = 0;
										plu_hit_dam_set(app,e,app.btl_damage_point,f,n,1,d,k);
									}
								} else {
									if( d < app.btl_ply_max ){
										app.btl_damage_point = dam_draw_req_sub(app,e,app.btl_damage_point*-1,f,k);
									} else {
										app.btl_damage_point = dam_draw_req_sub(app,e,app.btl_damage_point*-1,f+KEY_DIR_16,k);
									}

									f += 10;
									app.btl_damage_point *= -1;
									app.all_damage_point = app.btl_damage_point;

									if( app.btl_damage_point != 0 ){
										skl_combo_num_add(app,d);
									}
								}

								// o keeps the main hit while extra hits 1 to 3 of fa_tuika_dam_flg
								// reuse btl_damage_point, and it is restored after them. Each
								// extra hit is twice btl_damage_get, with zoku_hosei_chk applied
								// to the first two, passed through damage_counter_stop, and drawn
								// at the next dam_draw_position, which wraps from 7 back to 0.
								o = app.btl_damage_point;

								if( (app.btl_damage_point != 0) || ((app.btl_chr_flg2[e] & 65536) != 0) ){
									if( app.fa_tuika_dam_flg[1] == true ){
										app.dam_draw_position++;

										if( app.dam_draw_position >= 7 ){
											app.dam_draw_position = 0;
										}

										app.btl_damage_point = btl_damage_get(app,d,e,0)*2;
										app.btl_damage_point = damage_counter_stop(app,zoku_hosei_chk(app,d,e,app.btl_damage_point,1),0);
										dam_draw_req_sub(app,e,app.btl_damage_point*-1,f+KEY_DIR_16,0);

										if( app.btl_damage_point != 0 ){
											skl_combo_num_add(app,d);
										}

										if( !app.btl_auto_flg ){
											f += 10;
										}
									}

									if( app.fa_tuika_dam_flg[2] == true ){
										app.dam_draw_position++;

										if( app.dam_draw_position >= 7 ){
											app.dam_draw_position = 0;
										}

										app.btl_damage_point = btl_damage_get(app,d,e,0)*2;
										app.btl_damage_point = damage_counter_stop(app,zoku_hosei_chk(app,d,e,app.btl_damage_point,2),0);
										dam_draw_req_sub(app,e,app.btl_damage_point*-1,f+KEY_DIR_16,0);

										if( app.btl_damage_point != 0 ){
											skl_combo_num_add(app,d);
										}

										if( !app.btl_auto_flg ){
											f += 10;
										}
									}

									if( app.fa_tuika_dam_flg[3] == true ){
										app.dam_draw_position++;

										if( app.dam_draw_position >= 7 ){
											app.dam_draw_position = 0;
										}

										app.btl_damage_point = damage_counter_stop(app,btl_damage_get(app,d,e,0)*2,0);
										dam_draw_req_sub(app,e,app.btl_damage_point*-1,f+KEY_DIR_16,0);

										if( app.btl_damage_point != 0 ){
											skl_combo_num_add(app,d);
										}
									}
								}

								app.btl_damage_point = o;

								app.dam_draw_position++;

								if( app.dam_draw_position >= 7 ){
									app.dam_draw_position = 0;
								}

								// The swoon path arrives here with the hit popup, extra hits and
								// combo additions all skipped.
								JUMP:

								if( ( app.btl_com_dat == 1 ) && ( app.all_damage_point != 0 ) ){
									n = soubi_kouka_chk(app,d,KEY_DIR_ASTER);

									if( n != 0 ){
										if( n == 1 ){
											k = (srnd(app)%11)+10;
										} else {
											k = (srnd(app)%KEY_DIR_24)+3;
										}

										app.skl_combo_draw_num_sub += (short)k;
										app.skl_combo_num += (short)k;

										if( app.skl_combo_num > 999 ){
											app.skl_combo_num = 999;
										}

										if( app.skl_combo_draw_num_sub > 999 ){
											app.skl_combo_draw_num_sub = 999;
										}

										if(japan){
											btl_msg_log_set2(app,item_nam_tbl[app.kouka_hatudou_soubi]+"の効果でヒット数が増加！",KEY_DIR_ANA_ALL);
										} else {
											btl_msg_log_set2(app,e_item_nam_tbl[app.kouka_hatudou_soubi]+"'s effects increased combo!",KEY_DIR_ANA_ALL);
										}

										app.attack_hit_flg = true;
										app.skl_combo_num_flg = true;
									}

									if( app.btl_chr_def[e] != -1 ){
										// j is passed to every para_chg_dat_set call that lowers
										// the defender: -50, or -25 against an enemy while
										// btl_esc_flg is false.
										j = -50;

										if( (app.btl_esc_flg == false) && (e >= app.btl_ply_max) ){
											j = -25;
										}

										// Effects 95, KEY_DIR_22, KEY_DIR_24 and KEY_DIR_31 lower
										// the defender by n, and KEY_DIR_22 does so only on
										// enemies whose btl_mst_zoku is 0. KEY_DIR_27 raises the
										// attacker. Each advances f so its popups follow the
										// previous ones.
										n = soubi_kouka_chk(app,d,95);

										if( n != 0 ){
											para_all_down_set(app,e,n,100,f+2,0);
											f += KEY_DIR_SHARP;
										}

										n = soubi_kouka_chk(app,d,KEY_DIR_22);

										if( (n != 0) && (e >= app.btl_ply_max) && (app.btl_mst_zoku[e-app.btl_ply_max] == 0) ){
											para_chg_dat_set(app,e,n*-1,f+2,4,5,8,KEY_DIR_1,j,1);
											para_chg_dat_set(app,e,n*-1,f+KEY_DIR_2,6,5,8,KEY_DIR_3,j,1);
											f += KEY_DIR_18;
										}

										n = soubi_kouka_chk(app,d,KEY_DIR_24);

										if( n != 0 ){
											para_chg_dat_set(app,e,n*-1,f+2,5,5,8,KEY_DIR_2,j,1);
											para_chg_dat_set(app,e,n*-1,f+KEY_DIR_2,7,5,8,KEY_DIR_4,j,1);
											f += KEY_DIR_18;
										}

										n = soubi_kouka_chk(app,d,KEY_DIR_31);

										if( n != 0 ){
											para_chg_dat_set(app,e,n*-1,f+2,6,5,8,KEY_DIR_3,j,1);
											f += KEY_DIR_2;
										}

										n = soubi_kouka_chk(app,d,KEY_DIR_27);

										if( n != 0 ){
											para_chg_dat_set(app,d,n,f+2,1,5,8,KEY_DIR_SC_UP,KEY_DIR_ANA_ALL,1);
											para_chg_dat_set(app,d,n,f+KEY_DIR_2,2,5,8,KEY_DIR_SC_DN,KEY_DIR_ANA_ALL,1);
											f += KEY_DIR_18;
										}

										// A party attacker's weapon parameters 7, 8 and 9 apply
										// statuses 9, 10 and 11 with parameter + 1 when not -1.
										// Parameter 10 is rolled against btl_status_rnd_get and is
										// blocked by flg2 bits 16777216 and 33554432. On success
										// it plays effect KEY_DIR_SC_UP and calls
										// btl_mini_dat_set.
										if( (d < app.btl_ply_max) && (app.scr_hensu[1050+app.btl_chr_area[d]] < 6) ){
											efe_pos_set(app,e,0);

											g = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[d]]],7);
											if( g != -1 ){
												kyoutuu_stat_set(app,e,9,0,g+1,0,0);
											}

											g = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[d]]],8);
											if( g != -1 ){
												kyoutuu_stat_set(app,e,10,0,g+1,0,0);
											}

											g = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[d]]],9);
											if( g != -1 ){
												kyoutuu_stat_set(app,e,11,0,g+1,0,0);
											}

											g = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[d]]],10);
											if( g != -1 ){
												if( (app.btl_esc_flg == true) || (e < app.btl_ply_max) ){
													if( ((app.btl_chr_flg2[e]&16777216) == 0) && ((srnd(app)%100) < btl_status_rnd_get(app,e,KEY_DIR_12,g)) && ((app.btl_chr_flg2[e]&33554432) == 0) ){
														app.attack_hit_flg = true;
														effect_request2(KEY_DIR_SC_UP,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],e+1,0,btl_efe_size_get(app,e),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
														sub_chr_effect_req_chk(app,KEY_DIR_SC_UP,app.btl_act_que_tbl[0],e,0,1,1);
														btl_mini_dat_set(app,e);
													}
												}
											}
										}
									}

									// Effects 3 and 9 return n percent of all_damage_point to the
									// attacker as type 0 and type 1 popups, at least 1; for
									// example, 250 damage with n = 8 gives 2000 / 100 = 20. Delays
									// are staggered by KEY_DIR_4 per hit number l.
									n = soubi_kouka_chk(app,d,3);
	
									if( n != 0 ){
										o = (app.all_damage_point*n)/100;
	
										if( o <= 0 ){
											o = 1;
										}
	
										dam_draw_req(app,d,o,0,KEY_DIR_14,f+2+(l*KEY_DIR_4));
										f += KEY_DIR_4;
									}

									n = soubi_kouka_chk(app,d,9);
	
									if( n != 0 ){
										o = (app.all_damage_point*n)/100;
	
										if( o <= 0 ){
											o = 1;
										}
	
										dam_draw_req(app,d,o,1,KEY_DIR_14,f+2+(l*KEY_DIR_4));
										f += KEY_DIR_4;
									}

									// Effects KEY_DIR_11 and 97 give the attacker n percent of its
									// own hp max and sp max, with no minimum.
									n = soubi_kouka_chk(app,d,KEY_DIR_11);

									if( n != 0 ){
										dam_draw_req(app,d,(app.btl_chr_hp_max[d]*n)/100,0,KEY_DIR_14,f+2+(l*KEY_DIR_4));
									}

									n = soubi_kouka_chk(app,d,97);

									if( n != 0 ){
										dam_draw_req(app,d,(app.btl_chr_sp_max[d]*n)/100,1,KEY_DIR_14,f+2+(l*KEY_DIR_4));
									}

									// Effect 14 adds n percent of btl_act_stn_time * KEY_DIR_26 to
									// the defender's btl_act_que_time_cnt, capped at that full
									// amount. The addition is halved against enemies while
									// btl_esc_flg is false, and the log wording depends on which
									// side was delayed.
									n = soubi_kouka_chk(app,d,14);

									if( n != 0 ){
										if( (e < app.btl_ply_max) || ((app.btl_emy_no[e-app.btl_ply_max] != 999) && (app.btl_emy_no[e-app.btl_ply_max] != 999) && (app.btl_emy_no[e-app.btl_ply_max] != 999) && (app.btl_emy_no[e-app.btl_ply_max] != 999)) ){
											o = ((app.btl_act_stn_time*KEY_DIR_26)*soubi_kouka_chk(app,d,14))/100;

											if( (e >= app.btl_ply_max) && (app.btl_esc_flg == false) ){
												o /= 2;
											}

											app.btl_act_que_time_cnt[e] += o;

											if( app.btl_act_que_time_cnt[e] >= app.btl_act_stn_time*KEY_DIR_26 ){
												app.btl_act_que_time_cnt[e] = app.btl_act_stn_time*KEY_DIR_26;
											}

											if(japan){
												if( e < app.btl_ply_max ){
													btl_msg_log_set(app,"行動順番が遅れてしまった・・・","",60);
												} else {
													btl_msg_log_set(app,"行動順番を遅らせた","",60);
												}
											} else {
												if( e < app.btl_ply_max ){
													btl_msg_log_set(app,"Turn delayed...","",60);
												} else {
													btl_msg_log_set(app,"Delayed turn!","",60);
												}
											}
										}
									}

									// Roll against h, which is KEY_DIR_19, or 0 after a swoon. On
									// success, effect KEY_DIR_26 starts dcount_dat_set with n and
									// plays effect 382, unless flg bit 67108864 is set.
									if( (srnd(app)%100) < h ){
										if( (app.btl_esc_flg == true) || (e < app.btl_ply_max) ){
											if( (app.btl_chr_flg[e] & 67108864) == 0 ){
												n = soubi_kouka_chk(app,d,KEY_DIR_26);

												if( n != 0 ){
													dcount_dat_set(app,e,n,0,0);
													effect_request2(382,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],e+1,0,btl_efe_size_get(app,e),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
												}
											}
										}
									}
								}
							} else {
								// Damage below 1, meaning 0 or a heal, is only shown, with no
								// steal, swoon, extra hits or after-hit effects.
								if( d < app.btl_ply_max ){
									app.btl_damage_point = dam_draw_req_sub(app,e,app.btl_damage_point*-1,f,k);
								} else {
									app.btl_damage_point = dam_draw_req_sub(app,e,app.btl_damage_point*-1,f+KEY_DIR_16,k);
								}

								f += 10;
								app.btl_damage_point = app.btl_damage_point * -1;
								app.all_damage_point = app.btl_damage_point;
							}

							// Before each further hit, atk_hit_chk rerolls whether the next one
							// lands and stores the result in nor_atk_hit_flg[e].
							if( (l+1) < i ){
								atk_hit_chk(app,d,e,1);
								app.nor_atk_hit_flg[e] = app.attack_hit_flg;
							}
						}

						// If the defender survived, a landed hit by a party attacker on a defender
						// with a defence value clears attack_hit_flg.
						if( app.btl_chr_hp[e] > 0 ){
							if( (m == true) && (app.btl_chr_def[e] != -1) && (d < app.btl_ply_max) ){
								app.attack_hit_flg = false;
							}

							app.dam_draw_position = 0;
						}

						// On an earlier drawing frame the next position is 1 and the hit is
						// rerolled for the next pass. On the last frame, a party attacker with
						// flg2 bit 524288 calls renkei_dam_set.
						if( app.btlaniTime != 0 ){
							app.dam_draw_position = 1;

							atk_hit_chk(app,d,e,1);
							app.nor_atk_hit_flg[e] = app.attack_hit_flg;
						} else {
							if( ( d < app.btl_ply_max ) && ( ( app.btl_chr_flg2[d] & 524288 )  != 0 ) && ( app.btlaniTime == 0 ) ){
								renkei_dam_set(app,e);
							}
						}

						// Attack_Target keeps the defender, and selUse keeps its enemy slot.
						app.Attack_Target = (short)e;

						if( e >= app.btl_ply_max ){
							app.selUse = e - app.btl_ply_max;
						}
					}

					// On the last frame the phase moves to KEY_DIR_18. Unless btl_effect is
					// KEY_DIR_SC_DN, a landed hit sets dam_ani_time to 8 and a miss plays sound
					// KEY_DIR_26.
					if(app.btlaniTime == 0){
						if( app.btl_effect != KEY_DIR_SC_DN ){
							if( app.nor_atk_hit_flg[e] == true ){
								app.dam_ani_time = 8;
							} else {
								snd_req_sub(app,KEY_DIR_26,1);
							}
						}

						app.btl_pha = KEY_DIR_18;
					}
					break;
			}
		}
	}	
}
