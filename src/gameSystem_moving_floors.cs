public partial class gameSystem {

	/*------------------------------------------------------------------------------------*/
	/*!	特殊進行関係処理

 	@param	void 	なし
	@retval	なし
	*/
	private  sbyte[] sikake_wit = {0, 1, 1, 1, 2, 2, 2, 3, 3, 3};
	/// <summary>
	/// Resting y of each weighted device, indexed by its position in sikake_num. Only the first two
	/// entries are ever moved by weight. eve_sikake_ctrl's completion test uses the mean of the
	/// first two, which is 297 as set here.
	/// </summary>
	private  short[] sikake_pos = {297, 297, 0, 0};
	/// <summary>
	/// Indexed as [scr_hensu[299]][scr_hensu[300]] (or [map][pla] in sp_chr_save). Only whether the
	/// entry is above zero is used: it decides if moving-floor positions are saved or compared at
	/// all.
	/// </summary>
	private  sbyte[][] map_flo_max_tbl = {
	new sbyte[] {0, 0, 0, 0, 5}, new sbyte[] {0, 0, 3, 3, 3}, new sbyte[] {0, 0, 2, 3, 0}
	};
	/// <summary>
	/// One row per moving floor: [0] map key matched against mov_flor_init's packed index, [1]
	/// floor ordinal, [2] axis (0 moves along x, otherwise along y), [3] and [4] end cells
	/// (multiplied by 60 to get positions), [5] initial think_cnt, [6] half the base speed, [7]
	/// scr_flg index gating start, or 999 for none. The row whose key is -1 ends the search.
	/// </summary>
	private  short[][] flo_thk_tbl =  {
	new short[] {0, 0, 0, 1, 4, 5, 3, 999}, 
	new short[] {0, 1, 1, 1, 7, 5, 1, 999}, 
	new short[] {0, 2, 1, 4, 7, 5, 1, 999}, 
	new short[] {0, 3, 0, 1, 5, 5, 3, 999}, 
	new short[] {0, 4, 1, 1, 7, 5, 1, 999}, 
	new short[] {1, 0, 1, 1, 6, 5, 4, 999}, 
	new short[] {1, 1, 0, 2, 6, 5, 2, 999}, 
	new short[] {1, 2, 0, 2, 4, 5, 3, 999}, 
	new short[] {2, 0, 1, 1, 7, 5, 1, 999}, 
	new short[] {2, 1, 1, 1, 7, 5, 1, 999}, 
	new short[] {3, 0, 1, 2, 7, 5, 1, 999}, 
	new short[] {3, 1, 1, 2, 7, 5, 1, 999}, 
	new short[] {4, 0, 1, 2, 5, 2, 3, 999}, 
	new short[] {4, 1, 0, 2, 5, 2, 3, 999}, 
	new short[] {4, 2, 1, 2, 5, 2, 3, 999}, 
	new short[] {4, 3, 0, 2, 5, 2, 3, 999}, 
	new short[] {4, 4, 1, 2, 5, 2, 3, 999}, 
	new short[] {-1, -1, 0, 0, 0, 0, 0, 999}
	}; 
	/// <summary>
	/// Only column 0 is read here: eve_sinkei_ctrl restores it as the move type after a failed
	/// match, and it is 12 in every row.
	/// </summary>
	private  sbyte[][] mst_think_tbl = {
	new sbyte[] {12, 57, 13, 0, 0}, 
	new sbyte[] {12, 58, 13, 0, 0}, 
	new sbyte[] {12, 59, 13, 0, 0}, 
	new sbyte[] {12, 60, 13, 0, 0}, 
	new sbyte[] {12, 61, 13, 0, 0}, 
	new sbyte[] {12, 62, 13, 0, 0}, 
	new sbyte[] {12, 63, 13, 0, 0}, 
	new sbyte[] {12, 64, 13, 0, 0}, 
	new sbyte[] {12, 65, 13, 0, 0}, 
	new sbyte[] {12, 66, 13, 0, 0} 
	};

	/// <summary>
	/// Returns 1 when any live moving floor or any tracked lifted object differs from its saved
	/// words in scr_hensu, and 0 when all match. It compares the same slots sp_chr_save writes, so
	/// a 0 means saving would change nothing.
	/// </summary>
	private int sp_chr_save_chk(gameSystem.GameLib app){
		int i,max,eve_idx,idx,ku,cnt = 0;
		idx = app.scr_hensu[299];
		eve_idx = app.scr_hensu[300];
		max = map_flo_max_tbl[idx][eve_idx];
		if(max > 0){
			for(i = 2 ; i < app.eveChrCnt ; i++){
				if(app.gchr_move_type[i] == 5){
					if(!gchr_chk_life(app,i)){
						continue;
					}
					// Only the first flo_idx_max live floors, taken in character order, are
					// compared; any extra ones are skipped, not counted.
					if(cnt == app.flo_idx_max){
						continue;
					}
					// The slot offset comes from the floor's table row, column 1. That equals the
					// flo_idx_max value the floor was given in mov_flor_init, so it points at the
					// same three words it was restored from.
					ku = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[i]][1];
					if(app.scr_hensu[3737+ku] != app.gchr_x[i] ||
					   app.scr_hensu[3738+ku] != app.gchr_y[i] ||
					   app.scr_hensu[3739+ku] != (short)(app.gchr_spd[i]<<8 | app.gchr_move_muki[i])){
						return 1;
					}
					cnt++;				
				}
			}
		}
		// scr_hensu[3736] holds the number of lift entries. Each entry i uses parallel words:
		// 3780+i character index (0 means empty), 3740+i x, 3760+i y, 3800+i image low byte,
		// 3820+i facing low byte.
		max = app.scr_hensu[3736];
		for(i = 0 ; i < max ; i++){
			idx = i;
			eve_idx = app.scr_hensu[3780+idx];
			if(eve_idx > 0){
			    if( app.scr_hensu[3740+idx] != app.gchr_x[eve_idx] ||
				    app.scr_hensu[3760+idx] != app.gchr_y[eve_idx] ||
				    app.scr_hensu[3800+idx] != (app.gchr_image_num[eve_idx]&0xff) ||
				    app.scr_hensu[3820+idx] != (app.gchr_muki[eve_idx]&0xff)
				){
					return 1;
				}
			}
		}
		return 0;
	}
	//仕掛け状態保存
	private void sp_chr_save(gameSystem.GameLib app,int map,int pla){
		// Writes the live state of moving floors and lifted objects into the slots that
		// sp_chr_save_chk compares and mov_flor_init restores from. The map and pla arguments
		// choose the map_flo_max_tbl entry, rather than scr_hensu[299] and [300].
		int i,max,eve_idx,idx,cnt = 0;
		max = map_flo_max_tbl[map][pla];
		if(max > 0){
			for(i = 2 ; i < app.eveChrCnt ; i++){
				if(app.gchr_move_type[i] == 5){
					if(!gchr_chk_life(app,i)){
						continue;
					}
					if(cnt == app.flo_idx_max){
						continue;
					}
					idx = app.flo_start_idx + flo_thk_tbl[app.gchr_think_val[i]][1];
					app.scr_hensu[3737+idx] = app.gchr_x[i];
					app.scr_hensu[3738+idx] = app.gchr_y[i];
					// Speed is shifted into the high byte. mov_flor_init treats a zero high byte
					// as "nothing saved" and keeps the floor's default position.
					app.scr_hensu[3739+idx] = (short)(app.gchr_spd[i]<<8 | app.gchr_move_muki[i]);
					cnt++;
				}
			}
		}
		max = app.scr_hensu[3736];
		for(i = 0 ; i < max ; i++){
			idx = i;
			eve_idx = app.scr_hensu[3780+idx];
			if(eve_idx > 0){
				app.scr_hensu[3740+idx] = app.gchr_x[eve_idx];
				app.scr_hensu[3760+idx] = app.gchr_y[eve_idx];
				app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[eve_idx]&0xff);
				app.scr_hensu[3820+idx] = (short)(app.gchr_muki[eve_idx]&0xff);
			}
		}
	}		
	//座標保存処理
	private void chr_lift_save(gameSystem.GameLib app,int map,int pla,int num,int mode){
		// Refreshes lift entries from live characters. Mode 0 refreshes every non-empty entry; any
		// other mode refreshes only the first entry whose character index equals num and then
		// stops. An index not found changes nothing.
		int i,max,idx,kn;
		max = app.scr_hensu[3736];
		for(i = 0 ; i < max ; i++){
			idx = i;
			kn = app.scr_hensu[3780+idx];
			if(mode == 0){
				if(kn != 0){
					app.scr_hensu[3740+idx] = app.gchr_x[kn];
					app.scr_hensu[3760+idx] = app.gchr_y[kn];
					app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[kn]&0xff);
					app.scr_hensu[3820+idx] = (short)(app.gchr_muki[kn]&0xff);
				}
			}
			else{
				if(kn != 0){
	    			if(kn == num){
						app.scr_hensu[3740+idx] = app.gchr_x[kn];
						app.scr_hensu[3760+idx] = app.gchr_y[kn];
						app.scr_hensu[3800+idx] = (short)(app.gchr_image_num[kn]&0xff);
						app.scr_hensu[3820+idx] = (short)(app.gchr_muki[kn]&0xff);
			    		break;
					}
				}		
			}
		}
	}
	
	//持ち上げ成功チェック
	private bool lift_suc_chk(gameSystem.GameLib app,int num,int x,int y,int sizX,int sizY){
		// Tests whether a box at (x,y) of size sizX by sizY would overlap another lift entry's 60
		// by 60 box at its saved position, or the player's box. It returns false on the first
		// overlap and true otherwise. Entries that are empty or belong to num itself are skipped.
		// The proposed box's far edge is x+sizX inclusive, so with x=0 and sizX=60 a box saved at
		// x=60 still counts as touching.
		int i,max,kn;
		int whit_x_min,whit_x_max,whit_y_min,whit_y_max;
		whit_x_min = x;
		whit_x_max = whit_x_min + sizX;
		whit_y_min = y;
		whit_y_max = whit_y_min + sizY;
		max = app.scr_hensu[3736];
		int w_x_min,w_x_max,w_y_min,w_y_max;
		for(i = 0 ; i < max ; i++){
			kn = app.scr_hensu[3780+i];
			if(kn == 0 || kn == num){
				continue;
			}
			w_x_min = app.scr_hensu[3740+i];
			w_y_min = app.scr_hensu[3760+i];
			w_x_max = w_x_min + 60 -1;
			w_y_max = w_y_min + 60 -1;
			if((whit_x_min <= w_x_max && whit_x_max >= w_x_min) && (whit_y_min <= w_y_max && whit_y_max >= w_y_min)){
				return false;
			}
		}
		// The player's box is checked only when the object being placed is not the player.
		if(num != app.plyIdx){
			w_x_min = app.gchr_x[app.plyIdx];
			w_y_min = app.gchr_y[app.plyIdx];
			w_x_max = w_x_min + (app.gchr_atr_size_x[app.plyIdx] -1);
			w_y_max = w_y_min + (app.gchr_atr_size_y[app.plyIdx] -1);
			if(whit_x_min <= w_x_max && whit_x_max >= w_x_min && whit_y_min <= w_y_max && whit_y_max >= w_y_min){
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Empties all 16 fixed-floor slots; -1 marks a free slot.
	/// </summary>
	private void kotei_flo_init( gameSystem.GameLib app ){
		app.kotei_flo_cnt = 0;
		for(int i = 0 ; i < 16 ; i++){
			app.kotei_flo_num[i] = -1;
		}
	}
	/// <summary>
	/// Registers character num as a fixed floor, storing its position and size divided by 60. If
	/// num is already registered, the loop breaks with i below 16, so nothing is added twice.
	/// Otherwise the first free slot seen is used. When all 16 slots are taken, the request is
	/// dropped.
	/// </summary>
	private void kotei_flo_req( gameSystem.GameLib app,int num ){
		int i,tmp_num = -1;
		for(i = 0 ; i < 16 ; i++){
			if(app.kotei_flo_num[i] == -1 && tmp_num == -1){
				tmp_num = i;
			}
			else if(app.kotei_flo_num[i] == num){
				tmp_num = i;
				break;
			}		
		}
		if(i == 16 && tmp_num != -1){
			app.kotei_flo_num[tmp_num] = (short)num;
			app.kotei_flo_x[tmp_num] = (short)(app.gchr_x[num]/60);
			app.kotei_flo_y[tmp_num] = (short)(app.gchr_y[num]/60);
			app.kotei_flo_sx[tmp_num] = (short)(app.gchr_atr_size_x[num] / 60);
			app.kotei_flo_sy[tmp_num] = (short)(app.gchr_atr_size_y[num] / 60);
			app.kotei_flo_cnt++;
		}
	}

	/// <summary>
	/// Frees the slot holding num, if any. If the count ever goes below zero, the whole table is
	/// reset so the count and slots agree again.
	/// </summary>
	private void kotei_flo_free( gameSystem.GameLib app,int num ){
		int i,tmp_num = -1;
		for(i = 0 ; i < 16 ; i++){
			if(app.kotei_flo_num[i] == num){
				tmp_num = i;
				break;
			}
		}
		if(tmp_num != -1){
			app.kotei_flo_num[tmp_num] = -1;
			app.kotei_flo_cnt--;
			if(app.kotei_flo_cnt < 0){
				kotei_flo_init(app);
			}
		}
	}
	/// <summary>
	/// Returns 1 if the cell (mx,my) lies inside any registered fixed floor; the far edge is
	/// exclusive. Scanning stops after kotei_flo_cnt used slots or 16 entries, whichever comes
	/// first.
	/// </summary>
	private int kotei_flo_chk( gameSystem.GameLib app,int mx,int my){
		int i = 0,cnt;
		int hit = 0;
		for(cnt = 0 ; cnt < app.kotei_flo_cnt && i < 16 ; i++){
			if(app.kotei_flo_num[i] == -1){
				continue;
			}
			if(mx >= app.kotei_flo_x[i] && mx < app.kotei_flo_x[i]+app.kotei_flo_sx[i] && my >= app.kotei_flo_y[i] && my < app.kotei_flo_y[i]+app.kotei_flo_sy[i]){
				hit = 1;
				break;
			}					
			cnt++;
		}
		return hit;
	}
	//移動型床初期化
	private void mov_flor_init(gameSystem.GameLib app,int num){
		// Matches the character to a flo_thk_tbl row by map key and by the next floor ordinal
		// (flo_idx_max). It then sets up speed, direction and target, and restores any saved
		// position. A character with no matching row is registered as a fixed floor instead. Each
		// match advances flo_idx_max, so floors must be set up in ordinal order.
		int i,sit,max,idx,map_idx;
		int post;
		int whit = 0;
		// Packs the two map indices into one key. For example, scr_hensu[299]=1 and
		// scr_hensu[300]=0 give (1<<2)|0 = 4, which matches the rows whose column 0 is 4.
		map_idx = (app.scr_hensu[299]&0x3f) << 2 | app.scr_hensu[300];
		for(i = 0 ; flo_thk_tbl[i][0] != -1 ; i++){
			if(flo_thk_tbl[i][0] == map_idx && flo_thk_tbl[i][1] == app.flo_idx_max){
				whit = 1;
				app.gchr_think_val[num] = (short)i;
				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[i][5];
				app.gchr_bas_spd[num] = (short)(flo_thk_tbl[i][6]<<1);
				app.gchr_flg[num] |= 0x80;
				app.gchr_spd[num] = app.gchr_bas_spd[num];
				// When a gate flag is named and still clear, the floor starts stopped;
				// mov_flor_flg_chk restores the speed once the flag is set.
				if(flo_thk_tbl[i][7] != 999 && app.scr_flg[flo_thk_tbl[i][7]] == 0){
					app.gchr_spd[num] = 0;
				}
				// Axis 0 uses direction 0 or 2 for x, and any other axis uses 3 or 1 for y. The
				// direction is 0 or 3 when the start cell is not past the end cell. For the row
				// {0,3,0,1,5,...}, 1<=5 gives direction 0 and a target of 5*60=300.
				if((flo_thk_tbl[i][2] & 1) == 0){
					sit = (flo_thk_tbl[i][3] <= flo_thk_tbl[i][4]) ? 0 : 2;
				}
				else{
					sit = (flo_thk_tbl[i][3] <= flo_thk_tbl[i][4]) ? 3 : 1;
				}
				app.gchr_move_muki[num] = (sbyte)sit;
				post = flo_thk_tbl[i][4] * 60; 
				idx = app.flo_start_idx + app.flo_idx_max;
				max = app.scr_hensu[3739+idx]>>8 & 0xff;
				// A saved x of -1, or a speed byte of zero, means no saved state. In that case the
				// current spawn position is written into the slot; otherwise position and
				// direction are restored from it.
				if(app.scr_hensu[3737+idx] == -1 || max <= 0){
					app.scr_hensu[3737+idx] = app.gchr_object_x[num];
					app.scr_hensu[3738+idx] = app.gchr_object_y[num];
				}
				else{
					app.gchr_x[num] = app.gchr_object_x[num] = (short)app.scr_hensu[3737+idx];
					app.gchr_y[num] = app.gchr_object_y[num] = (short)app.scr_hensu[3738+idx];
					app.gchr_move_muki[num] = (sbyte)(app.scr_hensu[3739+idx]&0xff);
					app.gchr_think_cnt[num] = 0;
					// If the saved direction differs from the default, the floor was heading back
					// toward its start cell, so the target becomes column 3 instead of column 4.
					if(sit != app.gchr_move_muki[num]){
						post = flo_thk_tbl[i][3] * 60;
					}
				}
				// The target is stored in gchr_bef_x for x-axis floors and in gchr_bef_y
				// otherwise; mov_flor_think reads the same field.
				if(flo_thk_tbl[i][2] == 0){
					app.gchr_bef_x[num] = (short)post;
				}
				else{
					app.gchr_bef_y[num] = (short)post;
				}
				app.flo_idx_max++;
				break;
			}
		}
		if(whit == 0){
			kotei_flo_req(app,num);
		}		
	}
	
	//移動型床判断フラグチェック
	private int mov_flor_flg_chk(gameSystem.GameLib app,int num){
		// Starts a stopped, gated floor once its flag becomes nonzero, restoring gchr_bas_spd. It
		// returns 1 only on that call and 0 otherwise, including for floors with no gate (999).
		int cnt = 0;
		int idx = app.gchr_think_val[num];
		if(flo_thk_tbl[idx][7] != 999 && app.gchr_spd[num] == 0 && app.scr_flg[flo_thk_tbl[idx][7]] != 0){
			app.gchr_spd[num] = app.gchr_bas_spd[num];
			cnt = 1;
		}
		return cnt;
	}
	
	//移動型床敵との接触判断処理
	private int mov_flor_hit_chk(gameSystem.GameLib app,int num,int x,int y,int mode){
		// Finds characters standing on floor num, using a point at x+30 and near the bottom of
		// their 60-pixel cell inside the floor's 60 by 60 box. With mode nonzero it only reports
		// the first such character (1). With mode 0 it moves every rider by the floor's direction
		// and speed and returns 0.
		int i,x_max,y_max,x_min,y_min;
		sbyte move_muki;
		move_muki = app.gchr_move_muki[num];
		x_max = app.gchr_x[num] + 59;
		y_max = app.gchr_y[num] + 59;
		for(i = app.eveChrCnt -1 ; i >= 0 ; i--){
			// Excluded from riding: the floor itself, the acting player, other moving floors, the
			// sub character unless bit 2 of scr_hensu[4000] is set, and character 0 while
			// ply_efe_num is 1 with ply_efe_cnt running.
			if( i == num || 
				i ==app.ply_act_num || 
				app.gchr_move_type[i] == 5 || 
				(i == app.ply_sub_num && (app.scr_hensu[4000]&2) == 0) || 
				(i==0 && app.ply_efe_num==1 && app.ply_efe_cnt>0) 
				){
				continue;
			}
			
			if(gchr_chk_life(app,i)){
				if((app.gchr_flg[i]&0x20) != 0){
					continue;
				}
				x_min = app.gchr_x[i] + 30;
				y_min = app.gchr_y[i] + (60 - (60 / cel_move_cnt));
				if(x_min >= app.gchr_x[num] && x_min <= x_max && y_min >= app.gchr_y[num] && y_min <= y_max){
					if(mode != 0){
						return 1;
					}
					app.now_mov_flg = 4;
					// Bit 0x80 is set only for the gctrl_gchr_move call and then cleared, the same
					// bit mov_flor_init sets on floors.
					app.gchr_flg[i] |= 0x80;
					if(app.plyIdx == i){
						app.flo_ply_sub_flg = 2;
					}
						
					gctrl_gchr_move(app,i,move_muki,app.gchr_spd[num],4,app.gchr_spd[num],1);
					app.gchr_flg[i] &= ~0x80;
					if(i == 0 && ply_status_chk(app,0)){
						int by;
						by = app.gchr_y[i] - (app.gchr_atr_size_y[app.ply_act_num] -1) +8;
						app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = app.gchr_x[i];
						app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = (short)by;
						//あかり追従時の補正
						if(app.ply_act_num < 2){
							app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
							app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
						}
					}
					if(i == app.ply_sub_num){
						app.ply_sub_mov_flg = 1;
					}
				}
			}
		}
		return 0;
	}
	
	//移動型床思考ルーチン
	private void mov_flor_think(gameSystem.GameLib app,int num,int x,int y){
		// Moves the floor's target when it reaches it. Once x (or y) has reached or passed the
		// stored target in the current direction, the floor is snapped to the target. The target
		// then switches to the other end cell, think_cnt is reset from column 5, and the direction
		// reverses with (muki+2)&3, so 0 and 2 swap, as do 1 and 3.
		int pos;
		int idx = app.gchr_think_val[num];
		sbyte move_kind;
		move_kind = app.gchr_move_muki[num];
		if(flo_thk_tbl[idx][2] == 0){
			pos = app.gchr_bef_x[num];
			if((move_kind == 2 && x <= pos) || (move_kind == 0 &&x >= pos)){
				app.gchr_x[num] = app.gchr_object_x[num] = (short)pos;
				// Dividing by 60 turns the target back into a cell number, so it can be compared
				// with the table's end cells.
				pos = pos / 60;
				if(pos == flo_thk_tbl[idx][3]){
					pos = flo_thk_tbl[idx][4];
				}
				else{
					pos = flo_thk_tbl[idx][3];
				}
				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[idx][5];
				app.gchr_bef_x[num] = (short)(pos * 60);
				app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] +2)&3);
			}
		}
		else{	
			pos = app.gchr_bef_y[num];
			if((move_kind == 1 && y <= pos) || (move_kind == 3 &&y >= pos)){
				app.gchr_y[num] = app.gchr_object_y[num] = (short)pos;
				pos = pos / 60;
				if(pos == flo_thk_tbl[idx][3]){
					pos = flo_thk_tbl[idx][4];
				}
				else{
					pos = flo_thk_tbl[idx][3];
				}
				app.gchr_think_cnt[num] = (sbyte)flo_thk_tbl[idx][5];
				app.gchr_bef_y[num] = (short)(pos * 60);
				app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] +2)&3);
			}
		}
	}

	//対キャラ命中判定用関数
	private int chr_succes_chk(gameSystem.GameLib app,int num,int idx,int mod){
		// Mode 0 reports a hit when the centres of num and idx are at most 16 apart by
		// sub_dis_get; a size of zero or less is treated as 60. Any other mode reports a hit on
		// inclusive box overlap, but only when idx is alive and lacks flag 0x20.
		int len,mx1,my1,mx2,my2,width,height;
		if(mod == 0){
			width = (app.gchr_atr_size_x[num] <= 0)?60:(app.gchr_atr_size_x[num]-1);
			height = (app.gchr_atr_size_y[num] <= 0)?60:(app.gchr_atr_size_y[num]-1);
			mx1 = app.gchr_x[num] + width / 2;
			my1 = app.gchr_y[num] + height / 2;
			
			width = (app.gchr_atr_size_x[idx] <= 0)?60:(app.gchr_atr_size_x[idx]-1);
			height = (app.gchr_atr_size_y[idx] <= 0)?60:(app.gchr_atr_size_y[idx]-1);
			mx2 = app.gchr_x[idx] + width / 2;
			my2 = app.gchr_y[idx] + height / 2;
			
		    len = sub_dis_get(app,mx1,my1,mx2,my2);
			if(len <= 16){
				return 1;
			}
		}
		else{
			mx1 = app.gchr_x[num] + (app.gchr_atr_size_x[num] -1);
			my1 = app.gchr_y[num] + (app.gchr_atr_size_y[num] -1);
			if(gchr_chk_life(app,idx)){
				if((app.gchr_flg[idx]&0x20) != 0){
					return 0;
				}
				mx2 = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] -1);
				my2 = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] -1);
				if(app.gchr_x[num] <= mx2 && mx1 >= app.gchr_x[idx] && app.gchr_y[num] <= my2 && my1 >= app.gchr_y[idx]){
					return 1;
				}
			}
		}
		return 0;
	}
		
	//しかけ監視ルーチン
	private void eve_sikake_ctrl(gameSystem.GameLib app){
		// Adds up sikake_wit weight for characters overlapping the plate region by at least 32
		// pixels on both axes. It moves each device one pixel per call toward its resting y
		// shifted by that weight. It then checks whether the puzzle is solved.
		int i,cnt = 0,idx,chk_y;
		short chrCnt = 0;
		int tmp = 0;
	    for(i = app.eveChrCnt -1 ; i >= 0 ; i--){
	    	if(app.gchr_char_type[i] == 0 || app.gchr_weight[i] % 10 <= 0){
	    		continue;
	    	}
	    	if(i == app.ply_act_num){
	    		continue;
	    	}
	    	tmp = app.gchr_x[i] + (app.gchr_atr_size_x[i] -1);
	    	int shiftX = 0;
	    	int shiftY = 0;
	    	// Overlap into the x range 432 to 576 is measured from whichever edge lies strictly
	    	// inside it. A box spanning the whole range gives 0 and is not counted.
	    	if(tmp > 432 && tmp < 576){
	    		shiftX = tmp - 432;
	    	}
	    	else if(app.gchr_x[i] > 432 && app.gchr_x[i] < 576){
	    		shiftX = 576 - app.gchr_x[i];
	    	}
	    	tmp = app.gchr_y[i] + (app.gchr_atr_size_y[i] -1);
	    	if(tmp > 288 && tmp < 432){
	    		shiftY = tmp - 288;
	    	}
	    	else if(app.gchr_y[i] > 288 && app.gchr_y[i] < 432){
	    		shiftY = 432 - app.gchr_y[i];
	    	}
	    	if(shiftX < 32 || shiftY < 32){
	    		continue;
	    	}
	    	chrCnt += sikake_wit[app.gchr_weight[i]%10];
	    }
	    for(i = 0 ; i < app.sikake_idx_max ; i++){
			cnt = app.sikake_num[i];
			if(chrCnt > 0){
				chk_y = chrCnt;
				// The second device moves opposite to the first. With a total weight of 5, device
				// 0 aims at 302 and device 1 at 292.
				if(i == 1){
					chk_y *= -1;
				}
				app.sikake_chk_y[i] = (short)(sikake_pos[i] + chk_y);
			}
			else{
				app.sikake_chk_y[i] = sikake_pos[i];
			}
			if(app.gchr_y[cnt] != app.sikake_chk_y[i]){
				if(app.gchr_y[cnt] < app.sikake_chk_y[i]){
					app.gchr_y[cnt] = app.gchr_object_y[cnt]++;
				}
				else{
					app.gchr_y[cnt] = app.gchr_object_y[cnt]--;
				}
				
			}
		}

		// Solving requires that scr_flg[1657] is still clear, at least one device exists, and
		// scr_flg[1650] is set.
		if(app.scr_flg[1657] != 0 || app.sikake_idx_max == 0){
			return;
		}
		if(app.scr_flg[1650] == 0){
			return;
		}
		app.omori_wit = chrCnt;
		// cnt still holds the last device's character from the loop above. It must sit at 297
		// while the weight is 18 on this call and the previous one. Setting scr_flg[1657] makes
		// every later call return early.
		if(app.scr_flg[1657] == 0 && app.gchr_y[cnt] == (sikake_pos[0] + sikake_pos[1])/2 && app.omori_wit_old == app.omori_wit && app.omori_wit == 18){
			if(ply_status_chk(app,2)){
				ply_act_end(app,app.ply_act_num);
			}
			app.scr_hensu[0] = 3;
			app.scr_flg[1657] = 1;	
		}
		else{
			app.omori_wit_old = app.omori_wit;
		}
	}
	
	//謎仕掛け監視回路
	private void eve_sinkei_ctrl(gameSystem.GameLib app,int num,int img,sbyte thk){
		// Pair-matching puzzle. An even count starts a pair, and an odd count must match the
		// previous image. Each accepted character gets move type 1 and think 0. Four completed
		// pairs set scr_hensu[4002]=4 and scr_hensu[0]=3. A mismatch sets 4002 to 2, restores
		// every recorded character's think and move type, and clears the record. The mismatched
		// character itself is not recorded.
		if(app.mst_eve_cnt % 2 == 0 || img == app.mst_eve_pat[app.mst_eve_cnt -1]){
			app.mst_eve_num[app.mst_eve_cnt] = num;
			app.mst_eve_thk[app.mst_eve_cnt] = thk;
			app.mst_eve_pat[app.mst_eve_cnt] = img;
			app.gchr_move_type[num] = 1;
			app.gchr_think_val[num] = 0;
			if(app.mst_eve_cnt % 2 != 0){
				snd_req_sub(app,24,1);
				app.mst_eve_suc++;
				if(app.mst_eve_suc >= 4){
					app.scr_hensu[4002] = 4;
					app.scr_hensu[0] = 3;
				}
			}
			app.mst_eve_cnt++;
		}
		else{
			app.scr_hensu[4002] = 2;
			for(int i = app.mst_eve_cnt -1 ; i >= 0 ; i--){
				app.gchr_think_val[app.mst_eve_num[i]] = app.mst_eve_thk[i];
				app.gchr_move_type[app.mst_eve_num[i]] = mst_think_tbl[app.mst_eve_thk[i]][0];
				app.mst_mov_typ[app.mst_eve_num[i]] = 0;
			}
			app.mst_eve_cnt = app.mst_eve_suc = 0;
			// Only the first 20 pattern entries are cleared, which bounds the record this reset
			// covers.
			for(int i = 0 ; i < 20 ; i++){
				app.mst_eve_pat[i] = 0;
			}
		}
	}
	
	//主人公状態監視判定処理
	private bool ply_status_chk(gameSystem.GameLib app,int flg){
		// Tests bits of scr_hensu[4000]: flg 0 checks 0xC (either bit), 1 checks 4, 2 checks 8, 3
		// checks 2, and 4 checks 0x80. Any other flg returns false.
		if(flg == 0){ //主人公突発行動フラグ確認
			if((app.scr_hensu[4000] & 0xC) != 0){
				return true;
			}
		}
		else if(flg == 1){ //マニュアルサブ制御フラグ確認
			if((app.scr_hensu[4000] & 4) != 0){
				return true;
			}
		}
		else if(flg == 2){ //マニュアルメイン制御フラグ確認
			if((app.scr_hensu[4000] & 8) != 0){
				return true;
			}
		}
		else if(flg == 3){
			if((app.scr_hensu[4000] & 0x2) != 0){
				return true;
			}
		}
		else if(flg == 4){ //ボタンリソース禁止フラグ状態確認
			if((app.scr_hensu[4000] & 0x80) != 0){
				return true;
			}
		}
		return false;
	}
	
	//マップ範囲外判定処理
	private bool map_over_chk(gameSystem.GameLib app,int num,int x,int y){
		// x and y are cell coordinates. The limits are the whole map, or the character's view area
		// divided by 60 when gctrl_v2_chr_view_idx_area_get returns an area of zero or above. The
		// maximum is exclusive.
		int area;
		int mapMinX,mapMinY,mapMaxX,mapMaxY;
		mapMinX = mapMinY = 0;
		mapMaxX = app.map_size_x;
		mapMaxY = app.map_size_y;
		area = gctrl_v2_chr_view_idx_area_get(app,num);
		if(area >= 0){
			mapMinX = app.v2_scr_min_x[area]/60;
			mapMinY = app.v2_scr_min_y[area]/60;
			mapMaxX = app.v2_scr_max_x[area]/60;
			mapMaxY = app.v2_scr_max_y[area]/60;
		}
		if(x < mapMinX || x >= mapMaxX || y < mapMinY || y >= mapMaxY){
			return true;
		}
		return false;
	}
	
	//ワープオン判定処理
	private bool worp_area_in_chk(gameSystem.GameLib app,int num, int i){
		// The centre of num must lie within half the warp's size of the warp centre on each axis.
		// Its sub_dis_get distance to that centre must also be under the distance from the origin
		// to the summed half-sizes.
		bool res = false;
		int chrCpX,chrCpY,chrFlg,morFlg;
		chrFlg = morFlg = 0;
		int mx = app.gchr_x[num] + app.gchr_atr_size_x[num] /2;
		int my = app.gchr_y[num] + app.gchr_atr_size_y[num] /2;
		chrCpX = mx;
		chrCpY = my;
		int xx,yy,wmx,wmy;
		int worpSX = app.worp_atr_size_x[i] / 2;
		int worpSY = app.worp_atr_size_y[i] / 2;
		wmx = app.worp_x[i] + worpSX;
		wmy = app.worp_y[i] + worpSY;
		xx = mx - wmx;
		if(xx < 0){
			xx *= -1;
		}
		yy = my - wmy;
		if(yy < 0){
			yy *= -1;
		}
		if(xx < worpSX && yy < worpSY){
			int chrLen,worpLen;
			int chrSxCp =  app.gchr_atr_size_x[num] /2 + worpSX;
			int chrSyCp =  app.gchr_atr_size_y[num] /2 + worpSY;
			chrLen = sub_dis_get(app,0,0,chrSxCp,chrSyCp);
			worpLen = sub_dis_get(app,mx,my,wmx,wmy);
			if(worpLen >= 0 && worpLen < chrLen){
				chrFlg = 1;
				morFlg = 1;
			}
		}
		if(chrFlg == 1 && morFlg == 1){
			res = true;
		}
		else if(chrFlg != 0 && chrCpY == app.worp_y[i] - 30){
			int wlkIdx = app.atrWlk[9];
			int wlkCnt = app.atrWlkCnt[9];
			if(wlkCnt > 0){
				int chrX,chrY;
				chrX = chrCpX / 60;
				chrY = (chrCpY + 59) / 60;
				int hitWlk;
				hitWlk = map_hit_get(app,num,chrX,chrY,0);
				if(hitWlk >= wlkIdx && hitWlk < wlkIdx + wlkCnt){
					res = true;
				}
			}
		}
		return res;
	}
	//ワープ接触判定処理
	
	private int gctrl_worp_hit_chk(gameSystem.GameLib app,int num,short x,short y,int mode){
		// Non-player characters whose char_type is not 1 never warp; the warp character's flag is
		// set to 17 instead. For the others, warps are scanned from the highest index.
		int i,chrCnt;
		int ret = -1;
		if(num != app.plyIdx && app.gchr_char_type[num] != 1){
			app.gchr_flg[app.worp_chr_idx] = 17;
			return ret;
		}
		chrCnt = 0;
		
		for(i = app.worp_chr_cnt -1 ; i >= 0 ; i--){
			if(app.worp_flg[i] == 0){
				continue;
			}
			chrCnt = 1;
			// && binds tighter than ||. A hit is therefore either the point inside the warp box
			// grown by 15 pixels with the permission test passing, or mode 1 with worp_hani_chk
			// true.
			if((x >= app.worp_x[i] - 15 && x < app.worp_x[i] + app.worp_atr_size_x[i] +15) &&
			   (y >= app.worp_y[i] - 15 && y < app.worp_y[i] + app.worp_atr_size_y[i] +15) &&
			   ((app.worp_para_cnt[i] == 3) || ((app.scr_hensu[4000]&0x8) == 0) || app.gchr_char_type[num] == 1)
			   ||
			   (mode == 1 && worp_hani_chk(app,x,y,i))
			  ){
			  	if(app.gchr_char_type[num] == 1){
			  		return i;
			  	}
			  	// A failed centre test returns -1 at once, so lower-index warps are not tried.
			  	if(!worp_area_in_chk(app,num,i)){
			  		return ret;
			  	}
			  	if(num == app.plyIdx && app.scr_flg[37] != 0 && app.scr_hensu[3871] > 0){
					// Only the first live, unflagged gchr_spc 2 character containing the point is
					// checked. The warp is refused when the player's move direction is among the
					// three listed for that character's facing.
					for(int eve_kn = app.eveChrCnt - 1 ; eve_kn >= 2 ; eve_kn--){
						if(app.gchr_spc[eve_kn] == 2 && gchr_chk_life(app,eve_kn)){
							int lockFlg = 0; 
							if((app.gchr_flg[eve_kn] & 0x20) != 0){
								continue;
							}
							if(x >= app.gchr_x[eve_kn] && x < app.gchr_x[eve_kn] + app.gchr_atr_size_x[eve_kn] &&
							   y >= app.gchr_y[eve_kn] && y < app.gchr_y[eve_kn] + app.gchr_atr_size_y[eve_kn])
							{
								switch(app.gchr_muki[eve_kn] & 0x3){
									case 0:
										if(app.gchr_move_muki[num] == 2 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 6){
											lockFlg = 1;
										}
										break;
									case 2:
										if(app.gchr_move_muki[num] == 0 || app.gchr_move_muki[num] == 4 || app.gchr_move_muki[num] == 7){
											lockFlg = 1;
										}
										break;
									case 3:
										if(app.gchr_move_muki[num] == 1 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 4){
											lockFlg = 1;
										}
										break;
									case 1:
										if(app.gchr_move_muki[num] == 3 || app.gchr_move_muki[num] == 6 || app.gchr_move_muki[num] == 7){
											lockFlg = 1;
										}
										break;
								}
								
								if(lockFlg != 0){
									return ret;
								}
								break;
							}
						}
					}	
				}
				int sct_kn = app.worp_chr_idx;
				app.worp_on_flg = 1;
				app.worp_hit_idx = i;
				// Mode 4 only records the hit. Other modes place the warp character on the warp
				// and copy its parameters into makParDat. The value returned is worp_chr_idx, not
				// the warp index.
				if(mode != 4){
					app.gchr_flg[sct_kn] = 1;
					app.gchr_make_x[sct_kn] = app.gchr_old_x[sct_kn] = app.gchr_object_x[sct_kn] = app.gchr_x[sct_kn] = app.worp_x[i];
					app.gchr_make_y[sct_kn] = app.gchr_old_y[sct_kn] = app.gchr_object_y[sct_kn] = app.gchr_y[sct_kn] = app.worp_y[i];
					app.gchr_muki[sct_kn] = app.worp_muki[i];
					if(app.gchr_muki[sct_kn] > 3){
						app.gchr_muki[sct_kn] -= 4;
					}
					if(sct_kn < 2){
						app.ply_fmov_x[sct_kn] = app.gchr_x[sct_kn] * 65536;
						app.ply_fmov_y[sct_kn] = app.gchr_y[sct_kn] * 65536;
						app.ply_fmov_muki[sct_kn] = app.gchr_muki[sct_kn];
					}
					for(int j = 0 ; j < 4 ; j++){
						app.gchr_height[sct_kn][j] = app.worp_height[i];
					}
					app.makParCnt = app.worp_para_cnt[i];
					for(int moveParam = 0 ; moveParam < app.makParCnt ; moveParam++){
					app.makParDat[moveParam] = app.worp_para[i][moveParam];
					}
					if(app.worp_para[i][2] > 3){
						app.makParDat[2] -= 4;
					}
					// Flag 2 keeps the destination x from the character's own cell, and flag 4
					// keeps y. Flag 8 shifts the destination along its direction by (size+60)/2
					// when the target is wider than 60; for example, 180 gives 120.
					if((app.worp_flg[i] & 0x2) != 0){
						app.makParDat[0] = app.gchr_object_x[num] / 60;
					}
					else if((app.worp_flg[i] & 0x4) != 0){
						app.makParDat[1] = app.gchr_object_y[num] / 60;
					}
					else if((app.worp_flg[i] & 0x8) != 0){
						int shiftAmp = 60;
						if(app.makParDat[2] == 2 || app.makParDat[2] == 0){
							if(app.worp_target_atr_size_x[i] > 60){
								shiftAmp = (app.worp_target_atr_size_x[i] + 60) / 2;
							}
							else{
								shiftAmp = 60;
							}
						}
						else if(app.makParDat[2] == 1 || app.makParDat[2] == 3){
							if(app.worp_target_atr_size_y[i] > 60){
								shiftAmp = (app.worp_target_atr_size_y[i] + 60) / 2;
							}
							else{
								shiftAmp = 60;
							}
						}
						app.makParDat[0] = muki_pos_get(app,0,(short)app.makParDat[0],(sbyte)app.makParDat[2],shiftAmp);
						app.makParDat[1] = muki_pos_get(app,1,(short)app.makParDat[1],(sbyte)app.makParDat[2],shiftAmp);
					}
					app.gchr_atr_size_x[sct_kn] = app.worp_atr_size_x[i];
					app.gchr_atr_size_y[sct_kn] = app.worp_atr_size_y[i];
					app.worpPosAddX = app.worp_x_ofs[i];
					app.worpPosAddY = app.worp_y_ofs[i];
					if(app.worp_map_name[i] > 0){
						// The map name and bit number are stored only when above zero, with the
						// name reduced by one.
						app.worp_name_bk = (sbyte)(app.worp_map_name[i]-1);
					}
					if(app.worp_bit_num[i] > 0){
						app.worp_bit_bk = app.worp_bit_num[i];
					}
			  	}
			  	return (int)sct_kn;
			}
			// A point inside a warp that is locked by the three-parameter or bit-8 condition
			// raises the dialog flag, but only when the flag is 0.
			if(app.not_worp_dialog_flg == 0 && 
			  (x >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i]) &&
			  (y >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i])){		
				if(app.worp_para_cnt[i] == 3 || (app.scr_hensu[4000]&0x8) != 0){
					//何かが足りないフラグ
					app.not_worp_dialog_flg = 1;
				}
			}
		}	
		// The dialog flag is reset only when no active warp exists and it has reached 4.
		if(chrCnt == 0 && app.not_worp_dialog_flg >= 4){
			app.not_worp_dialog_flg = 0;
		}
		return ret;
	}
	/// <summary>
	/// Returns 0 when no warp hit is pending, a warp overlaps num, its direction is above 3, joy
	/// bits 201 are all clear, and ply_next_talk_id-1000 is not that warp. Otherwise it returns -1.
	/// </summary>
	private int gctrl_ex_worp_hit_chk(gameSystem.GameLib app,int num,short x,short y){
		int idx;
		int ret = -1;
		if(app.now_worp_hit != 0){
			return ret;
		}
		idx = gctrl_worp_idx_search(app,num,x,y);
		if(idx >= 0 && app.worp_muki[idx] > 3 && (app.joy & 201) == 0 && (app.ply_next_talk_id-1000) != idx){
			ret = 0;
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the highest-index active warp whose box overlaps num's box, counting edges that
	/// touch; -1 if none.
	/// </summary>
	private int gctrl_worp_idx_search(gameSystem.GameLib app,int num,short x,short y){
		for(int i = app.worp_chr_cnt -1 ; i >= 0 ; i--){
			if(app.worp_flg[i] == 0){
				continue;
			}
			if(	(x+app.gchr_atr_size_x[num] >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i]) &&
				(y+app.gchr_atr_size_y[num] >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i]) 
				){
				return i;
			}
		}
		return -1;	
	}
	
	//ワープ接触判定ルーチン
	public int map_worp_chk(gameSystem.GameLib app,short x,short y){
		// Same overlap test as gctrl_worp_idx_search, but with a fixed 60 by 60 box at (x,y).
		for(int i = app.worp_chr_cnt -1 ; i >= 0 ; i--){
			if(app.worp_flg[i] == 0){
				continue;
			}
			if(	(x+60 >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i]) &&
			   (y+60 >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i])
			  )
			  {
			  	return i;
			  }
		}
		return -1;		
	}
	
	/// <summary>
	/// Passes the request on with 0 as the final argument.
	/// </summary>
	private int gctrl_chr_idx_search(gameSystem.GameLib app,int num,short x,short y,int mode){
		return gctrl_chr_idx_search_sub(app,num,x,y,mode,0);	
	}
	
}
