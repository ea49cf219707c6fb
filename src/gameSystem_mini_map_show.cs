/*
 * Draws the map preview and its markers, the floor-and-district banner, and the ship disembark
 * button, and keeps several small map tables and lookups. game_map_show_init must run before
 * game_map_show: it picks either the PNG preview or the tile-drawn preview, and sets the zoom and
 * cell counts that game_map_show divides by. The player marker and the blinking object marker are
 * placed by scaling map coordinates to preview pixels. Menus sit on a stack of at most eight
 * levels, each holding ctrl, draw and return delegates, and delegate_idx counts the filled levels.
 * The rest covers pause and shop control, chip animation lookup, hit groups, shifting route
 * targets and drawing change amounts.
 */
using System ;

//
//  コモンスクリーンパーツ処理共通関数郡
//

public partial class gameSystem {
    /// <summary>
    /// Number of filled menu levels, which is also the next free slot in menu_func_tbl. add_menu
    /// raises it and kill_menu lowers it.
    /// </summary>
    private int delegate_idx;
    /// <summary>
    /// Refers to the array filled by file_cash_set, not a copy, so later writes to that shared work
    /// buffer also change the cached bytes.
    /// </summary>
    private sbyte[] file_cash_buff;
    /// <summary>
    /// Bottom edge of the floor banner, set by map_floor_num_draw as its top plus its 40-pixel
    /// height.
    /// </summary>
    private int map_name_pos_y;
    /* scr_flg の番号: 37 乗り物の種類、219 メニュー禁止 */
    enum scr_flg { SHIP_RID = 37, MNU_FLG = 219 }
    /* scr_flg[SHIP_RID] の値 */
    enum ride_number { RID_SHIP = 1, RID_AIR = 2, RID_RKA = 5 }
    /* 降りるボタンの文字パターン番号 */
    enum str_tbl { e_system_man245_idx = 245, e_system_man247_idx = 247 }
    public int[] file_cash_buff_size = new int[1];	/* キャッシュは 0 番だけ */
    /* メニューの重ね数 8 段; 各段 ctrl, draw, ret */
    private Delegate[][] menu_func_tbl = { new Delegate[3], new Delegate[3], new Delegate[3], new Delegate[3], new Delegate[3], new Delegate[3], new Delegate[3], new Delegate[3] };
    /* マップ画像のグループ; 各マップの画像が 1 グループ (行番号 = マップ番号) */
    private string[][] map_png_name_tbl = map_png_name_make(MAP_NUM_MAX);
    /* 行 (マップ番号>>2) 0-63、列 0-3 階数 (0 は表示なし)、列 9 地区名 */
    private short[][] map_floor_num_tbl = fill_rows(64, new short[10]);
    /// <summary>
    /// Searched until a row whose first column is -1. With only the end row present,
    /// map_floor_num_get finds no entry and the type stays 0.
    /// </summary>
    private short[][] map_floor_num_sp_tbl = { new short[]{ -1, 0, 0 } };	/* マップ番号, タイプ, データ番号 */
    /// <summary>
    /// Indexed by data number, then by the entry that map_floor_num_sp_get selects. Each inner list
    /// is counted up to the first entry whose floor is 99.
    /// </summary>
    private short[][][] map_floor_num_sp_data = { new short[][]{ new short[]{ 99, 0 } } };	/* 階数, 地区名; 99 で終端 */
    /// <summary>
    /// With only the -1 end row, home_map_idx_get returns -1 for every map, so home_map_set never
    /// stores anything.
    /// </summary>
    private short[][] home_map_pos_tbl = { new short[]{ -1 } };	/* マップ番号; -1 で終端 */

    //
    //  小地図表示処理
    //

    //// ミニ地図描画
    private void mini_map_png_draw(GameLib app) {
        int wx, wy;

        // Centres the PNG on screen; for example, a 960-wide screen and a 600-wide image give wx =
        // 180.
        wx = (screen_width - app.mini_map_png_w) / 2;
        wy = (screen_height - app.mini_map_png_h) / 2;

        //// 地図基本描画
        SprReq(shared_data.all_img[1], wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);

        //// 自キャラ位置描画
        mini_map_pos_draw(app, wx, wy);

        //// 枠描画
        mini_map_waku_draw(app, wx, wy, app.mini_map_png_w, app.mini_map_png_h);
    }

    /// <summary>
    /// Must run before game_map_show, which divides by mini_map_zoom. In PNG mode it returns early
    /// and leaves the zoom and cell counts unchanged.
    /// </summary>
    private void game_map_show_init(GameLib app) {
        //// ミニ地図描画情報リセット
        mini_map_png_set(app, app.mapNum);

        //// リモコン音表示位置
        mini_map_obj_pos_set(app, app.scr_hensu[3708], app.scr_hensu[3709], app.scr_hensu[3710]);

        //
        //  オブジェ地図描画パラメータもろもろ設定
        //

        //   ゲーム側 データが無いマップの処理
        if (app.mini_map_png_act != 0) {
            return;
        }

        int a = 0, b = 0;

        // Map extent in cells, using 60 coordinate units per cell, the same divisor that
        // map_ptn_no_get uses.
        a = (app.scr_max_x - app.scr_min_x) / 60;
        b = (app.scr_max_y - app.scr_min_y) / 60;

        //   ズームは基本3倍
        int work_zoom = 3;
        // Number of cells the tile preview shows on each axis at the base zoom.
        int work_mini = 20;

        //   一定マップ以上になるとプレビュー枠から大きくはみ出すので描画倍率を編集
        if ((a > work_mini) || (b > work_mini)) {
            // Doubling both keeps the preview the same size: a map 25 cells wide gives a = 25 >
            // 20, so zoom 6 and 40 cells; a 20-cell map keeps zoom 3 and 20 cells.
            work_zoom *= 2;
            work_mini *= 2;
        }

        app.mini_map_zoom = (short)work_zoom;
        app.mini_map_put_w = app.mini_map_put_h = (short)work_mini;
    }

