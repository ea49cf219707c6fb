#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine;
using System.Linq;
#pragma warning disable 0219
#pragma warning disable 0168
#pragma warning disable 0414

public partial class gameSystem{
	// キー番号 -> キーのビット
	private static long[] key_def_tbl = System.Linq.Enumerable.Range(0, 64).Select(n => 1L << n).ToArray();
	// タイトルメニュー: タイトル画面のボタン (selNum 0..5) と同じ文字 (2 は ttlDsp 0 の間は灰色)
	private static string[] title_str_tbl = { "ＮＥＷ　ＧＡＭＥ", "ＣＯＮＴＩＮＵＥ", "ＬＯＡＤ　ＧＡＭＥ", "ＯＰＴＩＯＮ", "ＨＥＬＰ", "ＲＥＶＩＥＷ" };
	private static string[] e_title_str_tbl = { "New Game", "Continue", "Load Game", "Option", "Help", "Review" };
	// 図鑑の見出し (マーカー -2-n の n、-13 まで): 文字は失われた。英語は chk_name_idx が名前の頭文字で
	// 見出しを探す: 名前不明の印 "???" の頭文字の 1 つ (見出しが無いと「次の見出し」が空の表を読む)
	private static string[] zukan_kasira_str = fill_tbl(12, "");
	private static string[] e_zukan_kasira_str = { "?" };
	private static string[] otomon_zukan_kasira_str = zukan_kasira_str;
	private static string[] e_otomon_zukan_kasira_str = e_zukan_kasira_str;
	private void menu_zukan_ret( GameLib app ){
		
		if( app.efe_draw_flg == 0 ){
			if( app.selUse != 0 ){
				app.selUse = 0;
				return;
			}
			
			app.genCnt = 0;
			app.sftKeyChg2 = 0;
			if( app.otomon_haken_flg ){
				app.otomon_haken_flg = false;
				app.otomon_zukan_flg = false;
				app.selAsk = 0;
				app.selOdr = 0;
				app.selOpt = 0;
				app.selMnu = 8;
				
				otomon_img_del( app );
				}
			else if( app.otomon_zukan_flg ){
				app.sub_cock_draw_cancel_flg = 0;
				
				app.selEqu = 0;
				app.selOpt = 0;
				app.selOdr = 0;
				app.selOptSta = 1;
				
				app.otomon_zukan_flg = false;
				app.selMnu = KEY_DIR_4;
				otomon_img_del( app );
				
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				}
			else{
				app.sub_cock_draw_cancel_flg = 0;
				
				zukan_mon_img_del( app, 0 );
				app.selMnu = 7;
				sel_ctrl_sub_init( app, 2, app.selSys, 8, 4, 1 );
				}
			
			kill_menu();
			}
		else{
			menu_ret_snd_cancel_flg = 1;
			}
		}
	
	private int zukan_no_get( GameLib app, int idx ){
		int i;
		for( i=0; i<mon_zukan_atama_tbl_w_len; i++ ){
			if( mon_zukan_atama_tbl_w[i] > idx ) break;
			}
		return( idx - (i-1) );
		}
	
	private void zukan_mon_img_get( GameLib app, int img_no, int idx, float scalex, float scaley, float scalez ){
		int cmbi = img_no < 0 ? -1 : ( img_no & 255 );
		int color1 = ( img_no >> 8 ) & 255;
		
		btl_mon_fbx_road( app, cmbi, color1, idx, -2 );
		if( GSYS.cobj_data_obj[9+idx] != null ){
			M_postScale( 9+idx, scalex,scaley,scalez );
			}
		}
	
	private void otomon_img_get( GameLib app, int img_no, int pal, float scalex, float scaley, float scalez ){
		
		btl_mon_fbx_road( app, 100+img_no, pal, 0, -2 );
		if( GSYS.cobj_data_obj[9] != null ){
			M_postScale( 9, scalex,scaley,scalez );
			}
		}
	
	private void zukan_mon_img_del( GameLib app, int idx ){
		
		deleteGameObjectRec( 9+idx );
		deleteTexRec( 108+idx );
		
		keep_read_tex_name_reset();
		GSYS.res_unload_req_flg = 1;
		}
	
	private void otomon_img_del( GameLib app ){
		deleteGameObjectRec( 9 );
		deleteTexRec( 108 );
		
		keep_read_tex_name_reset();
		GSYS.res_unload_req_flg = 1;
		}
	
