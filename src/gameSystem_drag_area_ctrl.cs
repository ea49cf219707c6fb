/*
 * Turns key, tilt and touch input into per-frame key bitmasks and drag results. key_ctrl builds
 * soft-label flags and gathers analog, sensor and buffered key input, then passes them through
 * _key_set and _key_make. Those two derive press and release triggers, merge in the back and menu
 * triggers queued by onKeyEventBack and onKeyEventMenu, and mask input while flip counters or
 * joy_wait are running. The drag routines keep three independent slots (drag_id 0 to 2) in
 * parallel arrays. drag_area_set registers a slot, and drag_ctrl is polled each frame to follow
 * one touch and report a drag, a tap on a grid cell or a flick code. drag_area_reset followed by
 * drag_area_clr drops any registered slot whose reset mark nothing cleared in between.
 */
using UnityEngine;


/**
 スマートデバイス上で色々するのに使うクラスのようです。
*/
public partial class gameSystem {
	/// <summary>
	/// Key bits queued by onKeyEventBack; _key_make ORs them into joyTrg and then zeroes them, so
	/// each queued back event surfaces in one _key_make call only.
	/// </summary>
	long backKeyTrg;
	/// <summary>
	/// Key bits that onKeyEventBack emits when no soft-label, dialog or select case applies; zeroed
	/// once used.
	/// </summary>
	long backKeyChk;
	/// <summary>
	/// Set at the end of every onKeyEventBack call and cleared by every _key_make call.
	/// </summary>
	int backKeyPadFlg;
	/// <summary>
	/// Becomes 1 for a _key_make call in which backKeyTrg was nonzero and backKeyPadFlg was set,
	/// and 0 otherwise.
	/// </summary>
	int backKeyOnFlg;
	/// <summary>
	/// Copied from shared_data.menuKeyChk by onKeyEventMenu, then merged into joyTrg and cleared by
	/// the next _key_make.
	/// </summary>
	long menuKeyTrg;

