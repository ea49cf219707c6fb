/*
 * Ends a battle and prepares its result. btl_escape_set runs an escape attempt over several
 * frames. btl_pha_result_ini_set turns the takings in app.btl_get_* into capped totals and
 * bonuses, awards the entries of app.getItem and rolls each dropped weapon through btl_wep_get.
 * The same partial class holds the tables and lookups that battle effects and scripts use: slot
 * lookup, per-skill effect and damage-wait tables, multi-hit damage splitting, enemy names and
 * skills, and now_monster_set, which rolls the encounter line-up from monster_group_tbl. All of
 * them work through the shared GameLib app state, which they read and write.
 */
using UnityEngine;
using System.Text;

public partial class gameSystem : MonoBehaviour {

	// スロット数の抽選 (順に srnd%100 < 値 で決まる): 失われた、どれも 25
	private int[] slot_rnd_tbl = fill_tbl(4, 25);
	// スロット効果の抽選 [しきい値(0-129、-1 は無し), 使用済み] の組。効果番号は組の番号+1 (20 の効果に等分)
	private int[] slot_param_mode_rnd_tbl = { 6,0,13,0,19,0,26,0,32,0,39,0,45,0,52,0,58,0,65,0,71,0,78,0,84,0,91,0,97,0,104,0,110,0,117,0,123,0,130,0 };
	// 邪悪でないモンスターの番号
	private short[] non_jaaku_mon_tbl = new short[0];
	// 乱数エフェクト [スキル, エフェクト, 待ち補正, 待ち管理]
	private int[][] ran_efe_draw_tbl = new int[0][];
	/// <summary>
	/// Same layout, requested only on the last hit of an attack; here the correction is added to
	/// the wait instead of subtracted.
	/// </summary>
	private int[][] ran_end_efe_draw_tbl = new int[0][];
	// ダメージ表示の待ち [スキル, 1発ごとの待ち...] または [スキル, -1, 基本, 間隔]
	private int[][] ran_dam_draw_wait = new int[0][];
	// 敵の技 5 つ (monster_dat_tbl の技表番号-1 で引く)
	private short[][] monster_skill_tbl = set_row(fill_rows(256, new short[]{ 0, 0, 0, 0, 0 }), 0, new short[]{ 187, 0, 0, 0, 0 });	// row 0: the shipped monster 32 hits with skill 187
	// 出現グループ。150 未満は [種0,種1,種2,種3,最少,最多,制限種,制限数]、150 以降は固定の並び
	private short[][] monster_group_tbl = mon_grp_tbl_make();
	static short[][] mon_grp_tbl_make() {
		// Default random group: monster 31 in every weighted slot, one to three of them, and -1
		// for both the capped species and its limit.
		short[][] tbl = fill_rows(200, new short[]{ 31, 31, 31, 31, 1, 3, -1, -1 });
		// Fixed rows have four entries, one per encounter slot; -1 leaves that slot empty.
		for (int i = 150; i < 200; i++) tbl[i] = new short[]{ 31, -1, -1, -1 };
		tbl[0] = new short[]{ 31, 32, 31, 32, 1, 2, -1, -1 };	// the shipped monsters 31 and 32 (numbers no battle rule names): the first map's group, and (152) the event battle (150 is the skill tutorial battle, 151 a boosted one)
		tbl[1] = new short[]{ 33, 33, 33, 33, 1, 1, -1, -1 };	// the shipped monster 33 alone: the second map's group
		tbl[152] = new short[]{ 31, 32, -1, -1 };
		return tbl;
	}

