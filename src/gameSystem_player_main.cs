/*
 * Runs the player's turn each frame, draws the field's characters and its snow effect, and loads
 * the pattern tables and image sets the field needs. player_main reads the current input and flags
 * and returns early while the player is moving or an after-move event is pending. While the
 * airship is climbing or descending it steps the airship's height instead of reading input.
 * Otherwise it checks the tile reached at the end of a walk for an event, handles the menu and
 * select buttons, and turns the directional keys into a gchr_move call. paint_scr draws the frame
 * through snow_draw, which keeps its camera and five emitters in step with the scroll position
 * saved in app.snow_x and app.snow_y. The char_disp functions split visible characters into three
 * separately drawn groups, and char_font_set loads the image sets picked by the bits of its flag.
 */
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// Set to 1 on every new direction press and counted down on the first frame with no direction,
	/// so the quick save in player_main runs on the second released frame: press (wait 1,
	/// game_q_save_flg 1), release (wait 0), release again (game_save).
	/// </summary>
	long game_q_save_wait;	/* 形跡書き込みのウェイト */

	// "set" 画像のパターン表: 1 パターン 4 個 (x, y, w, h)。個数は次の表の開始番号まで
	// (sys00 0-398, sys01 399-451, sys02 452-456, sys04 487-489, sys05 490-501, sys06 502,
	// sys07 503-505, 雲 525-527 と 528-530)。切り出し位置は失われたので各パターン画像左上 10x10
	// (window_draw の辺の幅 /10)、ウインドウ枠の部品は window_draw の配置の寸法。
	short[] sys00_ptn = ptn_cell_tbl(399, sys00_size_tbl);
	/// <summary>
	/// These tables pass no size table, so every cell is x 0, y 0, 10 by 10; char_font_set
	/// registers them with the start numbers 399, 452, 487, 490, 502, 503 and 525 or 528.
	/// </summary>
	short[] sys01_ptn = ptn_cell_tbl(53, null);
	short[] sys02_ptn = ptn_cell_tbl(5, null);
	short[] sys04_ptn = ptn_cell_tbl(3, null);
	short[] sys05_ptn = ptn_cell_tbl(12, null);
	short[] sys06_ptn = ptn_cell_tbl(1, null);
	short[] sys07_ptn = ptn_cell_tbl(3, null);
	short[] kumo00_ptn = ptn_cell_tbl(3, null);
	short[] kumo01_ptn = ptn_cell_tbl(3, null);
	short[] kumo02_ptn = ptn_cell_tbl(3, null);
	// 寸法の分かる部品 { 番号, 幅, 高さ }: 枠の角 30 (KEY_DIR_16)、辺 10、中央の印 (ht/2-9, KEY_DIR_5)、
	// 下線 209 (幅 603, 高さ 4)、ボタン枠の角 35 (KEY_DIR_21) と辺 4
	static short[,] sys00_size_tbl = {
		{ 183, 30, 30 }, { 184, 10, 30 }, { 185, 30, 30 }, { 186, 30, 10 }, { 187, 30, 10 }, { 188, 30, 30 },
		{ 189, 10, 30 }, { 190, 30, 30 }, { 191, 30, 30 }, { 192, 30, 30 }, { 193, 30, 30 }, { 194, 30, 30 },
		{ 196, 19, 18 }, { 197, 19, 18 }, { 209, 603, 4 }, { 267, 35, 35 }, { 268, 35, 35 }, { 269, 35, 35 },
		{ 270, 35, 35 }, { 271, 4, 35 }, { 272, 35, 4 }, { 273, 4, 35 }, { 274, 35, 4 }, { 316, 30, 30 }, { 317, 30, 30 },
	};

	/// <summary>
	/// Builds n cells of four shorts in x, y, w, h order: x and y keep the array default of 0, w
	/// and h start at 10, then each size_tbl row overwrites the w and h of its own cell. For
	/// example, row { 209, 603, 4 } sets t[838] to 603 and t[839] to 4. Every row's number must be
	/// below n or the write throws; the largest in sys00_size_tbl is 317, below 399. sys00_size_tbl
	/// is static, so it is already filled when the instance field initializer passes it in.
	/// </summary>
	static short[] ptn_cell_tbl(int n, short[,] size_tbl)
	{
		short[] t = new short[n * 4];
		for (int i = 0; i < n; i++) {
			t[i * 4 + 2] = 10;
			t[i * 4 + 3] = 10;
		}
		// The null test sits in the loop condition, so a null table leaves every cell at 10 by 10.
		for (int i = 0; size_tbl != null && i < size_tbl.GetLength(0); i++) {
			t[size_tbl[i, 0] * 4 + 2] = size_tbl[i, 1];
			t[size_tbl[i, 0] * 4 + 3] = size_tbl[i, 2];
		}
		return t;
	}
	/* 乗り物の着地・乗船できる当たり値の上限 (599 は制限無し、atrWlk と同じ) */
	short[][] map_hit_tbl = { new short[]{ 599 } };
	/// <summary>
	/// player_main reads map_hit_tbl[map_png_tbl[0][0]][0]; with 0 here that resolves to the single
	/// limit 599.
	/// </summary>
	sbyte[][] map_png_tbl = { new sbyte[]{ 0 } };	/* map_hit_tbl の行 */
	/* マップ 3 以降 (scr_hensu[299]-3) の雪エリア: 99 全体、負は無し、他はエリア番号 */
	sbyte[][] snow_map_tbl = fill_rows(MAP_NUM_MAX - 3, new sbyte[]{ -1 });
	/* 雪エミッタ 5 個の初期位置 (100 px が 1.0) */
	Vector3[] snow_efe_default_pos = { new Vector3(-8.8f, 0f, 0f), new Vector3(-6.4f, 0f, 0f), new Vector3(-4.0f, 0f, 0f), new Vector3(-1.6f, 0f, 0f), new Vector3(0.8f, 0f, 0f) };

	void player_main( GameLib app ){
		bool eve_go;
		int now_x, now_y;
		int key_wk, key;

		int i, p1, p2, p3, p4, p5, p6;
		byte plMov;
		int moveto_num = -1;
		int muki;
		// Set before any early return, so it is set on every call whatever branch exits.
		app.map_rewrite_flg = 1;

		//プレイヤー移動中の処理
		plMov = 0;
		if( move_play_chk(app,app.plyIdx) ){	//プレイヤーが移動中なら処理を抜ける
			return;
		}
		// With an after-move event queued and only one character moving, the turn is skipped while
		// a message waits in state 3 or the next move is pending.
		if( app.move_aft_eve != -1 && app.move_chr_cnt == 1 ){
			if( app.scr_msg_wait == 3 || app.mov_next_flg ){
				return;
			}
		}

		//プレイヤーが飛空艇に搭乗している
		if( app.ply_atr_now_eve_set_flg ){
			// Records, on request only, the event character under the player (search mode 4); the
			// walk-end check later compares against it so the event under the player does not
			// start again.
			app.ply_atr_now_eve = chr_idx_search( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4 );
			app.ply_atr_now_eve_set_flg = false;
		}
		// A nonzero step means the airship is climbing (positive, 4 at two places below) or
		// descending (-4 on select); every frame in this state ends at the return below, so no
		// input is read.
		if( app.air_ship_addy != 0 ){
			app.air_ship_ofy += app.air_ship_addy;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			if( app.air_ship_ofy <= 0 ){
				// Landing is allowed (p2 = 1) only when no character stands on the tile and the
				// tile's hit value is at least KEY_DIR_SC_UP, below the 599 limit, and outside
				// KEY_DIR_23 to KEY_DIR_24; any other tile makes the airship climb back at step 4.
				p1 = chr_idx_search( app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0 );
				p2 = 0;
				if( p1 < 0 ){
					muki = hit_chk2(app,app.gchr_x[app.plyIdx],
							 app.gchr_y[app.plyIdx], 0, 0 );
					if( muki < map_hit_tbl[map_png_tbl[0][0]][0] && muki >= KEY_DIR_SC_UP ){
						if( muki < KEY_DIR_23 || muki > KEY_DIR_24 ){
							p2 = 1;
						}
					}
				}
				if( p2 == 0 ){ //着陸しない場合は少し降りる
					app.air_ship_ofy = 0;
					app.air_ship_addy = 4;
				}else{ //着陸
					app.air_ship_addy = 0;
					app.air_ship_ofy = 0;
					// Landing runs script KEY_DIR_15 and copies the player position into character
					// slot 2 first, then into scr_hensu[243] and [244] through the chained
					// assignment.
					app.scr_hensu[3]=KEY_DIR_15;	//着陸の座標
					app.scr_hensu[0]=1;
					app.scr_hensu[243]=app.gchr_x[2]=app.gchr_x[app.plyIdx];
					app.scr_hensu[244]=app.gchr_y[2]=app.gchr_y[app.plyIdx];
					bgm_req(app,1);
				}
			}else if( app.air_ship_ofy >= KEY_DIR_4 ){ //離陸
				// Climbing stops at KEY_DIR_4, clamping any overshoot.
				app.air_ship_ofy = KEY_DIR_4;
				app.air_ship_addy = 0;
			}
			return;
		}else{ //通常移動
			if( (app.gchr_flg[app.plyIdx] & 0xc00)==0 ){ //すすむ可能か
				app.sftKeyChg = KEY_DIR_2;
				app.sftKeyChg2 = 0;
				if( app.scr_flg[138]!=0 ){
					app.sftKeyChg2=5;
				}
			}
		}
        //プレイヤーが何かしている事
        if ( gchr_think(app,app.plyIdx,1)==0 ){
			// Maps 0 to 2 (scr_hensu[299] at most 2) keep the player's position in scr_hensu[251]
			// and [252] every idle frame.
			if( app.scr_hensu[299] <= 2 ){
				app.scr_hensu[251]=app.gchr_x[app.plyIdx];
				app.scr_hensu[252]=app.gchr_y[app.plyIdx];
			}
			app.gchr_flg[app.plyIdx] &= ~0x80;
			app.scr_flg[10] = 0;
			//初期化会話
			if( app.iniMesFlg!=0 ){
				// An opening talk runs script 4 when the flag is 1 and script KEY_DIR_8 after
				// eve_msg_go_chk for other nonzero values; the flag is cleared and the turn ends,
				// so it runs once.
				if( app.iniMesFlg==1 ){
					app.scr_hensu[3]=4;
				}else{
					app.scr_hensu[3]=KEY_DIR_8;
					eve_msg_go_chk(app);
				}
				app.scr_hensu[0]=1;
				app.iniMesFlg = 0;
				return;
			}
			if( app.quick_save_flg != 0 ){
				app.quick_save_flg = 0;
				app.quick_save_cansel = 0;
			}
			// Runs once per finished step: bit 4 of player_walk_end_flg is needed, and the whole
			// flag is cleared below.
			if( app.pshChr == -1 && (app.player_walk_end_flg & 4)!=0 ){//移動終了直後なら定位置起動チェックする
				// worpWalk counts forced steps; the tile check is skipped until it reaches 0, and
				// reaching 0 requests a quick save (quick_save_flg 1). With worpWalk 2 the first
				// step only lowers it to 1; the second sets the flag and checks the tile.
				if( app.worpWalk!=0 ){
					app.worpWalk--;
					if( app.worpWalk == 0 ){
						app.quick_save_flg = 1;
					}
				}
				app.player_walk_end_flg = 0;
				if( app.gchr_hp[app.plyIdx] <= 0 ) return;
				moveto_num = -1;
				if( app.worpWalk == 0 ){
					//モノがあるか調べる
					moveto_num = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 0 );
					if( moveto_num != -1 ){
						// Characters of type 11 count only when scr_flg[37] is 2, and every other
						// type only when it is not.
						if( app.scr_flg[37]!=2 && app.gchr_char_type[moveto_num]==11 ){
							moveto_num = -1;
						}else if( app.scr_flg[37]==2 && app.gchr_char_type[moveto_num]!=11 ){
							moveto_num = -1;
						}
					}
				}
				//起動するモノがある
				if( moveto_num != -1 ){
					app.scr_hensu[11] = (short)app.plyIdx;
					// The event under the player is skipped so standing on it does not restart it;
					// scr_flg[KEY_DIR_20] becomes 1 when both face the same way.
					if( app.ply_atr_now_eve != moveto_num
							&&  Scr_event_go_chk( app, (short)moveto_num ) ){
						app.scr_flg[KEY_DIR_20]=0;
						if( app.gchr_muki[app.plyIdx]==app.gchr_muki[moveto_num] ){
							app.scr_flg[KEY_DIR_20]=1;
						}
						if( app.quick_save_flg != 0 ){
							// An event started on the tile where a forced walk ended raises the
							// quick save request from 1 to 2.
							app.quick_save_flg = 2;
						}
						app.mini_map_wait = 0;
						app.ply_atr_now_eve = moveto_num;
						app.jidou_muki = -1;
					}else{
						// A type 9 character keeps moveto_num set even when its event does not
						// start, so the input and movement below are skipped this frame; other
						// types clear it.
						if( app.gchr_char_type[moveto_num] != 9 ){
							if( app.ply_atr_now_eve != moveto_num ){
								app.ply_atr_now_eve = -1;
							}
							moveto_num = -1;
						}
					}
					app.worp_snd_flg = 0;
				}else{
					// Leaving every event tile clears the remembered event, so stepping back on it
					// can trigger it again.
					app.ply_atr_now_eve = -1;
					plMov = 0;
				}
			}
			if( moveto_num==-1 ){
				//キャラの武器振り切り中は移動不可
				if( app.efe_draw_flg == 0 || (app.efe_draw_flg&0x80)!=0 ){
					// && binds tighter than ||, so this reads think_cnt == 0 or (tnk_act_chk and
					// pshChr == -1); tnk_act_chk, which lowers gchr_act_cnt, is only called when
					// think_cnt is nonzero.
					if( app.gchr_think_cnt[app.plyIdx] == 0 ||
						tnk_act_chk( app, app.plyIdx ) &&	//先制攻撃してたら止まる
						app.pshChr == -1 ){
						app.genFlg = (sbyte)1;
						//メニュー画面呼び出し
						if ( plMov==0 && app.worpWalk == 0 ){
							// genFlg is cleared here and set again only by the last branch below,
							// so opening the menu or pressing select blocks movement this frame;
							// during a forced walk this block is skipped and genFlg stays 1.
							app.delFlg = app.genFlg = 0;
							// The menu opens only on a fresh SOFT1 press with movKey 0, resetting
							// the menu's selection and display state.
							if( app.movKey == 0 && (app.joyTrg & _KEY_DIR_SOFT1 )!=0L ){
								snd_req_sub(app,24,1);
								app.mnuFlg = KEY_DIR_18;	//メニューを開く
								app.sftKeyChg = 3;
								app.sftKeyChg2 = 0;
								app.scr_hensu[7] = 1;		//メニュー目を開く
								app.selMnu = 0;
								draw_2d_req_init(app);
								syuukaku_time_err_chk(app);
								//初期カーソル設定
								sel_ctrl_sub_init( app,2,app.selMnu,10,5,1 );
								app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];	//暗闇の杖用
								app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
								app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
								app.cur_col = 0;
								app.show_stat_sel = 0;
								app.show_chr = 0;
								app.show_skill_flg = 0;
								app.show_chr_sel = 0;
								app.sub_menu_flg = 0;
								app.item_chg_flg = 0;
								app.player_max = (sbyte)player_num_get( app );
								app.map_name_pha = 0;
								app.show_item_sel = 0;
								app.show_quest_sel = 0;
								app.menu_act_time = -10;
							}else if( app.movKey == 0 &&
								((app.joyTrg & _KEY_DIR_SELECT)!=0L || app.magTrg!=0 || app.mag_atk_cnt!=0) ){
								// key_wk stays -1 when the frame came from magTrg or mag_atk_cnt
								// rather than the select press.
								key_wk = -1;
								if( (app.joyTrg & _KEY_DIR_SELECT)!=0L ){
									key_wk = talk_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
													app.gchr_muki[app.plyIdx], 1 );
								}
								app.mini_map_wait = 0;
								eve_go = false;
								if( app.scr_flg[37]==0 && key_wk!=-1 && app.gchr_char_type[key_wk]==8 ){
									eve_go = Scr_event_go_chk( app, (short)key_wk );
									if( eve_go && (app.gchr_flg[key_wk]&0xc0)==0 &&
										app.gchr_image_num[key_wk] >= 0 && app.gchr_image_num[key_wk] <= 60 ){
										// Turns the event character to face the player: with the
										// player facing 1, (1 + 2) & 3 gives 3. This applies only
										// when bits 0xc0 are clear and the image number is 0 to
										// 60.
										app.gchr_muki[key_wk] = (sbyte)((app.gchr_muki[app.plyIdx]+2)&3);
									}
									if( (app.gchr_flg[key_wk]&0x20000000)==0 ){
										snd_req_sub(app,24,1);
									}
								}else if( app.scr_hensu[299] <= 2 ){
									if( app.scr_flg[37]==0 ){
										p1 = 0;
										// Probes in mode 3 at the player's cell, then again 60 px
										// to the left if nothing is found; the x >= 60 guard keeps
										// that position from going negative.
										key_wk = talk_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
												app.gchr_muki[app.plyIdx],3 );
										if( key_wk < 0 && app.gchr_x[app.plyIdx]>=60 ){
											key_wk = talk_chk( app, (short)(app.gchr_x[app.plyIdx]-60), app.gchr_y[app.plyIdx],
												app.gchr_muki[app.plyIdx],3 );
											p1 = 1;
										}
										// Result 2 with scr_flg[58] set runs script KEY_DIR_14 and
										// starts a climb from height 0.
										if( key_wk == 2 && app.scr_flg[58]!=0 ){
											app.scr_hensu[3]=KEY_DIR_14;
											app.scr_hensu[0]=1;
											app.air_ship_ofy = 0;
											app.air_ship_addy = 4;
										}
									}else if( app.scr_flg[37]==1 ){
										// With scr_flg[37] at 1 the cell 60 px ahead in the facing
										// direction is tested. If its hit value is below 599 and
										// it holds no character or only a type 11 one, script
										// KEY_DIR_13 runs and the current position goes to slot 1
										// and scr_hensu[253] and [254].
										now_x = muki_pos_get(app,0,app.gchr_x[app.plyIdx],app.gchr_muki[app.plyIdx],60);
										now_y = muki_pos_get(app,1,app.gchr_y[app.plyIdx],app.gchr_muki[app.plyIdx],60);
										p1 = hit_chk2(app,(short)now_x,(short)now_y,0,0);
										if( p1 < map_hit_tbl[0][0] ){
											p1 = chr_idx_search( app, app.plyIdx, (short)now_x, (short)now_y, 1 );
											if( p1 < 0 || app.gchr_char_type[p1]==11 ){ //プレイヤー以外
												app.scr_hensu[3]=KEY_DIR_13;
												app.scr_hensu[0]=1;
												app.scr_hensu[253]=app.gchr_x[1]=app.gchr_x[app.plyIdx];
												app.scr_hensu[254]=app.gchr_y[1]=app.gchr_y[app.plyIdx];
											}
										}
									}else if( app.scr_flg[37]==2 ){
										// A negative step starts the descent that the airship
										// block at the top handles on later frames.
										app.air_ship_addy = -4;
									}
								}
							}else
							if( ( app.gchr_flg[app.plyIdx] & 0x000c00 )==0 ){ //すすむ可能か
								app.genFlg = (sbyte)1;
								// q_save_flg is set by chara_worp; the save runs once at the
								// current position and facing.
								if( app.q_save_flg ){
									q_save(app,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],app.gchr_muki[app.plyIdx]);
									app.q_save_flg = false;
								}
							}
						}
						if( app.genFlg == 1 ){
							app.gchr_think_cnt[app.plyIdx] = 0;	//すすむらイベント無効になってるかもしれないので初期化
							muki = -1;
							// p4 is passed to gchr_move and changed below: doubled on release, set
							// to 60 / cel_move_cnt * 2 by sys_save[24], halved by scr_flg[17], and
							// always set to that doubled value in airship mode. With cel_move_cnt
							// 10 it starts at 6.
							p4 = 60 / cel_move_cnt;
							if( app.scr_hensu[299] <= 2 ){
								p4 = 6;
							}
							if( app.worpWalk!=0 ){
								muki = app.gchr_muki[app.plyIdx];
							}else if( plMov==0 && app.movKey==0 ){
								//十字キー移動
								key = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
								if( (key&DEF_KEY_MOVE)==0L && (app.joy&DEF_KEY_MOVE)!=0L &&
									(app.mov_joy_old&DEF_KEY_MOVE)==(app.joy&DEF_KEY_MOVE) ){
									muki = app.mov_vec;
								}else{
									key_wk = (int)((app.mov_joy_old & app.joy | key) & DEF_KEY_MOVE);
									// New presses are tested in the order 128, 64, 1, 8, giving
									// directions 2, 0, 1, 3; the fallback on held keys below uses
									// the same order.
									if( (key&128L)!=0L ){
										muki = 2;
									}else if( (key&64L)!=0L ){
										muki = 0;
									}else if( (key&1L)!=0L ){
										muki = 1;
									}else if( (key&8L)!=0L ){
										muki = 3;
									}
									// Reached with no new press, for example after a release;
									// counts the quick save wait down and saves only outside
									// scr_hensu[261] mode.
									if( muki == -1 ){
										//離す
										if( game_q_save_wait > 0L ){
											game_q_save_wait--;
										}else{
											if( game_q_save_flg > 0L ){
												if( app.scr_hensu[261]==0 ){		//記憶のカケラ時クイック禁止
													game_q_save_flg = 0L;
													game_save(app,now_get_game_time(app),3);
												}
											}
										}
									}else{
										game_q_save_flg++;
										game_q_save_wait = 1L;
									}
								}
								if( muki == -1 ){
									if( (app.joy&128L)!=0L ){
										muki = 2;
									}else if( (app.joy&64L)!=0L ){
										muki = 0;
									}else if( (app.joy&1L)!=0L ){
										muki = 1;
									}else if( (app.joy&8L)!=0L ){
										muki = 3;
									}
								}
								// Saved for next frame's edge test, which finds new presses.
								app.mov_joy_old = (int)app.joy;
								app.mov_vec = (sbyte)muki;
							}
							if( muki >= 0 ){
								// movKey 1 blocks the menu, select and key reading above until the
								// keys are released, when the player continues in the current
								// facing with p4 doubled.
								if( app.scr_flg[16]!=0 ){
									app.movKey=1;
								}
							}else{
								if( app.movKey==1 || plMov!=0 ){
									//十字キーを離したので解除する
									app.gchr_flg[app.plyIdx] |= 0xc0;
									muki = app.gchr_muki[app.plyIdx];
									p4 *= 2;
								}
							}
							//十字キー対応
							if( muki >= 0 ){
								app.debComIdx = 0;
								// p3 is one cell, 60 px.
								p3=60;
								if( (app.sys_save[24] & 15)!=0 ){
									p4 = 60 / cel_move_cnt * 2;
								}
								app.mini_map_wait=8;
								// Without a magic attack the move is a normal step that records
								// the old position and marks a walk in progress; otherwise
								// direction bit 0x10 is added.
								if( app.mag_atk_cnt == 0 ){
									if( app.scr_flg[17]!=0 ){
										p4 /= 2;
									}
									app.player_walk_end_flg = 1;
									app.ply_old_x = app.gchr_x[app.plyIdx];
									app.ply_old_y = app.gchr_y[app.plyIdx];
									//飛行艇に乗っている場合
									if( app.scr_flg[37] != 0 ){
										p4 = 60 / cel_move_cnt * 2;
										if( (app.sys_save[24] & 15)!=0 ){
											p4 = 60 / cel_move_cnt * 2;
										}
										p3 = 60;
									}
									now_x = app.gchr_object_x[app.plyIdx];
									now_y = app.gchr_object_y[app.plyIdx];
									key = app.gchr_muki[app.plyIdx];
									gchr_move(app,app.plyIdx,(sbyte)muki,(short)p3,0,p4,1);
									p2 = 0;
									if( p2 == 0 ){
										// p2 is set to 0 just above, so scr_hensu[242] always
										// receives the facing left by gchr_move.
										app.scr_hensu[242] = app.gchr_muki[app.plyIdx];
									}
								}else{
									// Directions 4 and 7 fold to 0 and 5 and 6 to 2 before the
									// attack move.
									if( muki > 3 ){
										if( muki == 4 || muki == 7 ){
											muki = 0;
										}else{
											muki = 2;
										}
									}
									gchr_move(app,app.plyIdx,(sbyte)(muki|0x10),(short)p3,0,p4,1);
								}
							}
						}
					}
				}
			}
			// Cleared at the end of every idle turn that reaches here, so one trigger is used
			// once.
			app.magTrg = 0;
		}
	}

	/// <summary>
	/// Lowers gchr_act_cnt by one on each call, then returns false for a character with bit 0x4000
	/// and hp 0. It returns true when bit 0x2000 is set, or when the counter is 0 and Scr_lock_chk
	/// is false; a counter of 1 becomes 0 and gives true if no lock.
	/// </summary>
	bool tnk_act_chk( GameLib app, int num ){
		bool fRet = false;
		if( app.gchr_act_cnt[num]!=0 ){
			app.gchr_act_cnt[num]--;
		}
		if( (app.gchr_flg[num] & 0x4000)!=0
			&& app.gchr_hp[num]==0 ){ //倒れたやつは該当しない
			return fRet;
		}
		//先制攻撃してたら止まる
		if( (app.gchr_flg[num]&0x2000)!=0 ||
			( app.gchr_act_cnt[num]==0 && !Scr_lock_chk(app) ) ){
			fRet = true;
		}
		return fRet;
	}

	/// <summary>
	/// map_num is the map number minus 3. A first entry of 99 snows on the whole map and a negative
	/// one nowhere. Otherwise the player's area from map_stop_area_chk2 must match one entry. It
	/// returns 1 or 0.
	/// </summary>
	int snow_map_chk( GameLib app, int map_num ){
		int i;
		int ret = 0;
		int now_area;
		int dof = 9999;
		if( snow_map_tbl[map_num][0] == 99 ){
			ret = 1;
		}else if( snow_map_tbl[map_num][0] >= 0 ){
			now_area = map_stop_area_chk2( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx] );
			for( i = 0; i < snow_map_tbl[map_num].Length; i++ ){
				if( snow_map_tbl[map_num][i] == now_area ){
					ret = 1;
					break;
				}
			}
		}
		return ret;
	}

	void snow_dat_reset( GameLib app ){
		// -9999 marks no previous scroll, so the first snow_draw frame applies no shift;
		// view_mov_y restarts at 320, inside the 0 to 639 band snow_draw keeps. snow_obj must hold
		// five objects.
		app.view_mov_y = 320;
		app.map_jamp_flg = false;
		app.map_loop_worp_flg = false;
		app.snow_x = app.snow_y = -9999;
		app.snow_cam_pos = new Vector3( -4.0f, -3.98f, -26.3f );
		for( int i = 0; i < 5; i++ ){
			app.snow_obj[i].transform.position = snow_efe_default_pos[i];
		}
	}

	void snow_draw( GameLib app ){
		int p1,p2;
		bool flg = false;
		float mov_x=0,mov_y=0;
		// Snow draws only in phase KEY_DIR_SC_DN with the menu bit clear, when the map's scr_flg
		// switch is 0 and the player is in a snow area: snow_area_chk on maps below 3,
		// snow_map_chk from map 3.
		if( app.gamPha == KEY_DIR_SC_DN && (app.mnuFlg & KEY_DIR_18) == 0 ){
			if( app.scr_flg[snow_chk_flg[app.scr_hensu[299]]]==0 &&
				( (app.scr_hensu[299]<3 &&
					snow_area_chk(app,app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx])!=0) ||
				(app.scr_hensu[299]>=3 && snow_map_chk(app,app.scr_hensu[299]-3)!=0) ) ){ //エフェクトをだす条件
				if( !app.map_loop_worp_flg ){ //画面を飛ばない
					if( !app.map_jamp_flg ){ //画面をジャンプしていない
						// The scroll change becomes world units at 100 px per 1.0: snow_x 500 and
						// scr_x 460 give mov_x 0.4, moving the camera and each emitter 0.4 left.
						// Values -9999 and -1 are skipped.
						if( app.snow_x != app.scr_x && app.scr_x != -9999 && app.scr_x != -1 && app.snow_x != -9999 ){
							mov_x = (app.snow_x - app.scr_x) / 100.00f;
						}
						if( app.snow_y != app.scr_y && app.scr_y != -9999 && app.scr_y != -1 && app.snow_y != -9999 ){
							mov_y = (app.snow_y - app.scr_y) / 100.00f;
							app.view_mov_y += app.snow_y - app.scr_y;
						}
					}
					// After a screen jump the shift is skipped for exactly one frame.
					app.map_jamp_flg = false;
				}else{ //画面を飛んだ
					// A loop warp moves by the player's speed instead, negative when facing 3 or
					// 0, along x for facings 2 and 0 and along y otherwise.
					p1 = chr_mov_spd_get( app );
					if( app.gchr_muki[app.plyIdx]==3 || app.gchr_muki[app.plyIdx]==0 ){
						p1 *= (-1);
					}
					if( app.gchr_muki[app.plyIdx]==2 || app.gchr_muki[app.plyIdx]==0 ){
						mov_x = p1 / 100.00f;
					}else{
						mov_y = p1 / 100.00f;
						app.view_mov_y += p1;
					}
					app.map_loop_worp_flg = false;
				}
				app.snow_cam_pos.x -= mov_x;
				app.snow_cam_pos.y += mov_y;
				draw3d_start(0,0,960,640);
				draw3d_camera2(app.snow_cam_pos,new Quaternion(0,0,0,0),new Vector3(0,1,0),20.0f);
				//●efe_cameraから参照
				p2 = 0;
				// Keeps view_mov_y in 0 to 639: 650 wraps to 10 and moves each emitter up 6.4
				// units, one 640 px screen.
				if( app.view_mov_y >= 640 ){
					p2 = 1;
				}else if( app.view_mov_y < 0 ){
					p2 = -1;
				}
				if( p2 != 0 ){
					//引き方が甘いので直す
					app.view_mov_y -= p2 * 640;
				}
				for( p1 = 0; p1 < 5; p1++ ){
					// Emission is off while an emitter is moved and back on after, and each
					// emitter adds one to g3d_req_cnt.
					app.snow_obj[p1].GetComponent<ParticleEmitter>().emit = false;
					Vector3 wk3 = app.snow_obj[p1].transform.position;
					wk3.x -= mov_x;
					if( p2 != 0 ){
						wk3.y += (6.4f*p2);
					}
					app.snow_obj[p1].transform.position = wk3;
					app.snow_obj[p1].GetComponent<ParticleEmitter>().emit = true;
					app.snow_obj[p1].layer = this.cam_layer;
					g3d_req_cnt++;
				}
				flg = true;

				draw3d_end();
				// Only valid scroll values are kept as the next frame's base.
				if( app.scr_x != -9999 && app.scr_x != -1 ){
					app.snow_x = app.scr_x;
				}
				if( app.scr_y != -9999 && app.scr_y != -1 ){
					app.snow_y = app.scr_y;
				}
			}else{//エフェクトがない
				// flg stays false here, so the block below then sets these layers to KEY_DIR_16.
				for( p1 = 0; p1 < 5; p1++ ){
					app.snow_obj[p1].layer = (int)KEY_DIR_6;
				}	
			}
		}
		if( !flg ){//エフェクト初期化
			for( p1 = 0; p1 < 5; p1++ ){
				app.snow_obj[p1].layer = (int)KEY_DIR_16;
			}	
		}
	}

	
	void paint_scr( GameLib app ){
		int p1;
		int[] tbl = {1,0};
		// With no event characters the whole 960 by 640 screen is filled, white when scr_flg[101]
		// is 2, else black.
		if( app.eveChrCnt==0 ){
			if( app.scr_flg[101]==2 ){
				__setColor(app,0xffffff);
			}else{
				__setColor(app,0);
			}
			_fillRect(0,0,960,640);
			return;
		}
		gctrl_v2_ctrl_draw( app );
		snow_draw(app);
		if( msg_game_ctrl(app)!=0 ){
			if( app.mnuFlg!=0 ){
				// The draw order is effects then panel, swapped while a menu is open.
				tbl[0] = 0;
				tbl[1] = 1;
			}
			for( p1 = 0; p1 < 2; p1++ ){
				if( tbl[p1]==0 ){
					//パネル・カーソル
					cock_disp( app );
					continue;
				}
				efe_control();
				shared_data.draw_3d_flg = 0;
				draw_req_effect(0,500);
				draw_req_effect(3,500);
				shared_data.draw_counter = 0;
			}
		}else{
			//パネル・カーソル
			cock_disp( app );
		}
	}

	void char_disp( GameLib app ){
		// Up to 180 characters fit in the sorted list; each visible one is either drawn at once or
		// listed, walking indices from the last down.
		short[] talkNo = new short[180];
		int j=0,i;
		int o,p,q;
		for( i = (app.eveChrCnt - 1);i>= 0;i--){
			if( gchr_chk_life(app,i) && chk_scr_area(app,i,
				(int)app.gchr_x[i],(int)app.gchr_y[i],0) &&
				app.gchr_image_num[i]!=90 &&
				app.gchr_char_type[i]!=KEY_DIR_1 ){ //小黒・ダミーイベント以外
				if(i!=app.plyIdx || app.scr_flg[37]!=2){	//プレイヤーが飛行艇
					// Listed are characters 60 to 119 px wide not of types 2, KEY_DIR_SC_UP, 11 or
					// 14; image 90, type KEY_DIR_1 and the airship player are left to the two
					// functions below.
					if( app.gchr_atr_size_x[i] / 60 == 1
						&& app.gchr_char_type[i]!=2
						&& app.gchr_char_type[i]!=KEY_DIR_SC_UP
						&& app.gchr_char_type[i]!=11
						&& app.gchr_char_type[i]!=14 ){
						talkNo[j++] = (short)i;
					}else{
						gchr_disp( app, i );
					}
				}
			}
		}
		//Y軸を比較し魔方陣などを先に並べる
		for( o = 0; o < ( j - 1 ); o++ ){
			// Bubble sort by ascending y, swapping only on strictly smaller y, so equal y keep
			// their order: y 300, 120, 200 become 120, 200, 300.
			for( p = ( j - 1 ); p > o; p-- ){
				//p番目配列の座標などを取得
				int n = app.gchr_y[talkNo[p]];
				//p-1番目配列の座標などを取得
				int m = app.gchr_y[talkNo[p - 1]];
				//新しく定義した変数同士で比較をして
				//2に合わせて魔方陣を優先的に並び変えないようにする
				if(n < m ||	app.gchr_image_num[talkNo[p-1]]==90 ){
					q = talkNo[p];
					talkNo[p] = talkNo[p-1];
					talkNo[p-1] = (short)q;				
				}
			}
		}
		for( o = 0; o < j; o++ ){
			gchr_disp( app, talkNo[o] );
		}
		
	}
	/// <summary>
	/// Draws only image 90 characters and the player in airship mode 2, with the same life and
	/// screen tests.
	/// </summary>
	void char_disp_sub( GameLib app ){
		int j=0,i;
		for( i = (app.eveChrCnt - 1);i>= 0;i--){
			if(	app.gchr_image_num[i]==90 ||
				(i==app.plyIdx && app.scr_flg[37]==2)){	//プレイヤーが飛行艇
				if( gchr_chk_life(app,i) && chk_scr_area(app,i,
					(int)app.gchr_x[i],(int)app.gchr_y[i],0) ){
					gchr_disp( app, i );
				}
			}
		}
	}
	/// <summary>
	/// Draws only characters of type KEY_DIR_1.
	/// </summary>
	void char_disp_sub2( GameLib app ){ //小黒
		int j=0,i;
		for( i = (app.eveChrCnt - 1);i>= 0;i--){
			if( app.gchr_char_type[i]==KEY_DIR_1 &&
				gchr_chk_life(app,i) && chk_scr_area(app,i,
				(int)app.gchr_x[i],(int)app.gchr_y[i],0) ){
				gchr_disp( app, i );
			}
		}
	}
	void chara_worp(GameLib app, short chipx, short chipy, sbyte muki){ //　定位置起動
		if( app.scr_hensu[261]==0 ){		//記憶のカケラ時クイック禁止
			app.q_save_flg = true;
		}
		// While efe_wait_pha is 1 only the target is stored, the latest call replacing earlier
		// ones, and the move waits.
		if( app.efe_wait_pha == 1 ){//連続修正
			app.efe_wait_worp_x = chipx;
			app.efe_wait_worp_y = chipy;
			app.efe_wait_worp_muki = muki;
			return;
		}
		gctrl_chara_worp(app,app.plyIdx,chipx,chipy,muki);
		ply_next_pos_init( app );
		app.scr_flg[KEY_DIR_14] = KEY_DIR_2;

	}
	//パーティクル用引継ぎ
	void worp_pos_para_set( GameLib app ){
		// makParCnt tells readers that three entries of makParDat are filled.
		app.makParCnt = 3;
		app.makParDat[0] = app.gchr_make_x[app.plyIdx];
		app.makParDat[1] = app.gchr_make_y[app.plyIdx];
		app.makParDat[2] = app.gchr_make_muki[app.plyIdx];
	}
	/// <summary>
	/// True when the character's box overlaps one of the scr_hensu[290] + 1 screen rectangles
	/// widened by ofs + 60 px, or the main scroll area when scr_flg[KEY_DIR_SC_DN] is set. With sx
	/// 0, w 960 and ofs 0, x counts when x + width &gt; -60 and x &lt; 1020.
	/// </summary>
	bool chk_scr_area(GameLib app, int num, int x,int y, int ofs ){
		int width,height;
		int sx,sy,w,h, i;
		width = app.gchr_atr_size_x[num];
		height = app.gchr_atr_size_y[num];
		// A box without a width counts as 60 by 60.
		if( width <= 0 ){
			width = height = 60;
		}

		for( i = 0; i <= app.scr_hensu[290]; i++ ){
			sx = app.v2_scr_x[i];
			sy = app.v2_scr_y[i];
			w = app.v2_scr_put_dot_size_x[i];
			h = app.v2_scr_put_dot_size_y[i];
			// Under zoom each rectangle grows by screen_width wide and 640 high, then is clamped
			// to the scroll limits.
			if( layer_zoom[1] != 1.0f || zoom_normal_flg != 0 ){ //通常&
				sx = app.v2_scr_x[i] - screen_width / 2;
				sy = app.v2_scr_y[i] - 380;
				w = app.v2_scr_put_dot_size_x[i] + screen_width;
				h = app.v2_scr_put_dot_size_y[i] + 640;
				if( sx < app.scr_min_x ) sx = app.scr_min_x;
				if( sy < app.scr_min_y ) sy = app.scr_min_y;
				if( sx+w > app.scr_max_x ) w = app.scr_max_x - sx;
				if( sy+h > app.scr_max_y ) h = app.scr_max_y - sy;
			}
			if( x + width > sx - ofs - 60 && x < sx + ofs + w + 60 &&
				y + height > sy - ofs - 60 && y < sy + ofs + h + 60 ){
				return true;
			}
		}

		if( app.scr_flg[KEY_DIR_SC_DN] != 0 &&
			x + width > app.scr_x - ofs - 60 &&
			x < app.view_x + ofs + app.scr_put_dot_size_x + 60 &&
			y + height > app.scr_y - ofs - 60 &&
			y < app.scr_y + ofs + app.scr_put_dot_size_y + 60 ){
			return true;
		}
		return false;
	}
	//種別に従いボーナス加算
	void bonus_status_up( GameLib app, int up_no, int idx ){
		// up_no 0 to 5 choose the stat_add_set arguments; 3 and 5 pass 2 as the fourth argument,
		// and other values add nothing.
		switch(up_no){
		case 0:
			stat_add_set( app, idx, 2, 1, 1 );
			break;
		case 1:
			stat_add_set( app, idx, 3, 1, 1 );
			break;
		case 2:
			stat_add_set( app, idx, 5, 1, 1 );
			break;
		case 3:
			stat_add_set( app, idx, 0, 2, 1 );
			break;
		case 4:
			stat_add_set( app, idx, 4, 1, 1 );
			break;
		case 5:
			stat_add_set( app, idx, 1, 2, 1 );
			break;
		}
	}
	void char_font_set(GameLib app, int flg){


		//----------------------------
		// 全共通データ読込
		//----------------------------

		//−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−
		//　１．全前提
		//−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−−
		if( (flg & 0x01) != 0 ){
			//フォント
			image_ptn_set_name_png(app,"set",KEY_DIR_17, sys00_ptn, 0,5,KEY_ALL_WORK_IDX);
			// The fifth argument is each table's first pattern number in "set", matching the
			// counts of the tables above.
			image_ptn_set_name_png(app,"set",KEY_DIR_30, sys01_ptn, 399,6,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app,"set",KEY_DIR_31, sys02_ptn, 452,KEY_DIR_4,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app,"set",57, sys04_ptn, 487,KEY_DIR_6,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app,"set",58, sys05_ptn, 490,KEY_DIR_7,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app,"set",59, sys06_ptn, 502,KEY_DIR_8,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app,"set",60, sys07_ptn, 503,KEY_DIR_9,KEY_ALL_WORK_IDX);
		//カーソル
			image_ptn_set_name_png(app,"set",KEY_DIR_24,null,-1,9,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app,"set1",KEY_DIR_25,null,-1,KEY_DIR_11,KEY_ALL_WORK_IDX);
		}
		if( (flg & 0x80) != 0 ){
			// Cell counts round up: width 960 gives (960 + 59) / 60 = 16 and height 640 gives 11.
			app.map_put_size_x = (short)( (screen_width+60-1) / 60 );
			app.map_put_size_y = (short)( (screen_height+60-1) / 60 );
			app.map_cel_size = 60; //word版
			app.map_cel_line_x = (short)( (screen_width+60-1) / 60 );
			//マップサイズキャラうまり圏内チェック用
			mov_yuka_chk_init(app);
			//マップフォント
			app_image_load();
			//ボーナスパラメータ読込
			menu_bup_img_set( app );
		}
		if( (flg & 0x10) != 0 ){
			shared_data.cut_cen_idx = 0;
			app.cut_cen_data_flg = true;
			// The model loads in mode 2 when the stored value is not -1 and at least sys_save[43],
			// else mode 1; cut_cen_data_flg is true only around that load.
			if( app.scr_hensu[1050+app.ply_fbx_load_idx] != -1 &&
				app.scr_hensu[1050+app.ply_fbx_load_idx] >= app.sys_save[43] ){
				btl_chr_fbx_road_idx(app,0,app.ply_fbx_load_idx,2);
			}else{
				btl_chr_fbx_road_idx(app,0,app.ply_fbx_load_idx,1);
			}
			app.cut_cen_data_flg = false;
		}
		if( (flg & 0x02) != 0 ){ //キャラ番号　マップ。カットシーンマップ
			int i;
			int cnta = chr_ptn_idx_tbl.Length;
			// Copies the first column of each table row into image_ptn from index 1, then index 1
			// is overwritten.
			for( i = 1;i < cnta;i++ ){
				app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
			}
			app.image_ptn[1] = KEY_DIR_MENU; //トラ
		}
		//----------------------------
		// メニューのみ
		//----------------------------
		if( (flg & KEY_DIR_18) != 0 ){
			image_ptn_set_name_png(app,"set1",11,null,-1,KEY_DIR_7,KEY_ALL_WORK_IDX);
			//入口出口あり迷宮のみセット。雲
			image_ptn_set_name_png(app,"set1",KEY_DIR_MOVE,kumo01_ptn,525,KEY_DIR_10,KEY_ALL_WORK_IDX);
			if( app.map_op_del_flg ){
				image_ptn_set_name_png(app,"set1",KEY_DIR_25,null,-1,KEY_DIR_11,KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app,"set",KEY_DIR_31, sys02_ptn, 452,KEY_DIR_4,KEY_ALL_WORK_IDX);
				app_image_load();
				btl_snow_restart( app );
			}
		}
		if( (flg & USER_KEY_BUTTON_MAX) != 0 ){ //エフェクト入力
			//メニューのみ
			{
				image_ptn_set_name_png(app,"set1",11,null,-1,KEY_DIR_5,KEY_ALL_WORK_IDX);
				//デスマウンテンメインだけ事前に設定しておく
				if( top_obj_make_area_tbl[app.scr_hensu[299]-3][0]==2 ){
					image_ptn_set_name_png(app,"set1",KEY_DIR_MOVE,kumo02_ptn,528,KEY_DIR_12,KEY_ALL_WORK_IDX);
				}else{
					image_ptn_set_name_png(app,"set1",KEY_DIR_MOVE,kumo00_ptn,525,KEY_DIR_9,KEY_ALL_WORK_IDX);
				}
				if( app.map_op_del_flg ){
					image_ptn_set_name_png(app,"set1",KEY_DIR_25,null,-1,KEY_DIR_11,KEY_ALL_WORK_IDX);
					image_ptn_set_name_png(app,"set",KEY_DIR_31, sys02_ptn, 452,KEY_DIR_4,KEY_ALL_WORK_IDX);
					app_image_load();
					btl_snow_restart( app );
				}
			}
		}
	}
}
