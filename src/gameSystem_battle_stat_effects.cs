/*
 * Handles two battle outcomes for a character slot: removing it from the fight, and applying a
 * status or stat change to a target. jyogai_set zeroes the slot's HP, takes it out of the action
 * queue, updates the death and monster counts, and rewrites its flag words. It then logs a message
 * and scales the slot's model to zero on x. kyoutuu_stat_set branches on flg. Four values queue a
 * stat change through para_chg_dat_set. The others call btl_status_set and, only when
 * attack_hit_flg is true afterwards, set a counter and request effects on the target.
 */
using UnityEngine;
using UnityEngine.UI;
public partial class gameSystem
{
	/// <summary>
	/// Removes slot idx from battle. Indices below btl_ply_max are counted as party members; higher
	/// indices lose their area data and shrink btl_mst_max.
	/// </summary>
	private void jyogai_set(GameLib app,int idx)
	{
		// Both HP arrays are zeroed together so neither keeps the old value.
		app.btl_chr_hp[idx]=app.btl_chr_hp_write[idx]=0;
		btl_que_chr_del(app,idx);
		app.btl_chr_death++;
		if(idx<app.btl_ply_max){
			app.btl_ply_death++;
		}
		else{
			area_data_del(app,idx);
			app.btl_mst_max--;
		}
		// Masks clear flag bits in both flag words before one bit is set; the order matters, since
		// setting first could let a mask clear that bit.
		app.btl_chr_flg[idx]&=802840576;
		app.btl_chr_flg[idx]&=-1111515137;
		app.btl_chr_flg2[idx]&=-1067265;
		app.btl_chr_flg[idx]|=524288;
		app.bcombo_ply_flg=false;
		if(japan){
			// The log text depends on whether the acting character, at the front of the action
			// queue, is on the party side.
			if(app.btl_act_que_tbl[0]<app.btl_ply_max){
				btl_msg_log_set2(app,"弾き飛ばした！",60);
			}
			else{
				btl_msg_log_set2(app,"弾き飛ばされた！",60);
			}
		}
		else{
			if(app.btl_act_que_tbl[0]<app.btl_ply_max){
				btl_msg_log_set2(app,"Deflected!",60);
			}
			else{
				btl_msg_log_set2(app,"Deflected!",60);
			}
		}
		// The model slot is offset by btl_ply_max: with btl_ply_max 4 and idx 6, slot 11 gets x
		// scale 0 while y and z keep their stored values.
		M_postScale(9+idx-app.btl_ply_max,0f,app.btl_chr_scale[idx,1],app.btl_chr_scale[idx,2]);
	}
	/// <summary>
	/// The front entry of the action queue is taken as the acting character.
	/// </summary>
	private int btl_skl_act_cha_get(GameLib app)
	{
		int r=app.btl_act_que_tbl[0];
		return r;
	}
	private void kyoutuu_stat_set(GameLib app,int tag,int flg,int num,int rnd,int wait,int miss_flg)
	{
		int val;
		int efe_num=0;
		// Cleared first so the later checks see only the result of this call's btl_status_set.
		app.attack_hit_flg=false;
		if(flg==4){
			val=-50;
			// The change is -50, halved to -25 when the target index is at or above btl_ply_max
			// and btl_esc_flg is false.
			if(!app.btl_esc_flg && tag>=app.btl_ply_max){
				val=-25;
			}
			// When btl_com_dat is 8, 5 is passed in place of 8 as the seventh argument; the same
			// choice repeats in the next three branches.
			if(app.btl_com_dat==8){
				para_chg_dat_set(app,tag,num,wait,4,5,5,KEY_DIR_1,val,miss_flg);
			}
			else{
				para_chg_dat_set(app,tag,num,wait,4,5,8,KEY_DIR_1,val,miss_flg);
			}
			app.ply_stat_draw_flg=1;
		}
		else if(flg==7){
			val=-50;
			if(!app.btl_esc_flg && tag>=app.btl_ply_max){
				val=-25;
			}
			if(app.btl_com_dat==8){
				para_chg_dat_set(app,tag,num,wait,7,5,5,KEY_DIR_4,val,miss_flg);
			}
			else{
				para_chg_dat_set(app,tag,num,wait,7,5,8,KEY_DIR_4,val,miss_flg);
			}
			app.ply_stat_draw_flg=1;
		}
		else if(flg==6){
			val=-50;
			if(!app.btl_esc_flg && tag>=app.btl_ply_max){
				val=-25;
			}
			if(app.btl_com_dat==8){
				para_chg_dat_set(app,tag,num,wait,6,5,5,KEY_DIR_3,val,miss_flg);
			}
			else{
				para_chg_dat_set(app,tag,num,wait,6,5,8,KEY_DIR_3,val,miss_flg);
			}
			app.ply_stat_draw_flg=1;
		}
		else if(flg==5){
			val=-50;
			if(!app.btl_esc_flg && tag>=app.btl_ply_max){
				val=-25;
			}
			if(app.btl_com_dat==8){
				para_chg_dat_set(app,tag,num,wait,5,5,5,KEY_DIR_2,val,miss_flg);
			}
			else{
				para_chg_dat_set(app,tag,num,wait,5,5,8,KEY_DIR_2,val,miss_flg);
			}
			app.ply_stat_draw_flg=1;
		}
		else if(flg==11){
			// From here on, each branch lets btl_status_set decide the hit, then sets a counter
			// and spawns the matching effect on the target.
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				stat_counter_set(app,tag,4,5,8);
				efe_pos_set(app,tag,efe_num);
				effect_request2(14,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
				sub_chr_effect_req_chk2(app,14,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}
		else if(flg==KEY_DIR_SC_DN){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				// Only this branch sets an extra flag bit on the target when it hits.
				app.btl_chr_flg[tag]|=134217728;
				stat_counter_set(app,tag,KEY_DIR_18,5,8);
				efe_pos_set(app,tag,efe_num);
				effect_request2(KEY_DIR_SC_DN,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
				sub_chr_effect_req_chk2(app,KEY_DIR_SC_DN,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}
		else if(flg==10){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				if(app.btl_com_dat==8){
					stat_counter_set(app,tag,2,4,4);
				}
				else{
					stat_counter_set(app,tag,2,4,6);
				}
				efe_pos_set(app,tag,efe_num);
				effect_request2(11,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
				sub_chr_effect_req_chk2(app,11,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}
		else if(flg==KEY_DIR_SC_UP){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				stat_counter_set(app,tag,6,5,8);
				efe_pos_set(app,tag,efe_num);
				effect_request2(KEY_DIR_2,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
				sub_chr_effect_req_chk2(app,KEY_DIR_2,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}
		else if(flg==9){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				stat_counter_set(app,tag,1,5,8);
				efe_pos_set(app,tag,efe_num);
				effect_request2(10,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
				sub_chr_effect_req_chk2(app,10,app.btl_act_que_tbl[0],tag,wait,1,1);
			}
		}
		else if(flg==KEY_DIR_2){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				// If the target already has this stat bit, the bits are cleared and no counter or
				// effect follows.
				if((app.btl_chr_stat[tag]&SYS_KEY_BUTTON_ON)!=0){
					app.btl_chr_stat[tag]&=-65793;
				}
				else{
					if(app.btl_com_dat==8){
						stat_counter_set(app,tag,0,4,4);
					}
					else{
						stat_counter_set(app,tag,0,5,8);
					}
					efe_pos_set(app,tag,efe_num);
					// This branch and the flg 8 branch use effect_request instead of
					// effect_request2.
					effect_request(4,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
					sub_chr_effect_req_chk2(app,4,app.btl_act_que_tbl[0],tag,wait,1,1);
				}
			}
		}
		else if(flg==8){
			btl_status_set(app,tag,flg,rnd);
			if(app.attack_hit_flg){
				// Same clear-instead-of-apply rule as the KEY_DIR_2 branch, tested against a
				// different bit.
				if((app.btl_chr_stat[tag]&65536)!=0){
					app.btl_chr_stat[tag]&=-65793;
				}
				else{
					stat_counter_set(app,tag,3,5,8);
					efe_pos_set(app,tag,efe_num);
					effect_request(4,app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],tag+1,wait,btl_efe_size_get(app,tag),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
					sub_chr_effect_req_chk2(app,4,app.btl_act_que_tbl[0],tag,wait,1,1);
				}
			}
		}
	}
}
