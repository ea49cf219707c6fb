/*
 * Moves the player toward a tapped point and handles several menu helpers. ply_next_pos_set stores
 * a pixel target in GameLib, and ply_next_pos_key_get turns the remaining distance into one
 * direction key bit per call. For longer moves, route_make runs a breadth-first search over
 * 60-pixel map cells, and next_map_posi_ctrl and route_ctrl_exec hand its cells out one by one as
 * intermediate targets. The route_* fields hold that route between calls, and ply_next_pos_init or
 * a talk_id of -3 clears it through route_ctrl_init. The remaining members map tap-key bit masks
 * to table indexes, register image patterns and tap areas, convert analog bar positions into list
 * scroll indexes, and hold the skill and jewel tables.
 */
using UnityEngine;
using Rect = Pnt.Rect;

/// <summary> 
/// ゲーム情報管理クラス.
/// 
/// ゲーム進行全般に関わる機能を提供する.
/// </summary>
public partial class gameSystem
{
	// ---- タップ移動の経路 (マス単位, 1マス60) ----
	int route_cnt;					// 経由点数 (0:経路なし)
	/// <summary>
	/// Index of the next waypoint to hand out; once one has been returned, route_idx - 1 is the
	/// waypoint currently used as the target.
	/// </summary>
	int route_idx;					// 次に返す経由点
	/// <summary>
	/// Destination in pixels exactly as route_make received it, kept so next_map_posi_ctrl can tell
	/// whether the current target still belongs to this route; -1 means no route.
	/// </summary>
	int route_tx = -1, route_ty = -1;	// 目的地 (座標)
	/// <summary>
	/// Waypoints are stored as cell coordinates and multiplied by 60 when returned; the path length
	/// counted in route_make stops at this array's length.
	/// </summary>
	int[] route_x = new int[4096];
	int[] route_y = new int[4096];

	// mode 3 は経路がある時だけ取り消して1を返す。それ以外は常に取り消す
	public int route_ctrl_init(int mode)
	{
		// The return value reports whether a route existed before any clearing, e.g. mode 0 with
		// route_cnt 5 returns 1 and leaves route_cnt 0.
		int ret = (route_cnt > 0) ? 1 : 0;
		// The only case that skips clearing is mode 3 with no route, where there is nothing to
		// clear anyway.
		if (mode != 3 || ret != 0) {
			route_cnt = route_idx = 0;
			route_tx = route_ty = -1;
		}
		return ret;
	}

	// 経由点に着いたら次の経由点を目標にする
	public void route_ctrl_exec()
	{
		GameLib app = gameLibWork;
		int x = app.gchr_x[app.plyIdx];
		int y = app.gchr_y[app.plyIdx];
		// Advances only when a route is active and the player stands exactly on the current target
		// pixel, so it does nothing while the player is still walking toward a waypoint.
		if (route_cnt > 0 && app.ply_next_pos_x == x && app.ply_next_pos_y == y) {
			Pnt.Point2D next = next_map_posi_ctrl(x, y);
			if (next.x != -1) {
				// Passing talk_id -2 makes ply_next_pos_set replace only the walking target,
				// keeping the tap's display position and talk id for the final destination.
				ply_next_pos_set(app, next.x, next.y, -2);
			}
		}
	}

	// 現在の目標(ply_next_pos)への経路の次の経由点。無ければ(-1,-1)
	public Pnt.Point2D next_map_posi_ctrl(int x, int y)
	{
		GameLib app = gameLibWork;
		// px,py is the walking target in pixels; -1 on either axis means nothing is set and no
		// route is built.
		int px = app.ply_next_pos_x, py = app.ply_next_pos_y;
		// 目標が経路の目的地でも今の経由点でもなければ作り直す
		if (px != -1 && py != -1 && (px != route_tx || py != route_ty) &&
			(route_idx == 0 || px != route_x[route_idx - 1] * 60 || py != route_y[route_idx - 1] * 60)) {
			// The start is converted to cells here, e.g. a player at (125, 300) starts from cell
			// (2, 5), while the target stays in pixels because route_make stores it as
			// route_tx/route_ty.
			route_make(app, x / 60, y / 60, px, py);
		}
		// 今いるマスの経由点は飛ばす
		while (route_idx < route_cnt && route_x[route_idx] * 60 == x && route_y[route_idx] * 60 == y) {
			route_idx++;
		}
		// When the route is used up it is cleared and (-1,-1) is returned; callers then keep their
		// current target.
		if (route_idx >= route_cnt) {
			route_ctrl_init(0);
			return new Pnt.Point2D(-1, -1);
		}
		// Incrementing before returning is what makes route_idx - 1 name the returned waypoint,
		// which the rebuild test above depends on.
		route_idx++;
		return new Pnt.Point2D(route_x[route_idx - 1] * 60, route_y[route_idx - 1] * 60);
	}

	// 幅優先で歩けるマスをたどる。たどれない時は目的地だけを経由点にする
	void route_make(GameLib app, int sx, int sy, int tx, int ty)
	{
		// Map size in cells; cells are indexed as x + y * w in from and que.
		int w = app.map_size_x, h = app.map_size_y;
		int gx = tx / 60, gy = ty / 60;
		// Recorded before any early return so that the fallback single-waypoint routes are also
		// recognised as belonging to this destination.
		route_tx = tx;
		route_ty = ty;
		route_cnt = route_idx = 0;
		// A start or goal outside the map produces a one-waypoint route to the goal cell, so the
		// player simply heads straight for the target.
		if (sx < 0 || sy < 0 || sx >= w || sy >= h || gx < 0 || gy < 0 || gx >= w || gy >= h) {
			route_x[0] = gx; route_y[0] = gy; route_cnt = 1;
			return;
		}
		// from holds each visited cell's predecessor and -1 for unvisited; the start points to
		// itself, which stops the back-trace below.
		int[] from = new int[w * h];
		for (int i = 0; i < from.Length; i++) from[i] = -1;
		// Cells are marked in from when they are queued, so each is queued at most once and w * h
		// slots are always enough.
		int[] que = new int[w * h];
		int qh = 0, qt = 0;
		from[sx + sy * w] = sx + sy * w;
		que[qt++] = sx + sy * w;
		// Neighbour order (0,-1), (1,0), (0,1), (-1,0) decides which of several equally short
		// paths is found.
		int[] dx = { 0, 1, 0, -1 };
		int[] dy = { -1, 0, 1, 0 };
		// Stops as soon as the goal has a predecessor, or when the queue is empty and the goal is
		// unreachable.
		while (qh < qt && from[gx + gy * w] == -1) {
			int c = que[qh++];
			for (int d = 0; d < 4; d++) {
				int nx = c % w + dx[d], ny = c / w + dy[d];
				if (nx < 0 || ny < 0 || nx >= w || ny >= h || from[nx + ny * w] != -1) continue;
				// 目的地は歩けなくても良い (話しかけ・調べる)
				if ((nx != gx || ny != gy) && map_hit_get(app, app.plyIdx, nx, ny, 0) >= app.atrWlk[1]) continue;
				from[nx + ny * w] = c;
				que[qt++] = nx + ny * w;
			}
		}
		// If the goal cannot be reached, the fallback is again a single waypoint at the goal, so
		// the player walks toward it until blocked.
		if (from[gx + gy * w] == -1) {
			route_x[0] = gx; route_y[0] = gy; route_cnt = 1;
			return;
		}
		int n = 0;
		// Counts the steps from the goal back to the start, e.g. start (2,5) and goal (4,5) on
		// open floor gives n = 2; when start equals goal n is 0, and next_map_posi_ctrl then
		// clears the empty route.
		for (int c = gx + gy * w; c != sx + sy * w && n < route_x.Length; c = from[c]) n++;
		route_cnt = n;
		// Filled back to front so route_x[0] is the first cell after the start; in the example
		// above the route becomes (3,5), (4,5), and the start cell is never included.
		for (int c = gx + gy * w; c != sx + sy * w && n > 0; c = from[c]) {
			n--;
			route_x[n] = c % w;
			route_y[n] = c / w;
		}
	}

