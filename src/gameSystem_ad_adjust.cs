/*
 * Requests and shows interstitial and banner ads, video rewards, a news window and an in-game web
 * view, and wraps several Binding plugin calls. Request methods such as interstitial_req,
 * ad_banner_request and web_view_req only store flags and parameters. Per-frame controllers then
 * act on those flags and hand the work to the ChartboostMain singleton or Binding:
 * interstitial_show_ctrl, ad_banner_show, map_ad_banner_show_ctrl and web_view_ctrl. Most ad work
 * is gated on sys_save[70] being nonzero and on ad_disable_chk returning false. SDK callbacks are
 * static and reach the shared instance through Glb.Wk.game_system.
 */
using UnityEngine;

public partial class gameSystem {
	// 広告の要求
	int interstitial_request_flg;			// 1 : sys_save[70] が 0 でも出す
	int interstitial_request_end_flg;		// 1 : 要求処理済み
	int interstitial_request_wait;
	int show_interstitial_end_flg;			// 1 : 表示が終わった
	int admob_show_interstitial_scene;
	int ad_banner_request_flg;				// 位置 + 1 (0 : 要求なし)
	int ad_banner_request_dat;				// 最後に要求した位置
	int ad_banner_request_size;
	int ad_banner_request_scene;
	bool network_act;						// 最後に調べた通信状態
	int news_flg;							// 1 : ニュース表示中

	// Web ビュー
	int web_view_ctrl_pha;					// 1 : 開く要求、2 : 表示中、3 : 通信不可
	int web_view_window_x, web_view_window_y, web_view_window_w, web_view_window_h;
	string web_view_url;
	int web_view_ml, web_view_mt, web_view_mr, web_view_md;	// カメラ端からの余白
	bool web_view_open;						// 開いている
	int web_view_page;						// スクロールしたページ数

	// url を開く (余白 ml, mt, mr, md の窓)
	public void webViewReq(string url, int ml, int mt, int mr, int md) {
		web_view_open = true;
		web_view_page = 0;
		Application.OpenURL(url);
	}
	public void webViewExit() {
		web_view_open = false;
		web_view_page = 0;
	}
	public void webViewPageUp() {
		// The page count never drops below 0, so extra PageUp presses on the first page do
		// nothing.
		if (web_view_open && web_view_page > 0) {
			web_view_page--;
		}
	}
	public void webViewPageDown() {
		if (web_view_open) {
			web_view_page++;
		}
	}