	/// <summary>
	/// Runs across frames. The first call, made while the acting character has neither flag 8 nor
	/// flag 16, settles the outcome. Later calls count btlaniTime down and then pick the next
	/// phase. Mode 0 is the player's escape with movement, message and fade. Any other mode takes
	/// the success path without movement or message and sets phase 16 at once.
	/// </summary>
	void btl_escape_set( GameLib app, int mode ){
		int		i;

		if(( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 24) == 0 ){	// 逃げブレイク
			// Succeeds when btl_esc_flg is set or mode is nonzero; success zeroes all takings, so
			// the result holds nothing won.
			if(app.btl_esc_flg == true || mode != 0){
				app.btl_mst_max = 0;
				app.btl_get_exp = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;
				app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
				for( i=0;i<app.btl_chr_max;i++ ){
					app.btl_chr_flg[app.btl_act_que_tbl[i]] = 0;
					app.btl_chr_flg2[app.btl_act_que_tbl[i]] &= 0x0d400404;
					if( i < app.btl_ply_max ){
						// Only living party members whose 3D object exists are moved, and only in
						// mode 0: each walks 5 units toward -x over 20 frames.
						if( app.btl_chr_hp[i] > 0 && GSYS.cobj_data_obj[ app.scr_hensu[1050+app.btl_chr_area[i]]] != null  && mode == 0 ){
							Vector3 set_pos;

							set_pos = GSYS.cobj_data_obj[ app.scr_hensu[1050+app.btl_chr_area[i]]].transform.position;
							set_pos.x -= 5.0f;
							// When btl_vector_flg_chk returns 0, the character is turned round by
							// negating its x scale before it walks off.
							if( app.btl_chr_hp[i] > 0 && btl_vector_flg_chk( app, i ) == 0 ){
								app.btl_chr_vector[i] = 1;
								M_postScale ( app.scr_hensu[1050+app.btl_chr_area[i]], app.btl_chr_scale[i,0] * -1, app.btl_chr_scale[i,1], app.btl_chr_scale[i,2] );
							}
							btl_chr_trans_req_set( app, i, set_pos, 20, 20, 0 );
						}
					}
				}
				// Set after the clearing loop above, which would otherwise wipe it; later calls
				// read flag 8 as the sign that the escape succeeded.
				app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
				if( mode == 0 ){
					string str;

					if( japan ){
						// More than one party member gives the plural wording.
						if( app.btl_ply_max != 1 ){
							str = string.Format( "{0}たちは", get_chr_name( app, app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[0]]]) );
						}else{
							str = string.Format( "{0}は", get_chr_name( app, app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[0]]]) );
						}

						btl_msg_log_set( app, str, "逃げ出した", 60 );
					}else{
						if( app.btl_ply_max != 1 ){
							str = string.Format( "{0} and party", get_chr_name( app, app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[0]]]) );
						}else{
							str = string.Format( "{0}", get_chr_name( app, app.scr_hensu[1050+app.btl_chr_area[app.btl_act_que_tbl[0]]]) );
						}

						btl_msg_log_set( app, str, " fled!", 60 );
					}
				}
				// Effects are reset and battle_flg is cleared at once, while the timer and fade
				// still run on later calls.
				efe_all_reset( 0, 0 );
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.battle_flg = false;
			}else{
				app.btlaniTime = 0;
				// Flag 16 marks the failure so that the countdown branch later returns to phase 5.
				app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 16;
				if( japan ){
					btl_msg_log_set( app, "","まわりこまれた！", 60 );
				}else{
					btl_msg_log_set( app, "","Cut off in escape!", 60 );
				}
			}
			// Mode 0 waits 48 frames after a success, the fade length, or one frame less than the
			// message time after a failure.
			if( mode == 0 ){
				if(( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 ){
					app.btlaniTime = 48;
				}else{
					app.btlaniTime = (sbyte)( app.moji_time-1);
				}
			}else{
				app.btl_pha = 16;
			}
			app.moji_time = app.btlaniTime;
		}else{
			// Countdown branch: at 0 it goes to phase 16, or, after a failed attempt, to phase 5
			// with flags 16 and 4 cleared, so a later call starts a fresh attempt.
			app.btlaniTime--;
			if( app.btlaniTime <= 0 ){
				app.btlaniTime = 0;
				app.btl_pha = 16;
				if(( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 16) != 0 ){
					app.btl_pha = 5;
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~16;
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
				}
			}
			if(( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 ){
				if( mode == 0 ){
					float col;
					// The fade value passed as the fourth colour component is 1 - 2*(48 - t)/48: t
					// = 48 gives 1, t = 36 gives 0.5 and t = 24 reaches 0, which the clamp holds
					// for the remaining frames.
					col = 1.0f-(1.0f/48.0f) * ((48-(int)app.btlaniTime)*2) ;
					if( col < 0.0f ) col = 0.0f;
					for( i=0;i<app.btl_ply_max;i++ ){
						g3d_col_set_chr( app, app.btl_chr_area[i], app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], col, 0 );
					}
				}
			}
		}
	}


	/* ### バトル終了 ＆ リザルト画面 初期化 ### */
	void btl_pha_result_ini_set( GameLib app ){
		// Works on long copies of the takings so the multipliers cannot overflow int. After each
		// stage it caps them at 9,999,999 for experience and gold and at 9999 for skill points,
		// then writes them back as int. Next it awards items and gold and steps the periodic bonus
		// counters.
		int	i,j,atai,tbl_idx,gold_num,ex_lv;
		long exp,exp_up,gold,gold_up,skl_exp,skl_exp_up,tmp;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;

		app.btl_pha = 19;

		btl_eve_work_init( app );
		exp = app.btl_get_exp;
		exp_up = app.btl_get_exp_bonus;
		gold = app.btl_get_gold;
		gold_up = app.btl_get_gold_bonus;
		skl_exp = app.btl_get_skill_point;
		skl_exp_up = app.btl_get_skill_point_bonus;
		// 経験値倍増券
		// 金額倍増券
		exp *= app.get_exp_late + app.get_exp_late2 - 1;
		gold *= app.get_gold_late + app.get_gold_late2 - 1;
		// Debug values: a value n multiplies by n+1.
		exp *= (app.debExpFlg + 1);
		skl_exp *=( app.debSklExpFlg + 1 );
		gold *= ( app.debGldNum+1 );
		if( exp > 9999999L ) exp = 9999999L;
		if( gold > 9999999L ) gold = 9999999L;
		if( skl_exp > 9999L ) skl_exp = 9999L;
		// With these flags on, the bonus also gets a full copy of the base.
		if( app.btl_exp_up_flg == true )exp_up += exp;
		if( app.btl_gold_up_flg == true )gold_up += gold;
		btl_hp_hensu_set( app );
		for( i=0 ; i<app.btl_ply_max ; i++ ){
			if( app.btl_chr_hp[i] > 0 ){
				// Equipment effect 133 gives tmp extra skill-experience calls: bits 1 to 112 of
				// the 15-int bit array at 602 + character*15 are checked, and bskill_exp_add runs
				// tmp times for each set bit.
				tmp = soubi_kouka_chk( app, i, 133 );
				if( tmp != 0 ){
					for( j=0 ; j<112 ; j++ ){
						if( sint_bit_get( app, app.scr_hensu, 602+app.scr_hensu[1050+app.btl_chr_area[i]]*15, 15, j+1 ) != 0 ){
							int lp;
							for( lp=0;lp<tmp;lp++ ){
								bskill_exp_add( app, i, j ); // 技経験値アップ
							}
						}
					}
				}
			}
		}
		if( exp > 9999999L ) exp = 9999999L;
		if( gold > 9999999L ) gold = 9999999L;
		if( exp_up > 9999999L ) exp_up = 9999999L;
		if( skl_exp_up > 9999L ) skl_exp_up = 9999L;
		if( gold_up > 9999999L ) gold_up = 9999999L;

		// 経験値変動アイテムの効果
		tmp = soubi_kouka_chk( app, -1, 42 );
		if( tmp != 0 ){
			exp_up += (exp * tmp / 100);
		}
		tmp = soubi_kouka_chk( app, -1, 44 );
		if( tmp != -1 ){
			skl_exp_up += (skl_exp * tmp / 100);
		}
		tmp = soubi_kouka_chk( app, -1, 43 );
		if( tmp != -1 ){
			gold_up += (gold * tmp / 100);
		}

		if( exp > 9999999L ) exp = 9999999L;
		if( gold > 9999999L ) gold = 9999999L;
		if( exp_up > 9999999L ) exp_up = 9999999L;
		if( skl_exp_up > 9999L ) skl_exp_up = 9999L;
		if( gold_up > 9999999L ) gold_up = 9999999L;


		// Holding n of item 382, 383 or 384 makes the bonus bonus*(n+1) + base*n: exp 100 with
		// bonus 50 and n = 1 gives 50+50 = 100, then +100 = 200.
		if( get_have_item_num( app, 382, 1 ) > 0 ){
			exp_up += exp_up*get_have_item_num( app, 382, 1);
			exp_up += exp*get_have_item_num( app, 382, 1);
		}
		if( get_have_item_num( app, 383, 1 ) > 0 ){
			skl_exp_up += skl_exp_up*get_have_item_num( app, 383, 1);
			skl_exp_up += skl_exp*get_have_item_num( app, 383, 1);
		}
		if( get_have_item_num( app, 384, 1 ) > 0 ){
			gold_up += gold_up*get_have_item_num( app, 384, 1);
			gold_up += gold*get_have_item_num( app, 384, 1);
		}
		if( exp > 9999999L ) exp = 9999999L;
		if( gold > 9999999L ) gold = 9999999L;
		if( skl_exp >= 9999L ) skl_exp = 9999L;
		if( exp_up > 9999999L ) exp_up = 9999999L;
		if( gold_up > 9999999L ) gold_up = 9999999L;
		if( skl_exp_up >= 9999L ) skl_exp_up = 9999L;
		app.btl_get_exp = (int)exp;
		app.btl_get_exp_bonus = (int)exp_up;
		app.btl_get_gold = (int)gold;
		app.btl_get_gold_bonus = (int)gold_up;
		app.btl_get_skill_point = (int)skl_exp;
		app.btl_get_skill_point_bonus = (int)skl_exp_up;
		// i counts how many of the thresholds 20, 200, 2000 and 20000 exp reaches, in turn.
		// loop_exp_point = 8*(i-1)*i+6 then gives 6 for exp 15 or 150, 22 for 500, 54 for 2000 and
		// 102 from 20000 up.
		for( i=0,atai=10;i<4;i++ ){
			if( ( exp/(atai*2) ) == 0 ) break;
			atai *= 10;
		}
		app.loop_exp_point = (short)( 8*(i-1)*i+6 );
		// For each of the six slots holding a character (index not -1), a negative value at 746 +
		// index*2 is raised to 0 when sint_get2 on 394/1115 + index is positive.
		for( i=0 ; i<6 ; i++ ){
			tbl_idx = app.scr_hensu[1050+app.btl_chr_area[i]];
			if( tbl_idx != -1 ){
				if( i < app.btl_ply_max ){
				}
				if( sint_get2( app, app.scr_hensu, 394+tbl_idx, 1115+tbl_idx ) > 0 ){
					if( i < app.btl_ply_max ){
					}
					if( sint_get(app, app.scr_hensu, 746+tbl_idx*2) < 0 ){
						sint_set(app, app.scr_hensu, 746+tbl_idx*2,0);
					}
				}
			}
		}
		// Entries 100-199 are weapons: btl_wep_get rolls them at the enemy's level and rarity when
		// the weapon bag has room, else getWepSetIdx gets -1, and Update_Counter 1073 is called
		// either way. Other non-negative entries go through item_chk only while fewer than 99 are
		// held.
		for( i=0 ; i<app.get_item_cnt ; i++ ){
			if( app.getItem[i] >= 0 ){
				if( app.getItem[i] >= 100 && app.getItem[i] < 200 ){
					if( get_have_wep_num(app) < get_now_wep_have_max(app) ){
						app.getWepSetIdx[i] = (short)btl_wep_get( app, app.getItem[i], app.getItemEmyLv[i], (int)app.getItemRareLv[i] );
					}else{
						app.getWepSetIdx[i] = -1;
					}
					Update_Counter( app, 1073, 1 );
				}else{
					if( get_have_item_num( app, app.getItem[i], 0 ) < 99 ){
						item_chk( app, app.getItem[i], 1);
					}
				}
			}
		}
		hen_gold_add( app, app.btl_get_gold );
		hen_gold_add( app, app.btl_get_gold_bonus );
		app.eat_gem_no = 0;
		app.genCnt = 0;
		app.result_phase = 0;
		app.btl_result_flg = true;
		app.btlaniTime2 = 0;

		// 短縮フォーク取得
		if( app.btl_short_cut_num < 16 ){
			// Every third battle that passes the check above (sys_save[52] counts 1, 2, then
			// resets at 3) lists item 381 in the results after kakin_dat_add and
			// kakin_point_update; unlike the later entries, it is not passed to item_chk.
			if( ++app.sys_save[52] >= 3 ){
				app.sys_save[52] = 0;
				kakin_dat_add(app,1,1);
				kakin_point_update(app);
				app.getItem[app.get_item_cnt++] = 381;
			}

			// 入浴剤取得
			if( app.scr_hensu[20] >= 135 ){
				// Every sixth battle once scr_hensu[20] is at least 135; item_chk runs here
				// because the award loop has already run.
				if( ++app.sys_save[69] >= 6 ){
					app.getItem[app.get_item_cnt] = 379;
					app.sys_save[69] = 0;
					if( get_have_item_num( app, app.getItem[app.get_item_cnt], 0 ) < 99 ){
						item_chk( app, app.getItem[app.get_item_cnt], 1);
					}
					app.get_item_cnt++;
				}
			}


			if( app.sys_save[70] != 0 ){
				// btl_admob_cnt cycles through 0-3 while sys_save[70] is nonzero.
				app.btl_admob_cnt++;
				if( app.btl_admob_cnt >= 4 ){
					app.btl_admob_cnt = 0;
				}
			}

		}
		// 魔法のブローチ取得
		if( app.scr_hensu[20] >= 100 ){
			// This counter lies outside the btl_short_cut_num check: every tenth battle from
			// scr_hensu[20] = 100 gives one of items 29 to 34, picked by srnd%6.
			if( ++app.scr_hensu[1108] >= 10 ){
				app.getItem[app.get_item_cnt] = (short)(29+(srnd( app )%6));
				app.scr_hensu[1108] = 0;
				if( get_have_item_num( app, app.getItem[app.get_item_cnt], 0 ) < 99 ){
					item_chk( app, app.getItem[app.get_item_cnt], 1);
				}
				app.get_item_cnt++;
			}
		}

	}

	/// <summary>
	/// Builds one weapon's data, stores it with add_have_wep_item and returns the index that call
	/// gives. emy_lv/2, clamped to 1..50, bounds the random rolls: emy_lv 31 gives item_lv 15.
	/// </summary>
	int btl_wep_get( GameLib app, int item_no, int emy_lv, int rare ){
		int		slot_num,item_lv;
		int		i;
		int		c_max,c;

		int		num_mode,num_lv;
		int		set_num,set_item;
		int		set_idx = -1;


		int		prm_mode_tbl_idx;
		int		sub_item;

		item_lv = emy_lv/2;

		c_max = 0;
		sub_item = -1;
		slot_num = 10;
		c = 0;
		num_mode = 0;
		num_lv = 0;
		for( i=0 ; i<4 ; i++ ){
			app.slot_param_mode[i] = 0;
			app.slot_param_lv[i] = 0;
		}
		if( item_lv > 50 ) item_lv = 50;
		else if( item_lv == 0 ) item_lv = 1;
		{
			// 打ち止めカウンタ
			if( srnd( app )%100 < 20 ){
				// 20% of weapons get a counter from a retry loop: it adds 1..item_lv and keeps the
				// value with a 1-in-c_max chance, else starts again from 0, so small values are
				// most likely. rare*5 is added in every case.
				while( true ){
					c_max += srnd( app )%item_lv+1;
					if( srnd( app )%c_max <= 0 ){
						break;
					}else{
						c_max = 0;
					}
				}
			}
			c_max += rare*5;
		}
		prm_mode_tbl_idx = slot_rnd_tbl.Length;
		for( i=0 ; i<prm_mode_tbl_idx ; i++ ){
			if( srnd( app )%100 < slot_rnd_tbl[i] ){
				num_mode = i;
				break;
			}
		}
		// Index i found gives num_lv = 4 - i; index 0 or no hit gives 4. With num_mode then fixed
		// at 4, the loop below fills 4 - num_lv slots, and rare lowers num_lv so that at least
		// rare slots are filled.
		if( num_mode > 0){
			num_lv = 4 - num_mode;
		}else{
			num_lv = 4;
		}
		num_mode = 4;
		if( (4 - num_lv ) < rare ){
			num_lv = 4 - rare;
		}
		{
			int array_num,j,r;
			array_num = slot_param_mode_rnd_tbl.Length/2;
			for( j=0 ; j<array_num ; j++ ){
				slot_param_mode_rnd_tbl[j*2+1] = 0;
			}
			sub_item = -1;
			// r always finds a pair, since the last threshold is 130 and r is below it; i-- on a
			// used effect redraws the same slot.
			for( i=0 ; i<num_mode-num_lv ; i++ ){
				r = srnd( app )%130;
				for( j=0 ; j<array_num ; j++ ){
					if( r >= slot_param_mode_rnd_tbl[j*2] && sub_item != j ){
						continue;
					}
					sub_item = -1;
					if( slot_param_mode_rnd_tbl[j*2] != -1
						&& slot_param_mode_rnd_tbl[j*2+1] == 0 ){

						app.slot_param_mode[i] = (short)(1+j);
						// Level roll: 10 + (1..item_lv) + rare*4, kept with a 1-in-(slot_num-10)
						// chance, else rolled again; a roll of 5 with rare 0 gives 15, kept when
						// srnd%5 is 0. Effects 11 and 19 use a quarter of that (15 becomes 3, kept
						// when srnd%2 is 0) and cap at 25 instead of 50.
						for( ;;){
							slot_num = 10;
							slot_num+= srnd( app )%item_lv+1;
							slot_num+= rare*4;
							if( app.slot_param_mode[i] == 11 || app.slot_param_mode[i] == 19 ){
								slot_num *= 25;
								slot_num /= 100;
								if( srnd( app )%(slot_num-1) <= 0 ) break;
							}else if( srnd( app )%(slot_num-10) <= 0 ) break;
						}
						if( app.slot_param_mode[i] == 11 || app.slot_param_mode[i] == 19 ){
							if( slot_num > 25 ) slot_num = 25;
						}else if( slot_num > 50 ) slot_num = 50;

						app.slot_param_lv[i] = (short)slot_num;

						slot_param_mode_rnd_tbl[j*2+1] = 1;


					}else{
						i--;
					}
					break;
				}
			}
		}
		
		// The stored array is c_max followed by (effect, level) pairs; slots left unfilled keep
		// the 0 set at the start.
		if( num_mode == 0 ){
			set_idx = add_have_wep_item( app, item_no, 0, new short[]{ (short)c_max } );

		}else if( num_mode == 1 ){
			set_idx = add_have_wep_item( app, item_no, 0, new short[]{ (short)c_max, app.slot_param_mode[0],app.slot_param_lv[0] } );
		}else if( num_mode == 2 ){
			set_idx = add_have_wep_item( app, item_no, 0, new short[]{ (short)c_max, app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1] } );
		}else if( num_mode == 3 ){
			set_idx = add_have_wep_item( app, item_no, 0, new short[]{ (short)c_max, app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1],app.slot_param_mode[2],app.slot_param_lv[2] } );
		}else if( num_mode == 4 ){
			set_idx = add_have_wep_item( app, item_no, 0, new short[]{ (short)c_max, app.slot_param_mode[0],app.slot_param_lv[0],app.slot_param_mode[1],app.slot_param_lv[1],app.slot_param_mode[2],app.slot_param_lv[2],app.slot_param_mode[3],app.slot_param_lv[3] } );
		}

		return set_idx;
	}

	/* ### バトルシステムイベント ワーク 初期化 ### */
	void btl_eve_work_init( GameLib app ){
		app.btl_tut_flg = app.btl_last_flg = 0;
		app.scr_btl_sakusen_lock = 0;
		app.unipar_tenmetu_flg = app.unipar_tenmetu_cnt = 0;
		app.gpst_disp_flg = 0;
		btl_que_chr_pos_ini_init( app );
		app.que_irekae_lock = app.efe_tame_lock = 0;
	}

	void btl_wait_jyoken_reset( GameLib app ){
		int		i;
		// The four wait slots are cleared with label -1, and the selections and targets below are
		// set to -1.
		app.scr_btl_wait_idx = -1;
		for( i=0 ; i<4 ; i++ ){
			app.scr_btl_wait[i] = 0;
			app.scr_btl_wait_chr[i] = 0;
			app.scr_btl_wait_dat[i] = 0;
			app.scr_btl_wait_label[i] = -1;
		}
		app.btl_skl_use_select = -1;
		app.btl_chr_no_death = 0;
		app.btl_chr_one_death = 0;
		app.btl_end_chr = -1;
		app.btl_eve_target = -1;
		app.btl_menu_sel_chr = 0;
		for( i=0 ; i<12; i++ ){
			app.toki_btl_skl_use_select[i] = -1;
		}
	}

	/* ### バトルシステムイベント チャラ指定値取得 ### */
	int btl_chr_idx_get( GameLib app, int num ){
		// Maps a script value to a battle slot. For 210-219 it returns the slot whose character
		// number equals num-210, or 0 if there is none. For 220 and up it takes the first slot
		// with a negative number plus num-220, but such values also pass the 210 test, and a slot
		// numbered num-210 overrides that result. Results of 6 or more become 0; values below 210
		// give 0. For num 221 with slot 3 the first empty, the result is 4 when no slot holds 11.
		int		idx = 0,i;

		if( num >= 220 ){	// 自キャラが全滅していたら
			for( i=0 ; i<6 ; i++ ){
				if( app.scr_hensu[1050+app.btl_chr_area[i]] < 0 ) break;
			}
			idx = i+(num-220);	// 全滅した数を加える
		}
		if( num >= 210 ){
			int chk = num-210;
			for( i=0 ; i<6 ; i++ ){
				if( app.scr_hensu[1050+app.btl_chr_area[i]] == chk ){
					idx = (short)i;
					break;
				}
			}
			if( idx >= 6 ) idx = 0;
		}
		return idx;
	}


	/* ### 特別なモンスターチェック ### */
	int non_jaaku_mon_chk( GameLib app, int idx ){
		int		i, ln;
		int		ret = 0;
		// Party slots always give 0; enemy slots give 1 when their monster number is listed.
		if( idx >= app.btl_ply_max ){
			ln = non_jaaku_mon_tbl.Length;
			for( i=0 ; i<ln ; i++ ){
				if( non_jaaku_mon_tbl[i] == app.btl_emy_no[idx-app.btl_ply_max] ){
					ret = 1;
					break;
				}
			}
		}
		return ret;
	}

	/* ### スキル 乱数エフェクトリクエスト ### */
	void skl_ran_efe_req( GameLib app, int wait, int tag, int atk_num, int max_atk_num ){
		// Nothing is requested in auto battle or while sys_save[22] is below 1.
		if( app.btl_auto_flg == false ){
			if ( app.sys_save[22] >= 1 ) {
				int iii,max;
				float size_x = 1;
				int vec_set = app.btl_act_que_tbl[0];
				app.effect_set_flg = true;
				efe_pos_set( app, tag, 0 );
				max = ran_efe_draw_tbl.Length;
				for( iii=0 ; iii<max ; iii++ ){
					if( ran_efe_draw_tbl[iii][0] == app.skillIdxSta ){
						// Skills 72 to 146 keep size 1; all others take the target's size from
						// btl_efe_size_get.
						if( app.skillIdxSta < 72 || app.skillIdxSta >= 147 ){
							size_x = btl_efe_size_get( app, tag );
						}
						if( ran_efe_draw_tbl[iii][3] == 1 ){	// 待ち管理を起こすエフェクト
							app.battle_efe_idx = (short)effect_request( ran_efe_draw_tbl[iii][1] , app.efe_pos[0],app.efe_pos[1],app.efe_pos[2], tag+1,(wait-ran_efe_draw_tbl[iii][2]), size_x, tag_pos_vec_get( app, vec_set ), tag_pos_vec_get( app, tag ) );
							sub_chr_effect_req_chk( app , ran_efe_draw_tbl[iii][1] , vec_set, tag, wait-ran_efe_draw_tbl[iii][2], 0, 1 );
						}else{
							// Other effects get the wait negated and scaled by 100/60 with integer
							// math: wait 30 with correction 0 gives -50.
							app.battle_efe_idx = (short)effect_request( ran_efe_draw_tbl[iii][1] , app.efe_pos[0],app.efe_pos[1],app.efe_pos[2], tag+1,(wait-ran_efe_draw_tbl[iii][2])*100/60*-1, size_x, tag_pos_vec_get( app, vec_set ), tag_pos_vec_get( app, tag ) );
							sub_chr_effect_req_chk( app , ran_efe_draw_tbl[iii][1] , vec_set, tag, (wait-ran_efe_draw_tbl[iii][2])*100/60*-1, 0, 1 );
						}
						break;
					}
				}
				// atk_num counts from 0, so this is the last hit; end effects always take the
				// target's size.
				if( max_atk_num-1 == atk_num ) {
					max = ran_end_efe_draw_tbl.Length;
					for( iii=0 ; iii<max ; iii++ ){
						if( ran_end_efe_draw_tbl[iii][0] == app.skillIdxSta ){
							if( ran_end_efe_draw_tbl[iii][3] == 1 ){	// 待ち管理を起こすエフェクト
								app.battle_efe_idx = (short)effect_request( ran_end_efe_draw_tbl[iii][1] , app.efe_pos[0],app.efe_pos[1],app.efe_pos[2], tag+1,wait+ran_end_efe_draw_tbl[iii][2], btl_efe_size_get( app, tag ), tag_pos_vec_get( app, vec_set ), tag_pos_vec_get( app, tag ) );
								sub_chr_effect_req_chk( app , ran_end_efe_draw_tbl[iii][1] , vec_set, tag, wait+ran_end_efe_draw_tbl[iii][2], 0, 1 );
							}else{
								app.battle_efe_idx = (short)effect_request( ran_end_efe_draw_tbl[iii][1] , app.efe_pos[0],app.efe_pos[1],app.efe_pos[2], tag+1,(wait+ran_end_efe_draw_tbl[iii][2])*100/60*-1, btl_efe_size_get( app, tag ), tag_pos_vec_get( app, vec_set ), tag_pos_vec_get( app, tag ) );
								sub_chr_effect_req_chk( app , ran_end_efe_draw_tbl[iii][1] , vec_set, tag, (wait+ran_end_efe_draw_tbl[iii][2])*100/60*-1, 0, 1 );
							}
							break;
						}
					}
				}
				// effect_set_flg stays true only while these requests are made.
				app.effect_set_flg = false;
			}
		}
	}

	int skill_draw_dam_wait_get( GameLib app, int skl_idx, int wait_idx ,int max ){
		int		i,max_i;
		// A row with -1 in column 1 gives base + interval*wait_idx, so base 10, interval 4 and
		// wait_idx 2 give 18. Other rows list one wait per hit, and a wait_idx past the end gives
		// 0. Both forms add shared_data.wait_ofs; a skill with no row gives 0 without it.
		max_i = ran_dam_draw_wait.Length;
		for( i=0 ; i<max_i ; i++ ){
			if( ran_dam_draw_wait[i][0] == skl_idx ){
				if( ran_dam_draw_wait[i][1] == -1 ){
					return ran_dam_draw_wait[i][2]+ran_dam_draw_wait[i][3]*wait_idx+shared_data.wait_ofs;
				}
				if( ran_dam_draw_wait[i].Length <= 1+wait_idx ) {
					return 0;
				}
				return ran_dam_draw_wait[i][1+wait_idx]+shared_data.wait_ofs;		// 間隔を加える
			}
		}
		return 0;
	}

	int non_death_chk( GameLib app, int idx ){
		int		ret = 0;

		if( soubi_kouka_chk_sub( app, idx, 94, 1 ) != 0 ){
			ret = 1;
		}

		return ret;
	}

	/* ### 複数回ヒット系ダメージ分けセット ### */
	void plu_hit_dam_set( GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg ){
		// flg 99 draws nothing and only sets keep_snd_wait; any other flg draws max hits and sets
		// keep_atk_wait. Hits fall 2 frames apart, so wait 10 with 3 hits draws at 10, 12 and 14
		// and stores 14.
		int		i;
		int		buf = dam;

		if( flg != 99 ) app.all_damage_point = 0;
		for( i=0 ; i<max ; i++ ){
			if( flg != 99 ){
				dam = buf;
				// Unless dam_non_hendou is set, each hit is half the damage (mode 0) or
				// damage/max, at least 1: 100 over 3 hits gives 50 each in mode 0 and 33 in other
				// modes.
				if( buf != 0 && app.dam_non_hendou == false ){
					if( mode == 0 ){
						dam >>= 1;
					}else{
						dam /= max;
					}
					if( dam <= 0 ) dam = 1;
				}
				// A target whose def is -1 takes 0 from each hit with 50% chance, unless flg is 6
				// or the target has effect 112.
				if( app.btl_chr_def[idx] == -1 && flg != 6 && soubi_kouka_chk( app, idx, 112 ) == 0 && srnd( app )%100 < 50 ) dam = 0;
				dam = dam_draw_req_sub( app, idx, dam*-1,wait+(i<<1), flg );		// 待ちは0に戻して
				// The value returned by dam_draw_req_sub is negated and summed, and only nonzero
				// hits add to the combo.
				app.all_damage_point += dam*-1;
				if( dam != 0 ){
					skl_combo_num_add( app, use_idx );
				}
				// The draw position cycles through 0-6.
				app.dam_draw_position++;
				if( app.dam_draw_position >= 7 ) app.dam_draw_position = 0;
			}
		}
		if( flg != 99 ) app.keep_atk_wait = (sbyte)(wait+(i-1)*2);
		else app.keep_snd_wait = (sbyte)(wait+(i-1)*2);
	}

	/* ### モンスターリクエストチェック ### */
	void chr_non_draw_req( GameLib app, int skl_no, int chr_no ){
	}

	/* ### ダメージSE リクエスト ### */
	void dam_sound_req( GameLib app, int skl_idx, int num, int wait ){
	}


	private void one_btl_mon_name_get( GameLib app, int tbl_idx, StringBuilder name ){
		if( japan ){
			// Appends rather than replaces, so the caller clears the builder first.
			name.Append(get_pname_chg( app, monster_name_tbl[tbl_idx] ));
		}else{
			name.Append(get_pname_chg( app, e_monster_name_tbl[tbl_idx] ));
		}
	}
	private void btl_mon_name_get( GameLib app, int tbl_idx ){
		int		i,j,idx;
		StringBuilder		name = new StringBuilder();


		// Names are packed from index 0: -1 entries are skipped, so the i-th name need not belong
		// to slot i.
		idx = 0;
		for( i=0 ; i<4 ; i++ ){
			if( i < 4 ){
				j = app.now_monster_group_tbl[i];
				if( j >= 0 ){
					name.Length = 0;
					one_btl_mon_name_get( app, j, name );
					app.btl_mon_name[idx] = name.ToString();
					idx++;
				}
			}
		}
	}


	/* ### エネミー技 番号チェック ### */
	void monster_skill_tbl_set( GameLib app, int chr_idx, int tbl_idx, int max ){
		int			i;
		int			chk_max;
		if( japan ){
			chk_max = skill_name_tbl.Length;
		}else{
			chk_max = e_skill_name_tbl.Length;
		}
		// Any skill number not below the length of the current language's name table is replaced
		// by 165.
		for( i=0 ; i<max; i++ ){
			app.btl_emy_skill[chr_idx][i] = (short)monster_skill_tbl[tbl_idx][i];
			if( app.btl_emy_skill[chr_idx][i] >= chk_max ){
				app.btl_emy_skill[chr_idx][i] = 165;
			}
		}
	}

	/* ### モンスター登場テーブル ### */
	void now_monster_set( GameLib app, int tbl_idx ){
		// Fills now_monster_group_tbl (four slots, -1 empty) and mst_no_keep_tbl, the distinct
		// species placed. Item and stone chances start at 10% and 12% and rise with equipment
		// effects 90 and 91.
		int		i,j,idx,idxx,ex_tmp,atai,n,set_cnt,nest,item_up,stone_up,low_up;
		sbyte	keep_cnt = 0;
		short	item_tbl_tmp = 10, stone_tbl_tmp = 12;
		int		call_idx = 0;
		int		call_max = 4;
		item_tbl_tmp += (short)soubi_kouka_chk( app, -1, 90 );
		stone_tbl_tmp += (short)soubi_kouka_chk( app, -1, 91 );
		// When scr_hensu[317] is 99 the item chance becomes 100, which also lets treasure join a
		// single monster.
		if( app.scr_hensu[317] == 99 || app.scr_hensu[317] == 99 ){	// カケルー敵として登場時
			item_tbl_tmp = 100;
		}else if( app.scr_hensu[317] == 99 || app.scr_hensu[317] == 99 ){
			stone_tbl_tmp = 100;
		}
		for( i=0 ; i<4 ; i++ )app.mst_no_keep_tbl[i] = 0;
		for( i=0 ; i<4 ; i++ ){
			app.now_monster_group_tbl[i] = -1;
			app.mon_set_area_tbl[i] = -1;
		}
		idxx = 0;
		if( tbl_idx < 150 ){
			// The count is fixed when min equals max, else it is srnd%(max-min+1)+min, so 1 to 3
			// gives 1, 2 or 3.
			if( monster_group_tbl[tbl_idx][5]==monster_group_tbl[tbl_idx][4]) {
				set_cnt = monster_group_tbl[tbl_idx][5];
			}else {
				set_cnt = srnd( app )%( monster_group_tbl[tbl_idx][5] - monster_group_tbl[tbl_idx][4] +1)+monster_group_tbl[tbl_idx][4];
			}
			ex_tmp = monster_group_tbl[tbl_idx][6];
			n = 0;
			nest = 0;
			for( idx=0 ; idx<set_cnt ; ){
				// Slots are weighted 40%, 26%, 24% and 10%; a -1 pick, or the capped species past
				// its limit in column 7, leaves idx unchanged and draws again.
				j = srnd( app )%100;
				if( j < 40 ){
					app.now_monster_group_tbl[idx+idxx] = monster_group_tbl[tbl_idx][0];
				}else if( j < 66 ){
					app.now_monster_group_tbl[idx+idxx] = monster_group_tbl[tbl_idx][1];
				}else if( j < 90 ){
					app.now_monster_group_tbl[idx+idxx] = monster_group_tbl[tbl_idx][2];
				}else{
					app.now_monster_group_tbl[idx+idxx] = monster_group_tbl[tbl_idx][3];
				}
				if( app.now_monster_group_tbl[idx+idxx] != -1 ){
					if( ex_tmp != -1 && monster_group_tbl[tbl_idx][7] != -1 && ex_tmp == app.now_monster_group_tbl[idx+idxx] ){
						if( nest < monster_group_tbl[tbl_idx][7] ){
							for( i=0 ; i<4 ; i++ ){
								if( app.mst_no_keep_tbl[i] == app.now_monster_group_tbl[idx+idxx] ){
									break;
								}
							}
							if( i==4 ){
								app.mst_no_keep_tbl[keep_cnt++] = app.now_monster_group_tbl[idx+idxx];
							}
							nest++;
							idx++;
						}
					}else{
						for( i=0 ; i<4 ; i++ ){
							if( app.mst_no_keep_tbl[i] == app.now_monster_group_tbl[idx+idxx] ){
								break;
							}
						}
						if( i==4 ){
							app.mst_no_keep_tbl[keep_cnt++] = app.now_monster_group_tbl[idx+idxx];
						}
						idx++;
					}
				}
				n++;
				// After more than 200 draws, monster 30 fills the current slot and the loop ends,
				// whatever count was rolled.
				if( n > 200 ) {
					app.now_monster_group_tbl[idx+idxx] = 30;
					idx++;
					break;
				}
			}

			// Extras join only while idx and keep_cnt are below 4 and either at least two monsters
			// were placed or the chance is 100 or more.
			if( idx < 4 && keep_cnt < 4 ){
				if( idx > 1 || item_tbl_tmp >= 100 ){
					// Bonus box 29 needs btl_esc_flg, scr_hensu[20] of at least 100 and a nonzero
					// bonus_kibako_chk.
					if( app.btl_esc_flg == true && app.scr_hensu[20] >= 100){
						item_up = bonus_kibako_chk(app);
						if( item_up != 0 ){
							app.now_monster_group_tbl[idx+idxx] = 29;
							idx++;
							keep_cnt++;
							call_idx++;
						}
					}
				}
			}
			if( idx < 4 && keep_cnt < 4 ){
				if( idx > 1 || item_tbl_tmp >= 100 ){
					item_up = haichi_kibako_idx(app);

					// Each of emy_takara_num tries succeeds with item_tbl_tmp% chance. Starting
					// from haichi_kibako_idx, each step down has a 25% chance and the walk stops
					// at the first miss; 214 is added, and 6 more a quarter of the time. From
					// index 2, 75% of results are 216 or 222.
					for( i=0 ; i<app.emy_takara_num ; i++ ){
						if( srnd( app )%100 < item_tbl_tmp ){
							n = item_up;
							if( item_up >= 0 && idx < 4 ){
								for( j=0 ; j<item_up ; j++ ){
									if( srnd( app )%100 >= 75 && n > 0 ){
										n--;
										continue;
									}
									break;
								}
								n+=214;
								if( srnd( app )%100 < 25 ) n+=6;
								app.now_monster_group_tbl[idx+idxx] = (short)n;
								idx++;
								keep_cnt++;
								call_idx++;
							}
						}
					}
				}
			}

			if( idx < 4 && keep_cnt < 4 ){
				if( idx > 1 || stone_tbl_tmp >= 100 ){
					low_up = haichi_iwa_idx(app);
					// Stones use the same walk from haichi_iwa_idx with base 226 and no +6, and
					// are skipped once call_idx, the count of extras placed, reaches call_max.
					for( i=0 ; i<app.emy_iwa_num ; i++ ){
						if( srnd( app )%100 < stone_tbl_tmp && call_idx < call_max ){
							n = low_up;
							if( low_up >= 0 && idx < 4 ){
								for( j=0 ; j<low_up ; j++ ){
									if( srnd( app )%100 >= 75 && n > 0 ){
										n--;
										continue;
									}
									break;
								}
								n+=226;
								app.now_monster_group_tbl[idx+idxx] = (short)n;
								idx++;
								keep_cnt++;
								call_idx++;
							}
						}
					}
				}
			}
		}else{
			int length;
			length = monster_group_tbl[tbl_idx].Length;
			// Fixed groups are copied as they stand, one entry per slot.
			for( i=0 ; i<length; i++ ){
				app.now_monster_group_tbl[i+idxx] = monster_group_tbl[tbl_idx][i];
			}
		}
	}

}
