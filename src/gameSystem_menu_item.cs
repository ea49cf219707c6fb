/*
 * Runs the item menu. Each frame, menu_item_ctrl reads touch and pad triggers from app,
 * menu_item_draw renders the same state, and menu_item_ret handles leaving. Shared fields on app
 * carry the mode: selSys picks tab row or list, selGrp the tab, item_dust_flg the weapon discard
 * button, and mnuFlg bits 7, 28, 20 and 27 mark the use selectors, the warp map and the discard
 * question. In the weapon tab shop_price_list holds per-slot discard marks, which a Yes answer
 * turns into deletions before the list is rebuilt. Using the TP item calls menu_item_warp_init,
 * which lists visited towns of the current world from the static town tables.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

/*------------------------------------------------------
	メニュー
------------------------------------------------------*/

partial class gameSystem {

	/*----------------------------------------------------------------------------*/
	//	アイテム
	/*----------------------------------------------------------------------------*/


	// マップ 0..36 (scr_hensu[260]) の脱出先 { マップ, x, y, 次の scr_hensu[260] (負: そのまま) }, マップが負なら脱出できない
	short[][]		map_escape_tbl			= fill_rows( 37, new short[]{ -1, 0, 0, -1 } );
	// アイテムのタブ 0..4 → item_list_make のグループ
	int[]			item_grp_tbl			= { 0, 1, 2, 3, 4 };
	// 町 (mini_map_str の番号) の訪問ビット 2 つ (scr_hensu[312] から, 負: なし)
	short[][]		map_bit_tbl				= map_bit_tbl_make( mini_map_town_point );
	// ワールド 0..2 のワープ先の町
	static int[][]	mini_map_town_point		= {
		new int[]{ 3, 5, 7, 8, 10 },
		new int[]{ 11, 12, 14, 15, 16, 19 },
		new int[]{ 21, 22, 24, 26, 27 }
	};
	// アイテムごとの効果 { エフェクト番号, 対象, 効果ビット (1 HP, 2 SP), 値, スキル (効果 KEY_DIR_15) }: 3 と 8 (item_dat_tbl)
	int[][]			item_effect_no_tbl		= item_effect_no_tbl_make();

	/// <summary>
	/// Builds the per-item effect rows indexed by item number, 400 rows of five columns, and gives
	/// rows 3 and 8 their own arrays. Battle use reads column 1 as the target passed to
	/// fast_tag_set_sub and column 4 as the skill start index for KEY_DIR_15 items.
	/// </summary>
	static int[][] item_effect_no_tbl_make()
	{
		int[][] tbl = fill_rows( 400, new int[ 5 ] );
		// Item 3: effect bit 1 (HP) with value 100.
		tbl[ 3 ] = new int[]{ 0, 0, 1, 100, 0 };
		// Item 8: effect bit 2 (SP) with value 100.
		tbl[ 8 ] = new int[]{ 0, 0, 2, 100, 0 };
		return tbl;
	}

	// mini_map_town_point に載る町に順にビット 0, 1, 2 … を割り当てる
	static short[][] map_bit_tbl_make( int[][] town_tbl )
	{
		// One row per mini_map_str entry, both columns -1 (no bit) by default; each town number in
		// town_tbl must be below mini_map_str.Length.
		short[][] tbl = fill_rows( mini_map_str.Length, new short[]{ -1, -1 } );
		short bit = 0;
		foreach( int[] town in town_tbl ) {
			// Bits run on across worlds in table order: world 0 towns 3, 5, 7, 8, 10 get 0 to 4,
			// town 11 gets 5, and the last town, 27, gets 15. Only column 0 is written, so column
			// 1 keeps -1.
			foreach( int t in town ) tbl[ t ][ 0 ] = bit++;
		}
		return tbl;
	}



