/*
 * Tracks item counts and drives full-screen transition effects on the game state held in GameLib,
 * with equipment checks and script-data readers beside them. item_chk changes or tests an item
 * count, writes the item's name and packed id into script variables, and reports the outcome
 * through scr_flg[2] and its return value. efe_set fills the shared efe_draw_* and efe_para_fix
 * fields; each frame, efe_draw paints from them and disp_efe_ctrl counts the timer down and runs
 * follow-up steps when it reaches zero. efe_wait_set chains an iris around the player through
 * efe_wait_pha, and calc_eve_field_map_tbl walks script bytes with the two reader helpers.
 */
using UnityEngine;
using System;
public partial class gameSystem {

	
	
	/// <summary>
	/// Flash colour chosen by efe_draw_next_bg, read only by the blink case of efe_draw. Entry 0 is
	/// black and the rest are white. efe_set takes the index from scr_hensu[1090] when bg is 9.
	/// </summary>
	private int[]		col_tbl={0, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff};	// 2-15 (message and item colours, 10 + item table) not known: white
	/// <summary>
	/// Start numbers of the item categories. item_chk packs an item as (category&lt;&lt;8)|(number
	/// minus category start). Only the first five entries are compared, so every item from 280 up
	/// lands in category 4.
	/// </summary>
	private short[]		item_base_tbl={ 0, 100, 200, 240, 280, 400 };

