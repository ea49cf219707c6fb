/*
 * Gathers game-system helpers that read and write the shared game state held in app: the flag
 * array scr_flg (2000 entries) and the variable array scr_hensu (4500 shorts), with scr_hensu[299]
 * used throughout as the current map index. game_save copies both arrays into mem_flg and
 * mem_hensu and packs them into one byte buffer stored under a data index per slot. game_load
 * clears the arrays, reads and unpacks the same layout, then hands off to load_set. hp_auto_heal
 * lists the members who can pay for a healing item, orders them by heal per cost and spends their
 * resource round by round. The rest draws the title, top-screen overlays, the loading mark and
 * bust-up faces, and maps items, maps and worlds to icons, zoom limits, file names and ride state;
 * moving positions are kept in fixed point scaled by 65535.
 */
using System;
using System.IO;
//

//
// ゲーム システム
public partial class gameSystem {

	// maps 3..: (area, limit) pairs (none known: 10)
	private short[][] map_zoom_limit_tbl = fill_rows(KEY_DIR_27 - 3, new short[0]);
	// the ride flags 54, 58, 65 of modes 1..3 serve every world
	private short[,] world_ride_map_flg_idx_tbl = { { -1, -1, -1 }, { 54, 54, 54 }, { 58, 58, 58 }, { 65, 65, 65 } };			// [mode, world]
	// the ride position variables and facing flags the callers pass (253/254, 243/244, 245/246; flags 39, 40, 31) serve every world
	private short[,] world_ride_pos_idx_tbl = { { 253, 253, 253 }, { 254, 254, 254 }, { 243, 243, 243 }, { 244, 244, 244 }, { 245, 245, 245 }, { 246, 246, 246 }, { KEY_DIR_25, KEY_DIR_25, KEY_DIR_25 }, { KEY_DIR_26, KEY_DIR_26, KEY_DIR_26 }, { KEY_DIR_17, KEY_DIR_17, KEY_DIR_17 } };				// [mode * 2 + pos_mode, world]

	/// <summary>
	/// Picked with srnd()%4 and used as plain pixel rows, without the 65535 scaling that x gets.
	/// </summary>
	private short[] title_bg_y_tbl = { 100, 200, 300, 400 };
	/// <summary>
	/// Speeds in 65535 fixed point, subtracted from a sprite's x each call: about 0.5, 1 and 1.5
	/// pixels, chosen with srnd()%3.
	/// </summary>
	private int[] title_bg_spd_tbl = { 65535 / 2, 65535, 65535 * 3 / 2 };
	// by bust character 0..48 (bup_num_tbl): eye x, y, mouth x, y (none known)
	private short[][] face_pos_tbl = fill_rows(49, new short[4]);
	// eyes 1..18 at 0, mouths 1..18 at 18, blush 0..17 at 36
	private short[] face_ptn_ofs_tbl = face_ptn_ofs_tbl_make();
	/// <summary>
	/// Entry i holds i+1, so a part is that many patterns past the bust's base pattern: eye 1
	/// (entry 0) gives base+1, mouth 1 (entry 18) gives base+19 and blush 0 (entry 36) gives
	/// base+37, as msg_bup_draw adds them.
	/// </summary>
	private static short[] face_ptn_ofs_tbl_make() {
		// The face parts follow the bust pattern in that order.
		short[] tbl = new short[54];
		for (int i = 0; i < tbl.Length; i++) {
			tbl[i] = (short)(i + 1);
		}
		return tbl;
	}
	
	
	// the icons of weapon rows 2..6 in get_item_icon
	private short[] rwep_icon_tbl = { 54, 55, 56, 57, 58 };
	
	// no tinted areas known
	private int[][] top_half_area_tbl = new int[0][];
	// by map place (gctrl_map_idx_get) and file kind 0..6 (6: heights, gctrl_map_height_get)
	private string[][] map_ptn_file_tbl = map_ptn_file_tbl_make();
	/// <summary>
	/// Builds KEY_DIR_27*4 rows of seven names, none of them empty, so map_data_read reads a file
	/// for every entry as built here.
	/// </summary>
	private static string[][] map_ptn_file_tbl_make() {
		// Named like the other data files: kind and place, e.g. "map2_005".
		string[][] tbl = new string[KEY_DIR_27 * 4][];
		for (int i = 0; i < tbl.Length; i++) {
			tbl[i] = new string[7];
			for (int j = 0; j < 7; j++) {
				// D3 pads the row number to at least three digits: row 12, kind 0 gives
				// "map0_012", and rows from 1000 on get four digits.
				tbl[i][j] = string.Format("map{0}_{1:D3}", j, i);
			}
		}
		return tbl;
	}
	// no look variants known
	private byte[] wep_tex_chg_tbl = new byte[100];
	/// <summary>
	/// Indexed by item number minus 200 for armour items 200..249, as wep_tex_chg_tbl is for
	/// weapons 100..199. A nonzero entry makes tex_fbx_chg_soubi_chk report a look change, and all
	/// entries start at zero.
	/// </summary>
	private byte[] amr_tex_chg_tbl = new byte[50];

	// items 250..338 (no models known)
	private string[] ace_fbx_name = fill_tbl(89, string.Empty);
	/// <summary>
	/// game_save clears this and calls kakin_point_update only for saves other than save_no 3.
	/// </summary>
	private bool kakin_point_henkou;	// points changed in the shop: send them at the next save


	//------------------------------------
	//
	// 上画面展開画像表示処理
	private void map_top_obj_draw2(GameLib app)
	{
		// 前面にオブジェクトを置く処理
		int		i;
		int		sx = 0, sy = 0;

		// 前面にマップオブジェクトがあれば書き込み
		if (app.map_top_obj_on != 0 && app.scr_flg[139] == 0) {			// 暗転中は前面オブジェクトは描画しないよー (hero)
			// Mode 1 covers the screen with black whose alpha rises with map_top_obj_sub_time: a =
			// sub_time/2 and alpha = a*10 percent of 255, so sub_time 6 gives a = 3 and 76 in the
			// top byte.
			if (app.map_top_obj_mode == 1) {
				int a = app.map_top_obj_sub_time/2;
				fillRectRGB(-screen_ofx,-screen_ofy,screen_width,screen_height,(0 << 8) | (a*10*255/100) << 24, 0, 1);
			} else if (app.map_top_obj_mode == 3) {
				// Mode 3 holds alpha 127 while sub_time is below 10, then fades out: sub_time 14
				// gives a = 2 and (5-2)*10 percent of 255 = 76, and sub_time 20 reaches 0.
				int a = 0;
				if (app.map_top_obj_sub_time >= 10) {
					a = (app.map_top_obj_sub_time - 10)/2;
				}
				fillRectRGB(-screen_ofx,-screen_ofy,screen_width,screen_height,(0 << 8) | ((5 - a)*10*255/100) << 24, 0, 1);
			} else if (app.map_top_obj_mode == 2) {
				fillRectRGB(-screen_ofx,-screen_ofy,screen_width,screen_height,(0 << 8) | 127 << 24, 0, 1);
			}
			// Clipping is switched off for the scan over the 400 object slots and switched on
			// after it, whatever its state was before.
			clip_enable_flg = false;
			for (i=0 ; i<400 ; i++) {
				if (app.map_top_obj_use[i] >= 0 && app.map_top_obj_use[i] == 3) {
					sx	 = app.map_top_obj_x[i]/65535;
					sy	 = app.map_top_obj_y[i]/65535;
				}
			}
			clip_enable_flg = true;
		}
	}

