/*
 * Screen helpers for gameSystem: drawing a minimap and a strip of timed messages at the top of the
 * screen, counting status icons and equipped items, and mapping battle characters to slots in the
 * scr_hensu array. Many methods use scr_hensu as a flat store in which a base offset plus a slot
 * or character number picks a value. scr_hensu[1050+slot] and scr_hensu[269+slot] turn a slot into
 * the character number used for further lookups. Each top_msg_draw call advances the timers of up
 * to 30 queued messages and passes each expired one to the message history. skl_pos_dat_set stores
 * a character's skill item, which skl_pos_dat_get later reads back to rebuild the skill list, the
 * tab count and the cursor page.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
public partial class gameSystem
{
	//-------------------------------------------------------------------
	//	データ宣言
	//-------------------------------------------------------------------
	private   int[]							top_msg_col_tbl = fill_tbl(16, 0xffffff);
	/*==================================================================*/
	/* ミニマップを表示する												*/
	/*==================================================================*/
	private void mini_map_write(gameSystem.GameLib app,int mode,int sx_base,int sy_base,int sizex,int sizey,int map_px,int map_py,int ofx,int ofy) {
		int		x,y;
		int		size_x,size_y;
		int		ofsx,ofsy;
        int     draw_x_num;
        int     draw_y_num;

		// Nothing is drawn while the map width is 0 or the minimap image slot holds -1.
		if(app.map_size_x==0 || shared_data.all_img[KEY_DIR_MAX]==-1)return;
		// Splits the scroll origin into a whole cell (x, y) and a pixel remainder. On the minimap
		// each cell is 3 pixels and remainder/20 picks the pixel inside it, so with map_cel_size
		// 60 and sx_base 250 the source column is 4*3+10/20 = 12.
		x = sx_base / app.map_cel_size;
		y = sy_base / app.map_cel_size;

		ofsx = sx_base % app.map_cel_size;
		ofsy = sy_base % app.map_cel_size;

		size_x = (short)((screen_width+59 )/60)/2*4;
		size_y = (short)((screen_height+59)/60)/2*4;
		// The cell count comes from the scroll area's extent in 60-pixel units.
		size_x = (app.scr_max_x - app.scr_min_x)/60;
		size_y = (app.scr_max_y - app.scr_min_y)/60;

		draw_x_num  = size_x;
        draw_y_num  = size_y;

		// Setting 2 draws the whole visible area at the given origin. Any other value draws a
		// fixed-size window centred on the player.
		if( app.sys_save[ 65 ] == 2 ) {
            // Clips the run so it stops at the last cell before scr_max.
            if(x+draw_x_num > app.scr_max_x/app.map_cel_size)				draw_x_num = app.scr_max_x/app.map_cel_size - x;
            if(y+draw_y_num > app.scr_max_y/app.map_cel_size)				draw_y_num = app.scr_max_y/app.map_cel_size - y;
            SprReqSub(shared_data.all_img[KEY_DIR_MAX],map_px+ofx*3,map_py+ofy*3,x*3+ofsx/20,y*3+ofsy/20,draw_x_num*3,draw_y_num*3,0 , 0 ,100,100,0,-1,0,  65 ,100);

			// Parts use the same source rectangle and destination as the map image, so they line
			// up with it.
			mini_map_parts_set(app,x*3+ofsx/20,y*3+ofsy/20,draw_x_num*3,draw_y_num*3,0 , 0 ,map_px+ofx*3,map_py+ofy*3);
			// プレイヤーアイコン
			__setColor(app,0xff0000);
			// The player's 3x3 marker uses the same cell*3 + remainder/20 conversion as the map,
			// measured from sx_base/sy_base.
			_fillRect(map_px+ofx*3+(app.gchr_x[app.v2_scr_chr] - sx_base)/app.map_cel_size*3+(app.gchr_x[app.v2_scr_chr] - sx_base)%app.map_cel_size/20,map_py+ofy*3+(app.gchr_y[app.v2_scr_chr] - sy_base)/app.map_cel_size*3+(app.gchr_y[app.v2_scr_chr] - sy_base)%app.map_cel_size/20,3,3);
		} else {
			// Window size in minimap pixels is twice the screen size in 60-pixel units, times 3. A
			// 960-pixel screen gives (960+59)/60 = 16, so 96 pixels.
			draw_x_num = (short)((screen_width+59)/60)*2*3;
            draw_y_num = (short)((screen_height+59)/60)*2*3;
		    // The player's position in minimap pixels, including the screen offset and the
		    // caller's offset.
		    int map_view_ofsx = map_px+screen_ofx + ofx*3 + (app.gchr_x[app.v2_scr_chr] - sx_base)/app.map_cel_size*3    + (app.gchr_x[app.v2_scr_chr] - sx_base)%app.map_cel_size/20;
		    int map_view_ofsy = map_py+screen_ofy + ofy*3 + (app.gchr_y[app.v2_scr_chr] - sy_base)/app.map_cel_size*3    + (app.gchr_y[app.v2_scr_chr] - sy_base)%app.map_cel_size/20;

            // Subtracting half the window (48 pixels in the example above) centres it on the
            // player.
            map_view_ofsx -= (short)((screen_width+59 )/60) * 3;
            map_view_ofsy -= (short)((screen_height+59)/60) * 3;

            // Pulls the window back so it does not run past the right or bottom edge of the scroll
            // area. The clamp to zero runs afterwards, so when the area is smaller than the window
            // the left or top edge wins.
            if(map_view_ofsx+(short)((screen_width+59)/60)*2*3 > (app.scr_max_x-sx_base)/app.map_cel_size*3) map_view_ofsx = (app.scr_max_x-sx_base)/app.map_cel_size*3 - (short)((screen_width+59)/60)*2*3;
            if(map_view_ofsy+(short)((screen_height+59)/60)*2*3 > (app.scr_max_y-sy_base)/app.map_cel_size*3) map_view_ofsy = (app.scr_max_y-sy_base)/app.map_cel_size*3 - (short)((screen_height+59)/60)*2*3;

		    if(map_view_ofsx < 0) map_view_ofsx = 0;
		    if(map_view_ofsy < 0) map_view_ofsy = 0;

		    // A window larger than the whole area is shrunk to the area's size.
		    if(draw_x_num > (app.scr_max_x-app.scr_min_x)/app.map_cel_size*3) draw_x_num = (app.scr_max_x-app.scr_min_x)/app.map_cel_size*3;
		    if(draw_y_num > (app.scr_max_y-app.scr_min_y)/app.map_cel_size*3) draw_y_num = (app.scr_max_y-app.scr_min_y)/app.map_cel_size*3;

	        // The window offset shifts only the source rectangle; the destination stays at
	        // map_px/map_py.
	        SprReqSub(shared_data.all_img[KEY_DIR_MAX],map_px,map_py,x*3+ofsx/20 + map_view_ofsx,y*3+ofsy/20 + map_view_ofsy,draw_x_num,draw_y_num,0 , 0 ,100,100,0,-1,0,  75 ,100);

			mini_map_parts_set(app,x*3+ofsx/20 + map_view_ofsx,y*3+ofsy/20 + map_view_ofsy,draw_x_num,draw_y_num,0 , 0 ,map_px,map_py);

			// プレイヤーアイコン
			__setColor(app,0xff0000);
		    // Subtracting map_view_ofsx keeps the marker at the player's place inside the shifted
		    // window.
		    _fillRect(map_px-map_view_ofsx+(app.gchr_x[app.v2_scr_chr] - sx_base)/app.map_cel_size*3+(app.gchr_x[app.v2_scr_chr] - sx_base)%app.map_cel_size/20   ,map_py-map_view_ofsy+(app.gchr_y[app.v2_scr_chr] - sy_base)/app.map_cel_size*3+(app.gchr_y[app.v2_scr_chr] - sy_base)%app.map_cel_size/20   ,3,3);
		}
	}

	private   void mini_map_point_set(gameSystem.GameLib app, int x,int y,int size_x,int size_y,int mode){
	}

	/*==================================================================*/
	/* マイナス表示をする												*/
	/*==================================================================*/
	private void minus_draw_str(gameSystem.GameLib app,int x,int y,int num,int mode,int type,int ofs) {
		int		a;
		string[] jp = {
			"-",
			"－",
		};
		string[] en = {
			"-",
			"-",
		};

		// japan picks the full-width dash for mode 1, and mode must be 0 or 1. Copies go leftwards
		// from x, ofs pixels apart, so num 3 at x 100 with ofs 10 draws at 100, 90 and 80.
		if(japan){
			for(a=0;a<num;a++)	drawString_sub(app,jp[mode],x-a*ofs,y,type);
		}else{
			for(a=0;a<num;a++)	drawString_sub(app,en[mode],x-a*ofs,y,type);
		}
	}

	/*==================================================================*/
	/* 状態異常アイコンを表示する数を取得								*/
	/*==================================================================*/
	private int st_icon_draw_num_get(gameSystem.GameLib app,int stat,int mode) {
		int		r=0;

		// Mode 0 tests four fixed masks. Each mask counts once however many of its bits are set,
		// so the result is 0 to 4.
		if(mode==0){
			if( (stat & (0x11)) != 0)									r++;
			if( (stat & (0x22)) != 0)									r++;
			if( (stat & (68)) != 0 )									r++;
			if( (stat & (136)) != 0 )									r++;
		}else{
			{
				int	wk;
				int	max;
				max = stat_darw_list.Length;
				// Other modes count each stat_darw_list mask that overlaps stat, so a bit shared
				// by two masks counts twice.
				for(wk=0;wk < max;wk++) {
					if( (stat & stat_darw_list[wk]) != 0)	r++;
				}
			}
		}
		return r;
	}

	/*==================================================================*/
	/* アイテム番号を所持アイテムからindexを取得						*/
	/*==================================================================*/
	private int have_item_list_idx_get(gameSystem.GameLib app,int item_idx) {
		int		a;
		int		r=-1;
			// Linear search over the first have_item_list_max entries. It returns the first
			// matching position, or -1 when absent, which callers test for.
			for(a=0;a<app.have_item_list_max;a++){
				if(app.have_item_list[a]==item_idx){
					r = a;
					break;
				}
			}
		return r;
	}
	/*==================================================================*/
	/* 物全員の装備をチェックして持っている数取得						*/
	/*==================================================================*/
	private int all_chr_soubi_chk(gameSystem.GameLib app,int item_no,int mode) {
		int			a,num;
		int			r = 0;
		// Mode 0 takes the party count from player_num_get; any other mode uses btl_ply_max. Each
		// member's chr_soubi_chk result is added.
		if(mode==0){
			num = player_num_get(app);
		}else{
			num = app.btl_ply_max;
		}
		for(a=0;a<num;a++){
			r += chr_soubi_chk(app,a,item_no);
		}
		return r;
	}

	/*==================================================================*/
	/* ジュエル装備チェック												*/
	/*==================================================================*/
	private int ace_soubi_chk(gameSystem.GameLib app,int idx,int item_no)
	{
		int			r = 0;

		// During battle only idx below btl_ply_max is checked and the rest return 0. Outside
		// battle every idx is looked up through scr_hensu[269+idx].
		if(app.battle_flg == false || idx < app.btl_ply_max){
			r = chk_jewel_set(app,app.scr_hensu[269 /* 戦闘配列 */+idx],item_no,0);
		}

		return r;
	}

	/*==================================================================*/
	/* 装備可能かチェック												*/
	/*==================================================================*/
	private int ring_soubi_ok_chk(gameSystem.GameLib app,int chr_idx,int soubi_idx,int soubi_item)
	{
		int			r = 1;
		short[]		soubi_dat = new short[3];
		int			idx;

		// Copies three of the character's equipment values and puts soubi_item in slot soubi_idx.
		// That slot must be 0 to 2 or the store throws, and the result is 1 for any input that
		// gets through.
		idx = app.scr_hensu[269 /* 戦闘配列 */+chr_idx];
		soubi_dat[0] = (short)(app.scr_hensu[530+idx]);	// 「効果」
		soubi_dat[1] = app.scr_hensu[ 466+idx];			// 「リングセット」
		soubi_dat[2] = (short)(app.scr_hensu[594+idx]);	// 「エース装備」
		soubi_dat[soubi_idx] = (short)soubi_item;

		return r;
	}
	/*==================================================================*/
	/* 画面上部メッセージ制御(裏画面上)には描画しない					*/
	/*==================================================================*/
	private void top_msg_draw(gameSystem.GameLib app) {
		int a,b;
		int c,d,e;
		int f,g,h;

		// Each call resets these counters. They are raised to 300 below when a message expires.
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;

		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;

		// Scans all 30 slots, where column 0 equal to 9999 marks a free slot. Column 5 is a start
		// delay and column 6 the remaining display ticks; both are frozen while rireki_disp_flg is
		// non-zero.
		for(a=0;a<30;a++)
		{
			if(app.top_msg_tbl[a][0]!=9999)
			{
				if(app.top_msg_tbl[a][5]>0)
				{
					if(app.rireki_disp_flg==0)
					app.top_msg_tbl[a][5]--;
				}else
				{
					if(app.top_msg_tbl[a][6]>0)
					{
						// b starts at 4. Bit 2 of column 4 clears it, and bit 1 adds 1.
						b=4;
						setHutiColor(app, 0);

						if( ((int)app.top_msg_tbl[a][4] & 2) != 0 )
						{
							b=0;											// α
						}
						if( (app.top_msg_tbl[a][4] & 1) == 1 )
						{
							b|=1;											// 影
							setHutiColor(app,0);
						}

						h = 96;
						// Fades by brightness and bar alpha. The first and last three ticks use
						// 33% colour and alpha 31, the next three at each end use 66% and 63, and
						// the middle uses full colour and 96. With column 7 at 30, column 6 values
						// 30 to 28 give step 0 and 27 to 25 give step 1.
						if((app.top_msg_tbl[a][7]-app.top_msg_tbl[a][6])/3==0 || app.top_msg_tbl[a][6]<=3)
						{
							// Each RGB channel is scaled on its own; for 0xffffff, 255*33/100 = 84
							// gives 0x545454.
							c = ((top_msg_col_tbl[app.top_msg_tbl[a][3]]>>16 )& 0xff)*33/100;
							d = ((top_msg_col_tbl[app.top_msg_tbl[a][3]]>>8  )& 0xff)*33/100;
							e = ((top_msg_col_tbl[app.top_msg_tbl[a][3]]     )& 0xff)*33/100;
							__setColor(app,(c<<16)|(d<<8)|e);
							h = 31;
						}else if((app.top_msg_tbl[a][7]-app.top_msg_tbl[a][6])/3==1 || app.top_msg_tbl[a][6]<=6)
						{
							c = ((top_msg_col_tbl[app.top_msg_tbl[a][3]]>>16 )& 0xff)*66/100;
							d = ((top_msg_col_tbl[app.top_msg_tbl[a][3]]>>8  )& 0xff)*66/100;
							e = ((top_msg_col_tbl[app.top_msg_tbl[a][3]]     )& 0xff)*66/100;
							__setColor(app,(c<<16)|(d<<8)|e);
							h = 63;
						}else
						{
							__setColor(app,top_msg_col_tbl[app.top_msg_tbl[a][3]]);
						}
						// When scr_flg[179] is 1, a dark bar 44 pixels high is drawn from 4 pixels
						// above the text, with h in the top byte. It spans 960 pixels, or all of
						// screen_width from -screen_ofx when the screen is offset.
						if(app.scr_flg[179]==1){
							f=0;				// 背景色ウィンドウ
							g=960;
							if(screen_ofx!=0){
								f=-screen_ofx;
								g=screen_width;
							}
							fillRectRGB(f,app.top_msg_tbl[a][1]-4,g,44,0x00000000 |((h&0xff)<<24),0,1);
						}
						// Text is drawn at size 32, then the size is set back to 24 for other
						// drawing.
						setFont(0,32);
						drawString_sub(app,get_pname_chg(app,app.top_msg[app.top_msg_tbl[a][2]]),(int)app.top_msg_tbl[a][0],(int)app.top_msg_tbl[a][1], b);
						setFont(0,24);

						if(app.rireki_disp_flg==0)
						app.top_msg_tbl[a][6]--;
					}

					// Also reached when the delay ends with column 6 already 0, so such a message
					// is recorded without being drawn.
					if(app.top_msg_tbl[a][6]==0)
					{
						// メッセージ履歴保存
						app.keep_scr_name = string.Empty;
						// Only field 1 carries the text; the other history fields are blanked
						// before msg_rireki_set is called.
						app.save_now_scr_msg[0] = string.Empty;
						app.save_now_scr_msg[1] = get_pname_chg(app,app.top_msg[app.top_msg_tbl[a][2]]);
						for(int i=2;i<(4);i++){
							app.save_now_scr_msg[i] = string.Empty;
						}
						msg_rireki_set(app);
						app.not_key_zero_cnt_time = 300;
						app.key_zero_cnt_time = 0;
						// Freeing the slot and clearing its text lets a new message reuse both,
						// and top_msg_tbl_cnt drops by one per freed slot.
						app.top_msg_tbl[a][0]=9999;
						app.top_msg[app.top_msg_tbl[a][2]] = string.Empty;
						app.top_msg_tbl_cnt--;
					}
				}
			}
		}
	}

	/*==================================================================*/
	/* 配列data_no_tbl上のインデックスを取得							*/
	/*==================================================================*/
	private int btl_narabi_idx_get(gameSystem.GameLib app,int chr) {
		int		a;
		int		r = 0;

		// Searches the six entries at scr_hensu[269..274]. A miss returns 0, the same as a match
		// in slot 0, so btl_narabi_idx_get2 is the one to use when absence matters.
		for(a=0;a<6;a++){
            if( app.scr_hensu[ 269 + a ] == chr ){
                r = a;
                break;
            }
		}

		return r;
	}

	/*==================================================================*/
	/* 配列data_no_tbl上のインデックスを取得							*/
	/*==================================================================*/
	private int btl_narabi_idx_get2(gameSystem.GameLib app,int chr) {
		int		a;
		int		r = -1;

		// Same search, but -1 means not found.
		for(a=0;a<6;a++) {
            if( app.scr_hensu[ 269 + a ] == chr ){
                r = a;
                break;
            }
		}
		return r;
	}

	/*==================================================================*/
	/* 配列btl_tairetu上のインデックスを取得							*/
	/*==================================================================*/
	private int btl_tairetu_idx_get(gameSystem.GameLib app,int chr) {
		int		a;
		int		r = 0;

		// Searches the six entries at scr_hensu[1050..1055]; a miss also yields 0.
		for(a=0;a<6;a++) {
			if(app.scr_hensu[1050+a] == chr){
				r = a;
				break;
			}
		}
		return r;
	}

	/*==================================================================*/
	/* 配列btl_tairetu上のインデックスを取得							*/
	/*==================================================================*/
	private int btl_tairetu_idx_get2(gameSystem.GameLib app,int chr) {
		int		a;
		int		r = -1;

		// Returns -1 when chr is not among the six entries.
		for(a=0;a<6;a++) {
			if(app.scr_hensu[1050+a] == chr){
				r = a;
				break;
			}
		}
		return r;
	}

	/*==================================================================*/
	/* セミオートのスキルを設定											*/
	/*==================================================================*/
	private void semi_auto_dat_set(gameSystem.GameLib app,int idx,int koudou,int dat) {
		// The battle area of idx picks an entry at 1050. Its value is the character number that
		// indexes the 984 and 992 blocks, and both stored values are narrowed to short.
		app.scr_hensu[984+app.scr_hensu[1050+app.btl_chr_area[idx]]] = (short)koudou;
		app.scr_hensu[992+app.scr_hensu[1050+app.btl_chr_area[idx]]] = (short)dat;
	}

	/*==================================================================*/
	/* スキルに所持しているボールを設定									*/
	/*==================================================================*/
	private void skl_pos_dat_set(gameSystem.GameLib app,int idx,int itemidx,int mode)
    {
		// Same indirection; skl_pos_dat_get later reads this value back from 784 plus the
		// character number.
		app.scr_hensu[784+app.scr_hensu[1050+app.btl_chr_area[idx]]] = (short)itemidx;
	}

	/*==================================================================*/
	/* スキル位置取得													*/
	/*==================================================================*/
	private void skl_pos_dat_get(gameSystem.GameLib app,int idx,int mode) {
		int		a;
		int		i = 0;
		int		num;

		int		chr;
		chr = app.scr_hensu[1050+app.btl_chr_area[idx]];
		app.selGrp = 0;
		i = app.scr_hensu[784+chr];
		// Below 72, the stored value is looked for group by group. use_skill_list_set fills the
		// list for one group, and the loop stops at the first group whose list holds it; if none
		// does, the first group is loaded and selGrp stays 0.
		if(i<72) {
			for(a=0;a<app.use_zoku_max;a++) {
				use_skill_list_set(app,1 << app.use_zoku_tbl[a],chr,1);
				if(have_item_list_idx_get(app,i)!=-1)		break;
			}
			if(a==app.use_zoku_max)	{
				use_skill_list_set(app,1 << app.use_zoku_tbl[0],chr,1);
			}else{
				app.selGrp = a;
			}
			app.item_show_mode=2;
		}else if(i<114) {
			// 全部コマンドツボ
			use_skill_list_set(app,-1,chr,5);
			// Values 72 to 113 load every group with mode 5, and the tab after the last group is
			// selected.
			app.selGrp = app.use_zoku_max;
			app.item_show_mode=3;
		}else {
			// Values of 114 and above load mode 14. The tab index adds 1 for a front-row character
			// (area below 3) when scr_flg[89] is set, and 1 more when otomon_jewel_soubi_chk is
			// non-zero.
			use_skill_list_set(app,-1,chr,14);
			if(app.btl_chr_area[idx]<3 && app.scr_flg[89]!=0) {
				if(otomon_jewel_soubi_chk(app,chr)!=0) {
					app.selGrp = app.use_zoku_max+2;
				} else {
					app.selGrp = app.use_zoku_max+1;
				}
			} else {
				if(otomon_jewel_soubi_chk(app,chr)!=0) {
					app.selGrp = app.use_zoku_max+1;
				} else {
					app.selGrp = app.use_zoku_max;
				}
			}
			//お気に入りから取得した時本体がセットされない
			if( have_item_list_idx_get(app,i)== -1 && app.scr_hensu[784+chr]>=147 && otomon_jewel_soubi_chk(app,chr)==0 ) { 
				// Values of 147 or more that are not in the list and have no jewel fall back to
				// the first group.
				app.selGrp = 0;
				use_skill_list_set(app,1 << app.use_zoku_tbl[0],chr,1);
				app.item_show_mode=2;
			}
		}

		// The tab count follows the rule above: use_zoku_max plus 1, plus 1 for front row with
		// scr_flg[89], plus 1 with a jewel.
		if(app.btl_chr_area[idx]<3 && app.scr_flg[89]!=0) {
			if(otomon_jewel_soubi_chk(app,chr)!=0) {
				sel_ctrl_init(app,1,app.selGrp,app.use_zoku_max+3);
			} else {
				sel_ctrl_init(app,1,app.selGrp,app.use_zoku_max+2);
			}
		} else {
			if(otomon_jewel_soubi_chk(app,chr)!=0) {
				sel_ctrl_init(app,1,app.selGrp,app.use_zoku_max+2);
			} else {
				sel_ctrl_init(app,1,app.selGrp,app.use_zoku_max+1);
			}
		}

		// itemIdx must be set before bitem_idx_start_get, which reads it to pick the page. A miss
		// leaves the cursor unchanged.
		num  = have_item_list_idx_get(app,i);
		if(num!=-1) {
			app.itemIdx = num;
			app.itemIdxSta = bitem_idx_start_get(app,app.selBtl);
		}

	}

	private void ace_soubi_hensu_chk(gameSystem.GameLib app)
	{
	}
	/*==================================================================*/
	/* 表示するアイテムの開始位置を算出									*/
	/*==================================================================*/
	private int bitem_idx_start_get(gameSystem.GameLib app,int mode) {
		int		r = 0;
		int		max;

		// Pages hold 8 items, so the start is itemIdx rounded down to a multiple of 8: 13 gives 8,
		// and 0 to 7 give 0.
		max = 8;
		if(app.itemIdx >= max)	r = (app.itemIdx / max) * max;

		return r;
	}

	/*==================================================================*/
	/* ＨＰ回復スキルの初期値を取得										*/
	/*==================================================================*/
	private int heel_hp_damage_get(gameSystem.GameLib app,int use_chr_mnd,int skl_no,int idx) {
		int		r;
		int		dat;
		int		a,b;
		int		lim;
		int		chr;

		// Column 7 is the base power and column 11 the cap, with -1 meaning no cap.
		dat = skill_data_tbl[skl_no][7];
		lim = skill_data_tbl[skl_no][11];

		b=0;
		// In battle, only idx below btl_ply_max gets its power adjusted by bskill_pw_get; outside
		// battle every idx does, and both look the character up at scr_hensu[1050+idx]. When
		// column 8 is 254 and the area is 3 or more, power rises by a quarter, e.g. 40 to 50.
		if(app.battle_flg && idx<app.btl_ply_max) {
			chr = app.scr_hensu[1050+idx];
			dat = bskill_pw_get(app,chr,skl_no,dat,0);
			//▓食べ物、食べ物の効果が半分の状態がアリマシタ、
			if(skill_data_tbl[skl_no][ 8]==254 && app.btl_chr_area[idx]>=3) {dat += dat/4;}
			if(skill_data_tbl[skl_no][11]!=-1) 	{
				lim = bskill_pw_get(app,chr,skl_no,lim,0);
			}
		}else if(!app.battle_flg) {
			chr = app.scr_hensu[1050+idx];
			dat = bskill_pw_get(app,chr,skl_no,dat,0);
			if(skill_data_tbl[skl_no][11]!=-1) 	{
				lim = bskill_pw_get(app,chr,skl_no,lim,0);
			}
		}

		// Scales by the user's stat as a percentage. With a cap, the result is clamped to 0..lim,
		// so dat 50, use_chr_mnd 120 and lim 40 give 60, then 40.
		a = dat * use_chr_mnd / 100;

		if(skill_data_tbl[skl_no][11]!=-1) 	{
			if(a < b) 									a = b;
			if( a > lim)								a = lim;
		}

		r=(int)a;
		return(r);
	}

	/*==================================================================*/
	/* スキル説明中の［・・・］を切り出し数値に変える					*/
	/*==================================================================*/
	private string skl_setumei_chk(gameSystem.GameLib app,int chr,string str,int skl_no) {
		int			a;
		int			st = 0,ed = 0;
		int			len;
		string		r = string.Empty;

		st = 0;
		len = str.Length;
		// Replaces each number written between two '&' characters with get_str_large_num's text,
		// passing it first through bskill_pw_get unless chr is -1. st marks the start of text not
		// yet copied. For "Heals &30& HP" the result is "Heals ", then the formatted 30, then "
		// HP".
		for(a=0;a<len;a++) {
			// 切り出し文字が"&"??
			if(a<len-1 && str[a] == '&') {
				// 切り出し文字
				string	wk;
				int		st_wk;
				int		st_wk2;
				int		num;

				// Saves r, a and st so that a marker with no closing '&', or with text that is not
				// a number, can be undone and left as written.
				st_wk = a;//再開地点
				st_wk2 = st;
				wk = r;
				if(st!=0) {
					r += str.Substring(st,a-st);//再開地点
				} else if(a!=0) {
					r = str.Substring(0,a);//ゼロ地点
				}

				st = 1;
				// st becomes the distance from the opening '&' to the closing one.
				for(;a+st<len && str[a+st]!='&';st++) {}

				if(a+st<len) {
					try {
						if(chr==-1)	{
							num = int.Parse(str.Substring(a+1,st-1));
						} else {
							num = bskill_pw_get(app,chr,skl_no,int.Parse(str.Substring(a+1,st-1)),0);
						}
						r += get_str_large_num(app,num,1);
						// Resumes past the closing '&', with st at the first character not yet
						// copied.
						a = a+st+1;
						st = a;
					}
					catch (System.Exception e) {
						r = wk;
						a = st_wk;
						st = st_wk2;
					}
				} else {
					r = wk;
					a = st_wk;
					st = st_wk2;
				}
			}
		}
		// 余りをセット
		if(st<len && a-st>0) {r+=str.Substring(st,a-st);}

		// Applied once to the finished string, after all numbers are inserted.
		r = get_pname_chg(app,r);

		return(r);
	}
}
