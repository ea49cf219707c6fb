/*
 * Runs the world map screen and the script-driven movement and camera scroll that share one set of
 * move slots, plus item-list paging, owned-item counting and the step counts for the next battle.
 * A move slot is claimed by move_chr_make_idx_get and found by move_chr_chk. It is freed by
 * move_chr_kill, which recounts the slots still in use and clears the global move flags when none
 * remain. Each frame, view_scrl_ctrl walks the waypoints of the slot owned by 201 or 200 and frees
 * that slot when the path ends. world_map_show_init must run before world_map_show, because it
 * loads the image for the chosen world and caches the current quest in scr_hensu[765]. set_map_pos
 * writes a warp position into scr_hensu[251] and [252], which world_map_show draws as a marker,
 * and encounter_init writes the next battle's step counts into scr_hensu[1106] and [1092].
 */
using System;
using System.IO;

public partial class gameSystem
{


    /* テーブルデータ */
    // quest 0..112 (quest_narabi_tbl), one line each (no text known)
    private string[][]   quest_setumei_tbl = fill_rows(113, new string[] { "？？？" });         /* クエスト用説明文テーブル */
    /// <summary>
    /// English counterpart chosen when japan is false; it is indexed by the same quest number
    /// cached in scr_hensu[765], so it must keep the same row count as the Japanese table.
    /// </summary>
    private string[][] e_quest_setumei_tbl = fill_rows(113, new string[] { "???" });         /* クエスト用説明文テーブル英語 */
    // set_NNN image of worlds 0..2 (numbers no other image uses)
    private int[]        world_map_img_tbl = { 12, 13, 14 };         /* 世界地図テーブル */
    // habitat 0..27: x, y, world to jump to (none known: -1, no jump)
    private short[,]     seisoku_point_tbl = fill_tbl2(28, new short[] { -1, -1, -1 });         /* 生息地ポイントテーブル */
    // points 0..45 (45 is read by itself): x, y, marker, name on, world (none known: -1 hides); the warp towns
    // (mini_map_town_point) carry the marker and their world, as the warp list draws them
    private int[][]      world_point_tbl = world_point_tbl_make(mini_map_town_point);           /* ワールドマップポイントテーブル */
    /// <summary>
    /// Starts all 46 rows as points with no position and no marker, then overwrites each town
    /// listed for world w with marker 0 (pattern 162 through point_col_tb) and world w; example:
    /// town 7 in towns[1] becomes {-1, -1, 0, 0, 1}. Their x and y stay -1, so the full map pass
    /// skips them, while the warp list, which reads rows by point number without a coordinate test,
    /// still draws them.
    /// </summary>
    static int[][] world_point_tbl_make(int[][] towns) {
        int[][] tbl = fill_rows(46, new int[] { -1, -1, -1, 0, 0 });
        for (int w = 0; w < towns.Length; w++) foreach (int t in towns[w]) tbl[t] = new int[] { -1, -1, 0, 0, w };
        return tbl;
    }
    // marker pattern (162, the first of the 162..164 markers)
    private int[]        point_col_tb = { 162 };              /* ポイント色テーブル */
    /// <summary>
    /// Label offsets per point: columns 0 and 1 for the full-size map, columns 2 and 3 for the warp
    /// list, where they are scaled to 70%. A new array is all zero, so every label starts on its
    /// point.
    /// </summary>
    private short[,]     world_point_str_pos_tbl = new short[46, 4];   /* 表示文字列表示位置テーブル */
    // warp 3.. -> world map tile (none known)
    private short[][]    map_pos_tbl = fill_rows(KEY_DIR_27 - 3, new short[] { 0, 0 });               /* ワールドマップ座標テーブル */
    // by map: upper and lower step base, those of the field (25..39, 19..38)
    private sbyte[][]    encount_hosuu_tbl = fill_rows(KEY_DIR_27, new sbyte[] { 25, 19 });         /* 戦闘エンカウント歩数テーブル */
    /// <summary>
    /// Indexed by monster_dat_tbl[0][5]; an English name may hold two lines split by a newline,
    /// which world_map_show draws separately.
    /// </summary>
    private string[]     seisoku_point_name = fill_tbl(28, "？？？");        /* 生息地テーブル */
    private string[]  e_seisoku_point_name = fill_tbl(28, "???");        /* 生息地テーブル */
    /********************* ワールドマップ用共通 *************************/

    /* ミニマップ用文字列データテーブル */
    private static readonly string[] mini_map_str =
    {
        "東アーマンド王国", "中央大陸", "西アーマンド王国", "シャトーヌフ",
        "海底洞窟",     "プランポール", "レーヌ山道",     "ノエル村",
        "フランボワーズ村", "西方大陸", "ガトー",         "バゲット",
        "クレープ村",   "シクレ螺湾",   "クーロンヌ",     "カトル",
        "ポタージュ村", "アンジッチ荒野","タルトレト迷宮","ヨルデ神聖国",
        "メランジェ坑道","アンジッチ",    "リアン",        "大陸北部",
        "ピレネー要塞", "アルザス平原", "スリエ村",     "リヨン"
    };

    /* ミニマップ用文字列データテーブル */
    private static readonly string[] e_mini_map_str =
    {
        "East Armand", "Central", "West Armand", "Chateauneuf",
        "Cavern",      "Prinpole", "Hill Path",     "Noele Village",
        "Blueberry Vil.", "Western", "Gateaux",         "Baguette",
        "Crepe Village",   "Shequeree Bay",   "Coulon",     "Quatre",
        "Potage Village", "Agit Wastes","Tarte Tatin Insct.","Hollandaise Kingdom",
        "Melange Cavern","Agit",    "Rihen",        "Northern",
        "Pelee's Fort", "Alsace", "Celier Village",     "Lyon"
    };

