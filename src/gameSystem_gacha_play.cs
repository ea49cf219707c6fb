/*
 * Runs a paid lottery and drives the weather overlay above the main map, and also opens the store
 * review page, snapshots menu state before paid screens and adds purchase points. gatya_play calls
 * gatya_item_generate, which rolls a rarity from weighted tables and fills app.generate_data with
 * either a weapon (item, attack, option pairs) or spirit item pairs. gatya_play then grants that
 * result, charges points or an item, queues the result image and saves. map_top_obj_init clears a
 * 400-slot object pool and calls map_top_obj_chk to choose whether the overlay is on and its type.
 * map_top_obj_draw then spawns clouds or rain on frame timers and moves each slot in fixed point
 * (pixels × 65535), drawing it or freeing it once it leaves the screen or fades out.
 */
using UnityEngine;

public partial class gameSystem
{
    // Map clouds: rows 0..7 type 0 (patterns 525..527), rows 8..15 type 2 (pattern 528): x from
    // the scroll position, pattern, x and y speed (x 65535).
    private int[,] top_obj_make_tbl = new int[16, 4]
    {
        { 0, 525, 32767, 65535 }, { 120, 525, 32767, 65535 }, { 240, 525, 32767, 65535 }, { 360, 525, 32767, 65535 }, { 480, 525, 32767, 65535 }, { 600, 525, 32767, 65535 }, { 720, 525, 32767, 65535 }, { 840, 525, 32767, 65535 },
        { 0, 528, 16383, 32767 }, { 120, 528, 16383, 32767 }, { 240, 528, 16383, 32767 }, { 360, 528, 16383, 32767 }, { 480, 528, 16383, 32767 }, { 600, 528, 16383, 32767 }, { 720, 528, 16383, 32767 }, { 840, 528, 16383, 32767 }
    };
    // Maps 3..36: cloud type, then the stop areas that show it (none listed: no clouds).
    private short[][] top_obj_make_area_tbl = fill_rows(34, new short[] { 0 });
    // Snow rectangles [x0, y0, x1, y1] of maps 0 and 1 (an empty one where none is known).
    private short[,] world_snow_area_tbl = new short[1, 4] { { 0, 0, 0, 0 } };
    /// <summary>
    /// snow_area_chk reads this table for map 1. A rectangle with x0 == x1 matches no point,
    /// because x &gt;= x0 &amp;&amp; x &lt; x1 cannot both hold.
    /// </summary>
    private short[,] world_snow_area_tbl2 = new short[1, 4] { { 0, 0, 0, 0 } };
    // scr_flg that stops the snow of each map 0..36; 1999 is a flag nothing sets.
    private short[] snow_chk_flg = new short[37] { 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999, 1999 };
    // Cloud tint of maps 3..36.
    private int[] kumo2_col_tbl = new int[34] { 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xffffff };
    // Type-2 cloud kinds 0..7: alpha, y scale and x scale, each (from, to, cycle in frames).
    private int[,,] kumo2_ctrl_tbl = new int[8, 3, 3]
    {
        { { 60, 100, 120 }, { 90, 110, 180 }, { 90, 110, 240 } },
        { { 60, 100, 120 }, { 90, 110, 180 }, { 90, 110, 240 } },
        { { 60, 100, 120 }, { 90, 110, 180 }, { 90, 110, 240 } },
        { { 60, 100, 120 }, { 90, 110, 180 }, { 90, 110, 240 } },
        { { 60, 100, 120 }, { 90, 110, 180 }, { 90, 110, 240 } },
        { { 60, 100, 120 }, { 90, 110, 180 }, { 90, 110, 240 } },
        { { 60, 100, 120 }, { 90, 110, 180 }, { 90, 110, 240 } },
        { { 60, 100, 120 }, { 90, 110, 180 }, { 90, 110, 240 } }
    };
    // Prices, odds and attack are lost: one of each per draw (a price of 0 would let a draw through
    // unpaid), 11 for the eleven draws; weights in percent by rank 0..3, even and summing to no more
    // than 100 (a rarity roll past the weights would read past the item tables): [0] weapon rarity,
    // [1] option group, [2] option level, [3] spirit rarity.
    private short[] gatya_price_tbl = fill_tbl(4, (short)1);
    /// <summary>
    /// gatya_play reads [0] as the count of item 379 for an eleven-draw in mode 1, [1] as the
    /// points charged for a weapon eleven-draw and [2] as the points charged for a spirit
    /// eleven-draw.
    /// </summary>
    private short[] gatya_10_price_tbl = fill_tbl(3, (short)11);
    /// <summary>
    /// The option-group row [1] has three weights of 33 that sum to 99. A roll that reaches 99
    /// falls past every group, so that option slot stays empty and op_cnt ends below
    /// gatya_op_num_tbl.
    /// </summary>
    private short[][][] gatya_rare_tbl = new short[][][]
    {
        fill_rows(4, fill_tbl(4, (short)25)), fill_rows(4, fill_tbl(3, (short)33)), fill_rows(4, fill_tbl(4, (short)25)), fill_rows(4, fill_tbl(4, (short)25))
    };
    // Attack of a drawn weapon by rank and rarity.
    private short[][] gatya_atk_tbl = fill_rows(4, fill_tbl(4, (short)1));
    // Options (1-based add_para_name) of groups 0..2 by rank.
    private short[][][] gatya_op_tbl = new short[][][]
    {
        new short[][] { new short[] { 1, 2, 3, 4 }, new short[] { 5, 6, 7, 8 }, new short[] { 9, 10, 11, 12 } },
        new short[][] { new short[] { 1, 2, 3, 4 }, new short[] { 5, 6, 7, 8 }, new short[] { 9, 10, 11, 12 } },
        new short[][] { new short[] { 1, 2, 3, 4 }, new short[] { 5, 6, 7, 8 }, new short[] { 9, 10, 11, 12 } },
        new short[][] { new short[] { 1, 2, 3, 4 }, new short[] { 5, 6, 7, 8 }, new short[] { 9, 10, 11, 12 } }
    };
    // Options a weapon may get, by rank (one: no group's pool of four runs dry).
    private short[] gatya_op_num_tbl = fill_tbl(4, (short)1);
    // Option levels by rank (weights in gatya_rare_tbl[2]).
    private short[][] gatya_op_lv_tbl = fill_rows(4, fill_tbl(4, (short)1));
    // Weapon item numbers (100..199) by rank, type 0..4 and rarity 0..3: the shipped weapon 100 (the others are lost).
    private short[][][][] gatya_item_tbl = fill_rows(4, fill_rows(5, fill_rows(4, new short[] { 100 })));
    // Spirit draws by rank and rarity 0..3: choices of (item, count) pairs.
    private short[][][][] gatya_seed_item_tbl = new short[][][][]
    {
        new short[][][] { new short[][] { new short[] { 24, 1 }, new short[] { 25, 1 }, new short[] { 26, 1 } }, new short[][] { new short[] { 117, 1 }, new short[] { 118, 1 }, new short[] { 119, 1 } }, new short[][] { new short[] { 125, 1 }, new short[] { 126, 1 }, new short[] { 127, 1 } }, new short[][] { new short[] { 141, 1 }, new short[] { 142, 1 }, new short[] { 143, 1 } } },
        new short[][][] { new short[][] { new short[] { 24, 1 }, new short[] { 25, 1 }, new short[] { 26, 1 } }, new short[][] { new short[] { 117, 1 }, new short[] { 118, 1 }, new short[] { 119, 1 } }, new short[][] { new short[] { 125, 1 }, new short[] { 126, 1 }, new short[] { 127, 1 } }, new short[][] { new short[] { 141, 1 }, new short[] { 142, 1 }, new short[] { 143, 1 } } },
        new short[][][] { new short[][] { new short[] { 24, 1 }, new short[] { 25, 1 }, new short[] { 26, 1 } }, new short[][] { new short[] { 117, 1 }, new short[] { 118, 1 }, new short[] { 119, 1 } }, new short[][] { new short[] { 125, 1 }, new short[] { 126, 1 }, new short[] { 127, 1 } }, new short[][] { new short[] { 141, 1 }, new short[] { 142, 1 }, new short[] { 143, 1 } } },
        new short[][][] { new short[][] { new short[] { 24, 1 }, new short[] { 25, 1 }, new short[] { 26, 1 } }, new short[][] { new short[] { 117, 1 }, new short[] { 118, 1 }, new short[] { 119, 1 } }, new short[][] { new short[] { 125, 1 }, new short[] { 126, 1 }, new short[] { 127, 1 } }, new short[][] { new short[] { 141, 1 }, new short[] { 142, 1 }, new short[] { 143, 1 } } }
    };
    // Package id of the application for the store review page.
    private string pack_name
    {
        get { return Application.identifier; }
    }

