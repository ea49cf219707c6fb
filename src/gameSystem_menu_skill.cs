public partial class gameSystem
{
/// <summary>
/// Handles one frame of input for the skill menu, both on the field and in battle. selSys holds the
/// focus: 0 drives the group column through sel_ctrl, 1 the skill list, and 2 (field only) the row
/// of characters. Shortcut taps from joyTrg are checked first, and they block the sel_ctrl pass for
/// the same frame.
/// </summary>
private void menu_skill_ctrl(GameLib app)
{
int knd;
int idx;
int dmy;
int tmp;
int chr;
int cnt;
int on_csr_pos = 0;
int csr_reset = 0;

	if( !app.battle_flg ){
		// In battle, show_chr is a slot that btl_chr_area maps to an area index before the
		// character lookup. On the field it indexes the scr_hensu block at 1050 directly.
		chr = app.scr_hensu[1050 + app.show_chr];
	}else{
		chr = app.scr_hensu[1050 + app.btl_chr_area[(int)app.show_chr]];
	}
	// Records the starting show_chr so the block after the character switch can tell whether it
	// changed this frame and needs the lists rebuilt.
	dmy = app.show_chr;
	if( app.dialogFlg != 0 ){
		return;
	}
	// Shortcut taps are taken only while none of the joyCnt bits in this mask are held and the
	// menu has no horizontal offset (menu_pos_add_x is 0).
	if( ((app.joyCnt & 1225L) == 0) && app.menu_pos_add_x == 0 ){
		if( (app.joyTrg & 1032192L) != 0 ){
			knd = get_sc_key_idx(app.joyTrg & 1032192L );
			// Choosing a new group rebuilds have_item_list and rewinds the cursor to the top.
			// Groups below use_zoku_max each filter by one attribute bit from use_zoku_tbl. The
			// next group passes -1 with its own mode.
			if( app.selGrp != knd ){
				snd_req_sub(app, KEY_DIR_9, 1 );
				app.selGrp = knd;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				if( !app.battle_flg ){
					if( app.selGrp < app.use_zoku_max ){
						use_skill_list_set( app, 1 << app.use_zoku_tbl[app.selGrp], chr, 0 );
					}else if( app.selGrp < app.use_zoku_max + 1 ){
						use_skill_list_set( app, -1, chr, 14 );
					}
					// The group count given to sel_ctrl_init grows by one when
					// otomon_jewel_soubi_chk is nonzero. This keeps the extra group reachable by
					// the cursor.
					if( app.selMnu == 5 && otomon_jewel_soubi_chk( app, chr ) != 0 ){
						sel_ctrl_init( app, 1, app.selGrp, app.use_zoku_max + 1 );
					}else{
						sel_ctrl_init( app, 1, app.selGrp, app.use_zoku_max );
					}
					app.selSys = 0;
					if( app.have_item_list_max > 0 ){
						app.selSys = 1;
					}
				}else{
					if( app.selGrp < app.use_zoku_max ){
						use_skill_list_set( app, 1 << app.use_zoku_tbl[app.selGrp], chr, 1 );
						app.item_show_mode = 2;
					}else if( app.selGrp < app.use_zoku_max + 1 ){
						use_skill_list_set( app, -1, chr, 5 );
						app.item_show_mode = 3;
					}else if( (app.btl_chr_area[(int)app.show_chr] < 3) && (app.scr_flg[89] != 0) ){
						if( app.selGrp < app.use_zoku_max + 2 ){
							app.have_item_list_max = 0;
							// The list is rebuilt from empty. It holds at most two entries: an
							// optional skill from petit_trust_skill_get when scr_hensu[KEY_DIR_6]
							// is at least 200, then the fixed entry 142 + chr.
							if( app.scr_hensu[KEY_DIR_6] >= 200 ){
								app.have_item_list[app.have_item_list_max++] = (short)petit_trust_skill_get( app, app.btl_chr_area[(int)app.show_chr] % 3 );
							}
							app.have_item_list[app.have_item_list_max++] = (short)(142 + chr );
							app.item_show_mode = 6;
						}else if( app.selGrp < app.use_zoku_max + 3 ){
							app.have_item_list_max = 0;
							// Scans indices 62 to 99 and maps each jewel that chk_jewel_set
							// reports for chr onto jewel_use_skill. That table is offset by 62, so
							// there are 38 possible entries.
							for( idx = 62; idx < 100; idx++ ){
								if( chk_jewel_set( app, chr, idx, 0 ) != 0 ){
									app.have_item_list[app.have_item_list_max++] = jewel_use_skill[idx - 62];
								}
							}
							app.item_show_mode = 2;
						}
					}else{
						if( app.selGrp < app.use_zoku_max + 2 ){
							app.have_item_list_max = 0;
							for( idx = 62; idx < 100; idx++ ){
								if( chk_jewel_set( app, chr, idx, 0 ) != 0 ){
									app.have_item_list[app.have_item_list_max++] = jewel_use_skill[idx - 62];
								}
							}
							app.item_show_mode = 2;
						}
					}
					// The sel_ctrl_init count must match the group branches above. That gives a
					// base of use_zoku_max + 1, plus one for the flag-89 group and one for the
					// jewel group.
					if( (app.btl_chr_area[(int)app.show_chr] < 3) && (app.scr_flg[89] != 0) ){
						if( otomon_jewel_soubi_chk(app, chr ) != 0 ){
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + 3 );
						}else{
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + 2 );
						}
					}else{
						if( otomon_jewel_soubi_chk(app, chr) != 0 ){
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + 2 );
						}else{
							sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max + 1 );
						}
					}
				}
			}else if( app.selSys == 0 ){
				if( app.have_item_list_max > 0 ){
					app.selSys = 1;
				}
			}
			// Stops the sel_ctrl pass below from running in the same frame, so a tap is not
			// processed twice.
			on_csr_pos = 1;
		}else if( (app.joyTrg & 267386880L) != 0 ){
			// Turns the tapped slot, offset by 6 from the key index, into an absolute list index
			// on the page that starts at itemIdxSta.
			knd = get_sc_key_idx(app.joyTrg & 267386880L) - 6 + app.itemIdxSta;
			if( app.itemIdx != knd ){
				snd_req_sub(app, KEY_DIR_9, 1 );
				app.itemIdx = knd;
			}else{
				// Tapping the slot that is already highlighted sets csr_reset to 1. The selection
				// check further down treats that the same as the select key.
				csr_reset = 1;
			}
			app.selSys = 1;
		}else if( !app.battle_flg ){
			if( (app.joyTrg & 16911433728L) != 0 ){
				knd = get_sc_key_idx(app.joyTrg & 16911433728L) - 14;
				if( app.show_chr != knd ){
					snd_req_sub(app, KEY_DIR_9, 1 );
					app.show_chr = (sbyte)knd;
					// csr_reset 2 pushes control into the character-switch block, which rebuilds
					// the lists even though selSys is 1.
					csr_reset = 2;
					app.selSys = 1;
				}
			}
		}
	}
	if( (on_csr_pos == 0) && (app.gattai_list_flg == false) ){
		if( (app.selSys == 0) && (app.menu_pos_add_x == 0) ){
			knd = sel_ctrl(app);
			if( knd != app.selGrp ){
				app.selGrp = knd;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				if( !app.battle_flg ){
					if( app.selGrp < app.use_zoku_max ){
						use_skill_list_set( app, 1 << app.use_zoku_tbl[app.selGrp], chr, 0 );
					}else if( app.selGrp < app.use_zoku_max + 1 ){
						use_skill_list_set( app, -1, chr, 14 );
					}
				}else{
					if( app.selGrp < app.use_zoku_max ){
						use_skill_list_set( app, 1 << app.use_zoku_tbl[app.selGrp], chr, 1 );
						app.item_show_mode = 2;
					}else if( app.selGrp < app.use_zoku_max + 1 ){
						use_skill_list_set( app, -1, chr, 5 );
						app.item_show_mode = 3;
					}else if( (app.btl_chr_area[(int)app.show_chr] < 3) && (app.scr_flg[89] != 0) ){
						if( app.selGrp < app.use_zoku_max + 2 ){
							app.have_item_list_max = 0;
							if( app.scr_hensu[KEY_DIR_6] >= 200 ){
								app.have_item_list[app.have_item_list_max++] = (short)petit_trust_skill_get( app, app.btl_chr_area[(int)app.show_chr] % 3 );
							}
							app.have_item_list[app.have_item_list_max++] = (short)(142 + chr );
							app.item_show_mode = 6;
						}else if( app.selGrp < app.use_zoku_max + 3 ){
							app.have_item_list_max = 0;
							for( idx = 62; idx < 100; idx++ ){
								if( chk_jewel_set( app, chr, idx, 0 ) != 0 ){
									app.have_item_list[app.have_item_list_max++] = jewel_use_skill[idx - 62];
								}
							}
							app.item_show_mode = 2;
						}
					}else{
						if( app.selGrp < app.use_zoku_max + 2 ){
							app.have_item_list_max = 0;
							for( idx = 62; idx < 100; idx++ ){
								if( chk_jewel_set( app, chr, idx, 0 ) != 0 ){
									app.have_item_list[app.have_item_list_max++] = jewel_use_skill[idx - 62];
								}
							}
							app.item_show_mode = 2;
						}
					}
				}
			}else{
				// While the group column has focus, bit 1 and bit 8 of joyTrg move focus out of
				// it. With an empty list, only the field menu lets them move to the character row.
				if( app.have_item_list_max > 0 ){
					if( !app.battle_flg ){
						if( (app.joyTrg & 1L) != 0 ){
							snd_req_sub(app, KEY_DIR_9, 1 );
							app.selSys = 2;
						}else if( (app.joyTrg & 8L) != 0 ){
							snd_req_sub(app, KEY_DIR_9, 1 );
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta;
						}
					}else{
						if( app.have_item_list_max > 0 ){
							if( (app.joyTrg & 1L) != 0 ){
								snd_req_sub(app, KEY_DIR_9, 1 );
								app.selSys = 1;
								if( app.item_show_mode == 6 ){
									app.itemIdx = app.have_item_list_max - 1;
								}else{
									// Enters the list at the bottom of the current page while
									// keeping the column. For example, itemIdxSta 8 with 11
									// entries gives 14, then 12, then 10.
									app.itemIdx = app.itemIdxSta + 8 - 2;
									while( app.itemIdx >= app.have_item_list_max ){
										app.itemIdx -= 2;
									}
								}
							}else if( (app.joyTrg & 8L) != 0 ){
								snd_req_sub(app, KEY_DIR_9, 1 );
								app.selSys = 1;
								app.itemIdx = app.itemIdxSta;
							}
						}
					}
				}else{
					if( (!app.battle_flg) && ((app.joyTrg & 9L) != 0) ){
						snd_req_sub(app, KEY_DIR_9, 1 );
						app.selSys = 2;
					}
				}
			}
		}else{
			if( ((app.selSys == 2) || (csr_reset == 2)) && (app.menu_pos_add_x == 0) ){
				cnt = leader_num_get(app);
				// Steps show_chr within its own row of cnt slots and wraps around. For example,
				// cnt 3 and show_chr 3 gives row idx 1 and offset -1 → 2, so show_chr ends at 5.
				if( (app.joyTrg & 128L) != 0 ){
					snd_req_sub(app, KEY_DIR_9, 1 );
					idx = app.show_chr / cnt;
					app.show_chr -= (sbyte)(idx * cnt);
					app.show_chr--;
					if( app.show_chr < 0 ){
						app.show_chr += (sbyte)cnt;
					}
					app.show_chr += (sbyte)(idx * cnt);
				}
				else if( (app.joyTrg & 64L) != 0 ){
					snd_req_sub(app, KEY_DIR_9, 1 );
					idx = app.show_chr / cnt;
					app.show_chr -= (sbyte)(idx * cnt);
					app.show_chr++;
					if( app.show_chr >= cnt ){
						app.show_chr = 0;
					}
					app.show_chr += (sbyte)(idx * cnt);
				}else if( (app.joyTrg & 1L) != 0 ){
					snd_req_sub(app, KEY_DIR_9, 1 );
					// Moving on from the second row goes up to the first. Moving on from the first
					// row enters the list on its last page row, or the group column if the list is
					// empty.
					if( app.show_chr >= 3 ){
						app.show_chr -= 3;
					}else if( app.have_item_list_max > 0 ){
						app.selSys = 1;
						app.itemIdx = app.itemIdxSta + 8 - 2;
						while( app.itemIdx >= app.have_item_list_max ){
							app.itemIdx -= 2;
						}
					}else{
						app.selSys = 0;
					}
				}else if( (app.joyTrg & 8L) != 0 ){
					snd_req_sub(app, KEY_DIR_9, 1 );
					// Moves down a row only when the scr_hensu slot three places ahead is not -1.
					// Otherwise focus returns to the group column.
					if( (app.show_chr < 3) && (app.scr_hensu[1050 + app.show_chr+3] != -1) ){
						app.show_chr += 3;
					}else{
						app.selSys = 0;
					}
				}
				// After a character change, the cursor and submenu state reset and the attribute
				// groups are rebuilt with use_zoku_set. The list is reloaded with the first group.
				// csr_reset 2 then picks list focus only if the new list has entries.
				if( dmy != app.show_chr ){
					chr = app.scr_hensu[1050 + app.show_chr];
					app.selPos = 0;
					app.selGrp = 0;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.selSubMnu = 0;
					app.sftKeyChg2 = 0;
					use_zoku_set( app, chr, 2);
					use_skill_list_set( app, 1 << app.use_zoku_tbl[0], chr, 0 );
					menu_flick_init( app );
					page_window_touch_init( app );
					sel_ctrl_init( app, 1, app.selGrp, app.use_zoku_max );
					if( csr_reset == 2 ){
						app.selSys = 0;
						if( app.have_item_list_max > 0 ){
							app.selSys = 1;
						}
					}
				}
			}else{
				// Finds the start of the last page for the flick limits. With 20 entries this is
				// 16. With 16 it is also 16, which equals the count, so 8 is used instead, the
				// last page that is not empty.
				idx = app.have_item_list_max / 8 * 8;
				if( idx == app.have_item_list_max ){
					idx -= 8;
				}
				knd = menu_flick_chk( app, app.itemIdxSta, idx );
				if( knd == 0 ){
					// Passes the page count, rounded up, and the current page. For example, 20
					// entries give 3 pages, and itemIdxSta 8 is page 1. A return of knd-1 names
					// the page tapped.
					knd = page_window_touch_ctrl( app, 480, 184, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1)/8, app.itemIdxSta / 8 );
					if( knd > 0 ){
						if( (knd-1) != app.itemIdxSta / 8){
							snd_req_sub(app, KEY_DIR_10, 1 );
							menu_flick_set( app, knd - 1, app.itemIdxSta, 8, 0 );
						}else{
							page_window_touch_init(app);
						}
					}
				}else if( knd == 2 ){
					menu_flick_set( app, 0, app.itemIdxSta, 8, 1 );
				}else if( knd == 3 ){
					menu_flick_set( app, idx / 8, app.itemIdxSta, 8, 1 );
				}
				if( knd == 0 ){
					if( (((app.joyTrg & (_KEY_DIR_SELECT)) != 0) || (csr_reset != 0)) && (app.have_item_list_max > 0) ){
						app.team_use_mode = 0;
						if( !app.battle_flg ){
						  // A field skill is used only when chr_para_get field 6 is above 0 and
						  // the SYS_KEY_BUTTON_MOVE_END bit of the character's scr_hensu 1040
						  // entry is clear. Otherwise a dialog is shown.
						  if( chr_para_get(app,app.scr_hensu[1050 + app.show_chr], 6) > 0 && (app.scr_hensu[1040 + app.scr_hensu[1050 + app.show_chr]] & SYS_KEY_BUTTON_MOVE_END) == 0 ){
							// skill_use_chk returning 0 lets the skill go ahead. The fourth
							// argument is the character's scr_hensu 410 entry.
							if( skill_use_chk( app, app.scr_hensu[1050 + app.show_chr],
								 app.have_item_list[app.itemIdx],
								 app.scr_hensu[410 + app.scr_hensu[1050 + app.show_chr]], 0 ) == 0){
								snd_req_sub(app, KEY_DIR_10, 1 );
								// Skills with 117 in column 8 or 9 and 0 in column 7 take the warp
								// path. It is allowed only while scr_hensu[257] is 0 and
								// scr_hensu[299] is at most 2.
								if( (skill_data_tbl[app.have_item_list[app.itemIdx]][8] == 117 ||
									skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 117) &&
									skill_data_tbl[app.have_item_list[app.itemIdx]][7] == 0 ){
									if (app.scr_hensu[ 257 ] == 0 && app.scr_hensu[ 299 ] <= 2) {
										app.mnuFlg |= 1048576;
										menu_item_warp_init( app, new Delegate( this.menu_skill_draw ) );
										app.item_use_mode = 5;
										app.use_item_num = app.have_item_list[app.itemIdx];
										app.use_item_chr = app.scr_hensu[1050 + app.show_chr];
										app.use_item_wait_cnt = 0;
									}else {
										app.sftKeyChg = 0;
										app.dialogFlg = 2;
										if( japan ){
											dialog(app,"使用できませんでした。");
										}else{
											dialog(app,"Cannot use.");
										}
									}
								}else{
									app.joy_wait = 3;
									// Column 2 equal to 10, or 133 in column 8 or 9, asks for a
									// target. Column 3 equal to 0 then opens team selection over
									// leader_num_get entries in mode 5. Every other skill goes to
									// the two-choice selector in mode 6.
									if( skill_data_tbl[app.have_item_list[app.itemIdx]][2] == 10 ||
										skill_data_tbl[app.have_item_list[app.itemIdx]][8] == 133 ||
										skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 133 ){
										if( skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 0 ){
											app.item_use_mode = 5;
											app.selUse = 0;
											sel_ctrl_sub_init(app,1, app.selUse, leader_num_get(app), 1, 1);
											app.team_use_mode = 1;
										}else{
											app.item_use_mode = 6;
											app.selUse = 0;
											sel_ctrl_init(app,1, app.selUse, 2 );
										}
									}else{
										app.item_use_mode = 6;
										app.selUse = 0;
										sel_ctrl_init(app,1, app.selUse, 2 );
									}
									app.use_item_num = app.have_item_list[app.itemIdx];
									app.use_item_chr = app.scr_hensu[1050 + app.show_chr];
									// mnuFlg bit 8192 and the use_item_* fields hand the chosen
									// skill and user to the use step, whose wait counter starts at
									// 0.
									app.mnuFlg |= 8192;
									app.sftKeyChg2 = 0;
									app.show_chr_sel = 0;
									app.not_flip_cnt = 1;
									app.use_item_wait_cnt = 0;
									app.sub_cock_draw_cancel_flg = 1;
								}
							}
						  }else{
							app.dialogFlg = 2;
							if( japan ){
								dialog(app,"使用できる状態ではありません！");
							}else{
								dialog(app,"Cannot use.");
							}
						  }
						}else{
							tmp = app.have_item_list[app.itemIdx];
							if( tmp != -1 ){
								// In battle, a skill with 22 in column 8 is refused when
								// living_chr_get plus jyogai_chk equals btl_ply_max. A skill with
								// 117 is accepted only while btl_esc_flg is set.
								if( skill_data_tbl[tmp][8] != 22 || living_chr_get(app, 0)+jyogai_chk(app, 0) != app.btl_ply_max ){
									if( skill_data_tbl[tmp][8] != 117 || app.btl_esc_flg ){
										chr = app.scr_hensu[1050 + app.btl_chr_area[(int)app.btl_act_que_tbl[0]] ];
										app.skillIdxSta = tmp;
										// Pushes the current phase onto ret_btl_pha. Each later
										// rejection pops it back, so the stack index stays
										// balanced.
										app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
										app.selUse = 0;
										app.btl_com_dat = 2;
										// The cost is checked against the actor's sp_write value,
										// or its bp_write value for skills 72 to 113.
										// bcombo_ply_flg skips the check entirely.
										tmp = app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]];
										if( app.skillIdxSta >= 72 && app.skillIdxSta < 114 ){
											tmp = app.btl_chr_bp_write[(int)app.btl_act_que_tbl[0]];
										}
										if( app.bcombo_ply_flg || skill_use_chk( app, chr, app.skillIdxSta, tmp, 1) == 0){
										  // When scr_hensu[317] is 150, only skills 142 to 146 are
										  // accepted.
										  if( (app.scr_hensu[317] != 150) || (app.skillIdxSta >= 142 && app.skillIdxSta < 147) ){
											snd_req_sub(app, KEY_DIR_10, 1 );
											app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 4;
											app.btl_chr_skill[(int)app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
											// btl_chr_skill has already stored the chosen skill.
											// gattai_magic_chk may then swap skillIdxSta, and that
											// swapped value picks the phase below.
											if( app.koudou_nyuuryoku_idx != 0 ){
												app.skillIdxSta = gattai_magic_chk( app, app.skillIdxSta, 
													app.main_koudou_data[0, 3] );
											}
											app.not_flip_cnt = 1;
											app.sftKeyChg2 = 0;
											app.tag_set_flg = false;
											// Saves the list position so it can be restored when
											// this menu is shown again.
											app.itemIdxKeep = app.itemIdx;
											app.itemIdxStaKeep = app.itemIdxSta;
											// Columns 2 of 10 or 11, unless column 3 is 14, set
											// phase 6 and call fast_tag_set with 0. Every other
											// skill sets phase 7 with argument 1.
											if( skill_data_tbl[app.skillIdxSta][2] == 10 || skill_data_tbl[app.skillIdxSta][2] == 11 ){
												if( skill_data_tbl[app.skillIdxSta][3] != 14 ){
													app.btl_pha = 6;
													fast_tag_set(app, 0);
													btl_alpha_pos_reset(app);
												}else{
													app.btl_pha = 7;
													fast_tag_set(app, 1);
												}
											}else{
												app.btl_pha = 7;
												fast_tag_set(app, 1);
											}
											if( (app.joyTrg & _KEY_DIR_SELECT) != 0 ){
												app.tap_key_select = true;
											}
										  }else{
											app.ret_btl_pha_idx--;
											app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
										  }
										}else{
											app.ret_btl_pha_idx--;
											app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
										}
									}
								}
							}
						}
					}else{
						// Saves the cursor before moving it, so the check after item_csr_ctrl3 can
						// tell whether the key was used up or should move focus.
						knd = app.itemIdx;
						if( app.item_show_mode == 6 ){
							// In the single-column mode 6 list, the cursor does not move when bit
							// 8 is held on the last entry or bit 1 on the first. Those presses
							// then fall through to the focus change.
							if( ((app.joyCnt & 8L) == 0) || (app.itemIdx != app.have_item_list_max - 1) ){
								if( ((app.joyCnt & 1L) == 0) || (app.itemIdx != 0) ){
									item_csr_ctrl3( app, 3, app.have_item_list_max, 1, ref app.itemIdx, ref app.itemIdxSta );
								}
							}
						}else{
							item_csr_ctrl3( app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
						}
						// An unchanged cursor means the press hit an edge, so focus leaves the
						// list. On the field, bit 8 goes to the character row if the list has
						// entries. In battle, either bit returns to the groups.
						if( knd == app.itemIdx ){
							if( !app.battle_flg ){
								if( (app.joyCnt & 1L) != 0 ){
									snd_req_sub(app, KEY_DIR_9, 1 );
									app.selSys = 0;
								}else if( (app.joyCnt & 8L) != 0 ){
									snd_req_sub(app, KEY_DIR_9, 1 );
									if( app.have_item_list_max > 0 ){
										app.selSys = 2;
									}else{
										app.selSys = 0;
									}
								}
							}else{
								if( (app.joyCnt & 9L) != 0 ){
									snd_req_sub(app, KEY_DIR_9, 1 );
									app.selSys = 0;
								}
							}
						}
					}
				}
				idx = app.itemIdxSta;
				// After a flick, a jump target replaces the page start and cursor. Otherwise the
				// cursor shifts by the page delta and is clamped to the last entry.
				knd = menu_flick_ctrl( app, ref app.itemIdxSta, 8 );
				if( knd != 0 ){
					if( app.menu_flick_jump_idx >= 0 ){
						app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
						if( app.menu_flick_jump_csr >= 0 ){
							app.itemIdx = app.menu_flick_jump_csr;
						}
						app.menu_flick_jump_idx = -1;
						app.menu_flick_jump_csr = -1;
					}else{
						app.itemIdx += app.itemIdxSta - idx;
					}
					if( app.itemIdx >= app.have_item_list_max ){
						app.itemIdx = app.have_item_list_max - 1;
					}
				}
			}
		}
	}else if( app.gattai_list_flg ){
		
		// The gattai list uses the same paging and flicking with the four-wide, two-step cursor,
		// but it offers no selection or focus changes.
		idx = app.have_item_list_max / 8 * 8;
		if( idx == app.have_item_list_max ){
			idx -= 8;
		}
		knd = menu_flick_chk( app, app.itemIdxSta, idx );
		if( knd == 0 ){
			knd = page_window_touch_ctrl( app, 480, 184, KEY_DIR_14, KEY_DIR_22, (app.have_item_list_max + 8 - 1)/8, app.itemIdxSta / 8 );
			if( knd > 0 ){
				if( (knd-1) != app.itemIdxSta / 8){
					snd_req_sub(app, KEY_DIR_10, 1 );
					menu_flick_set( app, knd - 1, app.itemIdxSta, 8, 0 );
				}else{
					page_window_touch_init(app);
				}
			}
		}else if( knd == 2 ){
			menu_flick_set( app, 0, app.itemIdxSta, 8, 1 );
		}else if( knd == 3 ){
			menu_flick_set( app, idx / 8, app.itemIdxSta, 8, 1 );
		}
		if( knd == 0 ){
			item_csr_ctrl3( app, 4, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
		}
		idx = app.itemIdxSta;
		knd = menu_flick_ctrl( app, ref app.itemIdxSta, 8 );
		if( knd != 0 ){
			if( app.menu_flick_jump_idx >= 0 ){
				app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
				if( app.menu_flick_jump_csr >= 0 ){
					app.itemIdx = app.menu_flick_jump_csr;
				}
				app.menu_flick_jump_idx = -1;
				app.menu_flick_jump_csr = -1;
			}else{
				app.itemIdx += app.itemIdxSta - idx;
			}
			if( app.itemIdx >= app.have_item_list_max ){
				app.itemIdx = app.have_item_list_max - 1;
			}
		}
	}
}
private void menu_skill_draw(GameLib app)
{
	// The gattai list is drawn with KEY_DIR_3 as the chr_skill_draw argument, and the normal menu
	// with 0.
	if( app.gattai_list_flg ){
		chr_skill_draw( app, KEY_DIR_3 );
	}else{
		chr_skill_draw(app, 0);
	}
}
/// <summary>
/// Leaving the skill menu resets focus. It restores the main menu selector, or for the gattai list
/// clears that flag and returns selMnu 7 to an 8-entry selector, and then calls kill_menu.
/// </summary>
private void menu_skill_ret(GameLib app)
{
	app.selSys = 0;
	app.sftKeyChg2 = 0;
	app.show_chr_sel = 0;
if( !app.gattai_list_flg ){
	sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
}else{
	app.item_csr_mode = 0;
	app.gattai_list_flg = false;
	app.selMnu = 7;
	sel_ctrl_sub_init( app, 2, app.selSys, 8, 4, 1 );
}
	kill_menu();
}

/// <summary>
/// Prepares the ordering menu. It runs narabi_chk before reading the party count with
/// tairetu_num_get.
/// </summary>
private void menu_narabi_init(GameLib app)
{
	app.sftKeyChg = 3;
	app.selCurPos = -1;
	app.selPos = app.selPosIdxX = app.selPosIdxY = 0;
	app.selOdr = 0;
	app.selAsk = 0;
	narabi_chk( app );
	app.character_max = (sbyte)tairetu_num_get( app );
	sel_ctrl_sub_init( app, 2, 0, app.character_max, 1, 0 );
	// The sub-position starts from the scr_hensu entry at 538 plus the character in slot selPos,
	// which is always 0 here.
	app.selSubPos = app.scr_hensu[300 + 238 + app.scr_hensu[1050 + app.selPos]];
}
}
