/*
 * Loads one map's data and draws it with scrolling. gctrl_map_png_set reads the attribute file and
 * builds chgWlk, which renumbers raw tile codes into per-category ranges, and atrWlk, which holds
 * the boundaries of each range. It also loads the lower, upper and optional extra images.
 * gctrl_map_ptn_tbl_get and gctrl_map_height_get read the tile and height grids, and the tile grid
 * is translated through the chgWlk built by the image load. gctrl_scroll_map sets the target
 * scroll position scr_now, and gctrl_scr_map_write moves scr_x/scr_y toward it and hands off to
 * gctrl_map_write, which draws tile by tile. mini_map_write saves the scroll state, draws the
 * whole map at reduced scale (put_mode 999), then restores that state.
 */
using UnityEngine;
using System.IO.Compression;
// サブシステムクラス

public partial class gameSystem {
	/// <summary>
	/// Reset to 0 by gctrl_map_png_set on every map image load.
	/// </summary>
	int kumo_stop;	/* くもの移動停止 */

	/* マップ数 (scr_hensu[299] 0-36; snow_chk_flg と同じ) */
	const int MAP_NUM_MAX = 37;
	/* 画像グループ別 隠し床チップ, 置き換えチップ; -1 は無し */
	private short[][] kakusi_yuka_tbl = fill_rows(MAP_NUM_MAX, fill_tbl(2, (short)-1));
	/* 画像グループ別・モード 0-2 別 {基本チップ, ウェイト, コマ...}; -1 はアニメ無し */
	private short[][][][] map_ani_ofs_tbl = map_ani_ofs_make(MAP_NUM_MAX);
	/* 画面揺れ 6 コマの x, y */
	private sbyte[][] shake_pos_tbl = { new sbyte[]{ 4, 0 }, new sbyte[]{ -4, 0 }, new sbyte[]{ 0, 4 }, new sbyte[]{ 0, -4 }, new sbyte[]{ 4, 4 }, new sbyte[]{ -4, -4 } };
	/* マップ別 {停止エリア, 外側チップ} の組; 組が無いと外側はチップ 0 */
	private short[][] map_over_ptn_tbl = fill_rows(MAP_NUM_MAX, new short[0]);
	/* マップ別 属性ファイル, 下絵, 上絵 */
	private string[][] map_atr_file_table = map_atr_file_make(MAP_NUM_MAX);
	/* {マップ番号<<2|場所, ファイル番号}; -1 で終端 (無ければマップ番号のまま) */
	private short[][] map_file_chg_tbl = { new short[]{ -1, -1 } };
	/// <summary>
	/// Zero-initialized. gctrl_map_write uses only the low byte when it replaces a 0xffff cell.
	/// </summary>
	private short[] map_null_parts_idx_tbl = new short[MAP_NUM_MAX];	/* 空きチップの代わり */
	/// <summary>
	/// Multiplied by 17, the tiles per image row (map_haba), to split put_mode 1 (tiles at or past
	/// the split) from put_mode 2 (tiles before it).
	/// </summary>
	private sbyte[] map_kabuse_start_tbl = new sbyte[MAP_NUM_MAX];	/* かぶせチップの開始行 (17 個で 1 行) */

	/// <summary>
	/// Numbers are padded to three digits. For example, m=5 and k=0 give "map_005", while m=5 and
	/// k=2 give "map_005_1".
	/// </summary>
	static string map_file_name(int m, int k)
	{
		// k 0 attribute file, 1 lower image, 2 upper image.
		return k == 0 ? string.Format("map_{0:D3}", m) : string.Format("map_{0:D3}_{1}", m, k - 1);
	}
	/// <summary>
	/// Each row holds exactly three names, indexed like k in map_file_name. gctrl_map_png_set
	/// therefore loads a fourth image only for rows longer than three.
	/// </summary>
	static string[][] map_atr_file_make(int n)
	{
		string[][] t = new string[n][];
		for (int i = 0; i < n; i++) t[i] = new string[]{ map_file_name(i, 0), map_file_name(i, 1), map_file_name(i, 2) };
		return t;
	}
	/// <summary>
	/// Builds one-element rows holding each map's lower-image name.
	/// </summary>
	static string[][] map_png_name_make(int n)
	{
		string[][] t = new string[n][];
		for (int i = 0; i < n; i++) t[i] = new string[]{ map_file_name(i, 1) };
		return t;
	}
	/// <summary>
	/// Every image group and mode gets a single entry {-1, 1}. The -1 base tile makes
	/// gctrl_map_write leave atr_num at 9999, so no tile animates.
	/// </summary>
	static short[][][][] map_ani_ofs_make(int n)
	{
		short[][][][] t = new short[n][][][];
		for (int i = 0; i < n; i++) {
			t[i] = new short[3][][];
			for (int j = 0; j < 3; j++) t[i][j] = new short[][]{ new short[]{ -1, 1 } };
		}
		return t;
	}

	// ****************************************************************
	// * マップの高さ取得
	// * gctrl_map_height_get
	// ****************************************************************
	// 引数	なし
	// 返値	なし

	private void gctrl_map_height_get(GameLib app, int map_no,int pla_no) {
		int		h,w;
		int		ret,cnt;
		int		bit,d;
		
		cnt = ret = 0;
		// --------------------------------
		bit = 0;
		h = w = 0;

		// Retries while the read returns 0, up to 50 times. A negative return also ends the loop,
		// and then w and h stay 0 so nothing is written.
		while (ret == 0 && cnt < 50) {
			ret = map_data_read(app, 6, gctrl_map_idx_get(app, map_no,pla_no), app.any_buff);		// 座標データファイルセット
			if (ret > 0) {
				w = (app.any_buff[0]&0xff);
				h = (app.any_buff[1]&0xff);
			}
			else {
				cnt++;
			}
		}

		d = 0;


		// Bytes 0 and 1 hold width and height, so packed heights begin at byte 2.
		int idx = 2;
		int d_idx = 0;

		// d_idx is not reset per row, so nibbles run continuously across row ends. With an odd
		// width, a row can begin in the low half of a byte.
		for(int j = 0; j < h; j++) {
			for(int i = 0; i < w; i ++){
				// Even cells take a byte's high nibble and odd cells its low nibble. For example,
				// byte 0x3A gives heights 3 then 10.
				if((d_idx%2) == 0){
					d = app.any_buff[idx++]&0xff;
					bit = d>>4;
				}
				else{
					bit = d&0xf;
				}
				d_idx++;

				// A stored 0 is read as height 14, so byte 0x05 gives 14 then 5.
				if(bit == 0){
					bit = 14;
				}
				app.map_dat_height[i][j] = (sbyte)bit;
			}
		}
	}

