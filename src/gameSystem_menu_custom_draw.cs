public partial class gameSystem
{
	// 武器の付与効果 1..21 の名前 ([番号 - 1])
	private string[] add_para_name = para_name_make("付与効果", 21);
	private string[] e_add_para_name = para_name_make("Effect ", 21);

	/// <summary>
	/// Builds num labels by appending the 1-based index to head, e.g. head "Effect ", num 21 gives
	/// "Effect 1" through "Effect 21". It is static because the field initializers above call it,
	/// and those cannot call instance methods.
	/// </summary>
	static string[] para_name_make(string head, int num) {
		string[] ret = new string[num];
		for (int i = 0; i < num; i++) ret[i] = head + (i + 1);
		return ret;
	}

	/// <summary>
	/// Picks one screen from app.selEqu and app.selGrp. If selEqu is 0, it draws the three-way mode
	/// picker and returns. Groups 0 and 2 share one layout and group 1 has its own. selEqu 2 shows
	/// the chosen base weapon above a material list; any other non-zero value shows the
	/// owned-weapon list. A non-zero selSys dims the screen and adds a confirmation or result
	/// dialog on top.
	/// </summary>
	private void menu_custom_draw(GameLib app)
	{
		// Maps the group index to the row of the select-string tables used for the description
		// window below the three panels.
		int[] groupMsg = new int[]{KEY_DIR_19, KEY_DIR_20, KEY_DIR_MOVE};
		string[] groupName = new string[]{"武器の強化", "付与効果の移植", "お気に入り設定"};
		string[] e_groupName = new string[]{"Upgrade", "Transfer effect", "Favorite Settings"};
		string[][] selStr = japan ? menu_sel_str_tbl : e_menu_sel_str_tbl;
		string[][] selAns = japan ? menu_sel_ans_str_tbl : e_menu_sel_ans_str_tbl;
		string[] itemNames = japan ? item_nam_tbl : e_item_nam_tbl;
		string[] itemText = japan ? item_setumei_tbl : e_item_setumei_tbl;

		if (app.selEqu == 0)
		{
			// Mode selection: upgrade / transfer / favorites
			for (int i = 0; i < 3; i++)
			{
				int x = KEY_DIR_30 + i * 300;
				int y = 100;
				int flags = KEY_DIR_2;
				__setColor(app, 0xFFFFFF);
				// The yellow, 0x4000-flagged panel is drawn only for the current group, while
				// sys_save[KEY_DIR_17] is set and selOptSta is 0.
				if (i == app.selGrp && app.sys_save[KEY_DIR_17] != 0 && app.selOptSta == 0)
				{
					flags |= 0x4000;
					__setColor(app, 0xFFFF00);
				}
				window_draw(app, x, y, 274, 70, flags, 1, 100);
				drawString_sub(app, japan ? groupName[i] : e_groupName[i], x + 137, y + KEY_DIR_10, 9);
				if (i == app.selGrp)
				{
					// The outline frame sits 6 pixels outside the panel on each side: 274 + 12 =
					// 286 wide and 70 + 12 = 82 high.
					window_draw(app, x - 6, y - 6, 286, 82, SYS_KEY_BUTTON_ON, 11, 100);
				}
				// Registers touch ids 14, 15 and 16 for the three panels, in draw order.
				sys_key_req(14 + i, x, y, 274, 70, 1, 2);
			}
			// While selOptSta is 0, the window gets -1 in place of a character index.
			int chr = app.selOptSta != 0 ? app.show_chr : -1;
			if (app.selGrp != 2)
			{
				// Groups 0 and 1 pass player_max; group 2 takes the sub variant with a fixed 5.
				sel_window_draw(app, 8, 205, selStr[groupMsg[app.selGrp]], selAns[groupMsg[app.selGrp]], app.player_max, chr, KEY_DIR_3, 0);
			}
			else
			{
				sel_window_draw_sub(app, 8, 205, selStr[groupMsg[app.selGrp]], selAns[groupMsg[app.selGrp]], null, 5, chr, KEY_DIR_3, 0, 0, 1, 0);
			}
			return;
		}

		window_draw(app, 6, 8, 948, KEY_DIR_27, 4, 1, 100);
		__setColor(app, 0xFFFFFF);
		setShadowColor(app, 0);
		string title;
		if (app.selGrp == 2)
		{
			title = japan ? "お気に入り武器" : "Favorite Weapons";
		}
		else
		{
			title = japan ? "ベース武器" : "Base weapon";
		}
		drawString_sub(app, title, KEY_DIR_ALL, KEY_DIR_2, 8);
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

		if (app.selGrp == 0 || app.selGrp == 2)
		{
			// Upgrade / favorites
			window_draw(app, 6, 61, 948, 86, KEY_DIR_2, 0, 100);
			if (app.selEqu == 2)
			{
				// Indexes of 150 and up read other scr_hensu ranges through the get_equ_* helpers
				// with wep - 150. For example, wep 152 takes its icon item from scr_hensu[516],
				// while wep 3 uses the low byte of scr_hensu[1703] plus 100.
				var wep = app.have_item_list[app.itemIdx];
				wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9);
				int icon;
				if (wep >= 150)
				{
					icon = get_item_icon(app.scr_hensu[514 + (wep - 150)]);
				}
				else
				{
					icon = get_item_icon((app.scr_hensu[1700 + wep] & 255) + 100);
				}
				int option = custom_wep_option(app, wep);
				draw_ptn_sub2(app, icon, KEY_DIR_13, 66, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn(app, 275, KEY_DIR_8, 118);

				int atk = wep >= 150 ? get_equ_wep_atk(app, wep - 150, 2) : get_have_wep_atk(app, wep, 2);
				// The attack bonus is drawn only when positive; a zero or negative value shows
				// nothing.
				if (atk > 0)
				{
					drawString_sub(app, japan ? "＋" : "+", 71, 76, 8);
					draw_kazu_str_sub(app, atk, 1, 135, 76, 1, 8, KEY_DIR_2);
				}
				int nextExp = wep >= 150 ? get_equ_wep_next_exp(app, wep - 150, app.custom_add_lv) : get_have_wep_next_exp(app, wep, app.custom_add_lv);
				int level = get_wep_param(app, option, 1);
				if (app.custom_add_lv > 0)
				{
					// When the attack bonus is shown, the cyan "+level" is shifted right by 5
					// steps of KEY_DIR_2 so it does not overlap the bonus.
					int ofs = atk != 0 ? 5 : 0;
					__setColor(app, 0x00FFFF);
					drawString_sub(app, japan ? "＋" : "+", 71 + KEY_DIR_2 * ofs + 4, 76, 8);
					draw_kazu_str_sub(app, app.custom_add_lv, 1, 71 + KEY_DIR_2 * (ofs + 4), 76, 1, 8, KEY_DIR_2);
				}
				__setColor(app, 0xFFFFFF);
				// Once the current level plus the pending levels reaches 999, minus_draw_str
				// output replaces both experience figures.
				if (level + app.custom_add_lv >= 999)
				{
					minus_draw_str(app, 137, 113, 3, 1, 8, KEY_DIR_2);
					drawString_sub(app, japan ? "／" : "/", 157, 113, 8);
					minus_draw_str(app, 209, 113, 3, 1, 8, KEY_DIR_2);
				}
				else
				{
					// Shown experience is base plus gained minus removed, e.g. 100 + 50 - 20 =
					// 130.
					int exp = app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp;
					draw_kazu_str_sub(app, exp, 1, 137, 113, 1, 8, KEY_DIR_2);
					drawString_sub(app, japan ? "／" : "/", 157, 113, 8);
					draw_kazu_str_sub(app, nextExp, 1, 209, 113, 1, 8, KEY_DIR_2);
				}
				wep_option_draw(app, 257, 61, option, 1);
				custom_material_list_draw(app, itemNames, KEY_DIR_2);
			}
			else
			{
				custom_have_list_draw(app, itemNames, app.selGrp == 2 ? KEY_DIR_1 : 14);
			}

			__setColor(app, 0xFFFFFF);
			if (app.selEqu == 2)
			{
				if (japan)
				{
					window_draw(app, 206, 569, 548, KEY_DIR_29, 4, 3, 100);
					drawString_sub(app, "素材となる武器を選択してください。（複数可）", 480, 578, 9);
				}
				else
				{
					window_draw(app, 166, 569, 628, KEY_DIR_29, 4, 3, 100);
					drawString_sub(app, "Select material weapon(s) to be used. Multi-use: OK", 480, 578, 9);
				}
				int flags = 1;
				int frame = 1;
				// While a dialog is open (selSys non-zero), the button keeps its yellow colour and
				// frame 3 but loses the 0x4000 bit.
				if (app.selOpt != 0 && app.sys_save[KEY_DIR_17] != 0)
				{
					flags |= 0x4000;
					frame = 3;
					__setColor(app, 0xFFFF00);
					if (app.selSys != 0)
					{
						flags &= ~0x4000;
					}
				}
				draw_win_cur_area(app, KEY_DIR_25, 555, 140, 70, flags, frame, 100, 20L);
				// A shop_all_price of 0 or less shows the cyan "Select All" label; a positive
				// value switches the button to "Confirm".
				if (app.shop_all_price <= 0)
				{
					__setColor(app, 0x00FFFF);
					drawString_sub(app, japan ? "全選択" : "Select All", 109, 577, 9);
				}
				else
				{
					drawString_sub(app, japan ? "決\u3000定" : "Confirm", 109, 577, 9);
				}
			}
			else
			{
				if (app.selGrp == 2)
				{
					window_draw(app, 206, 569, 548, KEY_DIR_29, 4, 1, 100);
					drawString_sub(app, japan ? "お気に入り登録する武器を選択してください。" : "Select a favorite weapon to lock.", 480, 578, 9);
				}
				else
				{
					window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
					drawString_sub(app, japan ? "ベースとなる武器を選択してください。" : "Select a base weapon.", 480, 578, 9);
				}
				if (app.have_item_list_max > 0)
				{
					custom_setumei_draw(app, itemText);
				}
			}

			if (app.selSys != 0)
			{
				// Dims the whole 960x640 screen under the dialog.
				fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
				// selSys values 1 and 2 show the yes/no question. Values of 3 and up show the
				// result, whose touch area (id 14) covers the whole screen.
				if (app.selSys < 3)
				{
					sel_window_draw(app, 8, 205, selStr[KEY_DIR_21], selAns[KEY_DIR_21], 2, app.selAsk, 14, 0);
					__setColor(app, 0xFF0000);
					drawString_sub(app, japan ? "（素材武器は合成してしまうと消えてしまいます。）" : "(Material weapon(s) will disappear when synthesized.)", 480, 267, 9);
				}
				else
				{
					window_draw(app, 8, 205, 944, 230, 8, 2, 100);
					__setColor(app, 0xFFFFFF);
					setShadowColor(app, 0);
					drawString_sub(app, japan ? "合成しました。" : "Synthesized.", 480, 307, 9);
					// The indicator cycles through patterns 355 to 359, holding each for 4 ticks;
					// for example, sysTim 13 gives 13 / 4 = 3, so pattern 358.
					draw_ptn(app, 225, 902, 355 + app.sysTim / 4 % 5);
					sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
				}
			}
			return;
		}

		// Effect transfer
		if (app.selEqu == 2)
		{
			// The base-weapon window is 747 wide here, ending at x 753, which leaves room for the
			// filter button at x 760.
			window_draw(app, 6, 61, 747, 86, KEY_DIR_2, 0, 100);
			wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9);
			wep_option_draw(app, 6, 61, custom_wep_option(app, app.have_item_list[app.itemIdx]), 2);
			custom_material_list_draw(app, itemNames, KEY_DIR_3);
		}
		else
		{
			window_draw(app, 6, 61, 948, 86, KEY_DIR_2, 0, 100);
			custom_have_list_draw(app, itemNames, 14);
		}

		__setColor(app, 0xFFFFFF);
		if (app.selEqu == 2)
		{
			window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 3, 100);
			drawString_sub(app, japan ? "素材となる武器を選択してください。" : "Select the weapons to be used.", 480, 578, 9);
			int flags = 1;
			int frame = 1;
			if (app.selOpt != 0 && app.sys_save[KEY_DIR_17] != 0)
			{
				flags |= 0x4000;
				frame = 3;
				__setColor(app, 0xFFFF00);
				if (app.selSys != 0)
				{
					flags &= ~0x4000;
				}
			}
			// While a dialog is open, the button gets 0 in place of KEY_DIR_6.
			draw_win_cur_area(app, 760, 61, 188, 86, flags, frame, 100, app.selSys != 0 ? 0 : KEY_DIR_6);
			if (app.selUse == 0)
			{
				drawString_sub(app, japan ? "移植可能な" : "Transferable", 854, 77, 9);
				drawString_sub(app, japan ? "全ての武器" : "All weapons", 854, 109, 9);
			}
			else
			{
				// selUse 0 means no filter. Otherwise the table holds a 1-based effect number; for
				// example, a table value of 3 gives index 2 and the label "Effect 3".
				int para = wep_para_use_tbl[app.selUse - 1] - 1;
				drawString_sub(app, japan ? add_para_name[para] : e_add_para_name[para], 854, 77, 9);
				drawString_sub(app, japan ? "含む武器" : "-effect weapons", 854, 109, 9);
			}
		}
		else
		{
			window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
			drawString_sub(app, japan ? "ベースとなる武器を選択してください。" : "Select a base weapon.", 480, 578, 9);
			if (app.have_item_list_max > 0)
			{
				__setColor(app, 0xFFFFFF);
				custom_setumei_draw(app, itemText);
			}
		}

		if (app.selSys == 0)
		{
			return;
		}
		fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);
		// selSys values 1, 2 and 6 and up get the confirmation view; 3, 4 and 5 get a message box.
		// The header and base weapon are redrawn at x 106 so they stay visible above the dimmed
		// layer.
		if (app.selSys < 3 || app.selSys >= 6)
		{
			window_draw(app, 6, 8, 948, KEY_DIR_27, 4, 1, 100);
			window_draw(app, 106, 61, 747, 86, KEY_DIR_2, 0, 100);
			__setColor(app, 0xFFFFFF);
			drawString_sub(app, japan ? "ベース武器" : "Base weapon: ", KEY_DIR_ALL, KEY_DIR_2, 8);
			wep_name_draw(app, app.have_item_list[app.itemIdx], 480, KEY_DIR_2, 0, 9);
			int option = custom_wep_option(app, app.have_item_list[app.itemIdx]);
			wep_option_draw(app, 106, 61, option, 2);
			window_draw(app, 236, 569, 488, KEY_DIR_29, 4, 1, 100);
			// A 9999 entry under the cursor selects the deletion flow; a selSys of 6 in that flow
			// uses the sub window with selPos and selItm.
			if (app.shop_item_list[app.menu_csr] == 9999)
			{
				if (app.selSys == 6)
				{
					sel_window_draw_sub(app, 8, 205, selStr[KEY_DIR_MENU], selAns[KEY_DIR_MENU], null, app.selPos, app.selItm, 14, 0, 1, 0, 0);
				}
				else
				{
					sel_window_draw(app, 8, 205, selStr[KEY_DIR_23], selAns[KEY_DIR_23], 2, app.selAsk, 14, 0);
				}
				__setColor(app, 0xFFFF00);
				drawString_sub(app, japan ? "（効果の削除を行うと、やり直す事はできません。）" : "(Deleted effects will be permanent.)", 480, 267, 9);
				__setColor(app, 0xFFFFFF);
				drawString_sub(app, japan ? "今回削除される効果" : "Effects to be deleted: ", 480, 578, 9);
			}
			else
			{
				sel_window_draw(app, 8, 205, selStr[KEY_DIR_22], selAns[KEY_DIR_22], 2, app.selAsk, 14, 0);
				__setColor(app, 0xFFFF00);
				drawString_sub(app, japan ? "（素材武器は移植してしまうと消えてしまいます。）" : "(Material weapons will disappear when transferred.)", 480, 267, 9);
				__setColor(app, 0xFFFFFF);
				drawString_sub(app, japan ? "今回追加される効果" : "Effects to be added: ", 480, 578, 9);
				// In the transfer flow, the slots show the material's effects, so option is
				// swapped to the material's value; in the deletion flow it stays the base
				// weapon's.
				option = custom_wep_option(app, app.shop_item_list[app.menu_csr]);
			}

			// Counts the non-negative entries among the 4 slot levels. The loop below then reads
			// slot_param_lv[0] through slot_param_lv[slotCount - 1] in order.
			int slotCount = 0;
			for (int i = 0; i < 4; i++)
			{
				if (app.slot_param_lv[i] >= 0)
				{
					slotCount++;
				}
			}
			__setColor(app, 0xFFFFFF);
			for (int i = 0; i < slotCount; i++)
			{
				// Centres the slot windows on x 480. For 3 slots the offsets are -160, 0 and 160;
				// each 158-wide window starts at 401 + ofs, so its middle is 480 + ofs.
				int ofs = i * 160 - (slotCount - 1) * 80;
				window_draw(app, 401 + ofs, 479, 158, 86, KEY_DIR_2, 3, 100);
				// Slot labels are numbered from shop_all_price + 1 upward.
				drawString_sub(app, string.Format(japan ? "スロット{0}" : "Slot {0}", get_str_large_num(app, app.shop_all_price + i + 1, 1)), 480 + ofs, 494, 9);
				// Parameter 10 + level gives a 1-based effect number used to pick the icon, and
				// parameter 2 + level gives the percentage drawn beside it.
				int param = get_wep_param(app, option, 10 + app.slot_param_lv[i]);
				draw_ptn_sub(app, para_icon_tbl[param - 1], 425 + ofs, 521, 100, 100, 0);
				param = get_wep_param(app, option, 2 + app.slot_param_lv[i]);
				draw_kazu_str_sub(app, param, 1, 498 + ofs, 532, 1, 8, KEY_DIR_2);
				drawString_sub(app, "％", 518 + ofs, 532, 8);
			}
		}
		else
		{
			window_draw(app, 8, 205, 944, 230, 8, 2, 100);
			__setColor(app, 0xFFFFFF);
			setShadowColor(app, 0);
			string msg;
			// selSys 4 and 5 report that no slot is available. Any other value here (3) reports
			// that the operation finished, and the 9999 check chooses between deletion and
			// transfer.
			if (app.selSys == 4)
			{
				msg = japan ? "空きスロットがありません。" : "No empty slots.";
			}
			else if (app.selSys == 5)
			{
				msg = japan ? "削除するスロットがありません。" : "No slots to delete.";
			}
			else if (app.shop_item_list[app.menu_csr] == 9999)
			{
				msg = japan ? "削除しました。" : "Deleted.";
			}
			else
			{
				msg = japan ? "移植しました。" : "Transferred.";
			}
			drawString_sub(app, msg, 480, 307, 9);
			draw_ptn(app, 225, 902, 355 + app.sysTim / 4 % 5);
			sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		}
	}

	private int custom_wep_option(GameLib app, int wep)
	{
		// Indexes of 150 and up read scr_hensu[1694 + (wep - 150)] directly; lower indexes take
		// bits 8 to 15 of scr_hensu[1700 + wep], the same word whose low byte gives the item.
		if (wep >= 150)
		{
			return app.scr_hensu[1694 + (wep - 150)];
		}
		return app.scr_hensu[1700 + wep] >> 8 & 255;
	}

	private void custom_setumei_draw(GameLib app, string[] itemText)
	{
		var wep = app.have_item_list[app.itemIdx];
		int item;
		// Uses the same item lookup as the icon in menu_custom_draw. Each item has two description
		// lines at itemText[item * 2] and itemText[item * 2 + 1], drawn from y 70 down in steps of
		// KEY_DIR_18.
		if (wep >= 150)
		{
			item = app.scr_hensu[514 + (wep - 150)];
		}
		else
		{
			item = (app.scr_hensu[1700 + wep] & 255) + 100;
		}
		for (int line = 0; line < 2; line++)
		{
			drawString_sub(app, get_quest_setumei_chg(app, itemText[item * 2 + line]), 480, 76 + line * KEY_DIR_18 - 6, 9);
		}
	}

	private void custom_material_list_draw(GameLib app, string[] itemNames, int kind)
	{
		// Page count is rounded up over 6 entries per page; for example, mnuMax 13 gives (13 + 5)
		// / 6 = 3 pages. While a flick jump is pending (index 0 or more), the page comes from that
		// index with no drag offset; otherwise it comes from the list start plus menu_pos_add_x.
		if (app.menu_flick_jump_idx >= 0)
		{
			page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.mnuMax + 5) / 6, app.menu_flick_jump_idx / 6, 0, 960);
		}
		else
		{
			page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.mnuMax + 5) / 6, app.menu_idx_start / 6, app.menu_pos_add_x, 960);
		}
		item_list_draw2(app, KEY_DIR_25, 211, 430, 102, 451, 111, app.shop_item_list, itemNames, app.menu_idx_start, 6, app.mnuMax, 2, app.menu_csr, 0, kind, 0, 14);
		// Arrows appear only when the list spans more than one page.
		if (app.mnuMax > 6)
		{
			custom_scroll_arrow_draw(app);
		}
	}

	private void custom_have_list_draw(GameLib app, string[] itemNames, int kind)
	{
		// Works like custom_material_list_draw, but over have_item_list, with itemIdxSta as the
		// list start and itemIdx as the cursor.
		if (app.menu_flick_jump_idx >= 0)
		{
			page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 5) / 6, app.menu_flick_jump_idx / 6, 0, 960);
		}
		else
		{
			page_window_draw(app, 480, 174, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 5) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960);
		}
		item_list_draw2(app, KEY_DIR_25, 211, 430, 102, 451, 111, app.have_item_list, itemNames, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, kind, 0, 14);
		if (app.have_item_list_max > 6)
		{
			custom_scroll_arrow_draw(app);
		}
	}

	private void custom_scroll_arrow_draw(GameLib app)
	{
		// The left arrow moves 0 to 3 pixels left of x 10 and the right arrow 0 to 3 pixels right
		// of x 900, stepping every 4 ticks. Each arrow registers a touch area for KEY_DIR_SC_UP or
		// KEY_DIR_SC_DN.
		draw_ptn_sub2(app, 265, 10 - app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_UP, 10, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
		draw_ptn_sub2(app, 266, 900 + app.sysTim / 4 % 4, 288, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
		sys_key_req(KEY_DIR_SC_DN, 895, 290, KEY_DIR_ANA_ALL, 60, 1, 2);
	}
}
