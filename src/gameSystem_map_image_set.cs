/*
 * Loads and frees the images used by the map scene, and holds several other game services that
 * share this partial class. map_img_set runs one loading stage per call, chosen by
 * map_img_set_cnt, and map_img_free releases the same groups of images. Other methods check
 * downloaded files and join split downloads, keep a paid balance masked with XOR 273 alongside
 * three companion arrays, run the iCade settings screen, and track plant harvest times stored in
 * scr_hensu. The last group draws map tiles and loads each map's stop regions and warps from map
 * data into GameLib.
 */
using UnityEngine;
using System.IO;
using System;
using System.Security.Cryptography;
using UnityEngine.Rendering;





public partial class gameSystem {
	/// <summary>
	/// chk_md5 tests only for 0, so any nonzero value skips the hash and accepts the file once both
	/// files exist.
	/// </summary>
	int data_download_hash_chk_flg;			// 0 : MD5 を調べる、1 : ファイルがあればよい
	/// <summary>
	/// map_img_set only reads this field and never advances it, so the caller must move it from
	/// stage to stage.
	/// </summary>
	int map_img_set_cnt;					// map_img_set の段階 (Glb.Def.IMG_MAP_SET_*)
	/// <summary>
	/// map_img_set passes this table with start pattern 506 when it loads the KEY_DIR_19 "set"
	/// image.
	/// </summary>
	short[] sys08_ptn = ptn_cell_tbl(18, null);	// "set" 画像のパターン 506-523 (sys00_ptn などと同じ形)

	// iCade 設定 : iCade 使用、決定ボタン、キャンセルボタン
	bool icade_active;
	/// <summary>
	/// The counts add up to 4 choices across all items, and selOption indexes them in one flat
	/// range: 0 and 1 belong to item 0, 2 to item 1, and 3 to item 2.
	/// </summary>
	sbyte[] icade_opt_idx_cnt = { 2, 1, 1 };			// 項目ごとの選択肢の数
	/// <summary>
	/// Subtracting 101 from an entry gives selOpt; the drawing loop runs over three items, so the
	/// trailing 0 is never read there.
	/// </summary>
	sbyte[] icade_opt_syssave_idx = { 101, 102, 103, 0 };	// sys_save の位置 (0 で終わり)
	/// <summary>
	/// For type 1 items, icade_config_ctrl only displays the saved value and never writes one.
	/// </summary>
	sbyte[] icade_opt_typ_tbl = { 0, 1, 1 };			// 0 : ON/OFF、1 : ボタン登録
	// 項目名とボタン 4..11 の名前は失われた
	string[] icade_opt_str = fill_tbl(3, "");
	string[] e_icade_opt_str = fill_tbl(3, "");
	/// <summary>
	/// Indexed by the saved button value minus 4, so saved values 4 to 11 select entries 0 to 7.
	/// </summary>
	string[] icade_opt_btn_str = fill_tbl(8, "");
	string[] e_icade_opt_btn_str = fill_tbl(8, "");

	// 種 KEY_DIR_15..KEY_DIR_24 の収穫までの時間 (時間): 失われた、どれも こうちょく君と同じ 3 時間
	int[] ueki_syuukaku_time = fill_tbl(10, 3);

	// マップごとの場所の数 (場所 0..3、mapNum = マップ * 4 + 場所 と同じ並び)
	static int[] map_pla_cnt_tbl = map_pla_cnt_tbl_make();
	/// <summary>
	/// Gives every map 4 places; gctrl_map_idx_get sums these counts and also stops at KEY_DIR_27
	/// maps, the length of this table.
	/// </summary>
	static int[] map_pla_cnt_tbl_make() {
		int[] tbl = new int[KEY_DIR_27];
		for (int i = 0; i < tbl.Length; i++) {
			tbl[i] = 4;
		}
		return tbl;
	}
	// ワープ 11 バイトの行き先 (map_worp の位置、負 : 読み飛ばし)
	static int[] worp_data_get_tbl = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