    //// 小地図 背景描画
    private void game_map_show(GameLib app) {
        int a, b, c, d, wmax_x, wmax_y;
        int e = app.mini_map_put_w;
        int f = app.mini_map_put_h;

        //   小地図基準位置情報
        shared_data.sys_2d_ofs_x = 0;
        // Both offsets are zeroed on every frame, before either drawing path runs.
        shared_data.sys_2d_ofs_y = 0;

        //   png表示モード
        if (app.mini_map_png_act != 0) {
            mini_map_png_draw(app);
            return;
        }

        //   ゲーム描画手法等 地図定数
        wmax_x = e * 10 * 6 / app.mini_map_zoom;
        // Pixel size of the preview: 20 cells × 60 / 3 = 400, and 40 × 60 / 6 = 400, so the frame
        // stays 400 pixels square after the zoom is doubled.
        wmax_y = f * 10 * 6 / app.mini_map_zoom;

        //   実際の描画位置
        a = (960 - wmax_x) / 2;
        // Centred in a fixed 960×640 area rather than in screen_width and screen_height: (960 −
        // 400) / 2 = 280 and (640 − 400) / 2 = 120.
        b = (640 - wmax_y) / 2;

        //   小地図映し出し
        mini_map_write(app, a, b, e, f);

        //   枠 (黒・白)
        mini_map_waku_draw(app, a, b, wmax_x, wmax_y);
    }

    /// <summary>
    /// Places the object marker relative to the PNG preview. mini_map_obj_act is cleared first, so
    /// every early return leaves the marker hidden.
    /// </summary>
    private void mini_map_obj_pos_set(GameLib app, int mapNum, int mx, int my) {

        app.mini_map_obj_act = 0;

        if ((mx == 0) && (my == 0)) {
            // A position of (0, 0) is treated as "no object".
            return;
        }

        //   マップ情報の取得できない地区の音は無視
        if (app.scr_flg[(int)scr_flg.SHIP_RID] == 0) {
            // The marker is only placed while the ride flag in slot SHIP_RID is nonzero.
            return;
        }

        //   データの中からマップ番号にヒットするマップデータを探す
        for (int i = 0; mini_map_png_data_tbl[i][0] != -1; i++) {
            //   マップ番号を検索
            if (mini_map_png_data_tbl[i][0] != mapNum) {
                continue;
            }

            // mini_map_png_data_tbl must end with a row whose first column is -1. Its columns are
            // the map number, an index into mini_map_png_size_tbl, and the x and y offsets of the
            // map in the PNG. Only the first matching row is used.
            int map_w, map_h, dwx, dwy;
            int pwx, pwy;
            int zoom = mini_map_png_size_tbl[mini_map_png_data_tbl[i][1]];
            pwx = mini_map_png_data_tbl[i][2];
            pwy = mini_map_png_data_tbl[i][3];
            map_w = app.map_size_x * 10 * 6;
            map_h = app.map_size_y * 10 * 6;
            // Reduces to mx × zoom / map_size_x; for example, mx = 120, zoom = 100 and map_size_x
            // = 40 give 120 × 60 × 100 / 2400 = 300.
            dwx = mx * 10 * 6 * zoom / map_w;
            dwy = my * 10 * 6 * zoom / map_h;
            app.mini_map_obj_px = (short)(pwx + dwx);
            app.mini_map_obj_py = (short)(pwy + dwy);
            app.mini_map_obj_act = 1;

            //   ヒットしたら終了
            break;
        }
    }

