/*
 * Draws the field characters and the balloons over their heads, and steps their animation
 * counters. gchr_disp chooses one of three paths by image number: 65 and up for sprites with set
 * tints, tiling or additive copies, 61-64 for map object chips, and below 61 for walkers. On the
 * walker path it also advances facing spin, the shake toggle and hop physics, so each call changes
 * state and does not only draw. gchr_cnt_ctrl and gchr_ptn_add move the frame counter that
 * gchr_disp reads through chr_pat_get. fukidasi_ctrl runs balloon timers and clears balloons by
 * mode, and fukidasi_draw draws them, taking the icon from check_up_ptn.
 */
using UnityEngine;
public partial class gameSystem {
	
	/// <summary>
	/// Balloon icon per pattern number (pat - 1): the pattern after the balloon frames 132-136, and
	/// -1 in column 1 for a still icon.
	/// </summary>
	int[,] hukidasi_ptn_tbl = {
		{ 137, -1 }, { 138, -1 }, { 139, -1 }, { 140, -1 }, { 141, -1 },
		{ 142, -1 }, { 143, -1 }, { 144, -1 }, { 145, -1 }, { 146, -1 },
		{ 147, -1 }, { 148, -1 }, { 149, -1 }, { 150, -1 }, { 151, -1 },
		{ 152, -1 }, { 153, -1 }, { 154, -1 }, { 155, -1 }, { 156, -1 },
	};
	/// <summary>
	/// Hop rows (gchr_old_z / 10, 0-12 so the packed value fits a sbyte): start speed and the drop
	/// per step. Values stay within sbyte range, as the hop code casts them.
	/// </summary>
	int[][] pyon_spd_tbl = {
		new int[]{ 8, 8 }, new int[]{ 16, 8 }, new int[]{ 24, 8 }, new int[]{ 32, 8 }, new int[]{ 40, 8 },
		new int[]{ 48, 8 }, new int[]{ 56, 8 }, new int[]{ 64, 8 }, new int[]{ 72, 8 }, new int[]{ 80, 8 },
		new int[]{ 88, 8 }, new int[]{ 96, 8 }, new int[]{ 104, 8 },
	};

