/*
 * Runs the system menu, a grid of eight icons with a yes/no confirm for item 6, and the point shop
 * that is opened as a menu through menu_kakin_init. To reach the point screen,
 * changePhasePointShop or requestGoKakinPointThread first saves and shows a "saving" notification
 * and raises a wait flag. checkWaitGoKakinPointThread, polled each frame, calls goKakinPointThread
 * only after ctrlNotifySaveNow has cleared that notification. goKakinPointThread sets
 * kakin_req_flg and records the point total, and checkRequestThanksDialog later compares against
 * that total to start the thanks dialog. The notification and the dialog are image controls keyed
 * by a name string, where an empty string means hidden.
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Set to 1 by menu_sys_ret while an effect is running, and by menu_kakin_ret on every return.
	/// </summary>
	int		menu_ret_snd_cancel_flg = 0;	// 1:メニュー戻りの音を鳴らさない
	// 課金ショップの状態 (initKakinShop が初期化)
	int		indexAutoSaveKakinShop = -1;	// 自動セーブのスロット, -1:セーブしない
	/// <summary>
	/// Written by changePhasePointShop, then consumed once by returnPhasePointShop, which resets
	/// it.
	/// </summary>
	int		memoPhaseKakinShop = -1;		// ポイント案内から戻るグループ
	/// <summary>
	/// menu_koukoku_clear_init sets this after its initKakinShop(mode 1) call, and only
	/// initKakinShop with mode 0 clears it again.
	/// </summary>
	bool	isKoukokuClear = false;			// 広告無料化イベント中
	/// <summary>
	/// One-frame latch: requestDrawButtonKakinPointShop sets it and drawButtonKakinPointShop draws
	/// and clears it, so the button vanishes on any frame that skips the request.
	/// </summary>
	bool	isDrawButtonKakinPointShop = false;
	/// <summary>
	/// Armed by startCheckKakinPoint only for phase 2, and cleared by checkRequestThanksDialog once
	/// a purchase has been detected.
	/// </summary>
	bool	isCheckKakinPoint = false;
	int		memoKakinPoint;					// 比較用の金ポイント
	/// <summary>
	/// Stays true from requestGoKakinPointThread until checkWaitGoKakinPointThread runs the
	/// deferred goKakinPointThread with retPhaGoKakinPointThread.
	/// </summary>
	bool	actWaitGoKakinPointThread = false;
	int		retPhaGoKakinPointThread = -1;
	// セーブ通知・サンクスダイアログ (空文字列:非表示)
	string	codeNotifySaveNow = string.Empty;
	/// <summary>
	/// Starts at 1.0 s; the fade-out begins when 0.25 s or less remain.
	/// </summary>
	float	timerNotifySaveNow;
	string	codeThanksDialog = string.Empty;
	/// <summary>
	/// Phase 0 holds the dialog for 1.25 s, and phase 1 shrinks it away over 0.5 s before it is
	/// removed.
	/// </summary>
	float	timerThanksDialog;
	int		phaThanksDialog;
	// セーブ案内キャラ(シャーク)のセリフと表情
	int		idxSaveCharMsg;
	int		idxSaveCharHyo;
	// 文面は失われた。セリフは 1 つ (changeSaveCharMsg が数で割る)、金ポイント案内は type 0..2
	static string[] fukidasiShopMessageTable = { "" };
	static string[] e_fukidasiShopMessageTable = { "" };
	static string[] shopPointInMessageTable = { "", "", "" };
	static string[] e_shopPointInMessageTable = { "", "", "" };
	// セーブ案内キャラの画像 (set1_003, 6 値で 1 パターン)
	short[] st_bup05_ptn = new short[] {
		0, 0, 256, 256, 128, 128,
	};
	// 課金ポイント購入ボタン (キー 44 は選択位置 2 の決定と同じ)
	LayoutItem[] layoutItemButtonKakinPointShop = {
		new LayoutItem(760, 560, 100, 100, 100, 100),
		new LayoutItem(448, 0, 0, 100, 100, 100, 100, 44),
		new LayoutItem("", -99999, -99999, 24, 0xffffff, 0, 9),
	};
	/// <summary>
	/// Used when japan is false; its entries are identical to the Japanese array.
	/// </summary>
	LayoutItem[] e_layoutItemButtonKakinPointShop = {
		new LayoutItem(760, 560, 100, 100, 100, 100),
		new LayoutItem(448, 0, 0, 100, 100, 100, 100, 44),
		new LayoutItem("", -99999, -99999, 24, 0xffffff, 0, 9),
	};
	// 課金UPサンクスダイアログ (画面中央)
	LayoutItem[] layoutItemThanksDialog { get { return new LayoutItem[] {
		new LayoutItem(480, 320, 100, 100, 100, 100),
		new LayoutItem("", 0, -12, 24, 0xffffff, 0, 9),
	}; } }
/*
  メニュー管理
*/
private void menu_sys_ctrl(gameSystem.GameLib app)
{
	// Set to 1 when a direct key or touch picks an item, so the choice is confirmed without the
	// select key.
	int ctrlYn;
	ctrlYn=0;
	// While an effect plays, input is ignored. When its 0x80 bit reports it finished, either
	// selEqu is cleared, or all menus are closed with gamPha 5. On a battle jump with
	// btl_shouhi_agp_num pending, that number is first passed to kakin_dat_add and then zeroed.
	if( app.efe_draw_flg != 0 )
	{
		disp_efe_ctrl(app);
		if( (app.efe_draw_flg & 0x80)!= 0 )
		{
			app.efe_draw_flg=0;
			if( app.selEqu==1 )app.selEqu=0;
			else
			{
				if( app.btl_jump != 0 && app.btl_shouhi_agp_num != 0 )
				{
					kakin_dat_add( app, app.btl_shouhi_agp_num, 1 );
					kakin_point_update(app);
					app.btl_shouhi_agp_num=0;
				}
				kill_menu_ret_all(app);
				app.gamPha=5;
			}
		}
		return;
	}
	// Direct keys count only while none of the joyCnt mask bits are held; genCnt 0 means the icon
	// grid and any other value means the confirm window.
	if( (app.joyCnt&1225L)==0 )
	{
		if( app.genCnt==0 )
		{
			if( (app.joyTrg&4177920L)!=0 )
			{
				int ary;
				// In the grid, any direct key moves the cursor if needed and confirms at once.
				ary=get_sc_key_idx((app.joyTrg&4177920L));
				if( app.selSys!=ary )
				{
					app.selSys=ary;
					sel_ctrl_sub_init(app,2,app.selSys,8,4,1);
					ctrlYn=1;
				}
				else
				{
					ctrlYn=1;
				}
			}
		}
		else
		{
			if( (app.joyTrg&49152L)!=0 )
			{
				int ary;
				ary=get_sc_key_idx((app.joyTrg&49152L));
				// In the confirm window without touch mode, a new choice only moves the cursor
				// with a sound; in touch mode, or when pressing the choice already selected, it
				// confirms.
				if( app.selAsk!=ary )
				{
					app.selAsk=ary;
					if( touch_mode==0 )snd_req_sub(app,KEY_DIR_9,1);
					else ctrlYn=1;
				}
				else
				{
					ctrlYn=1;
				}
			}
		}
	}
	if( (app.joyTrg&_KEY_DIR_SELECT)!=0 || ctrlYn!=0 )
	{
		// Item 1 is refused while ttlDsp is 0, and any item is refused when sub_menu_lock_chk
		// returns 0, the same rules menu_sys_draw uses to dim icons.
		if( app.selSys != 1 || app.ttlDsp != 0 )
		{
			if( sub_menu_lock_chk(app,app.selSys)!=0 )
			{
				snd_req_sub(app,KEY_DIR_10,1);
				if( app.genCnt==0 )
				{
					// aryDrw is indexed by selSys and holds eight entries, one per icon. Index 6
					// is null, so item 6 opens the confirm window (genCnt 1, selAsk reset to 0)
					// instead of calling an init.
					if( app.selSys != 6 )
					{
						app.not_flip_cnt=1;
						app.selMnu=10+app.selSys;
						gameSystem.Delegate [ ] aryDrw ={menu_save_init,	//セーブ
														menu_load_init,	//ロード
														menu_skill_init,//スキル
														menu_option_init,//オプション
														menu_zukan_init,//図鑑
														menu_help_init,	//ヘルプ
														null,
														menu_stat_init, //ステータス
														};
						if( app.selMnu==KEY_DIR_SC_UP ){app.gattai_list_flg=true;}
						aryDrw[app.selSys](app);
					}
					else
					{
						app.selAsk=0;
						app.genCnt=1;
					}
				}
				else
				{
					// A nonzero selAsk starts effect 14, whose end is handled at the top of this
					// method; selAsk 0 returns to the grid.
					if( app.selAsk != 0 )
					{
						efe_set(app, 14,10,0,0,0);
					}
					else
					{
						app.genCnt = 0;
					}
				}
			}
		}
	}
	else
	{
		if( app.genCnt == 0 )
		{
			app.selSys = sel_ctrl(app);
		}
		else
		{
			// Holding a joyCnt bit from mask 192 flips selAsk between 0 and 1 through the modulo
			// 2.
			if( (app.joyCnt&192L)!=0 )
			{
				app.selAsk=(app.selAsk+1)%2;snd_req_sub(app,KEY_DIR_9,1);
			}
		}
	}
}