	//------------------------------------
	//
	private void map_top_obj_ofs_add(GameLib app, int ofx, int ofy)
	{
		// Shifts the slots whose use value is 0 by a pixel offset converted to fixed point (ofx 3
		// adds 196605). This happens only while scr_hensu[299] is 2 or less, top objects are on
		// and flag 139 is clear.
		if (app.scr_hensu[299] <= 2 && app.map_top_obj_on != 0 && app.scr_flg[139] == 0) {
			for (int i=0 ; i<400 ; i++) {
				if (app.map_top_obj_use[i] >= 0 && app.map_top_obj_use[i] == 0) {
					app.map_top_obj_x[i] += ofx*65535;
					app.map_top_obj_y[i] += ofy*65535;
				}
			}
		}
	}

	//------------------------------------
	//
	// 上画面半透過処理
	private void top_half_draw(GameLib app)
	{
		int		i, j;

		// The player's current area id, compared below with the area ids each table row holds from
		// index 5 on.
		int		map_stop_idx = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

		// Row layout: [0] gating flag index, or negative for always on; [1] map index; [2] RGB;
		// [3] alpha percent; [4] alpha_mode; [5..] area ids. With the table empty nothing is
		// drawn.
		for (i=0 ; i<top_half_area_tbl.Length ; i++) {
			if (top_half_area_tbl[i][1] == app.scr_hensu[299]) {			// 該当マップ
					if (top_half_area_tbl[i][0] < 0 || app.scr_flg[top_half_area_tbl[i][0]] != 0) {		// 有効な時だけ
					for (j=5 ; j<top_half_area_tbl[i].Length ; j++) {
						if (top_half_area_tbl[i][j] == map_stop_idx) {
							break;
						}
					}
					// j stops short of the row length only when an area id matched; the first such
					// row fills the screen and ends the search.
					if (j < top_half_area_tbl[i].Length) {					// ぬった対象エリア
						shared_data.alpha_mode = (sbyte)top_half_area_tbl[i][4];
						// Alpha percent becomes the top byte over the RGB: 40 gives 40*255/100 =
						// 102.
						fillRectRGB(-screen_ofx,-screen_ofy,screen_width,screen_height,top_half_area_tbl[i][2] | (top_half_area_tbl[i][3]*255/100) << 24, 0, 1);
						// alpha_mode goes back to 0 right after the fill, so later draws do not
						// use this row's mode.
						shared_data.alpha_mode = 0;
						break;
					}
				}
			}
		}
	}

	//------------------------------------
	//
	// 主人公のパターンを得る
	//
	// return		キャラのパターンNo
	private short get_ply_ptn(GameLib app, int chr)
	{
		short	ptn;

		// The pattern is the character number offset from KEY_DIR_MENU; app is not read.
		ptn = (short)(KEY_DIR_MENU + chr);

		return ptn;
	}

	//------------------------------------
	//
	// アイテム・ウェポン・防具 用の絵柄インデックスを返す
	private int item_icon_ptn_get(GameLib app, int item_no)
	{
		int icon;

		// Gives the same result as get_item_icon, including -1 for item numbers outside its
		// ranges.
		icon = get_item_icon(item_no);

		return icon;
	}