	// ****************************************************************
	// * マップパーツ取得
	// * gctrl_map_ptn_tbl_get
	// ****************************************************************
	// 引数	なし
	// 返値	なし

	private void gctrl_map_ptn_tbl_get(GameLib app, int map_no,int pla_no) {	
		int		i,j;
		int		ret,cnt;

		cnt = ret = 0;
		// --------------------------------
		while (ret == 0 && cnt < 50) {
			ret = map_data_read(app, (byte)0, gctrl_map_idx_get(app, map_no,pla_no), app.any_buff);		// 座標データファイルセット
			if (ret > 0) {
				// Only the low bytes at offsets 0 and 2 are used for width and height.
				app.map_size_x = (short)(app.any_buff[0]&0xff);
				app.map_size_y = (short)(app.any_buff[2]&0xff);
			}
			else {
				cnt++;
			}
		}
		// Cells start at byte 4 as 16-bit little-endian values, row by row. For example, bytes
		// 0x2C 0x01 give code 0x012C = 300.
		int idx = 4;
		for(j = 0; j < app.map_size_y; j++) {
			for(i = 0; i < app.map_size_x; i ++){		
				app.map_data_put[i][j] =  ((app.any_buff[(idx)+1]&0xff)<<8|app.any_buff[(idx)+0]&0xff);
				// 0xffff marks an empty cell. It is translated through the last chgWlk slot, 599.
				if(app.map_data_put[i][j] == 0xffff){
					app.map_data[i][j] = app.chgWlk[599];
				}else{
					app.map_data[i][j] = app.chgWlk[app.map_data_put[i][j]];
				}
				idx+=2;
			}
		}
	}

	/// <summary>
	/// Builds the key map_no&lt;&lt;2|pla_no, so pla_no fits two bits: map 5, place 2 gives 22.
	/// Returns the file number from the first matching row, or map_no when the -1 terminator is
	/// reached first.
	/// </summary>
	private int map_file_tbl_idx_get(GameLib app, int map_no,int pla_no) {
		int		i;
		int		ret;
		ret = (map_no);
		int chk_val = map_no<<2|pla_no;

		for (i=0; map_file_chg_tbl[i][0] != -1; i++) {
			if (chk_val == map_file_chg_tbl[i][0]) {
				ret = map_file_chg_tbl[i][1];
				break;
			}
		}
		
		return ret;
	}



