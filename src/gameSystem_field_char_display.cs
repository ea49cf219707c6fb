/*
 * Queues field characters, damage effects, item pickups and an overlay list onto the sprite
 * request queue. gctrl_char_disp with mode 0 resets the overlay count, walks event characters from
 * the highest index down and hands each visible one to gctrl_gchr_disp, flushing the queue with
 * SprReqSort and SprReqTrans between groups. A nonzero mode draws the overlay entries stored by
 * gchr_up_disp, so the mode 0 call of a frame must come first. gctrl_gchr_disp culls with
 * chk_scr_area, picks a sprite cell from image_ptn and chr_ptn_tbl, and drives the fall-line zoom
 * through the shared draw_chr_line and draw_chr_zoom fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/** ゲーム中枢処理 */

public partial class gameSystem {

	/** キャラクタのパターン: 画像番号 (image_ptn 0-110) 別に 向き*4+コマ の 16 個、4x4 のシート順 */
	short[][] chr_ptn_tbl = fill_rows(111, new short[]{ 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
	/** キャラクタの普通のパターンインデックス: {image_ptn の初期値 (chr_ptn_tbl の行), 画像スロット 0} */
	short[][] chr_ptn_idx_tbl = chr_ptn_idx_tbl_make(111);
	/** キャラクタのダメージのパターン: 属性 0-5、属性 1 は 2 コマ (391, 392)、396 は中心 5 番 */
	short[] dam_ptn_tbl = { 390, 391, 393, 394, 395, 396 };
	/** キャラクタのダメージの中心座標 (ずらし無し) */
	short[][] dam_cen_tbl = fill_rows(6, new short[2]);

	/// <summary>
	/// Builds n rows where row i is {i, 0}; e.g. row 7 is {7, 0}.
	/// </summary>
	static short[][] chr_ptn_idx_tbl_make(int n)
	{
		short[][] t = new short[n][];
		for (short i = 0; i < n; i++) t[i] = new short[]{ i, 0 };
		return t;
	}

	/** 画面にキャラクタを表示する
	   @param app アプリオブジェクト
	   @param mode 表示モード(0:キャラクタ 1:上に表示するキャラ)
	*/
	void gctrl_char_disp(GameLib app,int mode){
		int i;
		int ef0;
		int dx,dy,ptn;

		int dam_on=0;

		if( mode==0 ){
			// 上に表示するキャラ初期化
			app.gchr_up_disp_cnt=0;

			// Walks indices from eveChrCnt-1 down to 0.
			for( i=app.eveChrCnt-1; i>=0; i-- ){

				int index = i;

				int isPriorityIndex = 0;
				// While ply_efe_num is 3 or more, the player index skips this whole block.
				if (app.ply_efe_num >= 3 && index == app.plyIdx)
				{
					// イベント戦闘時はここではプレイヤーを表示しない
					isPriorityIndex = 1;
				}

				if( isPriorityIndex == 0){
					// The sub character is drawn only right before the player, at most once, and
					// only when the player passes its own checks.
					if (index == app.ply_sub_num) continue;

					// ＮＰＣ付きならＮＰＣ描いたらプレーヤーは飛ばす
					if (ply_npc_chk(app) != 0 && ply_npc_get(app) == index)
						continue;

					// 表示チェック
					if (obj_draw_chk(app, index) == false) continue;

					// 画面に表示するキャラのダメージある？（プレイヤー操作キャラのみ判定）
					if ((dam_on == 0) && (ply_disp_chk(app, index) > 0))
						dam_on = 1;
					
					// プレイヤーで、ＮＰＣがいる場合はＮＰＣが先に表示
					if (index == app.plyIdx && ply_npc_chk(app) != 0) gctrl_gchr_disp(app, ply_npc_get(app));
					// サブキャラクタがいれば表示
					if (index == app.plyIdx && gchr_chk_life(app, app.ply_sub_num)) gctrl_gchr_disp(app, app.ply_sub_num);

					if( gchr_chk_life( app, index ) )
						gctrl_gchr_disp( app, index );
				}
			}

			// そこまでのデータを書く！
			SprReqSort( 0, shared_data.spr_req_cnt );
			// Flushes every request queued so far, before the action object is added.
			SprReqTrans( 0, shared_data.spr_req_cnt, 1 );

			// あるくオブジェクトの書き込み

			if( app.ply_efe_cnt >=0 ){
				// With ply_efe_num 3 or 4 and ply_efe_cnt not negative, the action object, damage
				// effects and items are skipped, and brk_hit_cnt is not counted down that frame.
				if( app.ply_efe_num==3 || app.ply_efe_num==4 )
					return;
			}

			if( app.ply_act_num>0 ){
				// The action object is drawn only with ply_act_flg 6 or 7 or the KEY_DIR_SC_UP bit
				// of scr_hensu[4000] set.
				if( app.ply_act_flg==7 || app.ply_act_flg==6 ||
				(app.scr_hensu[4000]&KEY_DIR_SC_UP)!=0 )
					gctrl_gchr_disp( app, app.ply_act_num );
			}
			
			SprReqSort( 0, shared_data.spr_req_cnt );
			SprReqTrans( 0, shared_data.spr_req_cnt, 1 );

			// ダメージエフェクト
			for( i=0; i<10; i++ ){
				// Each of the 10 damage slots shows while its counter is above 0.
				if( app.brk_hit_cnt[i]<=0 )
					continue;

				ptn = dam_ptn_tbl[(int)app.brk_hit_atr[i]];
				if( app.brk_hit_atr[i]==1 ){
					// E.g. attribute 1 with count 5 gives 391+1=392; count 4 gives 391.
					ptn += (app.brk_hit_cnt[i]&1);
				}
				// Offsets by KEY_DIR_16, then subtracts scroll for screen coordinates.
				dx = app.brk_chr_x[i]+KEY_DIR_16 - app.scr_x;
				dy = app.brk_chr_y[i]+KEY_DIR_16 - app.scr_y;

				if( ptn==396 ){
					dx-=dam_cen_tbl[5][0];
					dy-=dam_cen_tbl[5][1];
				} else {
					// Other cells take the center row from gchr_dam_atb rather than brk_hit_atr,
					// so that value must stay within 0-5.
					dx-=dam_cen_tbl[(int)app.gchr_dam_atb[i]][0];
					dy-=dam_cen_tbl[(int)app.gchr_dam_atb[i]][1];
				}

				draw_chr( app, KEY_DIR_19, dx, dy, ptn, dy );
				// The countdown pauses while a menu or magic selection is open, or while
				// scr_flg[KEY_DIR_22] is set and scr_flg[1653] is not.
				if( (app.scr_flg[KEY_DIR_22]==0 || app.scr_flg[1653]!=0) &&
				app.mnuFlg==0 && app.magSelFlg==0 )
					app.brk_hit_cnt[i]--;
			}

			SprReqSort( 0, shared_data.spr_req_cnt );
			SprReqTrans( 0, shared_data.spr_req_cnt, 1 );

			// アイテムの書き込み
			for( i=0; i<8; i++ ){
				if( app.itemDspCnt[i]!=0 ){
					// Above KEY_DIR_26 the item draws every frame; below it, only on even counts,
					// so it blinks. The counter is not changed here.
					if( app.itemDspCnt[i]>KEY_DIR_26 ||
				       (app.itemDspCnt[i]&1)==0 ){
						ef0 = app.itemDspEfe[i];
						// Stored positions are divided by KEY_DIR_2 before scroll is subtracted;
						// dy also goes in as the last argument.
						draw_chr( app, KEY_DIR_19, app.itemDspPosX[i]/KEY_DIR_2-app.scr_x,
					             app.itemDspPosY[i]/KEY_DIR_2-app.scr_y, ef0,
					             app.itemDspPosY[i]/KEY_DIR_2-app.scr_y );
					}
				}
			}

		}

		// In a nonzero mode this is the only flush, and it runs before the overlay entries are
		// drawn.
		SprReqSort( 0, shared_data.spr_req_cnt );
		SprReqTrans( 0, shared_data.spr_req_cnt, 1 );

		if( mode!=0 ){
			// 上に表示するキャラの描画
			for(i=0;i<app.gchr_up_disp_cnt;i++){
				// Draws entries in insertion order, at most 8.
				draw_chr_sub(app,app.gchr_up_disp_img[i],app.gchr_up_disp_x[i],app.gchr_up_disp_y[i],
					app.gchr_up_disp_pat[i],app.gchr_up_disp_pri[i],
					app.gchr_up_disp_alp[i],app.gchr_up_disp_zom[i]);
			}

			// 討伐任務用
			bos_war_item_ckpt_draw( app );
		}
	}

	/* モンスターのステータスで影を付ける処理
	   [in] app アプリケーションオブジェクト
	   [in] num モンスターのグラフィック番号
	   [out] int 影を付ける場合は1
		 */
	int monster_shadow_disp_chk(GameLib app,int num){
		// Returns 0 when bit 2 of the KEY_DIR_SC_DN status is set, otherwise 1.
		int result = 1;
		int monster_num;
		// モンスター番号を取り出す
		monster_num = app.gchr_stat_idx[num] & 0xFFFF;
		if( (monster_status_get(app,monster_num,KEY_DIR_SC_DN) & 2) != 0 ){
			result = 0;
		}
		return result;
	}

	/** キャラクタが画面内にいるかチェック
	   @param app アプリオブジェクト
	   @param num キャラクタ番号
	   @param x キャラのＸ座標
	   @param y キャラのＹ座標
	   @param mod 0:キャラ 1:弾
	*/
	bool chk_scr_area(GameLib app,int num,int x,int y,int ofs,int mod){
		int i;
		int siz_x,siz_y;

		if( mod==0 ){
			// && binds tighter than ||, so num<2 counts only with scr_flg[KEY_DIR_1] set; the
			// action object and gchr_flg bit 0x2000 pass unconditionally.
			if( num<2 && app.scr_flg[KEY_DIR_1]!=0 ||
			    app.ply_act_num==num ||
			    (app.gchr_flg[num]&0x2000)!=0 ){
				return true;
				}

			siz_x = app.gchr_atr_size_x[num];
			siz_y = app.gchr_atr_size_y[num];
			// A size of 0 or below falls back to a 60x60 box.
			if( siz_x<=0 ){
				siz_x = siz_y = 60;
			}
		} else {
			siz_x = app.tama_size_x[num];
			siz_y = app.tama_size_y[num];
		}

		// Tests views 0 through scr_hensu[290] inclusive. Each rectangle is widened by ofs on
		// every side plus 60 more at left and top; e.g. view x 0, ofs 60, size 60 passes for x
		// from -179 up to the view width + 59.
		for( i=0; i<=app.scr_hensu[290]; i++ ){
			if( x+siz_x>app.v2_scr_x[i]-ofs-60 &&
			x      <app.v2_scr_x[i]+ofs+app.v2_scr_put_dot_size_x[i] &&
			y+siz_y>app.v2_scr_y[i]-ofs-60 &&
			y      <app.v2_scr_y[i]+ofs+app.v2_scr_put_dot_size_y[i] ){
				return true;
			}
		}

		return false;
	}

	/** 上に表示するキャラの追加 */
	void gchr_up_disp( GameLib app, int img, int x, int y, int pat, int pri, int alp, int zom ){
		int i;

		i = app.gchr_up_disp_cnt;
		// Entries are stored only while the count is 0-7; later calls that frame are dropped until
		// mode 0 resets the count.
		if( i>=0 && i<8 ){
			app.gchr_up_disp_img[i] = (short)img;
			app.gchr_up_disp_pat[i] = (short)pat;
			app.gchr_up_disp_x[i] = (short)x;
			app.gchr_up_disp_y[i] = (short)y;
			app.gchr_up_disp_pri[i] = (short)pri;
			app.gchr_up_disp_alp[i] = (short)alp;
			app.gchr_up_disp_zom[i] = (short)zom;
			app.gchr_up_disp_cnt++;
		}
	}

	/** キャラクタを表示する
	   @param app アプリオブジェクト
	   @param num キャラクタ番号
	*/
	void gctrl_gchr_disp(GameLib app,int num){
		// Characters 0 and 1 are hidden while scr_hensu[269+num] is negative.
		if( num<2 && app.scr_hensu[269+num]<0 ) return;
		// 点滅中は２回に１回は消す
		if ((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && (app.sysTim & 1) == 0) return;
		
		int muki;
		int dx,dy,ptn=0;
		int cam_sft = -1;
		int shadow=2;
		int shadow_disp_dottype = 2;
		int disp=0,dam=0,dbg=0;

		int gzm = 100;

		int siz_x;

		int fall_line;


		int bubble_use = 0;

		
			
		dy=dx=0;
		// A position of exactly (0,0) is taken as no character to draw.
		if( app.gchr_x[num] == 0 && app.gchr_y[num] == 0 ) 
			return;

		app.chr_disp_off_y = 0;
		app.chr_disp_off_x = 0;
		
		// モンスターのステータスを調べる
		shadow_disp_dottype = monster_shadow_disp_chk(app,num);
	
		cam_sft = -1;
		if( num<2 )
			cam_sft = num;

		fall_line = 0;
		
		siz_x = 0;
		muki = app.gchr_muki[num];
		// Direction 127 is mapped to 3.
		if( muki==127 ) muki = 3;

		if( num<2 ){
			// The lock wait counts down once per draw call.
			if( app.chr_ptn_lock_wait[num]>0 )
				app.chr_ptn_lock_wait[num]--;
			
			fall_line = app.draw_fall_line_fall[num];

		} else {
			fall_line = app.draw_fall_line;
		}

		// The action object gets a 60 dot margin in the on-screen test below.
		if( app.ply_act_num == num ) siz_x = 60;


		// 拡大率
		if( app.draw_chr_line!=0 ){
			// Zoom applies only while draw_chr_line is nonzero and this is a zoom target or, for 0
			// and 1, bit 4096 of scr_hensu[4000] is set.
			if( app.draw_chr_zoom_idx==num || app.draw_chr_zoom_idx_sub==num ||
				( num<2 && (app.scr_hensu[4000]&4096)!=0 ) ){
				
				if (num < 2) gzm = app.draw_chr_zoom_fall[num];
				else gzm = app.draw_chr_zoom;
				
			}
		}

		if( app.gchr_talk_flg[num]!=-1 ){
			muki = app.gchr_talk_flg[num];
		}
		
		// The bottom edge has no margin, unlike the other three.
		if( app.gchr_x[num]>=app.scr_min_x-siz_x && app.gchr_x[num]<app.scr_max_x+siz_x &&
	        app.gchr_y[num]>=app.scr_min_y-siz_x && app.gchr_y[num]<app.scr_max_y
		){
			disp=1;
		}

        int jump = 0;

		if( num<2 ){
			// Checks the player's state, not num, so both characters 0 and 1 follow it.
			if( chk_ply_spc( app, app.plyIdx, 0 ) != 0) {
				// クォーターステップ
				jump = 1;
			}
		}

		// 表示
		if( (app.gchr_flg[num]&KEY_DIR_18)==0 &&
			app.gchr_image_num[num]!=0 &&
			chk_scr_area( app, num, app.gchr_x[num], app.gchr_y[num], 60, 0 )
		){
			dx = app.gchr_x[num]-app.scr_x;
			dy = app.gchr_y[num]-app.scr_y;
			// Height raises the sprite by gchr_z divided by KEY_DIR_18.
			dy -= app.gchr_z[num]/KEY_DIR_18;
			if( app.gchr_add_pru_cnt[num]!=0 ){
				dx += app.gchr_add_pru[num];
			}

			if( gchr_shadow_disp( app, num, app.gchr_x[num], app.gchr_y[num] ) > 0 ){
				shadow = 1;
			}

			if( app.gchr_image_num[num] >= 65 ){
			
				ptn = app.image_ptn[app.gchr_image_num[num]];
				// With bit 15 clear the value is a chr_ptn_tbl row; e.g. 0x8005 is cell 5 itself,
				// 0x0005 looks up row 5.
				if( (ptn&0x8000)==0 ){
					ptn = chr_ptn_tbl[ptn&0x7FFF][muki*4+app.gchr_ptn_cnt[num]/2/3];
				} else {
					ptn &= 0x7FFF;
				}

				if( num==app.chr_eve_num || num==app.chr_eve_num_sub ){
					// Each frame this shrinks zoom by 7 (sub character while chr_eve_num is 0) or
					// 3, stopping once it is 10 or less; e.g. 100 becomes 97.
					if( fall_line!=0 ){
						// 最後に描かれたキャラを足元に近づける&&ダメージカット
						
						// 足元座標を決める
						int zoom2;
						int camera_shake_num;
						camera_shake_num = -1;
						zoom2 = app.draw_chr_zoom;
						if( num==app.chr_eve_num_sub ){
							// サブキャラ側ならメインキャラの拡大率に補正
							if( app.chr_eve_num==0 ){
								camera_shake_num = app.chr_eve_num;
								zoom2 = app.draw_chr_zoom_fall[camera_shake_num];
							}
							app.draw_chr_zoom_idx_sub = num;
						} else {
							app.draw_chr_zoom_idx = num;
						}
						// 最初はキャラクタの足元側を拡大 
						app.draw_chr_line = fall_line-(app.scr_y+app.chr_eve_fal_siz);
						// v1ではダメージがあれば続けて演出を行うが、最後に描かれたキャラクタだけ行うでよさそう...
						app.gchr_dam_cnt[num] = 0;
						if(camera_shake_num != -1){
							app.draw_chr_line = fall_line-app.scr_y;
							if( zoom2>10 ){
								zoom2-=7;
							}
						} else {
							app.draw_chr_line = fall_line-app.scr_y;
							if( zoom2>10 ){
								zoom2-=3;
							}
						}
						// 拡大率保存
						app.draw_chr_zoom = zoom2;
						
						shadow=1;
					}
				}
				
				if( disp!=0 ){
				    int ptn_idx;
				    ptn_idx = app.gchr_image_num[num];
				    int scr_idx;
				    scr_idx = chr_ptn_idx_tbl[ptn_idx][1];
				    // Passes priority -100 and alpha 100.
				    draw_chr_sub(app,scr_idx,
			             dx,dy,ptn,-100,100,gzm);
				}
				
				// Resets the line to scr_put_dot_size_y, so the fall line set above affects only
				// this character's draw.
				app.draw_chr_line = app.scr_put_dot_size_y;
				
			} else {
			
				// 移動＆チャット
				int act_chg=0;
				int npc_num;
				npc_num = ply_npc_get(app);
				
				dbg=0;
				if( num==app.ply_sub_num ||
				    (npc_num>0 && npc_num==num) ){
				    
				    // The sub character and the player's NPC get priority dy-2.
				    dbg=-2;
				}
				    
				// Other character types only draw on even gchr_dam_cnt values, which makes damage
				// flicker.
				if( app.gchr_char_type[num]==1 ||
				    app.gchr_move_type[num]==9 ||
				    app.gchr_char_type[num]==3 ||
				    app.gchr_char_type[num]==8 ||
				    app.gchr_char_type[num]==10 ||
				    (app.gchr_dam_cnt[num]&1)==0
				  ){
					// サバイバル演出
					if( num<2 && app.scr_flg[KEY_DIR_23]!=0 ){
						// In survival the player draws with row 107's slot and pattern row
						// KEY_DIR_25, shifted up-left by KEY_DIR_16; shadow 0 then skips the
						// normal draw below.
						if( num==app.plyIdx || (app.scr_hensu[4000]&2)==0 ){
						
							if( num==app.plyIdx ){
								// 主人公
								int scr_idx = 107;
								ptn = chr_ptn_tbl[KEY_DIR_25][muki*4+app.gchr_ptn_cnt[num]/2/3];
					            int scr_idx2;
					            scr_idx2 = chr_ptn_idx_tbl[scr_idx][1];
							    draw_chr_sub(app,scr_idx2,
						             dx-KEY_DIR_16,dy-KEY_DIR_16,ptn,dy+dbg,100,gzm);
							}
							shadow=0;

							if(app.gchr_dmg[num]>=0 && app.scr_hensu[11] != num)
								dam|=1;

							if(app.gchr_change[num]>=0)
								dam|=2;
							if(cam_sft!= -1)
								dam|=4;

							act_chg = 1;
						}
					}

					if( act_chg==0 ){

					if( app.scr_flg[KEY_DIR_23]!=0 && npc_num>0 && npc_num==num &&ply_npc_act_chk(app)!=0 ){
						// キャラ表示しない
						shadow=0;
					} else if( app.gchr_move_type[num] == 0 ){
						// 移動
						
						app.image_ptn[1] = (short)(KEY_DIR_18 + num);
						int flagind = KEY_DIR_SC_UP;
						// Character 1 tests bit 4; all others test KEY_DIR_SC_UP.
						if (num == 1) { flagind = 4; }
						if( (app.scr_hensu[4000]&flagind)!=0 ){

							app.image_ptn[1] = (short)(KEY_DIR_20 + num);
							if( num==app.ply_act_num ){
								app.gchr_ptn_cnt[num] = app.gchr_ptn_cnt[app.plyIdx];
								shadow = 1;
							}
						} else if( (app.ply_fmov_muki[num]&4) != 0 ){
							app.image_ptn[1] = (short)(KEY_DIR_22 + num);
							muki = app.ply_fmov_muki[num]&3;
						}

						if( num==app.chr_eve_num || num==app.chr_eve_num_sub ){
							if( fall_line!=0 ){
								// 最後に描かれたキャラを足元に近づける
								
								// 足元座標を決める
								int zoom;
								zoom = app.draw_chr_zoom;
								if( num<2 ){
									zoom = app.draw_chr_zoom_fall[num];
								}
								if( num==app.chr_eve_num_sub ){
									app.draw_chr_zoom_idx_sub = num;
								} else {
									app.draw_chr_zoom_idx = num;
								}
								// v1ではダメージがあれば続けて演出を行うが、最後に描かれたキャラクタだけ行うでよさそう...
								app.gchr_dam_cnt[num] = 0;
								
								// Characters 0 and 1 keep zoom per character in draw_chr_zoom_fall
								// and lose 7 per frame; others share draw_chr_zoom and lose 3.
								if( num<2 ){
									app.draw_chr_line = fall_line-app.scr_y;
									if( zoom>10 ){
										zoom-=7;
									}
								} else {
									app.draw_chr_line = fall_line-app.scr_y;
									if( zoom>10 ){
										zoom-=3;
									}
								}
								if( num<2 ){
									app.draw_chr_zoom_fall[num] = zoom;
								} else {
									app.draw_chr_zoom = zoom;
								}

								shadow=1;
							}
						}
					}}

					// shadow starts at 2, so the character draws unless a branch set it to 0.
					if( shadow>0 ){
						// キャラ
						int change_gra = 0;
						if( disp!=0 ){
							
							int img = app.gchr_image_num[num];
							ptn = app.image_ptn[img];
							
							if( num>=2 && img < 65 && app.gchr_spc[num]==9 &&
							    ply_npc_chk(app)!=0 && (app.ply_npc_muki&4)!=0 ){
								ptn = 1;
							}
							
							if( change_gra!=0 ){
								if( chk_ply_spc(app,app.plyIdx,4)!=0 ){
									app.gchr_ptn_cnt[num] = 0;
									muki = 3;
								}
							}

							if( num<2 ){
								// The slide key wins over the pattern lock; a lock of -1 with no
								// slide key is ignored.
								if( app.chr_ptn_lock[num]!=0 || app.suberi_key[num]!=0 ){
									if( app.chr_ptn_lock[num]!=-1 || app.suberi_key[num]!=0 ){

										int key;
										int vect;

										if(app.suberi_key[num]!=0){
											key = (int)app.suberi_key[num];
										} else {
											key = (int)app.chr_ptn_lock[num];
										}

										vect = key_vect_get(key);
										// A result of -1 leaves the pattern and direction
										// unchanged.
										if( vect!=-1 ){
											if( (app.scr_hensu[4000]&KEY_DIR_SC_UP)!=0 ){
												vect &= 3;
											} else
											if( (vect&4)!=0 ){
												app.image_ptn[1] = (short)(KEY_DIR_22 + num);
												vect &= 3;
											} else {
												app.image_ptn[1] = (short)(KEY_DIR_18 + num);
							
											}
										
											ptn = app.image_ptn[app.gchr_image_num[num]];
											// The direction is written back to gchr_muki, so it
											// persists after this frame.
											muki = vect&KEY_DIR_1;

											app.gchr_muki[num] = (sbyte)muki;
										}
									}
								}
							}

							if( (ptn&0x8000)==0 ){
								ptn = chr_ptn_tbl[ptn&0x7FFF][muki*4+app.gchr_ptn_cnt[num]/2/3];
							} else {
								ptn &= 0x7FFF;
							}

							int scrOfsY = 100;
							if ( jump !=0 ) { scrOfsY = KEY_DIR_ANA_ALL; }
							// (sysTim/2)&1 turns on 2 frames and off 2; during those frames alpha
							// drops to 75 percent, e.g. 100 to 75.
							if( app.gchr_mtk_cnt[num]>0 && ((app.sysTim/2)&1)!=0 ){
								// 金縛り中は薄く表示
								scrOfsY = scrOfsY*75/100;
							}
							
							int dispType = 1;

							if( change_gra!=0 && chk_ply_spc(app,app.plyIdx,4)>0 && chk_ply_spc(app,app.plyIdx,4)<10 &&
								((app.sysTim/2)&1)!=0 ){
								dy+=1;
							}
							
							if( dispType!=0 ){
								if( dispType==2 ){
									draw_chr_sub(app,-1,dx ,dy,ptn,dy+dbg,100,gzm );
								} else {
									int ctrl_idx = -1;
									if( num==app.plyIdx ){
										// Only the player can use the pattern-control path; -1
										// falls back to a normal sprite draw.
										ctrl_idx = gchr_ptn_ctrl_idx_get(app,num);
									}
									if( ctrl_idx!=-1 ){
										gchr_ptn_ctrl_draw(app,ctrl_idx,dx+KEY_DIR_16,dy+59,dy+dbg,100,gzm);
									} else {
										int index = app.gchr_image_num[num];
										int OutScreenImageIndex;
										OutScreenImageIndex = chr_ptn_idx_tbl[index][1];
										// With this gchr_flg2 bit the character's own alpha
										// replaces scrOfsY.
										if( (app.gchr_flg2[num]&KEY_DIR_18)!=0 ){
											draw_chr_sub(app,OutScreenImageIndex,
											             dx,dy,ptn,dy+dbg,app.gchr_alpha[num],gzm );
										} else if( bubble_use!=0 ){
											gchr_up_disp(app,OutScreenImageIndex,
								             dx,dy,ptn,dy+dbg,scrOfsY,gzm);
										} else {
											draw_chr_sub(app,OutScreenImageIndex,
											             dx,dy,ptn,dy+dbg,scrOfsY,gzm );
										}
									}
								}
							}
							
							if(app.gchr_dmg[num]>=0 && app.scr_hensu[11] != num)
								dam|=1;

							if(app.gchr_change[num]>=0)
								dam|=2;

							if(cam_sft!= -1)
								dam|=4;
						}
					}
					app.draw_chr_line = app.scr_put_dot_size_y;
				}
			}
		}

		// Offsets are cleared again so no later draw inherits them.
		app.chr_disp_off_x = 0;
		app.chr_disp_off_y = 0;
	}


	


	/* プレイヤーエフェクト描画のクリア */
	/*---------------------------------------------------*/
	void ply_efe_draw_clr( GameLib app )
	{
		// Zeroing ply_plt_cnt empties the player effect list.
		app.ply_plt_cnt = 0;
	}

}
