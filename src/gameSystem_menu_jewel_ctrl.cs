public partial class gameSystem
{
    /// <summary>
    /// Equals the offset subtracted from the screen-key index when a member key is pressed below,
    /// so key index 27 selects party slot 0.
    /// </summary>
    public const int KEY_DIR_13 = 27;
    /// <summary>
    /// Same value as the bit tested in joyTrg for the jewel-list, rotate and answer-0 actions in
    /// this method, where it appears as a literal.
    /// </summary>
    public const long _KEY_DIR_0 = 16384L;
    /// <summary>
    /// Same value as the bit tested in joyTrg for removing a picked-up jewel and for answer 1 of
    /// the remove-all prompt.
    /// </summary>
    public const long _KEY_DIR_1 = 32768L;
    /// <summary>
    /// Same value as the joy bit that makes both lists scroll by analog input rather than by cursor
    /// keys.
    /// </summary>
    public const long _KEY_DIR_ANA_ALL3 = 4503599627370496L;
    /// <summary>
    /// Handles one frame of input for the jewel menu of the shown party member. The mode is chosen
    /// by selSubMnu: 0 is the three-option top menu, 2 is the remove-all prompt, and any other
    /// value is editing. In editing, selEqu picks the sub-mode: 0 is the list of unset jewels, 1
    /// places a new jewel, 2 moves a jewel that is already set, and 3 browses the set-jewel list.
    /// After that, a shared tail handles switching party member.
    /// </summary>
    private void menu_jewel_ctrl(GameLib app)
    {
        int num;
        int num2;
        int num3;
        int sel_row;
        int chr_id;
        // key_act holds a per-frame action code whose meaning differs from block to block. It is
        // reset again before the member-switch tail.
        int key_act = 0;
        // num7 also changes meaning: first a count returned by chk_jewel_set, later a sub-button
        // action (selCurPos + 1) or a request to open the unset list.
        int num7 = 0;
        // chr_id is the character id of the shown slot. It is looked up in scr_hensu at 269 + slot
        // and also indexes jewel_equ_idx_tbl for the saved jewel slots.
        chr_id = app.scr_hensu[269 + app.show_chr];
        if (app.selSubMnu == 0)
        {
            key_act = 0;
            // A screen-key press is taken only when no key in mask 1225 is held. get_sc_key_idx
            // turns the pressed bit into the option index that selSubPos uses.
            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L)
            {
                num = get_sc_key_idx(app.joyTrg & 114688L);
                // Touching a different option moves the cursor there. In touch mode that touch
                // also acts at once. Touching the option already selected always acts.
                if (app.selSubPos != num)
                {
                    app.selSubPos = (short)num;
                    if (this.touch_mode == 0)
                    {
                        snd_req_sub(app, 23, 1);
                    }
                    else
                    {
                        key_act = 1;
                    }
                }
                else
                {
                    key_act = 1;
                }
            }
            // The options are activated by bit 1024 of joyTrg (the confirm press) or by a
            // screen-key action. Option 1 browses the set jewels, 0 opens the unset list and 2
            // asks before removing all.
            if ((app.joyTrg & 1024L) != 0L || key_act != 0)
            {
                snd_req_sub(app, 24, 1);
                if (app.selSubPos == 1)
                {
                    // mnuMax is the number of entries in shop_item_list, the set-jewel list of
                    // this member. With none set, an error dialog is shown instead.
                    if (app.mnuMax != 0)
                    {
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.selSubMnu = 1;
                        // Each set-list entry packs the grid cell in bits 0-5 (& 63) and the jewel
                        // number in bits 6-12 (>> 6 & 127). The field at KEY_DIR_SC_DN, masked
                        // with 7, is passed less one as the rotation to jewel_type_area_set.
                        app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
                        app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                        this.jewel_type_area_set(app, app.jewel_sel_no, (short)((app.shop_item_list[app.menu_csr] >> gameSystem.KEY_DIR_SC_DN & 7) - 1));
                        app.sftKeyChg2 = 0;
                        app.genCnt = 0;
                        app.selOpt = 0;
                        app.selSys = 0;
                        // selEqu 3 opens the set-jewel list. The cursor stays on menu_csr from
                        // before, and the window starts at menu_idx_start.
                        app.selEqu = 3;
                        app.genFlg = -1;
                        app.list_camera_cancel = 0;
                        drag_button_init(1, 1, 358, 85, app.mnuMax, 5, 1, app.menu_idx_start);
                        drag_button_idx_chk(1, app.menu_idx_start);
                    }
                    else
                    {
                        app.dialogFlg = 2;
                        if (gameSystem.japan)
                        {
                            dialog(app, "装備しているジュエルがありません！");
                        }
                        else
                        {
                            dialog(app, "No jewels to set in rubix!");
                        }
                    }
                }
                else if (app.selSubPos == 0)
                {
                    // have_item_list_max counts the owned jewels that are not set. Opening that
                    // list starts its cursor and window at 0.
                    if (app.have_item_list_max != 0)
                    {
                        app.itemIdx = 0;
                        app.itemIdxSta = 0;
                        app.selSubMnu = 1;
                        drag_button_init(1, 1, 358, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
                        drag_button_idx_chk(1, app.itemIdxSta);
                    }
                    else if (gameSystem.japan)
                    {
                        dialog(app, "未装備のジュエルを所持していません！");
                    }
                    else
                    {
                        dialog(app, "No unset jewels!");
                    }
                }
                else if (app.selSubPos == 2)
                {
                    if (app.mnuMax != 0)
                    {
                        // selAsk starts at 0, so the prompt defaults to the answer that keeps the
                        // jewels.
                        app.selAsk = 0;
                        app.selSubMnu = 2;
                    }
                    else
                    {
                        app.dialogFlg = 2;
                        if (gameSystem.japan)
                        {
                            dialog(app, "装備しているジュエルがありません！");
                        }
                        else
                        {
                            dialog(app, "No jewels to set in rubix!");
                        }
                    }
                }
            }
            else if ((app.joyCnt & 1L) != 0L)
            {
                snd_req_sub(app, 23, 1);
                app.selSubPos -= unchecked((short)1);
                if (app.selSubPos < 0)
                {
                    app.selSubPos = unchecked((short)2);
                }
            }
            else if ((app.joyCnt & 8L) != 0L)
            {
                snd_req_sub(app, 23, 1);
                app.selSubPos += unchecked((short)1);
                if (app.selSubPos >= 3)
                {
                    app.selSubPos = unchecked((short)0);
                }
            }
        }
        else if (app.selSubMnu == 2)
        {
            // Screen keys answer the prompt directly. A press sets selAsk and acts in the same
            // frame through key_act 1.
            if ((app.joyCnt & 1225L) == 0L)
            {
                key_act = 0;
                if ((app.joyTrg & 16384L) != 0L)
                {
                    app.selAsk = 0;
                    key_act = 1;
                }
                else if ((app.joyTrg & 32768L) != 0L)
                {
                    app.selAsk = 1;
                    key_act = 1;
                }
            }
            if ((app.joyTrg & 1024L) != 0L || key_act == 1)
            {
                snd_req_sub(app, 24, 1);
                app.selSubMnu = 0;
                // Only answer 1 removes every jewel set on this member. jewel_list_reset then
                // rebuilds the lists. Either answer returns to the top menu.
                if (app.selAsk != 0)
                {
                    all_del_jewl(app, app.scr_hensu[269 + app.show_chr]);
                    jewel_list_reset(app);
                }
            }
            else if ((app.joyCnt & 192L) != 0L)
            {
                snd_req_sub(app, 23, 1);
                // ~selAsk & 1 flips between 0 and 1. For example, 1 gives ~1 = -2, and -2 & 1 = 0.
                app.selAsk = (sbyte)(~app.selAsk & 1);
            }
        }
        else
        {
            int touch_row;
            int touch_col;
            int num11;
            int grab_row;
            int grab_col;
            int touch_cell;
            int num15;
            int num16;
            int row_diff;
            int grab_cell;
            int tap_y;
            int add_y;
            int add_x;
            int drag_ret;
            int tap_x;
            int key_on_area;
            int sel_col;
            int col_diff;
            // List of unset jewels (selEqu 0).
            if (app.selSubMnu == 1 && app.selEqu == 0)
            {
                // Analog scrolling applies only while drag_button_stat_chk(1) reports 0. The
                // cursor keeps its row offset within the window. For example, with itemIdx 7 and
                // itemIdxSta 5 the offset is 2, so if the start moves to 6 the cursor becomes 8.
                if ((app.joy & 4503599627370496L) != 0L && drag_button_stat_chk(1) == 0)
                {
                    num = app.itemIdx - app.itemIdxSta;
                    analog_item_start_idx_move(app, 2, 168, 309, 96, 0, app.have_item_list_max, 5, 1, ref app.itemIdxSta);
                    app.itemIdx = (short)(app.itemIdxSta + num);
                    drag_button_idx_chk(1, app.itemIdxSta);
                }
                else
                {
                    // Screen keys are read only while no direction or confirm (mask 1225) is held.
                    // key_act 4 opens the set-jewel list. key_act 1 jumps to a set jewel and starts
                    // moving it. key_act 5 means the key matched no jewel and none are set, which
                    // skips list control this frame.
                    if ((app.joyCnt & 1225L) == 0L)
                    {
                        if ((app.joyTrg & 16384L) != 0L)
                        {
                            key_act = 4;
                        }
                        else if ((app.joyTrg & 2199023190016L) != 0L)
                        {
                            // The pressed key index less 2 is mapped by get_idx_equ_jewel to an
                            // index in the set-jewel list. A negative result means no set jewel
                            // matches.
                            num = this.get_idx_equ_jewel(app, chr_id, get_sc_key_idx(app.joyTrg & 2199023190016L) - 2);
                            if (num >= 0)
                            {
                                key_act = 1;
                                app.menu_csr = (short)num;
                                app.menu_idx_start = 0;
                                app.selSubPos = 1;
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                // The window stays at 0 while the cursor is within the first 5
                                // entries. Otherwise it starts at the cursor, clamped so that 5
                                // rows end at the list end. For example, with mnuMax 8 and cursor
                                // 6 the start is 6, and since 6 + 5 >= 8 it becomes 3.
                                if (app.menu_csr >= app.menu_idx_start + 5)
                                {
                                    app.menu_idx_start = app.menu_csr;
                                    if (app.menu_idx_start + 5 >= app.mnuMax)
                                    {
                                        app.menu_idx_start = (short)(app.mnuMax - 5);
                                    }
                                }
                            }
                            else if (app.mnuMax > 0)
                            {
                                key_act = 4;
                            }
                            else
                            {
                                key_act = 5;
                            }
                        }
                    }
                    else if (app.selCurSubPos != 0 && (app.joyTrg & 1024L) != 0L)
                    {
                        key_act = 4;
                        app.selCurSubPos = 0;
                    }
                    if (key_act == 1 || key_act == 4)
                    {
                        snd_req_sub(app, 24, 1);
                        // The entry at menu_csr is unpacked here just as in the top menu. With no
                        // jewels set, a dialog is shown and the mode stays unchanged.
                        if (app.mnuMax > 0)
                        {
                            app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
                            app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                            this.jewel_type_area_set(app, app.jewel_sel_no, (short)((app.shop_item_list[app.menu_csr] >> gameSystem.KEY_DIR_SC_DN & 7) - 1));
                            app.sftKeyChg2 = 0;
                            app.genCnt = 0;
                            app.selOpt = 0;
                            app.selSys = 0;
                            // key_act 1 sets selOptSta so the block below picks the jewel up at once
                            // (selEqu 2). key_act 4 only opens the list (selEqu 3).
                            if (key_act == 1)
                            {
                                app.selOptSta = 1;
                            }
                            app.selEqu = 3;
                            if (app.selOptSta != 0)
                            {
                                app.selEqu = 2;
                                app.selOptSta = 0;
                                // The picked-up jewel comes off the grid at once, so moving it
                                // cannot collide with itself. It is placed again when the move is
                                // confirmed.
                                this.del_jewel(app, chr_id, (sbyte)app.jewel_sel_pos, app.jewel_sel_no);
                            }
                            app.genFlg = -1;
                            app.list_camera_cancel = 0;
                            drag_button_init(1, 1, 358, 85, app.mnuMax, 5, 1, app.menu_idx_start);
                            if (key_act == 4)
                            {
                                // When only the list is opened, the unset-list cursor and window
                                // go back to 0. key_act 1 already reset them when it matched.
                                app.selSubPos = 1;
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                            }
                        }
                        else
                        {
                            app.dialogFlg = 2;
                            if (gameSystem.japan)
                            {
                                dialog(app, "装備中のジュエルがありません。");
                            }
                            else
                            {
                                dialog(app, "No jewels set!");
                            }
                        }
                    }
                    else if ((app.joyCnt & 192L) != 0L)
                    {
                        snd_req_sub(app, 23, 1);
                        app.selCurPos = 0;
                        app.selCurSubPos = (short)(~app.selCurSubPos & 1);
                    }
                    else if (key_act != 5 && key_act != 4)
                    {
                        // item_list_ctrl_sub returns the new cursor. A confirm press in the same
                        // frame then acts on the entry under that cursor.
                        app.itemIdx = item_list_ctrl_sub(app, app.itemIdx, app.itemIdxSta, 0, 5, 0, 1);
                        if ((app.joyTrg & 1024L) != 0L)
                        {
                            if (app.have_item_list_max > 0)
                            {
                                snd_req_sub(app, 24, 1);
                                // num7 is what chk_jewel_set returns for this member and jewel,
                                // and num2 is column 2 of item_dat_tbl for the jewel. When num2 is
                                // 3, num7 is taken instead from chk_jewel_all.
                                num7 = this.chk_jewel_set(app, chr_id, jewel_idx_get(app.have_item_list[app.itemIdx]), 1);
                                num3 = this.jewel_size_chk(app, chr_id, jewel_idx_get(app.have_item_list[app.itemIdx]));
                                num2 = this.item_dat_tbl[jewel_idx_get(app.have_item_list[app.itemIdx])][2];
                                if (num2 == 3)
                                {
                                    num7 = this.chk_jewel_all(app, jewel_idx_get(app.have_item_list[app.itemIdx]));
                                }
                                // Refused when num7 and num2 are nonzero and num7 has reached
                                // num2, or when num2 is 3 and num7 is at least 1. For example,
                                // num2 2 with num7 2 is refused, and num2 0 never refuses here.
                                if (num7 != 0 && num2 != 0 && (num2 <= num7 || (num2 == 3 && num7 >= 1)))
                                {
                                    app.dialogFlg = 2;
                                    if (gameSystem.japan)
                                    {
                                        if (num2 != 3)
                                        {
                                            dialog(app, "これ以上、選択したジュエルは装備できません！");
                                        }
                                        else
                                        {
                                            dialog(app, "選択したジュエルはパーティに一人しか装備できません！");
                                        }
                                    }
                                    else if (num2 != 3)
                                    {
                                        dialog(app, "Cannot set anymore jewels!");
                                    }
                                    else
                                    {
                                        dialog(app, "Only 1 in the party can equip it!");
                                    }
                                }
                                else if (num3 != 0)
                                {
                                    app.dialogFlg = 2;
                                    if (gameSystem.japan)
                                    {
                                        dialog(app, "選択したジュエルが配置可能なエリアより大きいです！");
                                    }
                                    else
                                    {
                                        dialog(app, "Selected jewel is larger than area to set it!");
                                    }
                                }
                                else
                                {
                                    // jewel_set_chk returns a bit mask over rotations 0..3. The
                                    // loop takes the lowest set bit, so mask 0b1010 starts the
                                    // jewel at rotation 1.
                                    num3 = this.jewel_set_chk(app, app.have_item_list[app.itemIdx]);
                                    if (num3 != 0)
                                    {
                                        num = 0;
                                        while (num < 4)
                                        {
                                            if ((num3 & 1 << num) != 0)
                                            {
                                                break;
                                            }
                                            num++;
                                        }
                                        // The new jewel starts at cell 0 in selEqu 1. It is added
                                        // to the set list only once placement is confirmed.
                                        app.jewel_sel_no = (short)((int)app.have_item_list[app.itemIdx]);
                                        app.jewel_sel_pos = 0;
                                        this.jewel_type_area_set(app, app.jewel_sel_no, num);
                                        app.sftKeyChg2 = 0;
                                        app.selOpt = 1;
                                        app.genCnt = 0;
                                        app.selSys = 0;
                                        app.selEqu = 1;
                                        app.genFlg = -1;
                                        app.list_camera_cancel = 0;
                                        drag_button_init(1, 1, 358, 85, app.mnuMax, 5, 1, app.menu_idx_start);
                                    }
                                    else
                                    {
                                        app.dialogFlg = 2;
                                        if (gameSystem.japan)
                                        {
                                            dialog(app, "選択したジュエルが配置可能なエリアより大きいです！");
                                        }
                                        else
                                        {
                                            dialog(app, "Selected jewel is larger than area to set it!");
                                        }
                                    }
                                }
                            }
                        }
                        else if (app.selCurSubPos == 0)
                        {
                            // The unset-list cursor moves by jewel_csr_ctrl only while focus is on
                            // the list (selCurSubPos 0).
                            jewel_csr_ctrl(app, 5, app.have_item_list_max, 1);
                            drag_button_idx_chk(1, app.itemIdxSta);
                        }
                    }
                }
            }
            else if (app.selEqu == 1 || app.selEqu == 2)
            {
                // num3 and num2 are the jewel's extra width and height beyond its first cell.
                // sel_col and sel_row are its top-left cell.
                num3 = app.jewel_type_sizex - 1;
                num2 = app.jewel_type_sizey - 1;
                sel_col = app.jewel_sel_pos % 5;
                sel_row = app.jewel_sel_pos / 5;
                drag_ret = drag_ctrl(2, out add_x, out add_y, out key_on_area, out tap_x, out tap_y, false, 7, 6);
                // A touch that is not result 18 of drag_ctrl and has a valid x is treated as a
                // drag. grab_cell is the grid cell under the part of the jewel that was grabbed.
                if (drag_ret != 18 && tap_x != -1)
                {
                    grab_cell = app.jewel_sel_pos + app.jewel_drag_pos_ofs;
                    // Touch coordinates are offset by 30, clamped to 0..349 and divided into
                    // 70-unit cells, giving a 5 x 5 grid. For example, a tap at (135, 240) gives x
                    // 105 (col 1) and y 210 (row 3), so cell 16.
                    num16 = tap_x - 30;
                    if (num16 < 0)
                    {
                        num16 = 0;
                    }
                    else if (num16 >= 350)
                    {
                        num16 = 349;
                    }
                    num15 = tap_y - 30;
                    if (num15 < 0)
                    {
                        num15 = 0;
                    }
                    else if (num15 >= 350)
                    {
                        num15 = 349;
                    }
                    touch_cell = num15 / 70 * 5 + num16 / 70;
                    // While dragging, the jewel follows the finger by the row and column
                    // difference between the touched cell and the grabbed cell. For example, a
                    // jewel at cell 6 grabbed at offset 0 and dragged to cell 13 moves 1 row and 2
                    // columns, to cell 13.
                    if (app.jewel_drag_flg != 0)
                    {
                        touch_col = touch_cell % 5;
                        touch_row = touch_cell / 5;
                        grab_col = grab_cell % 5;
                        grab_row = grab_cell / 5;
                        col_diff = touch_col - grab_col;
                        row_diff = touch_row - grab_row;
                        num = 0;
                        num11 = 0;
                        // A column move that would push the jewel's left edge below 0, or its
                        // right edge to hurts_size_x or beyond, is dropped. The row check below
                        // does the same with hurts_size_y.
                        if (sel_col + col_diff < 0 || sel_col + num3 + col_diff >= app.hurts_size_x)
                        {
                            col_diff = 0;
                            num = 1;
                        }
                        if (sel_row + row_diff < 0 || sel_row + num2 + row_diff >= app.hurts_size_y)
                        {
                            row_diff = 0;
                            num11 = 1;
                        }
                        // The move goes one row or column per step, each checked against the area
                        // edges. A blocked step sets the flag that ends its loop.
                        while (num == 0 && row_diff != 0)
                        {
                            if (row_diff < 0)
                            {
                                if (sel_row > 0)
                                {
                                    app.jewel_sel_pos -= unchecked((short)5);
                                }
                                else
                                {
                                    num = 1;
                                }
                                row_diff++;
                            }
                            else if (row_diff > 0)
                            {
                                if (sel_row + num2 < app.hurts_size_y - 1)
                                {
                                    app.jewel_sel_pos += unchecked((short)5);
                                }
                                else
                                {
                                    num = 1;
                                }
                                row_diff -= 1;
                            }
                            sel_row = app.jewel_sel_pos / 5;
                        }
                        while (num11 == 0 && col_diff != 0)
                        {
                            if (col_diff < 0)
                            {
                                if (sel_col > 0)
                                {
                                    app.jewel_sel_pos -= unchecked((short)1);
                                }
                                else
                                {
                                    num11 = 1;
                                }
                                col_diff++;
                            }
                            else if (col_diff > 0)
                            {
                                if (sel_col + num3 < app.hurts_size_x - 1)
                                {
                                    app.jewel_sel_pos += unchecked((short)1);
                                }
                                else
                                {
                                    num11 = 1;
                                }
                                col_diff--;
                            }
                            sel_col = app.jewel_sel_pos % 5;
                        }
                        // After any blocked move, the grab offset is searched again among the
                        // jewel's own cells for the touched cell. The old offset is kept if the
                        // finger is off the jewel.
                        if (num != 0 || num11 != 0)
                        {
                            num = 0;
                            while (num < app.jewel_type_sizey)
                            {
                                num11 = 0;
                                while (num11 < app.jewel_type_sizex)
                                {
                                    if (app.jewel_sel_pos + num * 5 + num11 == touch_cell)
                                    {
                                        app.jewel_drag_pos_ofs = (short)(num * 5 + num11);
                                        // Setting num to jewel_type_sizey makes the outer loop end
                                        // after the break. num++ then only moves it past the
                                        // limit.
                                        num = app.jewel_type_sizey;
                                        break;
                                    }
                                    num11++;
                                }
                                num++;
                            }
                        }
                        // Touch input returns focus from the sub-buttons to the grid.
                        if (app.selGrp != 0)
                        {
                            app.selGrp = 0;
                        }
                    }
                    else
                    {
                        // At the start of a touch, drag begins only if the touched cell lies
                        // inside the jewel's width x height block. The offset of that cell from
                        // the top-left is kept so the jewel does not jump under the finger.
                        app.jewel_drag_pos_ofs = -1;
                        num = 0;
                        while (num < app.jewel_type_sizey)
                        {
                            num11 = 0;
                            while (num11 < app.jewel_type_sizex)
                            {
                                if (app.jewel_sel_pos + num * 5 + num11 == touch_cell)
                                {
                                    app.jewel_drag_pos_ofs = (short)(num * 5 + num11);
                                    num = app.jewel_type_sizey;
                                    break;
                                }
                                num11++;
                            }
                            num++;
                        }
                        if (app.jewel_drag_pos_ofs >= 0)
                        {
                            app.jewel_drag_flg = 1;
                        }
                    }
                }
                else
                {
                    // Any frame without a drag ends the current drag.
                    app.jewel_drag_flg = 0;
                    // A drag_ctrl result of 18 counts only when it lands on a cell of the jewel.
                    // Otherwise drag_ret is cleared, so it neither places the jewel nor acts as a
                    // confirm.
                    if (drag_ret == 18)
                    {
                        num16 = tap_x - 30;
                        if (num16 < 0)
                        {
                            num16 = 0;
                        }
                        else if (num16 >= 350)
                        {
                            num16 = 349;
                        }
                        num15 = tap_y - 30;
                        if (num15 < 0)
                        {
                            num15 = 0;
                        }
                        else if (num15 >= 350)
                        {
                            num15 = 349;
                        }
                        touch_cell = num15 / 70 * 5 + num16 / 70;
                        key_act = 0;
                        num = 0;
                        while (num < app.jewel_type_sizey)
                        {
                            num11 = 0;
                            while (num11 < app.jewel_type_sizex)
                            {
                                if (app.jewel_sel_pos + num * 5 + num11 == touch_cell)
                                {
                                    key_act = 1;
                                    num = app.jewel_type_sizey;
                                    break;
                                }
                                num11++;
                            }
                            num++;
                        }
                        if (key_act == 0)
                        {
                            drag_ret = 0;
                        }
                    }
                    num7 = 0;
                    // With focus on the sub-buttons (selGrp >= 1), confirm turns into num7 =
                    // selCurPos + 1: 1 rotates and 2 removes (below). Placement happens only on a
                    // tap on the jewel or a confirm with focus on the grid.
                    if ((app.joyTrg & 1024L) != 0L || drag_ret == 18)
                    {
                        if ((app.joyTrg & 1024L) != 0L && app.selGrp >= 1)
                        {
                            num7 = app.selCurPos + 1;
                        }
                        if (drag_ret == 18 || app.selGrp == 0)
                        {
                            // chk_jewel_set_area must return nonzero for the current cell.
                            // Otherwise the confirm does nothing and the jewel stays picked up.
                            if (this.chk_jewel_set_area(app, chr_id, app.jewel_sel_pos) != 0)
                            {
                                snd_req_sub(app, 24, 1);
                                if (app.selEqu == 1)
                                {
                                    this.set_jewel(app, chr_id, app.jewel_sel_pos, app.jewel_sel_no);
                                    // The new entry is packed as rotation, jewel number and cell,
                                    // then appended at index mnuMax. For example, jewel 3 at cell
                                    // 12 has 3 << 6 | 12 = 204 in its low bits.
                                    app.shop_item_list[app.mnuMax] = (short)(app.jewel_type_rotate << gameSystem.KEY_DIR_SC_DN | app.jewel_sel_no << 6 | (int)app.jewel_sel_pos);
                                    app.mnuMax++;
                                    this.item_chk(app, jewel_idx_get(app.jewel_sel_no), 0);
                                    jewel_list_reset(app);
                                    app.selEqu = 0;
                                    app.selSys = 0;
                                    num = 0;
                                    // Mirrors the list into the member's 11 saved slots starting
                                    // at jewel_equ_idx_tbl[chr_id]. Slots past mnuMax get -1 so
                                    // entries left from a longer earlier list are cleared. Only
                                    // the first 11 entries are saved.
                                    while (num < 11)
                                    {
                                        if (num < app.mnuMax)
                                        {
                                            app.scr_hensu[this.jewel_equ_idx_tbl[chr_id] + num] = app.shop_item_list[num];
                                        }
                                        else
                                        {
                                            app.scr_hensu[this.jewel_equ_idx_tbl[chr_id] + num] = -1;
                                        }
                                        num++;
                                    }
                                    this.jewel_efe_set(app, chr_id, app.jewel_sel_no, 0);
                                    app.genCnt = 0;
                                    // After a new jewel is placed, the mode returns to the unset
                                    // list (selEqu 0), whose buttons cover have_item_list_max
                                    // entries.
                                    drag_button_init(1, 1, 358, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
                                }
                                else
                                {
                                    this.set_jewel(app, chr_id, app.jewel_sel_pos, app.jewel_sel_no);
                                    // A moved jewel rewrites its own entry at menu_csr, so list
                                    // order and mnuMax stay the same, and the set list opens
                                    // again.
                                    app.shop_item_list[app.menu_csr] = (short)(app.jewel_type_rotate << gameSystem.KEY_DIR_SC_DN | app.jewel_sel_no << 6 | (int)app.jewel_sel_pos);
                                    num = 0;
                                    while (num < 11)
                                    {
                                        if (num < app.mnuMax)
                                        {
                                            app.scr_hensu[this.jewel_equ_idx_tbl[chr_id] + num] = app.shop_item_list[num];
                                        }
                                        else
                                        {
                                            app.scr_hensu[this.jewel_equ_idx_tbl[chr_id] + num] = -1;
                                        }
                                        num++;
                                    }
                                    app.selEqu = 3;
                                }
                                app.selGrp = 0;
                                app.selCurSubPos = 0;
                            }
                        }
                    }
                    else if (app.selGrp == 0)
                    {
                        if ((app.joyCnt & 1L) != 0L)
                        {
                            snd_req_sub(app, 23, 1);
                            if (sel_row > 0)
                            {
                                app.jewel_sel_pos -= unchecked((short)5);
                            }
                            else
                            {
                                app.selGrp = unchecked((sbyte)1);
                                app.selCurPos = unchecked((short)0);
                            }
                        }
                        else if ((app.joyCnt & 8L) != 0L)
                        {
                            snd_req_sub(app, 23, 1);
                            if (sel_row + num2 < app.hurts_size_y - 1)
                            {
                                app.jewel_sel_pos += unchecked((short)5);
                            }
                            else
                            {
                                app.selGrp = unchecked((sbyte)1);
                                app.selCurPos = unchecked((short)0);
                            }
                        }
                        else if ((app.joyCnt & 128L) != 0L)
                        {
                            // Left and right only move within the area. Right uses the jewel's far
                            // column num3 to test the right edge.
                            if (sel_col > 0)
                            {
                                snd_req_sub(app, 23, 1);
                                app.jewel_sel_pos -= unchecked((short)1);
                            }
                        }
                        else if ((app.joyCnt & 64L) != 0L)
                        {
                            snd_req_sub(app, 23, 1);
                            if (sel_col + num3 < app.hurts_size_x - 1)
                            {
                                app.jewel_sel_pos += unchecked((short)1);
                            }
                        }
                    }
                    else if ((app.joyCnt & 9L) != 0L)
                    {
                        snd_req_sub(app, 23, 1);
                        app.selGrp = 0;
                    }
                    else if ((app.joyCnt & 64L) != 0L)
                    {
                        snd_req_sub(app, 23, 1);
                        app.selCurPos -= unchecked((short)1);
                        if (app.selCurPos < 0)
                        {
                            app.selCurPos = (short)(app.jewel_sub_button_max - 1);
                        }
                    }
                    else if ((app.joyCnt & 128L) != 0L)
                    {
                        snd_req_sub(app, 23, 1);
                        app.selCurPos += unchecked((short)1);
                        if (app.selCurPos >= app.jewel_sub_button_max)
                        {
                            app.selCurPos = 0;
                        }
                    }
                    if ((app.joyTrg & 16384L) != 0L || num7 == 1)
                    {
                        // The first rotation tried is (jewel_type_rotate - 1 + 1) & 3. The search
                        // then takes the first rotation whose bit is set in jewel_set_chk's mask,
                        // wrapping 3 to 0. For example, rotate 2 with mask 0b0011 tries 2 and 3,
                        // then takes 0.
                        num11 = app.jewel_type_rotate - 1;
                        num11 = (num11 + 1 & 3);
                        num = this.jewel_set_chk(app, app.jewel_sel_no);
                        num15 = num11;
                        num16 = 0;
                        while (num16 < 4)
                        {
                            if ((num & 1 << num15) != 0)
                            {
                                num11 = num15;
                                break;
                            }
                            num15 = (num15 + 1 & 3);
                            num16++;
                        }
                        // num16 reaching 4 means no rotation fits, so nothing changes and no sound
                        // plays.
                        if (num16 < 4)
                        {
                            snd_req_sub(app, 24, 1);
                            this.jewel_type_area_set(app, app.jewel_sel_no, num11);
                            num3 = app.jewel_type_sizex - 1;
                            num2 = app.jewel_type_sizey - 1;
                            // Pulls the rotated jewel back inside the area. For example,
                            // hurts_size_x 5, cell 3 and new width 3 (num3 2) give 3 + 2 >= 5, so
                            // the cell drops by (3 + 2 + 1) % 5 = 1 to 2.
                            if (sel_col + num3 >= app.hurts_size_x)
                            {
                                app.jewel_sel_pos -= (short)((app.jewel_sel_pos + num3 + 1) % app.hurts_size_x);
                            }
                            // For example, cell 16 (row 3) with new height 3 and hurts_size_y 5
                            // gives 3 + 2 >= 5. The cell drops by ((16 + 10) / 5 + 1 - 5) * 5 = 5,
                            // to 11 (row 2).
                            if (sel_row + num2 >= app.hurts_size_y)
                            {
                                app.jewel_sel_pos -= (short)(((app.jewel_sel_pos + num2 * 5) / 5 + 1 - app.hurts_size_y) * 5);
                            }
                        }
                    }
                    else if (app.selEqu == 2 && ((app.joyTrg & 32768L) != 0L || num7 == 2))
                    {
                        snd_req_sub(app, 24, 1);
                        app.selGrp = 0;
                        app.shop_item_list[app.menu_csr] = -1;
                        this.jewel_soubi_list_set(app, chr_id, 1);
                        num = 0;
                        while (num < 11)
                        {
                            if (num < app.mnuMax)
                            {
                                app.scr_hensu[this.jewel_equ_idx_tbl[chr_id] + num] = app.shop_item_list[num];
                            }
                            else
                            {
                                app.scr_hensu[this.jewel_equ_idx_tbl[chr_id] + num] = -1;
                            }
                            num++;
                        }
                        this.jewel_efe_set(app, chr_id, app.jewel_sel_no, 1);
                        this.item_chk(app, jewel_idx_get(app.jewel_sel_no), 1);
                        jewel_list_reset(app);
                        // With no jewels left, the mode returns to the unset list. Otherwise
                        // menu_csr is kept and the jewel now at that index is loaded for browsing.
                        if (app.mnuMax <= 0)
                        {
                            app.genCnt = 0;
                            app.selSys = 0;
                            app.selSubPos = unchecked((short)0);
                            app.selEqu = 0;
                            app.genFlg = unchecked((sbyte)1);
                            app.list_camera_cancel = 0;
                            drag_button_init(1, 1, 358, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
                        }
                        else
                        {
                            app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
                            app.jewel_sel_pos = (byte)(app.shop_item_list[app.menu_csr] & 63);
                            this.jewel_type_area_set(app, app.jewel_sel_no, (short)((app.shop_item_list[app.menu_csr] >> gameSystem.KEY_DIR_SC_DN & 7) - 1));
                            app.selEqu = 3;
                            drag_button_init(1, 1, 358, 85, app.mnuMax, 5, 1, app.menu_idx_start);
                        }
                    }
                }
            }
            else if (app.selEqu == 3)
            {
                if ((app.joy & 4503599627370496L) != 0L && drag_button_stat_chk(1) == 0)
                {
                    // The list helpers work on itemIdx and itemIdxSta. The set-list cursor and
                    // window are therefore swapped into them, and the unset-list values are saved
                    // in num and num3 and put back afterwards.
                    num2 = app.menu_csr;
                    num = app.itemIdx;
                    num3 = app.itemIdxSta;
                    app.itemIdx = app.menu_csr;
                    app.itemIdxSta = app.menu_idx_start;
                    sel_row = app.itemIdx - app.itemIdxSta;
                    analog_item_start_idx_move(app, 2, 168, 309, 96, 0, app.mnuMax, 5, 1, ref app.itemIdxSta);
                    app.itemIdx = (short)(app.itemIdxSta + sel_row);
                    drag_button_idx_chk(1, app.itemIdxSta);
                    app.menu_csr = app.itemIdx;
                    app.menu_idx_start = app.itemIdxSta;
                    app.itemIdx = (short)num;
                    app.itemIdxSta = (short)num3;
                    if (app.menu_csr != num2)
                    {
                        app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
                        app.jewel_sel_pos = (byte)(app.shop_item_list[app.menu_csr] & 63);
                        this.jewel_type_area_set(app, app.jewel_sel_no, (short)((app.shop_item_list[app.menu_csr] >> gameSystem.KEY_DIR_SC_DN & 7) - 1));
                    }
                }
                else
                {
                    // num7 1 here means confirm was pressed with focus off the list. It opens the
                    // unset list just like the bit-16384 press.
                    if (app.selCurSubPos != 0 && (app.joyTrg & 1024L) != 0L)
                    {
                        num7 = 1;
                        app.selCurSubPos = 0;
                    }
                    // While keys in mask 1225 are held, only mask 192 does anything here: it moves
                    // focus between the list and the side area.
                    if ((app.joyCnt & 1225L) != 0L && num7 != 1)
                    {
                        if ((app.joyCnt & 192L) != 0L)
                        {
                            snd_req_sub(app, 23, 1);
                            app.selCurSubPos = (short)(~app.selCurSubPos & 1);
                            app.selCurPos = 0;
                        }
                    }
                    else if ((app.joyTrg & 16384L) != 0L || num7 == 1)
                    {
                        snd_req_sub(app, 24, 1);
                        if (app.have_item_list_max != 0)
                        {
                            app.genCnt = 0;
                            app.selSys = 0;
                            app.selGrp = 0;
                            app.selEqu = 0;
                            app.genFlg = unchecked((sbyte)1);
                            app.list_camera_cancel = 0;
                            app.selSubPos = unchecked((short)0);
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            drag_button_init(1, 1, 358, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
                            drag_button_idx_chk(1, app.itemIdxSta);
                        }
                        else
                        {
                            app.dialogFlg = 2;
                            if (gameSystem.japan)
                            {
                                dialog(app, "未装備のジュエルを所持していません！");
                            }
                            else
                            {
                                dialog(app, "No unset jewels!");
                            }
                        }
                    }
                    else if ((app.joyTrg & 2199023190016L) != 0L)
                    {
                        // As in the unset list, the key index less 2 picks a set jewel. A match
                        // moves the cursor, shifts the window when past row 5, and sets key_act so
                        // the jewel is picked up below in this frame.
                        num = get_sc_key_idx(app.joyTrg & 2199023190016L) - 2;
                        num2 = app.menu_csr;
                        num = this.get_idx_equ_jewel(app, chr_id, num);
                        if (num >= 0)
                        {
                            key_act = 1;
                            app.menu_csr = (short)num;
                            app.menu_idx_start = 0;
                            if (app.menu_csr >= app.menu_idx_start + 5)
                            {
                                app.menu_idx_start = app.menu_csr;
                                if (app.menu_idx_start + 5 >= app.mnuMax)
                                {
                                    app.menu_idx_start = (short)(app.mnuMax - 5);
                                }
                            }
                            if (app.menu_csr != num2)
                            {
                                app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
                                app.jewel_sel_pos = (byte)(app.shop_item_list[app.menu_csr] & 63);
                                this.jewel_type_area_set(app, app.jewel_sel_no, (short)((app.shop_item_list[app.menu_csr] >> gameSystem.KEY_DIR_SC_DN & 7) - 1));
                            }
                            drag_button_init(1, 1, 358, 85, app.mnuMax, 5, 1, app.menu_idx_start);
                            drag_button_idx_chk(1, app.menu_idx_start);
                        }
                    }
                    // This skips when num7 was set this frame or the list is empty. With no key
                    // jump, item_list_ctrl_sub moves the cursor using the same swap of itemIdx and
                    // itemIdxSta.
                    if (num7 == 0 && app.mnuMax != 0)
                    {
                        if (key_act == 0)
                        {
                            num2 = app.menu_csr;
                            num = app.itemIdx;
                            num3 = app.itemIdxSta;
                            app.itemIdx = app.menu_csr;
                            app.itemIdxSta = app.menu_idx_start;
                            app.itemIdx = item_list_ctrl_sub(app, app.itemIdx, app.itemIdxSta, 2, 5, 0, 1);
                            app.menu_csr = app.itemIdx;
                            app.menu_idx_start = app.itemIdxSta;
                            app.itemIdx = (short)num;
                            app.itemIdxSta = (short)num3;
                            if (app.menu_csr != num2)
                            {
                                app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
                                app.jewel_sel_pos = (byte)(app.shop_item_list[app.menu_csr] & 63);
                                this.jewel_type_area_set(app, app.jewel_sel_no, (short)((app.shop_item_list[app.menu_csr] >> gameSystem.KEY_DIR_SC_DN & 7) - 1));
                            }
                        }
                        // Picking up switches to moving (selEqu 2) and removes the jewel from the
                        // grid until it is placed again.
                        if ((app.joyTrg & 1024L) != 0L || key_act != 0)
                        {
                            snd_req_sub(app, 24, 1);
                            app.selEqu = 2;
                            this.del_jewel(app, chr_id, (sbyte)app.jewel_sel_pos, app.jewel_sel_no);
                        }
                        else if (app.selEqu == 3)
                        {
                            num2 = app.menu_csr;
                            // Cursor movement by jewel_csr_ctrl runs only if selEqu is still 3
                            // this frame.
                            jewel_csr_ctrl(app, 5, app.mnuMax, 0);
                            if (num2 != app.menu_csr)
                            {
                                app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
                                app.jewel_sel_pos = (byte)(app.shop_item_list[app.menu_csr] & 63);
                                this.jewel_type_area_set(app, app.jewel_sel_no, (short)((app.shop_item_list[app.menu_csr] >> gameSystem.KEY_DIR_SC_DN & 7) - 1));
                            }
                            drag_button_idx_chk(1, app.menu_idx_start);
                        }
                    }
                }
            }
        }
        // Member switching runs after every mode, and only while no key in mask 1225 is held.
        // Input_GetButtonDown(9) and (8) step to the previous and next slot, but not during the
        // prompt or while a jewel is on the grid.
        if ((app.joyCnt & 1225L) == 0L)
        {
            key_act = 0;
            if (app.selSubMnu != 2 && app.selEqu != 1 && app.selEqu != 2)
            {
                if (Input_GetButtonDown(9))
                {
                    key_act = 1;
                }
                else if (Input_GetButtonDown(8))
                {
                    key_act = 2;
                }
            }
            // Screen keys in mask 68169720922112 pick a slot directly: the key index less 27.
            if ((app.joyTrg & 68169720922112L) != 0L || key_act != 0)
            {
                if (key_act != 0)
                {
                    num = app.show_chr;
                    if (key_act == 1)
                    {
                        // Stepping wraps over player_max. While browsing or moving, members
                        // without set jewels are stepped over.
                        do
                        {
                            num--;
                            if (num < 0)
                            {
                                num = app.player_max - 1;
                            }
                        }
                        while (app.selSubMnu == 1 && (app.selEqu > 1 && this.get_equ_jewel_num(app, app.scr_hensu[269 + num]) == 0));
                    }
                    else if (key_act == 2)
                    {
                        do
                        {
                            num++;
                            if (num >= app.player_max)
                            {
                                num = 0;
                            }
                        }
                        while (app.selSubMnu == 1 && (app.selEqu > 1 && this.get_equ_jewel_num(app, app.scr_hensu[269 + num]) == 0));
                    }
                }
                else
                {
                    num = get_sc_key_idx(app.joyTrg & 68169720922112L) - 27;
                }
                if (app.show_chr != num)
                {
                    int[] keep_idx = new int[2];
                    if (key_act != 0)
                    {
                        snd_req_sub(app, 23, 1);
                    }
                    else
                    {
                        snd_req_sub(app, 24, 1);
                    }
                    // A direct pick of a member with no set jewels is refused while browsing or
                    // moving, and a dialog is shown. On the top menu, or in selEqu 0 and 1, any
                    // member may be shown.
                    if (app.selSubMnu == 0 || app.selEqu <= 1 || this.get_equ_jewel_num(app, app.scr_hensu[269 + num]) > 0)
                    {
                        keep_idx[0] = app.itemIdx;
                        keep_idx[1] = app.itemIdxSta;
                        app.show_chr = (sbyte)num;
                        // jewel_list_set loads the new member's lists, and any drag in progress is
                        // dropped.
                        jewel_list_set(app, app.scr_hensu[269 + app.show_chr]);
                        app.jewel_drag_flg = unchecked((byte)0);
                        num = 0;
                        // A nonzero save flag at 135 + character id selects row 1 of
                        // hurts_type_size_tbl for the area width and height. Otherwise row 0 is
                        // used.
                        if (app.sys_save[135 + app.scr_hensu[269 + app.show_chr]] != 0)
                        {
                            num = 1;
                        }
                        app.hurts_size_x = this.hurts_type_size_tbl[num, 0];
                        app.hurts_size_y = this.hurts_type_size_tbl[num, 1];
                        if (app.selSubMnu != 0)
                        {
                            if (app.selEqu == 1 || app.selEqu == 2)
                            {
                                // A jewel being placed or moved is handed to menu_jewel_ret before
                                // the mode is rebuilt for the new member.
                                this.menu_jewel_ret(app);
                            }
                            // When the set list was chosen on the top menu, browsing restarts at
                            // the new member's first entry. With no entries, jewel_sel_no and
                            // jewel_sel_pos are zeroed.
                            if (app.selSubPos == 1)
                            {
                                app.menu_csr = 0;
                                app.itemIdx = 0;
                                app.itemIdxSta = 0;
                                app.selSubMnu = 1;
                                app.sftKeyChg2 = 0;
                                app.genCnt = 0;
                                app.selOpt = 0;
                                app.selSys = 0;
                                app.selEqu = 3;
                                app.genFlg = -1;
                                app.list_camera_cancel = 0;
                                drag_button_init(1, 1, 358, 85, app.mnuMax, 5, 1, app.menu_idx_start);
                                drag_button_idx_chk(1, app.menu_idx_start);
                                if (app.mnuMax != 0)
                                {
                                    app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
                                    app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
                                    this.jewel_type_area_set(app, app.jewel_sel_no, (short)((app.shop_item_list[app.menu_csr] >> gameSystem.KEY_DIR_SC_DN & 7) - 1));
                                }
                                else
                                {
                                    app.jewel_sel_no = 0;
                                    app.jewel_sel_pos = 0;
                                }
                            }
                            else
                            {
                                // Otherwise the unset-list cursor and window saved before the
                                // switch are put back.
                                app.itemIdx = (short)keep_idx[0];
                                app.itemIdxSta = (short)keep_idx[1];
                            }
                        }
                    }
                    else
                    {
                        app.dialogFlg = 2;
                        if (gameSystem.japan)
                        {
                            dialog(app, "装備しているジュエルがありません！");
                        }
                        else
                        {
                            dialog(app, "No jewels set!");
                        }
                    }
                }
            }
        }
    }
}