    //// 自キャラ位置描画
    private void mini_map_pos_draw(GameLib app, int wx, int wy) {
        int dx, dy, size, prev_fill_tex, o;

        int map_w, map_h;
        int wtx, wty;

        prev_fill_tex = shared_data.fill_tex_no;

        map_w = app.map_size_x * 10 * 6;
        map_h = app.map_size_y * 10 * 6;

        // Player position in PNG pixels: gchr_x × png_siz / (map_size_x × 60). For example, 600 ×
        // 240 / 1200 = 120.
        wtx = app.gchr_x[app.v2_scr_chr] * app.mini_map_png_siz / map_w;
        wty = app.gchr_y[app.v2_scr_chr] * app.mini_map_png_siz / map_h;

        dx = wx + wtx + app.mini_map_png_px;
        dy = wy + wty + app.mini_map_png_py;

        //   描画テクスチャNoを一時的にオールクリア
        if (((app.sysTim >> 2) & 1) != 0) {
            // Bit 2 of sysTim flips every 4 ticks, so the marker alternates between the two
            // colours over an 8-tick cycle.
            shared_data.fill_tex_no = -1;
            __setColor(app, 0xff19e7);
        } else{
            __setColor(app, 0);
            shared_data.fill_tex_no = -1;
        }

        // One cell's width in PNG pixels (png_siz / map_size_x). The same value is used for
        // height, because map_w is the divisor for both.
        size = 10 * 6 * app.mini_map_png_siz / map_w;

        //   小さすぎたら描画サイズを見やすく調整
        if (size < 8) {
            // Enlarges tiny markers to 8 pixels and shifts them up and left by half the growth, so
            // they stay centred; for example, size 6 gives o = 1.
            o = (8 - size) / 2;
            dx -= o;
            dy -= o;
            size = 8;
        }

        _fillRect(dx, dy, size, size);

        __setColor(app, 0);

        shared_data.fill_tex_no = prev_fill_tex;

        //   リモコンを使えたなら、一緒に表示
        if (app.mini_map_obj_act != 0) {
            dx = wx + app.mini_map_obj_px;
            dy = wy + app.mini_map_obj_py;
            mini_map_obj_pos_draw(app, dx, dy, size);
        }
    }

    /// <summary>
    /// Draws three nested squares, each inset by o from the one before. The colour row changes
    /// every 4 ticks and cycles through 4 rows, so the pattern repeats every 16 ticks.
    /// </summary>
    private void mini_map_obj_pos_draw(GameLib app, int wx, int wy, int ww) {
        int[][] col = {
            new int[] { 0xff0000, 0xffffff, 0xff8181 },
            new int[] { 0xff8181, 0xff8181, 0xffffff },
            new int[] { 0xffffff, 0xff0000, 0xff8181 },
            new int[] { 0xff8181, 0xff8181, 0xff0000 }
        };

        int i = (app.sysTim >> 2) % 4;
        int o;

        // The inset is a sixth of the width, at least 1: ww = 30 gives squares 30, 20 and 10; ww =
        // 8 gives 8, 6 and 4.
        if ((o = ww / 3 / 2) <= 0) {
            o = 1;
        }

        __setColor(app, col[i][0]);

        _fillRect(wx, wy, ww, ww);

        for (int k = 0; k < 2; k++) {
            wx += o;
            wy += o;
            ww -= o * 2;

            if (ww <= 0) {
                ww = 1;
            }

            __setColor(app, col[i][k + 1]);

            _fillRect(wx, wy, ww, ww);
        }
    }

    /// <summary>
    /// Draws rings around a rectangle. Each col row gives a thickness and a colour, and the list
    /// ends at -1.
    /// </summary>
    private void mini_map_waku_draw(GameLib app, int x, int y, int w, int h) {
        int[][] col = {
            new int[] { 2, 0x808080 }, new int[] { 2, 0xffffff }, new int[] { -1 }
        };

        // Each pass grows the rectangle outward by k and draws four strips of thickness k, so the
        // white ring lies outside the grey one. For example, x = 100 and w = 400 become 98 and
        // 404, then 96 and 408.
        for (int i = 0; col[i][0] != -1; i++) {
            int k = col[i][0];
            x -= k;
            y -= k;
            w += k * 2;
            h += k * 2;
            __setColor(app, col[i][1]);
            _fillRect(x, y, w, k);
            _fillRect(x, y, k, h);
            _fillRect(x, y + h - k, w, k);
            _fillRect(x + w - k, y, k, h);
        }

        return;
    }

    //
    //  戻りチェック中描画
    //

    //// メニュー初期化
    private void scr_go_pause_init(GameLib app) {
        // Mode 0 means no pause work, so scr_go_pause_ctrl does nothing.
        scr_go_pause_req(app, 0);
    }

    //// 画面要求フラグ
    private void scr_go_pause_req(GameLib app, int mode) {
        // Mode 2 only raises the kill flag and keeps the current mode, so the running mode sees
        // the flag on its next ctrl call and shuts itself down.
        if (mode == 2) {
            app.scr_go_pause_kill = 1;
            return;
        }

        app.scr_go_pause_mode = (short)mode;
        app.scr_go_pause_kill = 0;
    }

    //// コントロール
    private void scr_go_pause_ctrl(GameLib app) {
        // Only mode 1, the shop, has work to do; any other mode is ignored.
        switch (app.scr_go_pause_mode) {
            case 1:
                scr_go_pause_shop_exec(app);
                break;
        }
    }

    //// 戻りチェック中描画 商店メニュー
    private void scr_go_pause_shop_exec(GameLib app) {
        // On kill, the shop index in scr_hensu[303] is cleared, the mode returns to 0 and both
        // key-change flags are reset, all before any shop work runs.
        if (app.scr_go_pause_kill != 0) {
            app.scr_hensu[303] = 0;
            scr_go_pause_init(app);
            app.chg_key_flg = app.chg_key_flgw = 0;
            return;
        }

        // Set again on every frame while the shop mode runs.
        app.sftKeyChg = 3;

        select_shop_item(app, app.scr_hensu[303]);

        // If scr_hensu[303] reads 0 after select_shop_item returns, the mode ends.
        if (app.scr_hensu[303] == 0) {
            scr_go_pause_init(app);
        }
    }