	// (x,y)から(dx,dy)方向の隣のマスが歩ければ1
	public int easy_map_chk(int x, int y, int dx, int dy)
	{
		GameLib app = gameLibWork;
		// Converts the pixel position plus one cell step into a cell, e.g. x = 120, dx = 1 gives
		// (120 + 60) / 60 = 3; the test matches the blocking rule in route_make.
		int hit = map_hit_get(app, app.plyIdx, (x + dx * 60) / 60, (y + dy * 60) / 60, 0);
		return (hit < app.atrWlk[1]) ? 1 : 0;
	}

	/// <summary>
	/// Entry order defines the indexes returned by get_sc_key_idx and the ranges that tap_key_get
	/// ORs together.
	/// </summary>
	private static long[] sc_key_tbl = {
		iGame.KEY_DIR_SC_UP, iGame.KEY_DIR_SC_DN, iGame.KEY_DIR_1, iGame.KEY_DIR_2, iGame.KEY_DIR_3, iGame.KEY_DIR_4, iGame.KEY_DIR_MENU, iGame.KEY_DIR_SHARP, iGame.KEY_DIR_ASTER,
		iGame.KEY_DIR_ANA_ALL3, iGame.KEY_DIR_ANA_ALL4,
		// The rest of the tap keys, up to the highest the masks ask for (1L << 45 is index 31).
		1L << 25, 1L << 26, 1L << 27, 1L << 28, 1L << 29, 1L << 30, 1L << 31, 1L << 32, 1L << 33, 1L << 34,
		1L << 35, 1L << 36, 1L << 37, 1L << 38, 1L << 39, 1L << 40, 1L << 41, 1L << 42, 1L << 43, 1L << 44, 1L << 45
	};
	
