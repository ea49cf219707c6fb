/*
 * Loads, attaches, re-materials and releases the battle 3D models, and restores character alpha,
 * position and camera after an effect. fbx_data_read fills the per-slot arrays that every other
 * method here reads: source prefab, live instance, loaded file name and current motion.
 * obj_parent_set and set_material work on the live instances, so both slots must be read first.
 * The battle loaders choose file names from game state and call fbx_data_read. btl_fbx_tex_release
 * empties slots and textures, and btl_fbx_tex_reset, guarded by btl_release_tex_flg, rebuilds them
 * afterwards.
 */
using UnityEngine;
using System;
public partial class gameSystem{
    /// <summary>
    /// Animation layer for each motion index of anime_name_tbl. The loaders copy entries from 0 up
    /// to KEY_DIR_27 or KEY_DIR_31 onto the matching Animation states. The array starts all zero.
    /// </summary>
    private short[] anime_layer_tbl = new short[KEY_DIR_31 + 9];	// [モーション]
    /// <summary>
    /// Each row holds three values: the scr_flg index to test, the value that starts the chart, and
    /// the pattern passed to image_ptn_set_name_png. There is only one row, so btl_chart_draw_chk
    /// needs chk_no 0.
    /// </summary>
    private int[][] chart_chk_tbl = { new int[]{ 0, -1, 0 } };
    /// <summary>
    /// Holds 250, 251 and so on, KEY_DIR_2 values in all. btl_chr_fbx_road_idx subtracts 250 again,
    /// so entry tuika selects ace_fbx_name[tuika]. For example, entry 1 holds 251, which maps to
    /// name index 1.
    /// </summary>
    private short[] ace_fbx_chg_tbl = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(250, KEY_DIR_2), i => (short)i));	// ace_fbx_name は 250 から

    // 3Dモデルのスロット (0-8 味方, 9-14 敵, 21-116 装飾, 118-131 影)
    public GameObject[] cobj_data_obj=new GameObject[132];
    /// <summary>
    /// The prefab stays valid after its AssetBundle is unloaded with Unload(false), because that
    /// call keeps objects that were already loaded.
    /// </summary>
    public GameObject[] gobj3d_tbl=new GameObject[132];       // 読込元のモデル
    /// <summary>
    /// The release routines write "\0" here when they clear a slot. fbx_data_read skips a load only
    /// when this name matches and the instance in cobj_data_obj still exists.
    /// </summary>
    public string[] keep_read_fbx_name=new string[132];       // スロットに読込済みのファイル名
    /// <summary>
    /// Set to empty on every fresh load in fbx_data_read and whenever a slot is cleared.
    /// </summary>
    public string[] cobj_ply_motion_name=new string[132];     // スロットで再生中のモーション名
    /// <summary>
    /// Set by btl_fbx_tex_release during battle. btl_fbx_tex_reset tests it to decide whether to
    /// rebuild the battle scene, then clears it, so the rebuild runs once per release.
    /// </summary>
    public bool btl_release_tex_flg;
    /// <summary>
    /// Cleared by btl_fbx_tex_release. btl_mon_fbx_road treats a true value like pos == -1 and
    /// passes mode 1 to makeTexture_png_sub.
    /// </summary>
    public bool btl_release_tex_flg2;

    // モデル読込。同じ名前が読込済みならそのまま使う
    public void fbx_data_read(int idx,string name){
        // Cache hit: the existing instance keeps its transform, parent, materials and motion name
        // untouched.
        if(cobj_data_obj[idx]!=null&&keep_read_fbx_name[idx]==name){
            return;
        }
        // A different name replaces the instance. Destroy only takes effect at the end of the
        // frame, so the slot is nulled at once to make later calls see it as empty.
        if(cobj_data_obj[idx]!=null){
            UnityEngine.Object.Destroy(cobj_data_obj[idx]);
            cobj_data_obj[idx]=null;
        }
        // A null result means the asset is not in a bundle, so the prefab is loaded from Resources
        // instead.
        string bundle_name=get_data_bundle_name(name);
        if(bundle_name!=null){
            AssetBundle assetBundle=AssetBundle.LoadFromFile(bundle_name);
            gobj3d_tbl[idx]=assetBundle.LoadAsset(name) as GameObject;
            // The bundle file is opened again on every call and released right after its prefab is
            // taken.
            assetBundle.Unload(false);
        }
        else{
            gobj3d_tbl[idx]=Resources.Load(name) as GameObject;
        }
        // The name is stored even when loading returned null. Because the instance stays null, the
        // next call with the same name retries the load.
        keep_read_fbx_name[idx]=name;
        cobj_ply_motion_name[idx]=string.Empty;
        // The other methods only manipulate this instantiated copy; the prefab in gobj3d_tbl is
        // never changed.
        if(gobj3d_tbl[idx]!=null){
            cobj_data_obj[idx]=(GameObject)UnityEngine.Object.Instantiate(gobj3d_tbl[idx]);
        }
    }

    // child のモデルを parent のモデル内の name のノードにつなぐ
    public void obj_parent_set(int parent,int child,string name){
        // Both slots must already hold instances; otherwise nothing is attached.
        if(cobj_data_obj[parent]==null||cobj_data_obj[child]==null){
            return;
        }
        // Falls back to the parent's root when no node has the given name. GetComponentsInChildren
        // includes the root, and the first match in hierarchy order wins.
        Transform node=cobj_data_obj[parent].transform;
        foreach(Transform t in cobj_data_obj[parent].GetComponentsInChildren<Transform>()){
            if(t.name==name){
                node=t;
                break;
            }
        }
        // Assigning parent keeps the world transform, so local scale is recomputed against the
        // node's scale. Only local position and rotation are then snapped to the node.
        cobj_data_obj[child].transform.parent=node;
        cobj_data_obj[child].transform.localPosition=Vector3.zero;
        cobj_data_obj[child].transform.localRotation=Quaternion.identity;
    }

    // モデルの全レンダラーにマテリアルを設定。tex_idx が負ならレンダラーのテクスチャのまま
    public void set_material(int obj_idx,int tex_idx,int dblend,int flg,int reset_mode){
        if(cobj_data_obj[obj_idx]==null){
            return;
        }
        // One template material is built per call. The flg value is only passed through when an
        // explicit texture index is given; otherwise 0 is used.
        Material mat=makeMaterial(0,1,dblend,1,(tex_idx>=0)?flg:0,0,0,tex_idx,reset_mode);
        // If makeMaterial fails, every renderer keeps its current material.
        if(mat==null){
            return;
        }
        foreach(Renderer rend in cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>()){
            // The texture is read before the material is replaced, since afterwards mainTexture
            // would come from the template. With a negative tex_idx, such as the -2 used by
            // btl_chr_fbx_road_idx, each renderer keeps its own texture.
            Texture tex=(tex_idx>=0)?tex_tbl[tex_idx]:rend.material.mainTexture;
            // Each renderer gets its own copy of the template, so later changes to one renderer's
            // material do not affect the others.
            rend.material=new Material(mat);
            rend.material.mainTexture=tex;
        }
    }

    /// <summary>
    /// For camera types KEY_DIR_17, KEY_DIR_22 and KEY_DIR_21, only the acting character
    /// (btl_act_que_tbl[0]) has its colour reapplied at alpha 1. Otherwise, in battle phase 6, each
    /// party member with nonzero btl_chr_alpha is recoloured and, where allowed, moved back and
    /// turned.
    /// </summary>
    private void btl_alpha_pos_rreset(GameLib app){
        int cnt;
        if(app.btl_gcam_type==KEY_DIR_17||app.btl_gcam_type==KEY_DIR_22||app.btl_gcam_type==KEY_DIR_21){
            g3d_col_set_chr(app,app.btl_chr_area[app.btl_act_que_tbl[0]],app.btl_chr_col[app.btl_act_que_tbl[0],0],app.btl_chr_col[app.btl_act_que_tbl[0],1],app.btl_chr_col[app.btl_act_que_tbl[0],2],1f,0);
        }
        else if(app.btl_pha==6){
            for(cnt=0;cnt<app.btl_ply_max;cnt++){
                if(app.btl_chr_alpha[cnt]!=0){
                    // The third colour argument becomes 1 when flag bit 0x080000 is clear and 0
                    // when it is set. The first two channels come from btl_chr_col.
                    if((app.btl_chr_flg[cnt]&0x080000)==0){
                        g3d_col_set_chr(app,app.btl_chr_area[cnt],app.btl_chr_col[cnt,0],app.btl_chr_col[cnt,1],1f,1f,0);
                    }
                    else{
                        g3d_col_set_chr(app,app.btl_chr_area[cnt],app.btl_chr_col[cnt,0],app.btl_chr_col[cnt,1],0f,1f,0);
                    }
                    if((app.btl_chr_flg[cnt]&0x01000000)==0){
                        // Only members without bit 0x01000000 are repositioned. The offset is
                        // btl_chr_pos scaled by -0.6; for example, position 2 gives -1.2. The
                        // scale comes from btl_chr_scale.
                        btl_chr_pos_reset(app,cnt,1,app.btl_chr_pos[cnt]*-0.6f,app.btl_chr_scale[cnt,0],app.btl_chr_scale[cnt,1],app.btl_chr_scale[cnt,2]);
                        // After a camera roll, the acting member is turned back toward its stored
                        // angles in btl_chr_pos_dat columns 3 to 5.
                        if(app.btl_efe_cam_roll_flg&&cnt==app.btl_act_que_tbl[0]){ 
                            btl_chr_rotate_req_set(app,cnt,new Vector3(app.btl_chr_pos_dat[cnt,3],app.btl_chr_pos_dat[cnt,4],app.btl_chr_pos_dat[cnt,5]),8,0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores every battler's alpha, position and the camera at the end of an effect. Mode 1
    /// keeps each current alpha and leaves the camera alone. Any other mode sets alpha to 100 and
    /// reapplies the default camera. Mode 2 passes 1 to set_3d_camera only when the default type
    /// differs from the one in use.
    /// </summary>
    private void btl_cam_alpha_tra_reset(GameLib app,int mode){
        int idx;
        for(idx=0;idx<app.btl_chr_max;idx++){
            // When btl_short_cut_num is at least KEY_DIR_2, only party indices are handled here
            // and enemies are left as they are.
            if(app.btl_short_cut_num<KEY_DIR_2||(idx<app.btl_ply_max)){
                if((app.btl_chr_flg[idx]&0x080000)==0){
                    // Party members always stay visible. An enemy stays visible only while its hp
                    // is above 0. Both also need bit 0x080000 clear. Anything else falls through
                    // to alpha 0, which the continue otherwise skips.
                    if((app.btl_chr_hp[idx]>0)||(idx<app.btl_ply_max)){
                        if(mode!=1){
                            btl_chr_alpha_req_set(app,idx,100,1,0);
                        }
                        else{
                            btl_chr_alpha_req_set(app,idx,app.btl_chr_alpha[idx],1,0);
                        }
                        continue;
                    }
                }
                btl_chr_alpha_req_set(app,idx,0,1,0);
            }
        }
        for(idx=0;idx<app.btl_ply_max;idx++){
            // Mask 0x01080000 combines the two bits that btl_alpha_pos_rreset tests separately, so
            // only members with both bits clear are moved.
            if(app.btl_chr_alpha[idx]!=0&&(app.btl_chr_flg[idx]&0x01080000)==0){
                btl_chr_pos_reset(app,idx,1,app.btl_chr_pos[idx]*-0.6f,app.btl_chr_scale[idx,0],app.btl_chr_scale[idx,1],app.btl_chr_scale[idx,2]);
                if(app.btl_efe_cam_roll_flg&&idx==app.btl_act_que_tbl[0]){ 
                    btl_chr_rotate_req_set(app,idx,new Vector3(app.btl_chr_pos_dat[idx,3],app.btl_chr_pos_dat[idx,4],app.btl_chr_pos_dat[idx,5]),8,0);
                }
            }
        }
        if(app.btl_short_cut_num<KEY_DIR_2){
            // An enemy's model slot is 9 plus its offset past btl_ply_max. For example, with
            // btl_ply_max 4, index 5 maps to slot 10. The area passed to emy_pos_get is
            // btl_chr_area minus 6.
            for(idx=app.btl_ply_max;idx<app.btl_chr_max;idx++){
                if(app.btl_chr_hp[idx]>0&&(app.btl_chr_flg[idx]&0x080000)==0){
                    M_postTranslate2(9+idx-app.btl_ply_max,emy_pos_get(app,idx,app.btl_chr_area[idx]-6,0),emy_pos_get(app,idx,app.btl_chr_area[idx]-6,1),emy_pos_get(app,idx,app.btl_chr_area[idx]-6,2)+app.btl_chr_pos_ofsz[idx]);
                }
                else{
                    // Dead or flagged enemies are placed 7 units higher on y than living ones.
                    M_postTranslate2(9+idx-app.btl_ply_max,emy_pos_get(app,idx,app.btl_chr_area[idx]-6,0),emy_pos_get(app,idx,app.btl_chr_area[idx]-6,1)+7,emy_pos_get(app,idx,app.btl_chr_area[idx]-6,2)+app.btl_chr_pos_ofsz[idx]);
                }
                // The float offset and status icon timer are cleared for each enemy processed.
                app.kp_add_fuyuu_ofs_y[idx]=0;
                app.stat_icon_draw_time[idx-app.btl_ply_max]=0;
            }
        }
        // The pending attack turn applies only to a party actor and only while other_flg lacks bit
        // KEY_DIR_2. Clearing the flag makes it run once.
        if((app.other_flg&KEY_DIR_2)==0&&app.atk_rot_req_flg&&app.btl_act_que_tbl[0]<app.btl_ply_max){
            btl_chr_rotate_req_set(app,app.btl_act_que_tbl[0],new Vector3(app.btl_chr_pos_dat[app.btl_act_que_tbl[0],3],app.btl_chr_pos_dat[app.btl_act_que_tbl[0],4],app.btl_chr_pos_dat[app.btl_act_que_tbl[0],5]),5,0);
            app.atk_rot_req_flg=false;
        }
        if(mode!=1){
            // Saved before the default is looked up so that mode 2 can compare the two camera
            // types.
            int keep_cam_type=app.now_def_cam_type;
            int def_cam_type=btl_default_cam_type_get(app,1);
            if(app.btl_efe_cam_roll_flg){
                // In the roll case, a rotation request goes to index KEY_DIR_8 using columns 3 to
                // 5 of the default camera's btl_cam_dat row. The roll flag is then cleared and
                // btl_gcam_type is set to the default.
                btl_chr_rotate_req_set(app,KEY_DIR_8,new Vector3(btl_cam_dat[def_cam_type,3],btl_cam_dat[def_cam_type,4],btl_cam_dat[def_cam_type,5]),8,0);
                app.btl_efe_cam_roll_flg=false;
                app.btl_gcam_type=def_cam_type;
            }
            else if(mode==2&&def_cam_type!=keep_cam_type){
                set_3d_camera(app,def_cam_type,1,0,0);
            }
            else{
                set_3d_camera(app,def_cam_type,0,0,0);
            }
        }
        // Ending a skill effect starts the ambient light change timer. skl_effect_on is cleared
        // either way.
        if(app.skl_effect_on){ 
            app.ambient_light_chg_tim=KEY_DIR_6;
        }
        app.skl_effect_on=false;
    }

    private void skl_item_act_set(GameLib app,int mode,byte top_target_flg,int skl_tag,int wait){
    }

    private float btl_efe_size_get(GameLib app,int idx){
        float size=1f;
        return size;
    }

    /// <summary>
    /// Returns 1 when the chart is started, else 0. Starting it saves the battle phase in
    /// kepp_btl_pha, switches to phase KEY_DIR_24, sets a 5-step countdown and loads the image into
    /// KEY_DIR_16.
    /// </summary>
    private int btl_chart_draw_chk(GameLib app,int chk_no){
        int chk_ret=0;
        if(app.scr_flg[chart_chk_tbl[chk_no][0]]==chart_chk_tbl[chk_no][1]){ 
            app.soft_label[0]=string.Empty;
            app.c_menu_return[0]=0;
            app.kepp_btl_pha=app.btl_pha;
            app.btl_pha=KEY_DIR_24;
            app.btl_chart_draw_cnt=5;
            // Writing 1 makes the trigger test fail on later calls while the trigger value differs
            // from 1, so the chart shows once per flag.
            app.scr_flg[chart_chk_tbl[chk_no][0]]=1;
            image_ptn_set_name_png(app,"set1",KEY_DIR_16,null,(short)-1,chart_chk_tbl[chk_no][2],KEY_ALL_WORK_IDX);
            chk_ret=1;
        }
        return chk_ret;
    }

    /// <summary>
    /// Draws the chart centred on (480,320) at siz_r percent. The countdown steps from 5 to 0, so
    /// siz_r grows until it reaches 100 at count 0.
    /// </summary>
    private void btl_chart_draw(GameLib app){
        int siz_x,siz_y;
        int siz_r=100-KEY_DIR_6*app.btl_chart_draw_cnt;
        siz_x=SYS_KEY_BUTTON_MOVE_END*siz_r/100;
        siz_y=SYS_KEY_BUTTON_OFF*siz_r/100;
        SprReq(shared_data.all_img[KEY_DIR_16],480-siz_x/2,320-siz_y/2,-1,-1,-1,-1,0,0,siz_r,siz_r,0,-1,0);
        if(app.btl_chart_draw_cnt!=0){
            app.btl_chart_draw_cnt--;
        }
        else{
            // Input is only accepted once the zoom has finished.
            sys_key_req(14,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
            // The prompt icon bobs by (sysTim/8)%5, giving an offset of 0 to 4 pixels that changes
            // every 8 ticks.
            draw_ptn(app,225,480+siz_x/2-88,320+siz_y/2-70+(app.sysTim/8)%5);
            // Any of the bits in 0x4400 dismisses the chart. This restores the soft keys, deletes
            // the image, returns to the saved phase and plays a sound.
            if((app.joyTrg&0x4400)!=0){
                app.sftKeyChg=app.sftKeyNum;
                app.sftKeyNum=0;
                image_delete(app,KEY_DIR_16);
                app.btl_pha=app.kepp_btl_pha;
                app.not_flip_cnt=1;
                snd_req_sub(app,0x18,1);
            }
        }
    }

    /// <summary>
    /// Returns 1 when the living enemy count or the treasure count changed and at least one living
    /// enemy is not a treasure; otherwise 0. emy_cnt counts every battler with hp at or below 0,
    /// party included. emy_take counts living enemies with monster flag 0x0100.
    /// </summary>
    private int emy_zenmetu_chk(GameLib app){
        int mod=0,idx;
        short emy_cnt=0,emy_mati=0,emy_take=0;
        for(idx=0;idx<app.btl_chr_max;idx++){
            if(app.btl_chr_hp[idx]<=0){
                emy_cnt++;
            }
        }
        for(idx=app.btl_ply_max;idx<app.btl_chr_max;idx++){
            if(app.btl_chr_hp[idx]>0){
                emy_mati++;
                if((app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7]&0x0100)!=0){
                    // This passes when the enemy number lies outside 220 to 225, or when
                    // btl_chr_agl is 0.
                    if(app.btl_emy_no[idx-app.btl_ply_max]<220||app.btl_emy_no[idx-app.btl_ply_max]>=226||((app.btl_emy_no[idx-app.btl_ply_max]>=220&&app.btl_emy_no[idx-app.btl_ply_max]<226)&&app.btl_chr_agl[idx]==0)){
                        emy_take++;
                    }
                }
            }
        }
        if(app.btl_mst_max!=emy_mati){
            app.btl_mst_max=emy_mati;
            // btl_chr_death is only refreshed on calls where the living count changed.
            if(app.btl_chr_death!=emy_cnt){
                app.btl_chr_death=emy_cnt;
            }
            mod=1;
        }
        if(app.takara_num!=emy_take){
            app.takara_num=(sbyte)emy_take;
            mod=1;
        }
        // Example: 3 living enemies that are all treasures give 3 - 3 = 0, so the change is
        // reported as 0.
        if(mod!=0&&app.btl_mst_max-app.takara_num<=0){ 
            mod=0;
        }
        return mod;
    }

    /// <summary>
    /// Scans areas 0 to 5 when idx_mode is 0, otherwise 6 up to KEY_DIR_4 - 1. chk_mode 0 returns
    /// the first occupied area's character going forward. Any other chk_mode scans backward and
    /// skips characters the current command cannot hit. Returns -1 when nothing is found.
    /// </summary>
    private int get_fast_chr_idx(GameLib app,int idx_mode,int chk_mode){
        int strt,ende,chk_idx=-1,cnt;
        strt=0;ende=6;
        if(idx_mode!=0){
            strt=6;ende=KEY_DIR_4;
        }
        if(chk_mode==0){
            for(cnt=strt;cnt<ende;cnt++){
                chk_idx=area_chr_idx_get(app,cnt);
                if(chk_idx!=-1){
                    break;
                }
            }
        }
        else{
            for(cnt=ende-1;cnt>=strt;cnt--){
                chk_idx=area_chr_idx_get(app,cnt);
                if(chk_idx!=-1&&app.btl_com_dat!=3){
                    // A found character is rejected when command 1 or skill type 5 meets
                    // btl_atk_chk returning 0. It is also rejected when, for a command other than
                    // 1, skill type 4 or 6 targets a character whose size is not 2 and whose
                    // btl_chr_pos is nonzero. This check only applies when btl_com_dat is not 3.
                    if(((app.btl_com_dat==1||((skill_data_tbl[app.skillIdxSta][3])==5))&&btl_atk_chk(app,chk_idx)==0)||(app.btl_com_dat!=1&&app.btl_chr_size[chk_idx]!=2&&((skill_data_tbl[app.skillIdxSta][3])==4||(skill_data_tbl[app.skillIdxSta][3])==6)&&app.btl_chr_pos[chk_idx]!=0)){ 
                        chk_idx=-1;
                    }
                }
                if(chk_idx!=-1){
                    break;
                }
            }
        }
        return chk_idx;
    }

    private int btl_default_cam_type_get(GameLib app,int mode){
        int def_cam;
        def_cam=0;
        return def_cam;
    }
    /// <summary>
    /// In battle, unless non_tex_load_flg is set, this frees the enemy textures (108 to 113 and 130
    /// to 139), the non-boss enemy slots 9 to 14 and, without shadows, slots 126 to 131. It then
    /// raises btl_release_tex_flg for btl_fbx_tex_reset. Outside battle it clears slots 0 up to
    /// sys_save[KEY_DIR_29] - 1.
    /// </summary>
    public void btl_fbx_tex_release(GameLib app){
        int cnt;
        if(GSYS.game_btl_flg){
           if(!app.non_tex_load_flg){
                for(cnt=108;cnt<=113;cnt++){
                    if(tex_tbl[cnt]!=null){
                        Resources.UnloadAsset(tex_tbl[cnt]);
                        tex_tbl[cnt]=null;
                    }
                }
                for(cnt=9;cnt<=14;cnt++){
                    if(GSYS.gobj3d_tbl[cnt]!=null){
                        // Slots whose loaded name contains "boss" keep both prefab and instance
                        // through the release.
                        if(!GSYS.keep_read_fbx_name[cnt].Contains("boss")){
                            if((GSYS.gobj3d_tbl[cnt]!=null)){
                                GSYS.gobj3d_tbl[cnt]=null;
                            }
                            if(GSYS.cobj_data_obj[cnt]!=null){
                                UnityEngine.Object.Destroy(GSYS.cobj_data_obj[cnt]);
                                GSYS.cobj_data_obj[cnt]=null;
                            }
                            GSYS.keep_read_fbx_name[cnt]="\0";
                            GSYS.cobj_ply_motion_name[cnt]=string.Empty; 
                        }
                    }
                    else{
                        if(GSYS.cobj_data_obj[cnt]!=null){
                            UnityEngine.Object.Destroy(GSYS.cobj_data_obj[cnt]);
                            GSYS.cobj_data_obj[cnt]=null;
                            GSYS.keep_read_fbx_name[cnt]="\0";
                            GSYS.cobj_ply_motion_name[cnt]=string.Empty; 
                        }
                   }
                }
                for(cnt=130;cnt<140;cnt++){
                    if(tex_tbl[cnt]!=null){
                        Resources.UnloadAsset(tex_tbl[cnt]);
                        tex_tbl[cnt]=null;
                    }
                }
                if(!app.shadow_use_flg){
                    for(cnt=126;cnt<=131;cnt++){
                        if(GSYS.gobj3d_tbl[cnt]!=null){
                            GSYS.gobj3d_tbl[cnt]=null;
                        }
                        if(GSYS.cobj_data_obj[cnt]!=null){
                            UnityEngine.Object.Destroy(GSYS.cobj_data_obj[cnt]);
                            GSYS.cobj_data_obj[cnt]=null;
                        }
                        GSYS.keep_read_fbx_name[cnt]="\0";
                    }  
                }
           }   
            keep_read_tex_name_reset();
            GSYS.btl_release_tex_flg=true;
            GSYS.btl_release_tex_flg2=false;
            GSYS.emy_tex_png_flg=false;
            // Dropping the prefab references above lets UnloadUnusedAssets free them. The second
            // GC.Collect also reclaims objects released by finalizers that ran in between.
            UnityEngine.Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
        else{
            for(cnt=0;cnt<app.sys_save[KEY_DIR_29];cnt++){
                if(GSYS.gobj3d_tbl[cnt]!=null){
                    GSYS.gobj3d_tbl[cnt]=null;
                }
                if(GSYS.cobj_data_obj[cnt]!=null){
                    UnityEngine.Object.Destroy(GSYS.cobj_data_obj[cnt]);
                    GSYS.cobj_data_obj[cnt]=null;
                }
                GSYS.keep_read_fbx_name[cnt]="\0";
                GSYS.cobj_ply_motion_name[cnt]=string.Empty;
                if(!app.shadow_use_flg){
                    GSYS.keep_read_fbx_name[cnt]="\0";
                }
            }
            UnityEngine.Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
    }
    public void btl_fbx_tex_reset(GameLib app){
        int cnt;
        // Runs only after a battle release. It reloads the party with mode 1 and restores the
        // colours with the saved btl_chr_alpha_now. It rebuilds each enemy whose image number is
        // below KEY_DIR_14, the range btl_mon_fbx_road loads as "mon/monNN". Finally it reapplies
        // the map and the alpha and position reset.
        if(GSYS.btl_release_tex_flg){
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            btl_chr_fbx_road(app,1);
            for(cnt=0;cnt<app.btl_ply_max;cnt++){
                g3d_col_set_chr(app,app.btl_chr_area[cnt],app.btl_chr_col[cnt,0],app.btl_chr_col[cnt,1],app.btl_chr_col[cnt,2],app.btl_chr_alpha_now[cnt],0);
            
            }
            for(cnt=app.btl_ply_max;cnt<app.btl_chr_max;cnt++){
                if(app.btl_chr_img_no[cnt]<KEY_DIR_14){
                btl_emy_model_set(app,cnt,app.btl_chr_area[cnt],app.monster_dat_tbl[cnt-app.btl_ply_max][KEY_DIR_7]);
                    // Enemies with flag 0x4000, or with flag 0x0100 and nonzero btl_chr_agl, play
                    // enemy motion 2. Motion 0 is queued to follow it, and the motion type is set
                    // to 2.
                    if((app.monster_dat_tbl[cnt-app.btl_ply_max][KEY_DIR_7]&0x4000)!=0||((app.monster_dat_tbl[cnt-app.btl_ply_max][KEY_DIR_7]&0x0100)!=0&&app.btl_chr_agl[cnt]!=0)){
                        btl_obj_animation_req(9+cnt-app.btl_ply_max,emy_anime_name_tbl[2],0f,0);
                        obj_ani_end_set(app,9+cnt-app.btl_ply_max,emy_anime_name_tbl[0]);
                        cobj_ani_type[9+cnt-app.btl_ply_max]=2;
                        
                    }
                    M_postTranslate2(9+cnt-app.btl_ply_max,emy_pos_get(app,cnt,app.btl_chr_area[cnt]-6,0),emy_pos_get(app,cnt,app.btl_chr_area[cnt]-6,1),emy_pos_get(app,cnt,app.btl_chr_area[cnt]-6,2)+app.btl_chr_pos_ofsz[cnt]);
                    // A nonzero btl_vector_flg_chk result mirrors the enemy by negating its x
                    // scale.
                    if(btl_vector_flg_chk(app,cnt)==0){ 
                        M_postScale(9+cnt-app.btl_ply_max,app.btl_chr_scale[cnt,0],app.btl_chr_scale[cnt,1],app.btl_chr_scale[cnt,2]);      
                    }
                    else{
                        M_postScale(9+cnt-app.btl_ply_max,app.btl_chr_scale[cnt,0]*-1,app.btl_chr_scale[cnt,1],app.btl_chr_scale[cnt,2]);      
                    }
                    g3d_col_set_chr(app,app.btl_chr_area[cnt],app.btl_chr_col[cnt,0],app.btl_chr_col[cnt,1],app.btl_chr_col[cnt,2],app.btl_chr_alpha_now[cnt],0);
                }
            }
            btl_map_png_set(app,app.keep_btl_field);
            btl_alpha_pos_rreset(app);
            GSYS.btl_release_tex_flg=false;
        }
        else{
            for(cnt=0;cnt<app.sys_save[KEY_DIR_29];cnt++){
                // The slot number is appended directly, so slot 3 reads "cha/cha03" and slot 12
                // reads "cha/cha012".
                GSYS.fbx_data_read(cnt,"cha/cha0"+cnt);
            }
        }
    }
    /// <summary>
    /// Walks the six formation entries scr_hensu[1050..1055]; -1 marks an empty entry. Mode 0 loads
    /// each model, places it, sets animation layers and starts its motion. Any other mode only
    /// reapplies the stored colour and alpha and replays the motion in cobj_ani_type. When
    /// btl_retry_flg is nonzero, no file is read.
    /// </summary>
    private void btl_chr_fbx_road(GameLib app,int mode){
        int cnt,chk_idx;
        for(cnt=0;cnt<6;cnt++){
            if((app.scr_hensu[1050+cnt])!=-1){
                short tai_idx=app.scr_hensu[1050+cnt];
                int fbx_idx,ito_idx;
                ito_idx=tai_idx;
                fbx_idx=tai_idx;
                if(app.btl_retry_flg==0){
                    if(mode==0){
                        // Indices below 6 load "cha/cha0" plus the index. Others load companion
                        // "otomo/otomon" plus scr_hensu[249] in two digits; for example, 7 gives
                        // "otomo/otomon07". "otomo/otomon38" is loaded instead when scr_hensu[249]
                        // equals KEY_DIR_17 and the chosen formation entry is 2.
                        if(ito_idx<6){
                            GSYS.fbx_data_read(fbx_idx,"cha/cha0"+ito_idx);
                        }
                        else{
                            if(app.scr_hensu[249]==KEY_DIR_17&&app.scr_hensu[1050+tairetu_idx_get(app,6)-3]==2){
                                GSYS.fbx_data_read(fbx_idx,"otomo/otomon38");
                            }
                            else{
                                GSYS.fbx_data_read(fbx_idx,"otomo/otomon"+string.Format("{0:D2}",app.scr_hensu[249]));
                            }
                        }
                    }
                }
                else if(GSYS.cobj_data_obj[fbx_idx]!=null){
                    GSYS.cobj_data_obj[fbx_idx].transform.rotation=new Quaternion(0,0,0,0);
                }
                if(mode==0){ 
                    if(cnt<6){
                        btl_chr_pos_reset(app,cnt,0 ,app.btl_chr_pos[cnt]*-0.6f,1.2f,1.2f,1.2f);
                    }
                    else{
                        btl_chr_pos_reset(app,cnt,0,0,1.2f,1.2f,1.2f);
                    }
                }
                if(mode==0){
                    g3d_col_set_chr(app,app.btl_chr_area[cnt],1,1,1,1,6);
                    if(GSYS.cobj_data_obj[fbx_idx]!=null){
                        GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().playAutomatically=false;
                        // Model index 6 sets layers for only the first KEY_DIR_27 motions; every
                        // other index sets KEY_DIR_31.
                        if(fbx_idx==6){
                            for(chk_idx=0;chk_idx<KEY_DIR_27;chk_idx++){
                                GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>()[anime_name_tbl[chk_idx]].layer=anime_layer_tbl[chk_idx];
                            }
                        }
                        else{
                            for(chk_idx=0;chk_idx<KEY_DIR_31;chk_idx++){
                                GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>()[anime_name_tbl[chk_idx]].layer=anime_layer_tbl[chk_idx];
                            }
                        }
                    }
                    if(cnt>=6){
                        if(GSYS.cobj_data_obj[fbx_idx]!=null){
                            g3d_del_req(GSYS.cobj_data_obj[fbx_idx]);
                            GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().cullingType=AnimationCullingType.BasedOnRenderers;
                        }
                    }
                    else{
                        app.btl_chr_alpha_now[cnt]=1f;
                        if(app.btl_retry_flg!=0){
                            // On retry, the motion from motion_chg_chk is requested, recorded in
                            // cobj_ani_type and played directly, and motion 8 is stopped.
                            btl_animation_req(fbx_idx,motion_chg_chk(app,cnt,0),0,3);
                            cobj_ani_type[fbx_idx]=(byte)motion_chg_chk(app,cnt,0);
                            if(GSYS.cobj_data_obj[fbx_idx]!=null){
                                GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().Play(anime_name_tbl[motion_chg_chk(app,cnt,0)]);
                                GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().Stop(anime_name_tbl[8]);
                            }
                        }
                        else{
                            btl_animation_req(fbx_idx,motion_chg_chk(app,cnt,0),0,3);
                        }
                        if(GSYS.cobj_data_obj[fbx_idx]!=null){
                            // AlwaysAnimate keeps party models animating even when their renderers
                            // are off screen.
                            GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().cullingType=AnimationCullingType.AlwaysAnimate;                    }
                    }
                }
                else{
                    g3d_col_set_chr(app,app.btl_chr_area[cnt],app.btl_chr_col[cnt,0],app.btl_chr_col[cnt,1],app.btl_chr_col[cnt,2],app.btl_chr_alpha_now[cnt],2);
                                    btl_animation_req(fbx_idx,cobj_ani_type[fbx_idx],0,3);
                }
            }
        }
    }
    /// <summary>
    /// Single-entry loader for formation entry idx. It also builds armour, second and weapon
    /// textures, the accessory models and the shadow. read_mode 1 skips the model read, and
    /// read_mode 0 skips placement and animation. btl_tidx_get maps the model index to the battler
    /// index used for position, colour and alpha.
    /// </summary>
    private void btl_chr_fbx_road_idx(GameLib app,int mode,int idx,int read_mode){
        int fbx_idx,map_idx;
        int tuika;
        map_idx=idx;
        if((app.scr_hensu[1050+map_idx])!=-1){
            short tai_idx=app.scr_hensu[1050+map_idx];
            int ito_idx;
            int tmp;
            ito_idx=tai_idx;
            fbx_idx=tai_idx;
            if(fbx_idx!=-1){
                tmp=btl_tidx_get(app,fbx_idx);
                if(app.btl_retry_flg==0){
                    if(read_mode!=1){
                        if(mode==0){
                            if(ito_idx<6){
                                GSYS.fbx_data_read(fbx_idx,"cha/cha0"+ito_idx);
                            }
                            else{
                                if(app.scr_hensu[249]==KEY_DIR_17&&app.scr_hensu[1050+tairetu_idx_get(app,6)-3]==2){
                                    GSYS.fbx_data_read(fbx_idx,"otomo/otomon38");
                                }
                                else{
                                    GSYS.fbx_data_read(fbx_idx,"otomo/otomon"+string.Format("{0:D2}",app.scr_hensu[249]));
                                }
                            }
                        }
                    }
                    if(ito_idx<6){
                        // A value of 200 or more picks an armour variant from amr_tex_chg_tbl. For
                        // example, 203 with index 2 gives "cha/cha02p" plus amr_tex_chg_tbl[3].
                        // Textures go into tex_tbl slots 100 and 122 plus the index. Lower values
                        // use variant p0.
                        if(app.scr_hensu[522+fbx_idx]>=200){
                            makeTexture_png(100+fbx_idx,"cha/cha0"+ito_idx+"p"+amr_tex_chg_tbl[app.scr_hensu[522+fbx_idx]-200],1);
                            makeTexture_png(122+fbx_idx,"cha/a0"+ito_idx+"p"+amr_tex_chg_tbl[app.scr_hensu[522+fbx_idx]-200],1);
                        }
                        else{
                            makeTexture_png(100+fbx_idx,"cha/cha0"+ito_idx+"p0",1);
                            makeTexture_png(122+fbx_idx,"cha/a0"+ito_idx+"p0",1);
                        }
                        // A weapon value of -1 uses variant 0. Any other value picks
                        // wep_tex_chg_tbl[value - 100].
                        if(app.scr_hensu[514+fbx_idx]!=-1){
                            makeTexture_png(114+fbx_idx,"weapon/w0"+ito_idx+"p"+wep_tex_chg_tbl[app.scr_hensu[514+fbx_idx]-100],1);
                        }
                        else{ 
                            makeTexture_png(114+fbx_idx,"weapon/w0"+ito_idx+"p"+0,1);
                        }
                        // Each character owns KEY_DIR_2 accessory slots, starting at KEY_DIR_7 +
                        // index * KEY_DIR_2, so the slot blocks do not overlap. Each accessory set
                        // per chk_jewel_set is loaded and attached to the node "op" plus its name.
                        for(tuika=0;tuika<KEY_DIR_2;tuika++){
                            if(chk_jewel_set(app,fbx_idx,ace_fbx_chg_tbl[tuika],0)!=0){
                                GSYS.fbx_data_read(KEY_DIR_7+fbx_idx*KEY_DIR_2+tuika,"option/cha0"+ito_idx+"op"+ace_fbx_name[ace_fbx_chg_tbl[tuika]-250]);
                                GSYS.obj_parent_set(fbx_idx,KEY_DIR_7+fbx_idx*KEY_DIR_2+tuika,"op"+ace_fbx_name[ace_fbx_chg_tbl[tuika]-250]);
                            }
                        }
                        // This runs after the accessories are attached, so their renderers get the
                        // material too. A tex_idx of -2 keeps each renderer's own texture.
                        GSYS.set_material(fbx_idx,-2,0,1,mode);
                    }
                    // The shadow model "cha/S" goes into slot 118 plus the index, under the node
                    // "shadow". It is skipped while shadow_use_flg is set.
                    if(!app.shadow_use_flg){
                        GSYS.fbx_data_read(118+fbx_idx,"cha/S");
                        GSYS.obj_parent_set(fbx_idx,118+fbx_idx,"shadow");
                    }
                }
                else{
                    // On retry, nothing is loaded; only the motion request is made and the
                    // rotation is overwritten.
                    btl_animation_req(fbx_idx,motion_chg_chk(app,tmp,0),0,3);
                    if(GSYS.cobj_data_obj[fbx_idx]!=null){
                        GSYS.cobj_data_obj[fbx_idx].transform.rotation=new Quaternion(0,0,0,0);
                    }
                }

                // read_mode 0 ends here, after loading.
                if(read_mode!=0){
                    if(mode==0){ 
                        if(map_idx<6){
                            btl_chr_pos_reset(app,tmp,0 ,app.btl_chr_pos[tmp]*-0.6f,1.2f,1.2f,1.2f);
                        }
                        else{
                            btl_chr_pos_reset(app,tmp,0,0,1.2f,1.2f,1.2f);
                        }
                        g3d_col_set_chr(app,app.btl_chr_area[map_idx],1,1,1,1,6);
                        if(GSYS.cobj_data_obj[fbx_idx]!=null){
                            GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().playAutomatically=false;
                            if(fbx_idx==6){
                                for(tuika=0;tuika<KEY_DIR_27;tuika++){
                                GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>()[anime_name_tbl[tuika]].layer=anime_layer_tbl[tuika];
                                }
                            }
                            else{
                                for(tuika=0;tuika<KEY_DIR_31;tuika++){
                                    GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>()[anime_name_tbl[tuika]].layer=anime_layer_tbl[tuika];
                                }
                            }
                        }
                        // Entries at 6 or above are passed to g3d_del_req and animate only while
                        // their renderers are visible.
                        if(map_idx>=6){
                            if(GSYS.cobj_data_obj[fbx_idx]!=null){
                                g3d_del_req(GSYS.cobj_data_obj[fbx_idx]);
                                GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().cullingType=AnimationCullingType.BasedOnRenderers;
                            }
                        }
                        else{    
                            app.btl_chr_alpha_now[tmp]=1f;
                            if(app.btl_retry_flg!=0){
                                cobj_ani_type[fbx_idx]=(byte)motion_chg_chk(app,tmp,0);
                                if(GSYS.cobj_data_obj[fbx_idx]!=null){
                                    GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().Play(anime_name_tbl[motion_chg_chk(app,tmp,0)]);
                                    GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().Stop(anime_name_tbl[8]);
                                }
                            }
                            else{
                                btl_animation_req(fbx_idx,motion_chg_chk(app,tmp,0),0,3);
                            }
                            if(GSYS.cobj_data_obj[fbx_idx]!=null){
                                GSYS.cobj_data_obj[fbx_idx].GetComponent<UnityEngine.Animation>().cullingType=AnimationCullingType.AlwaysAnimate;                      
                                UnityEngine.Renderer[] renderComponents=GSYS.cobj_data_obj[fbx_idx].GetComponentsInChildren<UnityEngine.Renderer>();
                                int cnt,max;
                                max=renderComponents.Length;
                                for(cnt=0;cnt<max;cnt++){
                                    // Shadow casting and receiving are disabled on every renderer,
                                    // including attached accessories.
                                    renderComponents[cnt].castShadows=false;
                                    renderComponents[cnt].receiveShadows=false;
                                }
                            }
                        }
                    }
                    else{
                        g3d_col_set_chr(app,app.btl_chr_area[map_idx],app.btl_chr_col[tmp,0],app.btl_chr_col[tmp,1],app.btl_chr_col[tmp,2],app.btl_chr_alpha_now[tmp],2);
                        btl_animation_req(fbx_idx,motion_chg_chk(app,tmp,0),0,3);
                    }
                }
            }
        }
        // Set on every call, including when the entry is -1.
        GSYS.res_unload_req_flg=1;
    }

    /// <summary>
    /// Enemy number no uses model slot 9 + no. Image numbers below KEY_DIR_14 load "mon/monNN" plus
    /// texture 108 + no with colour col. Numbers below 100 load "mon/boss" plus (img_no -
    /// KEY_DIR_14). Numbers of 100 or more load "otomo/otomon" plus (img_no - 100); for example,
    /// 105 gives "otomo/otomon05".
    /// </summary>
    private void btl_mon_fbx_road(GameLib app,int img_no,int col,int no,int pos){
        int cnt,max;
        int mod=0;
        if(pos==-1||GSYS.btl_release_tex_flg2){
            mod=1;
        }
        if(img_no<KEY_DIR_14){
            // With pos -1, regular and boss enemies skip the model read, so a regular enemy only
            // gets its texture rebuilt.
            if(pos!=-1){
                GSYS.fbx_data_read(9+no,"mon/mon"+string.Format("{0:D2}",img_no));
            }   
            makeTexture_png_sub(9+no,108+no,"mon/mon"+string.Format("{0:D2}",img_no)+"p"+col,0,1,mod);
        }
        else if(img_no<100){
            if(pos!=-1){
                GSYS.fbx_data_read(9+no,"mon/boss"+string.Format("{0:D2}",img_no-KEY_DIR_14));
            }
        }
        else{
            // The companion branch reads the model even when pos is -1.
            GSYS.fbx_data_read(9+no,"otomo/otomon"+string.Format("{0:D2}",img_no-100));
        }
        // Placement happens only for pos 0 or above. Position comes from emy_pos_get columns 0 to
        // 2 for that area, rotation from columns 3 to 5, and scale from btl_chr_scale. The motion
        // type is reset to 0.
        if(pos>=0){ 
            // srnd(app)%60 is passed to M_animate2_sub along with the slot.
            M_animate2_sub(9+no,(srnd(app)%60),true);
            cobj_ani_type[9+no]=0;
            M_postTranslate2(9+no,emy_pos_get(app,no+app.btl_ply_max,pos,0),emy_pos_get(app,no+app.btl_ply_max,pos,1),emy_pos_get(app,no+app.btl_ply_max,pos,2));
            M_postRotate2(9+no,emy_pos_get(app,no+app.btl_ply_max,pos,3),emy_pos_get(app,no+app.btl_ply_max,pos,4),emy_pos_get(app,no+app.btl_ply_max,pos,5));
            M_postScale(9+no,app.btl_chr_scale[no+app.btl_ply_max,0],app.btl_chr_scale[no+app.btl_ply_max,1],app.btl_chr_scale[no+app.btl_ply_max,2]);
            if(GSYS.cobj_data_obj[9+no]!=null){
                GSYS.cobj_data_obj[9+no].GetComponent<UnityEngine.Animation>().cullingType=AnimationCullingType.AlwaysAnimate;                      
                UnityEngine.Renderer[] renderComponents=GSYS.cobj_data_obj[9+no].GetComponentsInChildren<UnityEngine.Renderer>();
                max=renderComponents.Length;
                for(cnt=0;cnt<max;cnt++){
                    // Enemy renderers neither cast nor receive shadows.
                    renderComponents[cnt].castShadows=false;
                    renderComponents[cnt].receiveShadows=false;
                }
            }
        }
    }

    private void obj_size_set(GameLib app){
    }
    private int btl_emy_ani_idx_chk(GameLib app,int eidx,int eani_idx){ 
        int ret_ani_idx=eani_idx;
        return ret_ani_idx;
    }
}
