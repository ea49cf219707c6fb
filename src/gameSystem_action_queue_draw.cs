/*
 * Runs the battle's turn order and draws its on-screen bar. Each character holds a countdown in
 * btl_act_que_time_cnt. que_tbl_move_chk lowers these countdowns by an agility-based speed, and
 * que_tbl_reset keeps btl_act_que_tbl sorted so that entry 0 is the next actor. When a countdown
 * reaches zero, act_que_time_cnt_zero_chk raises act_chr_flg; the attack, skill or item setters
 * then prepare that head actor's command and move btl_pha to 4. que_tbl_move_draw maps each
 * countdown onto a horizontal bar, act_time_ini staggers the countdowns, and btl_chr_img_init and
 * btl_chr_img_set manage four enemy image slots and the battle objects.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// Pattern number of each enemy's queue-bar icon, looked up by btl_chr_img_no in
	/// que_tbl_move_draw.
	/// </summary>
	int[] mon_icon_tbl = new int[256];
	/// <summary>
	/// btl_item_use_dat_set reads this at item effect minus 1, so effect 1 yields 100 and effects
	/// 2-8 yield 0 as initialised.
	/// </summary>
	short[] item_heal_hp_add_tbl = new short[8]{ 100, 0, 0, 0, 0, 0, 0, 0 };	// 効果 1-8 (100: the example of menu_ctrl's split)
	/// <summary>
	/// Read at effect minus 9, so effect 9 yields 100.
	/// </summary>
	short[] item_heal_mp_add_tbl = new short[5]{ 100, 0, 0, 0, 0 };	// 効果 9-13
	/// <summary>
	/// Read at effect minus 66 (0x42); all four entries start at 0.
	/// </summary>
	short[] item_skill_gage_add_tbl = new short[4];	// 効果 0x42-0x45
	/// <summary>
	/// Sets btl_chr_pos for every slot. A player gets 0 or 1 from the flag at
	/// scr_hensu[538+character number], where the character number comes from scr_hensu[1050+area].
	/// Enemies are placed by area: 0-8 give 0, 9-11 give 1, and 12 and up give 2, so area 10 gives
	/// 1. Enemy entries sit after the players, hence the i+btl_ply_max offset. An enemy whose
	/// btl_chr_ptn[i] is negative keeps its old value.
	/// </summary>
	void btl_chr_pos_set(GameLib app){
		int	i;
		
		i = 0;
		while( i < app.btl_ply_max ){
			if( app.scr_hensu[538+app.scr_hensu[1050+app.btl_chr_area[i]]] == 0 ){
				app.btl_chr_pos[i] = 0;
			}
			else{
				app.btl_chr_pos[i] = 1;
			}
			
			i++;
		}
		i = 0;
		while( i < app.btl_emy_max ){
			if( app.btl_chr_ptn[i] >= 0 ){
				if( app.btl_chr_area[i+app.btl_ply_max] <= 8 ){
					app.btl_chr_pos[i+app.btl_ply_max] = 0;
				}
				else if( app.btl_chr_area[i+app.btl_ply_max] <= 11 ){
					app.btl_chr_pos[i+app.btl_ply_max] = 1;
				}
				else{
					app.btl_chr_pos[i+app.btl_ply_max] = 2;
				}
			}
			
			i++;
		}
	}
	/// <summary>
	/// Tears down battle graphics. It deletes image keys and sets all four mst_img_tbl slots to -1
	/// so btl_chr_img_set can hand them out again. It also deletes per-character objects and
	/// textures, then destroys every live effect GameObject and nulls its reference.
	/// </summary>
	void btl_chr_img_init(GameLib app){
		
		int	i;
		int j;
		GameObject obj;

		image_delete(app, KEY_DIR_3);
		image_delete(app, KEY_DIR_4);
		image_delete(app, KEY_DIR_18);
		image_delete(app, 7);
		image_delete(app, KEY_DIR_23);
		
		i = 0;
		while(i < 4){
			image_delete(app, KEY_DIR_9+i);
			
			i++;
		}
		i = 0;
		while( i < 4 ){
			app.mst_img_tbl[i] = -1;
			i++;
		}
		i = 0;
		while( i < 6 ){
			// Object records at or above the count in sys_save[KEY_DIR_29] are removed; lower ones
			// stay.
			if( i >= app.sys_save[KEY_DIR_29] ){
				deleteGameObjectRec(i);
			}
			if( i < 7 ){
				
				deleteGameObjectRec(KEY_DIR_1+i);
				j = 0; while(j < KEY_DIR_2){ deleteGameObjectRec(KEY_DIR_7+i*KEY_DIR_2+j); j++; }
				// Shadow objects are removed only when shadows are off.
				if( !app.shadow_use_flg ){
					deleteGameObjectRec(118+i);
				}
				deleteTexRec(100+i);
				deleteTexRec(114+i);
				deleteTexRec(122+i);
			}
			
			i++;
		}
		
		deleteGameObjectRec(6);
		
		if( !app.shadow_use_flg ){
			deleteGameObjectRec(124);
		}
		
		// Objects 9-12 and their textures are removed only when btl_short_cut_num is below
		// KEY_DIR_2. With shadows on, shadow objects 126-129 are kept only while scr_hensu[317] is
		// 166 or 171.
		if (app.btl_short_cut_num < KEY_DIR_2){
			i = 0;
			while( i < 4 ){
				deleteGameObjectRec(9+i);
				if( !app.shadow_use_flg ){
					deleteGameObjectRec(126+i);
				}
				else if( app.scr_hensu[317] != 166 && app.scr_hensu[317] != 171 ){
					deleteGameObjectRec(126+i);
				}
				deleteTexRec(108+i);
				
				i++;
			}
		}
		i = 0;
		while( i < KEY_DIR_27 ){
			app.btl_obj_ani_req[i] = null;
			i++;
		}
		// Each reference is nulled right after Destroy, so a second call skips it.
		if( app.lboss_gokou_id != null ){
			GameObject.Destroy( app.lboss_gokou_id );
			app.lboss_gokou_id = null;
		}
		if( app.lboss_gokou_id2 != null ){
			UnityEngine.Object.Destroy( app.lboss_gokou_id2 );
			app.lboss_gokou_id2 = null;
		}
		i = 0;
		while( i < 10 ){
			if( app.btl_efe_obj_id_tag[ i ] != null ){
				UnityEngine.Object.Destroy( app.btl_efe_obj_id_tag[ i ] );
				app.btl_efe_obj_id_tag[ i ] = null;
			}
			
			i++;
		}
		i = 0;
		while( i < 8 ){
			if( app.btl_efe_obj_id[ i ] != null ){
				UnityEngine.Object.Destroy( app.btl_efe_obj_id[ i ] );
				app.btl_efe_obj_id[ i ] = null;		
			}
			if( app.btl_efe_obj_id_ijou[ i ] != null ){
				UnityEngine.Object.Destroy( app.btl_efe_obj_id_ijou[ i ] );
				app.btl_efe_obj_id_ijou[ i ] = null;		
			}
			i++;
		}
		i = 0;
		while( i < 4 ){
			if( app.btl_efe_obj_id_emy[ i ] != null ){
				UnityEngine.Object.Destroy( app.btl_efe_obj_id_emy[ i ] );
				app.btl_efe_obj_id_emy[ i ] = null;		
			}
			i++;
		}

		// Finally clears the kept texture names and returns 2D object 1 to unit scale.
		keep_read_tex_name_reset();
		obj = gobj2d_tbl[1];
		obj.transform.localScale = new Vector3(1f,1f,1);	
		
	}
	/// <summary>
	/// Returns the image key for an enemy image. A negative img_no gives KEY_DIR_3; otherwise the
	/// key is KEY_DIR_9 plus the index of one of four slots in mst_img_tbl. With pal_flg 0, a slot
	/// already holding img_no is reused; otherwise, or when nothing matches, the first free (-1)
	/// slot is claimed. With no match and no free slot it returns -1.
	/// </summary>
	short btl_chr_img_set(GameLib app,int img_no,int pal_flg,int idx){
		
		int	i;
		int	tbl_max;
		short	ret = -1;

				
		if( img_no < 0 ){
			ret = KEY_DIR_3;
		}
		else{
			i = 0;
			if( pal_flg == 0 ){
				while(i < 4){
					if( app.mst_img_tbl[i] == img_no ){
						break;
					}
					i++;
				}
			}
			else{
				// A non-zero pal_flg starts past the table, skipping the reuse search and forcing
				// a fresh slot.
				i = 4;
			}
			tbl_max = 4;
			if( i < tbl_max ){
				ret = ( short )( KEY_DIR_9+i+pal_flg*4 );
			}
			else{
				i = 0;
				while(i < 4){
					if( app.mst_img_tbl[i] < 0 ){
						break;
					}
					i++;
				}
				if( i < 4 ){
					// Claiming a slot records the image and zeroes its four all_ptn entries; slot
					// 2 clears all_ptn[2740..2743], since (683+2)*4 is 2740.
					app.mst_img_tbl[i] = ( short )img_no;
					app.all_ptn[(683+i)*4+0]=0;
					app.all_ptn[(683+i)*4+1]=0;
					app.all_ptn[(683+i)*4+2]=0;
					app.all_ptn[(683+i)*4+3]=0;
					ret = ( short )( KEY_DIR_9+i );
				}
			}
		}
		
		return ret;
	}

	/// <summary>
	/// Prepares a plain attack for the queue head btl_act_que_tbl[0]: command 1, phase 4 and actor
	/// flag bit 2, then gauge gains. A wait of 10 applies only when animations are on
	/// (sys_save[KEY_DIR_8] at least 1), auto battle is off and btl_auto_flg_chg_chk_flg is clear.
	/// Otherwise the animation time drops to 6 with no wait and atk_auto_flg is set.
	/// </summary>
	void btl_attack_dat_set(GameLib app){
		int charidx;
		
		charidx = app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[0]]];
		app.skillIdxSta = 0;
		app.btlaniTime = app.startbtlaniTime = app.btlaniTime = KEY_DIR_16;
		if( !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg ){
			app.atk_btl_wait = 10;
		}
		else{
			app.btlaniTime = 6;
			app.atk_btl_wait = 0;
			app.atk_auto_flg = true;
		}
		app.selBtl = 3;
		app.btl_com_dat = 1;
		app.btl_effect = KEY_DIR_SC_DN;
		app.btl_pha = 4;
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 2;
		
		bpw_gauge_add_sub( app, app.btl_act_que_tbl[0], KEY_DIR_11, 1 );
		chr_bskill_gauge_add_sub(app,charidx,KEY_DIR_11,1);

	}

	/// <summary>
	/// Prepares a skill for the queue head. s_idx picks the skill number out of have_item_list, and
	/// tag is the chosen target. Flag bit 4 on the actor is what que_tbl_move_draw uses to frame a
	/// waiting skill user. Spent SP is written to both btl_chr_sp and btl_chr_sp_write and is
	/// mirrored into scr_hensu[410+character number].
	/// </summary>
	void btl_skill_use_dat_set(GameLib app,int s_idx,int tag){
		int charidx;
		string	s;

		app.btl_com_dat = 2;
		app.k_skl_idx = app.have_item_list[s_idx];
		app.skillIdxSta = app.have_item_list[s_idx];
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
		app.btl_chr_skill[app.btl_act_que_tbl[0]] = ( short )app.k_skl_idx;
		app.btl_moji_flg |= 0x800;
		app.btlaniTime = KEY_DIR_10;
		app.moji_time = KEY_DIR_8;
		app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = ( sbyte )tag;
		app.btl_effect = KEY_DIR_10;
		app.btl_pha = 4;
		charidx = app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[0]]];
		// A member's skill spends its SP (skills 72..146 draw from other pools), as on the field.
		if( app.btl_act_que_tbl[0] < app.btl_ply_max && ( app.skillIdxSta < 72 || app.skillIdxSta >= 147 ) ){
			app.btl_chr_sp[app.btl_act_que_tbl[0]] = app.btl_chr_sp_write[app.btl_act_que_tbl[0]] -= ace_shouhi_sp_get( app, app.btl_act_que_tbl[0], skill_data_tbl[app.skillIdxSta][0], app.skillIdxSta );
			app.scr_hensu[410+charidx] = ( short )app.btl_chr_sp[app.btl_act_que_tbl[0]];
		}

		// Unless the skill's field 4 is 10, a particle named efe_wait plus the character number is
		// spawned at the actor. It is then found by that name and kept in btl_efe_obj_id so
		// btl_chr_img_init can destroy it. Field value 10 sets non_pos_reset_flg instead.
		if( skill_data_tbl[app.skillIdxSta][4] - 10 != 0  ){
			s = string.Format( "efe_wait{0}",  charidx );
			efe_pos_set( app, app.btl_act_que_tbl[0],1 );
			efe_particle_set(0,app.efe_pos[0]/100f,app.efe_pos[1]/100f,app.efe_pos[2]/100f,0,1,1,0,new Vector3(0,0,0),new Vector3(0,0,0),s);
			app.btl_efe_obj_id[charidx] = GameObject.Find( s );
		}
		else{
			app.non_pos_reset_flg = true;
			
		}

	}

	
	/// <summary>
	/// Appends to have_item_list every held entry whose number is below no_max and whose effect
	/// field lies in efe_min..efe_max inclusive, in inventory order. The count is in
	/// scr_hensu[1237] and the item numbers start at scr_hensu[1238]. have_item_list_max is not
	/// reset here.
	/// </summary>
	void btl_item_list_set(GameLib app,int no_max,int efe_min,int efe_max){
		int	i;
		i = 0;
		while( i < app.scr_hensu[1237] ){
			if( app.scr_hensu[1238+i] < no_max && item_dat_tbl[app.scr_hensu[1238+i]][2] >= efe_min  && item_dat_tbl[app.scr_hensu[1238+i]][2] <= efe_max ){
				app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1238+i];
			}
			i++;
		}
	}

	/// <summary>
	/// Draws the action-order bar: a half-tone background and frame pieces. When scr_flg[89] is set
	/// it adds an upper strip with a gauge and the percentage from scr_hensu[393]. Each living
	/// character's icon sits at x = W*countdown/(btl_act_stn_time*KEY_DIR_26), clamped to W, where
	/// W = 584+screen_ofx-10-KEY_DIR_SHARP. A countdown of 0 sits at the left edge, and enemy icons
	/// sit KEY_DIR_16 lower.
	/// </summary>
	void que_tbl_move_draw(GameLib app){

		int	x,y;
		int	i;
		int	ox,oy,ox1;
		int	x1;
		Color reqCol;
		
		x = -screen_ofx;
		y = 576+screen_ofy;
		ox = x;
		oy = y-KEY_DIR_7;
		x1 = 577+screen_ofx;
		reqCol = req_col2;
		setColor(0);
		if( app.scr_flg[89] != 0 ){
			fillRect_half( x+4,y+6-KEY_DIR_13,x1-8,94,77);
		}
		else{
			fillRect_half( x+4,y+6,x1-8,94,KEY_DIR_ANA_ALL);
		}
		req_col2 = reqCol;
		if( app.scr_flg[89] != 0 ){
			draw_ptn_sub(app,KEY_DIR_ASTER,ox+231-60,oy,100,100,0);
			draw_ptn_sub(app,KEY_DIR_MOVE,ox+232+333-USER_KEY_BUTTON_MAX,oy,100,100,0);
			draw_ptn_sub(app,KEY_DIR_MOVE,ox+220-KEY_DIR_ALL,oy,100,100,0);
			draw_ptn_sub(app,KEY_DIR_SHARP,ox+10,oy,(x1-KEY_DIR_6)*100/KEY_DIR_6,100,0);
		}
		
		draw_ptn_sub(app,229,x+10,y,(x1-KEY_DIR_6)*100/KEY_DIR_6,100,0);
		draw_ptn_sub(app,228,x,y,100,100,0);
		draw_ptn_sub(app,230,x+58-14,y,100,100,0);
		draw_ptn_sub(app,229,x+KEY_DIR_ANA_ALL3,y,100,100,0);
		draw_ptn_sub(app,230,x+x1-10,y,100,100,0);
		if( app.scr_flg[89] != 0 ){
			draw_ptn_sub(app,KEY_DIR_ASTER,ox,oy,100,100,0);
			draw_ptn_sub(app,KEY_DIR_MOVE,ox+x1-10,oy,100,100,0);
			draw_ptn_sub(app,KEY_DIR_18,ox+5,oy+7,100,100,0);
			if( app.scr_hensu[393] != 0 ){
				draw_ptn_sub(app,278,ox+230-KEY_DIR_ALL,oy+6,app.scr_hensu[393],100,0);
			}
			setFont(0,KEY_DIR_2);
			__setColor(app,0x00ffffff);
			drawString_sub(app,app.scr_hensu[393]+"%",ox+538+screen_ofx/2,oy+4,9);
			
		}
		// ox1 is the countdown that maps to the right end of the bar.
		ox1 = app.btl_act_stn_time*KEY_DIR_26;
		// Walking from the back of the queue down to entry 0 draws the next actor last, on top of
		// any overlap.
		i = app.btl_chr_max-app.btl_chr_death-1;
		while( i >= 0){
			if( app.btl_chr_hp[app.btl_act_que_tbl[i]] > 0 ){
				x = ( 584+screen_ofx-10-KEY_DIR_SHARP )*app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]/ox1;
				if( x > 584+screen_ofx-10-KEY_DIR_SHARP ){
					x = 584+screen_ofx-10-KEY_DIR_SHARP;
				}
				if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
					// While the head player is ready to act, its icon is pinned to the left edge.
					if( i == 0 && app.act_chr_flg ){
						x = 0;
					}
					
					// Character number 6 takes its icon from scr_hensu[249]; others use 148 plus
					// their number.
					if( app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[i]]] == 6 ){
						draw_ptn(app,357+app.scr_hensu[249],ox+x+5,oy+4);
					}
					else{
						draw_ptn(app,148+app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[i]]],ox+x+5,oy+4);
					}
					// Pattern 156 frames every queued skill user except the head.
					if( (app.btl_chr_flg[app.btl_act_que_tbl[i]] & 4) != 0 && i != 0 ){
						draw_ptn(app,156,ox+x+4,oy+3);
					}
				}
				else{
					int wk_size=100;
					// An element value of 1 or more picks badge 153+value-1; 0 picks badge 155.
					if( app.btl_mst_zoku[app.btl_act_que_tbl[i]-app.btl_ply_max] != 0 ){
						draw_ptn(app,153+app.btl_mst_zoku[app.btl_act_que_tbl[i]-app.btl_ply_max]-1,ox+x+5,oy+4+KEY_DIR_16);
					}
					else{
						draw_ptn(app,155,ox+x+5,oy+4+KEY_DIR_16);
					}
					// Enemy numbers 220-225 with non-zero agility show icon 283 instead of their
					// mon_icon_tbl entry.
					if( app.btl_emy_no[ app.btl_act_que_tbl[i]-app.btl_ply_max ] >= 220 && 
						app.btl_emy_no[ app.btl_act_que_tbl[i]-app.btl_ply_max ] < 226 &&
						app.btl_chr_agl[ app.btl_act_que_tbl[i] ] != 0 ){
							draw_ptn_sub(app,283,ox+x+5+6,oy+5+KEY_DIR_16+2,wk_size,wk_size,0);
					}else{
							draw_ptn_sub(app,mon_icon_tbl[app.btl_chr_img_no[app.btl_act_que_tbl[i]]],ox+x+5+6,oy+5+KEY_DIR_16+2,wk_size,wk_size,0);
					}
					if( (app.btl_chr_flg[app.btl_act_que_tbl[i]] & 4) != 0 && i != 0 ){
						draw_ptn(app,156,ox+x+4,oy+3+KEY_DIR_16);
					}
				}
			}
			i--;
		}
		// In phase 2, with an enemy chosen in com_set_selUse and a head not already on a skill,
		// that enemy's icon is redrawn with frame 157. The frame blinks because sysTim%KEY_DIR_10
		// is below KEY_DIR_SC_UP for only part of each cycle. com_set_selUse counts enemies, so
		// btl_ply_max is added wherever the arrays span all characters.
		if( app.btl_pha == 2 && app.com_set_selUse != -1 && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0 ){
			x = ( 584+screen_ofx-10-KEY_DIR_SHARP )*app.btl_act_que_time_cnt[app.com_set_selUse+app.btl_ply_max]/ox1;
			if( x > 584+screen_ofx-10-KEY_DIR_SHARP ){
				x = 584+screen_ofx-10-KEY_DIR_SHARP;
			}
			int	wk_size=100;
			if( app.btl_mst_zoku[app.com_set_selUse] != 0 ){
				draw_ptn(app,153+app.btl_mst_zoku[app.com_set_selUse]-1,ox+x+5,oy+4+KEY_DIR_16);
			}
			else{
				draw_ptn(app,155,ox+x+5,oy+4+KEY_DIR_16);
			}
			if( app.btl_emy_no[ app.com_set_selUse ] >= 220 && 
				app.btl_emy_no[ app.com_set_selUse ] < 226 &&
				app.btl_chr_agl[ app.com_set_selUse+app.btl_ply_max ] != 0 ){
					draw_ptn_sub(app,283,ox+x+5+6,oy+5+KEY_DIR_16+2,wk_size,wk_size,0);
			}else{
					draw_ptn_sub(app,mon_icon_tbl[app.btl_chr_img_no[app.com_set_selUse+app.btl_ply_max]],ox+x+5+6,oy+5+KEY_DIR_16+2,wk_size,wk_size,0);
			}
			if( app.sysTim%KEY_DIR_10 < KEY_DIR_SC_UP ){
				draw_ptn(app,157,ox+x+4,oy+3+KEY_DIR_16);
			}
		}
		else if( app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4){
			if( app.Attack_Target != -1 ){
				i = app.btl_chr_max-app.btl_chr_death-1;
				while( i >= 0){
					int j;
					int	wk_size=100;
					j = 0;
					// Scans up to 4000 target entries and skips -1. The head player also matches
					// when its area modulo 3 equals a target's area.
					while( j < 4000 ){
						if( app.btl_tag_set_tbl[j] != -1 && ( app.btl_act_que_tbl[i] == app.btl_tag_set_tbl[j]
							|| ( i == 0 && app.btl_act_que_tbl[i] < app.btl_ply_max && app.btl_chr_area[app.btl_act_que_tbl[i]]%3 == app.btl_chr_area[app.btl_tag_set_tbl[j]] ) ) ){
							break;
						}
						j++;
					}
					if( j < 4000 ){
						x = ( 584+screen_ofx-10-KEY_DIR_SHARP )*app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]/ox1;
						if( x > 584+screen_ofx-10-KEY_DIR_SHARP ){
							x = 584+screen_ofx-10-KEY_DIR_SHARP;
						}
						if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
							if( i == 0 && app.act_chr_flg ){
								x = 0;
							}
							if( app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[i]]] == 6 ){
								draw_ptn(app,357+app.scr_hensu[249],ox+x+5,oy+4);
							}
							else{
								draw_ptn(app,148+app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[i]]],ox+x+5,oy+4);
							}
							if( app.sysTim%KEY_DIR_10 < KEY_DIR_SC_UP ){
								draw_ptn(app,157,ox+x+4,oy+3);
							}
						}
						else{
							wk_size=100;
							if( app.btl_mst_zoku[app.btl_act_que_tbl[i]-app.btl_ply_max] != 0 ){
								draw_ptn(app,153+app.btl_mst_zoku[app.btl_act_que_tbl[i]-app.btl_ply_max]-1,ox+x+5,oy+4+KEY_DIR_16);
							}
							else{
								draw_ptn(app,155,ox+x+5,oy+4+KEY_DIR_16);
							}
							if( app.btl_emy_no[ app.btl_act_que_tbl[i]-app.btl_ply_max ] >= 220 && 
								app.btl_emy_no[ app.btl_act_que_tbl[i]-app.btl_ply_max ] < 226 &&
								app.btl_chr_agl[ app.btl_act_que_tbl[i] ] != 0 ){
									draw_ptn_sub(app,283,ox+x+5+6,oy+5+KEY_DIR_16+2,wk_size,wk_size,0);
							}else{
									draw_ptn_sub(app,mon_icon_tbl[app.btl_chr_img_no[app.btl_act_que_tbl[i]]],ox+x+5+6,oy+5+KEY_DIR_16+2,wk_size,wk_size,0);
							}
							if( app.sysTim%KEY_DIR_10 < KEY_DIR_SC_UP ){
								draw_ptn(app,157,ox+x+4,oy+3+KEY_DIR_16);
							}
						}
					}
					i--;
				}
			}
		}
	}
	/// <summary>
	/// Advances the countdowns until someone may act, and does nothing while act_chr_flg or
	/// kakure_end_flg is set. Each pass subtracts a speed from every living character without flag
	/// 0x01000000 or status 0x2000, clamps at 0, and re-sorts the queue. Outside auto battle it
	/// runs one pass per call. In auto battle it repeats until an actor is ready, and after 201
	/// passes it forces act_chr_flg.
	/// </summary>
	void que_tbl_move_chk(GameLib app){
		int	i;
		int	j;
		int	x;
		int	chrspd;
		bool	flg = false;

		if( !app.act_chr_flg && !app.kakure_end_flg ){
			chrspd = 0;
			while( true ){
				flg = act_que_time_cnt_zero_chk(app);
				if( !flg ){
					for( i = 0; i < app.btl_chr_max; i++ ){	// 素早さを算出
						if( app.btl_chr_hp[i] > 0 &&
							(app.btl_chr_flg[i] & 0x01000000 ) == 0
						){
							// Players count down only from areas 0-2; enemies always do.
							if( i >= app.btl_ply_max || app.btl_chr_area[i] < 3 ){
							
								// Speed is base plus second agility plus a percent bonus on base:
								// 50 + 10 + 50*20/100 = 70.
								j = app.btl_chr_agl[i] + app.btl_chr_agl2[i] + app.btl_chr_agl[i]*(app.btl_chr_add_agl[i]+app.btl_chr_add_agl2[i])/100;
								// A player in areas 0-2 with someone three areas behind averages
								// with that partner's agility: (70+40)/2 = 55.
								if( app.btl_chr_area[i] < 3 && app.scr_hensu[1050+app.btl_chr_area[i]+3] != -1 ){
									x = btl_area_chr_get( app, app.btl_chr_area[i]+3 );
									j = (j + app.btl_chr_agl[x])/2;
								}
								// Leader effect 8 raises enemy speed by KEY_DIR_1 percent.
								if( app.leader_kouka == 8 && i >= app.btl_ply_max ){
									j += j*KEY_DIR_1/100;
								}
							
								if ( btl_stat_chk(app,i,0x2000) == 0 ) {
									app.btl_act_que_time_cnt[i] -= j;
									if( app.btl_act_que_time_cnt[i] <= 0 ){
										app.btl_act_que_time_cnt[i] = 0;
									}
								}
							}
						}
					}
					act_que_time_cnt_zero_chk(app);
				}
				// Re-sorting after every pass keeps entry 0 the lowest countdown for drawing and
				// for the zero check.
				que_tbl_reset(app);
				if( app.act_chr_flg || flg || !app.btl_auto_flg ){
					break;
				}
				chrspd++;
				if(chrspd>200){
					app.act_chr_flg = true;
					break;
				}
			}	
		}
	}
	/// <summary>
	/// Looks at the first btl_chr_max-btl_chr_death queue entries in order. The first one that is
	/// alive, free of status 0x2000 and at or below 0 has its countdown clamped to 0; the queue is
	/// re-sorted, act_chr_flg is raised and true is returned. If none qualifies it returns false
	/// and changes nothing.
	/// </summary>
	bool act_que_time_cnt_zero_chk(GameLib app){
		
		int	j;
		int i;
		
		bool flg = false;
		
		for( i = 0; i < app.btl_chr_max-app.btl_chr_death; i++ ){
			if( app.btl_chr_hp[app.btl_act_que_tbl[i]] > 0 ){
				if ( btl_stat_chk(app,app.btl_act_que_tbl[i],0x2000) == 0 ) {
					if( app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] <= 0 ){
						app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = 0;
						que_tbl_reset(app);
						app.act_chr_flg = true;
						flg = true;
						break;
					}
				}
			}
		}
		
		return flg;
	}
	/// <summary>
	/// Sorts the first btl_chr_max-btl_chr_death entries ascending by countdown with pairwise
	/// swaps, so entry 0 holds the smallest. It returns without sorting while scr_btl_wait_idx is
	/// not -1 and btl_tut_flg is non-zero, which freezes the order.
	/// </summary>
	void que_tbl_reset(GameLib app){
		int	i;
		int	j;
		int	k = 0;

		if( app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0 ){
			return;
		}
		for( i = 0; i < app.btl_chr_max-app.btl_chr_death-1; i++ ){
			for( j = i+1; j < app.btl_chr_max-app.btl_chr_death; j++ ){
				if( app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] < app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] ){
					k = app.btl_act_que_tbl[i];
					app.btl_act_que_tbl[i] = app.btl_act_que_tbl[j];
					app.btl_act_que_tbl[j] = ( short )k;
				}
			}
		}
	}
	/// <summary>
	/// Staggers countdowns, with W the bar width from que_tbl_move_draw and step KEY_DIR_SC_DN. In
	/// modes 0 and 1, j starts at the larger side count minus 1 and falls per entry, scaling player
	/// or enemy countdowns by (W-step*j)*100/W percent. With W 500, step 20 and j 2 that gives 92,
	/// so 1000 becomes 920. Modes 2 and 3 place one side step*j pixels from the left and scale the
	/// other side. Other modes change nothing.
	/// </summary>
	void act_time_ini(GameLib app,int mode){

		int	i;
		int	j;
		
		j = app.btl_ply_max;
		if( app.btl_ply_max < app.btl_emy_max ){
			j = app.btl_emy_max;
		}
		j--;
		if( mode == 0 ){
			i = 0;
			while( i < app.btl_chr_max){
				if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]*( ( 584+screen_ofx-10-KEY_DIR_SHARP-KEY_DIR_SC_DN*j )*100/(584+screen_ofx-10-KEY_DIR_SHARP) )/100;
					j--;
				}
				
				i++;
			}
		}
		else if( mode == 1 ){
			i = 0;
			while( i < app.btl_chr_max){
				if( app.btl_act_que_tbl[i] >= app.btl_ply_max ){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]*( ( 584+screen_ofx-10-KEY_DIR_SHARP-KEY_DIR_SC_DN*j )*100/(584+screen_ofx-10-KEY_DIR_SHARP) )/100;
					j--;
				}
				i++;
			}
		}
		else if( mode == 2 ){
			j = 0;
			i = 0;
			while( i < app.btl_chr_max){
				if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
					// A countdown of btl_act_stn_time*KEY_DIR_26*d/W is what que_tbl_move_draw
					// maps to pixel d, so the players line up one step apart from the left edge.
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_stn_time*KEY_DIR_26*( KEY_DIR_SC_DN*j )/(584+screen_ofx-10-KEY_DIR_SHARP);
					j++;
				}
				i++;
			}
			j = app.btl_emy_max-1;
			i = 0;
			while( i < app.btl_chr_max){
				if( app.btl_act_que_tbl[i] >= app.btl_ply_max ){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]*( ( 584+screen_ofx-10-KEY_DIR_SHARP-KEY_DIR_SC_DN*j )*100/(584+screen_ofx-10-KEY_DIR_SHARP) )/100;
					j--;
				}
				i++;
			}
		}
		else if( mode == 3 ){
			j = 0;
			i = 0;
			while( i < app.btl_chr_max){
				if( app.btl_act_que_tbl[i] >= app.btl_ply_max ){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_stn_time*KEY_DIR_26*( KEY_DIR_SC_DN*j )/(584+screen_ofx-10-KEY_DIR_SHARP);
					j++;
				}
				i++;
			}
			j = app.btl_ply_max-1;
			i = 0;
			while( i < app.btl_chr_max){
				if( app.btl_act_que_tbl[i] < app.btl_ply_max ){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]*( ( 584+screen_ofx-10-KEY_DIR_SHARP-KEY_DIR_SC_DN*j )*100/(584+screen_ofx-10-KEY_DIR_SHARP) )/100;
					
					j--;
				}
				
				i++;
			}
		}
	}
	/// <summary>
	/// Prepares an item use for the queue head: command 3, effect 14 and phase 4. The use count is
	/// capped at 4, one unit is taken from scr_flg[660+item], and actor flag 0x10000000 is set.
	/// mode 0 restores the actor's alpha and colour. Any other mode derives btl_damage_point from
	/// the item's effect bits, leaving it -1 when no bit matches.
	/// </summary>
	void btl_item_use_dat_set(GameLib app,int i_idx,int mode,int tag){
		
		app.btl_com_dat = 3;
		app.btl_effect = 14;
		app.btl_pha = 4;
		app.btl_item_use_cnt++;
		if( app.btl_item_use_cnt > 4 ){
			app.btl_item_use_cnt = 4;
		}
		app.scr_flg[660+app.have_item_list[i_idx]]--;
		// An item numbered below 100 that runs out triggers a rebuild of the held-item list.
		if( app.scr_flg[660+app.have_item_list[i_idx]] == 0 && app.have_item_list[i_idx] < 100 ){
			have_item_list_reset(app);
		}
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 0x10000000;
		app.moji_time = KEY_DIR_26;
		if( mode == 0 ){
			app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
			g3d_col_set_chr(app,app.btl_chr_area[app.btl_act_que_tbl[0]],app.btl_chr_col[app.btl_act_que_tbl[0],0],app.btl_chr_col[app.btl_act_que_tbl[0],1],
                        app.btl_chr_col[app.btl_act_que_tbl[0],2],1f,0);
		}
		else{

			app.btl_damage_point = -1;
			// Bits 1 and 2 together read row 1 of item_heal_hmp_add_tbl at effect minus 14; bit 1
			// alone reads the HP table at effect minus 1.
			if( (item_effect_no_tbl[app.have_item_list[i_idx]][2] & 1) != 0 ){	// ＨＰ回復アイテム
				if( (item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0 ){	// ＨＰ・ＭＰ 
					app.btl_damage_point = item_heal_hmp_add_tbl[1][item_dat_tbl[app.have_item_list[i_idx]][2]-14];
				}
				else{
					app.btl_damage_point = item_heal_hp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2]-1];
				}
			}
			else if( (item_effect_no_tbl[app.have_item_list[i_idx]][2] & 2) != 0 ){	// ＭＰ回復アイテム
				app.btl_damage_point = item_heal_mp_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2]-9];
			}
			else if( (item_effect_no_tbl[app.have_item_list[i_idx]][2] & 0x20000000) != 0 ){	// スキルゲージＵＰ回復アイテム
				app.btl_damage_point = item_skill_gage_add_tbl[item_dat_tbl[app.have_item_list[i_idx]][2]-66];
			}
		}
		btl_target_reset(app);
		skl_target_set(app,tag,item_effect_no_tbl[app.have_item_list[i_idx]][1]);
		tag_req_wait_set(app,tag);
		// The first target entry becomes Attack_Target, which que_tbl_move_draw checks before
		// highlighting targets.
		app.Attack_Target = ( sbyte )app.btl_tag_set_tbl[0];
		int	gobj_idx;
		int num;
		
		if( !app.btl_auto_flg && app.sys_save[KEY_DIR_8] >= 1 ){
			app.btl_acm_mov_wait = USER_KEY_BUTTON_MAX;
			num = 0;
		}
		
		// Each valid target gets an effect delayed by 68 plus its own wait time; battle_efe_idx
		// keeps the last request that did not return -1.
		if( app.sys_save[KEY_DIR_8] >= 1 && !app.btl_auto_flg ){
			 	
			for( num = 0; num < app.tag_set_idx_max; num++ ){
				if( app.btl_tag_set_tbl[num] != -1 ){
					// エフェクトポジションをセットする
					app.efe_pos[0] = 0;
					app.efe_pos[1] = 0;
					app.efe_pos[2] = 0;
					efe_pos_set(app,app.btl_tag_set_tbl[num],0);
					gobj_idx = effect_request(item_effect_no_tbl[app.have_item_list[i_idx]][0],app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],app.btl_tag_set_tbl[num]+1,
				                 68+app.btl_req_wait_time[app.btl_tag_set_tbl[num]],btl_efe_size_get( app,app.btl_tag_set_tbl[num] ),tag_pos_vec_get( app,app.btl_act_que_tbl[0] ),tag_pos_vec_get( app,app.btl_tag_set_tbl[num] ));
					if( gobj_idx != -1 ){
						app.battle_efe_idx = ( short )gobj_idx;
					}
					sub_chr_effect_req_chk( app,item_effect_no_tbl[app.have_item_list[i_idx]][0],app.btl_act_que_tbl[0],app.btl_tag_set_tbl[num],
				        68+app.btl_req_wait_time[app.btl_tag_set_tbl[num]],0,1 );
					app.skl_effect_on = true;
					app.ambient_light_chg_tim = KEY_DIR_6;
				}
			}
			app.not_flip_cnt = 3;
		}else{
			// With animations off or auto battle on, the animation time is zeroed.
			app.btlaniTime = 0;
		}
		// japan selects the Japanese or the English item-name table for the log.
		if( japan ){
			btl_msg_log_set( app,item_nam_tbl[app.have_item_list[i_idx]],"",-1 );
		}
		else{
			btl_msg_log_set( app,e_item_nam_tbl[app.have_item_list[i_idx]],"",-1 );
		}
		bpw_gauge_add_sub( app, app.btl_act_que_tbl[0], KEY_DIR_11, 1 );
		chr_bskill_gauge_add_sub(app,app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[0]]],KEY_DIR_11,1);

	}
	
	/// <summary>
	/// Returns 122 plus the character number for a player slot, and -1 for an enemy.
	/// </summary>
	int get_eishou_efe(GameLib app,int chr_idx){
		int	ret= -1;
		
		if( chr_idx < app.btl_ply_max ){
			ret = 122 + app.scr_hensu[1050+app.btl_chr_area[chr_idx]];
		}
		
		return ret;
	}

}