    //
    //  マップ上の階数案内
    //

    //// マップ上の階数案内
    private void map_floor_num_get(GameLib app, int mapNum) {
        // The map number is split so that the low 2 bits pick column 0–3 and bits 2–7 pick row
        // 0–63. For example, map 13 gives row 3, column 1, and the district name comes from column
        // 9 of the same row.
        int i, b, c;

        c = mapNum & 3;
        b = (mapNum >> 2) & 63;

        app.map_floor_num_flo = map_floor_num_tbl[b][c];
        app.map_floor_num_nam = map_floor_num_tbl[b][9];

        // Type and data index default to 0 and change only if the special table lists this exact
        // map number.
        app.map_floor_num_typ = app.map_floor_num_idx = 0;

        for (i = 0; map_floor_num_sp_tbl[i][0] != -1; i++) {
            //   マップ番号がヒットした時情報を書き換える
            if (map_floor_num_sp_tbl[i][0] != mapNum) {
                continue;
            }

            app.map_floor_num_typ = map_floor_num_sp_tbl[i][1];
            app.map_floor_num_idx = map_floor_num_sp_tbl[i][2];
            break;
        }
    }

    //// マップ上の階数案内 地区別編集
    private void map_floor_num_sp_get(GameLib app) {
        // Overrides the floor and district for a specially listed map, using either a stop index
        // or the player's height.
        int typ = app.map_floor_num_typ;
        int idx = app.map_floor_num_idx;
        int hidx = -1, mlen = 0;
        if ((typ != 0) && (idx >= 0)) {
            // mlen counts the entries before the 99 terminator. It stays 0 for type 0, so nothing
            // is overridden then.
            for (mlen = 0; map_floor_num_sp_data[idx][mlen][0] != 99; mlen++) {
            }
        }

        switch (typ) {
            case    1:
                hidx = app.scr_stop_idx;
                break;
                    
            case    2:
                // The player's height value is read at the slot chosen by the low 2 bits of the
                // facing direction.
                hidx = app.gchr_height[app.plyIdx][app.gchr_muki[app.plyIdx] & 3];
                break;
        }
            
        // Only an index inside the counted entries overrides the values that map_floor_num_get
        // set; type 0 leaves hidx at -1.
        if ((hidx >= 0) && (hidx < mlen)) {
            app.map_floor_num_flo = map_floor_num_sp_data[idx][hidx][0];
            app.map_floor_num_nam = map_floor_num_sp_data[idx][hidx][1];
        }
    }

    //// マップ上の階数案内 描画
    private void map_floor_num_draw(GameLib app) {
        int f = 1;

        //   階数が未設定ならリターン
        if ((app.map_floor_num_flo == 0)
            || (app.scr_msg_wait == 3)
            || Scr_lock_chk(app)
            || (app.scr_flg[(int)scr_flg.MNU_FLG] != 0)) {
            // The banner is hidden when the floor is 0, when scr_msg_wait is 3, when the screen is
            // locked, or when the menu-block flag is set.
            f = 0;
        }

        if (f <= 0) {
            return;
        }

        //   描画する場所の地区名の取得
        int px = app.map_floor_num_flo;
        int py = app.map_floor_num_nam;

        string name_str;

        // py indexes map_str or e_map_str, depending on the language setting.
        if (japan) {
            name_str = map_str[py];
        } else {
            name_str = e_map_str[py];
        }
        // Floor 3 gives "name : 3F" and floor -2 gives "name : B2F". Floor 0 never reaches this
        // point.
        if (px > 0) {
            name_str += " : " + px + "F";
        } else {
            px *= -1;
            name_str += " : B" + px + "F";
        }

        shared_data.sys_2d_ofs_x = 0;
        shared_data.sys_2d_ofs_y = 0;

        //   表示座標等の計算
        int ww = get_str_width(name_str) + 16 * 2;
        int wh = 40;
        int wx = (screen_width - ww) / 2;
        // The banner's vertical position follows cock_draw_alpha, offset by 100.
        int wy = app.cock_draw_alpha - 100;
        map_name_pos_y = wy + wh;

        //   枠描画
        fillRectRGB(wx, wy, ww, wh, (0x80 << 24) + 0x202020, -1, 1);
        // Background with 0x80 in the alpha byte. Two 160×50 pieces from sys_tex_font[2] follow:
        // the left one from source row 0 and the right one from source y 50, each centred on a
        // side edge of the banner.
        int dxx = 0, dyy = 0, hw = 160, hh = 50;
        SprReqSub(shared_data.sys_tex_font[2], wx - hw / 2, wy, dxx, dyy, hw, hh, 0, 0, 100, 100, 0, -1, 0, 100, 100);
        dyy = hh;
        SprReqSub(shared_data.sys_tex_font[2], wx + ww - hw / 2, wy, dxx, dyy, hw, hh, 0, 0, 100, 100, 0, -1, 0, 100, 100);

        //   描画
        __setColor(app, 0xffffff);
        // The string is drawn at the banner's horizontal centre, 4 pixels below its top.
        drawString_sub(app, name_str, wx + ww / 2, wy + 4, 1);
    }

    //
    //  家ワープ処理
    //