    /************************* アイテムワーク *************************/
    /* アイテムワークの設定を行う */
    /* 引数 dsp      : 表示行数 */
    /* 引数 retu     : 表示列数 */
    /* 引数 mode     : 1=前ページの最後に周り込む処理を行わない */
    private void item_reset( GameLib app , int dsp , int retu , int mode )
    {
        int           have_max;
        // Maps the selected group 0..4 to itself for item_list_make; a selGrp outside 0..4 would
        // throw.
        int[] sel_grp = { 0, 1, 2, 3, 4 };
        /* アイテムリストの作成 */
        app.have_item_list_max = 0;
        // The count is zeroed before item_list_make rebuilds the list, and every test below reads
        // the count that call leaves.
        item_list_make( app , sel_grp[app.selGrp] );

        if( mode == 0 ) {
            /* 全アイテム数から一行の表示が出来ているかを判定する */
            /*    カーソル位置は consume_item_num になっていることを前提とする */
            if( retu == 1 ) {
                have_max = app.have_item_list_max;
            } else {
                // Rounds the count up to whole rows: 7 items in 2 columns give (7 + 1) / 2 * 2 =
                // 8.
                have_max = ((app.have_item_list_max + (retu - 1)) / retu) * retu;
            }
            // The whole list fits on one page of dsp rows by retu columns, so only a cursor left
            // one past the end, as after the last item is used up, is pulled back by one.
            if( have_max < ( dsp * retu ) ) {
                /* アイテムが一行分消費リスト表示できない場合は、カーソルを消す */
                if ( app.itemIdx > 0 && app.itemIdx == app.have_item_list_max ) app.itemIdx--;
            } else {
                // The page reaches the end of the list. If it overshoots and the count fills its
                // last row exactly, a whole row vanished, so the page and cursor scroll back one
                // row. Example: dsp 4, retu 2, 10 items, itemIdxSta 4: 4 + 8 = 12 is past 10 and
                // 10 % 2 == 0, so the start becomes 2 and the cursor moves up by 2.
                if( ( app.itemIdxSta + ( dsp * retu ) ) >= have_max ) {
                    if( ( app.itemIdxSta + ( dsp * retu ) ) != have_max && ( app.have_item_list_max % retu ) == 0 ) {
                        app.itemIdxSta -= retu;
                        app.itemIdx -= retu;
                    }
                    // The cursor then moves back at most one step to stay inside the list, never
                    // below 0.
                    if ( app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max ) app.itemIdx--;
                }
            }
        } else {
            /* リストの数が足りなかったら初期アイテム番号を0にする */
            if( app.have_item_list_max <= ( dsp * retu ) ) {
                // The whole list fits on one page, so the view starts at the top.
                app.itemIdxSta = 0;
            } else {
                /* 次の表示行があるかどうか判定を行う */
                if( ( app.itemIdxSta + ( dsp * retu )) > ( app.have_item_list_max ) ) {
                    // The start snaps to the last whole page boundary; if that equals the count,
                    // the final page would be empty, so it steps back one page. Example: page 8,
                    // 16 items, start 12: 16 / 8 * 8 = 16 equals the count, so the start becomes 8
                    // and the cursor moves up one.
                    app.itemIdxSta = (( app.have_item_list_max/ ( dsp * retu )) * ( dsp * retu ));
                    if( app.itemIdxSta == app.have_item_list_max ) {
                        app.itemIdxSta -= dsp * retu;
                        app.itemIdx--;
                    }
                }
            }
            /* 現在のカーソル位置の判定を行う */
            while ( app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max ) app.itemIdx--;
        }
    }

    /// <summary>
    /// Returns the owned count of an item from the script flags. When flg is 0 and the item's type
    /// bits match 263, it adds the copies equipped by party members. A negative item number gives
    /// 0.
    /// </summary>
    private int get_have_item_num( GameLib app, int item_no , int flg )
    {
        int num = 0;
        
        if( item_no < 0 ) return 0;

        // Items below 339 keep their count at scr_flg[660 + item_no] and the rest from
        // scr_flg[600] on; item 339 reads scr_flg[600].
        if( item_no < 339 ) {
            num = app.scr_flg[660 + item_no];
        } else {
            num = app.scr_flg[600 + item_no - 339];
        }
        // 263 tests bits 1, 2, 4 and 256 of the item's first field. The else-if chain picks the
        // slot array in scr_hensu from the first matching bit, so bit 1 alone keeps 514, and 512
        // is reached only when bit 1 is set and bits 2, 4 and 256 are clear.
        if((item_dat_tbl[item_no][0] & 263) != 0 ) {
            if( flg == 0 ) {
                int 		w;
                short		posw = 514;
                if( ( item_dat_tbl[item_no][0] & 2 ) != 0 ) {
                    posw = 522;
                }
                else if( ( item_dat_tbl[item_no][0] & 4 ) != 0 ) {
                    posw = 530;
                }
                else if( ( item_dat_tbl[item_no][0] & 256 ) != 0 ) {
                    posw = 466;
                }
                else if( ( item_dat_tbl[item_no][0] & 512 ) != 0 ) {
                    posw = 594;
                }
                for( w = 0 ; w < 6 ; w++ ) {    //共通宝石装着キャラクタ数分繰り返し
                    short ch;
                    // scr_hensu[269] to [274] list the party's character numbers, and the first
                    // negative entry ends the list.
                    if( (ch = app.scr_hensu[269 + w] ) < 0 ) break;
                    if( app.scr_hensu[posw + ch] == item_no ) num++;
                    //宝石装着欄はメモリ及びバトル宝石があるので
                    if( posw == 530 ) {    //バトル宝石欄は
                        // Only the 530 array has these extra slots and the chk_jewel_set count, so
                        // one member can add several copies to num.
                        if( app.scr_hensu[466 + ch] == item_no ) num++;    //バトルメモリ宝石
                        if( app.scr_hensu[594 + ch] == item_no ) num++;    //バトルメモリ宝石
                        num += chk_jewel_set( app , ch , item_no , 0 );      //装着欄にあればその数もカウントしてあげましょう・・・
                    }
                }
            }
        }
        return num;
    }

