/*
 * Battle helpers for one character slot each, used during skill and attack resolution. They clear
 * reflection-related flag bits, queue reflected or counter damage against the acting character,
 * and read effect positions as Unity vectors. They also work out how many times a skill hits,
 * scale and roll status-ailment chances, and choose a drop-item effect id. Most take a GameLib
 * holding per-slot battle arrays; slots at or above btl_ply_max are enemies, and enemy data is
 * indexed by idx minus btl_ply_max.
 */
using UnityEngine;

using UnityEngine.UI;

public partial class gameSystem
{


    /// <summary>
    /// Clears the three flag-word masks tied to reflection for slot idx; other bits are left
    /// unchanged.
    /// </summary>
    void ref_ere_del( GameLib app, int idx )
    {
        app.btl_chr_flg[idx]  &= ~0x20006000;
        app.btl_chr_flg2[idx] &= ~0x00004000;
        app.btl_chr_flg3[idx] &= ~0x00C00000;
    }


    /// <summary>
    /// Runs at most once while dam_ref_flg is false. Both blocks can fire in the same call because
    /// the flag is only tested on entry.
    /// </summary>
    void ref_dam_set( GameLib app, int idx )
    {
        if( app.dam_ref_flg == false ){
            if( skill_data_tbl[app.skillIdxSta][9] == 82 ){
                // Damage is 1/50 of the acting character's max HP. For example, 2000 max HP gives
                // 40. Above 950 it becomes 950 plus a random offset of srnd%100-50, and a result
                // of 0 or less is raised to 1.
                int t = app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] / 50;
                if( t > 950 ){
                    t = 950 + ( srnd(app) % 100 - 50 );
                } else if( t <= 0 ){
                    t = 1;
                }
                // Enemy actors get the value negated with mode 8. Party actors may have it
                // replaced by an equipment percentage of max HP, for example 10% of 2000 = 200,
                // and get a positive value with mode 0.
                if( app.btl_act_que_tbl[0] >= app.btl_ply_max ){
                    dam_draw_req_sub( app, app.btl_act_que_tbl[0], t*(-1), 3, 8 );
                } else {
                    int ref_p = soubi_kouka_chk( app, app.btl_act_que_tbl[0], 98 );
                    if( ref_p != 0 ){
                        t = app.btl_chr_hp_max[(int)app.btl_act_que_tbl[0]] * ref_p / 100;
                    }
                    dam_draw_req_sub( app, app.btl_act_que_tbl[0], t, 3, 0 );
                }
                app.dam_ref_flg = true;
            }
            if( app.ref_dam_pt != 0 ){
                // Stored counter damage is negated before damage_counter_stop and negated back
                // afterwards. It is then drawn against the actor and cleared to 0.
                app.ref_dam_pt = damage_counter_stop( app, app.ref_dam_pt*(-1), 0 ) * (-1);
                dam_draw_req_sub( app, app.btl_act_que_tbl[0], app.ref_dam_pt, 3, 8 );
                app.dam_ref_flg = true;
                app.ref_dam_pt = 0;
            }
        }
    }


    Vector3 tag_pos_vec_get( GameLib app, int idx )
    {
        // efe_pos_set overwrites the shared efe_pos. The old values are saved here and restored
        // after reading, so callers' efe_pos stays intact.
        int[] tmp = new int[3];
        tmp[0] = app.efe_pos[0];
        tmp[1] = app.efe_pos[1];
        tmp[2] = app.efe_pos[2];

        efe_pos_set( app, idx, 0 );
        // Positions are stored in hundredths, so 250 becomes 2.5f.
        Vector3 ret_vec =
            new Vector3( (float)app.efe_pos[0]/100.0f,
                         (float)app.efe_pos[1]/100.0f,
                         (float)app.efe_pos[2]/100.0f );

        app.efe_pos[0] = tmp[0];
        app.efe_pos[1] = tmp[1];
        app.efe_pos[2] = tmp[2];
        return( ret_vec );
    }


    int skl_atk_num_get( GameLib app, int skl_no, int hp, int sp, int mode, int chr_idx )
    {
        // The base hit count comes from column 11.
        int atk = skill_data_tbl[skl_no][11];

        if( skill_data_tbl[skl_no][8] == KEY_ALL_WORK_IDX
         || skill_data_tbl[skl_no][9] == KEY_ALL_WORK_IDX
         || skill_data_tbl[skl_no][8] == 114 ){
            // The random range is base plus 0..DN, or 3+srnd%3 when DN is 99. Mode 0 rolls, mode 1
            // takes the low value (base, or 3), and any other mode takes the high value (base+DN,
            // or 5).
            if( mode == 0 ){
                if( skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99 ){
                    atk = 3 + srnd(app)%3;
                } else {
                    atk = atk + srnd(app)%(skill_data_tbl[skl_no][KEY_DIR_SC_DN]+1);
                }
            } else if( mode == 1 ) {
                if( skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99 ){
                    atk = 3;
                } else {
                    atk = atk + 0;
                }
            } else {
                if( skill_data_tbl[skl_no][KEY_DIR_SC_DN] == 99 ){
                    atk = 5;
                } else {
                    atk = atk + skill_data_tbl[skl_no][KEY_DIR_SC_DN];
                }
            }
            if( skill_data_tbl[skl_no][8] == 114 ){
                // Adds half of a script variable chosen through the character's area, then caps
                // the result at the UP column.
                atk = atk + app.scr_hensu[738+app.scr_hensu[1050+app.btl_chr_area[chr_idx]]]/2;
                if( atk > skill_data_tbl[skl_no][KEY_DIR_SC_UP] ){
                    atk = skill_data_tbl[skl_no][KEY_DIR_SC_UP];
                }
            }
            if( skill_data_tbl[skl_no][9] == 260 && app.btl_chr_area[chr_idx] < 3 && app.scr_hensu[1050+app.btl_chr_area[chr_idx]+3] == 6 ){
                atk = atk + skill_data_tbl[skl_no][KEY_DIR_SC_UP];
            }
        }
        else if( skill_data_tbl[skl_no][8] == 172 ){                                      // ＨＰの一の位
            if( skill_data_tbl[skl_no][11] == 0 ){
                atk = hp % 10;
            } else

            if( skill_data_tbl[skl_no][11] == 1 ){
                atk = hp % 100/10;
            } else

            if( skill_data_tbl[skl_no][11] == 2 ){
                atk = hp % 100/10 *10;
            } else

            if( skill_data_tbl[skl_no][11] == 3 ){
                atk = hp % 100/10 *20;
            } else

            if( skill_data_tbl[skl_no][11] == 4 ){
                atk = hp % 100/10 + skill_data_tbl[skl_no][KEY_DIR_SC_DN];
            } else

            if( skill_data_tbl[skl_no][11] == 5 ){
                atk = hp % 100/10;
            } else

            if( skill_data_tbl[skl_no][11] == 6 ){
                atk = hp % 10 * 2;
            } else

            if( skill_data_tbl[skl_no][11] == 7 ){
                atk = hp % 100/10 * 6;
            } else

            if( skill_data_tbl[skl_no][11] == 8 ){
                atk = hp % 1000/100 * 10;
            }
            else {
                atk = hp % 1000/100 * 2;
            }
            if( atk <= 0 ){
                atk = 1;
            }
        } else
        if( skill_data_tbl[skl_no][8] == 188 ){
            // Tens digit of sp; for example, sp 57 gives 5.
            atk = sp % 100/10;
        }
        // Only exactly 0 is raised to 1 here; a negative count from the first branch passes
        // through.
        if( atk == 0 ){
            atk = 1;
        }

        return( atk );
    }


    int btl_status_rnd_get( GameLib app, int idx, int status_idx, int rnd )
    {
        if( idx >= app.btl_ply_max ){
            // Enemy chances are capped at 10 unless escape is flagged or the rate is 200. Some
            // monster flags and enemy numbers force 0.
            if( app.btl_esc_flg == false && rnd != 200 && rnd > 10 ){
                rnd = 10;
            }
            if( (app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0 && app.btl_emy_no[idx-app.btl_ply_max] != KEY_DIR_15 ){
                if( app.btl_emy_no[idx-app.btl_ply_max] < 220 || app.btl_emy_no[idx-app.btl_ply_max] >= 226 ){
                    rnd = 0;
                }
            }
            if( app.btl_emy_no[idx-app.btl_ply_max] == 999 || app.btl_emy_no[idx-app.btl_ply_max] == 999
             || app.btl_emy_no[idx-app.btl_ply_max] == 999 || app.btl_emy_no[idx-app.btl_ply_max] == 999 ){
                rnd = 0;
            }
        } else {
            // Party members lose the equipment percentage from effect 70, then another
            // ailment-specific percentage. For example, 50 with 20% gives 40.
            rnd = rnd - rnd * soubi_kouka_chk_sub( app, idx, 70, 1 ) / 100;
            if( status_idx == 9 || status_idx == 11 ){                                          /* 呪 麻 */
                rnd = rnd - rnd * ( soubi_kouka_chk_sub( app, idx, KEY_DIR_ANA_ALL3, 1 ) + soubi_kouka_chk_sub( app, idx, 148, 1 ) ) / 100;
            } else
            if( status_idx == 10 || status_idx == 12 ){                                     /* 目 眠 */
                rnd = rnd - rnd * ( soubi_kouka_chk_sub( app, idx, 147, 1 ) + soubi_kouka_chk_sub( app, idx, 148, 1 ) ) / 100;
            } else
            if( status_idx == 13 ){                                                        /* 毒 */
                rnd = rnd - rnd * ( soubi_kouka_chk_sub( app, idx, 57, 1 ) + soubi_kouka_chk_sub( app, idx, 148, 1 ) ) / 100;
            }
        }
        // The attacker's effect raises the rate after the enemy cap, so a capped 10 with 50%
        // becomes 15.
        int ef = soubi_kouka_chk_sub( app, app.btl_act_que_tbl[0], KEY_DIR_MOVE, 2 );
        if( ef != 0 ){
            rnd = rnd + rnd * ef / 100;
        }
        // Immunity checks come last so they override every earlier adjustment.
        if( soubi_kouka_chk_sub( app, idx, 60, 1 ) != 0 ){
            rnd = 0;
        }
        if( (app.btl_chr_flg3[idx] & 0x00000001) != 0 ){
            rnd = 0;
        }
        return( rnd );
    }


    void btl_status_set( GameLib app, int idx, int status_idx, int rnd )
    {
        /* 各状態異常率に倍率をかける処理 */
        rnd = btl_status_rnd_get( app, idx, status_idx, rnd );

        // Only when the roll is below the adjusted rate is bit status_idx set on the target and
        // attack_hit_flg marked; a rate of 0 never passes.
        if( srnd(app) % 100 < rnd ){
            btl_stat_flg_set( app, idx, 1<<status_idx, 0 );
            app.attack_hit_flg = true;
        }
    }

    int drop_item_efe_no_get( GameLib app, int item_no, int rare )
    {
        /* 未アイテム 赤青紫  エフェクト */
        int[] tbl = {                /*  未確定  未識別  識別後 */
            18,     400,       403,    /* コモン  */
            19,     401,       404,    /* アン    */
            20,     402,       405     /* レア    */
        };
        // Column 0 covers item numbers outside 100..338, column 1 covers 100..249, and column 2
        // covers 250..338.
        int idx = 0;
        if( item_no >= 100 && item_no < 250 ){
            idx = 1;
        } else
        if( item_no >= 250 && item_no < 339 ){
            idx = 2;
        }

        // rare selects the row and must be 0..2. For example, rare 2 with item 120 reads index 7,
        // giving 402.
        return( tbl[(3*rare)+idx] );
    }
}
