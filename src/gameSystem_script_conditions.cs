public partial class gameSystem
{

    /// <summary>
    /// Resets every message-window field on app to its idle state, after first copying any script
    /// message still present into the bk_ fields. The start position and msgFlg come from two-entry
    /// tables indexed by scr_hensu[7], so that value must be 0 or 1 or the lookup throws
    /// IndexOutOfRangeException.
    /// </summary>
    private void scr_msg_clr(gameSystem.GameLib app)
    {
        int i;
        int[] msg_x_tbl = new int[]
	{
		64,
		76
	};
        int[] msg_y_tbl = new int[]
	{
		186,
		191
	};
        short[] msg_flg_tbl = new short[]
	{
		1544,
		1072
	};
        app.bk_scr_msg_up_flg = 0;
        app.bk_scr_msg_user_x = -1;
        app.bk_scr_msg_user_y = -1;
        this.msg_skip_wait = 5;
        this.msg_show_flg = 0;
        app.scr_msg_draw_cnt_old = 0;
        app.scr_msg_draw_cnt = 0;
        app.scr_msg_record = 0;
        app.scr_msg_draw_chk = 0;
        app.scr_msg_draw_flg_cnt = 0;
        app.scr_msg_draw_flg_cnt_max = 0;
        for (i = 0; i < 4; i++)
        {
            app.now_scr_msg[i] = string.Empty;
            app.save_now_scr_msg[i] = string.Empty;
            app.scr_keep_msg_line[i] = 0;
            app.scr_msg_draw_flg[i] = 0;
        }
        for (i = 0; i < 3; i++)
        {
            app.bk_scr_msg[i] = string.Empty;
            app.bk_a_msg[i] = string.Empty;
            // Only slots that are not null are backed up. The loop ends by setting each slot to
            // string.Empty, so a second call right after this one backs up empty strings over the
            // earlier copies. The up flag and user position are copied for every non-null slot, so
            // the values kept are the ones read on the last such slot.
            if (app.scr_msg[i] != null)
            {
                app.bk_scr_msg[i] = app.scr_msg[i];
                // a_msg[i] is read here before it is emptied further down; reversing that order
                // would back up empty text.
                app.bk_a_msg[i] = app.a_msg[i].ToString();
                app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
                app.bk_scr_msg_user_x = app.scr_msg_user_x;
                app.bk_scr_msg_user_y = app.scr_msg_user_y;
            }
            app.scr_msg[i] = string.Empty;
            app.scr_msg_cnt[i] = 0;
        }
        this.fukidasi_ctrl(app, 254);
        app.scr_msg_put_cnt = 0;
        app.scr_msg_cnt_max = 0;
        app.rnd_line_sta = 10;
        app.rnd_line_end = 0;
        app.rnd_idx = -1;
        app.can_idx = -1;
        app.kaiwa_sel_flg = 0;
        app.sel_cnt = 0;
        // Chained assignment: uin_cnt_max, uin_cnt and sel_idx all become 0.
        app.sel_idx = (app.uin_cnt = (app.uin_cnt_max = 0));
        app.scr_msg_wait_cnt = 0;
        app.scr_msg_wait = 0;
        app.scr_msg_line = 0;
        app.scr_msg_x = msg_x_tbl[(int)app.scr_hensu[7]];
        app.scr_msg_y = msg_y_tbl[(int)app.scr_hensu[7]];
        app.uin_posi[0][2] = 0;
        app.msgFlg = msg_flg_tbl[(int)app.scr_hensu[7]];
        app.cur_center_flg = 0;
        app.cur_msg_len = 0;
        app.msg_null_flg = 1;
        app.scr_msg_up_flg = 0;
        // Setting Length to 0 empties each a_msg buffer in place rather than replacing it. Its
        // text was already saved into bk_a_msg in the loop above.
        app.a_msg[0].Length = 0;
        app.a_msg[1].Length = 0;
        app.a_msg[2].Length = 0;
        app.sync_time = 90;
        app.scr_yad_flg = 0;
        app.scr_tp_add_flg = 0;
        app.scr_font_size = -1;
        app.scr_msg_user_x = -1;
        app.scr_work32 = 0;
        app.scr_msg_sel_wait = 0;
        i = 0;
        // Walks the full array length, so the reset covers the array whatever size it was created
        // with.
        while (i < app.tbox_wep_param.Length)
        {
            app.tbox_wep_param[i] = 0;
            i++;
        }
        app.bup_all_clr_flg = 0;
    }

    /// <summary>
    /// Returns script variable hensu_no, except that a few variable numbers are computed from live
    /// game state instead of read from scr_hensu. num is used only by the 241 case. Every result
    /// goes to chk_hensu for comparison.
    /// </summary>
    private int hensu_chk_data_get(gameSystem.GameLib app, int hensu_no, int num)
    {
        int value = (int)app.scr_hensu[hensu_no];
        switch (hensu_no)
        {
            // 1 when the weapon count has reached or passed the current carry limit, else 0.
            case 34:
                value = 0;
                if (this.get_have_wep_num(app) >= this.get_now_wep_have_max(app))
                {
                    value = 1;
                }
                break;
            case 44:
                {
                    // order starts as the indices 0 to 4 into scr_hensu[39..43] and is
                    // bubble-sorted so the largest value comes first. A swap happens only when the
                    // earlier value is strictly smaller, so ties keep the lower index ahead.
                    int[] order = new int[]
				{
					0,
					1,
					2,
					3,
					4
				};
                    int border = 185;
                    int count = order.Length;
                    int i = 0;
                    while (i < count - 1)
                    {
                        for (int j = count - 1; j > i; j--)
                        {
                            int cur = (int)app.scr_hensu[39 + order[j]];
                            int prev = (int)app.scr_hensu[39 + order[j - 1]];
                            if (prev < cur)
                            {
                                int tmp = order[j];
                                order[j] = order[j - 1];
                                order[j - 1] = (int)((short)tmp);
                            }
                        }
                        i++;
                    }
                    // The threshold rises from 185 to 200 while scr_flg[187] is nonzero.
                    if (app.scr_flg[187] != 0)
                    {
                        border = 200;
                    }
                    // Example: scr_hensu[39..43] = 100, 190, 190, 50, 0 sorts to order 1, 2, 0, 3,
                    // 4. Since 190 >= 185 the result is 1, but with scr_flg[187] set the border is
                    // 200 and the result is 99.
                    if ((int)app.scr_hensu[39 + order[0]] >= border)
                    {
                        value = order[0];
                    }
                    else
                    {
                        value = 99;
                    }
                    break;
                }
            // Membership test over scr_hensu[269..274]: the result equals num when any of the six
            // holds it, else -1. So mode 247 in chk_hensu asks whether num is in that list.
            case 241:
                value = -1;
                for (int i = 0; i < 6; i++)
                {
                    if ((int)app.scr_hensu[269 + i] == num)
                    {
                        value = num;
                        break;
                    }
                }
                break;
            case 242:
                // Uses the player's facing from gchr_muki, masked to its low 8 bits. When
                // scr_hensu[242] already equals the facing, the stored value is kept unchanged.
                if (value != (int)app.gchr_muki[(int)app.plyIdx])
                {
                    value = ((int)app.gchr_muki[(int)app.plyIdx] & 255);
                }
                break;
            // 1 when ad_disable_chk returns true, 0 otherwise.
            case 32:
                value = 1;
                if (!this.ad_disable_chk())
                {
                    value = 0;
                }
                break;
        }
        return value;
    }

    /// <summary>
    /// Compares the value from hensu_chk_data_get against num using the relation chosen by mode. It
    /// returns 1 when the relation holds, and 0 when it fails or when mode is outside 246..251. The
    /// mode values are the same opcodes scr_action_chk_sub reads, passed through unchanged. For
    /// example, mode 248 with value 3 and num 5 returns 1 because 3 &lt; 5.
    /// </summary>
    private int chk_hensu(gameSystem.GameLib app, int hensu_no, int num, int mode)
    {
        int value = this.hensu_chk_data_get(app, hensu_no, num);
        switch (mode)
        {
            case 246:
                if (value != num)
                {
                    return 1;
                }
                break;
            case 247:
                if (value == num)
                {
                    return 1;
                }
                break;
            case 248:
                if (value < num)
                {
                    return 1;
                }
                break;
            case 249:
                if (value > num)
                {
                    return 1;
                }
                break;
            case 250:
                if (value <= num)
                {
                    return 1;
                }
                break;
            case 251:
                if (value >= num)
                {
                    return 1;
                }
                break;
        }
        return 0;
    }

    /// <summary>
    /// Stores cnt on app as item_chk_cnt before calling item_chk with mode 2, so it is already set
    /// when that call runs. Returns 1 only when item_chk's result equals param.
    /// </summary>
    private int chk_data(gameSystem.GameLib app, int chk_code, int param, int cnt)
    {
        int result = 0;
        app.item_chk_cnt = cnt;
        if (this.item_chk(app, chk_code, 2) == param)
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same comparison table as chk_hensu, but on scr_flg[flg_no] with modes 240..245: not equal,
    /// equal, less, greater, at most, at least. Unknown modes return 0.
    /// </summary>
    private int chk_flg(gameSystem.GameLib app, int flg_no, int num, int mode)
    {
        int value = (int)app.scr_flg[flg_no];
        switch (mode)
        {
            case 240:
                if (value != num)
                {
                    return 1;
                }
                break;
            case 241:
                if (value == num)
                {
                    return 1;
                }
                break;
            case 242:
                if (value < num)
                {
                    return 1;
                }
                break;
            case 243:
                if (value > num)
                {
                    return 1;
                }
                break;
            case 244:
                if (value <= num)
                {
                    return 1;
                }
                break;
            case 245:
                if (value >= num)
                {
                    return 1;
                }
                break;
        }
        return 0;
    }

    /// <summary>
    /// Runs the block scan with chk_mode 0, so the write opcodes and parameter collection in a
    /// passing block take effect.
    /// </summary>
    private int scr_action_chk(gameSystem.GameLib app, int start_idx, int base_size, int makFlg)
    {
        return this.scr_action_chk_sub(app, start_idx, base_size, makFlg, 0);
    }

    /// <summary>
    /// Interprets a byte-coded list of blocks. Each block starts with a header of base_size bytes
    /// whose first byte is the block code, then opcodes with operand bytes below 230. A 255, 254 or
    /// 230 ends the block and starts the next header; 254 ends the list. Each action checks ok
    /// where it stands, so it runs only if every earlier condition in the block passed. makFlg 0
    /// returns the first passing block or -1, makFlg 1 records every block and returns 0, and
    /// makFlg 2 resumes from scr_hensu[2].
    /// </summary>
    private int scr_action_chk_sub(gameSystem.GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
    {
        int other_chr = 0;
        int hit = 0;
        int kind;
        int mak_all = 0;
        // Negative start values are taken as unsigned 16-bit, so -2 becomes 65534.
        start_idx = (int)((ushort)start_idx);
        app.set_par_flg = 0;
        app.makFlgCnt = 0;
        app.makWorpCnt = 0;
        app.makMstCnt = (app.makObjCnt = 0);
        app.makMedalCnt = 0;
        // Resume mode takes its start from the low 16 bits of scr_hensu[2]. other_chr is set when
        // scr_hensu[11] is neither the player index nor 200; then every block needs a character
        // hit before it can pass.
        if (makFlg == 2)
        {
            start_idx = ((int)app.scr_hensu[2] & 65535);
            app.scr_hensu[3] = 0;
            if (app.scr_hensu[11] != app.plyIdx && app.scr_hensu[11] != 200)
            {
                other_chr = 1;
            }
        }
        int blk_idx = start_idx;
        int blk_code = this.get_byte_code(app, start_idx);
        // In resume mode, a 254 at the saved position means the list was finished on the previous
        // call. The position is reset to 0, so the next call starts at index 0.
        if (makFlg == 2 && blk_code == 254)
        {
            app.scr_hensu[2] = 0;
            return -1;
        }
        int ok = 1;
        int skip = 0;
        // skip is set when the byte after the block code is 13 while scr_flg[2] is nonzero. It
        // blocks write opcodes 232 to 235 in that block, but not its conditions or opcode 236.
        if (this.get_byte_code(app, start_idx + 1) == 13 && app.scr_flg[2] != 0)
        {
            skip = 1;
        }
        start_idx += base_size;
        while (true)
        {
            int code = this.get_byte_code(app, start_idx);
            if (code == 255 || code == 254 || code == 230)
            {
                // For another character (other_chr), a block that passed its conditions still
                // fails unless opcode 238, or a 232 reset, set hit inside it. hit is then cleared
                // for the next block.
                if (ok == 1 && other_chr == 1 && hit == 0)
                {
                    ok = 0;
                }
                hit = 0;
                // A failed block, unless it ends at 254, and any block in record mode move on to
                // the next header; otherwise the scan stops here.
                if (makFlg == 1 || (ok == 0 && code != 254))
                {
                    if (makFlg == 1)
                    {
                        // A 230-coded block is stored only when mak_all is nonzero or the upper
                        // nibble of its fourth header byte is 13. Nibble 13 goes to makWorpIdx, 1
                        // to makMstIdx and any other value to makObjIdx. Failed blocks are stored
                        // as 0 rather than skipped.
                        if (blk_code == 230)
                        {
                            kind = this.get_byte_code(app, blk_idx + 3);
                            kind >>= 4;
                            if (mak_all != 0 || kind == 13)
                            {
                                if (kind == 13)
                                {
                                    app.makWorpIdx[app.makWorpCnt] = ((ok == 1) ? blk_idx : 0);
                                    app.makWorpCnt++;
                                }
                                else if (kind == 1)
                                {
                                    app.makMstIdx[app.makMstCnt] = ((ok == 1) ? blk_idx : 0);
                                    app.makMstCnt++;
                                }
                                else
                                {
                                    app.makObjIdx[app.makObjCnt] = ((ok == 1) ? blk_idx : 0);
                                    app.makObjCnt++;
                                }
                            }
                        }
                        else if (app.makFlgCnt < 180)
                        {
                            app.makFlgIdx[app.makFlgCnt] = ((ok == 1) ? blk_idx : 0);
                            app.makFlgCnt++;
                        }
                        if (code == 254)
                        {
                            return 0;
                        }
                    }
                    // The terminator just read becomes the new block's code, and start_idx moves
                    // past the new header by base_size.
                    ok = 1;
                    skip = 0;
                    if (this.get_byte_code(app, start_idx + 1) == 13 && app.scr_flg[2] != 0)
                    {
                        skip = 1;
                    }
                    blk_idx = start_idx;
                    start_idx += base_size;
                    blk_code = code;
                    mak_all = 0;
                }
                else
                {
                    if (makFlg == 2)
                    {
                        // Saves the terminator's position, which is the first byte of the next
                        // block, so the next resume-mode call starts there. When that byte is 254,
                        // the next call hits the reset above.
                        app.scr_hensu[2] = (short)start_idx;
                    }
                    // Reached for a passing block, or at 254 whatever ok is. At 254 with a failing
                    // last block the result is -1.
                    if (ok != 0)
                    {
                        return blk_idx;
                    }
                    return -1;
                }
            }
            else
            {
                // len counts the opcode plus its operands and is added to start_idx at the end.
                // Any code not handled below leaves len at 0, so only these opcodes may appear
                // inside a block.
                int len = 0;
                switch (code)
                {
                    case 252:
                    case 253:
                        {
                            // Flag list: 253 requires each listed flag to be 1 and 252 requires 0.
                            // Operands are read one step ahead, so each flag number is checked on
                            // the loop pass after it is read. Trace 253, 5, 7, 255: flag 5 is
                            // checked on pass two and flag 7 on pass three, where reading 255 ends
                            // the loop with len 3.
                            int flg_val = (code == 253) ? 1 : 0;
                            int flg_no = -1;
                            int next;
                            len = 1;
                            do
                            {
                                if (flg_no != -1)
                                {
                                    if (flg_val != 0)
                                    {
                                        // Flags 6 to 9 hold bits indexed by scr_flg[10]. Comparing
                                        // a flag with itself ORed with that bit passes only when
                                        // the bit is already set. For 252, flg_val stays 0, so
                                        // these flags must be wholly 0.
                                        if (flg_no >= 6 && flg_no <= 9)
                                        {
                                            flg_val = (int)app.scr_flg[flg_no] | 1 << app.scr_flg[10];
                                        }
                                        else
                                        {
                                            flg_val = 1;
                                        }
                                    }
                                    // Flags 54, 65 and 58 are compared with
                                    // world_flg_ride_map_get, using selector 1, 3 and 2, instead
                                    // of the scr_flg array.
                                    if (flg_no == 54)
                                    {
                                        if (this.world_flg_ride_map_get(app, 1) != flg_val)
                                        {
                                            ok = 0;
                                        }
                                    }
                                    else if (flg_no == 65)
                                    {
                                        if (this.world_flg_ride_map_get(app, 3) != flg_val)
                                        {
                                            ok = 0;
                                        }
                                    }
                                    else if (flg_no == 58)
                                    {
                                        if (this.world_flg_ride_map_get(app, 2) != flg_val)
                                        {
                                            ok = 0;
                                        }
                                    }
                                    else if ((int)app.scr_flg[flg_no] != flg_val)
                                    {
                                        ok = 0;
                                    }
                                }
                                next = this.get_byte_code(app, start_idx + len);
                                if (next < 230)
                                {
                                    flg_no = this.get_byte_code(app, start_idx + len);
                                    len++;
                                }
                            }
                            while (next < 230);
                            break;
                        }
                    case 240:
                    case 241:
                    case 242:
                    case 243:
                    case 244:
                    case 245:
                        {
                            // Operands are the flag number and the value; the opcode itself is the
                            // comparison mode passed to chk_flg.
                            int mode = code;
                            int flg_no = this.get_byte_code(app, start_idx + 1);
                            int val = this.get_byte_code(app, start_idx + 2);
                            if (this.chk_flg(app, flg_no, val, mode) == 0)
                            {
                                ok = 0;
                            }
                            len = 3;
                            break;
                        }
                    case 246:
                    case 247:
                    case 248:
                    case 249:
                    case 250:
                    case 251:
                        {
                            int mode = code;
                            int hensu_no = this.get_byte_code(app, start_idx + 1);
                            int val = this.get_byte_code(app, start_idx + 2);
                            // For variable 307 tested with equality, scr_hensu[307] is refreshed
                            // before the comparison. It is set from chk_event(app, 4,
                            // scr_hensu[299]) when scr_flg[230 + val] is 0, and to 9999 otherwise.
                            if (hensu_no == 307 && mode == 247)
                            {
                                if ((int)app.scr_flg[230 + val] == 0)
                                {
                                    app.scr_hensu[307] = (short)this.chk_event(app, 4, (int)app.scr_hensu[299]);
                                }
                                else
                                {
                                    app.scr_hensu[307] = 9999;
                                }
                            }
                            if (this.chk_hensu(app, hensu_no, val, mode) == 0)
                            {
                                ok = 0;
                            }
                            len = 3;
                            break;
                        }
                    case 239:
                        {
                            // Operands are a table number, an item number added to that table's
                            // base from item_base_tbl, and the expected result. A fifth byte below
                            // 230 is an optional count that makes the opcode 5 bytes instead of 4;
                            // otherwise the count is 1.
                            int cnt = 1;
                            int tbl_no = this.get_byte_code(app, start_idx + 1);
                            int item_no = this.get_byte_code(app, start_idx + 2);
                            int param = this.get_byte_code(app, start_idx + 3);
                            len = 4;
                            int opt = this.get_byte_code(app, start_idx + 4);
                            if (opt < 230)
                            {
                                cnt = opt;
                                len++;
                            }
                            if (this.chk_data(app, (int)this.item_base_tbl[tbl_no] + item_no, param, cnt) == 0)
                            {
                                ok = 0;
                            }
                            break;
                        }
                    case 237:
                    case 238:
                        {
                            // 237 tests scr_hensu[10] and 238 tests scr_hensu[11] against a list
                            // of character numbers. chkChrHit keeps the 0-based list position of
                            // the last match, or -1. The match result is applied only once the
                            // list ends, and 238 also sets hit for the other-character rule at
                            // block end.
                            if (code == 238)
                            {
                                hit = 1;
                            }
                            int chr_slot = code - 237;
                            int match = 0;
                            len = 1;
                            app.chkChrHit = -1;
                            while (true)
                            {
                                int chr_no = this.get_byte_code(app, start_idx + len);
                                if (chr_no < 230)
                                {
                                    if (app.scr_hensu[10 + chr_slot] == (short)chr_no)
                                    {
                                        match = 1;
                                        app.chkChrHit = len - 1;
                                    }
                                }
                                else
                                {
                                    if (ok != 0)
                                    {
                                        ok = match;
                                    }
                                    break;
                                }
                                len++;
                            }
                            break;
                        }
                    case 231:
                        {
                            int mode = this.get_byte_code(app, start_idx + 1);
                            bool in_pos = false;
                            len = 4;
                            // Coordinates are operand bytes scaled by 60 and tested against
                            // scr_hensu[294] and [295]. When mode's low nibble is 1 the test is an
                            // inclusive rectangle: x 2, y 3, w 1, h 1 accepts 120..180 by
                            // 180..240. Otherwise both coordinates must match exactly.
                            int pos_x = this.get_byte_code(app, start_idx + 2) * 60;
                            int pos_y = this.get_byte_code(app, start_idx + 3) * 60;
                            if ((mode & 15) == 1)
                            {
                                len = 6;
                                int area_w = this.get_byte_code(app, start_idx + 4) * 60;
                                int area_h = this.get_byte_code(app, start_idx + 5) * 60;
                                if ((int)app.scr_hensu[294] >= pos_x && (int)app.scr_hensu[294] <= pos_x + area_w && (int)app.scr_hensu[295] >= pos_y && (int)app.scr_hensu[295] <= pos_y + area_h)
                                {
                                    in_pos = true;
                                }
                            }
                            else if ((int)app.scr_hensu[294] == pos_x && (int)app.scr_hensu[295] == pos_y)
                            {
                                in_pos = true;
                            }
                            if (!in_pos)
                            {
                                ok = 0;
                            }
                            break;
                        }
                    case 236:
                        {
                            // Parameter list: makParCnt is cleared and set_par_flg set only while
                            // the block still passes. Values are stored as signed bytes, so 200
                            // becomes -56, and only in chk_mode 0.
                            if (ok != 0)
                            {
                                app.makParCnt = 0;
                                app.set_par_flg = 1;
                            }
                            len = 1;
                            while (true)
                            {
                                int par = this.get_byte_code(app, start_idx + len);
                                if (par >= 230)
                                {
                                    break;
                                }
                                if (chk_mode == 0 && ok != 0)
                                {
                                    app.makParDat[app.makParCnt] = (int)((sbyte)par);
                                    app.makParCnt++;
                                }
                                len++;
                            }
                            break;
                        }
                    case 235:
                        if (chk_mode == 0 && ok != 0 && skip == 0)
                        {
                            int flg_no = this.get_byte_code(app, start_idx + 1);
                            int val = this.get_byte_code(app, start_idx + 2);
                            // Flags 6 to 9 are treated as bit fields: a nonzero val sets bit
                            // scr_flg[10] and 0 clears it. For example, scr_flg[10] = 2 and
                            // scr_flg[7] = 1 with val 1 stores 5. Other flags take val directly.
                            if (flg_no >= 6 && flg_no <= 9)
                            {
                                if (val != 0)
                                {
                                    val = (int)app.scr_flg[flg_no] | 1 << app.scr_flg[10];
                                }
                                else
                                {
                                    val = (int)app.scr_flg[flg_no] & ~(1 << app.scr_flg[10]);
                                }
                            }
                            app.scr_flg[flg_no] = (sbyte)val;
                            app.chrMakChk = true;
                        }
                        len = 3;
                        break;
                    case 234:
                        if (chk_mode == 0 && ok != 0 && skip == 0)
                        {
                            // Writes the operand straight into scr_hensu and sets chrMakChk, like
                            // the flag write above.
                            int hensu_no = this.get_byte_code(app, start_idx + 1);
                            int val = this.get_byte_code(app, start_idx + 2);
                            app.scr_hensu[hensu_no] = (short)val;
                            app.chrMakChk = true;
                        }
                        len = 3;
                        break;
                    case 233:
                        if (chk_mode == 0 && ok != 0 && skip == 0)
                        {
                            int item_code = this.get_byte_code(app, start_idx + 1);
                            int val = this.get_byte_code(app, start_idx + 2);
                            // The item_chk return value is discarded here; val is passed as its
                            // mode argument.
                            this.item_chk(app, item_code, val);
                        }
                        len = 3;
                        break;
                    case 232:
                        {
                            // act selects the change applied to each listed character. 0 clears
                            // bit 16 of gchr_flg, resets the character, re-runs chr_idx_search at
                            // its position, sets map_rewrite_flg and sets hit. 1 sets the bits of
                            // 194, and 2 clears them, since -195 is the complement of 194.
                            // Operands are consumed even when the block fails or skip is set, so
                            // len still advances correctly.
                            int act = this.get_byte_code(app, start_idx + 1);
                            len = 2;
                            while (true)
                            {
                                int chr_no = this.get_byte_code(app, start_idx + len);
                                if (chr_no >= 230)
                                {
                                    break;
                                }
                                if (chk_mode == 0 && ok != 0 && skip == 0)
                                {
                                    if (act == 0)
                                    {
                                        app.gchr_flg[chr_no] = (short)((int)app.gchr_flg[chr_no] & -17);
                                        this.gchr_Reset(app, chr_no);
                                        this.chr_idx_search(app, chr_no, app.gchr_x[chr_no], app.gchr_y[chr_no], 1);
                                        app.map_rewrite_flg = 1;
                                        hit = 1;
                                    }
                                    else if (act == 1)
                                    {
                                        app.gchr_flg[chr_no] |= 194;
                                    }
                                    else if (act == 2)
                                    {
                                        app.gchr_flg[chr_no] = (short)((int)app.gchr_flg[chr_no] & -195);
                                    }
                                }
                                len++;
                            }
                            break;
                        }
                }
                start_idx += len;
            }
        }
    }

    /// <summary>
    /// Scans scr_data from start_idx for the first code equal to the low 8 bits of chk_dat. It
    /// returns -1 at the two-byte end marker, 255 followed by 252. The end test reads the raw next
    /// byte, while the match test uses get_scr_code.
    /// </summary>
    private int chk_scr_dat(gameSystem.GameLib app, int start_idx, int chk_dat)
    {
        int code;
        int target = chk_dat & 255;
        while ((code = this.get_scr_code(app, start_idx, 0)) != 255 || (int)(app.scr_data[start_idx + 1] & 255) != 252)
        {
            if (code == target)
            {
                return start_idx;
            }
            start_idx++;
        }
        return -1;
    }

    /// <summary>
    /// Finds the message label whose number is chknum or 9999 and returns the index just past it,
    /// or -1. A label is byte 92 (backslash), then ASCII digits, then a 0 byte; the matched number
    /// is stored in scr_now_chk_msg. Example: a backslash, '1', '2', 0 at start gives len 3, number
    /// 12 and a result of start + 4.
    /// </summary>
    private int chk_scr_msg(gameSystem.GameLib app, int start, int chknum)
    {
        int found = -1;
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty);
        app.scr_now_chk_msg = -1;
        // A negative start is read as an unsigned 16-bit index, as in scr_action_chk_sub.
        if (start < 0)
        {
            start = (int)((ushort)start);
        }
        do
        {
            start = this.chk_scr_dat(app, start, 92);
            if (start >= 0)
            {
                int len = 1;
                int code;
                stringBuilder.Length = 0;
                while (true)
                {
                    code = this.get_scr_code(app, start + len, 0);
                    if (code < 48 || code > 57)
                    {
                        break;
                    }
                    stringBuilder.Append((char)code);
                    len++;
                }
                // Only a digit run ended by a 0 byte counts. An empty run makes int.Parse throw,
                // and the catch turns it into 0; a number too large for int ends up as 0 the same
                // way.
                if (code == 0)
                {
                    try
                    {
                        code = int.Parse(stringBuilder.ToString());
                    }
                    catch (System.Exception)
                    {
                        code = 0;
                    }
                    stringBuilder.Length = 0;
                    // 9999 acts as a wildcard label that matches any searched number.
                    if (code == chknum || code == 9999)
                    {
                        found = start + len + 1;
                        app.scr_now_chk_msg = code;
                    }
                }
                // Moves one byte past this backslash, so a label that did not match is not found
                // again.
                start++;
            }
        }
        while (found == -1 && start >= 0);
        return found;
    }

    /// <summary>
    /// Parses one name=value pair of a parenthesized list in the script bytes from idx. The name
    /// goes to get_cmd, the value to get_dat and the resume position to str_num_idx. Returns 0 when
    /// another pair follows and 1 when the list ends at a backslash. From "(G=3,P=1)\" the first
    /// call reads G and 3 and stops at the comma; called there, it reads P and 1, passes ")" and
    /// returns 1.
    /// </summary>
    private int cmd_dat_get(gameSystem.GameLib app, sbyte[] str, int idx)
    {
        string text = string.Empty;
        int start = idx;
        app.str_num_idx = idx;
        app.str_end_cod = '\0';
        int state = 0;
        int result = 1;
        while (state < 4)
        {
            sbyte ch = str[idx];
            switch (state)
            {
                // Waits for "(" or ","; the increment after it leaves start one past the
                // delimiter.
                case 0:
                    if (ch == 40 || ch == 44)
                    {
                        start = idx;
                        state = 1;
                    }
                    start++;
                    break;
                case 1:
                    if (ch == 61)
                    {
                        app.get_cmd = this.sjis_to_unicode(str, start, idx - start);
                        start = idx + 1;
                        state = 2;
                    }
                    break;
                case 2:
                    // The value text keeps its closing "," or ")" byte and is passed to
                    // str_num_get along with ",)".
                    if (ch == 44 || ch == 41)
                    {
                        text = this.sjis_to_unicode(str, start, idx - start + 1);
                        app.get_dat = this.str_num_get(app, text, 0, ",)");
                        if (ch == 44)
                        {
                            app.str_num_idx = idx;
                            result = 0;
                            state = 4;
                        }
                        else
                        {
                            state = 3;
                        }
                    }
                    break;
                // After ")", a backslash ends the command. Another "(" starts a new group and
                // returns 0, so the caller keeps reading.
                case 3:
                    if (ch == 92)
                    {
                        app.str_num_idx = idx;
                        state = 4;
                    }
                    else if (ch == 40)
                    {
                        app.str_num_idx = idx;
                        state = 4;
                        result = 0;
                    }
                    break;
            }
            idx++;
        }
        return result;
    }

    /// <summary>
    /// Applies battle setup commands written as name=value pairs after the current message index.
    /// It loops cmd_dat_get until it reports the end, moving scr_msg_idx to each returned position.
    /// The wait-condition tables are reset first. W advances scr_btl_wait_idx before storing, so D,
    /// C and L apply to the most recent W and must follow it.
    /// </summary>
    private void msg_game_set(gameSystem.GameLib app)
    {
        this.btl_wait_jyoken_reset(app);
        app.scr_msg_idx += 1;
        app.scr_hensu[276] = 2;
        int last = 0;
        while (last == 0)
        {
            last = this.cmd_dat_get(app, app.scr_data, (int)app.scr_msg_idx);
            if (app.get_cmd == "G")
            {
                app.scr_hensu[277] = (short)app.get_dat;
            }
            else if (app.get_cmd == "P")
            {
                app.scr_hensu[317] = (short)app.get_dat;
            }
            else if (app.get_cmd == "F")
            {
                app.scr_btl_field = (short)app.get_dat;
            }
            else if (app.get_cmd == "W")
            {
                app.scr_btl_wait_idx += 1;
                app.scr_btl_wait[(int)app.scr_btl_wait_idx] = (short)app.get_dat;
            }
            else if (app.get_cmd == "D")
            {
                app.scr_btl_wait_dat[(int)app.scr_btl_wait_idx] = app.get_dat;
            }
            else if (app.get_cmd == "C")
            {
                app.scr_btl_wait_chr[(int)app.scr_btl_wait_idx] = (short)this.btl_chr_idx_get(app, app.get_dat);
            }
            else if (app.get_cmd == "L")
            {
                app.scr_btl_wait_label[(int)app.scr_btl_wait_idx] = app.get_dat;
            }
            else if (app.get_cmd == "K" || app.get_cmd == "TOP" || app.get_cmd == "NXT")
            {
                // Only values 210 to 223 set the queue position. K and TOP use slot 0 and NXT slot
                // 1, each moved one later when btl_pha is 5.
                if (app.get_dat >= 210 && app.get_dat <= 223)
                {
                    int chr_idx = this.btl_chr_idx_get(app, app.get_dat);
                    int pos = 0;
                    if (app.get_cmd == "NXT")
                    {
                        pos = 1;
                    }
                    if (app.btl_pha == 5)
                    {
                        pos++;
                    }
                    app.btl_que_chr_pos_ini[pos] = chr_idx;
                    this.btl_que_chr_pos_set(app, chr_idx, pos);
                }
            }
            else if (app.get_cmd == "COM")
            {
                switch (app.get_dat)
                {
                    case 4:
                        app.btl_tut_flg = 1;
                        app.scr_btl_sakusen_lock = 1;
                        break;
                    case 2:
                        app.scr_btl_sakusen_lock = 1;
                        break;
                    case 9:
                        app.btl_tut_flg = 0;
                        app.scr_btl_sakusen_lock = 0;
                        break;
                    case 3:
                        app.scr_btl_sakusen_lock = 0;
                        break;
                    case 5:
                    case 6:
                        app.btl_last_flg = (short)app.get_dat;
                        break;
                    case 7:
                        app.que_irekae_lock = 1;
                        break;
                }
            }
            else if (app.get_cmd == "US")
            {
                app.btl_skl_use_select = (short)app.get_dat;
            }
            else if (app.get_cmd == "ND")
            {
                // ND, OD and SC set the bit whose index is the battle character index from
                // btl_chr_idx_get; an index of 3 ORs in 8.
                int bit = this.btl_chr_idx_get(app, app.get_dat);
                app.btl_chr_no_death |= 1 << bit;
            }
            else if (app.get_cmd == "OD")
            {
                int bit2 = this.btl_chr_idx_get(app, app.get_dat);
                app.btl_chr_one_death |= 1 << bit2;
            }
            else if (app.get_cmd == "EC")
            {
                int btl_end_chr = this.btl_chr_idx_get(app, app.get_dat);
                app.btl_end_chr = btl_end_chr;
            }
            else if (app.get_cmd == "TGT")
            {
                int target = this.btl_chr_idx_get(app, app.get_dat);
                app.btl_eve_target = (short)target;
            }
            else if (app.get_cmd == "SC")
            {
                int bit3 = this.btl_chr_idx_get(app, app.get_dat);
                app.btl_menu_sel_chr |= 1 << bit3;
            }
            else if (app.get_cmd == "TK0US")
            {
                app.toki_btl_skl_use_select[0] = (short)app.get_dat;
            }
            else if (app.get_cmd == "TK1US")
            {
                app.toki_btl_skl_use_select[1] = (short)app.get_dat;
            }
            app.scr_msg_idx = (int)app.str_num_idx;
        }
        // The byte after the closing backslash decides how the message continues. 75 skips two
        // bytes. 69 stores the index in scr_msg_idx_mem and sets scr_msg_idx to -1, which
        // msg_jmp_chk restores when a jump on the same map is taken.
        int next_code = (int)(app.scr_data[app.scr_msg_idx + 1] & 255);
        if (next_code == 75)
        {
            app.scr_msg_idx += 2;
        }
        else if (next_code == 69)
        {
            app.scr_msg_idx_mem = app.scr_msg_idx;
            app.scr_msg_idx = -1;
        }
        // name_win_cod becomes 999 unless G set scr_hensu[277] to 5.
        if (app.scr_hensu[277] != 5)
        {
            app.name_win_cod = 999;
        }
        this.bup_set(app, 0, 3);
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }

    /// <summary>
    /// Turns a pending jump into a new script position. A branch chosen through msg_if_jyoken is
    /// first copied into the msg_jmp fields. A jump on the current map (scr_hensu[299]) then moves
    /// scr_msg_idx at once and may reposition the player. A jump to another map only fills the worp
    /// fields.
    /// </summary>
    private void msg_jmp_chk(gameSystem.GameLib app)
    {
        if (app.msg_if_jyoken != -1)
        {
            // Only branch 0 or 1 is used, and only when it is below msg_if_jmp_cnt and its label
            // is positive. A nonzero label address gives flag 3, a direct script index; otherwise
            // flag 1, a label search.
            if (app.msg_if_jyoken >= 0 && app.msg_if_jyoken <= 1 && app.msg_if_jyoken < app.msg_if_jmp_cnt && app.msg_if_jmp_lavel[app.msg_if_jyoken] > 0)
            {
                if (app.msg_if_jmp_lavel_adr[app.msg_if_jyoken] != 0)
                {
                    app.msg_jmp_flg = 3;
                }
                else
                {
                    app.msg_jmp_flg = 1;
                }
                app.msg_jmp_lavel = app.msg_if_jmp_lavel[app.msg_if_jyoken];
                app.msg_jmp_map = app.msg_if_jmp_map[app.msg_if_jyoken];
                app.msg_jmp_x = app.msg_if_jmp_x[app.msg_if_jyoken];
                app.msg_jmp_y = app.msg_if_jmp_y[app.msg_if_jyoken];
                app.msg_jmp_muki = app.msg_if_jmp_muki[app.msg_if_jyoken];
            }
            // The pending branch and input counters are cleared even when no jump was taken.
            app.msg_if_jyoken = -1;
            app.uin_sindo = (app.sel_idx = (app.uin_cnt = (app.uin_cnt_max = 0)));
        }
        if (app.msg_jmp_flg != 0)
        {
            if (app.msg_jmp_flg != 3)
            {
                // Labels 10000 to 10169 also select event number label - 10000, so 10005 gives 5.
                // flg_eve_sys_set is called with the previous scr_hensu[275] before it is
                // overwritten.
                int eve_no = app.msg_jmp_lavel - 10000;
                if (eve_no >= 0 && eve_no < 170)
                {
                    this.flg_eve_sys_set(app, (int)app.scr_hensu[275]);
                    app.map_msg_eve = (app.scr_hensu[275] = (short)eve_no);
                }
                app.scr_hensu[293] = (short)app.msg_jmp_lavel;
            }
            if (app.msg_jmp_map == (int)app.scr_hensu[299])
            {
                // -1 here comes from the 69 case in msg_game_set; the saved index is restored so
                // the search starts from a real position.
                if (app.scr_msg_idx == -1)
                {
                    app.scr_msg_idx = (int)app.scr_msg_idx_mem;
                }
                if (app.msg_jmp_flg == 3)
                {
                    app.scr_msg_idx = app.msg_jmp_lavel;
                }
                else if (app.msg_jmp_flg == 2)
                {
                    // Flag 2 searches from scr_hensu[306] and the other flags from the current
                    // index. chk_scr_msg returns -1 when no label matches, and that value is
                    // stored as is.
                    app.scr_msg_idx = this.chk_scr_msg(app, (int)app.scr_hensu[306], app.msg_jmp_lavel);
                }
                else
                {
                    app.scr_msg_idx = this.chk_scr_msg(app, (int)app.scr_msg_idx, app.msg_jmp_lavel);
                }
                if (app.msg_jmp_x >= 0)
                {
                    // Jump coordinates are scaled by 60, as in the position checks. x is set to -1
                    // afterwards, so the warp is applied once.
                    this.chara_worp(app, (short)(app.msg_jmp_x * 60), (short)(app.msg_jmp_y * 60), (sbyte)app.msg_jmp_muki);
                    app.msg_jmp_x = -1;
                }
                app.scr_hensu[293] = 9999;
            }
            else
            {
                // For another map the target goes into the worp fields with worpFlg 2, and
                // scr_hensu[293] keeps the label instead of being set to 9999.
                app.scr_hensu[6] = 6;
                app.worpPosX = app.msg_jmp_x * 60;
                app.worpPosY = app.msg_jmp_y * 60;
                app.worpMuki = (sbyte)app.msg_jmp_muki;
                app.worpMap = app.msg_jmp_map;
                app.worpFlg = 2;
                app.mes_worp_flg = 1;
            }
            app.msg_jmp_flg = 0;
            app.uin_sindo = (app.sel_idx = (app.uin_cnt = (app.uin_cnt_max = 0)));
        }
    }
}
