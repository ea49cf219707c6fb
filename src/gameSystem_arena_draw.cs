/*
 * Draws the arena entry screens and a scrollable message history, and sets up one selection
 * control. tougijyou_draw branches on app.selGrp: 0 shows the entry portraits, 1 shows the chosen
 * cup's rounds, prize, bonus, rules and three difficulty buttons, and 2 or 3 lay a yes/no or
 * not-enough-gold dialog over that page. The chosen cup (selEqu) and difficulty (selMnu) combine
 * into an entry index, selEqu * 3 + selMnu, which addresses the per-entry tables declared at the
 * top. The history side runs in order: msg_rireki_init empties the buffer, msg_rireki_set moves
 * pending message lines into it, rireki_init resets the scroll state and starts a fade, and
 * rireki_draw is then called each frame to fade in, draw and scroll.
 */
using UnityEngine;

public partial class gameSystem
{
	// Arena: four cups of three difficulties; entry cup * 3 + difficulty. Icons are (pattern,
	// scale) pairs, -1 for none; a coin number of -1 shows the prize text alone.
	private int[] tougijyou_syouhin_icon_tbl = new int[24] { -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0 };
	/// <summary>
	/// Same layout as the prize icon table: pattern at entry * 2, scale at entry * 2 + 1.
	/// </summary>
	private int[] tougijyou_souki_icon_tbl = new int[24] { -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0, -1, 0 };
	// Cup and difficulty names are lost (four cups, three difficulties).
	private string[] tougijyou_cup_tbl = fill_tbl(4, "");
	/// <summary>
	/// Indexed by difficulty (0 to 2) in the button loop; the e_ copies are read whenever japan is
	/// false.
	/// </summary>
	private string[] tougijyou_level_tbl = fill_tbl(3, "");
	private string[] e_tougijyou_cup_tbl = fill_tbl(4, "");
	private string[] e_tougijyou_level_tbl = fill_tbl(3, "");
	// Enemy group of each round (three per entry).
	private string[] tougijyou_emy_grp_name = fill_tbl(36, "");
	/// <summary>
	/// Index is selEqu * 9 + selMnu * 3 + round; for example cup 2, difficulty 1, round 2 gives 18
	/// + 3 + 2 = 23, and 4 * 3 * 3 = 36 slots cover every case.
	/// </summary>
	private string[] e_tougijyou_emy_grp_name = fill_tbl(36, "");
	// Prize text before and after the coin number.
	private string[,] tougijyou_syouhin_list = fill_tbl2(12, new string[] { "", "" });
	/// <summary>
	/// Row is the entry index; column 0 is drawn before the coin number and column 1 after it, and
	/// only column 0 is drawn when the coin number is -1.
	/// </summary>
	private string[,] e_tougijyou_syouhin_list = fill_tbl2(12, new string[] { "", "" });
	/// <summary>
	/// A value of -1 selects the text-only prize line in tougijyou_draw.
	/// </summary>
	private short[] tougijyou_syouhin_coin_num = fill_tbl(12, (short)-1);
	// Early-clear bonus.
	private string[,] tougijyou_souki_list = fill_tbl2(12, new string[] { "", "" });
	/// <summary>
	/// Only column 0 of this table is read here.
	/// </summary>
	private string[,] e_tougijyou_souki_list = fill_tbl2(12, new string[] { "", "" });
	// Special rule (lost).
	private string[] tougijyou_jyouken_list = fill_tbl(12, "");
	private string[] e_tougijyou_jyouken_list = fill_tbl(12, "");