	/*------------------------------------------------------------
	 ■ー：アイテムメニュー１[項目選択]
	------------------------------------------------------------*/
	void menu_item_ctrl( GameLib app )					// アイテムメニュー１[項目選択]
	{
		int		ret;
		// 1 when a tap should act as the confirm key this frame (tapping the already selected slot
		// or answer); 2 when the bit 27 trigger asks for the bulk discard.
		int		setumei_flg		= 0;
		// Set once a tab key was handled, so the rest of this frame's list handling is skipped.
		int		grp_chg_flg		= 0;
		int		itemIdx_max;
		// Slots per page: 8 in two columns, 6 for the weapon tab.
		int		x_cnt			= 8;

		if( app.selGrp == 1 ) x_cnt = 6;

		// Bit 27: weapon discard question. genCnt 0 shows the yes/no choice, non-zero the result
		// message.
		if( ( app.mnuFlg & ( 1 << 27 ) ) != 0 ){
			/* 武器アイテム捨て */
			if( app.genCnt == 0 ){
				// Touch on one of the two answers (trigger bits 14, 15) while none of the 0x4C9
				// keys is held. A new answer is only selected, with a sound, in touch_mode 0; in
				// other touch modes, or on the answer already selected, the touch counts as
				// confirming.
				if( ( (app.joyCnt & 0x4C9) == 0 ) &&
					( (app.joyTrg & ( (1L << 14) | (1L << 15) ) ) != 0 ) ){
					ret = get_sc_key_idx( app.joyTrg & ( (1L << 14) | (1L << 15) ) );
					if( app.selAsk != ret ){
						app.selAsk = ret;

						if( touch_mode == 0 ){
							snd_req_sub( app, (int)KEY_DIR_9, 1 );
						}
						else{
							setumei_flg = 1;
						}
					}else{
						setumei_flg = 1;
					}
				}

				// Confirm key (bit 10) or a touch treated as confirm; selAsk 1 is Yes, 0 is No.
				if( ( (app.joyTrg & ( 1L << 10 ) ) != 0 ) ||
					( setumei_flg != 0 )
				){
					snd_req_sub( app, (int)KEY_DIR_10, 1 );

					if( app.selAsk == 1 ){														/* はい・Yes */
						// genCnt 1 switches to the result message, which bit 14 or 10 closes
						// later.
						app.genCnt = 1;

						// Deletes each weapon marked in shop_price_list, then makes the closing
						// call with -1.
						for( ret=0; ret<app.have_item_list_max; ret++ ){
							if( app.shop_price_list[ret] != 0 ){
								del_have_wep_item_list( app, (int)app.shop_item_list[ret], 0 );
							}
						}

						del_have_wep_item_list( app, -1, 1 );

						app.have_item_list_max		= 0;

						// Rebuilds the list from the 150 weapon slots scr_hensu[1700..1849], where
						// -1 is an empty slot; shop_item_list gets the slot numbers, sorted by
						// wep_sort_list.
						for( ret=0; ret<150; ret++ ){
							if( app.scr_hensu[1700+ret] != -1 ){
								app.shop_item_list[app.have_item_list_max++] = (short)ret;
							}
						}

						wep_sort_list( app, app.shop_item_list, 0, app.have_item_list_max );

						for( ret=0; ret<app.have_item_list_max; ret++ ){			// アイテムリスト作成
							// The item number is the slot value's low byte plus 100, so weapons
							// fall in 100..355; every mark is cleared.
							app.have_item_list[ret] = (short)( ( (app.scr_hensu[1700+app.shop_item_list[ret]] & 0xFF) + 100 ) );
							app.shop_price_list[ret] = 0;
						}


						// Keeps the page start on a multiple of 6 inside the shrunken list.
						// Example: 12 left with start 12 gives 12 + 6 > 12, start becomes (12 / 6)
						// * 6 = 12, equal to the count, so it steps back to 6 and the cursor moves
						// up one.
						if( app.have_item_list_max <= 6 ){
							app.itemIdxSta = 0;
						}
						else{
							if( app.itemIdxSta + 6 > app.have_item_list_max ){
								app.itemIdxSta = ( app.have_item_list_max / 6 ) * 6;
								if( app.itemIdxSta == app.have_item_list_max ){
									app.itemIdxSta -= 6;
									app.itemIdx--;
								}
							}
						}

						// Then pulls the cursor back until it points at an entry; an empty list
						// leaves it alone.
						while( ( app.have_item_list_max > 0 ) && ( app.itemIdx >= app.have_item_list_max ) ){			/* カーソルの位置をリストにあてはめる */
							app.itemIdx--;
						}
					}
					else{
						// No: closes the question with the marks kept.
						app.mnuFlg &= ~( 1 << 27 );
						app.use_item_num = -1;
					}
				}else if( (app.joyTrg & ( (1L << 6)|(1L << 7) ) ) != 0 ){
					snd_req_sub( app, (int)KEY_DIR_9, 1 );
					// Bits 6 and 7 flip between the answers; & 1 keeps selAsk at 0 or 1.
					app.selAsk = ( app.selAsk + 1 ) & 1;
				}
			}else{
				// Result shown: bit 14 (the full-screen key menu_item_draw registers) or bit 10
				// closes it.
				if( (app.joyTrg & ( (1L << 14) | (1L << 10) ) )  != 0 ){
					snd_req_sub( app, (int)KEY_DIR_10, 1 );

					app.mnuFlg &= ~( 1 << 27 );
					app.use_item_num		= -1;
					app.genCnt = 0;

					// With no weapons left, focus returns to the tab row, whose selector has five
					// entries.
					if( app.have_item_list_max <= 0 ){					/* すべての武器を捨ててしまった */
						app.selSys				= 0;
						sel_ctrl_init( app, 1, app.selGrp, 5 );
					}
				}
			}
		}else if( ( app.mnuFlg & ( 1<<7 ) + ( 1<<28 ) ) == 0 ){		/* メニュー演算（アイテム） */

			// Reached only when neither use selector bit (7 or 28) is set: + binds before &, so
			// both bits are masked at once.
			if( app.item_chg_flg == 0 ){
				// Touch input is read only while none of the 0x4c9 keys is held and the page is
				// not sliding.
				if( ( (app.joyCnt & 0x4c9) == 0 ) && ( app.menu_pos_add_x == 0 ) ){
					// Trigger bits 14..18 are the five tab keys menu_item_draw registers; the
					// returned index is compared with selGrp as a tab number.
					if( (app.joyTrg & ( (1L << 14) + (1L << 15) + (1L << 16) + (1L << 17) + (1L << 18) ) ) != 0 ){
						ret = get_sc_key_idx( app.joyTrg & ( (1L << 14) + (1L << 15) + (1L << 16) + (1L << 17) + (1L << 18) ) );
						// Switching tab resets cursor and page, rebuilds the list for the new
						// group and gives the list focus if it has entries. The weapon tab starts
						// item_dust_flg at 1, which shows the bulk discard button.
						if( app.selGrp != ret ){
							snd_req_sub( app, (int)KEY_DIR_9, 1 );
							app.selGrp = ret;
							app.itemIdx		= 0;
							app.itemIdxSta	= 0;
	
							item_list_make( app, item_grp_tbl[app.selGrp] );
							sel_ctrl_init( app, 1, app.selGrp, 5 );
							app.selSys		= 0;
	
							if( app.have_item_list_max > 0 ){
								app.selSys = 1;
							}
	
							app.item_dust_flg = 0;
							if( app.selGrp == 1 ){			/* 武器リスト */
								app.item_dust_flg = 1;	/* 武器の一括捨て */
							}
						}else{
							// Tapping the current tab moves focus into a non-empty list.
							if( app.selSys == 0 ){
								if( app.have_item_list_max > 0 ){
									snd_req_sub( app, (int)KEY_DIR_10, 1 );
									app.selSys = 1;
								}
							}
						}
						grp_chg_flg = 1;
					}
					else{
						// Bits 19..26 are the eight slot keys; subtracting 5 and adding the page
						// start turns the key index into a list index. Tapping the already
						// selected slot confirms it.
						if( (app.joyTrg & 0x7F80000) != 0 ){
							ret = get_sc_key_idx( app.joyTrg & (0x7F80000) ) - 5 + app.itemIdxSta;
							if( app.itemIdx != ret ){
								snd_req_sub( app, (int)KEY_DIR_9, 1 );
								app.itemIdx = ret;
							}else{
								setumei_flg = 1;
							}
							app.selSys = 1;
						}else if( ( app.joyTrg & ( 1L << 27 ) ) != 0 ){
							setumei_flg = 2;
						}
					}
				}

				// Skipped in the frame a tab key was handled.
				if( grp_chg_flg == 0 ){
					// Tab row has focus: sel_ctrl moves between tabs and rebuilds the list on a
					// change without moving focus.
					if( ( app.selSys == 0 ) && ( app.menu_pos_add_x == 0 ) ){
						ret = sel_ctrl( app );
						if( app.selGrp != ret ){
							app.selGrp = ret;
							app.itemIdx		= 0;
							app.itemIdxSta	= 0;

							item_list_make( app, item_grp_tbl[app.selGrp] );

							app.item_dust_flg		= 0;
							if( app.selGrp == 1 ){		/* 武器リスト */
								app.item_dust_flg	= 1;	/* 武器の一括捨て */
							}
						}else{
							if( app.have_item_list_max > 0 ){ /* リストを選んだ時の挙動 */
								if( (app.joyTrg & (1L<<0)) != 0 ){
									snd_req_sub( app, (int)KEY_DIR_9, 1 );
									app.selSys = 1;

									// Bit 0 enters the list at the left slot of the page's last
									// row, stepping back a row while past the end. Example: 8 per
									// page, start 0, 5 items: 0 + 8 - 2 = 6 is past the end, so 4.
									app.itemIdx = app.itemIdxSta + x_cnt - 2;
									while( app.itemIdx >= app.have_item_list_max ) app.itemIdx -= 2;
								}else if( (app.joyTrg & ( 1L << 3 ) ) != 0 ){
									snd_req_sub( app, (int)KEY_DIR_9, 1 );
									app.selSys = 1;
									// Bit 3 enters at the page's first slot.
									app.itemIdx = app.itemIdxSta;
								}
							}
						}
					}else{
						// Start index of the last page. Example: 13 items at 8 per page give 8; 16
						// give 16, equal to the count, so 8. An empty list gives -x_cnt.
						itemIdx_max = ( ( app.have_item_list_max / x_cnt ) * x_cnt );
						if( itemIdx_max == app.have_item_list_max ){
							itemIdx_max -= x_cnt;
						}

						// menu_flick_chk returns 0 when no flick happened, 2 to jump to the first
						// page and 3 to the last. With 0 the page window is checked; it returns
						// page + 1 on a touch, and that non-zero value also skips the key handling
						// below for this frame.
						ret = menu_flick_chk( app, app.itemIdxSta, itemIdx_max );
						if( ret == 0 ){
							ret = page_window_touch_ctrl( app, 480, 184, (int)KEY_DIR_14, (int)KEY_DIR_22, ( app.have_item_list_max + x_cnt - 1 ) / x_cnt, app.itemIdxSta / x_cnt );
							if( ret > 0 ){
								// Touching another page starts a move to it; touching the current
								// page only resets the window's touch state.
								if( ret - 1 != app.itemIdxSta / x_cnt ){
									snd_req_sub( app, (int)KEY_DIR_10, 1 );
									menu_flick_set( app, ret - 1, app.itemIdxSta, x_cnt, 0 );
								}else{
									page_window_touch_init( app );
								}
							}
						}else if( ret == 2 ){
							menu_flick_set( app, 0, app.itemIdxSta, x_cnt, 1 );
						}else if( ret == 3 ){
							menu_flick_set( app, itemIdx_max / x_cnt, app.itemIdxSta, x_cnt, 1 );
						}

						if( ret == 0 ){
							// 武器捨て演算
							if( ( app.item_dust_flg != 2 ) && ( (app.joyTrg & ( 1L << 10 ) ) != 0 ) || ( setumei_flg == 1 ) ){
								if( app.item_dust_flg >= 2 ){
									app.item_dust_flg = 1;
								}

								if( app.have_item_list_max > 0 ){
									if( app.selGrp == 0 ){				//アイテム
										// Items tab: joy_wait 3 and team_use_mode 0 are set before
										// any check.
										app.joy_wait		 = 3;
										app.team_use_mode	 = 0;

										if( app.battle_flg ){
											// In battle, an item whose column 2 equals KEY_DIR_13
											// is refused while living_chr_get plus jyogai_chk
											// equals btl_ply_max, unless column 2 also equals
											// KEY_DIR_25; exp_up_item_use_chk must pass as well.
											if( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] != KEY_DIR_13 ) ||
												( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_25 ) ||
												( living_chr_get( app, 0 ) + jyogai_chk( app, 0 ) != app.btl_ply_max )
											){
												if( exp_up_item_use_chk( app, app.have_item_list[app.itemIdx] ) != 0 ){
													// Switches the battle to phase 6 with command 3 and
													// keeps cursor and page for restoring; the phase
													// held before is pushed onto ret_btl_pha at the end.
													int pha = app.btl_pha;

													app.btl_pha			= 6;			// アイテムへ
													app.btl_com_dat		= 3;			// アイテム使用へ
													app.tag_set_flg		= false;		// バトルタグユニットセットフラグ
													app.not_flip_cnt	= 1;
													app.itemIdxKeep		= app.itemIdx;
													app.itemIdxStaKeep	= app.itemIdxSta;

													// KEY_DIR_15 items go to phase 7 and start a skill
													// from item_effect_no_tbl column 4; both kinds pass
													// column 1 to fast_tag_set_sub, with 1 or 0 as the
													// mode argument.
													if( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_15 ){
														app.area_check		= 0;
														app.btl_pha		    = 7;
														app.skillIdxSta     = (int)item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][4];
														fast_tag_set_sub( app, 1, 0, (int)item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] );
													}else{
														fast_tag_set_sub( app, 0, 0, (int)item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] );
														/* バトルタグセット */
														btl_alpha_pos_reset( app );
													}

													// A use started by the confirm key rather than a tap
													// sets tap_key_select.
													if( (app.joyTrg & (1L << 10)) != 0 ){
														app.tap_key_select	= true;
													}

													snd_req_sub( app, (int)KEY_DIR_10, 1 );

													// ret_btl_pha_idx grows by one per use.
													app.ret_btl_pha[app.ret_btl_pha_idx++]	= pha;
												}
											}
										}else{
											// Field use: the item's flag is scr_flg[660 + item]
											// below 339 and scr_flg[600 + item - 339] from 339 on,
											// e.g. item 10 reads scr_flg[670] and item 340 reads
											// scr_flg[601]. Column 0 bit 4 must be set too.
											ret = 660;
											int idx = (int)app.have_item_list[app.itemIdx];
											if( app.have_item_list[app.itemIdx] >= 339 ){
												ret = 600;
												idx = (int)app.have_item_list[app.itemIdx] - 339;
											}
											if( ( app.scr_flg[ret+idx] != 0 ) && ( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0] & ( 1 << 4 ) ) != 0 ) ){

												snd_req_sub( app, (int)KEY_DIR_10, 1 );

												app.sftKeyChg2		= 0;
												app.max_use_flg		= 0;
	
												// Items used at once through a two-entry selector
												// (item_use_mode 2): column 2 of KEY_DIR_24, 26, 27,
												// 6..8, KEY_DIR_4..KEY_DIR_5 or 62, or column 0
												// equal to KEY_DIR_6.
												if( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_24 ) ||
													( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_26 ) ||
													( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_27 ) ||
													( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] >= 6 ) && ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] <= 8 ) ) ||
													( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] >= KEY_DIR_4 ) && ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] <= KEY_DIR_5 ) ) ||
													( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 62 ) ||
													( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0] == KEY_DIR_6 )
												){	//「ゾーン・アウト」と「エスケープ」と　アニマル使用と「フレンドガード」は即使用
													// Refusals: KEY_DIR_26 when the map_escape_tbl row
													// for scr_hensu[260] has a negative map or
													// scr_hensu[264] is set, KEY_DIR_27 when
													// scr_hensu[1089] is set, KEY_DIR_24 when
													// scr_flg[183] is set. The table row is read only
													// for KEY_DIR_26, so scr_hensu[260] must then be
													// 0..36.
													if( (  ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_26 ) && ( ( map_escape_tbl[app.scr_hensu[260]][0] < 0 ) || ( app.scr_hensu[264] != 0 ) ) ) ||
														( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_27 ) && ( app.scr_hensu[1089] != 0 ) )	// 「フレンドガード」と「バビロン」では使用出来なくする
														|| ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_24 ) && ( app.scr_flg[183] != 0 )	// ゾーンアウト
													){
														app.sftKeyChg	= 0;
														app.dialogFlg	= 2;
														if( japan ) {
															dialog( app, "使用できませんでした。" );
														}else {
															dialog( app, "Cannot use." );
														}
													}else if( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0] == KEY_DIR_6 ) && ( app.scr_hensu[3629 + (app.have_item_list[app.itemIdx] - 62)] >= 99 ) ){	// アニマだけはもう使えない
														app.sftKeyChg	= 0;
														app.dialogFlg	= 2;
														if( japan ){
															dialog( app, "このともモンは既にＬＶＭＡＸです。" );
														}else{
															dialog( app, "Already at max level!" );
														}
													}else{
														// Opens the selector under bit 7; max_use_flg marks
														// items that may be used repeatedly.
														app.item_use_mode	= 2;
														app.selUse			= 0;
														sel_ctrl_init( app, 1, app.selUse, 2 );
														app.mnuFlg |= ( 1 << 7 );
														if( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] <= KEY_DIR_5 ) &&		//お守りの時だけは連打出来るように
															( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0] != KEY_DIR_6 ) 				//動物で使用も連打出来ないように
														){
															app.max_use_flg = 1;				
														}
													}
												}
												else if( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_29 ){				/* TP */
													if(app.scr_hensu[257] == 0 && app.scr_hensu[299] <= 2 ) {
														app.mnuFlg |= ( 1 << 20 );
														menu_item_warp_init( app, menu_item_draw );
														app.item_use_mode	= 1;
													}
													else {
														app.sftKeyChg	= 0;
														app.dialogFlg	= 2;
														if( japan ) {
															dialog( app, "使用できませんでした。" );
														}else {
															dialog( app, "Cannot use." );
														}
													}
												}else{
													// Other items pick a target: the listed types choose
													// among player_max members, the rest among
													// leader_num_get members with team_use_mode 1.
													app.item_use_mode	= 1;
													app.selUse			= 0;

													if( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] >= KEY_DIR_17 ) &&
														( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] < KEY_DIR_24 ) ||
														( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 74 ) ||
														( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 75 ) ||
														( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_23 ) ||
														( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 71 ) ||
														( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 70 ) ){
														sel_ctrl_init( app, 1, app.selUse, (int)app.player_max );
													}else{
														sel_ctrl_init( app, 1, app.selUse, leader_num_get( app ) );
														app.team_use_mode	= 1;		// 経験点上げは先頭メンバーのみに使用するように
													}

													// Type 70 opens its selector under bit 28 instead of
													// bit 7.
													if( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 70 ){
														app.mnuFlg	|= ( 1<<28 );
													}else{
														app.mnuFlg	|= ( 1 << 7 );
													}

													// Types that may be used repeatedly set max_use_flg.
													if( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] <= KEY_DIR_5 ) ||		//お守りの時だけは連打出来るように
														( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] >= KEY_DIR_17 ) && ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] <= KEY_DIR_22 ) ) || 	// 回復は連打出来るように
														( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] >= 66 ) && ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] <= 69 ) ) || 	//撤去のアイテムは連打出来るように
														( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == KEY_DIR_23 ) ||																// 忘却のアイテムは連打出来るように
														( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 71 ) ||																// 経験値のアイテムは連打出来るように
														( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 74 ) || ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 75 ) ) 	// ＭＰ回復は連打出来るように
													){
														app.max_use_flg = 1;
													}
												}
												// Runs after all three branches, also when a dialog
												// refused the item.
												app.use_item_num	= app.have_item_list[app.itemIdx];
												app.use_item_wait_cnt	= 0;	/*ステータス更新を実際にさせる */
												app.last_cur_col =  app.cur_col;
												app.max_use_mode	= 0;
											}
										}
									}else if( app.selGrp == 1 ){			//武器
										// Weapon tab: confirm toggles the selected slot's discard
										// mark between 0 and 1, unless column 0 has a
										// USER_KEY_BUTTON_MAX bit, which shows a dialog instead.
										snd_req_sub( app, (int)KEY_DIR_10, 1 );
										if( ( item_dat_tbl[(int)app.have_item_list[app.itemIdx]][0] & ( USER_KEY_BUTTON_MAX ) ) > 0 ){	/* 捨て禁止武器 */
											app.sftKeyChg	= 0;
											app.dialogFlg	= 2;
											if( japan ) {
												dialog( app, "このアイテムは捨てられません。" );
											}else {
												dialog( app, "Cannot discard." );
											}
										}else{
											app.shop_price_list[app.itemIdx] = ( app.shop_price_list[app.itemIdx] + 1 ) & 1;
										}
									}
								}
							}else{		// ボタン以外のキーを押したときの挙動
								// Bulk discard request: confirm on the button or the bit 27
								// trigger, in the weapon tab with list focus. The question opens
								// only if at least one slot is marked, with selAsk 0 (No)
								// preselected.
								if( ( app.selGrp == 1 ) && ( app.selSys == 1 ) && ( app.have_item_list_max > 0 ) &&
									( ( ( app.item_dust_flg == 2 ) && ( ( app.joyTrg & ( 1L << 10 ) ) != 0 ) ) ||		/* 一括捨て 武器使用 */
									  ( setumei_flg == 2 ) ) ){
									for( ret=0; ret<app.have_item_list_max; ret++ ){
										if( app.shop_price_list[ret] != 0 ){
											break;
										}
									}
									if( ret < app.have_item_list_max ){
										snd_req_sub( app, (int)KEY_DIR_10, 1 );
										app.mnuFlg |= ( 1 << 27 );
										app.use_item_num = app.have_item_list[app.itemIdx];	/* 表示用に代入 */
										app.selAsk = 0;
									}
								}else{
									// Otherwise item_csr_ctrl3 moves the cursor over two columns,
									// except on the discard button. If the cursor did not move,
									// bits 0 and 3 move focus instead.
									ret = app.itemIdx;

									if( app.item_dust_flg != 2 ){		/* 武器の一括捨て以外のみ有効 */
										item_csr_ctrl3( app, x_cnt / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta );
									}

									if( ret == app.itemIdx ){
										// Field: in the weapon tab both bits move from the list to
										// the discard button; from the button bit 0 returns to the
										// list's last row and bit 3 to the page's first slot,
										// while bits 6 and 7 go to the tab row. In other tabs both
										// bits go to the tab row.
										if( app.battle_flg == false ){
											if( ( app.joyCnt & ( (1L<<0) ) ) != 0 ){
												snd_req_sub( app, (int)KEY_DIR_9, 1 );
												if( app.item_dust_flg == 2 ){		/* 一括捨て下 */
													app.item_dust_flg = 1;			/* 一括捨て上 */

													app.itemIdx = app.itemIdxSta + x_cnt - 2;
													while( app.itemIdx >= app.have_item_list_max ) app.itemIdx -= 2;
												}else if( app.item_dust_flg == 1 ){		/* 一括捨て上 */
													app.item_dust_flg = 2;			/* 一括捨て下 */
												}else{
													app.selSys = 0;
												}
											}else if( ( app.joyCnt & ( 1L << 3  ) ) != 0 ){
												snd_req_sub( app, (int)KEY_DIR_9, 1 );
												if( app.item_dust_flg == 1 ){		/* 一括捨て上 */
													app.item_dust_flg = 2;			/* 一括捨て下 */
												}else if( app.item_dust_flg == 2 ){	/* 一括捨て下 */
													app.item_dust_flg = 1;			/* 一括捨て上 */
													app.itemIdx		= app.itemIdxSta;
												}else{
													app.selSys = 0;
												}
											}else if( ( app.item_dust_flg == 2 ) && ( ( app.joyCnt & ( (1L<<6)+(1L<<7) ) ) != 0 ) ){
												snd_req_sub( app, (int)KEY_DIR_9, 1 );
												app.item_dust_flg	= 1;			/* 一括捨て下 */
												app.selSys			= 0;
											}
										}else{
											// Battle has no tab row, so the keys wrap within the
											// page: bit 0 jumps to the same column of the last
											// row, stepping back while past the end, bit 3 to the
											// same column of the first row. Example: 8 per page,
											// start 0, cursor 1, 7 items: 1 + 6 = 7 is past the
											// end, so 5.
											if( ( app.joyCnt & ( (1L<<0) ) ) != 0 ){
												snd_req_sub( app, (int)KEY_DIR_9, 1 );
												app.itemIdx = app.itemIdx + x_cnt - 2;
												while( app.itemIdx >= app.have_item_list_max ) app.itemIdx -= 2;
											}else if( ( app.joyCnt & ( 1L<<3 ) ) != 0  ){
												snd_req_sub( app, (int)KEY_DIR_9, 1 );
												app.itemIdx		= app.itemIdxSta + ( app.itemIdx % 2 );

											}
										}
									}
								}
							}
						}
						// Applies any page slide: on a jump the page start and optional cursor
						// come from menu_flick_jump_idx and menu_flick_jump_csr, which are reset
						// to -1; otherwise the cursor moves by as much as the page start did. The
						// cursor is then clamped to the last entry.
						ret = app.itemIdxSta;
						if( menu_flick_ctrl( app, ref app.itemIdxSta, x_cnt ) != 0 ){
							if( app.menu_flick_jump_idx >= 0 ){
								app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
								if( app.menu_flick_jump_csr >= 0 ){
									app.itemIdx = app.menu_flick_jump_csr;
								}
								app.menu_flick_jump_idx = -1;
								app.menu_flick_jump_csr = -1;
							}else{
								app.itemIdx += app.itemIdxSta - ret;
							}
							if( app.itemIdx >= app.have_item_list_max ) app.itemIdx = app.have_item_list_max - 1;
						}
					}
				}
			}
		}
	}


	/*------------------------------------------------------------
	 ■ー：アイテムメニュー1[表示]
	------------------------------------------------------------*/
	void menu_item_draw( GameLib app )					// アイテムメニュー１[表示]
	{
		int		i, j, k, l, m;

		// Scale percent for the tab touch areas; reused below as the list draw state.
		int		obj_par  = 100;

		// Pattern numbers of the five tab icons, in selGrp order.
		int[]	x_idx	= new int[]{ 61, (int)KEY_SENSOR_INIT, 59, 60, 62 };
		int		new_x, new_y, font_x, font_y, x_cnt = 8;
		int		btnExtend = 0;

		new_x  = 86;
		new_y  = 383;
		font_x = 74;
		font_y = 404;
		l	   = 80;

		// Weapon tab layout: 6 slots per page, matching x_cnt in menu_item_ctrl, with its own
		// positions and btnExtend 9.
		if( app.selGrp == 1 ){
			x_cnt  = 6;
			new_x  = (int)KEY_DIR_25;
			new_y  = 430;
			font_x = 102;
			font_y = 450;
			l	   = 111;
			btnExtend = 9;
		}

		/* タブ */
		if( app.battle_flg )
		{
			// Battle shows only the first tab's icon and registers no tab keys.
			draw_ptn_sub2( app, (int)x_idx[0], 448, 559, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
		}
		else
		{
			for( i=0; i<x_idx.Length; i++ )																//項目表示
			{
				j = 100;
				k = 266;
				m = 19;

				/* 選択中 */
				if( (i == app.selGrp) && (app.sys_save[31] != 0) && (app.selSys == 0) ) {
					// The selected tab blinks only while the tab row has focus and sys_save[31] is
					// set; during a dialog icade_col_par_get_sub is used with diaTim.
					if( app.dialogFlg == 0 ) {
						j = (int)icade_col_par_get();
					}else {
						j = (int)icade_col_par_get_sub(1, app.diaTim);
					}
				}
				draw_ptn_sub2( app, (int)395, k+i*95, m, 100, 100, 0, 100, j, 0, 0, 0, 0, 0, 0 );
			}

			for( i=0; i<x_idx.Length; i++ )
			{
				j = 100;
				k = 266+2;
				m = 20;

				/* 選択中 */
				if( i == app.selGrp ) {

					/* ウインドウ表示 */
					window_draw(app, k+i*95-6, m-6, 80, 80, (int)SYS_KEY_BUTTON_ON, 11, 100);

					/* 文字点滅 */
					if( (app.sys_save[31] != 0) && (app.selSys == 0) ) {
						if( app.dialogFlg == 0 ) {
							j = (int)icade_col_par_get();
						}else {
							j = (int)icade_col_par_get_sub(1, app.diaTim);
						}
					}
				}

				/* 種別アイコン */
				draw_ptn_sub2(app,(int)x_idx[i],k+i*95,m,100,100,0,100,j,0,0,0,0,0,0);

				// タチ用イベントキーセット
				if( ( ( app.mnuFlg & ( (1 << 28) | (1 << 27) | (1 << 20) | (1 << 13) | (1 << 7) ) ) == 0 ) &&
					( app.dialogFlg == 0 ) &&
					( app.menu_pos_spd_x == 0 )
				){
					// Registers tab key 14 + i, read as trigger bits 14..18 by menu_item_ctrl,
					// only with no submenu bit set, no dialog and no slide; obj_par 100 keeps the
					// pattern's size.
					sys_key_req( (14 + i), k+i*95, m, (int)( ( get_ptn_width( app, x_idx[i] ) * obj_par ) / 100 ), (int)( ( get_ptn_height( app, x_idx[i] ) * obj_par ) / 100 ), 1, 2 );	// システムキー押下状態にする
				}
			}

			/* 武器削除 */
			if( (app.selGrp == 1) && ( app.item_dust_flg != 0 )){
				__setColor( app, 0xFFFFFF ); setShadowColor( app, 0 );

				j = KEY_DIR_2;
				obj_par = 0;
				if( ( app.sys_save[31] != 0 ) && ( app.item_dust_flg == 2 ) && ( app.selSys != 0 ) ){
					j |= ( 1 << 14 );
					if( ( app.mnuFlg & ( 1 << 27 ) ) != 0 ){
						j = KEY_DIR_2;
					}
					obj_par = 3;
					__setColor( app, 0xFFFF00 );
				}

				// The discard button's key KEY_DIR_13 is registered only outside the question.
				m = 0;
				if( ( app.mnuFlg & ( 1 << 27 ) ) == 0 ) m = KEY_DIR_13;		//捨て確認時じゃ無い時にキーを押せるようにする

				k = 0;
				// Looks for any marked weapon; with none, the color turns gray.
				for( ; k<app.have_item_list_max; k++){
					if( app.shop_price_list[k] != 0 ){
						break;
					}
				}

				if( k >= app.have_item_list_max ){
					__setColor( app, 0x949494 );
				}

				// The button pattern blinks while it has the cursor (item_dust_flg 2).
				if( app.item_dust_flg == 2 ){
					draw_ptn_sub2( app, 420, 100, 14, 100, 100, 0, 100, icade_col_par_get(), 0, 0, 0, 0, 0, 0 );
				}else{
					draw_ptn_sub2( app, 420, 100, 14, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
				}

				if( m != 0 ){
					sys_key_req( m, 100, 14, get_ptn_width( app, 420 ), get_ptn_height( app, 420 ), 1, 2 );
				}

				// Weapon count box: get_have_wep_num at x 837, a slash at 856,
				// get_now_wep_have_max at 910.
				window_draw( app, (782), 40, (172), 54, (1024), 0, 100 );
				__setColor( app, 0xFFFFFF );
				draw_kazu_str_sub( app, get_now_wep_have_max( app ), 1, (910), 75 - 21, 1, 8, 19 );
				if( japan )
				drawString_sub( app, "／", (856), 75 - 21, 8 );
				else
				drawString_sub( app, "/", (856), 75 - 21, 8 );
				draw_kazu_str_sub( app, get_have_wep_num( app ), 1, (837), 75 - 21, 1, 8, 19 );
			}
		}


		/* ページウインドウ */
		if( app.menu_flick_jump_idx >= 0 ){
			// Page count is the list size over x_cnt rounded up, e.g. 13 weapons at 6 per page
			// make 3 pages. During a flick jump the target page is shown, otherwise the current
			// page offset by the slide.
			page_window_draw( app, 480, 178, (int)KEY_DIR_14, (int)KEY_DIR_22, ( app.have_item_list_max + (int)x_cnt - 1 ) / (int)x_cnt, app.menu_flick_jump_idx / (int)x_cnt, 0, 960 );
		}else{
			page_window_draw( app, 480, 178, (int)KEY_DIR_14, (int)KEY_DIR_22, ( app.have_item_list_max + (int)x_cnt - 1 ) / (int)x_cnt, app.itemIdxSta / (int)x_cnt, app.menu_pos_add_x, 960 );
		}

		//ウインドウ
		window_draw( app, 6, 96, 948, 74, 16, 0, 100 );

		//画面全体に一応　フリックイベント登録
		drag_area_set( 0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0 );

		//文章表示
		k = -1;
		// Picks k, the item whose description is shown, or -1 for none.
		if( ( app.mnuFlg & ( 1 << 27 ) ) == 0 ){	/* 通常 */
			if( app.have_item_list_max > 0 ){
				// Outside the weapon tab an item is described only if its flag is set, using the
				// 660/600 mapping of menu_item_ctrl; in the weapon tab only for 100..199. While
				// the bit 7 selector is open the item in use is shown instead.
				if( ( ( app.selGrp != 1 ) && ( ( ( app.have_item_list[app.itemIdx] < 339 ) && ( app.scr_flg[660 + app.have_item_list[app.itemIdx]] != 0 ) ) ||
												 ( ( app.have_item_list[app.itemIdx] >= 339 ) && ( app.scr_flg[600 + ( app.have_item_list[app.itemIdx] - 339 )] != 0 ) ) ) ) ||
					( ( app.selGrp == 1 ) && ( app.have_item_list[app.itemIdx] >= 100 ) && ( app.have_item_list[app.itemIdx] < 200 ) ) ){
					if( ( app.mnuFlg & ( 1 << 7 ) ) == 0 ){
						k = app.have_item_list[app.itemIdx];
					}else{
						k = app.use_item_num;					/* 実際に使用されているアイテム */
					}
				}
			}else if( app.use_item_num > 0 ){
				k = app.use_item_num;
			}
		}else{						/* 削除中 */
			if( app.have_item_list_max > 0 ){
				k = app.have_item_list[app.itemIdx];
			}
		}

		// Drawn only for k in 0..393 with list focus and no slide. Item k uses entries k * 2 and k
		// * 2 + 1, e.g. item 5 uses 10 and 11, drawn 32 apart.
		if( ( k >= 0 ) && ( k < 394 ) && ( app.selSys != 0 ) && ( app.menu_pos_spd_x == 0 ) ){
			__setColor( app, 0xFFFFFF ); setShadowColor( app, 0 );

			if( app.item_dust_flg == 2 ){	/* 武器の一括捨て */
				if( japan ){
					drawString_sub( app, "選択した武器を捨てます。", (int)( 480 ), 19 + 86, 9 );
				}else{
					drawString_sub( app, "Discards selected weapons.", (int)( 480 ), 19 + 86, 9 );
				}
			}else{
				for( i=0; i<2; i++ ){
					if( japan ){
						drawString_sub( app, get_quest_setumei_chg( app, (string)( item_setumei_tbl[(k*2) + i] ) ), (int)( 480 ), ( 19 + 86 ) + ( i * (int)( 14 + 18 ) ), 9 );
					}else{
						drawString_sub( app, get_quest_setumei_chg( app, (string)( e_item_setumei_tbl[(k*2) + i] ) ), (int)( 480 ), ( 19 + 86 ) + ( i * (int)( 14 + 18 ) ), 9 );
					}
				}
			}
		}

		//アイテムリスト
		obj_par			= 0;
		// List draw state: 2 while a use selector, the warp map or, with sys_save[31] at 0, the
		// discard question is open; 1 while the tab row or discard button has focus; otherwise 0.
		if( ( ( app.mnuFlg & ( 1 << 7 ) ) != 0 ) ||
			( ( ( app.mnuFlg & ( 1 << 20 ) ) != 0 ) ||																			/* ＴＰ */
			( ( app.mnuFlg & ( 1 << 27 ) ) != 0 && ( app.sys_save[31] == 0 ) )												/* 武器アイテム消去(非表示時は選べなくする) */
		) ){
		  obj_par		= 2;
		}else if( ( app.selSys == 0 ) || ( app.item_dust_flg == 2 ) ){	/* 一括捨てモード */
			obj_par		= 1;
		}

		if( japan ){
			item_list_draw2( app, new_x, 215, new_y, font_x, font_y, l, app.have_item_list, item_nam_tbl, app.itemIdxSta, (int)x_cnt,
							 app.have_item_list_max, (int)2, app.itemIdx, (int)obj_par, btnExtend, (int)0, (int)KEY_DIR_5 );
		}else{
			item_list_draw2( app, new_x, 215, new_y, font_x, font_y, l, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, (int)x_cnt,
							 app.have_item_list_max, (int)2, app.itemIdx, (int)obj_par, btnExtend, (int)0, (int)KEY_DIR_5 );
		}

		/* 上下スクロール */
		if( ( app.have_item_list_max > x_cnt ) && ( ( app.mnuFlg & ( (1 << 28) | (1 << 27) | (1 << 7) ) ) == 0 ) && ( app.item_chg_flg == 0 ) && ( app.selSys != 0 ) &&
			( app.item_dust_flg != 2 ) ){
			// Scroll arrows appear only with more than one page, list focus, no submenu and not on
			// the discard button; sysTim / 4 % 4 shifts them 0 to 3 outward.
			draw_ptn_sub2( app, 265, (int)(10-(((app.sysTim/4) % 4))), 288, (int)(100), (int)(100), 0, 70, (int)(100), 0, 0, 0, 0, 0, 0 );
			sys_key_req( (int)KEY_DIR_SC_UP,10,290,(int)KEY_DIR_ANA_ALL,60,1,2 );
			draw_ptn_sub2( app, 266, 900+(((app.sysTim/4) % 4)), 288, (int)(100), (int)(100), 0, 70, (int)(100), 0, 0, 0, 0, 0, 0 );
			sys_key_req( (int)KEY_DIR_SC_DN,895,290,(int)KEY_DIR_ANA_ALL,60,1,2 );
		}

		/* アイテム：移動 */
		if( ( app.mnuFlg & ( 1 << 20 ) ) != 0 )
		{
			// Bit 20 (TP item) draws the world map over the list.
			world_map_show( app );

			if( app.efe_draw_flg != 0 )
			{
				efe_draw( app );
			}
		}
		/* アイテム：捨て */
		else if( ( app.mnuFlg & ( 1 << 27 ) ) != 0 )
		{
			// The discard question dims the whole 960 x 640 screen with the 0x7F000000 fill.
			fillRectRGB(0, 0, 960, 640, 0x7F000000, 0, 1);

			/* 確認中 */
			if( app.genCnt == 0 )
			{
				if( japan ){
					// Yes/no window; selAsk highlights the answer menu_item_ctrl reads.
					sel_window_draw( app, 8, 205, menu_sel_str_tbl[(int)KEY_DIR_10], menu_sel_ans_str_tbl[(int)KEY_DIR_10], 2, app.selAsk, 14, 0 );
				}else{
					sel_window_draw( app, 8, 205, e_menu_sel_str_tbl[(int)KEY_DIR_10], e_menu_sel_ans_str_tbl[(int)KEY_DIR_10], 2, app.selAsk, 14, 0 );
				}
			}
			/* 結果 */
			else
			{
				window_draw( app, 8, 205, (936+8), 230, (1 + (0)), 2, 100 );
				__setColor( app, 0xFFFFFF ); setShadowColor( app, 0 );
				if( japan ){
					drawString_sub( app, "武器を捨てました。", (int)( 480 ), 307, 9 );
				}else{
					drawString_sub( app, "Discarded.", (int)( 480 ), 307, 9 );
				}

				// A bouncing prompt, plus a full-screen key 14 so any tap closes the result
				// through menu_item_ctrl.
				draw_ptn( app , 225 , (910-8),(355+(((app.sysTim/4) % 5))) );
				sys_key_req( 14,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2 );	// システムキー押下状態にする
			}
		}
	}

	/*------------------------------------------------------------
	 ■ー：アイテムメニュー1[終了処理]
	------------------------------------------------------------*/
	void menu_item_ret( GameLib app )					// アイテムメニュー１[終了処理]
	{
		// Cancel outside the question leaves the menu: resets list state, restores the parent
		// selector at selMnu, requests a resource unload and removes this menu. Inside it, cancel
		// closes the question like No, keeping the marks.
		if( ( app.mnuFlg & ( 1 << 27 ) ) == 0 ){
			app.selSys			= 0;
			sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
			app.sftKeyChg2	= 0;
			app.item_dust_flg		= 0;
			GSYS.res_unload_req_flg = 1;
			kill_menu();
		}else{
			app.mnuFlg &= ~( 1 << 27 );
			app.use_item_num = -1;
		}
	}



	/*------------------------------------------------------------
	 ■ー：ワープメニュー１[項目選択]
	------------------------------------------------------------*/
	void menu_item_warp_init( GameLib app, Delegate func_draw )					// ワープメニュー１[項目選択]
	{
		world_map_show_init( app );								//パーツ読込処理

		// genCnt is shared with the discard question and set to 3 here.
		app.genCnt				= 3;							//待機タイミング
		app.genFlg				= 0;							//実行タイミング
		app.selOpt				= 0;							//キー上下フラグ	0:だめ、1:上下、2:左右
		app.not_flip_cnt		= 1;
		app.mnuMax				= 0;

		// The result selects a row of mini_map_town_point, so it must be 0..2.
		int t_idx = get_now_world( app );

		for(int i = 0; i < mini_map_town_point[t_idx].Length; i++){
			for(int j = 0; j < 2; j++){
				// A town is listed when one of its map_bit_tbl bits, passed to sint_bit_get one
				// higher, reads non-zero from scr_hensu at 312; as built by map_bit_tbl_make
				// column 1 is -1, so only column 0 is tested. break keeps each town to one entry.
				if(map_bit_tbl[mini_map_town_point[t_idx][i]][j] >= 0 && sint_bit_get( app, app.scr_hensu, 312, 3, map_bit_tbl[mini_map_town_point[t_idx][i]][j] + 1 ) != 0){
					// shop_item_list gets the town numbers and menu_one_page_data the names, in
					// table order, both counted by mnuMax.
					app.shop_item_list[app.mnuMax] = (short)mini_map_town_point[t_idx][i];
					if(japan) app.menu_one_page_data[app.mnuMax++] = mini_map_str[mini_map_town_point[t_idx][i]];
					else app.menu_one_page_data[app.mnuMax++] = e_mini_map_str[mini_map_town_point[t_idx][i]];
					break;
				}
			}
		}

		// The roll menu gets mnuMax entries, 0 when no town was visited.
		dram_roll_init(0 , 1 ,300 ,262 ,app.shop_item_list,app.menu_one_page_data , null , 300 ,60, app.mnuMax ,5 ,-2,2 );

		// Pushes the warp control and return handlers with the caller's draw routine, so
		// menu_item_draw keeps drawing under bit 20.
		add_menu( menu_item_warp_ctrl , func_draw , menu_item_warp_ret );
	}
}
