/*
 * Runs the monster book menu, which has two lists: the monster list and the companion list. Static
 * tables fix the book order, with negative numbers marking header rows. menu_zukan_init copies
 * that order into working arrays. Outside Japanese mode it drops the headers, sorts by English
 * name and adds headers again with name_insert. It then fills app.have_item_list,
 * menu_one_page_data and shop_price_list and registers the control, draw and return handlers with
 * add_menu. menu_zukan_ctrl reads app.joy and app.joyTrg to move the cursor, jump to headers or
 * marked rows, open the skill or map screens, and swap or dispatch a companion. Between calls the
 * menu state lives in app.selUse, selGrp, selAsk, selOdr and genCnt.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class gameSystem {
    // 図鑑の表示用の並び (menu_zukan_init が作る)
    private short[] mon_zukan_narabi_tbl_w;
    /// <summary>
    /// Count of rows in mon_zukan_narabi_tbl_w that menu_zukan_init and the list fill treat as
    /// valid. Outside Japanese mode it is set again at the end of the headword pass.
    /// </summary>
    private int mon_zukan_narabi_tbl_w_len;
    /// <summary>
    /// Row positions of header rows in the working order. menu_zukan_ctrl searches these when the
    /// header-jump action runs.
    /// </summary>
    private short[] mon_zukan_atama_tbl_w;
    private int mon_zukan_atama_tbl_w_len;
    /// <summary>
    /// Working copy of the companion order. Every entry in otomon_zukan_narabi_tbl is 0 or more, so
    /// both language branches keep all 38.
    /// </summary>
    private short[] otomon_zukan_narabi_tbl_w;
    private int otomon_zukan_narabi_tbl_w_len;

    // ともモン 36, 37 の大きな絵 (1404 から 体と表情 0..4 の 6 枚, 1 枚 6 個)
    private short[]  bup12_ptn = new short[6 * 6];
    private short[]  bup13_ptn = new short[6 * 6];
    // 図鑑の並び: 見出し -2-n (n = zukan_kasira_str の番号) に続けてその行のモンスター番号
    private short[] mon_zukan_narabi_tbl = mon_zukan_narabi_make();
    // 見出しの行位置 (日本語)
    private short[] mon_zukan_atama_tbl = mon_zukan_atama_make();
    // ともモン図鑑の並び (0..37)
    private short[] otomon_zukan_narabi_tbl = mon_zukan_seq_make(0, 38);
    // 図鑑のカメラ { 位置 x, y, z, 角度 x, y, z, 画角 } (行 0 を使う)
    private float[,] zukan_cam_tbl = { { 0f, 1f, -5f, 5f, 0f, 0f, 30f } };
    // モンスター (番号の下位 8 ビット) ごとのカメラ位置 { x, y }
    private float[,] zukan_mon_cam_tbl = fill_tbl2(256, new float[] { 0f, 1f });
    // モンスターごとの表示倍率 { x, y }
    private float[,] mon_zukan_scale_tbl = fill_tbl2(256, new float[] { 1.5f, 1.5f });
    
    // 敵モデルのアニメーション名 (0 待機, 2 攻撃): 名前は失われた、anime_name_tbl と同じ番号順の名前 (Animation が名前で探す)
    private string[] emy_anime_name_tbl = { "0", "1", "2", "3", "4" };
    
    // モンスター名 (グループ番号 0..999): 名前は失われた、名前不明の印
    private static readonly string[] monster_name_tbl = fill_tbl(1000, "？？？");
    /// <summary>
    /// English names, used outside Japanese mode for the sort, for display, and for the first
    /// letter that chooses a headword.
    /// </summary>
    private static readonly string[] e_monster_name_tbl = fill_tbl(1000, "???");

    // 図鑑に載るモンスター数 (見出し 1 つに 30 体)
    private const int MON_ZUKAN_NUM = 360;

    /// <summary>
    /// Returns num consecutive values from start. For example, (0, 38) gives 0 through 37, and num
    /// 0 gives an empty array.
    /// </summary>
    private static short[] mon_zukan_seq_make(int start, int num) {
      short[] ret = new short[num];
      for (int i = 0; i < num; ++i)
        ret[i] = (short) (start + i);
      return ret;
    }

    private static short[] mon_zukan_narabi_make() {
      // per uses integer division, so any remainder of MON_ZUKAN_NUM over the header count is left
      // out of the order.
      int per = MON_ZUKAN_NUM / zukan_kasira_str.Length;
      List<short> list = new List<short>();
      for (int i = 0; i < zukan_kasira_str.Length; ++i) {
        // Each block is one header marker -2-i followed by per monster numbers. With 30 per
        // header, row 0 is -2, rows 1 to 30 are monsters 0 to 29, and row 31 is -3.
        list.Add((short) (-2 - i));
        list.AddRange(mon_zukan_seq_make(i * per, per));
      }
      return list.ToArray();
    }

    private static short[] mon_zukan_atama_make() {
      int per = MON_ZUKAN_NUM / zukan_kasira_str.Length;
      short[] ret = new short[zukan_kasira_str.Length];
      for (int i = 0; i < ret.Length; ++i)
        ret[i] = (short) (i * (per + 1));
      return ret;
    }


    
    private void menu_zukan_init(GameLib app)
    {
      // Puts the cursor at the top and clears selUse, selGrp, selAsk and selOdr, so the menu opens
      // in plain list browsing with no dialog or sub-selection active.
      app.itemIdx = 0;
      app.itemIdxSta = 0;
      app.have_item_list_max = 0;
      app.genCnt = 0;
      app.selAsk = 0;
      app.selGrp = 0;
      app.selUse = 0;
      app.selOdr = 0;
      app.zukan_draw_chg_time = 0;
      this.mon_zukan_narabi_tbl_w = null;
      this.mon_zukan_narabi_tbl_w_len = 0;
      this.mon_zukan_narabi_tbl_w = new short[this.mon_zukan_narabi_tbl.Length];
      int narabi_cnt = 0;
      // Japanese mode keeps every row, headers included. Other modes keep only rows of 0 or more,
      // which drops the header markers so the list can be re-sorted by name.
      for (int index = 0; index < this.mon_zukan_narabi_tbl.Length; ++index)
      {
        if (gameSystem.japan)
        {
          this.mon_zukan_narabi_tbl_w[narabi_cnt] = this.mon_zukan_narabi_tbl[index];
          ++narabi_cnt;
        }
        else if (this.mon_zukan_narabi_tbl[index] >= 0)
        {
          this.mon_zukan_narabi_tbl_w[narabi_cnt] = this.mon_zukan_narabi_tbl[index];
          ++narabi_cnt;
        }
      }
      this.mon_zukan_narabi_tbl_w_len = narabi_cnt;
      if (!gameSystem.japan)
      {
        // Trims the array to exactly the kept rows, so the sort below sees no unused trailing
        // zeros.
        short[] destinationArray = new short[this.mon_zukan_narabi_tbl_w_len];
        Array.Copy(this.mon_zukan_narabi_tbl_w, 0, destinationArray, 0, this.mon_zukan_narabi_tbl_w_len);
        this.mon_zukan_narabi_tbl_w = null;
        this.mon_zukan_narabi_tbl_w = destinationArray;
      }
      // w_len starts as the kept-row count. The sort comparator captures this local, so it must
      // not change until Array.Sort returns.
      int w_len = this.mon_zukan_narabi_tbl_w_len;
      this.mon_zukan_atama_tbl_w = null;
      this.mon_zukan_atama_tbl_w_len = 0;
      if (gameSystem.japan)
      {
        // In Japanese mode the list keeps the fixed layout, so the header positions are copied
        // unchanged from mon_zukan_atama_tbl.
        this.mon_zukan_atama_tbl_w = new short[this.mon_zukan_atama_tbl.Length];
        w_len = 0;
        for (int index = 0; index < this.mon_zukan_atama_tbl.Length; ++index)
        {
          this.mon_zukan_atama_tbl_w[w_len] = this.mon_zukan_atama_tbl[index];
          ++w_len;
        }
        this.mon_zukan_atama_tbl_w_len = w_len;
      }
      else
      {
        List<short> atama_list = new List<short>();
        // Orders rows by the CompareTo result of their name strings.
        Array.Sort<short>(this.mon_zukan_narabi_tbl_w, (a, b) =>
        {
          if (a < w_len || b < w_len)
          {
            if (b >= w_len)
              return -1;
            if (gameSystem.japan)
              return gameSystem.monster_name_tbl[a].CompareTo(gameSystem.monster_name_tbl[b]);
            return gameSystem.e_monster_name_tbl[a].CompareTo(gameSystem.e_monster_name_tbl[b]);
          }
          return 0;
        });
        // lastIdx starts at -1, so the first row whose initial chk_name_idx recognises always
        // opens a header.
        int lastIdx = -1;
        int row_cnt = w_len;
        for (int row = 0; row < row_cnt; ++row)
        {
          // This is the headword pass. Whenever the first letter's index changes, the row position
          // is recorded and name_insert is called. row_cnt grows by one each time, so the loop bound
          // and the final length count one extra row per headword.
          int head_idx = this.chk_name_idx(gameSystem.e_monster_name_tbl[this.mon_zukan_narabi_tbl_w[row]].Substring(0, 1));
          // A result of -1 never starts a header. Consecutive rows with the same initial index
          // share the header opened by the first of them.
          if (head_idx != -1 && head_idx != lastIdx)
          {
            atama_list.Add((short) row);
            lastIdx = head_idx;
            this.name_insert(row, head_idx, row_cnt);
            ++row_cnt;
          }
        }
        w_len = row_cnt;
        this.mon_zukan_atama_tbl_w = atama_list.ToArray();
        this.mon_zukan_atama_tbl_w_len = this.mon_zukan_atama_tbl_w.Length;
        atama_list = null;
      }
      // Outside Japanese mode the valid length becomes the row count after headers were added.
      if (!gameSystem.japan)
        this.mon_zukan_narabi_tbl_w_len = w_len;
      this.otomon_zukan_narabi_tbl_w = null;
      this.otomon_zukan_narabi_tbl_w_len = 0;
      this.otomon_zukan_narabi_tbl_w = new short[this.otomon_zukan_narabi_tbl.Length];
      w_len = 0;
      for (int index = 0; index < this.otomon_zukan_narabi_tbl.Length; ++index)
      {
        if (gameSystem.japan)
        {
          this.otomon_zukan_narabi_tbl_w[w_len] = this.otomon_zukan_narabi_tbl[index];
          ++w_len;
        }
        else if (this.otomon_zukan_narabi_tbl[index] >= 0)
        {
          this.otomon_zukan_narabi_tbl_w[w_len] = this.otomon_zukan_narabi_tbl[index];
          ++w_len;
        }
      }
      this.otomon_zukan_narabi_tbl_w_len = w_len;
      // genCnt2 becomes the current second mod 10, minus one, wrapped into 0 to 9. Second 30 gives
      // -1, which wraps to 9, and second 47 gives 6.
      app.genCnt2 = DateTime.Now.Second % 10 - 1;
      if (app.genCnt2 < 0)
        app.genCnt2 += 10;
      app.genFlg2 = (sbyte) 0;
      // Clears the four group slots to -1, so no monster from an earlier screen stays selected.
      for (int index = 0; index < 4; ++index)
        app.now_monster_group_tbl[index] = (short) -1;
      // Which list is filled depends on app.otomon_zukan_flg. The same have_item_list,
      // menu_one_page_data and shop_price_list arrays serve both lists.
      int list_len = !app.otomon_zukan_flg ? this.mon_zukan_narabi_tbl_w_len : this.otomon_zukan_narabi_tbl_w_len;
      app.zukan_page_ofs = (byte) 0;
      for (int index = 0; index < list_len; ++index)
      {
        // Every row starts blank (-1) with no mark (0). A row that fails the checks below keeps
        // these values but is still counted, so row positions stay fixed.
        app.have_item_list[app.have_item_list_max] = (short) -1;
        app.shop_price_list[app.have_item_list_max] = (short) 0;
        if (app.otomon_zukan_flg)
        {
          if (this.otomon_zukan_narabi_tbl_w[index] >= 0)
          {
            // A companion is listed only when its scr_hensu entry at 3591 + id is nonzero. Its
            // name goes through get_pname_chg before display.
            if (app.scr_hensu[3591 + this.otomon_zukan_narabi_tbl_w[index]] != (short) 0)
            {
              app.have_item_list[app.have_item_list_max] = this.otomon_zukan_narabi_tbl_w[index];
              if (gameSystem.japan)
                app.menu_one_page_data[app.have_item_list_max] = this.get_pname_chg(app, this.otomon_name[this.otomon_zukan_narabi_tbl_w[index]]);
              else
                app.menu_one_page_data[app.have_item_list_max] = this.get_pname_chg(app, this.e_otomon_name[this.otomon_zukan_narabi_tbl_w[index]]);
              // Only row 0 loads its image here, at scale 1.2. Other rows load when the cursor
              // reaches them.
              if (index == 0)
                this.otomon_img_get(app, 0, 0, 1.2f, 1.2f, 1f);
            }
          }
          else
            app.have_item_list[app.have_item_list_max] = this.otomon_zukan_narabi_tbl_w[index];
        }
        else
        {
          // When the list reaches header -13 (header index 11) and get_have_item_num reports none
          // of item 368, filling stops there. zukan_page_ofs is set to 1 so the header jump in
          // menu_zukan_ctrl also leaves out that last header.
          if (this.mon_zukan_narabi_tbl_w[index] == -13 && this.get_have_item_num(app, 368, 0) == 0)
          {
            app.zukan_page_ofs = (byte) 1;
            break;
          }
          // Header rows (below -1) are always listed. A monster row is listed only if scr_flg bit
          // id*2 is set. For monster 5, that is bit 10.
          if (this.mon_zukan_narabi_tbl_w[index] < -1 || this.byte_bit_get(app, app.scr_flg, 1331, 100, this.mon_zukan_narabi_tbl_w[index] << 1) != 0)
          {
            app.have_item_list[app.have_item_list_max] = this.mon_zukan_narabi_tbl_w[index];
            if (this.mon_zukan_narabi_tbl_w[index] > -1)
            {
              if (gameSystem.japan)
                app.menu_one_page_data[app.have_item_list_max] = this.get_pname_chg(app, gameSystem.monster_name_tbl[this.mon_zukan_narabi_tbl_w[index]]);
              else
                app.menu_one_page_data[app.have_item_list_max] = this.get_pname_chg(app, gameSystem.e_monster_name_tbl[this.mon_zukan_narabi_tbl_w[index]]);
              // If the second bit, id*2+1 (bit 11 for monster 5), is clear, the row gets a
              // shop_price_list mark of 1. The next-mark jump in menu_zukan_ctrl looks for these
              // marks.
              if (this.byte_bit_get(app, app.scr_flg, 1331, 100, (this.mon_zukan_narabi_tbl_w[index] << 1) + 1) == 0)
                app.shop_price_list[app.have_item_list_max] = (short) 1;
            }
          }
        }
        // Counts every row, blank or not, so have_item_list_max equals list_len unless the -13
        // break fired.
        ++app.have_item_list_max;
      }
      // Sets up drag button 0 over have_item_list_max rows shown six at a time, starting at
      // itemIdxSta.
      this.drag_button_init((byte) 0, (byte) 1, 373, 61, app.have_item_list_max, (byte) 6, (byte) 1, app.itemIdxSta);
      app.sub_cock_draw_cancel_flg = (byte) 1;
      int camIdx = 0;
      // The camera uses row 0 of zukan_cam_tbl: position (0, 1, -5), Euler angles (5, 0, 0) and
      // field of view 30.
      this._cam = new Vector3(this.zukan_cam_tbl[camIdx, 0], this.zukan_cam_tbl[camIdx, 1], this.zukan_cam_tbl[camIdx, 2]);
      this._rot = Quaternion.Euler(this.zukan_cam_tbl[camIdx, 3], this.zukan_cam_tbl[camIdx, 4], this.zukan_cam_tbl[camIdx, 5]);
      this.field_of_view = this.zukan_cam_tbl[camIdx, 6];
      this.add_menu(new gameSystem.Delegate(this.menu_zukan_ctrl), new gameSystem.Delegate(this.menu_zukan_draw), new gameSystem.Delegate(this.menu_zukan_ret));
    }
    
    /// <summary>
    /// While efe_draw_flg is nonzero, only the effect runs and input is ignored. Otherwise selUse
    /// chooses between list browsing (0) and the companion confirm dialog (1).
    /// </summary>
    private void menu_zukan_ctrl(GameLib app)
    {
      int sc_key_flg = 0;
      int sel_key_flg = 0;
      if (app.efe_draw_flg == (byte) 0)
      {
        if (app.selUse == (byte) 0)
        {
          // Shortcut path. When no bit of mask 1225 is set in joyCnt and a trigger in mask 7340032
          // fires, selAsk becomes the key index minus 6 and the action runs at once.
          if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 7340032L) != 0L)
          {
            app.selAsk = (byte) (this.get_sc_key_idx(app.joyTrg & 7340032L) - 6);
            sc_key_flg = 1;
          }
          if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L)
            sel_key_flg = 1;
          // num3 saves the cursor so later steps can tell whether it moved. Further down, the same
          // variable is reused as a found flag and as a header count.
          int num3 = app.itemIdx;
          if ((app.joy & gameSystem._KEY_DIR_ANA_ALL3) != 0L && this.drag_button_stat_chk((byte) 0) == 0)
          {
            // Analog scrolling keeps the cursor's offset inside the visible window. A cursor at 8
            // with the window at 5 has offset 3, so if the window moves to 10 the cursor becomes
            // 13.
            int csr_ofs = app.itemIdx - app.itemIdxSta;
            this.analog_item_start_idx_move(app, (byte) 2, 228, 264, 74, (byte) 0, app.have_item_list_max, (byte) 6, (byte) 1, ref app.itemIdxSta);
            app.itemIdx = (short) (app.itemIdxSta + csr_ofs);
            this.drag_button_idx_chk((byte) 0, app.itemIdxSta);
          }
          else
            app.itemIdx = this.item_list_ctrl(app, app.itemIdx, app.itemIdxSta, (byte) 0, (byte) 6, (byte) 0);
          // item_csr_ctrl runs only when the cursor did not move, no drag is active, no action
          // group is open and joy bits 192 are clear.
          if (num3 == app.itemIdx && this.drag_button_stat_chk((byte) 0) == 0 && app.selGrp == 0 && ((int) app.joy & 192) == 0)
          {
            this.item_csr_ctrl(app, (byte) 6, app.have_item_list_max, (byte) 1);
            this.drag_button_idx_chk((byte) 0, app.itemIdxSta);
          }
          if (this.drag_button_stat_chk((byte) 0) == 0)
          {
            if (num3 != app.itemIdx)
            {
              // The cursor moved, so the shown image is deleted first. A new one is loaded only
              // after the genCnt countdown.
              if (app.otomon_zukan_flg)
                this.otomon_img_del(app);
              else
                this.zukan_mon_img_del(app, (byte) 0);
              if (app.have_item_list[app.itemIdx] > (short) -1)
              {
                // For a real entry, monster_set loads its data and genCnt is set to 5. scr_flg bit
                // id*2+1 is then set, which clears this row's mark the next time menu_zukan_init
                // builds the list.
                app.now_monster_group_tbl[0] = app.have_item_list[app.itemIdx];
                this.monster_set(app, -1);
                app.genCnt = (byte) 5;
                if (this.byte_bit_get(app, app.scr_flg, 1331, 100, (app.have_item_list[app.itemIdx] << 1) + 1) == 0)
                  this.byte_bit_set(app, app.scr_flg, 1331, 100, (app.have_item_list[app.itemIdx] << 1) + 1, 1);
              }
              else
                app.genCnt = (byte) 0;
            }
            else if (app.selGrp == 0 && (app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L)
            {
              // Pressing select on a companion that otomon_use_chk clears (returns 0) opens the
              // confirm dialog with the cancel choice (selOdr 0) highlighted.
              if (app.have_item_list[app.itemIdx] >= (short) 0 && app.otomon_zukan_flg && this.otomon_use_chk(app, app.have_item_list[app.itemIdx], (byte) 1) == 0)
              {
                this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                app.selUse = (byte) 1;
                app.selOdr = (byte) 0;
              }
            }
            else if (sc_key_flg != 0 || app.selGrp != 0 && sel_key_flg != 0 && (app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L)
            {
              // selAsk chooses the action. 0 opens skills for a companion or jumps to the next
              // marked row for a monster, 1 jumps to the next header, and anything else opens the
              // map.
              if (app.selAsk == 0)
              {
                if (app.otomon_zukan_flg)
                {
                  if (app.have_item_list[app.itemIdx] >= (short) 0)
                  {
                    this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                    this.menu_stat_skill_init(app);
                  }
                }
                else
                {
                  this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                  num3 = 0;
                  int row;
                  // Searches for a row with a nonzero mark, first from just after the cursor to
                  // the end, then from row 0 up to the cursor. With 10 rows, the cursor at 7 and
                  // marks at 2 and 9, the cursor lands on 9. If only row 2 is marked, it lands on
                  // 2. If no row is marked, the cursor stays put.
                  for (row = app.itemIdx + 1; row < app.have_item_list_max; ++row)
                  {
                    if (app.shop_price_list[row] != 0)
                    {
                      num3 = 1;
                      break;
                    }
                  }
                  if (num3 == 0)
                  {
                    for (row = 0; row < app.itemIdx; ++row)
                    {
                      if (app.shop_price_list[row] != 0)
                      {
                        num3 = 1;
                        break;
                      }
                    }
                  }
                  if (num3 != 0)
                  {
                    app.itemIdx = (short) row;
                    app.itemIdxSta = app.itemIdx;
                    // Pulls the window start back so the last visible window is always a full six
                    // rows.
                    if (app.itemIdxSta + 6 > app.have_item_list_max)
                      app.itemIdxSta = (short) (app.have_item_list_max - 6);
                    this.drag_button_idx_chk((byte) 0, app.itemIdxSta);
                    app.not_flip_cnt = (byte) 1;
                    if (app.otomon_zukan_flg)
                      this.otomon_img_del(app);
                    else
                      this.zukan_mon_img_del(app, (byte) 0);
                    if (app.have_item_list[app.itemIdx] > (short) -1)
                    {
                      app.now_monster_group_tbl[0] = app.have_item_list[app.itemIdx];
                      this.monster_set(app, -1);
                      app.genCnt = (byte) 5;
                      if (this.byte_bit_get(app, app.scr_flg, 1331, 100, (app.have_item_list[app.itemIdx] << 1) + 1) == 0)
                        this.byte_bit_set(app, app.scr_flg, 1331, 100, (app.have_item_list[app.itemIdx] << 1) + 1, 1);
                    }
                  }
                }
              }
              else if (app.selAsk == 1)
              {
                this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                if (app.otomon_zukan_flg)
                  this.otomon_img_del(app);
                else
                  this.zukan_mon_img_del(app, (byte) 0);
                // Leaves out the last header when zukan_page_ofs is 1, because its rows were never
                // listed.
                num3 = this.mon_zukan_atama_tbl_w_len - app.zukan_page_ofs;
                int index;
                // Stops at the first header row past the cursor and wraps to header 0 when the
                // cursor is past them all. With headers at 0, 31 and 62, a cursor at 40 jumps to
                // 62, and a cursor at 70 jumps to 0.
                for (index = 0; index < num3 && app.itemIdx >= this.mon_zukan_atama_tbl_w[index]; ++index)
                  ;
                if (index == num3)
                  index = 0;
                app.itemIdx = (short) ((int) this.mon_zukan_atama_tbl_w[index]);
                app.itemIdxSta = app.itemIdx;
                if (app.itemIdxSta + 6 > app.have_item_list_max)
                  app.itemIdxSta = (short) (app.have_item_list_max - 6);
                this.drag_button_idx_chk((byte) 0, app.itemIdxSta);
                app.not_flip_cnt = (byte) 1;
              }
              else if (app.have_item_list[app.itemIdx] > (short) -1 && this.byte_bit_get(app, app.scr_flg, 1331, 100, app.have_item_list[app.itemIdx] << 1) != 0 && app.monster_dat_tbl[0][5] != (short) -1)
              {
                this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                app.zukan_jump_flg = (byte) ((uint) (byte) (1 + this.seisoku_point_tbl[app.monster_dat_tbl[0][5], 2]));
                app.genFlg = (sbyte) 0;
                this.menu_zukan_map_init(app);
              }
            }
            else if (app.selGrp == 0)
            {
              if (app.otomon_zukan_flg)
              {
                // Opening the action group. In the companion list either bit of 192 opens it at
                // selAsk 0. In the monster list, bit 128 opens it at the map action (2) and bit 64
                // at action 0.
                if (app.have_item_list[app.itemIdx] >= 0 && (app.joyTrg & 192L) != 0L)
                {
                  app.selGrp = (byte) 1;
                  app.selAsk = (byte) 0;
                  this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                }
              }
              else if ((app.joyTrg & 128L) != 0L)
              {
                app.selGrp = (byte) 1;
                app.selAsk = (byte) 2;
                this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
              }
              else if ((app.joyTrg & 64L) != 0L)
              {
                app.selGrp = (byte) 1;
                app.selAsk = (byte) 0;
                this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
              }
            }
            else if (app.otomon_zukan_flg)
            {
              // In the companion group, either bit of 192 closes the group, since only one action
              // exists there.
              if ((app.joyTrg & 192L) != 0L)
              {
                app.selGrp = (byte) 0;
                app.selAsk = (byte) 0;
                this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
              }
            }
            else if ((app.joyTrg & 128L) != 0L)
            {
              if (app.selAsk == 0)
                app.selGrp = (byte) 0;
              else
                --app.selAsk;
              this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
            }
            else if ((app.joyTrg & 64L) != 0L)
            {
              if (app.selAsk == 2)
                app.selGrp = (byte) 0;
              else
                ++app.selAsk;
              this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
            }
          }
          else
            app.genCnt = (byte) 0;
          // The countdown set to 5 on selection loads the image on the fifth call. Each new cursor
          // move resets the count, so quick scrolling does not load every entry passed over.
          if (app.genCnt != 0)
          {
            --app.genCnt;
            if (app.genCnt == 0)
            {
              float scale_x = 1.5f;
              float scale_y = 1.5f;
              // This 1.3 by 1.2 scale matters only for companions, because the monster branch
              // replaces scale_x and scale_y from mon_zukan_scale_tbl.
              if (app.monster_dat_tbl[0][1] == 2)
              {
                scale_x = 1.3f;
                scale_y = 1.2f;
              }
              if (app.otomon_zukan_flg)
              {
                if (app.have_item_list[app.itemIdx] >= 0)
                {
                  this.otomon_img_get(app, app.have_item_list[app.itemIdx], 0, scale_x, scale_y, 1f);
                  // The two companions KEY_DIR_22 and KEY_DIR_23 also get their large picture
                  // pattern set from bup12_ptn or bup13_ptn.
                  if (app.have_item_list[app.itemIdx] == gameSystem.KEY_DIR_22)
                    this.image_ptn_set_name_png(app, "set1", (byte) 4, this.bup12_ptn, 1404, 118, gameSystem.KEY_ALL_WORK_IDX);
                  else if (app.have_item_list[app.itemIdx] == gameSystem.KEY_DIR_23)
                    this.image_ptn_set_name_png(app, "set1", (byte) 4, this.bup13_ptn, 1404, 119, gameSystem.KEY_ALL_WORK_IDX);
                }
              }
              else
              {
                // The table is indexed by the low 8 bits of the monster's model number, so 0x1A05
                // uses row 5.
                scale_x = this.mon_zukan_scale_tbl[app.monster_dat_tbl[0][0] < 0 ? -1 : app.monster_dat_tbl[0][0] & byte.MaxValue, 0];
                scale_y = this.mon_zukan_scale_tbl[app.monster_dat_tbl[0][0] < 0 ? -1 : app.monster_dat_tbl[0][0] & byte.MaxValue, 1];
                // Group 999 is drawn 0.1 smaller and groups 1 and 2 at scale 1. When
                // hanten_emy_chk is nonzero the model is mirrored by negating the x scale.
                if (app.now_monster_group_tbl[0] == 999)
                  this.zukan_mon_img_get(app, app.monster_dat_tbl[0][0], 0, scale_x - 0.1f, scale_y - 0.1f, 1f);
                else if (app.now_monster_group_tbl[0] == 1 || app.now_monster_group_tbl[0] == 2)
                  this.zukan_mon_img_get(app, app.monster_dat_tbl[0][0], 0, 1f, 1f, 1f);
                else if (this.hanten_emy_chk(app.monster_dat_tbl[0][0] < 0 ? -1 : app.monster_dat_tbl[0][0] & byte.MaxValue) != 0)
                  this.zukan_mon_img_get(app, app.monster_dat_tbl[0][0], 0, scale_x * -1f, scale_y, 1f);
                else
                  this.zukan_mon_img_get(app, app.monster_dat_tbl[0][0], 0, scale_x, scale_y, 1f);
                // The camera's x and y come from the same per-model row. z and the rotation keep
                // their values from menu_zukan_init.
                this._cam.x = this.zukan_mon_cam_tbl[app.monster_dat_tbl[0][0] < 0 ? -1 : app.monster_dat_tbl[0][0] & byte.MaxValue, 0];
                this._cam.y = this.zukan_mon_cam_tbl[app.monster_dat_tbl[0][0] < 0 ? -1 : app.monster_dat_tbl[0][0] & byte.MaxValue, 1];
                // Models with bit 16384 set in field KEY_DIR_7, and groups 220 to 225, play name
                // entry 2 on object 9, with entry 0 queued for when it ends.
                if ((app.monster_dat_tbl[0][gameSystem.KEY_DIR_7] & 16384) != 0 || app.now_monster_group_tbl[0] >= 220 && app.now_monster_group_tbl[0] < 226)
                {
                  this.btl_obj_animation_req((byte) 9, this.emy_anime_name_tbl[2], 0.0f, (byte) 0);
                  this.obj_ani_end_set(app, (byte) 9, this.emy_anime_name_tbl[0]);
                }
              }
            }
          }
        }
        else
        {
          if ((app.joyTrg & 6291456L) != 0L)
          {
            // Shortcut keys in mask 6291456 set selOdr to the key index minus 7 and confirm at
            // once.
            app.selOdr = (byte) (this.get_sc_key_idx(app.joyTrg & 6291456L) - 7);
            sc_key_flg = 1;
          }
          if (sc_key_flg != 0 || (app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L)
          {
            this.snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
            app.selUse = (byte) 0;
            // selOdr 0 is cancel, so the dialog just closes. Any other value carries out the swap
            // or the dispatch.
            if (app.selOdr != 0)
            {
              if (!app.otomon_haken_flg)
              {
                // The swap must happen in this order. First the active companion's values at
                // 400/1121 and 416 are saved into the per-id slots indexed by scr_hensu[249]
                // (4005+id, 4043+id, 4081+id). Then the new companion's saved values and
                // parameters are loaded, and only then is 249 changed to the new id.
                this.sint_set2(app, app.scr_hensu, app.scr_hensu[249] + 4005, app.scr_hensu[249] + 4043, this.sint_get2(app, app.scr_hensu, 400, 1121));
                app.scr_hensu[app.scr_hensu[249] + 4081] = app.scr_hensu[416];
                this.sint_set2(app, app.scr_hensu, 408, 1129, this.otomon_para_get(app, app.have_item_list[app.itemIdx], 1));
                app.scr_hensu[424] = (short) this.otomon_para_get(app, app.have_item_list[app.itemIdx], 2);
                this.sint_set2(app, app.scr_hensu, 400, 1121, this.sint_get2(app, app.scr_hensu, (app.have_item_list[app.itemIdx] + 4005), (app.have_item_list[app.itemIdx] + 4043)));
                app.scr_hensu[416] = app.scr_hensu[app.have_item_list[app.itemIdx] + 4081];
                app.scr_hensu[249] = app.have_item_list[app.itemIdx];
                this.menu_mbup_img_set(app, app.scr_hensu[249]);
              }
              else
              {
                // Dispatch reward: a roll of 0 to 99 is matched against these bounds to choose the
                // percentage in pct_tbl. Below 70 gives 100, 70 to 85 gives 110, 86 to 95 gives
                // the third entry, and 96 to 99 gives 150. Since the last bound is 100, the loop
                // stops by index 3 for any roll in that range.
                int[] roll_tbl = {70, 86, 96, 100};
                short[] pct_tbl = {100, 110, gameSystem.KEY_ALL_WORK_IDX, 150};
                // The dispatch slot selCurPos records the companion id plus one.
                app.scr_hensu[3536 + app.selCurPos] = (short) (app.have_item_list[app.itemIdx] + 1);
                int roll = this.srnd(app) % 100;
                int index;
                for (index = 0; index < 4 && roll >= roll_tbl[index]; ++index)
                  ;
                // Coins are base times percent / 100 (integer division), plus this companion's
                // scr_hensu[3629 + id] bonus, plus 2. The base row is (para[7] - 1) / 2, capped at
                // the last entry. Example: base 40, roll 75 (110%), bonus 3 gives 44 + 3 + 2 = 49.
                app.scr_hensu[3548 + app.selCurPos] = (short) (this.otomon_get_gcoin_tbl[Math.Min((this.otomon_para_tbl[app.have_item_list[app.itemIdx]][7] - 1) / 2, this.otomon_get_gcoin_tbl.Length - 1)] * pct_tbl[index] / 100 + app.scr_hensu[3629 + app.have_item_list[app.itemIdx]] + 2);
                // menu_zukan_ret closes the book before the dialog is shown, so the message
                // appears after the menu is gone. Update_Counter then bumps counter 1048 by one.
                this.set_ueki_time(app, app.selCurPos);
                this.menu_zukan_ret(app);
                if (gameSystem.japan)
                  this.dialog(app, app.menu_one_page_data[app.itemIdx] + "　を派遣した！");
                else
                  this.dialog(app, app.menu_one_page_data[app.itemIdx] + " dispatched!");
                this.Update_Counter(app, (short) 1048, (byte) 1);
              }
            }
          }
          else if ((app.joyTrg & 192L) != 0L)
          {
            this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
            // Either bit of 192 toggles selOdr between 0 and 1.
            app.selOdr = (byte) ((byte) (app.selOdr + 1) & 1U);
          }
        }
      }
      else
      {
        // While an effect plays, only disp_efe_ctrl runs. Once it sets bit 128 of efe_draw_flg,
        // the flag is cleared, and input handling resumes on the next call.
        this.disp_efe_ctrl(app);
        if ((app.efe_draw_flg & 128) == 0)
          return;
        app.efe_draw_flg = (byte) 0;
      }
    }
}
