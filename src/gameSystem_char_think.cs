/*
 * Runs one frame of a scripted character's behaviour, and handles footprint checks, image choice,
 * updates and drawing. gchr_think keeps all of its state in the GameLib arrays. It first moves,
 * pulses, rotates, hops or lifts a character that is still busy. Once the character is idle, it
 * reads the next entry of that character's movement script (the move_* arrays, indexed by the
 * script slot and move_pos_idx) and copies that entry's target, facing, flags, fades, effects and
 * sounds onto the character. move_char_exec_chk and move_char_exec drive the fixed-point alpha and
 * blend fades that a script entry starts. The footprint methods test map tile patterns under a
 * character and manage the shared FootPrint list.
 */
using UnityEngine;

public partial class  gameSystem {

    /// <summary>
    /// Returns the gchr_move_add result, which is 0 when nothing was in motion, or 2 when a
    /// push-end event is accepted by Scr_event_go_chk. The local result flag only decides whether
    /// the script-step phase runs this frame.
    /// </summary>
    private int gchr_think(gameSystem.GameLib app , int num , int flg)
    {
        // A value of 1 lets the second phase read the next script entry. The motion phase clears
        // it, and sets it again when a push finishes or when only an unbounded spin is still
        // active.
        int result = 1;
        // Gets the character's movement-script slot, or -1 when it has none; every script array
        // access below is guarded by that -1 test.
        int moveChrIdx = this.move_chr_chk(app, num);
        // The position from before this frame is saved before any movement happens, so later code
        // can compare the two.
        app.gchr_bef_x[num] = app.gchr_x[num];
        app.gchr_bef_y[num] = app.gchr_y[num];
        // Stays 0 unless the motion branch calls gchr_move_add, and it becomes the return value.
        int moveResult = 0;
        // Any one of these keeps the character in motion: it is not yet at its target, a hop is
        // packed in gchr_old_z, a pulse count is left, a rotation or angle cycle is running, an
        // alpha or blend fade is busy, or a z offset is still pending.
        if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num] || app.gchr_old_z[num] != 0 || app.gchr_add_pru_cnt[num] != 0 || app.gchr_rot_add[num] != 0 || app.gchr_ang_idx[num] != 0 || this.move_char_exec_chk(app, moveChrIdx, num) != 0 || app.gchr_add_z[num] != 0)
        {
            result = 0;
            moveResult = this.gchr_move_add(app, num);
            // gchr_stp_cnt is reset on every frame the character is in motion.
            app.gchr_stp_cnt[num] = 0;
            // For the player only: when gchr_move_add reports movement and no script lock or
            // message wait is active, with sys_save[51] nonzero, sys_save[28] above 1 and bit 1024
            // of joyTrg set, jidou_muki is set to -1.
            if (num == app.plyIdx && moveResult != 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.sys_save[51] != 0 && app.sys_save[28] > 1 && (app.joyTrg & 1024L) != 0L)
            {
                app.jidou_muki = -1;
            }
            // When the pushed character reaches its target, it runs sai_change_set (for spc 5 or
            // 6) and sp_chr_hensu_set. It then sets result so the push-end event in the second
            // phase runs this same frame.
            if (app.pshChr == num && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
            {
                if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
                {
                    this.sai_change_set(app, num);
                }
                this.sp_chr_hensu_set(app, num);
                result = 1;
            }
            // The pulse value alternates between 3 and 0, and the count drops on frames where it
            // is 0. Example with count 2 and pru 3: the values go 0, then 3 with count 1, then 0,
            // then 0 with count 0. Setting flag bit 4096 freezes the count.
            if (app.gchr_add_pru_cnt[num] != 0 && (app.gchr_flg[num] & 4096) == 0)
            {
                if (app.gchr_add_pru[num] == 0)
                {
                    app.gchr_add_pru_cnt[num]--;
                    if (app.gchr_add_pru_cnt[num] == 0)
                    {
                        app.gchr_add_pru[num] = 0;
                    }
                    else
                    {
                        app.gchr_add_pru[num] = 3;
                    }
                }
                else
                {
                    app.gchr_add_pru[num] = 0;
                }
            }
            // Values 1 and 3 turn the facing one step down, and any other nonzero value turns it
            // up.
            if (app.gchr_rot_add[num] != 0)
            {
                int rotDir = 1;
                if (app.gchr_rot_add[num] == 1 || app.gchr_rot_add[num] == 3)
                {
                    rotDir = -1;
                }
                int rotWait = 0;
                // With a frame count set, a turn happens only when the counter reaches that count.
                // Example with count 3 from 0: the counter goes 1 and 2 with no turn, then 3,
                // which turns and resets it to 0.
                if (app.gchr_rot_add_frame[num] != 0)
                {
                    rotWait = 1;
                    app.gchr_rot_add_frame_add[num] += 1;
                    if ((int)app.gchr_rot_add_frame_add[num] >= (int)app.gchr_rot_add_frame[num])
                    {
                        rotWait = 0;
                        app.gchr_rot_add_frame_add[num] = 0;
                    }
                }
                if (rotWait == 0)
                {
                    app.gchr_muki[num] += (sbyte)rotDir;
                }
                // Masking keeps the facing in 0..3, so a turn down from 0 wraps to 3.
                app.gchr_muki[num] &= 3;
                // A gchr_talk_flg of -1 means it is not tracked; any other value follows the
                // facing.
                if (app.gchr_talk_flg[num] != -1)
                {
                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                }
                // Rotations 1 and 2 end once the facing is back at gchr_rot_muki. Values of 3 or
                // more never stop here and keep spinning until the script changes them.
                if (app.gchr_muki[num] == app.gchr_rot_muki[num] && app.gchr_rot_add[num] < 3)
                {
                    app.gchr_rot_add[num] = 0;
                    app.gchr_rot_add_frame[num] = 0;
                }
            }
            // Index 1 steps the angle up and any other nonzero index steps it down. Each wrap to 0
            // uses one cycle. Example with gchr_ang_cnt 2: the angle goes 1,2,3,0,1,2,3,0 and
            // stops after 8 frames.
            if (app.gchr_ang_idx[num] != 0)
            {
                int angDir = 1;
                if (app.gchr_ang_idx[num] != 1)
                {
                    angDir = -1;
                }
                app.gchr_ang[num] += (sbyte)angDir;
                app.gchr_ang[num] &= 3;
                if (app.gchr_ang[num] == 0)
                {
                    app.gchr_ang_cnt[num]--;
                    if ((int)app.gchr_ang_cnt[num] <= 0)
                    {
                        app.gchr_ang_idx[num] = 0;
                    }
                }
            }
            // The fades move one step after the other motion updates.
            this.move_char_exec(app, moveChrIdx, num);
            // gchr_old_z packs a pyon_spd_tbl row times 10 plus a bounce count. When the sign bit
            // of gchr_flg is set, this block is skipped and the z-offset branch below is tried
            // instead.
            if (app.gchr_old_z[num] != 0 && (app.gchr_flg[num] & -2147483648) == 0)
            {
                // Example: a value of 23 gives row 2 with 3 bounces left.
                int pyonIdx = (int)app.gchr_old_z[num] / 10;
                int pyonCnt = (int)app.gchr_old_z[num] % 10;
                int rotStep = 0;
                // gchr_rot_add_frame_add acts as a step counter here, so the hop advances once
                // every gchr_rot_add_frame frames. Example with 2: the counter goes 0 (step), then
                // 1, then wraps to 0, so the hop steps every second frame.
                if (app.gchr_rot_add_frame_add[num] == 0)
                {
                    rotStep = 1;
                }
                app.gchr_rot_add_frame_add[num] += 1;
                if ((int)app.gchr_rot_add_frame_add[num] >= (int)app.gchr_rot_add_frame[num])
                {
                    app.gchr_rot_add_frame_add[num] = 0;
                }
                if (rotStep != 0)
                {
                    // During a hop, gchr_bef_z holds the spin direction: 1 turns down, and any
                    // other nonzero value turns up.
                    if (app.gchr_bef_z[num] != 0)
                    {
                        int rotDir = 1;
                        if (app.gchr_bef_z[num] == 1)
                        {
                            rotDir = -1;
                        }
                        app.gchr_muki[num] += (sbyte)rotDir;
                        app.gchr_muki[num] &= 3;
                    }
                    // gchr_object_z is the vertical speed. Column 1 of the row slows it each step,
                    // and the speed is added to the height.
                    app.gchr_object_z[num] -= (sbyte)this.pyon_spd_tbl[pyonIdx][1];
                    app.gchr_z[num] += (int)app.gchr_object_z[num];
                    // On landing, the height is clamped to 0 and one bounce is used. A bounce left
                    // relaunches at the stored start speed gchr_make_z; otherwise row and count
                    // become 0.
                    if (app.gchr_z[num] <= 0)
                    {
                        app.gchr_z[num] = 0;
                        pyonCnt--;
                        if (pyonCnt > 0)
                        {
                            app.gchr_object_z[num] = app.gchr_make_z[num];
                        }
                        else
                        {
                            pyonIdx = (pyonCnt = 0);
                            app.gchr_rot_add_frame_add[num] = 0;
                        }
                        // Repacks the row and count. Example: row 2 with 2 bounces left stores 22,
                        // and a value of 0 ends the hop.
                        app.gchr_old_z[num] = (sbyte)(pyonIdx * 10 + pyonCnt);
                    }
                }
            }
            else if (app.gchr_add_z[num] != 0)
            {
                // Moves the height toward the remaining offset by gchr_add_zspd per frame and
                // clamps the last step. Example: an offset of 10 at speed 4 moves by 4, 4, then 2.
                int restZ = (int)(app.gchr_add_z[num] - app.gchr_add_zspd[num]);
                int stepZ = (int)app.gchr_add_zspd[num];
                if (stepZ > 0 && restZ < 0)
                {
                    stepZ = (int)app.gchr_add_z[num];
                    restZ = 0;
                }
                else if (stepZ < 0 && restZ > 0)
                {
                    stepZ = (int)app.gchr_add_z[num];
                    restZ = 0;
                }
                app.gchr_z[num] += (int)((sbyte)stepZ);
                app.gchr_add_z[num] = (sbyte)restZ;
            }
            else if (moveChrIdx != -1 && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && app.gchr_add_pru_cnt[num] == 0 && (app.gchr_rot_add[num] == 0 || app.gchr_rot_add[num] >= 3) && app.gchr_ang_idx[num] == 0)
            {
                // This is reached at the target with no pulse, no angle cycle, and either no
                // rotation or only an unbounded spin. On a moving yuka with a nonzero offset, the
                // current script entry is rewritten to the present target.
                int yukaIdx = this.mov_yuka_ctrl_idx_get(app, num);
                if (yukaIdx != -1 && (app.mov_yuka_x[yukaIdx] != 0 || app.mov_yuka_y[yukaIdx] != 0))
                {
                    app.move_pos_x[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] = app.gchr_object_x[num];
                    app.move_pos_y[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] = app.gchr_object_y[num];
                }
                // The script may advance only once no alpha or blend fade is running.
                if (this.move_char_exec_chk(app, moveChrIdx, num) == 0)
                {
                    result = 1;
                }
            }
            // The encounter check runs only for the player standing at its target and not on a
            // mov_yuka.
            if (num == app.plyIdx && app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] && this.mov_yuka_chk(app, app.plyIdx) == 0)
            {
                this.encounter_chk(app);
            }
        }
        // Second phase: reads the next script step. It is skipped while bit 2 of gchr_flg is set.
        if (result != 0 && (app.gchr_flg[num] & 2) == 0)
        {
            // Move types 10 to 13 reissue a move in gchr_move_muki at gchr_spd on every idle
            // frame.
            if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= 13)
            {
                this.gctrl_gchr_move(app, num, app.gchr_move_muki[num], 60, 1, (int)app.gchr_spd[num], 60);
            }
            // Ends a push. Facing 1 becomes 0, pshChr is cleared, and an event at the target is
            // searched for.
            if (app.pshChr == num)
            {
                if (app.gchr_muki[num] == 1)
                {
                    app.gchr_muki[num] = 0;
                }
                app.pshChr = -1;
                int eventIdx = this.chr_idx_search(app, num, app.gchr_object_x[num], app.gchr_object_y[num], 0);
                if (eventIdx != -1)
                {
                    app.scr_flg[10] = 2;
                    // Example: spc 5 with image 90 gives an offset of 2, so scr_hensu[13] becomes
                    // 7.
                    if (app.gchr_spc[num] == 5 || app.gchr_spc[num] == 6)
                    {
                        int saiOfs = (int)(app.gchr_image_num[num] - 88);
                        app.scr_hensu[13] = (short)(5 + saiOfs);
                    }
                    else
                    {
                        app.scr_hensu[13] = 3;
                    }
                    app.scr_hensu[11] = (short)num;
                    // An accepted event returns 2 at once, so no script step runs this frame.
                    if (this.Scr_event_go_chk(app, (short)eventIdx))
                    {
                        return 2;
                    }
                }
            }
            // Clears bit 512 (-513 is its complement).
            app.gchr_flg[num] &= -513;
            // The script is read only while the character is not on a moving yuka.
            if (moveChrIdx != -1 && this.mov_yuka_chk(app, num) == 0)
            {
                // The wait loaded from the previous entry delays the next entry by one frame per
                // call.
                if ((int)app.move_wait_time[moveChrIdx] > 0)
                {
                    app.move_wait_time[moveChrIdx]--;
                }
                else if ((int)app.move_pos_idx[moveChrIdx] < (int)app.move_pos_cnt[moveChrIdx])
                {
                    // Records whether this entry did more than set a target. A nonzero value stops
                    // the script from being killed right after its last entry.
                    int changed = 0;
                    // Only the target is set here; the first phase walks toward it on later
                    // frames.
                    app.gchr_object_x[num] = app.move_pos_x[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                    app.gchr_object_y[num] = app.move_pos_y[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                    if (num == app.plyIdx)
                    {
                        app.ply_old_x = app.gchr_object_x[num];
                        app.ply_old_y = app.gchr_object_y[num];
                    }
                    // A nonzero move_jmp places the character on the target at once instead of
                    // walking it there.
                    if (app.move_jmp[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        app.gchr_x[num] = app.move_pos_x[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        app.gchr_y[num] = app.move_pos_y[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        this.gctrl_play_pos_set(app, num);
                        if (num == app.plyIdx && app.scr_hensu[261] == 0)
                        {
                            app.q_save_flg = true;
                        }
                        int viewIdx = this.v2_chr_view_chk(app, num);
                        if (viewIdx != -1)
                        {
                            // Leaving the view's bounds clears scr_flg[13] before char_view_change
                            // runs.
                            if ((int)app.v2_scr_min_x[viewIdx] > (int)app.gchr_x[num] || (int)app.v2_scr_max_x[viewIdx] < (int)app.gchr_x[num] || (int)app.v2_scr_min_y[viewIdx] > (int)app.gchr_y[num] || (int)app.v2_scr_max_y[viewIdx] < (int)app.gchr_y[num])
                            {
                                app.scr_flg[13] = 0;
                            }
                            this.char_view_change(app, num);
                            changed = 1;
                        }
                    }
                    // Speed and angle are copied from every entry, even one that has no other
                    // settings.
                    app.gchr_spd[num] = app.move_spd[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                    app.gchr_ang[num] = app.move_ang[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                    // The facing is applied when bit 128 of gchr_flg is clear or bit 8 of
                    // gchr_flg2 is set.
                    if ((app.gchr_flg[num] & 128) == 0 || (app.gchr_flg2[num] & 8) != 0)
                    {
                        // A facing of 127 turns the character toward its new target, and only when
                        // it is not already standing there.
                        if (app.move_muki[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] == 127)
                        {
                            if (app.gchr_x[num] != app.move_pos_x[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] || app.gchr_y[num] != app.move_pos_y[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]])
                            {
                                short deg = this.sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.gchr_object_x[num], app.gchr_object_y[num]);
                                // Adding 45 before dividing by 90 rounds to the nearest quarter.
                                // Example: 100 degrees gives 145/90 = 1, and 330 degrees gives
                                // 375/90 = 4, which masks to 0.
                                app.gchr_muki[num] = (sbyte)((int)(deg + 45) / 90 & 3);
                                if (app.gchr_talk_flg[num] != -1)
                                {
                                    app.gchr_talk_flg[num] = app.gchr_muki[num];
                                }
                                this.gctrl_play_muki_set(app, num);
                                changed = 1;
                            }
                        }
                        else
                        {
                            app.gchr_muki[num] = app.move_muki[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                            if (app.gchr_talk_flg[num] != -1)
                            {
                                app.gchr_talk_flg[num] = app.gchr_muki[num];
                            }
                            this.gctrl_play_muki_set(app, num);
                            changed = 1;
                        }
                    }
                    // Loads this entry's wait, which the countdown above uses before the next
                    // entry.
                    app.move_wait_time[moveChrIdx] = app.move_wait[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                    if (app.move_flg_set[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        // Entry flags are ORed in. When bit 32 is among them, set_hit_atr is
                        // called with the old position and size.
                        app.gchr_flg[num] |= (int)app.move_flg_set[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        if ((app.move_flg_set[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] & 32) != 0)
                        {
                            this.set_hit_atr(app, app.gchr_old_x[num], app.gchr_old_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
                            changed = 1;
                        }
                    }
                    if (app.move_flg_clr[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        app.gchr_flg[num] &= ~(int)app.move_flg_clr[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        changed = 1;
                    }
                    if (app.move_pyon_cnt[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        // Starts a hop: sets the packed row and count, takes the start speed from
                        // column 0, and reads the spin direction from move_pyon_rot. By default it
                        // steps every frame.
                        app.gchr_old_z[num] = (sbyte)app.move_pyon_cnt[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        int pyonIdx = (int)app.gchr_old_z[num] / 10;
                        app.gchr_object_z[num] = (app.gchr_make_z[num] = (short)((sbyte)this.pyon_spd_tbl[pyonIdx][0]));
                        app.gchr_bef_z[num] = (sbyte)app.move_pyon_rot[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        app.gchr_rot_add_frame[num] = 1;
                        app.gchr_rot_add_frame_add[num] = 0;
                        if (app.move_pyon_rot_frame[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                        {
                            app.gchr_rot_add_frame[num] = (sbyte)app.move_pyon_rot_frame[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        }
                        changed = 1;
                    }
                    else if (app.move_pyon_rot[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        // With no hop, a nonzero move_pyon_rot starts a rotation, and the value 5
                        // ends any current one. The start facing becomes gchr_rot_muki, so a
                        // bounded turn stops after a full circle.
                        if (app.move_pyon_rot[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 5)
                        {
                            app.gchr_rot_add[num] = app.move_pyon_rot[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        }
                        else
                        {
                            app.gchr_rot_add[num] = 0;
                        }
                        if (app.gchr_talk_flg[num] != -1)
                        {
                            app.gchr_rot_muki[num] = (sbyte)app.gchr_talk_flg[num];
                            app.gchr_muki[num] = (sbyte)app.gchr_talk_flg[num];
                        }
                        else
                        {
                            app.gchr_rot_muki[num] = app.gchr_muki[num];
                        }
                        app.gchr_rot_add_frame[num] = 0;
                        if (app.move_pyon_rot_frame[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                        {
                            app.gchr_rot_add_frame[num] = (sbyte)app.move_pyon_rot_frame[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                            // Priming the counter to the frame count makes the first call turn at
                            // once. Otherwise the stop check would still see the start facing on
                            // that first waiting frame and end the turn before it began.
                            app.gchr_rot_add_frame_add[num] = (sbyte)app.move_pyon_rot_frame[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        }
                        changed = 1;
                    }
                    if (app.move_draw_ofx[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        // Draw offsets add to the current ones rather than replacing them.
                        app.gchr_ofs_x[num] += app.move_draw_ofx[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        changed = 1;
                    }
                    if (app.move_draw_ofy[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        app.gchr_ofs_y[num] += app.move_draw_ofy[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        changed = 1;
                    }
                    if (app.move_ang_cnt[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        // Starts an angle cycle. A move_ang of 3 picks the decreasing direction,
                        // and the angle restarts from 0, overriding the value copied above.
                        app.gchr_ang_cnt[num] = (sbyte)app.move_ang_cnt[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        app.gchr_ang_idx[num] = 1;
                        if (app.move_ang[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] == 3)
                        {
                            app.gchr_ang_idx[num] = 2;
                        }
                        app.gchr_ang[num] = 0;
                        changed = 1;
                    }
                    if (app.move_pru_cnt[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        app.gchr_add_pru_cnt[num] = (sbyte)app.move_pru_cnt[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        app.gchr_add_pru[num] = 3;
                        changed = 1;
                    }
                    // An alpha of -1 leaves transparency alone. Clearing the speed first stops any
                    // running fade even when the target is already reached.
                    if (app.move_alpha[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != -1)
                    {
                        sbyte alpha = app.move_alpha[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        sbyte alphaTime = app.move_alpha_time[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        app.move_alpha_spd[moveChrIdx] = 0;
                        if (alphaTime <= 0)
                        {
                            app.gchr_alpha[num] = alpha;
                        }
                        else if (app.gchr_alpha[num] != (int)alpha)
                        {
                            // The fade uses 12 fractional bits. Example: from 100 to 0 over 10
                            // frames gives a speed of -409600/10 = -40960, so the fade ends after
                            // 10 calls.
                            app.move_alpha_obj[moveChrIdx] = (int)((int)alpha << 12);
                            app.move_alpha_now[moveChrIdx] = (int)((int)app.gchr_alpha[num] << 12);
                            app.move_alpha_spd[moveChrIdx] = (app.move_alpha_obj[moveChrIdx] - app.move_alpha_now[moveChrIdx]) / (int)alphaTime;
                            changed = 1;
                        }
                    }
                    if (app.move_blend_add[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != -1)
                    {
                        // Works like the alpha setup. A time of 0 or less applies the count and
                        // number at once; otherwise the count is stepped in 12-bit fixed point by
                        // move_char_exec.
                        app.move_blend_add_base[moveChrIdx] = app.move_blend_add[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        sbyte blendTime = app.move_blend_add_time[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        app.move_blend_add_cnt_max[moveChrIdx] = (int)((int)app.move_blend_add_cnt[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] << 12);
                        app.move_blend_add_cnt_now[moveChrIdx] = 0;
                        app.move_blend_add_spd[moveChrIdx] = 0;
                        if (blendTime <= 0)
                        {
                            app.gchr_blend_add_cnt[num] = app.move_blend_add_cnt[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                            app.gchr_blend_add_num[num] = app.move_blend_add[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        }
                        else
                        {
                            app.move_blend_add_cnt_now[moveChrIdx] = (int)((int)app.gchr_blend_add_cnt[num] << 12);
                            app.move_blend_add_spd[moveChrIdx] = (app.move_blend_add_cnt_max[moveChrIdx] - ((int)app.gchr_blend_add_cnt[num] << 12)) / (int)blendTime;
                            changed = 1;
                        }
                    }
                    if (app.move_pos_z[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]] != 0)
                    {
                        // Starts a z offset, consumed by the gchr_add_z branch of the motion
                        // phase.
                        app.gchr_add_z[num] = (sbyte)app.move_pos_z[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        app.gchr_add_zspd[num] = (sbyte)app.move_zspd[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]];
                        changed = 1;
                    }
                    // Bytes are masked to 0..255. Type 17 packs bytes 6, 5 and 3 into one 24-bit
                    // value. Types 11 and 12 combine byte pairs (3 with 6, and 2 with 5) as low
                    // and high bytes. Example: byte 2 = 4 and byte 5 = 1 give 260.
                    if (app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][0] != 0 && app.scr_flg[136] != 2)
                    {
                        int efePara3;
                        int efePara2;
                        if ((int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][0] & 255)) == 17)
                        {
                            efePara3 = ((int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][6] & 255)) << 16 | (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][5] & 255)) << 8 | (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][3] & 255)));
                            efePara2 = (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][2] & 255));
                        }
                        else if ((int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][0] & 255)) == 12 || (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][0] & 255)) == 11)
                        {
                            efePara3 = (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][3] & 255)) + ((int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][6] & 255)) << 8);
                            efePara2 = (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][2] & 255)) + ((int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][5] & 255)) << 8);
                        }
                        else
                        {
                            efePara3 = (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][3] & 255));
                            efePara2 = (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][2] & 255));
                        }
                        this.efe_set(app, (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][0] & 255)), (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][1] & 255)), efePara2, efePara3, (int)((char)(app.move_efe_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][4] & 255)));
                    }
                    // A first byte of 99 skips the sound request.
                    if (app.move_snd_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][0] != 99)
                    {
                        this.scr_snd_req(app, (int)((char)(app.move_snd_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][0] & 255)), (int)((char)(app.move_snd_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][1] & 255)));
                    }
                    // The loop runs once. A first value of -1 skips the flag or variable set.
                    for (int p = 0; p < 1; p++)
                    {
                        if (app.move_fset_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][p][0] != -1)
                        {
                            this.scr_flg_set(app, (int)app.move_fset_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][p][0], (int)app.move_fset_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][p][1]);
                        }
                        if (app.move_hset_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][p][0] != -1)
                        {
                            this.scr_hensu_set(app, (int)app.move_hset_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][p][0], (int)app.move_hset_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][p][1]);
                        }
                    }
                    for (int p = 0; p < 1; p++)
                    {
                        short cmd = app.move_cmd_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][p][0];
                        // Command 86 sets a vibration time; other commands are ignored.
                        if (cmd == 86)
                        {
                            this.vib_time_set(app, (int)app.move_cmd_para[moveChrIdx][(int)app.move_pos_idx[moveChrIdx]][p][1]);
                        }
                    }
                    // The index advances after the entry is fully applied.
                    app.move_pos_idx[moveChrIdx]++;
                    // The script is killed now only when this entry changed nothing, it does not
                    // loop, no wait is pending, no entries are left, and the character already
                    // stands at its target.
                    if (changed == 0 && app.move_lop_flg[moveChrIdx] == 0 && (int)app.move_wait_time[moveChrIdx] == 0 && (int)app.move_pos_idx[moveChrIdx] >= (int)app.move_pos_cnt[moveChrIdx] && (int)app.gchr_object_x[num] == app.gchr_x[num] && (int)app.gchr_object_y[num] == app.gchr_y[num])
                    {
                        this.move_chr_kill(app, num);
                    }
                }
                else if (app.move_lop_flg[moveChrIdx] != 0)
                {
                    // A looping script restarts from entry 0 once its last wait has run out; a
                    // non-looping one is killed.
                    app.move_pos_idx[moveChrIdx] = 0;
                }
                else
                {
                    this.move_chr_kill(app, num);
                }
            }
        }
        return moveResult;
    }
    private int move_char_exec_chk(gameSystem.GameLib app, int moveChrIdx, int num)
    {
        // Reports 1 while an alpha or blend fade is running. gchr_think uses this to keep the
        // character busy and hold back the script.
        int busy = 0;
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0)
            {
                busy = 1;
            }
            else if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                busy = 1;
            }
        }
        return busy;
    }
    private void move_char_exec(gameSystem.GameLib app, int moveChrIdx, int num)
    {
        // Advances one fade per call. Alpha returns early, so a blend fade waits until the alpha
        // fade ends.
        if (moveChrIdx != -1)
        {
            if (app.move_alpha_spd[moveChrIdx] != 0)
            {
                app.move_alpha_now[moveChrIdx] += app.move_alpha_spd[moveChrIdx];
                // An overshoot in either direction is clamped to the target, and the speed is
                // cleared, which ends the fade.
                if ((app.move_alpha_spd[moveChrIdx] < 0 && app.move_alpha_now[moveChrIdx] <= app.move_alpha_obj[moveChrIdx]) || (app.move_alpha_spd[moveChrIdx] > 0 && app.move_alpha_now[moveChrIdx] >= app.move_alpha_obj[moveChrIdx]))
                {
                    app.move_alpha_now[moveChrIdx] = app.move_alpha_obj[moveChrIdx];
                    app.move_alpha_spd[moveChrIdx] = 0;
                }
                // Drops the 12 fractional bits. Example: 368640 / 4096 gives 90.
                app.gchr_alpha[num] = (sbyte)((float)app.move_alpha_now[moveChrIdx] / 4096f);
                return;
            }
            if (app.move_blend_add_spd[moveChrIdx] != 0)
            {
                app.move_blend_add_cnt_now[moveChrIdx] += app.move_blend_add_spd[moveChrIdx];
                if ((app.move_blend_add_spd[moveChrIdx] < 0 && app.move_blend_add_cnt_now[moveChrIdx] <= app.move_blend_add_cnt_max[moveChrIdx]) || (app.move_blend_add_spd[moveChrIdx] > 0 && app.move_blend_add_cnt_now[moveChrIdx] >= app.move_blend_add_cnt_max[moveChrIdx]))
                {
                    app.move_blend_add_cnt_now[moveChrIdx] = app.move_blend_add_cnt_max[moveChrIdx];
                    app.move_blend_add_spd[moveChrIdx] = 0;
                }
                // The blend number is copied along with the count on every step.
                app.gchr_blend_add_cnt[num] = (sbyte)((float)app.move_blend_add_cnt_now[moveChrIdx] / 4096f);
                app.gchr_blend_add_num[num] = app.move_blend_add_base[moveChrIdx];
            }
        }
    }


    /*********
    * 足跡処理
    *********/
    //足跡チェック
    private bool CanFootPrint(gameSystem.GameLib app,int idx)
    {
        // Returns true only on even pattern frames with no pulse, when image 7 is not used and
        // scr_flg[37] is not 5. The image must be 1 to 37 or 43 (but not 20), with flag bit
        // 1073741824 clear, and one of four sampled tiles must fall in a range listed for the map
        // group.
        int ctype = app.gchr_image_num[idx];

        if (app.gchr_ptn_cnt[idx] % 2 != 0) return false;
        if (app.gchr_add_pru_cnt[idx] != 0) return false;
        if (ctype == 7) return false;
        if (app.scr_flg[37] == 5) return false;

        if (ctype >= 1 && ctype <= 37 || ctype == 43)
        {
            if (ctype != 20)
            {
                if ((app.gchr_flg[idx] & 1073741824) == 0)
                {
                    int mid = gctrl_map_png_idx_get(app);
                    bool res = false;
                    // A first entry of -1 marks a group with no ranges, and the result stays
                    // false.
                    if (this.ashiato_pt_tbl[mid][0] != -1)
                    {
                        int i;
                        int count;
                        int j;
                        int[] pt = new int[4];
                        // Samples the corners of a 29 by 20 box below the character: (15,35),
                        // (44,35), (15,55) and (44,55) from its position.
                        for (j = 0; j < 4; j++) pt[j] = map_ptn_no_get(app, app.gchr_x[idx] + 15 + (j % 2) * 29, app.gchr_y[idx] + 35 + (j >> 1) * 20 , 0);
                        // Entries are read as inclusive low and high pairs, so an odd trailing
                        // entry is ignored.
                        count = this.ashiato_pt_tbl[mid].Length >> 1;
                        for (i = 0; i < count; i++)
                        {
                            for (j = 0; j < 4; j++)
                            if (pt[j] >= this.ashiato_pt_tbl[mid][i*2] && pt[j] <= this.ashiato_pt_tbl[mid][i*2+1])
                                {
                                    // This break leaves only the inner loop, and the check below
                                    // leaves the outer one.
                                    res = true; break;
                                }
                            if (res) break;
                        }
                    }
                    return res;
                }
            }
        }
        return false;
    }
    //足跡画像取得
    private int GetFootPrintImage(gameSystem.GameLib app, int idx)
    {
        int ctype = app.gchr_image_num[idx];
        // The base image is 318, or 322 in two cases. When no lock or message wait is active,
        // scr_hensu[1058] = 2 selects it; otherwise images 4 and 36 do.
        int image = 318;

        if (!this.Scr_lock_chk(app) && app.scr_msg_wait == 0)
        {
            if (app.scr_hensu[1058] == 2) image = 322;
        }
        else if (ctype == 4 || ctype == 36) image = 322;

        // Facings 1 and 3 add 2, and an odd FootPrint.cnt adds 1. Example: 322 + 2 + 1 = 325.
        if (app.gchr_muki[idx] == 1 || app.gchr_muki[idx] == 3) image += 2;
        if (FootPrint.cnt) image++;
        return image;
    }
    //足跡制御
    private void RunFootPrint()
    {
        // Runs every footprint, then removes ended ones in one pass after the loop.
        bool del = false;
        foreach (FootPrint fp in FootPrint._list)
        {
            fp.Run();
            del |= fp.endFlag;
        }
        if (del) FootPrint.Remove();
        // cnt toggles only on calls where FootPrint.count is nonzero, and count is reset each
        // call. This alternates the image offset in GetFootPrintImage.
        if (FootPrint.count > 0)
        {
            if (FootPrint.cnt)
            {
                FootPrint.cnt = false;
            }
            else
            {
                FootPrint.cnt = true;
            }
        }
        FootPrint.count = 0;
    }
    //足跡描画
    private void DrawFootPrint(gameSystem.GameLib app)
    {
        int x, y;
        foreach (FootPrint fp in FootPrint._list)
        {
            // Converts world to screen coordinates: subtracts the scroll, adds the map write
            // offsets (plus the stop error offset on x) and subtracts the screen offsets.
            x = fp.x - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
            y = fp.y - app.scr_y + app.map_write_ofy - screen_ofy;

            draw_ptn_sub2(app, fp.image, x + 12, y + 32, 100, 100, 0, fp.alpha, 100, 0, 0, 0, 0, 0, 0);
        }
    }

    /* 画像グループ別 足跡の付くパターン範囲 (下限, 上限) の組; -1 は無し */
    private short[][] ashiato_pt_tbl = fill_rows(MAP_NUM_MAX, fill_tbl(1, (short)-1));
}
