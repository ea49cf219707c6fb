/*
 * Draws one skill entry (cost, name, level and experience, icon and a combination marker), tests
 * skill attributes and combination partners, runs a row of page tabs, and sets up the farm menu.
 * skill_data_draw picks what to show from skill_data_tbl and scr_hensu, and calls CanGattaiSkill.
 * CanGattaiSkill borrows the shared lists use_zoku_tbl and have_item_list to build the partner's
 * skill list, then puts them back. page_window_draw and page_window_touch_ctrl use the same tab
 * layout formula. page_window_touch_id and page_window_touch_idx carry one touch gesture across
 * frames until a release or page_window_touch_init clears them; menu_farm_init calls that init
 * before registering the farm menu.
 */
using System;
using UnityEngine;

/// <summary>
/// ゲームの本体システム
/// </summary>
public partial class gameSystem {
	// ページ窓のタッチ: 押したボタンと位置 (-1:なし)
	private int page_window_touch_id = -1;
	/// <summary>
	/// The id field holds which of the three touch slots owns the current gesture, and this field
	/// holds the tab it started on. Both stay set across frames; this one drops to -1 if the touch
	/// crosses onto another tab, so that release reports nothing.
	/// </summary>
	private int page_window_touch_idx = -1;

	/// <summary>
	/// テクスチャ
	/// </summary>
	private short[] sys03_ptn = ptn_cell_tbl(30, null);	// 457-486 (次の sys04_ptn は 487 から)

	/// <summary>
	/// Built once per instance and indexed by skill_no in skill_data_draw for the
	/// required-experience figure on the EXP row.
	/// </summary>
	private byte[] skl_next_exp_tbl = skl_next_exp_make();

	// スキルごと (skill_data_tbl の行) の次のレベルまでの経験値
	private static byte[] skl_next_exp_make() {
		// Every one of the 224 entries is 100, so each skill_no from 0 to 223 shows 100 as its
		// required experience. A larger skill_no indexes past the array and throws.
		byte[] ret = new byte[224];
		for (int i = 0; i < ret.Length; i++) ret[i] = 100;
		return ret;
	}






