/*
 * Moves field characters on a grid of 60-unit steps and runs the per-frame field loop that drives
 * them. run_scr handles effects, menus, shops and the player, then walks every active character,
 * letting gchr_think or a queued move command choose the next step. gchr_move turns a direction
 * code into a target in gchr_object_x/y after wall, occupant and warp tests, and gchr_move_add
 * slides gchr_x/y toward that target by up to gchr_spd per call. Characters share state through
 * parallel per-index arrays on GameLib. hit_chk, chr_idx_search and talk_chk answer wall and
 * occupant queries, and warp hits are routed through worp_hit_chk and worp_hit_para_set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// ゲームシステム
/// </summary>
public partial class gameSystem
{
    /// <summary>
    /// Sets a target one movesize step from character num in direction code and starts sliding
    /// toward it; a blocked step only turns the character. flg 2 skips the directional wall-bit
    /// test, and chrSiz above 1 skips all wall and occupant checks. Facing in gchr_muki is updated
    /// before any early return, so it changes even when no move happens, unless gchr_flg bit 0x80
    /// is set.
    /// </summary>
    private void gchr_move( GameLib app, int num, sbyte code,
        short movesize, int flg, int speed,int chrSiz)
    {
            int    	b = 0 ;
            int    	hp = 0 ;
            int    	ham;
            short  	x;
            short  	y;
            short  	xh;
            short  	xt;
            short  	yh;
            short  	yt;
            short  	xw, yw;
            short  	sta = 0 ;
            short  	x_pos, y_pos;
            sbyte  	walking_muki;
            int    	work1 = 0 ;
            int    	ii;


                //エヴェント動きコードによる動き方の変更
                if( code < 0 ){
                    // A negative code repeats the last stored move from gchr_old_move. -2 also
                    // zeroes movesize and speed, so only the facing is refreshed and the speed
                    // test further down returns.
                    if( code == -2 ){
                        movesize = 0 ;          //動かさない
						speed = 0;
                    }
                    code = app.gchr_old_move[num] ;
                }
                // Speed is stored before any test, so it applies to later gchr_move_add steps even
                // if this call returns without setting a target.
                app.gchr_spd[num] = (short)speed;
                x = app.gchr_x[num];
                y = app.gchr_y[num];
                // Applied only when the KEY_DIR_2 bit is clear. Directions 0-3 shift one axis (0
                // adds to x, 1 subtracts from y, 2 subtracts from x, 3 adds to y), matching
                // muki_pos_get. Diagonals 4-7 shift both axes, then rewrite code to its horizontal
                // part, 0 or 2, so the stored move direction and facing are horizontal. For
                // example, code 6 with movesize 60 moves x by -60 and y by +60 and leaves code 2.
                if(( code & KEY_DIR_2 ) == 0 ){         //斜め方向指示ならば進む方向を調整する

                    work1 = (code & KEY_DIR_1);
                    switch( code & KEY_DIR_1 ){

                        case 0:
                            x += movesize ;
                            xw = (short)(x + movesize) ;
                            xt = movesize;
                            break;

                        case 1:
                            y -= movesize ;
                            yw = (short)(y) ;
                            yt = (short)(-movesize);
                            break;

                        case 2:
                            x -= movesize ;
                            xw = (short)(x) ;
                            xt = (short)(-movesize);
                            break;

                        case 3:
                            y += movesize ;
                            yw = (short)(y + movesize );
                            yt = movesize;
                            break;

                        case 4:
                            x += movesize ;
                            y -= movesize ;
                            code = 0 ;
                            sta = (-1) ;
                            break;

                        case 5:
                            x -= movesize ;
                            y -= movesize ;
                            code = 2 ;
                            sta = (-1) ;
                            break;

                		case 6:
                            x -= movesize ;
                            y += movesize ;
                            code = 2 ;
                            sta = 1 ;
                            break;

                		case 7:
                            x += movesize;
                            y += movesize ;
                            code = 0 ;
                            sta = 1 ;
                            break;

                        default:
                            break;
                    }
                }
                // gchr_move_muki is always written here. gchr_muki, the facing, is written only
                // while gchr_flg bit 0x80 is clear.
                app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_1);    //動く向きをセット
                if(( app.gchr_flg[num] & 0x80 ) == 0 ){
                    app.gchr_muki[num] = (sbyte)(code & KEY_DIR_1);
                }
                walking_muki = app.gchr_muki[num] ;
                                                    //自由に歩けない状態なら動く方向をセット
                if(( app.gchr_flg[num] & 0xc00 ) != 0 )
                    walking_muki = app.gchr_move_muki[num];

                // Returning here leaves position and target untouched: a set KEY_DIR_2 bit or zero
                // speed, including code -2, only turns the character.
                if(( code & KEY_DIR_2) != 0 || speed == 0 )              //動かないならreturn
                    return ;
                code &= KEY_DIR_1;

                // Large characters keep hp and b at zero, so they pass both movement gates below.
                if( chrSiz > 1 ) {
                    //大きなものの場合は壁チェックしない
                }else{
                	yh = y;
                	xh = x;
                    //１マス

                    if( app.gchr_move_muki[num] == 0 ) {
                    	// 右へ移動中
                        xh = (short)(x + movesize) ;
                    }else if( app.gchr_move_muki[num] == 3 ) {
                        // 下向き移動中
                    	yh = (short)(y + movesize) ;
                    }

                    //足の先チェック
                    hp = hit_chk( app, x, y, 0, 0 );
                    // hp is the attribute at the destination. Its 0x55 bits block movement, its
                    // 0xaa bits mark an occupant (talk_chk relies on them), and 0x100 means off
                    // the grid. b keeps the four wall bits facing the move direction; its bits 2
                    // and 8 stop the move unless the character is exempt below.
                    b = get_muki_atr( app, hp, app.gchr_move_muki[num] );
                    // While scr_flg[KEY_DIR_23] is set, the player's test is replaced by map cell
                    // values from hit_chk2. With setting 1 the player may pass only where no
                    // searchable character stands, or one of type 2, 11 or KEY_DIR_SC_UP, and the
                    // map value is 47-50; anything else becomes 0x55, which blocks. Other settings
                    // block only map value 0x3c and clear everything else.
                    if(num==app.plyIdx && app.scr_flg[KEY_DIR_23]!=0){
                        if( app.scr_flg[KEY_DIR_23] == 1 ){     //ＰＣは通過可能
                            ii = chr_idx_search( app, app.plyIdx, x, y, 0 );
                            if( ii == -1 || app.gchr_char_type[ii] == 2 || app.gchr_char_type[ii] == 11 || app.gchr_char_type[ii] == KEY_DIR_SC_UP ){
                                ham = hit_chk2( app, x, y, 0, 0 );
                                if( ham >= 47 && ham <= 50 ){
                                    hp = b = 0;
                                }else{
                                    hp = 0x55;
                                }
                            }else{
                                hp = 0x55 ;
                            }
                        }else{                                  //それ以外のＥＶＥ通過可能
                            hp = hit_chk2( app, x, y, 0, 0 ) ;
                            if(hp==0x3c){
                                hp = 0x55;
                            }else{
                                hp = b = 0;
                            }
                        }
                    }

        			// A type-1 character treats a warp square (chr_idx_search returns 0x100) or a
        			// square holding a type 2 or KEY_DIR_SC_UP character as occupied by adding the
        			// 0xaa bits. These are not among the 0x55 bits tested by the inner gate.
        			if( app.gchr_char_type[num]==1 && (hp & 0xaa) == 0 ) {
        				// ＰＣは尻尾を踏んでもＷＡＬＫでストップします。
        				if( (ii = chr_idx_search( app, num, x, y, 0 )) == 0x100
        				|| ( ii != -1 && ( app.gchr_char_type[ii] == 2 || app.gchr_char_type[ii] == KEY_DIR_SC_UP ) ) ) {
        					hp |= 0xaa;
        				}
        			}
                }

    // Outer gate: the move goes on when b has neither bit 2 nor bit 8, when flg is 2 (as run_scr's
    // move commands pass), or for types 2, 9, 11 and KEY_DIR_SC_UP, which ignore wall bits.
    // Otherwise the final else branch handles bumping and pushing.
    if((b & (2|8)) == 0 || (flg == 2) || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9 || app.gchr_char_type[num] == 11 || app.gchr_char_type[num] == KEY_DIR_SC_UP) {
   		// Inner gate: the step goes ahead when hp has no 0x55 bit or gchr_flg bit 0x40000 is set.
   		// An off-grid result of 0x100 has no 0x55 bits, so the explicit return below catches it.
   		if( (hp & 0x55) == 0 || (app.gchr_flg[num]&0x40000) != 0 ) {

            if( hp == 0x100 )
                return ;
            //移動処理実行
            if( num == app.plyIdx ) {
                // Bit 2 of player_walk_end_flg marks that the player started a step, and
                // gchr_move_add adds bit 4 on arrival; run_scr holds NPC event requests while the
                // value equals 7.
                app.player_walk_end_flg |= 2 ;
            }

            // The target goes into gchr_object_x/y; the visible position gchr_x/y is moved toward
            // it by gchr_move_add.
            app.gchr_old_move[num] = code ;
            app.gchr_object_x[num] = x ;                //キャラ番号の有効エリアのセット
            app.gchr_object_y[num] = y;
            // Types 2, 11 and KEY_DIR_SC_UP mark no footprint attribute. The if covers only
            // set_hit_atr, so gchr_move_add below runs for every type.
            if( app.gchr_char_type[num]!=2 && app.gchr_char_type[num]!=11 && app.gchr_char_type[num]!=KEY_DIR_SC_UP )
                set_hit_atr( app, app.gchr_object_x[num], app.gchr_object_y[num],   //足あとクリア
                             app.gchr_atr_size_x[num], app.gchr_atr_size_y[num],true );
                // Encounter checks run only when the player already sits on the target after this
                // step and mov_yuka_chk returns 0.
                gchr_move_add( app, num );
                //プレイヤが移動した坐標で敵の発見チェック
                if( num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num]
                    && mov_yuka_chk( app, app.plyIdx ) == 0 )
                    encounter_chk( app );
    }else {
       		// Blocked by hp: the stop counter rises to at most 80. For the player the held move
       		// key is cleared, and an active worpWalk is set to 1 with walk-end bit 4, so the step
       		// counts as finished.
       		if( app.gchr_stp_cnt[num] < 80 )
				app.gchr_stp_cnt[num]++;
            if( num == app.plyIdx ) {
				app.movKey = 0;
				if( app.worpWalk != 0 ) {
					app.worpWalk = 1 ;
                	app.player_walk_end_flg |= 4 ;
				}
            }
		}
	}else {
		//ＨＰ０は除外する
		if( app.gchr_hp[num] > 0 ) {
			// Blocked by wall bits: characters with hp 0 or less do nothing, and others count the
			// stop as in the branch above.
			if( app.gchr_stp_cnt[num] < 80 ) app.gchr_stp_cnt[num]++;
     	    if( num == app.plyIdx ){
				app.movKey = 0;
           	    // The player bumping a wall looks one cell ahead in the facing direction with
           	    // talk_chk mode 1 for a character that is not pass-through, provided the player's
           	    // gchr_flg bits 0xc0 are clear. A living type-1 character is left alone, and a
           	    // type-4 character with nonzero facing is pushed.
           	    if( ( ii = talk_chk( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                        	         app.gchr_muki[app.plyIdx], 1 )) != (-1) && (app.gchr_flg[app.plyIdx]&0xc0) == 0 ) {
                    if( app.gchr_char_type[ii] == 1 && app.gchr_hp[ii] > 0 ){
               			//＠は除外する
           			}else if( app.gchr_char_type[ii] == 4 && app.gchr_muki[ii] != 0 ){
	                        //１マス先の座標へ差し換え
                        short	xx, yy, yyx;
                        // A push happens only when the two are within one cell by Manhattan
                        // distance. For example, dx -60 and dy 0 give 60 and pass, while a
                        // diagonal neighbour gives 120 and is skipped.
                        xx = (short)(app.gchr_x[ii] - app.gchr_x[app.plyIdx]);
                        if( xx < 0 )
                            xx *= (-1);

                        yy = (short)(app.gchr_y[ii] - app.gchr_y[app.plyIdx]);
                        if( yy < 0 ) 
                           	yy *= (-1);
                        yyx = (short)(xx+yy);
                        if( yyx <= 60 ){
                            // The player and the pushed character each get a target one 60-unit
                            // cell further in direction code. The push goes ahead only if hit_chk
                            // at the pushed character's target returns exactly 0.
                            x = muki_pos_get( app, 0, (short)app.gchr_x[app.plyIdx], code, 60  );
                        	y = muki_pos_get( app, 1, (short)app.gchr_y[app.plyIdx], code, 60  );
                        	x_pos = muki_pos_get( app, 0, (short)app.gchr_x[ii], code, 60 );
                        	y_pos = muki_pos_get( app, 1, (short)app.gchr_y[ii], code, 60 );
                            //移動先は移動不可なら動かせない
                            ham = hit_chk( app, x_pos, y_pos, 0, 0 );
                            if( ham == 0 ) {
   								app.player_walk_end_flg |= 2 ;
                                app.gchr_old_move[num] = code ;
                                app.gchr_object_x[num] = x ;                //キャラ番号の有効エリアのセット
                                app.gchr_object_y[num] = y ;
                                set_hit_atr( app, app.gchr_object_x[num], app.gchr_object_y[num],   //足あとクリア
                                             app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true );

                                // pshChr records the pushed character, and its think counter of 1
                                // makes its next gchr_move_add call only count down and return
                                // 255. The pushed character then steps at 60/cel_move_cnt, for
                                // example 15 when cel_move_cnt is 4, with its angle reset.
                                app.gchr_think_cnt[num] = 1;
                                app.pshChr = ii;
                                app.gchr_think_cnt[app.pshChr] = 1;
                                app.gchr_spd[app.pshChr] = (short)(60/cel_move_cnt);
                                app.gchr_ang[app.pshChr] = 0;		// 移動アングルをクリアする
                                app.gchr_old_move[app.pshChr] = code ;
                                app.gchr_object_x[app.pshChr] = x_pos ;                //キャラ番号の有効エリアのセット
                                app.gchr_object_y[app.pshChr] = y_pos ;
                                set_hit_atr( app, app.gchr_object_x[app.pshChr], app.gchr_object_y[app.pshChr],   //足あとクリア
                                             app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], true );
                            }

                        }
        			}
                }
            }
        }
    }
	}//gchr_move();

    //-------------ゆっくり移動
    private int gchr_move_add( GameLib app, int num ){
// Moves character num one step toward gchr_object_x/y, each axis by at most gchr_spd. It returns 2
// once both axes match the target, or 255 while the character is still on the way or waiting.
int 	ret = 2 ;

    	// A pushed character (pshChr) spends one call per think count waiting: the count drops and
    	// the call returns 255 without moving.
    	if( app.pshChr == num && app.gchr_think_cnt[num] != 0 ) {
    		app.gchr_think_cnt[num] -- ;
    		return 255 ;
    	}

        short   xx, yy;
    	short xx2 , yy2 ;
        short  move_spd;
        // Each axis distance is clamped to the speed and its sign restored. For example, a target
        // 100 units to the left with speed 15 gives -15 this call, and a remaining 10 gives -10,
        // landing exactly. Speed 0 never moves, so the result stays 255 unless the character
        // already sits on the target.
        xx = xx2 = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        yy = yy2 = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
        if( xx < 0 ) {
            xx = (short)( xx * -1 );
        }
        if( yy < 0 ) {
            yy = (short)( yy * -1 );
        }
        move_spd = app.gchr_spd[num];
        if( xx > move_spd )
            xx = move_spd;

        if( yy > move_spd )
            yy = move_spd;

        if( xx2 < 0 )
            xx = (short)( xx * -1 );

        if( yy2 < 0 )
            yy = (short)( yy * -1 );

        app.gchr_x[num] += xx;
        app.gchr_y[num] += yy;

		// Each step that CanFootPrint accepts adds a FootPrint at the new position to the static
		// FootPrint._list.
		if (CanFootPrint (app, num)) {							// 足跡を撮るべき？
			FootPrint._list.Add (new FootPrint (GetFootPrintImage (app, num), app.gchr_x [num], app.gchr_y [num])); 	// 足跡追加
		}

        gctrl_play_pos_set( app, num );

        if( app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] ) {
            //移動していない
            ret = 255 ;
        }

        // On arrival the player gets walk-end bit 4, completing the step that gchr_move began with
        // bit 2.
        if( ret == 2 ) {
            if( num == app.plyIdx ) {
                app.player_walk_end_flg |= 4 ;
            }else if( app.gchr_char_type[num] == 4 ) {  //矢
            }
        }

        return ret ;

    }

    //-------------指定の向いている方向の壁データ取得
    private int get_muki_atr( GameLib app, int hit, int muki )
    {
        // Packs the four wall bits of hit that face direction muki into bits 0-3. muki 3 takes hit
        // bits 0-3, muki 1 bits 4-7, muki 0 bits 0,1 and 4,5, and muki 2 bits 2,3 and 6,7; any
        // other value gives 0, which never blocks. For example, hit 0x30 with muki 0 gives 0x0c,
        // whose bit 8 stops gchr_move.
        int     ret = 0;
        switch( muki ) {
            case 0:
                ret = ((hit>>2) & (4|8 )) | (hit & (1|2));
                break;
            case 1:
                ret = (hit>>4) & (1|2|4|8);
                break;
            case 2:
                ret = ((hit>>4) & (4|8 )) | ((hit>>2) & (1|2));
                break;
            case 3:
                ret = hit & (1|2|4|8);
            	break;

            default:
                break;
        }
        return ret;
    }

    //-------------壁データの足あとセット
    private void set_hit_atr( GameLib app, short x, short y, int sizX, int sizY, bool flg )
    {

    }

    //-------------指定キャラの有効エリアの壁判定の点の壁データ取得
    private int hit_chk2( GameLib app, short x, short y, sbyte muki, short chrDis )
    {
        // Converts the pixel point to a map cell with map_cel_size, shifts it chrDis/map_cel_size
        // cells in direction muki, and returns the low byte of map_data there, or 255 off the map.
        // hitX/hitY get the cell's pixel corner before the bounds test, so they are set even when
        // 255 is returned.
        short   x_pos, y_pos;
        short   xTmp;
        xTmp = (short)(x/app.map_cel_size) ;

        x_pos = muki_pos_get( app, 0, xTmp, muki, (short)(chrDis/app.map_cel_size) );

        xTmp = (short)(y/app.map_cel_size) ;
        y_pos = muki_pos_get( app, 1, xTmp, muki, (short)(chrDis/app.map_cel_size) );

        app.hitX = (short)(x_pos*app.map_cel_size);
        app.hitY = (short)(y_pos*app.map_cel_size);
        if( x_pos < 0 || x_pos >= app.map_size_x
         || y_pos < 0 || y_pos >= app.map_size_y) {               //マップからはみ出たら壁返し
            return 255 ;
        }
        return app.map_data[x_pos][y_pos]&0xff ;
    }

    //-------------指定キャラの有効エリアの壁判定の点の壁データ取得
    private int hit_chk( GameLib app, short x, short y, sbyte muki, short chrDis )
    {
        // Does the same lookup on a fixed 60-unit grid whose bounds are twice map_size_x and
        // map_size_y. It returns 0x100 off the grid, otherwise the get_atr_data value at the cell
        // corner. Callers here pass muki 0 and chrDis 0, so no shift applies.
        short   x_pos, y_pos;

        x_pos = muki_pos_get( app, 0, (short)(x/60), muki, (short)(chrDis/60) );

        y_pos = muki_pos_get( app, 1, (short)(y/60), muki, (short)(chrDis/60) );

        app.hitX = (short)(x_pos*60);
        app.hitY = (short)(y_pos*60);
        if( x_pos < 0 || x_pos >= app.map_size_x * 2
         || y_pos < 0 || y_pos >= app.map_size_y * 2) {               //マップからはみ出たら壁返し
            return 0x100 ;
        }
    int	ret;
        ret = get_atr_data( app, x_pos*60, y_pos*60 );
        return ret ;
    }

    //-------------
    private short get_atr_data( GameLib app, int x, int y ){
    short ret = 0;
    	return ret;
    }

    //--- 指定の先に障害物があるか （画面移動　NPC）
    private int map_ptn_chk( GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode )
    {
        // Returns 1 if any scanned cell's low byte equals ptn, else 0. The scan starts at the cell
        // holding x,y and covers size_x*2 columns in steps of 2; mode 0 visits every one of
        // size_y*2 rows, while other modes visit every second row. For example, size 1 by 1 in
        // mode 0 checks the start cell and the one below it.
        int     i, j;
        int     x_pos, y_pos;

        x_pos = x/app.map_cel_size ;
        y_pos = y/app.map_cel_size ;

        if( mode == 0 ) {
            for( i = 0; i < size_x * 2; i+=2 ) {
                for( j = 0; j < size_y * 2; j++ ) {
                    if(( app.map_data[x_pos+i][y_pos+j] & 0xff ) == ptn ) {
                        return 1 ;
                    }
                }
            }
        }else {
            for( i = 0; i < size_x * 2; i+=2 ) {
                for( j = 0; j < size_y * 2; j+=2 ) {
                    if(( app.map_data[x_pos+i][y_pos+j] & 0xff ) == ptn ) {
                        return 1 ;
                    }
                }
            }
        }
        return 0 ;
    }

    //-------------指定の方向の人物チェック
    private int talk_chk( GameLib app, short x, short y, sbyte muki, int mode )
    {
        // Modes 0 and 3 test x,y as given. Every other mode first moves the point one 60-unit cell
        // in direction muki; for example, muki 1 lowers y by 60.
        switch( mode ) {
        case 0 :            //人物セット用
        case 3 :            //話しかける用２
			break;
        default :
 		    x = muki_pos_get( app, 0, x, muki, 60 );         //移動したつもりの座標へ差し換え
 		    y = muki_pos_get( app, 1, y, muki, 60 );
				break;
		}


 		int	trt = hit_chk( app, x, y, 0, 0 );               //壁データの有る無し調査

		switch( mode ) {
		case 0 :			// 人物セット用
		case 3 :			// 話しかける用２
		case 5 :			// おしっこチェック
			break;
		default :
		    // Except in modes 0, 3 and 5, a cell without the 0xaa occupant bits ends the search
		    // with -1 before any character lookup.
		    if( (trt & 0xaa) == 0 )          //壁データが無い場所には人物はいない
		        return ( -1 );
		    break;
		}
		// The lookup excludes the player index. Types 2, 11, 9 and KEY_DIR_SC_UP count as
		// pass-through: modes 0 and 3 return only those, other modes return only the rest, and a
		// mismatch gives -1.
		int rt_chr = chr_idx_search( app, app.plyIdx, x, y, mode );
		if( rt_chr != -1 ) {
			bool pass = app.gchr_char_type[rt_chr] == 2 || app.gchr_char_type[rt_chr] == 11 || app.gchr_char_type[rt_chr] == 9
			        || app.gchr_char_type[rt_chr] == KEY_DIR_SC_UP;
			switch( mode ) {
			case 0 :			// 人物セット用
			case 3 :			// 話しかける用２
			    if( pass )
			        return rt_chr ;
			    break ;
			default :
			    if( !pass )
	   		        return rt_chr ;
			    break ;
	   		}
        }
        return ( -1 );
    }

    //-------------指定の敵のワープを入る処理
//    Param : game system , my char index 
    private bool worp_hani_chk( GameLib app, int x, int y, int i )
    {
        int     xTmp;
        int     yTmp;
        // True when the point lies strictly within 24 units of the warp origin on both axes; for
        // example, an offset of 23 passes and 24 fails.
        xTmp = (app.worp_x[i]-x);
        yTmp = (app.worp_y[i]-y);
        if( xTmp > -24 && xTmp < 24 &&
            yTmp > -24 && yTmp < 24 ) {
            return ( true );
        }
        return ( false );
    }

//    Param : game system , my char index ,x , y,
    private int worp_hit_chk( GameLib app, int num, short x, short y, int mode )
    {
        // Warps can be triggered only by type-1 characters, and by the player while
        // scr_flg[KEY_DIR_23] is clear. Any other call writes 0x11 into the warp character's
        // gchr_flg and returns -1.
        if( (num != app.plyIdx && app.gchr_char_type[num] != 1 )
            || (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0 ) ) {
            app.gchr_flg[app.worp_chr_idx] = 0x11 ;
            return( -1 );
        }
        for( int i = 0; i < app.worp_chr_cnt; i++ ) {
            if( app.worp_flg[i] != 0 ) {
                // A warp hits when the character's box at x,y lies fully inside the warp's box,
                // or, in mode 1, when worp_hani_chk finds it near the warp origin. Only entries
                // with nonzero worp_flg count, and the first match in index order wins.
                if( (   
                       (x >= app.worp_x[i] && x + app.gchr_atr_size_x[num] <= (app.worp_x[i] + app.worp_atr_size_x[i]) 
                        && y >= app.worp_y[i] && y + app.gchr_atr_size_y[num] <= (app.worp_y[i] + app.worp_atr_size_y[i] ))
                       || (mode == 1 && worp_hani_chk( app, x, y, i ) )
                   )
                ) {
                    // Type 1 gets the warp index. Others record it in worp_hit_idx and get
                    // worp_chr_idx instead, so chr_idx_search can match that character and
                    // worp_hit_para_set can read the index.
                    if( app.gchr_char_type[num] == 1 ) {
                        return ( i );
                    }else {
                        app.worp_hit_idx = i ;
                        return ( app.worp_chr_idx );        //特異１８０ＮＯの処理を返す
                    }
                }
            }
        }
        return( -1 );
    }

    //   ワープ座標へキャラをセット
    //       :worp_hit_chk()->run_scr()->run_eve( wp_hit_idx )->worp_hit_para_set()
    private void worp_hit_para_set( GameLib app )
    {
        // Copies warp worp_hit_idx onto the character at worp_chr_idx. All four position pairs
        // (make, old, object, current) get the warp origin, so gchr_move_add has no distance to
        // cover; facing and box size are copied, and the warp sound flag is raised.
        int     i = app.worp_hit_idx ;
        app.gchr_flg[app.worp_chr_idx] = 1 ;		//キャラフラグセット

        app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] =
        app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = app.worp_x[i];
        app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] =
        app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = app.worp_y[i];
        app.gchr_muki[app.worp_chr_idx] = app.worp_muki[i] ;
        app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[i];
        app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[i];

        app.worp_snd_flg = 1;

        //画面演出指定
        app.makParCnt = app.worp_para_cnt[i];
        // The warp's effect parameters, worp_para_cnt[i] of them, are copied into makParDat.
        for( int j = 0; j < app.makParCnt; j++ ) {		//演出パラメータセット
            app.makParDat[j] = app.worp_para[i][j];
        }

        //演出后画面を変更する
//          0ならば演出中に画面遷移しない
        if( app.worp_map_name[i] > 0 ){
            // A positive map name is stored minus one in scr_hensu[260], and values 3 to 16 are
            // also copied to scr_hensu[1114]. For example, worp_map_name 5 stores 4 in both.
            app.scr_hensu[260] = (short)(app.worp_map_name[i] - 1) ;
            if( app.scr_hensu[260] <= 16 && app.scr_hensu[260] > 2) {
                app.scr_hensu[1114] = app.scr_hensu[260];
            }
        }

        // 飛びます
        if( app.worp_bit_num[i] > 0 ) {
            // A positive bit number is kept in scr_hensu[268], and its bit in the scr_hensu bit
            // field at 312 is set if still clear.
            app.scr_hensu[268] = app.worp_bit_num[i] ;
            if( (sint_bit_get( app, app.scr_hensu, (312), 3, app.worp_bit_num[i] )) == 0  )
                sint_bit_set( app, app.scr_hensu, (312), 3, app.worp_bit_num[i], 1 );
        }
    }

    //ワープキャラデータ初期化
    private void worp_chr_clr( GameLib app )
    {
        // Only indices 1 to 179 are touched. Bit 0x10 falls within the 0x30 mask that makes
        // run_scr skip the character's count and hit-attribute updates.
        if( app.worp_chr_idx < 180 && app.worp_chr_idx > 0 )
            app.gchr_flg[app.worp_chr_idx] |= 0x10 ;
    }

    //-------------指定の座標にある人物ワークのチェック
    //----- x, y にいる人物ＩＤを返す
    private int chr_idx_search( GameLib app, int my, short x, short y, int mode )
    {
        int     i, j, k, mx;
        int     ii=(-1);

        // Returns the first living character other than my that is found at x,y and lacks gchr_flg
        // bit 0x20, or -1. In modes 0 and 4 a warp test runs first, and a type-1 searcher standing
        // on a warp gets 0x100 instead of a character.
        if( mode == 0 || mode == 4 ) {
            ii = worp_hit_chk( app, my, x, y, 0 );
            if( ii >= 0 && app.gchr_char_type[my] == 1 ) {
                return 0x100;
            }
        }

        // Modes 0, 3 and 4 scan from eveChrCnt-1 down to 0, the loop stopping when i reaches -1.
        // Other modes scan up from 0 to eveChrCnt-1.
        switch( mode ) {
        case 0 :            //人物セット用
        case 3 :            //会話したときの検索
            i = app.eveChrCnt - 1;
            j = (-1);
			k = (-1);
            break;
        default :
	        if( mode != 4 ) {
	          i = 0 ;
	          j = 1 ;
	          k = app.eveChrCnt ;
	          break ;
	        }
            i = app.eveChrCnt - 1;
            j = (-1);
            k = (-1);
            break;
        }
        do  {
            bool flg = false;
            // Mode 2 and modes above 4 match by centre distance under 60 via sub_dis_get. The
            // others match when my's box, placed at x,y, fits inside the candidate's target box.
            if( mode > 1 && mode != 3 && mode != 4 ) {     //距離で判定する
                mx = sub_dis_get( app, x + (60/2), y + (60/2), app.gchr_x[i] + (60/2), app.gchr_y[i] + (60/2) );
                if( mx < 60 ) {
                    flg = true;
                }
            }else if( ii >= 0 && i == ii ) {              //ワープ上にいる
            	// When the scan reaches the warp character that worp_hit_chk returned, it is
            	// returned at once, before the life and flag checks. Except in mode 4, or when it
            	// equals ply_atr_now_eve, worp_hit_para_set first places it on the warp.
            	if( mode != 4 && ii != app.ply_atr_now_eve )
                	worp_hit_para_set( app );
                return ii ;		//特殊ワープキャラを管理
            }
		    else if( (x >= app.gchr_object_x[i] && (x+app.gchr_atr_size_x[my]) <= (app.gchr_object_x[i]+app.gchr_atr_size_x[i])
		              && y >= app.gchr_object_y[i] && (y+app.gchr_atr_size_y[my]) <= (app.gchr_object_y[i]+app.gchr_atr_size_y[i])) ) {
                flg = true;
            }
		    if( i != my && gchr_chk_life( app, i )
		     && (app.gchr_flg[i] & 0x20) == 0 && flg != false ) {
                return ( i );
            }
            i += j;
        }while( i != k );
        return ( -1 );
    }

    //-------------指定方向へ移動した座標の取得
    private short muki_pos_get( GameLib app, int cod, short pos, sbyte muki, int size )
    {
        // Shifts pos by size only when the axis matches: cod 0 is x and takes even muki, cod 1 is
        // y and takes odd muki. muki 0 and 3 add, 1 and 2 subtract; for example, muki 1 with cod
        // 1, pos 120 and size 60 gives 60, while the same call with cod 0 returns 120 unchanged.
        if(((muki & 1) == cod )) {
            if((( muki + 1 ) & 2 ) == 0 ) {
                pos += (short)size ;
            }else {
                pos -= (short)size ;
            }
        }
        return( pos );
    }

    //-------------スクリプト実行
    private void run_scr( GameLib app )
    {
        // Runs one field frame. After the script step, nothing else runs when there are no
        // characters, and a pending effect wait phase takes the whole frame, with phase 2 moved on
        // through efe_wait_set(3).
        run_scr_work_clr( app );
        scr_go( app, 0 );
        if( app.eveChrCnt == 0 ) {
            return ;
        }
        if( app.efe_wait_pha != 0 ) {
            if( app.efe_wait_pha == 2 ) {
                efe_wait_set( app, 3 );
            }
            disp_efe_ctrl( app );
            app.map_rewrite_flg = 1;
            return ;
        }
        // jidou_yuka_mov_chk and ice_yuka_mov_chk run only when no message, message wait or menu
        // is active.
        if( app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0 ) {
            jidou_yuka_mov_chk( app );
            ice_yuka_mov_chk( app );
        }
        //NPCからのイベント要求
        if( app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7
         && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx] ) {
            app.scr_hensu[3] = 0;
            app.scr_hensu[10] = 200;
            app.scr_hensu[11] = (short)app.npc_eve_req;
            app.scr_hensu[0] = 4;
            app.scr_flg[KEY_DIR_22] = 1;
            app.npc_eve_req = -1;
        }
        fukidasi_ctrl( app, 100 );
        // While the script lock or a menu is active, route control, the zoom targets and the
        // player's next position are reset every frame.
        if( Scr_lock_chk( app ) || app.mnuFlg != 0 ) {
            GSYS.route_ctrl_init( 1 );
            zoom_tx = zoom_ty = -1;
            ply_next_pos_init( app );
        }
        int     i;
        if( !Scr_lock_chk( app ) ) {
            // The encounter request flag is cleared whether or not map_emy_flg allowed
            // encounter_init, so setup is attempted once per request.
            if( app.encounter_init_flg != 0 ) {
                if( app.map_emy_flg != 0 ) {
                    encounter_init( app );
                }
                app.encounter_init_flg = 0;
            }
            //メニュー表示中
            if( app.mnuFlg != 0 ) {
                // With a menu open, only count control runs, for active characters whose gchr_flg
                // bits 0x30 are clear; then menu_ctrl takes the rest of the frame.
                for( i = 0; i < app.eveChrCnt; i++ ) {
                    if( app.gchr_flg[i] != 0 && (app.gchr_flg[i] & 0x30) == 0 ) {
                        gchr_cnt_ctrl( app, i );
                    }
                }
                if( app.mnuFlg == 32 ) {
                    app.map_rewrite_flg = 1;
                }
                menu_ctrl( app );
                return ;
            }
            //画面演出中
            if( app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x80) == 0 ) {
                disp_efe_ctrl( app );
                app.map_rewrite_flg = 1;
                app.cptDrw &= ~8;
                if( (app.efe_draw_flg & 0x80) != 0 ) {
                    switch( app.map_effect_mode ) {
                    case 1:
                        app.gamPha = 32;
                        break;
                    case 2:
                        break;
                    }
                    app.map_effect_mode = 0;
                    app.efe_draw_flg = 0;
                }
                return ;
            }
            //ショップ
            if( app.scr_hensu[301] != 0 ) {
                if( app.shop_sel_flg < 21 ) {
                    app.sftKeyChg = 3;
                }
                select_shop_item( app, app.scr_hensu[301] );
                return ;
            }
            // Player control runs only when none of the branches above took the frame, and a
            // message wait then resets the next position.
            gctrl_player_main( app );
            if( app.scr_msg_wait != 0 ) {
                ply_next_pos_init( app );
            }
        }else {
            ply_next_pos_init( app );
        }
        if( app.mnuFlg != 0 ) {
            return ;
        }
        int     ret;
        app.map_rewrite_flg = 1;
        // The lock state is read once before the character loop, so every character in this frame
        // sees the same value.
        bool    @lock = Scr_lock_chk( app );
        view_scrl_ctrl( app );
        for( i = 0; i < app.eveChrCnt; i++ ) {
            if( app.gchr_flg[i] != 0 ) {
                ret = 0;
                // ret stays 0 only for the player outside a lock when move_play_chk fails. Other
                // characters get 1, and gchr_think's result replaces it when move_char_chk passes
                // or no message is showing. Only ret 0 lets a queued move command run.
                if( i != app.plyIdx || @lock || move_play_chk( app, i ) ) {
                    ret = 1;
                    if( move_char_chk( app, i ) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0) ) {
                        ret = gchr_think( app, i, 0 );
                        if( i == app.plyIdx ) {
                            app.map_rewrite_flg = 1;
                        }
                    }
                }
                //移動コマンドの実行
                if( ret == 0 && chr_mov_code_get( app, i ) ) {
                    // A command with both coordinates set assigns the target and speed directly.
                    // Otherwise it becomes a gchr_move step with flg 2 and size 1, which bypasses
                    // the wall-bit gate but keeps the destination tests.
                    if( app.chr_mov_x != -1 && app.chr_mov_y != -1 ) {
                        app.gchr_object_x[i] = app.chr_mov_x;
                        app.gchr_object_y[i] = app.chr_mov_y;
                        app.gchr_spd[i] = app.chr_mov_spd;
                    }else {
                        gchr_move( app, i, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1 );
                    }
                }
                // For characters with gchr_flg bits 0x30 clear, solid types have their previous
                // footprint attribute cleared before gchr_cnt_ctrl and set at the new target
                // afterwards. The new footprint is set when scr_flg[KEY_DIR_1] is set, gchr_flg
                // bit 8 is clear or hp is positive.
                if( (app.gchr_flg[i] & 0x30) == 0 ) {
                    if( app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP ) {
                        set_hit_atr( app, app.gchr_old_x[i], app.gchr_old_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], false );
                    }
                    gchr_cnt_ctrl( app, i );
                    if( app.gchr_char_type[i] != 2 && app.gchr_char_type[i] != 11 && app.gchr_char_type[i] != KEY_DIR_SC_UP
                     && (app.gchr_flg[i] & 0x30) == 0 ) {
                        if( app.scr_flg[KEY_DIR_1] != 0 || (app.gchr_flg[i] & 8) == 0 || app.gchr_hp[i] > 0 ) {
                            set_hit_atr( app, app.gchr_object_x[i], app.gchr_object_y[i], app.gchr_atr_size_x[i], app.gchr_atr_size_y[i], true );
                        }
                    }
                }
                // The target becomes the old position for the next frame's clearing step, for
                // every active character, including those skipped above.
                app.gchr_old_x[i] = app.gchr_object_x[i];
                app.gchr_old_y[i] = app.gchr_object_y[i];
            }
        }
        // RunFootPrint runs once per frame, after all characters have been updated.
        RunFootPrint();
    }
}
