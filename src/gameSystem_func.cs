/*
 * Provides shared game-system helpers that read and write the script state in app.scr_hensu
 * (variables) and app.scr_flg (flags). It builds fixed lookup tables for quests, items and chests,
 * and builds a per-map event table that chk_event scans against flags, variables and held items.
 * It also equips items, moves cursors in paged lists and grids, builds and searches the quest
 * list, applies party damage and skill-gauge gains, and draws gauges and the party status row.
 * make_eve_field_map_tbl must run for the slot in scr_hensu[299] before chk_event can match
 * anything there. set_quest_list must fill have_item_list before get_quest_no_end_num searches it.
 */
using UnityEngine;
using System.IO; //ファイル
using UnityEngine.UI;  // Uses

/*
=========================================================================
	自作関数
========================================================================= 
*/

public partial class gameSystem {

	// Filled tables: size entries of val / size rows each a copy of row (tables whose entries nothing tells apart)
	static T[] fill_tbl<T>(int size, T val) {
		T[] tbl = new T[size];
		// Every slot gets the same val, so for a reference type T all entries point to one shared
		// object.
		for(int i = 0; i < size; i++) tbl[i] = val;
		return tbl;
	}
	static T[][] fill_rows<T>(int size, T[] row) {
		T[][] tbl = new T[size][];
		// Clone gives each row its own array, so writing into one row leaves the others unchanged;
		// the clone is shallow.
		for(int i = 0; i < size; i++) tbl[i] = (T[])row.Clone();
		return tbl;
	}
	// The rows kept, then blank rows up to size, each at least width wide (tables whose later rows were lost)
	static T[][] pad_rows<T>(int size, int width, T[][] kept) {
		T[][] tbl = new T[size][];
		for(int i = 0; i < size; i++) {
			// Each row is max(width, kept row length) wide. For example size 1, width 100 and kept
			// {{2}} gives one 100-wide row starting 2 and then 99 default zeros, which is how
			// wep_str_tbl is built.
			tbl[i] = new T[(i < kept.Length) ? System.Math.Max(width, kept[i].Length) : width];
			// Rows past kept.Length stay at default values, and kept rows at or beyond size are
			// dropped.
			if(i < kept.Length) kept[i].CopyTo(tbl[i], 0);
		}
		return tbl;
	}
	static T[] pad_tbl<T>(int size, T val, T[] kept) {
		T[] tbl = fill_tbl(size, val);
		// kept overwrites the start of the filled table; a kept array longer than size makes
		// CopyTo throw.
		kept.CopyTo(tbl, 0);
		return tbl;
	}
	static T[,] fill_tbl2<T>(int size, T[] row) {
		// Every row of the rectangular table takes its width and its values from row.
		T[,] tbl = new T[size, row.Length];
		for(int i = 0; i < size; i++) for(int j = 0; j < row.Length; j++) tbl[i, j] = row[j];
		return tbl;
	}
	// A filled table whose row i the shipped data names
	static T[][] set_row<T>(T[][] tbl, int i, T[] row) {
		// The row is stored without copying, and the same table is returned so the call can wrap
		// fill_rows in a single initializer.
		tbl[i] = row;
		return tbl;
	}

	// quests 0..112 in list order (get_now_quest: 0..87, 88..102, 103..112)
	short[] quest_narabi_tbl = quest_narabi_tbl_make();
	static short[] quest_narabi_tbl_make() {
		short[] tbl = new short[113];
		// Identity order, so position i holds quest i; set_quest_list and get_quest_num go through
		// this table to find the flag 400 + quest.
		for(int i = 0; i < tbl.Length; i++) tbl[i] = (short)i;
		return tbl;
	}
	// equip mode 0..7 (soubi_idx_tbl) -> item_type_tbl kind: weapon, armour, accessory, bit-256 gear, twice
	int[] soubi_type_tbl = { 0, 1, 2, 3, 0, 1, 2, 3 };
	// item_dat_tbl TYPE bit of each kind (1 weapon, 2 armour, 4 accessory, 256 the fourth, as get_have_item_num reads them)
	int[] item_type_tbl = { 1, 2, 4, 256 };
	// items 0..399 (item_nam_tbl) { TYPE, kind, effect, wearer bits / jewel (shape << 8) | colour }, by the ranges of
	// get_item_icon, get_soubi_dat and jewel_idx_get: weapons 100-199 and armour 200-249 fit everyone, jewels 62-99
	// and 250-338 shape 0 colour 0, the rest 32 (listed, no use); the four a new game holds are used on the field
	// (TYPE 16) with the effects menu_item_ctrl and menu_ctrl run
	int[][] item_dat_tbl = item_dat_tbl_make();
	static int[][] item_dat_tbl_make() {
		int[][] tbl = new int[400][];
		for(int i = 0; i < tbl.Length; i++) {
			// Picks the TYPE bit by range. Traced: i=50 gives 32, 70 gives 4, 150 gives 1
			// (weapon), 220 gives 2 (armour), 300 gives 4 and 350 gives 32.
			int typ = (i < 62 || i >= 339) ? 32 : (i < 100 || i >= 250) ? 4 : (i < 200) ? 1 : 2;
			// Only weapons and armour (TYPE 1 or 2) get the 0xFF wearer mask; jewels and the rest
			// get 0.
			tbl[i] = new int[]{ typ, 0, 0, (typ < 4) ? 0xFF : 0 };
		}
		// These overrides come after the loop, so they replace the defaults the loop wrote for
		// those four items.
		tbl[3] = new int[]{ 16, 0, 1, 0 };			// HP (item_heal_hp_add_tbl[0])
		tbl[8] = new int[]{ 16, 0, 9, 0 };			// SP (item_heal_mp_add_tbl[0])
		tbl[12] = new int[]{ 16, 0, KEY_DIR_6, 0 };		// cures bad status
		tbl[23] = new int[]{ 16, 0, KEY_DIR_29, 0 };	// the world map's towns (menu_item_warp_init)
		return tbl;
	}
	/// <summary>
	/// Eleven colours, indexed by the number of full bars in bg_gauge_draw.
	/// </summary>
	int[] bg_gauge_color_tbl = new int[]{0xfca22f,0xe28b28,0xc87421,0xb55d1a,
								   0xa35213,0x91490c,0x7f4005,0x6d3600,
								   0x5b2b00,0x492000,0x371500};
	short[] wep_str_tbl = pad_rows(1, 100, new short[][]{ new short[]{ 2 } })[0];	// attack of weapons 100..199 (none known: 0; 100 hits 2, as armour 200 defends 2)
	sbyte[][] map_item_max_tbl = set_row(fill_rows(KEY_DIR_27, new sbyte[4]), 0, new sbyte[]{ 2, 0, 0, 0 });	// chests per map and place 0..3 (the shipped first map's two)
	short[][][] eve_field_map_tbl;	// [map slot][event row][word], built by make_eve_field_map_tbl

