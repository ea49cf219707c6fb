/*
 * Runs one frame of a staged equipment-customisation menu, reading input from GameLib and writing
 * every bit of progress back into it so that the next call picks up where this one left off.
 * app.selEqu chooses the stage: 0 picks a character and one of three groups kept in selGrp, 1
 * picks an owned item from six-entry pages, and any later value runs either the group-0 material
 * screen or the other group's slot screen, each with its own selSys dialog states. Item ids become
 * weapon indices through scr_hensu, and stage 1 must fill shop_item_list, shop_price_list,
 * custom_exp_list and mnuMax before the later stages read them. Key and touch input share every
 * stage: get_sc_key_idx maps a masked joyTrg to an on-screen index, and touching the entry that is
 * already highlighted counts as confirming it.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
  // 移植の絞り込みで順に選ぶ付与効果 (add_para_name の 1 始まりの番号)
  private int[] wep_para_use_tbl = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 };

  // -------------------------------------------------------------
  // ëïîıÉJÉXÉ^É}ÉCÉY
  // -------------------------------------------------------------
  private void menu_custom_ctrl(GameLib app)
  {
    // Stages after 1 branch on selGrp rather than selEqu. Group 2 never reaches them, because its
    // stage-1 confirm only toggles weapon parameter 14 and stays in stage 1.
    int i,j,w,have_w;
    // flg is reused. It first acts as a confirm-now flag set by touch. It then holds the result
    // code of the flick and page checks, where 0 means no page movement is under way.
    int flg = 0;
    int use_idx,use_idx2,use_atk;
    int idx1,idx2,c_tmp;
    // Per-type offset subtracted from an item's index before that index is looked up in
    // wep_atk_upper_idx. The array is indexed by scr_hensu[269 + show_chr], so that value must be
    // 0 to 4.
    int[] khn = new int[]{100,KEY_ALL_WORK_IDX,140,160,180};

    if (app.selEqu == 0)
    {   // ÉLÉÉÉâëIë
      // Direct touch selection is read only while none of the bits in 1225 are held in joyCnt, so
      // held input and touch input are not mixed in one frame.
      if ((app.joyCnt & 1225) == 0)
      {
        if ((app.joyTrg & 114688) != 0)
        {   // É{É^ÉìëIë
          // Touching a group button switches selGrp. The selector is re-initialised even when the
          // same group is touched again: group 2 offers six entries and the others offer
          // player_max.
          i = get_sc_key_idx( app.joyTrg & 114688 );
          if (i != app.selGrp)
          {
            snd_req_sub(app,KEY_DIR_9,1);
            app.selGrp = (sbyte)i;
          }
          if (app.selGrp != 2)
          {   // éÍóﬁ
            sel_ctrl_init(app,1,app.show_chr,app.player_max);
          }
          else
          {   // ê∂ëª
            sel_ctrl_init(app,1,app.show_chr,6);
          }
        }
        else if ((app.joyTrg & 4063232) != 0)
        {   // ÉLÉÉÉâëIë
          // For this mask, get_sc_key_idx yields an index three above the character number, which
          // is why 3 is subtracted. Setting flg makes the confirm branch below run in this same
          // frame.
          app.show_chr = (sbyte)(get_sc_key_idx( app.joyTrg & 4063232 ) - 3);
          app.selOptSta = 1;
          flg = 1;
        }
      }
      // selOptSta 0 means focus is on the group row, and 1 means focus is on the character
      // selector.
      if (app.selOptSta == 0)
      {
        if ((app.joyCnt & 9) != 0)
        {   // è„â∫
          snd_req_sub(app,KEY_DIR_9,1);
          app.selOptSta = 1;
        }
        else if ((app.joyCnt & 128) != 0)
        {   // ç∂
          snd_req_sub(app,KEY_DIR_9,1);
          // selGrp cycles through 0, 1 and 2 in both directions and wraps at either end. Each
          // change rebuilds the character selector with the new group's count.
          app.selGrp--;
          if (app.selGrp < 0)
          {
            app.selGrp = 2;
          }
          if (app.selGrp != 2)
          {   // éÍóﬁ
            sel_ctrl_init(app,1,app.show_chr,app.player_max);
          }
          else
          {   // ê∂ëª
            sel_ctrl_init(app,1,app.show_chr,6);
          }
        }
        else if ((app.joyCnt & 64) != 0)
        {   // âE
          snd_req_sub(app,KEY_DIR_9,1);
          app.selGrp++;
          if (app.selGrp >= 3)
          {
            app.selGrp = 0;
          }
          if (app.selGrp != 2)
          {   // éÍóﬁ
            sel_ctrl_init(app,1,app.show_chr,app.player_max);
          }
          else
          {   // ê∂ëª
            sel_ctrl_init(app,1,app.show_chr,6);
          }
        }
      }
      else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || flg != 0)
      {   // åàíË
        snd_req_sub(app,KEY_DIR_10,1);
        // Confirming a character resets the owned-item cursor and page, and clears any running
        // lock animation, before stage 1 begins.
        app.itemIdx    = 0;
        app.itemIdxSta = 0;
        app.selEqu     = 1;
        app.selSys     = 0;
        app.genCnt     = 0;
        app.selOpt     = 0;

        app.lock_ani_wep_idx = -1;
        app.lock_ani_time = 0;

        // Groups 0 and 1 build the owned list from the character's value in scr_hensu, while group
        // 2 passes the character number itself.
        if (app.selGrp != 2)
        {   // éÍóﬁ
          wep_list_set( app,app.scr_hensu[269 + app.show_chr] );
        }
        else
        {   // ê∂ëª
          wep_list_set( app,app.show_chr );
        }
      }
      else
      {   // ÉLÉÉÉââÒì]
        // If sel_ctrl leaves the character unchanged while bit 1 or 8 of joyCnt is held, focus
        // goes back to the group row.
        w = app.show_chr;
        app.show_chr = (sbyte)sel_ctrl(app);
        if ((w == app.show_chr) && ((app.joyCnt & 9) != 0))
        {   // è„â∫
          snd_req_sub(app,KEY_DIR_9,1);
          app.selOptSta = 0;
        }
      }
    }
    // -------------------------------------------------------------
    else if (app.selEqu == 1)
    {   // éùÇøï¶è¨éÛóp
      // w is the start index of the last page. For 14 items, 14/6*6 = 12. For exactly 12 items, 12
      // drops to 6, so a full last page is not followed by an empty one.
      w      = app.have_item_list_max / 6 * 6;
      if (w == app.have_item_list_max)
      {
        w -= 6;
      }
      // A menu_flick_chk result of 2 sends the list to the first page, and 3 sends it to the last
      // page, w/6. A result of 0 hands over to the page buttons, which return the touched page
      // number plus one.
      flg = menu_flick_chk( app,app.itemIdxSta,w );
      if (flg == 0)
      {
        flg = page_window_touch_ctrl( app,480,174,KEY_DIR_14,KEY_DIR_22,(app.have_item_list_max+6-1) / 6,app.itemIdxSta/6 );
        if (flg > 0)
        {
          // Touching the current page's button only resets the page-button state. Touching any
          // other page starts a flick to that page.
          if ((flg-1) != app.itemIdxSta/6)
          {
            snd_req_sub(app,KEY_DIR_10,1);
            menu_flick_set( app,flg-1,app.itemIdxSta,6,0 );
          }
          else
          {
            page_window_touch_init(app);
          }
        }
      }
      else if (flg == 2)
      {
        menu_flick_set( app,0,app.itemIdxSta,6,1 );
      }
      else if (flg == 3)
      {
        menu_flick_set( app,w/6,app.itemIdxSta,6,1 );
      }

      // Selection only runs when no page movement is under way and the list is not empty.
      if ((flg == 0) && (app.have_item_list_max > 0))
      {
        if ((app.joyCnt & 1225) == 0)
        {
          if ((app.joyTrg & 1032192) != 0)
          {
            // The touched slot is relative to the page, so the page start is added to it. Touching
            // the item that is already highlighted confirms it, just like the select key.
            w = get_sc_key_idx( app.joyTrg & 1032192 ) + app.itemIdxSta;
            if (app.itemIdx != w)
            {
              snd_req_sub(app,KEY_DIR_9,1);
              app.itemIdx = w;
            }
            else
            {
              flg = 1;
            }
          }
        }
        if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (flg != 0))
        {
          snd_req_sub(app,KEY_DIR_10,1);
          // Groups 0 and 1 move on to stage 2 with all selection totals cleared.
          if (app.selGrp != 2)
          {   // éÂëïîı
            app.menu_csr       = 0;
            app.menu_idx_start = 0;
            app.selEqu     = 2;
            app.selOpt     = 0;
            app.selUse     = 0;
            app.shop_all_price = 0;
            app.custom_add_exp = 0;
            app.custom_sub_exp = 0;
            app.custom_base_exp = 0;
            app.custom_base_lv = 0;
            for (i = 0; i < 4; i++)
            {
              app.slot_param_lv[i] = 0;
            }
            if (app.selGrp == 0)
            {   // îıëïê∂ê¨
              app.menu_csr       = 0;
              app.menu_idx_start = 0;

              // Builds shop_item_list and mnuMax as the candidate materials for the highlighted
              // owned item, then reads that item's weapon record.
              wep_list_set2( app,app.scr_hensu[269 + app.show_chr],app.have_item_list[app.itemIdx],-1 );

              // Item ids of 150 and above map through scr_hensu[1694 + id - 150]. Lower ids keep
              // the weapon index in the high byte of scr_hensu[1700 + id]. The same split recurs
              // throughout this method.
              if (app.have_item_list[app.itemIdx] >= 150)
              {
                have_w = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx]-150)];
              }
              else
              {
                have_w = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0x00FF);
              }
              // Parameters 0 and 1 of the held weapon serve as the base experience and base level
              // for the level-up preview.
              app.custom_base_exp = (int)get_wep_param( app,have_w,0 );
              app.custom_base_lv  = (short)get_wep_param( app,have_w,1 );

              app.shop_price_list[0] = 0;
              app.shop_buy_num_list[0] = 0;
              app.custom_exp_list[0] = 0;
              app.custom_add_lv = 0;
              // For each candidate, custom_exp_list receives the experience it would give, and
              // shop_price_list is reused to hold four packed slot-level bytes.
              for (i = 0; i < app.mnuMax; i++)
              {
                app.shop_price_list[i] = 0;
                app.shop_buy_num_list[i] = 0;
                app.custom_exp_list[i] = 0;

                if (app.shop_item_list[i] >= 150)
                {
                  w = app.scr_hensu[1694 + (app.shop_item_list[i]-150)];
                  // idx1 is a second index for the candidate. For high ids it is scr_hensu[514 +
                  // id - 150]; otherwise it is the low byte of scr_hensu[1700 + id] plus 100.
                  idx1 = app.scr_hensu[514 + (app.shop_item_list[i]-150)];
                }
                else
                {
                  w = (short)((app.scr_hensu[1700+app.shop_item_list[i]] >> 8) & 0x00FF);
                  idx1 = (short)(app.scr_hensu[1700+app.shop_item_list[i]] & 0x00FF) + 100;
                }

                j = (int)get_wep_param( app,w,1 );
                // A candidate with a negative parameter 1 gives no experience and keeps 0.
                if (j >= 0)
                {
                  if (app.have_item_list[app.itemIdx] >= 150)
                  {
                    idx2 = app.scr_hensu[514 + (app.have_item_list[app.itemIdx] - 150)];
                  }
                  else
                  {
                    idx2 = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 0x00FF) + 100;
                  }
                  // Each item's position in wep_atk_upper_idx is found after subtracting the
                  // character's khn offset. c_tmp is the held item's position minus the
                  // candidate's position.
                  use_idx = System.Array.IndexOf( wep_atk_upper_idx,idx1 - khn[app.scr_hensu[269 + app.show_chr]] );
                  use_idx2 = System.Array.IndexOf( wep_atk_upper_idx,idx2 - khn[app.scr_hensu[269 + app.show_chr]] );
                  c_tmp = use_idx2 - use_idx;

                  // The base gain is 70 percent of (level + 1) times the next-level experience. It
                  // is then cut by 3 percent per step of position distance, in either direction.
                  // Example: level 4, next 200 and distance 2 give 5*200*70/100 = 700, then
                  // 700*94/100 = 658.
                  if (c_tmp > 0)
                  {
                    app.custom_exp_list[i] = (j + 1) * get_have_wep_next_exp( app,app.shop_item_list[i] ) * 70 / 100 * (100 - c_tmp*3) / 100;
                  }
                  else if (c_tmp < 0)
                  {
                    app.custom_exp_list[i] = (j + 1) * get_have_wep_next_exp( app,app.shop_item_list[i] ) * 70 / 100 * (100 + c_tmp*3) / 100;
                  }
                  else
                  {
                    app.custom_exp_list[i] = (j + 1) * get_have_wep_next_exp( app,app.shop_item_list[i] ) * 70 / 100;
                  }
                  // Integer division can reach zero, so every candidate with a non-negative level
                  // gives at least 1.
                  if (app.custom_exp_list[i] <= 0)
                  {
                    app.custom_exp_list[i] = 1;
                  }
                }

                c_tmp = 0;
                // For each of the held weapon's four slot values (parameters 10 to 13), the
                // candidate's matching slot position is looked up. If a match is found and the
                // candidate's value at parameter 2 + position is at least 5, value/5 goes into
                // byte j. Example: a value of 23 in the second slot adds 4 << 8.
                for (j = 0;j < 4;j++)
                {
                  use_idx = (int)get_wep_param( app,have_w,10+j );
                  use_idx2 = chk_have_wep_slot_pos( app,app.shop_item_list[i],use_idx );
                  if (use_idx2 >= 0)
                  {
                    use_atk = get_wep_param( app,w,2+use_idx2 );
                    if (use_atk >= 5)
                    {
                      c_tmp |= ((use_atk / 5) & 0xFF) << (j*8);
                    }
                  }
                }
                if (c_tmp != 0)
                {
                  // A candidate with no qualifying slot keeps 0 here, which adds nothing to
                  // slot_param_lv when it is toggled.
                  app.shop_price_list[i] = c_tmp;
                }
              }
            }
            else
            {   // åºåÎÇ∑ï¶è¨ê∂ê¨
              app.menu_csr       = 0;
              app.menu_idx_start = 0;
              // The other group lists every candidate with filter 0, the same value its filter
              // cycling uses for no filter.
              wep_list_set2( app,app.scr_hensu[269 + app.show_chr],app.have_item_list[app.itemIdx],0 );
            }
          }
          else
          {
            if (app.have_item_list[app.itemIdx] >= 150)
            {
              w = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx]-150)];
            }
            else
            {
              w = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0x00FF);
            }

            // Group 2 only flips bit 0 of the held weapon's parameter 14 and starts a four-tick
            // lock animation on it. The material and slot screens refuse any candidate whose
            // parameter 14 is nonzero.
            set_wep_param( app,w,14,(get_wep_param( app,w,14 ) + 1) & 0x01 );

            app.lock_ani_wep_idx = (short)w;
            app.lock_ani_time = 4;
          }
        }
        else
        {
          w = app.itemIdx;
          // item_csr_ctrl3 moves the cursor with the arguments 3 and 2, which this method uses for
          // every six-entry page. The branches below handle a press that did not move it.
          item_csr_ctrl3( app,3,app.have_item_list_max,2,ref app.itemIdx,ref app.itemIdxSta );
          if ((w == app.itemIdx) &&
              ((app.joyCnt & 1) != 0))
          {   // è„
            snd_req_sub(app,KEY_DIR_9,1);
            // Adding 4 moves from the top row to the bottom row of the same column, then steps
            // back one row at a time while past the end. Example: page start 6, cursor 7 and 10
            // items give 11, which is too far, so the cursor lands on 9.
            app.itemIdx = app.itemIdx + 6 - 2;
            while (app.itemIdx >= app.have_item_list_max)
            {
              app.itemIdx -= 2;
            }
          }
          else if ((w == app.itemIdx) &&
                   ((app.joyCnt & 8) != 0))
          {   // â∫
            snd_req_sub(app,KEY_DIR_9,1);
            // Page start plus the cursor's parity returns to the top row while keeping the
            // cursor's column parity.
            app.itemIdx = app.itemIdxSta + app.itemIdx%2;
          }
        }
      }

      w = app.itemIdxSta;
      // After a flick, a pending jump target sets both the page start and the cursor (or sets the
      // cursor from menu_flick_jump_csr), and both jump fields are reset to -1. Otherwise the
      // cursor moves by the same amount as the page start. The clamp keeps it on the last item.
      flg = menu_flick_ctrl( app,ref app.itemIdxSta,6 );
      if (flg != 0)
      {
        if (app.menu_flick_jump_idx >= 0)
        {
          app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
          if (app.menu_flick_jump_csr >= 0)
          {
            app.itemIdx = app.menu_flick_jump_csr;
          }
          app.menu_flick_jump_idx  = -1;
          app.menu_flick_jump_csr  = -1;
        }
        else
        {
          app.itemIdx += app.itemIdxSta - w;
        }
        if (app.itemIdx >= app.have_item_list_max)
        {
          app.itemIdx = app.have_item_list_max - 1;
        }
      }
    }
    // -------------------------------------------------------------
    else if (app.selGrp == 0)
    {   // êªëï (îıëïê∂ê¨)
      // selSys 0 is the material list. Nonzero values are the confirmation dialog and its result
      // screen.
      if (app.selSys == 0)
      {   // Ç≤îh
        w      = app.mnuMax / 6 * 6;
        if (w == app.mnuMax)
        {
          w -= 6;
        }
        flg = menu_flick_chk( app,app.menu_idx_start,w );
        if (flg == 0)
        {
          flg = page_window_touch_ctrl( app,480,174,KEY_DIR_14,KEY_DIR_22,(app.mnuMax+6-1) / 6,app.menu_idx_start/6 );
          if (flg > 0)
          {
            if ((flg-1) != app.menu_idx_start/6)
            {
              snd_req_sub(app,KEY_DIR_10,1);
              menu_flick_set( app,flg-1,app.menu_idx_start,6,0 );
            }
            else
            {
              page_window_touch_init(app);
            }
          }
        }
        else if (flg == 2)
        {
          menu_flick_set( app,0,app.menu_idx_start,6,1 );
        }
        else if (flg == 3)
        {
          menu_flick_set( app,w/6,app.menu_idx_start,6,1 );
        }

        if ((flg == 0) && (app.mnuMax > 0))
        {
          if ((app.joyCnt & 1225) == 0)
          {
            if ((app.joyTrg & 1032192) != 0)
            {
              w = get_sc_key_idx( app.joyTrg & 1032192 ) + app.menu_idx_start;
              if (app.menu_csr != w)
              {
                snd_req_sub(app,KEY_DIR_9,1);
                app.menu_csr = w;
              }
              else
              {
                flg = 1;
              }
              // A list touch returns focus to the list. The trigger bit in _KEY_DIR_6 jumps to the
              // second option (selOpt 1) and confirms it at once.
              app.selOpt = 0;
            }
            else if ((app.joyTrg & _KEY_DIR_6) != 0)
            {
              app.selOpt = 1;
              flg = 1;
            }
          }
          if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (flg != 0))
          {   // åàíË
            if (app.selOpt == 0)
            {
              // îÉÇ§ÅEäÑÇË
              if (app.shop_item_list[app.menu_csr] >= 150)
              {
                w = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr]-150)];
              }
              else
              {
                w = (short)((app.scr_hensu[1700+app.shop_item_list[app.menu_csr]] >> 8) & 0x00FF);
              }
              // A candidate with a nonzero parameter 14 cannot be toggled.
              if (get_wep_param( app,w,14 ) == 0)
              {
                snd_req_sub(app,KEY_DIR_10,1);
                // shop_buy_num_list toggles between 0 and 1, and shop_all_price counts the
                // selected candidates. Each packed byte of shop_price_list is added to or removed
                // from slot_param_lv, together with the candidate's experience.
                app.shop_buy_num_list[app.menu_csr] = (short)((app.shop_buy_num_list[app.menu_csr]+1) & 0x01);
                if (app.shop_buy_num_list[app.menu_csr] == 0)
                {
                  app.shop_all_price--;
                  for (i = 0;i < 4;i++)
                  {
                    j = (app.shop_price_list[app.menu_csr]>>(i*8)) & 0x00FF;
                    if (j > 0)
                    {
                      app.slot_param_lv[i] -= (short)j;
                    }
                  }
                  app.custom_add_exp -= app.custom_exp_list[app.menu_csr];
                }
                else
                {
                  app.shop_all_price++;
                  for (i = 0;i < 4;i++)
                  {
                    j = (app.shop_price_list[app.menu_csr]>>(i*8)) & 0x00FF;
                    if (j > 0)
                    {
                      app.slot_param_lv[i] += (short)j;
                    }
                  }
                  app.custom_add_exp += app.custom_exp_list[app.menu_csr];
                }

                if (app.have_item_list[app.itemIdx] >= 150)
                {
                  w = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx]-150)];
                }
                else
                {
                  w = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0x00FF);
                }

                // The level preview is recomputed from scratch on every toggle.
                app.custom_add_lv = 0;
                app.custom_sub_exp = 0;
                if (app.custom_add_exp > 0)
                {
                  i = get_have_wep_next_exp( app,app.have_item_list[app.itemIdx] );
                  // Consumes experience one level at a time while enough remains and the total
                  // level stays below 999. Example: base 50, added 300, level costs 100 then 150
                  // then 200. Since 350 ≥ 100, 250 ≥ 150 and 100 < 200, the result is
                  // custom_add_lv 2 and custom_sub_exp 250.
                  while (true)
                  {
                    if ((app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp >= i) &&
                        (app.custom_base_lv + app.custom_add_lv < 999))
                    {
                      app.custom_sub_exp += i;
                      app.custom_add_lv++;
                      i = get_have_wep_next_exp( app,app.have_item_list[app.itemIdx],app.custom_add_lv );
                    }
                    else
                    {
                      break;
                    }
                  }
                }
              }
            }
            else
            {
              // If anything is selected, the second option opens the confirmation dialog with
              // selAsk preset to 1. A press that came from the _KEY_DIR_6 trigger also moves focus
              // back to the list.
              if (app.shop_all_price > 0)
              {   // î¸é_Ç∑ÇÈÇ©Çént
                snd_req_sub(app,KEY_DIR_10,1);
                if ((app.joyTrg & _KEY_DIR_6) != 0)
                {
                  app.selOpt = 0;
                }
                app.selSys = 1;
                app.selAsk = 1;
              }
              else
              {   // ëSïîÉ|É`èàóù
                // If nothing is selected, the second option selects every candidate whose
                // parameter 14 is 0. Because shop_all_price is 0, no candidate is marked and
                // slot_param_lv is back at its starting sums, so adding to it here does not double
                // count.
                snd_req_sub(app,KEY_DIR_10,1);
                if ((app.joyTrg & _KEY_DIR_6) != 0)
                {
                  app.selOpt = 0;
                }
                app.shop_all_price = 0;
                app.custom_add_exp = 0;
                for (i = 0; i < app.mnuMax; i++)
                {
                  if (app.shop_item_list[i] >= 150)
                  {
                    w = app.scr_hensu[1694 + (app.shop_item_list[i]-150)];
                  }
                  else
                  {
                    w = (short)((app.scr_hensu[1700+app.shop_item_list[i]] >> 8) & 0x00FF);
                  }
                  if (get_wep_param( app,w,14 ) == 0)
                  {
                    app.shop_all_price++;
                    app.shop_buy_num_list[i] = 1;
                    for (j = 0;j < 4;j++)
                    {
                      w = (app.shop_price_list[i]>>(j*8)) & 0x00FF;
                      if (w > 0)
                      {
                        app.slot_param_lv[j] += (short)w;
                      }
                    }
                    app.custom_add_exp += app.custom_exp_list[i];
                  }
                }

                if (app.have_item_list[app.itemIdx] >= 150)
                {
                  w = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx]-150)];
                }
                else
                {
                  w = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0x00FF);
                }
                // Same level-up preview as above, run on the new totals.
                app.custom_add_lv = 0;
                app.custom_sub_exp = 0;
                if (app.custom_add_exp > 0)
                {
                  i = get_have_wep_next_exp( app,app.have_item_list[app.itemIdx] );
                  while (true)
                  {
                    if ((app.custom_base_exp + app.custom_add_exp - app.custom_sub_exp >= i) &&
                        (app.custom_base_lv + app.custom_add_lv < 999))
                    {
                      app.custom_sub_exp += i;
                      app.custom_add_lv++;
                      i = get_have_wep_next_exp( app,app.have_item_list[app.itemIdx],app.custom_add_lv );
                    }
                    else
                    {
                      break;
                    }
                  }
                }
              }
            }
          }
          else if (app.selOpt == 0)
          {   // î≠àıõ¿çsé“êIë
            // When the list cursor cannot move and bit 1 or 8 is held, focus moves to the option
            // below the list.
            c_tmp = app.menu_csr;
            item_csr_ctrl3( app,3,app.mnuMax,2,ref app.menu_csr,ref app.menu_idx_start );
            if (((app.joyCnt & 9) != 0) &&
                (c_tmp == app.menu_csr))
            {   // è„â∫
              snd_req_sub(app,KEY_DIR_9,1);
              app.selOpt = 1;
            }
          }
          else if ((app.joyCnt & 1) != 0)
          {  // è„
            snd_req_sub(app,KEY_DIR_9,1);
            // From the option, bit 1 returns to the bottom row of the current page in the previous
            // cursor's column, stepping back a row while past mnuMax. Bit 8 returns to the top
            // row.
            app.menu_csr = app.menu_idx_start + 6 - 2 + app.menu_csr%2;
            while (app.menu_csr >= app.mnuMax)
            {
              app.menu_csr -= 2;
            }
            app.selOpt = 0;
          }
          else if ((app.joyCnt & 8) != 0)
          {  // â∫
            snd_req_sub(app,KEY_DIR_9,1);
            app.menu_csr = app.menu_idx_start + app.menu_csr%2;
            app.selOpt = 0;
          }
        }

        w = app.menu_idx_start;
        flg = menu_flick_ctrl( app,ref app.menu_idx_start,6 );
        if (flg != 0)
        {
          if (app.menu_flick_jump_idx >= 0)
          {
            app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
            if (app.menu_flick_jump_csr >= 0)
            {
              app.menu_csr = app.menu_flick_jump_csr;
            }
            app.menu_flick_jump_idx  = -1;
            app.menu_flick_jump_csr  = -1;
          }
          else
          {
            app.menu_csr += app.menu_idx_start - w;
          }
          if (app.menu_csr >= app.mnuMax)
          {
            app.menu_csr = app.mnuMax - 1;
          }
        }
      }
      else
      {   // ç≠îd ÇÕÇ¢ÅEÇ¢Ç¢Ç¶ÅEÇ‹ÇÎ
        // selSys 1 and 2 are yes/no dialogs. The 49152 touch mask sets selAsk directly and
        // confirms, while bits 192 flip it. Confirming with selAsk 1 goes to selSys 3; anything
        // else goes back to the list.
        if (app.selSys < 3)
        {
          if (((app.joyCnt & 1225) == 0) &&
              ((app.joyTrg & 49152) != 0))
          {   // ÉLÅ[Ç≈ì¸óÕ
            app.selAsk = (sbyte)get_sc_key_idx( app.joyTrg & 49152 );
            flg = 1;
          }
          if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (flg != 0))
          {
            snd_req_sub(app,KEY_DIR_10,1);
            app.selSys = 0;
            if (app.selAsk == 1)
            {   // çƒìxëIë
              app.selSys = 3;
            }
          }
          else if ((app.joyCnt & 192) != 0)
          {
            app.selAsk = (sbyte)((app.selAsk + 1) & 0x01);
            snd_req_sub(app,KEY_DIR_9,1);
          }
        }
        else
        {
          // In selSys 3 and above, a trigger in 17408 finishes with custom_end(app, 0) and returns
          // to the list.
          if ((app.joyTrg & 17408) != 0)
          {
            app.selSys = 0;
            snd_req_sub(app,KEY_DIR_10,1);
            custom_end( app,0 );
          }
        }
      }
    }
    // -------------------------------------------------------------
    else
    {
      // The other group's screen: a list of slot sources with a filter option, followed by dialogs
      // in selSys 2 to 7.
      if (app.selSys == 0)
      {
        w      = app.mnuMax / 6 * 6;
        if (w == app.mnuMax)
        {
          w -= 6;
        }
        flg = menu_flick_chk( app,app.menu_idx_start,w );
        if (flg == 0)
        {
          flg = page_window_touch_ctrl( app,480,174,KEY_DIR_14,KEY_DIR_22,(app.mnuMax+6-1) / 6,app.menu_idx_start/6 );
          if (flg > 0)
          {
            if ((flg-1) != app.menu_idx_start/6)
            {
              snd_req_sub(app,KEY_DIR_10,1);
              menu_flick_set( app,flg-1,app.menu_idx_start,6,0 );
            }
            else
            {
              page_window_touch_init(app);
            }
          }
        }
        else if (flg == 2)
        {
          menu_flick_set( app,0,app.menu_idx_start,6,1 );
        }
        else if (flg == 3)
        {
          menu_flick_set( app,w/6,app.menu_idx_start,6,1 );
        }

        if (flg == 0)
        {
          if ((app.joyCnt & 1225) == 0)
          {
            if ((app.joyTrg & 1032192) != 0)
            {
              w = get_sc_key_idx( app.joyTrg & 1032192 ) + app.menu_idx_start;
              if (app.menu_csr != w)
              {
                snd_req_sub(app,KEY_DIR_9,1);
                app.menu_csr = w;
              }
              else
              {
                flg = 1;
              }
              app.selOpt = 0;
            }
            else if ((app.selUse != 0) || (app.mnuMax > 0))
            {
              if ((app.joyTrg & _KEY_DIR_6) != 0)
              {
                app.selOpt = 1;
                flg = 1;
              }
            }
          }
          if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (flg != 0))
          {   // åàíË
            if (app.selOpt == 0)
            {
              // ïtÇØÇÈÅEÇÕÇ∏Ç∑
              if (app.mnuMax > 0)
              {
                // Entry 9999 has no weapon lookup and skips the parameter 14 check.
                if (app.shop_item_list[app.menu_csr] != 9999)
                {
                  if (app.shop_item_list[app.menu_csr] >= 150)
                  {
                    w = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr]-150)];
                  }
                  else
                  {
                    w = (short)((app.scr_hensu[1700+app.shop_item_list[app.menu_csr]] >> 8) & 0x00FF);
                  }
                }
                else
                {
                  w = 0;
                }
                if ((app.shop_item_list[app.menu_csr] == 9999) ||
                    (get_wep_param( app,w,14 ) == 0))
                {
                  snd_req_sub(app,KEY_DIR_10,1);
                  app.selSys = 2;
                  app.selAsk = 1;
                  // slot_param_lv is filled with -1 and, in this group, then holds chosen slot
                  // positions rather than levels.
                  for (i = 0;i < 4;i++)
                  {
                    app.slot_param_lv[i] = -1;
                  }
                  if (app.have_item_list[app.itemIdx] >= 150)
                  {
                    w = app.scr_hensu[1694 + (app.have_item_list[app.itemIdx]-150)];
                  }
                  else
                  {
                    w = (short)((app.scr_hensu[1700+app.have_item_list[app.itemIdx]] >> 8) & 0x00FF);
                  }

                  if (app.shop_item_list[app.menu_csr] == 9999)
                  {
                    // For entry 9999, a held weapon with no slots goes to selSys 5. With more than
                    // one slot, selSys 6 lets the player pick one of selPos slots. With exactly
                    // one slot, slot 0 is chosen directly and the dialog stays at selSys 2.
                    if (get_wep_slot_num( app,w ) == 0)
                    {   // ÉXÉçÉbÉgÇ™Ç»Ç¢ÇÃÇ≈èÛë‘É`ÉFÉìÉWÇ»ÇµÅI
                      app.selSys = 5;
                    }
                    else
                    {
                      i = get_wep_slot_num( app,w );
                      if (i > 1)
                      {   // ëI äÇçsÇ§
                        app.selSys = 6;
                        app.selPos = (short)i;
                      }
                      app.selItm = 0;
                      app.slot_param_lv[0] = (short)app.selItm;
                      app.shop_all_price = app.selItm;
                    }
                  }
                  else
                  {
                    // A held weapon with a slot count of 4 goes to selSys 4 instead of listing
                    // transferable slots.
                    if (get_wep_slot_num( app,w ) == 4)
                    {   // ÉXÉçÉbÉgÇS
                      app.selSys = 4;
                    }
                    else
                    {
                      if (app.shop_item_list[app.menu_csr] >= 150)
                      {
                        j = app.scr_hensu[1694 + (app.shop_item_list[app.menu_csr]-150)];
                      }
                      else
                      {
                        j = (short)((app.scr_hensu[1700+app.shop_item_list[app.menu_csr]] >> 8) & 0x00FF);
                      }

                      c_tmp = 0;
                      app.shop_all_price = -1;

                      // Lists candidate slot positions, up to the held weapon's empty slot count.
                      // A position qualifies when its value is positive and not KEY_DIR_7, its
                      // parameter 2 + i is at least KEY_DIR_16, and the held item does not already
                      // have it.
                      use_idx2 = get_wep_slot_num_empty( app,w );
                      for (i = 0;i < 4;i++)
                      {
                        use_idx = (int)get_wep_param( app,j,10+i );
                        if ((use_idx > 0) &&
                            (use_idx != KEY_DIR_7) &&
                            (use_idx2 > 0) &&
                            (get_wep_param( app,j,2+i ) >= KEY_DIR_16) &&
                            (!chk_have_wep_slot( app,app.have_item_list[app.itemIdx],use_idx )))
                        {
                          app.slot_param_lv[c_tmp++] = (short)i;
                          use_idx2--;
                        }
                      }
                      // shop_all_price is then set to whatever chk_have_wep_slot_pos returns for
                      // value 0 on the held item.
                      app.shop_all_price = chk_have_wep_slot_pos( app,app.have_item_list[app.itemIdx],0 );
                    }
                  }
                }
              }
            }
            else
            {
              snd_req_sub(app,KEY_DIR_10,1);
              // selUse cycles from 0 up to the table length, where 0 means no filter and n means
              // wep_para_use_tbl[n - 1]. An entry equal to 11 or KEY_DIR_5 is skipped once: from
              // selUse 10, the next value 11 hits table entry 11 and becomes 12.
              app.selUse++;
              if (app.selUse >= wep_para_use_tbl.Length+1)
              {
                app.selUse = 0;
              }

              else if ((wep_para_use_tbl[app.selUse-1] == 11) ||
                       (wep_para_use_tbl[app.selUse-1] == KEY_DIR_5))
              {   // âÒïúêì ÇÔç÷ëz ÇÕï\é¶ÇµÇ»Ç¢
                app.selUse++;
                if (app.selUse >= wep_para_use_tbl.Length+1)
                {
                  app.selUse = 0;
                }
              }
              if (app.selUse == 0)
              {
                w = 0;
              }
              else
              {
                w = (int)wep_para_use_tbl[app.selUse-1];
              }
              // Changing the filter rebuilds the list and returns to its first page.
              app.menu_csr       = 0;
              app.menu_idx_start = 0;
              wep_list_set2( app,app.scr_hensu[269 + app.show_chr],app.have_item_list[app.itemIdx],w );
            }
          }
          else if (app.selOpt == 0)
          {
            c_tmp = app.menu_csr;
            item_csr_ctrl3( app,3,app.mnuMax,2,ref app.menu_csr,ref app.menu_idx_start );
            // Moving focus to the filter option needs a non-empty list, and so does returning from
            // it.
            if ((app.mnuMax > 0) &&
                ((app.joyCnt & 9) != 0) &&
                (c_tmp == app.menu_csr))
            {   // è„â∫
              snd_req_sub(app,KEY_DIR_9,1);
              app.selOpt = 1;
            }
          }
          else if (app.mnuMax > 0)
          {
            if ((app.joyCnt & 1) != 0)
            {   // è„
              snd_req_sub(app,KEY_DIR_9,1);
              app.menu_csr = app.menu_idx_start + 6 - 2 + app.menu_csr%2;
              while (app.menu_csr >= app.mnuMax)
              {
                app.menu_csr -= 2;
              }
              app.selOpt = 0;
            }
            else if ((app.joyCnt & 8) != 0)
            {   // â∫
              snd_req_sub(app,KEY_DIR_9,1);
              app.menu_csr = app.menu_idx_start + app.menu_csr%2;
              app.selOpt = 0;
            }
          }
        }

        w = app.menu_idx_start;
        flg = menu_flick_ctrl( app,ref app.menu_idx_start,6 );
        if (flg != 0)
        {
          if (app.menu_flick_jump_idx >= 0)
          {
            app.menu_csr = app.menu_idx_start = app.menu_flick_jump_idx;
            if (app.menu_flick_jump_csr >= 0)
            {
              app.menu_csr = app.menu_flick_jump_csr;
            }
            app.menu_flick_jump_idx  = -1;
            app.menu_flick_jump_csr  = -1;
          }
          else
          {
            app.menu_csr += app.menu_idx_start - w;
          }
          if (app.menu_csr >= app.mnuMax)
          {
            app.menu_csr = app.mnuMax - 1;
          }
        }
      }
      else
      {   // çÏê¨äÆóπÅEÇ±ÇÃëïîıÇéÒÇ¡ÇƒÇ¢Ç≠Ç©ÅH
        // selSys 7 confirms a slot choice. Confirming without selAsk 1 returns to slot choice
        // (selSys 6), and selAsk 1 goes to selSys 3.
        if ((app.selSys < 3) || (app.selSys == 7))
        {
          if (((app.joyCnt & 1225) == 0) &&
              ((app.joyTrg & 49152) != 0))
          {   // ÉLÅ[Ç≈ì¸óÕ
            app.selAsk = (sbyte)get_sc_key_idx( app.joyTrg & 49152 );
            flg = 1;
          }
          if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (flg != 0))
          {
            snd_req_sub(app,KEY_DIR_10,1);
            if (app.selSys == 7)
            {
              app.selSys = 6;
            }
            else
            {
              app.selSys = 0;
            }
            if (app.selAsk == 1)
            {   // çƒìxëIë
              app.selSys = 3;
            }
          }
          else if ((app.joyCnt & 192) != 0)
          {
            app.selAsk = (sbyte)((app.selAsk + 1) & 0x01);
            snd_req_sub(app,KEY_DIR_9,1);
          }
        }
        else if (app.selSys == 6)
        {   // ÉXÉçÉbÉgÇëIë
          // Slot choice: selItm ranges from 0 to selPos - 1 and wraps both ways, and touching the
          // slot already chosen confirms it. Example: with selPos 3, selItm 0 and bit 128 gives -1
          // + 3 = 2.
          w = app.selItm;
          if (((app.joyCnt & 1225) == 0) &&
              ((app.joyTrg & 245760) != 0))
          {   // ÉLÅ[Ç≈ì¸óÕ
            app.selItm = get_sc_key_idx( app.joyTrg & 245760 );
            if (w == app.selItm)
            {
              flg = 1;
            }
            else
            {
              snd_req_sub(app,KEY_DIR_9,1);
            }
          }
          if (((app.joyTrg & _KEY_DIR_SELECT) != 0) || (flg != 0))
          {
            snd_req_sub(app,KEY_DIR_10,1);
            app.selSys = 7;
            app.selAsk = 1;
          }
          else if ((app.joyCnt & 128) != 0)
          {
            app.selItm--;
            if (app.selItm < 0)
            {
              app.selItm += app.selPos;
            }
            snd_req_sub(app,KEY_DIR_9,1);
          }
          else if ((app.joyCnt & 64) != 0)
          {
            app.selItm++;
            if (app.selItm >= app.selPos)
            {
              app.selItm = 0;
            }
            snd_req_sub(app,KEY_DIR_9,1);
          }

          // Each slot change is mirrored into slot_param_lv[0] and shop_all_price.
          if (w != app.selItm)
          {
            app.slot_param_lv[0] = (short)app.selItm;
            app.shop_all_price = app.selItm;
          }
        }
        else
        {
          // In the remaining states (the code above sets 3, 4 and 5), a trigger in 17408 returns
          // to the list. Only selSys 3 also goes back to stage 1 through custom_end(app, 1).
          if ((app.joyTrg & 17408) != 0)
          {
            snd_req_sub(app,KEY_DIR_10,1);
            if (app.selSys == 3)
            {
              app.selEqu = 1;
              app.selOpt = 0;
              custom_end( app,1 );
            }
            app.selSys = 0;
          }
        }
      }
    }
  }
}
