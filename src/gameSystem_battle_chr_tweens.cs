/*
 * Holds battle helpers for a jewel equipment screen and for timed visual changes to battle
 * characters and the camera. The jewel part rebuilds have_item_list from scr_flg entries and keeps
 * the list cursor in range. It also tests whether a jewel's shape fits a character's board, finds
 * which equipped jewel covers a board cell, and applies or removes a jewel's effect on the
 * character's scr_hensu values. The visual part uses fixed queues of KEY_DIR_16 slots for color,
 * alpha, position, rotation and scale, where -1 in column 0 marks a free slot. A *_req_set call
 * fills the first free slot, and the matching *_req_chk, run once per step, counts down the wait,
 * advances progress, pushes the interpolated value to the object or camera, and frees the slot
 * when progress reaches the duration.
 */
using UnityEngine;

public partial class gameSystem
{
	// 戦闘カメラの種類ごと { 位置 x, y, z, 角度 x, y, z, 画角 }
	float[,] btl_cam_dat = btl_cam_dat_make();
	// 闘技場だけに出るモンスター
	short[] tougijyou_senyou_monster = new short[0];

	/// <summary>
	/// Builds 40 camera rows of 7 values, every row a copy of the same default: position (0, 1.5,
	/// -6), rotation (10, 0, 0) and a field of view of 30. set_3d_camera_sub indexes rows by camera
	/// type, so type must stay in 0..39.
	/// </summary>
	static float[,] btl_cam_dat_make()
	{
		float[] def = { 0f, 1.5f, -6f, 10f, 0f, 0f, 30f };
		float[,] ret = new float[40, 7];
		for (int i = 0; i < 40; i++) {
			for (int j = 0; j < 7; j++) ret[i, j] = def[j];
		}
		return ret;
	}
	
//**************************************************
// 宝石ﾘｽﾄ初期化
//**************************************************
	void jewel_list_reset(GameLib app)
	{
		int i;
		short ct	= 0;
		
		// Rebuilds the list, then pulls the cursor back if the list has shrunk under it.
		app.have_item_list_max = 0;
		
		// Flags 660+62 through 660+99 become list values 0..37; flags 660+250 through 660+338
		// become KEY_DIR_24 + 0..88, so the two ranges stay apart in one list.
		for ( i = 62; i <= 99; ++i){
			if (app.scr_flg[660 + i] > 0) {
				app.have_item_list[ct] = (short)(i - 62);
				++ct;
			}
		}
		
		for ( i = 250; i < 339; ++i){
			if (app.scr_flg[660 + i] > 0) {
				app.have_item_list[ct] = (short)(( i - 250 ) + KEY_DIR_24);
				++ct;
			}
		}
		app.have_item_list_max = ct;
		
		
		// With fewer than 5 entries only itemIdx is adjusted; for example, 3 entries with itemIdx
		// 3 moves itemIdx to 2.
		if ( app.have_item_list_max < 5 ) {
			if (( app.itemIdx > 0 )
			 && ( app.itemIdx == app.have_item_list_max ))
			 {
				--app.itemIdx;
			 }
			
		} else {
			// For a longer list the five-row window is moved up when it runs past the end: with 7
			// entries, itemIdxSta 3 and itemIdx 5, the sum 8 is over 7, so both drop by one to 2
			// and 4; itemIdx is then lowered again only if it is still at or past the count.
			if (( app.itemIdxSta + 5 ) >= app.have_item_list_max ) {
				if (( app.itemIdxSta + 5 ) != app.have_item_list_max ) {
					--app.itemIdxSta;
					--app.itemIdx;
				}
				
				if (( app.itemIdx > 0 )
				 && ( app.itemIdx >= app.have_item_list_max)){
					--app.itemIdx;
				}
			}
		}
	}
	
//**************************************************
// 宝石ﾘｽﾄ初期化
//**************************************************
	void jewel_list_set(GameLib app, int chr)
	{
		// Builds the same list as jewel_list_reset but puts the cursor and window back at the top
		// first, then builds the equipped-jewel list for chr through jewel_soubi_list_set.
		app.itemIdx				= 0;
		app.itemIdxSta			= 0;
		app.have_item_list_max	= 0;
		int i;
		short ct	= 0;
		
		for ( i = 62; i <= 99; ++i){
			if (app.scr_flg[660 + i] > 0) {
				app.have_item_list[ct] = (short)(i - 62);
				++ct;
			}
		}
		
		for ( i = 250; i < 339; ++i){
			if (app.scr_flg[660 + i] > 0) {
				app.have_item_list[ct] = (short)((i - 250) + KEY_DIR_24);
				++ct;
			}
		}
		app.have_item_list_max = ct;
		
		jewel_soubi_list_set(app, chr, 0);
	}
	
//**************************************************
// 装備宝石数取得
//**************************************************
	int get_equ_jewel_num(GameLib app, int chr)
	{
		int i;
		// Slots are filled from the front, so counting stops at the first -1. A full set returns
		// 11.
		for ( i = 0; i < 11; ++i) {
			
			if (app.scr_hensu[jewel_equ_idx_tbl[chr] + i] == -1) break;
		}
		return i;
	}

//**************************************************
// カーソル移動処理
//**************************************************
	void jewel_csr_ctrl(GameLib app, int dsp_max, int max, int mode)
	{
		// item_csr_move_sub takes the cursor and window start in one two-element array so it can
		// change both; the results must be copied back to whichever pair mode selected.
		int[] ct = new int[2];
		app.item_csr_mode = 0;
		
		if (mode == 0) {
			ct[0] = app.menu_csr;
			ct[1] = app.menu_idx_start;
			item_csr_move_sub(app, ct, dsp_max, max, 1);
			app.menu_csr		= ct[0];
			app.menu_idx_start	= ct[1];
		} else {
			ct[0] = app.itemIdx;
			ct[1] = app.itemIdxSta;
			item_csr_move_sub(app, ct, dsp_max, max, 1);
			app.itemIdx			= ct[0];
			app.itemIdxSta		= ct[1];
		}
	}

//**************************************************
// 装備可能チェック
//**************************************************
	int jewel_size_chk(GameLib app, int chr, int jewel_sel_no)
	{
		int i, hurts_x, hurts_y;
		int  maxx = 0;
		int  maxy = 0;
		int  ret = 0;
		
		// Bits 8 to 15 of item_dat_tbl[jewel_sel_no][3] pick the jewel's shape row, whose first
		// two entries are its width and height.
		hurts_x = jewel_type_tbl[ item_dat_tbl[jewel_sel_no][3] >> 8 & 0xff ][0];
		hurts_y = jewel_type_tbl[ item_dat_tbl[jewel_sel_no][3] >> 8 & 0xff ][1];
		
		i = 0;
		// A nonzero sys_save[135 + chr] switches the board size to row 1 of hurts_type_size_tbl.
		if (app.sys_save[135 + chr] != 0) {
			i = 1;
		}
		maxx = hurts_type_size_tbl[i, 0];
		maxy = hurts_type_size_tbl[i, 1];
		
		// Returns 1 only when the jewel fits neither as-is nor turned; for example, on a 3 by 4
		// board a 4 by 2 jewel fails as-is (3 < 4) but fits turned (3 >= 2 and 4 >= 4), so the
		// result is 0.
		if (( maxx < hurts_x ) || ( maxy < hurts_y )) {
			if (( maxx < hurts_y ) || ( maxy < hurts_x )) {
				ret = 1;
			}
		}
		return ret;
	}

//**************************************************
// 装備宝石位置整理
//**************************************************
	int get_idx_equ_jewel(GameLib app, int chr, int sel_pos)
	{
		int i, idx, max, max_x, max_y;
		int ret = -1;
		
		for (i = 0; i < 11; ++i) {
			// Each filled slot packs the jewel number in bits 6 to 12, its top-left board cell in
			// bits 0 to 5, and a 3-bit value at shift KEY_DIR_SC_DN; that value minus one is
			// passed to jewel_type_area_set, which fills jewel_type_area, jewel_type_idx and the
			// size fields read below.
			if ( app.scr_hensu[jewel_equ_idx_tbl[chr] + i] != -1 ) {
				int jno, pos;
				jno = (short)((app.scr_hensu[jewel_equ_idx_tbl[chr] + i] >> 6) & 0x7f);
				pos = (byte)(app.scr_hensu[jewel_equ_idx_tbl[chr] + i] & 0x3f);
				
				jewel_type_area_set(app,jno, (((app.scr_hensu[jewel_equ_idx_tbl[chr] + i] >> KEY_DIR_SC_DN) & 7) -1));
				max_x = app.jewel_type_sizex;
				max_y = app.jewel_type_sizey;
				
				for (idx = 0; idx < max_y; ++idx) {
					int ct;
					for (ct = 0; ct < max_x; ++ct) {
						// The board is 5 cells wide, so a shape cell at row idx, column ct lies at
						// pos + idx*5 + ct; with pos 7, row 1, column 2 it is cell 14. Shape cells
						// holding 0 are skipped.
						if (app.jewel_type_area[app.jewel_type_idx + ( idx * 5 ) + ct] != 0
						 && sel_pos == ( pos + ( idx * 5 ) + ct )) {
							ret = i;
							// On a match idx is set to max_y to end the row loop and i is
							// reassigned to KEY_DIR_SC_UP before the slot loop continues; the
							// result stays -1 if no slot covers sel_pos.
							idx = max_y;
							i = KEY_DIR_SC_UP;
							break;
						}
					}
				}
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns the highest of 0, 1 and 2 that none of scr_hensu[864 + chr*4] through [866 + chr*4]
	/// holds, or -1 if all three are present; entries {0, 2, -1} give 1, and three -1 entries give
	/// 2.
	/// </summary>
	int free_zoku_get(GameLib app, int chr) {
		int ret_zoku = -1;
		
		for ( int ct = 0; ct < 3; ++ct ) {
			int j;
			for ( j = 0; j < 3; ++j ) {
				if ( app.scr_hensu[864 + chr * 4 + j] == ct ) break;
			}
			if ( j == 3 ) {
				ret_zoku = ct;
			}
		}
		
		return ret_zoku;
	}

//**************************************************
// 宝石効果反映
//**************************************************
	void jewel_efe_set(GameLib app, int chr, int jewel_sel_no, int mode)
	{
		int ct = 1;
		int[]	chr_sel_tbl		= new int[] {722, 730, 936, 944, 960, 952};
		int[]   ana_zoku_tbl	= new int[] {865, 866, 867};
		int[]   deff_chg_tbl	= new int[] {840, 848, 856};
		int efe0, efe1;
		int sel_jewel;
		int sel_fast, sel_second;
		int[,] ana_zoku1		= new int[,]
			{{250, 251}, {252, 253}, {254, 255}, {257, 258}};
		
		
		// Column 0 of the jewel's jewel_efe_tbl row picks how the rest of the row is read.
		sel_jewel = jewel_idx_get(jewel_sel_no);
		
		switch (jewel_efe_tbl[jewel_sel_no][0]) {
		case 0:
			// For type 0, efe0 is a value stored in the character's slots 865/866 (with 3 treated
			// specially) and efe1 is the level written beside it at 840/848; nothing happens when
			// efe0 equals the character's entry at 864.
			efe0 = jewel_efe_tbl[jewel_sel_no][ct];
			efe1 = jewel_efe_tbl[jewel_sel_no][ct + 1];
			
			if (app.scr_hensu[864 + chr * 4] != efe0) {
				
				if (mode == 0) {
					// Mode 0 adds: a slot already holding efe0, or any slot when efe0 is 3, only
					// has its level raised to efe1, never lowered.
					if ((app.scr_hensu[865 + chr *4] == efe0) || ( efe0 == 3 ))
					{
						if (app.scr_hensu[840 + chr] < efe1) {
							app.scr_hensu[840 + chr] = (short)efe1;
						}
					}
					
					
					if ((app.scr_hensu[866 + chr * 4] == efe0) || ( efe0 == 3 ))
					{
						if ( app.scr_hensu[848 + chr] < efe1 ) {
							app.scr_hensu[848 + chr] = (short)efe1;
						}
					}
					
					// An empty slot (-1) is then claimed, 865 before 866, unless the other slot
					// already holds efe0; for efe0 3 the value comes from free_zoku_get, and when
					// 866 is also empty it is filled with the next free value as well.
					if ((app.scr_hensu[865 + chr * 4] == -1)
					 && (app.scr_hensu[866 + chr * 4] != efe0))
					{
						if ( efe0 == 3 ) {
							app.scr_hensu[865 + chr * 4] = (short)free_zoku_get ( app, chr );
							
							if ( app.scr_hensu[866 + chr * 4] == -1 ) {
								app.scr_hensu[866 + chr * 4] = (short)free_zoku_get ( app, chr );
							}
						} else {
							app.scr_hensu[865 + chr * 4] = (short)efe0;
						}
						app.scr_hensu[840 + chr] = (short)efe1;
						
					} else if ((app.scr_hensu[866 + chr * 4] == -1)
					 && ( app.scr_hensu[865 + chr * 4] != efe0 ))
					{
						if ( efe0 == 3 ) {
							app.scr_hensu[866 + chr * 4] = (short)free_zoku_get ( app, chr );
						} else {
							app.scr_hensu[866 + chr * 4] = (short)efe0;
						}
						app.scr_hensu[848 + chr] = (short)efe1;
						
					}
				} else {
					
					// Any other mode removes: the rebuild below runs only when the second jewel of
					// efe0's pair in ana_zoku1 is not reported as set by chk_jewel_set.
					sel_fast	= chk_jewel_set(app, chr, ana_zoku1[efe0, 0], 0);
					
					sel_second	= chk_jewel_set(app, chr, ana_zoku1[efe0, 1], 0);
					
					if ( sel_second == 0 ) {
						
						efe1 = 0;
						// efe1 is reused here as the level from column 2 of jewel 257's
						// jewel_efe_tbl row, and is left at 0 when that jewel is not set.
						if ( chk_jewel_set(app, chr, ana_zoku1[3, 0], 0) > 0 ) {
							efe1 = jewel_efe_tbl[jewel_have_tbl_idx_get(ana_zoku1[3, 0])][2];
						}
						
						// Both slots and their levels are cleared and refilled from the jewels
						// still equipped, so the result does not depend on the order jewels were
						// removed.
						app.scr_hensu[865 + chr * 4] = -1;
						app.scr_hensu[866 + chr * 4] = -1;
						app.scr_hensu[840 + chr] = 0;
						app.scr_hensu[848 + chr] = 0;
						
						int j;
						int ct0 = 0;
						// Each value j other than the entry at 864 takes the next slot: 99 if its
						// second jewel is set, otherwise KEY_DIR_ANA_ALL if its first jewel is set
						// or jewel 257 gave a level. ct0*8 sends the second slot's level to 848.
						for ( j = 0; j < 3; ++j ) {
							
							if ( app.scr_hensu[864 + chr * 4] != j ) {
								
								if ( chk_jewel_set(app, chr, ana_zoku1[j, 1], 0) != 0) {
									app.scr_hensu[865 + chr * 4 + ct0] = (short)j;
									app.scr_hensu[840 + chr + ct0 * 8] = 99;
									++ct0;
								} else if ( chk_jewel_set(app, chr, ana_zoku1[j, 0], 0) != 0) {
									
									app.scr_hensu[865 + chr * 4 + ct0] = (short)j;
									app.scr_hensu[840 + chr + ct0 * 8] = KEY_DIR_ANA_ALL;
									++ct0;
									
								} else if ( efe1 != 0) {
									
									app.scr_hensu[865 + chr * 4 + ct0] = (short)j;
									app.scr_hensu[840 + chr + ct0 * 8] = KEY_DIR_ANA_ALL;
									++ct0;
								}
							}
						}
					}
				}
			}
			
			break;
		case 1:
			// After column 0 the row is read as (stat, amount) pairs; a row {1, 3, 10, 5, -2} adds
			// 10 to stat 3 and -2 to stat 5, and mode 1 negates each amount to undo them.
			while (ct < jewel_efe_tbl[jewel_sel_no].Length) {
				
				efe0 = jewel_efe_tbl[jewel_sel_no][ct + 1];
				if ( mode == 1 ) { 
					efe0 = 0 - efe0;
				}
				stat_add_set( app, chr, jewel_efe_tbl[jewel_sel_no][ct], efe0, 1);
				
				ct += 2;
			}
			break;
		case 2:
			if (mode == 0) {
			}
			break;
		case 3:
			// Type 3 calls all_stat_add the same way in either mode.
			all_stat_add(app, chr, 0);
			break;
		}
	}
	
	int otomon_jewel_soubi_chk(GameLib app, int chr)
	{
		int i;
		int ret = 0;
		
		// Character 6 always gets 0; others get 1 as soon as chk_jewel_set reports any of jewels
		// 62 through 99.
		if ( chr != 6 ) {
			
			for ( i = 62; i < 100; ++i) {
				
				if ( chk_jewel_set(app, chr, i, 0) != 0 ) {
					ret = 1;
					break;
				}
			}
		}
		return ret;
	}
	
	int tougijyou_monster_chk(int emy_no)
	{
		int j;
		// Linear search of tougijyou_senyou_monster; with the empty array it is created with, the
		// result is 0 for every emy_no.
		int num = tougijyou_senyou_monster.Length;
		int ret = 0;
	
		for (j = 0; j < num; ++j) {
			if ( tougijyou_senyou_monster[j] == emy_no) {
				ret = 1;
				break;
			}
		}
		
		return ret;
	}
	
	void set_3d_camera(GameLib app, int type, int mode, int time, int wait)
	{
		// Same as set_3d_camera_sub with a zero offset.
		set_3d_camera_sub(app, type, mode, time, wait, Vector3.zero);
	}
	
	void set_3d_camera_sub(GameLib app, int type, int mode, int time, int wait, Vector3 ofs_tvec)
	{
		// The preset is loaded only when type differs from btl_gcam_type, and the type is recorded
		// afterwards, so calling again with the same type leaves _cam, _rot and field_of_view as
		// they are.
		if (app.btl_gcam_type != type ) {
			int ct = 0;
			int j = 0;
			float ofx			= 0.0f;
			float ofy = 0.0f, ofz = 0.0f;
			// ofx, ofy, ofz, ct and j are all 0 here, so each position is exactly the preset
			// value.
			float tx			= btl_cam_dat[type, 0] + (ofx * (ct + j));
			float ty 			= btl_cam_dat[type, 1] + (ofy * (ct + j));
			float tz			= btl_cam_dat[type, 2] + (ofz * (ct + j));
			
			_cam = new Vector3(tx, ty, tz);
			
			_rot = Quaternion.Euler(
				btl_cam_dat[type, 3],
				btl_cam_dat[type, 4],
				btl_cam_dat[type, 5]);
			
			field_of_view = btl_cam_dat[type, 6];
			
			app.btl_gcam_type = type;
		}
	}
	
	void area_emy_idx_set(GameLib app, int area, int idx, int size)
	{
		// Areas are numbered from 6, so area 6 maps to entry 0 of the nine-entry table, laid out
		// as rows of three.
		area -= 6;
		// Size 4 marks the cell and the one three entries on (area 7 marks entries 1 and 4); size
		// 2 marks all nine; any other size marks one cell.
		if ( size == 4 ) {
			app.area_emy_idx_tbl[area] = (sbyte)idx;
			app.area_emy_idx_tbl[area + 3] = (sbyte)idx;
		} else if ( size == 2 ) {
			for (int i = 0; i < 9; ++i) {
				app.area_emy_idx_tbl[i] = (sbyte)idx;
			}
		} else {
			app.area_emy_idx_tbl[area] = (sbyte)idx;
		}
	}
	
	int area_free_chk(GameLib app, int size, int cnt)
	{
		int ret = 0;
		int ct;
		
		int max = 9;
		// Sizes 4 and 2 only test the first six areas (6 to 11), other sizes all nine; cells whose
		// index mod 3 is 2 are never candidates.
		if ( size == 4 || size == 2 ) { max = 6; }
		
		for ( ct = 0; ct < max; ++ct ) {
			
			if ( ct % 3 != 2 ) {
				if ( size == 4 ) {
					// Size 4 needs both a cell in the first row and the cell three entries on to
					// be free by area_chr_chk; ct 0 tests areas 6 and 9.
					if ( ((ct / 3) == 0) && area_chr_chk(app, 6 + ct, 1) == 0
					 && area_chr_chk(app, 6 + ct + 3, 1) == 0) {
						
						 break;
					}
				} else if ( size == 1 ) {
					// Size 1 never uses area 13 (ct 7).
					if ( ct != 7 && area_chr_chk(app, 6 + ct, 1) == 0) {
						
						 break;
					}
				} else {
					if ( area_chr_chk(app, 6 + ct, 1) == 0) {
						
						 break;
					}
				}
			}
		}
		
		// The loop only ends early on a free placement, so ct below max means one was found and 1
		// is returned.
		if ( ct != max ) {
			ret = 1;
		}
		
		return ret;
	}
	
	void area_data_del(GameLib app, int idx)
	{
		for ( int i = 0; i < 9; ++i ) {
			// An idx of -1 clears every entry. All nine entries are examined.
			if ( app.area_emy_idx_tbl[i] == idx || idx == -1) {
				app.area_emy_idx_tbl[i] = -1;
			}
		}
	}
	
	void btl_chr_color_req_set(GameLib app, int idx, int r, int g, int b, int time, int wait)
	{
		// Columns are: target index, red, green, blue (0 to 255), duration, wait, progress. If
		// every slot is taken the request is dropped.
		for (int i = 0; i < KEY_DIR_16; ++i ) {
			if ( app.btl_chr_color_req[i, 0] == -1 ) {
				app.btl_chr_color_req[i, 0] = (short)idx;
				app.btl_chr_color_req[i, 1] = (short)r;
				app.btl_chr_color_req[i, 2] = (short)g;
				app.btl_chr_color_req[i, 3] = (short)b;
				app.btl_chr_color_req[i, 4] = (short)time;
				app.btl_chr_color_req[i, 5] = (short)wait;
				app.btl_chr_color_req[i, 6] = 0; 
				break;
			}
		}
	}
	
	void btl_chr_color_req_chk(GameLib app)
	{
		for(int i = 0; i < KEY_DIR_16; ++i ) {
			if ( app.btl_chr_color_req[i, 0] != -1 ) {
				
				if ( app.btl_chr_color_req[i, 5] == 0 ) {
					int ct = app.btl_chr_color_req[i, 0];
					
					// The blend fraction is progress/duration, taken from the character's current
					// btl_chr_col, which is not written until the end, so the fade stays linear; a
					// duration of 4 gives 0, 0.25, 0.5, 0.75, then 1.
					float srat 		= 1f/app.btl_chr_color_req[i, 4];
					float dat		= srat * app.btl_chr_color_req[i, 6];
					Color col 		= new Color(app.btl_chr_col[ct, 0],app.btl_chr_col[ct, 1],
					app.btl_chr_col[ct, 2], app.btl_chr_alpha[ct] / 100.0f);
					Color col_tmp	= new Color(
						app.btl_chr_color_req[i, 1] / 255.0f,
						app.btl_chr_color_req[i, 2] / 255.0f,
						app.btl_chr_color_req[i, 3] / 255.0f,
						app.btl_chr_alpha[ct] / 100.0f);
					col = Color.Lerp(col, col_tmp, dat);
					
					// At the end the target color is stored in btl_chr_col only for indexes below
					// btl_chr_max, and the slot is freed.
					if ( app.btl_chr_color_req[i, 6] >= app.btl_chr_color_req[i, 4] ) {
						
						if ( ct < app.btl_chr_max ) {
							app.btl_chr_col[ct, 0] = col_tmp.r;
							app.btl_chr_col[ct, 1] = col_tmp.g;
							app.btl_chr_col[ct, 2] = col_tmp.b;
						}
						
						app.btl_chr_color_req[i, 0] = -1;
						app.btl_chr_color_req[i, 1] = -1;
						app.btl_chr_color_req[i, 2] = -1;
						app.btl_chr_color_req[i, 3] = -1;
						app.btl_chr_color_req[i, 4] = -1;
						app.btl_chr_color_req[i, 5] = -1;
						app.btl_chr_color_req[i, 6] = 0;
						
					} else {
						++app.btl_chr_color_req[i, 6];
					}
					// Both ends use the current btl_chr_alpha, so a color fade leaves transparency
					// unchanged.
					g3d_col_set_chr(app, app.btl_chr_area[ct], col.r, col.g, col.b,
						app.btl_chr_alpha[ct] / 100.0f, 0);
					
				} else {
					// Until the wait reaches 0 the slot only counts down and nothing is drawn.
					--app.btl_chr_color_req[i, 5];
				}
			}
		}
	}
	
	void btl_chr_alpha_req_set(GameLib app, int idx, int alpha, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; ++i ) {
			if ( app.btl_chr_alpha_req[i, 0] == -1 ) {
				
				// Columns are: target index, alpha in percent, duration, wait, progress.
				app.btl_chr_alpha_req[i, 0] = (short)idx;
				app.btl_chr_alpha_req[i, 1] = (short)alpha;
				app.btl_chr_alpha_req[i, 2] = (short)time;
				app.btl_chr_alpha_req[i, 3] = (short)wait;
				app.btl_chr_alpha_req[i, 4] = 0;
				break;
			}
		}
	}
	
	void btl_chr_alpha_req_chk(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_16; ++i) {
			
			if ( app.btl_chr_alpha_req[i, 0] != -1 ) {
				
				if ( app.btl_chr_alpha_req[i, 3] == 0 ) {
					
					int dat;
					int ct = app.btl_chr_alpha_req[i, 0];
					float rat;
					
					if ( ct < app.btl_chr_max) {
						// Integer math truncates each step: from alpha 100 to 40 over 4 steps,
						// step 1 gives (-60*1)/4 = -15, so 0.85 is drawn. Indexes at or above
						// btl_chr_max start from 100 because they have no stored alpha.
						dat = ( app.btl_chr_alpha_req[i, 1] - app.btl_chr_alpha[ct]) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
						rat = ( app.btl_chr_alpha[ct] + dat ) / 100.0f;
					} else {
						dat = ( app.btl_chr_alpha_req[i, 1] - 100 ) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
						rat = (100 + dat ) / 100.0f;
					}
					
					// The last step draws the exact target and stores it for characters below
					// btl_chr_max, so truncation errors do not stay.
					if ( app.btl_chr_alpha_req[i, 4] >= app.btl_chr_alpha_req[i, 2] ) {
						rat = app.btl_chr_alpha_req[i, 1] / 100.0f;
						if ( ct < app.btl_chr_max) {
							app.btl_chr_alpha[ct] = app.btl_chr_alpha_req[i, 1];
						}
						app.btl_chr_alpha_req[i, 0] = -1;
						app.btl_chr_alpha_req[i, 1] = -1;
						app.btl_chr_alpha_req[i, 2] = -1;
						app.btl_chr_alpha_req[i, 3] = -1;
						app.btl_chr_alpha_req[i, 4] = 0;
						
					} else {
						
						++app.btl_chr_alpha_req[i, 4];
					}
					g3d_col_set_chr(app, app.btl_chr_area[ct], app.btl_chr_col[ct, 0],
						app.btl_chr_col[ct, 1], app.btl_chr_col[ct, 2], rat, 0);
					
				} else {
					--app.btl_chr_alpha_req[i, 3];
				}
			}
		}
	}
	
	void btl_chr_trans_req_set(GameLib app, int idx, Vector3 vec, float fov, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; ++i ) {
			if ( app.btl_chr_trans_req[i, 0] == -1 ) {
				
				// Columns are: target index, duration, wait, progress, target field of view times
				// 100, and (filled on the first step) the per-step field-of-view change. reqf
				// column 0 is the destination; column 1 receives the start position on the first
				// step.
				app.btl_chr_trans_req[i, 0] = (short)idx;
				app.btl_chr_trans_req[i, 1] = (short)time;
				app.btl_chr_trans_req[i, 2] = (short)wait;
				app.btl_chr_trans_req[i, 4] = (short)( fov * 100 );
				app.btl_chr_trans_req[i, 3] = 0;
				app.btl_chr_trans_reqf[i, 0] = vec;
				app.btl_chr_trans_reqf[i, 1].x = 0;
				app.btl_chr_trans_reqf[i, 1].y = 0;
				app.btl_chr_trans_reqf[i, 1].z = 0;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	
	void btl_chr_trans_req_chk(GameLib app)
	{
		int i, ct, ct0;
		int ct2	= 0;
		float ft;
		float wk0;
		Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
		
		for ( i = 0; i < KEY_DIR_16; ++i) {
			if ( app.btl_chr_trans_req[i, 0] != -1 ) {
				
				app.chr_move_flg = true;
				
				if ( app.btl_chr_trans_req[i, 2] == 0 ) {
					ct = app.btl_chr_trans_req[i, 0];
					
					// Index KEY_DIR_8 moves the camera from app.kp_cam; the per-step field-of-view
					// change is (target - current) * 100 / duration, truncated to a whole number.
					if ( ct == KEY_DIR_8 ) {
						
						if ( app.btl_chr_trans_req[i, 3] == 0 ) {
							app.btl_chr_trans_reqf[i, 1] = app.kp_cam;
							
							app.btl_chr_trans_req[i, 5] = (short)( (app.btl_chr_trans_req[i, 4] - (field_of_view * 100) ) / app.btl_chr_trans_req[i, 1] );
						}
					} else {
						// Player characters are looked up through scr_hensu[1050 + their area];
						// other indexes map to object 9 + (index - btl_ply_max).
						if ( ct < app.btl_ply_max ) {
							ct2 = app.scr_hensu[1050 + app.btl_chr_area[ct]];
						} else {
							ct2 = 9 + ct - app.btl_ply_max;
						}
						if (( app.btl_chr_trans_req[i, 3] == 0 )
						 && ( GSYS.cobj_data_obj[ct2] != null )){
							app.btl_chr_trans_reqf[i, 1] = GSYS.cobj_data_obj[ct2].transform.position;
						}
					}
					
					// wk0 is a slowing curve: each step adds 1.5/T minus k/T² for the k-th step.
					// With T = 4 the fractions are 0, 0.375, 0.6875, 0.9375, and the last step
					// snaps to the destination.
					ft = 1.0f / app.btl_chr_trans_req[i, 1];
					wk0 = 0;
					for (ct0 = 0; ct0 < app.btl_chr_trans_req[i, 3]; ++ct0) {
						wk0 += ft * 1.5f - ft * ct0 / app.btl_chr_trans_req[i, 1];
					}
					
					pos = Vector3.Lerp(app.btl_chr_trans_reqf[i, 1], app.btl_chr_trans_reqf[i, 0], wk0);
					
					if ( ct == KEY_DIR_8 ) {
						
						if ( app.btl_chr_trans_req[i, 5] != 0 ) {
							ft = app.btl_chr_trans_req[i, 5] / 100.0f;
							field_of_view += ft;
						}
					}
					
					
					if ( app.btl_chr_trans_req[i, 3] >= app.btl_chr_trans_req[i, 1] ) {
						
						pos = app.btl_chr_trans_reqf[i, 0];
						if ( ct == KEY_DIR_8 ) {
							// The final field of view is set exactly from the stored target, which
							// removes the error of the truncated steps.
							field_of_view = ( app.btl_chr_trans_req[i, 4] / 100.0f );
						}
						
						app.btl_chr_trans_req[i, 0] = -1;
						app.btl_chr_trans_req[i, 1] = -1;
						app.btl_chr_trans_req[i, 2] = -1;
						app.btl_chr_trans_req[i, 3] = -1;
						app.btl_chr_trans_reqf[i, 0].x = 0;
						app.btl_chr_trans_reqf[i, 0].y = 0;
						app.btl_chr_trans_reqf[i, 0].z = 0;
						app.btl_chr_trans_reqf[i, 1].x = 0;
						app.btl_chr_trans_reqf[i, 1].y = 0;
						app.btl_chr_trans_reqf[i, 1].z = 0;
						
					} else {
						++app.btl_chr_trans_req[i, 3];
					}
					
					// The result goes to _cam for the camera, or to the object's transform if it
					// exists.
					if ( ct == KEY_DIR_8 ) {
						_cam = pos;
					} else if ( GSYS.cobj_data_obj[ct2] != null ) {
						GSYS.cobj_data_obj[ct2].transform.position = pos;
					}
				} else {
					// While the wait counts down, chr_move_flg is still set but nothing moves.
					--app.btl_chr_trans_req[i, 2];
				}
			}
		}
	}
	
	void btl_chr_rotate_req_set(GameLib app, int idx, Vector3 vec, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; ++i ) {
			if ( app.btl_chr_rotate_req[i, 0] == -1 ) {
				
				app.btl_chr_rotate_req[i, 0] = (short)idx;
				app.btl_chr_rotate_req[i, 1] = (short)time;
				app.btl_chr_rotate_req[i, 2] = (short)wait;
				app.btl_chr_rotate_req[i, 3] = 0;
				// Stores the target as a rotation from Euler angles; btl_chr_rotate_req_set2 takes
				// a ready quaternion. The start in column 1 is read on the first step.
				app.btl_chr_rotate_reqf[i, 0] = Quaternion.Euler(vec);
				app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	
	void btl_chr_rotate_req_set2(GameLib app, int idx, Quaternion qua, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; ++i ) {
			if ( app.btl_chr_rotate_req[i, 0] == -1 ) {
				
				app.btl_chr_rotate_req[i, 0] = (short)idx;
				app.btl_chr_rotate_req[i, 1] = (short)time;
				app.btl_chr_rotate_req[i, 2] = (short)wait;
				app.btl_chr_rotate_req[i, 3] = 0;
				app.btl_chr_rotate_reqf[i, 0] = qua;
				app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
				app.chr_move_flg = true;
				break;
			}
		}
	}
	
	void btl_chr_rotate_req_chk(GameLib app)
	{
		int i, ct, ct0;
		int ct2	= 0;
		float ft;
		float wk0;
		Quaternion qua = Quaternion.identity;
		
		for ( i = 0; i < KEY_DIR_16; ++i) {
			if ( app.btl_chr_rotate_req[i, 0] != -1 ) {
				
				app.chr_move_flg = true;
				
				if ( app.btl_chr_rotate_req[i, 2] == 0 ) {
					ct = app.btl_chr_rotate_req[i, 0];
					if ( ct == KEY_DIR_8 ) {
						if ( app.btl_chr_rotate_req[i, 3] == 0 ) {
							// The camera starts from app.kp_qua and other indexes from their
							// object's current rotation; the slowing curve matches
							// btl_chr_trans_req_chk.
							app.btl_chr_rotate_reqf[i, 1] = app.kp_qua;
						}
					} else {
						if ( ct < app.btl_ply_max ) {
							ct2 = app.scr_hensu[1050 + app.btl_chr_area[ct]];
						} else {
							ct2 = 9 + ct - app.btl_ply_max;
						}
						if (( app.btl_chr_rotate_req[i, 3] == 0 )
						 && ( GSYS.cobj_data_obj[ct2] != null )){
							app.btl_chr_rotate_reqf[i, 1] = GSYS.cobj_data_obj[ct2].transform.rotation;
						}
					}
					ft = 1.0f / app.btl_chr_rotate_req[i, 1];
					wk0 = 0;
					for (ct0 = 0; ct0 < app.btl_chr_rotate_req[i, 3]; ++ct0) {
						wk0 += ft * 1.5f - ft * ct0 / app.btl_chr_rotate_req[i, 1];
					}
					
					// Quaternion.Lerp clamps the fraction to 0..1, and the last step snaps to the
					// exact target.
					qua = Quaternion.Lerp(app.btl_chr_rotate_reqf[i, 1], app.btl_chr_rotate_reqf[i, 0], wk0);
					
					if ( app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1] ) {
						
						qua = app.btl_chr_rotate_reqf[i, 0];
						
						app.btl_chr_rotate_req[i, 0] = -1;
						app.btl_chr_rotate_req[i, 1] = -1;
						app.btl_chr_rotate_req[i, 2] = -1;
						app.btl_chr_rotate_req[i, 3] = -1;
						app.btl_chr_rotate_reqf[i, 0] = Quaternion.identity;
						app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
						
					} else {
						++app.btl_chr_rotate_req[i, 3];
					}
					
					if ( ct == KEY_DIR_8 ) {
						_rot = qua;
					} else if ( GSYS.cobj_data_obj[ct2] != null ) {
						GSYS.cobj_data_obj[ct2].transform.rotation = qua;
					}
				} else {
					--app.btl_chr_rotate_req[i, 2];
				}
			}
		}
	}
	
	void btl_chr_scale_req_set(GameLib app, int idx, int scale, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; ++i ) {
			if ( app.btl_chr_scale_req[i, 0] == -1 ) {
				
				// Scales are kept as whole hundredths: column 4 is the target and column 5 the
				// start, truncated from btl_chr_scale[idx, 0] * 100.
				app.btl_chr_scale_req[i, 0] = (short)idx;
				app.btl_chr_scale_req[i, 1] = (short)time;
				app.btl_chr_scale_req[i, 2] = (short)wait;
				app.btl_chr_scale_req[i, 3] = 0;
				app.btl_chr_scale_req[i, 4] = (short)scale;
				app.btl_chr_scale_req[i, 5] = (short)(app.btl_chr_scale[idx, 0] * 100);
				app.chr_move_flg = true;
				break;
			}
		}
	}
	
	void btl_chr_scale_req_chk(GameLib app)
	{
		int i, ct;
		int ct2	= 0;
		
		for ( i = 0; i < KEY_DIR_16; ++i) {
			if ( app.btl_chr_scale_req[i, 0] != -1 ) {
				
				app.chr_move_flg = true;
				
				if ( app.btl_chr_scale_req[i, 2] == 0 ) {
					ct = app.btl_chr_scale_req[i, 0];
					
					if ( ct < app.btl_ply_max ) {
					
						ct2 = app.scr_hensu[( 1050 + app.btl_chr_area[ct] )];
					} else {
						ct2 = 9 + ct - app.btl_ply_max;
					}
					
					// The per-step change comes from the stored start but is added to the current
					// btl_chr_scale, which is not changed until the end; from 1.0 to 150 over 5
					// steps, step 2 shows 1.2 on x and y.
					float rat = ( app.btl_chr_scale_req[i, 4] - app.btl_chr_scale_req[i, 5]) / ((float)app.btl_chr_scale_req[i, 1]) / 100.0f;
					float dat = rat * app.btl_chr_scale_req[i, 3];
					
					if ( app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1] ) {
						// At the end x and y both shift by the amount that makes x equal the
						// target, so y keeps its offset from x; z is never changed by this queue.
						dat = (app.btl_chr_scale_req[i, 4] / 100.0f) - app.btl_chr_scale[ct, 0];
						app.btl_chr_scale[ct, 0] += dat;
						app.btl_chr_scale[ct, 1] += dat;
						dat = 0;
						
						app.btl_chr_scale_req[i, 0] = -1;
						app.btl_chr_scale_req[i, 1] = -1;
						app.btl_chr_scale_req[i, 2] = -1;
						app.btl_chr_scale_req[i, 3] = -1;
						app.btl_chr_scale_req[i, 4] = 0;
						app.btl_chr_scale_req[i, 5] = 0;
						
					} else {
						++app.btl_chr_scale_req[i, 3];
					}
					
					M_postScale(ct2, app.btl_chr_scale[ct, 0] + dat,
						app.btl_chr_scale[ct, 1] + dat, app.btl_chr_scale[ct, 2]);
					
				} else {
					--app.btl_chr_scale_req[i, 2];
				}
			}
		}
	}
	
	void btl_chr_scale_req_set2(GameLib app, int idx, float scale_x, float scale_y, float scale_z, int time, int wait)
	{
		for (int i = 0; i < KEY_DIR_16; ++i ) {
			if ( app.btl_chr_scale_req2[i, 0] == -1 ) {
				
				app.btl_chr_scale_req2[i, 0] = (short)idx;
				app.btl_chr_scale_req2[i, 1] = (short)time;
				app.btl_chr_scale_req2[i, 2] = (short)wait;
				app.btl_chr_scale_req2[i, 3] = 0;
				app.btl_chr_scale_req2f[i, 0] = new Vector3(scale_x, scale_y, scale_z);
				// Uses a separate queue with its own Vector3 target; when btl_vector_flg_chk
				// reports nonzero, the start x is stored with its sign flipped.
				if (btl_vector_flg_chk(app, idx) == 0) {
					app.btl_chr_scale_req2f[i, 1] = new Vector3(app.btl_chr_scale[idx, 0],
						app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
				} else {
					app.btl_chr_scale_req2f[i, 1] = new Vector3((app.btl_chr_scale[idx, 0] * -1.0f),
						app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2]);
				}
				
				app.chr_move_flg = true;
				break;
			}
		}
	}
}