	//----------------------------------------------------
	//	追加イベント用テーブル作成
	//----------------------------------------------------
	void make_eve_field_map_tbl(GameLib app,int idx) {
		// The outer array is allocated on first use with one slot per map; each slot's rows are
		// filled in only once.
		if(eve_field_map_tbl == null) {
			eve_field_map_tbl = new short[KEY_DIR_27][][];
		}

		if (eve_field_map_tbl != null) {
			//作成チェック
			int chk_num = app.scr_hensu[299];
			if(eve_field_map_tbl[chk_num] == null) {
				int ev_num = 0;
				int[] ev_year = null;
				// calc_eve_field_map_tbl runs in three passes. The first gets a null ev_year and
				// only ev_num is read back as the row count. The second gets an ev_num-sized array
				// whose entries are read back as row lengths. The third runs with the slot index
				// once every row is allocated.
				calc_eve_field_map_tbl(app,idx,ref ev_num,ref ev_year,-1);
				// With no rows the slot stays null, so the count is run again on the next call and
				// chk_event returns 9999 for this slot.
				if(ev_num > 0) {
					//作成
					ev_year = new int[ev_num];
					if(ev_year != null) {
						calc_eve_field_map_tbl(app,idx,ref ev_num,ref ev_year,-1);
						eve_field_map_tbl[chk_num] = new short[ev_num][];
						if(eve_field_map_tbl[chk_num] != null) {
							int ii;
							bool mem_ok = true;
							//各マップ配列を作成
							for(ii=0;ii<ev_num;ii++) {
								// A row length of zero or less stops allocation and skips the
								// filling pass.
								if(ev_year[ii] > 0) {
									eve_field_map_tbl[chk_num][ii] = new short[ev_year[ii]];
								}
								else {
									mem_ok = false;
									break;
								}
							}
							if(mem_ok) {
								calc_eve_field_map_tbl(app,idx,ref ev_num,ref ev_year,chk_num);
							}
						}
					}
				}
			}
		}
	}

	//----------------------------------------------------
	//	追加イベント抽出
	//----------------------------------------------------
	short chk_event(GameLib app,int place,int chk_num) {
		// 9999 means no event matched, including when the slot was never built.
		if (eve_field_map_tbl == null || eve_field_map_tbl[chk_num] == null) {
			return (9999);
		}

		short[][][] tbl = eve_field_map_tbl;
		short ii,jj,lp,code,param1,ofs;
		short hit_flg = 0,hit_num = 9999;
		
		// Rows are tested in table order and the first row whose conditions all hold is the one
		// returned.
		lp = (short)tbl[chk_num].Length;
		for (ii = 0; ii < lp; ii++) {
			//マップ番号一致
			ofs = tbl[chk_num][ii][0];

			//全て終了なら抜け
			if(ofs < 0) {
				break;
			}

			// Only rows whose flag at 230 + word 0 is still zero are tested; any other row is
			// skipped.
			if (app.scr_flg[230 + ofs] == 0) {
				hit_flg = 0;
				if(tbl[chk_num][ii].Length > 1) {
					for(jj = 1; jj < tbl[chk_num][ii].Length; jj++) {
						// Each condition word holds a code in the bits of 0xfe00 and an index
						// 0..511 in the low nine bits. For example 0x2005 requires flag 5 to be
						// set.
						code = (short)(tbl[chk_num][ii][jj] & 0xfe00);
						ofs = (short)(tbl[chk_num][ii][jj] & 0x1ff);
						param1 = 0;
						// 0x4e00 combines the item, at-most, equal and at-least codes, so only
						// those four read the following word as param1. For example 0x0403
						// followed by 7 requires variable 3 to equal 7.
						if(((tbl[chk_num][ii][jj] & 0x4e00) != 0)) {
							jj++;
							param1 = tbl[chk_num][ii][jj];
						}
						// hit_flg = 1 marks a failed condition. A code that matches no case counts
						// as passing.
						switch(code) {
						case 0x2000: //フラグON
							if (app.scr_flg[ofs] == 0) {
								hit_flg = 1;
							}
							break;
						case 0x1000: //フラグOFF
							if (app.scr_flg[ofs] != 0) {
								hit_flg = 1;
							}
							break;
						case 0x200:	//変数以上
							if (app.scr_hensu[ofs] < param1) {
								hit_flg = 1;
							}
							break;
						case 0x400:	//変数一致
							if (app.scr_hensu[ofs] != param1) {
								hit_flg = 1;
							}
							break;
						case 0x800:	//変数以下
							if (app.scr_hensu[ofs] > param1) {
								hit_flg = 1;
							}
							break;
						case 0x4000:	//所持アイテム
							short have_num = (short)get_have_item_num(app, ofs, 0);
							if(have_num < param1) {
								hit_flg = 1;
							}
							break;
						}
						// The first failing condition ends this row, and the remaining words are
						// not read.
						if(hit_flg != 0) {
							break;
						}
					}
				}
				// A row with only word 0 has no conditions and matches at once.
				if(hit_flg == 0) {
					// The result is the row's word 0 (its flag offset), not the row's position.
					hit_num = (short)tbl[chk_num][ii][0];
					break;
				}
			}
		}
		return (hit_num);
	}

	//----------------------------------------------------
	//	装備制御
	//----------------------------------------------------
	void item_soubi(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode) {
		// list_mode 0 is the variant that also moves items between the inventory and the equipment
		// slot.
		item_soubi_sub(app, mode, item_no, soubi_chr, ini_soubi, hp_mode, 0);
	}