	private void menu_zukan_map_init( GameLib app ){
		
		world_map_show_init( app );
		
		app.genCnt = 3;
		
		app.genFlg = 0;
		
		app.selOpt = 0;
		
		app.not_flip_cnt = 1;
		
		add_menu(
			delegate( GameLib app2 ){
				menu_zukan_map_ctrl( app2 );
				},
			
			delegate( GameLib app2 ){
				menu_zukan_draw( app2 );
				},
			
			delegate( GameLib app2 ){
				menu_zukan_map_ret( app2 );
				}
			);
		}
	
	private void menu_zukan_map_ctrl( GameLib app ){
		if( app.genCnt != 0 ){
			app.genCnt--;
			}
		}
	
	private void menu_zukan_map_ret( GameLib app ){
		
		image_delete( app, 1 );
		
		app.zukan_jump_flg = 0;
		
		kill_menu();
		}
	
	private int otomon_haken_chk( GameLib app, int otomon_no ){
		int i;
		int ret = 0;
		
		for( i=0; i<6; i++ ){
			if( app.scr_hensu[3530+i] == 3 && app.scr_hensu[3536+i] == (otomon_no+1) ){
				ret = 1;
				break;
				}
			}
		return( ret );
		}
	
	private int otomon_use_chk( GameLib app, int otomon_no, int msg_draw_flg ){
		int flg = 0;
		
		if( app.scr_hensu[249] == otomon_no ){
			if( japan ){
				if( msg_draw_flg != 0 ){
					dialog( app, "このともモンはパーティメンバーに入っています。" );
					}
				}
			else{
				if( msg_draw_flg != 0 ){
					dialog( app, "This buddy is currently a member of the party." );
					}
				}
			flg = 1;
			}
		else{
			flg = otomon_haken_chk( app, otomon_no );
			if( japan ){
				if( flg != 0 && msg_draw_flg != 0 ){
					dialog( app, "このともモンは現在派遣中です。" );
					}
				}
			else{
				if( flg != 0 && msg_draw_flg != 0 ){
					dialog( app, "This buddy is currently being dispatched." );
					}
				}
			}
		
		return( flg );
		}
	
