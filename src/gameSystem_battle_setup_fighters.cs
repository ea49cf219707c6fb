/*
 * Sets up one battle in three passes. The first pass builds the party fighters from
 * script-variable slots. The second places each monster group on the enemy grid, with optional
 * size and variant changes. The third builds each enemy with percentage multipliers and then
 * settles the opening queue and initiative. The fields above are read-only lookup tables for the
 * enemy pass. The enemy pass indexes groups by btl_chr_max - btl_ply_max, so it relies on every
 * earlier btl_chr_make call having added exactly one fighter. btl_short_cut_num is built up across
 * all passes; when it reaches KEY_DIR_2 the battle skips to phase 5 with every enemy marked dead.
 * When btl_retry_flg is set, stored tiles and kp_* flags are reused, so the same layout and
 * variants come back.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Indexed by party tid and passed to btl_chr_make as that member's starting pattern.
	/// </summary>
	private short[] btl_ptn_start = new short[64];
	/// <summary>
	/// Indexed by a monster's btl_mst_thk value; column 0 picks the row of btl_mon_tag_thk_tbl used
	/// for that monster.
	/// </summary>
	private short[][] btl_mon_thk_tbl = fill_rows(256, new short[]{ 0 });
	/// <summary>
	/// Each row is read as (threshold, tag) pairs. With a threshold of 100, the first pair ends the
	/// roll for any draw from 0 to 99.
	/// </summary>
	private sbyte[][] btl_mon_tag_thk_tbl = { new sbyte[]{ 100, 0 } };
	/// <summary>
	/// Indexed by scr_flg[140]; scales alvl and hpai for enemies.
	/// </summary>
	private int[] game_lv_late = fill_tbl(10, 100);	// 難易度ごとの率 (%)
	/// <summary>
	/// Indexed by scr_flg[140]; scales ppai and mpai for enemies.
	/// </summary>
	private int[] game_lv_def_late = fill_tbl(10, 100);
	/// <summary>
	/// Indexed by scr_flg[140]; scales pai, the multiplier applied to enemy max_agl.
	/// </summary>
	private int[] game_lv_spd_late = fill_tbl(10, 100);

	/// <summary>
	/// Called once per battle start. It leaves gamPha at 77, and btl_pha at 0 or 5.
	/// </summary>
	void pha_btl_ini2(GameLib app) {
		int i, j, n, k, tid, hp, max_hp, mp, pw, atk, df, spi, aexp, agold, max_agl, agl, lv, ag1, page, alvl, hpai, ppai, mpai, pai;
		long w;
		sbyte sp;
		bool game_lv_flg;
		float scale;

		// Once any group becomes a big or small variant, this stops later groups from rolling for
		// one, so at most one group per battle gets that change.
		game_lv_flg = false;

		narabi_chk(app);

		app.nor_atk_num = 1;
		// Party slots live in scr_hensu[1050..1055], with -1 meaning empty. Slot n+3 is the
		// partner standing behind front slot n.
		for (n = 0; n < 6; n++)
		{
			tid = (int)app.scr_hensu[1050 + n];
			if (tid != -1)
			{
				i = btl_tidx_get(app, tid);
				// tid below 6 reads member stats from per-tid slot offsets. Otherwise the fighter
				// uses otomon_para_get on scr_hensu[249].
				if (tid < 6)
				{
					// Each stat is a sum over several per-tid offsets. Only atk, max_hp and pw/mp
					// are clamped to 9999 below.
					hp = app.scr_hensu[474 + tid] + app.scr_hensu[562 + tid] + app.scr_hensu[936 + tid] + app.scr_hensu[968 + tid];
					max_hp = hp;
					mp = pw = app.scr_hensu[498 + tid] + app.scr_hensu[586 + tid] + app.scr_hensu[960 + tid];
					atk = df = app.scr_hensu[490 + tid] + app.scr_hensu[570 + tid] + app.scr_hensu[944 + tid] + app.scr_hensu[976 + tid];
					spi = app.scr_hensu[506 + tid] + app.scr_hensu[578 + tid] + app.scr_hensu[952 + tid];
					if (atk > 9999)
						atk = 9999;
					if (max_hp > 9999)
						max_hp = 9999;
					if (pw > 9999)
					{
						pw = 9999;
						mp = 9999;
					}

					app.btl_chr_area[i] = (short)n;
					// A front member with a partner behind gets effect 167 as a percentage boost.
					// For example, hp 800 with j 10 becomes 880, and atk is reset to the boosted
					// df.
					if (n < 3 && app.scr_hensu[1050 + n + 3] != -1)
					{
						j = soubi_kouka_chk_sub(app, n + 3, 167, 3);
						if (j != 0)
						{
							hp += hp * j / 100;
							max_hp = hp;
							df += df * j / 100;
							atk = df;
							pw += pw * j / 100;
							spi += spi * j / 100;
						}
					}
					// Effect 74 halves df, copies it to atk and adds the halved value to max_hp.
					// For example, df 400 gives atk 200 and max_hp +200.
					if (soubi_kouka_chk_sub(app, i, 74, 3) != 0)
					{
						atk = df /= 2;
						max_hp += df;
					}
					if (app.scr_hensu[514 + tid] >= 100)
						max_hp += get_equ_wep_atk(app, tid, 3);
					if (app.scr_hensu[522 + tid] >= 200)
						atk += amr_def_tbl[app.scr_hensu[522 + tid] - 200];
				}
				else
				{
					hp = otomon_para_get(app, app.scr_hensu[249], 3);
					max_hp = hp;
					mp = pw = otomon_para_get(app, app.scr_hensu[249], 5);
					atk = df = otomon_para_get(app, app.scr_hensu[249], 4);
					spi = otomon_para_get(app, app.scr_hensu[249], 6);
					if (atk > 9999)
						atk = 9999;
					if (max_hp > 9999)
						max_hp = 9999;
					if (pw > 9999)
					{
						pw = 9999;
						mp = 9999;
					}
					j = soubi_kouka_chk_sub(app, -1, 139, 3);
					if (j != 0)
					{
						hp += hp * j / 100;
						max_hp = hp;
						mp += mp * j / 100;
						pw = mp;
					}
					// The fighter in slot n (a back slot) gets effect 158 from the character in
					// front slot n-3.
					j = soubi_kouka_chk_sub(app, btl_area_chr_get(app, n - 3), 158, 3);
					if (j != 0)
					{
						hp += hp * j / 100;
						max_hp = hp;
						df += df * j / 100;
						atk = df;
						pw += pw * j / 100;
						spi += spi * j / 100;
					}
				}
				// Reward values are summed with the back partner's when one is present.
				aexp = chr_para_get(app, tid, 8);
				agold = chr_para_get(app, tid, 6);
				if (n < 3 && app.scr_hensu[1050 + n + 3] != -1)
				{
					aexp += chr_para_get(app, (int)app.scr_hensu[1050 + n + 3], 8);
					agold += chr_para_get(app, (int)app.scr_hensu[1050 + n + 3], 6);
				}
				lv = (int)app.scr_hensu[418 + tid] + app.scr_hensu[554 + tid] + app.scr_hensu[730 + tid];
				ag1 = app.scr_hensu[410 + tid];
				// Side 0 marks a party fighter; the identifier is passed as -(1+tid).
				btl_chr_make(app, 0, aexp, agold, lv, ag1, max_hp, hp, atk, df, pw, mp, spi, -(1 + tid), btl_ptn_start[tid],
							 app.scr_hensu[1040 + tid], 1, n,
							 app.scr_hensu[738 + tid], 0);

				if (n < 3)
				{
					// Only front-row fighters get the effect-based all-stat raise.
					j = soubi_kouka_chk(app, i, KEY_DIR_5);
					if (j != 0)
						para_all_up_set(app, i, j, KEY_DIR_6);
				}

				// Scale grows toward the third column and the back row. n=0 gives
				// 1.2-0.115-0.02=1.065, n=2 gives 1.18 and n=5 gives 1.2. The kp copy keeps the
				// value for later restoring.
				app.btl_chr_scale_kp[i, 0] = app.btl_chr_scale[i, 0] = scale = 1.2f - 0.0575f * (3 - ((n % 3) + 1)) - 0.02f * (1 - (n / 3));
				app.btl_chr_scale_kp[i, 1] = app.btl_chr_scale[i, 1] = scale = 1.2f - 0.0575f * (3 - ((n % 3) + 1)) - 0.02f * (1 - (n / 3));
				app.btl_chr_scale_kp[i, 2] = app.btl_chr_scale[i, 2] = scale = 1.0f;
			}
		}

		btl_brain_set(app);

		int mon_set, mon_group;

		mon_set = 0;
		// scr_hensu[317] selects the encounter; values of 150 and above use the fixed formation
		// below.
		mon_set = (int)app.scr_hensu[317];

		tid = 0;
		// Groups are rolled only on the first attempt, so a retry refights the same groups.
		if (app.btl_retry_flg == 0)
		{
			now_monster_set(app, mon_set);
		}
		monster_set(app, mon_set);

		btl_mon_name_get(app, mon_set);
		area_data_del(app, -1);

		// From here mon_set counts placed groups and becomes each group's compact index,
		// mon_group.
		mon_set = 0;

		i = j = n = 0;
		app.wlong_emy_num = 0;
		// j is the number of occupied group slots out of 4. The single-group rules below use it.
		for (; i < 4; i++)
		{
			if (app.now_monster_group_tbl[i] != -1)
				j++;
		}
		i = k = 0;
		app.leader_kouka = -1;
		app.middle_emy_flg = app.leader_emy_flg = app.emy_taru_iwa_flg = app.emy_heni_flg = app.big_emy_flg = false;

		for (n = 0; n < 4; n++)
		{
			if (app.now_monster_group_tbl[n] >= 0)
			{
				mon_group = mon_set;
				int[] ary;
				int a;
				if (app.scr_hensu[317] < 150)
				{
					if (app.btl_retry_flg == 0)
					{
						a = 0;
						// A group with no free space for its type is skipped and keeps no index.
						if (area_free_chk(app, app.monster_dat_tbl[mon_group][1], j) == 0)
							continue;
						// For type 4, only tile 6 is accepted (offset 0), and tiles 6 and 9 must
						// both be free. The retry loop gives up after 200 draws.
						if (app.monster_dat_tbl[mon_group][1] == 4)
						{
							do
							{
								tid = 6 + (srnd(app) % (3 * 2));
								a++;
								if (a >= 200)
								{
									break;
								}
							} while (((tid - 6) % 3) != 0 || ((tid - 6) / 3) != 0 || (area_chr_chk(app, tid, 1) != 0 || area_chr_chk(app, tid + 3, 1) != 0));
						}
						else
						{
							// The first placed group takes tile 6 or 7 at random, with no
							// occupancy check.
							if (mon_set == 0)
							{
								tid = 6 + (srnd(app) % 2);
							}
							else
							{
								// Both branches accept only offsets 0, 1, 3 or 4 (column and row
								// below 2), that is tiles 6, 7, 9 or 10, and only if unoccupied.
								if (app.monster_dat_tbl[mon_group][1] == 1)
								{
									do
									{
										tid = 6 + (srnd(app) % (3 * 3));
										a++;
										if (a >= 200)
										{
											break;
										}
									} while (((tid - 6) % 3) == (3 - 1) || ((tid - 6) / 3) == (3 - 1) || area_chr_chk(app, tid, 1) != 0);
								}
								else
								{
									do
									{
										tid = 6 + (srnd(app) % (3 * 3));
										a++;
										if (a >= 200)
										{
											break;
										}
									} while (((tid - 6) % 3) == (3 - 1) || ((tid - 6) / 3) == (3 - 1) || area_chr_chk(app, tid, 1) != 0);
								}
							}
						}
						// A lone group placed first is centred on tile 10.
						if (j <= 1 && n == 0)
							tid = (10);
						// After 200 failed draws the group is skipped.
						if (a >= 200)
						{
							continue;
						}
					}
					else
					{
						// On retry the stored tile is reused; a negative entry means the group was
						// not placed last time.
						if (app.mon_set_area_tbl[mon_group] >= 0)
						{
							tid = app.mon_set_area_tbl[mon_group];
						}
						else
						{
							continue;
						}
					}
				}
				else
				{
					// n is 0 to 3 here, so fixed formations use tiles 6, 7, 9 and 10.
					ary = new int[]{0, 1, 3, 4, 6, 7};
					tid = 6 + ary[n];
				}
				// i counts placed groups. btl_emy_lv[i - 1] and the short-cut adjustment below
				// depend on it.
				i++;
				app.big_emy_flg2 = app.big_emy_flg = false;
				app.mon_set_area_tbl[mon_group] = (short)tid;
				// Column 2 is a size percentage. For example, 80 gives 0.8 for encounters 166 and
				// 171, 1.04 by 0.96 for type 2, and 1.2 otherwise.
				if (app.scr_hensu[317] == 166 || app.scr_hensu[317] == 171)
				{
					app.btl_chr_scale[mon_group + app.btl_ply_max, 0] = (app.monster_dat_tbl[mon_group][2]) / 100.0f;
					app.btl_chr_scale[mon_group + app.btl_ply_max, 1] = (app.monster_dat_tbl[mon_group][2]) / 100.0f;
				}
				else if (app.monster_dat_tbl[mon_group][1] == 2)
				{
					app.btl_chr_scale[mon_group + app.btl_ply_max, 0] = (app.monster_dat_tbl[mon_group][2] * 1.30f) / 100.0f;
					app.btl_chr_scale[mon_group + app.btl_ply_max, 1] = (app.monster_dat_tbl[mon_group][2] * 1.20f) / 100.0f;
				}
				else
				{
					app.btl_chr_scale[mon_group + app.btl_ply_max, 0] = (app.monster_dat_tbl[mon_group][2] * 1.50f) / 100.0f;
					app.btl_chr_scale[mon_group + app.btl_ply_max, 1] = (app.monster_dat_tbl[mon_group][2] * 1.50f) / 100.0f;
				}
				app.btl_chr_scale[mon_group + app.btl_ply_max, 2] = (1.0f);
				area_emy_idx_set(app, tid, mon_group + app.btl_ply_max, app.monster_dat_tbl[mon_group][1]);
				// The kp_* flags are cleared only on the first attempt, so a retry rebuilds the
				// same variants from them.
				if (app.btl_retry_flg == 0)
				{
					app.kp_small_emy_flg[mon_group] = false;
					app.kp_big_emy_flg[mon_group] = false;
					app.kp_leader_emy_flg[mon_group] = false;
					app.kp_kachin_emy_flg[mon_group] = false;
				}
				// A forced marker sets flag 0x8000000 when scr_flg[142] is on and KEY_DIR_4*3 +
				// KEY_DIR_5 equals 11.
				if (app.scr_flg[142] != 0 && app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 11)
				{
					app.btl_chr_flg2[mon_group + app.btl_ply_max] |= 0x8000000;
					app.kp_kachin_emy_flg[mon_group] = true;
					app.emy_heni_flg = true;
				}
				else if (app.btl_esc_flg && tairetu_num_get(app) >= 6 && app.now_monster_group_tbl[n] != KEY_DIR_15)
				{
					if (!game_lv_flg)
					{
						// henge_lv is 0, so the random chance passes only when srnd % KEY_DIR_16
						// is 0 or less.
						int henge_lv = 0;
						bool big_req = false, small_req = false;
						if (henge_lv != -1)
						{
							// Effect 85 is a percent chance of requesting the big variant on a
							// first attempt.
							if (app.btl_retry_flg == 0 && srnd(app) % 0x64 < soubi_kouka_chk(app, -1, 85))
							{
								big_req = true;
							}
							if (srnd(app) % KEY_DIR_16 <= henge_lv && app.btl_retry_flg == 0 || (app.btl_retry_flg != 0 && (app.kp_big_emy_flg[mon_group] || app.kp_small_emy_flg[mon_group]) || (big_req || small_req)))
							{
								game_lv_flg = true;
								// A 70% draw picks big unless the small variant was kept. Big
								// means flag 0x400000, red tint, larger scale and -5 to
								// btl_short_cut_num.
								if (srnd(app) % 0x64 < 70 && !app.kp_small_emy_flg[mon_group] && !small_req || (app.kp_big_emy_flg[mon_group] || big_req))
								{
									app.btl_short_cut_num -= 5;
									app.btl_chr_flg2[mon_group + app.btl_ply_max] |= 0x400000;
									app.btl_chr_col[mon_group + app.btl_ply_max, 0] = (1.0f);
									app.btl_chr_col[mon_group + app.btl_ply_max, 1] = (0.1f);
									app.btl_chr_col[mon_group + app.btl_ply_max, 2] = (0.1f);
									if (app.monster_dat_tbl[mon_group][1] == 1)
									{
										app.btl_chr_scale[mon_group + app.btl_ply_max, 0] *= (1.1f);
										app.btl_chr_scale[mon_group + app.btl_ply_max, 1] *= (1.1f);
									}
									else if (app.monster_dat_tbl[mon_group][1] == 4)
									{
										app.btl_chr_scale[mon_group + app.btl_ply_max, 0] *= (1.1f);
										app.btl_chr_scale[mon_group + app.btl_ply_max, 1] *= (1.1f);
									}
									else if (app.monster_dat_tbl[mon_group][1] == 2)
									{
										app.btl_chr_scale[mon_group + app.btl_ply_max, 0] *= (1.1f);
										app.btl_chr_scale[mon_group + app.btl_ply_max, 1] *= (1.1f);
									}
									else
									{
										app.btl_chr_scale[mon_group + app.btl_ply_max, 0] *= (1.2f);
										app.btl_chr_scale[mon_group + app.btl_ply_max, 1] *= (1.2f);
									}
									app.big_emy_flg = true;
									app.emy_heni_flg = true;
									app.kp_big_emy_flg[mon_group] = true;
								}
								else
								{
									// Small means flag 0x1000000, blue tint and scale times 0.75.
									app.btl_chr_flg2[mon_group + app.btl_ply_max] |= 0x1000000;
									app.btl_chr_col[mon_group + app.btl_ply_max, 0] = (0.4f);
									app.btl_chr_col[mon_group + app.btl_ply_max, 1] = (0.4f);
									app.btl_chr_col[mon_group + app.btl_ply_max, 2] = (1f);
									app.btl_chr_scale[mon_group + app.btl_ply_max, 0] *= (0.75f);
									app.btl_chr_scale[mon_group + app.btl_ply_max, 1] *= (0.75f);
									app.kp_small_emy_flg[mon_group] = true;
									app.emy_heni_flg = true;
								}
							}
						}
					}
					// Only groups whose column 9 is not -1 roll for flag 0x8000000. Effect 87
					// gives a percent chance, and a success also takes 10 from btl_short_cut_num.
					if (app.monster_dat_tbl[mon_group][9] != -1)
					{
						bool enemy_move = false;
						if (srnd(app) % 0x64 < soubi_kouka_chk(app, -1, 87))
						{
							enemy_move = true;
						}
						if (((srnd(app) % KEY_DIR_ANA_ALL) <= 0 || enemy_move) && app.btl_retry_flg == 0 || app.btl_retry_flg != 0 && app.kp_kachin_emy_flg[mon_group])
						{
							app.btl_short_cut_num -= 10;
							app.btl_chr_flg2[mon_group + app.btl_ply_max] |= 0x8000000;
							app.kp_kachin_emy_flg[mon_group] = true;
							app.emy_heni_flg = true;
						}
					}
				}
				app.btl_chr_scale_kp[mon_group + app.btl_ply_max, 0] = app.btl_chr_scale[mon_group + app.btl_ply_max, 0];
				app.btl_chr_scale_kp[mon_group + app.btl_ply_max, 1] = app.btl_chr_scale[mon_group + app.btl_ply_max, 1];
				app.btl_chr_scale_kp[mon_group + app.btl_ply_max, 2] = app.btl_chr_scale[mon_group + app.btl_ply_max, 2];
				// k ends as the highest btl_emy_lv among placed groups.
				if (k < app.btl_emy_lv[i - 1])
					k = app.btl_emy_lv[i - 1];
				mon_set++;
			}
		}

		app.takara_num = 0;
		// Each group slot below btl_ply_max that was not filled adds 1.
		app.btl_short_cut_num += (short)((app.btl_ply_max - i));

		i = n = 0;
		// i is reused as a level sum over party slots other than id 6, each adding its
		// scr_hensu[738 + id] + 1.
		for (; n < 6; n++)
		{
			if (app.scr_hensu[1050 + n] != -1 && app.scr_hensu[1050 + n] != 6)
			{
				i += app.scr_hensu[738 + app.scr_hensu[1050 + n]] + 1;
			}
		}
		app.btl_chr_lv_ave = (short)(i / player_num_get(app));
		// slv_late is a percent per difficulty, so k 30 at 150 gives 45.
		app.btl_emy_max_lv = (short)(k * slv_late[app.scr_flg[140]] / 100);

		// The level gap counts only when escape is allowed and bit 0 of that save entry is set.
		// For example, average 40 against 25 adds 15. Otherwise the counter is zeroed, which turns
		// off the quick resolve.
		if (app.btl_esc_flg && (app.sys_save[KEY_DIR_31] & 1) != 0)
		{
			app.btl_short_cut_num += (short)((app.btl_chr_lv_ave - app.btl_emy_max_lv));
		}
		else
		{
			app.btl_short_cut_num = 0;
		}

		app.fast_emy_num = 0;
		for (i = 0; i < 4; i++)
		{
			// mon_group follows btl_chr_max, so each btl_chr_make call moves on to the next placed
			// group.
			if (app.now_monster_group_tbl[i] >= 0 && app.mon_set_area_tbl[app.btl_chr_max - app.btl_ply_max] >= 0)
			{
				mon_group = app.btl_chr_max - app.btl_ply_max;

				w = app.monster_dat_tbl[mon_group][6];
				page = app.monster_dat_tbl[mon_group][7];
				max_agl = app.monster_dat_tbl[mon_group][KEY_DIR_SC_UP];
				tid = app.mon_set_area_tbl[mon_group];
				k = app.monster_dat_tbl[mon_group][1];
				if (j <= 1 && i == 0 && k != 8)
				{
					tid = 10;
				}
				// Bit 0x01 multiplies w and page by 10.
				if ((app.monster_dat_tbl[mon_group][KEY_DIR_7] & 0x01) != 0)
				{
					w *= 10;
					page *= 10;
				}

				// Percent multipliers start at 100 and are then scaled per difficulty. A rate of
				// 120 makes alvl and hpai 120.
				alvl = hpai = ppai = mpai = pai = (100);
				alvl = alvl * game_lv_late[app.scr_flg[140]] / (100);
				pai = pai * game_lv_spd_late[app.scr_flg[140]] / (100);
				hpai = hpai * game_lv_late[app.scr_flg[140]] / (100);
				ppai = ppai * game_lv_def_late[app.scr_flg[140]] / (100);
				mpai = mpai * game_lv_def_late[app.scr_flg[140]] / (100);
				mpai = mpai * (100) / (100);
				ppai = ppai * (100) / (100);
				// The big variant replaces every multiplier and lifts a k of 0 to 1. The small
				// variant changes only ppai and pai.
				if ((app.btl_chr_flg2[mon_group + app.btl_ply_max] & 0x1400000) != 0)
				{
					if ((app.btl_chr_flg2[mon_group + app.btl_ply_max] & 0x400000) != 0)
					{
						alvl = 200;
						pai = 75;
						hpai = 300;
						ppai = 135;
						mpai = 200;
						if (k == 0)
							k = 1;
					}
					else
					{
						ppai = 75;
						pai = 200;
					}
				}

				// scr_flg[142] resets every multiplier to 100 plus 8 per point of
				// scr_hensu[KEY_DIR_5]; 3 points give 124.
				if (app.scr_flg[142] != 0)
				{
					ppai = mpai = hpai = pai = alvl = 100;
					alvl += app.scr_hensu[KEY_DIR_5] * 8;
					pai += app.scr_hensu[KEY_DIR_5] * 8;
					hpai += app.scr_hensu[KEY_DIR_5] * 8;
					ppai += app.scr_hensu[KEY_DIR_5] * 8;
					mpai += app.scr_hensu[KEY_DIR_5] * 8;
				}

				// Flag 0x8000000 clears column 9 to -1, and when w is at least 5 hpai becomes
				// KEY_DIR_6.
				if ((app.btl_chr_flg2[mon_group + app.btl_ply_max] & 0x8000000) != 0)
				{
					app.monster_dat_tbl[mon_group][9] = -1;
					if (w >= 5)
					{
						hpai = KEY_DIR_6;
					}
				}

				if (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999)
				{
					ppai = hpai = pai = alvl = (100);
					if (w == 0)
						w = 9999999;
				}
				// With scr_flg[KEY_DIR_15] set, encounter 151 uses fixed, very large multipliers.
				// w is long, so w * hpai is computed in long before the int cast.
				if (app.scr_flg[KEY_DIR_15] != 0 && app.scr_hensu[317] == 151)
				{
					alvl = 1000000;
					pai = 1000000;
					hpai = 2000000;
					ppai = 10000;
					mpai = 100000;
				}
				// ppai 100 keeps a -1 marker intact: -1*100/100 stays -1, whereas -1*75/100 would
				// truncate to 0.
				if (app.monster_dat_tbl[mon_group][9] == -1)
				{
					ppai = (100);
				}
				mon_zukan_set(app, app.now_monster_group_tbl[i], 1);
				// A nonzero hanten_emy_chk result mirrors the enemy by negating its x scale. A
				// negative column 0 is passed as -1, otherwise its low 8 bits.
				if (hanten_emy_chk(app.monster_dat_tbl[mon_group][0] < 0 ? -1 : app.monster_dat_tbl[mon_group][0] & 0xff) != 0)
				{
					app.btl_chr_scale[mon_group + app.btl_ply_max, 0] *= -1.0f;
				}
				app.btl_chr_scale_kp[mon_group + app.btl_ply_max, 0] = app.btl_chr_scale[mon_group + app.btl_ply_max, 0];
				app.btl_chr_scale_kp[mon_group + app.btl_ply_max, 1] = app.btl_chr_scale[mon_group + app.btl_ply_max, 1];
				app.btl_chr_scale_kp[mon_group + app.btl_ply_max, 2] = app.btl_chr_scale[mon_group + app.btl_ply_max, 2];
				// Side 1 marks an enemy. Every stat is value*percent/100 with integer truncation,
				// so w 500 at hpai 120 gives 600.
				btl_chr_make(app, 1, (int)(w * hpai / 100), (int)(w * hpai / 100), (int)(page * alvl / 100), (int)(page * alvl / 100), app.monster_dat_tbl[mon_group][8] * mpai / 100, app.monster_dat_tbl[mon_group][8] * mpai / 100,
							 app.monster_dat_tbl[mon_group][9] * ppai / 100, 0, app.monster_dat_tbl[mon_group][10] * alvl / 100, app.monster_dat_tbl[mon_group][11] * alvl / 100 * (100) / (100),
							 max_agl * pai / 100, app.monster_dat_tbl[mon_group][0], 0, 0, k, tid, 0, app.monster_dat_tbl[mon_group][KEY_DIR_7]);
				// btl_chr_max - 1 is the fighter btl_chr_make just added.
				area_emy_idx_set(app, tid, app.btl_chr_max - 1, app.monster_dat_tbl[mon_group][1]);

				app.btl_emy_no[mon_group] = app.now_monster_group_tbl[i];
				// Column KEY_DIR_6 holds a 1-based skill index, and 0 means none.
				k = app.monster_dat_tbl[mon_group][KEY_DIR_6] - 1;
				if (app.monster_dat_tbl[mon_group][KEY_DIR_6] != 0)
				{
					monster_skill_tbl_set(app, mon_group, k, 5);
				}
				// For SYS_KEY_BUTTON_ON enemies, takara_spd keeps their agility and the fighter's
				// agility is then zeroed. Ids 220 to 225 skip the kibako item setup, and
				// KEY_DIR_15 sets takara_kara_flg instead.
				if ((app.monster_dat_tbl[mon_group][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0)
				{
					if (app.btl_retry_flg != 0)
					{
						btl_obj_animation_req(9 + (app.btl_chr_max - 1) - app.btl_ply_max, emy_anime_name_tbl[0], (0), 0);
						obj_ani_end_set(app, 9 + (app.btl_chr_max - 1) - app.btl_ply_max, emy_anime_name_tbl[1]);
					}

					if (app.btl_emy_no[mon_group] < 220 || app.btl_emy_no[mon_group] >= 226)
					{
						if (app.btl_emy_no[mon_group] != KEY_DIR_15)
						{
							get_kibako_item_set(app, mon_group);
						}
						else
						{
							app.takara_kara_flg[mon_group] = true;
						}
					}
					app.takara_spd[mon_group] = (short)app.btl_chr_agl[app.btl_chr_max - 1];
					app.btl_chr_agl[app.btl_chr_max - 1] = (0);
					app.takara_num++;
					app.emy_taru_iwa_flg = true;
				}
				else if ((app.monster_dat_tbl[mon_group][KEY_DIR_7] & 0x4000) != 0 && app.btl_short_cut_num < KEY_DIR_2)
				{
					btl_obj_animation_req(9 + (app.btl_chr_max - 1 - app.btl_ply_max), emy_anime_name_tbl[2], (0), 0);
					obj_ani_end_set(app, 9 + (app.btl_chr_max - 1 - app.btl_ply_max), emy_anime_name_tbl[0]);
				}
				app.btl_mst_thk[mon_group] = (short)app.monster_dat_tbl[mon_group][KEY_DIR_5];
				// Pairs are scanned two at a time until a 0 to 99 roll falls below the threshold,
				// and the tag comes from the following element.
				for (k = 0; ; k += 2)
				{
					if (srnd(app) % 0x64 < (sp = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[mon_group]][0]][k]))
						break;
				}
				app.btl_mst_tag_thk[mon_group] = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[mon_group]][0]][k + 1];

				app.btl_mst_zoku[mon_group] = (sbyte)app.monster_dat_tbl[mon_group][KEY_DIR_SC_DN];
				jskill_chk(app, mon_group + app.btl_ply_max);
				app.btl_mst_max++;
				app.fast_emy_num++;
			}
		}

		// hp is reused as the value KEY_DIR_SHARP passed to later calls once the down effect has
		// applied.
		agl = soubi_kouka_chk(app, -1, KEY_DIR_ANA_ALL);
		hp = 0;
		if (agl != 0)
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				para_all_down_set(app, i, agl, 100, 0, 0);
				hp = KEY_DIR_SHARP;
			}
		}
		agl = soubi_kouka_chk(app, -1, 142);
		if (agl != 0)
		{
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				kyoutuu_stat_set(app, i, 0xb, (0), agl, hp, (0));
			}
		}
		// When scr_flg[142] is on, a combined value of 1 raises every enemy. A value of 4 turns
		// each party leader around by negating x scale on its model and on its back partner's.
		if (app.scr_flg[142] != 0)
		{
			if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 1)
			{
				for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
				{
					para_all_up_set(app, i, KEY_DIR_ANA_ALL, hp);
				}
			}
			else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 4)
			{
				for (i = 0; i < leader_num_get(app); i++)
				{
					app.btl_chr_vector[i] = 1;
					M_postScale(app.scr_hensu[1050 + app.btl_chr_area[i]], app.btl_chr_scale[i, 0] * -1.0f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
					if (app.btl_chr_area[i] < 3 && app.scr_hensu[1050 + app.btl_chr_area[i] + 3] != -1)
					{
						M_postScale(app.scr_hensu[1050 + app.btl_chr_area[i] + 3], app.btl_chr_scale[i, 0] * -1.0f, app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2]);
					}
				}
			}
		}
		btl_chr_pos_set(app);
		obj_size_set(app);
		btl_cam_alpha_tra_reset(app, 0);
		que_tbl_fset(app, (0), (0), app.btl_chr_max);
		// Base time is the average agility of the first and last queued fighters. Agility 30 and
		// 10 gives 20, and each counter starts at 800.
		app.btl_act_stn_time = (short)((app.btl_chr_agl[app.btl_act_que_tbl[0]] + app.btl_chr_agl[app.btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
		for (i = 0; i < app.btl_chr_max; i++)
		{
			app.btl_act_que_time_cnt[i] = (int)(app.btl_act_stn_time * 40);
			// srnd advances once per fighter, so later draws depend on the fighter count.
			srnd(app);
		}

		// k is a 0 to 99 roll. Normally k below 10 means a preemptive strike, while k of 10 or 11
		// means an ambush if no big variant is present and at least five players are in the party.
		// A successful effect 2 roll sets n to k+1, which forces the preemptive strike.
		k = srnd(app) % 100;
		if (app.btl_esc_flg && app.btl_retry_flg == 0 && app.btl_short_cut_num < KEY_DIR_2)
		{
			n = 10;
			if (srnd(app) % 100 < soubi_kouka_chk(app, -1, 2))
			{
				n = k + 1;
			}
		}
		else
		{
			// n = -200 makes both k < n and k < n+2 fail, so the normal queue is used.
			n = -200;
		}
		// On retry, k is moved just below or just above n so the previous attempt's opening is
		// repeated.
		if (app.btl_retry_flg != 0)
		{
			if (app.sensei_flg)
			{
				k = n - 1;
			}
			else if (app.fuiuchi_flg)
			{
				k = n + 1;
			}
		}
		if (k < n)
		{
			btl_que_tbl_set(app, 1);
			if (japan)
			{
				btl_msg_log_set(app, string.Empty, "先制攻撃！", 40);
			}
			else
			{
				btl_msg_log_set(app, string.Empty, "Preemptive strike!", 40);
			}
			app.sensei_flg = true;
		}
		else if (k < n + 2 && !app.big_emy_flg && player_num_get(app) >= 5)
		{
			btl_que_tbl_set(app, 2);
			if (japan)
			{
				btl_msg_log_set(app, string.Empty, "不意をつかれた！", 40);
			}
			else
			{
				btl_msg_log_set(app, string.Empty, "Caught off guard!", 40);
			}
			app.fuiuchi_flg = true;
		}
		else
		{
			btl_que_tbl_set(app, 0);
		}

		for (i = 0; i < 3; i++)
		{
			if (app.scr_hensu[1050 + i] != -1)
			{
				jskill_chk(app, i); //パーティ
				// Effect 82 returning 1 or 2 sets two different flags.
				k = soubi_kouka_chk_sub(app, i, 82, 1);
				if (k == 1)
				{
					app.btl_chr_flg3[i] |= KEY_DIR_2;
				}
				else if (k == 2)
				{
					app.btl_chr_flg[i] |= 0x2000000;
				}
				if (soubi_kouka_chk_sub(app, i, 83, 1) != 0)
				{
					// Effect 83 puts that member's queue counter at 0.
					app.btl_act_que_time_cnt[i] = 0;
				}
				// Encounter 150 raises any party hp below 100 to 100 and writes it back through
				// sint_set2.
				if (app.scr_hensu[317] == 150 && app.btl_chr_hp[i] < 100)
				{
					app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = 100;
					sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[1050 + i], 1115 + app.scr_hensu[1050 + i], 100);
				}
				// A status bit in 0xbf00, or hp under a fifth of max (below 100 for max 500),
				// plays animation 7 for the member and its back partner.
				if ((app.btl_chr_stat[i] & 0xbf00) != 0 || app.btl_chr_hp[i] < (app.btl_chr_hp_max[i] / 5))
				{
					btl_animation_req(app.scr_hensu[1050 + i], (15 / 2), (0), 0);
					if (i < 3 && app.scr_hensu[1050 + i + 3] != -1)
					{
						btl_animation_req(app.scr_hensu[1050 + i + 3], (15 / 2), (0), 0);
					}
				}
			}
		}
		if (app.scr_hensu[317] == 150)
		{
			// Encounter 150 also puts the first enemy's queue counter at 0.
			app.btl_act_que_time_cnt[app.btl_ply_max] = 0;
			app.scr_hensu[393] = 100;
		}

		app.result_start_flg = false;
		app.btl_menu_move_time = (0);
		app.btl_pha = (0);
		// Quick resolve: back-row members are removed from the queue and counted dead, and every
		// enemy is marked dead with bit 5 cleared. Phase 5 starts with rewards rates reset to 1.
		if (app.btl_short_cut_num >= KEY_DIR_2)
		{
			for (i = 3; i < 6; i++)
			{
				if (app.scr_hensu[1050 + i] != -1)
				{
					btl_que_chr_del(app, btl_area_chr_get(app, i));
					app.btl_ply_death++;
					app.btl_chr_death++;
				}
			}
			btl_data_ini(app);
			for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
			{
				btl_death_set(app, i, 1);
				app.btl_chr_flg[i] &= ~(1 << 5);
				app.btl_chr_flg3[i] &= ~(1 << 5);
			}
			app.btldeathTime = (0);
			shared_data.btl_scr_ofs_x = (0);
			shared_data.btl_scr_ofs_spd = (0);
			app.btl_pha = (5);
			btl_msg_log_clear(app);
			app.kibako_set_flg = app.kibako_open_flg = false;
			app.takara_num = (0);
			app.sftKeyChg2 = 0;
			app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
		}
		// The loading screen is drawn and gamPha 77 is entered, with a resource unload requested.
		app.sync_time = 80;
		app.command_ini_wait_time = 8;
		GSYS.res_unload_req_flg = 1;
		app.gamPha = 77;
		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);
		draw_now_loading(app, app.sysTim, b_icade_col_par_get());
	}
}
