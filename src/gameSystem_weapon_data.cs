/*
 * Stores weapon records packed into the shared integer array app.scr_hensu, reads them back, draws
 * bust-up portraits with face overlays, and builds weapon name strings. Weapon records fill 150
 * blocks of eight entries starting at index 1850. get_wep_param and set_wep_param unpack and pack
 * their fields, and most other methods reach the records through those two. Held weapons are
 * listed from index 1700; each entry packs an item offset in its low byte and a 1-based record
 * number in the next byte. Six equipped slots keep item numbers from 514 and record numbers from
 * 1694, and list indices of 150 or more address those slots after subtracting 150. The drawing
 * methods clip face patterns to the base pattern's bounds and pass a tint percentage on to
 * draw_ptn_sub2.
 */
using UnityEngine;

public partial class gameSystem {
	
	// モード定義
	public const int KEY_DIR_6 = 20;
	public const int KEY_DIR_5 = 19;
	
	public const int KEY_DIR_7 = 21;
	public const int KEY_DIR_2 = 16;
	
	public const int KEY_DIR_1 = 15;
	public const int KEY_DIR_4 = 18;
	
	public const int KEY_DIR_SC_UP = 12;
	public const int KEY_DIR_SC_DN = 13;
	
	public const int KEY_DIR_22 = 36;
	/// <summary>
	/// menu_bup_draw_sub uses this as a base index into app.scr_hensu, reading index 39 + chr - 1
	/// for characters 1..4, which is indices 39..42.
	/// </summary>
	public const int KEY_DIR_25 = 39;
	public const int KEY_DIR_19 = 33;
	
	/// <summary>
	/// Also sets the row count of the working list in get_have_seed_max, so at most 50 distinct
	/// seed items can be tracked there.
	/// </summary>
	public const int KEY_DIR_ANA_ALL = 50;

	//-------------------------

	// 仲間 0..5 のバストアップ先頭パターン (menu_bup_img_set の読み込み先, 24 個ずつ) と 6: ともモン (675)
	private short[] menu_bup_start_tbl = { 530, 554, 578, 602, 626, 650, 675 };
	// 表情パターンの先頭: 体の次 (+1) から, ともモンは 679 の次
	private int[] stat_hyoujyou_start_tbl = { 531, 555, 579, 603, 627, 651, 680 };
	// 表情の位置 { 1 枚目 x, y, 2 枚目 x, y } (バストアップ原点から)
	private short[,] stat_hyoujyou_ofs_tbl = new short[7, 4];
	// ともモン 33..37 の表情位置 { x, y, 大表示 x, y }
	private short[][] otomon_hyoujyou_ofs_tbl = {
		new short[4], new short[4], new short[4], new short[4], new short[4]
	};
	


	// 武器スロット数 0..4 ごとの名前の色 (%C)
	private int[] col_idx_tbl = { 0, 1, 2, 3, 4 };
	

