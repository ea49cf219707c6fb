/*
 * Records achievements as bits in game_center_save, reports them through UnityEngine.Social and
 * draws slide-in notifications at the top of the screen. trophy_set sets an achievement bit. If
 * any set bit has no matching bit in game_center_save_trans, it sets game_center_access to 1,
 * which starts the game_center_ctrl phase machine. game_center_ctrl reports achievements from the
 * _back working copies and writes those copies back and saves only after the whole list succeeds.
 * notify_req queues messages in a ring of 10, and notify_ctrl shows them one at a time and draws
 * the current one.
 */
using UnityEngine;
using System;

public partial class gameSystem {
	// ゲームセンター(GPG)の進行
	int game_center_access;						// 0 : 何もしない、1.. : 処理段階
	int game_center_access_mode;				// 1 : リーダーボード表示、2 : 実績表示、0 : 表示なし
	int game_center_chk_timer;
	int gc_authenticateLocalPlayer_result;		// -1 : 待ち、1 : 成功、0 : 失敗
	int gc_signin_chk_flg;						// 1 : サインイン確認済み
	int loop_trophy;							// 実績の種類 (trophy_tbl の列 0)
	int idx_trophy;								// 実績番号
	int all_trophy_cnt;							// trophy_tbl の行数
	/// <summary>
	/// A bit number n is stored in byte n/8 of 8 bytes, so achievement numbers must stay below 64.
	/// </summary>
	sbyte[] game_center_save_trans = new sbyte[8];		// 送信済みビット
	sbyte[] game_center_save_back = new sbyte[8];		// 送信中のコピー
	sbyte[] game_center_save_back_trans = new sbyte[8];
	bool gpg_sign_in_flg;						// サインイン成功

	// 実績 : {種類, 番号}、-1 で終わり。achievement_id_tbl と通知の表は同じ並び
	static int[][] trophy_tbl = trophy_tbl_make();
	// ID と通知の文面は失われた: ID は実績ごとに別の文字列 (番号)、通知 {タイトル, 文} は空
	static string[] achievement_id_tbl = trophy_str_make();
	static string[][] notify_achievement_tbl = fill_rows(KEY_DIR_21, new string[] { "", "" });
	/// <summary>
	/// Both language tables refer to the same array.
	/// </summary>
	static string[][] e_notify_achievement_tbl = notify_achievement_tbl;
	static string ns_msg_null = "";

	// 実績は KEY_DIR_21 個 (種類 0、番号 0..)
	static int[][] trophy_tbl_make() {
		int[][] tbl = new int[KEY_DIR_21 + 1][];
		for (int i = 0; i < KEY_DIR_21; i++) {
			tbl[i] = new int[] { 0, i };
		}
		tbl[KEY_DIR_21] = new int[] { -1, -1 };
		return tbl;
	}
	static string[] trophy_str_make() {
		string[] tbl = new string[KEY_DIR_21];
		for (int i = 0; i < KEY_DIR_21; i++) {
			tbl[i] = i.ToString();
		}
		return tbl;
	}

	// 画面上部の通知 (10 件のリング)
	string[] notify_tit = new string[10];
	string[] notify_mes = new string[10];
	bool[] notify_lok = new bool[10];
	/// <summary>
	/// notify_req_idx is where the next message is written, notify_draw_idx is the next one to
	/// show, and notify_req_cnt counts messages not yet finished.
	/// </summary>
	int notify_draw_idx, notify_req_idx, notify_req_cnt, notify_pha;
	bool notify_pause;
	string notify_draw_tit, notify_draw_mes;
	int notify_x, notify_y, notify_w, notify_h, notify_th, notify_mh, notify_dy, notify_spd, notify_wait;
	int n_icon_x, n_icon_w;

	// GPG (UnityEngine.Social)
	public bool gpg_stat_chk() {
		// Needs both the result of this object's sign-in callback and
		// Social.localUser.authenticated.
		return gpg_sign_in_flg && Social.localUser.authenticated;
	}
	public void gpg_sign_in() {
		// Authentication is asynchronous; gpg_sign_in_flg changes only when the callback runs.
		Social.localUser.Authenticate((bool success) => { gpg_sign_in_flg = success; });
	}
	public void gpg_sign_out() {
		gpg_sign_in_flg = false;
	}
	public void gpg_achievement_set(string identifier, float percent) {
		Social.ReportProgress(identifier, percent, (bool success) => { });
	}
	public void gpg_achievement_show() {
		Social.ShowAchievementsUI();
	}

