/*
 * Draws the save/load slot screen, builds the post-clear save state, and routes the game phase
 * after a script ends, using the scr_hensu[6] code. Message-driven modes and per-frame key input
 * are handled here, where held keys auto-repeat and input is cleared while ads are shown. It also
 * holds the loading gauge, angle and distance helpers, and the menu cursor set up by
 * sel_ctrl_sub_init and advanced each frame by sel_ctrl. Record saving and loading pass through
 * app.any_buff, with shorts stored as low byte first. Resource, script and map-stop reads each
 * return a byte count or -1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	/// <summary>
	/// Set to 1 in game_end_chk when a map banner request succeeds. key_proc blocks all input while
	/// it is nonzero and treats 9999 as the state a tap can end.
	/// </summary>
	int map_ad_banner_show_flg;
	/// <summary>
	/// Set to 1 by key_proc when the map banner flag is 9999 and a non-move key is newly pressed.
	/// </summary>
	int map_ad_banner_show_end_flg;
	// クエスト名 (quest_narabi_tblの0～102)
	string[] quest_name_tbl = fill_tbl(103, string.Empty);
	/// <summary>
	/// English quest names, indexed by the same save field [4] as quest_name_tbl.
	/// </summary>
	string[] e_quest_name_tbl = fill_tbl(103, string.Empty);

	/// <summary>
	/// Draws save slot idx, with sel as the highlighted slot. The action button and the party are
	/// drawn only while the menu is not sliding (menu_pos_add_x and menu_pos_spd_x both 0). Fields
	/// of sav_tmp_dat[idx] read here: [0] is nonzero for a used slot and its bits 1–2 pick a
	/// marker, [1] is the map, [2]/[3] the time, [4] the quest, [6]/[7] a joined number, [113+] the
	/// party and [121] the difficulty.
	/// </summary>
	private void save_item_draw(GameLib app,int idx,int x,int y,int sel)
	{
		int i;
		int i_y;
		int col;
		int wide;
		int high;
		int tmp_x;
		int tmp_y;
		int put_shape;
		short my_item;
		int flcl;
		string str=null;
		
		// Indices into pos for each text block. wait_m (6) is also the array length, so btn_num
		// (5) is the last entry.
		const int itm_y=0;
		const int dupe_y=1;
		const int scrl_s=2;
		const int btl_s=3;
		const int menu_s=4;
		const int btn_num=5;
		const int wait_m=6;
		
		/*座標調整*/		
		Pos2Int[] pos=new Pos2Int[wait_m];
		Pos2Int pos_wk;
		
		for(i=0;i<wait_m;i++)
		{
			pos[i]=new Pos2Int();
		}

		// Offsets copied into pos by getPosision only in the pay shop; elsewhere pos keeps its
		// default-constructed entries.
		Pos2Int[] adj_pos=
		{
			new Pos2Int(	-250,	0),
			new Pos2Int(	-250,	-10),
			new Pos2Int(	-250,	-20),
			new Pos2Int(	-250,	-20),
			new Pos2Int(	0,	60),
			new Pos2Int(	-444,	USER_KEY_BUTTON_MAX),
		};

		if ( isKakinShop(app) )
		{
			getPosision(ref pos,adj_pos);
		}
		if(app.menu_pos_add_x==0 && app.menu_pos_spd_x==0)
		{
			// Starts with the disabled look: grey text and shape KEY_DIR_ANA_ALL.
			flcl=1;
			__setColor(app,0x949494);
			setShadowColor(app,0);
			put_shape=KEY_DIR_ANA_ALL;
			// Enabled while saving (selSys 0) or when the selected slot holds data, so loading an
			// empty slot keeps the grey button.
			if(app.selSys==0 || app.sav_tmp_dat[sel][0]!=0)
			{
				__setColor(app,0xffffff);
				put_shape=100;
				if(app.sys_save[KEY_DIR_17]!=0)
				{
					// The 0x4000 window bit is added only in menu phases KEY_DIR_11 or KEY_DIR_7,
					// and only when sys_save[KEY_DIR_17] is set.
					if(app.sys_menu_pha==KEY_DIR_11 || app.sys_menu_pha==KEY_DIR_7) flcl|=0x4000;
					__setColor(app,0xffff00);  
				}
			}
			pos_wk=pos[btl_s];
			tmp_x=326+pos_wk.x;
			tmp_y=y+354+pos_wk.y ;
			wide=310;
			high=70;
			// && binds tighter than ||, so gamPha KEY_DIR_2 alone satisfies the second half. The
			// touch region is registered only on frames where genCnt is 0.
			if(((app.gamPha==KEY_DIR_7 || app.gamPha==KEY_DIR_SC_DN || app.gamPha==KEY_DIR_20) && app.sys_menu_pha==KEY_DIR_7)
					|| 
					( ( app.gamPha==KEY_DIR_11 || app.gamPha==KEY_DIR_SC_DN ) && app.sys_menu_pha==KEY_DIR_11 || app.gamPha==KEY_DIR_2) )
			{
				if(app.genCnt==0){
					sys_key_req( 	KEY_DIR_4 , 
					tmp_x , tmp_y , wide , high , 
					1 , 2);
				}
			}
			window_draw
			(
				app ,
				tmp_x ,	tmp_y ,
				wide , high ,
				flcl , 1 ,
				put_shape
			);
			// The label is Load when selSys is 1, the shop's second answer string in the pay shop,
			// and Save otherwise.
			if(app.selSys==1)
			{
				if ( japan ) str="ロードをする";
				else str="Load";
			}
			else if ( isKakinShop(app) )
			{
				if ( japan ) str = menu_sel_ans_str_tbl[USER_KEY_BUTTON_MAX][1];
				else str = e_menu_sel_ans_str_tbl[USER_KEY_BUTTON_MAX][1];
			}
			else 
			{
				if ( japan ) str="セーブをする";
				else str="Save";
			}
			// Centred horizontally on the window and vertically by font_size inside its 70-pixel
			// height.
			drawString_sub( app , str , tmp_x+wide/2 , tmp_y+(high-font_size)/2 , 9 );
		}
		__setColor(app,0xffffff);
		setShadowColor(app,0);
		
		put_shape=8;
		// The party row is shown only under the selected slot, and only if that slot is used.
		if( app.menu_pos_add_x==0 && app.menu_pos_spd_x==0 && idx==sel )
		{
			if(app.sav_tmp_dat[sel][0]!=0)
			{
				int tmp_cnt=0;
				col=0x199980;
				// Worked value: (0x199980*100+58982)/0xffff gives 2560 in integer division.
				col=((col)*100+58982)/0xffff;
				// tmp_cnt counts how many of the first three party fields (113–115) are not -1.
				for(i=0;i<3;i++){if(app.sav_tmp_dat[idx][113+i]!=-1){tmp_cnt++;}}
				
				for(i=0;i<6;i++)
				{
					my_item=app.sav_tmp_dat[idx][113+i];
					if(my_item>=0)
					{
						// Spreads members 258 apart, centred on 480. With tmp_cnt 3 the x values
						// are 94, 352 and 610; with tmp_cnt 1 the single member sits at 352.
						tmp_x=480-tmp_cnt*128-(tmp_cnt-1)+sav_tairetu_idx_get(app,my_item,idx)%tmp_cnt*258;
						tmp_y=540;
						// Only the first tmp_cnt entries get a frame, but every non-negative
						// member gets stats drawn.
						if(i<tmp_cnt)
						{
							draw_ptn_sub2(app,127 , tmp_x ,tmp_y , col ,KEY_ALL_WORK_IDX,0,	100,100,0,0,0,0,0,0);
						}
						// Records which party entry is being drawn just before ply_stat_one_draw
						// runs for it.
						app.save_item_chr_idx=(short)i;
						ply_stat_one_draw(app , tmp_x , tmp_y , my_item , 10 , 0 );
					}
				}
			}
		}
		__setColor(app,0xffb000);
		setShadowColor(app,0);
		pos_wk=pos[itm_y];
		drawString_sub( app , app.menu_one_page_data[idx] , x+pos_wk.x , y+pos_wk.y+ USER_KEY_BUTTON_MAX , 9 );
		pos_wk=pos[dupe_y];
		if ( japan )
		{
			drawString_sub( app , "進行中のＳＴＯＲＹ" , x+pos_wk.x , y+pos_wk.y+ 150 , 9 );
			pos_wk=pos[scrl_s];
			drawString_sub( app , "プレイ時間" , x+pos_wk.x , y+pos_wk.y+ 278 , 9 );
		}
		else
		{
			drawString_sub( app , "Current:" , x+pos_wk.x , y+pos_wk.y+ 150 , 9 );
			pos_wk=pos[scrl_s];
			drawString_sub( app , "Playtime:" , x+pos_wk.x , y+pos_wk.y+ 278 , 9 );
		}
		__setColor(app,0xffffff);
		setShadowColor(app,0);
		if(app.sav_tmp_dat[idx][0]!=0)
		{
			pos_wk=pos[itm_y];
			if ( japan ) drawString_sub( app , map_str[app.sav_tmp_dat[idx][ 1 ]] , x+pos_wk.x , y+pos_wk.y+ 98 , put_shape|1 );
			else drawString_sub( app , e_map_str[app.sav_tmp_dat[idx][ 1 ]] , x+pos_wk.x , y+pos_wk.y+ 98 , put_shape|1 );
			pos_wk=pos[btn_num];
			i=pos_wk.x+	364-KEY_DIR_9+96-180;
			i_y=356-7;
			draw_ptn( app , 292 , x+i , y+pos_wk.y+i_y );
			__setColor(app,0xffffff);
			// `|` binds looser than `&`, so this is ([7] low half shifted left by KEY_DIR_2) OR
			// ([6] low half), joined into one value for draw_kazu_str_sub.
			draw_kazu_str_sub( app , (((app.sav_tmp_dat[idx][ 7 ]&0x0000ffff)<<KEY_DIR_2)| 
					app.sav_tmp_dat[idx][ 6 ]&0x0000ffff) , 1 , 
					x+i+180 , y+i_y+7+pos_wk.y , 1 , 8 , KEY_DIR_5 );
			pos_wk=pos[dupe_y];
			__setColor(app,0xffffff);
			if ( app.sav_tmp_dat[idx][ 4 ] >= 0 )
			{
				// The displayed number is the quest's position in quest_narabi_tbl plus one. A
				// quest at index 0 shows No. 1, and one missing from the table gets IndexOf -1 and
				// shows 0.
				int id_tmp = System.Array.IndexOf( quest_narabi_tbl , app.sav_tmp_dat[idx][ 4 ] ) ;
				if ( japan )
				{
					drawString_sub( app , "ＮＯ．"+get_str_large_num( app , id_tmp + 1 , 1 ) , x+pos_wk.x , y+pos_wk.y+ 184 , 9 );
					drawString_sub( app , get_sav_pname_chg( app , quest_name_tbl[app.sav_tmp_dat[idx][ 4 ]] , idx ) , x+pos_wk.x , y+pos_wk.y+ 218 , 9 );
				}
				else
				{
					drawString_sub( app , "No. "+get_str_large_num( app , id_tmp + 1 , 1 ) , x+pos_wk.x , y+pos_wk.y+ 184 , 9 );
					drawString_sub( app , get_sav_pname_chg( app , e_quest_name_tbl[app.sav_tmp_dat[idx][ 4 ]] , idx ) , x+pos_wk.x , y+pos_wk.y+ 218 , 9 );
				}
			}
			pos_wk=pos[scrl_s];
			// Passes [2] as the first field, then the high and low bytes of [3]. For example, [3]
			// = 0x0A1E gives 10 and 30.
			time_draw( app , x+pos_wk.x+66 , y+pos_wk.y+ 302 , 1 , 
					app.sav_tmp_dat[idx][ 2 ],
					(app.sav_tmp_dat[idx][ 3 ]>>8)&0x00ff,
					app.sav_tmp_dat[idx][ 3 ]&0x00ff );
			pos_wk=pos[dupe_y];
			__setColor(app,0xffb000);
			// Bits 1–2 of [0] pick the marker: 1 or 3 give ◆, 2 gives ■, and 0 draws nothing.
			if ( ( ( app.sav_tmp_dat[idx][ 0 ]&6 )>>1 ) == 1
				 || ( ( app.sav_tmp_dat[idx][ 0 ]&6 )>>1 ) == 3 )
			{
				str="◆";
				if(idx<3){
				drawString_sub( app , str , x+pos_wk.x-100 , y+pos_wk.y+ USER_KEY_BUTTON_MAX , put_shape);
				}
				else {
				drawString_sub( app , str , x+pos_wk.x-100 , y+pos_wk.y+ USER_KEY_BUTTON_MAX , put_shape);
				}
			}
			else if ( ( ( app.sav_tmp_dat[idx][ 0 ]&6 )>>1 ) == 2 )
			{
				str="■";
				if(idx<3){
				drawString_sub( app , str , x+pos_wk.x-100 , y+pos_wk.y+ USER_KEY_BUTTON_MAX , put_shape);
				}
				else {
				drawString_sub( app , str , x+pos_wk.x-100 , y+pos_wk.y+ USER_KEY_BUTTON_MAX , put_shape);
				}
			}
			pos_wk=pos[menu_s];
			// The difficulty text comes from option row opt_dat_idx[3], column [121]. It is placed
			// right after the label using get_str_width.
			i=opt_dat_idx[3];
			setFont(0,KEY_DIR_10);
			if ( japan ) str="難易度：";
			else str="Difficulty:";
			drawString_sub( app , str , x+pos_wk.x-480+KEY_DIR_16 , y+pos_wk.y+ 356 , put_shape );
			__setColor(app,0xffffff);
			if ( japan ) drawString_sub( app , opt_dat_str[i][app.sav_tmp_dat[idx][121]] , x+pos_wk.x-480+KEY_DIR_16+get_str_width(str) , y+pos_wk.y+ 356 , put_shape );
			else drawString_sub( app , e_opt_dat_str[i][app.sav_tmp_dat[idx][121]] , x+pos_wk.x-480+KEY_DIR_16+get_str_width(str) , y+pos_wk.y+ 356 , put_shape );
		}
		else 
		{
			// An empty slot still shows the map name from [1], then dashes and a time drawn with
			// all -1 fields.
			pos_wk=pos[itm_y];
			if ( japan ) drawString_sub( app , map_str[app.sav_tmp_dat[idx][ 1 ]] , x+ pos_wk.x , y+ pos_wk.y + 98, put_shape|1 );
			else drawString_sub( app , e_map_str[app.sav_tmp_dat[idx][ 1 ]] , x+ pos_wk.x , y+ pos_wk.y + 98, put_shape|1 );
			pos_wk=pos[dupe_y];
			drawString_sub( app , "－－－－－－－－－－" , x+ pos_wk.x , y+ pos_wk.y + 218, 9 );
			pos_wk=pos[scrl_s];
			time_draw( app , x+pos_wk.x+66 , y+pos_wk.y + 302, 1 , -1,-1,-1 );
		}
	}
	
	/// <summary>
	/// Builds the post-clear save: copies 2000 flags and 4500 variables from mem_flg/mem_hensu into
	/// scr_flg/scr_hensu, then overrides fixed entries. The map values written to 294/295/299/260
	/// depend on whether scr_flg[95] is 2. It ends with scr_hensu[99] = 1.
	/// </summary>
	private void clear_save_make(GameLib app)
	{
		int i;
		for ( i=0;i<2000;i+=1 )
		{
			app.scr_flg[i] = app.mem_flg [i ];
		}
		for ( i=0;i<4500;i+=1 )
		{
			app.scr_hensu[i] = app.mem_hensu [i ];
		}
		app.scr_flg[60] = 1 ;
		app.scr_hensu[98] = 99 ;
		if(app.scr_flg[95]==2){	
			app.scr_hensu[98] = 8 ;
			app.scr_hensu[ 294 ] = 4140;
			app.scr_hensu[ 295 ] = 1320;
			app.scr_hensu[ 299 ] = KEY_DIR_21;
			app.scr_hensu[ 260 ] = KEY_DIR_21;
		}else{
			app.scr_hensu[ 294 ] = 5760;
			app.scr_hensu[ 295 ] = 1320;
			app.scr_hensu[ 299 ] = KEY_DIR_17;
			app.scr_hensu[ 260 ] = KEY_DIR_17;
		}
		app.scr_hensu[1110] = 3 ;
		app.scr_hensu[ 300 ] = 0;

		app.scr_flg[178] = 0;

		app.scr_hensu[99] = 1 ;
	}

 	/// <summary>
 	/// Acts on the script end code scr_hensu[6] and does nothing while efe_wait_pha is 1. Code 0 is
 	/// ignored and 8 is rewritten to 3. Any other code clears both soft keys, fills the screen,
 	/// frees images and then branches: 7 ending, 10, 1, 2 warp, 6 door warp, otherwise not_flip_cnt
 	/// is reset. scr_hensu[6] itself is not cleared here.
 	/// </summary>
 	private void game_end_chk(GameLib app)
	{
		if (app.efe_wait_pha==1)
		{
			return;
		}

		if (app.scr_hensu[6] == 8) {
			app.scr_hensu[6] = 3;
		} else if (app.scr_hensu[6] != 0) {
			_setSoftLabel(app, 1, "");
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			_setSoftLabel(app, 0, "");
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			// Taken together, sound stops for every code except 6, and except code 10 while gamPha
			// is KEY_DIR_SC_DN.
			if (app.gamPha != KEY_DIR_SC_DN || (app.scr_hensu[6] != 10 && app.scr_hensu[6] != 6)) {
				if (app.scr_hensu[6] != 6) {
					snd_stop(app, 0);
				}
			}
			// The screen is filled white when scr_flg[101] is 2 and black otherwise.
			if (app.scr_flg[101] == 2) {
				__setColor(app, 0xffffff);
			} else {
				__setColor(app, 0x000000);
			}
			_fillRect(0, 0, 960, 640);
			ctl_img_free(app);
			// Field and place numbers are forgotten in the KEY_DIR_SC_DN phase, except on a door
			// warp.
			if (app.gamPha == KEY_DIR_SC_DN && app.scr_hensu[6] != 6) {
				app.fldNum = -1;
				app.plaNum = -1;
				app.scr_flg[KEY_DIR_1] = 0;
			}
			if (app.scr_hensu[6] == 7) {
				// With scr_hensu[99] at 0 the credits phase starts. Otherwise the clear save is
				// built and sys_save is written with its KEY_DIR_5 entry set.
				if ( app.scr_hensu[99] == 0 )
				{
					app.gamPha = KEY_DIR_30;
					app.sftKeyChg = KEY_DIR_4;
					app.sftKeyChg2 = 0;
					app.credit_idx = 0;
					shared_data.sys_window_flg |=KEY_DIR_18;
					app.genCnt=KEY_DIR_16;
				}
				else
				{
					app.gamPha = KEY_DIR_10;
					app.clr_save_flg = 1;
					app.title_jump = 1;
					clear_save_make(app);
					app.sys_save[KEY_DIR_5] = 1;
					data_idx_save(app , app.sys_save , 0 , 0 , SYS_KEY_BUTTON_ON );
					app.sftKeyChg = 9;
					shared_data.sys_window_flg |=KEY_DIR_18;
				}
			} else if (app.scr_hensu[6] == 10) {
					app.gamPha = KEY_DIR_29;
					app.proPha = 0;
					shared_data.key_spr_not_draw = 1;
					image_ptn_set_name_png( app , "set1" , 1 , null , -1 , KEY_DIR_13 , KEY_ALL_WORK_IDX );
			} else if (app.scr_hensu[6] == 1) {
				app.gamPha = 5;
			} else if (app.scr_hensu[6] == 2) {
				/* ワープする。 */
				GSYS.route_ctrl_init( 1 );
				
				// タップ座標を点滅させない
				zoom_tx = zoom_ty = -1;
				app.worpWalk=4;
				app.gamPha = 11;
			} else if (app.scr_hensu[6] == 6) {
				short hh ;
				short mm;
				short door;
				short fl_no;

				// 2+1 is evaluated before &, so hh is the low two bits and mm is bits 2–7. For
				// example, worpMap 45 gives hh 1 and mm 11.
				hh = ( short ) ( app.worpMap & 2+1);
				mm = ( short ) ( app.worpMap >> 2 & 0x003f );

				worp_char_make_set( app);

				/* ワープする。 */
				GSYS.route_ctrl_init( 1 );

				// タップ座標を点滅させない
				zoom_tx = zoom_ty = -1;

				fl_no=app.scr_hensu[299];
				door=app.scr_hensu[300];


				// When the exit is the same map and door as the entry and no reload is pending,
				// the game returns to the current map (KEY_DIR_SC_UP) without a full load. A
				// banner is requested unless scr_flg[178] is set.
				if ( door == hh && fl_no == mm &&		/* 入った時と出口が同じMAP */
						app.map_reload_flg == 0 )
				{
					app.gamPha = KEY_DIR_SC_UP;  //現在地へ戻る時
					app.niku_reset_cancel_flg=1;
					coroutine_make_flg = 2;
					if ( app.scr_flg[178] == 0 && ad_banner_request( app , 0 , 1 , 1 ) != 0 )
					{
						map_ad_banner_show_flg = 1;
					}
				}
				else
				{
					// 座標調整
					if ( ( fl_no == KEY_DIR_4 && mm == KEY_DIR_5 )
						|| ( fl_no == KEY_DIR_5 && mm == KEY_DIR_4 )
						|| ( fl_no == 14 && mm == KEY_DIR_9 )
						|| ( fl_no == KEY_DIR_9 && mm == 14 ) )
					{
						set_map_pos( app , mm );
					}

					app.scr_flg[KEY_DIR_1] = 0;
					// Stores the destination so the next door warp compares against it in 299/300.
					app.scr_hensu[299] = mm;
					app.scr_hensu[300] = hh;

					app.gamPha = 11;

					app.map_reload_flg = 0;
					// worp_name_bk and worp_bit_bk use -1 as "not set". They are applied only when
					// set and are reset to -1 after every door warp.
					if(  app.worp_name_bk != -1 )
					{
						app.scr_hensu[260] = ( short )app.worp_name_bk;
						if( app.scr_hensu[260] <=KEY_DIR_2 && app.scr_hensu[260] > 2 )
						{
							app.scr_hensu[1114] = app.scr_hensu[260];
						}
					}
					if ( app.worp_bit_bk > 0 ){
						app.scr_hensu[268]=( short )app.worp_bit_bk;
						// The bit is written only if it is still clear.
						if(sint_bit_get( app , app.scr_hensu,312,3,app.worp_bit_bk)==0)
							sint_bit_set( app , app.scr_hensu,312,3,app.worp_bit_bk,1);
					}
				}

				app.worp_name_bk=-1;
				app.worp_bit_bk=-1;
				app.scr_flg[59] = 0 ;
				app.scr_flg[KEY_DIR_MAX] = 0 ;

				app.worpWalk = 4;
			} else {
					app.not_flip_cnt = 0;
			}
		}
	}

	/// <summary>
	/// Two-stage handler keyed by scr_hensu[277]. Stage 2 sets up the mode, writes 3 to
	/// scr_hensu[276] and falls straight into stage 3, so the mode's per-frame control also runs on
	/// the setup frame. It returns 0 only for case 7.
	/// </summary>
	private int msg_game_ctrl(GameLib app)
	{
		int rt = 1;
		short a = app.scr_hensu [276];
		if ( a == 2 )
		{
			switch ( app.scr_hensu [ 277 ] )
			{
			case 0://turn over
			case 2://turn over
				app.map_rewrite_flg = 1;
				efe_set(app , KEY_DIR_8 , KEY_DIR_SC_UP , 0 , 0 , 0);
				app.cptDrw &= ~8;
				snd_req_sub(app , KEY_DIR_16 , 1);
				app.bk_HenMsgGamNum=app.scr_hensu[277];
				break;
			// Restores the mode saved by the turn-over case. Because a becomes 3, that restored
			// mode's stage-3 control runs in this same call.
			case 7://return
				app.map_rewrite_flg = 1;
				app.cptDrw &= ~8;
				app.scr_hensu[277]=app.bk_HenMsgGamNum;
				rt = 0;
				break;
			case 1://shop

				shop_menu_make(app, app.scr_hensu[317] , 0);
				break;
			case 5:
				app.selGrp = 0;
				app.selMnu = 0;
				app.selEqu = 0;

				int sel_max = 4 ;
				// Offers three choices instead of four while scr_flg[128] is 0.
				if ( app.scr_flg[ 128 ] == 0 )  sel_max = 3 ;

				sel_ctrl_init( app , 1 , app.selEqu , sel_max  );
				app.sftKeyChg = 3;
				break;

			case 4:
				name_input_init(app, app.scr_hensu[317]);
				// The parameter in 317 is consumed, then reset to -1.
				app.scr_hensu[317] = -1;
				break;

			case 8:
				app.selGrp = 0 ;
				app.selSys=0;
				app.itemIdx=0;
				app.itemIdxSta = 0;

				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				
				app.player_max = (sbyte ) player_num_get( app );

				kakin_sel_ctrl_init( app , 0 );
				break;
				
			case 9:
				break;
				
			case 10:
				app.selSys=1;
				app.selGrp = 1 ;
				app.selItm=0;
				app.selOpt=0;
				app.selOdr=0;
				app.genFlg=0;
				app.selCurSubPos=0;
				app.selBtl=0;
				// itemIdxSta takes the value in 317 before 317 is cleared below.
				app.itemIdxSta = app.scr_hensu[317];

				app.kakin_gatya_flg = 1;
				app.scr_hensu[317] = -1;
				app.kakin_gatya_level = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.kakin_shop_flg=1;
				
				app.gatya_event_flg = 1;
				
				app.cptDrw |= 0x4000000;
				
				app.sub_cock_draw_cancel_flg = 1;

				break;
			}
			app.scr_hensu[276] = 3;
			a = 3;
		}
		if ( a == 3 )
		{
			switch ( app.scr_hensu [ 277 ] )
			{
			case 0://turn over
			case 2://turn over
				disp_efe_ctrl( app );
				// The phase moves to KEY_DIR_18 once bit 7 of efe_draw_flg is set by
				// disp_efe_ctrl.
				if ( ( app.efe_draw_flg & (1<<7)) > 0 )
				{
					app.gamPha = KEY_DIR_18;
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
				}
				app.cptDrw &= ~8;
				break;
			case 1://shop
				app.sftKeyChg=3;
				select_shop_item(app,app.scr_hensu[301]);
				break;
			case 5:
				tougijyou_ctrl( app );
				break;
			case 8:
				kakin_chk_ctrl( app );
				break;
			case 9:
				review_jump_set( app );
				break;
			case 10:
				app.sftKeyChg=0;
				if(app.selSys==1)
				{
					// Inside selSys 1, genFlg nonzero alone is enough, since && binds tighter than
					// ||.
					if(app.selItm!=1 && app.selItm!=7 && app.selItm!=0 ||
							app.genFlg !=0)
					{
						app.sftKeyChg=3;
					}
				}
				kakin_chk_ctrl(app);
				break;				
				
			case 4:	//	ななしの誰様から名前入力
				name_input_ctrl(app , 0);
					break;
			}
		}
		return rt;
	}
	/// <summary>
	/// Updates keys once per frame. joyCnt starts as the keys newly pressed this frame and gains
	/// held keys on repeat. Other keys first repeat at count 8 and then every 4 calls, because the
	/// counter drops back to 4. A key with the _KEY_DIR_SELECT bit uses KEY_DIR_19 and KEY_DIR_16
	/// instead.
	/// </summary>
	private void key_proc(GameLib app)
	{
		// key_stat marks that key_make is updating the key state.
		app.key_stat = 1;		//	キー情報を更新中
		key_make(app);			//	キー情報を更新
		app.key_stat = 0;

		app.joyCnt = app.joyNowTrg ;

		if (app.joy != 0 && app.joy == app.joy_mem)
		{				//	リピート時
			app.joyCnt_cnt++;

			if ( ( app.joy&_KEY_DIR_SELECT ) != 0 )
			{
				if (app.joyCnt_cnt >= KEY_DIR_19)
				{
					app.joyCnt_cnt = KEY_DIR_16;
					app.joyCnt = app.joy;
				}
			}
			else
			{
				if (app.joyCnt_cnt >= 8)
				{
					app.joyCnt_cnt = 4;
					app.joyCnt = app.joy;
				}
			}
		}
		else{
			// joy_mem and the repeat count reset only when neither not_flip_cnt nor joy_wait is
			// pending.
			if ( app.not_flip_cnt == 0 && app.joy_wait == 0 ) {
				app.joy_mem = app.joy;
				app.joyCnt_cnt = 0;
			}
		}
		
		// While any of the three drag buttons is active, bit 1024 is removed from every key word
		// so the held select press does nothing else.
		if ( ( app.joy&_KEY_DIR_SELECT ) != 0 )
		{
			// ドラッグボタンが押されていた時
			for ( int i = 0; i < 3; i++ )
			{
				if ( drag_button_stat_chk( i ) != 0 )
				{
					app.joy &= ~1024L;
					app.joyCnt &= ~1024L;
					app.joyTrg &= ~1024L;
					app.joyNowTrg &= ~1024L;
					break;
				}
			}
		}
		
		interstitial_show_ctrl();		// 要求された全画面広告
		ad_banner_show(app);			// 要求されたバナー広告
		map_ad_banner_show_ctrl();		// マップ読み込み中のバナー
		// While any interstitial or map banner flag is nonzero, every key word and the touch
		// positions are cleared after checking for a dismiss tap. Only a newly pressed key outside
		// DEF_KEY_MOVE, with the flag at 9999, sets the matching end flag.
		if ( admob_show_interstitial_flg != 0 || cb_show_interstitial_flg != 0 || map_ad_banner_show_flg != 0 )
		{
			if ( admob_show_interstitial_flg == 9999 || cb_show_interstitial_flg == 9999 )
			{
				// 全画面広告
				if ( (app.joyTrg & DEF_KEY_MOVE) == 0 && app.joyTrg != 0 )
				{
					show_interstitial_end_flg = 1;
				}
			}
			else
			{
				// マップ下バナー
				if ( map_ad_banner_show_flg == 9999 && (app.joyTrg & DEF_KEY_MOVE) == 0 && app.joyTrg != 0 )
				{
					map_ad_banner_show_end_flg = 1;
				}
			}
			
			app.joy = 0;
			app.joyTrg = 0;
			app.joyOld = 0;
			app.joyCnt = 0;
			app.joyCntPad = 0;
			app.joyCntPadCnt = 0;
			app.joy_wait = 0;
			app.joy_mem = 0;
			app.joyNowTrg = 0;
			app.joyPad = 0;
			touch_pos_clr();
		}
	}

	/// <summary>
	/// When no dialog is open, clears the screen and prints a wait line (English in both branches).
	/// It then draws a bordered bar 360 pixels wide at y 280. len is clamped to 360, so 180 fills
	/// half the bar.
	/// </summary>
	private void draw_gage(GameLib app,int len)
	{
		int y = 280;						//ゲージの位置を指定、上げるのは小さい値
		if ( app.dialogFlg == 0 )
		{
			__setColor( app , 0 );
			_fillRect(0 , 0 , 960, 640 );

			__setColor( app , 0xffffff );
			if ( japan ) drawStringCenter( "Wait a minute." , 480 , 320 );
			else drawStringCenter( "Please wait...", 480 , 320 );
		}


		__setColor(app, 0xffffff);
		_fillRect(300 - 4, y, 360 + 4 + 2, 14);
		__setColor(app, 0 );
		_fillRect(300 - 2, y + 2, 360 + 2 , 10 );
		
		__setColor(app, 0xff);

		if ( len > 360 )
		{
			len = 360;
		}
		_fillRect(300, y + 4, len, 8);
		
	}
	
	/// <summary>
	/// Fixed-point multiply with both inputs scaled by 8. a1 is multiplied by the whole part of a2
	/// (i2 / SYS_KEY_BUTTON_ON), and the low 8 bits of i2, halved twice by KEY_DIR_2, add the
	/// fraction. The sum is divided by 8 and cast to short.
	/// </summary>
	private int mulFX( GameLib app , int a1w , int a2w )
	{
		int i;
		int i1 = a1w * 8;
		int i2 = a2w * 8;
		i = i1 * ( i2 / SYS_KEY_BUTTON_ON );
		// When the whole part truncates to 0 for a negative a2, it starts from -i1.
		if ( i == 0 && i2 < 0 )
		{
			i = i1 * -1;
		}
		i += i1/KEY_DIR_2 * ( i2 & 0xff ) /KEY_DIR_2;
		return (short)( i / 8 );
	}

	/// <summary>
	/// Returns the direction from point 1 to point 2 in degrees 0–359, counting screen-up as
	/// increasing y1 &gt; y2. Identical points return 0. c is |dy| scaled by 0xffff over the
	/// distance from get_sqrt. It is matched in sin90_tbl, which is read up to index 90, and then
	/// mapped by quadrant.
	/// </summary>
	private short sub_deg_get(GameLib app,int x1,int y1,int x2,int y2)
	{
		int deg,c,wk,i;
		long len_sqrt;
		long len = ( long ) (x1 - x2) * ( long ) (x1 - x2);
		len += ( long) (y1 - y2) * ( long) (y1 - y2);
		if (len==0) {
			return 0;
		}
		else{
			len_sqrt=get_sqrt(app,len);
		}

		c=(int)(Math.Abs(( long )(y2-y1))*( long )0xffff / len_sqrt);



		wk=c;
		//	ｔａｂａｌｅ読みだし＆
		//  線形補間したとき、１度ちがいを解消
		for(i=0;i<90;i+=1){
			if(wk>= sin90_tbl[i] && wk<= sin90_tbl[i+1]){
				// The condition reduces to wk > sin90_tbl[i], so the upper entry is taken unless
				// wk equals the lower one. If no pair brackets wk, i ends at 90.
				if(wk - sin90_tbl[i] > sin90_tbl[i] - wk)
				{i+=1;}
				break;
			}
		}
		// Example: going straight up from (0,10) to (0,0) matches i 90, and x1 is not less than
		// x2, so deg = (90-90)+90 = 90.
		if(y1>y2){
			if(x1<x2){
				deg=i;
			}else{
				deg=(90-i) + 90;
			}
		}else{
			if(x1>x2){
					deg=(i) + 180;			
			}else{
				deg=(90-i) + 270;
			}
		}
		if(deg>=360){
			deg=deg-360;
		}
		return ( short )deg;
	}
	/// <summary>
	/// Cheap distance: half the sum of |dx| and |dy|. For example, (0,0) to (3,4) gives 3.
	/// </summary>
	private int sub_dis_get(GameLib app,int x1,int y1,int x2,int y2)
	{
		int x_mem=x2-x1;
		int y_mem=y2-y1;
		if(x_mem<0){
			x_mem*=-1;	//math.abs( ) get
		}
		if(y_mem<0){
			y_mem*=-1;	//math.abs( ) get
		}
		return ((x_mem+y_mem)/2);
	}
	
	/// <summary>
	/// Same formula as sub_dis_get.
	/// </summary>
	private int sub_dis_get_light(GameLib app , int x1 , int y1 , int x2 , int y2 ){
		int x_mem = x2-x1;
		int y_mem = y2-y1;
		if( x_mem < 0 ) x_mem *= -1;
		if( y_mem < 0 ) y_mem *= -1;
		return ((x_mem+y_mem)/2);
	}
	
	private void sel_ctrl_init(GameLib app,int vec,int sel,int max)
	{
		sel_ctrl_sub_init(app,vec,sel,max,1,0);
	}
	
	/// <summary>
	/// Sets up the cursor for sel_ctrl. A start index of max or more falls back to 0. x_len is the
	/// row length used in grid mode (vec 2), and loop_mode selects row wrapping.
	/// </summary>
	private void sel_ctrl_sub_init(GameLib app,int vec,int sel,int max,
													int x_len,int loop_mode)
	{
		app.selVec=vec;
		if(sel>= max){sel = 0;}
		app.selNum=sel;
		app.selMax = max;
		app.selXlen = x_len;
		app.selLoopMode = loop_mode;
	}
	
	/// <summary>
	/// Moves app.selNum by joyCnt and returns it. selVec 0 uses bits 1/8 and 3 uses 65/136; any
	/// other value besides 2 uses 128/64. All of these wrap at both ends. With selMax 0 nothing
	/// moves. A beep plays only when the index changed.
	/// </summary>
	private int sel_ctrl(GameLib app)
	{
		int i;
		int num_mem;
		num_mem=app.selNum;
		if(app.selMax!=0)
		{
			if(app.selVec==2)
			{
				// Linear wrapping: stepping a row past either end jumps to 0 or to selMax-1.
				if(app.selLoopMode==0)
				{
					if((app.joyCnt & 128)!=0)
					{
						if(--app.selNum < 0){app.selNum = app.selMax-1;}
					}
					else if((app.joyCnt & 64)!=0)
					{
						if(++app.selNum >= app.selMax){app.selNum = 0;}
					}
					else if((app.joyCnt & 8)!=0)
					{

						app.selNum+=app.selXlen;
						if(app.selNum >= app.selMax){app.selNum=0;}
					}
					else if((app.joyCnt & 1)!=0)
					{
						app.selNum-=app.selXlen;
						if(app.selNum < 0){app.selNum=app.selMax-1;}
					}
				}
				else
				{
					// max_new rounds selMax up to whole rows. For example, selXlen 3 and selMax 7
					// give 9.
					int max_new=(app.selMax+((app.selXlen-1)))/app.selXlen*app.selXlen ;
					if((app.joyCnt & 128)!=0)
					{
						i=app.selNum / app.selXlen;
						app.selNum -= 1;
						if( app.selNum < 0 ||
								( app.selNum / app.selXlen != i ) )
						{
							// Leaving the row to the left wraps to the row's last existing item.
							// With selXlen 3, index 3 becomes 2 and then 5.
							app.selNum += app.selXlen;
							while( app.selNum>=app.selMax )
							{
								app.selNum-=1;
							}
						}
					}
					else if((app.joyCnt & 64)!=0)
					{
						i=app.selNum / app.selXlen;
						app.selNum += 1;
						if( app.selNum / app.selXlen != i )
						{
							app.selNum -= app.selXlen;
						}
						else if(app.selNum >= app.selMax)
						{
							// Past the end of a short last row, the cursor returns to that row's
							// start. With selMax 7 and selXlen 3, index 6 goes to 7 and then back
							// to 6.
							app.selNum = i*app.selXlen;
						}
					}
					else if((app.joyCnt & 8)!=0)
					{
						app.selNum += app.selXlen;
						if( app.selNum >= app.selMax )
						{
							app.selNum%=app.selXlen;
						}
					}
					else if((app.joyCnt & 1)!=0)
					{
						app.selNum -= app.selXlen;
						if(app.selNum < 0 )
						{
							// Wraps up into the same column of the last row, or the row above if
							// that cell is missing. With selXlen 3 and selMax 7, index 1 becomes
							// -2, then 7, then 4.
							app.selNum+=max_new;
							if( app.selNum >= app.selMax )
							{
								app.selNum -= app.selXlen;
							}
						}
					}
				}
			}
			else if(app.selVec==3){
				if((app.joyCnt & 65)!=0){
					if(--app.selNum < 0){app.selNum = app.selMax-1;}
				}else if((app.joyCnt & 136)!=0){
					if(++app.selNum >= app.selMax){app.selNum = 0;}
				}
			}else{
				if((app.joyCnt & (app.selVec==0?1:128))!=0)
				{
					if(--app.selNum < 0){app.selNum = app.selMax-1;}
				}
				else if((app.joyCnt & (app.selVec==0?8:64))!=0)
				{
					if(++app.selNum >= app.selMax){app.selNum = 0;}
				}
			}
			if(num_mem!=app.selNum)
			{
				snd_req_sub(app,KEY_DIR_9,1);
			}
		}
		return (app.selNum) ;
	}



	/// <summary>
	/// Returns 1 if the system record loaded any bytes into any_buff, otherwise 0.
	/// </summary>
	private int initRecordStore(GameLib app) {
		int result = 0;
		int a = data_idx_load(app , app.any_buff , 0 , app.sys_save.Length );
		if (a > 0) {
			result = 1;
		}
		return result;
	}

	private void _initRecordStore(GameLib app) {
		app.datLodFlg = 0;
		app.gamIniFlg = false;
		app.gamIniFlg2 = false;
		app.gamIniFlg3 = false;
		// With no saved data, all init flags are set and the language is chosen for a first run.
		if (initRecordStore(app) == 0) {
			app.datLodFlg = 1;
			app.gamIniFlg = true;
			app.gamIniFlg2 = true;
			app.gamIniFlg3 = true;
			//最初に
			game_language_set();
		}
	}

	/// <summary>
	/// Packs each short into any_buff low byte first, starting at byte offset pos*2, then saves
	/// size*2 bytes.
	/// </summary>
	private int data_idx_save_short(GameLib app , short[] datap , int id , int pos , int size )
	{
		int i,j;
		j = pos * 2;
		for ( i = pos ; i < pos + size ; i++ )
		{
			app.any_buff[ j++ ] = (sbyte ) (datap[i] & 0x00ff);
			app.any_buff[ j++ ] = (sbyte )((datap[i]>>8) & 0x00ff);
		}
		return data_idx_save( app , app.any_buff , id , pos * 2 , size * 2 );
	}

	private int data_idx_save( GameLib app , sbyte []datap , int id , int pos , int size  )
	{
		return setRecord(app , id , datap ,  size  );
	}


	/// <summary>
	/// Rebuilds shorts from pairs of loaded bytes (low byte plus high byte times
	/// SYS_KEY_BUTTON_ON). It returns the number of shorts, which is the byte count halved.
	/// </summary>
	private int data_idx_load_short( GameLib app , short[] datap , int id , int size )
	{
		int i,j;
		i = data_idx_load( app , app.any_buff , id , size ) /2 ;
		j = 0;
		for ( int l = 0; l < i; l++ )
		{
			datap[l] =( short) ( (app.any_buff [j] & 0x00ff )+ (app.any_buff[j+1] & 0x00ff )*SYS_KEY_BUTTON_ON);
			j += 2;
		}
		return i;
	}

	private int data_idx_load( GameLib app , sbyte[] datap , int id , int size )
	{
		int i;
		i= getRecord(app , id , datap , size );
		return i;
	}

	private int res_data_read_num(GameLib app, int resNam, sbyte[] data,int idx, int first_no , int second_no )
	{
		int ret = -1;
		if (app.errNum == 0) {
			ret = res_data_read_sub(app, resNam+first_no, data, 0, 2);
			if ( shared_data.err_code != 0 ) return -1;
			// The second block is appended at the end of the first, only if the first read gave
			// data and first_no < second_no. Any err_code returns -1.
			if ( ret > 0 && first_no < second_no )
			{
				ret += res_data_read_sub(app, resNam+second_no, data, ret, 2);
				if ( shared_data.err_code != 0 ) return -1;
			}
		}
		return ret;
	}
	/// <summary>
	/// Starts at 0 rather than -1, so a pending errNum yields 0. The second block is read only when
	/// first_no &lt; second_no, whatever the first read returned. Any err_code gives -1.
	/// </summary>
	private int scr_data_read(GameLib app , int name , sbyte[] data , int idx , int first_no , int second_no )
	{
		int ret = 0;
		if (app.errNum == 0) {
			ret = res_data_read_sub(app, name+first_no, data, 0, 1);
			if ( shared_data.err_code != 0 ) return -1;
			if ( first_no < second_no )
			{
				ret += res_data_read_sub(app, name+second_no, data, ret, 1);
				if ( shared_data.err_code != 0 ) return -1;
			}
		}
		return ret;
	}

	private int scr_file_read( GameLib app , string scr_name , sbyte []data , int first_no , int second_no )
	{
		string dat_mei_1wk;
		int dat_siz_mae,dat_siz;
		
		// Names are padded to three digits. For example, first_no 7 gives "<scr_name>_007". Both files
		// are always read, even when first_no equals second_no.
		dat_mei_1wk = string.Format( "{0}_{1:D3}" , scr_name , first_no );
		// Both files are read into app.scr_data, the second one after the first one's bytes.
		dat_siz_mae = file_read( dat_mei_1wk , app.scr_data , 0, app.scr_data.Length );
		dat_mei_1wk = string.Format( "{0}_{1:D3}" , scr_name , second_no );
		dat_siz = dat_siz_mae + file_read( dat_mei_1wk , app.scr_data , dat_siz_mae, app.scr_data.Length );
		
		return dat_siz;
	}

	private int get_bar_data(GameLib app,int name,sbyte[] buff,int pack,int ofs)
	{
		int ret=java_get_bar_data(app,name,buff,pack,ofs);
		return ret;
	}
	
	private int res_data_read(GameLib app, int resNam, sbyte[] data,int idx)
	{
		int ret=res_data_read_sub(app,resNam,data,idx,0);
		return ret;
	}

	/// <summary>
	/// Returns -1 if errNum is already set or the read sets err_code; otherwise it returns what
	/// get_bar_data returned.
	/// </summary>
	private int res_data_read_sub(GameLib app, int resNam, sbyte[] data,int idx, int pack)
	{
		int ret=-1;
		if (app.errNum == 0)
		{
			ret=get_bar_data(app,resNam,data,pack,idx);
			if ( shared_data.err_code != 0 ) return -1;
		}
		return ret;
	}

	private int map_idx_get(GameLib app,int map_no,int pla_no)
	{
		// The map's base index (the places of the maps before it) plus the place number as an
		// offset, as gctrl_map_idx_get counts it.
		int ret=gctrl_map_idx_get(app,map_no,pla_no);
		return ret;
	}

	/// <summary>
	/// Loads the stop points for a map place from map data type 3. The first byte is the count,
	/// followed by count groups of four two-byte values from offset 1. Entries are parsed only when
	/// the count is at most KEY_DIR_ANA_ALL; an empty read leaves scr_stop_cnt at 0.
	/// </summary>
	private void map_stop_get(GameLib app,int map_no,int pla_no)
	{
		int data_end;
		int idx=map_idx_get(app,map_no,pla_no);
		int siz=map_data_read(app , 3 , idx , app.any_buff );
		app.scr_stop_cnt=0;
		if(siz>0){
			app.scr_stop_cnt=app.any_buff[0];
			if(app.scr_stop_cnt<=KEY_DIR_ANA_ALL)
			{
				data_end=1;
				for(int i=0;i<app.scr_stop_cnt;i+=1){
					for(int j=0;j<4;j+=1){
						app.scr_stop[i][j]=(short) bdat_get( app , app.any_buff , data_end , 2);
						data_end+=2;
					}
				}
			}
		}
	}
}
