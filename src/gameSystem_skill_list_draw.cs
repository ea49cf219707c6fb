public partial class gameSystem
{
	// Command bust-up pattern of characters 0..6 (status bust-up sets; 6 the companion, drawn at its pair input).
	private int[] btl_cmd_bup_tbl = new int[] { 530, 554, 578, 602, 626, 650, 674 };
	// Component skill pairs of combined techniques KEY_DIR_SHARP + i (KEY_DIR_10 pairs); lost: 0 (no
	// skill, a blank name in the combined list; no chosen skill is 0, so no pair matches).
	private short[] gattai_magic_ptn_tbl = new short[KEY_DIR_10 * 2];

	/// <summary>
	/// Draws one frame of the skill menu for the mode in m_mode: the attribute tab row, the page
	/// indicator, the description box, the skill list and the scroll arrows. Mode 1 also draws the
	/// combined-technique name plate and the target-slot grid. Mode 16 reads have_item_list2, and
	/// its tab, page and description steps each take their own branch.
	/// </summary>
	private void chr_skill_draw(GameLib app,int m_mode)
	{
		int u = 0, px = 0;
		int[] cc = new int[3];
		int selmax = 1, py;
		int add_lbl = 0, flg, itmMax = 8;
		int i, chr_idx, g, ll, drw_x, drw_y, cb;
		string nameStr;
		int[] zoku_ptn = new int[]{75, 76, 77};
		int[] zoku_all = new int[]{54, 55, 56, 57, 58, 58, 354};

		// Mode 1 maps show_chr through btl_chr_area before reading the character number at
		// scr_hensu[1050+…]. Other modes use show_chr as the slot directly.
		if (m_mode==1)
			chr_idx = (int)app.scr_hensu[1050+app.btl_chr_area[app.show_chr]];
		else
			chr_idx = (int)app.scr_hensu[1050+app.show_chr];
		flg = 0;
		// itmMax is the divisor for the page count and the current page; selmax is passed to
		// item_list_draw2. Selmax 10 or 11 switches to the single-column layout further down.
		if (m_mode==0||m_mode==1||m_mode==17) {
			add_lbl = 1;
			if (m_mode==0) {
				selmax = 2;
				if ((app.mnuFlg & 0x2000)!=0)
					add_lbl = 0;
			}
			else if (m_mode==1) {
				flg = 1;
				// With item_show_mode 6, itmMax becomes the whole list length, so the page count
				// (n + n - 1) / n works out to 1 for any non-empty list.
				if (app.item_show_mode==6) {
					selmax = 11;
					itmMax = app.have_item_list_max;
				}
				else 
				{
					if (app.selGrp < app.use_zoku_max)
						selmax = 2;
				}
			}
			else if (m_mode==17)
				selmax = 21;
		}
		else if (m_mode==4||m_mode==16) {
			itmMax = 8;
			selmax = 3;
			if (app.selSys==2) {
				selmax = 11;
				itmMax = 6;
			}
			add_lbl = 1;
			if ((app.mnuFlg & 0x2000)!=0)
				add_lbl = 0;
		}
		else if (m_mode==14) {
			selmax = 10;
			itmMax = 6;
			add_lbl = 1;
		}
		else if (m_mode==15) {
			selmax = 19;
			itmMax = 8;
			add_lbl = 1;
		}

		if (m_mode==1) {
			// Tab count: one per attribute plus an extra tab. One more is added when btl_chr_area
			// is below 3 and scr_flg[89] is set, and another when otomon_jewel_soubi_chk is
			// nonzero.
			u = app.use_zoku_max + 1;
			if (app.btl_chr_area[app.show_chr]<3&&app.scr_flg[89]!=0)
				u++;
			if (otomon_jewel_soubi_chk(app,chr_idx)!=0)
				u++;

			for (i=cc[0]=0;i<u;i++,cc[0]++) {
				py = 100;
				ll = 100;
				// Tabs are 95 px apart and centred. For u=3, drw_x = 448 - 94 = 354, giving tabs
				// at 354, 449 and 544.
				drw_x = 448 - (u-1)*47;
				drw_y = 559;

				// The selected tab gets a frame 6 px outside its icon. Its alpha comes from
				// icade_col_par_get instead of 100 only when sys_save[31] is set and selSys is 0.
				if (cc[0]==app.selGrp) {
					if (app.sys_save[31]!=0&&app.selSys==0)
						py = icade_col_par_get();
					window_draw(app,drw_x + cc[0]*95 - 6,drw_y - 6,80,80,0x100,11,100);
				}
				if (chr_idx!=6) {
					// Tab use_zoku_max shows the character's own icon from zoku_all. When
					// scr_hensu[317] is 150, it is drawn at half the alpha.
					if (app.use_zoku_max==cc[0]) {
						if (app.scr_hensu[317]==150)
							draw_ptn_sub2(app,zoku_all[chr_idx],(drw_x + cc[0]*95),drw_y,100,ll,0,100,(int)py/2,0,0,0,0,0,0);
						else
							draw_ptn_sub2(app,zoku_all[chr_idx],(drw_x + cc[0]*95),drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
						// Each tab registers key 14 + tab index over its icon. ll is always 100
						// here, so the size is unscaled.
						sys_key_req(14 + (byte)cc[0],(drw_x + cc[0]*95),drw_y,(get_ptn_width(app,zoku_all[chr_idx])*ll/100),(get_ptn_height(app,zoku_all[chr_idx])*ll/100),1,2);
					}
					else if (app.use_zoku_max + 1==cc[0]) {
						if (app.btl_chr_area[app.show_chr]<3&&app.scr_flg[89]!=0) {
							draw_ptn_sub2(app,68,(drw_x + cc[0]*95),drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
							if (app.scr_hensu[317]==150&&cc[0]!=app.selGrp)
								draw_ptn_sub2(app,143,(drw_x + cc[0]*95 + 68 + 10 + app.curTim2*2),drw_y + 17,100,100,0,100,icade_col_par_get(),0,0,0,0,0,0);
						}
						else 
							draw_ptn_sub2(app,354,(drw_x + cc[0]*95),drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
						sys_key_req(14 + (byte)cc[0],(drw_x + cc[0]*95),drw_y,(get_ptn_width(app,68)*ll/100),(get_ptn_height(app,68)*ll/100),1,2);
					}
					else if (app.use_zoku_max + 2==cc[0]) {
						draw_ptn_sub2(app,354,(drw_x + cc[0]*95),drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
						sys_key_req(14 + (byte)cc[0],(drw_x + cc[0]*95),drw_y,(get_ptn_width(app,354)*ll/100),(get_ptn_height(app,354)*ll/100),1,2);
					}
					else {
						if (app.scr_hensu[317]==150)
							draw_ptn_sub2(app,zoku_ptn[app.use_zoku_tbl[cc[0]]],(drw_x + cc[0]*95),drw_y,100,ll,0,100,(int)py/2,0,0,0,0,0,0);
						else
							draw_ptn_sub2(app,zoku_ptn[app.use_zoku_tbl[cc[0]]],(drw_x + cc[0]*95),drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
						sys_key_req(14 + (byte)cc[0],(drw_x + cc[0]*95),drw_y,(get_ptn_width(app,zoku_ptn[app.use_zoku_tbl[cc[0]]])*ll/100),(get_ptn_height(app,zoku_ptn[app.use_zoku_tbl[cc[0]]])*ll/100),1,2);
					}
				}
				else {
					// Character 6 draws pattern 354 on every tab.
					draw_ptn_sub2(app,354,(drw_x + cc[0]*95),drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
					sys_key_req(14 + (byte)cc[0],(drw_x + cc[0]*95),drw_y,(get_ptn_width(app,zoku_ptn[app.use_zoku_tbl[cc[0]]])*ll/100),(get_ptn_height(app,zoku_ptn[app.use_zoku_tbl[cc[0]]])*ll/100),1,2);
				}
			}

			// While a combined action is being entered, the current entry is paired with the first
			// actor's skill (main_koudou_data[0,3]). A result different from that skill means the
			// pair forms a combined technique.
			if (app.koudou_nyuuryoku_idx!=0) {

				if ((g = gattai_magic_chk(app,app.main_koudou_data[0, 3],app.have_item_list[app.itemIdx]))!=app.main_koudou_data[0, 3]) {
					// Techniques 48–71 stay masked until their flag at scr_hensu[4119 + g - 48] is
					// nonzero. Width is still measured from the real name.
					if (g>=48&&g<72&&app.scr_hensu[4119 + (g - 48)]==0) {
						if (japan)
							nameStr = "？？？？？？？？？";
						else
							nameStr = "???";
					}
					else if (japan)
						nameStr = skill_name_tbl[g];
					else
						nameStr = e_skill_name_tbl[g];
					// The plate width as a percent of 184 px is (text width + 184) * 100 / 184.
					// Text 92 px wide gives 150, so the plate starts at 960 - 276 - 11 = 673. The
					// value is capped at 180.
					if (japan)
						py = ((str_getWidth(skill_name_tbl[g]) + 184)*100/184);
					else
						py = ((str_getWidth(e_skill_name_tbl[g]) + 184)*100/184);
				}
				else {
					nameStr = app.kp_semi_auto_msg;
					py = ((str_getWidth(app.kp_semi_auto_msg) + 184)*100/184);
				}

				if (py>=180) {
					py = 180;
				}
				draw_ptn_sub(app,10, 960 - 184*py/100 - 11,176,py,165,0);
				// The bust-up is chosen by the first actor's character number via btl_cmd_bup_tbl.
				// Yellow text marks a combination; white marks the semi-auto message.
				draw_ptn(app,btl_cmd_bup_tbl[app.scr_hensu[1050+app.btl_chr_area[app.main_koudou_data[0, 0]]]],863,176);
				if (g!=app.main_koudou_data[0, 3]) {
					__setColor(app,0xffff00);
				}
				else {
					__setColor(app,0xffffff);
				}
				setFont(0,20);
				_drawString(nameStr,(int)(870 - str_getWidth(nameStr) - 11),(int)(188));
				setFont(0,24);
				draw_ptn(app,398, 879,210);
				draw_ptn_center2(app,173, 914,215);
			}

			if (app.have_item_list_max!=0) {
				// The target grid is skipped for skills whose type field [2] is 10 or 11.
				if (skill_data_tbl[(int)app.have_item_list[app.itemIdx]][2]!=10&&skill_data_tbl[(int)app.have_item_list[app.itemIdx]][2]!=11) {

					int[] ucProtect = new int[]{0,1,3,4};
					int[] ubItm = new int[4];
					int[] dcAble = new int[4];
					short bleWkByte = skill_data_tbl[(int)app.have_item_list[app.itemIdx]][3];
					sbyte cmbWkByte = app.com_set_area_check;
					// com_set_area_check values of 3 and above are shifted down by one, so the
					// slot falls in 0..3.
					if (cmbWkByte>=3)
						cmbWkByte = (sbyte)(cmbWkByte - 1);
					// Range field [3] decides the lit slots. Codes up to 3 light only the chosen
					// slot. Codes 7–9 add (slot+2)%4, the same row in the other column. Codes
					// 10–11 add (5-slot)%4, pairing 0↔1 and 2↔3 in the same column. Codes from 12
					// light all four. Codes 4–6 light none.
					if (bleWkByte<=3)
						dcAble[cmbWkByte] = 1;
					else if (bleWkByte>=7&&bleWkByte<=9) {
						dcAble[cmbWkByte] = 1;
						dcAble[(cmbWkByte + 2)%4] = 1;
					}
					else if (bleWkByte>=10&&bleWkByte<=11) {
						dcAble[cmbWkByte] = 1;
						dcAble[(5 - cmbWkByte)%4] = 1;
					}
					else if (bleWkByte>=12) {
						for (i=0;i<4;i++)
							dcAble[i] = 1;
					}
					// Slot i is occupied when any combatant from index btl_ply_max onward stands
					// in area ucProtect[i]+6 (areas 6, 7, 9, 10) with HP above 0.
					for (i=0;i<4;i++) {
						for (cb=app.btl_ply_max;cb<app.btl_chr_max;cb++)
							if (app.btl_chr_area[cb]==(ucProtect[i] + 6)&&app.btl_chr_hp[cb]>0) {
							ubItm[i] = 1;
							break;
						}
					}

					window_draw(app,18,186,65,43,1,0,100);
					px = 308;
					for (cc[0]=0;cc[0]<4;cc[0]++) {
						px = 308;
						if (ubItm[cc[0]]==1)
							px = 309;
						// Slots 0 and 1 sit at x=52 and slots 2 and 3 at x=34, 18 px apart
						// vertically. Occupied slots use pattern 309.
						draw_ptn(app,px,52 - 18*(cc[0]/2),190 + 18*(cc[0]%2));
					}
					for (cc[0]=0;cc[0]<4;cc[0]++) {
						// The marker is drawn only where a slot is both occupied and in range.
						if (ubItm[cc[0]]==1&&dcAble[cc[0]]==1)
						{
							draw_ptn(app,310,52 - 18*(cc[0] / 2),182 + 18*(cc[0] % 2));
						}
					}
				}
			}
			draw_ptn(app,44,10,550);
		}
		else if (m_mode==16) {
			// Mode 16 shows a single pattern-354 icon in a selection frame and registers no key
			// area.
			py = 100;
			ll = 100;
			drw_x = 484 - 38;
			drw_y = 20;
			window_draw(app,drw_x - 6,drw_y - 6,80,80,0x100,11,100);
			draw_ptn_sub2(app,354,drw_x,drw_y,100,ll,0,100,py,0,0,0,0,0,0);
			draw_ptn(app,44,10,550);
		}
		else if (m_mode!=4||app.selSys<2) {
			// Modes 14 and 17, and mode 4 with selSys 2 or more, draw no tabs.
			if (m_mode!=14&&m_mode!=17) {
				u = app.use_zoku_max;
				if (m_mode==4)
					u = app.use_zoku_max + 1;
				else if (m_mode==0&&otomon_jewel_soubi_chk(app,chr_idx)!=0)
					u = app.use_zoku_max + 1;

				if (chr_idx!=6) {
					for (i=0;i<u;i++) {
						py = 100;
						ll = 100;
						// Here the spacing is 96. For u=2, drw_x is 398, so the tabs sit at 398
						// and 494.
						drw_x = 446 - (u-1)*48;
						drw_y = 20;
						if (i==app.selGrp) {
							if (app.sys_save[31]!=0) {
								// The highlight alpha changes only while focus is on the tab row.
								// An open dialog uses the icade_col_par_get_sub(1, diaTim) variant
								// instead.
								if ((m_mode!=4&&app.selSys==0)||(m_mode==4&&app.selPos==2)) {
									if (app.dialogFlg==0)
										py = icade_col_par_get();
									else 
										py = icade_col_par_get_sub(1,app.diaTim);
								}
							}
							window_draw(app,(drw_x + i*96) - 6,drw_y - 6,80,80,0x100,11,100);
						}
						if (app.use_zoku_max==i) {
							if (m_mode==0) {
								draw_ptn_sub2(app,354,drw_x + i*96,drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
							}
							else {
								draw_ptn_sub2(app,zoku_all[chr_idx],drw_x + i*96,drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
							}
							// Key areas are registered only when none of these mnuFlg mask bits
							// are set, no dialog is open and the menu is not sliding horizontally.
							if ((app.mnuFlg & 135274624)==0&&app.dialogFlg==0&&app.menu_pos_spd_x==0) {
								sys_key_req(14 + (byte)i,(drw_x + i*96),drw_y,(get_ptn_width(app,zoku_all[chr_idx])*ll/100),(get_ptn_height(app,zoku_all[chr_idx])*ll/100),1,2);
							}
						}
						else {
							draw_ptn_sub2(app,zoku_ptn[app.use_zoku_tbl[i]],(drw_x + i*96),drw_y,100,ll,0,100,(int)py,0,0,0,0,0,0);
							if ((app.mnuFlg & 135274624)==0&&app.dialogFlg==0&&app.menu_pos_spd_x==0) {
								sys_key_req(14 + (byte)i,(drw_x + i*96),drw_y,(get_ptn_width(app,zoku_ptn[app.use_zoku_tbl[i]])*ll/100),(get_ptn_height(app,zoku_ptn[app.use_zoku_tbl[i]])*ll/100),1,2);
							}
						}
					}
				}
				else {
					draw_ptn_sub2(app,354,446,20,100,100,0,100,100,0,0,0,0,0,0);
				}
				draw_ptn(app,44,10,550);
			}
		}
		// Page count is ceil(count / itmMax). With 17 entries and itmMax 8 that is 3 pages, and
		// itemIdxSta 8 gives page 1. A pending flick jump (menu_flick_jump_idx at least 0) sets
		// the page instead, with zero slide offset.
		if (m_mode==16) {
			if (app.menu_flick_jump_idx >= 0)
				page_window_draw(app,480,184,28,36,(app.have_item_list_max2 + itmMax - 1)/itmMax,(int)app.menu_flick_jump_idx/itmMax,0,960);
			else
				page_window_draw(app,480,184,28,36,(app.have_item_list_max2 + itmMax - 1)/itmMax,app.itemIdxSta/itmMax,app.menu_pos_add_x,960);
		}
		else if (m_mode!=4||app.selSys<2) {
			// Mode 14, and battle mode while selBtl is 99, show no page indicator.
			if (m_mode!=14&&(m_mode!=1||app.selBtl!=99)) {
				if (app.menu_flick_jump_idx >= 0)
					page_window_draw(app,480,184,28,36,(app.have_item_list_max + itmMax - 1)/itmMax,(int)app.menu_flick_jump_idx/itmMax,0,960);
				else
					page_window_draw(app,480,184,28,36,(app.have_item_list_max + itmMax - 1)/itmMax,app.itemIdxSta/itmMax,app.menu_pos_add_x,960);
			}
		}
		window_draw(app,6,102,948,74,16,0,100);
		// The drag area is reset to the whole screen every frame.
		drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height,0,0,0,0,0,0,0,0);

		if (m_mode==16) {
			__setColor(app,0xffffff);
			setShadowColor(app,0);
			// A mode 16 description has two lines, at y 111 and 143, taken from the table at
			// entry*2 and entry*2+1. Negative entries show nothing.
			if (app.have_item_list2[app.itemIdx]>=0)
				for (i=0;i<2;i++)
		{
				if (japan)
					drawString_sub(app,skl_setumei_chk(app,chr_idx,skill_setumei_tbl[(int)app.have_item_list2[app.itemIdx]*2 + i],(int)app.have_item_list2[app.itemIdx]),480,111 + i*32,9);
				else
					drawString_sub(app,skl_setumei_chk(app,chr_idx,e_skill_setumei_tbl[(int)app.have_item_list2[app.itemIdx]*2 + i],(int)app.have_item_list2[app.itemIdx]),480,111 + i*32,9);
		}
		}
		else if (app.have_item_list_max>0&&app.menu_pos_spd_x==0) {

			// A description appears only while focus is on the list. In mode 4's 10/11 layouts,
			// entry 0 gets no description.
			if ((m_mode!=4&&app.selSys==1)||(m_mode==4&&app.selPos==1&&(selmax!=11&&selmax!=10||app.have_item_list[app.itemIdx]!=0))) {
				__setColor(app,0xffffff);
				setShadowColor(app,0);
				if (app.have_item_list[app.itemIdx]>=0) {
					g = (int)app.have_item_list[app.itemIdx];
					if (app.koudou_nyuuryoku_idx!=0) {
						// Drawing also writes state. When the highlighted skill pairs with the
						// first actor's skill into technique 48–71, the second actor slot records
						// show_chr and that skill.
						g = gattai_magic_chk(app,(int)app.have_item_list[app.itemIdx],app.main_koudou_data[0, 3]);
						if (g>=48&&g<72) {
							app.main_koudou_data[1, 0] = app.show_chr;
							app.main_koudou_data[1, 3] = (short)app.have_item_list[app.itemIdx];
						}
					}

					if (g>=48&&g<72&&app.scr_hensu[4119 + (g - 48)]==0) {
						if (japan) {
							drawString_sub(app,"？？？？？？？？？？？？",480,111,9);
						}
						else {
							drawString_sub(app,"???",480,111,9);
						}
					}
					else 
					for (i=0;i<2;i++) {
						if (japan)
							drawString_sub(app,skl_setumei_chk(app,chr_idx,skill_setumei_tbl[g*2 + i],g),480,111 + i*32,9);
						else
							drawString_sub(app,skl_setumei_chk(app,chr_idx,e_skill_setumei_tbl[g*2 + i],g),480,111 + i*32,9);
					}
				}
				else if (m_mode==17) {
					if (japan) {
						drawString_sub(app,skill_name_tbl[(int)gattai_magic_ptn_tbl[(((int)app.have_item_list[app.itemIdx] + 48)*-2)]] + "ｘ" + skill_name_tbl[(int)gattai_magic_ptn_tbl[(((int)app.have_item_list[app.itemIdx] + 48)*-2) + 1]],480,127,9);
					}
					else {
						drawString_sub(app,e_skill_name_tbl[(int)gattai_magic_ptn_tbl[(((int)app.have_item_list[app.itemIdx] + 48)*-2)]] + "ｘ" + e_skill_name_tbl[(int)gattai_magic_ptn_tbl[(((int)app.have_item_list[app.itemIdx] + 48)*-2) + 1]],480,127,9);
					}
				}
			}
		}

		// u is reused as the state passed to item_list_draw2. It is 2 when labels are off, 1 when
		// focus is off the list, and 0 otherwise.
		u = 0;
		if (add_lbl==0)
			u = 2;
		else if ((m_mode==4&&app.selPos!=1)||(m_mode==14&&app.selOptSta!=0)||(m_mode!=4&&m_mode!=14&&app.selSys!=1))
			u = 1;
		if (m_mode==16)
		{
			if (japan)
				item_list_draw2(app,86,221,383,74,404,80,app.have_item_list2,skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max2,2,app.itemIdx,0,selmax,flg,20);
			else
				item_list_draw2(app,86,221,383,74,404,80,app.have_item_list2,e_skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max2,2,app.itemIdx,0,selmax,flg,20);
		}
		else if (m_mode!=1||app.selBtl!=99) {
			if (japan) {
				// Selmax 10 or 11 draws a single centred column whose top rises 72 px per extra
				// entry. Three entries start at y=205; otherwise a two-column grid is used.
				if (selmax!=11&&selmax!=10) 
					item_list_draw2(app,86,221,383,74,404,80,app.have_item_list,skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max,2,app.itemIdx,u,selmax,flg,20);
				else 
					item_list_draw2(app,180,349 - (app.have_item_list_max - 1)*72,600,80,0,144,app.have_item_list,skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max,1,app.itemIdx,u,selmax,flg,20);
			}
			else {
				if (selmax!=11&&selmax!=10)
					item_list_draw2(app,86,221,383,74,404,80,app.have_item_list,e_skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max,2,app.itemIdx,u,selmax,flg,20);
				else 
					item_list_draw2(app,180,349 - (app.have_item_list_max - 1)*72,600,80,0,144,app.have_item_list,e_skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max,1,app.itemIdx,u,selmax,flg,20);
			}
		}
		else {
			if (japan) {
				if (selmax!=11) {

					item_list_draw2(app,86,221,383,74,404,80,app.have_item_list,skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max,2,app.itemIdx,u,selmax,flg,20);
				} else {
					item_list_draw2(app,180,349 - (app.have_item_list_max - 1)*72,600,80,0,144,app.have_item_list,skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max,1,app.itemIdx,u,selmax,flg,20);
				}
			} else {
				if (selmax!=11) {
					item_list_draw2(app,86,221,383,74,404,80,app.have_item_list,e_skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max,2,app.itemIdx,u,selmax,flg,20);
				} else {
					item_list_draw2(app,180,349 - (app.have_item_list_max - 1)*72,600,80,0,144,app.have_item_list,e_skill_name_tbl,app.itemIdxSta,itmMax,app.have_item_list_max,1,app.itemIdx,u,selmax,flg,20);
				}
			}
		}
        // Scroll arrows, keys 12 and 13, appear only when the list exceeds one page and focus is
        // on it. They sway 0–3 px with sysTim.
        if ((m_mode!=16&&app.have_item_list_max>itmMax)||(m_mode==16&&app.have_item_list_max2>itmMax)) {
            if ((m_mode==14&&(app.selAsk!=0||app.selEqu!=0))||(m_mode==0&&app.selSys==1)||(m_mode==4&&app.selPos==1)||(m_mode==1&&app.selSys==1)||(m_mode==15||m_mode==16||m_mode==17)) {
                draw_ptn_sub2(app,265,(10 - app.sysTim/4%4),288,100,100,0,70,100,0,0,0,0,0,0);
                sys_key_req(12,10,290,50,60,1,2);
                draw_ptn_sub2(app,266,(900 + app.sysTim/4%4),288,100,100,0,70,100,0,0,0,0,0,0);
                sys_key_req(13,895,290,50,60,1,2);
            }
        }

		// Menu flag 0x100000 overlays the world map. Effects are drawn after it only when
		// efe_draw_flg is set.
		if ((app.mnuFlg & 0x100000)!=0) {
			world_map_show(app);
			if (app.efe_draw_flg!=0) {
				efe_draw(app);
			}
		}
	}

	/// <summary>
	/// Finds the first half-open range [lo, hi) containing skill_no. Skill 50 gives 78 and skill 72
	/// gives 54; numbers below 0 or from 407 up give -1.
	/// </summary>
	private int get_skill_icon(int skill_no)
	{
		int i;
		int ret;
		int[,] icon_no_list = new int[,]{
			{75,0,16},
			{76,16,32},
			{77,32,48},
			{78,48,72},
			{54,72,80},
			{55,80,88},
			{56,88,96},
			{57,96,104},
			{58,104,112},
			{66,112,114},
			{68,114,147},
			{354,147,407},
		};

		ret = -1;
		for(i=0;i<icon_no_list.GetLength(0);i++)
		{
			if((skill_no>=icon_no_list[i,1])&&(skill_no<icon_no_list[i,2]))
			{
				ret = icon_no_list[i,0];
				break;
			}
		}
		// The 147–406 range is refined from skill_data_tbl to icon 51 or 52, with 52 as the
		// default.
		if(ret==354)
		{
			ret = 52;

			// Types 2 and 4 get 51 unless field [9] is 118 or field [12] is -9.
			if((skill_data_tbl[skill_no][2]==2)||(skill_data_tbl[skill_no][2]==4))
			{
				ret = 51;

				if( (skill_data_tbl[skill_no][9]==118) ||
						(skill_data_tbl[skill_no][12]==-9) ||
						(skill_data_tbl[skill_no][2]==1)
						)
				{
					ret = 52;
				}
			}
			else
			{
				// Types 9 and 11 with field [1] at 0 return 51 at once. Otherwise, field [9] equal
				// to 119 gives 51.
				if((skill_data_tbl[skill_no][2]==9)||(skill_data_tbl[skill_no][2]==11))
				{
					if(skill_data_tbl[skill_no][1]==0)
					{
						ret = 51;
						return ret;
					}
				}
				if(skill_data_tbl[skill_no][9]==119)
				{
					ret = 51;
				}
			}

		}
		return ret;
	}

	
	/// <summary>
	/// Counts the non-negative values among scr_hensu[269..274].
	/// </summary>
	private int player_num_get(GameLib app)
	{
		int i;
		int ret;
		ret = 0;

		for(i=0;i<6;i++)
		{
			if(app.scr_hensu[269+i]>=0)
			{
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// Counts the slots in scr_hensu[1050..1055] holding a character number of 0 or more.
	/// </summary>
	private int tairetu_num_get(GameLib app)
	{
		int i;
		int ret;

		ret = 0;
		for(i=0;i<6;i++)
		{
			if( app.scr_hensu[1050+i]>= 0 )
			{
				ret++;
			}
		}

		return ret;
	}

	
	/// <summary>
	/// Checks only the first three slots, and counts any value other than -1, so values below -1
	/// count here but not in tairetu_num_get.
	/// </summary>
	private int leader_num_get(GameLib app)
	{
		int i;
		int ret;

		ret = 0;

		for(i=0;i<3;i++)
		{
			if(app.scr_hensu[1050+i]!=-1)
			{
				ret++;
			}
		}

		return ret;
	}
}
