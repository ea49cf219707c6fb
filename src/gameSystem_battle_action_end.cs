/*
 * Ends a battle action by draining the queued damage and recovery requests in req_dam_tbl.
 * btl_act_end applies each request to HP, SP or a gauge according to the kind in column 2, clamps
 * the result, and settles deaths or forced survival. It then runs one follow-up check and switches
 * player hurt and recover animations. Box-like enemies get their contents rolled in
 * get_kibako_item_set, and get_takara_set later reports and grants them. Every method reads and
 * writes the battle state held on the GameLib passed in as app.
 */
using UnityEngine;
using System;

public partial class gameSystem
{

	//モンスターのアニメーション名が格納されている//

	//宝箱テーブル//
	private short[][]takara_tbl = new short[][]{new short[]{21,70,20,0,10,4,2,0,5,20,1,26},new short[]{0,50,2,30,4,18,5},new short[]{1,40,3,25,0,30,26,4,21,1}};

	//出土元有効フラグテーブル//
	private short[][]iwa_tbl = new short[][]{new short[]{21,75,0,10,4,8,5,5,2,0,26,1},new short[]{0,45,2,35,5,15,4,5},new short[]{1,30,3,13,21,35,26,21},new short[]{3,17,1,18,21,45,26,20},new short[]{2,48,21,33,0,8,4,5,26,3,1,3}};
	/// <summary>
	/// Percent chance, indexed by box_kind (enemy number minus 214), of the first roll that sets
	/// takara_kara_flg. Only six entries exist, so box_kind must stay in 0 to 5.
	/// </summary>
	private short[] kara_percent = new short[]{20,20,20,100,100,100};
	/// <summary>
	/// Same role as kara_percent, for enemies numbered 226 and up, indexed by enemy number minus
	/// 226.
	/// </summary>
	private short[] iwa_kara_percent = new short[]{30,40,40,30,20,30};
	/// <summary>
	/// A weapon drop's item number is 100 plus one of these entries plus a multiple of 20. Its 21
	/// entries make ranks 0 to 20 the only valid ones.
	/// </summary>
	private int[] wep_atk_upper_idx = new int[]{2,6,10,14,18,22,26,30,34,38,42,46,50,54,58,62,66,70,74,78,82};
	/// <summary>
	/// Exclusive upper bound of the rank roll for each box_kind. A roll at or past 21 fails the
	/// length check and is rerolled: box_kind 5 rolls 0 to 26, and ranks 21 to 26 are thrown away.
	/// </summary>
	private int[] wep_takara_max = new int[]{2,7,11,19,24,27,30,33,36,39,44,49,55,59,65,68,71,76,80,84,88};
	/// <summary>
	/// Read in triples starting at scr_flg[218]*3: offset 1 is an item number and offset 2 is a
	/// count. The index advances by one triple each time this reward is given.
	/// </summary>
	private short[] lv_toppa_bonus_taru_tbl = new short[]{0,23,0,1,21,1,2,20,0,3,20,0,4,22,0,5,23,0,6,24,0,7,21,1,8,20,1,9,22,1,10,23,1,11,24,1,12,25,1,13,22,2,14,24,2,15,23,3,16,24,2,17,25,2,18,25,0,19,30,1};
	