private void menu_sys_draw(gameSystem.GameLib app)
{
	if( app.genCnt == 0 )
	{
		for(int i=0;i<8;i++)
		{
			int x,y,alp;
			// Four columns and two rows, with odd columns offset by KEY_DIR_16; for example i=5
			// gives x=171+160=331 and y=93+KEY_DIR_16+176.
			x=171+(i%4)*160;
			y=93+(i%4)%2*KEY_DIR_16+(i/4)*176;
			alp=100;
			// The selected icon pulses only when sys_save[KEY_DIR_17] is set.
			if( i==app.selSys && app.sys_save[KEY_DIR_17]!=0 )alp=icade_col_par_get();
			if( (i==1 && app.ttlDsp == 0) || sub_menu_lock_chk(app,i)==0 )
			{
				alp=alp*KEY_DIR_ANA_ALL/100;
			}
			int yn;
			// Icon i registers touch key 14+i; while a dialog is open, 0 is passed instead.
			yn=14+i;
			if( app.dialogFlg!=0 )yn=0;
			draw_menu_icon_button(app,fld_menu_idx_tbl[10+i],x,y,100,yn,100,alp,0,0,0,0);
		}
	}
	else
	{
		if( japan )sel_window_draw(app,8,205,menu_sel_str_tbl[4],menu_sel_ans_str_tbl[4],2,app.selAsk,14,0);
		else sel_window_draw(app,8,205,e_menu_sel_str_tbl[4],e_menu_sel_ans_str_tbl[4],2,app.selAsk,14,0);
	}
	if( app.efe_draw_flg != 0 )
	{
		efe_draw(app);
	}
}