    #region REVIEW & KAKIN

    /// <summary>
    /// Opens the store page, then records that the review was done. It clears review_flg, sets
    /// sys_save[32] and writes sys_save, and outside a title jump it also sets scr_flg[185], remaps
    /// scr_hensu[277] and clears a draw bit. back_draw_cnt is set to 3 whether or not a title jump
    /// is under way.
    /// </summary>
    private void review_jump_set(gameSystem.GameLib app)
    {
        Application.OpenURL("market://details?id=" + this.pack_name);
        app.review_flg = (sbyte)0;
        this.back_draw_cnt = (byte)3;
        if (app.title_jump == 0)
            app.scr_flg[185] = (sbyte)1;
        // The flag is set before data_idx_save so that it is part of the data written.
        app.sys_save[32] = (sbyte)1;
        this.data_idx_save(app, app.sys_save, 0, 0, 256);
        if (app.title_jump == 0)
        {
            // A value of 9 in scr_hensu[277] is replaced by the pair 276 = 1, 277 = 0. Any other
            // value is left as it is.
            if (app.scr_hensu[277] == 9)
            {
                app.scr_hensu[276] = (short)1;
                app.scr_hensu[277] = (short)0;
            }
            // -67108865 is ~0x4000000, so this clears bit 26 of cptDrw and keeps every other bit.
            app.cptDrw &= -67108865;
        }
    }

    /// <summary>
    /// Prepares a jump into a paid menu or the review prompt. Mode 0 raises review_flg, and any
    /// other mode goes into kakin_jump_flg (mode 3 also sets kakin_point_henkou). Outside the shop
    /// it records the player's position, facing and message state and resets every menu cursor.
    /// Inside the shop it only calls menu_save_init and sets kakin_shop_flg to 2.
    /// </summary>
    private void kakin_menu_save_init(gameSystem.GameLib app, short mode)
    {
        // These three copies must run before selSys and selGrp are overwritten further down, or
        // the earlier selections are lost.
        app.selOpt = app.selSys;
        app.selUse = app.selGrp;
        app.selSubMnu = app.selAsk;
        if (mode == 0)
        {
            app.review_flg = (sbyte)1;
        }
        else
        {
            app.kakin_jump_flg = (byte)mode;
            if (mode == 3)
                this.kakin_point_henkou = true;
        }
        if (app.kakin_shop_flg == 0)
        {
            app.selMnu = (sbyte)7;
            app.selSys = (sbyte)0;
            app.not_flip_cnt = (sbyte)2;
            // Player x, y and facing go into scr_hensu[294], [295] and [1110], and the message
            // state goes into keep_msg_game, so that they can be read back after the menu.
            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
            app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
            app.keep_msg_game[0] = app.scr_hensu[276];
            app.keep_msg_game[1] = app.scr_hensu[277];
            app.keep_msg_game[2] = app.scr_hensu[7];
            app.mnuFlg = 48;
            app.player_max = (sbyte)this.player_num_get(app);
            app.map_name_pha = (sbyte)0;
            app.itemIdxSta = (sbyte)0;
            app.itemIdx = (sbyte)0;
            app.show_stat_sel = (sbyte)0;
            app.show_chr = (sbyte)0;
            app.selGrp = (sbyte)0;
            // -1 marks the cursors as not placed.
            app.selCurPos = (sbyte)-1;
            app.selCurSubPos = (sbyte)-1;
            app.item_use_mode = (sbyte)0;
            app.use_item_num = (sbyte)-1;
            app.use_item_chr = (sbyte)-1;
            app.sub_cock_draw_cancel_flg = (byte)0;
            this.menu_save_init(app);
            app.sftKeyChg = (sbyte)0;
        }
        else
        {
            this.menu_save_init(app);
            // Inside the shop the cursor and position snapshot is skipped; only menu_save_init
            // runs and the shop flag becomes 2.
            app.kakin_shop_flg = (byte)2;
        }
    }

    /// <summary>
    /// Zero and negative amounts are ignored here, so this entry can only raise the total.
    /// gatya_play lowers it through kakin_dat_add instead.
    /// </summary>
    private void kakin_point_set(gameSystem.GameLib app, int setPoint)
    {
        if (setPoint <= 0)
            return;
        this.kakin_point_add(app, setPoint);
    }

    /// <summary>
    /// Reads the stored total, adds the amount, caps the sum at 99999, stores it through
    /// kakin_dat_set and pushes the new value out. Example: 99990 + 50 = 100040, which is stored as
    /// 99999.
    /// </summary>
    private void kakin_point_add(gameSystem.GameLib app, int addPoint)
    {
        int point = this.kakin_dat_get(app) + addPoint;
        if (point > 99999)
            point = 99999;
        this.kakin_dat_set(app, point, 1);
        this.kakin_point_update(app);
    }

    private void kakin_point_update(gameSystem.GameLib app)
    {
        // Sends the stored total as read back after the write, so the capped value is reported,
        // not the raw sum.
        Binding.user_priritec_point_update(this.kakin_dat_get(app));
    }

    #endregion
		
	#region GATYA

