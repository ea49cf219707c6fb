public partial class gameSystem
{


	// by map tile set (map_png_name_tbl row): first and last push tile, layer (-1: none)
	private short[][] MyukaTbl = fill_rows(MAP_NUM_MAX, new short[] { -1, -1, 0 });

	// by map tile set: ice tile, layer (-1: none)
	private sbyte[][] KyukaTbl = fill_rows(MAP_NUM_MAX, new sbyte[] { -1, 0 });



	// saikyou_soubi_set slot 0, 1 -> equip mode (weapon, armour)
	private int[] soubi_type_tbl2 = { 0, 1 };

	// field menu icons 0..9 and 10..17 (none known: the menu icon 43)
	private short[] fld_menu_idx_tbl = fill_tbl(18, (short)43);








	/// <summary>
	/// Draws the comparison panel for one candidate item at (x, y). For mode 2 it shows the jewel
	/// count, and it shows a label when the item is already worn. It shows pattern 95 when chr
	/// cannot equip the item. Otherwise it works out stat changes by equipping the candidate for
	/// real, reading the stats, and then putting back the old item.
	/// </summary>
	private void soubi_para_draw(GameLib app, int chr, int i_idx, int x, int y, int mode)
	{
		int new_val = 0;
		int num2 = 0;
		int wep_slot = -1;
		int old_wep_hi = 0;
		int keta = 0;
		// chr must be 0..4: this table has five entries and is indexed by chr before anything else
		// runs.
		int[] array = new int[] { 2, 3, 4, 5, 6 };
		int diff = array[chr];
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		int org_idx = i_idx;
		// Modes 150 and up select a weapon slot (mode - 150) and are then handled as weapon mode
		// 0; for example, mode 152 gives wep_slot 2.
		if (mode >= 150)
		{
			wep_slot = mode - 150;
			mode = 0;
		}
		// For mode 2 this branch only draws the count from chk_jewel_set, when it is above zero;
		// no stat preview is drawn.
		if (mode == 2)
		{
			num2 = chk_jewel_set(app, chr, i_idx, 0);
			if (num2 > 0)
			{
				if (gameSystem.japan)
				{
					draw_kazu_str_sub(app, num2, 1, x + 77 + 72, y + 32, 1, 8, 12);
					drawString_sub(app, "装着数", x + 77, y + 32, 8);
				}
				else
				{
					int font = setFont(0, 999);
					setFont(0, font - 2);
					drawString_sub(app, "Equip:" + num2, x + 77 + 30, y + 32, 8);
					setFont(0, font);
				}
			}
		}
		else if ((i_idx == app.scr_hensu[soubi_idx_tbl[mode] + chr] && mode != 0 && mode != 2) || (mode == 2 && (i_idx == app.scr_hensu[soubi_idx_tbl[mode] + chr] || i_idx == app.scr_hensu[soubi_idx_tbl[mode + 1] + chr] || i_idx == app.scr_hensu[soubi_idx_tbl[mode + 2] + chr])))
		{
			// Reached when i_idx is the item chr already has in slot soubi_idx_tbl[mode] + chr,
			// for any mode but 0.
			if (gameSystem.japan)
			{
				drawString_sub(app, "装備中", x + 143 - 6, y + 32, 9);
			}
			else
			{
				drawString_sub(app, "Equip", x + 143 - 6, y + 32, 9);
			}
		}
		else if ((item_dat_tbl[i_idx][3] & (1 << chr)) == 0 && (item_dat_tbl[i_idx][0] & 0x04) == 0)
		{
			// Pattern 95 is drawn when bit chr of item byte 3 is clear and bit 0x04 of item byte 0
			// is clear; chr 2, for example, tests mask 4.
			draw_ptn(app, 95, x + 110 - 6, y + 12);
		}
		else if ((item_dat_tbl[i_idx][0] & 0x04) == 0)
		{
			// Only items without bit 0x04 in byte 0 get the preview. All four "old" stats must be
			// read before item_soubi_sub swaps the item in.
			setFont(0, 18);
			int old_atk;
			int old_def;
			int old_spd;
			int old_int = (old_spd = (old_def = (old_atk = 0)));
			old_atk = get_equ_wep_atk(app, chr, 0);
			// Defence is the sum of four scr_hensu entries plus amr_def_tbl[v - 200] when the
			// entry at 522 + chr is 200 or more. The same formula is used again after the swap so
			// the two values compare like for like.
			old_def = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
			if (app.scr_hensu[522 + chr] >= 200)
			{
				old_def += amr_def_tbl[app.scr_hensu[522 + chr] - 200];
			}
			old_spd = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
			old_int = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
			// The item in this slot is kept so it can be put back at the end; without that, the
			// preview would leave the candidate equipped.
			int old_item = app.scr_hensu[soubi_idx_tbl[mode] + chr];
			if (mode == 0)
			{
				old_wep_hi = app.scr_hensu[1694 + chr];
				if (i_idx != 9999 && wep_slot != -1)
				{
					// The weapon entry packs two bytes. Its low byte + 100 becomes the item
					// number, and its high byte moves to bits 16..23. For example, 0x0305 gives (3
					// << 16) | 105.
					i_idx = (short)(app.scr_hensu[1700 + wep_slot] & 0xFF);
					i_idx = (((short)(app.scr_hensu[1700 + wep_slot] >> 8) & 0xFF) << 16) | ((i_idx & 0xFF) + 100);
				}
			}
			// Equips the candidate for real, so the stat sums below read the state with the new
			// item on.
			item_soubi_sub(app, mode, i_idx, chr, -1, 1, 1);
			int row = 0;
			new_val = get_equ_wep_atk(app, chr, 0);
			// In the slot whose index base is 514, the ATK row is drawn even when the change is
			// zero.
			if (new_val - old_atk != 0 || soubi_idx_tbl[mode] == 514)
			{
				num2 = 3;
				if ((new_val - old_atk) / 1000 != 0)
				{
					num2 = 4;
				}
				diff = new_val - old_atk;
				if (diff < 0)
				{
					diff *= -1;
				}
				// The sign glyph is placed 12 px further left per unit of keta. With keta 2 it
				// lands at x + 142, left of the number drawn at x + 167.
				keta = get_num_keta(app, diff);
				if (new_val < old_atk)
				{
					// A loss is drawn in colour 0xFF0000, and a gain or no change in 0x00FFFF.
					__setColor(app, 16711680);
					if (gameSystem.japan)
					{
						drawString_sub(app, "－", x + 77 + 90 - keta * 12 - 1, y + 3, 8);
					}
					else
					{
						drawString_sub(app, "-", x + 77 + 90 - keta * 12 - 1, y + 3, 8);
					}
				}
				else
				{
					__setColor(app, 65535);
					if (gameSystem.japan)
					{
						drawString_sub(app, "＋", x + 77 + 90 - keta * 12 - 1, y + 3, 8);
					}
					else
					{
						drawString_sub(app, "+", x + 77 + 90 - keta * 12 - 1, y + 3, 8);
					}
				}
				draw_kazu_str_sub(app, diff, 1, x + 77 + 90, y + 3, 1, 8, 12);
				if (gameSystem.japan)
				{
					// org_idx keeps the item index from before any repacking; items at 250 and up
					// are labeled STR/VIT instead of ATK/DEF.
					if (org_idx < 250)
					{
						drawString_sub(app, "ＡＴＫ", x + 77, y + 3, 8, 14);
					}
					else
					{
						drawString_sub(app, "ＳＴＲ", x + 77, y + 3, 8, 14);
					}
				}
				else if (org_idx < 250)
				{
					drawString_sub(app, "ATK", x + 77, y + 3, 8, 14);
				}
				else
				{
					drawString_sub(app, "STR", x + 77, y + 3, 8, 14);
				}
				// Each drawn row pushes the next one 20 px down, so only stats that changed take
				// up space.
				row++;
			}
			new_val = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
			if (app.scr_hensu[522 + chr] >= 200)
			{
				new_val += amr_def_tbl[app.scr_hensu[522 + chr] - 200];
			}
			// In the slot whose index base is 522, the DEF row is always drawn, the same way
			// weapons always show ATK.
			if (new_val - old_def != 0 || soubi_idx_tbl[mode] == 522)
			{
				num2 = 3;
				if ((new_val - old_def) / 1000 != 0)
				{
					num2 = 4;
				}
				diff = new_val - old_def;
				if (diff < 0)
				{
					diff *= -1;
				}
				keta = get_num_keta(app, diff);
				if (new_val < old_def)
				{
					__setColor(app, 16711680);
					if (gameSystem.japan)
					{
						drawString_sub(app, "－", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
					else
					{
						drawString_sub(app, "-", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
				}
				else
				{
					__setColor(app, 65535);
					if (gameSystem.japan)
					{
						drawString_sub(app, "＋", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
					else
					{
						drawString_sub(app, "+", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
				}
				draw_kazu_str_sub(app, diff, 1, x + 77 + 90, y + 3 + row * 20, 1, 8, 12);
				if (gameSystem.japan)
				{
					if (org_idx < 250)
					{
						drawString_sub(app, "ＤＥＦ", x + 77, y + 3 + row * 20, 8, 14);
					}
					else
					{
						drawString_sub(app, "ＶＩＴ", x + 77, y + 3 + row * 20, 8, 14);
					}
				}
				else if (org_idx < 250)
				{
					drawString_sub(app, "DEF", x + 77, y + 3 + row * 20, 8, 14);
				}
				else
				{
					drawString_sub(app, "VIT", x + 77, y + 3 + row * 20, 8, 14);
				}
				row++;
			}
			// SPD and INT rows appear only when the value changes; there is no slot for which they
			// are forced.
			new_val = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
			if (new_val - old_spd != 0)
			{
				num2 = 3;
				if ((new_val - old_spd) / 1000 != 0)
				{
					num2 = 4;
				}
				diff = new_val - old_spd;
				if (diff < 0)
				{
					diff *= -1;
				}
				keta = get_num_keta(app, diff);
				if (new_val < old_spd)
				{
					__setColor(app, 16711680);
					if (gameSystem.japan)
					{
						drawString_sub(app, "－", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
					else
					{
						drawString_sub(app, "-", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
				}
				else
				{
					__setColor(app, 65535);
					if (gameSystem.japan)
					{
						drawString_sub(app, "＋", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
					else
					{
						drawString_sub(app, "+", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
				}
				draw_kazu_str_sub(app, diff, 1, x + 77 + 90, y + 3 + row * 20, 1, 8, 12);
				if (gameSystem.japan)
				{
					drawString_sub(app, "ＳＰＤ", x + 77, y + 3 + row * 20, 8, 14);
				}
				else
				{
					drawString_sub(app, "SPD", x + 77, y + 3 + row * 20, 8, 14);
				}
				row++;
			}
			new_val = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
			if (new_val - old_int != 0)
			{
				num2 = 3;
				if ((new_val - old_int) / 1000 != 0)
				{
					num2 = 4;
				}
				diff = new_val - old_int;
				if (diff < 0)
				{
					diff *= -1;
				}
				keta = get_num_keta(app, diff);
				if (new_val < old_int)
				{
					__setColor(app, 16711680);
					if (gameSystem.japan)
					{
						drawString_sub(app, "－", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
					else
					{
						drawString_sub(app, "-", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
				}
				else
				{
					__setColor(app, 65535);
					if (gameSystem.japan)
					{
						drawString_sub(app, "＋", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
					else
					{
						drawString_sub(app, "+", x + 77 + 90 - keta * 12 - 1, y + 3 + row * 20, 8);
					}
				}
				draw_kazu_str_sub(app, diff, 1, x + 77 + 90, y + 3 + row * 20, 1, 8, 12);
				if (gameSystem.japan)
				{
					drawString_sub(app, "ＩＮＴ", x + 77, y + 3 + row * 20, 8, 14);
				}
				else
				{
					drawString_sub(app, "INT", x + 77, y + 3 + row * 20, 8, 14);
				}
			}
			// Puts the font size back to 24 after the size-18 rows.
			setFont(0, 24);
			if (old_item >= 0)
			{
				// A weapon with a non-zero high part is repacked the same way as the candidate, so
				// the exact original weapon entry is restored.
				if (mode == 0 && old_wep_hi > 0)
				{
					old_item = ((old_wep_hi & 0xFF) << 16) | (old_item & 0xFFFF);
				}
				item_soubi_sub(app, mode, old_item, chr, -1, 1, 1);
			}
			else
			{
				// A negative saved item means the slot was empty, and 9999 is passed as the empty
				// item to clear it again.
				item_soubi_sub(app, mode, 9999, chr, -1, 1, 1);
			}
		}
	}

	/// <summary>
	/// Equips, for chr, the owned item with the highest value in each slot. Weapons are compared by
	/// attack after being equipped; the other slot is compared by get_soubi_dat. Mode 0 handles
	/// both slots, and any other mode handles the weapon slot only.
	/// </summary>
	private void saikyou_soubi_set(GameLib app, int chr, int mode)
	{
		int slot_max = 2;
		if (mode != 0)
		{
			slot_max--;
		}
		for (int i = 0; i < slot_max; i++)
		{
			// soubi_list_set_sub fills have_item_list for slot i; an empty list leaves that slot
			// unchanged.
			soubi_list_set_sub(app, chr, i);
			if (app.have_item_list_max <= 0)
			{
				continue;
			}
			int best_val;
			// The baseline is the value of the current equipment, so a candidate must beat what is
			// worn. If no candidate does, best_idx stays -1 and nothing is equipped.
			if (i == 0)
			{
				best_val = get_equ_wep_atk(app, chr, 0);
			}
			else
			{
				best_val = get_soubi_dat(app, app.scr_hensu[soubi_idx_tbl[i] + chr]);
			}
			bool tried = false;
			int best_idx;
			int old_wep;
			int old_wep_hi = (old_wep = (best_idx = -1));
			if (i == 0)
			{
				old_wep = app.scr_hensu[514 + chr];
				old_wep_hi = app.scr_hensu[1694 + chr];
			}
			for (int j = 0; j < app.have_item_list_max; j++)
			{
				// 9999 entries are placeholders in the list and are never candidates.
				if (app.have_item_list[j] == 9999)
				{
					continue;
				}
				int num5;
				if (i == 0)
				{
					// Unpacks the weapon entry in the same byte layout soubi_para_draw uses: low
					// byte + 100, high byte shifted to bits 16..23.
					num5 = (short)(app.scr_hensu[1700 + app.have_item_list[j]] & 0xFF);
					num5 = (((short)(app.scr_hensu[1700 + app.have_item_list[j]] >> 8) & 0xFF) << 16) | ((num5 & 0xFF) + 100);
					// A weapon's attack can only be read by equipping it, so each candidate is
					// tried in turn; tried records that the original must be put back after the
					// loop.
					item_soubi_sub(app, 0, num5, chr, -1, 1, 1);
					num5 = get_equ_wep_atk(app, chr, 0);
					tried = true;
				}
				else
				{
					num5 = get_soubi_dat(app, app.have_item_list[j]);
				}
				// Only strictly greater values win, so on a tie the earlier candidate, or the
				// current equipment, is kept.
				if (num5 > best_val)
				{
					best_idx = j;
					best_val = num5;
				}
			}
			// After trying weapons, the original weapon (or 9999 if none) is put back. item_soubi
			// then starts from the real state instead of the last candidate tried.
			if (i == 0 && tried)
			{
				if (old_wep >= 0)
				{
					item_soubi_sub(app, 0, ((old_wep_hi & 0xFF) << 16) | (old_wep & 0xFFFF), chr, -1, 1, 1);
				}
				else
				{
					item_soubi_sub(app, 0, 9999, chr, -1, 1, 1);
				}
			}
			if (best_idx >= 0)
			{
				// best_idx is a position in have_item_list; weapon entries are unpacked again
				// before item_soubi is called.
				int item_no = app.have_item_list[best_idx];
				if (i == 0 && item_no != 9999)
				{
					item_no = (short)(app.scr_hensu[1700 + app.have_item_list[best_idx]] & 0xFF);
					item_no = (((short)(app.scr_hensu[1700 + app.have_item_list[best_idx]] >> 8) & 0xFF) << 16) | ((item_no & 0xFF) + 100);
				}
				item_soubi(app, soubi_type_tbl2[i], item_no, chr, -1, 0);
			}
		}
	}

	/// <summary>
	/// Draws the field main menu. With no hero selection shown, it draws the 10 icon buttons with
	/// their slide-in animation, an optional extra button, and the bottom icon. With a hero
	/// selection shown, it draws the selection window instead. It then draws the time, gold and
	/// party panels, and flushes the queued 2D requests.
	/// </summary>
	private void menu_main_draw(GameLib app, int mode, int flg)
	{
		int chr = 0;
		int key_req = 0;
		int rgb_alpha = 0;
		int[] sel_str_idx_tbl = new int[9] { -1, 0, -1, -1, 33, 3, -1, -1, -1 };
		int ofs = (key_req = 0);
		int slide = 0;
		draw_menu_back(app);
		int base_x = 0;
		int base_y = 0;
		// Any of the bits 0x10, 0x2000 or 0x80000 in flg skips the whole icon and selection block.
		if ((flg & 0x82010) == 0)
		{
			if (app.show_chr_sel == 0)
			{
				slide = 0;
				// A positive menu_act_time gives slide 10 - t, floored at 0, and a negative one
				// gives t, capped at 0. The value is squared and times 4, with a cap of 84. For
				// example, t = 8 gives 2 → 4 → 16.
				if (app.menu_act_time > 0)
				{
					slide = 10 - app.menu_act_time;
					if (slide < 0)
					{
						slide = 0;
					}
				}
				else if (app.menu_act_time < 0)
				{
					slide = app.menu_act_time;
					if (slide > 0)
					{
						slide = 0;
					}
				}
				slide *= slide;
				ofs = slide * 4;
				if (ofs > 84)
				{
					ofs = 84;
				}
				for (int i = 0; i < 10; i++)
				{
					// The icons form two rows of five, 160 px apart across and 176 px down.
					// Columns 1 and 3 sit 30 px lower; icon 6, for example, is at (250, 299).
					int x = 90 + i % 5 * 160 + base_x;
					int y = 93 + i / 5 * 176 + base_y;
					if (i % 5 == 1 || i % 5 == 3)
					{
						y += 30;
					}
					int alpha = 100;
					if (app.menu_act_time != 0)
					{
						// While animating, the bottom row slides down and the top row slides up by
						// chr*chr*4, capped at 100. With menu_act_time 3 and menu_move_time 1, chr
						// is 5 - 2 = 3, so the offset is 36.
						if (i >= 5)
						{
							if (app.menu_act_time < 0)
							{
								chr = app.menu_act_time + app.menu_move_time[i];
								if (chr > 0)
								{
									chr = 0;
								}
							}
							else
							{
								chr = 5 - (app.menu_act_time - app.menu_move_time[i]);
								if (chr < 0)
								{
									chr = 0;
								}
							}
							ofs = chr * chr * 4;
							if (ofs > 100)
							{
								ofs = 100;
							}
							y += ofs;
						}
						else
						{
							if (app.menu_act_time < 0)
							{
								chr = app.menu_act_time + app.menu_move_time[i];
								if (chr > 0)
								{
									chr = 0;
								}
							}
							else
							{
								chr = 5 - (app.menu_act_time - app.menu_move_time[i]);
								if (chr < 0)
								{
									chr = 0;
								}
							}
							ofs = chr * chr * 4;
							if (ofs > 100)
							{
								ofs = 100;
							}
							y -= ofs;
						}
						if (chr < -1)
						{
							chr *= -1;
						}
						// When |chr| is 3 or more the icon fades: chr 3 gives alpha 60, chr 4
						// gives 30, and chr 5 gives 0. A chr of -1 is not negated, but it would
						// not reach 3 anyway.
						if (chr >= 3)
						{
							alpha -= 100 - (5 - chr) * 30;
							if (alpha < 0)
							{
								alpha = 0;
							}
						}
					}
					rgb_alpha = 100;
					// The selected icon pulses via icade_col_par_get, but only while idle, with
					// sys_save[31] set and neither the twitter nor the top-change button focused.
					if (i == app.selMnu && app.menu_act_time == 0 && app.sys_save[31] != 0 && twitter_button_flg == 0 && app.top_change_menu_flg == 0)
					{
						rgb_alpha = icade_col_par_get();
					}
					// Locked menus, and icon 9 while crack_flg is set, are drawn at half
					// rgb_alpha, and still pulse if selected.
					if ((shared_data.crack_flg != 0 && i == 9) || main_menu_lock_chk(app, i) == 0)
					{
						rgb_alpha = 50;
						if (i == app.selMnu && app.sys_save[31] != 0 && twitter_button_flg == 0 && app.top_change_menu_flg == 0)
						{
							rgb_alpha = rgb_alpha * icade_col_par_get() / 100;
						}
					}
					// chr is reused here as the value passed to draw_menu_icon_button: 14 + i or
					// 20 + i, or 0 during a dialog, animation or twitter request.
					chr = ((app.show_chr_sel == 0) ? (14 + i) : (20 + i));
					if (app.dialogFlg != 0 || app.menu_act_time != 0)
					{
						chr = 0;
					}
					if (twitter_req_stat != 0)
					{
						chr = 0;
					}
					draw_menu_icon_button(app, fld_menu_idx_tbl[i], x, y, 100, chr, alpha, rgb_alpha, 0, 0, 0, 0);
					if (i == 8 && farm_syuukaku_chk(app) != 0)
					{
						// The badge bobs through eight offsets from -2 to 2, changing every 6
						// ticks of sysTim, so one cycle lasts 48 ticks.
						int[] bob_tbl = new int[8] { 0, -1, -2, -1, 0, 1, 2, 1 };
						draw_ptn_sub2(app, 299, x + 71, y - 18 + bob_tbl[app.sysTim / 6 % 8], 100, 100, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
					}
					else if (i == 3 && trophy_jyouken_clear_chk(app) != 0)
					{
						int[] bob_tbl = new int[8] { 0, -1, -2, -1, 0, 1, 2, 1 };
						draw_ptn_sub2(app, 299, x + 71, y - 18 + bob_tbl[app.sysTim / 6 % 8], 100, 100, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
					}
				}
				if (app.sys_save[72] != 0)
				{
					int alpha = 100;
					if (twitter_button_flg != 0 && app.sys_save[31] != 0 && twitter_req_stat == 0)
					{
						alpha = icade_col_par_get();
					}
					ofs = slide * 4;
					if (ofs > 180)
					{
						ofs = 180;
					}
					draw_ptn_sub2(app, 284, 370 + base_x, 460 + ofs + base_y - 12, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
					if (app.menu_act_time == 0)
					{
						// sys_key_req for key 34 is made with sys_key_req_hosei_flg cleared, and
						// the flag is set to 1 right after.
						app.sys_key_req_hosei_flg = 0;
						sys_key_req(34, 370 + base_x, 460 + ofs + base_y - 12, 220, 64, 1, 2);
						app.sys_key_req_hosei_flg = 1;
					}
				}
				rgb_alpha = 100;
				// The bottom icon 43 is drawn at half strength when player_max is 1.
				if (app.player_max == 1)
				{
					rgb_alpha = 50;
				}
				if (app.top_change_menu_flg != 0 && app.sys_save[31] != 0)
				{
					rgb_alpha = rgb_alpha * icade_col_par_get() / 100;
				}
				ofs = slide * 4;
				if (ofs > 180)
				{
					ofs = 180;
				}
				draw_menu_icon_button(app, 43, 10 + base_x, 550 + ofs + base_y, 100, (app.menu_act_time == 0) ? 35 : 0, 100, rgb_alpha, 0, 0, 0, 0);
			}
			else
			{
				window_draw(app, 0, 0, 960, 640, 32, 11, 100);
				if (gameSystem.japan)
				{
					// sel_str_idx_tbl maps selMnu to a string table row; only menus 1, 4 and 5 have
					// a row, and the -1 entries would fail as an index.
					sel_window_draw_sub(app, 8, 205, menu_sel_str_tbl[sel_str_idx_tbl[app.selMnu]], menu_sel_ans_str_tbl[sel_str_idx_tbl[app.selMnu]], null, app.player_max, app.show_chr, (app.dialogFlg == 0) ? 14 : (-1), 0, 0, 0, 0);
				}
				else
				{
					sel_window_draw_sub(app, 8, 205, e_menu_sel_str_tbl[sel_str_idx_tbl[app.selMnu]], e_menu_sel_ans_str_tbl[sel_str_idx_tbl[app.selMnu]], null, app.player_max, app.show_chr, (app.dialogFlg == 0) ? 14 : (-1), 0, 0, 0, 0);
				}
			}
		}
		int lock_chr = (chr = -1);
		if (app.show_chr_sel != 0)
		{
			chr = app.show_chr;
			if (app.selMnu == 5)
			{
				lock_chr = chr;
				// For menu 5 the chosen hero is still passed as lock_chr, but the cursor is hidden
				// unless selSys is 2 and sys_save[31] is set.
				if (app.selSys != 2 || app.sys_save[31] == 0)
				{
					chr = -1;
				}
			}
		}
		if (mode == 0 && app.sub_cock_draw_cancel_flg == 0)
		{
			if (((flg & 16) == 0 && app.show_chr_sel == 0) || app.selMnu == 7)
			{
				// When slide*4 goes above 200 the offset becomes 282. For example, slide 81 gives
				// 324, which becomes 282 and places the panel at x 1109.
				ofs = slide * 4;
				if (ofs > 200)
				{
					ofs = 282;
				}
				time_gold_draw(app, 827 + ofs + base_x, 456 + base_y - 15);
			}
			if ((flg & 16) == 0)
			{
				ofs = slide * 4;
				if (ofs > 106)
				{
					ofs = 106;
				}
				party_stat_draw(app, chr, lock_chr, 0, 0, ofs, 0);
			}
			else
			{
				if ((app.mnuFlg & 0x2080) != 0 && app.dialogFlg == 0)
				{
					// In item use, modes 6 and 2 pass 99 as the character to party_stat_draw, and
					// other modes pass selUse.
					if (app.item_use_mode == 6 || app.item_use_mode == 2)
					{
						chr = 99;
					}
					else
					{
						chr = app.selUse;
					}
				}
				else if (app.selMnu == 5 && app.dialogFlg == 0)
				{
					key_req = 2;
				}
				if ((app.mnuFlg & 0x10002080) == 0)
				{
					party_stat_draw(app, chr, lock_chr, 0, key_req, 0, 1);
				}
			}
		}
		// The queued draw requests are flushed and the 2D layer is reset to the camera layer zoom.
		// Menu 8 skips the final draw_2d_req_draw_sub pass.
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer]);
		clip_enable_flg = true;
		if (app.selMnu != 8)
		{
			draw_2d_req_draw_sub(app, 3);
		}
	}

	/// <summary>
	/// Returns the position in have_item_list, not the quest number, of the first entry whose
	/// scr_flg[400 + id] is 1. If there is none it looks for 3, then for 2. It returns -1 when
	/// nothing matches or the list is empty.
	/// </summary>
	private short get_top_quest_no(GameLib app)
	{
		int i = 0;
		short result = -1;
		for (; i < app.have_item_list_max; i++)
		{
			if (app.scr_flg[400 + app.have_item_list[i]] == 1)
			{
				result = (short)i;
				break;
			}
		}
		if (result == -1)
		{
			for (i = 0; i < app.have_item_list_max; i++)
			{
				if (app.scr_flg[400 + app.have_item_list[i]] == 3)
				{
					result = (short)i;
					break;
				}
			}
			if (result == -1)
			{
				for (i = 0; i < app.have_item_list_max; i++)
				{
					if (app.scr_flg[400 + app.have_item_list[i]] == 2)
					{
						result = (short)i;
						break;
					}
				}
			}
		}
		return result;
	}

	private short get_now_quest(GameLib app, sbyte[] flg, int mode)
	{
		// Mode 1 scans quest_narabi_tbl[88..102], mode 2 scans [103..112], and any other mode
		// scans [0..87]. The result is the quest number itself, or -1.
		int start_idx = 0;
		int end_idx = 88;
		if (mode == 1)
		{
			start_idx = 88;
			end_idx = 103;
		}
		else if (mode == 2)
		{
			start_idx = 103;
			end_idx = 113;
		}
		int i = 0;
		short result = -1;
		for (i = start_idx; i < end_idx; i++)
		{
			if (flg[400 + quest_narabi_tbl[i]] == 1)
			{
				result = quest_narabi_tbl[i];
				break;
			}
		}
		return result;
	}

	private int main_menu_lock_chk(GameLib app, int menu_idx)
	{
		// Pairs of (scr_hensu index, minimum) for each menu; -1 means never locked. Menus 3, 8 and
		// 9 stay locked while scr_hensu[20] < 100; a value of 99, for example, returns 0. menu_idx
		// must be 0..9.
		int[] lock_tbl = new int[20]
		{
			-1, -1, -1, -1, -1, -1, 20, 100, -1, -1,
			-1, -1, -1, -1, -1, -1, 20, 100, 20, 100
		};
		if (lock_tbl[menu_idx * 2] != -1 && app.scr_hensu[lock_tbl[menu_idx * 2]] < lock_tbl[menu_idx * 2 + 1])
		{
			return 0;
		}
		return 1;
	}

	private int sub_menu_lock_chk(GameLib app, int menu_idx)
	{
		int[] lock_tbl = new int[16]
		{
			-1, -1, -1, -1, 20, 100, -1, -1, -1, -1,
			-1, -1, -1, -1, -1, -1
		};
		// Sub menu 0 is also locked whenever scr_hensu[261] is non-zero. Sub menu 2 uses the same
		// scr_hensu[20] < 100 rule, and menu_idx must be 0..7.
		if (menu_idx == 0 && app.scr_hensu[261] != 0)
		{
			return 0;
		}
		if (lock_tbl[menu_idx * 2] != -1 && app.scr_hensu[lock_tbl[menu_idx * 2]] < lock_tbl[menu_idx * 2 + 1])
		{
			return 0;
		}
		return 1;
	}

	private void mov_yuka_chk_init(GameLib app)
	{
		// The two moving-floor slots use 200 to mean free. Slot 0 is given to plyIdx, which
		// mov_yuka_chk relies on when it uses slot 0 for the player.
		for (int i = 0; i < 2; i++)
		{
			app.mov_yuka_x[i] = 0;
			app.mov_yuka_y[i] = 0;
			app.mov_yuka_chk_chr[i] = 200;
		}
		app.mov_yuka_chk_chr[0] = (short)app.plyIdx;
	}

	private int mov_yuka_ctrl_idx_get(GameLib app, int cidx)
	{
		for (int i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == cidx)
			{
				return i;
			}
		}
		return -1;
	}

	private int mov_yuka_ctrl_chr_set(GameLib app, int cidx)
	{
		// An existing slot for cidx wins over a free one even if the free slot comes first. The
		// result is -1 when both slots belong to other characters.
		int midx = -1;
		for (int i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == 200)
			{
				if (midx == -1)
				{
					midx = i;
				}
			}
			else if (app.mov_yuka_chk_chr[i] == cidx)
			{
				midx = i;
				break;
			}
		}
		if (midx != -1)
		{
			app.mov_yuka_chk_chr[midx] = (short)cidx;
		}
		return midx;
	}

	private int mov_yuka_ctrl_chr_clr(GameLib app, int cidx)
	{
		// Frees the slot and zeroes its push vector, so a later owner does not inherit the slide.
		for (int i = 0; i < 2; i++)
		{
			if (app.mov_yuka_chk_chr[i] == cidx)
			{
				app.mov_yuka_chk_chr[i] = 200;
				app.mov_yuka_x[i] = 0;
				app.mov_yuka_y[i] = 0;
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 1 when cidx stands on a push or ice tile at a grid point, or is still being carried.
	/// Other characters return 0 unless they hold a slot.
	/// </summary>
	private int mov_yuka_chk(GameLib app, int cidx)
	{
		int midx = 0;
		if (cidx != app.plyIdx)
		{
			midx = mov_yuka_ctrl_idx_get(app, cidx);
			if (midx == -1)
			{
				return 0;
			}
		}
		int ret = 0;
		// Floors are ignored entirely while scr_hensu[299] is 2 or less.
		if (app.scr_hensu[299] <= 2)
		{
			return ret;
		}
		// The player is skipped while scr_hensu[304] is set or the equipment check for 286 passes;
		// other slot holders are always tested.
		if (cidx != app.plyIdx || (app.scr_hensu[304] == 0 && all_chr_soubi_chk(app, 286, 0) == 0))
		{
			int mi = gctrl_map_png_idx_get(app);
			int put_cod = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], MyukaTbl[mi][2]);
			if ((MyukaTbl[mi][0] != -1 && put_cod >= MyukaTbl[mi][0] && put_cod <= MyukaTbl[mi][1]) || (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0))
			{
				// Tiles are tested only when both coordinates are multiples of 60, that is, on the
				// grid.
				if (app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0)
				{
					for (int i = 0; i < 4; i++)
					{
						if (put_cod == MyukaTbl[mi][0] + i)
						{
							ret = 1;
							break;
						}
					}
					if (ret != 0)
					{
						return ret;
					}
				}
			}
			if (KyukaTbl[mi][0] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
			{
				put_cod = map_ptn_no_get(app, app.gchr_x[cidx], app.gchr_y[cidx], KyukaTbl[mi][1]);
				if (app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0 && put_cod == KyukaTbl[mi][0])
				{
					ret = 1;
				}
			}
			// A character whose slot still has a vector, or who has not reached its target
			// position, counts as moving.
			if (ret == 0 && (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0 || app.gchr_object_x[cidx] != app.gchr_x[cidx] || app.gchr_object_y[cidx] != app.gchr_y[cidx]))
			{
				ret = 1;
			}
		}
		return ret;
	}

	private void jidou_yuka_mov_chk(GameLib app)
	{
		// Each occupied slot is processed once its character has reached its target, so a push
		// starts only from rest.
		for (int i = 0; i < 2; i++)
		{
			int cidx = app.mov_yuka_chk_chr[i];
			if (cidx != 200 && (i != app.plyIdx || (app.scr_hensu[304] == 0 && all_chr_soubi_chk(app, 286, 0) == 0)) && app.gchr_object_x[cidx] == app.gchr_x[cidx] && app.gchr_object_y[cidx] == app.gchr_y[cidx])
			{
				jidou_yuka_mov_chk_sub(app, cidx, i);
			}
		}
	}

	private void jidou_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
	{
		sbyte push_hit = 0;
		int cs_no = 60;
		int mi = gctrl_map_png_idx_get(app);
		// The tile is sampled at the cell centre (+30), so a character slightly off grid still
		// reads the cell it mostly covers.
		int put_cod = map_ptn_no_get(app, app.gchr_x[cidx] + cs_no / 2, app.gchr_y[cidx] + cs_no / 2, MyukaTbl[mi][2]);
		if ((MyukaTbl[mi][0] != -1 && put_cod >= MyukaTbl[mi][0] && put_cod <= MyukaTbl[mi][1]) || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
		{
			GSYS.route_ctrl_init(1);
			ply_next_pos_init(app);
			int push_start = 0;
			// An existing vector continues a slide. Otherwise the axis across the push direction
			// is snapped first, and the push only starts once the character is aligned on it.
			if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
			{
				push_start = 1;
			}
			else
			{
				if (put_cod == MyukaTbl[mi][0] || put_cod == MyukaTbl[mi][0] + 2)
				{
					// Rounds to the nearest multiple of 60: y 95 becomes 120, and y 85 becomes 60.
					app.gchr_object_y[cidx] = (short)((app.gchr_y[cidx] + cs_no / 2) / cs_no * cs_no);
				}
				else if (put_cod == MyukaTbl[mi][0] + 1 || put_cod == MyukaTbl[mi][0] + 3)
				{
					app.gchr_object_x[cidx] = (short)((app.gchr_x[cidx] + cs_no / 2) / cs_no * cs_no);
				}
				if (((put_cod == MyukaTbl[mi][0] + 1 || put_cod == MyukaTbl[mi][0] + 3) && app.gchr_x[cidx] % cs_no == 0) || ((put_cod == MyukaTbl[mi][0] || put_cod == MyukaTbl[mi][0] + 2) && app.gchr_y[cidx] % cs_no == 0))
				{
					push_start = 1;
				}
			}
			if (push_start != 0)
			{
				// The four codes from the first push tile give +x, -y, -x and +y, each one cell of
				// 60 px, and set move directions 0 to 3.
				if (put_cod == MyukaTbl[mi][0])
				{
					app.mov_yuka_x[midx] = 60;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 0;
					if ((app.gchr_flg[cidx] & 0x800) != 0)
					{
						push_hit = 1;
					}
				}
				else if (put_cod == MyukaTbl[mi][0] + 1)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = -60;
					app.gchr_move_muki[cidx] = 1;
					if ((app.gchr_flg[cidx] & 0x800) != 0)
					{
						push_hit = 1;
					}
				}
				else if (put_cod == MyukaTbl[mi][0] + 2)
				{
					app.mov_yuka_x[midx] = -60;
					app.mov_yuka_y[midx] = 0;
					app.gchr_move_muki[cidx] = 2;
					if ((app.gchr_flg[cidx] & 0x800) != 0)
					{
						push_hit = 1;
					}
				}
				else if (put_cod == MyukaTbl[mi][0] + 3)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 60;
					app.gchr_move_muki[cidx] = 3;
					if ((app.gchr_flg[cidx] & 0x800) != 0)
					{
						push_hit = 1;
					}
				}
				else if ((app.gchr_flg[cidx] & 0x400) != 0)
				{
					app.mov_yuka_x[midx] = 0;
					app.mov_yuka_y[midx] = 0;
					app.gchr_flg[cidx] &= -1089;
				}
			}
		}
		// With 0x800 set, the character moves only if a push tile set push_hit this call.
		if ((app.gchr_flg[cidx] & 0x800) != 0 && push_hit != 1)
		{
			return;
		}
		if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
		{
			// The target moves one cell along the vector and is snapped to the grid. Bits 0x440
			// are set, and the player's key-change state and auto direction are reset so input
			// does not fight the slide.
			app.gchr_object_x[cidx] += app.mov_yuka_x[midx];
			app.gchr_object_y[cidx] += app.mov_yuka_y[midx];
			app.gchr_object_x[cidx] = (short)((app.gchr_object_x[cidx] + cs_no / 2) / cs_no * cs_no);
			app.gchr_object_y[cidx] = (short)((app.gchr_object_y[cidx] + cs_no / 2) / cs_no * cs_no);
			// Speed is 60 / cel_move_cnt * 2 with integer division; with cel_move_cnt 10 it is 12.
			app.gchr_spd[cidx] = (short)(60 / cel_move_cnt * 2);
			app.gchr_flg[cidx] |= 1088;
			if (cidx == app.plyIdx)
			{
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.jidou_muki = -1;
			}
		}
	}

	/// <summary>
	/// Runs only while scr_hensu[299] is above 2. It checks the same slot conditions as
	/// jidou_yuka_mov_chk, but uses 287 in the player's equipment check.
	/// </summary>
	private void ice_yuka_mov_chk(GameLib app)
	{
		if (app.scr_hensu[299] <= 2)
		{
			return;
		}
		for (int i = 0; i < 2; i++)
		{
			int cidx = app.mov_yuka_chk_chr[i];
			if (cidx != 200 && (i != app.plyIdx || (app.scr_hensu[304] == 0 && all_chr_soubi_chk(app, 287, 0) == 0)) && app.gchr_object_x[cidx] == app.gchr_x[cidx] && app.gchr_object_y[cidx] == app.gchr_y[cidx])
			{
				ice_yuka_mov_chk_sub(app, cidx, i);
			}
		}
	}
}