    /* ボス敵パレット使用個数取得 */
    /* 返り値 : 0以下はエラー */
    private int bos_pal_num_get( GameLib app , int img_no , int pal_ofs )
    {
        return -1;
    }

    /******************** 移動管理関連 ***********************/
    /* プレイヤ移動再生チェック */
    /* 返り値		0		移動中でない */
    /*				1		移動中 */
    private bool move_play_chk( GameLib app , int num )
    {
        // True only during a movement phase (scr_msg_wait 3 or mov_next_flg), and then only when
        // no move is running at all, or when num is the player and the player owns a move slot.
        // Any other num gives false while moves are running.
        if( app.scr_msg_wait == 3 || app.mov_next_flg == true ) {
            if( app.move_act_flg == 0 || ( move_chr_chk( app , app.plyIdx ) >= 0 && num == app.plyIdx ) ) {
                return true;
            }
        }
        return false;
    }

    /* 指定キャラクタ移動再生チェック */
    /* 返り値		0		移動中でない */
    /*				1		移動中 */
    private bool move_char_chk( GameLib app , int num )
    {
        if( app.scr_msg_wait == 3 || app.mov_next_flg == true ) {
            // Unlike move_play_chk, any running move makes this true for every num; when no move
            // is running, num must own a slot.
            if( app.move_act_flg != 0 || ( move_chr_chk( app , num ) >= 0 ) ) {
                return true;
            }
        }
        return false;
    }

    /* 移動管理キャラ初期化 */
    private void move_chr_init( GameLib app )
    {
        int		w;

        // All KEY_DIR_2 slots are set to -1, which move_chr_chk and move_chr_make_idx_get treat as
        // empty. -1 also marks no loop character, no after-move event and no pending NPC event.
        for( w = 0 ; w < KEY_DIR_2 ; w++ ) {
            app.MoveChr[w]            = -1;
            app.move_pos_idx[w]       = 0;
            app.move_pos_cnt[w]       = 0;
            app.move_lop_flg[w]       = 0;
            app.move_wait_time[w]     = 0;
            app.move_alpha_spd[w]     = 0;
        }
        app.move_act_flg = app.move_chr_cnt = 0;
        app.move_lop_chr = -1;
        app.move_aft_eve = -1;
        app.npc_eve_req = -1;
    }

    /* 移動管理データの空き番号取得 */
    /* 返り値(-1)	空きが無い */
    /*		その他	空き番号 */
    private int move_chr_make_idx_get( GameLib app , int num )
    {
        // A number that already owns a slot also gets -1, the same result as a full table;
        // move_chr_chk is the call that finds an existing slot.
        int idx = move_chr_chk( app , num );
        if( idx == -1 ) {
            // Numbers below 180 need bit 0 of gchr_flg to get a slot; 180 and above, such as 200
            // and 201 used by view_scrl_ctrl, skip that test.
            if( num < 180 && ( app.gchr_flg[num] & 1 ) == 0 ) {
                return -1;
            }
            // The first free slot is taken, and move_chr_cnt counts it.
            for( idx = 0 ; idx < KEY_DIR_2 ; idx++ ) {
                if( app.MoveChr[idx] == -1 ) {
                    app.MoveChr[idx] = num;
                    app.move_chr_cnt++;
                    return idx;
                }
            }
        }
        return -1;
    }

    /* 移動管理データキャラチェック */
    /* 返り値(-1)	見つからない */
    /*		その他	見つかった */
    private int move_chr_chk( GameLib app , int num )
    {
        int		w;
        // Linear scan that returns the first slot holding num.
        for( w = 0 ; w < KEY_DIR_2 ; w++ ) {
            if( app.MoveChr[w] == num ) {
                return w;
            }
        }
        return -1;
    }

