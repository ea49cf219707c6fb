/*
 * Draws each scroll view of the field screen and keeps the per-view camera state, initialises
 * character and game state at map entry or game start, and supplies the low-level character sprite
 * helpers. gctrl_v2_ctrl_draw loops over one or two views. For each view, a push copies that
 * view's stored scroll fields into the shared app fields, the map and character layers are drawn
 * in a fixed order, and a pop writes the shared fields back into the view's slot. Every other
 * drawing routine reads scr_ofs_x, scr_put_dot_size_x and draw_chr_line, so they only give the
 * right result between a push and a pop. The draw_chr_* helpers clip a pattern rectangle to the
 * current view and queue a sprite request, which the SprReqSort/SprReqTrans pairs in the draw loop
 * then flush.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Mini-map position for the frame being drawn. Each view's drawing resets it to -1 once that
	/// view is done.
	/// </summary>
	int mini_map_posi = -1;
	/// <summary>
	/// Copy of mini_map_posi taken before the reset, so the previous value can still be read after
	/// the reset.
	/// </summary>
	int mini_map_posi_w = -1;
	//----------------gsys_draw.cs---------------

	// カメラ設定に関する定数

	// 共有データ構造体

	// キャラ画像の切り出し: 1 パターン 6 個 (x, y, w, h, ずらし x, y)、1024 パターン (433 番まで使う)。
	// 切り出し位置は画像の側に無いので 0。
	short[]			chr_ptn = new short[1024 * 6];

	/// <summary>
	/// Ten-step pulse for the next-position marker, indexed by (sysTim/4)%10, so one cycle lasts 40
	/// ticks. The draw call passes 100 minus the entry, which gives 0,10,25,40,50,40,25,10,0,0.
	/// </summary>
	int[] mark_alpha_tbl = new int[] {100, 90, 75, 60, 50, 60, 75, 90, 100, 100};

	/// <summary>
	/// Per-frame field draw. scr_hensu[290] is the last view index: 0 gives one full-screen view, 1
	/// gives two views, each scrolled with the half-width arguments. scr_hensu[291+a] holds the
	/// character that view a follows.
	/// </summary>
	void gctrl_v2_ctrl_draw( GameLib app )
	{
		top_draw_chr_init( app );

		// v2_table.v2_ctrl_draw

		for( int a=0 ; a<=app.scr_hensu[290] ; a++ ){
			app.v2_scr_idx = a;
			app.v2_scr_chr = app.scr_hensu[291+a];
			v2_scr_push( app,a );
			// While zoom is active, clipping stays off for this view's drawing; the matching line
			// after the drawing turns it back on.
			if( layer_zoom[1]!=1.0f || zoom_normal_flg!=0 ) { clip_enable_flg = false; }
			if( app.scr_hensu[290] == 0 ){
				/* 方向により座標に加算	*/
				gctrl_scroll_map( app,app.gchr_x[app.v2_scr_chr],app.gchr_y[app.v2_scr_chr],0,0,screen_width,screen_height,0 );
			}
			else{
				gctrl_scroll_map( app,app.gchr_x[app.v2_scr_chr],app.gchr_y[app.v2_scr_chr],screen_width/2,0,screen_width/2,screen_height,0 );
			}

			// Save the value before the reset at the end of this view's drawing.
			mini_map_posi_w = mini_map_posi;

			// When scr_flg[59] is non-zero, the whole map and character pass is skipped for this
			// view.
			if( app.scr_flg[59]==0 ){
				// Map layers are interleaved with character passes in the order 0, then
				// char_disp_sub2, then 2, then a sprite flush, then the effects, then char_disp,
				// then 1 and 3, then map_obj characters. Reordering them changes what overlaps
				// what.
				gctrl_scr_map_write( app,app.v2_scr_ofs_x[a],app.v2_scr_ofs_y[a],0 );

				char_disp_sub2( app );

				gctrl_scr_map_write( app,app.v2_scr_ofs_x[a],app.v2_scr_ofs_y[a],2 );

				// Flushes the sprite requests queued so far, so the lower layers are composited
				// before the effects and normal characters are queued.
				SprReqSort(0, shared_data.spr_req_cnt);
				SprReqTrans(0, shared_data.spr_req_cnt, 1);

				cobweb_draw( app );


				/* 足跡表示	*/
				DrawFootPrint(app);

				// debug.as の gsys.imageEffect.draw();
				ImageEffect.Draw();

				char_disp( app );							// 通常キャラ表示
				gctrl_scr_map_write( app,app.v2_scr_ofs_x[a],app.v2_scr_ofs_y[a],1 );
				gctrl_scr_map_write( app,app.v2_scr_ofs_x[a],app.v2_scr_ofs_y[a],3 );
				char_disp_sub( app );						// map_objキャラ表示

				// 目印
				if( app.ply_next_pos_disp_x >= 0 && app.ply_next_pos_disp_y >= 0 && app.ply_next_talk_id != 9999 )
				{
					// Converts the marker's map position to view coordinates, using the same
					// scroll and write offsets as the map. Only x includes map_stop_err_ofx.
					int mx = app.ply_next_pos_disp_x-app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
					int my = app.ply_next_pos_disp_y-app.scr_y + app.map_write_ofy               - screen_ofy;

					draw_ptn_sub2( app,145+0,mx+4,my+KEY_DIR_18,100,100,0,100-mark_alpha_tbl[(app.sysTim/4)%10],100,0,0,0,0,0,0 );
				}

				// 3Dパーツ描画
				if( shared_data.sys_flag_3gs!=0 ) {
					// sys_flag_3gs is cleared only while the 3D-part requests are sorted and
					// transferred, then put back, so later code still sees the original value.
					int spr_req_save = shared_data.sys_flag_3gs;
					shared_data.sys_flag_3gs = 0;
					SprReqSort(0, shared_data.spr_req_cnt);
					SprReqTrans(0, shared_data.spr_req_cnt, 1);
					shared_data.sys_flag_3gs = spr_req_save;
				}

				fukidasi_draw( app );

				map_top_obj_chk( app );
				map_top_obj_draw( app );

				top_draw_chr_disp( app );

					
		        // Final flush for this view, covering balloons, top objects and top characters.
		        SprReqSort(0, shared_data.spr_req_cnt);
        	    SprReqTrans(0, shared_data.spr_req_cnt, 1);

				mini_map_posi = -1;
			}
			else{
				__setColor( app,0x000000 );
				_fillRect( 0,0,1,1 );			// マップチップ描画用サーフェスへの描画がおかしくなるのを防ぐため
			}
			// Restores clipping if the earlier zoom check turned it off.
			if( layer_zoom[1]!=1.0f || zoom_normal_flg!=0 ) { clip_enable_flg = true; }
			// Must pair with the push above, or the next view would start from this view's scroll
			// fields.
			v2_scr_pop( app,a );
		}

		// The mini-map is skipped in phase KEY_DIR_27. In phase KEY_DIR_SC_DN it is skipped while
		// a menu is open or scr_flg[KEY_DIR_MAX] is set.
		if( app.gamPha!=KEY_DIR_27 && ((app.mnuFlg==0 && app.scr_flg[KEY_DIR_MAX]==0) || app.gamPha!=KEY_DIR_SC_DN) ) {
			// Because && binds tighter than ||, this reads: (scroll unlocked and no message wait)
			// or scr_hensu[3] is one of the four listed values.
			if( !Scr_lock_chk(app) && app.scr_msg_wait==0  || (app.scr_hensu[3]==KEY_DIR_25 || app.scr_hensu[3]==KEY_DIR_26 || app.scr_hensu[3]==KEY_DIR_12 || app.scr_hensu[3]==KEY_DIR_13) ) {
				if( app.scr_hensu[290]>0 ) {
					// With two views, the mini-map is drawn under the view state of whichever view
					// follows plyIdx. The state is pushed so the mini-map uses that view's
					// offsets.
					for (int a=app.scr_hensu[290] ; a>=0 ; a--){
						app.v2_scr_idx = a;
						app.v2_scr_chr = app.scr_hensu[291+a];
						v2_scr_push( app,a );
						if( app.v2_scr_chr==app.plyIdx ) {
							mini_map_draw(app);
						}
						v2_scr_pop( app,a );
					}
				} else {
					mini_map_draw(app);
				}
			}
		}

		// v2_table.v2_ctrl_draw_1
		if( app.scr_hensu[290]!=0 ) {
			// Divider between the views: a 2-pixel white strip centred on view 1's left edge, as
			// tall as view 1's dot height.
			__setColor( app,0xffffff );
			_fillRect( app.v2_scr_ofs_x[1]-1,app.v2_scr_ofs_y[1],2,app.v2_scr_put_dot_size_y[1] );
		}

		map_floor_num_sp_get( app );
		if( app.map_floor_num_flo!=0 ) { map_floor_num_draw( app ); }

		req_flush(1);

		// The 2D request queue is reset with the camera layer's zoom before the top objects are
		// drawn, so those use the camera zoom rather than the per-view map settings.
		g2d_req_init(layer_zoom[cam_layer]);
		map_top_obj_draw2( app );

		top_half_draw(app);

	}

	#region gsys_scroll
	/// <summary>
	/// Loads view idx's saved scroll state into the shared scroll fields. v2_scr_x/y become
	/// scr_now, and v2_old_scr_x/y become scr_x/y.
	/// </summary>
	void gctrl_v2_scr_push( GameLib app,int idx )
	{
		app.add_scr_x	= app.v2_add_scr_x[idx];
		app.add_scr_y	= app.v2_add_scr_y[idx];
		/* 同一キャラの表示画面間でスクロールの時差を生じさせないため	*/
		app.scr_x = app.scr_y = -1;
		app.scr_now_x	= app.v2_scr_x[idx];
		app.scr_now_y	= app.v2_scr_y[idx];
		app.scr_x		= app.v2_old_scr_x[idx];
		app.scr_y		= app.v2_old_scr_y[idx];
		app.scr_min_x	= app.v2_scr_min_x[idx];
		app.scr_min_y	= app.v2_scr_min_y[idx];
		app.scr_max_x	= app.v2_scr_max_x[idx];
		app.scr_max_y	= app.v2_scr_max_y[idx];
		app.scr_put_size_x		= app.v2_scr_put_size_x[idx];
		app.scr_put_size_y		= app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x	= app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y	= app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x			= app.v2_scr_ofs_x[idx];
		app.scr_ofs_y			= app.v2_scr_ofs_y[idx];
	}

	/// <summary>
	/// Inverse of the push. scr_now is written to both v2_scr_x and v2_scr_now_x, so the next push
	/// resumes from where this frame's scroll ended.
	/// </summary>
	void gctrl_v2_scr_pop( GameLib app,int idx )
	{
		app.v2_old_scr_x[idx]			= app.scr_x;
		app.v2_old_scr_y[idx]			= app.scr_y;
		app.v2_scr_x[idx]				= app.scr_now_x;
		app.v2_scr_y[idx]				= app.scr_now_y;
		app.v2_add_scr_x[idx]			= app.add_scr_x;
		app.v2_add_scr_y[idx]			= app.add_scr_y;
		app.v2_scr_now_x[idx]			= app.scr_now_x;
		app.v2_scr_now_y[idx]			= app.scr_now_y;
		app.v2_scr_min_x[idx]			= app.scr_min_x;
		app.v2_scr_min_y[idx]			= app.scr_min_y;
		app.v2_scr_max_x[idx]			= app.scr_max_x;
		app.v2_scr_max_y[idx]			= app.scr_max_y;
		app.v2_scr_put_size_x[idx]		= app.scr_put_size_x;
		app.v2_scr_put_size_y[idx]		= app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx]	= app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx]	= app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx]			= app.scr_ofs_x;
		app.v2_scr_ofs_y[idx]			= app.scr_ofs_y;
	}

	/// <summary>
	/// Stores only the clamp limits for view idx. They reach the shared fields at the next push.
	/// </summary>
	void gctrl_v2_scr_stop_set( GameLib app,int idx,int min_x,int min_y,int max_x,int max_y )
	{
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	/// <summary>
	/// Layout (followed character, sizes, offsets) is replaced only when map_continue_flg is set or
	/// bit 2048 of scr_hensu[4000] is clear. The view position always jumps to character chr.
	/// </summary>
	void gctrl_v2_scr_data_set( GameLib app,int idx,int chr,int ofs_x,int ofs_y,int put_x,int put_y,int put_dot_x,int put_dot_y )
	{

		if( app.map_continue_flg!=0 || (app.scr_hensu[4000]&2048)==0 ) {
			app.scr_hensu[291+idx] = (short)chr;
			app.v2_scr_put_size_x[idx]		= put_x;
			app.v2_scr_put_size_y[idx]		= put_y;
			app.v2_scr_put_dot_size_x[idx]	= put_dot_x;
			app.v2_scr_put_dot_size_y[idx]	= put_dot_y;
			app.v2_scr_ofs_x[idx]			= ofs_x;
			app.v2_scr_ofs_y[idx]			= ofs_y;
		}

		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
	}

	/// <summary>
	/// Returns 1 only when chr is followed by view 1 and not by view 0. Otherwise, including when
	/// both views follow chr, it returns 0.
	/// </summary>
	int gctrl_v2_chr_view_idx_get( GameLib app,int chr )
	{
		if( app.scr_hensu[292]==chr && app.scr_hensu[291]!=chr ) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Returns the first view whose area contains any part of chr's box, with the area extended 60
	/// dots to the left and top, or -1 if none does. Example: view x 100, width 480; character x
	/// 50, size 20: 70&gt;40 and 50&lt;580, so it counts as inside.
	/// </summary>
	int gctrl_v2_chr_view_idx_area_get( GameLib app,int chr )
	{
		int a;
		int px = app.gchr_x[chr];
		int py = app.gchr_y[chr];
		int sx = app.gchr_atr_size_x[chr];
		int sy = app.gchr_atr_size_y[chr];

		for( a=0 ; a<=app.scr_hensu[290] ; a++ ){
			// スクロールビューの範囲内
			if( px+sx>app.v2_scr_x[a] - 60	&& px<app.v2_scr_x[a]+app.v2_scr_put_dot_size_x[a]
			&&	py+sy>app.v2_scr_y[a] - 60	&& py<app.v2_scr_y[a]+app.v2_scr_put_dot_size_y[a] )
			{
				return a;
			}
		}
		return -1;
	}

	// スクロールビュー切り替え
	void gctrl_char_view_change( GameLib app,int num )
	{
		// Stop limits come from the character's position and end up in scr_min/max, which the code
		// below copies into the view slot.
		gctrl_map_stop_set( app,app.gchr_x[num],app.gchr_y[num] );	// マップ止め限界セット

		if( app.scr_hensu[290] == 0 ){
			// カメラ座標調整
			gctrl_scroll_base_pos_get( app,app.gchr_x[num],app.gchr_y[num] );		/* 基準位置の取得	*/
				// The base position is read back from scr_now_x/y and stored as the view's scroll
				// position, so the camera jumps rather than scrolls.
				app.v2_scr_x[0]	= app.scr_now_x;
				app.v2_scr_y[0]	= app.scr_now_y;
			app.scr_hensu[291] = (short)num;

			/* スクロール停止データをセット	*/
			gctrl_v2_scr_stop_set( app,0,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y );
		}
		else {
			// Only a view that already follows num is updated. If neither view does, only the stop
			// set and the counter change.
			for( int a=0 ; a<2 ; a++ ) {
				if( app.scr_hensu[291+a] == num ){
					/* スクロール座標調整	*/
					gctrl_scroll_base_pos_get( app,app.gchr_x[num],app.gchr_y[num] );	/* 基準位置の取得	*/
						app.v2_scr_x[a]	= app.scr_now_x;
						app.v2_scr_y[a]	= app.scr_now_y;

					/* スクロール停止データをセット	*/
					gctrl_v2_scr_stop_set( app,a,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y );
					break;
				}
			}
		}
		// Increments the scroll re-initialisation counter rather than setting it, so repeated view
		// changes in one frame add up.
		app.next_sroll_init += 5;
	}

	int gctrl_v2_chr_view_chk( GameLib app,int chr )
	{
		// View 0 wins when both views follow chr. -1 means chr is not followed by any view.
		if( app.scr_hensu[291] == chr ) { return 0; }
		if( app.scr_hensu[290]==1 && app.scr_hensu[292]==chr ) { return 1; }
		return -1;
	}

	#endregion //gsys_scroll

	// キャラゲーム情報初期化・ゲームスタート時の初期化
	void gctrl_gchr_init( GameLib app )
	{
		// v2_table.gctrl_game_init

		app.move_masu_flg = 0;									// マス目移動フラグ (0:8方向移動ではない　1:マス目移動になる）
		// Resets the per-map state of characters, player, items and scroll. It runs on every map
		// entry, unlike gctrl_game_init, which only runs at game start.
		app.not_worp_dialog_flg = 0;							// 放送室見つける前にドアを触っても入れない

		// v2_table.gctrl_gchr_init

		app.chr_disp_off_x = app.chr_disp_off_y = 0;
		app.omori_wit_old = app.omori_wit = -1;

		// item
		for( int a=0 ; a<8 ; a++ ) { app.itemDspCnt[a] = 0; }
		for( int a=0 ; a<1 ; a++ ) { app.tama_flg[a] = 0; }

		// ply_effect
		ply_efe_draw_clr( app );

		// Chained assignment: movKey, magTrg, sikake_idx_max, lif_idx_max and play_lock_cnt all
		// become 0.
		app.play_lock_cnt	= (sbyte)(app.lif_idx_max		= (sbyte)(app.sikake_idx_max	= (sbyte)(app.magTrg	= (sbyte)(app.movKey = 0))));
		// A max of -1 with start 0 marks these index ranges as empty.
		app.mst_idx_sta = 0;app.mst_idx_max = -1;
		app.brk_idx_sta = 0;app.brk_idx_max = -1;
		app.flo_idx_max		= 0;
		app.flo_ply_sub_flg	= 0;
		app.scr_flg[KEY_DIR_1]		= 0;
		app.iniMesFlg = 0;
		app.selSys = app.selMnu = app.selItm = app.selEqu = 0;
		app.mnuFlg = app.plyDth	= 0; app.magSelFlg	= 0;
		app.squ_hit_cnt			= 0;

		app.brkChrIdx = -1;

		app.item_chk_cnt = 1;	// セーブとロードをしたときに、取れないと判定されてしまうため

		for( int a=0 ; a<2 ; a++ ) { app.ply_rep_pos_flg[a] = 0; }

		for( int a=0 ; a<180 ; a++ ) { app.gchr_flg[a] = app.gchr_flg2[a] = 0; }

		app.draw_chr_zoom = 100;
		// Rounds the screen height up to a multiple of 60. For example, 1000 gives 1059/60 = 17,
		// and 17*60 = 1020. The draw helpers clip y against this line.
		app.draw_chr_line = (short)((screen_height+60-1)/60)*60;
		app.draw_fall_line = 0;
		app.draw_chr_line_fall[0] = app.draw_chr_line_fall[1] = (short)((screen_height+60-1)/60)*60;
		app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
		app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;
		app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;

		// ホラー用
		app.pshChr = app.pshCnt = -1;

		// イベント用に会話対象キャラの無効化
		app.eveChrCnt = 0;

		// talk_enableを操作したBOXを無効化
		app.tboxIdx = -1;

		app.mov_vec = app.mov_joy_old = 0;

		move_chr_init( app );

		//---- 進入方向より座標取得 ----//

		/* 移動方向により主人公の座標修正	*/
		app.player_walk_end_flg			= app.player_walk_end_flg_bk;
		// The saved walk-end flag is consumed once: it is moved into the live flag, then the saved
		// value is cleared.
		app.player_walk_end_flg_bk	= 0;

		// マップデータの上下フラグクリア
		for( int a=0 ; a<app.map_size_x ; a++ ) {
			for( int b=0 ; b<app.map_size_y ; b++ ) {
				// Clears bit 8192 in every map cell, leaving all other bits unchanged.
				app.map_data[a][b] &= ~8192;
			}
		}

		/* 移動方向により主人公の座標修正	*/
		/* スクロール座標調整	*/
		app.next_sroll_init	= 2;
		// A scroll position no real position can match, together with next_sroll_init = 2, forces
		// a full scroll setup instead of a smooth scroll.
		app.scr_x = app.scr_y = -9999;

		//安全地帯へもどされた時のためのフラグ初期化
		app.map_jamp_flg = true;

		app.add_scr_x		= 
		app.add_scr_y		= 0;

		app.ply_sub_num		= 
		app.ply_sub_jmp_flg = 
		app.ply_sub_mov_flg	= 
		app.ply_sub_jmp_vec	= 
		app.ply_chg_flg		= 
		app.ply_ent_flg		= 
		app.ply_srp_flg		= 
		app.ply_buf_chk		= 
		app.ply_sub_srp_flg	= 0;

		app.ply_act_flg = app.ply_act_num = -1;
		app.old_ply_act_num = -1;

		app.ply_efe_dis		= 0;
		app.chr_eve_num		= 
		app.chr_eve_num_sub	= -1;
		app.ply_jmp_cnt		= 0;
		app.ply_hit_mst		= 0;
		app.ply_srp_cnt		= 
		app.ply_sub_srp_cnt	= 
		app.ply_wit_cnt		= 0;

		app.ply_sub_jmp_flg_wait = 0;

		/* 落下演出の為の足場サイズデータ消去	*/
		app.chr_eve_fal_siz = 0;

		// Player effect 5 is kept across the reset. Any other effect is cancelled.
		if( app.ply_efe_num != 5 ) {
			app.ply_efe_num = app.ply_efe_cnt = -1;
			app.ply_efe_vec		= 
			app.ply_efe_level	= 0;
		}
		app.mag_atk_cnt = 0;
		app.not_mag_cnt = 0;

		app.worp_chr_idx	= 
		app.ship_chr_idx	= 
		app.ship_ori_idx	= 
		app.bomb_chr_idx	= -1;
		app.bom_act_pha		= 0;

		// Looks up the floor start index for the area pair held in scr_hensu[299] and [300].
		app.flo_start_idx	= get_map_item_num2( app,app.scr_hensu[299],app.scr_hensu[300],0 );	// 足場のスタート位置
		app.lif_thw_flg		= 0;	// 救命浮輪

		// 敵の行動値
		app.mst_eve_cnt		= app.mst_eve_suc = 0;
		for( int a=0 ; a<KEY_DIR_6 ; a++ ) { app.mst_eve_pat[a] = 0; }

		// 動く仕掛け
		for( int a=0 ; a<10 ; a++ ) { app.brk_hit_cnt[a] = app.brk_hit_atr[a] = 0; }

		// トラップ
		for( int a=0 ; a<KEY_ALL_WORK_IDX ; a++ ) { app.worp_flg[a] = 0; }

		app.scr_hensu[97] = -1;
		app.bk_talk_id   = -1;

		// スクリプトによるビート島移動の効果音ごまかし
		app.now_hit_worp_idx = app.now_hit_chr_num = -1;

		// ワープ先移動用
		app.worpMukiSub = -1;
		app.worpPosXSub = app.worpPosYSub = -1;
		app.worpPosAddX = app.worpPosAddY = 0;

		// 友達
		ply_npc_init(app);

		app.worp_name_bk = 
		app.worp_bit_bk = -1;

		ply_next_pos_init( app );

		app.top_chg_flg = 0;
		app.top_chg_x = -1;
		app.top_chg_y = -1;

		// 自殺システム（初期化）
		app.yuka_dam_posx = app.yuka_dam_posy = app.yuka_dam_ptn = -1;
		// Pending floor-damage data in scr_hensu[1082..1084] is copied in. [1082] is then zeroed
		// so it is applied only once.
		if( app.scr_hensu[1082]>0 ) {
			app.yuka_dam_posx = app.scr_hensu[1083];
			app.yuka_dam_posy = app.scr_hensu[1084];
			app.yuka_dam_ptn  = app.scr_hensu[1082];
			app.scr_hensu[1082] = 0;
		}


		// The talk flag of the character being talked to is set to -1 before the id is cleared, so
		// no character is left marked.
		if(app.gchr_talk_id!=-1) {
			app.gchr_talk_flg[app.gchr_talk_id] = -1;
			app.gchr_talk_id = -1;
		}

	}

	void gctrl_game_init( GameLib app )
	{
		//----ゲームスタート時のみの初期化
		app.mst_lok_fall	= 0;

		// 背景画像番号
		app.map_png_num = -1;

		app.worpMuki2 = 3;

		// ローカルマップジャンプオプションのリセット
		app.local_map_jmp	= 0;

		// キャラ出現座標オプションのリセット
		app.chr_make_pos_typ = 0;

	}

	/* キャラデータからマップの生成	*/
	void gctrl_play_make( GameLib app,int num )
	{
		// Places character num on its start position, with the coordinates snapped to the movement
		// grid. For the player it also sets ply_sub_num to 179.
		int mx = app.gchr_x[num];
		int my = app.gchr_y[num];

		// 座標を上書きする機能
		if( app.chr_make_pos_typ == 1 ) {
			mx = app.worpPosX;
			my = app.worpPosY;
		}
		// The warp-position override lasts for one call only; worp_char_make_set sets it again
		// when needed.
		app.chr_make_pos_typ = 0;

		/* 判定座標の変化で段差の判定がずれるのを防ぐため	*/
		mx = mx / (60 / cel_move_cnt) * (60 / cel_move_cnt);
		my = my / (60 / cel_move_cnt) * (60 / cel_move_cnt);

		app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num] = (short)mx;
		app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num] = (short)my;

		// 子座標更新フラグ
		if( num==app.plyIdx ) { app.ply_sub_num = 179; }

		// Fixed-point copy of the position with 16 fraction bits, so 100 becomes 6553600.
		app.ply_fmov_x[num] = app.gchr_x[num]*65536;
		app.ply_fmov_y[num] = app.gchr_y[num]*65536;
		app.ply_fmov_muki[num] = app.gchr_muki[num];

		// Packs the area pair: the low 6 bits of [299] are shifted left by 2 and ORed with [300].
		// For example, 5 and 2 give 5<<2|2 = 22.
		int work = (app.scr_hensu[299] & 0x3f) <<2 | app.scr_hensu[300];
		// Each record has two slots, so num 0 and num 1 are stored separately.
		app.scr_hensu[3730+num] = (short)work;			// ドッキング先エリア情報保存
		app.scr_hensu[3732+num] = app.gchr_x[num];		// ドッキング先X座標保存
		app.scr_hensu[3734+num] = app.gchr_y[num];		// ドッキング先Y座標保存

	}

	/* キャラデータからマップの生成	*/
	void gctrl_play_pos_set( GameLib app,int num )
	{
		// Only characters 0 and 1 have their fixed-point position and height refreshed; other
		// numbers are ignored.
		if( num<2 ) {
			app.ply_fmov_x[num] = app.gchr_x[num]*65536;
			app.ply_fmov_y[num] = app.gchr_y[num]*65536;
			gchr_hig_get( app,num,app.gchr_x[num],app.gchr_y[num] );
		}
	}

	/* 向き修正	*/
	void gctrl_play_muki_set( GameLib app,int num )
	{
		if( num < 2) {
			app.ply_fmov_muki[num] = app.gchr_muki[num]; 
		}
	}

	/* ワープ先座標から再出現ポイントを計算し、自機設定処理を行わせる	*/
	void worp_char_make_set( GameLib app )
	{
		// Flags the next gctrl_play_make call to use worpPosX/Y instead of the character's own
		// position.
		app.chr_make_pos_typ = 1;		// ワープポイントから再計算する
		GSYS.route_ctrl_init(1);
		ply_next_pos_init(app);
	}
	
	#region シナリオ用
	/* スクリプト内の関数をシステムコールへと組み込んで処理させる	*/
	short muki_pos_get2( GameLib app,int cod,short pos,sbyte muki,int size )
	{
		// Moves pos by size along one axis. When muki&1 equals cod, the sign comes from bit 2 of
		// muki+1: muki 3 adds, muki 1 subtracts; with cod 0, muki 0 adds and muki 2 subtracts.
		// Otherwise, when bit 4 is set, it subtracts if bit 2 is clear and adds if it is set.
		if((muki&1)==cod) {							// 横移動である場合
			if((muki+1&2) == 0) { pos += (short)size; }
			else { pos -= (short)size; }
		}
		else if((muki&4)!=0) {						// 斜め移動である場合
			if((muki&2) == 0) { pos -= (short)size; }
			else { pos += (short)size; }
		}
		return pos;
	}

	int sub_dis_get2( GameLib app,int x1,int y1,int x2,int y2 )
	{
		// Manhattan distance. For example, (0,0) to (3,-4) gives 3+4 = 7.
		int dis_x = x1 - x2;
		if( dis_x<0 ) { dis_x *= -1; }
		int dis_y = y2 - y1;
		if( dis_y<0 ) { dis_y *= -1; }
		return dis_x+dis_y;
	}
	#endregion //シナリオ用


	void chr_spd_set( GameLib app,int num,short deg,int spd )
	{
		// Splits the speed into x and y with fixed-point multiplies. The y part is negated, so a
		// positive sine gives a negative y step.
		app.gchr_spd_x[num] = mulFX(app, spd, cos_get(deg));
		app.gchr_spd_y[num] = (short)(mulFX(app, spd, sin_get(deg))*-1);
	}

	void tama_spd_set( GameLib app,int num,short deg,int sped )
	{
		app.tama_spd_x[num] = mulFX(app, sped, cos_get(deg));
		app.tama_spd_y[num] = (short)(mulFX(app, sped, sin_get(deg))*-1);
	}

	int tama_make( GameLib app )
	{
		int id = -1;
		// Searches tama_flg for a free slot, but this loop only checks slot 0. Returns -1 when
		// slot 0 is in use.
		for( int a=0 ; a<1 ; a++ ){
			if( app.tama_flg[a]==0 ){
				id = a;
				break;
			}
		}
		if( id != -1 ){
			app.tama_near_search_cnt[id] = 0;
			app.tama_near_search_deg[id] = -1;
			app.tama_lv[id]				= 0;
			app.tama_flg[id]			= 1;
			app.tama_next[id]			= 0;
			app.tama_tim[id]			= 0;
			app.tama_sch[id]			= -1;
			app.tama_ofs_chr[id]		= -1;
			app.tama_img[id]			= 61;
			app.tama_zan_pat[id]		= -1;
			app.tama_zan_pat2[id]		= -1;
			app.tama_zof_x[id]			= 
			app.tama_zof_y[id]			= 0;
			app.tama_deg_add[id]		= 0;
			app.tama_blink[id]			= 0;
			app.tama_height[id]			= 0;
			app.tama_map_not_hit_cnt[id] = 1;
			app.tama_efe[id]			= 99;
			app.tama_img_pat_base[id]	= 0;
			app.tama_wait[id]			= 0;
			app.tama_life_cnt[id]		= 0;
			app.tama_make_chr[id]		= 0;
			app.tama_alpha[id]			= 100;
			app.tama_zoom[id]			= 100;
			app.tama_search_wait[id]	= 0;
			app.tama_search_dis[id]		= 0;
			app.tama_data[id]			= 0;
		}
		return id;
	}

	int time_tama_make( GameLib app,short posX,short posY,short sizX,short sizY,short str,short tim,int flg )
	{
		int num = tama_make(app);
		if( num!=-1 ){
			// Position is scaled by KEY_DIR_18. The height is taken from the map cell at posX/60,
			// posY/60.
			app.tama_x[num]=(int)posX*KEY_DIR_18;
			app.tama_y[num]=(int)posY*KEY_DIR_18;
			app.tama_size_x[num] = sizX;
			app.tama_size_y[num] = sizY;
			app.tama_str[num] = str;
			app.tama_height[num] = (sbyte)((app.map_dat_height[posX/60][posY/60])&KEY_DIR_1);
			app.tama_spd[num] = app.tama_spd_x[num] = app.tama_spd_y[num] = 0;
			app.tama_tim[num] = tim;
			// The caller's flg bits are ORed with fixed bits onto the value of 1 set by tama_make.
			app.tama_flg[num] |= flg|KEY_DIR_2|2|KEY_DIR_18;
			app.tama_near_search_cnt[num] = 1;
			app.tama_near_search_deg[num] = -1;
		}
		return num;
	}

	void draw_chr(GameLib app,int idx,int x,int y,int pat,int pri)
	{
		draw_chr_sub(app,idx,x,y,pat,pri,100,100);
	}

	void draw_chr_center(GameLib app,int idx,int x,int y,int pat,int pri,int alpha,int zoom)
	{
		int sx,sy;
		// Looks up the pattern entry at pat*4 and uses its low-byte size, doubled, to move the
		// draw position back by half the size, so x,y becomes the centre.
		int pch = pat*4;

		sx = (chr_ptn[pch+2]&0xff)*2;
		sy = (chr_ptn[pch+3]&0xff)*2;
		x -= sx/2;
		y -= sy/2;

		draw_chr_sub_sub(app,idx,x,y,pat,pri,alpha,zoom,zoom,0);
	}

	void draw_chr_sub(GameLib app,int idx,int x,int y,int pat,int pri,int alpha,int zoom)
	{
		draw_chr_sub_sub(app,idx,x,y,pat,pri,alpha,zoom,zoom,0);
	}

	/// <summary>
	/// Clips pattern pat to the current view and queues it. Pattern values are doubled for clipping
	/// and halved again for the source rectangle. pri below -10000 becomes -1; pri 0 sorts by y;
	/// positive pri gets 9216 added; other negative values are kept as they are.
	/// </summary>
	void draw_chr_sub_sub(GameLib app,int idx,int x,int y,int pat,int pri,int alpha,int zoomX,int zoomY, int zoomFlg)
	{
		int sx,sy,ex,ey,lim;
		int ofx,ofy;

		/* オフセット分	*/
		ofx = app.chr_disp_off_x;
		ofy = app.chr_disp_off_y;

		lim = app.draw_chr_line;

		if( pri<-10000 ) {
			pri = -1;
		}
		else if( pri>=0 ) {
			if( pri==0 ) {
				pri = y;
			}
			else {
				pri += 9216;
			}
		}

		/* 画面外を含まない絵柄の大きさを取得	*/
		pat *= 4;								// 配列が４要素で線形

		sx = chr_ptn[pat+2]*2;
		sy = chr_ptn[pat+3]*2;

		/* 上下左右に画面外があるかをチェック	*/ 
		ex = 0;
		// With zoomFlg non-zero, no clipping happens at all, and neither does the zoom anchoring
		// further down.
		if( zoomFlg == 0 ) {
			if( x+sx>app.scr_put_dot_size_x ) {
				sx = app.scr_put_dot_size_x - x;
				if( sx<= 0 ) { return; }
			} else if ( (x+sx)<=0 ) { return; }
			ex = 0;
			// ex is how much is cut off the left. For example, with x -10 and sx 40, ex becomes 10
			// and x becomes 0, so the source starts 10 doubled units in.
			if( x<0 ) { ex = -x; x = 0; }
		}

		ey = 0;
		if( zoomFlg == 0 ) {
			if( y+sy>lim ) {
				sy = lim - y;
				if( sy<= 0 ) { return; }
			} else if ( (y+sy)<=0 ) { return; }
			ey = 0;
			if( y<0 ) { ey = -y; y = 0; }
		}

		// リソースサーフェスから表示サーフェスへコピー
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;

		if( zoomX<100 || zoomY<100 ) {
			if(zoomX<1 || zoomY<1) { return; }
			if( zoomFlg == 0 ) {
				// Zoom below 100 keeps the sprite centred horizontally and anchored at its bottom.
				// For example, with sx 40, sy 60 and zoom 50, x moves by 20-10 = 10 and y by 60-30
				// = 30.
				x += (sx/2)-((sx/2)-ex)*zoomX/100;
				y += sy-(sy-ey)*zoomY/100;
			}
		}


		// A request is queued only when more than one doubled unit stays visible and the image
		// slot is loaded.
		if( ex>=0 && ey>=0 && sy-ey>1 && sx-ex>1 && idx>=0 && shared_data.all_img[idx]!=-1 ){
			SprReqSub(shared_data.all_img[idx],x,y,
								 ((chr_ptn[pat]*2+ex	)+ofx)/2,
								 ((chr_ptn[pat+1]*2+ey)+ofy)/2,
								(sx-ex)/2,(sy-ey)/2,
								0,0,zoomX*2,zoomY*2,
								0,pri,0
								,alpha,100);

		}
	}

	/// <summary>
	/// Like draw_chr_sub_sub, but takes a caller-given source rectangle and anchor offset instead
	/// of a pattern, and always clips. Any pri other than -1, 0 or below -10000, including other
	/// negatives, gets 9216 added.
	/// </summary>
	void draw_chr_cut(GameLib app,int idx,int x,int y,int sx,int sy,int sizX,int sizY,int ofsx,int ofsy,int pri,int alpha,int zoom)
	{
		x -= ofsx;
		y -= ofsy;

		int ex,ey,lim;

		lim = app.draw_chr_line;

		if( pri<-10000 ) {
			pri = -1;
		}
		else if( pri!=-1 ) {
			if( pri==0 ) {
				pri = y;
			}
			else {
				pri += 9216;
			}
		}

		if( x+sizX>app.scr_put_dot_size_x ) {
			sizX = ((int)app.scr_put_dot_size_x-x);
			if( sizX<= 0 ) { return; }
		} else if ( x+sizX<=0 ) { return; }
		ex = 0;
		if( x<0 ) { ex = -x; x = 0; }

		if( y+sizY>lim ) {
			sizY = lim - y;
			if( sizY<= 0 ) { return; }
		} else if ( y+sizY<=0 ) { return; }
		ey = 0;
		if( y<0 ) { ey = -y; y = 0; }

		x += app.scr_ofs_x;
		y += app.scr_ofs_y;

		if( zoom<100 ) {
			if(zoom<1) { return; }
			// Same centre and bottom anchoring as draw_chr_sub_sub, applied to the caller's size.
			x += (sizX/2)-((sizX/2)-ex)*zoom/100;
			y += sizY-(sizY-ey)*zoom/100;
		}


		// リソースサーフェスから表示サーフェスへコピー
		if( ex>=0 && ey>=0 && sizY-ey>1 && sizX-ex>1 && idx>=0 && shared_data.all_img[idx]!=-1 ){
			SprReq(shared_data.all_img[idx],x,y,
								 (sx+ex)/2,(sy+ey)/2,
								(sizX-ex)/2,(sizY-ey)/2,
								0,0,zoom*2,zoom*2,
								0,pri,0);
		}

	}

	/* キャラを描画するかどうか */
	bool obj_draw_chk( GameLib app,int num )
	{
		// Hides the character the player is acting on, unless ply_act_flg is 4 or 11. While player
		// effect 3 or 4 runs, every character except number 1 is hidden.
		if( (num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11) ||
			(app.ply_efe_cnt >= 0 && num != 1 && (app.ply_efe_num == 3 || app.ply_efe_num == 4))
			)
		{
			return false;
		}

		return true;
	}

	/* プレイヤー表示判定	*/
	int ply_disp_chk( GameLib app,int num )
	{
		// Returns 1 only when bit 1 of gchr_flg is set and the character type is 1; otherwise -1.
		if( (app.gchr_flg[num]&1)==0 || app.gchr_char_type[num] != 1) {
			return -1;
		}
		return 1;
	}
}