	void item_soubi_sub(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode,int list_mode) {
		int entry_num;
		// Modes 4..7 map to the same kinds as 0..3, so type is 1, 2, 4 or 256.
		int type = item_type_tbl[soubi_type_tbl[mode]];
		int old_item;
		int old_jyoutai;
		int soubi_no;
		int new_jyoutai = 0;

		//状態装備
		int[] tbl1 = new int[] {865,866,867};
		// Per-character variable bases that the accessory branch clears: a stride of 4 for tbl1
		// and 1 for tbl2.
		int[] tbl2 = new int[] {840,848,856};

		// A negative ini_soubi takes item_no, as when equipping from the list. If ini_soubi has
		// any bit of 0xf000 set, the weapon is briefly added to the list to read its state byte
		// and then removed. Otherwise ini_soubi is the item itself.
		if (ini_soubi < 0) {
			soubi_no = item_no;
		} else if ((ini_soubi & 0xf000) != 0) {
			entry_num = add_have_wep_item(app, ini_soubi & 0xfff, 0, new short[]{});
			// For example, ini_soubi 0x1065 with scr_hensu[1700 + entry] = 0x0300 gives (0x0300 <<
			// 8) | 0x065 = 0x30065.
			soubi_no = (((app.scr_hensu[1700 + entry_num] & 0xff00) << 8) | (ini_soubi & 0xfff));
			ini_soubi = ini_soubi & 0xfff;
			del_have_wep_item(app, entry_num, 1);
		} else {
			soubi_no = ini_soubi;
		}
		new_jyoutai = soubi_no;
		// new_jyoutai keeps the bits above 16 as the weapon state, while soubi_no keeps only the
		// low 16 bits. 0x30065 becomes item 0x65 (101).
		soubi_no = soubi_no & 0xffff;

		// The old item and its state are read before the slot is overwritten, so they can be
		// handed back to the inventory below.
		old_item = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];
		if (mode == 0) {
			old_jyoutai = app.scr_hensu[1694 + soubi_chr];
		} else {
			old_jyoutai = 0;
		}

		// 9999 unequips the slot: it becomes -1, and the weapon state is cleared for weapons.
		if (soubi_no == 9999) {
			app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = -1;
			if (mode == 0) {
				app.scr_hensu[1694 + soubi_chr] = 0;
			}
		} else {
			app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = (short)soubi_no;
			if (mode == 0) {
				app.scr_hensu[1694 + soubi_chr] = (short)((int)(new_jyoutai >> KEY_DIR_2) & 0xffff);
			}
		}