	private void item_list_draw( GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st ){
		int i;
		int j;
		int k;
		int l;
		int n;
		
		int no;
		int sts = 1;
		int num = 0;
		int pss;
		int ix;
		bool flg;
		int price;
		int hoje;
		int upflg = 0;
		int mainflg = 0;
		int rr = 0;
		int rg = 0;
		int rb = 0;
		int g_alpha = 0;
		int draw_idx;
		
		int iy;
		int addy = 0;
		string str;
		
		int ofx;
		int ofy;
		
		int yofs;
		
		flg = clip_enable_flg;
		
		ofx = x;
		ofy = y;
		num = draw_dip_max;
		
		if( draw_type == KEY_DIR_SC_UP || draw_type == 11 ){
			pss = drag_button_draw_ctrl( 1, ref x, ref y, ref draw_idx_sta );
			}
		else{
			pss = drag_button_draw_ctrl( 0, ref x, ref y, ref draw_idx_sta );
			}
		
		if( pss != 0 ){
			if( draw_idx_sta < list_max-draw_dip_max ){
				draw_dip_max += x_line;
				}
			sts = 0;
			}
		
		pss = KEY_DIR_25;
		if( draw_type == KEY_DIR_SC_UP ) pss = KEY_DIR_28;
		
		int wsx = 100;
		int wsy = 100;
		if( draw_type == 9 || draw_type == 10 ){
			addy = KEY_DIR_2;
			wsx = 80;
			wsy = 89;
			}
		else if( draw_type == 11 || draw_type == KEY_DIR_SC_UP){
			wsx = 81;
			}
		
		if( app.list_camera_cancel == 0 ){
			yofs = xwh;
			if( xwh == 0 ) yofs = wh;
			
			req_flush( 1 );
			g2d_req_init( layer_zoom[cam_layer], (float)( ofx - addy + screen_ofx ), (float)( ofy - screen_ofy ), (float)( yofs * x_line + addy ), (float)( (wht*num/x_line) - (wht-ht) ), (float)( (yofs*x_line+addy)/2 ), (float)( ( (wht*num/x_line) - (wht-ht) ) / 2 ) );
			clip_enable_flg = false;
			x = x - ( ofx - addy + screen_ofx );
			y = y - ( ofy + screen_ofy );
			}
		
		//描画
		draw_idx = draw_idx_sta;
		for( i=0; i<draw_dip_max; i++ ){
			ix = x + (i % x_line) * xwh;
			iy = y + (i / x_line) * wht;
			
			g_alpha = 100;
			
			int cmode;
			int hbf;
			int fflg = 0;
			
			cmode = 1;
			hbf = 1;
			j = 8;
			__setColor( app, 0xFFFFFF );
			setShadowColor( app, 0 );
			
			if( draw_idx == now_sel && sts != 0 && stop_sel != -2 ){
				cmode |= 1<<14;
				__setColor( app, 0xFFFF00 );
				g_alpha = icade_col_par_get();
				}
			
			if( draw_type == 10 ){
				if( list[draw_idx] != -1 && otomon_use_chk( app, list[draw_idx], 0 ) != 0 ){
					g_alpha = g_alpha / 2;
					__setColor( app, 0xB4B4B4 );
					}
				}
			else if( draw_type == 11 ){
				if( draw_idx < list_max ){
					n = chk_jewel_set( app, app.scr_hensu[269+app.show_chr], jewel_idx_get( list[draw_idx] ), 1 );
					k = item_dat_tbl[jewel_idx_get( list[draw_idx] )][2];
					
					
					if( k == 3 ){
						n = chk_jewel_all( app, jewel_idx_get( list[draw_idx] ) );
						k = 1;
						}
					if( n != 0 && k != 0 && k <= n || jewel_size_chk( app, app.scr_hensu[269+app.show_chr], jewel_idx_get( list[draw_idx] ) ) != 0 ){
						cmode |= 1<<15;
						__setColor( app, 0xB4B4B4 );
						g_alpha = g_alpha / 2;
						}
					}
				}
			else if( draw_type == KEY_DIR_SC_UP ){
				if( draw_idx == now_sel ){
					if( app.selEqu == 2 )
						cmode |= 1<<16;
					}
				}
			
			if( draw_idx >= list_max ){
				if( fflg == 0 ){
					if( draw_type == 0 ){
						window_draw( app, ix, iy, wh, ht, 1, 3, 100 );
						}
					else{
						draw_ptn_sub2( app, pss, ix, iy, wsx, wsy, 0, 100,100, 0,0, 0,0, 0,0 );
						}
					}
				else{
					fillRectGradationRGB( ix , iy , wh , ht, rb&0xFF | ( ( rg&0xFF ) << 8 ) | ( ( rr&0xFF) << 16),  rb&0xFF | ( ( rg&0xFF ) << 8 ) | ( ( rr&0xFF) << 16) , 100, 100, 0 );
					}
				}
			else{
				if( fflg == 0 ){
					if( draw_type == 0 ){
						window_draw( app, ix, iy, wh, ht, cmode, hbf, 100 );
						}
					else{
						draw_ptn_sub2( app, pss, ix, iy, wsx, wsy, 0, 100,g_alpha, 0,0, 0,0, 0,0 );
						}
					}
				else{
					fillRectGradationRGB( ix , iy , wh , ht, rb&0xFF | ( ( rg&0xFF ) << 8 ) | ( ( rr&0xFF) << 16),  rb&0xFF | ( ( rg&0xFF ) << 8 ) | ( ( rr&0xFF) << 16) , 100, 100, 0 );
					}
				
				if( sys_key_st >= 0 ){
					sys_key_req( sys_key_st+i, ix, iy, wh, ht, 1,2 );
					}
				
				if( draw_type == 0 ){
//モンスター名称
					drawString_sub( app, draw_str_tbl[list[draw_idx]*3], ix+24, iy+14, 8 );
					
					drawString_sub( app, draw_str_tbl[list[draw_idx]*3+2], ix+24, iy+50, 8 );
					
					__setColor( app, 0xFFFFFF );
//しゅぞくめい
					drawString_sub( app, draw_str_tbl[list[draw_idx]*3+1], ix+24+400, iy+14, 9 );
					}
				else if( draw_type == 9 || draw_type == 10 ){
//図鑑モード
					if( list[draw_idx] > -1 ){
						drawString_sub( app, draw_str_tbl[draw_idx], ix+31, iy+19, 8 );
						if( draw_type == 10 && app.scr_hensu[249] == list[draw_idx] ){
							draw_ptn( app, 336, ix+14, iy+26 );
							}
						if( app.shop_price_list[draw_idx] != 0 && app.otomon_zukan_flg == false ){
							draw_ptn( app, 282, ix, iy );
							}
						}
					else if( list[draw_idx] == -1 ){
						if( japan ){
							drawString_sub( app, "？？？？？？？？？", x+31, iy+19+4, 8 );
							}
						else{
							drawString_sub( app, "???", x+31, iy+19+4, 8 );
							}
						}
					else{
						str = "【{0}】";
						if( japan ){
							if( draw_type == 9 ){
								str = string.Format( str, zukan_kasira_str[list[draw_idx]*-1-2] );
								}
							else{
								str = string.Format( str, otomon_zukan_kasira_str[list[draw_idx]*-1-2] );
								}
							}
						else{
							if( draw_type == 9 ){
								str = string.Format( str, e_zukan_kasira_str[list[draw_idx]*-1-2] );
								}
							else{
								str = string.Format( str, e_otomon_zukan_kasira_str[list[draw_idx]*-1-2] );
								}
							}
						drawString_sub( app, str, x+31, iy+19+4, 8 );
						}
					}
				else if( draw_type == 11 ){
					if( draw_idx < list_max ){
						k = jewel_idx_get( list[draw_idx] );
						draw_ptn_sub2( app, get_item_icon( k ), ix+12, iy+17, 50,50, 0,100,g_alpha, 0,0, 0,0, 0,0 );
						drawString_sub( app, draw_str_tbl[k], ix+44, iy+12, j );
						if( japan ){
							drawString_sub( app, "所持数：", ix+116, iy+42, j );
							}
						else{
							drawString_sub( app, "Stock: ", ix+116, iy+42, j );
							}
						draw_kazu_str_sub( app, get_have_item_num( app, (short)k, 1 ), 1, ix+236, iy+42, 1, j, 16 );
						
						draw_jewel_mini( app, ix+264, iy+16, (item_dat_tbl[k][3]>>8) & 0xFF, item_dat_tbl[k][3] & 0xFF, g_alpha );
						}
					}
				else if( draw_type == KEY_DIR_SC_UP ){
					if( draw_idx < list_max ){
						k = jewel_idx_get( (list[draw_idx]>>6) & 127 );
						draw_ptn_sub2( app, get_item_icon( k ), ix+12, iy+17, 50,50, 0,100,100, 0,0, 0,0, 0,0 );
						draw_ptn_sub2( app, 336, ix+12+18, iy+17+16, 100,100, 0, 100,100, 0,0, 0,0, 0,0 );
						
						drawString_sub( app, draw_str_tbl[k], ix+44, iy+12, j );
						draw_jewel_mini( app, ix+264, iy+16, (item_dat_tbl[k][3]>>8) & 0xFF, item_dat_tbl[k][3] & 0xFF, 100 );
						}
					}
				}
			draw_idx++;
			}
		
		if( app.list_camera_cancel == 0 ){
			req_flush( 1 );
			g2d_req_init( layer_zoom[cam_layer] );
			clip_enable_flg = true;
			}
		}
	