	//------------------------------------
	//
	// TITLE 表示初期化処理
	private void draw_title_init(GameLib app)
	{
		int i, j;
		// Base x positions 200, 400, 600 and 800 in pixels, picked with srnd()%4 for the three
		// starting sprites.
		int[] tbl = {
			600-400,
			750-350,
			900-300,
			1050-250
		};

		// The four srnd state words are kept here and written back at the end, so the title's
		// random draws, including the warm-up calls below, leave the generator where it was.
		long sx,sy,sz,sw;
		System.DateTime now = System.DateTime.Now;

		app.title_bg_cnt	= 0;				// 移動カウント
		app.title_bg_cnt2	= 0;				// 出現カウント

		app.title_bg_add	= 32767;			// 使用ワーク追加検索開始地点
		// All ten slots are cleared; only the first three are filled below, and the rest wait for
		// draw_title to spawn into them.
		for (i=0 ; i<10 ; i++) {
			app.title_bg_use[i] = 0;
		}

		// 乱数でごちゃったらいやなので保管処理を入れる
		sx		= app.srnd_x[0];
		sy		= app.srnd_y[0];
		sz		= app.srnd_z[0];
		sw		= app.srnd_w[0];

		// Makes 0..99 extra srnd calls, taken from the clock's millisecond, so the starting layout
		// differs between runs.
		j = now.Millisecond % 100;
		for (i=0 ; i<j ; i++) {
			srnd(app);
		}
		
		for (i=0 ; i<3 ; i++) {
			app.title_bg_use[i] = 1;
			// Start x in fixed point: base 600 for sprite 1 gives (600 + 30) * 65535.
			app.title_bg_x[i] = (tbl[srnd(app)%4] + i*30) * 65535;
			app.title_bg_y[i] = title_bg_y_tbl[srnd(app)%4];
			app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app)%3];
		}

		// 保存しなおし
		app.srnd_x[0]	= sx;
	    app.srnd_y[0]	= sy;
	    app.srnd_z[0]	= sz;
	    app.srnd_w[0]	= sw;
	}

	//------------------------------------
	//
	// TITLE 表示処理
	private void draw_title(GameLib app)
	{
		int		i, j, k;
		int		sz;
		int		yofs = 10;

		int		ptn2_base = 2048;
		int		idx;

		//
		clip_enable_flg = false;
		// Image 2 is drawn from (-88, -40), scaled by 1136 over its width and 720 over its height,
		// with clipping off for this call only.
		SprReqSubF(shared_data.all_img[2],-88,-40,-1,-1,-1,-1,0,0,1136f/Iget_image_width(2),720f/Iget_image_height(2),0,-1,0,100,100);
		clip_enable_flg = true;

		//
		idx = ptn2_base + 68;

		//
		// タイトルの裏の絵柄
		if (app.title_bg_cnt2%1000 == 0) {
			// Whenever title_bg_cnt2 is a multiple of 1000, a sprite is spawned at the right edge
			// in the first free slot; with all ten in use none is added. The counter wraps at
			// 30000, a multiple of 1000, so the spacing stays even.
			for (i=0 ; i<10 ; i++) {
				if (app.title_bg_use[i] == 0) {
					app.title_bg_use[i] = 1;
					app.title_bg_x[i] = screen_width * 65535;
					app.title_bg_y[i] = title_bg_y_tbl[srnd(app)%4];
					app.title_bg_spd[i] = title_bg_spd_tbl[srnd(app)%3];
					break;
				}
			}
		}

		app.title_bg_cnt2 ++;
		if (app.title_bg_cnt2 >= 30000 ) {
			app.title_bg_cnt2 = 0;
		}

		// Each live sprite is drawn at x/65535 and moved left by its speed. It is freed once x
		// lies more than all_ptn[idx+2], the width passed to the draw, left of -screen_ofx.
		for (i=0 ; i<10 ; i++) {
			if (app.title_bg_use[i] != 0) {
				SprReqSubRGB(
							 shared_data.all_img[(int)app.all_idx[529]],
							 app.title_bg_x[i]/65535,
							 app.title_bg_y[i],
							 app.all_ptn[idx+0],
							 app.all_ptn[idx+1],
							 app.all_ptn[idx+2],
							 app.all_ptn[idx+3],
							 0,
							 0,
							 1.0f,
							 1.0f,
							 0,
							 0,
							 0,
							 100,
							 0xFFFFFF
							 );
				app.title_bg_x[i] -= app.title_bg_spd[i];
				if (app.title_bg_x[i]/65535 < -screen_ofx - app.all_ptn[idx+2]) {
					app.title_bg_use[i] = 0;
				}
			}
		}

		//
		// 基本ロゴ

		if (app.logo_cnt != -1) {
			// The logo appears in strips 10 pixels wide, ceil(width/10) of them. Strip i starts at
			// logo_cnt i+1, and its size argument grows by 2 per call until it passes 100.
			idx = ptn2_base + 48;
			app.logo_cnt ++;
			k = 0;
			for (i=0 ; i<(app.all_ptn[idx+2]+9)/10 ; i++) {
				if (app.logo_cnt > i) {
					sz = (app.logo_cnt - i)*2;
					if (sz > 100) {
						// A strip past 100 counts as done, and k becomes one more than the last
						// done strip. Once k*10 covers the width, logo_cnt becomes -1 and the else
						// branch draws the whole logo from then on. Strip 0 is done at logo_cnt
						// 51; with width 95, strip 9 is done at 60.
						k = i+1;
						if (k*10 >= app.all_ptn[idx+2]) {
							app.logo_cnt = -1;
						}
					} else {
						j = 10;
						if (i*10 + 10 > app.all_ptn[idx+2]) {
							// The last strip takes only what is left of the width: width 95 gives
							// 5 pixels for strip 9.
							j = app.all_ptn[idx+2] - i*10;
						}
						SprReqSub(
								  shared_data.all_img[(int)app.all_idx[524]],
								  480 - app.all_ptn[idx+2]/2 + i*10,
								  -screen_ofy+yofs,
								  app.all_ptn[idx+0] + i*10,
								  app.all_ptn[idx+1],
								  j,
								  app.all_ptn[idx+3],
								  0,
								  0,
								  100,
								  100,
								  0,
								  -1,
								  0,
								  sz, 100);
					}
				}
			}
			// The done strips are drawn as one full-size span, k*10 pixels wide, from the logo's
			// left edge.
			if (k > 0) {
				SprReqSub(
						  shared_data.all_img[(int)app.all_idx[524]],
						  480 - app.all_ptn[idx+2]/2,
						  -screen_ofy+yofs,
						  app.all_ptn[idx+0],
						  app.all_ptn[idx+1],
						  k*10,
						  app.all_ptn[idx+3],
						  0,
						  0,
						  100,
						  100,
						  0,
						  -1,
						  0,
						  100,
						  100);
			}
		} else {
			draw_ptn(app,524,480 - get_ptn_width(app,524)/2,-screen_ofy+yofs);
		}

		// バージョン表示
		_drawImageNum(app, 3, 480-Iget_image_width(3)/2, 610+screen_ofy);
	}

	//------------------------------------
	//
	// ゲームセーブ
	//	save_no	0〜3	store no.
	//				4		dummy area
	private int game_save(GameLib app,long timew,int save_no)
	{
		int		i;
		int     ret;
		int		idx;
		int		r;
		int[]   save_tbl = { 0,5 };

		// save_no 0..3 use slot 0..3, and larger numbers use slot 5 upward, so save_no 4 gives 5.
		// The data index is 2 + slot: 2..5 for 0..3 and 7 for 4, apart from index 0 for sys_save
		// and 6 for kakin_hensu.
		if (save_no <= 3) {
			idx = save_tbl[0] + save_no;
		} else {
			idx = save_tbl[1] + (save_no-3-1);
		}

		app.startGameTime = currentTimeMillis();			// 復帰時間
		// The 64-bit play time is split into four 16-bit words, low word first, in variables
		// 280..283.
		app.scr_hensu[280] = (short)(timew & 0xffff);
		app.scr_hensu[281] = (short)((timew >> 16) & 0xffff);
		app.scr_hensu[282] = (short)((timew >> 32) & 0xffff);
		app.scr_hensu[283] = (short)((timew >> 48) & 0xffff);
		// Milliseconds then become whole hours in 284 and seconds within the hour in 285:
		// 3,725,000 ms gives 1 and 125.
		timew /= 1000;
		app.scr_hensu[284] = (short)(timew/(60*60));
		timew %= (60*60);
		app.scr_hensu[285] = (short)(timew);

		//
		sp_chr_save(app,app.scr_hensu[299],app.scr_hensu[300]);

		// Variables 1082..1084 are written only while yuka_dam_ptn is not -1; otherwise they keep
		// their values.
		if (app.yuka_dam_ptn != -1) {
		    app.scr_hensu[1083]	= app.yuka_dam_posx;
		    app.scr_hensu[1084]	= app.yuka_dam_posy;
		    app.scr_hensu[1082]	= (short)app.yuka_dam_ptn;
		}

		//
		r = 1;
		// The current quest goes into variable 765 for every save_no except 3.
		if (save_no != 3) {
			app.scr_hensu[765] = get_now_quest(app, app.scr_flg, 0);
		}

		// Both arrays are copied to mem_flg and mem_hensu before the slot-specific position
		// writes, which is why save_no 3 sets 294, 295 and 1110 in both arrays itself.
		for (i=0 ; i<2000 ; i++) {
		    app.mem_flg[i]	= app.scr_flg[i];
		}

		for (i=0 ; i<4500 ; i++) {
		    app.mem_hensu[i]	= app.scr_hensu[i];
		}

		if (save_no == 3) {
			if (app.clr_save_flg == 0) {
				app.mem_hensu[294] = app.scr_hensu[294]		= app.gchr_object_x[app.plyIdx];
				app.mem_hensu[295] = app.scr_hensu[295]		= app.gchr_object_y[app.plyIdx];
				app.mem_hensu[1110] = app.scr_hensu[1110]	= app.gchr_muki[app.plyIdx];
			}
		} else {

			q_save(app, app.scr_hensu[294], app.scr_hensu[295], app.scr_hensu[1110]);
		}

		// バッファにデータ構築
		data_move_byte2byte(app.any_buff,app.scr_flg,0,0,2000);								// フラグのコピー
		// Buffer layout: 2000 flag bytes, then the 4500 variables as 9000 bytes from offset 2000,
		// 11000 bytes in all, the length game_load reads back.
		data_move_short2byte(app.any_buff,app.scr_hensu,2000,0,4500);						// 数値のコピー

		//
		ret = data_idx_save(app, app.any_buff, 2+idx, 0, 2000+4500*2);						// 2〜のインデックスにデータ保存

		// Only saves other than save_no 3 update sys_save: entry 140 once item 368 is held, and
		// entry 4 as the last slot (save_no 0..2 as is, 4 as 3). sys_save then goes to index 0 and
		// kakin_hensu to index 6.
		if (save_no < 3 || save_no > 3) {
			if (app.sys_save[140] == 0 && get_have_item_num(app, 368, 0) != 0) {
				app.sys_save[140] = 1;	// どうくつむしアイテム
			}
			if (save_no < 3) {
				app.sys_save[4] = (sbyte)save_no;
			} else {
				app.sys_save[4] = (sbyte)(save_no - 1);
			}
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);								// 0のインデックスにデータ保存
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);				// 6のインデックスにデータ保存
			if (kakin_point_henkou) {
				kakin_point_henkou = false;
				kakin_point_update(app);
			}
		} else if (save_no == 3 && ret > 0) {
			// save_no 3 only sets sys_save[17] and rewrites sys_save, and only after a positive
			// result from the main write.
			app.sys_save[17] = 1;
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);								// 0のインデックスにデータ保存
		}

		// The result is -1 when the main data write returned a negative value, and that write's
		// own result otherwise.
		if (ret < 0 || r < 0) {
			ret = -1;
		}
		return ret;
	}

	//------------------------------------
	//
	// ゲームロード
	private void game_load(GameLib app,int load_no)
	{
		int 		i;
		int			idx;
		int[] tbl = {
			0,
			5
		};

		// Uses the same slot mapping as game_save, so each slot is read from the data index it was
		// written to.
		if (load_no <= 3) {
			idx = tbl[0] + load_no;
		} else {
			idx = tbl[1] + (load_no-3-1);
		}


		// 読み込むデータのための配列初期化
		for (i=0 ; i<2000 ; i++) {
			// The working and mem copies are both zeroed first, so any value the read does not
			// supply stays 0.
			app.mem_flg[i] = app.scr_flg[i] = 0;
		}
		for (i=0 ; i<4500 ; i++) {
			app.mem_hensu[i] = app.scr_hensu[i] = 0;
		}

		// Reads the 11000-byte block that game_save writes and unpacks flags, then variables, from
		// the same offsets.
		data_idx_load(app, app.any_buff, 2+idx, 2000+4500*2);									// インデックスからデータ読み込み

		data_move_byte2byte(app.scr_flg,app.any_buff,0,0,2000);								// フラグをコピー
		data_move_byte2short(app.scr_hensu,app.any_buff,0,2000,4500);							// バッファから数値のコピー

		// Item 368 is restored when sys_save[140] records it as held but the loaded data lacks it.
		if (app.sys_save[140] != 0 && get_have_item_num(app, 368, 0) == 0) {
			item_chk(app, 368, 1);																// あるはずなのでチェック
		}

		//
		// クラックチェック
		if (shared_data.crack_flg == 0) {
			// Flag 29 mirrors shared_data.crack_flg. Flag 185 becomes 2 when crack_flg is set,
			// otherwise 1 when sys_save[32] is set, and otherwise 0.
			app.scr_flg[29] = 0;																// クラックなし
		} else {
			app.scr_flg[29] = 1;																// クラックあり
		}
		app.scr_hensu[59] = 0;

		// 公開日チェック

		app.scr_flg[185] = 0;
		if (shared_data.crack_flg != 0) {
			app.scr_flg[185] = 2;
		} else if (app.sys_save[32] != 0) {
			app.scr_flg[185] = 1;
		}

		//
		// プレイヤーのデータを編集しちゃう
		if (load_no < 3 || load_no > 3) {
			// Slots other than 3 go straight to load_set(false). Slot 3 first copies the loaded
			// arrays into mem_flg and mem_hensu, then calls load_set(true).
			load_set(app,false);
		} else {
			for (i=0 ; i<2000 ; i++) {
			    app.mem_flg[i]	= app.scr_flg[i];
			}
			for (i=0 ; i<4500 ; i++) {
			    app.mem_hensu[i]	= app.scr_hensu[i];
			}
			load_set(app,true);
		}

		// Whichever slot was read, game_q_save_flg, the layer zoom and game_load_flg are set, then
		// trophies are rechecked.
		game_q_save_flg = 1;

		app.bk_layer_zoom = 0.0f;

		// ゲームデータ読み込み済み
		app.game_load_flg	= 1;

		// トロフィー
		trophy_data_chk(app,-1);
	}

	//------------------------------------
	// 
	// クイックセーブ中の場合は 1 を返す
	private int quick_save_chk(GameLib app)
	{
		int		i;
		int		result = 0;
		string	file_name;
		
		i		= 5;
		// Only the existence of mem_path plus "savedata5" is tested, not its contents; 5 equals 2
		// + 3, the data index game_save and game_load use for save_no 3.
		file_name = mem_path + string.Format("savedata{0}",i);
			
		//
		// ファイルが存在するかどうかの確認だけ
		if (File.Exists( file_name ) == true) {
			result = 1;
		}
		return result;
	}

	//------------------------------------
	//
	// 半周待ちの初期化
	private void cock_half_wait_init(GameLib app)
	{
		//
		// マウスイベント中は飛ばしちゃう
		if (shared_data.key_deg != -1 || icade_move_key_on()) {
			// There is no wait while key_deg is not -1 or an icade move key is on; otherwise the
			// wait is 40, with alpha 100.
			app.cock_half_wait = 0;
		} else {
			app.cock_half_wait = 40;
			app.cock_draw_alpha = 100;
		}
	}

	//------------------------------------
	//
	// 指定されたマップのタイプをファイルからアンパックする
	private int map_data_read(GameLib app, int type, int idx, sbyte[] data)
	{
		int result = -1;				// エラーを出す

		// An empty file name gives 1 without reading; otherwise the result is file_read's, loading
		// up to 524288 bytes into data from offset 0. idx must be a table row and type 0..6.
		if (map_ptn_file_tbl[idx][type].Length > 0) {
			result = file_read(map_ptn_file_tbl[idx][type], data, 0, 524288); 
		} else {
			result = 1;
		}

		return result;
	}

	//------------------------------------
	//
	// マップの画面展開上限
	private int map_zoom_limit_chk(GameLib app)
	{
		int 	getu;
		int 	i;
		// 10 is the limit whenever no pair matches, which covers maps 0..2 and every empty row.
		int		result = 10;

		if (app.scr_hensu[299] > 2) {	// 洞窟以下ではない
			getu = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			// Row scr_hensu[299]-3 is read as (area, limit) pairs, and the first area equal to the
			// player's wins: a row {4, 6} gives 6 in area 4. scr_hensu[299] must stay below
			// KEY_DIR_27.
			for (i=0 ; i<map_zoom_limit_tbl[app.scr_hensu[299] - 3].Length ; i+=2) {
				if (map_zoom_limit_tbl[app.scr_hensu[299] - 3][i] == getu) {
					result = map_zoom_limit_tbl[app.scr_hensu[299] - 3][i+1];
					break;
				}
			}
		}
	
		return result;
	}

	//------------------------------------
	//
	// パッド変更ボタン描画
	private void pad_chg_draw(GameLib app,int alpha)
	{
		int		zoom = 100;
		int		wort;
		int		hort;
		int		wofs = 0;
		int		hofs = 0;

		if (app.key_pad_chg_draw != 0) {
			// While pad_chg_wait is positive, pattern 182 is drawn and no touch area is
			// registered.
			if (app.pad_chg_wait > 0) {
				draw_ptn_sub2(app, 182, 890+screen_ofx, 435-screen_ofy, 50, 50, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			} else {
				// While KEY_DIR_21 is held, the icon is drawn at KEY_ALL_WORK_IDX percent and the
				// offsets keep it centred: half width 50 at 80 percent gives (50 - 40)/2 = 5.
				if ((app.joy & key_idx_flg_tbl[KEY_DIR_21]) != 0) {
					zoom = KEY_ALL_WORK_IDX;
					wort = get_ptn_width(app, 181)/2;
					hort = get_ptn_height(app, 181)/2;
					wofs = (wort - wort*zoom/100)/2;
					hofs = (hort - hort*zoom/100)/2;
				}
				draw_ptn_sub2(app, 181, 890+screen_ofx+wofs, (435-screen_ofy)+hofs, 50*zoom/100, 50*zoom/100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
				// The touch area uses the unscaled half size of pattern 181, so it does not follow
				// the zoom.
				sys_key_req(KEY_DIR_21, 890+screen_ofx, 435-screen_ofy, get_ptn_width(app, 181)/2, get_ptn_height(app, 181)/2, 1, 2);
			}
		}
	}

	//------------------------------------
	//
	// パッド変更ボタンタッチチェック
	private void pad_chg_chk(GameLib app)
	{
		// Acts on a fresh KEY_DIR_21 press only when pad_chg_wait is 0 and no move target is
		// pending (both next positions -1).
		if (app.key_pad_chg_draw != 0 && (app.joyTrg & _KEY_DIR_21) != 0 && app.pad_chg_wait == 0
				&& app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) {
			snd_req_sub(app, KEY_DIR_10, 1);
			ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);

			zoom_tx = zoom_ty = -1;
			// A value of 1 or less in sys_save[28] becomes sys_save[KEY_DIR_28]+2; any other value
			// is replaced by sys_save[62].
			if (app.sys_save[28] <= 1) {
				app.sys_save[28] = (sbyte)(app.sys_save[KEY_DIR_28]+2);
			} else {
				app.sys_save[28] = app.sys_save[62];
			}
			// A wait of 5 makes pad_chg_draw show pattern 182 and keeps this check from firing
			// again until the wait is back to 0.
			app.pad_chg_wait = 5;
		}
	}

	//------------------------------------
	//
	// 体力自動回復
	private int hp_auto_heal(GameLib app)
	{
		int i, j, k;
		// Returns 1 if nobody is missing HP, 2 if someone is but nobody can pay for a heal, 0 once
		// every living member is full, and 3 if the healers ran out first.
		int result = 3;					// 回復フラグ
		int heal_num;					// 今回回復する値
		int priority_idx;
		int idx;
		int now_idx;
		int now_hp;
		int use_cnt = 0;
		int sub_idx;
		int for_cnt;
		int for_max;
		int chr_no;
		int num;
		int retry;
		int party_max = 6;
		int chk_idx = 0;
		// Candidate items per group, in priority order; each member takes the first candidate
		// held, and group 1 has one candidate, 999.
		int[][] item_tbl = {			// クィック回復同士の回復優先度
				new int[] {				// 非装備可
					0,
					4,
					8,
					11,
					14
				},
				new int[] {				// 装備可
					999
				}
		};

		// use_data[chr, group] holds the item's cost for that member, its heal amount and the item
		// number, or -1 in all three when none is held.
		int[,,] use_data = new int[7, 2, 3];
		int target1_num			= 0;		// 非装備可
		int target2_num			= 0;		// 装備可

		int[] target1 = new int[party_max];
		int[] target2 = new int[party_max];

		// Party slot i reads member number scr_hensu[1050 + tbl[i]], visiting slots in the order
		// 0, 3, 1, 4, 2, 5; member numbers 0..6 index use_data.
		int[] tbl = { 0, 3, 1, 4, 2, 5 };

		float heal_num_rag;						// 回復1あたりの体力
		float heal_num_rag2;

		//-[ 対象者をlistする ]--------
		for (retry=0 ; retry<2 ; retry++) {
			use_cnt = 0;
			target1_num = 0;
			target2_num = 0;

			for (i=0 ; i<party_max ; i++) {
				chr_no = app.scr_hensu[1050+tbl[i]];
				if (chr_no != -1) {										// いた
					use_skill_list_set(app, 7, chr_no, 0);
					for (j=0 ; j<item_tbl.Length ; j++) {
						for (k=0 ; k<item_tbl[j].Length ; k++) {
							for (num=0 ; num<app.have_item_list_max ; num++) {
								chk_idx = app.have_item_list[num];
								if (item_tbl[j][k] == chk_idx) {

									use_data[chr_no, j, 0] = ace_shouhi_sp_get(app,tbl[i],skill_data_tbl[chk_idx][0],chk_idx);

									if (chr_no == 6) {						// ナッカ
										// Member 6 takes its heal stat from otomon_para_get; the
										// others sum three variables per member.
										use_data[chr_no, j, 1] = heel_hp_damage_get(app,otomon_para_get(app, app.scr_hensu[249], 5),chk_idx,5);
									} else {
										use_data[chr_no, j, 1] = heel_hp_damage_get(app,(app.scr_hensu[498+chr_no] + app.scr_hensu[586+chr_no] + app.scr_hensu[960+chr_no]),chk_idx,btl_narabi_idx_get(app,chr_no));
									}
									use_data[chr_no, j, 2] = chk_idx;			// アイテムNO


									break;
								}
							}
							if (num < app.have_item_list_max) {			// があった
								break;
							}
						}
						if (k >= item_tbl[j].Length) {					// なかった
							use_data[chr_no, j, 0] = -1;
							use_data[chr_no, j, 1] = -1;
							use_data[chr_no, j, 2] = -1;
						}
					}
					// A member can cast when alive, without the SYS_KEY_BUTTON_MOVE_END bit, and
					// with resource variable 410+chr at least the cost. Group 0 is preferred, and
					// each member lands in at most one list.
					if (sint_get2(app, app.scr_hensu, 394+chr_no, 1115+chr_no) > 0 && (app.scr_hensu[1040+chr_no] & SYS_KEY_BUTTON_MOVE_END) == 0) {
						if (use_data[chr_no, 0, 0] >= 0 && app.scr_hensu[410+chr_no] >= use_data[chr_no, 0, 0]) {	// 非装備で回復できる
							target1[target1_num++] = chr_no;
						} else if (use_data[chr_no, 1, 0] >= 0 && app.scr_hensu[410+chr_no] >= use_data[chr_no, 1, 0]) {	// 装備可回復行ける
							target2[target2_num++] = chr_no;
						}
					}
					// Missing HP is summed over every present member, living or not.
					use_cnt += chr_para_get(app, chr_no, 8) - sint_get2(app, app.scr_hensu, 394+chr_no, 1115+chr_no);
				}
			}

			// A second pass over the party is made only when HP is missing and no member
			// qualified.
			if (use_cnt == 0 || (target1_num > 0 || target2_num > 0)) {
				break;
			}

		}

		if (use_cnt == 0) {
			return 1;				//ぜんかいふくです
		}
		if (target1_num == 0 && target2_num == 0) {
			return 2;
		}


		// ↓回復効率が高いもの
		for (i=0 ; i<target1_num-1 ; i++) {
			// This bubble sort moves the higher heal-per-cost ratio forward: heal 200 for cost 5
			// (40) goes ahead of heal 300 for cost 10 (30).
			for (j=target1_num-1 ; j>i ; j--) {

				heal_num_rag = (float)use_data[target1[j], 0, 1] / (float)use_data[target1[j], 0, 0];
				heal_num_rag2 = (float)use_data[target1[j-1], 0, 1] / (float)use_data[target1[j-1], 0, 0];

				if (heal_num_rag2 < heal_num_rag) {
					chr_no = target1[j];
					target1[j]   = target1[j-1];
					target1[j-1] = chr_no;
				}
			}
		}

		// ↓回復効率が低いものから
		for (i=0 ; i<target2_num-1 ; i++) {
			// The group 1 list is sorted the other way, lowest heal per cost first.
			for (j=target2_num-1 ; j>i ; j--) {
				heal_num_rag  = (float)use_data[target2[j  ], 1, 1] / (float)use_data[target2[j  ], 1, 0];
				heal_num_rag2 = (float)use_data[target2[j-1], 1, 1] / (float)use_data[target2[j-1], 1, 0];

				if (heal_num_rag < heal_num_rag2) {
					chr_no = target2[j];
					target2[j]   = target2[j-1];
					target2[j-1] = chr_no;
				}
			}
		}

		// ↓小画面用回復
		priority_idx = 0;
		idx			 = 0;
		now_idx		 = 0;

		do {
			use_cnt = 0;
			idx		   = -1;

			// Each round recomputes missing HP over living members only; once none is missing, the
			// result is 0.
			for (i=0 ; i<party_max ; i++) {						// 実際の体力値を回復
				chr_no = app.scr_hensu[1050+tbl[i]];
				if (chr_no != -1 && sint_get2(app,app.scr_hensu,394+chr_no,1115+chr_no) > 0) {
					j = chr_para_get(app, chr_no, 8) - sint_get2(app,app.scr_hensu,394+chr_no,1115+chr_no);
					use_cnt += j;
					// idx is the first living member in party order who is still missing HP.
					if (j != 0 && idx < 0) {
						idx = chr_no;
					}
				}
			}

			if (use_cnt == 0) {
				result = 0;
				break;
			}

				// ↓1人の人間が選択
				heal_num = 0;
				now_idx  = -1;
				now_hp	 = 0;
				sub_idx  = 0;

				// Group 1 casters act only after the group 0 list is empty, and priority_idx walks
				// the active list round-robin.
				if (target1_num > 0) {						// 今回回復する値(小画面使用)
					now_idx = target1[priority_idx];
					now_hp  = use_data[now_idx, 0, 0];
					heal_num= use_data[now_idx, 0, 1];
					sub_idx = use_data[now_idx, 0, 2];
				}
				else if (target2_num > 0) {					// 今回回復する値(小画面不使用)
					now_idx = target2[priority_idx];
					now_hp	= use_data[now_idx, 1, 0];
					heal_num= use_data[now_idx, 1, 1];
					sub_idx = use_data[now_idx, 1, 2];
				}

				if (heal_num > 0) {							// 実際の体力回復
					for_cnt = 0;
					for_max = 0;

					// A group 0 heal reaches only the position tairetu_idx_get gives for idx, the
					// first member still missing HP. A group 1 heal covers positions 0 up to
					// tairetu_num_get, read from 1050+i without tbl.
					if (target1_num > 0) {
						for_cnt = tairetu_idx_get(app,idx);
						for_max = for_cnt + 1;
					}
					else if (target2_num > 0) {
						for_cnt = 0;
						for_max = tairetu_num_get(app);
					}

					for (i=for_cnt ; i<for_max ; i++) {
						chr_no = app.scr_hensu[1050+i];
						if (chr_no != -1 && sint_get2(app,app.scr_hensu,394+chr_no,1115+chr_no) > 0) {
							j  = chr_para_get(app, chr_no, 8);

							// Max HP is capped at 99999, and members at max are skipped. The heal
							// is added, then clamped: max 500, HP 450 and heal 120 give 570, set
							// back to 500.
							if (j > 99999) {
								j = 99999;
							}
							if (sint_get2(app,app.scr_hensu,394+chr_no,1115+chr_no) < j) {
								sint_add2(app,app.scr_hensu,394+chr_no,1115+chr_no,heal_num);
								if (sint_get2(app,app.scr_hensu,394+chr_no,1115+chr_no) > j) {
									sint_set2(app,app.scr_hensu,394+chr_no,1115+chr_no,j);
								}
							}
						}
					}
					// ばとるメータ横のフラグをたてます
					Update_Counter(app,1101, 1);
					
					// The caster pays the full cost, and bskill_exp_add is called for it with the
					// item number.
					app.scr_hensu[410+now_idx] -= (short)now_hp;
					bskill_exp_add(app,btl_narabi_idx_get(app,now_idx),sub_idx);
					// A caster who cannot pay again is removed by shifting the rest of its list
					// down. priority_idx steps back one so the increment below lands on the entry
					// that moved into its place.
					if (app.scr_hensu[410+now_idx] < now_hp) {
						if (target1_num > 0) {
							j = priority_idx;
							for (; j<target1_num-1 ; j++) {
								target1[j] = target1[j+1];
							}
							target1_num --;

							// 終了
							if (target1_num == 0) {
								// Emptying the group 0 list sets -1, which sends the next round to
								// the head of the group 1 list.
								priority_idx = -1;
							}
						}
						else if (target2_num > 0) {
							j = priority_idx;
							for (; j<target2_num-1 ; j++) {
								target2[j] = target2[j+1];
							}
							target2_num --;
						}

						if (priority_idx >= 0) {
							priority_idx --;
						}
					}
				}

				// Past the end of the list, priority_idx wraps to 0 for the next round.
				if (priority_idx >= 0) {
					priority_idx ++;

					if (target1_num > 0) {
						if (priority_idx >= target1_num) {
							priority_idx = 0;			// 次のローラウンド
						}
					}
					else if (target2_num > 0) {
						if (priority_idx >= target2_num) {
							priority_idx = 0;			// 次のローラウンド
						}
					}
				}
				else {
					priority_idx = 0;
				}

		} while(target1_num > 0 || target2_num > 0);				// まだひとりでもいる

		// Leaving the loop without the break means both lists ran out, which leaves 3.
		return result;
	}

	//------------------------------------
	//
	// 飯文字データ関連

	//------------------------------------
	//
	// 飯文字データ初期化
	private void eat_data_init(GameLib app)
	{
		// Every row becomes (-1, -1) and the count 0.
		for (int i=0 ; i<app.eat_keep_data.GetLength(0) ; i++) {
			app.eat_keep_data[i,0] = -1;
			app.eat_keep_data[i,1] = -1;
		}
		app.eat_keep_max = 0;
	}

	//------------------------------------
	//
	// 飯文字を登録する
	private void set_eat_data(GameLib app, int mode, int idx)
	{
		// Appends (mode, idx) while rows remain; calls beyond the array's first dimension are
		// dropped.
		if (app.eat_keep_max < app.eat_keep_data.GetLength(0)) {
			app.eat_keep_data[app.eat_keep_max,0] = mode;
			app.eat_keep_data[app.eat_keep_max,1] = idx;
			app.eat_keep_max++;
		}
	}

	//------------------------------------
	//
	// 防具・武器の見た目変化
	private int tex_fbx_chg_soubi_chk(int item_no)
	{
		int result = 0;

		// Weapons 100..199 and armour 200..249 read their byte tables, and items 250..338 check
		// for a nonempty model name. Any other number gives 0, and so does every lookup with the
		// tables as initialized here.
		if (item_no >= 100 && item_no < 200) {
			if (wep_tex_chg_tbl[item_no - 100] != 0) {
				result = 1;
			}
		} else if (item_no >= 200 && item_no < 250 ) {
			if (amr_tex_chg_tbl[item_no - 200] != 0) {
				result = 1;
			}
		} else if (item_no >= 250 && item_no < 339) {
			if (ace_fbx_name[item_no-250] != string.Empty) {
				result = 1;
			}
		}

		return result;
	}

	//------------------------------------
	//
	// アイテム・ウェポン・防具 用の絵柄インデックスを返す
	private int get_item_icon(int item_no)
	{
		int		i;
		int		result = -1;

		// iconの指定を
		int[,]	icon_tbl = {
			{61, 0, 	62},
			{60, 62,	100},
			{54, 100,	120},
			{55, 120,	140},
			{56, 140,	160},
			{57, 160,	180},
			{58, 180,	200},
			{59, 200,	250},
			{60, 250,	339},
			{60, 339,	339},
			{62, 339,   394}
		};

		// Rows are {icon, first, end} with end excluded, and the first match wins. The 339..339
		// row never matches, and numbers below 0 or from 394 on give -1. Item 30 gives 61, and
		// item 145 falls in row 140..159 with icon 56.
		for (i=0 ; i<icon_tbl.GetLength(0) ; i++) {
			if (item_no >= icon_tbl[i,1] && item_no < icon_tbl[i,2]) {
				result = icon_tbl[i,0];

				if (item_no >= 100 && item_no < 200) {
					if (tex_fbx_chg_soubi_chk(item_no) != 0) {
						// The weapon rows are rows 2..6, so i-2 indexes rwep_icon_tbl; armour and
						// items 250..338 with a look change use icons 302 and 303.
						result = rwep_icon_tbl[i-2];
					}
				} else if (item_no >= 200 && item_no < 250 ) {
					if (tex_fbx_chg_soubi_chk(item_no) != 0) {
						result = 302;
					}
				} else if (item_no >= 250 && item_no < 339) {
					if (tex_fbx_chg_soubi_chk(item_no) != 0) {
						result = 303;
					}
				}

				break;
			}
		}

		return result;
	}

	//------------------------------------
	//
	// ローディング表示
	private void draw_now_loading(GameLib app,int time,int alpha)
	{
		if (app.now_loading_type == 0) {
			// The type is fixed on first use from the clock second as (second/10)%3 + 1, so second
			// 37 gives 1. It stays until now_loading_type is set back to 0.
			app.now_loading_type = (byte)((System.DateTime.Now.Second/10)%3 + 1);
		}

		draw_ptn_sub2(app,31,685,608+screen_ofy,100,100,0,alpha,100,0,0,0,0,0,0);

		if (app.now_loading_type == 1) {
			// Type 1 shifts pattern 159 left by 5 on odd times and type 2 shifts it up by 5; the
			// last type passes (time%8)*45, stepping through 0, 45, ... 315.
			draw_ptn_sub2(app,159,600-(time&1)*5,610+screen_ofy-60+10,100,100,0,100,100,0,0,0,0,0,0);
		} else if (app.now_loading_type == 2) {
			draw_ptn_sub2(app,159,600,610+screen_ofy-60+10-(time&1)*5,100,100,0,100,100,0,0,0,0,0,0);
		} else {
			draw_ptn_sub2(app,159,600,610+screen_ofy-60,100,100,0,100,100,0,0,0,0,(time%8)*45,0);
		}
	}

	//------------------------------------
	//
	// バトルメッセージ表示
	private void msg_bup_draw(GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type, int bup_cnt, int rgb_alpha)
	{
		int		ax;
		int		ay;

		//
		// 立ち絵は必ずある
		draw_ptn_sub2(app,base_ptn,x,y,100,100,0,100,rgb_alpha,0,0,0,0,0,0);

		//
		int		work_ptn;
		int		work_ptn2;

		work_ptn = work_ptn2 = -1;
		// A nonzero tere_type takes the blush part at offset 36+face_type in place of the eyes;
		// otherwise face_type 1..18 picks an eye part, and 0 draws none.
		if (tere_type != 0) {
			work_ptn = base_ptn + face_ptn_ofs_tbl[36+face_type];
		}
		else if (face_type > 0) {
			work_ptn = base_ptn + face_ptn_ofs_tbl[face_type-1];
		}
		if (work_ptn >= 0) {
			ax = x+face_pos_tbl[bup_chr][0];
			ay = y+face_pos_tbl[bup_chr][1];
			// When sprites are mirrored, the part's x is reflected within the base: base width
			// 200, offset 60 and part width 40 give x + 100.
			if (shared_data.sprite_hanten_flg == 1) {
				ax = x+get_ptn_width(app,base_ptn)-face_pos_tbl[bup_chr][0]-get_ptn_width(app,work_ptn);
			}
			draw_ptn_sub2(app,work_ptn,ax,ay,100,100,0,100,rgb_alpha,0,0,0,0,0,0);
		}

		//
		if (mouth_type > 0) {
			// mouth_type 1..18 picks a mouth part from offset 18 on; 0 draws none.
			work_ptn2 = base_ptn + face_ptn_ofs_tbl[18+(mouth_type-1)];
		}
		if (work_ptn2 >= 0) {
			ax = x+face_pos_tbl[bup_chr][2];
			ay = y+face_pos_tbl[bup_chr][3];
			if (shared_data.sprite_hanten_flg == 1) {
				ax = x+get_ptn_width(app,base_ptn)-face_pos_tbl[bup_chr][2]-get_ptn_width(app,work_ptn2);
			}
			draw_ptn_sub2(app,work_ptn2,ax,ay,100,100,0,100,rgb_alpha,0,0,0,0,0,0);
		}
	}

	//------------------------------------
	//
	// 現在のワールド
	private int get_now_world(GameLib app)
	{
		int[]	world_tbl = {
			0, 1, 2, 0, 0, 1, 1, 1, 1, 0,
			2, 2, 2, 2, 0, 1, 1, 0, 0, 1,
			1, 1, 1, 2, 2, 1, 1, 1, 1, 0,
			0, 0, 2, 2, 2, 2, 1
		};

		// Maps the map index 0..36 in scr_hensu[299] to world 0, 1 or 2; an index beyond the 37
		// entries throws.
		return world_tbl[app.scr_hensu[299]];
	}

	//------------------------------------
	//
	// 利用地域フラグの指定
	private int world_flg_ride_map_get(GameLib app, int mode)
	{
		int		result = 0;
		int		now_world = get_now_world(app);

		// Mode 0's row is all -1, so reading gives 0 and setting does nothing; modes 1..3 read or
		// write their flag.
		if (now_world <= 2 && world_ride_map_flg_idx_tbl[mode,now_world] != -1) {
			result = app.scr_flg[world_ride_map_flg_idx_tbl[mode,now_world]];
		}

		return result;
	}
	private void world_flg_ride_map_set(GameLib app, int mode, int value)
	{
		int		now_world = get_now_world(app);

		if (now_world <= 2 && world_ride_map_flg_idx_tbl[mode,now_world] != -1) {
			app.scr_flg[world_ride_map_flg_idx_tbl[mode,now_world]] = (sbyte)value;
		}
	}

	//------------------------------------
	//
	// 利用地域位置の指定
	private short world_ride_pos_get(GameLib app, int mode, int pos_mode)
	{
		short	result = 0;
		int		now_world = get_now_world(app);

		// pos_mode 0 or 1 reads variable row mode*2 + pos_mode, so mode 1 with pos_mode 1 gives
		// row 3 and variable 244. pos_mode 2 reads the flag in row 6 + mode, so mode must stay
		// within 0..2 for the nine rows.
		if (now_world <= 2) {
			if (pos_mode != 2) {
				if (world_ride_pos_idx_tbl[mode*2+pos_mode,now_world] != -1) {
					result = app.scr_hensu[world_ride_pos_idx_tbl[mode*2+pos_mode,now_world]];
				}
			} else {
				if (world_ride_pos_idx_tbl[6+mode,now_world] != -1) {
					result = (short)app.scr_flg[world_ride_pos_idx_tbl[6+mode,now_world]];
				}
			}
		}

		return result;
	}
	private void world_ride_pos_set(GameLib app, int mode, int pos_mode, int value)
	{
		short	result = 0;
		int		now_world = get_now_world(app);

		// Uses the same row choice as world_ride_pos_get, storing the value as a short or, for
		// pos_mode 2, as a flag byte.
		if (now_world <= 2) {
			if (pos_mode != 2) {
				if (world_ride_pos_idx_tbl[mode*2+pos_mode,now_world] != -1) {
					app.scr_hensu[world_ride_pos_idx_tbl[mode*2+pos_mode,now_world]] = (short)value;
				}
			} else {
				if (world_ride_pos_idx_tbl[6+mode,now_world] != -1) {
					app.scr_flg[world_ride_pos_idx_tbl[6+mode,now_world]] = (sbyte)value;
				}
			}
		}
	}

	//------------------------------------
	//
	// ツイッター用の画面リクエスト
	private void twitter_req(GameLib app, int mode)
	{
		// Nothing is requested unless sys_save[72] is set. A request records the mode, starts at
		// stage 1 with time and selection reset, and sets not_flip_cnt to 1.
		if (app.sys_save[72] != 0) {	// Twitter利用オプション
			twitter_req_mode = mode;
			twitter_req_stat = 1;	// 前準備開始
			twitter_req_time = 0;
			twitter_sel_idx = 0;

			app.not_flip_cnt = 1;							// 演出中にコントローラー反応してもおかしい
		}
	}
}