		item_no = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];

		// Changing an accessory clears three per-character slots from each base, then
		// ace_soubi_hensu_chk recomputes them.
		if(type == 4) {
			//装飾品
			entry_num = 0;
			for(; entry_num < 3; entry_num++) {
				app.scr_hensu[tbl1[entry_num] + (soubi_chr * 4)] = -1;
				app.scr_hensu[tbl2[entry_num] + (soubi_chr)] = 0;
			}
			ace_soubi_hensu_chk(app);
		}
		// Stats are recomputed after the slot changes and before the inventory is touched.
		all_stat_add(app, soubi_chr, hp_mode);
		if(list_mode == 0) {
			if (mode == 0) {
				//武器
				if (ini_soubi < 0 && soubi_no != 9999) {
					// The list key puts bits 16..23 of new_jyoutai in the high byte and the item's
					// offset from 100 in the low byte. For example 0x30065 gives 0x300 | 1 =
					// 0x301.
					del_have_wep_item(app, get_have_wep_list_idx(app, ((new_jyoutai >> 8) & 0xff00) | ((soubi_no - 100) & 0xff)), 1);
				}
				if (old_item >= 0 && old_jyoutai > 0) {
					// The removed weapon goes back into the list together with its state byte, and
					// only if it had a nonzero state.
					add_have_wep_item(app, ((old_jyoutai & 0xff) << KEY_DIR_2) | old_item, 1, new short[]{});
				}
			} else {
				if (old_item >= 0) {
					// Other equipment is counted in scr_flg[660 + item]: the old item's count goes
					// up and the newly equipped item's count goes down.
					app.scr_flg[660 + old_item]++;
				}
				if (ini_soubi < 0 && soubi_no != 9999) {
					app.scr_flg[660 + soubi_no]--;
				}
			}
		}
		else if(list_mode == 2) {
			if(mode == 0) {
				//武器
				if(old_item >= 0 && old_jyoutai > 0) {
					wep_work_clr(app,old_jyoutai);
				}
			}
		}
	}

	//----------------------------------------------------
	//	装備強さ/防御取得
	//----------------------------------------------------
	int get_soubi_dat(GameLib app, int item_no) {
		int dat = 0;
		// Weapons 100..199 read attack and armour 200..249 reads defence; any other item number
		// gives 0.
		if (item_no >= 100 && item_no < 200) {
			//武器
			dat = wep_str_tbl[item_no - 100];
		} else if (item_no >= 200 && item_no < 250) {
			//防具
			dat = amr_def_tbl[item_no - 200];
		}
		return (dat);
	}

	//--------------------------------------------------------------
	//	カーソル制御
	//--------------------------------------------------------------
	void opt_csr_ctrl(GameLib app,int dsp_max,int max) {
		// The cursor is made relative to selOptSta, so the mover sees a list that starts at 0. For
		// example selOpt 5 and selOptSta 3 give {2, 0}, and both results are added back
		// afterwards.
		int[] csr = new int[2]{app.selOpt - app.selOptSta,app.selOptSta - app.selOptSta};

		app.item_csr_mode = 0;
		item_csr_move_sub(app,csr,dsp_max,max,1);
		
		app.selOpt = csr[0] + app.selOptSta;
		app.selOptSta = csr[1] + app.selOptSta;
	}

	void item_csr_ctrl(GameLib app,int dsp_max,int max,int retu) {
		// csr[0] is the selected index and csr[1] the first visible index, both in list positions.
		int[] csr = new int[2]{app.itemIdx,app.itemIdxSta};

		// retu is the column count. A single column uses mode 0 with plain wrapping, while a grid
		// uses mode 1 here, where left and right wrap within the row.
		if (retu == 1) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 1;
		}

		item_csr_move_sub(app,csr,dsp_max,max,retu);

		app.itemIdx = csr[0];
		app.itemIdxSta = csr[1];
	}

	void item_csr_ctrl2(GameLib app,int dsp_max,int max,int retu) {
		int[] csr = new int[2]{app.itemIdx,app.itemIdxSta};
		
		if (retu == 1) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 2;
		}
		
		item_csr_move_sub(app,csr,dsp_max,max,retu);
		
		app.itemIdx = csr[0];
		app.itemIdxSta = csr[1];
	}

	void item_csr_ctrl3(GameLib app,int dsp_max,int max,int retu,ref int csr_idx,ref int csr_start) {
		int[] csr = new int[2]{csr_idx,csr_start};

		// Mode 3, once set by a caller, is kept; otherwise a grid uses mode 2.
		if (retu == 1) {
			app.item_csr_mode = 0;
		} else if(app.item_csr_mode != 3){
			app.item_csr_mode = 2;			
		}
		
		item_csr_move_sub(app,csr,dsp_max,max,retu);

		// A changed page start means left or right turned the page. Instead of adopting the new
		// values, this starts the slide (menu_pos_spd_x) or a flick to the far page. With max 25
		// and a 12-item page, the last page is 24 / 12 = 2.
		if (csr_start != csr[1]) {
			if((app.joyCnt & 0x80) != 0) {
				if ((csr_start / (dsp_max * retu)) > 0) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = 1;
					csr_idx++;
				}
				else {
					menu_flick_set(app,(max - 1) / (dsp_max * retu),csr_idx,(dsp_max * retu),1);
					app.menu_flick_jump_csr = (app.menu_flick_jump_idx + csr_idx + 1);
				}
			}
			else if((app.joyCnt & 0x40) != 0) {
				if ((csr_start / (dsp_max * retu)) < ((max - 1) / (dsp_max * retu))) {
					app.menu_pos_add_x = 0;
					app.menu_pos_spd_x = -1;
					csr_idx--;
				}
				else {
					menu_flick_set(app,0,csr_idx,(dsp_max * retu),1);
					app.menu_flick_jump_csr = (csr_idx % (dsp_max * retu) - 1);
				}
			}
		}
		else if((app.joyTrg & _KEY_DIR_SC_UP) != 0) {
			snd_req_sub(app, KEY_DIR_9, 1);
			if((csr_start / (dsp_max * retu)) > 0) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 1;
			}
			else {
				menu_flick_set(app,(max - 1) / (dsp_max * retu),csr_idx,(dsp_max * retu),1);
			}
		}
		else if((app.joyTrg & _KEY_DIR_SC_DN) != 0) {
			snd_req_sub(app, KEY_DIR_9, 1);
			if((csr_start / (dsp_max * retu)) < ((max - 1) / (dsp_max * retu))) {
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = -1;
			}
			else {
				menu_flick_set(app,0,csr_idx,(dsp_max * retu),1);
			}
		}
		else {
			// Plain moves within a page adopt the mover's result.
			csr_idx = csr[0];
			csr_start = csr[1];
		}
	}

	void item_csr_move_sub(GameLib app,int[] csr,int dsp_max,int max,int retu) {
		int oldCsr;
		int ii;
		int max_ex;
		int joy_sense;

		oldCsr = csr[0];
		// An empty list leaves the cursor unchanged and plays no sound.
		if (max <= 0) {
			return;
		}

		// One column pages on key presses (joyTrg), while grids repeat while a key is held
		// (joyCnt). max_ex rounds max up to whole rows: max 10 with 3 columns gives 12.
		if (retu == 1) {
			max_ex = max;
			joy_sense = (int)app.joyTrg;
		} else {
			max_ex = (max + (retu - 1)) / retu * retu;
			joy_sense = (int)app.joyCnt;
		}

		//上へ
		if ((app.joyCnt & 0x01) != 0) {
			// Modes 2 and 3 never scroll vertically. Going up off the page's top row stays put in
			// mode 2, or in mode 3 wraps to the bottom row of the same column, stepping up while
			// past the end.
			if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3)) {
				csr[0] -= retu;
				if (csr[0] < csr[1]) {
					if (app.item_csr_mode == 2) {
						csr[0] += retu;
					} else {
						csr[0] += (dsp_max * retu);
						while (csr[0] >= max) {
							csr[0] -= retu;
						}
					}
				}
			} else {
				// Modes 0 and 1 scroll one row, and going above the list jumps to the last page.
				// For example retu 3, max 10, dsp_max 2 and cursor 1: the cursor goes to -2, then
				// +12 = 10, which is past the end, so it becomes 7 with the page starting at 6.
				csr[0] -= retu;
				if (csr[0] < csr[1]) {
					csr[1] -= retu;
					if (csr[1] < 0) {
						if (max <= (dsp_max * retu)) {
							csr[1] = 0;
						} else {
							csr[1] = max_ex - (dsp_max * retu);
						}
						if (app.item_csr_mode == 0) {
							csr[0] = max - 1;
						} else {
							csr[0] += max_ex;
							if (csr[0] >= max) {
								csr[0] -= retu;
							}
						}
					}
				}
			}
		}
		//下へ
		else if ((app.joyCnt & 0x08) != 0) {
			csr[0] += retu;
			if (csr[0] >= (csr[1] + (dsp_max * retu))) {
				if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3)) {
					if(app.item_csr_mode == 2) {
						csr[0] -= retu;
					}
					else {
						// Mode 3 wraps to the top row of the page in the same column (csr[0] %
						// retu).
						csr[0] = csr[1] + (csr[0] % retu);
					}
				} else {
					// When the whole list fits, going down past the end wraps to the top: to item
					// 0 in mode 0, or to the same column in mode 1.
					if (max <= (dsp_max * retu)) {
						//全部見えてるならそのまま
						if (csr[0] >= max) {
							if (app.item_csr_mode == 0) {
								csr[0] = 0;
							} else {
								csr[0] = (csr[0] % retu);
							}
						} else {
							csr[0] %= max;
						}
					} else {
						// Otherwise the view scrolls one row, and scrolling past the last page or
						// the list end sends both values back to the top.
						csr[1] += retu;
						if ((csr[1] > max_ex - (dsp_max * retu)) || (csr[0] >= max)) {							
							csr[1] = 0;
							if (app.item_csr_mode == 0) {
								csr[0] = 0;
							} else {
								csr[0] = csr[0] % retu;
							}
						}
					}
				}
			} else if ((app.item_csr_mode == 2) || (app.item_csr_mode == 3)) {
				// In paged modes a move inside the page that lands past the end goes back up a row
				// (mode 2) or wraps to the page's top row (mode 3).
				if (csr[0] >= max) {
					if (app.item_csr_mode == 2) {
						csr[0] -= retu;
					} else {
						csr[0] = csr[1] + (csr[0] % retu);
					}
				}
			} else {
				if (csr[0] >= max) {
					if (app.item_csr_mode == 0) {
						csr[0] = 0;
					} else {
						csr[0] = (csr[0] % retu);
					}
					csr[1] = 0;
				} else {
					csr[0] %= max;
				}
			}
		}
		//前へ
		else if ((joy_sense & 0x80) != 0) {
			// One column: the page moves back dsp_max items, clamped at 0, and the cursor jumps to
			// the new start only if the page actually moved.
			if (retu == 1) {
				if (max > dsp_max) {
					ii = csr[1];

					csr[1] -= dsp_max;
					if (csr[1] < 0) {
						csr[1] = 0;
					}
					if (ii != csr[1]) {
						csr[0] = csr[1];
					}
				}
			} else {
				// Mode 0 treats left as one step back in reading order, scrolling a row and
				// wrapping to the last page and item at the top.
				if (app.item_csr_mode == 0) {
					csr[0]--;
					if (csr[0] < csr[1]) {
						csr[1] -= retu;
						if (csr[1] < 0) {
							if (max_ex <= (dsp_max * retu)) {
								csr[1] = 0;
							} else {
								csr[1] = max_ex - (dsp_max * retu);
							}
							csr[0] = max - 1;
						}
					}
				} else if (app.item_csr_mode == 1) {
					// Mode 1 wraps within the row. For example retu 3 and cursor 6: 5 is in
					// another row, so the cursor goes to 8, and with max 8 it steps back to 7.
					ii = csr[0] / retu;

					csr[0]--;
					if ((csr[0] < 0) || ((csr[0] / retu) != ii)) {
						csr[0] += retu;
						while (csr[0] >= max) {
							csr[0]--;
						}
					}
				} else {
					// Modes 2 and 3: left from the first column moves to the last column of the
					// previous page, or of the last page when on page 0.
					ii = csr[0] / retu;

					csr[0]--;
					if ((csr[0] < 0) || ((csr[0] / retu) != ii)) {
						csr[0]++;
						if (max <= (dsp_max * retu)) {
							csr[0] += (retu - 1);
							if (csr[0] >= max) {
								csr[0] = max - 1;
							}
						} else {
							if ((csr[1] - (dsp_max * retu)) < 0) {
								// The last page starts at the whole-page floor of max, one page
								// earlier when max is an exact multiple. For example max 24 with
								// 12-item pages gives 12.
								csr[1] = max / (dsp_max * retu) * (dsp_max * retu);
								if (csr[1] == max) {
									csr[1] = max - (dsp_max * retu);
									csr[0] += (max - (dsp_max * retu)) / (dsp_max * retu) * (dsp_max * retu);
								} else {
									csr[0] += max / (dsp_max * retu) * (dsp_max * retu);
								}
								csr[0] += (retu - 1);
								if (csr[0] >= max) {
									csr[0] = max - 1;
								}
							} else {
								csr[1] -= (dsp_max * retu);
								csr[0] -= (dsp_max * retu);
								csr[0] += (retu - 1);
							}
						}
					}
				}
			}
		}
		//後へ
		else if ((joy_sense & 0x40) != 0) {
			// One column: the page moves forward dsp_max, clamped so it ends at max. For example
			// max 10, dsp_max 4 and start 4 gives 8, which is pulled back to 6.
			if (retu == 1) {
				if (max > dsp_max) {
					ii = csr[1];
					
					csr[1] += dsp_max;
					if ((csr[1] + dsp_max) > max) {
						csr[1] -= ((csr[1] + dsp_max) - max);
					}
					if (ii != csr[1]) {
						csr[0] = csr[1];
					}
				}
			} else {
				// Mode 0 steps forward in reading order, scrolling a row and wrapping to the top
				// past the end.
				if (app.item_csr_mode == 0) {
					csr[0]++;
					if (csr[0] >= (csr[1] + (dsp_max * retu))) {
						if (max < (dsp_max * retu)) {
							csr[0] %= max;
						} else {
							csr[1] += retu;
							if (csr[1] > (max_ex - (dsp_max * retu))) {
								csr[1] = 0;
								csr[0] = 0;
							}
						}
					} else if ((csr[0] == max)) {
						csr[0] = 0;
						csr[1] = 0;
					} else {
						csr[0] %= max;
					}
				} else if (app.item_csr_mode == 1) {
					// Mode 1 wraps to the start of the same row. For example retu 3 and cursor 5:
					// 6 is in another row, so the cursor goes back to 3. Past the list end it also
					// returns to the row start.
					ii = csr[0] / retu;
					
					csr[0]++;
					if ((csr[0] / retu) != ii) {
						csr[0] -= retu;
					} else if (csr[0] >= max) {
						csr[0] = ii * retu;
					}
				} else {
					// Modes 2 and 3: right from the last column moves to the first column of the
					// next page, or back to page 0 from the last page.
					ii = csr[0] / retu;
					
					csr[0]++;
					if ((csr[0] / retu) != ii) {
						csr[0]--;
						if (max <= (dsp_max * retu)) {
							csr[0] -= (retu - 1);
							if (csr[0] >= max) {
								csr[0] = max - 1;
							}
						} else {
							if ((csr[1] + (dsp_max * retu)) >= max) {
								csr[1] = 0;
								csr[0] = (csr[0] % (dsp_max * retu));
								csr[0] -= (retu - 1);
							} else {
								csr[1] += (dsp_max * retu);
								csr[0] += (dsp_max * retu);
								csr[0] -= (retu - 1);
								if (csr[0] >= max) {
									csr[0] = ((max - 1) / retu) * retu;
								}
							}
						}
					} else if (csr[0] >= max) {
						if (max <= (dsp_max * retu)) {
							csr[0] = ii * retu;
						} else {
							csr[1] = 0;
							csr[0] = ii * retu;
							csr[0] %= (dsp_max * retu);
						}
					}
				}
			}
		}

		// The sound plays only when the selected index moved; a page change that keeps the index
		// is silent.
		if (oldCsr != csr[0]) {
			snd_req_sub(app, KEY_DIR_9, 1);
		}
	}

	//--------------------------------------------------------------
	//	クエスト一覧を作成
	//--------------------------------------------------------------
	void set_quest_list(GameLib app,int mode) {
		int st_num = 0;
		int ii,max = 88;
		int max_num = 0;
		
		
		// Mode 0 covers quests 0..87, mode 1 covers 88..102 and mode 2 covers 103..112.
		if(mode == 1) {
			st_num = 88;
			max = 103;
		} else if( mode == 2) {
			st_num = 103;
			max = 113;
		}
		
		// The first pass finds the last listed position with a nonzero flag. With none found,
		// max_num stays 0, so modes 1 and 2 produce an empty list and mode 0 checks only position
		// 0.
		for(ii = st_num;ii < max;ii++) {
			if (app.scr_flg[400 + quest_narabi_tbl[ii]] != 0) {
				max_num = ii;
			}
		}
		app.have_item_list_max = 0;
		for(ii = st_num;ii < max_num + 1;ii++) {
			if (app.scr_flg[400 + quest_narabi_tbl[ii]] != 0) {
				// The list holds quest numbers, not positions; have_item_list must have room for
				// the range.
				app.have_item_list[app.have_item_list_max++] = quest_narabi_tbl[ii];
			}
		}

	}

	//--------------------------------------------------------------
	//	クエスト数取得
	//--------------------------------------------------------------
	short get_quest_num(GameLib app,int flg,int mode) {
		int ii,st_num,max;
		short quest_cnt = 0;

		st_num = 0;
		max = 88;
		if(mode == 1) {
			st_num = 88;
			max = 103;
		} else if( mode == 2) {
			st_num = 103;
			max = 113;
		}
		
		for(ii = st_num;ii < max;ii++) {
			// flg 0 counts only quests whose flag is 2; any other flg counts every nonzero flag.
			if (flg == 0) {
				if (app.scr_flg[400 + quest_narabi_tbl[ii]] == 2) {
					quest_cnt++;
				}
			} else {
				if (app.scr_flg[400 + quest_narabi_tbl[ii]] != 0) {
					quest_cnt++;
				}
			}
		}
		
		return (quest_cnt);
	}

	//--------------------------------------------------------------
	//	未完了クエストを探す
	//--------------------------------------------------------------
	short get_quest_no_end_num(GameLib app,int flg,int now_csr,int vec) {

		short i_num = -1;
		int ii;

		// Searches have_item_list for a quest whose flag is exactly 1. vec 0 goes backward from
		// now_csr - 1 and any other vec goes forward from now_csr + 1, wrapping around the list.
		if (vec == 0) {
			ii = now_csr - 1;
			for(; ii >= 0; ii--) {
				if (app.scr_flg[400 + app.have_item_list[ii]] == 1) {
					i_num = ((short)ii);
					break;
				}
			}
			// The wrapped search covers the whole list, now_csr included, so a lone match can
			// return now_csr itself. -1 means no quest has flag 1.
			if (ii < 0) {
				ii = app.have_item_list_max - 1;
				for(; ii >= 0; ii--) {
					if (app.scr_flg[400 + app.have_item_list[ii]] == 1) {
						i_num = ((short)ii);
						break;
					}
				}
			}
		} else {
			ii = now_csr + 1;
			for(; ii < app.have_item_list_max; ii++) {
				if (app.scr_flg[400 + app.have_item_list[ii]] == 1) {
					i_num = ((short)ii);
					break;
				}
			}
			if (ii >= app.have_item_list_max) {
				ii = 0;
				for(; ii < app.have_item_list_max; ii++) {
					if (app.scr_flg[400 + app.have_item_list[ii]] == 1) {
						i_num = ((short)ii);
						break;
					}
				}
			}
		}
		
		return (i_num);
	}

	//--------------------------------------------------------------
	//	マップ上アイテム数取得
	//--------------------------------------------------------------
	int get_map_item_num(GameLib app,int map,int pla) {
		int ii;
		int first_idx = 0;
		
		// Sums the chest counts of all places before pla, giving pla's first chest index. With the
		// row {2, 0, 0, 0}, pla 1 gives 2.
		for(ii=0;ii<pla;ii++) {
			first_idx += map_item_max_tbl[map][ii];
		}

		return (first_idx);
	}

	int get_map_item_cnt(GameLib app,int map,int pla) {
		int item_max = map_item_max_tbl[map][pla];
		
		return (item_max);
	}

	//----------------------------------------------------
	//	パーティ全体にダメージ
	//----------------------------------------------------
	int party_dmg(GameLib app,int idx,int dmg) {
		int ii,sta_num,sp_num,tsp;
		int hit_cnt = 0;

		// Six formation slots are held at scr_hensu[1050..1055]; a negative entry is an empty
		// slot.
		for(ii=0;ii<6;ii++) {
			sta_num = app.scr_hensu[1050 + ii];
			if(sta_num >= 0) {
				// A negative idx hits every member, and otherwise only the character idx is hit.
				if(idx == sta_num || idx < 0) {
					// Members with bit 0x4000 at 1040 + chr are skipped, and so is everyone while
					// all_chr_soubi_chk(app, 288, 0) is nonzero.
					if ((app.scr_hensu[1040 + sta_num] & 0x4000) == 0) {
						if(all_chr_soubi_chk(app,288,0) == 0) {
							sp_num = chr_para_get(app,sta_num,8);
							// Damage is dmg percent of parameter 8 with a minimum of 1. For
							// example 150 at 10 gives 15.
							tsp = (sp_num * dmg) / 100;
							if(tsp == 0) {
								tsp = 1;
							}
							sint_add2(app, app.scr_hensu, 394 + sta_num, 1115 + sta_num, (tsp * -1));
							// The value is floored at 1, so this damage never brings it to 0.
							if (sint_get2(app, app.scr_hensu, 394 + sta_num, 1115 + sta_num) <= 0) {
								sint_set2(app, app.scr_hensu, 394 + sta_num, 1115 + sta_num, 1);
							}
							hit_cnt++;
						}
					}
				}
			}
		}
		// Returns how many members were hit.
		return (hit_cnt);
	}

	//--------------------------------------------------------------
	//	バトルスキルゲージ増加
	//--------------------------------------------------------------
	void chr_bskill_gauge_add(GameLib app,int chr,int gain) {
		chr_bskill_gauge_add_sub(app,chr,gain,0);
	}

	void chr_bskill_gauge_add_sub(GameLib app, int chr, int gain,int mode) {
		int tno, tidx, per;
		
		// Character 6 never gains.
		if(chr == 6) {
			return;
		}
		tidx = btl_tidx_get(app, chr);
		// Bonuses apply only to a positive gain and a valid battle index: first the effect-58
		// percent, then the weapon percent. For example 100 at 20% gives 120, and then 10% gives
		// 132.
		if (tidx != -1 && 0 < gain) {
			per = soubi_kouka_chk(app, tidx, 58);
			if (per != 0) {
				gain = gain + ((gain * per) / 100);
			}
			per = get_wep_param_chk(app, app.scr_hensu[1694 + chr], KEY_DIR_6);
			if (per != -1) {
				gain = gain + ((gain * per) / 100);
			}
		}
		
		app.scr_hensu[800 + chr] = (short)(app.scr_hensu[800 + chr] + gain);
		// The gauge is clamped to 0..900; 900 is the full value bg_gauge_draw flashes.
		if (app.scr_hensu[800 + chr] > 900) {
			app.scr_hensu[800 + chr] = 900;
		} else if (app.scr_hensu[800 + chr] < 0) {
			app.scr_hensu[800 + chr] = 0;
		}

		// In mode 0, the character in the formation slot three past this one also gains. Its
		// bonuses are applied on top of the already boosted gain.
		if (!(mode != 0)) {
			tno = app.scr_hensu[1050 + btl_tairetu_idx_get2(app, chr) + 3];
			if ((tno != -1)) {
				tidx = btl_tidx_get(app, tno);
				if ((0 < gain && tidx != -1)) {
					per = soubi_kouka_chk(app, tidx, 58);
					if ((per != 0)) {
						gain = gain + ((gain * per) / 100);
					}
					per = get_wep_param_chk(app, app.scr_hensu[1694 + chr], KEY_DIR_6);
					if ((per != -1)) {
						gain = gain + ((gain * per) / 100);
					}
				}
				app.scr_hensu[800 + tno] = (short)(app.scr_hensu[800 + tno] + gain);
				if (app.scr_hensu[800 + tno] > 900) {
					app.scr_hensu[800 + tno] = 900;
				} else if (app.scr_hensu[800 + tno] < 0) {
					app.scr_hensu[800 + tno] = 0;
				}
			}
		}
	}

	//--------------------------------------------------------------
	//	バーゲージ描画
	//--------------------------------------------------------------
	void bg_gauge_draw(GameLib app,long val,long one_gauge_max,int x,int y ) {
		long a,aa;
		int bar_cnt;


		// bar_cnt is the number of full bars and selects the colour. With 100 per bar, 250 draws a
		// full bar in colour 1 under half a bar in colour 2. The table has 11 colours.
		bar_cnt = (int)(val / one_gauge_max);
		draw_ptn(app, 179, x, y);

		// a is the partial bar as a percent. For example 250 with 100 per bar gives 50. A nonzero
		// part at or under 1% is shown as 2 so it stays visible.
		aa = val % one_gauge_max;
		a = aa * 100 / one_gauge_max;
		if (aa > 0 && a <= 1) {
			a = 2;
		} else if (one_gauge_max == aa) {
			a = 100;
		}
		
		// At exactly 900 only one bar is drawn, alternating with sysTim between colour 0 and the
		// colour of the bar count.
		if (val == 900) {
			if ((app.sysTim % KEY_DIR_6) < 10) {
				draw_ptn_sub_rgb(app, 180, x+2, y, 100, 100, 0, bg_gauge_color_tbl[0]);
			} else {
				draw_ptn_sub_rgb(app, 180, x+2, y, 100, 100, 0, bg_gauge_color_tbl[bar_cnt]);
			}
		} else {
			// The previous colour is drawn as a full bar behind, and the partial bar in the next
			// colour is drawn over it.
			if (bar_cnt > 0) {
				draw_ptn_sub_rgb(app, 180, x+2, y, 100, 100, 0, bg_gauge_color_tbl[bar_cnt-1]);
			}
			draw_ptn_sub_rgb(app, 180, x+2, y, (int)a, 100, 0, bg_gauge_color_tbl[bar_cnt]);
		}
	}

	//--------------------------------------------------------------
	//	ステータスゲージ描画
	//--------------------------------------------------------------
	void stat_gage_draw(GameLib app, long num,long num_max,int x,int y,int col) {
		stat_gage_draw_sub(app,num,num_max,x,y,col,100,100);
	}

	void stat_gage_draw_sub(GameLib app, long num,long num_max,int x,int y,int col,int f_scale,int b_scale) {

		long aNum;
		int ii;
		// Rows are indexed by col as { frame, fill } pattern pairs; cols 2 and 3 have no patterns.
		int[,] tbl = new int[,] {{175,176},{177,178},{-1,-1},{-1,-1},{217,218}};

		draw_ptn_sub(app, tbl[col,0], x, y, f_scale, 100, 0);

		if (num_max > 0) {
			if (col != 4) {
				// The fill width scales to b_scale, with a minimum of 2 for any nonzero value and
				// exactly b_scale when full.
				aNum = (num * b_scale) / num_max;
				if (num > 0 && aNum <= 1) {
					aNum = 2;
				} else if (num_max == num) {
					aNum = b_scale;
				}
				draw_ptn_sub(app, tbl[col,1], x+2, y, (int)aNum, 100, 0);
			} else {
				// all_ptn holds four ints per pattern, and [ii + 2] is the pattern width. The fill
				// is drawn by SprReq clipped to aNum pixels, at least 8 wide when nonzero, and is
				// skipped at 0.
				ii = tbl[col,1] * 4;
				aNum = (app.all_ptn[ii + 2] * 65536) / num_max;
				aNum = (aNum * num) / _KEY_DIR_2;
				if (num > 0 && aNum < 8) {
					aNum = 8;
				} else if (num_max == num) {
					aNum = app.all_ptn[ii + 2];
				}
				if (num != 0) {
					SprReq(shared_data.all_img[app.all_idx[tbl[col, 1]]], x, y, app.all_ptn[ii], app.all_ptn[ii + 1], (int)aNum, app.all_ptn[ii + 3], 0, 0, 100, 100,0, -1,0);
				}
			}
		}
	}
	//--------------------------------------------------------------
	//	音量ゲージ描画
	//--------------------------------------------------------------
	void vol_gage_draw(GameLib app, int num,int num_max,int x,int y,int wid) {
		int fill_w,ii;
		int[] bar_col = new int[4]{0xffffb7,0xfdc102,0xfb6c02,0x90000a};
		int vol_col = 0xffffff;
		int vol_col1 = 0;

		// A white outer rectangle is drawn with a black inner rectangle two pixels in, and the
		// fill area is then moved one pixel in.
		__setColor(app,vol_col);
		_fillRect(x + 1, y + 1, wid, KEY_DIR_28);
		__setColor(app,vol_col1);
		_fillRect(x+2 + 1, y+2 + 1, wid - 4, KEY_DIR_24);
		wid -= 2;
		x += 1;
		y += 1;

		if (num_max > 0) {
			// Fixed-point scaling by 65536. For example wid 200, num_max 10 and num 3 gives
			// 1310720 and then 60.
			fill_w = (wid * 65536) / num_max;
			fill_w = (fill_w * num) / 65536;
			if (num > 0 && fill_w == 0) {
				fill_w = 2;
			} else if (num_max == num) {
				fill_w = wid;
			}
			if (num != 0) {
				ii = 96 * 4;
				SprReq(shared_data.all_img[app.all_idx[96]], x, y, app.all_ptn[ii], app.all_ptn[ii + 1], fill_w, app.all_ptn[ii + 3], 0, 0, 100, 100,0, -1,0);
			}

			// The marker is drawn at the end of the fill even when num is 0.
			draw_ptn(app,KEY_DIR_16,x + fill_w - KEY_DIR_21,y - KEY_DIR_SC_UP);
		}
	}

	//--------------------------------------------------------------
	//	パーティステータス表示(汎用)
	//--------------------------------------------------------------
	void party_stat_draw(GameLib app,int cur,int _lock,int mode,int key_req,int ofs_y,int ofs_mode) {

		int ii,jj,chr,xx,yy,tmp,light;
		int tairetu;
		int exph;
		int slot_ofs_x = 0;
		int slot_ofs_y = 0;
		int key_ofs_y;
		int leader_num = leader_num_get(app);
		int rxcol = 0x199980;
		int rx,rxtmp;

		// The row is not drawn while this menu state is active and no character choice is shown.
		if((app.show_chr_sel == 0) && ((app.mnuFlg & (0x80000 + 0x2000 + 0x10)) != 0) && (app.selMnu == 1)) {
			return;			
		}

		// Works out to 2560 on each call; it is passed as the panel's draw parameter.
		rxtmp = rxcol * 100 + 58982;
		rx = rxtmp / 65535;

		// Moves the row down by screen_ofy in battle with no menu open, and by -100 for one menu
		// selection.
		if(app.battle_flg && (app.mnuFlg == 0)) {
			exph = screen_ofy;
		}
		else if(((app.mnuFlg & KEY_DIR_2) != 0) && (app.selMnu == KEY_DIR_4) ){
			exph = -100;
		}
		else {
			exph = 0;
		}


		// Starts the row by leader count. For example 3 gives 480 - (384 + 2) = 94.
		xx = 480 - (leader_num*128+(leader_num-1));

		for(ii=0;ii<6;ii++) {
			chr = app.scr_hensu[1050+ii];
			// Slots ii and ii + 3 get the same column, and all six share one y.
			tmp = xx + (ii % 3) * 258 + slot_ofs_x;
			yy = 540 + exph + ofs_y + slot_ofs_y;

			if (mode == 0) {
				if (chr >= 0) {
					light = 0;
					// The locked slot is lit only when the cursor is on it; other slots are lit
					// when the cursor is on them or when cur is 99.
					if (app.selMnu != KEY_DIR_SC_UP) {
						if (ii == _lock) {
							if ((cur >= 0) && (ii == cur)) {
								light = 1;
							}
						} else if (cur >= 0) {
							if ((ii == cur) || (cur == 99)) {
								light = 1;
							}
						}
					}					
					
					// The backing panel is drawn only for slots before leader_num.
					if (ii < leader_num) {
						draw_ptn_sub2(app, 127, tmp, yy, rx, KEY_ALL_WORK_IDX, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					}

					ply_stat_one_draw(app, tmp, yy, ii, 5, light);

					key_ofs_y = 0;
					jj = KEY_DIR_SHARP;
					tairetu = tairetu_idx_get(app, chr);
					// The locked slot's window size depends on its formation index and on whether
					// the slot three behind it is empty.
					if (ii == _lock) {
						if ((tairetu != -1) && (tairetu < 3) && (app.scr_hensu[1050 + tairetu + 3] == -1)) {
							window_draw(app, tmp, yy, 111, 95, SYS_KEY_BUTTON_ON, 11, 100);
						} else if (tairetu < 3) {
							window_draw(app, tmp, yy, 96, KEY_DIR_MENU, SYS_KEY_BUTTON_ON, 11, 100);
						} else {
							window_draw(app, tmp + KEY_DIR_SC_DN, yy + KEY_DIR_MOVE, 96, KEY_DIR_MENU, SYS_KEY_BUTTON_ON, 11, 100);

						}
					}
					// Front slots with no partner behind get a 96-high key, and back slots get
					// their key moved down.
					if ((tairetu != -1) && (tairetu < 3) && (app.scr_hensu[1050 + tairetu + 3] == -1)) {
						jj = 96;
					} else if ((tairetu >= 3)) {
						key_ofs_y = KEY_DIR_MOVE;
					}
					// key_req 1 and 2 register keys under two different id bases; ofs_mode 0 adds
					// the screen offsets to the key position.
					if (key_req == 1) {
						if (ofs_mode == 0) {
							sys_key_req(KEY_DIR_13 + ii, tmp + screen_ofx, yy + key_ofs_y + screen_ofy, SYS_KEY_BUTTON_ON, jj, 1, 2);
						} else {
							sys_key_req(KEY_DIR_13 + ii, tmp, yy + key_ofs_y, SYS_KEY_BUTTON_ON, jj, 1, 2);
						}
					} else if (key_req == 2) {
						if (ofs_mode == 0) {
							sys_key_req(KEY_DIR_14 + ii, tmp + screen_ofx, yy + key_ofs_y + screen_ofy, SYS_KEY_BUTTON_ON, jj, 1, 2);
						} else {
							sys_key_req(KEY_DIR_14 + ii, tmp, yy + key_ofs_y, SYS_KEY_BUTTON_ON, jj, 1, 2);
						}
					}
				}
			} else if (mode == 1) { //部隊選択
				light = 0;
				if (chr >= 0) {
					draw_ptn_sub2(app, 127, tmp, yy, rx, KEY_ALL_WORK_IDX, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					light = 0;
					if (ii == _lock) {
						if ((cur >= 0) && (ii == cur)) {
							light = 1;
						}
					} else if (cur >= 0) {
						if ((ii == cur) || (cur == 99)) {
							light = 1;
						}
					}
					ply_stat_one_draw(app, tmp, yy, ii, 5, light);
					if (ii == _lock) {
						window_draw(app, tmp, yy, 90, 66, SYS_KEY_BUTTON_ON, 11, 100);
					}
					if (key_req == 1) {
						if (ofs_mode == 0) {
							sys_key_req(KEY_DIR_13 + ii, tmp + screen_ofx, yy + screen_ofy, 190, 90, 1, 2);
						} else {
							sys_key_req(KEY_DIR_13 + ii, tmp, yy, 190, 90, 1, 2);
						}
					} else if (key_req == 2) {
						if (ofs_mode == 0) {
							sys_key_req(KEY_DIR_14 + ii, tmp + screen_ofx, yy + screen_ofy, 190, 90, 1, 2);
						} else {
							sys_key_req(KEY_DIR_14 + ii, tmp, yy, 190, 90, 1, 2);
						}
					}
				}
			} else {
				// Other modes draw every slot unlit, including empty ones, and register no keys.
				light = 0;
				ply_stat_one_draw(app, tmp, yy, ii, 5, light);
			}
		}
	}

}
