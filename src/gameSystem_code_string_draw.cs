using System;
using System.Text;

/*
 *
 * ゲームシステム
 *
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using UnityStandardAssets.ImageEffects;

using UnityEngine.Video;
#if UNITY_2018_2_OR_NEWER
using UnityEngine.Networking;
#endif

public partial class gameSystem {
	// Escape points that depend on scr_hensu[268]: a map_escape_tbl row {9999, start, count} names
	// count entries from start. ex_idx = scr_hensu[268] - 1 of the entry; ex = {map, x tile, y tile,
	// next scr_hensu[260] or -1}. No map_escape_tbl row uses it yet, so both hold no entries.
	private short[][] map_escape_ex_tbl = new short[0][];
	private short[] map_escape_ex_idx_tbl = new short[0];

	private int _code_drawString( GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt, int addH = 0, int strW = 0 )
	{
		int i;
		int j;
		int k;
		int l;
		int m;
		int n;
		int o;
		int p;
		int a;
		int b;
		int w;
		int muki;
		int tmpworp;
		char c;
		int ret = 0;
		int pp=0;
		int xx;
		int put_char;
		int put_all;
		int put_color;
		int keta;
		string menustr1;
		string menustr2;
		int menustr_idx;
		int menustr_max;
		int q1;
		int q;
		bool boo1;
		bool bo;

		int len_work = 0;
		StringBuilder sb = new StringBuilder();
		bool line_feed = false;
		if (addH == 0)	addH = app.fontHeight;
		if ( len == 0 ) len = SYS_KEY_BUTTON_OFF;
		q1 = 0;
		xx = x;
		put_char = (put_flg & 0x7000) >> KEY_DIR_SC_UP;
		put_all = put_flg & 0xff;
		put_color = (put_flg & 0xf00) >> 8;
		put_flg &= 0x8000;
		menustr1 = string.Empty;
		menustr2 = string.Empty;
		keta = 0;
		if ( put_flg > 0 && put_all != 0 )
		{
			x -= (get_str_width( menustr ) >> 1);
		}
		menustr_max = menustr.Length;
		string tmpmenustr = menustr;
		for ( menustr_idx = start, len_work = 0;menustr_idx < menustr_max && len_work < len;menustr_idx++, len_work++ )
		{
			c = tmpmenustr[ menustr_idx ];
			if (line_feed)
			{
				line_feed = false;
				menustr_idx--;
				c = '\n';
			}
			switch ( c )
			{
				case '\n':	// 改行
					if ( put_cnt != 65534 && menustr1.Length > 0 ) {
						code_string_draw( app, menustr1 , x , y , put_color , put_all , put_char );
					}
					y += addH;
					x = xx;
					menustr1 = string.Empty;
					break;
				case '%':	// 外部コード文字列
					c = tmpmenustr[menustr_idx = menustr_idx + 1];

					if (tmpmenustr.Length > menustr_idx + 1 && tmpmenustr[menustr_idx + 1] >= '0' && tmpmenustr[menustr_idx + 1] <= '9')
					{
						i = tmpmenustr[menustr_idx + 1] - KEY_DIR_SHARP;
					}
					else
					{
						i = 0;
					}

					menustr_idx++;

					char ch;
					switch ( c )
					{
						case '@':	// 文字カーソル点滅用
							if ( put_cnt != 65534 )
							{
								pp = 0;
								m = app.uin_cnt & 1;
								m *= 2;

								app.uin_posi[app.uin_cnt / 2][m] = (short)(get_str_width( menustr1 ) + x);
								app.uin_posi[app.uin_cnt / 2][m + 1] = (short)y;

								if ( app.uin_cnt % 2 == 0 )
								{
									if ( app.sel_idx == app.uin_cnt / 2 )
									{
										put_char = 2;
									}
								}
								app.uin_cnt++;
								if ( put_cnt < 65535 )
								{
									app.scr_msg_put_cnt = app.scr_msg_cnt_max;
									put_cnt = 1980;
								}
							}
							menustr_idx--;
							break;
						case '~':
							menustr_idx+=2;
							break;
						case 'D':
						case 'F':
						case 'U':
						case 'f':
							app.str_num_idx = menustr_idx + 1;
							j = 0;
							switch ( c )
							{
								case 'F':
								case 'f':
									{
										i = str_num_get( app, menustr, app.str_num_idx, ",)" );
										j = str_num_get( app, menustr, app.str_num_idx, ",)" );
									}
									break;
								default:
									{
										i = str_num_get( app, menustr, app.str_num_idx, ")" );
									}
									break;
							}
							menustr_idx = app.str_num_idx - 1;
							if ( put_cnt >= 65534 && ( app.mes_flg_bit & ( 1 << app.mes_flg_cnt ) ) == 0 )
							{
								switch ( c )
								{
									case 'U':
										j = 1;
										break;
									case 'f':
										j = j + app.scr_flg[ i ];
										break;
								}
								scr_flg_set( app, i, j );
								app.chrMakChk = true;	// キャラ作成もチェック
								app.mes_flg_bit |= ( 1 << app.mes_flg_cnt );
								app.mes_flg_cnt++;
							}
							break;
						case 'A':
						case 'H':	// 変数演算 A:計算して設定 H:そのまま設定
							app.str_num_idx = menustr_idx + 1;
							i = str_num_get( app, menustr, app.str_num_idx, ",)" );
							j = str_num_get( app, menustr, app.str_num_idx, ",)" );
							menustr_idx = app.str_num_idx - 1;
							if ( put_cnt >= 65534 && ( app.mes_hen_bit & ( 1 << app.mes_hen_cnt ) ) == 0 )
							{
								switch ( c )
								{
									case 'A':
										j += app.scr_hensu[ i ];
										j = hensu_min_max_chk( i ,j );
										break;
								}
								scr_hensu_set( app, i, j );
								app.chrMakChk = true;	// キャラ作成もチェック
								app.mes_hen_bit |= ( 1 << app.mes_hen_cnt );
								app.mes_hen_cnt++;
							}
							break;
						case 'W':	// 変数表示
							sb.Append(menustr1);
							sb.Append(NumKeta(app, app.code_put_work[i] , keta ));
							menustr1 = sb.ToString();
							sb.Length = 0;
							break;
						case 'w':
							o = 0;
							if (i >= 2)
							{
								i = i - 2;
								o = 1;
							}
							sb.Append(menustr1);
							sb.Append(StrKeta(app, app.code_put_work_str[i] , keta));
							menustr1 = sb.ToString();
							sb.Length = 0;
							if(o == 0)
							{
								x -= (get_str_width( menustr1 ) >> 1);
							}
							if (app.scr_hensu[ 318 ] != 0)
							{
								if ( put_cnt != 65534 )
								{
									put_color = app.item_col_idx;
									if(app.tbox_wep_idx > 0)
									{
										j = get_wep_slot_num(app, (short)(app.scr_hensu[1700 + app.tbox_wep_idx -1] >> 8 & 0xff));
										if(j > 0)
										{
											wep_option_draw(app, 480 - (j -1) * 60 , 316, (short)(app.scr_hensu[1700 + app.tbox_wep_idx -1] >> 8 & 0xff), 3);
										}
									}
								}
							}
							break;
						case 'C':	// 色変更
							if ( put_cnt != 65534 && put_flg == 0 && menustr1.Length > 0 )
							{
								if(put_all != 0)
								{
									x = 480 - (app.cur_msg_len / 2);
									if ( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 ) {
										x = 480 - (app.cur_msg_len / 2);
									}
									app.cur_msg_len = 0;
									put_all = 0;
								}
								code_string_draw( app, menustr1 , x , y + pp, put_color , put_all , put_char );
								x += get_str_width( menustr1 );
								menustr1 = string.Empty;
							}
							else if(put_all != 0)
							{
								put_all = 0;
								x = 480 - (app.cur_msg_len / 2);
								if ( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 ) {
									k = app.uin_cnt_max - 2;
									if ( k >= 0 )
									{
										x =	sel_btn_pos_tbl[k , 0 ] + app.uin_cnt / 2 * sel_btn_pos_tbl[k , 2 ] + sel_btn_pos_tbl[k , 1 ] / 2 - app.cur_msg_len / 2 - app.cur_msg_len / 2;
									}
								}
								app.cur_msg_len = 0;
							}
							if ( i == 7 )
							{
								if ( put_cnt != 65534 && app.item_col_idx2 != -1 )
								{
									if(app.scr_hensu[ 318 ] == 0){
										draw_ptn_sub(app,  app.item_col_idx2 , x , y + pp - 8 , 60, 60 , 0);
									}
									else
									{
										draw_ptn_sub(app,  app.item_col_idx2 , x , y + pp - 6 - 8 , 60, 60 , 0);
									}
									x += KEY_DIR_31;
								}
								put_color = app.item_col_idx;
							}
							else
							{
								put_color = i;
							}
							put_flg = 0x8000;
							break;
						case 'Y':
							if ( put_cnt != 65534 && put_flg == 0 && menustr1.Length > 0 )
							{
								if(put_all != 0)
								{
									x = 480 - (app.cur_msg_len / 2);
									if ( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 ) {
										x = 480 - (app.cur_msg_len / 2);
									}
									app.cur_msg_len = 0;
									put_all = 0;
								}
								code_string_draw( app, menustr1 , x , y + pp, put_color , put_all , put_char );
								x += get_str_width( menustr1 );
								menustr1 = string.Empty;
							}
							else if(put_all != 0)
							{
								put_all = 0;
								x = 480 - (app.cur_msg_len / 2);
								if ( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 ) {
									k = app.uin_cnt_max - 2;
									if ( k >= 0 )
									{
										x =	sel_btn_pos_tbl[k , 0 ] + app.uin_cnt / 2 * sel_btn_pos_tbl[k , 2 ] + sel_btn_pos_tbl[k , 1 ] / 2 - app.cur_msg_len / 2 - app.cur_msg_len / 2;
									}
								}
								app.cur_msg_len = 0;
							}
							if ( i == 0 )
							{
								if ( put_cnt != 65534 )
								{
									draw_ptn_sub(app,  332 , x , y + pp , 100, 100 , 0);
									x += KEY_DIR_31;
								}
							}
							else if ( i == 1 && put_cnt != 65534 )
							{
								if(japan){
									draw_ptn_sub(app,  293 , x , y + pp , 100, 100 , 0);
								}
								else{
									draw_ptn_sub(app,  293 , x , y + pp + 2 , 90, 90 , 0);
								}
								x += KEY_DIR_31;
							}
							put_flg = 0x8000;
							break;
						case 'G':	// メッセージ表示基準変更
							x = 480;
							if ( app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2 ) {
								x = 480;
							}
							put_flg = 0;
							put_all = 1;
							app.cur_center_flg = 1;
							if ( put_cnt < 65534 && i == 0 ) {
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}
							break;
						case 'B':	// ボールド表示切り替え
							if ( put_cnt != 65534 && put_flg == 0 && menustr1.Length > 0 ) {
								code_string_draw( app, menustr1 , x , y + pp , put_color , put_all , put_char );
								x += get_str_width( menustr1 );
								menustr1 = string.Empty;
							}
							put_char = i;
							put_flg = 0x8000;
							break;
						case 'K':	// 获得金币
							ch = tmpmenustr[ menustr_idx ];
							if ( ch == '(' )
							{
								app.str_num_idx = menustr_idx + 1;
								i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								menustr_idx = app.str_num_idx - 1;
								if ( put_cnt >= 65534 && app.mes_medal_flg == 0 )
								{
									sint_add( app, app.scr_hensu, 255, i );

									// 金币增益
									if ( i > 0 ) {
										if(get_have_item_num( app , 386 , 1 ) > 0){
											sint_add( app, app.scr_hensu, 255, i * get_have_item_num( app , 386 , 1 ));
										}
									}

									if ( sint_get( app, app.scr_hensu, 255 ) >= 99999 )
									{
										sint_set( app, app.scr_hensu, 255 , 99999 );
									}
									else if ( sint_get( app, app.scr_hensu, 255 ) < 0 )
									{
										sint_set( app, app.scr_hensu, 255 , 0 );
									}
									// 获得或使用了多少的分
									if ( i < 0 ) {
										sint_add( app, app.scr_hensu, 1007, i * -1);
										if(sint_get( app, app.scr_hensu, 1007) > 99999999 ) {
											sint_set( app, app.scr_hensu , 1007, 99999999 );
										}
									}
									app.mes_medal_flg = 1;
								}
							}
							break;
						case 'h':	// 頭像表示
							if ( put_cnt >= 65534 )
							{
								i = int_Parse(menustr.Substring(menustr_idx, 1));
								j = int_Parse(menustr.Substring(menustr_idx + 1, 2));

								if ((i != 3) || (app.bup_all_clr_flg == 0))
								{
									if (i == 3)
									{
										for (q = 0; q < 3; q++)
										{
											app.face_type[q] = 0;
											app.mouth_type[q] = 0;
											app.tere_type[q] = 0;
										}
										app.bup_all_clr_flg = 1;
									}
									else
									{
										q = i;
										if (q > 3) q = (q - 4) % 3;
										app.face_type[q] = 0;
										app.mouth_type[q] = 0;
										app.tere_type[q] = 0;
									}
									if (i > 3)
									{
										i = i - 4;
										app.tere_type[i] = 1;
									}
									if ((i == 3) || (app.bupOldNum[i] != j))
									{
										bup_set(app,j, i);
									}
									else
									{
										app.cptDrw |= (1 + 512);
										if (app.bupOldNum[i] != 0 && app.bupOldNum[i] < KEY_DIR_SC_DN)
										{
											app.bup_active_pos = (short)i;
										}
									}
								}
							}
							menustr_idx = menustr_idx + 2;
							break;
						case 'l':	// 表情表示
							if ( put_cnt >= 65534 )
							{
								i = int_Parse(menustr.Substring(menustr_idx, 1));
								j = int_Parse(menustr.Substring(menustr_idx + 1, 2));

								if( (i != 3 ) || ( app.bup_all_clr_flg == 0 ) )
								{
									if ( i == 3 )
									{
										for ( q = 0 ; q < 3 ; q++ )
										{
											app.face_type[ q ] = 0;
											app.mouth_type[ q ] = 0;
											app.tere_type[ q ] = 0;
											app.face_sub_type[ q ] = 0;
											app.mouth_sub_type[ q ] = 0;
										}
										app.bup_all_clr_flg = 1;
									}
									else
									{
										q = i;
										if ( q > 3 )
										{
											q = q - 4;
											q = q % 3;
										}
										app.face_type[ q ] = 0;
										app.mouth_type[ q ] = 0;
										app.tere_type[ q ] = 0;
										app.face_sub_type[ q ] = 0;
										app.mouth_sub_type[ q ] = 0;

										app.face_type[ q ] = (sbyte)Int32.Parse( menustr.Substring(menustr_idx + 3, 2));
										app.mouth_type[ q ] = (sbyte)Int32.Parse( menustr.Substring(menustr_idx + 5, 2));
									}
									if ( i > 3 )
									{
										if ( i >= 7 )
										{
											i = i - 7;
											app.tere_type[ i ] = 2;	// モザイク処理
											app.face_sub_type[ i ] = (sbyte)(app.face_type[ i ] / 10);
											app.mouth_sub_type[ i ] = (sbyte)(app.mouth_type[ i ] / 10);
											app.face_type[ i ] = (sbyte)(app.face_type[ i ] % 10);
											app.mouth_type[ i ] = (sbyte)(app.mouth_type[ i ] % 10);
										}
										else
										{
											i = i - 4;
											app.tere_type[ i ] = 1;	// 照れ顔
										}
									}
									if ( i == 3 || app.bupOldNum[ i ] != j )
									{
										bup_set( app, j , i );	// 顔の表情変更
									}
									else
									{
										app.cptDrw |= 1 + 512;
										if ( app.bupOldNum[ i ] != 0 && app.bupOldNum[ i ] < KEY_DIR_SC_DN ) {
											app.bup_active_pos = (short)i;
										}
									}
								}
							}
							menustr_idx = menustr_idx + 6;
							break;

						case 'E':	// 画面エフェクト
							q1 = 1;
							ch = tmpmenustr[ menustr_idx ];
							if ( app.efe_draw_flg == 0 )
							{
								if ( ch == '(' )
								{
									app.str_num_idx = menustr_idx + 1;
									j = str_num_get( app, menustr, app.str_num_idx, ",)" );
									i = str_num_get( app, menustr, app.str_num_idx, ",)" );
									l = str_num_get( app, menustr, app.str_num_idx, ",)" );
									m = str_num_get( app, menustr, app.str_num_idx, ",)" );
									n = str_num_get( app, menustr, app.str_num_idx, ",)" );
									menustr_idx = app.str_num_idx - 1;
									if ( put_cnt >= 65534 )
									{
										efe_set( app, j, i, l, m, n );
									}
								}
								else
								{
									if ( put_cnt >= 65534 )
									{
										i = Int32.Parse(menustr.Substring(menustr_idx, 1));
										efe_set( app, i, Int32.Parse(menustr.Substring(menustr_idx + 1, 2)), Int32.Parse(menustr.Substring(menustr_idx + 3, 2)), Int32.Parse(menustr.Substring(menustr_idx + 5, 2)), Int32.Parse(menustr.Substring(menustr_idx + 7, 2)));
									}
									menustr_idx = menustr_idx + 8;
								}
								if ( put_cnt >= 65534 )
								{
									if ( app.efe_draw_next_bg == 99 )
									{
										app.efe_draw_next_bg = 0;
									}
									else if ( app.efe_draw_next_bg == 9 )
									{
										app.efe_draw_next_bg = app.scr_hensu[ 1090 ];
									}
								}
							}
							else
							{
								if ( put_cnt >= 65534 && ( app.efe_draw_flg & 0x80 ) == 0 ) {
									disp_efe_ctrl( app );
									if ( ( app.efe_draw_flg & 0x80 ) != 0 && app.efe_draw_key_wait != 0 ) {
										app.efe_draw_key_wait = 2;
									}
								}
								if ( ch == '(' )
								{
									app.str_num_idx = menustr_idx + 1;
									str_num_get( app, menustr, app.str_num_idx, ")" );
									menustr_idx = app.str_num_idx - 1;
								}
								else
								{
									menustr_idx = menustr_idx + 8;
								}
							}
							break;

						case 'M':	// 音楽再生
							if ( put_cnt >= 65534 )
							{
								i = Int32.Parse(menustr.Substring(menustr_idx, 1));
								j = Int32.Parse(menustr.Substring(menustr_idx + 1, 2));
								if ( i == 0 )
								{
									if ( app.scr_bgm_req_flg == 0 ) {
										scr_snd_req( app, i, j );
										app.scr_bgm_req_flg = 1;
									}
								}
								else
								{
									if ( app.scr_snd_req_flg == 0 ) {
										scr_snd_req( app, i, j );
										app.scr_snd_req_flg = 1;
									}
								}
							}
							menustr_idx = menustr_idx + 2;
							break;
						case 'N':	// 名前表示変更
							if ( put_cnt >= 65534 )
							{
								i = Int32.Parse(menustr.Substring(menustr_idx, 3));
								if ( app.name_win_cod != i )
								{
									app.name_win_cod = (short)i;
									if ( app.name_win_cod != 999 ) {
										app.name_win_idx = app.name_win_cod;
										if( app.name_win_cod < 11 ) {
											app.bup_active_num = app.name_win_cod;
										}
										else {
											app.bup_active_num = KEY_DIR_SC_DN;
										}
									} else {
										app.bup_active_num = -1;
									}
								}
							}
							menustr_idx = menustr_idx + 2;
							break;
						case 'i':
							ch = tmpmenustr[ menustr_idx ];
							if( ch == '(' ) {
								app.str_num_idx = menustr_idx + 1;
								l = str_num_get( app, menustr, app.str_num_idx, ",)" );
								i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								j = 1;
								if ( app.str_end_cod != ')' ) {
									j = str_num_get( app, menustr, app.str_num_idx, ",)" );
								}
								menustr_idx = app.str_num_idx - 1;
								if ( put_cnt >= 65534 && ( app.item_set_flg & ( 1 << app.item_set_cnt ) ) == 0 )
								{
									app.item_col_idx2 = item_icon_ptn_get( app, item_base_tbl[ l ] + i );
									app.item_col_idx = getColIdxItemTbxPicChangeTbl(item_base_tbl[ l ] + i);
									if(app.item_col_idx == -1){ app.item_col_idx = 10 + l;}
									app.item_chk_cnt = j;
									app.scr_flg[ 1 ] = (sbyte)item_chk( app, item_base_tbl[ l ] + i , 1);
									app.item_set_flg |= ( 1 << app.item_set_cnt );
									app.item_set_cnt++;
								}
							}
							else {
								if ( put_cnt >= 65534 && ( app.item_set_flg & ( 1 << app.item_set_cnt ) ) == 0 )
								{
									i = Int32.Parse(menustr.Substring(menustr_idx, 2));
									app.scr_flg[ 1 ] = (sbyte)item_chk( app, i , 1);
									app.item_set_flg |= ( 1 << app.item_set_cnt );
									app.item_set_cnt++;
								}
								menustr_idx++;
							}
							break;

						case 'I':	// 所持品を消費
							ch = tmpmenustr[ menustr_idx ];
							if( ch == '(' )
							{
								app.str_num_idx = menustr_idx + 1;
								l = str_num_get( app, menustr, app.str_num_idx, ",)" );
								i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								j = 1;
								if ( app.str_end_cod != ')' ) {
									j = str_num_get( app, menustr, app.str_num_idx, ",)" );
								}
								menustr_idx = app.str_num_idx - 1;
								if ( put_cnt >= 65534 && ( app.item_clr_flg & ( 1 << app.item_clr_cnt ) ) == 0 )
								{
									app.item_col_idx2 = item_icon_ptn_get( app, item_base_tbl[ l ] + i );
									app.item_col_idx = getColIdxItemTbxPicChangeTbl(item_base_tbl[ l ] + i);
									if(app.item_col_idx == -1){ app.item_col_idx = 10 + l;}
									app.item_chk_cnt = j;
									app.scr_flg[ 1 ] = (sbyte)item_chk( app, item_base_tbl[ l ] + i , 0);
									app.item_clr_flg |= ( 1 << app.item_clr_cnt );
									app.item_clr_cnt++;
								}
							}
							else {
								if ( put_cnt >= 65534 )
								{
									i = Int32.Parse(menustr.Substring(menustr_idx, 2));
									if ( ( app.item_clr_flg & ( 1 << app.item_clr_cnt ) ) == 0 )
									{
										app.scr_flg[ 1 ] = (sbyte)item_chk( app, i , 0);
										app.item_clr_flg |= ( 1 << app.item_clr_cnt );
										app.item_clr_cnt++;
									}
								}
								menustr_idx++;
							}
							break;

						case 'j':	// ジャンプ
							app.str_num_idx = menustr_idx + 1;
							app.str_end_cod = '\0';
							int wwww = 0;
							p = wwww;
							o = wwww;
							i = wwww;
							j = wwww;
							if ( put_cnt >= 65534 && app.msg_if_jyoken == -1 )
							{
								app.msg_if_jmp_cnt = 0;
								while ( app.str_end_cod != ')' )
								{
									if ( j == 0 )
									{
										msg_cmd_get( app, menustr, app.str_num_idx, "&:,)" );
										if ( app.msg_num_cnt > 0 )
										{
											if ( app.msg_cmd_str == "FON" )
											{
												if ( ( app.scr_flg[ app.msg_num[ 0 ] ] & 1 ) == 0 )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "FOF" )
											{
												if ( ( app.scr_flg[ app.msg_num[ 0 ] ] & 1 ) != 0 )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "FEQ" )
											{
												if ( app.scr_flg[ app.msg_num[ 0 ] ] != app.msg_num[ 1 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "FDE" )
											{
												if ( app.scr_flg[ app.msg_num[ 0 ] ] < app.msg_num[ 1 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "FSE" )
											{
												if ( app.scr_flg[ app.msg_num[ 0 ] ] > app.msg_num[ 1 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "HEQ" )
											{
												hen_calc_chk( app, app.msg_num[ 0 ] );
												if ( hensu_chk_data_get( app, app.msg_num[ 0 ] , app.msg_num[ 1 ] ) != app.msg_num[ 1 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "HNE" )
											{
												hen_calc_chk( app, app.msg_num[ 0 ] );
												if ( hensu_chk_data_get( app, app.msg_num[ 0 ] , app.msg_num[ 1 ] ) == app.msg_num[ 1 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "HDE" )
											{
												hen_calc_chk( app, app.msg_num[ 0 ] );
												if ( hensu_chk_data_get( app, app.msg_num[ 0 ] , app.msg_num[ 1 ] ) < app.msg_num[ 1 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "HSE" )
											{
												hen_calc_chk( app, app.msg_num[ 0 ] );
												if ( hensu_chk_data_get( app, app.msg_num[ 0 ] , app.msg_num[ 1 ] ) > app.msg_num[ 1 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "HBIT" )
											{
												hen_calc_chk( app, app.msg_num[ 0 ] );
												if ( sint_bit_get( app, app.scr_hensu , app.msg_num[ 0 ] , app.msg_num[ 1 ] , app.msg_num[ 2 ] + 1 ) == 0 )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "IEQ2" )
											{
												a = app.msg_num[ 0 ];
												o = item_base_tbl[ a ] + app.msg_num[ 1 ];
												if ( get_have_item_num( app, (short)o , 0 ) != app.msg_num[ 2 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "IDE2" )
											{
												a = app.msg_num[ 0 ];
												o = item_base_tbl[ a ] + app.msg_num[ 1 ];
												if ( get_have_item_num( app, (short)o , 0 ) < app.msg_num[ 2 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "ISE2" )
											{
												a = app.msg_num[ 0 ];
												o = item_base_tbl[ a ] + app.msg_num[ 1 ];
												if ( get_have_item_num( app, (short)o , 0 ) > app.msg_num[ 2 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "IEQ" )
											{
												a = app.msg_num[ 0 ];
												if ( item_base_tbl[ a ] + app.msg_num[ 1 ] < 339 )
												{
													o = 660 + ( item_base_tbl[ a ] + app.msg_num[ 1 ] );
												}
												else
												{
													o = 600 + ( item_base_tbl[ a ] + app.msg_num[ 1 ] ) - 339;
												}
												if ( ( app.scr_flg[ o ] & 255 ) != app.msg_num[ 2 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "IDE" )
											{
												a = app.msg_num[ 0 ];
												if ( item_base_tbl[ a ] + app.msg_num[ 1 ] < 339 )
												{
													o = 660 + ( item_base_tbl[ a ] + app.msg_num[ 1 ] );
												}
												else
												{
													o = 600 + ( item_base_tbl[ a ] + app.msg_num[ 1 ] ) - 339;
												}
												if ( ( app.scr_flg[ o ] & 255 ) < app.msg_num[ 2 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "ISE" )
											{
												a = app.msg_num[ 0 ];
												if ( item_base_tbl[ a ] + app.msg_num[ 1 ] < 339 )
												{
													o = 660 + ( item_base_tbl[ a ] + app.msg_num[ 1 ] );
												}
												else
												{
													o = 600 + ( item_base_tbl[ a ] + app.msg_num[ 1 ] ) - 339;
												}
												if ( ( app.scr_flg[ o ] & 255 ) > app.msg_num[ 2 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "GEQ" )
											{
												if ( sint_get( app, app.scr_hensu , 308 ) != app.msg_num[ 0 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "GDE" )
											{
												if ( sint_get( app, app.scr_hensu , 308 ) < app.msg_num[ 0 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "GSE" )
											{
												if ( sint_get( app, app.scr_hensu , 308 ) > app.msg_num[ 0 ] )
												{
													i = 1;
												}
											}
											else if ( app.msg_cmd_str == "SKLCHK" )
											{
												if ( sint_bit_get( app, app.scr_hensu , 602 + app.msg_num[ 0 ] * KEY_DIR_1 , KEY_DIR_1 , app.msg_num[ 1 ] + 1 ) == 0 )
												{
													i = 1;
												}
											}
											if ( app.str_end_cod == ':' )
											{
												j = 1;
											}
										}
									}
									else
									{
										app.msg_if_jmp_lavel_adr[ app.msg_if_jmp_cnt ] = 0;
										if ( menustr[ app.str_num_idx ] == '\'' )
										{
											app.msg_if_jmp_lavel_adr[ app.msg_if_jmp_cnt ] = 1;
										}
										o = app.scr_hensu[ 299 ];
										p = str_num_get( app, menustr, app.str_num_idx, "#:,)" );
										n = -1;
										m = n;
										l = n;
										if ( app.str_end_cod == ',' )
										{
											o = p;
											n = str_num_get( app, menustr, app.str_num_idx, ",)" );
											m = str_num_get( app, menustr, app.str_num_idx, ",)" );
											l = str_num_get( app, menustr, app.str_num_idx, ",)" );
											p = str_num_get( app, menustr, app.str_num_idx, "#:,)" );
										}
										app.msg_if_jmp_map[ app.msg_if_jmp_cnt ] = o;
										app.msg_if_jmp_lavel[ app.msg_if_jmp_cnt ] = p;
										app.msg_if_jmp_x[ app.msg_if_jmp_cnt ] = n;
										app.msg_if_jmp_y[ app.msg_if_jmp_cnt ] = m;
										app.msg_if_jmp_muki[ app.msg_if_jmp_cnt ] = l;
										app.msg_if_jmp_cnt++;
										if ( app.str_end_cod == '#' )
										{
											if ( i == 0 )
											{
												if ( app.msg_if_jmp_lavel[ i ] != 0 )
												{
													str_num_get( app, menustr, app.str_num_idx, ")" );
													app.msg_if_jmp_cnt = 1;
												}
												else
												{
													p = o = i = j = 0;
													app.msg_if_jmp_cnt = 0;
												}
											}
											else
											{
												p = o = i = j = 0;
												app.msg_if_jmp_cnt = 0;
											}
										}
									}
								}
								if ( i < app.msg_if_jmp_cnt )
								{
									if ( app.msg_if_jmp_lavel[ i ] != 0 )
									{
										app.msg_if_jyoken = i;
									}
									else
									{
										app.msg_if_jmp_cnt = 0;
									}
								}
							}
							else
							{
								str_num_get( app, menustr, app.str_num_idx, ")" );
							}
							menustr_idx = app.str_num_idx - 1;
							break;
						case 'J':
						case 'R':
							ch = tmpmenustr[ menustr_idx ];
							if ( ch == '(' )
							{
								m = 0;
								app.str_num_idx = menustr_idx + 1;
								j = app.scr_hensu[ 299 ];
								if ( menustr[ app.str_num_idx ] == '\'' )
								{
									m = 1;
								}
								i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								n = -1;
								l = n;
								k = n;
								if ( app.str_end_cod == ',' )
								{
									j = i;
									n = str_num_get( app, menustr, app.str_num_idx, ",)" );
									l = str_num_get( app, menustr, app.str_num_idx, ",)" );
									k = str_num_get( app, menustr, app.str_num_idx, ",)" );
									i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								}
								menustr_idx = app.str_num_idx - 1;
								if ( put_cnt >= 65534 && app.msg_jmp_flg == 0 )
								{
									if ( m != 0 )
									{
										app.msg_jmp_flg = 3;
									}
									else if ( c == 'R' )
									{
										app.msg_jmp_flg = 2;
									}
									else
									{
										app.msg_jmp_flg = 1;
									}
									app.msg_jmp_lavel = i;
									app.msg_jmp_map = j;
									app.msg_jmp_x = n;
									app.msg_jmp_y = l;
									app.msg_jmp_muki = k;
								}
							}
							break;
						case 'c':
							app.str_num_idx = menustr_idx + 1;
							app.str_end_cod = '\0';
							while ( app.str_end_cod != ')' )
							{
								msg_cmd_get( app, menustr, app.str_num_idx, ",)" );
								if ( put_cnt >= 65534 && app.msg_num_cnt > 0 )
								{
									if ( app.msg_cmd_str == "YAD" )
									{
										if ( app.scr_yad_flg == 0 )
										{
											if ( app.msg_num_cnt == 1 )
											{
												for ( a = 0 ; a < 6 ; a++ )
												{
													i = app.scr_hensu[ 269 + a ];
													if ( i >= 0 )
													{
														sint_set2( app, app.scr_hensu, 394 + i, 1115 + i, chr_para_get( app, i , 8 ) );	// HPの現在値をセットアップ（最大値をセット）
														app.scr_hensu[ 410 + i ] = (short)( app.scr_hensu[ 418 + i ] + app.scr_hensu[ 554 + i ] + app.scr_hensu[ 730 + i ] );	// MPの現在値をセットアップ（最大値をセット）
														app.scr_hensu[ 1040 + i ] &= (sbyte)( n = 16384 );				// 状態異常をなしに
														app.scr_hensu[ 800 + i ] = app.scr_hensu[ 792  + i ];
													}
												}
											}
											else
											{
												for ( a = 1 ; a < app.msg_num_cnt ; a++ )
												{
													for ( b = 0 ; b < 6 ; b++ )
													{
														i = app.scr_hensu[ 269 + b ];
														if ( i >= 0 && i == app.msg_num[ a ] )
														{
															sint_set2( app, app.scr_hensu, 394 + i, 1115 + i, chr_para_get( app, i , 8 ) );	// HPの現在値をセットアップ（最大値をセット）
															app.scr_hensu[ 410 + i ] = (short)( app.scr_hensu[ 418 + i ] + app.scr_hensu[ 554 + i ] + app.scr_hensu[ 730 + i ] );	// MPの現在値をセットアップ（最大値をセット）
															app.scr_hensu[ 1040 + i ] &= (sbyte)( n = 16384 );				// 状態異常をなしに
															app.scr_hensu[ 800 + i ] = app.scr_hensu[ 792  + i ];
														}
													}
												}
											}
											otomon_hp_mp_reset( app );
											app.scr_yad_flg = 1;
										}
									}
									else if ( app.msg_cmd_str == "TWIRL" )
									{
										Twirl twirl = new Twirl();
										twirl.effect = GetCamera<UnityStandardAssets.ImageEffects.Twirl>();
										twirl.Init(app.msg_num);
										ImageEffect._list.Add(twirl);
									}
									else if ( app.msg_cmd_str == "VORTEX" )
									{
										Vortex vortex = new Vortex();
										vortex.effect = GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
										vortex.Init(app.msg_num);
										ImageEffect._list.Add(vortex);
									}
									else if ( app.msg_cmd_str == "VIGNETTE" )
									{
										Vignette vignette = new Vignette();
										vignette.effect = GetCamera<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
										vignette.Init(app.msg_num);
										ImageEffect._list.Add(vignette);
									}
									else if ( app.msg_cmd_str == "SEPIA" )
									{
										SepiaTone sepiaTone = new SepiaTone();
										sepiaTone.effect = GetCamera<UnityStandardAssets.ImageEffects.SepiaTone>();
										sepiaTone.Init(app.msg_num);
										ImageEffect._list.Add(sepiaTone);
									}
									else if ( app.msg_cmd_str == "BLOOM" )
									{
										Bloom bloom = new Bloom();
										bloom.effect = GetCamera<UnityStandardAssets.ImageEffects.Bloom>();
										bloom.Init(app.msg_num);
										ImageEffect._list.Add(bloom);
									}
									else if ( app.msg_cmd_str == "PARTICLE" )
									{
										draw_2d_req_init( app );
										draw_2d_req( app, app.msg_num[ 0 ] , app.msg_num[ 1 ] + Screen.width / 2,app.msg_num[ 2 ] + Screen.height / 2);
										int pMax = app.msg_num[3];
										if(pMax == 0) pMax = 2;
										draw_2d_req_draw_sub( app, pMax );
									}
									else if ( app.msg_cmd_str == "CSTC" )
									{
										for ( a = 0 ; a < 6 ; a++ )
										{
											if ( app.scr_hensu[ 269 + a ] == app.msg_num[ 0 ] )
											{
												app.scr_hensu[ 1040 + a ] = 0;
												break;
											}
										}
									}
									else if ( app.msg_cmd_str == "PRSET" )
									{
										tairetu_koritu_chk( app );
									}
									else if ( app.msg_cmd_str == "COF" )
									{
										for ( a = 0 ; a < 6 ; a++ )
										{
											if ( app.scr_hensu[ 269 + a ] == app.msg_num[ 0 ] )
											{
												break;
											}
										}
										if ( a < 6 )
										{
											app.scr_hensu[ 1050 + tairetu_idx_get( app, app.scr_hensu[ 269 + a ] ) ] = -1;
											for ( b = a ; b < 5 ; b++ )
											{
												app.scr_hensu[ 269 + b ] = app.scr_hensu[ 269 + b + 1 ];
											}
											app.scr_hensu[ 269 + b ] = -1;
											b = 0;
											for ( a = 0 ; a < 6 ; a++ )
											{
												if( app.scr_hensu[ 269 + a ] < 0 ) break;
												if ( sint_get2( app, app.scr_hensu, 394 + app.scr_hensu[ 269 + a ] , 1115 + app.scr_hensu[ 269 + a ] ) <= 0 )
												{
													b++;
												}
											}
											if ( a == b )
											{
												sint_set2( app, app.scr_hensu , 394 + app.scr_hensu[ 269 ], 1115 + app.scr_hensu[ 269 ], 1 );
											}
											if ( btl_narabi_idx_get2( app, app.scr_hensu[ 1058 ] ) == -1 )
											{
												app.scr_hensu[ 1058 ] = app.scr_hensu[ 269 ];
											}
										}
										else if( app.msg_num[ 0 ] >= 6 )
										{
											if( tairetu_idx_get( app, app.msg_num[ 0 ] ) != -1 )
											{
												app.scr_hensu[ 1050 + tairetu_idx_get( app, app.msg_num[ 0 ] ) ] = -1;
											}
											tairetu_tandoku_chk( app );
											if( app.scr_flg[ 91 ] == 2 )
											{
												tairetu_koritu_chk( app );
											}
											else
											{
												hen_player_reset( app );
											}
										}
									}
									else if ( app.msg_cmd_str == "CON" )
									{
										for ( a = 0 ; a < 6 ; a++ )
										{
											if ( app.scr_hensu[ 269 + a ] == app.msg_num[ 0 ] )
											{
												a = 6;
												break;
											}
											if( app.scr_hensu[ 269 + a ] < 0 ) break;
										}
										if ( a < 6 && app.msg_num[ 0 ] < 6 )
										{
											int[] ccc = { 514, 522, 530, 466, 594 };
											app.scr_hensu[ 269 + a ] = (short)app.msg_num[ 0 ];
											for ( a = 0 ; a < 4 ; a++ )
											{
												if ( app.scr_hensu[ ccc[ a ] + app.msg_num[ 0 ] ] >= 0 && get_have_item_num( app, app.scr_hensu[ ccc[ a ] + app.msg_num[ 0 ] ] , 0 ) > 99 )
												{
													item_chk( app, app.scr_hensu[ ccc[ a ] + app.msg_num[ 0 ] ] , 0 );
												}
											}
											for ( b = 0 ; b < 6 ; b++ )
											{
												if ( app.scr_flg[ 91 ] == 0 )
												{
													if ( app.scr_hensu[ 1050 + b ] == -1 )
													{
														app.scr_hensu[ 1050 + b ] = (short)app.msg_num[ 0 ];
														break;
													}
												}
												else if ( app.scr_flg[ 91 ] == 1 && app.scr_hensu[ 1050 + b ] == -1 )
												{
													if ( b < 3 || app.scr_hensu[ 1050 + ( b - 3 ) ] != 1 )
													{
														app.scr_hensu[ 1050 + b ] = (short)app.msg_num[ 0 ];
														break;
													}
												}
											}
										}
										else if ( app.msg_num[ 0 ] >= 6 && btl_tairetu_idx_get2( app, 6 ) == -1 )
										{
											for ( b = 3 ; b < 6 ; b ++ ) {
												if ( app.scr_flg[ 91 ] == 0 ) {
													if ( app.scr_hensu[ 1050 + b ] == -1 ) {
														app.scr_hensu[ 1050 + b ] = (short)app.msg_num[ 0 ];
														break;
													}
												} else if ( app.scr_flg[ 91 ] == 1 ) {
													if ( app.scr_hensu[ 1050 + b ] == -1 && app.scr_hensu[ 1050 + ( b - 3 ) ] == 1 ) {
														app.scr_hensu[ 1050 + b ] = (short)app.msg_num[ 0 ];
														break;
													}
													menu_mbup_img_set( app, app.scr_hensu[ 249 ] );
												}
											}
										}
										hen_player_reset( app );
									}
									else if ( app.msg_cmd_str == "JSET" )
									{
										int[] dddd = { 3, 8, KEY_DIR_SC_UP, KEY_DIR_9, 238, 233, 235, 251, 255, 253 };
										for ( a = 0 ; a < 5 ; a++ )
										{
											all_del_jewl( app, a );
											item_soubi( app, 0, 9999, a, -1 ,0);
											item_soubi( app, 1, 9999, a, -1 ,0);
										}
										for ( a = 0 ; a < get_now_wep_have_max( app ) ; a++ )
										{
											if ( app.scr_hensu[ 1700 + a ] != -1 )
											{
												del_have_wep_item_list( app, a , 0 );
											}
										}
										int kkk = dddd.Length;
										for ( a = 0 ; a < kkk ; a++ )
										{
											app.scr_flg[ 660 + dddd[ a ] ] = 0;
										}
										for ( a = 0 ; a < 8 ; a++ )
										{
											for ( b = 0 ; b < KEY_DIR_1 ; b++ )
											{
												app.scr_hensu[ 602 + a * KEY_DIR_1 + b ] = 0;
											}
										}
										for ( a = 0 ; a < 5 ; a++ )
										{
											// レベル等のリセット
											app.scr_hensu[ 738 + a ] = ini_ply_data[ 8 + a][0];	// 経験値
											app.scr_hensu[ 864 + a * 4 ] = ini_ply_data[ 8 + a][ 1 ];
											app.scr_hensu[ 865 + a * 4 ] = ini_ply_data[ 8 + a][ 2 ];
											app.scr_hensu[ 866 + a * 4 ] = ini_ply_data[ 8 + a][ 3 ];

											lvup_dat_set( app, a, 2 );

											for ( b = 8 ; b <= KEY_DIR_2 ; b++ )
											{
												if ( ini_ply_data[ 8 + a][ b ] >= 0 )
												{
													sint_bit_set( app, app.scr_hensu , 602 + a * KEY_DIR_1 , KEY_DIR_1 , ini_ply_data[ 8 + a][ b ] + 1 , 1 );
												}
											}
											sint_set2( app, app.scr_hensu , 394 + a, 1115 + a, chr_para_get( app, a , 8 ) );	// HPの現在値をセットアップ（最大値をセット）
											app.scr_hensu[ 410 + a ] = (short)( app.scr_hensu[ 418 + a ] + app.scr_hensu[ 554 + a ] + app.scr_hensu[ 730 + a ] );	// MPの現在値をセットアップ（最大値をセット）
											for ( b = 0 ; b < 3 ; b++ )
											{
												app.scr_hensu[ zoku_lv_idx[ b ] + a ] = ini_zoku_data[ 8 + a][ b ];
												app.scr_hensu[ 426 + a + b * 8 ] = 0;
											}
										}
										sint_set( app, app.scr_hensu , 308 , 300 );
										otomon_hp_mp_reset( app );
										sint_set2( app, app.scr_hensu , 400, 1121, sint_get2( app, app.scr_hensu , 4005, 4043 ) );
										sint_set2( app, app.scr_hensu , 408, 1129, sint_get2( app, app.scr_hensu , 4005, 4043 ) );
										app.scr_hensu[ 424 ] = app.scr_hensu[ 4081 ];
										app.scr_hensu[ 416 ] = app.scr_hensu[ 4081 ];
									}
									else if ( app.msg_cmd_str == "S_SOUBI" )
									{
										for ( a = 0 ; a < 5 ; a++ )
										{
											if ( ini_ply_data[ 8 + a][4 ] >= 0 )
											{
												item_soubi( app, 0, -1, a, ini_ply_data[ 8 + a][4 ] ,0);
											}
											if ( ini_ply_data[ 8 + a][5 ] >= 0 )
											{
												item_soubi( app, 1, -1, a, ini_ply_data[ 8 + a][5 ] ,0);
											}
										}
										app.item_chk_cnt = 5;
										item_chk( app, 0, 1 );
										app.item_chk_cnt = 5;
										item_chk( app, 5, 1 );
										app.item_chk_cnt = 5;
										item_chk( app, 10, 1 );
										app.item_chk_cnt = 1;
										item_chk( app, KEY_DIR_4, 1 );
									}
									else if ( app.msg_cmd_str == "PSAV" )
									{
										if ( app.msg_num[ 0 ] == 0 )
										{
											app.scr_hensu[ 1059 ] = app.scr_hensu[ 1058 ];
											for ( a = 0 ; a < 6 ; a++ )
											{
												app.scr_flg[ KEY_DIR_27 + a ] = (sbyte)app.scr_hensu[ 269 + a ];
												app.scr_flg[ KEY_DIR_5 + a ] = (sbyte)app.scr_hensu[ 1050 + a ];
												if ( app.scr_hensu[ 269 + a ] >= 0 )
												{
													app.scr_flg[ KEY_DIR_ASTER + a ] = (sbyte)app.scr_hensu[ 538 + app.scr_hensu[ 269 + a ] ];
												}
											}
											app.scr_flg[ KEY_DIR_11 ] = (sbyte)app.scr_hensu[ 544 ];
											app.scr_hensu[ 1072 ] = app.scr_hensu[ 1000 ];
										}
										else if ( app.msg_num[ 0 ] == 1 )
										{
											app.scr_hensu[ 1058 ] = app.scr_hensu[ 1059 ];
											for ( a = 0 ; a < 6 ; a++ )
											{
												app.scr_hensu[ 269 + a ] = app.scr_flg[ KEY_DIR_27 + a ];
												app.scr_hensu[ 1050 + a ] = app.scr_flg[ KEY_DIR_5 + a ];
												if ( app.scr_hensu[ 269 + a ] >= 0 )
												{
													app.scr_hensu[ 538 + app.scr_hensu[ 269 + a ] ] = app.scr_flg[ KEY_DIR_ASTER + a ];
												}
											}
											app.scr_hensu[ 544 ] = app.scr_flg[ KEY_DIR_11 ];
											app.scr_hensu[ 1000 ] = app.scr_hensu[ 1072 ];
										}
									}
									else if ( app.msg_cmd_str == "CSET" )
									{
										if ( app.msg_num[ 0 ] < 8 )
										{
											app.image_ptn[ 1 ] = get_ply_ptn( app, app.msg_num[ 0 ] );
										}
										else
										{
											app.image_ptn[ 1 ] = get_ply_ptn( app, app.scr_hensu[ 1058 ] );
										}
									}
									else if ( app.msg_cmd_str == "VLOCK" )
									{
										if ( app.scr_flg[ KEY_DIR_SC_DN ] != (sbyte)app.msg_num[ 0 ] )
										{
											if ( app.scr_flg[ KEY_DIR_SC_DN ] == 0 )
											{
												app.scr_flg[ KEY_DIR_SC_DN ] = 1;
												app.view_object_x = app.view_x = app.scr_x;
												app.view_object_y = app.view_y = app.scr_y;
											}
											else
											{
												app.scr_flg[ KEY_DIR_SC_DN ] = 0;
											}
										}
									}
									else if ( app.msg_cmd_str == "VCHAR" )
									{
										k = 0;
										if ( app.msg_num_cnt >= 2 )
										{
											k = app.msg_num[ 1 ];
										}
										if ( app.scr_hensu[ 291 + k ] != (short)app.msg_num[ 0 ] )
										{
											o = app.msg_num[ 0 ];
											gctrl_map_stop_set( app, app.gchr_x[ o ] , app.gchr_y[ o ] );
											gctrl_scroll_base_pos_get( app, app.gchr_x[ o ] , app.gchr_y[ o ] );
											app.v2_scr_x[ k ] = app.scr_x;
											app.v2_scr_y[ k ] = app.scr_y;
											app.v2_mini_scr_x[ k ] = app.mini_scr_x;
											app.v2_mini_scr_y[ k ] = app.mini_scr_y;
											app.scr_hensu[ 291 + k ] = (short)o;
											v2_scr_stop_set( app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y );
										}
									}
									else if ( app.msg_cmd_str == "LSET" )
									{
										if ( app.msg_num[ 0 ] < 8 )
										{
											j = app.msg_num[ 2 ];
											if ( app.msg_num[ 1 ] == 0 )
											{
												k = app.scr_hensu[ 738 + app.msg_num[ 0 ] ];
												for ( a = 0 ; a < 6 ; a++ )
												{
													if ( app.scr_hensu[ 269 + a ] >= 0 && k < app.scr_hensu[ 738 + app.scr_hensu[ 269 + a ] ] )
													{
														k = app.scr_hensu[ 738 + app.scr_hensu[ 269 + a ] ];
													}
												}
												if ( k > app.scr_hensu[ 738 + app.msg_num[ 0 ] ] )
												{
													k = k + j;
													if ( k <= app.scr_hensu[ 738 + app.msg_num[ 0 ] ] )
													{
														k = -1;
													}
													else if ( k >= 998 )
													{
														k = 998;
													}
													j = k;
												}
												else
												{
													j = -1;
												}
											}
											else if ( app.msg_num[ 1 ] == 1 )
											{
												j = app.scr_hensu[ 738 + j ];
												if ( j < app.scr_hensu[ 738 + app.msg_num[ 0 ] ] )
												{
													j = -1;
												}
											}
											else
											{
												j--;
												if ( j < app.scr_hensu[ 738 + app.msg_num[ 0 ] ] )
												{
													j = -1;
												}
											}
											if ( j >= 0 )
											{
												app.scr_hensu[ 738 + app.msg_num[ 0 ] ] = (short)j;
												lvup_dat_set( app, app.msg_num[ 0 ], 2 );
												for ( a = 0 ; a < 6 ; a++ )
												{
													if ( app.scr_hensu[ 269 + a ] == app.msg_num[ 0 ] )
													{
														break;
													}
												}
											}
										}
									}
									else if ( app.msg_cmd_str == "YDPLT" )
									{
										app.yad_plate_flg = (sbyte)app.msg_num[ 0 ];
									}
									else if ( app.msg_cmd_str == "MWIN" )
									{
										if ( app.scr_msg_disp_up_flg != app.msg_num[ 0 ] )
										{
											app.scr_msg_disp_up_flg = (sbyte)app.msg_num[ 0 ];
										}
									}
									else if ( app.msg_cmd_str == "MBIT" )
									{
										sint_bit_set( app, app.scr_hensu , 312 , 3 , app.msg_num[ 0 ] , 1 );
									}
									else if ( app.msg_cmd_str == "CLRSAV" )
									{
										if ( app.mes_clear_save_flg == 0 )
										{
											for ( a = 0 ; a < 2000 ; a++ )
											{
												app.mem_flg[ a ] = app.scr_flg[ a ];
											}
											for ( a = 0 ; a < 4500 ; a++ )
											{
												app.mem_hensu[ a ] = app.scr_hensu[ a ];
											}
											for ( a = 0 ; a < 8 ; a++ )
											{
												sint_set2( app, app.mem_hensu, 394 + a, 1115 + a, sint_get2( app, app.mem_hensu , 402 + a , 1123 + a ) + sint_get2( app, app.mem_hensu , 546 + a , 1131 + a ) + sint_get2( app, app.mem_hensu , 722 + a , 1139 + a ) );	// HPの現在値をセットアップ（最大値をセット）
												app.mem_hensu[ 410 + a ] = (short)( app.mem_hensu[ 418 + a ] + app.mem_hensu[ 554 + a ] + app.mem_hensu[ 730 + a ] );	// MPの現在値をセットアップ（最大値をセット）
												app.mem_hensu[ 800 + a ] = 900;
												app.mem_hensu[ 1040 + a ] &= (sbyte)( n = 16384 );
											}
											app.mem_hensu[ 3 ] = 0;
											app.mem_hensu[ 0 ] = 0;
											app.mem_hensu[ 2 ] = 0;
											app.mem_flg[ KEY_DIR_22 ] = 0;
											app.mem_hensu[ 10 ] = 200;
											app.mem_hensu[ 11 ] = 200;
											app.mem_hensu[ 7 ] = 1;
											app.mem_hensu[ 294 ] = 780;
											app.mem_hensu[ 295 ] = 4920;
											app.mem_hensu[ 1110 ] = 1;
											app.mem_hensu[ 99 ] = 1;
											app.mem_hensu[ KEY_DIR_MAX ] = 1;
											app.mes_clear_save_flg = 1;
										}
									}
									else if( app.msg_cmd_str == "TKSAV" )
									{
										if ( app.mes_clear_save_flg == 0 )
										{
											for ( a = 0 ; a < 2000 ; a++ )
											{
												app.mem_flg[ a ] = app.scr_flg[ a ];
											}
											for ( a = 0 ; a < 4500 ; a++ )
											{
												app.mem_hensu[ a ] = app.scr_hensu[ a ];
											}
											app.mem_hensu[ 3 ] = 0;
											app.mem_hensu[ 0 ] = 0;
											app.mem_hensu[ 2 ] = 0;
											app.mem_flg[ KEY_DIR_22 ] = 0;
											app.mem_hensu[ 10 ] = 200;
											app.mem_hensu[ 11 ] = 200;
											app.mem_hensu[ 7 ] = 1;
											app.mem_hensu[ 294 ] = 1620;
											app.mem_hensu[ 295 ] = 1380;
											app.mem_hensu[ 1110 ] = 0;
											app.mes_clear_save_flg = 1;
										}
									}
									else if ( app.msg_cmd_str == "SKLSET" )
									{
										if ( sint_bit_get( app, app.scr_hensu , 602 + app.msg_num[ 0 ] * KEY_DIR_1 , KEY_DIR_1 , app.msg_num[ 1 ] + 1 ) == 0 )
										{
											sint_bit_set( app, app.scr_hensu , 602 + app.msg_num[ 0 ] * KEY_DIR_1 , KEY_DIR_1 , app.msg_num[ 1 ] + 1 , 1 );
										}
									}
									else if ( app.msg_cmd_str == "EQU_SET" )
									{
										a = app.msg_num[ 0 ];
										if ( a < 8 )
										{
											int[] ffff = { 0, 100, 200, 250 };
											j = app.msg_num[ 2 ];
											k = app.msg_num[ 1 ];
											l = -1;
											if( k == 1 )
											{
												l = 0;
											}
											else if( k == 2 )
											{
												l = 1;
											}
											else if( k == 3 )
											{
												l = 2;
											}
											else if( k == 8 )
											{
												l = 3;
												k = 3;
											}
											if ( l != -1 )
											{
												if ( j != 9999 )
												{
													j = item_base_tbl[ k ] + app.msg_num[ 2 ];
													item_soubi( app, l , -1, a, j ,0);
												}
												else
												{
													item_soubi( app, l , j, a, -1 ,0);
												}
											}
										}
									}
									else if( app.msg_cmd_str == "MSG_UP" )
									{
										app.scr_msg_up_flg = 1;
									}
									else if( app.msg_cmd_str == "MON_SET" )
									{
										if( app.scr_hensu[ 3591 + app.msg_num[0] ] == 0 )
										{
											app.scr_hensu[ 3591 + app.msg_num[0] ] = 1;
											Update_Counter( app, 1039, 1 );
										}
									}
									else if( app.msg_cmd_str == "JIN_SET" )
									{
										jinkei_set( app, app.msg_num[ 0 ] );
									}
									else if ( app.msg_cmd_str == "HALF" )
									{
										if ( ( app.scr_flg[ KEY_DIR_MAX ] != app.msg_num[ 0 ] ) ||
											 ( ( app.msg_num_cnt >= 2 ) && ( ( app.msg_num[ 0 ] >= 1 ) && ( ( sint_cmp( app, app.scr_hensu, 262, app.msg_num[ 1 ] ) != 0 ) || app.scr_flg[ USER_KEY_BUTTON_MAX ] != app.msg_num[ 2 ] ) ) ) ||
											 ( ( app.msg_num[ 0 ] >= 1 ) && sint_cmp( app, app.scr_hensu, 262, app.msg_num[ 1 ] ) != 0 ) )
										{
											app.data_FlgHalfDrawAlphaWait = 0;
											app.scr_flg[ KEY_DIR_MAX ] = (sbyte)app.msg_num[ 0 ];
											if ( app.scr_flg[ KEY_DIR_MAX ] != 0 )
											{
												sint_set( app, app.scr_hensu, 262, app.msg_num[ 1 ] );
												if ( app.msg_num_cnt > 2 )
												{
													app.scr_flg[ USER_KEY_BUTTON_MAX ] = (sbyte)app.msg_num[ 2 ];
													if ( app.scr_flg[ USER_KEY_BUTTON_MAX ] < 0 )
													{
														app.scr_flg[ USER_KEY_BUTTON_MAX ] = 0;
													}
													else if ( app.scr_flg[ USER_KEY_BUTTON_MAX ] > 100 )
													{
														app.scr_flg[ USER_KEY_BUTTON_MAX ] = 100;
													}
													app.data_FlgHalfDrawAlphaObj = app.scr_flg[ USER_KEY_BUTTON_MAX ];
													if ( app.msg_num_cnt > 4 )
													{
														app.data_FlgHalfDrawAlphaWork = app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP;
														app.data_FlgHalfDrawAlphaObj = app.msg_num[ 3 ];
														if ( app.data_FlgHalfDrawAlphaObj < 0 )
														{
															app.data_FlgHalfDrawAlphaObj = 0;
														}
														else if ( app.data_FlgHalfDrawAlphaObj > 100 )
														{
															app.data_FlgHalfDrawAlphaObj = 100;
														}
														app.data_FlgHalfDrawAlphaAdd = (app.data_FlgHalfDrawAlphaObj << KEY_DIR_SC_UP) - app.data_FlgHalfDrawAlphaWork;
														app.data_FlgHalfDrawAlphaWait = app.msg_num[ 4 ];
														if ( app.data_FlgHalfDrawAlphaWait > 0 )
														{
															app.data_FlgHalfDrawAlphaAdd /= app.data_FlgHalfDrawAlphaWait;
														}
														else
														{
															app.data_FlgHalfDrawAlphaWait = 0;
														}
													}
												}
												else if ( app.scr_flg[ KEY_DIR_MAX ] == 1 )
												{
													app.scr_flg[ USER_KEY_BUTTON_MAX ] = KEY_DIR_ANA_ALL;
												}
												else
												{
													app.scr_flg[ USER_KEY_BUTTON_MAX ] = 100;
												}
											}
											else if ( app.msg_num_cnt > 1 )
											{
												app.data_FlgHalfDrawAlphaWait = app.msg_num[ 1 ];
												if ( app.data_FlgHalfDrawAlphaWait > 0 )
												{
													app.data_FlgHalfDrawAlphaWork = ( app.scr_flg[ USER_KEY_BUTTON_MAX ] & 0xff) << KEY_DIR_SC_UP;
													app.data_FlgHalfDrawAlphaObj = 0;
													app.data_FlgHalfDrawAlphaAdd = -( app.data_FlgHalfDrawAlphaWork ) / app.data_FlgHalfDrawAlphaWait;
													app.scr_flg[ KEY_DIR_MAX ] = 1;
												}
												else
												{
													app.data_FlgHalfDrawAlphaWait = 0;
												}
											}
										}
									}
									else if ( app.msg_cmd_str == "WIN_PUT" )
									{
										if ( app.scr_msg_win_put_flg != app.msg_num[ 0 ] )
										{
											app.scr_msg_win_put_flg = (sbyte)app.msg_num[ 0 ];
										}
									}
									else if ( app.msg_cmd_str == "SH_MSG" )
									{
										if ( app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[ 0 ] )
										{
											app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[ 0 ];
											if ( app.scr_msg_shop_msg_flg != 0 )
											{
												app.not_flip_cnt = 2;
											}
										}
										if ( app.scr_msg_shop_msg_flg != 0 )
										{
											app.scr_msg_put_cnt = app.scr_msg_cnt_max;
										}
									}
									else if ( app.msg_cmd_str == "ENC_LOK" )
									{
										if ( app.scr_hensu[ 1088 ] != app.msg_num[ 0 ] )
										{
											app.scr_hensu[ 1088 ] = (short)app.msg_num[ 0 ];
										}
									}
									else if ( app.msg_cmd_str == "TRE_LOK" )
									{
										if ( app.scr_hensu[ 1089 ] != app.msg_num[ 0 ] )
										{
											app.scr_hensu[ 1089 ] = (short)app.msg_num[ 0 ];
										}
									}
									else if ( app.msg_cmd_str == "ESCNUM" )
									{
										if ( app.scr_hensu[ 268 ] != app.msg_num[ 0 ] )
										{
											app.scr_hensu[ 268 ] = (short)app.msg_num[ 0 ];
										}
									}
									else if ( app.msg_cmd_str == "B_OFF" )
									{
										if ( app.scr_flg[ KEY_DIR_23 ] != 0 )
										{
											switch ( app.scr_flg[ KEY_DIR_23 ] )
											{
												case 1:
													app.scr_flg[ KEY_SENSOR_INIT ] = 1;
													app.scr_flg[ KEY_DIR_25 ] = app.gchr_muki[ app.plyIdx ];
													app.scr_hensu[ 253 ] = app.gchr_x[ 1 ] = (short)app.gchr_x[ app.plyIdx ];
													app.scr_hensu[ 254 ] = app.gchr_y[ 1 ] = (short)app.gchr_y[ app.plyIdx ];
													world_flg_ride_map_set( app, 1 , 1 );
													world_ride_pos_set( app, 0 , 0 , app.scr_hensu[ 253 ] );
													world_ride_pos_set( app, 0 , 1 , app.scr_hensu[ 254 ] );
													world_ride_pos_set( app, 0 , 2 , app.scr_flg[ KEY_DIR_25 ] );
													break;
												case 2:
													app.air_ship_ofy = 0;
													app.scr_flg[ 58 ] = 1;
													app.scr_flg[ KEY_DIR_26 ] = app.gchr_muki[ app.plyIdx ];
													app.scr_hensu[ 243 ] = app.gchr_x[ 2 ] = (short)app.gchr_x[ app.plyIdx ];
													app.scr_hensu[ 244 ] = app.gchr_y[ 2 ] = (short)app.gchr_y[ app.plyIdx ];
													world_flg_ride_map_set( app, 2 , 1 );
													world_ride_pos_set( app, 1 , 0 , app.scr_hensu[ 243 ] );
													world_ride_pos_set( app, 1 , 1 , app.scr_hensu[ 244 ] );
													world_ride_pos_set( app, 1 , 2 , app.scr_flg[ KEY_DIR_26 ] );
													break;
												default:
													app.scr_flg[ 65 ] = 1;
													app.scr_flg[ KEY_DIR_17 ] = 2;
													app.scr_hensu[ 245 ] = (short)app.gchr_x[ app.plyIdx ];
													app.scr_hensu[ 246 ] = (short)app.gchr_y[ app.plyIdx ];
													world_flg_ride_map_set( app, 3 , 1 );
													world_ride_pos_set( app, 2 , 0 , app.scr_hensu[ 245 ] );
													world_ride_pos_set( app, 2 , 1 , app.scr_hensu[ 246 ] );
													world_ride_pos_set( app, 2 , 2 , app.scr_flg[ KEY_DIR_17 ] );
													break;
											}
											app.scr_flg[ KEY_DIR_23 ] = 0;
											app.image_ptn[ 1 ] = get_ply_ptn( app, app.scr_hensu[ 1058 ] );
											app.chrMakChk = true;
										}
									}
									else if ( app.msg_cmd_str == "FUKI" )
									{
										if ( ( app.mes_fuki_bit & ( 1 << app.mes_fuki_cnt ) ) == 0 )
										{
											k = app.msg_num[ 0 ];
											if ( k < 180 )
											{
												app.gchr_fuk[ k ] = (sbyte)app.msg_num[ 1 ];
												app.gchr_fuk_mode[ k ] = (sbyte)app.msg_num[ 2 ];
												app.gchr_fuk_move_cnt[ k ] = KEY_DIR_SC_UP;
											}
											app.mes_fuki_bit |= ( 1 << app.mes_fuki_cnt );
											app.mes_fuki_cnt++;
										}
									}
									else if ( app.msg_cmd_str == "MCKL" )
									{
										if ( app.move_chr_cnt > 0 && move_chr_chk( app, app.msg_num[ 0 ] ) != -1 )
										{
											if ( app.move_aft_eve == app.msg_num[ 0 ] )
											{
												app.move_aft_eve = -1;
											}
											move_chr_kill( app, app.msg_num[ 0 ] );
											if ( app.gchr_object_x[ app.msg_num[ 0 ] ] != app.gchr_x[ app.msg_num[ 0 ] ] )
											{
												app.gchr_object_x[ app.msg_num[ 0 ] ] = (short)app.gchr_x[ app.msg_num[ 0 ] ];
											}
											if ( app.gchr_object_y[ app.msg_num[ 0 ] ] != app.gchr_y[ app.msg_num[ 0 ] ] )
											{
												app.gchr_object_y[ app.msg_num[ 0 ] ] = (short)app.gchr_y[ app.msg_num[ 0 ] ];
											}
											if ( app.gchr_old_z[ app.msg_num[ 0 ] ] != 0 )
											{
												app.gchr_old_z[ app.msg_num[ 0 ] ] = 0;
												app.gchr_z[ app.msg_num[ 0 ] ] = 0;
												app.gchr_object_z[ app.msg_num[ 0 ] ] = app.gchr_make_z[ app.msg_num[ 0 ] ];
											}
										}
									}
									else if ( app.msg_cmd_str == "MYCS" )
									{
										if ( mov_yuka_ctrl_idx_get( app, app.msg_num[ 0 ] ) == -1 )
										{
											mov_yuka_ctrl_chr_set( app, app.msg_num[ 0 ] );
										}
									}
									else if ( app.msg_cmd_str == "MYCC" )
									{
										if ( mov_yuka_ctrl_idx_get( app, app.msg_num[ 0 ] ) != -1 )
										{
											mov_yuka_ctrl_chr_clr( app, app.msg_num[ 0 ] );
										}
									}
									else if ( app.msg_cmd_str == "MSG_F_POS" )
									{
										if ( app.msg_num[ 0 ] > 240 )
										{
											app.scr_msg_fuki_cancel_flg = 1;
										}
										else
										{
											app.scr_msg_fuki_cancel_flg = 0;
											app.scr_msg_fuki_pos_x = (short)app.msg_num[ 0 ];
										}
									}
									else if ( app.msg_cmd_str == "PTRST" )
									{
										app.gchr_ptn_cnt[ app.msg_num[ 0 ] ] = app.gchr_ptn_cnt[ app.msg_num[ 1 ] ];
									}
									else if ( app.msg_cmd_str == "ICH" )
									{
										i = app.msg_num[ 0 ];
										j = app.msg_num[ 1 ];
										if ( app.gchr_image_num[ i ] != j )
										{
											app.gchr_image_num[ i ] = (sbyte)j;
										}
									}
									else if ( app.msg_cmd_str == "KP_ADD" )
									{
										if ( app.mes_kakin_point_flg == 0 )
										{
											kakin_dat_add( app, app.msg_num[ 0 ] , 1 );
											kakin_point_update( app );
											app.mes_kakin_point_flg = 1;
										}
									}
									else if ( app.msg_cmd_str == "FRND" || app.msg_cmd_str == "HRND" )
									{
										if ( ( app.mes_flg_hen_rnd_bit & ( 1 << app.mes_flg_hen_rnd_cnt ) ) == 0 )
										{
											flg_hen_rnd_set( app, app.msg_cmd_str == "FRND" ? 0 : -1 , app.msg_num[ 0 ] , app.msg_num[ 1 ] , app.msg_num[ 2 ] );
											if ( app.msg_num[ 3 ] != 0 )
											{
												app.chrMakChk = true;	// キャラ作成もチェック
											}
											app.mes_flg_hen_rnd_bit |= ( 1 << app.mes_flg_hen_rnd_cnt );
											app.mes_flg_hen_rnd_cnt++;
										}
									}
									else if ( app.msg_cmd_str == "ENC_RESET" )
									{
										if ( app.encounter_init_flg == 0 )
										{
											app.encounter_init_flg = 1;
										}
									}
									else if ( app.msg_cmd_str == "MBITCLR" )
									{
										sint_bit_set( app, app.scr_hensu , 312 , 3 , app.msg_num[ 0 ] , 0 );
									}
									else if ( app.msg_cmd_str == "SAVPOS" )
									{
										app.scr_hensu[ 265 ] = (short)app.gchr_x[ app.plyIdx ];
										app.scr_hensu[ 266 ] = (short)app.gchr_y[ app.plyIdx ];
										app.scr_hensu[ 267 ] = (short)app.gchr_muki[ app.plyIdx ];
									}
									else if ( app.msg_cmd_str == "MAPOBJCLR" )
									{
										map_top_obj_init( app );
									}
									ace_soubi_hensu_chk( app );
								}
							}
							menustr_idx = app.str_num_idx - 1;
							break;
						case 'V':	// 振動
							if ( put_cnt >= 65534 )
							{
								i = Int32.Parse(menustr.Substring(menustr_idx, 2));
								if ( app.mes_vib_flg == 0 )
								{
									vib_time_set( app, i );
									app.mes_vib_flg = 1;
								}
							}
							menustr_idx++;
							break;
						case 'X':	// 切り替え
							i = Int32.Parse(menustr.Substring(menustr_idx, 1));
							ch = tmpmenustr[ menustr_idx + 1 ];
							if ( i == 0 )
							{
								int[] vvvv = new int[ 2 ];
								vvvv[ 0 ] = 0;
								vvvv[ 1 ] = 1;
								if ( ch == '(' )
								{
									app.str_num_idx = menustr_idx + 2;
									vvvv[ 0 ] = str_num_get( app, menustr, app.str_num_idx, ",)" );
									vvvv[ 1 ] = str_num_get( app, menustr, app.str_num_idx, ",)" );
									menustr_idx = app.str_num_idx - 1;
								}
								if ( app.scr_hensu[ 290 ] == 0 || app.scr_hensu[ 291 ] != vvvv[ 0 ] || app.scr_hensu[ 292 ] != vvvv[ 1 ] )
								{
									v2_scr_cnt_set( app, 1 );
									v2_scr_data_set( app, 0, vvvv[ 0 ], 0, 0, ( (short)( ( screen_width + 59 ) / 60 ) + 1 ) / 2, (short)( ( screen_height + 59 ) / 60 ) );
									v2_scr_data_set( app, 1, vvvv[ 1 ], 140 , 0, ( (short)( ( screen_width + 59 ) / 60 ) + 1 ) / 2, (short)( ( screen_height + 59 ) / 60 ) );
									char_view_change( app, vvvv[ 0 ] );
									char_view_change( app, vvvv[ 1 ] );
									app.scr_flg[ KEY_DIR_SC_DN ] = 0;
									app.map_rewrite_flg = 1;
								}
							}
							else
							{
								k = 0;
								if ( ch == '(' )
								{
									app.str_num_idx = menustr_idx + 2;
									k = str_num_get( app, menustr, app.str_num_idx, ",)" );
									menustr_idx = app.str_num_idx - 1;
								}
								if ( app.scr_hensu[ 290 ] != 0 || app.scr_hensu[ 291 ] != k )
								{
									v2_scr_cnt_set( app, 0 );
									v2_scr_data_set( app, 0, k , 0, 0, (short)( ( screen_width + 59 ) / 60 ), (short)( ( screen_height + 59 ) / 60 ) );
									char_view_change( app, k );
									app.map_rewrite_flg = 1;
								}
							}
							break;
						case 'e':	// エフェクト
							q1 = 1;
							ch = tmpmenustr[ menustr_idx ];
							if ( ch == '(' )
							{
								app.str_num_idx = menustr_idx + 1;
								j = str_num_get( app, menustr, app.str_num_idx, ",)" );
								i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								l = str_num_get( app, menustr, app.str_num_idx, ",)" );
								m = str_num_get( app, menustr, app.str_num_idx, ",)" );
								n = str_num_get( app, menustr, app.str_num_idx, ",)" );
								menustr_idx = app.str_num_idx - 1;
								if ( i == -1 ) {
									i = app.scr_hensu[ 265 ];
								}
								if ( l == -1 ) {
									l = app.scr_hensu[ 266 ];
								}
								if ( put_cnt >= 65534 && ( app.tefe_set_flg & ( 1 << app.tefe_set_cnt ) ) == 0 )
								{
									if ( j == 9999 )
									{
										if ( app.tefe_lock_tbl[ n - 1 ] >= 0 )
										{
											efe_kill( app.tefe_lock_tbl[ n - 1 ] );
											shared_data.back_shake = 0;
											app.tefe_lock_tbl[ n - 1 ] = -1;
											app.tefe_lock_cnt--;
										}
									}
									else if ( n > 0 )
									{
										app.tefe_lock_tbl[ n - 1 ] = app.battle_efe_idx;
										app.tefe_lock_cnt++;
									}
									app.tefe_set_flg |= ( 1 << app.tefe_set_cnt );
									app.tefe_set_cnt++;
								}
							}
							break;
						case 't':	// ワープ設定
						{
							app.str_num_idx = menustr_idx + 1;
							w = 207;				// 7：現在マップ 00：ＭＡＰ
							o = app.gchr_x[ app.plyIdx ] / 60;
							p = app.gchr_y[ app.plyIdx ] / 60;
							i = j = 0;
							muki = app.gchr_muki[ app.plyIdx ];
							m = 0;
							k = l = -1;
							n = 3;
							app.str_end_cod = '\0';
							while ( app.str_end_cod != ')' )
							{
								app.str_end_cod = tmpmenustr[ app.str_num_idx ];
								app.str_num_idx++;
								char bu = app.str_end_cod;
								switch( bu )
								{
									case 'X':
										o = str_num_get( app, menustr, app.str_num_idx, ",)" );
										i = app.str_num_dec * 60 / app.str_num_car;
										m = 1;
										break;
									case 'Y':
										p = str_num_get( app, menustr, app.str_num_idx, ",)" );
										j = app.str_num_dec * 60 / app.str_num_car;
										m = 1;
										break;
									case 'R':
										muki = 0;
										app.str_end_cod = tmpmenustr[ app.str_num_idx ];
										app.str_num_idx++;
										m = 1;
										break;
									case 'U':
										muki = 1;
										app.str_end_cod = tmpmenustr[ app.str_num_idx ];
										app.str_num_idx++;
										m = 1;
										break;
									default:
										switch( bu )
										{
											case '0':
												char ag = tmpmenustr[ app.str_num_idx ];
												tmpworp = str_num_get( app, menustr, app.str_num_idx - 1, ",)" );
												if ( ag == 'x' )
												{
													w = tmpworp;
												}
												break;
											case 'L':
												muki = 2;
												app.str_end_cod = tmpmenustr[ app.str_num_idx ];
												app.str_num_idx++;
												m = 1;
												break;
											case 'D':
												muki = 3;
												app.str_end_cod = tmpmenustr[ app.str_num_idx ];
												app.str_num_idx++;
												m = 1;
												break;
										}
										break;
								}
							}
							menustr_idx = app.str_num_idx - 1;
							if ( put_cnt >= 65534 && app.mes_worp_flg == 0 )
							{
								app.worpPosX = o * 60 + i;
								app.worpPosY = p * 60 + j;
								app.worpMuki = (sbyte)muki;
								app.worpMap = w;
								app.worpFlg = 2;
								app.mes_worp_flg = 1;
								if ( app.scr_flg[ KEY_DIR_ANA_ALL4 ] == 1 )
								{
									if ( map_escape_tbl[ app.scr_hensu[ 260 ] ][ 0 ] == 9999 )
									{
										j = map_escape_tbl[ app.scr_hensu[ 260 ] ][ 1 ];
										for ( i = 0 ; i < map_escape_tbl[ app.scr_hensu[ 260 ] ][ 2 ] ; i++ )
										{
											if ( map_escape_ex_idx_tbl[ j + i ] + 1 == app.scr_hensu[ 268 ] )
											{
												break;
											}
										}
										if ( i < map_escape_tbl[ app.scr_hensu[ 260 ] ][ 2 ] )
										{
											app.worpMap = map_escape_ex_tbl[ j + i ][ 0 ] << 2;
											app.worpPosX = map_escape_ex_tbl[ j + i ][ 1 ] * 60;
											app.worpPosY = map_escape_ex_tbl[ j + i ][ 2 ] * 60;
											if ( map_escape_ex_tbl[ j + i ][ 3 ] >= 0 )
											{
												app.scr_hensu[ 260 ] = map_escape_ex_tbl[ j + i ][ 3 ];
												if ( app.scr_hensu[ 260 ] <= KEY_DIR_2 && app.scr_hensu[ 260 ] > 2 )
												{
													app.scr_hensu[ 1114 ] = app.scr_hensu[ 260 ];
												}
											}
										}
										else
										{
											app.worpPosX = app.gchr_x[ app.plyIdx ];
											app.worpPosY = app.gchr_y[ app.plyIdx ];
											app.worpMuki = app.gchr_muki[ app.plyIdx ];
											app.worpMap = app.scr_hensu[ 299 ] << 2;
										}
									}
									else
									{
										app.worpMap = map_escape_tbl[ app.scr_hensu[ 260 ] ][ 0 ] << 2;
										app.worpPosX = map_escape_tbl[ app.scr_hensu[ 260 ] ][ 1 ] * 60;
										app.worpPosY = map_escape_tbl[ app.scr_hensu[ 260 ] ][ 2 ] * 60;
										if ( map_escape_tbl[ app.scr_hensu[ 260 ] ][ 3 ] >= 0 )
										{
											app.scr_hensu[ 260 ] = map_escape_tbl[ app.scr_hensu[ 260 ] ][ 3 ];
											if ( app.scr_hensu[ 260 ] <= KEY_DIR_2 && app.scr_hensu[ 260 ] > 2 )
											{
												app.scr_hensu[ 1114 ] = app.scr_hensu[ 260 ];
											}
										}
									}
									app.scr_flg[ KEY_DIR_ANA_ALL4 ] = 2;
								}
								else if ( app.scr_flg[ 62 ] != 0 )
								{
									app.worpPosX = (short)app.scr_hensu[ 265 ];
									app.worpPosY = (short)app.scr_hensu[ 266 ];
									app.worpMuki = (sbyte)app.scr_hensu[ 267 ];
									app.scr_flg[ KEY_DIR_ANA_ALL4 ] = 3;
								}
								else if ( app.scr_flg[ KEY_DIR_13 ] != 0 )
								{
									app.worpPosX = (short)app.scr_hensu[ 265 ];
									app.worpPosY = (short)app.scr_hensu[ 266 ];
									app.worpMuki = (sbyte)app.scr_hensu[ 267 ];
									app.scr_flg[ KEY_DIR_13 ] = 0;
								}
								if ( app.scr_hensu[ 275 ] != 9999 )
								{
									flg_eve_sys_set( app, app.scr_hensu[ 275 ] );
								}
							}
						}
							break;
						case 'm':	// 移動
						{
							k = 0;
							int[] tt = new int[ 2 ];
							l = o = p = 0;
							app.str_num_idx = menustr_idx;
							w = muki = n = 0;
							m = 1;
							int k2 = str_num_get( app, menustr, app.str_num_idx, "(" );
							boo1 = true;
							while ( boo1 )
							{
								if ( n == 0 )
								{
									if ( k2 >= 210 && k2 <= 223 )
									{
										if ( k2 < 220 )
										{
											k = btl_narabi_idx_get( app, k2 - 210 );
										}
										else
										{
											k = k2 - 220;
										}
										app.wk_move_pos_x[ n ] = app.btl_chr_cen_x[ k ];
										app.wk_move_pos_y[ n ] = app.btl_chr_cen_y[ k ];
										app.wk_move_spd[ n ] = 8;
									}
									else if ( k2 == 200 || k2 == 201 )
									{
										app.view_object_x = app.view_x = (short)app.v2_scr_x[ 0 ];
										app.view_object_y = app.view_y = (short)app.v2_scr_y[ 0 ];
										app.wk_move_pos_x[ n ] = (short)app.view_object_x;
										app.wk_move_pos_y[ n ] = (short)app.view_object_y;
										app.wk_move_spd[ n ] = (short)( 60 / cel_move_cnt );
									}
									else
									{
										app.wk_move_pos_x[ n ] = (short)app.gchr_x[ k2 ];
										app.wk_move_pos_y[ n ] = (short)app.gchr_y[ k2 ];
										app.wk_move_spd[ n ] = (short)app.gchr_bas_spd[ k2 ];
									}
								}
								else
								{
									app.wk_move_pos_x[ n ] = (short)app.wk_move_pos_x[ n - 1 ];
									app.wk_move_pos_y[ n ] = (short)app.wk_move_pos_y[ n - 1 ];
									app.wk_move_spd[ n ] = (short)app.wk_move_spd[ n - 1 ];
								}
								app.wk_move_muki[ n ] = 0x7f;
								app.wk_move_ang[ n ] = 0;
								app.wk_move_wait[ n ] = 0;
								app.wk_move_jmp[ n ] = 0;
								app.wk_move_flg_set[ n ] = 0;
								app.wk_move_flg_clr[ n ] = 0;
								app.wk_move_pyon_cnt[ n ] = 0;
								app.wk_move_pyon_rot[ n ] = 0;
								app.wk_move_pyon_rot_frame[ n ] = 0;
								app.wk_move_draw_ofx[ n ] = 0;
								app.wk_move_draw_ofy[ n ] = 0;
								app.wk_move_ang_cnt[ n ] = 0;
								app.wk_move_pru_cnt[ n ] = 0;
								app.wk_move_efe_para[ n ][ 0 ] = 0;
								app.wk_move_snd_para[ n ][ 0 ] = 99;
								app.wk_move_alpha[ n ] = -1;
								app.wk_move_alpha_time[ n ] = 0;
								app.wk_move_blend_add[ n ] = -1;
								app.wk_move_blend_add_cnt[ n ] = 0;
								app.wk_move_blend_add_time[ n ] = 0;
								app.wk_move_pos_z[ n ] = 0;
								app.wk_move_zspd[ n ] = 1;
								for ( j = 0 ; j < 1 ; j++ )
								{
									app.wk_move_fset_para[ n ][ j ][ 0 ] = -1;
									app.wk_move_hset_para[ n ][ j ][ 0 ] = -1;
								}
								for ( j = 0 ; j < 2 ; j++ )
								{
									tt[ j ] = 0;
								}
								for ( j = 0 ; j < 1 ; j++ )
								{
									app.wk_move_cmd_para[ n ][ j ][ 0 ] = 0;
								}
								o = 0;
								app.wk_move_ptn_num[ n ] = -1;
								if ( l != 0 )
								{
									l = 0;
									app.wk_move_pos_x[ n ] = 0;
									app.wk_move_pos_y[ n ] = 0;
									app.wk_move_jmp[ n ] = 1;
								}
								else
								{
									app.str_end_cod = '\0';
								}
								while ( app.str_end_cod != ')' )
								{
									c = tmpmenustr[ app.str_num_idx ];
									app.str_num_idx++;
									switch ( c )
									{
										case 'V':	// 座標からの移動量変更
											c = tmpmenustr[ app.str_num_idx ];
											app.str_num_idx++;
											i = str_num_get( app, menustr, app.str_num_idx, ",)" );
											switch ( c )
											{
												case 'R':
													app.wk_move_pos_x[ n ] = (short)( app.scr_x + app.scr_put_dot_size_x );
													app.wk_move_pos_x[ n ] += (short)( i * 60 );
													app.wk_move_pos_x[ n ] += (short)( app.str_num_dec * 60 / app.str_num_car );
													break;
												case 'L':
													app.wk_move_pos_x[ n ] = (short)(app.scr_x - 60);
													app.wk_move_pos_x[ n ] -= (short)( i * 60 );
													app.wk_move_pos_x[ n ] -= (short)(app.str_num_dec * 60 / app.str_num_car);
													break;
												case 'U':
													app.wk_move_pos_y[ n ] = (short)(app.scr_y - 60);
													app.wk_move_pos_y[ n ] -= (short)( i * 60 );
													app.wk_move_pos_y[ n ] -= (short)( app.str_num_dec * 60 / app.str_num_car );
													break;
												case 'D':
													app.wk_move_pos_y[ n ] = (short)( app.scr_y + app.scr_put_dot_size_y );
													app.wk_move_pos_y[ n ] += (short)( i * 60 );
													app.wk_move_pos_y[ n ] += (short)( app.str_num_dec * 60 / app.str_num_car );
													break;
											}
											break;
										case 'G':	// 向き一通のみ
											c = tmpmenustr[ app.str_num_idx ];
											app.str_num_idx++;
											switch ( c )
											{
												case 'R':
													app.wk_move_ang[ n ] = 1;
													break;
												case 'U':
													app.wk_move_ang[ n ] = 0;
													break;
												case 'L':
													app.wk_move_ang[ n ] = 3;
													break;
												case 'D':
													app.wk_move_ang[ n ] = 2;
													break;
												case 'M':		// 歩行モーション
													c = tmpmenustr[ app.str_num_idx ];
													app.str_num_idx++;
													switch ( c )
													{
														case 'R':
															app.wk_move_ang[ n ] = 5;
															break;
														case 'U':
															app.wk_move_ang[ n ] = 4;
															break;
														case 'L':
															app.wk_move_ang[ n ] = 7;
															break;
														case 'D':
															app.wk_move_ang[ n ] = 6;
															break;
													}
													break;
											}
											if ( tmpmenustr[ app.str_num_idx ] != ',' && tmpmenustr[ app.str_num_idx ] != ')' )
											{
												app.wk_move_ang_cnt[ n ] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
											}
											else
											{
												app.str_end_cod = (tmpmenustr[ app.str_num_idx ]);
												app.str_num_idx++;
											}
											break;
										case 'X':	// 移動ＰＯＳＸ変更
											i = str_num_get( app, menustr, app.str_num_idx, ",)" );
											if ( k2 >= 210 && k2 <= 223 )
											{
												if ( i != 255 )
												{
													app.wk_move_pos_x[ n ] = (short)i;
												}
												else
												{
													app.wk_move_pos_x[ n ] = app.btl_chr_cen_x[ k ];
												}
											}
											else
											{
												if ( i != 255 )
												{
													app.wk_move_pos_x[ n ] = (short)( i * 60 );
													app.wk_move_pos_x[ n ] += (short)( app.str_num_dec * 60 / app.str_num_car );
												}
												else
												{
													app.wk_move_pos_x[ n ] = app.gchr_x[ app.plyIdx ];
												}
											}
											m = 0;
											break;
										case 'Y':	// 移動ＰＯＳＹ変更
											i = str_num_get( app, menustr, app.str_num_idx, ",)" );
											if ( k2 >= 210 && k2 <= 223 )
											{
												if ( i != 255 )
												{
													app.wk_move_pos_y[ n ] = (short)i;
												}
												else
												{
													app.wk_move_pos_y[ n ] = app.btl_chr_cen_y[ k ];
												}
											}
											else
											{
												if ( i != 255 )
												{
													app.wk_move_pos_y[ n ] = (short)( i * 60 );
													app.wk_move_pos_y[ n ] += (short)( app.str_num_dec * 60 / app.str_num_car );
												}
												else
												{
													app.wk_move_pos_y[ n ] = app.gchr_y[ app.plyIdx ];
												}
											}
											m = 0;
											break;
										case 'S':	// 移動スピード変更
											app.wk_move_spd[ n ] = (short)str_num_get( app, menustr, app.str_num_idx, ",)" );
											break;
										case 'W':	// 移動終了時のウェイト変更
											app.wk_move_wait[ n ] = (short)str_num_get( app, menustr, app.str_num_idx, ",)" );
											break;
										case 'R':	// 向き変更（右）
											if ( tmpmenustr[ app.str_num_idx ] != ',' && tmpmenustr[ app.str_num_idx ] != ')' )
											{
												app.wk_move_pos_x[ n ] += (short)view_in_hosei_get( app, app.wk_move_pos_x[ n ], 0 );
												i = str_num_get( app, menustr, app.str_num_idx, ",)" );
												app.wk_move_pos_x[ n ] += (short)( i * 60 );
												app.wk_move_pos_x[ n ] += (short)( app.str_num_dec * 60 / app.str_num_car );
											}
											else
											{
												app.wk_move_muki[ n ] = 0;
												app.str_end_cod = (tmpmenustr[ app.str_num_idx ]);
												app.str_num_idx++;
											}
											break;
										case 'U':	// 向き変更（上）
											if ( tmpmenustr[ app.str_num_idx ] != ',' && tmpmenustr[ app.str_num_idx ] != ')' )
											{
												app.wk_move_pos_y[ n ] -= (short)view_in_hosei_get( app, app.wk_move_pos_y[ n ], 1 );
												i = str_num_get( app, menustr, app.str_num_idx, ",)" );
												app.wk_move_pos_y[ n ] -= (short)( i * 60 );
												app.wk_move_pos_y[ n ] -= (short)( app.str_num_dec * 60 / app.str_num_car );
											}
											else
											{
												app.wk_move_muki[ n ] = 1;
												app.str_end_cod = (tmpmenustr[ app.str_num_idx ]);
												app.str_num_idx++;
											}
											break;
										case 'L':	// 向き変更（左）
											if ( tmpmenustr[ app.str_num_idx ] != ',' && tmpmenustr[ app.str_num_idx ] != ')' )
											{
												app.wk_move_pos_x[ n ] -= (short)view_in_hosei_get( app, app.wk_move_pos_x[ n ], 2 );
												i = str_num_get( app, menustr, app.str_num_idx, ",)" );
												app.wk_move_pos_x[ n ] -= (short)( i * 60 );
												app.wk_move_pos_x[ n ] -= (short)( app.str_num_dec * 60 / app.str_num_car );
											}
											else
											{
												app.wk_move_muki[ n ] = 2;
												app.str_end_cod = (tmpmenustr[ app.str_num_idx ]);
												app.str_num_idx++;
											}
											break;
										case 'D':	// 向き変更（下）
											if ( tmpmenustr[ app.str_num_idx ] != ',' && tmpmenustr[ app.str_num_idx ] != ')' )
											{
												app.wk_move_pos_y[ n ] += (short)view_in_hosei_get( app, app.wk_move_pos_y[ n ], 3 );
												i = str_num_get( app, menustr, app.str_num_idx, ",)" );
												app.wk_move_pos_y[ n ] += (short)( i * 60 );
												app.wk_move_pos_y[ n ] += (short)( app.str_num_dec * 60 / app.str_num_car );
											}
											else
											{
												app.wk_move_muki[ n ] = 3;
												app.str_end_cod = (tmpmenustr[ app.str_num_idx ]);
												app.str_num_idx++;
											}
											break;
										case 'J':	// ジャンプ
										case 'F':	// ジャンプ
											if( c == 'F' )
											{
												app.wk_move_pos_x[ n ] = (short)app.scr_hensu[ 1111 ];
												app.wk_move_pos_y[ n ] = (short)app.scr_hensu[ 1112 ];
												app.wk_move_muki[ n ] = (sbyte)app.scr_hensu[ 316 ];
											}
											app.wk_move_jmp[ n ] = 1;
											app.str_end_cod = tmpmenustr[ app.str_num_idx ];
											app.str_num_idx++;
											app.quick_save_flg = 2;
											if ( k2 == 200 || k2 == 201 )
											{
												app.map_jamp_flg = true;
											}
											break;
										case 'T':	// 移動継続フラグ変更
											i = str_num_get( app, menustr, app.str_num_idx, ",)" );
											if ( i == 1 )
											{
												app.wk_move_flg_set[ n ] |= SYS_KEY_BUTTON_ON;
											}
											else
											{
												app.wk_move_flg_clr[ n ] |= SYS_KEY_BUTTON_ON;
											}
											break;
										case 'P':	// パターン番号変更
											c = tmpmenustr[ app.str_num_idx ];
											if ( c == 'T' )
											{
												app.str_num_idx++;
												app.wk_move_ptn_num[ n ] = (short)str_num_get( app, menustr, app.str_num_idx, ",)" );
											}
											else if(c == 'C')
											{
												l = 1;
												if ( menustr[ app.str_num_idx + 1 ] == 'N' )
												{
													app.str_num_idx++;
												}
												else
												{
													app.wk_move_pos_x[ n ] = app.gchr_x[ app.plyIdx ];
													app.wk_move_pos_y[ n ] = app.gchr_y[ app.plyIdx ];
												}
												app.str_num_idx++;
												app.str_end_cod = tmpmenustr[ app.str_num_idx ];
												app.str_num_idx++;
											}
											else if(c == 'O')
											{
												app.wk_move_pos_x[ n ] = app.gchr_x[ app.plyIdx ];
												app.wk_move_pos_y[ n ] = app.gchr_y[ app.plyIdx ];
												app.wk_move_jmp[ n ] = 1;
												app.str_num_idx++;
												app.str_end_cod = tmpmenustr[ app.str_num_idx ];
												app.str_num_idx++;
											}
											else if(c == 'R')
											{
												app.str_num_idx++;
												app.wk_move_pru_cnt[ n ] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
											}
											else
											{
												app.wk_move_pyon_cnt[ n ] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
											}
											break;
										case 'K':	// ならし方位
											app.wk_move_pyon_rot[ n ] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
											break;
										case 'Q':	// ウェイトキャンセル
											i = str_num_get( app, menustr, app.str_num_idx, ",)" );
											if ( i == 1 )
											{
												app.wk_move_flg_set[ n ] |= USER_KEY_BUTTON_MAX;
											}
											else
											{
												app.wk_move_flg_clr[ n ] |= USER_KEY_BUTTON_MAX;
											}
											break;
										case 'C':	// コリジョンのキャンセル
											i = str_num_get( app, menustr, app.str_num_idx, ",)" );
											if ( i == 1 )
											{
												app.wk_move_flg_set[ n ] |= KEY_DIR_18;
											}
											else
											{
												app.wk_move_flg_clr[ n ] |= KEY_DIR_18;
											}
											break;
										case 'A':
											c = tmpmenustr[ app.str_num_idx ];
											if ( c == 'L' )
											{
												app.str_num_idx++;
												i = str_num_get( app, menustr, app.str_num_idx, ",)" );
												if ( i > 100 )
												{
													i = 100;
												}
												else if ( i < 0 )
												{
													i = 0;
												}
												app.wk_move_alpha[ n ] = (sbyte)i;
											}
											else if ( c == 'S' )
											{
												app.str_num_idx++;
												i = str_num_get( app, menustr, app.str_num_idx, ",)" );
												if ( i < 0 )
												{
													i = 0;
												}
												app.wk_move_alpha_time[ n ] = (sbyte)i;
											}
											else if ( c == 'A' )
											{
												app.str_num_idx++;
												c = tmpmenustr[ app.str_num_idx ];
												if ( c == 'N' )
												{
													app.str_num_idx++;
													i = str_num_get( app, menustr, app.str_num_idx, ",)" );
													if ( i > 100 )
													{
														i = 100;
													}
													else if ( i < 0 )
													{
														i = 0;
													}
													app.wk_move_blend_add[ n ] = (sbyte)i;
												}
												else if ( c == 'C' )
												{
													app.str_num_idx++;
													i = str_num_get( app, menustr, app.str_num_idx, ",)" );
													if ( i < 0 )
													{
														i = 0;
													}
													app.wk_move_blend_add_cnt[ n ] = (sbyte)i;
												}
												else if ( c == 'S' )
												{
													app.str_num_idx++;
													i = str_num_get( app, menustr, app.str_num_idx, ",)" );
													if ( i < 0 )
													{
														i = 0;
													}
													app.wk_move_blend_add_time[ n ] = (sbyte)i;
												}
											}
											break;
										case 'H':	// 描画カット禁止
											i = str_num_get( app, menustr, app.str_num_idx, ",)" );
											if ( i == 1 )
											{
												app.wk_move_flg_set[ n ] |= (int)0x40000000;
											}
											else
											{
												app.wk_move_flg_clr[ n ] |= (int)0x40000000;
											}
											break;
										case 'O':	// 描画座標Ｘのオフセット
											app.wk_move_draw_ofx[ n ] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
											break;
										case 'o':	// 描画座標Ｙのオフセット
											app.wk_move_draw_ofy[ n ] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
											break;
										case 'r':	// ウェイト時の自動リセット無し
											i = str_num_get( app, menustr, app.str_num_idx, ",)" );
											if ( i == 2 )
											{
												app.wk_move_flg_set[ n ] |= (int)0x10000000;
											}
											else if ( i == 1 )
											{
												app.wk_move_flg_set[ n ] |= 0x800000;
											}
											else
											{
												app.wk_move_flg_clr[ n ] |= 0x800000;
												app.wk_move_flg_clr[ n ] |= (int)0x10000000;
											}
											break;
										case 'p':	// プルプル・ピョンピョン回数
											c = tmpmenustr[ app.str_num_idx ];
											if ( c == 'r' )
											{
												app.str_num_idx++;
												i = str_num_get( app, menustr, app.str_num_idx, ",)" );
												if ( i == 1 )
												{
													app.wk_move_flg_set[ n ] |= 0x1000;
													app.wk_move_pru_cnt[ n ] = (sbyte)i;
												}
												else
												{
													app.wk_move_flg_clr[ n ] |= 0x1000;
												}
											}
											else
											{
												app.str_num_idx++;
												i = str_num_get( app, menustr, app.str_num_idx, ",)" );
												if ( i != 0 )
												{
													app.wk_move_flg_set[ n ] |= unchecked( (int)0x80000000 );
													app.wk_move_pyon_cnt[ n ] = (sbyte)i;
												}
												else
												{
													app.wk_move_flg_clr[ n ] |= unchecked( (int)0x80000000 );
												}
											}
											break;
										case 'k':	// ピョンピョン停止位相
											app.wk_move_pyon_rot_frame[ n ] = (sbyte)str_num_get( app, menustr, app.str_num_idx, ",)" );
											break;
										case '*':
											c = tmpmenustr[ app.str_num_idx ];
											app.str_num_idx++;
											switch( c )
											{
												case 'E':
													scr_eve_move_para_set( app, menustr, tmpmenustr, c, n, 0, 5 );
													break;
												case 'M':	// 足音変更
													i = str_num_get( app, menustr, app.str_num_idx, ",)" );
													app.wk_move_snd_para[ n ][ 0 ] = (sbyte)( i / 100 & 0xff );
													app.wk_move_snd_para[ n ][ 1 ] = (sbyte)( i % 100 & 0xff );
													break;
												case 'U':
												case 'D':
													scr_eve_move_para_set( app, menustr, tmpmenustr, c, n, tt[ 0 ], 1 );
													tt[ 0 ]++;
													break;
												case 'F':	// フラグ操作
													scr_eve_move_para_set( app, menustr, tmpmenustr, c, n, tt[ 0 ], 2 );
													tt[ 0 ]++;
													break;
												case 'H':	// 変数操作
													scr_eve_move_para_set( app, menustr, tmpmenustr, c, n, tt[ 1 ], 2 );
													tt[ 1 ]++;
													break;
												case 'V':
													i = str_num_get( app, menustr, app.str_num_idx, ",)" );
													app.wk_move_cmd_para[ n ][ o ][ 0 ] = (short)c;
													app.wk_move_cmd_para[ n ][ o ][ 1 ] = (short)i;
													o++;
													break;
											}
											break;
										case 'z':
											c = tmpmenustr[ app.str_num_idx ];
											app.str_num_idx++;
											if ( c == 'a' )
											{
												app.wk_move_pos_z[ n ] = str_num_get( app, menustr, app.str_num_idx, ",)" ) << KEY_DIR_SC_UP;
												app.wk_move_pos_z[ n ] += ( app.str_num_dec << KEY_DIR_SC_UP ) / app.str_num_car;
											}
											else if ( c == 's' )
											{
												app.wk_move_zspd[ n ] = str_num_get( app, menustr, app.str_num_idx, ",)" ) << KEY_DIR_SC_UP;
												app.wk_move_zspd[ n ] += ( app.str_num_dec << KEY_DIR_SC_UP ) / app.str_num_car;
											}
											break;
									}
								}
								if ( k2 < 180 )
								{
									if ( app.wk_move_pos_x[ n ] != app.gchr_x[ k2 ] || app.wk_move_pos_y[ n ] != app.gchr_y[ k2 ] )
									{
										if ( app.wk_move_spd[ n ] == 0 )
										{
											app.wk_move_spd[ n ] = KEY_DIR_SC_UP;
										}
									}
								}
								n++;
								bo = true;
								while ( bo )
								{
									if ( l != 0 )
									{
										bo = false;
									}
									else if ( app.str_num_idx >= menustr_max )
									{
										boo1 = bo = false;
									}
									else
									{
										c = tmpmenustr[ app.str_num_idx ];
										if ( c == '+' )
										{
											c = tmpmenustr[ app.str_num_idx + 1 ];
											switch ( c )
											{
												case '(':
													app.str_num_idx += 2;
													bo = false;
													break;
												case 'E':
													p = 1;
													app.str_num_idx += 4;
													muki = 1;
													break;
												case 'A':
													app.str_num_idx += 4;
													muki = 1;
													break;
												case 'L':
													app.str_num_idx += 4;
													w = 1;
													break;
											}
										}
										else
										{
											boo1 = bo = false;
										}
									}
								}
							}
							menustr_idx += app.str_num_idx - menustr_idx - 1;
							if ( put_cnt >= 65534 )
							{
								q = move_chr_make_idx_get( app, k2 );
								if ( q >= 0 )
								{
									if ( p != 0 )
									{
										app.move_aft_eve = k2;
									}
									app.move_act_flg |= muki;
									app.move_lop_flg[ q ] = w;
									if ( w != 0 )
									{
										app.move_lop_chr = k2;
									}
									app.move_wait_time[ q ] = 0;
									app.move_pos_idx[ q ] = 0;
									app.move_pos_cnt[ q ] = n;
									if ( k2 < 180 )
									{
										app.move_chr_spd_mem[ q ] = (short)app.gchr_spd[ k2 ];
									}
									else if ( k2 == 200 || k2 == 201 )
									{
										app.scr_flg[ KEY_DIR_SC_DN ] = 1;
									}
									for ( a = 0 ; a < n ; a++ )
									{
										app.move_pos_x[ q ][ a ] = app.wk_move_pos_x[ a ];
										app.move_pos_y[ q ][ a ] = app.wk_move_pos_y[ a ];
										app.move_spd[ q ][ a ] = app.wk_move_spd[ a ];
										app.move_ang[ q ][ a ] = app.wk_move_ang[ a ];
										app.move_ang_cnt[ q ][ a ] = app.wk_move_ang_cnt[ a ];
										app.move_muki[ q ][ a ] = app.wk_move_muki[ a ];
										app.move_wait[ q ][ a ] = app.wk_move_wait[ a ];
										app.move_jmp[ q ][ a ] = app.wk_move_jmp[ a ];
										app.move_flg_set[ q ][ a ] = app.wk_move_flg_set[ a ];
										app.move_flg_clr[ q ][ a ] = app.wk_move_flg_clr[ a ];
										app.move_pyon_cnt[ q ][ a ] = app.wk_move_pyon_cnt[ a ];
										app.move_pyon_rot[ q ][ a ] = app.wk_move_pyon_rot[ a ];
										app.move_pyon_rot_frame[ q ][ a ] = app.wk_move_pyon_rot_frame[ a ];
										app.move_draw_ofx[ q ][ a ] = app.wk_move_draw_ofx[ a ];
										app.move_draw_ofy[ q ][ a ] = app.wk_move_draw_ofy[ a ];
										app.move_pru_cnt[ q ][ a ] = app.wk_move_pru_cnt[ a ];
										app.move_ptn_num[ q ][ a ] = app.wk_move_ptn_num[ a ];
										app.move_alpha[ q ][ a ] = app.wk_move_alpha[ a ];
										app.move_alpha_time[ q ][ a ] = app.wk_move_alpha_time[ a ];
										app.move_blend_add[ q ][ a ] = app.wk_move_blend_add[ a ];
										app.move_blend_add_cnt[ q ][ a ] = app.wk_move_blend_add_cnt[ a ];
										app.move_blend_add_time[ q ][ a ] = app.wk_move_blend_add_time[ a ];
										app.move_pos_z[ q ][ a ] = app.wk_move_pos_z[ a ];
										app.move_zspd[ q ][ a ] = app.wk_move_zspd[ a ];
										for ( p = 0 ; p < 7 ; p++ )
										{
											app.move_efe_para[ q ][ a ][ p ] = app.wk_move_efe_para[ a ][ p ];
										}
										for ( p = 0 ; p < 2 ; p++ )
										{
											app.move_snd_para[ q ][ a ][ p ] = app.wk_move_snd_para[ a ][ p ];
										}
										for ( o = 0 ; o < 1 ; o++ )
										{
											for ( p = 0 ; p < 2 ; p++ )
											{
												app.move_fset_para[ q ][ a ][ o ][ p ] = app.wk_move_fset_para[ a ][ o ][ p ];
											}
											for ( p = 0 ; p < 2 ; p++ )
											{
												app.move_hset_para[ q ][ a ][ o ][ p ] = app.wk_move_hset_para[ a ][ o ][ p ];
											}
										}
										for ( o = 0 ; o < 1 ; o++ )
										{
											for ( p = 0 ; p < 2 ; p++ )
											{
												app.move_cmd_para[ q ][ a ][ o ][ p ] = app.wk_move_cmd_para[ a ][ o ][ p ];
											}
										}
									}
								}
							}
						}
							break;
						case 'y':	// Ｇｏｌｄ操作
							ch = tmpmenustr[ menustr_idx ];
							if ( ch == '(' )
							{
								app.str_num_idx = menustr_idx + 1;
								i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								menustr_idx = app.str_num_idx - 1;
								if ( put_cnt >= 65534 && app.mes_gold_flg == 0 )
								{
									hen_gold_add( app, i );
									app.mes_gold_flg = 1;
								}
							}
							break;
						case 'T':	// トップメッセージ
						{
							q1 = 1;
							ch = tmpmenustr[ menustr_idx ];
							if ( ch == '(' )
							{
								app.str_num_idx = menustr_idx + 1;
								j = str_num_get( app, menustr, app.str_num_idx, ",)" );
								i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								l = str_num_get( app, menustr, app.str_num_idx, ",)" );
								m = str_num_get( app, menustr, app.str_num_idx, ",)" );
								n = str_num_get( app, menustr, app.str_num_idx, ",)" );
								o = str_num_get( app, menustr, app.str_num_idx, ",)" );
								p = str_num_get( app, menustr, app.str_num_idx, ",)" );
								menustr_idx = app.str_num_idx - 1;
								if ( put_cnt >= 65534 && ( app.top_msg_set_flg & ( 1 << app.top_msg_set_cnt ) ) == 0 )
								{
									q = get_top_msg_idx( app );
									if ( q >= 0 )
									{
										app.top_msg_tbl[ q ][ 0 ] =(short) j;
										app.top_msg_tbl[ q ][ 1 ] = (short)i;
										app.top_msg_tbl[ q ][ 2 ] = (short)q;
										app.top_msg_tbl[ q ][ 3 ] = (short)m;
										app.top_msg_tbl[ q ][ 4 ] = (short)n;
										app.top_msg_tbl[ q ][ 5 ] = (short)o;
										app.top_msg_tbl[ q ][ 6 ] = app.top_msg_tbl[ q ][ 7 ] = (short)p;
										app.top_msg_tbl_cnt++;
										app.top_msg_set_flg |= ( 1 << app.top_msg_set_cnt );
										app.top_msg_set_cnt++;
										app.key_zero_cnt_time = 0;
										app.not_key_zero_cnt_time = 200;
									}
								}
							}
						}
							break;
						case 'd':
							app.gamPha = 5;
							break;
						case 'O':
							ch = tmpmenustr[menustr_idx];
							if (ch == '(')
							{
								app.str_num_idx = menustr_idx + 1;
								i = str_num_get(app, menustr, app.str_num_idx, ",)");
								if (put_cnt != 65534)
								{
									setFont(0, i);
								}
								menustr_idx = app.str_num_idx - 1;
							}
							break;
						case 'p':
							ch = tmpmenustr[menustr_idx];
							if (ch == '(')
							{
								app.str_num_idx = menustr_idx + 1;
								i = str_num_get(app, menustr, app.str_num_idx, ",)");
								j = str_num_get(app, menustr, app.str_num_idx, ",)");
								if (put_cnt >= 65534)
								{
									app.scr_msg_user_x = i;
									app.scr_msg_user_y = j;
									x = i;
									y = 480 + screen_ofy + j;
								}
								menustr_idx = app.str_num_idx - 1;
							}
							break;
						case 'o':
							ch = tmpmenustr[ menustr_idx ];
							if( ch == '(' ) {
								app.str_num_idx = menustr_idx + 1;
								i = str_num_get( app, menustr, app.str_num_idx, ",)" );
								if ( put_cnt >= 65534 && app.scr_voice_req_flg == 0 ) {
									voice_req_trans( "evoi" , i );
									app.scr_voice_req_flg = 1;
								}
								menustr_idx = app.str_num_idx - 1;
							}
							break;
					}
					break;
				default:			// 表示文字
					sb.Append(menustr1);
					sb.Append(c);
					menustr1 = sb.ToString();
					sb.Length = 0;
					ret++;
					if (strW > 0)
					{
						int sW = get_str_width(menustr1) + font_size;

						if (sW >= strW)
						{
							line_feed = true;
						}
					}
					break;
			}

			if ( put_flg > 0 && put_all == 0 || put_cnt < 65534 && put_all == 0 )
			{
				if ( put_cnt != 65534 && menustr1.Length > 0 ) {
					if ( put_cnt == 65535 || ret <= put_cnt )
					{
						menustr2 += menustr1;
						code_string_draw( app, menustr1, x ,y + pp , put_color , put_all , put_char );
						x += get_str_width( menustr1 );
						menustr1 = string.Empty;

						if ( put_cnt != 65535 && ret == put_cnt ) {
							break;
						}
					}
					else if ( ret > put_cnt )
					{
						menustr1 = string.Empty;
						break;
					}
				}
			}
		}
		if ( put_cnt != 65534 && menustr1.Length > 0 ) {
			code_string_draw( app, menustr1 , x ,y + pp , put_color , put_all , put_char );
		}

		if ( q1 != 0 )
		{
			return q1;
		}

		if ( menustr_idx >= menustr_max )
		{
			return -1;
		}
		return 0;
	}

}
