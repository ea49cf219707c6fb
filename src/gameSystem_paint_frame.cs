/*
 * Runs one frame of the game's top-level state machine in this part of gameSystem. paint_sub first
 * handles layers that block everything else: first-frame init, black repaint frames, the exit
 * dialog, the message dialog and staged resource loading. If any of these is active it returns
 * early, before app.sysTim advances; otherwise it advances app.sysTim and dispatches on
 * app.gamPha. The phases cover save-data boot, download and integrity checks of twenty external
 * data files, the consent screens, the logo, the title menu, difficulty choice and the prologue,
 * and they hand the map, battle and menu phases to helpers. Phases chain by assigning gamPha and
 * either running on with goto case in the same frame or waiting for the next call. After the
 * switch, soft-key label requests queued in sftKeyChg and sftKeyChg2 are applied.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public partial class gameSystem
{
	// ---- 外部データのダウンロード ----
	// data00(BGM)～data19(SE)の20ファイル。分割数1は分割なし
	int[] sub_download_file_tbl = { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
	/// <summary>
	/// Extension of each whole file. Entry i names data{i:d2}.{ext}, for example data07.bin, whose
	/// hash companion is data07_hs.bin.
	/// </summary>
	string[] download_file_ext_tbl = {
		"bin", "bin", "bin", "bin", "bin", "bin", "bin", "bin", "bin", "bin",
		"bin", "bin", "bin", "bin", "bin", "bin", "bin", "bin", "bin", "bin",
	};
	/// <summary>
	/// Only the first data_download_max entries count. The gamMod 25 and 26 states fill it, and
	/// data_download_idx walks it during the download.
	/// </summary>
	short[] data_download_tbl = new short[20];			// 取得するファイル番号の列
	/// <summary>
	/// Indexed by file number, not queue slot: the next position in that file's row of
	/// data_download_sub_tbl. It is used only for files whose part count in sub_download_file_tbl
	/// is above 1.
	/// </summary>
	int[] data_download_sub_idx = new int[20];
	/// <summary>
	/// Indexed by file number: how many part numbers are queued in that file's row of
	/// data_download_sub_tbl.
	/// </summary>
	int[] data_download_sub_max = new int[20];
	/// <summary>
	/// The row is the file number. The first data_download_sub_max[row] columns hold the part
	/// numbers still to fetch.
	/// </summary>
	short[,] data_download_sub_tbl = new short[20, 100];	// 分割番号 (X00～X99)
	/// <summary>
	/// Position in data_download_tbl during a download, or the file index 0..19 being checked in
	/// the version-check state.
	/// </summary>
	int data_download_idx;
	/// <summary>
	/// Number of queued entries in data_download_tbl.
	/// </summary>
	int data_download_max;
	/// <summary>
	/// Consecutive failures of the current transfer. Past 3, the flow moves to the error screen.
	/// </summary>
	int data_download_retry_cnt;
	/// <summary>
	/// Finished work in units of 100 per file or part; it is the numerator of the progress gauge.
	/// </summary>
	int data_download_progress;
	/// <summary>
	/// Last gauge value drawn, in 1/65536 of full. A new value below it is raised to it, so the bar
	/// never moves back when data_download_progress_add resets after a transfer.
	/// </summary>
	int final_gage_len;
	/// <summary>
	/// Coroutine request set in this code: 1 when a map load starts, 3 for a download transfer, 4
	/// for a version check.
	/// </summary>
	int coroutine_make_flg;
	/// <summary>
	/// A request held back until the gamMod 33 fade finishes, then copied into coroutine_make_flg;
	/// -1 means none.
	/// </summary>
	int coroutine_make_flg_req = -1;
	int storage_mode;					// 0:本体 1:外部ストレージ
	string sdcard_path;					// 外部ストレージのパス (無ければnull)
	string mem_path { get { return Application.persistentDataPath + "/"; } }	// 本体のパス
	/// <summary>
	/// Shown in the download prompt; it is set to 125 when phase 60 starts.
	/// </summary>
	int dl_all_size;					// MB
	// ---- 角すべり (chr_nuru_move_chk) ----
	// cel_move_cnt 4 (1歩15ドット) 用。向き 0～3:右上左下 4～7:右上 左上 左下 右下 の8行、各行 {x, y, すべる向き} の列
	// 0:1歩先 (速い移動の短い1歩、斜めは途中の点)  1:{-1,-2} で0を mov_hit_chk
	// 以後、横へ1歩ずらす候補の組 : 直進は左右(上下)へずらして1歩先が空けば、斜めは各軸の1歩が空けばすべる
	// 組の終わりは {-1,0}、最後の組は {-1,-1}
	static readonly short[][][] nuru_chk_tbl_base = nuru_chk_tbl_make(15);
	/// <summary>
	/// Builds the corner-slide table for a step of step pixels, one row per direction v. Trace for
	/// v=0 and step 15: {15,0,0}, {-1,-2,0}, {0,-15,1}, {-1,0,0}, {0,15,3}, {-1,-1,0}, so moving
	/// right tries a shift up (slide direction 1) and then down (3). Vertical directions try right
	/// and then left. Diagonals try the pure x step and then the pure y step: v=4 gives {15,0,0}
	/// and then {0,-15,1}.
	/// </summary>
	static short[][][] nuru_chk_tbl_make(int step)
	{
		// Unit steps per direction index; y is negative for upward moves, so vy is -1 at index 1.
		int[] vx = { 1, 0, -1, 0, 1, -1, -1, 1 };
		int[] vy = { 0, -1, 0, 1, -1, -1, 1, 1 };
		short[][][] tbl = new short[8][][];
		for (int v = 0; v < 8; v++) {
			int[] a, b;
			// Diagonal: the slide code is 0 or 2 from the sign of x and 1 or 3 from the sign of y.
			if (v >= 4) {
				a = new int[] { vx[v] * step, 0, (vx[v] > 0) ? 0 : 2 };
				b = new int[] { 0, vy[v] * step, (vy[v] < 0) ? 1 : 3 };
			}
			else if ((v & 1) != 0) {
				// Odd v moves vertically, so the side candidates are horizontal: right (0) first,
				// then left (2).
				a = new int[] { step, 0, 0 };
				b = new int[] { -step, 0, 2 };
			}
			else {
				// Even v moves horizontally, so the side candidates are vertical: up (1) first,
				// then down (3).
				a = new int[] { 0, -step, 1 };
				b = new int[] { 0, step, 3 };
			}
			// Six rows per direction. The first step carries the direction itself as its third
			// value.
			int[][] rows = {
				new int[] { vx[v] * step, vy[v] * step, v }, new int[] { -1, -2, 0 },
				a, new int[] { -1, 0, 0 },
				b, new int[] { -1, -1, 0 },
			};
			tbl[v] = new short[rows.Length][];
			for (int i = 0; i < rows.Length; i++) {
				// Every value is at most step in size, so the cast to short is exact for any step
				// below 32768.
				tbl[v][i] = new short[] { (short)rows[i][0], (short)rows[i][1], (short)rows[i][2] };
			}
		}
		return tbl;
	}
	// ---- タイトル・広告 ----
	long game_q_save_data = -1L;
	/// <summary>
	/// Frames left during which msg_skip_wait is not reset; paint_sub counts it down once per
	/// frame.
	/// </summary>
	int msg_show_flg;
	/// <summary>
	/// Frames left in which paint_sub only clears the screen. It also triggers another clear after
	/// the phase switch.
	/// </summary>
	int back_draw_cnt;
	int back_enable_flg;
	/// <summary>
	/// Nonzero blocks title-menu input in phase 7. Phase 6 clears it when it rebuilds the menu.
	/// </summary>
	int daily_bonus_flg;
	/// <summary>
	/// Frames after a contact request during which the title's help/contact button is hidden and
	/// every trigger is dropped.
	/// </summary>
	int otoiawase_wait;
	/// <summary>
	/// Title choice kept while the agreement screen runs; it is passed to changeNextPhasePhaTit
	/// after the player agrees.
	/// </summary>
	int selNumMemEula;
	/// <summary>
	/// 0 none, 1 banner, 2 interstitial, chosen from app.btl_admob_cnt when a battle starts. Phases
	/// 5 and 71 withdraw a banner by calling ad_banner_request(app, 0, 0, 0).
	/// </summary>
	int btl_ad_show_type;
	int btl_ad_banner_show_flg;
	/// <summary>
	/// Cleared every frame before the phase switch, and set to 1 when the map phase is entered.
	/// </summary>
	int ad_banner_request_cancel;
	/// <summary>
	/// When nonzero, phase 11 skips its banner request once; phase 11 and phase 5 both reset it.
	/// </summary>
	int game_load_admob_cancel_flg;
	public bool game_btl_flg;
	/// <summary>
	/// Realtime stamp taken when the title menu is built.
	/// </summary>
	float movie_loop_cnt;
	/// <summary>
	/// Version label set in phase 2 and sent with the analytics event that follows agreement.
	/// </summary>
	string ver_str = string.Empty;
	// 読み込み手順 (4で終了)  1:タイトル 2:マップ
	int[][] get_res_mode_tbl = {
		new int[]{ 1, 2, 3, 7, 9, 4 },
		new int[]{ 11, 8, 4 },
	};
	// ロゴ表示の次のフェーズと、キャラ読み込みを行うカウント
	int[] logo_pha_chg = { 5 };
	/// <summary>
	/// Indexed by app.logo_idx, like logo_pha_chg. The logo phase loads character models when
	/// logo_cnt equals this value, and moves to logo_pha_chg[logo_idx] when logo_cnt reaches 0.
	/// </summary>
	int[] logo_cnt_tim = { 30 };
	short[] title_new_ptn = ptn_cell_tbl(1, null);	// タイトルロゴ 524
	short[] kumo03_ptn = ptn_cell_tbl(3, null);	// タイトルの裏の雲 529
	// 利用規約
	const string EULA_VER = "1.0";
	/// <summary>
	/// Opened with Application.OpenURL when its underlined link on the analytics screen is tapped.
	/// </summary>
	string analytics_privacy_url = string.Empty;	// the address is lost
	// 文面は失われた。選択肢は2つ、データの選択肢は最後がキャンセル (本体のデータを使う / 終了)
	string[] eula_qes_msg_str = { "" };
	string[] e_eula_qes_msg_str = { "" };
	string[] eula_qes_str = { "", "" };
	string[] e_eula_qes_str = { "", "" };
	/// <summary>
	/// Entry 0 is drawn above entry 1. Entry 1 is a format string that receives the agreement
	/// version through {0}.
	/// </summary>
	string[] eula_pp_str = { "", "" };
	string[] e_eula_pp_str = { "", "" };
	string[] analytics_qes_msg_str = { "" };
	string[] e_analytics_qes_msg_str = { "" };
	string[] analytics_qes_str = { "", "" };
	string[] e_analytics_qes_str = { "", "" };
	string[] shokai_msg_str = { "" };
	string[] e_shokai_msg_str = { "" };
	/// <summary>
	/// By choice index: 0 keeps external storage and deletes the device files, 1 does the reverse,
	/// 2 cancels.
	/// </summary>
	string[] res_del_str = { "", "", "キャンセル" };
	string[] e_res_del_str = { "", "", "Cancel" };
	/// <summary>
	/// Drawn from index shortList. With two choices only entries 1 and 2 appear, so entry 0 is the
	/// external-storage option, shown only when three choices are offered.
	/// </summary>
	string[] res_down_str = { "", "", "キャンセル" };
	string[] e_res_down_str = { "", "", "Cancel" };
	/// <summary>
	/// Index 0 starts the re-download and index 1 cancels.
	/// </summary>
	string[] res_redown_str = { "", "キャンセル" };
	string[] e_res_redown_str = { "", "Cancel" };
	// プロローグ (色番号, 文)
	string[][] prologue2_str = { new string[]{ "0", "" } };

	/// <summary>
	/// Sets the frame-rate cap through Application.targetFrameRate. The phases switch between
	/// Glb.Def.FPS and, during battle, Glb.Def.BFPS.
	/// </summary>
	public void set_fps(int fps) {
		Application.targetFrameRate = fps;
	}

	/// <summary>
	/// Returns EULA_VER. It names the agreement marker file and fills {0} in eula_pp_str[1].
	/// </summary>
	public string eulaVer() {
		return EULA_VER;
	}

	// 現在の版の利用規約に同意済みでなければtrue
	public bool eulaCheck() {
		// The marker is a file named eula_ plus the version under persistentDataPath, for example
		// eula_1.0. Raising EULA_VER therefore makes the check true again.
		return !File.Exists(mem_path + "eula_" + EULA_VER);
	}

	/// <summary>
	/// Creates that marker file with the version as its text; phase 113 calls it when the player
	/// agrees.
	/// </summary>
	public void eulaCheckOK() {
		File.WriteAllText(mem_path + "eula_" + EULA_VER, EULA_VER);
	}

	/// <summary>
	/// Runs one frame. Each early return below ends the frame before app.sysTim advances, so
	/// anything timed by sysTim stands still while a dialog, the exit dialog or staged loading is
	/// active.
	/// </summary>
	private void paint_sub(GameLib app)
	{
		// While msg_show_flg counts down, msg_skip_wait is left alone; once msg_show_flg is zero,
		// msg_skip_wait is reset to 5 every frame.
		if (msg_show_flg > 0)
		{
			msg_show_flg--;
		}
		else
		{
			msg_skip_wait = 5;
		}
		// The first frame only draws the start screen and marks the app as initialised.
		if (app.init_flg == 0)
		{
			app.init_flg = 1;
			init_start_draw(1);
			return;
		}
		// Black frames requested through back_draw_cnt take the whole frame and skip input
		// handling.
		if (back_draw_cnt > 0)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			back_draw_cnt--;
			return;
		}
		// A nonzero result from game_center_ctrl means it owns this frame.
		if (game_center_ctrl(app) != 0)
		{
			return;
		}
		setFont(0, KEY_DIR_10);
		key_proc(app);
		// Equipment keeping runs before the phase logic; ijyou_soubi_chk runs under the same flag
		// at the end of the frame.
		if (app.keep_data_chk_start != 0)
		{
			chr_soubi_keep(app);
		}
		// Per-frame flags, cleared before anything this frame can set them again.
		zoom_normal_flg = 0;
		ad_banner_request_cancel = 0;
		interstitial_request_end_flg = 0;
		// 終了確認 : 戻るキーの要求 (1) で開き (2 : 準備、3 : 表示中、5 : タイトルへ)、その間ゲームは止まる。4 は閉じた (次の req_init で 0)
		if (app.game_end_flg != 0 && app.game_end_flg != 4)
		{
			if (app.game_end_flg == 1)
			{
				app.game_end_flg = 2;
			}
			draw_end_dialog(app);
			return;
		}
		// A message dialog pauses the phase switch, and only a trigger in the bits 0x8400 closes
		// it.
		if (app.dialogFlg != 0)
		{
			dialog(app, "rewrite");
			if ((app.joyTrg & 0x8400L) != 0L)
			{
				if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == 10)
				{
					app.not_flip_cnt = 2;
				}
				app.diaSubStr = string.Empty;
				for (int i = 0; i < 2; i++)
				{
					app.dia_sub_str[i] = string.Empty;
				}
				app.dia_sub_str_col_num = 0;
				app.dia_str_col_num = 0;
				app.map_rewrite_flg = 1;
				app.dialogFlg = 0;
				app.dialog_disp_flg = 0;
				app.joy_wait = 5L;
				app.sysTim = app.diaTim;
				// With menu bit 0x80000 set, the menu's soft keys come back and selection covers
				// app.player_max entries. Otherwise the previous soft keys return and any item or
				// skill use in progress is checked again.
				if ((0x80000 & app.mnuFlg) != 0)
				{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = KEY_DIR_7;
					app.sftKeyNum2 = KEY_DIR_7;
					sel_ctrl_init(app, 2, app.selUse, app.player_max);
					drag_ctrl_wait_set(0, 5);
				}
				else
				{
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = app.sftKeyNum2;
					app.sftKeyNum2 = 0;
					drag_ctrl_wait_set(0, 5);
					snd_req_sub(app, KEY_DIR_10, 1);
					// With no item or skill use pending, nothing more is needed.
					if (app.item_use_mode == 0)
					{
						return;
					}
					int usable = 0;
					// Item modes 1, 2 and 7 stay usable while the item is still held. An item
					// whose first data column is KEY_DIR_6 is counted with get_have_item_num kind
					// 1. Mode 2 picks from two entries, the listed effect codes target the whole
					// party, and any other item targets the leader count.
					if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7)
					{
						if ((item_dat_tbl[app.use_item_num][0] != KEY_DIR_6 && get_have_item_num(app, app.use_item_num, 0) != 0) || (item_dat_tbl[app.use_item_num][0] == KEY_DIR_6 && get_have_item_num(app, app.use_item_num, 1) != 0))
						{
							usable = 1;
							if (app.item_use_mode == 2)
							{
								sel_ctrl_init(app, 1, app.selUse, 2);
							}
							else if ((item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_17 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] < KEY_DIR_24) || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 74 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 75 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_23 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 71 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 70)
							{
								sel_ctrl_init(app, 1, app.selUse, app.player_max);
							}
							else
							{
								sel_ctrl_init(app, 1, app.selUse, leader_num_get(app));
							}
						}
					}
					else if (app.item_use_mode == 5 || app.item_use_mode == 6)
					{
						// Skill modes 5 and 6 pass at once when the shown character's parameter 6
						// is 0 or less, or when its state has SYS_KEY_BUTTON_MOVE_END set.
						// Otherwise the user's value at scr_hensu[410 + chr] must cover the cost
						// from ace_shouhi_sp_get.
						if (chr_para_get(app, app.scr_hensu[269 + app.show_chr], 6) <= 0 || (app.scr_hensu[1040 + app.scr_hensu[269 + app.show_chr]] & SYS_KEY_BUTTON_MOVE_END) != 0)
						{
							usable = 1;
						}
						else if (app.scr_hensu[410 + app.use_item_chr] >= ace_shouhi_sp_get(app, btl_tairetu_idx_get(app, app.use_item_chr), skill_data_tbl[app.use_item_num][0], app.use_item_num))
						{
							usable = 1;
							if (app.item_use_mode == 6)
							{
								sel_ctrl_init(app, 1, app.selUse, 2);
							}
							else
							{
								sel_ctrl_init(app, 1, app.selUse, leader_num_get(app));
							}
						}
					}
					// When the use is no longer possible, the item-use state is cleared. -8321 is
					// ~0x2080, so menu bits 0x2000 and 0x80 drop. An empty item list also resets
					// the system cursor.
					if (usable == 0)
					{
						app.mnuFlg &= -8321;
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						app.use_item_wait_cnt = 0;
						if (app.have_item_list_max <= 0)
						{
							app.selSys = 0;
						}
						app.sub_cock_draw_cancel_flg = 0;
					}
				}
			}
			return;
		}
		// Staged resource loading: get_res_mode picks a row of get_res_mode_tbl, and
		// get_res_mode_idx walks that row until it reaches step value 4.
		if (app.get_res_mode != 0)
		{
			shared_data.sys_window_flg = KEY_DIR_18;
			// Trace for row 1, {1,2,3,7,9,4}: case 1 falls through to 9 in one frame and leaves
			// idx at 4. The increment below moves idx onto the 4, and because curTim was just set
			// to sysTim, the finish test passes on that same frame.
			switch (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx])
			{
			case 1:
				app.curTim = app.sysTim;
				app.draw_gage_len = 0;
				app.get_res_mode_idx++;
				goto case 2;
			case 2:
				app.draw_gage_len = 90;
				app.get_res_mode_idx++;
				goto case 3;
			case 3:
				image_ptn_set_name_png(app, "set", KEY_DIR_19, sys08_ptn, 506, KEY_DIR_11, KEY_ALL_WORK_IDX);
				app.datIni = 1;
				app.draw_gage_len = 180;
				app.get_res_mode_idx++;
				goto case 7;
			case 7:
				app.draw_gage_len = 270;
				app.get_res_mode_idx++;
				goto case 9;
			case 9:
				app.draw_gage_len = 360;
				break;
			// Row 2, {11,8,4}: case 11 records the start time and falls into step 8.
			case 11:
				app.curTim = app.sysTim;
				app.draw_gage_len = 0;
				app.get_res_mode_idx++;
				goto case 8;
			case 8:
				// While the loading coroutine reports phase 1, this decrement cancels the
				// increment after the switch, so the row stays on step 8. Once the coroutine
				// stops, idx moves on to the closing 4.
				if (coroutine_pha == 1)
				{
					app.get_res_mode_idx--;
				}
				break;
			}
			// Step 4 has no case, so idx never moves past it.
			if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] != 4)
			{
				app.get_res_mode_idx++;
			}
			if (app.get_res_mode == 1)
			{
				init_start_draw(1);
			}
			else
			{
				if (app.scr_flg[101] == 2)
				{
					__setColor(app, 16777215);
				}
				else
				{
					__setColor(app, 0);
				}
				_fillRect(0, 0, 960, 640);
				if (app.scr_flg[101] == 0)
				{
					draw_now_loading(app, app.curTim, icade_col_par_get_sub(1, app.curTim));
				}
			}
			// Loading ends only when curTim and sysTim agree modulo 8, which can take up to 7 more
			// frames. Meanwhile curTim drives the loading animation.
			if (get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8)
			{
				app.get_res_mode = 0;
				app.get_res_mode_idx = 0;
				shared_data.sys_window_flg &= -33;
				// sysTim resumes from the loading counter, so the frames spent loading are counted
				// from here on.
				app.sysTim = app.curTim;
			}
			app.curTim++;
			return;
		}
		// sysTim advances only on frames that reach the phase switch. curTim and curTim2 then
		// become counters from 0 to 2: at sysTim 10, curTim is 10/2%3 = 2 and curTim2 is 10/8%3 =
		// 1.
		app.sysTim++;
		app.curTim = app.sysTim / 2 % 3;
		app.curTim2 = app.sysTim / 8 % 3;
		app.key_pad_chg_draw = 0;
		// After a pad change, touch targets and the pending move destination are cleared for
		// pad_chg_wait frames.
		if (app.pad_chg_wait != 0)
		{
			touch_pos_clr();
			ply_next_pos_init(app);
			app.pad_chg_wait--;
		}
		// Flag 227 sends at most one request. The first of flags 223 to 226 whose sys_save slot 77
		// to 80 is still 0 picks request 4 to 7. Flag 227 is cleared even when none match.
		if (twitter_req_stat == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_flg[227] == 1)
		{
			if (app.sys_save[77] == 0 && app.scr_flg[223] == 1)
			{
				twitter_req(app, 4);
			}
			else if (app.sys_save[78] == 0 && app.scr_flg[224] == 1)
			{
				twitter_req(app, 5);
			}
			else if (app.sys_save[79] == 0 && app.scr_flg[225] == 1)
			{
				twitter_req(app, 6);
			}
			else if (app.sys_save[80] == 0 && app.scr_flg[226] == 1)
			{
				twitter_req(app, 7);
			}
			app.scr_flg[227] = 0;
		}
		else if (twitter_req_stat != 0)
		{
			twitter_ctrl(app);
		}
		switch (app.gamPha)
		{
		// Boot phase: gamMod steps through record-store setup, save loading and resource staging,
		// running on in the same frame where it can.
		case 0:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			_setSoftLabel(app, 1, string.Empty);
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			init_start_draw(1);
			__setColor(app, 16777215);
			switch (app.gamMod)
			{
			case 0:
				shared_data.sys_window_flg = 2;
				app.gamMod = KEY_DIR_6;
				goto case 20;
			case 20:
				// On a record-store error the frame ends with gamMod still 20, so the setup is
				// tried again next frame.
				_initRecordStore(app);
				if (shared_data.err_code != 0)
				{
					return;
				}
				app.gamMod = 3;
				goto case 3;
			case 3:
				// The save is first loaded into any_buff as a probe. If byte 0 is zero, or
				// gamIniFlg is set, there is no usable save: the first 2000 script flags, 4500
				// variables and 5×123 temporary variables are cleared before defaults are set.
				data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
				app.gage_disp_flg = 1;
				if (app.gamIniFlg || app.any_buff[0] == 0)
				{
					app.gamIniFlg = false;
					for (int i = 0; i < 2000; i++)
					{
						app.scr_flg[i] = 0;
					}
					for (int i = 0; i < 4500; i++)
					{
						app.scr_hensu[i] = 0;
					}
					for (int i = 0; i < 5; i++)
					{
						for (int j = 0; j < 123; j++)
						{
							app.tmp_hensu[i * 123 + j] = 0;
						}
					}
					kakin_dat_init(app);
					kakin_dat_read(app);
					// kakin_hensu[2] is set to 1 once and written back with kakin_dat_set.
					if (app.kakin_hensu[2] == 0)
					{
						app.kakin_hensu[2] = 1;
						kakin_dat_set(app, 0, 1);
					}
					opt_default_set(app, true);
					snd_vol_chg(app);
					app.gamMod = 1;
					goto case 1;
				}
				// A usable save is read into sys_save itself, and sound volume is applied from it.
				data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
				snd_vol_chg(app);
				// A player signed in on the records screen (KEY_DIR_ANA_ALL) is signed in again.
				if (app.sys_save[KEY_DIR_ANA_ALL] != 0)
				{
					gc_resign_in_chk(app);
				}
				// The key positions are two 16-bit values in bytes 200 to 203, low byte first. For
				// example, byte 200 = 0x2C and byte 201 = 0x01 give 0x012C = 300.
				key_pos_chg((app.sys_save[201] & 0xFF) << 8 | (app.sys_save[200] & 0xFF), (app.sys_save[203] & 0xFF) << 8 | (app.sys_save[202] & 0xFF));
				// Four 32-bit seed words sit at offsets 110, 114, 118 and 122. If all four are
				// zero, a seed is made from the current millisecond plus 1 (1 to 1000), written
				// back and saved. Otherwise generator 1 resumes from the stored state.
				long seedX = bdat_get(app, app.sys_save, 110, 4) & 0xFFFFFFFFL;
				long seedY = bdat_get(app, app.sys_save, 114, 4) & 0xFFFFFFFFL;
				long seedZ = bdat_get(app, app.sys_save, 118, 4) & 0xFFFFFFFFL;
				long seedW = bdat_get(app, app.sys_save, 122, 4) & 0xFFFFFFFFL;
				if (seedX == 0L && seedY == 0L && seedZ == 0L && seedW == 0L)
				{
					set_seed(app, 1, DateTime.Now.Millisecond + 1);
					bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xFFFFFFFFL), 4);
					bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xFFFFFFFFL), 4);
					bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xFFFFFFFFL), 4);
					bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xFFFFFFFFL), 4);
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
				else
				{
					set_seed(app, 1, seedX, seedY, seedZ, seedW);
				}
				// sys_save byte 0 marks an initialised save; case 1 sets it and saves once.
				if (app.sys_save[0] == 0)
				{
					app.gamMod = 1;
					goto case 1;
				}
				app.gamMod = 2;
				goto case 2;
			case 1:
				if (app.sys_save[0] != 1)
				{
					app.sys_save[0] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
				app.gamMod = 2;
				goto case 2;
			// Hands off to staged loading (get_res_mode 1) and then to phase 60, the external data
			// check.
			case 2:
				app.get_res_mode = 1;
				app.get_res_mode_idx = 0;
				app.draw_gage_len = 0;
				app.gamPha = 60;
				app.gage_disp_flg = 0;
				app.fade_cnt = -1;
				app.fade_read_flg = false;
				shared_data.key_spr_not_draw = 1;
				analytics_setting(app);
				// icade button data is initialised if needed, and icade input is made active when
				// sys_save[101] is nonzero.
				if (icade_btn_data_init_chk())
				{
					icade_btn_data_init();
				}
				icade_joy_data_work_set();
				if (app.sys_save[101] != 0)
				{
					icade_active = true;
				}
				else
				{
					icade_active = false;
				}
				icade_key_csr_init();
				break;
			}
			break;
		// Intro message: the start time is taken from Time.time and the fade counter is cleared.
		case 78:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.time_f = Time.time;
			app.gamPha = 79;
			app.genCnt = 0;
			app.gamIniFlg2 = false;
			goto case 79;
		case 79:
		{
			int winX = KEY_DIR_ANA_ALL;
			int winY = 160;
			clip_enable_flg = false;
			// The background is drawn unclipped at -88,-64 and scaled to 1136×768, so it covers
			// the wider screen.
			SprReqSubF(shared_data.sys_tex_font[KEY_DIR_1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(shared_data.sys_tex_font[KEY_DIR_1]), 768f / Iget_image_height(shared_data.sys_tex_font[KEY_DIR_1]), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			fillRectGradationRGB(winX + 6, winY + 5, 848, 155, 2228224, 0, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
			fillRectGradationRGB(winX + 6, winY + 160, 848, 155, 0, 2228224, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
			window_draw(app, winX, winY, 860, 320, 1, 11, 100);
			__setColor(app, 16776960);
			setShadowColor(app, 0);
			int lineCount;
			if (japan)
			{
				drawString_sub(app, shokai_msg_str[0], 480, 186, 9);
				lineCount = shokai_msg_str.Length;
			}
			else
			{
				drawString_sub(app, e_shokai_msg_str[0], 480, 186, 9);
				lineCount = e_shokai_msg_str.Length;
			}
			for (int i = 1; i < lineCount; i++)
			{
				__setColor(app, 16777215);
				if (i >= 10)
				{
					__setColor(app, 16776960);
				}
				if (japan)
				{
					drawString_sub(app, shokai_msg_str[i], 480, 154 + i * KEY_DIR_22, 9);
				}
				else
				{
					drawString_sub(app, e_shokai_msg_str[i], 480, 154 + i * KEY_DIR_22, 9);
				}
			}
			// Input is accepted only 3 seconds after the screen opened. From then on the whole
			// screen is tap region 14, and a trigger in 0x4400 starts a 5-frame fade to phase 110.
			if (Time.time - app.time_f >= 3f)
			{
				if (app.genCnt == 0)
				{
					sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					draw_ptn(app, 225, 850, 400 + app.sysTim / 4 % 5);
					if ((app.joyTrg & 0x4400L) != 0L)
					{
						app.genCnt = 5;
					}
				}
				else
				{
					// Fade-out darkening: with genCnt 5 the value is 0, and with genCnt 1 it is
					// 255*4/5 = 204, shifted left by KEY_DIR_10.
					fillRectRGB(0, 0, 960, 640, 0 | ((255 * (5 - app.genCnt) / 5 & 0xFF) << KEY_DIR_10), 0, 1);
					app.genCnt--;
					if (app.genCnt == 0)
					{
						app.gamPha = 110;
					}
				}
			}
			break;
		}
		// Analytics consent. genFlg values: 1 fade in, 2 waiting for the first input, 0 cursor
		// control, 3 and up a short highlight after deciding, then 0 again while genCnt fades the
		// screen out.
		case 110:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.gamPha = 111;
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);
			goto case 111;
		case 111:
		{
			int decided = 0;
			long cursorTag = 0L;
			int x = -screen_ofx;
			int y = 0;
			int w = screen_width;
			int h = 640;
			clip_enable_flg = false;
			SprReqSubF(shared_data.sys_tex_font[KEY_DIR_1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(shared_data.sys_tex_font[KEY_DIR_1]), 768f / Iget_image_height(shared_data.sys_tex_font[KEY_DIR_1]), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			fillRectGradationRGB(x + 6, y + 5, w - KEY_DIR_SC_UP, h / 2 - 5, 2228224, 0, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
			fillRectGradationRGB(x + 6, y + h / 2, w - KEY_DIR_SC_UP, h / 2 - 5, 0, 2228224, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
			window_draw(app, x, y, w, h, 1, 11, 100);
			int msgTop = KEY_DIR_ANA_ALL;
			int lineHeight = KEY_DIR_22;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			int lineCount;
			if (japan)
			{
				lineCount = analytics_qes_msg_str.Length;
			}
			else
			{
				lineCount = e_analytics_qes_msg_str.Length;
			}
			for (int i = 0; i < lineCount; i++)
			{
				if (japan)
				{
					drawString_sub(app, analytics_qes_msg_str[i], 480, msgTop + i * lineHeight, 9);
				}
				else
				{
					drawString_sub(app, e_analytics_qes_msg_str[i], 480, msgTop + i * lineHeight, 9);
				}
			}
			// Link layout: the tap box is the text width plus 10 on each side, centered, and
			// starts 4 above the text. A link 300 wide gives a box 320 wide at x 320. An underline
			// 2 high is drawn 4 below the text height.
			int urlY = msgTop + 5 * lineHeight;
			int urlPad = 10;
			int urlGap = 4;
			int urlWidth = get_str_width(analytics_privacy_url);
			w = urlWidth + urlPad * 2;
			h = lineHeight;
			int boxX = (960 - w) / 2;
			int boxY = urlY - urlGap;
			sys_key_req(KEY_DIR_10, boxX, boxY, w, h, 1, 2);
			__setColor(app, 65535);
			drawString_sub(app, analytics_privacy_url, 480, urlY, 9);
			w = urlWidth;
			h = 2;
			urlGap = 4;
			boxX = (960 - w) / 2;
			boxY = urlY + str_getHeight() + urlGap;
			_fillRect(boxX, boxY, w, h);
			// Buttons become tap targets 14+i only once the fade is over (genCnt 0); until then
			// cursorTag stays 0.
			for (int i = 0; i < app.selMax; i++)
			{
				int cursorFlags = KEY_DIR_2;
				int textFlags = 0;
				__setColor(app, 16777215);
				// The selected button is highlighted only under cursor control, or during the
				// highlight after deciding, which adds flag 0x100000.
				if (i == app.selAsk && (app.genFlg == 0 || app.genFlg >= 3))
				{
					cursorFlags = 16400;
					if (app.genFlg >= 3)
					{
						cursorFlags |= 0x100000;
					}
					__setColor(app, 16776960);
					textFlags = 3;
				}
				if (app.genCnt == 0)
				{
					cursorTag = 14 + i;
				}
				w = 684;
				h = 60;
				boxX = (960 - w) / 2;
				boxY = 460 + i * (h + KEY_DIR_6);
				draw_win_cur_area(app, boxX, boxY, w, h, cursorFlags, textFlags, 100, cursorTag);
				if (japan)
				{
					drawString_sub(app, analytics_qes_str[i], boxX + w / 2, boxY + h / 2 - 10, 9);
				}
				else
				{
					drawString_sub(app, e_analytics_qes_str[i], boxX + w / 2, boxY + h / 2 - 10, 9);
				}
			}
			if (app.genCnt == 0)
			{
				// A tap on a button counts only while no bit of 0x4C9 is held. Tapping the
				// selected button decides, and tapping another one selects it. In the first-input
				// state (genFlg 2), any tap decides at once.
				if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0xC000L) != 0L)
				{
					int prevAsk = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 0xC000L);
					if (prevAsk == app.selAsk)
					{
						decided = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						if (app.genFlg == 2)
						{
							decided = 1;
						}
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.genFlg == 0)
				{
					decided = 1;
				}
				// Choice 0 stores 0 and choice 1 stores 1 in sys_save[KEY_DIR_SHARP]. Setting
				// sys_save[KEY_DIR_MOVE] to 1 records that the question was answered; phase 9
				// tests it.
				if (decided != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.selAsk == 0)
					{
						app.sys_save[KEY_DIR_SHARP] = 0;
					}
					else
					{
						app.sys_save[KEY_DIR_SHARP] = 1;
					}
					app.sys_save[KEY_DIR_MOVE] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					app.genCnt = 5;
					analytics_setting(app);
					app.genFlg = 3;
				}
				else if ((app.joyTrg & 0x1000000L) != 0L)
				{
					Application.OpenURL(analytics_privacy_url);
				}
				else if (app.genFlg == 2)
				{
					// In the first-input state, the bits 0x1 and 0x8 pick choice 0 or 1 and switch
					// to cursor control instead of deciding.
					if ((app.joyTrg & 0x1L) != 0L)
					{
						app.selAsk = 0;
						app.genFlg = 0;
					}
					else if ((app.joyTrg & 0x8L) != 0L)
					{
						app.selAsk = 1;
						app.genFlg = 0;
					}
					if (app.genFlg == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, 2);
					}
				}
				else if (app.genFlg == 0)
				{
					app.selAsk = sel_ctrl(app);
				}
			}
			else if (app.genFlg == 1)
			{
				// Fade in: the value 255*genCnt/5 runs from 255 at genCnt 5 down to 51 at genCnt
				// 1; then the screen enters the waiting state 2.
				fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.genCnt / 5 & 0xFF) << KEY_DIR_10), 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.genFlg = 2;
				}
			}
			else if (app.genFlg >= 3)
			{
				// Highlight frames: genFlg counts from 3 up to KEY_DIR_2 while genCnt stays at 5,
				// and then the last branch fades the screen out.
				app.genFlg++;
				if (app.genFlg >= KEY_DIR_2)
				{
					app.genFlg = 0;
				}
			}
			else
			{
				// Fade out after the highlight; when it ends, the data check in phase 60 runs.
				fillRectRGB(0, 0, 960, 640, 0 | ((255 * (5 - app.genCnt) / 5 & 0xFF) << KEY_DIR_10), 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.gamPha = 60;
				}
			}
			break;
		}
		// Agreement screen, using the same genFlg and genCnt states as the analytics consent.
		case 112:
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.gamPha = 113;
			app.genFlg = 1;
			app.genCnt = 5;
			app.selAsk = 0;
			sel_ctrl_init(app, 0, app.selAsk, 2);
			goto case 113;
		case 113:
		{
			int decided = 0;
			long cursorTag = 0L;
			int x = -screen_ofx;
			int y = 0;
			int w = screen_width;
			int h = 640;
			int topColor = 4243711;
			int bottomColor = 0;
			fillRectGradationRGB(x, y, w, h / 2, topColor, bottomColor, 100, 100, 0);
			fillRectGradationRGB(x, y + h / 2, w, h / 2, bottomColor, topColor, 100, 100, 0);
			window_draw3(app, x, y, w, h, 8);
			int msgTop = KEY_DIR_16;
			int lineHeight = KEY_DIR_18;
			__setColor(app, 16777215);
			int lineCount;
			if (japan)
			{
				lineCount = eula_qes_msg_str.Length;
			}
			else
			{
				lineCount = e_eula_qes_msg_str.Length;
			}
			for (int i = 0; i < lineCount; i++)
			{
				if (japan)
				{
					drawStringCenter(eula_qes_msg_str[i], 480, msgTop + i * lineHeight);
				}
				else
				{
					drawStringCenter(e_eula_qes_msg_str[i], 480, msgTop + i * lineHeight);
				}
			}
			int boxX;
			int boxY;
			int cursorFlags;
			int textFlags;
			for (int i = 0; i < app.selMax; i++)
			{
				cursorFlags = KEY_DIR_18;
				textFlags = 1;
				__setColor(app, 16777215);
				if (i == app.selAsk && (app.genFlg == 0 || app.genFlg >= 3))
				{
					cursorFlags = 16416;
					if (app.genFlg >= 3)
					{
						cursorFlags |= 0x100000;
					}
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					textFlags |= 4;
				}
				if (app.genCnt == 0)
				{
					cursorTag = 14 + i;
				}
				w = 684;
				h = 60;
				boxX = (960 - w) / 2;
				boxY = 460 + i * (h + KEY_DIR_6);
				draw_win_cur_area(app, boxX, boxY, w, h, cursorFlags, cursorTag);
				if (japan)
				{
					drawString_sub(app, eula_qes_str[i], boxX + w / 2, boxY + h / 2 - 10, textFlags);
				}
				else
				{
					drawString_sub(app, e_eula_qes_str[i], boxX + w / 2, boxY + h / 2 - 10, textFlags);
				}
			}
			// The agreement text box is registered with tag _KEY_DIR_DOWN_R only once the fade is
			// over.
			cursorTag = 0L;
			if (app.genCnt == 0)
			{
				cursorTag = _KEY_DIR_DOWN_R;
			}
			int textGap = 4;
			w = 500;
			h = 80;
			boxX = (960 - w) / 2;
			boxY = 290;
			cursorFlags = KEY_DIR_18;
			textFlags = 1;
			__setColor(app, 16777215);
			draw_win_cur_area(app, boxX, boxY, w, h, cursorFlags, cursorTag);
			string eulaVersion = GSYS.eulaVer();
			if (japan)
			{
				// eula_pp_str[1] gets the version through string.Format, which throws if the
				// string holds a placeholder above {0}.
				drawString_sub(app, eula_pp_str[0], boxX + w / 2, boxY + h / 2 - (font_size + textGap), textFlags);
				drawString_sub(app, string.Format(eula_pp_str[1], eulaVersion), boxX + w / 2, boxY + h / 2 + textGap, textFlags);
			}
			else
			{
				drawString_sub(app, e_eula_pp_str[0], boxX + w / 2, boxY + h / 2 - (font_size + textGap), textFlags);
				drawString_sub(app, string.Format(e_eula_pp_str[1], eulaVersion), boxX + w / 2, boxY + h / 2 + textGap, textFlags);
			}
			if (app.genCnt == 0)
			{
				if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0xC000L) != 0L)
				{
					int prevAsk = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 0xC000L);
					if (prevAsk == app.selAsk)
					{
						decided = 1;
					}
					else
					{
						// Here the move sound plays only outside the first-input state, because a
						// tap there decides and plays the decide sound instead.
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
						if (app.genFlg == 2)
						{
							decided = 1;
						}
						else
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
					}
				}
				// Select decides only under cursor control. When select is not pressed, _KEY_DIR_2
				// opens the agreement through GSYS.eulaView.
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					if (app.genFlg == 0)
					{
						decided = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_2) != 0L)
				{
					GSYS.eulaView();
				}
				// Choice 0 declines, setting sys_save[199] to 0. Choice 1 writes the marker file
				// and sets it to 1. The analytics flag KEY_DIR_SHARP follows the answer.
				if (decided != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.selAsk == 0)
					{
						app.sys_save[199] = 0;
					}
					else
					{
						GSYS.eulaCheckOK();
						app.sys_save[199] = 1;
					}
					app.sys_save[KEY_DIR_SHARP] = app.sys_save[199];
					analytics_setting(app);
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					app.genCnt = 5;
					app.genFlg = 3;
				}
				else if (app.genFlg == 2)
				{
					if ((app.joyTrg & 0x1L) != 0L)
					{
						app.selAsk = 0;
						app.genFlg = 0;
					}
					else if ((app.joyTrg & 0x8L) != 0L)
					{
						app.selAsk = 1;
						app.genFlg = 0;
					}
					if (app.genFlg == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, 2);
					}
				}
				else if (app.genFlg == 0)
				{
					app.selAsk = sel_ctrl(app);
				}
			}
			else if (app.genFlg == 1)
			{
				fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.genCnt / 5 & 0xFF) << KEY_DIR_10), 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.genFlg = 2;
				}
			}
			else if (app.genFlg >= 3)
			{
				app.genFlg++;
				if (app.genFlg >= KEY_DIR_2)
				{
					app.genFlg = 0;
				}
			}
			else
			{
				fillRectRGB(0, 0, 960, 640, 0 | ((255 * (5 - app.genCnt) / 5 & 0xFF) << KEY_DIR_10), 0, 1);
				app.genCnt--;
				if (app.genCnt == 0)
				{
					// After the fade: on agreement, the title choice kept in selNumMemEula goes
					// ahead and an analytics event sends ver_str, with "a" appended when
					// shared_data.crack_flg is set. On decline, phase 6 rebuilds the title menu.
					if (app.sys_save[199] != 0)
					{
						changeNextPhasePhaTit(app, selNumMemEula, false);
						string suffix = string.Empty;
						if (shared_data.crack_flg != 0)
						{
							suffix += "a";
						}
						analytics_send_idx(app, USER_KEY_BUTTON_MAX, ver_str + suffix, 1L);
					}
					else
					{
						app.gamPha = 6;
					}
				}
			}
			break;
		}
		// External data check. gamMod selects the sub-screen. gamMod 33 is a fade that runs until
		// fade_cnt reaches 5 and then moves to app.gamModNext; a request held in
		// coroutine_make_flg_req starts only at that point.
		case 60:
			app.gamMod = KEY_DIR_8;
			app.gamPha = 61;
			// The plugin started here is ended by Binding.exe_plugin_end in three cases: when
			// nothing needs downloading, when the download-complete button is pressed, and when
			// the app is closed from the error or cancel screen.
			Binding.exe_plugin_init();
			dl_fname = "data";
			dl_all_size = 125;
			app.fade_cnt = 0;
			coroutine_make_flg_req = -1;
			goto case 61;
		case 61:
		{
			int decided = 0;
			int drawBack = 0;
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			switch (app.gamMod)
			{
			case 33:
				drawBack = 1;
				app.fade_cnt++;
				if (app.fade_cnt >= 5)
				{
					// A gamModNext equal to KEY_DIR_20 leaves the data check for phase 2 instead
					// of going to another sub-screen.
					if (app.gamModNext == KEY_DIR_20)
					{
						app.gamPha = 2;
					}
					else
					{
						app.gamMod = app.gamModNext;
						if (coroutine_make_flg_req >= 0)
						{
							coroutine_make_flg = coroutine_make_flg_req;
							coroutine_make_flg_req = -1;
						}
					}
					drawBack = 0;
				}
				break;
			// Resets the download counters and the gauge before moving on.
			case 22:
				drawBack = 1;
				data_download_idx = 0;
				data_download_max = 0;
				data_download_retry_cnt = 0;
				data_download_progress = 0;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0f;
				data_download_hash_chk_flg = 0;
				for (int i = 0; i < sub_download_file_tbl.Length; i++)
				{
					data_download_tbl[i] = 0;
				}
				final_gage_len = 0;
				app.gamMod = KEY_DIR_9;
				break;
			// Scans both storages. Bit 1 of found means a data or hash file exists on external
			// storage, and bit 2 means one exists on the device. found builds up across files, and
			// the scan stops once both bits are set.
			case 23:
			{
				drawBack = 1;
				int found = 0;
				for (int i = 0; i < sub_download_file_tbl.Length; i++)
				{
					string fileName = string.Format("{0}{1, 2:d2}.{2}", "data", i, download_file_ext_tbl[i]);
					string hashName = string.Format("{0}{1, 2:d2}_hs.bin", "data", i);
					if (sdcard_path != null && (File.Exists(sdcard_path + fileName) || File.Exists(sdcard_path + hashName)))
					{
						found |= 1;
					}
					if (File.Exists(mem_path + fileName) || File.Exists(mem_path + hashName))
					{
						found |= 2;
					}
					if (sub_download_file_tbl[i] > 1 && found != 3)
					{
						for (int j = 0; j < sub_download_file_tbl[i]; j++)
						{
							fileName = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", j, "data", i);
							hashName = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", j, "data", i);
							if (sdcard_path != null && (File.Exists(sdcard_path + fileName) || File.Exists(sdcard_path + hashName)))
							{
								found |= 1;
							}
							if (File.Exists(mem_path + fileName) || File.Exists(mem_path + hashName))
							{
								found |= 2;
							}
						}
					}
					if (found == 3)
					{
						break;
					}
				}
				if (found != 3)
				{
					// Nothing found anywhere: offer the download with 3 choices, or with 2 when
					// external storage cannot be read or has no path.
					if (found == 0)
					{
						app.gamModNext = KEY_DIR_12;
						app.gamMod = KEY_DIR_19;
						app.selAsk = 0;
						int choiceCount = 3;
						if (!Binding.sdcard_read_chk())
						{
							choiceCount = 2;
						}
						else if (sdcard_path == null)
						{
							choiceCount = 2;
						}
						sel_ctrl_init(app, 0, app.selAsk, choiceCount);
					}
					else
					{
						// Data in one place only: that place becomes storage_mode. The 4-byte
						// value 8 at sys_save offset KEY_DIR_19 is written after a finished check
						// or download; any other value runs the version check (coroutine 4) after
						// the fade.
						if ((found & 1) != 0)
						{
							storage_mode = 1;
						}
						else
						{
							storage_mode = 0;
						}
						if (bdat_get(app, app.sys_save, KEY_DIR_19, 4) != 8)
						{
							app.gamModNext = KEY_DIR_18;
							app.gamMod = KEY_DIR_19;
							coroutine_make_flg_req = 4;
						}
						else
						{
							app.gamMod = KEY_DIR_11;
						}
					}
				}
				else
				{
					// Data in both places: ask which copy to delete, with 3 choices.
					app.gamModNext = KEY_DIR_10;
					app.gamMod = KEY_DIR_19;
					app.selAsk = 0;
					sel_ctrl_init(app, 0, app.selAsk, 3);
				}
				break;
			}
			case 24:
			{
				__setColor(app, 16777215);
				if (japan)
				{
					drawStringCenter("外部データが本体と外部ストレージの両方に存在します。", 480, 100);
					drawStringCenter("容量削減のために、片方を削除することをおすすめします。", 480, 128);
					drawStringCenter("データが削除されるまで、時間がかかる場合があります。", 480, 156);
					drawStringCenter("キャンセル時は本体のデータを使用します。", 480, 184);
				}
				else
				{
					drawStringCenter("External data exists on both the mobile device and external storage.", 480, 100);
					drawStringCenter("It is recommended to delete one set of data to conserve space.", 480, 128);
					drawStringCenter("Please wait while the data is deleted.", 480, 156);
					drawStringCenter("Canceling this action will use the data on the mobile device.", 480, 184);
				}
				for (int i = 0; i < app.selMax; i++)
				{
					int cursorFlags = KEY_DIR_18;
					int textFlags = 1;
					__setColor(app, 16777215);
					if (i == app.selAsk)
					{
						cursorFlags = 16448;
						__setColor(app, 16776960);
						setHutiColor(app, 0);
						textFlags |= 4;
					}
					draw_win_cur_area(app, 138, 238 + i * KEY_ALL_WORK_IDX, 684, 80, cursorFlags, (long)(14 + i));
					if (japan)
					{
						drawString_sub(app, res_del_str[i], 480, 266 + i * KEY_ALL_WORK_IDX, textFlags);
					}
					else
					{
						drawString_sub(app, e_res_del_str[i], 480, 266 + i * KEY_ALL_WORK_IDX, textFlags);
					}
				}
				// Taps are tested against the three-button mask 0x1C000 here, and against 0xC000
				// on the two-choice screens.
				if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0x1C000L) != 0L)
				{
					int prevAsk = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 0x1C000L);
					if (prevAsk == app.selAsk)
					{
						decided = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decided != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					// The last choice cancels and uses the device copy without deleting anything.
					// Choice 0 keeps external storage and deletes the device files; choice 1 keeps
					// the device files and deletes from external storage. Delete failures are
					// ignored, so a file left behind does not stop the flow.
					if (app.selAsk == app.selMax - 1)
					{
						storage_mode = 0;
					}
					else
					{
						string text;
						if (app.selAsk == 0)
						{
							storage_mode = 1;
							text = mem_path;
						}
						else
						{
							storage_mode = 0;
							text = sdcard_path;
						}
						for (int i = 0; i < sub_download_file_tbl.Length; i++)
						{
							string path = string.Format("{0}{1, 2:d2}.{2}", "data", i, download_file_ext_tbl[i]);
							string path2 = string.Format("{0}{1, 2:d2}_hs.bin", "data", i);
							try
							{
								File.Delete(text + path);
							}
							catch (Exception)
							{
							}
							try
							{
								File.Delete(text + path2);
							}
							catch (Exception)
							{
							}
							if (sub_download_file_tbl[i] > 1)
							{
								for (int j = 0; j < sub_download_file_tbl[i]; j++)
								{
									path = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", j, "data", i);
									path2 = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", j, "data", i);
									try
									{
										File.Delete(text + path);
									}
									catch (Exception)
									{
									}
									try
									{
										File.Delete(text + path2);
									}
									catch (Exception)
									{
									}
								}
							}
						}
					}
					// As after the scan, the version check runs unless the completion value 8 is
					// stored.
					if (bdat_get(app, app.sys_save, KEY_DIR_19, 4) != 8)
					{
						app.gamMod = KEY_DIR_18;
						coroutine_make_flg = 4;
					}
					else
					{
						app.gamMod = KEY_DIR_11;
					}
				}
				else
				{
					app.selAsk = sel_ctrl(app);
				}
				break;
			}
			// Version check in progress. The message counts files 1 to 20, and the gauge adds
			// data_download_progress_add, the partial progress of the current file.
			case 32:
			{
				__setColor(app, 16777215);
				string s;
				if (japan)
				{
					s = string.Format("外部データのバージョンをチェックしています。({0}/{1})", data_download_idx + 1, sub_download_file_tbl.Length);
				}
				else
				{
					s = string.Format("Checking external data version... ({0}/{1})", data_download_idx + 1, sub_download_file_tbl.Length);
				}
				drawStringCenter(s, 480, 240);
				// Gauge in 1/65536 of full. With 20 files and 500 units done, 500*65536/2000 =
				// 16384, which gives a bar 16384*560/65536 = 140 of 560 pixels wide; the unfilled
				// part is painted over.
				int gauge = (data_download_progress + data_download_progress_add) * 65536 / (sub_download_file_tbl.Length * 100);
				if (gauge < final_gage_len)
				{
					gauge = final_gage_len;
				}
				final_gage_len = gauge;
				fillRectGradationRGB(200, 300, 560, KEY_DIR_ANA_ALL, 7253, 21758, 100, 100, 1);
				int fillWidth = gauge * 560 / 65536;
				if (fillWidth < 560)
				{
					__setColor(app, 0);
					_fillRect(200 + fillWidth, 300, 560 - fillWidth, KEY_DIR_ANA_ALL);
				}
				window_draw3(app, 195, 295, 570, 60, 2048);
				// data_download_end_flg 1 means the current file passed; any other nonzero value
				// is a failure.
				if (data_download_end_flg != 0)
				{
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0f;
					if (data_download_end_flg == 1)
					{
						data_download_progress += 100;
						data_download_idx++;
						data_download_retry_cnt = 0;
						app.not_flip_cnt = 2;
						if (data_download_idx >= sub_download_file_tbl.Length)
						{
							app.gamMod = KEY_DIR_11;
							// Storing 8 here lets later launches skip the version check.
							bdat_set(app, app.sys_save, KEY_DIR_19, 8, 4);
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						}
						else
						{
							coroutine_make_flg = 4;
						}
						data_download_end_flg = 0;
					}
					else
					{
						// A failure waits 3 seconds in Thread.Sleep, which blocks this frame, and
						// then retries. Failures 1 to 3 restart coroutine 4; the 4th goes to the
						// error screen, with gamModBack keeping this state.
						Thread.Sleep(3000);
						data_download_retry_cnt++;
						if (data_download_retry_cnt > 3)
						{
							app.gamModBack = app.gamMod;
							app.gamMod = KEY_DIR_16;
						}
						else
						{
							coroutine_make_flg = 4;
							data_download_end_flg = 0;
						}
					}
				}
				break;
			}
			// Integrity check: each file in the chosen storage is compared with its _hs.bin
			// through chk_md5, and files that fail are queued in data_download_tbl.
			case 25:
			{
				string basePath;
				if (storage_mode == 1)
				{
					basePath = sdcard_path;
				}
				else
				{
					basePath = mem_path;
				}
				data_download_idx = 0;
				data_download_max = 0;
				data_download_retry_cnt = 0;
				data_download_progress = 0;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0f;
				for (int i = 0; i < sub_download_file_tbl.Length; i++)
				{
					data_download_tbl[i] = 0;
					data_download_sub_idx[i] = 0;
					string path = string.Format("{0}{1}{2, 2:d2}.{3}", basePath, "data", i, download_file_ext_tbl[i]);
					string path2 = string.Format("{0}{1}{2, 2:d2}_hs.bin", basePath, "data", i);
					if (!chk_md5(path, path2))
					{
						data_download_tbl[data_download_max] = (short)i;
						data_download_sub_max[i] = 0;
						// For a file split into parts, each failing part is queued in
						// data_download_sub_tbl. If every part passes and the whole file exists,
						// part 0 is queued. If every part passes but the whole file is missing,
						// sub_download_file_make builds it from the parts and the same index is
						// checked again; a nonzero result goes to the error screen with end flag
						// 3.
						if (sub_download_file_tbl[i] > 1)
						{
							for (int j = 0; j < sub_download_file_tbl[i]; j++)
							{
								data_download_sub_tbl[i, j] = 0;
								path = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", basePath, j, "data", i);
								path2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", basePath, j, "data", i);
								if (!chk_md5(path, path2))
								{
									data_download_sub_tbl[i, data_download_sub_max[i]] = (short)j;
									data_download_sub_max[i]++;
								}
							}
							if (data_download_sub_max[i] == 0)
							{
								path = string.Format("{0}{1}{2, 2:d2}.{3}", basePath, "data", i, download_file_ext_tbl[i]);
								if (File.Exists(path))
								{
									data_download_sub_tbl[i, data_download_sub_max[i]] = 0;
									data_download_sub_max[i]++;
								}
								else
								{
									if (sub_download_file_make(basePath, data_download_tbl[data_download_max]) != 0)
									{
										app.gamModBack = app.gamMod;
										app.gamMod = KEY_DIR_16;
										data_download_end_flg = 3;
										return;
									}
									data_download_max--;
									i--;
								}
							}
						}
						data_download_max++;
					}
					else if (sub_download_file_tbl[i] > 1)
					{
						// A whole file that passes makes its part files unneeded, so any left over
						// are deleted.
						for (int j = 0; j < sub_download_file_tbl[i]; j++)
						{
							path = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", basePath, j, "data", i);
							path2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", basePath, j, "data", i);
							if (File.Exists(path))
							{
								try
								{
									File.Delete(path);
								}
								catch (Exception)
								{
								}
							}
							if (File.Exists(path2))
							{
								try
								{
									File.Delete(path2);
								}
								catch (Exception)
								{
								}
							}
						}
					}
				}
				// Nothing queued: go straight to phase 9 and end the plugin. Otherwise go to state
				// KEY_DIR_13 with two choices, passing through the fade unless it has already run.
				if (data_download_max == 0)
				{
					if (app.fade_cnt >= 5)
					{
						app.gamPha = 9;
						app.fade_cnt = 0;
						drawBack = 1;
					}
					else
					{
						app.gamPha = 9;
						drawBack = 1;
					}
					Binding.exe_plugin_end();
				}
				else
				{
					if (app.fade_cnt >= 5)
					{
						app.gamMod = KEY_DIR_13;
					}
					else
					{
						app.gamModNext = KEY_DIR_13;
						app.gamMod = KEY_DIR_19;
						drawBack = 1;
					}
					app.selAsk = 0;
					sel_ctrl_init(app, 0, app.selAsk, 2);
				}
				break;
			}
			// Download prompt. shortList is 1 when there are two choices: the text moves 60 lower,
			// the buttons start at 298 instead of 238, and the labels start from res_down_str[1].
			case 26:
			{
				__setColor(app, 16777215);
				int shortList = 0;
				if (app.selMax == 2)
				{
					shortList = 1;
				}
				if (japan)
				{
					drawStringCenter("アプリに必要なデータをダウンロードします。", 480, 100 - 60 * (1 - shortList));
				}
				else
				{
					drawStringCenter("Necessary data for the application will now be downloaded.", 480, 100 - 60 * (1 - shortList));
				}
				string text;
				if (japan)
				{
					text = string.Format("約{0}MBのデータがダウンロードされますので、", dl_all_size);
					drawStringCenter(text, 480, 128 - 60 * (1 - shortList));
					drawStringCenter("容量を充分に確保し、通信状況のよい環境で実行するようお願いします。", 480, 156 - 60 * (1 - shortList));
				}
				else
				{
					text = string.Format("Due to the size of the application (about {0}MB), please confirm", dl_all_size);
					drawStringCenter(text, 480, 128 - 60 * (1 - shortList));
					drawStringCenter("sufficient space and suitable reception before proceeding.", 480, 156 - 60 * (1 - shortList));
				}
				if (japan)
				{
					drawStringCenter("また、Wi-Fi環境でのご利用を推奨します。 ", 480, 184 - 60 * (1 - shortList));
				}
				else
				{
					drawStringCenter("It is recommended this be done in a Wi-Fi enabled area.", 480, 184 - 60 * (1 - shortList));
				}
				int extraY = 0;
				for (int i = 0; i < app.selMax; i++)
				{
					int cursorFlags = KEY_DIR_18;
					int textFlags = 1;
					__setColor(app, 16777215);
					if (i == app.selAsk)
					{
						cursorFlags = 16448;
						__setColor(app, 16776960);
						setHutiColor(app, 0);
						textFlags |= 4;
					}
					draw_win_cur_area(app, 138, 238 + shortList * 60 + i * KEY_ALL_WORK_IDX + extraY, 684, 80, cursorFlags, (long)(14 + i));
					if (japan)
					{
						drawString_sub(app, res_down_str[shortList + i], 480, 238 + shortList * 60 + KEY_DIR_14 + i * KEY_ALL_WORK_IDX + extraY, textFlags);
					}
					else
					{
						drawString_sub(app, e_res_down_str[shortList + i], 480, 238 + shortList * 60 + KEY_DIR_14 + i * KEY_ALL_WORK_IDX + extraY, textFlags);
					}
				}
				if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0x1C000L) != 0L)
				{
					int prevAsk = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 0x1C000L);
					if (prevAsk == app.selAsk)
					{
						decided = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decided != 0)
				{
					// Every file from 0 to 19 is queued, with all of its parts when it is split;
					// entries are added from data_download_max onward.
					snd_req_sub(app, KEY_DIR_10, 1);
					app.gamMod = KEY_DIR_14;
					for (int i = 0; i < sub_download_file_tbl.Length; i++)
					{
						data_download_tbl[data_download_max] = (short)i;
						data_download_sub_max[i] = 0;
						if (sub_download_file_tbl[i] > 1)
						{
							for (int j = 0; j < sub_download_file_tbl[i]; j++)
							{
								data_download_sub_tbl[i, data_download_sub_max[i]] = (short)j;
								data_download_sub_max[i]++;
							}
						}
						data_download_max++;
					}
					// The last choice cancels. Choice 0 picks external storage only when three
					// choices were offered, and every other choice uses the device. Coroutine 3
					// then fetches the queue.
					if (app.selAsk == app.selMax - 1)
					{
						app.gamMod = KEY_DIR_15;
					}
					else
					{
						if (app.selAsk == 0)
						{
							if (app.selMax == 2)
							{
								storage_mode = 0;
							}
							else
							{
								storage_mode = 1;
							}
						}
						else
						{
							storage_mode = 0;
						}
						coroutine_make_flg = 3;
						data_download_end_flg = 0;
						data_download_progress_add = 0;
						data_download_progress_time_out = 0;
						data_download_progress_keep = 0f;
					}
				}
				else
				{
					app.selAsk = sel_ctrl(app);
				}
				break;
			}
			// Re-download prompt: choice 0 restarts the download of the queued files with the
			// gauge reset, and choice 1 cancels.
			case 27:
			{
				__setColor(app, 16777215);
				if (japan)
				{
					drawStringCenter("データが破損しているか、見つからない。", 480, 128);
					drawStringCenter("または古いデータが存在します。", 480, 156);
					drawStringCenter("データの再ダウンロードを行う必要があります。", 480, 184);
				}
				else
				{
					drawStringCenter("The application data is corrupt, cannot be found,", 480, 128);
					drawStringCenter("or has not been updated.", 480, 156);
					drawStringCenter("The application data needs to be downloaded again.", 480, 184);
				}
				int extraY = 0;
				for (int i = 0; i < 2; i++)
				{
					int cursorFlags = KEY_DIR_18;
					int textFlags = 1;
					__setColor(app, 16777215);
					if (i == app.selAsk)
					{
						cursorFlags = 16448;
						__setColor(app, 16776960);
						setHutiColor(app, 0);
						textFlags |= 4;
					}
					draw_win_cur_area(app, 138, 270 + i * KEY_ALL_WORK_IDX + extraY, 684, 80, cursorFlags, (long)(14 + i));
					if (japan)
					{
						drawString_sub(app, res_redown_str[i], 480, 298 + i * KEY_ALL_WORK_IDX + extraY, textFlags);
					}
					else
					{
						drawString_sub(app, e_res_redown_str[i], 480, 298 + i * KEY_ALL_WORK_IDX + extraY, textFlags);
					}
				}
				if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0xC000L) != 0L)
				{
					int prevAsk = app.selAsk;
					app.selAsk = get_sc_key_idx(app.joyTrg & 0xC000L);
					if (prevAsk == app.selAsk)
					{
						decided = 1;
					}
					else
					{
						snd_req_sub(app, KEY_DIR_9, 1);
						sel_ctrl_init(app, 0, app.selAsk, app.selMax);
					}
				}
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decided != 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.selAsk == 1)
					{
						app.gamMod = KEY_DIR_15;
					}
					else
					{
						app.gamMod = KEY_DIR_14;
						coroutine_make_flg = 3;
						data_download_end_flg = 0;
						data_download_progress_add = 0;
						data_download_progress_time_out = 0;
						data_download_progress_keep = 0f;
						final_gage_len = 0;
					}
				}
				else
				{
					app.selAsk = sel_ctrl(app);
				}
				break;
			}
			// Download in progress. The counts come from get_all_data_download_max and
			// get_all_data_download_idx.
			case 28:
			{
				int fileTotal = get_all_data_download_max();
				int fileNo = get_all_data_download_idx(1) + 1;
				string text;
				if (japan)
				{
					text = string.Format("ファイルをダウンロードしています。({0}/{1})", fileNo, fileTotal);
				}
				else
				{
					text = string.Format("Downloading files... ({0}/{1})", fileNo, fileTotal);
				}
				__setColor(app, 16777215);
				drawStringCenter(text, 480, 240);
				int gauge = (data_download_progress + data_download_progress_add) * 65536 / (fileTotal * 100);
				if (gauge < final_gage_len)
				{
					gauge = final_gage_len;
				}
				final_gage_len = gauge;
				fillRectGradationRGB(200, 300, 560, KEY_DIR_ANA_ALL, 7253, 21758, 100, 100, 1);
				int fillWidth = gauge * 560 / 65536;
				if (fillWidth < 560)
				{
					__setColor(app, 0);
					_fillRect(200 + fillWidth, 300, 560 - fillWidth, KEY_DIR_ANA_ALL);
				}
				window_draw3(app, 195, 295, 570, 60, 2048);
				if (data_download_end_flg != 0)
				{
					data_download_progress_add = 0;
					data_download_progress_time_out = 0;
					data_download_progress_keep = 0f;
					app.not_flip_cnt = 2;
					string basePath;
					if (storage_mode == 1)
					{
						basePath = sdcard_path;
					}
					else
					{
						basePath = mem_path;
					}
					string path;
					string path2;
					// The file just fetched is the current part while parts remain, and otherwise
					// the whole file; its hash file is checked in the same storage.
					if (sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 && data_download_sub_idx[data_download_tbl[data_download_idx]] < data_download_sub_max[data_download_tbl[data_download_idx]])
					{
						path = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", basePath, data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], "data", data_download_tbl[data_download_idx]);
						path2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", basePath, data_download_sub_tbl[data_download_tbl[data_download_idx], data_download_sub_idx[data_download_tbl[data_download_idx]]], "data", data_download_tbl[data_download_idx]);
					}
					else
					{
						path = string.Format("{0}{1}{2, 2:d2}.{3}", basePath, "data", data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);
						path2 = string.Format("{0}{1}{2, 2:d2}_hs.bin", basePath, "data", data_download_tbl[data_download_idx]);
					}
					// A success that also passes chk_md5 works as follows. A part adds 100 and
					// moves to the next part. After the last part, sub_download_file_make joins
					// the parts, and break ends the frame with the end flag still 1. The next
					// frame then checks the joined file through the whole-file branch.
					if (data_download_end_flg == 1 && chk_md5(path, path2))
					{
						data_download_retry_cnt = 0;
						if (sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 && data_download_sub_idx[data_download_tbl[data_download_idx]] < data_download_sub_max[data_download_tbl[data_download_idx]])
						{
							data_download_progress += 100;
							data_download_sub_idx[data_download_tbl[data_download_idx]]++;
							if (data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]])
							{
								if (sub_download_file_make(basePath, data_download_tbl[data_download_idx]) != 0)
								{
									app.gamModBack = app.gamMod;
									app.gamMod = KEY_DIR_16;
									data_download_end_flg = 3;
								}
								break;
							}
							fileNo = get_all_data_download_idx(0);
						}
						else
						{
							// In the whole-file branch, a nonzero part index means the file was
							// joined from parts. The parts are deleted and no progress is added,
							// since each part already added 100. A file fetched whole adds 100.
							// The queue then moves on, and a split file next in line starts at
							// part 0.
							if (data_download_sub_idx[data_download_tbl[data_download_idx]] != 0)
							{
								for (int i = 0; i < sub_download_file_tbl[data_download_tbl[data_download_idx]]; i++)
								{
									path = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin", basePath, i, "data", data_download_tbl[data_download_idx]);
									path2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin", basePath, i, "data", data_download_tbl[data_download_idx]);
									if (File.Exists(path))
									{
										try
										{
											File.Delete(path);
										}
										catch (Exception)
										{
										}
									}
									if (File.Exists(path2))
									{
										try
										{
											File.Delete(path2);
										}
										catch (Exception)
										{
										}
									}
								}
								data_download_sub_idx[data_download_tbl[data_download_idx]]--;
							}
							else
							{
								data_download_progress += 100;
							}
							data_download_idx++;
							fileNo = get_all_data_download_idx(0);
							if (fileNo < fileTotal && sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1)
							{
								data_download_sub_idx[data_download_tbl[data_download_idx]] = 0;
							}
						}
						// All done: store the completion value 8 and save, as the version check
						// does.
						if (fileNo >= fileTotal)
						{
							app.gamMod = KEY_DIR_17;
							bdat_set(app, app.sys_save, KEY_DIR_19, 8, 4);
							data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						}
						else
						{
							coroutine_make_flg = 3;
						}
						data_download_end_flg = 0;
					}
					else
					{
						// A joined file that fails is not retried: the count is set to 3, so the
						// increment below passes the limit. Other failures wait 3 seconds and
						// retry up to 3 times.
						if (sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1 && data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]])
						{
							data_download_retry_cnt = 3;
						}
						Thread.Sleep(3000);
						data_download_retry_cnt++;
						if (data_download_retry_cnt > 3)
						{
							app.gamModBack = app.gamMod;
							app.gamMod = KEY_DIR_16;
						}
						else
						{
							coroutine_make_flg = 3;
							data_download_end_flg = 0;
						}
					}
				}
				break;
			}
			// The error screen (gamMod KEY_DIR_16) and the cancel screen end the same way: the End
			// button, tap target 14, ends the plugin and sets Glb.Wk.system_kill_flg.
			case 29:
			case 30:
				__setColor(app, 16777215);
				if (app.gamMod == KEY_DIR_16)
				{
					if (japan)
					{
						drawStringCenter("エラーが発生しました。", 480, 100);
					}
					else
					{
						drawStringCenter("An error has occurred.", 480, 100);
					}
					if (japan)
					{
						drawStringCenter("本体に充分な空き容量があるか、", 480, 128);
					}
					else
					{
						drawStringCenter(" ", 480, 128);
					}
					if (japan)
					{
						drawStringCenter("また、通信状態が良好であるかご確認ください。", 480, 156);
					}
					else
					{
						drawStringCenter(" ", 480, 156);
					}
				}
				else if (japan)
				{
					drawStringCenter("キャンセルしました。アプリを終了します。", 480, 240);
				}
				else
				{
					drawStringCenter("Action canceled. The application will now close.", 480, 240);
				}
				__setColor(app, 16776960);
				setHutiColor(app, 0);
				draw_win_cur_area(app, 138, 380, 684, 80, 16448, 14L);
				if (japan)
				{
					drawString_sub(app, "終了", 480, 408, 5);
				}
				else
				{
					drawString_sub(app, "End", 480, 408, 5);
				}
				if ((app.joyTrg & 0x4400L) != 0L)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					Binding.exe_plugin_end();
					Glb.Wk.system_kill_flg = 1;
				}
				break;
			// Download complete: the button goes to phase 9 with the fade reset.
			case 31:
				__setColor(app, 16777215);
				if (japan)
				{
					drawStringCenter("データのダウンロードが終了しました。", 480, 240);
				}
				else
				{
					drawStringCenter("Data download complete.", 480, 240);
				}
				__setColor(app, 16776960);
				setHutiColor(app, 0);
				draw_win_cur_area(app, 138, 380, 684, 80, 16448, 14L);
				if (japan)
				{
					drawString_sub(app, "ゲームを始める", 480, 408, 5);
				}
				else
				{
					drawString_sub(app, "Start game", 480, 408, 5);
				}
				if ((app.joyTrg & 0x4400L) != 0L)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.gamPha = 9;
					app.fade_cnt = -1;
					app.fade_read_flg = false;
					Binding.exe_plugin_end();
				}
				break;
			}
			// Sub-screens that set drawBack show the start image under a fade overlay of
			// 255*fade_cnt/5.
			if (drawBack != 0)
			{
				init_start_draw(1);
				if (app.fade_cnt > 0)
				{
					fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.fade_cnt / 5 & 0xFF) << KEY_DIR_10), 0, 1);
				}
			}
			break;
		}
		case 9:
		{
			int drawBack = 1;
			// The first frame loads fonts and starts a real-time clock, which Time.timeScale does
			// not affect. After one second the fade runs for 5 frames, then phase 2, or, until the
			// analytics consent has been answered (KEY_DIR_MOVE), the intro (78) and the consent,
			// which come back through the data check.
			if (!app.fade_read_flg)
			{
				// Fonts 1, 2 and 128 are set only on the frame that sets fade_read_flg.
				char_font_set(app, 1);
				char_font_set(app, 2);
				char_font_set(app, 128);
				app.fade_read_flg = true;
				app.logoTime = Time.realtimeSinceStartup;
			}
			if (Time.realtimeSinceStartup - app.logoTime >= 1f)
			{
				app.fade_cnt++;
			}
			if (app.fade_cnt >= 5 && Time.realtimeSinceStartup - app.logoTime >= 1f)
			{
				app.gamPha = app.sys_save[KEY_DIR_MOVE] == 0 ? 78 : 2;
				drawBack = 0;
				app.gamIniFlg3 = false;
			}
			if (drawBack != 0)
			{
				if (!app.fade_read_flg)
				{
					init_start_draw(1);
				}
				else
				{
					init_start_draw(0);
				}
				if (app.fade_cnt > 0)
				{
					fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.fade_cnt / 5 & 0xFF) << KEY_DIR_10), 0, 1);
				}
			}
			break;
		}
		// Title setup: clears the quick-save probe, reads the version label from Binding and ends
		// the start screen.
		case 2:
			game_q_save_data = -1L;
			_setSoftLabel(app, 0, string.Empty);
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			app.logo_idx = 0;
			app.fade_cnt = 0;
			ver_str = "Ver:" + Binding.ver_str_get();
			init_start_end();
			goto case 3;
		case 3:
			app.gamPha = 5;
			// When sys_save[KEY_DIR_23] is 2 or less, it steps through 2, 1, 0 on each pass: 0
			// becomes 2, any other value drops by one, and the new value is saved. Values above 2
			// are left alone.
			if (app.sys_save[KEY_DIR_23] <= 2)
			{
				if (app.sys_save[KEY_DIR_23] == 0)
				{
					app.sys_save[KEY_DIR_23] = 2;
				}
				else
				{
					app.sys_save[KEY_DIR_23] -= 1;
				}
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			app.genCnt = 0;
			goto case 5;
		// Logo screen: logo_cnt counts down to 0. While it is 5 or more, fade_cnt drops toward 0
		// (fade in); below 5 it climbs (fade out). A trigger in 0x4400 while the logo is fully
		// shown sets logo_cnt to 5, skipping to the fade out.
		case 4:
			__setColor(app, 16777215);
			_fillRect(0, 0, 960, 640);
			clip_enable_flg = false;
			SprReqSubF(shared_data.all_img[1], -88, 0, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 640f / Iget_image_height(1), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.fade_cnt / 5 & 0xFF) << KEY_DIR_10), 0, 1);
			// At 0, the next phase comes from logo_pha_chg. For phase 5, the same KEY_DIR_23
			// countdown as in phase 3 runs and the screen is cleared.
			if (app.logo_cnt == 0)
			{
				app.gamPha = logo_pha_chg[app.logo_idx];
				app.logo_idx++;
				if (app.gamPha == 5)
				{
					if (app.sys_save[KEY_DIR_23] <= 2)
					{
						if (app.sys_save[KEY_DIR_23] == 0)
						{
							app.sys_save[KEY_DIR_23] = 2;
						}
						else
						{
							app.sys_save[KEY_DIR_23] -= 1;
						}
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					}
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					app.gamPha = 5;
					app.genCnt = 0;
				}
			}
			else
			{
				// Character models load at one fixed count: sys_save[KEY_DIR_29] models from
				// cha/cha0N. When shadow_use_flg is false and a model loaded, it also gets a
				// shadow object at slot 118+N, parented under "shadow".
				if (app.logo_cnt == logo_cnt_tim[app.logo_idx])
				{
					btl_chr_material_load();
					app.def_chr_obj_num = app.sys_save[KEY_DIR_29];
					for (int i = 0; i < app.sys_save[KEY_DIR_29]; i++)
					{
						GSYS.fbx_data_read(i, "cha/cha0" + i);
						if (!app.shadow_use_flg && GSYS.cobj_data_obj[i] != null)
						{
							GSYS.fbx_data_read(118 + i, "cha/S");
							GSYS.obj_parent_set(i, 118 + i, "shadow");
						}
					}
				}
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				if (app.fade_cnt == 0 && (app.joyTrg & 0x4400L) != 0L)
				{
					app.logo_cnt = 5;
				}
				app.logo_cnt--;
				if (app.logo_cnt < 5)
				{
					app.fade_cnt++;
				}
				else if (app.fade_cnt != 0)
				{
					app.fade_cnt--;
				}
			}
			break;
		// Phases 100 to 102 open the social page; phase 100 releases the news window and goes
		// straight to 102.
		case 100:
			news_window_release();
			app.gamPha = 102;
			goto case 102;
		// Prompt with two buttons. selNum becomes 2 to open the page (phase 102) or 3 to go back
		// to phase 5.
		case 101:
		{
			clip_enable_flg = false;
			SprReqSubF(shared_data.all_img[2], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(2), 768f / Iget_image_height(2), 0, -1, 0, 100, 100);
			clip_enable_flg = true;
			int boxW = 700;
			int boxH = 250;
			int boxX = (960 - boxW) / 2;
			int boxY = 640 - boxH - KEY_DIR_2;
			fillRectRGB(boxX, boxY, boxW, boxH, -2147192900, 0, 1);
			__setColor(app, 2434341);
			_drawRect(boxX, boxY, boxW, boxH);
			__setColor(app, 13618653);
			_drawRect(boxX + 1, boxY + 1, boxW - 2, boxH - 2);
			__setColor(app, 7828625);
			_drawRect(boxX + 2, boxY + 2, boxW - 4, boxH - 4);
			int textY = boxY + KEY_DIR_2;
			int lineGap = KEY_DIR_16;
			__setColor(app, 16777215);
			setHutiColor(app, 0);
			if (japan)
			{
				drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, textY, 5);
				drawString_sub(app, "最新情報やセール情報をゲット！", 480, textY + lineGap, 5);
			}
			else
			{
				drawString_sub(app, "Click ”Like” on PRIRITEC's Facebook page to receive", 480, textY, 5);
				drawString_sub(app, "the latest updates and sales information!", 480, textY + lineGap, 5);
			}
			int btnW = 660;
			int btnH = 80;
			int btnX = (960 - btnW) / 2;
			int btnY = boxY + 76;
			int btnStep = 90;
			for (int i = 0; i < 2; i++)
			{
				int cursorFlags = 1;
				if (app.selNum == i)
				{
					cursorFlags = 16400;
				}
				draw_win_cur_area(app, btnX, btnY + i * btnStep, btnW, btnH, cursorFlags, (long)(14 + i));
				__setColor(app, 16777215);
				int textFlags = 1;
				if (app.selNum == i)
				{
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					textFlags |= 4;
				}
				if (i == 0)
				{
					if (japan)
					{
						drawString_sub(app, "KEMCOのFacebookページへ", 480, btnY + i * btnStep + (btnH - KEY_DIR_10) / 2, textFlags);
					}
					else
					{
						drawString_sub(app, "Go to PRIRITEC's Facebook page", 480, btnY + i * btnStep + (btnH - KEY_DIR_10) / 2, textFlags);
					}
				}
				else if (japan)
				{
					drawString_sub(app, "戻る", 480, btnY + i * btnStep + (btnH - KEY_DIR_10) / 2, textFlags);
				}
				else
				{
					drawString_sub(app, "Return", 480, btnY + i * btnStep + (btnH - KEY_DIR_10) / 2, textFlags);
				}
			}
			shared_data.key_spr_not_draw = 1;
			cock_waku_draw(app, 0);
			int decided = 0;
			// Tapping the selected button decides, and tapping the other one only selects it. The
			// first soft key always goes back.
			if ((app.joyTrg & tap_key_get(14, 2)) != 0L)
			{
				int tapped = get_tap_key_idx(app.joyTrg, 14, 2);
				if (tapped == app.selNum)
				{
					decided = 1;
					if (app.selNum == 0)
					{
						app.selNum = 2;
					}
					else
					{
						app.selNum = 3;
					}
				}
				else
				{
					app.selNum = tapped;
					snd_req_sub(app, KEY_DIR_9, 1);
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				decided = 1;
				app.selNum = 3;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				decided = 1;
				if (app.selNum == 0)
				{
					app.selNum = 2;
				}
				else
				{
					app.selNum = 3;
				}
			}
			else
			{
				sel_ctrl(app);
			}
			if (decided != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				if (app.selNum == 2)
				{
					app.gamPha = 102;
				}
				else
				{
					app.gamPha = 5;
				}
			}
			break;
		}
		// jump_web_page2 gets an app address and a web fallback, chosen by the japan flag; the
		// title resumes in phase 5.
		case 102:
			app.gamPha = 5;
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			if (japan)
			{
				jump_web_page2("fb://profile/000000000000001", "http://www.facebook.com/priritec.japan");
			}
			else
			{
				jump_web_page2("fb://profile/000000000000002", "http://www.facebook.com/priritec.global");
			}
			break;
		// Contact: otoiawase_req is sent, and otoiawase_wait keeps the title's contact button
		// hidden for 8 frames.
		case 106:
			news_window_release();
			app.gamPha = 107;
			goto case 107;
		case 107:
			app.gamPha = 7;
			otoiawase_wait = 8;
			otoiawase_req();
			goto case 7;
		// Full title reset: frees map, battle and voice resources, reloads the title images and
		// resets menu and ad state. When map_op_del_flg is set, assets unloaded for the map are
		// loaded again and pending purchase points are added first.
		case 5:
			GSYS.set_fps(Glb.Def.FPS);
			if (app.map_op_del_flg)
			{
				if (btl_ad_show_type == 1)
				{
					ad_banner_request(app, 0, 0, 0);
				}
				if (app.btl_shouhi_agp_num != 0)
				{
					kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
					kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, "set", KEY_DIR_31, sys02_ptn, 452, KEY_DIR_4, KEY_ALL_WORK_IDX);
				app_image_load();
				btl_snow_restart(app);
				app.map_op_del_flg = false;
			}
			game_q_save_data = -1L;
			kakin_dat_read(app);
			gobj2d_tbl[1].transform.localScale = new Vector3(1f, 1f, 1f);
			gobj2d_tbl[3].transform.localScale = new Vector3(1f, 1f, 1f);
			shared_data.sys_window_flg = 4;
			app.joy_wait = 6L;
			app.joyTrg = 0L;
			app.selOpt = 0;
			app.selOptSta = 0;
			snd_stop(app, 0);
			snd_stop(app, 1);
			delete_eve_field_map_tbl(app);
			ctl_img_free(app);
			btl_chr_img_init(app);
			map_chr_img_free(app);
			btl_voi_all_release();
			ResetVortex();
			ImageEffect.ResetImageEfeList();
			GSYS.game_btl_flg = false;
			app.fldNum = -1;
			app.plaNum = -1;
			app.startGameTime = (app.suspendTime = 0L);
			app.battle_end_flg = false;
			app.cur_col = 0;
			app.clr_save_flg = 0;
			if (icade_btn_data_init_chk())
			{
				icade_btn_data_init();
			}
			icade_joy_data_work_set();
			app.keep_data_chk_start = 0;
			image_ptn_set_name_png(app, "set", 1, title_new_ptn, 524, 0, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 9, kumo03_ptn, 529, 7, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 10, null, -1, 8, KEY_ALL_WORK_IDX);
			app.title_bg_cnt = 0;
			app.title_bg_cnt2 = 0;
			app.title_bg_add = 32767;
			app.title_bg_add_hugo = 1;
			draw_title_init(app);
			app.logo_cnt = 0;
			app.fade_cnt = 5;
			// Layer zoom is reset for indices 1 to 6; index 0 is left as it is.
			for (int i = 1; i < 7; i++)
			{
				layer_zoom[i] = 1f;
			}
			app.bk_layer_zoom = 0f;
			app.game_load_flg = 0;
			app.kakin_shop_flg = 0;
			app.review_flg = 0;
			app.kakin_jump_flg = 0;
			menu_ret_cancel_flg = 0;
			chr_draw_scale_half_flg = 0;
			back_enable_flg = 1;
			cock_half_wait_init(app);
			// Runs garbage collection and waits for finalizers once the images have been freed.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			app.now_loading_type = 0;
			app.menu_pos_add_x = 0;
			app.menu_pos_spd_x = 0;
			app.soft_key_ret_hide = 0;
			app.zukan_jump_flg = 0;
			app.kakin_gatya_flg = 0;
			app.otomon_zukan_flg = false;
			app.otomon_haken_flg = false;
			menu_work_init();
			btl_ad_banner_show_flg = 0;
			map_ad_banner_show_flg = 0;
			btl_ad_show_type = 0;
			game_load_admob_cancel_flg = 0;
			app.map_warp_fade_in_req = 0;
			goto case 6;
		case 6:
		{
			// Title menu build. hasSave is set when any of the 5 save slots has a nonzero first
			// byte; Load Game is then enabled and the cursor starts on it (index 2). A quick save
			// moves the cursor to Continue (1).
			game_q_save_flg = 1L;
			game_q_save_data = -1L;
			int rollStart = 0;
			int cursorStart = 0;
			app.ttlDsp = 0;
			app.worpWalk = 0;
			app.mini_map_wait = 0;
			app.mini_map_pos = 255;
			int hasSave = 0;
			save_item_make(app);
			for (int i = 0; i < 5; i++)
			{
				if (app.sav_tmp_dat[i][0] != 0)
				{
					hasSave = 1;
					break;
				}
			}
			if (hasSave != 0)
			{
				app.ttlDsp = 1;
				cursorStart = 2;
				rollStart = 2;
			}
			sel_ctrl_init(app, 0, cursorStart, 5);
			if (quick_save_chk(app) != 0)
			{
				app.selNum = 1;
				rollStart = 1;
			}
			if (app.sys_save[101] != 0)
			{
				icade_active = true;
			}
			else
			{
				icade_active = false;
			}
			icade_key_csr_init();
			app.endFlg = 0;
			app.genFlg = 0;
			app.genCnt = 0;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			app.taiken_save_flg = 0;
			app.efe_wait_pha = 0;
			app.efe_wait_worp_x = -1;
			app.debComIdx = 0;
			app.bk_bgm = 0;
			app.bk_gamPha = 6;
			app.gamPha = 7;
			app.keep_data_chk_start = 0;
			shared_data.sys_window_flg = KEY_DIR_2;
			shared_data.key_spr_not_draw = 1;
			app.menu_act_time = 0;
			gctrl_game_init(app);
			app.review_flg = 0;
			movie_loop_cnt = Time.realtimeSinceStartup;
			app.mnuFlg = 0;
			app.efe_end_next_pha = 0;
			// Drum-roll list: with a quick save it holds entries 0 to 5, and without one Continue
			// (1) is left out. When shared_data.crack_flg is set, the last entry is dropped.
			if (quick_save_chk(app) != 0)
			{
				for (int i = 0; i < 6; i++)
				{
					app.have_item_list[i] = (short)i;
				}
				app.have_item_list_max = 6;
				if (shared_data.crack_flg != 0)
				{
					app.have_item_list_max--;
				}
			}
			else
			{
				app.have_item_list[0] = 0;
				app.have_item_list[1] = 2;
				app.have_item_list[2] = 3;
				app.have_item_list[3] = 4;
				app.have_item_list[4] = 5;
				app.have_item_list_max = 5;
				if (rollStart != 0)
				{
					rollStart = 1;
				}
				if (shared_data.crack_flg != 0)
				{
					app.have_item_list_max--;
				}
			}
			app.itemIdxSta = 0;
			app.itemIdx = 0;
			// rollStart is 0 when there is no save of either kind and 1 otherwise, so the roll
			// starts at offset -2 or -1.
			dram_roll_init(0, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, rollStart - 2, 2);
			daily_bonus_flg = 0;
			goto case 7;
		}
		case 7:
		{
			// game_q_save_data is -1 until checked. quick_save_chk then runs once and stores 0 or
			// 1, which is passed to draw_ptn_key2 for Continue; at 0, choosing Continue does
			// nothing.
			if (game_q_save_data == -1L)
			{
				game_q_save_data = 0L;
				if (quick_save_chk(app) != 0)
				{
					game_q_save_data = 1L;
				}
			}
			shared_data.enable_vol = 1;
			app.title_jump = 0;
			app.btl_jump = 0;
			app.kakin_jump_flg = 0;
			app.sync_time = 90;
			bgm_req(app, 0);
			app.selNum = icade_key_csr_get(app.selNum);
			__setColor(app, 786487);
			draw_title(app);
			__setColor(app, 16776960);
			setHutiColor(app, 0);
			int logoShown = 0;
			// logo_cnt -1 means the menu is showing. Otherwise the whole screen is a tap region,
			// and select sets logo_cnt to -1.
			if (app.logo_cnt == -1)
			{
				if (japan)
				{
					// When shared_data.crack_flg is set, Review is left out and the other two
					// buttons move to x 207 and 527.
					if (shared_data.crack_flg == 0)
					{
						draw_ptn_key(app, "ＨＥＬＰ", KEY_DIR_25, 514, KEY_DIR_1, 4, app.selNum);
						draw_ptn_key(app, "ＯＰＴＩＯＮ", 359, 514, KEY_DIR_3, 3, app.selNum);
						draw_ptn_key(app, "ＲＥＶＩＥＷ", 679, 514, KEY_DIR_5, 5, app.selNum);
					}
					else
					{
						draw_ptn_key(app, "ＨＥＬＰ", 207, 515, KEY_DIR_1, 4, app.selNum);
						draw_ptn_key(app, "ＯＰＴＩＯＮ", 527, 515, KEY_DIR_3, 3, app.selNum);
					}
				}
				else if (shared_data.crack_flg == 0)
				{
					draw_ptn_key(app, "Help", KEY_DIR_25, 514, KEY_DIR_1, 4, app.selNum);
					draw_ptn_key(app, "Option", 359, 514, KEY_DIR_3, 3, app.selNum);
					draw_ptn_key(app, "Review", 679, 514, KEY_DIR_5, 5, app.selNum);
				}
				else
				{
					draw_ptn_key(app, "Help", 207, 515, KEY_DIR_1, 4, app.selNum);
					draw_ptn_key(app, "Option", 527, 515, KEY_DIR_3, 3, app.selNum);
				}
				if (japan)
				{
					draw_ptn_key2(app, "ＣＯＮＴＩＮＵＥ", KEY_DIR_25, 395, KEY_DIR_12, 1, app.selNum, (game_q_save_data != 0L) ? 0 : 1);
					draw_ptn_key(app, "ＮＥＷ　ＧＡＭＥ", 359, 395, 14, 0, app.selNum);
					draw_ptn_key2(app, "ＬＯＡＤ　ＧＡＭＥ", 679, 395, KEY_DIR_2, 2, app.selNum, (app.ttlDsp != 0) ? 0 : 1);
				}
				else
				{
					draw_ptn_key2(app, "Continue", KEY_DIR_25, 395, KEY_DIR_12, 1, app.selNum, (game_q_save_data != 0L) ? 0 : 1);
					draw_ptn_key(app, "New Game", 359, 395, 14, 0, app.selNum);
					draw_ptn_key2(app, "Load Game", 679, 395, KEY_DIR_2, 2, app.selNum, (app.ttlDsp != 0) ? 0 : 1);
				}
				if (app.fade_cnt == 0)
				{
					news_window_ctrl();
				}
				int w;
				int h;
				int x;
				int y;
				// The contact button is hidden, and every trigger dropped, while otoiawase_wait
				// counts down after a contact request.
				if (otoiawase_wait == 0)
				{
					w = 220;
					h = KEY_DIR_26;
					x = screen_ofx + (960 - (w + 4 + KEY_DIR_1));
					y = 2 - screen_ofy;
					int cursorFlags = 1;
					int textFlags = 0;
					__setColor(app, 16777215);
					setShadowColor(app, 0);
					if (app.selNum == 6 && app.sys_save[KEY_DIR_17] != 0)
					{
						cursorFlags = 16385;
						textFlags = 3;
						__setColor(app, 16776960);
					}
					sys_key_req_num_tag(6, 1);
					draw_win_cur_area(app, x, y, w, h, cursorFlags, textFlags, 100, KEY_LADDER);
					setFont(0, KEY_DIR_4);
					if (japan)
					{
						drawString_sub(app, "攻略／お問い合わせ", x + w / 2, y + (h - font_size) / 2, 9);
					}
					else
					{
						drawString_sub(app, "Help/Contact", x + w / 2, y + (h - font_size) / 2, 9);
					}
					setFont(0, KEY_DIR_10);
				}
				else
				{
					otoiawase_wait--;
					app.joyTrg = 0L;
				}
				w = 180;
				h = KEY_DIR_26;
				x = KEY_DIR_5 - screen_ofx;
				y = 2 - screen_ofy;
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				int alpha = 100;
				if (app.selNum == 7 && app.sys_save[KEY_DIR_17] != 0)
				{
					alpha = icade_col_par_get();
					__setColor(app, 16776960);
				}
				sys_key_req_num_tag(7, 1);
				SprReqSub(shared_data.all_img[10], x, y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, 100, alpha);
				sys_key_req(KEY_DIR_11, x, y, 150, KEY_DIR_ANA_ALL, 1, 2);
			}
			else
			{
				logoShown = 1;
				sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					app.logo_cnt = -1;
				}
			}
			bool menuHandled = false;
			// Menu input runs when no menu animation is active and no daily bonus is pending. It
			// also needs either endFlg set, or a trigger in 0x40FC000 with the fade done and the
			// menu showing.
			if (app.menu_act_time == 0 && (app.endFlg != 0 || ((app.joyTrg & 0x40FC000L) != 0L && app.fade_cnt == 0 && logoShown == 0)) && daily_bonus_flg == 0)
			{
				// pressed 0 decides the current selNum. pressed 1 means a direct button moved the
				// cursor. pressed 2 means the button is disabled (Load Game with no save, Continue
				// with no quick save), so nothing happens.
				int pressed = 0;
				if ((app.joyTrg & _KEY_DIR_0) != 0L)
				{
					if (app.selNum != 0)
					{
						app.selNum = 0;
						shared_data._selNum = 0;
						pressed = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_1) != 0L)
				{
					if (app.selNum != 4)
					{
						app.selNum = 4;
						shared_data._selNum = 4;
						pressed = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_2) != 0L)
				{
					if (app.selNum != 2)
					{
						app.selNum = 2;
						shared_data._selNum = 2;
						pressed = 1;
					}
					if (app.ttlDsp == 0)
					{
						pressed = 2;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_3) != 0L)
				{
					if (app.selNum != 3)
					{
						app.selNum = 3;
						shared_data._selNum = 3;
						pressed = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_5) != 0L)
				{
					if (app.selNum != 5)
					{
						app.selNum = 5;
						shared_data._selNum = 5;
						pressed = 1;
					}
				}
				else if ((app.joyTrg & 0x4000000L) != 0L)
				{
					if (app.selNum != 1)
					{
						app.selNum = 1;
						shared_data._selNum = 1;
						pressed = 1;
					}
					if (game_q_save_data == 0L)
					{
						pressed = 2;
					}
				}
				// In touch mode, a tap on a new button decides at once.
				if (touch_mode != 0 && pressed == 1)
				{
					pressed = 0;
				}
				if (pressed == 0)
				{
					news_window_release();
					_setSoftLabel(app, 1, string.Empty);
					app.sftKeyChg2 = -1;
					app.sftKeyNum2 = 0;
					_setSoftLabel(app, 0, string.Empty);
					app.sftKeyChg = -1;
					app.sftKeyNum = 0;
					app.joy_wait = 2L;
					app.continue_flg = 0;
					app.con_mst_flg = 0;
					app.worpFlg = 0;
					app.efe_draw_flg = 0;
					// If the chosen item first needs the agreement, the choice waits in
					// selNumMemEula while phase 112 runs.
					if (isChangeEulaQuestion(app, app.selNum))
					{
						selNumMemEula = app.selNum;
						app.gamPha = 112;
						snd_req_sub(app, KEY_DIR_10, 1);
					}
					else
					{
						bool playSe = true;
						// For Continue, the decide sound is skipped when interstitial_req_chk
						// returns true.
						if (app.selNum == 1 && interstitial_req_chk(app))
						{
							playSe = false;
						}
						if (playSe)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
						}
						changeNextPhasePhaTit(app, app.selNum, true);
					}
				}
				else if (pressed == 1)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
				}
				menuHandled = true;
			}
			if (!menuHandled)
			{
				// Help/contact goes to phase 106 and the social page to phase 100, either by
				// trigger bit 0x1000000 or 0x2000000, or by select on selNum 6 or 7.
				if (app.fade_cnt == 0 && app.gamPha == 7)
				{
					if ((app.joyTrg & 0x1000000L) != 0L || (app.selNum == 6 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
					{
						snd_req_sub(app, KEY_DIR_10, 1);
						app.gamPha = 106;
					}
					else if ((app.joyTrg & 0x2000000L) != 0L || (app.selNum == 7 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && daily_bonus_flg == 0))
					{
						snd_req_sub(app, KEY_DIR_10, 1);
						app.gamPha = 100;
					}
				}
				// A positive fade_cnt fades in from dark. A negative one counts up from -5 to 0
				// while fading out, at 255*(5+fade_cnt)/5, and is then set to 9999.
				if (app.fade_cnt != 0)
				{
					if (app.fade_cnt > 0)
					{
						str_canvas_flush();
						fillRectRGB(0, 0, 960, 640, 0 | ((255 * app.fade_cnt / 5 & 0xFF) << KEY_DIR_10), 0, 1);
						app.fade_cnt--;
					}
					else
					{
						str_canvas_flush();
						fillRectRGB(0, 0, 960, 640, 0 | ((255 * (5 + app.fade_cnt) / 5 & 0xFF) << KEY_DIR_10), 0, 1);
						app.fade_cnt++;
						if (app.fade_cnt == 0)
						{
							app.fade_cnt = 9999;
						}
					}
				}
			}
			// While a title sub-menu is closing, its background animation runs here.
			if (app.menu_act_time != 0)
			{
				title_menu_back(app);
				title_menu_back_end(app);
			}
			break;
		}
		// Difficulty choice, using the same direct-button rules as the title menu.
		case 57:
			bgm_req(app, 0);
			app.selNum = icade_key_csr_get(app.selNum);
			__setColor(app, 786487);
			draw_title(app);
			if (japan)
			{
				draw_ptn_key_sub(app, "ＥＡＳＹ", KEY_DIR_16, 385, 202, 72, 14, 0, app.selNum, 0);
				draw_ptn_key_sub(app, "ＮＯＲＭＡＬ", 255, 385, 202, 72, KEY_DIR_1, 1, app.selNum, 0);
				draw_ptn_key_sub(app, "ＨＡＲＤ", 480, 385, 202, 72, KEY_DIR_2, 2, app.selNum, 0);
				draw_ptn_key_sub(app, "ＫＩＬＬ", 705, 385, 202, 72, KEY_DIR_3, 3, app.selNum, 0);
			}
			else
			{
				draw_ptn_key_sub(app, "Easy", KEY_DIR_16, 385, 202, 72, 14, 0, app.selNum, 0);
				draw_ptn_key_sub(app, "Normal", 255, 385, 202, 72, KEY_DIR_1, 1, app.selNum, 0);
				draw_ptn_key_sub(app, "Hard", 480, 385, 202, 72, KEY_DIR_2, 2, app.selNum, 0);
				draw_ptn_key_sub(app, "Expert", 705, 385, 202, 72, KEY_DIR_3, 3, app.selNum, 0);
			}
			fillRectRGB(-screen_ofx, 480 + screen_ofy, screen_width, 160, -872415232, -1, 1);
			if (japan)
			{
				__setColor(app, 16774950);
				drawStringCenter("難易度を選択してください。", 480, 490 + screen_ofy);
				__setColor(app, 16777215);
				drawStringCenter("ＥＡＳＹ: 初心者向けで、敵が弱めです。", 480, 520 + screen_ofy);
				drawStringCenter("ＮＯＲＭＡＬ: 敵の強さがバランス良く設定されています。", 480, 550 + screen_ofy);
				__setColor(app, 16746649);
				drawStringCenter("ＨＡＲＤ: 敵が強く、獲得経験値などが少し高めです。", 480, 580 + screen_ofy);
				__setColor(app, 16724804);
				drawStringCenter("ＫＩＬＬ: 命の保障はありませんが、獲得経験値などは高いです。", 480, 610 + screen_ofy);
			}
			else
			{
				__setColor(app, 16774950);
				drawStringCenter("Select a difficulty.", 480, 490 + screen_ofy);
				__setColor(app, 16777215);
				drawStringCenter("Easy: This mode is for players new to the RPG genre.", 480, 520 + screen_ofy);
				drawStringCenter("Normal: This mode provides a good balance and challenge.", 480, 550 + screen_ofy);
				__setColor(app, 16746649);
				drawStringCenter("Hard: This mode increases enemy strength, but also the rewards.", 480, 580 + screen_ofy);
				__setColor(app, 16724804);
				drawStringCenter("Expert: This mode is not for the faint of heart and the rewards are great.", 480, 610 + screen_ofy);
			}
			if ((app.joyTrg & 0x3C000L) != 0L)
			{
				int moved = 0;
				if ((app.joyTrg & _KEY_DIR_0) != 0L)
				{
					if (app.selNum != 0)
					{
						app.selNum = 0;
						shared_data._selNum = 0;
						moved = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_1) != 0L)
				{
					if (app.selNum != 1)
					{
						app.selNum = 1;
						shared_data._selNum = 1;
						moved = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_2) != 0L)
				{
					if (app.selNum != 2)
					{
						app.selNum = 2;
						shared_data._selNum = 2;
						moved = 1;
					}
				}
				else if ((app.joyTrg & _KEY_DIR_3) != 0L && app.selNum != 3)
				{
					app.selNum = 3;
					shared_data._selNum = 3;
					moved = 1;
				}
				if (touch_mode != 0 && moved == 1)
				{
					moved = 0;
				}
				// On a decision the title images are freed and game data is initialised. The
				// level, 0 to 3, is stored in scr_flg[140] and sys_save[KEY_DIR_11], saved and
				// sent to analytics. Map loading then starts in phase 11.
				if (moved == 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					snd_stop(app, 0);
					image_delete(app, 1);
					app.sync_time = KEY_DIR_ALL;
					image_delete(app, 2);
					image_delete(app, 9);
					image_delete(app, 3);
					image_delete(app, 10);
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					game_data_init(app);
					app.scr_flg[140] = (sbyte)app.selNum;
					app.sys_save[KEY_DIR_11] = app.scr_flg[140];
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					analytics_gameLV_change(app, app.selNum, 0, 0);
					app.map_name_idx = app.scr_hensu[260];
					app.map_name_cancel = 0;
					app.battle_flg = false;
					app.jskl_set_flg = false;
					app.sftKeyChg = 0;
					app.gamPha = 11;
					app.genCnt = 0;
					app.genFlg = 0;
					app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[1058]);
					app.startGameTime = currentTimeMillis();
					app.suspendTime = 0L;
					msg_rireki_init(app);
				}
				else if (moved == 1)
				{
					snd_req_sub(app, KEY_DIR_9, 1);
				}
			}
			else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.gamPha = 6;
				app.sftKeyChg = 0;
			}
			cock_waku_draw(app, 0);
			break;
		// Prologue. Holding select makes genCnt advance by 8 per frame instead of 1.
		case 42:
			app.gamPha = KEY_DIR_29;
			app.proPha = 1;
			goto case 43;
		case 43:
		{
			// draw_pos_bai_flg is turned off while drawing and restored at the end.
			int savedBai = draw_pos_bai_flg;
			draw_pos_bai_flg = 0;
			__setColor(app, 788026);
			_fillRect(0, 0, 960, 640);
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			if ((app.joy & _KEY_DIR_SELECT) != 0L || (app.joyPad & _KEY_DIR_SELECT) != 0L)
			{
				app.genCnt += 8;
			}
			else
			{
				app.genCnt++;
			}
			switch (app.proPha)
			{
			default:
				if (app.proPha != 0)
				{
					break;
				}
				bgm_req(app, 9);
				app.proPha = 5;
				app.pro_fill_ht = KEY_DIR_26;
				efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
				goto case 5;
			case 5:
				SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				disp_efe_ctrl(app);
				if ((app.efe_draw_flg & 0x80) != 0)
				{
					app.genCnt = 0;
					app.pro_str_idx = -9;
					app.proPha = 6;
				}
				else
				{
					efe_draw(app);
				}
				break;
			case 6:
				SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				setClipPush();
				setClip(0, 115, 960, 429);
				// One line per KEY_DIR_12 frames: pro_str_idx starts at -9 and rises when genCnt
				// reaches (pro_str_idx+10)*KEY_DIR_12, so at genCnt KEY_DIR_12 it becomes -8. Up
				// to 9 rows are drawn inside the clip, and the offset genCnt%KEY_DIR_12 scrolls
				// them smoothly.
				if (app.genCnt >= (app.pro_str_idx + 10) * KEY_DIR_12)
				{
					app.pro_str_idx++;
				}
				for (int i = 0; i < 9; i++)
				{
					if (i + app.pro_str_idx >= 0 && i + app.pro_str_idx < prologue2_str.Length)
					{
						// Column 0 goes through int.Parse and then indexes col_tbl, so it must be
						// a decimal number within that table.
						int colorIdx = int.Parse(prologue2_str[i + app.pro_str_idx][0]);
						__setColor(app, col_tbl[colorIdx]);
						drawString_sub(app, prologue2_str[i + app.pro_str_idx][1], 480, (USER_KEY_BUTTON_MAX + i * KEY_DIR_12 - app.genCnt % KEY_DIR_12) * 2, 1);
					}
				}
				setClipPop();
				// The scroll ends once the last line has passed, after (lines+8)*KEY_DIR_12 +
				// KEY_DIR_16 frames.
				if (app.genCnt > (prologue2_str.Length + 8) * KEY_DIR_12 + KEY_DIR_16)
				{
					app.proPha = 7;
					efe_set(app, 14, 10, 0, 0, 0);
				}
				break;
			case 7:
				SprReqSubF(shared_data.all_img[1], -88, -64, -1, -1, -1, -1, 0, 0, 1136f / Iget_image_width(1), 768f / Iget_image_height(1), 0, -1, 0, 100, 100);
				disp_efe_ctrl(app);
				if ((app.efe_draw_flg & 0x80) != 0)
				{
					__setColor(app, 0);
					_fillRect(0, 0, 960, 640);
					image_delete(app, 1);
					// scr_hensu[99] at 0 leads to the credits. Otherwise the flow goes straight to
					// the clear-data save screen, with clr_save_flg and sys_save[KEY_DIR_5] set.
					if (app.scr_hensu[99] == 0)
					{
						app.gamPha = KEY_DIR_30;
						app.credit_idx = 0;
						app.sftKeyChg = KEY_DIR_4;
						app.sftKeyChg2 = 0;
					}
					else
					{
						app.gamPha = KEY_DIR_10;
						app.clr_save_flg = 1;
						app.title_jump = 1;
						clear_save_make(app);
						app.sys_save[KEY_DIR_5] = 1;
						data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						app.sftKeyChg = 9;
					}
					app.efe_draw_flg = 0;
					snd_stop(app, 0);
					app.sftKeyChg = 0;
				}
				else
				{
					efe_draw(app);
				}
				break;
			case 8:
				__setColor(app, 0);
				_fillRect(0, 0, 960, 640);
				image_delete(app, 1);
				app.gamPha = 11;
				app.efe_draw_flg = 0;
				snd_stop(app, 0);
				app.sftKeyChg = 0;
				break;
			}
			draw_pos_bai_flg = savedBai;
			break;
		}
		// Two pages of notes about clear data. genCnt must count down to 0 before select is
		// accepted, and after the second page the clear-data save screen opens.
		case 44:
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			msg_window_draw2(app, -screen_ofx, -screen_ofy, 0, screen_height);
			setFont(0, KEY_DIR_10);
			__setColor(app, 16777215);
			if (app.credit_idx == 0)
			{
				if (japan)
				{
					drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。", 480, 160);
					drawStringCenter("「◆」マークのついたセーブデータをロードすると、", 480, 190);
					drawStringCenter("ラストボスイベント直前の状態から始まります。", 480, 220);
					drawStringCenter("ラストボスイベント中に出てくる選択肢で「エウリュビアを信じる」を", 480, 250);
					drawStringCenter("選択すると新しいストーリーが始まります。", 480, 280);
					__setColor(app, 65535);
					drawStringCenter("■■■新しいストーリーでの追加要素■■■", 480, 340);
					__setColor(app, 16777215);
					drawStringCenter("闘技場の交換所に新たな交換アイテムの追加", 480, 400);
					drawStringCenter("ストーリーを進めてゆくことにより特殊な町が開放", 480, 430);
					drawStringCenter("特殊な町に特殊な闘技場などやりこみ施設が開放", 480, 460);
					drawStringCenter("　", 480, 430);
					drawStringCenter(" ", 480, 460);
					drawStringCenter(" ", 480, 490);
					drawStringCenter(" ", 480, 520);
				}
				else
				{
					drawStringCenter("Saving the Clear Data will cause a ◆ mark to appear", 480, 160);
					drawStringCenter("next to the Save Data. Loading this Save Data will", 480, 190);
					drawStringCenter("allow for a new ending!", 480, 220);
					drawStringCenter("By selecting ”We trust you!” during the last boss event", 480, 250);
					drawStringCenter("scene, a new chapter will be opened in the story.", 480, 280);
					__setColor(app, 65535);
					drawStringCenter("■■■Extra Game Content■■■", 480, 340);
					__setColor(app, 16777215);
					drawStringCenter("New items have been added to the battle arena exchange!", 480, 400);
					drawStringCenter("In addition, another town has been opened with a special", 480, 430);
					drawStringCenter("battle arena and other facilities!", 480, 460);
					drawStringCenter("　", 480, 430);
					drawStringCenter(" ", 480, 460);
					drawStringCenter(" ", 480, 490);
					drawStringCenter(" ", 480, 520);
				}
			}
			else if (japan)
			{
				__setColor(app, 16776960);
				drawStringCenter("クリアデータをセーブする際の注意事項", 480, 100);
				__setColor(app, 16777215);
				drawStringCenter("新しいストーリーを進めていくと", 480, 160);
				drawStringCenter("ノーマルエンディングを見る機会がなくなってしまいます。", 480, 190);
				drawStringCenter("ノーマルエンディングはキャラ別５人分とノーマルエンディングが", 480, 220);
				drawStringCenter("用意されておりますので、クリアデータをセーブする際は ", 480, 250);
				drawStringCenter("クリア前のセーブデータを別スロットに残しつつ", 480, 280);
				drawStringCenter("クリアデータをセーブすることをお勧めします。 ", 480, 310);
				drawStringCenter("それではクリアデータをセーブする画面へ移行します。", 480, 400);
				drawStringCenter(" ", 480, 580);
			}
			else
			{
				__setColor(app, 16776960);
				drawStringCenter("A Caution when Saving Clear Data:", 480, 100);
				__setColor(app, 16777215);
				drawStringCenter("Upon proceeding to the new chapter, the various normal endings", 480, 160);
				drawStringCenter("will no longer be able to be viewed if saved to the current file.", 480, 190);
				drawStringCenter("There are a total of 6 normal endings, 5 being character-specific.", 480, 220);
				drawStringCenter("Therefore, it is recommended when saving the Clear Data to", 480, 250);
				drawStringCenter("select a different file to save to.", 480, 280);
				drawStringCenter(string.Empty, 480, 310);
				drawStringCenter("Clear Data will be saved on the next page.", 480, 400);
				drawStringCenter(" ", 480, 580);
			}
			draw_ptn(app, 225, 894 + screen_ofx, 480 + screen_ofy + 104 - KEY_DIR_SC_UP + app.sysTim / 4 % 5);
			sys_key_req(10, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			if (app.genCnt > 0)
			{
				app.genCnt--;
			}
			else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.credit_idx++;
				if (app.credit_idx == 2)
				{
					app.gamPha = KEY_DIR_10;
					app.clr_save_flg = 1;
					app.title_jump = 1;
					clear_save_make(app);
					app.sys_save[KEY_DIR_5] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
					app.sftKeyChg = 9;
				}
			}
			break;
		case 20:
			menu_load_init(app);
			goto case 21;
		case 21:
			draw_title(app);
			menu_load_ctrl(app);
			// The load screen is drawn only if gamPha is still KEY_DIR_7 after menu_load_ctrl, so
			// a phase change made there skips drawing for this frame.
			if (app.gamPha == KEY_DIR_7)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_load_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 24:
			menu_save_init(app);
			goto case 25;
		case 25:
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			menu_save_ctrl(app);
			// The same rule applies to the save screen, with KEY_DIR_11.
			if (app.gamPha == KEY_DIR_11)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_save_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		// Map load start: frees map, battle and voice images and the listed slots, clears all
		// input state, runs the garbage collector around the finalizers, and starts get_res_mode 2
		// with coroutine 1.
		case 11:
			ctl_img_free(app);
			btl_chr_img_init(app);
			btl_voi_all_release();
			map_chr_img_free(app);
			image_delete(app, KEY_DIR_ANA_ALL);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, KEY_DIR_MAX);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			// Continuing without scr_flg[60] sets efe_wait_pha to 2 and clears worpWalk.
			if (app.continue_flg != 0 && app.scr_flg[60] == 0)
			{
				app.worpWalk = 0;
				app.efe_wait_pha = 2;
			}
			app.get_res_mode = 2;
			app.get_res_mode_idx = 0;
			app.draw_gage_len = 0;
			app.gamPha = KEY_DIR_SC_UP;
			app.sftKeyChg = 0;
			app.bk_sftKeyChg = (app.bk_sftKeyChg2 = -1);
			app.niku_reset_cancel_flg = 0;
			shared_data.key_spr_not_draw = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.game_load_flg = 0;
			layer_zoom[1] = 1f;
			GSYS.res_unload_req_flg = 1;
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			key_buf_clear();
			app.joyPad = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joyNowTrg = (app.joy_mem = (app.joy_wait = 0L))))))));
			app.joy = 0L;
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 960, 640);
			coroutine_make_flg = 1;
			// A map banner is requested unless scr_flg[178] or the one-shot
			// game_load_admob_cancel_flg is set.
			if (app.scr_flg[178] == 0 && game_load_admob_cancel_flg == 0 && ad_banner_request(app, 0, 1, 1) != 0)
			{
				map_ad_banner_show_flg = 1;
			}
			game_load_admob_cancel_flg = 0;
			break;
		// Waits until the loading coroutine has finished and no request is pending. It then enters
		// the map with cel_move_cnt 4 and the 15-pixel corner-slide table from nuru_chk_tbl_make.
		case 12:
			layer_zoom[1] = 1f;
			if (app.scr_flg[101] == 2)
			{
				__setColor(app, 16777215);
			}
			else
			{
				__setColor(app, 0);
			}
			_fillRect(0, 0, 960, 640);
			if (app.scr_flg[101] == 0)
			{
				draw_now_loading(app, app.sysTim, icade_col_par_get());
			}
			if (coroutine_pha == 0 && coroutine_make_flg == 0)
			{
				GSYS.route_ctrl_init(1);
				zoom_tx = (zoom_ty = -1);
				app.gamPha = KEY_DIR_SC_DN;
				app.scr_flg[KEY_DIR_14] = KEY_DIR_2;
				app.scr_flg[63] = 0;
				app.now_loading_type = 0;
				cel_move_cnt = 4;
				nuru_chk_tbl = nuru_chk_tbl_base;
				map_bgm_req_set(app);
				wep_work_err_chk(app);
				ad_banner_request_cancel = 1;
				if (app.map_warp_fade_in_req != 0)
				{
					app.map_warp_fade_in_req = 0;
					efe_set(app, KEY_DIR_SC_DN, 10, 0, 0, 0);
				}
				key_buf_clear();
				app.joyPad = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joyNowTrg = (app.joy_mem = (app.joy_wait = 0L))))))));
				app.joy = 0L;
			}
			shared_data.sys_window_flg = KEY_DIR_2;
			break;
		// Battle start: btl_admob_cnt 0 preloads an interstitial, 2 requests a banner, and any
		// other value shows nothing.
		case 32:
			btl_ad_show_type = 0;
			if (app.btl_admob_cnt == 0)
			{
				btl_ad_show_type = 2;
			}
			else if (app.btl_admob_cnt == 2)
			{
				btl_ad_show_type = 1;
			}
			if (btl_ad_show_type == 1)
			{
				ad_banner_request(app, 0, 1, 0);
			}
			else if (btl_ad_show_type == 2)
			{
				interstitial_load_request(app, 0, 1);
			}
			btl_ad_banner_show_flg = 0;
			snow_dat_reset(app);
			pha_btl_ini(app);
			GSYS.route_ctrl_init(1);
			zoom_tx = (zoom_ty = -1);
			ply_next_pos_init(app);
			btl_snow_stop(app);
			break;
		case 49:
			pha_btl_retry_ini(app);
			break;
		case 33:
			pha_btl_ini_map(app);
			break;
		case 52:
			pha_btl_ini_map2(app);
			break;
		// Moves ply_fbx_load_idx to the next slot of scr_hensu[1050..] that is not -1, at least
		// one step per frame. At 6, battle setup continues in phase 76 and the index goes back to
		// 0.
		case 75:
			GSYS.game_btl_flg = true;
			char_font_set(app, KEY_DIR_2);
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			draw_now_loading(app, app.sysTim, icade_col_par_get());
			do
			{
				app.ply_fbx_load_idx++;
			}
			while (app.scr_hensu[1050 + app.ply_fbx_load_idx] == -1 && app.ply_fbx_load_idx < 6);
			if (app.ply_fbx_load_idx >= 6)
			{
				app.gamPha = 76;
				app.ply_fbx_load_idx = 0;
			}
			break;
		case 76:
			pha_btl_ini2(app);
			break;
		case 77:
			pha_btl_ini3(app);
			break;
		case 34:
			GSYS.set_fps(Glb.Def.BFPS);
			pha_btl(app);
			break;
		// Map phase. sync_time starts at KEY_DIR_ALL. It drops to 90 when a menu is open or cptDrw
		// has bits of 5128, and to 60 while the script is locked or a message is waiting.
		case 13:
			player_move_flg = 0;
			shared_data.sys_window_flg |= KEY_DIR_2;
			app.sync_time = KEY_DIR_ALL;
			// History view: -521 is ~0x208, so those cptDrw bits are cleared while an effect runs,
			// unless mov_next_flg is set.
			if (app.rireki_disp_flg != 0)
			{
				app.cptDrw |= app.msgFlg;
				if ((app.efe_draw_flg & 0x7F) == 2 || (app.efe_draw_flg & 0x7F) == 3 || (app.efe_draw_flg & 0x7F) == 1 || (shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX))
				{
					if (!app.mov_next_flg)
					{
						app.cptDrw &= -521;
					}
				}
				if (app.scr_msg_wait == 2)
				{
					if (app.uin_cnt > 0)
					{
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4)
				{
					cptDraw_clr(app, app.bup_not_clr);
				}
			}
			else
			{
				// Route movement runs only when the script is unlocked, no message is waiting, no
				// effect is running (or one has finished, bit 0x80) and no menu is open. Otherwise
				// the route and the next position are reset.
				if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0) && app.mnuFlg == 0)
				{
					GSYS.route_ctrl_exec();
					if (app.sys_save[KEY_DIR_17] == 0)
					{
						app.key_pad_chg_draw = 1;
					}
					if (app.heal_auto_pha != 0)
					{
						GSYS.route_ctrl_init(1);
						ply_next_pos_init(app);
						zoom_tx = (zoom_ty = -1);
					}
				}
				else
				{
					GSYS.route_ctrl_init(1);
					ply_next_pos_init(app);
				}
				run_scr(app);
				// A load started by the script ends the frame before paint_scr.
				if (app.game_load_flg != 0)
				{
					app.game_load_flg = 0;
					break;
				}
				if (app.mnuFlg != 0 || (app.cptDrw & 5128) != 0)
				{
					app.sync_time = 90;
				}
				else if (Scr_lock_chk(app) || app.scr_msg_wait != 0)
				{
					app.sync_time = 60;
				}
			}
			paint_scr(app);
			game_end_chk(app);
			// cock_half_wait counts idle frames up to KEY_DIR_26; any movement input or pending
			// destination resets it to 0.
			if (player_move_flg == 0 && shared_data.key_deg == -1 && !icade_move_key_on())
			{
				if (app.cock_half_wait < KEY_DIR_26)
				{
					app.cock_half_wait++;
				}
			}
			else if (shared_data.key_deg != -1 || icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0)
			{
				app.cock_half_wait = 0;
			}
			break;
		case 47:
			GSYS.set_fps(Glb.Def.FPS);
			pha_btl_end_ini(app);
			break;
		case 37:
			pha_btl_end(app);
			break;
		// Return from battle: the loading screen shows for genCnt frames first. Then map images
		// and fonts are restored (font KEY_DIR_18 for map type 2 or lower), and pending purchase
		// points are added.
		case 71:
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			if (app.genCnt > 0)
			{
				app.genCnt--;
				draw_now_loading(app, app.sysTim, icade_col_par_get());
				break;
			}
			if (btl_ad_show_type == 1)
			{
				ad_banner_request(app, 0, 0, 0);
			}
			btl_ad_show_type = 0;
			map_chr_img_set(app, app.scr_hensu[299]);
			if (app.map_op_del_flg)
			{
				if (app.scr_hensu[299] <= 2)
				{
					char_font_set(app, KEY_DIR_18);
				}
				else
				{
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				app.map_op_del_flg = false;
				btl_snow_restart(app);
			}
			if (app.scr_hensu[261] == 2)
			{
				app.scr_hensu[261] = 0;
				efe_set(app, KEY_DIR_SC_DN, 5, 0, 0, 0);
			}
			app.mnuFlg = 0;
			app.selMnu = 0;
			app.map_rewrite_flg = 1;
			app.gamPha = KEY_DIR_SC_DN;
			app.bk_gamPha = KEY_DIR_SC_DN;
			shared_data.sys_window_flg &= -33;
			shared_data.key_spr_not_draw = 0;
			if (app.bk_layer_zoom != 0f)
			{
				layer_zoom[1] = app.bk_layer_zoom;
				app.bk_layer_zoom = 0f;
			}
			key_buf_clear();
			if (app.btl_shouhi_agp_num != 0)
			{
				kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
				kakin_point_update(app);
				app.btl_shouhi_agp_num = 0;
			}
			break;
		case 38:
			app.gamPha = KEY_DIR_25;
			app.genCnt = 0;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			app.q_active = 0;
			app.q_active2 = 0;
			GSYS.set_fps(Glb.Def.FPS);
			goto case 39;
		case 39:
			pha_btl_game_over(app);
			break;
		case 40:
			app.gamPha = KEY_DIR_27;
			app.sftKeyChg2 = 0;
			app.sftKeyChg = 3;
			app.map_name_pha = 0;
			if (all_warp_use_chk(app) == 0)
			{
				app.sftKeyChg2 = 0;
			}
			app.player_max = (sbyte)player_num_get(app);
			app.show_chr = 0;
			app.selCurPos = 0;
			world_map_show_init(app);
			shared_data.key_spr_not_draw = 1;
			app.selEqu = 0;
			app.genCnt = 0;
			app.selOpt = 0;
			app.selMnu = 0;
			break;
		// World map view: the first soft key starts effect 14 and sets the phase to return to. A
		// negative efe_end_next_pha marks the switch and resets the menu cursors.
		case 41:
			app.sync_time = 90;
			for (int i = 0; i < app.eveChrCnt; i++)
			{
				if (app.gchr_flg[i] != 0 && (app.gchr_flg[i] & KEY_DIR_SHARP) == 0)
				{
					gchr_cnt_ctrl(app, i);
				}
			}
			paint_scr(app);
			world_map_show(app);
			cock_waku_draw(app, 0);
			if (app.efe_draw_flg == 0)
			{
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					efe_set(app, 14, 5, 0, 0, 0);
					app.efe_end_next_pha = (short)app.bk_gamPha;
					app.sync_time = KEY_DIR_ALL;
				}
			}
			else
			{
				disp_efe_ctrl(app);
				if (app.efe_end_next_pha < 0)
				{
					image_delete(app, 1);
					shared_data.key_spr_not_draw = 0;
					app.sftKeyChg = 2;
					app.sftKeyChg2 = 5;
					app.selEqu = 0;
					app.genCnt = 0;
					app.selOpt = 0;
					app.selMnu = 0;
					app.selSys = 0;
					app.selGrp = 0;
				}
				if ((app.efe_draw_flg & 0x80) != 0)
				{
					if ((app.efe_draw_flg & 0x7F) == KEY_DIR_SC_DN)
					{
						app.efe_draw_flg = 0;
					}
				}
				else
				{
					efe_draw(app);
				}
			}
			break;
		case 58:
			icade_config_init(app);
			app.gamPha = 59;
			goto case 59;
		case 59:
		{
			int savedBai = draw_pos_bai_flg;
			draw_pos_bai_flg = 0;
			icade_config_ctrl(app);
			draw_pos_bai_flg = savedBai;
			break;
		}
		case 14:
			menu_help_init(app);
			goto case 18;
		case 18:
			draw_title(app);
			menu_help_ctrl(app);
			// Drawn only if gamPha is still KEY_DIR_4 after menu_help_ctrl.
			if (app.gamPha == KEY_DIR_4)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					menu_help_draw(app);
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 17:
			menu_option_init(app);
			goto case 19;
		case 19:
			draw_title(app);
			// sub_menu_flg 0 runs the option menu and 1 the settings menu; any other value only
			// draws the title.
			if (app.sub_menu_flg == 0)
			{
				menu_option_ctrl(app);
			}
			else if (app.sub_menu_flg == 1)
			{
				menu_setting_ctrl(app);
			}
			if (app.gamPha == KEY_DIR_5)
			{
				title_menu_back(app);
				if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
				{
					if (app.sub_menu_flg == 0)
					{
						menu_option_draw(app);
					}
					else if (app.sub_menu_flg == 1)
					{
						menu_setting_draw(app);
					}
				}
				title_menu_back_end(app);
				if (app.title_jump != 0)
				{
					cock_waku_draw(app, 0);
				}
			}
			break;
		case 80:
			app.selGrp = 5;
			app.selSys = 1;
			app.sftKeyChg = 4;
			app.sftKeyChg2 = 0;
			app.gamPha = 81;
			goto case 81;
		case 81:
			draw_title(app);
			kakin_chk_ctrl(app);
			if (app.gamPha == 81)
			{
				kakin_menu_draw(app, 0);
				cock_waku_draw(app, 0);
			}
			break;
		// Credits start: the timer is set to -6, image indices to 0, the BGM is stopped, and the
		// phase becomes KEY_DIR_30.
		case 50:
			app.gamPha = KEY_DIR_30;
			app.sftKeyChg = KEY_DIR_4;
			app.sftKeyChg2 = 0;
			app.credit_timer = -6;
			app.credit_img_idx = 0;
			app.credit_img_idx2 = 0;
			app.credit_idx = 0;
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
			bgm_stop(app);
			app.genCnt = KEY_DIR_16;
			break;
		default:
			break;
		}
		// This post-switch work runs on every frame that reached the phase switch.
		ctrlNotifySaveNow(app);
		ctrlThanksDialog(app);
		pad_chg_chk(app);
		if (back_draw_cnt > 0)
		{
			__setColor(app, 0);
			_fillRect(0, 0, 960, 640);
		}
		// efe_end_next_pha at -1 lasts for one frame: the phases read it as negative, and it is
		// cleared here.
		if (app.efe_end_next_pha == -1)
		{
			app.efe_end_next_pha = 0;
		}
		// When soft_all_chg_chk returns nonzero, both labels show sftKeyTbl[0] before any pending
		// request is applied.
		if (soft_all_chg_chk(app) != 0)
		{
			_setSoftLabel(app, 1, sftKeyTbl[0]);
			_setSoftLabel(app, 0, sftKeyTbl[0]);
		}
		// sftKeyChg and sftKeyChg2 are one-frame requests, with -1 meaning none. A label changes
		// only when it differs from the current one, and the request is then cleared. During a
		// battle tutorial, label 6 on the second key becomes 0.
		if (app.sftKeyChg != -1)
		{
			if (app.sftKeyNum != app.sftKeyChg)
			{
				_setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
				app.sftKeyNum = app.sftKeyChg;
			}
			app.sftKeyChg = -1;
		}
		if (app.sftKeyChg2 != -1)
		{
			if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6)
			{
				app.sftKeyChg2 = 0;
			}
			if (app.sftKeyNum2 != app.sftKeyChg2)
			{
				_setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
				app.sftKeyNum2 = app.sftKeyChg2;
			}
			app.sftKeyChg2 = -1;
		}
		if (app.keep_data_chk_start != 0)
		{
			ijyou_soubi_chk(app);
		}
		execImgCtrl();
	}
}
