/*
 * Runs the in-game menu once per frame. menu_ctrl reads this frame's key triggers (app.joyTrg) and
 * held keys (app.joyCnt). It then tests bits of app.mnuFlg in a fixed priority order and runs one
 * of five screens: the open/close timer, the item-use target screen, the skill-use target screen,
 * the open sub-menu, or the top grid of ten tiles. Item and skill effects write straight into the
 * app.scr_hensu work array and report through dialog, with Japanese or English text chosen by
 * japan; used items are then handed to item_chk and item_reset. Sub-menus open through a delegate
 * table indexed by app.selMnu, and menu_rireki_init, for one, registers its ctrl, draw and return
 * handlers with add_menu. Most state carries across frames in the fields below and in app, so each
 * frame's branch depends on what earlier frames left set.
 */
using System;

public partial class gameSystem {
    // Top menu: 1 while the share button has the focus.
    int twitter_button_flg;
    // Delayed bust-up image load: (wait << 4) | image number, 0 when none.
    sbyte menu_stat_img_set_flg;
    // Set to back out of the open sub-menu as soft key 1 does.
    int menu_ret_req_flg;
    // Stat-adjust items: item number, then the change for characters 1 to 4.
    short[,] pre_item_para_chg_tbl = new short[0, 5];

    /// <summary>
    /// The large if/else chain runs at most one screen per frame, in this order: the open/close
    /// timer (menu_act_time) first, then item use (mnuFlg bits 0x10000080), skill use (0x2000), an
    /// open sub-menu (KEY_DIR_2), and finally the top grid. The top grid checks soft key 1, then
    /// select or touch keys, then plain cursor movement, then character selection. Only two steps
    /// run on every frame: the soft-key setup and the delayed image load before the chain. Only one
    /// step runs after it: the closing lines that copy mnuFlg into cptDrw. The early return in the
    /// skill branch skips those closing lines.
    /// </summary>
    private void menu_ctrl(gameSystem.GameLib app) {
        int idx;
        int chr;
        int slot;
        int useLoop;
        int keyMode = 0;
        if ((app.mnuFlg & 0x100000) == 0) {
            if (((app.kakin_shop_flg == 0) || (app.kakin_shop_flg == 2))) {
                app.sftKeyChg = 3;
                if ((((app.selMnu == 7) && (app.efe_draw_flg != 0)) || (app.menu_pos_spd_x != 0))) {
                    app.sftKeyChg = 0;
                }
            }
        }
        // Delayed bust-up load. The value packs a wait count above bit 4 and an image number below
        // it, each masked with KEY_DIR_1. Each frame takes one off the wait and loads the image
        // when the wait reaches zero. Example: (3 << 4) | 2 becomes (2 << 4) | 2, then (1 << 4) |
        // 2, and on the third frame bup02_ptn is loaded and the field is cleared.
        if (menu_stat_img_set_flg != 0) {
            int waitCnt = (menu_stat_img_set_flg >> 4) & KEY_DIR_1;
            int imgNo = menu_stat_img_set_flg & KEY_DIR_1;
            waitCnt--;
            if (waitCnt == 0) {
                switch (imgNo) {
                    case 0:
                        this.image_ptn_set_name_png(app, "set1", 4, bup00_ptn, 0x2fd, 0, KEY_ALL_WORK_IDX);
                        break;

                    case 1:
                        this.image_ptn_set_name_png(app, "set1", 4, bup01_ptn, 0x332, 1, KEY_ALL_WORK_IDX);
                        break;

                    case 2:
                        this.image_ptn_set_name_png(app, "set1", 4, bup02_ptn, 0x367, 2, KEY_ALL_WORK_IDX);
                        break;

                    case 3:
                        this.image_ptn_set_name_png(app, "set1", 4, bup03_ptn, 0x39e, 3, KEY_ALL_WORK_IDX);
                        break;

                    case 4:
                        this.image_ptn_set_name_png(app, "set1", 4, bup04_ptn, 0x3d3, 4, KEY_ALL_WORK_IDX);
                        break;
                }
                menu_stat_img_set_flg = 0;
            }
            else {
                // Writes back the reduced wait count with the unchanged image number. Both parts
                // are masked again so that the packed value fits the sbyte field.
                menu_stat_img_set_flg = (sbyte)(((waitCnt & KEY_DIR_1) << 4) | (imgNo & KEY_DIR_1));
            }
        }
        if (app.menu_act_time != 0) {
            app.sftKeyChg = 0;
            if (app.menu_act_time < 0) {
                app.menu_act_time++;
            }
            else if (app.menu_act_time > 0) {
                app.menu_act_time--;
                // Closing the menu: mnuFlg is zeroed and a map redraw is requested. cptDrw &= -33
                // drops only bit 0x20, since -33 is ~32. joyTrg &= -257L drops bit 0x100 so that
                // later code this frame does not act on the key that closed the menu. Soft-key set
                // 2 is then chosen for the field.
                if (app.menu_act_time == 0) {
                    app.map_rewrite_flg = 1;
                    app.mnuFlg = 0;
                    shared_data.key_spr_not_draw = 0;
                    app.cptDrw &= -33;
                    app.scr_hensu[7] = 0;
                    app.joyTrg &= -257L;
                    app.sftKeyChg = 2;
                    // In phase KEY_DIR_SC_DN all menu return handlers are removed. Second soft-key
                    // set 5 is shown only when world_flg_ride_map_get reports flag 0 set. The
                    // player's next move is held back 5 frames.
                    if (app.gamPha == KEY_DIR_SC_DN) {
                        this.kill_menu_ret_all(app);
                        app.sftKeyChg2 = 0;
                        if (this.world_flg_ride_map_get(app, 0) != 0) {
                            app.sftKeyChg2 = 5;
                        }
                        app.ply_next_pos_wait = 5;
                    }
                    else if (app.btl_jump != 0) {
                        this.kill_menu_ret_all(app);
                        app.btl_jump = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 0;
                        if (app.scr_hensu[KEY_DIR_6] < 100) {
                            this.sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
                        }
                        else {
                            this.sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
                        }
                        app.ply_stat_draw_flg = 1;
                        app.sync_time = 80;
                        app.ply_stat_draw_flg = 2;
                        shared_data.key_spr_not_draw = 1;
                        shared_data.sys_window_flg |= KEY_DIR_18;
                    }
                }
            }
        }
        else if ((app.mnuFlg & 0x10000080) != 0) {
            if (app.use_item_wait_cnt != 0) {
                if (app.use_item_wait_cnt > KEY_DIR_1) {
                    app.use_item_wait_cnt--;
                }
                if ((app.use_item_wait_cnt <= KEY_DIR_1) && ((app.joyTrg & 0x8500L) != 0L)) {
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                        this.snd_req_sub(app, KEY_DIR_10, 1);
                    }
                    else {
                        this.snd_req_sub(app, KEY_DIR_10, 1);
                    }
                    app.use_item_wait_cnt = 0;
                    app.use_item_num = -1;
                    app.use_item_chr = -1;
                    app.item_use_mode = 0;
                    app.mnuFlg &= -129;
                    this.efe_all_reset(0, 0);
                    if (app.have_item_list_max <= 0) {
                        app.selSys = 0;
                    }
                    this.sel_ctrl_init(app, 1, app.selGrp, 5);
                    app.sub_cock_draw_cancel_flg = 0;
                    app.sftKeyChg2 = 0;
                }
            }
            else if (((app.mnuFlg & 0x10000000) != 0) && (app.genFlg != 0)) {
                if ((app.selEqu != 0x270f) && (app.selEqu > 0)) {
                    app.selEqu--;
                }
                if (app.selEqu == 0) {
                    if (app.genCnt != app.selOpt) {
                        if (app.selOpt < 0) {
                            app.genCnt--;
                        }
                        else if (app.selOpt > 0) {
                            app.genCnt++;
                        }
                    }
                    else {
                        app.selEqu = 0x270f;
                    }
                }
                else if (((app.selEqu == 0x270f) && (app.genCnt == app.selOpt)) && ((app.joyTrg & 0x8500L) != 0L)) {
                    this.snd_req_sub(app, KEY_DIR_10, 1);
                    app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] += (short)app.genCnt;
                    if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] < 0) {
                        app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 0;
                    }
                    else if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] > 200) {
                        app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 200;
                    }
                    app.genFlg = 0;
                    if (this.get_have_item_num(app, app.use_item_num, 0) == 0) {
                        app.use_item_num = -1;
                        app.use_item_chr = -1;
                        app.item_use_mode = 0;
                        app.mnuFlg &= -268435457;
                        this.efe_all_reset(0, 0);
                        app.sub_cock_draw_cancel_flg = 0;
                        if (app.have_item_list_max <= 0) {
                            app.selSys = 0;
                        }
                    }
                }
            }
            else {
                keyMode = 0;
                if (((app.joyTrg & 0x500L) == 0L) && ((app.joyTrg & 0x3fc000L) != 0L)) {
                    if ((app.joyTrg & 0x300000L) != 0L) {
                        keyMode = 2 + (this.get_sc_key_idx(app.joyTrg & 0x300000L) - 6);
                    }
                    else {
                        idx = this.get_sc_key_idx(app.joyTrg & 0xfc000L);
                        // Tapping a row both selects it and confirms it in the same frame, because
                        // keyMode becomes 1 on every path. The row cursor is re-initialised over
                        // player_max rows only when the row changes and item_use_mode is not 2.
                        if (app.selUse != idx) {
                            app.selUse = idx;
                            if (app.item_use_mode == 2) {
                                keyMode = 1;
                            }
                            else {
                                this.sel_ctrl_init(app, 1, app.selUse, app.player_max);
                                keyMode = 1;
                            }
                        }
                        else {
                            keyMode = 1;
                        }
                    }
                }
                if (((app.joyTrg & 0x500L) != 0L) || (keyMode != 0)) {
                    string msg;
                    int noRedraw = 0;
                    int maxUse = 0;
                    // useCount is normally 1. With max_use_mode on, it becomes the owned count
                    // scr_flg[660 + item], so each effect loop below tries that many uses in one
                    // confirm. When useCount > 1, a loop stops early after the first pass that
                    // changed nothing.
                    int useCount = 1;
                    int sndPlayed = 0;
                    bool handled = false;
                    if ((((app.joyTrg & _KEY_DIR_SELECT) != 0L) && (app.max_use_flg != 2)) || (keyMode == 1)) {
                        if ((app.item_use_mode == 1) || ((app.selUse != 0) && (app.item_use_mode == 2))) {
                            handled = true;
                            // A nonzero max_use_flg is brought back to 1. This moves focus from
                            // the max-use toggle back to the list before the use is applied.
                            if (app.max_use_flg != 0) {
                                app.max_use_flg = 1;
                            }
                            if (app.max_use_mode != 0) {
                                maxUse = 1;
                                useCount = app.scr_flg[660 + app.have_item_list[app.itemIdx]];
                            }
                            int ok = 1;
                            int applied = 0;
                            int genMode = 0;
                            int sndDone = 0;
                            int useDone = 0;
                            app.joy_wait = 3L;
                            sbyte itemType = (sbyte) item_dat_tbl[app.have_item_list[app.itemIdx]][0];
                            if (app.item_use_mode != 4) {
                                if (itemType == KEY_DIR_6) {
                                    // The buddy index is the item number minus 0x3e.
                                    // scr_hensu[0xe07 + buddy] marks the buddy released.
                                    // scr_hensu[0xe2d + buddy] stores its level, which is shown as
                                    // stored + 1. The first use releases the buddy and bumps
                                    // counter 0x40f. Later uses add 5, capped at a stored 0x62.
                                    // Example: stored 95 goes to 100 and is cut to 98, shown as
                                    // 99. A stored value of 98 or more is refused.
                                    int buddy = app.have_item_list[app.itemIdx] - 0x3e;
                                    app.dialogFlg = 2;
                                    if (app.scr_hensu[0xe07 + buddy] == 0) {
                                        app.scr_hensu[0xe07 + buddy] = 1;
                                        if (japan) {
                                            this.dialog(app, this.get_pname_chg(app, otomon_name[buddy]) + "をともモンとして解放しました！");
                                        }
                                        else {
                                            this.dialog(app, this.get_pname_chg(app, e_otomon_name[buddy]) + " released as a buddy!");
                                        }
                                        this.Update_Counter(app, 0x40f, 1);
                                    }
                                    else if ((app.scr_hensu[0xe2d + buddy] + 1) >= 0x63) {
                                        ok = 0;
                                        if (japan) {
                                            this.dialog(app, "このともモンは既にＬＶＭＡＸです。");
                                        }
                                        else {
                                            this.dialog(app, "Already at max level!");
                                        }
                                    }
                                    else {
                                        app.scr_hensu[0xe2d + buddy] += 5;
                                        if (app.scr_hensu[0xe2d + buddy] >= 0x63) {
                                            app.scr_hensu[0xe2d + buddy] = 0x62;
                                        }
                                        if (japan) {
                                            this.dialog(app, this.get_pname_chg(app, otomon_name[buddy]) + "のＬＶが" + this.get_str_large_num(app, app.scr_hensu[0xe2d + buddy] + 1, 1) + "になりました！");
                                        }
                                        else {
                                            this.dialog(app, this.get_pname_chg(app, e_otomon_name[buddy]) + " leveled up to " + this.get_str_large_num(app, app.scr_hensu[0xe2d + buddy] + 1, 1) + "!");
                                        }
                                        // If the levelled buddy is the one indexed by
                                        // scr_hensu[0xf9], otomon_hp_mp_reset is called so that
                                        // the new level takes effect at once.
                                        if (buddy == app.scr_hensu[0xf9]) {
                                            this.otomon_hp_mp_reset(app);
                                        }
                                    }
                                }
                                else if ((itemType & KEY_DIR_2) != 0) {
                                    // Column 2 of item_dat_tbl is the effect code that selects the
                                    // branch below. chr is the character id stored for the chosen
                                    // row at scr_hensu[0x10d + selUse]. Branches that act on a
                                    // single character read and write that character's slots:
                                    // 0x410 + chr for status bits, and 0x18a/0x45b + chr for the
                                    // value read through sint_get2.
                                    int effect = item_dat_tbl[app.have_item_list[app.itemIdx]][2];
                                    int maxVal;
                                    short addVal;
                                    int[] heal = new int[2];
                                    int baseVal = 100;
                                    int curVal = 0;
                                    int maxedCnt;
                                    short targetNum = 1;
                                    chr = app.scr_hensu[0x10d + app.selUse];
                                    if (((effect >= KEY_DIR_17) && (effect < KEY_DIR_24)) || ((effect == 0x4a) || (effect == 0x4b) || (effect == KEY_DIR_23) || (effect == 0x47) || (effect == 0x46) || (item_dat_tbl[app.have_item_list[app.itemIdx]][0] == KEY_DIR_6))) {
                                        chr = app.scr_hensu[0x10d + app.selUse];
                                    }
                                    short pair;
                                    // Effect codes up to 8 refill the value read through sint_get2
                                    // from slots 0x18a + chr and 0x45b + chr, up to
                                    // chr_para_get(..., 8), using item_heal_hp_add_tbl[effect −
                                    // 1]. Codes 6 to 8 cover all leader_num_get rows, and lower
                                    // codes cover only the chosen row. Each row holds two members,
                                    // at scr_hensu[0x41a + slot] and [0x41a + slot + 3], and -1
                                    // marks an empty place.
                                    if (effect <= 8) {
                                        if (effect >= 6) {
                                            targetNum = (short) this.leader_num_get(app);
                                        }
                                        for (useLoop = 0; useLoop < useCount; useLoop++) {
                                            applied = 0;
                                            for (idx = 0; idx < targetNum; idx++) {
                                                if (targetNum > 1) {
                                                    slot = idx;
                                                }
                                                else {
                                                    slot = app.selUse;
                                                }
                                                // The amount is split between the row's two members,
                                                // and a member needing less than its half passes the
                                                // surplus to the other. Example: an amount of 100
                                                // gives 50 each; if the first member lacks only 20,
                                                // it gets 20 and the second gets 80. An empty place
                                                // resets both shares to the full amount, so a lone
                                                // member can receive all of it.
                                                heal[0] = heal[1] = item_heal_hp_add_tbl[effect - 1] / 2;
                                                for (pair = 0; pair < 2; pair++) {
                                                    chr = app.scr_hensu[0x41a + slot + (pair * 3)];
                                                    if (chr != -1) {
                                                        if (heal[pair] > (this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr))) {
                                                            if (pair == 0) {
                                                                heal[1] += heal[0] - (this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr));
                                                                heal[0] = this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr);
                                                            }
                                                            else {
                                                                heal[0] += heal[1] - (this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr));
                                                                heal[1] = this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr);
                                                            }
                                                        }
                                                    }
                                                    else {
                                                        heal[0] = heal[1] = item_heal_hp_add_tbl[effect - 1];
                                                    }
                                                }
                                                // Each present member is raised by its share and
                                                // clamped to its maximum. A member at zero or
                                                // already at its maximum gets nothing and sets ok to
                                                // 0. The effect sound plays once per confirm,
                                                // because sndPlayed stays set for all later passes.
                                                for (pair = 0; pair < 2; pair++) {
                                                    chr = app.scr_hensu[0x41a + slot + (pair * 3)];
                                                    if (chr < 0) {
                                                        continue;
                                                    }
                                                    maxVal = this.chr_para_get(app, chr, 8);
                                                    if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) < maxVal) {
                                                        if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) > 0) {
                                                            this.sint_add2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr, heal[pair]);
                                                            if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) > maxVal) {
                                                                this.sint_set2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr, maxVal);
                                                            }
                                                            app.cptDrw |= 2;
                                                            if (sndPlayed == 0) {
                                                                this.snd_req_sub(app, KEY_DIR_4, 1);
                                                                sndPlayed = 1;
                                                            }
                                                            sndDone = 1;
                                                            applied++;
                                                        }
                                                        else {
                                                            ok = 0;
                                                        }
                                                    }
                                                    else {
                                                        ok = 0;
                                                    }
                                                }
                                            }
                                            // A pass that changed any member counts as one use.
                                            // With several uses requested, the first pass that
                                            // changes nothing ends the loop, so only useful uses
                                            // are counted and consumed.
                                            if (applied != 0) {
                                                useDone++;
                                            }
                                            else if (useCount > 1) {
                                                break;
                                            }
                                        }
                                        if (useDone == 0) {
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "すでに最大値なので使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Already at max!");
                                            }
                                        }
                                    }
                                    else if (effect <= KEY_DIR_SC_DN) {
                                        if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) > 0) {
                                            for (useLoop = 0; useLoop < useCount; useLoop++) {
                                                applied = 0;
                                                for (pair = 0; pair < 2; pair++) {
                                                    chr = app.scr_hensu[0x41a + app.selUse + (pair * 3)];
                                                    if (chr < 0) {
                                                        continue;
                                                    }
                                                    maxVal = (short) (app.scr_hensu[0x1a2 + chr] + app.scr_hensu[0x22a + chr] + app.scr_hensu[0x2da + chr]);
                                                    if (app.scr_hensu[0x19a + chr] < maxVal) {
                                                        addVal = item_heal_mp_add_tbl[effect - 9];
                                                        app.scr_hensu[0x19a + chr] += addVal;
                                                        if (app.scr_hensu[0x19a + chr] > maxVal) {
                                                            app.scr_hensu[0x19a + chr] = (short) maxVal;
                                                        }
                                                        app.cptDrw |= 2;
                                                        if (sndPlayed == 0) {
                                                            this.snd_req_sub(app, KEY_DIR_4, 1);
                                                            sndPlayed = 1;
                                                        }
                                                        sndDone = 1;
                                                        applied++;
                                                    }
                                                    else {
                                                        ok = 0;
                                                    }
                                                }
                                                if (applied != 0) {
                                                    useDone++;
                                                }
                                                else if (useCount > 1) {
                                                    break;
                                                }
                                            }
                                            if (useDone == 0) {
                                                app.dialogFlg = 2;
                                                if (japan) {
                                                    this.dialog(app, "すでに最大値なので使用できません！");
                                                }
                                                else {
                                                    this.dialog(app, "Already at max!");
                                                }
                                            }
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect <= KEY_DIR_5) {
                                        if (effect >= KEY_DIR_4) {
                                            targetNum = (short) this.leader_num_get(app);
                                        }
                                        for (useLoop = 0; useLoop < useCount; useLoop++) {
                                            applied = 0;
                                            for (idx = 0; idx < targetNum; idx++) {
                                                if (targetNum > 1) {
                                                    slot = idx;
                                                }
                                                else {
                                                    slot = app.selUse;
                                                }
                                                heal[0] = heal[1] = item_heal_hmp_add_tbl[0][effect - 14] / 2;
                                                for (pair = 0; pair < 2; pair++) {
                                                    chr = app.scr_hensu[0x41a + slot + (pair * 3)];
                                                    if (chr != -1) {
                                                        if (heal[pair] > (this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr))) {
                                                            if (pair == 0) {
                                                                heal[1] += heal[0] - (this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr));
                                                                heal[0] = this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr);
                                                            }
                                                            else {
                                                                heal[0] += heal[1] - (this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr));
                                                                heal[1] = this.chr_para_get(app, chr, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr);
                                                            }
                                                        }
                                                    }
                                                    else {
                                                        heal[0] = heal[1] = item_heal_hmp_add_tbl[0][effect - 14];
                                                    }
                                                }
                                                for (pair = 0; pair < 2; pair++) {
                                                    chr = app.scr_hensu[0x41a + slot + (pair * 3)];
                                                    if (chr < 0) {
                                                        continue;
                                                    }
                                                    if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) > 0) {
                                                        // ok works as a per-member tally here. It starts at
                                                        // 2 and loses one for each of the two values already
                                                        // at its cap. If both are capped, ok stays 0 and the
                                                        // member does not count. Otherwise ok is set back to
                                                        // 1 and the member counts as applied. Because ok is
                                                        // the outer flag, the last member checked decides
                                                        // what it holds after the loop.
                                                        ok = 2;
                                                        maxVal = this.chr_para_get(app, chr, 8);
                                                        if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) < maxVal) {
                                                            this.sint_add2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr, heal[pair]);
                                                            if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) > maxVal) {
                                                                this.sint_set2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr, maxVal);
                                                            }
                                                        }
                                                        else {
                                                            ok--;
                                                        }
                                                        maxVal = (short) (app.scr_hensu[0x1a2 + chr] + app.scr_hensu[0x22a + chr] + app.scr_hensu[0x2da + chr]);
                                                        if (app.scr_hensu[0x19a + chr] < maxVal) {
                                                            addVal = (short) item_heal_hmp_add_tbl[1][effect - 14];
                                                            app.scr_hensu[0x19a + chr] += addVal;
                                                            if (app.scr_hensu[0x19a + chr] > maxVal) {
                                                                app.scr_hensu[0x19a + chr] = (short) maxVal;
                                                            }
                                                        }
                                                        else {
                                                            ok--;
                                                        }
                                                        if (ok != 0) {
                                                            ok = 1;
                                                            app.cptDrw |= 2;
                                                            if (sndPlayed == 0) {
                                                                this.snd_req_sub(app, KEY_DIR_4, 1);
                                                                sndPlayed = 1;
                                                            }
                                                            sndDone = 1;
                                                            applied++;
                                                        }
                                                    }
                                                }
                                            }
                                            if (applied != 0) {
                                                useDone++;
                                            }
                                            else if (useCount > 1) {
                                                break;
                                            }
                                        }
                                        if (useDone == 0) {
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "すでに最大値なので使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Already at max!");
                                            }
                                        }
                                    }
                                    else if (effect == KEY_DIR_7) {
                                        // Effect KEY_DIR_7 needs bit SYS_KEY_BUTTON_OFF set in
                                        // scr_hensu[0x410 + chr]. The clear itself uses -513,
                                        // which drops only bit 0x200.
                                        if ((app.scr_hensu[0x410 + chr] & SYS_KEY_BUTTON_OFF) != 0) {
                                            app.scr_hensu[0x410 + chr] &= -513;
                                            app.cptDrw |= 2;
                                            this.snd_req_sub(app, KEY_DIR_18, 1);
                                            sndDone = 1;
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect == KEY_DIR_8) {
                                        // Effect KEY_DIR_8 tests SYS_KEY_BUTTON_MOVE_END. The
                                        // clear uses -1025, which drops only bit 0x400.
                                        if ((app.scr_hensu[0x410 + chr] & SYS_KEY_BUTTON_MOVE_END) != 0) {
                                            app.scr_hensu[0x410 + chr] &= -1025;
                                            app.cptDrw |= 2;
                                            this.snd_req_sub(app, KEY_DIR_18, 1);
                                            sndDone = 1;
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect == KEY_DIR_6) {
                                        // If any bit in 0x1e00 is set, &= 0x4000 wipes every
                                        // status bit except 0x4000, the bit toggled by effect
                                        // 0x3d. When at most one of the item remains, the used-up
                                        // line is placed in diaSubStr before dialog is raised, so
                                        // it shows with the cure message.
                                        if ((app.scr_hensu[0x410 + chr] & 0x1e00) != 0) {
                                            app.scr_hensu[0x410 + chr] &= 0x4000;
                                            app.cptDrw |= 2;
                                            this.snd_req_sub(app, KEY_DIR_18, 1);
                                            sndDone = 1;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                if (this.get_have_item_num(app, app.use_item_num, 0) <= 1) {
                                                    app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[app.use_item_num]);
                                                }
                                                this.dialog(app, "状態異常が回復しました。");
                                            }
                                            else {
                                                if (this.get_have_item_num(app, app.use_item_num, 0) <= 1) {
                                                    app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
                                                }
                                                this.dialog(app, "Abnormal status cured!");
                                            }
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect == KEY_DIR_MAX) {
                                        // Effect KEY_DIR_MAX works like KEY_DIR_6, but its mask
                                        // 0x6000 keeps both bit 0x4000 and bit 0x2000.
                                        if ((app.scr_hensu[0x410 + chr] & 0x1e00) != 0) {
                                            app.scr_hensu[0x410 + chr] &= 0x6000;
                                            app.cptDrw |= 2;
                                            this.snd_req_sub(app, KEY_DIR_18, 1);
                                            sndDone = 1;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                if (this.get_have_item_num(app, app.use_item_num, 0) <= 1) {
                                                    app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[app.use_item_num]);
                                                }
                                                this.dialog(app, "状態異常が回復しました。");
                                            }
                                            else {
                                                if (this.get_have_item_num(app, app.use_item_num, 0) <= 1) {
                                                    app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
                                                }
                                                this.dialog(app, "Abnormal status cured!");
                                            }
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect == 0x48) {
                                        // Effect 0x48 clears only bit 0x2000 (-8193 is ~0x2000)
                                        // and needs that bit set.
                                        if ((app.scr_hensu[0x410 + chr] & 0x2000) != 0) {
                                            app.scr_hensu[0x410 + chr] &= -8193;
                                            app.cptDrw |= 2;
                                            this.snd_req_sub(app, KEY_DIR_18, 1);
                                            sndDone = 1;
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect == 0x3d) {
                                        // Effect 0x3d toggles bit 0x4000 of the status word and
                                        // zeroes scr_hensu[0x405 + chr] either way. Setting the
                                        // bit is always allowed. Clearing it is allowed only when
                                        // fly_down_chk accepts the character's place from
                                        // btl_narabi_idx_get; otherwise the no-effect dialog shows
                                        // and nothing is consumed. A character whose sint_get2
                                        // value is zero cannot use the item at all.
                                        if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) > 0) {
                                            if ((app.scr_hensu[0x410 + chr] & 0x4000) == 0) {
                                                app.scr_hensu[0x410 + chr] |= 0x4000;
                                                app.scr_hensu[0x405 + chr] = 0;
                                                app.cptDrw |= 2;
                                                this.snd_req_sub(app, KEY_DIR_18, 1);
                                            }
                                            else if (this.fly_down_chk(app, this.btl_narabi_idx_get(app, chr)) != 0) {
                                                app.scr_hensu[0x410 + chr] &= -16385;
                                                app.scr_hensu[0x405 + chr] = 0;
                                                app.cptDrw |= 2;
                                                this.snd_req_sub(app, KEY_DIR_18, 1);
                                            }
                                            else {
                                                ok = 0;
                                                app.dialogFlg = 2;
                                                if (japan) {
                                                    this.dialog(app, "効果がありませんでした!");
                                                }
                                                else {
                                                    this.dialog(app, "No effect!");
                                                }
                                            }
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません!");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect == KEY_DIR_24) {
                                        app.scr_hensu[0x447] = 0;
                                        app.scr_hensu[0x446] = 200;
                                        app.scr_hensu[0x446] *= cel_move_cnt;
                                        this.snd_req_sub(app, KEY_DIR_18, 1);
                                        sndDone = 1;
                                        app.scr_hensu[3] = KEY_DIR_23;
                                        app.scr_hensu[0] = 1;
                                        app.map_rewrite_flg = 1;
                                        app.mnuFlg = 0;
                                        app.scr_hensu[7] = 0;
                                        app.sftKeyChg = 0;
                                        app.sftKeyChg2 = 0;
                                        app.not_flip_cnt = 2;
                                        app.encount_off_mode = 0;
                                        this.kill_menu_ret_all(app);
                                        shared_data.key_spr_not_draw = 0;
                                        this.analytics_send_idx(app, 0x48, 1L);
                                    }
                                    else if (((effect >= KEY_DIR_17) && (effect < KEY_DIR_24)) || (effect == 0x47) || (effect == 0x4a) || (effect == 0x4b)) {
                                        if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) > 0) {
                                            maxVal = 0x270f;
                                            if (effect == KEY_DIR_17) {
                                                maxVal = 0x1869f;
                                            }
                                            else if (effect == KEY_DIR_18) {
                                                maxVal = 0x270f;
                                            }
                                            maxedCnt = 0;
                                            if ((effect == 0x4a) || (effect == 0x4b)) {
                                                int[] gain = new int[6];
                                                bool[] pick = new bool[4];
                                                int total = 0;
                                                int canUse = 0;
                                                if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0) {
                                                    addVal = KEY_DIR_ANA_ALL;
                                                }
                                                else {
                                                    addVal = 100;
                                                }
                                                for (useLoop = 0; useLoop < useCount; useLoop++) {
                                                    applied = 0;
                                                    if (effect == 0x4a) {
                                                        canUse = 0;
                                                        int freeCnt = 0;
                                                        // Effect 0x4a picks up to two of stats 2 to 5 that
                                                        // are below the cap. srnd % 4 is retried, through
                                                        // idx--, until it hits an unpicked stat under the
                                                        // cap. The retry always ends, because canUse
                                                        // guarantees that at least freeCnt such stats exist.
                                                        // Example: with only INT below the cap, freeCnt is 1
                                                        // and the loop spins until pickIdx is 2.
                                                        for (idx = 0; idx < 4; idx++) {
                                                            if (this.get_stat(app, chr, 2 + idx, 2) < maxVal) {
                                                                canUse = 1;
                                                                freeCnt++;
                                                            }
                                                            else if (this.get_stat(app, chr, 2 + idx, 2) >= maxVal) {
                                                                maxedCnt++;
                                                            }
                                                            pick[idx] = false;
                                                        }
                                                        if (canUse != 0) {
                                                            if (freeCnt > 2) {
                                                                freeCnt = 2;
                                                            }
                                                            for (idx = 0; idx < freeCnt; idx++) {
                                                                int pickIdx = this.srnd(app) % 4;
                                                                if ((this.get_stat(app, chr, 2 + pickIdx, 2) < maxVal) && !pick[pickIdx]) {
                                                                    pick[pickIdx] = true;
                                                                }
                                                                else {
                                                                    idx--;
                                                                }
                                                            }
                                                            for (idx = 0; idx < 4; idx++) {
                                                                if (pick[idx]) {
                                                                    curVal = this.get_stat(app, chr, 2 + idx, 2);
                                                                    if (curVal < maxVal) {
                                                                        this.stat_add_set(app, chr, 2 + idx, addVal, 1);
                                                                        applied++;
                                                                        gain[2 + idx] += addVal;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else {
                                                        // Effect 0x4b adds 1000 or 2000, chosen by column 1.
                                                        // With KEY_DIR_ANA_ALL percent chance it tries stat
                                                        // 0. Otherwise it tries stat 1 and falls back to
                                                        // stat 0 if stat 1 is capped. Stat 1 gets only a
                                                        // fifth of the amount. Example: 1000 adds 1000 to
                                                        // stat 0, or 200 to stat 1.
                                                        if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0) {
                                                            addVal = 1000;
                                                        }
                                                        else {
                                                            addVal = 2000;
                                                        }
                                                        canUse = 0;
                                                        pick[0] = pick[1] = false;
                                                        if ((this.srnd(app) % 100) < KEY_DIR_ANA_ALL) {
                                                            if (this.get_stat(app, chr, 0, 2) < 0x1869f) {
                                                                canUse = 1;
                                                                pick[0] = true;
                                                            }
                                                            else if (this.get_stat(app, chr, 0, 2) >= 0x1869f) {
                                                                maxedCnt++;
                                                            }
                                                        }
                                                        if (!pick[0]) {
                                                            if (this.get_stat(app, chr, 1, 2) < 0x270f) {
                                                                canUse = 1;
                                                                pick[1] = true;
                                                            }
                                                            else if (this.get_stat(app, chr, 1, 2) >= 0x270f) {
                                                                if (this.get_stat(app, chr, 0, 2) < 0x1869f) {
                                                                    canUse = 1;
                                                                    pick[0] = true;
                                                                }
                                                                else if (this.get_stat(app, chr, 0, 2) >= 0x1869f) {
                                                                    maxedCnt++;
                                                                }
                                                            }
                                                        }
                                                        if (canUse != 0) {
                                                            if ((this.get_stat(app, chr, 0, 2) < 0x1869f) && pick[0]) {
                                                                this.stat_add_set(app, chr, 0, addVal, 1);
                                                                applied++;
                                                                gain[0] += addVal;
                                                            }
                                                            if ((this.get_stat(app, chr, 1, 2) < 0x270f) && pick[1]) {
                                                                this.stat_add_set(app, chr, 1, addVal / 5, 1);
                                                                applied++;
                                                                gain[1] += addVal / 5;
                                                            }
                                                            if (chr == 1) {
                                                                this.otomon_hp_mp_max_reset(app);
                                                            }
                                                        }
                                                    }
                                                    if (applied != 0) {
                                                        useDone++;
                                                        total += addVal;
                                                    }
                                                    else if (useCount > 1) {
                                                        break;
                                                    }
                                                }
                                                app.dialogFlg = 2;
                                                if (useDone == 0) {
                                                    ok = 0;
                                                    if (japan) {
                                                        // maxedCnt counts capped stats over all checks. For
                                                        // 0x4a, a count below 4 means at least one stat
                                                        // still had room, so the plain already-at-max
                                                        // message shows. Otherwise diaSubStr carries the
                                                        // cannot-use line under a message saying every base
                                                        // value is capped. 0x4b uses the same scheme with 2.
                                                        if (((effect == 0x4a) && (maxedCnt < 4)) || ((effect == 0x4b) && (maxedCnt < 2))) {
                                                            this.dialog(app, "すでに最大値なので使用できません！");
                                                        }
                                                        else {
                                                            app.diaSubStr = "使用できません！";
                                                            if (effect == 0x4a) {
                                                                this.dialog(app, "全パラメータの基本値が最大値なので");
                                                            }
                                                            else {
                                                                this.dialog(app, "ＨＰ、ＭＰの基本値が最大値なので");
                                                            }
                                                        }
                                                    }
                                                    else if (((effect == 0x4a) && (maxedCnt < 4)) || ((effect == 0x4b) && (maxedCnt < 2))) {
                                                        this.dialog(app, "Already at max!");
                                                    }
                                                    else {
                                                        app.diaSubStr = "Cannot use!";
                                                        if (effect == 0x4a) {
                                                            this.dialog(app, "All base parameters are at max.");
                                                        }
                                                        else {
                                                            this.dialog(app, "HP & MP parameters are at max.");
                                                        }
                                                    }
                                                }
                                                else {
                                                    string extra = string.Empty;
                                                    this.snd_req_sub(app, KEY_DIR_18, 1);
                                                    sndDone = 1;
                                                    app.cptDrw |= 2;
                                                    msg = string.Empty;
                                                    // For 0x4a, the first two stats that gained go into
                                                    // msg and any further ones go into extra, which is
                                                    // shown through diaSubStr. The closing words go on
                                                    // msg when at most two stats gained and on extra
                                                    // when more did. Example: gains on STR, INT and SPD
                                                    // give msg listing STR and INT, and extra reading
                                                    // SPD plus the amount and the closing words.
                                                    if (effect == 0x4a) {
                                                        string[] jpNames = new string[] { "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
                                                        string[] enNames = new string[] { "STR", "VIT", "INT", "SPD" };
                                                        int shown = 0;
                                                        for (idx = 0; idx < 4; idx++) {
                                                            if (gain[2 + idx] != 0) {
                                                                if (shown < 2) {
                                                                    if (japan) {
                                                                        if (msg != string.Empty) {
                                                                            msg = msg + "、";
                                                                        }
                                                                        msg = string.Concat(new object[] { msg, jpNames[idx], "が", gain[2 + idx] });
                                                                    }
                                                                    else {
                                                                        if (msg != string.Empty) {
                                                                            msg = msg + " & ";
                                                                        }
                                                                        msg = string.Concat(new object[] { msg, enNames[idx], " ", gain[2 + idx] });
                                                                    }
                                                                }
                                                                else if (japan) {
                                                                    if (extra != string.Empty) {
                                                                        extra = extra + "、";
                                                                    }
                                                                    extra = string.Concat(new object[] { extra, jpNames[idx], "が", gain[2 + idx] });
                                                                }
                                                                else {
                                                                    if (extra != string.Empty) {
                                                                        extra = extra + " & ";
                                                                    }
                                                                    extra = string.Concat(new object[] { extra, enNames[idx], " ", gain[2 + idx] });
                                                                }
                                                                shown++;
                                                            }
                                                        }
                                                        if (japan) {
                                                            if (shown < 3) {
                                                                msg = msg + "増加しました。";
                                                            }
                                                            else {
                                                                extra = extra + "増加しました。";
                                                            }
                                                        }
                                                        else if (shown < 3) {
                                                            msg = msg + "increased!";
                                                        }
                                                        else {
                                                            extra = extra + "increased!";
                                                        }
                                                    }
                                                    else {
                                                        string[] jpHpMp = new string[] { "最大ＨＰ", "最大ＭＰ" };
                                                        string[] enHpMp = new string[] { "Max HP", "Max MP" };
                                                        for (idx = 0; idx < 2; idx++) {
                                                            if (gain[idx] != 0) {
                                                                if (japan) {
                                                                    if (msg != string.Empty) {
                                                                        msg = msg + "、";
                                                                    }
                                                                    msg = string.Concat(new object[] { msg, jpHpMp[idx], "が", gain[idx] });
                                                                }
                                                                else {
                                                                    if (msg != string.Empty) {
                                                                        msg = msg + " & ";
                                                                    }
                                                                    msg = string.Concat(new object[] { msg, enHpMp[idx], " ", gain[idx] });
                                                                }
                                                            }
                                                        }
                                                        if (japan) {
                                                            msg = msg + "増加しました。";
                                                        }
                                                        else {
                                                            msg = msg + "increased!";
                                                        }
                                                    }
                                                    app.diaSubStr = extra;
                                                    // The used-up notice is checked against the count
                                                    // left after useDone uses. It goes into
                                                    // dia_sub_str[0] when extra already holds text, and
                                                    // into diaSubStr otherwise, so it never overwrites
                                                    // the extra stat line.
                                                    if ((this.get_have_item_num(app, app.use_item_num, 0) - useDone) <= 0) {
                                                        if (japan) {
                                                            if (extra != string.Empty) {
                                                                app.dia_sub_str[0] = string.Format("{0}を使い切りました。", item_nam_tbl[app.use_item_num]);
                                                            }
                                                            else {
                                                                app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[app.use_item_num]);
                                                            }
                                                        }
                                                        else if (extra != string.Empty) {
                                                            app.dia_sub_str[0] = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
                                                        }
                                                        else {
                                                            app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
                                                        }
                                                    }
                                                    this.dialog(app, msg);
                                                }
                                            }
                                            else if ((effect == KEY_DIR_23) || (effect == 0x47)) {
                                                int total = 0;
                                                int canUse = 0;
                                                if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0) {
                                                    addVal = 5;
                                                }
                                                else {
                                                    addVal = 10;
                                                }
                                                for (useLoop = 0; useLoop < useCount; useLoop++) {
                                                    applied = 0;
                                                    // Effect KEY_DIR_23 adds 5, or 10 when column 1 is
                                                    // set, to each of stats 2 to 5 still below the cap.
                                                    // Effect 0x47 adds 10, or KEY_DIR_6, to stats 0 and
                                                    // 1. total adds one addVal per successful use, and
                                                    // the message shows that sum. Example: three uses of
                                                    // 5 each show 15.
                                                    if (effect == KEY_DIR_23) {
                                                        canUse = 0;
                                                        for (idx = 0; idx < 4; idx++) {
                                                            if (this.get_stat(app, chr, 2 + idx, 2) < maxVal) {
                                                                canUse = 1;
                                                            }
                                                            else if (this.get_stat(app, chr, 2 + idx, 2) >= maxVal) {
                                                                maxedCnt++;
                                                            }
                                                        }
                                                        if (canUse != 0) {
                                                            for (idx = 0; idx < 4; idx++) {
                                                                curVal = this.get_stat(app, chr, 2 + idx, 2);
                                                                if (curVal < maxVal) {
                                                                    this.stat_add_set(app, chr, 2 + idx, addVal, 1);
                                                                    applied++;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else {
                                                        if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0) {
                                                            addVal = 10;
                                                        }
                                                        else {
                                                            addVal = KEY_DIR_6;
                                                        }
                                                        canUse = 0;
                                                        if (this.get_stat(app, chr, 0, 2) < 0x1869f) {
                                                            canUse = 1;
                                                        }
                                                        else if (this.get_stat(app, chr, 0, 2) >= 0x1869f) {
                                                            maxedCnt++;
                                                        }
                                                        if (this.get_stat(app, chr, 1, 2) < 0x270f) {
                                                            canUse = 1;
                                                        }
                                                        else if (this.get_stat(app, chr, 1, 2) >= 0x270f) {
                                                            maxedCnt++;
                                                        }
                                                        if (canUse != 0) {
                                                            if (this.get_stat(app, chr, 0, 2) < 0x1869f) {
                                                                this.stat_add_set(app, chr, 0, addVal, 1);
                                                                applied++;
                                                            }
                                                            if (this.get_stat(app, chr, 1, 2) < 0x270f) {
                                                                this.stat_add_set(app, chr, 1, addVal, 1);
                                                                applied++;
                                                            }
                                                            if (chr == 1) {
                                                                this.otomon_hp_mp_max_reset(app);
                                                            }
                                                        }
                                                    }
                                                    if (applied != 0) {
                                                        useDone++;
                                                        total += addVal;
                                                    }
                                                    else if (useCount > 1) {
                                                        break;
                                                    }
                                                }
                                                app.dialogFlg = 2;
                                                if (useDone == 0) {
                                                    ok = 0;
                                                    if (japan) {
                                                        if (((effect == KEY_DIR_23) && (maxedCnt < 4)) || ((effect == 0x47) && (maxedCnt < 2))) {
                                                            this.dialog(app, "すでに最大値なので使用できません！");
                                                        }
                                                        else {
                                                            app.diaSubStr = "使用できません！";
                                                            if (effect == KEY_DIR_23) {
                                                                this.dialog(app, "全ステータスの基本値が最大値なので");
                                                            }
                                                            else {
                                                                this.dialog(app, "ＨＰ、ＭＰの基本値が最大値なので");
                                                            }
                                                        }
                                                    }
                                                    else if (((effect == KEY_DIR_23) && (maxedCnt < 4)) || ((effect == 0x47) && (maxedCnt < 2))) {
                                                        this.dialog(app, "Already at max!");
                                                    }
                                                    else {
                                                        app.diaSubStr = "Cannot use!";
                                                        if (effect == KEY_DIR_23) {
                                                            this.dialog(app, "All base parameters are at max.");
                                                        }
                                                        else {
                                                            this.dialog(app, "HP & MP parameters are at max.");
                                                        }
                                                    }
                                                }
                                                else {
                                                    this.snd_req_sub(app, KEY_DIR_18, 1);
                                                    sndDone = 1;
                                                    app.cptDrw |= 2;
                                                    if (japan) {
                                                        if (effect == KEY_DIR_23) {
                                                            msg = string.Format("ＳＴＲ、ＶＩＴ、ＩＮＴ、ＳＰＤが{0}増加しました。", this.get_str_large_num(app, total, 1));
                                                        }
                                                        else {
                                                            msg = string.Format("最大ＨＰ、ＭＰが{0}増加しました。", this.get_str_large_num(app, total, 1));
                                                        }
                                                        if ((this.get_have_item_num(app, app.use_item_num, 0) - useDone) <= 0) {
                                                            app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[app.use_item_num]);
                                                        }
                                                    }
                                                    else {
                                                        if (effect == KEY_DIR_23) {
                                                            msg = string.Format("STR , VIT, INT & SPD increased by {0}!", this.get_str_large_num(app, total, 1));
                                                        }
                                                        else {
                                                            msg = string.Format("Max HP & MP increased by {0}!", this.get_str_large_num(app, total, 1));
                                                        }
                                                        if ((this.get_have_item_num(app, app.use_item_num, 0) - useDone) <= 0) {
                                                            app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
                                                        }
                                                    }
                                                    this.dialog(app, msg);
                                                }
                                            }
                                            else {
                                                string[] jpStatNames = new string[] { "最大ＨＰ", "最大ＭＰ", "ＳＴＲ", "ＶＩＴ", "ＩＮＴ", "ＳＰＤ" };
                                                string[] enStatNames = new string[] { "Max HP", "Max MP", "STR", "VIT", "INT", "SPD" };
                                                int total = 0;
                                                for (useLoop = 0; useLoop < useCount; useLoop++) {
                                                    applied = 0;
                                                    // Any other stat code raises the single stat effect
                                                    // − KEY_DIR_17. With column 1 clear the gain is
                                                    // fixed: 10 for stat 0, 5 for stat 1, 1 for the
                                                    // others. With column 1 set the gain is random: 2 to
                                                    // 6 normally, srnd % 4 + KEY_DIR_SC_UP for stat 0,
                                                    // and 7 to 10 for stat 1. A capped stat sets
                                                    // maxedCnt, and the message then names that stat.
                                                    baseVal = this.get_stat(app, chr, effect - KEY_DIR_17, 0);
                                                    curVal = this.get_stat(app, chr, effect - KEY_DIR_17, 2);
                                                    if (curVal < maxVal) {
                                                        if (item_dat_tbl[app.have_item_list[app.itemIdx]][1] == 0) {
                                                            addVal = 1;
                                                            if (effect == KEY_DIR_17) {
                                                                addVal = 10;
                                                            }
                                                            else if (effect == KEY_DIR_18) {
                                                                addVal = 5;
                                                            }
                                                        }
                                                        else {
                                                            addVal = (short)((this.srnd(app) % 5) + 2);
                                                            if (effect == KEY_DIR_17) {
                                                                addVal = (short)((this.srnd(app) % 4) + KEY_DIR_SC_UP);
                                                            }
                                                            else if (effect == KEY_DIR_18) {
                                                                addVal = (short)((this.srnd(app) % 4) + 7);
                                                            }
                                                        }
                                                        this.stat_add_set(app, chr, effect - KEY_DIR_17, addVal, 1);
                                                        if ((chr == 1) && ((effect == KEY_DIR_17) || (effect == KEY_DIR_18))) {
                                                            this.otomon_hp_mp_max_reset(app);
                                                        }
                                                        app.cptDrw |= 2;
                                                        if (sndPlayed == 0) {
                                                            this.snd_req_sub(app, KEY_DIR_18, 1);
                                                            sndPlayed = 1;
                                                        }
                                                        sndDone = 1;
                                                        applied++;
                                                        total += addVal;
                                                    }
                                                    else {
                                                        ok = 0;
                                                        if (curVal >= maxVal) {
                                                            maxedCnt = 1;
                                                        }
                                                    }
                                                    if (applied != 0) {
                                                        useDone++;
                                                    }
                                                    else if (useCount > 1) {
                                                        break;
                                                    }
                                                }
                                                app.dialogFlg = 2;
                                                if (useDone == 0) {
                                                    if (japan) {
                                                        if (maxedCnt == 0) {
                                                            this.dialog(app, "すでに最大値なので使用できません！");
                                                        }
                                                        else {
                                                            app.diaSubStr = "使用できません！";
                                                            this.dialog(app, string.Format("{0}の基本値が最大値なので", jpStatNames[effect - KEY_DIR_17]));
                                                        }
                                                    }
                                                    else if (maxedCnt == 0) {
                                                        this.dialog(app, "Already at max!");
                                                    }
                                                    else {
                                                        app.diaSubStr = "Cannot use!";
                                                        this.dialog(app, string.Format("The {0} base parameter is at max.", enStatNames[effect - KEY_DIR_17]));
                                                    }
                                                }
                                                else {
                                                    if (japan) {
                                                        msg = string.Format("{0}が{1}増加しました。", jpStatNames[effect - KEY_DIR_17], this.get_str_large_num(app, total, 1));
                                                        if ((this.get_have_item_num(app, app.use_item_num, 0) - useDone) <= 0) {
                                                            app.diaSubStr = string.Format("{0}を使い切りました。", item_nam_tbl[app.use_item_num]);
                                                        }
                                                    }
                                                    else {
                                                        msg = string.Format("{0} increased by {1}!", enStatNames[effect - KEY_DIR_17], this.get_str_large_num(app, total, 1));
                                                        if ((this.get_have_item_num(app, app.use_item_num, 0) - useDone) <= 0) {
                                                            app.diaSubStr = string.Format("{0} used up.", e_item_nam_tbl[app.use_item_num]);
                                                        }
                                                    }
                                                    this.dialog(app, msg);
                                                }
                                            }
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect == KEY_DIR_26) {
                                        // Effect KEY_DIR_26 writes KEY_DIR_19 to scr_hensu[3],
                                        // sets scr_hensu[0] to 1 and closes the menu. The item
                                        // counts as used only when the map_escape_tbl row for map
                                        // scr_hensu[260] is non-negative and scr_hensu[0x108] is
                                        // still 0. If the row is negative, a 0x108 of 0 is first
                                        // raised to 2, and ok is cleared either way.
                                        app.scr_hensu[3] = KEY_DIR_19;
                                        app.scr_hensu[0] = 1;
                                        app.map_rewrite_flg = 1;
                                        app.mnuFlg = 0;
                                        app.scr_hensu[7] = 0;
                                        app.sftKeyChg = 0;
                                        app.sftKeyChg2 = 0;
                                        app.not_flip_cnt = 2;
                                        if (map_escape_tbl[app.scr_hensu[260]][0] < 0) {
                                            if (app.scr_hensu[0x108] == 0) {
                                                app.scr_hensu[0x108] = 2;
                                            }
                                            ok = 0;
                                        }
                                        app.item_use_mode = 0;
                                        if (app.scr_hensu[0x108] == 0) {
                                            app.ply_atr_now_eve = -1;
                                            app.bk_talk_id = -1;
                                        }
                                        else {
                                            ok = 0;
                                        }
                                        this.kill_menu_ret_all(app);
                                        shared_data.key_spr_not_draw = 0;
                                    }
                                    else if ((effect >= 0x42) && (effect <= 0x45)) {
                                        // Effects 0x42 to 0x45 add item_skill_gage_add_tbl[effect
                                        // − 0x42] to scr_hensu[0x320 + chr], capped at
                                        // scr_hensu[0x318 + chr], for both members of the chosen
                                        // row. Character id 6 is skipped. As in the other
                                        // branches, the row's character must have a sint_get2
                                        // value above zero.
                                        if (this.sint_get2(app, app.scr_hensu, 0x18a + chr, 0x45b + chr) > 0) {
                                            for (useLoop = 0; useLoop < useCount; useLoop++) {
                                                applied = 0;
                                                for (pair = 0; pair < 2; pair++) {
                                                    chr = app.scr_hensu[0x41a + app.selUse + (pair * 3)];
                                                    if ((chr < 0) || (chr == 6)) {
                                                        continue;
                                                    }
                                                    maxVal = app.scr_hensu[0x318 + chr];
                                                    if (app.scr_hensu[0x320 + chr] < maxVal) {
                                                        addVal = item_skill_gage_add_tbl[effect - 0x42];
                                                        app.scr_hensu[0x320 + chr] += addVal;
                                                        if (app.scr_hensu[0x320 + chr] > maxVal) {
                                                            app.scr_hensu[0x320 + chr] = (short) maxVal;
                                                        }
                                                        app.cptDrw |= 2;
                                                        if (sndPlayed == 0) {
                                                            this.snd_req_sub(app, KEY_DIR_4, 1);
                                                            sndPlayed = 1;
                                                        }
                                                        sndDone = 1;
                                                        applied++;
                                                    }
                                                    else {
                                                        ok = 0;
                                                    }
                                                }
                                                if (applied != 0) {
                                                    useDone++;
                                                }
                                                else if (useCount > 1) {
                                                    break;
                                                }
                                            }
                                            if (useDone == 0) {
                                                app.dialogFlg = 2;
                                                if (japan) {
                                                    this.dialog(app, "すでに最大値なので使用できません！");
                                                }
                                                else {
                                                    this.dialog(app, "Already at max!");
                                                }
                                            }
                                        }
                                        else {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use!");
                                            }
                                        }
                                    }
                                    else if (effect == KEY_DIR_27) {
                                        int opened = 0;
                                        // Effect KEY_DIR_27 counts chests on map scr_hensu[260].
                                        // It counts entries among the first KEY_DIR_18 of
                                        // tbox_map_idx_tbl that name this map and whose bit is set
                                        // in tbx_bit_data_get(scr_hensu[0x12b]). The result code
                                        // is stored in scr_hensu[0x445]: 10 when the map has none,
                                        // KEY_DIR_16 with the count in code_put_work[0] when some
                                        // remain, and KEY_DIR_6 when all are opened. Example: 5
                                        // chests with 3 opened leaves 2.
                                        int boxMax = this.map_item_max_get(app, app.scr_hensu[260]);
                                        if (boxMax == 0) {
                                            app.scr_hensu[0x445] = 10;
                                        }
                                        else {
                                            int boxBits = this.tbx_bit_data_get(app, app.scr_hensu[0x12b]);
                                            for (idx = 0; idx < KEY_DIR_18; idx++) {
                                                if ((app.tbox_map_idx_tbl[idx] == app.scr_hensu[260]) && ((boxBits & (1 << idx)) != 0)) {
                                                    opened++;
                                                }
                                            }
                                            if ((boxMax - opened) > 0) {
                                                app.code_put_work[0] = boxMax - opened;
                                                app.scr_hensu[0x445] = KEY_DIR_16;
                                            }
                                            else {
                                                app.scr_hensu[0x445] = KEY_DIR_6;
                                            }
                                        }
                                        app.dialogFlg = 2;
                                        int boxResult = 0;
                                        if (app.scr_hensu[0x445] == KEY_DIR_26) {
                                            ok = 0;
                                            if (japan) {
                                                this.dialog(app, "ここでは使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use here!");
                                            }
                                        }
                                        else {
                                            // The result code is turned into a message choice:
                                            // KEY_DIR_6 gives 3, meaning all opened; KEY_DIR_16
                                            // gives 4, meaning some remain; any other code gives
                                            // 0, the no-chests message. ok is cleared only on the
                                            // can't-use-here path, so a successful lookup consumes
                                            // the item and sends analytics event 0x4a.
                                            if (app.scr_hensu[0x445] == KEY_DIR_6) {
                                                boxResult = 3;
                                            }
                                            else if (app.scr_hensu[0x445] == KEY_DIR_16) {
                                                boxResult = 4;
                                            }
                                            if (japan) {
                                                if (boxResult == 0) {
                                                    this.dialog(app, "ここには､宝箱はありません･･");
                                                }
                                                else if (boxResult == 3) {
                                                    this.dialog(app, "ここの宝箱は全て収集済みです！");
                                                }
                                                else if (boxResult == 4) {
                                                    this.dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
                                                }
                                            }
                                            else if (boxResult == 0) {
                                                this.dialog(app, "There are no treasure chests in the area...");
                                            }
                                            else if (boxResult == 3) {
                                                this.dialog(app, "All treasure chests in the area have been opened!");
                                            }
                                            else if (boxResult == 4) {
                                                this.dialog(app, string.Format("There are {0} unopened treasure chests in the area!", app.code_put_work[0]));
                                            }
                                            this.analytics_send_idx(app, 0x4a, 1L);
                                        }
                                    }
                                    else if (effect == 0x46) {
                                        genMode = 1;
                                        if (chr == 0) {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "主人公には使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Cannot use on main character!");
                                            }
                                        }
                                        else if ((app.scr_hensu[KEY_DIR_25 + chr - 1] == 200) && (app.have_item_list[app.itemIdx] == KEY_DIR_ALL)) {
                                            ok = 0;
                                            app.dialogFlg = 2;
                                            if (japan) {
                                                this.dialog(app, "すでに最大値なので使用できません！");
                                            }
                                            else {
                                                this.dialog(app, "Already at max!");
                                            }
                                        }
                                        else {
                                            app.selEqu = 10;
                                            app.selOpt = 0;
                                            app.selOptSta = 0;
                                            app.genFlg = (sbyte) chr;
                                            app.genCnt = 0;
                                            for (idx = 0; idx < pre_item_para_chg_tbl.GetLength(0); idx++) {
                                                if (pre_item_para_chg_tbl[idx, 0] == app.have_item_list[app.itemIdx]) {
                                                    app.selOpt = pre_item_para_chg_tbl[idx, chr];
                                                    app.selOptSta = idx;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else if (effect == 0x3e) {
                                        // Effect 0x3e works like KEY_DIR_24, but uses
                                        // scr_hensu[0x448] and KEY_DIR_28, sends analytics event
                                        // 0x49, and leaves encount_off_mode unchanged.
                                        app.scr_hensu[0x447] = 0;
                                        app.scr_hensu[0x448] = 200;
                                        app.scr_hensu[0x448] *= cel_move_cnt;
                                        this.snd_req_sub(app, KEY_DIR_18, 1);
                                        sndDone = 1;
                                        app.scr_hensu[3] = KEY_DIR_28;
                                        app.scr_hensu[0] = 1;
                                        app.map_rewrite_flg = 1;
                                        app.mnuFlg = 0;
                                        app.scr_hensu[7] = 0;
                                        app.sftKeyChg = 0;
                                        app.sftKeyChg2 = 0;
                                        app.not_flip_cnt = 2;
                                        this.kill_menu_ret_all(app);
                                        shared_data.key_spr_not_draw = 0;
                                        this.analytics_send_idx(app, 0x49, 1L);
                                    }
                                }
                                else {
                                    ok = 0;
                                    app.dialogFlg = 2;
                                    if (japan) {
                                        this.dialog(app, "使用できません！");
                                    }
                                    else {
                                        this.dialog(app, "Cannot use!");
                                    }
                                }
                            }
                            else if (app.selUse != 0) {
                                ok = 0;
                            }
                            // Any confirm that did not play an effect sound gets the plain confirm
                            // sound instead, including refused and no-effect uses.
                            if (sndDone == 0) {
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                            }
                            // The item is consumed if ok survived or anything changed. The type
                            // must have bit KEY_DIR_18 clear, or bit USER_KEY_BUTTON_MAX set;
                            // otherwise the cannot-discard message shows instead. item_chk_cnt
                            // passes the number of successful uses to item_chk, after which
                            // item_reset rebuilds the list.
                            if ((ok != 0) || (applied > 0) || (useDone > 0)) {
                                if (((itemType & KEY_DIR_18) == 0) || ((itemType & USER_KEY_BUTTON_MAX) != 0)) {
                                    if (useDone > 0) {
                                        app.item_chk_cnt = useDone;
                                    }
                                    this.item_chk(app, app.have_item_list[app.itemIdx], 0);
                                    this.item_reset(app, 4, 2, 1);
                                    // Buddy items are counted with get_have_item_num mode 1 and
                                    // all others with mode 0. When the last one is gone, the exit
                                    // wait starts only if the menu is still open, no dialog is
                                    // pending and the item is not effect 0x46. This keeps the wait
                                    // from clashing with a message, a closed menu or the 0x46
                                    // animation.
                                    if (((item_dat_tbl[app.use_item_num][0] != KEY_DIR_6) && (this.get_have_item_num(app, app.use_item_num, 0) == 0)) || ((item_dat_tbl[app.use_item_num][0] == KEY_DIR_6) && (this.get_have_item_num(app, app.use_item_num, 1) == 0))) {
                                        if ((genMode == 0) && (app.mnuFlg != 0) && (app.dialogFlg == 0)) {
                                            app.use_item_wait_cnt = KEY_DIR_6;
                                        }
                                        app.sftKeyChg2 = 0;
                                    }
                                }
                                else {
                                    app.dialogFlg = 2;
                                    if (japan) {
                                        this.dialog(app, "捨てられません！");
                                    }
                                    else {
                                        this.dialog(app, "Cannot discard!");
                                    }
                                }
                            }
                            // Any dialog raised by the use sets not_flip_cnt to 1.
                            if (app.dialogFlg != 0) {
                                app.not_flip_cnt = 1;
                            }
                        }
                    }
                    if (!handled) {
                        // Without a confirm, keyMode 2 or 3 switches max-use off or on. With focus
                        // on the max-use toggle (max_use_flg 2), any key except soft key 1 does
                        // nothing here. Everything else cancels: the pending item is cleared and
                        // whichever mode bit is set is dropped, 0x80 or 0x10000000. The second
                        // soft-key set is reset only when leaving the 0x80 mode.
                        if ((keyMode >= 2) || ((app.max_use_flg == 2) && ((app.joyTrg & _KEY_DIR_SOFT1) == 0L))) {
                            if (keyMode == 2) {
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                                app.max_use_mode = 0;
                            }
                            else if (keyMode == 3) {
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                                app.max_use_mode = 1;
                            }
                        }
                        else {
                            this.snd_req_sub(app, KEY_DIR_10, 1);
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.item_use_mode = 0;
                            if ((app.mnuFlg & 0x10000000) == 0) {
                                app.mnuFlg &= -129;
                                app.sftKeyChg2 = 0;
                            }
                            else {
                                app.mnuFlg &= -268435457;
                            }
                            this.efe_all_reset(0, 0);
                            this.sel_ctrl_init(app, 1, app.selGrp, 5);
                            app.sub_cock_draw_cancel_flg = 0;
                        }
                    }
                    if (noRedraw == 0) {
                        app.cptDrw |= 2;
                    }
                }
                else if ((app.max_use_flg == 2) && ((app.joyTrg & 0xc0L) != 0L)) {
                    // With focus on the toggle, keys in mask 0xc0 flip max_use_mode through (x +
                    // 1) & 1: 0 becomes 1 and 1 becomes 0.
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    app.max_use_mode = (sbyte) ((app.max_use_mode + 1) & 1);
                }
                else {
                    // The row cursor moves only while focus is on the list. If joyTrg bit 1 or 8
                    // is pressed and the row stays the same, focus swaps between list and toggle
                    // through ~flg & 3: 1 becomes 2 and 2 becomes 1.
                    idx = app.selUse;
                    if (app.max_use_flg != 2) {
                        app.selUse = this.sel_ctrl(app);
                    }
                    if (((idx == app.selUse) && (app.max_use_flg >= 1)) && ((app.joyTrg & 9L) != 0L)) {
                        this.snd_req_sub(app, KEY_DIR_9, 1);
                        app.max_use_flg = (sbyte) (~app.max_use_flg & 3);
                    }
                }
            }
        }
        else if ((app.mnuFlg & 0x2000) != 0) {
            if (app.use_item_wait_cnt != 0) {
                if (app.use_item_wait_cnt > KEY_DIR_1) {
                    app.use_item_wait_cnt--;
                }
                if ((app.use_item_wait_cnt <= KEY_DIR_1) && ((app.joyTrg & 0x8500L) != 0L)) {
                    if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                        this.snd_req_sub(app, KEY_DIR_10, 1);
                    }
                    else {
                        this.snd_req_sub(app, KEY_DIR_10, 1);
                    }
                    app.use_item_wait_cnt = 0;
                    app.use_item_chr = -1;
                    app.use_item_num = -1;
                    app.item_use_mode = 0;
                    app.mnuFlg &= -8193;
                    this.efe_all_reset(0, 0);
                    this.sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
                    if (app.selMnu != KEY_DIR_3) {
                        app.show_chr_sel = 1;
                        app.sub_cock_draw_cancel_flg = 0;
                    }
                }
            }
            else {
                keyMode = 0;
                // A touch on a target row selects and confirms it at once. The cursor is
                // re-initialised over player_max rows only in item_use_mode 5.
                if (((app.joyTrg & 0x500L) == 0L) && ((app.joyTrg & 0xfc000L) != 0L)) {
                    idx = this.get_sc_key_idx(app.joyTrg & 0xfc000L);
                    if (app.selUse != idx) {
                        app.selUse = idx;
                        if (app.item_use_mode == 5) {
                            this.sel_ctrl_sub_init(app, 1, app.selUse, app.player_max, 1, 1);
                            keyMode = 1;
                        }
                        else {
                            keyMode = 1;
                        }
                    }
                    else {
                        keyMode = 1;
                    }
                }
                if (((app.joyTrg & 0x500L) != 0L) || (keyMode != 0)) {
                    if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (keyMode != 0)) {
                        if ((app.item_use_mode == 5) || ((app.selUse != 0) && (app.item_use_mode == 6))) {
                            int spCost = 0;
                            int skillNo;
                            int skillType;
                            int effect1;
                            int effect2;
                            int healVal;
                            int startIdx;
                            int endIdx;
                            int count;
                            int member;
                            // The cost is paid from scr_hensu[0x19a + caster], where caster is the
                            // member at scr_hensu[0x41a + show_chr]. skill_data_tbl supplies the
                            // columns used here: 2 is the type, 8 and 9 are effect codes, 3
                            // chooses single or all, and 0 is passed to ace_shouhi_sp_get to get
                            // the cost.
                            int caster = app.scr_hensu[0x41a + app.show_chr];
                            app.joy_wait = 3L;
                            int noWait = 0;
                            skillNo = app.have_item_list[app.itemIdx];
                            skillType = skill_data_tbl[skillNo][2];
                            effect1 = skill_data_tbl[skillNo][8];
                            effect2 = skill_data_tbl[skillNo][9];
                            spCost = this.ace_shouhi_sp_get(app, this.btl_tairetu_idx_get(app, app.use_item_chr), skill_data_tbl[skillNo][0], skillNo);
                            // healVal comes from heel_hp_damage_get. For the casting character it
                            // is given the sum of slots 0x1f2, 0x24a and 0x3c0. For character 6 it
                            // is given otomon_para_get parameter 5 of the buddy in
                            // scr_hensu[0xf9].
                            if (app.use_item_chr != 6) {
                                healVal = this.heel_hp_damage_get(app, app.scr_hensu[0x1f2 + app.use_item_chr] + app.scr_hensu[0x24a + app.use_item_chr] + app.scr_hensu[0x3c0 + app.use_item_chr], skillNo, this.btl_tairetu_idx_get(app, app.use_item_chr));
                            }
                            else {
                                healVal = this.heel_hp_damage_get(app, this.otomon_para_get(app, app.scr_hensu[0xf9], 5), skillNo, this.btl_tairetu_idx_get(app, app.use_item_chr));
                            }
                            // Type 10 skills and effect 0x85 reach either the chosen row (column 3
                            // zero) or rows 0 to player_max − 1. Any other skill loops once, over
                            // row 0. Example: an all-target heal with player_max 3 visits rows 0,
                            // 1 and 2.
                            if ((skillType == 10) || (effect1 == 0x85) || (effect2 == 0x85)) {
                                if (skill_data_tbl[skillNo][3] == 0) {
                                    startIdx = app.selUse;
                                    endIdx = startIdx + 1;
                                }
                                else {
                                    startIdx = 0;
                                    endIdx = app.player_max;
                                }
                            }
                            else {
                                startIdx = 0;
                                endIdx = 1;
                            }
                            count = 0;
                            member = 0;
                            for (idx = startIdx; idx < endIdx; idx++) {
                                member = app.scr_hensu[0x41a + idx];
                                // The cure effect KEY_DIR_5 uses mask 0x3e00, which is wider than
                                // the item's 0x1e00, and keeps only bit 0x4000. Each member cured
                                // counts once.
                                if ((effect1 == KEY_DIR_5) || (effect2 == KEY_DIR_5)) {
                                    if ((app.scr_hensu[0x410 + member] & 0x3e00) != 0) {
                                        app.scr_hensu[0x410 + member] &= 0x4000;
                                        count++;
                                    }
                                }
                                else if (effect1 == 0x85) {
                                    if ((app.scr_hensu[0x410 + member] & 0x4000) == 0) {
                                        app.scr_hensu[0x410 + member] |= 0x4000;
                                        app.scr_hensu[0x405 + member] = 0;
                                        count++;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            this.dialog(app, "浮遊状態が切り替わりました！");
                                        }
                                        else {
                                            this.dialog(app, "Float status changed!");
                                        }
                                    }
                                    else if (this.fly_down_chk(app, this.btl_narabi_idx_get(app, member)) != 0) {
                                        app.scr_hensu[0x410 + member] &= -16385;
                                        app.scr_hensu[0x405 + member] = 0;
                                        count++;
                                        app.dialogFlg = 2;
                                        if (japan) {
                                            this.dialog(app, "浮遊状態が切り替わりました！");
                                        }
                                        else {
                                            this.dialog(app, "Float status changed!");
                                        }
                                    }
                                }
                                else if ((effect1 == 250) || (effect2 == 250)) {
                                    // Effect 250 sets up the same transition as item effect
                                    // KEY_DIR_24, but with encount_off_mode 1. It pays the cost,
                                    // adds skill experience, bumps counter 0x44d, and returns at
                                    // once. That return skips the closing cptDrw update, but
                                    // mnuFlg is already 0 by then.
                                    app.scr_hensu[0x447] = 0;
                                    app.scr_hensu[0x446] = 200;
                                    app.scr_hensu[0x446] *= cel_move_cnt;
                                    this.snd_req_sub(app, KEY_DIR_18, 1);
                                    app.scr_hensu[3] = KEY_DIR_23;
                                    app.scr_hensu[0] = 1;
                                    app.map_rewrite_flg = 1;
                                    app.mnuFlg = 0;
                                    app.scr_hensu[7] = 0;
                                    app.sftKeyChg = 0;
                                    app.sftKeyChg2 = 0;
                                    app.not_flip_cnt = 2;
                                    app.encount_off_mode = 1;
                                    app.scr_hensu[0x19a + caster] -= (short)spCost;
                                    this.bskill_exp_add(app, this.btl_tairetu_idx_get(app, app.use_item_chr), skillNo);
                                    this.Update_Counter(app, 0x44d, 1);
                                    this.kill_menu_ret_all(app);
                                    shared_data.key_spr_not_draw = 0;
                                    return;
                                }
                                // Type 10 heals with healVal above zero split the amount between
                                // the two members of row idx (slots idx and idx + 3), as the items
                                // do. When all rows are targeted, only rows below 3 are healed.
                                // The cap is chr_para_get(..., 8), limited to 0x1869f. A member at
                                // zero is skipped.
                                if ((skillType == 10) && (healVal > 0) && ((endIdx == startIdx + 1) || (idx < 3)) && (effect1 != KEY_DIR_5) && (effect2 != KEY_DIR_5)) {
                                    int side;
                                    int target;
                                    int cap;
                                    int[] split = new int[2];
                                    split[0] = split[1] = healVal / 2;
                                    for (side = 0; side < 2; side++) {
                                        target = app.scr_hensu[0x41a + idx + (side * 3)];
                                        if (target != -1) {
                                            if (split[side] > (this.chr_para_get(app, target, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + target, 0x45b + target))) {
                                                if (side == 0) {
                                                    split[1] += split[0] - (this.chr_para_get(app, target, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + target, 0x45b + target));
                                                    split[0] = this.chr_para_get(app, target, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + target, 0x45b + target);
                                                }
                                                else {
                                                    split[0] += split[1] - (this.chr_para_get(app, target, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + target, 0x45b + target));
                                                    split[1] = this.chr_para_get(app, target, 8) - this.sint_get2(app, app.scr_hensu, 0x18a + target, 0x45b + target);
                                                }
                                            }
                                        }
                                        else {
                                            split[0] = split[1] = healVal;
                                        }
                                    }
                                    for (side = 0; side < 2; side++) {
                                        target = app.scr_hensu[0x41a + idx + (side * 3)];
                                        if ((target != -1) && (this.sint_get2(app, app.scr_hensu, 0x18a + target, 0x45b + target) > 0)) {
                                            cap = this.chr_para_get(app, target, 8);
                                            if (cap > 0x1869f) {
                                                cap = 0x1869f;
                                            }
                                            if (this.sint_get2(app, app.scr_hensu, 0x18a + target, 0x45b + target) < cap) {
                                                this.sint_add2(app, app.scr_hensu, 0x18a + target, 0x45b + target, split[side]);
                                                if (this.sint_get2(app, app.scr_hensu, 0x18a + target, 0x45b + target) > cap) {
                                                    this.sint_set2(app, app.scr_hensu, 0x18a + target, 0x45b + target, cap);
                                                }
                                                count++;
                                            }
                                        }
                                    }
                                }
                            }
                            app.cptDrw |= 2;
                            // Nothing changed, so no cost is paid. A cure or float skill with zero
                            // healVal reports that it cannot be used; every other case reports
                            // already-at-max.
                            if (count == 0) {
                                if (((effect1 == 0x85) || (effect1 == KEY_DIR_5)) && (healVal == 0)) {
                                    app.dialogFlg = 2;
                                    if (japan) {
                                        this.dialog(app, "使用できません！");
                                    }
                                    else {
                                        this.dialog(app, "Cannot use!");
                                    }
                                }
                                else {
                                    app.dialogFlg = 2;
                                    if (japan) {
                                        this.dialog(app, "すでに最大値なので使用できません！");
                                    }
                                    else {
                                        this.dialog(app, "Already at max!");
                                    }
                                }
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                            }
                            else {
                                // On success the cost is paid once, however many targets changed.
                                // Skill experience and counter 0x44d go up. If the caster's
                                // remaining value is now below the cost, the exit wait starts,
                                // provided the menu is open and no dialog is pending. Example: 12
                                // with a cost of 8 leaves 4, so the wait starts.
                                this.snd_req_sub(app, KEY_DIR_4, 1);
                                this.Update_Counter(app, 0x44d, 1);
                                app.use_item_wait_cnt = 0;
                                app.scr_hensu[0x19a + caster] -= (short)spCost;
                                this.bskill_exp_add(app, this.btl_tairetu_idx_get(app, app.use_item_chr), skillNo);
                                if ((app.scr_hensu[0x19a + caster] < spCost) && (noWait == 0) && (app.mnuFlg != 0) && (app.dialogFlg == 0)) {
                                    app.use_item_wait_cnt = KEY_DIR_6;
                                }
                            }
                            if (app.dialogFlg != 0) {
                                app.not_flip_cnt = 1;
                            }
                        }
                    }
                    // Soft key 1, or row 0 in mode 6, leaves the skill screen. This runs even on a
                    // frame where a skill was just cast and soft key 1 was also pressed.
                    if (((app.joyTrg & _KEY_DIR_SOFT1) != 0L) || ((app.selUse == 0) && (app.item_use_mode == 6))) {
                        this.snd_req_sub(app, KEY_DIR_10, 1);
                        app.mnuFlg &= -8193;
                        app.item_use_mode = 0;
                        this.efe_all_reset(0, 0);
                        this.sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
                        if (app.selMnu != KEY_DIR_3) {
                            app.show_chr_sel = 1;
                            app.sub_cock_draw_cancel_flg = 0;
                        }
                    }
                    app.cptDrw |= 2;
                }
                else {
                    app.selUse = this.sel_ctrl(app);
                }
            }
        }
        else if ((app.mnuFlg & KEY_DIR_2) != 0) {
            // A sub-menu is open, so the screen is redrawn every frame. Soft key 1 or
            // menu_ret_req_flg goes back, unless menu_ret_cancel_flg is set or the page is
            // sliding. The request flag is cleared as soon as it is acted on.
            app.cptDrw |= 2;
            if ((((app.joyTrg & _KEY_DIR_SOFT1) != 0L) || (menu_ret_req_flg != 0)) && ((menu_ret_cancel_flg == 0) && (app.menu_pos_spd_x == 0))) {
                menu_ret_req_flg = 0;
                // With the USER_KEY_BUTTON_MAX bit set in mnuFlg, going back only drops an inner
                // layer (the clear uses -65, which drops bit 0x40). In phase KEY_DIR_20 battle_flg
                // is also set.
                if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0) {
                    this.snd_req_sub(app, KEY_DIR_10, 1);
                    app.mnuFlg &= -65;
                    if (app.gamPha == KEY_DIR_20) {
                        app.battle_flg = true;
                    }
                }
                else {
                    if (app.gamPha == 10) {
                        app.cptDrw |= 8;
                    }
                    // menu_exec(app, 2) runs the back step. menu_ret_snd_cancel_flg suppresses the
                    // cancel sound once and is then cleared. The delegate_idx test afterwards
                    // decides what happens once the last layer is closed.
                    this.menu_exec(app, 2);
                    if (menu_ret_snd_cancel_flg == 0) {
                        this.snd_req_sub(app, KEY_DIR_10, 1);
                    }
                    else {
                        menu_ret_snd_cancel_flg = 0;
                    }
                    if (delegate_idx == 0) {
                        if (app.gamPha == KEY_DIR_20) {
                            app.mnuFlg = 0;
                            app.map_rewrite_flg = 1;
                            app.scr_hensu[7] = 0;
                            app.joyTrg &= -257L;
                            app.not_flip_cnt = 2;
                            app.btl_jump = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                            if (app.scr_hensu[KEY_DIR_6] < 100) {
                                this.sel_ctrl_sub_init(app, 0, app.selBtlBk, 4, 1, 1);
                            }
                            else {
                                this.sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
                            }
                            app.ply_stat_draw_flg = 1;
                            app.sync_time = 80;
                            app.ply_stat_draw_flg = 2;
                        }
                        else if ((app.kakin_jump_flg != 0) || (app.review_flg != 0)) {
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            app.review_flg = 0;
                            app.kakin_jump_flg = 0;
                            app.map_rewrite_flg = 1;
                            app.mnuFlg = 0;
                            app.cptDrw &= -33;
                            app.scr_hensu[7] = 0;
                            app.joyTrg &= -257L;
                            app.selSys = app.selEqu;
                            app.selGrp = app.selUse;
                            app.selAsk = app.selSubMnu;
                            this.kakin_sel_ctrl_init(app, app.selGrp);
                        }
                        else if (app.scut_save_flg != 0) {
                            app.scut_save_flg = 0;
                            app.menu_act_time = 1;
                            app.not_flip_cnt = 1;
                        }
                        else if (app.scut_kakin_flg != 0) {
                            app.scut_kakin_flg = 0;
                            app.menu_act_time = 1;
                            app.not_flip_cnt = 1;
                        }
                        else {
                            app.mnuFlg &= -17;
                            app.map_rewrite_flg = 1;
                            app.sftKeyChg2 = 0;
                        }
                    }
                }
            }
            else {
                // Without a back request, menu_exec(app, 0) runs the sub-menu's normal frame.
                this.menu_exec(app, 0);
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
            // On the top grid, soft key 1 first closes character selection and restores the tile
            // cursor. A second press starts the 10-frame close. menu_move_time staggers the tiles:
            // indices 0 to 4 get 1 to 5 and indices 9 down to 5 get 1 to 5. Example: tile 2 gets 3
            // and tile 6 gets 3.
            this.snd_req_sub(app, KEY_DIR_10, 1);
            if (app.show_chr_sel != 0) {
                app.show_chr_sel = 0;
                this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                app.sftKeyChg2 = 0;
            }
            else {
                app.menu_act_time = 10;
                for (idx = 0; idx <= 4; idx++) {
                    app.menu_move_time[idx] = 5 - (4 - idx);
                }
                for (idx = 9; idx > 4; idx--) {
                    app.menu_move_time[idx] = 5 - ((idx - 4) - 1);
                }
            }
        }
        else if (((app.joyTrg & _KEY_DIR_SELECT) != 0L) || (((app.joyTrg & 0xc3fffc000L) != 0L) && (app.menu_act_time == 0))) {
            int locked = 0;
            // On the grid, a touch on the _KEY_DIR_20 key selects share (keyMode 2) and a touch on
            // _KEY_DIR_21 selects leader change (keyMode 3). A touch on a tile clears both focus
            // flags and moves selMnu. keyMode stays 0 in that case, so the switch below opens the
            // tile in the same frame.
            if ((app.show_chr_sel == 0) && ((app.joyTrg & _KEY_DIR_SELECT) == 0L)) {
                if ((app.joyTrg & _KEY_DIR_20) != 0L) {
                    keyMode = 2;
                }
                else if ((app.joyTrg & _KEY_DIR_21) != 0L) {
                    keyMode = 3;
                }
                else {
                    idx = this.get_sc_key_idx(app.joyTrg & _KEY_DIR_NUM);
                    twitter_button_flg = 0;
                    app.top_change_menu_flg = 0;
                    if (app.selMnu != idx) {
                        app.selMnu = idx;
                        this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    }
                }
            }
            else if ((app.show_chr_sel != 0) && ((app.joyTrg & _KEY_DIR_SELECT) == 0L)) {
                // With character selection open, a character touch changes show_chr. Outside
                // touch_mode it only plays the cursor sound, because keyMode 1 makes the switch do
                // nothing. Tile keys give index − 6. A new tile closes character selection, and it
                // opens at once only in touch_mode. Tapping the current tile does nothing.
                if ((app.joyTrg & 0xfc000L) != 0L) {
                    idx = this.get_sc_key_idx(app.joyTrg & 0xfc000L);
                    if (app.show_chr != idx) {
                        app.show_chr = (sbyte)idx;
                        if (touch_mode == 0) {
                            this.snd_req_sub(app, KEY_DIR_9, 1);
                            keyMode = 1;
                        }
                    }
                }
                else if ((app.joyTrg & 0x3ff00000L) != 0L) {
                    idx = this.get_sc_key_idx(app.joyTrg & 0x3ff00000L) - 6;
                    if (app.selMnu != idx) {
                        app.selMnu = idx;
                        this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                        app.show_chr_sel = 0;
                        if (touch_mode == 0) {
                            keyMode = 1;
                            this.snd_req_sub(app, KEY_DIR_9, 1);
                        }
                    }
                    else {
                        keyMode = 1;
                    }
                }
            }
            switch (keyMode) {
                case 0:
                case 2:
                case 3: {
                    // Ten init delegates are listed in selMnu order, 0 to 9. selMnu is used to
                    // index the table directly, so it must stay within 0 to 9. keyMode 1 never
                    // reaches here, because the switch has no case for it.
                    Delegate[] delegateArray = new Delegate[] { new Delegate(this.menu_item_init), new Delegate(this.menu_soubi_init), new Delegate(this.menu_memo_init), new Delegate(this.menu_rireki_init), new Delegate(this.menu_custom_init), new Delegate(this.menu_skill_init), new Delegate(this.menu_senryaku_init), new Delegate(this.menu_sys_init), new Delegate(this.menu_farm_init), new Delegate(this.menu_kakin_save_init) };
                    if ((app.show_chr_sel == 0) && (app.menu_act_time == 0)) {
                        // Share runs when keyMode is 2, or when share has focus and select is
                        // pressed with keyMode 0. It plays the confirm sound and calls
                        // twitter_req.
                        if (((twitter_button_flg != 0) && (keyMode == 0)) || (keyMode == 2)) {
                            this.snd_req_sub(app, KEY_DIR_10, 1);
                            this.twitter_req(app, 0);
                        }
                        else if (((app.top_change_menu_flg != 0) && (keyMode == 0)) || (keyMode == 3)) {
                            // Leader change makes scr_hensu[0x422] the next member in party order,
                            // wrapping around. Example: with player_max 3, the member at position
                            // 2 gives 3, which wraps to 0, so scr_hensu[0x10d] is taken.
                            // image_ptn[1] is refreshed to match. With a single member nothing
                            // happens.
                            if (app.player_max > 1) {
                                idx = this.btl_narabi_idx_get(app, app.scr_hensu[0x422]);
                                idx++;
                                if (idx >= app.player_max) {
                                    idx = 0;
                                }
                                app.scr_hensu[0x422] = app.scr_hensu[0x10d + idx];
                                app.image_ptn[1] = this.get_ply_ptn(app, app.scr_hensu[0x422]);
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                            }
                        }
                        else {
                            // Tile 9 is locked while shared_data.crack_flg is set, and any tile is
                            // locked when main_menu_lock_chk returns 0. A locked press plays no
                            // sound and opens nothing.
                            if (((app.selMnu == 9) && (shared_data.crack_flg != 0)) || (this.main_menu_lock_chk(app, app.selMnu) == 0)) {
                                locked = 1;
                            }
                            if (locked == 0) {
                                // Opening a tile sets KEY_DIR_2 in mnuFlg and clears every cursor,
                                // list and item field, so that each sub-menu starts from the same
                                // blank state. For tile 8, tap_key_select records whether it was
                                // opened with the select key rather than a touch. The tile's init
                                // then registers its handlers.
                                this.snd_req_sub(app, KEY_DIR_10, 1);
                                app.cptDrw &= -9;
                                app.mnuFlg |= KEY_DIR_2;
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
                                app.sftKeyChg2 = 0;
                                if (app.gamPha == 10) {
                                    app.cptDrw |= 2;
                                }
                                if (app.selMnu == 8) {
                                    app.tap_key_select = false;
                                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                                        app.tap_key_select = true;
                                    }
                                }
                                delegateArray[app.selMnu](app);
                            }
                        }
                    }
                    else if (app.show_chr_sel != 0) {
                        // With character selection open, confirming opens the current tile and
                        // keeps the chosen show_chr.
                        this.snd_req_sub(app, KEY_DIR_10, 1);
                        app.mnuFlg |= KEY_DIR_2;
                        delegateArray[app.selMnu](app);
                    }
                    break;
                }
            }
        }
        else if ((app.show_chr_sel == 0) && (app.menu_act_time == 0)) {
            // Grid navigation with the extra focus targets. Share focus: up (joyCnt 1) goes to
            // tile 7, down (joyCnt 8) goes to leader change. Leader change focus: up goes to share
            // when sys_save[0x48] is set and to tile 5 otherwise; down goes to tile 0.
            if (twitter_button_flg != 0) {
                if ((app.joyCnt & 1L) != 0L) {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    app.selMnu = 7;
                    this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    twitter_button_flg = 0;
                }
                else if ((app.joyCnt & 8L) != 0L) {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    twitter_button_flg = 0;
                    app.top_change_menu_flg = 1;
                }
            }
            else if (app.top_change_menu_flg != 0) {
                if ((app.joyCnt & 1L) != 0L) {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    if (app.sys_save[0x48] != 0) {
                        twitter_button_flg = 1;
                    }
                    else {
                        app.selMnu = 5;
                        this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    }
                    app.top_change_menu_flg = 0;
                }
                else if ((app.joyCnt & 8L) != 0L) {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    app.selMnu = 0;
                    this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                    app.top_change_menu_flg = 0;
                }
            }
            else {
                // idx keeps the tile the cursor was on before sel_ctrl moved it, and idx / 5 gives
                // its row of the grid. Up from row 0 gives leader change focus. Down from row 1
                // gives share focus when sys_save[0x48] is set and leader change otherwise.
                idx = app.selMnu;
                app.selMnu = this.sel_ctrl(app);
                if ((((idx / 5) == 0) && ((app.joyCnt & 1L) != 0L)) || (((app.sys_save[0x48] == 0) && ((idx / 5) == 1)) && ((app.joyCnt & 8L) != 0L))) {
                    app.top_change_menu_flg = 1;
                }
                if (((app.sys_save[0x48] != 0) && ((idx / 5) == 1)) && ((app.joyCnt & 8L) != 0L)) {
                    twitter_button_flg = 1;
                }
            }
        }
        else if ((app.show_chr_sel != 0) && ((app.joyCnt & 0xc0L) != 0L)) {
            // While character selection is open, keys in mask 0xc0 move the character cursor.
            app.show_chr = (sbyte)this.sel_ctrl(app);
        }
        // In phase 10 with mnuFlg exactly KEY_DIR_18, bit 1 is also requested. After that, every
        // set mnuFlg bit is ORed into cptDrw.
        if ((app.gamPha == 10) && (app.mnuFlg == KEY_DIR_18)) {
            app.cptDrw |= 1;
        }
        app.cptDrw |= app.mnuFlg;
    }

    /// <summary>
    /// Records menu: five quests a page. Pages turn by flick or the page keys; a reached stage
    /// is claimed by tapping its row or by the select key on the focused row, which gives the
    /// stage's reward from trophy_housyuu_tbl and counts the stage in scr_hensu[4243 + quest].
    /// </summary>
    void menu_rireki_init(GameLib app) {
        // Starts the records menu on page 0, row 0, with soft-key set 3. menu_flick_init is called
        // before add_menu hands over the ctrl, draw and return handlers. sub_cock_draw_cancel_flg
        // is set to 1, matching the item screens, which set it back to 0 on exit.
        app.sftKeyChg = 3;
        app.selGrp = 0;
        app.selOpt = 0;
        this.menu_flick_init(app);
        app.sub_cock_draw_cancel_flg = 1;
        this.add_menu(this.menu_rireki_ctrl, this.menu_rireki_draw, this.menu_rireki_ret);
    }

    void menu_rireki_ctrl(GameLib app) {
        int p;
        int sel = -1;
        // Both quest-name tables are the list itself: each entry is one quest, and five quests
        // make a page. Example: 12 quests give (12 + 4) / 5 = 3 pages, and the last page shows two
        // rows.
        int max = japan ? rireki_str_tbl.Length : e_rireki_str_tbl.Length;
        int page_max = (max + 4) / 5;
        // Input is read only while no slide is running and no effect is queued (req_efe_idx 0).
        // This stops a page turn or a claim from starting mid-animation. The claim and flick steps
        // below still run every frame.
        if ((app.menu_pos_spd_x == 0) && (req_efe_idx == 0)) {
            // menu_flick_chk result 2 jumps to page 0 and result 3 jumps to the last page, each
            // through menu_flick_set.
            p = this.menu_flick_chk(app, app.selGrp, page_max - 1);
            if (p == 2) {
                this.menu_flick_set(app, 0, app.selGrp, 1, 1);
            }
            else if (p == 3) {
                this.menu_flick_set(app, page_max - 1, app.selGrp, 1, 1);
            }
            else if (((app.joyCnt & 128L) != 0L) || ((app.joyTrg & _KEY_DIR_SC_UP) != 0L)) {
                this.snd_req_sub(app, KEY_DIR_9, 1);
                if (app.selGrp > 0) {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = 1;
                }
                else {
                    this.menu_flick_set(app, page_max - 1, app.selGrp, 1, 1);
                }
            }
            else if (((app.joyCnt & 64L) != 0L) || ((app.joyTrg & _KEY_DIR_SC_DN) != 0L)) {
                this.snd_req_sub(app, KEY_DIR_9, 1);
                if (app.selGrp < page_max - 1) {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = -1;
                }
                else {
                    this.menu_flick_set(app, 0, app.selGrp, 1, 1);
                }
            }
            else if ((app.joyCnt & 1L) != 0L) {
                // Rows wrap within the five on a page: (selOpt + 4) % 5 takes row 0 to row 4, and
                // (selOpt + 1) % 5 takes row 4 to row 0. Rows past the end of the list can be
                // focused, but the claim check ignores them.
                this.snd_req_sub(app, KEY_DIR_9, 1);
                app.selOpt = (app.selOpt + 4) % 5;
            }
            else if ((app.joyCnt & 8L) != 0L) {
                this.snd_req_sub(app, KEY_DIR_9, 1);
                app.selOpt = (app.selOpt + 1) % 5;
            }
            else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                sel = app.selOpt;
            }
            else {
                // Row touch keys are the bits 1L << (KEY_DIR_2 + p) for rows 0 to 4. A touch both
                // moves the focus and claims that row.
                for (p = 0; p < 5; p++) {
                    if ((app.joyTrg & (1L << (KEY_DIR_2 + p))) != 0L) {
                        sel = app.selOpt = p;
                        break;
                    }
                }
            }
        }
        if (sel >= 0) {
            // scr_hensu[4243 + quest] counts the stages already claimed, and each press claims one
            // stage if quest_clear_dankai_get reports more reached. The reward index steps three
            // entries per quest. Example: quest 7 with one stage claimed pays
            // trophy_housyuu_tbl[22] and raises the count to 2.
            int idx = app.selGrp * 5 + sel;
            if ((idx < max) && (app.scr_hensu[4243 + idx] < this.quest_clear_dankai_get(app, idx, this.rireki_hen_dat_get(app, idx)))) {
                this.snd_req_sub(app, KEY_DIR_10, 1);
                app.item_chk_cnt = 1;
                this.item_chk(app, trophy_housyuu_tbl[idx * 3 + app.scr_hensu[4243 + idx]], 1);
                app.scr_hensu[4243 + idx]++;
            }
        }
        // menu_flick_ctrl moves selGrp as a slide proceeds. A pending menu_flick_jump_idx replaces
        // the page outright and is then reset to -1, so the jump happens only once.
        if (this.menu_flick_ctrl(app, ref app.selGrp, 1) != 0) {
            if (app.menu_flick_jump_idx >= 0) {
                app.selGrp = app.menu_flick_jump_idx;
                app.menu_flick_jump_idx = -1;
            }
        }
    }
}
