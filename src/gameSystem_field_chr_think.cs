public partial class gameSystem {

	/// <summary>
	/// Runs one think step for character gchr_idx. It first decides whether to skip the character
	/// this frame, then handles the current player action, a type 5 mover, movement toward
	/// gchr_object_x/y (with hops, bounce and spin), or carrying the acting character, and finally
	/// the end of a move and the next step of its move route. Early exits return 1; otherwise the
	/// result is mvst, which stays 0 unless ply_act_go, gctrl_gchr_move_add or the player's
	/// end-of-move talk check sets it.
	/// </summary>
	int gctrl_gchr_think (GameLib app, int gchr_idx, int flg)
	{
		sbyte muki;
		int	mvst;
		int	cnt2, muki2, spd, img;
		short	kx;
		int	char_id, ret;
		int m;

		// m stays 1 unless the character is still travelling to its target (set to 0 below); the
		// end-of-move and route handling at the bottom runs only while m is nonzero.
		m = 1;
		ret = 0;
		// Characters from index 2 up with char type 1 that are not the acting character and for
		// which scroll_area_chk returns 0 are marked for skipping.
		if (gchr_idx >= 2 && app.gchr_move_type[gchr_idx] != 9 && app.gchr_char_type[gchr_idx] == 1 && app.ply_act_num != gchr_idx && scroll_area_chk (app, app.gchr_x[gchr_idx], app.gchr_y[gchr_idx]) == 0) {
			ret = 1;
		}

		// Characters outside the screen area with a 120 margin are thinned, unless they are move
		// type 9, have flag bit 65536 or are attribute type 1. They are skipped when the parity of
		// game_think_cnt matches the parity of their index and run on the other frames (index 5 is
		// skipped on odd counts). When this test applies, its result replaces ret from above.
		if ((app.gchr_move_type[gchr_idx] != 9) && ((app.gchr_flg[gchr_idx] & 65536) == 0) && (app.gchr_atr_type[gchr_idx] != 1) && !chk_scr_area (app, gchr_idx, (int)app.gchr_x[gchr_idx], (int)app.gchr_y[gchr_idx], 120, 0)) {
			if ((app.game_think_cnt & 1) == (gchr_idx & 1)) {
				ret = 1;
			}
			else {
				ret = -1;
			}
		}

		// char_id is the character's move-route slot, or -1 when it has none; it feeds the skip
		// test below and the route stepping near the end.
		char_id = move_chr_chk (app, gchr_idx);
		// && binds tighter than ||, so the last four tests form one group: no flag bit 8192, no
		// route, not move type 5 and off screen. On skip, a pending out_cnt is cleared, the
		// KEY_DIR_2 flag is set and think_cnt is set to 120.
		if (ret == 1 || !gchr_chk_life (app, gchr_idx) || ((((app.gchr_flg[gchr_idx] & 8192) == 0)) && (char_id == -1)) && (app.gchr_move_type[gchr_idx] != 5) && (!chk_scr_area (app, gchr_idx, (int)app.gchr_x[gchr_idx], (int)app.gchr_y[gchr_idx], 120, 0))) {
			if (app.gchr_out_cnt[gchr_idx] > 0) {
				app.gchr_flg[gchr_idx] |= KEY_DIR_2;
				app.gchr_think_cnt[gchr_idx] = 120;
				app.gchr_out_cnt[gchr_idx] = 0;
			}

			return 1;
		}


		// The position before this frame's move is kept for every move type except 5.
		if (app.gchr_move_type[gchr_idx] != 5) {
			app.gchr_bef_x[gchr_idx] = app.gchr_x[gchr_idx];
			app.gchr_bef_y[gchr_idx] = app.gchr_y[gchr_idx];
		}

		mvst = 0;
		muki2 = 1;
		// muki2 is passed to gctrl_gchr_move and becomes 2 for image numbers below 65 whose width
		// is more than one 60-unit cell.
		if ((app.gchr_image_num[gchr_idx] < 65) && (app.gchr_atr_size_x[gchr_idx] > 60))
			muki2 = 2;

		// While a player action runs, most characters are frozen by returning 1, and the ones that
		// remain get their result from ply_act_go.
		if (app.ply_act_flg > 0) {
			// Action 10 freezes every character from index 2 up except the acting one.
			if (app.ply_act_flg == 10 && gchr_idx >= 2 && app.ply_act_num != gchr_idx)
				return 1;

			// With the KEY_DIR_SHARP bit of scr_hensu[4000] set, only the acting character and the
			// player continue. Indices 0 and 1 under action 11 take the else path instead.
			if ((app.ply_act_flg != 11 || gchr_idx >= 2) && (app.scr_hensu[4000] & KEY_DIR_SHARP) != 0) {
				if (gchr_idx != app.ply_act_num && gchr_idx != app.plyIdx) {
					return 1;
				}
			}
			else {
				// Otherwise only the acting character continues, unless action 11 runs with
				// move_masu_flg 2. Action 11 always freezes index 2 and up.
				if (app.ply_act_flg != 11 || app.move_masu_flg != 2) {
					if (gchr_idx != app.ply_act_num)
						return 1;
				}

				if (app.ply_act_flg == 11 && gchr_idx >= 2) {
					return 1;
				}
			}

			mvst = ply_act_go (app, gchr_idx);
		}
		else {
			// While ply_efe_num is 3 to 5 and ply_efe_cnt is not negative, only the player thinks.
			if ((app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && (app.ply_efe_cnt >= 0)) {
				if (gchr_idx != app.plyIdx) {
					return 1;
				}
			}
			else if (app.gchr_move_type[gchr_idx] == 5) {
				// Type 5 runs only while plyDth is 0. With a positive speed it first waits out
				// think_cnt, which counts down and is clamped at 0, then moves one step along
				// move_muki in mode 3. With a speed of zero or less it defers to mov_flor_flg_chk.
				if ((app.plyDth == 0)) {
					spd = app.gchr_spd[gchr_idx];
					if (spd > 0) {
						if (app.gchr_think_cnt[gchr_idx] == 0) {
							gctrl_gchr_move (app, gchr_idx, app.gchr_move_muki[gchr_idx], (short)spd, 3, (int)app.gchr_spd[gchr_idx], muki2);
						}
						else {
							app.gchr_think_cnt[gchr_idx]--;
							if (app.gchr_think_cnt[gchr_idx] < 0) {
								app.gchr_think_cnt[gchr_idx] = 0;
							}
						}
					}
					else {
						mov_flor_flg_chk (app, gchr_idx);
					}
				}
			}
			else if ((((gchr_idx == app.plyIdx) && ((app.ply_fmov_x[gchr_idx] != app.gchr_object_x[gchr_idx] * 65536) || (app.ply_fmov_y[gchr_idx] != app.gchr_object_y[gchr_idx] * 65536))) || ((((gchr_idx != app.plyIdx) && ((app.gchr_x[gchr_idx] != app.gchr_object_x[gchr_idx]) || (app.gchr_y[gchr_idx] != app.gchr_object_y[gchr_idx]))) || ((app.gchr_old_z[gchr_idx] != 0) || (app.gchr_add_pru_cnt[gchr_idx] != 0) || (app.gchr_rot_add[gchr_idx] != 0)))))) {
				m = 0;
				// Once the player is closer than one step (gchr_spd) to ply_next_pos on an axis,
				// that axis's bits are dropped from ply_next_pos_key: mask 192 for x and 9 for y.
				// Example: spd 4 and a distance of 3 in x clears 192.
				if (gchr_idx == app.plyIdx && app.sys_save[KEY_DIR_14] <= 1 && app.ply_next_pos_key != 0) {
					int posx, posy;
					posx = app.ply_next_pos_x - app.gchr_x[gchr_idx];
					posy = app.ply_next_pos_y - app.gchr_y[gchr_idx];
					if (posx < 0)
						posx *= -1;
					if (posy < 0)
						posy *= -1;
					if (posx < app.gchr_spd[gchr_idx])
						app.ply_next_pos_key &= ~192L;

					if (posy < app.gchr_spd[gchr_idx])
						app.ply_next_pos_key &= ~9L;
				}

				// The move result becomes the return value; stp_cnt is reset because the character
				// moved.
				mvst = gctrl_gchr_move_add (app, gchr_idx, 1, char_id);
				app.gchr_stp_cnt[gchr_idx] = 0;
				if (gchr_idx == app.plyIdx) {
					// When chg_key_flgw is -1, the player may trigger a change. This needs a bit
					// of mask 549453824 set in chg_key_flg and scr_hensu 269 and 270 both 0 or 1.
					// The change then sets the 6-frame counters and, unless bits 76 of
					// scr_hensu[4000] or scr_flg[1652] block it, calls ply_main_chg and either
					// saves via sp_chr_save or sets last_sepa_cnt when continue_flg is 2. It then
					// clears all input, plays a sound and zeroes mvst. If the test fails, the
					// counter is still armed and joy input is cleared.
					if (app.chg_key_flgw == -1) {
						if (((app.chg_key_flg & 549453824L) != 0) && (app.scr_hensu[269] >= 0) && (app.scr_hensu[269] < 2) && (app.scr_hensu[270] >= 0) && (app.scr_hensu[270] < 2)) {
							app.chg_key_flgw = 6;
							app.chg_key_flg = 0L;
							app.last_sepa_cnt = 6;
							if ((((app.scr_hensu[4000] & 76) == 0)) && (app.scr_flg[1652] == 0)) {
								ply_main_chg (app);
								if (app.continue_flg != 2) {
									sp_chr_save (app, app.scr_hensu[299], app.scr_hensu[300]);
								}
								else {
									app.last_sepa_cnt = KEY_DIR_6;
								}

								app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0L;
								snd_req_sub (app, KEY_DIR_10, 1);
								mvst = 0;
							}
						}
						else {
							app.chg_key_flgw = 6;
							app.joyTrg = app.joy = 0L;
							mvst = 0;
						}
					}
				}

				app.gchr_stp_cnt[gchr_idx] = 0;
				// Bounce: add_pru alternates between 3 and 0 each frame, and the count drops each
				// time add_pru is found at 0. Example with count 2 and pru 3: pru goes 0, then
				// count 1 and pru 3, then pru 0, then count 0 and pru 0.
				if (app.gchr_add_pru_cnt[gchr_idx] != 0) {
					if (app.gchr_add_pru[gchr_idx] == 0) {
						app.gchr_add_pru_cnt[gchr_idx]--;
						if (app.gchr_add_pru_cnt[gchr_idx] == 0) {
							app.gchr_add_pru[gchr_idx] = 0;
						}
						else {
							app.gchr_add_pru[gchr_idx] = 3;
						}
					}
					else {
						app.gchr_add_pru[gchr_idx] = 0;
					}
				}

				// Spin: the ones digit of rot_add is the number of extra frames rot_cnt must count
				// before each quarter turn. For example, 12 turns on every third frame and 30
				// turns every frame. rot_add below KEY_DIR_6 turns by -1, otherwise +1. Facing
				// stays in 0 to 3, and the spin ends when facing returns to rot_muki, which is the
				// facing at the start, so one full turn is made.
				if (app.gchr_rot_add[gchr_idx] != 0) {
					int x = app.gchr_rot_add[gchr_idx] % 10;
					img = 1;
					if (app.gchr_rot_add[gchr_idx] < KEY_DIR_6) {
						img = -1;
					}

					if ((app.gchr_rot_cnt[gchr_idx] & 255) >= x) {
						app.gchr_muki[gchr_idx] += (sbyte)(img);
						app.gchr_muki[gchr_idx] &= 3;
						if (app.gchr_muki[gchr_idx] == app.gchr_rot_muki[gchr_idx]) {
							app.gchr_rot_add[gchr_idx] = 0;
						}

						app.gchr_rot_cnt[gchr_idx] = 0;
					}
					else {
						app.gchr_rot_cnt[gchr_idx]++;
					}
				}

				// Hop: object_z acts as a vertical speed that drops by SYS_KEY_BUTTON_ON each
				// frame and is added to z. When z reaches 0 or below, one hop is used up and the
				// speed restarts at make_z if hops remain. A nonzero bef_z also turns the facing
				// one quarter each frame, -1 when it is 1 and +1 otherwise.
				if (app.gchr_old_z[gchr_idx] != 0) {
					if (app.gchr_bef_z[gchr_idx] != 0) {
						img = 1;
						if (app.gchr_bef_z[gchr_idx] == 1) {
							img = -1;
						}

						app.gchr_muki[gchr_idx] += (sbyte)(img);
						app.gchr_muki[gchr_idx] &= 3;
					}

					app.gchr_object_z[gchr_idx] -= SYS_KEY_BUTTON_ON;
					app.gchr_z[gchr_idx] += app.gchr_object_z[gchr_idx];
					if (app.gchr_z[gchr_idx] <= 0) {
						app.gchr_z[gchr_idx] = 0;
						app.gchr_old_z[gchr_idx]--;
						if (app.gchr_old_z[gchr_idx] > 0) {
							app.gchr_object_z[gchr_idx] = app.gchr_make_z[gchr_idx];
						}
					}
				}
				else if ((((char_id != -1) && (app.gchr_x[gchr_idx] == app.gchr_object_x[gchr_idx]) && (app.gchr_y[gchr_idx] == app.gchr_object_y[gchr_idx]) && (app.gchr_old_z[gchr_idx] != 0) && (app.gchr_add_pru_cnt[gchr_idx] == 0) && (app.gchr_rot_add[gchr_idx] == 0)))) {
					m = 1;
				}
			}
			else if ((app.ply_act_num == gchr_idx)) {
				// When not under a player action, the acting character is carried by the player
				// while ply_status_chk(app, 0) passes. Index 1 copies the player's facing. x
				// matches the player, and y is the player's y minus (height - 1) plus 8; for
				// example, y 600 and height 60 give 549. Target and, for indices below 2, the
				// scaled position are kept in step.
				if (ply_status_chk (app, 0)) {
					if (app.ply_act_num == 1) {
						app.gchr_move_muki[gchr_idx] = app.gchr_muki[app.plyIdx];
						app.gchr_muki[gchr_idx] = app.gchr_move_muki[gchr_idx];
					}

					spd = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + (int)8;
					app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
					app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)(spd);
					if (app.ply_act_num < 2) {
						app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
						app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
					}
				}
			}
		}

		// Reached when no move is in progress and flag bit 2 is clear.
		if ((m != 0) && ((app.gchr_flg[gchr_idx] & 2) == 0)) {
			app.gchr_flg[gchr_idx] &= ~512;
			// At move end the character is nudged back by 60 / cel_move_cnt toward its rear
			// (facing + 2), with bits 192 set. For the player, talk_chk then looks ahead: a result
			// within atrWlk[3] starts action 11, and one within atrWlk[5] starts ply_srp for 8
			// frames. Both set mvst to 1.
			if ((app.gchr_flg[gchr_idx] & SYS_KEY_BUTTON_MOVE_END) != 0) {
				cnt2 = -1;
				app.gchr_flg[gchr_idx] |= (192);
				muki = (sbyte)(((app.gchr_muki[gchr_idx] + 2) & 3));
				img = 60 / cel_move_cnt;
				gctrl_gchr_move (app, gchr_idx, muki, (short)img, 1, img, muki2);
				if (gchr_idx == app.plyIdx) {
					cnt2 = talk_chk (app, gchr_idx, app.gchr_x[gchr_idx], app.gchr_y[gchr_idx], app.gchr_muki[gchr_idx], 3);
					if (((app.atrWlk[3] > 0) && (cnt2 >= 0) && (cnt2 <= app.atrWlk[3]))) {
						ply_act_init (app, gchr_idx, 11);
					}
					else if (app.atrWlk[5] > 0 && cnt2 >= 0 && cnt2 <= app.atrWlk[5]) {
						app.ply_srp_flg = 1;
						app.ply_srp_cnt = 8;
					}

					mvst = 1;
				}

				// cnt2 stays -1 for non-players. With no talk hit and flag bit 1048576 set, the
				// end bits are kept until stp_cnt is positive. Otherwise they are cleared,
				// move_muki follows facing unless ply_srp_flg is set, and dam_cnt is capped at 6.
				if ((cnt2 < 0) && ((app.gchr_flg[gchr_idx] & 1048576) != 0)) {
					if (app.gchr_stp_cnt[gchr_idx] > 0) {
						app.gchr_flg[gchr_idx] &= ~(1048576 | SYS_KEY_BUTTON_MOVE_END | 192);
					}
				}
				else {
					app.gchr_flg[gchr_idx] &= ~(1048576 | SYS_KEY_BUTTON_MOVE_END | 192);
					if (app.ply_srp_flg == 0) {
						app.gchr_move_muki[gchr_idx] = app.gchr_muki[gchr_idx];
					}

					if (app.gchr_dam_cnt[gchr_idx] > 6) {
						app.gchr_dam_cnt[gchr_idx] = 6;
					}
				}
			}
			else if (app.gchr_out_cnt[gchr_idx] != 0) {
				// While out_cnt is nonzero, facing and move direction step +1 whenever its low two
				// bits are 0, that is at multiples of 4.
				if ((app.gchr_out_cnt[gchr_idx] & 3) == 0) {
					app.gchr_muki[gchr_idx] = app.gchr_move_muki[gchr_idx] = (sbyte)(((app.gchr_muki[gchr_idx] + 1) & 3));
				}
			}

			if (char_id != -1) {
				// While a waypoint wait runs, it only counts down. Holding _KEY_DIR_SELECT on
				// character 0 with scr_flg[59] set raises shared_data.frate_high to 200.
				if (app.move_wait_time[char_id] > 0) {
					app.move_wait_time[char_id]--;
					if ((((app.joy & _KEY_DIR_SELECT) != 0) && (app.scr_flg[59] != 0) && (gchr_idx == 0))) {
						shared_data.frate_high = 200;
					}
				}
				else if ((app.move_pos_idx[char_id] < app.move_pos_cnt[char_id])) {
					int muki_chg = 0;
					int cnt = 0;
					int jump_chk = 0;
					app.gchr_object_x[gchr_idx] = app.move_pos_x[char_id][app.move_pos_idx[char_id]];
					app.gchr_object_y[gchr_idx] = app.move_pos_y[char_id][app.move_pos_idx[char_id]];
					if ((app.move_jmp[char_id][app.move_pos_idx[char_id]] == 2)) {
						app.gchr_x[gchr_idx] = app.move_pos_x[char_id][app.move_pos_idx[char_id]];
						app.gchr_y[gchr_idx] = app.move_pos_y[char_id][app.move_pos_idx[char_id]];
						if (gchr_idx < 2) {
							app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
							app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
						}
					}
					else if ((app.move_jmp[char_id][app.move_pos_idx[char_id]] != 0)) {
						// The player does not move directly. A local map jump is queued through
						// the worp fields, local_map_jmp 2 and scr_hensu[6] = 6, and a quick save
						// is requested when scr_hensu[261] is 0.
						if ((app.plyIdx == gchr_idx)) {
							app.player_walk_end_flg_bk = app.player_walk_end_flg;
							app.worpPosX = app.move_pos_x[char_id][app.move_pos_idx[char_id]];
							app.worpPosY = app.move_pos_y[char_id][app.move_pos_idx[char_id]];
							app.worpMuki = app.gchr_muki[gchr_idx];
							app.worpMap = app.mapNum;
							app.local_map_jmp = 2;
							app.scr_hensu[6] = 6;
							if (app.scr_hensu[261] == 0) {
								app.q_save_flg = true;
							}
						}
						else {
							app.gchr_x[gchr_idx] = app.move_pos_x[char_id][app.move_pos_idx[char_id]];
							app.gchr_y[gchr_idx] = app.move_pos_y[char_id][app.move_pos_idx[char_id]];
							if (gchr_idx < 2) {
								app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
								app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
							}

							// Other characters are placed at the waypoint, and their view is
							// changed when v2_chr_view_chk returns anything but -1.
							cnt = v2_chr_view_chk (app, gchr_idx);
							if (cnt != -1) {
								gctrl_char_view_change (app, gchr_idx);
							}
						}

						// The player's position buffer is updated when the position differs from
						// entry 11.
						if (gchr_idx == app.plyIdx && (((app.gchr_x[app.plyIdx] != app.ply_pos_buf[11][0]) || (app.gchr_y[app.plyIdx] != app.ply_pos_buf[11][1])))) {
							ply_buf_chg (app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
						}

						jump_chk = 1;
					}

					app.gchr_spd[gchr_idx] = app.move_spd[char_id][app.move_pos_idx[char_id]];
					// Facing is updated unless flag bit 128 is set without flg2 bit 8. The
					// direction 127 means face toward the target, and only while not already on
					// it: the angle from sub_deg_get is offset and divided by 90 into four
					// directions.
					if (((app.gchr_flg[gchr_idx] & 128) == 0) || ((app.gchr_flg2[gchr_idx] & 8) != 0)) {
						if (app.move_muki[char_id][app.move_pos_idx[char_id]] == 127) {
							if ((app.gchr_x[gchr_idx] != app.move_pos_x[char_id][app.move_pos_idx[char_id]]) || (app.gchr_y[gchr_idx] != app.move_pos_y[char_id][app.move_pos_idx[char_id]])) {
								kx = sub_deg_get (app, app.gchr_x[gchr_idx], app.gchr_y[gchr_idx], app.gchr_object_x[gchr_idx], app.gchr_object_y[gchr_idx]);
								app.gchr_move_muki[gchr_idx] = app.gchr_muki[gchr_idx] = (sbyte)((short)((kx + KEY_DIR_31) / 90 & 3));
								if (gchr_idx == app.plyIdx) {
									app.worpMuki = app.gchr_move_muki[gchr_idx];
								}

								app.gchr_talk_flg[gchr_idx] = -1;
								if (gchr_idx < 2) {
									app.ply_fmov_muki[gchr_idx] = app.gchr_move_muki[gchr_idx];
								}

								muki_chg = 1;
							}
						}
						else {
							// A stored direction is used as is; for the player, any pending talk
							// target is released.
							app.gchr_move_muki[gchr_idx] = app.gchr_muki[gchr_idx] = app.move_muki[char_id][app.move_pos_idx[char_id]];
							if (gchr_idx == app.plyIdx) {
								app.worpMuki = app.gchr_move_muki[gchr_idx];
								if (app.gchr_talk_id != -1) {
									app.gchr_talk_flg[app.gchr_talk_id] = -1;
									app.gchr_talk_id = -1;
								}
							}

							if (gchr_idx < 2) {
								app.ply_fmov_muki[gchr_idx] = app.gchr_move_muki[gchr_idx];
							}

							muki_chg = 1;
						}
					}

					// After a jump, the sub character's facing and position are recorded for the
					// warp.
					if (((jump_chk != 0) && gchr_idx == app.ply_sub_num)) {
						app.worpMukiSub = app.gchr_move_muki[gchr_idx];
						app.worpPosXSub = app.gchr_x[gchr_idx];
						app.worpPosYSub = app.gchr_y[gchr_idx];
					}

					cnt = ply_npc_get (app);
					if (((cnt > 0) && (cnt == gchr_idx))) {
						app.ply_npc_muki = app.gchr_muki[gchr_idx];
					}

					// The waypoint's wait, flag set and flag clear values are applied. Flag
					// changes, hops, spins and bounces set muki_chg, which is not read again in
					// this method.
					app.move_wait_time[char_id] = app.move_wait[char_id][app.move_pos_idx[char_id]];
					if ((app.move_flg_set[char_id][app.move_pos_idx[char_id]] != 0)) {
						app.gchr_flg[gchr_idx] |= app.move_flg_set[char_id][app.move_pos_idx[char_id]];
						if ((app.move_flg_set[char_id][app.move_pos_idx[char_id]] & KEY_DIR_18) != 0) {
							muki_chg = 1;
						}
					}

					if ((app.move_flg_clr[char_id][app.move_pos_idx[char_id]] != 0)) {
						app.gchr_flg[gchr_idx] &= ~app.move_flg_clr[char_id][app.move_pos_idx[char_id]];
						muki_chg = 1;
					}

					// A hop count starts hops with a speed of 576 and bef_z spin taken from
					// pyon_rot. Without hops, pyon_rot alone starts a spin; values below 10 are
					// multiplied by 10, so their delay digit is 0.
					if ((app.move_pyon_cnt[char_id][app.move_pos_idx[char_id]] != 0)) {
						app.gchr_old_z[gchr_idx] = app.move_pyon_cnt[char_id][app.move_pos_idx[char_id]];
						app.gchr_object_z[gchr_idx] = app.gchr_make_z[gchr_idx] = 576;
						app.gchr_bef_z[gchr_idx] = app.move_pyon_rot[char_id][app.move_pos_idx[char_id]];
						muki_chg = 1;
					}
					else if ((app.move_pyon_rot[char_id][app.move_pos_idx[char_id]] != 0)) {
						int kz = (int)(app.move_pyon_rot[char_id][app.move_pos_idx[char_id]] & 255);
						if (kz < 10) {
							kz *= 10;
						}

						app.gchr_rot_add[gchr_idx] = (sbyte)(kz);
						app.gchr_rot_cnt[gchr_idx] = 0;
						app.gchr_rot_muki[gchr_idx] = app.gchr_muki[gchr_idx];
						muki_chg = 1;
					}

					if ((app.move_pru_cnt[char_id][app.move_pos_idx[char_id]] != 0)) {
						app.gchr_add_pru_cnt[gchr_idx] = app.move_pru_cnt[char_id][app.move_pos_idx[char_id]];
						app.gchr_add_pru[gchr_idx] = 3;
						muki_chg = 1;
					}

					// Only command record 0 runs. The first element picks the call: 'F', 'D' and
					// 'U' all set a flag, and unknown codes do nothing.
					for (cnt2 = 0; cnt2 < 1; cnt2++) {
						switch ((char)app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][0]) {
						case 'E':
							efe_set (app, app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][1], app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][2], app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][3], app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][4], app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][5]);
							break;
						case 'M':
							scr_snd_req (app, app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][1], app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][2]);
							break;
						case 'F':
						case 'D':
						case 'U':
							scr_flg_set (app, app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][1], app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][2]);
							break;
						case 'H':
							scr_hensu_set (app, app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][1], app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][2]);
							break;
						case 'V':
							vib_time_set (app, app.move_cmd_para[char_id][app.move_pos_idx[char_id]][cnt2][1]);
							break;
						}
					}

					// A non-looping route that has run out is removed at once if there is no wait
					// and the character is settled at its target with no hop, bounce or spin left.
					app.move_pos_idx[char_id]++;
					if (((app.move_lop_flg[char_id] == 0) && (app.move_wait_time[char_id] == 0) && (app.move_pos_idx[char_id] >= app.move_pos_cnt[char_id]) && (app.gchr_object_x[gchr_idx] == app.gchr_x[gchr_idx]) && (app.gchr_object_y[gchr_idx] == app.gchr_y[gchr_idx]) && (app.gchr_old_z[gchr_idx] == 0) && (app.gchr_add_pru_cnt[gchr_idx] == 0) && (app.gchr_rot_add[gchr_idx] == 0))) {
						move_chr_kill (app, gchr_idx);
					}
				}
				else {
					// Past the last waypoint, looping routes restart at 0 and others are removed.
					if ((app.move_lop_flg[char_id] != 0)) {
						app.move_pos_idx[char_id] = 0;
					}
					else {
						move_chr_kill (app, gchr_idx);
					}
				}
			}
			else if (tnk_act_chk (app, gchr_idx) && muki_chg_chk (app, gchr_idx)) {
				if (app.gchr_move_type[gchr_idx] == KEY_DIR_3) {
					switch_on_chr_chk (app, gchr_idx);
				}
				else if (app.gchr_move_type[gchr_idx] == KEY_DIR_4) {
					bomb_chr_think (app, gchr_idx);
				}
				else if (app.gchr_move_type[gchr_idx] == KEY_DIR_5) {
					tbox_tmp_think (app, gchr_idx);
				}
			}
		}

		return mvst;
	}

	/// <summary>
	/// Counts down gchr_muki_chg and returns false while it is nonzero. A counter of 2 gives false,
	/// false, then true on later calls.
	/// </summary>
	bool muki_chg_chk (GameLib app, int gchr_idx)
	{
		if ((app.gchr_muki_chg[gchr_idx] != 0)) {
			app.gchr_muki_chg[gchr_idx]--;
			return false;
		}

		return true;
	}

	/// <summary>
	/// Gives the hit code one below atrWlk[1], never below 0; map_hit_get and map_toti_hanten use
	/// it to make a cell passable.
	/// </summary>
	int move_ok_hit_get (GameLib app)
	{
		int n = app.atrWlk[1] - 1;
		if (n < 0) {
			n = 0;
		}

		return n;
	}

	/// <summary>
	/// True when hit lies in [atrWlkStiStart, atrWlk[KEY_DIR_9]). Otherwise the test is retried
	/// with map_hit_base, the raw cell code saved by map_data_get before any ex-data override.
	/// </summary>
	public bool toti_kaidan_chk (GameLib app, int hit)
	{
		bool ret = false;
		if (hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9]) {
			ret = true;
		}
		else if (hit != app.map_hit_base) {
			hit = app.map_hit_base;
			if (hit >= app.atrWlkStiStart && hit < app.atrWlk[KEY_DIR_9]) {
				ret = true;
			}
		}

		return ret;
	}

	/// <summary>
	/// Reads the hit code of cell (mx, my). Out-of-range cells return atrWlk[1] and leave
	/// map_hit_base and map_hit_umi untouched.
	/// </summary>
	public int map_data_get (GameLib app, int mx, int my)
	{
		int hit;
		if (mx < 0 || my < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
			hit = app.atrWlk[1];
			return hit;
		}

		// Only the low 12 bits are the hit code. map_hit_umi marks codes above atrWlk[1] and up to
		// atrWlk[3] when atrWlkCnt[3] is positive.
		hit = app.map_data[mx][my] & 4095;
		app.map_hit_base = hit;
		app.map_hit_umi = 0;
		if (app.atrWlkCnt[3] > 0 && hit > app.atrWlk[1] && hit <= app.atrWlk[3]) {
			app.map_hit_umi = 1;
		}

		// Codes below atrWlk[1], or those marked by map_hit_umi, take the ex-data hit code
		// instead, unless the ex-data low byte is 255.
		if (hit < app.atrWlk[1] || app.map_hit_umi != 0) {
			if ((app.map_ex_data[mx][my] & 255) != 255) {
				hit = app.map_ex_data_hit[mx][my] & 4095;
			}
		}

		return hit;
	}

	/// <summary>
	/// Other characters get the map code as is. For the player, kotei_flo_chk can force the
	/// passable code, and the scr_flg[KEY_DIR_23] state decides how the code is remapped.
	/// </summary>
	public int map_hit_get (GameLib app, int gchr_idx, int mx, int my, int mode = 0)
	{
		int hit = map_data_get (app, mx, my);
		if (gchr_idx == app.plyIdx) {
			if (kotei_flo_chk (app, mx, my) != 0) {
				hit = move_ok_hit_get (app);
			}

			// With mode nonzero or scr_flg[KEY_DIR_23] at 0, kakoi_wlk_chk decides: -1 keeps the
			// code, nonzero makes it passable, and 0 gives atrWlk[1].
			if ((mode != 0) || (app.scr_flg[KEY_DIR_23] == 0)) {
				int wlk = kakoi_wlk_chk (app, mx, my);
				if (wlk != -1) {
					if (wlk != 0) {
						hit = move_ok_hit_get (app);
					}
					else {
						hit = app.atrWlk[1];
					}
				}
			}
			else if (app.ship_chk_cancel == 0) {
				if (app.scr_flg[KEY_DIR_23] == 2) {
					hit = move_ok_hit_get (app);
				}
				else if (app.scr_flg[KEY_DIR_23] == 5) {
					int typ = app.map_data_put[mx][my] & 65535;
					if ((hit >= app.atrWlk[KEY_DIR_7] && hit <= app.atrWlk[3]) || (hit >= app.atrWlk[8] && hit <= app.atrWlk[KEY_DIR_5]) || (typ == 128)) {
						hit = move_ok_hit_get (app);
					}
				}
				else if ((hit >= app.atrWlk[KEY_DIR_7] && hit <= app.atrWlk[3])) {
					hit = move_ok_hit_get (app);
				}
				else if (app.map_hit_umi != 0 && hit > app.atrWlk[3] && hit <= app.atrWlk[KEY_DIR_5]) {
					hit = map_toti_hanten (app, hit);
				}
				else if (hit < app.atrWlk[1] || hit > app.atrWlk[1] && app.map_hit_umi == 0) {
					hit = app.atrWlk[1];
				}
			}
		}

		return hit;
	}

	/// <summary>
	/// Finds the first threshold in the chain that hit does not exceed and whose atrWlkCnt is
	/// positive, then returns the bound of its partner range. For example, a code up to atrWlk[8]
	/// becomes atrWlk[9], and one up to atrWlk[9] becomes atrWlk[8]. The first range becomes
	/// passable, and a code that matches nothing is returned unchanged.
	/// </summary>
	int map_toti_hanten (GameLib app, int hit)
	{
		if ((hit <= app.atrWlk[KEY_DIR_8]) && app.atrWlkCnt[KEY_DIR_8] > 0) {
			hit = move_ok_hit_get (app);
		}
		else if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0) {
			hit = app.atrWlk[9];
		}
		else if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0) {
			hit = app.atrWlk[8];
		}
		else if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0) {
			hit = app.atrWlk[11];
		}
		else if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0) {
			hit = app.atrWlk[10];
		}
		else if (hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP] > 0) {
			hit = app.atrWlk[KEY_DIR_5];
		}
		else if (hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0) {
			hit = app.atrWlk[KEY_DIR_4];
		}
		else if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0) {
			hit = app.atrWlk[KEY_DIR_3];
		}
		else if (hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0) {
			hit = app.atrWlk[KEY_DIR_2];
		}
		else if (hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0) {
			hit = app.atrWlk[KEY_DIR_1];
		}
		else if (hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0) {
			hit = app.atrWlk[14];
		}
		else if (hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0) {
			hit = app.atrWlk[KEY_DIR_SC_DN];
		}
		else if (hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0) {
			hit = app.atrWlk[KEY_DIR_SC_UP];
		}

		return hit;
	}

	int ship_oriru_chk (GameLib app)
	{
		// While ship_chk_cancel is 1, any map_hit_get call skips the scr_flg[KEY_DIR_23] remap for
		// the player; it is reset before returning.
		app.ship_chk_cancel = 1;
		int kekka = 0;
		int ply_idx = app.plyIdx;
		// Tests the cell 60 units ahead of the player's facing. The result is 1 when that cell
		// passes land_hit_chk, holds no character or only one of char type 11 or image KEY_DIR_29,
		// and its placed type is outside 59 to 59.
		int pos_x = muki_pos_get (app, 0, app.gchr_x[ply_idx], app.gchr_muki[ply_idx], 60);
		int pos_y = muki_pos_get (app, 1, app.gchr_y[ply_idx], app.gchr_muki[ply_idx], 60);
		if (land_hit_chk (app, ply_idx, pos_x, pos_y) != 0) {
			int idx = chr_idx_search (app, ply_idx, (short)pos_x, (short)pos_y, 1);
			if (idx < 0 || app.gchr_char_type[idx] == 11 || app.gchr_image_num[idx] == KEY_DIR_29) {
				int typ;
				int[,] tbl = new int [,] { { 0, 59, 59 } };
				kekka = 1;
				typ = app.map_data_put[pos_x / 60][pos_y / 60] & 65535;
				for (idx = 0; idx < tbl.GetLength (0); idx++) {
					if (tbl[idx, 0] == 0 && typ >= tbl[idx, 1] && typ <= tbl[idx, 2]) {
						kekka = 0;
						break;
					}
				}
			}
		}

		app.ship_chk_cancel = 0;
		return kekka;
	}

	int airship_oriru_chk (GameLib app, int mode)
	{
		int kekka = 0;
		short x;
		short y;
		int hit, row, m, n;
		sbyte muki;
		int[,] tbl = new int [,] { { 0, KEY_DIR_2, KEY_DIR_21 }, { 0, KEY_DIR_ANA_ALL4, KEY_DIR_ANA_ALL4 }, { 0, 75, 101 }, { 0, 112, 112 }, { 0, 114, 115 }, { 0, 117, 117 }, { 0, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX }, { 0, 122, 123 }, { 0, 125, 125 }, { 1, KEY_DIR_21, KEY_DIR_22 } };
		// scr_flg[KEY_DIR_23] is zeroed only around land_hit_chk and restored right after, so the
		// land test runs without that state.
		muki = app.scr_flg[KEY_DIR_23];
		app.scr_flg[KEY_DIR_23] = 0;
		x = app.gchr_x[app.plyIdx];
		y = app.gchr_y[app.plyIdx];
		if (mode == 2) {
			// Mode 2 snaps the player's centre to the 60-unit grid; for example, x 100 and width
			// 40 give (100 + 20) / 60 * 60 = 120.
			x = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
			y = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
		}

		hit = land_hit_chk (app, app.plyIdx, x, y);
		app.scr_flg[KEY_DIR_23] = muki;
		// Landing needs land, no character hit and no talk target. The placed type must then match
		// a row tagged 0, and the ex data must be -1 or fall in a row tagged 1.
		if (hit != 0 && chr_hit_chk2 (app, app.plyIdx, x, y) == -1 && talk_chk (app, app.plyIdx, x, y, app.gchr_move_muki[app.plyIdx], 0) == -1) {
			m = x / 60;
			n = y / 60;
			hit = app.map_data_put[m][n] & 65535;
			row = 0;
			for (; row < tbl.GetLength (0); row++) {
				// Rows tagged 0 are tested against the placed object type and rows tagged 1
				// against ex data. row is set to -1 to mark a match.
				if (tbl[row, 0] == 0 && hit >= tbl[row, 1] && hit <= tbl[row, 2]) {
					row = -1;
					break;
				}
			}

			if (row == -1) {
				hit = app.map_ex_data[m][n];
				row = 0;
				for (; row < tbl.GetLength (0); row++) {
					if (hit == -1 || (tbl[row, 0] == 1 && hit >= tbl[row, 1] && hit <= tbl[row, 2])) {
						row = -1;
						break;
					}
				}

				if (row == -1) {
					kekka = 1;
				}
			}
		}

		return kekka;
	}

	/// <summary>
	/// Runs the same land, character, talk and two-table checks as airship_oriru_chk with the same
	/// table, returning 1 when all pass.
	/// </summary>
	int rikka_oriru_chk (GameLib app, int mode)
	{
		int kekka = 0;
		short x;
		short y;
		int hit, row, typ, m, n;
		sbyte muki;
		int[,] tbl = new int [,] { { 0, KEY_DIR_2, KEY_DIR_21 }, { 0, KEY_DIR_ANA_ALL4, KEY_DIR_ANA_ALL4 }, { 0, 75, 101 }, { 0, 112, 112 }, { 0, 114, 115 }, { 0, 117, 117 }, { 0, KEY_ALL_WORK_IDX, KEY_ALL_WORK_IDX }, { 0, 122, 123 }, { 0, 125, 125 }, { 1, KEY_DIR_21, KEY_DIR_22 } };
		muki = app.scr_flg[KEY_DIR_23];
		app.scr_flg[KEY_DIR_23] = 0;
		x = app.gchr_x[app.plyIdx];
		y = app.gchr_y[app.plyIdx];
		if (mode == 2) {
			x = (short)((app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
			y = (short)((app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
		}

		hit = land_hit_chk (app, app.plyIdx, x, y);
		app.scr_flg[KEY_DIR_23] = muki;
		if (hit != 0 && chr_hit_chk2 (app, app.plyIdx, x, y) == -1 && talk_chk (app, app.plyIdx, x, y, app.gchr_move_muki[app.plyIdx], 0) == -1) {
			m = x / 60;
			n = y / 60;
			typ = app.map_data_put[m][n] & 65535;
			row = 0;
			for (; row < tbl.GetLength (0); row++) {
				if (tbl[row, 0] == 0 && typ >= tbl[row, 1] && typ <= tbl[row, 2]) {
					row = -1;
					break;
				}
			}

			if (row == -1) {
				typ = app.map_ex_data[m][n];
				row = 0;
				for (; row < tbl.GetLength (0); row++) {
					if (typ == -1 || (tbl[row, 0] == 1 && typ >= tbl[row, 1] && typ <= tbl[row, 2])) {
						row = -1;
						break;
					}
				}

				if (row == -1) {
					kekka = 1;
				}
			}
		}

		return kekka;
	}

	int airship_typ_get (GameLib app)
	{
		// Always returns type 2, whatever app holds.
		int typ = 2;
		return typ;
	}

	void kakoi_init (GameLib app)
	{
		// Empties the list that kakoi_req fills.
		app.kakoi_cnt = 0;
	}

	void kakoi_req (GameLib app, int gchr_idx)
	{
		// Appends gchr_idx at position kakoi_cnt and advances the count, so entries keep their
		// call order.
		int slot = app.kakoi_cnt;
		app.kakoi_num[slot] = gchr_idx;
		app.kakoi_cnt++;
	}
}