	/// <summary>
	/// Indexed by touch number rather than drag_id; drag_ctrl tests these against a slot's primary
	/// area to decide whether a touch belongs to that slot.
	/// </summary>
	private int[] first_touch_pos_x = new int[3];
	private int[] first_touch_pos_y = new int[3];
	/// <summary>
	/// The arrays from here on are indexed by drag_id; drag_ctrl and the button checks do nothing
	/// for a slot whose drag_set_flg is 0.
	/// </summary>
	private int[] drag_set_flg = new int[3];
	/// <summary>
	/// Primary hit rectangle, with its position already shifted by screen_ofx and screen_ofy.
	/// </summary>
	private int[] drag_area_x = new int[3];
	private int[] drag_area_y = new int[3];
	private int[] drag_area_wh = new int[3];
	private int[] drag_area_ht = new int[3];
	/// <summary>
	/// Second rectangle with the same shift; drag_ctrl keeps a touch it is already tracking while
	/// its current position lies inside it.
	/// </summary>
	private int[] drag_area_x2 = new int[3];
	private int[] drag_area_y2 = new int[3];
	private int[] drag_area_wh2 = new int[3];
	private int[] drag_area_ht2 = new int[3];
	/// <summary>
	/// Where the tracked touch began, or -1 when no drag is running; drag_ctrl_start_pos_set may
	/// shift it.
	/// </summary>
	private int[] drag_start_x = new int[3];
	private int[] drag_start_y = new int[3];
	/// <summary>
	/// Index (0 to 2) of the touch the slot follows, or -1 when it follows none.
	/// </summary>
	private int[] drag_idx = new int[3];
	/// <summary>
	/// 0 until the touch moves far enough to count as a drag, 1 after that until release.
	/// </summary>
	private int[] drag_mode = new int[3];
	/// <summary>
	/// Frames the current touch has been tracked, capped at 100 and compared with flick_time on
	/// release.
	/// </summary>
	private int[] drag_time = new int[3];
	/// <summary>
	/// Grid of key cells tested on release: max is the cell count, xlen the cells per row, addx and
	/// addy the pitch, width and height the cell size, ofx and ofy the grid origin relative to the
	/// primary area.
	/// </summary>
	private int[] drag_key_area_max = new int[3];
	private int[] drag_key_area_xlen = new int[3];
	private int[] drag_key_area_addx = new int[3];
	private int[] drag_key_area_addy = new int[3];
	private int[] drag_key_area_width = new int[3];
	private int[] drag_key_area_height = new int[3];
	private int[] drag_key_area_ofx = new int[3];
	private int[] drag_key_area_ofy = new int[3];
	/// <summary>
	/// 1 from drag_area_reset until drag_area_set_sub or drag_ctrl zeroes it; drag_area_clr wipes
	/// registered slots where it is still 1.
	/// </summary>
	private int[] drag_reset_flg = new int[3];
	/// <summary>
	/// Last position of the tracked touch, kept after release so drag_ctrl can report where the
	/// touch ended.
	/// </summary>
	private int[] drag_end_x = new int[3];
	private int[] drag_end_y = new int[3];
	/// <summary>
	/// Number of drag_ctrl calls to skip before processing; 5 after init or clear.
	/// </summary>
	private int[] drag_wait = new int[3];
	/// <summary>
	/// Absolute forced offset from drag_ctrl_start_pos_set, subtracted from flick distances on
	/// release.
	/// </summary>
	private int[] drag_sub_dist_x = new int[3];
	private int[] drag_sub_dist_y = new int[3];
	/// <summary>
	/// Button-list state per slot, set by drag_button_init; nonzero speed or hosei values mean the
	/// list is still moving.
	/// </summary>
	private int[] drag_btn_mode = new int[3];
	private int[] drag_btn_stat = new int[3];
	private int[] drag_btn_width = new int[3];
	private int[] drag_btn_height = new int[3];
	private int[] drag_btn_list_all_num = new int[3];
	private int[] drag_btn_retu = new int[3];
	private int[] drag_btn_gyo = new int[3];
	private int[] drag_btn_idx = new int[3];
	private int[] drag_btn_add_idx = new int[3];
	private int[] drag_btn_spdx = new int[3];
	private int[] drag_btn_spdy = new int[3];
	private int[] drag_btn_addx = new int[3];
	private int[] drag_btn_addy = new int[3];
	private int[] drag_btn_hoseix = new int[3];
	private int[] drag_btn_hoseiy = new int[3];
	private int[] drag_btn_hosei_addx = new int[3];
	private int[] drag_btn_hosei_addy = new int[3];
	private int[] drag_btn_add_posx = new int[3];
	private int[] drag_btn_add_posy = new int[3];

	/**
	 全体のキーに対する処理を行います。
	 「sys_key_buff_idx_chg」、「sys_katamui_sensor_ctrl」、「sys_key_ctrl」を呼出して処理させます。
	*/
	private void key_ctrl() {
		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
		// Both soft-label flag pairs are zeroed every frame and rebuilt from the labels now shown.
		gameLibWork.menu_return[0] = (sbyte)(gameLibWork.menu_return[1] = 0);
		gameLibWork.menu_end[0] = (sbyte)(gameLibWork.menu_end[1] = 0);
		if (gameLibWork.soft_label[0] != null) {
			// On the left label "やめる" also counts as return; the right label matches only "戻る" and
			// "BACK".
			if (gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる") {
				gameLibWork.menu_return[0] = 1;
			}
			if (gameLibWork.soft_label[0] == "終了") {
				gameLibWork.menu_end[0] = 1;
			}
			if (gameLibWork.soft_label[0] == "BACK") {
				gameLibWork.menu_return[0] = 1;
			}
			if (gameLibWork.soft_label[0] == "EXIT") {
				gameLibWork.menu_end[0] = 1;
			}
		}
		if (gameLibWork.soft_label[1] != null) {
			if (gameLibWork.soft_label[1] == "戻る") {
				gameLibWork.menu_return[1] = 1;
			}
			if (gameLibWork.soft_label[1] == "終了") {
				gameLibWork.menu_end[1] = 1;
			}
			if (gameLibWork.soft_label[1] == "BACK") {
				gameLibWork.menu_return[1] = 1;
			}
			if (gameLibWork.soft_label[1] == "EXIT") {
				gameLibWork.menu_end[1] = 1;
			}
		}
		// Order matters: the analog direction is cleared unless requested, the tilt sensor may
		// then set it, and the result becomes the base of gameWork.key.
		int buff_idx = sys_key_buff_idx_chg();
		if (chk_key_req_ana() == 0) {
			shared_data.analog_key_dir_flg = 0L;
		}
		sys_katamui_sensor_ctrl();
		gameWork.key = shared_data.analog_key_dir_flg;
		long up_key;
		long key = sys_key_ctrl(buff_idx, out up_key);
		// A result of -1 cancels all input for this frame, zeroing analog, held and trigger values
		// before they are merged.
		if (key == -1L) {
			shared_data.analog_key_dir_flg = 0L;
			gameWork.key = 0L;
			gameWork.key_trg = 0L;
			gameLibWork.joyTrg = 0L;
			gameLibWork.joyNowTrg = 0L;
			key = 0L;
			up_key = 0L;
		}
		gameWork.key |= key;
		gameWork.up_key = up_key;
		// _key_make reads the joy value that _key_set stores, so the two calls must stay in this
		// order.
		_key_set(gameLibWork, gameWork.key, gameWork.up_key);
		_key_make(gameLibWork);
		gameWork.key_trg = gameLibWork.joyTrg;
		if (shared_data.not_sel_cnt > 0) {
			shared_data.not_sel_cnt--;
		}
		// Holding any DEF_KEY_MOVE bit clears old_key.
		if ((gameLibWork.joy & DEF_KEY_MOVE) != 0L) {
			old_key = 0L;
		}
		// ピンチイン・アウトチェック
		if (pinch_flg != 0) {
		}
	}

