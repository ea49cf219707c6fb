/*
 * Runs one frame of control for the field party leader and tells scripts what to do next by
 * writing a request into scr_hensu[3] and setting scr_hensu[0] = 1, usually followed by an early
 * return. A call first drains one queued eat_keep entry, then ages a set of per-frame counters. It
 * then either plays the airship slide and altitude phase, plays the hop-and-spin leader swap, or
 * takes the normal path. On the normal path, when gctrl_gchr_think returns 0 and the player has
 * HP, it handles touch events at the end of a walk and reshapes the pad bits in joy, joyTrg,
 * joyAdd and joyAddTrg. From those bits it opens menus or starts actions, builds a direction from
 * keys, touch or jidou_muki, and moves the player through gctrl_gchr_move, with probes of the walk
 * attribute ahead. A damaging-floor check closes the frame, and the method returns 10 only after
 * ply_main_chg and 0 otherwise.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// Per map image group (gctrl_map_png_idx_get): first and last damaging floor pattern and the
    /// layer to read. -1 in column 0 means the group has no damaging floor.
    /// </summary>
    private static short[,] map_dmg_ptn_tbl = fill_tbl2(MAP_NUM_MAX, new short[] { -1, -1, 0 });
    /// <summary>
    /// Goes up by one on every call. When the free-input branch runs and finds this counter more
    /// than one tick ahead of game_synch_timer_old, it adds one more tick before copying it across.
    /// </summary>
    private long game_synch_timer;
    private long game_synch_timer_old;
    /// <summary>
    /// Counts releases of _KEY_DIR_SELECT that follow a press seen in joyTrg, and stays at 2 once
    /// it gets there. mag_trg_flg is the latch that remembers the press until the release.
    /// </summary>
    private int mag_trg_cnt;
    private int mag_trg_flg;
    /// <summary>
    /// Whenever it is positive at the start of a call, it is set back to 0.
    /// </summary>
    private int old_select_out_flg;
    /// <summary>
    /// When this is 0 and a new direction differs from gchr_move_muki, the frame only turns the
    /// player. Both mov_dir and movKey are cleared, so the step starts on a later frame.
    /// </summary>
    private int player_old_mov;
    /// <summary>
    /// Returns 0, or 10 when ply_main_chg switched the controlled character this frame. It needs
    /// cel_move_cnt to be nonzero, because 60 / cel_move_cnt is the step used throughout. Many of
    /// the branches return early, and in that case the damaging-floor check at the end is skipped.
    /// </summary>
    private int gctrl_player_main(GameLib app)
    {
        // Handles only the last row of eat_keep_data on each call, then shrinks eat_keep_max, so a
        // queue of N rows takes N calls. For example, with eat_keep_max = 2, row 1 is handled now
        // and row 0 on the next call. Column 1 is an index into the name table. Column 0 picks the
        // item tables when it is 0 and the skill tables otherwise, and japan picks the table with
        // the e_ prefix or the one without.
        if (app.eat_keep_max != 0)
        {
            app.scr_hensu[1095] = 0;
            if (app.eat_keep_data[app.eat_keep_max - 1, 1] >= 0)
            {
                if (app.eat_keep_data[app.eat_keep_max - 1, 0] == 0)
                {
                    if (japan)
                    {
                        app.code_put_work_str[0] = item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                    else
                    {
                        app.code_put_work_str[0] = e_item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                }
                else if (japan)
                {
                    app.code_put_work_str[0] = skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                }
                else
                {
                    app.code_put_work_str[0] = e_skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                }
            }
            else
            {
                app.code_put_work_str[0] = string.Empty;
                app.code_put_work_str[1] = string.Empty;
                app.scr_hensu[1095] = 1;
            }
            app.eve_chr_num = 0;
            app.scr_hensu[3] = KEY_DIR_24;
            app.scr_hensu[0] = 1;
            app.eat_keep_max--;
            // The rest of the frame is skipped while a queued row is being handed to the script.
            return 0;
        }
        // Keeps ply_next_pos_set_wait in the range 0 to 8 and counts it down by one. For example,
        // 12 is clamped to 8 and then made 7, and -3 is made 0.
        if (app.ply_next_pos_set_wait > 8)
        {
            app.ply_next_pos_set_wait = 8;
        }
        if (app.ply_next_pos_set_wait > 0)
        {
            app.ply_next_pos_set_wait--;
        }
        if (app.ply_next_pos_set_wait < 0)
        {
            app.ply_next_pos_set_wait = 0;
        }
        // ret stays 0 unless the character switch further down sets it to 10. talk_idx uses -1 for
        // no target and -2 for "an action was started at the end of the walk". srp_mov_flg and
        // psh_mov_flg are tested as the slide and push state through the input and move logic.
        int ret = 0;
        int srp_dec_flg = 0;
        int act_type = 0;
        int talk_idx = -1;
        int act_idx = -1;
        int flo_ride_flg = 0;
        int flo_out_flg = 0;
        int srp_mov_flg = 0;
        int psh_mov_flg = 0;
        // Resets map_top_obj_wind and dmg_yuka_chk for this frame. dmg_yuka_chk is set again
        // further down only when the player stands still on the grid point they were heading for.
        game_synch_timer += 1L;
        app.map_top_obj_wind = 0;
        app.dmg_yuka_chk = 0;
        if (old_select_out_flg > 0)
        {
            old_select_out_flg = 0;
        }
        // Counts a release only after a press was latched. Press: mag_trg_flg becomes 1. Release:
        // the count goes 0 to 1. A second press and release takes it to 2, and it stays at 2 after
        // that.
        if (((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0L)
        {
            if (mag_trg_flg != 0)
            {
                mag_trg_flg = 0;
                mag_trg_cnt += 1;
                if (mag_trg_cnt > 1)
                {
                    mag_trg_cnt = 2;
                }
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
        {
            mag_trg_flg = 1;
        }
        // chg_key_flgw is a cooldown that the key-change branches below set to 5 or 7. It counts
        // down to 0. Once it is 0, chg_key_flg is cleared, but only after chg_not_cnt and
        // last_sepa_cnt have also reached 0. A negative value clears both at once.
        if (app.chg_key_flgw == 0L)
        {
            if (app.chg_not_cnt == 0 && app.last_sepa_cnt == 0)
            {
                app.chg_key_flg = 0L;
            }
        }
        else if (app.chg_key_flgw > 0L)
        {
            app.chg_key_flgw--;
        }
        else
        {
            app.chg_key_flgw = 0L;
            app.chg_key_flg = 0L;
        }
        // Counts down to 0, and a negative value is clamped. While it is positive, the push delay
        // of the walk-attribute probe below is shortened to its minimum.
        if (app.now_mov_flg > 0)
        {
            app.now_mov_flg--;
        }
        else
        {
            app.now_mov_flg = 0;
        }
        if (app.first_suberi_flg > 0)
        {
            app.first_suberi_flg--;
        }
        // chr_ind_spd starts every call at 0. A nonzero value in the no-input branch further down
        // can therefore only come from something set during this call.
        app.chr_ind_spd = 0;
        app.move_masu_flg = 0;
        // Both bits 2 and 128 of scr_hensu[4000] are needed. The same pair also makes ply_sub_num
        // step alongside the leader after a successful move below.
        if ((app.scr_hensu[4000] & 2) != 0 && (app.scr_hensu[4000] & 128) != 0)
        {
            app.move_masu_flg = 2;
        }
        if ((app.joy & _KEY_DIR_SELECT) == 0L)
        {
            app.select_cnt = 0;
        }
        // Runs a short sequence once another part of the program sets not_worp_dialog_flg to 1.
        // Values 1 and 2 swallow input and count up. Value 3 swallows input, shows the dialog and
        // becomes 4. Value 4 returns to 0 on the next call. So the dialog appears on the third
        // frame.
        if (app.not_worp_dialog_flg != 0)
        {
            if (app.not_worp_dialog_flg < 4)
            {
                if (app.not_worp_dialog_flg < 3)
                {
                    app.joy = (app.joyTrg = 0L);
                    app.not_worp_dialog_flg++;
                }
                else if (app.not_worp_dialog_flg == 3)
                {
                    app.joy = (app.joyTrg = 0L);
                    app.not_worp_dialog_flg++;
                    if (japan)
                    {
                        this.dialog(app, "この先は、物を持ち上げている状態では進めません！");
                    }
                    else
                    {
                        this.dialog(app, "It is not possible to pass here\n when carrying something. ");
                    }
                }
            }
            else
            {
                app.not_worp_dialog_flg = 0;
            }
        }
        // map_rewrite_flg is raised on every call, before any of the early returns below.
        app.map_rewrite_flg = 1;
        if (app.last_sepa_cnt > 0)
        {
            app.last_sepa_cnt--;
        }
        if (app.ply_next_pos_wait > 0)
        {
            app.ply_next_pos_wait--;
        }
        // The active party slot comes from scr_hensu[4001] and is narrowed to sbyte. Every gchr_*
        // array access for the leader in this method uses it.
        app.plyIdx = (sbyte)app.scr_hensu[4001];
        // This is the pixel step of one movement tick. With cel_move_cnt = 4 it is 15, so four
        // ticks cross one 60-unit cell, which matches the /60 and %60 cell maths used below. The
        // slide path may replace move_step with the result of mov_srp_chk.
        int move_step = 60 / this.cel_move_cnt;
        int town_flg = app.town_in_flg;
        // town_flg is used only to stop magTrg being set in the branch where gctrl_gchr_think took
        // control. A nonzero chk_ply_spc result for code 0 or code 4 counts the same as
        // town_in_flg.
        if (this.chk_ply_spc(app, app.plyIdx, 0) != 0 || this.chk_ply_spc(app, app.plyIdx, 4) != 0)
        {
            town_flg = 1;
        }
        // While move_play_chk reports a scripted move, or while a scripted move of one character
        // with a follow-up event waits on message state 3, the whole frame is skipped.
        if (this.move_play_chk(app, app.plyIdx))
        {
            return ret;
        }
        if (app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3)
        {
            return ret;
        }
        if (app.scr_flg[59] != 0)
        {
            app.scr_flg[59] = 0;
        }
        // Runs once after ply_atr_now_eve_set_flg is set. It records the character the player is
        // standing on in now_hit_chr_num, so the check at the end of the walk treats it as already
        // touched. When that character is the warp character, the warp hit is recorded and a
        // second search (the extra argument 1) looks for a different character on the same spot.
        if (app.ply_atr_now_eve_set_flg)
        {
            int hit_idx = this.gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            if (hit_idx == app.worp_chr_idx)
            {
                app.now_hit_worp_idx = (short)app.worp_hit_idx;
                hit_idx = this.gctrl_chr_idx_search_sub(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
            }
            if (hit_idx >= 0)
            {
                app.now_hit_chr_num = (short)hit_idx;
                app.makParCnt = 0;
            }
            app.ply_atr_now_eve_set_flg = false;
        }
        // Any nonzero airship offset or target takes over the frame and disables both soft-key
        // labels. air_ship_obj_x and air_ship_obj_y use 0 to mean no target, so a target at
        // coordinate 0 can't be expressed here.
        if (app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0)
        {
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            if (app.air_ship_obj_x != 0)
            {
                // Moves the player one step per frame toward the target and snaps to it when the
                // gap is within one step. With a step of 15, x = 100 and a target of 130, the
                // first frame gives 115. On the next frame the gap of 15 is within one step, so x
                // becomes 130 and the target is cleared. gchr_muki becomes 2 when moving toward
                // smaller x and 0 toward larger x.
                int diff_x = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
                int dist_x = diff_x;
                int step_x = 60 / this.cel_move_cnt;
                if (dist_x < 0)
                {
                    dist_x *= -1;
                    step_x *= -1;
                    app.gchr_muki[app.plyIdx] = 2;
                }
                else if (dist_x > 0)
                {
                    app.gchr_muki[app.plyIdx] = 0;
                }
                int new_x;
                if (dist_x <= 60 / this.cel_move_cnt)
                {
                    new_x = app.air_ship_obj_x;
                    app.air_ship_obj_x = 0;
                }
                else
                {
                    new_x = app.gchr_x[app.plyIdx] + step_x;
                }
                app.gchr_x[app.plyIdx] = (app.gchr_object_x[app.plyIdx] = (short)new_x);
                // ply_fmov_x keeps the position in 16.16 fixed point (new_x * 65536), so it has to
                // be rewritten whenever gchr_x is set directly.
                app.ply_fmov_x[app.plyIdx] = new_x * 65536;
            }
            if (app.air_ship_obj_y != 0)
            {
                // This is the same stepping as for x on the other axis. Moving toward smaller y
                // sets gchr_muki to 1, and toward larger y sets it to 3.
                int diff_y = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
                int dist_y = diff_y;
                int step_y = 60 / this.cel_move_cnt;
                if (dist_y < 0)
                {
                    dist_y *= -1;
                    step_y *= -1;
                    app.gchr_muki[app.plyIdx] = 1;
                }
                else if (dist_y > 0)
                {
                    app.gchr_muki[app.plyIdx] = 3;
                }
                int new_y;
                if (dist_y <= 60 / this.cel_move_cnt)
                {
                    new_y = app.air_ship_obj_y;
                    app.air_ship_obj_y = 0;
                }
                else
                {
                    new_y = app.gchr_y[app.plyIdx] + step_y;
                }
                app.gchr_y[app.plyIdx] = (app.gchr_object_y[app.plyIdx] = (short)new_y);
                app.ply_fmov_y[app.plyIdx] = new_y * 65536;
            }
            // The altitude changes only after both targets are reached. air_ship_ofy moves by
            // air_ship_addy each frame and is clamped to the range 0 to KEY_DIR_4. A climb is
            // started elsewhere with addy 4 and a descent with -4.
            if (app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)
            {
                app.air_ship_ofy += app.air_ship_addy;
                if (app.air_ship_ofy <= 0)
                {
                    app.air_ship_ofy = 0;
                    // At ground level, airship_oriru_chk(app, 0) returning 0 sends the craft back
                    // up with addy 4. Any other result lands it. The position is stored in a gchr
                    // slot, in scr_hensu and through world_ride_pos_set, and the encounter state
                    // is reset.
                    int ori_chk = this.airship_oriru_chk(app, 0);
                    if (ori_chk == 0)
                    {
                        app.air_ship_addy = 4;
                    }
                    else
                    {
                        app.air_ship_addy = 0;
                        // When scr_flg[KEY_DIR_23] is 5, the landing uses slot 3, scr_hensu[245]
                        // and [246], ride index 2 and script KEY_DIR_26. Otherwise it uses slot 2,
                        // scr_hensu[243] and [244], ride index 1 and script KEY_DIR_15, and also
                        // requests map music.
                        if (app.scr_flg[KEY_DIR_23] == 5)
                        {
                            app.scr_hensu[3] = KEY_DIR_26;
                            app.scr_hensu[0] = 1;
                            app.scr_hensu[245] = (app.gchr_x[3] = app.gchr_x[app.plyIdx]);
                            app.scr_hensu[246] = (app.gchr_y[3] = app.gchr_y[app.plyIdx]);
                            this.world_ride_pos_set(app, 2, 0, app.scr_hensu[245]);
                            this.world_ride_pos_set(app, 2, 1, app.scr_hensu[246]);
                        }
                        else
                        {
                            app.scr_hensu[3] = KEY_DIR_15;
                            app.scr_hensu[0] = 1;
                            app.scr_hensu[243] = (app.gchr_x[2] = app.gchr_x[app.plyIdx]);
                            app.scr_hensu[244] = (app.gchr_y[2] = app.gchr_y[app.plyIdx]);
                            this.world_ride_pos_set(app, 1, 0, app.scr_hensu[243]);
                            this.world_ride_pos_set(app, 1, 1, app.scr_hensu[244]);
                            this.map_bgm_req_set(app);
                        }
                        this.encounter_init(app);
                    }
                }
                else if (app.air_ship_ofy >= KEY_DIR_4)
                {
                    app.air_ship_ofy = KEY_DIR_4;
                    app.air_ship_addy = 0;
                }
            }
            return ret;
        }
        // Plays the leader swap that is started further down by a tap on the player. top_chg_flg
        // counts frames from 1. Frames up to 3 and from KEY_DIR_SC_UP onward apply vertical
        // motion: gchr_object_z loses pyon_spd_tbl[5][1] each frame and is added to gchr_z, which
        // is clamped at 0.
        if (app.top_chg_flg != 0)
        {
            app.top_chg_flg++;
            if (app.top_chg_flg <= 3 || app.top_chg_flg >= KEY_DIR_SC_UP)
            {
                app.gchr_object_z[app.plyIdx] -= this.pyon_spd_tbl[5][1];
                app.gchr_z[app.plyIdx] += app.gchr_object_z[app.plyIdx];
                if (app.gchr_z[app.plyIdx] <= 0)
                {
                    app.gchr_z[app.plyIdx] = 0;
                }
            }
            // Frames 4 to 11 turn gchr_muki down by one per frame, wrapping from 0 to 3. Eight
            // turns make two full turns, so facing 2 goes through 1, 0, 3, 2, 1, 0, 3 and ends at
            // 2 again.
            if (app.top_chg_flg >= 4 && app.top_chg_flg <= 11)
            {
                app.gchr_muki[app.plyIdx] -= 1;
                if (app.gchr_muki[app.plyIdx] < 0)
                {
                    app.gchr_muki[app.plyIdx] = 3;
                }
            }
            // On frame 7 the leader id in scr_hensu[1058] becomes the next entry of the order list
            // scr_hensu[269 + n], and the sprite pattern follows it. With 3 players and the
            // current entry at position 2, the next position 3 wraps to 0.
            if (app.top_chg_flg == 7)
            {
                int narabi_idx = this.btl_narabi_idx_get(app, app.scr_hensu[1058]);
                narabi_idx++;
                if (narabi_idx >= this.player_num_get(app))
                {
                    narabi_idx = 0;
                }
                app.scr_hensu[1058] = app.scr_hensu[269 + narabi_idx];
                app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[1058]);
            }
            // This is checked every frame, so the swap ends on the first frame gchr_z is 0, which
            // clears the counter and the vertical speed. The method returns after every swap
            // frame, so the player can't act until then.
            if (app.gchr_z[app.plyIdx] == 0)
            {
                app.top_chg_flg = 0;
                app.gchr_object_z[app.plyIdx] = 0;
            }
            return ret;
        }
        // Soft-key labels are refreshed only while neither bit of mask 3072 (1024 | 2048) is set
        // in gchr_flg and the heal dialog is closed. A ride map shows label 5 on the second key,
        // and scr_flg[219] hides the first.
        if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.heal_auto_pha == 0)
        {
            app.sftKeyChg = 2;
            app.sftKeyChg2 = 0;
            if (this.world_flg_ride_map_get(app, 0) != 0)
            {
                app.sftKeyChg2 = 5;
            }
            if (app.scr_flg[219] != 0)
            {
                app.sftKeyChg = 0;
            }
        }
        // -202 is the complement of 201 = 1 | 8 | 64 | 128, the four direction bits decoded below.
        // Any other input bit, together with a nonzero route_ctrl_init(3), keeps joyTrg in
        // next_key_trg and cancels the touch target. The kept bits are put back into joy and
        // joyTrg once gctrl_gchr_think gives control back.
        if (((app.joy | app.joyTrg) & -202L) != 0L && GSYS.route_ctrl_init(3) != 0)
        {
            app.next_key_trg = app.joyTrg;
            this.ply_next_pos_init(app);
        }
        // The normal control path runs only when gctrl_gchr_think returns 0 and the leader has HP.
        // Otherwise the else branch near the end handles only magTrg, the movement of the partner
        // and the ship button.
        if (this.gctrl_gchr_think(app, app.plyIdx, 1) == 0 && app.gchr_hp[app.plyIdx] > 0)
        {
            if (app.next_key_trg != -1L)
            {
                app.joy = (app.joyTrg = app.next_key_trg);
            }
            app.next_key_trg = -1L;
            // While scr_hensu[299] is 2 or less, the leader position is mirrored into
            // scr_hensu[251] and scr_hensu[252] every frame.
            if (app.scr_hensu[299] <= 2)
            {
                app.scr_hensu[251] = app.gchr_x[app.plyIdx];
                app.scr_hensu[252] = app.gchr_y[app.plyIdx];
            }
            // -193 clears bits 64 and 128, the pair that slide and push movement set with |= 192
            // further down.
            if (app.ply_efe_cnt < 0)
            {
                app.gchr_flg[app.plyIdx] &= -193;
            }
            // scr_flg[10] holds the slot plus one, so slot 0 is written as 1 and slot 1 as 2.
            app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
            app.ply_fal_flg = 0;
            // Handles the one-shot opening message. A value of 1 requests script 4. Any other
            // nonzero value requests KEY_DIR_8 and runs eve_msg_go_chk first. The flag is cleared
            // and the frame ends.
            if (app.iniMesFlg != 0)
            {
                if (app.iniMesFlg == 1)
                {
                    app.scr_hensu[3] = 4;
                }
                else
                {
                    app.scr_hensu[3] = KEY_DIR_8;
                    this.eve_msg_go_chk(app);
                }
                app.scr_hensu[0] = 1;
                app.iniMesFlg = 0;
                return ret;
            }
            // flo_ride_flg is set when moving floors exist, ply_status_chk(app, 2) passes and the
            // player is on one (a positive distance). It hides the second soft key and, further
            // down, blocks action 9 from the character-switch keys.
            if (app.flo_idx_max > 0 && this.ply_status_chk(app, 2))
            {
                int flo_dis = this.mov_flo_dis_chk(app, app.plyIdx, 0, 0);
                if (flo_dis > 0)
                {
                    flo_ride_flg = 1;
                    app.sftKeyChg2 = 0;
                }
            }
            // ply_fal_flg was just reset to 0, so a nonzero value here comes from the calls made
            // since then. It becomes 2, and the SYS_KEY_BUTTON_ON bit of scr_hensu[4000] is set
            // unless bit 2 is set. Otherwise a negative floor distance marks the player as
            // stepping off a moving floor.
            if (this.map_fal_chk(app, app.plyIdx) != 0)
            {
                if (app.ply_fal_flg != 0)
                {
                    app.ply_fal_flg = 2;
                    if ((app.scr_hensu[4000] & 2) == 0)
                    {
                        app.scr_hensu[4000] |= SYS_KEY_BUTTON_ON;
                    }
                }
                else if (this.mov_flo_dis_chk(app, app.plyIdx, 0, 0) < 0)
                {
                    flo_out_flg = 1;
                }
            }
            else if (app.ply_fal_flg != 0 || (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0))
            {
                int ofs_x = app.gchr_x[app.plyIdx] % ((short)(60 / this.cel_move_cnt));
                int ofs_y = app.gchr_y[app.plyIdx] % ((short)(60 / this.cel_move_cnt));
                if (ofs_x != 0)
                {
                    app.gchr_x[app.plyIdx] = (app.gchr_object_x[app.plyIdx] = (short)(app.gchr_object_x[app.plyIdx] - (short)ofs_x));
                }
                if (ofs_y != 0)
                {
                    app.gchr_y[app.plyIdx] = (app.gchr_object_y[app.plyIdx] = (short)(app.gchr_object_y[app.plyIdx] - (short)ofs_y));
                }
            }
            if (app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_3] != 0)
            {
                app.scr_flg[2] = 0;
            }
            // worpWalkOld keeps the value from before this frame's countdown, which is done only
            // at the end of a walk.
            app.worpWalkOld = app.worpWalk;
            // The checks below run only when a walk has ended (bit 4 of player_walk_end_flg) and
            // nothing is being pushed. The flag is then cleared, so they run once per step.
            // worpWalk counts down by one, and touch_mov_cel_chk caps it at 2 first, so 5 becomes
            // 2 and then 1.
            if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0)
            {
                if (app.worpWalk != 0)
                {
                    if (this.touch_mov_cel_chk(app, app.plyIdx, 0) != 0 && app.worpWalk > 2)
                    {
                        app.worpWalk = 2;
                    }
                    app.worpWalk--;
                }
                app.player_walk_end_flg = 0;
                if (app.gchr_hp[app.plyIdx] <= 0)
                {
                    return ret;
                }
                app.worp_on_flg = 0;
                // While ms_lock_cnt is positive, touch events are skipped. Otherwise talk_chk mode
                // 0 looks along gchr_move_muki. For positive indices, a type 11 character counts
                // only when scr_flg[KEY_DIR_23] is 2 or 5, only type 11 counts in those states,
                // and move type KEY_DIR_3 never counts.
                if (app.ms_lock_cnt > 0)
                {
                    talk_idx = -1;
                }
                else
                {
                    talk_idx = this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
                    if (talk_idx > 0)
                    {
                        if (app.scr_flg[KEY_DIR_23] != 2 && app.scr_flg[KEY_DIR_23] != 5 && app.gchr_char_type[talk_idx] == 11)
                        {
                            talk_idx = -1;
                        }
                        else if (((app.scr_flg[KEY_DIR_23] == 2 || app.scr_flg[KEY_DIR_23] == 5) && app.gchr_char_type[talk_idx] != 11) || app.gchr_move_type[talk_idx] == KEY_DIR_3)
                        {
                            talk_idx = -1;
                        }
                    }
                }
                // Stops a character that is already touched from firing again while the player
                // stays on it. The warp character is matched through now_hit_worp_idx against
                // worp_hit_idx, and others through now_hit_chr_num. Leaving them resets these
                // markers to -1, so the next touch fires again.
                int first_talk_idx = talk_idx;
                if (talk_idx == app.worp_chr_idx)
                {
                    if (app.now_hit_worp_idx == app.worp_hit_idx)
                    {
                        talk_idx = -1;
                    }
                }
                else if (first_talk_idx < 0 || first_talk_idx != app.now_hit_chr_num)
                {
                    app.now_hit_worp_idx = -1;
                }
                if (talk_idx == app.now_hit_chr_num)
                {
                    talk_idx = -1;
                }
                else if (first_talk_idx < 0 || first_talk_idx != app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx)
                {
                    app.now_hit_chr_num = -1;
                }
                // bk_talk_id holds the last character that fired. Without a target it goes back to
                // -1. A target equal to bk_talk_id, or paired with it by swt_on_off_chr_chk, is
                // dropped. scr_move_flg = 4 also turns off the walk-attribute probe for this
                // frame's move.
                if (talk_idx < 0)
                {
                    app.bk_talk_id = talk_idx;
                    app.makParCnt = 0;
                }
                else
                {
                    app.scr_move_flg = 4;
                    if (talk_idx == app.bk_talk_id || this.swt_on_off_chr_chk(app, talk_idx, app.bk_talk_id) != 0)
                    {
                        talk_idx = -1;
                    }
                }
                // A new touch target fires in one of three ways. A character of move type 5,
                // except image 8, never fires; a moving one sets flo_ply_sub_flg = 2. A nonzero
                // map_floor_chk in mode 2 cancels the touch. Resetting bk_talk_id to -1 in these
                // cases lets the same character fire at a later walk end.
                if (talk_idx != -1 && talk_idx != app.bk_talk_id)
                {
                    app.bk_talk_id = talk_idx;
                    if (app.gchr_move_type[talk_idx] == 5 && app.gchr_image_num[talk_idx] != 8)
                    {
                        if (app.gchr_spd[talk_idx] > 0)
                        {
                            app.flo_ply_sub_flg = 2;
                        }
                        talk_idx = (app.bk_talk_id = -1);
                    }
                    else if (this.map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0)
                    {
                        talk_idx = (app.bk_talk_id = -1);
                    }
                    else
                    {
                        // scr_hensu[11] tells the event which slot touched it. Move type KEY_DIR_2
                        // requests script 58 with the character index in scr_hensu[10]. Other
                        // types go through Scr_event_go_chk, and the warp character is never
                        // pulled in by scr_eve_move_suikomi_req.
                        app.scr_hensu[11] = (short)app.plyIdx;
                        if (app.gchr_move_type[talk_idx] == KEY_DIR_2)
                        {
                            app.scr_hensu[10] = (short)talk_idx;
                            app.scr_hensu[3] = 58;
                            app.scr_hensu[0] = 1;
                        }
                        else if (this.Scr_event_go_chk(app, (short)talk_idx))
                        {
                            app.msg_next_lock = 1;
                            app.ply_plt_cnt = 0;
                            app.map_name_pha = 0;
                            app.jidou_muki = -1;
                            if (talk_idx != app.worp_chr_idx)
                            {
                                this.scr_eve_move_suikomi_req(app, talk_idx, app.plyIdx);
                            }
                        }
                        else
                        {
                            talk_idx = (app.bk_talk_id = -1);
                        }
                    }
                }
                else if (app.ply_fal_flg == 2)
                {
                    if ((app.scr_hensu[4000] & 5) == 4 || (app.scr_hensu[4000] & 8) != 0)
                    {
                        this.ply_act_init(app, app.plyIdx, 9);
                        talk_idx = -2;
                    }
                }
                else
                {
                    // Reads the walk attribute ahead with talk_chk mode 3 along gchr_muki, and
                    // clears bit 32768 of gchr_flg. The atrWlk[3] range is tested first. With
                    // atrWlk[3] = 4 and atrWlk[5] = 9, a hit of 6 takes the slip branch and a hit
                    // of 3 starts action 9 or 11.
                    int atr_hit = this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
                    app.gchr_flg[app.plyIdx] &= -32769;
                    if (atr_hit >= 0)
                    {
                        if (app.atrWlk[3] > 0 && atr_hit <= app.atrWlk[3])
                        {
                            if (app.ply_fal_flg == 1)
                            {
                                if ((app.scr_hensu[4000] & 5) == 4 || (app.scr_hensu[4000] & 8) != 0)
                                {
                                    this.ply_act_init(app, app.plyIdx, 9);
                                    talk_idx = -2;
                                }
                            }
                            else
                            {
                                this.ply_act_init(app, app.plyIdx, 11);
                                talk_idx = -2;
                            }
                        }
                        else if (app.atrWlk[5] > 0 && atr_hit <= app.atrWlk[5] && !this.spike_chk(app))
                        {
                            this.srip_spc_key_set(app);
                        }
                    }
                    // A random-encounter check is made only when no player action is running,
                    // which ply_act_flg shows as -1.
                    if (app.ply_act_flg == -1)
                    {
                        this.encounter_chk(app);
                    }
                }
                // spc_key_set with mode 2 runs once every five walk ends: the counter goes 1, 2,
                // 3, 4, 5, and then the call is made and the counter returns to 0.
                app.not_srip_cnt++;
                if (app.not_srip_cnt > 4)
                {
                    app.not_srip_cnt = 0;
                    this.spc_key_set(app, 0L, 0, 2);
                }
                // The cobweb timer is given the centre of the leader's attribute box rather than
                // its corner, for example (120 + 48 / 2, 60 + 48 / 2) = (144, 84).
                int center_x = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2;
                int center_y = app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2;
                this.cobweb_timer_chk(app, center_x, center_y);
                this.boots_ctrl(app);
            }
            // Picks one input mode per frame. Bit KEY_DIR_SHARP of scr_hensu[4000], or a partner
            // jump, ignores input and clears ply_buf_chk unless bit KEY_DIR_18 is set. Stepping
            // off a moving floor starts action 11 at the current position. Otherwise normal input
            // runs when no walk-end event fired and map_effect_mode is 0.
            if ((app.scr_hensu[4000] & KEY_DIR_SHARP) != 0 || app.ply_sub_jmp_flg != 0)
            {
                if ((app.scr_hensu[4000] & KEY_DIR_18) == 0)
                {
                    app.ply_buf_chk = 0;
                }
            }
            else if (flo_out_flg != 0)
            {
                app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
                app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
                this.ply_act_init(app, app.plyIdx, 11);
            }
            else if (talk_idx == -1 && app.map_effect_mode == 0)
            {
                // Gives back the facing that the previous talk partner took on, before a new talk
                // target is looked for.
                if (app.gchr_talk_id != -1)
                {
                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                    app.gchr_talk_id = -1;
                }
                // talk_chk mode 1 looks along the move direction first. Outside a slide it then
                // also looks along the facing. The ship button label follows this target, or, when
                // there is none, the result of mode SYS_KEY_BUTTON_ON.
                talk_idx = this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
                if (app.ply_srp_cnt == 0 && talk_idx == -1)
                {
                    talk_idx = this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                }
                if (talk_idx == -1)
                {
                    this.ship_btn_ctrl(app, this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
                }
                else
                {
                    this.ship_btn_ctrl(app, talk_idx);
                }
                // Input is read when no think countdown is running, or when tnk_act_chk allows it
                // and nothing is being pushed.
                if (app.gchr_think_cnt[app.plyIdx] == 0 || (this.tnk_act_chk(app, app.plyIdx) && app.pshChr == -1))
                {
                    // During a looping scripted move with message state 3, a press of
                    // _KEY_DIR_SELECT on that same character ends the loop. genFlg = 0 stops
                    // walking this frame.
                    if (app.move_lop_chr >= 0 && app.scr_msg_wait == 3 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                    {
                        talk_idx = this.chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                        if (talk_idx == app.move_lop_chr)
                        {
                            this.move_lop_end_set(app, app.move_lop_chr);
                        }
                        app.genFlg = 0;
                    }
                    else if (app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && srp_mov_flg == 0 && app.ply_efe_cnt < 0 && psh_mov_flg == 0)
                    {
                        shared_data.sys_window_flg |= KEY_DIR_2;
                        // Adds one extra tick after a gap. With game_synch_timer_old = 10 and the
                        // timer now 13, the gap of 3 raises the timer to 14, and 14 is stored as
                        // the new old value.
                        int synch_diff = (int)(this.game_synch_timer - this.game_synch_timer_old);
                        if (synch_diff > 1)
                        {
                            this.game_synch_timer += 1L;
                        }
                        this.game_synch_timer_old = this.game_synch_timer;
                        app.genFlg = 0;
                        // 201326592 is 67108864 | 134217728. For slot 1, a press of either bit,
                        // while move_add_lock is 0, becomes _KEY_DIR_17 and resets
                        // ply_nor_skill_button.
                        if (app.plyIdx == 1 && (app.joyTrg & 201326592L) != 0L && app.move_add_lock == 0)
                        {
                            app.ply_nor_skill_button = 0;
                            app.joyTrg |= _KEY_DIR_17;
                        }
                        // When sys_save[KEY_DIR_SC_DN] is 0, bit 67108864 in any of the four input
                        // words is taken out of all four, together with bit 134217728, and
                        // ply_up_cnt counts the frames it is held. When the count reaches
                        // KEY_DIR_6 with scr_flg[KEY_DIR_23] at 0, bit 16777216 is added to all
                        // four words. That happens once per hold, because the count stops there.
                        if (app.sys_save[KEY_DIR_SC_DN] == 0)
                        {
                            if ((app.joy & 67108864L) != 0L || (app.joyTrg & 67108864L) != 0L || (app.joyAddTrg & 67108864L) != 0L || (app.joyAdd & 67108864L) != 0L)
                            {
                                app.joy &= -201326593L;
                                app.joyTrg &= -201326593L;
                                app.joyAddTrg &= -201326593L;
                                app.joyAdd &= -201326593L;
                                if (app.ply_up_cnt < KEY_DIR_6)
                                {
                                    app.ply_up_cnt++;
                                    if (app.ply_up_cnt == KEY_DIR_6 && app.scr_flg[KEY_DIR_23] == 0)
                                    {
                                        app.joy |= 16777216L;
                                        app.joyTrg |= 16777216L;
                                        app.joyAddTrg |= 16777216L;
                                        app.joyAdd |= 16777216L;
                                    }
                                }
                            }
                            else if (app.ply_up_cnt > 0)
                            {
                                app.ply_up_cnt = 0;
                                if (app.plyIdx == 0)
                                {
                                    app.joyTrg |= 67108864L;
                                    app.joy |= 67108864L;
                                }
                            }
                        }
                        else
                        {
                            app.joy &= -67108865L;
                            app.joyTrg &= -67108865L;
                            app.joyAddTrg &= -67108865L;
                            app.joyAdd &= -67108865L;
                            if ((app.joyTrg & 134217728L) != 0L)
                            {
                                app.joy |= 67108864L;
                                app.joyTrg |= 67108864L;
                                app.joyAddTrg |= 67108864L;
                                app.joyAdd |= 67108864L;
                            }
                            else if ((app.joyTrg & _KEY_DIR_14) != 0L)
                            {
                                app.joy |= 16777216L;
                                app.joyTrg |= 16777216L;
                                app.joyAddTrg |= 16777216L;
                                app.joyAdd |= 16777216L;
                            }
                        }
                        // For slot 0 with bit KEY_DIR_SC_UP of scr_hensu[4000] set, a press of
                        // _KEY_DIR_SELECT loses bit 1024 and gains 67108864, so it takes the
                        // action path.
                        if (app.plyIdx == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && (app.scr_hensu[4000] & KEY_DIR_SC_UP) != 0)
                        {
                            app.joyTrg &= -1025L;
                            app.joyTrg |= 67108864L;
                        }
                        // -566231041 is the complement of 566231040, the mask of character-switch
                        // keys tested below. Bits 4, 8 or 64 of scr_hensu[4000] (mask 76), action
                        // state 2 or 3, or scr_flg[1652] clear that mask and set chg_not_cnt to 5.
                        // The mask then stays cleared on the next four frames, as the count falls
                        // from 4 to 1 and then to 0.
                        if ((app.scr_hensu[4000] & 76) != 0 || app.ply_act_flg == 3 || app.ply_act_flg == 2 || app.scr_flg[1652] != 0)
                        {
                            app.joyTrg &= -566231041L;
                            app.joyAddTrg &= -566231041L;
                            app.joyAdd &= -566231041L;
                            app.chg_not_cnt = 5;
                        }
                        if (app.chg_not_cnt > 0)
                        {
                            app.joyTrg &= -566231041L;
                            app.joyAddTrg &= -566231041L;
                            app.joyAdd &= -566231041L;
                        }
                        if (app.chg_not_cnt > 0)
                        {
                            app.chg_not_cnt--;
                        }
                        // menuKeyChk is set only when the player has no step in progress, no warp
                        // walk and no direction held.
                        if (app.movKey == 0 && app.worpWalk == 0 && (app.joy & DEF_KEY_MOVE) == 0L)
                        {
                            shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                        }
                        // While layer 1 is zoomed, any press in mask 230144 starts the zoom-reset
                        // effect and is swallowed.
                        if (this.layer_zoom[1] != 1f && (app.joyTrg & 230144L) != 0L)
                        {
                            this.efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                            this.pinch_flg = 0;
                            app.joyTrg &= -230145L;
                        }
                        // While the heal dialog is open, no menu or movement key below is read.
                        // Bits 192 of joyCnt switch selAsk between 0 and 1 through (x + 1) & 1.
                        if (app.heal_auto_pha != 0)
                        {
                            if ((app.joyCnt & 192L) != 0L)
                            {
                                this.snd_req_sub(app, KEY_DIR_9, 1);
                                app.selAsk = (app.selAsk + 1 & 1);
                            }
                            else if ((app.joyTrg & 263424L) != 0L)
                            {
                                if ((app.joyTrg & _KEY_DIR_SOFT1) == 0L && app.heal_auto_pha == 1)
                                {
                                    this.snd_req_sub(app, KEY_DIR_10, 1);
                                    if ((app.joyTrg & _KEY_DIR_4) != 0L || app.selAsk == 0)
                                    {
                                        int heal_ret = this.hp_auto_heal(app);
                                        app.heal_auto_pha = 2;
                                        if (heal_ret == 1)
                                        {
                                            app.heal_auto_pha = 3;
                                        }
                                        else if (heal_ret == 2)
                                        {
                                            app.heal_auto_pha = 4;
                                        }
                                    }
                                    else
                                    {
                                        app.heal_auto_pha = 0;
                                    }
                                }
                                else
                                {
                                    this.snd_req_sub(app, KEY_DIR_10, 1);
                                    app.heal_auto_pha = 0;
                                }
                            }
                            else if (app.heal_auto_pha == 1 && (app.joyTrg & _KEY_DIR_5) != 0L)
                            {
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                                app.heal_auto_pha = 0;
                            }
                            // On closing, the soft-key labels come back. ply_next_pos_wait = 5
                            // keeps touch movement from reacting to the tap that closed the dialog
                            // for five frames.
                            if (app.heal_auto_pha == 0)
                            {
                                app.sftKeyChg = 2;
                                if (this.world_flg_ride_map_get(app, 0) != 0)
                                {
                                    app.sftKeyChg2 = 5;
                                }
                                app.ply_next_pos_wait = 5;
                            }
                        }
                        else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & _KEY_DIR_SOFT1) != 0L || (app.joyTrg & _KEY_DIR_SOFT1) != 0L) && app.scr_flg[219] == 0)
                        {
                            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                            {
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                                app.mnuFlg = KEY_DIR_18;
                                app.sftKeyChg2 = 0;
                                app.sftKeyChg = 0;
                                app.scr_hensu[7] = 1;
                                app.selMnu = 0;
                                this.draw_2d_req_init(app);
                                this.syuukaku_time_err_chk(app);
                                this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                                // The leader position and facing are kept in scr_hensu[294], [295]
                                // and [1110] while the menu is open.
                                app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                app.cur_col = 0;
                                app.show_stat_sel = 0;
                                app.show_chr = 0;
                                app.show_skill_flg = 0;
                                app.show_chr_sel = 0;
                                app.sub_menu_flg = 0;
                                app.item_chg_flg = 0;
                                app.player_max = (sbyte)this.player_num_get(app);
                                app.map_name_pha = 0;
                                app.show_item_sel = 0;
                                app.show_quest_sel = 0;
                                app.jidou_muki = -1;
                                app.genCnt = 0;
                                app.menu_act_time = -10;
                                // Fills menu_move_time with 5, 4, 3, 2, 1 for indices 0 to 4 and
                                // 1, 2, 3, 4, 5 for indices 5 to 9. For example, index 9 gets 5 -
                                // (9 - 9) = 5.
                                for (int i = 0; i <= 4; i++)
                                {
                                    app.menu_move_time[i] = 5 - i;
                                }
                                for (int i = 9; i > 4; i--)
                                {
                                    app.menu_move_time[i] = 5 - (9 - i);
                                }
                                app.sub_cock_draw_cancel_flg = 0;
                                shared_data.key_spr_not_draw = 1;
                                this.cock_half_wait_init(app);
                                this.ply_next_pos_init(app);
                                this.sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                this.wep_work_err_chk(app);
                                app.top_change_menu_flg = 0;
                            }
                        }
                        else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_2) != 0L && app.sys_save[KEY_DIR_ALL] != 0)
                        {
                            if ((app.joyTrg & _KEY_DIR_2) != 0L && app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0)
                            {
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                                app.mnuFlg = KEY_DIR_SHARP;
                                app.sftKeyChg2 = 0;
                                app.scr_hensu[7] = 1;
                                app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                app.selMnu = 10;
                                app.selSys = 0;
                                app.player_max = (sbyte)this.player_num_get(app);
                                app.map_name_pha = 0;
                                app.itemIdxSta = 0;
                                app.itemIdx = 0;
                                app.show_stat_sel = 0;
                                app.show_chr = 0;
                                app.selGrp = 0;
                                app.selCurPos = -1;
                                app.selCurSubPos = -1;
                                app.item_use_mode = 0;
                                app.use_item_num = -1;
                                app.use_item_chr = -1;
                                app.selEqu = 0;
                                app.selUse = 0;
                                app.selSubMnu = 0;
                                app.jidou_muki = -1;
                                app.menu_act_time = -1;
                                app.sub_cock_draw_cancel_flg = 0;
                                app.scut_save_flg = 1;
                                shared_data.key_spr_not_draw = 1;
                                this.cock_half_wait_init(app);
                                this.draw_2d_req_init(app);
                                this.ply_next_pos_init(app);
                                this.menu_save_init(app);
                                app.sftKeyChg = 0;
                            }
                        }
                        else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & _KEY_DIR_3) != 0L || this.hp_history_btn_chk(1)))
                        {
                            if (app.sys_save[KEY_DIR_15] != 0)
                            {
                                if ((app.joyTrg & _KEY_DIR_3) != 0L || this.hp_history_btn_chk(1))
                                {
                                    if (app.heal_auto_pha == 0)
                                    {
                                        this.snd_req_sub(app, KEY_DIR_10, 1);
                                        app.heal_auto_pha = 1;
                                        app.selAsk = 0;
                                        this.ply_next_pos_init(app);
                                        app.sftKeyChg = 3;
                                        app.sftKeyChg2 = 0;
                                        app.map_name_pha = 0;
                                    }
                                }
                            }
                        }
                        else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & _KEY_DIR_21) != 0L)
                        {
                            if ((app.joyTrg & _KEY_DIR_21) != 0L)
                            {
                                this.ply_next_pos_init(app);
                            }
                        }
                        else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && ((app.joy & _KEY_DIR_1) != 0L || this.hp_history_btn_chk(2)))
                        {
                            if (app.sys_save[70] != 0 && !this.ad_disable_chk())
                            {
                                if ((app.joyTrg & _KEY_DIR_1) != 0L || this.hp_history_btn_chk(2))
                                {
                                    this.snd_req_sub(app, KEY_DIR_10, 1);
                                    app.mnuFlg = KEY_DIR_SHARP;
                                    app.sftKeyChg2 = 0;
                                    app.scr_hensu[7] = 1;
                                    app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                    app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                    app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                    app.selMnu = 9;
                                    app.player_max = (sbyte)this.player_num_get(app);
                                    app.map_name_pha = 0;
                                    app.itemIdxSta = 0;
                                    app.itemIdx = 0;
                                    app.show_stat_sel = 0;
                                    app.show_chr = 0;
                                    app.selGrp = 0;
                                    app.selSys = 0;
                                    app.selCurPos = -1;
                                    app.selCurSubPos = -1;
                                    app.item_use_mode = 0;
                                    app.use_item_num = -1;
                                    app.use_item_chr = -1;
                                    app.selEqu = 0;
                                    app.selUse = 0;
                                    app.selSubMnu = 0;
                                    app.jidou_muki = -1;
                                    app.menu_act_time = -1;
                                    app.sub_cock_draw_cancel_flg = 0;
                                    app.scut_kakin_flg = 1;
                                    shared_data.key_spr_not_draw = 1;
                                    this.cock_half_wait_init(app);
                                    this.ply_next_pos_init(app);
                                    this.menu_koukoku_clear_init(app);
                                    app.cptDrw &= -67108865;
                                    app.sftKeyChg = 0;
                                }
                            }
                        }
                        else if (app.movKey == 0 && (app.scr_hensu[4000] & 1) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.ply_fal_flg != 2 && app.last_sepa_cnt == 0 && ((app.joyAddTrg | app.joyAdd) & 16777216L) == 16777216L)
                        {
                            if ((app.scr_hensu[4000] & 2) != 0 && this.chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < 60)
                            {
                                app.scr_hensu[4000] &= -3;
                                app.ply_sub_mov_flg = 0;
                                this.ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
                                app.last_sepa_cnt = 7;
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                            }
                            else if ((app.scr_hensu[4000] & 2) == 0)
                            {
                                this.ply_act_init(app, app.plyIdx, 8);
                                app.gchr_muki[app.ply_sub_num] = 3;
                                app.last_sepa_cnt = 7;
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                            }
                            // chg_key_flgw is restarted even when a joined pair is 60 or more
                            // apart and nothing else happened.
                            app.chg_key_flg = 0L;
                            app.chg_key_flgw = 7L;
                        }
                        else if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_MENU) != 0L)
                        {
                            this.snd_req_sub(app, KEY_DIR_9, 1);
                            app.magSelFlg = 1;
                            this.ply_efe_draw_clr(app);
                            app.map_name_pha = 0;
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            shared_data._selNum = -1;
                            shared_data.syswindow_key_on_wait = 1;
                            shared_data.sys_window_flg &= ~0x10;
                        }
                        else if (app.movKey == 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 && (app.joy & 512L) != 0L && app.sys_save[KEY_DIR_MAX] != 0)
                        {
                            if ((app.joyTrg & 512L) != 0L)
                            {
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                                this.efe_set(app, 14, 5, 0, 0, 0);
                                app.efe_end_next_pha = KEY_DIR_26;
                                app.bk_gamPha = app.gamPha;
                                app.jidou_muki = -1;
                            }
                        }
                        else if (app.movKey == 0 && app.worpWalk == 0 && app.last_sepa_cnt == 0 && ((app.joyAddTrg & 566231040L) == _KEY_DIR_8 || (app.joyAddTrg & 566231040L) == _KEY_DIR_9 || (app.joyAddTrg & 566231040L) == _KEY_DIR_15))
                        {
                            app.chg_key_flg = 0L;
                            app.chg_key_flgw = 5L;
                            if ((app.scr_hensu[4000] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.scr_flg[1652] == 0)
                            {
                                // When 16777216 is also pressed in the carry states
                                // ((scr_hensu[4000] & 5) == 4 or bit 8), action 9 starts unless
                                // the player is riding a moving floor. Either way the switch below
                                // is skipped.
                                if ((app.joyTrg & 16777216L) != 0L && ((app.scr_hensu[4000] & 5) == 4 || (app.scr_hensu[4000] & 8) != 0))
                                {
                                    if (flo_ride_flg == 0)
                                    {
                                        app.last_sepa_cnt = 6;
                                        this.ply_act_init(app, app.plyIdx, 9);
                                        this.snd_req_sub(app, KEY_DIR_10, 1);
                                        app.joyTrg = (app.joy = (app.joyAdd = (app.joyAddTrg = 0L)));
                                    }
                                }
                                else if ((app.scr_hensu[4000] & 1) == 0 && ((app.plyIdx == 0 && (app.joyAddTrg & _KEY_DIR_9) != 0L) || (app.plyIdx == 1 && (app.joyAddTrg & _KEY_DIR_8) != 0L) || (app.joyAddTrg & _KEY_DIR_15) != 0L))
                                {
                                    app.last_sepa_cnt = 6;
                                    this.ply_main_chg(app);
                                    if (app.continue_flg != 2)
                                    {
                                        this.sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                    }
                                    else
                                    {
                                        app.last_sepa_cnt = KEY_DIR_6;
                                    }
                                    app.joyTrg = (app.joy = (app.joyAdd = (app.joyAddTrg = 0L)));
                                    this.snd_req_sub(app, KEY_DIR_10, 1);
                                    ret = 10;
                                }
                            }
                        }
                        else if (app.movKey == 0 && ((app.joyTrg & 2348810240L) != 0L || (app.joy & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == talk_idx && app.gchr_x[app.plyIdx] % 60 == 0 && app.gchr_y[app.plyIdx] % 60 == 0) || app.magTrg != 0 || app.mag_atk_cnt != 0))
                        {
                            // While zoomed, this input only resets the zoom and drops any touch
                            // target.
                            if (this.layer_zoom[1] != 1f)
                            {
                                this.efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                                this.pinch_flg = 0;
                                if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                {
                                    this.ply_next_pos_init(app);
                                }
                            }
                            else
                            {
                                // genFlg = 1 lets the player walk on this frame unless an event
                                // starts below.
                                bool evt_flg = false;
                                app.genFlg = 1;
                                app.chg_key_flg = 0L;
                                app.chg_key_flgw = 5L;
                                // A press of 67108864 by slot 0 picks the talk target as the
                                // action target when its type is 3, 8 or 10, or type 1 with bit 8
                                // clear and gchr_dmg -1. gchr_weight % 10 must also be positive,
                                // so 23 passes and 20 fails.
                                if ((app.joyTrg & 67108864L) != 0L)
                                {
                                    if (talk_idx != -1 && app.plyIdx == 0 && (app.gchr_char_type[talk_idx] == 3 || app.gchr_char_type[talk_idx] == 8 || app.gchr_char_type[talk_idx] == 10 || (app.gchr_char_type[talk_idx] == 1 && (app.gchr_flg[talk_idx] & 8) == 0 && app.gchr_dmg[talk_idx] == -1)) && app.gchr_weight[talk_idx] % 10 > 0)
                                    {
                                        act_idx = talk_idx;
                                        evt_flg = false;
                                    }
                                }
                                else if ((app.joyNowTrg & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 && app.ply_next_talk_id == talk_idx))
                                {
                                    app.jidou_muki = -1;
                                    if (talk_idx != -1 && app.scr_flg[KEY_DIR_23] == 0)
                                    {
                                        app.scr_hensu[11] = (short)app.plyIdx;
                                        evt_flg = this.Scr_event_go_chk(app, (short)talk_idx);
                                        if (evt_flg)
                                        {
                                            app.genFlg = 0;
                                            app.gchr_talk_id = talk_idx;
                                            app.gchr_talk_flg[talk_idx] = (sbyte)this.talk_dir_chk(app, talk_idx, app.plyIdx);
                                            if (app.gchr_talk_flg[talk_idx] != -1)
                                            {
                                                app.gchr_muki[app.plyIdx] = (sbyte)(app.gchr_talk_flg[talk_idx] + 2 & 3);
                                            }
                                            else if (app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx])
                                            {
                                                sbyte talk_muki = this.move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[talk_idx], app.gchr_y[talk_idx]);
                                                app.gchr_move_muki[app.plyIdx] = (app.gchr_muki[app.plyIdx] = talk_muki);
                                            }
                                            app.map_name_pha = 0;
                                        }
                                    }
                                    else if (app.scr_hensu[299] <= 2)
                                    {
                                        if (app.scr_flg[KEY_DIR_23] == 0)
                                        {
                                            talk_idx = this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
                                            if (talk_idx == 2 && this.world_flg_ride_map_get(app, 2) != 0)
                                            {
                                                app.scr_hensu[3] = KEY_DIR_14;
                                                app.scr_hensu[0] = 1;
                                                app.air_ship_ofy = 0;
                                                app.air_ship_addy = 4;
                                                app.jidou_muki = -1;
                                            }
                                            else if (talk_idx == 3 && this.world_flg_ride_map_get(app, 3) != 0)
                                            {
                                                app.scr_hensu[3] = KEY_DIR_25;
                                                app.scr_hensu[0] = 1;
                                                app.air_ship_ofy = 0;
                                                app.air_ship_addy = 4;
                                                app.jidou_muki = -1;
                                            }
                                        }
                                        else if (app.scr_flg[KEY_DIR_23] == 1)
                                        {
                                            if (this.ship_oriru_chk(app) != 0)
                                            {
                                                app.scr_hensu[3] = KEY_DIR_13;
                                                app.scr_hensu[0] = 1;
                                                app.scr_hensu[253] = (app.gchr_x[1] = app.gchr_x[app.plyIdx]);
                                                app.scr_hensu[254] = (app.gchr_y[1] = app.gchr_y[app.plyIdx]);
                                                this.world_ride_pos_set(app, 0, 0, app.scr_hensu[253]);
                                                this.world_ride_pos_set(app, 0, 1, app.scr_hensu[254]);
                                                app.jidou_muki = -1;
                                            }
                                        }
                                        else if (app.scr_flg[KEY_DIR_23] == 2)
                                        {
                                            if (this.airship_oriru_chk(app, 2) != 0)
                                            {
                                                this.airship_ori_pos_hosei(app);
                                                app.air_ship_addy = -4;
                                                app.jidou_muki = -1;
                                            }
                                        }
                                        else if (app.scr_flg[KEY_DIR_23] == 5)
                                        {
                                            if (this.rikka_oriru_chk(app, 2) != 0)
                                            {
                                                this.airship_ori_pos_hosei(app);
                                                app.air_ship_addy = -4;
                                                app.jidou_muki = -1;
                                            }
                                        }
                                    }
                                }
                                // The action target is chosen in this order: ply_act_num when
                                // positive, then the target picked on the 67108864 press, then
                                // ply_sub_num. An action starts only on that press, outside slot
                                // 1, with mag_atk_cnt 0, and when ply_act_chk returns a positive
                                // type.
                                if (!evt_flg && app.ply_fal_flg != 2)
                                {
                                    if (app.ply_act_num > 0)
                                    {
                                        act_idx = app.ply_act_num;
                                    }
                                    else if (act_idx < 0)
                                    {
                                        act_idx = app.ply_sub_num;
                                    }
                                    if ((app.joyTrg & 67108864L) != 0L && app.plyIdx != 1 && app.mag_atk_cnt == 0 && (act_type = this.ply_act_chk(app, act_idx)) > 0)
                                    {
                                        this.ply_act_init(app, act_idx, act_type);
                                    }
                                    app.spCnt = 0;
                                }
                            }
                        }
                        else if ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0)
                        {
                            app.genFlg = 1;
                            if (app.q_save_flg)
                            {
                                this.q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                app.q_save_flg = false;
                            }
                        }
                    }
                    else
                    {
                        app.genFlg = 1;
                        if ((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.play_lock_cnt == 0 && (srp_mov_flg == 0 || app.ply_srp_cnt == 0) && psh_mov_flg == 0 && app.movKey == 0 && app.q_save_flg)
                        {
                            this.q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                            app.q_save_flg = false;
                        }
                    }
                    // mov_dir uses -1 for none, 0 to 3 for straight moves and 4 to 7 for
                    // diagonals. mov_spd starts from chr_mov_spd_get, and slide and cobweb rules
                    // may change it.
                    if (app.genFlg == 1)
                    {
                        app.gchr_think_cnt[app.plyIdx] = 0;
                        int mov_dir = -1;
                        int mov_spd = this.chr_mov_spd_get(app);
                        if (srp_mov_flg == 0)
                        {
                            app.ply_srp_cnt = 0;
                        }
                        // A warp walk keeps stepping along the current facing, and joy_wait is
                        // raised to at least 3.
                        if (app.worpWalk != 0)
                        {
                            mov_dir = app.gchr_muki[app.plyIdx];
                            if (app.joy_wait < 3L)
                            {
                                app.joy_wait = 3L;
                            }
                        }
                        else if (app.play_lock_cnt == 0 && ((srp_mov_flg == 0 || app.ply_srp_cnt == 0) && psh_mov_flg == 0 && app.movKey == 0 && this.pinch_flg == 0 && (app.joy & 50176L) == 0L))
                        {
                            app.itemIdx = (app.itemIdxSta = 0);
                            app.player_walk_end_flg_bk = 0;
                            this.chk_ply_spc_ctrl(app);
                            shared_data.sys_window_flg |= KEY_DIR_2;
                            int touch_x;
                            int touch_y;
                            // A tap within KEY_DIR_16 of the leader's centre, with more than one
                            // party member, arms the swap by storing the position in top_chg_x and
                            // top_chg_y. On a later frame without key or touch movement, with the
                            // last touch still on the leader, the hop starts with vertical speed
                            // pyon_spd_tbl[5][0]. Any movement input disarms it by setting -1.
                            if (app.top_chg_x != app.gchr_x[app.plyIdx] || app.top_chg_y != app.gchr_y[app.plyIdx])
                            {
                                touch_x = this.first_touch_pos_x[0];
                                touch_y = this.first_touch_pos_y[0];
                            }
                            else
                            {
                                touch_x = this.last_touch_pos_x[0];
                                touch_y = this.last_touch_pos_y[0];
                            }
                            // key_bit holds only the direction bits pressed this frame. With old =
                            // 64 and joy = 65, key_bit is 1. When sys_save[KEY_DIR_14] is 1 or
                            // less, touch_pos_chg_key may add bits from a touch, and a touch
                            // target switches auto-walk off.
                            int key_bit;
                            if (app.sys_save[KEY_DIR_14] > 1)
                            {
                                key_bit = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                            }
                            else
                            {
                                key_bit = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                this.touch_pos_chg_key(app, ref key_bit, mov_spd);
                                if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                {
                                    app.jidou_muki = -1;
                                }
                            }
                            if (key_bit != 0 || app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                            {
                                app.top_chg_x = -1;
                                app.top_chg_y = -1;
                            }
                            else
                            {
                                app.top_chg_flg = 0;
                                if (app.top_chg_x != app.gchr_x[app.plyIdx] || app.top_chg_y != app.gchr_y[app.plyIdx])
                                {
                                    if (touch_x != -1 && this.player_num_get(app) > 1 && this.get_distance(app.gchr_x[app.plyIdx] + KEY_DIR_16, app.gchr_y[app.plyIdx] + KEY_DIR_16, touch_x + app.scr_x, touch_y + app.scr_y) < KEY_DIR_16)
                                    {
                                        app.top_chg_x = app.gchr_x[app.plyIdx];
                                        app.top_chg_y = app.gchr_y[app.plyIdx];
                                    }
                                }
                                else if (touch_x != -1)
                                {
                                    if (this.get_distance(app.gchr_x[app.plyIdx] + KEY_DIR_16, app.gchr_y[app.plyIdx] + KEY_DIR_16, touch_x + app.scr_x, touch_y + app.scr_y) < KEY_DIR_16)
                                    {
                                        app.top_chg_flg = 1;
                                        app.gchr_object_z[app.plyIdx] = this.pyon_spd_tbl[5][0];
                                    }
                                    app.top_chg_x = -1;
                                    app.top_chg_y = -1;
                                }
                            }
                            // Movement input while zoomed is used up by the zoom reset, and the
                            // player doesn't move this frame.
                            if ((key_bit != 0 || (app.sys_save[KEY_DIR_14] <= 1 && this.touch_pos_x[0] != -1)) && this.layer_zoom[1] != 1f)
                            {
                                key_bit = 0;
                                app.joy = 0L;
                                this.efe_set(app, KEY_DIR_7, 3, 100, 0, 0);
                                this.pinch_flg = 0;
                                if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                {
                                    this.ply_next_pos_init(app);
                                }
                            }
                            else if ((key_bit & DEF_KEY_MOVE) == 0L && (app.joy & DEF_KEY_MOVE) != 0L && (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE))
                            {
                                mov_dir = app.mov_vec;
                            }
                            else
                            {
                                // dir_bit joins the bits still held with the new ones. Pairs give
                                // diagonals: 128 + 1 gives 5, 128 + 8 gives 6, 64 + 1 gives 4 and
                                // 64 + 8 gives 7. Single directions come only from new presses,
                                // checked in the order 128, 64, 1, 8. Holding 64 and adding 1
                                // gives 65, so 4. Holding 64 and adding 128 forms no pair, so the
                                // new 128 wins with 2.
                                int dir_bit = (int)((app.mov_joy_old & app.joy | key_bit) & DEF_KEY_MOVE);
                                if ((dir_bit & 128) != 0 && (dir_bit & 1) != 0)
                                {
                                    mov_dir = 5;
                                }
                                else if ((dir_bit & 128) != 0 && (dir_bit & 8) != 0)
                                {
                                    mov_dir = 6;
                                }
                                else if ((dir_bit & 64) != 0 && (dir_bit & 1) != 0)
                                {
                                    mov_dir = 4;
                                }
                                else if ((dir_bit & 64) != 0 && (dir_bit & 8) != 0)
                                {
                                    mov_dir = 7;
                                }
                                else if ((key_bit & 128) != 0)
                                {
                                    mov_dir = 2;
                                }
                                else if ((key_bit & 64) != 0)
                                {
                                    mov_dir = 0;
                                }
                                else if ((key_bit & 1) != 0)
                                {
                                    mov_dir = 1;
                                }
                                else if ((key_bit & 8) != 0)
                                {
                                    mov_dir = 3;
                                }
                                // Runs a quick save after movement stops. Each decoded step adds
                                // to game_q_save_flg and sets the wait to 1. The first frame
                                // without a direction uses up the wait, and the second saves in
                                // mode 3 if scr_hensu[261] is 0.
                                if (mov_dir == -1)
                                {
                                    if (this.game_q_save_wait > 0L)
                                    {
                                        this.game_q_save_wait -= 1L;
                                    }
                                    else if (this.game_q_save_flg > 0L && app.scr_hensu[261] == 0)
                                    {
                                        this.game_q_save_flg = 0L;
                                        this.game_save(app, this.now_get_game_time(app), 3);
                                    }
                                }
                                else
                                {
                                    this.game_q_save_flg += 1L;
                                    this.game_q_save_wait = 1L;
                                }
                            }
                            // When nothing else gave a direction, key_vect_get decodes the whole
                            // joy word. Only the low 32 bits of joy are kept in mov_joy_old for
                            // the next frame's comparison.
                            if (mov_dir == -1)
                            {
                                mov_dir = key_vect_get(app.joy);
                            }
                            app.mov_joy_old = (int)app.joy;
                            app.mov_vec = mov_dir;
                        }
                        // With auto-walk enabled in sys_save, the last direction stored in
                        // jidou_muki keeps the player walking. jidou_muki = -1, set when menus or
                        // events open, stops it.
                        if (mov_dir == -1 && app.sys_save[KEY_DIR_ANA_ALL2] != 0)
                        {
                            mov_dir = app.jidou_muki;
                        }
                        if (mov_dir >= 0)
                        {
                            // scr_flg[KEY_DIR_2] sets movKey = 1. While it is 1, the menu and
                            // action branches that require movKey == 0 stay closed.
                            if (app.scr_flg[KEY_DIR_2] != 0)
                            {
                                app.movKey = 1;
                            }
                            app.ply_srp_flg = 0;
                            // In fall state 2, diagonals are reduced by 4 (5 becomes 1, 7 becomes
                            // 3). Script KEY_DIR_MENU or ply_ent_flg cancels the move in either
                            // case.
                            if (app.ply_fal_flg == 2)
                            {
                                if (mov_dir > 3)
                                {
                                    mov_dir -= 4;
                                }
                                if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0)
                                {
                                    mov_dir = -1;
                                }
                            }
                            else if (app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0)
                            {
                                mov_dir = -1;
                            }
                            else if (app.gchr_move_muki[app.plyIdx] != mov_dir)
                            {
                                int face_dir = mov_dir;
                                if (mov_dir > 3)
                                {
                                    switch (mov_dir)
                                    {
                                        case 4:
                                            face_dir = 0;
                                            break;
                                        
                                        case 5:
                                        case 6:
                                            face_dir = 2;
                                            break;
                                        
                                        case 7:
                                            face_dir = 0;
                                            break;
                                    }
                                }
                                app.ply_fmov_muki[app.plyIdx] = (app.gchr_move_muki[app.plyIdx] = (sbyte)mov_dir);
                                app.gchr_muki[app.plyIdx] = (sbyte)face_dir;
                                if (this.player_old_mov == 0)
                                {
                                    mov_dir = -1;
                                    app.movKey = 0;
                                }
                            }
                            // The stored auto-walk direction can be -1 when the move was cancelled
                            // above, which stops auto-walk.
                            if (app.sys_save[KEY_DIR_ANA_ALL2] != 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
                            {
                                app.jidou_muki = (sbyte)mov_dir;
                            }
                        }
                        else
                        {
                            // With no direction, a step already in progress (movKey 1), a slide or
                            // a push keeps going. That sets bits 192 on the leader and lets the
                            // slide counter count down at the end of the method.
                            if (app.movKey == 1 || (srp_mov_flg != 0 && app.ply_srp_cnt > 0) || psh_mov_flg != 0)
                            {
                                app.gchr_flg[app.plyIdx] |= 192;
                                srp_dec_flg = 1;
                                // A slide moves at twice the step along gchr_move_muki. For a
                                // straight slide, the facing is turned to the slide direction
                                // unless it already faces that way or exactly backward. For move
                                // direction 1, backward is (1 + 2) & 3 = 3.
                                if (srp_mov_flg != 0)
                                {
                                    mov_spd = 60 / this.cel_move_cnt;
                                    mov_dir = app.gchr_move_muki[app.plyIdx];
                                    mov_spd *= 2;
                                    if (app.gchr_move_muki[app.plyIdx] <= 3)
                                    {
                                        int back_dir = (app.gchr_move_muki[app.plyIdx] + 2 & 3);
                                        if (app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx] && app.gchr_muki[app.plyIdx] != back_dir)
                                        {
                                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx];
                                        }
                                    }
                                }
                                else
                                {
                                    mov_dir = app.gchr_muki[app.plyIdx];
                                    mov_spd = 60 / this.cel_move_cnt;
                                }
                                // mov_srp_chk decides the step actually taken, and that step is
                                // used as both the pixel step and the speed for gctrl_gchr_move.
                                move_step = this.mov_srp_chk(app, app.plyIdx, mov_spd, (srp_mov_flg == 0) ? 1 : 0);
                                mov_spd = move_step;
                            }
                            app.gchr_stp_cnt[app.plyIdx] = 0;
                            app.ply_jmp_cnt = 0;
                        }
                        app.scr_hensu[242] = app.gchr_muki[app.plyIdx];
                        if (mov_dir >= 0)
                        {
                            // On cobweb, an even speed is halved and an odd one is divided by
                            // three with integer division, so 30 gives 15, 15 gives 5 and 7 gives
                            // 2.
                            if (this.cobweb_ctrl_cnt > 0 && this.cobweb_speed_down_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]) != -1)
                            {
                                if (mov_spd / 2 * 2 == mov_spd)
                                {
                                    mov_spd /= 2;
                                }
                                else
                                {
                                    mov_spd /= 3;
                                }
                            }
                            app.player_walk_end_flg = 1;
                            // Position correction runs only while the player is neither falling
                            // nor sliding.
                            if (app.ply_fal_flg == 0 && srp_mov_flg == 0)
                            {
                                this.ply_pos_correct(app, app.plyIdx, mov_spd);
                            }
                            int ply_old_x = app.gchr_x[app.plyIdx];
                            int ply_old_y = app.gchr_y[app.plyIdx];
                            app.move_add_muki = (sbyte)mov_dir;
                            int move_ret = this.gctrl_gchr_move(app, app.plyIdx, (sbyte)mov_dir, (short)move_step, 0, mov_spd, 1);
                            // On a move that returned 0, no change of position calls spc_key_set
                            // mode 4. A horizontal change sets map_top_obj_wind_flg to the
                            // direction plus one, from 1 to 8.
                            if (move_ret == 0)
                            {
                                if (app.gchr_x[app.plyIdx] == ply_old_x && app.gchr_y[app.plyIdx] == ply_old_y)
                                {
                                    this.spc_key_set(app, 0L, 0, 4);
                                }
                                if (app.gchr_x[app.plyIdx] != ply_old_x)
                                {
                                    app.map_top_obj_wind_flg = (sbyte)(mov_dir + 1);
                                }
                                // In touch mode 1, six blocked frames in a row drop the touch
                                // target.
                                if (app.sys_save[KEY_DIR_14] == 1 && app.gchr_x[app.plyIdx] == ply_old_x && app.gchr_y[app.plyIdx] == ply_old_y)
                                {
                                    app.ply_next_move_not_cnt++;
                                    if (app.ply_next_move_not_cnt > 5)
                                    {
                                        this.ply_next_pos_init(app);
                                        app.ply_next_move_not_cnt = 0;
                                    }
                                }
                                else
                                {
                                    app.ply_next_move_not_cnt = 0;
                                }
                                // The ahead probe runs only when no touch event started this frame
                                // (scr_move_flg 0) and the player is not in fall state 2, or
                                // action 11 is running.
                                if (app.scr_move_flg == 0)
                                {
                                    if (app.ply_fal_flg != 2 || app.ply_act_flg == 11)
                                    {
                                        // For the probe, gchr_x and gchr_y are moved to the object
                                        // position and gchr_spd to a probe speed. The speed is
                                        // three steps for diagonals 6 and 7 and two steps for
                                        // every other direction, so 30 or 45 when the step is 15.
                                        // The speed is restored at once, and the position through
                                        // back_x and back_y in the branches below.
                                        int spd = app.gchr_spd[app.plyIdx];
                                        int back_x = app.gchr_x[app.plyIdx];
                                        app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
                                        int back_y = app.gchr_y[app.plyIdx];
                                        app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
                                        int chk_spd;
                                        switch (app.move_add_muki)
                                        {
                                            case 3:
                                                chk_spd = app.gchr_spd[app.plyIdx] = (short)(60 / this.cel_move_cnt * 2);
                                                break;
                                            
                                            case 6:
                                            case 7:
                                                chk_spd = app.gchr_spd[app.plyIdx] = (short)(60 / this.cel_move_cnt * 3);
                                                break;
                                            
                                            case 4:
                                            case 5:
                                            default:
                                                chk_spd = app.gchr_spd[app.plyIdx] = (short)(60 / this.cel_move_cnt * 2);
                                                break;
                                        }
                                        sbyte chk_dir = (sbyte)mov_dir;
                                        int hit_atr = this.talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], chk_dir, 99);
                                        app.gchr_spd[app.plyIdx] = (short)spd;
                                        if (hit_atr >= 0)
                                        {
                                            // A hit within atrWlk[3] holds the player in place and
                                            // counts the frames spent pushing. The limit is 1 when
                                            // now_mov_flg is positive, otherwise 6 when japan is
                                            // set and 7 when not. It is 10 more when spc_key_info
                                            // is nonzero, and the total is then doubled, so 7
                                            // gives 14.
                                            if (app.atrWlk[3] > 0 && hit_atr <= app.atrWlk[3])
                                            {
                                                int wait_max;
                                                if (app.now_mov_flg > 0)
                                                {
                                                    if (gameSystem.japan)
                                                    {
                                                        wait_max = 1;
                                                    }
                                                    else
                                                    {
                                                        wait_max = 1;
                                                    }
                                                }
                                                else if (gameSystem.japan)
                                                {
                                                    wait_max = 6;
                                                }
                                                else
                                                {
                                                    wait_max = 7;
                                                }
                                                if (this.spc_key_info(app) != 0)
                                                {
                                                    wait_max += 10;
                                                }
                                                app.gchr_x[app.plyIdx] = (short)ply_old_x;
                                                app.gchr_y[app.plyIdx] = (short)ply_old_y;
                                                app.ply_fmov_x[app.plyIdx] = ply_old_x * 65536;
                                                app.ply_fmov_y[app.plyIdx] = ply_old_y * 65536;
                                                wait_max *= 2;
                                                // Below the limit, the counter goes up and the
                                                // object position stays at the old spot. Above
                                                // KEY_DIR_SC_UP, when srnd(app) & KEY_DIR_1 is 0,
                                                // spc_key_set mode 4 runs. Above 6, spc_key_chk
                                                // runs. If either clears spc_key_info, 10 is taken
                                                // off the counter, with a floor of 0.
                                                if (app.ply_hit_mv_cnt < wait_max)
                                                {
                                                    app.ply_hit_mv_cnt++;
                                                    if (app.ply_hit_mv_cnt > KEY_DIR_SC_UP && (this.srnd(app) & KEY_DIR_1) == 0)
                                                    {
                                                        if (this.spc_key_info(app) != 0)
                                                        {
                                                            this.spc_key_set(app, 0L, 0, 4);
                                                            if (this.spc_key_info(app) == 0)
                                                            {
                                                                app.ply_hit_mv_cnt -= 10;
                                                            }
                                                            if (app.ply_hit_mv_cnt < 0)
                                                            {
                                                                app.ply_hit_mv_cnt = 0;
                                                            }
                                                        }
                                                    }
                                                    else if (app.ply_hit_mv_cnt > 6 && this.spc_key_info(app) != 0)
                                                    {
                                                        this.spc_key_chk(app);
                                                        if (this.spc_key_info(app) == 0)
                                                        {
                                                            app.ply_hit_mv_cnt -= 10;
                                                        }
                                                        if (app.ply_hit_mv_cnt < 0)
                                                        {
                                                            app.ply_hit_mv_cnt = 0;
                                                        }
                                                    }
                                                    app.gchr_object_x[app.plyIdx] = (short)ply_old_x;
                                                    app.gchr_object_y[app.plyIdx] = (short)ply_old_y;
                                                }
                                                else
                                                {
                                                    // At the limit, one forced move of twice the probe
                                                    // speed is made at one step per tick. move_masu_flg
                                                    // is 1 only for that call and is then restored, and
                                                    // the counter starts again.
                                                    app.gchr_object_x[app.plyIdx] = (short)ply_old_x;
                                                    app.gchr_object_y[app.plyIdx] = (short)ply_old_y;
                                                    int move_masu_flg = app.move_masu_flg;
                                                    app.move_masu_flg = 1;
                                                    move_ret = this.gctrl_gchr_move(app, app.plyIdx, chk_dir, (short)(chk_spd * 2), 0, 60 / this.cel_move_cnt, 1);
                                                    app.move_masu_flg = (sbyte)move_masu_flg;
                                                    app.ply_hit_mv_cnt = 0;
                                                }
                                            }
                                            else if (app.atrWlk[5] > 0 && hit_atr <= app.atrWlk[5])
                                            {
                                                if (app.spc_key_on == 0 && !this.spike_chk(app))
                                                {
                                                    this.spc_key_set(app, app.joy & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / this.cel_move_cnt), 1);
                                                }
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)back_x;
                                                app.gchr_y[app.plyIdx] = (short)back_y;
                                            }
                                            else
                                            {
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)back_x;
                                                app.gchr_y[app.plyIdx] = (short)back_y;
                                            }
                                        }
                                        else
                                        {
                                            app.ply_hit_mv_cnt = 0;
                                            app.gchr_x[app.plyIdx] = (short)back_x;
                                            app.gchr_y[app.plyIdx] = (short)back_y;
                                            app.mini_map_wait = KEY_DIR_2;
                                            if (this.CanFootPrint(app, app.plyIdx))
                                            {
                                                gameSystem.FootPrint._list.Add(new gameSystem.FootPrint(this.GetFootPrintImage(app, app.plyIdx), app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        app.ply_hit_mv_cnt = 0;
                                    }
                                }
                                else
                                {
                                    app.ply_hit_mv_cnt = 0;
                                    if (app.gchr_x[app.plyIdx] != ply_old_x || app.gchr_y[app.plyIdx] != ply_old_y)
                                    {
                                        app.mini_map_wait = KEY_DIR_2;
                                    }
                                }
                            }
                            else
                            {
                                app.ply_hit_mv_cnt = 0;
                            }
                            // With bits 2 and 128 of scr_hensu[4000] set, the partner takes the
                            // same step in the same direction at the same speed, then runs its own
                            // update.
                            if ((app.scr_hensu[4000] & 2) != 0 && (app.scr_hensu[4000] & 128) != 0)
                            {
                                this.gctrl_gchr_move(app, app.ply_sub_num, (sbyte)mov_dir, (short)move_step, 0, mov_spd, 1);
                                this.player_main_sub(app, app.ply_sub_num);
                            }
                            // Bit SYS_KEY_BUTTON_ON of scr_hensu[4000], which can be set when a
                            // fall is detected above, feeds the new object position to ply_buf_chg
                            // after each move.
                            if ((app.scr_hensu[4000] & SYS_KEY_BUTTON_ON) != 0)
                            {
                                this.ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
                            }
                        }
                        // ply_nor_skill_button counts down to 0. For slot 0 it counts only while
                        // ply_nor_skill is 0, and for the other slots it always counts.
                        if ((app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0) || (app.ply_nor_skill_button != 0 && app.plyIdx != 0))
                        {
                            if (app.ply_nor_skill_button > 0)
                            {
                                app.ply_nor_skill_button--;
                            }
                        }
                    }
                }
            }
            // magTrg is used up here. The think branch below sets it, so it reaches the action
            // test on the next frame that runs this path.
            app.magTrg = 0;
            // The damaging-floor check is armed only with scr_hensu[304] at 0, no script lock, no
            // message wait, and the leader standing exactly on its object position, not partway
            // through a step.
            if (app.scr_hensu[304] == 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
            {
                app.dmg_yuka_chk = 2;
            }
            // When bits 2 and 4 of scr_hensu[4000] are both clear, the partner loses bits 192. For
            // slots 0 and 1, sub_idx and pair_idx are the two halves of the pair: ply_sub_num = 1
            // gives 1 and 0. If the pair has bit 8, the partner regains 192 and takes its facing.
            // A slide or push also gives it 192.
            if ((app.scr_hensu[4000] & 6) == 0)
            {
                app.gchr_flg[app.ply_sub_num] &= -193;
                int sub_idx = app.ply_sub_num & 1;
                int pair_idx = (sub_idx + 1 & 1);
                if ((app.gchr_flg[pair_idx] & 8) != 0)
                {
                    app.gchr_flg[sub_idx] |= 192;
                    app.gchr_muki[sub_idx] = app.gchr_muki[pair_idx];
                }
                if (app.ply_srp_cnt > 0 || psh_mov_flg != 0)
                {
                    app.gchr_flg[app.ply_sub_num] |= 192;
                }
            }
        }
        else
        {
            // While gctrl_gchr_think has control, a _KEY_DIR_SELECT press at the end of a walk
            // outside a town stores magTrg for the next normal frame.
            if (town_flg == 0 && app.player_walk_end_flg != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
            {
                app.magTrg = 1;
            }
            // A partner speed set during this frame moves the partner along chr_ind_muki, using
            // that speed as both the step and the speed.
            if (app.chr_ind_spd != 0)
            {
                this.gctrl_gchr_move(app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1);
                this.player_main_sub(app, app.ply_sub_num);
            }
            if (app.scr_flg[KEY_DIR_23] != 0)
            {
                this.ship_btn_ctrl(app, this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
            }
        }
        // The slide counter drops only on frames where a slide or step actually continued on the
        // no-direction path.
        if (srp_dec_flg != 0 && app.ply_srp_cnt > 0)
        {
            app.ply_srp_cnt--;
        }
        // A map group with -1 in column 0, or a nonzero all_chr_soubi_chk(app, 288, 0), turns the
        // floor check off. Otherwise four points near the feet are read on the layer in column 2.
        // i % 2 adds 0 or KEY_DIR_15 to x and i / 2 adds 0 or KEY_DIR_6 to y, in the order (0,0),
        // (dx,0), (0,dy), (dx,dy).
        if (app.dmg_yuka_chk != 0)
        {
            int dmg_hit = -1;
            int dmg_pos_x = 0;
            int dmg_pos_y = 0;
            int png_idx = this.gctrl_map_png_idx_get(app);
            int ptn_no = -1;
            if (gameSystem.map_dmg_ptn_tbl[png_idx, 0] != -1 && this.all_chr_soubi_chk(app, 288, 0) == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    ptn_no = this.map_ptn_no_get(app, app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + i % 2 * KEY_DIR_15, app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + i / 2 * KEY_DIR_6, gameSystem.map_dmg_ptn_tbl[png_idx, 2]);
                    // The first point whose pattern lies in the range from column 0 to column 1,
                    // both ends included, counts, and its cell is that point divided by 60. A
                    // point at (250, 130) lies in cell (4, 2).
                    if (ptn_no >= gameSystem.map_dmg_ptn_tbl[png_idx, 0] && ptn_no <= gameSystem.map_dmg_ptn_tbl[png_idx, 1])
                    {
                        dmg_hit = 1;
                        dmg_pos_x = (app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + i % 2 * KEY_DIR_15) / 60;
                        dmg_pos_y = (app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + i / 2 * KEY_DIR_6) / 60;
                        break;
                    }
                }
            }
            if (dmg_hit != -1)
            {
                // Damage is done once per cell. When nothing is remembered and party_dmg succeeds,
                // a sound and an effect play and the pattern and cell are kept. If party_dmg
                // returns 0, nothing is kept and the next armed frame tries again.
                if (app.yuka_dam_ptn == -1)
                {
                    if (this.party_dmg(app, -1, KEY_DIR_1) != 0)
                    {
                        this.snd_req_sub(app, KEY_DIR_2, 1);
                        this.efe_set(app, 1, 1, 1, 2, 0);
                        app.yuka_dam_ptn = (short)ptn_no;
                        app.yuka_dam_posx = (short)dmg_pos_x;
                        app.yuka_dam_posy = (short)dmg_pos_y;
                    }
                }
                else
                {
                    // While a cell is remembered, no damage is done. The memory is cleared only
                    // when none of the four points is still in that cell, so the next damaging
                    // cell hurts again.
                    dmg_hit = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (app.yuka_dam_posx == (app.gchr_x[app.plyIdx] + KEY_DIR_16 - KEY_DIR_1 + i % 2 * KEY_DIR_15) / 60 && app.yuka_dam_posy == (app.gchr_y[app.plyIdx] + KEY_DIR_ANA_ALL - KEY_DIR_1 + i / 2 * KEY_DIR_6) / 60)
                        {
                            dmg_hit = 1;
                            break;
                        }
                    }
                    if (dmg_hit == 0)
                    {
                        app.yuka_dam_posx = -1;
                        app.yuka_dam_posy = -1;
                        app.yuka_dam_ptn = -1;
                    }
                }
            }
            else
            {
                app.yuka_dam_ptn = -1;
                app.yuka_dam_posx = -1;
                app.yuka_dam_posy = -1;
            }
            // The check is armed again on each frame that meets the conditions above.
            app.dmg_yuka_chk = 0;
        }
        return ret;
    }
}