    private void home_map_set(GameLib app, int mapNum) {
        if (app.scr_flg[1660] != 0) {
            return;
        }
        if (home_map_idx_get(app, mapNum) == -1) {
            return;
        }
        app.scr_hensu[3707] = (short)mapNum;
    }

    /// <summary>
    /// Linear search that returns the first matching row index, or -1 if none matches.
    /// </summary>
    private int home_map_idx_get(GameLib app, int mapNum) {
        int i, ret = -1;

        for (i = 0; home_map_pos_tbl[i][0] != -1; i++) {
            int cmp = home_map_pos_tbl[i][0];
            if (cmp == mapNum) {
                ret = i;
                break;
            }
        }

        return ret;
    }

    //
    //  ゲームコントローラ設定初期化 並び配管
    //

    //// 初期化
    private void gctrl_mem_init(GameLib app) {
        // Allocates the inner rows of jagged arrays on app. The outer arrays must already hold at
        // least these many rows, and calling this again discards earlier contents.
        int i;

        for (i = 0; i < 180; i++) {
            app.gchr_height[i] = new sbyte[4];
        }

        for (i = 0; i < 12; i++) {
            app.ply_pos_buf[i] = new short[2];
        }

        // Four 256×256 map grids; map_ptn_no_get reads map_data_put[p][q] with cell indices inside
        // these bounds.
        for (i = 0; i < 256; i++) {
            app.map_data[i] = new int[256];
            app.map_data_put[i] = new int[256];
            app.map_atr_cnt[i] = new sbyte[256];
            app.map_dat_height[i] = new sbyte[256];
        }

        for (i = 0; i < 8; i++) {
            spc_key_buff[i] = new long[6];
        }

        for (i = 0; i < 2; i++) {
            app.hako_nose_chr[i] = new sbyte[9];
        }
    }

    //
    //  ファイルキャッシング
    //

    private int file_cash_set(string fname) {
        int read_size, ret_idx;
        sbyte[] cash_wk = Glb.Wk.game_system.gameLibWork.any_buff;
        // Reads at most 512 × 1024 bytes into the shared work buffer.
        read_size = file_read(fname, cash_wk, 0 , 512 * 1024);

        ret_idx = -1;

        // A read of zero or less returns -1 and leaves the earlier cache fields as they were.
        // Otherwise the file goes into slot 0, the only slot.
        if (read_size > 0) {
            ret_idx = 0;
            file_cash_buff = cash_wk;
            file_cash_buff_size[ret_idx] = read_size;
        }

        return ret_idx;
    }

    //// ファイル情報を返します
    private sbyte[] file_cash_buff_get(int fidx) {
        sbyte[] ret_buff = file_cash_buff;
        return ret_buff;
    }

    //// キャッシュしたファイル情報のサイズを返します
    private int file_cash_size_get(int fidx) {
        // file_cash_buff_size has length 1, so 0 is the only index that works.
        return file_cash_buff_size[fidx];
    }

    //
    //  マップパーツアニメーション
    //

    //// チップ番号を取得
    private int map_ptn_no_get(GameLib app, int x, int y, int layer) {
        // Returns the chip to draw at map position (x, y) on a layer, replaced by an animation
        // frame when one applies.
        int f, a, b, c, d, o, p, q, s, ptn;
        int idx = 9999;

        // Visible range in cells. The upper bounds are exclusive in the test below.
        a = app.scr_min_x / 60;
        c = app.scr_max_x / 60;
        b = app.scr_min_y / 60;
        d = app.scr_max_y / 60;

        f = gctrl_map_png_idx_get(app);

        if ((f >= 0) && (f < map_ani_ofs_tbl.Length) && (map_ani_ofs_tbl[f][layer][0][0] != -1)) {
            // 9999 means "no animation set": the group index must be in range and the layer's
            // first entry must not start with -1.
            idx = f;
        }

        p = x / 60;
        q = y / 60;

        // Positions outside the visible cell range give chip 0.
        if ((q < b) || (q >= d) || (p < a) || (p >= c)) {
            //   画面外の時チップナンバー0に
            s = 0;
        } else {
            if (layer == 0) {
                // Layer 0 uses the low 16 bits of the placed map data. Other layers use the low 8
                // bits of map_ex_data, and -1 passes through unchanged.
                s = app.map_data_put[p][q] & 0xffff;
            } else {
                s = app.map_ex_data[p][q];
                if (s != -1) {
                    s &= 0xff;
                }
            }
        }

        if (idx != 9999) {
            for (f = 0; f < map_ani_ofs_tbl[idx][layer].Length; f++) {
                // Each entry is {chip, wait, frame1, ...}, so wk counts the base chip plus its
                // frames.
                int wk = map_ani_ofs_tbl[idx][layer][f].Length - 2 + 1;
                int nx = map_ani_ofs_tbl[idx][layer][f][0];
                int wt = map_ani_ofs_tbl[idx][layer][f][1];
                if (nx == s) {
                    // For example, entry {5, 8, 6, 7} gives wk = 3. When sysTim is 20, 20 / 8 = 2
                    // and 2 % 3 = 2, which selects element 3 = 7. Ticks 0–7 give o = 0, which
                    // keeps chip 5 and lets the search continue.
                    o = app.sysTim / wt % wk;
                    if (o != 0) {
                        s = map_ani_ofs_tbl[idx][layer][f][2 + o - 1];
                        break;
                    }
                }
            }
        }

        return s;
    }