	/**
	 キータブルにただ数値を代入しているだけのようです……。
	*/
	public void _key_set(gameSystem.GameLib app, long now_key, long up_key) {
		// The previous joy is kept in joyKeyOld, and up_key becomes joyOffTrg, from which
		// _key_make builds the final trigger.
		app.joyKeyOld = app.joy;
		app.joy = now_key;
		app.joyOffTrg = up_key;
	}


	/**
	 キー情報を取得し、トリガ情報、トリガ（問わず）情報、オフトリガ情報をセットします。
	 戻るキー処理も行います。
	*/
	public void _key_make(gameSystem.GameLib app) {
		long key_now = app.joy;
		// & binds tighter than ^, so this is key_now ^ (joyOld & key_now), the bits pressed now
		// but not last call: now 0110 and old 0011 give 0100.
		app.joyTrg = key_now ^ app.joyOld & key_now;
		long key_trg = app.joyTrg;
		app.joyAdd = key_now | app.joyOld;
		// joyAdd is the union of this and the previous call, and joyAddTrg holds the bits newly
		// set in that union.
		app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;
		backKeyOnFlg = 0;
		// Reads backKeyTrg and backKeyPadFlg before both are cleared below.
		if (backKeyTrg != 0L && backKeyPadFlg != 0) {
			backKeyOnFlg = 1;
		}
		backKeyPadFlg = 0;
		// The press edge is saved in joyNowTrg; from here on joyTrg holds the joyOffTrg bits that
		// are also in joy, plus the queued back and menu bits.
		app.joyNowTrg = app.joyTrg;
		app.joyTrg = app.joyOffTrg & app.joy;
		app.joyTrg = app.joyTrg | backKeyTrg;
		backKeyTrg = 0L;
		app.joyTrg = app.joyTrg | menuKeyTrg;
		menuKeyTrg = 0L;
		app.joyJustTrg = app.joyTrg;
		// While either flip counter is nonzero, every output except joyJustTrg is zeroed and
		// joy_wait is set to 2; once the counters reach 0, the next call drops joy_wait to 1 and
		// still masks, so input returns on the call after that.
		if (gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0) {
			app.joyTrg = 0L;
			app.joy = 0L;
			app.joy_wait = 2L;
			app.joyAdd = 0L;
			app.joyAddTrg = 0L;
			app.joyNowTrg = 0L;
		}
		else if (app.joy_wait > 0L) {
			app.joy_wait -= 1L;
			if (app.joy_wait > 0L) {
				app.joyTrg = 0L;
				app.joy = 0L;
				app.joyAdd = 0L;
				app.joyAddTrg = 0L;
				app.joyNowTrg = 0L;
			}
		}
		// The unmasked values are stored, so a key held through masked calls gives no press edge
		// once masking ends.
		app.joyAddOld = app.joyAdd;
		app.joyOld = key_now;
	}