	/// <summary>
	/// Draws character num at world position minus scroll plus the map and screen offsets, raised
	/// by gchr_z/0x1000, so z 0x5000 lifts it 5 pixels. Nothing is drawn when gchr_flg has
	/// KEY_DIR_18 set, when the image is 0, or when the character sits at (0,0).
	/// </summary>
	void gchr_disp(GameLib app, int num)
	{
		int i;int d;int ry;int rx;int psc;int ptn_idx;int main_alpha;int brightness;int angle;int ptn;int old_ptn;int boyon_flg;
		boyon_flg = 0;
		ptn = app.gchr_image_num[num];
		if((app.gchr_flg[num]&KEY_DIR_18)==0 && ptn!=0)
		{
			if(app.gchr_x[num]==0 && app.gchr_y[num]==0)
			{
				return;
			}
			// With this flag the character is skipped on even sysTim values, so it is drawn every
			// other frame.
			if((app.gchr_flg[num]&SYS_KEY_BUTTON_ON)!=0 && (app.sysTim&1)==0)
			{
				return;
			}
			main_alpha = app.gchr_alpha[num]&0xff;
			brightness = 100;
			rx = app.gchr_x[num]-app.scr_x+app.map_write_ofx+app.map_stop_err_ofx-screen_ofx;
			ry = app.gchr_y[num]-app.scr_y+app.map_write_ofy-screen_ofy;
			ry -= (int)(app.gchr_z[num]/0x1000);
			rx += app.gchr_ofs_x[num];
			ry += app.gchr_ofs_y[num];
			// The same height value is passed as the last argument of gchr_draw_chr, but only on
			// the walker path below.
			angle = (int)app.gchr_z[num]/0x1000;
			if(app.gchr_add_pru_cnt[num]!=0)
			{
				rx += app.gchr_add_pru[num];
			}
			// Flag 0x400000 fades with layer zoom. Alpha is 10 below zoom 1.05; from there it is
			// 10 plus 200 per unit over 1. Zoom 1.2 gives 50, and 1.45 or more reaches the cap of
			// 100.
			if((app.gchr_flg[num]&0x400000)!=0)
			{
				main_alpha = 10;
				if(layer_zoom[1]>=1.05f)
				{
					main_alpha += (short)((layer_zoom[1]-1)*200);
					if(main_alpha>100)
					{
						main_alpha = 100;
					}
				}
			}
			if(ptn>=65)
			{
				ptn_idx = chr_ptn_idx_tbl[ptn][1];
				psc = chr_pat_get(app,ptn,(int) app.gchr_muki[num],(int) app.gchr_ptn_cnt[num]);
				// Images 86-87 are tiled with one draw per 60-pixel step across the attribute
				// size; 120 by 60 gives draws at offsets (0,0) and (60,0).
				if(ptn>=86 && ptn<=87)
				{
					for(i = 0;i<app.gchr_atr_size_x[num];i+=60)
					{
						for(d = 0;d<app.gchr_atr_size_y[num];d+=60)
						{
							gchr_draw_chr(app,ptn_idx,rx+i,ry+d,(short)psc,main_alpha,brightness,0,0);
						}
					}
				}
				else
				{
					app.trans_mode = 0;
					if(app.gchr_ang[num]!=0)
					{
						app.trans_mode = (short)app.gchr_ang[num];
					}
					// These four images draw a fixed pattern. The pattern chr_pat_get returned
					// only sets the brightness: 252 dims it to 70 and 253 to 40.
					if(ptn==74 || ptn==76 || ptn==78 || ptn==85)
					{
						brightness = 100;
						if(psc==252)
						{
							brightness = 70;
						}
						else if(psc==253)
						{
							brightness = 40;
						}
						if(ptn==76)
						{
							psc = 207;
						}
						else if(ptn==74)
						{
							psc = 206;
						}
						else if(ptn==78)
						{
							psc = 208;
						}
						else if(ptn==85)
						{
							psc = 214;
						}
					}
					else if(ptn==107 || ptn==1072)
					{
						// Images 107 and 1072 facing 0 use trans mode 4, shifted by gchr_ang when
						// that is set.
						if(app.gchr_muki[num]==0)
						{
							app.trans_mode = 4;
							if(app.gchr_ang[num]!=0)
							{
								app.trans_mode = (short)(app.gchr_ang[num]+4);
							}
						}
					}
					if(boyon_flg==0)
					{
						gchr_draw_chr(app,ptn_idx,rx,ry,(short)psc,main_alpha,brightness,0,0);
						chr_draw_scale_half_flg = 0;
					}
					app.trans_mode = 0;
				}
				// Each additive copy uses alpha equal to gchr_blend_add_num percent of main_alpha,
				// so 50 and 80 give 40. alpha_mode and trans_mode are reset afterwards so later
				// draws are unaffected.
				if(app.gchr_blend_add_cnt[num]!=0)
				{
					shared_data.alpha_mode = 1;
					app.trans_mode = 0;
					if(app.gchr_ang[num]!=0)
					{
						app.trans_mode = (short)app.gchr_ang[num];
					}
					d = 0;
					while(d<app.gchr_blend_add_cnt[num])
					{
						gchr_draw_chr(app,ptn_idx,rx,ry,(short)psc,(int)app.gchr_blend_add_num[num]*main_alpha/100,brightness,0,0);
						d++;
					}
					app.trans_mode = 0;
					shared_data.alpha_mode = 0;
				}
			}
			else if(ptn>=61)
			{
				// Images 61-64 show a map object chip from map_mon_put_dat, where 9999 in column 0
				// marks an empty slot.
				int object_chip = ptn-61;
				if(app.map_mon_put_dat[object_chip][0]!=9999)
				{
					int chip_num;
					int yuragi_spd;int yuragi_type;
					chip_num = app.map_mon_put_dat[object_chip][0];
					// Column 1 packs the sway. The low byte is the speed, and 0 means a plain
					// table draw. The high byte picks the mode, passed as 0 or 1 to
					// draw_chr_trans.
					yuragi_spd = app.map_mon_put_dat[object_chip][1]&0xff;
					yuragi_type = app.map_mon_put_dat[object_chip][1]&0xff00;
					psc = -1;
					if(psc<0)
					{
						// Pattern tables are indexed from chip 14, so chip_num must be at least 14
						// here.
						short[] pat_tbl = app.map_mon_pat_tbl[chip_num-14];
						if(yuragi_spd==0)
						{
							draw_chr_tbl(app,chip_num,rx,ry,pat_tbl);
						}
						else if(yuragi_type==0)
						{
							draw_chr_trans(app,chip_num,rx,ry,pat_tbl,8,0);
						}
						else
						{
							draw_chr_trans(app,chip_num,rx,ry,pat_tbl,8,1);
						}
					}
					else
					{
						psc = chr_pat_get(app,app.image_ptn[61]+psc,app.gchr_muki[num],app.gchr_ptn_cnt[num]);
						gchr_draw_chr(app,chip_num,rx,ry,(short)psc,main_alpha,brightness,0,0);
					}
				}
			}
			else
			{
				ptn_idx = chr_ptn_idx_tbl[ptn][1];
				old_ptn = app.gchr_muki[num];
				boyon_flg = 0;
				// A talk facing other than -1 overrides the stored facing for the drawn pattern.
				if(app.gchr_talk_flg[num]!=-1)
				{
					old_ptn = app.gchr_talk_flg[num];
				}
				// These two flags turn the stored facing up or down by one per call, wrapping
				// within 0-3, and draw the new facing.
				if((app.gchr_flg[num]&0x800000)!=0)
				{
					app.gchr_muki[num]++;
					if(app.gchr_muki[num]>3)
					{
						app.gchr_muki[num] = 0;
					}
					old_ptn = app.gchr_muki[num];
				}
				if((app.gchr_flg[num]&0x10000000)!=0)
				{
					app.gchr_muki[num]--;
					if(app.gchr_muki[num]<0)
					{
						app.gchr_muki[num] = 3;
					}
					old_ptn = app.gchr_muki[num];
				}
				// Flag 0x1000 flips gchr_add_pru between 3 and 0 on each call and zeroes its
				// counter.
				if((app.gchr_flg[num]&0x1000)!=0)
				{
					app.gchr_add_pru_cnt[num] = 0;
					if(app.gchr_add_pru[num]==0)
					{
						app.gchr_add_pru[num] = 3;
					}
					else
					{
						app.gchr_add_pru[num] = 0;
					}
				}
				// gchr_old_z packs row*10 plus bounces left, so 23 is row 2 with 3 bounces. Each
				// call lowers the velocity gchr_object_z by the row's column-1 drop (8) and adds
				// it to gchr_z. Landing with 23 stores 22.
				if((app.gchr_flg[num]&0x80000000)!=0)
				{
					int mozi;int zurepat;
					mozi = app.gchr_old_z[num]/10;
					zurepat = app.gchr_old_z[num]%10;
					app.gchr_object_z[num] -= pyon_spd_tbl[mozi][1];
					app.gchr_z[num] += app.gchr_object_z[num];
					if(app.gchr_z[num]<=0)
					{
						app.gchr_z[num] = 0;
						// Landing counts the bounce setting down; while any is left, the character relaunches at
						// gchr_make_z; otherwise the jump state is cleared.
						zurepat--;
						if(zurepat>0)
						{
							app.gchr_object_z[num] = app.gchr_make_z[num];
						}
						else
						{
							zurepat = mozi = 0;
							app.gchr_rot_add_frame_add[num] = 0;
						}
						app.gchr_old_z[num] = mozi*10+zurepat;
					}
				}
				psc = chr_pat_get(app,ptn,old_ptn,(int) app.gchr_ptn_cnt[num]);
				// While scr_flg[37] is set and scr_hensu[299] is at most 2, the player is drawn
				// from another image. Value 1 uses image 107 at index 11. Value 5 uses image 43 at
				// index 12, draws pattern 289 8 right and 36 down, and raises the sprite by
				// air_ship_ofy. Any other value draws no player.
				if(num==app.plyIdx && app.scr_flg[37]!=0 && app.scr_hensu[299]<=2)
				{
					app.trans_mode = 0;
					if(old_ptn==0)
					{
						app.trans_mode = 4;
					}
					if(app.scr_flg[37]==1)
					{
						angle = 107;
						ptn_idx = 11;
						psc = chr_pat_get(app,angle,old_ptn,(int) app.gchr_ptn_cnt[num]);
						draw_chr(app,ptn_idx,rx,ry,(short)psc,0,0);
					}
					else if(app.scr_flg[37]==5)
					{
						angle = 43;
						ptn_idx = 12;
						psc = chr_pat_get(app,angle,old_ptn,(int) app.gchr_ptn_cnt[num]);
						chr_draw_scale_half_flg = 1;
						draw_ptn_sub2(app,289,rx+8,ry+36,100,100,0,70,100,0,0,0,0,0,0);
						draw_chr(app,ptn_idx,rx,ry-app.air_ship_ofy,(short)psc,0,0);
						chr_draw_scale_half_flg = 0;
					}
					app.trans_mode = 0;
				}
				else
				{
					int trans_ptn;
					trans_ptn = ptn;
					// Below KEY_DIR_22, a nonzero all_chr_soubi_chk(app,248,0) swaps KEY_DIR_SC_DN
					// for KEY_DIR_29 and any other image for KEY_DIR_22, then looks up index and
					// pattern again.
					if(ptn<KEY_DIR_22)
					{
						if(all_chr_soubi_chk(app,248,0)!=0)
						{
							if(ptn==KEY_DIR_SC_DN)
							{
								ptn = KEY_DIR_29;
							}
							else
							{
								ptn = KEY_DIR_22;
							}
						}
						ptn_idx = chr_ptn_idx_tbl[ptn][1];
						psc = chr_pat_get(app,ptn,old_ptn,(int) app.gchr_ptn_cnt[num]);
					}
					else if(trans_ptn!=ptn)
					{
						ptn_idx = chr_ptn_idx_tbl[ptn][1];
						psc = chr_pat_get(app,ptn,old_ptn,(int) app.gchr_ptn_cnt[num]);
					}
					app.trans_mode = 0;
					if(app.gchr_ang[num]!=0)
					{
						app.trans_mode = (short)app.gchr_ang[num];
					}
					// Facing 0 on images 1-60 uses trans mode 4, plus gchr_ang when that is set.
					if(old_ptn==0 && ptn>=1 && ptn<=60)
					{
						app.trans_mode = 4;
						if(app.gchr_ang[num]!=0)
						{
							app.trans_mode = (short)(app.gchr_ang[num]+4);
						}
					}
					// At or below KEY_DIR_1, the pattern comes from image_ptn[ptn]+KEY_DIR_2
					// instead when the character stands at its target or has a 0x840 flag. Image 1
					// keeps the normal pattern while mini_map_wait is nonzero, unless a 0x840 flag
					// is set.
					if(ptn<=KEY_DIR_1)
					{
						if((((app.gchr_x[num]==app.gchr_object_x[num] && app.gchr_y[num]==app.gchr_object_y[num]) && (app.gchr_image_num[num]!=1 || app.mini_map_wait==0)) || (app.gchr_flg[num]&0x840)!=0))
						{
							psc = chr_pat_get_sub(app,app.image_ptn[ptn]+KEY_DIR_2,old_ptn,(int) app.gchr_ptn_cnt[num]);
						}
					}
					// boyon_flg goes to gchr_draw_chr for these images, except KEY_DIR_6 and
					// characters with flag 0x40000000.
					if(ptn>=1 && ptn<=KEY_DIR_23 || ptn==KEY_DIR_29)
					{
						if(ptn!=KEY_DIR_6 && (app.gchr_flg[num]&0x40000000)==0)
						{
							boyon_flg = 1;
						}
					}
					chr_draw_scale_half_flg = 1;
					if(num==app.plyIdx)
					{
						// The player is drawn at alpha 60 while scr_flg[79] is set.
						if(app.scr_flg[79]!=0)
						{
							main_alpha = 60;
						}
					}
					gchr_draw_chr(app,ptn_idx,rx,ry,(short) psc, main_alpha,brightness,boyon_flg,angle);
					if(app.gchr_blend_add_cnt[num]!=0)
					{
						shared_data.alpha_mode = 1;
						d = 0;
						while(d<app.gchr_blend_add_cnt[num])
						{
							gchr_draw_chr(app,ptn_idx,rx,ry,(short)psc,(int)app.gchr_blend_add_num[num]*main_alpha/100,brightness,0,0);
							d++;
						}
						shared_data.alpha_mode = 0;
					}
					app.trans_mode = 0;
					chr_draw_scale_half_flg = 0;
				}
			}
		}
	}

