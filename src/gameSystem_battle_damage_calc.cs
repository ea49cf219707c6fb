/*
 * Battle rules for a turn-based fight, kept in parallel per-character arrays on GameLib, with
 * players at indices 0 to btl_ply_max-1 and enemies after them. btl_chr_clear and jskill_chk
 * prepare a character's flags, stats and counters. btl_que_tbl_set builds the acting order by
 * agility through que_tbl_fset, and target_reset swaps a dead or flagged target for another on the
 * same side. atk_hit_chk rolls miss and critical and may start chain attacks through renkei_set,
 * which calls atk_hit_chk back with mode 2. btl_damage_get turns those stored flags, the current
 * skill row skill_data_tbl[app.skillIdxSta] and the positions into a number, using zoku_hosei_chk
 * for elements. Results pass between these calls mostly through shared fields such as other_flg,
 * attack_hit_flg and atk_critical_flg rather than through return values.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// Resets one character's per-battle state. The masks keep the flg2 bits in 0x0d400400 and only
    /// bit 16 of flg3. Other flags, status bits and temporary bonuses go to zero, and the core
    /// stats return to their _keep copies. The alpha target is set to 100 and the current alpha to
    /// 1.
    /// </summary>
    private void btl_chr_clear(GameLib app, int idx)
    {
        app.btl_chr_flg[idx] = 0;
        app.btl_chr_flg2[idx] &= 0x0d400400;
        app.btl_chr_flg3[idx] &= (1 << 16);
        app.btl_chr_stat[idx] = 0;
        app.btl_chr_add_str[idx] = 0;
        app.btl_chr_add_def[idx] = 0;
        app.btl_chr_add_agl[idx] = 0;
        app.btl_chr_add_mnd[idx] = 0;
        app.btl_chr_add_mdef[idx] = 0;
        app.btl_chr_add_str2[idx] = 0;
        app.btl_chr_add_def2[idx] = 0;
        app.btl_chr_add_agl2[idx] = 0;
        app.btl_chr_add_mnd2[idx] = 0;
        app.btl_chr_add_mdef2[idx] = 0;
        app.btl_chr_atk2[idx] = 0;
        app.btl_chr_mnd2[idx] = 0;
        app.btl_chr_mdef2[idx] = 0;
        app.btl_chr_alpha[idx] = 100;
        app.btl_chr_alpha_now[idx] = 1;
        app.btl_chr_str[idx] = app.btl_chr_str_keep[idx];
        app.btl_chr_def[idx] = app.btl_chr_def_keep[idx];
        app.btl_chr_mnd[idx] = app.btl_chr_mnd_keep[idx];
        app.btl_chr_mdef[idx] = app.btl_chr_mdef_keep[idx];
        app.btl_chr_agl[idx] = app.btl_chr_agl_keep[idx];

        app.kp_add_fuyuu_ofs_y[idx] = 0;
        app.kp_add_mini_ofs_x[idx] = 0;
        app.btl_up_damage[idx] = 0;

        // Clears every status counter slot from 0 to KEY_DIR_24-1.
        for (int ii = 0; ii < KEY_DIR_24; ii++)
        {
            stat_counter_set(app, idx, ii, 0, 0);
        }
    }

    /// <summary>
    /// Applies start-of-battle traits to one character. jskl_set_flg is raised for the whole body
    /// and lowered at the end, so the functions called here can see it.
    /// </summary>
    private void jskill_chk(GameLib app, int idx)
    {
        app.jskl_set_flg = true;

        if (idx < app.btl_ply_max)
        {
            int dir = app.scr_hensu[1050 + app.btl_chr_area[idx]];
            // When fly_down_chk returns 0, the player starts airborne with the same three marks
            // the flying-monster branch sets: flg2 value 4, status 0x4000 and counter KEY_DIR_17.
            // The counter here is 5 instead of 99.
            if (fly_down_chk(app, idx) == 0)
            {
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 0x4000;
                stat_counter_set(app, idx, KEY_DIR_17, 5, 5);
            }
            if (soubi_kouka_chk_sub(app, idx, 84, 1) != 0)
            {
                // For non-negative srnd results the count is 3, 4 or 5.
                dcount_dat_set(app, idx, 3 + (srnd(app) % 3), 0, 1);
            }

            if (app.scr_flg[142] != 0)
            {
                // Two script variables are combined into one number. For example, 2 and 1 give 7
                // and set a count of 7, while 2 and 2 give 8 and set 5.
                if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 7)
                {
                    dcount_dat_set(app, idx, 7, 0, 1);
                }
                else if (app.scr_hensu[KEY_DIR_4] * 3 + app.scr_hensu[KEY_DIR_5] == 8)
                {
                    dcount_dat_set(app, idx, 5, 0, 1);
                }
            }
        }
        else
        {
            // Enemy traits come from the monster's row (idx - btl_ply_max), column KEY_DIR_7. Each
            // bit is tested on its own, so several traits can apply together.
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_2) != 0)
            {//火炎耐性
                app.btl_chr_flg2[idx] |= 1 << 18;
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 4096) != 0)
            {//飛行能力
                app.btl_chr_flg2[idx] |= 4;
                app.btl_chr_stat[idx] |= 0x4000;
                stat_counter_set(app, idx, KEY_DIR_17, 99, 99);
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & KEY_DIR_18) != 0)
            {//マルチターゲット
                app.btl_chr_flg[idx] |= 1 << 13;
                stat_counter_set(app, idx, 7, 99, 99);//敵の硬直カウンタを増やしておく
            }
            if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & USER_KEY_BUTTON_MAX) != 0)
            {
                // Like the multi-target trait, this one also raises counter 7 to 99.
                app.btl_chr_flg[idx] |= 1 << 29;
                stat_counter_set(app, idx, 7, 99, 99);
            }
        }

        app.jskl_set_flg = false;

    }

    /// <summary>
    /// Returns the damage of use_idx's current skill on target_idx. On the evade paths it returns
    /// instead 0 for a miss and 1 for a hit. mode 0 weighs strength against defence, and other
    /// values weigh mind against magic defence. Special skill kinds return early. The rest goes
    /// through the base formula, position cuts, element, critical or ±10% spread, guard and
    /// damage_counter_stop, in that order.
    /// </summary>
    private int btl_damage_get(GameLib app, int use_idx, int target_idx, int mode)
    {
        int def, mdef;
        int damage = 0;
        int para1 = 0;
        int hosei = 0;
        int tukai_idx;

        // Effective stats are the base value plus the second, buff array.
        def = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx];
        int mnd = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx];
        mdef = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx];
        para1 = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx];

        //タッグの場合には防御と魔防の平均をとる
        if ((app.btl_chr_area[target_idx] < 3)
            && (app.scr_hensu[1050 + app.btl_chr_area[target_idx] + 3] != -1))
        {
            // A front character in an area below 3 shares the fight with the one in area + 3 when
            // that slot is not -1. The target's defences become the pair's average, so def 80 with
            // a partner at 60 gives 70.
            tukai_idx = btl_area_chr_get(app, app.btl_chr_area[target_idx] + 3);

            def = (def + app.btl_chr_def[tukai_idx] + app.btl_chr_def2[tukai_idx]) / 2;
            mdef = (mdef + app.btl_chr_mdef[tukai_idx] + app.btl_chr_mdef2[tukai_idx]) / 2;
        }
        if (app.btl_chr_area[use_idx] < 3)
        {
            // Only skills numbered 114 to 146 or 48 to 71 also average the attacker's mind and
            // strength with its partner's.
            if (((app.skillIdxSta >= 114) && (app.skillIdxSta < 147))
                || ((app.skillIdxSta >= 48) && (app.skillIdxSta < 72)))
            {
                if (app.scr_hensu[1050 + app.btl_chr_area[use_idx] + 3] != -1)
                {
                    tukai_idx = btl_area_chr_get(app, app.btl_chr_area[use_idx] + 3);

                    mnd = (mnd + app.btl_chr_mnd[tukai_idx] + app.btl_chr_mnd2[tukai_idx]) / 2;
                    para1 = (para1 + app.btl_chr_str[tukai_idx] + app.btl_chr_atk2[tukai_idx]) / 2;
                }
            }
        }
        //ムービー中での魔法発動かつパッシブじゃなかったら武術計算に変える
        if ((app.btl_com_dat == 9) || (app.btl_com_dat == 2))
        {
            // Movie-cast or command-2 skills numbered 112 and up override the caller's mode. They
            // count as physical unless column 9 is 118, the KEY_DIR_SC_UP column is -9, or
            // btl_com_dat is 2; any of these makes them magical.
            if (app.skillIdxSta >= 112)
            {
                mode = 0;
                if ((skill_data_tbl[app.skillIdxSta][9] == 118) ||
                    (skill_data_tbl[app.skillIdxSta][KEY_DIR_SC_UP] == -9) ||
                    (app.btl_com_dat == 2))
                {
                    mode = 1;
                }
            }
        }
        //*		回避判定(mode == 0)
        if (mode == 0)
        {
            //回避不可能ターンで無かったら
            if (app.btl_chr_def[target_idx] <= -1)
            {
                // This test reads base btl_chr_def, not the summed def. A nonzero result from the
                // KEY_DIR_SHARP equipment check is returned as the outcome itself.
                if (app.btl_com_dat == 1)
                {
                    damage = soubi_kouka_chk(app, use_idx, KEY_DIR_SHARP);
                    if (damage != 0)
                    {
                        return damage;
                    }
                }
                //トークスキル
                if (skill_data_tbl[app.skillIdxSta][8] == 79)
                {
                    // Talk skills return column 7 of the skill row unchanged.
                    damage = skill_data_tbl[app.skillIdxSta][7];
                    return damage;
                }
                //条件により回避判定
                if (((app.other_flg & (1 << 8)) == 0)
                    && (app.renkei_atk_clr_flg[use_idx] == false)
                    && (app.nor_atk_cri_flg[target_idx] == false)
                    && (app.atk_critical_flg == false)
                    && (soubi_kouka_chk(app, use_idx, 112) == 0))
                {
                    // Without a critical or equipment effect 112, the roll evades 70% of the time.
                    // An evade clears attack_hit_flg and returns 0; otherwise the method returns
                    // 1. Effect 67 on command 1 turns the return back to 1 but leaves
                    // attack_hit_flg as the roll set it.
                    hosei = 1;
                    if ((srnd(app) % (100)) < 70)
                    {
                        app.attack_hit_flg = false;
                        hosei = 0;
                    }
                    if (app.btl_com_dat == 1)
                    {
                        if (soubi_kouka_chk(app, use_idx, 67) != 0)
                        {
                            hosei = 1;
                        }
                    }
                    return hosei;
                }
                else
                {//回避不可能の場合
                    // A critical or effect 112 cuts through evasion, and the formula below then
                    // runs with def fixed at 100.
                    def = 100;
                }
            }
        }
        else
        {
            //問答無用ターンだったら
            if ((app.btl_chr_def[target_idx] == -1)
                && (soubi_kouka_chk(app, use_idx, 112) == 0)
                && (app.atk_critical_flg == false))
            {
                // On the magic path only a def of exactly -1 triggers the same 70% evade roll, and
                // critical hits skip it.
                hosei = 1;
                if ((srnd(app) % (100)) < 70)
                {
                    app.attack_hit_flg = false;
                    hosei = 0;
                }
                return hosei;
            }
        }
        //半減判定
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_24)
        {
            if ((app.btl_esc_flg == true) || (target_idx < app.btl_ply_max))
            {
                // Column 11 is a percent of the target's current HP, applied when btl_esc_flg is
                // set or the target is a player. For example, 500 HP at 50 gives 250; that passes
                // through damage_counter_stop and is halved again for a guarding player.
                para1 = skill_data_tbl[app.skillIdxSta][11];
                int cri = app.btl_chr_hp_write[target_idx];
                damage = cri * para1 / 100;
                damage = damage_counter_stop(app, damage, 0);
                if (((app.btl_chr_flg[target_idx] & 1) != 0) && (target_idx < app.btl_ply_max))
                {
                    damage /= 2;
                }
                return damage;
            }
        }
        //攻撃した相手を現在のHPにするスキル
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ANA_ALL2)
        {
            // Returns the attacker's own current HP as the damage.
            return app.btl_chr_hp_write[use_idx];
        }
        //固定値スキル
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_30)
        {
            app.dam_limit_flg = true;//ダメージ制限を外す
            // Both fixed values return before every correction below. Which one comes back depends
            // only on column 11.
            if (skill_data_tbl[app.skillIdxSta][11] == 0)//HP固定値ダメージ
            {
                return 9999;
            }
            else//HP割合ダメージ
            {
                return 99999;
            }
        }
        //急所発動？
        if (skill_data_tbl[app.skillIdxSta][8] == 70)
        {
            // Column 11 is the chance in percent. On success the damage is current HP minus 1,
            // leaving the target at 1 HP, and all later corrections are skipped.
            if (((srnd(app) % 100) < skill_data_tbl[app.skillIdxSta][11])
                && ((app.btl_esc_flg == true) || (target_idx < app.btl_ply_max)))
            {
                app.dam_limit_flg = true;//ダメージ制限を外す
                app.hinshi_hit_flg = true;
                damage = app.btl_chr_hp_write[target_idx] - 1;
                if (japan)
                {
                    btl_msg_log_set(app, "急所に当たった！！", string.Empty, 60);
                }
                else
                {
                    btl_msg_log_set(app, "Critical!", string.Empty, 60);
                }
                return damage;
            }
        }
        app.dam_limit_flg = true;//ダメージ制限を外す
        if (mode != 0)
        {
            // Squared stat over defence, in integers: mind 60 against magic defence 40 gives 3600
            // / 40 = 90, which add_para_hosei_dam_get then adjusts.
            damage = mnd * mnd / mdef;
            damage = add_para_hosei_dam_get(app, use_idx, target_idx, damage, mode);
        }
        else
        {
            // For example, strength 100 against defence 50 gives 10000 / 50 = 200.
            damage = para1 * para1 / def;
            damage = add_para_hosei_dam_get(app, use_idx, target_idx, damage, mode);
            //戦闘配置によるペナルティ
            if (use_idx < app.btl_ply_max)
            {
                tukai_idx = app.scr_hensu[1050 + app.btl_chr_area[use_idx]];
                // Position 1 costs a quarter and position 2 a third, applied first for the
                // attacker and then for the target. For example, 200 with the attacker at 1 and
                // the target at 2 becomes 150, then 100.
                if (app.btl_chr_pos[use_idx] == 1)
                {
                    damage -= damage / 4; //従来のペナルティ
                }
                else if (app.btl_chr_pos[use_idx] == 2)
                {
                    damage -= damage / 3; //従来のペナルティ
                }
                //相手が攻撃オーバー、防衛オーバーならプレイヤー攻撃時も補正
                if (app.btl_chr_pos[target_idx] == 2)
                {
                    damage -= damage / 3; //従来のペナルティ
                }
                else if (app.btl_chr_pos[target_idx] == 1)
                {
                    damage -= damage / 4; //従来のペナルティ
                }
                if (target_idx < app.btl_ply_max)
                {
                    // A player hitting another player deals only a further quarter of the result.
                    damage /= 4;
                }
            }
            else
            {
                //相手が攻撃オーバー、防衛オーバーなら敵攻撃時も補正
                if (app.btl_chr_pos[use_idx] == 2)
                {
                    // Enemy attackers get the same quarter and third cuts for their own position
                    // and for the target's.
                    damage -= damage / 3; //新規ペナルティ
                }
                else if (app.btl_chr_pos[use_idx] == 1)
                {
                    damage -= damage / 4; //新規ペナルティ
                }
                if (app.btl_chr_pos[target_idx] == 2)
                {
                    damage -= damage / 3; //新規ペナルティ
                }
                else if (app.btl_chr_pos[target_idx] == 1)
                {
                    damage -= damage / 4; //新規ペナルティ
                }
            }
        }
        //属性補正（通常攻撃とムービーダメージは攻撃属性で）
        if ((app.btl_com_dat == 9) || (app.btl_com_dat == 2) || (mode != 0))
        {
            // The element defaults to skill column 1. Skill kind 271 takes a bit from
            // otomon_para_get instead. Enemy skills 147 to 185 take the monster's own element n as
            // the bit 1 << (n - 1), but only when that element is nonzero.
            int zoku = skill_data_tbl[app.skillIdxSta][1];
            if (skill_data_tbl[app.skillIdxSta][8] == 271)//オトモン
            {
                zoku = 1 << otomon_para_get(app, app.scr_hensu[249], 0);
            }
            else if ((use_idx >= app.btl_ply_max) && (app.skillIdxSta >= 147) && (app.skillIdxSta < 186))
            {
                if (app.btl_mst_zoku[use_idx - app.btl_ply_max] != 0)
                {
                    zoku = 1 << (app.btl_mst_zoku[use_idx - app.btl_ply_max] - 1);
                }
            }

            damage = zoku_hosei_chk(app, use_idx, target_idx, damage, zoku);
        }

        //急所補正
        if (((app.other_flg & (1 << 8)) != 0)
            || (app.renkei_atk_clr_flg[use_idx] == true)
            || (app.nor_atk_cri_flg[target_idx] == true)
            || (app.atk_critical_flg == true))
        {
            // A critical multiplies by 1.5 and then spreads by ±10%. For example, 100 becomes 150;
            // srnd % 31 minus 15 then adds -15 to +15 for non-negative rolls, giving 135 to 165.
            // The hit-effect request is skipped for skills whose column 3 or column 2 holds any of
            // the listed values.
            damage += damage / 2;
            hosei = (srnd(app) % ((((damage / 10) * 2) + 1)));
            hosei -= (damage / 10);
            damage += hosei;
            if ((skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_SC_DN)
                && (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_1)
                && (skill_data_tbl[app.skillIdxSta][3] != 11)
                && (skill_data_tbl[app.skillIdxSta][3] != 8)
                && (skill_data_tbl[app.skillIdxSta][3] != 6)
                && (skill_data_tbl[app.skillIdxSta][2] != 2)
                && (skill_data_tbl[app.skillIdxSta][2] != 1))
            {	//地形攻撃、含め体術、二刀は無しの方向で？
                dam_draw_req(app, target_idx, 0, 3, 8, 0);
            }
        }
        else
        {
            //-10%から10%で増減を入れておく
            hosei = (srnd(app) % ((((damage / 10) * 2) + 1)));
            // This is the same spread without the bonus, so 100 ends between 90 and 110. Below 10
            // damage the modulus is 1 and there is no spread.
            hosei -= (damage / 10);
            damage += hosei;
        }

        //防御フラグチェック部分
        if (((app.btl_chr_flg[target_idx] & 1) != 0) && (target_idx < app.btl_ply_max))
        {
            // A guarding player takes half when btl_flg_chk returns 1 and a quarter otherwise, so
            // 120 becomes 60 or 30.
            if (btl_flg_chk(app, target_idx, 1, 0) == 1)
            {
                damage >>= 1;
            }
            else
            {
                damage >>= 2;
            }
        }
        // This result of damage_counter_stop is what the caller receives.
        damage = damage_counter_stop(app, damage, 0);	//ダメージカウンタは完全停止

        return damage;
    }

    /// <summary>
    /// Raises damage by a quarter when the attack element plays against an enemy target's element.
    /// Only enemy targets with a nonzero btl_mst_zoku are checked, and zoku must equal exactly 1 or
    /// 2. Attack 1 on element 2, or attack 2 on element 1, turns 80 into 100. Any other pair,
    /// including combined bits, leaves damage unchanged.
    /// </summary>
    private int zoku_hosei_chk(GameLib app, int use_idx, int target_idx, int damage, int zoku)
    {
        int ii, max;
        int[,] zoku_chk_tbl = new int[,]{
        {1,2,1,2},
        {2,1,2,1}
        };

        if ((zoku != 0) && (target_idx >= app.btl_ply_max) && (app.btl_mst_zoku[target_idx - app.btl_ply_max] != 0))
        {
            for (max = 2, ii = 0; ii < max; ii++)
            {
                if ((zoku == zoku_chk_tbl[ii, 0]) && (app.btl_mst_zoku[target_idx - app.btl_ply_max] == zoku_chk_tbl[ii, 1]))
                {
                    damage += damage / 4;
                }
            }
        }
        return damage;
    }

    /// <summary>
    /// Starts chain attacks on enemy tag. Each idle player who passes the checks joins with a 50%
    /// chance, or always with equipment effect 108. Returns how many joined. other_flg and
    /// atk_btl_wait are saved on entry and restored on exit, and atk_btl_wait is 10 for the timings
    /// in between.
    /// </summary>
    private int renkei_set(GameLib app, int tag)
    {
        int i;
        int renkei_flg = 0;
        int renkei_wait = 1;
        short other_keep = app.other_flg;
        SByte wait_keep = app.atk_btl_wait;
        int render_sontai = 6;

        app.atk_btl_wait = 10;

        for (i = 0; i < app.btl_ply_max; i++)
        {
            // The flg2 bit 19 tested here is the mark set below when a player joins.
            if ((act_chr_chk(app, i) == 0) // アクション終わってる
                && (btl_chr_hp_get(app, i) > 0) //生きてる
                && (btl_stat_chk(app, i, (1 << 13) | (1 << 10)) == 0)	//トータルガード, シビレていないかどうか
                && (soubi_kouka_chk(app, i, 79) != 0)
                && (btl_flg_chk(app, i, 0x42000000, 2) == 0) // 戦闘時間待ち
                && ((app.btl_chr_flg2[i] & (1 << 19)) == 0)
                && (tag != i)	//ターゲットの対象ではない
                && (btl_vector_flg_chk(app, i) == 0) //移動中ではない
                && ((app.btl_chr_flg[i] & 17432580) == 0) //元がガード、防御、回避だったら　ダウン中もだめ
                )
            {
                if ((srnd(app) % 100 < 50) || (soubi_kouka_chk(app, i, 108) != 0))
                {
                    app.btl_chr_flg2[i] |= 1 << 19;
                    app.other_flg &= ~(1 << 8);
                    // Mode 2 keeps atk_hit_chk from starting another chain, since it calls this
                    // method only with mode 0. Each joiner's hit and its critical (other_flg bit
                    // 8) are stored per index. renkei_atk_clr_flg then makes btl_damage_get treat
                    // that hit as critical.
                    atk_hit_chk(app, i, tag, 2);
                    app.renkei_atk_hit_flg[i] = app.attack_hit_flg;
                    app.renkei_atk_clr_flg[i] = false;
                    if ((app.other_flg & (1 << 8)) != 0)
                    {
                        app.renkei_atk_clr_flg[i] = true;
                    }
                    app.renkei_atk_chr_idx[i] = (SByte)tag;

                    if ((app.attack_hit_flg == true)
                        && (app.btl_auto_flg_chg_chk_flg == false)
                        && (app.sys_save[KEY_DIR_8] >= 1)
                        && (app.btl_auto_flg == false))
                    {
                        // Characters whose area slot holds 1 or 2 skip the lunge and zoom but
                        // still play the animations.
                        if ((app.scr_hensu[1050 + app.btl_chr_area[i]] != 1)
                           && (app.scr_hensu[1050 + app.btl_chr_area[i]] != 2))
                        {
                            UnityEngine.Vector3 tmp_ofs;
                            UnityEngine.Vector3 tmp_ofs2;
                            // The target model is cobj_data_obj[9 + enemy index]. For small
                            // monsters (type 2) the aim point is lowered by efe_pos[1] / 100.
                            tmp_ofs = GSYS.cobj_data_obj[9 + tag - app.btl_ply_max].transform.position;
                            if (app.monster_dat_tbl[tag - app.btl_ply_max][1] == 2)//小型
                            {
                                efe_pos_set(app, tag, 1);
                                efe_pos_hosei_chk(app, tag, -1);
                                tmp_ofs.y -= app.efe_pos[1] / 100F;
                            }
                            tmp_ofs2 = GSYS.cobj_data_obj[(int)app.scr_hensu[1050 + app.btl_chr_area[i]]].transform.position;
                            // Each joiner stands further along z and is staggered. renkei_wait 1
                            // shifts x by -0.5; 2 shifts x by -0.25 and y by -0.2; 3 shifts x by
                            // -0.75 and y by -0.2.
                            tmp_ofs.z += 10.0F * (renkei_wait + 1);
                            // Width is multiplied and divided as integers before the float
                            // division. Width 200 gives 210 / 100 = 2, then 2 / 200F = 0.01, so x
                            // moves back by 1.01. The clamp at -5.5 comes before the stagger,
                            // which can push past it.
                            tmp_ofs.x -= 1 + app.btl_chr_width[tag] * 105 / 100 / 200F;// 少し離す
                            if (tmp_ofs.x < -5.5F)
                            {
                                tmp_ofs.x = -5.5F;
                            }
                            tmp_ofs.x += (renkei_wait % 2) * -0.5F + ((renkei_wait / 2) * -0.25F);
                            tmp_ofs.y += ((renkei_wait / 2) * -0.2F);

                            //行き移動
                            btl_chr_trans_req_set(app, i,
                                                 tmp_ofs,
                                                 20.0F,
                                                 app.atk_btl_wait,
                                                 render_sontai);
                            //元に戻る移動
                            btl_chr_trans_req_set(app, i,
                                                 tmp_ofs2,
                                                 20.0F,
                                                 app.atk_btl_wait,
                                                 app.atk_btl_wait + 10 + render_sontai);
                            // Targets in areas where (area - 6) % 3 is 0, such as 6 and 9, get the
                            // smaller zoom of 1.085; the rest get 1.2. The request after this
                            // restores the saved scale when the character returns.
                            if (((app.btl_chr_area[tag] - 6) % 3) == 0)
                            {
                                btl_chr_scale_req_set2(app, i,
                                                       1.085F,
                                                       1.085F,
                                                       1,
                                                       app.atk_btl_wait,
                                                       render_sontai);
                            }
                            else
                            {
                                btl_chr_scale_req_set2(app, i,
                                                       1.2F,
                                                       1.2F,
                                                       1,
                                                       app.atk_btl_wait,
                                                       render_sontai);
                            }
                            btl_chr_scale_req_set2(app, i,
                                                   app.btl_chr_scale_kp[i, 0],
                                                   app.btl_chr_scale_kp[i, 1],
                                                   app.btl_chr_scale_kp[i, 2],
                                                   app.atk_btl_wait,
                                                   app.atk_btl_wait + 10 + render_sontai);
                            renkei_wait++;
                        }
                        // battle_efe_idx keeps only the most recent effect.
                        app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, i, tag + 1, render_sontai);
                    }
                    // Animations 16, 10 and 0 are queued at render_sontai, +atk_btl_wait and +6
                    // more. render_sontai grows by 12 per joiner, so the joiners start at 6, 18,
                    // 30 and so on.
                    btl_animation_req2(app, app.scr_hensu[1050 + app.btl_chr_area[i]] , 16, 0, 0, render_sontai );
                    btl_animation_req2(app, app.scr_hensu[1050 + app.btl_chr_area[i]], 10, 0, 0, render_sontai + app.atk_btl_wait);
                    btl_animation_req2(app, app.scr_hensu[1050 + app.btl_chr_area[i]], 0, 0, 0, render_sontai + app.atk_btl_wait + 6);
                    renkei_flg++;
                    render_sontai += 12;
                }
            }
        }
        // Undoes the other_flg changes from the joiners' rolls and marks the main attack as a hit.
        app.other_flg = other_keep;
        app.attack_hit_flg = true;

        if (renkei_flg != 0)
        {
            // The character at the head of the queue gets the same joined mark. Its critical, read
            // from the restored other_flg bit 8, moves into renkei_atk_clr_flg. Bit 8 is then
            // cleared, so atk_hit_chk adds no gauge for the main attack after a chain.
            app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~(1 << 1);
            app.btl_chr_flg2[app.btl_act_que_tbl[0]] |= 1 << 19;
            app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]] = false;
            if ((app.other_flg & (1 << 8)) != 0)
            {
                app.renkei_atk_clr_flg[app.btl_act_que_tbl[0]] = true;
            }
            if ((app.btl_auto_flg_chg_chk_flg == false)
                && (app.sys_save[KEY_DIR_8] >= 1)
                && (app.btl_auto_flg == false))
            {
                app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, app.btl_act_que_tbl[0], tag + 1, 0);
            }
            app.other_flg &= ~(1 << 8);
        }
        app.atk_btl_wait = wait_keep;

        return renkei_flg;
    }

    /// <summary>
    /// Rolls a skill critical into atk_critical_flg, only for attacks on enemies. The flag is
    /// cleared first, so attacks on players never set it here. The base chance is 3%.
    /// </summary>
    private void skl_critical_chk(GameLib app, int idx, int tag)
    {
        int hosei = 3;

        app.atk_critical_flg = false;
        if (tag >= app.btl_ply_max)
        {
            if (idx < app.btl_ply_max)
            {
                if (app.scr_hensu[1050 + app.btl_chr_area[idx]] < 6)//ワールド装備以外
                {
                    // Reads a weapon parameter for the character in this slot. -1 adds nothing.
                    int zoku = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[idx]]], KEY_DIR_SC_DN);
                    if (zoku != -1)
                    {
                        hosei += zoku;
                    }
                    // Adds KEY_DIR_1 when scr_hensu[KEY_DIR_6] is at least 100, the attacker is in
                    // front, and the skill is outside 114 to 146. main_koudou_data row 1 must also
                    // hold kind 2 with a skill whose column 2 is neither 11 nor 10.
                    if ((app.scr_hensu[KEY_DIR_6] >= 100) && (app.btl_chr_area[idx] < 3))
                    {
                        if ((app.skillIdxSta < 114) || (app.skillIdxSta >= 147))
                        {
                            if (app.main_koudou_data[1, 1] == 2)
                            {
                                if ((skill_data_tbl[app.main_koudou_data[1, 3]][2] != 11)
                                    && (skill_data_tbl[app.main_koudou_data[1, 3]][2] != 10))
                                {
                                    hosei += KEY_DIR_1;
                                }
                            }

                        }
                    }
                    if (app.scr_hensu[317] == 150)
                    {
                        // With scr_hensu[317] at 150 the chance becomes 100, so any roll of srnd %
                        // 100 in 0 to 99 succeeds.
                        hosei = 100;
                    }
                }
            }
            if ((((app.btl_chr_flg2[tag] & (1 << 27)) != 0) || (app.btl_chr_def[tag] <= -1))
                && (skill_data_tbl[app.skillIdxSta][8] == SYS_KEY_BUTTON_ON))
            {//確定急所スキル
                // Skill kind SYS_KEY_BUTTON_ON adds column 11 percent against targets with flg2
                // bit 27 set or def at -1 or below.
                hosei += skill_data_tbl[app.skillIdxSta][11];
            }

            if ((srnd(app) % 100) < hosei)
            {
                app.atk_critical_flg = true;
                vib_time_set(app, 6);
            }
        }
    }

    /// <summary>
    /// Rolls hit and critical for idx attacking target. The results go into attack_hit_flg and the
    /// SYS_KEY_BUTTON_ON bits of other_flg, and the target's nor_atk flags are cleared. kaihi holds
    /// the critical chance (3 plus cr_rnd_ofs percent) and hit holds the miss chance (2 percent).
    /// </summary>
    private void atk_hit_chk(GameLib app, int idx, int target, int mode)
    {
        int kaihi = 3 + app.cr_rnd_ofs;
        int hit = 1 + 1;

        if ((app.btl_chr_flg2[idx] & (1 << 29)) != 0)
        {//カウンタースタンディング
            // This replaces the chance rather than adding to it; the later additions still stack
            // on top of 100.
            kaihi = 100;
        }

        if (idx < app.btl_ply_max)
        {
            if (app.scr_hensu[1050 + app.btl_chr_area[idx]] < 6) //ワールド装備以外
            {
                int zoku = get_wep_param_chk(app, app.scr_hensu[1694 + app.scr_hensu[1050 + app.btl_chr_area[idx]]], KEY_DIR_SC_DN);
                if (zoku != -1)
                {
                    kaihi += zoku;
                }
            }
        }

        if ((app.btl_chr_flg2[target] & (1 << 27)) != 0)
        {//出来上がった
            kaihi += soubi_kouka_chk(app, idx, 86);
        }
        if ((app.btl_chr_flg3[target] & (1 << 28)) != 0)
        {//必中
            // Either case removes the base 2% miss chance. Effect 144 on the target then adds its
            // own miss chance.
            hit = 0;
        }
        if (soubi_kouka_chk(app, idx, 67) != 0)//天の助け
        {
            hit = 0;
        }
        hit += soubi_kouka_chk_sub(app, target, 144, 1);
        app.other_flg &= ~(1 << 8);
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;
        // Tutorial battles return here with a certain hit and no critical.
        if (app.btl_tut_flg != 0)
        {
            return;
        }
        // The critical roll happens only when the miss roll passes, so a miss never carries a
        // critical.
        if ((srnd(app) % 100) < hit)
        {
            app.attack_hit_flg = false;
        }
        else if ((srnd(app) % (100)) < kaihi)
        {
            app.other_flg |= SYS_KEY_BUTTON_ON;
        }
        // Target status bits 13, 10 or 8 force a hit afterwards, and a critical bit already set
        // stays set.
        if (btl_stat_chk(app, target, (1 << 13) | (1 << 10) | (1 << 8)) != 0)
        {
            app.attack_hit_flg = true;
        }

        if ((idx < app.btl_ply_max)	//キャラ→敵
           && ((app.other_flg & (1 << 3)) == 0)
           && (mode == 0)
           && (app.attack_hit_flg == true)
           && (target >= app.btl_ply_max))
        {
            // Message 290 appears when at least one player joined the chain.
            if (renkei_set(app, target) != 0)
            {
                item_kouka_msg_set(app, 290, 0);
            }
        }

        // After a chain, renkei_set has cleared bit 8, so the gauge changes only for an unchained
        // critical: +1 for players and -2 for enemies.
        if ((app.other_flg & (1 << 8)) != 0)
        {
            if (idx < app.btl_ply_max)	//キャラ→敵
            {
                tr_gauge_add(app, 1, idx, 0);
            }
            else
            {
                tr_gauge_add(app, -2, idx, 0);
            }
        }
    }

    /// <summary>
    /// Returns a replacement target when idx has no HP or has flg bit 24 set; otherwise it returns
    /// idx unchanged. Candidates come from the same side as idx.
    /// </summary>
    private Int16 target_reset(GameLib app, int idx, int mode)
    {
        int otherplayer_str = 0;
        int otherplayer_end = 0;
        int otherplayer_idx;
        int matiku_cnt = 0;
        int matiku_max;
        int idx2;
        int brank = 6;//ブランク判定はタワー以外

        matiku_max = brank + 9;

        if ((app.btl_chr_hp[idx] <= 0) || ((app.btl_chr_flg[idx] & (1 << 24)) != 0))
        {
            otherplayer_str = app.btl_ply_max;
            otherplayer_end = app.btl_chr_max;
            if (idx < app.btl_ply_max)
            {
                otherplayer_str = 0;
                otherplayer_end = app.btl_ply_max;
            }
            idx2 = otherplayer_str;
            //一体一専用処理
            if (mode == 3)
            {
                // Mode 3 first takes the lowest-index living candidate whose position is neither 1
                // nor 2. If there is none, it falls through to the random pass, since its mode is
                // not 0.
                for (; otherplayer_str < otherplayer_end; otherplayer_str++)
                {
                    if ((app.btl_chr_hp[otherplayer_str] > 0)
                        && ((app.btl_chr_flg[otherplayer_str] & (1 << 24)) == 0)
                        && (app.btl_chr_pos[otherplayer_str] != 2)
                        && (app.btl_chr_pos[otherplayer_str] != 1))
                    {
                        break;
                    }
                }
                if (otherplayer_str != otherplayer_end)
                {
                    return (Int16)otherplayer_str;
                }
                otherplayer_str = idx2;
            }
            if (mode == 0)//全体力判定でなかった場合
            {
                // In mode 0 the result stays 0 if nothing qualifies.
                idx = 0;
                matiku_cnt = brank;
                for (; otherplayer_str < otherplayer_end; otherplayer_str++)
                {
                    otherplayer_idx = otherplayer_str;
                    // For enemies the pick goes by area rather than index. Areas 6 to 14 are
                    // scanned in order and a living enemy from the lowest filled area is returned.
                    // If no area holds one, the check falls back to the side's first index.
                    // Players are taken in index order.
                    if (idx2 == app.btl_ply_max)
                    {
                        for (; ; )
                        {
                            for (otherplayer_idx = idx2; otherplayer_idx < otherplayer_end; otherplayer_idx++)
                            {
                                if ((matiku_cnt == app.btl_chr_area[otherplayer_idx])
                                    && (app.btl_chr_hp[otherplayer_idx] > 0)
                                    && ((app.btl_chr_flg[otherplayer_idx] & (1 << 24)) == 0))
                                {
                                    break;
                                }
                            }
                            if (otherplayer_idx != otherplayer_end)
                            {
                                break;
                            }
                            if ((matiku_cnt + 1) < matiku_max)
                            {
                                matiku_cnt++;
                                continue;
                            }
                            if (idx2 == app.btl_ply_max)
                            {
                                matiku_cnt = brank;
                            }
                            else
                            {
                                matiku_cnt = 0;
                            }
                            otherplayer_idx = idx2;
                            break;
                        }
                    }
                    if ((app.btl_chr_hp[otherplayer_idx]) > 0 && ((app.btl_chr_flg[otherplayer_idx] & (1 << 24)) == 0))
                    {
                        idx = otherplayer_idx;
                        break;
                    }
                }
            }
            else
            {
                for (; ; )
                {
                    idx = -1;
                    otherplayer_str = idx2;
                    matiku_cnt = 0;

                    for (; otherplayer_str < otherplayer_end; otherplayer_str++)
                    {
                        if ((app.btl_chr_hp[otherplayer_str] > 0)
                            && ((app.btl_chr_flg[otherplayer_str] & (1 << 24)) == 0))
                        {
                            matiku_cnt++;
                            // In other modes each living candidate in turn gets a KEY_DIR_ANA_ALL
                            // percent chance. The pass repeats until one is chosen. If none is
                            // alive, the side's first index is returned.
                            if ((srnd(app) % 100) < KEY_DIR_ANA_ALL)
                            {
                                idx = otherplayer_str;
                                break;
                            }
                        }
                    }
                    if (idx != -1)
                    {
                        break;
                    }
                    if (matiku_cnt == 0)
                    {
                        idx = idx2;
                        break;
                    }
                }
            }
        }
        return (Int16)idx;
    }

    //行動的なキュー
    private void btl_que_tbl_set(GameLib app, int mode)
    {
        // Builds btl_act_que_tbl, the acting order. Mode 1 puts players first and enemies after,
        // and mode 2 puts enemies first. Any other mode makes one list of all characters. Each
        // group's first slot is seeded with its first index, then que_tbl_fset sorts the group by
        // agility.
        int i, j;

        app.moji_time = KEY_DIR_SC_UP;
        if (mode == 1)	//こっちが先攻
        {
            app.btl_moji_flg |= (1 << 2);

            app.btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, app.btl_ply_max);
            app.btl_act_que_tbl[app.btl_ply_max] = (Int16)app.btl_ply_max;
            que_tbl_fset(app, app.btl_ply_max, app.btl_ply_max, app.btl_emy_max);

            act_time_ini(app, 2);
            // Unless scr_hensu[317] is 166 or 171, every enemy except number 29 gets vector 1 and
            // a mirrored x scale.
            if ((app.scr_hensu[317] != 166) && (app.scr_hensu[317] != 171))
            {
                for (i = app.btl_ply_max; i < app.btl_chr_max; i++)
                {
                    if (app.btl_emy_no[i - app.btl_ply_max] != 29)
                    {
                        app.btl_chr_vector[i] = 1;
                        M_postScale(9 + i - app.btl_ply_max,
                                app.btl_chr_scale[i, 0] * -1,
                                app.btl_chr_scale[i, 1],
                                app.btl_chr_scale[i, 2]);
                    }
                }
            }
        }
        else if (mode == 2)
        {
            app.btl_moji_flg |= (1 << 3);

            app.btl_act_que_tbl[0] = (Int16)app.btl_ply_max;
            que_tbl_fset(app, 0, app.btl_ply_max, app.btl_emy_max);
            app.btl_act_que_tbl[(int)app.btl_emy_max] = 0;
            que_tbl_fset(app, app.btl_emy_max, 0, app.btl_ply_max);

            //ここから相手側の前衛後衛設定
            for (i = 0; i < app.btl_ply_max; i++)
            {
                if (app.btl_chr_area[i] < 3)
                {
                    app.btl_chr_vector[i] = 1;
                    // Positions 0 and 1 swap, and any other value, such as 2, becomes 0. The new
                    // position sets a height offset of -0.6 per step at scale 1.2, and the model
                    // is mirrored.
                    if (app.btl_chr_pos[i] == 0)
                    {
                        app.btl_chr_pos[i] = 1;
                    }
                    else
                    {
                        app.btl_chr_pos[i] = 0;
                    }
                    btl_chr_pos_reset(app, i,
                                      0,
                                      app.btl_chr_pos[i] * -0.6F,
                                      1.2F,
                                      1.2F,
                                      1.2F);
                    M_postScale(app.scr_hensu[1050 + app.btl_chr_area[i]],
                            app.btl_chr_scale[i, 0] * -1F,
                            app.btl_chr_scale[i, 1],
                            app.btl_chr_scale[i, 2]);

                    if ((app.btl_chr_area[i] < 3)	//相手のタイプがタッグになっていた時用
                        && (app.scr_hensu[1050 + app.btl_chr_area[i] + 3] != -1))
                    {
                        j = btl_area_chr_get(app, app.btl_chr_area[i] + 3);
                        // The tag partner copies the front character's new position and is placed
                        // and mirrored the same way.
                        app.btl_chr_pos[j] = app.btl_chr_pos[i];
                        btl_chr_pos_reset(app, j,
                                          0,
                                          app.btl_chr_pos[j] * -0.6F,
                                          1.2F,
                                          1.2F,
                                          1.2F);
                        M_postScale(app.scr_hensu[1050 + app.btl_chr_area[j]],
                                app.btl_chr_scale[j, 0] * -1,
                                app.btl_chr_scale[j, 1],
                                app.btl_chr_scale[j, 2]);
                    }
                }
            }
            act_time_ini(app, 3);
        }
        else
        {
            // Resets both timers, then sorts every character into one list.
            app.btlaniTime = 0;
            app.moji_time = 0;
            app.btl_act_que_tbl[0] = 0;
            que_tbl_fset(app, 0, 0, app.btl_chr_max);

            act_time_ini(app, 0);
            act_time_ini(app, 1);
        }
    }

    /// <summary>
    /// Insertion sort of the characters min_idx to min_idx + max - 1 into btl_act_que_tbl from
    /// str_idx, by descending agility. Slot str_idx must already hold min_idx. The strict &lt;
    /// keeps ties in index order. For example, agilities 30, 50, 40 go [0], then [1,0], then
    /// [1,2,0].
    /// </summary>
    private void que_tbl_fset(GameLib app, int str_idx, int min_idx, int max)
    {
        int i, j;

        for (i = 1; i < max; i++)
        {
            var j_try = i - 1;
            for (j = j_try; j >= 0; j--)
            {
                int i_agl = app.btl_chr_agl[i+min_idx];
                int j_agl = app.btl_chr_agl[app.btl_act_que_tbl[j+str_idx]];

                if (j_agl < i_agl)
                {
                    // The index reduces to j + 1 + str_idx, so the entry moves one slot to the
                    // right.
                    app.btl_act_que_tbl[(i-(i - (j + 1)))+str_idx] = app.btl_act_que_tbl[j+str_idx];
                }
                else
                {
                    break;
                }
            }
            // Puts character i + min_idx into the gap left by the shifts.
            app.btl_act_que_tbl[j + 1+str_idx] = (Int16)(i+min_idx);
        }
    }
    

}
