/*
 * Handles how battle characters are shown: their positions, scale tweens, background choice, and
 * playback through Unity's legacy Animation component. Party members (index below btl_ply_max) map
 * to a scene object through scr_hensu[1050 + area]. Enemies map to object 9 plus their offset past
 * btl_ply_max. Several fixed-size request tables are filled by the set/req2 methods and drained by
 * the matching chk methods, which count each slot's wait down on every call and act once it
 * reaches zero. cobj_ani_type keeps the looping or clamp-forever motion each object should hold,
 * and chr_ani_chg_chk restarts that motion when it has stopped.
 */
using UnityEngine;

public partial class gameSystem{
	/// <summary>
	/// Each background pattern holds the four values 0, 0, 960, 640. btl_map_png_set passes the one
	/// matching the field number to image_ptn_set_name_png.
	/// </summary>
	private short[] btbg00_ptn = { 0, 0, 960, 640 };
	private short[] btbg01_ptn = { 0, 0, 960, 640 };
	private short[] btbg02_ptn = { 0, 0, 960, 640 };
	private short[] btbg03_ptn = { 0, 0, 960, 640 };
	private short[] btbg04_ptn = { 0, 0, 960, 640 };
	private short[] btbg05_ptn = { 0, 0, 960, 640 };
	private short[] btbg06_ptn = { 0, 0, 960, 640 };
	private short[] btbg07_ptn = { 0, 0, 960, 640 };
	private short[] btbg08_ptn = { 0, 0, 960, 640 };
	private short[] btbg09_ptn = { 0, 0, 960, 640 };
	private short[] btbg10_ptn = { 0, 0, 960, 640 };
	private short[] btbg11_ptn = { 0, 0, 960, 640 };
	private short[] btbg12_ptn = { 0, 0, 960, 640 };
	private short[] btbg13_ptn = { 0, 0, 960, 640 };
	private short[] btbg14_ptn = { 0, 0, 960, 640 };
	private short[] btbg15_ptn = { 0, 0, 960, 640 };
	private short[] btbg16_ptn = { 0, 0, 960, 640 };
	private short[] btbg17_ptn = { 0, 0, 960, 640 };
	private short[] btbg18_ptn = { 0, 0, 960, 640 };
	/// <summary>
	/// Indexed by btl_chr_img_no, so image numbers must stay below 256. emy_pos_get_sub adds entry
	/// [pos] only for pos 0 to 2.
	/// </summary>
	private float[][] monster_pos_hosei = fill_rows(256, new float[3]);	// 画像番号ごとの x,y,z 補正
	/// <summary>
	/// efe_pos_hosei_chk skips bone centering when the entry is "". Otherwise it searches the enemy
	/// object's transforms for a child with exactly this name.
	/// </summary>
	private string[] btl_mon_cen_bone_tbl = fill_tbl(256, "");	// "" は中心ボーンなし
	/// <summary>
	/// Built as the strings "0" up to KEY_DIR_31 - 1, so a motion's index and its clip name match.
	/// cobj_ani_type stores these indexes as a byte.
	/// </summary>
	private string[] anime_name_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, KEY_DIR_31), i => i.ToString()));	// 戦闘モーション名 (番号順)
	/// <summary>
	/// Motion indexes that chr_ani_chg_chk stops when they differ from the recorded motion. It
	/// starts empty, so that stop loop does nothing until entries are added.
	/// </summary>
	private int[] chk_ani_name_tbl_idx_list = new int[0];
	/// <summary>
	/// Identity map from field number to background 0-18, so map_num passed to btl_map_num_set must
	/// be below 19.
	/// </summary>
	private sbyte[] btl_btbg_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 19), i => (sbyte)i));	// 固定フィールド → 背景 0-18
	/// <summary>
	/// Row format read by btl_map_num_set: a background number, then scr_stop indexes, then -1,
	/// repeated. For example, {5, 2, 3, -1, 7, 0, -1} picks background 5 inside stop area 2 or 3,
	/// and 7 inside area 0.
	/// </summary>
	private sbyte[][] btl_btbg_chg_tbl = fill_rows(19, new sbyte[]{ -1 });	// 先頭が負: 場所による切り替えなし
	/// <summary>
	/// Effect numbers for which efe_pos_hosei_chk does not move the effect onto the enemy's center
	/// bone. When empty, every effect number uses the bone.
	/// </summary>
	private short[] non_center_mov_efe_tbl = new short[0];
	/// <summary>
	/// Slot columns are [0] character index or -1 when free, [1] tween length in frames, [2] start
	/// delay, [3] frames elapsed. The float row holds [0] target and [1] start. Each frame, rate is
	/// the sum over j &lt; n of 1.5/d - j/d², an ease-out. For d = 4 the frames give 0, 0.375,
	/// 0.6875, 0.9375, then 1.125, which Lerp clamps to the target. On that last frame the slot is
	/// freed and btl_chr_scale keeps |target.x| and target.y. chr_move_flg is raised while any slot
	/// is busy, including during the delay.
	/// </summary>
	private void btl_chr_scale_req_chk2(gameSystem.GameLib app)
	{
		int i;
		int j;
		int obj_idx = 0;
		for (i = 0; i < KEY_DIR_16; i++)
		{
			if (app.btl_chr_scale_req2[i,0] != -1)
			{
				app.chr_move_flg = true;
				if (app.btl_chr_scale_req2[i,2] == 0)
				{
					int chr_idx = app.btl_chr_scale_req2[i,0];
					if (chr_idx < app.btl_ply_max)
					{
						// Party members are addressed through scr_hensu by battle area, while
						// enemies use object 9 onward.
						obj_idx = (int)app.scr_hensu[1050 + app.btl_chr_area[chr_idx]];
					}
					else
					{
						obj_idx = 9 + chr_idx - app.btl_ply_max;
					}
					float step = 1.0f / app.btl_chr_scale_req2[i,1];
					float rate = 0.0f;
					for (j = 0; j < app.btl_chr_scale_req2[i,3]; j++)
					{
						rate += step * 1.5f - step * j / app.btl_chr_scale_req2[i,1];
					}
					Vector3 scale = Vector3.Lerp(app.btl_chr_scale_req2f[i,1], app.btl_chr_scale_req2f[i,0], rate);
					if (app.btl_chr_scale_req2[i,3] >= app.btl_chr_scale_req2[i,1])
					{
						app.btl_chr_scale[chr_idx,0] = absf(app.btl_chr_scale_req2f[i,0].x);
						app.btl_chr_scale[chr_idx,1] = app.btl_chr_scale_req2f[i,0].y;
						rate = 0.0f;
						app.btl_chr_scale_req2[i,0] = -1;
						app.btl_chr_scale_req2[i,1] = -1;
						app.btl_chr_scale_req2[i,2] = -1;
						app.btl_chr_scale_req2[i,3] = -1;
						app.btl_chr_scale_req2f[i,0] = Vector3.zero;
						app.btl_chr_scale_req2f[i,1] = Vector3.zero;
					}
					else
					{
						app.btl_chr_scale_req2[i,3] = (short)(app.btl_chr_scale_req2[i,3] + 1);
					}
					// Runs on every active frame, including the final one, so the object ends
					// exactly at the target scale. Z always comes from the stored btl_chr_scale,
					// never from the tween.
					M_postScale(obj_idx, scale.x, scale.y, app.btl_chr_scale[chr_idx,2]);
				}
				else
				{
					app.btl_chr_scale_req2[i,2] = (short)(app.btl_chr_scale_req2[i,2] - 1);
				}
			}
		}
	}
	/// <summary>
	/// The monster size comes from column 1 of that enemy's monster_dat_tbl row, which is indexed
	/// by the enemy's offset past the party.
	/// </summary>
	private float emy_pos_get(gameSystem.GameLib app, int emy_idx, int area, int pos)
	{
		return emy_pos_get_sub(app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx - app.btl_ply_max][1]);
	}
	/// <summary>
	/// Rows 0-8 of btl_mon_pos_dat are base positions. Sizes 1, 4, 2 and 8 use the same area
	/// shifted by 9, 18, 27 and 36. For example, size 4 in area 2 reads row 20. Any other size, or
	/// an area of 9 or more, reads row area directly. Only pos 0-2 (x, y, z) get the per-image
	/// correction added.
	/// </summary>
	private float emy_pos_get_sub(gameSystem.GameLib app, int emy_idx, int area, int pos, int size)
	{
		float pos_val = btl_mon_pos_dat[area,pos];
		if (size == 1 && area < 9)
		{
			pos_val = btl_mon_pos_dat[area + 9,pos];
		}
		else if (size == 4 && area < 9)
		{
			pos_val = btl_mon_pos_dat[area + 18,pos];
		}
		else if (size == 2 && area < 9)
		{
			pos_val = btl_mon_pos_dat[area + 27,pos];
		}
		else if (size == 8 && area < 9)
		{
			pos_val = btl_mon_pos_dat[area + 36,pos];
		}
		if (pos < 3)
		{
			pos_val += monster_pos_hosei[(int)app.btl_chr_img_no[emy_idx]][pos];
		}
		return pos_val;
	}
	/// <summary>
	/// A nonzero mode always applies the flag and status counter 16 (both values set to num). With
	/// mode 0, a nonzero result from soubi_kouka_chk_sub for 124 replaces them with a dam_draw_req
	/// using 28 after wait frames.
	/// </summary>
	private void dcount_dat_set(gameSystem.GameLib app, int idx, int num, int wait, int mode = 0)
	{
		if (mode != 0 || soubi_kouka_chk_sub(app, idx, 124, 1) == 0)
		{
			btl_chr_flg_set(app, idx, 67108864);
			stat_counter_set(app, idx, 16, num, num);
		}
		else
		{
			dam_draw_req(app, idx, 0, 0, 28, wait);
		}
	}
	private void btl_chr_material_load()
	{
	}
	/// <summary>
	/// Lowers visible party members and, while btl_short_cut_num is below 16, all enemies by 60 in
	/// y. btl_end_fbx_mov_reset puts them back at the same x and z. Enemy areas are passed minus 6
	/// to get their btl_mon_pos_dat row.
	/// </summary>
	private void btl_end_fbx_mov(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_alpha[i] != 0)
			{
				// Party x is the stored base x plus btl_chr_pos times -0.6, the same offset used
				// by btl_alpha_pos_reset and efe_pos_set.
				M_postTranslate2((int)app.scr_hensu[1050 + app.btl_chr_area[i]], app.btl_chr_pos_dat[i,0] + app.btl_chr_pos[i] * -0.6f, app.btl_chr_pos_dat[i,1] - 60.0f, app.btl_chr_pos_dat[i,2]);
			}
		}
		if (app.btl_short_cut_num < 16)
		{
			i = app.btl_ply_max;
			while (i < app.btl_chr_max)
			{
				M_postTranslate2(9 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 1) - 60.0f, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 2) + app.btl_chr_pos_ofsz[i]);
				i++;
			}
		}
	}
	/// <summary>
	/// Unlike btl_end_fbx_mov, the enemy loop here is not gated on btl_short_cut_num, so enemies
	/// are always restored to their unshifted y.
	/// </summary>
	private void btl_end_fbx_mov_reset(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_alpha[i] != 0)
			{
				M_postTranslate2((int)app.scr_hensu[1050 + app.btl_chr_area[i]], app.btl_chr_pos_dat[i,0] + app.btl_chr_pos[i] * -0.6f, app.btl_chr_pos_dat[i,1], app.btl_chr_pos_dat[i,2]);
			}
		}
		i = app.btl_ply_max;
		while (i < app.btl_chr_max)
		{
			M_postTranslate2(9 + i - app.btl_ply_max, emy_pos_get(app, i, app.btl_chr_area[i] - 6, 0), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 1), emy_pos_get(app, i, app.btl_chr_area[i] - 6, 2) + app.btl_chr_pos_ofsz[i]);
			i++;
		}
	}
	private void btl_3d_map_read(int field_num, int mode)
	{
	}
	/// <summary>
	/// Field numbers 0-18 load pattern btbgNN with image number 50 + field. Any other value loads
	/// nothing.
	/// </summary>
	private void btl_map_png_set(gameSystem.GameLib app, int field_num)
	{
		if (field_num == 0)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg00_ptn, 1408, 50, 120);
		}
		else if (field_num == 1)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg01_ptn, 1408, 51, 120);
		}
		else if (field_num == 2)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg02_ptn, 1408, 52, 120);
		}
		else if (field_num == 3)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg03_ptn, 1408, 53, 120);
		}
		else if (field_num == 4)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg04_ptn, 1408, 54, 120);
		}
		else if (field_num == 5)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg05_ptn, 1408, 55, 120);
		}
		else if (field_num == 6)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg06_ptn, 1408, 56, 120);
		}
		else if (field_num == 7)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg07_ptn, 1408, 57, 120);
		}
		else if (field_num == 8)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg08_ptn, 1408, 58, 120);
		}
		else if (field_num == 9)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg09_ptn, 1408, 59, 120);
		}
		else if (field_num == 10)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg10_ptn, 1408, 60, 120);
		}
		else if (field_num == 11)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg11_ptn, 1408, 61, 120);
		}
		else if (field_num == 12)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg12_ptn, 1408, 62, 120);
		}
		else if (field_num == 13)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg13_ptn, 1408, 63, 120);
		}
		else if (field_num == 14)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg14_ptn, 1408, 64, 120);
		}
		else if (field_num == 15)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg15_ptn, 1408, 65, 120);
		}
		else if (field_num == 16)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg16_ptn, 1408, 66, 120);
		}
		else if (field_num == 17)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg17_ptn, 1408, 67, 120);
		}
		else if (field_num == 18)
		{
			image_ptn_set_name_png(app, "set", KEY_DIR_18, btbg18_ptn, 1408, 68, 120);
		}
	}
	/// <summary>
	/// First finds the first scr_stop rectangle holding the player, using half-open bounds: x in
	/// [r0, r2) and y in [r1, r3). If none matches, scr_stop_cnt stays 9999 and the table
	/// background is kept. Otherwise the row's groups are scanned in order, and the first group
	/// listing that rectangle index supplies the background.
	/// </summary>
	private int btl_map_num_set(gameSystem.GameLib app, int map_num)
	{
		int i;
		int j;
		int bg_num = (int)btl_btbg_tbl[map_num];
		int k;
		int scr_stop_cnt = 9999;
		if (btl_btbg_chg_tbl[map_num][0] >= 0)
		{
			i = 0;
			while (i < app.scr_stop_cnt)
			{
				if (app.gchr_x[app.plyIdx] >= app.scr_stop[i][0] && app.gchr_x[app.plyIdx] < app.scr_stop[i][2] && app.gchr_y[app.plyIdx] >= app.scr_stop[i][1] && app.gchr_y[app.plyIdx] < app.scr_stop[i][3])
				{
					scr_stop_cnt = i;
					break;
				}
				i++;
			}
			if (scr_stop_cnt < app.scr_stop_cnt)
			{
				i = 0;
				j = 0;
				while (i < btl_btbg_chg_tbl[map_num].Length)
				{
					k = (int)btl_btbg_chg_tbl[map_num][i++];
					// Reads until the group's -1, so every group must end with -1 or the index
					// runs past the row.
					while ((int)btl_btbg_chg_tbl[map_num][i++] != -1)
					{
						if ((int)btl_btbg_chg_tbl[map_num][i - 1] == scr_stop_cnt)
						{
							j = -1;
							break;
						}
					}
					if (j == -1)
					{
						bg_num = k;
						break;
					}
				}
			}
		}
		return bg_num;
	}
	/// <summary>
	/// Takes the first free slot of 45. If all are busy, the request is dropped silently.
	/// </summary>
	private void obj_ani_end_set2(gameSystem.GameLib app, int obj_idx, string ani_name, int wait)
	{
		int i;
		for (i = 0; i < 45; i++)
		{
			if (app.obj_ani_end_req_dat[i,0] == -1)
			{
				app.obj_ani_end_req_dat[i,0] = obj_idx;
				app.obj_ani_end_req_dat[i,1] = wait;
				app.obj_ani_end_req_name[i] = ani_name;
				break;
			}
		}
	}
	/// <summary>
	/// A wait of N stops the clip on the (N+1)th call. The slot is freed even when the object no
	/// longer exists.
	/// </summary>
	private void obj_ani_end_set_chk(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < 45; i++)
		{
			if (app.obj_ani_end_req_dat[i,0] != -1)
			{
				if (app.obj_ani_end_req_dat[i,1] == 0)
				{
					if (GSYS.cobj_data_obj[app.obj_ani_end_req_dat[i,0]] != null)
					{
						GSYS.cobj_data_obj[app.obj_ani_end_req_dat[i,0]].GetComponent<Animation>().Stop(app.obj_ani_end_req_name[i]);
					}
					app.obj_ani_end_req_dat[i,0] = -1;
					app.obj_ani_end_req_dat[i,1] = 0;
					app.obj_ani_end_req_name[i] = "";
				}
				else
				{
					app.obj_ani_end_req_dat[i,1]--;
				}
			}
		}
	}
	/// <summary>
	/// Returns mmode as given, so callers get back the index they passed.
	/// </summary>
	private int motion_chg_chk(gameSystem.GameLib app, int idx, int mmode)
	{
		return mmode;
	}
	/// <summary>
	/// Applies only to living party members without flag bit 4 whose recorded motion is nonzero.
	/// The motion is replayed with Play whenever a listed motion had to be stopped, or when the
	/// recorded motion is no longer playing.
	/// </summary>
	private void chr_ani_chg_chk(gameSystem.GameLib app)
	{
		for (int i = 0; i < app.btl_ply_max; i++)
		{
			int obj_idx = (int)app.scr_hensu[1050 + app.btl_chr_area[i]];
			if ((app.btl_chr_flg[i] & 4) == 0 && (int)app.btl_chr_hp[i] > 0 && (int)cobj_ani_type[obj_idx] > 0)
			{
				int stop_cnt = 0;
				int[] idx_list = chk_ani_name_tbl_idx_list;
				for (int j = 0; j < idx_list.Length; j++)
				{
					int ani_idx = idx_list[j];
					if (GSYS.cobj_data_obj[obj_idx] != null && motion_chg_chk(app, i, ani_idx) != (int)cobj_ani_type[obj_idx])
					{
						GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Stop(anime_name_tbl[motion_chg_chk(app, i, ani_idx)]);
						stop_cnt++;
					}
				}
				if (stop_cnt != 0 || (GSYS.cobj_data_obj[obj_idx] != null && !GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().IsPlaying(anime_name_tbl[(int)cobj_ani_type[obj_idx]])))
				{
					btl_obj_animation_req(obj_idx, anime_name_tbl[(int)cobj_ani_type[obj_idx]], 0f, 0);
				}
			}
		}
	}
	/// <summary>
	/// Stops the named clip at once. Missing objects are ignored.
	/// </summary>
	private void obj_ani_end_set(gameSystem.GameLib app, int obj_idx, string ani_name)
	{
		if (GSYS.cobj_data_obj[obj_idx] != null)
		{
			GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Stop(ani_name);
		}
	}
	/// <summary>
	/// Slots hold [0] motion index or -1, [1] object index, [2] wait. They are sbyte, so all three
	/// must fit in -128..127.
	/// </summary>
	private void obj_ani_end_chk(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < 45; i++)
		{
			if (app.chr_ani_end_req[i,0] != -1)
			{
				if (app.chr_ani_end_req[i,2] != 0)
				{
					app.chr_ani_end_req[i,2] = (sbyte)(app.chr_ani_end_req[i,2] - 1);
				}
				else
				{
					// Stops the motion by its table name, then frees the slot by resetting the
					// object and wait to 0.
					obj_ani_end_set(app, (int)app.chr_ani_end_req[i,1], anime_name_tbl[(int)app.chr_ani_end_req[i,0]]);
					app.chr_ani_end_req[i,0] = -1;
					app.chr_ani_end_req[i,1] = app.chr_ani_end_req[i,2] = 0;
				}
			}
		}
	}
	/// <summary>
	/// Also clears cobj_ani_type when it still records this motion, so chr_ani_chg_chk does not
	/// restart a motion that is due to stop.
	/// </summary>
	private void obj_ani_end_set(gameSystem.GameLib app, int no, int obj_idx, int wait)
	{
		int i;
		for (i = 0; i < 45; i++)
		{
			if (app.chr_ani_end_req[i,0] == -1)
			{
				app.chr_ani_end_req[i,0] = (sbyte)no;
				app.chr_ani_end_req[i,1] = (sbyte)obj_idx;
				app.chr_ani_end_req[i,2] = (sbyte)wait;
				if ((int)cobj_ani_type[obj_idx] == no)
				{
					cobj_ani_type[obj_idx] = 0;
				}
				break;
			}
		}
	}
	/// <summary>
	/// Scale x is negated when btl_vector_flg_chk is nonzero, which mirrors the model. The two kp
	/// offsets are zeroed so later movement starts from the reset spot.
	/// </summary>
	private void btl_chr_pos_reset(gameSystem.GameLib app, int idx, int mode, float ofsx, float sx, float sy, float sz)
	{
		M_postTranslate2((int)app.scr_hensu[1050 + app.btl_chr_area[idx]], app.btl_chr_pos_dat[idx,0] + ofsx, app.btl_chr_pos_dat[idx,1], app.btl_chr_pos_dat[idx,2]);
		if (btl_vector_flg_chk(app, idx) != 0)
		{
			M_postScale((int)app.scr_hensu[1050 + app.btl_chr_area[idx]], sx * -1f, sy, sz);
		}
		else
		{
			M_postScale((int)app.scr_hensu[1050 + app.btl_chr_area[idx]], sx, sy, sz);
		}
		app.kp_add_mini_ofs_x[idx] = 0f;
		app.kp_add_fuyuu_ofs_y[idx] = 0f;
	}
	/// <summary>
	/// Removes every pending request for the object, not just the first one.
	/// </summary>
	private void btl_obj_animation_req_clear(gameSystem.GameLib app, int obj_idx)
	{
		for (int i = 0; i < 45; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx == obj_idx)
			{
				app.btl_obj_ani_req[i].obj_idx = -1;
				app.btl_obj_ani_req[i].mode = 0;
				app.btl_obj_ani_req[i].wait = 0;
				app.btl_obj_ani_req[i].fade_time = 0f;
				app.btl_obj_ani_req[i].ani_name = "";
			}
		}
	}
	/// <summary>
	/// Queues a delayed btl_obj_animation_req in the first free of 45 slots. If the queue is full,
	/// the request is lost.
	/// </summary>
	private void btl_obj_animation_req2(gameSystem.GameLib app, int obj_idx, string ani_name, float fade_time, int mode, int wait)
	{
		for (int i = 0; i < 45; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx == -1)
			{
				app.btl_obj_ani_req[i].obj_idx = obj_idx;
				app.btl_obj_ani_req[i].mode = mode;
				app.btl_obj_ani_req[i].wait = wait;
				app.btl_obj_ani_req[i].fade_time = fade_time;
				app.btl_obj_ani_req[i].ani_name = ani_name;
				break;
			}
		}
	}
	/// <summary>
	/// Requests with wait 0 play on this call. Others count down once per call.
	/// </summary>
	private void btl_obj_animation_chk(gameSystem.GameLib app)
	{
		int i;
		for (i = 0; i < 45; i++)
		{
			if (app.btl_obj_ani_req[i].obj_idx != -1)
			{
				if (app.btl_obj_ani_req[i].wait == 0)
				{
					btl_obj_animation_req(app.btl_obj_ani_req[i].obj_idx, app.btl_obj_ani_req[i].ani_name, app.btl_obj_ani_req[i].fade_time, app.btl_obj_ani_req[i].mode);
					app.btl_obj_ani_req[i].obj_idx = -1;
					app.btl_obj_ani_req[i].mode = 0;
					app.btl_obj_ani_req[i].wait = 0;
					app.btl_obj_ani_req[i].fade_time = 0f;
					app.btl_obj_ani_req[i].ani_name = "";
				}
				else
				{
					app.btl_obj_ani_req[i].wait--;
				}
			}
		}
	}
	/// <summary>
	/// Returns the last matching index. A name not in the table yields 0, the same as "0".
	/// </summary>
	private int btl_chr_ani_name_idx_get(string ani_name)
	{
		int i;
		int result = 0;
		int tbl_len = anime_name_tbl.Length;
		for (i = 0; i < tbl_len; i++)
		{
			if (string.Compare(ani_name, anime_name_tbl[i]) == 0)
			{
				result = i;
			}
		}
		return result;
	}
	private void btl_animation_gobj_set(int chr_idx)
	{
	}
	private void btl_animation_gobj_set2(int chr_idx, int model_idx)
	{
	}
	/// <summary>
	/// Only objects below 9 are handled; other indexes are ignored.
	/// </summary>
	public void btl_animation_obj_chg_sub(int obj_idx, string anime_name)
	{
		if (obj_idx < 9)
		{
			btl_animation_obj_chg(obj_idx, btl_chr_ani_name_idx_get(anime_name));
		}
	}
	private void btl_animation_obj_chg(int obj_idx, int anime_idx)
	{
	}
	/// <summary>
	/// Modes: 0 is Play, 2 queues after the other clips finish, 3 blends to weight 1 over
	/// fade_time, 4 rewinds. Any other mode, including 1, cross-fades over fade_time. The clip name
	/// is recorded only when the object exists.
	/// </summary>
	private void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode)
	{
		if (GSYS.cobj_data_obj[obj_idx] != null)
		{
			if (mode == 0)
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Play(ani_name);
			}
			else if (mode == 2)
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().PlayQueued(ani_name, QueueMode.CompleteOthers);
			}
			else if (mode == 3)
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Blend(ani_name, 1f, fade_time);
			}
			else if (mode == 4)
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().Rewind(ani_name);
			}
			else
			{
				GSYS.cobj_data_obj[obj_idx].GetComponent<Animation>().CrossFade(ani_name, fade_time);
			}
			GSYS.cobj_ply_motion_name[obj_idx] = ani_name;
		}
	}
	/// <summary>
	/// Stops every playing table motion except non_ani_idx. Passing -1 stops all of them.
	/// </summary>
	private void chr_btl_animation_all_stop(gameSystem.GameLib app, int chr, int non_ani_idx)
	{
		for (int i = 0; i < anime_name_tbl.Length; i++)
		{
			if (GSYS.cobj_data_obj[chr] != null && GSYS.cobj_data_obj[chr].GetComponent<Animation>().IsPlaying(anime_name_tbl[i]))
			{
				if (non_ani_idx == -1 || non_ani_idx != i)
				{
					GSYS.cobj_data_obj[chr].GetComponent<Animation>().Stop(anime_name_tbl[i]);
				}
			}
		}
	}
	private void emy_btl_animation_all_stop(gameSystem.GameLib app, int idx)
	{
		int i;
		int stop_max = anime_name_tbl.Length;
		// Only the first two motions are stopped, unless the monster's column 21 has a bit of
		// 16640 set or scr_hensu[317] is 166, 177 or 150.
		if ((app.monster_dat_tbl[idx - app.btl_ply_max][21] & 16640) == 0 && app.scr_hensu[317] != 166 && app.scr_hensu[317] != 177 && app.scr_hensu[317] != 150)
		{
			stop_max = 2;
		}
		for (i = 0; i < stop_max; i++)
		{
			if (GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null && GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponent<Animation>().IsPlaying(anime_name_tbl[i]))
			{
				GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponent<Animation>().Stop(anime_name_tbl[i]);
			}
		}
	}
	private int btl_obj_animation_idx_chk(gameSystem.GameLib app, int chr, int ani_idx)
	{
		return ani_idx;
	}
	/// <summary>
	/// cobj_ani_type is updated at once, even though playback is delayed by wait. The clip must
	/// exist on the object, because its AnimationState is read directly.
	/// </summary>
	private void btl_animation_req2(gameSystem.GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait)
	{
		ani_idx = btl_obj_animation_idx_chk(Glb.Wk.game_system.gameLibWork, chr, ani_idx);
		btl_obj_animation_req2(app, chr, anime_name_tbl[ani_idx], fade_time, mode, wait);
		if (GSYS.cobj_data_obj[chr] != null && (GSYS.cobj_data_obj[chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever))
		{
			cobj_ani_type[chr] = (byte)ani_idx;
		}
	}
	/// <summary>
	/// Only Loop or ClampForever clips become the recorded motion, so one-shot motions are never
	/// restarted by chr_ani_chg_chk.
	/// </summary>
	private void btl_animation_req(int chr, int ani_idx, float fade_time, int mode)
	{
		ani_idx = btl_obj_animation_idx_chk(Glb.Wk.game_system.gameLibWork, chr, ani_idx);
		btl_obj_animation_req(chr, anime_name_tbl[ani_idx], fade_time, mode);
		if (GSYS.cobj_data_obj[chr] != null && (GSYS.cobj_data_obj[chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[chr].GetComponent<Animation>()[anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever))
		{
			cobj_ani_type[chr] = (byte)ani_idx;
		}
	}
	/// <summary>
	/// chr is the enemy's offset from the first enemy, so the object is 9 + chr. Names come from
	/// emy_anime_name_tbl instead of anime_name_tbl.
	/// </summary>
	private void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode)
	{
		btl_obj_animation_req(9 + chr, emy_anime_name_tbl[ani_idx], fade_time, mode);
		if (GSYS.cobj_data_obj[9 + chr] != null && (GSYS.cobj_data_obj[9 + chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[9 + chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever))
		{
			cobj_ani_type[9 + chr] = (byte)ani_idx;
		}
	}
	/// <summary>
	/// Delayed enemy version: the recorded motion is updated immediately, just as in
	/// btl_animation_req2.
	/// </summary>
	private void btl_emy_animation_req2(gameSystem.GameLib app, int chr, int ani_idx, float fade_time, int mode, int wait)
	{
		btl_obj_animation_req2(app, 9 + chr, emy_anime_name_tbl[ani_idx], fade_time, mode, wait);
		if (GSYS.cobj_data_obj[9 + chr] != null && (GSYS.cobj_data_obj[9 + chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop || GSYS.cobj_data_obj[9 + chr].GetComponent<Animation>()[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.ClampForever))
		{
			cobj_ani_type[9 + chr] = (byte)ani_idx;
		}
	}
	/// <summary>
	/// Positions are stored as integer hundredths, truncated; for example, x = 1.237 becomes 123.
	/// For party members, mode 2 overrides the stored base with the object's live transform
	/// position.
	/// </summary>
	private void efe_pos_set(gameSystem.GameLib app, int idx, int mode)
	{
		if (idx < app.btl_ply_max)
		{
			app.efe_pos[0] = (int)((app.btl_chr_pos_dat[idx,0] + app.btl_chr_pos[idx] * -0.6f) * 100.0f);
			app.efe_pos[1] = (int)(app.btl_chr_pos_dat[idx,1] * 100.0f);
			app.efe_pos[2] = (int)(app.btl_chr_pos_dat[idx,2] * 100.0f);
			if (mode == 2 && GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]] != null)
			{
				app.efe_pos[0] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]].transform.position.x * 100.0f);
				app.efe_pos[1] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]].transform.position.y * 100.0f);
				app.efe_pos[2] = (int)(GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]].transform.position.z * 100.0f);
			}
		}
		else
		{
			app.efe_pos[0] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx] - 6, 0) * 100.0f);
			app.efe_pos[1] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx] - 6, 1) * 100.0f);
			app.efe_pos[2] = (int)((emy_pos_get(app, idx, app.btl_chr_area[idx] - 6, 2) + app.btl_chr_pos_ofsz[idx]) * 100.0f);
		}
	}
	/// <summary>
	/// Only applies in battle, to enemies with a named center bone. With efe_no -1, the bone's x
	/// and y are subtracted from efe_pos, leaving z alone. Otherwise, unless the effect is listed
	/// in non_center_mov_efe_tbl, all three are replaced by the bone position. Returns 1 only when
	/// the bone was found.
	/// </summary>
	private int efe_pos_hosei_chk(gameSystem.GameLib app, int idx, int efe_no)
	{
		int i;
		int tbl_len = non_center_mov_efe_tbl.Length;
		int result = 0;
		if (app.battle_flg && idx >= app.btl_ply_max && btl_mon_cen_bone_tbl[(int)app.btl_chr_img_no[idx]] != "")
		{
			i = 0;
			while (i < tbl_len)
			{
				if ((int)non_center_mov_efe_tbl[i] == efe_no)
				{
					break;
				}
				i++;
			}
			if (i == tbl_len || efe_no == -1)
			{
				if (GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null)
				{
					// GetComponentsInChildren also returns the object's own transform, so the
					// root's name can match too.
					Transform[] componentsInChildren = GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].GetComponentsInChildren<Transform>();
					int bone_cnt = componentsInChildren.Length;
					for (i = 0; i < bone_cnt; i++)
					{
						if (string.Compare(componentsInChildren[i].gameObject.name, btl_mon_cen_bone_tbl[(int)app.btl_chr_img_no[idx]]) == 0)
						{
							Vector3 position = componentsInChildren[i].gameObject.transform.position;
							if (efe_no == -1)
							{
								app.efe_pos[0] = app.efe_pos[0] - (int)(position.x * 100.0f);
								app.efe_pos[1] = app.efe_pos[1] - (int)(position.y * 100.0f);
							}
							else
							{
								app.efe_pos[0] = (int)(position.x * 100.0f);
								app.efe_pos[1] = (int)(position.y * 100.0f);
								app.efe_pos[2] = (int)(position.z * 100.0f);
							}
							result = 1;
							break;
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Mode 0 covers the party, 1 the enemies, and 2 everyone. Party members are always restored to
	/// their color at alpha 100. Enemies are restored only when alive or when non_jaaku_mon_chk is
	/// nonzero.
	/// </summary>
	private void btl_cha_alpha_reset(gameSystem.GameLib app, int mode)
	{
		int i;
		int start = 0;
		int end = app.btl_ply_max;
		if (mode == 1)
		{
			start = app.btl_ply_max;
			end = app.btl_chr_max;
		}
		else if (mode == 2)
		{
			end = app.btl_chr_max;
		}
		for (i = start; i < end; i++)
		{
			if (non_jaaku_mon_chk(app, i) != 0 || app.btl_chr_hp[i] > 0 || i < app.btl_ply_max)
			{
				g3d_col_set_chr(app, app.btl_chr_area[i], app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], 1f, 0);
				app.btl_chr_alpha[i] = 100;
			}
		}
	}
	/// <summary>
	/// First requests alpha 100, or 0 when flag bit 524288 is set, for each party member. Then it
	/// moves visible members without flag bit 16777216 back to their base position and stored
	/// scale.
	/// </summary>
	private void btl_alpha_pos_reset(gameSystem.GameLib app)
	{
		int idx = 0;
		while (idx < app.btl_ply_max)
		{
			if (idx < app.btl_ply_max)
			{
				if ((app.btl_chr_flg[idx] & 524288) == 0)
				{
					btl_chr_alpha_req_set(app, idx, 100, 1, 0);
				}
				else
				{
					btl_chr_alpha_req_set(app, idx, 0, 1, 0);
				}
			}
			idx++;
		}
		idx = 0;
		while (idx < app.btl_ply_max)
		{
			if (app.btl_chr_alpha[idx] != 0 && (app.btl_chr_flg[idx] & 16777216) == 0)
			{
				btl_chr_pos_reset(app, idx, 1, app.btl_chr_pos[idx] * -0.6f, app.btl_chr_scale[idx,0], app.btl_chr_scale[idx,1], app.btl_chr_scale[idx,2]);
				// When the camera-roll flag is set, the character first in the action queue is
				// also rotated back to the rotation stored in btl_chr_pos_dat columns 3-5 over 8
				// frames.
				if (app.btl_efe_cam_roll_flg && idx == app.btl_act_que_tbl[0])
				{
					btl_chr_rotate_req_set(app, idx, new Vector3(app.btl_chr_pos_dat[idx,3], app.btl_chr_pos_dat[idx,4], app.btl_chr_pos_dat[idx,5]), 8, 0);
				}
			}
			idx++;
		}
	}
}
