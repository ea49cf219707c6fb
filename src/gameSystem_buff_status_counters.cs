/*
 * Battle helpers sharing state on the GameLib object. Timed status counters are armed by
 * stat_counter_set and later rolled by stat_counter_reset to decide when a status wears off; stat
 * buffs and debuffs, and random ailments, arm the same counters. The file also reorders the action
 * queue and keeps a two-line message log, whose timers btl_msg_log_ctrl counts down and
 * btl_msg_log_draw reads. Automatic targeting picks a selUse and area_check, marks targets through
 * btl_target_reset and skl_target_set, and tag_area_draw_sub draws whatever btl_tag_set_tbl then
 * holds.
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Advances the counter in slot cnt_flg for character idx and rolls whether the status wears
	/// off, returning 1 only when it was cleared. The chance grows linearly between the slot's
	/// start and max counts stored by stat_counter_set. mode 0 clears it through btl_statu_reset,
	/// and modes 1 to 3 clear the stat_flg bits in btl_chr_flg, btl_chr_flg2 or btl_chr_flg3.
	/// </summary>
	private int stat_counter_reset( GameLib app, int idx, int cnt_flg, int stat_flg, int mode )
	{
		int		ret = 0;
		int		rate = -1;

		// A max count of 99 freezes the counter, so such a status can only end if its counter
		// already reached the start count.
		if( app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99 ){
			app.btl_chr_stat_counter[idx][cnt_flg]++;
		}
		if( app.btl_chr_stat_counter[idx][cnt_flg] >= app.btl_stat_chk_start_cnt[idx][cnt_flg] ){
			// Example with start 3 and max 6: rtime is 100/4 = 25, and counters 3, 4, 5 and 6 give
			// keep rates of 75, 50, 25 and 0.
			int rtime = 100 / ( app.btl_stat_chk_max_cnt[idx][cnt_flg] - app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1 );
			rate = 100 - ( app.btl_chr_stat_counter[idx][cnt_flg] + 1 - app.btl_stat_chk_start_cnt[idx][cnt_flg] ) * rtime;
			// srnd(app)%100+1 can never exceed 100 whatever the sign of srnd, so a rate forced to
			// 100 makes that check certain to fail.
			if( rate >= 95 ){
				rate = 100;
			}
		}
		if( rate != -1 ){
			if( (srnd(app)%100+1) > rate ){
				if( mode == 0 ){
					btl_statu_reset( app, idx, stat_flg );
				} else if( mode == 1 ){
					app.btl_chr_flg[idx] &= ~stat_flg;
				} else if( mode == 2 ){
					app.btl_chr_flg2[idx] &= ~stat_flg;
				} else if( mode == 3 ){
					app.btl_chr_flg3[idx] &= ~stat_flg;
				}
				// After a clear the slot is re-armed with zero start and max, which the enemy
				// override in stat_counter_set leaves at zero.
				stat_counter_set( app, idx, cnt_flg, 0, 0 );
				ret = 1;
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns 0 for every character.
	/// </summary>
	private int fusegu_chk( GameLib app, int idx )
	{
		int		katana_flg = 1;

		katana_flg = 0;

		return katana_flg;
	}

	/// <summary>
	/// Returns 1 when living character idx still has an entry in req_dam_tbl with column 3 not -1,
	/// column 4 at 0 and a negative req_dam_tbl_num, and 0 otherwise, including for anyone with HP
	/// of 0 or less.
	/// </summary>
	private int dam_draw_now_chk( GameLib app, int idx, int mode )
	{
		int		i;
		int		ret = 0;

		if( app.btl_chr_hp[idx] <= 0 ){
			return 0;
		}
		for( i = 0 ; i < app.dam_req_idx_max ; i++ ){
			if( app.req_dam_tbl[i][0] == idx &&
					app.req_dam_tbl[i][3] != -1 &&
					app.req_dam_tbl[i][4] == 0 &&
					app.req_dam_tbl_num[i] < 0 ){
				ret = 1;
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Zeroes counter slot cnt_idx for character idx and stores the start and max counts that
	/// stat_counter_reset rolls against.
	/// </summary>
	private void stat_counter_set( GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time )
	{
		// Enemies, whose indices start at btl_ply_max, get fixed counts in slots 0 to 6. Each
		// non-zero count becomes 3 under the skill whose columns 8 and 12 are 101 and 200.
		// Otherwise it becomes 2 while btl_esc_flg is false, or 3 when it is true and flg2 bit
		// 0x400000 is set. A zero count stays zero in all cases.
		if( idx >= app.btl_ply_max && cnt_idx <= 6 ){
			if( skill_data_tbl[app.skillIdxSta][8] == 101 && skill_data_tbl[app.skillIdxSta][12] == 200 ){
				if( chk_start_time != 0 ){
					chk_start_time = 3;
				}
				if( chk_end_time != 0 ){
					chk_end_time = 3;
				}
			} else if( !app.btl_esc_flg ){
				if( chk_start_time != 0 ){
					chk_start_time = 2;
				}
				if( chk_end_time != 0 ){
					chk_end_time = 2;
				}
			} else {
				if(( app.btl_chr_flg2[idx] & 0x400000 ) != 0 ){
					if( chk_start_time != 0 ){
						chk_start_time = 3;
					}
					if( chk_end_time != 0 ){
						chk_end_time = 3;
					}
				}
			}
		}
		// The counts are stored as sbyte, so callers must keep them within -128 to 127.
		app.btl_chr_stat_counter[idx][cnt_idx] = 0;
		app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
		app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
	}

	/// <summary>
	/// Applies a stat change to character idx: modes 0 to 3 raise agility, strength, defence or
	/// mind up to a ceiling of max, and modes 4 to 7 lower them down to a floor of max. A
	/// successful change updates the paired stat flags, arms a timed counter and requests a popup,
	/// and it leaves attack_hit_flg true for the caller.
	/// </summary>
	private void para_chg_dat_set( GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg )
	{
		int		kansouti_flg = 1;

		app.attack_hit_flg = false;
		// Equipment effect 55 blocks every change. Effect 60 or flg3 bit 0x100 block only negative
		// chg_num values.
		if( soubi_kouka_chk( app, idx, 55 ) != 0 ){
			kansouti_flg = 0;
		} else {
			if( chg_num < 0 ){
				if( soubi_kouka_chk( app, idx, 60 ) != 0 || ( app.btl_chr_flg3[idx] & 0x100 ) != 0 ){
					kansouti_flg = 0;
				}
			}
		}
		// A btl_chr_def value of -1 means no change is applied; only the miss popup below can
		// still appear.
		if( app.btl_chr_def[idx] != -1 && kansouti_flg != 0 ){
			switch( mode ){
				case 0:
					// Example: add_agl 3, chg_num 4 and max 5 give a sum of 7, so chg_num drops by
					// 2 to 2 and add_agl ends at 5. A bonus already at max trims chg_num to zero
					// or below, and nothing is applied.
					if(( app.btl_chr_add_agl[idx] + chg_num ) > max ){
						chg_num -= ( app.btl_chr_add_agl[idx] + chg_num ) - max;
					}
					if( chg_num > 0 ){
						app.btl_chr_add_agl[idx] += (short)chg_num;
						app.attack_hit_flg = true;
						// The sign of the new total picks which pair of flags is set, using bits
						// 1/16 for agility, 2/32 for strength, 4/64 for defence and 8/128 for
						// mind. The counter slots are 10, 8, 9 and 11 respectively.
						if( app.btl_chr_add_agl[idx] > 0 ){
							btl_stat_flg_set( app, idx, 1, 0 );
							btl_stat_flg_set( app, idx, 16, 1 );
						} else if( app.btl_chr_add_agl[idx] < 0 ){
							btl_stat_flg_set( app, idx, 1, 1 );
							btl_stat_flg_set( app, idx, 16, 0 );
						} else {
							btl_stat_flg_set( app, idx, 1, 1 );
							btl_stat_flg_set( app, idx, 16, 1 );
						}
						stat_counter_set( app, idx, 10, s_tim, e_tim );
					}
					break;
				case 1:
					if(( app.btl_chr_add_str[idx] + chg_num ) > max ){
						chg_num -= ( app.btl_chr_add_str[idx] + chg_num ) - max;
					}
					if( chg_num > 0 ){
						app.btl_chr_add_str[idx] += (short)chg_num;
						app.attack_hit_flg = true;
						if( app.btl_chr_add_str[idx] > 0 ){
							btl_stat_flg_set( app, idx, 2, 0 );
							btl_stat_flg_set( app, idx, 32, 1 );
						} else if( app.btl_chr_add_str[idx] < 0 ){
							btl_stat_flg_set( app, idx, 2, 1 );
							btl_stat_flg_set( app, idx, 32, 0 );
						} else {
							btl_stat_flg_set( app, idx, 2, 1 );
							btl_stat_flg_set( app, idx, 32, 1 );
						}
						stat_counter_set( app, idx, 8, s_tim, e_tim );
					}
					break;
				case 2:
					if(( app.btl_chr_add_def[idx] + chg_num ) > max ){
						chg_num -= ( app.btl_chr_add_def[idx] + chg_num ) - max;
					}
					if( chg_num > 0 ){
						app.btl_chr_add_def[idx] += (short)chg_num;
						app.attack_hit_flg = true;
						if( app.btl_chr_add_def[idx] > 0 ){
							btl_stat_flg_set( app, idx, 4, 0 );
							btl_stat_flg_set( app, idx, 64, 1 );
						} else if( app.btl_chr_add_def[idx] < 0 ){
							btl_stat_flg_set( app, idx, 4, 1 );
							btl_stat_flg_set( app, idx, 64, 0 );
						} else {
							btl_stat_flg_set( app, idx, 4, 1 );
							btl_stat_flg_set( app, idx, 64, 1 );
						}
						stat_counter_set( app, idx, 9, s_tim, e_tim );
					}
					break;
				case 3:
					if(( app.btl_chr_add_mnd[idx] + chg_num ) > max ){
						chg_num -= ( app.btl_chr_add_mnd[idx] + chg_num ) - max;
					}
					if( chg_num > 0 ){
						app.btl_chr_add_mnd[idx] += (short)chg_num;
						app.attack_hit_flg = true;
						if( app.btl_chr_add_mnd[idx] > 0 ){
							btl_stat_flg_set( app, idx, 8, 0 );
							btl_stat_flg_set( app, idx, 128, 1 );
						} else if( app.btl_chr_add_mnd[idx] < 0 ){
							btl_stat_flg_set( app, idx, 8, 1 );
							btl_stat_flg_set( app, idx, 128, 0 );
						} else {
							btl_stat_flg_set( app, idx, 8, 1 );
							btl_stat_flg_set( app, idx, 128, 1 );
						}
						stat_counter_set( app, idx, 11, s_tim, e_tim );
					}
					// Magic defence mirrors the mind bonus even when nothing was applied.
					app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
					break;
				case 4:
					// Mirror of the cap: add_agl -3, chg_num -4 and max -5 give a sum of -7, so
					// chg_num becomes -4 - (-2) = -2 and add_agl ends at -5.
					if(( app.btl_chr_add_agl[idx] + chg_num ) < max ){
						chg_num -= ( app.btl_chr_add_agl[idx] + chg_num ) - max;
					}
					if( chg_num < 0 ){
						app.btl_chr_add_agl[idx] += (short)chg_num;
						app.attack_hit_flg = true;
						if( app.btl_chr_add_agl[idx] > 0 ){
							btl_stat_flg_set( app, idx, 1, 0 );
							btl_stat_flg_set( app, idx, 16, 1 );
						} else if( app.btl_chr_add_agl[idx] < 0 ){
							btl_stat_flg_set( app, idx, 1, 1 );
							btl_stat_flg_set( app, idx, 16, 0 );
						} else {
							btl_stat_flg_set( app, idx, 1, 1 );
							btl_stat_flg_set( app, idx, 16, 1 );
						}
						stat_counter_set( app, idx, 10, s_tim, e_tim );
						// While btl_esc_flg is false, a debuff's counts shrink to a third plus
						// one, so 6 becomes 3, 5 becomes 2 and 0 becomes 1. This runs after
						// stat_counter_set, which means it also scales the enemy override of 2
						// down to 1.
						if( !app.btl_esc_flg ){
							app.btl_stat_chk_start_cnt[idx][10] = (sbyte)((app.btl_stat_chk_start_cnt[idx][10]/3)+1);
							app.btl_stat_chk_max_cnt[idx][10] = (sbyte)((app.btl_stat_chk_max_cnt[idx][10]/3)+1);
						}
					}
					break;
				case 5:
					if(( app.btl_chr_add_str[idx] + chg_num ) < max ){
						chg_num -= ( app.btl_chr_add_str[idx] + chg_num ) - max;
					}
					if( chg_num < 0 ){
						app.btl_chr_add_str[idx] += (short)chg_num;
						app.attack_hit_flg = true;
						if( app.btl_chr_add_str[idx] > 0 ){
							btl_stat_flg_set( app, idx, 2, 0 );
							btl_stat_flg_set( app, idx, 32, 1 );
						} else if( app.btl_chr_add_str[idx] < 0 ){
							btl_stat_flg_set( app, idx, 2, 1 );
							btl_stat_flg_set( app, idx, 32, 0 );
						} else {
							btl_stat_flg_set( app, idx, 2, 1 );
							btl_stat_flg_set( app, idx, 32, 1 );
						}
						stat_counter_set( app, idx, 8, s_tim, e_tim );
						if( !app.btl_esc_flg ){
							app.btl_stat_chk_start_cnt[idx][8] = (sbyte)((app.btl_stat_chk_start_cnt[idx][8]/3)+1);
							app.btl_stat_chk_max_cnt[idx][8] = (sbyte)((app.btl_stat_chk_max_cnt[idx][8]/3)+1);
						}
					}
					break;
				case 6:
					if(( app.btl_chr_add_def[idx] + chg_num ) < max ){
						chg_num -= ( app.btl_chr_add_def[idx] + chg_num ) - max;
					}
					if( chg_num < 0 ){
						app.btl_chr_add_def[idx] += (short)chg_num;
						app.attack_hit_flg = true;
						if( app.btl_chr_add_def[idx] > 0 ){
							btl_stat_flg_set( app, idx, 4, 0 );
							btl_stat_flg_set( app, idx, 64, 1 );
						} else if( app.btl_chr_add_def[idx] < 0 ){
							btl_stat_flg_set( app, idx, 4, 1 );
							btl_stat_flg_set( app, idx, 64, 0 );
						} else {
							btl_stat_flg_set( app, idx, 4, 1 );
							btl_stat_flg_set( app, idx, 64, 1 );
						}
						stat_counter_set( app, idx, 9, s_tim, e_tim );
						if( !app.btl_esc_flg ){
							app.btl_stat_chk_start_cnt[idx][9] = (sbyte)((app.btl_stat_chk_start_cnt[idx][9]/3)+1);
							app.btl_stat_chk_max_cnt[idx][9] = (sbyte)((app.btl_stat_chk_max_cnt[idx][9]/3)+1);
						}
					}
					break;
				case 7:
					if(( app.btl_chr_add_mnd[idx] + chg_num ) < max ){
						chg_num -= ( app.btl_chr_add_mnd[idx] + chg_num ) - max;
					}
					if( chg_num < 0 ){
						app.btl_chr_add_mnd[idx] += (short)chg_num;
						app.attack_hit_flg = true;
						if( app.btl_chr_add_mnd[idx] > 0 ){
							btl_stat_flg_set( app, idx, 8, 0 );
							btl_stat_flg_set( app, idx, 128, 1 );
						} else if( app.btl_chr_add_mnd[idx] < 0 ){
							btl_stat_flg_set( app, idx, 8, 1 );
							btl_stat_flg_set( app, idx, 128, 0 );
						} else {
							btl_stat_flg_set( app, idx, 8, 1 );
							btl_stat_flg_set( app, idx, 128, 1 );
						}
						stat_counter_set( app, idx, 11, s_tim, e_tim );
						if( !app.btl_esc_flg ){
							app.btl_stat_chk_start_cnt[idx][11] = (sbyte)((app.btl_stat_chk_start_cnt[idx][11]/3)+1);
							app.btl_stat_chk_max_cnt[idx][11] = (sbyte)((app.btl_stat_chk_max_cnt[idx][11]/3)+1);
						}
					}
					app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
					break;
			}
			// Enemies also get a 100-frame status icon timer, indexed from 0 by subtracting
			// btl_ply_max.
			if( app.attack_hit_flg ){
				dam_draw_req( app, idx, 0, d_flg, 20, wait );
				if( idx >= app.btl_ply_max ){
					app.stat_icon_draw_time[idx-app.btl_ply_max] = 100;
				}
			} else if( miss_flg != 0 ){
				if( mode >= 4 ){
					dam_draw_req( app, idx, 0, 0, 20, wait );
				}
			}
		} else if( miss_flg != 0 ){
			if( mode >= 4 ){
				dam_draw_req( app, idx, 0, 0, 20, wait );
			}
		}
	}

	/// <summary>
	/// Returns 1 if idx appears in btl_tag_set_tbl before the scan breaks. It also returns 1 if, at
	/// any scanned position below btl_ply_max, that player stands in area 3 or above and
	/// btl_target_mode for the character in the area three lower gives 0.
	/// </summary>
	private int target_set_chk( GameLib app, int idx )
	{
		int		i;
		int		buf = 0;

		for( i = 0 ; i < app.tag_set_idx_max ; i++ ){
			if( app.btl_tag_set_tbl[i] == idx ){
				buf = 1;
				break;
			}
			if( i < app.btl_ply_max ){
				if( app.btl_chr_area[i] >= 3 ){
					if( btl_target_mode( app, btl_area_chr_get( app, app.btl_chr_area[i] - 3 ), app.skillIdxSta ) == 0 ){
						buf = 1;
						break;
					}
				}
			}
		}
		return buf;
	}

	/// <summary>
	/// Returns the x coordinate unchanged; pos_y_get below does the same for y.
	/// </summary>
	private int pos_x_get( GameLib app, int idx, int x )
	{
		return x;
	}

	private int pos_y_get( GameLib app, int idx, int y )
	{
		return y;
	}

	/// <summary>
	/// Moves idx within the action queue after its btl_act_que_time_cnt has changed. Characters
	/// with HP below zero are left alone, though HP of exactly zero still gets re-sorted.
	/// </summary>
	private void btl_que_chr_sort( GameLib app, int idx )
	{
		if( app.btl_chr_hp[idx] < 0 ){
			return;
		}
		int		i;
		int		idx1st = que_tbl_pos_get( app, idx );

		btl_que_chr_del( app, idx );
		// The scan walks from the last living slot toward the front, shifting entries back by one.
		// It places idx after the first entry whose time count is at least its own, or at the slot
		// que_tbl_pos_get reported, whichever comes first, so idx never ends ahead of that slot.
		for( i = app.btl_chr_max - app.btl_chr_death - 1 ; i > 0 ; i-- ){
			if( ( app.btl_act_que_time_cnt[idx] <= app.btl_act_que_time_cnt[(int)app.btl_act_que_tbl[i-1]] ) || ( i == idx1st ) ){
				app.btl_act_que_tbl[i] = (short)idx;
				break;
			}
			app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i-1];
		}
		// A scan that ran out without placing idx puts it at the head of the queue.
		if( i == 0 ){
			app.btl_act_que_tbl[0] = (short)idx;
		}
	}

	/// <summary>
	/// Inflicts random distinct ailments on character idx. mode 1 draws from the first 3 kinds and
	/// mode 2 from the first 4. mode 3 draws two different kinds from all 5, and any other mode
	/// draws one of 5.
	/// </summary>
	private void rand_ijyou_set( GameLib app, int idx, int mode, int wait )
	{
		int		j;
		int		num;
		int		buf;
		int		ijyou_max;
		int		rand_rep;
		bool[]		p = new bool[5];

		for( j = 0 ; j < p.Length ; j++ ){
			p[j] = false;
		}
		ijyou_max = 5;
		rand_rep = 1;
		if( mode == 1 ){
			ijyou_max = 3;
		} else if( mode == 2 ){
			ijyou_max = 4;
		} else if( mode == 3 ){
			ijyou_max = 5;
			rand_rep = 2;
		}
		buf = 0;
		j = idx;
		efe_pos_set( app, idx, 0 );
		num = 0;

		// The first draw is always accepted because p starts all false; p only matters for the
		// second draw of mode 3.
		do {
			buf = srnd(app) % ijyou_max;
		} while( p[buf] );
		app.attack_hit_flg = false;
		// Kinds 0 to 4 call btl_status_set with statuses 10, 11, 9, 12 and 13, arm counter slots
		// 2, 4, 1, 6 and 32, and play effects 11, 14, 10, 16 and 13. These steps run only when
		// btl_status_set left attack_hit_flg true.
		if( buf == 0 ){
			btl_status_set( app, j, 10, 100 );
			if( app.attack_hit_flg ){
				stat_counter_set( app, j, 2, 5, 5 );
				effect_request2( 11, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
				sub_chr_effect_req_chk2( app, 11, app.btl_act_que_tbl[0], j, wait, 1, 1 );
			}
		} else if( buf == 1 ){
			btl_status_set( app, j, 11, 100 );
			if( app.attack_hit_flg ){
				stat_counter_set( app, j, 4, 5, 5 );
				effect_request2( 14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
				sub_chr_effect_req_chk2( app, 14, app.btl_act_que_tbl[0], j, wait, 1, 1 );
			}
		} else if( buf == 2 ){
			btl_status_set( app, j, 9, 100 );
			if( app.attack_hit_flg ){
				stat_counter_set( app, j, 1, 5, 5 );
				effect_request2( 10, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
				sub_chr_effect_req_chk2( app, 10, app.btl_act_que_tbl[0], j, wait, 1, 1 );
			}
		} else if( buf == 3 ){
			btl_status_set( app, j, 12, 100 );
			if( app.attack_hit_flg ){
				stat_counter_set( app, j, 6, 5, 5 );
				effect_request2( 16, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
				sub_chr_effect_req_chk2( app, 16, app.btl_act_que_tbl[0], j, wait, 1, 1 );
			}
		} else if( buf == 4 ){
			btl_status_set( app, j, 13, 100 );
			if( app.attack_hit_flg ){
				app.btl_chr_flg[j] |= 0x8000000;		// 幻惑フラグ
				// Slot 32 lies outside the 0 to 6 range that stat_counter_set overrides for
				// enemies, so this ailment keeps 5 and 5 even on an enemy.
				stat_counter_set( app, j, 32, 5, 5 );
				effect_request2( 13, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
				sub_chr_effect_req_chk2( app, 13, app.btl_act_que_tbl[0], j, wait, 1, 1 );
			}
		}
		p[buf] = true;
		num++;

		// Repeats the draw until rand_rep ailments have been drawn, rejecting kinds already used
		// so the same kind is never applied twice.
		while( num < rand_rep ){
			do {
				buf = srnd(app) % ijyou_max;
			} while( p[buf] );
			app.attack_hit_flg = false;
			if( buf == 0 ){
				btl_status_set( app, j, 10, 100 );
				if( app.attack_hit_flg ){
					stat_counter_set( app, j, 2, 5, 5 );
					effect_request2( 11, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
					sub_chr_effect_req_chk2( app, 11, app.btl_act_que_tbl[0], j, wait, 1, 1 );
				}
			} else if( buf == 1 ){
				btl_status_set( app, j, 11, 100 );
				if( app.attack_hit_flg ){
					stat_counter_set( app, j, 4, 5, 5 );
					effect_request2( 14, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
					sub_chr_effect_req_chk2( app, 14, app.btl_act_que_tbl[0], j, wait, 1, 1 );
				}
			} else if( buf == 2 ){
				btl_status_set( app, j, 9, 100 );
				if( app.attack_hit_flg ){
					stat_counter_set( app, j, 1, 5, 5 );
					effect_request2( 10, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
					sub_chr_effect_req_chk2( app, 10, app.btl_act_que_tbl[0], j, wait, 1, 1 );
				}
			} else if( buf == 3 ){
				btl_status_set( app, j, 12, 100 );
				if( app.attack_hit_flg ){
					stat_counter_set( app, j, 6, 5, 5 );
					effect_request2( 16, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
					sub_chr_effect_req_chk2( app, 16, app.btl_act_que_tbl[0], j, wait, 1, 1 );
				}
			} else if( buf == 4 ){
				btl_status_set( app, j, 13, 100 );
				if( app.attack_hit_flg ){
					app.btl_chr_flg[j] |= 0x8000000;		// 幻惑フラグ
					stat_counter_set( app, j, 32, 5, 5 );
					effect_request2( 13, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], j + 1, wait, btl_efe_size_get( app, j ), new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ) );
					sub_chr_effect_req_chk2( app, 13, app.btl_act_que_tbl[0], j, wait, 1, 1 );
				}
			}
			p[buf] = true;
			num++;
		}
	}

	/// <summary>
	/// Fills the top log line with msg followed by msg2. A positive time gets 10 extra frames, and
	/// moji_time is always set to time plus 10. Any skill highlight is cleared, so callers must set
	/// btl_skl_msg_flg after this call.
	/// </summary>
	private void btl_msg_log_set( GameLib app, string msg, string msg2, int time )
	{
		app.btl_msg_log_tbl = string.Format( "{0}{1}", msg, msg2 );
		app.btl_msg_log_time = (short)time;
		if( time > 0 ){
			app.btl_msg_log_time += 10;
		}
		app.btl_skl_msg_flg = false;
		app.moji_time = time + 10;
	}

	/// <summary>
	/// In auto battle both lines are cleared and the message goes to the top line; otherwise it
	/// fills the second line with the same +10 timing.
	/// </summary>
	private void btl_msg_log_set2( GameLib app, string msg, int time )
	{
		if( app.btl_auto_flg ){
			btl_msg_log_clear( app );
			btl_msg_log_set( app, msg, string.Empty, time );
		} else {
			app.btl_msg_log_tbl2 = msg;
			app.btl_msg_log_time2 = (short)time;
			if( time > 0 ){
				app.btl_msg_log_time2 += 10;
			}
			app.moji_time = time = time + 10;
		}
	}

	/// <summary>
	/// Counts both line timers down by one per call and empties each line when it reaches zero. A
	/// negative time is never counted down, and because drawing only tests for non-zero, such a
	/// line stays shown until btl_msg_log_clear.
	/// </summary>
	private void btl_msg_log_ctrl( GameLib app )
	{
		if( app.btl_msg_log_time > 0 ){
			app.btl_msg_log_time--;
			if( app.btl_msg_log_time == 0 ){
				app.btl_msg_log_tbl = string.Empty;
				app.btl_skl_msg_flg = false;
			}
		}
		if( app.btl_msg_log_time2 > 0 ){
			app.btl_msg_log_time2--;
			if( app.btl_msg_log_time2 == 0 ){
				app.btl_msg_log_tbl2 = string.Empty;
			}
		}
	}

	/// <summary>
	/// Draws a half-transparent band 28 pixels tall per visible line from y 95 minus screen_ofy,
	/// widened by screen_ofx on both sides. The text goes on top of it.
	/// </summary>
	private void btl_msg_log_draw( GameLib app )
	{
		int		y = 0;
		int		msg_ofs;
		int		x;
		int		col;

		x = 0 - screen_ofx;
		// 下地
		if( app.btl_msg_log_time != 0 || app.btl_msg_log_time2 != 0 ){
			if( app.btl_msg_log_time != 0 ){
				y += 28;
			}
			if( app.btl_msg_log_time2 != 0 ){
				y += 28;
			}
			// setColor(0) overwrites req_col2, so the saved colour is put back after the band is
			// drawn.
			var color = req_col2;
			setColor( 0 );
			fillRect_half( x, 95-screen_ofy, 960+screen_ofx*2, y, 70 );
			req_col2 = color;
		}
		// １行目
		if( app.btl_msg_log_time != 0 ){
			col = 0;
			if( app.btl_skl_msg_flg ){
				col = 6;
			}
			msg_ofs = 0;
			_code_drawString2( app, app.btl_msg_log_tbl, 480, 95-screen_ofy+2+msg_ofs, col, 1, 0 );
		}
		// ２行目
		if( app.btl_msg_log_time2 != 0 ){
			// The second line moves down 28 pixels only while the top line is visible; otherwise
			// it takes the top row.
			msg_ofs = 0;
			if( app.btl_msg_log_time != 0 ){
				msg_ofs = 28;
			}
			col = 0;
			_code_drawString2( app, app.btl_msg_log_tbl2, 480, 95-screen_ofy+2+msg_ofs, 0, 1, 0 );
		}
	}

	/// <summary>
	/// Empties both lines and resets the skill highlight and the two message flags that
	/// btl_msg_log_set does not touch.
	/// </summary>
	private void btl_msg_log_clear( GameLib app )
	{
		app.btl_msg_log_tbl = string.Empty;
		app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = string.Empty;
		app.btl_msg_log_time2 = 0;
		app.btl_skl_msg_flg = false;
		app.btl_code_msg_draw_flg = false;
		app.auto_moji_non_kasoku_flg = false;
	}

	/// <summary>
	/// Finds the first enemy by area in areas 6 to 17 that lacks flg bit 0x20000. With hp_chk_mode
	/// 0 it must be alive, with 1 down, and with forward_chk_flg set it must also have btl_chr_pos
	/// 0. mode 0 returns -1. When nothing matches the result is btl_ply_max, so a caller
	/// subtracting btl_ply_max gets enemy 0.
	/// </summary>
	private int fast_area_tag_get( GameLib app, int mode, int hp_chk_mode, int forward_chk_flg )
	{
		int		i;
		int		ret = -1;
		int		buf;

		if( mode == 0 ){
		} else {
			ret = app.btl_ply_max;
			for( i = 6 ; i < 18 ; i++ ){
				buf = area_emy_idx_get( app, i );
				if( buf != -1 && ( app.btl_chr_flg[buf] & 0x20000 ) == 0 ){
					if(( hp_chk_mode == 0 && app.btl_chr_hp[buf] > 0 ) ||
							( hp_chk_mode == 1 && app.btl_chr_hp[buf] <= 0 )){
						if( forward_chk_flg == 0 || app.btl_chr_pos[buf] == 0 ){
							ret = buf;
							break;
						}
					}
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Auto-targets with the current skill's target type from column 3.
	/// </summary>
	private void fast_tag_set( GameLib app, int mode )
	{
		fast_tag_set_sub( app, mode, 0, skill_data_tbl[app.skillIdxSta][3] );
	}

	/// <summary>
	/// Chooses selUse and area_check automatically and marks the targets. mode 0 picks on the
	/// player side, and selUse is an absolute index there. Any other mode picks on the enemy side,
	/// where selUse counts from 0 at btl_ply_max and area_check is the area minus 6. A sel_mode
	/// other than 0 keeps the incoming selUse.
	/// </summary>
	private void fast_tag_set_sub( GameLib app, int mode, int sel_mode, int target )
	{
		int		i;

		btl_target_reset( app );
		app.area_check = 0;
		int		buf;
		if( mode == 0 ){
			if( sel_mode == 0 ){
				buf = 0;
				while( true ){
					// Target type 2, or skill column 11 at -2, selects the acting character at the
					// head of the queue. If that character is a player in area 3 or above, the
					// character three areas lower is selected instead.
					if( target == 2 || skill_data_tbl[app.skillIdxSta][11] == -2 ){
						app.selUse = (sbyte)app.btl_act_que_tbl[0];
						if( app.selUse < app.btl_ply_max && app.btl_chr_area[(int)app.btl_act_que_tbl[0]] >= 3 ){
							app.selUse = btl_area_chr_get( app, app.btl_chr_area[(int)app.btl_act_que_tbl[0]] - 3 );
						}
						break;
					}
					// Players with any bit of 0x1080000 are skipped. Item kind 39 accepts any
					// remaining player. Item kinds 27 and 28, or skill kind 22 used by commands 2
					// or 10, need a downed player without bit 0x80000. Everything else needs a
					// living player, and in the front row (pos 0) for target types 4, 5 and 6.
					if( buf >= 0 && ( app.btl_chr_flg[buf] & 0x1080000 ) == 0 ){
						if( app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 39 ){
							app.selUse = buf;
							break;
						}
						else if( app.btl_com_dat == 3 && ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 27 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 28 ) ||
								 ( app.btl_com_dat == 2 || app.btl_com_dat == 10 ) && skill_data_tbl[app.skillIdxSta][8] == 22 ){
							if( app.btl_chr_hp[buf] <= 0 && ( app.btl_chr_flg[buf] & 0x80000 ) == 0 ){
								app.selUse = buf;
								break;
							}
						} else {
							if( app.btl_chr_hp[buf] > 0 ){
								if( target == 4 || target == 6 || target == 5 ){
									if( app.btl_chr_pos[buf] == 0 ){
										app.selUse = buf;
										break;
									}
								} else {
									app.selUse = buf;
									break;
								}
							}
						}
					}
					buf++;
					// With no match, the fallback is the first living unflagged player. If there
					// is none, selUse keeps whatever value it had.
					if( buf >= app.btl_ply_max ){
						buf = 0;
						for( i = 0 ; i < app.btl_ply_max ; i++ ){
							if( app.btl_chr_hp[i] > 0 && ( app.btl_chr_flg[i] & 0x1080000 ) == 0 ){
								app.selUse = i;
								break;
							}
						}
						break;
					}
				}
			}
			// The same item and skill cases that picked a player directly mark only that one
			// target; everything else expands through skl_target_set by target type.
			if( app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 39 ){
				btl_target_set( app, app.selUse );
			}
			else if( app.btl_com_dat == 3 && ( item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 27 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 28 ) ||
					 ( app.btl_com_dat == 2 || app.btl_com_dat == 10 ) && skill_data_tbl[app.skillIdxSta][8] == 22 ){
				btl_target_set( app, app.selUse );
			} else {
				skl_target_set( app, app.selUse, target );
			}
			app.area_check = (sbyte)app.btl_chr_area[app.selUse];
		} else {
			// A preset com_set_selUse other than -1 overrides the search and supplies its own
			// area_check.
			if( app.com_set_selUse != -1 ){
				app.selUse = app.com_set_selUse;
				app.area_check = app.com_set_area_check;
			} else {
				if( sel_mode == 0 ){
					if( target == 4 || target == 6 ){
						app.selUse = fast_area_tag_get( app, 1, 0, 1 ) - app.btl_ply_max;
					} else {
						app.selUse = fast_area_tag_get( app, 1, 0, 0 ) - app.btl_ply_max;
					}
				}
				// A negative selUse, possible only when it was passed in unchanged, falls back to
				// enemy 0 in area 0.
				if( app.selUse >= 0 ){
					app.area_check = (sbyte)( app.btl_chr_area[app.selUse+app.btl_ply_max] - 6 );
				} else {
					app.selUse = 0;
					app.area_check = 0;
				}
			}
			/*
				プレイヤーが集中攻撃の場合仲間と一緒に対象にする特殊処理
			*/
			if( app.btl_com_dat == 3 && ( item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 8388608 ) != 0 ){
				// Only for items with effect bit 0x800000: if the chosen enemy is not an enemy
				// number from 226 to 231, or is down or flagged, the first living unflagged such
				// enemy is taken instead. not_flip_cnt is set to 1 when that happens.
				if( app.btl_emy_no[app.selUse] < 226 || app.btl_emy_no[app.selUse] >= 232 ||
						app.btl_chr_hp[app.selUse+app.btl_ply_max] <= 0 || ( app.btl_chr_flg[app.selUse+app.btl_ply_max] & 0x1080000 ) != 0 ){
					for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ ){
						if( app.btl_emy_no[i-app.btl_ply_max] >= 226 && app.btl_emy_no[i-app.btl_ply_max] < 232 &&
								app.btl_chr_hp[i] > 0 && ( app.btl_chr_flg[i] & 0x1080000 ) == 0 ){
							app.selUse = i - app.btl_ply_max;
							app.area_check = (sbyte)( app.btl_chr_area[app.selUse+app.btl_ply_max] - 6 );
							app.not_flip_cnt = 1;
							break;
						}
					}
				}
			}
			// Converts the enemy-relative selUse back to an absolute index for marking.
			skl_target_set( app, app.selUse+app.btl_ply_max, target );
		}
	}

	/// <summary>
	/// Refreshes target marks for the current battle phase. Phase 6 re-marks around a player and
	/// phase 7 around an enemy, while 4 and 23 redraw existing marks. Phase 2 shows a preset
	/// command target unless the acting character has flg bit 4. tag_set_flg is set in every phase.
	/// </summary>
	private void tag_sel_draw( GameLib app )
	{
		switch( app.btl_pha ){
		case 6:
			btl_pha_com_sel_chr_set( app );
			break;
		case 7:
			btl_pha_com_sel_emy_set( app );
			break;
		case 4:
		case 23:
			tag_area_draw_sub( app, 0 );
			break;
		case 2:
			if( app.com_set_selUse != -1 && ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4 ) == 0 ){
				btl_chr_icade_reset( app );
				tag_area_draw( app, app.com_set_selUse + app.btl_ply_max, 0 );
			}
			break;
		}
		app.tag_set_flg = true;
	}

	/// <summary>
	/// Re-marks targets around the player at absolute index selUse, using the item's target type
	/// from item_effect_no_tbl column 1 or the skill's from column 3.
	/// </summary>
	private void btl_pha_com_sel_chr_set( GameLib app )
	{
		btl_target_reset( app );
		btl_chr_icade_reset( app );
		if( app.btl_com_dat == 3 ){
			skl_target_set( app, app.selUse, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
			tag_area_draw_sub( app, 0 );
		} else {
			skl_target_set( app, app.selUse, skill_data_tbl[app.skillIdxSta][3] );
			tag_area_draw_sub( app, 0 );
		}
	}

	/// <summary>
	/// Re-marks targets around the enemy at relative index selUse, halving the RGB of enemies that
	/// cannot be picked. Only enemies whose btl_chr_size is not 2 are dimmed.
	/// </summary>
	private void btl_pha_com_sel_emy_set( GameLib app )
	{
		btl_target_reset( app );
		btl_chr_icade_reset( app );
		int		i;
		if( app.btl_com_dat == 3 ){
			for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ ){
				if( app.btl_chr_size[i] != 2 ){
					// For items with target types 4 to 6, back-row enemies (pos not 0) are dimmed.
					if((item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] >= 4 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] <= 6 && app.btl_chr_pos[i] != 0)){
						g3d_col_set_chr( app, app.btl_chr_area[i],
									app.btl_chr_col[i,0] * 0.5f,
									app.btl_chr_col[i,1] * 0.5f,
									app.btl_chr_col[i,2] * 0.5f,
									app.btl_chr_alpha_now[i], 0 );
					}
				}
			}
			skl_target_set( app, app.selUse+app.btl_ply_max, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
		} else {
			for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ ){
				// For command 1 or skill target type 5, enemies for which btl_atk_chk gives 0 are
				// dimmed. Other skills with target type 4 or 6 dim back-row enemies.
				if( ( app.btl_com_dat == 1 || skill_data_tbl[app.skillIdxSta][3] == 5 ) && btl_atk_chk( app, i ) == 0 ){
					g3d_col_set_chr( app, app.btl_chr_area[i],
									app.btl_chr_col[i,0] * 0.5f,
									app.btl_chr_col[i,1] * 0.5f,
									app.btl_chr_col[i,2] * 0.5f,
									app.btl_chr_alpha_now[i], 0 );
				} else if( app.btl_com_dat != 1 ){
					if( app.btl_chr_size[i] != 2 ){
						if(( skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 6 ) && app.btl_chr_pos[i] != 0){
							g3d_col_set_chr( app, app.btl_chr_area[i],
										app.btl_chr_col[i,0] * 0.5f,
										app.btl_chr_col[i,1] * 0.5f,
										app.btl_chr_col[i,2] * 0.5f,
										app.btl_chr_alpha_now[i], 0 );
						}
					}
				}
			}
			skl_target_set( app, app.selUse+app.btl_ply_max, skill_data_tbl[app.skillIdxSta][3] );
		}
		tag_area_draw_sub( app, 0 );
	}

	/// <summary>
	/// Draws the area mark for every filled entry of btl_tag_set_tbl in the given mode.
	/// </summary>
	private void tag_area_draw_sub( GameLib app, int mode )
	{
		int		i;

		for( i = 0 ; i < app.tag_set_idx_max ; i++ ){
			if( app.btl_tag_set_tbl[i] != -1 ){
				tag_area_draw( app, app.btl_tag_set_tbl[i], mode );
				// A target in areas 0 to 2 for which btl_target_mode gives 0 gets a second mark in
				// mode 1, but only when the scr_hensu entry for that area is not -1.
				if( btl_target_mode( app, app.btl_tag_set_tbl[i], app.skillIdxSta ) == 0 ){
					if( app.btl_chr_area[app.btl_tag_set_tbl[i]] < 3 ){
						if( app.scr_hensu[1050+app.btl_chr_area[app.btl_tag_set_tbl[i]]+3] != -1 ){
							tag_area_draw( app, app.btl_tag_set_tbl[i], 1 );
						}
					}
				}
			}
		}
	}
}