    //// マップPNGファイルの登録IDを取得
    private int gctrl_map_png_idx_get(GameLib app) {
        int i, k, ret = -1;

        // Finds the group that holds the current map's file name, taken from column 1 of
        // map_atr_file_table at map number scr_hensu[299].
        for (i = 0; i < map_png_name_tbl.Length; i++) {
            for (k = 0; k < map_png_name_tbl[i].Length; k++) {
                if (map_atr_file_table[app.scr_hensu[299]][1] == map_png_name_tbl[i][k]) {
                    ret = i;
                    // Setting i to the length and then breaking exits both loops, so the first
                    // matching group wins. If nothing matches, the result stays -1.
                    i = map_png_name_tbl.Length;
                    break;
                }
            }
        }

        return ret;
    }

    // ship 降りるボタン表示制御じゃー
    private void ship_btn_ctrl_init(GameLib app) {
        app.ship_btn_ctrl_typ = 0;
    }

    private void ship_btn_ctrl(GameLib app, int tid) {
        // Only map numbers 0–2 show a disembark button; anywhere else the type is forced to 0.
        if (app.scr_hensu[299] > 2) {
            if ((app.ship_btn_ctrl_typ != 0)) {
                app.ship_btn_ctrl_typ = 0;
            }
            return;
        }

        // Only the low byte of the ride flag is compared. The type is worked out again on every
        // call, and any other ride value leaves it at 0.
        int f = app.scr_flg[(int)scr_flg.SHIP_RID] & 0xff;

        app.ship_btn_ctrl_typ = 0;

        // When not riding, tid 2 gives type 2 and tid 1 or 3 give type 3. When riding, type 1 is
        // set only if that vehicle's landing check returns nonzero.
        if (f == 0) {
            if (tid == 2) {
                app.ship_btn_ctrl_typ = 2;
            } else if ((tid == 1) || (tid == 3)) {
                app.ship_btn_ctrl_typ = 3;
            }
        } else if (f == (int)ride_number.RID_SHIP) {
            if (ship_oriru_chk(app) != 0) {
                app.ship_btn_ctrl_typ = 1;
            }
        } else if (f == (int)ride_number.RID_AIR) {
            if (airship_oriru_chk(app, 2) != 0) {
                app.ship_btn_ctrl_typ = 1;
            }
        } else if (f == (int)ride_number.RID_RKA) {
            if (rikka_oriru_chk(app, 2) != 0) {
                app.ship_btn_ctrl_typ = 1;
            }
        }

    }
    

    private int select_btn_typ_get(GameLib app) {

        int f = 0;

        // The default is button 1 while scr_play is above 1 and backlogNum is 0; otherwise it is
        // 0.
        if ((app.sys_save[(int)scr_sys.scr_play] > 1) && (app.sys_save[(int)scr_sys.backlogNum] == 0)) {
            f = 1;
        }

        // Ride-specific types replace the default: airship with type 1 gives 5, ship or the
        // RID_RKA ride with type 1 give 7, and no listed ride with type 2 or 3 gives 2 or 6.
        int w = app.scr_flg[(int)scr_flg.SHIP_RID] & 0xff;

        if (w == (int)ride_number.RID_AIR) {
            if (app.ship_btn_ctrl_typ == 1) {
                f = 5;
            }
        } else if (w == (int)ride_number.RID_SHIP) {
            if (app.ship_btn_ctrl_typ == 1) {
                f = 7;
            }
        } else if (w == (int)ride_number.RID_RKA) {
            if (app.ship_btn_ctrl_typ == 1) {
                f = 7;
            }
        } else {
            if (app.ship_btn_ctrl_typ == 2) {
                f = 2;
            } else if (app.ship_btn_ctrl_typ == 3) {
                f = 6;
            }
        }

        return f;
    }

    private void select_btn_draw(GameLib app, int btnTyp, int wx, int wy, int alpha) {
        if (btnTyp == 1) {
            int flip = 0;
            int tex_no;

            // Button 1 switches to the second texture while the select direction bit is held and
            // not_flip_cnt is 0.
            if ((app.not_flip_cnt == 0) && ((app.joy & _KEY_DIR_SELECT) != 0)) {
                flip = 1;
            }

            if (flip > 0) {
                tex_no = shared_data.sys_tex_font[1];
            } else {
                tex_no = shared_data.sys_tex_font[0];
            }

            SprReqSub(tex_no,
                wx, wy,
                -1, -1, -1, -1,
                0, 0, 100, 100, 0, -1, 0,
                alpha, 100);

            return;
        }

        if (btnTyp == 0) {
            return;
        }

        // Buttons 2 and 6 draw pattern 245, buttons 5 and 7 draw pattern 247, and 3 and 4 draw
        // nothing.
        int[] strIdx = {
            -1, -1, (int)str_tbl.e_system_man245_idx, -1, -1, (int)str_tbl.e_system_man247_idx,
            (int)str_tbl.e_system_man245_idx, (int)str_tbl.e_system_man247_idx
        };

        int sidx = strIdx[btnTyp];

        if (sidx == -1) {
            return;
        }

        SprReqSub(shared_data.sys_tex_font[0],
            wx, wy,
            -1, -1, -1, -1,
            0, 0, 100, 100, 0, -1, 0,
            alpha, 100);

        // The label pattern is drawn 8 pixels right of and 36 pixels below the button's corner.
        draw_ptn_sub2(app, sidx, 
            wx + 3 + 5, wy + 7 + 29, 
            100, 100, 0, alpha, 100, 0, 
            0, 0, 0, 0, 0);
    }

