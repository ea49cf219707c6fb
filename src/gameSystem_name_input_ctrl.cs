/*
 * Handles two kinds of input: tap-to-move on the field map and the name-entry keyboard. For taps,
 * touch_pos_chg_key turns a touch into a 60-pixel map tile and works out what lies on it. It then
 * asks next_map_posi_get for a reachable end tile, found by a breadth-first search, and turns the
 * player's current target into joystick bits. touch_pos_chg_key2 is a variant with no route search
 * that heads straight for the tapped tile. The name screen keeps its state in GameLib:
 * name_input_init loads a stored name into input_name, and name_input_ctrl, called repeatedly, is
 * a state machine on selGrp (0 choose character, 1 keyboard, 4 no-room notice, 2 and 3 a yes/no
 * question) that writes codes from name_input_btn_tbl. Any name code of 67 or more takes two slots
 * of input_name, and the second slot holds -1.
 */
using UnityEngine;

public partial class gameSystem
{


	

	

	// Name input keys by mode (0 ABC, 1 abc, 2 123, 3 kana, 4 katakana, 5 symbols): each key's
	// name_str_tbl codes in press order, as the labels of name_input_btn_str_tbl.
	short[][][]  name_input_btn_tbl = name_input_btn_tbl_make();
	// kana keys as (start, count) runs in the 81-code kana block: a, ka, sa, ta, na, ha, ma, ya, ra, wa
	static readonly int[][] name_input_kana_key = {
		new int[] {0, 5, 71, 5}, new int[] {5, 5, 46, 5}, new int[] {10, 5, 51, 5}, new int[] {15, 5, 76, 1, 56, 5},
		new int[] {20, 5}, new int[] {25, 5, 61, 5, 66, 5}, new int[] {30, 5}, new int[] {35, 3, 77, 3},
		new int[] {38, 5}, new int[] {43, 3, 80, 1},
	};
	/// <summary>
	/// Builds the tables with these code ranges: mode 0 gets 0-25 and 229-252, mode 1 gets 26-51
	/// and 253-276, mode 2 gets 52-66, mode 3 gets 67-147, mode 4 gets 148-228, and mode 5 gets
	/// 277-321. Every Greek, kana and symbol code is therefore 67 or more, which is the threshold
	/// the input code uses for two-slot characters.
	/// </summary>
	static short[][][] name_input_btn_tbl_make()
	{
		short[][][] tbl = new short[6][][];
		int m, k, j;
		for(m = 0; m < 2; m++) {
			// nine Latin keys of three letters (YZ two), then six Greek keys of four
			tbl[m] = new short[15][];
			for(k = 0; k < 15; k++) {
				// The key length is 3 for keys 0-7, 2 for key 8 and 4 for keys 9-14.
				tbl[m][k] = new short[k < 8 ? 3 : k == 8 ? 2 : 4];
				for(j = 0; j < tbl[m][k].Length; j++) {
					// Worked example: mode 1, key 2 gives 26+6+j, so codes 32, 33 and 34. Mode 0,
					// key 10 gives 229+0+4+j, so codes 233 to 236.
					tbl[m][k][j] = (short)(k < 9 ? m * 26 + k * 3 + j : 229 + m * 24 + (k - 9) * 4 + j);
				}
			}
		}
		tbl[2] = new short[15][];
		for(k = 0; k < 15; k++) {
			// Each digit key holds a single code, so there is nothing to cycle through.
			tbl[2][k] = new short[] {(short)(52 + k)};
		}
		for(m = 3; m < 5; m++) {
			tbl[m] = new short[10][];
			for(k = 0; k < 10; k++) {
				int[] run = name_input_kana_key[k];
				// The first pass adds up the run counts to size the key's array. For key 0, the
				// runs (0,5) and (71,5) give 10 codes.
				int n = 0;
				for(j = 1; j < run.Length; j += 2) {
					n += run[j];
				}
				tbl[m][k] = new short[n];
				n = 0;
				for(j = 0; j < run.Length; j += 2) {
					for(int c = 0; c < run[j + 1]; c++) {
						// The second pass writes each run in order. Mode 3, key 0 gets 67-71
						// followed by 138-142. Mode 4 adds 81 to each code, giving 148-152 and
						// 219-223.
						tbl[m][k][n++] = (short)(67 + (m - 3) * 81 + run[j] + c);
					}
				}
			}
		}
		tbl[5] = new short[45][];
		for(k = 0; k < 45; k++) {
			// Each symbol key holds one code, from 277 to 321. The symbol page reaches these keys
			// through the selSys page offset rather than the 5x5 grid.
			tbl[5][k] = new short[] {(short)(277 + k)};
		}
		return tbl;
	}
	int				zoom_tx = -1, zoom_ty = -1;		// tile tapped while zoomed, routed once the zoom is back to 1 (-1: none)
	int				flick_end_flg;					// 1 when a flick has just ended: the last touch counts as a tap

	// ---- tap route: next_map_posi_get picks the end tile, next_map_posi_ctrl walks there ----
	public int		route_key_wait;					// frames a new tap route is still refused (0: none)
	int				route_old_x = -1, route_old_y = -1;		// player position the last route was asked from
	int				route_old_gx = -1, route_old_gy = -1;	// last KEY_DIR_16 grid point the player stood on

	/// <summary>
	/// This is the position that next_map_posi_get compares against. The stored grid point is used
	/// in place of x,y only when the route is asked from this exact pixel position.
	/// </summary>
	public void next_map_old_set(int x, int y)
	{
		route_old_x = x;
		route_old_y = y;
	}

	/// <summary>
	/// The point is kept in KEY_DIR_16 grid units, not pixels. touch_pos_chg_key sets it whenever
	/// the player stands exactly on a grid point.
	/// </summary>
	public void next_map_posi_set_old(int gx, int gy)
	{
		route_old_gx = gx;
		route_old_gy = gy;
	}