	//GPG
	void game_center_ctrl_init(GameLib app){
		game_center_access = 0;
		game_center_chk_timer = 0;
		gc_authenticateLocalPlayer_result = 0;
		code_trophy_num = 0;
		int game_center_data_flg = game_center_data_load ();
		if (game_center_data_flg <= 0) {
			for(int i = 0; i < 8; i++) {
				game_center_save[i] = 0;
				game_center_save_trans[i] = 0;
			}
		}
		System.Buffer.BlockCopy(game_center_save,0,game_center_save_back,0,game_center_save.Length);
		System.Buffer.BlockCopy(game_center_save_trans,0,game_center_save_back_trans,0,game_center_save_trans.Length);
		gc_signin_chk_flg = 0;
	}

	/// <summary>
	/// Each case that returns 1 means "busy, call again next frame". Case 12 instead sets ret to 1
	/// and breaks, so the do-while goes back to case 11 in the same call and the whole achievement
	/// list is reported in one frame unless a report fails. The method returns 0 only when idle.
	/// </summary>
	int game_center_ctrl(GameLib app){
		int ret;
		do{
			ret = 0;
			if (game_center_access == 0) break;
			app.not_flip_cnt = 2; // 処理速度低下対策
			bool gca_flag;
			switch (game_center_access) {
			case 1:
				game_center_access = 2;
				return 1;
			case 2:
				game_center_chk_timer = 0;
				game_center_access = 3;
				gca_flag = gc_isGameCenterAvailable ();
				if (!gca_flag) {	//ゲームセンターが利用できなかったら終了
					game_center_access = 6;
				} else {
					// The result is set to 1 here, so on the next frame case 3 goes straight to
					// phase 4 without waiting.
					gc_authenticateLocalPlayer_result = 1;
				}
				return 1;
			case 3:
				game_center_chk_timer++;

				// Waits only while the result is -1, and for at most one frame: the timer reaches
				// 2 on the second call, and a result still at -1 goes to phase 6.
				if (game_center_chk_timer < 2 && gc_authenticateLocalPlayer_result == -1) {
					return 1;
				} else {
					if (gc_authenticateLocalPlayer_result != -1 && gc_authenticateLocalPlayer_result != 0) {
						game_center_access = 4;
					} else {
						game_center_access = 6;
					}
					return 1;
				}
			case 4:
				// Works on copies so that sent bits are only committed once every report has gone
				// through.
				System.Buffer.BlockCopy(game_center_save,0,game_center_save_back,0,game_center_save.Length);
				System.Buffer.BlockCopy(game_center_save_trans,0,game_center_save_back_trans,0,game_center_save_trans.Length);
				loop_trophy = 0;
				idx_trophy = 0;
				game_center_access = 11;
				return 1;
			case 11:
				// Mode 2 returns an id only when the achievement bit is set in the copy, and marks
				// its sent bit in the copy. An unset bit gives null and result 1, so case 12 just
				// moves to the next index.
				string trp_id_str = trophy_id_chk_trans (game_center_save_back, game_center_save_back_trans, loop_trophy, idx_trophy, 2);
				if(trp_id_str != null){
					// gc_reportAchievement sets the result to 1 or 0 at once, so case 12 does not
					// wait after a report.
					gc_reportAchievement((float)100, trp_id_str);
				}else{
					gc_authenticateLocalPlayer_result = 1;
				}
				game_center_access = 12;
				goto case 12;
			case 12:
				if(gc_authenticateLocalPlayer_result == -1){	
					return 1;
				}
				if(gc_authenticateLocalPlayer_result == 1){
					ret = 1;
					game_center_access = 11;
					
					idx_trophy++;
					if (idx_trophy >= KEY_DIR_21) {
						// After the last index the copies become the live arrays and are saved;
						// every set achievement is now marked as sent.
						System.Buffer.BlockCopy(game_center_save_back,0,game_center_save,0,game_center_save.Length);
						System.Buffer.BlockCopy(game_center_save_back_trans,0,game_center_save_trans,0,game_center_save_trans.Length);
						game_center_data_save ();
						game_center_access = 8;
						gc_authenticateLocalPlayer_result = 1;
					}
				} else {
					// A failed report ends the run through phases 6 and 7 without copying back, so
					// the unsent bits stay unsent for the next run.
					game_center_access = 6;
				}
				break;
			case 8:
				if(gc_authenticateLocalPlayer_result == -1){
					return 1;
				}
				game_center_access = 10;
				return 1;
			case 10:
				game_center_access = 9;
				goto case 9;
			case 9:		//トロフィー戻す
				// With game_center_access_mode 0, which trophy_set and gc_notifyAchievement use,
				// no board is opened.
				if(gc_authenticateLocalPlayer_result == 1){
					if (game_center_access_mode == 1) {
						gc_showLeaderboard ();
					}
					else if  (game_center_access_mode == 2) {
						gc_showTrophyboard ();
					}
					game_center_access = 5;
				}
				else {
					game_center_access = 6;
				}
				return 1;
			case 6:
				game_center_access = 7;
				return 1;
			case 7:
				game_center_access = 5;
				return 1;
			case 5:
				game_center_access = 0;
				return 1;
			default:
				break;
			}
		}while(ret == 1);

		return 0;
	}
	bool gc_isGameCenterAvailable() {
		return GSYS.gpg_stat_chk ();
	}
	//GPG Play Authenticate
	void gc_resign_in_chk(GameLib app){
		// Sign-in is tried at most once between calls to game_center_ctrl_init, and only when not
		// already signed in.
		if (gc_signin_chk_flg == 0) {
			gc_signin_chk_flg = 1;
			if(!gc_isGameCenterAvailable ()){
				gc_SignIn ();
			}
		}
	}
	void gc_SignIn() {
		GSYS.gpg_sign_in ();
	}
	void gc_SignOut(){
		GSYS.gpg_sign_out ();
	}
	void gc_reportScore(long score,string category) {
	}
	void gc_reportAchievement(float percent,string identifier) {
		if(!gc_isGameCenterAvailable()){
			// Returns 0 when not signed in. Otherwise it returns 1 right away, without waiting for
			// the ReportProgress callback.
			gc_authenticateLocalPlayer_result = 0;
			return;
		}
		GSYS.gpg_achievement_set(identifier, percent);
		gc_authenticateLocalPlayer_result = 1;
	}
	void gc_resetAchievement() {
	}