	private int item_list_ctrl( GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode ){
		return( item_list_ctrl_sub( app, now_sel, sel_sta, chk_key_str, chk_key_max, sel_mode, 0 ) );
		}
	
	private int item_list_ctrl_sub( GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode, int slot ){
		int i;
		int drag_ret;
		drag_ret = drag_button_ctrl( slot, ref app.itemIdxSta, ref app.itemIdx, true, 10 );
		if( drag_ret != -1 ){
			i = sel_sta + drag_ret;
			if( sel_mode == 0 ){
				if( now_sel != i ){
					snd_req_sub( app, KEY_DIR_9, 1 );
					now_sel = i;
					}
				else{
					app.joyTrg |= _KEY_DIR_SELECT;
					}
				}
			else{
				now_sel = i;
				app.joyTrg |= _KEY_DIR_SELECT;
				}
			
			return( now_sel );
			}
		
		if( now_sel != app.itemIdx ){
			now_sel = app.itemIdx;
			}
		
		for( i=0; i<chk_key_max; i++ ){
			if( ( app.joyCnt & 1225 ) == 0 ){
				if( ( app.joyTrg & key_def_tbl[chk_key_str+i] ) != 0 ){
					drag_ret = get_sc_key_idx( app.joyTrg & key_def_tbl[chk_key_str+i] ) - chk_key_str;
					if( now_sel != sel_sta+drag_ret ){
						snd_req_sub( app, KEY_DIR_9, 1 );
						
						now_sel = sel_sta+drag_ret;
						}
					else{
						app.joyTrg |= _KEY_DIR_SELECT;
						}
					break;
					}
				}
			}
		
		return( now_sel );
		}
	
