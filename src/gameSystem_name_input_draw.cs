public partial class gameSystem
{


	// Arena entry (cup * 3 + difficulty): recommended level and entry fee in gold. Both lost: level 1,
	// fee 1 (a fee of 0 could never turn anyone away).
	private int[,] tougijyou_info_tbl = fill_tbl2(12, new int[] { 1, 1 });

	// Name input. Left column: modes 0..2 and "ret" (delete); right column: modes 3..5 and the
	// confirm button; the symbol page's page back, page forward, return and delete buttons.
	private string[] name_input_str_tbl = new string[] { "ABC", "abc", "123", "ret" };

	/// <summary>
	/// Indexed by row in the right column of the main grid; when gameSystem.japan is false only row
	/// 3 is drawn, so only the confirm label shows there.
	/// </summary>
	private string[] name_input_str2_tbl = new string[] { "かな", "カナ", "記号", "OK" };

	/// <summary>
	/// Indexed by k on the symbol page: entries 0 to 2 go in the right column at rows 1 to 3, and
	/// entry 3 goes in the left column at row 3.
	/// </summary>
	private string[] name_input_str3_tbl = new string[] { "<", ">", "Back", "Del" };

	// Button labels by mode: capitals, small letters, digits and marks, hiragana, katakana and
	// the 45 symbols (three pages).
	private string[][] name_input_btn_str_tbl = new string[][]
	{
		new string[] { "ABC", "DEF", "GHI", "JKL", "MNO", "PQR", "STU", "VWX", "YZ", "ΑΒΓΔ", "ΕΖΗΘ", "ΙΚΛΜ", "ΝΞΟΠ", "ΡΣΤΥ", "ΦΧΨΩ" },
		new string[] { "abc", "def", "ghi", "jkl", "mno", "pqr", "stu", "vwx", "yz", "αβγδ", "εζηθ", "ικλμ", "νξοπ", "ρστυ", "φχψω" },
		new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "!", "?", "-", ".", "&" },
		new string[] { "あ", "か", "さ", "た", "な", "は", "ま", "や", "ら", "わ" },
		new string[] { "ア", "カ", "サ", "タ", "ナ", "ハ", "マ", "ヤ", "ラ", "ワ" },
		new string[] { "！", "？", "＃", "＄", "％", "＆", "＊", "＋", "－", "＝", "／", "＼", "＿", "～", "・", "：", "；", "，", "．", "＠", "＾", "｜", "（", "）", "［", "］", "｛", "｝", "＜", "＞", "「", "」", "『", "』", "【", "】", "♪", "☆", "★", "○", "●", "◎", "◇", "◆", "□" },
	};


	/// <summary>
	/// Draws the name-entry screen. At selGrp 0 it shows the party and asks whose name to set;
	/// otherwise selOptSta picks the main 5x5 grid or the symbol page, then the name line is drawn,
	/// and selGrp 2 and above add a dimmed overlay with a message or a question.
	/// </summary>
	private void name_input_draw(gameSystem.GameLib app, int input_mode)
	{
		// Number of name slots: 10 for input_mode 0 and 18 otherwise; it also centres the name
		// line further down.
		int slot_max = 10;
		if (input_mode != 0)
		{
			slot_max = 18;
		}
		this.draw_menu_back(app);
		if (app.selGrp == 0)
		{
			this.party_stat_draw(app, -1, -1, 0, 0, 0, 1);
			if (gameSystem.japan)
			{
				// One choice per party member (player_max), with the cursor on show_chr.
				this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[16], this.menu_sel_ans_str_tbl[16], (int)app.player_max, (int)app.show_chr, 14, 0);
			}
			else
			{
				this.sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[16], this.e_menu_sel_ans_str_tbl[16], (int)app.player_max, (int)app.show_chr, 14, 0);
			}
		}
		else
		{
			short num2 = app.scr_hensu[269 + (int)app.show_chr];
			// Stays set while the grid's sys_key_req calls run and is cleared again after the name
			// line is drawn.
			app.sys_key_req_hosei_flg = 1;
			this.setFont(0, 48);
			int left_x = 24;
			int mid_x = 240;
			if (app.selOptSta == 0)
			{
				this.window_draw(app, 6, 8, 948, 74, 16, 0, 100);
				// Only the three middle columns advance this, so a middle button shows label
				// itemIdxSta + row * 3 + (column - 1); for example, with itemIdxSta 0, row 1,
				// column 2 shows label 4.
				int lbl_idx = app.itemIdxSta;
				for (int row = 0; row < 5; row++)
				{
					for (int column = 0; column < 5; column++)
					{
						int win_mode = 1;
						int col_num = 1;
						int num10 = 0;
						// The highlight needs the cursor on this cell (itemIdx counts row * 5 +
						// column across all 25 cells), selGrp below 2 and sys_save[31] non-zero.
						if (app.itemIdx == row * 5 + column && app.selGrp < 2 && app.sys_save[31] != 0)
						{
							win_mode |= 16384;
							col_num = 3;
						}
						// Columns 0 and 4 hold the side buttons; columns 1 to 3 hold the character
						// buttons.
						if (column == 0 || column == 4)
						{
							if (column == 0)
							{
								// The left table has four entries, so row 4 of the left column
								// stays empty.
								if (row < this.name_input_str_tbl.Length)
								{
									if (num10 == 0)
									{
										this.window_draw(app, left_x, 94 + row * 110, 167, 86, win_mode, col_num, 100);
									}
									else
									{
										this.window_draw(app, left_x, 94 + row * 110, 167, 86, 1, 3, 100);
									}
									if (app.selGrp == 1)
									{
										// The key id is 14 plus the same cell number used by
										// itemIdx; for example, row 2, column 0 registers id 24.
										this.sys_key_req(14 + row * 5 + column, left_x, 94 + row * 110, 167, 86, 1, 2);
									}
									this.__setColor(app, 16777215);
									if ((win_mode & 16384) != 0)
									{
										this.__setColor(app, 16776960);
									}
									if (gameSystem.japan)
									{
										if (this.name_input_str_tbl[row] == "ret")
										{
											this.drawString_sub(app, "削除", left_x + 83, 114 + row * 110, 9);
										}
										else
										{
											this.drawString_sub(app, this.name_input_str_tbl[row], left_x + 83, 114 + row * 110, 9);
										}
									}
									else if (this.name_input_str_tbl[row] == "ret")
									{
										this.drawString_sub(app, "Delete", left_x + 83, 114 + row * 110, 9);
									}
									else
									{
										this.drawString_sub(app, this.name_input_str_tbl[row], left_x + 83, 114 + row * 110, 9);
									}
								}
							}
							else if (row < this.name_input_str2_tbl.Length)
							{
								// Outside Japanese mode the kana and symbol mode buttons are left
								// out and only the confirm button at row 3 is drawn.
								if (gameSystem.japan || row == 3)
								{
									if (num10 == 0)
									{
										this.window_draw(app, left_x + 745, 94 + row * 110, 167, 86, win_mode, col_num, 100);
									}
									else
									{
										this.window_draw(app, left_x + 745, 94 + row * 110, 167, 86, 1, 3, 100);
									}
									if (app.selGrp == 1)
									{
										this.sys_key_req(14 + row * 5 + column, left_x + 745, 94 + row * 110, 167, 86, 1, 2);
									}
									this.__setColor(app, 16777215);
									if ((win_mode & 16384) != 0)
									{
										this.__setColor(app, 16776960);
									}
									// The confirm text gets its own colour while
									// name_input_end_chk is 0, and this overrides the highlight
									// colour set just above.
									if (row == 3 && app.name_input_end_chk == 0)
									{
										this.__setColor(app, 9737364);
									}
									this.drawString_sub(app, this.name_input_str2_tbl[row], left_x + 745 + 83, 114 + row * 110, 9);
								}
							}
						}
						else
						{
							if (num10 == 0)
							{
								// Middle buttons are 155 wide on a 162 step, so column 1 starts at
								// x 240, column 2 at 402 and column 3 at 564.
								this.window_draw(app, mid_x + (column - 1) * 162, 94 + row * 110, 155, 86, win_mode, col_num, 100);
							}
							else
							{
								this.window_draw(app, mid_x + (column - 1) * 162, 94 + row * 110, 155, 86, 1, 3, 100);
							}
							if (app.selGrp == 1)
							{
								this.sys_key_req(14 + row * 5 + column, mid_x + (column - 1) * 162, 94 + row * 110, 155, 86, 1, 2);
							}
							int tbl_idx = (int)app.name_input_mode;
							// In symbol mode the main grid shows the hiragana labels (table 3)
							// rather than the symbols.
							if ((int)app.name_input_mode == 5 && app.selOptSta == 0)
							{
								tbl_idx = 3;
							}
							// Tables shorter than 15 entries leave the trailing buttons blank; the
							// hiragana table has 10 labels, so with itemIdxSta 0 rows 3 and 4 stay
							// empty.
							if (lbl_idx < this.name_input_btn_str_tbl[tbl_idx].Length)
							{
								this.__setColor(app, 16777215);
								if ((win_mode & 16384) != 0)
								{
									this.__setColor(app, 16776960);
								}
								this.drawString_sub(app, this.name_input_btn_str_tbl[tbl_idx][lbl_idx], mid_x + 77 + (column - 1) * 162, 114 + row * 110, 9);
							}
							// Advances even when no label is drawn, so each later button keeps its
							// label index.
							lbl_idx++;
						}
					}
				}
			}
			else
			{
				// Symbol page: first draws the left column rows 0 to 2 and the right column row 0
				// with no highlight, and the full-screen fill below then dims them.
				for (int i = 0; i < 5; i++)
				{
					for (int j = 0; j < 2; j++)
					{
						if (j == 0 && i < 3)
						{
							this.window_draw(app, left_x, 94 + i * 110, 167, 86, 1, 1, 100);
							if (i < this.name_input_str_tbl.Length)
							{
								this.__setColor(app, 16777215);
								if (gameSystem.japan)
								{
									if (this.name_input_str_tbl[i] == "ret")
									{
										this.drawString_sub(app, "削除", left_x + 30, 104 + i * 110, 8);
									}
									else
									{
										this.drawString_sub(app, this.name_input_str_tbl[i], left_x + 83, 114 + i * 110, 1);
									}
								}
								else if (this.name_input_str_tbl[i] == "ret")
								{
									this.drawString_sub(app, "Delete", left_x + 30, 104 + i * 110, 8);
								}
								else
								{
									this.drawString_sub(app, this.name_input_str_tbl[i], left_x + 83, 114 + i * 110, 1);
								}
							}
						}
						else if (i == 0)
						{
							this.window_draw(app, left_x + 745, 94 + i * 110, 167, 86, 1, 1, 100);
							if (i < this.name_input_str2_tbl.Length)
							{
								this.__setColor(app, 16777215);
								this.drawString_sub(app, this.name_input_str2_tbl[i], left_x + 745 + 83, 114 + i * 110, 1);
							}
						}
					}
				}
				// A translucent fill over the whole screen, starting at -screen_ofx; the header
				// window and the page and symbol buttons are drawn after it, so they stay
				// undimmed.
				this.fillRectRGB(-this.screen_ofx, 0, this.screen_width, this.screen_height, -1728053248, 0, 1);
				this.window_draw(app, 6, 8, 948, 74, 16, 0, 100);
				for (int k = 0; k < 4; k++)
				{
					int win_mode = 1;
					int col_num = 1;
					int num10 = 0;
					// A non-zero genFlg puts focus on these four page buttons (selUse picks one);
					// the symbol grid below is highlighted only while genFlg is 0.
					if ((int)app.selUse == k && app.genFlg != 0 && app.sys_save[31] != 0)
					{
						col_num = 3;
						win_mode |= 16384;
					}
					int row;
					int btn_x;
					if (k < 3)
					{
						row = k + 1;
						btn_x = left_x + 745;
					}
					else
					{
						row = 3;
						btn_x = left_x;
					}
					if (num10 == 0)
					{
						this.window_draw(app, btn_x, 94 + row * 110, 167, 86, win_mode, col_num, 100);
					}
					else
					{
						this.window_draw(app, btn_x, 94 + row * 110, 167, 86, 1, 3, 100);
					}
					this.__setColor(app, 16777215);
					if ((win_mode & 16384) != 0)
					{
						this.__setColor(app, 16776960);
					}
					this.drawString_sub(app, this.name_input_str3_tbl[k], btn_x + 83, 114 + row * 110, 9);
					if (app.selGrp == 1)
					{
						// The page buttons take key ids 14 to 17, and the symbol cells start at
						// 18, so the two sets do not overlap.
						this.sys_key_req(14 + k, btn_x, 94 + row * 110, 167, 86, 1, 2);
					}
				}
				// The 5x3 grid shows labels selSys to selSys + 14; on the 45-entry symbol table,
				// selSys 30 fills all 15 cells and higher values leave the cells past the end
				// blank.
				int lbl_idx = (int)app.selSys;
				for (int l = 0; l < 5; l++)
				{
					for (int m = 0; m < 3; m++)
					{
						int win_mode = 1;
						int col_num = 1;
						int num10 = 0;
						if (app.itemIdx == l * 3 + m && app.selGrp < 2 && app.genFlg == 0 && app.sys_save[31] != 0)
						{
							win_mode |= 16384;
							col_num = 3;
						}
						if (num10 == 0)
						{
							this.window_draw(app, mid_x + m * 162, 94 + l * 110, 155, 86, win_mode, col_num, 100);
						}
						else
						{
							this.window_draw(app, mid_x + m * 162, 94 + l * 110, 155, 86, 1, 3, 100);
						}
						if (app.selGrp == 1)
						{
							// Cell ids run from 18 + l * 3 + m, that is 18 to 32.
							this.sys_key_req(18 + l * 3 + m, mid_x + m * 162, 94 + l * 110, 155, 86, 1, 2);
						}
						if (lbl_idx < this.name_input_btn_str_tbl[(int)app.name_input_mode + (int)app.selOpt].Length)
						{
							this.__setColor(app, 16777215);
							if ((win_mode & 16384) != 0)
							{
								this.__setColor(app, 16776960);
							}
							this.drawString_sub(app, this.name_input_btn_str_tbl[(int)app.name_input_mode + (int)app.selOpt][lbl_idx], mid_x + 77 + m * 162, 114 + l * 110, 9);
						}
						lbl_idx++;
					}
				}
			}
			this.setFont(0, 24);
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "名前を決めてください", 480, 16, 9);
			}
			else
			{
				this.drawString_sub(app, "Please enter a name.", 480, 16, 9);
			}
			// Centres the line on x 480: with 10 slots it starts at 420, and with 18 slots at 372.
			int name_x = 480 - 24 * slot_max / 4;
			for (int n = 0; n < slot_max; n++)
			{
				this.__setColor(app, 16777215);
				// The cursor block blinks on a 20-tick cycle: it shows for sysTim 0 to 9 and hides
				// for 10 to 19. The text colour then changes so the character stays readable on
				// the block.
				if ((int)app.name_input_idx == n && app.sysTim / 10 % 2 == 0)
				{
					this.drawString_sub(app, "■", name_x, 46, 8);
					this.__setColor(app, 0);
				}
				// A value of -1 marks an empty slot, which draws nothing and does not move name_x.
				if (app.input_name[n] != -1)
				{
					string text = this.name_str_tbl[(int)app.input_name[n]].ToString();
					this.drawString_sub(app, text, name_x, 46, 8);
					// Characters with index 67 or above take two slots in input_name, so the
					// second slot is skipped. name_input_idx and slot_max still count slots, not
					// characters.
					if (app.input_name[n] >= 67)
					{
						n++;
					}
					// Each character moves the pen by its own drawn width, so mixed-width
					// characters line up without gaps.
					name_x += this.get_str_width(text);
				}
			}
			// Both flags are cleared every frame once the grid and name line are done.
			app.sys_key_req_hosei_flg = 0;
			app.name_input_on_flg = 0;
			// selGrp 4 is the "name full" notice; the key request covering the whole screen lets
			// any touch reach id 14.
			if (app.selGrp == 4)
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 2, 100);
				this.__setColor(app, 16777215);
				if (gameSystem.japan)
				{
					this.drawString_sub(app, "これ以上入力できません！", 480, 307, 9);
				}
				else
				{
					this.drawString_sub(app, "No more letters can be used!", 480, 307, 9);
				}
				// Cycles patterns 355 to 359, one step every 4 ticks.
				this.draw_ptn(app, 225, 860, 355 + app.sysTim / 4 % 5);
				this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else if (app.selGrp >= 2)
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				// selGrp 2 asks question 17; any other value from 3 up (4 is handled above) asks
				// question 18.
				if (app.selGrp == 2)
				{
					if (gameSystem.japan)
					{
						this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[17], this.menu_sel_ans_str_tbl[17], 2, (int)app.selAsk, 14, 0);
					}
					else
					{
						this.sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[17], this.e_menu_sel_ans_str_tbl[17], 2, (int)app.selAsk, 14, 0);
					}
				}
				else if (gameSystem.japan)
				{
					this.sel_window_draw(app, 8, 205, this.menu_sel_str_tbl[18], this.menu_sel_ans_str_tbl[18], 2, (int)app.selAsk, 14, 0);
				}
				else
				{
					this.sel_window_draw(app, 8, 205, this.e_menu_sel_str_tbl[18], this.e_menu_sel_ans_str_tbl[18], 2, (int)app.selAsk, 14, 0);
				}
			}
		}
	}

	/// <summary>
	/// Returns the character group of moji_idx and writes, through btn_pos, the button in
	/// name_input_btn_tbl that holds it. A group is the first grp_end_tbl bound that moji_idx is
	/// under; for example, 30 gives group 1. Indices 229 to 252 are forced into group 0 and 253 to
	/// 276 into group 1, so 240 gives group 0.
	/// </summary>
	private int get_input_info(gameSystem.GameLib app, int moji_idx, out int btn_pos)
	{
		int grp = 0;
		int[] grp_end_tbl = new int[]
		{
			26,
			52,
			67,
			148,
			277,
			9999
		};
		int cnt = grp_end_tbl.Length;
		int i;
		for (i = 0; i < cnt; i++)
		{
			if (i == 0 && moji_idx >= 229 && moji_idx < 253)
			{
				break;
			}
			if (i == 1 && moji_idx >= 253 && moji_idx < 277)
			{
				break;
			}
			if (moji_idx < grp_end_tbl[i])
			{
				break;
			}
		}
		grp = i;
		// Stays -1 when no button holds moji_idx, and always for groups 2 and 5.
		btn_pos = -1;
		switch (grp)
		{
		// Searches every button in the group for moji_idx and stores the first button that
		// contains it. Setting i to cnt ends the outer loop after that match.
		default:
		{
			// name_input_btn_tbl is indexed by group, then button, then entry; each entry is
			// compared as an int with moji_idx.
			cnt = this.name_input_btn_tbl[grp].Length;
			for (i = 0; i < cnt; i++)
			{
				int moji_cnt = this.name_input_btn_tbl[grp][i].Length;
				for (int j = 0; j < moji_cnt; j++)
				{
					if ((int)this.name_input_btn_tbl[grp][i][j] == moji_idx)
					{
						btn_pos = i;
						i = cnt;
						break;
					}
				}
			}
			break;
		}
		// Groups 2 and 5 skip the button search.
		case 2:
		case 5:
			break;
		}
		return grp;
	}

	private int get_char_to_idx(char moji)
	{
		// Gives the position of moji in name_str_tbl, which is the same kind of index that
		// input_name stores and name_input_draw looks up.
		return this.name_str_tbl.IndexOf(moji);
	}

	/// <summary>
	/// Arena entry flow driven by selGrp: 0 picks a cup (selEqu), 1 a difficulty (selMnu), 2
	/// confirms the fee (selAsk), and 3 shows the not-enough-gold message until it is dismissed.
	/// </summary>
	private void tougijyou_ctrl(gameSystem.GameLib app)
	{
		int num = 0;
		bool decide_flg = false;
		app.cptDrw |= 262144;
		if (app.selGrp == 0)
		{
			// A direct pick counts only when none of the joyCnt bits in 1225 are held. Picking the
			// current entry confirms it; with touch_mode non-zero, picking a new entry confirms it
			// at once.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 507904L) != 0L)
			{
				num = this.get_sc_key_idx(app.joyTrg & 507904L);
				if (app.selEqu != num)
				{
					app.selEqu = num;
					this.sel_ctrl_init(app, 1, app.selEqu, app.selMax);
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 23, 1);
					}
					else
					{
						decide_flg = true;
					}
				}
				else
				{
					decide_flg = true;
				}
			}
			if ((app.joyTrg & 256L) != 0L)
			{
				// Cancel leaves the arena: it sets the same fields as a successful entry, but with
				// 99 in place of a cup index.
				this.snd_req_sub(app, 24, 1);
				app.scr_hensu[18] = 99;
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
			}
			else if ((app.joyTrg & 1024L) != 0L || decide_flg)
			{
				// Cup 0 is always open; cup c needs scr_flg[122 + (c - 1) * 3], so cup 2 checks
				// flag 125.
				if (app.selEqu == 0 || app.scr_flg[122 + (app.selEqu - 1) * 3] != 0)
				{
					this.snd_req_sub(app, 24, 1);
					app.selGrp++;
					app.selMnu = 0;
					this.sel_ctrl_init(app, 1, app.selMnu, 3);
				}
			}
			else
			{
				num = app.selEqu;
				app.selEqu = this.sel_ctrl(app);
			}
		}
		else if (app.selGrp == 1)
		{
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L)
			{
				num = this.get_sc_key_idx(app.joyTrg & 114688L);
				if (app.selMnu != num)
				{
					app.selMnu = num;
					this.sel_ctrl_init(app, 1, app.selMnu, app.selMax);
					this.snd_req_sub(app, 23, 1);
				}
				else
				{
					decide_flg = true;
				}
			}
			if ((app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				app.selGrp--;
				num = 4;
				// Restores the cup list with 4 entries when scr_flg[128] is set, and with 3
				// otherwise.
				if (app.scr_flg[128] == 0)
				{
					num = 3;
				}
				this.sel_ctrl_init(app, 1, app.selEqu, num);
			}
			else if ((app.joyTrg & 1024L) != 0L || decide_flg)
			{
				// Difficulty 0 is always open; otherwise the check is flag 120 + cup * 3 +
				// difficulty - 1, so cup 1 at difficulty 2 checks flag 124.
				if (app.selMnu == 0 || app.scr_flg[120 + app.selEqu * 3 + app.selMnu - 1] != 0)
				{
					this.snd_req_sub(app, 24, 1);
					app.selGrp++;
					app.selAsk = 0;
					this.sel_ctrl_init(app, 1, app.selAsk, 2);
				}
			}
			else
			{
				num = app.selMnu;
				app.selMnu = this.sel_ctrl(app);
			}
		}
		else if (app.selGrp == 3)
		{
			// Any trigger bit in 17408 closes the message and returns to the difficulty list.
			if ((app.joyTrg & 17408L) != 0L)
			{
				this.snd_req_sub(app, 24, 1);
				app.sftKeyChg = 3;
				app.selGrp = 1;
				this.sel_ctrl_init(app, 1, app.selMnu, 3);
			}
		}
		else
		{
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
			{
				num = this.get_sc_key_idx(app.joyTrg & 49152L);
				if (app.selAsk != num)
				{
					app.selAsk = num;
					this.sel_ctrl_init(app, 1, app.selAsk, 2);
					if (this.touch_mode == 0)
					{
						this.snd_req_sub(app, 23, 1);
					}
					else
					{
						decide_flg = true;
					}
				}
				else
				{
					decide_flg = true;
				}
			}
			if ((app.joyTrg & 256L) != 0L || (app.joyTrg & 1024L) != 0L || decide_flg)
			{
				if ((app.joyTrg & 256L) != 0L)
				{
					this.snd_req_sub(app, 24, 1);
				}
				else
				{
					this.snd_req_sub(app, 24, 1);
				}
				// Cancel, or answering with choice 0, returns to the difficulty list without
				// paying.
				if ((app.joyTrg & 256L) != 0L || app.selAsk == 0)
				{
					app.selGrp--;
					this.sel_ctrl_init(app, 1, app.selMnu, 3);
				}
				else if ((int)this.sint_get(app, app.scr_hensu, 308) >= this.tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1])
				{
					// Reached only when the value read by sint_get at 308 is at least the fee in
					// column 1 of row selEqu * 3 + selMnu.
					app.scr_hensu[18] = (short)app.selEqu;
					app.scr_hensu[19] = (short)app.selMnu;
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
					app.scr_flg[142] = 1;
					app.scr_hensu[28] = 0;
					// Flag 200 records whether chk_tougijyou_souki passes for this entry's
					// recommended level.
					app.scr_flg[200] = ((!this.chk_tougijyou_souki(app, this.tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 0])) ? (sbyte)0 : (sbyte)1);
					// Pays the fee by adding its negative.
					this.hen_gold_add(app, this.tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1] * -1);
					app.not_flip_cnt = 1;
				}
				else
				{
					// Not enough gold: moves to selGrp 3, which only waits for dismissal.
					app.sftKeyChg = 0;
					app.selGrp = 3;
				}
			}
			else
			{
				app.selAsk = this.sel_ctrl(app);
			}
		}
	}

	/// <summary>
	/// True when scr_hensu[739] + 1 is at most level + 5; for example, level 1 passes while
	/// scr_hensu[739] is 5 or less.
	/// </summary>
	private bool chk_tougijyou_souki(gameSystem.GameLib app, int level)
	{
		int num = 0;
		num = (int)(app.scr_hensu[739] + 1);
		return num <= level + 5;
	}
}