	void gc_notifyAchievement(string title,string message) {
		game_center_access_mode = 0;
		game_center_access = 1;
	}

	void gc_showLeaderboard() {
	}

	void gc_showTrophyboard() {
		GSYS.gpg_achievement_show ();
	}

	/// <summary>
	/// Example: num 10 reads byte 1 with mask 4. Any num at or above len reads as 0.
	/// </summary>
	int bit_data_get(sbyte[] bdat , int num , int len){
		int ret = 0;
		if (num >= len) return ret;
		int idx = num / 8;
		int bit = 1 << (num & 7);
		if ((bdat [idx] & (bit)) != 0) ret = 1;
		return ret;
	}

	void bit_data_set(sbyte[] bdat,int num,int len,int setDat) {
		if (num >= len) return;
		int idx = num / 8;
		int bit = 1 << (num & 7);
		if(setDat != 0){
			// The mask is cut to a byte before the sbyte cast, so bit 7 (mask 128) can be set and
			// cleared too.
			bdat[idx] |= (sbyte)(bit & 0xff);
		} else {
			bdat[idx] &= (sbyte)~(bit & 0xff);
		}
	}

	/// <summary>
	/// Counts the set bits (chk nonzero) or the clear bits among the first len bits.
	/// </summary>
	int bit_data_cnt_get(sbyte[] bdat , int chk, int len){
		int ret = 0;
		int i;
		for (i = 0; i < len; i++) {
			int idx = i / 8;
			int bit = 1 << (i & 7);

			if (chk != 0) {
				if ((bdat [idx] & (bit)) != 0) {
					ret++;
				}
			} else {
				if ((bdat [idx] & (bit)) == 0) {
					ret++;
				}
			}
		}
		return ret;
	}

	void scr_trophy_set(GameLib app,int mode,int num){
		int trophy_flg = 1; // オフラインでもトロフィーは有効
		if (trophy_flg != 0) {
			trophy_set (app, mode, num);
		}
	}
	/// <summary>
	/// True when some achievement bit is set but its sent bit is not, which means a report is still
	/// owed.
	/// </summary>
	bool trophy_trans_chk(GameLib app){
		int i;
		int bit_ary;
		bool ret = false;

		for(i = 0;i < KEY_DIR_21;i++){
			bit_ary = bit_data_get (game_center_save, i, KEY_DIR_21);
			if(bit_ary == 1){
				if(bit_data_get (game_center_save_trans, i, KEY_DIR_21) == 0){
					ret = true;
					break;
				}
			}
		}

		return ret;
	}

	void trophy_set(GameLib app,int mode,int num){
		trophy_set_sub(app, mode, num, 0);
		if(trophy_trans_chk(app)){
			game_center_access_mode = 0;
			game_center_access = 1;
		}
		
		return;
	}