	private void dram_roll_item_draw( GameLib app, int drag_id, int x, int y, ref int draw_idx_sta, int stop_sel, int draw_type ){
		setFont( 0, KEY_DIR_14 );
		
		int i;
		int j;
		int k;
		int l;
		int n;
		int no;
		int btnAll;
		int pss = 0;
		int sts = 1;
		int num = 0;
		int ix;
		bool flg;
		
		int iy;
		int line_y;
		string str;
		
		int ofx;
		int ofy;
		int ram_color;
		int ram_color_tbl = 75;
		
		int draw_idx;
		
		int gyo;
		int draw_num;
		
		int addx;
		short[] list;
		string[] list_str;
		short[] list_icon;
		
		int rr;
		int rg;
		int rb;
		
		int rr2;
		int rg2;
		int rb2;
		
		gyo = drag_btn_gyo[drag_id];
		btnAll = drag_btn_list_all_num[drag_id];
		
		list = dram_roll_list[drag_id];
		list_str = dram_roll_str_list[drag_id];
		list_icon = dram_roll_icon_list[drag_id];
		
		if( app.sys_save[63] != 0 ) ram_color_tbl = 100;
		if( dram_roll_move_flg[drag_id] == 0 ){
			fillRectRGB( x+1 , y+1 , dram_roll_width[drag_id]-2, dram_roll_height[drag_id]-2, win_col_tbl[4][0] | ( ( 255*ram_color_tbl/100 &0xFF ) << 24 ), 0, 1 );
			}
		else{
			fillRectRGB( x+1 , y+drag_key_area_ofy[drag_id] + (drag_btn_select_idx[drag_id]*drag_btn_height[drag_id]) + 1, dram_roll_width[drag_id]-2, drag_btn_height[drag_id]-2, win_col_tbl[4][0] | ( ( 255*ram_color_tbl/100 &0xFF ) << 24 ), 0, 1 );
			}
		
		addx = x;
		iy = y;
		ofx = x;
		ofy = y;
		num = drag_btn_gyo[drag_id];
		
		y = y + (drag_key_area_ofy[drag_id]);
		pss = dram_button_draw_ctrl( drag_id, ref x, ref y, ref draw_idx_sta );
		
		if( pss != 0 ){
			gyo++;
			sts = 0;
			}
		
		if( app.list_camera_cancel == 0 ){
			req_flush( 1 );
			g2d_req_init( layer_zoom[cam_layer], (float)( addx+screen_ofx ), (float)( ofy+1 - screen_ofy ), (float)( dram_roll_width[drag_id] ), (float)( (dram_roll_height[drag_id]-2) ), (float)( (dram_roll_width[drag_id])/2 ), (float)( ( (dram_roll_height[drag_id]-2) ) / 2 ) );
			
			
			clip_enable_flg = false;
			x = x - ( addx + screen_ofx );
			y = y - ( ofy+1 + screen_ofy );
			}
		
		//描画
		draw_idx = draw_idx_sta;
		for( i=0; i<(gyo); i++,draw_idx++ ){
			if( dram_roll_move_flg[drag_id] != 0 ){
				if( i != gyo/2 ) continue;
				}
			
			line_y = y + (i)*drag_btn_height[drag_id];
			
			if( draw_idx >= btnAll ){
				for( ; draw_idx >= btnAll; draw_idx = draw_idx - btnAll );
				}
			else if( draw_idx < 0 ){
				for( ; draw_idx < 0; draw_idx = draw_idx + btnAll );
				}
			
			ram_color = 100;
			
			no = 0;
			j = 9;
			__setColor( app, 0xFFFFFF );
			setShadowColor( app, 0 );
			if( drag_btn_select_idx[drag_id] == -1 || i == drag_btn_select_idx[drag_id] ){
				if( sts != 0 && stop_sel != -2 ){
					__setColor( app, 0xFFFF00 );
					}
				}
			
			if( draw_type == 1 ){
				if( list[draw_idx] == 2 ){
					if( app.ttlDsp == 0 ){
						__setColor( app, 0x949494 );
						ram_color = 50;
						}
					}
				str = string.Empty;
				if( japan ){
					str = str + title_str_tbl[(short)list[draw_idx]];
					}
				else{
					str = str + e_title_str_tbl[(short)list[draw_idx]];
					}
				drawString_sub( app, str, x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, j );
				}
			else if( draw_type == 2 ){
				if( app.shop_item_list[draw_idx] == 1 ){
					__setColor( app, 0x949494 );
					ram_color = 50;
					}
				str = list_str[(short)list[draw_idx]];
				
				int l_icon = list_icon[(short)list[draw_idx]];
				drawString_sub( app, str, x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, j );
				draw_ptn_sub2( app, l_icon, x+30-5, line_y+5, 100,100, 0, 100,ram_color, 0,0, 0,0, 0,0 );
				}
			else if( draw_type == 3 ){
				drawString_sub( app, ""+list_str[draw_idx], x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, j );
				}
			else if( draw_type == 4 ){
				draw_kazu_str_sub( app, (short)list[draw_idx], 1, x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, 1,j, 19 );
				}
			else if( draw_type == 5 ){
				if( list[draw_idx] > -1 ){
					drawString_sub( app, list_str[draw_idx], x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, j );
					}
				else if( list[draw_idx] == -1 ){
					if( japan ){
						drawString_sub( app, "？？？？？？？？？", x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, j );
						}
					else{
						drawString_sub( app, "???", x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, j );
						}
					}
				else{
					str = "【{0}】";
					if( japan ){
						str = string.Format( str, zukan_kasira_str[(short)list[draw_idx]*-1-2] );
						}
					else{
						str = string.Format( str, e_zukan_kasira_str[(short)list[draw_idx]*-1-2] );
						}
					drawString_sub( app, str, x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, j );
					}
				}
			else{
				drawString_sub( app, ""+list_str[draw_idx], x+(dram_roll_width[drag_id]/2), line_y+(drag_btn_height[drag_id]/2)-13, j );
				}
			}
		
		if( app.list_camera_cancel == 0 ){
			req_flush( 1 );
			g2d_req_init( layer_zoom[cam_layer] );
			clip_enable_flg = true;
			}
		
		if( dram_roll_move_flg[drag_id] == 0 ){
			i = (dram_roll_height[drag_id]*30/100);
			fillRectGradationRGB( addx+2,iy+2,dram_roll_width[drag_id]-4,i, 2627341, 2627341, 100, 0, 0 );
			fillRectGradationRGB( addx+2,(iy+dram_roll_height[drag_id]-2)-i,dram_roll_width[drag_id]-4,i, 2627341, 2627341, 0,100, 0 );
			
			window_draw( app, addx-9, iy-4, dram_roll_width[drag_id]+18, dram_roll_height[drag_id]+8, 16, 11, 100 );
			}
		else{
			window_draw( app, addx-9, iy-4 + drag_key_area_ofy[drag_id] + (drag_btn_select_idx[drag_id]*drag_btn_height[drag_id]), dram_roll_width[drag_id]+18, drag_btn_height[drag_id]+8, 16, 11, 100 );
			}
		
		rg = iy + drag_key_area_ofy[drag_id] + (drag_btn_select_idx[drag_id]*drag_btn_height[drag_id]);
		
		rr = ((dram_roll_width[drag_id]+2)*65535/8);
		rr2 = ((rr*100)+58982)/65535;
		draw_ptn_sub2( app, 205, addx-1, rg+3, rr2,100, 0, 100, icade_col_par_get_sub( 2, app.sysTim ), 0,0, 0,0, 0,0 );
		
		setFont( 0, KEY_DIR_10 );
		}
	
	private int dram_item_list_ctrl( GameLib app, int drag_id, long key ){
		int i;
		int drag_ret;
		int gyo;
		int x = 0;
		int y = 0;
		
		gyo = drag_btn_gyo[drag_id];
		drag_ret = dram_button_ctrl( drag_id, ref x, ref y, true, key );
		
		if( drag_ret != -1 ){
			i = (x) + drag_ret;
			if( i >= drag_btn_list_all_num[drag_id] ){
				i = i - drag_btn_list_all_num[drag_id];
				}
			app.joyTrg |= 1024;
			return( i );
			}
		
		i = y;
		
		return( i );
		}
	}