	// Searches the 60-pixel tiles the player at (x,y) can walk to (under atrWlk[1], with the height
	// rule of the walk check) for the end of a route to the tile at (tx,ty). Returns the end tile in
	// pixels; negated when the tapped tile cannot be stood on (a character, a wall, no way there)
	// and the reachable tile nearest to it stands in; -1,-1 for no route.
	public Pnt.Point2D next_map_posi_get(int x, int y, int tx, int ty, int hit_obj)
	{
		GameLib app = gameLibWork;
		int w = app.map_size_x, h = app.map_size_y;
		int i, cur, nxt, sx, sy, ex, ey, cx, cy, nx, ny, hd, best, best_d, d;

		// Mid-step, the route starts from the grid point the player last stood on.
		if((x % KEY_DIR_16 != 0 || y % KEY_DIR_16 != 0) && x == route_old_x && y == route_old_y && route_old_gx >= 0) {
			x = route_old_gx * KEY_DIR_16;
			y = route_old_gy * KEY_DIR_16;
		}
		// The start tile rounds the pixel position to the nearest tile, with exact halves going
		// down. For example, x=90 gives 119/60 = tile 1, while x=91 gives 120/60 = tile 2. The
		// target tile simply truncates.
		sx = (x + 29) / 60;
		sy = (y + 29) / 60;
		ex = tx / 60;
		ey = ty / 60;
		// The search is refused while route_key_wait runs and when the start lies off the map.
		if(route_key_wait > 0 || x < 0 || y < 0 || sx >= w || sy >= h) {
			return new Pnt.Point2D(-1, -1);
		}
		// A character (not a warp point) or 9999 on the tapped tile: stop beside it.
		bool end_ok = (hit_obj < 0 || (hit_obj >= 1000 && hit_obj != 9999));
		// prev marks visited tiles: -1 means unvisited, and the start points to itself. Since a
		// tile is queued at most once, a queue of w*h entries cannot overflow.
		int[] prev = new int[w * h];
		int[] que = new int[w * h];
		for(i = 0; i < w * h; i++) {
			prev[i] = -1;
		}
		int qh = 0, qt = 0;
		que[qt++] = sx + sy * w;
		prev[sx + sy * w] = sx + sy * w;
		best = sx + sy * w;
		// best starts at the start tile. A later tile replaces it only when strictly nearer by
		// Manhattan distance, so among equal distances the one dequeued first is kept, which is
		// the one fewest steps from the start.
		best_d = System.Math.Abs(ex - sx) + System.Math.Abs(ey - sy);
		while(qh < qt) {
			cur = que[qh++];
			cx = cur % w;
			cy = cur / w;
			d = System.Math.Abs(ex - cx) + System.Math.Abs(ey - cy);
			// A distance of 0, meaning the tapped tile itself, is accepted only when end_ok is
			// set. Otherwise the search settles on a neighbour of the tapped tile.
			if(d < best_d && (d > 0 || end_ok)) {
				best = cur;
				best_d = d;
			}
			for(i = 0; i < 4; i++) {
				// Neighbours are tried in the order right, left, down, up.
				nx = cx + (i == 0 ? 1 : i == 1 ? -1 : 0);
				ny = cy + (i == 2 ? 1 : i == 3 ? -1 : 0);
				nxt = nx + ny * w;
				if(nx < 0 || ny < 0 || nx >= w || ny >= h || prev[nxt] != -1) {
					continue;
				}
				// A neighbour is skipped when it is a forbidden tapped tile, or when its map
				// attribute reaches atrWlk[1].
				if((nx == ex && ny == ey && !end_ok) || map_hit_get(app, app.plyIdx, nx, ny, 0) >= app.atrWlk[1]) {
					continue;
				}
				// One level up or down only off (or onto) a stair; move type 11 ignores heights.
				hd = (app.map_dat_height[nx][ny] & 0xf) - (app.map_dat_height[cx][cy] & 0xf);
				if(hd != 0 && app.gchr_move_type[app.plyIdx] != 11 &&
				   (hd * hd != 1 || !toti_kaidan_chk(app, hd > 0 ? map_hit_get(app, app.plyIdx, cx, cy, 0) : map_hit_get(app, app.plyIdx, nx, ny, 0)))) {
					continue;
				}
				prev[nxt] = cur;
				que[qt++] = nxt;
			}
		}
		// Converts the tile index back to a top-left pixel position. For example, with w=20 and
		// best=43, the result is cx=3*60=180 and cy=2*60=120.
		cx = best % w * 60;
		cy = best / w * 60;
		// (column 0 cannot carry the sign and is handed out as it is)
		if(best != ex + ey * w && cx > 0) {
			// The negated pair tells the caller a different tile stands in for the tapped one.
			// Coordinates are multiples of 60, so they can never equal the -1,-1 that means no
			// route.
			return new Pnt.Point2D(-cx, -cy);
		}
		return new Pnt.Point2D(cx, cy);
	}

	
	// key move
	void touch_pos_chg_key(GameLib app, ref int mjoy, int spd)
	{
		int		px0 = -1;
		int		py0 = -1;
		int		hit_obj = -1;
		int		map_atr;
		
		// When sys_save[KEY_DIR_14] is 1, the routeless touch_pos_chg_key2 handles everything.
		if(app.sys_save[KEY_DIR_14] == 1)
		{
			touch_pos_chg_key2(app, ref mjoy, spd);
			return;
		}
		
		Pnt.Point2D		next_pos = new Pnt.Point2D(0, 0);

		// The player's grid point is stored only when aligned on both axes. This lets a route
		// asked mid-step start from the last grid point.
		if(app.gchr_x[app.plyIdx]%KEY_DIR_16 == 0  &&
		   app.gchr_y[app.plyIdx]%KEY_DIR_16 == 0)
		{
			GSYS.next_map_posi_set_old(app.gchr_x[app.plyIdx]/KEY_DIR_16, 
									   app.gchr_y[app.plyIdx]/KEY_DIR_16);
		}

		app.ply_next_pos_key = 0;

		// When a flick has just ended with no touch current, the last touch position is reused so
		// the flick counts as a tap.
		if(flick_end_flg != 0 &&
		   touch_pos_x[0] == -1  &&
		   last_touch_pos_x[0] != -1)
		{
			touch_pos_x[0] = last_touch_pos_x[0];
			touch_pos_y[0] = last_touch_pos_y[0];
		}
		
		// This block runs for a pending zoomed tile once the zoom is back to 1, or for a fresh
		// touch that is not part of a flick.
		if((layer_zoom[1] == 1 && zoom_tx != -1) || 
			(touch_pos_x[0] != -1 && flick_start_x[0] == -1))
		{
			if(touch_pos_x[0] != -1 && 
			   flick_start_x[0] == -1)
			{
				// A new tap replaces any zoomed tile still waiting.
				zoom_tx = zoom_ty = -1;
			}
			if(zoom_tx != -1 && zoom_tx != 0)
			{
				// The stored tile is consumed once. Both set waits are cleared so the route is
				// asked on this pass.
				if(layer_zoom[1] == 1)
				{
					px0 = zoom_tx;
					py0 = zoom_ty;

					zoom_tx = -1;
					zoom_ty = -1;

					app.ply_next_pos_set_wait = 0;
					
					GSYS.route_key_wait = 0;
				}
			}
			else
			{
				// Undoes the zoom about the screen centre (480,320), adds the scroll and snaps to
				// the tile grid. For example, a touch at x=780 with zoom 2 and scr_x 120 gives
				// 300/2+480 = 630, then 750/60*60 = 720.
				float	x = (float)(touch_pos_x[0] - 480);
				float	y = (float)(touch_pos_y[0] - 320);
				x = (x)/layer_zoom[1] + 480;
				y = (y)/layer_zoom[1] + 320;
				px0 = (((int)x + app.scr_x)/60) * 60;
				py0 = (((int)y + app.scr_y)/60) * 60;

				if(layer_zoom[1] != 1)
				{
					// While zoomed, the tile is kept so the tap is routed again once the zoom is
					// 1. The route is still asked now as well.
					zoom_tx = px0;
					zoom_ty = py0;
				}
			}
			
			// hit_obj ends up as one of the following: a box or character index from the two hit
			// checks; -1 for nothing; 1000 plus a warp index for a walkable warp tile; or 9999 for
			// a blocked tile while scr_flg[KEY_DIR_23] is set.
			map_atr = map_hit_get(app, app.plyIdx, px0/60, py0/60, 0);
			
			if(app.scr_flg[KEY_DIR_23] == 0)
			{
				hit_obj = chr_box_hit_chk(app, app.plyIdx, 
										(short)(px0/60*60), (short)(py0/60*60));
				if(hit_obj == -1)
				{
					hit_obj = chr_hit_chk(app, app.plyIdx, 
											(short)(px0/60*60), (short)(py0/60*60), 0);
					if(hit_obj < 0)
					{
						if(map_atr >= app.atrWlk[1])
						{
							hit_obj = -1;
						}
						else
						{
							int	idx = gctrl_worp_idx_search(app, app.plyIdx, 
										(short)(px0/60*60), (short)(py0/60*60));
							if(idx >= 0)
							{
								hit_obj = 1000+idx;
							}
						}
					}
					else if(app.scr_hensu[299] <= 2 && 
							hit_obj == 1)
					{
						if(map_atr >= app.atrWlk[1])
						{
							hit_obj = -1;
						}
						else
						{
							hit_obj = -1;
						}
					}
				}
			}
			else if(map_atr >= app.atrWlk[1])
			{
				hit_obj = 9999;
			}


			// Records the position the route is asked from, which next_map_posi_get compares
			// against its own x,y.
			GSYS.next_map_old_set(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);


			// After a route is accepted, ply_next_pos_set_wait is set to 8 below. Route requests
			// stay shut until it is back to 0 or less.
			if(app.ply_next_pos_set_wait <= 0)
			{
				Pnt.Point2D	pos = new Pnt.Point2D(0, 0);

				pos = GSYS.next_map_posi_get(	
							app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 
							px0, py0, hit_obj);

				// If there is no route, or ply_next_pos_wait is nonzero, both the touch and the
				// remembered touch are dropped so the same tap is not tried again.
				if(pos.x != -1  && 
				   pos.y != -1  && 
				   app.ply_next_pos_wait == 0)
				{
					// A negative x marks a substitute end tile. The sign is undone and the
					// destination marker is cleared, so no marker appears on a tile the player
					// cannot reach.
					if(pos.x < 0)
					{
						pos.x *= -1;
						pos.y *= -1;
						
						ply_next_pos_set(app, pos.x, pos.y, hit_obj);

						app.ply_next_pos_disp_x = -1;
						app.ply_next_pos_disp_y = -1;
					}
					else
					{
						ply_next_pos_set(app, pos.x, pos.y, hit_obj);
					}

					px0 = pos.x;
					py0 = pos.y;
					
					// The first step of the route is set at once with hit value -2, so movement
					// starts on this pass.
					next_pos = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

					if(next_pos.x != -1)
					{
						ply_next_pos_set(app, next_pos.x, next_pos.y, -2);
					}

					app.ply_next_pos_wait = 0;
					app.ply_next_pos_set_wait = 8;
				}
				else
				{
					touch_pos_x[0] = touch_pos_y[0] = last_touch_pos_x[0] = last_touch_pos_y[0] = -1;
				}
			}
			
			if(app.ply_next_pos_wait != 0)
			{
				// With ply_next_pos_wait nonzero, the route is reset and the touch is dropped.
				GSYS.route_ctrl_init(0);
				touch_pos_x[0] = -1;
				touch_pos_y[0] = -1;
			}
		}

		// A new route step is taken when there is no target and the player is grid-aligned, or
		// when the player has just reached the current target.
		if(((app.ply_next_pos_x == -1  || app.ply_next_pos_y == -1) && 
		    app.gchr_x[app.plyIdx]%KEY_DIR_16 == 0  && 
		    app.gchr_y[app.plyIdx]%KEY_DIR_16 == 0)  || 
		    (app.ply_next_pos_x == app.gchr_x[app.plyIdx] && app.ply_next_pos_y == app.gchr_y[app.plyIdx]))
		{
			next_pos = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);

			if(next_pos.x != -1)
			{
				// A step that equals the player's own grid point is not set again.
				if(next_pos.x != app.gchr_x[app.plyIdx]/KEY_DIR_16*KEY_DIR_16  || 
				   next_pos.y != app.gchr_y[app.plyIdx]/KEY_DIR_16*KEY_DIR_16)
				{
					ply_next_pos_set(app, next_pos.x, next_pos.y, -2);
				}
			}
			else
			{
				// next_map_posi_ctrl returned -1, so -1 is passed on with hit value -3.
				ply_next_pos_set(app, next_pos.x, next_pos.y, -3);
			}
		}