	private void gctrl_map_png_set(GameLib app, int map_no, int pla_no) {
		// Category codes in the order they receive new tile numbers, ending at -1. Category 23
		// comes first, so its tiles are numbered from 0.
		int[]	wlk_ofst_list = new int[]{23, 0, 2, 21, 3, 4, 5, 6, 7, 1, 20,
										  22, 8, 9, 10, 11, 12, 13, 14, 15, 16,
										  17, 18, 19, -1 };
		int		ret;
		int		ret_size = 0;
		int		cnt,png_cnt;
		int		i;
		int		acs;
		int p_num;
		sbyte[]	buff;

		GSYS.route_ctrl_init(1);
		game_q_save_wait = 3;	// PLAYER つまり形跡の書き込みをウェイトさせる
		app.scr_loop_flg = 0;
		// Maps 0 to 2 wrap around at their edges. gctrl_scroll_map reads scr_loop_flg for this.
		if (map_no <= 2) {	//UDマップだけ☆
			app.scr_loop_flg = 1;
		}

		//☆Windows修正
		int system_flag_3gs_save = shared_data.sys_flag_3gs;
		// sys_flag_3gs is cleared while loading and restored at the end of the method.
		// sys_spc_col_flg stays 2 until that point.
		shared_data.sys_flag_3gs = 0;

		shared_data.sys_spc_col_flg = 2;

		app.mini_map_wait	= 0;	// ミニマップWAIT
		kumo_stop = 0;	//くもの移動を　初期化させる。

		acs = map_file_tbl_idx_get(app, map_no,pla_no);
		p_num = 0;

		app.map_png_num = (sbyte)acs;
		Iimage_free(KEY_DIR_ANA_ALL);

		ret_size = 0;
		// file_cash_set returns -1 on failure. Then buff stays null and ret_size 0, and the copy
		// below is skipped.
		ret = file_cash_set(map_atr_file_table[acs][p_num]);
		buff = null;
		if (ret != -1) {
			ret_size = file_cash_size_get(ret);
			buff = file_cash_buff_get(ret);
		}
		/* ※変更処理 */
		app.chgWlkCnt = 0;
		// Clears all 600 entries. Category codes are copied from file offset 123 for as many bytes
		// as the file has past that offset. Since chgWlkCnt equals i whenever the copy runs,
		// chgWlk[i] gets buff[123+i]. For example, a 200-byte file fills entries 0 to 76, and the
		// rest stay -1.
		for (i=0; i<600; i++) {
			app.atrWlk[i] = app.atrWlkCnt[i] = 0;
			app.chgWlk[i] = -1;
			if (ret != -1 && i < (ret_size - 123)) {	// 折り返しアニメ・１マス用点滅
				app.chgWlk[(int)app.chgWlkCnt] = (short)((buff[i+0+123])&0xff);		// 条件分岐ないと。。。落ちる。。。
				app.chgWlkCnt++;
			}
		}

		int	aw_cnt = 0;
		// Each pass gives a category a consecutive block of new numbers, continuing from aw_cnt.
		// atr_tbl_idx records the first number in the block.
		for (png_cnt=0; wlk_ofst_list[png_cnt] != -1; png_cnt++) {
			int chg_tab_idx = wlk_ofst_list[png_cnt];
			int chk_chg_tab_idx = chg_tab_idx + 34;
			cnt = 0;
			int atr_tbl_idx = -1;
			app.atrWlk[chg_tab_idx] = app.atrWlkCnt[chg_tab_idx] = 0;

			for(i=0; i<600; i++) {
				// Code c+34 is the same category as c, marked by the extra 0x4000 bit. Setting
				// 0x8000 makes the stored short negative, so a renumbered entry can never match a
				// later category code.
				if ((app.chgWlk[i] == chg_tab_idx || app.chgWlk[i] == chk_chg_tab_idx)) {
					// When category 20 is renumbered and atrWlk[1] is still 0, atrWlk[1] takes the
					// first number given to 20.
					if (chg_tab_idx == 20 && app.atrWlk[1] == 0 && aw_cnt > 0) { // 左右用
						app.atrWlk[1] = (short) aw_cnt;
					}
					if (atr_tbl_idx == -1) {
						atr_tbl_idx = aw_cnt;
					}
					if (app.chgWlk[i] == chk_chg_tab_idx) {
						app.chgWlk[i] = (short)(aw_cnt|0x8000|0x4000);
					}else {
						app.chgWlk[i] = (short)(aw_cnt|0x8000);
					}
					aw_cnt++;
					cnt++;
				}
			}

			if (cnt > 0) {
				switch (chg_tab_idx) {
					// Category 23 keeps its start in atrWlkStiStart and its end as one past the
					// last number. For example, three tiles give start 0 and end 3. The other
					// categories store their last number.
					case 23: app.atrWlkStiStart = (short)atr_tbl_idx; app.atrWlk[chg_tab_idx] = (short)(aw_cnt); break;	// 0スタート、終点は＋１で
					
					case 22: app.atrWlk[chg_tab_idx] = (short)(aw_cnt-1); break;

					case 20:
					case 21: app.atrWlk[chg_tab_idx] = (short)(aw_cnt - 1); break;

					case 8:
					case 9:
					case 10:
					case 11:
						app.atrWlk[chg_tab_idx] = (short)(aw_cnt-1); break;

					case 1: app.atrWlk[chg_tab_idx] = (short)(aw_cnt-1); break;
					default: app.atrWlk[chg_tab_idx] = (short)(aw_cnt-1); break;
				}
				app.atrWlkCnt[chg_tab_idx] = (short)cnt;
			}else {
				// An empty category 22 still gets a boundary: the next number not yet given out.
				if(chg_tab_idx == 22)
				{
					if(atr_tbl_idx != -1){
						app.atrWlk[chg_tab_idx] = (short)atr_tbl_idx;
					}else{
						app.atrWlk[chg_tab_idx] = (short)aw_cnt;
					}
				}
			}
		}
		/* ※初期化処理 */
		if (app.atrWlk[21] == 0) {
			app.atrWlk[21] = (short)(app.atrWlk[3] - 1);
			if (app.atrWlk[21] <= 0) {
				app.atrWlk[21] = app.atrWlk[7];
				if (app.atrWlk[21] == 0) {
					app.atrWlk[21] = 599;
				}
			}
		}
		if (app.atrWlk[20] == 0) {
			app.atrWlk[20] = app.atrWlk[7];
			if (app.atrWlk[20] == 0) {
				app.atrWlk[20] = app.atrWlk[21];
			}
		}
		if (app.atrWlk[1] == 0) {
			app.atrWlk[1] = app.atrWlk[20];
			if (app.atrWlk[1] == 599) {
				app.atrWlk[1] = app.atrWlk[0];
			}
		}
		if (app.atrWlk[2] == 0) {
			app.atrWlk[2] = app.atrWlk[1];
		}
		/* ※Worp変更が終わった後に初期化 */
		for (i=0; i<600; i++) {
			// Clears the 0x8000 pass marker and keeps 0x4000. Unassigned -1 entries are excluded
			// so they stay -1.
			if (app.chgWlk[i] != -1 && (app.chgWlk[i]&0x8000) != 0) {
				app.chgWlk[i] &= 0x7fff;
			}
		}

		/* ※Worp変更が終わった後に初期化 */
		if (app.atrWlk[12] > app.atrWlk[15]) {
			short temp = -1;
			for (i=12; i<=15; i++) {
				if (temp < app.atrWlk[i]) {
					temp = app.atrWlk[i];
				}
			}
			for (i=12; i<=15; i++) {
				if (app.atrWlk[i] == 0) {
					app.atrWlk[i] = temp;
				}
			}
		}

		// An empty slot from 8 to 19 inherits the previous non-empty boundary, starting from
		// atrWlk[22]+1. For example, atrWlk[22]=30 with [8]=0, [9]=40, [10]=0 gives 31, 40, 40.
		short fill_idx = (short)(app.atrWlk[22]+1);
		for (i=8; i<=19; i++) {
			if (app.atrWlk[i] == 0) {
				app.atrWlk[i] = fill_idx;
			}else {
				fill_idx = app.atrWlk[i];
			}
		}
		// Tile counts per group of four categories: 8-11, 12-15 and 16-19.
		app.atrCnt_hedge_hit = app.atrWlkCnt[8]+app.atrWlkCnt[9]+app.atrWlkCnt[10]+app.atrWlkCnt[11];
		app.atrCnt_L_hit = app.atrWlkCnt[12]+app.atrWlkCnt[13]+app.atrWlkCnt[14]+app.atrWlkCnt[15];
		app.atrCnt_blk_hit = app.atrWlkCnt[16]+app.atrWlkCnt[17]+app.atrWlkCnt[18]+app.atrWlkCnt[19];
		Iimage_free(KEY_DIR_ANA_ALL2);

		// The upper image goes to KEY_DIR_ANA_ALL2 and the lower to KEY_DIR_ANA_ALL. The fourth
		// file slot, if present, is loaded to KEY_DIR_MAX after that key is cleared.
		image_set_png(app, map_atr_file_table[acs][2+p_num], KEY_DIR_ANA_ALL2);
		image_set_png(app, map_atr_file_table[acs][1+p_num], KEY_DIR_ANA_ALL);

		image_delete(app, KEY_DIR_MAX);
		if (map_atr_file_table[acs].Length>(3+p_num)) {
			image_set_png(app, map_atr_file_table[acs][3+p_num], KEY_DIR_MAX);
		}
		app.map_haba = 17;
	
		//☆Windows修正
		shared_data.sys_flag_3gs = system_flag_3gs_save;
		shared_data.sys_spc_col_flg = 0;

	}