    //
    // マップ地形エリア当たり判定
    //  hit の値からグループに属しているか読んでチェック
    //

    public int map_hit_grp_chk(GameLib app, int hit) {

        //  テーブル
        if (hit > app.atrWlk[22]) {
            // Hits above atrWlk[22] are tested against the thresholds atrWlk[8] to atrWlk[19] in
            // order. The first threshold at or above hit whose count is positive gives the group
            // number 0–11, and a group with a zero count is skipped.
            if ((hit <= app.atrWlk[8]) && (app.atrWlkCnt[8] > 0))
                return 0;
            if ((hit <= app.atrWlk[9]) && (app.atrWlkCnt[9] > 0))
                return 1;
            if ((hit <= app.atrWlk[10]) && (app.atrWlkCnt[10] > 0))
                return 2;
            if ((hit <= app.atrWlk[11]) && (app.atrWlkCnt[11] > 0))
                return 3;
            if ((hit <= app.atrWlk[12]) && (app.atrWlkCnt[12] > 0))
                return 4;
            if ((hit <= app.atrWlk[13]) && (app.atrWlkCnt[13] > 0))
                return 5;
            if ((hit <= app.atrWlk[14]) && (app.atrWlkCnt[14] > 0))
                return 6;
            if ((hit <= app.atrWlk[15]) && (app.atrWlkCnt[15] > 0))
                return 7;
            if ((hit <= app.atrWlk[16]) && (app.atrWlkCnt[16] > 0))
                return 8;
            if ((hit <= app.atrWlk[17]) && (app.atrWlkCnt[17] > 0))
                return 9;
            if ((hit <= app.atrWlk[18]) && (app.atrWlkCnt[18] > 0))
                return 10;
            if ((hit <= app.atrWlk[19]) && (app.atrWlkCnt[19] > 0))
                return 11;
        }

        //  処理上どうしようもない
        return -1;

    }

    //// マップ番号を取得
    public int map_num_get(GameLib app) {
        // Slot 299 is the map number that the PNG lookup and the ship button also read.
        return app.scr_hensu[299];
    }

    //// 搭乗しているかどうかを取得
    public int get_ride_num(GameLib app) {
        return app.scr_flg[(int)scr_flg.SHIP_RID];
    }