	/// <summary>
	/// スキルデータの表示
	/// </summary>
	private void skill_data_draw(
			gameSystem.GameLib app,
			int xw,
			int yw,
			int show_chr,
			int skill_no,
			int rgb_col,
			int option) {
		int chk_skl_no;
		int lv;
		int mode;
		// skill_no still drives the cost, level and experience lookups below, while chk_skl_no
		// (replaced by gattai_magic_chk's result when option is 1 and koudou_nyuuryoku_idx is
		// nonzero) drives the category tests, name and icon.
		lv = app.scr_hensu[1050 + show_chr];
		mode = 0;
		chk_skl_no = skill_no;
		if (option == 1) {
			lv = app.scr_hensu[1050 + app.btl_chr_area[show_chr]];
			if (app.koudou_nyuuryoku_idx != 0) {
				chk_skl_no = gattai_magic_chk(app, skill_no, app.main_koudou_data[0 ,3]);
			}
		}

		// mode is 14 only when column 2 of the row is neither 9 nor 11, chk_skl_no is below 114,
		// lv is not 6 and otomon_zukan_flg is off. In that case the cost and name move up 14
		// pixels to make room for the LV/EXP row drawn below them; otherwise mode stays 0.
		if (skill_data_tbl[chk_skl_no][2] != 9 &&
			skill_data_tbl[chk_skl_no][2] != 11 &&
			chk_skl_no < 114 &&
			lv != 6 && !app.otomon_zukan_flg) {
			mode = 14;
		}
		// Cost has three cases. chk_skl_no 72 to 113 shows "BG" with the cost divided by 100 (2500
		// shows as 25). 114 to 146 shows no cost. A skill whose column 0 is -1 shows the "all MP"
		// text without a number, and every other skill shows "MP" with the raw cost.
		if (chk_skl_no >= 72
				&& chk_skl_no < 147) {
			if (chk_skl_no < 114) {
				if (japan) {
					drawString_sub(
							app,
							"ＢＧ",
							xw + 291 - KEY_DIR_2,
							yw + KEY_DIR_11 - 2 - mode,
							8,
							KEY_DIR_6);
				}
				else {
					drawString_sub(
							app,
							"BG",
							xw + 291 - KEY_DIR_2,
							yw + KEY_DIR_11 - 2 - mode,
							8,
							KEY_DIR_4);
				}
				if (japan) {
					draw_kazu_str_sub(
							app,
							ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no) / 100,
							1,
							xw + 360 - KEY_DIR_2 + 4,
							yw + KEY_DIR_11 - 2 - mode,
							1,
							8,
							KEY_DIR_2);
				}
				else {
					draw_kazu_str_sub(
							app,
							ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no) / 100,
							1,
							xw + 360 - KEY_DIR_2 + 4,
							yw + KEY_DIR_11 - 2 - mode,
							1,
							8,
							KEY_DIR_1);
				}
			}
		}
		else if (skill_data_tbl[skill_no][0] == -1) {
			if (japan) {
				drawString_sub(
						app,
						"ＭＰ 全部",
						xw + 291 - KEY_DIR_2,
						yw + KEY_DIR_11 - 2 - mode,
						8,
						KEY_DIR_6);
			}
			else {
				drawString_sub(
						app,
						"All MP",
						xw + 291 - KEY_DIR_2,
						yw + KEY_DIR_11 - 2 - mode,
						8,
						KEY_DIR_4);
			}
		}
		else {
			if (japan) {
				drawString_sub(
						app,
						"ＭＰ",
						xw + 291 - KEY_DIR_2,
						yw + KEY_DIR_11 - 2 - mode,
						8,
						KEY_DIR_6);
			}
			else {
				drawString_sub(
						app,
						"MP",
						xw + 291 - KEY_DIR_2,
						yw + KEY_DIR_11 - 2 - mode,
						8,
						KEY_DIR_4);
			}
			if (japan) {
				draw_kazu_str_sub(
						app,
						ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no),
						1,
						xw + 360 - KEY_DIR_2 + 4,
						yw + KEY_DIR_11 - 2 - mode,
						1,
						8,
						KEY_DIR_2);
			}
			else {
				draw_kazu_str_sub(
						app,
						ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[skill_no][0], skill_no),
						1,
						xw + 360 - KEY_DIR_2 + 4,
						yw + KEY_DIR_11 - 2 - mode,
						1,
						8,
						KEY_DIR_1);
			}
		}
		// The level and experience rows appear only when lv is not 6 and the zukan flag is off.
		// Skills in the range from KEY_DIR_SHARP up to 72 take the averaged-level branch further
		// down instead.
		if (lv != 6 && !app.otomon_zukan_flg) {
			if (chk_skl_no < KEY_DIR_SHARP
					|| chk_skl_no >= 72) {
				if (skill_data_tbl[chk_skl_no][2] != 11 &&
					skill_data_tbl[chk_skl_no][2] != 9 &&
					chk_skl_no < 114) {
					if (japan) {
						drawString_sub(
								app,
								"ＬＶ",
								xw + 60 - 8,
								yw + KEY_DIR_11 + KEY_DIR_2,
								8,
								KEY_DIR_6);
					}
					else {
						drawString_sub(
								app,
								"Lv. ",
								xw + 60 - 8,
								yw + KEY_DIR_11 + KEY_DIR_2,
								8,
								KEY_DIR_3);//間隔調整
					}
					// The shown level is the stored value plus one. It is read per skill at
					// scr_hensu[1155 + (skill_no - 72)] when chk_skl_no is 72 or more, and per lv
					// at scr_hensu[3050 + lv * KEY_DIR_SHARP + skill_no] when it is below
					// KEY_DIR_SHARP.
					if (japan) {
						if (chk_skl_no >= 72) {
							draw_kazu_str_sub(
									app,
									app.scr_hensu[1155 + (skill_no - 72)] + 1,
									1,
									xw + 60 - 8 + 58,
									yw + KEY_DIR_11 + KEY_DIR_2,
									1,
									8,
									KEY_DIR_2);
						}
						else if (chk_skl_no < KEY_DIR_SHARP) {
							draw_kazu_str_sub(
									app,
									app.scr_hensu[3050 + lv * KEY_DIR_SHARP + skill_no] + 1,
									1,
									xw + 60 - 8 + 58,
									yw + KEY_DIR_11 + KEY_DIR_2,
									1,
									8,
									KEY_DIR_2);
						}
					}
					else {
						if (chk_skl_no >= 72) {
							draw_kazu_str_sub(
									app,
									app.scr_hensu[1155 + (skill_no - 72)] + 1,
									1,
									2 + xw + 60 + 6 - 8 + 58,
									yw + KEY_DIR_11 + KEY_DIR_2,
									1,
									8,
									KEY_DIR_1);
						}
						else if (chk_skl_no < KEY_DIR_SHARP) {
							draw_kazu_str_sub(
									app,
									app.scr_hensu[3050 + lv * KEY_DIR_SHARP + skill_no] + 1,
									1,
									2 + xw + 60 + 6 - 8 + 58,
									yw + KEY_DIR_11 + KEY_DIR_2,
									1,
									8,
									KEY_DIR_1);
						}
					}
					if (japan) {
						drawString_sub(
								app,
								"ＥＸＰ",
								xw + 196,
								yw + KEY_DIR_11 + KEY_DIR_2,
								8,
								KEY_DIR_6);
					}
					else {
						drawString_sub(
								app,
								"EXP",
								xw + 196,
								yw + KEY_DIR_11 + KEY_DIR_2,
								8,
								KEY_DIR_4);
					}
					// The EXP row is laid out as current, then slash, then required. A stored
					// level of 98 (shown 99) puts the minus_draw_str output in both number places;
					// a stored 97 (shown 98) still shows the numbers. The current experience comes
					// from scr_hensu[1195 + (skill_no - 72)].
					if (skill_no >= 72) {
						if (app.scr_hensu[1155 + (skill_no - 72)] + 1 >= 99) {
							minus_draw_str(
									app,
									xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_SHARP - 8,
									yw + KEY_DIR_11 + KEY_DIR_2,
									2,
									1,
									8,
									KEY_DIR_2);
							if (japan) {
								drawString_sub(
										app,
										"／",
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_18 - 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										8);
							}
							else {
								drawString_sub(
										app,
										"/",
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_18 - 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										8);
							}
							if (japan) {
								minus_draw_str(
										app,
										xw + 360 - KEY_DIR_2 + 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										2,
										1,
										8,
										KEY_DIR_2);
							}
							else {
								minus_draw_str(
										app,
										xw + 360 - KEY_DIR_2 + 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										2,
										1,
										8,
										KEY_DIR_1);
							}
						}
						else {
							if (japan) {
								draw_kazu_str_sub(
										app,
										skl_next_exp_tbl[skill_no],
										1,
										xw + 360 - KEY_DIR_2 + 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										1,
										8,
										KEY_DIR_2);
								drawString_sub(
										app,
										"／",
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_18 - 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										8);
							}
							else {
								draw_kazu_str_sub(
										app,
										skl_next_exp_tbl[skill_no],
										1,
										xw + 360 - KEY_DIR_2 + 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										1,
										8,
										KEY_DIR_1);
								drawString_sub(
										app,
										"/",
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_18 - 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										8);
							}
							if (japan) {
								draw_kazu_str_sub(
										app,
										app.scr_hensu[1195 + (skill_no - 72)],
										1,
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_SHARP - 8,
										yw + KEY_DIR_11 + KEY_DIR_2,
										1,
										8,
										KEY_DIR_2);
							}
							else {
								draw_kazu_str_sub(
										app,
										app.scr_hensu[1195 + (skill_no - 72)],
										1,
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_SHARP - 8,
										yw + KEY_DIR_11 + KEY_DIR_2,
										1,
										8,
										KEY_DIR_1);
							}
						}
					}
					else {
						// Same layout as the branch above, but level and current experience come
						// from the per-lv tables based at 3050 and 3290 and offset by lv *
						// KEY_DIR_SHARP + skill_no.
						if (app.scr_hensu[3050 + lv * KEY_DIR_SHARP + skill_no] + 1 >= 99) {
							minus_draw_str(
									app,
									xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_SHARP - 8,
									yw + KEY_DIR_11 + KEY_DIR_2,
									2,
									1,
									8,
									KEY_DIR_2);
							if (japan) {
								drawString_sub(
										app,
										"／",
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_18 - 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										8);
							}
							else {
								drawString_sub(
										app,
										"/",
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_18 - 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										8);
							}
							if (japan) {
								minus_draw_str( 
										app,
										xw + 360 - KEY_DIR_2 + 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										2,
										1,
										8,
										KEY_DIR_2);
							}
							else {
								minus_draw_str( 
										app,
										xw + 360 - KEY_DIR_2 + 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										2,
										1,
										8,
										KEY_DIR_1);
							}
						}
						else {
							if (japan) {
								draw_kazu_str_sub(
										app,
										skl_next_exp_tbl[skill_no],
										1,
										xw + 360 - KEY_DIR_2 + 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										1,
										8,
										KEY_DIR_2);
								drawString_sub(
										app,
										"／",
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_18 - 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										8);
							}
							else {
								draw_kazu_str_sub(
										app,
										skl_next_exp_tbl[skill_no],
										1,
										xw + 360 - KEY_DIR_2 + 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										1,
										8,
										KEY_DIR_1);
								drawString_sub(
										app,
										"/",
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_18 - 4,
										yw + KEY_DIR_11 + KEY_DIR_2,
										8);
							}
							if (japan) {
								draw_kazu_str_sub(
										app,
										app.scr_hensu[3290 + lv * KEY_DIR_SHARP + skill_no],
										1,
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_SHARP - 8,
										yw + KEY_DIR_11 + KEY_DIR_2,
										1,
										8,
										KEY_DIR_2);
							}
							else {
								draw_kazu_str_sub(
										app,
										app.scr_hensu[3290 + lv * KEY_DIR_SHARP + skill_no],
										1,
										xw + 360 - KEY_DIR_2 + 4 - KEY_DIR_SHARP - 8,
										yw + KEY_DIR_11 + KEY_DIR_2,
										1,
										8,
										KEY_DIR_1);
							}
						}
					}
				}
				// With mode 14 the name sits 14 pixels above the cost baseline, so it does not
				// collide with the LV/EXP row at yw + KEY_DIR_11 + KEY_DIR_2.
				if (japan) {
					drawString_sub(
							app,
							skill_name_tbl[chk_skl_no],
							xw + 60 - 8,
							yw + KEY_DIR_11 - mode,
							8);
				}
				else {
					drawString_sub(
							app,
							e_skill_name_tbl[chk_skl_no],
							xw + 60 - 8,
							yw + KEY_DIR_11 - mode,
							8);
				}
			}
			else {
				// Handles chk_skl_no from KEY_DIR_SHARP up to 72. The level shown is the integer
				// mean of two levels, each plus one: this skill for lv, and skill
				// main_koudou_data[0,3] for the character whose slot comes from
				// main_koudou_data[0,0]. For example, stored 4 and 7 give (5 + 8) / 2 = 6.
				if (skill_data_tbl[chk_skl_no][2] != 11 &&
					skill_data_tbl[chk_skl_no][2] != 9) {
					if (japan) {
						drawString_sub(
								app,
								"ＬＶ",
								xw + 60 - 8,
								yw + KEY_DIR_11 + KEY_DIR_2,
								8,
								KEY_DIR_6);
					}
					else {
						drawString_sub(
								app,
								"Lv. ",
								xw + 60 - 8,
								yw + KEY_DIR_11 + KEY_DIR_2,
								8,
								KEY_DIR_3);
					}
					int val_lv;
					val_lv = app.scr_hensu[3050 + lv * KEY_DIR_SHARP + skill_no] + 1;
					val_lv += app.scr_hensu[
								3050 +
								app.scr_hensu[1050 + app.btl_chr_area[app.main_koudou_data[0 ,0]]] * KEY_DIR_SHARP +
								app.main_koudou_data[0 ,3]] + 1;
					val_lv /= 2;
					if (japan) {
						draw_kazu_str_sub(app, val_lv, 1, xw + 60 - 8 + 58, yw + KEY_DIR_11 + KEY_DIR_2, 1, 8, KEY_DIR_2);
					}
					else {
						draw_kazu_str_sub(app, val_lv, 1, xw + 60 - 8 + 58 + 2, yw + KEY_DIR_11 + KEY_DIR_2, 1, 8, KEY_DIR_1);
					}
				}
				if (japan) {
					// The name is shown only once scr_hensu[4119 + (chk_skl_no - KEY_DIR_SHARP)]
					// is nonzero; until then question marks stand in for it. In this range the
					// name always uses the fixed 14-pixel lift instead of mode.
					if (app.scr_hensu[4119 + (chk_skl_no - KEY_DIR_SHARP)] == 0) {
						drawString_sub(
								app,
								"？？？？？？？？？",
								xw + 60 - 8,
								yw + KEY_DIR_11 - 14,
								8);
					}
					else {
						drawString_sub(
								app,
								skill_name_tbl[chk_skl_no],
								xw + 60 - 8,
								yw + KEY_DIR_11 - 14,
								8);
					}
				}
				else {
					if (app.scr_hensu[4119 + (chk_skl_no - KEY_DIR_SHARP)] == 0) {
						drawString_sub(
								app,
								"???",
								xw + 60 - 8,
								yw + KEY_DIR_11 - 14,
								8);
					}
					else {
						drawString_sub(
								app,
								e_skill_name_tbl[chk_skl_no],
								xw + 60 - 8,
								yw + KEY_DIR_11 - 14,
								8);
					}
				}
			}
		}
		else if (chk_skl_no < KEY_DIR_SHARP
				|| chk_skl_no >= 72) {
			if (japan) {
				drawString_sub(
						app,
						skill_name_tbl[chk_skl_no],
						xw + 60 - 8,
						yw + KEY_DIR_11,
						8);
			}
			else {
				drawString_sub(
						app,
						e_skill_name_tbl[chk_skl_no],
						xw + 60 - 8,
						yw + KEY_DIR_11,
						8);
			}
		}
		else {
			if (japan) {
				if (app.scr_hensu[4119 + (chk_skl_no - KEY_DIR_SHARP)] == 0) {
					drawString_sub(
							app,
							"？？？？？？？？？",
							xw + 60 - 8,
							yw + KEY_DIR_11 - 14,
							8);
				}
				else {
					drawString_sub(
							app,
							skill_name_tbl[chk_skl_no],
							xw + 60 - 8,
							yw + KEY_DIR_11 - 14,
							8);
				}
			}
			else {
				if (app.scr_hensu[4119 + (chk_skl_no - KEY_DIR_SHARP)] == 0) {
					drawString_sub(
							app,
							"???",
							xw + 60 - 8,
							yw + KEY_DIR_11 - 14,
							8);
				}
				else {
					drawString_sub(
							app,
							e_skill_name_tbl[chk_skl_no],
							xw + 60 - 8,
							yw + KEY_DIR_11 - 14,
							8);
				}
			}
		}
		//スキルアイコン
		if (japan) {
			// The Japanese layout scales the icon to 60 by 60. The other layout shifts it down 2
			// pixels and scales by KEY_DIR_ANA_ALL3; both tint it with rgb_col.
			draw_ptn_sub2(
					app,
					get_skill_icon(chk_skl_no),
					xw + KEY_DIR_SC_DN,
					yw + KEY_DIR_3,
					60,
					60,
					0,
					100,     
					rgb_col, //rgb
					0,
					0,
					0,
					0,
					0,
					0);
		}
		else {
			draw_ptn_sub2(
					app,
					get_skill_icon(chk_skl_no),
					xw + KEY_DIR_SC_DN,
					yw + KEY_DIR_3 + 2,
					KEY_DIR_ANA_ALL3,
					KEY_DIR_ANA_ALL3,
					0,
					100,
					rgb_col, //rgb
					0,
					0,
					0,
					0,
					0,
					0);
		}
		// CanGattaiSkill is evaluated first, so its list swapping runs on every draw even when
		// battle_flg is false. Here lv is passed as its chr argument.
		if (CanGattaiSkill(app, lv, chk_skl_no) && app.battle_flg) {
			draw_ptn_sub2(
					app,
					KEY_DIR_20,
					xw + KEY_DIR_SC_DN,
					yw + KEY_DIR_3 + KEY_DIR_10,
					60,
					60,
					0,
					100,     
					rgb_col, //rgb
					0,
					0,
					0,
					0,
					0,
					0);
			
		}
	}

	/// <summary>
	/// Scans the first KEY_DIR_10 pairs of gattai_magic_ptn_tbl, which is laid out flat as [a0, b0,
	/// a1, b1, ...]. Order does not matter: a stored pair (a, b) also matches the query (b, a).
	/// </summary>
	private bool IsGattaiSkill(int magic1, int magic2) {
		for (int i = 0; i < KEY_DIR_10; ++i) {
			if (gattai_magic_ptn_tbl[i * 2] == magic1 &&
				gattai_magic_ptn_tbl[i * 2 + 1] == magic2 ||
				gattai_magic_ptn_tbl[i * 2] == magic2 &&
				gattai_magic_ptn_tbl[i * 2 + 1] == magic1) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Finds the partner in the slot three away, so slot 1 pairs with 4 and slot 4 pairs with 1. It
	/// fills the shared use_zoku_tbl and have_item_list with the partner's attributes and skills,
	/// then reports whether any of those skills pairs with skl. The copies taken first are written
	/// back before returning, because callers keep using those lists.
	/// </summary>
	private bool CanGattaiSkill(gameSystem.GameLib app, int chr, int skl) {
		bool ret;
		ret = false;
		short[] pHavedItemBack;
		pHavedItemBack = new short[450];
		short[] pZokuTblBack;
		pZokuTblBack = new short[6];

		short useZokuBack;
		short havedItemListNumBack;
		int i;
		for (i = 0; i < 6; ++i) {
			pZokuTblBack[i] = app.use_zoku_tbl[i];
		}
		for (i = 0; i < 450; ++i) {
			pHavedItemBack[i] = app.have_item_list[i];
		}
		useZokuBack = app.use_zoku_max;
		havedItemListNumBack = app.have_item_list_max;
		// This first value is always overwritten by one of the two branches that follow.
		short partnerChrNum = app.scr_hensu[1050 + app.btl_chr_area[btl_tidx_get(app, chr)]];
		if (app.btl_chr_area[btl_tidx_get(app, chr)] < 3) {
			partnerChrNum = app.scr_hensu[1050 + app.btl_chr_area[btl_tidx_get(app, chr)] + 3];
		}
		else {
			partnerChrNum = app.scr_hensu[1050 + app.btl_chr_area[btl_tidx_get(app, chr)] - 3];
		}
		// Returning here is done before use_zoku_set or use_skill_list_set touch the shared lists,
		// so nothing needs restoring.
		if (partnerChrNum == -1) {
			return false;
		}
		int useZoku;
		useZoku = 0;

		use_zoku_set(app, partnerChrNum, 0);
		for (i = 0; i < app.use_zoku_max; ++i) {
			// Each attribute number sets one bit in the mask; attributes 0 and 3, for example,
			// give 1 | 8 = 9.
			useZoku |= (1 << app.use_zoku_tbl[i]);
		}
		use_skill_list_set(app, useZoku, partnerChrNum, 1);
		for (i = 0; i < app.have_item_list_max; ++i) {
			if (IsGattaiSkill(skl, app.have_item_list[i])) {
				ret = true;
				break;
			}
		}
		// Restore the caller's attribute table, item list and both counts. Without this, a menu
		// drawing this skill would afterwards see the partner's list.
		for (i = 0; i < 6; ++i) {
			app.use_zoku_tbl[i] = pZokuTblBack[i];
		}
		for (i = 0; i < 450; ++i) {
			app.have_item_list[i] = pHavedItemBack[i];
		}
		app.use_zoku_max = useZokuBack;
		app.have_item_list_max = havedItemListNumBack;

		return ret;
	}

	/// <summary>
	/// キャラクタがスキルの属性持ってるか調べる
	/// </summary>
	private int chr_zoku_chk(
			gameSystem.GameLib app,
			int chr,
			int skill_no) {
		int narabi_idx;
		int skill_zoku;
		int old_lv;
		int ifs_lv;
		int wait_lv;
		narabi_idx = btl_narabi_idx_get(app, chr);
		skill_zoku = skill_zoku_get(skill_no);
		old_lv = 0;
		ifs_lv = 0;
		wait_lv = 0;
		// Three of the four attribute entries per character (865 to 867 + chr * 4) carry a level:
		// the zoku_lv_idx-based value plus one, capped by scr_hensu 840, 848 or 856 + chr. An
		// entry of -1 leaves its level at 0. For example, stored 2 gives 3, capped to 2, which
		// fails a requirement of 3.
		if (app.scr_hensu[865 + chr * 4] != -1) {
			old_lv = (
					app.scr_hensu[
							zoku_lv_idx[app.scr_hensu[865 + chr * 4]] + chr] + 1);
			if (old_lv > app.scr_hensu[840 + chr]) {
				old_lv = app.scr_hensu[840 + chr];
			}
		}
		if (app.scr_hensu[866 + chr * 4] != -1) {
			ifs_lv = (
					app.scr_hensu[
							zoku_lv_idx[app.scr_hensu[866 + chr * 4]] + chr] + 1);
			if (ifs_lv > app.scr_hensu[848 + chr]) {
				ifs_lv = app.scr_hensu[848 + chr];
			}
		}
		if (app.scr_hensu[867 + chr * 4] != -1) {
			wait_lv = (
					app.scr_hensu[
							zoku_lv_idx[app.scr_hensu[867 + chr * 4]] + chr] + 1);
			if (wait_lv > app.scr_hensu[856 + chr]) {
				wait_lv = app.scr_hensu[856 + chr];
			}
		}
		// Returns 1 if the entry at 864 + chr * 4 matches the attribute with no level check, if
		// any of the other three matches with its capped level at least column 6 of the skill row,
		// or if skill_no lies from KEY_DIR_SHARP up to 72 regardless of attributes.
		if (app.scr_hensu[864 + chr * 4] == skill_zoku ||
				(app.scr_hensu[865 + chr * 4] == skill_zoku &&
				old_lv >= skill_data_tbl[skill_no][6]) ||
				(app.scr_hensu[866 + chr * 4] == skill_zoku &&
				ifs_lv >= skill_data_tbl[skill_no][6]) ||
				(app.scr_hensu[867 + chr * 4] == skill_zoku &&
				wait_lv >= skill_data_tbl[skill_no][6]) ||
				(skill_no >= KEY_DIR_SHARP && skill_no < 72)) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// ページウィンドウの描画
	/// </summary>
	private void page_window_draw(
			gameSystem.GameLib app,
			int x,
			int y,
			int width,
			int ofx,
			int max,
			int sel,
			int add,
			int dist) {
		int i;
		int scale_x;
		// scale_x is the tab width as a percentage of pattern 195's width, so the frame stretches
		// to width.
		scale_x = width * 100 / get_ptn_width(app, 195);
		// Tab i's left edge is x - width/2 - (max-1)*(ofx/2) + i*ofx, which centres the row on x.
		// With x=240, width=100, ofx=110 and max=3, the edges are 80, 190 and 300. A nonzero add
		// slides the green bar from sel by ofx*add/dist, so dist must be nonzero then. With
		// ofx=110, dist=10 and add=5 the bar moves 55 pixels left.
		if (add != 0) {
			__setColor(app, 0x00ff00);
			_fillRect(
					x - width / 2 - (max - 1) * (ofx / 2) + sel * ofx - ofx * 0xffff / dist * add / 0xffff + 6,
					y + 6,
					width - 12,
					16);
		}
		for (i = 0; i < max; ++i) {
			if (i == sel && add == 0) {
				// The selected tab is filled only when no slide is in progress. The green channel
				// is 0xff * icade_col_par_get() / 100 and alpha is fixed at 0xff; 50 gives
				// 0xff007f00.
				fillRectRGB(
						x - width /2 - (max - 1) * (ofx / 2) + i * ofx + 6,
						y + 6,
						width - 12,
						16,
						(0xff * icade_col_par_get() / 100 & 0xff) << 8 | 0 | unchecked((int)0xff000000),
						0,
						1);
			}
			draw_ptn_sub2(
					app,
					195,
					x - width / 2 - (max - 1) * (ofx / 2) + i * ofx,
					y,
					scale_x,
					100,
					0, 100, 100, 0, 0,0,0,0,0);
		}
	}

	/// <summary>
	/// ページウィンドウのタップ情報の初期化
	/// </summary>
	private void page_window_touch_init(gameSystem.GameLib app) {
		// Clearing both fields stops a gesture started in a previous menu from being reported as a
		// tap here.
		page_window_touch_id = -1;
		page_window_touch_idx = -1;
	}

	/// <summary>
	/// ページウィンドウのタップ情報の受け取り
	/// </summary>
	private int page_window_touch_ctrl(
			gameSystem.GameLib app,
			int x,
			int y,
			int width,
			int ofx,
			int max,
			int sel) {
		int i;
		int j;
		int t;
		int ret;
		ret = 0;
		j = 0;
		// Hit boxes use the same layout formula as page_window_draw, moved by the screen offset
		// and given a fixed height of 28.
		x += screen_ofx;
		y += screen_ofy;
		// A slot qualifies when touch_pos_x is set and last_touch_pos_x is -1. It hits a tab when
		// its first_touch_pos lies inside that tab; once a gesture is owned, its current touch_pos
		// counts too.
		for (i = 0; i < 3; ++i) {
			if (touch_pos_x[i] != -1 &&
					last_touch_pos_x[i] == -1) {
				if (page_window_touch_id == -1 ||
						page_window_touch_id == i) {
					for (j = 0; j < max; ++j) {
						t = x - width / 2 - (max - 1) * (ofx / 2) + j * ofx;
						if (first_touch_pos_x[i] > t &&
								first_touch_pos_x[i] < t + width &&
								first_touch_pos_y[i] > y &&
								first_touch_pos_y[i] < y + 28) {
							break;
						}
						if (page_window_touch_id != -1 &&
								touch_pos_x[i] > t &&
								touch_pos_x[i] < t + width &&
								touch_pos_y[i] > y &&
								touch_pos_y[i] < y + 28) {
							break;
						}
					}
					if (j < max) {
						break;
					}
				}
			}
		}
		// The first hit records the owning slot and tab. A later hit on a different tab sets the
		// tab to -1, which cancels the tap.
		if (i < 3) {
			if (page_window_touch_id == -1) {
				page_window_touch_id = i;
				page_window_touch_idx = j;
			}
			else {
				if (page_window_touch_idx != -1 &&
						page_window_touch_idx != j) {
					page_window_touch_idx = -1;
				}
			}
		}
		else {
			// When no slot qualifies, the gesture ends. The owning slot's last_touch_pos must
			// still lie inside the recorded tab, and the result is that tab plus one (tab 2
			// returns 3). 0 means no tap, and both fields are reset either way.
			if (page_window_touch_idx != -1) {
				for (i = 0; i < 3; ++i) {
					if (last_touch_pos_x[i] != -1 &&
							page_window_touch_id == i) {
						for (j = 0; j < max; ++j) {
							t = x - width / 2 - (max - 1) * (ofx / 2) + j * ofx;
							if (last_touch_pos_x[i] > t &&
									last_touch_pos_x[i] < t + width &&
									last_touch_pos_y[i] > y &&
									last_touch_pos_y[i] < y + 28) {
								break;
							}
						}
						if (j < max &&
								page_window_touch_idx == j) {
							break;
						}
					}
				}
				if (i < 3) {
					ret = page_window_touch_idx + 1;
				}
			}
			page_window_touch_id = -1;
			page_window_touch_idx = -1;
		}
		return ret;
	}

	/// <summary>
	/// 畑モードの初期化
	/// </summary>
	private void menu_farm_init(gameSystem.GameLib app) {
		// selSys must be copied into show_quest before the reset below zeroes it.
		app.show_quest = (sbyte)app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selCurPos = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		app.selAsk = 0;
		app.selOdr = 0;
		app.selOpt = 0;
		app.selPos = 0;
		app.selSys = 0;
		app.akichi_tap_flg = false;
		// A pending tap-key selection is consumed here and starts the menu with selSys at 1.
		if (app.tap_key_select) {
			app.tap_key_select = false;
			app.selSys = 1;
		}
		app.farm_efe_set = 0;
		menu_flick_init(app);
		page_window_touch_init(app);
		draw_2d_req_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		sel_ctrl_sub_init(app, 2, app.selCurPos, 6, 3, 1);
		ueki_time_reset_chk(app);
		// Loads the "set" image into sys03_ptn starting at pattern 457.
		image_ptn_set_name_png(app, "set", 48, sys03_ptn, 457, 5, 120);
		btl_map_png_set(app, 1);
		app.btbg_kousei_tbl_idx = 2;
		// The ctrl, draw and return handlers are registered last, after all of the state they read
		// has been set.
		add_menu(
				new Delegate(menu_farm_ctrl),
				new Delegate(menu_farm_draw),
				new Delegate(menu_farm_ret));
	}
}