	/// <summary>
	/// Advances the frame count by one for characters without the KEY_DIR_18 flag.
	/// </summary>
	void gchr_cnt_ctrl(GameLib app, int num)
	{
		if((app.gchr_flg[num]&KEY_DIR_18)==0)
		{
			gchr_ptn_add(app,num,1);
		}
	}

	/// <summary>
	/// Adds add to gchr_ptn_cnt, doubled under flag 0x1000000, modulo KEY_DIR_10. The table column
	/// is facing*4 + count/6, so each cell holds for 6 counts; count 13 at facing 1 reads column 6.
	/// Bit 0x8000 in the image_ptn entry, or the USER_KEY_BUTTON_MAX flag, freezes the count.
	/// </summary>
	void gchr_ptn_add(GameLib app, int num, int add)
	{
		int ptn;
		ptn = app.image_ptn[(int) app.gchr_image_num[num]];
		if((ptn&0x8000)==0 && (app.gchr_flg[num]&USER_KEY_BUTTON_MAX)==0)
		{
			if((app.gchr_flg[num]&0x1000000)!=0)
			{
				add *= 2;
			}
			app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num]+add)%KEY_DIR_10);
			// A -1 cell ends the cycle early and restarts it at count 0.
			if(chr_ptn_tbl[(int)app.image_ptn[(int) app.gchr_image_num[num]]][app.gchr_muki[num]*4+app.gchr_ptn_cnt[num]/2/3]==-1)
			{
				app.gchr_ptn_cnt[num] = 0;
			}
		}
	}

	/// <summary>
	/// Clears each of the 180 slots whose balloon mode equals mode, or every slot for -1.
	/// </summary>
	void fukidasi_ctrl(GameLib app, int mode)
	{
		int num;
		for(num = 0;num<180;num++)
		{
			if(app.gchr_fuk_mode[num]==(sbyte)mode || mode==-1)
			{
				app.gchr_fuk[num] = -1;
				app.gchr_fuk_move_cnt[num] = 0;
			}
			else if(mode==100 && app.gchr_fuk[num]!=-1 && app.gchr_fuk_mode[num]<100)
			{
				// For mode 100, active balloons with mode below 100 use the mode as a timer. It
				// drops by one per call and clears the balloon once below 0, so mode 2 lasts three
				// calls. Modes whose low byte is 254 or 253 stay up, and the opening count still
				// runs down.
				if((short)(app.gchr_fuk_mode[num]&0xff)!=254 && (short)(app.gchr_fuk_mode[num]&0xff)!=253)
				{
					app.gchr_fuk_mode[num]--;
					if(app.gchr_fuk_mode[num]<0)
					{
						app.gchr_fuk_mode[num] = -1;
						app.gchr_fuk[num] = -1;
					}
				}
				if(app.gchr_fuk_move_cnt[num]>0)
				{
					app.gchr_fuk_move_cnt[num]--;
				}
			}
		}
	}

	/// <summary>
	/// Draws balloons for living, on-screen, visible characters, from the highest index down.
	/// </summary>
	void fukidasi_draw(GameLib app)
	{
		int i ;int num ;int pat ;int dist_ofx ;int rx ;int ry ;
		int[] md = new int[]{0,1,2,3};
		int[][] oftbl = new int[][]{new int[]{0,0},new int[]{0,0},new int[]{0,4},new int[]{0,0},new int[]{0,0}};
		int[] ptn_tbl = new int[]{3,4,3,2};
		for(num = app.eveChrCnt-1;num>=0;num--)
		{
			if(gchr_chk_life(app,num) && chk_scr_area(app,num,app.gchr_x[num],app.gchr_y[num],0) && (app.gchr_flg[num]&KEY_DIR_18)==0)
			{
				if(app.gchr_image_num[num]!=0)
				{
					pat = check_up_ptn(app,num);
					if(pat!=-1)
					{
						rx = app.gchr_x[num]-app.scr_x+app.map_write_ofx+app.map_stop_err_ofx-screen_ofx+3;
						ry = app.gchr_y[num]-app.scr_y+app.map_write_ofy-screen_ofy;
						ry -= (int)(app.gchr_z[num]/0x1000);
						dist_ofx = 0;
						// While gchr_fuk_move_cnt is positive the balloon opens: count 12 shows
						// frame 0, 8-11 frame 1, 4-7 frame 2 and 1-3 frame 3 of patterns 132 and
						// up. Once open it alternates frames 3 and 4 every 4 ticks.
						if(app.gchr_fuk_move_cnt[num]>0)
						{
							i = md[3-app.gchr_fuk_move_cnt[num]/4%4];
							draw_ptn(app,132+i,rx-oftbl[i][0],ry-60-dist_ofx-oftbl[i][1]);
						}
						else
						{
							i = ptn_tbl[app.sysTim/4%2];
							draw_ptn(app,132+i,rx-oftbl[i][0],ry-60-dist_ofx-oftbl[i][1]);
						}
						// The icon appears once the frame reaches 3. A column-1 value other than
						// -1 alternates with column 0 every 4 ticks. pat must be 1-20 to stay
						// inside hukidasi_ptn_tbl.
						if(i>=3 || app.gchr_fuk_move_cnt[num]==0)
						{
							i = hukidasi_ptn_tbl[pat-1,0];
							if(hukidasi_ptn_tbl[pat-1,1]!=-1)
							{
								i = hukidasi_ptn_tbl[pat-1,app.sysTim/4%2];
							}
							draw_ptn(app,i,rx+1,ry-60-dist_ofx);
						}
					}
				}
				// Flag 0x200000 shows icon 137 while the player is closer than KEY_ALL_WORK_IDX.
				// The count starts at 12 on approach, drops once per call and rests at -1 so it
				// does not replay. Leaving the range resets it to 0.
				if((app.gchr_flg[num]&0x200000)!=0)
				{
					if(get_distance(app.gchr_x[app.plyIdx],app.gchr_y[app.plyIdx],app.gchr_x[num],app.gchr_y[num])<KEY_ALL_WORK_IDX)
					{
						if(app.gchr_fuk_move_cnt[num]==0)
						{
							app.gchr_fuk_move_cnt[num] = (sbyte)12;
						}
						else if(app.gchr_fuk_move_cnt[num]>0)
						{
							app.gchr_fuk_move_cnt[num]--;
							if(app.gchr_fuk_move_cnt[num]==0)
							{
								app.gchr_fuk_move_cnt[num] = (sbyte)-1;
							}
						}
						rx = app.gchr_x[num]-app.scr_x+app.map_write_ofx+app.map_stop_err_ofx-screen_ofx;
						ry = app.gchr_y[num]-app.scr_y+app.map_write_ofy-screen_ofy;
						ry -= (int)(app.gchr_z[num]/0x1000);
						if(app.gchr_fuk_move_cnt[num]>0)
						{
							i = md[3-app.gchr_fuk_move_cnt[num]/4%4];
							draw_ptn(app,132+i,rx-oftbl[i][0],ry-60-oftbl[i][1]);
						}
						else
						{
							i = ptn_tbl[app.sysTim/4%2];
							draw_ptn(app,132+i,rx-oftbl[i][0],ry-60-oftbl[i][1]);
						}
						if(i>=3 || app.gchr_fuk_move_cnt[num]<=0)
						{
							draw_ptn(app,137,rx,ry-60);
						}
					}
					else
					{
						app.gchr_fuk_move_cnt[num] = (sbyte)0;
					}
				}
			}
		}
	}

    /// <summary>
    /// Returns scr_hensu[60 + gchr_eve] when the character has an event and that value is nonzero;
    /// event 3 reads scr_hensu[63]. A gchr_fuk value other than -1 overrides it, and -1 means no
    /// balloon.
    /// </summary>
    int check_up_ptn(GameLib app, int chr_num)
	{
		int pat;
		pat = -1;
		if(chr_num>=0)
		{
			if(app.gchr_eve[chr_num]!=0)
			{
				pat = app.scr_hensu[61+app.gchr_eve[chr_num]-1];
				if(pat==0)
				{
					pat = -1;
				}
			}
			if(app.gchr_fuk[chr_num]!=-1)
			{
				pat = app.gchr_fuk[chr_num];
			}
		}
		return pat;
	}
}