	//広告
	void interstitial_req(GameLib app, int interstitial_type, int scene = 0){
		// A request is handled once: after interstitial_request_end_flg is set at the end, further
		// calls return here until that flag is cleared elsewhere.
		if(interstitial_request_end_flg != 0) return;
		// Clears any earlier show state, including a 9999 "showing" marker, so
		// interstitial_show_ctrl starts from a clean request.
		admob_show_interstitial_flg = 0;
		cb_show_interstitial_flg = 0;
		show_interstitial_end_flg = 0;
		interstitial_request_wait = 0;
		admob_show_interstitial_scene = scene;
		// A pending cancel consumes both itself and the forced-request flag, then returns before
		// the end flag is set, so the next call is processed normally.
		if(interstitial_request_cancel_flg != 0){
			interstitial_request_flg = 0;
			interstitial_request_cancel_flg = 0;
			return;
		}
		// Shows when ads are on in sys_save[70] or when forced by interstitial_request_flg, unless
		// a purchase disables ads. sys_save[71] picks which of the two flags gets 1, but both lead
		// to the same ShowInterstitial call.
		if(app.sys_save[70] != 0 || interstitial_request_flg != 0){
			if(!ad_disable_chk()){
				if(app.sys_save[71] == 0){
					admob_show_interstitial_flg = 1;
				}else{
					cb_show_interstitial_flg = 1;
				}
				ChartboostMain.GetInstance().set_timeout(5.0);
			}
		}
		interstitial_request_flg = 0;
		interstitial_request_end_flg = 1;
	}
	// 要求された全画面広告を出す (1 : 要求 → 9999 : 表示中)。閉じられたら (show_interstitial_end_flg) 要求を下ろす
	void interstitial_show_ctrl(){
		// Flag value 1 becomes 9999 and ShowInterstitial is called once. The flag stays 9999 until
		// closeInterstitial sets show_interstitial_end_flg, and then both flags are cleared. If
		// both flags are 1, the admob flag is handled first.
		if(admob_show_interstitial_flg == 1 || cb_show_interstitial_flg == 1){
			if(admob_show_interstitial_flg == 1) admob_show_interstitial_flg = 9999;
			else cb_show_interstitial_flg = 9999;
			ChartboostMain.GetInstance().ShowInterstitial(admob_show_interstitial_scene);
		}else if(show_interstitial_end_flg != 0){
			admob_show_interstitial_flg = 0;
			cb_show_interstitial_flg = 0;
			show_interstitial_end_flg = 0;
		}
	}
	// SDK から : 全画面広告が閉じられた
	public static void closeInterstitial(){
		Glb.Wk.game_system.show_interstitial_end_flg = 1;
	}
	/// <summary>
	/// Preloading resets sys_save[71] to 0, so the next interstitial_req sets
	/// admob_show_interstitial_flg rather than cb_show_interstitial_flg.
	/// </summary>
	void interstitial_load_request(GameLib app, int ignore_flg = 0, int scene = 0){
		if(app.sys_save[70] != 0 || ignore_flg != 0){
			if(!ad_disable_chk()){
				app.sys_save[71] = 0;
				ChartboostMain.GetInstance().RequestInterstitial(scene);
			}
		}
	}
	bool ad_disable_chk(){
		// Returns the plugin's purchase check for a fixed item id; a true result stops every ad
		// request and ad display in this file.
		bool ret = Binding.priritec_buy_item_chk("kemcoit01080000");
		return ret;
	}
	/// <summary>
	/// Called each frame; it either hides the banner or shows it, and a queued request is sent
	/// before any show.
	/// </summary>
	void ad_banner_show(GameLib app){
		if(app.sys_save[70] == 0 || ad_disable_chk()) return;
		bool show = false;
		// The banner is allowed only in three game phases, and in KEY_DIR_SC_DN also needs no
		// script lock and no pending message wait.
		if(app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_SC_UP){
			if(app.gamPha == KEY_DIR_20 || app.gamPha == KEY_DIR_SC_UP || (!Scr_lock_chk(app) && app.scr_msg_wait == 0)){
				if((app.mnuFlg == 0 || app.mnuFlg == KEY_DIR_18)
					&& app.dialogFlg == 0 && app.game_end_flg == 0 && app.heal_auto_pha == 0 && twitter_req_stat == 0
					&& (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
					&& app.scr_hensu[301] == 0 && ad_banner_request_cancel == 0){
					show = true;
				}
			}
		}
		if(!show){
			ChartboostMain.GetInstance().HideBanner();
			return;
		}
		// The queued position is flag minus 1 and is kept in ad_banner_request_dat for later
		// re-requests; for example, ad_banner_request(app, 2) queues 3 and sends position 2 here.
		if(ad_banner_request_flg != 0){
			ad_banner_request_dat = ad_banner_request_flg - 1;
			ChartboostMain.GetInstance().RequestBanner(ad_banner_request_dat, ad_banner_request_size, ad_banner_request_scene);
			ad_banner_request_flg = 0;
		}else if((app.gamPha != KEY_DIR_20 && app.gamPha != KEY_DIR_SC_UP) || btl_ad_banner_show_flg == 1 || map_ad_banner_show_flg == 1 || map_ad_banner_show_flg == 2){
			// Status 2 (load failure, per the map banner comment) triggers a re-request with the
			// last parameters, but only while Binding reports a network connection; any other
			// status just shows the banner.
			if(ChartboostMain.GetInstance().get_ad_banner_stat() != 2){
				ChartboostMain.GetInstance().ShowBanner();
			}else if(network_act_chk(0)){
				ChartboostMain.GetInstance().RequestBanner(ad_banner_request_dat, ad_banner_request_size, ad_banner_request_scene);
			}
		}else{
			ChartboostMain.GetInstance().HideBanner();
		}
	}
	// マップ読み込み中のバナー : 要求 (1) が SDK に渡り、読み込みに失敗 (状態 2) していなければ表示 (2)、次のフレームで
	// 終わり (0)。出せないときはすぐ終わり。0 になるとマップの読み込みが進む
	void map_ad_banner_show_ctrl(){
		if(map_ad_banner_show_flg == 1 && ad_banner_request_flg == 0 && ChartboostMain.GetInstance().get_ad_banner_stat() != 2){
			map_ad_banner_show_flg = 2;
		}else if(map_ad_banner_show_flg == 1 || map_ad_banner_show_flg == 2){
			map_ad_banner_show_flg = 0;
		}
	}
	/// <summary>
	/// Any previously queued request is dropped first. When ads are off or disabled the method
	/// returns 0 with nothing queued, and on success it returns 1. The position is stored plus 1 so
	/// that 0 can mean "no request".
	/// </summary>
	int ad_banner_request(GameLib app, int pos, int size = 0, int scene = 0){
		ad_banner_request_flg = 0;
		if(app.sys_save[70] != 0 && !ad_disable_chk()){
			ad_banner_request_flg = pos + 1;
			ad_banner_request_size = size;
			ad_banner_request_scene = scene;
			return 1;
		}
		return 0;
	}
	void ad_banner_hide(GameLib app){
		ChartboostMain.GetInstance().HideBanner();
	}

	//動画リワード
	public static void closeRewardBasedVideo(){
		// Closing the video records result 3 only if scr_hensu[58] still holds 1 (requested); a
		// result already set by the SDK is kept.
		GameLib app = Glb.Wk.game_system.gameLibWork;
		if(app.scr_hensu[58] == 1){
			setResultRewardBasedVideo(3);
		}
	}
	/// <summary>
	/// Writes the result into script variable 58 and clears the loaded flag kept in
	/// scr_hensu[KEY_DIR_ALL].
	/// </summary>
	public static void setResultRewardBasedVideo(int data){
		GameLib app = Glb.Wk.game_system.gameLibWork;
		app.scr_hensu[58] = (short)data;
		setLoadedRewardBasedVideo(0);
	}
	public static void setLoadedRewardBasedVideo(int data){
		GameLib app = Glb.Wk.game_system.gameLibWork;
		app.scr_hensu[KEY_DIR_ALL] = (short)data;
	}
	/// <summary>
	/// True only for variable 58 being set to 1, the same value closeRewardBasedVideo checks for.
	/// </summary>
	bool isRequestRewardBasedVideo(int idx, int data){
		bool ret = false;
		if(idx == 58 && data == 1){
			ret = true;
		}
		return ret;
	}
	/// <summary>
	/// Clears the loaded flag and the result before requesting, so script code sees a fresh state
	/// until the SDK reports back.
	/// </summary>
	void requestDownloadRewardBasedVideo(GameLib app, int map_num){
		setLoadedRewardBasedVideo(0);
		setResultRewardBasedVideo(0);
		if(ChartboostMain.GetInstance() != null){
			ChartboostMain.GetInstance().RequestRewardBasedVideo();
		}
	}

	int crack_chk() {
		// Wrapped in a plugin reset/end pair, as are jump_web_page2 and otoiawase_req.
		Binding.priritec_plugin_reset();
		int crack_ret = Binding.crack_chk();
		Binding.priritec_plugin_end();
		return crack_ret;
	}
	int xplay_chk() {
		int ret = Binding.xplay_chk();
		return ret;
	}
	int xplay_key_chk() {
		int ret = Binding.xplay_key_chk();
		return ret;
	}

	/// <summary>
	/// Mode 0 queries Binding and caches the answer in network_act; any other mode returns the last
	/// cached value.
	/// </summary>
	bool network_act_chk(int mode) {
		if(mode == 0) {
			network_act = Binding.netWorkCheck();
		}
		return network_act;
	}
	int jump_web_page2(string url, string err_url) {
		Binding.priritec_plugin_reset();		//plugin要求、初期化
		int ret = Binding.jump_web_page2(url, err_url);
		Binding.priritec_plugin_end();			//plugin要求、終了

		return ret;
	}
	
	void otoiawase_req(){
		Binding.priritec_plugin_reset();		//plugin要求、初期化
		Binding.otoiawase_req("AD01080000");
		Binding.priritec_plugin_end();			//plugin要求、終了
	}

	void news_window_init(){
		news_flg = 0;
	}
	/// <summary>
	/// news_flg keeps the window from being reopened each frame. The plugin reset here is paired
	/// with the plugin end in news_window_release, so release must follow every open.
	/// </summary>
	void news_window_ctrl(){
		if(news_flg == 0){
			int wx = (int)(view_x+4);
			// The window is placed 100 pixels above the bottom of the camera.
			int dy = camera.pixelHeight-100;
			news_flg = 1;
			Binding.priritec_plugin_reset();       //plugin要求、初期化
			Binding.news_req(wx,dy);
		}
	}
	void news_window_release(){
		if(news_flg != 0){
			Binding.news_release();
			Binding.priritec_plugin_end();         //plugin要求、終了
			news_flg = 0;
		}
	}
	/// <summary>
	/// Phase machine: 1 opens or fails, 2 handles input while shown, 3 shows the failure message, 0
	/// is idle. It returns 1 only on the frame the view is closed with SOFT1.
	/// </summary>
	int web_view_ctrl(GameLib app){
		int ret = 0;
		switch(web_view_ctrl_pha)
		{
		case 1:
			// Connectivity is checked only once, at open time; on failure, phase 3 keeps the
			// message up until SOFT1 is pressed.
			if( network_act_chk(0) ) {	//オンライン接続可能
				GSYS.webViewReq(web_view_url , web_view_ml , web_view_mt , web_view_mr , web_view_md );
				web_view_ctrl_pha = 2;
			} else {					//オンライン接続不可能
				web_view_ctrl_pha = 3;
			}
			break;
		case 2:
			// SOFT1 takes priority over the page keys pressed in the same frame.
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				GSYS.webViewExit ();
				ret = 1;
				web_view_ctrl_pha = 0;
			}else if (Input.GetKeyDown(KeyCode.PageUp)||Input.GetKeyDown(KeyCode.UpArrow)){
				GSYS.webViewPageUp ();
			}else if (Input.GetKeyDown(KeyCode.PageDown)||Input.GetKeyDown(KeyCode.DownArrow)){
				GSYS.webViewPageDown ();
			}
			break;
		case 3:
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				GSYS.webViewExit ();
				ret = 1;
				web_view_ctrl_pha = 0;
			}
			break;
		}
		return ret;
	}
	/// <summary>
	/// Every frame a translucent border 10 pixels wide is drawn around the window; phase 3 also
	/// fills the window white and centres the failure text at x 480.
	/// </summary>
	void web_view_ctrl_draw(GameLib app){
		int x, y, w, h;
		int WBW = 10;
		w = web_view_window_w + WBW * 2;
		h = web_view_window_h + WBW * 2;
		x = web_view_window_x - WBW;
		y = web_view_window_y - WBW;
		fillRectRGB (x, y, w, h, unchecked((int)0x99000000),0,1);
		switch (web_view_ctrl_pha) {
		case 3:
			// WBW is reused here as a vertical offset, so the text sits KEY_DIR_SC_UP above the
			// window's middle.
			WBW = KEY_DIR_SC_UP;
			w = web_view_window_w;
			h = web_view_window_h;
			x = web_view_window_x;
			y = web_view_window_y;
			__setColor (app, 0xffffff);
			fillRect (x, y, w, h);
			__setColor (app, 0x000000);
			if (japan) {
			drawStringCenter ("通信できませんでした。通信状況をご確認ください。", 480, y + h / 2 - WBW);
			} else {
			drawStringCenter ("Transmission failed. Please check reception.", 480, y + h / 2 - WBW);
			}
			break;
		}
		return;
	}
	/// <summary>
	/// Converts a game-space rectangle into pixel margins from the camera edges. Example: scale 2,
	/// camera 1920x1080, screen 960x540 gives offsets 0. With mx 100, my 50, mw 200, mh 100 and
	/// screen_ofy 0, this yields ml 200, mt 100, mr 1920-600=1320 and md 1080-300=780.
	/// </summary>
	void web_view_req(string url,int mx,int my,int mw,int mh){
		int ml,mt,mr,md;
		int sw,sh;
		float ex,ey,offx,offy;

		float scale = view_scale;
		float camx = Glb.Wk.main_camear.pixelWidth;
		float camy = Glb.Wk.main_camear.pixelHeight;
		sw = screen_width;
		sh = screen_height;
		ex = (float)System.Math.Round((double)(sw * scale));
		ey = (float)System.Math.Round((double)(sh * scale));
		// The offsets centre the scaled screen inside the camera and are clamped to 0 when the
		// scaled screen is larger than the camera.
		offx = (camx - ex) / 2;
		if(offx < 0) offx = 0;
		offy = (camy - ey) / 2;
		if(offy < 0) offy = 0;

		ex = (float)System.Math.Round((double)(mx * scale));
		ey = (float)System.Math.Round((double)((my + screen_ofy) * scale));
		ml = (int)(ex+offx);
		mt = (int)(ey+offy);
		ex = (float)System.Math.Round((double)((mx+mw) * scale));
		ey = (float)System.Math.Round((double)((my+mh+screen_ofy) * scale));
		mr = (int)(camx-(ex+offx));
		md = (int)(camy-(ey+offy));

		// The drawn window keeps game coordinates with screen_ofx removed from x, while y is
		// stored unchanged.
		web_view_window_x = mx - screen_ofx;
		web_view_window_y = my;
		web_view_window_w = mw;
		web_view_window_h = mh;

		web_view_url = url;
		web_view_ml = ml;
		web_view_mt = mt;
		web_view_mr = mr;
		web_view_md = md;
		// Phase 1 makes the next web_view_ctrl call do the network check and open the url.
		web_view_ctrl_pha = 1;
	}		
	void web_view_exit(){
		GSYS.webViewExit ();
	}
	void web_view_pageUp(){
		GSYS.webViewPageUp ();
	}
	void web_view_pageDown(){
		GSYS.webViewPageDown ();
	}
}
