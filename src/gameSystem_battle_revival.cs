/*
 * Battle helpers for the partial gameSystem class. They draw floating damage digits, copy monster
 * stat rows, map battle areas to character indices, choose and request normal-attack effects,
 * bring a downed character back, and check whether a skill may be used. Areas below 6 are party
 * areas, matched through btl_chr_area. Areas 6 and up are read from area_emy_idx_tbl at area-6.
 * btl_nor_atk_efe_set stores the acting character's object, position and scale in shared fields
 * before it requests the effect.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Cryptography;

public partial class gameSystem
{
	/// <summary>
	/// Three shorts per monster image number. Entry img*3 is the effect number and img*3+1 is a
	/// wait used by btl_nor_atk_efe_set; the third entry of each triple is not read here.
	/// </summary>
	private short[] btl_mon_atk_efe_dat = new short[256 * 3];
	// dam_move と同じ浮き上がり。btl_kazu_ani_draw はコマを KEY_DIR_14 (28) まで進めるので 29 個、後は 20 のまま
	private sbyte[] dam_move2 = { 0, 6, 12, 17, 21, 24, 26, 27, 26, 24, 22, 21, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20, 20 };
	/// <summary>
	/// Indexed by col in btl_kazu_ani_draw, so col must stay below the table length.
	/// </summary>
	private int[] ptn_col_tbl = fill_tbl(8, 0xffffff);
	private int[,] num_size_tbl2 = { { 100, 32 }, { 100, 32 }, { 100, 32 }, { 100, 32 } };	// [大きさ, 間隔] 間隔は btl_kazu_ani_draw と同じ 32 (KEY_DIR_18)
	private int[] tag_idx;
	/// <summary>
	/// While this table is empty, get_btl_atk_efe_no returns 7 for every weapon type below 6.
	/// </summary>
	private short[] nor_atk_efe_no_tbl = new short[0];
	private Vector3 now_act_ply_scale;		// 行動中キャラの大きさ

	/// <summary>
	/// Each btl_dam_moji[idx][a] entry holds a pattern [0], a frame [1] that indexes dam_move2, and
	/// a delay counter [2]. Digits are drawn from right to left, up to 7 of them, centred on psX.
	/// </summary>
	private void btl_kazu_ani_draw( GameLib app , int idx , int psX , int psY , int keta , int col , int img_no )
		{
			int 		a,set_f,set_add;

			// Digits still on frame 0 are pushed down by set_f, which grows 0, 1, 3, 7 as set_add
			// doubles, so each further waiting digit sits lower.
			set_f = 0;
			set_add = 1;
			// The shift is applied before the right shift: with KEY_DIR_18 = 32 and keta 3,
			// (32*2)>>1 moves psX 32 right, and each digit then steps 32 left.
			psX += KEY_DIR_18 * (keta-1) >> 1;
			a = 0;
			do{
				if( app.btl_dam_moji[idx][a][1] == 0 )
					{
						draw_ptn_sub_rgb( app , app.btl_dam_moji[idx][a][0] ,
							psX - KEY_DIR_2 ,
							psY - dam_move2[(int)(app.btl_dam_moji[idx][a][1])] + set_f ,
							num_size_tbl2[img_no,0],
							num_size_tbl2[img_no,0],
							0 ,
							ptn_col_tbl[col] );
						set_f += set_add;
						set_add += set_add;
					}
					else
					{
						draw_ptn_sub_rgb( app , app.btl_dam_moji[idx][a][0] ,
							psX - KEY_DIR_2 ,
							psY - dam_move2[(int)(app.btl_dam_moji[idx][a][1])] ,
							num_size_tbl2[img_no,0],
							num_size_tbl2[img_no,0],
							0 ,
							ptn_col_tbl[col] );
					}
					// The frame advances only once the delay has run out and is frozen at
					// KEY_DIR_14 or at -1; the delay counts down on the next line in the same
					// pass.
					if( app.btl_dam_moji[idx][a][1] < KEY_DIR_14 && app.btl_dam_moji[idx][a][1] != -1 && app.btl_dam_moji[idx][a][2] <= 0 ) app.btl_dam_moji[idx][a][1]++;
					if( app.btl_dam_moji[idx][a][2] > 0 ) app.btl_dam_moji[idx][a][2]--;
					psX -= KEY_DIR_18;
					// The do-while draws at least one digit. With keta 0 it stays 0 and the loop
					// ends after one digit; with a negative keta only the a == 7 cap stops it.
					if( keta != 0 ) keta--;
					a++;
					if( a == 7 ) break;
				} while( keta != 0 );
		}
		
	/// <summary>
	/// Mode 0 copies the first KEY_DIR_8 values of row tag into row idx; any other mode copies from
	/// monster_dat_tbl_uni instead. Values are copied one by one, so the rows stay separate arrays.
	/// </summary>
	private void monster_data_copy( GameLib app , int idx , int tag , int mode )
		{
			int	a;
			
			if( mode == 0 ) for( a = 0; a < KEY_DIR_8; a++ ) app.monster_dat_tbl[idx][a] = app.monster_dat_tbl[tag][a];
			else for( a = 0; a < KEY_DIR_8; a++ ) app.monster_dat_tbl[idx][a] = app.monster_dat_tbl_uni[a];
			
		}

	/// <summary>
	/// Returns the party slot whose btl_chr_area equals area, or -1 if none matches. For areas 6
	/// and up, the table value is returned as it is, and it may be -1.
	/// </summary>
	private int area_chr_idx_get( GameLib app , int area )
		{
			int 	a;

			a = -1;
			if( area < 6 )
				{
					for( short i = 0 ; i < app.btl_ply_max ; i++ )
						{
							if( area == (int)app.btl_chr_area[i] )
								{
									a = i;
									break;
								}
						}
				}
				else if( area >= 6 ) a = (int)app.area_emy_idx_tbl[area-6];
			return( a );
		
		}

	/// <summary>
	/// Unlike area_chr_idx_get, a party area is treated as the slot index itself. Out-of-range
	/// input returns btl_ply_max: with btl_ply_max 3, area 4 gives 3.
	/// </summary>
	private int area_emy_idx_get( GameLib app , int area )
		{
			if( area >= 6 && area < KEY_DIR_1 ) return( app.area_emy_idx_tbl[area-6] );
			else if( area < 6 && area < app.btl_ply_max ) return( area );
			else return( app.btl_ply_max );
			
		}
				
	/// <summary>
	/// Party areas always count as occupied; an enemy area counts only if its table entry is not
	/// -1.
	/// </summary>
	private int area_chr_chk( GameLib app , int area , int mode )
		{
			if( area >= 6 )
				{
					if( app.area_emy_idx_tbl[area-6] != -1 ) return( 1 );
					else return( 0 );
				
				}
				else return( 1 );
			
		}

	/// <summary>
	/// tag_idx is one-based: tag_idx-1 is used for positions and size, while tag_idx itself is
	/// passed to effect_request. The result is whatever effect_request returns.
	/// </summary>
	private int btl_nor_atk_efe_set( GameLib app , int use_idx , int tag_idx , int wait_ofs )
	{
		int 	a,b,wx,wait;
		int		tag,use;

		a = -1;
		// Player attacks wait atk_btl_wait + 14 + wait_ofs. Monster attacks use KEY_DIR_6 plus the
		// table wait and do not use wait_ofs.
		wait = 14 + wait_ofs;
		wx = KEY_DIR_6;
		tag = tag_idx - 1;
		use = use_idx;
		// Fills app.efe_pos for the target; every effect_request below reads it, so this must run
		// first.
		efe_pos_set( app , tag , 0 );
		if( use < app.btl_ply_max )
			{
				// scr_hensu[1050+area] holds the object number of the character in that area;
				// revival_set uses the same lookup.
				now_act_ply_obj_idx = (byte)(app.scr_hensu[1050+app.btl_chr_area[use]]);
				now_act_ply_obj = GSYS.cobj_data_obj[app.scr_hensu[1050+app.btl_chr_area[use]]];
				now_ply_motion_name = GSYS.cobj_ply_motion_name[app.scr_hensu[1050+app.btl_chr_area[use]]];
				now_act_ply_pos = new Vector3(app.btl_chr_pos_dat[use,0] + ( app.btl_chr_pos[use] * -0.6f ), app.btl_chr_pos_dat[use,1] , app.btl_chr_pos_dat[use,2] );
				now_act_ply_scale = new Vector3(app.btl_chr_scale[use,0] , app.btl_chr_scale[use,1] , app.btl_chr_scale[use,2] );
				b = get_wep_type( app , app.scr_hensu[1050+app.btl_chr_area[use]] , 0 );
				// When the flag check passes or the object number is 6, the weapon-type effect is
				// skipped and only 7 or 88 is used.
				if( btl_flg_chk( app , use , 1073741824 , 2 ) != 0 || app.scr_hensu[1050+app.btl_chr_area[use]] == 6 ) 
					{
						// The same test appears in get_btl_atk_efe_no and the monster branch: not
						// auto battle and sys_save[KEY_DIR_8] at least 1 selects the full effect,
						// otherwise 88.
						if( app.btl_auto_flg == false && app.sys_save[KEY_DIR_8] >= 1 )
							a = effect_request( 7 , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] ,
													tag_idx , app.atk_btl_wait + wait ,
													btl_efe_size_get( app , tag_idx - 1 ) , tag_pos_vec_get( app , use_idx ) , tag_pos_vec_get( app , tag_idx - 1 ) );
						else
							a = effect_request( 88 , app.efe_pos[0] , app.efe_pos[1] , app.efe_pos[2] ,
													tag_idx , app.atk_btl_wait + wait ,
													btl_efe_size_get( app , tag_idx - 1 ) , tag_pos_vec_get( app , use_idx ) , tag_pos_vec_get( app , tag_idx - 1 ) );
					}
				else
					a = effect_request( get_btl_atk_efe_no( app , b ) , app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],
											tag_idx , app.atk_btl_wait + wait ,
											btl_efe_size_get( app , tag_idx - 1 ) , tag_pos_vec_get( app , use_idx ) , tag_pos_vec_get( app , tag_idx - 1 ) );
		}
		else
		{
			// Monster objects start at 9: with btl_ply_max 4, use 5 maps to object 10.
			now_act_ply_obj_idx = (byte)(9+use-app.btl_ply_max);
			now_act_ply_obj = GSYS.cobj_data_obj[9+use-app.btl_ply_max];
			if( app.btl_auto_flg == false && app.sys_save[KEY_DIR_8] >= 1 )
				{
					// btlaniTime is lengthened by the table wait only when the full effect plays.
					app.btlaniTime += (short)btl_mon_atk_efe_dat[app.btl_chr_img_no[use]*3+1];
					a = effect_request( btl_mon_atk_efe_dat[(app.btl_chr_img_no[use]*3)+0] ,
											app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],
											tag_idx ,
											wx + btl_mon_atk_efe_dat[(app.btl_chr_img_no[use]*3)+1] ,
											btl_efe_size_get( app , tag_idx - 1 ) , tag_pos_vec_get( app , use_idx ) , tag_pos_vec_get( app , tag_idx - 1 ) );
					sub_chr_effect_req_chk( app , btl_mon_atk_efe_dat[(app.btl_chr_img_no[use]*3)+0] , use , tag_idx - 1 , wx + btl_mon_atk_efe_dat[(app.btl_chr_img_no[use]*3)+1] , 1 , 1 );
				}
			else
				{
					a = effect_request( 88 , app.efe_pos[0],app.efe_pos[1],app.efe_pos[2],
											tag_idx , wx + btl_mon_atk_efe_dat[(app.btl_chr_img_no[use]*3)+1] ,
											btl_efe_size_get( app , tag_idx - 1 ) , tag_pos_vec_get( app , use_idx ) , tag_pos_vec_get( app , tag_idx - 1 ) );
					sub_chr_effect_req_chk( app , 88 , use , tag_idx - 1 , wx + btl_mon_atk_efe_dat[(app.btl_chr_img_no[use]*3)+1] , 1 , 1 );
				}
		}
		return( a );
		
	}
	
	/// <summary>
	/// ply is a weapon type. Types 0-5 read nor_atk_efe_no_tbl if the entry exists, otherwise 7;
	/// the fallback setting returns 88.
	/// </summary>
	private int get_btl_atk_efe_no( GameLib app , int ply )
		{
			int a;
		
			if( app.btl_auto_flg == false && app.sys_save[KEY_DIR_8] >= 1 ) 
				{
					a = 7;
					if( ply < 6 )
						{
							if( ply >= nor_atk_efe_no_tbl.Length ) a = 7; else a = nor_atk_efe_no_tbl[ply];
						}
				}
				else a = 88;
			return( a );
			
		}

	/// <summary>
	/// dat &gt; 0 sets HP to a percentage of max, e.g. max 5000 and dat 30 give 1500. dat &lt;= 0
	/// sets 12000, capped at max.
	/// </summary>
	private void revival_set( GameLib app , int idx , int dat )
		{
			int		a,b,c;

			if( dat > 0 ) app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
			else
				{
					app.btl_chr_hp[idx] = 12000;
					if( app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx] ) app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
				}
			app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
			// Each mask keeps only its listed bits and clears every other status bit.
			app.btl_chr_flg[idx] &= 0x2000000;
			app.btl_chr_flg2[idx] &= 0xd400400;
			app.btl_chr_flg3[idx] &= 0x10094;
			app.btl_chr_stat[idx] = 0;
			app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * KEY_DIR_26;
			// The death count drops first, so the slot written is btl_chr_max-btl_chr_death-1:
			// with 8 characters and deaths going from 2 to 1, slot 6. The back table gets the same
			// slot at the end.
			app.btl_chr_death--;
			app.btl_act_que_tbl[app.btl_chr_max-app.btl_chr_death-1] = (short)idx;
			if( idx < app.btl_ply_max )
				{
					// If the vector flag is set, the vector is cleared and the stored scale is
					// reapplied to the object. For areas 0-2, it is also reapplied to the paired
					// object at area+3, if one exists.
					if( btl_vector_flg_chk( app , idx ) != 0 )
						{
							app.btl_chr_vector[idx] = 0;
							M_postScale( app.scr_hensu[1050+app.btl_chr_area[idx]] , app.btl_chr_scale[idx,0] , app.btl_chr_scale[idx,1] 
								, app.btl_chr_scale[idx,2] );
							if( app.btl_chr_area[idx] < 3 && app.scr_hensu[1050+app.btl_chr_area[idx]+3] != -1 )
								M_postScale( app.scr_hensu[1050+app.btl_chr_area[idx]+3] , app.btl_chr_scale[idx,0] , app.btl_chr_scale[idx,1] 
									, app.btl_chr_scale[idx,2] );
						}
					a = app.scr_hensu[1050+app.btl_chr_area[idx]];
					btl_animation_req( a , motion_chg_chk( app , idx , 0 ) , 0.0f , 0 );
					obj_ani_end_set( app , 8 , a , 5 );
					// btl_ply_death is decremented only for party members; monsters instead raise
					// btl_mst_max below.
					app.btl_ply_death--;
					if( app.btl_chr_area[idx] < 3 && app.scr_hensu[1050+app.btl_chr_area[idx]+3] != -1 )
						{
							a = app.scr_hensu[1050+app.btl_chr_area[idx]+3];
							if( a != -1 )
								{
									btl_animation_req( a , 0 , 0.0f , 0 );
									obj_ani_end_set( app , 8 , a , 5 );
								}
						}
					// A nonzero value from this equipment check is passed on as the amount for
					// para_all_up_set.
					c = soubi_kouka_chk( app , idx , 0x6f );
					if( c != 0 ) para_all_up_set( app , idx , c , 0 ); 
					jskill_chk( app , idx );
				}
				else
				{
					if( app.btl_chr_vector[idx] != 0 ) app.btl_chr_vector[idx] = 0;
					// Scale is column 2 as a percentage: a value of 100 gives 1.3 by 1.2 for size
					// 2, otherwise 1.5 by 1.5.
					if( app.btl_chr_size[idx] == 2 )
						{
							app.btl_chr_scale[idx,0] = ( app.monster_dat_tbl[idx-app.btl_ply_max][2] * 1.3f ) / 100.0f;
							app.btl_chr_scale[idx,1] = ( app.monster_dat_tbl[idx-app.btl_ply_max][2] * 1.2f ) / 100.0f;
						}
						else
						{	
							app.btl_chr_scale[idx,0] = ( app.monster_dat_tbl[idx-app.btl_ply_max][2] * 1.5f ) / 100.0f;
							app.btl_chr_scale[idx,1] = ( app.monster_dat_tbl[idx-app.btl_ply_max][2] * 1.5f ) / 100.0f;
						}
						// A negative column 0 is passed as -1, otherwise its low 8 bits; a nonzero
						// result mirrors the x scale.
						if( hanten_emy_chk( (int)((app.monster_dat_tbl[idx-app.btl_ply_max][0]<0) ? -1 : (app.monster_dat_tbl[idx-app.btl_ply_max][0])&255) ) != 0 )
							app.btl_chr_scale[idx,0] *= -1.0f;
					M_postScale( 9+idx-app.btl_ply_max , app.btl_chr_scale[idx,0] , app.btl_chr_scale[idx,1] 
						, app.btl_chr_scale[idx,2] );
					app.btl_mst_max++;
					app.btl_chr_death_turn[idx-app.btl_ply_max] = 0;
					app.btl_mst_zoku[idx-app.btl_ply_max] = (sbyte)(app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_SC_DN]);
					// Re-registers the monster in its area so that the area lookups find it again.
					area_emy_idx_set( app , (int)app.btl_chr_area[idx] , idx , (int)app.btl_chr_size[idx] );
					for( b = 0; b < KEY_DIR_6; b++ )
						{
							app.btl_mon_ev_cnt[idx-app.btl_ply_max][b] = 0;
							app.btl_mon_ev_chk[idx-app.btl_ply_max][b] = false;
						}
				}
			app.btl_act_que_tbl_back[app.btl_chr_max-app.btl_chr_death-1] = (short)idx;
		}

	/// <summary>
	/// Returns 0 when the skill may be used. Any other selected skill (btl_skl_use_select not -1)
	/// returns 1 at once. Mode 1 uses btl_tairetu_idx_get; other modes return 1, 2 for too little
	/// SP, or 3.
	/// </summary>
	private int skill_use_chk( GameLib app , int chr , int skill_no , int sp , int mode )
		{
			int			chr_t , need_sp;
			int			ret = 0;

			if( app.btl_skl_use_select != -1 && app.btl_skl_use_select != skill_no ) return( 1 );

			if( ret == 0 )
				{
					if( mode == 1 )
						{
							chr_t = btl_tairetu_idx_get( app , chr );
							// A column 9 value of 272 is refused for areas below 3. Skills 72-111
							// are refused for areas 3 and up unless column 2 is 10 or 11.
							if( skill_data_tbl[skill_no][9] == 272 && app.btl_chr_area[chr_t] < 3 ) ret = 1;
							else if( skill_no >= 72 && skill_no < 112 && app.btl_chr_area[chr_t] >= 3 
									&& skill_data_tbl[skill_no][2] != 10 && skill_data_tbl[skill_no][2] != 11 ) ret = 1;
							else if( skill_no >= 114 && skill_no < 147 )
								{
									// Skills 114-146 compare column 0 with scr_hensu[393] instead
									// of with SP.
									if( skill_data_tbl[skill_no][0] > app.scr_hensu[393] ) ret = 1;
								}
							else
								{
									need_sp = ace_shouhi_sp_get( app , chr_t , skill_data_tbl[skill_no][0] , skill_no );
									if( sp < need_sp ) ret = 1;
									// Column 11 = -6 is refused when living_chr_get returns 1 or
									// less, unless column 8 equals KEY_DIR_8.
									if( skill_data_tbl[skill_no][11] == -6 && living_chr_get( app , 0 ) <= 1 
										&& skill_data_tbl[skill_no][8] != KEY_DIR_8 ) ret = 1;
								}
						}
						else
						{
							// Only skills with column 2 equal to 10 or KEY_DIR_SC_UP, or column 8
							// or 9 equal to 250 or 133, pass; SP is checked only for those.
							if( skill_data_tbl[skill_no][2] != 10 && skill_data_tbl[skill_no][2] != KEY_DIR_SC_UP && skill_data_tbl[skill_no][8] != 250 && skill_data_tbl[skill_no][9] != 250 
								&& skill_data_tbl[skill_no][8] != 133 && skill_data_tbl[skill_no][9] != 133 ) ret = 1;
								else if( sp < ace_shouhi_sp_get( app , btl_narabi_idx_get( app , chr ) , skill_data_tbl[skill_no][0] , skill_no ) ) ret = 2;
							// This check runs after the SP test, so code 3 can replace code 2.
							if( ret != 1 && chr_zoku_chk( app , (short)chr , skill_no ) == 0 ) ret = 3;
						}
				}
			return( ret );
		
		}

}