	/// <summary>
	/// Adds (flg 1), removes (flg 0) or tests (flg 2 and 3) app.item_chk_cnt of item num. Each
	/// non-weapon count is one sbyte in scr_flg[offset+num], capped at 99, while weapons 100–199
	/// are stored as separate held entries. Returns 1 when the item is held and 0 otherwise, and
	/// leaves 0, 1 or 2 (none, some, full) in scr_flg[2]. It resets item_chk_cnt to 1, so callers
	/// set the count before every call.
	/// </summary>
	private int item_chk(GameLib app,int num, int flg)
	{
		int i;
		int have_wep_idx = -1;
		int item_no=num;
		int item_chk_ret=1;
		int ret_cnt=0;
		int ret_stack=0;
		int offset=660;
		//アイテムインデックスが0:何もないだった場合数値変数<無>に0、一時保存変数を代入
		if(flg == 1 && num == 0){
			num=app.scr_hensu[302];
			app.scr_hensu[302] = 0;
		}
		//アイテムインデックスが339以上だったら600番台から339を引いた物に設定(3章以降のアイテム取得)
		if(num >= 339){
			offset=600;
			num-=339;
		}
		if (flg == 1) {
			if (app.item_chk_cnt > 0) {
				// The held-item list only grows for items below 100 or from 339 up. It grows only
				// when the slot was empty or the list check reports the item missing, which keeps
				// duplicates out.
				if (app.scr_flg[offset+num] == 0 || have_item_list_chk(app,item_no)==0) {
					if (item_no < 100 || item_no >= 339) {
						have_item_list_add(app,item_no);
					}
				}
				if (item_no >= 100 && item_no < 200) {
					// Added weapons are clipped to the free capacity: with 28 held, a cap of 30
					// and a count of 5, only 2 are added. With no room the loop is skipped,
					// have_wep_idx stays -1 and tbox_wep_idx becomes 0.
					int leftStack=app.item_chk_cnt;
					if(get_have_wep_num(app) + leftStack > get_now_wep_have_max(app)) {
						leftStack=get_now_wep_have_max(app)-get_have_wep_num(app);
					}
					for(i=0;i<leftStack;i++) {
						// A nonzero tbox_wep_param[0] means entries 1 to 9 carry parameters for
						// the new weapon. It is cleared after the loop, so they apply to this call
						// only.
						if (app.tbox_wep_param[0] != 0) {
							have_wep_idx=add_have_wep_item(app, item_no,0,new short[]{app.tbox_wep_param[1],app.tbox_wep_param[2],app.tbox_wep_param[3],app.tbox_wep_param[4],app.tbox_wep_param[5],app.tbox_wep_param[6],app.tbox_wep_param[7],app.tbox_wep_param[8],app.tbox_wep_param[9]});
						}else{
							have_wep_idx=add_have_wep_item(app, item_no,0,new short[]{});
						}
					}
					app.tbox_wep_param[0] = 0;
					app.tbox_wep_idx = (short)(have_wep_idx+1);
				}else{
					// &0xff reads the sbyte as unsigned before adding; 97 plus 5 gives 102, which
					// is stored as 99.
					i=(app.scr_flg[offset+num]&0xff)+app.item_chk_cnt;
					if(i > 99){ i = 99; }
					app.scr_flg[offset+num]=(sbyte)i;
				}
			}
		}
		else if (flg == 0 && app.item_chk_cnt > 0) {
			// Weapons are not removed here; only the counted items below are decremented.
			if (item_no >= 100 && item_no < 200) {	//武器
			} else {
				i=(app.scr_flg[offset+num]&0xff) - app.item_chk_cnt;
				// Removing more than are held empties the slot instead of going negative.
				if(i <= 0){
					app.scr_flg[offset+num]=0;
					//3章以降のアイテムのみインベントリから削除
					if (item_no < 100 || item_no >= 339) {
						have_item_list_reset(app);
					}
				}else{
					if(i > 99){ i = 99; }
					app.scr_flg[offset+num]=(sbyte)i;
				}
			}
		}
		// Tests (flg 2 and 3) leave the message variables untouched. A weapon name is written only
		// when this call added a weapon, so removing a weapon keeps the previous string.
		if(flg != 2 && flg != 3){
			app.chrMakChk=true;
			if (item_no >= 100 && item_no < 200) {
				if(have_wep_idx >= 0) {
					app.code_put_work_str[0]=get_have_wep_name_code(app, have_wep_idx, 1);
				}
			} else if ( japan == true ) {
				app.code_put_work_str[0]=item_nam_tbl[item_no];
			} else {
				app.code_put_work_str[0]=e_item_nam_tbl[item_no];
			}
			// Packs category and offset into scr_hensu[288]: item 215 stops at i = 3, giving
			// (2<<8)|15 = 527.
			for(i=0;i<5;i++){
				if(item_no < item_base_tbl[i])break;
			}
			app.scr_hensu[288]=(short)((((i-1)<<8)) | item_no-item_base_tbl[i-1]);
		}
		
		// Weapons are judged by get_have_wep_num against get_now_wep_have_max, not by a per-item
		// slot.
		if (item_no >= 100 && item_no < 200) {
			i=get_have_wep_num(app);
			if(i >= get_now_wep_have_max(app)) {
				ret_stack=2;
			}else if(i > 0) {
				ret_stack=1;
			}else{
				item_chk_ret=0;
			}
			ret_cnt = i;
			if(flg == 2 || flg == 3){
				if(ret_cnt < app.item_chk_cnt) {
					item_chk_ret=0;
				}
			}
		}else{
			if(app.scr_flg[offset+num]>=99){
				ret_stack=2;
			}else if(app.scr_flg[offset+num]>0){
				ret_stack=1;
			}else{
				item_chk_ret=0;
			}
			ret_cnt = app.scr_flg[offset+num];
			// flg 2 fails when fewer than item_chk_cnt are held. flg 3 keeps the return value but
			// reports full when adding item_chk_cnt would pass the 99 cap.
			if(flg == 2 && ret_cnt < app.item_chk_cnt){
				item_chk_ret=0;
			}else if(flg == 3 && app.scr_flg[offset+num] + app.item_chk_cnt > 99) {
				ret_stack=2;
			}
		}
		app.scr_flg[2]=(sbyte)ret_stack;
		app.item_chk_cnt=1;
		return item_chk_ret;
	}
	/// <summary>
	/// When scr_flg[89] is set, adds add times a multiplier to the gauge in scr_hensu[393], clamped
	/// to 0–100. The multiplier starts at 1 and gains 1 when btl_chr_hp[0] is above 0 with
	/// btl_jinkei_type 1. It then gains a percentage from soubi_kouka_chk_sub, whose last argument
	/// is 2 for mode 0 and 1 otherwise. Integer division drops small bonuses: 1 with 30 percent
	/// stays 1, while 2 with 50 percent becomes 3, so add 4 gives 12.
	/// </summary>
	private void tr_gauge_add(GameLib app,int add,int idx,int mode = 0){
		if(app.scr_flg[89]!=0){
			int tr_add=1;
			if(app.btl_chr_hp[0]>0 && app.btl_jinkei_type == 1){
				tr_add++;
			}
			if(mode==0){
				tr_add+=(tr_add * soubi_kouka_chk_sub(app,idx,88,2)/100);
			}else{
				tr_add+=(tr_add * soubi_kouka_chk_sub(app,idx,88,1)/100);
			}
			app.scr_hensu[393]+=(short)(add * tr_add);
			// Clamping after the addition also catches negative add values, which stop at 0.
			if(app.scr_hensu[393] > 100){
				app.scr_hensu[393]=100;
			}else if(app.scr_hensu[393] < 0){
				app.scr_hensu[393]=0;
			}
		}
	}
	//戻り値(bool？)：idx番のキャラが対象アイテムを装備しているか
	private int chr_soubi_chk(GameLib app,int idx,int item_no)
	{
		// Routes by item number: below 200 to the weapon check, 200–249 to the armour check, and
		// the rest to ace_soubi_chk. Returns that check's count.
		int soubi_frag=0;
		if(item_no < 200){
			soubi_frag=chr_wep_chk(app,idx,item_no);
		}else if(item_no < 250){
			soubi_frag=chr_amr_chk(app,idx,item_no);
		}else{
			soubi_frag=ace_soubi_chk(app,idx,item_no);
		}
		return soubi_frag;
	}
	//idx番のキャラに対してwep_noの武器を装備しているか
	private int chr_wep_chk(GameLib app,int idx,int wep_no)
	{
		// Returns 1 when the weapon slot of character idx matches wep_no. In battle only indices
		// below btl_ply_max are checked, so enemies always give 0. idx is first mapped through
		// scr_hensu[269+idx], and that value offsets the slot base 514.
		int soubi_frag=0;
		if(app.battle_flg==false
		||(app.battle_flg==true && idx < app.btl_ply_max)){	//非戦闘時、味方キャラの場合
			if(app.scr_hensu[514 + app.scr_hensu[269+idx]]==wep_no){
				soubi_frag++;
			}
		}
		return soubi_frag;
	}
	//指定キャラがamr_noの防具を装備しているか
	private int chr_amr_chk(GameLib app,int idx,int amr_no)
	{
		// Same lookup as chr_wep_chk, with slot base 522 for armour.
		int soubi_frag=0;
		if(app.battle_flg==false//非戦闘時
		|| (app.battle_flg==true && idx < app.btl_ply_max)){	//戦闘中、味方の場合
			if(app.scr_hensu[522 + app.scr_hensu[269+idx]]==amr_no){
				soubi_frag++;
			}
		}
		return soubi_frag;
	}
	/// <summary>
	/// Starts a screen effect by filling the efe_draw_* fields that efe_draw and disp_efe_ctrl read
	/// each frame. time is doubled, so the timer lasts twice as many disp_efe_ctrl calls as the
	/// value passed. For the iris flags, spd and bg are the centre: 9999 picks 480 and 320, and
	/// 9998 picks the position of gchr[v2_scr_chr] relative to the scroll. Branches other than the
	/// iris divide by time, so callers pass a positive time.
	/// </summary>
	private void efe_set(GameLib app,int flg,int time,int spd,int bg,int key_wait)
	{
		time*=2;
		if(flg == KEY_DIR_SC_UP || flg == KEY_DIR_SC_UP-1){
			if(spd == 9999){
				spd = 480;
			} else if(spd == 9998){
				spd = app.gchr_x[app.v2_scr_chr] - app.scr_now_x;
			}
			if(bg == 9999){
				bg = 320;
			} else if(bg == 9998){
				bg = app.gchr_y[app.v2_scr_chr] - app.scr_now_y;
			}
		} 

		app.efe_draw_flg=flg;
		app.efe_draw_st_time=app.efe_draw_time=time;
		app.efe_draw_spd=spd;
		app.efe_draw_next_bg=bg;

		// bg 9 takes its value from scr_hensu[1090] instead.
		if (bg == 9) {
			app.efe_draw_next_bg = app.scr_hensu[1090];
		}
		app.efe_draw_key_wait=key_wait;
		int i;
		if(flg ==4 || flg == 5){
			for(i=0;i<KEY_DIR_18;i++){
				// Each row gets a random start left of the screen. Its speed is stored multiplied
				// by KEY_DIR_18 and divided back in efe_draw, so every row travels from its start
				// to 1048 over the full timer.
				app.efe_draw_slide_x[i]=(short)(-(KEY_DIR_26 + srnd(app) % KEY_DIR_16 * 5));
				app.efe_draw_slide_spd[i]=(short)((1048-app.efe_draw_slide_x[i]) * KEY_DIR_18 /time);
			}
		}else if(flg == KEY_DIR_6 || flg == KEY_DIR_5){
			// The first KEY_DIR_2 rows start at -8*i and the rest restart from -128; all of them
			// move 1440 over the timer.
			for(i=0;i<KEY_DIR_2;i++){
				app.efe_draw_slide_x[i]=(short)(-(8*i));
				app.efe_draw_slide_spd[i]=(short)(1440/time);
			}
			for(i=KEY_DIR_2;i<KEY_DIR_18;i++){
				app.efe_draw_slide_x[i]=(short)(-128+8*(i-KEY_DIR_2));
				app.efe_draw_slide_spd[i]=(short)(1440/time);
			}
		}else if(flg == KEY_DIR_SC_UP  || flg == KEY_DIR_SC_UP-1){
			// efe_para_fix holds the distances from the centre to the top, bottom, left and right
			// edges. Each is shifted left by KEY_DIR_SC_UP and divided by time, giving a per-tick
			// step that efe_draw multiplies by the tick count and divides by 4096. time is forced
			// to at least 1 so the division never has a zero divisor.
			app.efe_draw_spd=0;
			app.efe_draw_next_bg=0;

			if(time<=0){
				time=1;
			}
			app.efe_para_fix[0]= ( bg<<KEY_DIR_SC_UP ) /  time;
			// With a screen offset, the far edges come from screen_height and screen_width;
			// otherwise they are 640 and 960.
			if(screen_ofy != 0){
				app.efe_para_fix[1]= ( (screen_height-(bg+screen_ofy))<<KEY_DIR_SC_UP) / time;
			} else {
				app.efe_para_fix[1]= ( (640-bg)<<KEY_DIR_SC_UP) / time;
			}
			app.efe_para_fix[2]= (spd<<KEY_DIR_SC_UP)/ time ;
			if(screen_ofx != 0){
				app.efe_para_fix[3]= ( (screen_width-(spd+screen_ofx))<<KEY_DIR_SC_UP) / time;
			} else {
				app.efe_para_fix[3]= ( (960-spd)<<KEY_DIR_SC_UP) / time;
			}
		} else if ( flg == KEY_DIR_7) {
			// The zoom target is spd percent. efe_draw_next_bg is reused as a 16.16 step per tick
			// and efe_para_fix[0] as the start zoom. From 1.0 to spd 150 with time 10 (20 after
			// doubling), the step is 0.5*65536/20 = 1638.
			app.efe_draw_next_bg = (int) ( ((float)spd / 100.0f - layer_zoom[1])*65536.0f/time );
			app.efe_para_fix[0] = (int)( layer_zoom[1]*65536.0f );
		}
	}
	/// <summary>
	/// Paints one frame of the effect chosen by efe_draw_flg from the state efe_set stored; elapsed
	/// ticks are efe_draw_st_time minus efe_draw_time. j and k shift drawing by the screen offsets,
	/// and m_w and tx widen to screen_width and screen_height, so effects also cover the margins. A
	/// flag with bit 128 set, as disp_efe_ctrl leaves it, matches no case and draws nothing.
	/// </summary>
	private void efe_draw(GameLib app)
	{
		int i,maxx,w,j,k,m_h,m_w;
		int tx = 640;
		j=k=0;
		m_h = 166;
		m_w =  960;
		if(screen_ofx != 0){
			j=-screen_ofx;
			m_w=screen_width;
		}
		if(screen_ofy != 0){
			k=-screen_ofy;
			tx = screen_height;
		}

		if(app.gamPha==KEY_DIR_20){
			str_canvas_flush(); 
		}
		switch(app.efe_draw_flg){
		case 10://
			break;
		case 1:	//点滅
		{
			m_h = screen_height;
			// Blink: fills on 4 of every 4*spd ticks. With spd 3, time/2 mod 6 is below 2 for
			// times 0–3, 12–15 and so on.
			if(app.efe_draw_time/2%(app.efe_draw_spd*2) < 2){
				__setColor(app,col_tbl[app.efe_draw_next_bg]);
				_fillRect(j,k,m_w,m_h);
			}
			app.map_rewrite_flg=1;
			break;
		}
		case 2:
			__setColor(app,0);
			// Stripes shrink from full column width by spd per tick, anchored at the right of each
			// KEY_DIR_6 step. A nonzero efe_draw_next_bg limits their height.
			w=(m_w/KEY_DIR_SC_UP)-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_spd-2;
			if ( w < 0 ) {
				w=0;
			}
			if(app.efe_draw_next_bg!=0) {
				tx=app.efe_draw_next_bg;
			}
			for(i=0;i<KEY_DIR_SC_UP;i++){
				_fillRect(j+(i*KEY_DIR_6+KEY_DIR_6-w), k, w,tx);
			}
			app.map_rewrite_flg=1;
			break;
		case 3:
			__setColor(app,0);
			// The reverse: stripes grow from 2 by spd per tick, anchored at the left, up to the
			// column width.
			w=(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_spd+2;
			if ( w > (m_w/KEY_DIR_SC_UP)) {
				w=(m_w/KEY_DIR_SC_UP);
			}
			if(app.efe_draw_next_bg!=0) {
				tx=app.efe_draw_next_bg;
			}
			for(i=0;i<KEY_DIR_SC_UP;i++){
				_fillRect(j+i*KEY_DIR_6, k, w,tx);
			}
			app.map_rewrite_flg=1;
			break;
		case 5:
			// Black rows grow rightward from efe_draw_slide_x with a stepped tip in front,
			// covering the screen as the timer runs.
			for(i=0;i<KEY_DIR_18;i++){//
				__setColor(app,0);
				w=app.efe_draw_slide_x[i]+8+((app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]/KEY_DIR_18);
				_fillRect(j+w,i*KEY_DIR_6,8,2);
				_fillRect(j+w,i*KEY_DIR_6+2,KEY_DIR_2,3);
				_fillRect(j+w,i*KEY_DIR_6+5,KEY_DIR_10,3);
				_fillRect(j+w,i*KEY_DIR_6+8,KEY_DIR_18,4);
				_fillRect(j+w,i*KEY_DIR_6+KEY_DIR_SC_UP,KEY_DIR_10,3);
				_fillRect(j+w,i*KEY_DIR_6+KEY_DIR_1,KEY_DIR_2,3);
				_fillRect(j+w,i*KEY_DIR_6+KEY_DIR_4,8,2);
				
				_fillRect(app.efe_draw_slide_x[i],j+i*KEY_DIR_6,8+((app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]/KEY_DIR_18),KEY_DIR_6);
			}
			break;
		case 4:
			// Here the black lies to the right of each row's stepped edge, so the screen is
			// uncovered as the edge moves right.
			for(i=0;i<KEY_DIR_18;i++){
				__setColor(app,0);
				w=app.efe_draw_slide_x[i]+((app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]/KEY_DIR_18);
				_fillRect(j+w-8,i*8,8,1);
				_fillRect(j+w-KEY_DIR_2,i*8+1,KEY_DIR_2,1);
				_fillRect(j+w-KEY_DIR_10,i*8+2,KEY_DIR_10,1);
				_fillRect(j+w-KEY_DIR_18,i*8+3,KEY_DIR_18,1);
				_fillRect(j+w-KEY_DIR_10,i*8+4,KEY_DIR_10,1);
				_fillRect(j+w-KEY_DIR_2,i*8+5,KEY_DIR_2,1);
				_fillRect(j+w-8,i*8+6,8,1);
				_fillRect(j+w,i*8,(m_w-w)<0?0:(m_w-w),8);
			}
			break;
		case 6://カーテンが来る
			__setColor(app,0);
			// Curtain bands come from the top and bottom. Row i starts after i ticks and thickens
			// by 2 per tick up to KEY_DIR_6; at 3 elapsed ticks, rows 0 to 3 are 7, 5, 3 and 1
			// before the cap. k is reused as a shift of at most 14.
			maxx=(screen_height+KEY_DIR_25)/KEY_DIR_26;
			for(i=0;i<maxx;i++){
				if((1+app.efe_draw_st_time-app.efe_draw_time)<=i)break;
				w=1+(1+app.efe_draw_st_time-app.efe_draw_time-i-1)*2;
				if(w>KEY_DIR_6)w=KEY_DIR_6;
				k=1+app.efe_draw_st_time-app.efe_draw_time-1;
				if(k>14)k=14;
				_fillRect(j,-screen_ofy+14+i*KEY_DIR_6-k,m_w,w);
				_fillRect(j,640+screen_ofy-6-i*KEY_DIR_6-k,m_w,w);

			}
			break;
		case 8:
			__setColor(app,0);
			// Border thickness runs from 120 down to 0 here and from 0 up to 120 in case 9.
			// 7864320/st is truncated first, so with st 40 and 20 ticks left, w is 20*196608/65536
			// = 60.
			w=app.efe_draw_time*(7864320/app.efe_draw_st_time)/65536;
			for(i=0;i<2;i++){
				_fillRect(j,0,m_w,w);
				_fillRect(j,640-w,m_w,w);
			}
			for ( i=0;i<2;i++){
				_fillRect(j,w,w,640-w*2);
				_fillRect(j+m_w-w,w,w,640-w*2);
			}
			app.map_rewrite_flg=1;
			break;
		case 9:
			__setColor(app,0);
			w=(app.efe_draw_st_time-app.efe_draw_time)*(7864320/app.efe_draw_st_time)/65536;
			for(i=0;i<2;i++){
				_fillRect(j,0,m_w,w);
				_fillRect(j,640-w,m_w,w);
			}
			for ( i=0;i<2;i++){
				_fillRect(j,w,w,640-w*2);
				_fillRect(j+m_w-w,w,w,640-w*2);
			}
			app.map_rewrite_flg=1;
			break;
		case 11:
		case 12:
		{
			__setColor(app,0);
			// Iris: for KEY_DIR_SC_UP the four bands grow with elapsed ticks toward the centre set
			// in efe_set; the other flag uses remaining ticks, so its bands shrink.
			if ( app.efe_draw_flg != KEY_DIR_SC_UP ) {
				w = (app.efe_draw_time) + 1;
			} else {
				w = (app.efe_draw_st_time-app.efe_draw_time) + 1;
			}

			i=(int)(app.efe_para_fix[1]*w/4096.0f);
			maxx=(int)(app.efe_para_fix[3]*w/4096.0f);
			_fillRect(j,k,m_w,(int)(app.efe_para_fix[0]*w/4096.0f));
			_fillRect(j,tx-i,m_w,i);
			_fillRect(j,k,(int)(app.efe_para_fix[2]*w/4096.0f),tx);
			_fillRect(j+(m_w-maxx),k,maxx,tx);
			break;
		}
		case 13:
		case 14:	//泉
			// Black fade with alpha_mode 2. 255/st is truncated first, so st 10 steps by 25 and
			// peaks at 250, and st above 255 gives no fade. KEY_DIR_SC_DN uses remaining ticks;
			// the other flag uses elapsed ticks.
			if(app.efe_draw_flg==KEY_DIR_SC_DN){
				w=255/app.efe_draw_st_time*(app.efe_draw_time);
			} else {
				w=255/app.efe_draw_st_time*(app.efe_draw_st_time - app.efe_draw_time);
				if(w > 255){
					w=255;
				}
			}
			shared_data.alpha_mode=2;
			if(app.efe_draw_next_bg!=0){
				tx=app.efe_draw_next_bg;
			}
			fillRectRGB(j,k,m_w, tx, 0|((w&255)<<24), 0, 1);
			shared_data.alpha_mode=0;
			break;
		case 15:
		case 16: //闇
			// Same as the black fade but in white with alpha_mode 1; KEY_DIR_1 uses remaining
			// ticks.
			if(app.efe_draw_flg==KEY_DIR_1){
				w=255/app.efe_draw_st_time*(app.efe_draw_time);
			} else {
				w=255/app.efe_draw_st_time*(app.efe_draw_st_time - app.efe_draw_time);
				if(w > 255){
					w=255;
				}
			}
			shared_data.alpha_mode=1;
			if(app.efe_draw_next_bg!=0){
				tx=app.efe_draw_next_bg;
			}
			fillRectRGB(j,k,m_w, tx,0xffffff|((w&255)<<24), 0, 1);
			shared_data.alpha_mode=0;
			break;
		case 17:
		case 18:
			// Pulse: an angle of KEY_DIR_SC_UP*15 is spread over the timer, and the sin_get value
			// scales spd as the peak alpha. KEY_DIR_3 rebuilds the colour from efe_draw_next_bg
			// with that alpha; the other flag pulses white. efe_draw_next_bg is a colour here, so
			// the height stays full.
			w=KEY_DIR_SC_UP*15/app.efe_draw_st_time*(app.efe_draw_st_time-app.efe_draw_time);
			w=app.efe_draw_spd*sin_get(w)/65536;
			int col;
			if(app.efe_draw_flg==KEY_DIR_3){
				shared_data.alpha_mode=2;
				col=(((app.efe_draw_next_bg>>0)&0xff)<<0) | (((app.efe_draw_next_bg>>8)&0xff)<<8) | (((app.efe_draw_next_bg>>16)&0xff)<<16) | ((w&0xff)<<24);
			} else {
				shared_data.alpha_mode=1;
				 col=0xffffff | ((w&0xff)<<24);
			}
			fillRectRGB(j,k,m_w, tx, col, 0, 1);
			shared_data.alpha_mode=0;
			break;
		case 20:
			__setColor(app,0);
			// Even rows slide in from the left and odd rows from the right, each with stepped
			// ends. Each bar grows by efe_draw_slide_spd per elapsed tick plus one.
			for(i=0;i<KEY_DIR_18;i+=2){
				if(i<KEY_DIR_2){
					_fillRect(app.efe_draw_slide_x[i],j+i*KEY_DIR_6,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]+8,7);
					_fillRect(app.efe_draw_slide_x[i],j+i*KEY_DIR_6+7,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]+4,7);
					_fillRect(app.efe_draw_slide_x[i],j+i*KEY_DIR_6+14,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i],6);
				}else{
					_fillRect(app.efe_draw_slide_x[i],j+i*KEY_DIR_6,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i],6);
					_fillRect(app.efe_draw_slide_x[i],j+i*KEY_DIR_6+6,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]+4,7);
					_fillRect(app.efe_draw_slide_x[i],j+i*KEY_DIR_6+KEY_DIR_SC_DN,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]+8,7);
				}
			}
			for(i=1;i<KEY_DIR_18;i+=2){
				if(i<KEY_DIR_2){
					_fillRect(j+m_w+app.efe_draw_slide_x[i]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]-8,i*KEY_DIR_6,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]+8,7);
					_fillRect(j+m_w+app.efe_draw_slide_x[i]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]-4,i*KEY_DIR_6+7,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]+4,7);
					_fillRect(j+m_w+app.efe_draw_slide_x[i]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i],i*KEY_DIR_6+14,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i],6);
				}else{
					_fillRect(j+m_w+app.efe_draw_slide_x[i]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i],i*KEY_DIR_6,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i],6);
					_fillRect(j+m_w+app.efe_draw_slide_x[i]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]-4,i*KEY_DIR_6+6,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]+4,7);
					_fillRect(j+m_w+app.efe_draw_slide_x[i]*-1-(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]-8,i*KEY_DIR_6+KEY_DIR_SC_DN,(app.efe_draw_st_time-app.efe_draw_time+1)*app.efe_draw_slide_spd[i]+8,7);
				}
			}
			break;
		case 19:
			__setColor(app,0);
			// The reverse: bars start wider than the screen by KEY_ALL_WORK_IDX and shrink as
			// ticks pass.
			for(i=0;i<KEY_DIR_18;i+=2){
				if(i<KEY_DIR_2){
					_fillRect(j+app.efe_draw_slide_x[i],i*KEY_DIR_6,m_w+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]+8,7);
					_fillRect(j+app.efe_draw_slide_x[i],i*KEY_DIR_6+7,m_w+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]+4,7);
					_fillRect(j+app.efe_draw_slide_x[i],i*KEY_DIR_6+14,m_w+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i],6);
				}else{
					_fillRect(j+app.efe_draw_slide_x[i],i*KEY_DIR_6,m_w+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i],6);
					_fillRect(j+app.efe_draw_slide_x[i],i*KEY_DIR_6+6,m_w+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]+4,7);
					_fillRect(j+app.efe_draw_slide_x[i],i*KEY_DIR_6+KEY_DIR_SC_DN,m_w+KEY_ALL_WORK_IDX-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]+8,7);
				}
			}
			for(i=1;i<KEY_DIR_18;i+=2){
				if(i<KEY_DIR_2){
					_fillRect(j-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[i]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i],i*KEY_DIR_6,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i],7);
					_fillRect(j-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[i]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]+4,i*KEY_DIR_6+7,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]-4,7);
					_fillRect(j-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[i]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]+8,i*KEY_DIR_6+14,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]-8,6);
				}else{
					_fillRect(j-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[i]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]+8,i*KEY_DIR_6,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]-8,6);
					_fillRect(j-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[i]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]+4,i*KEY_DIR_6+6,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i]-4,7);
					_fillRect(j-KEY_ALL_WORK_IDX+app.efe_draw_slide_x[i]*-1+(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i],i*KEY_DIR_6+KEY_DIR_SC_DN,1080-(app.efe_draw_st_time-app.efe_draw_time)*app.efe_draw_slide_spd[i],7);
				}
			}
			break;
		case 21://ズーム
		{
			// Zoom moves linearly from the 16.16 start in efe_para_fix[0] by the stored step per
			// elapsed tick; disp_efe_ctrl sets the exact target at the end.
			layer_zoom[1] = app.efe_para_fix[0]/65536.0f + ( (float)app.efe_draw_next_bg/65536.0f )*(app.efe_draw_st_time-app.efe_draw_time);
			break;
		}
		case 22://サイバネット
		{
			// Counted in doubled ticks: nothing for the first 3, then 8 frames from all_img[39],
			// laid out two per row of 256×128 and stretched over the screen, then solid black. w =
			// 5 shows frame 2 from source (0,128).
			w=(app.efe_draw_st_time-app.efe_draw_time)/2;
			if(w<3){
			}else if(w<3+8){
				w-=3;
				SprReqSubF(shared_data.all_img[39],j, k,(w%2)*256,(w/2)*128,256,128,0,0,(m_w+2)/256f, (tx+2)/128f,0,-1,0,100,100);
			}else{
				__setColor(app,0);
				_fillRect(0, 0, 960, 640);
			}

			break;
		}
		default:
			break;
		}
	}
	/// <summary>
	/// Advances the effect one tick and returns true on the call that takes the timer to 0. On the
	/// first call, the listed flags clear scr_flg[59] and turn scr_flg[177] from 2 to 0. At the
	/// end, the listed flags set not_flip_cnt and scr_flg[59] (3 for KEY_DIR_2, else 1), and zoom
	/// snaps to its target. Bit 128 then marks the flag finished while keeping its low bits for the
	/// test below.
	/// </summary>
	private bool disp_efe_ctrl(GameLib app)
	{
		bool end_ret=false;
		if(app.efe_draw_time == app.efe_draw_st_time){
			if (app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8 || app.efe_draw_flg == 11 || app.efe_draw_flg == KEY_DIR_SC_DN || app.efe_draw_flg == KEY_DIR_1 || app.efe_draw_flg == KEY_DIR_5) {
				app.scr_flg[59]=0;
				if( app.scr_flg[177] == 2){
					app.scr_flg[177]=0;
				}
			}
		}
		app.efe_draw_time--;
		if(app.efe_draw_time == 0){
			end_ret=true;
			if(app.efe_draw_flg == 3 || app.efe_draw_flg ==6 || app.efe_draw_flg ==5 || app.efe_draw_flg ==9 || app.efe_draw_flg == KEY_DIR_SC_UP || app.efe_draw_flg == 14 || app.efe_draw_flg ==KEY_DIR_2 || app.efe_draw_flg ==KEY_DIR_6 || app.efe_draw_flg ==KEY_DIR_8){
				app.not_flip_cnt=1;
				if(app.efe_draw_flg != KEY_DIR_2){
					app.scr_flg[59]=1;
				}else{
					app.scr_flg[59]=3;
				}
			} else if (app.efe_draw_flg == KEY_DIR_7) {
				layer_zoom[1] = ((float)app.efe_draw_spd/100.0f);
				if(app.efe_draw_spd == 100){
					zoom_normal_flg=1;
				}
			}
			app.efe_draw_flg|=128;
			// Follow-up steps run only while game_end_flg is at most 1. Wait phase 1 moves to 2
			// and performs a pending warp once, setting efe_wait_worp_x back to -1. When
			// scr_hensu[6] is 0, it starts phase 3 at once. Phase 3 clears both the wait and the
			// effect.
			if(app.game_end_flg <= 1) {
				if(app.efe_wait_pha==1){
					app.efe_wait_pha=2;
					if(app.efe_wait_worp_x!=-1){//ワープ効果中なら指定場所に移動
						chara_worp(app,app.efe_wait_worp_x,app.efe_wait_worp_y,app.efe_wait_worp_muki);
						app.efe_wait_worp_x=-1;
					}
					if(app.scr_hensu[6]==0){//メッセージ非表示設定の場合は再度余韻発動
						efe_wait_set(app,3);
					}
				}else if(app.efe_wait_pha==3){
					app.efe_wait_pha=0;
					app.efe_draw_flg =0;
				}
				
				//余韻テキストが終了したら指定フェーズに移動
				if(app.efe_end_next_pha > 0) {
					app.gamPha = app.efe_end_next_pha;
					app.efe_end_next_pha = -1;


					//クリアタウンテキストの場合次ページから泉で開く
					if(( app.efe_draw_flg & 127 ) == 14) {
						efe_set(app,KEY_DIR_SC_DN,5,0,0,0);
					}
				}
			}
			
		}
		return end_ret;
	}
	/// <summary>
	/// Starts an iris centred on the player. With scr_hensu[290] above 0, the matching view is
	/// found by searching scr_hensu[291+idx] backwards for plyIdx, and that view's scroll and
	/// offsets give the centre; otherwise gchr[v2_scr_chr] is measured against the current scroll.
	/// Phase 1 starts flag 12 and sets efe_wait_pha so disp_efe_ctrl continues the chain. Phase 3
	/// starts flag 11 with phase 3, and phase 4 starts flag 12 without a phase.
	/// </summary>
	private void efe_wait_set(GameLib app,int pha)
	{
		int i,j;
		if(app.scr_hensu[290] > 0) {
			int idx=app.scr_hensu[290];
			int now_val=app.plyIdx;
			for(; idx >= 0; idx--){
				if(app.scr_hensu[291+idx] == now_val){
					break;
				}
			}
			i=app.gchr_x[now_val]-app.v2_scr_x[idx]+KEY_DIR_16+app.v2_scr_ofs_x[idx];
			j=app.gchr_y[now_val]-app.v2_scr_y[idx]+KEY_DIR_16+app.v2_scr_ofs_y[idx];
		} else {
			i=app.gchr_x[app.v2_scr_chr]-app.scr_now_x+KEY_DIR_16;
			j=app.gchr_y[app.v2_scr_chr]-app.scr_now_y+KEY_DIR_16;
		}
		switch(pha) {
		case 1:
			efe_set(app,12,4,i,j,0);
			app.efe_wait_pha=1;
			break;
		case 3:
			efe_set(app,11,4,i,j,0);
			app.efe_wait_pha=3;
			break;
		case 4:
			efe_set(app,12,4,i,j,0);
			break;
		default:
			break;
		}
	}
	//指定したindexがスクリプトのラベルデータか
	private bool isScrLabelData(GameLib app,int idx)
	{
		// True when the bytes at idx and idx+1 are 0xff then 0xfc; the bound keeps idx+1 below
		// 179999.
		return (idx >= 0 && idx < 179998
				&& (app.scr_data[idx]&0xff)==0xff
				&& (app.scr_data[idx+1]&0xff)==0xfc);
	}
	//指定したindexからshort分のデータを読み出す
	private int getScrShortData(GameLib app,int idx) 
	{
		// Little-endian: bytes 0x34 then 0x12 give 0x1234. An out-of-range idx gives 0.
		int ret=0;
		if(idx >= 0 && idx < 179998) {
			ret=app.scr_data[idx]&0xff;
			ret|=((app.scr_data[idx+1]&0xff)<<8);
		}
		return ret;
	}
	//マップエディタ用のデータを初期化
	private void init_eve_field_map_tbl(GameLib app)
	{
		eve_field_map_tbl=null;
	}
	//マップエディタ用のデータを削除
	private void delete_eve_field_map_tbl(GameLib app)
	{
		if(eve_field_map_tbl != null) {
			eve_field_map_tbl=null;
		}
	}
	//Header 作成
	private void calc_eve_field_map_tbl(GameLib app,int idx,ref int itemMax,ref int[] paraMax,int mapNum)
	{
		// Walks script shorts from idx until a label marker. The value 42405 ends an item: its
		// parameter count goes into paraMax when paraMax exists and item_num is below itemMax, and
		// counting restarts. A value with any bit of 65024 set is ORed with the next short, so it
		// spends four bytes. With mapNum -1 nothing is written to eve_field_map_tbl, which makes a
		// counting pass. idx is passed by value, so the caller's position is unchanged.
		int i,num,item_num,para_num;
		item_num=para_num=0;
		//スクリプトを終点まで走査する
		for(; !isScrLabelData(app,idx); idx+=2) {
			num=getScrShortData(app,idx);
			//仕分
			if(num == 42405){	//一致かどうか
				if(paraMax != null && item_num < itemMax)	paraMax[item_num]=para_num;//ｐHeader作成
				para_num=0;
				item_num++;
			}else if((num&65024) != 0) {
				idx+=2;
				i=getScrShortData(app,idx);
				num|=i;
				if(mapNum != -1){
					eve_field_map_tbl[mapNum][item_num][para_num]=(short)num;
				}
				para_num++;
			}else {
				if(mapNum != -1){
					eve_field_map_tbl[mapNum][item_num][para_num]=(short)num;
				}
				para_num++;
			}
		}
		// itemMax only ever grows to the item count. Parameters after the last 42405 reach the
		// table but are not counted in item_num or paraMax.
		if(itemMax < item_num){
			itemMax=item_num;
		}
		item_num=0;
	}

}
