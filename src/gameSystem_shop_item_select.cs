public partial class gameSystem
{














    /// <summary>
    /// Handles one pass of input for the shop item screen, using app.shop_sel_flg as its state: 0
    /// is the item list, 1 to 10 a quantity roll (1 for shop_mode 0, 2 for mode 1, 4 for mode 4, 8
    /// for mode 8), 11 to 20 the yes/no confirmation (roll state plus 10), and 21 and above a
    /// result screen (21, 22, 24 or 28). Touch taps found early set touchSel, which the later
    /// branches treat like the key in bit 1024 of joyTrg. The mode parameter is not read here.
    /// </summary>
    private void select_shop_item(gameSystem.GameLib app, int mode)
    {
        // Entries per page. The list is also moved in steps of 2 below (item_csr_ctrl3 gets 2, and
        // cursor jumps fall back by 2), so a page is handled as 6 entries in pairs.
        int pageSize = 6;
        int touchRet = 0;
        int touchSel = 0;
        // Values passed through to page_window_touch_ctrl. The non-weapon sell list (shop_mode 1
        // with shop_sell_type not 0) uses 21 and 26 instead.
        int pageTouchParamA = 28;
        int pageTouchParamB = 36;

        if (app.shop_mode == 1 && app.shop_sell_type != 0)
        {
            pageTouchParamA = 21;
            pageTouchParamB = 26;
        }

        // Bit 4096 of cptDrw is set on every call and cleared only when the cancel path leaves the
        // shop from state 0.
        app.cptDrw |= 4096;
        // No input is handled while a dialog is open. The "Cannot sell!" branch further down opens
        // one by setting dialogFlg to 3.
        if (app.dialogFlg == 0)
        {

            // Touch-key shortcuts are read only when none of the bits in 1225 are held in joyCnt.
            // Each branch here only sets a selection and touchSel; the confirm handling further
            // down acts on it.
            if ((app.joyCnt & 1225L) == 0L)
            {
                if (app.shop_sel_flg == 0 && app.menu_pos_spd_x == 0)
                {
                    // In the weapon sell list, the touch keys in mask 50331648 pick the bulk
                    // group. touchSel becomes 10 whether or not the group changed, and the bulk
                    // branch checks for that value.
                    if (app.shop_mode == 1 && app.shop_sell_type == 0 && (app.joyTrg & 50331648L) != 0L)
                    {
                        // The key index is shifted down by 10, so the first key in this mask gives
                        // group 0 and the next gives group 1.
                        int keyGrp = get_sc_key_idx(app.joyTrg & 50331648L) - 10;
                        if (app.selGrp != keyGrp)
                        {
                            app.selGrp = keyGrp;

                            touchSel = 10;
                        }
                        else
                        {
                            touchSel = 10;
                        }
                    }
                }
                else if (app.shop_sel_flg < 11)
                {

                    // In a quantity roll, the touch keys in 49152 pick the yes/no entry. A tap on
                    // a new entry only moves the selection, and it also confirms when touch_mode
                    // is not 0. A tap on the entry already selected always confirms.
                    if ((app.joyTrg & 49152L) != 0L)
                    {
                        int keySel = get_sc_key_idx(app.joyTrg & 49152L);
                        if (app.selMnu != keySel)
                        {
                            app.selMnu = keySel;

                            sel_ctrl_init(app, 1, app.selMnu, 2);
                            if (touch_mode == 0)
                            {
                                snd_req_sub(app, 23, 1);
                            }
                            else
                            {

                                touchSel = 1;
                            }
                        }
                        else
                        {

                            touchSel = 1;
                        }
                    }
                }
                else if (app.shop_sel_flg < 21 && (app.joyTrg & 49152L) != 0L)
                {
                    // In the confirmation state one tap both picks the answer and confirms it.
                    app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);

                    touchSel = 1;
                }
            }

            // Bit 256 of joyTrg backs out one level. It is ignored while the list is still
            // scrolling (menu_pos_spd_x not 0).
            if ((app.joyTrg & 256L) != 0L && app.menu_pos_spd_x == 0)
            {

                snd_req_sub(app, 24, 1);
                if (app.shop_sel_flg < 21)
                {
                    // Backing out of the list leaves the shop. Mode 8 goes through
                    // returnKakinTopMenu, and the other modes write scr_hensu and scr_flg values
                    // for the next screen.
                    if (app.shop_sel_flg == 0)
                    {

                        switch (app.shop_mode)
                        {
                            case 8:
                                {
                                    returnKakinTopMenu(app);
                                    app.sftKeyChg = 3;
                                    if(app.kakin_shop_flg != 0)
                                    {
                                        app.selMnu = 9;
                                    }
                                    break;
                                }
                            default:
                                // When scr_hensu[276] is 3, that value takes priority over the
                                // shop_mode checks that follow. It is reset to 1 and
                                // scr_hensu[301] is cleared.
                                if (app.scr_hensu[276] == 3)
                                {
                                    app.scr_hensu[301] = 0;
                                    app.scr_hensu[276] = 1;
                                    app.not_flip_cnt = 1;
                                }
                                else if (app.shop_mode == 4 || app.shop_mode == 5 || app.shop_mode == 6 || app.shop_mode == 7 || app.shop_mode == 3 || app.shop_mode == 2)
                                {
                                    app.scr_hensu[3] = 32;
                                    app.scr_hensu[0] = 1;
                                    app.not_flip_cnt = 3;
                                }
                                else
                                {
                                    // Only modes 0, 1 and any mode not listed above reach here.
                                    // Here shop_sel_wait is set to 3, and scr_flg[26] is set to 1
                                    // only for shop_mode 1.
                                    app.scr_hensu[3] = 25;
                                    app.scr_hensu[0] = 1;
                                    app.not_flip_cnt = 3;
                                    app.shop_sel_wait = 3;
                                    app.scr_flg[26] = 0;
                                    if (app.shop_mode == 1)
                                    {
                                        app.scr_flg[26] = 1;
                                    }
                                }
                                break;
                        }
                        // Runs for every way of leaving the shop. It also clears the cptDrw bit
                        // set at the top of the method (-4097 is every bit except 4096).
                        app.map_rewrite_flg = 1;
                        app.cptDrw &= -4097;
                    }
                    else
                    {

                        // From a confirmation (11 to 20), backing out returns to its quantity roll
                        // by subtracting 10. The weapon sell list has no roll of its own, so there
                        // it drops straight to the list.
                        if ((app.shop_mode != 1 || app.shop_sell_type != 0) && app.shop_sel_flg >= 11 && app.shop_sel_flg < 21)
                        {
                            app.shop_sel_flg = (sbyte)((int)app.shop_sel_flg - 10);
                        }
                        else
                        {
                            app.shop_sel_flg = 0;

                            // For purchases and item sells, the pending count of the entry under
                            // the cursor and the total are discarded. Weapon sell marks are kept;
                            // only the bulk row (selOdr) is left, and only when sys_save[31] is 0.
                            if (app.shop_mode != 1 || app.shop_sell_type != 0)
                            {
                                app.shop_buy_num_list[(int)app.menu_csr] = 0;

                                app.shop_all_price = 0;
                            }
                            else
                            {
                                if (app.selOdr != 0 && app.sys_save[31] == 0)
                                {
                                    app.selOdr = 0;
                                }
                            }
                        }
                    }
                }
                else
                {

                    // From a result screen (21 and above), backing out returns straight to the
                    // list.
                    app.shop_sel_flg = 0;
                }
            }
            else
            {
                // Number of items per purchase step. It is 1 except in mode 8, where column 3 of
                // kakin_item_para for the cursor entry is used, and only while the list is not
                // scrolling.
                int unitNum = 1;

                if (app.shop_mode == 8 && app.menu_pos_spd_x == 0)
                {
                    unitNum = (int)kakin_item_para[(int)app.menu_csr, 3];
                }
                if (app.shop_sel_flg != 0)
                {
                    if (app.shop_sel_flg < 21)
                    {
                        if (app.shop_sel_flg < 11)
                        {

                            // Moves the quantity roll and returns the chosen slot. While selMnu is
                            // 0, 0 is passed in place of joyCnt, so held keys do not move the
                            // roll.
                            app.itemIdx = (short)dram_item_list_ctrl(app, 2, (app.selMnu == 0) ? 0L : app.joyCnt);

                            if (app.shop_mode == 8)
                            {
                                // The roll holds item counts. In mode 8 they are multiples of
                                // unitNum, so the price is charged per unit: a count of 15 with
                                // unitNum 5 and price 10 gives 10 * (15 / 5) = 30.
                                app.shop_buy_num_list[(int)app.menu_csr] = app.have_item_list[(int)app.itemIdx];

                                app.shop_all_price = app.shop_price_list[(int)app.menu_csr] * (int)(app.have_item_list[(int)app.itemIdx] / (short)unitNum);
                            }
                            else
                            {

                                app.shop_buy_num_list[(int)app.menu_csr] = app.have_item_list[(int)app.itemIdx];

                                app.shop_all_price = app.shop_price_list[(int)app.menu_csr] * (int)app.have_item_list[(int)app.itemIdx];
                            }
                            // Confirming with selMnu 0 cancels the pending purchase. Any other
                            // choice moves to the confirmation state (flag plus 10) with selAsk
                            // reset to 0.
                            if ((app.joyTrg & 1024L) != 0L || touchSel != 0)
                            {
                                snd_req_sub(app, 24, 1);
                                if (app.selMnu == 0)
                                {
                                    app.shop_buy_num_list[(int)app.menu_csr] = 0;

                                    app.shop_all_price = 0;

                                    app.shop_sel_flg = 0;
                                }
                                else
                                {
                                    app.shop_sel_flg = (sbyte)((int)app.shop_sel_flg + 10);

                                    app.selAsk = 0;
                                }
                            }
                            else
                            {
                                // The old selection is kept so the move sound plays only if bit
                                // 128 or bit 64 actually changed selMnu.
                                int selMnu = (int)app.selMnu;

                                if ((app.joyTrg & 128L) != 0L)
                                {
                                    app.selMnu = 0;

                                    sel_ctrl_init(app, 1, app.selMnu, 2);
                                }
                                else
                                {
                                    if ((app.joyTrg & 64L) != 0L)
                                    {
                                        app.selMnu = 1;

                                        sel_ctrl_init(app, 1, app.selMnu, 2);
                                    }
                                }
                                if (selMnu != (int)app.selMnu)
                                {
                                    snd_req_sub(app, 23, 1);
                                }
                            }
                        }
                        else
                        {
                            if ((app.joyTrg & 1024L) != 0L || touchSel != 0)
                            {
                                // Only answer 1 completes the deal. Any other non-negative answer
                                // backs out, and a negative selAsk makes the confirm press do
                                // nothing.
                                if (app.selAsk >= 0)
                                {
                                    snd_req_sub(app, 24, 1);
                                    if (app.selAsk == 1)
                                    {
                                        int item_no = 0;
                                        int buy_num = 0;
                                        // For modes 0, 4 and 8 the total is negated, so adding it
                                        // to the currency further down takes the price away.
                                        if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 8)
                                        {
                                            app.shop_all_price *= -1;
                                        }

                                        // Every list entry with a pending count is processed and
                                        // its count reset to 0. Buying modes add items through
                                        // item_chk with flag 1 after setting item_chk_cnt. Selling
                                        // modes remove them with flag 0, or by slot through
                                        // del_have_wep_item_list when weapons are sold.
                                        for (int j = 0; j < (int)app.mnuMax; j++)
                                        {
                                            if (app.shop_buy_num_list[j] > 0)
                                            {
                                                if (app.shop_mode == 0 || app.shop_mode == 4 || app.shop_mode == 6 || app.shop_mode == 8)
                                                {
                                                    // item_no and buy_num are overwritten for each
                                                    // pending entry, so after the loop they hold the
                                                    // values of the last entry processed.
                                                    item_no = (int)app.shop_item_list[j];
                                                    app.item_chk_cnt = app.shop_buy_num_list[j];
                                                    buy_num = (int)app.shop_buy_num_list[j];

                                                    item_chk(app, (int)app.shop_item_list[j], 1);
                                                }
                                                else if (app.shop_mode == 1 || app.shop_mode == 5 || app.shop_mode == 7)
                                                {
                                                    if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                                    {
                                                        del_have_wep_item_list(app, (int)app.have_item_list[j], 0);
                                                    }
                                                    else
                                                    {

                                                        app.item_chk_cnt = app.shop_buy_num_list[j];

                                                        item_chk(app, (int)app.shop_item_list[j], 0);
                                                    }
                                                }
                                                app.shop_buy_num_list[j] = 0;
                                            }
                                        }
                                        if (app.shop_mode == 4 || app.shop_mode == 5 || app.shop_mode == 6 || app.shop_mode == 7 || app.shop_mode == 8)
                                        {
                                            if (app.shop_mode == 4 || app.shop_mode == 6)
                                            {
                                                // Modes 4 and 6 settle in the value kept at
                                                // scr_hensu index 255. A negative total (a purchase)
                                                // is also added, as a positive amount, to a running
                                                // figure at index 1007 that is capped at 99999999.
                                                sint_add(app, app.scr_hensu, 255, app.shop_all_price);
                                                if (app.shop_all_price < 0)
                                                {
                                                    sint_add(app, app.scr_hensu, 1007, app.shop_all_price * -1);
                                                    if (sint_get(app, app.scr_hensu, 1007) > 99999999)
                                                    {
                                                        sint_set(app, app.scr_hensu, 1007, 99999999);
                                                    }
                                                }
                                            }
                                            else if (app.shop_mode == 8)
                                            {
                                                // Mode 8 settles through kakin_dat_add and then
                                                // reports the last processed item, its count and
                                                // unitNum through analytics_item_req.
                                                kakin_dat_add(app, app.shop_all_price, 0);
                                                analytics_item_req(item_no, buy_num, unitNum);
                                            }
                                        }
                                        else
                                        {
                                            // Modes 0 and 1 settle through hen_gold_add. In mode 1
                                            // the total is still positive here, so the sale amount
                                            // is added.
                                            hen_gold_add(app, app.shop_all_price);
                                        }
                                        if (app.shop_mode == 8)
                                        {
                                            requestSaveKakinShop(app, false);
                                        }

                                        app.shop_all_price = 0;

                                        if (app.shop_mode == 0)
                                        {
                                            app.shop_sel_flg = 21;
                                        }
                                        else if (app.shop_mode == 1)
                                        {
                                            // After a weapon sale, del_have_wep_item_list is
                                            // called once more with -1 and 1, following the
                                            // per-entry calls made with 0. The lists are then
                                            // rebuilt from scratch, because the sold entries no
                                            // longer exist.
                                            if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                            {
                                                del_have_wep_item_list(app, -1, 1);
                                            }
                                            have_item_list_reset(app);

                                            app.mnuMax = 0;

                                            if (app.shop_sell_type == 0)
                                            {
                                                // A weapon slot at scr_hensu[1700 + j] counts as
                                                // occupied when it is not -1. have_item_list stores
                                                // slot numbers, which wep_sort_list then reorders.
                                                for (int j = 0; j < get_now_wep_have_max(app); j++)
                                                {
                                                    if (app.scr_hensu[1700 + j] != -1)
                                                    {
                                                        app.have_item_list[(int)app.mnuMax] = (short)j;
                                                        app.mnuMax += 1;
                                                    }
                                                }

                                                wep_sort_list(app, app.have_item_list, 0, (int)app.mnuMax);
                                                for (int j = 0; j < (int)app.mnuMax; j++)
                                                {
                                                    // In a slot value, the low byte plus 100 gives the
                                                    // item index used for prices and names, and bits 8
                                                    // to 15 give the id passed to get_wep_slot_num and
                                                    // get_wep_param.
                                                    int wepItem = (int)((ushort)(app.scr_hensu[1700 + (int)app.have_item_list[j]] & 255)) + 100;
                                                    app.shop_item_list[j] = (short)wepItem;
                                                    if (item_price_tbl[wepItem] >= 0)
                                                    {
                                                        // The sell price is half the table price plus 5% of
                                                        // that half for each slot reported. For example,
                                                        // table price 1000 with 2 slots gives 500 + 500 * 10
                                                        // / 100 = 550. A negative table price marks the
                                                        // weapon as unsellable (-1).
                                                        app.shop_price_list[j] = item_price_tbl[wepItem] / 2;

                                                        app.shop_price_list[j] += app.shop_price_list[j] * (get_wep_slot_num(app, (short)(app.scr_hensu[1700 + (int)app.have_item_list[j]] >> 8 & 255)) * 5) / 100;
                                                    }
                                                    else
                                                    {

                                                        app.shop_price_list[j] = -1;
                                                    }
                                                    app.shop_buy_num_list[j] = 0;
                                                }
                                                app.selOdr = 0;
                                            }
                                            else
                                            {
                                                // The item sell list is built in two passes. Item
                                                // ids 0 to 338 are listed when flag 660 + id is set
                                                // and bit 1 of item_dat_tbl[id][0] is clear. Item
                                                // ids 339 to 393 are listed when flag 600 + (id -
                                                // 339) is set. Each listed item sells for half its
                                                // table price, or -1 when the table price is
                                                // negative.
                                                for (int j = 0; j < 339; j++)
                                                {
                                                    if (app.scr_flg[660 + j] != 0 && (item_dat_tbl[j][0] & 1) == 0)
                                                    {
                                                        // japan chooses between the two name tables. The
                                                        // list rebuilt here shows these names in
                                                        // menu_one_page_data.
                                                        if (japan)
                                                        {
                                                            app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[j];
                                                        }
                                                        else
                                                        {

                                                            app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[j];
                                                        }
                                                        app.shop_item_list[(int)app.mnuMax] = (short)j;
                                                        if (item_price_tbl[j] >= 0)
                                                        {
                                                            app.shop_price_list[(int)app.mnuMax] = item_price_tbl[j] / 2;
                                                        }
                                                        else
                                                        {

                                                            app.shop_price_list[(int)app.mnuMax] = -1;
                                                        }
                                                        app.shop_buy_num_list[(int)app.mnuMax] = 0;

                                                        app.mnuMax += 1;
                                                    }
                                                }
                                                for (int j = 0; j < 55; j++)
                                                {
                                                    if (app.scr_flg[600 + j] != 0)
                                                    {
                                                        app.shop_item_list[(int)app.mnuMax] = (short)(j + 339);

                                                        if (japan)
                                                        {
                                                            app.menu_one_page_data[(int)app.mnuMax] = item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
                                                        }
                                                        else
                                                        {

                                                            app.menu_one_page_data[(int)app.mnuMax] = e_item_nam_tbl[(int)app.shop_item_list[(int)app.mnuMax]];
                                                        }
                                                        if (item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] >= 0)
                                                        {
                                                            app.shop_price_list[(int)app.mnuMax] = item_price_tbl[(int)app.shop_item_list[(int)app.mnuMax]] / 2;
                                                        }
                                                        else
                                                        {

                                                            app.shop_price_list[(int)app.mnuMax] = -1;
                                                        }
                                                        app.shop_buy_num_list[(int)app.mnuMax] = 0;

                                                        app.mnuMax += 1;
                                                    }
                                                }
                                            }
                                            // Keeps the visible page inside the shorter list. For
                                            // example, if mnuMax drops to 12 while menu_idx_start
                                            // is 12: 12 + 6 > 12, so the start becomes 12 / 6 * 6
                                            // = 12. That equals mnuMax, so it steps back to page
                                            // start 6 and the cursor moves back by one.
                                            if (app.mnuMax <= 6)
                                            {
                                                app.menu_idx_start = 0;
                                            }
                                            else
                                            {

                                                if ((short)(app.menu_idx_start + 6) > app.mnuMax)
                                                {

                                                    app.menu_idx_start = app.mnuMax / 6 * 6;

                                                    if (app.menu_idx_start == app.mnuMax)
                                                    {
                                                        app.menu_idx_start -= 6;

                                                        app.menu_csr -= 1;
                                                    }
                                                }
                                            }
                                            // The cursor is then pulled back until it is on an
                                            // existing entry. If the list is empty it is left
                                            // where it is.
                                            while (app.mnuMax > 0 && app.menu_csr >= app.mnuMax)
                                            {
                                                app.menu_csr -= 1;
                                            }
                                            app.shop_sel_flg = 22;
                                        }
                                        else if (app.shop_mode == 4)
                                        {
                                            app.shop_sel_flg = 24;
                                        }
                                        else if (app.shop_mode == 8)
                                        {
                                            app.shop_sel_flg = 28;
                                        }
                                    }
                                    else
                                    {
                                        if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                        {
                                            app.shop_sel_flg = 0;
                                        }
                                        else
                                        {
                                            app.shop_sel_flg = (sbyte)((int)app.shop_sel_flg - 10);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if ((app.joyTrg & 192L) != 0L)
                                {
                                    app.selAsk = (app.selAsk + 1) & 1;

                                    snd_req_sub(app, 23, 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A result screen waits for any bit in 17408 of joyTrg and then returns to
                        // the list.
                        if ((app.joyTrg & 17408L) != 0L)
                        {
                            app.sftKeyChg = 3;
                            snd_req_sub(app, 24, 1);
                            app.shop_sel_flg = 0;
                        }
                    }
                }
                else
                {
                    // sftKeyChg is 0 while the list is scrolling and 3 when it is still.
                    if (app.menu_pos_spd_x != 0)
                    {
                        app.sftKeyChg = 0;
                    }
                    else
                    {
                        app.sftKeyChg = 3;
                    }
                    // Start index of the last page. With 14 entries, 14 / 6 * 6 = 12. With exactly
                    // 12 entries the result 12 would be an empty page, so it becomes 6.
                    int lastPageStart = app.mnuMax / (short)pageSize * (short)pageSize;
                    if (lastPageStart == (int)app.mnuMax)
                    {
                        lastPageStart -= pageSize;
                    }
                    // A non-zero result from menu_flick_chk skips the page buttons. Result 2 jumps
                    // to the first page and result 3 to the last page.
                    touchRet = menu_flick_chk(app, (int)app.menu_idx_start, lastPageStart);
                    if (touchRet == 0)
                    {
                        // The page count rounds up, so 14 entries give (14 + 5) / 6 = 3 pages; the
                        // current page is menu_idx_start / 6. A positive return is a tapped page
                        // number plus 1. A different page starts a flick to it, and the current
                        // page only resets the touch state.
                        touchRet = page_window_touch_ctrl(app, 480, 184, pageTouchParamA, pageTouchParamB, ((int)app.mnuMax + pageSize - 1) / pageSize, (int)app.menu_idx_start / pageSize);
                        if (touchRet > 0)
                        {
                            if (touchRet - 1 != (int)app.menu_idx_start / pageSize)
                            {
                                snd_req_sub(app, 24, 1);
                                menu_flick_set(app, touchRet - 1, (int)app.menu_idx_start, pageSize, 0);
                            }
                            else
                            {

                                page_window_touch_init(app);
                            }
                        }
                    }
                    else
                    {
                        if (touchRet == 2)
                        {
                            menu_flick_set(app, 0, (int)app.menu_idx_start, pageSize, 1);
                        }
                        else
                        {
                            if (touchRet == 3)
                            {
                                menu_flick_set(app, lastPageStart / pageSize, (int)app.menu_idx_start, pageSize, 1);
                            }
                        }
                    }
                    // List selection is handled only when no flick or page tap happened in this
                    // pass.
                    if (touchRet == 0)
                    {

                        if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 4177920L) != 0L)
                        {
                            // A tap on a visible entry moves the cursor to it. A tap on the entry
                            // already under the cursor counts as a confirm.
                            int touchIdx = get_sc_key_idx(app.joyTrg & 4177920L) + (int)app.menu_idx_start;
                            if (app.menu_csr != touchIdx)
                            {
                                snd_req_sub(app, 23, 1);

                                app.menu_csr = touchIdx;
                            }
                            else
                            {

                                touchSel = 1;
                            }
                        }
                        if ((app.joyTrg & 1024L) != 0L || touchSel != 0)
                        {
                            // Confirm does nothing on an empty list.
                            if (app.mnuMax > 0)
                            {

                                // A direct tap on an item takes the weapon sell list off the bulk
                                // row, so the tap acts on that item and not on the bulk group.
                                if (touchSel == 1 && app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0)
                                {
                                    app.selOdr = 0;
                                }
                                if (app.shop_mode == 1 && app.shop_sell_type == 0 && (app.selOdr != 0 || touchSel == 10))
                                {
                                    // Group 0 marks every unmarked, sellable weapon whose
                                    // get_wep_param value 14 is 0, and adds each price to the
                                    // total. Group 1 goes to confirmation state 12, but only when
                                    // something is marked (total above 0).
                                    if (app.selGrp == 0)
                                    {
                                        if (app.mnuMax > 0)
                                        {

                                            snd_req_sub(app, 24, 1);

                                            for (int j = 0; j < (int)app.mnuMax; j++)
                                            {
                                                if (app.shop_price_list[j] >= 0)
                                                {
                                                    int wepId;
                                                    // have_item_list values of 150 and above are read
                                                    // from scr_hensu[1694 + value - 150]. Lower values
                                                    // are slot numbers, and their weapon id is the high
                                                    // byte of the slot.
                                                    if (app.have_item_list[j] >= 150)
                                                    {
                                                        wepId = app.scr_hensu[1694 + (int)(app.have_item_list[j] - 150)];
                                                    }
                                                    else
                                                    {

                                                        wepId = (int)((ushort)(app.scr_hensu[1700 + (int)app.have_item_list[j]] >> 8 & 255));
                                                    }
                                                    if (get_wep_param(app, (short)wepId, 14) == 0 && app.shop_buy_num_list[j] == 0)
                                                    {
                                                        app.shop_buy_num_list[j] = 1;

                                                        app.shop_all_price += app.shop_price_list[j];
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (app.selGrp == 1)
                                        {
                                            if (app.shop_all_price > 0)
                                            {

                                                app.shop_sel_flg = 12;

                                                snd_req_sub(app, 24, 1);

                                                app.selMnu = 1;

                                                sel_ctrl_init(app, 1, app.selMnu, 2);
                                            }
                                        }
                                    }
                                }
                                else if (app.shop_mode == 8 && app.selOdr != 0)
                                {
                                    // In mode 8 with the bulk row active, confirm only sets bit
                                    // 17592186044416 in joyTrg for this pass and does nothing else
                                    // here.
                                    app.joyTrg |= 17592186044416L;
                                }
                                else
                                {
                                    // The shared path opens in two cases. Mode 0 needs the amount
                                    // at scr_hensu index 308 to cover one unit and room for the
                                    // item: fewer than 99 held for a normal item, or a free weapon
                                    // slot when bit 1 of its item_dat_tbl entry is set. Mode 1
                                    // needs a non-negative price.
                                    if (app.shop_mode == 0 && sint_cmp(app, app.scr_hensu, 308, app.shop_price_list[(int)app.menu_csr]) >= 0 && ((item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[(int)app.menu_csr], 0) < 99 || (item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) < get_now_wep_have_max(app)) || (app.shop_mode == 1 && app.shop_price_list[(int)app.menu_csr] >= 0))
                                    {
                                        int buyCnt = 0;
                                        if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                        {
                                            int wepId;
                                            if (app.have_item_list[(int)app.menu_csr] >= 150)
                                            {
                                                wepId = app.scr_hensu[1694 + (int)(app.have_item_list[(int)app.menu_csr] - 150)];
                                            }
                                            else
                                            {

                                                wepId = (int)((ushort)(app.scr_hensu[1700 + (int)app.have_item_list[(int)app.menu_csr]] >> 8 & 255));
                                            }
                                            // Weapon sell confirm toggles a mark on one weapon
                                            // (count 0 or 1) and keeps the total in step with it.
                                            // Weapons whose get_wep_param value 14 is not 0 cannot
                                            // be marked.
                                            if (get_wep_param(app, (short)wepId, 14) == 0)
                                            {
                                                snd_req_sub(app, 24, 1);

                                                if (app.shop_buy_num_list[(int)app.menu_csr] == 0)
                                                {
                                                    app.shop_buy_num_list[(int)app.menu_csr] = 1;

                                                    app.shop_all_price += app.shop_price_list[(int)app.menu_csr];
                                                }
                                                else
                                                {

                                                    app.shop_buy_num_list[(int)app.menu_csr] = 0;

                                                    app.shop_all_price -= app.shop_price_list[(int)app.menu_csr];
                                                }
                                            }
                                        }
                                        else
                                        {

                                            snd_req_sub(app, 24, 1);

                                            app.shop_buy_num_list[(int)app.menu_csr] = 1;

                                            // A roll starts at one unit, with the total set to one
                                            // unit's price and the selection on answer 1.
                                            app.shop_all_price = app.shop_price_list[(int)app.menu_csr];

                                            app.selMnu = 1;

                                            sel_ctrl_init(app, 1, app.selMnu, 2);
                                            if (app.shop_mode == 0)
                                            {
                                                app.shop_sel_flg = 1;

                                                int total = app.shop_all_price;
                                                buyCnt = (int)app.shop_buy_num_list[(int)app.menu_csr];
                                                // Counts how many units are affordable and fit. For
                                                // example, price 100, 350 available and none held:
                                                // the count becomes 2 when 200 fits and 3 when 300
                                                // fits, then stops because 400 does not. The roll
                                                // offers 1 to 3.
                                                while (sint_cmp(app, app.scr_hensu, 308, total + app.shop_price_list[(int)app.menu_csr]) >= 0 && ((item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[(int)app.menu_csr], 0) + buyCnt < 99 || (item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + buyCnt < get_now_wep_have_max(app)))
                                                {
                                                    buyCnt++;

                                                    total += app.shop_price_list[(int)app.menu_csr];
                                                }
                                                app.have_item_list_max = (short)buyCnt;
                                            }
                                            else
                                            {

                                                if (app.shop_mode == 1)
                                                {
                                                    app.shop_sel_flg = 2;

                                                    // When selling, the roll limit is the count returned
                                                    // by get_have_item_num with flag 1.
                                                    app.have_item_list_max = (short)get_have_item_num(app, app.shop_item_list[(int)app.menu_csr], 1);
                                                }
                                            }
                                            // The roll entries are the counts themselves, 1 up to
                                            // the limit. dram_roll_init is given the list and the
                                            // count after the cursor is reset to 0.
                                            for (int j = 0; j < (int)app.have_item_list_max; j++)
                                            {
                                                app.have_item_list[j] = (short)(j + 1);
                                            }

                                            app.itemIdxSta = 0;

                                            app.itemIdx = 0;

                                            dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                        }
                                    }
                                    else
                                    {
                                        // An item with a negative sell price opens a dialog, in
                                        // Japanese or English depending on japan, and does not
                                        // start a roll.
                                        if (app.shop_mode == 1 && app.shop_price_list[(int)app.menu_csr] < 0)
                                        {
                                            snd_req_sub(app, 24, 1);

                                            app.dialogFlg = 3;
                                            if (japan)
                                            {

                                                dialog(app, "このアイテムは売却できません！");
                                            }
                                            else
                                            {

                                                dialog(app, "Cannot sell!");
                                            }
                                        }
                                        else
                                        {
                                            // Mode 4 checks the value at scr_hensu index 255 in
                                            // place of index 308. Otherwise it builds its roll the
                                            // same way as mode 0, in state 4.
                                            if (app.shop_mode == 4 && sint_get(app, app.scr_hensu, 255) >= app.shop_price_list[(int)app.menu_csr] && get_have_item_num(app, app.shop_item_list[(int)app.menu_csr], 0) < 99)
                                            {

                                                int buyCnt = 0;

                                                app.shop_sel_flg = 4;

                                                snd_req_sub(app, 24, 1);

                                                app.selMnu = 1;

                                                sel_ctrl_init(app, 1, app.selMnu, 2);

                                                app.shop_buy_num_list[(int)app.menu_csr] = 1;

                                                app.shop_all_price = app.shop_price_list[(int)app.menu_csr];

                                                int total = app.shop_all_price;
                                                buyCnt = (int)app.shop_buy_num_list[(int)app.menu_csr];
                                                while (sint_get(app, app.scr_hensu, 255) >= total + app.shop_price_list[(int)app.menu_csr] && ((item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][0] & 1) == 0 && get_have_item_num(app, app.shop_item_list[(int)app.menu_csr], 0) + buyCnt < 99 || (item_dat_tbl[(int)app.shop_item_list[(int)app.menu_csr]][0] & 1) != 0 && get_have_wep_num(app) + buyCnt < get_now_wep_have_max(app)))
                                                {
                                                    buyCnt++;

                                                    total += app.shop_price_list[(int)app.menu_csr];
                                                }
                                                app.have_item_list_max = (short)buyCnt;

                                                for (int j = 0; j < (int)app.have_item_list_max; j++)
                                                {
                                                    app.have_item_list[j] = (short)(j + 1);
                                                }

                                                app.itemIdxSta = 0;

                                                app.itemIdx = 0;

                                                dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                            }
                                            else if (app.shop_mode == 8 && kakin_dat_get(app) >= app.shop_price_list[(int)app.menu_csr] && get_have_item_num(app, app.shop_item_list[(int)app.menu_csr], 0) < (int)kakin_item_para[(int)app.menu_csr, 4])
                                            {


                                                if (app.scr_hensu[99] != 0 || (int)app.menu_csr < kakin_item_para.GetLength(0))
                                                {
                                                    int buyCnt = 0;

                                                    app.shop_sel_flg = 8;

                                                    snd_req_sub(app, 24, 1);

                                                    app.selMnu = 1;

                                                    sel_ctrl_init(app, 1, app.selMnu, 2);

                                                    app.shop_buy_num_list[(int)app.menu_csr] = (short)unitNum;

                                                    app.shop_all_price = app.shop_price_list[(int)app.menu_csr];

                                                    int total = app.shop_all_price;
                                                    buyCnt = (int)app.shop_buy_num_list[(int)app.menu_csr];
                                                    // Steps in units of unitNum until kakin_dat_cmp goes
                                                    // negative or the column 4 limit is reached. For
                                                    // example, unitNum 5, price 10, nothing held and a
                                                    // balance accepted for 20 and 30 but not 40: buyCnt
                                                    // goes 5, 10, 15.
                                                    while (kakin_dat_cmp(app, total + app.shop_price_list[(int)app.menu_csr]) >= 0 && get_have_item_num(app, app.shop_item_list[(int)app.menu_csr], 0) + buyCnt < (int)kakin_item_para[(int)app.menu_csr, 4])
                                                    {
                                                        buyCnt += unitNum;

                                                        total += app.shop_price_list[(int)app.menu_csr];
                                                    }
                                                    // The roll holds buyCnt / unitNum entries, and each
                                                    // entry is a multiple of unitNum: with the example
                                                    // above, 5, 10 and 15.
                                                    app.have_item_list_max = (short)(buyCnt / unitNum);

                                                    for (int j = 0; j < (int)app.have_item_list_max; j++)
                                                    {
                                                        app.have_item_list[j] = (short)((j + 1) * unitNum);
                                                    }

                                                    app.itemIdxSta = 0;

                                                    app.itemIdx = 0;

                                                    dram_roll_init(2, 1, 300, 262, app.have_item_list, null, null, 300, 60, app.have_item_list_max, 5, -2, 2);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On the bulk row, bits 128 and 64 of joyCnt move between group 0 and
                            // group 1. Bit 1 leaves the row onto the entry at page start + 4, and
                            // bit 8 leaves it onto the page start.
                            if (app.shop_mode == 1 && app.shop_sell_type == 0 && app.selOdr != 0)
                            {
                                if ((app.joyCnt & 128L) != 0L)
                                {
                                    if (app.selGrp > 0)
                                    {
                                        app.selGrp -= 1;

                                        snd_req_sub(app, 23, 1);
                                    }
                                }
                                else
                                {
                                    if ((app.joyCnt & 64L) != 0L)
                                    {
                                        if (app.selGrp < 1)
                                        {
                                            app.selGrp += 1;

                                            snd_req_sub(app, 23, 1);
                                        }
                                    }
                                    else
                                    {
                                        if ((app.joyCnt & 1L) != 0L)
                                        {
                                            app.selOdr = 0;

                                            snd_req_sub(app, 23, 1);

                                            // Page start plus 4, moved back 2 at a time while it
                                            // is past the end. For example, start 6 with 9 entries
                                            // gives 10, then 8. Steps of 2 keep the cursor in the
                                            // same position within its pair.
                                            app.menu_csr = (short)(app.menu_idx_start + (short)pageSize - 2);
                                            while (app.menu_csr >= app.mnuMax)
                                            {
                                                app.menu_csr -= 2;
                                            }
                                        }
                                        else
                                        {
                                            if ((app.joyCnt & 8L) != 0L)
                                            {
                                                app.selOdr = 0;

                                                snd_req_sub(app, 23, 1);

                                                app.menu_csr = app.menu_idx_start;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (app.shop_mode == 8 && app.selOdr != 0)
                                {
                                    if ((app.joyCnt & 1L) != 0L)
                                    {
                                        app.selOdr = 0;

                                        snd_req_sub(app, 23, 1);

                                        app.menu_csr = (short)(app.menu_idx_start + (short)pageSize - 2);
                                        while (app.menu_csr >= app.mnuMax)
                                        {
                                            app.menu_csr -= 2;
                                        }
                                    }
                                    else
                                    {
                                        if ((app.joyCnt & 8L) != 0L)
                                        {
                                            app.selOdr = 0;

                                            snd_req_sub(app, 23, 1);

                                            app.menu_csr = app.menu_idx_start;
                                        }
                                    }
                                }
                                else
                                {
                                    // The cursor before item_csr_ctrl3 is kept, so the code can
                                    // tell when a press in bits 9 did not move the cursor.
                                    int menu_csr = (int)app.menu_csr;

                                    item_csr_ctrl3(app, 3, (int)app.mnuMax, 2, ref app.menu_csr, ref app.menu_idx_start);
                                    if (app.shop_mode == 1 && app.shop_sell_type == 0)
                                    {
                                        // In the weapon sell list, a bit 1 or bit 8 press that
                                        // leaves the cursor where it was switches to the bulk row
                                        // in group 0 and keeps the old cursor.
                                        if (app.mnuMax > 0 && (app.joyCnt & 9L) != 0L && menu_csr == (int)app.menu_csr)
                                        {

                                            if (menu_csr == (int)app.menu_csr)
                                            {

                                                snd_req_sub(app, 23, 1);
                                            }
                                            app.selOdr = 1;

                                            app.selGrp = 0;
                                            app.menu_csr = (short)menu_csr;
                                        }
                                    }
                                    else
                                    {
                                        if (app.shop_mode == 8)
                                        {
                                            if (app.mnuMax > 0 && (app.joyCnt & 9L) != 0L && menu_csr == (int)app.menu_csr)
                                            {

                                                if (menu_csr == (int)app.menu_csr)
                                                {

                                                    snd_req_sub(app, 23, 1);
                                                }
                                                app.selOdr = 1;

                                                app.menu_csr = (short)menu_csr;
                                            }
                                        }
                                        else
                                        {
                                            // In the other modes, a press that leaves the cursor
                                            // where it was jumps it. Bit 1 adds 4 and then falls
                                            // back by 2 until it is on an entry. Bit 8 moves it to
                                            // the page start in the same position within its pair
                                            // (menu_csr % 2).
                                            if (menu_csr == (int)app.menu_csr)
                                            {
                                                if (app.mnuMax > 0)
                                                {
                                                    if ((app.joyCnt & 1L) != 0L)
                                                    {

                                                        snd_req_sub(app, 23, 1);

                                                        app.menu_csr += (short)pageSize - 2;
                                                        while (app.menu_csr >= app.mnuMax)
                                                        {
                                                            app.menu_csr -= 2;
                                                        }
                                                    }
                                                    else
                                                    {

                                                        if ((app.joyCnt & 8L) != 0L)
                                                        {

                                                            snd_req_sub(app, 23, 1);

                                                            app.menu_csr = app.menu_idx_start + app.menu_csr % 2;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The page start is kept so a plain flick can move the cursor by the same
                    // amount.
                    int prevStart = (int)app.menu_idx_start;

                    touchRet = menu_flick_ctrl(app, ref app.menu_idx_start, pageSize);
                    if (touchRet != 0)
                    {
                        // A pending jump from menu_flick_set sets the page start and the cursor
                        // together, and a separate jump cursor wins if one is set. Both jump
                        // fields are then reset to -1.
                        if (app.menu_flick_jump_idx >= 0)
                        {

                            app.menu_csr = (app.menu_idx_start = app.menu_flick_jump_idx);
                            if (app.menu_flick_jump_csr >= 0)
                            {
                                app.menu_csr = app.menu_flick_jump_csr;
                            }
                            app.menu_flick_jump_idx = -1;

                            app.menu_flick_jump_csr = -1;
                        }
                        else
                        {

                            // Without a jump, the cursor moves by the change in page start, so it
                            // keeps its place on the page.
                            app.menu_csr += (short)((int)app.menu_idx_start - prevStart);
                        }
                        // Once the list scrolls, the cursor is clamped to the last entry if it
                        // moved past the end.
                        if (app.menu_csr >= app.mnuMax)
                        {
                            app.menu_csr = (short)(app.mnuMax - 1);
                        }
                    }
                }
            }
        }


    }


    /// <summary>
    /// Moves back one page and wraps from the first page to the last. For example, with max 14, 6
    /// per page, start 0 and cursor 2: the start becomes 12 and the cursor 2 + 12 = 14, which is
    /// clamped to 13. With max 12 the page start would be 12, an empty page, so start 6 is used and
    /// the cursor becomes 8.
    /// </summary>
    private void menu_page_up(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max)
    {
        if (menu_start - menu_show_max < 0)
        {

            menu_start = menu_max / menu_show_max * menu_show_max;

            if (menu_start == menu_max)
            {

                menu_start = menu_max - menu_show_max;

                menu_csr = menu_csr + (menu_max - menu_show_max) / menu_show_max * menu_show_max;
            }
            else
            {

                menu_csr = menu_csr + menu_max / menu_show_max * menu_show_max;
            }
            if (menu_csr >= menu_max)
            {

                menu_csr = menu_max - 1;
            }
        }
        else
        {

            // Not on the first page, so the start and the cursor move back together by one page.
            menu_start = menu_start - menu_show_max;

            menu_csr = menu_csr - menu_show_max;
        }


    }


    /// <summary>
    /// Moves forward one page and wraps from the last page to the first, keeping the cursor's
    /// offset within its page. For example, with start 12, 6 per page and cursor 13 at max 14, the
    /// start becomes 0 and the cursor 13 % 6 = 1.
    /// </summary>
    private void menu_page_down(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max, int menu_xlen)
    {
        if (menu_start + menu_show_max >= menu_max)
        {

            menu_start = 0;

            menu_csr = menu_csr % menu_show_max;
        }
        else
        {

            menu_start = menu_start + menu_show_max;

            menu_csr = menu_csr + menu_show_max;
            // A cursor past the end goes to the first column of the last row. For example, max 10
            // and menu_xlen 2: cursor 11 becomes 9 / 2 * 2 = 8.
            if (menu_csr >= menu_max)
            {

                menu_csr = (menu_max - 1) / menu_xlen * menu_xlen;
            }
        }


    }


    /// <summary>
    /// Draws the background when bcol is not -1 and handles one pass of input for a short vertical
    /// menu. It returns the cursor index when an entry is confirmed and -1 otherwise. Cursor
    /// movement is left to menu_pos_spd_x, or to menu_flick_set when wrapping.
    /// </summary>
    private int menu_proc(gameSystem.GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
    {
        int touchSel = 0;

        int ret = -1;
        if (bcol != -1)
        {

            __setColor(app, bcol);

            _fillRect(x, y, sizex, sizey);
        }

        // Input is ignored while a dialog is open, while the menu is empty, or while it is still
        // moving.
        if (app.dialogFlg == 0 && max > 0 && app.menu_pos_spd_x == 0)
        {

            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 3932160L) != 0L)
            {
                // Touch keys in mask 3932160 map to entries, with 4 subtracted from the key index.
                // A tap on a new entry moves the cursor there, and a tap on the current entry
                // confirms it.
                int touchIdx = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 3932160L) - 4;
                if (app.menu_csr != touchIdx)
                {

                    app.menu_csr = touchIdx;

                    snd_req_sub(app, 23, 1);
                }
                else
                {

                    touchSel = 1;
                }
            }
            if ((app.joyTrg & 1024L) != 0L || touchSel != 0)
            {

                snd_req_sub(app, 24, 1);

                return (int)app.menu_csr;
            }
            // Moving up from index 0 wraps to index 4 through menu_flick_set. Otherwise a speed of
            // 1 is set and the move is left to the motion handler. Moving down mirrors this,
            // wrapping from 4 to 0 with a speed of -1.
            if ((app.joyCnt & 128L) != 0L || (app.joyTrg & 4096L) != 0L)
            {

                snd_req_sub(app, 23, 1);
                if (app.menu_csr == 0)
                {

                    menu_flick_set(app, 4, (int)app.menu_csr, 1, 1);
                }
                else
                {

                    app.menu_pos_add_x = 0;

                    app.menu_pos_spd_x = 1;
                }
            }
            else
            {
                if ((app.joyCnt & 64L) != 0L || (app.joyTrg & 8192L) != 0L)
                {

                    snd_req_sub(app, 23, 1);
                    if (app.menu_csr == 4)
                    {

                        menu_flick_set(app, 0, (int)app.menu_csr, 1, 1);
                    }
                    else
                    {

                        app.menu_pos_add_x = 0;

                        app.menu_pos_spd_x = -1;
                    }
                }
            }
        }

        return ret;
    }
}
