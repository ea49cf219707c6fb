public partial class gameSystem {
	private int[] stat_up_flg_list = { 1, 2, 4, 8 };	// 素早さ,力,守り,精神 (st_icon_draw_num_get の組)
	private int[] stat_down_flg_list = { 16, 32, 64, 128 };
	private int[] stat_icon_list = { 222, 223, 224, 225 };
	
	/// <summary>
	/// Applies a fixed chain of modifiers to dam and returns the result as an int after
	/// long_damage_counter_stop. Each step works on the running value e, and integer division
	/// truncates at every step, so reordering steps changes the result. mode 0 uses the strength
	/// and defence arrays, mode 1 uses the mnd and mdef arrays, and any other mode skips both
	/// blocks. After the loop it may also increment app.dam_req_num.
	/// </summary>
	private int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int dam, int mode) {
		int a, b, c;
		int d = use_idx;
		// e is a long so that products such as e * h and e * 8 are computed in 64 bits before
		// dividing; it is narrowed back to int only at the end.
		long e = dam;
		long f = 0;
		long g = dam;
		// c is fixed at 1, so the body runs exactly once.
		for (c = 1, b = 0; b < c; b++) {
			long h;
			if (mode == 0) {
				if (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx] != 0) {
					// A positive total counts add_str twice. For example, add_str 10 and add_str2
					// 5 give 25 percent, so 200 becomes 250. A negative total uses the plain sum,
					// so -10 and -5 turn 200 into 170.
					if (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx] > 0) {
						e += e * (app.btl_chr_add_str[use_idx] * 2 + app.btl_chr_add_str2[use_idx]) / 100;
					} else {
						e += e * (app.btl_chr_add_str[use_idx] + app.btl_chr_add_str2[use_idx]) / 100;
					}
				}
				// Column 8 value 174 skips positive defence. A negative total is still applied,
				// and subtracting a negative percentage raises the damage.
				if ((skill_data_tbl[app.skillIdxSta][8] != 174) || (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) < 0) {
					if (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx] != 0) {
						e -= e * (app.btl_chr_add_def[target_idx] + app.btl_chr_add_def2[target_idx]) / 100;
					}
				}
				//精霊の知恵
				if (app.btl_com_dat == 9) {
					h = soubi_kouka_chk_sub(app, use_idx, 165, 1);
					// This needs effect 165 at level 2 or more, both queued actions of type 2, and
					// both action values within 72 to 113. When all hold, the damage is doubled.
					if (h >= 2 && app.main_koudou_data[0, 1] == 2 && app.main_koudou_data[1, 1] == 2 && app.main_koudou_data[0, 3] >= 72 && app.main_koudou_data[0, 3] < 114 && app.main_koudou_data[1, 3] >= 72 && app.main_koudou_data[1, 3] < 114) {
						e += e;
					}
				}

				// Effect 75 on either fighter and effect 113 on the target lower damage, while
				// effect 66 on either fighter raises it. Each step compounds: with 1000 damage and
				// effect 75 at 10 on both fighters, the result is 900 and then 810.
				h = soubi_kouka_chk(app, use_idx, 75);
				if (h != 0) {
					e -= e * h / 100;
				}
				h = soubi_kouka_chk(app, target_idx, 75);
				if (h != 0) {
					e -= e * h / 100;
				}
				h = soubi_kouka_chk(app, target_idx, 113);
				if (h != 0) {
					e -= e * h / 100;
				}
				h = soubi_kouka_chk(app, use_idx, 66);
				if (h != 0) {
					e += e * h / 100;
				}
				h = soubi_kouka_chk(app, target_idx, 66);
				if (h != 0) {
					e += e * h / 100;
				}
				// Integer division by 3, so 100 becomes 33.
				if ((app.btl_chr_flg3[target_idx] & USER_KEY_BUTTON_MAX) != 0) {
					e /= 3;
				}
				//ガードフィルター
				h = soubi_kouka_chk_sub(app, target_idx, 146, 1);
				if (h != 0) {
					e -= e * h / 100;
				}
			} else if (mode == 1) {
				if (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx] != 0) {
					if (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx] > 0) {
						// As with strength, a positive total counts the first term twice.
						e += e * (long) (app.btl_chr_add_mnd[use_idx] * 2 + app.btl_chr_add_mnd2[use_idx]) / 100;
					} else {
						e += e * (long) (app.btl_chr_add_mnd[use_idx] + app.btl_chr_add_mnd2[use_idx]) / 100;
					}
				}
				if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) != 0) {
					if ((skill_data_tbl[app.skillIdxSta][8] != 220) || (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0) {
						// Here the negative side doubles the first term. mdef -10 with mdef2 0
						// gives e -= e * -20 / 100, a 20 percent increase. Column 8 value 220
						// ignores only a positive total.
						if ((app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) < 0) {
							e -= e * (long) (app.btl_chr_add_mdef[target_idx] * 2 + app.btl_chr_add_mdef2[target_idx]) / 100;
						} else {
							e -= e * (long) (app.btl_chr_add_mdef[target_idx] + app.btl_chr_add_mdef2[target_idx]) / 100;
						}
					}
				}
				// btl_com_dat 3 skips the element and effect 23 boosts.
				if (app.btl_com_dat != 3) {
					if (app.btl_com_dat == 2) {
						//スキルの属性の貫通判定
						if (skill_data_tbl[app.skillIdxSta][1] == 1) {
							h = soubi_kouka_chk(app, use_idx, 152);
							if (h != 0) {
								e += e * h / 100;
							}
						} else if (skill_data_tbl[app.skillIdxSta][1] == 2) {
							h = soubi_kouka_chk(app, use_idx, 153);
							if (h != 0) {
								e += e * h / 100;
							}
						}
						//護聖器 $D1 EX:蘇りし月
						if (app.skillIdxSta >= 48 && app.skillIdxSta < 72) {
							h = soubi_kouka_chk_sub(app, use_idx, 160, 1);
							if (h >= 2) {
								e += e / 2;
							}
						} else {
							//精霊の福音
							h = soubi_kouka_chk_sub(app, use_idx, 164, 1);
							if (h >= 2 && app.main_koudou_data[0, 1] == 2 && app.main_koudou_data[1, 1] == 2 && skill_data_tbl[(int) app.main_koudou_data[0, 3]][1] == skill_data_tbl[(int) app.main_koudou_data[1, 3]][1]) {
								e += e / 2;
							}
						}
					}
					h = soubi_kouka_chk(app, use_idx, 23);
					if (h != 0) {
						e += e * h / 100;
					}
				}
				//ミストフィルター
				if ((app.btl_chr_flg3[target_idx] & 524288) != 0) {
					e /= 2;
				}
				//マインドフィルター
				h = soubi_kouka_chk_sub(app, target_idx, 145, 1);
				if (h != 0) {
					e -= e * h / 100;
				}
			}
			// Indices from btl_ply_max up are monsters. Monster tables are indexed by target_idx -
			// btl_ply_max.
			if (target_idx >= app.btl_ply_max) {
				h = soubi_kouka_chk(app, use_idx, KEY_DIR_2);
				// Monster zoku 1 uses effect KEY_DIR_2 and zoku 2 uses KEY_DIR_3. Zoku 0 and 3
				// share KEY_DIR_1, plus 25 percent from column 9 value 270.
				if (h != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 1) {
					e += e * h / 100;
				}
				h = soubi_kouka_chk(app, use_idx, KEY_DIR_3);
				if (h != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2) {
					e += e * h / 100;
				}
				if (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 0 || app.btl_mst_zoku[target_idx - app.btl_ply_max] == 3) {
					h = soubi_kouka_chk(app, use_idx, KEY_DIR_1);
					if (h != 0) {
						e += e * h / 100;
					}
					if (skill_data_tbl[app.skillIdxSta][9] == 270) {
						e += e / 4;
					}
				}
				if (use_idx < app.btl_ply_max) {
					// A player hitting enemy number 1 or 2 deals one hundredth of the damage, so
					// 5000 becomes 50. The exceptions are a second queued action of type 7 and
					// skills in 48–71 or 114–146.
					if (app.btl_emy_no[target_idx - app.btl_ply_max] == 1 || app.btl_emy_no[target_idx - app.btl_ply_max] == 2) {
						if (app.main_koudou_data[1, 1] != 7) {
							if (app.skillIdxSta < 48 || app.skillIdxSta >= 72) {
								if ((app.skillIdxSta < 114) || (app.skillIdxSta >= 147)) {
									e /= 100;
								}
							}
						}
					}
				}
				// The SYS_KEY_BUTTON_MOVE_END bit in the monster's KEY_DIR_7 column enables effect
				// 136.
				if ((app.monster_dat_tbl[target_idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_MOVE_END) != 0) {
					h = soubi_kouka_chk(app, use_idx, 136);
					if (h != 0) {
						e += e * h / 100;
					}
				}
			} else {
				//エネフラ
				if (app.scr_flg[142] != 0 && (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5]) == 2) {
					e *= 2;
				}
				//プレイヤーに対して
				if (app.scr_hensu[1050 + app.btl_chr_area[target_idx]] < 6) {
					if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
						int i, j;
						// l starts as skill column 1. A monster using a skill in 147–185 with a
						// nonzero zoku replaces it with 1 << (zoku - 1): zoku 1 gives 1, zoku 2
						// gives 2, and zoku 3 gives 4, which matches neither branch.
						int l = skill_data_tbl[app.skillIdxSta][1];
						if (use_idx >= app.btl_ply_max) {
							if (app.skillIdxSta >= 147 && app.skillIdxSta < 186) {
								if (app.btl_mst_zoku[use_idx - app.btl_ply_max] != 0) {
									l = 1 << (app.btl_mst_zoku[use_idx - app.btl_ply_max] - 1);
								}
							}
						}
						if (l == 1) {
							// i is the resistance of the weapon indexed through scr_hensu[1694 +
							// slot]. The slot three places later is read as a partner when it is
							// not -1 and below 6. A -1 from either lookup means no value, and the
							// sum is capped at 100, so 60 + 70 gives 100.
							i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[target_idx]]], KEY_DIR_3);
							//ダブルアタック？
							if ((app.scr_hensu[1050 + app.btl_chr_area[target_idx] + 3] != -1) && (app.scr_hensu[1050 + app.btl_chr_area[target_idx] + 3] < 6)) {
								j = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[target_idx] + 3]], KEY_DIR_3);
								if (j != -1) {
									if (i == -1) {
										i = j;
									} else {
										i = i + j;
									}
								}
								if (i > 100) {
									i = 100;
								}
							}
							// This branch applies only a positive i. The l == 2 branch below
							// applies any value except -1, so a negative value there raises
							// damage.
							if (i > 0) {
								e -= e * i / 100;
							}
						}
						if (l == 2) {
							i = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[target_idx]]], KEY_DIR_4);
							//ダブルアタック？
							if ((app.scr_hensu[1050 + app.btl_chr_area[target_idx] + 3] != -1) && (app.scr_hensu[1050 + app.btl_chr_area[target_idx] + 3] < 6)) {
								j = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[target_idx] + 3]], KEY_DIR_4);
								if (j != -1) {
									if (i == -1) {
										i = j;
									} else {
										i = i + j;
									}
								}
								if (i > 100) {
									i = 100;
								}
							}
							if (i != -1) {
								e -= e * i / 100;
							}
						}
					}
				}
			}

			if (use_idx >= app.btl_ply_max) {
				if ((app.monster_dat_tbl[use_idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_MOVE_END) != 0) {
				}
			} else {
				// Column 9 value 252 adds 25 percent when both queued actions have the same type
				// and value. Value 215 adds 25 percent when column 11 matches either queued type.
				if (skill_data_tbl[app.skillIdxSta][9] == 252) {
					if ((app.main_koudou_data[0, 1] == app.main_koudou_data[1, 1]) && (app.main_koudou_data[0, 3] == app.main_koudou_data[1, 3])) {
						e += e / 4;
					}
				} else if (skill_data_tbl[app.skillIdxSta][9] == 215) {
					if ((skill_data_tbl[app.skillIdxSta][11] == app.main_koudou_data[0, 1]) || (skill_data_tbl[app.skillIdxSta][11] == app.main_koudou_data[1, 1])) {
						e += e / 4;
					}
				}
				// With partner_zoku_get returning 0, column 8 value 257 adds 25 percent. Effect
				// 141 at level 2 adds its percentage only against zoku 2 monsters.
				if (partner_zoku_get(app, use_idx) == 0) {
					if (skill_data_tbl[app.skillIdxSta][8] == 257) {
						e += e / 4;
					}
					h = soubi_kouka_chk_sub(app, use_idx, 141, 2);
					if (h != 0) {
						if ((target_idx >= app.btl_ply_max) && (app.btl_mst_zoku[target_idx - app.btl_ply_max] == 2)) {
							e += e * h / 100;
						}
					}
				} else {
					if (skill_data_tbl[app.skillIdxSta][8] == 258 || skill_data_tbl[app.skillIdxSta][9] == 258) {
						if (partner_zoku_get(app, use_idx) == 1) {
							e += e / 4;
						}
					} else if (skill_data_tbl[app.skillIdxSta][8] == 261) {
						// area % 3 maps areas 3–5 onto 0–2, so both slots of the pair are compared
						// with column 13. For area 4 these are scr_hensu[1051] and
						// scr_hensu[1054].
						if ((app.scr_hensu[1050 + app.btl_chr_area[use_idx] % 3] == skill_data_tbl[app.skillIdxSta][13]) || (app.scr_hensu[1050 + app.btl_chr_area[use_idx] % 3 + 3] == skill_data_tbl[app.skillIdxSta][13])) {
							e += e / 4;
						}
					}
				}
				//原初調和
				h = soubi_kouka_chk(app, use_idx, 140);
				if (h != 0) {
					if ((app.scr_hensu[1050 + app.btl_chr_area[use_idx] % 3] == h - 1) || (app.scr_hensu[1050 + app.btl_chr_area[use_idx] % 3 + 3] == h - 1)) {
						e += e / 4;
					}
				}
				//ダブルアタック？
				if (app.skillIdxSta >= 114 && app.skillIdxSta < 147 || app.skillIdxSta >= 48 && app.skillIdxSta < 72) {
					// A player in areas 0–2 with a partner at area + 3 also uses the partner's
					// effect 140. btl_tidx_get converts the slot value to a battle index, and the
					// bonus can stack with the one above.
					if (app.btl_chr_area[use_idx] < 3) {
						if (app.scr_hensu[1050 + app.btl_chr_area[use_idx] + 3] != -1) {
							int m = btl_tidx_get(app, app.scr_hensu[1050 + app.btl_chr_area[use_idx] + 3]);
							h = soubi_kouka_chk(app, m, 140);
							if (h != 0) {
								if ((app.scr_hensu[1050 + app.btl_chr_area[use_idx] % 3] == h - 1) || (app.scr_hensu[1050 + app.btl_chr_area[use_idx] % 3 + 3] == h - 1)) {
									e += e / 4;
								}
							}
						}
					}
				}
				//プレイヤーが負傷兵状態
				if (app.scr_hensu[1050 + app.btl_chr_area[use_idx]] == 6) {
					// scale_pow is a tenths multiplier, so 5 adds 50 percent.
					e += e * app.scale_pow / 10;
				}
				//ダブルアタック？
				if (app.skillIdxSta >= 114 && app.skillIdxSta < 147) {
					// Skills 114–146 add the effect 138 percentage, then 50 percent more when
					// effect 161 is at level 2 or higher.
					h = soubi_kouka_chk_sub(app, use_idx, 138, 1);
					if (h != 0) {
						e += e * h / 100;
					}
					//重守護
					h = soubi_kouka_chk_sub(app, use_idx, 161, 1);
					if (h >= 2) {
						e += e / 2;
					}
				}
				//負傷時Ｐｏｗｅｒアップ
				if (app.scr_hensu[1050 + app.btl_chr_area[use_idx] % 3] == 6 || app.scr_hensu[1050 + app.btl_chr_area[use_idx] % 3 + 3] == 6) {
					h = soubi_kouka_chk_sub(app, use_idx, 156, 1);
					if (h != 0) {
						e += e * h / 100;
					}
					if (app.btl_com_dat == 2) {
						if (1 << otomon_para_get(app, app.scr_hensu[249], 0) == skill_data_tbl[app.skillIdxSta][1]) {
							h = soubi_kouka_chk_sub(app, use_idx, 157, 1);
							if (h != 0) {
								e += e * h / 100;
							}
						}
					}

				}
			}
			if (skill_data_tbl[app.skillIdxSta][8] == 190) {
				// a is total agility scaled by its buff percentage, and the damage becomes e * a /
				// 200. Agility 100 with a 20 percent buff gives a = 120, so 1000 becomes 600.
				a = app.btl_chr_agl[use_idx] + app.btl_chr_agl2[use_idx] + app.btl_chr_agl[use_idx] * (app.btl_chr_add_agl[use_idx] + app.btl_chr_add_agl2[use_idx]) / 100;
				e = e * a / 200;
			}
			// Flag bit 4 on the target makes skills with 124 in column 8 or 9 deal 60 percent
			// more. Without that bit, column 9 value 179 rescales damage to column 12 percent.
			if ((app.btl_chr_flg2[target_idx] & 4) != 0) {
				if ((skill_data_tbl[app.skillIdxSta][8] == 124) || (skill_data_tbl[app.skillIdxSta][9] == 124)) {
					e += e * 6 / 10;
				}
			} else {
				if (skill_data_tbl[app.skillIdxSta][9] == 179) {
					e = e * skill_data_tbl[app.skillIdxSta][12] / 100;
				}
			}
			if ((app.btl_chr_flg2[use_idx] & 2048) != 0) {
				e += e * 30 / 100;
			}
			// e += e * 4 multiplies by five. The 4096 and 8192 bits below multiply by two and
			// three.
			if ((app.btl_chr_flg2[use_idx] & SYS_KEY_BUTTON_ON) != 0) {
				e += e * 4;
			}
			if ((app.btl_chr_flg3[use_idx] & 4096) != 0) {
				e += e;
			}
			if ((app.btl_chr_flg3[use_idx] & 8192) != 0) {
				e += e * 2;
			}
			if ((app.btl_chr_flg2[target_idx] & SYS_KEY_BUTTON_ON) != 0) {
				e += e * 4;
			}
			if ((app.btl_chr_flg2[target_idx] & 4194304) != 0) {
				h = soubi_kouka_chk(app, use_idx, 37);
				if (h != 0) {
					e += e * h / 100;
				}
			}
			if ((app.btl_chr_stat[use_idx] & 65536) != 0) {
				e += e * 30 / 100;
			} else if ((app.btl_chr_stat[use_idx] & SYS_KEY_BUTTON_ON) != 0) {
				// The shift removes a quarter, so 100 becomes 75. This applies only when the 65536
				// bit is clear.
				e -= e >> 2;
			}
			if ((app.btl_chr_stat[target_idx] & 65536) != 0) {
				e += e * 30 / 100;
			}
			// Only hits between a player and a monster, in either direction, are doubled by the
			// target's btl_chr_vector.
			if ((target_idx < app.btl_ply_max && use_idx >= app.btl_ply_max) || (target_idx >= app.btl_ply_max && use_idx < app.btl_ply_max)) {
				if (app.btl_chr_vector[target_idx] != 0) {
					e <<= 1;
				}
			}
			if (app.nakama_kougeki_flg) {
				e >>= 1;
			}

			if (app.skl_combo_num > 0) {
				int n = app.skl_combo_num;
				if (n >= 200) {
					n = 200;
				}
				// The combo bonus is e * (n / 5) / 25 with n capped at 200. At 200 it is +160
				// percent, at 7 it is +4 percent, and under 5 it is nothing.
				e += e * ((long) n / 5) / 25;
			}
			if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
				if (skill_data_tbl[app.skillIdxSta][9] == 160 && !app.btl_esc_flg) {
					e >>= 1;
				}
			}
			if ((skill_data_tbl[app.skillIdxSta][8] == 189) || (skill_data_tbl[app.skillIdxSta][9] == 189)) {
				if (app.btl_chr_pos[target_idx] != 0) {
					e >>= 1;
				}
			}
			if ((app.btl_chr_flg[use_idx] & 8388608) != 0) {
				e += e;
			}
			// The sign bit multiplies the attacker's damage by 8. Otherwise btl_flg_chk mode 2 on
			// bit 33554432 halves it. The target-side checks below act in the opposite direction.
			if ((app.btl_chr_flg2[use_idx] & -2147483648) != 0) {
				e *= 8;
			} else if (btl_flg_chk(app, use_idx, 33554432, 2) != 0) {
				e /= 2;
			}
			if ((app.btl_chr_flg2[target_idx] & -2147483648) != 0) {
				e /= 2;
			} else if (btl_flg_chk(app, target_idx, 33554432,  2) != 0) {
				e *= 2;
			}
			if (app.sensei_flg == true) {
				h = soubi_kouka_chk(app, use_idx, 20);
				if (h != 0) {
					e += e * h / 100;
				}
			}
			if (app.btl_up_damage[use_idx] != 0) {
				e += e * app.btl_up_damage[use_idx] / 100;
			}
			if (btl_flg_chk(app, use_idx, 33554432, 3) != 0) {
				e += e / 2;
			}
			if (soubi_kouka_chk(app, use_idx, 80) != 0) {
				a = app.skl_combo_num;
				// The combo count itself is the percentage, capped at 400, so a combo of 150 adds
				// 150 percent.
				if (a > 400) {
					a = 400;
				}
				e += e * a / 100;
			}
			//デストラクション発現
			h = soubi_kouka_chk(app, use_idx, 21);
			if (h != 0) {
				e += e * h / 100;
			}
			//破壊署名
			h = soubi_kouka_chk_sub(app, target_idx, 115, 1);
			if (h != 0) {
				e -= e * h / 100;
			}
			//超越者
			h = soubi_kouka_chk_sub(app, target_idx, 162, 1);
			if (h >= 2) {
				e -= e / 4;
			}
			if (app.btl_com_dat == 9) {
				//原初の破壊執行
				h = soubi_kouka_chk(app, use_idx, 28);
				if (h != 0) {
					e += e * h / 100;
				}
			}
			// A player in area 3 or above deals half damage.
			if (use_idx < app.btl_ply_max && app.btl_chr_area[use_idx] >= 3) {
				e /= 2;
			}
			//応援
			if (app.ouen_flg == true) {
				if (app.ouen_flg2 == true) {
					e += e;
				} else {
					e += e / 2;
				}
			}
		}

		// This applies to skills with 187 in column 8 or 9 and one of the listed target types.
		// Column 9 value 226 grows with dam_req_num: with e 100 and a count of 3, damage is 100 +
		// 50 * 2 = 200.
		if (skill_data_tbl[app.skillIdxSta][8] == 187 || skill_data_tbl[app.skillIdxSta][9] == 187) {
			if (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_DN || skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_1 || skill_data_tbl[app.skillIdxSta][3] == 11 || skill_data_tbl[app.skillIdxSta][3] == 6 || skill_data_tbl[app.skillIdxSta][3] == 8 || skill_data_tbl[app.skillIdxSta][2] == 2 || skill_data_tbl[app.skillIdxSta][2] == 1) {
				if (skill_data_tbl[app.skillIdxSta][9] == 226) {
					e += (e >> 1) * (app.dam_req_num - 1);
				} else {
					// Each earlier hit removes 5 percent, so a count of 4 gives -20 percent. The
					// count is then raised, so later hits in the same sequence lose more. For the
					// conditional case, it rises only when dam_req_idx is this target.
					e -= e * (long) (app.dam_req_num * 5) / 100;
					if ((skill_data_tbl[app.skillIdxSta][9] == 197) || (((skill_data_tbl[app.skillIdxSta][2] == 2) || (skill_data_tbl[app.skillIdxSta][2] == 1)) && (skill_data_tbl[app.skillIdxSta][3] != 0))) {
						if (app.dam_req_idx == target_idx) {
							app.dam_req_num++;
						}
					} else {
						app.dam_req_num++;
					}
				}
			}
		}
		// The clamp helper receives the full long value before the narrowing cast.
		e = long_damage_counter_stop(app, e);
		dam = (int) e;
		return dam;
	}
	/// <summary>
	/// Draws one fighter's status icons and stat buff numbers at x, y. Two layouts take turns by
	/// the sysTim phase, or both are drawn when u is set. t is the number of icons per row (3 for
	/// players, 4 for monsters), b counts icons placed, and (b % t, b / t) gives each icon's column
	/// and row.
	/// </summary>
	private void btl_stat_ptn_draw(GameLib app, int idx, int x, int y, int stat) {
		int a, b, c, d, e, f, g, h, i, j, l, m, n, o, p, r;
		int t = 3;
		bool u = false;

		// Each buff magnitude divided by KEY_DIR_11 is passed as a pattern number drawn beside the
		// stat icon.
		int[] v = new int[] { System.Math.Abs(app.btl_chr_add_agl[idx] / KEY_DIR_11), System.Math.Abs(app.btl_chr_add_str[idx] / KEY_DIR_11), System.Math.Abs(app.btl_chr_add_def[idx] / KEY_DIR_11), System.Math.Abs(app.btl_chr_add_mnd[idx] / KEY_DIR_11) };

		if (idx >= app.btl_ply_max) {
			t = 4;
		}
		b = 0;

		o = st_icon_draw_num_get(app, stat, 0);
		p = st_icon_draw_num_get(app, stat, 1);
		
		// p grows by one for either state group, by one for the 33554432 state and by two for the
		// 67108864 state, matching the icons drawn later.
		if ((app.btl_chr_flg[idx] & 1077952512) != 0 || (app.btl_chr_flg2[idx] & 32896) != 0 || (app.btl_chr_flg3[idx] & 282067201) != 0 || ((idx >= app.btl_ply_max) && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 8192) != 0)) {
			p += 1;
		} else if ((app.btl_chr_flg[idx] & 536879104) != 0 || (app.btl_chr_flg2[idx] & 81920) != 0 || (app.btl_chr_flg3[idx] & 32768) != 0) {
			p += 1;
		}
		if ((app.btl_chr_flg[idx] & 33554432) != 0 || (app.btl_chr_flg3[idx] & KEY_DIR_6) != 0) {
			p += 1;
		}
		if ((app.btl_chr_flg[idx] & 67108864) != 0) {
			p += 1;
			p += 1;
		} else {
			// With few icons and no counter, u makes both layouts draw every frame instead of
			// alternating.
			if (o <= 2 && p <= t) {
				u = true;
			}
		}
		// r tracks the icons not yet drawn. On monster rows with fewer than t left, x shifts left
		// by r * KEY_DIR_SC_DN, and r falls by t after each full row.
		r = p;

		e = 1;
		g = KEY_DIR_11;

		if (idx >= app.btl_ply_max) {
			g = KEY_DIR_12;
			e = KEY_DIR_ANA_ALL3;
		}
		// Icons show in the first 60 ticks of each cycle, always when u is set, or when only p is
		// nonzero.
		if (app.sysTim % KEY_ALL_WORK_IDX < 60 || u || (o == 0 && p != 0)) {
			i = stat_darw_list.Length;
			for (a = 0; a < i; a++) {
				if ((stat & stat_darw_list[a]) != 0) {
					if (r < t && idx >= app.btl_ply_max) {
						draw_ptn_sub(app, stat_darw_icon_tbl[a], x - r * KEY_DIR_SC_DN + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
					} else {
						draw_ptn_sub(app, stat_darw_icon_tbl[a], x - e + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
					}
					b++;
					if (b % t == 0) {
						r -= t;
					}
				}
			}
		}
		d = 0;
		if (app.sysTim % KEY_ALL_WORK_IDX < 60 || u || (o == 0 && p != 0)) {
			//石化中
			if ((app.btl_chr_flg[idx] & 1077952512) != 0 || (app.btl_chr_flg2[idx] & 32896) != 0 || (app.btl_chr_flg3[idx] & 282067201) != 0 || ((idx >= app.btl_ply_max) && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 8192) != 0)) {
				if (r < t && idx >= app.btl_ply_max) {
					draw_ptn_sub(app, 114, x - r * KEY_DIR_SC_DN + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
				} else {
					draw_ptn_sub(app, 114, x - e + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
				}
				b += 1;
				if (b % t == 0) {
					r -= t;
				}
			} else if ((app.btl_chr_flg[idx] & 536879104) != 0 || (app.btl_chr_flg2[idx] & 81920) != 0 || (app.btl_chr_flg3[idx] & 32768) != 0) {
				if (r < t && idx >= app.btl_ply_max) {
					draw_ptn_sub(app, 113, x - r * KEY_DIR_SC_DN + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
				} else {
					draw_ptn_sub(app, 113, x - e + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
				}
				b += 1;
				if (b % t == 0) {
					r -= t;
				}
			}
			//戦意喪失
			if ((app.btl_chr_flg[idx] & 33554432) != 0 || (app.btl_chr_flg3[idx] & KEY_DIR_6) != 0) {
				if (r < t && idx >= app.btl_ply_max) {
					draw_ptn_sub(app, 112, x - r * KEY_DIR_SC_DN + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
				} else {
					draw_ptn_sub(app, 112, x - e + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
				}
				b += 1;
				if (b % t == 0) {
					r -= t;
				}
			}
			// Pattern 263 shows a remaining count, the max minus the counter at index KEY_DIR_2.
			// When b sits in the last column, h drops the counter by g.
			if ((app.btl_chr_flg[idx] & 67108864) != 0) {
				h = 0;
				if ((b % t) > (t - 2)) {
					e = e + ((b % t) - (t - 2)) * g;
					h += g;
				}
				if (idx < app.btl_ply_max) {
					draw_ptn_sub(app, 263, x + 75 - KEY_DIR_11 - KEY_DIR_13, y - 1 + (b / t) * KEY_DIR_11 + h, 75, 75, 0);
					draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x + 75 - KEY_DIR_13, y - 1 + (b / t) * KEY_DIR_11 + h, 73, 73, 0, 1, KEY_DIR_2);
				} else if (r < t && idx >= app.btl_ply_max && h == 0) {
					draw_ptn_sub(app, 263, x - r * KEY_DIR_SC_DN + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11, 75, 75, 0);
					draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x - r * KEY_DIR_SC_DN + (b % t) * g + KEY_DIR_11, y - 1 + (b / t) * KEY_DIR_11, 73, 73, 0, 1, KEY_DIR_2);
				} else {
					draw_ptn_sub(app, 263, x - e + (b % t) * g, y - 1 + (b / t) * KEY_DIR_11 + h, 75, 75, 0);
					draw_kazu_img_sub(app, app.btl_stat_chk_max_cnt[idx][KEY_DIR_2] - app.btl_chr_stat_counter[idx][KEY_DIR_2], 1, x - e + (b % t) * g + KEY_DIR_11, y - 1 + (b / t) * KEY_DIR_11 + h, 73, 73, 0, 1, KEY_DIR_2);
				}
			}
		}
		//数値モード
		if (app.sysTim % KEY_ALL_WORK_IDX >= 60 || u || (o != 0 && p == 0)) {
			f = 0;
			m = 85;
			n = 50;
			if (idx >= app.btl_ply_max) {
				f = -28;
				m = 100;
				n = 59;
			}
			h = 0;
			// When both layouts share a frame and icons exist, the numbers move down one icon row.
			if (u && p != 0) {
				h = KEY_DIR_11;
			}
			for (a = 0; a < 4; a++) {
				// Each stat index draws its icon, its magnitude pattern and arrow 226 for up or
				// 227 for down; the down arrow wins if both bits are set. Row spacing is KEY_DIR_6
				// for players and KEY_DIR_7 for monsters.
				if ((stat & (stat_up_flg_list[a] | stat_down_flg_list[a])) != 0) {
					c = 1;
					b = 226;
					if ((stat & stat_down_flg_list[a]) != 0) {
						b = 227;
						c = -1;
					}
					j = x;
					l = y + d * KEY_DIR_6;
					if (idx >= app.btl_ply_max) {
						j = x;
						l = y + d * KEY_DIR_7;
					}
					draw_ptn_sub(app, stat_icon_list[a], j + f, l + h, m, m, 0);
					if (idx < app.btl_ply_max) {
						draw_ptn_sub(app, v[a], j + f + KEY_DIR_3, l + h, n, n, 0);
						draw_ptn_sub(app, b, j + f + KEY_DIR_17, l + h, m, m, 0);
					} else {
						draw_ptn_sub(app, v[a], j + f + KEY_DIR_7, l + h, n, n, 0);
						draw_ptn_sub(app, b, j + f + KEY_DIR_22, l + h, m, m, 0);
					}
					d++;
				}
			}
		}
	}
	/// <summary>
	/// Returns 1 when fighter idx can be chosen for the current skill or item, and 0 otherwise.
	/// </summary>
	private int zen_tag_chk(GameLib app, int idx) {
		int a = 0;

		// && binds before ||. A living fighter qualifies unless it is the chest index while
		// kibako_open_flg is set, or unless column 8 is KEY_DIR_8, which accepts only fighters at
		// 0 HP or less. Column 8 value 92, or btl_com_dat 3 with item column 2 equal to
		// KEY_DIR_25, accepts any HP.
		if ((app.btl_chr_hp[idx] > 0 && (app.kibako_open_flg != true || app.kibako_idx != idx) && (skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_8) || (app.btl_chr_hp[idx] <= 0 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8) || skill_data_tbl[app.skillIdxSta][8] == 92 || (app.btl_com_dat == 3 && item_dat_tbl[(int) app.have_item_list[app.itemIdx]][2] == KEY_DIR_25))) {
			// Column 11 value -6 requires act_chr_chk to return 0.
			if ((skill_data_tbl[app.skillIdxSta][11] != -6 || act_chr_chk(app, idx) == 0)) {
				if ((app.btl_chr_flg[idx] & 16777216) == 0) {
					// Column 12 value -10 accepts monsters, and players only when their slot value
					// is nonzero.
					if (skill_data_tbl[app.skillIdxSta][12] != -10 || (idx >= app.btl_ply_max || app.scr_hensu[1050 + app.btl_chr_area[idx]] != 0)) {
						// The 524288 flag excludes idx only for skills with column 2 value 10 or
						// 11, or column 3 value 14 or KEY_DIR_1.
						if ((app.btl_chr_flg[idx] & 524288) == 0 || (skill_data_tbl[app.skillIdxSta][2] != 11 && skill_data_tbl[app.skillIdxSta][2] != 10 && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1)) {
							// Skills from 112 up skip this test. Below 112, the listed column 3
							// types exclude the first fighter in btl_act_que_tbl unless column 2
							// is 11.
							if (app.skillIdxSta < 112) {
								if (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_DN || skill_data_tbl[app.skillIdxSta][3] == 11 || skill_data_tbl[app.skillIdxSta][3] == 8 || skill_data_tbl[app.skillIdxSta][3] == 6 || (skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP || skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP)) {
									if (skill_data_tbl[app.skillIdxSta][2] == 11 || idx != app.btl_act_que_tbl[0]) {
										a = 1;
									}
								} else {
									a = 1;
								}
							} else {
								a = 1;
							}
						}
					}
				}
			}
		}
		return a;
	}
}