    /// <summary>
    /// Rolls one lottery result into wep_data and returns its rarity index. When kakin_gatya_mode
    /// is 0 it builds a weapon: item, attack, option count, then (option, level) pairs from index
    /// 3, with -1 in unused pairs. Each option comes from a weighted group and is removed from
    /// every pool, so a weapon never repeats an option. Otherwise it builds a spirit draw: [0] pair
    /// count, [1] flat choice index, then (item, count) pairs from index 2. The event flag forces
    /// rarity 0 in both modes.
    /// </summary>
    private int gatya_item_generate(gameSystem.GameLib app, int wep_type, int rank, short[] wep_data)
    {
        // Holds up to four (option, level) rows, so gatya_op_num_tbl may not exceed 4. Four pairs
        // fill wep_data up to index 10, which is the last index gatya_play reads.
        short[,] op_data = new short[4, 2];
        // Three groups of 20 slots each. Only the first 20 options of a gatya_op_tbl row fit, and
        // empty slots hold -1.
        short[,] op_pool = new short[3, 20];
        int[] op_pool_num = new int[3];
        // Drawn once, before the mode branch; the weapon branch uses table row [0] and the spirit
        // branch row [3].
        int rnd = this.srnd_i(app, 1, 100L);
        int rare = 0;
        if (app.kakin_gatya_mode == 0)
        {
            // Walks the weights, subtracting each one until the remainder is smaller than the
            // next. With 25,25,25,25 and rnd 60: 60→35 (rare 1), 35→10 (rare 2), and 10 < 25 stops
            // at rare 2.
            while (rare < this.gatya_rare_tbl[0][rank].Length && rnd >= this.gatya_rare_tbl[0][rank][rare])
            {
                rnd -= this.gatya_rare_tbl[0][rank][rare];
                ++rare;
            }
            // Applied after the roll, so an event draw still uses up the same random numbers but
            // always yields rarity 0.
            if (app.gatya_event_flg != 0)
                rare = 0;
            int item_num = this.gatya_item_tbl[rank][wep_type][rare].Length;
            // The result of srnd_i is used directly as an index into the rarity row.
            int item_sel = this.srnd_i(app, 1, item_num);
            short item_no = this.gatya_item_tbl[rank][wep_type][rare][item_sel];
            int atk = this.gatya_atk_tbl[rank][rare];
            // Copies each group's options for this rank into a working pool and counts the live
            // entries in op_pool_num.
            for (int grp = 0; grp < 3; ++grp)
            {
                int op_len = this.gatya_op_tbl[rank][grp].Length;
                op_pool_num[grp] = 0;
                for (int pos = 0; pos < 20; ++pos)
                {
                    if (pos < op_len)
                    {
                        op_pool[grp, pos] = this.gatya_op_tbl[rank][grp][pos];
                        ++op_pool_num[grp];
                    }
                    else
                        op_pool[grp, pos] = (short)-1;
                }
            }
            int op_cnt = 0;
            // Makes gatya_op_num_tbl[rank] attempts. An attempt adds an option only if the group
            // roll lands inside a weight.
            for (int op_idx = 0; op_idx < this.gatya_op_num_tbl[rank]; ++op_idx)
            {
                int op_rnd = this.srnd_i(app, 1, 100L);
                int op_grp = 0;
                // The same subtract-and-compare walk as the rarity roll. With weights 33,33,33 and
                // op_rnd 40: 40 ≥ 33 leaves 7, and 7 < 33 picks group 1.
                while (op_grp < this.gatya_rare_tbl[1][rank].Length)
                {
                    if (op_rnd < this.gatya_rare_tbl[1][rank][op_grp])
                    {
                        // Picks a position among the live entries of the chosen group only; dead
                        // slots past op_pool_num are never picked.
                        int sel = this.srnd_i(app, 1, op_pool_num[op_grp]);
                        op_data[op_cnt, 0] = op_pool[op_grp, sel];
                        short op_no = op_pool[op_grp, sel];
                        // Removes the drawn option from every group that holds it. The slot is set
                        // to -1 and then swapped to the end before the count drops. Example:
                        // [5,6,7,8] minus 6 becomes [5,-1,7,8], then [5,7,8,-1] with a count of 3.
                        for (int grp = 0; grp < 3; ++grp)
                        {
                            int pos;
                            for (pos = 0; pos < op_pool_num[grp] && op_pool[grp, pos] != op_no; ++pos)
                            {
                            }
                            if (pos < op_pool_num[grp])
                            {
                                op_pool[grp, pos] = (short)-1;
                                for (; pos < op_pool_num[grp] - 1; ++pos)
                                {
                                    short tmp = op_pool[grp, pos];
                                    op_pool[grp, pos] = op_pool[grp, pos + 1];
                                    op_pool[grp, pos + 1] = tmp;
                                }
                                --op_pool_num[grp];
                            }
                        }
                        // If the level roll passes every weight, the level keeps the 0 that the
                        // new op_data array starts with.
                        int lv_rnd = this.srnd_i(app, 1, 100L);
                        int lv = 0;
                        while (lv < this.gatya_rare_tbl[2][rank].Length)
                        {
                            if (lv_rnd < this.gatya_rare_tbl[2][rank][lv])
                            {
                                op_data[op_cnt, 1] = this.gatya_op_lv_tbl[rank][lv];
                                break;
                            }
                            lv_rnd -= this.gatya_rare_tbl[2][rank][lv];
                            ++lv;
                        }
                        // Options 11 and 19 get a quarter of the rolled level, rounded down but at
                        // least 1. Level 10 becomes 2, and level 3 becomes 0 and is raised to 1.
                        if (op_data[op_cnt, 0] == 11 || op_data[op_cnt, 0] == 19)
                        {
                            op_data[op_cnt, 1] = (short)(op_data[op_cnt, 1] / 4);
                            if (op_data[op_cnt, 1] == 0)
                                op_data[op_cnt, 1] = (short)1;
                        }
                        ++op_cnt;
                        // Leaves the group walk once one option is placed; op_cnt moves forward
                        // only here.
                        break;
                    }
                    op_rnd -= this.gatya_rare_tbl[1][rank][op_grp];
                    ++op_grp;
                }
            }
            // Fixed layout that gatya_play depends on: [0] item number, [1] attack, [2] option
            // count, then pairs from index 3.
            wep_data[0] = item_no;
            wep_data[1] = (short)atk;
            wep_data[2] = (short)op_cnt;
            int op_pos = 0;
            // Fills pairs in steps of 2 up to the end of wep_data, copying the op_cnt options
            // first and writing -1 into each pair after them.
            for (int index = 3; index < wep_data.Length; index += 2)
            {
                if (op_pos < op_cnt)
                {
                    wep_data[index] = op_data[op_pos, 0];
                    wep_data[index + 1] = op_data[op_pos, 1];
                    ++op_pos;
                }
                else
                {
                    wep_data[index] = (short)-1;
                    wep_data[index + 1] = (short)-1;
                }
            }
        }
        else
        {
            // Same rarity walk as the weapon branch, but with the spirit weights in row [3].
            while (rare < this.gatya_rare_tbl[3][rank].Length && rnd >= this.gatya_rare_tbl[3][rank][rare])
            {
                rnd -= this.gatya_rare_tbl[3][rank][rare];
                ++rare;
            }
            if (app.gatya_event_flg != 0)
                rare = 0;
            int seed_num = this.gatya_seed_item_tbl[rank][rare].Length;
            short seed_sel = (short)this.srnd_i(app, 1, seed_num);
            // Clears the whole buffer so that everything after the copied pairs reads as 0.
            for (int index = 0; index < wep_data.Length; ++index)
                wep_data[index] = (short)0;
            // Each choice holds (item, count) pairs, so the pair count is half its length. Every
            // choice in the table is one pair.
            wep_data[0] = (short)(this.gatya_seed_item_tbl[rank][rare][seed_sel].Length / 2);
            int ofs = 0;
            // Counts the choices in all lower rarities to give a single running index. With three
            // choices per rarity, rare 2 and seed_sel 1 give 3 + 3 + 1 = 7.
            for (int index = 0; index < rare; ++index)
                ofs += this.gatya_seed_item_tbl[rank][index].Length;
            wep_data[1] = (short)(ofs + seed_sel);
            // Items land at 2 + 2k and counts at 3 + 2k, which is the layout gatya_play reads
            // back.
            for (int index = 0; index < this.gatya_seed_item_tbl[rank][rare][seed_sel].Length; ++index)
                wep_data[2 + index] = this.gatya_seed_item_tbl[rank][rare][seed_sel][index];
        }
        // Callers add this to a base image number and count results with rarity ≥ 2.
        return rare;
    }

