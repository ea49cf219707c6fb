/*
 * Draws the one or two split-screen views, loads and draws sprite patterns, draws numbers as digit
 * images or font text, and packs integers into arrays of shorts or bytes. v2_ctrl_draw goes
 * through the views from the last index down to 0 and brackets each view's drawing with a push and
 * a pop for that view. v2_scr_push and v2_scr_pop, used around the minimap, copy a view's saved
 * slot into the shared scr_* and mini_scr_* fields and back, so drawing routines work on one
 * active view at a time. v2_scr_data_set and v2_scr_stop_set fill the per-view slots that this
 * pass reads. Pattern drawing depends on img_type_tbl, which the image loaders set to 1 and
 * image_delete clears. The packing helpers store values as 16-bit or 8-bit pieces, lowest piece
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{

	/// <summary>
	/// One row for each digit-image set, chosen by img_no in draw_kazu_img_sub. Column 0 is passed
	/// as both scale arguments, and column 1 is how far psX moves left for each digit. For example,
	/// row 2 draws at 16 and steps 19.
	/// </summary>
	int [,] num_size_tbl = new int [5, 2] {
		{ 8, 10 }, { 12, 14 }, { 16, 19 }, { 32, 35 }, { 35, 38 }		// 表示サイズ、インターバル
	};

	/// <summary>
	/// Digit strings indexed by digit value, used by the text number routines when mode is not 0
	/// and japan is set. Any digit from 0 to 9 indexes this array, so it needs ten entries.
	/// </summary>
	string [] num_str_large = new string [] {
		"0","1","2","3","4","5","6","7","8","9"
	};
	/// <summary>
	/// Used the same way as num_str_large when japan is not set, giving the string at the index of
	/// each digit from 0 to 9.
	/// </summary>
	string [] e_num_str_large = new string [] {
		"O","I","II","III","IV","V","VI","VII","VIII","IX"
	};


	//内部使用 v2表示エリア描画
	void v2_ctrl_draw(GameLib app)
	{
		// Slot 290 holds the highest view index, 0 or 1 as set by v2_scr_cnt_set. With two views,
		// view 1 is drawn first and view 0 last.
		int cnt = app.scr_hensu[290];
		for(;cnt >= 0;cnt--){
			app.v2_scr_idx = cnt;
			// Slot 291+cnt holds the character that view cnt follows, as written by
			// v2_scr_data_set.
			app.v2_scr_chr = app.scr_hensu[291+cnt];	//scroll_chr[cnt]
			gctrl_v2_scr_push(app, cnt);

			//スクロール禁止　幅エラー対策
			int tmp_map_x = app.map_put_size_x;
			// While map_stop_err_flg is set, the drawn width is replaced by map_stop_err_sizex
			// cells for this view only. The original map_put_size_x is kept in tmp_map_x and
			// restored before the pop below.
			if(app.map_stop_err_flg != 0){
				app.map_put_size_x = app.map_stop_err_sizex;
				app.scr_put_size_x = app.map_stop_err_sizex;
				app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
			}
			if (app.map_rewrite_flg != 0)
			{
				// The map scrolls toward the followed character only when scr_tobi_flg is 0. A
				// value of 2 skips the scroll for this pass and resets the flag to 0, so the next
				// pass scrolls again.
				if (app.scr_tobi_flg == 0){
					gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
				}else if (app.scr_tobi_flg == 2){
					app.scr_tobi_flg = 0;
				}
			}
			// Layer 0 is drawn before the characters and layer 1 after them, so blocks cover
			// characters. Speech bubbles come last and sit on top of both.
			gctrl_scr_map_write(app, app.v2_scr_ofs_x[cnt], app.v2_scr_ofs_y[cnt], 0);

			// キャラクター表示
			char_disp(app);

			// ブロック表示
			gctrl_scr_map_write(app, app.v2_scr_ofs_x[cnt], app.v2_scr_ofs_y[cnt], 1);

			// 吹き出し表示
			fukidasi_draw(app);

			// 追加表示
			if (app.scr_hensu[299] > 2 && app.scr_stop_cnt > 0)
			{
				__setColor(app, 0);
				// At the right limit, everything right of the drawn map area is filled with colour
				// 0, out to a width of 960. x starts at the view offset, subtracts the part of
				// scr_x inside its cell, and adds the write offset, the stop offset and the drawn
				// pixel width. For example, with map_cel_size 32 and scr_x 100, the remainder 100
				// % 32 = 4 moves x left by 4.
				if (app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x){
					int x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
					int y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
					_fillRect(x, y, 960 - x, 640);
				}
				if (app.scr_x <= app.scr_min_x){
					int x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx;
					int y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
					// At the left limit, the strip left of the map area is filled only when x is
					// positive. When x is 0 or less there is no gap to cover.
					if (x > 0){
						_fillRect(0, y, x, 240);
					}
				}
			}
			if(app.map_stop_err_flg == 1){
				__setColor(app, 0);
			} else if (app.map_stop_err_flg == 2) {
				__setColor(app, 0);
			}

			//スクロール禁止 幅エラー対策 元に戻す
			if(app.map_stop_err_flg != 0){
				app.map_put_size_x = (short)tmp_map_x;
				app.scr_put_size_x = tmp_map_x;
				app.scr_put_dot_size_x = tmp_map_x * app.map_cel_size;
			}

			// Pairs with the push at the top of this loop for the same cnt.
			gctrl_v2_scr_pop(app, cnt);
		}

		// メニュー画面ロック中はミニマップを表示しない
		if (app.scr_flg[KEY_DIR_MAX] == 0 || app.gamPha != KEY_DIR_SC_DN)
		{
			// The minimap is skipped only when scr_flg[KEY_DIR_MAX] is nonzero and gamPha equals
			// KEY_DIR_SC_DN. Otherwise it is drawn in two cases: Scr_lock_chk is false and no
			// message wait is pending, or scr_hensu[3] holds one of the four listed KEY_DIR
			// values.
			if ((!Scr_lock_chk(app) && app.scr_msg_wait == 0) ||
				app.scr_hensu[3] == KEY_DIR_25 || 
				app.scr_hensu[3] == KEY_DIR_26 ||
				app.scr_hensu[3] == KEY_DIR_12 ||
				app.scr_hensu[3] == KEY_DIR_13)
			{
				// With two views, each view is swapped in with v2_scr_push, and only the view
				// following plyIdx draws the minimap, so it appears inside that view alone. With
				// one view, the current scr_* state is used as it is.
				if (app.scr_hensu[290] > 0)
				{
					cnt = app.scr_hensu[290];
					// ミニマップ表示
					for (; cnt >= 0; cnt--)
					{
						app.v2_scr_idx = cnt;
						app.v2_scr_chr = app.scr_hensu[291 + cnt];	//scroll_chr[cnt]
						v2_scr_push(app, cnt);

						if(app.v2_scr_chr == app.plyIdx){
							mini_map_draw(app);
						}
						v2_scr_pop(app, cnt);
					}
				}
				else
				{
					// ミニマップ表示
					mini_map_draw(app);
				}
			}
		}

		//２画面時区切り線
		if(app.scr_hensu[290] != 0){
			// With two views, a white bar 2 pixels wide is drawn down the full pixel height of
			// view 1 to split the screens. It starts one pixel left of view 1's left edge.
			__setColor(app, 0xffffff);
			_fillRect(app.v2_scr_ofs_x[1] -1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
		}
	}

	//内部使用	２画面の台数を設定	-------------------------------------
	void v2_scr_cnt_set(GameLib app, int cnt)
	{
		// Only the lowest bit is kept, so the stored highest view index is 0 or 1. A count of 1 or
		// 3 gives two views, and 0 or 2 gives one.
		app.scr_hensu[290] = (short)(cnt & 1);
	}

	//内部使用	一時交換用 表示エリアデータの書き込み -------------------
	void v2_scr_push(GameLib app, int idx)
	{
		// Copies view idx's saved scroll position, limits, sizes, offsets and minimap fields into
		// the shared fields that single-view routines such as mini_map_draw read. Call v2_scr_pop
		// with the same idx afterwards to keep any changes made while drawing.
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = app.v2_scr_ofs_y[idx];

		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
		app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
		app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
		app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
		app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];

	}

	//内部使用	一時交換用 表示エリアデータの読み込み  -------------------
	void v2_scr_pop(GameLib app, int idx)
	{
		// Reverse of v2_scr_push. The shared fields are written back into slot idx, so scrolling
		// done during the draw persists for that view, and the other view's slot is left
		// untouched.
		app.v2_scr_x[idx] = app.scr_x;
		app.v2_scr_y[idx] = app.scr_y;
		app.v2_scr_min_x[idx] = app.scr_min_x;
		app.v2_scr_min_y[idx] = app.scr_min_y;
		app.v2_scr_max_x[idx] = app.scr_max_x;
		app.v2_scr_max_y[idx] = app.scr_max_y;
		app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
		app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
		app.v2_scr_ofs_y[idx] = app.scr_ofs_y;

		app.v2_mini_scr_x[idx] = app.mini_scr_x;
		app.v2_mini_scr_y[idx] = app.mini_scr_y;
		app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;

	}

	//内部使用　スクロール禁止設定
	void v2_scr_stop_set(GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
	{
		//幅エラー対策
		app.map_stop_err_flg = 0;
		// When all four bounds are zero there is no limit, and both error fields stay 0. The flags
		// and the offset are single fields rather than per-view slots, so the last call sets them,
		// whichever idx it names.
		app.map_stop_err_ofx = 0;
		if (min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0){
			// When the allowed range is narrower than the view's pixel width, the map is centred
			// in it, with ofx set to half the spare width. For example, 15 cells of 32 pixels make
			// 480, and a range of 320 gives (480 - 320) / 2 = 80. Flag 2 marks a range that starts
			// at 0, and flag 1 marks a range that starts anywhere else.
			if (max_x - min_x < app.map_put_size_x*app.map_cel_size){		//x表示幅より小さい時はオフセットを調整
				app.map_stop_err_flg = 2;
				// Integer division rounded up; screen_width 960 gives 1019 / 60 = 16.
				app.map_stop_err_sizex = (short)((screen_width + 59)/60);
				app.map_stop_err_ofx = (short)((app.map_put_size_x*app.map_cel_size - (max_x - min_x))/2);
				if (min_x != 0){
					app.map_stop_err_flg = 1;
				}
			}
		}
		// The bounds are stored whether or not the narrow-range case applied.
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	//内部使用　表示エリア情報の設定
	void v2_scr_data_set(GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y)
	{
		// Records the followed character and starts the view at that character's position. Cell
		// counts become pixel sizes by multiplying by map_cel_size, so put_x 15 with 32-pixel
		// cells gives 480.
		app.scr_hensu[291 + idx] = (short)chr;//scroll_chr[idx]
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
		app.v2_scr_put_size_x[idx] = put_x;
		app.v2_scr_put_size_y[idx] = put_y;
		app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
		app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
		app.v2_scr_ofs_x[idx] = ofs_x;
		app.v2_scr_ofs_y[idx] = ofs_y;

		// The minimap slot starts at the same position but takes its size from mini_map_put_size_x
		// and mini_map_put_size_y rather than from put_x and put_y.
		app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
		app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
		app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;

	}

	//メイン用　指定した人物がどの表示エリアに位置しているかを取得　-------------------
	int v2_chr_view_idx_area_get(GameLib app, int chr)
	{
		// Returns the first view, checked from index 0, whose rectangle overlaps the character's
		// box, or -1 when none does. The view's left and top edges are extended one cell outward,
		// so a character just above or left of the view still counts. The comparisons are strict,
		// so boxes that only touch do not count.
		int cnt = 0;
		int tx = app.gchr_x[chr];
		int ty = app.gchr_y[chr];
		int pcsx = app.gchr_atr_size_x[chr];
		int pcsy = app.gchr_atr_size_y[chr];
		for (cnt = 0; cnt <= app.scr_hensu[290]; cnt++)
		{
			if (tx + pcsx > app.v2_scr_x[cnt] - app.map_cel_size && tx < app.v2_scr_x[cnt] + app.v2_scr_put_dot_size_x[cnt]
				&& ty + pcsy > app.v2_scr_y[cnt] - app.map_cel_size && ty < app.v2_scr_y[cnt] + app.v2_scr_put_dot_size_y[cnt])
			{
				return cnt;
			}

		}

		return -1;
	}

	//キャラクタ状態変更
	void char_view_change(GameLib app, int num)
	{
		gctrl_char_view_change(app, num);
	}

	//メイン用　自分の視野だったら0を返す -------------------
	//          もう一人のプレイヤーの視野だったら1を返す -------------------
	//          いずれでもないなら-1を返す -------------------
	int v2_chr_view_chk(GameLib app, int chr)
	{
		// Only the followed characters are compared, not positions, and if both views follow chr,
		// view 0 wins. Slot 292 is checked only when slot 290 says there are two views.
		if (app.scr_hensu[291] == chr)
		{
			return 0;
		}
		else if (app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr)
		{
			return 1;
		}
		else
		{
			return -1;
		}

	}

	void image_ptn_set(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		// Passes -1 and 0 as the two trailing arguments and, unlike the name-based loaders, leaves
		// img_type_tbl unchanged.
		java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
	}

	void image_ptn_set_name(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		string file_name;
		//ファイル名作成
		file_name =string.Format("{0}_{1:D3}",name,num);
		if( app.cut_cen_data_flg)
			java_image_ptn_set_file(app, file_name, imgIdx, ptnTbl, ptnIdx, pal, 1);
		else
			java_image_ptn_set_file(app, file_name, imgIdx, ptnTbl, ptnIdx, pal, 0);
		// The image is marked as type 1 without checking the loader's result. This mark is what
		// lets draw_ptn_sub draw patterns from this image.
		app.img_type_tbl[imgIdx] = 1;	//通常画像で読み込んだ時
	}

	void image_ptn_set_name_png(GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal)
	{
		string file_name;
		//ファイル名作成
		file_name =string.Format("{0}_{1:D3}",name,num);
		// Same file naming and flag handling as image_ptn_set_name, but through the PNG loader.
		if (app.cut_cen_data_flg)
			java_image_ptn_set_file_png(app, file_name, imgIdx, ptnTbl, ptnIdx, pal, (1));
		else
			java_image_ptn_set_file_png(app, file_name, imgIdx, ptnTbl, ptnIdx, pal, (0));
		app.img_type_tbl[imgIdx] = 1;	//通常画像で読み込んだ時
	}


	int image_set(GameLib app, sbyte [] buf, int imgIdx, int size)
	{
		// img_type_tbl is set only when java_image_set does not return -1, and that return value
		// is passed back unchanged.
		int iret = java_image_set(buf, imgIdx, size);
		if (iret != -1)
		{
			app.img_type_tbl[imgIdx] = 1;	//通常画像で読み込んだ時
		}

		return iret;
	}

	int image_set_png(GameLib app, string name, int imgIdx)
	{
		// Loads the name exactly as given, with no number suffix, no pattern table and flag 1.
		// Success is judged by the handle left in shared_data.all_img, which is also the return
		// value; -1 means nothing was loaded.
		java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, (1));
		if (shared_data.all_img[imgIdx] != -1)
		{
			app.img_type_tbl[imgIdx] = 1;	//通常画像で読み込んだ時
		}

		return shared_data.all_img[imgIdx];
	}

	void image_delete(GameLib app, int imgIdx)
	{
		Iimage_free(imgIdx);
		// Clearing the type to 0 makes draw_ptn_sub and draw_ptn_sub_rgb skip every pattern that
		// still refers to this image.
		app.img_type_tbl[imgIdx] = 0;		//画像を破棄した時（読み込んでいない時）
	}

	//読み込んだ画像の幅、高さを返す 2008-09-17
	int get_image_size(GameLib app, int imgIdx, int get_size_flg)
	{
		int iret = 0;
		// get_size_flg 0 returns the width, and any other value returns the height.
		if (get_size_flg == 0){
			iret = Iget_image_width(shared_data.all_img[imgIdx]);
		}else{
			iret = Iget_image_height(shared_data.all_img[imgIdx]);
		}

		return iret;
	}

	//変数用 パターン表示 2008-09-22
	void draw_ptn(GameLib app, int ptn, int x, int y)
	{
		// Draws at full size, with 100 for both scales and alpha_flg 0.
		draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
	}

	// 画像分割表示　書き込み開始点と変倍値と透過モード2008-09-16
	void draw_ptn_sub(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg)
	{
		// Nothing is drawn unless the image behind pattern ptn is marked 1 in img_type_tbl. Each
		// pattern uses four consecutive all_ptn entries, so ptn 3 reads entries 12 to 15 and
		// passes them to SprReqSub after the position.
		if (app.img_type_tbl[app.all_idx[ptn]] == 1)
		{
			int idx = ptn << 2;				//応急処置として引数を個別に算出
			int rot = 0;

			//反転をちょっとだけ追加2008-09-24
			switch (app.trans_mode)
			{
				case 0x01:
					rot = rot + 90;
					break;
				case 0x02:
					rot = rot + 180;
					break;
				case 0x03:
					rot = rot + 270;
					break;
				case 0x04:
					shared_data.sprite_hanten_flg = 1;
					break;
				case 0x05:
					shared_data.sprite_hanten_flg = 1;
					rot = rot + 90;

					break;
				case 0x06:
					shared_data.sprite_hanten_flg = 1;
					rot = rot + 180;
					break;
				case 0x07:
					shared_data.sprite_hanten_flg = 1;
					rot = rot + 270;
					break;
			}


			// alpha_flg 2 or 4 sets alpha to 4096 or 8192, with alpha_val staying 100. A value of
			// 1 takes alpha_val from KEY_DIR_ANA_ALL, and 5 takes it from draw_req_alpha. Any
			// other value keeps alpha at 0 and alpha_val at 100.
			int alpha = 0;
			int alpha_val = 100;
			if (alpha_flg == 2){
				alpha = 4096;
			} else if (alpha_flg == 1) {
				alpha_val = gameSystem.KEY_DIR_ANA_ALL;
			} else if (alpha_flg == 4){
				alpha = 8192;
			} else if (alpha_flg == 5){
				alpha_val = app.draw_req_alpha;
			}
	
			SprReqSub(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[idx], app.all_ptn[idx + 1], app.all_ptn[idx + 2], app.all_ptn[idx + 3], 0, 0, scalex, scaley, rot, -1, alpha, alpha_val, 100);
			// The flip flag is stored in shared_data, so it is reset right after the request;
			// otherwise it would carry over to the next sprite drawn.
			shared_data.sprite_hanten_flg = 0;							//添付された回転は削除
		}
		else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
		{
		}
	}

	// RGB画像分割表示　元の処理にRGBを引数に追加 20100930
	void draw_ptn_sub_rgb(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg, 
		int rgb)
	{
		// Uses the same type check, rotation and alpha rules as draw_ptn_sub. The differences are
		// that the scales reach SprReqSubRGB as fractions, so 150 becomes 1.5f, and rgb is passed
		// where draw_ptn_sub passes 100.
		if (app.img_type_tbl[app.all_idx[ptn]] == 1)
		{
			int idx = ptn << 2;				//応急処置として引数を個別に算出
			int rot = 0;

			//反転をちょっとだけ追加2008-09-24
			switch (app.trans_mode)
			{
				case 0x01:
					rot = rot + 90;
					break;
				case 0x02:
					rot = rot + 180;
					break;
				case 0x03:
					rot = rot + 270;
					break;
				case 0x04:
					shared_data.sprite_hanten_flg = 1;
					break;
				case 0x05:
					shared_data.sprite_hanten_flg = 1;
					rot = rot + 90;

					break;
				case 0x06:
					shared_data.sprite_hanten_flg = 1;
					rot = rot + 180;
					break;
				case 0x07:
					shared_data.sprite_hanten_flg = 1;
					rot = rot + 270;
					break;
			}


			int alpha = 0;
			int alpha_val = 100;
			if (alpha_flg == 2){
				alpha = 4096;
			} else if (alpha_flg == 1) {
				alpha_val = gameSystem.KEY_DIR_ANA_ALL;
			} else if (alpha_flg == 4){
				alpha = 8192;
			} else if( alpha_flg == 5) {
				alpha_val = app.draw_req_alpha;
			}

			SprReqSubRGB(shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[idx], app.all_ptn[idx + 1], app.all_ptn[idx + 2], app.all_ptn[idx + 3], 0, 0, scalex / 100.0f, scaley / 100.0f, 
				rot, -1, alpha, alpha_val, rgb);
			shared_data.sprite_hanten_flg = 0;							//添付された回転は削除
		}
		else if (app.img_type_tbl[app.all_idx[ptn]] == 2)
		{
		}
	}

	//指定座標を中心に表示 2008-09-18
	void draw_ptn_center(GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha, int rgb_alpha)
	{
		// Only x is centred: it moves left by half the scaled width, taken from the low 16 bits of
		// the pattern's third entry. For example, width 40 at scale 150 gives 40 * 150 / 100 / 2 =
		// 30. y is passed on unchanged.
		int idx = ptn << 2;	//応急処置として引数を個別に算出
		x -= (app.all_ptn[idx + 2] & 0xffff) * scalex / 100 / 2;
		draw_ptn_sub2(app, ptn, x, y, scalex, scaley, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
	}

	//数字画像による数値表示処理2008-09-18
	void draw_kazu(GameLib app, long data, int zketa, int psX, int psY) {
		// Uses digit-image set 0 and colour 0.
		draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
	}

	//数字画像による数値表示拡張処理2008-12-25
	void draw_kazu_img_sub(GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size)
	{
		int a;
		int alpha_flg = 0;

		int i;

		i = 0;

		//透過度
		if (app.draw_req_alpha != 100){
			// An alpha setting other than 100 switches to alpha_flg 5, so that draw_ptn_sub uses
			// draw_req_alpha. This applies only on the w_size 0 path.
			alpha_flg = 5;
		}

		//データに負値が含まれていた時
		if (data < 0)
		{
			// The sign is dropped, so negative numbers are drawn without a minus.
			data = data * (-1);
		}


		// Digits are drawn from the ones place leftward, so psX is the position of the last digit,
		// and digit a uses pattern a because i stays 0. zketa pads with leading zeros: data 7 with
		// zketa 5 draws 7 and then four 0s, giving 00007. A zketa smaller than the digit count
		// still draws every digit, and data 0 draws a single 0.
		do
		{

			a = (int)(data % 10);	//一の位の値を切り出す
			data = data / 10;	//一つ桁を下げる

			//描画処理
			if (w_size == 0){
				// With w_size 0, the scale and step come from row img_no of num_size_tbl.
				// Otherwise scalex, scaley and w_size are used, with no alpha.
				draw_ptn_sub(app, i + a, psX, psY, num_size_tbl[img_no, 0], num_size_tbl[img_no, 0], alpha_flg);
				psX = psX - num_size_tbl[img_no, 1];
			}else{
				draw_ptn_sub(app, i + a, psX, psY, scalex, scaley, 0);
				psX = psX - w_size;
			}

			if (zketa != 0) {		//桁数指定が入っていれば 
				zketa--;			//桁数指定を一つ減らす
			}

		} while ((data != 0) || (zketa != 0));						///所まで残りが無くなるまで描画

	}

	void draw_kazu_img(GameLib app, long data, int zketa, int psX, int psY, int col, int img_no)
	{
		// Both scales are 100, and w_size 0 makes the num_size_tbl sizes apply.
		draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
	}

	//文字フォントによる数値表示処理2008-09-18
	void draw_kazu_str(GameLib app, int data, int zketa, int psX, int psY)
	{
		int i;
		int num;
		int n = 0;
		if (data < 0)
		{
			// The sign is remembered, and the minus is drawn after the digits, one step left of
			// the highest digit.
			n = 1;	//	2004/06/22 move
			data = data * (-1);
		}

		// Every digit advances by the width of "1", which gives fixed spacing whatever the digit
		// is.
		i = get_str_width("1");

		//数値を切り出す
		do
		{

			num = data % 10;		//一の位の値を切り出す
			data = data / 10;				//一つ桁を下げる

			//描画処理
			_drawString(string.Empty + num, psX, psY);
			psX = (int)(psX - i);

			if (zketa != 0) {		//桁数指定が入っていれば 
				zketa--;			//桁数指定を一つ減らす
			}
		} while ((data != 0) || (zketa != 0));						///所まで残りが無くなるまで描画

		if (n != 0)
		{
			_drawString("-", psX, psY);
		}

	}

	// 02/06/17 def 文字の長さを返す
	int kazu_str_width_get(long data, int zketa, int mode, int ofs)
	{
		int num;
		int len = 0;

		// Adds one advance for each digit drawn, counted exactly as draw_kazu_str_sub's loop
		// counts them, zketa padding included. The advance is ofs when ofs is 0 or more; otherwise
		// it is the width of "1" for mode 0, or else the width of that digit's string. The minus
		// sign is not included, and draw_kazu_str_sub passes data already made non-negative.
		int i = get_str_width("1");
		do
		{
			num = (int) (data % 10);
			data = data / 10;

			if (ofs >= 0){
				len += ofs;	// 字間をオフセットに合わせる
			} else if (mode == 0) {
				len += i;	//	数値のみ 
			} else if(japan) {
				len += get_str_width(num_str_large[num]);	//	日本語
			} else {
				len += get_str_width(e_num_str_large[num]);	//	英語
			}
				
			if (zketa != 0) {
				zketa--;
			}

		} while ((data != 0) || (zketa != 0));			///所まで残りが無くなるまで描画

		return len;
	}

	// 02/06/17 def 漢数字で表示
	void draw_kazu_str_sub(GameLib app, long data, int zketa, int psX, int psY, int mode, int type, int ofs)
	{
		// mode indexes this two-entry array, so a negative value drawn with mode 0 gets "-", and
		// with mode 1 it gets the full-width "－". Other modes work only for data that is not
		// negative.
		string[] minus = new string[2] { "-", "－" };
		int num;
		int nagasa = 0;

		int i = get_str_width("1");

		if (data < 0)
		{
			nagasa = 1;	//	2004/06/22 move
			data=data * (-1);
		} 

		// 全体を表示の中心にする
		if ((type & 1) != 0) {
			psX += kazu_str_width_get(data, zketa, mode, ofs)/2;
			if(ofs >= 0){
				psX -= ofs;
			}else	if (mode == 0) {
				psX -= i;
			}else if(japan) {
				psX -= get_str_width(num_str_large[0]);
			}else {
				psX -= get_str_width(e_num_str_large[0]);
			}
			type &= ~1;
		}
		
		//数値を切り出す		
		do
		{
			
			num = (int) (data % 10);	//一の位の値を切り出す
			data = data / 10;				//一つ桁を下げる

			//描画処理
			if (mode == 0) {
				// 数値 表示
				drawString_sub(app, string.Empty + num, psX, psY, type);
			} else if(japan) {
				// 漢数字 表示
				drawString_sub(app, string.Empty + num_str_large[num] , psX, psY, type);
			} else {
				drawString_sub(app, string.Empty + e_num_str_large[num] , psX, psY, type);
			}
		
			//文字間隔隔て描画
			if(ofs >= 0){
				psX -= ofs;
			}else	if (mode == 0) {
				psX -= i;
			}else if(japan) {
				psX -= get_str_width(num_str_large[num]); 
			}else {
				psX -= get_str_width(e_num_str_large[num]);
			}

			//桁数指定が入っていれば
			if (zketa != 0) {
				zketa--;	//桁数指定を一つ減らす
			}
		} while ((data != 0) || (zketa != 0));		///所まで残りが無くなるまで描画

		if (nagasa !=0)
		{
			drawString_sub(app, minus[mode] , psX, psY, type);
		}

	}

	//-------------<07/06/08　機能1-6>----追加
	//======================================
	// 経過時刻取得
	//======================================
	// ゲーム開始時間
	long get_game_time(gameSystem.GameLib app)
	{
		// Four shorts from scr_hensu slots 280 to 283 form one 64-bit value, with slot 280 as the
		// lowest 16 bits. Each short is masked with 0xffff first, so a negative short does not
		// spread its sign into the higher words.
		short [] sdat = new short[4];
		int cnt;
		for(cnt=0; cnt<4; cnt++){
			sdat[cnt] = app.scr_hensu[280 + cnt];
		}
		return((sdat[0] & 0xffffL) | ((((long)sdat[1]) & 0xffffL)<<16) | ((((long)sdat[2]) & 0xffffL)<<32) | ((((long)sdat[3]) & 0xffffL) << 48));

	}

	//-----ゲーム開始からゲーム時間まで計ってる　2009-8-31-----
	long now_get_game_time(gameSystem.GameLib app)
	{
		long dat;

		// Adds currentTimeMillis() minus app.startGameTime to the stored value.
		dat = get_game_time(app);
		dat = (long)(dat + (currentTimeMillis() - app.startGameTime));

		long a;					//ゲームオーバーの時間
		// The cap is 3599999 * 1000 = 3,599,999,000. Masking with 0xffffffff keeps the low 32
		// bits, which leaves this value unchanged because it is below 4,294,967,296. Larger
		// results are clamped to the cap.
		a = 3599999L;
		a = a * 1000L;
		a = a & 0xffffffff;

		if (dat >= a)
		{
			dat = a;
		}

		return dat;
	}


	//-------------<07/06/08　機能1-6>----追加
	//======================================
	// バイトデータの対象ビットを指定の値(０又は１)にする
	// len;			文字配列の要素数
	//======================================
	void byte_bit_set(GameLib app, sbyte [] sdat, int idx, int len, int bit, int set)
	{
		int cnt = 0;
		// bit is counted from 0 here, so bit 10 gives byte idx + 1, bit 2. len is the byte count,
		// so after the decrement a byte index beyond len - 1 makes the call do nothing.
		len--;
		cnt = bit / 8;
		bit = bit % 8;
		if (len < cnt)		//要素数が空要素以下であれば戻る
		{
			return;
		}
		if (set == 0)
		{
			sdat[idx + cnt] &= (sbyte) (~(1 << (int)(bit)));
		}
		else
		{
			sdat[idx + cnt] |= (sbyte) (1 << (int)(bit));
		}
	}
	//======================================
	// バイトデータの指定ビットの値を取得
	// len ;			箱の大きさ
	// index ;			データの位置
	// bit ;			判定ビット番号
	//======================================
	int byte_bit_get(GameLib app, sbyte [] sdat, int idx, int len, int bit)
	{
		int cnt = 0;
		// Same indexing as byte_bit_set. An index past len - 1 reads as 0 without touching the
		// array.
		len--;
		cnt = bit / 8;
		bit = bit % 8;
		if (len < cnt)		//要素数が空要素以下であれば戻る
		{
			return 0;
		}
		if ((sdat[idx + cnt] & (1 << bit)) != 0)		//  sdat[cnt] << bit　で「1」なら次へ
		{
			return 1;
		}
		else
		{ //「0」なら０を置く
			return 0;
		}
	}

	//======================================

	// ⑥短整数データの対象ビットを指定の値(０又は１)にする
	// bit ;			変更するビット番号
	//======================================

	void sint_bit_set(GameLib app, short [] sdat, int idx, int len, int bit, int set)
	{
		int cnt = 0;
		// Unlike the byte versions, bit is counted from 1, so bit 17 becomes 16 and selects short
		// idx + 1, bit 0. len counts shorts.
		bit--;
		len--;
		cnt = bit / 16;
		bit = bit % 16;
		if (len < cnt)		//要素数が空要素以下であれば戻る
		{
			return;
		}
		if (set == 0)
		{
			sdat[idx + cnt] &= (short)(~(1 << (int)(bit)));
		}
		else
		{
			sdat[idx + cnt] |= (short) (1 << (int)(bit));
		}
	}

	//======================================
	// ⑥短整数の指定ビットの値を取得
	// len ;			箱の大きさ
	// index ;			データの位置
	// bit ;			判定ビット番号
	//======================================

	int sint_bit_get(GameLib app, short [] sdat, int idx, int len, int bit)
	{
		int cnt = 0;
		// Same numbering from 1 as sint_bit_set, and bits out of range read as 0.
		bit--;
		len--;
		cnt = bit / 16;
		bit = bit % 16 ;

		if (len < cnt)		//要素数が空要素以下であれば戻る
		{
			return 0;
		}
		if ((sdat[idx + cnt] & (1 << bit)) != 0)//  sdat[cnt] << bit　で「1」なら次へ
		{
			return 1;
		}
		else
		{ //「0」なら０を置く
			return 0;
		}
	}
	//======================================
	// ⑥短整数データの取得
	//======================================

	int sint_get (GameLib app, short [] sdat, int idx)
	{
		int ret;

		// Two shorts make one int, with idx as the low half. The low half is masked so its sign
		// does not spread, and the high half's sign becomes the result's sign. For example, 0x0001
		// and 0x0002 give 0x00020001.
		ret = ((int)(sdat[idx + 0] & 0xffff)) + ((int)(sdat[idx + 1]) << 16);

		return ret;
	}
	//======================================

	// 短整数データの設定
	//======================================

	void sint_set (GameLib app, short [] sdat, int idx, int dat)
	{
		// Inverse of sint_get: the low 16 bits go to idx and the high 16 bits to idx + 1.
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx + 1] = (short)((dat>>16) & 0xffff );
	}

	//======================================

	// 短整数データの加算
	//======================================

	void sint_add (GameLib app, short [] sdat, int idx, int add)
	{
		int dat;

		// Reads, adds and writes back as one 32-bit value, so a carry out of the low short moves
		// into the high one. For example, a low half of 0xFFFF plus 1 becomes low 0 and high + 1.
		dat = ((int)(sdat[idx + 0]) & 0xffff) + ((int)((sdat[idx + 1])) << 16);
		dat += (int)(add);
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx + 1] = (short)((dat>>16) & 0xffff );
	}

	//======================================

	// 短整数データのチェック
	//======================================

	int sint_cmp (GameLib app, short [] sdat, int idx, int chk)
	{
		int dat;

		// Returns the stored value minus chk, so the sign tells whether the stored value is below,
		// equal to or above chk.
		dat = ((int)(sdat[idx + 0]) & 0xffff) + ((int)((sdat[idx + 1])) << 16);
		dat -= (int)(chk);
		return dat;
	}

	//======================================

	// 短整数データの取得
	//======================================

	long sint_get2(GameLib app, short [] sdat, int idx, int idx2, int idx3, int idx4)
	{
		long ret;

		// The sint_get2 overloads take each 16-bit piece from its own index rather than from
		// consecutive slots, with the lowest piece at idx. Every piece is masked, so only the 16
		// bits of each short are used.
		ret = ((long)(sdat[idx + 0] & 0xffff)) + (((long)(sdat[idx2] & 0xffff)) << 16) + (((long)(sdat[idx3] & 0xffff)) << 32)+ (((long)(sdat[idx4] & 0xffff)) << 48);

		return ret;
	}

	long sint_get2(GameLib app, short [] sdat, int idx, int idx2, int idx3)
	{
		long ret;

		ret = ((long)(sdat[idx + 0] & 0xffff)) + (((long)(sdat[idx2] & 0xffff)) << 16) + (((long)(sdat[idx3] & 0xffff)) << 32);

		return ret;
	}

	int sint_get2 (GameLib app, short [] sdat, int idx, int idx2)
	{
		int ret;

		ret = ((int)(sdat[idx + 0] & 0xffff)) + ((int)((sdat[idx2] & 0xffff)) << 16);

		return ret;
	}

	//======================================

	// 短整数データの設定
	//======================================
	void sint_set2 (GameLib app, short [] sdat, int idx, int idx2, int idx3, int idx4, long dat)
	{
		// Each sint_set2 overload writes the pieces in the same order that the matching sint_get2
		// reads them.
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx2] = (short)((dat>>16) & 0xffff );
		sdat[idx3] = (short)((dat>>32) & 0xffff );
		sdat[idx4] = (short)((dat>>48) & 0xffff );
	}

	void sint_set2 (GameLib app, short [] sdat, int idx, int idx2, int idx3, long dat)
	{
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx2] = (short)((dat>>16) & 0xffff );
		sdat[idx3] = (short)((dat>>32) & 0xffff );
	}

	void sint_set2 (GameLib app, short [] sdat, int idx, int idx2, int dat)
	{
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx2] = (short)((dat>>16) & 0xffff );
	}

	//======================================

	// 短整数データの加算
	//======================================

	void sint_add2 (GameLib app, short [] sdat, int idx, int idx2, int idx3, int idx4, int add)
	{
		long dat;

		// The value is assembled in 64 bits, so a carry from any piece moves into the next.
		// Anything beyond the highest piece is dropped on write-back.
		dat = ((long)(sdat[idx + 0]) & 0xffff) + (((long)(sdat[idx2]) & 0xffff) << 16) + (((long)(sdat[idx3] & 0xffff)) << 32) + (((long)(sdat[idx4]) & 0xffff) << 48);
		dat += (int)(add);
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx2] = (short)((dat>>16) & 0xffff );
		sdat[idx3] = (short)((dat>>32) & 0xffff );
		sdat[idx4] = (short)((dat>>48) & 0xffff );
	}

	void sint_add2 (GameLib app, short [] sdat, int idx, int idx2, int idx3, int add)
	{
		long dat;

		dat = ((long)(sdat[idx + 0]) & 0xffff) + (((long)(sdat[idx2]) & 0xffff) << 16) + (((long)(sdat[idx3] & 0xffff)) << 32);
		dat += (int)(add);
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx2] = (short)((dat>>16) & 0xffff );
		sdat[idx3] = (short)((dat>>32) & 0xffff );
	}

	void sint_add2 (GameLib app, short [] sdat, int idx, int idx2, int add)
	{
		int dat;

		// Two-piece form done in int, like sint_add, but with the high half at idx2.
		dat = ((int)(sdat[idx + 0]) & 0xffff) + ((int)((sdat[idx2])) << 16);
		dat += (int)(add);
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx2] = (short)((dat>>16) & 0xffff );
	}

	//======================================

	// 短整数データのチェック
	//======================================

	long sint_cmp2 (GameLib app, short [] sdat, int idx, int idx2, int idx3, int idx4, long chk)
	{
		long dat;

		// Returns the stored value minus chk; the two-piece overload returns int and the others
		// return long.
		dat = ((long)(sdat[idx + 0]) & 0xffff) + (((long)(sdat[idx2]) & 0xffff) << 16) + (((long)(sdat[idx3] & 0xffff)) << 32) + (((long)(sdat[idx4]) & 0xffff) << 48);
		dat -= (long)(chk);
		return dat;
	}

	long sint_cmp2 (GameLib app, short [] sdat, int idx, int idx2, int idx3, long chk)
	{
		long dat;

		dat = ((long)(sdat[idx + 0]) & 0xffff) + (((long)(sdat[idx2]) & 0xffff) << 16) + (((long)(sdat[idx3] & 0xffff)) << 32);
		dat -= (long)(chk);
		return dat;
	}

	int sint_cmp2 (GameLib app, short [] sdat, int idx, int idx2, int chk)
	{
		int dat;

		dat = ((int)(sdat[idx + 0]) & 0xffff) + ((int)((sdat[idx2])) << 16);
		dat -= (int)(chk);
		return dat;
	}

	//======================================
	//==========05/06/28=====================	⑦容器データの取得 ver2.3
	// 容器データの取得
	//======================================
	int bdat_get(GameLib app, sbyte [] bdat, int idx , int siz) 
	{
		int ret = 0;
		int n;

		// Reads siz bytes as a little-endian value with the lowest byte at idx, so bytes 0x34 then
		// 0x12 with siz 2 give 0x1234. With siz 4 the top byte lands in the sign bit, and with siz
		// 0 the result is 0.
		for(n = siz-1 ; n >= 0 ; n--)
		{
			ret = (int)(ret << 8);
			ret = ret + (int)(bdat[idx+n] & 0xff);
		}
		return( ret );
	}
	//======================================
	//容器データの設定
	//======================================
	void bdat_set(GameLib app, sbyte [] bdat, int idx , int dat , int siz)
	{
		int n;
		int tmp;

		tmp = dat;
		// Writes the lowest siz bytes of dat, lowest byte first, which is the layout bdat_get
		// reads. Bytes above siz are dropped.
		for(n = 0 ; n < siz ; n++)
		{
			bdat[idx] = (sbyte)(tmp & 0xff);
			idx++;
			tmp = (tmp >> 8);
		}
	}
	//======================================
	//⑥  フラグ配列のビット設定
	//======================================
	void bflg_set(GameLib app, int idx , int num, int bit)
	{
		int n;

		// num is a bit number counted from 0, starting at byte idx of app.scr_flg, so num 11 goes
		// to byte idx + 1, bit 3.
		n = (int)(num / 8);
		num = num % 8;
		if( bit != 0 )
		{
			app.scr_flg[idx+n] = (sbyte)(app.scr_flg[idx+n] | (1 << num));
		}else{
			app.scr_flg[idx+n] = (sbyte)(app.scr_flg[idx+n] & ~(1 << num));
		}

	}
	//======================================
	//⑥  フラグ配列のビット取得
	//======================================
	int bflg_chk(GameLib app, int idx , int num)
	{
		int n;

		// Same layout as bflg_set, and the result is 1 or 0.
		n = (int)(num / 8);
		num = num % 8;
		if( (app.scr_flg[idx+n] & (1 << num)) != 0 ){
			return 1;
		}else{
			return 0;
		}

	}
	//====================================================
	//⑧  3整数データの取得
	//====================================================
	long slong_get(GameLib app, short [] sdat, int idx)
	{
		long ret;

		// Three shorts form a 48-bit value with the lowest piece at idx. Every piece is masked, so
		// the result is never negative.
		ret = ((long)(sdat[idx + 0]) & 0xffff) + (((long)((sdat[idx + 1])) << 16) & 0xffff0000) + ((((long)(sdat[idx + 2])) & 0xffff) << 32);

		return ret;
	}
	//======================================
	// ⑧ 3整数データ実体設定
	//======================================
	void slong_set (GameLib app, short [] sdat, int idx, long dat)
	{
		// Keeps bits 0 to 47 of dat and drops any higher bits.
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx + 1] = (short)((dat>>16) & 0xffff );
        sdat[idx + 2] = (short)((dat >> 32) & 0xffff);
    }
	//======================================
	// ⑧ 3整数データの加算
	//======================================
	void slong_add (GameLib app, short [] sdat, int idx, int add)
	{
		long dat;

		// The stored value is added to in 64 bits and written back to three shorts. A carry across
		// pieces is kept, while bits beyond 48 are lost.
		dat = ((long)(sdat[idx + 0]) & 0xffff) + (((long)(sdat[idx + 1]) & 0xffff) << 16) + (((long)(sdat[idx + 2]) & 0xffff) << 32);
		dat += (int)(add);
		sdat[idx + 0] = (short)(dat & 0xffff );
		sdat[idx + 1] = (short)((dat>>16) & 0xffff );
		sdat[idx + 2] = (short)((dat>>32) & 0xffff );
	}
}