private void menu_sys_ret(gameSystem.GameLib app)
{
	// A return during an effect is swallowed, and only the return sound is suppressed.
	if( app.efe_draw_flg != 0 )
	{
		menu_ret_snd_cancel_flg=1;
		return;
	}
	if( app.genCnt == 0 )
	{
		// Outside a battle jump, the parent selector is restored on selMnu and the menu cursors
		// reset before kill_menu.
		if( app.btl_jump==0 )
		{
			app.sftKeyChg2=0;
			sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
			app.selSys=0;
			app.selGrp=0;
			app.selOpt=0;
		}
		else
		{
			app.btl_jump=0;
			app.sftKeyChg=0;
			app.sftKeyChg2=6;
			// Back to the battle menu at selBtlBk, with 4 as the fourth argument when
			// scr_hensu[KEY_DIR_6] is below 100 and 3 otherwise.
			if( app.scr_hensu[KEY_DIR_6]<100 )
			{
				sel_ctrl_sub_init(app,0,app.selBtlBk,4,1,1);
			}
			else
			{
				sel_ctrl_sub_init(app,0,app.selBtlBk,3,1,1);
			}
			app.ply_stat_draw_flg=1;
			app.sync_time=80;
			app.ply_stat_draw_flg=2;
			shared_data.key_spr_not_draw=1;
			shared_data.sys_window_flg|=KEY_DIR_18;
		}
		kill_menu();
	}
	else
	{
		// Inside the confirm window, return just goes back to the grid.
		app.genCnt = 0;
	}
}
	// 課金ショップ ▼

	//
	void initKakinShop(gameSystem.GameLib app,int mode){
		// Mode 1, used by menu_kakin_save_init, keeps isKoukokuClear so that
		// menu_koukoku_clear_init can set it afterwards.
		if(mode==0){
			isKoukokuClear=false;
		}
		indexAutoSaveKakinShop=-1;
		memoPhaseKakinShop=-1;

		isDrawButtonKakinPointShop=false;

		isCheckKakinPoint=false;
		actWaitGoKakinPointThread=false;
		retPhaGoKakinPointThread=-1;
	}

	//
	void exitKakinShop(gameSystem.GameLib app){
		// Releases the image slot loaded by setupSaveChar before the full reset.
		freeSaveChar(app);
		initKakinShop(app,0);
	}

	// セーブ系
	void requestSaveKakinShop(gameSystem.GameLib app,bool bdraw=false){
		int id=indexAutoSaveKakinShop;
		// With slot -1 nothing happens, not even the notification, so a waiting goKakinPointThread
		// proceeds on the next poll. The elapsed time is read before startGameTime is reset, and
		// both saves use that same value.
		if(id!=-1){
			long nowTime=now_get_game_time(app);
			app.startGameTime=currentTimeMillis();
			game_save(app,nowTime,id);
			game_save(app,nowTime,3);
			
			data_idx_save_short(app,app.kakin_hensu,6,0,/*数字いくつ*/app.kakin_hensu.Length);
			
			kakin_point_update(app);
			analytics_item_send(app);
			requestNotifySaveNow(app,bdraw);
		}
	}

	// 金ショップポイントの比較用
	void startCheckKakinPoint(gameSystem.GameLib app,int pha){
		// Only the point screen (phase 2) records a baseline.
		if(pha==2){
			isCheckKakinPoint=true;
			memoKakinPoint=kakin_dat_get(app);
		}
	}

	// 金ポイント購入したか
	bool isBuyKakinPoint(gameSystem.GameLib app){
		bool b=false;
		// True only while checking, with no request pending in kakin_req_flg, and when the total
		// rose: a baseline of 1000 and a current 1500 give true, while an equal or lower total
		// gives false.
		if(isCheckKakinPoint&&kakin_req_flg==0){
			if(memoKakinPoint<kakin_dat_get(app)){//比較用との違い
				b=true;
			}
		}
		return b;
	}

	// 課金ショップ中か
	bool isKakinShop(gameSystem.GameLib app){
		return(app.kakin_shop_flg!=0);
	}

	// 広告はアクティブか
	bool isActiveKoukoku(gameSystem.GameLib app){
		return(!ad_disable_chk());
	}

	// 広告無料化イベントメニュー
	void menu_koukoku_clear_init(gameSystem.GameLib app){
		menu_kakin_save_init(app);

		isKoukokuClear=true;
	}

	// セーブのみ課金ショップメニュー
	void menu_kakin_save_init(gameSystem.GameLib app){
		// Opens the shop menu if it isn't open; the save-only mode 2 and the character are set up
		// only when sys_save[KEY_DIR_ASTER] is nonzero.
		if(app.kakin_shop_flg==0){//課金ショップ
			menu_kakin_init(app);
		}
		if(app.sys_save[KEY_DIR_ASTER]!=0){
			initKakinShop(app,1);
			setupSaveChar(app);
			kakin_menu_save_init(app,2);
			app.kakin_shop_flg=2;
		}
	}

	// 課金ショップTOP戻し
	void returnKakinTopMenu(gameSystem.GameLib app){
		app.sftKeyChg=4;
		app.selSys=0;
		kakin_sel_ctrl_init(app,app.selGrp);
	}

	// 課金ポイント画面へ移行(アイテム画面 -> ポイント画面)
	void changePhaseItemShop(gameSystem.GameLib app)
	{
		app.selItm=2;
		app.selAsk=0;
		app.keep_kakin_point=kakin_dat_get(app);
		// Copies the first 2000 scr_flg entries into mem_flg_btl; both arrays must hold at least
		// 2000.
		for(int i=0; i<2000; i++)
		{
			app.mem_flg_btl[i]=app.scr_flg[i];
		}
	}

	// 課金ショップ移行(課金CMなど -> 課金ショップメニュー -> 課金ポイント画面 -> 課金画面)
	void changePhaseKakinShop(gameSystem.GameLib app,int pha){
		app.selGrp=pha;
		app.selSys=1;
	}

	// 課金ポイント案内 -> 課金ポイント
	void changePhasePointShop(gameSystem.GameLib app){
		// Group 2 maps to bit 1. If that bit is already in sys_save[109], the guide is skipped and
		// the trip goes straight on with the remembered group as retPha; otherwise selGrp stays 2
		// for returnPhasePointShop.
		memoPhaseKakinShop=app.selGrp;
		app.selGrp=2;
		int i=getBitSysKakinPointIn(app.selGrp);
		if((app.sys_save[109]&i)!=0){
			requestGoKakinPointThread(app,app.selGrp,memoPhaseKakinShop);
		}
	}

	// 課金ポイント案内 -> 戻る
	void returnPhasePointShop(gameSystem.GameLib app){
		// Without a remembered group, this goes back to the top menu the same way
		// returnKakinTopMenu does, minus the selector reinit.
		if(memoPhaseKakinShop!=-1){
			app.selGrp=memoPhaseKakinShop;
			memoPhaseKakinShop=-1;
		} else {
			app.selSys=0;
			app.sftKeyChg=4;
		}
	}

	//
	int getBitSysKakinPointIn(int idx){
		// Group 2 gives bit 1, group 3 gives bit 2, and any other group gives 0, meaning no flag.
		int n=0;
		if(idx==2){
			n=1;
		} else if(idx==3){
			n=2;
		}
		return n;
	}

	//
	bool isWaitGoKakinPointThread(){
		return actWaitGoKakinPointThread;
	}

	//
	void checkWaitGoKakinPointThread(gameSystem.GameLib app){
		// Polled each frame; clearing the flag after the call makes the deferred step run once.
		if(actWaitGoKakinPointThread){
			if(isDrawNotifySaveNow()==false)
			{	// ノーティフィケーションが消えたら
				goKakinPointThread(app,retPhaGoKakinPointThread);
				actWaitGoKakinPointThread=false;
			}
		}
	}

	// 課金ショップ案内トレーに出す処理のwait
	void requestGoKakinPointThread(gameSystem.GameLib app,int selGrp,int retPha=-1){
		if(retPha!=-1){
			app.selGrp=retPha;
		} else {
			app.selSys=0;
		}
		// goKakinPointThread later adds 5, so group 3 yields kakin_req_flg 7 and any other group
		// yields 6.
		if(selGrp==3){
			app.kakin_jump_flg=2;
		} else {
			app.kakin_jump_flg=1;
		}
		// bdraw true adds the full-screen dark fill under the notification.
		requestSaveKakinShop(app,true);
		actWaitGoKakinPointThread=true;
		retPhaGoKakinPointThread=retPha;
	}

	// 課金ショップ案内トレーに出す処理
	void goKakinPointThread(gameSystem.GameLib app,int retPha=-1){
		if(app.review_flg==0){
			interstitial_request_cancel_flg=1;
		}
		// kakin_jump_flg 1 gives 6 and 2 gives 7; the value 3 leaves kakin_req_flg untouched.
		if(app.review_flg==0 && app.kakin_jump_flg!=3){
			kakin_req_flg=(app.kakin_jump_flg+5);
			back_draw_cnt=3;
		}
		int n,pha;
		// A return group forces request 6 and phase 2, so startCheckKakinPoint records a baseline.
		if(retPha!=-1){
			kakin_req_flg=6;
			app.selGrp=retPha;
			pha=2;//課金ポイント画面(検査用)
		} else {
			app.selSys=0;
			pha=app.selGrp;
		}
		app.kakin_jump_flg=0;
		if(app.kakin_shop_flg==0){//通常から来たとき
			app.mnuFlg=0;
			// -33 is ~32, so this clears bit 0x20 of cptDrw.
			app.cptDrw &= -33;
			app.scr_hensu[7]=0;
		} else {//キャンペーンから来たとき
			app.kakin_shop_flg=1;
		}
		app.sftKeyChg=3;
		app.sftKeyChg2=0;
		if(app.review_flg!=0){
			review_jump_set(app);
		} else {
			startCheckKakinPoint(app,pha);
		}
		kakin_sel_ctrl_init(app,app.selGrp);
		n=getBitSysKakinPointIn(pha);
		// Marks the guide for this phase as seen and saves system data, so changePhasePointShop
		// skips the guide next time; for example, pha 3 sets bit 2.
		if(n!=0 && (app.sys_save[109]&n)==0){
			app.sys_save[109]|=(sbyte)n;
			data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
		}
	}

	// セーブ
	// 課金ショップ専用 PNGに高速アクセス
	void initNotifySaveNow(gameSystem.GameLib app){
		codeNotifySaveNow=string.Empty;//誰の名前にもあてはまらない文字列
		timerNotifySaveNow=0.0f;
	}
	//
	void requestNotifySaveNow(gameSystem.GameLib app,bool bdraw=false){
		gameSystem.Pos2Int pos;
		gameSystem.Pos2Int sca;
		int rot,rgb,alp;
		// The first call, with duration 0, places the control at alpha 0 (the rot variable holds
		// 0); the second fades it to 100 over 0.25 s. With the 1.0 s timer this gives 0.25 s of
		// fade-in, 0.5 s of hold and 0.25 s of fade-out.
		codeNotifySaveNow="NotifySaveNow";
		pos=new gameSystem.Pos2Int(0,574);
		sca=new gameSystem.Pos2Int(100,100);
		rot=0;
		rgb=0xffffff;
		alp=100;
		reqImgCtrl(codeNotifySaveNow,pos,sca,rot,rgb,0.0f,"easeOutExpo");//表示
		reqImgCtrl(codeNotifySaveNow,pos,sca,alp,rgb,0.25f,"easeOutExpo");//表示
		setTimer(ref timerNotifySaveNow,1.0f);
		if(bdraw){
			string str="FillRect";
			pos=new gameSystem.Pos2Int(-screen_ofx,-screen_ofy);
			sca=new gameSystem.Pos2Int(screen_width,screen_height);
			rot=0;
			alp=KEY_DIR_ANA_ALL;
			rgb=0x000000;
			reqImgCtrl(str,pos,sca,rot,rgb,0.0f,"easeOutExpo");//表示
			reqImgCtrl(str,pos,sca,alp,rgb,0.25f,"easeOutExpo");//表示
		}
	}
	//
	bool isDrawNotifySaveNow(){
		return(!codeNotifySaveNow.Equals(string.Empty));
	}
	//
	void ctrlNotifySaveNow(gameSystem.GameLib app){
		if(isDrawNotifySaveNow()){
			string str="FillRect";
			countdownTimer(ref timerNotifySaveNow);
			gameSystem.ImgCtrl ictrl=getClassImgCtrl(codeNotifySaveNow);
			gameSystem.ImgCtrl bctrl=getClassImgCtrl(str);			
			if(ictrl!=null){
				if(bctrl!=null){
					drawFillRect(bctrl);
				}
				drawNotifySaveNow(app,ictrl);
				// After the fade-in completes, the remaining time is reused for the fade to 0;
				// alpDst then becomes 0, so this retarget happens once.
				if(ictrl.alpDst==100 && timerNotifySaveNow<=0.25f){
					int alp=0;
					reqImgCtrl(codeNotifySaveNow,ictrl.pos,ictrl.sca,alp,ictrl.rgb,timerNotifySaveNow,"easeOutExpo");
					if(bctrl!=null){
						reqImgCtrl(str,bctrl.pos,bctrl.sca,alp,bctrl.rgb,timerNotifySaveNow,"easeOutExpo");
					}
				}
			}
			// Clearing the code here is what releases checkWaitGoKakinPointThread.
			if(ictrl==null || isCompletedTimer(ref timerNotifySaveNow)){
				offImgCtrl(codeNotifySaveNow);
				offImgCtrl(str);
				codeNotifySaveNow=string.Empty;
				timerNotifySaveNow=0.0f;
			}
		}
	}
	//
	void drawNotifySaveNow(gameSystem.GameLib app,gameSystem.ImgCtrl ictrl){
		if(ictrl!=null){
			int x,y,alp,dng;
			int t0=0,t1=1,t2=2;
			gameSystem.Pos2Int pos,sca;
			gameSystem.Pos2Int[] tpos={
				new gameSystem.Pos2Int(60,KEY_DIR_6),//クラウド
				new gameSystem.Pos2Int(0,0),//回転マーク
				new gameSystem.Pos2Int(208,-8),//クラウドケーブル
			};
			x=ictrl.pos.x;
			y=ictrl.pos.y;
			sca=ictrl.sca;
			alp=ictrl.alp;
			dng=100;
			pos=tpos[t0];
			draw_ptn_sub2(app,451,x+pos.x,y+pos.y,sca.x,sca.y,0,alp,dng,0,0,0,0,0,0);
			pos=tpos[t1];
			// The rotation mark steps by KEY_DIR_6 per system tick and wraps every KEY_DIR_4
			// ticks.
			int rot=(app.sysTim%KEY_DIR_4)*KEY_DIR_6;
			draw_ptn_sub2(app,446,x+pos.x,y+pos.y,sca.x,sca.y,0,alp,dng,0,0,0,0,rot,0);
			pos=tpos[t2];
			draw_ptn_sub2(app,447,x+pos.x,y+pos.y,sca.x,sca.y,0,alp,dng,0,0,0,0,0,0);
		}
	}
	//
	void drawFillRect(gameSystem.ImgCtrl bctrl){
		fillRectRGB(
			bctrl.pos.x,bctrl.pos.y,bctrl.sca.x,bctrl.sca.y,bctrl.GetRGBA(),0,1
		);
	}
	// 課金ポイント購入ボタン描画
	void requestDrawButtonKakinPointShop(gameSystem.GameLib app){
		isDrawButtonKakinPointShop=true;
		/* タッチ */
		if(japan){
			// A touch is accepted only while the point total is below 15000; the same rule is used
			// for drawing.
			if(kakin_dat_get(app)<15000 && isKeyOnLayoutItem(app.joyTrg,layoutItemButtonKakinPointShop)){
				snd_req_sub(app,KEY_DIR_10,1);
				changePhasePointShop(app);
			}
		} else {
			if(kakin_dat_get(app)<15000 && isKeyOnLayoutItem(app.joyTrg,e_layoutItemButtonKakinPointShop)){
				snd_req_sub(app,KEY_DIR_10,1);
				changePhasePointShop(app);
			}
		}
	}
	// 課金ポイント購入ボタン描画
	void drawButtonKakinPointShop(gameSystem.GameLib app,bool active=false){
		if(isDrawButtonKakinPointShop){
			int alp=100,sca=100;
			int sca_drw,rgb=0xffffff;
			bool ctlItem=false;
			sca_drw=KEY_DIR_ANA_ALL;
			// At 15000 or more, the button is drawn dimmed to KEY_DIR_ANA_ALL and passed as not
			// controllable; active pulses it and tints it yellow.
			if(kakin_dat_get(app)<15000){
				ctlItem=true;
				sca_drw=100;
			}
			if(active){
				sca_drw=sca_drw*icade_col_par_get()/100;
				rgb=0xffff00;
			}
			if(japan){
				drawLayoutItem(app,layoutItemButtonKakinPointShop,ctlItem,alp,sca,sca_drw,rgb,0,0);
			} else {
				drawLayoutItem(app,e_layoutItemButtonKakinPointShop,ctlItem,alp,sca,sca_drw,rgb,0,0);
			}
			isDrawButtonKakinPointShop=false;
		}
	}

	// セーブ案内トレーのキャラ(シャーク) 準備
	void setupSaveChar(gameSystem.GameLib app){
		// Loads into slot KEY_DIR_ALL, the same slot freeSaveChar deletes, then advances the
		// message and the expression.
		image_ptn_set_name_png(app,"set1",KEY_DIR_ALL,st_bup05_ptn,650,KEY_DIR_3,KEY_ALL_WORK_IDX);
		changeSaveCharMsg(app);
		changeSaveCharHyo(app);
	}
	//
	void changeSaveCharMsg(gameSystem.GameLib app){
		if(japan){
			// With a one-entry table, the index stays 0.
			idxSaveCharMsg=(idxSaveCharMsg+1)%fukidasiShopMessageTable.Length;
		} else {
			idxSaveCharMsg=(idxSaveCharMsg+1)%e_fukidasiShopMessageTable.Length;
		}
	}
	//
	void changeSaveCharHyo(gameSystem.GameLib app){
		int[] tbl={0,1,2,3,4};
		int n=idxSaveCharHyo;
		// Draws srnd again until the result differs from the previous value; from the default 0,
		// the first result is 1..4.
		while(n==idxSaveCharHyo){
			idxSaveCharHyo=srnd(app)%tbl.Length;
		}
	}
	//
	void freeSaveChar(gameSystem.GameLib app){
		image_delete(app,KEY_DIR_ALL);
	}

	// セーブ案内トレーのキャラ(シャーク) 描画処理
	void drawSaveChar(gameSystem.GameLib app,int x,int y,gameSystem.RectInt win){
		int px,py,wdh,hgt,ptn,sca,alp,col,ols,len,msg,enc,put;
		int t0=0,t1=1,t2=2,t3=3;
		int btn=KEY_DIR_11;
		gameSystem.Pos2Int pos;
		gameSystem.Pos2Int[] tpos={
			new gameSystem.Pos2Int(410,124),//btnImgMsg
			new gameSystem.Pos2Int(150,KEY_DIR_16),//fukidashi
			new gameSystem.Pos2Int(670,135),//csr
			new gameSystem.Pos2Int(530,360),//btnImgBup
		};
		// sys_key_req below registers the button's rectangle under key KEY_DIR_11, so tapping it
		// raises this bit and cycles the message.
		if((app.joyTrg&(1L<<btn))!=0){
			snd_req_sub(app,KEY_DIR_10,1);
			changeSaveCharMsg(app);
		}
		// setFont changes font_size, so the size is saved here and restored at the end for text
		// drawn after this call.
		enc=font_size;
		alp=100;
		ols=100;
		sca=100;
		/* ボタン 右上*/
		pos=tpos[t0];
		px=x+pos.x;
		py=y+pos.y;
		ptn=448;//button
		wdh=get_ptn_width(app,ptn);
		hgt=get_ptn_height(app,ptn);
		draw_ptn_sub2(app,ptn,px,py,sca,sca,0,ols,alp,0,0,0,0,0,0);
		sys_key_req(btn,px,py,wdh,hgt,1,2);
		/* メッセージ */
		pos=tpos[t1];
		col=0xffff;//colour
		msg=idxSaveCharMsg;
		setFont(0,KEY_DIR_10);
		len=font_size+6;
		put=get_put_flg(1,1,0,0);
		if(japan){
			// The message is placed relative to the button position, since px and py have not
			// moved yet.
			_code_drawString(app,fukidasiShopMessageTable[msg],0,0xffff,px+pos.x,py+pos.y,put,0xffff,len,col);
		} else {
			_code_drawString(app,e_fukidasiShopMessageTable[msg],0,0xffff,px+pos.x,py+pos.y,put,0xffff,len,col);
		}
		/* キャラクター */
		pos=tpos[t2];
		px=x+pos.x;
		py=y+pos.y;
		drawShopChar(app,px,py,win);
		/* 掌 */
		pos=tpos[t3];
		px=x+pos.x;
		py=y+pos.y;
		ptn=449;//hand
		draw_ptn_sub2(app,ptn,px,py,sca,sca,0,ols,alp,0,0,0,0,0,0);//掌のキャラクタ画像
		setFont(0,enc);//font change
	}
	// 課金ショップ立ち絵
	void drawShopChar(gameSystem.GameLib app,int x,int y,gameSystem.RectInt win){
		int alp,sca;
		int btn=KEY_DIR_10;
		// Key KEY_DIR_10 picks a new expression; the same key is passed to menu_bup_draw_sub.
		if((app.joyTrg&(1L<<btn))!=0){
			snd_req_sub(app,KEY_DIR_10,1);
			changeSaveCharHyo(app);
		}
		//
		alp=100;
		sca=100;
		int tbl=5;
		int hyo=6;
		int idx=idxSaveCharHyo;
		int flp=0;
		menu_bup_draw_sub(app,x,y,tbl,hyo,idx,flp,0,-1,btn,0);
		// Patterns 190 and 196 sit at the bottom-right corner and the right edge of win.
		draw_ptn_sub2(app,190,win.x+win.width-KEY_DIR_16,win.y+win.height-KEY_DIR_16,alp,alp,0,sca,alp,0,0,0,0,0,0);
		draw_ptn_sub2(app,196,win.x+win.width-KEY_DIR_5,win.y+(win.height/2-9),alp,alp,0,sca,alp,0,0,0,0,0,0);
	}
	// 金ポイント案内 描画処理
	void drawPointIn(gameSystem.GameLib app,int type){
		string str;
		int cnt,x,y,wdh,hgt,ptn,alp,sca,ftn,col;
		int t0=0,t1=1;
		gameSystem.RectInt rct=new gameSystem.RectInt(6,90,948,290);
		gameSystem.Pos2Int pos;
		gameSystem.Pos2Int[] tpos={
			new gameSystem.Pos2Int(664,-96),//csr
			new gameSystem.Pos2Int(KEY_DIR_ANA_ALL,KEY_DIR_20),//メッセージ
		};
		window_draw(app,rct.x,rct.y,rct.width,rct.height,KEY_DIR_2,0,100);//window
		//メッセージ
		ftn=KEY_DIR_20;
		pos=tpos[t1];
		x=rct.x+pos.x;
		y=rct.y+pos.y;
		if(japan){
			// type indexes the three-entry tables, so it must be 0..2.
			str=shopPointInMessageTable[type];
		} else {
			str=e_shopPointInMessageTable[type];
		}
		_code_drawString(app,str,0,0xffff,x,y,get_put_flg(0,0,0,0),0xffff,ftn,0);//メッセージ
		pos=tpos[t0];
		x=rct.x+pos.x;
		y=rct.y+pos.y;
		drawShopChar(app,x,y,rct);
		//yes or no
		alp=sca=100;
		ptn=KEY_DIR_25;
		wdh=get_ptn_width(app,ptn);
		hgt=get_ptn_height(app,ptn);
		// Two buttons centred on the 960-wide screen, starting at y=407 and 90 px apart; the
		// selected one is yellow and pulses.
		x=(960-wdh)/2;
		y=407;
		col=90;
		ftn=font_size;
		for(cnt=0;cnt<2;cnt++){
			__setColor(app,0xffffff);
			setShadowColor(app,0x000000);
			int i=100;
			if(app.selAsk==cnt){
				__setColor(app,0xffff00);
				i=icade_col_par_get();
			}
			draw_ptn_sub2(app,ptn,x,y,sca,sca,0,alp,i,0,0,0,0,0,0);//button
			sys_key_req(14+cnt,x,y,wdh,hgt,1,2);//14,15=yes,no
			if(japan){
				// Button cnt shows ask_str[1-cnt], so the first button shows entry 1.
				str=ask_str[1-cnt];
			} else {
				str=e_ask_str[1-cnt];
			}
			drawString_sub(app,str,x+wdh/2,y+(hgt-ftn)/2,9);
			y+=col;
		}
	}
	// 課金ショップ 上部背景
	void drawKakinShopBack(gameSystem.GameLib app){
		int x,y,wdh,ptn,alp,sca,par;
		int[] tbl={504,503,505};
		gameSystem.RectInt rct=new gameSystem.RectInt(0,0,960,640);
		x=rct.x+2;
		y=rct.y+2;
		sca=100;
		alp=100;
		par=100;
		// The three patterns are laid side by side from x=2, each shifted by the width of the one
		// before, and the frame window is drawn over the full 960x640.
		for(int n=0;n<tbl.Length;n++){
			ptn=tbl[n];
			wdh=get_ptn_width(app,ptn);
			draw_ptn_sub2(app,ptn,x,y,sca,sca,0,alp,par,0,0,0,0,0,0);
			x+=wdh;
		}
		window_draw(app,rct.x,rct.y,rct.width,rct.height,1,11,100);
	}
	// 専用PNGに高速アクセス 課金UPサンクスダイアログ
	void initThanksDialog(gameSystem.GameLib app){
		codeThanksDialog=string.Empty;//誰の名前にもあてはまらない文字列
		timerThanksDialog=0f;
	}
	//
	void requestThanksDialog(gameSystem.GameLib app){
		gameSystem.Pos2Int pos;
		gameSystem.Pos2Int sca,scaDst;
		int rot,rgb,alp;
		codeThanksDialog="ThanksDialog";
		pos=new gameSystem.Pos2Int(480,320);
		sca=new gameSystem.Pos2Int(0,0);
		scaDst=new gameSystem.Pos2Int(100,100);
		rot=0;
		alp=KEY_DIR_ANA_ALL;
		rgb=0x000000;
		// The dialog grows from scale 0 at the screen centre to 100 over 0.5 s, while the black
		// fill goes to KEY_DIR_ANA_ALL.
		reqImgCtrl(codeThanksDialog,pos,sca,rot,rgb,0.0f,"easeOutExpo");//表示
		reqImgCtrl(codeThanksDialog,pos,scaDst,alp,rgb,0.5f,"easeOutExpo");//表示
		setTimer(ref timerThanksDialog,1.25f);
		phaThanksDialog=0;
	}
	//
	void checkRequestThanksDialog(gameSystem.GameLib app){
		if(isDrawThanksDialog()==false && isBuyKakinPoint(app)){
			// Disarming here means one purchase shows the dialog once; another needs a fresh
			// startCheckKakinPoint.
			isCheckKakinPoint=false;
			requestThanksDialog(app);
		}
	}
	//
	bool isDrawThanksDialog(){
		return !(codeThanksDialog.Equals(string.Empty));
	}
	//
	void ctrlThanksDialog(gameSystem.GameLib app){
		if(isDrawThanksDialog()){
			countdownTimer(ref timerThanksDialog);
			gameSystem.ImgCtrl ictrl=getClassImgCtrl(codeThanksDialog);
			if(ictrl!=null){
				drawThanksDialog(app,ictrl);
			}
			// Phase 0 ends by shrinking to scale 0 at alpha 0 (rot holds 0) over 0.5 s; when phase
			// 1 ends, the control is removed, for about 1.75 s in total.
			if(phaThanksDialog==0 && isCompletedTimer(ref timerThanksDialog)){
				gameSystem.Pos2Int pos=new gameSystem.Pos2Int(0,0);
				int rot=0;
				reqImgCtrl(codeThanksDialog,ictrl.pos,pos,rot,ictrl.rgb,0.5f,"easeOutExpo");
				setTimer(ref timerThanksDialog,0.5f);
				phaThanksDialog=1;
			}
			else if(phaThanksDialog==1 && isCompletedTimer(ref timerThanksDialog)){
				offImgCtrl(codeThanksDialog);
				codeThanksDialog=string.Empty;
				timerThanksDialog=0f;
			}
		}
	}
	//
	void drawThanksDialog(gameSystem.GameLib app,gameSystem.ImgCtrl ictrl){
		if(ictrl!=null){
			int x,y,wdh,hgt;
			x=-screen_ofx;
			y=-screen_ofy;
			wdh=screen_width;
			hgt=screen_height;
			fillRectRGB(x,y,wdh,hgt,ictrl.GetRGBA(),0,1);//おこずかいUP発動後の背景色
			// ictrl.sca.x fills the argument slot that drawButtonKakinPointShop uses for alp, so
			// the layout follows the zoom.
			drawLayoutItem(app,layoutItemThanksDialog,true,ictrl.sca.x,100,100,0xffffff,0,0);
		}
	}
	// 課金ショップ メニュー部
	void menu_kakin_init(gameSystem.GameLib app){
		// selOptSta keeps selSys so menu_kakin_ret can restore it when the shop closes.
		app.selOptSta=app.selSys;
		app.selGrp=0;
		app.selSys=0;
		app.selOdr=0;
		app.selCurSubPos=0;
		app.itemIdx=0;
		app.itemIdxSta=0;
		app.sftKeyChg=4;
		app.sftKeyChg2=0;
		app.player_max=(sbyte)player_num_get(app);
		kakin_sel_ctrl_init(app,0);
		app.kakin_shop_flg=1;
		app.gatya_event_flg=0;
		app.cptDrw |= 0x04000000;
		add_menu(new gameSystem.Delegate(menu_kakin_ctrl),new gameSystem.Delegate(menu_kakin_draw),new gameSystem.Delegate(menu_kakin_ret));
		app.selEqu=0;
		app.sub_cock_draw_cancel_flg=1;
	}

	// 課金ショップ メニュー部
	void menu_kakin_ctrl(gameSystem.GameLib app){
		kakin_chk_ctrl(app);
	}

	// 課金ショップ メニュー部
	void menu_kakin_draw(gameSystem.GameLib app){
		// The 0x04000000 bit is set again every frame while the shop is drawn.
		app.cptDrw |= 0x04000000;
		if(app.kakin_shop_flg==1 && app.scut_kakin_flg!=0 && app.selSys==0){
			app.sftKeyChg=3;
		}
	}

	// 課金ショップ メニュー部
	void menu_kakin_ret(gameSystem.GameLib app){
		kakin_chk_ctrl(app);
		menu_ret_snd_cancel_flg=1;
		// Only kakin_shop_flg 99 tears the shop down; any other return just runs kakin_chk_ctrl.
		if(app.kakin_shop_flg==99){
			app.selOpt=1;
			app.kakin_shop_flg=0;
			app.selSys=app.selOptSta;
			sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
			app.sub_cock_draw_cancel_flg=0;
			kill_menu();
			exitKakinShop(app);
		}
	}
	
	//============バトルコンボ関係メニュー 未使用=====================
	//バトルコンボ情報初期化
	void bcombo_data_init(gameSystem.GameLib app){
	}
	//コンボ名称初期化
	void bcom_name_set(gameSystem.GameLib app,int chr_no,int bcom_idx){
	}
	//所持コンボ最大数取得
	int bcom_set_max_get(gameSystem.GameLib app,int chr){
		int set_max=0;
		return set_max;
	}
	//コンボのパーツ最大数取得
	int bcom_parts_set_max_get(gameSystem.GameLib app,int chr,int combo_no){	
		int set_max=0;
		return set_max;
	}
	//コンボ名称読み込み
	void bcname_data_get(gameSystem.GameLib app,int chr_no,int bcon_idx){		
	}
	//
	void bskill_data_chk(gameSystem.GameLib app){	
	}
	//コンボ単位のコスト取得
	int combo_cost_get(gameSystem.GameLib app,int chr,int combo_sel){
		int cost=0;
		return cost;
	}
	//コンボセット中技説明描画
	void combo_setumei_draw(gameSystem.GameLib app,int chr,int combo_sel,int x,int y){		
	}
	//技が使用可能かチェック
	int combo_skill_use_chk(gameSystem.GameLib app,int chr,int skl_no){
		int use=0;//使用可能か
		return use;
	}
	//魔法リスト作成
	void magic_list_set(gameSystem.GameLib app,int mag_chr,int zoku,int mode){
		// Builds have_item_list from the 72 skills. Skill i is kept when its bit i+1 is set,
		// skill_data_tbl[i][2] is below KEY_DIR_SC_UP or mode is nonzero, and it matches the zoku
		// rule. That rule is the zoku-1 bit below KEY_DIR_SHARP, or zoku 3 from there on, plus the
		// slot checks in the next condition.
		app.have_item_list_max=0;
		for(int i=0;i<72;i++){
			if( sint_bit_get(app,app.scr_hensu,602+mag_chr*KEY_DIR_1,KEY_DIR_1,i+1)!=0 ){
				if( (skill_data_tbl[i][2]<KEY_DIR_SC_UP)||(mode!=0) ){
					if( ( (skill_data_tbl[i][1]&(1<<(zoku-1)) ) != 0 && (i<KEY_DIR_SHARP)) || ((zoku == 3) && (i >= KEY_DIR_SHARP)) ){
				 		if( (i>=KEY_DIR_SHARP)||(zoku == app.scr_hensu[864+mag_chr*4]) || (mode == 1) || (( zoku == app.scr_hensu[865+mag_chr*4] ) && (app.scr_hensu[840+mag_chr] >= (skill_data_tbl[i][6]))) || (( zoku == app.scr_hensu[866+mag_chr*4] ) && (app.scr_hensu[848+mag_chr] >= (skill_data_tbl[i][6]))) || (( zoku == app.scr_hensu[867+mag_chr*4] ) && (app.scr_hensu[856+mag_chr] >= (skill_data_tbl[i][6])))){
				   		  app.have_item_list[app.have_item_list_max++]=(short)(i);
				   		}
				   	}
				   }
			   }
		}
	}
	//コンボ名称入力画面へ移動
	void bcombo_name_input_init(gameSystem.GameLib app,int chr,int idx){
	}
	//表示する所持コンボ最大数取得
	int get_now_bcombo_max(gameSystem.GameLib app){
		return 3;
	}
	//表示するコンボパーツ最大数取得
	int get_now_bcombo_parts_max(gameSystem.GameLib app){
		return 4;		
	}
	//コンボメニュー初期化
	void menu_bcombo_init(gameSystem.GameLib app){
	}
	//コンボメニュー制御
	void menu_bcombo_ctrl(gameSystem.GameLib app){
	}
	//コンボメニュー描画
	void menu_bcombo_draw(gameSystem.GameLib app){
	}
	//コンボメニュー終了
	void menu_bcombo_ret(gameSystem.GameLib app){
	}
	//==============================================
	int chk_name_idx(string head){
		int ret,i;
		ret=-1;
		// Exact string match; returns the first index found, or -1 when absent.
		for(i=0;i<e_zukan_kasira_str.Length;++i){
			if(head == e_zukan_kasira_str[i]){
				ret = i;
				break;
			}
		}
		return ret;
	}
	void name_insert(int idx,int head,int len){
		// Builds a copy one longer with the marker -2-head at idx, shifting the rest up; for
		// example, head 3 gives -5. idx must not exceed len, and len must not exceed the current
		// length.
		short[] work = new short[len+1];
		Array.Copy(mon_zukan_narabi_tbl_w, 0, work, 0, idx);
		Array.Copy(mon_zukan_narabi_tbl_w, idx, work, idx+1, len-idx);
		work[idx] = (short)(-2-head);
		mon_zukan_narabi_tbl_w = null;
		mon_zukan_narabi_tbl_w = work;
	}
}