    /// <summary>
    /// Performs one lottery play and returns the rarity shown first. With test_flg set it only
    /// generates into generate_data and returns -1 as the index. Otherwise it makes eleven draws
    /// when gatya_renzoku_flg is set, or one draw when it is not. It grants the results, charges
    /// points (or item 379 in weapon mode 1), queues the result image and saves. Mode 1 weapon
    /// draws use rank 0 and weapon type 0; paid draws use rank selOpt + 1 and type selOdr.
    /// </summary>
    private short gatya_play(
        gameSystem.GameLib app,
        byte mode,
        out int ret_wep_idx,
        bool test_flg)
    {
        short rare = 0;
        if (!test_flg)
        {
            if (app.gatya_renzoku_flg != 0)
            {
                // Starts the result display at entry 1 and restarts the count of rare results for
                // this batch.
                app.gatya_renzoku_idx = (sbyte)1;
                app.gatya_rare_cnt = (byte)0;
                // Clears queued 2D draw requests before the result image is queued.
                this.draw_2d_req_init(app);
                if (app.kakin_gatya_mode == 0)
                {
                    for (int index = 0; index < 11; ++index)
                    {
                        // Each draw overwrites generate_data, so its weapon must be added to the
                        // inventory before the next iteration.
                        app.renzoku_wep_rare_save[index] = mode != (byte)1 ? (short)this.gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data) : (short)this.gatya_item_generate(app, 0, 0, app.generate_data);
                        // The option count sets how many shorts go to add_have_wep_item: attack
                        // plus 1, 2 or 3 option pairs (3, 5 or 7 values). Any other count, 0
                        // included, takes the nine-value branch and copies all four pairs, with -1
                        // in the unused ones.
                        if (app.generate_data[2] == 1)
                            app.renzoku_wep_idx_save[index] = this.add_have_wep_item(app, app.generate_data[0], 0, new short[3]
                            {
                app.generate_data[1],
                app.generate_data[3],
                app.generate_data[4]
                            });
                        else if (app.generate_data[2] == 2)
                            app.renzoku_wep_idx_save[index] = this.add_have_wep_item(app, app.generate_data[0], 0, new short[5]
                            {
                app.generate_data[1],
                app.generate_data[3],
                app.generate_data[4],
                app.generate_data[5],
                app.generate_data[6]
                            });
                        else if (app.generate_data[2] == 3)
                            app.renzoku_wep_idx_save[index] = this.add_have_wep_item(app, app.generate_data[0], 0, new short[7]
                            {
                app.generate_data[1],
                app.generate_data[3],
                app.generate_data[4],
                app.generate_data[5],
                app.generate_data[6],
                app.generate_data[7],
                app.generate_data[8]
                            });
                        else
                            app.renzoku_wep_idx_save[index] = this.add_have_wep_item(app, app.generate_data[0], 0, new short[9]
                            {
                app.generate_data[1],
                app.generate_data[3],
                app.generate_data[4],
                app.generate_data[5],
                app.generate_data[6],
                app.generate_data[7],
                app.generate_data[8],
                app.generate_data[9],
                app.generate_data[10]
                            });
                        // Rarity 2 and above counts as a rare result.
                        if (app.renzoku_wep_rare_save[index] >= 2)
                            ++app.gatya_rare_cnt;
                    }
                    // The first draw's rarity and inventory index are what the caller gets back.
                    rare = app.renzoku_wep_rare_save[0];
                    ret_wep_idx = app.renzoku_wep_idx_save[0];
                    // Mode 1 pays with item 379 through item_chk, using the count in
                    // gatya_10_price_tbl[0]; other modes pay gatya_10_price_tbl[1] points. The two
                    // paths send different analytics ids.
                    if (mode == (byte)1)
                    {
                        app.item_chk_cnt = (sbyte)this.gatya_10_price_tbl[0];
                        this.item_chk(app, 379, 0);
                        this.analytics_send_idx(app, 80, 1L);
                    }
                    else
                    {
                        this.kakin_dat_add(app, this.gatya_10_price_tbl[1] * -1, 0);
                        this.analytics_send_idx(app, 76, 1L);
                    }
                    // kakin_gatya_flg 1 uses the base image plus the rarity; any other value uses
                    // the image one after it.
                    if (app.kakin_gatya_flg == 1)
                        this.draw_2d_req(app, rare + 5182, 480 + this.screen_ofx, 320 + this.screen_ofy);
                    else
                        this.draw_2d_req(app, rare + 5182 + 1, 480 + this.screen_ofx, 320 + this.screen_ofy);
                }
                else
                {
                    // Spirit eleven-draw: each draw's pairs are recorded and granted at once,
                    // because the next draw overwrites generate_data.
                    for (int index = 0; index < 11; ++index)
                    {
                        app.renzoku_wep_rare_save[index] = mode != (byte)1 ? (short)this.gatya_item_generate(app, 0, app.selOpt + 1, app.generate_data) : (short)this.gatya_item_generate(app, 0, 0, app.generate_data);
                        if (app.renzoku_wep_rare_save[index] >= 2)
                            ++app.gatya_rare_cnt;
                        // In this branch renzoku_wep_idx_save holds the pair count of each draw,
                        // not an inventory index.
                        app.renzoku_wep_idx_save[index] = app.generate_data[0];
                        for (int item = 0; item < app.generate_data[0]; ++item)
                        {
                            app.renzoku_item_no_save[index, item] = app.generate_data[2 + item * 2];
                            app.renzoku_item_num_save[index, item] = app.generate_data[3 + item * 2];
                            // item_chk_cnt must be set to the pair's count before item_chk grants
                            // the item with flag 1.
                            app.item_chk_cnt = (sbyte)app.generate_data[3 + item * 2];
                            this.item_chk(app, app.generate_data[2 + item * 2], 1);
                            this.checkAnalyticsItemGet(app, app.generate_data[2 + item * 2]);
                        }
                    }
                    rare = app.renzoku_wep_rare_save[0];
                    ret_wep_idx = 0;
                    // The spirit eleven-draw is charged gatya_10_price_tbl[2] points in every
                    // mode, mode 1 included.
                    this.kakin_dat_add(app, this.gatya_10_price_tbl[2] * -1, 0);
                    this.analytics_send_idx(app, 78, 1L);
                    if (app.kakin_gatya_flg == 1)
                        this.draw_2d_req(app, rare + 5187, 480 + this.screen_ofx, 320 + this.screen_ofy);
                    else
                        this.draw_2d_req(app, rare + 5187 + 1, 480 + this.screen_ofx, 320 + this.screen_ofy);
                }
                // Reads the elapsed play time before startGameTime is reset, and passes that value
                // to both game_save calls.
                long time = this.now_get_game_time(app);
                app.startGameTime = this.currentTimeMillis();
                // sys_save[4] values 0..2 save to that slot and values of 3 or more save one slot
                // higher. Slot 3 is then written by the next call in every case.
                if (app.sys_save[4] < 3)
                    this.game_save(app, time, app.sys_save[4]);
                else
                    this.game_save(app, time, app.sys_save[4] + 1);
                this.game_save(app, time, 3);
                // The point data, which kakin_dat_add has already lowered, is written out and then
                // pushed to the binding.
                this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                this.kakin_point_update(app);
                this.requestNotifySaveNow(app, false);
            }
            else
            {
                this.draw_2d_req_init(app);
                if (app.kakin_gatya_mode == 0)
                {
                    if (mode == (byte)1)
                    {
                        // A mode 1 weapon draw uses rank 0 and type 0 and takes item 379 instead
                        // of points.
                        rare = (short)this.gatya_item_generate(app, 0, 0, app.generate_data);
                        this.item_chk(app, 379, 0);
                        this.analytics_send_idx(app, 79, 1L);
                    }
                    else
                    {
                        rare = (short)this.gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data);
                        // Event draws are free: no points are taken and no analytics are sent.
                        if (app.gatya_event_flg == 0)
                        {
                            this.kakin_dat_add(app, this.gatya_price_tbl[app.selOpt] * -1, 0);
                            this.analytics_send_idx(app, 75, 1L);
                        }
                    }
                    if (app.kakin_gatya_flg == 1)
                        this.draw_2d_req(app, rare + 5182, 480 + this.screen_ofx, 320 + this.screen_ofy);
                    else
                        this.draw_2d_req(app, rare + 5182 + 1, 480 + this.screen_ofx, 320 + this.screen_ofy);
                    // Same arity rule as the eleven-draw: the option count chooses 3, 5, 7 or 9
                    // values for add_have_wep_item.
                    if (app.generate_data[2] == 1)
                        ret_wep_idx = this.add_have_wep_item(app, app.generate_data[0], 0, new short[3]
                        {
              app.generate_data[1],
              app.generate_data[3],
              app.generate_data[4]
                        });
                    else if (app.generate_data[2] == 2)
                        ret_wep_idx = this.add_have_wep_item(app, app.generate_data[0], 0, new short[5]
                        {
              app.generate_data[1],
              app.generate_data[3],
              app.generate_data[4],
              app.generate_data[5],
              app.generate_data[6]
                        });
                    else if (app.generate_data[2] == 3)
                        ret_wep_idx = this.add_have_wep_item(app, app.generate_data[0], 0, new short[7]
                        {
              app.generate_data[1],
              app.generate_data[3],
              app.generate_data[4],
              app.generate_data[5],
              app.generate_data[6],
              app.generate_data[7],
              app.generate_data[8]
                        });
                    else
                        ret_wep_idx = this.add_have_wep_item(app, app.generate_data[0], 0, new short[9]
                        {
              app.generate_data[1],
              app.generate_data[3],
              app.generate_data[4],
              app.generate_data[5],
              app.generate_data[6],
              app.generate_data[7],
              app.generate_data[8],
              app.generate_data[9],
              app.generate_data[10]
                        });
                }
                else
                {
                    // In mode 1 no spirit result is generated, rare stays 0, and the loop below
                    // grants whatever generate_data already holds.
                    if (mode != (byte)1)
                    {
                        // A single spirit draw always uses rank 1 and is priced at
                        // gatya_price_tbl[3].
                        rare = (short)this.gatya_item_generate(app, 0, 1, app.generate_data);
                        if (app.gatya_event_flg == 0)
                        {
                            this.kakin_dat_add(app, this.gatya_price_tbl[3] * -1, 0);
                            this.analytics_send_idx(app, 77, 1L);
                        }
                    }
                    if (app.kakin_gatya_flg == 1)
                        this.draw_2d_req(app, rare + 5187, 480 + this.screen_ofx, 320 + this.screen_ofy);
                    else
                        this.draw_2d_req(app, rare + 5187 + 1, 480 + this.screen_ofx, 320 + this.screen_ofy);
                    // generate_data[0] is the pair count; each pair is granted with its count put
                    // in item_chk_cnt first.
                    for (int index = 0; index < app.generate_data[0]; ++index)
                    {
                        app.item_chk_cnt = (sbyte)app.generate_data[3 + index * 2];
                        this.item_chk(app, app.generate_data[2 + index * 2], 1);
                        this.checkAnalyticsItemGet(app, app.generate_data[2 + index * 2]);
                    }
                    ret_wep_idx = 0;
                }
                // Event draws are not saved here, matching the free charge above.
                if (app.gatya_event_flg == 0)
                {
                    long time = this.now_get_game_time(app);
                    app.startGameTime = this.currentTimeMillis();
                    if (app.sys_save[4] < 3)
                        this.game_save(app, time, app.sys_save[4]);
                    else
                        this.game_save(app, time, app.sys_save[4] + 1);
                    this.game_save(app, time, 3);
                    this.data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    this.kakin_point_update(app);
                    this.requestNotifySaveNow(app, false);
                }
            }
        }
        else
        {
            // Test path: the same generation as a real play, but nothing is granted, charged,
            // drawn or saved. In spirit mode with mode 1 nothing is generated and rare stays 0.
            if (app.kakin_gatya_mode == 0)
                rare = mode != (byte)1 ? (short)this.gatya_item_generate(app, app.selOdr, app.selOpt + 1, app.generate_data) : (short)this.gatya_item_generate(app, 0, 0, app.generate_data);
            else if (mode != (byte)1)
                rare = (short)this.gatya_item_generate(app, 0, 1, app.generate_data);
            // -1 tells the caller that no inventory entry was made.
            ret_wep_idx = -1;
        }
        return rare;
    }
	
	#endregion
		
	#region MAINMAP

    /// <summary>
    /// Wind in pixels per frame for type 1 objects; only vec 0 and vec 2 give any wind. On maps
    /// 0..2 it is 8 when scr_flg[37] is set and 4 otherwise, and on other maps it is 5. vec 0
    /// negates it, so map 1 with the flag clear gives -4 for vec 0 and 4 for vec 2.
    /// </summary>
    private void map_top_obj_wind_set(gameSystem.GameLib app, int vec)
    {
        app.map_top_obj_wind = (sbyte)0;
        if (vec != 0 && vec != 2)
            return;
        if (app.scr_hensu[299] <= 2)
            app.map_top_obj_wind = app.scr_flg[37] != (sbyte)0 ? (sbyte)8 : (sbyte)4;
        else
            app.map_top_obj_wind = (sbyte)5;
        if (vec != 0)
            return;
        app.map_top_obj_wind *= (sbyte)-1;
    }

    /// <summary>
    /// Returns 1 when (x, y) lies in one of the current map's snow rectangles, with the left and
    /// top edges inside and the right and bottom edges outside. On map 1, a set scr_flg[133] counts
    /// as a hit on the first row, as long as the table has a row. Maps other than 0 and 1 always
    /// give 0.
    /// </summary>
    private int snow_area_chk(gameSystem.GameLib app, int x, int y)
    {
        int ret = 0;
        if (app.scr_hensu[299] == 0)
        {
            int length = this.world_snow_area_tbl.GetLength(0);
            for (int index = 0; index < length; ++index)
            {
                if (x >= this.world_snow_area_tbl[index, 0] && x < this.world_snow_area_tbl[index, 2] && (y >= this.world_snow_area_tbl[index, 1] && y < this.world_snow_area_tbl[index, 3]))
                {
                    ret = 1;
                    break;
                }
            }
        }
        else if (app.scr_hensu[299] == 1)
        {
            int length = this.world_snow_area_tbl2.GetLength(0);
            for (int index = 0; index < length; ++index)
            {
                if (app.scr_flg[133] != 0 || x >= this.world_snow_area_tbl2[index, 0] && x < this.world_snow_area_tbl2[index, 2] && (y >= this.world_snow_area_tbl2[index, 1] && y < this.world_snow_area_tbl2[index, 3]))
                {
                    ret = 1;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the first stop rectangle holding the point, or 0 when none does. A miss therefore
    /// looks the same as area 0; map_stop_area_chk2 returns -1 for a miss instead.
    /// </summary>
    private int map_stop_area_chk(gameSystem.GameLib app, int x, int y)
    {
        int area = 0;
        for (int index = 0; index < app.scr_stop_cnt; ++index)
        {
            if (x >= app.scr_stop[index][0] && x < app.scr_stop[index][2] && (y >= app.scr_stop[index][1] && y < app.scr_stop[index][3]))
            {
                area = index;
                break;
            }
        }
        return area;
    }

    private int map_stop_area_chk2(gameSystem.GameLib app, int x, int y)
    {
        int area = -1;
        for (int index = 0; index < app.scr_stop_cnt; ++index)
        {
            if (x >= app.scr_stop[index][0] && x < app.scr_stop[index][2] && (y >= app.scr_stop[index][1] && y < app.scr_stop[index][3]))
            {
                area = index;
                break;
            }
        }
        return area;
    }

    /// <summary>
    /// Frees all 400 slots (use -1, ptn -1), then lets map_top_obj_chk decide whether the overlay
    /// is on. Speed, time and alpha are not cleared here because map_top_obj_make sets them
    /// whenever a slot is reused.
    /// </summary>
    private void map_top_obj_init(gameSystem.GameLib app)
    {
        app.map_top_obj_on = (sbyte)0;
        app.map_top_obj_make_time = 0;
        app.map_top_obj_make_time_max = 0;
        app.map_top_obj_type = (sbyte)0;
        app.map_top_obj_mode = (sbyte)0;
        app.map_top_obj_sub_time = 0;
        for (int index = 0; index < 400; ++index)
        {
            app.map_top_obj_use[index] = (sbyte)-1;
            app.map_top_obj_x[index] = 0;
            app.map_top_obj_y[index] = 0;
            app.map_top_obj_ptn[index] = -1;
        }
        this.map_top_obj_chk(app);
    }

    /// <summary>
    /// Takes the first slot whose use is -1, fills it and returns its index. When all 400 slots are
    /// busy it returns -1 and the object is not made. x, y and the speeds are in units of 1/65535
    /// pixel, and alpha starts at 100.
    /// </summary>
    private int map_top_obj_make(
        gameSystem.GameLib app,
        int type,
        int x,
        int y,
        int ptn,
        int spdx,
        int spdy)
    {
        int idx = 0;
        while (idx < 400 && app.map_top_obj_use[idx] != -1)
            ++idx;
        if (idx >= 400)
            return -1;
        app.map_top_obj_use[idx] = (sbyte)type;
        app.map_top_obj_x[idx] = x;
        app.map_top_obj_y[idx] = y;
        app.map_top_obj_ptn[idx] = ptn;
        app.map_top_obj_spdx[idx] = spdx;
        app.map_top_obj_spdy[idx] = spdy;
        app.map_top_obj_time[idx] = (sbyte)0;
        app.map_top_obj_alpha[idx] = (short)100;
        app.map_top_obj_work[idx] = 0;
        return idx;
    }

    /// <summary>
    /// On maps 0..2 clouds (type 0) stay on when the map's snow stop flag is set, or on maps 0 and
    /// 2 when the player is outside every snow rectangle; otherwise the overlay is turned off. On
    /// maps 3 and up the overlay comes on only if snow_map_chk gives 0 and the player's stop area
    /// is listed after the type in top_obj_make_area_tbl.
    /// </summary>
    private void map_top_obj_chk(gameSystem.GameLib app)
    {
        sbyte on = (sbyte)0;
        if (app.scr_hensu[299] <= 2)
        {
            app.map_top_obj_on = (sbyte)1;
            if (app.scr_flg[this.snow_chk_flg[app.scr_hensu[299]]] != 0 || app.scr_hensu[299] != 1 && this.snow_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]) == 0)
                app.map_top_obj_type = (sbyte)0;
            else
                app.map_top_obj_on = (sbyte)0;
            // This early return skips the final assignment, so on maps 0..2 map_top_obj_on keeps
            // the value set above.
            return;
        }
        else if (this.snow_map_chk(app, app.scr_hensu[299] - 3) == 0 && (app.scr_hensu[299] != 1 || app.scr_flg[74] != 0))
        {
            // A miss returns 0 here, so a map that lists area 0 also gets clouds outside every
            // stop area.
            int area = this.map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            for (int index = 1; index < this.top_obj_make_area_tbl[app.scr_hensu[299] - 3].Length; ++index)
            {
                if (this.top_obj_make_area_tbl[app.scr_hensu[299] - 3][index] == area)
                {
                    on = (sbyte)1;
                    app.map_top_obj_type = (sbyte)this.top_obj_make_area_tbl[app.scr_hensu[299] - 3][0];
                    break;
                }
            }
        }
        app.map_top_obj_on = on;
    }

    /// <summary>
    /// Spawns, moves and draws overlay objects each frame while the overlay is on and scr_flg[139]
    /// is clear. Timers and spawning stop while rireki_disp_flg is set. Type 3 runs a rain cycle:
    /// mode 1 waits 10 frames, mode 2 drops rain until a lock, a message or a 40% check every 300
    /// frames ends it, and mode 3 waits 20 frames before returning to 0. Type 0 clouds fade by 10
    /// per frame whenever the mode is 1 or higher.
    /// </summary>
    private void map_top_obj_draw(gameSystem.GameLib app)
    {
        int x = 0;
        int y = 0;
        int ptn = -1;
        // ±32767 is about half a pixel in the ×65535 fixed point, so type 1 objects jitter
        // sideways by up to half a pixel each frame.
        int[] shake_tbl = new int[3] { -32767, 0, 32767 };
        if (app.map_top_obj_on == 0 || app.scr_flg[139] != 0)
            return;
        if (app.rireki_disp_flg == 0)
        {
            ++app.map_top_obj_make_time;
            if (app.map_top_obj_type == 0 || app.map_top_obj_type == 3)
            {
                if (app.map_top_obj_make_time % 600 == 0 && app.scr_flg[182] == 0)
                {
                    // Rain can start only when a cloud spawn falls due, with a 30% chance, and
                    // only if the script is not locked and no message is waiting.
                    if (app.map_top_obj_type == 3 && app.map_top_obj_mode == 0 && (this.srnd(app) % 100 < 30 && !this.Scr_lock_chk(app)) && app.scr_msg_wait == 0)
                        app.map_top_obj_mode = (sbyte)1;
                    if (app.map_top_obj_type == 0 || app.map_top_obj_mode == 0)
                    {
                        // & 7 chooses one of the first eight rows, the type 0 clouds.
                        int index = this.srnd(app) & 7;
                        ptn = this.top_obj_make_tbl[index, 1] + this.srnd(app) % 3;
                        // On a zoomed layer the row offset is doubled and the cloud starts 320
                        // pixels higher. For row 3 (offset 360) x becomes scr_x - screen_width/2 +
                        // 720 ± 60.
                        if (this.layer_zoom[1] != 1.0 || this.zoom_normal_flg != 0)
                        {
                            x = app.scr_x - this.screen_width / 2 + this.top_obj_make_tbl[index, 0] * 2 + this.srnd(app) % 120 - 60;
                            y = app.scr_y - 320 - this.get_ptn_height(app, ptn) * 2;
                        }
                        else
                        {
                            x = app.scr_x + this.top_obj_make_tbl[index, 0] + this.srnd(app) % 120 - 60;
                            y = app.scr_y - this.get_ptn_height(app, ptn) * 2;
                        }
                        // Row speeds are in the same fixed point: 32767 across and 65535 down move
                        // a cloud about 0.5 px right and 1 px down per frame.
                        this.map_top_obj_make(app, 0, x * ushort.MaxValue, y * ushort.MaxValue, ptn, this.top_obj_make_tbl[index, 2], this.top_obj_make_tbl[index, 3]);
                    }
                }
                if (app.map_top_obj_type == 3 && app.map_top_obj_mode >= 1)
                {
                    if (app.map_top_obj_mode == 3)
                    {
                        ++app.map_top_obj_sub_time;
                        if (app.map_top_obj_sub_time >= 20)
                        {
                            app.map_top_obj_mode = (sbyte)0;
                            app.map_top_obj_sub_time = 0;
                        }
                    }
                    else if (app.map_top_obj_mode == 1)
                    {
                        ++app.map_top_obj_sub_time;
                        if (app.map_top_obj_sub_time >= 10)
                        {
                            app.map_top_obj_mode = (sbyte)2;
                            app.map_top_obj_sub_time = 0;
                        }
                    }
                    else if (app.map_top_obj_mode == 2)
                    {
                        if (this.Scr_lock_chk(app) || app.scr_msg_wait != 0)
                        {
                            app.map_top_obj_mode = (sbyte)3;
                            app.map_top_obj_sub_time = 0;
                        }
                        else if (app.map_top_obj_make_time % 300 == 0 && this.srnd(app) % 100 < 40)
                        {
                            app.map_top_obj_mode = (sbyte)3;
                            app.map_top_obj_sub_time = 0;
                        }
                        // Every 5 frames, 24 drops are spread over 1.5 screen widths. phase is 0
                        // or 5, which shifts every other row left by half a spacing. With width
                        // 960 the spacing is 60 px and the shift is 0 or 30. When srnd()%20 is
                        // 0..19 the speeds come to 11..30 px across and 31..50 px down per frame.
                        if (app.map_top_obj_make_time % 5 == 0)
                        {
                            int phase = app.map_top_obj_make_time % 10;
                            int rain_num = 24;
                            for (int index = 0; index < rain_num; ++index)
                            {
                                x = -this.screen_ofx - this.screen_width / 2 + (this.screen_width + this.screen_width / 2) / rain_num * index + this.srnd(app) % 20 - 10 - (this.screen_width + this.screen_width / 2) / rain_num / 10 * phase;
                                y = -this.screen_ofy - 50 + this.srnd(app) % 30;
                                int obj_idx = this.map_top_obj_make(app, 3, x * ushort.MaxValue, y * ushort.MaxValue, -1, (20 - (this.srnd(app) % 20 - 10)) * ushort.MaxValue, (40 - (this.srnd(app) % 20 - 10)) * ushort.MaxValue);
                                if (obj_idx >= 0)
                                    app.map_top_obj_work[obj_idx] = 330;
                            }
                        }
                    }
                }
            }
            else if (app.map_top_obj_type == 2 && app.map_top_obj_make_time % 600 == 0)
            {
                // Rows 8..15 are the type 2 clouds. The animation kind 0..7 is packed into bits
                // 24..31 of ptn above the 24-bit pattern number; kind 5 with pattern 528 gives 5
                // << 24 | 528.
                int index = (this.srnd(app) & 7) + 8;
                ptn = this.top_obj_make_tbl[index, 1] | (this.srnd(app) & 7) << 24;
                if (this.layer_zoom[1] != 1.0 || this.zoom_normal_flg != 0)
                {
                    x = app.scr_x - this.screen_width / 2 + this.top_obj_make_tbl[index, 0] * 2 + this.srnd(app) % 120 - 60;
                    // Unlike the type 0 spawn, the pattern height is not doubled here, and the
                    // kind bits are masked off before the height lookup.
                    y = app.scr_y - 320 - this.get_ptn_height(app, ptn & 16777215);
                }
                else
                {
                    x = app.scr_x + this.top_obj_make_tbl[index, 0] + this.srnd(app) % 120 - 60;
                    y = app.scr_y - this.get_ptn_height(app, ptn & 16777215);
                }
                this.map_top_obj_make(app, 2, x * ushort.MaxValue, y * ushort.MaxValue, ptn, this.top_obj_make_tbl[index, 2], this.top_obj_make_tbl[index, 3]);
            }
        }
        // Converts the wind to fixed point once for every type 1 object this frame.
        int wind = app.map_top_obj_wind * ushort.MaxValue;
        // Clipping is off while the overlay is drawn and is turned back on at the end of the loop.
        this.clip_enable_flg = false;
        for (int obj = 0; obj < 400; ++obj)
        {
            if (app.map_top_obj_use[obj] >= 0)
            {
                if (app.map_top_obj_use[obj] == 0)
                {
                    // Type 0 clouds keep moving and fading even while rireki_disp_flg is set;
                    // types 1 and 2 move only while it is clear.
                    app.map_top_obj_x[obj] += app.map_top_obj_spdx[obj];
                    app.map_top_obj_y[obj] += app.map_top_obj_spdy[obj];
                    // Types 0 and 2 are stored in map coordinates and have the scroll subtracted.
                    // Types 1 and 3 are stored in screen coordinates.
                    x = app.map_top_obj_x[obj] / ushort.MaxValue - app.scr_x;
                    y = app.map_top_obj_y[obj] / ushort.MaxValue - app.scr_y;
                    if (app.map_top_obj_mode >= 1)
                    {
                        app.map_top_obj_alpha[obj] -= (short)10;
                        if (app.map_top_obj_alpha[obj] <= 0)
                            app.map_top_obj_alpha[obj] = (short)0;
                    }
                }
                else if (app.map_top_obj_use[obj] == 1)
                {
                    if (app.rireki_disp_flg == 0)
                    {
                        app.map_top_obj_x[obj] += shake_tbl[this.srnd(app) % 3];
                        // Falls 0..2 px per frame plus the object's own y speed; wind is applied
                        // only while x is inside the visible width.
                        app.map_top_obj_y[obj] += this.srnd(app) % 3 * ushort.MaxValue + app.map_top_obj_spdy[obj];
                        if (app.map_top_obj_x[obj] / ushort.MaxValue >= -this.screen_ofx && app.map_top_obj_x[obj] / ushort.MaxValue < 960 + this.screen_ofx)
                            app.map_top_obj_x[obj] += wind;
                    }
                    x = app.map_top_obj_x[obj] / ushort.MaxValue;
                    y = app.map_top_obj_y[obj] / ushort.MaxValue;
                    if (app.map_top_obj_wind != 0)
                    {
                        // Objects pushed up to 10 px past one edge reappear at the other. A wind
                        // step of at most 8 px plus half a pixel of jitter stays inside that 10 px
                        // band.
                        if (app.map_top_obj_x[obj] / ushort.MaxValue >= 960 + this.screen_ofx && app.map_top_obj_x[obj] / ushort.MaxValue < 960 + this.screen_ofx + 10)
                            app.map_top_obj_x[obj] = -this.screen_ofx * ushort.MaxValue;
                        else if (app.map_top_obj_x[obj] / ushort.MaxValue < -this.screen_ofx && app.map_top_obj_x[obj] / ushort.MaxValue > -this.screen_ofx - 10)
                            app.map_top_obj_x[obj] = (960 + this.screen_ofx - 1) * ushort.MaxValue;
                    }
                }
                else if (app.map_top_obj_use[obj] == 2)
                {
                    if (app.rireki_disp_flg == 0)
                    {
                        app.map_top_obj_x[obj] += app.map_top_obj_spdx[obj];
                        app.map_top_obj_y[obj] += app.map_top_obj_spdy[obj];
                    }
                    x = app.map_top_obj_x[obj] / ushort.MaxValue - app.scr_x;
                    y = app.map_top_obj_y[obj] / ushort.MaxValue - app.scr_y;
                }
                else if (app.map_top_obj_use[obj] == 3)
                {
                    app.map_top_obj_x[obj] += app.map_top_obj_spdx[obj];
                    app.map_top_obj_y[obj] += app.map_top_obj_spdy[obj];
                    x = app.map_top_obj_x[obj] / ushort.MaxValue;
                    y = app.map_top_obj_y[obj] / ushort.MaxValue;
                }
                // The frame counter drives the type 2 animation phase, so it stops while the
                // history view is shown.
                if (app.rireki_disp_flg == 0)
                    ++app.map_top_obj_time[obj];
                // A slot is freed when a type 3 drop passes the bottom or right edge, when any
                // object falls below 1.5 screen heights, or when its alpha reaches 0. Objects made
                // with pattern -1, the rain drops among them, are moved and freed but not drawn
                // here.
                if (app.map_top_obj_use[obj] == 3 && (y >= 640 + this.screen_ofy || x >= 960 + this.screen_ofx) || (y >= this.screen_height + this.screen_height / 2 || app.map_top_obj_alpha[obj] == 0))
                    app.map_top_obj_use[obj] = (sbyte)-1;
                else if (app.map_top_obj_ptn[obj] >= 0)
                {
                    if (app.map_top_obj_use[obj] == 2)
                    {
                        // Unpacks the animation kind from the top byte and the pattern number from
                        // the low 24 bits.
                        int kumo_type = app.map_top_obj_ptn[obj] >> 24 & byte.MaxValue;
                        int ptn_no = app.map_top_obj_ptn[obj] & 16777215;
                        int[] ctrl = new int[3];
                        // A triangle wave per channel: from→to over the first half of the cycle
                        // and back over the second. For alpha (60, 100, 120), frame 30 gives 60 +
                        // 40·30/60 = 80, and frame 90 gives 100 − 40·30/60 = 80.
                        for (int index = 0; index < 3; ++index)
                        {
                            int time = app.map_top_obj_time[obj] % this.kumo2_ctrl_tbl[kumo_type, index, 2];
                            int cycle = this.kumo2_ctrl_tbl[kumo_type, index, 2];
                            if (time < cycle / 2)
                                ctrl[index] = this.kumo2_ctrl_tbl[kumo_type, index, 0] + (this.kumo2_ctrl_tbl[kumo_type, index, 1] - this.kumo2_ctrl_tbl[kumo_type, index, 0]) * time / (cycle / 2);
                            else
                                ctrl[index] = this.kumo2_ctrl_tbl[kumo_type, index, 1] + (this.kumo2_ctrl_tbl[kumo_type, index, 0] - this.kumo2_ctrl_tbl[kumo_type, index, 1]) * (time - cycle / 2) / (cycle / 2);
                        }
                        // all_ptn holds four entries per pattern. Entries 2 and 3 are used as
                        // width and height both for the source rectangle and for centring.
                        int img_idx = app.all_idx[ptn_no];
                        int ptn_ofs = ptn_no * 4;
                        int col = this.kumo2_col_tbl[app.scr_hensu[299] - 3];
                        // Subtracts half the scaled size so the cloud grows about its centre.
                        // Width 200 at scale 110 moves x left by 200·110/100/2 = 110.
                        this.SprReqSubRGB(this.shared_data.all_img[img_idx], x - app.all_ptn[ptn_ofs + 2] * ctrl[2] / 100 / 2, y - app.all_ptn[ptn_ofs + 3] * ctrl[1] / 100 / 2, app.all_ptn[ptn_ofs], app.all_ptn[ptn_ofs + 1], app.all_ptn[ptn_ofs + 2], app.all_ptn[ptn_ofs + 3], 0, 0, (float)ctrl[2] / 100f, (float)ctrl[1] / 100f, 0, 0, 0, ctrl[0], col);
                    }
                    else if (app.map_top_obj_use[obj] == 0)
                        this.draw_ptn_sub2(app, app.map_top_obj_ptn[obj], x, y, 200, 200, 0, app.map_top_obj_alpha[obj], 100, 0, 0, (sbyte)0, 0, (sbyte)0, 0);
                    else
                        this.draw_ptn(app, app.map_top_obj_ptn[obj], x, y);
                }
            }
        }
        // Clipping is turned back on for the draws that follow.
        this.clip_enable_flg = true;
    }
	
	#endregion
}
