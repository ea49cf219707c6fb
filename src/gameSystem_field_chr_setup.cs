/*
 * Places field characters into per-slot parallel arrays on GameLib (the gchr_* fields), with slot
 * numbers below 180, and draws them. gchr_init clears every slot's flags and resets the related
 * index trackers and subsystems. gchr_Chara then fills one slot from placement data, converting
 * tiles to 60 units each and branching on player, ride, treasure-box and special types. gchr_Reset
 * later returns a slot to its stored spawn point. Drawing goes straight through gchr_draw_chr, or
 * is queued by top_draw_chr_req (two entries at most) and replayed by top_draw_chr_disp, which
 * restores each entry's trans_mode.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// When nonzero, draw_chr_alpha draws at scale 50 instead of 100; top_draw_chr_disp raises it
	/// around a single draw call and clears it right after, so it does not carry over to later
	/// sprites.
	/// </summary>
	int chr_draw_scale_half_flg;
	/// <summary>
	/// When nonzero, the horizontal cull limits in draw_chr and draw_chr_alpha widen by half the
	/// screen width on each side, the same as when layer 1's zoom is not 1.
	/// </summary>
	int zoom_normal_flg;
	/* マップ 3-36 の曲番号 (scr_hensu[299]-3); 曲の割り当ては無いので 0 (マップ 0 と同じ) */
	private short[] map_bgm_tbl = new short[MAP_NUM_MAX - 3];
	/// <summary>
	/// Calls vib_set only when sys_save[3] is nonzero and time is not 99; time has no other effect
	/// here.
	/// </summary>
	private void vib_time_set(gameSystem.GameLib app, int time)
	{
		if (app.sys_save[3] != 0 && time != 99)
		{
			this.vib_set();
		}
	}
	/// <summary>
	/// Returns 0 for every chr.
	/// </summary>
	private int warp_use_chk(gameSystem.GameLib app, int chr)
	{
		return 0;
	}
	private int all_warp_use_chk(gameSystem.GameLib app)
	{
		return 0;
	}
	/// <summary>
	/// A non-negative scr_hensu[98] is a one-shot request: 99 stops the music, any other value is
	/// played as a track number, and it is then reset to -1. With no request, scr_flg[75] forces
	/// track 3, maps 0 to 2 play tracks 0 to 2, and later maps read map_bgm_tbl.
	/// </summary>
	private void map_bgm_req_set(gameSystem.GameLib app)
	{
		if (app.scr_hensu[98] < 0)
		{
			if (app.scr_flg[75] != 0)
			{
				this.bgm_req(app, 3);
				return;
			}
			if (app.scr_hensu[299] == 0)
			{
				this.bgm_req(app, 0);
				return;
			}
			if (app.scr_hensu[299] == 1)
			{
				this.bgm_req(app, 1);
				return;
			}
			if (app.scr_hensu[299] == 2)
			{
				this.bgm_req(app, 2);
				return;
			}
			// The table has MAP_NUM_MAX - 3 entries, so scr_hensu[299] must stay below
			// MAP_NUM_MAX; map 5, for example, reads entry 2.
			this.bgm_req(app, (int)this.map_bgm_tbl[app.scr_hensu[299] - 3]);
			return;
		}
		else
		{
			if (app.scr_hensu[98] == 99)
			{
				this.bgm_stop(app);
			}
			else
			{
				this.bgm_req(app, app.scr_hensu[98]);
			}
			// Clearing the request means the next call falls back to the map's own music.
			app.scr_hensu[98] = -1;
			return;
		}
	}
	/// <summary>
	/// Must run before gchr_Chara fills slots, because gchr_Chara ORs bits into gchr_flg and
	/// gchr_flg2 and relies on them starting from zero. It also resets tboxIdx, worp_chr_idx and
	/// the minimum-slot trackers that gchr_Chara sets or lowers.
	/// </summary>
	private void gchr_init(gameSystem.GameLib app)
	{
		app.mag_atk_cnt = 0;
		app.ply_atr_now_eve = -1;
		app.quick_save_flg = 0;
		app.movKey = (app.magTrg = 0);
		app.scr_flg[15] = 0;
		app.iniMesFlg = 0;
		app.selSys = (app.selMnu = (app.selItm = 0));
		app.cptDrw = 0;
		app.mnuFlg = 0;
		for (int i = 0; i < 180; i++)
		{
			app.gchr_flg[i] = (app.gchr_flg2[i] = 0);
		}
		for (int i = 0; i < 4; i++)
		{
			app.map_item_max_keep_tbl[i][0] = 0;
			app.map_item_max_keep_tbl[i][1] = 0;
		}
		for (int i = 0; i < 32; i++)
		{
			app.tbox_map_idx_tbl[i] = 0;
		}
		app.pshChr = -1;
		app.player_walk_end_flg = 0;
		app.eveChrCnt = 0;
		// tboxIdx -1 means no treasure box has been placed yet; gchr_Chara records the first box
		// slot here.
		app.tboxIdx = (app.map_tbox_idx = -1);
		app.mov_vec = (app.mov_joy_old = 0);
		this.move_chr_init(app);
		for (int i = 0; i < 120; i++)
		{
			app.worp_flg[i] = 0;
		}
		app.worp_chr_idx = -1;
		app.worp_snd_flg = 0;
		// 180 is one past the last slot, so the first type-13 character with move type 1 or 2
		// lowers these to its own slot through the minimum checks in gchr_Chara.
		app.mst_chr_idx = (app.obj_chr_idx = 180);
		app.scr_hensu[97] = -1;
		this.fukidasi_ctrl(app, -1);
		this.kakoi_init(app);
		this.kotei_flo_init(app);
		this.ship_btn_ctrl_init(app);
		app.jidou_muki = -1;
		app.heal_auto_pha = 0;
		this.eat_data_init(app);
		app.tbox_wep_param[0] = 0;
		app.ply_next_move_not_cnt = 0;
		app.map_full_flg = 0;
		app.efe_end_next_pha = 0;
		app.tbox_wep_idx = 0;
	}
	/// <summary>
	/// Slots 180 and above are ignored. Some parameters are reused: char_str and char_def1 give the
	/// hit size in tiles, char_def2 and char_spd give position or draw offsets, char_dam picks a
	/// treasure-box item group, and char_think picks a row of think_flg_tbl. Ends with gchr_hig_get
	/// on the final position.
	/// </summary>
	private void gchr_Chara(gameSystem.GameLib app, int num, short x, short y, sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp, short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
	{
		// Row char_think - 1 holds the bits ORed into gchr_flg and gchr_flg2; char_think 0 adds
		// nothing, and only values 1 to 8 have a row.
		int[][] think_flg_tbl = new int[][]
		{
			new int[]
			{
				64,
				0
			},
			new int[]
			{
				256,
				0
			},
			new int[]
			{
				128,
				0
			},
			new int[]
			{
				128,
				8
			},
			new int[]
			{
				192,
				8
			},
			new int[]
			{
				2097152,
				0
			},
			new int[]
			{
				4194304,
				0
			},
			new int[]
			{
				8388608,
				0
			}
		};
		if (num < 180)
		{
			// Converts tiles to world units at 60 per tile, so tile (3, 4) becomes (180, 240).
			x *= 60;
			y *= 60;
			// For the player slot while worpFlg is set, the map's own placement is kept in
			// scr_hensu[1111], [1112] and [316], then replaced by worpPosX/worpPosY/worpMuki when
			// worpPosX is non-negative; worpFlg is cleared so this runs once.
			if (num == app.plyIdx && app.worpFlg != 0)
			{
				app.scr_hensu[1111] = x;
				app.scr_hensu[1112] = y;
				app.scr_hensu[316] = muki;
				if (app.worpPosX >= 0)
				{
					x = (short)app.worpPosX;
					y = (short)app.worpPosY;
					muki = app.worpMuki;
				}
				if (app.worpFlg == 2)
				{
					app.worpWalk = 0;
					app.quick_save_flg = 2;
				}
				app.worpFlg = 0;
			}
			app.gchr_spc[num] = -1;
			// Type 5 keeps move_type in gchr_spc; move types 5 and 6 are then handled as type 4
			// with move type 1, so they reach sp_chr_req below.
			if (char_type == 5)
			{
				app.gchr_spc[num] = move_type;
				switch (move_type)
				{
				case 5:
				case 6:
					char_type = 4;
					move_type = 1;
					break;
				}
			}
			app.gchr_eve[num] = (sbyte)char_eve;
			app.gchr_flg[num] |= 1;
			app.gchr_image_num[num] = image_num;
			app.gchr_ofs_x[num] = 0;
			app.gchr_ofs_y[num] = 0;
			// Values above 100 become a draw offset of value minus 100 and leave the position
			// alone; smaller values shift the position. char_def2 130 gives gchr_ofs_x 30, while
			// char_def2 30 adds 30 to x.
			if (char_def2 > 100)
			{
				app.gchr_ofs_x[num] = (sbyte)(char_def2 - 100);
			}
			else
			{
				x += (short)char_def2;
			}
			if (char_spd > 100)
			{
				app.gchr_ofs_y[num] = (sbyte)(char_spd - 100);
			}
			else
			{
				y += (short)char_spd;
			}
			// make_x/make_y are the spawn point that gchr_Reset returns to; for the player they
			// may be replaced below from saved continue data.
			short make_x;
			short make_y;
			app.gchr_make_x[num] = (make_x = x);
			app.gchr_make_y[num] = (make_y = y);
			app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
			app.gchr_make_ang[num] = (app.gchr_ang[num] = char_ang);
			app.gchr_move_type[num] = move_type;
			app.gchr_ptn_cnt[num] = 0;
			app.gchr_think_cnt[num] = 0;
			app.gchr_stp_cnt[num] = 0;
			app.gchr_muki_chg[num] = (app.gchr_act_cnt[num] = 0);
			app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
			app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
			app.gchr_char_type[num] = char_type;
			app.gchr_atr_type[num] = 1;
			app.gchr_atr_size_x[num] = (int)char_str * 60;
			app.gchr_atr_size_y[num] = (int)char_def1 * 60;
			if (char_think != 0)
			{
				app.gchr_flg[num] |= think_flg_tbl[(int)char_think - 1][0];
				app.gchr_flg2[num] |= think_flg_tbl[(int)char_think - 1][1];
			}
			// The byte is read unsigned; above 100 it sets bit 30 of gchr_flg and keeps value
			// minus 100, so char_alp -106 (150 unsigned) gives alpha 50 plus the flag.
			if (char_alp != 0)
			{
				int alp_work = (int)char_alp & 255;
				if (alp_work > 100)
				{
					char_alp = (sbyte)(alp_work - 100);
					app.gchr_flg[num] |= 1073741824;
				}
			}
			// Zero or out-of-range alpha becomes fully opaque 100, and 1 maps to 0.
			if (char_alp <= 0 || char_alp > 100)
			{
				char_alp = 100;
			}
			else if (char_alp == 1)
			{
				char_alp = 0;
			}
			app.gchr_alpha[num] = char_alp;
			// HP is stored at ten times the placed value: char_hp 5 gives 50.
			app.gchr_hp[num] = (app.gchr_hp_max[num] = (short)(char_hp * 10));
			app.gchr_spd[num] = 12;
			app.gchr_bas_spd[num] = 8;
			app.gchr_bef_z[num] = 0;
			app.gchr_z[num] = 0;
			app.gchr_object_z[num] = 0;
			app.gchr_old_z[num] = 0;
			app.gchr_make_z[num] = 0;
			app.gchr_add_pru[num] = 0;
			app.gchr_rot_add_frame[num] = 0;
			app.gchr_add_pru_cnt[num] = (app.gchr_rot_add[num] = 0);
			app.gchr_talk_flg[num] = -1;
			app.gchr_ang_idx[num] = 0;
			app.gchr_blend_add_cnt[num] = 0;
			// When continue_flg is set, position, spawn point and facing come from scr_hensu[294]
			// to [297] and [1110]; otherwise a nonzero worpWalk shifts the start. Either way the
			// final values are written back to those same entries, HP is fixed at 1, and
			// chara_worp and gctrl_play_make finish the setup.
			if (num == app.plyIdx)
			{
				app.con_mst_flg = 0;
				if (app.continue_flg != 0)
				{
					x = app.scr_hensu[294];
					app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
					y = app.scr_hensu[295];
					app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
					make_x = app.scr_hensu[296];
					make_y = app.scr_hensu[297];
					muki = (sbyte)app.scr_hensu[1110];
					app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
					app.gchr_make_ang[num] = (app.gchr_ang[num] = 0);
					app.con_mst_flg = 1;
					app.continue_flg = 0;
					app.quick_save_cansel = 0;
					app.ply_old_x = x;
					app.ply_old_y = y;
				}
				else if (app.worpWalk != 0)
				{
					// Even muki moves x by (muki - 1) steps, odd muki moves y by (2 - muki), with
					// each 4 of worpWalk counting as 60 units. worpWalk 8 with muki 0 gives x -
					// 120; with muki 3 it gives y - 60.
					if ((muki & 1) == 0)
					{
						x += (short)((muki - 1) * (app.worpWalk / 4) * 60);
						app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x));
					}
					else
					{
						y += (short)((2 - muki) * (app.worpWalk / 4) * 60);
						app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y));
					}
				}
				// Only for maps 0 to 2 is the player's start position also copied into
				// scr_hensu[251] and [252].
				if (app.scr_hensu[299] <= 2)
				{
					app.scr_hensu[251] = app.gchr_x[app.plyIdx];
					app.scr_hensu[252] = app.gchr_y[app.plyIdx];
				}
				app.gchr_hp[num] = 1;
				app.gchr_hp_max[num] = 1;
				app.scr_hensu[294] = x;
				app.scr_hensu[295] = y;
				app.scr_hensu[296] = (app.gchr_make_x[app.plyIdx] = make_x);
				app.scr_hensu[297] = (app.gchr_make_y[app.plyIdx] = make_y);
				app.scr_hensu[1110] = muki;
				this.chara_worp(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
				app.gchr_flg[num] |= 24576;
				app.gchr_atr_type[num] = 1;
				app.scr_hensu[242] = app.gchr_muki[app.plyIdx];
				this.gctrl_play_make(app, num);
			}
			else if (num == 1 && image_num == 107)
			{
				x = this.world_ride_pos_get(app, 0, 0);
				app.gchr_make_x[num] = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x)));
				y = this.world_ride_pos_get(app, 0, 1);
				app.gchr_make_y[num] = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y)));
				muki = (sbyte)this.world_ride_pos_get(app, 0, 2);
				app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
				app.gchr_make_ang[num] = (app.gchr_ang[num] = 0);
			}
			else if (num == 3 && image_num == 43)
			{
				x = this.world_ride_pos_get(app, 2, 0);
				app.gchr_make_x[num] = (app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = x)));
				y = this.world_ride_pos_get(app, 2, 1);
				app.gchr_make_y[num] = (app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = y)));
				muki = (sbyte)this.world_ride_pos_get(app, 2, 2);
				app.gchr_make_muki[num] = (app.gchr_muki[num] = (app.gchr_move_muki[num] = muki));
				app.gchr_make_ang[num] = (app.gchr_ang[num] = 0);
			}
			else if (image_num == 65 || image_num == 67)
			{
				if (app.tboxIdx == -1)
				{
					app.tboxIdx = num;
				}
				// The box number is the map's item base plus the slot's offset from the first box
				// slot. A box counts as opened only if that number is below 32, the offset is
				// below the map's item count, and bit tbox_num + 1 of the map's open record is
				// set. With base 4, first box slot 20 and slot 22, tbox_num is 6 and bit 7 is
				// tested.
				int item_num = this.get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
				int tbox_num = num - app.tboxIdx + item_num;
				int item_cnt = this.get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
				if (tbox_num < 32 && num - app.tboxIdx < item_cnt && this.sint_bit_get(app, app.scr_hensu, this.tbx_open_hen_idx_get(app, app.scr_hensu[299]), 2, tbox_num + 1) != 0)
				{
					this.tbx_open_set(app, num);
					this.mini_map_point_set(app, (int)x, (int)y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], -1);
				}
				else
				{
					gameSystem.ItemTbxPicChangeTbl itemTbxPicChangeTbl = this.getClassItemTbxPicChangeTbl(app, num);
					if (itemTbxPicChangeTbl != null)
					{
						app.gchr_image_num[num] = (sbyte)itemTbxPicChangeTbl.picCl;
					}
					// The mini-map marker kind is 3 for unopened boxes, -1 for opened ones and 2
					// for type-12 characters.
					this.mini_map_point_set(app, (int)x, (int)y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 3);
				}
				// Runs for opened and unopened boxes alike; char_dam - 1 selects the item group.
				this.map_item_max_add(app, (int)(char_dam - 1), tbox_num);
			}
			else if (char_type == 12)
			{
				this.mini_map_point_set(app, (int)app.gchr_x[num], (int)app.gchr_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 2);
			}
			else if (char_type == 13)
			{
				// Assigning 2 replaces any think bits placed in gchr_flg2 above. Move types 0 to 2
				// become type 2 with move type 1 and get bit 4, which gchr_chk_life treats as not
				// alive. Move type 0 records the last such slot; types 1 and 2 keep the lowest
				// one.
				app.gchr_flg2[num] = 2;
				switch (move_type)
				{
				case 0:
					app.worp_chr_idx = num;
					app.gchr_flg[num] |= 16;
					app.gchr_char_type[num] = 2;
					app.gchr_move_type[num] = 1;
					break;
				case 1:
					if (app.mst_chr_idx > num)
					{
						app.mst_chr_idx = num;
					}
					app.gchr_flg[num] |= 16;
					app.gchr_char_type[num] = 2;
					app.gchr_move_type[num] = 1;
					break;
				case 2:
					if (app.obj_chr_idx > num)
					{
						app.obj_chr_idx = num;
					}
					app.gchr_flg[num] |= 16;
					app.gchr_char_type[num] = 2;
					app.gchr_move_type[num] = 1;
					break;
				case 3:
					break;
				}
			}
			else if (char_type == 4)
			{
				this.sp_chr_req(app, num);
			}
			else if (move_type == 5)
			{
				this.mov_flor_init(app, num);
			}
			else if (move_type >= 10 && move_type <= 13)
			{
				// Move types 10 to 13 get HP 1 and speed 6 instead of the usual 12 and 8.
				app.gchr_hp[num] = 1;
				app.gchr_spd[num] = (app.gchr_bas_spd[num] = 6);
			}
			this.gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
		}
	}
	/// <summary>
	/// Switches a box to its opened picture and sets bit 29 of gchr_flg. picOp from the slot's
	/// ItemTbxPicChangeTbl wins when present; otherwise pic_tbl maps 65 to 66 and 67 to 68 up to
	/// the -1 end marker, and any other image becomes 0.
	/// </summary>
	private void tbx_open_set(gameSystem.GameLib app, int num)
	{
		sbyte[][] pic_tbl = new sbyte[][]
		{
			new sbyte[]
			{
				65,
				66
			},
			new sbyte[]
			{
				67,
				68
			},
			new sbyte[]
			{
				-1,
				0
			}
		};
		int i = 0;
		sbyte open_pic = 0;
		gameSystem.ItemTbxPicChangeTbl itemTbxPicChangeTbl = this.getClassItemTbxPicChangeTbl(app, num);
		if (itemTbxPicChangeTbl != null)
		{
			open_pic = (sbyte)itemTbxPicChangeTbl.picOp;
		}
		else
		{
			while (pic_tbl[i][0] != -1)
			{
				if (app.gchr_image_num[num] == pic_tbl[i][0])
				{
					open_pic = pic_tbl[i][1];
					break;
				}
				i++;
			}
		}
		app.gchr_image_num[num] = open_pic;
		app.gchr_flg[num] |= 536870912;
	}
	/// <summary>
	/// Joins the map's two 16-bit words with the second word high: a first word of 3 and a second
	/// word of 1 give 65539.
	/// </summary>
	private int tbx_bit_data_get(gameSystem.GameLib app, int mapNum)
	{
		int i;
		int hen_idx = this.tbx_open_hen_idx_get(app, mapNum);
		int bit_data = 0;
		for (i = 1; i >= 0; i--)
		{
			bit_data <<= 16;
			bit_data |= (app.scr_hensu[hen_idx + i] & 65535);
		}
		return bit_data;
	}
	/// <summary>
	/// Two words per map: map 0 starts at 319 and map 36 at 391, then map 37 continues at 1680 and
	/// map 38 at 1682.
	/// </summary>
	private int tbx_open_hen_idx_get(gameSystem.GameLib app, int map_num)
	{
		int result;
		if (map_num < 37)
		{
			result = 319 + map_num * 2;
		}
		else
		{
			result = 1680 + (map_num - 37) * 2;
		}
		return result;
	}
	private bool gchr_chk_life(gameSystem.GameLib app, int num)
	{
		bool result;
		// Bit 0 must be set and bit 4 clear; gchr_Chara sets bit 0 on every placed slot and bit 4
		// on the type-13 cases.
		if ((app.gchr_flg[num] & 17) == 1)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
	private void gchr_Reset(gameSystem.GameLib app, int num)
	{
		// The hit attribute is cleared at the current position before the move, since clearing
		// after it would clear the spawn area instead.
		this.set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = app.gchr_make_x[num]));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = app.gchr_make_y[num]));
		app.gchr_muki[num] = (app.gchr_move_muki[num] = app.gchr_make_muki[num]);
		app.gchr_ang[num] = app.gchr_make_ang[num];
	}
	private void top_draw_chr_init(gameSystem.GameLib app)
	{
		app.top_draw_cnt = 0;
	}
	/// <summary>
	/// Entries past the second are dropped until top_draw_chr_init resets the count; the current
	/// trans_mode is captured so the replay uses it.
	/// </summary>
	private void top_draw_chr_req(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int img_mode)
	{
		if (app.top_draw_cnt < 2)
		{
			int top_draw_cnt = app.top_draw_cnt;
			app.top_draw_idx[top_draw_cnt] = idx;
			app.top_draw_x[top_draw_cnt] = x;
			app.top_draw_y[top_draw_cnt] = y;
			app.top_draw_pat[top_draw_cnt] = pat;
			app.top_draw_alpha[top_draw_cnt] = alpha;
			app.top_draw_rgb_alpha[top_draw_cnt] = rgb_alpha;
			app.top_draw_kage[top_draw_cnt] = kage;
			app.top_draw_mode[top_draw_cnt] = app.trans_mode;
			app.top_draw_img_mode[top_draw_cnt] = (short)img_mode;
			app.top_draw_cnt++;
		}
	}
	/// <summary>
	/// For img_mode 0, chr_draw_scale_half_flg is raised around the call; img_mode 2 leaves it
	/// clear. Any other mode draws pat directly through draw_ptn_sub2. Entries with both alphas at
	/// 100 use draw_chr, the rest draw_chr_alpha, and trans_mode is reset to 0 at the end.
	/// </summary>
	private void top_draw_chr_disp(gameSystem.GameLib app)
	{
		for (int i = 0; i < app.top_draw_cnt; i++)
		{
			app.trans_mode = app.top_draw_mode[i];
			if (app.top_draw_alpha[i] == 100 && app.top_draw_rgb_alpha[i] == 100)
			{
				if (app.top_draw_img_mode[i] == 0 || app.top_draw_img_mode[i] == 2)
				{
					if (app.top_draw_img_mode[i] == 0)
					{
						this.chr_draw_scale_half_flg = 1;
					}
					this.draw_chr(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_kage[i], 0);
					this.chr_draw_scale_half_flg = 0;
				}
				else
				{
					this.draw_ptn_sub2(app, (int)app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
				}
			}
			else if (app.top_draw_img_mode[i] == 0 || app.top_draw_img_mode[i] == 2)
			{
				if (app.top_draw_img_mode[i] == 0)
				{
					this.chr_draw_scale_half_flg = 1;
				}
				this.draw_chr_alpha(app, app.top_draw_idx[i], app.top_draw_x[i], app.top_draw_y[i], app.top_draw_pat[i], app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], app.top_draw_kage[i], 0);
				this.chr_draw_scale_half_flg = 0;
			}
			else
			{
				this.draw_ptn_sub2(app, (int)app.top_draw_pat[i], app.top_draw_x[i], app.top_draw_y[i], 100, 100, 0, app.top_draw_alpha[i], app.top_draw_rgb_alpha[i], 0, 0, 0, 0, 0, 0);
			}
		}
		app.trans_mode = 0;
	}
	/// <summary>
	/// chr_ptn holds six values per pattern, in this order: source x, source y, width, height, x
	/// offset and y offset. Pattern 2 reads chr_ptn[12] to [17].
	/// </summary>
	private void draw_chr_alpha(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
	{
		int scale = 100;
		pat = (short)((int)pat * 6);
		int ht = (int)this.chr_ptn[(int)(pat + 3)];
		int ofs_x = (int)this.chr_ptn[(int)(pat + 4)];
		int ofs_y = (int)this.chr_ptn[(int)(pat + 5)];
		int wd = (int)this.chr_ptn[(int)(pat + 2)];
		int left_lim = -this.screen_ofx;
		int right_lim = app.scr_put_dot_size_x;
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			left_lim = -this.screen_ofx - this.screen_width / 2;
			right_lim = app.scr_put_dot_size_x + this.screen_width / 2;
		}
		// If the right edge passes right_lim, the width is trimmed and the draw returns when
		// nothing is left. A sprite that ends at or before left_lim is skipped.
		if (x - ofs_x + wd > right_lim)
		{
			wd = right_lim - (x - ofs_x);
			if (wd <= 0)
			{
				return;
			}
		}
		else if (x - ofs_x + wd <= left_lim)
		{
			return;
		}
		x += (int)app.scr_ofs_x;
		y += (int)app.scr_ofs_y;
		if (kage != 0)
		{
			// The shadow is pattern 289 at 70 percent of the sprite's alpha, so alpha 50 gives 35.
			int kage_alpha = 70 * alpha / 100;
			this.draw_ptn_sub2(app, 289, x + 11 - ofs_x, y + 36 + kage_ofy, 100, 100, 0, kage_alpha, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		int rot_cx = 0;
		int rot_cy = 0;
		// The low two bits of trans_mode pick a quarter-turn rotation about the pattern centre: 1
		// gives 90, 2 gives 180, 3 gives 270. Mode 4 flips the sprite instead.
		int rot = app.trans_mode & 3;
		if (rot != 0)
		{
			wd = (int)this.chr_ptn[(int)(pat + 2)];
			rot *= 90;
			rot_cx = wd / 2;
			rot_cy = ht / 2;
		}
		int material_mode = 0;
		if (this.shared_data.alpha_mode == 1)
		{
			material_mode = 4096;
		}
		if (this.chr_draw_scale_half_flg != 0)
		{
			scale = 50;
		}
		this.SprReqSub(this.shared_data.all_img[idx], x - ofs_x, y - ofs_y, (int)this.chr_ptn[(int)pat], (int)this.chr_ptn[(int)(pat + 1)], (int)this.chr_ptn[(int)(pat + 2)], ht, rot_cx, rot_cy, scale, scale, rot, -1, material_mode, alpha, rgb_alpha);
		// The flip flag is cleared after every draw so it cannot apply to the next sprite.
		this.shared_data.sprite_hanten_flg = 0;
	}
	/// <summary>
	/// Uses the same culling as draw_chr_alpha. The shadow has a fixed alpha of 70 at x + 9, y +
	/// 34, and type-1 images are cut through IdrawImageNumCut.
	/// </summary>
	private void draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int kage, int kage_ofy)
	{
		int[] rect = new int[4];
		pat = (short)((int)pat * 6);
		int ht = (int)this.chr_ptn[(int)(pat + 3)];
		int ofs_x = (int)this.chr_ptn[(int)(pat + 4)];
		int ofs_y = (int)this.chr_ptn[(int)(pat + 5)];
		int wd = (int)this.chr_ptn[(int)(pat + 2)];
		int left_lim = -this.screen_ofx;
		int right_lim = app.scr_put_dot_size_x;
		if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
		{
			left_lim = -this.screen_ofx - this.screen_width / 2;
			right_lim = app.scr_put_dot_size_x + this.screen_width / 2;
		}
		if (x - ofs_x + wd > right_lim)
		{
			wd = right_lim - (x - ofs_x);
			if (wd <= 0)
			{
				return;
			}
		}
		else if (x - ofs_x + wd <= left_lim)
		{
			return;
		}
		x += (int)app.scr_ofs_x;
		y += (int)app.scr_ofs_y;
		if (kage != 0)
		{
			this.draw_ptn_sub2(app, 289, x + 9 - ofs_x, y + 36 - 2 + kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		}
		if (app.trans_mode == 4)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1)
		{
			this.IdrawImageNumCut(idx, x - ofs_x, y - ofs_y, (int)this.chr_ptn[(int)pat], (int)this.chr_ptn[(int)(pat + 1)], (int)this.chr_ptn[(int)(pat + 2)], ht);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			int dst_x = x - ofs_x;
			int dst_y = y - ofs_y;
			rect[0] = (int)this.chr_ptn[(int)pat];
			rect[1] = (int)this.chr_ptn[(int)(pat + 1)];
			int cut_wd = wd;
			int cut_ht = ht;
			if (dst_x < 0)
			{
				cut_wd += dst_x;
				dst_x = 0;
			}
			if (dst_y < 0)
			{
				cut_ht += dst_y;
				dst_y = 0;
			}
			if (cut_wd > 0 && cut_ht > 0)
			{
				rect[2] = (int)this.chr_ptn[(int)(pat + 2)];
				rect[3] = (int)this.chr_ptn[(int)(pat + 3)];
			}
		}
		this.shared_data.sprite_hanten_flg = 0;
	}
	/// <summary>
	/// For type-2 images, flg is read as a single bit and mapped to a trans_mode: 1, 2, 4, 8, 16,
	/// 32 and 64 become modes 1 to 7, and anything else becomes 0. flg 8 also sets the flip flag.
	/// </summary>
	private void draw_chr_trans(gameSystem.GameLib app, int idx, int x, int y, short[] tbl, int flg, int alpha)
	{
		int[] rect = new int[4];
		int ht = (int)tbl[3];
		int ofs_x = (int)tbl[4];
		int ofs_y = (int)tbl[5];
		if (flg == 8)
		{
			this.shared_data.sprite_hanten_flg = 1;
		}
		if (app.img_type_tbl[idx] == 1)
		{
			this.IdrawImageNumCut(idx, x - ofs_x, y - ofs_y, (int)tbl[0], (int)tbl[1], (int)tbl[2], ht);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			if (flg == 1)
			{
				app.trans_mode = 1;
			}
			else if (flg == 2)
			{
				app.trans_mode = 2;
			}
			else if (flg == 4)
			{
				app.trans_mode = 3;
			}
			else if (flg == 8)
			{
				app.trans_mode = 4;
			}
			else if (flg == 16)
			{
				app.trans_mode = 5;
			}
			else if (flg == 32)
			{
				app.trans_mode = 6;
			}
			else if (flg == 64)
			{
				app.trans_mode = 7;
			}
			else
			{
				app.trans_mode = 0;
			}
			int dst_x = x - ofs_x;
			int dst_y = y - ofs_y;
			rect[0] = (int)tbl[0];
			rect[1] = (int)tbl[1];
			rect[2] = (int)tbl[2];
			int cut_wd = rect[2];
			rect[3] = (int)tbl[3];
			int cut_ht = rect[3];
			if (dst_x < 0)
			{
				cut_wd += dst_x;
				dst_x = 0;
			}
			if (dst_y < 0)
			{
				cut_ht += dst_y;
				dst_y = 0;
			}
			// Odd modes swap the clipped width and height.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				rect[2] = cut_wd;
				cut_wd = cut_ht;
				cut_ht = rect[2];
			}
			if (cut_wd > 0 && cut_ht > 0)
			{
				app.trans_mode = 0;
			}
		}
		this.shared_data.sprite_hanten_flg = 0;
	}
	private void draw_chr_tbl(gameSystem.GameLib app, int idx, int x, int y, short[] tbl)
	{
		int ht = (int)tbl[3];
		int ofs_x = (int)tbl[4];
		int ofs_y = (int)tbl[5];
		if (app.img_type_tbl[idx] == 1)
		{
			this.IdrawImageNumCut(idx, x - ofs_x, y - ofs_y, (int)tbl[0], (int)tbl[1], (int)tbl[2], ht);
		}
		else if (app.img_type_tbl[idx] == 2)
		{
			int[] rect = new int[4];
			int dst_x = x - ofs_x;
			int dst_y = y - ofs_y;
			rect[0] = (int)tbl[0];
			rect[1] = (int)tbl[1];
			rect[2] = (int)tbl[2];
			int cut_wd = rect[2];
			rect[3] = (int)tbl[3];
			int cut_ht = rect[3];
			if (dst_x < 0)
			{
				cut_wd += dst_x;
				dst_x = 0;
			}
			if (dst_y < 0)
			{
				cut_ht += dst_y;
				dst_y = 0;
			}
			if (cut_wd > 0 && cut_ht > 0)
			{
			}
		}
	}
	/// <summary>
	/// If bit 15 of image_ptn[chr] is clear, it names a chr_ptn_tbl row, and the column is muki * 4
	/// + cnt / 6; muki 2 with cnt 13 gives column 10. If bit 15 is set, the low 15 bits are the
	/// pattern itself.
	/// </summary>
	private int chr_pat_get(gameSystem.GameLib app, int chr, int muki, int cnt)
	{
		int pat = app.image_ptn[chr];
		return this.chr_pat_get_sub(app, pat, muki, cnt);
	}
	private int chr_pat_get_sub(gameSystem.GameLib app, int pat, int muki, int cnt)
	{
		if ((pat & 32768) == 0)
		{
			pat = (int)this.chr_ptn_tbl[pat][muki * 4 + cnt / 2 / 3];
		}
		else
		{
			pat &= 32767;
		}
		return pat;
	}
	private void gchr_draw_chr(gameSystem.GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage, int kage_ofy)
	{
		// The plain path is taken only when both alphas are 100 and alpha_mode is not 1, so alpha
		// mode 1 always reaches draw_chr_alpha and its material mode.
		if (alpha == 100 && rgb_alpha == 100 && this.shared_data.alpha_mode != 1)
		{
			this.draw_chr(app, idx, x, y, pat, kage, kage_ofy);
		}
		else
		{
			this.draw_chr_alpha(app, idx, x, y, pat, alpha, rgb_alpha, kage, kage_ofy);
		}
	}
}