	/**
	 戻るキーが押されたとき、または戻るタッチされたときに処理を行います。
	 セレクトキーを押したことにしたり、終了確認のダイアログを表示させたりします。
	*/
	public void onKeyEventBack(int mode) {
		// 戻るキー処理
		int no_use_tch = 0;
		// The first matching case wins: left return label, right return label, dialog or select,
		// backKeyChk, then mode 0 handling; each writes into backKeyTrg, which appears in joyTrg
		// on the next _key_make.
		if (gameLibWork.menu_return[0] == 1) {		// 戻る、やめるボタンが出てるならOK
			backKeyTrg |= _KEY_DIR_SOFT1;			// ソフト１キーを発生させる
			no_use_tch = 1;
		}
		else if (gameLibWork.menu_return[1] == 1) {		// ソフト２
			backKeyTrg |= 512L;							// ソフト２キーを発生させる
			no_use_tch = 1;
		}
		else if (gameLibWork.dialogFlg != 0 || gameLibWork.ret_sel_flg != 0) {	// ダイアログ出てるかセレクト可能なら
			backKeyTrg |= _KEY_DIR_SELECT;			// セレクトキーを発生させる
			no_use_tch = 1;
		}
		else if (backKeyChk != 0L) {				// バックタッチを押したキーを発生させる
			backKeyTrg |= backKeyChk;
			backKeyChk = 0L;
			no_use_tch = 1;
		}
		else if (mode == 0) {
			// ツイッター連携メッセージ表示中なら
			int tmp = 0;
			// A twitter message or an interstitial ad takes the back press as soft1, and end
			// confirmation runs only when neither is showing.
			if (twitter_req_stat != 0) {
				backKeyTrg |= _KEY_DIR_SOFT1;
				tmp = 1;
			}
			// admobインタースティシャル表示中ならば
			if (admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0) {
				backKeyTrg |= _KEY_DIR_SOFT1;
				tmp = 1;
			}
			// 終了確認
			if (tmp == 0) {
				// From state 0, and only when back_enable_flg is set, the back press enters end
				// state 1 and masks keys through joy_wait.
				if (gameLibWork.game_end_flg == 0 && back_enable_flg != 0) {	// ゲーム終了中じゃないなら& バックボタンがパッドで有効ならば
					gameLibWork.game_end_flg = 1;				// ゲーム終了中にする
					gameLibWork.joy_wait = 3L;					// 戻るボタンの連打防止
				}
				else if (gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5) {
					gameLibWork.game_end_flg = 4;
					if (gameLibWork.gamPha == 7) {			// リプレイ
						sys_key_work_init();
						check_dem_key_csr_pos_set(gameLibWork.selNum,-1);
					}
				}
			}
		}
		// Set on every call whatever the branch, so _key_make can tell that a back trigger came
		// through this handler.
		backKeyPadFlg = 1;
	}


	/**
	 メニューキーが押されたときに処理を行います。
	 メニューキーチェック情報をトリガに反映します。
	*/
	public void onKeyEventMenu() {
		// Moves the pending menu bits into menuKeyTrg once and clears the source so they are not
		// sent twice.
		if (shared_data.menuKeyChk != 0L) {
			menuKeyTrg |= shared_data.menuKeyChk;
			shared_data.menuKeyChk = 0L;
		}
	}
	
	// ここから新特殊パネルシステム
	public void drag_area_init() {
		// Leaves every slot unregistered, with no drag running, no key cells and a 5-call wait.
		for (int i = 0; i < 3; i++) {
			drag_set_flg[i] = 0;
			drag_reset_flg[i] = 0;
			drag_start_x[i] = -1;
			drag_start_y[i] = -1;
			drag_end_x[i] = -1;
			drag_end_y[i] = -1;
			drag_idx[i] = -1;
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area_max[i] = 0;					// ボタン無し
			drag_wait[i] = 5;							// 5フレーム
			drag_sub_dist_x[i] = 0;
			drag_sub_dist_y[i] = 0;
		}
	}
	