		// Target positions are turned into key bits only when no key is pressed and no wait runs.
		// A real key press, or a running wait, drops any target and resets the route with
		// route_ctrl_init(1).
		if(mjoy == 0  && 
		   app.ply_next_pos_wait == 0)
		{
			mjoy = ply_next_pos_key_get(app);
		}
		else if(app.ply_next_pos_x != -1  || 
				app.ply_next_pos_y != -1)
		{
			ply_next_pos_init(app);
			GSYS.route_ctrl_init(1);
		}

		// With no target, the marker and talk id are cleared. Otherwise the key bits derived this
		// pass are kept in ply_next_pos_key.
		if(app.ply_next_pos_x == -1  && 
		   app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = mjoy;
		}
	}


	// ------------------------------------------------
	// key move
	void ply_next_pos_set2(GameLib app, int x, int y, int talk_id)
	{
		// Sets the target and its marker to the same point, stored as short values.
		app.ply_next_pos_x = (short)x;
		app.ply_next_pos_y = (short)y;

		app.ply_next_pos_disp_x = app.ply_next_pos_x;
		app.ply_next_pos_disp_y = app.ply_next_pos_y;

		app.ply_next_talk_id = (short)talk_id;
	}

	// pos add  -- key move
	void ply_next_pos_add(GameLib app, int ofx, int ofy)
	{
		// Moves the target and its marker together, so the marker keeps following the target.
		app.ply_next_pos_x += (short)ofx;
		app.ply_next_pos_y += (short)ofy;

		app.ply_next_pos_disp_x += (short)ofx;
		app.ply_next_pos_disp_y += (short)ofy;
	}

	// key move
	void ply_next_pos_init2(GameLib app)
	{
		// A value of -1 on both axes means no target. The key bits and the not-moved counter are
		// also cleared.
		app.ply_next_pos_x = -1;
		app.ply_next_pos_y = -1;

		app.ply_next_pos_disp_x = -1;
		app.ply_next_pos_disp_y = -1;
		
		app.ply_next_talk_id = -1;
		app.ply_next_pos_key = 0;

		app.ply_next_move_not_cnt = 0;
	}

	// key move
	int ply_next_pos_key_get2(GameLib app)
	{
		// Bit 128 is set for a target to the left (smaller x), 64 for right, 1 for smaller y and 8
		// for larger y.
		int		joy = 0;

		int		spd;

		spd = app.gchr_spd[app.plyIdx];

		if(app.ply_next_pos_x >= 0)
		{
			int		gx = app.ply_next_pos_x - app.gchr_x[app.plyIdx];

			// There is a dead zone narrower than one step: with spd 4, a gap of 3 pixels sets no
			// bit. An axis whose target is negative is ignored.
			if(gx <= -spd)
			{
				joy |= 128;
			}
			else if(gx >= spd)
			{
				joy |= 64;
			}
		}

		if(app.ply_next_pos_y >= 0)
		{
			int		gy = app.ply_next_pos_y - app.gchr_y[app.plyIdx];

			if(gy <= -spd)
			{
				joy |= 1;
			}
			else if(gy >= spd)
			{
				joy |= 8;
			}
		}

		return joy;
	}

	// key move
	void touch_pos_chg_key2(GameLib app, ref int mjoy, int spd)
	{
		int		map_atr;
		
		int		hit_obj = -1;

		app.ply_next_pos_key = 0;

		if(flick_end_flg != 0 &&
		   touch_pos_x[0] == -1  &&
		   last_touch_pos_x[0] != -1)
		{
			touch_pos_x[0] = last_touch_pos_x[0];
			touch_pos_y[0] = last_touch_pos_y[0];
		}

		
		if(touch_pos_x[0] != -1 && 
		   flick_start_x[0] == -1)
		{
			// The tap goes straight to its tile's top-left pixel. There is no zoom correction and
			// no route search.
			int		ox = (touch_pos_x[0] + app.scr_x)/60*60;
			int		oy = (touch_pos_y[0] + app.scr_y)/60*60;

			map_atr = map_hit_get(app, app.plyIdx, ox/60, oy/60, 0);
			
			if(app.scr_flg[KEY_DIR_23] == 0)
			{
				hit_obj = chr_hit_chk(app, app.plyIdx, (short)ox, (short)oy, 0);
				if(hit_obj < 0)
				{
					// Unlike touch_pos_chg_key, a blocked tile is marked 9999 in both
					// scr_flg[KEY_DIR_23] states.
					if(map_atr >= app.atrWlk[1])
					{
						hit_obj = 9999;
					}
					else
					{
						int		idx = gctrl_worp_idx_search(app, app.plyIdx, 
															(short)ox, (short)oy);
						if(idx >= 0)
						{
							hit_obj = 1000+idx;
						}
					}
				}
				else if(app.scr_hensu[299] <= 2  && 
						hit_obj == 1)
				{
					if(map_atr >= app.atrWlk[1])
					{
						// While scr_hensu[299] is 2 or less, a hit on object 1 becomes 9999 on a
						// blocked tile and -1 otherwise.
						hit_obj = 9999;
					}
					else
					{
						hit_obj = -1;
					}
				}
			}
			else if(map_atr >= app.atrWlk[1])
			{
				hit_obj = 9999;
			}

			if(app.ply_next_pos_wait == 0)
			{
				ply_next_pos_set(app, ox, oy, hit_obj);
			}
			else
			{
				// A tap made while ply_next_pos_wait runs is dropped rather than queued.
				touch_pos_x[0] = -1;
				touch_pos_y[0] = -1;
			}
		}

		if(mjoy == 0)
		{
			if(app.ply_next_pos_x >= 0)
			{
				int		gx = app.ply_next_pos_x - app.gchr_x[app.plyIdx];

				if(gx <= -spd)
				{
					mjoy |= 128;
				}
				else if(gx >= spd)
				{
					mjoy |= 64;
				}
				else
				{
					// An axis within spd of its target is cleared to -1. Once both axes are
					// cleared, the target is gone and the marker is cleared below.
					app.ply_next_pos_x = -1;
				}
			}

			if(app.ply_next_pos_y >= 0)
			{
				int		gy = app.ply_next_pos_y - app.gchr_y[app.plyIdx];

				if(gy <= -spd)
				{
					mjoy |= 1;
				}
				else if(gy >= spd)
				{
					mjoy |= 8;
				}
				else
				{
					app.ply_next_pos_y = -1;
				}
			}
		}
		else if(app.ply_next_pos_x != -1  || 
				app.ply_next_pos_y != -1)
		{
			// A real key press cancels the tapped target.
			ply_next_pos_init2(app);
		}

		if(app.ply_next_pos_x == -1  && 
		   app.ply_next_pos_y == -1)
		{
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			
			app.ply_next_talk_id = -1;
		}
		else
		{
			app.ply_next_pos_key = mjoy;
		}
	}


	// ------------------------------------------------
	// name input
	void name_input_init(GameLib app, int chr)
	{

		app.selGrp = 0;
		app.selEqu = 0;

		app.show_chr = 0;

		app.selOpt = 0;
		app.selOptSta = 0;

		app.genCnt = 0;
		app.genFlg = 0;

		app.selUse = 0;
		app.selSys = 0;

		app.itemIdx = 0;
		app.itemIdxSta = 0;

		app.name_input_on_flg = 0;

		app.name_input_cnt = 0;

		// Key sprites stay hidden until the screen is left, where key_spr_not_draw is set back to
		// 0.
		shared_data.key_spr_not_draw = 1;

		app.player_max = (sbyte)player_num_get(app);

		sel_ctrl_init(app, 1, app.selEqu, app.player_max);

		app.sftKeyChg = 3;

		app.name_input_end_chk = 0;

		// With -1, the screen starts on character choice (selGrp 0). Any other value goes straight
		// to the keyboard for that character.
		app.input_chr_no = (short)chr;

		if(app.input_chr_no != -1)
		{
			if(chr < 5)
			{
				app.show_chr = (sbyte)btl_narabi_idx_get(app, chr);
			}
			else
			{
				app.show_chr = (sbyte)chr;
			}

			app.selGrp = 1;

			app.name_input_idx = 0;

			for(int i = 0; i < 10; i++)
			{
				int []	st_adr = new int[1] {0};

				if(chr < 5)
				{
					// Each stored name takes 20 bytes in scr_flg from 1112 onward, ten codes of
					// two bytes each. The slot is chosen by the party entry in
					// scr_hensu[269+show_chr] when chr is below 5.
					st_adr[0] = 1112 + app.scr_hensu[269+app.show_chr]*10*2;
				}
				else
				{
					st_adr[0] = 1112 + app.show_chr*10*2;
				}

				// Each code is read low byte first. For example, bytes 5 and 0 give 5, while bytes
				// 0xff and 0xff give 0xffff, which becomes the short -1 (an empty slot).
				app.input_name[i] = (short)(	(app.scr_flg[st_adr[0] + i*2    ] & 0xff) |
											   ((app.scr_flg[st_adr[0] + i*2 + 1] & 0xff) << 8));

				// Since && binds tighter than ||, a slot is counted when it holds a code or when
				// it follows a two-slot code. For example, codes 70, -1, 5, -1 give name_input_idx
				// 3.
				if(i > 0  &&  app.input_name[i-1] >= 67  ||
				   app.input_name[i] != -1)
				{
					app.name_input_idx++;
				}
			}

			// The keyboard opens in the first kana mode (3) when japan is set, and in mode 0
			// otherwise.
			if(japan)
			{
				app.name_input_mode = 3;
			}
			else
			{
				app.name_input_mode = 0;
			}

			app.name_input_end_chk = 1;
		}
	}

	// ------------------------------------------------
	// name input
	void name_input_ctrl(GameLib app, int input_mode)
	{
		int		i;
		int		j;
		int		k;
		int		idx;

		int		pas_on = 0;
		int		flag = 0;

		int		idx_max = 10;       
	
		if(input_mode == 0)
		{
			// Only input_mode 0 sets this drawing bit and uses a 10-slot name. Other modes cap the
			// name at KEY_DIR_4 slots.
			app.cptDrw |= 0x10000;		
		}
		else
		{
			idx_max = KEY_DIR_4;		
		}
		


		// charactor name input
		if(app.selGrp == 0)
		{
			if((app.joyCnt & (_KEY_DIR_SELECT|DEF_KEY_MOVE)) == 0)
			{
				// Touch buttons arrive as bits 14-18 of joyTrg. Tapping the button already chosen,
				// or any button when touch_mode is nonzero, counts as a confirm through flag.
				if((app.joyTrg & (((long)1 << 19)-(1 << 14)) & ~(_KEY_DIR_SELECT|_KEY_DIR_SOFT1)) != 0)
				{
					j = get_sc_key_idx(app.joyTrg & (((long)1 << 19)-(1 << 14)) & ~(_KEY_DIR_SELECT|_KEY_DIR_SOFT1));

					if(j != app.show_chr)
					{
						app.show_chr = (sbyte)j;

						if(touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
						{
							flag = 1;
						}
					}
					else
					{
						flag = 1;
					}
				}
			}

			if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);

				// Cancelling here leaves the screen: scr_hensu[276] and [277] are set and key
				// sprites are shown again.
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;

				app.not_flip_cnt = 1;
				shared_data.key_spr_not_draw = 0;
			}
			else if((app.joyTrg & _KEY_DIR_SELECT) != 0  || 
					flag == 1)
			{
				snd_req_sub(app, KEY_DIR_10, 1);

				app.selGrp = 1;

				app.selEqu = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;

				app.name_input_idx = 0;

				for(i = 0; i < 10; i++)
				{
					int		[]st_adr = new int[1] {0};

					// The name is loaded exactly as in name_input_init, but always through the
					// party entry in scr_hensu[269+show_chr].
					st_adr[0] = 1112 + app.scr_hensu[269+app.show_chr]*10*2;

					app.input_name[i] = (short)(	(app.scr_flg[st_adr[0] + i*2    ] & 0xff) |
												   ((app.scr_flg[st_adr[0] + i*2 + 1] & 0xff) << 8));

					if(i > 0  &&  app.input_name[i-1] >= 67  ||
					   app.input_name[i] != -1)
					{
						app.name_input_idx++;
					}
				}

				if(japan)
				{
					app.name_input_mode = 3;
				}
				else
				{
					app.name_input_mode = 0;
				}

				app.name_input_end_chk = 1;
			}
			else if(app.player_max > 1)
			{
				app.show_chr = (sbyte)sel_ctrl(app);
			}
			
		}


		// name input 
		else if(app.selGrp == 1)
		{
			if((app.joyCnt  & (_KEY_DIR_SELECT|DEF_KEY_MOVE)) == 0  && 
			   app.selOptSta == 0)
			{
				// The keyboard is a 5x5 grid of touch bits 14-38, indexed by row = itemIdx/5 and
				// column = itemIdx%5. Touch is ignored while the symbol page (selOptSta) is open.
				if((app.joyTrg & (((long)1 << 39)-(1 << 14)) & ~(_KEY_DIR_SELECT|_KEY_DIR_SOFT1)) != 0)
				{
					j = get_sc_key_idx(app.joyTrg & (((long)1 << 39)-(1 << 14)) & ~(_KEY_DIR_SELECT|_KEY_DIR_SOFT1));

					if(j != app.itemIdx)
					{
						app.itemIdx = (sbyte)j;

						if(touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
						{
							flag = 1;
						}
					}
					else
					{
						flag = 1;
					}
				}
			}
			
			j = 0;
			// genCnt is the multi-tap window. While it runs, a press on a key can cycle the
			// pending code. When it reaches 0, the cursor moves past the code, by two slots for a
			// code of 67 or more. Input handling is skipped on that pass (j=1).
			if(app.genCnt > 0)
			{
				app.genCnt--;
				if(app.genCnt == 0)
				{
					app.name_input_cnt = 0;

					idx = app.input_name[app.name_input_idx];

					if(app.name_input_idx < idx_max)
					{
						app.name_input_idx++;

						if(idx >= 67)
						{
							app.name_input_idx++;
						}
					}

					if(app.selOptSta == 0  &&
					   app.name_input_idx > 0)
					{
						app.name_input_end_chk = 1;
					}

					j = 1;
				}
			}

			if(j == 0)
			{
				if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					// On the main keyboard, cancel opens the quit question (selGrp 3, cursor on
					// yes) in input_mode 0, or ends the other mode through bcombo_name_end. On the
					// symbol page, cancel returns to the main keyboard at the saved cursor and
					// mode.
					if(input_mode == 0)
					{
						snd_req_sub(app, KEY_DIR_10, 1);
					}

					if(app.selOptSta == 0)
					{
						if(input_mode == 0)
						{
							app.selGrp = 3;
							
							app.selAsk = 1;
							
							app.name_input_end_chk = 0;
						}
						else
						{
							app.not_flip_cnt = 1;
							app.bcombo_name_end = 1;
						}
					}
					else
					{
						app.genFlg = 0;

						app.selOptSta = 0;
						app.itemIdx = app.menu_csr;
						app.itemIdxSta = 0;
						
						app.name_input_mode = (short)app.menu_idx_start;

						if(app.name_input_idx > 0)
						{
							app.name_input_end_chk = 1;
						}
					}
				}
				else if(app.genFlg != 0 && (app.joyCnt & DEF_KEY_MOVE) != 0)
				{
					if(app.genFlg == 1)
					{
						if((app.joyCnt & 128) != 0)
						{
							app.selUse = 2;
							app.genFlg = 2;
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else if((app.joyCnt & 64) != 0)
						{
							// Moving right from the left button enters the grid at item 9 (row 3,
							// column 0).
							app.itemIdx = 3*3;
							app.genFlg = 0;
							snd_req_sub(app, KEY_DIR_9, 1);
						}
					}
					else
					{
						if((app.joyCnt & 1) != 0)
						{
							app.selUse--;
							if(app.selUse < 0)
							{
								app.selUse = 2;
							}
						}
						else if((app.joyCnt & 8) != 0)
						{
							app.selUse++;
							if(app.selUse >= 3)
							{
								app.selUse = 0;
							}
						}
						else if((app.joyCnt & 128) != 0)
						{
							// Leaving the right column to the left lands on column 2 of row
							// selUse+1. For example, selUse 0 gives item 5.
							app.itemIdx = 3*(app.selUse+2) - 1;
							app.genFlg = 0;
						}
						else
						{
							// Moving right from the bottom right button wraps to the left button.
							// Any other right button goes to column 0 of row selUse+1.
							if(app.selUse == 2)
							{
								app.selUse = 3;
								app.genFlg = 1;
							}
							else
							{
								app.itemIdx = 3*(app.selUse+1);
								app.genFlg = 0;
							}
						}

						snd_req_sub(app, KEY_DIR_9, 1);
					}
				}
				else if(app.selOptSta == 0)
				{
					if((app.joyTrg & _KEY_DIR_SELECT) != 0  || 
					   flag == 1)
					{
						// Column 0 holds modes 0-2 in rows 0-2 and delete in row 3. Column 4 holds
						// modes 3-5 in rows 0-2, with done below. Columns 1-3 hold the character
						// keys. Row 4 of column 0 does nothing.
						k = app.itemIdx%5;
						if(k == 0)
						{
							i = app.itemIdx/5;

							if(i < 3)
							{
								app.name_input_mode = (short)i;
								
								snd_req_sub(app, KEY_DIR_10, 1);

								app.name_input_on_flg = 1;
							}
							else if(i == 3  && 
									app.name_input_idx > 0)
							{
								// Delete removes the last code. If that code was the second slot
								// after a code of 67 or more, both slots are cleared. Within the
								// multi-tap window, only the pending code is cleared.
								if(app.genCnt == 0)
								{
									app.name_input_idx--;
									app.input_name[app.name_input_idx] = -1;

									if(app.name_input_idx > 0  && 
									   app.input_name[app.name_input_idx-1] >= 67)
									{
										app.name_input_idx--;
										app.input_name[app.name_input_idx] = -1;
									}
								}
								else
								{
									app.genCnt = 0;
									app.input_name[app.name_input_idx] = -1;
								}

								if(app.name_input_idx == 0)
								{
									app.name_input_end_chk = 0;
								}

								snd_req_sub(app, KEY_DIR_10, 1);

								app.name_input_on_flg = 1;
							}
						}
						else if(k == 4)
						{
							i = app.itemIdx/5;

							if(i < 3)
							{
								idx = app.name_input_mode;
								app.name_input_mode = (short)(i + 3);

								snd_req_sub(app, KEY_DIR_10, 1);

								app.name_input_on_flg = 1;

								if(i == 2)
								{
									// Mode 5 opens the symbol page. The cursor and the previous
									// mode are saved in menu_csr and menu_idx_start so that cancel
									// or the return button can restore them.
									app.selOptSta = 1;

									app.menu_csr = app.itemIdx;
									app.itemIdx = 0;

									app.selOpt = 0;

									app.menu_idx_start = idx;

									app.name_input_on_flg = 0;
									app.name_input_end_chk = 0;
								}
							}
							else
							{
								// Done opens the save question only when at least one code has
								// been entered (name_input_end_chk).
								if(app.name_input_end_chk != 0)
								{
									snd_req_sub(app, KEY_DIR_10, 1);

									app.selGrp = 2;
									
									app.selAsk = 1;
								}
							}
						}
						else
						{
							i = app.itemIdx/5;

							j = app.itemIdx%5 - 1;

							// The key index is row*3 + (column-1). For example, item 7 is row 1,
							// column 2, giving idx 4. Keys past the mode's table length do nothing
							// (pas_on).
							idx = i*3 + j;

							k = name_input_btn_tbl[app.name_input_mode].Length;

							pas_on = 0;

							if((app.name_input_mode == 0  && idx >= k)  || 
							   (app.name_input_mode == 1  && idx >= k)  || 
							   (app.name_input_mode == 2  && (idx >= k || 
							   								 name_input_btn_tbl[app.name_input_mode][idx][0] == -1))  || 
							   (app.name_input_mode >= 3 && app.name_input_mode < 5 && idx >= k)  || 
							   (app.name_input_mode == 5  && idx >= KEY_DIR_1))
							{
								pas_on = 1;
							}

							if(pas_on == 0)
							{
								// Modes below 3 need one free slot. Kana modes need two, because
								// every kana code is 67 or more.
								if((app.name_input_mode < 3  && 
									 app.name_input_idx < idx_max)  || 
								   (app.name_input_mode >= 3 && 
									 app.name_input_idx+1 < idx_max))
								{
									k = name_input_btn_tbl[app.name_input_mode][idx].Length;

									int		org_type = -1;
									int		org_cond = -1;

									int		now_type;
									int		now_cond;

									int		now_chr = app.input_name[app.name_input_idx];

									if(now_chr != -1)
									{
										org_type = get_input_info(app, now_chr, out org_cond);
									}

									if(now_chr == -1)
									{
										app.name_input_cnt = 0;

										// An empty slot starts the key at its first code. A code
										// of 67 or more in modes 0 or 1 (the keys from 9 on) shows
										// the no-room notice when fewer than two slots remain.
										if(app.name_input_mode < 3  && 
										   name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt] >= 67  && 
										   app.name_input_idx+1 >= idx_max)
										{
											pas_on = 1;
										}
									}
									else
									{
										if(app.name_input_cnt >= k)
										{
											app.name_input_cnt = 0;
										}

										now_type = get_input_info(app, name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt], out now_cond);
										// The count cycles when the pending code has the same
										// get_input_info type and condition as the key's code at
										// the current count, and that type is not 2 or 5.
										// Otherwise the count restarts at 0.
										if(now_type != 2  && 
										   now_type != 5  && 
										   org_type == now_type && 
										   now_cond == org_cond)
										{
											app.name_input_cnt++;
											if(app.name_input_cnt >= k)
											{
												app.name_input_cnt = 0;
											}
										}
										else
										{
											app.name_input_cnt = 0;
											
											// The room check counts the pending code as committed,
											// at two slots if it is 67 or more. It shows the
											// notice when the key's first code would not fit.
											k = app.name_input_idx;
											if(k < idx_max)
											{
												k++;
												if(now_chr >= 67)
												{
													k++;
												}
											}

											if(k >= idx_max  || 
											   (name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt] >= 67  && 
											   (k+1) >= idx_max))
											{
												pas_on = 1;
											}
										}
									}

									if(pas_on == 0)
									{
										app.input_name[app.name_input_idx] = 
														name_input_btn_tbl[app.name_input_mode][idx][app.name_input_cnt];

										if(app.input_name[app.name_input_idx] >= 67)
										{
											// For a two-slot code, the second slot is held at -1.
											// Name building and the slot counting in
											// name_input_init both rely on this.
											app.input_name[app.name_input_idx+1] = -1;
										}

										snd_req_sub(app, KEY_DIR_10, 1);

										app.genCnt = KEY_DIR_21;

										app.name_input_on_flg = 1;
									}
									else
									{
										snd_req_sub(app, KEY_DIR_10, 1);

										app.selGrp = 4;

										app.name_input_end_chk = 0;
									}
								}
								else
								{
									snd_req_sub(app, KEY_DIR_10, 1);

									app.selGrp = 4;

									app.name_input_end_chk = 0;
								}
							}
						}
					}
					else
					{
						i = app.itemIdx;

						if(japan  || 
						   (i % 5) != 4  || 
						   (app.joyCnt & (1|8)) == 0)
						{
							// After the grid cursor moves, the lines below adjust positions that
							// have no button. In the English layout, column 4 ignores up and down.
							item_csr_ctrl(app, 5, KEY_DIR_11, 5);

		// japanese version -------------------
							if(japan)
							{

								if((i % 5) == 0)		
								{
									// When a move leaves the cursor on row 4 of column 0 or column
									// 4, that row is stepped over: moving up lands on row 3, and
									// moving down wraps to row 0.
									if((app.joyCnt & 1) != 0  &&
									    (app.itemIdx/5) == 4)
									{
										app.itemIdx -= 5;
									}
									else if((app.joyCnt & 8) != 0  &&
									         (app.itemIdx/5) == 4)
									{
										app.itemIdx = 0;							
									}
								}
								else if((i % 5) == 4)		
								{
									if((app.joyCnt & 1) != 0  &&
									    (app.itemIdx/5) == 4)
									{
										app.itemIdx -= 5;
									}
									else if((app.joyCnt & 8) != 0  &&
									         (app.itemIdx/5) == 4)
									{
										app.itemIdx = 4;							
									}
								}
								else if((i / 5) == 4)			
								{
									// Row 4 skips its outer columns: going left onto column 0
									// lands on column 3, and going right onto column 4 lands on
									// column 1.
									if((app.joyCnt & 128) != 0  &&
									    (app.itemIdx%5) == 0)
									{
										app.itemIdx = (app.itemIdx/5)*5+3;
									}
									else if((app.joyCnt & 64) != 0  &&
									        (app.itemIdx%5) == 4)
									{
										app.itemIdx = (app.itemIdx/5)*5+1;
									}
								}
							}

		// english version ------------------

							else
							{
								if((i % 5) == 0)		
								{
									if((app.joyCnt & 1) != 0  &&
									    (app.itemIdx/5) == 4)
									{
										app.itemIdx -= 5;
									}
									else if((app.joyCnt & 8) != 0  &&
									         (app.itemIdx/5) == 4)
									{
										app.itemIdx = 0;
									}
								}
								else if((i / 5) == 4)			
								{
									if((app.joyCnt & 128) != 0  &&
									    (app.itemIdx%5) == 0)
									{
										app.itemIdx = (app.itemIdx/5)*5+3;
									}
									else if((app.joyCnt & 64) != 0  &&
									        (app.itemIdx%5) == 4)
									{
										app.itemIdx = (app.itemIdx/5)*5+1;
									}
								}
								else if((app.joyCnt & 128) != 0  &&		  // 折り返しの左右移動
								        (app.itemIdx%5) == 4)
								{
									// In the English layout, every horizontal entry into column 4
									// above row 4 lands on item 19 (row 3, column 4), the done
									// button.
									app.itemIdx = 19;
								}
								else if((app.joyCnt & 64) != 0  &&
								        (app.itemIdx%5) == 4)
								{
									if((app.itemIdx/5) == 4)
									{
										app.itemIdx = (app.itemIdx/5)*5 + 1;
									}
									else
									{
										app.itemIdx = 19;
									}
								}
							}
						}
					}
				}

			// change
				else
				{
					if((app.joyCnt & (_KEY_DIR_SELECT|DEF_KEY_MOVE)) == 0)
					{
						// On the symbol page, touch bits 14-17 pick a side button, placed on the
						// left when _KEY_DIR_3 is held and on the right otherwise. Bits 18-32 pick
						// one of the 15 symbol keys.
						if((app.joyTrg & (((long)1 << 18) - (1 << 14))) != 0)
						{
							app.selUse = get_sc_key_idx(app.joyTrg & 
														 (((long)1 << 18) - (1 << 14)));
							flag = 1;
							
							if((app.joyCnt & _KEY_DIR_3) != 0)
							{
								app.genFlg = 1;
							}
							else
							{
								app.genFlg = 2;
							}
						}
						else if((app.joyTrg & (((long)1 << 33) - (1 << 18))) != 0)
						{
							app.itemIdx = get_sc_key_idx(app.joyTrg & 
														  (((long)1 << 33) - (1 << 18))) - 4;
							app.genFlg = 0;
							flag = 1;
						}
					}

					if((app.joyTrg & _KEY_DIR_SELECT) != 0  || 
					   flag == 1)
					{
						if(app.genFlg == 0)
						{
							// Every symbol code is 67 or more, so two free slots are needed.
							// selSys is the page offset into the mode 5 table.
							if((app.name_input_idx+1) < idx_max)
							{
								i = app.selSys + app.itemIdx;

								app.name_input_cnt = 0;

								if(i < name_input_btn_tbl[app.name_input_mode+app.selOpt].Length)
								{
									app.input_name[app.name_input_idx] = 
											name_input_btn_tbl[app.name_input_mode+app.selOpt][i][app.name_input_cnt];

									app.input_name[app.name_input_idx+1] = -1;

									snd_req_sub(app, KEY_DIR_10, 1);
									
									app.genCnt = KEY_DIR_21;
									
									app.name_input_on_flg = 1;
								}
							}
							else
							{
								snd_req_sub(app, KEY_DIR_10, 1);

								app.selGrp = 4;
							}

							app.genFlg = 0;
						}
						else
						{
							snd_req_sub(app, KEY_DIR_10, 1);

							if(app.selUse == 0)
							{
								// Pages move by KEY_DIR_1 keys. Paging back past 0 goes to
								// KEY_DIR_16, and paging forward to KEY_DIR_31 or beyond goes to
								// 0.
								app.selSys -= KEY_DIR_1;

								if(app.selSys < 0)
								{
									app.selSys = KEY_DIR_16;
								}

								app.name_input_on_flg = 1;
							}
							else if(app.selUse == 1)
							{
								app.selSys += KEY_DIR_1;

								if(app.selSys >= KEY_DIR_31)
								{
									app.selSys = 0;
								}

								app.name_input_on_flg = 1;
							}
							else if(app.selUse == 2)
							{
								app.genFlg = 0;

								app.selOptSta = 0;
								app.itemIdx = app.menu_csr;
								app.selSys = 0;
								
								app.name_input_mode = (short)app.menu_idx_start;

								if(app.name_input_idx > 0)
								{
									app.name_input_end_chk = 1;
								}
							}
							else if(app.name_input_idx > 0)
							{
								// Same delete rule as on the main keyboard.
								if(app.genCnt == 0)
								{
									app.name_input_idx--;
									app.input_name[app.name_input_idx] = -1;

									if(app.name_input_idx > 0  && 
									   app.input_name[app.name_input_idx-1] >= 67)
									{
										app.name_input_idx--;
										app.input_name[app.name_input_idx] = -1;
									}
								}
								else
								{
									app.genCnt = 0;
									app.input_name[app.name_input_idx] = -1;
								}

								app.name_input_on_flg = 1;
							}
						}
					}
					else
					{
						i = app.itemIdx;
						item_csr_ctrl(app, 5, KEY_DIR_1, 3);

						// Moving past the grid's left edge selects the left button. Moving past
						// the right edge selects a right button by row: rows 0-1 give selUse 0,
						// row 2 gives 1, and rows 3-4 give 2.
						if(((app.joyCnt & 128) != 0  &&
						     (i % 3) == 0)  || 
						   ((app.joyCnt & 64) != 0  &&
						     (i % 3) == 2))
						{
							if((i%3) == 0)
							{
								app.genFlg = 1;
								app.selUse = 3;
							}
							else
							{
								app.genFlg = 2;
								if(i/3 < 2)
								{
									app.selUse = 0;
								}
								else if(i/3 >= 3)
								{
									app.selUse = 2;
								}
								else
								{
									app.selUse = 1;
								}
							}
						}
					}
				}
			}
		}


		// cancel ok
		else if(app.selGrp == 4)
		{
			// Any of touch bit 14, select or cancel closes the notice and returns to the keyboard.
			if((app.joyTrg & ((1 << 14) | _KEY_DIR_SELECT | _KEY_DIR_SOFT1)) != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);

				app.selGrp = 1;

				if(app.name_input_idx > 0)
				{
					app.name_input_end_chk = 1;
				}
			}
		}


		// name set ?
		else
		{
			if((app.joyCnt & (_KEY_DIR_SELECT|DEF_KEY_MOVE)) == 0)
			{
				// The yes/no question uses touch bits 14 and 15. Left or right toggles selAsk
				// between 0 and 1.
				if((app.joyTrg & ((1<<15)|(1<<14))) != 0)
				{
					j = get_sc_key_idx(app.joyTrg & ((1<<15)|(1<<14)));

					if(j != app.selAsk)
					{
						app.selAsk = (sbyte)j;

						if(touch_mode == 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
						{
							flag = 1;
						}
					}
					else
					{
						flag = 1;
					}
				}
			}

			if((app.joyTrg & (_KEY_DIR_SELECT|_KEY_DIR_SOFT1)) != 0  || 
			    flag == 1)
			{
				snd_req_sub(app, KEY_DIR_10, 1);

				// Only a select on answer 1 goes ahead. Cancel, or answer 0, returns to the
				// keyboard.
				if((app.joyTrg & _KEY_DIR_SOFT1) == 0  && 
				   app.selAsk == 1)
				{
					// selGrp 3 is the quit question. Quitting goes back to character choice when
					// the screen was opened with -1, and leaves the screen otherwise.
					if(app.selGrp == 3)
					{
						if(app.input_chr_no == -1)
						{
							app.selGrp = 0;

							app.name_input_end_chk = 0;
						}
						else
						{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;

							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					}
					else if(input_mode == 0)
					{
						string		str = "";

						// The name is built from name_str_tbl, and the -1 second slot after a code
						// of 67 or more is skipped. For example, codes 70, -1, 5 give
						// name_str_tbl[70] followed by name_str_tbl[5].
						for(i = 0; i < idx_max; i++)
						{
							if(app.input_name[i] != -1)
							{
								str += name_str_tbl[app.input_name[i]].ToString();

								if(app.input_name[i] >= 67)
								{
									i++;
								}
							}
						}

						// Party members (show_chr below 5) save through their
						// scr_hensu[269+show_chr] entry. Others save under show_chr itself.
						if(app.show_chr < 5)
						{
							name_data_set(app, str, app.scr_hensu[269 + app.show_chr]);
							
							name_str_set(app, app.scr_hensu[269 + app.show_chr]);
						}
						else
						{
							name_data_set(app, str, app.show_chr);

							name_str_set(app, app.show_chr);
						}

						if(app.input_chr_no == -1)
						{
							// Re-initialising with -1 returns to character choice, so another name
							// can be edited.
							name_input_init(app, -1);
						}
						else
						{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;

							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					}
					else
					{
						// Other input modes only set not_flip_cnt here and do not save the name.
						app.not_flip_cnt = 1;
					}
				}
				else
				{
					app.selGrp = 1;

					if(app.name_input_idx > 0)
					{
						app.name_input_end_chk = 1;
					}
				}
			}
			else if((app.joyCnt & (128|64)) != 0)
			{
				snd_req_sub(app, KEY_DIR_9, 1);

				app.selAsk = (sbyte)((app.selAsk + 1) & 1);
			}
		}
	}
}