	/// <summary>
	/// Animation type per object slot, indexed by the object id in scr_hensu[1050+area].
	/// btl_act_end compares it with motion_chg_chk and with 7 to decide a switch.
	/// </summary>
	public byte[]cobj_ani_type = new byte[132];	// cobj_data_obj のスロットごと
	/// <summary>
	/// Acts only on enemy indices; the enemy slot is idx minus btl_ply_max. It fires when the
	/// monster data flag is set, the slot is not yet opened, the enemy number is 220 to 225 and
	/// btl_chr_agl[idx] is 0. It then animates object 9+slot, sets agl from takara_spd, lowers
	/// takara_num and sets a 60-frame wait. kibako_open_chr_flg then makes any later call a no-op.
	/// </summary>
	private void hako_break_chk (gameSystem.GameLib app,int idx){
		if(idx>=app.btl_ply_max){
			if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&SYS_KEY_BUTTON_ON)!=0){
				if(!app.kibako_open_chr_flg[idx-app.btl_ply_max]&&app.btl_emy_no[idx-app.btl_ply_max]>=220&&app.btl_emy_no[idx-app.btl_ply_max]<226){
					if(app.btl_chr_agl[idx]==0){
						btl_obj_animation_req(idx-app.btl_ply_max+9,emy_anime_name_tbl[2],0.0f,0);
						app.btl_chr_agl[idx]=app.takara_spd[idx-app.btl_ply_max];
						app.takara_num-=1;
						app.takara_op_ani_wait=60;
						app.kibako_open_chr_flg[idx-app.btl_ply_max]=true;
					}
				}
			}
		}
	}
	//姿勢変更武器チェック//0 大きい武器系　1 後列武器 2 小さい武器//
	private int atk_hani_chg_soubi_chk (gameSystem.GameLib app,int idx,int mode){
		// Only characters in an area below 3 are checked. With mode -1 all three effects are
		// tested in order, and a later match overwrites an earlier one. So effects 5 and 6
		// together return 3, and no match returns 0.
		int ret=0;
		if(app.btl_chr_area[idx]<3){
			if(mode==-1||mode==0){
				if(soubi_kouka_chk(app,idx,5)!=0){
					ret=1;
				}
			}
			if(mode==-1||mode==1){
				if(soubi_kouka_chk(app,idx,4)!=0){
					ret=2;
				}
			}
			if(mode==-1||mode==2){
				if(soubi_kouka_chk(app,idx,6)!=0){
					ret=3;
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Sets phase 5, then drains the queue only when the combo is finished or no combo is playing.
	/// Each table slot holds the target index in column 0, a hit flag in column 1 and the kind in
	/// column 2, with the amount in req_dam_tbl_num. A slot is in use when column 0 is not -1.
	/// </summary>
	private void btl_act_end (gameSystem.GameLib app,int mode){
		int a,i;
		int hp_before,tuigeki_ghn_chr_idx = -1;
		sbyte tuigeki_cnt_flg = 0;
		sbyte tuigeki_cnt_flg2 = 0;
		app.btl_pha=5;
		if(app.bcombo_num_idx>=app.bcombo_num_max||!app.bcombo_ply_flg){
			for(a=0;a<4000;a++){
				if(app.req_dam_tbl[a][0]!=-1){
					// HP is saved before the change so the survival effect 116 below can require
					// that the target had more than 1 HP.
					hp_before=app.btl_chr_hp[app.req_dam_tbl[a][0]];
					// Targets already at 0 HP or carrying flag bit 17 are skipped. Kinds
					// KEY_DIR_6, 14 and 17 bypass this check and go to their own branches further
					// down.
					if(app.btl_chr_hp[app.req_dam_tbl[a][0]]>0&&(app.btl_chr_flg[app.req_dam_tbl[a][0]]&(1<<17))==0&&
					app.req_dam_tbl[a][2]!=KEY_DIR_6	&&	
					app.req_dam_tbl[a][2]!=KEY_DIR_14	&&	
					app.req_dam_tbl[a][2]!=KEY_DIR_17){

						// Every kind outside these five changes HP. Kind 1 and KEY_DIR_15 change
						// SP, and KEY_DIR_13, 16 and 18 change the gauge.
						if(app.req_dam_tbl[a][2]!=1&&
							app.req_dam_tbl[a][2]!=KEY_DIR_13&&
							app.req_dam_tbl[a][2]!=KEY_DIR_16&&
							app.req_dam_tbl[a][2]!=KEY_DIR_15&&
							app.req_dam_tbl[a][2]!=KEY_DIR_18){
							
							// A positive amount heals and a negative one damages, and the result
							// is clamped to 0 to max. For example, HP 50 of 100 plus 80 gives 100.
							app.btl_chr_hp[app.req_dam_tbl[a][0]]+=app.req_dam_tbl_num[a];
							if(app.btl_chr_hp[app.req_dam_tbl[a][0]]>app.btl_chr_hp_max[app.req_dam_tbl[a][0]]){
								app.btl_chr_hp[app.req_dam_tbl[a][0]]=app.btl_chr_hp_max[app.req_dam_tbl[a][0]];
							}
							if(app.btl_chr_hp[app.req_dam_tbl[a][0]]<0){
								app.btl_chr_hp[app.req_dam_tbl[a][0]]=0;
							}
							// An enemy is restored to full right after the change while
							// scr_hensu[317] is 178, or when its enemy number is 999.
							if(app.req_dam_tbl[a][0]>=app.btl_ply_max){
								if(app.scr_hensu[317]==178){
									app.btl_chr_hp[app.req_dam_tbl[a][0]]=app.btl_chr_hp_max[app.req_dam_tbl[a][0]];
								}else if(app.btl_emy_no[app.req_dam_tbl[a][0]-app.btl_ply_max]==999){
									
									app.btl_chr_hp[app.req_dam_tbl[a][0]]=app.btl_chr_hp_max[app.req_dam_tbl[a][0]];
								}
							}
							if(app.req_dam_tbl_num[a]<0){
								// On a hit, a nonzero vector is reset to 0 and the stored scale is
								// reapplied. Players use their object from scr_hensu[1050+area],
								// plus the paired object at +3 when it is not -1. Enemies use
								// object 9+slot.
								if((app.other_flg&(1<<6))==0&&(app.btl_chr_flg[app.req_dam_tbl[a][0]]&(1<<15))==0&&app.btl_chr_hp_write[app.req_dam_tbl[a][0]]>0&&app.btl_chr_vector[app.req_dam_tbl[a][0]]!=0){
									app.btl_chr_vector[app.req_dam_tbl[a][0]]=0;
									if(app.req_dam_tbl[a][0]<app.btl_ply_max){
										M_postScale(app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]],app.btl_chr_scale[app.req_dam_tbl[a][0],0],app.btl_chr_scale[app.req_dam_tbl[a][0],1],app.btl_chr_scale[app.req_dam_tbl[a][0],2]);
										if(app.btl_chr_area[app.req_dam_tbl[a][0]]<3&&app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]+3]!=-1){
											M_postScale(app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]+3],app.btl_chr_scale[app.req_dam_tbl[a][0],0],app.btl_chr_scale[app.req_dam_tbl[a][0],1],app.btl_chr_scale[app.req_dam_tbl[a][0],2]);
										}
									}else{
										M_postScale(9+app.req_dam_tbl[a][0]-app.btl_ply_max,app.btl_chr_scale[app.req_dam_tbl[a][0],0],app.btl_chr_scale[app.req_dam_tbl[a][0],1],app.btl_chr_scale[app.req_dam_tbl[a][0],2]);
									}
								}
								if(app.req_dam_tbl[a][0]>=app.btl_ply_max){
									app.emy_req_use_item[app.req_dam_tbl[a][0]-app.btl_ply_max]=-1;
								}
								// Kind 8 leaves flags and boxes alone. Other hits clear flag2 bit
								// 9 together with flag bit 2. For a player they also destroy the
								// effect object and request a resource unload.
								if(app.req_dam_tbl[a][2]!=8){
									if((app.btl_chr_flg2[app.req_dam_tbl[a][0]]&(1<<9))!=0){
										app.btl_chr_flg2[app.req_dam_tbl[a][0]]&=~(1<<9);
										app.btl_chr_flg[app.req_dam_tbl[a][0]]&=~(1<<2);

										if(app.req_dam_tbl[a][0]<app.btl_ply_max&&app.btl_efe_obj_id[app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]]]!=null){
											UnityEngine.GameObject.Destroy(app.btl_efe_obj_id[app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]]]);
											app.btl_efe_obj_id[app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]]]=null;
											GSYS.res_unload_req_flg=1;
										}
									}
									//避けられた攻撃で鍵がアケた場合//
									if(app.req_dam_tbl[a][0]>=app.btl_ply_max){
										if((app.monster_dat_tbl[app.req_dam_tbl[a][0]-app.btl_ply_max][KEY_DIR_7]&SYS_KEY_BUTTON_ON)!=0){
											if(!app.kibako_open_chr_flg[app.req_dam_tbl[a][0]-app.btl_ply_max]){
												hako_break_chk(app,app.req_dam_tbl[a][0]);	
											}
										}
									}
								}
							}
							// The display copy is synced only after all clamping and overrides on
							// this branch.
							app.btl_chr_hp_write[app.req_dam_tbl[a][0]]=app.btl_chr_hp[app.req_dam_tbl[a][0]];
						}else if(app.req_dam_tbl[a][2]!=KEY_DIR_13&&
							app.req_dam_tbl[a][2]!=KEY_DIR_16&&
							app.req_dam_tbl[a][2]!=KEY_DIR_18){
							// SP is clamped to 0 to max the same way as HP, then mirrored into the
							// display copy.
							app.btl_chr_sp[app.req_dam_tbl[a][0]]+=app.req_dam_tbl_num[a];

							if(app.btl_chr_sp[app.req_dam_tbl[a][0]]>app.btl_chr_sp_max[app.req_dam_tbl[a][0]]){
								app.btl_chr_sp[app.req_dam_tbl[a][0]]=app.btl_chr_sp_max[app.req_dam_tbl[a][0]];
							}
							if(app.btl_chr_sp[app.req_dam_tbl[a][0]]<0){
								app.btl_chr_sp[app.req_dam_tbl[a][0]]=0;
							}
							app.btl_chr_sp_write[app.req_dam_tbl[a][0]]=app.btl_chr_sp[app.req_dam_tbl[a][0]];
						}else{
							// Gauges exist only for players. KEY_DIR_16 adds and the other two
							// subtract, and the display value is copied from scr_hensu[800+id].
							if(app.req_dam_tbl[a][0]<app.btl_ply_max){
								if(app.req_dam_tbl[a][2]==KEY_DIR_16){
									///BSGAUGE_ADD
									chr_bskill_gauge_add(app,app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]],app.req_dam_tbl_num[a]);
								}else{
									///BSGAUGE_DEC
									chr_bskill_gauge_add_sub(app,app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]],app.req_dam_tbl_num[a],1);
								}
								app.btl_chr_bp_write[app.req_dam_tbl[a][0]]=app.scr_hensu[800+app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]]];					
							}
						}

						// Enemy number 15 cannot drop below 20000 HP while kuishibari_chk is
						// false. A hit leaving 12000 resets it to 20000 and raises
						// kuishibari_on_flg.
						if(app.req_dam_tbl[a][0] >= app.btl_ply_max && app.btl_emy_no[app.req_dam_tbl[a][0]-app.btl_ply_max] == 15 && app.btl_chr_hp[app.req_dam_tbl[a][0]] <= 20000 && !app.kuishibari_chk){
							app.kuishibari_on_flg = true;
							app.btl_chr_hp[app.req_dam_tbl[a][0]] = 20000;
							app.btl_chr_hp_write[app.req_dam_tbl[a][0]] = 20000;
						}else if(app.btl_chr_hp[app.req_dam_tbl[a][0]]<=0){
							if(app.req_dam_tbl[a][2]==8){
								app.btl_chr_hp[app.req_dam_tbl[a][0]]=1;
								app.btl_chr_hp_write[app.req_dam_tbl[a][0]]=1;
							}else if(non_death_chk(app,app.req_dam_tbl[a][0])!=0||(hp_before>1&&soubi_kouka_chk_sub(app,app.req_dam_tbl[a][0],116,1)!=0)){
								app.btl_chr_hp[app.req_dam_tbl[a][0]]=1;
								app.btl_chr_hp_write[app.req_dam_tbl[a][0]]=1;
							}else{
								btl_death_set(app,app.req_dam_tbl[a][0],0);
									if(app.req_dam_tbl[a][0]>=app.btl_ply_max){
										tuigeki_cnt_flg2=1;
									}
							}
						}
						// A player's SP is copied to scr_hensu[410+id] as a short.
						if(app.req_dam_tbl[a][0]<app.btl_ply_max){
							app.scr_hensu[410+app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]]]=(short)app.btl_chr_sp[app.req_dam_tbl[a][0]];
						}
					}else if(app.req_dam_tbl[a][2]==KEY_DIR_6){
						app.btl_chr_sp[app.req_dam_tbl[a][0]]+=app.req_dam_tbl_num[a];
						if(app.btl_chr_sp[app.req_dam_tbl[a][0]]<0){
							app.btl_chr_sp[app.req_dam_tbl[a][0]]=0;
						}
						if(app.req_dam_tbl[a][0]<app.btl_ply_max){
							app.scr_hensu[410+app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]]]=(short)app.btl_chr_sp[app.req_dam_tbl[a][0]];
						}
					}else if(app.req_dam_tbl[a][2]==KEY_DIR_14||app.req_dam_tbl[a][2]==KEY_DIR_17){
						if(app.req_dam_tbl[a][0]<app.btl_ply_max){
							if(app.req_dam_tbl[a][2]==KEY_DIR_17){
								///BSGAUGE_ADD
								chr_bskill_gauge_add(app,app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]],app.req_dam_tbl_num[a]);
							}else{
								///BSGAUGE_DEC
								chr_bskill_gauge_add_sub(app,app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]],app.req_dam_tbl_num[a],1);
							}
							app.btl_chr_bp_write[app.req_dam_tbl[a][0]]=app.scr_hensu[800+app.scr_hensu[1050+app.btl_chr_area[app.req_dam_tbl[a][0]]]];
						}
					}
					//後攻となるように変更する_追撃_吸収後追撃
					if(app.req_dam_tbl[a][2]==2||app.nor_atk_heel_flg||app.req_dam_tbl[a][2]==6){
						if(app.btl_com_dat==1){
							if((app.btl_act_que_tbl[0]<app.btl_ply_max&&app.req_dam_tbl[a][0]>=app.btl_ply_max)||
								(app.btl_act_que_tbl[0]>=app.btl_ply_max&&app.req_dam_tbl[a][0]<app.btl_ply_max)||
								app.atk_tuigeki_flg){
								//武器追加
								if(atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],-1)!=0){
									// When a posture weapon applies, an earlier pending follow-up
									// takes the kept index. Otherwise a fallen or flagged target
									// is recorded and atk_tuigeki_flg is set, so the next matching
									// entry takes this first path.
									if(tuigeki_cnt_flg==0&&app.atk_tuigeki_flg){
										tuigeki_ghn_chr_idx=app.keep_tuigeki_idx;
										app.other_flg&=~(1<<5);
										tuigeki_cnt_flg=1;
										app.atk_tuigeki_flg=false;
									}else if(app.btl_chr_hp[app.req_dam_tbl[a][0]]<=0||(app.btl_chr_flg[app.req_dam_tbl[a][0]]&(1<<17))!=0){
										//前衛の場合は最後のモンスターに実質追撃発動//
										
										if(tuigeki_cnt_flg==0){
											tuigeki_ghn_chr_idx=app.req_dam_tbl[a][0];
											app.other_flg&=~(1<<5);
											tuigeki_cnt_flg=1;	
										}
										app.keep_tuigeki_idx=(sbyte)app.req_dam_tbl[a][0];
										// Linear search in which i ends equal to the count when
										// the target is not yet listed, so each target is stored
										// once.
										for(i=0;i< app.tuigeki_tag_keep_idx;i++){
											if(app.tuigeki_tag_keep[i]==app.req_dam_tbl[a][0]){
												break;
											}
										}
										if(i==app.tuigeki_tag_keep_idx){
											app.tuigeki_tag_keep[app.tuigeki_tag_keep_idx++]=app.req_dam_tbl[a][0];
										}
										app.atk_tuigeki_flg=true;
									}
								}else{
									if(tuigeki_cnt_flg==0){
										tuigeki_ghn_chr_idx=app.req_dam_tbl[a][0];
										app.other_flg&=~(1<<5);
										tuigeki_cnt_flg=1;	
									}
								}
							}
						}
						app.nor_atk_heel_flg=false;
					}
					// Clears the slot so it counts as free on the next pass.
					app.req_dam_tbl[a][0]=-1;
					app.req_dam_tbl[a][1]=0;//命中、回避
					app.req_dam_tbl_num[a]=0;
					app.req_dam_tbl[a][2]=0;
				}
			}
			app.dam_req_idx_max=0;
			app.stan_chk_dam_idx=-1;
			app.tuigeki_set_flg=false;
			// The follow-up check runs once, after every request is applied, so it sees final HP
			// values.
			if(tuigeki_ghn_chr_idx!=-1){
				btl_tuigeki_chk(app,tuigeki_ghn_chr_idx);
			}
			// For living players in areas 0 to 2 without flag bit 24, the first test switches to
			// animation 7 and the second switches back. Their conditions are exact opposites, so
			// one pass never does both. With max HP 1000 the threshold is 200: HP 199 switches to
			// 7.
			for (a=0;a<app.btl_chr_max;a++){
				if(app.btl_chr_hp_write[a]>0){
					if(a<app.btl_ply_max){
						if((app.btl_chr_flg[a]&(1<<24))==0&&app.btl_chr_area[a]<3){
							if(cobj_ani_type[app.scr_hensu[1050+app.btl_chr_area[a]]]==motion_chg_chk(app,a,0)){//受け
								if((app.btl_chr_stat[a]&0xBF00)!=0||app.btl_chr_hp[a]<(app.btl_chr_hp_max[a]/5)){
									
									btl_animation_req(app.scr_hensu[1050+app.btl_chr_area[a]],7,0.0f,0);
									if(app.scr_hensu[1050+app.btl_chr_area[a]+3]!=-1){
										btl_animation_req(app.scr_hensu[1050+app.btl_chr_area[a]+3],7,0.0f,0);
									}
								}
							}
							//復帰//
							if(cobj_ani_type[app.scr_hensu[1050+app.btl_chr_area[a]]]==7){//2連打対策/
								if((app.btl_chr_stat[a]&0xBF00)==0&&app.btl_chr_hp[a]>=(app.btl_chr_hp_max[a]/5)){
									btl_animation_req(app.scr_hensu[1050+app.btl_chr_area[a]],motion_chg_chk(app,a,0),0.0f,0);//通常に戻す（正しくは待機）//
									if(app.scr_hensu[1050+app.btl_chr_area[a]+3]!=-1){
										btl_animation_req(app.scr_hensu[1050+app.btl_chr_area[a]+3],0,0.0f,0);
									}
								}
							}
						}
					}
				}
			}
		}
		// The cleanup runs unless mode is 1, and only if the phase is still 5 after the calls
		// above.
		if(mode!=1&&app.btl_pha==5){
			if((app.other_flg&(1<<4))==0){
				app.btl_chr_flg[app.btl_act_que_tbl[0]]&=~(1<<2);
				app.btl_chr_flg2[app.btl_act_que_tbl[0]]&=~(1<<9);//詠唱オブジェクトIDを解放するために必要//
			}
			// Bits 28 and 1 of flg and bit 19 of flg2 are cleared for every character.
			for(a=0;a<app.btl_chr_max;a++){
				app.btl_chr_flg[a]&=~((1<<28)+(1<<1));
				app.btl_chr_flg2[a]&=~(1<<19);
			}
			app.other_flg&=~(1<<8);
			nor_atk_flg_reset(app);
			if(app.bcombo_num_idx>=app.bcombo_num_max||!app.bcombo_ply_flg){
				app.dam_req_idx_max=0;
			}
		}
		// Requests a redraw of player status after every call, whether or not the queue was
		// drained.
		app.ply_stat_draw_flg=1;
	}
	//同じ陣営なら1//
	private int chr_grp_chk (gameSystem.GameLib app,int idx,int idx2){
		// Players are indices below btl_ply_max and enemies are the rest. With btl_ply_max 4,
		// indices 2 and 3 give 1, and 2 and 5 give 0.
		int ret=0;
		if((idx<app.btl_ply_max&&idx2<app.btl_ply_max)||(idx>=app.btl_ply_max&&idx2>=app.btl_ply_max)){
			ret=1;
		}
		return ret;
	}
	/// <summary>
	/// idx is an enemy slot, not a full character index, as the flg2 lookups at idx+btl_ply_max
	/// show. The outputs are reset first, so enemy numbers outside both ranges end with -1 and
	/// false.
	/// </summary>
	private void get_kibako_item_set (gameSystem.GameLib app,int idx){
		int a,box_kind,rate;
		int rate_sum=0;
		app.takara_item_idx[idx]=-1;
		app.takara_kara_flg[idx]=false;
		int tbl_num;
		if(app.btl_emy_no[idx]>=214&&app.btl_emy_no[idx]<220){
			box_kind=app.btl_emy_no[idx]-214;
			// The roll is 0 to 999, doubled when flg2 bit 22 is set, raised by effect 151 and
			// capped at 999.
			rate=srnd(app)%1000;//宝アイテムの厳密度
			if((app.btl_chr_flg2[idx+app.btl_ply_max]&(1<<22))!=0){
				rate*=2;
			}
			rate+=soubi_kouka_chk(app,-1,151);
			if (rate>=1000){
				rate=999;
			}

			// A 10% chance gives a weapon drop instead of a table item.
			if(srnd(app)%100<10){
				int wep_rank;
				while(true){
					wep_rank=srnd(app)%wep_takara_max[box_kind];
					// Rank 0 is always accepted; any other rank inside the table is kept with chance 1/rank, so
					// high ranks are rare. The item is 100 plus the rank's entry plus 20 times a
					// roll of 0 to 5: rank 1 with a roll of 2 gives 100+6+40=146.
					if(wep_rank<wep_atk_upper_idx.Length&&(wep_rank==0||srnd(app)%wep_rank==0)){
						break;
					}
				}
				app.takara_item_idx[idx]=(short)(100+wep_atk_upper_idx[wep_rank]+20*(srnd(app)%6));
			}else{
				// Walks item and weight pairs until the running sum passes the roll. For box_kind
				// 0 and rate 72, the sums are 70, 70, then 74, so item 10 is chosen.
				tbl_num=takara_tbl[box_kind].Length/2;
				for(a=0;a<tbl_num;a++){
					rate_sum+=takara_tbl[box_kind][a*2+1];
					if(rate<rate_sum){
						app.takara_item_idx[idx]=takara_tbl[box_kind][a*2];
						break;
					}
				}
			}
			// Both rolls must pass, and effect 129 raises the second threshold. For kind 3 at 100%
			// with an effect of 30, the chance is 70%.
			if(srnd(app)%100<kara_percent[box_kind]&&srnd(app)%100>=soubi_kouka_chk(app,-1,129)){
				app.takara_kara_flg[idx]=true;
			}
		}else if(app.btl_emy_no[idx]>=226){
			box_kind=app.btl_emy_no[idx]-226;
			// Enemies numbered 226 and up have a fixed 25% chance of item 381. Otherwise they roll
			// 0 to 499, add half of effect 151 and cap at 499.
			if(srnd(app)%100 < 25){
				//ゼニー出現確率//
				app.takara_item_idx[idx]=381;
			}else{
				rate=srnd(app)%500;
				if((app.btl_chr_flg2[idx+app.btl_ply_max]&(1<<22))!=0){
					rate*=2;
				}
				rate+=soubi_kouka_chk(app,-1,151)/2;
				if(rate>=500){
					rate=499;
				}
				tbl_num=iwa_tbl[box_kind].Length/2;
				for(a=0;a<tbl_num;a++){
					rate_sum+=iwa_tbl[box_kind][a*2+1];
					if(rate<rate_sum){
						app.takara_item_idx[idx]=iwa_tbl[box_kind][a*2];
						break;
					}
				}
			}
			if(srnd(app)%100<iwa_kara_percent[box_kind]&&srnd(app)%100>=soubi_kouka_chk(app,-1,129)){
				app.takara_kara_flg[idx]=true;
			}
		}
		// On a retry the kept result replaces the fresh one. The random draws above still happen,
		// but a retried battle gets the same contents.
		if(app.btl_retry_flg==0){
			app.takara_item_idx_kp[idx]=app.takara_item_idx[idx];
			app.takara_kara_flg_kp[idx]=app.takara_kara_flg[idx];
		}else{
			app.takara_item_idx[idx]=app.takara_item_idx_kp[idx];
			app.takara_kara_flg[idx]=app.takara_kara_flg_kp[idx];
		}
	}
	/// <summary>
	/// idx is a full character index. Mode 0 only sets flag bit 17, which btl_act_end then treats
	/// like a fallen target. Any other mode writes the log message and grants the item.
	/// </summary>
	private void get_takara_set (gameSystem.GameLib app,int idx,int mode){
		if(app.takara_kara_flg[idx-app.btl_ply_max]||app.turuhasi_flg){
			if(mode==0){
				app.btl_chr_flg[idx]|=(1<<17);
			}else{
				// Enemy number 29 pays out the current bonus triple one unit at a time while fewer
				// than 99 are held, then advances to the next triple.
				if(app.btl_emy_no[idx-app.btl_ply_max]==29){
					if(japan){
						btl_msg_log_set(app,item_nam_tbl[lv_toppa_bonus_taru_tbl[app.scr_flg[218]*3+1]]+"を",lv_toppa_bonus_taru_tbl[app.scr_flg[218]*3+2]+"個手に入れた！",80);
					}else{
						btl_msg_log_set(app,e_item_nam_tbl[lv_toppa_bonus_taru_tbl[app.scr_flg[218]*3+1]]+" ",lv_toppa_bonus_taru_tbl[app.scr_flg[218]*3+2]+" found!",80);
					}
					for(int i=0;i<lv_toppa_bonus_taru_tbl[app.scr_flg[218]*3+2];i++){
						if(get_have_item_num(app,lv_toppa_bonus_taru_tbl[app.scr_flg[218]*3+1],0)<99){
							item_chk(app,lv_toppa_bonus_taru_tbl[app.scr_flg[218]*3+1],1);
						}
					}
					app.scr_flg[218]++;
				}else if(app.takara_item_idx[idx-app.btl_ply_max]==381){
					// Item 381 adds agp_add to btl_shouhi_agp_num, capped so it plus kakin_dat_get
					// stays at or below 99999. At 99990 held, a total of 15 is cut to 9.
					int agp_add=1;
					int rnd_val=srnd(app)%(app.btl_emy_no[idx-app.btl_ply_max]-226+1);
					if(japan){
						btl_msg_log_set(app,item_nam_tbl[app.takara_item_idx[idx-app.btl_ply_max]],"を発見した！",80);
					}else{
						btl_msg_log_set(app,e_item_nam_tbl[app.takara_item_idx[idx-app.btl_ply_max]]," discovered!",80);
					}
					app.btl_shouhi_agp_num+=agp_add;
					if(kakin_dat_get(app)+app.btl_shouhi_agp_num>99999){
						app.btl_shouhi_agp_num=99999-kakin_dat_get(app);
					}
				}else{
					if(japan){
						if(app.btl_emy_no[idx-app.btl_ply_max]>=226){
							btl_msg_log_set(app,item_nam_tbl[app.takara_item_idx[idx-app.btl_ply_max]],"を発見した！",80);
						}else{
							btl_msg_log_set(app,item_nam_tbl[app.takara_item_idx[idx-app.btl_ply_max]],"を手に入れた！",80);
						}
					}else{
						if(app.btl_emy_no[idx-app.btl_ply_max]>=226){
							btl_msg_log_set(app,e_item_nam_tbl[app.takara_item_idx[idx-app.btl_ply_max]]," discovered!",80);
						}else{
							btl_msg_log_set(app,e_item_nam_tbl[app.takara_item_idx[idx-app.btl_ply_max]]," found!",80);
						}
					}
					// One unit is granted only while fewer than 99 are held.
					if(app.takara_item_idx[idx-app.btl_ply_max]!=-1){		
						if(get_have_item_num(app,app.takara_item_idx[idx-app.btl_ply_max],0)<99){
							item_chk(app,app.takara_item_idx[idx-app.btl_ply_max],1);
						}
					}		
				}
				// Both outcome branches hold the message for 80 frames and raise kaiwa_flg.
				app.moji_time=80;
				app.kaiwa_flg=true;
			}
		}else{
			if(mode==0){
				app.btl_chr_flg[idx]|=(1<<17);
			}else{
				// Enemies numbered 226 and up use the discover wording, and all others use the
				// empty wording.
				if(japan){
					if(app.btl_emy_no[idx-app.btl_ply_max]>=226){
						btl_msg_log_set2(app,"何も発見できなかった・・・",80);
					}else{
						btl_msg_log_set2(app,"からっぽだった・・・",80);
					}
				}else{
					if(app.btl_emy_no[idx-app.btl_ply_max]>=226){
						btl_msg_log_set2(app,"Nothing discovered...",80);
					}else{
						btl_msg_log_set2(app,"Empty...",80);
					}
	
				}
				app.moji_time=80;
				app.kaiwa_flg=true;
			}
		}
	}
	private void btl_statu_reset (gameSystem.GameLib app,int idx,int flg){
		// Clears the given status bits first, then resets the counter for each listed bit.
		btl_stat_flg_set(app,idx,flg,1);
		if((flg&SYS_KEY_BUTTON_OFF)!=0){
			stat_counter_set(app,idx,1,0,0);
		}
		if((flg&SYS_KEY_BUTTON_MOVE_END)!=0){
			stat_counter_set(app,idx,2,0,0);
		}
		if((flg&(1<<12))!=0){
			stat_counter_set(app,idx,6,0,0);
		}
		if((flg&(1<<13))!=0){
			stat_counter_set(app,idx,KEY_DIR_18,0,0);
		}
		if((flg&(1<<11))!=0){
			stat_counter_set(app,idx,4,0,0);
		}
		if((flg&(1<<15))!=0){
			stat_counter_set(app,idx,5,0,0);
		}
		//計算はしないまま行動回数だけリセット//
		if((flg&((1<<0)+(1<<4)))!=0){
			app.btl_chr_add_agl[idx]=0;
		}
		if((flg&((1<<1)+(1<<5)))!=0){
			app.btl_chr_add_str[idx]=0;
		}
		//守り//
		if((flg&((1<<2)+(1<<6)))!=0){
			app.btl_chr_add_def[idx]=0;
		}
		if((flg&((1<<3)+(1<<7)))!=0){
			app.btl_chr_add_mnd[idx]=0;
		}
	}
}