    //// ルート検索のループ処理
    public void route_search_loop(GameLib app, int flg, int norisiro) {
        // Does nothing when scr_play is 1. Bits 0 and 2 of flg mean left and right, and bits 1 and
        // 3 mean up and down. Left beats right and up beats down.
        if (app.sys_save[(int)scr_sys.scr_play] == 1) {
            return;
        }
        int vx = 0, vy = 0, wx = 0, wy = 0, margin_x, margin_y;
        margin_x = margin_y = 0;
        // For example, a left crossing with norisiro 10 and scr_max_x 1200 shifts x by 1200 − 20 =
        // 1180.
        norisiro *= 2;

        //   左
        if ((flg & (1 << 0)) > 0) {
            margin_x = -norisiro;
            vx = app.scr_max_x;
        }
        //   右
        else if ((flg & (1 << 2)) > 0) {
            margin_x = norisiro;
            vx = -app.scr_max_x;
        }

        //   上
        if ((flg & (1 << 1)) > 0) {
            margin_y = -norisiro;
            vy = app.scr_max_y;
        }
        //   下
        else if ((flg & (1 << 3)) > 0) {
            margin_y = norisiro;
            vy = -app.scr_max_y;
        }

        // Only the x field marks an unset target. Each related pair is shifted only if its own x
        // is not -1, so unset values stay at -1.
        if (app.ply_next_pos_x != -1) {
            app.ply_next_pos_x += (short)(margin_x + vx);
            app.ply_next_pos_y += (short)(margin_y + vy);
            app.ply_next_pos_start_x += (short)(margin_x + vx);
            app.ply_next_pos_start_y += (short)(margin_y + vy);

            if (app.ply_next_pos_disp_x != -1) {
                app.ply_next_pos_disp_x += (short)(margin_x + vx);
                app.ply_next_pos_disp_y += (short)(margin_y + vy);
            }
            if (app.ply_next_pos_old_x != -1) {
                app.ply_next_pos_old_x += (short)(margin_x + vx);
                app.ply_next_pos_old_y += (short)(margin_y + vy);
            }
            if (app.ply_next_hosei_x != -1) {
                app.ply_next_hosei_x += (short)(margin_x + vx);
                app.ply_next_hosei_y += (short)(margin_y + vy);
            }

            int nx, ny;

            Pnt.Point2D adj = new Pnt.Point2D(0, 0);

            //   再シミュレート
            adj = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                app.ply_next_pos_disp_x, app.ply_next_pos_disp_y, app.ply_next_talk_id);

            //   あたり判定ヒットかどうかのフラグだけ0以下で示される
            if (adj.x < 0) {
                // A negative x from next_map_posi_get marks a hit. The sign is flipped to recover
                // the position, the target is cleared, and ply_next_pos_set is called with -2.
                adj.x *= -1;
                adj.y *= -1;

                app.ply_next_pos_x = -1;
                app.ply_next_pos_y = -1;

                //   ヒットしたらキャンセルするコード
                ply_next_pos_set(app, adj.x, adj.y, -2);

                app.ply_next_pos_disp_x = -1;
                app.ply_next_pos_disp_y = -1;

                return;
            }
            //    実際の座標計算はここ
            adj = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

            // When there is no hit, the target is worked out again from the player's current
            // position.
            nx = adj.x;
            ny = adj.y;

            app.ply_next_pos_x = (short)nx;
            app.ply_next_pos_y = (short)ny;
        }

    }

    //
    //  実際のメニュー関係
    //

    //// メニュー関係初期化
    private void menu_init() {
        // Allocates fresh level arrays, while menu_work_init nulls the existing ones. Both reset
        // the stack depth and the three return flags.
        for (int i = 0; i < menu_func_tbl.Length; i++) {
            menu_func_tbl[i] = new Delegate[3];
        }

        delegate_idx = 0;
        menu_ret_snd_cancel_flg = 0;
        menu_ret_cancel_flg = 0;
        menu_ret_req_flg = 0;
    }

    //// メニュー関係ワーク初期化
    private void menu_work_init() {
        for (int i = 0; i < menu_func_tbl.Length; i++) {
            menu_func_tbl[i][0] = null;
            menu_func_tbl[i][1] = null;
            menu_func_tbl[i][2] = null;
        }

        delegate_idx = 0;
        menu_ret_snd_cancel_flg = 0;
        menu_ret_cancel_flg = 0;
        menu_ret_req_flg = 0;
    }

    //// メニューを1つ追加する
    private void add_menu(Delegate func_ctrl, Delegate func_draw, Delegate func_ret) {
        // Ignored when all eight levels are full or the top slot already holds a ctrl delegate.
        if ((delegate_idx >= menu_func_tbl.Length) || (menu_func_tbl[delegate_idx][0] != null)) {
            return;
        }

        menu_func_tbl[delegate_idx][0] = func_ctrl;
        menu_func_tbl[delegate_idx][1] = func_draw;
        menu_func_tbl[delegate_idx][2] = func_ret;

        delegate_idx++;

        return;
    }

    //// メニューを1つ解除する
    private void kill_menu() {
        // Clears only the top level and never calls its return delegate.
        if (delegate_idx <= 0) {
            return;
        }

        menu_func_tbl[delegate_idx - 1][0] = null;
        menu_func_tbl[delegate_idx - 1][1] = null;
        menu_func_tbl[delegate_idx - 1][2] = null;

        delegate_idx--;

        return;
    }

    //// 最後に登録されたメニュー処理のみ実行
    private void menu_exec(GameLib app, int idx) {
        // Only the top level runs. menu_func_exec_idx is set before the call so that the called
        // delegate can tell which slot is running.
        if (delegate_idx <= 0) {
            return;
        }

        //   キャンセルフラグメニュー解除時に使う
        menu_func_exec_idx = idx;
        menu_func_tbl[delegate_idx - 1][idx].Invoke(app);

        return;
    }

    //// メニューを全解除
    private void kill_menu_all() {
        // Empties the stack without calling any return delegate.
        while (delegate_idx > 0) {
            kill_menu();
        }
    }

    //// メニューを全て戻す処理
    private void kill_menu_ret_all(GameLib app) {
        while (delegate_idx > 0) {
            // The loop only moves forward if each return delegate removes its own level, for
            // example by calling kill_menu. After that, menu bit 0x10 is cleared, a map redraw is
            // requested and change keys are disabled.
            menu_func_tbl[delegate_idx - 1][2].Invoke(app);
        }
        app.mnuFlg &= ~0x10;
        app.map_rewrite_flg = 1;

        //   チェンジキー無効
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }

    //
    //  パラメータ変化量描画
    //

    //// 下に 数値 を上下に分けて描画
    private void para_num_draw(GameLib app, int val, int old_val, int x, int y, int size) {
        // Type 1 marks a decrease and type 2 an increase, and either way the size of the change is
        // drawn. For example, val 30 and old 45 give type 1 and 15. When the values are equal,
        // type 0 draws val itself.
        int type = 0;
        if ((val - old_val) < 0) {
            type = 1;
            val = old_val - val;
        } else if ((val - old_val) > 0) {
            type = 2;
            val -= old_val;
        }
        draw_kazu_img(app, val, 1, x, y, type, size);
    }

    /// <summary>
    /// Draws the size of the change the same way as para_num_draw. When the values are equal, val
    /// is drawn unchanged.
    /// </summary>
    private void para_num_str_draw(GameLib app, int val, int old_val, int x, int y, int size, int mode, int ofx) {
        int col = 0xffffff;
        if ((val - old_val) < 0) {
            col = 0xff0000;
            val = old_val - val;
        } else if ((val - old_val) > 0) {
            col = 0x00ff;
            val -= old_val;
        }
        draw_kazu_str_sub(app, val, 1, x, y, size, mode, ofx);
    }
}
