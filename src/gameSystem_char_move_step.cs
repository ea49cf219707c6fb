/*
 * Moves characters one step at a time toward their target positions, tests whether map cells and
 * other characters allow a position, and sets up player actions such as carrying, throwing and
 * event moves. gctrl_gchr_move_add keeps the player in 16.16 fixed point (ply_fmov_x/y) and other
 * characters in whole units. When the player arrives while a direction is still held, it picks the
 * next grid-aligned target and tests it with talk_chk, map_fal_chk and mov_hit_chk before
 * committing. chr_nuru_move_chk walks the probe rows of nuru_chk_tbl and uses land_hit_chk for
 * terrain and squ_hit_chk for character overlap; presence_chk applies the same pair to the cell
 * ahead. ply_act_chk picks an action code and ply_act_init stores that action's state in shared
 * app fields and the flag word scr_hensu[4000].
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Probe points per direction, taken from nuru_chk_tbl_base when a map starts.
	/// </summary>
	short[][][] nuru_chk_tbl = nuru_chk_tbl_base;

	/// <summary>
	/// All four corners per straight facing (0 right, 1 up, 2 left, 3 down), leading edge first.
	/// Corner codes: 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right.
	/// </summary>
	private sbyte[][] move_point_tbl2 = {
		new sbyte[]{ 1, 3, 0, 2 },
		new sbyte[]{ 0, 1, 2, 3 },
		new sbyte[]{ 0, 2, 1, 3 },
		new sbyte[]{ 2, 3, 0, 1 },
	};

	/* 投げる距離 (マス) を重さ % 10 別に: 失われた、どれも 1 マス */
	private sbyte[] ply_act_kyori_tbl = fill_tbl(10, (sbyte)1);