	/// <summary>
	/// ダウンロードデータの上書きが可能かチェックしながら保存
	/// path    : 保存先パス名
	/// data    : 保存データ
	/// </summary>
	private void ver_file_write(string path, byte [] data) {
		// Writes data only when the file cannot be read or differs from it, leaving a matching
		// file untouched. data_download_end_flg becomes 1 when the file ends up written or already
		// matched, and 3 on failure.
		byte [] read_data = null;
		try {
			read_data = File.ReadAllBytes(path);
			int i;
			// A position at or beyond KEY_DIR_2 counts as a difference, so only files shorter than
			// that can be found equal and skipped.
			for (i = 0; i < read_data.Length; i++) {
				if (i >= KEY_DIR_2 || read_data[i] != data[i]) {
					// 不一致
					i = 9999;
					break;
				}
			}
			// The loop runs only over the existing file, so this length check catches new data
			// that is longer than the file on disk.
			if (read_data.Length != data.Length) {
				// 不一致
				i = 9999;
			}
			data_download_end_flg = 1;
			if (i == 9999) {
				// 不一致
				File.WriteAllBytes(path, data);
			}
		}
		catch (Exception) {
			// A null read_data means ReadAllBytes itself failed, for example when the file is
			// missing, so a fresh write is tried. Any exception after a successful read is
			// reported as 3.
			if (read_data == null) {
				try {
					File.WriteAllBytes(path, data);
					data_download_end_flg = 1;
				}
				catch (Exception) {
					data_download_end_flg = 3;
				}
			}
			else {
				data_download_end_flg = 3;
			}
		}
	}
	/// <summary>
	/// ダウンロードファイルのハッシュチェック
	/// fname : ファイル名
	/// fname_hs : チェックデータファイル名
	/// </summary>
	private bool chk_md5(string fname, string fname_hs) {
		// Returns true only when both files exist and, in check mode 0, the first 16 bytes of the
		// hash file match the MD5 of the data file. A hash file shorter than 16 bytes throws
		// inside the loop, and the result is false.
		bool ans = false;
		if (File.Exists(fname) && File.Exists(fname_hs)) {
			if (data_download_hash_chk_flg == 0) {
				try {
					int i;
					byte [] dat = File.ReadAllBytes(fname);
					byte [] hs = File.ReadAllBytes(fname_hs);
					System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
					byte [] hash = md5.ComputeHash(dat);
					ans = true;
					for (i = 0; i < hash.Length; i++) {
						if (hs[i] != hash[i]) {
							ans = false;
							break;
						}
					}
				}
				catch (Exception) {
					ans = false;
				}
			}
			else {
				ans = true;
			}
		}
		return ans;
	}
	/// <summary>
	/// Counts the total progress steps for all downloads. Each entry counts once, but a split entry
	/// counts as its number of parts instead. Example: 3 entries, one of them split into 4 parts,
	/// gives 3 + 4 - 1 = 6.
	/// </summary>
	private int get_all_data_download_max() {
		int ii;
		int ml = data_download_max;
		for (ii = 0; ii < data_download_max; ii++) {
			if (sub_download_file_tbl[data_download_tbl[ii]] > 1) {
				ml += data_download_sub_max[data_download_tbl[ii]];
				ml -= 1;
			}
		}
		return ml;
	}
	/// <summary>
	/// Computes the progress position: the main index plus the finished parts of every split entry.
	/// A nonzero mode keeps the current split entry from counting as done until its parts have been
	/// joined.
	/// </summary>
	private int get_all_data_download_idx(int mode) {
		int ii;
		int ml = data_download_idx;
		for (ii = 0; ii < data_download_max; ii++) {
			if (sub_download_file_tbl[data_download_tbl[ii]] > 1) {
				ml += data_download_sub_idx[data_download_tbl[ii]];
			}
		}
		// 最終処理待ちの時はサブ分を１つ戻す
		if (mode != 0
			&& sub_download_file_tbl[data_download_tbl[data_download_idx]] > 1
			&& data_download_sub_idx[data_download_tbl[data_download_idx]] >= data_download_sub_max[data_download_tbl[data_download_idx]]
			) {
			ml -= 1;
		}
		return ml;
	}
	/// <summary>
	/// 分割されているファイルをまとめる
	/// str : 作業ディレクトリのパス＋「/」
	/// idx : 処理ファイルINDEX
	/// </summary>
	private int sub_download_file_make(string str, int idx) {
		// Joins parts X00dataNN.bin, X01dataNN.bin and so on, in order, into dataNN.ext in the
		// folder str, where NN is idx padded to two digits. Example: idx 3 with 2 parts becomes
		// X00data03.bin followed by X01data03.bin. Returns 0 on success and -1 on any exception.
		int i, f;
		int err = 0;
		int size;
		string fn_1, fn_2;
		System.IO.FileStream fs = null;
		System.IO.FileStream fs2 = null;
		// A 1 MiB buffer copies each part in chunks, so no part has to fit in memory at once.
		byte [] cpbuf = new byte[1048576];
		f = sub_download_file_tbl[idx];
		fn_1 = String.Format("{0}{1}{2, 2:d2}.{3}", str, "data", idx, download_file_ext_tbl[idx]);
		try {
			// 結合先ファイルオープン
			fs = new System.IO.FileStream(fn_1, System.IO.FileMode.Create, System.IO.FileAccess.Write);
			// 分割ファイルの数だけ処理する
			for (i = 0; i < sub_download_file_tbl[idx]; i++) {
				// 分割ファイル名決定
				fn_2 = String.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin" , str, i, "data", idx);
				// データ読み込みオープン
				fs2 = File.OpenRead(fn_2);
				// 吐き出し
				while ((size = fs2.Read(cpbuf , 0 , cpbuf.Length)) != 0) {
					fs.Write(cpbuf , 0 , size);
				}
				fs2.Close();
				fs2.Dispose();
				// Clearing fs2 after closing it lets the finally block close only a part stream
				// left open by an exception.
				fs2 = null;
			}
		}
		catch (Exception) {
			// 失敗した時は戻り値を -1 にする
			err = -1;
		}
		finally {
			if (fs != null) {
				fs.Close();
				fs.Dispose();
			}
			if (fs2 != null) {
				fs2.Close();
				fs2.Dispose();
			}
			// An output left incomplete by a failure is deleted, so a later step cannot take it
			// for a finished file.
			if (err != 0 && File.Exists(fn_1)) {
				try {
					File.Delete(fn_1);
				} catch (Exception) {
				}
			}
		}
		return err;
	}
	/// <summary>
	/// 課金データを初期化
	/// </summary>
	/// <param name="app">App.</param>
	private void kakin_dat_init(GameLib app) {
		int ii;
		for (ii = 0; ii < app.kakin_hensu.Length; ii++) {
			app.kakin_hensu[ii] = 0;
		}
		for (ii = 0; ii < app.kakin_hensuD.Length; ii++) {
			app.kakin_hensuD[ii] = 0;
		}
		for (ii = 0; ii < app.kakin_hensuD2.Length; ii++) {
			app.kakin_hensuD2[ii] = 0;
		}
		for (ii = 0; ii < app.kakin_hensuD3.Length; ii++) {
			app.kakin_hensuD3[ii] = 0;
		}
	}
	/// <summary>
	/// 課金データを読む
	/// </summary>
	/// <param name="app">App.</param>
	public void kakin_dat_read(GameLib app) {
		// Loads the masked balance from save slot 6, reading Length * 2 bytes because the elements
		// are shorts. Then kakin_hensuD gets the real balance at every second slot, and D2 and D3
		// get random values from srnd kept under 10000 by the modulo. Example of the mask: a
		// stored 229 decodes to 229 ^ 273 = 500.
		data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
		int kk = sint_get(app, app.kakin_hensu, 0) ^ 273;
		int ii;
		for (ii = 0; ii < app.kakin_hensuD.Length / 2; ii++) {
			sint_set(app, app.kakin_hensuD, ii * 2, kk);
		}
		for (ii = 0; ii < app.kakin_hensuD2.Length / 2; ii++) {
			sint_set(app, app.kakin_hensuD2, ii * 2, (srnd(app) % 10000));
		}
		for (ii = 0; ii < app.kakin_hensuD3.Length / 2; ii++) {
			sint_set(app, app.kakin_hensuD3, ii * 2, (srnd(app) % 10000));
		}

	}
	/// <summary>
	/// 課金データを取得する
	/// </summary>
	/// <returns>The dat get.</returns>
	/// <param name="app">App.</param>
	private int kakin_dat_get(GameLib app) {
		// XOR with 273 both masks and unmasks, so the same operation returns the real balance.
		int kk = sint_get(app, app.kakin_hensu, 0) ^ 273;
		return kk;
	}
	/// <summary>
	/// 課金データを加算
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="num">Number.</param>
	/// <param name="save_flg">Save flg.</param>
	private void kakin_dat_add(GameLib app, int num, int save_flg) {
		int ii;
		// The balance is capped at 99999, but D2 and D3 receive the uncapped num. kakin_hensuD is
		// set to the capped balance. Nothing is saved to disk unless save_flg is nonzero.
		int kk = sint_get(app, app.kakin_hensu, 0) ^ 273;
		kk += num;
		if (kk > 99999) {
			kk = 99999;
		}
		sint_set(app, app.kakin_hensu, 0, kk ^ 273);
		if (save_flg != 0) {
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			// 課金額の表示データ更新
			kakin_point_update(app);
		}
		for (ii = 0; ii < app.kakin_hensuD.Length / 2; ii++) {
			sint_set(app, app.kakin_hensuD, ii * 2, kk);
		}
		for (ii = 0; ii < app.kakin_hensuD2.Length / 2; ii++) {
			sint_add(app, app.kakin_hensuD2, ii * 2, num);
		}
		for (ii = 0; ii < app.kakin_hensuD3.Length / 2; ii++) {
			sint_add(app, app.kakin_hensuD3, ii * 2, num);
		}
	}
	/// <summary>
	/// 課金データを設定
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="num">Number.</param>
	/// <param name="save_flg">Save flg.</param>
	public void kakin_dat_set(GameLib app, int num, int save_flg) {
		int ii;
		// org is read before the overwrite so that D2 and D3 move by num - org and keep their
		// offset from the balance. This method applies no 99999 cap.
		int org = sint_get(app, app.kakin_hensu, 0) ^ 273;
		sint_set(app, app.kakin_hensu, 0, num ^ 273);
		if (save_flg != 0) {
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
			// 課金額の表示データ更新
			kakin_point_update(app);
		}
		for (ii = 0; ii < app.kakin_hensuD.Length / 2; ii++) {
			sint_set(app, app.kakin_hensuD, ii * 2, num);
		}
		for (ii = 0; ii < app.kakin_hensuD2.Length / 2; ii++) {
			sint_add(app, app.kakin_hensuD2, ii * 2, (num - org));
		}
		for (ii = 0; ii < app.kakin_hensuD3.Length / 2; ii++) {
			sint_add(app, app.kakin_hensuD3, ii * 2, (num - org));
		}
	}
	/// <summary>
	/// 課金データの比較
	/// </summary>
	/// <returns>The dat cmp.</returns>
	/// <param name="app">App.</param>
	/// <param name="chk">Chk.</param>
	private int kakin_dat_cmp(GameLib app, int chk) {
		// Returns the balance minus chk, so zero or a positive result means the balance covers
		// chk. Example: balance 500, chk 300 gives 200.
		int kk = sint_get(app, app.kakin_hensu, 0) ^ 273;
		kk -= chk;
		return kk;
	}
	/// <summary>
	/// マップ画像のメモリを開放
	/// </summary>
	/// <param name="app">App.</param>
	public void map_img_free(GameLib app) {
		// Frees the map images that map_img_set loads. KEY_DIR_SC_DN also frees the app images and
		// the base group, and KEY_DIR_27 additionally frees slots 1 and 2, so gamPha must match
		// the phase the images were loaded in.
		image_delete(app, KEY_DIR_25);
		image_delete(app, KEY_DIR_17);
		image_delete(app, KEY_DIR_19);
		image_delete(app, KEY_DIR_30);
		image_delete(app, 57);
		image_delete(app, 58);
		image_delete(app, 59);
		image_delete(app, 60);
		image_delete(app, KEY_DIR_ANA_ALL3);
		image_delete(app, KEY_DIR_24);
		if (app.gamPha == KEY_DIR_SC_DN) {
			app_image_delate(app);
		}
		image_delete(app, KEY_DIR_21);
		image_delete(app, KEY_DIR_22);
		image_delete(app, KEY_DIR_MENU);
		image_delete(app, KEY_DIR_ASTER);
		image_delete(app, KEY_DIR_ANA_ALL4);
		if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27) {
			image_delete(app, 0);
			image_delete(app, KEY_DIR_SC_UP);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, KEY_DIR_ANA_ALL);
			image_delete(app, KEY_DIR_MAX);
			if (app.gamPha == KEY_DIR_27) {
				image_delete(app, 1);
				image_delete(app, 2);
			}
		}
		// The font textures sit in tex_tbl slots 198 and 199. They are unloaded and both
		// references cleared, ready for the font stage to load them again.
		for (int ii = 0; ii < 2; ii++) {
			Resources.UnloadAsset(tex_font_res[ii]);
			tex_font_res[ii] = null;
			tex_tbl[198 + ii] = null;
		}
		// 使われなくなった画像素材などのクリア
		System.GC.Collect();
		// Waiting for finalizers between the two collections releases objects freed by finalizers
		// before UnloadUnusedAssets looks for unused assets.
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	/// <summary>
	/// マップ用画像をセット
	/// </summary>
	/// <returns>セット完了：1, セット未完：0</returns>
	/// <param name="app">App.</param>
	public int map_img_set(GameLib app) {
		// Runs only the stage that map_img_set_cnt selects and returns 1 when that stage exists.
		// For any other stage value it returns 0, but after 10 zero returns in a row it returns 1
		// and resets the counter, so a caller that waits for 1 cannot wait forever.
		int ii;
		int ret = 0;
		if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_FONT) {
			for (ii = 0; ii < 2; ii++) {
				// Loads fonts font/ume-tgc5_0 and font/ume-tgc5_1 from Resources and keeps each
				// one's material texture in tex_tbl 198 and 199.
				tex_font_res[ii] = (UnityEngine.Resources.Load("font/ume-tgc5_" + ii) as Font);
				tex_tbl[(198 + ii)] = (Texture2D)tex_font_res[ii].material.mainTexture;
			}
			ret = 1;
		} else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_JYOU) {
			image_ptn_set_name_png(app, "set", KEY_DIR_17, sys00_ptn, 0, 5, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_19, sys08_ptn, 506, KEY_DIR_11, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_30, sys01_ptn, 399, 6, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 57, sys04_ptn, 487, KEY_DIR_6, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 58, sys05_ptn, 490, KEY_DIR_7, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 59, sys06_ptn, 502, KEY_DIR_8, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", 60, null, -1, KEY_DIR_9, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set", KEY_DIR_24, null, -1, 9, KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
			if (app.gamPha == KEY_DIR_SC_DN) {
				app_image_load();
			}
			menu_bup_img_set(app);
			ret = 1;
		} else if (map_img_set_cnt == Glb.Def.IMG_MAP_SET_HIJYOU) {
			if (app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_27) {
				// scr_hensu[299] selects the character images and the map graphics, together with
				// scr_hensu[300]. Values up to 2 use font KEY_DIR_18, and larger values use
				// USER_KEY_BUTTON_MAX.
				map_chr_img_set(app, app.scr_hensu[299]);
				if (app.scr_hensu[299] <= 2) {
					char_font_set(app, KEY_DIR_18);
				} else {
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
				if (app.gamPha == KEY_DIR_27) {
					// On the KEY_DIR_27 phase, slot 1 gets the image for the current world, looked
					// up through world_map_img_tbl.
					image_ptn_set_name_png(app, "set", 1, null, -1, world_map_img_tbl[get_now_world(app)], KEY_ALL_WORK_IDX);
				}
			}
			ret = 1;
		}
		// 使われなくなった画像素材などのクリア
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		// reset_cnt counts calls in a row that returned 0, and any successful stage clears it.
		if (ret == 0) {
			app.reset_cnt++;
			if (app.reset_cnt >= 10) {
				app.reset_cnt = 0;
				ret = 1;
			}
		} else {
			app.reset_cnt = 0;
		}		
		return ret;
	}




	//----------------------------------------------
	// コンフィグ設定初期化
	//----------------------------------------------
	private void icade_config_init(GameLib app)
	{
		// 範囲選択のための初期化
		app.sftKeyChg  = 3;
		app.sftKeyChg2 = 0;
		app.selOption  = 0;
		
		// -1 marks the first frame, so that icade_config_ctrl takes its starting selection from
		// selOption.
		shared_data._selNum = -1;

		icade_active = true;

	}

	//------------------------------------------
	// コンフィグ設定制御
	//------------------------------------------
	private void icade_config_ctrl(GameLib app)
	{
		
		// Draws the settings screen and handles input once per frame. On the first frame changeFlg
		// is 1 and the cursor is placed on the saved value. Later, icade_opt_chk updates _selNum,
		// and any change in the choice plays a sound and sets changeFlg to 2 so the new value is
		// saved.
		int i;
		
		shared_data.key_spr_not_draw = 0;

		__setColor(app, 0xffffff);
		if (japan) {
			drawString_sub(app, "iCade 設定", (screen_width / 2), KEY_DIR_10, 1);
		} else {
			drawString_sub(app, "iCade Setting", (screen_width / 2), KEY_DIR_10, 1);
		}
		
		int rx = 176;
		int ry = 80;
		int rw = 608;
		int rh = 240;
		window_draw3(app, rx, ry, rw, rh, 8);
		
		
		// メニューの選択がかかった瞬間、落ちることがあるのでその対応
		if(shared_data.menu_select_flg != 0) {
			shared_data.menu_select_flg = 0;
		}
		// 時間差でvalue値取得見直し

		int changeFlg = 0;
		if(shared_data._selNum!=-1) {
			icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);
			if (app.selOption != shared_data._selNum) {
				changeFlg = 2;
				snd_req_sub(app, KEY_DIR_9, 1);
			}
		}else{
			shared_data._selNum = app.selOption;
			changeFlg = 1;
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}
		app.selOption = shared_data._selNum;
		
		
		
		int base_idx = 101;
		selOpt_selOptNum_set(app, app.selOption, base_idx ,icade_opt_idx_cnt, icade_opt_syssave_idx);
		if (changeFlg != 0) {
			// 値の変更が行われた場合
			int kind = icade_opt_typ_tbl[app.selOptIdx];

			// On the first frame, an ON/OFF item adds its saved value to the flat index. Example:
			// item 0 saved as 1 gives 0 + 1 = 1, which places the cursor on "ON".
			if (changeFlg == 1) {
				// 設定を元に戻す
				switch (kind) {
					case 0:
					// ON/OFF
					app.selOption += app.sys_save[(base_idx + app.selOpt)];
					break;
				case 1:
					break;
				}
				shared_data._selNum = app.selOption;
				selOpt_selOptNum_set(app, app.selOption, base_idx ,icade_opt_idx_cnt, icade_opt_syssave_idx);
			}
			else {
				// 値反映
				switch (kind) {
				// Stores the chosen index within the item (0 for OFF, 1 for ON) in sys_save, then
				// writes the save data.
				case 0:
					// ON/OFF
					app.sys_save[(base_idx + app.selOpt)] = (sbyte)(app.selOptNum);
					break;
				case 1:
					break;
				}
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}

		int tx = 0, ty = 0;
		int xx = 208;
		int yy = 112;
		int chg = 60;
		int xxt, ii, hh = 0, wd = 0;
		int num = 0;
		int tag = 0;
		// Draws three rows 60 pixels apart starting at y 112. Each choice becomes a touch key with
		// the number 14 + tag, where tag counts up across all rows: item 0 OFF is 14, ON is 15,
		// item 1 is 16 and item 2 is 17.
		for (ii = 0; ii < 3; ii++) {
			// 現在選択してる値
			int idat = app.sys_save[(icade_opt_syssave_idx[ii])];

			__setColor(app, 0xFCFF00);
			if (japan) {
				drawString(icade_opt_str[ii], xx, yy+0, -1, 1);
			} else {
				drawString(e_icade_opt_str[ii], xx, yy+0, -1, 1);
			}

			for (i = 0; i < icade_opt_idx_cnt[ii]; i++) {
				switch (icade_opt_typ_tbl[ii]) {
				case 0:
					// The OFF and ON boxes are 100 pixels wide and start at x 508 and 636 (208 +
					// 300, then another 128).
					tx = xx + 300 + 128 * i;
					ty = yy - KEY_DIR_2;
					wd = 100;
					hh = 60;
					xxt = tx + wd / 2;
					num = 11;
					__setColor(app, 0xffffff);
					if (check_dim_key_csr_x == i && check_dim_key_csr_y == ii) {
						icade_col_par_get();
						__setColor(app, icade_fnt_col_get());
					}
					int rt = 0;
					if (i == 0) {
						// The choice that is not in effect is drawn gray: OFF when the saved value
						// is nonzero, and ON when it is 0.
						if (idat != 0) {
							rt = 1;
							__setColor(app, 0x808080);
						}
						drawString_sub(app, "OFF", xxt, yy+0, 1);
					} else {
						if (idat == 0) {
							rt = 1;
							__setColor(app, 0x808080);
						}
						drawString_sub(app, "ON", xxt, yy+0, 1);
					}
					break;
				case 1:
					tx = xx + 300;
					ty = yy - KEY_DIR_2;
					wd = 228;
					hh = 60;
					xxt = tx + wd / 2;
					num = KEY_DIR_SC_UP;
					__setColor(app, 0xffffff);
					if(check_dim_key_csr_x == i && check_dim_key_csr_y == ii) {
						__setColor(app, icade_fnt_col_get());
					}
					// A button name is drawn only for saved values 4 to 11, so any other value
					// leaves the box empty.
					if (idat >= 4 && idat <= 11) {
						if (japan) {
							drawString_sub(app, icade_opt_btn_str[idat - 4], xxt, yy+0, 1);
						} else {
							drawString_sub(app, e_icade_opt_btn_str[idat - 4], xxt, yy+0, 1);
						}
					}
					break;
				}
				
				sys_key_req_num_tag(tag, num);
				sys_key_req((14 + tag), tx, ty, wd, hh, 1, 1);
				tag++;
				
			}

			yy += chg;
		}


		menu_ckpt_item_draw(app, 0, 8, KEY_DIR_4, 2, 0, 8);

		// 決定
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
			snd_req_sub(app, KEY_DIR_10, 1);
			app.selOption = app.selOpt = 0;
			app.gamPha = KEY_DIR_3;
			if (app.sys_save[101] != 0) {
				icade_active = true;
			} else {
				icade_active = false;
			}
		}

	}

	/// <summary>
	/// Walks the per-item choice counts to split a flat selOption into the item index, its sys_save
	/// offset from bseidx, and the choice within the item. Example with counts {2,1,1} and
	/// selOption 2: item 0 is skipped (sum 2), and item 1 holds it because 2 &lt; 3. That gives
	/// selOptIdx 1, selOpt 102 - 101 = 1 and selOptNum 0. selOption must be below the total of the
	/// counts.
	/// </summary>
	private void selOpt_selOptNum_set(GameLib app, int selOption
									, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl) {
		int optItemIdx = 0;
		int cnt = 0;
		int valueSum = 0;

		while(true) {
			cnt = idx_cnt_tbl[optItemIdx];
			if(selOption < valueSum + cnt) break;

			valueSum += cnt;
			optItemIdx++;
		}

		int sys_save_idx;
		sys_save_idx = syssave_idx_tbl[optItemIdx];
		
		app.selOptIdx = optItemIdx;
		app.selOpt = sys_save_idx - bseidx;

		app.selOptNum   = selOption - valueSum;
	}





	//**********************
	// 収穫時間セット
	//**********************
	private void set_ueki_time(GameLib app, int ueki_idx) {
		// Plots are numbered 0 to 5. Each part of the start time sits in its own block of six
		// shorts: year at 3554, month at 3560, day at 3566, hour at 3572, minute at 3578 and
		// second at 3584. The time is UTC.
		DateTime dt = DateTime.UtcNow;
		app.scr_hensu[3554 + ueki_idx] = (short)dt.Year;
		app.scr_hensu[3560 + ueki_idx] = (short)dt.Month;
		app.scr_hensu[3566 + ueki_idx] = (short)dt.Day;
		app.scr_hensu[3572 + ueki_idx] = (short)dt.Hour;
		app.scr_hensu[3578 + ueki_idx] = (short)dt.Minute;
		app.scr_hensu[3584 + ueki_idx] = (short)dt.Second;
	}
	//**********************
	// 育成剤をつかった
	//**********************
	private void use_seichouzai(GameLib app, int ueki_idx) {
		// Moves the plot's start time back one day. ueki_time_get returns 0 once a day has passed,
		// so the plant counts as ready at once. AddDays handles month and year rollover.
		DateTime dt = new DateTime(app.scr_hensu[3554 + ueki_idx]
						, app.scr_hensu[3560 + ueki_idx]
						, app.scr_hensu[3566 + ueki_idx]
						, app.scr_hensu[3572 + ueki_idx]
						, app.scr_hensu[3578 + ueki_idx]
						, app.scr_hensu[3584 + ueki_idx]
						);
		dt = dt.AddDays(-1);
		app.scr_hensu[3554 + ueki_idx] = (short)dt.Year;
		app.scr_hensu[3560 + ueki_idx] = (short)dt.Month;
		app.scr_hensu[3566 + ueki_idx] = (short)dt.Day;
		app.scr_hensu[3572 + ueki_idx] = (short)dt.Hour;
		app.scr_hensu[3578 + ueki_idx] = (short)dt.Minute;
		app.scr_hensu[3584 + ueki_idx] = (short)dt.Second;
	}
	//**********************
	// 鎌でリセットしなかった時の時刻確認
	//**********************
	public void ueki_time_reset_chk(GameLib app) {
		// For each plot whose seed value is at least KEY_DIR_15, a start time later than now, as
		// after the clock was set back, is reset to the current time.
		int ii;
		DateTime now_dt = DateTime.UtcNow;
		for (ii = 0; ii < 6; ii++) {
			if (app.scr_hensu[3536 + ii] >= KEY_DIR_15) {
				DateTime dt = new DateTime(app.scr_hensu[3554 + ii]
						, app.scr_hensu[3560 + ii]
						, app.scr_hensu[3566 + ii]
						, app.scr_hensu[3572 + ii]
						, app.scr_hensu[3578 + ii]
						, app.scr_hensu[3584 + ii]
						);
				TimeSpan ts = now_dt - dt;
				if (ts.TotalSeconds < 0) {
					// リセットしてなかったので時刻を強制的にリセット
					set_ueki_time(app, ii);
				}
			}
		}
	}
	//***************
	// 収穫までの残時間を取得
	// mode : 0 時間以上
	//        1 分（時間未満）
	//        2 秒（分未満）
	private int ueki_time_get(GameLib app, int ueki_idx, int mode) {
		// Returns the remaining whole hours (mode 0), or the minute part (mode 1) or second part
		// (mode 2) of the remaining time. Example for a 3-hour plant started 4830 s ago: 3 - 1.34
		// gives 1 hour, (int)(180 - 80.5) % 60 gives 39 minutes, and (10800 - 4830) % 60 gives 30
		// seconds, so 1:39:30 remains.
		int ret = 0;
		DateTime dt = new DateTime(app.scr_hensu[3554 + ueki_idx]
						, app.scr_hensu[3560 + ueki_idx]
						, app.scr_hensu[3566 + ueki_idx]
						, app.scr_hensu[3572 + ueki_idx]
						, app.scr_hensu[3578 + ueki_idx]
						, app.scr_hensu[3584 + ueki_idx]
						);
		DateTime now_dt = DateTime.UtcNow;
		TimeSpan ts = now_dt - dt;
		// Once a full day has passed, every mode returns 0 without checking the growth time.
		if (ts.TotalDays >= 1) {
			// 1日以上たっていたら０を返す
			ret = 0;
		}
		else if (mode == 0) {
			// 残時間時間（小数）
			if (app.scr_hensu[3530 + ueki_idx] == 3) {
				// こうちょく君は３時間で収穫
				ret = (int)(3 - ts.TotalHours);
			} else {
				// The growth time comes from the table, indexed by the seed value minus
				// KEY_DIR_15. When scr_hensu[3530 + idx] is 3, a fixed 3 hours is used instead.
				ret = (int)(ueki_syuukaku_time[app.scr_hensu[3536 + ueki_idx] - KEY_DIR_15] - ts.TotalHours);
			}
			if (ret < 0) {
				ret = 0;
			}
			return ret;
		}
		else if (mode == 1) {
			// 残時間の分（小数）
			if (app.scr_hensu[3530 + ueki_idx] == 3) {
				// こうちょく君は３時間で収穫
				ret = (int)(180 - ts.TotalMinutes) % 60;
			} else {
				ret = (int)(ueki_syuukaku_time[app.scr_hensu[3536 + ueki_idx] - KEY_DIR_15] * 60 - ts.TotalMinutes) % 60;
			}
			if (ret < 0) {
				ret = 0;
			}
			return ret;
		}
		else if (mode == 2) {
			// 残時間の秒（小数）
			if (app.scr_hensu[3530 + ueki_idx] == 3) {
				// こうちょく君は３時間で収穫
				ret = (int)(10800 - ts.TotalSeconds) % 60;
			} else {
				ret = (int)(ueki_syuukaku_time[app.scr_hensu[3536 + ueki_idx] - KEY_DIR_15] * 3600 - ts.TotalSeconds) % 60;
			}
			if (ret < 0) {
				ret = 0;
			}
			return ret;
		}
		return ret;
	}
	//***********************
	// 収穫時間をノートブック再起動用データ保存
	//***********************
	private void syuukaku_time_keep(GameLib app) {
		// Stores the current UTC year, month, day, hour and minute as 2-byte values at sys_save
		// offsets 90 to 98, then writes the save data.
		DateTime dt = DateTime.UtcNow;
		bdat_set(app, app.sys_save, 90, (Int16)dt.Year, 2);
		bdat_set(app, app.sys_save, 92, (Int16)dt.Month, 2);
		bdat_set(app, app.sys_save, 94, (Int16)dt.Day, 2);
		bdat_set(app, app.sys_save, 96, (Int16)dt.Hour, 2);
		bdat_set(app, app.sys_save, 98, (Int16)dt.Minute, 2);
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}
	private void syuukaku_time_err_chk(GameLib app) {
		// A year of 0 means no time has been saved, so the check is skipped. A saved time more
		// than one hour ahead of now is reported with analytics_send_idx(app, 69, 1) and then
		// replaced by the current time.
		if (bdat_get(app, app.sys_save, 90, 2) != 0) {
			// 過去に作られたものはチェック対象とする
			DateTime sav_dt = new DateTime((int)bdat_get(app, app.sys_save, 90, 2),
				(int)bdat_get(app, app.sys_save, 92, 2),
				(int)bdat_get(app, app.sys_save, 94, 2),
				(int)bdat_get(app, app.sys_save, 96, 2),
				(int)bdat_get(app, app.sys_save, 98, 2),
				0);
			DateTime dt = DateTime.UtcNow;
			TimeSpan ts = dt - sav_dt;
			if (ts.TotalHours < -1) {
				// 未来の戦歴になっているものはエラー!?
				analytics_send_idx(app, 69, 1);
				syuukaku_time_keep(app);
			}
		}
	}

	/// <summary>
	/// 基数2の対数を求める
	/// </summary>
	/// <param name="dat">Dat.</param>
	private int math_log(int dat) {
		// Halves dat until it drops to 1 or below, giving the base-2 logarithm rounded down.
		// Example: 10 becomes 5, 2, 1, so the result is 3. Values of 1 or less give 0.
		int ans = 0;
		while (dat > 1) {
			dat /= 2;
			ans++;
		}

		return ans;
	}

	//　IAP
	private bool isCracked()
	{
		// Always returns false.
		return false;
	}

	
	/// <summary>
	/// マップで描画するイメージを指定位置に表示
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="idx">Index.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="ofsx">Ofsx.</param>
	/// <param name="ofsy">Ofsy.</param>
	/// <param name="szx">Szx.</param>
	/// <param name="szy">Szy.</param>
	private void drawImageMap(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy) {
		// Skips tiles that fall outside the view; while zoomed, the view is widened by half a
		// screen. The tile's source position is taken from idx on a grid of 60-pixel cells
		// map_haba wide. Example: map_haba 10 and idx 23 give (180, 120). It also skips drawing
		// when the image slot holds -1.
		int ii, jj, hsx, fld_x, fld_y, set_img;
		int ax = -(screen_ofx);
		int ay = -(screen_ofy);
		int bmy = app.scr_put_dot_size_y;
		if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
			ax = -(screen_ofx) - (screen_width/2);
			ay = -(screen_ofy) - (screen_height/2);
			bmy = app.scr_put_dot_size_y + (screen_height/2);
		}
		if (idx < 0 || x + szx < ax || y + szy < ay || y >= bmy) {
			// 描画先がVIEW画面外
			return;
		}
		ii = jj = 0;
		hsx = app.map_haba;
		fld_y = idx;
		set_img = KEY_DIR_ANA_ALL;
		fld_x = ii + ((fld_y % hsx) * 60);
		fld_y = jj + ((fld_y / hsx) * 60);
		if (shared_data.all_img[set_img] != -1) {
			shared_data.map_write_texture = (shared_data.all_img[set_img] & 32767);
			spr_req_font_set(shared_data.map_write_texture | 0x8000);
			drawAtPointMapBuff_Write((int)shared_data.map_write_texture, x, y, (fld_x + ofsx), (fld_y + ofsy), szx, szy, 1);
		}
	}
	private void drawImageMapSml(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy) {
		// Clips against the unzoomed view only, and draws the tile scaled down by mini_map_zoom.
		// Example: a 60-pixel tile with zoom 4 is drawn at 15 pixels.
		if (idx < 0 || x + szx < -(screen_ofx) || y + szy < -(screen_ofy) || y >= app.scr_put_dot_size_y) {
			// 描画先がVIEW画面外
			return;
		}
		int ii, jj, hsx, fld_x, fld_y, set_img;
		fld_y = idx;
		ii = jj = 0;
		hsx = app.map_haba;
		set_img = KEY_DIR_ANA_ALL;
		fld_x = ii + ((fld_y % hsx) * 60);
		fld_y = jj + ((fld_y / hsx) * 60);
		shared_data.map_write_texture = (shared_data.all_img[set_img] & 32767);
		spr_req_font_set(shared_data.map_write_texture | 0x8000);
		drawAtPointMapBuff_WriteScale((int)shared_data.map_write_texture, x, y, (fld_x + ofsx), (fld_y + ofsy), szx, szy,
									  szx / app.mini_map_zoom,szy / app.mini_map_zoom, 1);
	}
	/// <summary>
	/// マップで描画するイメージを指定位置に表示
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="idx">Index.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="ofsx">Ofsx.</param>
	/// <param name="ofsy">Ofsy.</param>
	/// <param name="szx">Szx.</param>
	/// <param name="szy">Szy.</param>
	private void drawImageMapUP(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy) {
		// Uses the same tile grid as drawImageMap but takes its source from image
		// KEY_DIR_ANA_ALL2, drawn through SprReq at 100 percent scale.
		int ii, jj, hsx, hsy, fld_x, fld_y, set_img;
		int ax = -(screen_ofx);
		int ay = -(screen_ofy);
		int bmy = app.scr_put_dot_size_y;
		if (layer_zoom[1] != 1.0f || zoom_normal_flg != 0) {
			ax = -(screen_ofx) - (screen_width/2);
			ay = -(screen_ofy) - (screen_height/2);
			bmy = app.scr_put_dot_size_y + (screen_height/2);
		}
		if (idx < 0 || x + szx < ax || y + szy < ay || y >= bmy) {
			// 描画先がVIEW画面外
			return;
		}
		jj = ii = 0;
		hsy = hsx = app.map_haba;
		fld_y = idx;
		set_img = KEY_DIR_ANA_ALL2;
		fld_x = ii + ((fld_y % hsx) * 60);
		fld_y = jj + ((fld_y / hsx) * 60);
		SprReq(shared_data.all_img[set_img], x, y, (fld_x + ofsx), (fld_y + ofsy), szx, szy, 0, 0, 100, 100, 0, y, 0);
	}
	/// <summary>
	/// 指定パターンをズーム付きで描画する
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="ptn">Ptn.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="zoom">Zoom.</param>
	private void draw_ptn_zoom(GameLib app, int ptn, int x, int y, int zoom) {
		// Draws the pattern with the image recorded for it in all_idx.
		draw_ptn_sub(app, ptn, x, y, app.all_idx[ptn], zoom);
	}
	/// <summary>
	/// 指定パターンをズーム付きで描画する
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="ptn">Ptn.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="img">Image.</param>
	/// <param name="zoom">Zoom.</param>
	private void draw_ptn_sub(GameLib app, int ptn, int x, int y, int img, int zoom) {
		// Each pattern has four all_ptn values. They are divided by zoom / 100 (integer division),
		// and zoom is also passed to SprReq as the scale. Example: zoom 200 halves the values.
		if (shared_data.all_img[img] != -1) {
			int pp = ptn * 4;
			int x1, y1, x2, y2;
			int zm = zoom / 100;
			x1 = app.all_ptn[pp + 0] / zm;
			y1 = app.all_ptn[pp + 1] / zm;
			x2 = app.all_ptn[pp + 2] / zm;
			y2 = app.all_ptn[pp + 3] / zm;
			SprReq(shared_data.all_img[img], x, y, x1, y1, x2, y2, 0, 0, zoom, zoom, 0, -1, 0);
		}
	}

	/// <summary>
	/// キャラクターパターンの横の長さを取得
	/// </summary>
	/// <returns>The chr ptn width.</returns>
	/// <param name="app">App.</param>
	/// <param name="pat">Pat.</param>
	private int get_chr_ptn_width(GameLib app, int pat) {
		int rr = pat * 4;
		// The width is stored halved in one byte. Example: a stored byte of 24 gives a width of
		// 48.
		int ans = (chr_ptn[rr + 2] & 0xff) * 2;
		return ans;
	}
	/// <summary>
	/// キャラクターパターンの縦の長さを取得
	/// </summary>
	/// <returns>The chr ptn height.</returns>
	/// <param name="app">App.</param>
	/// <param name="pat">Pat.</param>
	private int get_chr_ptn_height(GameLib app, int pat) {
		int rr = pat * 4;
		int ans = (chr_ptn[rr + 3] & 0xff) * 2;
		return ans;
	}


	/// <summary>
	/// マップ番号、プレイヤー番号から該当のＩＮＤＥＸを取得
	/// </summary>
	/// <returns> ＩＮＤＥＸ </returns>
	/// <param name="map_no">マップ番号</param>
	/// <param name="pla_no">プラレイヤー番号</param>
	private int gctrl_map_idx_get(GameLib app, int map_no, int pla_no) {
		// Adds up the place counts of all earlier maps, stopping at KEY_DIR_27 maps, then adds
		// pla_no. With 4 places per map, map 2 place 1 gives 4 + 4 + 1 = 9.
		int ii;
		int ans = 0;
		for (ii = 0; ii < map_no; ii++) {
			if (ii >= KEY_DIR_27) {
				break;
			}
			ans += map_pla_cnt_tbl[ii];
		}
		ans += pla_no;
		return ans;
	}
	/// <summary>
	/// マップ番号、プレイヤー番号用の移動停止データ領域を取得
	/// 現在は「map_pla_cnt_tbl」で２つ用意されているのでそのまま使用
	/// </summary>
	/// <param name="map_no">マップ番号</param>
	/// <param name="pla_no">プラレイヤー番号</param>
	private void gctrl_map_stop_get(GameLib app, int map_no, int pla_no) {
		int ii, jj;
		// Reads record type 3. The first byte is the region count, followed by four 2-byte values
		// per region (x1, y1, x2, y2) in tiles, which are multiplied by 60 to get pixels. Regions
		// are parsed only when the count is at most KEY_DIR_ANA_ALL. scr_stop_idx of -1 means no
		// region has been selected yet.
		int len = map_data_read(app, 3, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		app.map_stop_no = (sbyte)pla_no;
		app.scr_stop_cnt = 0;
		if (len > 0) {
			app.scr_stop_cnt = app.any_buff[0];
			if (app.scr_stop_cnt <= KEY_DIR_ANA_ALL) {
				int ix = 1;
				for (ii = 0; ii < app.scr_stop_cnt; ii++) {
					for (jj = 0; jj < 4; jj++) {
						app.scr_stop[ii][jj] = (short)bdat_get(app, app.any_buff, ix, 2);
						app.scr_stop[ii][jj] *= 60;
						ix += 2;
					}
				}
			}
		}
		app.scr_stop_idx = -1;
	}
	/// <summary>
	/// マップの移動制限用番号セット
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private void gctrl_map_stop_set_sub(GameLib app, short x, short y) {
		int ii;

		// Picks the first region whose half-open rectangle contains the point, and stays at 0 when
		// none does.
		app.scr_stop_idx = 0;
		for (ii = 0; ii < app.scr_stop_cnt; ii++) {
			if (x >= app.scr_stop[ii][0] && x < app.scr_stop[ii][2] && y >= app.scr_stop[ii][1] && y < app.scr_stop[ii][3]) {
				app.scr_stop_idx = ii;
				break;
			}
		}
	}
	/// <summary>
	/// マップの移動制限用番号セット
	/// </summary>
	/// <param name="app">App.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private void gctrl_map_stop_set(GameLib app, short x, short y) {
		int ii;

		// Also copies the matching region's corners into the scroll limits. When no region
		// matches, the limits span the whole map in pixels, and scr_stop_idx stays 0.
		app.scr_stop_idx = 0;
		for (ii = 0; ii < app.scr_stop_cnt; ii++) {
			if (x >= app.scr_stop[ii][0] && x < app.scr_stop[ii][2] && y >= app.scr_stop[ii][1] && y < app.scr_stop[ii][3]) {
				app.scr_stop_idx = ii;
				app.scr_min_x = (int)app.scr_stop[ii][0];
				app.scr_min_y = (int)app.scr_stop[ii][1];
				app.scr_max_x = (int)app.scr_stop[ii][2];
				app.scr_max_y = (int)app.scr_stop[ii][3];
				break;
			}
		}
		if (ii >= app.scr_stop_cnt) {
			app.scr_min_x = app.scr_min_y = 0;
			app.scr_max_x = app.map_size_x * 60;
			app.scr_max_y = app.map_size_y * 60;
		}
	}


	/// <summary>
	/// マップ番号、プレイヤー番号用のワープデータ領域を取得
	/// 現在は「map_pla_cnt_tbl」で１つ用意されているのでそのまま使用
	/// </summary>
	/// <param name="map_no">マップ番号</param>
	/// <param name="pla_no">プラレイヤー番号</param>
	private void gctrl_map_worp_get(GameLib app, int map_no, int pla_no) {
		int ii, jj;
		// Reads record type 4: a count byte, then 11 bytes per warp, each placed in map_worp at
		// the index that worp_data_get_tbl gives. A negative table entry skips that byte but still
		// moves ix forward. Warps are parsed only when the count is at most 102.
		int len = map_data_read(app, 4, gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
		app.map_worp_make_flg = 0;
		app.map_worp_cnt = 0;
		if (len > 0) {
			app.map_worp_cnt = app.any_buff[0];
			if (app.map_worp_cnt <= 102) {
				int ix = 1;
				for (ii = 0; ii < app.map_worp_cnt; ii++) {
					for (jj = 0; jj < 11; jj++) {
						int ary_idx = worp_data_get_tbl[jj];
						if (ary_idx >= 0) {
							app.map_worp[ii][ary_idx] = app.any_buff[ix];
							ary_idx++;
						}
						ix++;
					}
				}
			}
		}
	}
}
