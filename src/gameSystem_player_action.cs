/*
 * Each frame, ply_act_go moves one character through its current action, picked by ply_act_flg.
 * The actions are a fixed-speed descent, a walk to a point, a bounce with a peak height, a
 * table-driven arc, a drop, and a pull toward a target that can end in a sink. When the action
 * ends, the character is snapped onto its target and cleared through ply_act_end. Landing may then
 * start a map event, a follow-up pull, or a lift save. The character state lives in shared GameLib
 * arrays, together with ply_act_mov_pos, ply_act_time_out and bits of scr_hensu[4000]. When a type
 * 0 character lands, ply_main_chg can hand the lead role to the other character, and small helpers
 * test scroll bounds, the NPC slot, centre distance and box overlap.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Vertical step per frame of a throw arc; row 0 for ply_act_ach_max 4, rows 1-3 for 5-7, each
	/// with max + 1 steps that rise and fall back to the start height.
	/// </summary>
	int[][] ply_act_ach_tbl = {
		new int[]{ -20, -10, 0, 10, 20 },
		new int[]{ -20, -12, -4, 4, 12, 20 },
		new int[]{ -24, -16, -8, 0, 8, 16, 24 },
		new int[]{ -28, -20, -12, -4, 4, 12, 20, 28 },
	};

	/// <summary>
	/// Advances character gchr_idx by one frame of its scripted action, picked by ply_act_flg. The
	/// return value is 1 when the step is skipped or the character must stay put, and 2 when
	/// landing started a map event; otherwise it is 0. The value 99 only marks a landing inside
	/// this method.
	/// </summary>
	int ply_act_go(GameLib app, int gchr_idx)
	{
		// run carries the return value. Landing branches set it to 99 so the block near the end
		// runs the hit, event and talk checks, and that block resets it to 0 or 2 before
		// returning.
		int run = 0;
		int m;
		// m indexes the target x/y pair in ply_act_mov_pos: gchr_idx 0 uses 2/3, gchr_idx 1 uses 4/5, and
		// every other character uses 0/1. m is always even, so m | 1 is the y slot.
		if (gchr_idx < 2)
		{
			m = (gchr_idx + 1) << 1;
			// A lead character with zero hp skips the frame before ply_act_time_out is counted.
			if (gchr_idx == app.plyIdx && app.gchr_hp[gchr_idx] == 0)
			{
				return 1;
			}
		}
		else
		{
			m = 0;
		}
		int drop_end = 0;
		// ply_act_time_out counts the frames of the current action. Modes 6, 7, 9 and the pull
		// range force their finish once it passes KEY_DIR_26 and reset it to 0, so a target that
		// is never reached still ends the action.
		app.ply_act_time_out++;
		if (gchr_idx > 2 && (app.scr_hensu[4000] & KEY_DIR_2) != 0)
		{
			return 1;
		}
		if ((app.scr_hensu[4000] & 4096) != 0 && gchr_idx != app.plyIdx)
		{
			return 1;
		}
		// Descent stage: move down 10 per frame until the target y is reached, then hand over to
		// the walk stage (mode 2 for gchr_idx 1, mode 3 otherwise).
		if (app.ply_act_flg == 4)
		{
			// The test comes before the move, so the character can pass the target by up to 9 and
			// is handed over only on the next call. Going from y 100 toward 125, it moves to 110,
			// 120 and 130, then switches.
			if (app.gchr_y[gchr_idx] >= app.ply_act_mov_pos[m | 1])
			{
				app.ply_act_flg = gchr_idx == 1 ? 2 : 3;
				ply_act_init(app, gchr_idx, app.ply_act_flg);
			}
			else
			{
				int s = 10;
				short[] ys = app.gchr_y;
				int yi = gchr_idx;
				ref short oy = ref app.gchr_object_y[gchr_idx];
				ys[yi] = oy = (short)(oy + (short)s);
			}
		}
		else if (app.ply_act_flg == 2 || app.ply_act_flg == 3)
		{
			// gx is the horizontal centre and gy the bottom row. The character counts as arrived
			// when both lie within 8 of the target on either side.
			int gx = app.gchr_x[gchr_idx] + app.gchr_atr_size_x[gchr_idx] / 2;
			int gy = app.gchr_y[gchr_idx] + (app.gchr_atr_size_y[gchr_idx] - 1);
			if (gx >= app.ply_act_mov_pos[m] - 8 && gx <= app.ply_act_mov_pos[m] + 8 && gy >= app.ply_act_mov_pos[m | 1] - 8 && gy <= app.ply_act_mov_pos[m | 1] + 8)
			{
				// Arrival places the centre and bottom exactly on the target, zeroes the speeds
				// and ends the action with ply_act_flg -1, without calling ply_act_end.
				app.gchr_x[gchr_idx] = app.gchr_object_x[gchr_idx] = (short)(app.ply_act_mov_pos[m] - app.gchr_atr_size_x[gchr_idx] / 2);
				app.gchr_y[gchr_idx] = app.gchr_object_y[gchr_idx] = (short)(app.ply_act_mov_pos[m | 1] - (app.gchr_atr_size_y[gchr_idx] - 1));
				if (gchr_idx < 2)
				{
					// ply_fmov_x and ply_fmov_y exist only for characters 0 and 1 and hold the
					// position times 65536. They are rewritten after every direct move so they
					// stay in step.
					app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
					app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
				}
				app.gchr_spd_x[gchr_idx] = app.gchr_spd_y[gchr_idx] = 0;
				app.ply_act_flg = -1;
			}
			else
			{
				// Each axis outside its window moves on its own by speed / KEY_DIR_18, so one axis
				// can settle while the other is still moving.
				if (gx < app.ply_act_mov_pos[m] - 8 || gx > app.ply_act_mov_pos[m] + 8)
				{
					short[] xs = app.gchr_x;
					int xi = gchr_idx;
					ref short ox = ref app.gchr_object_x[gchr_idx];
					xs[xi] = ox = (short)(ox + (short)(app.gchr_spd_x[gchr_idx] / KEY_DIR_18));
					// When the integer quotient is 0 the step would never move, so gchr_x is set
					// straight to the target-centred value instead.
					if (app.gchr_spd_x[gchr_idx] / KEY_DIR_18 == 0)
					{
						app.gchr_x[gchr_idx] = (short)(app.ply_act_mov_pos[m] - app.gchr_atr_size_x[gchr_idx] / 2);
					}
					if (gchr_idx < 2)
					{
						app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
					}
				}
				if (gy < app.ply_act_mov_pos[m | 1] - 8 || gy > app.ply_act_mov_pos[m | 1] + 8)
				{
					short[] ys = app.gchr_y;
					int yi = gchr_idx;
					ref short oy = ref app.gchr_object_y[gchr_idx];
					ys[yi] = oy = (short)(oy + (short)(app.gchr_spd_y[gchr_idx] / KEY_DIR_18));
					if (app.gchr_spd_y[gchr_idx] / KEY_DIR_18 == 0)
					{
						app.gchr_y[gchr_idx] = (short)(app.ply_act_mov_pos[m | 1] - (app.gchr_atr_size_y[gchr_idx] - 1));
					}
					if (gchr_idx < 2)
					{
						app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
					}
				}
			}
		}
		else if (app.ply_act_flg == 6)
		{
			if (gchr_idx == app.ply_sub_num && (app.scr_hensu[4000] & 4) != 0)
			{
				return 1;
			}
			// throw_ofs shrinks by the size of the vertical speed, whatever its sign, and is
			// clamped at 0. With throw_ofs 5 and speed -8 it becomes -3 and then 0.
			if (app.throw_ofs > 0)
			{
				if (app.gchr_spd_y[gchr_idx] > 0)
				{
					app.throw_ofs -= app.gchr_spd_y[gchr_idx];
				}
				else
				{
					app.throw_ofs += app.gchr_spd_y[gchr_idx];
				}
			}
			if (app.throw_ofs < 0)
			{
				app.throw_ofs = 0;
			}
			short[] ys = app.gchr_y;
			int yi = gchr_idx;
			ref short oy = ref app.gchr_object_y[gchr_idx];
			ys[yi] = oy = (short)(oy + (short)app.gchr_spd_y[gchr_idx]);
			// A nonzero ply_act_mov_sub y is an intermediate height. The first phase rises toward
			// it, and reaching it clears the slot so later frames take the landing phase below.
			if (app.ply_act_mov_sub[m | 1] != 0)
			{
				// Horizontal steps toward the target x are capped at KEY_DIR_2 per frame in either
				// direction, so the last step lands exactly on the target.
				int dx = app.ply_act_mov_pos[m] - app.gchr_x[gchr_idx];
				if (dx < 0)
				{
					dx *= -1;
					if (dx > KEY_DIR_2)
					{
						dx = KEY_DIR_2;
					}
					app.gchr_x[gchr_idx] -= (short)dx;
					app.gchr_object_x[gchr_idx] = app.gchr_x[gchr_idx];
					if (gchr_idx < 2)
					{
						app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
					}
				}
				else if (dx > 0)
				{
					if (dx > KEY_DIR_2)
					{
						dx = KEY_DIR_2;
					}
					app.gchr_x[gchr_idx] += (short)dx;
					app.gchr_object_x[gchr_idx] = app.gchr_x[gchr_idx];
					if (gchr_idx < 2)
					{
						app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
					}
				}
				if (app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[gchr_idx] <= app.ply_act_mov_sub[m | 1])
				{
					app.ply_act_time_out = 0;
					app.gchr_y[gchr_idx] = app.gchr_object_y[gchr_idx] = app.ply_act_mov_sub[m | 1];
					app.ply_act_mov_sub[m | 1] = 0;
					// At the peak the vertical speed is reversed. It is halved when the lead faces
					// direction 1 and doubled otherwise, so -8 becomes 4 or 16.
					if (app.gchr_muki[app.plyIdx] == 1)
					{
						app.gchr_spd_y[gchr_idx] = (short)(app.gchr_spd_y[gchr_idx] * -1 / 2);
					}
					else
					{
						app.gchr_spd_y[gchr_idx] = (short)(app.gchr_spd_y[gchr_idx] * -1 * 2);
					}
				}
			}
			else
			{
				int dx = app.ply_act_mov_pos[m] - app.gchr_x[gchr_idx];
				if (dx < 0)
				{
					dx *= -1;
					if (dx > KEY_DIR_2)
					{
						dx = KEY_DIR_2;
					}
					app.gchr_x[gchr_idx] -= (short)dx;
					app.gchr_object_x[gchr_idx] = app.gchr_x[gchr_idx];
					if (gchr_idx < 2)
					{
						app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
					}
				}
				else if (dx > 0)
				{
					if (dx > KEY_DIR_2)
					{
						dx = KEY_DIR_2;
					}
					app.gchr_x[gchr_idx] += (short)dx;
					app.gchr_object_x[gchr_idx] = app.gchr_x[gchr_idx];
					if (gchr_idx < 2)
					{
						app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
					}
				}
				if (app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[gchr_idx] >= app.ply_act_mov_pos[m | 1])
				{
					app.ply_act_time_out = 0;
					// flg_word is read before ply_act_end, which clears bits of scr_hensu[4000],
					// so the tests below see the flags as they were during the action.
					int flg_word = app.scr_hensu[4000];
					app.gchr_x[gchr_idx] = app.gchr_object_x[gchr_idx] = app.ply_act_mov_pos[m];
					app.gchr_y[gchr_idx] = app.gchr_object_y[gchr_idx] = app.ply_act_mov_pos[m | 1];
					if (gchr_idx < 2)
					{
						app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
						app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
					}
					run = 99;
					ply_act_end(app, gchr_idx);
					// For a type 0 character with the KEY_DIR_2 bit clear, bit 2 is set,
					// ply_main_chg swaps the lead, and run stays 99 for the landing checks. With
					// that bit set, run becomes 1 or 0 depending on bit 2, and those checks are
					// skipped.
					if (app.gchr_char_type[gchr_idx] == 0)
					{
						if ((flg_word & KEY_DIR_2) == 0)
						{
							app.scr_hensu[4000] |= 2;
							ply_main_chg(app);
						}
						else
						{
							run = 0;
							if ((flg_word & 2) != 0)
							{
								run = 1;
							}
						}
					}
					else if (app.gchr_char_type[gchr_idx] == 1 && app.gchr_dmg[gchr_idx] == -1)
					{
						app.gchr_dmg[gchr_idx] = 0;
					}
				}
			}
		}
		else if (app.ply_act_flg == 7)
		{
			if (gchr_idx == app.ply_sub_num && (app.scr_hensu[4000] & 4) != 0)
			{
				return 1;
			}
			if (app.throw_ofs > 0)
			{
				if (app.gchr_spd_y[gchr_idx] > 0)
				{
					app.throw_ofs -= app.gchr_spd_y[gchr_idx];
				}
				else
				{
					app.throw_ofs += app.gchr_spd_y[gchr_idx];
				}
			}
			if (app.throw_ofs < 0)
			{
				app.throw_ofs = 0;
			}
			// ach_row picks the table row for ply_act_ach_max 5, 6 or 7; any other value uses row
			// 0.
			int ach_row = 0;
			switch(app.ply_act_ach_max)
			{
			case 5:
				ach_row = 1;
				break;
			case 6:
				ach_row = 2;
				break;
			case 7:
				ach_row = 3;
				break;
			}
			short[] xs = app.gchr_x;
			int xi = gchr_idx;
			ref short ox = ref app.gchr_object_x[gchr_idx];
			xs[xi] = ox = (short)(ox + (short)app.gchr_spd_x[gchr_idx]);
			short[] ys = app.gchr_y;
			int yi = gchr_idx;
			ref short oy = ref app.gchr_object_y[gchr_idx];
			ys[yi] = oy = (short)(oy + (short)ply_act_ach_tbl[ach_row][app.ply_act_ach_cnt]);
			if (gchr_idx < 2)
			{
				app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
				app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
			}
			// ply_act_ach_cnt takes one table entry per frame. With ach_max 5, the sixth frame
			// uses entry 5, leaves the count at 6 and ends the arc. The landing that follows
			// matches mode 6.
			app.ply_act_ach_cnt++;
			if (app.ply_act_time_out > KEY_DIR_26 || app.ply_act_ach_cnt > app.ply_act_ach_max)
			{
				app.ply_act_time_out = 0;
				int flg_word = app.scr_hensu[4000];
				app.gchr_x[gchr_idx] = app.gchr_object_x[gchr_idx] = app.ply_act_mov_pos[m];
				app.gchr_y[gchr_idx] = app.gchr_object_y[gchr_idx] = app.ply_act_mov_pos[m | 1];
				if (gchr_idx < 2)
				{
					app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
					app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
				}
				run = 99;
				ply_act_end(app, gchr_idx);
				if (app.gchr_char_type[gchr_idx] == 0)
				{
					if ((flg_word & KEY_DIR_2) == 0)
					{
						app.scr_hensu[4000] |= 2;
						ply_main_chg(app);
					}
					else
					{
						run = 0;
						if ((flg_word & 2) != 0)
						{
							run = 1;
						}
					}
				}
				else if (app.gchr_char_type[gchr_idx] == 1 && app.gchr_dmg[gchr_idx] == -1)
				{
					app.gchr_dmg[gchr_idx] = 0;
				}
			}
		}
		else if (app.ply_act_flg == 9)
		{
			// The character falls by gchr_spd, or by 5 when that is 0, until it reaches the lead's
			// object y, then lands at exactly that y.
			int fall_spd = app.gchr_spd[gchr_idx];
			if (fall_spd == 0)
			{
				fall_spd = 5;
			}
			short[] ys = app.gchr_y;
			int yi = gchr_idx;
			ref short oy = ref app.gchr_object_y[gchr_idx];
			ys[yi] = oy = (short)(oy + (short)fall_spd);
			if (app.ply_act_time_out > KEY_DIR_26 || app.gchr_y[gchr_idx] >= app.gchr_object_y[app.plyIdx])
			{
				app.ply_act_time_out = 0;
				app.gchr_y[gchr_idx] = app.gchr_object_y[gchr_idx] = app.gchr_object_y[app.plyIdx];
				run = 99;
				// drop_end 9 stops the mode 1 chr_lift_save call at the end from running for this
				// drop.
				drop_end = 9;
				// Type 0 and type 1 characters and move type KEY_DIR_4 clear run. Only other
				// characters get the landing checks and, when bit 8 is set, the mode 0
				// chr_lift_save call.
				if (app.gchr_char_type[gchr_idx] == 0)
				{
					run = 0;
				}
				else if (app.gchr_char_type[gchr_idx] == 1)
				{
					if (app.gchr_dmg[gchr_idx] == -1)
					{
						app.gchr_dmg[gchr_idx] = 0;
					}
					run = 0;
				}
				else if (app.gchr_move_type[gchr_idx] == KEY_DIR_4)
				{
					bomb_mag_reset(app, gchr_idx);
					run = 0;
				}
				if (run != 0 && (app.scr_hensu[4000] & 8) != 0)
				{
					chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], gchr_idx, 0);
				}
				ply_act_end(app, gchr_idx);
			}
		}
		else if (app.ply_act_flg >= 11 && app.ply_act_flg <= KEY_DIR_SC_DN)
		{
			int tgt_dis = sub_dis_get(app, app.gchr_x[gchr_idx], app.gchr_y[gchr_idx], app.ply_act_mov_pos[m], app.ply_act_mov_pos[m | 1]);
			if (gchr_idx < 2)
			{
				app.draw_fall_line = app.draw_fall_line_fall[gchr_idx];
			}
			// The pull ends on the frame limit, or within KEY_DIR_2 of the target, or when the
			// distance stops shrinking against the previous frame's inhala_dis, or once a fall
			// line is active. For example, a distance of 40 followed by 40 ends it.
			if (app.ply_act_time_out > KEY_DIR_26 || tgt_dis <= KEY_DIR_2 || tgt_dis >= app.inhala_dis || app.draw_fall_line != 0)
			{
				// Only the character recorded in ply_act_num finishes, or character 0 or 1 while
				// bit 4096 is set. Any other character stays where it is on this branch.
				if (app.ply_act_num == gchr_idx || (gchr_idx < 2 && (app.scr_hensu[4000] & 4096) != 0))
				{
					int comp_chr = -1;
					if (gchr_idx == 0)
					{
						// Character 0 takes a companion along: old_ply_act_num when it is set,
						// otherwise character 1. A type 1 old_ply_act_num is released instead: its
						// gchr_dmg -1 is reset and old_ply_act_num is cleared.
						if ((app.scr_hensu[4000] & 4) != 0 || ((app.scr_hensu[4000] & 8) != 0 && app.old_ply_act_num != -1))
						{
							if (app.old_ply_act_num != -1)
							{
								comp_chr = app.old_ply_act_num;
								if (app.gchr_char_type[comp_chr] == 1)
								{
									if (app.gchr_dmg[comp_chr] == -1)
									{
										app.gchr_dmg[comp_chr] = 0;
									}
									comp_chr = app.old_ply_act_num = -1;
								}
							}
							else
							{
								comp_chr = 1;
							}
							if (comp_chr != -1)
							{
								int comp_x = app.ply_act_mov_pos[m];
								// The companion keeps its vertical offset from gchr_idx. For example, a
								// companion 16 below gchr_idx lands at target y + 16.
								int comp_y = app.gchr_y[comp_chr] - app.gchr_y[gchr_idx];
								comp_y += app.ply_act_mov_pos[m | 1];
								app.gchr_x[comp_chr] = app.gchr_object_x[comp_chr] = (short)comp_x;
								app.gchr_y[comp_chr] = app.gchr_object_y[comp_chr] = (short)comp_y;
							}
						}
					}
					app.ply_act_time_out = 0;
					app.gchr_x[gchr_idx] = app.gchr_object_x[gchr_idx] = app.ply_act_mov_pos[m];
					app.gchr_y[gchr_idx] = app.gchr_object_y[gchr_idx] = app.ply_act_mov_pos[m | 1];
					if (gchr_idx < 2)
					{
						app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
						app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
					}
					// Outside KEY_DIR_SC_DN the character sinks. It is re-snapped to the target
					// every frame and then lowered by chr_eve_fal_siz, which grows by one each
					// frame, and the companion is lowered by the same amount.
					if (app.ply_act_flg != KEY_DIR_SC_DN)
					{
						app.chr_eve_num = gchr_idx;
						// draw_fall_line is the snapped bottom edge plus 2, taken before the
						// lowering. Storing it in draw_fall_line_fall keeps this finish branch
						// active on the following frames for characters 0 and 1.
						app.draw_fall_line = app.gchr_y[gchr_idx] + app.gchr_atr_size_y[gchr_idx] + 2;
						app.chr_eve_fal_siz++;
						short[] ys = app.gchr_y;
						int yi = gchr_idx;
						ref short oy = ref app.gchr_object_y[gchr_idx];
						ys[yi] = oy = (short)(oy + app.chr_eve_fal_siz);
						if (comp_chr != -1)
						{
							app.chr_eve_num_sub = comp_chr;
							short[] comp_ys = app.gchr_y;
							int comp_yi = comp_chr;
							ref short comp_oy = ref app.gchr_object_y[comp_chr];
							comp_ys[comp_yi] = comp_oy = (short)(comp_oy + app.chr_eve_fal_siz);
						}
						if (gchr_idx < 2)
						{
							app.draw_fall_line_fall[gchr_idx] = app.draw_fall_line;
						}
					}
					// The action completes when draw_fall_line is 0 or chr_eve_fal_siz has reached
					// 10.
					if (app.draw_fall_line == 0 || app.chr_eve_fal_siz >= 10)
					{
						if (comp_chr != -1 && app.gchr_move_type[comp_chr] == KEY_DIR_4)
						{
							bomb_mag_reset(app, comp_chr);
							comp_chr = app.old_ply_act_num = -1;
						}
						ply_act_end(app, gchr_idx);
						if (gchr_idx == app.plyIdx)
						{
							app.separate_flg = 1;
						}
						// With bits 2 and 128 both set, both characters' positions in
						// gchr_make_x/y and scr_hensu 3714-3717 are taken from scr_hensu
						// 3732-3735. worpPos, worpMuki and worpMap are filled for the lead, and
						// scr_hensu[6] is set to 6.
						if (gchr_idx < 2 && (app.scr_hensu[4000] & 2) != 0 && (app.scr_hensu[4000] & 128) != 0)
						{
							app.worpPosX = app.scr_hensu[3732 + app.plyIdx];
							app.worpPosY = app.scr_hensu[3734 + app.plyIdx];
							app.scr_hensu[3714 + app.plyIdx] = app.gchr_make_x[app.plyIdx] = (short)app.worpPosX;
							app.scr_hensu[3716 + app.plyIdx] = app.gchr_make_y[app.plyIdx] = (short)app.worpPosY;
							app.scr_hensu[3714 + app.ply_sub_num] = app.gchr_make_x[app.ply_sub_num] = app.scr_hensu[3732 + app.ply_sub_num];
							app.scr_hensu[3716 + app.ply_sub_num] = app.gchr_make_y[app.ply_sub_num] = app.scr_hensu[3734 + app.ply_sub_num];
							worp_pos_para_set(app, app.plyIdx);
							// worpPosX and worpPosY are read again after worp_pos_para_set so they
							// match what scr_hensu holds after that call.
							app.worpPosX = app.scr_hensu[3732 + app.plyIdx];
							app.worpPosY = app.scr_hensu[3734 + app.plyIdx];
							app.worpMuki = app.gchr_muki[app.plyIdx];
							app.worpMap = app.scr_hensu[3730 + app.plyIdx];
							app.scr_hensu[6] = 6;
							app.local_map_jmp = -1;
						}
						else
						{
							if (gchr_idx == app.plyIdx)
							{
								app.mapEV_clr_cansel = 2;
							}
							worp_pos_para_set(app, gchr_idx);
						}
					}
				}
			}
			else
			{
				short[] xs = app.gchr_x;
				int xi = gchr_idx;
				ref short ox = ref app.gchr_object_x[gchr_idx];
				// While still pulling, both axes advance by speed / KEY_DIR_18 each frame.
				xs[xi] = ox = (short)(ox + (short)(app.gchr_spd_x[gchr_idx] / KEY_DIR_18));
				short[] ys = app.gchr_y;
				int yi = gchr_idx;
				ref short oy = ref app.gchr_object_y[gchr_idx];
				ys[yi] = oy = (short)(oy + (short)(app.gchr_spd_y[gchr_idx] / KEY_DIR_18));
				if (gchr_idx < 2)
				{
					app.ply_fmov_x[gchr_idx] = app.gchr_x[gchr_idx] * 65536;
					app.ply_fmov_y[gchr_idx] = app.gchr_y[gchr_idx] * 65536;
				}
			}
			// Stored every frame so the next frame's >= test compares against this distance.
			app.inhala_dis = tgt_dis;
		}
		// While KEY_DIR_SC_UP is set, the carried character rides on gchr_idx, placed at gchr_idx's top edge
		// plus 8.
		if (gchr_idx != app.ply_act_num && (app.scr_hensu[4000] & KEY_DIR_SC_UP) != 0)
		{
			app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[gchr_idx];
			app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)(app.gchr_y[gchr_idx] - app.gchr_atr_size_y[gchr_idx] + 8);
			if (app.ply_act_num < 2)
			{
				app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
				app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
			}
		}
		// In the landing checks, a hit from squ_hit_chk may start a map event; otherwise talk_chk
		// may restart the character in mode 11.
		if (run == 99)
		{
			int talked;
			run = talked = 0;
			int hit = squ_hit_chk(app, gchr_idx, app.gchr_object_x[gchr_idx], app.gchr_object_y[gchr_idx], 2);
			if (hit == app.worp_chr_idx)
			{
				hit = -1;
			}
			// Hits on characters 0 and 1, on the warp character and on move type 5 are ignored.
			if (hit < 2 || (hit != -1 && app.gchr_move_type[hit] == 5))
			{
				hit = -1;
			}
			bool hit_event = false;
			if (hit != -1)
			{
				// A hit qualifies when several overlaps were counted, the target's facing is not
				// 127, or chr_succes_chk accepts it. A floor found by map_floor_chk cancels it,
				// and in either case hit_event skips talk_chk.
				if (app.squ_hit_cnt > 1 || app.gchr_muki[hit] != 127 || chr_succes_chk(app, gchr_idx, hit, 0) != 0)
				{
					if (map_floor_chk(app, gchr_idx, app.gchr_object_x[gchr_idx], app.gchr_object_y[gchr_idx], app.gchr_muki[gchr_idx], 2) != 0)
					{
						hit = -1;
					}
					else
					{
						if (app.gchr_char_type[gchr_idx] == 1)
						{
							app.scr_hensu[KEY_DIR_SC_DN] = 4;
						}
						// scr_hensu[11] passes the landed character to the event check and is
						// cleared again if no event starts. run 2 reports a started event.
						app.scr_hensu[11] = (short)gchr_idx;
						if (Scr_event_go_chk(app, (short)hit))
						{
							run = 2;
						}
						else
						{
							app.scr_hensu[11] = 0;
						}
					}
					hit_event = true;
				}
			}
			if (!hit_event)
			{
				// talk_chk uses the lead's facing when a hit remained but did not qualify, and the
				// sub character's facing otherwise. lif_thw_flg is 1 only for the duration of that
				// call.
				int side = hit > 1 ? app.plyIdx : app.ply_sub_num;
				app.gchr_move_muki[gchr_idx] = app.gchr_muki[side];
				app.lif_thw_flg = 1;
				hit = talk_chk(app, gchr_idx, app.gchr_x[gchr_idx], app.gchr_y[gchr_idx], app.gchr_muki[side], 3);
				app.lif_thw_flg = 0;
				// A talk hit from 0 up to atrWlk[3] restarts gchr_idx in mode 11, except for type
				// 1 and move type KEY_DIR_4, and sets talked so no lift save follows.
				if (hit >= 0 && hit <= app.atrWlk[3] && app.gchr_char_type[gchr_idx] != 1 && app.gchr_move_type[gchr_idx] != KEY_DIR_4)
				{
					ply_act_init(app, gchr_idx, 11);
					if (gchr_idx == 1)
					{
						ply_efe_draw_clr(app);
						app.map_name_pha = 0;
					}
					talked = 1;
				}
			}
			// chr_lift_save with mode 1 records the landing for characters that are not type 0,
			// unless mode 9 already handled it or a new action started.
			if (drop_end != 9 && app.gchr_char_type[gchr_idx] != 0 && talked == 0)
			{
				chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], gchr_idx, 1);
			}
		}
		return run;
	}

	/// <summary>
	/// Clears the action for gchr_idx. The lead drops bits 16 and 32 of scr_hensu[4000] (-49 is
	/// ~48) and gets joy_wait 3 when the KEY_DIR_2 bit was set. Any other character drops bits 4, 8
	/// and 1024 (-1037 is ~1036), plus bit 32 above index 2, and clears ply_act_num. In both cases
	/// the speeds, gchr_flg bit 64, ply_act_flg and the worpWalk pair are reset.
	/// </summary>
	void ply_act_end(GameLib app, int gchr_idx)
	{
		shared_data.syswindow_key_on_wait += 2;
		if (gchr_idx == app.plyIdx)
		{
			if ((app.scr_hensu[4000] & KEY_DIR_2) != 0)
			{
				app.joy_wait = 3;
			}
			app.scr_hensu[4000] &= -49;
		}
		else
		{
			app.scr_hensu[4000] &= -1037;
			// When character 1 ends an action, ply_buf_chg runs at the lead's object position.
			if (gchr_idx == 1)
			{
				ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
			}
			if (gchr_idx > 2)
			{
				app.scr_hensu[4000] &= -33;
			}
			app.ply_act_num = -1;
		}
		app.gchr_spd_x[gchr_idx] = app.gchr_spd_y[gchr_idx] = 0;
		chr_height_set(app, gchr_idx);
		app.gchr_flg[gchr_idx] &= -65;
		app.ply_act_flg = -1;
		app.worpWalkOld = app.worpWalk = 0;
	}

	/// <summary>
	/// Hands the lead role to the other character, and does nothing while scr_hensu[305] is
	/// nonzero. If the two maps stored in scr_hensu 3730 and 3731 differ while continue_flg is 0,
	/// it only sets gamPha and continue_flg 2 and returns. Otherwise it saves the lead's map, hp
	/// and position, swaps positions and facings when bit 2 is clear, then flips scr_hensu[4001]
	/// and plyIdx.
	/// </summary>
	void ply_main_chg(GameLib app)
	{
		int old_muki;
		int ox;
		int oy;
		int oldPlyIdx = app.scr_hensu[269 + app.plyIdx];
		if (app.scr_hensu[305] == 0)
		{
			if (app.continue_flg == 0 && app.scr_hensu[3730] != app.scr_hensu[3731])
			{
				app.gamPha = KEY_DIR_SC_UP;
				app.continue_flg = 2;
				return;
			}
			// Packs the low 6 bits of scr_hensu[299], shifted left 2, with scr_hensu[300]; 5 and 1
			// give 21.
			app.scr_hensu[3730 + app.plyIdx] = (short)((((app.scr_hensu[299] & 63) << 2) | app.scr_hensu[300]));
			if (oldPlyIdx >= 0 && oldPlyIdx < 2)
			{
				// The hp goes to the slot given by scr_hensu[269 + plyIdx], and only when that
				// value is 0 or 1.
				app.scr_hensu[3718 + oldPlyIdx] = (short)app.gchr_hp[app.plyIdx];
			}
			app.scr_hensu[3714 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[3716 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
			if (app.scr_hensu[3730] != app.scr_hensu[3731])
			{
				app.scr_hensu[6] = 6;
				app.worpMap = app.scr_hensu[3730 + app.ply_sub_num];
				app.continue_flg = 2;
				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg = 0;
			}
			if ((app.scr_hensu[4000] & 2) == 0)
			{
				ox = app.gchr_object_x[0];
				oy = app.gchr_object_y[0];
				// Characters 0 and 1 trade positions, including gchr_old, and the lead and sub
				// trade facings. Only slot 0's ply_fmov values are refreshed here.
				app.gchr_x[0] = app.gchr_object_x[0] = app.gchr_old_x[0] = app.gchr_object_x[1];
				app.gchr_y[0] = app.gchr_object_y[0] = app.gchr_old_y[0] = app.gchr_object_y[1];
				app.gchr_x[1] = app.gchr_object_x[1] = app.gchr_old_x[1] = (short)ox;
				app.gchr_y[1] = app.gchr_object_y[1] = app.gchr_old_y[1] = (short)oy;
				old_muki = app.gchr_muki[app.plyIdx];
				app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.ply_sub_num];
				app.gchr_muki[app.ply_sub_num] = app.gchr_move_muki[app.ply_sub_num] = (sbyte)old_muki;
				chr_height_set(app, app.ply_sub_num);
				app.ply_fmov_x[0] = app.gchr_x[0] * 65536;
				app.ply_fmov_y[0] = app.gchr_y[0] * 65536;
				app.ply_fmov_muki[0] = app.gchr_muki[0];
			}
			else
			{
				app.gchr_muki[app.plyIdx] = 3;
			}
			// This speed is set while ply_sub_num still names the current sub, before the roles
			// flip.
			app.gchr_spd[app.ply_sub_num] = (short)(60 / cel_move_cnt);
			// The roles flip here: with scr_hensu[4001] at 0, ply_sub_num becomes 0,
			// scr_hensu[4001] becomes 1, and plyIdx is later set to 1.
			app.ply_sub_num = (sbyte)app.scr_hensu[4001];
			app.scr_hensu[4001] = (short)((app.scr_hensu[4001] + 1) & 1);
			if (app.scr_hensu[290] == 0)
			{
				app.scr_hensu[291] = app.scr_hensu[4001];
			}
			else
			{
				// With scr_hensu[290] nonzero, slots 291 and 292 act as a list. If neither slot
				// already holds the new lead, the lead replaces the last slot holding ply_sub_num,
				// or slot 0 when no slot does.
				int blank_pos = -1;
				int j;
				for (j = 0; j < 2; j++)
				{
					if (app.scr_hensu[291 + j] == app.ply_sub_num)
					{
						blank_pos = j;
					}
					else if (app.scr_hensu[291 + j] == app.scr_hensu[4001])
					{
						break;
					}
				}
				if (j == 2)
				{
					if (blank_pos == -1)
					{
						blank_pos = 0;
					}
					app.scr_hensu[291 + blank_pos] = app.scr_hensu[4001];
				}
			}
			gctrl_char_view_change(app, app.scr_hensu[4001]);
			app.cptDrw |= 2;
			app.plyIdx = (sbyte)app.scr_hensu[4001];
			app.mag_atk_cnt = 0;
			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;
			// If either character's saved position in scr_hensu 3714-3717 lies outside the scroll
			// bounds, next_sroll_init is set to 3.
			if (scroll_area_chk(app, app.scr_hensu[3714], app.scr_hensu[3716]) == 0 || scroll_area_chk(app, app.scr_hensu[3715], app.scr_hensu[3717]) == 0)
			{
				app.next_sroll_init = 3;
			}
		}
	}

	/// <summary>
	/// Returns 1 when x and y lie inside the scroll bounds, with the minimum included and the
	/// maximum excluded. With scr_min_x 0 and scr_max_x 320, x 319 passes and x 320 fails.
	/// </summary>
	int scroll_area_chk(GameLib app, int x, int y)
	{
		if (x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y)
		{
			return 1;
		}
		return 0;
	}

	void ply_npc_init(GameLib app)
	{
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}

	/// <summary>
	/// Returns ply_npc_num when it is positive and ply_npc_img matches a positive scr_hensu[3705],
	/// otherwise 0. ply_npc_chk tests the same condition but returns 1.
	/// </summary>
	int ply_npc_get(GameLib app)
	{
		int rc = 0;
		if (app.scr_hensu[3705] > 0 && app.ply_npc_num > 0 && app.scr_hensu[3705] == app.ply_npc_img)
		{
			rc = app.ply_npc_num;
		}
		return rc;
	}

	int ply_npc_chk(GameLib app)
	{
		int rc = 0;
		if (app.scr_hensu[3705] > 0 && app.ply_npc_num > 0 && app.scr_hensu[3705] == app.ply_npc_img)
		{
			rc = 1;
		}
		return rc;
	}

	/// <summary>
	/// Returns 1 when ply_npc_get finds a number and either bit 2 of scr_hensu[4000] is clear or
	/// the lead is character 0.
	/// </summary>
	int ply_npc_act_chk(GameLib app)
	{
		int rc = 0;
		int npc_no = ply_npc_get(app);
		if (npc_no > 0)
		{
			if ((app.scr_hensu[4000] & 2) == 0 || app.plyIdx == 0)
			{
				rc = 1;
			}
		}
		return rc;
	}

	/// <summary>
	/// Measures between the centres of the two characters' object boxes, each taken as position
	/// plus half the size. mod 0 uses sub_dis_get; any other value uses sub_dis_get_light.
	/// </summary>
	int chr_dis_get(GameLib app, int chr_no1, int chr_no2, int mod)
	{
		int x1 = app.gchr_object_x[chr_no1] + app.gchr_atr_size_x[chr_no1] / 2;
		int y1 = app.gchr_object_y[chr_no1] + app.gchr_atr_size_y[chr_no1] / 2;
		int dis;
		if (mod == 0)
		{
			dis = sub_dis_get(app, x1, y1, app.gchr_object_x[chr_no2] + app.gchr_atr_size_x[chr_no2] / 2, app.gchr_object_y[chr_no2] + app.gchr_atr_size_y[chr_no2] / 2);
		}
		else
		{
			dis = sub_dis_get_light(app, x1, y1, app.gchr_object_x[chr_no2] + app.gchr_atr_size_x[chr_no2] / 2, app.gchr_object_y[chr_no2] + app.gchr_atr_size_y[chr_no2] / 2);
		}
		return dis;
	}

	/// <summary>
	/// Grows gchr_idx's box by siz toward direction vec (0-7); any other vec grows all four sides.
	/// Returns 1 on overlap with trg, and edges that only touch do not count. For example, a
	/// 16-wide box at x 0 spans 0..15, and vec 0 with siz 8 makes it 0..23.
	/// </summary>
	int chr_wid_range_chk(GameLib app, int gchr_idx, int trg, int vec, int siz)
	{
		// The box is built from gchr_x/y rather than the object coordinates, with the right and
		// bottom edges inclusive.
		int left = app.gchr_x[gchr_idx];
		int top = app.gchr_y[gchr_idx];
		int x1, y1;
		int right = app.gchr_x[gchr_idx] + (app.gchr_atr_size_x[gchr_idx] - 1);
		int bottom = app.gchr_y[gchr_idx] + (app.gchr_atr_size_y[gchr_idx] - 1);
		if (vec == 0)
		{
			right += siz;
		}
		else if (vec == 1)
		{
			top -= siz;
		}
		else if (vec == 2)
		{
			left -= siz;
		}
		else if (vec == 3)
		{
			bottom += siz;
		}
		else if (vec == 4)
		{
			// Values 4 to 7 grow two sides at once: 4 right and top, 5 left and top, 6 left and
			// bottom, 7 right and bottom.
			right += siz;
			top -= siz;
		}
		else if (vec == 5)
		{
			left -= siz;
			top -= siz;
		}
		else if (vec == 6)
		{
			left -= siz;
			bottom += siz;
		}
		else if (vec == 7)
		{
			right += siz;
			bottom += siz;
		}
		else
		{
			left -= siz;
			top -= siz;
			right += siz;
			bottom += siz;
		}
		x1 = app.gchr_x[trg];
		y1 = app.gchr_y[trg];
		int x2 = app.gchr_x[trg] + (app.gchr_atr_size_x[trg] - 1);
		int y2 = app.gchr_y[trg] + (app.gchr_atr_size_y[trg] - 1);
		if (left < x2 && right > x1 && top < y2 && bottom > y1)
		{
			return 1;
		}
		return 0;
	}
}
