/*
 * Builds the record ("rireki") menu and the init steps of two other menus. Each of the 20 quests
 * has a counter described in rireki_hen_tbl, a gauge row 3 + n in gauge_memori_tbl, and a name in
 * two languages. menu_rireki_draw shows five quests per page. For each quest it reads the counter
 * with rireki_hen_dat_get, turns it into a stage with quest_clear_dankai_get, and draws the name,
 * the next reward, the progress text and the gauge. scr_hensu[4243 + n] holds how many stages of
 * quest n are already claimed; the stage math and trophy_jyouken_clear_chk both read it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public partial class gameSystem{

	// 実績ゲージ: 行 3 + n がクエスト n。[0] 満タンの値, [1] 0, 以降 (段階のしきい値, 0) の組
	private int[][] gauge_memori_tbl = {
		new int[] { 0, 0 }, new int[] { 0, 0 }, new int[] { 0, 0 },
		new int[] { 100000, 0, 5000, 0, 50000, 0, 100000, 0 },
		new int[] { 100000, 0, 5000, 0, 50000, 0, 100000, 0 },
		new int[] { 100000, 0, 5000, 0, 50000, 0, 100000, 0 },
		new int[] { 200, 0, 10, 0, 50, 0, 200, 0 },
		new int[] { 100, 0, 10, 0, 50, 0, 100, 0 },
		new int[] { 7, 0, 1, 0, 3, 0, 7, 0 },
		new int[] { 999999, 0, 10000, 0, 100000, 0, 999999, 0 },
		new int[] { 1000, 0, 10, 0, 100, 0, 1000, 0 },
		new int[] { 280, 0, 50, 0, 100, 0, 280, 0 },
		new int[] { 1000, 0, 10, 0, 100, 0, 1000, 0 },
		new int[] { 999, 0, 10, 0, 100, 0, 999, 0 },
		new int[] { 999, 0, 10, 0, 100, 0, 999, 0 },
		new int[] { 999, 0, 10, 0, 100, 0, 999, 0 },
		new int[] { 1000, 0, 10, 0, 100, 0, 1000, 0 },
		new int[] { 1000, 0, 10, 0, 100, 0, 1000, 0 },
		new int[] { 1000, 0, 10, 0, 100, 0, 1000, 0 },
		new int[] { 1000, 0, 10, 0, 100, 0, 1000, 0 },
		new int[] { 24, 0, 8, 0, 16, 0, 24, 0 },
		new int[] { 38, 0, 10, 0, 20, 0, 38, 0 },
		new int[] { 999, 0, 10, 0, 100, 0, 999, 0 },
	};
	// クエスト n の数える値: { scr_hensu の位置, 語数 (2:sint), 0, 最終目標 (0:なし) }
	private int[][] rireki_hen_tbl = {
		new int[] { 1097, 2, 0, 0 },
		new int[] { 1099, 2, 0, 0 },
		new int[] { 1101, 2, 0, 0 },
		new int[] { 1012, 1, 0, 0 },
		new int[] { 1009, 1, 0, 0 },
		new int[] { 1085, 2, 0, 0 },
		new int[] { 1103, 2, 0, 0 },
		new int[] { 1010, 2, 0, 0 },
		new int[] { 1105, 1, 0, 0 },
		new int[] { 1005, 2, 0, 0 },
		new int[] { 1078, 1, 0, 0 },
		new int[] { 1049, 1, 0, 0 },
		new int[] { 1048, 1, 0, 0 },
		new int[] { 1003, 2, 0, 0 },
		new int[] { 1007, 2, 0, 0 },
		new int[] { 1073, 2, 0, 0 },
		new int[] { 1037, 1, 0, 0 },
		new int[] { 1038, 1, 0, 0 },
		new int[] { 1039, 1, 0, 0 },
		new int[] { 3590, 1, 0, 0 },
	};
	// クエスト n の段階ごとの報酬アイテム (n * 3 + 段階): 失われた、どれもアイテム 1 (0 は「何もない」で
	// item_chk が一時保存のアイテムに読み替える)
	private int[] trophy_housyuu_tbl = fill_tbl(20 * 3, 1);
	/// <summary>
	/// Japanese names of the 20 records, indexed by quest number like rireki_hen_tbl. Its length
	/// (or that of the English table) caps how many rows the menu pages through.
	/// </summary>
	private string[] rireki_str_tbl = {
		"総与ダメージ", "総被ダメージ", "総回復量", "最大同時攻撃数", "月桂樹", "七王撃破回数", "５文字以上のコンボ解放数", "必殺技でトドメ", "アイテム使用回数", "御魔撃破回数", "ヤマタノオロチ撃破回数", "ヤマタノオロチ８体同時撃破", "連続撃破数", "記録１", "記録２", "記録３", "記録４", "記録５", "記録６", "記録７",
	};
	/// <summary>
	/// English names in the same order; menu_rireki_draw picks this table or the Japanese one by
	/// the japan flag.
	/// </summary>
	private string[] e_rireki_str_tbl = {
		"Total damage dealt", "Total damage taken", "Total healing", "Most simultaneous attacks", "Laurels", "Seven Kings defeated", "Combos of 5+ letters", "Finishing blows with specials", "Items used", "Demons defeated", "Yamata no Orochi defeated", "Eight Orochi at once", "Defeat streak", "Record 1", "Record 2", "Record 3", "Record 4", "Record 5", "Record 6", "Record 7",
	};

	/// クエスト idx の現在の値
	private Int64 rireki_hen_dat_get(GameLib app, int idx) {
		int[] t = rireki_hen_tbl[idx];
		// Counters marked with 2 words are read through sint_get starting at that position; all
		// others are a single scr_hensu cell.
		if(t[1] == 2) return sint_get(app, app.scr_hensu, t[0]);
		return app.scr_hensu[t[0]];
	}

	/// 目盛り付きゲージ: 行 tbl_idx の満タン値に対する now_cnt の割合を幅 wh で描き、先頭 memori 段階に目盛りを入れる
	private void memori_gauge_draw(GameLib app, int x, int y, int wh, Int64 now_cnt, int tbl_idx, int memori) {
		int[] t = gauge_memori_tbl[tbl_idx];
		// A full value of 0 is treated as 1, so the divisions below never divide by zero.
		int max = t[0] > 0 ? t[0] : 1;
		// The math is done in 64 bits before narrowing to int. Example: quest 5's row
		// {7,0,1,0,3,0,7,0} with now_cnt 3 and wh 284 gives 3 * 284 / 7 = 121 px. Negative counts
		// draw an empty bar, and counts above the full value draw a full one.
		int w = (int)(Math.Min(Math.Max(now_cnt, 0), max) * wh / max);
		fillRectRGB(x, y, wh, 12, 0x7f404040, 0, 1);
		fillRectRGB(x, y, w, 12, 0x7f00c0ff, 0, 1);
		// Ticks come from the (threshold, 0) pairs. The length check stops at the row's last pair
		// even if memori asks for more.
		for(int k = 0; k < memori && 2 + k * 2 < t.Length; k++) {
			// Each tick sits at threshold * wh / max, shifted 1 px left so the 2 px mark straddles
			// it. For quest 5 the ticks start at x + 39, x + 120 and x + 283.
			fillRectRGB(x + (int)((long)t[2 + k * 2] * wh / max) - 1, y - 2, 2, 16, 0x7fffffff, 0, 1);
		}
	}



	/// <summary>
	/// Page s covers quests 5s to 5s + 4. While a page slide is in progress (menu_pos_add_x != 0),
	/// the current page and its neighbour 960 px away are both drawn.
	/// </summary>
	private void menu_rireki_draw(GameLib app) {

		int i, j, k, l, m, n, o, p, q;
		int r = 1;
		int s;
		int addr_pos = 1;
		int sto_xxx;
		int max_mst_dat_idx;
		Int64 now_cnt = 0;

		// A pending flick jump takes priority over selGrp as the page shown in the page indicator.
		if(app.menu_flick_jump_idx >= 0) {
			page_window_draw(app, 480, KEY_DIR_29, KEY_DIR_14, KEY_DIR_22, 4, app.menu_flick_jump_idx, 0, 960);
		} else {
			page_window_draw(app, 480, KEY_DIR_29, KEY_DIR_14, KEY_DIR_22, 4, app.selGrp, app.menu_pos_add_x, 960);
		}
		window_draw(app, 0, 82, 960, 466, KEY_DIR_2, 0, 100);
		__setColor(app, 0x0ffffff);

		if(japan) {
			drawString_sub(app, "ゲージがアイテムアイコンまで到達すると報酬がもらえます！", 480, 566, 9);
			max_mst_dat_idx = rireki_str_tbl.Length;
		} else {
			drawString_sub(app, "Rewards can be received when the gauges reach an icon!", 480, 566, 9);
			max_mst_dat_idx = e_rireki_str_tbl.Length;
		}

		k = sto_xxx = 0;
		m = n = 0;

		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0,0,0,0, 0,0,0,0);
		// During a slide, queued 2D requests are flushed and re-initialised with the screen
		// offset, and clipping is turned off so the off-screen page can be drawn. addr_pos = 2
		// makes the outer loop draw two pages; the state is restored after the loop.
		if(app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer], (float)(k + screen_ofx), (float)(m - screen_ofy), 960f, 640f, 480f, 320f);
			clip_enable_flg = false;
			sto_xxx -= screen_ofx;
			m -= screen_ofy;
			addr_pos = 2;
		}
		s = app.selGrp;
		for(i = 0; i < addr_pos; i++) {
			k = sto_xxx + app.menu_pos_add_x;
			// When menu_pos_add_x is positive, the second page is the previous one (s - 1) placed
			// at -960. Otherwise it is s + 1 at +960.
			if(i != 0 && app.menu_pos_add_x > 0) {
				r = -1;
			}
			// With a flick jump pending, the second page is the jump target instead of a
			// neighbour.
			if(app.menu_flick_jump_idx >= 0 && i > 0) {
				s = app.menu_flick_jump_idx;
			} else {
				s = s + i * r;
			}
			k = k + 960 * (i * r);
			n = m;

			j = 5 * s;
			l = 5;
			// Clamps the last page to the remaining quests; with 20 quests every page holds 5.
			if(j + l > max_mst_dat_idx) {
				l = max_mst_dat_idx - j;
			}
			__setColor(app, 0x0ffffff);
			for(p = 0; p < l; p++) {
				string str;

				now_cnt = rireki_hen_dat_get(app, j + p);
				// q is the number of stages passed, from 0 to 3.
				q = quest_clear_dankai_get(app, j + p, now_cnt);

				// Only the selected row, and only when no slide is in progress, shows the
				// three-reward line at the bottom and the highlight bar.
				if(app.menu_pos_add_x == 0 && p == app.selOpt) {
					string[] trp_dan_ms = new string[]{"①", "②", "③"};
					str = string.Empty;
					for(o = 0; o < 3; o++) {
						if(japan) {
							// Stages below the claimed count in scr_hensu[4243 + quest] are shown
							// as done.
							if(app.scr_hensu[4243 + (j + p)] <= o) {
								str += string.Format("{0}：{1}", trp_dan_ms[o], item_nam_tbl[trophy_housyuu_tbl[(j+p) * 3 + o]]);
							} else {
								str += string.Format("済：{0}", item_nam_tbl[trophy_housyuu_tbl[(j+p) * 3 + o]]);
							}
						} else {
							if(app.scr_hensu[4243 + (j + p)] <= o) {
								str += string.Format("{0}: {1}", trp_dan_ms[o], e_item_nam_tbl[trophy_housyuu_tbl[(j+p) * 3 + o]]);
							} else {
								str += string.Format("Complete: {0}", e_item_nam_tbl[trophy_housyuu_tbl[(j+p) * 3 + o]]);
							}
						}
						if(o != 2) {
							str += "　　";
						}
					}
					setFont(0, KEY_DIR_4);
					drawString_sub(app, str, 480, 596, 9);
					setFont(0, KEY_DIR_10);
					// o is a percentage from icade_col_par_get that scales the colour channels of
					// the highlight, while the alpha byte stays fixed.
					o = icade_col_par_get();
					fillRectRGB(4, 102 + app.selOpt * 86, 952, 83, (0xff * o / 100 & 0xff) |(0x80 * o / 100 & 0xff) << 8 | (0x80 * o / 100 & 0xff) << KEY_DIR_2 | 0x7f000000, 0, 1);
				}

				if(japan) {
					_drawString(rireki_str_tbl[j + p], k + 163 - 72, m + 134 + p * 86);
				} else {
					_drawString(e_rireki_str_tbl[j + p], k + 163 - 72, m + 134 + p * 86);
				}

				// Once all three stages are passed (q == 3), no next-reward line is drawn.
				if(q < 3) {
					setFont(0, KEY_DIR_4);
					
					if(japan) {
						str = string.Format("●次回報酬：{0}", item_nam_tbl[trophy_housyuu_tbl[(j+p) * 3 + q]]);
					} else {
						str = string.Format("●Next Reward: {0}", e_item_nam_tbl[trophy_housyuu_tbl[(j+p) * 3 + q]]);
					}
					_drawString(str, k + 188 - 72, m + 162 + p * 86);
					setFont(0, KEY_DIR_10);
				}

				// The stage count comes from the row length: (8 - 2) / 2 = 3 for every quest row.
				o = (gauge_memori_tbl[3 + (j + p)].Length - 2) / 2;
				// Below the last stage, the text shows the count against the next threshold, e.g.
				// "3/7" for quest 5 at q 2. Otherwise it falls back to genCnt for counter 1105,
				// then to the final target, then to the bare count.
				if(q < o) {
					if(japan) {
						str = string.Format("{0}／{1}", now_cnt, gauge_memori_tbl[3 + (j + p)][2 + q * 2]);
					} else {
						str = string.Format("{0}/{1}", now_cnt, gauge_memori_tbl[3 + (j + p)][2 + q * 2]);
					}
					drawString_sub(app, str, k + 627, m + 157 + p * 86, 9);
				} else if(rireki_hen_tbl[j + p][0] == 1105) {
					if(japan) {
						str = string.Format("{0}／{1}", now_cnt, app.genCnt);
					} else {
						str = string.Format("{0}/{1}", now_cnt, app.genCnt);
					}
					drawString_sub(app, str, k + 627, m + 157 + p * 86, 9);
				} else if(rireki_hen_tbl[j + p][3] != 0) {
					if(japan) {
						str = string.Format("{0}／{1}", now_cnt, rireki_hen_tbl[j + p][3]);
					} else {
						str = string.Format("{0}/{1}", now_cnt, rireki_hen_tbl[j + p][3]);
					}
					drawString_sub(app, str, k + 627, m + 157 + p * 86, 9);
				} else {
					str = string.Format("{0}", now_cnt);
					drawString_sub(app, str, k + 627, m + 157 + p * 86, 9);
				}

				o = 0;
				// While any stage is unclaimed, the reward icon is drawn and the row is registered
				// as touch key KEY_DIR_2 + p. The icon is drawn at half alpha when claimed >= q,
				// that is, when no passed stage is waiting to be claimed.
				if(app.scr_hensu[4243 + (j + p)] < 3) {
					int alpha = 100;
					if(app.scr_hensu[4243 + (j + p)] >= q) {
						alpha /= 2;
					}
					draw_ptn_sub2(app, 315, k+776, m+KEY_ALL_WORK_IDX+p*86, 100,100, 0, 100, alpha, 0, 0,0,0,0,0);
					sys_key_req(KEY_DIR_2 + p, k + 4, m + 140 - KEY_DIR_24 + p * 86, 952, 83, 1, 2);
				} else {
					// Fully claimed rows pass 1, so the gauge draws its first tick; other rows
					// pass 0 and draw none.
					o = 1;
				}

				memori_gauge_draw(app, k + 485, m + 140 + p * 86, 284, now_cnt, 3 + (j + p), o);
			}
		}
		// Restores the single-page drawing state set up before the loop.
		if(app.menu_pos_add_x != 0) {
			req_flush(1);
			g2d_req_init(layer_zoom[cam_layer]);
			clip_enable_flg = true;
		}

		draw_2d_req_draw_sub(app, 3);

		// Page arrows and their touch keys appear only while no effect is running; sysTim / 4 % 4
		// nudges each arrow 0 to 3 px.
		if(req_efe_idx == 0) {
			draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100,100, 0, 70, 100, 0, 0,0,0,0,0);
			sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
			draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100,100, 0, 70, 100, 0, 0,0,0,0,0);
			sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
		}
		// Input is handled only when no page slide is in progress.
		if(app.menu_pos_add_x == 0) {
			gpg_key_ctrl(app);
			gpg_key_draw(app);
		}
	}
	private void menu_rireki_ret(GameLib app) {
		// Closing happens only while no effect runs. It clears genCnt, which the draw used as the
		// target for counter 1105, and sets selMnu to 7.
		if(req_efe_idx == 0) {
			app.sub_cock_draw_cancel_flg = 0;
			app.genCnt = 0;
			app.selMnu = 7;
			kill_menu();
		}
	}

	/// <summary>
	/// The loop stops at the first stage whose threshold is not reached and that is not yet
	/// claimed, so claimed stages still count if the value later falls below them. Example: quest 5
	/// with value 3 and 0 claimed gives 3 &gt;= 1, 3 &gt;= 3, then 3 &lt; 7, so the result is 2.
	/// </summary>
	private int quest_clear_dankai_get(GameLib app, int quest_idx, Int64 quest_dat) {

		int k;

		int clear_max = (gauge_memori_tbl[3 + quest_idx].Length - 2) / 2;
		for(k = 0; k < clear_max; k++) {
			if(quest_dat < gauge_memori_tbl[3 + quest_idx][2 + k * 2] && app.scr_hensu[4243 + quest_idx] <= k) {
				break;
			}
		}
		return k;
	}

	/// <summary>
	/// Returns 1 when any quest has passed more stages than it has claimed, and 0 otherwise. The
	/// check is skipped unless scr_hensu[20] &gt;= 100.
	/// </summary>
	private int trophy_jyouken_clear_chk(GameLib app) {
		int i, clr_jyouken;
		int ret = 0;
		if(app.scr_hensu[20] >= 100) {
			for(i = 0; i < 20; i++) {
				Int64 nokori_time = rireki_hen_dat_get(app, i);
				clr_jyouken = quest_clear_dankai_get(app, i, nokori_time);

				if(app.scr_hensu[4243 + i] < clr_jyouken) {
					ret = 1;
					break;
				}
			}
		}
		return ret;
	}

	private void menu_senjyutu_init(GameLib app) {
		app.selSys = app.selMnu;
		app.sftKeyChg2 = 0;
		app.itemIdx		= 0;
		app.itemIdxSta	= 0;
		app.sftKeyChg2	= 0;
		// Picks the first character whose scr_hensu[269 + i] is 0 or 4. If none matches, show_chr
		// keeps its previous value before the skill list is built.
		for(int i = 0; i < player_num_get(app); i++) {
			if(app.scr_hensu[269+i] == 0 || app.scr_hensu[269+i] == 4) {
				app.show_chr = (sbyte)i;
				break;
			}
		}
		use_skill_list_set(app, 4, app.scr_hensu[269+app.show_chr], 3);
	}

	private void menu_skill_init(GameLib app) {
		app.sftKeyChg			= 3;
		app.sftKeyChg2			= 0;
		app.show_chr_sel		= 1;
		app.show_chr			= 0;
		int chr_no = app.scr_hensu[1050+app.show_chr];
		app.selPos		= 0;
		app.selGrp		= 0;
		app.selSys		= 0;		// アイテムを持ってない
		app.itemIdx		= 0;
		app.itemIdxSta	= 0;
		app.selSubMnu	= 0;
		app.sftKeyChg2	= 0;
		if(app.gattai_list_flg == false) {
			use_zoku_set(app, chr_no, 2);
			use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr_no, 0);
		} else {
			int i;
			app.item_csr_mode		= 3;
			app.have_item_list_max	= 0;
			// Always lists the 24 ids 48 to 71; an id is negated when its scr_hensu[4119 + (i -
			// 48)] cell is zero, so the sign carries that state.
			for(i = 48; i < 72; i++) {
				if(app.scr_hensu[4119 + (i - 48)] == 0) {
					app.have_item_list[app.have_item_list_max++] = (short)(i * -1);
				} else {
					app.have_item_list[app.have_item_list_max++] = (short)i;
				}
			}
		}
		menu_flick_init(app);
		page_window_touch_init(app);
		// selSys is recomputed after the init calls: 1 when the list is non-empty, else 0.
		app.selSys		= 0;		// アイテムを持ってない
		if(app.have_item_list_max > 0) {
			app.selSys = 1;
		}
		if(app.selMnu == 5 && otomon_jewel_soubi_chk(app, chr_no) != 0) {
			sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max+1);	// 裏側から開いたときの音獣石装備時
		} else {
			sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		}
		// Registers the control, draw and return handlers last, after all selection state is set.
		add_menu(menu_skill_ctrl, menu_skill_draw, menu_skill_ret);
	}
}