	/// <summary>
	/// Draws one frame of the arena menu for the current app.selGrp; the layers stack, so groups 2
	/// and 3 still draw the whole group 1 page first.
	/// </summary>
	void tougijyou_draw(GameLib app)
	{
		int i, j, k, cnt;
		int ww_x = 10;
		int s_menu, s_submenu, s_syoki;
		string kstr;
		var tg_menu_str = new string[4] { "１回戦", "２回戦", "最終戦", "最終戦" };
		var e_tg_menu_str = new string[4] { "Round 1", "Round 2", "Round 3", "Round 3" };
		var tg_color_prm = new int[4] { 0x86ffa5, 0x40ff71, 0xff43f0, 0xff43f0 };
		var cup_icon_tbl = new int[4] { 83, 84, 85, 86 };
		var senshu_icon_tbl = new int[4] { 442, 443, 444, 445 };

		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		// Group 0 stops the background at the message window top, while every other group fills
		// the full screen height.
		if (app.selGrp == 0) {
			// 背景
			fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, 480 + screen_ofy + screen_ofy, 127, 0, 75, 75, 0);
			// メッセージウィンドウ
			msg_window_draw(app, -screen_ofx, 480 + screen_ofy, 0);
			// コメント
			setFont(0, KEY_DIR_18);
			if (japan) drawString_sub(app, "ランクを選んで下さいね～。", KEY_DIR_11, 480 + screen_ofy + KEY_DIR_10, 0);
			else drawString_sub(app, "Which will it be for you today?", KEY_DIR_11, 480 + screen_ofy + KEY_DIR_10, 0);
			setFont(0, KEY_DIR_10);
		}
		else {
			// 背景
			fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 127, 0, 75, 75, 0);
		}
		// 所持金
		if (japan) {
			__setColor(app, 0xffba00);
			drawString_sub(app, "所持金", 639, 9, 8);
			__setColor(app, 0xffffff);
			// The gold amount sits between the label at x 639 and the unit text at x 863.
			draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2);
			__setColor(app, 0xffba00);
			drawString_sub(app, "ＧＯＬＤ", 863, 9, 8);
		}
		else {
			__setColor(app, 0xffba00);
			drawString_sub(app, "Gold: ", 639, 9, 8);
			__setColor(app, 0xffffff);
			draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 308), 1, 842, 9, 1, 8, KEY_DIR_2);
			__setColor(app, 0xffba00);
			drawString_sub(app, " ", 863, 9, 8);
		}

		if (app.selGrp == 0) {
			cnt = 4;
			// The fourth entry is shown only once scr_flg[128] is set.
			if (app.scr_flg[128] == 0)	cnt = 3;

			// Centres the row on x 405 with a 200-pixel step: four entries give x 105, 305, 505,
			// 705, and three give 205, 405, 605.
			var ix = 405 - (cnt - 1) * 100;
			for (i = 0; i < cnt; i++) {
				int e, f;
				int a_par = 100;
				int idx;

				e = 1;
				f = 1;
				__setColor(app, 0xffffff);
				a_par = 100;
				// The selected entry blinks through the alpha from icade_col_par_get and is tinted
				// yellow.
				if (i == app.selEqu) {
					a_par = icade_col_par_get();
					e |= 0x4000; // コントロールの影指定
					__setColor(app, 0xffff00);
					f = 3;
				}
				idx = 14 + i;
				// Entry i unlocks on flag 122 + (i - 1) * 3, so entries 1, 2 and 3 check flags
				// 122, 125 and 128; a locked entry gets half alpha, grey, and key index 0 in place
				// of 14 + i.
				if (i != 0 && app.scr_flg[122 + (i - 1) * 3] == 0) {
					a_par /= 2;
					__setColor(app, 0x949494);
					idx = 0;
				}
				// Registers a 150 x 130 touch area for this portrait with the key index chosen
				// above.
				sys_key_req(idx, ix + i * 200, 175, 150, 130, 1, 2);
				draw_ptn_sub2(app, senshu_icon_tbl[i], ix + i * 200, 175, 100, 100, 0, a_par, 100, 0, 0, 0, 0, 0, 0);
			}
		}
		else {
			// Groups 1 to 3 all build the cup detail page.
			window_draw(app, 0, KEY_DIR_26, 960, 328, KEY_DIR_2, 0, 100);
			// カップアイコン
			draw_ptn(app, cup_icon_tbl[app.selEqu], 64, KEY_DIR_SHARP);
			draw_ptn(app, cup_icon_tbl[app.selEqu], 828, KEY_DIR_SHARP);
			// カップ名
			setFont(0, KEY_DIR_22);
			__setColor(app, 0xffff00);
			if (japan) kstr = string.Format("－ {0} ＣＵＰ －", tougijyou_cup_tbl[app.selEqu]);
			else kstr = string.Format("- {0} Cup -", e_tougijyou_cup_tbl[app.selEqu]);
			drawString_sub(app, kstr, 480, 64, 9);
			setFont(0, KEY_DIR_10);
			for (i = 0; i < 3; i++) {
				// １回戦
				__setColor(app, tg_color_prm[i]);
				if (japan) drawString_sub(app, tg_menu_str[i], 192, 119 + i * KEY_DIR_20 + KEY_DIR_3, 8);
				else drawString_sub(app, e_tg_menu_str[i], 178, 119 + i * KEY_DIR_20 + KEY_DIR_3, 8);
				// 試合形態
				__setColor(app, 0xffffff);
				// The round's enemy group comes from the 36-slot table, indexed by cup, difficulty
				// and round as described at its declaration.
				if (japan) drawString_sub(app, tougijyou_emy_grp_name[app.selEqu * 3 * 3 + app.selMnu * 3 + i], 288, 119 + i * KEY_DIR_20 + KEY_DIR_3, 8);
				else drawString_sub(app, e_tougijyou_emy_grp_name[app.selEqu * 3 * 3 + app.selMnu * 3 + i], 298, 119 + i * KEY_DIR_20 + KEY_DIR_3, 8);
				if (japan) drawString_sub(app, "チーム戦", 672, 119 + i * KEY_DIR_20 + KEY_DIR_3, 8);
				else drawString_sub(app, "Team Battle", 672, 119 + i * KEY_DIR_20 + KEY_DIR_3, 8);
			}
			// 景品
			__setColor(app, 0xff8c00);
			if (japan) drawString_sub(app, "景　品", 192, 238, 8);
			else drawString_sub(app, "Prize: ", 178, 238, 8);
			__setColor(app, 0xffffff);
			// A coin number of -1 shows the prize text alone; otherwise the number is placed
			// between the two text halves.
			if (tougijyou_syouhin_coin_num[app.selEqu * 3 + app.selMnu] != -1) {
				// コイン類は倍数で見せる
				if (japan) {
					// Holding item 386 multiplies the coins by its count plus one, so 500 coins
					// with 2 held display as 500 * 3 = 1500.
					if (get_have_item_num(app, 386, 1) > 0) kstr = tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0] + get_str_large_num(app, tougijyou_syouhin_coin_num[app.selEqu * 3 + app.selMnu] * (get_have_item_num(app, 386, 1) + 1), 1) + tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1];
					else kstr = tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0] + get_str_large_num(app, tougijyou_syouhin_coin_num[app.selEqu * 3 + app.selMnu], 1) + tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1];
				}
				else {
					if (get_have_item_num(app, 386, 1) > 0) kstr = e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0] + get_str_large_num(app, tougijyou_syouhin_coin_num[app.selEqu * 3 + app.selMnu] * (get_have_item_num(app, 386, 1) + 1), 1) + e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1];
					else kstr = e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0] + get_str_large_num(app, tougijyou_syouhin_coin_num[app.selEqu * 3 + app.selMnu], 1) + e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1];
				}
				drawString_sub(app, kstr, 352, 238, 8);
			}
			else {
				if (japan) drawString_sub(app, tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0], 352, 238, 8);
				else drawString_sub(app, e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0], 352, 238, 8);
			}
			// Draws the prize icon only when a pattern is set, using the stored scale for both
			// axes.
			if (tougijyou_syouhin_icon_tbl[(app.selEqu * 3 + app.selMnu) * 2 + 0] != -1) {
				j = tougijyou_syouhin_icon_tbl[(app.selEqu * 3 + app.selMnu) * 2 + 1];
				draw_ptn_sub(app, tougijyou_syouhin_icon_tbl[(app.selEqu * 3 + app.selMnu) * 2 + 0], 312, 233, j, j, 0);
			}
			// 早期特典
			__setColor(app, 0xff8c00);
			if (japan) drawString_sub(app, "早期特典", 192, 272, 8);
			else drawString_sub(app, "Level Bonus: ", 178, 272, 8);
			// Three outcomes: flag 206 + entry set means already received (grey), otherwise
			// chk_tougijyou_souki tested against the entry's level from tougijyou_info_tbl column
			// 0 gives eligible (white) or excluded (grey).
			if (app.scr_flg[206 + (app.selEqu * 3 + app.selMnu)] != 0) {
				__setColor(app, 0x949494);
				if (japan) drawString_sub(app, tougijyou_souki_list[app.selEqu * 3 + app.selMnu, 0] + "(取得済)", 352, 272, 8);
				else drawString_sub(app, e_tougijyou_souki_list[app.selEqu * 3 + app.selMnu, 0] + "(Received)", 352, 272, 8);
			}
			else if (chk_tougijyou_souki(app, tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 0]) == true) {
				__setColor(app, 0xffffff);
				if (japan) drawString_sub(app, tougijyou_souki_list[app.selEqu * 3 + app.selMnu, 0], 352, 272, 8);
				else drawString_sub(app, e_tougijyou_souki_list[app.selEqu * 3 + app.selMnu, 0], 362, 272, 8);
			}
			else {
				__setColor(app, 0x949494);
				if (japan) drawString_sub(app, tougijyou_souki_list[app.selEqu * 3 + app.selMnu, 0] + "(対象外)", 352, 272, 8);
				else drawString_sub(app, e_tougijyou_souki_list[app.selEqu * 3 + app.selMnu, 0] + "(Excluded)", 362, 272, 8);
			}
			// Bonus icon follows the same (pattern, scale) rule as the prize icon.
			if (tougijyou_souki_icon_tbl[(app.selEqu * 3 + app.selMnu) * 2 + 0] != -1) {
				j = tougijyou_souki_icon_tbl[(app.selEqu * 3 + app.selMnu) * 2 + 1];
				draw_ptn_sub(app, tougijyou_souki_icon_tbl[(app.selEqu * 3 + app.selMnu) * 2 + 0], 312, 267, j, j, 0);
			}
			// 特殊ルール
			__setColor(app, 0xff8c00);
			if (japan) {
				drawString_sub(app, "特殊ルール：", 192, 306, 8);
				__setColor(app, 0xffffff);
				drawString_sub(app, tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], 346, 306, 8);
			}
			else {
				drawString_sub(app, "Rules: ", 178, 306, 8);
				__setColor(app, 0xffffff);
				drawString_sub(app, e_tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], 346, 306, 8);
			}
			__setColor(app, 0xffffff);
			if (japan) drawString_sub(app, "チャレンジする難易度を選択してください", 480, 380, 9);
			else drawString_sub(app, "Select a difficulty.", 480, 380, 9);
			// 難易度ボタン
			for (i = 0; i < 3; i++) {
				int idx;

				__setColor(app, 0xffffff);
				s_menu = 1;
				s_submenu = 1;
				s_syoki = 100;
				idx = 14 + i;
				// The highlight shows only in group 1, so the buttons stay plain while a dialog
				// from group 2 or 3 covers them.
				if (i == app.selMnu && app.selGrp == 1) {
					s_menu |= 0x4000;
					__setColor(app, 0xffff00);
					s_submenu = 3;
				}
				// Difficulty i unlocks on the flag of difficulty i - 1 in the same cup, at
				// KEY_ALL_WORK_IDX + selEqu * 3 + i - 1; a locked button takes KEY_DIR_ANA_ALL in
				// place of 100, grey text and key index 0.
				if (i != 0 && app.scr_flg[KEY_ALL_WORK_IDX + app.selEqu * 3 + i - 1] == 0) {
					s_syoki = KEY_DIR_ANA_ALL;
					__setColor(app, 0x949494);
					idx = 0;
				}
				// Buttons are 316 wide on a 321 step, starting at x 1, 322 and 643.
				draw_win_cur_area(app, 1 + i * 321, 414, 316, 144, s_menu, s_submenu, s_syoki, idx);
				setFont(0, KEY_DIR_22);
				if (japan) drawString_sub(app, tougijyou_level_tbl[i], 159 + i * 321, 431, 9);
				else drawString_sub(app, e_tougijyou_level_tbl[i], 159 + i * 321, 431, 9);
				setFont(0, KEY_DIR_10);
				if (japan) {
					// Column 0 of tougijyou_info_tbl is the level shown here and passed to the
					// bonus check; column 1 is the entry fee drawn below.
					kstr = string.Format("ＬＶ{0}～相当", get_str_large_num(app, tougijyou_info_tbl[app.selEqu * 3 + i, 0], 1));
					drawString_sub(app, kstr, 159 + i * 321, 483, 9);
					drawString_sub(app, "参加費", KEY_DIR_25 + i * 321, 516, 8);
					draw_kazu_str_sub(app, tougijyou_info_tbl[app.selEqu * 3 + i, 1], 1, 231 + i * 321, 516, 1, 8, -1);
					drawString_sub(app, "Ｇ", 255 + i * 321, 516, 8);
				}
				else {
					kstr = string.Format("Level {0}+", get_str_large_num(app, tougijyou_info_tbl[app.selEqu * 3 + i, 0], 1));
					drawString_sub(app, kstr, 159 + i * 321, 483, 9);
					drawString_sub(app, "Fee: ", 59 + i * 321, 516, 8);
					draw_kazu_str_sub(app, tougijyou_info_tbl[app.selEqu * 3 + i, 1], 1, 231 + i * 321, 516, 1, 8, -1);
					drawString_sub(app, " gold", 243 + i * 321, 516, 8);
				}
			}
			// 挑戦しますか
			if (app.selGrp == 2) {
				// Dims the whole 960 x 640 view with half-transparent black before the confirm
				// window.
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				window_draw(app, 8, 205, 944, 230, KEY_DIR_2, 0, 100);
				__setColor(app, 0xffffff);
				if (japan) drawString_sub(app, "挑戦しますか？", 480, 227, 9);
				else drawString_sub(app, "Challenge this difficulty?", 480, 227, 9);
				for (i = 0; i < 2; i++) {
					int e, f;

					// Row 1 of sel_btn_pos_tbl gives the first button's x offset (column 0),
					// button width (column 1) and step (column 2); labels are centred at half the
					// width.
					ww_x = 8 + sel_btn_pos_tbl[1, 0] + i * sel_btn_pos_tbl[1, 2];
					k = 205;
					__setColor(app, 0xffffff);
					e = 1;
					f = 1;
					// The yes/no highlight is drawn only while sys_save[KEY_DIR_17] is nonzero.
					if (i == app.selAsk && app.sys_save[KEY_DIR_17] != 0) {
						f |= 0x4000; // コントロールの影指定
						__setColor(app, 0xffff00);
					}
					draw_win_cur_area(app, ww_x, k + 123, (int)sel_btn_pos_tbl[1, 1], 70, f, e, 100, 14 + i);
					// はい・いいえ
					if( japan )
						drawString_sub(app, ask_str[i], ww_x + sel_btn_pos_tbl[1, 1] / 2, k + 123 + 24, 9);
					else
						drawString_sub(app, e_ask_str[i], ww_x + sel_btn_pos_tbl[1, 1] / 2, k + 123 + 24, 9);
				}
			}
			else if (app.selGrp == 3) {
				fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
				window_draw(app, 8, 205, 944, 230, 8, 2, 100);
				__setColor(app, 0xffffff);
				if (japan) drawString_sub(app, "ＧＯＬＤが足りません！", 480, 307, 9);
				else drawString_sub(app, "Not enough money!", 480, 307, 9);
				// sysTim / 4 % 5 moves the icon by 0 to 4 pixels, changing every fourth tick.
				draw_ptn(app, 225, 860, 355 + app.sysTim / 4 % 5);
				// Covers the whole screen with key 14 so a tap anywhere answers the dialog.
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
		}
	}
	// 履歴の初期化
	void msg_rireki_init(GameLib app)
	{
		int cnt;

		// KEY_DIR_ANA_ALL is the history capacity that msg_rireki_set also uses as its full mark.
		for (cnt = 0; cnt < KEY_DIR_ANA_ALL; cnt++) {
			app.scr_keep_msg[cnt] = string.Empty;
			app.scr_keep_name_idx[cnt] = -1;
		}
		app.keep_scr_name = string.Empty;
		app.scr_keep_msg_idx = 0;
	}
	// 履歴のセット
	void msg_rireki_set(GameLib app)
	{
		int cnt;
		int a;

		for (a = 0; a < 4; a++) {
			// Skips empty and single-space lines, so they take no history slot.
			if (app.save_now_scr_msg[a] != string.Empty && app.save_now_scr_msg[a] != " ") {
				// When the buffer is full, every entry shifts down one slot, dropping the oldest,
				// and the new line takes the freed last slot.
				if (app.scr_keep_msg_idx == KEY_DIR_ANA_ALL) {
					for (cnt = 1; cnt < KEY_DIR_ANA_ALL; cnt++) {
						app.scr_keep_msg[cnt - 1] = app.scr_keep_msg[cnt];
						app.scr_keep_name_idx[cnt - 1] = app.scr_keep_name_idx[cnt];
					}
					app.scr_keep_msg_idx--;
				}
				app.scr_keep_msg[app.scr_keep_msg_idx] = app.save_now_scr_msg[a];
				app.scr_keep_name_idx[app.scr_keep_msg_idx] = -1;
				// Only pending slot 0 is marked with name index 1 and stored as keep_scr_name;
				// rireki_draw draws marked lines in yellow.
				if (a == 0) {
					app.scr_keep_name_idx[app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[a];
				}
				app.save_now_scr_msg[a] = string.Empty;
				app.scr_keep_msg_idx++;
			}
			// The live message slots are cleared for all four lines, whether or not a line was
			// stored.
			app.now_scr_msg[a] = string.Empty;
			app.key_zero_cnt_time = 0;
		}
	}
	// 履歴の初期化
	void rireki_init(GameLib app)
	{
		app.itemIdx = 0;
		// Scroll position is in pixels; starting at (count - KEY_DIR_3) * KEY_DIR_18 opens the
		// view at the newest lines, clamped to 0 for short histories.
		app.itemIdxSta = (app.scr_keep_msg_idx - KEY_DIR_3) * KEY_DIR_18;
		if (app.itemIdxSta < 0) app.itemIdxSta = 0;
		app.sftKeyChg2 = 0;
		app.sftKeyChg = 0;
		app.rireki_disp_flg = 1;
		app.genCnt = 0;
		// genFlg 10 starts the ten-frame fade handled at the top of rireki_draw.
		app.genFlg = 10;
	}
	void rireki_draw(GameLib app)
	{
		int i, j, k, cnt, line_idx, rf_yoko, rf_tate, rf_ofx, rf_ofy;
		int keyProgRire, s_keyPlus, drag_cnt;
		int bar_xpos = 892;
		int bar_ypos = 92;
		int bar_height = 382;

		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
		// Clears bit 0 of the shared window flags and sets the KEY_DIR_18 bits while the history
		// is open.
		shared_data.sys_window_flg = shared_data.sys_window_flg & ~1;
		shared_data.sys_window_flg |= KEY_DIR_18;
		if (app.genFlg > 0) {
			app.genFlg--;
			// During the fade the gradation value (10 - genFlg) * 7 rises from 7 to 70, the value
			// used once the fade ends; double_touch_init runs once, on the frame genFlg reaches 0.
			fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, (10 - app.genFlg) * 7, (10 - app.genFlg) * 7, 0);
			if (app.genFlg == 0) double_touch_init(false);
		}
		else {
			fillRectGradationRGB(-screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 70, 70, 0);
			line_idx = (app.itemIdxSta + app.itemIdx) / 32;
			rf_yoko = (app.itemIdxSta + app.itemIdx) % 32;
			rf_tate = KEY_DIR_3;
			if (rf_yoko != 0) rf_tate++;
			setClipPush();
			setClip(120, 28 + 0, 800, 552);
			for (i = 0; i < rf_tate; i++) {
				if (i >= app.scr_keep_msg_idx) break;
				__setColor(app, 0xffffff);
				if (app.scr_keep_name_idx[i + line_idx] != -1) {
					__setColor(app, 0xffff00);
				}
				_drawString(app.scr_keep_msg[i + line_idx], 124, 28 + i * 32 - rf_yoko);
			}
			setClipPop();
			// The scrollbar and drag area appear only with at least KEY_DIR_3 lines; the content
			// height is count * KEY_DIR_18 against a 544-pixel view.
			if (app.scr_keep_msg_idx >= KEY_DIR_3) {
				draw_item_bar_analog(app, bar_xpos, bar_ypos, bar_height, app.scr_keep_msg_idx * KEY_DIR_18, 544, app.itemIdxSta + app.itemIdx);
				drag_area_set(0, -screen_ofx, -screen_ofy, 860 + screen_ofx, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			}
			app.sftKeyChg = 3;
			// Soft key 1 closes the history; when Scr_lock_chk is true, sftKeyChg is set to 0 and
			// sftKeyChg2 to KEY_DIR_27.
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
				snd_req_sub(app, KEY_DIR_10, 1);
				app.rireki_disp_flg = 0;
				if (Scr_lock_chk(app) == true) {
					app.sftKeyChg = 0;
					app.sftKeyChg2 = KEY_DIR_27;
				}
			}
			else {
				cnt = drag_ctrl(0, out rf_ofy, out keyProgRire, out rf_ofx, out drag_cnt, out s_keyPlus, true, 7, 6);
				if (keyProgRire != 0 || app.genCnt != 0) {
					// Inertia is stored in units of 65535 per pixel: each frame moves the view by
					// -genCnt / 65535 and keeps 85 percent, so 20 * 65535 moves 20 pixels and then
					// 17; it stops at 5 pixels or less, or when a new drag starts.
					if (app.genCnt != 0) {
						if (drag_start_y[0] != -1) {
							app.genCnt = 0;
						}
						else {
							app.itemIdxSta += app.genCnt * -1 / 65535;
							app.genCnt = app.genCnt * 85 / 100;
							if (app.genCnt / 65535 <= 5 && app.genCnt / 65535 >= -5) app.genCnt = 0;
						}
						// Hitting either end stops inertia, pins the view there and resets the
						// drag origin.
						if (app.itemIdxSta + app.itemIdx < 0) {
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.genCnt = 0;
							drag_ctrl_start_pos_set(0,0,0);
						}
						else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * KEY_DIR_18) {
							app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
							app.itemIdx = 0;
							app.genCnt = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						}
					}
					else {
						// The drag offset is negated so the content follows the finger; drag_ctrl
						// state 0 commits and clamps it, and state 1 only previews it with a
						// clamp.
						keyProgRire *= -1;
						app.itemIdx = (short)keyProgRire;
						if (cnt == 0) {
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
							if (app.itemIdxSta < 0) app.itemIdxSta = 0;
							else if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * KEY_DIR_18) {
								app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
							}
						}
						else if (cnt == 1) {
							if (app.itemIdxSta + app.itemIdx < 0) {
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							}
							else if (app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * KEY_DIR_18) {
								app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
								app.itemIdx = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							}
						}
						else if (cnt >= 6 && cnt <= 9) {
							// States 6 to 9 and 14 to 17 start a flick at KEY_DIR_6 + n * 10
							// pixels, where n is the state's step within its range, in opposite
							// directions, after the current drag offset is committed.
							app.genCnt = -(KEY_DIR_6 + (cnt - 6) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
						else if (cnt >= 14 && cnt <= 17) {
							app.genCnt = (KEY_DIR_6 + (cnt - 14) * 10) * 65535;
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}
					}
				}
				else if ((app.joy & _KEY_DIR_ANA_ALL3) != 0) {
					// ゲージ上タッチ
					j = get_analog_item_bar_cur_pos(app, bar_ypos + 32, bar_height - 65, 0, 2);
					// A gauge touch maps the bar position to a 0 to 65535 fraction and scales it
					// to the scroll range: with j 158 on a 317-pixel track, k is 32663, and count
					// - KEY_DIR_3 = 10 gives 320 * 32663 / 65535 = 159.
					k = j * 65535 / (bar_height - 65);
					app.itemIdxSta = ((app.scr_keep_msg_idx - KEY_DIR_3) * 32) * k / 65535;
					if (app.itemIdxSta < 0)	app.itemIdxSta = 0;
				}
				else if (app.scr_keep_msg_idx > KEY_DIR_3) {
					// Key bit 1 steps up one 32-pixel line and wraps to the bottom from the top;
					// bit 8 steps down and wraps to the top only when exactly at the bottom.
					if ((app.joyCnt & 1) != 0) {
						if (app.itemIdxSta > 0)	{
							app.itemIdxSta -= 32; if (app.itemIdxSta < 0) app.itemIdxSta = 0;
						}
						else {
							app.itemIdxSta = (app.scr_keep_msg_idx - KEY_DIR_3) * 32;
							if (app.itemIdxSta < 0) app.itemIdxSta = 0;
						}
						app.itemIdx = 0;
					}
					else if ((app.joyCnt & 8) != 0) {
						if (app.itemIdxSta + 544 == app.scr_keep_msg_idx * KEY_DIR_18)	app.itemIdxSta = 0;
						else {
							app.itemIdxSta += 32;
							if (app.itemIdxSta + 544 > app.scr_keep_msg_idx * KEY_DIR_18) app.itemIdxSta = app.scr_keep_msg_idx * KEY_DIR_18 - 544;
						}
						app.itemIdx = 0;
					}
				}
			}
		}
		// The frame is drawn on every call, including fade frames.
		cock_waku_draw(app, 0);
	}
	void kakin_sel_ctrl_init(GameLib app, int sel)
	{
		int drag_max;

		drag_max = 4;
		// Sets up selection control 0 with the given starting selection and a drag limit of 4.
		sel_ctrl_init(app, 0, sel, drag_max);
	}
}