	// ****************************************************************
	// * マップスクロール関数
	// * gctrl_scroll_map
	// ****************************************************************
	// 引数
	// 返値	なし

	private void gctrl_scroll_map(GameLib app, int xpos, int ypos, int sofsx, int sofsy, int ssizex, int ssizey, int mode) {
		int		i,j,k,l;
		int		old_x;
		
		// The target follows view_x/view_y. It is clamped only on the side it moved toward, and
		// not at all while scr_flg[63] is set.
		if (mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0) {
			old_x = app.scr_now_x;
				i = app.view_x - app.scr_now_x;
				if (i > 0) {
					app.scr_now_x = app.view_x;
					if (app.scr_flg[63/*ｽｸﾛｰﾙ制限解除*/] == 0 && app.scr_now_x > (app.scr_max_x - app.scr_put_dot_size_x)) {
						app.scr_now_x = app.scr_max_x - app.scr_put_dot_size_x;
					}
				}
				else if (i < 0) {
					app.scr_now_x = app.view_x;
					if (app.scr_flg[63/*ｽｸﾛｰﾙ制限解除*/] == 0 && app.scr_now_x < app.scr_min_x) {
						app.scr_now_x = app.scr_min_x;
					}
				}
				i = app.view_y - app.scr_now_y;
				if (i > 0) {
					app.scr_now_y = app.view_y;
					if (app.scr_flg[63/*ｽｸﾛｰﾙ制限解除*/] == 0 && app.scr_now_y > (app.scr_max_y - app.scr_put_dot_size_y)) {
						app.scr_now_y = app.scr_max_y - app.scr_put_dot_size_y;
					}
				}
				else if (i < 0) {
					app.scr_now_y = app.view_y;
					if (app.scr_flg[63/*ｽｸﾛｰﾙ制限解除*/] == 0 && app.scr_now_y < app.scr_min_y) {
						app.scr_now_y = app.scr_min_y;
					}
				}
		}else 
		{
			old_x = app.scr_now_x;
			int old_y = app.scr_now_y;
			// The +30 is half of a 60-pixel cell, so the center falls on the middle of the
			// character's cell.
			app.scr_now_x = xpos-(app.scr_put_dot_size_x/2)+30;		// キャラ中心にする為 スクリーンサイズの半分
			app.scr_now_y = ypos-(app.scr_put_dot_size_y/2)+30;
			int lp_raf = 0;
			int lp_wk = 600;
			int ply_x = app.gchr_x[app.plyIdx];
			int ply_y = app.gchr_y[app.plyIdx];
		
		
			int pos_x, pos_y;
			// On loop maps, a player within lp_wk (600) pixels of an edge is moved to the mirrored
			// spot 600 pixels inside the opposite edge. For example, min 0, max 6000 and x 500
			// give 5300. Bits 1, 4, 2 and 8 mark left, right, top and bottom.
			if(app.scr_loop_flg != 0) {
				if(ply_x < app.scr_min_x + lp_wk) {
					int pos = ((app.scr_min_x + lp_wk)-ply_x);
					ply_x = app.scr_max_x - lp_wk - pos;
					lp_raf |= 1;
				}
				else if(ply_x > app.scr_max_x - lp_wk) {
					int pos = (ply_x-(app.scr_max_x-lp_wk));
					ply_x = app.scr_min_x + lp_wk + pos;
					lp_raf |= 4;
				}
			}else {
				// Non-loop maps clamp the target inside the map unless scr_flg[63] is set. Loop
				// maps skip this clamp.
				if (app.scr_flg[63/*ｽｸﾛｰﾙ制限解除*/] == 0) {
					if (app.scr_now_x < app.scr_min_x) {
						app.scr_now_x = app.scr_min_x;
					}
					else if (app.scr_now_x+app.scr_put_dot_size_x >= app.scr_max_x) {
						app.scr_now_x = app.scr_max_x-app.scr_put_dot_size_x;
					}
				}
			}
			if (app.scr_loop_flg != 0) {
				if(ply_y < app.scr_min_y + lp_wk) {
					int pos = ((app.scr_min_y + lp_wk)-ply_y);
					ply_y = app.scr_max_y - lp_wk - pos;
					lp_raf |= 2;
				}
				else if(ply_y > app.scr_max_y - lp_wk) {
					int pos = (ply_y-(app.scr_max_y-lp_wk));
					ply_y = app.scr_min_y + lp_wk + pos;
					lp_raf |= 8;
				}
			}else {
				if (app.scr_flg[63/*ｽｸﾛｰﾙ制限解除*/] == 0) {
					if (app.scr_now_y < app.scr_min_y) {
						app.scr_now_y = app.scr_min_y;
					} else if (app.scr_now_y+app.scr_put_dot_size_y >= app.scr_max_y) {
						app.scr_now_y = app.scr_max_y-app.scr_put_dot_size_y;
					}
				}
			}

			// After a wrap, the same pixel shift is applied to top objects, to a pending next
			// position (when sys_save[28] is 1), and to the player. Routes are rebuilt for the
			// wrap when sys_save[28] is 0.
			if (lp_raf != 0) {
				app.map_loop_worp_flg = true;
				pos_x = pos_y = 0;
				if ((lp_raf&0x05) != 0) {
					pos_x = ply_x - app.gchr_x[app.plyIdx];
				}
				if ((lp_raf&0x0a) != 0) {
					pos_y = ply_y - app.gchr_y[app.plyIdx];
				}
				map_top_obj_ofs_add(app, pos_x, pos_y);
				if (app.sys_save[28/*GAME_SYSTEM_A*/] == 1) {
					if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1) {
						ply_next_pos_add(app, pos_x, pos_y);
					}
				}					
				gctrl_chara_worp(app, app.plyIdx, (short)ply_x, (short)ply_y, app.gchr_muki[app.plyIdx]);
				if (app.sys_save[28/*GAME_SYSTEM_A*/] == 0) {
					route_search_loop(app, lp_raf, lp_wk);
				}
			}
		}