/// <summary>
/// Steps character num toward gchr_object_x/y. It returns 255 while still moving (or while pshChr
/// counts down its think counter), 2 on arrival with no further step, and 0 when a continuing step
/// is refused by an event, fall or talk check. With eve != -1 it skips the player fixed-point path
/// and all arrival logic. After arrival, mode 2 resnaps the player's fixed-point position, and mode
/// 1 runs the tile trigger and boots_ctrl.
/// </summary>
private int gctrl_gchr_move_add(GameLib app, int num, int mode, int eve)
{
	int rt;
	int hit;
	short mv_y;
	short mv_x;
	short sWk2;
	short sWk;
	int w_spd;
	int move_x;
	int move_y;
	int sw_spd;
	int old_plx = 0, old_ply = 0;
	int pos_sx = 0, pos_sy = 0;
	int bak_posx = 0, bak_posy = 0;

	if ((eve == -1) && (num == app.plyIdx)) {
		player_old_mov = 2;
	}

	move_x = move_y = 0;
	// Both speeds start at the whole-unit per-frame speed; sw_spd may be replaced below, and w_spd
	// becomes fixed point on the player path.
	w_spd = sw_spd = app.gchr_spd[num];

	if (eve == -1) {

		if (app.plyIdx == num) {
			app.old_speed = sw_spd;
		}

		// The sub character reuses the speed the player's own call stored just above, so it keeps
		// pace, but only when nothing locks the screen and no other character is moving. -1 means
		// no recorded speed, and then half a grid step is used: with a grid step of 15, (15)/2
		// gives 7.
		if ((app.ply_sub_num == num) && Scr_lock_chk(app) == false && app.move_chr_cnt == 0 && (app.scr_hensu[4000] & (2 | 1)) == 0) {

			if (app.old_speed != -1) {
				sw_spd = app.old_speed;
			}
			else {
				sw_spd = (60 / cel_move_cnt) / 2;
			}
		}

		if (((num < 2) && (app.ply_spd_chg[num] != 0))) {
			sw_spd = app.ply_spd_chg[num];
		}
	}

	rt = 2;

	// The pushed character spends this frame counting down its think counter instead of moving.
	if ((app.pshChr == num) && (app.gchr_think_cnt[num] != 0)) {
		app.gchr_think_cnt[num]--;
		return (255);
	}

	// sWk and mv_x become absolute x and y distances below, while sWk2 and mv_y keep the signs
	// that are restored afterwards.
	sWk = sWk2 = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
	mv_y = mv_x = (short)(app.gchr_object_y[num] - app.gchr_y[num]);

	if (sWk < 0) {
		sWk *= -1;
	}
	if (mv_x < 0) {
		mv_x *= -1;
	}

	// The player position lives in ply_fmov_x/y as whole units times 65536, so a target x of 120
	// becomes 7864320.
	if (num == app.plyIdx && eve == -1) {
		int pos_ox;
		int pos_oy;
		int add_x;
		int add_y;

		pos_ox = app.gchr_object_x[num] * 65536;
		pos_oy = app.gchr_object_y[num] * 65536;
		old_plx = app.ply_fmov_x[num];
		old_ply = app.ply_fmov_y[num];
		add_x = pos_sx = pos_ox - app.ply_fmov_x[num];
		add_y = pos_sy = pos_oy - app.ply_fmov_y[num];
		if (app.ply_fmov_spd[num] != 0) {
			w_spd = app.ply_fmov_spd[num];
		}
		else {
			w_spd = sw_spd * 65536;
		}

		// Diagonal steps (both deltas nonzero) are scaled by 49152/_KEY_DIR_2 with a floor of
		// 49152. The product needs a long: a speed of 4 units is 262144, and 262144 × 49152 is
		// about 1.29e10, beyond int range.
		if ((app.chg_key_flg == 0) && !((app.ply_efe_num >= 3) && (app.ply_efe_num <= 5) && (app.ply_efe_cnt >= 0))) {
			if ((pos_sx != 0) && (pos_sy != 0)) {
				long mwk;
				int wk = 49152;

				mwk = w_spd;
				mwk *= wk;
				mwk /= _KEY_DIR_2;

				w_spd = (int)mwk;
				if (w_spd < wk) {
					w_spd = wk;
				}

				app.ply_buf_chk = 0;
			}
		}

		// move_x/move_y are full-speed steps added to ply_fmov unclamped, so ply_fmov can pass the
		// target. gchr_x/y instead come from old_plx/old_ply plus the clamped add_x/add_y, which
		// stop exactly on it.
		if (pos_sx > 0) {
			move_x = w_spd;
		}
		else if (pos_sx < 0) {
			move_x = (w_spd * -1);
		}

		if (pos_sy > 0) {
			move_y = w_spd;
		}
		else if (pos_sy < 0) {
			move_y = (w_spd * -1);
		}

		app.ply_fmov_x[num] += move_x;
		app.ply_fmov_y[num] += move_y;

		if (add_x < 0) {
			add_x *= -1;
		}
		if (add_y < 0) {
			add_y *= -1;
		}

		// Clamping the magnitude to w_spd and then restoring the sign matches ply_mov_add_get: a
		// remaining -20000 with speed 65536 stays -20000.
		if (add_x > w_spd) {
			add_x = w_spd;
		}
		if (add_y > w_spd) {
			add_y = w_spd;
		}

		if (pos_sx < 0) {
			add_x *= -1;
		}
		if (pos_sy < 0) {
			add_y *= -1;
		}

		old_plx += add_x;
		old_ply += add_y;
		app.gchr_x[num] = (short)(old_plx / 65536);
		app.gchr_y[num] = (short)(old_ply / 65536);

		// While the clamped position is short of the target, the tile under the player is checked
		// with talk_chk mode 3. A result in (atrWlk[3], atrWlk[5]] without spike_chk triggers
		// srip_spc_key_set.
		if ((old_plx != pos_ox) || (old_ply != pos_oy)) {

			shared_data.sys_window_flg |= KEY_DIR_2;
			rt = 255;

			if (app.atrWlk[5] > 0) {
				hit = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);

				if ((hit > app.atrWlk[3]) && (hit <= app.atrWlk[5]) && spike_chk(app) == false) {
					srip_spc_key_set(app);
				}
			}
		}
		else {

			// Mode 2 drops any overshoot kept in ply_fmov by resnapping it to the reached whole
			// position.
			if (mode == 2) {
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
			}

			if (app.chg_key_flg != 0) {
				app.chg_key_flgw = -1;
			}
		}
	}
	else {
		// Non-player or event moves clamp each axis to sw_spd and restore the sign: dx -7 at speed
		// 3 becomes 7, then 3, then -3.
		if (sWk > sw_spd) {
			sWk = (short)sw_spd;
		}

		if (mv_x > sw_spd) {
			mv_x = (short)sw_spd;
		}

		if (sWk2 < 0) {
			sWk *= -1;
		}

		if (mv_y < 0) {
			mv_x *= -1;
		}

		app.gchr_x[num] += sWk;
		app.gchr_y[num] += mv_x;

		if ((app.gchr_x[num] != app.gchr_object_x[num]) || (app.gchr_y[num] != app.gchr_object_y[num])) {

			// Clearing old_speed makes the next sub call that finds no recorded speed fall back to
			// the default half grid step.
			if (num == app.ply_sub_num && eve == -1) {
				app.old_speed = -1;
			}
			rt = 255;
		}

		// The two player slots keep their fixed-point mirror equal to the whole position so a
		// later player-path call starts from it.
		if (num < 2) {
			app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
		}
	}

	if (eve != -1) {
		return (rt);
	}

	// Arrival handling: bit 0x04 of player_walk_end_flg marks the stop, and it is cleared again if
	// the walk continues into a new cell.
	if (rt == 2) {
		if ((num == app.ply_sub_num) && (app.move_masu_flg == 2)) {
			player_main_sub(app, app.ply_sub_num);
		}

		if (num == app.plyIdx) {

			app.player_walk_end_flg |= 0x04;

			if ((app.scr_hensu[304] == 0) && (Scr_lock_chk(app) == false) && (app.scr_msg_wait == 0)) {
				app.dmg_yuka_chk = 1;
			}
			// The two positions differ only when the last unclamped step passed the target,
			// meaning speed was left over. Only then is a continuation into the next cell
			// considered.
			if ((old_plx != app.ply_fmov_x[num]) || (old_ply != app.ply_fmov_y[num])) {
				int chkspos = -1;

				// Direction comes from live joy input when sys_save[KEY_DIR_14] > 1 or a move bit
				// is held, and a queued next position is cancelled. Otherwise it comes from
				// ply_next_pos_key_get. If the SYS_KEY_BUTTON_MOVE_END flag is set, chkspos stays
				// -1 and nothing continues.
				if ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) == 0) {
					if ((app.sys_save[KEY_DIR_14] > 1) || ((app.joy & (long)DEF_KEY_MOVE) != 0)) {
						chkspos = key_vect_get(app.joy);

						if ((app.ply_next_pos_x != -1) || (app.ply_next_pos_y != -1)) {
							ply_next_pos_init(app);
						}
					}
					else {
						chkspos = key_vect_get(ply_next_pos_key_get(app));
					}
				}

				// The walk continues only when the input matches the current facing; a turn stops
				// the player on this cell.
				if (chkspos == (int)app.ply_fmov_muki[num]) {
					int move_px;
					int move_py;
					int btalk;
					bool ats_hit;
					int bak_plx, bak_oly;

					// move_px/py is the position one step further on, and bak_plx/bak_oly is the
					// current position; both are in whole units. Each is snapped to the
					// 60/cel_move_cnt grid, rounding up when moving in a positive direction and
					// down when moving in a negative one.
					bak_plx = bak_posx = app.ply_fmov_x[num];
					if (move_x != 0) {
						bak_posx += move_x;
						move_px = bak_posx / 65536;
					}
					else {
						move_px = bak_posx / 65536;
					}

					bak_plx /= 65536;

					// With a grid step of 15, a forward value of 47 rounds up to (47+14)/15*15 =
					// 60, while moving left it rounds down to 45.
					if (pos_sx > 0) {
						move_px = ((move_px + ((60 / cel_move_cnt) - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
						bak_plx = ((bak_plx + ((60 / cel_move_cnt) - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
					}
					else if (pos_sx < 0) {
						move_px = (move_px / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
						bak_plx = (bak_plx / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
					}

					bak_oly = bak_posy = app.ply_fmov_y[num];
					if (move_y != 0) {
						bak_posy += move_y;
						move_py = bak_posy / 65536;
					}
					else {
						move_py = bak_posy / 65536;
					}

					bak_oly /= 65536;

					if (pos_sy > 0) {
						move_py = ((move_py + ((60 / cel_move_cnt) - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
						bak_oly = ((bak_oly + ((60 / cel_move_cnt) - 1)) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
					}
					else if (pos_sy < 0) {
						move_py = (move_py / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
						bak_oly = (bak_oly / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
					}

					// A character found by talk_chk mode 0 at the next cell blocks the step if its
					// move type is KEY_DIR_2 or its event starts via Scr_event_go_chk_sub. With
					// none found, bk_talk_id takes -1 and makParCnt resets.
					ats_hit = false;
					btalk = talk_chk(app, num, (short)move_px, (short)move_py, (sbyte)chkspos, 0);
					if (btalk != -1) {
						if (app.gchr_move_type[btalk] == KEY_DIR_2) {
							ats_hit = true;
						}
						else {
							ats_hit = Scr_event_go_chk_sub(app, (short)btalk, 1);
						}
					}
					else {
						app.bk_talk_id = btalk;
						app.makParCnt = 0;
					}

					// Next, a nonzero map_fal_chk blocks the step. So does a talk_chk mode 99
					// result in 0..atrWlk[3] when atrWlk[3] is positive.
					if (!ats_hit) {
						long crack;

						crack = map_fal_chk(app, num);

						if (crack != 0) {
							ats_hit = true;
						}
						else {
							btalk = talk_chk(app, num, (short)move_px, (short)move_py, (sbyte)chkspos, 99);
							if ((btalk >= 0) && (app.atrWlk[3] > 0) && (btalk <= app.atrWlk[3])) {
								ats_hit = true;
							}
						}
					}

					if (ats_hit == false) {
						// A mov_hit_chk result counts as walkable only when it is below atrWlk[1]
						// with bit 8192 clear.
						hit = mov_hit_chk(app, num, (short)move_px, (short)move_py, app.ply_fmov_muki[num], 0);

						// For a facing with bit 4 set, the cell at the first nuru_chk_tbl probe of
						// that facing must also be walkable. A blocked result is forced to 8192 so
						// the test below fails.
						if (((app.ply_fmov_muki[num] & 4) != 0) && (hit < app.atrWlk[1]) && ((hit & 8192) == 0)) {
							sbyte muki_wk = app.ply_fmov_muki[num];
							int move_pwkx, move_pwky;

							move_pwkx = ((app.gchr_x[num] + nuru_chk_tbl[muki_wk][0][0]) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
							move_pwky = ((app.gchr_y[num] + nuru_chk_tbl[muki_wk][0][1]) / (60 / cel_move_cnt)) * (60 / cel_move_cnt);
							hit = mov_hit_chk(app, num, (short)move_pwkx, (short)move_pwky, muki_wk, 0);

							if (hit >= app.atrWlk[1]) {
								hit = 8192;
							}
						}

						if ((hit < app.atrWlk[1]) && ((hit & 8192) == 0)) {

							// The continuation is committed if the screen is locked, or if no
							// skill button is active, old_select_out_flg is 0, and player slot 1
							// is not pressing joyTrg bits 0x0C000000. Committing sets the snapped
							// current cell as the new target and keeps rt at 255.
							if (Scr_lock_chk(app) || ((app.ply_nor_skill_button == 0) && (old_select_out_flg == 0) && (app.plyIdx != 1 || (app.joyTrg & 0x0C000000L) == 0))) {
								app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
								app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);

								app.gchr_object_x[num] = (short)bak_plx;
								app.gchr_object_y[num] = (short)bak_oly;

								app.player_walk_end_flg &= ~0x04;

								shared_data.sys_window_flg |= KEY_DIR_2;
								rt = 255;

								if (app.atrWlk[5] > 0) {
									hit = talk_chk(app, num, (short)move_px, (short)move_py, app.ply_fmov_muki[num], 3);

									if ((hit > app.atrWlk[3]) && (hit <= app.atrWlk[5]) && spike_chk(app) == false) {
										srip_spc_key_set(app);
									}
								}

								boots_ctrl(app);
							}
						}
					}
					else {
						// rt 0 tells the caller the step was refused by an event, fall or talk
						// check rather than by terrain.
						rt = 0;
					}
				}
			}

			// When stopping, the fixed-point position is resynced to the whole position; mode 1
			// then runs the tile trigger and boots_ctrl.
			if (rt != 255) {
				app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = app.gchr_y[num] * 65536;

				if (mode == 1) {
					if (app.atrWlk[5] > 0) {
						hit = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.ply_fmov_muki[num], 3);

						if ((hit > app.atrWlk[3]) && (hit <= app.atrWlk[5]) && (spike_chk(app) == false)) {
							srip_spc_key_set(app);
						}
					}

					boots_ctrl(app);
				}
			}
		}
		else if ((app.gchr_char_type[num] == 4) && ((app.gchr_flg[num] & 0x02000000) != 0)) {
			hit = hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);

			if (hit >= app.atrWlk[5]) {
				app.gchr_move_type[num] = 1;
				app.gchr_hp[num] = 0;
				app.gchr_flg[num] &= ~(0x02000000 | 0x80);
			}
		}
	}

	// The player's speed and facing are recorded in chr_ind_spd/muki while moving with both bits
	// 0x80 and 2 of scr_hensu[4000] set.
	if ((rt == 255) && (num == app.plyIdx) && ((app.scr_hensu[4000] & (0x80 | 2)) == (0x80 | 2))) {
		app.chr_ind_spd = sw_spd;
		app.chr_ind_muki = app.ply_fmov_muki[num];
	}

	if (app.gchr_move_type[num] == 0 && num == app.plyIdx) {
		app.ply_buf_chk = 0;
	}

	return (rt);
}

/// <summary>
/// Decides whether a blocked player can slide past an obstacle. It returns 0 for no slide, 1 when a
/// probe group succeeds, and 2 when the first probe found a type 1 character with image 1 that
/// passes char_atr_chk. Only char_type 0 gets past the early exits.
/// </summary>
private int chr_nuru_move_chk(GameLib app, int num, int vec, int speed)
{
	int rt;
	int uw, vw;
	int idx;
	int hdg_hit;

	if ((app.sys_save[KEY_DIR_14] == 0) && (app.ply_next_pos_x != -1)) {
		return (0);
	}

	if ((app.gchr_char_type[num] != 0) || ((app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0) || app.worpWalkOld > 0) {
		return (0);
	}

	if (app.gchr_char_type[num] == 0) {
		if ((app.ply_fal_flg >= 2) || ((app.scr_hensu[4000] & 0x80) != 0)) {
			return (0);
		}
	}

	if ((app.gchr_flg[num] & 0x40000) != 0) {
		return (0);
	}

	rt = 0;
	app.nuru_vec = 0;
	hdg_hit = 0;

	// Fast movers (over one grid step per frame) start at probe row 0, others at row 2; land and
	// character checks run only for rows after 0.
	if (speed > (60 / cel_move_cnt)) {
		idx = 0;
	}
	else {
		idx = 2;
	}

	// Rows of nuru_chk_tbl[vec] are {dx, dy, slide vector}. A row whose dx is -1 is a marker: dy
	// -2 accepts or rejects the group through mov_hit_chk, dy -1 ends the table, and any other dy
	// moves on to the next group.
	for (;;) {

		if (hdg_hit == 0) {
			// Each probe is the character position plus the row offset, snapped down to the grid;
			// the row's slide vector goes to nuru_vec.
			uw = app.nuru_xw = (short)(((app.gchr_x[num] + nuru_chk_tbl[vec][idx][0]) / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
			vw = app.nuru_yw = (short)(((app.gchr_y[num] + nuru_chk_tbl[vec][idx][1]) / (60 / cel_move_cnt)) * (60 / cel_move_cnt));
			app.nuru_vec = nuru_chk_tbl[vec][idx][2];

			if (idx > 0) {
				if (app.gchr_move_muki[num] <= 3) {
					uw = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], 60 / cel_move_cnt);
					vw = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], 60 / cel_move_cnt);
				}

				// Walkable ground with no overlapping character and no warp hit means the path is
				// free, so no slide is needed and 0 is returned.
				if (land_hit_chk(app, num, uw, vw) != 0) {
					hdg_hit = squ_hit_chk(app, num, uw, vw, 0);

					if ((hdg_hit == -1) && (gctrl_ex_worp_hit_chk(app, num, (short)uw, (short)vw) == 0)) {
						return (0);
					}

					if (hdg_hit >= 0) {

						if ((app.gchr_char_type[hdg_hit] == 4) || app.scr_flg[KEY_DIR_1] != 0) {
							return (0);
						}

						sbyte id = app.gchr_image_num[hdg_hit];

						// An overlapping character other than image 1 is ignored by resetting
						// hdg_hit, so the next probe is still evaluated.
						if (id == 1) {
							if ((app.gchr_char_type[num] == 0) && (app.gchr_char_type[hdg_hit] == 1) && char_atr_chk(app, app.plyIdx, app.nuru_vec, hdg_hit)) {
								return (2);
							}

							return (0);
						}
						else {
							hdg_hit = 0;
						}
					}
				}
			}
		}

		idx++;

		// After each row, a marker row ends the current probe group; ordinary rows keep scanning
		// while hdg_hit stays 0.
		if ((nuru_chk_tbl[vec][idx][0] == -1)) {

			if (nuru_chk_tbl[vec][idx][1] == -2) {
				if (hdg_hit == 0) {
					hdg_hit = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0);
				}

				// A failed group skips the marker's following row and starts the next group with
				// hdg_hit reset.
				if ((hdg_hit < 0) || (hdg_hit >= app.atrWlk[1]) || ((hdg_hit & 8192) != 0)) {
					idx += 1;
					hdg_hit = 0;
					continue;
				}
				else {
					rt = 1;
					break;
				}
			}

			if (hdg_hit < 0) {
				rt = 1;
				break;
			}

			if (nuru_chk_tbl[vec][idx][1] == -1) {
				break;
			}

			idx += 1;
			hdg_hit = 0;
		}
	}

	return (rt);
}

/// <summary>
/// Returns the highest-index character whose box overlaps num's box placed at (x,y), or -1 if none
/// does, since the loop then leaves i at -1. num's box is shrunk by one unit on each side: size 40
/// at x 100 tests 101..138. Self, the acting, sub and type 14 characters are skipped, as are
/// characters off-area, dead or flagged KEY_DIR_18.
/// </summary>
private int squ_hit_chk(GameLib app, int num, int x, int y, int mod)
{
	int i;
	int wx, wy;
	int cx3, cy3;
	int w1, w2, w3, w4;
	int dwk = -1;
	int ctrl_check;

	wx = x + (app.gchr_atr_size_x[num] - 2);
	wy = y + (app.gchr_atr_size_y[num] - 2);

	x++;
	y++;

	ctrl_check = 0;
	if ((num == app.plyIdx) && ((app.scr_hensu[4000] & KEY_DIR_SC_UP) != 0)) {
		ctrl_check = 1;
	}

	app.squ_hit_cnt = 0;

	for (i = (app.eveChrCnt - 1); i >= 0; i--) {

		if ((i == num) || (i == app.ply_act_num) || (i == app.ply_sub_num) || (app.gchr_char_type[i] == 14)) {
			continue;
		}

		cx3 = wx;
		cy3 = wy;

		if ((chk_scr_area(app, i, (int)app.gchr_x[i], (int)app.gchr_y[i], 0, 0) == false) || (gchr_chk_life(app, i) == false) || ((app.gchr_flg[i] & KEY_DIR_18) != 0)) {
			continue;
		}

		// Mode 0 also ignores types 2, 9, 11 and KEY_DIR_SC_UP. Other modes test those types with
		// a full 60×60 box instead of their own size.
		if ((mod == 0) && ((app.gchr_char_type[i] == 2) || (app.gchr_char_type[i] == 9) || (app.gchr_char_type[i] == 11) || (app.gchr_char_type[i] == KEY_DIR_SC_UP))) {
			continue;
		}

		w1 = app.gchr_x[i];
		w2 = app.gchr_y[i];

		if ((app.gchr_char_type[i] == 2) || (app.gchr_char_type[i] == 9) || (app.gchr_char_type[i] == 11) || (app.gchr_char_type[i] == KEY_DIR_SC_UP)) {
			w3 = app.gchr_x[i] + (60 - 1);
			w4 = app.gchr_y[i] + (60 - 1);
		}
		else {
			w3 = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
			w4 = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);
		}

		if ((x <= w3) && (cx3 >= w1) && (y <= w4) && (cy3 >= w2)) {

			// Mode 2 counts every overlap in squ_hit_cnt and returns the first one found; the
			// other modes stop at the first overlap.
			if (mod == 2) {
				if (app.squ_hit_cnt == 0) {
					dwk = i;
				}

				app.squ_hit_cnt++;
			}
			else {
				break;
			}
		}
	}

	if (mod == 2) {
		i = dwk;
	}

	return (i);
}

/// <summary>
/// Returns 1 when all four corners of num's box placed at (x,y) are walkable and no corner hits a
/// stair cell. It returns 0 otherwise, including any corner off the map or below zero. Corners are
/// visited leading edge first for the current facing, and each is mapped to a 60-unit cell: size 60
/// at x 119 puts the right corner (178) in cell 2 and the left in cell 1.
/// </summary>
private int land_hit_chk(GameLib app, int num, int x, int y)
{
	int hc, cnt;
	int wx1, wx3;
	int wpx, wpy;
	int chk_hit, mx, my;
	int hf_w, hf_h;
	int muki_wk;
	int chk_height;
	int bef_mapchq;

	cnt = 0;
	hf_w = app.gchr_atr_size_x[num] - 1;
	hf_h = app.gchr_atr_size_y[num] - 1;
	muki_wk = app.gchr_muki[num] & 3;

	for (hc = 0; hc < 4; hc++) {
		wpx = x;
		wpy = y;
		// wx1/wx3 track the same corner at the character's current position so the cell it stands
		// on can be compared with the target.
		wx1 = app.gchr_x[num];
		wx3 = app.gchr_y[num];

		switch (move_point_tbl2[muki_wk][hc]) {
		case 1:
			wpx += hf_w;
			wx1 += hf_w;
			break;

		case 2:
			wpy += hf_h;
			wx3 += hf_h;
			break;

		case 3:
			wpx += hf_w;
			wpy += hf_h;
			wx1 += hf_w;
			wx3 += hf_h;
			break;
		}

		mx = ((wpx) / 60);
		my = ((wpy) / 60);

		if ((wpx < 0) || (wpy < 0) || ((map_over_chk(app, num, mx, my)) == true)) {
			chk_hit = app.atrWlk[1];
			break;
		}

		chk_hit = map_hit_get(app, num, mx, my, 0);
		chk_height = (app.map_dat_height[mx][my] & KEY_DIR_1);
		bef_mapchq =  map_hit_get(app, num, wx1 / 60, wx3 / 60, 0);

		// Moving from a cell at or above atrWlk[KEY_DIR_9] into another such cell is allowed only
		// when the target height equals the height stored for that corner.
		if (bef_mapchq >= app.atrWlk[KEY_DIR_9]) {
			if (chk_hit >= app.atrWlk[KEY_DIR_9] && chk_height != app.gchr_height[num][(int)move_point_tbl2[muki_wk][hc]]) {
				chk_hit = app.atrWlk[1];
				break;
			}
		}

		// Low cells with partial-shape codes are passed to hedge, L or block tests by code range.
		// A negative result means the corner misses the solid part and counts as free.
		if (chk_hit > app.atrWlk[KEY_DIR_8] && chk_height < KEY_DIR_1) {
			if (chk_hit <= app.atrWlk[11]) {
				if (hedge_hit_chk(app, chk_hit, move_point_tbl2[muki_wk][hc], wx1, wx3, wpx, wpy, mx, my) < 0) {
					chk_hit = 0;
				}
			}
			else if (chk_hit <= app.atrWlk[KEY_DIR_1]) {
				if (L_hit_chk(app, chk_hit, move_point_tbl2[muki_wk][hc], wx1, wx3, wpx, wpy, mx, my) < 0) {
					chk_hit = 0;
				}
			}
			else if (chk_hit <= app.atrWlk[KEY_DIR_5]) {
				if (blk_hit_chk(app, chk_hit, move_point_tbl2[muki_wk][hc], x, y, hf_w, hf_h, mx, my) < 0) {
					chk_hit = 0;
				}
			}
		}
		else if (chk_height >= KEY_DIR_1) {
			if (toti_kaidan_chk(app, chk_hit) == true) {
				cnt = 1;
			}
		}

		if (chk_hit >= app.atrWlk[1]) {
			break;
		}
	}

	if (hc == 4) {
		if (cnt != 0) {
			return (0);
		}

		return (1);
	}

	return (0);
}

/// <summary>
/// Returns 1 when the cell a full 60 units ahead in the current facing is walkable and unoccupied
/// in mode 0.
/// </summary>
private int presence_chk(GameLib app, int num)
{
	int chx, chy;

	chx = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], 60);
	chy = muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], 60);

	if (land_hit_chk(app, num, chx, chy) != 0) {
		if (squ_hit_chk(app, num, chx, chy, 0) < 0) {
			return (1);
		}
	}

	return (0);
}

/// <summary>
/// Clamps pos to the range -spd..spd while keeping its sign: pos -200000 with spd 65536 gives
/// -65536.
/// </summary>
private int ply_mov_add_get(GameLib app, int pos, int spd) {
	int wk1, wk2;

	wk1 = wk2 = pos;

	if (wk1 < 0) {
		wk1 = wk1 * -1;
	}
	if (wk1 > spd) {
		wk1 = spd;
	}
	if (wk2 < 0) {
		wk1 = wk1 * -1;
	}

	return (wk1);
}

/// <summary>
/// For a character with flag bit 1, stores its hp in slot 3718 plus its 0..1 index. For the sub
/// while bit 2 of scr_hensu[4000] is set, it also stores the position and clears ply_sub_mov_flg.
/// </summary>
private void ply_status_set(GameLib app, int pidx, int mode) {
	int w1;

	w1 = app.scr_hensu[269 + pidx];

	if ((app.gchr_flg[pidx] & 1) != 0) {
		if (w1 >= 0 && w1 < 2) {
			app.scr_hensu[3718 + w1] = app.gchr_hp[pidx];
		}

		if (pidx == app.ply_sub_num && ((app.scr_hensu[4000] & 2) != 0)) {
			app.scr_hensu[3714 + pidx] = app.gchr_x[pidx];
			app.scr_hensu[3716 + pidx] = app.gchr_y[pidx];
			app.ply_sub_mov_flg = 0;
		}
	}
}

private int gchr_shadow_disp(GameLib app, int num, int ChrX, int ChrY) {
	return 1;
}

// stub
private void ply_buf_update(GameLib app) {}
private void ply_buf_chg(GameLib app, int x, int y, int mod) {}

/// <summary>
/// Returns -1 when no action applies. Return 2 means the player (slot 0) and character 1 are within
/// 68 and less than 60 apart horizontally; 3 means another non-type-0 character. 4 replaces 2 or 3
/// while the player has facing 1. While carrying (KEY_DIR_SC_UP bit set), it returns 5 for a
/// possible throw and 100 otherwise.
/// </summary>
private int ply_act_chk(GameLib app, int num)
{
	int gw, gww, gwws;
	int ret = -1;

	if (num < 2) {
		gw = (((num + 1) * (2)));
	}
	else {
		gw = 0;
	}

	if (((app.scr_hensu[4000] & KEY_DIR_SC_UP)== 0) && (app.ply_fal_flg != 2)) {
		if (app.plyIdx == 0) {
			if (num == 1) {
				gwws = sub_deg_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
				// The angle is divided into KEY_DIR_31 sectors, shifted by one, wrapped to 0..7
				// and halved to a facing 0..3: sector 6 gives (7 & 7)/2 = 3.
				gww = (((gwws / gameSystem.KEY_DIR_31 + 1) & 7) / 2);

				if (chr_dis_get(app, app.plyIdx, num, 1) <= 68) {
					int gwsa;
					// The KEY_DIR_16 terms cancel, so gwsa is the horizontal distance between the
					// two characters.
					gwsa = (app.gchr_x[app.plyIdx] + gameSystem.KEY_DIR_16 - (app.gchr_x[num] + gameSystem.KEY_DIR_16));
					
					if (gwsa < 0) {
						gwsa *= -1;
					}

					if (gwsa < 60) {
						app.scr_hensu[4000] &= ~(2);
						ret = 2;

						app.gchr_muki[app.plyIdx] =
						app.gchr_move_muki[app.plyIdx] =
						app.ply_fmov_muki[app.plyIdx] = (sbyte)gww;
					}
				}
			} else if (app.gchr_char_type[num] != 0) {
				ret = 3;
			}

			if (app.gchr_muki[app.plyIdx] == 1) {
				if (ret == 2 || ret == 3) {
					ret = 4;
				}
			}
		}
	} else if ((app.scr_hensu[4000] & KEY_DIR_SC_UP) != 0) {
		ply_status_init(app);
		// The throw is tried at the distance indexed by weight % 10. Non-players get a second try
		// one grid step back, and the sub or bomb character a last try at distance 0.
		ret = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);

		if (ret <= 0) {
			if (app.ply_act_num >= 2) {
				ret = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -(60 / cel_move_cnt));
			}

			if (ret <= 0) {
				if (app.ply_act_num == app.ply_sub_num || (app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx)) {
					ret = chr_throw_chk(app, app.ply_act_num, 0, 0);
				}
			}
		}

		if (ret > 0) {
			ret = 5;
			app.scr_hensu[4000] &= ~(0x400 | 0x08 | 0x04);
		}
		else {
			ret = 100;
		}
	}

	return (ret);
}