	public void drag_area_reset() {
		// Marks every slot; a slot re-registered with drag_area_set_sub or processed by drag_ctrl
		// before drag_area_clr loses the mark and is kept.
		for (int i = 0; i < 3; i++) {
			drag_reset_flg[i] = 1;
		}
	}
	
	public void drag_area_clr() {
		for (int i = 0; i < 3; i++) {
			// Same reset as drag_area_init, but only for registered slots that are still marked;
			// drag_reset_flg stays 1 until drag_area_set_sub zeroes it.
			if (drag_set_flg[i] == 1	// すでにセットされているので
				&& drag_reset_flg[i] == 1	// すでにリセットが中フラグがONなので
			) {
				drag_set_flg[i] = 0;
				drag_start_x[i] = -1;
				drag_start_y[i] = -1;
				drag_end_x[i] = -1;
				drag_end_y[i] = -1;
				drag_idx[i] = -1;
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area_max[i] = 0;					// ボタン無し
				drag_wait[i] = 5;							// 5フレーム
				drag_sub_dist_x[i] = 0;
				drag_sub_dist_y[i] = 0;
			}
		}
	}

	public void drag_ctrl_wait_set(int drag_id, int wait) {
		// For example, a wait of 0 lets the next drag_ctrl call process input at once.
		drag_wait[drag_id] = wait;
	}

	public void drag_ctrl_start_pos_set(int drag_id,int ofx,int ofy) {
		// Acts only while a drag is running for this slot.
		if (drag_start_x[drag_id] != -1) {
			int i;
			int px = drag_area_x[drag_id];
			int py = drag_area_y[drag_id];
			int pw = drag_area_wh[drag_id];
			int ph = drag_area_ht[drag_id];
			for (i = 0; i < 3; i++) {
				// Taken together the index tests match only the touch whose index equals drag_idx,
				// and it must be newly down (last_touch_pos_x -1) and strictly inside the primary
				// area.
				if (touch_pos_x[i] != -1 &&			// タッチされてる＆
					last_touch_pos_x[i] == -1 &&		// 入力取得後、初チェック	
					(drag_idx[drag_id] == -1 || drag_idx[drag_id] == i) &&	// 初回　or 等しい
					(drag_idx[drag_id] != -1 &&
					touch_pos_x[i] > px && touch_pos_x[i]  < (px + pw) &&	// エリアに入ってる
					 touch_pos_y[i] > py && touch_pos_y[i]  < (py + ph))) {
					break;
				}
			}
			if(i < 3) {
				// Example: a touch at (100,200) with ofx -20 and ofy 0 stores the start (80,200).
				drag_start_x[drag_id] = touch_pos_x[i] + ofx;
				drag_start_y[drag_id] = touch_pos_y[i] + ofy;
				drag_sub_dist_x[drag_id] = 0;	// 強制オフセットに移動機能
				drag_sub_dist_y[drag_id] = 0;
				// With a nonzero offset and a get_distance of at least 5, the drag is forced into
				// mode 1 and the absolute offsets are kept for drag_ctrl's flick test.
				if(ofx != 0 || ofy != 0) {	// 強制オフセットに移動機能
					if(get_distance(drag_start_x[drag_id],drag_start_y[drag_id],touch_pos_x[i],touch_pos_y[i]) >= 5) {	// ちょっとは動かさないと処理に入らないように
						drag_mode[drag_id] = 1;				// 動かすよフラグ
						drag_sub_dist_x[drag_id] = ofx;
						if (drag_sub_dist_x[drag_id] < 0) {
							drag_sub_dist_x[drag_id] *= -1;
						}
						drag_sub_dist_y[drag_id] = ofy;
						if (drag_sub_dist_y[drag_id] < 0) {
							drag_sub_dist_y[drag_id] *= -1;
						}
					}
				}
			}
		}
	}

	public void drag_area_set(int drag_id, int x, int y, int wh, int ht,
		 int key_area_ofx, int key_area_ofy, int key_area_max, 
		int key_area_xlen, int key_area_width, int key_area_height,
		int key_area_addx, int key_area_addy) {
		// Registers a slot whose hit area and second area are the same rectangle.
		drag_area_set_sub(drag_id, x, y, wh , ht, x, y, wh, ht,key_area_ofx, key_area_ofy, key_area_max, 
			key_area_xlen, key_area_width, key_area_height,
			key_area_addx, key_area_addy);
	}
	
