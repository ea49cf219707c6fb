/*
 * Fills the battle monster rows, moves and animates enemy models, builds enemy display names,
 * picks targets at random and resolves steal skills into items and result messages. monster_set
 * and shoukan_mon_set copy six columns from monster_dat_tbl2, then decode further 32-bit columns
 * from the file "set1_022". skill_steal_set reads columns 16-18 of those rows as the three steal
 * slots and records each taken slot in steal_end_chk. It writes one message per attempt into
 * steal_msg at steal_msg_idx, naming the enemy through emy_name_get. The static japan flag picks
 * the Japanese or the English strings and tables throughout.
 */
using UnityEngine;
public partial class gameSystem
{
	// モンスター 0..999 の { 絵 (色<<8 | 形), 大きさ 0-4, ?, LV, ?, 生息地 (-1 なし) } (どれも分からない)
	private short[][] monster_dat_tbl2 = fill_rows(1000, new short[]{ 0, 0, 0, 1, 0, -1 });
	/// <summary>
	/// Entry i holds 0.1 * sin(i * pi / 20), so entry 10 is 0.1, entry 20 is about 0 and entry 30
	/// is -0.1; emy_draw_ptn_sub reads it at sysTim % 40.
	/// </summary>
	private float[] fuyuu_pos_ofs = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 40), i => 0.1f * (float)System.Math.Sin(i * System.Math.PI / 20)));	// 40 フレームで一周
	// 敵 220..225 の箱の名前 (分からない)
	private string[] hako_name_tbl = fill_tbl(6, "？？？");
	/// <summary>
	/// English counterpart of hako_name_tbl; emy_name_get_sub indexes both by enemy number minus
	/// 220, so enemy 222 takes entry 2.
	/// </summary>
	private string[] e_hako_name_tbl = fill_tbl(6, "???");
	// btl_msg_set を呼ぶ所が無く、メッセージは分からない
	private string[] btl_msg_tbl = new string[0];
	private string[] e_btl_msg_tbl = new string[0];
	/// <summary>
	/// Static, so one setting covers every gameSystem instance; false selects the English tables
	/// and formats in every method here.
	/// </summary>
	static public bool japan = false;
	/// <summary>
	/// Fills app.monster_dat_tbl_uni for one monster number, laid out like a row of
	/// app.monster_dat_tbl: six columns from monster_dat_tbl2, then col_cnt columns from the file.
	/// </summary>
	private void shoukan_mon_set(GameLib app, int mon_no)
	{
		// "D3" pads 22 to three digits, so the name read is "set1_022".
		string path = string.Format("set1_{0:D" + 3.ToString() + "}", 22);
		// The whole file goes into the shared app.any_buff from offset 0, so any later read into
		// that buffer replaces these bytes.
		int ofs = this.file_read(path, app.any_buff, 0, 524288);
		int num2 = (int)(app.any_buff[1] & 255);
		num2 = num2 << 8 | (int)(app.any_buff[0] & 255);
		// Bytes 2 and 3 form a little-endian 16-bit column count; bytes 0x14 and 0x00 give 20.
		int col_cnt = (int)(app.any_buff[3] & 255);
		col_cnt = col_cnt << 8 | (int)(app.any_buff[2] & 255);
		// mon_no is used as the row with no range check, so it must lie within the 1000 rows of
		// monster_dat_tbl2 and within the rows the file holds.
		int row = mon_no;
		for (int col = 0; col <= 5; col++)
		{
			app.monster_dat_tbl_uni[col] = this.monster_dat_tbl2[row][col];
		}
		for (int col = 0; col < col_cnt; col++)
		{
			// Cells follow the 4-byte header in row-major order, 4 bytes each; with col_cnt 20,
			// row 3 and column 2 start at 4 + (3 * 20 + 2) * 4 = 252.
			ofs = 4 + (row * col_cnt + col) * 4;
			// Joins four bytes little-endian into one int and stores it after the six table
			// columns, from index 6.
			app.monster_dat_tbl_uni[6 + col] = ((int)(app.any_buff[ofs + 3] & 255) << 24 | (int)(app.any_buff[ofs + 2] & 255) << 16 | (int)(app.any_buff[ofs + 1] & 255) << 8 | (int)(app.any_buff[ofs] & 255));
		}
	}
	/// <summary>
	/// Loads the current enemy group into battle slots: of the four group entries, negative ones
	/// are skipped and the rest fill consecutive slots, so a group of {5, -1, 7, -1} puts monster 5
	/// in slot 0 and monster 7 in slot 1.
	/// </summary>
	private void monster_set(GameLib app, int tbl_idx)
	{
		string path = string.Format("set1_{0:D" + 3.ToString() + "}", 22);
		int ofs = this.file_read(path, app.any_buff, 0, 524288);
		int num2 = (int)(app.any_buff[1] & 255);
		num2 = num2 << 8 | (int)(app.any_buff[0] & 255);
		int col_cnt = (int)(app.any_buff[3] & 255);
		col_cnt = col_cnt << 8 | (int)(app.any_buff[2] & 255);
		int slot = 0;
		for (int i = 0; i < 4; i++)
		{
			int mon_no = (int)app.now_monster_group_tbl[i];
			if (mon_no >= 0)
			{
				for (int col = 0; col <= 5; col++)
				{
					app.monster_dat_tbl[slot][col] = this.monster_dat_tbl2[mon_no][col];
				}
				// The enemy level comes from column 3 of the built-in table.
				app.btl_emy_lv[slot] = (short)this.monster_dat_tbl2[mon_no][3];
				for (int col = 0; col < col_cnt; col++)
				{
					// Same cell offset formula as shoukan_mon_set, with the group's monster number
					// as the row.
					ofs = 4 + (mon_no * col_cnt + col) * 4;
					app.monster_dat_tbl[slot][6 + col] = ((int)(app.any_buff[ofs + 3] & 255) << 24 | (int)(app.any_buff[ofs + 2] & 255) << 16 | (int)(app.any_buff[ofs + 1] & 255) << 8 | (int)(app.any_buff[ofs] & 255));
				}
				slot++;
			}
		}
	}
	/// <summary>
	/// Picks the message by sp_idx from the table for the current language, passes it through
	/// get_pname_chg and logs it with an empty first argument.
	/// </summary>
	private void btl_msg_set(GameLib app, int sp_idx, int time)
	{
		if(japan)		
			this.btl_msg_log_set(app, string.Empty, this.get_pname_chg(app, this.btl_msg_tbl[sp_idx]), time);
		else
			this.btl_msg_log_set(app, string.Empty, this.get_pname_chg(app, this.e_btl_msg_tbl[sp_idx]), time);
	}
	private int reflect_chk(GameLib app, int idx)
{
		int ret = 0;
		if (app.btl_com_dat == 2 && (this.skill_data_tbl[app.skillIdxSta][8] == 41 || this.skill_data_tbl[app.skillIdxSta][8] == 135) || (app.skillIdxSta >= 72 && app.skillIdxSta < 112))
		{
			return ret;
		}
		return ret;
	}
	/// <summary>
	/// idx counts player slots first, so the enemy index is idx - btl_ply_max and its scene object
	/// sits at cobj_data_obj[9 + that index].
	/// </summary>
	private void emy_draw_ptn_sub(GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg)
	{
		int num2 = 1;
		num2 += app.emy_draw_add_cnt;
		int bk_flg = flg;
		// The same sysTim gives the same offset for every enemy, so all floating enemies bob
		// together.
		float fuyuu_ofs = this.fuyuu_pos_ofs[(int)(app.sysTim % 40)];
		int rate = this.emy_draw_rate_get(app, idx);
		if (flg == 0 && ((int)app.btl_chr_flg2[idx] & 1024) != 0)
		{
			flg = 1;
		}
		// Bobbing happens only when bit 4 of btl_chr_flg2 is set, scr_hensu[317] is neither 177
		// nor 166, and the enemy object exists.
		if (((int)app.btl_chr_flg2[idx] & 4) != 0 && app.scr_hensu[317] != 177 && app.scr_hensu[317] != 166 && GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null)
		{
			Vector3 pos = GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].transform.position;
			// Removing the offset added last frame before adding the new one keeps the base height
			// from drifting; going from 0.05 to 0.06 moves the object up by 0.01.
			pos.y -= app.kp_add_fuyuu_ofs_y[idx];
			pos.y += fuyuu_ofs;
			GSYS.cobj_data_obj[9 + idx - app.btl_ply_max].transform.position = pos;
			// The object at 126 + enemy index gets local y = -0.1 minus this frame's offset, so
			// its value follows the same 40-frame wave.
			GSYS.cobj_data_obj[126 + idx - app.btl_ply_max].transform.localPosition = new Vector3(0f, -0.1f - fuyuu_ofs, 0f);
			// Stored so the next frame can subtract it again.
			app.kp_add_fuyuu_ofs_y[idx] = fuyuu_ofs;
		}
		if (GSYS.cobj_data_obj[9 + idx - app.btl_ply_max] != null)
		{
			this.g3d_req(GSYS.cobj_data_obj[9 + idx - app.btl_ply_max]);
			// Animation is skipped only when column 21 has bit 256 set, the enemy number is 220 or
			// above and btl_chr_agl is 0; any one failing condition lets btl_emy_ani_ctrl run.
			if (((int)app.monster_dat_tbl[idx - app.btl_ply_max][21] & 256) == 0 || app.btl_emy_no[idx - app.btl_ply_max] < 220 || app.btl_chr_agl[idx] != 0)
			{
				this.btl_emy_ani_ctrl(app, idx - app.btl_ply_max, -1);
			}
		}
		// trans_mode is cleared after every call, whether or not an object was drawn.
		app.trans_mode = 0;
	}
	private int emy_draw_rate_get(GameLib app, int idx)
	{
		int rate = 100;
		return rate;
	}
	/// <summary>
	/// Mode 1 allows the level suffix in emy_name_get_sub.
	/// </summary>
	private string emy_name_get(GameLib app, int idx)
	{
		return this.emy_name_get_sub(app, idx, 1);
	}
	/// <summary>
	/// Builds prefix, base name and optional level suffix for an enemy; for a player-side idx it
	/// returns an empty string.
	/// </summary>
	private string emy_name_get_sub(GameLib app, int idx, int mode)
	{
		string emy_name = string.Empty;
		if (idx >= app.btl_ply_max)
		{
			// With btl_esc_flg set, at most one size prefix is taken (the first flag tested wins),
			// then the metal mark is appended to it.
			if (app.btl_esc_flg)
			{
				if(japan)
				{	
					if (((int)app.btl_chr_flg2[idx] & 4194304) != 0)
					{
						emy_name = "ギガ";
					}
					else if (((int)app.btl_chr_flg2[idx] & 16777216) != 0)
					{
						emy_name = "プチ";
					}
				 
					if (((int)app.btl_chr_flg2[idx] & 134217728) != 0)
					{
						emy_name = emy_name + "か" + "ちん";
					} 
				}
				else {
					if (((int)app.btl_chr_flg2[idx] & 4194304) != 0) 
					{ 
						emy_name ="Titan"; 		// ギガ
					} 
					else if (((int)app.btl_chr_flg2[idx] & 16777216) != 0) 
					{
						emy_name =  "Dwarf"; 	// プチ
					}
					
					if (((int)app.btl_chr_flg2[idx] & 134217728) != 0)
					{
						// Appends to any prefix, so both flags give "TitanMetal" before the
						// monster name.
						if(emy_name != string.Empty) emy_name += "Metal"; else emy_name = "Metal";
					} 
				}
				
			}
			else if (((int)app.btl_chr_flg2[idx] & 134217728) != 0)
			{
				// Without btl_esc_flg only the metal mark applies; emy_name is still empty here,
				// so the English branch yields "Metal".
				if(japan)
					emy_name = emy_name + "か" + "ちん";
				else
				{	if(emy_name != string.Empty) emy_name += "Metal"; else emy_name = "Metal";	}
			}
			// Enemy numbers 220 to 225 with btl_chr_agl 0 take their name from the box tables
			// instead of btl_mon_name.
			if (app.btl_emy_no[idx - app.btl_ply_max] >= 220 && app.btl_emy_no[idx - app.btl_ply_max] < 226 && app.btl_chr_agl[idx] == 0)
			{
				if(japan)
				emy_name = emy_name + this.hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 220];
				else
				emy_name = emy_name + this.e_hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 220];
			}
			else
			{
				emy_name += app.btl_mon_name[idx - app.btl_ply_max];
			}
			// The suffix is added only when mode is nonzero, scr_hensu[317] is 999 and the enemy
			// number is not 999; it shows btl_toppa_klv + 1, so a value of 0 reads "Lv1".
			if (mode != 0 && (app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999 || app.scr_hensu[317] == 999) && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999)
			{
				if (japan)
					emy_name = emy_name + "ＬＶ" + this.get_str_large_num(app, app.btl_toppa_klv + 1, 1);
				else
					emy_name = emy_name + "Lv" + this.get_str_large_num(app, app.btl_toppa_klv + 1, 1);
			}
		}
		return emy_name;
	}
	/// <summary>
	/// Returns what soubi_kouka_chk_sub gives for combatant idx with effect 72 and mode 1.
	/// </summary>
	private int datk_rand_get(GameLib app, int idx)
	{
		int ret = 0;
		ret = this.soubi_kouka_chk_sub(app, idx, 72, 1);
		return ret;
	}
	/// <summary>
	/// Returns 1 when btl_chr_flg[tag] has none of the bits in the mask 17432576, else 0.
	/// </summary>
	private int btl_atk_chk(GameLib app, int tag)
	{
		int ret = 0;
		int hani_chg = this.atk_hani_chg_soubi_chk(app, (int)app.btl_act_que_tbl[0], -1);
		if (app.btl_com_dat != 1)
		{
			hani_chg = 0;
		}
		if ((app.btl_chr_flg[tag] & 17432576) == 0)
		{
			ret = 1;
		}
		return ret;
	}
	/// <summary>
	/// The inner loop always ends with j at -1, so every item counts. The result is get_item_cnt
	/// plus one row, or 0 when the count is zero, so 3 items give 4.
	/// </summary>
	private int get_item_draw_height(GameLib app)
	{
		int row_cnt = 0;
		for (int i = 0; i < (int)app.get_item_cnt; i++)
		{
			int j = i - 1;
			while (j >= 0)
			{
				j--;
			}
			if (j < 0)
			{
				row_cnt++;
			}
		}
		if (app.get_item_cnt > 0)
		{
			row_cnt++;
		}
		return row_cnt;
	}
	/// <summary>
	/// Chooses the real target for a skill. It may return the actor itself, keep tag, or move the
	/// target to a random combatant on the chosen side through target_reset.
	/// </summary>
	private int konran_skl_tag_chk(GameLib app, int idx, int tag, int skl_idx)
{
		// Only under command 2 or 9 does a skill with column 11 at -2 turn back on the actor.
		if (app.btl_com_dat == 2 || app.btl_com_dat == 9)
{
			if (this.skill_data_tbl[skl_idx][11] == -2)
			{
				return idx;
			}
		}
		// One roll in five keeps the original target before any side is chosen.
		if ((int)this.srnd(app) % 100 < 20)
		{
			return tag;
		}
		int emy_side;
		// Even odds for the side; if the chosen side already holds tag, tag is kept.
		if ((int)this.srnd(app) % 100 < 50)
		{
			emy_side = 1;
		}
		else
		{
			emy_side = 0;
		}
		// When tag_emy_chr_chg_chk returns 0 the target stays as given, after the rolls above have
		// been drawn.
		if (this.tag_emy_chr_chg_chk(app) == 0)
		{
			return tag;
		}
		int new_tag;
		if (emy_side == 0)
		{
			if (tag >= app.btl_ply_max)
			{
				// Picks a player slot; with btl_ply_max 4 and a roll of 13, 13 % 4 = 1 is passed
				// to target_reset.
				new_tag = (int)this.srnd(app) % app.btl_ply_max;
				tag = this.target_reset(app, new_tag, 1);
			}
		}
		else if (tag < app.btl_ply_max)
		{
			// Enemy slots start after the players; with btl_emy_max 3, btl_ply_max 4 and a roll of
			// 7, 7 % 3 + 4 = 5.
			new_tag = (int)this.srnd(app) % app.btl_emy_max + app.btl_ply_max;
			tag = this.target_reset(app, new_tag, 1);
		}
		return tag;
	}
	/// <summary>
	/// Resolves a steal skill (skillIdxSta) used by actor btl_act_que_tbl[0] on combatant idx. Each
	/// of try_cnt attempts fills one steal_msg entry and advances steal_msg_idx, while
	/// steal_item_no and steal_wep_set_idx hold what was taken.
	/// </summary>
	private void skill_steal_set(GameLib app, int idx, int mode)
	{
		// rate is the success chance in percent, try_cnt the attempt count, slot2_max the upper
		// bound of the second-slot roll and steal_mode the steal mode from skill column 12.
		int rate = 80;
		// Column 11 is read as a slot bias here, as a percent chance in mode 3 and as the attempt
		// count when column 2 is 2.
		int bias = (int)this.skill_data_tbl[app.skillIdxSta][11];
		int try_cnt = 1;
		int slot2_max = 95;
		int steal_mode = (int)this.skill_data_tbl[app.skillIdxSta][12];
		int slot = 0;
		bool force_slot2 = false;
		bool force_slot3 = false;
		bool recv_flg = false;
		// An equipment effect 137 that names this very skill switches the steal mode to 1.
		int kouka_skl = this.soubi_kouka_chk(app, (int)app.btl_act_que_tbl[0], 137);
		if (kouka_skl != 0 && kouka_skl == app.skillIdxSta)
		{
			steal_mode = 1;
		}
		// Skills 144 and 122 set recv_flg, which turns "stole" wording into "received" wording.
		if (app.skillIdxSta == 144 || app.skillIdxSta == 122)
		{
			recv_flg = true;
		}
		if (this.skill_data_tbl[app.skillIdxSta][2] == 261)
		{
			// The area is taken mod 3, so area 4 compares column 13 with scr_hensu[1051] and
			// scr_hensu[1054]; either match makes success certain.
			if ((int)app.scr_hensu[1050 + (int)(app.btl_chr_area[(int)app.btl_act_que_tbl[0]] % 3)] == (int)this.skill_data_tbl[app.skillIdxSta][13] || (int)app.scr_hensu[1050 + (int)(app.btl_chr_area[(int)app.btl_act_que_tbl[0]] % 3) + 3] == (int)this.skill_data_tbl[app.skillIdxSta][13])
			{
				rate = 100;
			}
		}
		else if ((int)this.skill_data_tbl[app.skillIdxSta][13] == 99)
		{
			rate = 100;
		}
		// Mode 4 makes three certain attempts, each aimed at a different slot further below.
		if (steal_mode == 4)
		{
			try_cnt = 3;
			rate = 100;
		}
		else if (steal_mode == 3)
		{
			// Mode 3 is all or nothing: with column 11 at 30, a roll of 45 sets rate to 0 and a
			// roll of 12 sets it to 100.
			if ((int)this.srnd(app) % 100 >= (int)this.skill_data_tbl[app.skillIdxSta][11])
			{
				rate = 0;
			}
			else
			{
				rate = 100;
			}
		}
		// Checked after the mode settings, so this count replaces mode 4's three; bias is cleared
		// so the count is not also read as a bias.
		if (this.skill_data_tbl[app.skillIdxSta][2] == 2)
		{
			try_cnt = (int)this.skill_data_tbl[app.skillIdxSta][11];
			bias = 0;
		}
		for (int i = 0; i < try_cnt; i++)
		{
			// Only 16 message entries are used; once steal_msg_idx reaches 16, remaining attempts
			// change nothing.
			if ((int)app.steal_msg_idx < 16)
			{
				// For a player-side idx no message is written here, but steal_msg_idx still
				// advances at the end of the attempt.
				if (idx >= app.btl_ply_max)
				{
					// A third slot of -1 has its done flag cleared, so the open-slot test below
					// keeps passing; the empty slot itself is rejected by the -1 checks later.
					if ((int)app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1)
					{
						app.steal_end_chk[idx - app.btl_ply_max][2] = false;
					}
					if (!app.steal_end_chk[idx - app.btl_ply_max][0] || !app.steal_end_chk[idx - app.btl_ply_max][1] || !app.steal_end_chk[idx - app.btl_ply_max][2])
					{
						if (steal_mode == 2)
						{
							// Mode 2 narrows the second slot to rolls 80-90 and widens the third
							// to 91-99.
							slot2_max = 91;
						}
						if ((int)this.srnd(app) % 100 < rate)
						{
							// Slot roll. With slot2_max at 95 and no flags, 0-79 takes the first slot,
							// 80-94 the second and 95-99 the third. Mode 2 lowers the bound to 91.
							// Mode 0 always takes the first slot unless a flag forces another.
							int roll = (int)this.srnd(app) % 100;
							// Bias 1 forces the second slot one time in four.
							if (bias == 1)
							{
								if ((int)this.srnd(app) % 100 < 25)
								{
									force_slot2 = true;
								}
							}
							else if (bias == 2)
							{
								// The second-slot test uses a fresh roll, so bias 2 forces the
								// third slot 15% of the time and the second 0.85 * 0.25 = 21.25%.
								if ((int)this.srnd(app) % 100 < 15)
								{
									force_slot3 = true;
								}
								else if ((int)this.srnd(app) % 100 < 25)
								{
									force_slot2 = true;
								}
							}
							// Mode 3 always aims at the third slot.
							if (steal_mode == 3)
							{
								force_slot3 = true;
							}
							if (steal_mode == 4)
							{
								// These flags live outside the loop; mode 4 clears them each
								// attempt, but in other modes a flag forced in one attempt stays
								// set for later ones.
								force_slot2 = (force_slot3 = false);
								if (i == 0)
								{
									roll = 0;
								}
								else if (i == 1)
								{
									force_slot2 = true;
								}
								else if (i == 2)
								{
									force_slot3 = true;
								}
							}
							// -1 means nothing was taken on this attempt; the checks below key on
							// it.
							app.steal_item_no[(int)app.steal_msg_idx] = -1;
							// A chosen slot that is already taken or empty does not fall back to
							// another slot; the attempt then ends with no item.
							if ((roll < 80 || steal_mode == 0) && !force_slot2 && !force_slot3)
							{
								if (!app.steal_end_chk[idx - app.btl_ply_max][0] && (int)app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1)
								{
									app.steal_item_no[(int)app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][16];
									app.steal_end_chk[idx - app.btl_ply_max][0] = true;
									slot = 0;
									this.efe_pos_set(app, idx, 0);
									this.effect_request2((int)this.drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][16], 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
								}
							}
							else if ((roll < slot2_max || force_slot2) && !force_slot3)
							{
								if (!app.steal_end_chk[idx - app.btl_ply_max][1] && (int)app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1)
								{
									app.steal_item_no[(int)app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][17];
									app.steal_end_chk[idx - app.btl_ply_max][1] = true;
									slot = 1;
									this.efe_pos_set(app, idx, 0);
									// Passes i * 5 in the argument where the first-slot path
									// passes 0, so attempt 2 gives 10.
									this.effect_request2((int)this.drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][17], 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
								}
							}
							else if (!app.steal_end_chk[idx - app.btl_ply_max][2] && (int)app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)
							{
								app.steal_item_no[(int)app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][18];
								app.steal_end_chk[idx - app.btl_ply_max][2] = true;
								slot = 2;
								this.efe_pos_set(app, idx, 0);
								this.effect_request2((int)this.drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][18], 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, i * 5, this.btl_efe_size_get(app, idx), this.tag_pos_vec_get(app, idx), this.tag_pos_vec_get(app, idx));
							}
							if (app.steal_item_no[(int)app.steal_msg_idx] != -1)
							{
								// Item numbers 100 to 199 are weapons: btl_wep_get builds one from
								// the enemy level and the slot, and the message names that built
								// weapon.
								if ((int)app.steal_item_no[(int)app.steal_msg_idx] >= 100 && (int)app.steal_item_no[(int)app.steal_msg_idx] < 200)
								{
									// When weapon capacity is full the weapon is not created, but
									// the slot stays marked as taken and the message says it could
									// not be carried.
									if ((int)this.get_have_wep_num(app) < (int)this.get_now_wep_have_max(app))
									{
										app.steal_wep_set_idx[(int)app.steal_msg_idx] = (short)this.btl_wep_get(app, (int)app.steal_item_no[(int)app.steal_msg_idx], (int)app.btl_emy_lv[idx - app.btl_ply_max], slot);
										if (japan)
										{
											if (!recv_flg)
											{
												app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", this.get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
											}
											else
											{
												app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を貰った", this.get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
											}
										}
										else if (!recv_flg)
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}!", this.get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
										}
										else
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} received!", this.get_have_wep_name_code(app, (int)app.steal_wep_set_idx[(int)app.steal_msg_idx], 0));
										}
										// Counter 1073 goes up by one for each weapon actually
										// gained.
										this.Update_Counter(app, 1073, 1);
									}
									else if (japan)
									{
										if (!recv_flg)
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
										}
										else
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を貰ったが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
										}
									}
									else if (!recv_flg)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}, but cannot carry anymore...", gameSystem.e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
									else
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} received, but cannot carry anymore...", gameSystem.e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
								}
								else if ((int)this.get_have_item_num(app, (int)app.steal_item_no[(int)app.steal_msg_idx], 0) < 99)
								{
									// Other items are added only while fewer than 99 are held; at
									// 99 the message reports the item could not be carried.
									this.item_chk(app, (int)app.steal_item_no[(int)app.steal_msg_idx], 1);
									if (japan)
									{
										// Skill column 8 equal to 204 switches the wording from
										// stealing to dropping.
										if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を落とした", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
										}
										else if (!recv_flg)
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだ", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
										}
										else
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を貰った", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
										}
									}
									else if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} dropped!", gameSystem.e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
									else if (!recv_flg)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}!", gameSystem.e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
									else
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} received!", gameSystem.e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
								}
								else if (japan)
								{
									if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を落としたが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
									else if (!recv_flg)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を盗んだが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
									else
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}を貰ったが持ちきれない", gameSystem.item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
									}
								}
								else if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
								{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} dropped, but cannot carry anymore...", gameSystem.e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
								}
								else if (!recv_flg)
								{	
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("Stole {0}, but cannot carry anymore...", gameSystem.e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
								}
								else
								{	
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} received, but cannot carry anymore...", gameSystem.e_item_nam_tbl[(int)app.steal_item_no[(int)app.steal_msg_idx]]);
								}
							}
							else if (steal_mode != 4 && steal_mode != 3)
							{
								// A failed slot pick reads "could not steal" when the enemy has
								// any item left in its slots and "nothing to steal" when all three
								// are -1.
								if ((int)app.monster_dat_tbl[idx - app.btl_ply_max][16] != -1 || (int)app.monster_dat_tbl[idx - app.btl_ply_max][17] != -1 || (int)app.monster_dat_tbl[idx - app.btl_ply_max][18] != -1)
								{
									if (japan)
									{
										if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とさなかった", this.emy_name_get(app, idx));
										}
										else if (!recv_flg)
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}から盗めなかった", this.emy_name_get(app, idx));
										}
										else
										{
											app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}から貰えなかった", this.emy_name_get(app, idx));
										}
									}
									else if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} did not drop anything...", this.emy_name_get(app, idx));
									}
									else if (!recv_flg)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("Could not steal from {0}...", this.emy_name_get(app, idx));
									}
									else
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to get...", this.emy_name_get(app, idx));
									}
								}
								else if (japan)
								{
									if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とす物がない", this.emy_name_get(app, idx));
									}
									else if (!recv_flg)
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は盗める物がない", this.emy_name_get(app, idx));
									}
									else
									{
										app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は貰える物がない", this.emy_name_get(app, idx));
									}
								}
								else if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
								{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no drop items...", this.emy_name_get(app, idx));
								}
								else if (!recv_flg)
								{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to steal...", this.emy_name_get(app, idx));
								}
								else
								{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to get...", this.emy_name_get(app, idx));
								}
							}
							else if (japan)
							{
								if (!recv_flg)
								{
									// Modes 3 and 4 always report "nothing to steal" on a failed
									// pick, even if other slots still hold items.
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は盗める物がない", this.emy_name_get(app, idx));
								}
								else
								{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は貰える物がない", this.emy_name_get(app, idx));
								}
							}
							else if (!recv_flg)
							{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to steal...", this.emy_name_get(app, idx));
							}
							else
							{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to get...", this.emy_name_get(app, idx));
							}
						}
						else if ((int)app.monster_dat_tbl[idx - app.btl_ply_max][16] == -1 && (int)app.monster_dat_tbl[idx - app.btl_ply_max][17] == -1 && (int)app.monster_dat_tbl[idx - app.btl_ply_max][18] == -1)
						{
							// An enemy with no items in any slot is marked done in all three, so
							// later attempts go straight to the "nothing to steal" branch.
							app.steal_end_chk[idx - app.btl_ply_max][0] = true;
							app.steal_end_chk[idx - app.btl_ply_max][1] = true;
							app.steal_end_chk[idx - app.btl_ply_max][2] = true;
							if (japan)
							{
								if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
								{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とす物がない", this.emy_name_get(app, idx));
								}
								else if (!recv_flg)
								{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は盗める物がない", this.emy_name_get(app, idx));
								}
								else
								{
									app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は貰える物がない", this.emy_name_get(app, idx));
								}
							}
							else if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
							{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no drop items...", this.emy_name_get(app, idx));
							}
							else if (!recv_flg)
							{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to steal...", this.emy_name_get(app, idx));
							}
							else
							{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to get...", this.emy_name_get(app, idx));
							}
						}
						else if (japan)
						{
							// Reached when the success roll against rate fails while a slot is
							// still open.
							if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
							{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とさなかった", this.emy_name_get(app, idx));
							}
							else if (!recv_flg)
							{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}から盗めなかった", this.emy_name_get(app, idx));
							}
							else
							{
								app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}から貰えなかった", this.emy_name_get(app, idx));
							}
						}
						else if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
						{
							app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} did not drop anything...", this.emy_name_get(app, idx));
						}
						else if (!recv_flg)
						{
							app.steal_msg[(int)app.steal_msg_idx] = string.Format("Could not steal from {0}...", this.emy_name_get(app, idx));
						}
						else
						{
							app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to get...", this.emy_name_get(app, idx));
						}
					}
					else if (japan)
					{
						// Reached when all three slots are already marked done.
						if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
						{
							app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は落とす物がない", this.emy_name_get(app, idx));
						}
						else if (!recv_flg)
						{
							app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は盗める物がない", this.emy_name_get(app, idx));
						}
						else
						{
							app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0}は貰える物がない", this.emy_name_get(app, idx));
						}
					}
					else if (this.skill_data_tbl[app.skillIdxSta][8] == 204)
					{
						app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no drop items...", this.emy_name_get(app, idx));
					}
					else if (!recv_flg)
					{
						app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to steal...", this.emy_name_get(app, idx));
					}
					else
					{
						app.steal_msg[(int)app.steal_msg_idx] = string.Format("{0} has no items to get...", this.emy_name_get(app, idx));
					}
				}
				// One entry per attempt, so mode 4 fills three consecutive entries.
				app.steal_msg_idx += 1;
			}
		}
	}
	/// <summary>
	/// Clears the hit and critical flags for the first 12 entries.
	/// </summary>
	private void nor_atk_flg_reset(GameLib app)
	{
		for (int i = 0; i < 12; i++)
		{
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
		}
	}
}