		/* ※地図エリア計算 */
		i = app.scr_max_x - app.scr_min_x - (ssizex);
		j = app.scr_max_y - app.scr_min_y - (ssizey);
		if (i <= 0) {
			i /= 2;
			app.scr_now_x = app.scr_min_x + i;
		}
		if (j <= 0) {
			j /= 2;
			app.scr_now_y = app.scr_min_y + j;
		}
		/* ※ウインドウ表示 */
		if (app.map_top_obj_wind_flg != 0 && old_x != app.scr_now_x) {
			map_top_obj_wind_set(app, app.map_top_obj_wind_flg-1);
		}
		k = l = 0;
		app.add_scr_x_work = 0;
		app.add_scr_y_work = 0;
		// next_sroll_init, mode != 0 and this method all reset the add_scr offsets.
		// map_rewrite_flg = 1 makes gctrl_scr_map_write draw on its next call.
		if(app.next_sroll_init > 0){	//マップが切り替わったらは初期化
			app.add_scr_x = app.add_scr_y = 0;
		}
		mini_map_posi = -1;//リセット
		
		if (mode != 0) {
			app.add_scr_x_work = 0;
			app.add_scr_y_work = 0;
			app.add_scr_x = 0;
			app.add_scr_y = 0;
		}
		app.map_rewrite_flg = 1;
	}

	/// <summary>
	/// Moves scr_now only when the target leaves a dead zone of half a cell around the screen
	/// center. If map_cel_size is 60, center 500 and xpos 560 give i=60, so the view moves 30. Each
	/// move is clamped only on the side it moved toward.
	/// </summary>
	private void gctrl_scroll_base_pos_get(GameLib app, int xpos,int ypos) {
		int		i;

		i = xpos - (app.scr_now_x+(app.scr_put_dot_size_x/2));
		if (i > app.map_cel_size/2) {
			app.scr_now_x += i - (app.map_cel_size/2);
			if(app.scr_now_x > ((app.scr_max_x-app.scr_put_dot_size_x))) {
				app.scr_now_x = app.scr_max_x-app.scr_put_dot_size_x;
			}
		}
		if (i < -(app.map_cel_size/2)) {
			app.scr_now_x += i - -(app.map_cel_size/2);
			if(app.scr_now_x < app.scr_min_x) {
				app.scr_now_x = app.scr_min_x;
			}
		}
	
		i = ypos - (app.scr_now_y+(app.scr_put_dot_size_y/2));
		if (i > app.map_cel_size/2) {
			app.scr_now_y += i - (app.map_cel_size/2);
			if(app.scr_now_y > (app.scr_max_y-app.scr_put_dot_size_y)) {
				app.scr_now_y = app.scr_max_y-app.scr_put_dot_size_y;
			}
		}
		if (i < -(app.map_cel_size/2)) {
			app.scr_now_y += i - -(app.map_cel_size/2);
			if(app.scr_now_y < app.scr_min_y) {
				app.scr_now_y = app.scr_min_y;
			}
		}
	}
	
	/// <summary>
	/// Returns a left scroll edge that centers an object siz pixels wide, clamped to the map. For
	/// example, screen 1020, siz 60 and xpos 1000 give 520. The upper clamp is tested before the
	/// lower one.
	/// </summary>
	private int gctrl_scroll_base_x_get(GameLib app, int xpos, int siz) {
		int		i;
		i = xpos - (((app.scr_put_dot_size_x-(siz))/2));
		if(i > (app.scr_max_x-app.scr_put_dot_size_x)) {
			i = app.scr_max_x-app.scr_put_dot_size_x;
		}else if(i < app.scr_min_x) {
			i = app.scr_min_x;
		}
		return i;
	}
	
	private int gctrl_scroll_base_y_get(GameLib app, int ypos, int siz) {
		int		i;
		i = ypos - (((app.scr_put_dot_size_y)-(siz))/2);
		if(i > (app.scr_max_y-app.scr_put_dot_size_y)) {
			i = app.scr_max_y-app.scr_put_dot_size_y;
		}else if(i < app.scr_min_y) {
			i = app.scr_min_y;
		}
		return i;
	}


		
	
	
	
	// ****************************************************************
	// * 拡大縮小対応　マップ書き込み関数
	// * gctrl_scr_map_write
	// ****************************************************************
	// 引数	xpos	: 書き込みベース座標
	//		ypos
	//		put_mode: １なら別画面背景ビジュアル書き込み用の物にする
	// 返値	なし

	private void gctrl_scr_map_write(GameLib app,int xpos,int ypos, int put_mode) {
		int		pos_x,pos_y;
		int		i;
		
		if (app.map_size_x == 0) {
			return;
		}
		
		if (put_mode == 999 || app.map_rewrite_flg != 0 || (app.cptDrw&0x1)!=0) {
			// In modes 0 and 999, scr_x/scr_y move toward scr_now plus add_scr. They snap there
			// when next_sroll_init is pending (one pending count is used up), when scr_x is the
			// -9999 reset value, or when the gap exceeds 300 pixels.
			if (put_mode == 0 || put_mode == 999) {
				int dx;
				int dy;
				dx = pos_x = app.scr_now_x + app.add_scr_x - app.scr_x;
				dy = pos_y = app.scr_now_y + app.add_scr_y - app.scr_y;
				if (dx < 0) {
					dx = -dx;
				}
				if (dy < 0) {
					dy = -dy;
				}
				if (app.next_sroll_init != 0 || app.scr_x == -9999 ||
					(dx > 300) || (dy > 300)) {
					app.scr_x = app.scr_now_x + app.add_scr_x;
					app.scr_y = app.scr_now_y + app.add_scr_y;
					if (app.next_sroll_init > 0) {
						app.next_sroll_init--;
					}
				}else {
					int speed_ofs;
					// In view-driven scrolling the step is 600, above the 300 snap limit, so with
					// zero work offsets the view lands at once. Otherwise the step is
					// 60/cel_move_cnt per call, doubled in the listed fast-move states. For
					// example, cel_move_cnt 4 gives 15, or 30 when doubled.
					if (put_mode == 0 && app.scr_flg[KEY_DIR_SC_DN] != 0) {
						speed_ofs = 600;
					}else {
						speed_ofs = 60/cel_move_cnt;
						if (app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1) {
//							洞窟で斜線移動　or 船で斜線移動 or 無敵移動中
							if (speed_max_chk(app) != 0 || app.scr_flg[KEY_DIR_23] != 0 || (app.gchr_flg[app.plyIdx]&SYS_KEY_BUTTON_MOVE_END)!=0) {
								speed_ofs = 60/cel_move_cnt*2;
							}
						}
					}
					// A gap within one step lands exactly on the target. A larger gap advances one
					// step with the sign of pos_x/pos_y.
					if ((dx + app.add_scr_x_work) <= speed_ofs) {
						app.scr_x = app.scr_now_x + app.add_scr_x;
					}else {
						if ((dx + app.add_scr_x_work) > speed_ofs) {
							dx = speed_ofs - app.add_scr_x_work;
						}
						if (pos_x < 0) {
							dx = -dx;
						}
						app.scr_x += dx + app.add_scr_y_work;
					}
					if ((dy + app.add_scr_y_work) <= speed_ofs) {
						app.scr_y = app.scr_now_y + app.add_scr_y;
					}else {
						if ((dy + app.add_scr_y_work) > speed_ofs) {
							dy = speed_ofs - app.add_scr_y_work;
						}
						if (pos_y < 0) {
							dy = -dy;
						}
	 					app.scr_y += dy + app.add_scr_y_work;
					}
				}
			}
			int shake_seg_x, shake_seg_y;
			shake_seg_x = shake_seg_y = 0;
			if (put_mode == 0 || put_mode == 1 || put_mode == 2 || put_mode == 3) {
				// Shake runs while efe_draw_time is above 1. The index counts elapsed time, so
				// offsets cycle every 6 calls. Mode 0 first paints the whole screen black so the
				// shifted map leaves no stale pixels.
				if (app.efe_draw_flg == 7 && app.efe_draw_time > 1) {
					i = app.efe_draw_st_time-app.efe_draw_time;
					i %= 6;
					shake_seg_x = shake_pos_tbl[i][0];
					shake_seg_y = shake_pos_tbl[i][1];
					if (put_mode == 0) {
						__setColor(app, 0x0);
						shared_data.fill_tex_no = -1;
						_fillRect(-screen_ofx, -screen_ofy, screen_width, screen_height);
					}
				}
			}
			gctrl_map_write(app, app.map_rewrite_flg, xpos, ypos, app.scr_x+shake_seg_x, app.scr_y+shake_seg_y, app.scr_put_size_x, app.scr_put_size_y, put_mode);
		}																		
		// 拡大縮小対応
	}
	// ****************************************************************
	// * マップ書き込み関数
	// * gctrl_map_write	
	// ****************************************************************
	// 引数	
	//		※変数なし
	// 返値	なし
    //
	private void gctrl_map_write(GameLib app, int mode, int wx, int wy, int sx, int sy, int sizex, int sizey, int put_mode) {
		int		i_x,j_y;
		int		pos_x,pos_y;
		int		x,y;
		int		old_pos_y;
		int		start_wy,start_sy,start_pos_y;
		int		min_cel_x,max_cel_x,min_cel_y,max_cel_y;
		int		wk;
		int		i;
		int		a;
		int		img_tile;
		int		atr_num = 9999;
		int		org_sizex = sizex;
		int		org_sizey = sizey;
		int		stop_area;
		int		out_tile = 0xffff;
		int		mode_num = put_mode;
		int		png_num = 0;
		int		update_idx_max;
		int		ani_base_tile;
		int		ani_wait;
		int		shared_data_sys_flag_3gs_save;

		if (app.map_size_x == 0) {
			return;
		}

		wx -= screen_ofx;
		wy -= screen_ofy;
		// From here on sizex/sizey are end coordinates on screen, not cell counts.
		sizex = (wx)+(60*(sizex));
		sizey = (wy)+(60*(sizey));
		x = 60;
		y = 60;
		/* ※X方向のドット制限 */
		if(sx < 0) {
			pos_x = 60-(-(sx)%60);
			pos_x %= 60;
		}else{
			pos_x = sx%60;
		}
		if(pos_x != 0){
			x = 60-pos_x;
		}
		/* ※Y方向のドット制限 */
		if(sy < 0) {
			pos_y = 60-(-(sy)%60);
			pos_y %= 60;
		}else{
			pos_y = sy%60;
		}
		if(pos_y != 0){
			y = 60-pos_y;
		}
		old_pos_y = y;
		/* ※配列位置計算 */
		if(sx < 0) {
			sx = (sx-59)/60;
		}else{
			sx = sx/60;
		}
		if(sy < 0) {
			sy = (sy-59)/60;
		}else{
			sy = sy/60;
		}
		start_wy = wy;
		start_sy = sy;
		start_pos_y = pos_y;
		min_cel_x = app.scr_min_x/60;
		max_cel_x = app.scr_max_x/60;
		min_cel_y = app.scr_min_y/60;
		max_cel_y = app.scr_max_y/60;
		__setColor(app, 0);
		//200601　地図エディタ変更
		if (put_mode == 999) {
			// In put_mode 999, screen extents shrink by mini_map_zoom while source cells stay 60
			// pixels.
			sizex /= app.mini_map_zoom;
			sizey /= app.mini_map_zoom;
		}
		//☆Windows修正
		shared_data_sys_flag_3gs_save = shared_data.sys_flag_3gs;
		if (put_mode == 999) {
			if (shared_data_sys_flag_3gs_save != 0) {
				shared_data.sys_flag_3gs = 1;
			}else {
				shared_data.sys_flag_3gs = 0;
			}
		}else {
			shared_data.sys_flag_3gs = 0;
			// Animation tables have modes 0 to 2, so put_mode 3 uses mode 2. Animation is enabled
			// only for a valid image group whose first entry has a real base tile and while
			// scr_flg[139] is 0.
			if (mode_num >= 2) {
				mode_num = 2;
			}
			//あるき街用特殊処理 
			png_num = gctrl_map_png_idx_get(app);
			if (app.scr_flg[139/*あるき街アニメチェック*/] == 0 && png_num >= 0 && png_num < map_ani_ofs_tbl.Length && map_ani_ofs_tbl[png_num][mode_num][0][0] != -1) {
				atr_num = png_num;
			}
		}
		
		// When zoomed, the drawn area grows by half the cell count on each side so the scaled view
		// has no gaps. For example, 17 cells add 9 before and 9 after.
		if(layer_zoom[1] != 1f || zoom_normal_flg != 0) {
			wk = (org_sizex+1)/2;
			wx -= wk*60;
			sx -= wk;
			sizex += wk*60;
			wk = (org_sizey+1)/2;
			wy -= wk*60;
			sy -= wk;
			sizey += wk*60;
			start_wy = wy;
			start_sy = sy;
		}
		// Cells outside the map in mode 0 use the out tile for the stop area the player stands in,
		// keyed by map number scr_hensu[299].
		if (put_mode == 0) {
			stop_area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			for(wk = 0; wk < map_over_ptn_tbl[app.scr_hensu[299]].Length; wk += 2){
				if(map_over_ptn_tbl[app.scr_hensu[299]][wk] == stop_area){
					out_tile = map_over_ptn_tbl[app.scr_hensu[299]][wk+1];
					break;
				}
			}
		}
		set_tex_pofs(0.5f);
		i_x = wx;
		// The outer loop walks columns and the inner loop rows. Row state is reset from the saved
		// start for each column.
		while (i_x < sizex) {
			sy = start_sy;
			pos_y = start_pos_y;
			y = old_pos_y;
			j_y = start_wy;
			while (j_y < sizey) {
				// Outside the map, overlay modes get -1 and are skipped. Modes 0 and 999 draw
				// out_tile.
				if(sy < min_cel_y || sy >= max_cel_y || sx < min_cel_x || sx >= max_cel_x) {
					if (put_mode == 1 || put_mode == 2 || put_mode == 3) {
						img_tile = -1;
					}else {
						img_tile = out_tile;
					}
				}else if (put_mode == 1 || put_mode == 2) {
					img_tile = app.map_ex_data[sx][sy];
					if (img_tile != -1) {
						img_tile = img_tile&0xff;
					}
				}else if (put_mode == 3) {
					img_tile = app.map_ex2_data[sx][sy];		// 前面枠
					if (img_tile != -1) {
						img_tile = img_tile&0xff;
					}
				}else {
					img_tile = app.map_data_put[sx][sy]&0xffff;
					if (app.scr_hensu[1096/*あるき街モード*/] > 0 && img_tile == kakusi_yuka_tbl[png_num][0]) {
						img_tile = kakusi_yuka_tbl[png_num][1];
					}
				}
				if (img_tile == 0xffff) {
					img_tile = map_null_parts_idx_tbl[app.null_parts_map_num]&0xff;
				}
				if (img_tile == 0xffff) {
					if (put_mode == 0) {
						drawImageMap(app, -1, i_x, j_y, pos_x, pos_y, x, y);
					}else if (put_mode == 999) {
						drawImageMapSml(app, -1, i_x, j_y, pos_x, pos_y, x, y);
					}
				}else {
					if (put_mode != 999 && atr_num != 9999) {
						for(a = 0; a < map_ani_ofs_tbl[atr_num][mode_num].Length; a++){
							short[] loop_arrange = map_ani_ofs_tbl[atr_num][mode_num][a];
							update_idx_max = loop_arrange.Length-2+1;
							ani_base_tile = loop_arrange[0];
							ani_wait = loop_arrange[1];
							// For an entry {base, wait, f1..fn}, phase = sysTim/wait % (n+1).
							// Phase 0 keeps the base tile and phase k shows fk. For example, {10,
							// 8, 11, 12} shows 10, then 11 from tick 8, 12 from tick 16, and 10
							// again at 24.
							if (ani_base_tile == img_tile) {
								wk = app.sysTim/ani_wait%update_idx_max;
								if (wk != 0) {
									img_tile = loop_arrange[2+wk-1];
									break;
								}
							}
						}
					}
					if (put_mode == 0) {
						drawImageMap(app, img_tile, i_x, j_y, pos_x, pos_y, x, y);
					}else if (put_mode == 999) {	//200601　地図エディタ変更
						drawImageMapSml(app, img_tile, i_x, j_y, pos_x, pos_y, x, y);
					}else if (sx >= 0 && sy >= 0 && img_tile != -1) {
						if (put_mode == 1 && img_tile >= map_kabuse_start_tbl[app.null_parts_map_num]*17) {
							drawImageMapUP(app, img_tile, i_x, j_y, pos_x, pos_y, x, y);
						}else if (put_mode == 2 && img_tile < map_kabuse_start_tbl[app.null_parts_map_num]*17) {
							drawImageMapUP(app, img_tile, i_x, j_y, pos_x, pos_y, x, y);
						}else if (put_mode == 3) {
							drawImageMapUP(app, img_tile, i_x, j_y, pos_x, pos_y, x, y);
						}
					}
				}
// 200601　地図エディタ変更
				pos_y = 0;
				// After the first partial cell, steps are a full 60, and the last cell is cut to
				// end at sizey. In mode 999 the screen advances y/zoom while the excess is scaled
				// back to source pixels.
				if (put_mode == 999) {
					j_y += y/app.mini_map_zoom;
					y = 60;
					if((j_y+60/app.mini_map_zoom) > sizey) {
						i = (j_y+60/app.mini_map_zoom)-sizey;
						i *= app.mini_map_zoom;
						y -= i;
					}
				}else {
					j_y += y;
					y = 60;
					if((j_y+60) > sizey) {
						i = (j_y+60)-sizey;
						y -= i;
					}
				}
				sy++;
// 地図エディタ変更ここまで				
			}
			pos_x = 0;
// 200601　地図エディタ変更
			if (put_mode == 999) {
				i_x += x/app.mini_map_zoom;
				x = 60;
				if((i_x+60/app.mini_map_zoom) > sizex) {
					i = (i_x+60/app.mini_map_zoom)-sizex;
					i *= app.mini_map_zoom;
					x -= i;
				}
			}else {
				i_x += x;
				x = 60;
				if((i_x+60) > sizex) {
					i = (i_x+60)-sizex;
					x -= i;
				}
			}
// 200601　地図エディタ変更ここまで				
			sx++;
		}
		set_tex_pofs(0f);

		// Sprite requests queued during the base-layer draw are sorted and sent only after every
		// tile is down.
		if (put_mode == 0) {
			SprReqSort(0, shared_data.spr_req_cnt);
			SprReqTrans(0, shared_data.spr_req_cnt, 0);	//マップを全部【書いた後、影のリクエストをおくる】
		}
		shared_data.sys_flag_3gs = shared_data_sys_flag_3gs_save;	//200706_Windows修正
	}
	//200601　地図エディタ変更
	private void mini_map_write(GameLib app,int x, int y, int szx, int szy) {
	/* フルマップ表示に使用する関数 */
		int		i,j,k,l,m,n,o,p,q,r,t,u,w,aa;
		int[]		sp = new int[2],tp = new int[2];
		int		v;
		if(app.scr_hensu[290] != 0) {
			return;
		}
		t = app.scr_put_size_x;
		u = app.scr_put_size_y;
		sp[0] = app.v2_scr_ofs_x[0];
		tp[0] = app.v2_scr_ofs_y[0];
		sp[1] = app.v2_scr_ofs_x[1];
		tp[1] = app.v2_scr_ofs_y[1];
		v = app.next_sroll_init;
		i = app.view_x;
		j = app.view_y;
		k = app.scr_now_x;
		l = app.scr_now_y;
		m = app.scr_put_dot_size_x;
		n = app.scr_put_dot_size_y;
		o = app.scr_max_x;
		p = app.scr_max_y;
		q = app.scr_min_x;
		r = app.scr_min_y;
		w = app.add_scr_x;
		aa = app.add_scr_y;
		int gctrl_add_scr_x_work = app.add_scr_x_work;
		int gctrl_add_scr_y_work = app.add_scr_y_work;
		int gctrl_scr_x = app.scr_x;
		int gctrl_scr_y = app.scr_y;
		// Sets a window szx × szy cells in size, centers it on the character, and snaps
		// scr_x/scr_y so gctrl_scr_map_write draws without easing.
		app.scr_put_size_x = szx;
		app.scr_put_size_y = szy;
		app.scr_put_dot_size_x = szx*60;
		app.scr_put_dot_size_y = szy*60;
		app.add_scr_x = app.add_scr_y = 0;
		app.add_scr_x_work = app.add_scr_y_work = 0;
		app.scr_now_x = app.gchr_x[app.v2_scr_chr] - app.scr_put_dot_size_x/2;
		app.scr_now_y = app.gchr_y[app.v2_scr_chr] - app.scr_put_dot_size_y/2;
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
		app.next_sroll_init = 1;
		// Mode 1 with next_sroll_init set clears the add offsets and applies map clamping and
		// centering. Copying scr_now again afterwards keeps the drawn view at the adjusted
		// position.
		gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr],app.gchr_y[app.v2_scr_chr],0,0,app.scr_put_size_x*60,app.scr_put_size_y*60,1);
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
	
		
		// sys_2d_ofs shifts the 999 draw to the requested screen spot. It is cleared right after
		// the draw.
		shared_data.sys_2d_ofs_x = x-1;
		shared_data.sys_2d_ofs_y = y-1;
		gctrl_scr_map_write(app, 0, 0, 999);
		shared_data.sys_2d_ofs_x = 0;	//初期化を忘れると、2Dとか指定されて、タッチオブジェクトがおかしくなる。
		shared_data.sys_2d_ofs_y = 0;	//初期化を忘れると、2Dとか指定されて、タッチオブジェクトがおかしくなる。
		SprReqSort(0, shared_data.spr_req_cnt);
		SprReqTrans(0, shared_data.spr_req_cnt, 1);
		//フルマップのプレイヤー位置表示部分***
		int fill_tex_no_save = shared_data.fill_tex_no;
		// Character marker position: its pixel offset from the view origin, divided by the zoom.
		int p_x = x + (((app.gchr_x[app.v2_scr_chr] - app.scr_x)/app.mini_map_zoom)),p_y = y + (((app.gchr_y[app.v2_scr_chr] - app.scr_y)/app.mini_map_zoom));
		// Bit 2 of sysTim makes the marker alternate between color and black every 4 ticks.
		// fill_tex_no is saved and restored around the fill.
		if (((app.sysTim>>2)&1) != 0) {
		    shared_data.fill_tex_no = -1;
			__setColor(app, 0xff19e7);
		}else {
			__setColor(app, 0x0);
			shared_data.fill_tex_no = -1;
		}
		_fillRect(p_x,p_y,60/app.mini_map_zoom,60/app.mini_map_zoom);
		__setColor(app, 0x0);	//黒
		shared_data.fill_tex_no = fill_tex_no_save;

		if (app.mapNum == app.scr_hensu[3708])	//【地図エディタ変更対象】
		{
			int door_x = (app.scr_hensu[3709]*60)-app.scr_x;	//200601　地図エディタ変更
			int door_y = (app.scr_hensu[3710]*60)-app.scr_y;	//200601　地図エディタ変更
			// The door marker is drawn only if its cell overlaps the window.
			if (((door_x+(60/app.mini_map_zoom))>0) && (door_x<app.scr_put_dot_size_x) && ((door_y+(60/app.mini_map_zoom))>0) && (door_y<app.scr_put_dot_size_y)) {
				int pos_x = x+(door_x/app.mini_map_zoom);
				int pos_y = y+(door_y/app.mini_map_zoom);
				mini_map_obj_pos_draw(app, pos_x,pos_y,60/app.mini_map_zoom);	//ミニマップのオブジェクト位置
			}
		}
		app.next_sroll_init = v;
		app.view_x = i;
		app.view_y = j;
		app.scr_now_x = k;
		app.scr_now_y = l;
		app.scr_put_dot_size_x = m;
		app.scr_put_dot_size_y = n;
		app.scr_max_x = o;
		app.scr_max_y = p;
		app.scr_min_x = q;
		app.scr_min_y = r;
		app.add_scr_x = w;
		app.add_scr_y = aa;
		app.add_scr_x_work = gctrl_add_scr_x_work;
		app.add_scr_y_work = gctrl_add_scr_y_work;
		app.scr_x = gctrl_scr_x;
		app.scr_y = gctrl_scr_y;
		app.v2_scr_ofs_x[0] = sp[0];
		app.v2_scr_ofs_y[0] = tp[0];
		app.v2_scr_ofs_x[1] = sp[1];
		app.v2_scr_ofs_y[1] = tp[1];
		app.scr_put_size_x = t;
		app.scr_put_size_y = u;
	}
	//200601　地図エディタ変更
}
