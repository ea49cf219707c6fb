/*
 * Builds one frame of the overlays: cock_wrt reads the layer bits in flg and draws each requested
 * layer in a fixed order. The layers are the battle status strip, the screen tint and mini map,
 * the menus, item or skill targeting, the battle result, the shop screen, bust-up portraits, the
 * message window and the script text. Several blocks clear bits of flg before later blocks test
 * them, so the order of the blocks decides what is suppressed. For example, name input and
 * tougijyou remove 0x408, which hides the message text and window. The return value gathers the
 * bits of the layers handled, plus whatever app.clrDrw holds when the call ends. The global japan
 * flag picks the Japanese or the English tables and strings in every block.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public partial class gameSystem
{
    // Extra bust-up parts per character (bupChr): pattern offsets of parts 1 and 2 from the
    // portrait id (-1: none), then the x/y offsets of part 1 and of part 2.
    private short[][] bup_add_parts_ofs_tbl = new short[][]
    {
        new short[] { -1, -1, 0, 0, 0, 0 }, new short[] { -1, -1, 0, 0, 0, 0 }, new short[] { -1, -1, 0, 0, 0, 0 },
        new short[] { -1, -1, 0, 0, 0, 0 }, new short[] { -1, -1, 0, 0, 0, 0 }, new short[] { -1, -1, 0, 0, 0, 0 },
        new short[] { -1, -1, 0, 0, 0, 0 }, new short[] { -1, -1, 0, 0, 0, 0 }, new short[] { -1, -1, 0, 0, 0, 0 },
        new short[] { -1, -1, 0, 0, 0, 0 }, new short[] { -1, -1, 0, 0, 0, 0 }, new short[] { -1, -1, 0, 0, 0, 0 },
    };
    // Replies of characters 1 to 4 to a stat-adjust item, two lines per pre_item_para_chg_tbl row.
    private string[][] pre_response_tbl = new string[][] { new string[] { "", "" }, new string[] { "", "" }, new string[] { "", "" }, new string[] { "", "" } };
    /// <summary>
    /// English counterpart of pre_response_tbl, read instead of it when japan is false, with the
    /// same [genFlg - 1][(selOptSta &lt;&lt; 1) + cnt] indexing. With four rows of two entries
    /// each, genFlg must be 1 to 4 and selOptSta 0 to stay in bounds.
    /// </summary>
    private string[][] e_pre_response_tbl = new string[][] { new string[] { "", "" }, new string[] { "", "" }, new string[] { "", "" }, new string[] { "", "" } };

    /// <summary>
    /// Draws the overlays selected by the bits of flg and returns rcFlg, the bits of the layers it
    /// handled ORed with app.clrDrw. Bits are tested in a fixed order, and some blocks strip bits
    /// from the local flg so that later blocks skip. For example, bit 0x4000000 removes 0x428
    /// before the menu, message window and message text blocks are reached.
    /// </summary>
    private int cock_wrt(GameLib app, int flg)
    {
        // Collects one bit per handled layer. Some layers report a bit other than the one that
        // triggered them, such as menu_exec reporting 8 for request 0x10.
        int rcFlg = 0;
        int nOfs;
        // Number of party panels in one row. It centres both the battle status strip and the
        // targeting panels; for example, with 3 panels the battle strip starts at x 480 - 387 - 2
        // = 91.
        int len = leader_num_get(app);
        int cnt;
        int a;
        // Cleared first so that the value ORed into the result at the end only carries what is set
        // during this call.
        app.clrDrw = 0;
        // Reset every frame before any layer is drawn.
        app.draw_name_flg = false;
        // Bit 1 has no drawing of its own here; it is only reported back.
        if ((flg & 1) != 0)
        {
            rcFlg |= 1;
        }
        if ((flg & 2) != 0)
        {
            // The battle status strip appears only in game phases 20 to 22, and only while there
            // is no battle result, no btl_jump of 1 and no battle end.
            if ((app.gamPha == 20) ||
                (app.gamPha == 21) ||
                (app.gamPha == 22))
            {
                if (((app.btl_result_flg == false) &&
                     (!(app.btl_jump == 1))) &&
                    (app.btl_end_flg == false))
                {
                    // In battle phases 8 and 9 a full-screen window goes behind the strip. It
                    // starts at -5 - screen_ofy and is 650 + 2 * screen_ofy high, so the vertical
                    // screen offset is covered too; with screen_ofy 20 it spans y -25 to 665.
                    if ((app.btl_pha == 9) ||
                        (app.btl_pha == 8))
                    {
                        window_draw(app, 0, -5 - screen_ofy, 960, 650 + (screen_ofy * 2), 7, 11, 100);
                    }
                    // The y position rises by 70 pixels per unit of command_ini_wait_time, so the
                    // strip slides into place as that wait runs down. At a wait of 0 it sits at
                    // -screen_ofy.
                    ply_stat_one_draw_sub(app, 480 - (len * 129) - (len - 1), -screen_ofy - (app.command_ini_wait_time * 70), 1);
                    // Counts down once per frame while the strip is drawn and stops at 0.
                    if (app.draw_stat_str_chg_tim != 0)
                    {
                        app.draw_stat_str_chg_tim--;
                    }
                }
            }
            // With the status strip shown, bit 8 is taken out of flg. The message window block
            // further down then only draws if scr_msg_win_put_flg is set, and bit 8 is still
            // reported as handled.
            if ((flg & 8) != 0)
            {
                flg = flg & ~8;
                rcFlg |= 8;
            }
            rcFlg |= 2;
        }
        if ((flg & 0x400) != 0)		// 0x400: the message text (msg_flg_tbl; name input clears 0x408)
        {
            // Message codes are processed here, ahead of every other layer. This still happens on
            // frames where the battle result later removes 0x400 and skips the text drawing.
            scr_msg_code_set(app);
            // Only the low 7 bits of efe_draw_flg are compared, so bit 0x80 does not change the
            // outcome. For effect kinds 1, 2, 3, 8, 11, 14 and 15, bit 8 is removed from flg while
            // mov_next_flg is false, which hides the message window box.
            if ((((app.efe_draw_flg & 0x7f) == 2) ||
                 ((app.efe_draw_flg & 0x7f) == 3)) ||
                    (((app.efe_draw_flg & 0x7f) == 1) ||
                    ((app.efe_draw_flg & 0x7f) == 14)) ||
                    (((app.efe_draw_flg & 0x7f) == 15) ||
                    ((app.efe_draw_flg & 0x7f) == 8)) ||
                    ((app.efe_draw_flg & 0x7f) == 0xb))
            {
                if (app.mov_next_flg == false)
                {
                    flg = flg & ~8;
                }
            }
            rcFlg |= 0x400;
        }
        // A full-screen tint in phases 13 and 0x1a while scr_flg[0xec] is nonzero. Bit 0x1000 of
        // cptDrw suppresses both the tint and the mini map below it.
        if ((app.scr_flg[0xec] != 0) &&
            ((app.gamPha == 13) ||
            (app.gamPha == 0x1a)))
        {
            if ((app.cptDrw & 0x1000) == 0)
            {
                // Only the tint fill uses alpha_mode scr_flg[0xec] - 1. It is put back to 0 right
                // after the fade step, so later drawing is not affected.
                shared_data.alpha_mode = ((sbyte)((app.scr_flg[0xec] - 0x1)));
                // The tint colour is a packed script value. Its low byte is red, the next byte is
                // green and the third byte is blue.
                nOfs = sint_get(app, app.scr_hensu, 0x106);
                // scr_flg[0xf0] is a percentage turned into an alpha of 0 to 255; for example 50
                // gives 50 * 255 / 100 = 127 after integer division.
                var color = new Color32((byte)nOfs, (byte)(nOfs >> 8), (byte)(nOfs >> 16), (byte)((app.scr_flg[0xf0] * 0xff) / 0x64));
                // Repacks the Color32 into the int layout fillRectRGB takes: red in the low byte,
                // alpha in the top byte.
                fillRectRGB(0, 0, 960, 640, color.r | (color.g << 8) | (color.b << 16) | (color.a << 24), 0, 1);
                // Fade of the tint alpha over data_FlgHalfDrawAlphaWait frames. Index 240 is the
                // same scr_flg[0xf0] read above for the alpha, so each step changes the alpha of
                // the next frame's fill.
                if (app.data_FlgHalfDrawAlphaWait > 0)
                {
                    // On the last frame of the fade the alpha snaps to the target
                    // data_FlgHalfDrawAlphaObj, so rounding in the running value cannot leave it
                    // short. A target of 0 also clears scr_flg[0xec], which turns the tint off.
                    if (app.data_FlgHalfDrawAlphaWait == 1)
                    {
                        app.scr_flg[240] = ((sbyte)app.data_FlgHalfDrawAlphaObj);
                        if (app.scr_flg[240] == 0)
                        {
                            app.scr_flg[0xec] = 0;
                        }
                    }
                    else
                    {
                        // The running value is fixed point with 4096 per alpha step. For example,
                        // a work value of 50 * 4096 with an add of -4096 gives 49 on this frame.
                        app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
                        app.scr_flg[240] = ((sbyte)(app.data_FlgHalfDrawAlphaWork / 4096f));
                    }
                    app.data_FlgHalfDrawAlphaWait--;
                }
                shared_data.alpha_mode = 0;
                // The mini map is nested in the tint branch, so it appears only while
                // scr_flg[0xec] is nonzero. It also needs no open menu, an unlocked script, no
                // message wait and scr_hensu[0x12d] at zero.
                if (((app.mnuFlg == 0) &&
                    Scr_lock_chk(app) == false) &&
                    ((app.scr_msg_wait == 0) &&
                    (app.scr_hensu[0x12d] == 0)))
                {
                    mini_map_draw(app);
                }
            }
        }
        // A solid full-screen fill in phases 13 and 0x1a, skipped while a menu is open: black for
        // scr_flg[0x3b] value 2, white for value 4. It is drawn after the tint, so it covers it.
        if ((((app.scr_flg[0x3b] == 2) ||
            (app.scr_flg[0x3b] == 4)) &&
            ((app.gamPha == 13) ||
            (app.gamPha == 0x1a))))
        {
            if (app.mnuFlg == 0)
            {
                if (app.scr_flg[0x3b] == 2)
                {
                    __setColor(app, 0);
                }
                else
                {
                    __setColor(app, 0xffffff);
                }
                _fillRect(0, 0, 960, 640);
            }
        }
        // Removes 0x400 (message text), 0x20 (menu and portraits) and 8 (message window) before
        // kakin_menu_draw receives flg. This keeps all of those layers off for the rest of the
        // frame.
        if ((flg & 0x4000000) != 0)
        {
            flg = flg & ~0x428;
            kakin_menu_draw(app, flg);
            rcFlg |= 0x4000000;
        }
        // 0x20 is the open menu (mnuFlg KEY_DIR_18) and 0x10 an open sub-menu on top of it.
        if (((flg & 0x20) != 0) && (app.kakin_shop_flg == 0))
        {
            // The menu receives the current flg. It reports 0x10 only when bit 8 has not been set
            // or has already been stripped by an earlier block.
            menu_main_draw(app, 0, flg);
            if ((flg & 8) == 0)
            {
                rcFlg |= 0x10;
            }
        }
        if ((flg & 0x10) != 0)
        {
            // The open sub-menu is handled by menu_exec and reported through bit 8 rather than
            // 0x10.
            menu_exec(app, 1);
            rcFlg |= 8;
        }
        // Any of bits 0x80, 0x2000 and 0x10000000 opens the item or skill targeting overlay. All
        // three bits are reported together at the end of the block, even if only one was
        // requested.
        if ((flg & 0x10002080) != 0)
        {
            string tbuf;
            int loop_cnt;
            int a_mask = 0x199980;
            // Evaluates to (0x199980 * 100 + 0xe666) / 0xffff = 2560 with integer division. That
            // value is passed as the fourth argument of draw_ptn_sub2 for the row background.
            int mask = (((a_mask * 0x64) + 0xe666) / 0xffff);
            int x = 0;
            int y = 0;
            // There can be more panels than one row holds, so x wraps with cnt % len at a spacing
            // of 0x102. With len 3 the panels sit at x 94, 352 and 610, and a fourth panel returns
            // to 94; all of them use y 540.
            loop_cnt = tairetu_num_get(app);
            for (cnt = 0; cnt < loop_cnt; cnt++)
            {
                x = 480 - (len * 0x80) - (len - 1) + (((cnt % len) * 0x102));
                y = 540;
                nOfs = 0x1000;
                a = 0;
                // A panel is highlighted when it is the selected target, when team mode selects
                // its column, or when item mode 6 or 2 targets everyone. This only takes effect if
                // sys_save[0x11] is nonzero; modes 6 and 2 then force the highlight on regardless
                // of that setting.
                if (((app.selUse == cnt) || ((app.team_use_mode != 0) && (app.selUse == (cnt % len)))) || ((app.item_use_mode == 6) || (app.item_use_mode == 2)))
                {
                    if (app.sys_save[0x11] != 0)
                    {
                        a = 1;
                    }
                }
                // The background pattern is drawn only for panels of the first row.
                if (cnt < len)
                {
                    draw_ptn_sub2(app, 0x7f, x, y, mask, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                }
                if ((app.item_use_mode == 6) || (app.item_use_mode == 2))
                {
                    ply_stat_one_draw(app, x, y, btl_tidx_get2(app, cnt), 6, 1);
                }
                else
                {
                    ply_stat_one_draw(app, x, y, btl_tidx_get2(app, cnt), 6, a);
                }
                // In item modes 5 and 6 the panel of show_chr gets a frame. Its size and offset
                // depend on where tairetu_idx_get places scr_hensu[0x41a + cnt] in the formation
                // and, for places 0 to 2, on whether scr_hensu[0x41d + place] is -1.
                if ((app.item_use_mode == 5) || (app.item_use_mode == 6))
                {
                    if (cnt == app.show_chr)
                    {
                        nOfs = tairetu_idx_get(app, app.scr_hensu[0x41a + cnt]);
                        if ((nOfs != -1) && (nOfs < 3))
                        {
                            if (app.scr_hensu[0x41d + nOfs] == -1)
                            {
                                window_draw(app, x, y, 0x6f, 0x5f, 0, 0xb, 100);
                            }
                            else
                            {
                                window_draw(app, x, y, 0x60, 0x1f, 0, 0xb, 100);
                            }
                        }
                        else
                        {
                            // Reached when the place is -1 or 3 or more. A result of -1 keeps the
                            // small frame at the panel corner; 3 or more shifts it by 0x1f across
                            // and 0x2f down.
                            if (nOfs < 3)
                            {
                                window_draw(app, x, y, 0x60, 0x1f, 0, 0xb, 100);
                            }
                            else
                            {
                                window_draw(app, x + 0x1f, y + 0x2f, 0x60, 0x1f, 0, 0xb, 100);
                            }
                        }
                    }
                }
            }
            // While use_item_wait_cnt is nonzero, an "ran out" notice replaces the confirmation
            // windows. It dims the top 0x220 rows and shows red text: item modes 1 and 2 name the
            // used-up item, and the others report missing MP.
            if (app.use_item_wait_cnt != 0)
            {
                fillRectRGB(0, 0, 960, 0x220, 0x7f000000, 0, 1);
                window_draw(app, 0x8, 0xcd, 0x3b0, 230, 2, 1, 100);
                setFont(0, 0x10);
                __setColor(app, 0xff0000);
                setShadowColor(app, 0);
                // japan selects Japanese strings and tables; every text block below branches the
                // same way.
                if (japan)
                {
                    if ((app.item_use_mode == 1) ||
                        (app.item_use_mode == 2))
                    {
                        tbuf = string.Format("{0}を使い切りました。", item_nam_tbl[(int)(app.use_item_num)]);
                        drawString_sub(app, tbuf, 480, 307, 9);
                    }
                    else
                    {
                        drawString_sub(app, "ＭＰが足りなくなりました。", 480, 307, 9);
                    }
                }
                else
                {
                    if ((app.item_use_mode == 1) || (app.item_use_mode == 2))
                    {
                        tbuf = string.Format("{0} used up.", e_item_nam_tbl[(int)(app.use_item_num)]);
                        drawString_sub(app, tbuf, 480, 307, 9);
                    }
                    else
                    {
                        drawString_sub(app, "Insufficient MP.", 480, 307, 9);
                    }
                }
                // The continue arrow bobs 0 to 4 pixels down, advancing one pixel every 4 ticks of
                // sysTim. For example, sysTim 22 gives 22 / 4 % 5 = 0, so y is 355.
                draw_ptn(app, 0xe1, 860, 355 + ((app.sysTim / 4) % 5));
                // The whole screen, including the offset margins, becomes one tap area for
                // KEY_DIR_1 to dismiss the notice.
                sys_key_req(KEY_DIR_1, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                // The font size set for the notice is put back to 10 so later text is not drawn
                // large.
                setFont(0, 10);
            }
            else
            {
                // The dimmed confirmation is skipped entirely while another dialog is open.
                if (app.dialogFlg == 0)
                {
                    fillRectRGB(0, 0, 960, 0x216, 0x7f000000, 0, 1);
                    // Modes 6 and 2 show a two-choice window. The cursor is selUse, or -1 when
                    // max_use_flg is 2, so no choice is marked.
                    if ((app.item_use_mode == 6) || (app.item_use_mode == 2))
                    {
                        cnt = app.selUse;
                        if (app.max_use_flg == 2)
                        {
                            cnt = -1;
                        }
                        // For items whose first data field is 6, a per-item flag at
                        // scr_hensu[0xe07 + (id - 0x3e)] decides which question to ask. When it is
                        // 0, the fixed question of row 0x3d is shown; otherwise row 0x3e's
                        // question is paired with a second line showing a level.
                        if (item_dat_tbl[(int)(app.use_item_num)][0] == 6)
                        {
                            if (app.scr_hensu[0xe07 + (app.use_item_num - 0x3e)] == 0)
                            {
                                if (japan)
                                {
                                    sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[0x3d], menu_sel_ans_str_tbl[0x3d], 2, cnt, 14, 0);
                                }
                                else
                                {
                                    sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[0x3d], e_menu_sel_ans_str_tbl[0x3d], 2, cnt, 14, 0);
                                }
                            }
                            else
                            {
                                string[] menu_sel_cmd_tmp_tbl = new string[2];
                                if (japan)
                                {
                                    menu_sel_cmd_tmp_tbl[0] = menu_sel_str_tbl[0x3e][0];
                                    // The displayed level is the stored value plus one; for
                                    // example, a stored 4 at scr_hensu[0xe2d + (id - 0x3e)] shows
                                    // as level 5. The name table is indexed from item id 0x3e as
                                    // well.
                                    menu_sel_cmd_tmp_tbl[1] = string.Format("現在の{0}のＬＶ{1}", get_pname_chg(app,
                                        otomon_name[app.use_item_num - 0x3e]), get_str_large_num(app,
                                        (app.scr_hensu[0xe2d + (app.use_item_num - 0x3e)] + 1), 1));
                                }
                                else
                                {
                                    menu_sel_cmd_tmp_tbl[0] = e_menu_sel_str_tbl[0x3e][0];
                                    menu_sel_cmd_tmp_tbl[1] = string.Format("{0}: Lv. {1}", get_pname_chg(app,
                                        e_otomon_name[app.use_item_num - 0x3e]), get_str_large_num(app,
                                        (app.scr_hensu[0xe2d + (app.use_item_num - 0x3e)] + 1), 1));
                                }

                                if (japan)
                                {
                                    sel_window_draw(app, 8, 0xcd, menu_sel_cmd_tmp_tbl, menu_sel_ans_str_tbl[0x3e], 2, cnt, 14, 0);
                                }
                                else
                                {
                                    sel_window_draw(app, 8, 0xcd, menu_sel_cmd_tmp_tbl, e_menu_sel_ans_str_tbl[0x3e], 2, cnt, 14, 0);
                                }
                            }
                        }
                        else if ((app.item_use_mode == 2) && (item_dat_tbl[(int)(app.use_item_num)][2] == 0x1b))
                        {
                            if (japan)
                            {
                                sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[20], menu_sel_ans_str_tbl[20], 2, cnt, 14, 0);
                            }
                            else
                            {
                                sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[20], e_menu_sel_ans_str_tbl[20], 2, cnt, 14, 0);
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[11], menu_sel_ans_str_tbl[11], 2, cnt, 14, 0);
                            }
                            else
                            {
                                sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[11], e_menu_sel_ans_str_tbl[11], 2, cnt, 14, 0);
                            }
                        }
                    }
                    else if ((flg & 0x10000000) != 0)
                    {
                        if (app.genFlg != 0)
                        {
                            window_draw(app, 8, 0xcd, 0x3b0, 230, 2, 0, 100);
                            a = 0;
                            // The sign of selOpt picks the value passed to menu_bup_draw_sub: 3
                            // when positive, 1 when negative, 0 when zero.
                            if (app.selOpt > 0)
                            {
                                a = 3;
                            }
                            else if (app.selOpt < 0)
                            {
                                a = 1;
                            }
                            menu_bup_draw_sub(app, 12, 0xd3, app.genFlg, 5, a, 0, 0, -1, 0, 0);
                            __setColor(app, 0xffffff);
                            setShadowColor(app, 0);
                            drawString_sub(app, get_chr_name(app, app.genFlg), 0x119, 250, 8);
                            for (cnt = 0; cnt < 2; cnt++)
                            {
                                if (japan)
                                {
                                    drawString_sub(app, get_pname_chg(app, pre_response_tbl[app.genFlg - 1][(app.selOptSta << 1) + cnt]), 0x119, 0x11c + (cnt * 0x14), 8);
                                }
                                else
                                {
                                    drawString_sub(app, get_pname_chg(app, e_pre_response_tbl[app.genFlg - 1][(app.selOptSta << 1) + cnt]), 0x119, 0x11c + (cnt * 0x14), 8);
                                }
                            }
                            draw_ptn(app, 0xd4, 0x11a, 0x164);
                            draw_ptn(app, 0xd5, 0x1d4, 0x164);
                            // The gauge shows the character's stored value at scr_hensu[0x199 +
                            // genFlg - 1] plus the pending genCnt, clamped to 0 to 200. For
                            // example, 190 + 15 shows 200, and 10 - 20 shows 0.
                            a = app.scr_hensu[0x199 + app.genFlg - 1] + app.genCnt;
                            if (a < 0)
                            {
                                a = 0;
                            }
                            else if (a > 0xc8)
                            {
                                a = 200;
                            }
                            stat_gage_draw(app, a, 200, 0x146, 0x16b, 4);
                            draw_kazu_str_sub(app, a, 1, 0x224, 0x16a, 1, 8, 0x2a);
                            // The continue arrow and a full-width key 1 area appear only when
                            // selEqu equals 0x270f and genCnt has reached selOpt.
                            if ((app.selEqu == 0x270f) && (app.genCnt == app.selOpt))
                            {
                                draw_ptn(app, 0xe1, 860, 355 + ((app.sysTim / 4) % 5));
                                sys_key_req(1, -screen_ofx, 0, screen_width, 640, 1, 2);
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[0x18], menu_sel_ans_str_tbl[0], app.player_max, app.selUse, 14, 0);
                            }
                            else
                            {
                                sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[0x18], e_menu_sel_ans_str_tbl[0], app.player_max, app.selUse, 14, 0);
                            }
                        }
                    }
                    else
                    {
                        // The remaining case picks one target, with the cursor on selUse, or none
                        // when max_use_flg is 2.
                        cnt = app.selUse;
                        if (app.max_use_flg == 2)
                        {
                            cnt = -1;
                        }
                        // Items with effect codes 0x11 to 0x17, 0x47, 0x4a or 0x4b allow all
                        // player_max rows. Every other item greys out the rows beyond the current
                        // party count.
                        if (((((item_dat_tbl[(int)(app.use_item_num)][2] >= 0x11) &&
                            (item_dat_tbl[(int)(app.use_item_num)][2] < 0x18)) ||
                            (item_dat_tbl[(int)(app.use_item_num)][2] == 0x4a)) ||
                            (item_dat_tbl[(int)(app.use_item_num)][2] == 0x4b)) ||
                            ((item_dat_tbl[(int)(app.use_item_num)][2] == 0x47) ||
                            (item_dat_tbl[(int)(app.use_item_num)][2] == 0x17)))
                        {
                            if (japan)
                            {
                                sel_window_draw(app, 0, 0xcd, menu_sel_str_tbl[10], menu_sel_ans_str_tbl[10], app.player_max, cnt, 14, 0);
                            }
                            else
                            {
                                sel_window_draw(app, 0, 0xcd, e_menu_sel_str_tbl[10], e_menu_sel_ans_str_tbl[10], app.player_max, cnt, 14, 0);
                            }
                        }
                        else
                        {
                            // One flag per row, 1 meaning not selectable; with len 3 the table is
                            // {0, 0, 0, 1, 1, 1}.
                            int[] unuse_flg_tbl = new int[6];
                            nOfs = 0;
                            for (; nOfs < 6; nOfs++)
                            {
                                if (nOfs < len)
                                {
                                    unuse_flg_tbl[nOfs] = 0;
                                }
                                else
                                {
                                    unuse_flg_tbl[nOfs] = 1;
                                }
                            }
                            if (japan)
                            {
                                sel_window_draw_sub(app, 0, 0xcd, menu_sel_str_tbl[10], menu_sel_ans_str_tbl[10], unuse_flg_tbl, app.player_max, cnt, 14, 0, 0, 0, 1);
                            }
                            else
                            {
                                sel_window_draw_sub(app, 0, 0xcd, e_menu_sel_str_tbl[10], e_menu_sel_ans_str_tbl[10], unuse_flg_tbl, app.player_max, cnt, 14, 0, 0, 0, 1);
                            }
                        }
                    }
                    // The single-use and maximum-use toggle appears only when max_use_flg is
                    // nonzero and for item modes 1 and 2. The icon of the current mode is framed
                    // by the 80 by 80 window. The other mode's icon is the one registered as a tap
                    // key: key 7 at 0x341 while max_use_mode is 0, and key 6 at 0x2dd otherwise.
                    if (app.max_use_flg != 0)
                    {
                        if ((app.item_use_mode == 1) || (app.item_use_mode == 2))
                        {
                            if (app.max_use_mode == 0)
                            {
                                draw_ptn_sub(app, 70, 0x341, 0xd9, 100, 100, 0);
                                sys_key_req(7, 0x341, 0xd9, get_ptn_width(app, 70), get_ptn_height(app, 70), 1, 2);
                                __setColor(app, 0xffffff);
                                setShadowColor(app, 0);
                                if (japan)
                                {
                                    drawString_sub(app, "単品使用モード", 0x2dd, 0x125, 8);
                                }
                                else
                                {
                                    drawString_sub(app, "Single Use", 0x2dd, 0x125, 8);
                                }
                                // The framed icon is drawn at 100 percent, except when max_use_flg
                                // is 2 and sys_save[0x11] is set. In that case icade_col_par_get
                                // supplies the value instead.
                                nOfs = 100;
                                if ((app.max_use_flg == 2) && (app.sys_save[0x11] != 0))
                                {
                                    nOfs = icade_col_par_get();
                                }
                                draw_ptn_sub2(app, 0x3d, 0x2dd, 0xd9, 100, 100, 0, 100, nOfs, 0, 0, 0, 0, 0, 0);
                                window_draw(app, 0x2d7, 0xd3, 80, 80, 5, 11, 100);
                            }
                            else
                            {
                                draw_ptn_sub(app, 0x3d, 0x2dd, 0xd9, 100, 100, 0);
                                sys_key_req(6, 0x2dd, 0xd9, get_ptn_width(app, 0x3d), get_ptn_height(app, 0x3d), 1, 2);
                                __setColor(app, 0xffffff);
                                setShadowColor(app, 0);
                                if (japan)
                                {
                                    drawString_sub(app, "全品使用モード", 0x2dd, 0x125, 8);
                                }
                                else
                                {
                                    drawString_sub(app, "Maximum Use", 0x2dd, 0x125, 8);
                                }
                                nOfs = 100;
                                if ((app.max_use_flg == 2) && (app.sys_save[0x11] != 0))
                                {
                                    nOfs = icade_col_par_get();
                                }
                                draw_ptn_sub2(app, 70, 0x341, 0xd9, 100, 100, 0, 100, nOfs, 0, 0, 0, 0, 0, 0);
                                window_draw(app, 0x33b, 0xd3, 80, 80, 5, 11, 100);
                            }
                        }
                    }
                }
                // The strip showing the item or skill in use is drawn on every frame of this
                // block, including under the ran-out notice, at x 0x126 and y 0x1b5.
                nOfs = 0x126;
                a = 0x1b5;
                window_draw(app, nOfs, a, 0x185, 0x4a, 2, 0, 100);
                __setColor(app, 0xffffff);
                setShadowColor(app, 0);
                if ((app.item_use_mode == 1) || (app.item_use_mode == 2))
                {
                    draw_ptn_sub2(app, get_item_icon(app.use_item_num), nOfs + 7, a + 3, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    // Item counts live in two ranges of scr_flg: ids below 0x153 at 0x294 + id,
                    // and higher ids at 0x258 + (id - 0x153). For example, id 0x154 reads
                    // scr_flg[0x259].
                    if (app.use_item_num < 0x153)
                    {
                        cnt = app.scr_flg[0x294 + app.use_item_num];
                    }
                    else
                    {
                        cnt = app.scr_flg[0x258 + (app.use_item_num - 0x153)];
                    }
                    draw_kazu_str_sub(app, cnt, 1, nOfs + 0x15c, a + 11, 1, 8, 3);
                    if (japan)
                    {
                        drawString_sub(app, item_nam_tbl[(int)(app.use_item_num)], nOfs + 0x44, a + 11, 8);
                    }
                    else
                    {
                        drawString_sub(app, e_item_nam_tbl[(int)(app.use_item_num)], nOfs + 0x44, a + 11, 8);
                    }
                }
                else
                {
                    // In the skill modes use_item_num holds a skill, drawn for the character
                    // show_chr.
                    skill_data_draw(app, nOfs + 8, a, app.show_chr, app.use_item_num, 100, -1);
                }
            }
            rcFlg |= 0x10002080;
        }
        if ((flg & 0x800) != 0)
        {
            // Draws the battle result; the text suppression that follows it is explained below.
            btl_draw_result(app);
            // Clearing 0x400 skips scr_msg_draw and scr_name_draw further down. scr_msg_code_set
            // in the earlier 0x400 block has already run for this frame, because it comes before
            // this point.
            flg = flg & ~0x400;
            rcFlg |= 0x800;
        }
        if ((flg & 4) != 0)
        {
            // Bit 4 hands drawing to the battle skill and item menu.
            btl_skill_item_menu(app);
            rcFlg |= 4;
        }
        if ((flg & 0x40000) != 0)
        {
            // Tougijyou takes over the screen: 0x408 is removed, so neither the message window nor
            // the script text or name is drawn later this frame.
            flg = flg & ~0x408;
            tougijyou_draw(app);
            rcFlg |= 0x40000;
        }
        if ((flg & 0x10000) != 0)
        {
            flg = flg & ~0x408;
            // Name input is drawn with argument 0 after the same 0x408 removal as tougijyou.
            name_input_draw(app, 0);
            rcFlg |= 0x10000;
        }
        // The shop screen. shop_mode decides the currency and wording: 0 and 1 use gold, 4 uses
        // coins and 8 uses kakin_dat_get. A nonzero shop_sel_flg opens the quantity or
        // confirmation overlays and, from 21 on, the result message.
        if ((flg & 0x1000) != 0)
        {
            int check_y;
            int lc_cnt;
            cnt = 0;
            // Indexed by shop_mode in the quantity question, so modes 0 to 4 get their verb. Mode
            // 8 never reads these tables because its question text is fixed.
            string[] buyButtonLabel = new string[6]
            {
                        "購入", "売却", "強化", "生成", "交換", string.Empty
            };
            string[] sellButtonLabel = new string[2]
            {
                "全選択", "売却"
            };
            string[] en_buyButtonLabel = new string[6]
            {
                    "Buy" ,"Sell", "Upgrade", "Synthesize", "Exchange", string.Empty
            };
            string[] en_sellButtonLabel = new string[2]
            {
                "Select All", "Sell"
            };
            // Six items per page. check_y is reused later to hold an owned count.
            lc_cnt = 6;
            check_y = 0x66;
            string menu_sel_str = string.Empty;

            int buteBg;
            int buteX;
            int buteW;
            int butaColIdx;
            int butaY;
            int all_buy_num = 0;
            int keta;
            int chk_num;
            // Column values for page_window_draw; sell screens with a nonzero shop_sell_type use
            // the narrower 7 and 12.
            int buy_sel_x = 14;
            int buy_sel_xw = 22;
            if ((app.shop_mode == 1) && (app.shop_sell_type != 0))
            {
                buy_sel_x = 7;
                buy_sel_xw = 12;
            }
            if (isKakinShop(app))
            {
                drawKakinShopBack(app);
            }
            else
            {
                draw_menu_back(app);
            }
            window_draw(app, 6, 0x66, 0x3b4, 0x4a, 2, 0, 100);
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            // The wallet line at the bottom right: gold from scr_hensu 0x134 for modes 0 and 1,
            // coins from 0xff for mode 4, and kakin_dat_get inside a small window for mode 8.
            if ((app.shop_mode == 0) || (app.shop_mode == 1))
            {
                __setColor(app, 0xffba00);
                if (japan)
                {
                    drawString_sub(app, "所持金", 0x246, 0x241, 8);
                    __setColor(app, 0xffffff);
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 0x134), 1, 0x312, 0x241, 1, 8, 2);
                    __setColor(app, 0xffba00);
                    drawString_sub(app, "Ｇ", 0x327, 0x241, 8);
                }
                else
                {
                    __setColor(app, 0xffba00);
                    drawString_sub(app, "Gold: ", 0x246, 0x241, 8);
                    __setColor(app, 0xffffff);
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 0x134), 1, 0x312, 0x241, 1, 8, 2);
                    __setColor(app, 0xffba00);
                    drawString_sub(app, " ", 0x327, 0x241, 8);
                }
            }
            else if (app.shop_mode == 4)
            {
                if (japan)
                {
                    __setColor(app, 0xffba00);
                    drawString_sub(app, "所持コイン", 0x246, 0x241, 8);
                    __setColor(app, 0xffffff);
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 0xff), 1, 0x312, 0x241, 1, 8, 2);
                    __setColor(app, 0xffba00);
                    drawString_sub(app, "枚", 0x329, 0x241, 8);
                }
                else
                {
                    __setColor(app, 0xffba00);
                    drawString_sub(app, "Coins: ", 0x246, 0x241, 8);
                    __setColor(app, 0xffffff);
                    draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 0xff), 1, 0x312, 0x241, 1, 8, 2);
                    __setColor(app, 0xffba00);
                    drawString_sub(app, " ", 0x329, 0x241, 8);
                }
            }
            else if (app.shop_mode == 8)
            {
                if (japan)
                {
                    __setColor(app, 0xffba00);
                    window_draw(app, 0x273, 0x245, 0xc2, 30, 1, 3, 100);
                    if (japan)
                    {
                        draw_ptn(app, 0x125, 0x28f, 0x251);
                    }
                    else
                    {
                        draw_ptn_sub(app, 0x125, 0x28f, 0x253, 90, 90, 0);
                    }
                    __setColor(app, 0xffffff);
                    draw_kazu_str_sub(app, kakin_dat_get(app), 1, 770, 0x255, 1, 8, 5);
                }
                else
                {
                    __setColor(app, 0xffba00);
                    window_draw(app, 0x273, 0x245, 0xc2, 30, 1, 3, 100);
                    if (japan)
                    {
                        draw_ptn(app, 0x125, 0x28f, 0x251);
                    }
                    else
                    {
                        draw_ptn_sub(app, 0x125, 0x28f, 0x253, 90, 90, 0);
                    }
                    __setColor(app, 0xffffff);
                    draw_kazu_str_sub(app, kakin_dat_get(app), 1, 770, 0x255, 1, 8, 5);
                }
            }
            __setColor(app, 0xffffff);
            setShadowColor(app, 0);
            // A sell screen with shop_sell_type 0 gets a select-all button at x 0x19 and a sell
            // button at x 0xff. Labels are centred at x 0x8b and 0x171.
            if ((app.shop_mode == 1) && (app.shop_sell_type == 0))
            {
                for (cnt = 0; cnt < 2; cnt++)
                {
                    if (cnt == 0)
                    {
                        __setColor(app, 0xffffff);
                    }
                    else
                    {
                        __setColor(app, 0xff0000);
                    }
                    buteBg = 1;
                    a = 1;
                    buteW = 100;
                    // Highlighting (0x4000 and yellow text) needs selOdr set, this button in group
                    // selGrp and sys_save[0x11] nonzero. It is dropped again while a confirmation
                    // is open.
                    if (((app.selOdr != 0) && (cnt == app.selGrp)) && (app.sys_save[0x11] != 0))
                    {
                        buteBg |= 0x4000;
                        __setColor(app, 0xffff00);
                        if (app.shop_sel_flg != 0)
                        {
                            buteBg &= ~0x4000;
                        }
                    }
                    // With nothing selected for sale, the sell button is drawn at 0x32 instead of
                    // 100 and in dark red.
                    if ((cnt == 1) && (app.shop_all_price <= 0))
                    {
                        buteW = 0x32;
                        __setColor(app, 0x7f0000);
                    }
                    nOfs = 0;
                    // Key ids 24 and 25 (select_shop_item's group buttons) are passed only when no
                    // dialog is open. Otherwise 0 is passed.
                    if ((app.shop_sel_flg == 0) && (app.dialogFlg == 0))
                    {
                        nOfs = KEY_DIR_10 + cnt;
                    }
                    draw_win_cur_area(app, 0x19 + (cnt * 230), 0x22b, 200, 70, buteBg, a, buteW, nOfs);
                    if (japan)
                    {
                        drawString_sub(app, sellButtonLabel[cnt], 0x8b + (cnt * 230), 0x241, 9);
                    }
                    else
                    {
                        drawString_sub(app, en_sellButtonLabel[cnt], 0x8b + (cnt * 230), 0x241, 9);
                    }
                }
            }
            // The page count rounds up; for example, 13 items give (13 + 5) / 6 = 3 pages.
            nOfs = ((app.mnuMax + lc_cnt) - 1) / lc_cnt;
            // During a flick jump the page indicator follows menu_flick_jump_idx directly.
            // Otherwise it uses menu_idx_start together with the scroll offset menu_pos_add_x.
            if (app.menu_flick_jump_idx >= 0)
            {
                page_window_draw(app, 0x1e0, 0xb8, buy_sel_x, buy_sel_xw, nOfs, app.menu_flick_jump_idx / lc_cnt, 0, 960);
            }
            else
            {
                page_window_draw(app, 0x1e0, 0xb8, buy_sel_x, buy_sel_xw, nOfs, app.menu_idx_start / lc_cnt, app.menu_pos_add_x, 960);
            }
            if (app.mnuMax > 0)
            {
                // A whole-screen drag area for scrolling is registered only when the list has
                // items.
                drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
            }
            cnt = 0;
            // item_list_draw2 receives 2 while a quantity or confirmation overlay is open and 0
            // otherwise.
            if (app.shop_sel_flg != 0)
            {
                cnt = 2;
            }
            item_list_draw2(app, 0x19, 0xdd, 0x1ae, 0x66, 0x1c7, 0x6f, app.shop_item_list, app.menu_one_page_data,
                app.menu_idx_start, lc_cnt, app.mnuMax, 2, app.menu_csr, cnt, 6, 0, 14);
            // Page arrows appear only with more than one page and no overlay open. They sway 0 to
            // 3 pixels outwards: the left one at x 10 - k with KEY_DIR_SC_UP, the right one at 900
            // + k with KEY_DIR_SC_DN.
            if ((app.mnuMax > lc_cnt) && (app.shop_sel_flg == 0))
            {
                draw_ptn_sub2(app, 0x109, 10 - ((app.sysTim / 4) % 4),
                    0x120, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_UP, 10, 0x122, 60, 60, 1, 2);
                draw_ptn_sub2(app, 0x10a, 0x384 + ((app.sysTim / 4) % 4), 0x120, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                sys_key_req(KEY_DIR_SC_DN, 0x37f, 0x122, 60, 60, 1, 2);
            }
            // The item description line needs a non-empty list that is not moving sideways. In
            // mode 8, once the owned count reaches the item's limit kakin_item_para[menu_csr, 4],
            // a red limit notice replaces the description.
            if ((app.mnuMax > 0) && (app.menu_pos_spd_x == 0))
            {
                if (((app.shop_mode == 8) &&
                     (get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) >=
                      kakin_item_para[app.menu_csr, 4])))
                {
                    __setColor(app, 0xff0000);
                    // Ids from 0x18a up show no text. The second limit line is shown only when the
                    // item's price entry is not negative.
                    if (app.shop_item_list[app.menu_csr] < 0x18a)
                    {
                        if (japan)
                        {
                            drawString_sub(app, "所持限界数を超えるため購入する事が出来ません。", 480, 110, 9);
                            if (item_price_tbl[(int)(app.shop_item_list[app.menu_csr])] >= 0)
                            {
                                drawString_sub(app, "再度購入するには一定個数を売却または消費する必要があります。", 480, 0x8c, 9);
                            }
                        }
                        else
                        {
                            drawString_sub(app, "Current inventory has exceeded limits for a transaction.", 480, 110, 9);
                            if (item_price_tbl[(int)(app.shop_item_list[app.menu_csr])] >= 0)
                            {
                                drawString_sub(app, "To make this purchase existing inventory must be sold or used.", 480, 0x8c, 9);
                            }
                        }
                    }
                }
                else
                {
                    __setColor(app, 0xffffff);
                    if ((app.shop_item_list[app.menu_csr] < 0x18a) && (app.menu_pos_spd_x == 0))
                    {
                        // Each item has two description lines at item_setumei_tbl[id * 2] and [id
                        // * 2 + 1], drawn 16 pixels apart from y 110.
                        for (cnt = 0; cnt < 2; cnt++)
                        {
                            if (japan)
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[((app.shop_item_list[app.menu_csr] * 2) + cnt)]), 480, 110 + (cnt * 0x10), 9);
                            }
                            else
                            {
                                drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[(app.shop_item_list[app.menu_csr] * 2) + cnt]), 480, 110 + (cnt * 0x10), 9);
                            }
                        }
                    }
                }
            }
            if (app.shop_sel_flg != 0)
            {
                // States 1 to 20 are the quantity and confirmation overlays; 21 and above show the
                // result message.
                if (app.shop_sel_flg < 21)
                {
                    // Confirmation for selling the marked items. It dims the area from y 0xb0 down
                    // and shows the total price and two answer buttons, keys 14 and 15.
                    if ((app.shop_mode == 1) && (app.shop_sell_type == 0))
                    {
                        fillRectRGB(0, 0xb0, 960, 0x1d0, 0x7f000000, 0, 1);
                        window_draw(app, 8, 0xcd, 0x3ac, 230, 2, 0, 100);
                        if (japan)
                        {
                            __setColor(app, 0xffffff);
                            drawString_sub(app, "本当に売却しますか？", 480, 0xe3, 9);
                            __setColor(app, 0xffff00);
                            drawString_sub(app, "合計金額", 480, 0x101, 9);
                        }
                        else
                        {
                            __setColor(app, 0xffffff);
                            drawString_sub(app, "Sell the above?", 480, 0xe3, 9);
                            __setColor(app, 0xffff00);
                            drawString_sub(app, "Total: ", 480, 0x101, 9);
                        }
                        __setColor(app, 0xffffff);
                        // The total is placed from the value kazu_keta_get returns for it. For
                        // example, a result of 5 gives (5 * 2 + 10) / 2 = 10, so the number goes
                        // at x 480 + 10 - 0x1a = 464 and the currency mark at 485.
                        draw_kazu_str_sub(app, app.shop_all_price, 1, 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 10) / 2) - 0x1a), 0x121, 1, 8, 2);
                        __setColor(app, 0xffba00);
                        if ((app.shop_mode != 8) && (app.shop_mode != 4))
                        {
                            if (japan)
                            {
                                drawString_sub(app, "Ｇ", 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 10) / 2) - 5), 0x121, 8);
                            }
                            else
                            {
                                drawString_sub(app, " ", 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 10) / 2) - 5), 0x121, 8);
                            }
                        }
                        for (cnt = 0; cnt < 2; cnt++)
                        {
                            __setColor(app, 0xffffff);
                            butaColIdx = 2;
                            a = 0;
                            // Only the button under selAsk is highlighted, and only when
                            // sys_save[0x11] is nonzero.
                            if ((cnt == app.selAsk) && (app.sys_save[0x11] != 0))
                            {
                                butaColIdx |= 0x4000;
                                a = 3;
                                __setColor(app, 0xffff00);
                            }
                            // Button x comes from sel_btn_pos_tbl row 1: its start plus cnt times
                            // its step, with width [1, 1]. The label is centred at start + width /
                            // 2.
                            draw_win_cur_area(app, sel_btn_pos_tbl[1, 0] + (cnt * sel_btn_pos_tbl[1, 2]), 0x14f, (int)(sel_btn_pos_tbl[1, 1]), 70, butaColIdx, a, 100, 14 + cnt);
                            if (japan)
                            {
                                drawString_sub(app, menu_sel_ans_str_tbl[5][cnt], (sel_btn_pos_tbl[1, 0] + (cnt * sel_btn_pos_tbl[1, 2])) + (((int)sel_btn_pos_tbl[1, 1]) / 2), 0x167, 9);
                            }
                            else
                            {
                                drawString_sub(app, e_menu_sel_ans_str_tbl[5][cnt], (sel_btn_pos_tbl[1, 0] + (cnt * sel_btn_pos_tbl[1, 2])) + (((int)sel_btn_pos_tbl[1, 1]) / 2), 0x167, 9);
                            }
                        }
                    }
                    else
                    {
                        // The quantity overlay for buying, selling by type, coin exchange and mode
                        // 8. Mode 8 dims a shorter band (0x170 high) because its item panel moves
                        // to the top of the screen.
                        if (app.shop_mode == 8)
                        {
                            fillRectRGB(0, 0xb0, 0x3c0, 0x170, 0x7f000000, 0, 1);
                        }
                        else
                        {
                            fillRectRGB(0, 0xb0, 960, 0x1d0, 0x7f000000, 0, 1);
                        }
                        window_draw(app, 0xa, 0xb0, 0x3ac, 350, 2, 0, 100);
                        __setColor(app, 0xffbb00);
                        setShadowColor(app, 0);
                        // The wallet line inside the overlay: nothing for mode 8, coins for mode 4
                        // and gold for the rest.
                        if (app.shop_mode == 8)
                        {
                        }
                        else if (app.shop_mode == 4)
                        {
                            if (japan)
                            {
                                drawString_sub(app, "所持コイン", 0x2aa, 0x1ee, 9);
                                drawString_sub(app, "枚", 0x382, 0x1ee, 8, 4);
                                __setColor(app, 0xffffff);
                                draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 0xff), 1, 0x36b, 0x1ee, 1, 8, 2);
                            }
                            else
                            {
                                drawString_sub(app, "Coins: ", 0x2aa, 0x1ee, 9);
                                drawString_sub(app, " ", 0x382, 0x1ee, 8, 4);
                                __setColor(app, 0xffffff);
                                draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 0xff), 1, 0x36b, 0x1ee, 1, 8, 2);
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                drawString_sub(app, "所持金", 0x2aa, 0x1ee, 9);
                                drawString_sub(app, "Ｇ", 0x380, 0x1ee, 8);
                                __setColor(app, 0xffffff);
                                draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 0x134), 1, 0x36b, 0x1ee, 1, 8, 2);
                            }
                            else
                            {
                                drawString_sub(app, "Gold: ", 0x2aa, 0x1ee, 9);
                                drawString_sub(app, " ", 0x380, 0x1ee, 8);
                                __setColor(app, 0xffffff);
                                draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 0x134), 1, 0x36b, 0x1ee, 1, 8, 2);
                            }
                        }
                        __setColor(app, 0xffff00);
                        setShadowColor(app, 0);
                        if (japan)
                        {
                            if (app.shop_mode == 8)
                            {
                                drawString_sub(app, "合計個数", 780, 0x126, 9);
                            }
                            else if (app.shop_mode == 4)
                            {
                                drawString_sub(app, "合計枚数", 780, 0x126, 9);
                            }
                            else
                            {
                                drawString_sub(app, "合計金額", 780, 0x126, 9);
                            }
                        }
                        else if (app.shop_mode == 8)
                        {
                            drawString_sub(app, "Total: ", 780, 0x126, 9);
                        }
                        else if (app.shop_mode == 4)
                        {
                            drawString_sub(app, "Total: ", 780, 0x126, 9);
                        }
                        else
                        {
                            drawString_sub(app, "Total: ", 780, 0x126, 9);
                        }
                        // In mode 8 the currency icon sits left of the total and is hidden while
                        // drag button 2 is active.
                        if (app.shop_mode == 8)
                        {
                            if (drag_button_stat_chk(2) == 0)
                            {
                                if (japan)
                                {
                                    draw_ptn(app, 0x125, 780 - ((((kazu_keta_get(app, app.shop_all_price) * 2) + 0x10) / 2)) - 3, 0x144);
                                }
                                else
                                {
                                    draw_ptn_sub(app, 0x125, 780 - ((((kazu_keta_get(app, app.shop_all_price) * 2) + 0x10) / 2)) - 3, 0x146, 90, 90, 0);
                                }
                            }
                        }
                        else if (app.shop_mode == 4)
                        {
                            __setColor(app, 0xffba00);
                            if (japan)
                            {
                                drawString_sub(app, "枚", 0x33b, 0x146, 8);
                            }
                            else
                            {
                                drawString_sub(app, " ", 0x33b, 0x146, 8);
                            }
                        }
                        else
                        {
                            __setColor(app, 0xffba00);
                            if (japan)
                            {
                                drawString_sub(app, "Ｇ", 0x339, 0x146, 8);
                            }
                            else
                            {
                                drawString_sub(app, " ", 0x339, 0x146, 8);
                            }
                        }
                        __setColor(app, 0xffffff);
                        // The running total is hidden while drag button 2 is active, unless the
                        // final confirmation (state 11 and up) is showing.
                        if ((app.shop_sel_flg >= 11) || (drag_button_stat_chk(2) == 0))
                        {
                            if (app.shop_mode == 8)
                            {
                                draw_kazu_str_sub(app, app.shop_all_price, 1, (780 + (((((kazu_keta_get(app, app.shop_all_price) * 2) + 0x10) / 2) - 2) - 3)), 0x146, 1, 8, 2);
                            }
                            else
                            {
                                draw_kazu_str_sub(app, app.shop_all_price, 1, 0x324, 0x146, 1, 8, 2);
                            }
                        }
                        if (app.shop_sel_flg < 21)
                        {
                            // chk_num is the quantity one step adds: 1, or the set size
                            // kakin_item_para[menu_csr, 3] in mode 8. keta is the most that may be
                            // owned; for example, a set of 10 with a limit of 5 gives 10 + 5 - 1 =
                            // 14.
                            chk_num = 1;
                            keta = 99;
                            if (app.shop_mode == 8)
                            {
                                chk_num = kakin_item_para[app.menu_csr, 3];
                                keta = chk_num + kakin_item_para[app.menu_csr, 4] - 1;
                            }
                            // a becomes 1 when one more step still fits. Mode 0 checks gold
                            // against the total plus price times chk_num, and checks the weapon or
                            // item holding cap. Mode 1 checks that enough are owned to sell, mode
                            // 4 checks coins and the 99 cap, and mode 8 checks points, keta and
                            // the kakin_item_para row range.
                            a = 0;
                            if (app.shop_mode == 0)
                            {
                                if (sint_cmp(app, app.scr_hensu, 0x134, app.shop_all_price + (app.shop_price_list[app.menu_csr] * chk_num)) >= 0)
                                {
                                    // Bit 0 of the first item data field marks weapons. Weapons
                                    // are capped by get_now_wep_have_max across all weapons held;
                                    // other items are capped at 99 of that item.
                                    if ((((item_dat_tbl[(int)(app.shop_item_list[app.menu_csr])][0] & 1) == 0) &&
                                          (((get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + app.shop_buy_num_list[app.menu_csr]) + chk_num) <= 99)) ||
                                          (((item_dat_tbl[(int)(app.shop_item_list[app.menu_csr])][0] & 1) != 0) &&
                                          (((get_have_wep_num(app) + app.shop_buy_num_list[app.menu_csr]) + chk_num) <= get_now_wep_have_max(app))))
                                    {
                                        a = 1;
                                    }
                                }
                            }
                            else if (app.shop_mode == 1)
                            {
                                if ((get_have_item_num(app, app.shop_item_list[app.menu_csr], 1) - (app.shop_buy_num_list[app.menu_csr] + chk_num)) >= 0)
                                {
                                    a = 1;
                                }
                            }
                            else if (app.shop_mode == 4)
                            {
                                if ((sint_get(app, app.scr_hensu, 0xff) >= (app.shop_all_price + (app.shop_price_list[app.menu_csr] * chk_num))) &&
                                    ((get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] + chk_num)) <= 99))
                                {
                                    a = 1;
                                }
                            }
                            else if (app.shop_mode == 8)
                            {
                                // The mode 8 point check adds a single price, not price times
                                // chk_num. The row-range test is bypassed when scr_hensu[0x63] is
                                // nonzero.
                                if ((kakin_dat_get(app) >= (app.shop_all_price + app.shop_price_list[app.menu_csr])) &&
                                    ((get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + (app.shop_buy_num_list[app.menu_csr] + chk_num)) <= keta))
                                {
                                    if (((app.scr_hensu[0x63] != 0) ||
                                        (app.menu_csr < kakin_item_para.GetLength(0))))
                                    {
                                        a = 1;
                                    }
                                }
                            }
                            // The question wording follows from these two steps. If one more step
                            // fits, or more than chk_num are already queued, all_buy_num stays 0
                            // and the screen asks how many. Otherwise it asks about one step; for
                            // example, a full inventory with nothing queued and chk_num 1 asks
                            // "Buy 1?" in mode 8.
                            if (a == 0)
                            {
                                all_buy_num = chk_num;
                            }
                            if (app.shop_buy_num_list[app.menu_csr] > chk_num)
                            {
                                all_buy_num = 0;
                            }
                            // Sets up drum area 2 and draws the quantity roll in it. itemIdxSta is
                            // passed by reference, so the roll can move the stored index.
                            dram_area_set(2, 0x141, 0xeb, 0x10f, 0xb9, 400, 0x16a);
                            dram_roll_item_draw(app, 2, 0x141, 0xeb, ref app.itemIdxSta, 1, 4);
                            __setColor(app, 0xffffff);
                            if (all_buy_num == 0)
                            {
                                if (japan)
                                {
                                    if (app.shop_mode == 8)
                                    {
                                        menu_sel_str = "いくつ交換しますか？";
                                    }
                                    else
                                    {
                                        menu_sel_str = string.Format("いくつ{0}しますか？", buyButtonLabel[(int)(app.shop_mode)]);
                                    }
                                }
                                else
                                {
                                    if (app.shop_mode == 8)
                                    {
                                        menu_sel_str = "How many?";
                                    }
                                    else
                                    {
                                        menu_sel_str = string.Format("How many {0}?", en_buyButtonLabel[(int)(app.shop_mode)]);
                                    }
                                }
                            }
                            else if (chk_num == 1)
                            {
                                if (japan)
                                {
                                    if (app.shop_mode == 8)
                                    {
                                        menu_sel_str = "１つ購入しますか？";
                                    }
                                    else
                                    {
                                        menu_sel_str = string.Format("１つ{0}しますか？", buyButtonLabel[(int)(app.shop_mode)]);
                                    }
                                }
                                else
                                {
                                    if (app.shop_mode == 8)
                                    {
                                        menu_sel_str = "Buy 1?";
                                    }
                                    else
                                    {
                                        menu_sel_str = string.Format("{0} 1?", en_buyButtonLabel[(int)(app.shop_mode)]);
                                    }
                                }
                            }
                            else
                            {
                                if (japan)
                                {
                                    if (app.shop_mode == 8)
                                    {
                                        menu_sel_str = string.Format("{0}個購入しますか？", get_str_large_num(app, chk_num, 1));
                                    }
                                    else
                                    {
                                        menu_sel_str = string.Format("１つ{0}しますか？", buyButtonLabel[(int)(app.shop_mode)]);
                                    }
                                }
                                else
                                {
                                    if (app.shop_mode == 8)
                                    {
                                        menu_sel_str = string.Format("Buy {0} ?", get_str_large_num(app, chk_num, 1));
                                    }
                                    else
                                    {
                                        menu_sel_str = string.Format("{0} 1?", en_buyButtonLabel[(int)(app.shop_mode)]);
                                    }
                                }
                            }
                            drawString_sub(app, menu_sel_str, 480, 0xbc, 9);
                            // The loop runs once, drawing only the cancel button, with key 14 at x
                            // 0x49 and y 330.
                            for (cnt = 0; cnt < 1; cnt++)
                            {
                                buteBg = 1;
                                a = 1;
                                __setColor(app, 0xffffff);
                                if ((cnt == app.selMnu) && (app.sys_save[0x11] != 0))
                                {
                                    buteBg |= 0x4000;
                                    __setColor(app, 0xffff00);
                                }
                                window_draw(app, 0x49 + (cnt * 600), 330, 200, 70, buteBg, a, 100);
                                sys_key_req(14 + cnt, 0x49 + (cnt * 600), 330, 200, 70, 1, 2);
                                if (japan)
                                {
                                    menu_sel_str = "キャンセル";
                                }
                                else
                                {
                                    menu_sel_str = "Cancel";
                                }
                                drawString_sub(app, menu_sel_str, 0xad + (cnt * 600), 0x162, 9);
                            }
                            __setColor(app, 0xffffff);
                            // The selected item's panel sits at x 0x109 near the bottom, or at y 0
                            // in mode 8.
                            buteX = 0x109;
                            butaY = 0x210;
                            if (app.shop_mode == 8)
                            {
                                butaY = 0;
                            }
                            // cnt now holds the selected item id for the rest of the panel.
                            cnt = app.shop_item_list[app.menu_csr];
                            window_draw(app, buteX - 10, butaY, 450, 0x66, 2, 0, 100);
                            draw_ptn_sub2(app, get_item_icon(cnt), buteX + 5, butaY + 0x11, 60, 60, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                            // For mode 8 sets larger than one, the name is drawn 5 pixels lower to
                            // match the set label drawn beneath it.
                            if ((app.shop_mode == 8) && (kakin_item_para[app.menu_csr, 3] > 1))
                            {
                                drawString_sub(app, app.menu_one_page_data[app.menu_csr], buteX + 60, butaY + 14, 8);
                            }
                            else
                            {
                                drawString_sub(app, app.menu_one_page_data[app.menu_csr], buteX + 60, butaY + 9, 8);
                            }
                            // True when bit 0 or bit 1 of the first data field is set. Bit 0 takes
                            // the ATK path, using wep_str_tbl from id 100 and get_have_wep_num;
                            // bit 1 alone takes the DEF path, using amr_def_tbl from id 200 and
                            // get_have_item_num.
                            if ((((item_dat_tbl[cnt][0] & 1) << 1) | (item_dat_tbl[cnt][0] & 2)) != 0)
                            {
                                if ((item_dat_tbl[cnt][0] & 1) != 0)
                                {
                                    check_y = get_have_wep_num(app, cnt, 0);
                                    nOfs = get_have_wep_num(app, cnt, 1);
                                    if (japan)
                                    {
                                        drawString_sub(app, "ＡＴＫ", buteX + 0x109, butaY + 0x3c, 8, 6);
                                        draw_kazu_str_sub(app, wep_str_tbl[cnt - 100], 1, buteX + 0x16f, butaY + 0x3c, 1, 8, 2);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "ATK", buteX + 0x109, butaY + 0x3c, 8, 6);
                                        draw_kazu_str_sub(app, wep_str_tbl[cnt - 100], 1, buteX + 0x16f, butaY + 0x3c, 1, 8, 2);
                                    }
                                }
                                else
                                {
                                    if (japan)
                                    {
                                        drawString_sub(app, "ＤＥＦ", buteX + 0x109, butaY + 0x3c, 8, 6);
                                        draw_kazu_str_sub(app, amr_def_tbl[cnt - 200], 1, buteX + 0x16f, butaY + 0x3c, 1, 8, 2);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "DEF", buteX + 0x109, butaY + 0x3c, 8, 6);
                                        draw_kazu_str_sub(app, amr_def_tbl[cnt - 200], 1, buteX + 0x16f, butaY + 0x3c, 1, 8, 2);
                                    }
                                    check_y = get_have_item_num(app, cnt, 0);
                                    nOfs = get_have_item_num(app, cnt, 1);
                                }
                                // The two counts go at buteX + 240 (argument 0 result) and buteX +
                                // 198 (argument 1 result), with the slash at buteX + 218 between
                                // them.
                                if (japan)
                                {
                                    draw_kazu_str_sub(app, check_y, 1, buteX + 240, butaY + 0x3c, 1, 8, 2);
                                    drawString_sub(app, "／", (buteX + 240) - 0x12 - 4, butaY + 0x3c, 8);
                                    draw_kazu_str_sub(app, nOfs, 1, ((buteX + 240) - 0x22) - 8, butaY + 0x3c, 1, 8, 2);
                                    drawString_sub(app, "所持数", buteX + 0x54, butaY + 0x3c, 8);
                                }
                                else
                                {
                                    draw_kazu_str_sub(app, check_y, 1, buteX + 240, butaY + 0x3c, 1, 8, 2);
                                    drawString_sub(app, "/", (buteX + 240) - 0x12 - 4, butaY + 0x3c, 8);
                                    draw_kazu_str_sub(app, nOfs, 1, ((buteX + 240) - 0x22) - 8, butaY + 0x3c, 1, 8, 2);
                                    drawString_sub(app, "Stock: ", buteX + 0x54, butaY + 0x3c, 8);
                                }
                            }
                            else
                            {
                                // Other items show the argument 0 count. Items with a data bit in
                                // 0x104 also show the argument 1 count after a slash; otherwise
                                // mode 8 sets show their size above.
                                draw_kazu_str_sub(app, get_have_item_num(app, cnt, 0), 1, buteX + 240, butaY + 0x3c, 1, 8, 2);
                                if (japan)
                                {
                                    if ((item_dat_tbl[cnt][0] & 0x104) != 0)
                                    {
                                        drawString_sub(app, "／", (buteX + 240) - 0x12 - 4, butaY + 0x3c, 8);
                                        draw_kazu_str_sub(app, get_have_item_num(app, cnt, 1), 1, ((buteX + 240) - 0x22) - 8, butaY + 0x3c, 1, 8, 2);
                                    }
                                    else if ((app.shop_mode == 8) &&
                                          (kakin_item_para[app.menu_csr, 3] > 1))
                                    {
                                        drawString_sub(app, string.Format("{0}個セット", kakin_item_para[app.menu_csr, 3]), buteX + 0x54, butaY + 0x17, 8);
                                    }
                                    drawString_sub(app, "所持数", buteX + 0x54, butaY + 0x3c, 8);
                                }
                                else
                                {
                                    if ((item_dat_tbl[cnt][0] & 0x104) != 0)
                                    {
                                        drawString_sub(app, "/", (buteX + 240) - 0x12 - 4, butaY + 0x3c, 8);
                                        draw_kazu_str_sub(app, get_have_item_num(app, cnt, 1), 1, ((buteX + 240) - 0x22) - 8, butaY + 0x3c, 1, 8, 2);
                                    }
                                    else if ((app.shop_mode == 8) && (kakin_item_para[app.menu_csr, 3] > 1))
                                    {
                                        drawString_sub(app, string.Format("{0}-Item Set", kakin_item_para[app.menu_csr, 3]), buteX + 0x54, butaY + 0x17, 8);
                                    }
                                    drawString_sub(app, "Stock: ", buteX + 0x54, butaY + 0x3c, 8);
                                }
                            }
                            // The price goes at buteX + 0x16f, 2 pixels further right in mode 8.
                            // The currency mark follows: an icon 0x1c to the left in mode 8, and a
                            // character 9 or 7 pixels to the right for coins or gold.
                            if (app.shop_mode == 8)
                            {
                                draw_kazu_str_sub(app, app.shop_price_list[app.menu_csr], 1, ((buteX + 0x16f) + 2), butaY + 0x2d, 1, 8, 2);
                            }
                            else
                            {
                                draw_kazu_str_sub(app, app.shop_price_list[app.menu_csr], 1, buteX + 0x16f, butaY + 0x2d, 1, 8, 2);
                            }
                            if (app.shop_mode == 8)
                            {
                                __setColor(app, 0xffba00);
                                if (japan)
                                {
                                    draw_ptn(app, 0x125, (buteX + 0x16f) - 0x1c, butaY + 0x21);
                                }
                                else
                                {
                                    draw_ptn_sub(app, 0x125, (buteX + 0x16f) - 0x1c, (butaY + 0x21) + 2, 90, 90, 0);
                                }
                            }
                            else if (app.shop_mode == 4)
                            {
                                __setColor(app, 0xffba00);
                                if (japan)
                                {
                                    drawString_sub(app, "枚", (buteX + 0x16f) + 2 + 7, butaY + 0x2d, 8);
                                }
                                else
                                {
                                    drawString_sub(app, " ", (buteX + 0x16f) + 2 + 7, butaY + 0x2d, 8);
                                }
                            }
                            else
                            {
                                __setColor(app, 0xffba00);
                                if (japan)
                                {
                                    drawString_sub(app, "Ｇ", (buteX + 0x16f) + 2 + 5, butaY + 0x2d, 8);
                                }
                                else
                                {
                                    drawString_sub(app, " ", (buteX + 0x16f) + 2 + 5, butaY + 0x2d, 8);
                                }
                            }
                        }
                        // From state 11 the final yes/no question is drawn over the quantity
                        // overlay. Question row 5 is used for selling, 6 for coins, 0x3f for mode
                        // 8 and 4 for everything else.
                        if (app.shop_sel_flg >= 11)
                        {
                            if (app.shop_mode == 8)
                            {
                                fillRectRGB(0, 0xb0, 0x3c0, 0x170, 0x7f000000, 0, 1);
                            }
                            else
                            {
                                fillRectRGB(0, 0xb0, 960, 0x1d0, 0x7f000000, 0, 1);
                            }
                            if (app.shop_mode == 1)
                            {
                                if (japan)
                                {
                                    sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[5], menu_sel_ans_str_tbl[5],
                                        2, app.selAsk, 14, 0);
                                }
                                else
                                {
                                    sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[5], e_menu_sel_ans_str_tbl[5],
                                        2, app.selAsk, 14, 0);
                                }
                            }
                            else if (app.shop_mode == 4)
                            {
                                if (japan)
                                {
                                    sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[6], menu_sel_ans_str_tbl[6],
                                        2, app.selAsk, 14, 0);
                                }
                                else
                                {
                                    sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[6], e_menu_sel_ans_str_tbl[6],
                                        2, app.selAsk, 14, 0);
                                }
                            }
                            else if (app.shop_mode == 8)
                            {
                                if (japan)
                                {
                                    sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[0x3f],
                                        menu_sel_ans_str_tbl[0x3f], 2, app.selAsk, 14, 0);
                                }
                                else
                                {
                                    sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[0x3f],
                                        e_menu_sel_ans_str_tbl[0x3f], 2, app.selAsk, 14, 0);
                                }
                            }
                            else
                            {
                                if (japan)
                                {
                                    sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[4], menu_sel_ans_str_tbl[4],
                                        2, app.selAsk, 14, 0);
                                }
                                else
                                {
                                    sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[4], e_menu_sel_ans_str_tbl[4],
                                        2, app.selAsk, 14, 0);
                                }
                            }
                            __setColor(app, 0xffff00);
                            setShadowColor(app, 0);
                            if (japan)
                            {
                                if (app.shop_mode == 8)
                                {
                                    drawString_sub(app, "合計個数", 480, 0x103, 9);
                                }
                                else if (app.shop_mode == 4)
                                {
                                    drawString_sub(app, "合計枚数", 480, 0x103, 9);
                                }
                                else
                                {
                                    drawString_sub(app, "合計金額", 480, 0x103, 9);
                                }
                            }
                            else if (app.shop_mode == 8)
                            {
                                drawString_sub(app, "Total: ", 480, 0x103, 9);
                            }
                            else if (app.shop_mode == 4)
                            {
                                drawString_sub(app, "Total: ", 480, 0x103, 9);
                            }
                            else
                            {
                                drawString_sub(app, "Total: ", 480, 0x103, 9);
                            }
                            __setColor(app, 0xffffff);
                            // The total in the final question is centred around x 480. For
                            // example, a kazu_keta_get result of 4 puts a mode 8 total at 480 + 12
                            // - 2 - 3 = 487 with its icon at 465, and other totals at 480 + 9 - 26
                            // = 463 with the mark at 484.
                            if (app.shop_mode == 8)
                            {
                                draw_kazu_str_sub(app, app.shop_all_price, 1, 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 0x10) / 2) - 2) - 3, 0x123, 1, 8, 2);
                            }
                            else
                            {
                                draw_kazu_str_sub(app, app.shop_all_price, 1, 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 10) / 2) - 0x1a), 0x123, 1, 8, 2);
                            }
                            __setColor(app, 0xffba00);
                            if (app.shop_mode == 8)
                            {
                                if (japan)
                                {
                                    draw_ptn(app, 0x125, 480 - ((((kazu_keta_get(app, app.shop_all_price) * 2) + 0x10) / 2)) - 3, 290);
                                }
                                else
                                {
                                    draw_ptn_sub(app, 0x125, 480 - ((((kazu_keta_get(app, app.shop_all_price) * 2) + 0x10) / 2)) - 3, 292, 90, 90, 0);
                                }
                            }
                            else if (app.shop_mode == 4)
                            {
                                if (japan)
                                {
                                    drawString_sub(app, "枚", 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 10) / 2) - 5), 0x123, 8, 4);
                                }
                                else
                                {
                                    drawString_sub(app, " ", 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 10) / 2) - 5), 0x123, 8, 4);
                                }
                            }
                            else
                            {
                                if (japan)
                                {
                                    drawString_sub(app, "Ｇ", 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 10) / 2) - 5), 0x123, 8);
                                }
                                else
                                {
                                    drawString_sub(app, " ", 480 + ((((kazu_keta_get(app, app.shop_all_price) * 2) + 10) / 2) - 5), 0x123, 8);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // From state 21 (select_shop_item's result stages) on, a completion
                    // message covers the whole screen. 21 reads "bought", 24 and 28 read "exchanged",
                    // 22 reads "sold", and any other state shows no text. Key 14 spans the whole screen.
                    fillRectRGB(0, 0, 960, 640, 0x7f000000, 0, 1);
                    window_draw(app, 8, 0xcd, 0x3b0, 230, 8, 0, 100);
                    __setColor(app, 0xffffff);
                    if (japan)
                    {
                        if (app.shop_sel_flg == 21)
                        {
                            drawString_sub(app, "購入しました。", 480, 0x133, 9);
                        }
                        else if ((app.shop_sel_flg == 24) ||
                            (app.shop_sel_flg == 28))
                        {
                            drawString_sub(app, "交換しました。", 480, 0x133, 9);
                        }
                        else if (app.shop_sel_flg == 22)
                        {
                            drawString_sub(app, "売却しました。", 480, 0x133, 9);
                        }
                    }
                    else if (app.shop_sel_flg == 21)
                    {
                        drawString_sub(app, "Made the purchase!", 480, 0x133, 9);
                    }
                    else if ((app.shop_sel_flg == 24) ||
                        (app.shop_sel_flg == 28))
                    {
                        drawString_sub(app, "Made the exchange!", 480, 0x133, 9);
                    }
                    else if (app.shop_sel_flg == 22)
                    {
                        drawString_sub(app, "Made the sale!", 480, 0x133, 9);
                    }
                    draw_ptn(app, 0xe1, 860, 355 + ((app.sysTim / 4) % 5));
                    sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                }
            }
            // The party status strip is hidden only while a mode 8 overlay is open. It starts at
            // 480 - player_max * 0x5d, so 3 players start at 201, with panels 0xba apart.
            if ((app.shop_sel_flg == 0) || (app.shop_mode != 8))
            {
                nOfs = 480 - (app.player_max * 0x5d);
                ply_stat_one_draw_sub(app, nOfs, 6, 7);
                // Equipment comparison per character is shown for ids below 0x153 with a data bit
                // in 0x107, when the list is not empty and not scrolling.
                if ((((app.mnuMax > 0) && (app.shop_item_list[app.menu_csr] < 0x153)) && (app.menu_pos_spd_x == 0)) && ((item_dat_tbl[(int)(app.shop_item_list[app.menu_csr])][0] & 0x107) != 0))
                {
                    for (cnt = 0; cnt < app.player_max; cnt++)
                    {
                        // The last soubi_para_draw argument depends on the id range. Ids 250 and
                        // up or 0x3e to 99 give 2, and 200 to 249 give 1. Selling by type 0 gives
                        // 150 plus the held index, so held index 7 gives 157; anything else gives
                        // 0.
                        a = 0;
                        if ((app.shop_item_list[app.menu_csr] >= 250) ||
                            ((app.shop_item_list[app.menu_csr] >= 0x3e) &&
                            (app.shop_item_list[app.menu_csr] < 100)))
                        {
                            a = 2;
                        }
                        else if (app.shop_item_list[app.menu_csr] >= 200)
                        {
                            a = 1;
                        }
                        else if ((app.shop_mode == 1) && (app.shop_sell_type == 0))
                        {
                            a = 150 + app.have_item_list[app.menu_csr];
                        }
                        soubi_para_draw(app, app.scr_hensu[0x10d + cnt], app.shop_item_list[app.menu_csr], nOfs + (cnt * 0xba), 6, a);
                    }
                }
            }
            // The point-shop button is drawn in its active form only in mode 8 with selOdr set.
            if ((app.shop_mode == 8) && (app.selOdr != 0))
            {
                drawButtonKakinPointShop(app, true);
            }
            else
            {
                drawButtonKakinPointShop(app, false);
            }
            rcFlg |= 0x1000;
        }
        // Bust-up portraits, slots 2 down to 0, so slot 0 is drawn last and ends up on top. Empty
        // slots (bupNum 0) are skipped.
        if ((flg & 0x20) != 0)
        {
            int bx;
            int by;
            int dy;
            cnt = 2;
            for (; cnt >= 0; cnt--)
            {
                int rotation_angle = 100;
                if (app.bupNum[cnt] != 0)
                {
                    dy = 0;
                    bx = app.bupPosX[cnt];
                    by = app.bupPosY[cnt];
                    // Image ids of 200 and up draw image 4 at the raw slot position, without the
                    // offset shift or mirroring.
                    if (app.bupImg[cnt] >= 200)
                    {
                        _drawImageNum(app, 4, bx, by);
                    }
                    else
                    {
                        // Slot 2 moves right and slot 1 left by screen_ofx, keeping them at the
                        // screen edges when there is a horizontal margin.
                        if (cnt == 2)
                        {
                            bx += screen_ofx;
                        }
                        else if (cnt == 1)
                        {
                            bx -= screen_ofx;
                        }
                        // Slot 1 is drawn mirrored. The flag is shared drawing state, so it is
                        // cleared right after this one call to keep other sprites unmirrored.
                        if (cnt == 1)
                        {
                            shared_data.sprite_hanten_flg = 1;
                        }
                        // The speaking slot passes 100 and the others pass 0x32 as the last
                        // msg_bup_draw argument.
                        if (app.bup_active_pos == cnt)
                        {
                            rotation_angle = 100;
                        }
                        else
                        {
                            rotation_angle = 0x32;
                        }
                        msg_bup_draw(app, bx, by, app.bupChr[cnt], app.bupNum[cnt] + dy, app.face_type[cnt],
                            app.mouth_type[cnt], app.tere_type[cnt], app.bupCnt[cnt], rotation_angle);
                        shared_data.sprite_hanten_flg = 0;
                    }
                }
            }
        }
        // Drawn after the portraits so the window covers them. In text-box mode a fixed 800 by
        // 0xf2 window is used, skipped while scr_msg_wait is 2; otherwise the bottom message
        // window is drawn at 480 + screen_ofy.
        if (((flg & 8) != 0) || (app.scr_msg_win_put_flg != 0))
        {
            if (app.scr_tbox_msg_flg != 0)
            {
                if (app.scr_msg_wait != 2)
                {
                    window_draw(app, 80, 0xa0, 800, 0xf2, 2, 0, 100);
                }
            }
            else
            {
                msg_window_draw(app, -screen_ofx, 480 + screen_ofy, 0);
            }
            rcFlg |= 8;
        }
        // A second portrait pass after the message window adds extra parts, only for characters 2
        // and 11 and only for images below 200. It repeats the slot offsets of the first pass but
        // not the mirroring.
        if ((flg & 32) != 0)
        {
            cnt = 2;
            for (; cnt >= 0; cnt--)
            {
                if (app.bupNum[cnt] != 0)
                {
                    int dx = app.bupPosX[cnt];
                    int dy = app.bupPosY[cnt];

                    if (cnt == 2)
                    {
                        dx += screen_ofx;
                    }
                    else if (cnt == 1)
                    {
                        dx -= screen_ofx;
                    }
                    if (app.bupImg[cnt] < 200)
                    {
                        if ((app.bupChr[cnt] == 2) || (app.bupChr[cnt] == 11))
                        {
                            // A part's pattern is the portrait id plus the table offset; for
                            // example, portrait 500 with offset 3 draws pattern 503 at the table's
                            // x/y offset. An offset of -1 skips the part.
                            if (bup_add_parts_ofs_tbl[(int)(app.bupChr[cnt])][0] != -1)
                            {
                                draw_ptn(app, app.bupNum[cnt] + bup_add_parts_ofs_tbl[(int)(app.bupChr[cnt])][0],
                                    dx + bup_add_parts_ofs_tbl[(int)(app.bupChr[cnt])][2],
                                    dy + bup_add_parts_ofs_tbl[(int)(app.bupChr[cnt])][3]);
                            }
                            if (bup_add_parts_ofs_tbl[(int)(app.bupChr[cnt])][1] != -1)
                            {
                                draw_ptn(app, app.bupNum[cnt] + bup_add_parts_ofs_tbl[(int)(app.bupChr[cnt])][1],
                                    dx + bup_add_parts_ofs_tbl[(int)(app.bupChr[cnt])][4],
                                    dy + bup_add_parts_ofs_tbl[(int)(app.bupChr[cnt])][5]);
                            }
                        }
                    }
                }
            }
        }
        if ((flg & 0x400) != 0)
        {
            // Script text is drawn after all windows and portraits so it stays on top.
            scr_msg_draw(app);
            // cptDrw is read after scr_msg_draw returns, and its bits are merged into flg. This
            // can switch on the text-line block below for this frame.
            flg |= app.cptDrw;
            rcFlg |= 0x400;
        }
        // Bit 0x400 is not cleared between these two checks, so the speaker name is drawn exactly
        // when the text above was.
        if ((flg & 0x400) != 0)
        {
            scr_name_draw(app);
            rcFlg |= 0x400;
        }
        if ((flg & 0x8000) != 0)
        {
            cnt = 0;
            for (; cnt < 4; cnt++)
            {
                // Four free text lines from any_str, starting at x 300 and y 186, each one
                // fontHeight below the last.
                _code_drawString(app, app.any_str[cnt], 0, 0xffff, 300, 186 + (cnt * app.fontHeight), 0, 0xffff, 0, 0);
            }
            // The continue arrow shows only with no effect running or with bit 0x80 of
            // efe_draw_flg set. It bobs 0 to 4 pixels from y 584 + screen_ofy.
            if (((app.efe_draw_flg == 0) || ((app.efe_draw_flg & 0x80) != 0)))
            {
                draw_ptn(app, 0xe1, 894 + screen_ofx, 480 + screen_ofy + 104 + ((app.sysTim / 4) % 5));
            }
            rcFlg |= 0x8000;
        }
        // The mini map delay counts down once per call whatever the flags are, and stops at 0.
        if (app.mini_map_wait > 0)
        {
            app.mini_map_wait--;
        }
        // Hands any clear request raised during this call back in the result, then clears it so
        // the next frame starts at zero.
        rcFlg |= app.clrDrw;
        app.clrDrw = 0;
        return rcFlg;
    }
}
