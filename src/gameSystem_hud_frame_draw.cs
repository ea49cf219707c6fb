/*
 * Allocates the inner rows of the GameLib tables, applies sound volumes, and draws HUD pieces:
 * unscaled or centred patterns, stretched window frames, the on-screen controls of cock_waku_draw
 * with the menu buttons it places through menu_ckpt_item_draw, and full-width digit strings.
 * Pattern sizes come from app.all_ptn, four entries per pattern with width at offset 2 and height
 * at offset 3. get_ptn_width and get_ptn_height return 0 when the pattern's image slot holds -1.
 * Most buttons are drawn and then registered as touch areas with sys_key_req. While their key bit
 * is set in app.joy they are enlarged about their centre. cock_waku_draw updates
 * app.cock_draw_alpha each call, and menu_ckpt_item_draw reads that stored value.
 */
using System;
using System.Text;
using Slb;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
    /// <summary>
    /// draw_ptn2 and draw_ptn_center3 save this flag, set it to 0 for a single draw, then put it
    /// back, so the patterns they draw are never doubled.
    /// </summary>
    int draw_cut_bai_flg;       // 1:切り出し座標を２倍
    /// <summary>
    /// In cock_waku_draw it is added to the select button's X and subtracted from the direction
    /// pad's X and from two return-button X positions, so these move out toward the screen edges.
    /// </summary>
    int disp_size_ofs;          // 横長画面の時の表示位置補正 (screen_ofx)

    /// <summary>
    /// Assigns rows into outer arrays on app and shared_data that must already exist, since every
    /// loop writes app.X[idx] without creating app.X. A second call replaces every row with a new
    /// zeroed one and creates five more snow GameObjects.
    /// </summary>
    private void app_mem_init(GameLib app)
    {
        int idx;
        // The map_emy, map_ex, map_ex2 and map_ex_data_hit tables become 30 by 30 grids, 0x1e rows
        // of 0x1e entries.
        for (idx = 0; idx < 0x1e; idx++)
        {
            app.map_emy_data[idx] = new sbyte[0x1e];
            app.map_ex_data[idx] = new sbyte[0x1e];
            app.map_ex2_data[idx] = new sbyte[0x1e];
            app.map_ex_data_hit[idx] = new short[0x1e];
        }
        for (idx = 0; idx < KEY_DIR_ANA_ALL; idx++)
        {
            // 8 / 2 is integer division, so each scr_stop row holds four shorts.
            app.scr_stop[idx] = new short[8 / 2];
        }
        for (idx = 0; idx < 0x66; idx++)
        {
            app.map_worp[idx] = new sbyte[0xb];
        }
        for (idx = 0; idx < 5; idx++)
        {
            app.sav_tmp_dat[idx] = new short[0x7b];
            app.sav_tmp_dat_name[idx] = new string[8];
        }
        for (idx = 0; idx < 4; idx++)
        {
            app.map_item_max_keep_tbl[idx] = new sbyte[2];
            app.lvup_cnt[idx] = new sbyte[6];
            app.lvup_ani[idx] = new sbyte[6];
        }
        for (idx = 0; idx < 6; idx++)
        {
            app.map_mon_put_dat[idx] = new short[2];
        }
        for (idx = 0; idx < 3; idx++)
        {
            app.map_mon_pat_tbl[idx] = new short[6];
        }
        for (idx = 0; idx < 4; idx++)
        {
            app.monster_dat_tbl[idx] = new int[KEY_DIR_8];	// btl_init clears KEY_DIR_8 columns
            app.btl_mon_ev_cnt[idx] = new sbyte[KEY_DIR_6];	// loops run to KEY_DIR_6
            app.steal_end_chk[idx] = new bool[3];
            app.btl_mon_ev_chk[idx] = new bool[KEY_DIR_6];
            app.btl_emy_skill[idx] = new short[5];
        }
        for (idx = 0; idx < 300; idx++)
        {
            app._tex_size[idx] = new short[2];
        }
        for (idx = 0; idx < 6; idx++)
        {
            app.btl_get_skill[idx] = new short[KEY_DIR_16];
        }
        for (idx = 0; idx < 10; idx++)
        {
            app.draw_2d_req_efe_tbl[idx] = new int[4];
        }
        // Builds 4000 (0xfa0) rows. Each btl_dam_moji row has a third level of 7 entries with 3
        // sbytes each, so this loop alone creates 36000 small arrays.
        for (idx = 0; idx < 0xfa0; idx++)
        {
            app.req_dam_tbl[idx] = new short[9];
            app.btl_dam_moji[idx] = new sbyte[7][];
            for (int idx2 = 0; idx2 < 7; idx2++)
            {
                app.btl_dam_moji[idx][idx2] = new sbyte[3];
            }
        }
        for (idx = 0; idx < KEY_DIR_SC_UP; idx++)
        {
            app.btl_chr_stat_counter[idx] = new sbyte[KEY_DIR_24];	// counters 0..37 (btl_chr_clear), 32 is used
            app.btl_stat_chk_start_cnt[idx] = new sbyte[KEY_DIR_24];
            app.btl_stat_chk_max_cnt[idx] = new sbyte[KEY_DIR_24];
        }
        // Every move_ table gets the same shape, KEY_DIR_2 rows of six slots. The efe, snd, fset,
        // hset and cmd tables nest deeper under each slot.
        for (idx = 0; idx < KEY_DIR_2; idx++)
        {
            app.move_pos_x[idx] = new short[6];
            app.move_pos_y[idx] = new short[6];
            app.move_spd[idx] = new short[6];
            app.move_wait[idx] = new short[6];
            app.move_muki[idx] = new sbyte[6];
            app.move_jmp[idx] = new sbyte[6];
            app.move_pyon_cnt[idx] = new sbyte[6];
            app.move_flg_set[idx] = new int[6];
            app.move_flg_clr[idx] = new int[6];
            app.move_pyon_rot[idx] = new sbyte[6];
            app.move_pru_cnt[idx] = new sbyte[6];
            app.move_ptn_num[idx] = new short[6];
            app.move_ang[idx] = new sbyte[6];
            app.move_ang_cnt[idx] = new sbyte[6];
            app.move_alpha[idx] = new sbyte[6];
            app.move_alpha_time[idx] = new sbyte[6];
            app.move_efe_para[idx] = new sbyte[6][];
            app.move_snd_para[idx] = new sbyte[6][];
            for (int idx2 = 0; idx2 < 6; idx2++)
            {
                app.move_efe_para[idx][idx2] = new sbyte[7]; 
                app.move_snd_para[idx][idx2] = new sbyte[2];
            }
            app.move_fset_para[idx] = new short[6][][];
            app.move_hset_para[idx] = new short[6][][];
            app.move_cmd_para[idx] = new short[6][][];
            // The middle level has length 1, so each slot holds one pair of shorts, reached as
            // [idx][slot][0][0] and [idx][slot][0][1].
            for (int idx2 = 0; idx2 < 6; idx2++)
            {
                app.move_fset_para[idx][idx2] = new short[1][];
                app.move_hset_para[idx][idx2] = new short[1][];
                app.move_cmd_para[idx][idx2] = new short[1][];
                for (int idx3 = 0; idx3 < 1; idx3++)
                {
                  app.move_fset_para[idx][idx2][idx3] = new short[2];
                  app.move_hset_para[idx][idx2][idx3] = new short[2];
                  app.move_cmd_para[idx][idx2][idx3] = new short[2];
                }
            }
            app.move_pyon_rot_frame[idx] = new sbyte[6];
            app.move_draw_ofx[idx] = new sbyte[6];
            app.move_draw_ofy[idx] = new sbyte[6];
            app.move_blend_add[idx] = new sbyte[6];
            app.move_blend_add_cnt[idx] = new sbyte[6];
            app.move_blend_add_time[idx] = new sbyte[6];
            app.move_pos_z[idx] = new int[6];
            app.move_zspd[idx] = new int[6];
        }
        // The wk_move_ tables copy the shape of one move_ row: six slots with the same inner sizes
        // of 7, 2 and 1 by 2.
        for (idx = 0; idx < 6; idx++)
        {
            app.wk_move_efe_para[idx] = new sbyte[7];
            app.wk_move_snd_para[idx] = new sbyte[2];
            app.wk_move_fset_para[idx] = new short[1][];
            app.wk_move_hset_para[idx] = new short[1][];
            app.wk_move_cmd_para[idx] = new short[1][];
            for (int idx2 = 0; idx2 < 1; idx2++)
            {
                app.wk_move_fset_para[idx][idx2] = new short[2];
                app.wk_move_hset_para[idx][idx2] = new short[2];
                app.wk_move_cmd_para[idx][idx2] = new short[2];
            }
        }
        for (idx = 0; idx < KEY_ALL_WORK_IDX; idx++)
        {
            app.worp_para[idx] = new int[4];
        }
        for (idx = 0; idx < 4; idx++)
        {
            app.uin_posi[idx] = new short[4];
        }
        for (idx = 0; idx < KEY_DIR_16; idx++)
        {
            app.top_msg_tbl[idx] = new short[8];
        }
        // These go into shared_data, not app. cock_waku_draw reads entry 0 as the direction pad's
        // position offset.
        for (idx = 0; idx < 11; idx++)
        {
            shared_data.key_disp_ofs[idx] = new KeyOfs();
        }
        for (idx = 0; idx < 5; idx++)
        {
            // The five snow emitters (snow_draw, snow_dat_reset, btl_snow_stop): blank objects,
            // their particle asset is lost.
            app.snow_obj[idx] = new GameObject("snow " + idx);
            app.snow_obj[idx].AddComponent<ParticleEmitter>();
        }
        // Runs after every table above is allocated.
        effect_work_init();
    }

    private void snd_vol_chg(GameLib app)
    {
        // sys_save[2], [KEY_DIR_12] and [KEY_DIR_13] hold volumes as percents; 75 becomes 0.75. Only the
        // first one is also kept in shared_data.sound_main_vol.
        shared_data.sound_main_vol = (((float)app.sys_save[2]) / 100f);
        SndDrv.vol_set(shared_data.sound_main_vol, (((float)app.sys_save[KEY_DIR_12]) / 100f), (((float)app.sys_save[KEY_DIR_13]) / 100f));
    }
    
    /// <summary>
    /// Sets one channel directly from a percent, without touching sys_save or
    /// shared_data.sound_main_vol as snd_vol_chg does. idx must be 0, 1 or 2, or the table write
    /// throws IndexOutOfRangeException.
    /// </summary>
    private void snd_vol_chg_idx(int idx, float vol)
    {
        // The two channels not chosen are passed as -1f. For example, idx 1 with vol 50 sends (-1,
        // 0.5, -1) to SndDrv.vol_set.
        float[] vol_tbl = new[] {-1f, -1f, -1f};
        vol_tbl[idx] = vol / 100f;
        SndDrv.vol_set(vol_tbl[0], vol_tbl[1], vol_tbl[2]);
        // SndDrv.se_stop(0) is called only when channel 0 is set to exactly 0. A zero on channel 1
        // or 2 does not call it.
        if ((vol == 0f) && (idx == 0))
        {
            SndDrv.se_stop(0);
        }
    }

    /// <summary>
    /// Saves both doubling flags, clears them for this one draw_ptn call, and restores them, so the
    /// caller's flag settings are unchanged afterwards.
    /// </summary>
    private void draw_ptn2(GameLib app, int ptn, int x, int y)
    {
        int cut_bai_bak = draw_cut_bai_flg;
        int pos_bai_bak = draw_pos_bai_flg;
        draw_cut_bai_flg = 0;
        draw_pos_bai_flg = 0;
        draw_ptn(app, ptn, x, y);
        draw_cut_bai_flg = cut_bai_bak;
        draw_pos_bai_flg = pos_bai_bak;
    }

    private void draw_ptn_center2(GameLib app, int ptn, int x, int y)
    {
        // Entry 2 of the pattern's four all_ptn values is its width. The cast to ushort happens
        // before the halving. Width 120 drawn at x 400 starts at 340. Unlike get_ptn_width, this
        // does not check whether the image is loaded.
        int ptn_ofs = ptn * 4;
        x -= (ushort) app.all_ptn[ptn_ofs + 2] / 2;
        draw_ptn2(app, ptn, x, y);
    }

    /// <summary>
    /// Centres the pattern on both axes using halves of the width and height, with the same flag
    /// save, clear and restore as draw_ptn2. It then draws at 100 percent zoom through
    /// draw_ptn_sub2, passing col in the same argument slot window_draw3 uses for its colour.
    /// </summary>
    private void draw_ptn_center3(GameLib app, int ptn, int x, int y, int col)
    {
        int cut_bai_bak = draw_cut_bai_flg;
        int pos_bai_bak = draw_pos_bai_flg;
        int ptn_ofs = ptn * 4;
        x -= (ushort) app.all_ptn[ptn_ofs + 2] / 2;
        y -= (ushort) app.all_ptn[ptn_ofs + 3] / 2;
        draw_cut_bai_flg = 0;
        draw_pos_bai_flg = 0;
        draw_ptn_sub2(app, ptn, x, y, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
        draw_cut_bai_flg = cut_bai_bak;
        draw_pos_bai_flg = pos_bai_bak;
    }

    /// <summary>
    /// Draws a window as one stretched fill plus a frame of four stretched edges and four unscaled
    /// corners. mode bits pick the colour, which parts are drawn and which pattern set is used.
    /// </summary>
    private void window_draw3(GameLib app, int x, int y, int wh, int ht, int mode)
    {
        int col = 100;
        float ratex;
        float ratey;
        int zoomx;
        int zoomy;
        int frame_ofs = 0;
        int fill_ptn = 0x20b;
        if ((mode & 0x100000) != 0)
        {
            // (sysTim / 2) & 1 flips every two sysTim ticks, so col alternates between 155 and
            // 310.
            col = 0x9b + (((app.sysTim / 2) & 1) * 0x9b);
        }
        else if ((mode & 0x4000) != 0)
        {
            col = icade_col_par_get();
        }
        // This is tested after the blink/icade chain, so bit 0x8000 overrides both of them.
        if ((mode & 0x8000) != 0)
        {
            col = KEY_DIR_16;
        }
        // 0x1860 covers bits 0x1000, 0x800, 0x40 and 0x20. With none of them set, nothing is
        // drawn. 0x800 suppresses only the fill and 0x1000 only the frame.
        if ((mode & 0x1860) != 0)
        {
            // The fill is inset 5 pixels on each side and scaled against a 52-pixel base. Adding
            // 0.009 lifts values that fall just short of a whole percent before truncation. For wh
            // 114, ratex is 2.0 and zoomx is 200.
            ratex = ((wh - 10) / 52f);
            ratey = ((ht - 10) / 52f);
            zoomx = (int) (((ratex + 0.009) * 100.0));
            zoomy = (int) (((ratey + 0.009) * 100.0));
            // This is tested before the 0x5000 case. The USER_KEY_BUTTON_MAX bit both switches the
            // fill to 0x202 and moves every frame pattern 9 numbers lower.
            if ((mode & USER_KEY_BUTTON_MAX) != 0)
            {
                frame_ofs = 9;
                fill_ptn = 0x202;
            }
            else if ((mode & 0x5000) == 0x5000)
            {
                fill_ptn = 0x202;
            }
            if ((mode & 0x800) == 0)
            {
                draw_ptn_sub2(app, fill_ptn, x + 5, y + 5, zoomx, zoomy, 0, 100, col, 0, 0, 0, 0, 0, 0);
            }
            if ((mode & 0x1000) == 0)
            {
                // The top and bottom edges start KEY_DIR_14 in from the left and stretch over wh
                // minus KEY_DIR_MAX against a 4-pixel base. The left and right edges do the same
                // vertically with ht.
                ratex = ((wh - KEY_DIR_MAX) / 4f);
                zoomx = (int) (((ratex + 0.009) * 100.0));
                draw_ptn_sub2(app, 0x204 - frame_ofs, x + KEY_DIR_14, y, zoomx, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0x209 - frame_ofs, x + KEY_DIR_14, (y + ht) - KEY_DIR_14, zoomx, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
                ratey = ((ht - KEY_DIR_MAX) / 4f);
                zoomy = (int) (((ratey + 0.009) * 100.0));
                draw_ptn_sub2(app, 0x206 - frame_ofs, x, y + KEY_DIR_14, 100, zoomy, 0, 100, col, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0x207 - frame_ofs, (x + wh) - KEY_DIR_14, y + KEY_DIR_14, 100, zoomy, 0, 100, col, 0, 0, 0, 0, 0, 0);
                // The corners are drawn at 100 percent. The right and bottom ones sit KEY_DIR_14
                // in from x + wh and y + ht.
                draw_ptn_sub2(app, 0x203 - frame_ofs, x, y, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0x205 - frame_ofs, (x + wh) - KEY_DIR_14, y, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 520 - frame_ofs, x, (y + ht) - KEY_DIR_14, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
                draw_ptn_sub2(app, 0x20a - frame_ofs, (x + wh) - KEY_DIR_14, (y + ht) - KEY_DIR_14, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// The first half draws the faded HUD controls or the auto-heal dialog, registering touch areas
    /// as it goes. The second half draws return and menu buttons from app.c_menu_return[0] and [1].
    /// When mode is 1, the second half draws only the return button for value 3.
    /// </summary>
    private void cock_waku_draw(GameLib app, int mode)
    {
        int pos_x;
        int pos_y;
        int num3;
        int ptn_h;
        int menu_on = 1;
        int hud_on = 1;
        int col = 100;
        int zoom = 100;
        int ofs_x = 0;
        int ofs_y = 0;
        // menu_on gates the menu buttons and the second half of this method. hud_on gates the whole
        // HUD. While the move-end flag is set in phase KEY_DIR_SC_DN, both are cleared.
        if ((app.efe_wait_pha != 0) || (((app.efe_draw_flg != 0) && ((app.efe_draw_flg & 0x7f) == 11)) || ((app.efe_draw_flg & 0x7f) == KEY_DIR_SC_UP)))
        {
            // This is reached while an effect wait phase runs or the low seven bits of
            // efe_draw_flg are 11 or KEY_DIR_SC_UP. The HUD still draws but the menu buttons do
            // not.
            menu_on = 0;
        }
        else if ((app.gamPha == KEY_DIR_SC_DN) && ((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) != 0))
        {
            menu_on = 0;
            hud_on = 0;
        }
        // The first half runs outside phase KEY_DIR_SC_DN. Inside that phase it runs when the
        // script isn't locked, no message is waiting and all three airship values are 0, or when
        // scr_hensu[3] is 14 or KEY_DIR_1, or when an effect wait phase is active.
        if ((app.gamPha != KEY_DIR_SC_DN) || ((!Scr_lock_chk(app) && (app.scr_msg_wait == 0) && (app.air_ship_addy == 0) && (app.air_ship_obj_x == 0) && (app.air_ship_obj_y == 0)) || ((app.scr_hensu[3] == 14) || (app.scr_hensu[3] == KEY_DIR_1) || (app.efe_wait_pha != 0))))
        {
            if ((shared_data.key_spr_not_draw == 0) && (hud_on != 0))
            {
                // The controls are drawn only with no auto-heal phase. When one is active, the
                // dialog further down takes their place.
                if (app.heal_auto_pha == 0)
                {
                    // Controls show while syswindow_key_on_wait is above 0, or while both bits of
                    // 0x101 are clear and either KEY_DIR_ASTER is clear or KEY_DIR_2 is set with
                    // KEY_DIR_18 clear.
                    if ((shared_data.syswindow_key_on_wait > 0) || (((shared_data.sys_window_flg & 0x101) == 0) && ((((shared_data.sys_window_flg & KEY_DIR_18) == 0) && ((shared_data.sys_window_flg & KEY_DIR_2) != 0)) || ((shared_data.sys_window_flg & KEY_DIR_ASTER) == 0))))
                    {
                        // While cock_half_wait is under 0x1a the HUD fades out: from 100 it goes
                        // 90, 80, and so on down to 30, then 20, then it is set to 26 and stays
                        // there. Otherwise it fades in by 10: from 26 it goes 36 up to 96, then
                        // 106, then it is set to 100. col stays 100 once the alpha reaches 100.
                        if (app.cock_half_wait < 0x1a)
                        {
                            if (app.cock_draw_alpha <= 0x1a)
                            {
                                app.cock_draw_alpha = 0x1a;
                            }
                            else
                            {
                                app.cock_draw_alpha -= 10;
                            }
                            col = app.cock_draw_alpha;
                        }
                        else if (app.cock_draw_alpha != 100)
                        {
                            if (app.cock_draw_alpha >= 100)
                            {
                                app.cock_draw_alpha = 100;
                            }
                            else
                            {
                                app.cock_draw_alpha += 10;
                            }
                            col = app.cock_draw_alpha;
                        }
                        // sys_save[30] scales the fade as a percent with truncation: alpha 80 with
                        // a setting of 50 gives 40.
                        col = (col * app.sys_save[30]) / 100;
                        int sel_type = select_btn_typ_get(app);
                        // A select_btn_typ_get result of 0 means no select button is drawn.
                        if (sel_type != 0)
                        {
                            pos_x = 0x2ea + disp_size_ofs;
                            pos_y = 0x1d4 + screen_ofy;
                            select_btn_draw(app, sel_type, pos_x, pos_y, col);
                        }
                        // The pad needs sys_save[KEY_DIR_14] above 1 and sys_save[KEY_DIR_17] at
                        // 0. A setting of exactly 3 draws it at KEY_ALL_WORK_IDX percent instead
                        // of 100.
                        if ((app.sys_save[KEY_DIR_14] > 1) && (app.sys_save[KEY_DIR_17] == 0))
                        {
                            pos_x = (30 + shared_data.key_disp_ofs[0].ofsX) - disp_size_ofs;
                            pos_y = (340 + shared_data.key_disp_ofs[0].ofsY) + screen_ofy;
                            int key_zoom = 100;
                            if (app.sys_save[KEY_DIR_14] == 3)
                            {
                                key_zoom = KEY_ALL_WORK_IDX;
                            }
                            int dir_drawn = 0;
                            // A key_deg of -1, or any of the three interstitial or banner flags
                            // being set, skips the table search and leaves dir_drawn at 0.
                            if (((shared_data.key_deg != -1) && (admob_show_interstitial_flg == 0)) && ((cb_show_interstitial_flg == 0) && (map_ad_banner_show_flg == 0)))
                            {
                                // Each analog_key_dir_flg value maps to the sys_tex_font index at
                                // the same position in dir_tex_tbl, for example 0x41 to 7. The first
                                // match wins. A flag not in the list falls back to texture 2
                                // below.
                                long[] dir_flg_tbl = new[] { 0x40L, 0x41L, 1L, 0x81L, 0x80L, 0x88L, 8L, 0x48L };
                                int[] dir_tex_tbl = new[] { 3, 7, 4, 8, 5, 9, 6, 10 };
                                for (num3 = 0; num3 < 8; num3 += 1)
                                {
                                    if (shared_data.analog_key_dir_flg == dir_flg_tbl[num3])
                                    {
                                        int tex_idx = dir_tex_tbl[num3];
                                        SprReqSub(shared_data.sys_tex_font[tex_idx], pos_x, pos_y, -1, -1,-1, -1, 0, 0, key_zoom, key_zoom, 0, -1, 0, col, 100);
                                        dir_drawn = 1;
                                        break;
                                    }
                                }
                            }
                            if (dir_drawn == 0)
                            {
                                SprReqSub(shared_data.sys_tex_font[2], pos_x, pos_y, -1, -1, -1, -1, 0, 0, key_zoom, key_zoom, 0, -1, 0, col, 100);
                            }
                        }
                        // The button is always drawn when enabled, but its touch key and
                        // icase_joy_act_req(108, 0) are requested only while crack_flg is 0.
                        if (app.sys_save[70] != 0 && !ad_disable_chk())
                        {
                            pos_x = 0x2c1 + screen_ofx;
                            pos_y = KEY_DIR_1;
                            if (shared_data.crack_flg == 0)
                            {
                                sys_key_req(KEY_DIR_1, pos_x - 6, pos_y, 0xa5, 90, 1, 2);
                                icase_joy_act_req(108, 0);
                            }
                            // While pressed, zoom is KEY_ALL_WORK_IDX and the offsets shift the
                            // pattern by half the size change so it grows about its centre. A
                            // width of 80 at zoom 120 gives (80 - 96) / 2 = -8.
                            if ((app.joy & key_idx_flg_tbl[KEY_DIR_1]) != 0L)
                            {
                                zoom = KEY_ALL_WORK_IDX;
                                num3 = get_ptn_width(app, 502);
                                ptn_h = get_ptn_height(app, 502);
                                ofs_x = (((int) num3) - ((num3 * zoom) / 100)) / 2;
                                ofs_y = (((int) ptn_h) - ((ptn_h * zoom) / 100)) / 2;
                            }
                            draw_ptn_sub2(app, 502, (pos_x + 10) + ofs_x, (pos_y + 10) + ofs_y, zoom, zoom, 0, col, 100, 0, 0, 0, 0, 0, 0);
                        }
                        if (menu_on != 0)
                        {
                            // The menu item 2 button needs scr_flg[KEY_DIR_1], scr_hensu[261] and
                            // btl_jump all at 0 and sys_save[KEY_DIR_ALL] set. Its touch key is
                            // KEY_DIR_2.
                            if (app.scr_flg[KEY_DIR_1] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0 && app.sys_save[KEY_DIR_ALL] != 0)
                            {
                                menu_ckpt_item_draw(app, 2, 0x36b + screen_ofx, KEY_DIR_1 - screen_ofy, 3, 0, KEY_DIR_2);
                                icase_joy_act_req(106, 0);
                            }
                            if (app.sys_save[15] != 0)
                            {
                                pos_x = 0x36b + screen_ofx;
                                pos_y = 0xd7 - screen_ofy;
                                // zoom and the offsets are reset because the pressed-button block
                                // above may have left them enlarged.
                                zoom = 100;
                                ofs_x = 0;
                                ofs_y = 0;
                                if ((app.joy & key_idx_flg_tbl[KEY_DIR_3]) != 0L)
                                {
                                    zoom = KEY_ALL_WORK_IDX;
                                    num3 = get_ptn_width(app, 72);
                                    ptn_h = get_ptn_height(app, 72);
                                    ofs_x = (((int) num3) - ((num3 * zoom) / 100)) / 2;
                                    ofs_y = (((int) ptn_h) - ((ptn_h * zoom) / 100)) / 2;
                                }
                                draw_ptn_sub2(app, 72, (pos_x + 10) + ofs_x, (pos_y + 10) + ofs_y, zoom, zoom, 0, col, 100, 0, 0, 0, 0, 0, 0);
                                sys_key_req(KEY_DIR_3, pos_x - 6, pos_y, 90, 90, 1, 2);
                            }
                            // pad_chg_draw is drawn with the same faded and scaled col.
                            pad_chg_draw(app, col);
                        }
                    }
                }
                // This is a separate test, but it is the complement of the heal_auto_pha == 0 test
                // above. Phase 1 shows a two-choice window. Phases 2 to 4 show a result message.
                // Any other nonzero phase draws the window and the bobbing pattern with no text.
                if (app.heal_auto_pha != 0)
                {
                    __setColor(app, 0xffffff);
                    if (app.heal_auto_pha == 1)
                    {
                        if (japan)
                        {
                            // (app.selAsk + 1) & 1 passes 1 when selAsk is 0 and 0 when it is 1.
                            sel_window_draw(app, 8, 0xcd, menu_sel_str_tbl[5], menu_sel_ans_str_tbl[5],2, (app.selAsk + 1) & 1, KEY_DIR_5, 1);
                        }
                        else
                        {
                            sel_window_draw(app, 8, 0xcd, e_menu_sel_str_tbl[5], e_menu_sel_ans_str_tbl[5], 2, (app.selAsk + 1) & 1, KEY_DIR_5, 1);
                        }
                    }
                    else
                    {
                        window_draw(app, 8, 0xcd, 0x3b0, 230, 8, 2, 100);
                        setShadowColor(app, 0);
                        if (japan)
                        {
                            if (app.heal_auto_pha == 2)
                            {
                                drawString_sub(app, "ＨＰを回復しました。", 480, 0x133, 9);
                            }
                            else if (app.heal_auto_pha == 3)
                            {
                                drawString_sub(app, "全員のＨＰはすでに最大値です！", 480, 0x133, 9);
                            }
                            else if (app.heal_auto_pha == 4)
                            {
                                drawString_sub(app, "回復魔法を使用できるキャラクターがいません！", 480, 0x133, 9);
                            }
                        }
                        else if (app.heal_auto_pha == 2)
                        {
                            drawString_sub(app, "HP restored!", 480, 0x133, 9);
                        }
                        else if (app.heal_auto_pha == 3)
                        {
                            drawString_sub(app, "Party HP is already full!", 480, 0x133, 9);
                        }
                        else if (app.heal_auto_pha == 4)
                        {
                            drawString_sub(app, "No one with HP restoring magic in the party!", 480, 0x133, 9);
                        }
                        // (sysTim / 4) % 5 cycles the pattern's y offset through 0 to 4, one step
                        // every four ticks.
                        draw_ptn(app, 0xe1, 860, 0x163 + ((app.sysTim / 4) % 5));
                        // The touch area spans the full screen, shifted back by the screen
                        // offsets, so a tap anywhere counts as key 4 and closes the message phase.
                        sys_key_req(4, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
                    }
                }
            }
        }
        // Airship movement or a cleared menu_on hides all of the return and menu buttons below.
        if (menu_on == 0 || app.air_ship_addy != 0 || (app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0))
        {
            return;
        }
        // This block is skipped only when the script is locked or a message is waiting, and
        // scr_hensu[3] is 12 or 13 at the same time.
        if ((!Scr_lock_chk(app) && (app.scr_msg_wait == 0)) || ((app.scr_hensu[3] != 12) && (app.scr_hensu[3] != 13)))
        {
            if (mode != 1)
            {
                // Values 3 and 4 both draw item 0, with types 2 and 0. Value 2 draws item 1, 9
                // draws item 3, and KEY_DIR_3 shows the double-tap hint. In phase 20 with mnuFlg
                // 0, only 3, 2 and 4 draw, and they use top-left positions.
                if (app.c_menu_return[0] != 0)
                {
                    if ((app.gamPha != 20) || (app.mnuFlg != 0))
                    {
                        if (app.c_menu_return[0] == 3)
                        {
                            menu_ckpt_item_draw(app, 0, 0x368, 0x222, 2, 0, 8);
                        }
                        else if ((app.c_menu_return[0] == 2) && (twitter_req_stat == 0))
                        {
                            menu_ckpt_item_draw(app, 1, 0x36b + screen_ofx, 0x13b - screen_ofy, 2, 0, 8);
                        }
                        else if (app.c_menu_return[0] == 4)
                        {
                            menu_ckpt_item_draw(app, 0, 0x368, 0x222, 0, 0, 8);
                        }
                        else if (app.c_menu_return[0] == 9)
                        {
                            menu_ckpt_item_draw(app, 3, 0x368, 0x222, 2, 0, 8);
                        }
                        else if (app.c_menu_return[0] == KEY_DIR_3)
                        {
                            // double_touch_init(true) is called only while double_touch_chk_flg is
                            // false.
                            if (!double_touch_chk_flg)
                            {
                                double_touch_init(true);
                            }
                            __setColor(app, 0xffffff);
                            if (japan)
                            {
                                _drawString("ダブルタップでスキップ", 670, 6);
                            }
                            else
                            {
                                _drawString("Double tap to skip", 670, 6);
                            }
                        }
                    }
                    else if (app.c_menu_return[0] == 3)
                    {
                        menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);
                    }
                    else if (app.c_menu_return[0] == 2)
                    {
                        menu_ckpt_item_draw(app, 1, 10 - screen_ofx, 4 - screen_ofy, 0, 0, 8);
                    }
                    else if (app.c_menu_return[0] == 4)
                    {
                        menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8);
                    }
                }
                // The second slot uses touch key 9 in every case. Value 5 draws item KEY_DIR_21
                // only when sys_save[KEY_DIR_MAX] is set. KEY_DIR_27 draws item 5, 6 draws item 7,
                // and KEY_DIR_2 draws item 0.
                if (app.c_menu_return[1] != 0)
                {
                    if (app.c_menu_return[1] == 5)
                    {
                        if (app.sys_save[KEY_DIR_MAX] != 0)
                        {
                            menu_ckpt_item_draw(app, KEY_DIR_21, 0x36b + screen_ofx, 0x73 - screen_ofy, 3, 0, 9);
                            icase_joy_act_req(0x69, 0);
                        }
                    }
                    else if (app.c_menu_return[1] == KEY_DIR_27)
                    {
                        menu_ckpt_item_draw(app, 5, KEY_DIR_1 - screen_ofx, KEY_DIR_1 - screen_ofy, 3, 0, 9);
                    }
                    else if (app.c_menu_return[1] == 6)
                    {
                        menu_ckpt_item_draw(app, 7, 0x2ad, 4, 3, 0, 9);
                    }
                    else if (app.c_menu_return[1] == KEY_DIR_2)
                    {
                        menu_ckpt_item_draw(app, 0, 0x2ad, 4, 3, 0, 9);
                    }
                }
            }
            else
            {
                // In mode 1 only the return button for value 3 is drawn, at a position offset by
                // the screen offsets.
                if ((app.c_menu_return[0] != 0) && (app.c_menu_return[0] == 3))
                {
                    menu_ckpt_item_draw(app, 0, 0x36f + screen_ofx, 0x22f + screen_ofy, 2, 0, 8);
                }
            }
        }
    }

    /// <summary>
    /// Builds the digits from least significant to most, prepending each one from the full-width or
    /// English digit table. zketa is a minimum digit count and pads with zeros, and the do-while
    /// always emits at least one digit. For -42 with zketa 4 the result is "0042", then the minus
    /// sign is added: "-0042".
    /// </summary>
    private string get_str_large_num(GameLib app, int data, int zketa)
    {
        int index;
        int minus_flg = 0;
        StringBuilder builder = new StringBuilder();
        if (data < 0)
        {
            minus_flg = 1;
            data *= -1;
        }
        do
        {
            index = data % 10;
            data /= 10;
            if (japan)
            {
                builder.Insert(0, num_str_large[index]);
            }
            else
            {
                builder.Insert(0, e_num_str_large[index]);
            }
            if (zketa != 0)
            {
                zketa--;
            }
        }
        while ((data != 0) || (zketa != 0));

        // The sign is added after padding, so it sits outside the zketa digits rather than
        // counting as one.
        if (minus_flg != 0)
        {
            if (japan)
            {
                builder.Insert(0, "－");
            }
            else
            {
                builder.Insert(0, "-");
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// This is the long version of the digit loop, with the same padding rule. It has no minus-sign
    /// step.
    /// </summary>
    private string get_str_large_numL(GameLib app, long data, int zketa)
    {
        long index;
        StringBuilder builder = new StringBuilder();
        do
        {
            index = data % 10L;
            data /= 10L;
            if (japan)
            {
                builder.Insert(0, num_str_large[index]);
            }
            else
            {
                builder.Insert(0, e_num_str_large[index]);
            }
            if (zketa != 0)
            {
                zketa--;
            }
        }
        while ((data != 0L) || (zketa != 0));
        return builder.ToString();
    }

    /// <summary>
    /// Returns a digit count from 1 to 6 by comparing against 9, 99, 999, 9999 and 99999. For 12345
    /// it fails the first four and returns 5. The loop stops before the last entry, so every value
    /// above 99999 returns 6, and any value of 9 or less, negatives included, returns 1.
    /// </summary>
    private int get_num_keta(GameLib app, int data)
    {
        int[] keta_max_tbl = new int[] { 9, 0x63, 0x3e7, 0x270f, 0x1869f, 0xf423f };
        int idx = 0;
        while (idx < keta_max_tbl.Length - 1)
        {
            if (data <= keta_max_tbl[idx])
            {
                return (idx + 1);
            }
            idx++;
        }
        return (idx + 1);
    }

    /// <summary>
    /// Draws one button picked by menu_item and, when key_req is nonzero, registers its touch area
    /// under that key. Items 0, 3, KEY_DIR_21, 2, 5, 8, 9 and 1 have their own branches. Every
    /// other item goes through the table-driven branch.
    /// </summary>
    private void menu_ckpt_item_draw(GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req)
    {
        int[] frame_ptn_tbl = new int[] { -1, -1, -1, -1, -1, -1 };
        // Each row is indexed by menu_item: column 0 and column 1 are the patterns chosen by
        // menu_item_sel & 1, and column 2 is a sftKeyTbl index for a label, or -1 for none. A
        // menu_item of 35 or more throws in the branches that read the table.
        int[,] item_ptn_tbl = new[, ] { 
	                { -1, -1, 3 },
	                { -1, -1, -1 },
	                { 0x130, 0x130, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { 0x47, 0x47, KEY_DIR_27 },
	                { 0x52, 0x52, -1 },
	                { -1, -1, -1 },
	                { 70, 70, KEY_DIR_SC_UP },
	                { 0x3d, 0x3d, KEY_DIR_SC_DN },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 },
	                { -1, -1, -1 }
                };
        int rgb_alpha;
        int ptn_w;
        int ptn_h;
        int col = 100;
        int zoom = 100;
        int ofs_x = 0;
        int ofs_y = 0;
        // Uses the same alpha choice as cock_waku_draw but only reads app.cock_draw_alpha. The
        // fade step itself happens in cock_waku_draw.
        if (app.cock_half_wait < 0x1a)
        {
            col = app.cock_draw_alpha;
        }
        else if (app.cock_draw_alpha != 100)
        {
            col = app.cock_draw_alpha;
        }
        col = (col * app.sys_save[30]) / 100;
        // A key_req of 0 means the button is never enlarged and no touch area is registered.
        if ((key_req != 0) && ((app.joy & key_idx_flg_tbl[key_req]) != 0L))
        {
            zoom = KEY_ALL_WORK_IDX;
        }
        // Items 0 and 3 share pattern 0x45, are hidden while soft_key_ret_hide is set, and skip
        // the HUD fade. Their colour comes from rgb_alpha, in the same argument slot window_draw3
        // uses for col.
        if ((menu_item == 0) || (menu_item == 3))
        {
            if (app.soft_key_ret_hide == 0)
            {
				if (zoom != 100) {
					ptn_w = this.get_ptn_width(app, 0x45);
					ptn_h = this.get_ptn_height(app, 0x45);
					ofs_x = (ptn_w - ptn_w * zoom / 100) / 2;
					ofs_y = (ptn_h - ptn_h * zoom / 100) / 2;
				}
                // sys_save[17] set forces 100. Otherwise battle phases 2, 6 and 7 take
                // b_icade_col_par_get and everything else takes icade_col_par_get.
                if (app.sys_save[17] == 0)
                {
                    if (app.battle_flg && ((app.btl_pha == 2) || (app.btl_pha == 6) || (app.btl_pha == 7)))
                    {
                        rgb_alpha = b_icade_col_par_get();
                    }
                    else
                    {
                        rgb_alpha = icade_col_par_get();
                    }
                }
                else
                {
                    rgb_alpha = 100;
                }
				draw_ptn_sub2(app, 0x45, x + ofs_x, y + ofs_y, zoom, zoom, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
                // The touch area uses the unzoomed size at x, y, not the shifted drawing position.
                ptn_w = get_ptn_width(app, 0x45);
                ptn_h = get_ptn_height(app, 0x45);
                if (key_req != 0)
                {
                    sys_key_req(key_req, x, y, ptn_w, ptn_h, 1, 2);
                }
            }
        }
        else if (menu_item == KEY_DIR_21)
        {
            // Items KEY_DIR_21, 2 and 1 draw 10 pixels in from x and y and register a fixed 90 by
            // 90 area starting at x - 6.
            if (zoom != 100) {
				ptn_w = this.get_ptn_width(app, 0x52);
				ptn_h = this.get_ptn_height(app, 0x52);
				ofs_x = (ptn_w - ptn_w * zoom / 100) / 2;
				ofs_y = (ptn_h - ptn_h * zoom / 100) / 2;
			}
			draw_ptn_sub2(app, 0x52, x + 10 + ofs_x, y + 10 + ofs_y, zoom, zoom, 0, col, 100, 0, 0, 0, 0, 0, 0);
            if (key_req != 0)
            {
                sys_key_req(key_req, (x - 6), y, 90, 90, 1, 2);
            }
        }
        else if (menu_item == 2)
        {
            if (zoom != 100) {
				ptn_w = this.get_ptn_width(app, item_ptn_tbl[menu_item, 0]);
				ptn_h = this.get_ptn_height(app, item_ptn_tbl[menu_item, 0]);
				ofs_x = (ptn_w - ptn_w * zoom / 100) / 2;
				ofs_y = (ptn_h - ptn_h * zoom / 100) / 2;
			}
			draw_ptn_sub2(app, item_ptn_tbl[menu_item, 0], x + 10 + ofs_x, y + 10 + ofs_y, zoom, zoom, 0, col, 100, 0, 0, 0, 0, 0, 0);
            if (key_req != 0)
            {
                sys_key_req(key_req, (x - 6), y, 90, 90, 1, 2);
            }
        }
        else if (menu_item == 5)
        {
            if (zoom != 100) {
				ptn_w = this.get_ptn_width(app, item_ptn_tbl[menu_item, 0]);
				ptn_h = this.get_ptn_height(app, item_ptn_tbl[menu_item, 0]);
				ofs_x = (ptn_w - ptn_w * zoom / 100) / 2;
				ofs_y = (ptn_h - ptn_h * zoom / 100) / 2;
			}
			// Item 5 skips the HUD fade. 100 * sys_save[30] / 100 is simply sys_save[30].
			draw_ptn_sub2(app, item_ptn_tbl[menu_item, 0], x + ofs_x, y + ofs_y, zoom, zoom, 0, 100 * app.sys_save[30] / 100, 100, 0, 0, 0, 0, 0, 0);
            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, 90, 90, 1, 2);
            }
        }
        else if ((menu_item == 9) || (menu_item == 8))
        {
            // Items 8 and 9 never enlarge, and their touch area is the pattern's own size.
            draw_ptn_sub2(app, item_ptn_tbl[menu_item, 0], x, y, 100, 100, 0, col, 100, 0, 0, 0, 0, 0, 0);
            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, get_ptn_width(app, item_ptn_tbl[menu_item, 0]), get_ptn_height(app, item_ptn_tbl[menu_item, 0]), 1, 2);
            }
        }
        else if (menu_item != 1)
        {
            // The size stays 0 when no pattern is drawn, so a key_req on a -1 row registers an
            // empty area. menu_item_type must be 0 to 5 to index frame_ptn_tbl.
            ptn_w = 0;
            ptn_h = 0;
            if (frame_ptn_tbl[menu_item_type] >= 0)
            {
                draw_ptn(app, frame_ptn_tbl[menu_item_type], x, y);
                ptn_w = get_ptn_width(app, frame_ptn_tbl[menu_item_type]);
                ptn_h = get_ptn_height(app, frame_ptn_tbl[menu_item_type]);
            }
            if (item_ptn_tbl[menu_item, menu_item_sel & 1] >= 0)
            {
                draw_ptn(app, item_ptn_tbl[menu_item, menu_item_sel & 1], x, y);
                // The label is drawn in white with outline colour 0, at x + KEY_DIR_ANA_ALL and y
                // + KEY_DIR_14.
                if (item_ptn_tbl[menu_item, 2] >= 0)
                {
                    __setColor(app, 0xffffff);
                    setHutiColor(app, 0);
                    drawString_sub(app, sftKeyTbl[item_ptn_tbl[menu_item, 2]], x + KEY_DIR_ANA_ALL, y + KEY_DIR_14, 9);
                }
                ptn_w = get_ptn_width(app, item_ptn_tbl[menu_item, menu_item_sel & 1]);
                ptn_h = get_ptn_height(app, item_ptn_tbl[menu_item, menu_item_sel & 1]);
            }
            if (key_req != 0)
            {
                sys_key_req(key_req, x, y, ptn_w, ptn_h, 1, 2);
            }
        }
        else
        {
            // This branch is menu_item 1. Its touch key is always 8, whatever key_req holds,
            // though key_req still decides whether the button enlarges.
            if (zoom != 100)
            {
                ptn_w = get_ptn_width(app, 0x57);
                ptn_h = get_ptn_height(app, 0x57);
                ofs_x = (ptn_w - ((ptn_w * zoom) / 100)) / 2;
                ofs_y = (ptn_h - ((ptn_h * zoom) / 100)) / 2;
            }
            draw_ptn_sub2(app, 0x57, (x + 10) + ofs_x, (y + 10) + ofs_y, zoom, zoom, 0, col, 100, 0, 0, 0, 0, 0, 0);
            // The 0x164 badge is drawn over the button when either trophy_jyouken_clear_chk or
            // farm_syuukaku_chk returns nonzero. It uses its own centring offsets when enlarged.
            if ((trophy_jyouken_clear_chk(app) != 0) || (farm_syuukaku_chk(app) != 0))
            {
                if(zoom != 100)
                {
                    ptn_w = get_ptn_width(app, 0x164);
                    ptn_h = get_ptn_height(app, 0x164);
                    ofs_x = (ptn_w - ((ptn_w * zoom) / 100))/2;
                    ofs_y = (ptn_h - ((ptn_h * zoom) / 100))/2;
                }
                draw_ptn_sub2(app, 0x164, ((x + 10) + ofs_x) + KEY_DIR_27, ((y + 10) + ofs_y) + 0x19, zoom, zoom, 0, col, 100, 0, 0, 0, 0, 0, 0);
            }
            sys_key_req(8, x - 6, y, 90, 90, 1, 2);
        }
    }

    /// <summary>
    /// all_idx maps the pattern to an image slot. When shared_data.all_img holds -1 there, the
    /// width is 0, which makes the zoom offsets 0 and the touch areas empty.
    /// </summary>
    private int get_ptn_width(GameLib app, int ptn)
    {
        int ptn_ofs = ptn * 4;
        int img_idx = (int) app.all_idx[ptn];
        if (shared_data.all_img[img_idx] == -1)
        {
            return 0;
        }
        return (int) app.all_ptn[ptn_ofs + 2];
    }

    /// <summary>
    /// Same lookup as get_ptn_width, but returns entry 3, the height.
    /// </summary>
    private int get_ptn_height(GameLib app, int ptn)
    {
        int ptn_ofs = ptn * 4;
        int img_idx = (int) app.all_idx[ptn];
        if (shared_data.all_img[img_idx] == -1)
        {
            return 0;
        }
        return (int) app.all_ptn[ptn_ofs + 3];
    }
}