	//------------------------
	private void menu_bup_draw_sub(GameLib app, int x, int y, int chr, int mode, int hyoujyou, int gray_flg, int ofs_w, int sin, int key = 0, int cen_flg = 0) {
		// A value of -1 means no face pattern; the face drawing below is skipped while these stay
		// negative.
		int ptn_H = -1;
		int ptn_Y = -1;
		int abs_ptn;
		int i, j;
		// Tint percentage passed to every draw_ptn_sub2 call in this method; it stays 100 when
		// gray_flg is 0.
		int tmp = 100;
		int equ;
		int sin_val = 0;
		int g_yofs;
		int offset_x, offset_y, draw_width, draw_height;
	
		// Returns before drawing anything, and before any key request, when the image slot for the
		// character's first pattern is -1.
		abs_ptn = app.all_idx[menu_bup_start_tbl[chr]];
		if (shared_data.all_img[abs_ptn] == -1) return;
	
		// gray_flg 1 fixes the tint at 50. gray_flg 2 and above take it from b_icade_col_par_get
		// during battle outside phases 8 and 9, and from icade_col_par_get otherwise. gray_flg 3
		// then halves it, so a returned 80 becomes 40.
		if (gray_flg == 1) {
			tmp = 50;
		} else if (gray_flg >= 2) {
			if (app.battle_flg && app.btl_pha != 8 && app.btl_pha != 9) {
				tmp = b_icade_col_par_get();
			} else {
				tmp = icade_col_par_get();
			}
			if (gray_flg == 3) {
				// 50%
				tmp = tmp * 50 / 100;
			}
		}
	
		// The mode picks a fixed step into the character's block of patterns. For example, chr 1
		// with mode 0 draws pattern 554 + 19 = 573. Modes not listed keep the block's first
		// pattern.
		g_yofs = menu_bup_start_tbl[chr];
		
	
		if (chr < 6) {
			if (mode == 4) {
				g_yofs += 14;
			} else if (mode == 5) {
				g_yofs += 13;
			} else if (mode == 0) {
				g_yofs += 19;
			} else if (mode == 6) {
				g_yofs += 20;
			} else if (mode == 2) {
				g_yofs += 21;
			}
		} else {
			// For chr 6, mode 7 forces pattern 675. Mode 2 switches to 679 when scr_hensu[249] is
			// 33 or more, and moves y down by 15 only when it is exactly 33.
			if (mode == 7) {
				g_yofs = 675;
			} else if (mode == 2) {
				if (app.scr_hensu[249] >= 33) {
					g_yofs = 679;
				}
				if (app.scr_hensu[249] == 33) {
					y += 15;
				}
			}
		}
	
		// all_ptn holds four values per pattern. In this method, entries +0 and +1 are subtracted
		// to find the origin, and +2 and +3 are compared as width and height.
		equ = g_yofs * 4;
	
		// Centring moves x left by half the pattern width; a width of 120 moves x by 60. It runs
		// before offset_x is derived so the faces move with the body.
		if (cen_flg != 0) {
			x = x - (app.all_ptn[equ + 2] / 2);
		} 
	
		// offset_x and offset_y are the origin that the face offset tables are measured from.
		offset_x = x - (app.all_ptn[equ] - ofs_w / 2);
		offset_y = y - app.all_ptn[equ + 1];
	
		// The body is drawn before the faces so the face patterns land on top of it.
		draw_ptn_sub2(app, g_yofs, x, y, 100, 100, 0, 100, tmp, (ofs_w / -2), 0, ofs_w, 0, 0, 0);
	
		// When key is non-zero, x, y and the drawn pattern's width and height are passed to
		// sys_key_req.
		if (key != 0) {
			int key_width = get_ptn_width(app, g_yofs);
			int key_height = get_ptn_height(app, g_yofs);
			
			sys_key_req(key, x, y, key_width, key_height, 1, 2);
		}
		if (chr < 6) {
			// hyoujyou is 1-based. Value n selects first face n - 1 and second face 7 + n - 1, so
			// hyoujyou 2 gives ptn_H 1 and ptn_Y 8. A value of 0 leaves both at -1.
			if (hyoujyou != 0) {
				ptn_H = hyoujyou - 1;
				ptn_Y = 7 + (hyoujyou - 1);
			}
			// Only chr 1..4 take this step. A sin of -1 reads the value from scr_hensu, -2 leaves
			// it at 0, and any other sin is used as given. At 185 or more, the first face moves 4
			// patterns on, or becomes face 3 when no expression was given; hyoujyou 2 with sin 190
			// gives ptn_H 5.
			if ((chr > 0) && (chr < 5)) {
				if (sin == -1) {
					sin_val = app.scr_hensu[KEY_DIR_25 + chr - 1];
				} else if (sin != -2) {
					sin_val = sin;
				}
				if (sin_val >= 185) {
					if (ptn_H >= 0) {
						ptn_H += 4;
					} else {
						ptn_H = 3;
					}
				}
			}
	
			if (ptn_H >= 0) {
				draw_width = 0;
				draw_height = 0;
				i = 0;
				j = 0;
	
				// When the face starts left of or above the bust-up's x or y, i or j holds the
				// overhang. The face is then drawn that far further in, with i and j passed as
				// source offsets, and draw_width or draw_height lowered by the same amount.
				if (offset_x + stat_hyoujyou_ofs_tbl[chr,0] < x) {
					i = x - (offset_x + stat_hyoujyou_ofs_tbl[chr,0]);
					draw_width -= i;
				}
				if (offset_y + stat_hyoujyou_ofs_tbl[chr,1] < y) {
					j = y - (offset_y + stat_hyoujyou_ofs_tbl[chr,1]);
					draw_height -= j;
				}
	
				// When the face's right edge passes x plus the body width, the excess is
				// subtracted from draw_width. For example, a face starting at 90 with width 40
				// against a body ending at 120 trims 10. The next check does the same for the
				// bottom edge.
				if ((offset_x + stat_hyoujyou_ofs_tbl[chr,0] + app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_H) * 4 + 2]) > (x + app.all_ptn[equ + 2])) {
					draw_width -= ((offset_x + stat_hyoujyou_ofs_tbl[chr,0] + app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_H) * 4 + 2]) - (x + app.all_ptn[equ + 2]));
				}
				if ((offset_y + stat_hyoujyou_ofs_tbl[chr,1] + app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_H) * 4 + 3]) > (y + app.all_ptn[equ + 3])) {
					draw_height -= ((offset_y + stat_hyoujyou_ofs_tbl[chr,1] + app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_H) * 4 + 3]) - (y + app.all_ptn[equ + 3]));
				}
	
				draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + ptn_H,
											offset_x + stat_hyoujyou_ofs_tbl[chr,0] + i, offset_y + stat_hyoujyou_ofs_tbl[chr,1] + j,
											100, 100, 0, 100, tmp, 
											i, j, draw_width, draw_height, 
											0, 0);
			}
	
			// The second face is clipped only on its right and bottom edges and is drawn at its
			// table offset without shifting.
			draw_width = draw_height = 0;
			if (ptn_Y >= 0) {
				if ((offset_x + stat_hyoujyou_ofs_tbl[chr,2] + app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_Y) * 4 + 2]) > (x + app.all_ptn[equ + 2])) {
					draw_width -= ((offset_x + stat_hyoujyou_ofs_tbl[chr,2] + app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_Y) * 4 + 2]) - (x + app.all_ptn[equ + 2]));
				}
				if ((offset_y + stat_hyoujyou_ofs_tbl[chr,3] + app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_Y) * 4 + 3]) > (y + app.all_ptn[equ + 3])) {
					draw_height -= ((offset_y + stat_hyoujyou_ofs_tbl[chr,3] + app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_Y) * 4 + 3]) - (y + app.all_ptn[equ + 3]));
				}
			
				draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + ptn_Y, 
											offset_x + stat_hyoujyou_ofs_tbl[chr,2], offset_y + stat_hyoujyou_ofs_tbl[chr,3], 
											100, 100, 0, 100, tmp, 
											0, 0, draw_width, draw_height, 
											0, 0);
			}
		} else if (app.scr_hensu[249] >= 33) {
			if (hyoujyou != 0) {
				if ((((mode == 2) && hyoujyou == 2) || (app.scr_hensu[249] >= 36))) {
					ptn_H = hyoujyou - 1;
	
					draw_width = 0;
					draw_height = 0;
					i = 0;
					j = 0;
	
					if (ptn_H >= 0) {
						// Same left, top, right and bottom clipping as the first companion face,
						// but using the table's first two columns for the position.
						if (offset_x + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][0] < x) {
							i = x - (offset_x + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][0]);
							draw_width -= i;
						}
						if ((offset_y + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][1]) < y) {
							j = y - (offset_y + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][1]);
							draw_height -= j;
						}
	
	
						if ((offset_x + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][0]
										+ app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_H) * 4 + 2]) 
										> (x + app.all_ptn[equ + 2])) {
							draw_width
								-= ((offset_x + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][0]
										+ app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_H) * 4 + 2]) 
										- (x + app.all_ptn[equ + 2]));
						}
						if ((offset_y + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][1]
									+ app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_H) * 4 + 3])
									> (y + app.all_ptn[equ + 3])) {
							draw_height
								-= ((offset_y + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][1]
									+ app.all_ptn[(stat_hyoujyou_start_tbl[chr] + ptn_H) * 4 + 3]) 
									- (y + app.all_ptn[equ + 3]));
						}
	
						draw_ptn_sub2(app, stat_hyoujyou_start_tbl[chr] + ptn_H, 
											offset_x + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][0] + i, 
											offset_y + otomon_hyoujyou_ofs_tbl[app.scr_hensu[249]-33][1] + j, 
											100, 100, 0, 100, tmp, 
											i, j, draw_width, draw_height, 
											0, 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// chr indexes the seven-entry draw_ptn list, so it must be 0..6. The body is drawn with the
	/// given alpha, and the faces on top of it at full alpha.
	/// </summary>
	private void menu_bup_draw(GameLib app, int x, int y, 
														int chr, int hyoujyou, int tere, 
														int alpha) {
		int []draw_ptn = {765, 818, 871, 926, 979, 979, 1404};
		// Maps hyoujyou 0..4 to the same value in both columns, so a hyoujyou outside 0..4 has no
		// row.
		int [,]hyoujyou_tbl = {
				 {0, 0}, {1, 1}, {2, 2}, {3, 3}, {4, 4}};
		int drawA_ptn = -1, drawB_ptn = -1;		// ビッグキャラ用
		int ptnIDX;
		int p = draw_ptn[chr];
		
		ptnIDX = app.all_idx[p];
		if (shared_data.all_img[ptnIDX] == -1) return;
	
		// ビッグキャラ（体正面）の表示
		draw_ptn_sub2(app, p, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
		// For chr 6, the face is the pattern hyoujyou + 1 after the body. Its position comes from
		// columns 2 and 3 of the otomon row picked by have_item_list[itemIdx] - 33.
		if (chr == 6) {
			drawA_ptn = p + hyoujyou + 1;
			if (drawA_ptn >= 0) {
				int dx = x + otomon_hyoujyou_ofs_tbl[app.have_item_list[app.itemIdx]-33][2];
				int dy = y + otomon_hyoujyou_ofs_tbl[app.have_item_list[app.itemIdx]-33][3];
				draw_ptn_sub2(app, drawA_ptn, dx, dy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			}
		} else {
			// A non-zero tere takes the first face from face_ptn_ofs_tbl[36 + n] even when
			// hyoujyou is 0. Otherwise a hyoujyou n above 0 uses [n - 1], and the second face uses
			// [18 + n - 1]; hyoujyou 3 gives offsets [2] and [20].
			if (tere != 0) {
				drawA_ptn = p + face_ptn_ofs_tbl[36 + hyoujyou_tbl[hyoujyou,0]];
			} else if (hyoujyou_tbl[hyoujyou,0] > 0) {
				drawA_ptn = p + face_ptn_ofs_tbl[hyoujyou_tbl[hyoujyou,0] - 1];
			}
	
			if (hyoujyou_tbl[hyoujyou,1] > 0) {
				drawB_ptn = p + face_ptn_ofs_tbl[18 + (hyoujyou_tbl[hyoujyou,1] - 1)];
			}
	
			if (drawA_ptn >= 0) {
				// face_pos_tbl[chr] supplies the first face's x and y in entries 0 and 1, and the
				// second face's in entries 2 and 3, relative to the body.
				int dx = x + face_pos_tbl[chr][0];
				int dy = y + face_pos_tbl[chr][1];
				draw_ptn_sub2(app, drawA_ptn, dx, dy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			}
	
			if (drawB_ptn >= 0) {
				int dx = x + face_pos_tbl[chr][2];
				int dy = y + face_pos_tbl[chr][3];
				draw_ptn_sub2(app, drawB_ptn, dx, dy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			}
		}
	}

	// 種の個数制限済みのアイテム(上限)をもっているときにリターン
	private int get_have_seed_max(GameLib app, int mode, int play_num) {
		int chk;
		int num;
		int max = 0;
		int i, j;
		// Each row holds an {item, count} pair, and an item of -1 marks an unused row.
		int [,]chk_list = new int[KEY_DIR_ANA_ALL,2];
		int num_max = 0;

		for (i = 0;i < chk_list.GetLength(0);i++) {
			chk_list[i, 0] = -1;
			chk_list[i, 1] = 0;
		}

		// Only entries whose gatya_rare_tbl[3][mode][i] is positive are read. Their item lists are
		// flat {item, count} pairs. Each pair overwrites the first row that either holds the same
		// item with a smaller count or is still free.
		for (i = 0;i < gatya_seed_item_tbl[mode].Length;i++) {
			if (gatya_rare_tbl[3][mode][i] > 0) {
				for (j = 0;j < gatya_seed_item_tbl[mode][i].Length;j++) {
					for (chk = 0;chk < gatya_seed_item_tbl[mode][i][j].Length;chk += 2) {
						for (num = 0;num < chk_list.GetLength(0);num++) {
							if ((chk_list[num,0] == gatya_seed_item_tbl[mode][i][j][chk]
									 && chk_list[num,1] < gatya_seed_item_tbl[mode][i][j][chk+1])
										|| (chk_list[num,0] != gatya_seed_item_tbl[mode][i][j][chk]
													&& chk_list[num,0] == -1)) {
								chk_list[num,0] = gatya_seed_item_tbl[mode][i][j][chk];
								chk_list[num,1] = gatya_seed_item_tbl[mode][i][j][chk+1];
							
								break;
							}
						}
					}
				}
			}
		}

		// Every listed item's held count, from get_have_item_num, is raised by its count play_num
		// times. A result above 99 counts as over the limit; holding 90 with count 5 and play_num
		// 2 gives 100.
		for (i = 0;i < chk_list.GetLength(0);i++) {
			if (chk_list[i, 0] != -1) {
				num = get_have_item_num(app, chk_list[i, 0], 1);
				for (j = 0;j < play_num;j++) {
					num += chk_list[i, 1];
				}
				if (num > 99) {
					if (max == 0) {
						max = chk_list[i, 0];
					}
					num_max++;
				}
			}
		}
		// The result packs the first over-limit item in the low 16 bits and the number of
		// over-limit items above them. Two items over, with item 12 first, give (2 << 16) | 12 =
		// 131084; 0 means none.
		if (max != 0) {
			max = (num_max << 16) | max;
		}
		return max;
	}

	/// <summary>
	/// Resets all 150 records (item word -1, the other seven entries 0) and sets all 150 held-list
	/// entries to -1.
	/// </summary>
	private void wep_work_init(GameLib app) {
		int i, j;

		for (i = 0;i < 150;i++) {
			app.scr_hensu[1850 + 8 * i + 0] = -1;
			for (j = 1;j < 8;j++) {
				app.scr_hensu[1850 + 8 * i + j] = 0;
			}
		}
		for (i = 0;i < 150;i++) {
			app.scr_hensu[1700 + i] = -1;
		}
	}

	/// <summary>
	/// Returns the 0-based index of the first record whose item word is -1, or -1 when all 150 are
	/// in use. The record accessors here take 1-based numbers.
	/// </summary>
	private int get_empty_wep_work(GameLib app) {
		int i;
		int ret = -1;
		for (i = 0;i < 150;i++) {
			if (app.scr_hensu[1850 + 8 * i] == -1) {
				ret = i;
				break;
			}
		}

		return ret;
	}

	private void wep_work_clr(GameLib app, int param_idx) {
		int i;
		// param_idx is 1-based, so record 1 starts at offset 0, which is index 1850. Numbers
		// outside 1..150 leave everything unchanged.
		int idx = (param_idx - 1) * 8;

		if (idx >= 0 && idx < (8 * 150)) {
			app.scr_hensu[1850 + idx + 0] = -1;
			for (i = 1;i < 8;i++) {
				app.scr_hensu[1850 + idx + i] = 0;
			}
		}
	}

	/// <summary>
	/// Counts slot fields 10..13 that are positive and not 21, giving 0..4, which is then used to
	/// index col_idx_tbl. An invalid record reads -1 in every field and counts 0.
	/// </summary>
	private int get_wep_slot_num(GameLib app, int param_idx) {
		int i, j;
		int ret = 0;

		for (i = 0;i < 4;i++) {
			j = get_wep_param(app, param_idx, 10 + i);
			if (j > 0 && j != 21) {
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// Counts slot fields 10..13 that are exactly 0. An invalid record reads -1 in every field, so
	/// it counts 0.
	/// </summary>
	private int get_wep_slot_num_empty(GameLib app, int param_idx) {
		int i, j;
		int ret = 0;

		for (i = 0;i < 4;i++) {
			j = get_wep_param(app, param_idx, 10 + i);
			if (j == 0) {
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// Marks every record referenced by an equipped weapon (items 100..199 with a record above 0)
	/// or by a held-list entry. It then releases each in-use record that has no mark, through
	/// wep_work_clr with its 1-based number.
	/// </summary>
	private void wep_work_err_chk(GameLib app) {
		int[] diary = new int[150];
		int i;
		int num;
		int chk;

		for (i = 0;i < 6;i++) {
			if (app.scr_hensu[514 + i] >= 100 && app.scr_hensu[514 + i] < 200 && app.scr_hensu[1694 + i] > 0) {
				diary[app.scr_hensu[1694 + i] - 1] = 1;
			}
		}

		for (i = 0;i < 150;i++) {
			if (app.scr_hensu[1700 + i] != -1) {
				// The second byte of a held entry is the 1-based record number, so 0 means the
				// entry has no record.
				num = (short)(app.scr_hensu[1700 + i] >> 8 & 255);
				if (num > 0) {
					diary[num - 1] = 1;
				}
			}
		}

		for (i = 0;i < 150;i++) {
			if (app.scr_hensu[1850 + i * 8] != -1) {
				for (chk = 0;chk < 150;chk++) {
					if (chk == i) {
						if (diary[chk] == 1)  {
							break;
						}
					}
				}
				if (chk >= 150) {
					wep_work_clr(app, i + 1);
				}
			}
		}
	}

	/// <summary>
	/// Builds a colour-markup string: "%C" plus the colour for the slot count, the name, and for a
	/// non-zero atk_lv a "＋" or " + " with the level string, closed by "%C0". Mode 0 adds a "%"
	/// after the colour code and after "%C0"; slot_num 2 with mode 1 and level 0 gives "%C2" + name
	/// + "%C0".
	/// </summary>
	private string get_wep_name_code(GameLib app, int item_no, int atk_lv, int slot_num, int mode) {
		string ret;
		
		if (japan) {
			if (atk_lv == 0) {
				if (mode == 0) {
					ret = "%C" + col_idx_tbl[slot_num] + "%" + item_nam_tbl[item_no] + "%C0%";
				} else {
					ret = "%C" + col_idx_tbl[slot_num] + item_nam_tbl[item_no] + "%C0";
				}
			} else {
				if (mode == 0) {
					ret
						= "%C" + col_idx_tbl[slot_num] + "%" 
							+ item_nam_tbl[item_no] 
							+ "＋" + get_str_large_num(app, atk_lv, 1)
							+ "%C0%";
				} else {
					ret
						= "%C" + col_idx_tbl[slot_num] 
							+ item_nam_tbl[item_no] 
							+ "＋" + get_str_large_num(app, atk_lv, 1)
							+ "%C0";
				}
			}
		} else {
			if (atk_lv == 0) {
				if (mode == 0) {
					ret = "%C" + col_idx_tbl[slot_num] + "%" + e_item_nam_tbl[item_no] + "%C0%";
				} else {
					ret = "%C" + col_idx_tbl[slot_num] + e_item_nam_tbl[item_no] + "%C0";
				}
			} else {
				if (mode == 0) {
					ret
						= "%C" + col_idx_tbl[slot_num] + "%" 
							+ e_item_nam_tbl[item_no] 
							+ " + " + get_str_large_num(app, atk_lv, 1)
							+ "%C0%";
				} else {
					ret
						= "%C" + col_idx_tbl[slot_num] 
							+ e_item_nam_tbl[item_no] 
							+ " + " + get_str_large_num(app, atk_lv, 1)
							+ "%C0";
				}
			}
		}

		return ret;
	}

	private string get_have_wep_name_code(GameLib app, int list_idx, int mode) {
		int item;
		int atk;
		int param;
		string name;

		// Equipped slots holding an item outside 100..199 use item 0 and record -1; get_wep_param
		// returns -1 for a record of -1.
		if (list_idx >= 150) {
			list_idx -= 150;
			item = app.scr_hensu[514 + list_idx];
			if (!(app.scr_hensu[514 + list_idx] >= 100 && app.scr_hensu[514 + list_idx] < 200)) {
				item = 0;
				param = -1;
			} else {
				param = app.scr_hensu[1694 + list_idx];
			}
		} else {
			// The low byte of a held entry is the item offset from 100, and the next byte is the
			// record number. For example, entry 773 (0x0305) gives item 105 and record 3.
			item = (short)(app.scr_hensu[1700 + list_idx] & 255) + 100;
			param = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255);
		}
	
		atk = get_wep_param(app, param, 1);
		name = get_wep_name_code(app, item, atk, get_wep_slot_num(app, param), mode);

	   return name;
	}

	private int get_have_wep_col_num(GameLib app, int param_idx) {
		int ret;

		ret = col_idx_tbl[get_wep_slot_num(app, param_idx)];

		return ret;
	}

	private void wep_name_draw(GameLib app, int list_idx, int x, int y, int col_mode, int mode) {
		int item;
		int atk;
		int param;
		string draw_str;
		// The current colour and huti colour are saved before any change, so that with col_mode 0
		// both can be restored after drawing.
		int now_col = shared_data.now_col;
		int huti_col = app.huti_col;

		if (list_idx >= 150) {
			list_idx -= 150;
			item = app.scr_hensu[514 + list_idx];	//equipment
			if (!(app.scr_hensu[514 + list_idx] >= 100 && app.scr_hensu[514 + list_idx] < 200)) {
				item = 0;
				param = -1;
			} else {
				param = app.scr_hensu[1694 + list_idx];
			}
		} else {
			item = (short)(app.scr_hensu[1700 + list_idx] & 255) + 100;
			param = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255);
		}

		if (col_mode == 0) {
			__setColor(app, col_tbl[get_have_wep_col_num(app, param)]);
		}
		// A level of 0 or below draws the plain name, and a higher level appends the level string
		// after "＋" or " + ".
		atk = get_wep_param(app, param, 1);
		if (japan) {
			if (atk <= 0) {
				draw_str = item_nam_tbl[item];
			} else {
				draw_str = item_nam_tbl[item] + "＋" + get_str_large_num(app, atk, 1);
			}
		} else {
			if (atk <= 0) {
				draw_str = e_item_nam_tbl[item];
			} else {
				draw_str = e_item_nam_tbl[item] + " + " + get_str_large_num(app, atk, 1);
			}
		}

		drawString_sub(app, draw_str, x, y, mode);
		if (col_mode == 0) {
			__setColor(app, now_col);
			setHutiColor(app, huti_col);
		}
	}

	/// <summary>
	/// Finds the first of slot fields 10..13 equal to mode and returns the field paired with it
	/// (10→2, 11→3, 12→4, 13→5). Returns -1 when none match or the record is invalid.
	/// </summary>
	private int get_wep_param_chk(GameLib app, int param_idx, int mode) {
		int ret = -1;

		if (get_wep_param(app, param_idx, 10) == mode) {
			ret = get_wep_param(app, param_idx, 2);
		} else if (get_wep_param(app, param_idx, 11) == mode) {
			ret = get_wep_param(app, param_idx, 3);
		} else if (get_wep_param(app, param_idx, 12) == mode) {
			ret = get_wep_param(app, param_idx, 4);
		} else if (get_wep_param(app, param_idx, 13) == mode) {
			ret = get_wep_param(app, param_idx, 5);
		}

		return ret;
	}

	/// <summary>
	/// param_idx is a 1-based record number, and numbers outside 1..150 or unknown modes return -1.
	/// Entry +0 is the item and entry +1 splits into a low 12-bit level and a top 4-bit value.
	/// Entries +2..+7 each hold two signed bytes, so a stored 0xFF reads as -1.
	/// </summary>
	private int get_wep_param(GameLib app, int param_idx, int mode) {
		int set_idx;
		int ret = -1;

		set_idx = param_idx - 1;
		if (set_idx >= 0 && set_idx < 150) {
			set_idx = 1850 + (set_idx * 8);
			
			switch (mode) {
				case 0:	//get_item_no
					ret = app.scr_hensu[set_idx + 0];
					break;
				case 1:	//item_atk
					// For example, entry 12293 (0x3005) reads 5 in mode 1 and 3 in mode 14.
					ret = (app.scr_hensu[set_idx + 1] & 4095);
					break;
				case 14:	//item_atk_spc_param
					ret = (app.scr_hensu[set_idx + 1] & 61440) >> 12;
					break;
				case 2:	//eff_add_param_idx[0]
					ret = (sbyte)((app.scr_hensu[set_idx + 2] >> 8) & 255);
					break;
				case 6:	//eff_add_param_spc_idx[0]
					ret = (sbyte)(app.scr_hensu[set_idx + 2] & 255);
					break;
				case 3:	//eff_add_param_idx[1]
					ret = (sbyte)((app.scr_hensu[set_idx + 3] >> 8) & 255);
					break;
				case 7:	//eff_add_param_spc_idx[1]
					ret = (sbyte)(app.scr_hensu[set_idx + 3] & 255);
					break;
				case 4:	//eff_add_param_idx[2]
					ret = (sbyte)((app.scr_hensu[set_idx + 4] >> 8) & 255);
					break;
				case 8:	//eff_add_param_spc_idx[2]
					ret = (sbyte)(app.scr_hensu[set_idx + 4] & 255);
					break;
				case 5:	//eff_add_param_idx[3]
					ret = (sbyte)((app.scr_hensu[set_idx + 5] >> 8) & 255);
					break;
				case 9:	//eff_add_param_spc_idx[3]
					ret = (sbyte)(app.scr_hensu[set_idx + 5] & 255);
					break;
				case 10:	//slot_type_num[0]
					ret = (sbyte)((app.scr_hensu[set_idx + 6] >> 8) & 255);
					break;
				case 11:	//slot_type[0]
					ret = (sbyte)(app.scr_hensu[set_idx + 6] & 255);
					break;
				case 12:	//slot_type_num[1]
					ret = (sbyte)((app.scr_hensu[set_idx + 7] >> 8) & 255);
					break;
				case 13:	//slot_type[1]
					ret = (sbyte)(app.scr_hensu[set_idx + 7] & 255);
					break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Each write keeps the other half of the shared entry, and a param_idx below 1 is ignored.
	/// Writing -1 in mode 2 to an entry whose low byte is 7 stores 0xFF07, which is -249 as a
	/// short.
	/// </summary>
	private void set_wep_param(GameLib app, int param_idx, int mode, int value) {
		int set_idx;

		set_idx = param_idx - 1;
		if (set_idx >= 0) {
			set_idx = 1850 + (set_idx * 8);
			switch (mode) {
				case 0:	//item_no
					app.scr_hensu[set_idx] = (short)(value);
					break;
				case 1:	//item_atk
					app.scr_hensu[set_idx + 1] = (short)((value & 4095) | (app.scr_hensu[set_idx + 1] & 61440));
					break;
				case 14:	//item_atk_spc_param
					app.scr_hensu[set_idx + 1] = (short)(((value & 15) << 12) | (app.scr_hensu[set_idx + 1] & 4095));
					break;
				case 2:	//eff_add_param_idx[0]
					// tmp is declared in this case and reused by the later cases, since a switch
					// shares one scope.
					short tmp = (sbyte)(app.scr_hensu[set_idx + 2] & 255);
					app.scr_hensu[set_idx + 2] = (short)(((sbyte)value & 255) << 8 | (tmp & 255));
					break;
				case 6:	//eff_add_param_spc_idx[0]
					tmp = (sbyte)(app.scr_hensu[set_idx + 2] >> 8 & 255);
					app.scr_hensu[set_idx + 2] = (short)((tmp & 255) << 8 | ((sbyte)value & 255));
					break;
				case 3:	//eff_add_param_idx[1]
					tmp = (sbyte)(app.scr_hensu[set_idx + 3] & 255);
					app.scr_hensu[set_idx + 3] = (short)(((sbyte)value & 255) << 8 | (tmp & 255));
					break;
				case 7:	//eff_add_param_spc_idx[1]
					tmp = (sbyte)(app.scr_hensu[set_idx + 3] >> 8 & 255);
					app.scr_hensu[set_idx + 3] = (short)((tmp & 255) << 8 | ((sbyte)value & 255));
					break;
				case 4:	//eff_add_param_idx[2]
					tmp = (sbyte)(app.scr_hensu[set_idx + 4] & 255);
					app.scr_hensu[set_idx + 4] = (short)(((sbyte)value & 255) << 8 | (tmp & 255));
					break;
				case 8:	//eff_add_param_spc_idx[2]
					tmp = (sbyte)(app.scr_hensu[set_idx + 4] >> 8 & 255);
					app.scr_hensu[set_idx + 4] = (short)((tmp & 255) << 8 | ((sbyte)value & 255));
					break;
				case 5:		//eff_add_param_idx[3]
					tmp = (sbyte)(app.scr_hensu[set_idx + 5] & 255);
					app.scr_hensu[set_idx + 5] = (short)(((sbyte)value & 255) << 8 | (tmp & 255));
					break;
				case 9:		//eff_add_param_spc_idx[3]
					tmp = (sbyte)(app.scr_hensu[set_idx + 5] >> 8 & 255);
					app.scr_hensu[set_idx + 5] = (short)((tmp & 255) << 8 | ((sbyte)value & 255));
					break;
				case 10:	//slot_type_num[0]
					tmp = (sbyte)(app.scr_hensu[set_idx + 6] & 255);
					app.scr_hensu[set_idx + 6] = (short)(((sbyte)value & 255) << 8 | (tmp & 255));
					break;
				case 11:	//slot_type[0]
					tmp = (sbyte)(app.scr_hensu[set_idx + 6] >> 8 & 255);
					app.scr_hensu[set_idx + 6] = (short)((tmp & 255) << 8 | ((sbyte)value & 255));
					break;
				case 12:	//slot_type_num[1]
					tmp = (sbyte)(app.scr_hensu[set_idx + 7] & 255);
					app.scr_hensu[set_idx + 7] = (short)(((sbyte)value & 255) << 8 | (tmp & 255));
					break;
				case 13:	//slot_type[1]
					tmp = (sbyte)(app.scr_hensu[set_idx + 7] >> 8 & 255);
					app.scr_hensu[set_idx + 7] = (short)((tmp & 255) << 8 | ((sbyte)value & 255));
					break;
			}
		}
	}

	/// <summary>
	/// chr is an equipped slot 0..5. Mode 1 returns the base table value only, and mode 2 the
	/// record level only. Other modes add both, and mode 0 also adds four scr_hensu bonuses. With
	/// base 10 and level 3, mode 2 gives 3 and mode 3 gives 13.
	/// </summary>
	private int get_equ_wep_atk(GameLib app, int chr, int mode) {
		int item;
		int param;
		int atk = 0;

		item = app.scr_hensu[514 + chr];
		if (item >= 100 && item < 200) {	//ITEM_EQUIPMENT_BASE
			if (mode != 2) {
				atk += wep_str_tbl[item - 100];
			}
			if (app.scr_hensu[1694 + chr] > 0 && mode != 1) {
				param = app.scr_hensu[1694 + chr];
				int atk_bup = get_wep_param(app, param, 1);
				if (mode == 2) {
					atk = atk_bup;
				} else {
					atk += atk_bup;
				}
			}
		}
		
		if (mode == 0) {
			atk += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
		}

		return atk;
	}

	/// <summary>
	/// Same as the overload above, except add_lv is added to the record level before it is
	/// combined. It has no effect when the slot has no record.
	/// </summary>
	private int get_equ_wep_atk(GameLib app, int chr, int mode, int add_lv) {
		int item;
		int param;
		int atk = 0;

		item = app.scr_hensu[514 + chr];
		if (item >= 100 && item < 200) {	//ITEM_EQUIPMENT_BASE
			if (mode != 2) {
				atk += wep_str_tbl[item - 100];
			}
			if (app.scr_hensu[1694+chr] > 0 && mode != 1) {
				param = app.scr_hensu[1694 + chr];
				int atk_bup = get_wep_param(app, param, 1);	//atk
				atk_bup += add_lv;
				if (mode == 2) {
					atk = atk_bup;
				} else {
					atk += atk_bup;
				}
			}
		}
		
		if (mode == 0) {
			atk += app.scr_hensu[474 + chr] + app.scr_hensu[562 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[968 + chr];
		}

		return atk;
	}

	/// <summary>
	/// Same rules as get_equ_wep_atk without the mode 0 bonuses, taking the item number and record
	/// number directly. Items outside 100..199 give 0.
	/// </summary>
	private int get_wep_atk(GameLib app, int wep, int param, int mode, int add_lv) {
		int atk = 0;

		if (wep >= 100 && wep < 200) {	//ITEM_EQUIPMENT_BASE
			if (mode != 2) {
				atk += wep_str_tbl[wep - 100];
			}
			if (param  > 0 && mode != 1) {
				int atk_bup = get_wep_param(app, param, 1);	//atk
				atk_bup += add_lv;
				if (mode == 2) {
					atk = atk_bup;
				} else {
					atk += atk_bup;
				}
			}
		}
		
		return atk;
	}

		/// <summary>
		/// list_idx of 150 or more reads the equipped slot list_idx - 150; lower values decode a
		/// held entry into iga and ault.
		/// </summary>
		private int get_have_wep_atk(GameLib app, int list_idx, int mode) {
			int iga;
		int ault;
		int atk = 0;

		if (list_idx >= 150) {
			iga = app.scr_hensu[514 + (list_idx - 150)];
			ault = app.scr_hensu[1694 + (list_idx - 150)];
		} else {
			iga = (short)(app.scr_hensu[1700 + list_idx] & 255) + 100;
			ault = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255);
		}
		atk = get_wep_atk(app, iga, ault, mode, 0);
		
		return atk;
	}

	/// <summary>
	/// Same decoding as the overload above, with add_lv passed through to raise the record level.
	/// </summary>
	private int get_have_wep_atk(GameLib app, int list_idx, int mode, int add_lv) {
		int iga;
		int ault;
		int atk = 0;

		if (list_idx >= 150) {
			iga = app.scr_hensu[514 + (list_idx - 150)];
			ault = app.scr_hensu[1694 + (list_idx - 150)];
		} else {
			iga = (short)(app.scr_hensu[1700 + list_idx] & 255) + 100;
			ault = (short)(app.scr_hensu[1700 + list_idx] >> 8 & 255);
		}
		atk = get_wep_atk(app, iga, ault, mode, add_lv);
		
		return atk;
	}

	/// <summary>
	/// Counts equipped slots with an item and a record, then held entries up to the first -1. The
	/// held list is treated as packed, with nothing used after its first free entry.
	/// </summary>
	private int get_have_wep_num(GameLib app) {
		int chk;
		int num;

		num = 0;
		for (chk = 0;chk < 6;chk++) {
			if (app.scr_hensu[514 + chk] != -1 && app.scr_hensu[1694 + chk] > 0) {
				num++;
			}
		}
		for (chk = 0;chk < 150;chk++) {
			if (app.scr_hensu[1700 + chk] == -1) {
				break;
			}
			num++;
		}
	
		return num;
	}

	/// <summary>
	/// item_no is a full item number (100 and up); held entries are matched on their low byte,
	/// which stores item_no - 100. Only mode 0 also counts equipped slots.
	/// </summary>
	private int get_have_wep_num(GameLib app, int item_no, int mode) {
		int chk;
		int num;

		num = 0;
		if (mode == 0) {
			for (chk = 0;chk < 6;chk++) {
				if (app.scr_hensu[514 + chk] == item_no && app.scr_hensu[1694 + chk] > 0) {
					num++;
				}
			}
		}

		for (chk = 0;chk < 150;chk++) {
			if (app.scr_hensu[1700 + chk] == -1) {
				break;
			}
			if ((short)(app.scr_hensu[1700 + chk] & 255) == item_no - 100) {
				num++;
			}
		}
	
		return num;
	}

	private bool chk_have_wep_slot(GameLib app, int idx, int slot_type) {
		int chk;
		int num = -1;
		int param;
		bool ret = false;

		// Indices below the held list's top refer to used held entries, and 150 or more refer to
		// equipped slots. Any other index returns false.
		if (idx < get_have_wep_list_top(app) || idx >= 150) {
			if (idx >= 150) {
				param = app.scr_hensu[1694 + (idx - 150)];
			} else {
				param = (short)(app.scr_hensu[1700 + idx] >> 8 & 255);
			}

			// Only slot values 1..20 can match, so slot_type 0 or 21 never returns true.
			for (chk = 0;chk < 4;chk++) {
				num = get_wep_param(app, param, 10 + chk);
				if (num > 0 && num < 21) {
					if (num == slot_type) {
						ret = true;
						break;
					}
				}
			}
		}

		return ret;
	}

	private int chk_have_wep_slot_pos(GameLib app, int idx, int slot_type) {
		int chk;
		int num = -1;
		int param;
		int ret = -1;

		// Uses the same index rule as chk_have_wep_slot, but accepts 0 as a slot value, so
		// slot_type 0 returns the position of the first empty slot. It returns 0..3, or -1 when
		// nothing matches.
		if (idx < get_have_wep_list_top(app) || idx >= 150) {
			if (idx >= 150) {
				param = app.scr_hensu[1694 + (idx - 150)];
			} else {
				param = (short)(app.scr_hensu[1700 + idx] >> 8 & 255);
			}

			for (chk = 0;chk < 4;chk++) {
				num = get_wep_param(app, param, 10 + chk);
				if (num >= 0 && num < 21) {
					if (num == slot_type) {
						ret = chk;
						break;
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns the index of the first free held entry, which is the held weapon count, or 150 when
	/// the list is full.
	/// </summary>
	private int get_have_wep_list_top(GameLib app) {
		int chk;
		int ret = 150;

		for (chk = 0;chk < 150;chk++) {
			if (app.scr_hensu[1700 + chk] == -1) {
				ret = chk;
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Compares the whole packed entry, both item offset and record number, against item, so item
	/// must be given in packed form; 773 matches an entry of 0x0305. Returns -1 when nothing
	/// matches.
	/// </summary>
	private int get_have_wep_list_idx(GameLib app, int item) {
		int chk;
		int ret = -1;

		for (chk = 0;chk < 150;chk++) {
			if (app.scr_hensu[1700 + chk] != -1 && (app.scr_hensu[1700 + chk] & 65535) == item) {
				ret = chk;
				break;
			}
		}

		return ret;
	}

	
	/// <summary>
	/// Indexed by full item number, so weapon names sit at 100..199. get_wep_name_code and
	/// wep_name_draw read it when japan is set.
	/// </summary>
	private static string[] item_nam_tbl = pad_tbl(400, "", new string[]
	{
		"青草",
		"赤草",
		"金草",
		"錆びの剣",
		"つたの剣",
		"きずなの剣",
		"解体鉈",
		"ドリル",
		"銀爪",
		"ハンマー",
		"つたの杖",
		"きずなの杖",
		"手裏剣",
		"ジャッキ棒",
		"ボンベ",
		"おたまじゃくし拳",
		"レシピ本",
		"フライパン",
		"包丁",
		"鍋ぶた",
		"のこり草",
		"つるはし",
		"爆弾",
		"トラバサミ",
		"鏡",
		"猫じゃらし",
		"タコ踊り人形",
		"傘",
		"大剣",
		"しゃもじ",
		"槍",
		"さつまいも",
		"ショルダーキャノン",
		"業体の扉",
		"おまる",
		"ゴーグル",
		"竹やり",
		"てつゆび",
		"ロボたま",
		"ボトル容器",
		"みずのボトル",
		"桜の木",
		"技体の扉",
		"目薬",
		"シャベル",
		"かまきりツメ",
		"果体の扉",
		"鯖缶",
		"ゆきだるま",
		"たいまつ",
		"お守り",
		"ちくわ",
		"桃太郎人形",
		"魔よけのお札",
		"仙体の扉",
		"下駄",
		"おはじき",
		"政宗人形",
		"銅の剣",
		"銅の杖",
		"なまりの剣",
		"なまりの杖",
		"鉄の剣",
		"鉄の杖",
		"薬草",
		"芸体の扉",
		"つるぎ",
		"木の杖",
		"カニハサミ",
		"ひのきのぼう",
		"先体の扉",
		"天体の扉",
		"鋼のつるぎ",
		"スライムだま",
		"カオルちゃん",
		"銀の剣",
		"魔よけの鈴",
		"オノ",
		"ドリル王",
		"銀の弓",
		"タウン誌",
		"露店のカギ",
		"青い宝石",
		"桃太郎舞",
		"宝箱の下駄",
		"魂の換装珠",
		"赤蜂砲",
		"アフロセット",
		"ハズレくじ杖",
		"鎖鎌",
		"宮本の弓",
		"おっとっと",
		"宝箱のかぎ",
		"強緑草",
		"強赤草",
		"強金草",
		"おぐら",
		"手紙",
		"お守り３日分",
		"生類兵器の束",
		"ピノキオ人形",
		"大緑草",
		"大赤草",
		"大金草",
		"テント",
		"タリスマン",
		"ブキ作業台",
		"悪ゆき",
		"たいまつ",
		"ドライアイス",
		"悪鬼爪",
		"浴衣",
		"ビスクドール",
		"麦わら帽子",
		"アーチェリー",
		"ドーナツ",
		"白のタリスマン",
		"夏の珠",
		"破壊の珠",
		"見切りの珠",
		"スイカの種",
		"緑丸",
		"幻のみかん",
		"アビスボックス",
		"ノコギリ",
		"髪の毛",
		"しめじ人形",
		"ビジム",
		"粉ミカン",
		"つぶつぶ草",
		"たかね芋",
		"黄色のピン",
		"青色おこし",
		"ヒエヒエ草",
		"注射器",
		"わらじ",
		"見えない地図",
		"賢者の石",
		"対戦ボード",
		"花火",
		"鏡もち",
		"七つ星",
		"ヘル蒲団",
		"ガッチリ武器箱",
		"おたの神",
		"パット無し水着",
		"栗毛の束",
		"神輿交換券",
		"カスミ網",
		"忍び装束",
		"ウルトラ重量明き瓶",
		"あふろくん ",
		"虹色小麦粉",
		"マシュマロ",
		"提灯",
		"抜け忍装束",
		"こんこん釣竿",
		"呪いの苗",
		"河童の装束",
		"うさ耳の束",
		"月の鞘",
		"スイカ割りの棒",
		"閻魔の冠",
		"ビームの束",
		"窓一ブキ箱",
		"水飴人形",
		"輝棺",
		"魔天地獄分神いも",
		"五十音キーボード",
		"監獄通路の束",
		"マイ風呂の束",
		"鯛の霊鞘",
		"ビーフたまご",
		"株ニンジン",
		"草刈鎌",
		"蒼の石",
		"額当て",
		"ゲートキー",
		"犬の笛",
		"ド根性ハンマー",
		"煌めく赤石",
		"文福茶釜",
		"こたろう再現セット",
		"鈍の斬馬刀",
		"ゴミ袋",
		"植えつけ組",
		"ゲンノショウコ",
		"↑鍵",
		"↓鍵",
		"←鍵",
		"→鍵",
		"折れたかんざし",
	});

	/// <summary>
	/// Read at the same item index as item_nam_tbl when japan is not set.
	/// </summary>
	private static string[] e_item_nam_tbl = pad_tbl(400, "", new string[]
	{
		"Green herb",
		"Red herb",
		"Gold herb",
		"Rusty sword",
		"Vine sword",
		"Bonds sword",
		"Ax",
		"Drill",
		"Silver claw",
		"Hammer",
		"Vine staff",
		"Bonds staff",
		"Shuriken",
		"Jack",
		"Aerosol",
		"Large tadpole fist",
		"Recipe book",
		"Frying pan",
		"Kitchen knife",
		"Saucepan lid",
		"Remaining herb",
		"Pickax",
		"Bomb",
		"Pile driver",
		"Mirror",
		"Cat toy",
		"Octodancing puppet",
		"Umbrella",
		"Great sword",
		"Cooking spoon",
		"Spear",
		"Sweet potato",
		"Shoulder cannon",
		"DoguHeaven door",
		"Chamberpot",
		"Goggles",
		"Bamboo spear",
		"Finger gauntlet",
		"RoboTama",
		"Buster tube",
		"Water tube",
		"Sakura tree",
		"TechniqueHeaven door",
		"Eyedrops",
		"Shovel",
		"Mantis claw",
		"BerryHeaven door",
		"Mackerel can",
		"Snowman",
		"Torch",
		"Good luck charm",
		"Chikuwa ",
		"Peach Boy puppet",
		"Magical talisman",
		"EnlightenedHeaven door",
		"Geta",
		"Ojobi beads",
		"Date Masamune puppet",
		"Bronze sword",
		"Bronze staff",
		"La terne sword",
		"La terne staff",
		"Iron sword",
		"Iron staff",
		"Medicinal herb",
		"ArtHeaven door",
		"Tsuru-gi",
		"Wooden staff",
		"Wood-chopper",
		"Cypress staff",
		"Sakura Heaven door",
		"Celest Heaven door",
		"Res optina sword",
		"",
		"KaoruChan",
		"Silver sword",
		"Magical bell",
		"ONO",
		"The Drill King",
		"Silver bow",
		"Magazine",
		"Key to the store",
		"Blue gem",
		"Peach dance",
		"Gettas in the box",
		"Super soul sphere",
		"Red pinwheel",
		"Pefro set",
		"Blindfolded staff",
		"Chain sickle",
		"Miyamoto bow",
		"Bibs",
		"Key to the box",
		"GoodHamburge",
		"SuperBBurger",
		"KingHamburger",
		"Audition tape",
		"Letter",
		"Amulet 3d",
		"Muskete",
		"Schwabbel doll",
		"Sootsuck grass",
		"Peeling-peel cap",
		"Dough balls",
		"Rotten bloated beet",
		"Onion donut",
		"Carrot man",
		"CriticalBadge",
		"Vanish Tarp",
		"Blueprint",
		"Crude ice",
		"Torch",
		"Dry ice",
		"Demon claws",
		"Yukata",
		"Swatter doll",
		"Straw hat",
		"Silver bow",
		"Donut",
		"White charm",
		"Scorching jam",
		"",
		"",
		"",
		"Watermelon seeds",
		"Green in a ball",
		"Phantom tangerine",
		"Abyss box",
		"Hacksaw",
		"Hair",
		"Mushroom doll",
		"Graygan",
		"Citrus powder",
		"Mini bosslings",
		"Yellow dandelion",
		"Yellow root",
		"Soldier badge",
		"Blue cheese",
		"Cold grass",
		"Syringe",
		"Straw sandals",
		"Mission order",
		"",
		"Battle manual",
		"Fireworks",
		"Mirror mochi",
		"Singed pillow",
		"Heavily armed box",
		"Okutama Kami",
		"Strapless bathing suit",
		"Chestnut bundle",
		"Festive ticket",
		"Rope net",
		"Shinobi outfit",
		"Empty bottle heap",
		"Afroman puppet",
		"Rainbow flour",
		"Bullets",
		"Lantern",
		"Kappa outfit",
		"fishing line",
		"Sapling bundle",
		"Kappa outfit",
		"Rabbit ears",
		"Moon sheath",
		"Stick",
		"Crown",
		"Laser bundle",
		"",
		"Candy puppet",
		"",
		"",
		"Chessboard",
		"Keyboard",
		"",
		"",
		"K.catfish sheath",
		"Beefegg",
		"Root vegetable",
		"Sickle",
		"Blue stone",
		"Headband",
		"Gate key",
		"Dog whistle",
		"Hammer",
		"Red stone",
		"",
		"",
		"Hewing blade",
		"Trash bag",
		"Plant kit",
		"Platycodon",
		"",
		"",
		"",
		"",
		"",
		"Broken H.pin",
	});

}
