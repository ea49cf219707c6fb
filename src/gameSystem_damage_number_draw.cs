/*
 * Each frame, walks the damage request slots in app.req_dam_tbl, places a floating number or
 * marker over each target, and applies the request's effects on its first shown frame. Effects
 * include HP/SP write values, gauges, hit animations, counters and the combo count. Per slot,
 * column 4 is a delay counted down before anything happens, and column 3 is a display counter
 * decremented every call (twice in auto battle). Column 7 counts shown frames, so effects run only
 * while it is 0. When column 3 drops below zero the slot closes and its btl_dam_moji rows are
 * cleared.
 */
using UnityEngine;

public partial class gameSystem  {

	// ダメージ数字の浮き上がり (カウンタ 14 から 0 へ、添字は 14 - カウンタ)
	private int[] dam_move = { 0, 6, 12, 17, 21, 24, 26, 27, 26, 24, 22, 21, 20, 20, 20 };
	// 上昇表示の浮き上がり (カウンタ KEY_DIR_6 (para_chg_dat_set の表示時間 20) から 0 へ、添字は KEY_DIR_6 - カウンタ)
	private int[] up_move = { 0, 5, 10, 14, 17, 19, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20 };
	// 複数ダメージの表示位置 [x,y] (dam_draw_position 0-6)
	private int[] multi_dam_pos = { 0, 0, -40, -30, 40, -30, -40, 30, 40, 30, 0, -60, 0, 60 };
	// ダメージ関数
	void dam_draw(GameLib app) {
		// k and l are reused: first as the enemy tap-area extra width and height, then as digit
		// count and number style, and finally k as the clearing loop index.
		int j,k,l;
		// io holds the absolute amount. jo is the extra x shift (0 or 21) also applied to the
		// evade and miss effects.
		int io,jo;
		int dd;
		int x=0,y=0;
		int start_x;
		int start_y;
		// Cleared first so it stays false when no slot is active this frame.
		app.draw_dam_num_chk = false;
		for(j=0;j<app.dam_req_idx_max;j++) {
			// A slot is live only while both its target (column 0) and its counter (column 3) are
			// not -1.
			if(app.req_dam_tbl[j][0] != -1 && app.req_dam_tbl[j][3] != -1) {
				app.draw_dam_num_chk = true;
				// A target with btl_chr_hp 0 or less closes the slot in the else branch below
				// instead of drawing.
				if(app.btl_chr_hp[app.req_dam_tbl[j][0]] > 0) {
					jo = 0;
					// Column 4 is a start delay; nothing is placed, drawn or applied until it
					// reaches 0.
					if(app.req_dam_tbl[j][4] == 0) {
						// Kind 9 draws nothing: it sets SYS_KEY_BUTTON_OFF and frees the slot at
						// once.
						if(app.req_dam_tbl[j][2] == 9) {
							app.other_flg |= SYS_KEY_BUTTON_OFF;
							app.req_dam_tbl[j][0] = -1;
							app.req_dam_tbl_num[j] = 0;
							app.req_dam_tbl[j][2] = 0;
						} else {
							// Indices below btl_ply_max are player-side characters; the rest are
							// enemies, placed from their tap-area table.
							if(app.req_dam_tbl[j][0] < app.btl_ply_max) {
								x = pos_x_get(app,(int)app.req_dam_tbl[j][0],(int)app.btl_chr_cen_xd[app.req_dam_tbl[j][0]]) + shared_data.btl_scr_ofs_x - screen_ofx;
								// Anchor at the character's centre x, raised by half of its
								// y-scaled height, both adjusted by the scroll and screen offsets.
								y = pos_y_get(app,(int)app.req_dam_tbl[j][0],(int)app.btl_chr_down_y[app.req_dam_tbl[j][0]]) - ((int)(app.btl_chr_height[app.req_dam_tbl[j][0]] * app.btl_chr_scale[app.req_dam_tbl[j][0],1]) >>1) - screen_ofy;
								if(btl_flg_chk(app,app.req_dam_tbl[j][0],0x2000000,2) != 0) {
									// With that flag bit set, the unscaled half height is used and
									// screen_ofy is not subtracted.
									y = pos_y_get(app,(int)app.req_dam_tbl[j][0],(int)app.btl_chr_down_y[app.req_dam_tbl[j][0]]) - (app.btl_chr_height[app.req_dam_tbl[j][0]]>>1);
								}
								// When the slot at area+3 in scr_hensu is filled for a front area
								// (0-2), the number is raised 26 px.
								if(app.btl_chr_area[app.req_dam_tbl[j][0]] < 3 &&
									app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]] + 3] != -1
								) {
									y -= 26;
									// It can also shift 21 px right, except for the gauge and SP
									// kinds listed. jo keeps the shift so effects line up with it.
									if(btl_target_mode(app,app.req_dam_tbl[j][0],app.skillIdxSta) == 0 ||
										(app.selBtl == 1 && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1)!=0)
									) {
										if(app.req_dam_tbl[j][2] != 13 &&
											app.req_dam_tbl[j][2] != 16 &&
											app.req_dam_tbl[j][2] != 1 &&
											app.req_dam_tbl[j][2] != 10 &&
											app.req_dam_tbl[j][2] != 15 &&
											app.req_dam_tbl[j][2] != 18) {
											x += 21;
											jo = 21;
										}
									}
								}
								
							} else {
								// rt and rt2 are the x and y scales treated as neutral; size-2
								// enemies use 1.3 and 1.2 instead of 1.5.
								float rt = 1.5f;
								float rt2 = 1.5f;
								if(app.btl_chr_size[app.req_dam_tbl[j][0]] == 2) {
									rt = 1.3f;
									rt2 = 1.2f;
								}
								// Left edge of the scaled sprite plus the tap-area x offset. The
								// draw rate is a percentage, so 100 leaves the half width
								// unchanged.
								x = app.btl_chr_down_x[app.req_dam_tbl[j][0]] - (app.btl_chr_width[app.req_dam_tbl[j][0]]>>1) * emy_draw_rate_get(app,app.req_dam_tbl[j][0]) / 100 + shared_data.btl_scr_ofs_x + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[app.req_dam_tbl[j][0]]][0];
								y = app.btl_chr_down_y[app.req_dam_tbl[j][0]] - app.btl_chr_height[app.req_dam_tbl[j][0]] * emy_draw_rate_get(app,app.req_dam_tbl[j][0]) / 100 + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[app.req_dam_tbl[j][0]]][1] + 6 - screen_ofy;
								
								k = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[app.req_dam_tbl[j][0]]][2];
								l = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[app.req_dam_tbl[j][0]]][3];
								
								// The next two pairs of lines correct for scale above or below rt.
								// At scale equal to rt, all four corrections are 0 and x ends at
								// the edge plus (width + k)/2.
								x -= (int)((app.btl_chr_scale[app.req_dam_tbl[j][0] ,0] - rt)* app.btl_chr_width[app.req_dam_tbl[j][0]])/2;
								// The btl_chr_pos_ofsz term moves the anchor by 90 px per unit of
								// z offset.
								y -= (int)((app.btl_chr_scale[app.req_dam_tbl[j][0] ,1] - rt2)* app.btl_chr_height[app.req_dam_tbl[j][0]])/2 - (int)(app.btl_chr_pos_ofsz[app.req_dam_tbl[j][0]]*90);
								
								x += (app.btl_chr_width[app.req_dam_tbl[j][0]] + k + ((int)((app.btl_chr_scale[app.req_dam_tbl[j][0] ,0] - rt)* (app.btl_chr_width[app.req_dam_tbl[j][0]] + k))))/2;
								y += (app.btl_chr_height[app.req_dam_tbl[j][0]] + l + ((int)((app.btl_chr_scale[app.req_dam_tbl[j][0] ,1] - rt2)* (app.btl_chr_height[app.req_dam_tbl[j][0]] + l))))/2;
							}
							
							// req_dam_tbl_num is signed: below 0 is damage, above 0 is recovery,
							// and 0 takes the evade and marker path.
							io = app.req_dam_tbl_num[j];
							if(io < 0) {
								io *= -1;
							}
							// Snapshot of the write HP before this request changes it; the
							// survival checks below test dd > 1 on this earlier value.
							dd = app.btl_chr_hp_write[app.req_dam_tbl[j][0]];
							if(app.req_dam_tbl_num[j] < 0) {
								if(app.req_dam_tbl[j][2] != 11 &&
									app.req_dam_tbl[j][0] >= app.btl_ply_max) {
									
									// Only enemy damage other than kind 11 marks the HP bar, feeds
									// counter 1103 and updates the best single hit.
									app.dam_bar_write_flg[app.req_dam_tbl[j][0]-app.btl_ply_max] = true;
									Update_Counter(app,1103,io);
									if(app.btl_damage_max < io) {//與ダメージ
										app.btl_damage_max = io;
									}
								}
								// k becomes the digit count of io, which scales the spread offset
								// and the edge correction.
								k = kazu_keta_get(app,io);
								
								// Spread for several hits on one target: the x entry is divided by
								// 4 and multiplied per digit. For example, position 1 with 3
								// digits gives -40/4*3 = -30 and start_y -30.
								start_x = multi_dam_pos[app.req_dam_tbl[j][5]*2]/4*k;
								start_y = multi_dam_pos[app.req_dam_tbl[j][5]*2+1];
								
								l = 0;
								// Kind 6 is drawn with number style 1 instead of 0.
								if(app.req_dam_tbl[j][2] == 6) {
									l = 1;
								}
								
								//frame位置補正
								if(x + start_x - k*18/2 < 0) {
									// Shifts the number right so its left edge (9 px per digit) is
									// not off screen. For example, x=10, start_x=-30 and k=3 give
									// an edge of 10-30-27 = -47, so x becomes 57 and the edge sits
									// at 0.
									x += (x + start_x - k*18/2) * -1;
								}
								
								if(app.req_dam_tbl[j][2] != 11 &&
									app.req_dam_tbl[j][2] != 15 &&
									app.req_dam_tbl[j][2] != 18 &&
									app.req_dam_tbl[j][2] != 14 &&
									app.req_dam_tbl[j][2] != 17) {
									// Up to 3 digits, or any auto battle, uses the static image
									// with the dam_move rise; 4 or more digits use the animated
									// drawer instead.
									if(k < 4 || app.btl_auto_flg || app.btl_auto_flg_chg_chk_flg) {
										// The counter is capped at 14 so dam_move[14 - counter]
										// stays in range. For example, counter 14 reads offset 0,
										// and counter 7 reads the peak of 27.
										if(app.req_dam_tbl[j][3] > 14) {
											app.req_dam_tbl[j][3] = 14;
											app.req_dam_tbl[j][6] = app.req_dam_tbl[j][3];
										}
										draw_btl_kazu_img(app,io,1,x + start_x,y - 60 - dam_move[14 - app.req_dam_tbl[j][3]] + start_y,l,0,0);
									} else {
										btl_kazu_ani_draw(app,j,x+start_x,y+5+start_y,k,l,0);
									}
								}
								
								// In auto battle the counter drops by 2 per call, so a value of 2
								// is forced to 0 and the slot closes this frame at -2.
								if(app.btl_auto_flg == true && app.req_dam_tbl[j][3] == 2) {
									app.req_dam_tbl[j][3] = 0;
								}
								// Effects below run once, on the first shown frame, while column 7
								// is still 0.
								if(app.req_dam_tbl[j][7] == 0) {
									if(app.req_dam_tbl[j][0]  < app.btl_ply_max) {
										if(app.req_dam_tbl[j][2] != 11 &&
											app.req_dam_tbl[j][2] != 15 &&
											app.req_dam_tbl[j][2] != 18 &&
											app.req_dam_tbl[j][2] != 14 &&
											app.req_dam_tbl[j][2] != 17) {
											// Gauges are not fed while the USER_KEY_BUTTON_MAX bit
											// of other_flg is set. Target mode 1 uses the add_sub
											// variants.
											if((app.other_flg & USER_KEY_BUTTON_MAX) == 0) {
												if(btl_target_mode(app,app.req_dam_tbl[j][0] ,app.skillIdxSta) == 1) {
													bpw_gauge_add_sub(app,app.req_dam_tbl[j][0],16,1);
													chr_bskill_gauge_add_sub(app,app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]]],16,1);
												} else {
													bpw_gauge_add(app,app.req_dam_tbl[j][0],16);
													chr_bskill_gauge_add(app,app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]]],16);
												}
											}
											
											Update_Counter(app,1010,io);
											
										}
										
										// Hit reaction: animation 2 on the character's object,
										// then two move requests. The first adds an extra -0.2 on
										// x; the second returns to the base offset of pos * -0.6.
										if(app.req_dam_tbl[j][2] != 10 &&
											app.req_dam_tbl[j][2] != 7 &&
											skill_data_tbl[app.skillIdxSta][8] != 147 &&
											app.req_dam_tbl[j][2] != 11 &&
											app.req_dam_tbl[j][2] != 15 &&
											app.req_dam_tbl[j][2] != 18) {
											btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]]],2,0.0f,0);
											btl_animation_req2(app,app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]]],(short)cobj_ani_type[app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]]]],0.0f,0,16);
											
											
											btl_chr_trans_req_set(app,app.req_dam_tbl[j][0],new Vector3(app.btl_chr_pos_dat[app.req_dam_tbl[j][0],0]-0.2f + app.btl_chr_pos[app.req_dam_tbl[j][0]]*-0.6f,app.btl_chr_pos_dat[app.req_dam_tbl[j][0],1],app.btl_chr_pos_dat[app.req_dam_tbl[j][0],2]),btl_cam_dat[11,6],1,0);
											btl_chr_trans_req_set(app,app.req_dam_tbl[j][0],new Vector3(app.btl_chr_pos_dat[app.req_dam_tbl[j][0],0]+app.btl_chr_pos[app.req_dam_tbl[j][0]]*-0.6f,app.btl_chr_pos_dat[app.req_dam_tbl[j][0],1],app.btl_chr_pos_dat[app.req_dam_tbl[j][0],2]),btl_cam_dat[11,6],6,10);
											// The character in the paired slot (area+3) gets the
											// same reaction.
											if(app.btl_chr_area[app.req_dam_tbl[j][0]] < 3 &&
												app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]] + 3] != -1
											) {
												int idx = btl_area_chr_get(app,app.btl_chr_area[app.req_dam_tbl[j][0]]+3);
												btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[idx]],2,0.0f,0);
												btl_animation_req2(app,app.scr_hensu[1050 + app.btl_chr_area[idx]],(short)cobj_ani_type[app.scr_hensu[1050 + app.btl_chr_area[idx]]],0.0f,0,16);
												
												
												btl_chr_trans_req_set(app,idx,new Vector3(app.btl_chr_pos_dat[idx,0]-0.2f + app.btl_chr_pos[idx]*-0.6f,app.btl_chr_pos_dat[idx,1],app.btl_chr_pos_dat[idx,2]),btl_cam_dat[11,6],1,0);
												btl_chr_trans_req_set(app,idx,new Vector3(app.btl_chr_pos_dat[idx,0]+app.btl_chr_pos[idx]*-0.6f,app.btl_chr_pos_dat[idx,1],app.btl_chr_pos_dat[idx,2]),btl_cam_dat[11,6],6,10);
											}
										}
									} else { //敵
										// Enemies play animation 4 only when the third entry for
										// their image in btl_mon_atk_efe_dat is non-zero.
										if(btl_mon_atk_efe_dat[app.btl_chr_img_no[app.req_dam_tbl[j][0]]*3+2] != 0) {
											btl_emy_animation_req(app.req_dam_tbl[j][0] - app.btl_ply_max,4,0.05f,1);
										}
									}
									if(app.req_dam_tbl[j][2] != 10 &&
										app.req_dam_tbl[j][2] != 7 &&
										app.req_dam_tbl[j][2] != 8 &&
										app.req_dam_tbl[j][2] != 6 &&
										app.req_dam_tbl[j][2] != 14 &&
										app.req_dam_tbl[j][2] != 18 &&
										app.req_dam_tbl[j][2] != 15 &&
										app.req_dam_tbl[j][2] != 17) {
										// Each counted hit adds 1 plus the equipment value from
										// soubi_kouka_chk, capped at 999.
										app.skl_combo_draw_num_sub++;
										app.skl_combo_draw_num_sub += (short)soubi_kouka_chk(app,app.req_dam_tbl[j][1],0x7f);
										if(app.skl_combo_draw_num_sub > 999) {
											app.skl_combo_draw_num_sub = 999;
										}
										app.skl_combo_num_flg = true;
										app.dam_draw_num ++;
										// The recorded maximum and counter 1012 change only while
										// the acting character (queue head) is on the player side.
										if(app.btl_act_que_tbl[0] < app.btl_ply_max && app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub) {
											app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
											Update_Counter(app,1012,app.skl_combo_draw_num_max);
										}
									}
									if(app.req_dam_tbl[j][2] != 1 &&
										app.req_dam_tbl[j][2] != 13 &&
										app.req_dam_tbl[j][2] != 6 &&
										app.req_dam_tbl[j][2] != 10 &&
										app.req_dam_tbl[j][2] != 14 &&
										app.req_dam_tbl[j][2] != 15 &&
										app.req_dam_tbl[j][2] != 16 &&
										app.req_dam_tbl[j][2] != 17 &&
										app.req_dam_tbl[j][2] != 18) {
										// HP is applied only to a target whose write HP is still
										// above 0.
										if(app.btl_chr_hp_write[app.req_dam_tbl[j][0]] > 0) {
											app.btl_chr_hp_write[app.req_dam_tbl[j][0]] += app.req_dam_tbl_num[j];
											// For an enemy whose btl_emy_no is 1, while
											// kuishibari_chk is false, write HP cannot fall below
											// 20000: it is pinned there and kuishibari_on_flg is
											// raised.
											if(app.req_dam_tbl[j][0] >= app.btl_ply_max &&
												app.btl_emy_no[app.req_dam_tbl[j][0] - app.btl_ply_max] == 1 &&
												app.btl_chr_hp_write[app.req_dam_tbl[j][0]] <= 20000 && app.kuishibari_chk == false) {
												app.kuishibari_on_flg = true;
												app.btl_chr_hp_write[app.req_dam_tbl[j][0]] = 20000;
											} else if(app.btl_chr_hp_write[app.req_dam_tbl[j][0]] <= 0) {
												// A lethal hit leaves 1 HP for kind 8, when
												// non_death_chk is non-zero, or when the target had
												// more than 1 HP and equipment effect 116 applies.
												if(app.req_dam_tbl[j][2] == 8 || non_death_chk(app,app.req_dam_tbl[j][0]) != 0 ||
												   (dd > 1 && soubi_kouka_chk_sub(app,app.req_dam_tbl[j][0],116,1) != 0)) {
													app.btl_chr_hp_write[app.req_dam_tbl[j][0]] = 1;
												} else if(app.req_dam_tbl[j][0] == app.btl_act_que_tbl[0] && app.bcombo_ply_flg == true) {
													app.bcombo_num_idx = app.bcombo_num_max;
												}
											}
										}
										if(app.req_dam_tbl[j][0] >= app.btl_ply_max) {
											//全てのダメージ(敵)
											if(app.scr_hensu[317] == 178) {//今回のバトル召喚
												app.btl_total_dam += app.req_dam_tbl_num[j]*-1;
												// A new best for the stored value at 1079 is saved,
												// sets flag 204, sets flag 203 at 100000000 or more,
												// and runs the trophy check.
												if(slong_get(app,app.scr_hensu,1079) < app.btl_total_dam) {
													slong_set(app,app.scr_hensu,1079,app.btl_total_dam);
													if(app.btl_total_dam >= 100000000) {
														app.scr_flg[203] =1;
													}
													app.scr_flg[204] =1;
													
													trophy_data_chk(app,1079);
													
												}
												// The chain sets at most one flag per call. Once
												// btl_tw_flg_set is true, no later threshold is
												// checked this battle.
												if(app.btl_tw_flg_set == false) {
													if(app.scr_flg[223] == 0 && app.sys_save[77] == 0 && app.btl_total_dam >= 100000000) {
														app.scr_flg[223] = 1;
														app.btl_tw_flg_set = true;
													} else if(app.scr_flg[224] == 0 && app.sys_save[78] == 0 && app.btl_total_dam >= 500000000) {
														app.scr_flg[224] = 1;
														app.btl_tw_flg_set = true;
													} else if(app.scr_flg[225] == 0 && app.sys_save[79] == 0 && app.btl_total_dam >= 1000000000) {
														app.scr_flg[225] = 1;
														app.btl_tw_flg_set = true;
													} else if(app.scr_flg[226] == 0 && app.sys_save[80] == 0 && app.btl_total_dam >= 5000000000) {
														app.scr_flg[226] = 1;
														app.btl_tw_flg_set = true;
													}
												}
												app.btl_chr_hp_write[app.req_dam_tbl[j][0]] = app.btl_chr_hp_max[app.req_dam_tbl[j][0]];
											}
										}
										if(app.req_dam_tbl[j][2] != 8) {
											// Running total of damage dealt to any side, excluding
											// kind 8, capped at 999999999.
											app.btl_total_dam2 += app.req_dam_tbl_num[j]*-1;
											if(app.btl_total_dam2 > 999999999) {
												app.btl_total_dam2  = 999999999;
											}
										}
									} else {
										// Kinds 1, 6 and 15 take SP instead of HP, and SP write is
										// floored at 0.
										if(app.req_dam_tbl[j][2] == 1 ||
											app.req_dam_tbl[j][2] == 6 ||
											app.req_dam_tbl[j][2] == 15) {
											app.btl_chr_sp_write[app.req_dam_tbl[j][0]] += app.req_dam_tbl_num[j];
											if(app.btl_chr_sp_write[app.req_dam_tbl[j][0]] < 0) {
												app.btl_chr_sp_write[app.req_dam_tbl[j][0]] = 0;
											}
										} else if(app.req_dam_tbl[j][2] == 13 ||
												  app.req_dam_tbl[j][2] == 14 ||
												  app.req_dam_tbl[j][2] == 16 ||
												  app.req_dam_tbl[j][2] == 17 ||
												  app.req_dam_tbl[j][2] == 18) {
											// Kinds 16 and 17 use bpw_gauge_add; 13, 14 and 18 use
											// the add_sub variant with 1.
											if(app.req_dam_tbl[j][2] == 16 || app.req_dam_tbl[j][2] == 17) {
												bpw_gauge_add(app,app.req_dam_tbl[j][0],app.req_dam_tbl_num[j]);
											} else {
												bpw_gauge_add_sub(app,app.req_dam_tbl[j][0],app.req_dam_tbl_num[j],1);
											}
										}
									}
								}
							} else {
								//回復
								if(app.req_dam_tbl_num[j] > 0) {
									// Gauge recoveries are shown divided by 100 and apply only to
									// player-side targets; kind 18 changes the gauge without
									// drawing.
									if(app.req_dam_tbl[j][2] == 13 || app.req_dam_tbl[j][2] == 16 || app.req_dam_tbl[j][2] == 18) {
										if(app.req_dam_tbl[j][0] < app.btl_ply_max) {
											if(app.req_dam_tbl[j][2] != 18) {

												if(app.req_dam_tbl[j][2] == 16 && app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]] + 3] != -1) {
													// (10 - counter) << 1 is parsed as (10 - counter) *
													// 2, so the number rises 2 px per frame. For
													// example, counter 4 gives 12 px.
													draw_btl_kazu_img(app,(int)io/100,1,x - 16,y - (10 - app.req_dam_tbl[j][3] << 1),4,0,0);
													
													// With a paired slot filled, kind 16 shows a second
													// number 32 px to the right and 8 px lower, unless
													// the paired value is 6.
													if(app.scr_hensu[1050 + app.btl_chr_area[app.req_dam_tbl[j][0]] + 3] != 6) {
														draw_btl_kazu_img(app,(int)io/100,1,x + 16,y - (10 - app.req_dam_tbl[j][3] << 1) + 8,4,0,0);
													}
												} else {
													draw_btl_kazu_img(app,(int)io/100,1,x,y - (10 - app.req_dam_tbl[j][3] << 1),4,0,0);
												}
											}
											
											if(app.req_dam_tbl[j][7] == 0) {
												if(app.req_dam_tbl[j][2] == 16) {
													bpw_gauge_add(app,app.req_dam_tbl[j][0],app.req_dam_tbl_num[j]);
												} else {
													bpw_gauge_add_sub(app,app.req_dam_tbl[j][0],app.req_dam_tbl_num[j],1);
												}
											}
										}
									} else if(app.req_dam_tbl[j][2] == 1 ||
											  app.req_dam_tbl[j][2] == 10 ||
											  app.req_dam_tbl[j][2] == 15) {
										// SP recovery kinds; 15 is applied without being drawn.
										if(app.req_dam_tbl[j][2] != 15) {
											draw_btl_kazu_img(app,io,1,x,y - (10 - app.req_dam_tbl[j][3] << 1),3,0,0);
										}
										if(app.req_dam_tbl[j][7] == 0) {
											// SP write is capped at the character's SP maximum.
											app.btl_chr_sp_write[app.req_dam_tbl[j][0]] += app.req_dam_tbl_num[j];
											if(app.btl_chr_sp_write[app.req_dam_tbl[j][0]] > app.btl_chr_sp_max[app.req_dam_tbl[j][0]]) {
												app.btl_chr_sp_write[app.req_dam_tbl[j][0]] = app.btl_chr_sp_max[app.req_dam_tbl[j][0]];
											}
										}
									} else {
										if(app.req_dam_tbl[j][2] != 11 &&
											app.req_dam_tbl[j][2] != 15 &&
											app.req_dam_tbl[j][2] != 18 &&
											app.req_dam_tbl[j][2] != 14 &&
											app.req_dam_tbl[j][2] != 17) {
											
											draw_btl_kazu_img(app,io,1,x,y - (10 - app.req_dam_tbl[j][3] << 1),2,0,0);
										}
										// An enemy's HP bar is marked on every frame of the
										// recovery display while it is still alive.
										if(app.req_dam_tbl[j][0] >= app.btl_ply_max && app.btl_chr_hp_write[app.req_dam_tbl[j][0]] > 0) {
											app.dam_bar_write_flg[app.req_dam_tbl[j][0]-app.btl_ply_max] = true;
										}
										// Recovery is added once and only to a target whose write
										// HP is above 0, so it does not revive a target at 0.
										if(app.req_dam_tbl[j][7] == 0 &&
											app.req_dam_tbl[j][2] != 1 &&
											app.req_dam_tbl[j][2] != 10 &&
											app.req_dam_tbl[j][2] != 15 &&
											app.req_dam_tbl[j][2] != 18 &&
											app.btl_chr_hp_write[app.req_dam_tbl[j][0]] > 0) {

											app.btl_chr_hp_write[app.req_dam_tbl[j][0]] += app.req_dam_tbl_num[j];
										}
									}
									
								} else {
									//回避
									if(app.req_dam_tbl[j][2] == 3) {
										// Kind 3 plays effect 85 once at the target, shifted by
										// jo. When the counter reaches 0 during a skill, keys are
										// turned off.
										if(app.req_dam_tbl[j][7] == 0) {
											efe_pos_set(app,app.req_dam_tbl[j][0],0);
											effect_request2(85,app.efe_pos[0] + jo,app.efe_pos[1],app.efe_pos[2],app.req_dam_tbl[j][0] + 1,0,1.0f,new Vector3(0.0f,0.0f,0.0f),new Vector3(0.0f,0.0f,0.0f));
										}
										if(app.req_dam_tbl[j][3] == 0 && app.skill_act_flg) {
											app.other_flg |= SYS_KEY_BUTTON_OFF;
										}
									} else if(app.req_dam_tbl[j][2] != 4) {
										if(app.req_dam_tbl[j][2] == 11) {
											// up_move is indexed by KEY_DIR_6 - counter: these kinds
											// come from para_chg_dat_set with a time of 20.
											draw_ptn_sub(app,226,x,y - up_move[KEY_DIR_6 - app.req_dam_tbl[j][3]],100,100,0);
											// Kinds 11-14 draw pattern 226 with one of patterns
											// 199-202 14 px to its left, raised by up_move.
											draw_ptn_sub(app,201,x - 14,y - up_move[KEY_DIR_6 - app.req_dam_tbl[j][3]],100,100,0);
											
										} else if(app.req_dam_tbl[j][2] == 12) {
											draw_ptn_sub(app,226,x,y - up_move[KEY_DIR_6 - app.req_dam_tbl[j][3]],100,100,0);
											draw_ptn_sub(app,199,x - 14,y - up_move[KEY_DIR_6 - app.req_dam_tbl[j][3]],100,100,0);
											
										} else if(app.req_dam_tbl[j][2] == 13) {
											draw_ptn_sub(app,226,x,y - up_move[KEY_DIR_6 - app.req_dam_tbl[j][3]],100,100,0);
											draw_ptn_sub(app,200,x - 14,y - up_move[KEY_DIR_6 - app.req_dam_tbl[j][3]],100,100,0);
											
										} else if(app.req_dam_tbl[j][2] == 14) {
											draw_ptn_sub(app,226,x,y - up_move[KEY_DIR_6 - app.req_dam_tbl[j][3]],100,100,0);
											draw_ptn_sub(app,202,x - 14,y - up_move[KEY_DIR_6 - app.req_dam_tbl[j][3]],100,100,0);
											
										} else if(app.req_dam_tbl[j][2] != 5) {
											if(app.req_dam_tbl[j][2] == 1) {
												// Kinds 1 and 2 draw pattern 227 with a marker; the
												// y term grows by 3 px per frame as the counter
												// falls, so they move down.
												draw_ptn_sub(app,227,x,y - 16 + (6 - app.req_dam_tbl[j][3]) * 3,100,100,0);
												draw_ptn_sub(app,201,x - 14,y - 16 + (6 - app.req_dam_tbl[j][3]) * 3,100,100,0);
											} else if(app.req_dam_tbl[j][2] == 2) {
												draw_ptn_sub(app,227,x,y - 16 + (6 - app.req_dam_tbl[j][3]) * 3,100,100,0);
												draw_ptn_sub(app,199,x - 14,y - 16 + (6 - app.req_dam_tbl[j][3]) * 3,100,100,0);
											}  else if(app.req_dam_tbl[j][2] == 7) {
												if(app.req_dam_tbl[j][7] == 0) {
													efe_pos_set(app,app.req_dam_tbl[j][0],0);
													// Kind 7 plays effect 703, or effect 86 when
													// sys_save[8] is 1.
													if(app.sys_save[8] != 1) {
														effect_request2(703,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],app.req_dam_tbl[j][0] + 1,0,1.0f,new Vector3(0.0f,0.0f,0.0f),new Vector3(0.0f,0.0f,0.0f));
													} else {
														effect_request2(86,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],app.req_dam_tbl[j][0] + 1,0,1.0f,new Vector3(0.0f,0.0f,0.0f),new Vector3(0.0f,0.0f,0.0f));
													}
												}
												if(app.req_dam_tbl[j][3] == 0) {
													// When a player-side actor's kind 7 display ends,
													// tr_gauge_add runs and two requests are queued for
													// it: kind 15 and kind 18, each a sixth of the
													// source value.
													if(app.btl_act_que_tbl[0] < app.btl_ply_max) {
														tr_gauge_add(app,1,app.btl_act_que_tbl[0],0);
														dam_draw_req_sub(app,app.btl_act_que_tbl[0],app.btl_chr_sp_max[app.btl_act_que_tbl[0]]/6,0,15);
														dam_draw_req_sub(app,app.btl_act_que_tbl[0],app.scr_hensu[792 + app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]]]]/6,0,18);
														// For skill indices 25-71 and 114-146, the character
														// in the actor's paired slot gets the same two
														// requests.
														if((app.skillIdxSta >= 25 && app.skillIdxSta < 72) ||
															(app.skillIdxSta >= 114 && app.skillIdxSta < 147)) {
															int k1 = app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]] + 3];
															if(k1 != -1) {
																int idx = btl_tidx_get(app,k1);
																dam_draw_req_sub(app,idx,app.btl_chr_sp_max[idx]/6,0,15);
																dam_draw_req_sub(app,idx,app.scr_hensu[792 + app.scr_hensu[1050 + app.btl_chr_area[idx]]]/6,0,18);
															}
														}
													}
												}
											} else {
												// Any other kind plays effect 442 once, shifted by
												// jo.
												if(app.req_dam_tbl[j][7] == 0) {
													efe_pos_set(app,app.req_dam_tbl[j][0],0);
													effect_request2(442,app.efe_pos[0] + jo,app.efe_pos[1],app.efe_pos[2],app.req_dam_tbl[j][0] + 1,0,1.0f,new Vector3(0.0f,0.0f,0.0f),new Vector3(0.0f,0.0f,0.0f));
												}
											}
										}
									}
								}
								
								// Clamps for the non-damage paths: the 20000 pin, then a floor at
								// 0 with the same survival rules, then a cap at the HP maximum.
								if(app.req_dam_tbl[j][0] >= app.btl_ply_max &&
									app.btl_emy_no[app.req_dam_tbl[j][0] - app.btl_ply_max] == 1 &&
									app.btl_chr_hp_write[app.req_dam_tbl[j][0]] <= 20000 && app.kuishibari_chk == false) {
									app.kuishibari_on_flg = true;
									app.btl_chr_hp_write[app.req_dam_tbl[j][0]] = 20000;
								} else if(app.btl_chr_hp_write[app.req_dam_tbl[j][0]] <= 0) {
									app.btl_chr_hp_write[app.req_dam_tbl[j][0]] = 0;
									if(non_death_chk(app, app.req_dam_tbl[j][0]) != 0 ||
									  (dd > 1 && soubi_kouka_chk_sub(app,app.req_dam_tbl[j][0],116,1) != 0)) {
										app.btl_chr_hp_write[app.req_dam_tbl[j][0]] = 1;
									}
								}
								if(app.btl_chr_hp_write[app.req_dam_tbl[j][0]] > app.btl_chr_hp_max[app.req_dam_tbl[j][0]]) {
									app.btl_chr_hp_write[app.req_dam_tbl[j][0]] = app.btl_chr_hp_max[app.req_dam_tbl[j][0]];
								}
							}
							
							// Auto battle runs the display twice as fast; column 7 counts frames
							// shown so far.
							app.req_dam_tbl[j][3]--;
							if(app.btl_auto_flg == true) {
								app.req_dam_tbl[j][3]--;
							}
							app.req_dam_tbl[j][7]++;
							// Closing resets the counter, frame count and delay and clears the 7
							// digit rows. Column 0 keeps its target.
							if(app.req_dam_tbl[j][3] < 0) {
								app.req_dam_tbl[j][3] = -1;
								app.req_dam_tbl[j][7] = 0;
								app.req_dam_tbl[j][4] = 0;
								for(k = 0;k < 7;k++) {
									app.btl_dam_moji[j][k][0] = -1;
									app.btl_dam_moji[j][k][1] = -1;
									app.btl_dam_moji[j][k][2] = 0;
								}
							}
						}
						
					} else {
						// Still waiting: the delay counts down one per call.
						app.req_dam_tbl[j][4]--;
					}
				} else {
					// Closes the slot when its target has no HP left; draw_dam_num_chk was still
					// set for this frame.
					app.req_dam_tbl[j][3] = -1;
					app.req_dam_tbl[j][6] = -1;
					app.req_dam_tbl[j][4] = 0;
				}
			}
		}
		
	}
	
}