	/// <summary>
	/// Only mode 0 is accepted, and an unknown number returns 0. With reset, the bit is cleared and
	/// 1 is returned only if it was set. Otherwise the bit is always set and 1 returned, with a
	/// notification only the first time. Every call that returns 1 saves the data.
	/// </summary>
	int trophy_set_sub(GameLib app,int mode , int num , int reset){
		int trophy_flg;
		int trophy_idx = -1;
		int achievement_id_num = -1;
		trophy_flg = 0;
		if(mode >= 0 && mode < 1){
			trophy_idx = mode;
			achievement_id_num = num;
		}

		if (trophy_idx != -1) {
			string trophy_chk = trophy_id_chk_trans(game_center_save,null,mode,achievement_id_num,3);
			if(trophy_chk == null){
				return trophy_flg;
			}

			int trres_flg = bit_data_get(game_center_save,achievement_id_num,KEY_DIR_21);

			if(reset != 0){ // リセット
				if (trres_flg != 0) {
					trophy_flg = 1;
					trres_flg = 0;
				}
			}else{
				trophy_flg = 1;
				// Mode 0 returns the id whatever the bit, so only the first-time check decides
				// whether to notify.
				if(trophy_id_chk_trans(game_center_save,null,mode,achievement_id_num,0) != null){
					if(trres_flg == 0){
						string[] title = new string[1];
						string[] message = new string[1];

						notify_achievement_msg_get(mode,achievement_id_num,title,message);

						gc_notifyAchievement(title[0],message[0]);
					}
				}
				trres_flg = 1;
			}

			bit_data_set (game_center_save, achievement_id_num, KEY_DIR_21, trres_flg);

			if (trophy_flg != 0) {
				game_center_data_save ();
			}
		}
		return trophy_flg;
	}
	int trophy_tbl_idx_get(int id,int num){
		int i;
		int ret = -1;
		for (i = 0; trophy_tbl[i][0] != -1; i++) {
			if (trophy_tbl [i][0] == id && trophy_tbl [i][1] == num) {
				ret = i;
				break;
			}
		}
		return ret;
	}
	void notify_achievement_msg_get(int id,int num,string[] title,string[] message){
		int idx = trophy_tbl_idx_get (id, num);

		if(idx < 0){
			title[0] = ns_msg_null;
			message[0] = ns_msg_null;
		}else{
			if (japan) {
				title [0] = notify_achievement_tbl [idx][0];
				message [0] = notify_achievement_tbl [idx][1];
			} else {
				title [0] = e_notify_achievement_tbl [idx][0];
				message [0] = e_notify_achievement_tbl [idx][1];
			}
		}
	}

	/// <summary>
	/// Modes 0 and 3 return the id of any matching row, mode 2 only when that bit is set in buff,
	/// and mode 1 never returns an id. A non-null buff_trans gets the sent bit set on return.
	/// all_trophy_cnt counts the rows scanned, which is every row only when nothing is returned.
	/// </summary>
	string trophy_id_chk_trans(sbyte[] buff,sbyte[] buff_trans,int id,int num,int mode){
		int i;
		i = 0;
		all_trophy_cnt = 0;
		int isclear = bit_data_get (buff, num, KEY_DIR_21);
		for (; trophy_tbl[i][0] != -1; i++) {
			all_trophy_cnt++;
			if(mode != 1){
			if(trophy_tbl[i][0] == id && trophy_tbl[i][1] == num){
				if (mode == 3 || mode == 0 || isclear != 0) {
					if (buff_trans != null) {
						bit_data_set (buff_trans, num, KEY_DIR_21, 1);
					}
					return achievement_id_tbl [i];
					}
				}
			}
		}
		return null;
		}

