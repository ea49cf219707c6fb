/*
 * Battle helpers that read and update the shared GameLib state: a layered background drawer, the
 * defend command and the buffs its equipment can trigger, skill and item checks, equipment and
 * jewel effect totals, and lookups between a battle index, its area and its party slot. Party
 * slots are read from scr_hensu[1050 + area]. Areas 0–2 hold front characters and area + 3 holds
 * the partner paired with each, so most pair checks add or subtract 3. soubi_kouka_chk_sub records
 * the last matching equipment in kouka_hatudou_soubi, which def_action_set then passes to
 * item_kouka_msg_set. btl_main_char_cmd_keep and btl_main_char_ret share koudou_nyuuryoku_idx and
 * main_koudou_data to hold a front character's command while input moves to its partner.
 */
using System;

public partial class gameSystem {
	// プレイヤーの基本パラメータ
	short[][] bt_map_kousei_dat = fill_rows(19, new short[]{ 1, 1, 1408, 0, 0, 0, 0, 1, 1, 0, 0 });	// 背景 1 枚 (パターン 1408)
	short[] hanten_emy_model_tbl = new short[0];
	short[][] puchi_trust_data_tbl = fill_rows(KEY_DIR_14, new short[]{ 5, 5 });	// スキル 114.. の条件 [前, 後] (分からない: 5 は合わない)

