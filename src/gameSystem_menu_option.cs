using System;
using UnityEngine;
using System.IO;	// TextReader & TextWriter
#if UNITY_EDITOR
using UnityEditor ;	// seek
#endif

/**
 * @ingroup GameSystem
 * @brief  game manager class
 */
		public partial class gameSystem
		{
			// オプション: 行 -> 項目番号 (行 2 解析の送信, 3 難易度, 4 BGM, 5 SE, 8 キー表示, 9 設定, 10 ツイッター連携)。
			// 音量の項目番号は snd_vol_chg_idx のチャンネル (BGM 0, SE 1) を兼ねる。行 7 はページに出ない (2 ページ目は 3 行)
			private static int[] opt_dat_idx = { 4, 5, 2, 3, 0, 1, 6, 7, 8, 9, 10 };
			// 項目番号 -> sys_save の位置 (-1:値なし)
			private static int[] sys_sav_tbl = { 2, KEY_DIR_12, KEY_DIR_SHARP, KEY_DIR_11, 3, KEY_DIR_4, KEY_DIR_8, KEY_DIR_31, KEY_DIR_14, -1, 72 };
			// 項目番号 -> 値の数 (音量は 0..100、難易度は 4 段、キー表示は 4 種)
			private static int[] opt_idx_cnt = { 101, 101, 2, 4, 2, 2, 2, 2, 4, 1, 2 };
			// 名前・値・説明の文面は失われた (値の数は opt_idx_cnt、説明は 項目番号 * 3 + 行)
			private static string[] opt_idx_str = fill_tbl(opt_idx_cnt.Length, "");
			private static string[] e_opt_idx_str = opt_idx_str;
			private static string[][] opt_dat_str = Array.ConvertAll(opt_idx_cnt, n => fill_tbl(n, ""));
			private static string[][] e_opt_dat_str = opt_dat_str;
			private static string[] opt_setumei_tbl = fill_tbl(opt_idx_cnt.Length * 3, "");
			private static string[] e_opt_setumei_tbl = opt_setumei_tbl;
			// 利用規約ボタン
			private int eula_wait;			// 押下後の待ちフレーム
			private int keyButtonEula;		// ボタンのキー番号

			/// 利用規約・プライバシーポリシーを開く
			public void eulaView()
			{
				Application.OpenURL(analytics_privacy_url);
			}

			/** \publicsection */
			/** @name メニューロード画面
						*@{*/
			private void menu_load_draw(GameLib app)
			{
				string[] ask_str=new string[2];
				int i,idx;
				int count=1, fadd=0, cnt=0;
				int y;
				int xi=1;


				idx=app.menu_csr;

				window_draw(app, 6, 66, 948, 456, KEY_DIR_2, 0, 100);
				if(app.menu_flick_jump_idx>=0)
				{
					page_window_draw(app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_flick_jump_idx, 0,960);
				}
				else
				{
					page_window_draw(app, 480, 83, KEY_DIR_14, KEY_DIR_22, app.selEqu, app.menu_csr, app.menu_pos_add_x,960);
				}

				drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height, 0,0,0,0,0,0,0,0);

				if(app.menu_pos_add_x!=0)
				{
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer],(float)(cnt+screen_ofx),(float)(fadd-screen_ofy),960.0f,640.0f,480.0f,320.0f);
					clip_enable_flg=false;
					cnt-=screen_ofx;
					fadd-=screen_ofy;
					count=2;
				}
				for(i=0;i<count;i++)
				{
					int x;
					x=cnt+480+app.menu_pos_add_x;
					if(i!=0 && app.menu_pos_add_x >0)
					{
						xi=-1;
					}
					if(app.menu_flick_jump_idx>=0 && i>0)
					{
						idx=app.menu_flick_jump_idx;
					}
					else
					{
						idx+=i*xi;
					}
					x+=960*(i*xi);
					y=fadd+106-KEY_DIR_26;

					save_item_draw(app, idx, x,y, idx);
				}
				if(app.menu_pos_add_x!=0)
				{
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer]);
					clip_enable_flg=true;
				}

				draw_ptn_sub2(app, 265, 10-app.sysTim/4%4, 288, 100, 100, 0, 70,100, 0,0,0,0,0,0);
				sys_key_req(KEY_DIR_SC_UP, 10,290, KEY_DIR_ANA_ALL, 60, 1, 2);
				draw_ptn_sub2(app, 266, 900+app.sysTim/4%4, 288, 100, 100, 0, 70,100, 0,0,0,0,0,0);
				sys_key_req(KEY_DIR_SC_DN, 895,290, KEY_DIR_ANA_ALL, 60, 1, 2);

				if(app.sys_menu_pha==KEY_DIR_8)
				{
					if(japan)
					{
						ask_str[0]=string.Format("データ．{0}をロードしますか？",get_str_large_num(app,app.menu_sel+1, 1));
					}
					else
					{
						ask_str[0]=string.Format("Load File {0}?",get_str_large_num(app,app.menu_sel+1, 1));
					}

					if(app.title_jump==0)
					{
						if(japan)
						{
							ask_str[1]="注意：現在のプレイ状況は失われます！";
						}
						else
						{
							ask_str[1]="Warning: The current game data will be lost!";
					 	}
					}
					else
					{
						ask_str[1]=string.Empty;

					}
					fillRectRGB(0,0,960,640,0x7f000000,0,1);
					if(japan)
					{
						sel_window_draw(app,8,205,ask_str,menu_sel_ans_str_tbl[7],2,(app.selAsk+1)&1,KEY_DIR_5,1);
					}
					else
					{
						sel_window_draw(app,8,205,ask_str,e_menu_sel_ans_str_tbl[7],2,(app.selAsk+1)&1,KEY_DIR_5,1);
					}
				}
			}
			private void menu_load_ret(GameLib app)
			{
				if(app.sys_menu_pha ==KEY_DIR_7)
				{
					app.selNum=app.bk_selNum;
					app.selVec=app.bk_selVec;
					app.selMax=app.bk_selMax;
					app.selXlen=app.bk_selXlen;
					app.selLoopMode=app.bk_selLoopMode;
					sel_ctrl_sub_init(app,2,app.selSys,8,4,1);
					app.title_jump=0;
					app.sub_cock_draw_cancel_flg=0;
					app.selMnu=7;
					kill_menu();
				}
				else if(app.sys_menu_pha == KEY_DIR_8)
				{
					app.sys_menu_pha=KEY_DIR_7;
				}
			}
			/** @} */ //メニューロード画面
			/** \publicsection */
			/** @name おまけメニュー
						*@{*/

			private void initButtonEula(GameLib app)
			{
				eula_wait= 0;
				keyButtonEula = KEY_DIR_13 ;
			}

			private void ctrlButtonEula(GameLib app)
			{
				if( eula_wait == 0 )
				{
					if((app.joyTrg & (1L<<keyButtonEula))!=0)
					{
						eula_wait = 8 ;
						GSYS.eulaView() ;
					}
				}
				else
				{
					eula_wait-- ;
					app.joyTrg = 0 ;
				}
			}

			private void drawButtonEula(GameLib app)
			{
				if( eula_wait == 0 )
				{
					int cx,y,w,h;
					int win_type=1;
					int bk_font_idx=font_size;
					int alph=100;

					string str = ( japan ) ? eula_pp_str[0] : e_eula_pp_str[0] ;
					setFont(0,KEY_DIR_4);


					w=get_str_width(str) + KEY_DIR_26;
					h=font_size + KEY_DIR_8;
					cx = (960 - w ) / 2 ;
					y  = 640 - (h + 4);


					__setColor(app,0xffffff);
					setShadowColor(app,0);
					draw_win_cur_area(app,
									  cx,
									  y,
									  w,
									  h,
									  win_type,0,alph,keyButtonEula);
					drawString_sub(app, str, cx + w / 2, y + (h - font_size) / 2, 9);
					setFont(0,bk_font_idx);
				}
			}


			private void menu_option_init(GameLib app)
			{
				int i;

				sel_ctrl_init(app,0,0, KEY_DIR_8);


				/* 選択初期値設定 */
				app.selOptSta	=0;
				app.selOpt	=0;
				app.sftKeyChg	=3;
				app.sftKeyChg2	=0;
				app.selGrp	=4;

				app.selSubMnu	=0;
				app.genCnt	=0;
				app.selEqu	=0;


				/* バックアップ */
				app.bk_bgm	= shared_data.bgm_no;
				for(i=0;i<2;i++)
				{
					app.opt_sound_chg_flg[i]=0;
				}



				if(app.title_jump==0)
				{
					/* メニュー登録 */
					add_menu(new Delegate(menu_option_ctrl), new Delegate(menu_option_draw), new Delegate(menu_option_ret));
					app.sub_cock_draw_cancel_flg=1;
				}
				else
				{
					app.sftKeyChg2=0;
					app.gamPha=KEY_DIR_5;
				}

				menu_flick_init(app);
				page_window_touch_init(app);
				analytics_option_change_chk_start(app);

				initButtonEula(app);
			}
			/// オプションの初期値 (all : 音量のほかも)。新しい記録もこの値で始まる
			private void opt_default_set(GameLib app, bool all)
			{
				int n_chk,p;

				app.sys_save[2]=KEY_DIR_26;
				app.sys_save[KEY_DIR_12]=60;
				app.sys_save[KEY_DIR_13]=0;
				for(n_chk=0;n_chk<2;n_chk++)
				{
					snd_vol_chg_idx(n_chk, app.sys_save[sys_sav_tbl[opt_dat_idx[4+n_chk]]]);
				}

				if(all)
				{
					app.sys_save[3]=1;
					app.sys_save[KEY_DIR_4]=0;
					app.sys_save[KEY_DIR_14]=0;
					app.sys_save[KEY_DIR_16]=0;
					app.sys_save[KEY_DIR_31]=0;
					app.sys_save[KEY_DIR_8]=1;
					app.sys_save[KEY_DIR_30]=100;
					app.sys_save[KEY_DIR_MENU]=1;
					app.sys_save[KEY_DIR_28]=0;
					app.sys_save[KEY_DIR_15]=1;
					app.sys_save[KEY_DIR_ANA_ALL2]=0;
					app.sys_save[KEY_DIR_ANA_ALL4]=0;
					app.sys_save[KEY_SENSOR_INIT]=2;
					app.sys_save[KEY_DIR_ALL]=1;
					app.sys_save[KEY_DIR_MAX]=1;
					app.sys_save[61]=1;
					app.sys_save[62]=0;
					app.sys_save[63]=0;
					app.sys_save[USER_KEY_BUTTON_MAX]=1;
					app.sys_save[65]=1;
					app.sys_save[67]=0;
					app.sys_save[6]=1;
					p=200;
					while(p<244)
					{
						app.sys_save[p]=0;
						p++;
					}
					key_pos_chg(0,0);
				}
			}
			private void menu_option_ctrl(GameLib app)
			{
				long[] bar_key_tbl ={_KEY_DIR_ANA_ALL2 ,_KEY_DIR_ANA_ALL3 ,_KEY_DIR_ANA_ALL4 };

				int n_chk,p=0,bar_no,bar_val,snd_chg,n_tmp;
				int cnt=0;
				int win_num=4;
				int csr_max,flk_siz;
				int menu_flick_res;

				ctrlButtonEula(app);

				/* 行数設定 */
				win_num=4;
				flk_siz=opt_dat_idx.Length;

				int option_max = opt_dat_idx.Length;


				csr_max=option_max/win_num*win_num;
				if(csr_max==option_max)
				{
					csr_max-=win_num;
				}
				else if(app.selOptSta>=csr_max)
				{
					win_num=option_max%win_num;
				}
				if(app.selOptSta==4)
				{
					win_num=3;
				}

				if(app.menu_act_time==0 && app.title_menu_end_flg==0)
				{
					if(app.selGrp!=0 || app.title_jump!=0)
					{
						if(app.vib_time_cnt==0)
						{
							for(n_chk=0;n_chk<2;n_chk++)
							{
								if(app.selOpt==(4+n_chk))
								{
									if( (app.joy&bar_key_tbl[n_chk])!=0 )
										break;
								}
							}
							menu_flick_res=0;
							if(n_chk>=2)
							{
								menu_flick_res=menu_flick_chk(app, app.selOptSta, csr_max);
								if(menu_flick_res==0)
								{
									menu_flick_res=page_window_touch_ctrl(app, 480, 127, KEY_DIR_14, KEY_DIR_22, (flk_siz+4-1)/4, app.selOptSta/4);
									if(menu_flick_res >0)
									{
										if((menu_flick_res - 1) != (app.selOptSta/4))
										{
											snd_req_sub(app, KEY_DIR_10,1);
											menu_flick_set(app, (menu_flick_res-1),app.selOptSta,4,0);
										}
										else
										{
											page_window_touch_init(app);
										}
									}
								}
								else if(menu_flick_res==2)
								{
									menu_flick_set(app, 0,app.selOptSta,4,1);
								}
								else if(menu_flick_res==3)
								{
									menu_flick_set(app, csr_max/4,app.selOptSta,4,1);
								}
							}
							if(menu_flick_res==0)
							{
								if((app.joyCnt&1225)==0)
								{
									if(app.selSubMnu == 0)
									{
										n_tmp=app.selOpt;
										for(n_chk=0;n_chk<2;n_chk++)
										{
											if((app.joyTrg&bar_key_tbl[n_chk])!=0)
											{
												if(app.selOpt!=(4+n_chk))
												{
													cnt=1;
													app.selOpt=4+n_chk;
													snd_req_sub(app, KEY_DIR_9,1);
												}
												break;
											}
										}
										if(n_chk>=2 && (app.joyTrg&0x7f0000)!=0)
										{
											n_tmp=app.selOptSta + get_sc_key_idx(app.joyTrg & 0x7f0000) - 2;
											if(app.selOpt==n_tmp)
											{
												p=1;
											}
											else
											{
												app.selOpt=n_tmp;
												snd_req_sub(app, KEY_DIR_9,1);
											}
										}
									}
									else if(app.selSubMnu == 1)
									{
										if( (app.joyTrg & (3<<14))!=0 )
										{
											app.selAsk=get_sc_key_idx(app.joyTrg&(3<<14));
											p = 1;
										}
									}
									else
									{
										if( (app.joyTrg & _KEY_DIR_6)!=0 )
										{
											p = 1;
										}
									}
								}
								if(app.selSubMnu == 0)
								{
									if((app.joyTrg&(1<<25))!=0)
									{
										snd_req_sub(app, KEY_DIR_10,1);
										app.selEqu=(app.selEqu+1)&1;
									}
									else if((app.joyCnt&9)!=0)
									{
										opt_csr_ctrl(app,4,win_num);
										app.genCnt=0;
									}
									else if(app.selOpt>=4 && app.selOpt<=5 && (app.joyCnt&((1<<7)|(1<<6)))!=0)
									{
										bar_no=opt_dat_idx[app.selOpt];
										app.genCnt++;
										if(app.genCnt >= KEY_DIR_6)
										{
											app.genCnt=KEY_DIR_6;
										}
										if((app.joyCnt&(1<<7))!=0)
										{
											if(app.sys_save[sys_sav_tbl[bar_no]]==0)
											{
												app.sys_save[sys_sav_tbl[bar_no]]=100;
											}
											else
											{
												app.sys_save[sys_sav_tbl[bar_no]]-=(sbyte)app.genCnt;
												if(app.sys_save[sys_sav_tbl[bar_no]]<0)
												{
													app.sys_save[sys_sav_tbl[bar_no]]=0;
												}
											}
										}
										else
										{
											if(app.sys_save[sys_sav_tbl[bar_no]]==100)
											{
												app.sys_save[sys_sav_tbl[bar_no]]=0;
											}
											else
											{
												app.sys_save[sys_sav_tbl[bar_no]]+=(sbyte)app.genCnt;
												if(app.sys_save[sys_sav_tbl[bar_no]]>100)
												{
													app.sys_save[sys_sav_tbl[bar_no]]=100;
												}
											}
										}
										snd_vol_chg_idx(bar_no, app.sys_save[sys_sav_tbl[bar_no]]);
									}
									else if( (app.joyCnt&(1<<7))!=0 || p==2 || (app.joyTrg&_KEY_DIR_SC_UP)!=0 )
									{
										if(app.selOptSta > 0)
										{
											snd_req_sub(app, KEY_DIR_9,1);
											app.menu_pos_add_x=0;
											app.menu_pos_spd_x=1;
										}
										else
										{
											snd_req_sub(app, KEY_DIR_9,1);
											menu_flick_set(app, csr_max/4,app.selOptSta,4,1);
										}
									}
									else if( (app.joyCnt&(1<<6))!=0 || p==3 || (app.joyTrg&_KEY_DIR_SC_DN)!=0 )
									{
										if(app.selOptSta < csr_max)
										{
											snd_req_sub(app, KEY_DIR_9,1);
											app.menu_pos_add_x=0;
											app.menu_pos_spd_x=-1;
										}
										else
										{
											snd_req_sub(app, KEY_DIR_9,1);
											menu_flick_set(app, 0,app.selOptSta,4,1);
										}
									}
									else
									{
										if(app.selOpt>=4 && app.selOpt<=5 && (app.joy&(1<<7|1<<6))==0)
										{
											app.genCnt=0;
										}
										for(n_chk=0;n_chk<2;n_chk++)
										{
											if(cnt==0 && app.selOpt==(4+n_chk))
											{
												if( (app.joy&bar_key_tbl[n_chk])!=0 )
												{
													n_tmp = get_analog_item_bar_cur_pos(app, 359,504,1,n_chk+1);
													bar_val=((n_tmp*65535/504)*100)/65535;
													snd_chg=app.sys_save[sys_sav_tbl[opt_dat_idx[4+n_chk]]];
													app.sys_save[sys_sav_tbl[opt_dat_idx[4+n_chk]]]=(sbyte)bar_val;
													if( snd_chg!=app.sys_save[sys_sav_tbl[opt_dat_idx[4+n_chk]]] )
													{
														snd_vol_chg_idx(n_chk, bar_val);
														app.opt_sound_chg_flg[n_chk]=1;
													}
													cnt=1;
												}
												else if( app.opt_sound_chg_flg[n_chk]!=0 )
												{
													if(n_chk==1)
													{
														snd_req_sub(app, KEY_DIR_9,1);
													}
													else if(n_chk==2)
													{
														voice_req_trans("voi",1);
													}
													app.opt_sound_chg_flg[n_chk]=0;
												}
											}
										}

										if(app.selOpt < 4 || app.selOpt > 5)
										{
											if( (app.joyTrg&_KEY_DIR_SELECT) !=0 || p!=0 )
											{
												if(app.selOpt!=3 || (app.btl_jump==0 && app.title_jump==0) )
												{
													snd_req_sub(app, KEY_DIR_10,1);
												}

												if(app.selOpt==9)
												{
													menu_setting_init(app);
												}
												else if(app.selOpt==99)
												{
													app.selSubMnu = 1;
													app.selAsk=0;
												}
												else if(app.selOpt!=3 || (app.btl_jump==0 && app.title_jump==0) )
												{
													n_chk=opt_dat_idx[app.selOpt];
													if(app.selOpt==99 && app.sys_save[KEY_DIR_6]!=0)
													{
														app.sys_save[KEY_DIR_6]=0;

														app.sys_save[sys_sav_tbl[n_chk]]=0;

														app.sys_save[1]=1;
														shared_data._soundFlg=1;
													}
													bar_no=app.sys_save[sys_sav_tbl[n_chk]];
													if(bar_no<opt_idx_cnt[n_chk]-1)
													{
														bar_no++;
														if(app.selOpt==KEY_DIR_2)
														{
															app.sys_save[sys_sav_tbl[n_chk]]=(sbyte)bar_no;
															vib_time_set(app,3);
														}
													}
													else
													{
														bar_no=0;
														if(app.selOpt==KEY_DIR_2)
														{
															app.sys_save[sys_sav_tbl[n_chk]]=(sbyte)bar_no;
															vib_time_set(app,99);
														}
													}
													if(app.selOpt==8)
													{
														ply_next_pos_init(app);
														if(bar_no==3)
														{
															n_tmp=get_sys_image_size(2,0)*KEY_ALL_WORK_IDX/100;
															p=get_sys_image_size(2,1)*KEY_ALL_WORK_IDX/100;
															if(KEY_DIR_30+shared_data.key_disp_ofs[0].ofsX+n_tmp>470)
															{
																key_pos_chg(426-n_tmp, 9999);
															}
															if(340+shared_data.key_disp_ofs[0].ofsY+p> 610 )
															{
																key_pos_chg(9999,270-p);
															}
															key_pos_save(app,shared_data.key_disp_ofs[0].ofsX,shared_data.key_disp_ofs[0].ofsY);
														}
														if(bar_no>1)
														{
															app.sys_save[KEY_DIR_28]=(sbyte)(bar_no-2);
														}
														else
														{
															app.sys_save[62]=(sbyte)bar_no;
														}
													}
													else if(app.selOpt==99)
													{
														app.selSubMnu=2;
													}
													else if(app.selOpt == 2)
													{
														if(bar_no>=opt_idx_cnt[n_chk]-1)
														{
															bar_no=1;
														}
													}
													app.sys_save[sys_sav_tbl[n_chk]]=(sbyte)bar_no;
													data_idx_save( app, app.sys_save,0,0,SYS_KEY_BUTTON_ON);
												}
											}
										}
									}

								}
								else if(app.selSubMnu == 1)
								{
									if( (app.joyTrg&_KEY_DIR_SELECT) !=0 || p!=0 )
									{
										snd_req_sub(app, KEY_DIR_10,1);
										app.selSubMnu=0;
										if(app.selAsk==0)
										{
											opt_default_set(app, app.selOpt==99);
											data_idx_save( app, app.sys_save,0,0,SYS_KEY_BUTTON_ON);
										}
									}
									else if( (app.joyCnt&((1<<7)|(1<<6))) !=0)
									{
										snd_req_sub(app, KEY_DIR_9,1);
										app.selAsk=(app.selAsk+1)&1;
									}
								}
								else
								{
									if( (app.joyTrg&_KEY_DIR_SELECT) !=0 || p!=0 )
									{
										snd_req_sub(app, KEY_DIR_10,1);
										app.selSubMnu=0;
									}
								}
							}
							menu_flick_res = menu_flick_ctrl(app, ref app.selOptSta, 4);

							if(menu_flick_res!=0)
							{
								if(app.menu_flick_jump_idx >= 0)
								{
									app.selOpt=app.selOptSta=app.menu_flick_jump_idx;
									app.menu_flick_jump_idx=-1;
								}
								else
								{
									app.selOpt=app.selOptSta;
								}
								app.genCnt=0;
							}
						}
						else
						{
							app.sysTim--;
							app.curTim=app.sysTim%3;
						}
					}
				}

				if(app.title_jump!=0 && app.menu_act_time==0)
				{
					if(app.title_menu_end_flg!=0)
					{
						/*　ステータス保存 */
						app.gamPha=app.bk_gamPha;
						bgm_req(app, app.bk_bgm);	/* BGMを戻す */
						app.sftKeyChg=3;
						app.sftKeyChg2=0;
						if(app.title_jump!=0)
						{
							app.sftKeyChg2=0;
							app.sftKeyChg2=7;
						}
						sel_ctrl_sub_init(app,1, app.selSys, 8, 1, 1);
						vib_time_set(app,99);
						txt_spd_chg(app);
						app.scr_flg[140]=app.sys_save[KEY_DIR_11];
						app.title_jump=0;
						data_idx_save( app, app.sys_save,0,0,SYS_KEY_BUTTON_ON);
						analytics_setting(app);
						analytics_option_change_chk_exec(app);
						app.title_menu_end_flg=0;
					}
					else if(app.selSubMnu==0)
					{
						if( (app.joyTrg & _KEY_DIR_SOFT1)!=0 )
						{
							snd_req_sub(app, KEY_DIR_10,1);
							app.title_menu_end_flg=1;
							app.sftKeyChg=0;
						}
					}
					else
					{
						if( (app.joyTrg & _KEY_DIR_SOFT1)!=0 )
						{
							snd_req_sub(app, KEY_DIR_10,1);
							app.selSubMnu=0;
						}
					}
				}
			}
			private void menu_option_draw(GameLib app)
			{
				int i,j,k,l,m,n,p,tmp,t;
				int r;
				String s;
				int y;
				int mm;
				int idx,min3,max3;
				int cunt=0,fadd=0;
				int count=1;
				int x0;

				int flik_siz=opt_dat_idx.Length;
				int pager=(flik_siz+4-1)/4;
				int xi=1;


				idx=app.selOptSta;
				/* 選択行表示 */
				if(app.menu_flick_jump_idx>=0)
				{
					page_window_draw(app, 480, 127, KEY_DIR_14, KEY_DIR_22, pager, app.menu_flick_jump_idx / 4, 0,960);
				}
				else
				{
					page_window_draw(app, 480, 127, KEY_DIR_14, KEY_DIR_22, pager, app.selOptSta/4, app.menu_pos_add_x,960);
				}


				window_draw(app, 6, 8, 948, 104, KEY_DIR_2, 0, 100);
				__setColor(app,0xffffff);
				setShadowColor(app,0);
				if(app.menu_pos_add_x==0)
				{
					if(app.selOpt==3 && app.title_jump!=0)
					{
						if(japan)
						{
							s="タイトルでは変更できません。";
						}
						else
						{
							s="Cannot change from title screen.";
						}
						drawString_sub(app,s, 480, KEY_DIR_2, 9);
					}
					else
					{
						for(i=0;i<3;i++)
						{
							if(japan)
							{
								s=opt_setumei_tbl[opt_dat_idx[app.selOpt]*3+i];
							}
							else
							{
								s=e_opt_setumei_tbl[opt_dat_idx[app.selOpt]*3+i];
							}

							drawString_sub(app,s, 480, KEY_DIR_2+i*KEY_DIR_16, 9);
						}
					}
				}
				/* ＢＧＭ操作 */
				bgm_req(app, app.bk_bgm);

				drag_area_set(0,-screen_ofx,-screen_ofy,screen_width,screen_height, 0,0,0,0,0,0,0,0);

				if(app.menu_pos_add_x!=0)
				{
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer],(float)(cunt+screen_ofx),(float)(fadd-screen_ofy),960.0f,640.0f,480.0f,320.0f);
					clip_enable_flg=false;
					cunt-=screen_ofx;
					fadd-=screen_ofy;
					count=2;
				}

				for(m=0;m<count;m++)
				{
					int x;
					x=cunt+app.menu_pos_add_x;
					if(m!=0 && app.menu_pos_add_x >0)
					{
						xi=-1;
					}
					if(app.menu_flick_jump_idx>=0 && m>0)
					{
						idx=app.menu_flick_jump_idx;
					}
					else
					{
						idx+=4*m*xi;
					}
					x+=960*(m*xi);
					y=fadd;

					n=4;
					if(idx==4)
					{
						n=3;
					}

					min3=opt_dat_idx.Length;
					max3=min3/4*4;
					if(max3==min3)
					{
						max3-=4;
					}
					else if(idx>=max3)
					{
						n=min3%4;
					}

					for(i=0;i<n;i++)
					{
						k=idx+i;
						tmp=opt_dat_idx[k];
						r=0;
						if(k >= 4 && k <= 6)
						{
							r=KEY_DIR_ANA_ALL2;
						}
						l=1;
						j=1;
						if(app.menu_pos_add_x==0)
						{
							if(app.selSubMnu==0)
							{
								if(k==4)
								{
									if(app.selOpt==k)
									{
										sys_key_req(KEY_DIR_ANA_ALL2, 309,185+r, 604, KEY_DIR_28, 1, 2);
									}
									else
									{
										sys_key_req(KEY_DIR_ANA_ALL2, 0,185+r, 960, KEY_DIR_28, 1, 2);
									}
								}
								else if(k==5)
								{
									if(app.selOpt==k)
									{
										sys_key_req(KEY_DIR_ANA_ALL3, 309,287+r, 604, KEY_DIR_28, 1, 2);
									}
									else
									{
										sys_key_req(KEY_DIR_ANA_ALL3, 0,287+r, 960, KEY_DIR_28, 1, 2);
									}
								}
								else
								{
									x0=0;
									mm=960;
									if(app.selOpt==k)
									{
										x0=443;
										mm=420;
									}
									sys_key_req(KEY_DIR_2+i, x0,171+i*102+r, mm, 70, 1, 2);
								}
							}
							if(app.selOpt==k)
							{
								l|=0x4000;
								mm=100;
								if(app.selSubMnu==0)
								{
									mm=icade_col_par_get();
								}
								if( k >= 4 && k <= 5)
								{
									fillRectRGB(x+4,y+171+i*102+r,948,70, ((255*mm/100)&0xff)|(((128*mm/100)&0xff)<<8)|(((128*mm/100)&0xff)<<KEY_DIR_2)|0x7f000000, 0,1);
								}
								else{
									fillRectRGB(x+4,y+171+i*102+r,948,70, ((255*mm/100)&0xff)|(((128*mm/100)&0xff)<<8)|(((128*mm/100)&0xff)<<KEY_DIR_2)|0x7f000000, 0,1);
								}
							}
						}
						__setColor(app, 0xffffff);
						setShadowColor(app,0);

						mm=100;
						if(k==3)
						{
							if(app.btl_jump!=0 || app.title_jump!=0)
							{
								__setColor(app, 0x949494);
								mm=KEY_DIR_ANA_ALL;
							}
						}

						if(k >= 4 && k <= 5)
						{
							if(japan)
							{
								drawString_sub(app,opt_idx_str[tmp],x+105,y+(197+102*i)+r, 8);
							}
							else
							{
								drawString_sub(app,e_opt_idx_str[tmp],x+105,y+(197+102*i)+r, 8);
							}
						}
						else
						{
							window_draw(app, x+443, y+171+i*102+r, 420,70, l, j, mm);
							if(japan)
							{
								drawString_sub(app,opt_idx_str[tmp],x+105,y+(197+102*i)+r, 8);
							}
							else
							{
								drawString_sub(app,e_opt_idx_str[tmp],x+105,y+(197+102*i)+r, 8);
							}
						}
						setShadowColor(app,0);
						if(app.selOpt==k)
						{
							if(app.selGrp!=0 || app.title_jump!=0)
							{
								__setColor(app, 0xffff00);
							}
						}
						else
						{
							__setColor(app, 0xffffff);
						}
						if(k==3)
						{
							if(app.btl_jump!=0 || app.title_jump!=0)
							{
								__setColor(app, 0x949494);
							}
						}
						j=9;
						if(k < 4 || k > 5)
						{
							l=653;
							p=194+102*i+r;
							t=0;
							if(sys_sav_tbl[tmp]>=0)
							{
								t=app.sys_save[sys_sav_tbl[tmp]];
							}
							if(k==3 && (app.btl_jump!=0 || app.title_jump!=0))
							{
								if(japan)
								{
									drawString_sub(app,"－－－", x+l,y+p, j);
								}
								else
								{
									drawString_sub(app,"------", x+l,y+p, j);
								}
							}
							else if(japan)
							{
								drawString_sub(app,opt_dat_str[tmp][t], x+l,y+p, j);
							}
							else
							{
								drawString_sub(app,e_opt_dat_str[tmp][t], x+l,y+p, j);
							}
						}
						if(k==4)
						{
							vol_gage_draw(app, app.sys_save[2],100,x+359,y+185+r,504);
						}
						if(k==5)
						{
							vol_gage_draw(app, app.sys_save[KEY_DIR_12],100,x+359,y+185+102+r,504);
						}
					}
				}


				if(app.menu_pos_add_x!=0)
				{
					req_flush(1);
					g2d_req_init(layer_zoom[cam_layer]);
					clip_enable_flg=true;
				}

				draw_ptn_sub2(app, 265, 10-app.sysTim/4%4, 288, 100, 100, 0, 70,100, 0,0,0,0,0,0);
				sys_key_req(KEY_DIR_SC_UP, 10,290, KEY_DIR_ANA_ALL, 60, 1, 2);
				draw_ptn_sub2(app, 266, 900+app.sysTim/4%4, 288, 100, 100, 0, 70,100, 0,0,0,0,0,0);
				sys_key_req(KEY_DIR_SC_DN, 895,290, KEY_DIR_ANA_ALL, 60, 1, 2);

				__setColor(app,0xffffff);
				setShadowColor(app,0);
				s=string.Empty;
				if(shared_data.crack_flg!=0)
				{
					s+="a";
				}
				if(app.selEqu == 0)
				{
					drawString_sub(app,ver_str+s, KEY_DIR_26,610, 8);
					sys_key_req(KEY_DIR_11,KEY_DIR_16,595, 150, KEY_DIR_MENU, 1, 2);
				}
				else
				{
					if(japan)
					{
						drawString_sub(app,"Build:2017/02/23 16:40", KEY_DIR_26,610, 8);
					}
					else
					{
						drawString_sub(app,"Build: 2017/02/23 16:40", KEY_DIR_26,610, 8);
					}
					sys_key_req(KEY_DIR_11,KEY_DIR_16,595, 306, KEY_DIR_MENU, 1, 2);
				}

				if(app.selSubMnu !=0 && app.selSubMnu == 1)
				{
					fillRectRGB(0,0,960,640, 0x7f000000, 0,1);
					if(app.selOpt==6)
					{
						if(japan)
						{
							sel_window_draw(app,8,205,menu_sel_str_tbl[8],menu_sel_ans_str_tbl[8],2,(app.selAsk+1)&1,KEY_DIR_1,1);
						}
						else
						{
							sel_window_draw(app,8,205,e_menu_sel_str_tbl[8],e_menu_sel_ans_str_tbl[8],2,(app.selAsk+1)&1,KEY_DIR_1,1);
						}
					}
					else
					{
						if(japan)
						{
							sel_window_draw(app,8,205,menu_sel_str_tbl[9],menu_sel_ans_str_tbl[9],2,(app.selAsk+1)&1,KEY_DIR_1,1);
						}
						else
						{
							sel_window_draw(app,8,205,e_menu_sel_str_tbl[9],e_menu_sel_ans_str_tbl[9],2,(app.selAsk+1)&1,KEY_DIR_1,1);
						}
					}
				}

				drawButtonEula(app);

			}

		 }