	void notify_ctrl_init() {
		for(int c = 0; c < 10; c++) {
			notify_tit[c] = null;
			notify_mes[c] = null;
			notify_lok[c] = false;
		}
		notify_draw_idx = 0;
		notify_req_idx = 0;
		notify_req_cnt = 0;
		notify_pha = 0;
		notify_pause = false;
	}
	/// <summary>
	/// Writes at notify_req_idx, wraps from 9 back to 0 and counts one more pending message.
	/// </summary>
	void notify_req(string tit, string mes, bool lok = false) {
		notify_tit[notify_req_idx] = tit;
		notify_mes[notify_req_idx] = mes;
		notify_lok[notify_req_idx] = lok;
		notify_req_cnt++;
		notify_req_idx++;
		if(notify_req_idx >= 10) notify_req_idx = 0;
	}
	/// <summary>
	/// Phase 0 is idle; phase 1 takes the next entry and measures it; phase 2 slides the box down
	/// by notify_spd to notify_dy. Phase 3 holds it for notify_wait frames, and phase 4 slides it
	/// up and frees the icon texture once the queue is empty.
	/// </summary>
	void notify_ctrl() {
		GameLib app = gameLibWork;
		switch(notify_pha) {
		case 0:
			if(notify_req_cnt != 0) goto case 1;
			break;
		case 1:	//開く前
			// The icon texture is loaded only when it is not already loaded.
			if(shared_data.sys_tex_font[KEY_DIR_SC_DN] == -1) image_set_tbl(KEY_DIR_SC_DN);
			notify_draw_tit = notify_tit[notify_draw_idx];
			notify_draw_mes = notify_mes[notify_draw_idx];
			notify_pause = notify_lok[notify_draw_idx];
			notify_draw_idx++;
			if(notify_draw_idx >= 10) notify_draw_idx = 0;
			setFont(0, KEY_DIR_14);
			int tw = get_str_width(notify_draw_tit);
			setFont(0, KEY_DIR_10);
			int mw = get_str_width(notify_draw_mes);
			setFont(0, KEY_DIR_18);
			if(mw < tw) mw = tw;
			notify_w = mw + KEY_DIR_18;
			notify_th = KEY_DIR_MENU;
			notify_mh = KEY_DIR_20;
			notify_h = notify_th + notify_mh;
			n_icon_w = 80;
			// The icon and box are centred together on a width of 960; for example, notify_w 400
			// gives n_icon_x (960-480)/2=240 and notify_x 320.
			n_icon_x = (960 - (n_icon_w + notify_w)) / 2;
			notify_x = n_icon_x + n_icon_w;
			notify_y = -notify_h;
			notify_dy = KEY_DIR_6;
			notify_spd = KEY_DIR_6;
			notify_wait = KEY_DIR_ANA_ALL;
			notify_pha = 2;
			goto case 2;
		case 2:	//開く
			notify_y += notify_spd;
			if(notify_y >= notify_dy) {
				notify_y = notify_dy;
				notify_pha = 3;
			}
			break;
		case 3:	//開いて表示
			if(notify_wait > 0) {
				notify_wait--;
			} else {
				// A locked entry stays up after its wait until touch_pos_x[0] is no longer -1.
				if(notify_pause && touch_pos_x[0] == -1) break;
				notify_wait = 0;
				notify_req_cnt--;
				if(notify_req_cnt > 0) {
					// A further queued message replaces the current one at once, without sliding
					// out and back in.
					notify_pha = 1;
				} else {
					notify_pha = 4;
				}
			}
			break;
		case 4:	//閉じる
			notify_y -= notify_spd;
			if(notify_y <= -notify_h) {
				notify_y = -notify_h;
				notify_pha = 0;
				if(notify_req_cnt == 0 && shared_data.sys_tex_font[KEY_DIR_SC_DN] != -1) {
					deleteTexture2(shared_data.sys_tex_font[KEY_DIR_SC_DN]);
					shared_data.sys_tex_font[KEY_DIR_SC_DN] = -1;
				}
			}
			break;
		}
		// While not idle, the box, icon and both text lines are redrawn every frame at the current
		// notify_y.
		if(notify_pha != 0) {
			__setColor(app, 0xc0c0c0);
			_fillRect(notify_x, notify_y, notify_w, notify_th);
			__setColor(app, 0xf0f0f0);
			_fillRect(notify_x, notify_y + notify_th, notify_w, notify_mh);
			__setColor(app, 0xb1cc3a);
			_fillRect(n_icon_x, notify_y, n_icon_w, notify_h);
			__setColor(app, 0x606060);
			_drawRect(n_icon_x, notify_y, n_icon_w + notify_w, notify_h);
			__setColor(app, 0x000000);
			setFont(0, KEY_DIR_14);
			drawStringCenter(notify_draw_tit, notify_x + notify_w / 2, notify_y + (notify_th - KEY_DIR_18) / 2);
			setFont(0, KEY_DIR_10);
			drawStringCenter(notify_draw_mes, notify_x + notify_w / 2, notify_y + notify_th + (notify_mh - KEY_DIR_10) / 2);
			setFont(0, KEY_DIR_18);
			SprReq(shared_data.sys_tex_font[KEY_DIR_SC_DN], n_icon_x + (n_icon_w - USER_KEY_BUTTON_MAX) / 2, notify_y + (notify_h - USER_KEY_BUTTON_MAX) / 2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
		}
	}
}