	/// <summary>
	/// Draws every layer of row btbg_kousei_tbl_idx whose frame-count sign matches the pass: mode 0
	/// draws non-negative counts and mode 1 draws negative ones. Mode 1 also advances btbg_act_koma
	/// for every layer, so the mode 1 call drives the animation of both passes.
	/// </summary>
	void btl_map_draw(GameLib app, int ofs_x, int ab_col, int mode) {
		int i, j;
		int k, x, y, anim, max;
		float sx, sy;
		if (cam_shake_flg) {  //揺れ
			// cam_shake_time / 4 & 3 cycles through phases 0..3 every four ticks. Phase 0 replaces
			// the caller's offset with 5, phase 2 shifts it left by 5, and phases 1 and 3 leave it
			// unchanged; for example, a time of 8 gives phase 2.
			int _y = cam_shake_time / 4 & 3;
			if (_y == 0) { //ふるふる：ゆれ最大
				ofs_x = 5;
			} else if (_y == 2) {  //ふるふる：そのままもどーる
				ofs_x -= 5;
			}
		} else if (cam_shake_time2 != 0) {  //弱揺れ
			// Masking with 2 yields only 0 or 2: a time of 3 gives 1 & 2 = 0, so ofs_x = 1, and a
			// time of 4 gives 2 & 2 = 2, so ofs_x -= 1.
			int _y = cam_shake_time2 / 2 & 2;
			if (_y == 0) { //弱ゆれ最大
				ofs_x = 1;
			} else if (_y == 2) {  //ふるふる：そのままもどーる
				ofs_x -= 1;
			}
		}
		i = 0;
		for (k = 0; k < bt_map_kousei_dat[app.btbg_kousei_tbl_idx][0]; k++) {
			// The absolute value is the frame count, and the sign only selects the pass below.
			max = Math.Abs(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10]);
			if (((mode == 0 && bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10] >= 0) || (mode == 1 && bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10] < 0))) {
				// At the last frame the layer rests at its end position, and before that it is
				// interpolated from start to end. While the counter is not negative, a count of 0
				// or 1 always lands here, so the divisions below run only with max ≥ 2. For
				// example, start x 0, end x 100, max 10 and counter 4 give sx = 10 and x = 40.
				if (app.btbg_act_koma[k] >= max - 1) {
					x = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 4];
					y = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 5];
				} else {
					sx = (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 4] - bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 2]) / (float)max;
					sy = (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 5] - bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 3]) / (float)max;
					x = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 2] + (int)(sx * app.btbg_act_koma[k]);
					y = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 3] + (int)(sy * app.btbg_act_koma[k]);
				}
				// A nonzero flag moves the layer down by screen_ofy, and zero moves it up.
				if (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 9] != 0)
					y += screen_ofy;
				else
					y -= screen_ofy;
				// A step of 0 keeps the base pattern. Otherwise the pattern is base + (counter /
				// step) % cycle; for example, base 1408, step 2, cycle 3 and counter 5 give 1408 +
				// 2 = 1410.
				if (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 8] == 0) {
					anim = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 1];
				} else {
					anim = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 1] + app.btbg_act_koma[k] / bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 8] % bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 7];
				}
				// Draws the pattern repeat times side by side. all_ptn holds four entries per
				// pattern, and the third is used both as the draw width and as the tiling step.
				for (j = 0; j < bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + k * 10 + 6]; j++) {
					SprReqSub(shared_data.all_img[app.all_idx[anim]], x + ofs_x + shared_data.btl_scr_ofs_x - i + j * app.all_ptn[anim * 4 + 2], y, app.all_ptn[anim * 4], app.all_ptn[anim * 4 + 1], app.all_ptn[anim * 4 + 2], app.all_ptn[anim * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, ab_col);
				}
			}
			if (mode == 1) { // くるくる回すとき
				// Wraps at max. With max 0 the counter goes to 1 and back to 0, so it stays at 0.
				app.btbg_act_koma[k]++;
				if (app.btbg_act_koma[k] >= max)
					app.btbg_act_koma[k] = 0;
			}
		}
	}

	/// <summary>
	/// Puts the current actor (btl_act_que_tbl[0]) into defence: it sets flag bit 1, plays
	/// animation 3, and adds 10 to both gauges. For front characters it then applies stat changes
	/// from equipment effects for each stat that is not already at KEY_DIR_ANA_ALL.
	/// </summary>
	void def_action_set(GameLib app) {
		int emy = app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]]];
		int effect_kind = 0;
		bool f = false;
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 1; //防御状態にする
		btl_animation_req(emy, 3, 0, 0);
		bpw_gauge_add_sub(app, app.btl_act_que_tbl[0], 10, 1);
		chr_bskill_gauge_add_sub(app, emy, 10, 1);
		if (app.btl_chr_area[app.btl_act_que_tbl[0]] < 3) {
			// Each stat check is skipped once that stat's added value has reached KEY_DIR_ANA_ALL.
			if (app.btl_chr_add_str[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				int no = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_17);
				if (no != 0) {
					para_chg_dat_set(app, app.btl_act_que_tbl[0], no, 0, 1, 5, 8, KEY_DIR_SC_UP, KEY_DIR_ANA_ALL, 1);
					f = true;
					effect_kind += KEY_DIR_SC_UP;
				}
			}
			if (app.btl_chr_add_def[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				int no = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_18);
				if (no != 0) {
					// effect_kind grows by KEY_DIR_SC_UP for each change already applied and is
					// passed to the later calls. If strength and defence both trigger, the mind
					// change receives 2 × KEY_DIR_SC_UP.
					para_chg_dat_set(app, app.btl_act_que_tbl[0], no, effect_kind, 2, 5, 8, KEY_DIR_SC_DN, KEY_DIR_ANA_ALL, 1);
					f = true;
					effect_kind += KEY_DIR_SC_UP;
				}
			}
			if (app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				int no = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_19);
				if (no != 0) {
					para_chg_dat_set(app, app.btl_act_que_tbl[0], no, effect_kind, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
					f = true;
					effect_kind += KEY_DIR_SC_UP;
				}
			}
			if (app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				int no = soubi_kouka_chk(app, app.btl_act_que_tbl[0], KEY_DIR_20);
				if (no != 0) {
					para_chg_dat_set(app, app.btl_act_que_tbl[0], no, effect_kind, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
					f = true;
				}
			}
			if (app.btl_chr_add_agl[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL || app.btl_chr_add_str[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL || app.btl_chr_add_def[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL || app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] != KEY_DIR_ANA_ALL) {
				// Mode 1 also adds the partner's equipment total, so a partner's item can trigger
				// the all-stat raise.
				int no = soubi_kouka_chk_sub(app, app.btl_act_que_tbl[0], KEY_DIR_21, 1);
				if (no != 0) {
					para_all_up_set(app, app.btl_act_que_tbl[0], no, 0);
					f = true;
				}
			}
		}
		if (f) {
			// kouka_hatudou_soubi holds the equipment matched by the most recent check that found
			// a match.
			item_kouka_msg_set(app, app.kouka_hatudou_soubi, 1);
		}
		app.not_flip_cnt = 2;
	}

	/// <summary>
	/// Returns a command category of 2 or 9. Skills below 72 give 2 and skills 72..111 give 9.
	/// Above that, skill_data_tbl columns decide; for example, a type 2 or 4 skill gives 9 unless
	/// column 9 is 118 or column KEY_DIR_SC_UP is -9. Anything unmatched keeps the default of 2.
	/// </summary>
	int btl_com_dat_get(GameLib app, int skl_dat) {
		int div = 2;
		if (skl_dat < 72) {
			div = 2; //通常スキル
		} else if (skl_dat >= 72 && skl_dat < 112) {
			div = 9; //宝箱スキル
		} else if (skill_data_tbl[skl_dat][2] == 2 || skill_data_tbl[skl_dat][2] == 4) { //表記：支援、治療
			div = 9;
			if (skill_data_tbl[skl_dat][9] == 118 || skill_data_tbl[skl_dat][KEY_DIR_SC_UP] == -9) { //アシストフェザー、猫の集会は 「通常」に
				div = 2;
			} else if (skill_data_tbl[skl_dat][2] == 1) { //表記：延命は 「通常」に
				div = 2;
			}
		} else if ((skill_data_tbl[skl_dat][2] == 9 || skill_data_tbl[skl_dat][2] == 11) && skill_data_tbl[skl_dat][1] == 0) { // 特技、特殊の扇
			div = 9;
		} else if (skill_data_tbl[skl_dat][9] == 119) { //補給物資も 支援扱い。
			div = 9;
		}
		return div;
	}

	// 経験値・SP・お金アップ系アイテムを使用可能かチェック
	int exp_up_item_use_chk(GameLib app, int item_no) {
		int ret = 1; //使用可

		if ((item_effect_no_tbl[item_no][2] & 2048) != 0) {
			if (app.scr_hensu[317] == 999
			|| app.scr_hensu[317] == 171
			|| app.scr_hensu[317] == 166
			|| app.scr_hensu[317] == 177
			|| app.scr_hensu[317] == 999
			|| app.scr_flg[142] != 0
			|| app.scr_hensu[KEY_DIR_6] < 100) {
				ret = 0; //使用不可
			} else if (item_effect_no_tbl[item_no][3] == 0) {
				if (item_no == KEY_DIR_MAX && app.exp_up_item_use) {
					ret = 0;
				} else if (item_no == 57 && app.exp_up_item_use2) {
					ret = 0;
				}
			} else if (item_effect_no_tbl[item_no][3] == 1) {
				if (item_no == 58 && app.sp_up_item_use) {
					ret = 0;
				} else if (item_no == 59 && app.sp_up_item_use2) {
					ret = 0;
				}
			} else if (item_effect_no_tbl[item_no][3] == 2) {
				if (item_no == 60 && app.gold_up_item_use) {
					ret = 0;
				} else if (item_no == 61 && app.gold_up_item_use2) {
					ret = 0;
				}
			}
		}
		return ret;
	}
	// スキルが重複して使えないかチェック
	int non_repeat_skill_chk(GameLib app, int skill_no) {
		int i, j;
		int enable = 1;
		short[] skl_data = {
			84 //くるくる
		,
			KEY_DIR_18 //そのちから
		,
			202 //漢の一喝
		,
			92 //へんげの高歌
		,
			60 //天気雨の舞
		,
			161 //厄魔の儀
		,
			KEY_DIR_17 //力の宴
		,
			99 //呪喝の祝言
		,
			159 //天上への儀
		,
			147 //生命U
		,
			156 //生命V
		,
			178 //生命W
		,
			150 //雷神U
		,
			227 //迷歌3
		,
			139
		,
			103 //枯葉の舞
		,
			KEY_DIR_27 //木の葉の舞い
		,
			75 //抜刀
		,
			KEY_DIR_8 //一閃
		,
			KEY_DIR_5 //卍斬り
		,
			182 //狼の籠手
		,
			KEY_DIR_6 //狼の禍咒
		,
			USER_KEY_BUTTON_MAX //混沌の禍咒
		,
			259 //三つ又針の呪
		,
			262 //里祭の笛
		,
			263 //神遊びの里物忌み
		};
		if (skill_no >= 114 && skill_no < 147) {
			enable = 0; //プチ
		} else {
			// Stops at the first match, since one hit is enough to forbid the skill.
			for (j = skl_data.Length, i = 0; i < j; i++) {
				if (skill_data_tbl[skill_no][8] == skl_data[i] ||
				    skill_data_tbl[skill_no][9] == skl_data[i]) {
					enable = 0;
					break;
				}
			}
		}
		return enable;
	}
	// 装備あるいは宝珠に、対応するフラグの効果が1つでもあるならば、総効果で返す。
	// chk_kouka は調べたい効果の種類を指定
	int soubi_kouka_chk(GameLib app, int idx, int chk_kouka) { //アイテム(宝珠)の発動
		// Mode 0 counts only the given character's own equipment and never adds a partner's total.
		return soubi_kouka_chk_sub(app, idx, chk_kouka, 0);
	}
	/// <summary>
	/// Adds up the amounts for chk_kouka from the equipment and jewels of the chosen slots. idx -1
	/// scans all six slots. In battle, idx is a battle index mapped to its area, except in mode 3,
	/// which uses idx directly as the slot and skips the enemy cut-off. Mode 1 adds the paired
	/// character's total, and mode 2 becomes 1 or 0 depending on skillIdxSta.
	/// </summary>
	int soubi_kouka_chk_sub(GameLib app, int idx, int chk_kouka, int mode) {
		int total = 0;
		int enable = 0;
		int st = idx;
		int end = idx + 1;
		// In battle, indexes from btl_ply_max upward are enemies and have no equipment.
		if (app.battle_flg && idx >= app.btl_ply_max && mode!=3) {
			return 0;
		}

		if (mode == 2) { //独立アクションはパーティチェックはしない
			if ((app.skillIdxSta >= 114 && app.skillIdxSta < 147) || //プチモンはチェック
			    ((app.skillIdxSta >= KEY_DIR_SHARP && app.skillIdxSta < 72))) {
				mode = 1;
			} else {
				mode = 0;
			}
		}

		if (idx == -1) { //登録解除されたプレイヤーも含めて
			st = 0;
			end = 6;
		} else if (app.battle_flg || app.battle_end_flg) {
			if (mode!=3) {
				st = app.btl_chr_area[idx];
				end = app.btl_chr_area[idx] + 1;
			}
		}
		if (mode == 3) mode = 0;
		for (int i = st; i < end; i++) {
			int tmp, tmp2;
			int chr = app.scr_hensu[1050 + i];
			// Slots holding -1 or 6 contribute nothing.
			if (chr != 6 && chr != -1) {
				// Both equipment values are stored plus 100, so a negative result means nothing is
				// equipped. soubi_kouka_tbl columns 0 and 1 are effect kinds, and columns 2 and 3
				// are their amounts. A column 0 match takes precedence over a column 1 match.
				tmp = app.scr_hensu[514 + chr] - 100;
				tmp2 = app.scr_hensu[522 + chr] - 100;
				if (tmp >= 0) {
					if (soubi_kouka_tbl[tmp][0] == chk_kouka) {
						total += soubi_kouka_tbl[tmp][2];
						app.kouka_hatudou_soubi = (short)(tmp + 100);
						enable = 1;
					} else if (soubi_kouka_tbl[tmp][1] == chk_kouka) {
						total += soubi_kouka_tbl[tmp][3];
						app.kouka_hatudou_soubi = (short)(tmp + 100);
						enable = 1;
					}
				}
				if (tmp2 >= 0) {
					if (soubi_kouka_tbl[tmp2][0] == chk_kouka) {
						total += soubi_kouka_tbl[tmp2][2];
						app.kouka_hatudou_soubi = (short)(tmp2 + 100);
						enable = 1;
					} else if (soubi_kouka_tbl[tmp2][1] == chk_kouka) {
						total += soubi_kouka_tbl[tmp2][3];
						app.kouka_hatudou_soubi = (short)(tmp2 + 100);
						enable = 1;
					}
				}
				// Scans 11 jewel entries from jewel_equ_idx_tbl[chr], where -1 means empty. Bits
				// 6..12 give the jewel id, and only jewel_idx_get results of 100 or more index
				// soubi_kouka_tbl, after 100 is subtracted.
				int ads = this.jewel_equ_idx_tbl[chr];
				int j, jewel_pos;
				for (j = 0; j < 11; j++) {
					if (app.scr_hensu[ads + j] != -1) {
						jewel_pos = this.jewel_idx_get(app.scr_hensu[ads + j] >> 6 & 127);
						if (jewel_pos >= 100) {
							jewel_pos -= 100;
							if (this.soubi_kouka_tbl[jewel_pos][0] == chk_kouka) {
								total += this.soubi_kouka_tbl[jewel_pos][2];
								app.kouka_hatudou_soubi = (short)(jewel_pos + 100);
								enable = 1;
							} else if (this.soubi_kouka_tbl[jewel_pos][1] == chk_kouka) {
								total += this.soubi_kouka_tbl[jewel_pos][3];
								app.kouka_hatudou_soubi = (short)(jewel_pos + 100);
								enable = 1;
							}
						}
					}
				}
			}
		}
		// A match whose amounts sum to 0 still returns 1, so callers testing != 0 see that the
		// effect is present.
		if (enable != 0 && total == 0) {
			total = 1;
		}
		if (app.battle_flg || app.battle_end_flg) {
			// The partner's total is fetched in mode 0, so it never recurses further. A front
			// character adds it only when its back slot is filled, while a back character always
			// adds its front character's total. btl_tidx_get's team index is used as the battle
			// index.
			if (idx != -1 && mode != 0) {
				if (app.btl_chr_area[idx] < 3) {
					if (app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1) {
						total += soubi_kouka_chk(app, btl_tidx_get(app, app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]), chk_kouka);
					}
				} else {
					total += soubi_kouka_chk(app, btl_tidx_get(app, app.scr_hensu[1050 + app.btl_chr_area[idx] - 3]), chk_kouka);
				}
			}
		}
		return total;
	}
	/// <summary>
	/// Linear membership test; an empty table yields 0.
	/// </summary>
	int hanten_emy_chk(int model_no) {
		int i, nmax;
		int enable = 0;

		for (nmax = hanten_emy_model_tbl.Length, i = 0; i < nmax; i++) {
			if (model_no == hanten_emy_model_tbl[i]) {
				enable = 1;
				break;
			}
		}
		return enable;
	}
	//現状バトル専用
	int bonus_kibako_chk(GameLib app) {
		int j, lv;
		int enable = 0;

		if (app.scr_flg[218] < 10) {
			lv = app.scr_hensu[738 + app.scr_hensu[1050]] + 1;
			for (j = 1; j < app.btl_ply_max; j++) {
				if (lv < app.scr_hensu[738 + app.scr_hensu[1050 + app.btl_chr_area[j]]] + 1) {
					lv = app.scr_hensu[738 + app.scr_hensu[1050 + app.btl_chr_area[j]]] + 1;
				}
			}
			for (j = 0; j < 10; j++) {
				if (lv < this.lv_toppa_bonus_taru_tbl[j * 3]) {
					break;
				}
			}
			if (app.scr_flg[218] < j) {
				enable = 1;
			}
		}
		return enable;
	}
	int living_emy_chk(GameLib app, int emy_no) { //emy_no 敵のモデルNo
		int i;
		int enable = 0;

		// Enemy battle indexes start at btl_ply_max, and btl_emy_no is indexed from 0, so it is
		// offset by the same amount. Any living match makes the result 1.
		for (i = app.btl_ply_max; i < app.btl_chr_max; i++) {
			if (app.btl_emy_no[i - app.btl_ply_max] == emy_no && app.btl_chr_hp_write[i] > 0) {
				enable = 1;
			}
		}
		return enable;
	}
	//冬メモリ
	void btl_snow_stop(GameLib app) {
		int i;

		// The stop and restart helpers toggle only the first five snow objects.
		for (i = 0; i < 5; i++) {
			app.snow_obj[i].active = false;
		}
	}
	void btl_snow_restart(GameLib app) {
		int i;

		for (i = 0; i < 5; i++) {
			app.snow_obj[i].active = true;
		}
	}
	/// <summary>
	/// Row i of puchi_trust_data_tbl gives two conditions, for the front slot (j = 0) and the back
	/// slot team_idx + 3 (j = 1). When both hold, the first such row returns skill 114 + i, and
	/// when none does the result is -1. The codes are: -1 means the slot is &lt; 5, which includes
	/// empty; -2 means it is 2 or 4; -3 means nonzero; and -6 means it is 6.
	/// </summary>
	int petit_trust_skill_get(GameLib app, int team_idx) { //team_idx=area
		int ret = -1;
		for (int i = 0; i < KEY_DIR_14; i++) {
			int cnt = 0;
			for (int j = 0; j < 2; j++) {
				if (puchi_trust_data_tbl[i][j] == -1) {
					if (app.scr_hensu[1050 + team_idx + j * 3] < 5) {
						cnt++;
					}
				} else if (puchi_trust_data_tbl[i][j] == -2) {
					if (app.scr_hensu[1050 + team_idx + j * 3] == 2 || app.scr_hensu[1050 + team_idx + j * 3] == 4) {
						cnt++;
					}
				} else if (puchi_trust_data_tbl[i][j] == -3) {
					if (app.scr_hensu[1050 + team_idx + j * 3] != 0) {
						cnt++;
					}
				} else if (puchi_trust_data_tbl[i][j] == -6) {
					if (app.scr_hensu[1050 + team_idx + j * 3] == 6) {
						cnt++;
					}
				} else if (puchi_trust_data_tbl[i][j] < 5) {
					if (app.scr_hensu[1050 + team_idx] == puchi_trust_data_tbl[i][j] || app.scr_hensu[1050 + team_idx + 3] == puchi_trust_data_tbl[i][j]) {
						cnt++;
					}
				} else if (puchi_trust_data_tbl[i][j] >= 6) {
					if (app.scr_hensu[1050 + team_idx + 3] == 6) {
						if (puchi_trust_data_tbl[i][j] == app.scr_hensu[249] + 6) {
							cnt++;
						}
					}
				}
			}
			if (cnt == 2) {
				ret = i + 114;
				break;
			}
		}
		return ret;
	}
	int btl_area_chr_get(GameLib app, int area) {
		int idx, ret = -1;

		// Returns the first battle index below KEY_DIR_SC_UP standing in the area, or -1.
		for (idx = 0; idx < KEY_DIR_SC_UP; idx++) {
			if (app.btl_chr_area[idx] == area) {
				ret = idx;
				break;
			}
		}
		return ret;
	}
	//キャラ値から、チームのリアル配置(paty)のインデックス値(0:左から0番目)を得る
	int btl_tidx_get(GameLib app, int chr) {
		int ch, i;
		int ret = -1;

		ch = 0;
		for (i = 0; i < 6; i++) {
			if (app.scr_hensu[1050 + i] == chr) {
				ret = ch;
				break;
			}
			if (app.scr_hensu[1050 + i] != -1) {
				ch++;
			}
		}
		return ret;
	}
	/// <summary>
	/// Inverse of btl_tidx_get: it returns the slot of the idx-th filled slot. With slots [3, -1,
	/// 5, …], idx 1 gives 2.
	/// </summary>
	int btl_tidx_get2(GameLib app, int idx) {
		int i, ch;
		int ret = -1;

		ch = 0;
		for (i = 0; i < 6; i++) {
			if (app.scr_hensu[1050 + i] != -1) {
				if (ch == idx) {
					ret = i;
					break;
				}
				ch++;
			}
		}
		return ret;
	}
	/// <summary>
	/// A back-row player (area ≥ 3, idx &lt; btl_ply_max) reports the HP of the front character at
	/// area − 3. It falls back to its own value when no one stands there, and enemies always use
	/// their own value.
	/// </summary>
	int btl_chr_hp_get(GameLib app, int idx) {
		int ret = 0;

		if (app.btl_chr_area[idx] < 3 || idx >= app.btl_ply_max) {
			ret = app.btl_chr_hp[idx];
		} else {
			int j = btl_area_chr_get(app, app.btl_chr_area[idx] - 3);
			if (j != -1) {
				ret = app.btl_chr_hp[j];
			} else {
				ret = app.btl_chr_hp[idx];
			}
		}
		return ret;
	}
	int btl_chr_hpw_get(GameLib app, int idx) {
		int ret = 0;

		if (app.btl_chr_area[idx] < 3 || idx >= app.btl_ply_max) {
			ret = app.btl_chr_hp_write[idx];
		} else {
			int j = btl_area_chr_get(app, app.btl_chr_area[idx] - 3);
			if (j != -1) {
				ret = app.btl_chr_hp_write[j];
			} else {
				ret = app.btl_chr_hp_write[idx];
			}
		}
		return ret;
	}
	/// <summary>
	/// Unlike the two getters above, only the area test decides here, so an enemy with an area of 3
	/// or more is also redirected.
	/// </summary>
	int btl_chr_hpmax_get(GameLib app, int idx) {
		int ret = 0;

		if (app.btl_chr_area[idx] < 3) {
			ret = app.btl_chr_hp_max[idx];
		} else {
			int j = btl_area_chr_get(app, app.btl_chr_area[idx] - 3);
			if (j != -1) {
				ret = app.btl_chr_hp_max[j];
			} else {
				ret = app.btl_chr_hp_max[idx];
			}
		}
		return ret;
	}
	/// <summary>
	/// Writes battle damage back to scenario values for each front leader. Partners absorb half of
	/// the damage, capped so their own value stays at least 1. Any damage that would take the
	/// leader below 1 is moved to the partner. With max HP 100, HP 40, partner value 20 and leader
	/// value 50, the damage is 60: the partner takes min(30, 19) = 19 and ends at 1, and the leader
	/// takes 41 and ends at 9.
	/// </summary>
	void btl_hp_hensu_set(GameLib app) {
		int i;
		int emy = 0;
		int with_hei, lv, aida;
		int leader_num = leader_num_get(app);
		for (i = 0; i < leader_num; i++) {
			int p = app.scr_hensu[1050 + app.btl_chr_area[i]];
			if (app.btl_chr_area[i] < 3) {
				aida = app.btl_chr_hp_max[i] - app.btl_chr_hp[i];
				if (btl_area_chr_get(app, app.btl_chr_area[i] + 3) != -1) {
					with_hei = aida / 2; //自分と兵隊で分ける場合の兵隊の分担分
					emy = app.scr_hensu[1050 + app.btl_chr_area[i] + 3];
					lv = chr_para_get(app, emy, 8);
					if (lv - 1 < with_hei) {
						with_hei = lv - 1;
					}
					if (chr_para_get(app, p, 8) - 1 < aida - with_hei) {
						with_hei += aida - with_hei - (chr_para_get(app, p, 8) - 1);
					}
					sint_set2(app, app.scr_hensu, 394 + emy, 1115 + emy, lv - with_hei);
					aida -= with_hei;
				}
				lv = chr_para_get(app, p, 8); //レベルの取得
				sint_set2(app, app.scr_hensu, 394 + p, 1115 + p, lv - aida);
			}
		}
	}
	void btl_main_char_cmd_keep(GameLib app, int idx, int cmd_type, int dat, int tag) {
		// Column order is who, command, tag, data. Tag is stored before data, unlike the parameter
		// order.
		app.main_koudou_data[app.koudou_nyuuryoku_idx, 0] = (short)idx; //誰が
		app.main_koudou_data[app.koudou_nyuuryoku_idx, 1] = (short)cmd_type; //斬る？
		app.main_koudou_data[app.koudou_nyuuryoku_idx, 2] = (short)tag; //どんなタグ？(スキルかアイテム）
		app.main_koudou_data[app.koudou_nyuuryoku_idx, 3] = (short)dat; //どのスキルかな
		// After the first row, when the actor is a front character with a partner, this keeps the
		// front character's semi-auto message. It then moves to row 1, makes the partner the
		// actor, and reopens command selection for it.
		if (app.koudou_nyuuryoku_idx == 0 && app.btl_chr_area[app.btl_act_que_tbl[0]] < 3 && app.scr_hensu[1050 + app.btl_chr_area[app.btl_act_que_tbl[0]] + 3] != -1) {
			semi_auto_msg_get(app, app.btl_act_que_tbl[0]);
			app.kp_semi_auto_msg = app.semi_auto_msg;
			app.koudou_nyuuryoku_idx++;
			app.ret_btl_pha_idx = 0;
			app.btl_act_que_tbl[0] = (short)btl_area_chr_get(app, app.btl_chr_area[app.btl_act_que_tbl[0]] + 3);
			semi_auto_msg_get(app, app.btl_act_que_tbl[0]);
			app.btl_pha = 2;
			app.selBtlBk = 2;
			sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
			if (!app.btl_auto_flg && app.btl_pha != KEY_DIR_18) {
				draw_2d_req(app, 443, 872 + this.screen_ofx * 2, 122 + this.screen_ofy);
			}
			app.skillIdxSta = 0;
		}
	}
	void btl_main_char_cmd_reset(GameLib app) {
		for (int i = 0; i < 2; i++) {
			app.main_koudou_data[app.koudou_nyuuryoku_idx, 0] = 0;
			app.main_koudou_data[app.koudou_nyuuryoku_idx, 1] = 0;
			app.main_koudou_data[app.koudou_nyuuryoku_idx, 2] = 0;
			app.main_koudou_data[app.koudou_nyuuryoku_idx, 3] = 0;
		}
	}
	/// <summary>
	/// Rewinds to row 0 and restores the front character as the actor. Mode 0 returns to command
	/// selection: it clears flag bit 4 and clears the stored data. Mode 1 copies the stored skill
	/// and tag into the actor's battle slots.
	/// </summary>
	void btl_main_char_ret(GameLib app, int mode) {
		app.koudou_nyuuryoku_idx = 0;
		app.btl_act_que_tbl[0] = app.main_koudou_data[app.koudou_nyuuryoku_idx, 0];
		if (mode == 0) {
			app.btl_pha = 2;
			app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~4;
			app.main_koudou_data[0, 3] = 0;
			app.selBtlBk = btl_com_idx_get(app, app.main_koudou_data[0, 1]);
			sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
		} else if (mode == 1) {
			app.btl_chr_skill[app.btl_act_que_tbl[0]] = app.main_koudou_data[app.koudou_nyuuryoku_idx, 3];
			app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.main_koudou_data[app.koudou_nyuuryoku_idx, 2];
		}
	}
	int btl_vector_flg_chk(GameLib app, int idx) {
		int ret = 0;
		// True when this character, or for areas 3–5 its front partner, has a nonzero vector.
		if (app.btl_chr_vector[idx] != 0 || (app.btl_chr_area[idx] >= 3 && app.btl_chr_area[idx] < 6 && app.btl_chr_vector[btl_area_chr_get(app, app.btl_chr_area[idx] - 3)] != 0)) {
			ret = 1;
		}
		return ret;
	}
	/// <summary>
	/// Counts how many of the character and its filled pair slot have any flg bit set in
	/// btl_chr_stat, giving 0, 1 or 2. Only players are paired.
	/// </summary>
	int btl_stat_chk(GameLib app, int idx, int flg) { //2プレイのステータスをチェック
		int ret = 0;
		int get_pair = -1;
		if (idx < app.btl_ply_max) {
			if (app.btl_chr_area[idx] < 3) {
				if (app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1) {
					get_pair = btl_area_chr_get(app, app.btl_chr_area[idx] + 3);
				}
			} else if (app.btl_chr_area[idx] < 6) {
				if (app.scr_hensu[1050 + app.btl_chr_area[idx] - 3] != -1) {
					get_pair = btl_area_chr_get(app, app.btl_chr_area[idx] - 3);
				}
			}
		}
		if ((app.btl_chr_stat[idx] & flg) != 0) {
			ret++;
		}
		if (get_pair != -1) {
			if ((app.btl_chr_stat[get_pair] & flg) != 0) {
				ret++;
			}
		}
		return ret;
	}
	int btl_flg_chk(GameLib app, int idx, int flg, int mode) { //2プレイのフラグをチェック
		int ret = 0;
		int get_pair = -1;
		if (idx < app.btl_ply_max) {
			if (app.btl_chr_area[idx] < 3) {
				if (app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1) {
					get_pair = btl_area_chr_get(app, app.btl_chr_area[idx] + 3);
				}
			} else if (app.btl_chr_area[idx] < 6) {
				if (app.scr_hensu[1050 + app.btl_chr_area[idx] - 3] != -1) {
					get_pair = btl_area_chr_get(app, app.btl_chr_area[idx] - 3);
				}
			}
		}
		// Modes 0 and 1 test btl_chr_flg, mode 2 tests btl_chr_flg2 and mode 3 tests btl_chr_flg3.
		// Any other mode returns 0.
		if (mode == 0 || mode == 1) {
			if ((app.btl_chr_flg[idx] & flg) != 0) {
				ret++;
			}
			if (get_pair != -1) {
				if ((app.btl_chr_flg[get_pair] & flg) != 0) {
					ret++;
				}
			}
		} else if (mode == 2) {
			if ((app.btl_chr_flg2[idx] & flg) != 0) {
				ret++;
			}
			if (get_pair != -1) {
				if ((app.btl_chr_flg2[get_pair] & flg) != 0) {
					ret++;
				}
			}
		} else if (mode == 3) {
			if ((app.btl_chr_flg3[idx] & flg) != 0) {
				ret++;
			}
			if (get_pair != -1) {
				if ((app.btl_chr_flg3[get_pair] & flg) != 0) {
					ret++;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Enemies always get 2. For players, an item whose effect bits meet the mask gives 1. A skill
	/// gives 2 when column 8 or 9 is one of three effect numbers and column 3 is 2, and it gives 1
	/// for column 8 KEY_DIR_10 with column 11 equal to 1. Everything else gives 0.
	/// </summary>
	int btl_target_mode(GameLib app, int idx, int skl_idx) { // 敵に対するとき
		int ret = 0;
		if (idx < app.btl_ply_max) {
			if (app.selBtl == 1) { // アイテム
				if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 1611137026) != 0) { // むし系の効果なら
					ret = 1;
				}
			} else if (app.selBtl == 2) { // スキル
				for (int i = 0; i < 2; i++) {
					if (skill_data_tbl[skl_idx][8 + i] == 147 || skill_data_tbl[skl_idx][8 + i] == 273 || skill_data_tbl[skl_idx][8 + i] == 241) { //霧
						if (skill_data_tbl[skl_idx][3] == 2) { //1番目のタグ：霧
							ret = 2;
							break;
						}
					}
					if (skill_data_tbl[skl_idx][8] == KEY_DIR_10 && skill_data_tbl[skl_idx][11] == 1) { //ふきとばす
						ret = 1;
						break;
					}
				}
			}
		} else { // モンスターは1体づつ
			ret = 2;
		}
		return ret;
	}
	/// <summary>
	/// When the target is a front character with a partner, this plays the same effect on the
	/// partner, sized by the target. In mode 0 the effect plays only when btl_target_mode is 0, and
	/// other modes skip that test. efe_mode picks the positioning: 0 sets the position and checks
	/// movement, 1 sets the position only, and other values use position kind 2.
	/// </summary>
	void sub_chr_effect_req_chk(GameLib app, int draw_efe, int act_idx, int target, int wait, int mode, int efe_mode) {
		int chr_pos = btl_area_chr_get(app, app.btl_chr_area[target] + 3);
		float c = btl_efe_size_get(app, target);
		if (app.btl_chr_area[target] < 3 && app.scr_hensu[1050 + app.btl_chr_area[target] + 3] != -1) {
			if ((mode == 0) ? btl_target_mode(app, target, app.skillIdxSta) == 0 : true/*ラフマゴーレム防止のため*/) {
				if (efe_mode == 0) {
					efe_pos_set(app, chr_pos, 0);
					pos_mov_efe_chk(draw_efe, chr_pos + 1, app.efe_pos);
				} else if (efe_mode == 1) {
					efe_pos_set(app, chr_pos, 0);
				} else {
					efe_pos_set(app, chr_pos, 2);
				}
				effect_request(draw_efe, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], chr_pos + 1, wait, c, tag_pos_vec_get(app, act_idx), tag_pos_vec_get(app, chr_pos));
			}
		}
	}
	/// <summary>
	/// Same as sub_chr_effect_req_chk, except that mode 0 does nothing, the target-mode test always
	/// applies, and the effect goes through effect_request2.
	/// </summary>
	void sub_chr_effect_req_chk2(GameLib app, int draw_efe, int act_idx, int target, int wait, int mode, int efe_mode) {
		int chr_pos = btl_area_chr_get(app, app.btl_chr_area[target] + 3);
		float c = btl_efe_size_get(app, target);
		if (mode != 0 && app.btl_chr_area[target] < 3 && app.scr_hensu[1050 + app.btl_chr_area[target] + 3] != -1) {
			if (btl_target_mode(app, target, app.skillIdxSta) == 0) {
				if (efe_mode == 0) {
					efe_pos_set(app, chr_pos, 0);
					pos_mov_efe_chk(draw_efe, chr_pos + 1, app.efe_pos);
				} else if (efe_mode == 1) {
					efe_pos_set(app, chr_pos, 0);
				} else {
					efe_pos_set(app, chr_pos, 2);
				}
				effect_request2(draw_efe, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], chr_pos + 1, wait, c, tag_pos_vec_get(app, act_idx), tag_pos_vec_get(app, chr_pos));
			}
		}
	}
	/// <summary>
	/// Looks up the unordered pair among KEY_DIR_10 entries. A match at row i returns KEY_DIR_SHARP
	/// + i, and no match returns magic1 unchanged.
	/// </summary>
	int gattai_magic_chk(GameLib app, int magic1, int magic2) {
		int i;
		int skill_no = magic1;
		for (i = 0; i < KEY_DIR_10; i++) {
			if ((gattai_magic_ptn_tbl[i * 2] == magic1 && gattai_magic_ptn_tbl[i * 2 + 1] == magic2) ||
			    (gattai_magic_ptn_tbl[i * 2] == magic2 && gattai_magic_ptn_tbl[i * 2 + 1] == magic1)) {
				skill_no = KEY_DIR_SHARP + i;
				break;
			}
		}
		return skill_no;
	}
	/// <summary>
	/// Reads the slot at area ± 3. A filled slot other than 6 returns column 1 of ini_ply_data,
	/// slot value 6 uses otomon_para_get on scr_hensu[249], and an empty slot returns -1.
	/// </summary>
	int partner_zoku_get(GameLib app, int act_idx) { //パートナーの種族(トランス、オチとも)
		int ret = -1;
		if (app.btl_chr_area[act_idx] < 3) {
			if (app.scr_hensu[1050 + app.btl_chr_area[act_idx] + 3] != -1) {
				if (app.scr_hensu[1050 + app.btl_chr_area[act_idx] + 3] != 6) {
					ret = ini_ply_data[app.scr_hensu[1050 + app.btl_chr_area[act_idx] + 3]][1];
				} else {
					ret = otomon_para_get(app, app.scr_hensu[249], 0);
				}
			}
		} else {
			if (app.scr_hensu[1050 + app.btl_chr_area[act_idx] - 3] != -1) {
				if (app.scr_hensu[1050 + app.btl_chr_area[act_idx] - 3] != 6) {
					ret = ini_ply_data[app.scr_hensu[1050 + app.btl_chr_area[act_idx] - 3]][1];
				} else {
					ret = otomon_para_get(app, app.scr_hensu[249], 0);
				}
			}
		}
		return ret;
	}
}
