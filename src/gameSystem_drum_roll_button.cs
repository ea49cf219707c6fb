/*
 * Runs per-frame scrolling, snapping and item selection for grid button lists identified by
 * drag_id. It also detects flicks, clears the key buffers, tracks double taps for up to three
 * fingers and reads a 10x10 cursor table. dram_button_ctrl takes the direction and offsets from
 * drag_ctrl, advances inertia or snap-back animations and folds whole-item pixel offsets into the
 * top index drag_btn_idx. It leaves the index delta and leftover pixel offsets in
 * drag_btn_add_idx, drag_btn_add_posx and drag_btn_add_posy, which dram_button_draw_ctrl reads to
 * shift drawing. With drag_btn_mode 0 the list scrolls on x, with the index clamped to
 * 0..all_num-gyo; any other mode scrolls on y and mostly wraps the index by the item count.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Enable switch for double-tap tracking, set only through double_touch_init; while false,
	/// double_touch_ctrl does nothing and double_touch_chk always returns false.
	/// </summary>
	bool double_touch_chk_flg;

	/// <summary>
	/// Ten rows, each allocated as int[10] by dim_key_work_init and set back to null by
	/// dim_key_work_free; check_dim_csr_idx indexes it by cursor x then y.
	/// </summary>
	private int[][] check_key_dim_tbl = new int[10][];	// 10x10 (行はcheck_dim_key_initで確保)



	/// <summary>
	/// Per-touch positions for up to three touches; flick_chk treats -1 in slot 0 as no touch this
	/// frame, and the last_ arrays as the previous frame's touch.
	/// </summary>
	private int[] touch_pos_x = new int[3];
	private int[] touch_pos_y = new int[3];
	private int[] last_touch_pos_x = new int[3];
	private int[] last_touch_pos_y = new int[3];

	/// <summary>
	/// realtimeSinceStartup of each finger's first tap, compared against a 0.3 second window in
	/// double_touch_ctrl.
	/// </summary>
	private float[] double_touch_chk_time = new float[3];
	/// <summary>
	/// Per finger: 0 idle, 1 first tap seen, 2 double tap detected; 2 is cleared at the start of
	/// the next double_touch_ctrl call.
	/// </summary>
	private byte[] double_touch_stat = new byte[3];








	/// <summary>
	/// Returns -1 unless a selection (KEY_DIR_4) is accepted while idle, in which case it returns
	/// the item index from drag_ctrl. list_start always comes back as the top index, and list_idx
	/// is written only when no pixel offset remains, so the selection is never read mid-scroll.
	/// </summary>
	private int dram_button_ctrl(int drag_id, ref int list_start , ref int list_idx , bool flick_on , long key ) {
		int dir,off_x,off_y,list_wk;
		int ret = 0,move = 0,key_move = 0;
		int ret2 = -1;
		int sub_off_x = 0,sub_off_y = 0;
		int work = 0 , tmp_off_x = 0 , tmp_off_y = 0;

		// An unset list leaves both ref outputs untouched.
		if(drag_set_flg[drag_id] == 0) return -1;

		int width = drag_btn_width[drag_id];
		int height = drag_btn_height[drag_id];
		int all_num = drag_btn_list_all_num[drag_id];
		int retu = drag_btn_retu[drag_id];
		int gyo = drag_btn_gyo[drag_id];

		drag_btn_stat[drag_id] = 0;

		dir = drag_ctrl(drag_id,out off_x,out off_y,out list_wk,out sub_off_x , out sub_off_y , flick_on , 7, 6);

		// When every item fits on screen (all_num <= gyo*retu) nothing can scroll, so only a
		// selection is let through.
		if(all_num <= (gyo * retu) && dir != KEY_DIR_4) {
			return -1;
		}
		if(dram_roll_move_flg[drag_id] != 0) {
			if(dir != KEY_DIR_4)return -1;
		}
		{
			// A selection is kept only if it hits the selected item (while the roll flag is set)
			// or an item at most one away from it (otherwise); any other tap is turned into dir 0.
			if(dir == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1) {
				if(dram_roll_move_flg[drag_id] != 0 && drag_btn_select_idx[drag_id] != list_wk) {
					dir = 0;
				} else if(dram_roll_move_flg[drag_id] == 0 && (drag_btn_select_idx[drag_id]-1 > list_wk || drag_btn_select_idx[drag_id]+1 < list_wk)) {
					dir = 0;
				}
			}
		}
		{
			if(dir == KEY_DIR_5) {
				dir = 0;
			}
		}

		drag_btn_stat[drag_id] = dir;
		sub_off_x = 0;

		// Inertia branch. A nonzero speed means the list is still coasting from a fling.
		if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
			// A new touch during inertia stops it; the offset coasted so far goes to tmp_off_x/y
			// and is folded into the index in the move block below.
			if(drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) {
				ret = 1;
				move = 1;

				tmp_off_x = drag_btn_addx[drag_id];
				tmp_off_y = drag_btn_addy[drag_id];
				drag_btn_spdx[drag_id] = 0;
				drag_btn_spdy[drag_id] = 0;
				drag_btn_addx[drag_id] = 0;
				drag_btn_addy[drag_id] = 0;
				drag_btn_select_roll_cnt[drag_id] = 0;
			} else if(drag_btn_spdx[drag_id] != 0) {
				// Horizontal speed loses 5 per frame toward zero; once it is inside -5..5 the
				// coast stops and the accumulated offset is snapped to whole items.
				drag_btn_addx[drag_id] = drag_btn_addx[drag_id] + drag_btn_spdx[drag_id];
				if(drag_btn_spdx[drag_id] > 0) {
					drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] - 5;
				} else if(drag_btn_spdx[drag_id] < 0) {
					drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] +5;
				}
				off_x = drag_btn_addx[drag_id];
				if(drag_btn_spdx[drag_id] < 5 && drag_btn_spdx[drag_id] > -5) {
					drag_btn_addx[drag_id] = 0;
					drag_btn_spdx[drag_id] = 0;

					// Snap example with width 100 and work -270: idx grows by 2; the remainder of
					// 70 exceeds 50, so one more item is added, work becomes 30 and the list eases
					// back by 10 per frame.
					work = off_x;
					off_x = 0;
					if(work < 0 && drag_btn_idx[drag_id] < all_num-gyo) {
						drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + (work * -1 / width);
						if(drag_btn_idx[drag_id] >  all_num-gyo) {
							drag_btn_idx[drag_id] = all_num - gyo;
						} else {
							if((work*-1) % width > width/2) {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + 1;
								work = width + (work % width);
								drag_btn_hosei_addx[drag_id] = -10;
							} else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = (work % width);
							off_x = drag_btn_hoseix[drag_id];
							ret = 1;
						}
					} else if(work > 0 && drag_btn_idx[drag_id] > 0) {
						drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + (work *-1 / width) -1;
						work = (work % width) - width;
						if(drag_btn_idx[drag_id] < 0 ) {
							drag_btn_idx[drag_id] = 0;
						} else {
							if((work*-1) % width > width/2) {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + 1;
								work = width + (work % width);
								drag_btn_hosei_addx[drag_id] = -10;
							} else {
								drag_btn_hosei_addx[drag_id] = 10;
							}
							drag_btn_hoseix[drag_id] = (work % width);
							off_x = drag_btn_hoseix[drag_id];
							ret = 1;
						}
					}
				} else {
					ret = 1;
				}
			} else {
				// Vertical speed is fixed point scaled by 65535, so only speed/65535 pixels are
				// added each frame, and the speed keeps 85% of itself per frame.
				drag_btn_addy[drag_id] = drag_btn_addy[drag_id] + drag_btn_spdy[drag_id]/65535;
				drag_btn_spdy[drag_id] = (drag_btn_spdy[drag_id]*85)/100;
				off_y = drag_btn_addy[drag_id];

				// The final integer speed, made positive and raised to 1 when it is 0, becomes the
				// per-frame step of the snap-back below.
				if(drag_btn_spdy[drag_id]/65535 < 5 && drag_btn_spdy[drag_id]/65535 > -5) {
					int work2 = drag_btn_spdy[drag_id] / 65535;
					if(work2 < 0) work2= work2*-1;
					else if(work2 == 0) work2 = 1;
					drag_btn_addy[drag_id] = 0;
					drag_btn_spdy[drag_id] = 0;

					work = off_y;
					off_y = 0;
					// Example with height 80, retu 2 and work -200: idx gains 2*2, and the nonzero
					// remainder -40 adds one more row (idx +6). work becomes 40, and the list
					// drifts back to rest; an index past the end wraps to the start.
					if(work < 0) {
						drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + ((work*-1) / height) * retu;

						if(work % height != 0) {
							drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + retu;
						}
						work = height + (work % height);

						drag_btn_hosei_addy[drag_id] = -work2;
						if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) {
							drag_btn_idx[drag_id] = drag_btn_idx[drag_id] - drag_btn_list_all_num[drag_id];
						}
						drag_btn_hoseiy[drag_id] = (work % height);
						off_y = drag_btn_hoseiy[drag_id];
						ret = 1;
					} else if(work > 0) {
						// Scrolling back is done only when not at index 0, or when the last drawn
						// delta was negative; a negative index wraps by adding the item count.
						if(drag_btn_idx[drag_id] > 0 || drag_btn_add_idx[drag_id] < 0) {
							if(work % height == 0) {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + ((work*-1) / height) * retu;
							} else {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + ((work*-1) / height) * retu - retu;
							}
							work = (work % height) - height;
							if(drag_btn_idx[drag_id] < 0 ) {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + drag_btn_list_all_num[drag_id];
							}
							drag_btn_hosei_addy[drag_id] = work2;
							drag_btn_hoseiy[drag_id] = (work % height);
							off_y = drag_btn_hoseiy[drag_id];
							ret = 1;
						}
					}
				} else {
					ret = 1;
				}
			}
		} else if(drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
			// A touch during snap-back cancels it the same way as inertia, handing the remaining
			// correction offset to the move block.
			if(drag_start_x[drag_id] != -1 || drag_start_y[drag_id] != -1) {
				ret = 1;
				move = 2;

				tmp_off_x = drag_btn_hoseix[drag_id];
				tmp_off_y = drag_btn_hoseiy[drag_id];
				drag_btn_hoseix[drag_id] = 0;
				drag_btn_hoseiy[drag_id] = 0;
				drag_btn_hosei_addx[drag_id] = 0;
				drag_btn_hosei_addy[drag_id] = 0;
				drag_btn_select_roll_cnt[drag_id] = 0;
			} else {
				if(drag_btn_hoseix[drag_id] != 0) {
					// Each frame adds the step; once the remaining distance is under 10 (x) or
					// under one step (y), or reaches a full item, the correction ends.
					drag_btn_hoseix[drag_id] = drag_btn_hoseix[drag_id] + drag_btn_hosei_addx[drag_id];
					work = drag_btn_hoseix[drag_id];
					if(work < 0) work = work*-1;
					if(work < 10 || work >= width) {
						drag_btn_hoseix[drag_id] = 0;
						drag_btn_hosei_addx[drag_id] = 0;
					}
					off_x = drag_btn_hoseix[drag_id];
					ret = 1;
				}

				if(drag_btn_hoseiy[drag_id] != 0) {
					drag_btn_hoseiy[drag_id] = drag_btn_hoseiy[drag_id] + drag_btn_hosei_addy[drag_id];
					work = drag_btn_hoseiy[drag_id];
					if(work < 0) work = work*-1;
					list_wk = drag_btn_hosei_addy[drag_id];
					if(list_wk < 0) list_wk = list_wk*-1;
					if(work < list_wk || work >= height) {
						drag_btn_hoseiy[drag_id] = 0;
						drag_btn_hosei_addy[drag_id] = 0;
					}
					off_y = drag_btn_hoseiy[drag_id];
					ret = 1;
				}
			}
		} else {
			// After a key-driven roll this re-issues the pending selection as KEY_DIR_4 on the
			// next idle frame, once the roll has settled.
			if(drag_btn_select_roll_cnt[drag_id] > 0) {
				drag_btn_select_roll_cnt[drag_id] = 0;
				list_wk = drag_btn_select_idx[drag_id];
				dir = KEY_DIR_4;
				drag_btn_stat[drag_id] = dir;
			}

			// The KEY_DIR_4 part is true when list_wk differs from the selected index, which
			// starts a one-row roll toward the tapped item.
			if(dir == 0 || (dir == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1 && (drag_btn_select_idx[drag_id]-1 >= list_wk || drag_btn_select_idx[drag_id]+1 <= list_wk))) {
				// Key bit 1 rolls by +10 pixels, the other bit in mask 9 by -10, only when there
				// is no drag offset.
				if((key & 9) != 0 && off_x == 0 && off_y == 0 ) {
					if((key & 1) != 0) {
						off_y = 10;
					} else {
						off_y = -10;
					}
					key_move = 1;
				} else if(dir == KEY_DIR_4 && drag_btn_select_idx[drag_id] != -1) {
					if(drag_btn_select_idx[drag_id]-1 >= list_wk) {
						off_y = 10;
					} else if(drag_btn_select_idx[drag_id]+1 <= list_wk) {
						off_y = -10;
					}
					key_move = 1;
					dir = 0;
					drag_btn_stat[drag_id] = dir;
					drag_btn_select_roll_cnt[drag_id] = 1;
				}
				if(off_x != 0 || off_y != 0) {
					work = off_x;
					list_wk = off_y;
					off_x = 0;
					off_y = 0;
					if(drag_btn_mode[drag_id] == 0) {
						if(work < 0 && drag_btn_idx[drag_id] < all_num-gyo) {
							drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + (work * -1 / width);
							if(drag_btn_idx[drag_id] >  all_num-gyo) {
								drag_btn_idx[drag_id] = all_num - gyo;
							} else {
								if((work*-1) % width > width/2) {
									drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + 1;
									work = width + (work % width);
									drag_btn_hosei_addx[drag_id] = -10;
								} else {
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = (work % width);
								off_x = drag_btn_hoseix[drag_id];
								ret = 1;
							}
						} else if(work > 0 && drag_btn_idx[drag_id] > 0) {
							drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + (work *-1 / width) -1;
							work = (work % width) - width;
							if(drag_btn_idx[drag_id] < 0 ) {
								drag_btn_idx[drag_id] = 0;
							} else {
								if((work*-1) % width > width/2) {
									drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + 1;
									work = width + (work % width);
									drag_btn_hosei_addx[drag_id] = -10;
								} else {
									drag_btn_hosei_addx[drag_id] = 10;
								}
								drag_btn_hoseix[drag_id] = (work % width);
								off_x = drag_btn_hoseix[drag_id];
								ret = 1;
							}
						}
					} else {
						// key_move forces rounding to the next row, so a 10-pixel key roll always
						// moves a whole row.
						if(list_wk < 0) {
							drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + ((list_wk * -1 / height)*retu);
							if((list_wk*-1) % height > height/2 || key_move != 0) {
								if(list_wk % height != 0) {
									drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + retu;
								}
								if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) {
									drag_btn_idx[drag_id] = drag_btn_idx[drag_id] - drag_btn_list_all_num[drag_id];
								}
								list_wk = height + (list_wk % height);
								drag_btn_hosei_addy[drag_id] = -10;
							} else {
								drag_btn_hosei_addy[drag_id] = 10;
							}
							drag_btn_hoseiy[drag_id] = (list_wk % height);
							off_y = drag_btn_hoseiy[drag_id];
							ret = 1;
						} else if(list_wk > 0) {
							// Example with height 80 and list_wk 10 from a key: idx drops by one
							// row and the display starts at -70. Because key_move blocks rounding
							// back, it then eases up by 10 per frame.
							if(list_wk % height == 0) {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + ((list_wk * -1 / height)*retu);
							} else {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + ((list_wk * -1 / height)*retu) - retu;
							}
							list_wk = (list_wk % height) - height;
							if(drag_btn_idx[drag_id] < 0 ) {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + drag_btn_list_all_num[drag_id];
							}
							if((list_wk*-1) % height > height/2 && key_move == 0) {
								drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + retu;
								list_wk = height + (list_wk % height);
								drag_btn_hosei_addy[drag_id] = -10;
							} else {
								drag_btn_hosei_addy[drag_id] = 10;
							}
							drag_btn_hoseiy[drag_id] = (list_wk % height);
							off_y = drag_btn_hoseiy[drag_id];
							ret = 1;
						}
					}
				}
			} else if(dir >= 2 && dir <= KEY_DIR_3) {
				ret = 3;
			} else if(dir == 1) {
				ret = 2;
			} else if(dir == KEY_DIR_4) {
				ret2 = list_wk;
			}
		}

		// Rebases an interrupted animation into the index and restarts the drag from the leftover
		// pixel offset, so the list does not jump when the finger lands.
		if(move != 0) {
			work = tmp_off_x;
			list_wk = tmp_off_y;
			ret = 1;
			if(drag_btn_mode[drag_id] == 0) {
				drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + (work * -1 / width);
				off_x = work % width;
				drag_ctrl_start_pos_set(drag_id , -off_x, 0);
			} else {
				drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + ((list_wk * -1 / height)*retu);
				off_y = list_wk % height;
				drag_ctrl_start_pos_set(drag_id , 0, -off_y);
			}
			// Vertical lists wrap in both directions; horizontal lists only wrap past the end, and
			// a negative index is clamped to 0.
			if(drag_btn_idx[drag_id] >= drag_btn_list_all_num[drag_id]) {
				drag_btn_idx[drag_id] = drag_btn_idx[drag_id] - drag_btn_list_all_num[drag_id];
			} else if(drag_btn_idx[drag_id] < 0) {
				if(drag_btn_mode[drag_id] != 0) {
					drag_btn_idx[drag_id] = drag_btn_idx[drag_id] + drag_btn_list_all_num[drag_id];
				} else {
					drag_btn_idx[drag_id] = 0;
				}
			}
			drag_btn_stat[drag_id] = drag_mode[drag_id];
		}

		if(ret != 0) {
			work = off_x;
			list_wk = off_y;
			// Splits the visible offset into whole items (sub_off_x) and a pixel remainder,
			// clamping at the ends for horizontal lists.
			if(drag_btn_mode[drag_id] == 0) {
				if(off_x < 0) {
					sub_off_x = off_x * -1 / width;
					off_x = off_x % width;

					if(drag_btn_idx[drag_id] + sub_off_x >=  all_num - gyo) {
						off_x = 0;
						drag_btn_idx[drag_id] = all_num - gyo;
						sub_off_x = 0;

						// While dragging at the clamp, the drag start is moved by the same offset
						// as the drag.
						if(ret == 2) {
							drag_start_x[drag_id] = work + drag_start_x[drag_id];
							drag_start_y[drag_id] = list_wk + drag_start_y[drag_id];
						}
					}
				} else if(off_x > 0) {
					sub_off_x = off_x * -1 / width  -1;
					off_x = (off_x % width) - width;

					if(drag_btn_idx[drag_id] + sub_off_x < 0 ) {
						off_x = 0;
						drag_btn_idx[drag_id] = 0;
						sub_off_x = 0;

						if(ret == 2) {
							drag_start_x[drag_id] = work + drag_start_x[drag_id];
							drag_start_y[drag_id] = list_wk + drag_start_y[drag_id];
						}
					}
				}
				// Starts a horizontal fling from the drag result: dir 10..KEY_DIR_SC_DN starts at
				// -30, with dir 11 doubled; dir 2..5 starts at KEY_DIR_16, with dir 3 doubled.
				if(dir >= 10 && dir <= KEY_DIR_SC_DN) {
					drag_btn_spdx[drag_id] = -30;
					if(dir == 11) {
						drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id] * 2;
					}
					drag_btn_addx[drag_id] = work;
				} else if(dir >= 2 && dir <=5) {
					drag_btn_spdx[drag_id] = KEY_DIR_16;
					if(dir == 3) {
						drag_btn_spdx[drag_id] = drag_btn_spdx[drag_id]*2;
					}
					drag_btn_addx[drag_id] = work;
				}
			} else {
				if(off_y < 0) {
					sub_off_x = off_y * -1 / height * retu;
					off_y = off_y % height;

					// list_start is reused here as the item count rounded up to full rows: all_num
					// 7 with retu 3 gives 9.
					list_start = ((all_num+(retu-1))/retu)*retu;
					if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
						// During inertia, scrolling past that end less about half a screen of rows
						// stops the coast there.
						if(drag_btn_idx[drag_id] + sub_off_x >=  list_start - (gyo-(gyo/2))*retu  && drag_btn_idx[drag_id] <  list_start - (gyo-(gyo/2))*retu - retu ) {
							off_y = 0;
							drag_btn_idx[drag_id] = list_start - (gyo-(gyo/2))*retu;
							sub_off_x = 0;

							drag_btn_addy[drag_id] = 0;
							drag_btn_spdy[drag_id] = 0;

							if(ret == 2) {
								drag_start_x[drag_id] = work + drag_start_x[drag_id];
								drag_start_y[drag_id] = list_wk + drag_start_y[drag_id];
							}
						}
					}
				} else if(off_y > 0) {
					sub_off_x = off_y * -1 / height * retu - retu;
					off_y = (off_y % height) - height;

					if(drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
						// Scrolling back past about half a screen of rows before the start stops
						// the coast with the index wrapped by all_num.
						if(drag_btn_idx[drag_id] + sub_off_x < (gyo/2) * retu * -1 ){
							off_y = 0;
							drag_btn_idx[drag_id] = (gyo/2) * retu * -1 + all_num;
							sub_off_x = 0;

							drag_btn_addy[drag_id] = 0;
							drag_btn_spdy[drag_id] = 0;

							if(ret == 2) {
								drag_start_x[drag_id] = work + drag_start_x[drag_id];
								drag_start_y[drag_id] = list_wk + drag_start_y[drag_id];
							}
						}
					}
				}
				// Vertical fling speeds are stored premultiplied by 65535, matching the division
				// in the inertia branch; each dir step adds 10 before scaling.
				if(dir >= 6 && dir <= 9) {
					drag_btn_spdy[drag_id] = -(KEY_DIR_6 + (dir-6) * 10) * 65535;
					drag_btn_addy[drag_id] = list_wk;
				} else if(dir >= 14 && dir <= KEY_DIR_3) {
					drag_btn_spdy[drag_id] = ((KEY_DIR_6 + (dir-14) * 10) * 65535);
					drag_btn_addy[drag_id] = list_wk;
				}
			}
		}

		list_start = drag_btn_idx[drag_id] ;

		// The selected item's absolute index wraps once by all_num, for example top 8 + select 3
		// with 10 items gives 1.
		if(off_x == 0 && off_y == 0) {
			list_idx = list_start + drag_btn_select_idx[drag_id];
			if(list_idx >= all_num) {
				list_idx = list_idx - all_num;
			}
		}

		// These three fields are what dram_button_draw_ctrl reads to offset the drawing.
		drag_btn_add_idx[drag_id] = sub_off_x;
		drag_btn_add_posx[drag_id] = off_x;
		drag_btn_add_posy[drag_id] = off_y;


		return ret2;
	}

	/// <summary>
	/// Shifts x or y by the last pixel offset on the list's scroll axis and returns 1 while the
	/// list is dragged, coasting or snapping. In that case list_start includes the whole-item
	/// delta; otherwise it is the plain top index and 0 is returned.
	/// </summary>
	private int dram_button_draw_ctrl(int drag_id, ref int x , ref int y , ref int list_start) {
		int width, height,list_wk, top;
		int ret =0;
		int retu,gyo,all_num;

		GameLib gLib = gameLibWork;
		if(drag_set_flg[drag_id] == 0) return 0;

		all_num = drag_btn_list_all_num[drag_id];
		retu = drag_btn_retu[drag_id];
		gyo = drag_btn_gyo[drag_id];

		list_wk = drag_btn_idx[drag_id];
		list_wk = list_wk + drag_btn_add_idx[drag_id];

		if(drag_btn_mode[drag_id] == 0) {
			top = gyo;
			if(drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 ||
				drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ||
				drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
				top++;
			}
		} else {
			top = gyo * retu;
			if(drag_btn_add_posx[drag_id] != 0 || drag_btn_add_posy[drag_id] != 0 ||
				drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ||
				drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0) {
				top = top + retu;
			}
		}

		width = height = 0;
		// Only the axis of drag_btn_mode is shifted, so a horizontal list never moves vertically.
		if(drag_btn_stat[drag_id] == 1 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ||
			drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {
			if(drag_btn_mode[drag_id] == 0) {
				width = drag_btn_add_posx[drag_id];
			} else {
				height = drag_btn_add_posy[drag_id];
			}
			ret = 1;
		}

		if(ret != 0 || drag_btn_stat[drag_id] == 1) {
			x = x + width;
			y = y + height;
			list_start = drag_btn_idx[drag_id] + drag_btn_add_idx[drag_id];
			return 1;
		} else {
			list_start = drag_btn_idx[drag_id];
		}

		return 0;
	}

	/// <summary>
	/// Returns -1 with no flick, or 0 right, 1 up, 2 left and 3 down on the frame the touch ends.
	/// Only a touch that began inside the st_ rectangle counts. Example: start (100,200) and
	/// release (40,210) gives dx 60 and dy 10, so the flick is horizontal, and the start minus the
	/// release is &gt;= 0, so 2.
	/// </summary>
	public int flick_chk(int key_idx , int x , int y , int wh , int ht , int st_x , int st_y , int st_wh , int st_ht ) {
		int base_id = key_idx - KEY_DIR_ANA_ALL;
		int ret = -1;
		int move_x,move_y;

		flick_end_flg = 0;
		// Any digital move key cancels a flick in progress.
		if((gameLibWork.joy & gameSystem.DEF_KEY_MOVE) != 0) {
			flick_start_x[base_id] = -1;
			flick_start_y[base_id] = -1;
			flick_time[base_id] = 0;
			return ret;
		}

		// Bounds are exclusive and measured after removing the screen offset.
		if(touch_pos_x[0] != -1) {
			move_x = touch_pos_x[0];
			move_y = touch_pos_y[0];
			if(move_x - screen_ofx > st_x && move_x - screen_ofx < st_x+st_wh &&
				(move_y - screen_ofy > st_y && move_y - screen_ofy < st_y+st_ht)) {
				// The start is recorded only on the first frame inside; flick_time stays 1 while
				// inside and counts frames once the finger leaves, capped at 10.
				if(flick_time[base_id] == 0) {
					flick_start_x[base_id] = move_x;
					flick_start_y[base_id] = move_y;
				}
				flick_time[base_id] = 1;
			} else {
				if(flick_time[base_id] < 10) {
					flick_time[base_id]++;
				}

			}
		} else if(flick_start_x[base_id] >= 0 && flick_time[base_id] < 10 && last_touch_pos_x[0] != -1) {
			move_x = flick_start_x[base_id] - last_touch_pos_x[0];
			move_y = flick_start_y[base_id] - last_touch_pos_y[0];
			if(move_x < 0) move_x = move_x * -1;
			if(move_y < 0) move_y = move_y * -1;
			if(move_x > KEY_DIR_6 || move_y > KEY_DIR_6) {
				if(move_x >= move_y) {
					if(flick_start_x[base_id] - last_touch_pos_x[0] >= 0) {
						ret = 2;
					} else {
						ret = 0;
					}
				} else {
					if(flick_start_y[base_id] - last_touch_pos_y[0] >= 0) {
						ret = 1;
					} else {
						ret = 3;
					}
				}
			}
			flick_end_flg = 1;

			flick_start_x[base_id] = -1;
			flick_start_y[base_id] = -1;
			flick_time[base_id] = 0;
		}
		else {
			flick_start_x[base_id] = -1;
			flick_start_y[base_id] = -1;
			flick_time[base_id] = 0;
		}
		return ret;
	}

	/// <summary>
	/// Resets the analog direction flags, touch state, on/off key buffers and every per-slot
	/// button, analog, move and proc entry; old move positions go to -1.
	/// </summary>
	private void key_buf_clear() {
		shared_data.analog_key_dir_flg = 0;
		shared_data.analog_key_dir_flg_old = 0;
		shared_data.analog_key_dir_idx_old = 0;

		sys_key_old_cnt = 0;
		sys_key_old_cnt_w = 0;

		touch_ctrl_init();

		sys_on_key_buff[0] = 0;
		sys_off_key_buff[0] = -1;
		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;

		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;

		sys_key_buff_idx = 0;
		for(int i=0;i<KEY_ALL_WORK_IDX;i++) {
			for(int j=0;j<8;j++) {
				sys_button_key[i,j] = -1;
			}
			sys_key_ana[i,0] = 0;
			sys_key_ana[i,1] = 0;
			for(int j=0;j<3;j++) {
				for(int k=0;k<2;k++) {
					sys_button_set_move[i,j,k] = -1;
				}
			}
			sys_key_proc[i] = 0;
			sys_key_draw_proc[i] = 0;

			sys_button_set_idx[i] = -1;
			sys_button_key[i,KEY_DIR_SC_UP] = -1;
		}

		for (int i=0;i<3;i++) {
			old_mv_x[i] = -1;
			old_mv_y[i] = -1;
			old_mv_x2[i] = -1;
			old_mv_y2[i] = -1;
		}
	}

	/// <summary>
	/// Also clears every finger's timer and state, so a tap in progress is forgotten.
	/// </summary>
	private void double_touch_init(bool mode) {
		double_touch_chk_flg = mode;
		for(int i=0;i<3;i++) {
			double_touch_chk_time[i] = 0;
			double_touch_stat[i] = 0;
		}
	}

	/// <summary>
	/// tid 0..2 checks that finger only; any other tid reports a double tap on any finger.
	/// </summary>
	private bool double_touch_chk(int tid) {
		bool ret = false;
		if(double_touch_chk_flg == true) {
			if(tid >= 0 && tid < 3) {
				if(double_touch_stat[tid] == 2) {
					ret = true;
				}
			} else {
				for(int i=0;i<3;i++) {
					if(double_touch_stat[i] == 2) {
						ret = true;
						break;
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Call once per frame: a state of 2 lasts only until the next call.
	/// </summary>
	private void double_touch_ctrl() {
		if(double_touch_chk_flg == true) {
			for(int i=0;i<3;i++) {
				if(double_touch_stat[i] == 2) {
					double_touch_stat[i] = 0;
				}
			}

			int touch_count,work_count;
			touch_count = work_count = UnityEngine.Input.touchCount;
			// With no touches, a press of JoystickButton0 is handled as a fresh tap of finger 0.
			if(touch_count==0 && UnityEngine.Input.GetKeyDown (KeyCode.JoystickButton0) == true) {
				work_count = 1;
			}
			for(int i=0;i<work_count;i++) {
				int w_id;
				bool fg;
				if(touch_count==0) {
					w_id = 0;
					fg = true;
				} else {
					UnityEngine.Touch w_touch = UnityEngine.Input.GetTouch(i);
					w_id = w_touch.fingerId;
					fg = w_touch.phase == TouchPhase.Began;
				}

				// Finger ids of 3 or more are ignored.
				if(w_id < 3) {
					if(double_touch_stat[w_id] == 1) {
						// A second Began within 0.3 s is a double tap. After 0.3 s, any touch
						// still present on that finger restarts the window from now, even without
						// a new Began.
						if(Time.realtimeSinceStartup - double_touch_chk_time[w_id] < 0.3f) {
							if(fg == true) {
								double_touch_stat[w_id] = 2;
								double_touch_chk_time[w_id] = 0;
							}
						} else {
							double_touch_stat[w_id] = 1;
							double_touch_chk_time[w_id] = Time.realtimeSinceStartup;
						}
					} else {
						if(fg == true) {
							double_touch_stat[w_id] = 1;
							double_touch_chk_time[w_id] = Time.realtimeSinceStartup;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Must run before check_dim_csr_idx, which dereferences these rows.
	/// </summary>
	private void dim_key_work_init() {
		for (int i=0;i<10;i++) {
			check_key_dim_tbl[i] = new int[10];
		}
	}

	/// <summary>
	/// After this, check_dim_csr_idx throws NullReferenceException until dim_key_work_init runs
	/// again.
	/// </summary>
	private void dim_key_work_free() {
		for (int i=0;i<10;i++) {
			 check_key_dim_tbl[i] = null;
		}
	}

	private void dim_key_reset() {
		sys_key_flg = sys_key_wait = 0;
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
	}

	/// <summary>
	/// Resets the cursor search values, menu cursor offsets and cursor, and sets the button numbers
	/// to -1.
	/// </summary>
	private void check_dim_key_init() {
		check_key_dim_sx = check_key_dim_sy = 0;
		check_key_dim_min_x = 9999;
		check_key_dim_min_y = 9999;
		check_key_dim_min_idx = -1;
		sys_menu_csr_select = 0;
		sys_menu_csr_add_x = 0;
		sys_menu_csr_add_y = 0;
		sys_menu_csr_add_x_old = sys_menu_csr_add_y_old = 0;
		check_dim_key_csr_init();

		dim_key_flg = 0;
		icade_btn_num = icade_btn_num_trg = -1;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		menu_ok_wait = 0;
	}

	private void check_dim_key_csr_init() {
		check_dim_key_csr_x = check_dim_key_csr_y = 0;
		check_dim_key_csr_num = -1;
		check_dim_key_csr_num_chg_wait = 0;
	}

	private void check_dem_key_csr_pos_set(int num,int wait) {
		check_dim_key_csr_num = num;
		check_dim_key_csr_num_chg_wait = wait;
	}

	/// <summary>
	/// The table entry at cursor (x,y) is used as a slot into sys_button_key, and that slot's
	/// KEY_DIR_SC_UP column is returned. key_buf_clear sets that column to -1, and cursor x and y
	/// must each be 0..9.
	/// </summary>
	private int check_dim_csr_idx() {
		int ret = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
		ret = (int)sys_button_key[ret,KEY_DIR_SC_UP];
		return ret;
	}

}