	public void drag_area_set_sub(int drag_id,
		int x,int y,int wh,int ht,			// ヒット値
		int x2, int y2, int wh2, int ht2,	// キーエリア値
		int key_area_ofx, int key_area_ofy, int key_area_max, 
		int key_area_xlen, int key_area_width, int key_area_height,
		int key_area_addx, int key_area_addy) {
		// Positions get the screen offset while sizes and cell values are stored as given;
		// clearing the reset mark here keeps the slot through drag_area_clr.
		drag_set_flg[drag_id] = 1;
		drag_reset_flg[drag_id] = 0;
		drag_area_x[drag_id] = x + screen_ofx;
		drag_area_y[drag_id] = y + screen_ofy;
		drag_area_wh[drag_id] = wh;	
		drag_area_ht[drag_id] = ht;
		drag_area_x2[drag_id] = x2 + screen_ofx;
		drag_area_y2[drag_id] = y2 + screen_ofy;
		drag_area_wh2[drag_id] = wh2;	
		drag_area_ht2[drag_id] = ht2;

		drag_key_area_max[drag_id] = key_area_max;
		drag_key_area_xlen[drag_id] = key_area_xlen;
		drag_key_area_addx[drag_id] = key_area_addx;
		drag_key_area_addy[drag_id] = key_area_addy;
		drag_key_area_width[drag_id] = key_area_width;
		drag_key_area_height[drag_id] = key_area_height;

		drag_key_area_ofx[drag_id] = key_area_ofx;
		drag_key_area_ofy[drag_id] = key_area_ofy;
	}
	
	
	/// <summary>
	/// Called once per frame per slot. Returns 0 when idle or waiting, KEY_DIR_5 when movement keys
	/// cancel, drag_mode (0 or 1) while touched, and on release KEY_DIR_4 for a cell tap or a flick
	/// code; the out values default to 0 and -1.
	/// </summary>
	public int drag_ctrl(int drag_id, out int move_add_pos_x, out int move_add_pos_y, 
		out int key_on_area, out int move_ofs_x, out int move_ofs_y, 
		bool flick_on, int flick_time, int dist) {
		int i,j;
		int k,l;
		int px,py,pw,ph,px2,py2,pw2,ph2;
		int ret = 0;
		move_add_pos_x = 0;
		move_add_pos_y = 0;
		key_on_area = -1;
		move_ofs_x = -1;
		move_ofs_y = -1;
		// 広告表示中は動かないように
		if (admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0) {
			return 0;
		}				
		if (drag_set_flg[drag_id] == 0) {		// 処理許可されてないので
			return 0;
		}
		// Each call uses up one wait frame, so a wait of 5 makes the first five calls return 0.
		if(drag_wait[drag_id] > 0) {	// 待つフレームは処理を飛ばす
			drag_wait[drag_id]--;
			return 0;
		}
		px = drag_area_x[drag_id];
		py = drag_area_y[drag_id];
		pw = drag_area_wh[drag_id];
		ph = drag_area_ht[drag_id];
		px2 = drag_area_x2[drag_id];
		py2 = drag_area_y2[drag_id];
		pw2 = drag_area_wh2[drag_id];
		ph2 = drag_area_ht2[drag_id];
		
		// Polling past the early returns counts as re-registration for drag_area_clr.
		drag_reset_flg[drag_id] = 0;			// リセットしたのでOFF
		// Any DEF_KEY_MOVE bit in joy drops the running drag at once.
		if ((gameLibWork.joy & DEF_KEY_MOVE) != 0) {	// 左右移動してたらおしまい
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_idx[drag_id] = -1;
			drag_mode[drag_id] = 0;
			drag_time[drag_id] = 0;
			return KEY_DIR_5;						// 左右でやめる
		}

		// Picks the first touch in index order that is newly down, free or already this slot's,
		// and whose first position is in the primary area or, while tracking, whose current
		// position is in the second area.
		for (i = 0; i < 3; i++) {
			if (touch_pos_x[i] != -1 &&			// タッチされてる＆
				last_touch_pos_x[i] == -1 &&		// 入力取得後、初チェック	
				(drag_idx[drag_id] == -1 || drag_idx[drag_id] == i) &&	// 初回　or 等しい
				(
					(first_touch_pos_x[i] > px && first_touch_pos_x[i]  < (px + pw) &&	// エリアに入ってる
					first_touch_pos_y[i] > py && first_touch_pos_y[i]  < (py + ph))
					||
					(drag_idx[drag_id] != -1 &&		// drag_idxが-1じゃないならエリアに戻ってきたか
					touch_pos_x[i] > px2 && touch_pos_x[i]  < (px2 + pw2) &&	// エリアに入ってる
					touch_pos_y[i] > py2 && touch_pos_y[i]  < (py2 + ph2))
				) ){
				break;
			}
		}

		if (i < 3) {
			drag_idx[drag_id] = i;
			if (drag_time[drag_id] < 100) {		// 時間はてきとーに上限
				drag_time[drag_id]++;			// 時間記録
			}
			j = touch_pos_x[i];
			k = touch_pos_y[i];
			drag_end_x[drag_id] = j;
			drag_end_y[drag_id] = k;
			// Offsets are relative to the primary area origin, which already includes the screen
			// offset.
			move_ofs_x = j - px;
			move_ofs_y = k - py;
			// The first tracked frame only records the start, so the move deltas stay 0.
			if (drag_start_x[drag_id] == -1) {
				drag_start_x[drag_id] = j;
				drag_start_y[drag_id] = k;
			}
			else {										// ドラッグモードかキーモードのチェック
				move_add_pos_x = j - drag_start_x[drag_id];
				move_add_pos_y = k - drag_start_y[drag_id];
				// Below dist the deltas are held at 0; once reached, mode stays 1 until release
				// even if the touch comes back near its start.
				if(drag_mode[drag_id] == 0) {
					if(get_distance(drag_start_x[drag_id], drag_start_y[drag_id],j,k) >= dist) {
						drag_mode[drag_id] = 1;				// よっぽど動かせば動かすよって取得
					}
					else {								// まだここではドラッグモード許可してあげない
						move_add_pos_x = 0;
						move_add_pos_y = 0;
					}
				}
			}
			ret = drag_mode[drag_id];
		}
		else {					// 何も触ってないとき
			// Release without reaching drag mode counts as a tap, tested against the key grid.
			if(drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1) {
														// まだ選択中
				move_ofs_x = drag_end_x[drag_id] - px;
				move_ofs_y = drag_end_y[drag_id] - py;

				if (drag_key_area_max[drag_id] > 0) {
					px += drag_key_area_ofx[drag_id];
					py += drag_key_area_ofy[drag_id];
					l = drag_key_area_max[drag_id];
					// Cell j sits in column j % xlen and row j / xlen: with xlen 4, addx 50 and
					// addy 40, cell 5 spans x from px+50 to px+50+width and y from py+40; xlen
					// must be nonzero here or % throws DivideByZeroException, and edges are
					// exclusive.
					for (j = 0; j < l; j++) {
						if (drag_end_x[drag_id] > (px + (j % drag_key_area_xlen[drag_id]) * drag_key_area_addx[drag_id]) &&
							drag_end_x[drag_id] < (px + (j % drag_key_area_xlen[drag_id]) * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id]) &&
							drag_end_y[drag_id] > (py + (j / drag_key_area_xlen[drag_id]) * drag_key_area_addy[drag_id]) &&
							drag_end_y[drag_id] < (py + (j / drag_key_area_xlen[drag_id]) * drag_key_area_addy[drag_id] + drag_key_area_height[drag_id])) {
							key_on_area = j;
							break;
						}
					}
					if (key_on_area >= 0) {
						ret = KEY_DIR_4;
					}
				}
			}
			else if (flick_on &&						// フリック状態&& 
				drag_time[drag_id] < flick_time &&		// 速度チェック
				drag_mode[drag_id] == 1					// ドラッグモード
				) {					// タッチが離されたか
				// The release position is taken from last_touch_pos of the touch this slot was
				// following.
				for (i = 0; i < 3; i++) {
					if (last_touch_pos_x[i] != -1 &&			// タッチ状態だったか
						drag_idx[drag_id] == i) {		// 同じエリアかどうか
						break;
					}
				}

				if (i < 3) {					// last_touch_pos_x[i]が対象だったらちゃんと終わる
					k = drag_start_x[drag_id] - last_touch_pos_x[i];
					if(k < 0) {
						k *= -1;					// 距離になおす
					}
					l = drag_start_y[drag_id] - last_touch_pos_y[i];
					if(l < 0) {
						l *= -1;
					}
					// Removes the forced offset so the jump it caused is not read as flick
					// distance.
					if(drag_sub_dist_x[drag_id] != 0) {	// 強制オフセットに移動機能
						k-=drag_sub_dist_x[drag_id];
					}
					if(drag_sub_dist_y[drag_id] != 0) {	// 強制オフセットに移動機能
						l-=drag_sub_dist_y[drag_id];
					}

					// Horizontal gives 10 when the touch moved toward smaller x and 2 toward
					// larger, vertical gives 6 toward smaller y and 14 toward larger, plus 1 to 3
					// past KEY_DIR_16, 70 and 100; start x 300, release x 150 and y change 20 give
					// k 150, ret 10, then 13.
					if (k > KEY_DIR_6 || l > KEY_DIR_6) {		// 速度がある程度早かったらドラッグとみなす
						if (k >= l) {				// 横速度で判定
							ret = 10;
							if (drag_start_x[drag_id] - last_touch_pos_x[i] < 0) {
								ret = 2;			// 反対
							}
							if (k > 100) {
								ret += 3;
							}
							else if (k > 70) {
								ret += 2;
							}
							else if (k > KEY_DIR_16) {
								ret += 1;
							}
						}
						else {
							ret = 6;
							if (drag_start_y[drag_id] - last_touch_pos_y[i] < 0) {
								ret = 14;			// 反対
							}
							if (l > 100) {
								ret += 3;
							}
							else if (l > 70) {
								ret += 2;
							}
							else if (l > KEY_DIR_16) {
								ret += 1;
							}
						}
					}
				}
				// The total deltas are reported even when no flick code was produced.
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
			}
			else if(drag_mode[drag_id] == 1) {	// 加算値出力、オフセット値もないとね
				// A drag released without a flick reports its final deltas and offset.
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
				move_ofs_x = drag_end_x[drag_id] - px;
				move_ofs_y = drag_end_y[drag_id] - py;
			}
			// Every release path ends here, clearing tracking but keeping drag_end for later
			// reports.
			drag_idx[drag_id] = -1;					// クリア
			drag_time[drag_id] = 0;
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_sub_dist_x[drag_id] = 0;
			drag_sub_dist_y[drag_id] = 0;
			drag_mode[drag_id] = 0;
		}

