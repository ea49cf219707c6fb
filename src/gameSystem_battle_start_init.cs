using UnityEngine;

public partial class gameSystem{

    short[][] world_ptn_btl_btbg_tbl = new short[0][];	// [下限, 上限, 背景]
    /// <summary>
    /// Seven identical sets of six rows laid out as {x, 0, z, 0, 90, 0}, three columns by two rows;
    /// for example row 4 gives x = -2.0 - (4 % 3) * 1.2 = -3.2 and z = (4 / 3) * 1.2 - 1.2 = 0.
    /// </summary>
    float[][][] btl_chr_pos_dat_sub = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 7), n => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 6), j => new float[]{ -2.0f - j % 3 * 1.2f, 0, j / 3 * 1.2f - 1.2f, 0, 90, 0 }))));
    /// <summary>
    /// Each of the 19 entries holds only its own index, so a random pick within an entry always
    /// returns that index, and valid map indexes run from 0 to 18.
    /// </summary>
    sbyte[][] bt_map_kousei_dat_sub = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 19), i => new sbyte[]{ (sbyte)i }));
    sbyte[][] bt_map_kousei_dat_sub2 = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 19), i => new sbyte[]{ (sbyte)i }));
   
    /// <summary>
    /// Marks every skill in the h_zoku range as learned once its threshold in column 6 is reached,
    /// and for player slots appends newly learned skills to that slot's battle list.
    /// </summary>
    private void magic_master_chk(gameSystem.GameLib app,int idx, int h_zoku)
    {
        int i;
        int mst_idx;
        int skl_max;
        // The area's member id picks both the 15-short flag block at 602 + mst_idx * 15 and the
        // counter at 896 + mst_idx + h_zoku * 8.
        mst_idx=app.scr_hensu[(1050+app.btl_chr_area[(int)idx])];
        for (i=skl_start_tbl[h_zoku];i<(skl_start_tbl[h_zoku]+skl_max_tbl[h_zoku]);i=(i+1))
        {
            // A threshold below zero never qualifies, and the counter gets one step of slack; with
            // a threshold of 2 and a counter of 1, 2 <= 2 passes. Skill i uses flag i + 1, so an
            // already set flag skips it.
            if ((((((int)skill_data_tbl[i][6])>=0)&&(skill_data_tbl[i][6]<=(app.scr_hensu[(896+mst_idx)+(h_zoku*8)]+1)))&&(sint_bit_get(app,app.scr_hensu,602+mst_idx*15,15,i+1) == 0)))
            {
                sint_bit_set(app,app.scr_hensu,(602+mst_idx*15),15,i+1,1);
                if (idx<app.btl_ply_max)
                {
                    skl_max=now_get_skill_max(app,idx);
                    // The list holds 30 entries, so skills learned beyond that are flagged but not
                    // listed.
                    if (skl_max<30)
                    {
                        // Stores i + 1 so that 0, written by get_skill_tbl_clear, stays free to
                        // mean an empty entry.
                        app.btl_get_skill[(int)idx][skl_max]=((short)(i+1));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Empties the six slots' learned-skill lists and their indexes before a battle fills them
    /// again.
    /// </summary>
    private void get_skill_tbl_clear(gameSystem.GameLib app)
    {
        int i;
        int j;
        for (i=0;i<6;i=(i+1))
        {
            app.get_skill_tbl_idx[(int)i]=((sbyte)0);
            for (j=0;j<30;j=(j+1))
            {
                app.btl_get_skill[i][j]=((short)0);
            }
        }
    }
    /// <summary>
    /// Frees field images and character images, requests a resource unload, then sets the phase to
    /// 49 and matches the loaded character objects to the count in sys_save[43].
    /// </summary>
    private void pha_btl_ini(gameSystem.GameLib app)
    {
        btl_chr_obj_layer_reset();
        GSYS.route_ctrl_init(1);
        ply_next_pos_init(app);
        shared_data.sys_window_flg=((ushort)(shared_data.sys_window_flg|0x20));
        shared_data.key_spr_not_draw=((ushort)(1));
        btl_retry_data_init(app);
        ctl_img_free(app);
        map_chr_img_free(app);
        keep_read_tex_name_reset();
        image_delete(app,11);
        image_delete(app,49);
        image_delete(app,39);
        image_delete(app,45);
        app_image_delate(app);
        app.map_op_del_flg=(true);
        GSYS.res_unload_req_flg=(sbyte)(byte)(1);
        // The field zoom is kept in bk_layer_zoom before the battle forces it to 1.
        if (layer_zoom[1]!=1f)
        {
            app.bk_layer_zoom=(layer_zoom[1]);
            layer_zoom[1]=1f;
        }
        draw_now_loading(app,app.sysTim,b_icade_col_par_get());
        app.gamPha=(49);
        // The second collection can reclaim objects whose finalizers ran during
        // WaitForPendingFinalizers.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        // Objects above the saved count are deleted and missing ones are loaded by number; for
        // example i = 3 reads "cha/cha03". Only after that does def_chr_obj_num take the new
        // count.
        if (app.def_chr_obj_num>app.sys_save[43])
        {
            int  i = app.sys_save[43];
            for (i = app.sys_save[43]; i < app.def_chr_obj_num; i = (i + 1))
            {
                deleteGameObjectRec(i);
            }
        }else
{
if (app.def_chr_obj_num<app.sys_save[43])
    {
    int  i = app.def_chr_obj_num;
    for (i = app.def_chr_obj_num; i < app.sys_save[43]; i = (i + 1))
        {
            GSYS.fbx_data_read(i,"cha/cha0"+i);
        }
    }
}
        app.def_chr_obj_num=(app.sys_save[43]);
    }
    /// <summary>
    /// Prepares a battle that starts again: resets control and draw flags, sets the phase to 33,
    /// and detaches each loaded character model from its previous pose.
    /// </summary>
    private void pha_btl_retry_ini(gameSystem.GameLib app)
    {
        app.jidou_muki=((sbyte)(-1));
        // A zero in scr_hensu[261] becomes 2; any other value is kept.
        if (app.scr_hensu[261]==0)
        {
            app.scr_hensu[261]=(short)(app.scr_hensu[261]+2);
        }
        app.scr_flg[59]=((sbyte)0);
        app.snow_btl_map_flg=(false);
        app.btl_pause_flg=((sbyte)0);
        app.gamPha=(33);
        app.sftKeyChg=((sbyte)0);
        app.ply_stat_draw_flg=((sbyte)1);
        if (app.btl_retry_flg==0)
        {
            btl_chr_img_init(app);
            btl_voi_all_release();
        }
        draw_now_loading(app,app.sysTim,b_icade_col_par_get());
        {
            int  i = 0;
            for (i = 0; i < 6; i = (i + 1))
            {
                // Slots at or beyond the saved character count, or with no object, are skipped.
                if (((i<app.sys_save[43])&&(GSYS.cobj_data_obj[(int)i]!=null)))
                {
                    chr_btl_animation_all_stop(app,i,-1);
                    GSYS.cobj_data_obj[(int)i].transform.rotation=new Quaternion(0f,0f,0f,0f);
                    GSYS.cobj_data_obj[(int)i].transform.position=new Vector3(0f,0f,0f);
                    g3d_del_req(GSYS.cobj_data_obj[(int)i]);
                    // With this culling type the animation is not played while the object's
                    // renderers are off screen.
                    GSYS.cobj_data_obj[(int)i].GetComponent<Animation>().cullingType=AnimationCullingType.BasedOnRenderers;
                }
            }
        }
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }
    /// <summary>
    /// Picks the battle map index and its layout entry, loads map images when not retrying, and
    /// sets the phase to 52.
    /// </summary>
    private void pha_btl_ini_map(gameSystem.GameLib app)
    {
        app.sftKeyChg2=((sbyte)0);
        if (app.btl_retry_flg!=0)
        {
            app.sftKeyChg2=((sbyte)0);
        }
        int  map_idx = 1;
        // A forced field in scr_btl_field takes priority and is reset to -1, so it applies to one
        // battle only.
        if (app.scr_btl_field<0)
        {
            int  ptn;
            if (app.scr_hensu[299]<3)
            {
                // Pixel position divided by 60 gives the map cell; x = 130 lands in column 2.
                int  map_x = ((int)app.gchr_x[(int)app.plyIdx]) / 60;
                int  map_y = ((int)app.gchr_y[(int)app.plyIdx]) / 60;
                ptn = app.map_data_put[(int)map_x][(int)map_y] & 0xFFFF;
                if (app.scr_flg[37]==1)
                {
                    map_idx=6;
                }else
{
                    // Takes the first row whose inclusive [low, high] range holds the tile's low
                    // 16 bits. With the table as initialized here it has no rows, so the search
                    // ends at once and falls back to map 1.
                    int  len = world_ptn_btl_btbg_tbl.Length;
                    int  i = 0;
                    for (i = 0; i < len; i = (i + 1))
                    {
                        if ((ptn>=world_ptn_btl_btbg_tbl[i][0])&&(ptn<=world_ptn_btl_btbg_tbl[i][1]))
                        {
                            map_idx=world_ptn_btl_btbg_tbl[i][2];
                            break;
                        }
                    }
                    if (i==len)
                    {
                        map_idx=1;
                    }
                }
                app.btbg_kousei_tbl_idx=(sbyte)(bt_map_kousei_dat_sub[map_idx][((int)srnd(app))%bt_map_kousei_dat_sub[map_idx].Length]);
            }else
{
                // From scr_hensu[299] = 3 upward the value minus 3 indexes btl_btbg_tbl; the
                // second layout table is used only when the chosen map equals that table's entry.
                map_idx=btl_map_num_set(app,app.scr_hensu[299]-3);
                if (map_idx!=btl_btbg_tbl[app.scr_hensu[299]-3])
                {
                    app.btbg_kousei_tbl_idx=(sbyte)(bt_map_kousei_dat_sub[map_idx][((int)srnd(app))%bt_map_kousei_dat_sub[map_idx].Length]);
                }else
{
                    app.btbg_kousei_tbl_idx=(sbyte)(bt_map_kousei_dat_sub2[app.scr_hensu[299]-3][((int)srnd(app))%bt_map_kousei_dat_sub2[(int)(app.scr_hensu[299]-3)].Length]);
                }
            }
        }else
{
            map_idx=(int)app.scr_btl_field;
            app.scr_btl_field=((short)(-1));
            app.btbg_kousei_tbl_idx=((sbyte)bt_map_kousei_dat_sub[map_idx][0]);
        }
        // keep_btl_field records the chosen map even on a retry, when no map images are reloaded.
        app.keep_btl_field=((short)map_idx);
        if (app.btl_retry_flg==0)
        {
            btl_chr_img_init(app);
            btl_voi_all_release();
            btl_map_png_set(app,(int)map_idx);
        }
        app.gamPha=(52);
        draw_now_loading(app,app.sysTim,b_icade_col_par_get());
    }
    /// <summary>
    /// Resets battle state, runs btl_init, decides whether escape is allowed, lays out party
    /// positions and sets the phase to 75.
    /// </summary>
    private void pha_btl_ini_map2(gameSystem.GameLib app)
    {
        req_efe_idx=0;
        req_efe_idx2=0;
        req_efe_speed=1f;
        req_efe_delay=0f;
        req_efe_size=1f;
        cam_shake_flg=false;
        app.now_def_cam_type=(sbyte)(byte)0;
        app.mnuFlg=((sbyte)0);
        app.selMnu=((sbyte)0);
        app.selBtl=((sbyte)0);
        app.map_rewrite_flg=((sbyte)1);
        app.gamPha=(34);
        app.btl_pha=((sbyte)0);
        app.joy_wait=((long)4);
        app.btl_mst_max=((sbyte)0);
        app.efe_draw_flg=((sbyte)0);
        app.worpWalk=((sbyte)0);
        app.player_max=((sbyte)player_num_get(app));
        app.btl_jinkei_type=((sbyte)0);
        // The formation count sa selects row set sa - 1 of btl_chr_pos_dat_sub, so it must lie
        // from 1 to 7.
        int  sa = tairetu_num_get(app);
        btl_init(app);
        app.btl_esc_flg=(false);
        // Escape is enabled when scr_hensu[276] is 0 or scr_hensu[277] is neither 0 nor 2.
        if (((app.scr_hensu[276]==0)||((app.scr_hensu[277]!=0)&&(app.scr_hensu[277]!=2))))
        {
            app.btl_esc_flg=(true);
        }
        int  i = 0;
        int  j = 0;
        // j counts only occupied party slots, so members are packed into consecutive position rows
        // whatever slots lie empty between them.
        for (i = 0; i < 6; i = (i + 1))
        {
            if (app.scr_hensu[1050+i] >= 0)
            {
                // When scr_flg[142] is set and sa is 2, the special set 6 is used instead of set
                // 1.
                if ((((app.scr_flg[142]==0)||(sa!=2))))
                {
                    int  k = 0;
                    for (k = 0; k < 6; k = (k + 1))
                    {
                        app.btl_chr_pos_dat[(int)j,(int)k]=((btl_chr_pos_dat_sub[sa-1][(int)j][(int)k]));
                    }
                }else
{
                    int  h = 0;
                    for (h = 0; h < 6; h = (h + 1))
                    {
                        app.btl_chr_pos_dat[(int)j,(int)h]=((btl_chr_pos_dat_sub[6][(int)j][(int)h]));
                    }
                }
                if (app.scr_hensu[(1050+i)]==6)
                {
                    // For member 6 with scr_hensu[249] at 34 or 35, the x coordinate moves back by
                    // 0.3, for example from -2.0 to -2.3.
                    if ((((app.scr_hensu[249]==34)||(app.scr_hensu[249]==35))))
                    {
                        ref float e = ref (app.btl_chr_pos_dat[(int)j,0]);
                        e=(float)(e-0.3f);
                    }
                }
                j=(j+1);
            }
        }
        // Recounted after btl_init and the layout pass rather than reusing player_num_get.
        app.player_max=((sbyte)tairetu_num_get(app));
        app.btl_short_cut_num=((sbyte)0);
        app.btl_chr_lv_ave=((sbyte)0);
        app.btl_emy_max_lv=((sbyte)0);
        app.emy_iwa_num=((sbyte)0);
        app.emy_takara_num=((sbyte)0);
        app.gamPha=(75);
        app.ply_fbx_load_idx=((byte)0);
        draw_now_loading(app,app.sysTim,b_icade_col_par_get());
    }
}