    /* 移動管理データキャラクタを消去する */
    private void move_chr_kill( GameLib app , int num )
    {
        int		w;

        // The count is rebuilt from zero: slots freed here are not counted and every other
        // occupied slot is, so the result does not depend on the old value.
        app.move_chr_cnt = 0;
        for( w = 0 ; w < KEY_DIR_2 ; w++ ) {
            if( app.MoveChr[w] == num ) {
                // Only numbers below 180 have per-character state to restore. The player's warp
                // walk flag is cleared, and an event waiting on this character's arrival moves to
                // npc_eve_req. The speed saved in move_chr_spd_mem for this slot is put back, and
                // the move direction is set to the facing.
                if( num < 180 ) {
                    if( num == app.plyIdx && app.worpWalk != 0 ) {
                        app.worpWalk = 0;
                    }
                    if( app.move_aft_eve == num ) {
                        app.npc_eve_req = app.move_aft_eve;
                        app.move_aft_eve = -1;  // 移動完了時に呼びだすイベントの予約をクリア
                    }

                    app.gchr_spd[num] = app.move_chr_spd_mem[w];
                    app.gchr_move_muki[num] = app.gchr_muki[num];
                }
                app.MoveChr[w] = -1;
                app.move_pos_idx[w] = app.move_pos_cnt[w] = 0;
                app.move_alpha_spd[w] = 0;
            } else {
                if( app.MoveChr[w] != -1 )
                    app.move_chr_cnt++;
            }
        }
        // With no slot left, the global move flag and the loop character are cleared;
        // move_play_chk and move_char_chk read that flag.
        if( app.move_chr_cnt == 0 ) {
            app.move_act_flg = 0;
            app.move_lop_chr = -1;
        }
    }

    /* スクロール移動管理制御 */
    void view_scrl_ctrl( GameLib app )
    {
        // Outside a movement phase the view is left alone.
        if( app.scr_msg_wait != 3 && !app.mov_next_flg ) return;

        int	    i , j , sx , sy;
        int     w;
        int     num;

        num = 201;
        // Owner 201 takes precedence over 200. The waypoints of 201 are converted through
        // gctrl_scroll_base_*_get, while those of 200 are used as scroll coordinates directly.
        w = move_chr_chk( app , num );
        if( w == -1 ) {
            num = 200;
            w = move_chr_chk( app , num ); /* スクロール座標移動で移動確認 */
        }
        if( w != -1 ) {
            /* ビューポートの更新を行う */
            if( app.view_x != app.view_object_x || app.view_y != app.view_object_y ) {
                /* 離れているビューポイントの方向チェック */
                sx = i = (short)(app.view_object_x - app.view_x);
                sy = j = (short)(app.view_object_y - app.view_y);

                /* 移動方向に併せたスピードを設定する */
                if( sx  < 0   )  sx  *= -1;
                if( sy  < 0   )  sy  *= -1;

                if( sx > app.view_spd ) sx = app.view_spd;
                if( sy > app.view_spd ) sy = app.view_spd;

                if( i  < 0 )  sx  *= -1;
                if( j  < 0 )  sy  *= -1;

                /* 移動計算 */
                app.view_x += sx;
                app.view_y += sy;
            } else {
                // Once the view has arrived, a pending wait counts down by one per frame, and
                // scr_flg[136] equal to 2 drops the rest of the wait at once.
                if( app.move_wait_time[w] > 0 ) {
                    --app.move_wait_time[w];
                    if( app.scr_flg[136] == 2 ) {
                        app.move_wait_time[w] = 0;
                    }
                } else {
                    /* オブジェクト座標設定, 点滅SPD設定 */
                    if( app.move_pos_idx[w] < app.move_pos_cnt[w] ) {
                        // The next waypoint becomes the target, and the index moves past it only
                        // after its speed and wait have been read.
                        sx = app.move_pos_x[w][app.move_pos_idx[w]];
                        sy = app.move_pos_y[w][app.move_pos_idx[w]];

                        if( num == 201 ) {
                            sx = gctrl_scroll_base_x_get( app , sx , 60 );
                            sy = gctrl_scroll_base_y_get( app , sy , 60 );
                        }
                        app.view_object_x  = sx;
                        app.view_object_y  = sy;

                        /* ジャンプ設定 */
                        if( app.move_jmp[w][app.move_pos_idx[w]] != 0 ) {
                            // A jump flag snaps the view onto the target, so there is no scroll to
                            // this waypoint.
                            app.view_x = sx;
                            app.view_y = sy;
                        }
                        app.view_spd = app.move_spd[w][app.move_pos_idx[w]];

                        /* ウエイト値設定 */
                        app.move_wait_time[w] = app.move_wait[w][app.move_pos_idx[w]];
                        ++app.move_pos_idx[w];
                        // On the last waypoint of a path that does not loop and has no wait, the
                        // slot is freed at once if the view is already there, as after a jump.
                        // Otherwise the else branch below frees it once the view arrives.
                        if( app.move_lop_flg[w] == 0 && app.move_wait_time[w] == 0 && app.move_pos_idx[w] >= app.move_pos_cnt[w]
                        && ( app.view_x == app.view_object_x ) && app.view_y == app.view_object_y ) {
                            /* 移動データが終了なら設定を解除する */
                            move_chr_kill( app , (short)num );
                        }
                    } else {
                        // Past the last waypoint, a looping path restarts from index 0; any other
                        // path frees its slot.
                        if( app.move_lop_flg[w] != 0 ) {
                            /* ループ */
                            app.move_pos_idx[w] = 0;
                        } else {
                            /* 移動解除 */
                            move_chr_kill( app , (short)num );
                        }
                    }
                }
            }
        }
    }

    /******************* ワールドマップ ***********************/
    /* ワールドマップ表示初期化 */
    private void world_map_show_init( GameLib app )
    {
        short		w;

        // A positive zukan_jump_flg holds a world number plus one and overrides the current world.
        // The result indexes world_map_img_tbl, so it must be 0, 1 or 2.
        w = (short)get_now_world( app );
        if( app.zukan_jump_flg > 0 ) {
            w = (short)(app.zukan_jump_flg - 1);
        }
        image_ptn_set_name_png( app , "set" , 1, null , -1 , world_map_img_tbl[w] , KEY_ALL_WORK_IDX );

        // These factors turn world coordinates, after 600 is subtracted, into map pixels for the
        // ride and warp markers in world_map_show.
        app.map_scale_f  = 0.05776353f;
        app.map_scale_f2 = 0.05488095f;
        // Cached for world_map_show's description text; a negative value shows no text.
        app.scr_hensu[765] = get_now_quest( app , app.scr_flg , 0 );
    }

