/*
 * Prepares battle state for each action and runs parts of a normal attack. btl_data_ini resets
 * per-action fields for the actor in btl_act_que_tbl[0], and while bcombo_ply_flg is false it also
 * advances turn counters and gauges. nor_atk_tag_set picks targets, queues move and animation
 * requests, runs a hit check per target and rolls weapon extra-damage effects. tag_req_wait_set
 * staggers delays across targets, dam_draw_req_sub routes damage display and builds the overkill
 * totals for enemies, and all_stat_set chains status drops after a first roll. Many branches test
 * the same three values (btl_auto_flg_chg_chk_flg false, sys_save[KEY_DIR_8] >= 1, btl_auto_flg
 * false) to choose the longer presentation.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem{
	/// <summary>
	/// btl_data_ini resets this to an empty string at the start of every action, along with the
	/// now_* object, position and motion fields.
	/// </summary>
	private string del_motion_name = "";	// 消すモーション名



	/// <summary>
	/// Returns tag_idx unchanged. The target list it works on is btl_tag_set_tbl with
	/// tag_set_idx_max entries, read after skl_target_set has run.
	/// </summary>
	private int nor_atk_tag_set(GameLib app,int act_chr_idx,int tag_idx){
		int i;
		int tag_no = tag_idx;

		// Layout: entry 0 is the first animation, then for i = 1..4 entry i*2 is an animation and
		// entry i*2+1 is the last argument of btl_animation_req2. For example, i=1 reads 42 and
		// KEY_DIR_6, and i=4 reads 0 and 60.
		int[] anim_tbl1 =
		{
			41,0,42,KEY_DIR_6,43,KEY_DIR_12,44,36,0,60,
		};

		// Same layout as anim_tbl1. It is used when the actor's scr_hensu[1050+area] value is 6.
		int[] anim_tbl2 =
		{
			16,0,10,KEY_DIR_6,11,KEY_DIR_12,12,36,0,60,
		};

		// Targets are cleared before skl_target_set fills them, so entries left over from an
		// earlier action are not reused.
		btl_target_reset(app);

		int dmy_arg = 0;
		// The checks run in priority order: equipment mode 1 gives 12, otherwise mode 0 gives 7,
		// otherwise mode 2 gives 10, and if none match the value stays 0. The result goes to
		// skl_target_set as its last argument.
		if(atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],1)!=0) dmy_arg = 12;
		else if(atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],0)!=0) dmy_arg = 7;
		else if(atk_hani_chg_soubi_chk(app,app.btl_act_que_tbl[0],2)!=0) dmy_arg = 10;

		skl_target_set(app,tag_no,dmy_arg);

		//--------- 行動アニメ追加-------
		if(app.tag_set_idx_max == 1 ){
			// Movement is queued only for a single target that is an enemy, and only when the
			// actor is a player. An enemy's scene object is found at 9 plus its enemy index: with
			// btl_ply_max 4 and target 5, that is cobj_data_obj[10].
			if( app.btl_tag_set_tbl[0] >= app.btl_ply_max && act_chr_idx < app.btl_ply_max ){
		    	//HPゲージがあれば行動アニメ追加
		    	if(GSYS.cobj_data_obj[9+app.btl_tag_set_tbl[0]-app.btl_ply_max] != null && GSYS.cobj_data_obj[(int)app.scr_hensu[1050+app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]] != null ){

					// A value of 6 takes the else branch, which sways in place. Values 1 and 2
					// queue no movement at all.
					if( app.scr_hensu[1050+app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] != 6 )
					{
						if( app.scr_hensu[1050+app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] != 1 && app.scr_hensu[1050+app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] != 2  )
						{
			    			Vector3 vec = GSYS.cobj_data_obj[9+app.btl_tag_set_tbl[0]-app.btl_ply_max].transform.position;
			    			// For monster type 2 or 8, the destination height is lowered by
			    			// efe_pos[1]/100 after efe_pos_set and efe_pos_hosei_chk.
			    			if(app.monster_dat_tbl[app.btl_tag_set_tbl[0]-app.btl_ply_max][1] == 2 || app.monster_dat_tbl[app.btl_tag_set_tbl[0]-app.btl_ply_max][1] == 8){
			    				efe_pos_set(app,app.btl_tag_set_tbl[0],1);
			    				efe_pos_hosei_chk(app,app.btl_tag_set_tbl[0],-1);
			    				vec.y-=app.efe_pos[1]/100f;
			    			}
			    			Vector3 plyvec = GSYS.cobj_data_obj[(int)app.scr_hensu[1050+app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]].transform.position;
			    			//位置をかぶらないように補正
			    			vec.x -= 1+app.btl_chr_width[(int)app.btl_tag_set_tbl[0]] * 105/100 / 200f;

			    			// The x offset above uses integer math before the float division.
			    			// Width 200 gives 200*105/100 = 210, and 210/200f = 1.05, so x moves
			    			// by 2.05. The result is then clamped at -6.3, and z is pushed forward
			    			// by 14.
			    			if(vec.x < -6.3f) vec.x=-6.3f;
			    			vec.z+=14;

			            	//行動アニメ
			            	if( app.btl_auto_flg_chg_chk_flg ==false && app.sys_save[KEY_DIR_8] >= 1 && app.btl_auto_flg ==false ){
			            		// The first request moves the actor next to the target and the
			            		// second returns it to its own position. The return's last
			            		// argument is KEY_DIR_22 in the full presentation and KEY_DIR_6
			            		// otherwise.
			            		btl_chr_trans_req_set(app,app.btl_act_que_tbl[0],vec,10,app.atk_btl_wait,0);
			            		btl_chr_trans_req_set(app,app.btl_act_que_tbl[0],plyvec,10,app.atk_btl_wait,0+KEY_DIR_22);
			            	}else{
			            		btl_chr_trans_req_set(app,app.btl_act_que_tbl[0],vec,10,app.atk_btl_wait,0);
			            		btl_chr_trans_req_set(app,app.btl_act_que_tbl[0],plyvec,10,app.atk_btl_wait,0+KEY_DIR_6);
			            	}
			            }
			        }else{
			        	// Three requests from the actor's own position: 0.4 left, then 0.4 right,
			        	// then back to the start, with last arguments 0, 6 and 10.
			        	Vector3 orgvec = GSYS.cobj_data_obj[(int)app.scr_hensu[1050+app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]].transform.position;
			        	Vector3 vec = orgvec;
			        	Vector3 plyvec = orgvec;
			        	plyvec.x+=0.4f;
			        	vec.x-=0.4f;
						btl_chr_trans_req_set(app,app.btl_act_que_tbl[0],vec,10,6,0);
						btl_chr_trans_req_set(app,app.btl_act_que_tbl[0],plyvec,10,4,(int)6);
						btl_chr_trans_req_set(app,app.btl_act_que_tbl[0],orgvec,10,8,(int)10);
			        }
			    }
			}
		}else{
			// With zero or several targets no movement is queued, and atk_btl_wait is cleared.
			app.atk_btl_wait = 0;
		}

	 	//通常攻撃(使用キャラによって違う
		//応援----------------
		if(app.btl_auto_flg_chg_chk_flg ==false && app.sys_save[KEY_DIR_8] >= 1 && app.btl_auto_flg ==false ){

			// In the full presentation the five-step table sequence plays. Otherwise a short fixed
			// sequence plays: 11, then 12, then 0.
			if(app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]] != 6 ){
		    	for(i=0;i<5;i++){
			    	if(i==0) btl_animation_req(app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]],anim_tbl1[i],0,0);
			    	else	btl_animation_req2(app,app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]],anim_tbl1[i*2],0,0,anim_tbl1[i*2+1]);
			    }
			}else{
		    	for(i=0;i<5;i++){
			    	if(i==0) btl_animation_req(app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]],anim_tbl2[i],0,0);
			    	else	btl_animation_req2(app,app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]],anim_tbl2[i*2],0,0,anim_tbl2[i*2+1]);
			    }
			}

		}else{
	    	btl_animation_req(app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]],11,0,0);
	    	btl_animation_req2(app,app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]],12,0,0,6);
	    	btl_animation_req2(app,app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]],0,0,0,KEY_DIR_6);
	    }
		// Slots holding -1 are skipped. The hit result is taken from attack_hit_flg after
		// atk_hit_chk and stored by target index, and later lines read it back from there.
		for(i=0;i<app.tag_set_idx_max;i++){
		    if(app.btl_tag_set_tbl[i] != -1 ){
		    	atk_hit_chk(app,act_chr_idx,app.btl_tag_set_tbl[i],0);
		    	app.nor_atk_hit_flg[(int)app.btl_tag_set_tbl[i]] = app.attack_hit_flg;

		    	//応援演出-------------
				if(app.btl_auto_flg_chg_chk_flg ==false && app.sys_save[KEY_DIR_8] >= 1 && app.btl_auto_flg ==false ){
			    	// The effect call gets the target index plus 1. Its last argument is 0 in the
			    	// full presentation and -7 otherwise.
			    	app.battle_efe_idx =(short)btl_nor_atk_efe_set(app,act_chr_idx,app.btl_tag_set_tbl[i]+1,0);
			    }else{
			    	//普通攻撃エフェクト発生
		    		app.battle_efe_idx =(short)btl_nor_atk_efe_set(app,act_chr_idx,app.btl_tag_set_tbl[i]+1,-7);
			    }

			    if( app.nor_atk_hit_flg[(int)app.btl_tag_set_tbl[i]] ){
				    //固定ダメージ(武器効果)
				    if(srnd(app)%100 < 33){
				    }

				    int efe_anm_no2 = 0;
                    // On a hit there are three independent percent rolls, using weapon parameters
                    // 14, 15 and 16 of the weapon found at scr_hensu[1694 + character value]. A
                    // roll succeeds when srnd%100 is below the parameter, so a parameter of 25
                    // succeeds on results 0..24.
                    int rnd = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]]],14);
				   	if(srnd(app)%100 < rnd){
				    	//肉球エフェクト発動
				    	if(app.btl_auto_flg_chg_chk_flg ==false && app.sys_save[KEY_DIR_8] >= 1 && app.btl_auto_flg ==false ){
	                    	efe_pos_set(app,app.btl_tag_set_tbl[i],0);
				    		app.battle_efe_idx =(short)effect_request(KEY_DIR_8,app.efe_pos[0],app.efe_pos[1],(app.efe_pos[2]),app.btl_tag_set_tbl[i]+1,KEY_DIR_16,btl_efe_size_get(app,app.btl_tag_set_tbl[i]),tag_pos_vec_get(app,act_chr_idx),tag_pos_vec_get(app,app.btl_tag_set_tbl[i]));
				    	}
				    	// The flag is set whether or not the effect is drawn, and btl_data_ini
				    	// clears it for the next action.
				    	app.fa_tuika_dam_flg[1] =true;

				    	//行動ログ
				    	if(japan) btl_msg_log_set2(app,"武器の追加ダメージの効果発動！",KEY_DIR_MAX);
				    	else btl_msg_log_set2(app,"Extra damage!",KEY_DIR_MAX);

				    	// Each roll that succeeds shifts the animation argument of later effects
				    	// by 10. If rolls 14 and 15 both succeed, effect 16 gets KEY_DIR_16+20.
				    	efe_anm_no2 += 10;
				    }
				    // The second roll uses the same weapon lookup with parameter 15 and sets
				    // fa_tuika_dam_flg[2].
				    rnd = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]]],15);
				   	if(srnd(app)%100 < rnd){
				    	//しっぽエフェクト発動
				    	if(app.btl_auto_flg_chg_chk_flg ==false && app.sys_save[KEY_DIR_8] >= 1 && app.btl_auto_flg ==false ){
	                    	efe_pos_set(app,app.btl_tag_set_tbl[i],0);
				    		app.battle_efe_idx =(short)effect_request(37,app.efe_pos[0],app.efe_pos[1],(app.efe_pos[2]),app.btl_tag_set_tbl[i]+1,KEY_DIR_16+efe_anm_no2,btl_efe_size_get(app,app.btl_tag_set_tbl[i]),tag_pos_vec_get(app,act_chr_idx),tag_pos_vec_get(app,app.btl_tag_set_tbl[i]));
				    	}
				    	app.fa_tuika_dam_flg[2] =true;

				    	//行動ログ
				    	if(japan) btl_msg_log_set2(app,"武器の追加ダメージの効果発動！",KEY_DIR_MAX);
				    	else btl_msg_log_set2(app,"Extra damage!",KEY_DIR_MAX);

				    	efe_anm_no2 += 10;
				    }
				    // The third roll uses parameter 16 and sets fa_tuika_dam_flg[3]. It does not
				    // add to efe_anm_no2, because nothing follows it.
				    rnd = get_wep_param_chk(app,app.scr_hensu[1694+app.scr_hensu[1050+app.btl_chr_area[act_chr_idx]]],16);
				   	if(srnd(app)%100 < rnd){
				    	//あたまエフェクト発動
				    	if(app.btl_auto_flg_chg_chk_flg ==false && app.sys_save[KEY_DIR_8] >= 1 && app.btl_auto_flg ==false ){
	                    	efe_pos_set(app,app.btl_tag_set_tbl[i],0);
				    		app.battle_efe_idx =(short)effect_request(KEY_SENSOR_INIT,app.efe_pos[0],app.efe_pos[1],(app.efe_pos[2]),app.btl_tag_set_tbl[i]+1,KEY_DIR_16+efe_anm_no2,btl_efe_size_get(app,app.btl_tag_set_tbl[i]),tag_pos_vec_get(app,act_chr_idx),tag_pos_vec_get(app,app.btl_tag_set_tbl[i]));
				    	}
				    	app.fa_tuika_dam_flg[3] =true;

				    	//行動ログ
				    	if(japan) btl_msg_log_set2(app,"武器の追加ダメージの効果発動！",KEY_DIR_MAX);
				    	else btl_msg_log_set2(app,"Extra damage!",KEY_DIR_MAX);
				    }
				}
			}
	    }

		// tag_no is never reassigned, so the caller gets back the index it passed in.
		return(tag_no);
	}

	/// <summary>
	/// Zeroes the per-character request delays over all KEY_DIR_SC_UP slots.
	/// </summary>
	void tag_req_wait_reset(GameLib app){
		for(int i=0;i<KEY_DIR_SC_UP;i++){
			app.btl_req_wait_time[i]=0;
		}
	}

	//連携時のディレイ設定
	void tag_req_wait_set(GameLib app,int tag){
		// Changes delays only in the full presentation; otherwise the existing values stay as they
		// are.
		int i,j;
		int wait = 0;

		//応援処理-----------------
		if(app.btl_auto_flg_chg_chk_flg ==false && app.sys_save[KEY_DIR_8] >= 1 && app.btl_auto_flg ==false ){
			// Clearing the check flags means each character gets at most one delay per call, even
			// if it appears in the target list more than once.
			for(i=0;i<KEY_DIR_SC_UP;i++) app.btl_req_wait_time_chk[i]=false;

			int j_min = 0;
			int j_max = app.btl_ply_max;
			// A tag index in the enemy range scans areas 6 up to KEY_DIR_SC_UP-1. Otherwise it
			// scans player areas 0 up to btl_ply_max-1.
			if( tag >= app.btl_ply_max){
				j_min = 6;
				j_max = KEY_DIR_SC_UP;
			}

			// Targets receive delays in area order. For example, targets standing in areas 0 and 2
			// get 0 and 6 frames, and a third would get 12.
			for(j=j_min;j<j_max;j++){
				int chr_idx = (int)area_emy_idx_get(app,j);
				if(chr_idx != -1){
					for(i=0;i<app.tag_set_idx_max;i++){
						if( app.btl_tag_set_tbl[i] == chr_idx && app.btl_req_wait_time_chk[chr_idx] == false){
							app.btl_req_wait_time[chr_idx] = (sbyte)wait;
							app.btl_req_wait_time_chk[chr_idx] =true;
							wait += 6;
							break;
						}
					}
				}
			}
		}
	}

	//エミリー使用チェック
	int tag_emy_chr_chg_chk(GameLib app){
		// Returns 1 by default and 0 when the current item or skill rules out the change.
		int flg = 1;

		// For the item menu, the result is 0 when the selected item's effect column 2 shares any
		// bit with the mask.
		if( app.selBtl == 1 ){
			if((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x401B0200) != 0 ) flg = 0;
		}else if( app.selBtl == 99 || app.selBtl == 2 || app.selBtl == 99 ){
			// For the skill menus (selBtl 2 or 99), skills 142 to 146 always give 0.
			if( (app.skillIdxSta >= 142 && app.skillIdxSta < 147)){
				flg = 0;
			}else{
				// This case needs all three: skill column 3 in the listed set, at most one living
				// player, and the skill index in 72..111 (200-128 up to, but not including,
				// 200-88). For example, skill 80 with one player left gives 0.
				if( (skill_data_tbl[app.skillIdxSta][3] == 13 || skill_data_tbl[app.skillIdxSta][3] == 15/*Tag.HOSHOKU*/
					|| skill_data_tbl[app.skillIdxSta][3] == 11/*HP回復*/ || skill_data_tbl[app.skillIdxSta][3] == 8/*スキル灼熱*/
					|| skill_data_tbl[app.skillIdxSta][3] == 6/*スキル野干招き*/ || (skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == 12/*スキル術符強化*/)
					|| (skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == 12/*スキル術符強化*/) )
					&& living_chr_get(app,0/*ply*/) <= 1 && app.skillIdxSta >= 200 - 128 && app.skillIdxSta < 200 - 88 ){
					flg = 0;
				}else if(skill_data_tbl[app.skillIdxSta][8] == 22/*空歩・超能力*/
				|| skill_data_tbl[app.skillIdxSta][8] == 60/*炎支配*/
				|| skill_data_tbl[app.skillIdxSta][8] == 147/*探索*/
				|| skill_data_tbl[app.skillIdxSta][8] == 176/*ブレイブアーツ*/
				|| skill_data_tbl[app.skillIdxSta][8] == 92/*命乞い*/
				|| skill_data_tbl[app.skillIdxSta][8] == 67/*リバイバル*/
				|| skill_data_tbl[app.skillIdxSta][3] == 2/*Tag.CALL_ASSIST*/
				|| skill_data_tbl[app.skillIdxSta][8] == 224/*プリズム*/
				|| skill_data_tbl[app.skillIdxSta][8] == 166/*ハロウィン*/
				|| skill_data_tbl[app.skillIdxSta][8] == 94/*パワフルハート*/
				|| skill_data_tbl[app.skillIdxSta][8] == 37/*デビルハウリング*/
				|| skill_data_tbl[app.skillIdxSta][8] == 36/*オーバードラウト*/
				|| skill_data_tbl[app.skillIdxSta][8] == 151/*ヨエール*/
				|| skill_data_tbl[app.skillIdxSta][8] == 273 /*ハピネス*/
				){
					// Any skill whose column 8 is in this list gives 0, and so does column 3 equal
					// to 2.
					flg = 0;
				}else if(skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 6 || skill_data_tbl[app.skillIdxSta][3] == 5){
					// For column 3 values 4, 5 and 6, the result is 1 only if some player has
					// btl_chr_pos 0 and HP above 0. Value 6 reaches this branch only when the
					// first branch's other conditions fail.
					flg = 0;
					for(int i=0;i<app.btl_ply_max;i++){
						if( app.btl_chr_pos[i]==0 && app.btl_chr_hp[i] > 0 ){
							flg =1;
							break;
						}
					}
				}
			}
		}

		return flg;
	}

	/// <summary>
	/// Resets per-action state for the actor in btl_act_que_tbl[0]. Most fields are cleared on
	/// every call; chain totals and some flags are kept while bcombo_ply_flg is true.
	/// </summary>
	void btl_data_ini(GameLib app){
		int i;

		// The auto flag is restored from its kept copy at the start of each action.
		app.btl_auto_flg = app.btl_auto_flg_keep;
		app.trans_action_time = 0;

		app.trans_chg_flg = false;

    	app.ret_btl_pha_idx = 0;
	    app.skillIdxSta = 0;
	    app.moji_time = 0;
	    app.btl_moji_flg = 0;

		app.selBtl = 3;

		// This choice is paired with the menu setup below: a value under 100 gives default 3 with
		// a 4-row menu, and otherwise default 2 with a 3-row menu.
		if( app.scr_hensu[KEY_DIR_6] < 100){
			app.selBtlBk = 3;
		}else{
			app.selBtlBk = 2;
		}

		app.other_flg = 0;

	    app.btlemyTime = 0;
	    app.itemIdx = 0;
	    app.itemIdxSta = 0;
	    app.nor_atk_num =1;

		// Turn counters and gauges advance only when bit 4 of the actor's flags is clear and no
		// chain is playing.
		if( (app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0 ){
			if(app.bcombo_ply_flg == false){
			    app.btl_chr_turn[(int)app.btl_act_que_tbl[0]]++;
				if( app.btl_act_que_tbl[0] < app.btl_ply_max ){
				    //姿勢ゲージ増加
				    int posture_rnd = 10 + (app.scr_hensu[738+app.scr_hensu[1050+app.btl_chr_area[(int)app.btl_act_que_tbl[0]]]]+1)/3;
				    if( posture_rnd > 100 ) posture_rnd =100;

			    	posture_rnd += soubi_kouka_chk_sub(app,app.btl_act_que_tbl[0],150,1);

				    chr_bskill_gauge_add(app,app.scr_hensu[1050+app.btl_chr_area[(int)app.btl_act_que_tbl[0]]],posture_rnd);
				    bpw_gauge_add(app,(int)app.btl_act_que_tbl[0],posture_rnd);
			    	tr_gauge_add(app,1+soubi_kouka_chk_sub(app,app.btl_act_que_tbl[0],103,1),(int)app.btl_act_que_tbl[0],1);
		    		// Equipment effect 168 is a percent chance to add 100 to the tr gauge and
		    		// queue the equipment message.
		    		if(srnd(app)%100 < soubi_kouka_chk_sub(app,app.btl_act_que_tbl[0],168,1)){
		    			tr_gauge_add(app,100,(int)app.btl_act_que_tbl[0],0);
		    			item_kouka_msg_set(app,app.kouka_hatudou_soubi,0);
		    			app.stat_msg_set = true;
		    		}
				}else{
					//エネミーが倒した数
					if(app.btl_act_que_tbl[0] == app.btl_ply_max + 2){
						for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
						    if(app.btl_chr_hp[i] <= 0) app.btl_chr_death_turn[i-app.btl_ply_max]++;
					    }
					}
				}

			    app.btl_all_trun++;

				// keep_act_chr_idx still holds the previous actor at this point. If that actor was
				// a player, its total is checked against the record before the total is cleared.
				if( app.keep_act_chr_idx < app.btl_ply_max && app.btl_high_total_dam2 < app.btl_total_dam2)	app.btl_high_total_dam2 = app.btl_total_dam2;
				app.btl_total_dam2 =0;

				//応援初期化
				app.koudou_nyuuryoku_idx =0;
				app.cr_rnd_ofs = 0;
		    }

			// Combo counters survive while skl_combo_num_flg or bcombo_ply_flg is set.
			if(app.skl_combo_num_flg == false && app.bcombo_ply_flg ==false){
			    app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
			    app.skl_combo_num = 0;
			}
		}else if(app.keep_act_chr_idx != app.btl_act_que_tbl[0]){
			if(app.skl_combo_num_flg == false && app.bcombo_ply_flg ==false){
			    app.skl_combo_draw_num_sub = app.skl_combo_draw_num = 0;
			    app.skl_combo_num = 0;
			}
		}

	    if(app.btl_code_msg_draw_flg) btl_msg_log_clear(app);
	    // This is updated after the comparisons above, which need the previous actor.
	    app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];

		for(i=0;i<6;i++){
			app.renkei_atk_clr_flg[i] =false;
		}

		//武器の追加効果発動フラグ初期化
		for(i=0;i<4;i++){
			app.fa_tuika_dam_flg2[i,0] = false;
			app.fa_tuika_dam_flg2[i,1] = false;
			app.fa_tuika_dam_flg2[i,2] = false;
		}

		for(i=0;i<KEY_DIR_SC_UP;i++){
	    	app.btl_chr_drain_damage[i] =0; //回復不可のキャラのドレインダメージ初期化
	    	app.btl_req_wait_time[i] =0;
	    	app.buki_kouka_chk_flg[i] = false;
	    	app.tuigeki_chk_flg[i] =false;
	    	app.tuigeki_tag_keep[i] =0;
	    }

		// Per-chain totals (dam_keep_tbl, over_kill_num) are cleared only outside a chain. During
		// a chain, moji_time and btlaniTime are set to 60 instead.
		if(app.bcombo_ply_flg ==false){
	    	for(i=0;i<KEY_DIR_SC_UP;i++){
	    		app.dam_keep_tbl[i] = 0;
	    		app.over_kill_num[i] = 0;
	    	}
		    app.btl_auto_flg_chg_chk_flg = false;

		    app.subsuteyu_flg = false;

			app.skill_act_flg = false;
		    app.skl_death_set_flg = false;

		    app.bcombo_num_idx =0;

		    //状態異常エフェクト上限初期化
		    app.stan_chk_dam_idx = -1;
	    }else{
			app.moji_time  = app.btlaniTime 	= 60;
		}

	    //エミリー用
	    app.emy_attack_flg = false;
	    app.btl_damage_point =0;

	    app.battle_efe_idx	 	=-1;
    	app.selUse =0;

	    //エフェクトの行動ディレイカウント
	    app.damage_wait =0;

	    shared_data.effect_data_num =0;	//エフェクト設定カウント初期化
	    app.reflect_cnt =0;	//物理・魔法反射回数初期化
	    app.reflect_cnt_keep =0;
	    app.double_atk_death_time =-1;
	    app.mov_chk_cnt = (sbyte)(app.efe_chk_cnt = 0);
	    app.btlaniTime2= -1;
	    app.btl_shouhi_hp	 	=app.btl_shouhi_ep =0;

	    // Steal slots use -1 to mean no item.
	    for(i=0;i<KEY_DIR_2;i++){
		    app.steal_item_no[i]	=-1;
		    app.steal_msg[i] 		=string.Empty;
		}

	    app.kibako_idx	=0;
	    app.top_tag_idx 		=-1;
		app.get_bskill_num=-1;

		app.dam_req_num=0;
		app.dam_req_idx=-1;
		app.steal_msg_draw_idx	=app.steal_msg_idx	 	=0;
		shared_data.wait_ofs	=0;
		app.ref_dam_pt			=0;
		app.btl_keep_sp			=0;
		app.btl_keep_bp			=0;
		app.stan_button_draw_time	=0;
		app.btl_menu_flg	 =false;
		app.kaiwa_flg 	=false;
		app.inferno_flg				 	=false;
	    app.d_dnt_chk		=false;
		app.esc_win_flg			=false;
		app.death_set_flg		=false;
		app.non_act_flg 		=false;
		app.mahi_sleep_flg 		=false;
		app.rand_dam_req_flg 	=false;
		app.dam_limit_flg 	= false;
		app.dam_ref_flg 		= false;
		app.non_pos_reset_flg 	= false;
		app.ran_dam_flg 	=false;
		app.nor_atk_heel_flg	=false;
		app.tag_set_flg			=false;
	    app.nakama_kougeki_flg 	= false;
		app.steal_msg_flg 		= false;
		app.semi_auto_flg 	=false;
		app.trust_skill_flg	=false;
		app.she_hit_flg 	=false;
		app.jyogai_flg 	=false;
		app.atk_tuigeki_flg 	=false;
		shared_data.efe_chr_draw_flg 		=0;
		app.now_turn_chr = app.btl_act_que_tbl[0];
		app.item_show_mode =0;

		if(app.bcombo_ply_flg ==false) app.skl_combo_num_flg		=false;
		app.skill_miss_flg = false;

		// The menu cursor is set up only when the actor is a player.
		if(app.btl_act_que_tbl[0] < app.btl_ply_max){
			if( app.scr_hensu[KEY_DIR_6] < 100){
				sel_ctrl_sub_init(app,0,app.selBtlBk,4,1,1);
			}else{
				sel_ctrl_sub_init(app,0,app.selBtlBk,3,1,1);
			}
		}
		// The log is cleared when its timer is negative and no chain is playing.
		if(app.btl_msg_log_time < 0 && app.bcombo_ply_flg ==false ) btl_msg_log_clear(app);

		for(i=0;i<KEY_DIR_21;i++){
			shared_data.one_draw_efe_idx[i] = -1;
		}
	    app.ply_stat_draw_flg = 1;

	    app.dam_ref_cnt = 0;
	    app.skill_dam_up_flg = false;
	    app.atk_critical_flg = false;
	    app.hoshoku_flg = false;

	    app.ncall_idx =0;
	    app.btl_counter_use_idx =-1;
	    app.btl_emy_sum_damage = 0;

	    app.btl_skill_idx_bak = -1;
	    app.btl_acm_mov_wait = 0;
	    app.death_voi_wait =0;
	    app.atk_hit_draw_flg	=app.atk_hit_draw_flg2	=false;
	    app.atk_hit_draw_flg_chk	=app.atk_hit_draw_flg_chk2 =false;
	    app.dam_draw_num =0;

	    app.btl_efe_cam_roll_flg = false;

		//タグ切り替えの交代処理による再抽選をなくすためのフラグ
		app.tag_chg_flg = false;

		app.atk_rot_req_flg		=false;
		app.tag_area_draw_wait 	=0;
		app.drop_item_msg_idx=0;
		app.keep_snd_wait = app.keep_atk_wait = 0;
		app.btl_com_pha =0;

		app.btl_over_kill_max =0;
		app.btl_damage_max =0;

		app.btl_item_use_cnt =0;

		app.kp_tag_lock_idx =-1;

		app.btl_menu_move_set_time =0;
		app.voice_req_dat =-1;
		app.voice_req_wait =0;
		now_act_ply_obj=now_tag_obj=null;
		del_motion_name="";
		now_act_ply_pos=now_tag_pos=now_act_ply_scale=Vector3.zero;
		now_ply_motion_name="";
		app.ran_critical_flash_wait =0;

		app.learning_skill_no =-1;
		app.learning_msg_wait =0;

		// From the second turn counter onward, voices are released and a collection runs. The
		// second Collect reclaims objects whose finalizers ran in between.
		if( app.btl_all_trun > 1 ){
			btl_voi_all_release();
			System.GC.Collect(); // ガベージコレクション
			System.GC.WaitForPendingFinalizers(); // ファイナライザの終了を待つ
			System.GC.Collect(); // ガベージコレクション
		}

		app.moshasu_chg_idx =0;
		app.moshasu_wait =0;
		app.tuigeki_tag_keep_idx =0;

		app.brave_arts_use = false;

		//メニュー切り替え演出
		app.btl_menu_move_set_flg = false;

		//ダメカ終了フラグ
		app.dcounter_end_flg =false;
		app.dcounter_chk_flg =false;

		//非戦闘時の無効化チェック
		app.hinshi_hit_flg =false;

		app.atk_spd_up_flg = false;
		app.efe_req_wait_chk = false;

		app.two_active_flg =false;

		app.kiri_kouka_set_flg = false;
		app.stat_wep_kouka_chk = false;

		app.blvup_efe_req_flg = false;
		app.tap_key_select =false;

		app.ouen_flg=app.ouen_flg2=false;

		// These four flags are the ones nor_atk_tag_set sets when its weapon rolls succeed.
		app.fa_tuika_dam_flg[0] = false;
		app.fa_tuika_dam_flg[1] = false;
		app.fa_tuika_dam_flg[2] = false;
		app.fa_tuika_dam_flg[3] = false;

		app.tuigeki_set_flg = false;
	}

	/// <summary>
	/// Returns 0 if any living player slot maps to character chr, and 1 otherwise. A character not
	/// in the party also gives 1.
	/// </summary>
	int chr_death_get(GameLib app,int chr){
		int ret = 1;//死亡していたらOK(1)

		for(int i=0;i<app.btl_ply_max;i++){
		    if( app.btl_chr_hp[i] > 0 && app.scr_hensu[1050+app.btl_chr_area[i]] == chr){
		   		ret =0;
		   		break;
		   	}
		}

		return ret;
	}

	/// <summary>
	/// The display flag defaults to 22 unless dam_flg is nonzero.
	/// </summary>
	int dam_draw_req_sub(GameLib app, int idx, int dam, int wait, int dam_flg){
		int draw_flg = 22;
		if( dam_flg != 0 ) draw_flg = dam_flg;

		// A negative value on a slot already past overkill first draws a 0 with flag 21. For an
		// enemy, this path also requires scr_hensu[317] not equal to 178 and an enemy number other
		// than 999.
		if(app.over_kill_num[idx] != 0 && dam<0){
			if( (idx >= app.btl_ply_max && app.scr_hensu[317] != 178 && app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999 && app.btl_emy_no[idx-app.btl_ply_max] != 999) || idx < app.btl_ply_max){
	 	   			dam_draw_req(app,idx, 0,21,KEY_DIR_6,wait);
	 	   			if( idx < app.btl_ply_max ){
	 	   				// For players the value is divided by KEY_DIR_6. If it truncates to 0, -1
	 	   				// is used so that a nonzero number still shows. The draw's return value is
	 	   				// not assigned back here.
	 	   				dam /= KEY_DIR_6;
	 	   				if( dam== 0 ) dam = -1;
	 	   				dam_draw_req(app,idx, dam,KEY_DIR_6,KEY_DIR_14,wait+KEY_DIR_2);
	 	   			}else{
		   				dam = dam_draw_req(app,idx, dam,draw_flg,KEY_DIR_14,wait+KEY_DIR_2);
			   		}
			}else{
				// scr_hensu[317] equal to 150 switches the draw argument from KEY_DIR_14 to
				// KEY_DIR_26.
				if( app.scr_hensu[317] == 150){
					dam = dam_draw_req(app,idx, dam,draw_flg,KEY_DIR_26,wait);
		    	}else{
		   			dam = dam_draw_req(app,idx, dam,draw_flg,KEY_DIR_14,wait);
		    	}
		    }
	    }else{
			if( app.scr_hensu[317] == 150){
				dam = dam_draw_req(app,idx, dam,draw_flg,KEY_DIR_26,wait);
			}else{
	   			dam = dam_draw_req(app,idx, dam,draw_flg,KEY_DIR_14,wait);
	    	}
	    }

		//致死、殺しエフェクト加算
		if(dam != 0 && non_death_chk(app,idx) == 0 && draw_flg!=1 && draw_flg!=KEY_DIR_13
			&& draw_flg!=KEY_DIR_16 && draw_flg!=KEY_DIR_15 && draw_flg!=KEY_DIR_14
			&& draw_flg!=KEY_DIR_17 && draw_flg!=KEY_DIR_18 && idx >= app.btl_ply_max ){
	    	// Totals build up only for enemies with nonzero damage, non_death_chk 0 and no
	    	// excluded display flag. Negative values add their size: -500 adds 500. The total is
	    	// capped at 99999999.
	    	if(app.over_kill_num[idx] == 0 || dam < 0){
				app.dam_keep_tbl[idx] += dam * -1;
				if(app.dam_keep_tbl[idx] > 99999999 ) app.dam_keep_tbl[idx] =99999999;
				// Enemy number KEY_DIR_1 is held at HP-20000 unless kuishibari_chk is set. With
				// flag 8, a first blow that would reach HP stops at HP-1.
				if(idx >= app.btl_ply_max &&  app.btl_emy_no[idx-app.btl_ply_max] == KEY_DIR_1 && app.dam_keep_tbl[idx] > app.btl_chr_hp[idx]-20000 && app.kuishibari_chk ==false){
					app.dam_keep_tbl[idx] = app.btl_chr_hp[idx]-20000;
				}else if( draw_flg  == 8 && app.over_kill_num[idx]==0 && app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] ){
					app.dam_keep_tbl[idx] =app.btl_chr_hp[idx]-1;
				}

	    		// With HP 1000, hits of -600 then -500 total 1100, and over_kill_num becomes 1.
	    		// After that, only negative values keep adding to the total.
	    		if( app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx] && draw_flg != KEY_DIR_10 && draw_flg != 8 ) app.over_kill_num[idx]++;
	    	}
	    }

		// The return may be the value produced by dam_draw_req rather than the one passed in.
		return dam;
	}

	//ステータスダウン系を纏めて打つ処理
	void all_stat_set(GameLib app ,int idx,int mode,int rnd,int wait){
		// dmy remembers whether the first roll hit, because the follow-up status calls run before
		// the final check.
		int dmy = 0;
		int draw_flg = 5;
		int effect_draw_flg = 5;
		// Cleared first, so it stays false when mode is not 0 to 2 or when the first roll misses.
		app.attack_hit_flg = false;

		if( mode == 0 ){
			// Status 10 uses the caller's chance. The follow-ups (9 and 11, plus 12 in mode 1) run
			// at 200 only after it hits.
			btl_status_set(app ,idx,10 ,rnd);
			if( app.attack_hit_flg ){
				dmy =1;
				stat_counter_set(app ,idx,2  ,draw_flg,effect_draw_flg);
			    btl_status_set(app ,idx,9 ,200);
				stat_counter_set(app ,idx,1  ,draw_flg,effect_draw_flg);
				btl_status_set(app ,idx,11,200);
				stat_counter_set(app ,idx,4 ,draw_flg,effect_draw_flg);

			}
		}else if(mode == 1 ){
			btl_status_set(app ,idx,10,rnd);
			if( app.attack_hit_flg ){
				dmy =1;
			    stat_counter_set(app ,idx,2 ,draw_flg,effect_draw_flg);
			    btl_status_set(app ,idx,9 ,200);
				stat_counter_set(app ,idx,1 ,draw_flg,effect_draw_flg);
				btl_status_set(app ,idx,12,200);
				stat_counter_set(app ,idx,6 ,draw_flg,effect_draw_flg);
				btl_status_set(app ,idx,11,200);
				stat_counter_set(app ,idx,4 ,draw_flg,effect_draw_flg);
				efe_pos_set(app,idx,0);
			}
		}else if(mode == 2){
			//10:防御、9:すばやさ、12:機敏、13:幸運
			btl_status_set(app ,idx,10,rnd);
			if( app.attack_hit_flg ){
				dmy = 1;

			    stat_counter_set(app ,idx,2 ,draw_flg,effect_draw_flg);
			    btl_status_set(app ,idx,9 ,200);
				stat_counter_set(app ,idx,1 ,draw_flg,effect_draw_flg);
				btl_status_set(app ,idx,12,200);
				stat_counter_set(app ,idx,6 ,draw_flg,effect_draw_flg);
				btl_status_set(app ,idx,13,200);
				stat_counter_set(app ,idx,KEY_DIR_18 ,draw_flg,effect_draw_flg);

				app.btl_chr_flg[idx] |= 134217728;
				btl_status_set(app ,idx,11,200);
				stat_counter_set(app ,idx,4 ,draw_flg,effect_draw_flg);
				efe_pos_set(app,idx,0);

				para_all_down_set(app,idx,50,200,wait+KEY_DIR_SHARP,0);
			}
		}
		// The hit flag is restored to the first roll's result after the chained calls.
		if(dmy == 1 ){
			app.attack_hit_flg = true;
		}
	}
}