		return ret;
	}

	private void drag_button_init(int drag_id,int mode, int width, int height, int list_all_num, 
									int dsp_max, int retu, int idx) {
		// drag_btn_gyo receives dsp_max, and all motion and correction values start at 0.
		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id] = retu;
		drag_btn_gyo[drag_id] = dsp_max;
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

	}
	private void drag_button_idx_chk(int drag_id,int list_start) {
		if (drag_set_flg[drag_id] == 0) {		// 処理許可されてないので
			return;
		}
		// list_start is adopted only when the list is idle, so a moving list is not made to jump.
		if (drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 &&
			drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0) {	// 状態を確認してからidxを再取得する
			if (list_start != drag_btn_idx[drag_id]) {
				drag_btn_idx[drag_id] = list_start;
			}
		}
	}
	private int drag_button_stat_chk(int drag_id) {
		int ret = 0;		// 0:押してない
		if (drag_set_flg[drag_id] == 0) {		// 処理許可されてないので
			return 0;
		}

		// && binds tighter than ||: busy means a state that is neither 0 nor KEY_DIR_4, or any
		// speed or hosei value that is nonzero; returns 1 when busy and 0 otherwise or when
		// unregistered.
		if (drag_btn_stat[drag_id] != 0 && drag_btn_stat[drag_id] != KEY_DIR_4 ||
			drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 ||
			drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0) {	// いじってる途中だったら

			ret = 1;
		}
		return ret;
	}

}