	// key request area
	void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, long key_req)
	{
		// Draws the window, then registers a tap area covering the same rectangle when key_req is
		// nonzero.
		window_draw3(app, x, y, wh, ht, mode);
		if(key_req != 0) {
			// sys_key_req_hosei_flg is 0 during the registration and set to 1 afterwards, so it is
			// 1 after this call whatever it was before.
			app.sys_key_req_hosei_flg = 0;
			// The cast passes only the low 32 bits of key_req to sys_key_req.
			sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}
	
	// key request area
	void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, int col, int rgb_alpha, long key_req)
	{
		// Same as the overload above but draws through window_draw with a colour and alpha.
		window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
			
		if(key_req != 0) {
			app.sys_key_req_hosei_flg = 0;
			sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}
	
	// key request area
	void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, 
		int key_ofsx, int key_ofsy, int mode, int col, int rgb_alpha, long key_req)
	{
		// Like the other overloads, but the tap area is shifted by key_ofsx/key_ofsy while keeping
		// the window's width and height.
		window_draw(app, x, y, wh, ht, mode, col, rgb_alpha);
			
		if(key_req != 0) {
			app.sys_key_req_hosei_flg = 0;
			sys_key_req((int)key_req, x + key_ofsx, y + key_ofsy,
				wh, ht, 1, 2);
			app.sys_key_req_hosei_flg = 1;
		}
	}

	// キーに該当するテーブル位置を返す
	int get_sc_key_idx(long key)
	{
		int i;
		int idx_no = -1;
		
		// Returns the first entry sharing any bit with key, so when several bits are set the
		// lowest index wins; key 0 or an unmatched key gives -1.
		for(i = 0; i < sc_key_tbl.Length; i++) {
			if((key & sc_key_tbl[i]) != 0) {
				idx_no = i;
				break;
			}
		}
		
		return idx_no;
	}
	
	// 指定範囲のキーをまとめて返す
	long tap_key_get(int keySta, int keyCnt)
	{
		// keySta counts from 14, which maps to sc_key_tbl[0]; for example, keySta 16 with keyCnt 3
		// ORs entries 2 to 4. keySta - 14 + keyCnt must not exceed the table length of 32, or the
		// indexing throws.
		keySta -= 14;
		// keyCnt 0 or less leaves the loop unrun and returns 0.
		long key = 0;
		
		for(int i = keySta; i < keySta + keyCnt; i++) {
			key |= sc_key_tbl[i];
		}
		
		return key;
	}
	
	int get_tap_key_idx(long trg, int keySta, int keyCnt)
	{
		// Masks trg to the range and rebases the index so the range's first key gives 0, e.g.
		// keySta 16 and a match at entry 3 gives 1; with no key in range the result is -1 -
		// (keySta - 14), such as -3 for keySta 16, so callers should test for a negative value
		// rather than -1.
		int idx_no = get_sc_key_idx(trg & tap_key_get(keySta, keyCnt)) - (keySta - 14);
		return idx_no;
	}
	
	int get_mon_image_size(int idx, int size_flg)
	{
		// Entries are stored in pairs; size_flg 1 selects the second value and any other flag the
		// first. The 18-value table allows idx 0 to 8.
		int ofs = 0;
		if(size_flg == 1) {
			ofs = 1;
		}
		return monster_image_size[idx * 2 + ofs];
	}
	
	int get_sys_image_size(int idx, int size_flg)
	{
		// Same pair layout as get_mon_image_size; image_file_size has six values, so idx runs 0 to
		// 2.
		int ofs = 0;
		if(size_flg == 1) {
			ofs = 1;
		}
		return image_file_size[idx * 2 + ofs];
	}

	// 共有データ
	partial class SHARED_DATA
	{
		public int				key_map_scroll;			// or位置指定 値はSCR＿DIRから計算してください。
		public int				key_map_scroll_chk;		// or位置指定の範囲チェック
		public int				key_count;				// キー押下最大数
		public Rambase.POINT[]	key_count_pos = new Rambase.POINT[16];
		public int				key_tbl_cp;				// key_tblで設定した値からのコピー
		
		// 戦闘
		public int bat_zenatk_flg; // 1：前列攻撃可能
		public int bat_kouatk_flg; // 1：後列攻撃可能
		public int[] bat_rns_schr;
		public int[] bat_rns_sidx;
		
		// 位置指定（JAVA　Point　矩形の座標を保持する）
		public Pnt.Point[]	pget = new Pnt.Point[8];
		
		// 戦闘
		public int bat_skill_sch;
		
		public int bat_akidennsyou;
		
		public int bat_hit_cound;
		public int bat_allatk_flg;
		
		// アナログ操作による、位置指定
		public int[] analog_gage_x_pos = new int[KEY_DIR_23]; // 0:未起動　
		public int[] analog_gage_y_pos = new int[KEY_DIR_23];
		public int[] analog_gage_x_pos2 = new int[KEY_DIR_23]; // 0:未起動　
		public int[] analog_gage_y_pos2 = new int[KEY_DIR_23];
		public int[] analog_push = new int[KEY_DIR_23];
	}
	
	
	//フリースクロールのためのバッファ退避
	
	void menu_bup_img_set(GameLib app)
	{
		// Registers five pattern images from "set1", each using one of the st_bup pattern arrays
		// below.
		image_ptn_set_name_png(app, "set1", KEY_DIR_21, st_bup00_ptn, 530, KEY_DIR_SC_UP, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set1", KEY_DIR_22, st_bup01_ptn, 554, KEY_DIR_SC_DN, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set1", KEY_DIR_MENU, st_bup02_ptn, 578, 14, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set1", KEY_DIR_ASTER, st_bup03_ptn, 602, KEY_DIR_1, KEY_ALL_WORK_IDX);
		image_ptn_set_name_png(app, "set1", KEY_DIR_ANA_ALL4, st_bup04_ptn, 626, KEY_DIR_2, KEY_ALL_WORK_IDX);		
	}
	
	void menu_mbup_img_set(GameLib app, int mon_idx)
	{
		// 毎回削除しないとメモリが足りなくなったと思えばよい	
		image_delete(app, KEY_SENSOR_INIT);
		// mon_idx 0 to 37 each load their own pattern with 80 + mon_idx as the fifth argument; any
		// other value leaves the slot deleted and empty.
		if( mon_idx == 0) {
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup00_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 1 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup01_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 2 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup02_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 3 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup03_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 4 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup04_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 5 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup05_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 6 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup06_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 7 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup07_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 8 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup08_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 9 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup09_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 10 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup10_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 11 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup11_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 12 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup12_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 13 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup13_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 14 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup14_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 15 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup15_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 16 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup16_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 17 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup17_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 18 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup18_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 19 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup19_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 20 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup20_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 21 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup21_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 22 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup22_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 23 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup23_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 24 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup24_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 25 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup25_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 26 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup26_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 27 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup27_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 28 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup28_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 29 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup29_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 30 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup30_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 31 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup31_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 32 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup32_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 33 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup33_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 34 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup34_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 35 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup35_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 36 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup36_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);
		}else if( mon_idx == 37 ){
			image_ptn_set_name_png(app, "set1", KEY_SENSOR_INIT, st_mbup37_ptn, 675, 80 + mon_idx, KEY_ALL_WORK_IDX);	
		}
	} 
	
	// 戦闘ユーザー画像
 	short[] st_bup00_ptn = new short[] { // 矢印(序盤)
		0, 219, 19, 19, 70, 70,
		64, 219, 13, 13, 70, 70
	};
	/// <summary>
	/// Each pattern row holds six shorts; the st_bup arrays have two rows, and the st_mbup arrays
	/// below have one.
	/// </summary>
	short[] st_bup01_ptn = new short[] { // 矢印(序盤)
		0, 253, 19, 19, 70, 70,
		64, 253, 13, 13, 70, 70
	};
	short[] st_bup02_ptn = new short[] { // 矢印(序盤)
		0, 271, 19, 19, 70, 70,
		64, 271, 13, 13, 70, 70
	};
	short[] st_bup03_ptn = new short[] { // 矢印(序盤)
		0, 289, 19, 19, 70, 70,
		64, 289, 13, 13, 70, 70
	};
	short[] st_bup04_ptn = new short[] { // 矢印(序盤)
		0, 307, 19, 19, 70, 70,
		64, 307, 13, 13, 70, 70
	};
	
	/// <summary>
	/// The st_mbupNN patterns lay 48x48 cells out in six columns: x = (N % 6) * 48 and y = 85 + (N
	/// / 6) * 48, e.g. N = 37 gives (48, 373).
	/// </summary>
	short[] st_mbup00_ptn = new short[] { // モンスター一覧１
		0, 85, 48, 48, 70, 70,
	};
	short[] st_mbup01_ptn = new short[] { // モンスター一覧２
		48, 85, 48, 48, 70, 70
	};
	short[] st_mbup02_ptn = new short[] { // モンスター一覧３
		96, 85, 48, 48, 70, 70
	};
	short[] st_mbup03_ptn = new short[] { // モンスター一覧４
		144, 85, 48, 48, 70, 70
	};
	short[] st_mbup04_ptn = new short[] { // モンスター一覧５
		192, 85, 48, 48, 70, 70
	};
	short[] st_mbup05_ptn = new short[] { // モンスター一覧６
		240, 85, 48, 48, 70, 70
	};
	short[] st_mbup06_ptn = new short[] { // モンスター一覧７
		0, 133, 48, 48, 70, 70
	};
	short[] st_mbup07_ptn = new short[] { // モンスター一覧８
		48, 133, 48, 48, 70, 70
	};
	short[] st_mbup08_ptn = new short[] { // モンスター一覧９
		96, 133, 48, 48, 70, 70
	};
	short[] st_mbup09_ptn = new short[] { // モンスター一覧１０
		144, 133, 48, 48, 70, 70
	};
	short[] st_mbup10_ptn = new short[] { // モンスター一覧１１
		192, 133, 48, 48, 70, 70
	};
	short[] st_mbup11_ptn = new short[] { // モンスター一覧１２
		240, 133, 48, 48, 70, 70
	};
	short[] st_mbup12_ptn = new short[] { // モンスター一覧１３
		0, 181, 48, 48, 70, 70
	};
	short[] st_mbup13_ptn = new short[] { // モンスター一覧１４
		48, 181, 48, 48, 70, 70
	};
	short[] st_mbup14_ptn = new short[] { // モンスター一覧１５
		96, 181, 48, 48, 70, 70
	};
	short[] st_mbup15_ptn = new short[] { // モンスター一覧１６
		144, 181, 48, 48, 70, 70
	};
	short[] st_mbup16_ptn = new short[] { // モンスター一覧１７
		192, 181, 48, 48, 70, 70
	};
	short[] st_mbup17_ptn = new short[] { // モンスター一覧１８
		240, 181, 48, 48, 70, 70
	};
	short[] st_mbup18_ptn = new short[] { // モンスター一覧１９
		0, 229, 48, 48, 70, 70
	};
	short[] st_mbup19_ptn = new short[] { // モンスター一覧２０
		48, 229, 48, 48, 70, 70
	};
	short[] st_mbup20_ptn = new short[] { // モンスター一覧２１
		96, 229, 48, 48, 70, 70
	};
	short[] st_mbup21_ptn = new short[] { // モンスター一覧２２
		144, 229, 48, 48, 70, 70
	};
	short[] st_mbup22_ptn = new short[] { // モンスター一覧２３
		192, 229, 48, 48, 70, 70
	};
	short[] st_mbup23_ptn = new short[] { // モンスター一覧２４
		240, 229, 48, 48, 70, 70
	};
	short[] st_mbup24_ptn = new short[] { // モンスター一覧２５
		0, 277, 48, 48, 70, 70
	};
	short[] st_mbup25_ptn = new short[] { // モンスター一覧２６
		48, 277, 48, 48, 70, 70
	};
	short[] st_mbup26_ptn = new short[] { // モンスター一覧２７
		96, 277, 48, 48, 70, 70
	};
	short[] st_mbup27_ptn = new short[] { // モンスター一覧２８
		144, 277, 48, 48, 70, 70
	};
	short[] st_mbup28_ptn = new short[] { // モンスター一覧２９
		192, 277, 48, 48, 70, 70
	};
	short[] st_mbup29_ptn = new short[] { // モンスター一覧３０
		240, 277, 48, 48, 70, 70
	};
	short[] st_mbup30_ptn = new short[] { // モンスター一覧３１
		0, 325, 48, 48, 70, 70
	};
	short[] st_mbup31_ptn = new short[] { // モンスター一覧３２
		48, 325, 48, 48, 70, 70
	};
	short[] st_mbup32_ptn = new short[] { // モンスター一覧３３
		96, 325, 48, 48, 70, 70
	};
	short[] st_mbup33_ptn = new short[] { // モンスター一覧３４
		144, 325, 48, 48, 70, 70
	};
	short[] st_mbup34_ptn = new short[] { // モンスター一覧３５
		192, 325, 48, 48, 70, 70
	};
	short[] st_mbup35_ptn = new short[] { // モンスター一覧３６
		240, 325, 48, 48, 70, 70
	};
	short[] st_mbup36_ptn = new short[] { // モンスター一覧３７
		0, 373, 48, 48, 70, 70
	};
	short[] st_mbup37_ptn = new short[] { // モンスター一覧３８
		48, 373, 48, 48, 70, 70
	};

	
	/// <summary>
	/// Read in pairs by get_mon_image_size.
	/// </summary>
	int [] monster_image_size =new int[]{12,71,12,53,13,49,11,49,5,47,16,62
							,16,61,1,31,7,58};

  /// <summary>
  /// Base indexes into scr_hensu, 11 apart; get_skill_per_up reads 11 consecutive jewel slots from
  /// the base for characters 0 to 4.
  /// </summary>
  int[] jewel_equ_idx_tbl = new int[]{(602),(613),(624),(635),(646),(657)};
	// 宝石の効果 (行は宝石番号、scr_hensu の bit6～12 で 128 行)
	// [0] 0:属性 ([1]属性 [2]レベル) 1:(能力, 値)の組 2:効果なし 3:(補正, 値)の組
	// 属性の宝石はアイテム 250～258 (ana_zoku1) : 属性0～2 が 250+属性*2 (Lv50)・+1 (Lv99)、全属性が 257 (Lv50)・258 (Lv99)
	short[][] jewel_efe_tbl = jewel_efe_tbl_make();
	static short[][] jewel_efe_tbl_make()
	{
		// Every row starts as { 2 }, so a jewel number without a specific entry has no effect.
		short[][] tbl = new short[128][];
		for (int i = 0; i < tbl.Length; i++) {
			tbl[i] = new short[] { 2 };
		}
		// Fills the nine rows from KEY_DIR_24 except offset 6, which stays { 2 }.
		for (int i = 0; i < 9; i++) {
			if (i == 6) continue;
			// Offsets 0 to 5 give attributes 0,0,1,1,2,2 and offsets 7 and 8 give 3; the level is
			// KEY_DIR_ANA_ALL for even offsets below 6 and for offset 7, and 99 otherwise, e.g.
			// offset 3 becomes { 0, 1, 99 }.
			short zoku = (short)((i < 6) ? i / 2 : 3);
			short lv = (short)((i == 7 || (i < 6 && (i & 1) == 0)) ? KEY_DIR_ANA_ALL : 99);
			tbl[KEY_DIR_24 + i] = new short[] { 0, zoku, lv };
		}
		return tbl;
	}
	void draw_menu_icon_button(GameLib app, int ptn, int x, int y, int scale, int key_req, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh)
	{
		// Up to 100 the icon is drawn once with rgb_alpha; above that it is drawn at 100 and then
		// drawn again with fixed parameters on top.
		if(rgb_alpha <= 100) {
			draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}else{
			draw_ptn_sub2(app, ptn, x, y, scale, scale, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, ptn, x, y, scale, scale, 4096, 70, 70, 0, 0, 0, 0, 0, 0);
		}
		
		if(key_req != 0) {
			// The tap area is the pattern size scaled by the percentage scale, e.g. a
			// 40-pixel-wide pattern at scale 150 gives 60, then widened by ofw/ofh and shifted by
			// ofx/ofy.
			int w = get_ptn_width(app, ptn) * scale / 100;
			int h = get_ptn_height(app, ptn) * scale / 100;
			sys_key_req(key_req, x + ofx, y + ofy, w + ofw, h + ofh, 1, 2);
		}
	}
	
	// アナログボタンの座標から、リストのスクロール数を求める
	int get_analog_item_bar_cur_pos(GameLib app, int start, int dist, int mode, int ana_key_idx)
	{
		int pos;
		
		// Mode 0 reads the vertical gauge position and any other mode the horizontal one, each
		// taken relative to the bar start and the screen offset.
		if (mode == 0 ){ 
			pos = shared_data.analog_gage_y_w[ana_key_idx] - start - screen_ofy;
		}else {
			pos = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx;
		}
		
		// Clamped to 0..dist, e.g. start 100, gauge 160, offset 0 and dist 200 give 60, while a
		// gauge at 400 gives 200.
		if (pos < 0 ) {
			pos = 0;
		} else if( pos > dist ) {
			pos = dist;
		}
		
		return pos;
	}
	
	// アナログバー表示
	void draw_item_bar_analog(GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos)
	{
		// ht is the track length the knob can travel.
		int ht = all_ht - KEY_DIR_SHARP;
		
		__setColor(app, 0xe8daab);
		_fillRect(x, y, 14, all_ht);
		__setColor(app, 0x000000);
		_fillRect(x + 2, y + 2, 10, all_ht - 4);
		
		// The knob and its tap area appear only when the list is taller than the visible area;
		// otherwise the whole bar is filled.
		if (base_ht > disp_ht) {
			// カーソル表示
			int size = now_pos * 0xffff / (base_ht - disp_ht);
			size *= ht;

			__setColor(app, 0xff0000);
			// The height expression reduces to size / 0xffff + 26, so the red fill runs from the
			// top of the track down to just past the knob.
			_fillRect(x + 4, y + 4, 6, y + size / 0xffff - (y + 4) + 30);
			draw_ptn_sub(app, 30, x - 23, y + size / 0xffff, 89, 90, 0);
			
			// バー操作用のキー要求
			sys_key_req(KEY_DIR_ANA_ALL3, x - 17 - 8, y - 45, 63, all_ht + 90, 1, 2);
		} else {
			__setColor(app, 0xff0000);
			_fillRect(x + 4, y + 4, 6, all_ht - 8);
		}
	}
	
	// アナログバー操作
	void analog_item_start_idx_move(GameLib app, int ana_key_idx, int start, int dist,
			int next_dist, int mode, int list_max, int disp_max, int retu, ref int idx_start)
	{
		int pos;
		int max_size;

		// スクロール座標取得
		pos = get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);

		// Normalises the clamped position to 0..0xffff; dist must be nonzero or the division
		// throws DivideByZeroException.
		pos = pos * 0xffff / dist;
		// max_size is how many items lie beyond the view, counted with one row of retu items left
		// visible; it is never negative.
		max_size = list_max - (disp_max - retu);
		if (max_size < 0) {
			max_size = 0;
		}
		
		// 3次元バッファ(2次元リスト)を考慮して変更
		pos = max_size / retu * next_dist * pos / 0xffff;
		// Rounds down to a whole row and converts it to an item index, so idx_start is always the
		// start of a row.
		idx_start = pos / next_dist * retu;
		// Pulls the start back so the last row stays at the bottom, e.g. list_max 30, disp_max 12,
		// retu 3, next_dist 40 and the bar at its end give 21 at first, then (30 + 2) / 3 * 3 - 12
		// = 18.
		if (idx_start + disp_max > list_max) {
			idx_start = (list_max + retu - 1) / retu * retu - disp_max;
			if (idx_start < 0) {
				idx_start = 0;
			}
		}
	}

	// Skill numbers run to 223 (the attribute extension list reads 186..223); the rows past the
	// 137 kept are lost and stay zero but for two jewel skills. Columns run to 13 (the battle reads 12 and 13).
	short[][] skill_data_tbl = skill_data_tbl_pad(new short[][] {
		new short[]{ 201, 195, 0, 0, 0, 0, 0, 45, 7, 0, 0, 0, 1,},
		new short[]{ 202, 195, 0, 0, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 203, 195, 0, 0, 0, 0, 0, 55, 7, 0, 0, 0, 1,},
		new short[]{ 204, 195, 0, 0, 0, 0, 0, 60, 7, 0, 0, 0, 1,},
		new short[]{ 205, 195, 0, 0, 0, 0, 0, 65, 7, 0, 0, 0, 1,},
		new short[]{ 206, 195, 218, 196, 0, 0, 0, 45, 7, 0, 0, 0, 1,},
		new short[]{ 207, 195, 218, 196, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 208, 195, 218, 196, 0, 0, 0, 55, 7, 0, 0, 0, 1,},
		new short[]{ 209, 195, 218, 196, 0, 0, 0, 60, 7, 0, 0, 0, 1,},
		new short[]{ 210, 195, 218, 196, 0, 0, 0, 65, 7, 0, 0, 0, 1,},
		new short[]{ 211, 195, 223, 196, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 212, 195, 223, 196, 0, 0, 0, 55, 7, 0, 0, 0, 1,},
		new short[]{ 213, 195, 223, 196, 0, 0, 0, 65, 7, 0, 0, 0, 1,},
		new short[]{ 214, 195, 226, 196, 0, 0, 0, 55, 7, 0, 0, 0, 1,},
		new short[]{ 215, 197, 198, 0, 0, 0, 0, 45, 7, 0, 0, 0, 1,},
		new short[]{ 217, 197, 198, 0, 0, 0, 0, 55, 7, 0, 0, 0, 1,},
		new short[]{ 218, 85, 225, 0, 0, 0, 0, 60, 7, 0, 0, 0, 1,},
		new short[]{ 219, 197, 200, 0, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 220, 197, 200, 0, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 221, 197, 200, 0, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 222, 177, 227, 0, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 223, 85, 177, 0, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 224, 178, 207, 0, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 225, 85, 178, 0, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 226, 201, 195, 0, 0, 0, 0, 10, 14, 0, 0, 0, 1,},
		new short[]{ 227, 201, 195, 0, 0, 0, 0, 13, 14, 0, 0, 0, 1,},
		new short[]{ 228, 201, 195, 0, 0, 0, 0, 16, 14, 0, 0, 0, 1,},
		new short[]{ 229, 201, 195, 0, 0, 0, 0, 19, 14, 0, 0, 0, 1,},
		new short[]{ 230, 201, 195, 0, 0, 0, 0, 22, 14, 0, 0, 0, 1,},
		new short[]{ 231, 202, 195, 0, 0, 0, 0, 10, 14, 0, 0, 0, 1,},
		new short[]{ 232, 202, 195, 0, 0, 0, 0, 13, 14, 0, 0, 0, 1,},
		new short[]{ 233, 202, 195, 0, 0, 0, 0, 16, 14, 0, 0, 0, 1,},
		new short[]{ 234, 202, 195, 0, 0, 0, 0, 19, 14, 0, 0, 0, 1,},
		new short[]{ 235, 202, 195, 0, 0, 0, 0, 22, 14, 0, 0, 0, 1,},
		new short[]{ 236, 203, 195, 0, 0, 0, 0, 10, 14, 0, 0, 0, 1,},
		new short[]{ 237, 206, 196, 0, 0, 0, 0, 13, 14, 0, 0, 0, 1,},
		new short[]{ 238, 206, 196, 218, 196, 0, 0, 16, 14, 0, 1, 0, 1,},
		new short[]{ 239, 206, 197, 0, 0, 0, 0, 16, 14, 0, 1, 0, 1,},
		new short[]{ 240, 198, 0, 0, 0, 0, 0, 16, 14, 0, 0, 0, 1,},
		new short[]{ 241, 200, 0, 0, 0, 0, 0, 16, 14, 0, 0, 0, 1,},
		new short[]{ 242, 225, 0, 0, 0, 0, 0, 22, 14, 0, 0, 0, 1,},
		new short[]{ 243, 227, 0, 0, 0, 0, 0, 24, 14, 0, 0, 0, 1,},
		new short[]{ 244, 228, 0, 0, 0, 0, 0, 24, 14, 0, 0, 0, 1,},
		new short[]{ 245, 228, 0, 0, 0, 0, 0, 24, 14, 0, 0, 0, 1,},
		new short[]{ 246, 83, 0, 0, 0, 0, 0, 40, 14, 0, 0, 0, 1,},
		new short[]{ 247, 84, 0, 0, 0, 0, 0, 40, 14, 0, 0, 0, 1,},
		new short[]{ 248, 85, 0, 0, 0, 0, 0, 40, 14, 0, 0, 0, 1,},
		new short[]{ 249, 86, 0, 0, 0, 0, 0, 35, 14, 0, 0, 0, 1,},
		new short[]{ 250, 87, 0, 0, 0, 0, 0, 40, 14, 0, 0, 0, 1,},
		new short[]{ 251, 88, 0, 0, 0, 0, 0, 40, 14, 0, 0, 0, 1,},
		new short[]{ 252, 89, 0, 0, 0, 0, 0, 40, 14, 0, 0, 0, 1,},
		new short[]{ 253, 174, 0, 0, 0, 0, 0, 90, 3, 0, 0, 0, 1,},
		new short[]{ 254, 176, 0, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 255, 181, 0, 0, 0, 0, 0, 10, 14, 0, 0, 0, 1,},
		new short[]{ 256, 183, 218, 181, 0, 0, 0, 90, 3, 0, 0, 0, 1,},
		new short[]{ 257, 183, 199, 183, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 258, 183, 193, 183, 219, 183, 0, 90, 3, 0, 0, 0, 1,},
		new short[]{ 259, 183, 219, 183, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 260, 183, 220, 183, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 261, 183, 221, 183, 0, 0, 0, 50, 7, 0, 0, 0, 1,},
		new short[]{ 262, 184, 239, 0, 0, 0, 0, 10, 14, 0, 0, 0, 1,},
		new short[]{ 263, 84, 0, 0, 0, 0, 0, 1, 4, 0, 0, 0, 1,},
		new short[]{ 264, 85, 0, 0, 0, 0, 0, 1, 4, 0, 0, 0, 1,},
		new short[]{ 265, 86, 0, 0, 0, 0, 0, 1, 4, 0, 0, 0, 1,},
		new short[]{ 266, 193, 184, 0, 0, 0, 0, 1, 4, 0, 0, 0, 1,},
		new short[]{ 267, 194, 184, 0, 0, 0, 0, 1, 4, 0, 0, 0, 1,},
		new short[]{ 268, 194, 184, 0, 0, 0, 0, 1, 4, 0, 0, 0, 1,},
		new short[]{ 269, 200, 201, 0, 0, 0, 0, 1, 4, 0, 0, 0, 1,},
		new short[]{ 270, 84, 85, 0, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 271, 85, 216, 0, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 272, 193, 241, 84, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 273, 194, 194, 85, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 274, 195, 194, 85, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 275, 196, 194, 85, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 276, 197, 194, 85, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 277, 198, 194, 85, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 278, 199, 86, 0, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 279, 200, 208, 86, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 280, 201, 194, 86, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 281, 202, 194, 86, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 282, 203, 194, 86, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 283, 204, 194, 86, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 284, 205, 194, 86, 0, 0, 0, 20, 14, 0, 0, 0, 1,},
		new short[]{ 285, 206, 243, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 286, 207, 242, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 287, 208, 244, 1, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 288, 209, 244, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 289, 210, 244, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 290, 211, 245, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 291, 212, 245, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 292, 213, 246, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 293, 214, 246, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 294, 215, 247, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 295, 216, 247, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 296, 217, 248, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 297, 218, 244, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 298, 219, 249, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 299, 220, 249, 0, 0, 0, 0, 15, 14, 0, 0, 0, 1,},
		new short[]{ 300, 201, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 301, 202, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 302, 203, 195, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 303, 85, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 304, 86, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 305, 87, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 306, 88, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 307, 89, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 308, 177, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 309, 178, 0, 0, 0, 0, 0, 37, 21, 0, 0,},
		new short[]{ 310, 201, 218, 196, 0, 0, 0, 23, 21, 0, 0, 0, 1,},
		new short[]{ 311, 201, 233, 196, 0, 0, 0, 50, 7, 0, 1, 0, 1,},
		new short[]{ 312, 201, 0, 0, 0, 0, 0, 25, 21, 0, 0, 0, 1,},
		new short[]{ 313, 201, 0, 0, 0, 0, 0, 26, 21, 0, 0, 0, 1,},
		new short[]{ 314, 202, 200, 0, 0, 0, 0, 25, 21, 0, 0, 0, 1,},
		new short[]{ 315, 202, 200, 0, 0, 0, 0, 25, 21, 0, 0, 0, 1,},
		new short[]{ 316, 285, 195, 0, 0, 0, 0, 23, 21, 0, 0, 0, 1,},
		new short[]{ 317, 285, 0, 0, 0, 0, 0, 25, 21, 0, 0, 0, 1,},
		new short[]{ 318, 88, 0, 0, 0, 0, 0, 56, 4, 0, 0, 0, 1,},
		new short[]{ 319, 90, 0, 0, 0, 0, 0, 30, 21, 0, 0, 0, 1,},
		new short[]{ 320, 198, 0, 0, 0, 0, 0, 30, 21, 0, 0, 0, 1,},
		new short[]{ 321, 200, 0, 0, 0, 0, 0, 25, 21, 0, 0, 0, 1,},
		new short[]{ 322, 225, 0, 0, 0, 0, 0, 13, 21, 0, 0, 0, 1,},
		new short[]{ 323, 85, 0, 0, 0, 0, 0, 10, 21, 0, 0, 0, 1,},
		new short[]{ 324, 88, 226, 0, 0, 0, 0, 20, 21, 0, 0, 0, 1,},
		new short[]{ 325, 87, 218, 225, 0, 0, 0, 6, 21, 0, 0, 0, 1,},
		new short[]{ 326, 85, 0, 0, 0, 0, 0, 5, 21, 0, 0, 0, 1,},
		new short[]{ 327, 86, 0, 0, 0, 0, 0, 10, 21, 0, 0, 0,},
		new short[]{ 328, 88, 0, 0, 0, 0, 0, 3, 21, 0, 0, 0, 1,},
		new short[]{ 329, 87, 218, 0, 0, 0, 0, 3, 21, 0, 0, 0, 1,},
		new short[]{ 330, 84, 0, 0, 0, 0, 0, 10, 21, 0, 0, 0, 1,},
		new short[]{ 331, 89, 0, 0, 0, 0, 0, 3, 21, 0, 0, 0, 1,},
		new short[]{ 332, 89, 218, 0, 0, 0, 0, 3, 21, 0, 0, 0, 1,},
		new short[]{ 333, 177, 202, 207, 0, 0, 0, 3, 21, 0, 0, 0, 1,},
		new short[]{ 334, 177, 218, 207, 0, 0, 0, 3, 21, 0, 0, 0, 1,},
		new short[]{ 335, 231, 85, 0, 0, 0, 0, 10, 21, 0, 0, 0, 1,},
		new short[]{ 336, 232, 231, 0, 0, 0, 0, 8, 21, 0, 0, 0, 1,},
		new short[]{ 337, 177, 233, 0, 0, 0, 0, 3, 21, 0, 0, 0, 1,},
		new short[]{ 338, 177, 233, 0, 0, 0, 0, 3, 21, 0, 0, 0, 1,},
	});

	static short[][] skill_data_tbl_pad(short[][] kept) {
		// Rows 186 and 187 are assigned after padding, so they replace whatever pad_rows put
		// there.
		short[][] tbl = pad_rows(224, 14, kept);
		// { SP, attribute bits, type, target, -, -, level, power, effect, effect, -, cap (-1 none), -, - }
		tbl[186] = new short[]{ 5, 0, 10, 0, 0, 0, 0, 100, 0, 0, 0, -1, 0, 0 };	// jewel 62: heals one member (type 10)
		tbl[187] = new short[]{ 5, 0, 0, 0, 0, 0, 0, 100, 0, 0, 0, -1, 0, 0 };	// jewel 63: hits one enemy
		return tbl;
	}

	// モンスター表示
	void menu_stat_img_set(GameLib app, int chr)
	{
		
		// Clears image slot 4 and stores the character with bits 0xa0 set; for chr 0 to 31 the
		// stored sbyte is negative, e.g. chr 2 gives 0xa2, which is -94.
		image_delete(app, 4);
		menu_stat_img_set_flg = (sbyte)(chr | 0xa0);
	}
	/// <summary>
	/// Read in pairs by get_sys_image_size.
	/// </summary>
	int[] image_file_size =new int[]{85,52,16,16,4,5};

	int skill_zoku_get(int skill_no)
	{
		int i;
		int zoku_idx = 0;
		
		// Ranges are [1,72), [72,113) and [114,138) and do not overlap; a skill outside all three,
		// such as 0, 113 or 138, returns 0, the same as the first range.
		for (i = 0; i < 3; i++) {
			if ( skl_start_tbl[i] <= skill_no && skl_start_tbl[i] + skl_max_tbl[i] > skill_no ) {
				zoku_idx = i;
			}
		}
		
		return zoku_idx;
	}
	
	// 属性 0..3 (use_skill_list_set の zoku bit), 4 + 武器の型 0..4 (bskill_master_chk); 3 以降は分からない: 空
	int[] skl_start_tbl = new int[]{ 1, 72, 114, 0, 0, 0, 0, 0, 0, };
	/// <summary>
	/// Only the first three entries of each table are read by skill_zoku_get.
	/// </summary>
	int[] skl_max_tbl = new int[]{ 71, 41, 24, 0, 0, 0, 0, 0, 0, };

	// キー表示位置の補正（9999は変更しない）
	void key_pos_chg(int ofx, int ofy)
	{
		// 9999 leaves that axis unchanged; only entry 0 of key_disp_ofs is changed.
		if(ofx != 9999) {
			shared_data.key_disp_ofs[0].ofsX = (short)ofx;
		}
		if(ofy != 9999) {
			shared_data.key_disp_ofs[0].ofsY = (short)ofy;
		}
	}
	
	// キー表示位置の保存
	void key_pos_save(GameLib app, int x, int y)
	{
		// Stores the low 16 bits of x and y low byte first, e.g. x = 300 gives 44 and 1, then
		// saves sys_save through data_idx_save.
		app.sys_save[200] = (sbyte)(x & 255);
		app.sys_save[201] = (sbyte)((x >> 8) & 255);
		app.sys_save[202] = (sbyte)(y & 255);
		app.sys_save[203] = (sbyte)((y >> 8) & 255);
		data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	}
	
	// 画面外に出た場合の補正値を返す
	short view_in_hosei_get(GameLib app, short pos, sbyte muki)
	{
		short limit;
		short hosei = 0;
		
		// muki 0 and 3 test the left and top edges minus 60, and 2 and 1 test the right and bottom
		// edges; any other value returns 0.
		switch(muki) {
		case 0:
			limit = (short)(app.scr_x - 60);
			if(pos <= limit) {
				// The correction is half of the view size beyond 240, e.g. a width of 480 gives
				// 120.
				hosei = (short)((app.scr_put_dot_size_x - 240) / 2);
			}
			break;
		case 2:
			limit = (short)(app.scr_x + app.scr_put_dot_size_x);
			if(pos >= limit) {
				hosei = (short)((app.scr_put_dot_size_x - 240) / 2);
			}
			break;
		case 3:
			limit = (short)(app.scr_y - 60);
			if(pos <= limit) {
				hosei = (short)((app.scr_put_dot_size_y - 240) / 2);
			}
			break;
		case 1:
			limit = (short)(app.scr_y + app.scr_put_dot_size_y);
			if(pos >= limit) {
				hosei = (short)((app.scr_put_dot_size_y - 240) / 2);
			}
			break;
		}
		
		return hosei;
	}

	void get_skill_per_up(GameLib app, int chr, int[] base_per)
	{
		int j, p, l;
		// Maps skill column 2 values 13 to 18 to s_per_tbl slots 0 to 5; slots 6 and 7 can only
		// come from jewels.
		int[] skill_ch ={13,14,15,16,17,18};
		int[] s_per_tbl = new int[8];
		
		for (j = 0; j < 8; j++) {
			s_per_tbl[j] = 0;
		}
		
		// For skills 72 to 111 the check passes j + 1 to sint_bit_get on the 15-value block at 602
		// + chr * 15 of scr_hensu, and counts the skill only when the result is nonzero.
		for(j = 72; j < 112; j++) {
			if( sint_bit_get(app, app.scr_hensu, 602 + (chr * 15) ,15 ,j + 1) != 0 ){
				if ( skill_data_tbl[j][2] >= 13 &&  
						skill_data_tbl[j][2] <= 18 ){
					for(p = 0; p < 6; p++) {
						if ( skill_ch[p] == skill_data_tbl[j][2]) {
							// Skills keep only the largest column 7 value per slot, while jewels
							// below add to it.
							if ( s_per_tbl[p] < skill_data_tbl[j][7] ) {
								s_per_tbl[p] = skill_data_tbl[j][7];
								break;
							}
						}
					}
				}
			}
		}
		
		// Only characters 0 to 4 read jewels; each has 11 slots, and -1 marks an empty slot.
		if( chr < 5) {
			for(j = 0; j < 11; j++) {
				if(app.scr_hensu[jewel_equ_idx_tbl[chr] + j] != -1) {
					// Bits 6 to 12 of the slot value give the jewel row 0 to 127 in jewel_efe_tbl.
					p = (app.scr_hensu[jewel_equ_idx_tbl[chr] + j] >> 6) & 127;
					
					l = 1;
					// Only type 3 rows contribute; each (slot, value) pair is added, so two jewels
					// with (2, 5) raise slot 2 by 10. A slot number in a row must be below 8.
					if( jewel_efe_tbl[p][0] == 3) {
						for( ; l < jewel_efe_tbl[p].Length; l += 2) {
							s_per_tbl[jewel_efe_tbl[p][l]] += jewel_efe_tbl[p][l + 1];
						}
					}
				}
			}
		}
		
		// Adds the totals to the caller's array in place, so base_per needs at least 8 entries.
		for(j = 0; j < 8; j++) {
			base_per[j] += s_per_tbl[j];
		}
	}
	
	// 現在位置に該当する隊列を返す
	int get_party_idx(GameLib app, int chr)
	{
		int i;
		int idx_no = -1;
		
		// Searches the six slots scr_hensu[269..274] and returns the first slot holding chr, or -1
		// if none does.
		for(i = 0; i < 6; i++) {
			if(app.scr_hensu[269 + i] == chr) {
				idx_no = i;
				break;
			}
		}
		
		return idx_no;
	}
	
	// 主人公の移動位置を登録
	void ply_next_pos_set(GameLib app, int x, int y, int talk_id)
	{
		// When this save flag is 1, the separate ply_next_pos_set2 handles the whole call.
		if ( app.sys_save[ KEY_DIR_14 ] == 1){
			ply_next_pos_set2(app, x, y, talk_id);
			return;
		}
		
		// *補正座標が全て-1の場合は、移動初期化
		if (talk_id == -3) {
			app.ply_next_pos_x 			= -1;
			app.ply_next_pos_y 			= -1;
			app.ply_next_pos_start_x	= -1;
			app.ply_next_pos_start_y	= -1;
			app.ply_next_pos_old_x		= -1;
			app.ply_next_pos_old_y		= -1;
			app.ply_next_key_dir		= -1;
			
			// *移動完了後に呼ばれる座標
			app.ply_next_pos_disp_x		= -1;
			app.ply_next_pos_disp_y		= -1;

			// *補正用位置指定作成
			app.ply_next_hosei_x		= -1;
			app.ply_next_hosei_y		= -1;
			
			// *次の移動で最初に検索する主人公の再設定
			last_touch_pos_x[0] = last_touch_pos_y[0] = -1; 
			 
			// The route is cleared together with the target so the next tap builds a fresh one.
			GSYS.route_ctrl_init(0);
			return;
		}
				
		// Runs only for the first target after a reset, not while a move is already under way.
		if(app.ply_next_pos_x == -1) {
			// ** 進行方向を決める **
			// *移動開始時のプレイヤーからの距離を求める
			app.ply_next_hosei_x = (short)(((app.gchr_x[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16) * KEY_DIR_16);
			app.ply_next_hosei_y = (short)(((app.gchr_y[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16) * KEY_DIR_16);
			
			app.ply_next_pos_start_x = (short)(x - ( ( (app.gchr_x[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16) * KEY_DIR_16 ) );
			app.ply_next_pos_start_y = (short)(y - ( ( (app.gchr_y[app.plyIdx] + KEY_DIR_1) / KEY_DIR_16) * KEY_DIR_16 ) );
			
			int start_x = app.ply_next_pos_start_x;
			int start_y = app.ply_next_pos_start_y;
			// *絶対値に
			if(start_x < 0) {
				start_x *= -1;
			}
			if(start_y < 0) {
				start_y *= -1;
			}
			// Picks the axis with the larger distance as the preferred one (0 horizontal, 1
			// vertical); equal distances choose vertical.
			if(start_x > start_y) {
				app.ply_next_key_dir = 0;
			}else{
				app.ply_next_key_dir = 1;
			}
			app.ply_next_key_dir_cnt = 0;
		}
		
		// A repeated request for the same target takes the next route waypoint instead when a
		// display target exists, and is always treated as an internal update (-2).
		if(app.ply_next_pos_x == (short)x && app.ply_next_pos_y == (short)y) {
			// 曲がり角などの微調整用のデータ作成（4x4以内は一旦目標を教える）
			if(app.ply_next_pos_disp_x != -1) {
				Pnt.Point2D next;
				next = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
				if(next.x != -1) {
					x = next.x;
					y = next.y;
				}
			}
			talk_id = -2;
		}
		
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;
		
		// Only real tap targets update the display position and talk id; -2 updates, including
		// those from route_ctrl_exec, change just the walking target.
		if(talk_id != -2) {
			app.ply_next_pos_disp_x = (short)x;
			app.ply_next_pos_disp_y = (short)y;
			app.ply_next_talk_id	= (short)talk_id;
		}
	}
	
	void ply_next_pos_init(GameLib app)
	{
		if ( app.sys_save[ KEY_DIR_14 ] == 1){
			ply_next_pos_init2(app);
			return;
		}
		
		// Also resets ply_next_talk_id and ply_next_pos_key, which the -3 reset in
		// ply_next_pos_set leaves unchanged.
		app.ply_next_pos_x 			= -1;
		app.ply_next_pos_y 			= -1;
		app.ply_next_pos_start_x	= -1;
		app.ply_next_pos_start_y	= -1;
		app.ply_next_key_dir		= -1;
		
		app.ply_next_pos_old_x		= -1;
		app.ply_next_pos_old_y		= -1;
		app.ply_next_pos_disp_x		= -1;
		app.ply_next_pos_disp_y		= -1;
		app.ply_next_talk_id		= -1;
		app.ply_next_pos_key		= 0;
		
		app.ply_next_hosei_x		= -1;
		app.ply_next_hosei_y		= -1;

		GSYS.route_ctrl_init(0);
	}
	
	int ply_next_pos_key_get(GameLib app)
	{
		if ( app.sys_save[ KEY_DIR_14 ] == 1){
			return ply_next_pos_key_get2(app);
		}
		int key;
		int dist_x, dist_y;
		dist_x = dist_y = 0;
			
		int push_x, push_y;
		push_x = push_y = 0;
		
		key = 0;
		// Returned key bits are 128 for negative x, 64 for positive x, 1 for negative y and 8 for
		// positive y, and at most one is returned per call.
		int ply_spd = app.gchr_spd[app.plyIdx];
		
		// **かっちり4x4の補正を短距離移動時にはめ込む
		if(app.ply_next_hosei_x != -1 && app.ply_next_hosei_y != -1) {
			int hosei_x_dist = app.ply_next_hosei_x - app.gchr_x[app.plyIdx];
			int hosei_y_dist = app.ply_next_hosei_y - app.gchr_y[app.plyIdx];
			// 絶対値に
			dist_x = hosei_x_dist;
			if(dist_x < 0) {
				dist_x *= -1;
			}
			dist_y = hosei_y_dist;
			if(dist_y < 0) {
				dist_y *= -1;
			}
			
			if( dist_x != 0 ) {
				// A key is produced only when at least one speed step remains; a gap smaller than
				// the speed gives no key and falls through to the target phase, leaving the snap
				// point set.
				if(hosei_x_dist <= -ply_spd) {
					push_x = -1;
					key |= 128;
				}else if(hosei_x_dist >= ply_spd) {
					push_x = 1;
					key |= 64;
				}
			}else if( dist_y != 0 ) {
				if(hosei_y_dist <= -ply_spd) {
					push_y = -1;
					key |= 1;
				}else if(hosei_y_dist >= ply_spd) {
					push_y = 1;
					key |= 8;
				}
			}else{
				// The snap point is cleared only once the player is exactly on it.
				app.ply_next_hosei_x = -1;
				app.ply_next_hosei_y = -1;
			}
		}
		
		if(key != 0) {
			return key;
		}
		
			
		push_x = push_y = 0;
		
		if(app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1) {
			ply_spd = app.gchr_spd[app.plyIdx];
			
			int next_dist_x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
			int next_dist_y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
			
			// Counts the calls in a row where the target is unreached but the position has not
			// changed; each one flips the preferred axis, and the fifth gives up by resetting
			// everything and returning 0.
			if((next_dist_x != 0 || next_dist_y != 0) &&
				 app.ply_next_pos_old_x == app.gchr_x[ app.plyIdx ] &&
				 app.ply_next_pos_old_y == app.gchr_y[ app.plyIdx ] ) 
			{
				app.ply_next_key_dir = (short)((app.ply_next_key_dir + 1) & 1);
				app.ply_next_key_dir_cnt++;
				if ( app.ply_next_key_dir_cnt >= 5) {
					key = 0;
					ply_next_pos_init(app);
					return key;
				}
			}else{
				app.ply_next_key_dir_cnt = 0;
			}
			
			// Stored for the stuck test on the next call.
			app.ply_next_pos_old_x	= app.gchr_x[app.plyIdx];
			app.ply_next_pos_old_y	= app.gchr_y[app.plyIdx];
			dist_x = next_dist_x;
			if(dist_x < 0) {
				dist_x *= -1;
			}
			dist_y = next_dist_y;
			if(dist_y < 0) {
				dist_y *= -1;
			}
			
			int key_x = 0;
			int key_y = 0;
			
			if(dist_x != 0 && app.ply_next_pos_x >= 0) {
				if(next_dist_x <= -ply_spd) {
					key_x |= 128;
					push_x = -1;
				}else if(next_dist_x >= ply_spd) {
					push_x = 1;
					key_x |= 64;
				}
			}
			
			if(dist_y != 0 && app.ply_next_pos_y >= 0) {
				if(next_dist_y <= -ply_spd) {
					push_y = -1;
					key_y |= 1;
				}else if(next_dist_y >= ply_spd) {
					push_y = 1;
					key_y |= 8;
				}
			}
			
			// 実際の透過チェック補正後のデータからの壁判定を追加
			if( key_x != 0 && app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0) {
				if ( GSYS.easy_map_chk(app.gchr_x[app.plyIdx],
									app.gchr_y[app.plyIdx], push_x, 0 ) == 0 ) 
				{
					key_x = 0;
				}
			}
			// 実際の透過チェック補正後のデータから壁判定を追加
			if( key_y != 0 && app.gchr_x[app.plyIdx] % 30 == 0 && app.gchr_y[app.plyIdx] % 30 == 0) {
				if ( GSYS.easy_map_chk(app.gchr_x[app.plyIdx],
									app.gchr_y[app.plyIdx], 0, push_y ) == 0 ) 
				{
					key_y = 0;
				}
			}
			
			// ** 移動すべきストロークが無い場合は移動終了 **
			if(key_x == 0 && key_y == 0) {
				ply_next_pos_init(app);
			}
			
			// The preferred axis is tried first, then the other one, so movement never combines
			// both axes in one key.
			if(app.ply_next_key_dir == 0 && key_x != 0) {
				return key_x;
			}
			if(app.ply_next_key_dir == 1 && key_y != 0) {
				return key_y;
			}
			if(key_x != 0) {
				return key_x;
			}
			if(key_y != 0) {
				return key_y;
			}
		}
		
		// Here key is still 0: no target is set, the move was reset, or the snap phase produced
		// nothing and no target is active.
		return key;
	}
}