    private void world_map_show( GameLib app )
    {
        int				w;
        int				x,y;
        int				col;
        int				e;
        int				plus,plus2;
        int				ofs;
        int				now_world;
        int				base_x = 75;
        int				base_y = 119;

        // Same world choice as world_map_show_init, so the points shown match the loaded image.
        now_world = get_now_world( app );
        if( app.zukan_jump_flg != 0 ) {
            now_world = app.zukan_jump_flg - 1;
        }
        // In the warp list (mnuFlg bit 0x00100000) or a zukan jump, the screen is dimmed and drawn
        // only while genCnt is 0 to 2; from 3 on, nothing is drawn. genCnt 0 gives overlay alpha
        // 178 and map opacity 100, genCnt 1 gives ofs 60 and alpha 255 * 60 / 100 = 153, and
        // genCnt 2 gives ofs 30 and alpha 76.
        if( ( app.mnuFlg & 0x00100000 ) != 0 || app.zukan_jump_flg != 0 ) {
            if( app.genCnt < 3 ) {
                ofs = (3-app.genCnt)* 30;
                col = ( 255 * ofs / 100 );
                if( app.genCnt == 0 ) {
                    col = 178;
                    ofs = 100;
                }
                // col is shifted into the alpha byte of a black ARGB colour.
                fillRectRGB( -screen_ofx , 0 , screen_width , 640 , (col & 0xFF) << 24 , 0 , 1 );
            } else {
                return;
            }
        } else {
            draw_menu_back( app );
            ofs = 100;
        }

        if( ( app.mnuFlg & 0x00100000 ) == 0 ) {
            // The map is drawn full size at base_x - 1, base_y, or at 70% from 200, 48 in the warp
            // list, where point positions are scaled the same way; ofs sets its opacity.
            SprReqSub( shared_data.all_img[1] , base_x-1 , base_y , -1, -1, -1 , -1 , 0x0 , 0 , 100 , 100 , 0 , -1 , 0 , ofs , 100 );
        } else {
            SprReqSub( shared_data.all_img[1] , 200 , 48 , -1, -1, -1 , -1 , 0x0 , 0 , 70 , 70 , 0 , -1 , 0 , ofs , 100 );
        }

        if( ( app.mnuFlg & 0x00100000 ) == 0 ) {
            // The top window holds either the current quest's description lines, 30 pixels apart,
            // or, in a zukan jump, the habitat name for monster_dat_tbl[0][5].
            window_draw( app, 6, 8, 948, 132, 
                             16, 0 , 100 );
            __setColor( app , 0xFFFFFF );
            setShadowColor( app , 0 );
            if( app.zukan_jump_flg == 0 ) {
                if( app.scr_hensu[765] >= 0 ) {
                    if( japan ) {
                        for( w = 0 ; w < quest_setumei_tbl[app.scr_hensu[765]].Length ; w++ ) {
                            drawString_sub( app , get_quest_setumei_chg( app , quest_setumei_tbl[app.scr_hensu[765]][w] ) ,480,16+w * 30, 9 );

                        }
                    } else {
                        for( w = 0 ; w < e_quest_setumei_tbl[app.scr_hensu[765]].Length ; w++ ) {
                            drawString_sub( app , get_quest_setumei_chg( app , e_quest_setumei_tbl[app.scr_hensu[765]][w] ) ,480,16+w * 30, 9 );
                        }
                    }
                }
            } else {
                if( japan ) {
                    drawString_sub(app, seisoku_point_name[app.monster_dat_tbl[0][5]] ,
                                        480, 62, 9 );
                } else {
                    int		endw;  /* 縦表示対応というのとは違いますの（汗）。*/
                    string	rws = e_seisoku_point_name[app.monster_dat_tbl[0][5]];
                    // An English name with a newline is drawn as two lines at y 62 and 84. The
                    // second part starts two characters past the newline's index.
                    if( ( endw = rws.IndexOf("\n")) >= 0 ) {
                        drawString_sub( app , rws.Substring(0,endw) , 480,
                            62  , 9 );
                        endw += 2;
                        int		len = rws.Length;
                        drawString_sub( app , rws.Substring(endw,len-endw) , 
                            480,84 , 9 );
                    } else {
                        drawString_sub( app , e_seisoku_point_name[app.monster_dat_tbl[0][5]] ,
                            480,62,
                            9 );
                    }
                }
            }
        }

        __setColor( app , 0xF1E1C7 );
        setShadowColor( app , 0 );
        // plus and plus2 stay 0 here, so every position is the table value plus the base.
        plus = plus2 = 0;

        e = world_point_tbl.Length;
        /* ワールドマップ上に街・拠点場所を表示する */
        if( (app.mnuFlg & 0x00100000) == 0 ) {
            // Two passes draw every marker before any label, so no later marker covers a name. A
            // point is shown only with non-negative x and y, a world equal to now_world, and bit w
            // + 1 set as read by sint_bit_get from scr_hensu at 312.
            for( w = 0 ; w < e ; w++ ) {
                if( world_point_tbl[w][0] < 0 || world_point_tbl[w][1] < 0 ) continue; 
                if( now_world != world_point_tbl[w][4] ) continue;
                if( sint_bit_get( app , app.scr_hensu , 312 , 3 , w + 1 ) == 0 ) continue;

                x  = world_point_tbl[w][0]+base_x+plus;
                y  = world_point_tbl[w][1]+base_y+plus2;

                // Marker index -1 means a name without a marker; otherwise point_col_tb gives the
                // pattern, which is centred on the point.
                if( world_point_tbl[w][2] >= 0 ) {
                    draw_ptn( app , point_col_tb[world_point_tbl[w][2]] , x - (get_ptn_width(app,point_col_tb[world_point_tbl[w][2]])/2), y - (get_ptn_height(app,point_col_tb[world_point_tbl[w][2]])/2) );
                }
            }
            for( w = 0 ; w < e ; w++ ) {
                if( world_point_tbl[w][0] < 0 || world_point_tbl[w][1] < 0 ) continue; 
                if( now_world != world_point_tbl[w][4] ) continue;
                if( sint_bit_get( app , app.scr_hensu , 312 , 3 , w + 1 ) == 0 ) continue;

                x  = world_point_tbl[w][0]+base_x+plus;
                y  = world_point_tbl[w][1]+base_y+plus2;

                // A nonzero column 3 turns the name on, and mini_map_str is indexed by the point
                // number.
                if( world_point_tbl[w][3] != 0 ) {
                    if( japan ) {
                        drawString_sub( app , mini_map_str[w] , x+world_point_str_pos_tbl[w,0],y+world_point_str_pos_tbl[w,1] , 9 );
                    } else {
                        drawString_sub( app , e_mini_map_str[w] , x+world_point_str_pos_tbl[w,0],y+world_point_str_pos_tbl[w,1] , 9 );
                    }
                }
            }
        } else {
            // In the warp list, the scrolling list of destinations from shop_item_list is drawn
            // first, then the map labels at the smaller font.
            dram_area_set( 0 , 330 , 350 , 280 , 300 , 400 , 362 );
            dram_roll_item_draw( app , 0 , 330 , 350 , ref app.menu_idx_start , 0 , 0 );

            setFont(0,16);

            for( w = 0 ; w < app.mnuMax ; w++ ) {
                // Points are scaled to 70% from 200, 48 so they sit on the reduced map; example:
                // table x 100 gives 200 + 70 = 270.
                x    = 200 + world_point_tbl[app.shop_item_list[w]][0]*70 / 100;
                y    = 48 + world_point_tbl[app.shop_item_list[w]][1]*70 / 100;
                col  = 100;
                // The selected destination, matched by point number, flashes with
                // icade_col_par_get unless drag_button_stat_chk(0) is nonzero; all others draw at
                // colour 100.
                if( app.shop_item_list[w] == app.shop_item_list[app.selOpt] ) {
                    if( drag_button_stat_chk( 0 ) == 0 ) {
                        col = icade_col_par_get();
                    }
                }

                // Markers and labels here skip the coordinate, world and bit tests of the full
                // map, so town rows with x and y of -1 still appear.
                draw_ptn_sub2( app , point_col_tb[world_point_tbl[app.shop_item_list[w]][2]] ,
                    x - (get_ptn_width(app,point_col_tb[world_point_tbl[app.shop_item_list[w]][2]])*70 / 100 ) /2,
                    y - (get_ptn_height(app,point_col_tb[world_point_tbl[app.shop_item_list[w]][2]])*70 / 100 ) /2,
                    70 , 70 , 0 , 100 , col  , 0 , 0 , 0 , 0 , 0 , 0 );

                if( world_point_tbl[app.shop_item_list[w]][3] != 0 ) {
                    
                    if( japan ) {
                        drawString_sub( app , mini_map_str[(int)app.shop_item_list[w]] , 
                            x+world_point_str_pos_tbl[app.shop_item_list[w],2]*70/100,
                            y+world_point_str_pos_tbl[app.shop_item_list[w],3]*70/100 , 5 );
                    } else {
                        drawString_sub( app , e_mini_map_str[(int)app.shop_item_list[w]] , 
                            x+world_point_str_pos_tbl[app.shop_item_list[w],2]*70/100,
                            y+world_point_str_pos_tbl[app.shop_item_list[w],3]*70/100 , 5);
                    }
                }
            }
            // The font goes back to 24 for the rest of the screen.
            setFont(0,24);
        }

        if( ( app.mnuFlg & 0x00100000 ) == 0 ) {
            /* ワールドマップ上にフェードフラグに応じてフェニックス・親コウモリを表示 */
            if( app.zukan_jump_flg == 0 && world_flg_ride_map_get( app , 3 ) != 0 && app.scr_flg[37] != 5 ) {
                x = (short)((world_ride_pos_get( app , 2 , 0 ) - 600)*app.map_scale_f+base_x+plus);
                y = (short)((world_ride_pos_get( app , 2 , 1 ) - 600)*app.map_scale_f2+base_y+plus2);
                draw_ptn( app , 351 , x-get_ptn_width(app,351)/2 , y-get_ptn_height(app,351)/2 );
            }

            if( app.zukan_jump_flg == 0 && world_flg_ride_map_get( app , 1 ) != 0 && app.scr_flg[37] != 1 ) {
                x = (short)((world_ride_pos_get( app , 0 , 0 ) - 600)*app.map_scale_f+base_x+plus);
                y = (short)((world_ride_pos_get( app , 0 , 1 ) - 600)*app.map_scale_f2+base_y+plus2);
                draw_ptn( app , 161 , x-get_ptn_width(app,161)/2 , y-get_ptn_height(app,161)/2 );
            }

            /* ワールド位置が指定されている場合は表示を行う */
            if( app.zukan_jump_flg == 0 && app.scr_hensu[251] != -1 && app.scr_hensu[252] != -1 ) {
                x = (short)((app.scr_hensu[251] - 600)*app.map_scale_f+base_x+plus);
                y = (short)((app.scr_hensu[252] - 600)*app.map_scale_f2+base_y+plus2);
                draw_ptn( app , 160 , x-get_ptn_width(app,160)/2 , y-get_ptn_height(app,160)/2 );
            }

            /* 割り込み位置が設定されている場合は色を変えて表示する */
            if( app.zukan_jump_flg == 0 && app.scr_hensu[259] >= 0 && app.scr_hensu[259] < e && now_world == world_point_tbl[app.scr_hensu[259]][4] ) {
                x  = world_point_tbl[app.scr_hensu[259]][0]+base_x+plus;
                y  = world_point_tbl[app.scr_hensu[259]][1]+base_y+plus2;
                w = 162 +(app.sysTim/3)%3;
                draw_ptn( app , w , x - (get_ptn_width(app,w)/2), y - (get_ptn_height(app,w)/2) );
            }
            // A nonzero scr_hensu[33] blinks point 45 the same way, with no world test.
            if( app.zukan_jump_flg == 0 && app.scr_hensu[33] !=  0 )
            {
                x  = world_point_tbl[45][0]+base_x+plus;
                y  = world_point_tbl[45][1]+base_y+plus2;
                w = 162 +(app.sysTim/3)%3;
                draw_ptn( app , w , x - (get_ptn_width(app,w)/2), y - (get_ptn_height(app,w)/2) );
            }
        }

        // While genFlg is nonzero in the warp list, the selected destination's name fills the
        // question, the screen is dimmed with half-alpha black, and the two answers are drawn with
        // selAsk as the cursor.
        if( ( app.mnuFlg & 0x00100000 ) != 0 && app.genFlg != 0 ) {
            string[]		info_str = new string[2];
            if( japan ) {
                info_str[0] = string.Format( menu_sel_str_tbl[16][0], mini_map_str[app.shop_item_list[app.selOpt]] );
                info_str[1] = menu_sel_str_tbl[16][1];
            } else {
                info_str[0] = string.Format( e_menu_sel_str_tbl[16][0], e_mini_map_str[app.shop_item_list[app.selOpt]] );
                info_str[1] = e_menu_sel_str_tbl[16][1];
            }
            fillRectRGB( 0 , 0 , 960 , 640 , 0x7F000000 , 0 , 1 );
            if(japan)
                sel_window_draw( app , 8 , 205 , /* ウィンドウ座標 */
                                info_str , menu_sel_ans_str_tbl[16] , 2 , app.selAsk, 14 , 0 );
            else
                sel_window_draw( app , 8 , 205 , /* ウィンドウ座標 */
                                info_str , e_menu_sel_ans_str_tbl[16] , 2 , app.selAsk, 14 , 0 );
        }

        // The circle's radius is genFlg, which grows by 2 on each call and wraps after 30, so the
        // radius cycles 0, 2, …, 30.
        if( app.zukan_jump_flg != 0 && app.monster_dat_tbl[0][5] != -1 ) {
            /* 生息地の位置に円を表示する */
            x = seisoku_point_tbl[app.monster_dat_tbl[0][5],0]+base_x+plus;
            y = seisoku_point_tbl[app.monster_dat_tbl[0][5],1]+base_y+plus2;
            shared_data.alpha_mode = 0;
            drawCircleHalf( app , (int)app.genFlg , (int)app.genFlg , x , y , 0 , 0xFFFFFF , 0 , 360 );
            app.genFlg += 2;
            if( app.genFlg > 30 ) app.genFlg = 0;
        }
    }

