/*
 * Works out what a character's box touches on a map of 60-unit cells, for movement, talking, floor
 * checks, jumping and throwing. Each check turns a direction into corner codes from the tables:
 * code 1 adds width-1, code 2 adds height-1 and code 3 adds both, giving the far pixel still
 * inside the box. Each corner's cell value from map_data or map_hit_get is compared with atrWlk
 * thresholds, the low 4 bits of map_dat_height and other characters. Results go back into shared
 * GameLib fields: gchr_height, ply_hit_mst, chr_eve_pos_x/y, worp_on_flg and ply_act_mov_pos. In
 * mov_hit_chk the helpers hedge_hit_chk, L_hit_chk and blk_hit_chk narrow a partly solid cell down
 * to its solid strip or block.
 */
using System.Runtime;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Read only by talk_chk_sub in mode 3: when nonzero, a tile in the band above atrWlk[5] up to
	/// atrWlk[7] is accepted within aw &lt;= KEY_DIR_10 and bg &lt;= KEY_DIR_26, instead of
	/// KEY_DIR_2 on both axes.
	/// </summary>
	int warp_chk_flg;
    /// <summary>
    /// Leading corners per direction: 0 right, 1 up, 2 left, 3 down take two, the diagonals 4
    /// (+x,-y), 5 (-x,-y), 6 (-x,+y) and 7 (+x,+y) three. Corner codes as in move_point_tbl2.
    /// </summary>
    private sbyte[][] move_point_tbl = {
        new sbyte[]{ 1, 3 }, new sbyte[]{ 0, 1 }, new sbyte[]{ 0, 2 }, new sbyte[]{ 2, 3 },
        new sbyte[]{ 0, 1, 3 }, new sbyte[]{ 1, 0, 2 }, new sbyte[]{ 0, 2, 3 }, new sbyte[]{ 1, 3, 2 },
    };
    /* ジャンプ確認の 2 点目のずれ (x, y); 上下は横へ 1 マス分、左右は縦へ 1 マス分 */
    private short[][] jmp_chk_hosei_tbl = {
        new short[]{ 0, 59 }, new short[]{ 59, 0 }, new short[]{ 0, 59 }, new short[]{ 59, 0 },
        new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 }, new short[]{ 0, 0 },
    };
    /// <summary>
    /// For two hit corners, the side they share (0 right, 1 top, 2 left, 3 bottom), which picks
    /// the axis to snap; -1 for the same or opposite corners.
    /// </summary>
    private short[][] chr_ver_chk_tbl = {
        new short[]{ -1, 1, 2, -1 },
        new short[]{ 1, -1, -1, 0 },
        new short[]{ 2, -1, -1, 3 },
        new short[]{ -1, 0, 3, -1 },
    };

    /// <summary>
    /// Tests the leading corners of num's box at target (x, y) for direction vec. Returns 0 when
    /// the move is free. Otherwise it returns the blocking cell value, with bit 0x2000 added for
    /// blocks by characters or rules, or 0x3f when two walkable corners land at different heights.
    /// Bit 0x4000 is always cleared from the result. Corner heights are stored only when mod is 0
    /// and the move is free, so a nonzero mod gives a test that changes nothing.
    /// </summary>
    private int mov_hit_chk(GameLib app, int num, short x, short y, sbyte vec, int mod)
    {
        int a;
        int b;
        int c;
        int d;
        int e;
        int f;
        int g;
        int h;
        int i;
        int j;
        int l;
        int m;
        int n;
        int o;
        int p;
        int r;

        // Per-corner cell values and proposed heights, compared across corners after the loop and
        // committed at the end.
        int[] toti = new int[3];
        int[] gchr_height_sub = new int[3];

        // Move type 5 skips every test and always reports a free move.
        if (app.gchr_move_type[num] == 5)
        {
            return 0;
        }

        // Cardinal directions 0-3 have two leading corners in move_point_tbl; diagonals 4-7 have
        // three.
        g = 2;

        if (vec >= 4)
        {
            g = 3;
        }

        // Size minus one reaches the last pixel inside the box. With size 60 and x = 120, the
        // right corner is at 179, which is still cell 2.
        j = app.gchr_atr_size_x[num] - 1;
        l = app.gchr_atr_size_y[num] - 1;

        r = o = f = -1;
        n = m = 0;

        // Move type 11 sets m, which skips the height-step rule below.
        if (app.gchr_move_type[num] == 11)
        {
            m = 1;
        }

        for (a = 0; a < g; a++)
        {
            // b,c is the corner at the target; d,e is the same corner at the current object
            // position, used for swept-span checks and for the lower-cell lookup.
            b = (int)x;
            c = (int)y;
            d = app.gchr_object_x[num];
            e = app.gchr_object_y[num];

            switch (move_point_tbl[vec][a])
            {
                case 1:
                    b += j;
                    d += j;
                    break;

                case 2:
                    c += l;
                    e += l;
                    break;

                case 3:
                    b += j;
                    c += l;
                    d += j;
                    e += l;
                    break;
            }

            h = b / 60;
            i = c / 60;

            // A negative coordinate or a cell outside the map counts as the block value atrWlk[1].
            // This blocks the move and leaves the stored heights untouched.
            if (b < 0 || c < 0 || map_over_chk(app, num, h, i))
            {
                n = (int)app.atrWlk[1];
                break;
            }

            n = toti[a] = (int)map_hit_get(app, num, h, i, 0);

            // app.map_hit_base is read right after the map_hit_get call for this cell, so
            // work_toti pairs with it.
            int work_toti = app.map_hit_base;

            o = app.map_dat_height[h][i] & 0xf;

            gchr_height_sub[a] = app.gchr_height[num][move_point_tbl[vec][a]];

            if (gchr_height_sub[a] != o)
            {
                // A height change is allowed only for a step of exactly 1 where toti_kaidan_chk
                // accepts the value. If the target is higher, the value is re-read from the
                // current cell. Example: stored 2, tile 3 gives o = -1; the current cell is read
                // and o becomes 1. Stored 2 and tile 4 gives o = 2, which blocks.
                if (m == 0)
                {
                    o = gchr_height_sub[a] - o;

                    if (o < 0)
                    {
                        toti[a] = (int)map_hit_get(app, num, d / 60, e / 60, 0);
                        work_toti = app.map_hit_base;
                        o *= -1;
                    }

                    if (o != 1 || !toti_kaidan_chk(app, toti[a]))
                    {
                        n = (int)app.atrWlk[1];
                        work_toti = n;
                    }
                    else
                    {
                        // The new height is only proposed here; it is written at the end, and only
                        // if no later corner blocks.
                        gchr_height_sub[a] = (short)(app.map_dat_height[h][i] & 0xf);
                    }
                }
            }

            // Character type 4 is blocked by any value below atrWlk[KEY_DIR_9], in either the
            // result or the paired base value.
            if (app.gchr_char_type[num] == 4)
            {
                if (n < app.atrWlk[KEY_DIR_9] || work_toti < app.atrWlk[KEY_DIR_9])
                {
                    n |= 0x2000;
                    break;
                }
            }

            // Values above atrWlk[KEY_DIR_8] are partly solid cells, tried in rising bands: hedge
            // up to work_hit_w, L up to atrWlk[KEY_DIR_1], block up to atrWlk[KEY_DIR_5]. A helper
            // returning -1 means the solid part is missed, and n &= 0x2000 drops the value to 0 so
            // the corner passes.
            if (n > app.atrWlk[KEY_DIR_8])
            {
                // The hedge band's top is atrWlk[11] or, if that is 0, the first nonzero of
                // atrWlk[10] and atrWlk[9]. Example: atrWlk[11] = 0 and atrWlk[10] = 0 give
                // atrWlk[9]. If all are 0, the bound stays 0.
                int work_hit_w = (int)app.atrWlk[11];

                if (work_hit_w == 0)
                {
                    for (int ii = 10; work_hit_w == 0 && ii > 8; ii--)
                    {
                        work_hit_w = (int)app.atrWlk[ii];
                    }
                }

                if (n <= work_hit_w && app.atrCnt_hedge_hit > 0)
                {
                    if (hedge_hit_chk(app, n, move_point_tbl[vec][a], d, e, b, c, h, i) < 0)
                    {
                        n &= 0x2000;
                    }
                }
                else if (n <= app.atrWlk[KEY_DIR_1] && app.atrCnt_L_hit > 0)
                {
                    if (L_hit_chk(app, n, move_point_tbl[vec][a], d, e, b, c, h, i) < 0)
                    {
                        n &= 0x2000;
                    }
                }
                else if (n <= app.atrWlk[KEY_DIR_5] && app.atrCnt_blk_hit > 0)
                {
                    // The block test takes the whole target box (x, y and size-1 extents), not the
                    // swept corner span that the other two helpers take.
                    if (blk_hit_chk(app, n, move_point_tbl[vec][a], x, y, j, l, h, i) < 0)
                    {
                        n &= 0x2000;
                    }
                }
            }

            // A blocked corner ends the loop. For character type 0 blocked by the map at the first
            // leading corner of a cardinal move, the second leading corner is also probed. A
            // character there sets ply_hit_mst and replaces the result with a bare 0x2000.
            // Otherwise, a 0 from gctrl_ex_worp_hit_chk adds the flag.
            if (n >= app.atrWlk[1] || (n & 0x2000) != 0)
            {
                if (app.gchr_char_type[num] == 0 && (n & 0x2000) == 0 && a == 0
                    && vec <= 3)
                {
                    b = (int)x;
                    c = (int)y;

                    switch (move_point_tbl[vec][1])
                    {
                        case 1:
                            b += j;
                            break;

                        case 2:
                            c += l;
                            break;

                        case 3:
                            b += j;
                            c += l;
                            break;
                    }

                    if (chr_hit_chk(app, num, (short)b, (short)c, 0) > 0)
                    {
                        app.ply_hit_mst = 1;
                        n = (int)0x2000;
                    }
                    else if (gctrl_ex_worp_hit_chk(app, num, (short)b, (short)c) == 0)
                    {
                        n |= 0x2000;
                    }
                }

                break;
            }

            // For character type 1 (unless move type 9), a cell in the band from atrWlk[KEY_DIR_7]
            // to a nonzero atrWlk[3] blocks. A COBWEB_TCB at that cell with ptn_mem set either
            // ends the call with atrWlk[KEY_DIR_9] when ptn is already set, or copies ptn_mem into
            // ptn when gchr_spc is 0.
            if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 9 &&
                app.atrWlk[KEY_DIR_7] <= n && app.atrWlk[3] > 0 && n <= app.atrWlk[3])
            {
                n = app.atrWlk[1];
                COBWEB_TCB tcb = pos_cobweb_tcb_get(app, h * 60, i * 60);
                if (tcb != null && tcb.ptn_mem != -1)
                {
                    if (tcb.ptn != -1)
                    {
                        n = (int)app.atrWlk[KEY_DIR_9];
                        return n;
                    }
                    else if (app.gchr_spc[num] == 0)
                    {
                        tcb.ptn = tcb.ptn_mem;
                    }
                }

                break;
            }

            // Mode 2 asks chr_hit_chk for a character at the target corner. A nonnegative result
            // is that character's index. The player touching a type-1 character also sets
            // ply_hit_mst.
            if ((p = chr_hit_chk(app, num, (short)b, (short)c, 2)) >= 0)
            {
                if (num == app.plyIdx && app.gchr_char_type[p] == 1)
                {
                    app.ply_hit_mst = 1;
                }

                n |= (int)0x2000;
                break;
            }
            else if (gctrl_ex_worp_hit_chk(app, num, (short)b, (short)c) == 0)
            {
                n |= 0x2000;
                break;
            }
        }

        // Even when every corner is passable, two corners at or above atrWlk[KEY_DIR_9] whose
        // proposed heights differ from the first corner's reject the move with 0x3f before any
        // height is stored.
        if (n < app.atrWlk[1] && (n & 0x2000) == 0)
        {
            for (a = 1; a < g; a++)
            {
                if (toti[0] >= app.atrWlk[KEY_DIR_9] && 
                    toti[a] >= app.atrWlk[KEY_DIR_9] &&
                    gchr_height_sub[0] != gchr_height_sub[a])
                {
                    return 0x3f;
                }
            }

            if (mod == 0)
            {
                for (a = 0; a < g; a++)
                {
                    app.gchr_height[num][move_point_tbl[vec][a]] = (sbyte)gchr_height_sub[a];
                }
            }
        }

        return (n &= ~0x4000);
    }

    /// <summary>
    /// Resets all four corner heights of num to the height of the cell containing (x, y), so the
    /// corners agree again.
    /// </summary>
    private void gchr_hig_get(GameLib app, int num, short x, short y)
    {
        int a;
        sbyte wall = (sbyte)(app.map_dat_height[(int)x / 60][(int)y / 60] & 0xf);

        for (a = 0; a < 4; a++)
        {
            app.gchr_height[num][a] = wall;
        }
    }

    /// <summary>
    /// Runs talk_chk_sub with no excluded character and an automatic distance limit. Only a
    /// positive result for num 0 or 1 copies chr_eve_pos_x/y into that character's fall position,
    /// and never in mode 99.
    /// </summary>
    private int talk_chk(GameLib app, int num, short x, short y, sbyte vec, int mode)
    {
        int work = talk_chk_sub(app, num, x, y, vec, mode, -1, -1);

        if (mode != 99 && work > 0 && num < 2)
        {
            app.chr_eve_pos_fall_x[num] = (short)app.chr_eve_pos_x;
            app.chr_eve_pos_fall_y[num] = (short)app.chr_eve_pos_y;
        }

        return work;
    }

    /// <summary>
    /// Finds what num can interact with at up to four corners of its box at (x, y). Each corner may
    /// fill data[b] with {value, x, y, kind}: kind 0 is a map tile and takes cell indexes; kind 1
    /// is a character and kind 2 is the warp character, both with pixel positions. The candidate
    /// nearest num's centre and within dist wins, then per-mode rules may drop it. Modes 3 and 99
    /// return a tile value; other modes return a character index. Both return -1 when nothing is
    /// left.
    /// </summary>
    private int talk_chk_sub(GameLib app, int num, short x, short y, sbyte vec, int mode,
        int not_chk, int dist)
    {
        int a;
        int b;
        int c;
        int d;
        int e;
        int f;
        int g;
        int h;
        int i;
        int j;
        int l;
        int m;
        int n;
        int o;
        int p;
        int r;
        int t;
        int u;
        int v;
        int w;
        int z;
        int ad;
        int ah;
        int[][] data = new int[4][];
        int aw;
        int bg;
        // Corner codes of accepted lowest-band tiles, in the order they were found. The value 4
        // means empty, which keeps the 4x4 chr_ver_chk_tbl lookup inside its range.
        sbyte[] by = new sbyte[4];
        int cb;
        int ch;
        int cw;
        int cx;
        int cy;
        int dx = 0;

        int @do;

        for (b = 0; b < 4; b++)
        {
            data[b] = new int[4];
        }

        cb = ch = 0;
        cw = cx = 0;

        l = app.gchr_atr_size_x[num] - 1;
        m = app.gchr_atr_size_y[num] - 1;

        r = f = p = o = n = t = 0;
        u = ah = -1;

        z = 2;
        a = -1;

        // The button bit is stripped so the mode comparisons below see the bare mode. It is kept
        // in dx and passed on to gctrl_chr_idx_search.
        if ((mode & SYS_KEY_BUTTON_ON) != 0)
        {
            mode &= ~SYS_KEY_BUTTON_ON;
            dx = SYS_KEY_BUTTON_ON;
        }

        // Mode 1 tests the position one step ahead at the character's speed, not the given
        // position.
        if (mode == 1)
        {
            cb = (int)x;
            ch = (int)y;
            x = muki_pos_get2(app, 0, x, vec, app.gchr_spd[num]);
            y = muki_pos_get2(app, 1, y, vec, app.gchr_spd[num]);
        }

        if (num == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)
        {
            r = 1;
        }

        // Mode 3 and above, flag 0x8000, or the player effect state switch to all four corners of
        // the facing direction (gchr_muki & 3) via move_point_tbl2. A positive mov_flo_dis_chk
        // result then stops the scan at the first lowest-band tile.
        if (mode >= 3 || (app.gchr_flg[num] & 0x8000) != 0 || r != 0)
        {
            z = 4;
            vec = (sbyte)(app.gchr_muki[num] & 3);
            ah = mov_flo_dis_chk(app, num, 0, 0);
        }
        else if (vec >= 4 && mode != 0)
        {
            z = 3;
        }

        for (b = 0; b < z; b++)
        {
            c = (int)x;
            d = (int)y;
            data[b][0] = -1;
            by[b] = 4;

            ad = (z != 4) ? move_point_tbl[vec][b] : move_point_tbl2[vec & 3][b];
            switch (ad)
			{
			case 1:
				{
					c += l;
					break;
				}
			case 2:
				{
					d += m;
					break;
				}
			case 3:
				{
					c += l;
					d += m;
					break;
				}
			}
			g = c / 60;
			h = d / 60;
			// A corner outside the map yields no candidate, and the scan moves on.
			if (g < 0 || g >= app.map_size_x || h < 0 || h >= app.map_size_y)
			{
				u = 1;
			}
			else
			{
				if (mode == 3 || mode == 99)
				{
					e = (int)map_hit_get(app, num, g, h, 0);
					if (e > 0)
					{
						// Only tiles from atrWlk[KEY_DIR_7] up to atrWlk[7] qualify, or up to
						// atrWlk[3] or atrWlk[5] when atrWlk[7] is 0. They then split into three
						// bands: up to atrWlk[3], up to atrWlk[5], and up to atrWlk[7].
						if ((e >= app.atrWlk[KEY_DIR_7] && e <= app.atrWlk[7]) || (app.atrWlk[7] == 0 && e >= app.atrWlk[KEY_DIR_7] && (e <= app.atrWlk[3] || e <= app.atrWlk[5])))
						{
							if (mode != 99)
							{
								// i,j is num's centre (or the probed point in mode 99), lowered by
								// a quarter of the height. aw and bg are the horizontal and
								// vertical measures from sub_dis_get2 to the tile origin plus
								// KEY_DIR_16.
								i = (int)(app.gchr_x[num] + (l + 1) / 2);
								j = (int)(app.gchr_y[num] + (m + 1) / 2);
							}
							else
							{
								i = (int)(x + (l + 1) / 2);
								j = (int)(y + (m + 1) / 2);
							}
							j += (m + 1) / 4;
							int bg_ppy = h * 60 + KEY_DIR_16;
							aw = sub_dis_get2(app, i, 0, g * 60 + KEY_DIR_16, 0);
							bg = sub_dis_get2(app, 0, j, 0, bg_ppy);
							// Lowest band: it sets worp_on_flg and is accepted within the dat/dat2
							// tolerances, or unconditionally once an earlier corner was accepted.
							// For num 0-1 moving (now_mov_flg > 0), the tolerance shrinks by one
							// step of 60 / cel_move_cnt. A player hit at a later corner counts
							// twice while n < 2, so a miss followed by a hit gives n = 2.
							if (e <= app.atrWlk[3])
							{
								app.worp_on_flg = 1;
								if (b == 1 && o > 0)
								{
									data[0][0] = -1;
								}
								if (ah <= 0)
								{
									int dat;
									int dat2;
									if (num < 2)
									{
										if (app.now_mov_flg > 0)
										{
											dat = KEY_DIR_16 - 60 / cel_move_cnt;
											dat2 = KEY_DIR_16 - 60 / cel_move_cnt;
										}
										else
										{
											dat = KEY_DIR_16;
											dat2 = KEY_DIR_16;
										}
									}
									else
									{
										dat = KEY_DIR_16;
										dat2 = KEY_DIR_16;
									}
									if ((aw <= dat && bg <= dat2) || n > 0)
									{
										by[f] = (sbyte)ad;
										f++;

										data[b][0] = (int)e;
										data[b][1] = (int)g;
										data[b][2] = (int)h;
										data[b][3] = 0;

										t = 1;
										n++;
										if (num == app.plyIdx && b > 0 && n < 2)
										{
											n++;
										}
									}
								}
								else
								{
									break;
								}
							}
							else if (e <= app.atrWlk[5])
							{
								// Middle band at the first corner of a two- or three-corner scan
								// restarts over all four facing corners: b = -1 becomes 0 after
								// the loop increment. After that, only a run of hits from corner 0
								// onwards is counted in o, and a gap resets the run.
								if (b == 0 && z != 4)
								{
									if (vec >= 4)
									{
										vec = (sbyte)(app.gchr_muki[num] & 3);
									}
									z = 4;
									b = -1;
								}
								else if (b == 0 || o > 0)
								{
									data[b][0] = (int)e;
									data[b][1] = (int)g;
									data[b][2] = (int)h;
									data[b][3] = 0;

									t = 1;
									o++;
								}
								else
								{
									if (n == 0)
									{
										t = 0;
									}
									o = 0;
								}
							}
							else if (e <= app.atrWlk[7])
							{
								// Top band: the first corner within tolerance is recorded and ends
								// the scan.
								if (mode == 3 && warp_chk_flg != 0)
								{
									if (aw <= KEY_DIR_10 && bg <= KEY_DIR_26)
									{
										data[b][0] = (int)e;
										data[b][1] = (int)g;
										data[b][2] = (int)h;
										data[b][3] = 0;
										t = 1;
										p = 1;

										break;
									}
								}
								else if (aw <= KEY_DIR_2 && bg <= KEY_DIR_2)
								{
									data[b][0] = (int)e;
									data[b][1] = (int)g;
									data[b][2] = (int)h;
									data[b][3] = 0;
									t = 1;
									p = 1;
									break;
								}
							}
						}
					}
				}
				else if (mode != 99)
				{
					// worp_ret is set to -1 for each corner. Kind 2 is chosen only when worp_ret
					// is no longer -1 and worp_chr_idx equals the found character.
					app.worp_ret = -1;

					// Mode 0, or a cell whose map_data has bit 0x2000, searches by position. Mode
					// 0 then keeps only types 2, 9, 11 and KEY_DIR_SC_UP; other modes keep every
					// other type. The character must also pass chk_scr_area. Other cells use
					// chr_hit_chk_sub without not_chk, where only a positive index counts.
					if (mode == 0 || (app.map_data[g][h] & 4095 & 0x2000) != 0)
					{
						e = gctrl_chr_idx_search(app, num, (short)c, (short)d, 128 | dx | mode);
						if (e != -1)
						{
							bool cond = mode != 0 &&
								(app.gchr_char_type[e] != 2 && app.gchr_char_type[e] != 9 &&
								app.gchr_char_type[e] != 11 && app.gchr_char_type[e] != KEY_DIR_SC_UP);
							bool cond2 = mode == 0 &&
								(app.gchr_char_type[e] == 2 || app.gchr_char_type[e] == 9 ||
								app.gchr_char_type[e] == 11 || app.gchr_char_type[e] == KEY_DIR_SC_UP);

							if (cond || cond2)
							{
								if (chk_scr_area(app, e, (int)app.gchr_x[e], (int)app.gchr_y[e], 0, 0))
								{
									t = 1;
									data[b][3] = 1;

									if (app.worp_ret != -1 && app.worp_chr_idx == e)
									{
										data[b][3] = 2;
									}

									data[b][0] = (int)e;
									data[b][1] = (int)c;
									data[b][2] = (int)d;
								}
							}
						}
					}
					else if ((e = chr_hit_chk_sub(app, num, (short)c, (short)d, 0, 0, not_chk)) > 0)
					{
						t = 1;
						data[b][3] = 1;

						if (app.worp_ret != -1 && app.worp_chr_idx == e)
						{
							data[b][3] = 2;
						}

						data[b][0] = (int)e;
						data[b][1] = (int)c;
						data[b][2] = (int)d;
					}
				}
			}
		}
		if (t <= 0)
		{
			return -1;
		}
		// A dist of -1 sets the limit to the sub_dis_get measure of the two half-size sums.
		// Example: a 60x60 num against a 60x60 tile gives sub_dis_get(0, 0, 60, 60). Each
		// candidate must measure strictly below the best found so far.
		w = dist;
		e = -1;
		a = -1;
		i = (int)app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
		j = (int)app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
		for (b = 0; b < z; b++)
		{
			int ex = data[b][0];
			if (ex != -1)
			{
				if (mode == 99 || mode == 3 || data[b][3] == 0)
				{
					// Tile candidates use their 60x60 cell; character candidates use their object
					// position and attribute size.
					c = data[b][1] * 60;
					d = data[b][2] * 60;
					cy = 60;
					@do = 60;
				}
				else
				{
					c = (int)app.gchr_object_x[ex];
					d = (int)app.gchr_object_y[ex];
					cy = (int)app.gchr_atr_size_x[ex];
					@do = (int)app.gchr_atr_size_y[ex];
				}
				if (w == -1)
				{
					int ey = (int)(app.gchr_atr_size_x[num] / 2 + cy / 2);
					int hp = (int)(app.gchr_atr_size_y[num] / 2 + @do / 2);
					w = sub_dis_get(app, 0, 0, ey, hp);
				}
				v = sub_dis_get(app, i, j, c + cy / 2, d + @do / 2);
				if (v >= 0 && v < w)
				{
					w = v;
					e = ex;
					a = data[b][3];
					if (mode == 3)
					{
						app.chr_eve_pos_x = (short)c;
						app.chr_eve_pos_y = (short)d;
					}
					cw = c;
					cx = d;
				}
			}
		}
		// A lowest-band result is dropped when cobweb_pos_chk finds anything at the chosen
		// position. In mode 3, four or more counted hits put the event position at num itself.
		// With two or three hits at two recorded corners, the shared side from chr_ver_chk_tbl
		// snaps one axis to a cell edge. Example: x = 130, l = 59, side 0 gives 189 / 60 * 60 =
		// 180, and side 2 gives 120.
		if (mode == 3 || mode == 99)
		{
			if (e <= app.atrWlk[3])
			{
				if (cobweb_pos_chk(app, cw, cx) != -1)
				{
					return -1;
				}
				if (mode == 3)
				{
					if (n >= 4)
					{
						app.chr_eve_pos_x = app.gchr_x[num];
						app.chr_eve_pos_y = app.gchr_y[num];
					}
					else
					{
						if (n > 1 && by[0] < 4 && by[1] < 4)
						{
							app.chr_eve_pos_x = app.gchr_x[num];
							app.chr_eve_pos_y = app.gchr_y[num];
							ad = chr_ver_chk_tbl[by[0]][by[1]];
							switch (ad)
							{
							case 0:
							{
								int d1 = app.gchr_x[num] + l;
								app.chr_eve_pos_x = (short)(d1 / 60 * 60);
								break;
							}
							case 1:
							{
								app.chr_eve_pos_y = (short)(app.gchr_y[num] / 60 * 60);
								break;
							}
							case 2:
							{
								app.chr_eve_pos_x = (short)(app.gchr_x[num] / 60 * 60);
								break;
							}
							case 3:
							{
								int d2 = app.gchr_y[num] + m;
								app.chr_eve_pos_y = (short)(d2 / 60 * 60);
								break;
							}
							}
						}
					}
				}
			}
			else if (e <= app.atrWlk[5])
			{
				if (vec == 2 || vec == 0)
				{
					if (o < 4)
					{
						e = -1;
					}
				}
				else if (o < 2)
				{
					e = -1;
				}
			}
		}
		else
		{
			// a > 0 means a character was chosen. A move-type-5 character marks the player with
			// 0x8000, so later calls scan all four corners. A kind-2 character is kept only if
			// num's centre lies within its half-size on both axes. Other non-type-1 characters
			// with gchr_weight % 10 == 0 are dropped when farther than their size plus half a step
			// on both axes.
			if (e != -1 && a > 0)
			{
				if (app.gchr_char_type[e] == 2 || app.gchr_char_type[e] == 9 || app.gchr_char_type[e] == 11 || app.gchr_char_type[e] == KEY_DIR_SC_UP)
				{
					if (app.gchr_move_type[e] == 5)
					{
						if (num == app.plyIdx)
						{
							app.gchr_flg[num] |= 0x8000;
						}
					}
					else if (a == 2)
					{
						int ht;
						int id;
						int @if;
						int @in;
						int @is = (int)(app.gchr_atr_size_x[e] / 2);
						int li = (int)(app.gchr_atr_size_y[e] / 2);
						@if = (int)app.gchr_x[e] + @is;
						@in = (int)app.gchr_y[e] + li;
						ht = i - @if;
						if (ht < 0)
						{
							ht *= -1;
						}
						id = j - @in;
						if (id < 0)
						{
							id *= -1;
						}
						if (ht > @is || id > li)
						{
							e = -1;
						}
					}
				}
				else if (app.gchr_char_type[e] != 1 && w > app.gchr_atr_size_x[e] + 60 / cel_move_cnt / 2 && w > app.gchr_atr_size_y[e] + 60 / cel_move_cnt / 2 && app.gchr_weight[e] % 10 == 0)
				{
					e = -1;
				}
			}
		}
		return e;
	}
	
	/// <summary>
	/// Checks all four corners of num's box facing vec &amp; 3, without a bounds check on the cell
	/// indexes. Lowest-band tiles are skipped. flg 1 returns 1 only when all four corners are in
	/// the middle band; flg 2 returns 1 on any top-band corner, unless the low byte of atrWlk[7] is
	/// -1. Returns 0 otherwise.
	/// </summary>
	private int map_floor_chk(GameLib app, int num, int x, int y, int vec, int flg)
	{
		int a;
		int b;
		int c;
		int d = 0;
		int e;
		int f = (int)app.gchr_atr_size_x[num] - 1;
		int g = (int)app.gchr_atr_size_y[num] - 1;

		for (a = 0; a < 4; a++)
		{
			b = x;
			c = y;
			switch (move_point_tbl2[vec & 3][a])
			{
				case 1:
					b += f;
					break;

				case 2:
					c += g;
					break;

				case 3:
					b += f;
					c += g;
					break;
			}
			e = app.map_data[b / 60][c / 60] & 4095;
			if ((e >= app.atrWlk[KEY_DIR_7] && e <= app.atrWlk[7]) || (app.atrWlk[7] == 0 && e >= app.atrWlk[KEY_DIR_7] && e <= app.atrWlk[3]))
			{
				if (e <= app.atrWlk[3])
				{
					continue;
				}
				else if (e <= app.atrWlk[5])
				{
					d++;
					if (flg == 1 && d >= 4)
					{
						return 1;
					}
				}
				else if ((sbyte)app.atrWlk[7] != -1 && e <= app.atrWlk[7] && flg == 2)
				{
					return 1;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Sorts the current and target corner coordinates so that sou..dis is the span the corner
	/// sweeps. The toti band (atrWlk[8]-[11], each with a nonzero atrWlkCnt) picks a solid strip:
	/// top or left one step wide, bottom or right two steps wide. With cel_move_cnt 6, the top
	/// strip is mapY..mapY+10 and the bottom strip is mapY+40..mapY+60. Returns -1 (a miss) when
	/// the span misses the strip and either the corner is not on the side facing it or the span is
	/// more than 60 away.
	/// </summary>
	private int hedge_hit_chk(GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		int a;
		if (souX > disX)
		{
			a = disX;
			disX = souX;
			souX = a;
		}
		if (souY > disY)
		{
			a = disY;
			disY = souY;
			souY = a;
		}
		mapX *= 60;
		mapY *= 60;
		if (toti <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
		{
			if (souY > mapY + 60 / cel_move_cnt || disY < mapY)
			{
				// point bit 2 marks a bottom corner (codes 2 and 3) and bit 1 a right corner
				// (codes 1 and 3).
				if ((point & 2) == 0 || souY - (mapY + 60 / cel_move_cnt) > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
		{
			if (souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2))
			{
				if ((point & 2) == 2 || mapY + (60 - 60 / cel_move_cnt * 2) - souY > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
		{
			if (souX > mapX + 60 / cel_move_cnt || disX < mapX)
			{
				if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60)
				{
					return -1;
				}
			}
		}
		else if (toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
		{
			if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
			{
				if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60)
				{
					return -1;
				}
			}
		}
		return toti;
	}
	
	/// <summary>
	/// Works like hedge_hit_chk, but with an L shape. The KEY_DIR_SC_DN band pairs the top strip
	/// with the left strip (up to KEY_DIR_SC_UP) or the right strip. The KEY_DIR_1 band pairs the
	/// bottom strip with the left strip (up to atrWlk[14]) or the right strip. It returns -1 only
	/// when the span misses both arms.
	/// </summary>
	private int L_hit_chk(GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY)
	{
		int a;
		
		if (souX > disX)
		{
			a = disX;
			disX = souX;
			souX = a;
		}
		if (souY > disY)
		{
			a = disY;
			disY = souY;
			souY = a;
		}
		
		mapX *= 60;
		mapY *= 60;
		
		if (toti <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0)
		{
			if (souY > mapY + 60 / cel_move_cnt || disY < mapY)
			{
				if ((point & 2) == 0 || souY - (mapY + 60 / cel_move_cnt) > 60)
				{
					if (toti <= app.atrWlk[KEY_DIR_SC_UP])
					{
						if (souX > mapX + 60 / cel_move_cnt || disX < mapX)
						{
							if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60)
							{
								return -1;
							}
						}
					}
					else if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
					{
						if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60)
						{
							return -1;
						}
					}
				}
			}
		}
		else if (toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0)
		{
			if (souY > mapY + 60 || disY < mapY + (60 - 60 / cel_move_cnt * 2))
			{
				if ((point & 2) == 2 || mapY + (60 - 60 / cel_move_cnt * 2) - souY > 60)
				{
					if (toti <= app.atrWlk[14])
					{
						if (souX > mapX + 60 / cel_move_cnt || disX < mapX)
						{
							if ((point & 1) == 0 || souX - (mapX + 60 / cel_move_cnt) > 60)
							{
								return -1;
							}
						}
					}
					else if (souX > mapX + 60 || disX < mapX + (60 - 60 / cel_move_cnt * 2))
					{
						if ((point & 1) == 1 || mapX + (60 - 60 / cel_move_cnt * 2) - souX > 60)
						{
							return -1;
						}
					}
				}
			}
		}
		return toti;
	}

	/// <summary>
	/// Tests the whole target box x..x+sizX, y..y+sizY against a corner block of the cell, chosen
	/// by band. KEY_DIR_2 is top-left, KEY_DIR_3 top-right, KEY_DIR_4 bottom-left and KEY_DIR_5
	/// bottom-right. Left and top blocks are one step deep; right and bottom blocks are two.
	/// Returns -1 when there is no overlap.
	/// </summary>
	private int blk_hit_chk(GameLib app, int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY)
	{
		mapX *= 60;
		mapY *= 60;
		if (toti <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0)
		{
			if (x > mapX + 60 / cel_move_cnt || x + sizX < mapX || y > mapY + 60 / cel_move_cnt || y + sizY < mapY)
			{
				return -1;
			}
		}
		else if (toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0)
		{
			if (x > mapX + 60 || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2) || y > mapY + 60 / cel_move_cnt || y + sizY < mapY)
			{
				return -1;
			}
		}
		else if (toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0)
		{
			if (x > mapX + 60 / cel_move_cnt || x + sizX < mapX || y > mapY + 60 || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2))
			{
				return -1;
			}
		}
		else if (toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0)
		{
			if (x > mapX + 60 || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2) || y > mapY + 60 || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2))
			{
				return -1;
			}
		}
		return toti;
	}
	
	/// <summary>
	/// Mode 0 also writes the landing position into ply_act_mov_pos when the jump is allowed.
	/// </summary>
	private int ply_jump_chk(GameLib app, int x, int y, sbyte vec)
	{
		return ply_jump_chk_sub(app, x, y, vec, 0);
	}
	
	/// <summary>
	/// Checks whether the player can jump from (x, y) in direction vec, using the two leading
	/// corners. Results: 1 means a lower landing was found one or two cells ahead, and o holds the
	/// distance. 2 means both corners stand above their tiles at equal heights. -1 means no jump.
	/// -2 means blocked or off the map. -3 means a character is in the way.
	/// </summary>
	public int ply_jump_chk_sub(GameLib app, int x, int y, sbyte vec, int mode)
	{
		int a;
		int b;
		int c;
		int d;
		int e;
		int f;
		int g;
		int h;
		int i;
		int j;
		int l;
		int m;
		int n;
		int o;
		int p;
		int[] data = new int[2];
		p = -1;
		// A player at index 0 with any effect number of 0 or more cannot jump.
		if (app.plyIdx == 0 && app.ply_efe_num >= 0)
		{
			return -1;
		}
		g = (int)app.gchr_atr_size_x[app.plyIdx] - 1;
		h = (int)app.gchr_atr_size_y[app.plyIdx] - 1;
		f = e = o = n = j = i = 0;
		for (a = 0; a < 2; a++)
		{
			c = x;
			d = y;
			b = o = 1;
			switch (move_point_tbl[vec][a])
			{
				case 1:
					c += g;
					break;
				case 2:
					d += h;
					break;
				case 3:
					c += g;
					d += h;
					break;
			}
			i = c / 60;
			j = d / 60;
			e = c;
			f = d;
			if (c < 0 || d < 0 || map_over_chk(app, app.plyIdx, i, j))
			{
				break;
			}
			l = (int)(app.map_data[i][j] & 4095);
			// A value above atrWlk[KEY_DIR_6], atrWlk[KEY_DIR_6] equal to 599, or a blocking value
			// on a horizontal move (vec 0 or 2) rules the jump out.
			if (app.atrWlk[KEY_DIR_6] == 599 || l > app.atrWlk[KEY_DIR_6] || (vec & 1) == 0 && l >= app.atrWlk[1])
			{
				p = -2;
				break;
			}
			m = (int)(app.map_dat_height[i][j] & 0xf);
			data[a] = (int)app.gchr_height[app.plyIdx][move_point_tbl[vec][a]];
			if (data[a] != m)
			{
				m = data[a] - m;
				if (m < 0)
				{
					// Only vertical moves (vec 1 or 3) onto a value from atrWlk[1] to
					// atrWlk[KEY_DIR_6] search ahead. The second corner's start point is shifted
					// by jmp_chk_hosei_tbl.
					if ((vec & 1) == 1 && (l >= app.atrWlk[1] && l <= app.atrWlk[KEY_DIR_6]))
					{
						// Walks b cells forward, at most 2. Each cell in the same band extends the
						// walk; a value over the band or off the map gives -2. A walkable landing
						// lower than the corner's height counts in n; anything else gives -1.
						while (true)
						{
							p = 0;
							int t = (int)app.gchr_object_x[app.plyIdx];
							int u = (int)app.gchr_object_y[app.plyIdx];
							if (a > 0)
							{
								t += jmp_chk_hosei_tbl[vec][0];
								u += jmp_chk_hosei_tbl[vec][1];
							}

							e = muki_pos_get(app, 0, (short)t, vec, 60 * b);
							f = muki_pos_get(app, 1, (short)u, vec, 60 * b);
							i = e / 60;
							j = f / 60;
							if (e < 0 || f < 0 || map_over_chk(app, app.plyIdx, i, j))
							{
								p = -2;
							}
							else
							{
								l = (int)(app.map_data[i][j] & 4095);
								if (l >= app.atrWlk[1])
								{
									if (l <= app.atrWlk[KEY_DIR_6])
									{
										b++;
										if (b <= 2)
										{
											continue;
										}
									}
									p = -2;
								}
								else if (data[a] - (app.map_dat_height[i][j] & 0xf) > 0)
								{
									n++;
								}
								else
								{
									p = -1;
								}
							}
							break;
						}
						if (p < 0)
						{
							break;
						}
						// e,f become the corner moved b-1 cells, where the character check below
						// starts. n % 10 == 2 means both corners found lower landings, so the jump
						// covers b cells.
						e = muki_pos_get(app, 0, (short)c, vec, 60 * (b - 1));
						f = muki_pos_get(app, 1, (short)d, vec, 60 * (b - 1));
						if (n % 10 == 2)
						{
							o = b;
							p = 1;
						}
					}
					else
					{
						p = -1;
						break;
					}
				}
				else
				{
					// Corners standing above their tile add 10 to n; the second such corner makes
					// p 2.
					if (n / 10 == 1)
					{
						p = 2;
					}
					n += 10;
				}
			}
			b = 0;
			// Steps one cell in increments of 60 / cel_move_cnt from e,f. Any character hit gives
			// -3 and ends the corner loop.
			for (; b < 60 / (60 / cel_move_cnt); b++)
			{
				c = muki_pos_get(app, 0, (short)e, vec, 60 / cel_move_cnt * b);
				d = muki_pos_get(app, 1, (short)f, vec, 60 / cel_move_cnt * b);
				if (chr_hit_chk(app, app.plyIdx, (short)c, (short)d, 0) >= 0)
				{
					p = -3;
					break;
				}
			}
			if (p == -3)
			{
				break;
			}
		}
		// Outcome 2 needs both corners at the same stored height.
		if (p == 2 && data[0] != data[1])
		{
			p = -1;
		}
		if (p > 0 && mode == 0)
		{
			// The landing is the object position moved 60 * o in vec, stored in the pair of slots
			// at (plyIdx + 1) * 2. For outcome 2, o is 1.
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app, 0, (short)app.gchr_object_x[app.plyIdx], vec, 60 * o);
			app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1, (short)app.gchr_object_y[app.plyIdx], vec, 60 * o);
		}
		return p;
	}


	/// <summary>
	/// On a result of 1 from chr_throw_chk_sub, the throw target throw_chk_pos is copied into
	/// ply_act_mov_pos: into slot (num + 1) * 2 for num 0 or 1, and into slot 0 for any other num.
	/// </summary>
	private int chr_throw_chk(GameLib app, int num, int masu, int ofsy)
	{
		int a = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
		if (a == 1)
		{
			if (num < 2)
			{
				app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
			}
			else
			{
				app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
				app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
			}
		}
		return a;
	}
}
