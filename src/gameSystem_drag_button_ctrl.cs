/*
 * Per-frame scroll logic for dragged item lists and drum (wheel) pickers, with each slot's state
 * kept in arrays indexed by drag_id. drag_button_ctrl is called once per frame with input read
 * through drag_ctrl. It advances inertia or snap-back easing, folds whole cells of pixel offset
 * into the start index drag_btn_idx, and stores the leftover offset and index shift.
 * drag_button_draw_ctrl later reads those stored values to move the draw origin and pick the first
 * item to draw. dram_roll_init fills a drum slot's state, and dram_area_set then builds its touch
 * area from the sizes that init stored, so init has to run first.
 */
using UnityEngine;

public partial class gameSystem {
#region ◎アイテムドラム
	int[] drag_btn_select_idx = new int[3];	// ドラッグ枠3つ分
	int[] drag_btn_select_roll_cnt = new int[3];
	/// <summary>
	/// Drum item data for each slot; dram_roll_init stores the caller's arrays here as given.
	/// </summary>
	short[][] dram_roll_list = new short[3][];
	string[][] dram_roll_str_list = new string[3][];
	short[][] dram_roll_icon_list = new short[3][];
	int[] dram_roll_width = new int[3];
	int[] dram_roll_height = new int[3];
	/// <summary>
	/// dram_roll_init sets this to 1 when the drum was given exactly one item, and to 0 otherwise.
	/// </summary>
	sbyte[] dram_roll_move_flg = new sbyte[3];
	// ドラム＆リスト用ドラッグ制御 戻り値 -1:通常 KEY_DIR_4時:押下値
	int drag_button_ctrl(int drag_id, ref int list_start, ref int list_idx, bool flick_on, int dist)
	{
		int		dir;
		int		add_x, add_y;
		int		push_z;
		int		add_idx, addx, addy;
		int		width, height, list_all_num, retu_num, gyo_num, rev = 0;
		int		work, adds, list_end;
		int		ret_code = -1;
		int		move_mode = 0;

		//定義チェック//
		if (drag_set_flg[drag_id] == 0) {return -1;}
		//初期設定//
		width = drag_btn_width[drag_id];
		height = drag_btn_height[drag_id];
		list_all_num = drag_btn_list_all_num[drag_id];
		retu_num = drag_btn_retu[drag_id];
		gyo_num = drag_btn_gyo[drag_id];
		//設定押したかどうかチェック//
		drag_btn_stat[drag_id] = 0;
		dir = drag_ctrl(drag_id, out add_x, out add_y, out push_z, out addx, out addy, flick_on, 7, dist);//dragコントロール//
		// && binds tighter than ||, so it returns -1 in three cases: idle with no snap-back
		// pending, a list that fits on screen (unless this is a push), or a push that lands past
		// the last item.
		if ((dir == KEY_DIR_5 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0) || list_all_num <= gyo_num * retu_num && dir != KEY_DIR_4 || dir == KEY_DIR_4 && drag_btn_idx[drag_id] + push_z >= list_all_num) {return -1;}
		if (dir == KEY_DIR_5) {dir = 0;}
		drag_btn_stat[drag_id] = dir;

		add_idx = 0;
		//慣性スクロール中かチェック
		if (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
			// A new touch during inertia: the running offset is taken over through rev and the
			// speed is cleared, so the list stops under the finger.
			if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) {
				move_mode = 1;
				rev = 1;
				addx = drag_btn_addx[drag_id];
				addy = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;
			}
			else if (drag_btn_spdx[drag_id] != 0) {
				// Speed is fixed point, scaled by 65535, so speed/65535 is the pixel step for this
				// call; each call then keeps 85% of the speed.
				drag_btn_addx[drag_id] += drag_btn_spdx[drag_id] / 65535;
				drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] * 85 / 100;
				add_x = drag_btn_addx[drag_id];
				// Once the step falls between -5 and 5 pixels, inertia ends and the offset snaps
				// to whole cells.
				if (drag_btn_spdx[drag_id] / 65535 < 5 && drag_btn_spdx[drag_id] / 65535 > -5) {
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;
					work = add_x;
					add_x = 0;
					// Example with width 100 and work -270: idx moves on 2 cells, and the 70 left
					// over is more than half a cell, so idx moves on once more and hoseix becomes
					// 30, eased back by -10 per call.
					if (work < 0 && drag_btn_idx[drag_id] < list_all_num - gyo_num) {
						drag_btn_idx[drag_id] += work * -1 / width;
						if (drag_btn_idx[drag_id] > list_all_num - gyo_num) {drag_btn_idx[drag_id] = list_all_num - gyo_num;}
						else {
							if (work * -1 % width > width / 2) {
								drag_btn_idx[drag_id] ++;
								work = width + (work % width);
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = work % width;
							add_x = drag_btn_hoseix[drag_id];
							move_mode = 1;
						}
					}
					else if (work > 0 && drag_btn_idx[drag_id] > 0) {
						// Example with width 100 and work 30: idx steps back 1 and work becomes
						// -70; since 70 > 50, idx comes forward again and a 30 offset eases to 0.
						drag_btn_idx[drag_id] += work * -1 / width - 1;
						work = (work % width) - width;
						if (drag_btn_idx[drag_id] < 0) {drag_btn_idx[drag_id] = 0;}
						else {
							if (work * -1 % width > width / 2) {
								drag_btn_idx[drag_id] ++;
								work = width + (work % width);
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = work % width;
							add_x = drag_btn_hoseix[drag_id];
							move_mode = 1;
						}
					}
				}
				else {move_mode = 1;}
			}
			else {
				drag_btn_addy[drag_id] += drag_btn_spdy[drag_id] / 65535;
				drag_btn_spdy[drag_id] = drag_btn_spdy[drag_id] * 85 / 100;
				add_y = drag_btn_addy[drag_id];
				if (drag_btn_spdy[drag_id] / 65535 < 5 && drag_btn_spdy[drag_id] / 65535 > -5) {
					// The easing step is the last inertia speed in pixels, made positive and at
					// least 1.
					adds = drag_btn_spdy[drag_id] / 65535;
					if (adds < 0) {adds *= -1;}
					else if (adds == 0) {adds = 1;}
					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;
					work = add_y;
					add_y = 0;
					// Unlike the horizontal case, this always moves on to the next row and eases
					// the remainder; there is no half-cell check.
					if (work < 0 && drag_btn_idx[drag_id] < list_all_num - gyo_num * retu_num) {
						drag_btn_idx[drag_id] += work * -1 / height * retu_num;
						if (drag_btn_idx[drag_id] > list_all_num - gyo_num * retu_num) {drag_btn_idx[drag_id] = list_all_num - gyo_num * retu_num;}
						else {
							drag_btn_idx[drag_id] += retu_num;
							work = height + (work % height);
							drag_btn_hosei_addy[drag_id] = -adds;
							drag_btn_hoseiy[drag_id] = work % height;
							add_y = drag_btn_hoseiy[drag_id];
						}
						move_mode = 1;
					}
					else if (work > 0 && drag_btn_idx[drag_id] > 0) {
						drag_btn_idx[drag_id] += work * -1 / height * retu_num - retu_num;
						work = (work % height) - height;
						if (drag_btn_idx[drag_id] < 0) {drag_btn_idx[drag_id] = 0;}
						else {
							drag_btn_hosei_addy[drag_id] = adds;
							drag_btn_hoseiy[drag_id] = work % height;
							add_y = drag_btn_hoseiy[drag_id];
						}
						move_mode = 1;
					}
				}
				else {move_mode = 1;}
			}
		}
		else if (drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
			// A touch during snap-back: the easing offset is taken over through rev and cleared.
			if (drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) {
				move_mode = 1;
				rev = 2;
				addx = drag_btn_hoseix[drag_id];
				addy = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
			}
			else {
				if (drag_btn_hoseix[drag_id] != 0) {
					drag_btn_hoseix[drag_id] += drag_btn_hosei_addx[drag_id];
					work = drag_btn_hoseix[drag_id];
					if (work < 0) {work *= -1;}
					// Horizontal easing stops once the offset is under 10 pixels or has reached a
					// full cell.
					if (work < 10 || work >= width) {
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}
					add_x = drag_btn_hoseix[drag_id];
					move_mode = 1;
				}
				if (drag_btn_hoseiy[drag_id] != 0) {
					drag_btn_hoseiy[drag_id] += drag_btn_hosei_addy[drag_id];
					work = drag_btn_hoseiy[drag_id];
					if (work < 0) {work *= -1;}
					adds = drag_btn_hosei_addy[drag_id];
					if (adds < 0) {adds *= -1;}
					// Vertical easing stops when the offset is smaller than its own step or has
					// reached a full row.
					if (work < adds || work >= height) {
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}
					add_y = drag_btn_hoseiy[drag_id];
					move_mode = 1;
				}
			}
		}
		else if (dir == 0) {
			// Finger released with no inertia running: any offset left over from the drag is
			// snapped to whole cells.
			if (add_x != 0 || add_y != 0) {
				work = add_x;
				adds = add_y;
				add_x = 0;
				add_y = 0;
				if (drag_btn_mode[drag_id] == 0) {
					if (work < 0 && drag_btn_idx[drag_id] < list_all_num - gyo_num) {
						drag_btn_idx[drag_id] += work * -1 / width;
						if (drag_btn_idx[drag_id] > list_all_num - gyo_num) {drag_btn_idx[drag_id] = list_all_num - gyo_num;}
						else {
							if (work * -1 % width > width / 2) {
								drag_btn_idx[drag_id] ++;
								work = width + (work % width);
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = work % width;
							add_x = drag_btn_hoseix[drag_id];
							move_mode = 1;
						}
					}
					else if (work > 0 && drag_btn_idx[drag_id] > 0) {
						drag_btn_idx[drag_id] += work * -1 / width - 1;
						work = (work % width )- width;
						if (drag_btn_idx[drag_id] < 0) {drag_btn_idx[drag_id] = 0;}
						else {
							if (work * -1 % width > width / 2) {
								drag_btn_idx[drag_id] ++;
								work = width + (work % width);
								drag_btn_hosei_addx[drag_id] = -10;
							}
							else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = work % width;
							add_x = drag_btn_hoseix[drag_id];
							move_mode = 1;
						}
					}
				}
				else {
					//drag_btn_mode == 1
					if (adds < 0 && drag_btn_idx[drag_id] < list_all_num - retu_num * gyo_num) {
						// Vertical mode moves in steps of retu_num items per row and eases at 10
						// pixels per call.
						drag_btn_idx[drag_id] += adds * -1 / height * retu_num;
						if (drag_btn_idx[drag_id] > list_all_num - retu_num * gyo_num) {drag_btn_idx[drag_id] = list_all_num - retu_num * gyo_num;}
						else {
							drag_btn_idx[drag_id] += retu_num;
							adds = height + (adds % height);
							drag_btn_hosei_addy[drag_id] = -10;
							drag_btn_hoseiy[drag_id] = adds % height;
							add_y = drag_btn_hoseiy[drag_id];
							move_mode = 1;
						}
					}
					else if (adds > 0 && drag_btn_idx[drag_id] > 0) {
						drag_btn_idx[drag_id] += adds * -1 / height * retu_num - retu_num;
						adds = (adds % height) - height;
						if (drag_btn_idx[drag_id] < 0) {drag_btn_idx[drag_id] = 0;}
						else {
							drag_btn_hosei_addy[drag_id] = 10;
							drag_btn_hoseiy[drag_id] = adds % height;
							add_y = drag_btn_hoseiy[drag_id];
							move_mode = 1;
						}
					}
				}
			}
		}
		else if (dir >= 2 && dir <= KEY_DIR_3) {
			// dir values from 2 to KEY_DIR_3 are flicks; move_mode 3 sets the inertia speed below.
			move_mode = 3;
		}
		else if (dir == 1) {
			// dir 1 is an active drag (move_mode 2), during which the end clamps also shift the
			// drag start point.
			move_mode = 2;
		}
		else if (dir == KEY_DIR_4) {
			// A push gives back push_z, the offset within the visible list of the item that was
			// pressed.
			ret_code = push_z;
		}
		// Takes over an interrupted motion: whole cells go into drag_btn_idx, and the remainder
		// becomes the new drag start offset, so drawing does not jump.
		if (rev != 0) {
			work = addx;
			adds = addy;
			move_mode = 1;
			if (drag_btn_mode[drag_id] == 0) {
				drag_btn_idx[drag_id] += work * -1 / width;
				add_x = work % width;
				drag_ctrl_start_pos_set(drag_id, -add_x, 0);
			}
			else {
				drag_btn_idx[drag_id] += adds * -1 / height * retu_num;
				add_y = adds % height;
				drag_ctrl_start_pos_set(drag_id, 0, -add_y);
			}
			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}
		//リスト＆ドラム追加処理
		if (move_mode != 0) {
			// Splits the pixel offset into add_idx cells and a remainder; afterwards add_x/add_y
			// lie in (-cell, 0], so drawing always starts at the cell to the left or above.
			work = add_x;
			adds = add_y;
			if (drag_btn_mode[drag_id] == 0) {
				if (add_x < 0) {
					// Scrolling past the last start index (list_all_num - gyo_num) clamps it there
					// and ends any inertia.
					add_idx = add_x * -1 / width;
					add_x %= width;
					if (drag_btn_idx[drag_id] + add_idx >= list_all_num - gyo_num) {
						add_x = 0;
						drag_btn_idx[drag_id] = list_all_num - gyo_num;
						add_idx = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						if (move_mode == 2) {
							// While dragging at a clamp, the drag start follows the finger, so
							// pulling back starts moving at once.
							drag_start_x[drag_id] = work + drag_start_x[drag_id];
							drag_start_y[drag_id] = adds + drag_start_y[drag_id];
						}
					}
				}
				else if (add_x > 0) {
					// Example with width 100 and add_x 30: add_idx is -1 and add_x is -70, so one
					// earlier item is drawn 70 pixels left of the origin.
					add_idx = add_x * -1 / width - 1;
					add_x = (add_x % width) - width;
					if (drag_btn_idx[drag_id] + add_idx < 0) {
						add_x = 0;
						drag_btn_idx[drag_id] = 0;
						add_idx = 0;
						drag_btn_addx[drag_id] = 0;
						drag_btn_spdx[drag_id] = 0;
						if (move_mode == 2) {
							drag_start_x[drag_id] = work + drag_start_x[drag_id];
							drag_start_y[drag_id] = adds + drag_start_y[drag_id];
						}
					}
				}
				if (dir >= 10 && dir <= KEY_DIR_SC_DN) {
					// Flick speed grows with dir: the lowest value in each range gives 20 pixels
					// per call, and each step above adds 10. The sign sets the direction.
					drag_btn_spdx[drag_id] = -(20 + (dir - 10) * 10) * 65535;
					drag_btn_addx[drag_id] = work;
				}
				else if (dir >= 2 && dir <= 5) {
					drag_btn_spdx[drag_id] = (20 + (dir - 2) * 10) * 65535;
					drag_btn_addx[drag_id] = work;
				}
			}
			else {
				if (add_y < 0) {
					add_idx = add_y * -1 / height * retu_num;
					add_y %= height;
					// Rounds the count up to a whole row. Example: 10 items in 3 columns gives 12,
					// so with 2 rows the last start index is 6.
					list_end = (list_all_num + (retu_num - 1)) / retu_num * retu_num;
					if (drag_btn_idx[drag_id] + add_idx >= list_end - gyo_num * retu_num) {
						add_y = 0;
						drag_btn_idx[drag_id] = list_end - gyo_num * retu_num;
						add_idx = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						if (move_mode == 2) {
							drag_start_x[drag_id] = work + drag_start_x[drag_id];
							drag_start_y[drag_id] = adds + drag_start_y[drag_id];
						}
					}
				}
				else if (add_y > 0) {
					add_idx = add_y * -1 / height * retu_num - retu_num;
					add_y = (add_y % height) - height;
					if (drag_btn_idx[drag_id] + add_idx < 0) {
						add_y = 0;
						drag_btn_idx[drag_id] = 0;
						add_idx = 0;
						drag_btn_addy[drag_id] = 0;
						drag_btn_spdy[drag_id] = 0;
						if (move_mode == 2) {
							drag_start_x[drag_id] = work + drag_start_x[drag_id];
							drag_start_y[drag_id] = adds + drag_start_y[drag_id];
						}
					}
				}
				if (dir >= 6 && dir <= 9) {
					drag_btn_spdy[drag_id] = -(20 + (dir - 6) * 10) * 65535;
					drag_btn_addy[drag_id] = adds;
				}
				else if (dir >= 14 && dir <= KEY_DIR_3) {
					drag_btn_spdy[drag_id] = (20 + (dir - 14) * 10) * 65535;
					drag_btn_addy[drag_id] = adds;
				}
			}
		}
		//描画用補正リストインデックス作成
		list_start = drag_btn_idx[drag_id];
		// With the offset at rest, the cursor list_idx is pulled into the visible window. Example:
		// start 6, 2 rows of 3, list_idx 14 moves one row up to 11; list_idx 2 becomes 6 + 2%3 =
		// 8.
		if (add_x == 0 && add_y == 0) {
			if (list_idx < list_start + add_idx) {
				list_idx = list_start + (add_idx + (list_idx % retu_num));
			}
			else if (list_idx >= list_start + add_idx + gyo_num * retu_num) {
				list_idx = list_idx - ((list_idx - (list_start + add_idx + gyo_num * retu_num)) / retu_num + 1) * retu_num;
			}
		}
		// Stored for drag_button_draw_ctrl, which applies them during drawing.
		drag_btn_add_idx[drag_id] = add_idx;
		drag_btn_add_posx[drag_id] = add_x;
		drag_btn_add_posy[drag_id] = add_y;
		return ret_code;
	}
	// ドラム描画位置補正 1:描画有 0:描画無
	int drag_button_draw_ctrl(int drag_id, ref int x, ref int y, ref int list_start)
	{
		int		add, cnt;//idxとxシフト用
		int		shift_x, shift_y;
		int		ret_code;
		int		list_all_num, retu_num, gyo_num;
		//形態セーブ//
		GameLib gamelb = gameLibWork;
		
		//初期設定//
		if (drag_set_flg[drag_id] == 0) {return 0;}
		list_all_num = drag_btn_list_all_num[drag_id];
		retu_num = drag_btn_retu[drag_id];
		gyo_num = drag_btn_gyo[drag_id];

		add = drag_btn_idx[drag_id];
		add += drag_btn_add_idx[drag_id];

		if (drag_btn_mode[drag_id] == 0) {
			//横ドラム
			cnt = gyo_num;
			if (drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {cnt++;}
		}
		else {
			cnt = gyo_num * retu_num;
			if (drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {cnt += retu_num;}
		}
		shift_x = shift_y = 0;
		// Drawing is shifted while dragging (stat 1) or while inertia or snap-back is running;
		// only the scroll axis is shifted.
		if (drag_btn_stat[drag_id] == 1 || (drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0)) {
			if (drag_btn_mode[drag_id] == 0) {shift_x = drag_btn_add_posx[drag_id];}//横
			else {shift_y = drag_btn_add_posy[drag_id];}//縦
			ret_code = 1;
		}
		else {ret_code = 0;}
		
		// On 1, x/y carry the pixel shift and list_start is the first item to draw, which may lie
		// one cell before drag_btn_idx.
		if (ret_code != 0 || drag_btn_stat[drag_id] == 1) {
			x += shift_x;
			y += shift_y;
			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Sets up slot drag_id as a one-column drum showing dsp_max cells; all motion state is reset,
	/// and select_idx is stored as given.
	/// </summary>
	void dram_roll_init(int drag_id, int mode, int dram_width, int dram_height, short[] dram_list, string[] dram_str_list, short[] dram_icon_list, int width, int height, int list_all_num, int dsp_max, int idx, int select_idx)
	{
		int cnt, buf_cnt, list_org;
		
		list_org = list_all_num;
		
		// A list no longer than dsp_max is copied end to end until it is longer. Example: 2 items
		// with dsp_max 5 grow 2→4→6. The caller's arrays must hold the larger count.
		if (list_all_num <= dsp_max) {
			buf_cnt = list_all_num;
			for (; list_all_num <= dsp_max;) {
				for (cnt = 0; cnt < buf_cnt; cnt++) {
					// Each pass copies the first buf_cnt entries, so the repeats keep the original
					// order.
					dram_list[cnt + list_all_num] = dram_list[cnt];
					if (dram_str_list != null) {
						dram_str_list[cnt + list_all_num] = dram_str_list[cnt];
					}
					if (dram_icon_list != null) {
						dram_icon_list[cnt + list_all_num] = dram_icon_list[cnt];
					}
				}
				list_all_num += (short)buf_cnt;//元の数を追加
			}
		}
		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id] = 1;//列数は1固定
		drag_btn_gyo[drag_id] = dsp_max;
		// A negative idx counts back from the end of the enlarged list; -1 gives its last item.
		if (idx < 0) {idx += list_all_num;}
		drag_btn_stat[drag_id] = 0;
		drag_btn_idx[drag_id] = idx;
		drag_btn_add_idx[drag_id] = 0;
		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
		drag_btn_add_posx[drag_id] = 0;
		drag_btn_add_posy[drag_id] = 0;
		drag_btn_select_idx[drag_id] = select_idx;
		drag_btn_select_roll_cnt[drag_id] = 0;
		//list
		dram_roll_list[drag_id] = dram_list;
		dram_roll_str_list[drag_id] = dram_str_list;
		dram_roll_icon_list[drag_id] = dram_icon_list;
		//サイズ代入
		dram_roll_width[drag_id] = dram_width;
		dram_roll_height[drag_id] = dram_height;
		dram_roll_move_flg[drag_id] = 0;
		// The test uses the count before copying, so a single original item is flagged even after
		// it has been repeated.
		if (list_org == 1) {dram_roll_move_flg[drag_id] = 1;}
	}
	public void dram_area_set(int drag_id, int x, int y, int x2, int y2, int wh2, int ht2)
	{
		// The cell is centred horizontally in the drum box. The y offset places the middle row at
		// the box centre. Example: box height 200, cell 40, 5 rows gives 100-20-80 = 0.
		drag_area_set_sub(drag_id, x, y, dram_roll_width[drag_id], dram_roll_height[drag_id], x2, y2, wh2, ht2, (dram_roll_width[drag_id] - drag_btn_width[drag_id]) / 2, dram_roll_height[drag_id] / 2 - drag_btn_height[drag_id] / 2 - drag_btn_height[drag_id] * (drag_btn_gyo[drag_id] / 2), drag_btn_gyo[drag_id], 1,
		drag_btn_width[drag_id], drag_btn_height[drag_id], 0, drag_btn_height[drag_id]);
	}
#endregion	
}