    /* ワールドマップ座標設定 */
    private void set_map_pos( GameLib app , int worp_num )
    {
        // Warp numbers 0 to 2 have no map position and leave scr_hensu[251] and [252] unchanged.
        if( worp_num <= 2 ) return;

        /* ワールドマップ画像座標を設定する */
        app.scr_hensu[251] = (short)(map_pos_tbl[worp_num-3][0] * 60);
        app.scr_hensu[252] = (short)(map_pos_tbl[worp_num-3][1] * 60);
    }

    /* エンカウント初期化 */
    private void encounter_init( GameLib app )
    {
        int  i , e , rnd, lv_par;
        int w;
        app.encounter_init_flg = 0;	// 戦闘羅l生フラグ解除

        // w stays 0, so every X * w / 100 term below adds nothing and the bases are used as
        // written.
        w = 0;
        // enco_chk_flg 1 is cleared; other values are kept.
        if( app.enco_chk_flg == 1 ) {
            app.enco_chk_flg = 0;
        }

        // Three bases: when scr_hensu[299] is 2 or less, 25 and 19 with spread 15, or 50 and 20
        // with spread 21 when scr_flg[37] is 1; higher values take row scr_hensu[299] of
        // encount_hosuu_tbl with spread 19.
        if( app.scr_hensu[299] <= 2 ) {
            if( app.scr_flg[37] != 1 ) {
                i = 25+(25*w/100);
                e = 19+(19*w/100);
                rnd = 15;

                lv_par = monster_lv_chk_sub( app , monster_group_get( app , (app.gchr_x[app.plyIdx]/app.map_cel_size) , (app.gchr_y[app.plyIdx]/app.map_cel_size) ) );
                // A positive result from monster_lv_chk_sub is capped at 10 and turned into -10 to
                // -100, so only the negative branch runs, and i, e and rnd grow by 10% per unit.
                // Example: 3 gives -30, then 30, so i = 25 * 130 / 100 = 32, e = 24 and rnd = 19.
                // A zero or negative result leaves the bases unchanged.
                if( lv_par > 0 ) {
                    if( lv_par > 10 ) lv_par = 10;
                    lv_par = -(lv_par * 10);
                    if( lv_par > 100 ) lv_par = 100;
                    if( lv_par != 9999 ) {
                        if( lv_par > 0 ) {
                            i = (i * (100-lv_par)/100);
                            e = (e * (100-lv_par)/100);
                            rnd = (rnd * (100-lv_par)/100);
                        } else if( lv_par < 0 ) {
                            lv_par *= -1;
                            i = (i * (100+lv_par)/100);
                            e = (e * (100+lv_par)/100);
                            rnd = (rnd * (100+lv_par)/100);
                        }
                        if( rnd == 0 ) {
                            rnd = 1;
                        }
                    }
                }

                // The upper count is i plus srnd % rnd, for example 25 to 39 with i 25 and rnd 15
                // for a non-negative srnd. The chosen count then falls between e and upper - 1.
                // Both values are scaled by cel_move_cnt here and by 8 at the end.
                app.scr_hensu[1092] = (short)(i+srnd( app )%rnd);
                rnd = srnd( app )%(app.scr_hensu[1092]-e)+e;

                app.scr_hensu[1106] = (short)(rnd*cel_move_cnt);
                app.scr_hensu[1092] *= cel_move_cnt;
            } else {
                i = 50+(50*w/100);
                e = 20+(20*w/100);
                rnd = 21;
                lv_par = monster_lv_chk_sub( app , monster_group_get( app , (app.gchr_x[app.plyIdx]/app.map_cel_size) , (app.gchr_y[app.plyIdx]/app.map_cel_size) ) );

                if( lv_par > 0 ) {
                    if( lv_par > 10 ) lv_par = 10;
                    lv_par = -(lv_par * 10);
                    if( lv_par > 100 ) lv_par = 100;
                    if( lv_par != 9999 ) {
                        if( lv_par > 0 ) {
                            i = (i * (100-lv_par)/100);
                            e = (e * (100-lv_par)/100);
                            rnd = (rnd * (100-lv_par)/100);
                        } else if( lv_par < 0 ) {
                            lv_par *= -1;
                            i = (i * (100+lv_par)/100);
                            e = (e * (100+lv_par)/100);
                            rnd = (rnd * (100+lv_par)/100);
                        }
                        if( rnd == 0 ) {
                            rnd = 1;
                        }
                    }
                }

                app.scr_hensu[1092] = (short)(i+srnd( app )%rnd);
                // A zero upper count is raised to 1 in this branch and in the table branch.
                if( app.scr_hensu[1092] == 0 ) {
                    app.scr_hensu[1092] = 1;
                }
                rnd = srnd( app )%(app.scr_hensu[1092]-e)+e;

                app.scr_hensu[1106] = (short)(rnd*cel_move_cnt);
                app.scr_hensu[1092] *= cel_move_cnt;
            }
        }  else {
            // Same derivation as the field branch, with the row's two columns as i and e.
            i = encount_hosuu_tbl[app.scr_hensu[299]][0]+encount_hosuu_tbl[app.scr_hensu[299]][0]*w/100;
            e = encount_hosuu_tbl[app.scr_hensu[299]][1]+encount_hosuu_tbl[app.scr_hensu[299]][1]*w/100;
            rnd = 19;
            lv_par = monster_lv_chk_sub( app , monster_group_get( app , (app.gchr_x[app.plyIdx]/app.map_cel_size) , (app.gchr_y[app.plyIdx]/app.map_cel_size) ) );

            if( lv_par > 0 ) {
                if( lv_par > 10 ) lv_par = 10;
                lv_par = -(lv_par * 10);
                if( lv_par > 100 ) lv_par = 100;
                if( lv_par != 9999 ) {
                    if( lv_par > 0 ) {
                        i = (i * (100-lv_par)/100);
                        e = (e * (100-lv_par)/100);
                        rnd = (rnd * (100-lv_par)/100);
                    } else if( lv_par < 0 ) {
                        lv_par *= -1;
                        i = (i * (100+lv_par)/100);
                        e = (e * (100+lv_par)/100);
                        rnd = (rnd * (100+lv_par)/100);
                    }
                    if( rnd == 0 ) {
                        rnd = 1;
                    }
                }
            }

            app.scr_hensu[1092] = (short)(i+srnd( app )%rnd);
            if( app.scr_hensu[1092] == 0 ) {
                app.scr_hensu[1092] = 1;
            }
            rnd = srnd( app )%(app.scr_hensu[1092]-e)+e;

            app.scr_hensu[1106] = (short)(rnd*cel_move_cnt);
            app.scr_hensu[1092] *= cel_move_cnt;
        }

        // Both counts are scaled by 8 last, and scr_hensu[310] is cleared.
        app.scr_hensu[1106] *= 8;
        app.scr_hensu[1092] *= 8;
        app.scr_hensu[310] = 0;
    }
}
