/*
 * Moves map characters on a grid of 60-pixel cells, with positions snapped to steps of
 * 60/cel_move_cnt pixels. gctrl_gchr_move turns a direction code and speed into a target position
 * and tests it against map attributes and other characters. When the target is blocked it tries a
 * slide. It then either commits the target through gctrl_gchr_move_add or runs the blocked
 * handling: reversing, relocating, jump attempts, pushing an object or starting an event. The
 * smaller helpers test the kakoi rectangles listed in app.kakoi_num, snap the airship to a cell,
 * swap image numbers from a table and decide whether KEY_DIR_16 grid snapping applies. All state
 * lives in shared GameLib arrays indexed by character number, and indices 0 and 1 are treated as
 * player-side.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Steps a character takes to cross one 60-pixel cell; a map start sets it to 4 again.
	/// </summary>
	short cel_move_cnt = 4;
	/// <summary>
	/// gctrl_gchr_move copies this counter into move_time_cnter_w at the start of every call for
	/// character 0.
	/// </summary>
	int move_time_cnter;
	int move_time_cnter_w;
	/// <summary>
	/// Returns the first kakoi character, in app.kakoi_num order, whose rectangle contains
	/// character num's top-left position, or -1 if there is none. The test is half-open, so a
	/// character at exactly gchr_x[nm] + size_x is outside.
	/// </summary>
	private int kakoi_hit_chk(GameLib app, int num)
	{
		int ret = -1;
		int cnt;
		int nm;
		int tmp_x = app.gchr_x[num];
		int tmp_y = app.gchr_y[num];
			
		for(cnt=0;cnt<app.kakoi_cnt;cnt++){
			nm = app.kakoi_num[cnt];
			if(tmp_x >= app.gchr_x[nm] && tmp_x < app.gchr_x[nm]+app.gchr_atr_size_x[nm]
		  && tmp_y >= app.gchr_y[nm] && tmp_y < app.gchr_y[nm]+app.gchr_atr_size_y[nm]){
				ret = nm;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Works in 60-pixel cell units, so mx and my must be cell coordinates. Returns -1 outside
	/// every region, 0 inside the first matching region, and 1 only on the cell one right and two
	/// down from that region's corner. Example: a region at pixel (120,180) sized 180x240 covers
	/// cells x 2..4 and y 3..6, and cell (3,5) yields 1.
	/// </summary>
	private int kakoi_wlk_chk(GameLib app, int	mx,int my)
	{
		int ret = -1;
		int cnt;
		int nm;
		int mx_w,my_w;
		int mx_w2,my_w2;

		for(cnt=0;cnt<app.kakoi_cnt;cnt++){
			nm = app.kakoi_num[cnt];
			mx_w = app.gchr_x[nm] / 60;
			my_w = app.gchr_y[nm] / 60;
			mx_w2 = app.gchr_atr_size_x[nm] / 60;
			my_w2 = app.gchr_atr_size_y[nm] / 60;
			if(mx >= mx_w && mx < mx_w+mx_w2
		     && my >= my_w && my < my_w+my_w2){
				ret = 0;
				if(mx == mx_w+1 && my == my_w+2) ret = 1;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Snaps the airship object to the cell under the player's centre when talk_chk reports
	/// something in front of the player, or when scr_flg[KEY_DIR_23] is 5. Otherwise the stored
	/// position stays unchanged.
	/// </summary>
	private void airship_ori_pos_hosei(GameLib app)
	{
		int ret;
			    
        ret = talk_chk(app,app.plyIdx,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],app.gchr_move_muki[app.plyIdx],SYS_KEY_BUTTON_ON);
		if(ret > 0){
			// Integer division then multiplication floors the centre to a cell edge: x 130 with
			// width 60 gives (130+30)/60*60 = 120.
			app.air_ship_obj_x = (short)((app.gchr_x[app.plyIdx]+app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
			app.air_ship_obj_y = (short)((app.gchr_y[app.plyIdx]+app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
		}
		else if(app.scr_flg[KEY_DIR_23] == 5){
			app.air_ship_obj_x = (short)((app.gchr_x[app.plyIdx]+app.gchr_atr_size_x[app.plyIdx] / 2) / 60 * 60);
			app.air_ship_obj_y = (short)((app.gchr_y[app.plyIdx]+app.gchr_atr_size_y[app.plyIdx] / 2) / 60 * 60);
		}
	}

	/// <summary>
	/// True only for the player character, and only while scr_flg[KEY_DIR_23] is 2 and air_ship_ofy
	/// is at least 9.
	/// </summary>
	private bool airship_top_chk(GameLib app, int num)
	{
		bool ret = false;
		if(num == app.plyIdx){
			if(app.scr_flg[KEY_DIR_23] == 2 && app.air_ship_ofy >= 9){
				ret = true;
			}
		}
		return ret;
	}

	/// <summary>
	/// One row for each gchr_spc value from 5 upward and one column for each current image number
	/// from 88 upward. Only sai_change_set reads it.
	/// </summary>
	private sbyte[][] saikoro_ptn_chg_tbl = new sbyte[][]{
		new sbyte[]{(sbyte)0x06,(sbyte)0x00,(sbyte)0x07,(sbyte)0x09,(sbyte)0x0a,(sbyte)0x0b}
			,new sbyte[]{(sbyte)0x06,(sbyte)0x01,(sbyte)0x08,(sbyte)0x0c,(sbyte)0x0d,(sbyte)0x0e}
			,new sbyte[]{(sbyte)0x06,(sbyte)0x06,(sbyte)0x0f,(sbyte)0x12,(sbyte)0x13,(sbyte)0x14}
			,new sbyte[]{(sbyte)0x07,(sbyte)0x00,(sbyte)0x15,(sbyte)0x16,(sbyte)0x17,(sbyte)0x18}
	};

	/// <summary>
	/// The row is gchr_spc minus 5, so gchr_spc must be 5..8 to hit one of the four rows. An image
	/// number outside a row's six columns falls back to column 0. Example: gchr_spc 6 with image 90
	/// reads row 1, column 2.
	/// </summary>
	private void sai_change_set(GameLib app, int num)
	{
		int n1 = app.gchr_spc[num] - 5;
		int n2 = app.gchr_image_num[num] - 88;

		if(n2 < 0 || n2 >= saikoro_ptn_chg_tbl[n1].Length){
			n2 = 0;
		}

		app.gchr_image_num[num] = saikoro_ptn_chg_tbl[n1][n2];
	}

	/// <summary>
	/// Returns 1 for a player-side character (num 0 or 1) when no message is waiting,
	/// ply_next_pos_x/y are both set (not -1) and movflg is not 4. A nonzero sys_save[KEY_DIR_14]
	/// forces 0 before anything else is checked.
	/// </summary>
	private int touch_mov_cel_chk(GameLib app, int num, int movflg)
	{
        int ret = 0;

		if(app.sys_save[KEY_DIR_14] != 0) return 0;

        if(num < 2 && movflg != 4 && app.scr_msg_wait == 0 && app.ply_next_pos_x != -1 && app.ply_next_pos_y != -1){
            ret = 1;
        }
        return ret;
	}

	// ゲームキャラ動作設定 
	private int gctrl_gchr_move(GameLib app, int num,sbyte code,short movesize,int flg,int speed,int chrSiz)
	{
        // code is a direction 0..7, or a negative value that repeats gchr_old_move; -2 also zeroes
        // the move. flg 2 and 3 relax the blocking rules, and flg 4 skips grid rounding. Every
        // path returns 0, and the results land in the GameLib arrays.
        int  rtn;
        int  cel_x,cel_y,hosei_x,hosei_y,nx,ny,fx;
        short  key_x,key_y,key_x_w,key_y_w;
        short  key_x_bak,key_y_bak,key_x_w_bak,key_y_w_bak;
        short ret;
        sbyte bak_code = code;
        int hit,i;
        int	hitflg;
        int wlk_ret;

        if(num == 0){
            move_time_cnter_w = move_time_cnter;
        }

        hitflg = 0;
        // Flag bits 8 or 1024 (together 1032) force the target onto the step grid in the direction
        // switch below.
        if((app.gchr_flg[num]&1032) != 0) hitflg = 1;
        if(num < 2){
            player_move_flg = 1;
        }
        
        hosei_y = 0;
        hosei_x = 0;
        
        // A lock wait of -1 on a player-side character is set back to 6 on each call.
        if(num < 2 && app.chr_ptn_lock_wait[num] == -1){
        	app.chr_ptn_lock_wait[num] = 6;
        }

        ret = 0;
        rtn = 0;

        // A negative code reuses the last committed direction. -2 also zeroes movesize and speed,
        // so only the facing gets updated.
        if(code < 0){
            if(code == -2){
                movesize = 0;
                speed = 0;
            }
            code = app.gchr_old_move[num];
        }
        // gchr_spd keeps the caller's speed before any of the rounding below.
        app.gchr_spd[num] = (short)speed;
        app.gchr_move_muki[num] = (sbyte)(code&KEY_DIR_1);
        key_x = app.gchr_x[num];
        key_y = app.gchr_y[num];
        
        // In grid mode, movesize becomes KEY_DIR_16 and the start position is floored to multiples
        // of KEY_DIR_16.
        if(touch_mov_cel_chk(app,num,0) != 0){
        	movesize = KEY_DIR_16;
        	key_x = (short)(key_x/KEY_DIR_16*KEY_DIR_16);
        	key_y = (short)(key_y/KEY_DIR_16*KEY_DIR_16);
        }
        
        // This is the attribute of the cell holding the point KEY_DIR_16 pixels right and down of
        // the start. The fast-move recheck and the slide rule below compare it with atrWlk
        // thresholds.
        hit = (int)map_hit_get(app,num,(key_x+KEY_DIR_16)/60,(key_y+KEY_DIR_16)/60,0);
        app.now_worp_hit = 0;
        // now_worp_hit is 1 only while the player stands where gctrl_ex_worp_hit_chk returns 0.
        if(num == app.plyIdx && gctrl_ex_worp_hit_chk(app,num,key_x,key_y) == 0){
        	app.now_worp_hit = 1;
        }

        key_x_w = 0;
        key_y_w = 0;
        // -1 means there is no slide target yet. chr_nuru_move_chk fills in nuru_xw/nuru_yw when
        // it finds one.
        app.nuru_yw = app.nuru_xw = -1;

        i = 0;
        wlk_ret = 0;

        // A zero speed or movesize cancels the move. Otherwise equal values are rounded up to a
        // multiple of 60/cel_move_cnt (15 with 4 steps): 8 becomes 15 and 20 becomes 30.
        if(speed == 0 || movesize == 0){
            movesize = 0; speed = 0;
        }
        else if(hosei_y == 0 && flg != 4){
            if(movesize == speed){
            	speed = movesize = (short)(((movesize+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
            }
        }
        
        // When move_masu_flg is 0, a speed off the 15 grid is replaced. movesize is rounded up to
        // the grid, and speed becomes movesize divided by the number of speed-sized steps needed.
        // Example: speed 20 gives movesize 30, ceil(30/20) = 2 steps, speed 15. Speed 7 gives
        // movesize 15, 3 steps, speed 5.
        if(app.move_masu_flg == 0 && flg != 4 && touch_mov_cel_chk(app,num,0) == 0){
            if(speed % (60/cel_move_cnt) != 0){
            	movesize = (short)((speed+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt));
            	speed = (movesize+speed-1)/speed;
            	speed = movesize/speed;
            }
            else movesize = (short)speed;
        }

        // A code with the KEY_DIR_2 bit set skips the switch, so the target stays at the start
        // position.
        if((code&KEY_DIR_2) == 0){
            if(num < 2){
                app.ply_fmov_muki[num] = code;
                // This speed override applies only to ply_sub_num, and only while scr_hensu[4000]
                // has both bit 2 and bit 128 set.
                if(num == app.ply_sub_num && app.ply_spd_chg[num] != 0
                && (app.scr_hensu[4000] & 2) != 0 && (app.scr_hensu[4000] & 128) != 0){
                    movesize = app.ply_spd_chg[num];
                    speed = app.ply_spd_chg[num];
                }
            }

            // Codes 0..3 move one axis (+x, -y, -x, +y). Codes 4..7 are diagonals: they move both
            // axes but reset code to 0 or 2, so facing and gchr_old_move stay four-way. With
            // hitflg set, or move_masu_flg 2 for a player-side character, a coordinate moving in
            // the positive direction is rounded up to the grid and the others are floored.
            switch(code){
            case 0:
                key_x += movesize;
                key_x_w += movesize;
                if(hitflg != 0 
                || (app.move_masu_flg == 2 && num < 2)
                || (hosei_y != 0 && num == app.plyIdx)){
                	// Example: an x of 47 moving +x rounds up to (47+14)/15*15 = 60, while a y of
                	// 47 floors to 45.
                	key_x = (short)(((key_x+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
                	key_y = (short)(key_y/(60/cel_move_cnt)*(60/cel_move_cnt));
                }
                break;
            case 1:
                key_y -= movesize;
                key_y_w -= movesize;
                if(hitflg != 0
                || (app.move_masu_flg == 2 && num < 2)
                || (hosei_y != 0 && num == app.plyIdx)){
                	key_x = (short)(key_x/(60/cel_move_cnt)*(60/cel_move_cnt));
                	key_y = (short)(key_y/(60/cel_move_cnt)*(60/cel_move_cnt));
                }
                break;
            case 2:
                key_x -= movesize;
                key_x_w -= movesize;
                if(hitflg != 0
                || (app.move_masu_flg == 2 && num < 2)
                || (hosei_y != 0 && num == app.plyIdx)){
                	key_x = (short)(key_x/(60/cel_move_cnt)*(60/cel_move_cnt));
                	key_y = (short)(key_y/(60/cel_move_cnt)*(60/cel_move_cnt));
                }
                break;
            case 3:
                key_y += movesize;
                key_y_w += movesize;
                if(hitflg != 0
                || (app.move_masu_flg == 2 && num < 2)
                || (hosei_y != 0 && num == app.plyIdx)){
                	key_x = (short)(key_x/(60/cel_move_cnt)*(60/cel_move_cnt));
                	key_y = (short)(((key_y+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
                }
                break;
            case 4:
                key_x += movesize;
                key_y -= movesize;
                key_x_w += movesize;
                key_y_w -= movesize;
                code = 0;
                if(hitflg != 0
                || (app.move_masu_flg == 2 && num < 2)
                || (hosei_y != 0 && num == app.plyIdx)){
                	key_x = (short)(((key_x+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
                	key_y = (short)(key_y/(60/cel_move_cnt)*(60/cel_move_cnt));
                }
                break;
            case 5:
                key_x -= movesize;
                key_y -= movesize;
                key_x_w -= movesize;
                key_y_w -= movesize;
                code = 2;
                if(hitflg != 0
                || (app.move_masu_flg == 2 && num < 2)
                || (hosei_y != 0 && num == app.plyIdx))
                {
                	key_x = (short)(key_x/(60/cel_move_cnt)*(60/cel_move_cnt));
                	key_y = (short)(key_y/(60/cel_move_cnt)*(60/cel_move_cnt));
                }
                break;
            case 6:
                key_x -= movesize;
                key_y += movesize;
                key_x_w -= movesize;
                key_y_w += movesize;
                code = 2;
                if(hitflg != 0
                || (app.move_masu_flg == 2 && num < 2)
                || (hosei_y != 0 && num == app.plyIdx))
                {
                	key_x = (short)(key_x/(60/cel_move_cnt)*(60/cel_move_cnt));
                	key_y = (short)(((key_y+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
                }
                break;
            case 7:
                key_x += movesize;
                key_y += movesize;
                key_x_w += movesize;
                key_y_w += movesize;
                if(hitflg != 0
                || (app.move_masu_flg == 2 && num < 2)
                || (hosei_y != 0 && num == app.plyIdx))
                {
                	key_x = (short)(((key_x+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
                	key_y = (short)(((key_y+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
                }
                code = 0;
                break;
            }
        }

        // A player-side speed override that is off the 15 grid rounds both coordinates up,
        // whatever the direction.
        if(num < 2 && app.ply_spd_chg[num] != 0 && speed % (60/cel_move_cnt) != 0){
        	key_x = (short)(((key_x+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
        	key_y = (short)(((key_y+60/cel_move_cnt-1)/(60/cel_move_cnt)*(60/cel_move_cnt)));
        }
        
        // A movesize that differs from speed is floored to the 15 grid.
        if(movesize != speed && movesize % (60/cel_move_cnt) != 0){
    		movesize = (short)(movesize/(60/cel_move_cnt)*(60/cel_move_cnt));
    	}
        
        // cel_x/cel_y begin as a flag that is 1 only when the target lies on the 15 grid. The
        // collision tests run only in that case, and later code reuses these variables as scratch
        // values.
        cel_x = 1;
        cel_y = 1;
        if(key_x % (60/cel_move_cnt) != 0 || key_y % (60/cel_move_cnt) != 0){
        	cel_x = cel_y = 0;
        }
        
        // Flag bit 128 freezes gchr_muki.
        if((app.gchr_flg[num]&128) == 0){
            app.gchr_muki[num] = (sbyte)(code&KEY_DIR_1);
        }

        // i receives the attribute from mov_hit_chk. Values at or above atrWlk[1] block the move,
        // and bit 8192 marks it as blocked outright.
        if((code&KEY_DIR_2)==0 && speed != 0){
            if(cel_x == 1 && cel_y == 1){
                i = mov_hit_chk(app,num,key_x,key_y,bak_code,0);
                // For a move faster than one 15-pixel step off a tile whose attribute exceeds
                // atrWlk[KEY_DIR_8], a passable target is not enough. The nuru_chk_tbl point for
                // this direction, snapped from the current position, is also tested. If that point
                // blocks, the move is marked 8192.
                if(speed > 60/cel_move_cnt && hit > app.atrWlk[KEY_DIR_8] 
                && i < app.atrWlk[1]){
                	cel_x = (app.gchr_x[num]+nuru_chk_tbl[(int)bak_code][0][0])/(60/cel_move_cnt)*(60/cel_move_cnt);
                	cel_y = (app.gchr_y[num]+nuru_chk_tbl[(int)bak_code][0][1])/(60/cel_move_cnt)*(60/cel_move_cnt);
                	i = mov_hit_chk(app,num,(short)cel_x,(short)cel_y,bak_code,0);
                	if(i >= app.atrWlk[1]){
                		i = 8192;
                	}
                }
            }
            // A pending ply_hit_mst on the player absorbs one blocked call by clearing itself.
            // Otherwise the slide from chr_nuru_move_chk is taken only if the start tile's
            // attribute is at most atrWlk[3] or above atrWlk[5]; in every other case the move is
            // marked 8192.
            if(i >= app.atrWlk[1] || (i&8192)!=0){
                if(num == app.plyIdx && app.ply_hit_mst != 0){
                    app.ply_hit_mst = 0;
                }
                else{
                    if(hosei_y != 2 || num >= 2){
                        if(hosei_y == 0 || num != app.plyIdx){
                            if((wlk_ret = chr_nuru_move_chk(app,num,bak_code,speed)) != 0){
                                if(hit <= app.atrWlk[3] || hit > app.atrWlk[5]){
                                    // With the KEY_DIR_SC_UP bit in scr_hensu[4000],
                                    // key_x_w/key_y_w get per-step amounts toward the slide target
                                    // from ply_mov_add_get.
                                    if((app.scr_hensu[4000] & KEY_DIR_SC_UP) != 0){
                                        key_x_w = (short)ply_mov_add_get(app,app.nuru_xw-app.gchr_x[num],speed);
                                        key_y_w = (short)ply_mov_add_get(app,app.nuru_yw-app.gchr_y[num],speed);
                                    }
                                    key_x = app.nuru_xw;
                                    key_y = app.nuru_yw;
                                    // ret 2 tells gctrl_gchr_move_add about a fast player-side
                                    // slide out of a blocked target.
                                    if(speed > 60/cel_move_cnt && num < 2 && i >= app.atrWlk[1]){
                                        ret = 2;
                                    }
                                    app.move_add_muki = (sbyte)app.nuru_vec;
                                    if((app.gchr_flg[num]&1160) == 0){
                                        app.gchr_muki[num] = (sbyte)(app.nuru_vec&3);
                                    }
                                    // i = 3 lets the slide pass the walkable checks below. A
                                    // chr_nuru_move_chk result of 2 marks it 8192 instead.
                                    i = 3;
                                    if(wlk_ret == 2){
                                        i = 8192;
                                    }
                                }
                                else{
                                    i = 8192;
                                }
                            }
                        }
                    }
                }
            }
            // For a type 1 character (except move type 14), another character at the target blocks
            // the move. That happens when gctrl_chr_idx_search returns SYS_KEY_BUTTON_ON or a
            // character of type 2, 9, 11 or KEY_DIR_SC_UP.
            if(app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (i & 8192) == 0){
            	nx = gctrl_chr_idx_search(app,num,key_x,key_y,0);
	            if(nx == SYS_KEY_BUTTON_ON
	            || (nx != -1 && (app.gchr_char_type[nx] == 2 || app.gchr_char_type[nx] == 9
	            || app.gchr_char_type[nx] == 11 || app.gchr_char_type[nx] == KEY_DIR_SC_UP))
	            ){
	                i = app.atrWlk[1];
	            }
            }

            // A move marked 8192 is still handled here for flg 2, or when the mover's own type is
            // 2, 9, 11 or KEY_DIR_SC_UP. Otherwise it falls through to the push and talk handling
            // further down.
            if((i & 8192) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11
            || app.gchr_char_type[num] == KEY_DIR_SC_UP){
                // The move is committed when passable, when flag bit 262144 is set, or for flg 3.
                // For the player with move type 0, the old and new positions are recorded. Type 5
                // checks its old position with mov_flor_hit_chk before the commit and calls
                // mov_flor_think on the new one afterwards.
                if(i < app.atrWlk[1] || (app.gchr_flg[num] & 262144) != 0 || flg == 3){
                    if(app.gchr_move_type[num] == 0 && app.plyIdx == num){
                        app.ply_old_x = app.gchr_x[num];
                        app.ply_old_y = app.gchr_y[num];
                        app.ply_now_x = key_x;
                        app.ply_now_y = key_y;
                        rtn = 1;
                    }
                    if(app.gchr_move_type[num] == 5){
                        mov_flor_hit_chk(app,num,app.gchr_x[num],app.gchr_y[num],0);
                    }

                    // The target goes into gchr_object_x/y, then chr_height_set and
                    // gctrl_gchr_move_add run in that order. gctrl_gchr_move_add receives ret,
                    // which is 0, or 2 after a fast slide.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = key_x;
                    app.gchr_object_y[num] = key_y;
                    chr_height_set(app,num);
                    gctrl_gchr_move_add(app,num,ret,-1);
					if(app.gchr_move_type[num] == 5){
						mov_flor_think(app,num,key_x,key_y);
					}
                }
                else{
                	// Type 10 turns back, so direction 1 becomes (1+2)&3 = 3. From its current
                	// target it steps 60 pixels at a time with hit_chk, stops at the first cell
                	// whose attribute is at least atrWlk[2], and is placed there at once.
                	if(app.gchr_move_type[num] == 10){
                		cel_x = app.gchr_move_muki[num] + 2 & 3;
                		key_x = app.gchr_object_x[num];
                		key_y = app.gchr_object_y[num];
                		while(true){
                			fx = hit_chk(app,key_x,key_y,(sbyte)cel_x,60);
                			if(fx >= app.atrWlk[2]) break;
                			key_x = app.hitX; key_y = app.hitY;
                		}
						app.gchr_x[num] = 
						app.gchr_object_x[num] = key_x;
						app.gchr_y[num] = 
						app.gchr_object_y[num] = key_y;
						app.genCnt = gctrl_chr_idx_search(app,num,key_x,key_y,1);
                	}
                	else if(app.gchr_move_type[num] == 11){
                		// Type 11 only reverses its move direction: 3 becomes (3+2)&3 = 1.
                		app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
                	}
                	else if(app.gchr_move_type[num] == KEY_DIR_SC_UP){
                        app.gchr_flg[num] |= KEY_DIR_2;
						app.map_rewrite_flg = 1;
                	}
                    else if(app.gchr_move_type[num] == KEY_DIR_SC_DN){
                        app.gchr_atr_type[num] = 2;
                        app.gchr_move_type[num] = 1;
                        app.gchr_hp[num] = 0;
                        app.gchr_flg[num] &= ~(128+33554432);
                    }
                    else{
                        // gchr_stp_cnt counts blocked calls and is capped at 80.
                        if(app.gchr_stp_cnt[num] < 80){
                            app.gchr_stp_cnt[num]++;
                        }
                        if(num == app.plyIdx){
                            app.movKey = 0;
                            // A blocked player during worpWalk gets worpWalk and worpWalkOld set
                            // to 1, and bit 4 of player_walk_end_flg is raised.
                            if(app.worpWalk != 0){
                            	sbyte dum = (sbyte)1;
                            	app.worpWalkOld = app.worpWalk = dum;
                            	app.player_walk_end_flg |= 4;
                            }
                            else if((app.scr_hensu[4000] & KEY_DIR_2) == 0){
                                // ply_jmp_cnt counts blocked calls as 0, 1, 2. On the next blocked
                                // call it resets to 0, and ply_jump_chk is tried in the facing
                                // direction.
                                if(app.ply_jmp_cnt > 1){
                                    cel_y = app.gchr_muki[num] & 3;
                                    app.ply_jmp_cnt = 0;
                                    // ジャンプチェック
                                    if(ply_jump_chk(app,key_x,key_y,(sbyte)cel_y) > 0){
                                        // A successful check sets KEY_DIR_2 in scr_hensu[4000],
                                        // which also stops further attempts above. The facing is
                                        // copied to ply_act_num when bit 4 is set, and action 10
                                        // starts.
                                        app.gchr_muki[num] = (sbyte)cel_y;
                                        app.scr_hensu[4000] |= KEY_DIR_2;
                                        app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
                                        if((app.scr_hensu[4000] & 4) != 0){
                                            app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num];
                                        }
                                        app.ply_sub_jmp_vec = app.gchr_muki[num];
                                        ply_status_init(app);
                                        ply_act_init(app,app.plyIdx,10);
                                    }
                                }
                                else app.ply_jmp_cnt++;
                            }
                        }
                        else if((app.gchr_flg[num] & 16777216) != 0){
                            // A non-player character with flag 16777216 drops it together with
                            // 67108864, 524288 and 64. Before that, gchr_out_cnt is set to
                            // KEY_DIR_2 unless the move type is 9 or 67108864 was set.
                            if(app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0){
                                app.gchr_out_cnt[num] = KEY_DIR_2;
                            }
                            app.gchr_flg[num] &= ~(67108864+16777216+524288+64);
                            app.gchr_dam_acm[num] = 0;
                            app.mst_mov_typ[num] = 0;
                        }
                    }
                }
            }
            else if(app.gchr_hp[num] > 0){
                // A move marked 8192 for a living character also counts a step. For the player it
                // then runs the talk and push handling.
                if(app.gchr_stp_cnt[num] < 80){
                    app.gchr_stp_cnt[num]++;
                }
                if(num == app.plyIdx){
                    app.movKey = 0;
                    // Unlike the plain blocked case, an 8192 block ends worpWalk by setting it to
                    // 0.
                    if((i & 8192) != 0 && app.worpWalk > 0){
                    	sbyte dum = (sbyte)0;
                    	app.worpWalkOld = app.worpWalk = dum;
                    }
                    // The probe direction is the move direction, or the slide direction nuru_vec
                    // when chr_nuru_move_chk returned 2.
                    if(wlk_ret != 2)hosei_x = app.gchr_move_muki[num];
                    else hosei_x = app.nuru_vec;
                    ny = talk_chk(app,app.plyIdx,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],(sbyte)hosei_x,1);
                    // talk_chk gives the character ny in that direction, or -1. Flag bits 64 or
                    // 128 (192) on the player skip all of the handling below.
                    if(ny != -1 && (app.gchr_flg[app.plyIdx] & 192) == 0){
                        if(app.gchr_char_type[ny] == 1 && app.gchr_hp[ny] > 0){
                            if(num == 0){
                                // A bumped living type 1 character is left alone when char_atr_chk
                                // holds outside KEY_DIR_SC_UP mode. Otherwise, if it was stepping
                                // and is not out, it turns ±1 from the player's facing (facing 0
                                // gives 1 or 3), gets SYS_KEY_BUTTON_MOVE_END and restarts its
                                // step count.
                                if((app.scr_hensu[4000] & KEY_DIR_SC_UP) == 0 && char_atr_chk(app,num,(int)hosei_x,ny)){
                                }
                                else if(app.gchr_stp_cnt[ny] != 0 && app.gchr_out_cnt[ny] == 0
	                            && app.gchr_move_type[ny] != 9){
		                            app.gchr_muki[ny] = (sbyte)(app.gchr_muki[app.plyIdx] + ((srnd(app)&1) == 0 ? -1 : 1) & 3);
	                            	app.gchr_flg[ny] |= SYS_KEY_BUTTON_MOVE_END;
	                            	app.gchr_stp_cnt[ny] = 0;
                            	}
                            }
                        }
                        else if(num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[4000] & KEY_DIR_SC_UP) == 0
                        && app.gchr_move_muki[num] < 4
                        && app.gchr_char_type[ny] == 4 && app.gchr_muki[ny] != 0){
                        	// Pushing needs character 0 with no ply_efe_num, outside KEY_DIR_SC_UP
                        	// mode, moving in a direction below 4 into a type 4 character with
                        	// nonzero gchr_muki. Only one object is pushed at a time, so pshChr
                        	// must be -1 or already ny.
                        	if(app.pshChr == -1 || app.pshChr == ny){
                        		// A push is capped at one 15-pixel step per call.
                        		if(speed > 60/cel_move_cnt){
                        			speed = 60/cel_move_cnt;
                        		}
                        		key_x = muki_pos_get(app,0,app.gchr_x[ny],code,speed);
                        		key_y = muki_pos_get(app,1,app.gchr_y[ny],code,speed);
                        		i = mov_hit_chk(app,ny,key_x,key_y,code,0);
                        		// If the object's next position is passable and psh_chk agrees,
                        		// the player and the object move together.
                        		if(i < app.atrWlk[1] && (i & 8192) == 0 && psh_chk(app,ny)){
                        			// The _w targets lie a full 60 pixels ahead, while the
                        			// per-call positions are one speed step ahead. The coordinate
                        			// across the push is pinned to the object's, so the player
                        			// lines up behind it.
                        			key_x_w = muki_pos_get(app,0,app.gchr_x[ny],code,60);
                        			key_y_w = muki_pos_get(app,1,app.gchr_y[ny],code,60);
                        			key_x_w_bak = muki_pos_get(app,0,app.gchr_x[num],code,60);
                        			key_y_w_bak = muki_pos_get(app,1,app.gchr_y[num],code,60);
                        			key_x_bak = muki_pos_get(app,0,app.gchr_x[num],code,speed);
                        			key_y_bak = muki_pos_get(app,1,app.gchr_y[num],code,speed);
                        			if((code&1) == 0){
                        				key_y_bak = key_y;
                        				key_y_w = key_y;
                        				key_y_w_bak = key_y;
                        			}
                        			else{
                        				key_x_bak = key_x;
                        				key_x_w = key_x;
                        				key_x_w_bak = key_x;
                        			}
                        			// The sound plays only when a push starts, not on every call
                        			// of an ongoing one.
                        			if(app.pshChr == -1){
                        				snd_req_sub(app,KEY_DIR_7,(sbyte)1);
                        			}
                        			app.player_walk_end_flg |= 2;
		                        	app.gchr_old_move[num] = code;
									app.gchr_object_x[num] = key_x_w_bak;
									app.gchr_object_y[num] = key_y_w_bak;
									app.gchr_x[num] = key_x_bak;
									app.gchr_y[num] = key_y_bak;
									// ply_fmov_x/y hold the position multiplied by 65536.
									app.ply_fmov_x[num] = app.gchr_x[num]*65536;
									app.ply_fmov_y[num] = app.gchr_y[num]*65536;
									app.gchr_think_cnt[num] = 1;
									app.gchr_spd[num] = (short)speed;
									app.pshChr = ny;
		                        	app.gchr_old_move[app.pshChr] = code;
									app.gchr_x[app.pshChr] = key_x;
									app.gchr_y[app.pshChr] = key_y;
									app.gchr_object_x[app.pshChr] = key_x_w;
									app.gchr_object_y[app.pshChr] = key_y_w;
									app.gchr_think_cnt[app.pshChr] = 1;
									app.gchr_spd[app.pshChr] = (short)speed;
                                    chr_height_set(app,num);
                                    chr_height_set(app,app.pshChr);
				                    // pshCnt is set once per push to 60/speed, with a minimum of
				                    // 1: speed 15 gives 4.
				                    if(app.pshCnt < 0){
				                        if(speed > 0){
				                        	app.pshCnt = 60/speed;
				                        }
				                        if(app.pshCnt < 1){
				                        	app.pshCnt = 1;
				                        }
				                    }
                        		}
                        		else{
                        			// A failed push releases the pushed object by setting pshChr
                        			// and pshCnt to -1.
                        			if(app.pshChr >= 0){
                        				app.pshChr = app.pshCnt = -1;
                        			}
                        		}
                        	}
                        	else{
                        		if(app.pshChr >= 0){
                        			app.pshChr = app.pshCnt = -1;
                        		}
                        	}
                        }
                    }
                }
                else if((app.gchr_flg[num] & 16777216) != 0){
                    // Same cleanup as the plain blocked case, except that gchr_dam_acm is not
                    // reset.
                    if(app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 67108864) == 0){
                        app.gchr_out_cnt[num] = KEY_DIR_2;
                    }
                    app.gchr_flg[num] &= ~(67108864+16777216+524288+64);
                    app.mst_mov_typ[num] = 0;
                }
                else if(app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= KEY_DIR_SC_DN){
                    // Move types 10 through KEY_DIR_SC_DN set worp_on_flg and look up the
                    // character at the target into genCnt. A type 4 there turns the mover into
                    // move type 1 with hp 0. A living one is stored in scr_hensu[11] before
                    // Scr_event_go_chk runs for the mover.
                    app.worp_on_flg = 1;
                    app.genCnt = gctrl_chr_idx_search(app,num,key_x,key_y,1);
                    if(app.genCnt != -1){
                        if(app.gchr_char_type[app.genCnt] == 4){
		                    app.gchr_move_type[num] = 1;
		                    app.gchr_hp[num] = 0;
		                    app.gchr_flg[num] &= ~(128+33554432);
                        }
                        if(app.gchr_hp[app.genCnt] > 0){
                            app.scr_hensu[11] = (short)app.genCnt;
                            Scr_event_go_chk(app,(short)num);
                        }
                    }
                    // A KEY_DIR_SC_DN mover ends here as move type 1 with hp 0, whether or not a
                    // character was found.
                    if(app.gchr_move_type[num] == KEY_DIR_SC_DN){
                        app.gchr_move_type[num] = 1;
                        app.gchr_hp[num] = 0;
                        app.gchr_flg[num] &= ~(128+33554432);
                    }
                }
            }
        }
        return 0;
    }

}