/// <summary>
/// Sets up action act for character num in the shared ply_act_* fields. gw picks the coordinate
/// pair in ply_act_mov_pos/sub: 2 for num 0, 4 for num 1, 0 otherwise. The key wait grows by 4 on
/// every call, including those that return early.
/// </summary>
private void ply_act_init(GameLib app, int num, int act)
{
	shared_data.syswindow_key_on_wait += 4;

	int x1, y1, speed;
	short deg;
	int gw;

	if (num < 2) {
		if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[4000] & 4) != 0) {
			return;
		}

		gw = (((num + 1) * (2)));

		if (num == app.plyIdx && app.gchr_hp[num] == 0) {
			return;
		}
	}
	else {
		gw = 0;
	}

	app.ply_act_time_out = 0;

	// Act 4 only sets the target y, a quarter of num's height above the player's target y.
	if (act == 4) {
		app.ply_act_flg = act;
		app.ply_act_num = num;
		app.gchr_flg[num] |= gameSystem.USER_KEY_BUTTON_MAX;
		app.ply_act_mov_pos[gw + 1] = (short)(app.gchr_object_y[app.plyIdx] - (app.gchr_atr_size_y[num] / 4));
	}
	else if ((act == 2) || (act == 3)) {
		if ((app.scr_hensu[4000] & KEY_DIR_SC_UP) != 0) {
			return;
		}

		app.ply_act_flg = act;
		app.ply_act_num = num;

		if (act == 2) {
			app.scr_hensu[4000] |= 4;
		}
		else {
			app.scr_hensu[4000] |= 8;
		}

		x1 = app.gchr_object_x[num] + (app.gchr_atr_size_x[num] / 2);
		y1 = app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1);

		app.ply_act_mov_pos[gw] = (short)(app.gchr_object_x[app.plyIdx] + (app.gchr_atr_size_x[app.plyIdx] / 2));
		app.ply_act_mov_pos[gw + 1] = (short)(app.gchr_object_y[app.plyIdx] + 8);
		deg = sub_deg_get(app, x1, y1,
						  app.ply_act_mov_pos[gw],
						  app.ply_act_mov_pos[gw + 1]);

		speed = 10;
		chr_spd_set(app, num, deg, (speed * gameSystem.KEY_DIR_18));

		app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
		app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
	}
	else if (act == 5 || act == 10) {
		if (shared_data.syswindow_key_on_wait < KEY_DIR_8) {
			shared_data.syswindow_key_on_wait = KEY_DIR_8;
		}
		snd_req_sub(app, KEY_DIR_14, 1);

		long w1;
		w1 = app.gchr_muki[app.plyIdx];

		app.throw_ofs = 0;

		// An odd player facing gives flag 6, a vertical throw. The sub's high arc (speed -10) is
		// used when its stored target is more than 8 away on either axis; otherwise it takes a
		// one-grid-step hop at speed -5.
		if ((w1 & 1) == 1) {
			app.ply_act_flg = 6;

			if (w1 == 1) {
				if (act == 10) {
					app.ply_act_mov_sub[gw + 1] = (short)(app.gchr_y[app.plyIdx] - 60 - ((60 / cel_move_cnt) * 2));
					app.ply_act_mov_sub[gw] = app.gchr_x[app.plyIdx];
					app.gchr_spd_y[num] = -10;
				}
				else if (num == app.ply_sub_num) {
					int w2, w3;

					w2 = app.ply_act_mov_pos[(((num + 1) * (2))) + 0] - app.gchr_x[app.plyIdx];
					w3 = app.ply_act_mov_pos[(((num + 1) * (2))) + 1] - app.gchr_y[app.plyIdx];

					if (w2 < 0) {
						w2 *= -1;
					}
					if (w3 < 0) {
						w3 *= -1;
					}

					if (w2 > 8 || w3 > 8) {
						app.ply_act_mov_sub[gw + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - (60 / cel_move_cnt));
						app.ply_act_mov_sub[gw] = app.gchr_x[app.plyIdx];
						app.gchr_spd_y[num] = -10;
					}
					else {
						app.ply_act_mov_sub[gw] = app.gchr_x[app.plyIdx];
						app.ply_act_mov_sub[gw + 1] = (short)(app.gchr_y[app.plyIdx] - (60 / cel_move_cnt));
						app.gchr_spd_y[num] = -5;
					}
				}
				else {
					app.ply_act_mov_sub[gw + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - (60 / cel_move_cnt));
					app.ply_act_mov_sub[gw] = app.gchr_x[app.plyIdx];
					app.gchr_spd_y[num] = -10;
				}
			}
			else if (w1 == 3) {
				app.ply_act_mov_sub[gw] = app.gchr_x[app.plyIdx];
				app.ply_act_mov_sub[gw + 1] = (short)(app.gchr_y[app.plyIdx] - (60 / cel_move_cnt));
				app.gchr_spd_y[num] = -5;
			}
		}
		else {
			// An even facing gives flag 7, a horizontal throw over ply_act_ach_max steps: 4 for
			// the player itself, else 5, 6 at 3 cells or more, or 7 at 4 or more. 200 units is 3
			// cells, so 6 steps, and a 180-unit span then moves 30 per step.
			app.throw_ofs = (app.gchr_y[app.plyIdx] - app.gchr_y[num]);
			app.ply_act_flg = 7;
			app.ply_act_ach_cnt = 0;

			if (num == app.plyIdx) {
				app.ply_act_ach_max = 4;
			}
			else {
				int vb;

				vb = app.gchr_x[num] - app.ply_act_mov_pos[gw];
				if (vb < 0) {
					vb *= -1;
				}
				vb /= 60;

				app.ply_act_ach_max = 5;

				if (vb >= 4) {
					app.ply_act_ach_max = 7;
				}
				else if (vb >= 3) {
					app.ply_act_ach_max = 6;
				}
			}

			app.gchr_spd_x[num] = (short)(((app.ply_act_mov_pos[gw] - app.gchr_object_x[app.plyIdx])) / app.ply_act_ach_max);
		}
	}
	else if (act == 9) {
		app.ply_act_flg = act;
	}
	else if (act == 8) {
		int w2;

		// Act 8 sets bit 2 and packs (scr_hensu[299] & 63) << 2 | scr_hensu[300] into both slots:
		// 5 and 3 give 23. It also saves the sub's hp and target position.
		w2 = app.scr_hensu[269 + app.ply_sub_num];
		app.scr_hensu[4000] |= 2;
		app.scr_hensu[3730 + app.plyIdx] = (short)(((app.scr_hensu[299] & 63) << 2) | app.scr_hensu[300]);
		app.scr_hensu[3730 + app.ply_sub_num] = app.scr_hensu[3730 + app.plyIdx];

		if (w2 >= 0 && w2 < 2) {
			app.scr_hensu[3718 + w2] = app.gchr_hp[app.ply_sub_num];
		}

		app.scr_hensu[3714 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
		app.scr_hensu[3716 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
	}
	else if (act >= 11 && act <= KEY_DIR_SC_DN) {
		// Event acts run only when the character or act changes. Switching away from act 11 to
		// another player slot sets bit 0x1000 instead of playing the sound, and targets that
		// slot's fall position.
		if (num != app.ply_act_num || app.ply_act_flg != act) {
			shared_data.sys_key_req_wait = KEY_DIR_1;
			if (num < 2 && app.ply_act_flg == 11) {
				if (num != app.ply_act_num) {
					app.scr_hensu[4000] |= 0x1000;
				}
			}
			else {
				snd_req_sub(app, KEY_DIR_10, 1);
			}

			app.ply_act_mov_pos[gw + 0] = app.chr_eve_pos_x;
			app.ply_act_mov_pos[gw + 1] = app.chr_eve_pos_y;

			if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num) {
				app.chr_eve_pos_x = app.ply_act_mov_pos[gw + 0] = app.chr_eve_pos_fall_x[num];
				app.chr_eve_pos_y = app.ply_act_mov_pos[gw + 1] = app.chr_eve_pos_fall_y[num];
			}

			app.ply_act_flg = act;

			deg = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num],
							  app.chr_eve_pos_x, app.chr_eve_pos_y);
			chr_spd_set(app, num, deg, (60 / cel_move_cnt * gameSystem.KEY_DIR_18));

			app.draw_chr_zoom = 100;
			app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
			app.draw_fall_line = 0;
			app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
			app.chr_eve_fal_siz = -1;
			app.inhala_dis = 100;

			// Without bit 0x1000, num becomes the acting character. The previous one is kept in
			// old_ply_act_num only while bit 8 is set; otherwise -1 is stored. With the bit, only
			// a non-player takes over the acting slot.
			if ((app.scr_hensu[4000] & 0x1000) == 0) {
				if ((app.scr_hensu[4000] & 8) != 0) {
					app.old_ply_act_num = app.ply_act_num;
				}
				else {
					app.old_ply_act_num = -1;
				}

				app.ply_act_num = num;

				app.scr_hensu[4000] |= KEY_DIR_18;
			}
			else {
				if(num != app.plyIdx) {
					app.ply_act_num = num;
				}
				else {
					app.scr_hensu[4000] |= KEY_DIR_18;
				}
			}
		}
	}
}
}
