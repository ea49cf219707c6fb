/*
 * Finds characters by position, distance, height and facing in the game's parallel per-character
 * arrays on GameLib, such as position, size, type, flags and height, each indexed by character
 * number. gctrl_chr_idx_search_sub tests a probe point or box against every other character. When
 * the probe sits exactly on a target's edge, it calls itself once with a nonzero sub to retry from
 * a point nudged by one. The other helpers pick the nearest qualifying character, check height and
 * range between two characters, work out which way to face for talking, and turn a direction code
 * into x/y speed. run_scr_work_clr decrements counters and clears per-cell map work data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public partial class gameSystem{

    //member functions
    private int gctrl_chr_idx_search_sub( GameLib app
                                         ,int num    // char idx
                                        ,short x_      // 
                                        ,short y_    // 
                                        ,int mode
                                        ,int sub
                                        )
    {
        // Returns the index of the first character hit by the probe, a warp result from
        // gctrl_worp_hit_chk, or -1 when nothing matches.
        int i=0;
        int xx1,yy1,xx2,yy2,xDis,yDis;
        int flg=0;
        int x,y,org_mode;
        int xRatio,yRatio;
        int retNum,swt_flg=0;
        int adj=0;

        x   = x_;
        y   = y_;
        // The flag bits are stripped from mode below, so org_mode keeps them to pass unchanged to
        // the edge-retry call.
        org_mode = mode;

        // The probe point is the searcher's own position offset by KEY_DIR_16 on both axes.
        xx1 = app.gchr_x[num] + KEY_DIR_16;
        yy1 = app.gchr_y[num] + KEY_DIR_16;

        // Bit 128 sets flg, which keeps xx2/yy2 at x/y so the overlap box shrinks to a single
        // point.
        if ((mode & 128)!=0){
            mode &= ~128;
            flg    = 1;
        }
        if ((mode & SYS_KEY_BUTTON_ON)!=0) {
            mode &=~SYS_KEY_BUTTON_ON;
            swt_flg = 1;
        }

        // The warp check runs only on the outer call and only without the button bit. A hit ends
        // the search and sets worp_ret, and a type-1 searcher gets SYS_KEY_BUTTON_ON instead of
        // the warp index.
        if( sub==0 && swt_flg==0 ){
            retNum = gctrl_worp_hit_chk(app, num,x_,y_,0);
            if( retNum >= 0 ){ 
                if( app.gchr_char_type[num] == 1 )
                {
                    retNum = SYS_KEY_BUTTON_ON;	// change 06/03
                }
                app.worp_ret = 1;
	            return(retNum);
            }
        }

        // Mode 1 scans upward from 0 until i reaches eveChrCnt. Any other mode scans downward from
        // eveChrCnt-1 until i reaches -1.
        if( mode==1 ){ i=0; xDis=1; yDis=app.eveChrCnt; }
        else{ i=app.eveChrCnt-1;; xDis=-1; yDis=-1; }

        // Inclusive far corner of the box, e.g. x 100 with width 60 gives the range 100..159.
        xx2 = x;
        yy2 = y;
        if( flg==0 ){
            xx2 += app.gchr_atr_size_x[num]-1;
            yy2 += app.gchr_atr_size_y[num]-1;
        }

        // Integer centre of the searcher, e.g. x 40 with width 60 gives 70.
        xRatio = app.gchr_x[num] + app.gchr_atr_size_x[num]/2;
        yRatio = app.gchr_y[num] + app.gchr_atr_size_y[num]/2;

        // Each sub bit moves the probe by one: 1 is +x, 2 is -x, 4 is +y and 8 is -y, the same
        // bits that adj sets below.
        if( (sub&1) != 0 )		// 090618 検索位置補正
        {
            xx1++;
        }else if( (sub&2) != 0 )
        {
            xx1--;
        }
        if( (sub&4) != 0 )
        {
            yy1++;
        }else if( (sub&8) != 0 )
        {
            yy1--;
        }

        do{
            // Skips the searcher, the player's acting character, the current warp character, dead
            // characters, characters flagged with KEY_DIR_18, and type 14.
            if( i!=num && i!=app.ply_act_num &&  i!=app.worp_chr_idx
                && gchr_chk_life(app, i) && (app.gchr_flg[i]& KEY_DIR_18)==0 && app.gchr_char_type[i]!=14 ){ 
                // For move type 5 the test is whether the searcher's centre lies inside the
                // target's box, on the outer call only.
                if( app.gchr_move_type[i]==5 )
                {
                    if( sub==0 && xRatio>=app.gchr_x[i] && xRatio<=app.gchr_x[i]+(app.gchr_atr_size_x[i]-1) && yRatio>=app.gchr_y[i] && yRatio<=app.gchr_y[i]+(app.gchr_atr_size_y[i]-1) ){
				        return(i);
                    }
                }else if( app.gchr_char_type[i]==2 || app.gchr_char_type[i]==9 || app.gchr_char_type[i]==11 || app.gchr_char_type[i]==KEY_DIR_SC_UP )
                {
                    // For searchers 0 and 1 the probe must fall strictly inside the half-size
                    // around the target's centre.
                    if(num<2)	// change 05/30
    	            {// キャラの中心が入ってたら
                        int xm,xc,yc,xv,yv;

                        int ratX = app.gchr_atr_size_x[i]/2;
                        xc = app.gchr_x[i]+ratX;
                        xm = xv = xx1-xc;
                        if(xm<0)	xm *= -1;

                        int ratY = app.gchr_atr_size_y[i]/2;
                        yc = app.gchr_y[i]+ratY;
                        // yc is reused here and ends up holding the absolute y distance.
                        yv = yc = yy1-yc;
                        if(yc<0)	yc *= -1;

	                    // Example: target at x 0 with width 60 gives ratX 30 and centre 30. A
	                    // probe at 59 gives xm 29, a hit; a probe at 60 gives xm 30, exactly on
	                    // the edge.
	                    if(xm<ratX && yc<ratY ){
		                    return(i);
                        }else if( sub==0 )
                        {// 向き格納
                            // On an exact edge, adj records which side the probe is on: negative
                            // xv gives 2, otherwise 1; negative yv gives 8, otherwise 4. A corner
                            // sets one bit for each axis.
                            if( xm<=ratX && yc<=ratY )
                            {
                                if( xm==ratX || yc==ratY )
                                {
                                    if( xm==ratX && yc==ratY )
                                    {
   			                          	if(xv<0)	adj |= 2;
			                          	else 		adj |= 1;
     			                        if(yv<0)	adj |= 8;
				                        else	 	adj |= 4;
                                    }else if( xm==ratX )
                                    {
 			                          	if(xv<0)	adj |= 2;
			                          	else 		adj |= 1;
                                    }else
                                    {
     			                        if(yv<0)	adj |= 8;
				                        else	 	adj |= 4;
                                    }
                                }
                            }

                            // Retries with the probe moved one step further from this target's
                            // centre, so an edge shared with a neighbour can resolve to that
                            // neighbour. The result counts only if it is a different character.
                            // Since sub is nonzero in the retry, the warp check does not run and
                            // only this strict-inside test can match, so recursion stops at depth
                            // one.
                            if( adj != 0 && sub==0 )
                            { 
                                int idx;
                                idx = gctrl_chr_idx_search_sub( app, num, (short)x,(short)y,org_mode,adj);
                                if(idx != -1 && idx!=i){ return(idx); }
                                adj = 0;
                            }
                        }
                    }else{
                        // All other searchers use an inclusive point-in-box test of the probe
                        // point.
                        if( sub==0 && xx1>=app.gchr_x[i] && xx1<=app.gchr_x[i]+(app.gchr_atr_size_x[i]-1) && yy1>=app.gchr_y[i] && yy1<=app.gchr_y[i]+(app.gchr_atr_size_y[i]-1) ){
		                    return(i);
                        }
                    }
	            }else if(x<=app.gchr_x[i]+(app.gchr_atr_size_x[i]-1) && xx2>=app.gchr_x[i] && y<=app.gchr_y[i]+(app.gchr_atr_size_y[i]-1) && yy2>=app.gchr_y[i] && sub==0 ){
		            return(i);
	            }
            }
            i += xDis;
        }while(i!=yDis);
        return(-1);
    }

    
    private int near_mst_get( GameLib app
                             ,short posX    // 
                             ,short posY    // 
                             ,int height
                             ,short disChk  // 
                            )
    {
        // Returns the index in mst_idx_sta..mst_idx_max of the closest live, on-screen, type-1
        // character with hp above 0, by Manhattan distance, or -1.
        int i,res=-1;
        int min_dis;
        int set_h;

        // The KEY_DIR_2 bit turns off height matching; only the KEY_DIR_1 bits of height are
        // compared.
        set_h   = height & KEY_DIR_2;
        height &= KEY_DIR_1;

        min_dis = 0x7fffffff;
        // A positive disChk acts as a cap: only distances strictly below it can win.
        if( disChk > 0 ){ min_dis = disChk; }
        for( i=app.mst_idx_sta; i<=app.mst_idx_max; i++ )
        {
            if( gchr_chk_life(app, i) && scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) != 0 
                && chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0,0) 
                && app.gchr_hp[i]>0 && app.gchr_char_type[i]==1)
            {
                if( (set_h&KEY_DIR_2) != 0 || app.gchr_height[i][app.gchr_muki[i]&3] == height )// 高さが同じだったら
                {
                    int x,y;
                    x = app.gchr_x[i] - posX;
	    	        y = app.gchr_y[i] - posY;
		            if( x<0 ){ x *= -1; }
		            if( y<0 ){ y *= -1; }
                    // Example: probe at (10,10) and character at (13,6) give 3+4=7.
                    x += y;
                    // The strict compare means a tie keeps the lower index found first.
                    if( min_dis>x )
                    {
                        min_dis=x;
			            res = i;
                    }
                }
            }
        }
        return(res);
    }

    private bool char_atr_chk( GameLib app,int num // char idx
                                  ,int muki    // 
                                  ,int chk    // 
                                 )
    {
        sbyte work;
        bool res=false;

        // Returns true only when chk's gchr_mtk_cnt and num's gchr_act_cnt are both 0 and their
        // heights for their current facings match, and then either muki is 9999, which skips the
        // range test, or chr_wid_range_chk at range 8 is nonzero.
        work = app.gchr_mtk_cnt[chk];
        if( work==0 && app.gchr_act_cnt[num]==0 )
        {
	        if( app.gchr_height[num][app.gchr_muki[num]&3] != app.gchr_height[chk][app.gchr_muki[chk]&3] ){
	            return(false);			// 高さが違かったら
	        }
	        if( muki == 9999 ){ return(true);	}

	        if( chr_wid_range_chk( app, num,chk,muki,8 )!=0 )
	        {
		        return(true);
	        }
        }
        return(res);
    }
	
	private int char_atr_chk2( GameLib app,int num        // char idx
	                          ,int tarDis    // 
	                          )
    {
        int i;

        // Scans from the highest index down; if no type-1 character qualifies, the loop ends and
        // -1 is returned.
        for( i=app.eveChrCnt-1 ; i>=0 ; --i )
        {
            if( app.gchr_char_type[i]!=1 || i==num || i==app.ply_act_num || i==app.ply_sub_num ){ continue; }
            if( app.gchr_height[i][app.gchr_muki[i]&3] == app.gchr_height[num][app.gchr_muki[num]&3] && chk_scr_area( app, i,app.gchr_x[i],app.gchr_y[i], 0,0) && gchr_chk_life(app, i) 
             
                && (app.gchr_flg[i]&32)==0
                && chr_wid_range_chk( app, num, i, 127, tarDis)!=0 ){
                break;						// 高さが同じで画面内でちかくに居たら
            }
        }
        return(i);
    }
	
	private void run_scr_work_clr( GameLib app )
    {
        int i,j;

        // Resets per-call work state.
        app.spd_mul = 0;

        app.gchr_main_sub_flg = 0;

	// add 02/17 画面カウンタの減少
	    if( app.scr_move_flg > 0 ){ app.scr_move_flg--; }
	    if( app.move_add_lock > 0 ){ app.move_add_lock--; }

	// add 02/05
        for( i=0 ; i<app.map_size_x ; i++ ){
            for( j=0 ; j<app.map_size_y ; j++ ){
                // A cell keeps bit 8192 only if its counter was nonzero since the last call; every
                // counter is zeroed afterwards, so a cell must be counted again to keep the bit.
                if( (app.map_data[i][j] & 8192)!=0 && app.map_atr_cnt[i][j]==0 )
	            {
                    app.map_data[i][j] &= ~8192;
                }
                app.map_atr_cnt[i][j]=0;
            }
        }
        app.map_top_obj_wind_flg = 0;
	// add 07/07
	    ship_btn_ctrl_init(app);
    }


    private int talk_dir_chk( GameLib app
                              ,int chr_id 				// キャラ番号
                              ,int ply_id				// キャラ番号
                             )
    {
        int xdis,ydis;
        int xsa,ysa,res;

        res = -1;
        // Returns -1 when flag 128 is set or the image number is outside 0..60.
        if( (app.gchr_flg[chr_id] & 128) == 0 && app.gchr_image_num[chr_id]>=0 && app.gchr_image_num[chr_id]<=60 ){
            if( app.gchr_atr_size_x[chr_id]==60 && app.gchr_atr_size_y[chr_id] == 60 ){
                xdis = xsa = app.gchr_x[chr_id] - app.gchr_x[ply_id];
                ydis = ysa = app.gchr_y[chr_id] - app.gchr_y[ply_id];
                if( xdis<0 ){ xdis *= -1; }
                if( ydis<0 ){ ydis *= -1; }
 
                // For 60x60 characters the larger axis of the offset decides; a tie goes to y.
                // Example: chr (100,50) and ply (40,70) give xdis 60 > ydis 20, so xsa 60 gives 2.
                // Zero offset leaves -1.
                if( xdis>ydis ){
                    ysa = 0;
                }else{
                    xsa = 0;
                }
                if( xsa>0 )				// 奥側判定
                {
                    res = 2;			// 向きの判定
                }else if( xsa<0 )
                {
                    res = 0;
                }
                if( ysa>0 )
                {
                    res = 1;
                }else if( ysa<0 )
                {
                    res = 3;
                }
            }else{
                // Characters of any other size keep their current facing.
                res = app.gchr_muki[chr_id];
            }
        }
        return(res);
    }

    private int muki_spd_x_get( GameLib app,int muki, int spd )
    {
        int work=0;

        // Codes 0/2 are full speed in x; 4 and 7 are +3/4 and 5 and 6 are -3/4, e.g. spd 10 gives
        // 7. All other codes give 0.
        switch(muki){
        case 0: work = spd; break;      // 右
        case 4:
        case 7: work = spd * 3/4; break;          // 斜め右下
        case 5:                     // 斜め左下
        case 6: work = -(spd *3/4); break;
        case 2: work = -spd; break;
        }
        return(work);
    }

    private int muki_spd_y_get( GameLib app,int muki, int spd )
    {
        int work=0;

        // Codes 3 and 1 are full speed in y; 6 and 7 are +3/4 and 4 and 5 are -3/4. All other
        // codes give 0.
        switch(muki){
        case 3: work = spd; break;
        case 6:                     // 斜め左下
        case 7: work = spd * 3/4; break;          // 斜め右下
        case 4:
        case 5: work = -(spd *3/4); break;
        case 1: work = -spd; break;
        }
        return(work);
    }

    private int swt_on_off_chr_chk( GameLib app,int talk_id,int bk_talk_id)
    {
        int res=0;

        // Returns 1 only when the two characters are images 69 and 70, in either order, at the
        // same position; an index of -1 gives 0.
        if( talk_id!=-1 && bk_talk_id !=-1 ){

            if( (app.gchr_image_num[talk_id]==69 && app.gchr_image_num[bk_talk_id]==70)
             || (app.gchr_image_num[talk_id]==70 && app.gchr_image_num[bk_talk_id]==69) ){
                if( app.gchr_x[talk_id]==app.gchr_x[bk_talk_id] && app.gchr_y[talk_id]==app.gchr_y[bk_talk_id] ){
                    res=1;
                }
            }
        }
        return(res);
    }

    
    private bool hp_history_btn_chk
    (int mode)	// mode 0:キー 1:ジョイパットL 2:ジョイパットR
    {
    	bool res=false;

    	// Any mode outside 0–2 returns false.
    	if(mode == 0){
    		res =  xplay_key_down_chk(KeyCode.RightShift);
   	}	else	if(mode == 1){
   		res = xplay_key_down_chk(KeyCode.LeftShift);
    }else	if(mode == 2){
		  res = Input_GetButtonDown( 5 );	// U
    }
    	return(res);
    }

	}
