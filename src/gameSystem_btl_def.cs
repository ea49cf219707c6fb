/*
 * These are battle helpers on the partial gameSystem class: an item-effect message, modifiers on
 * normal-attack damage, linked follow-up hits on one target, undoing float and shrink position
 * offsets, and applying the shrink status. All of them read and write shared battle state on the
 * GameLib object. Indices below btl_ply_max are party members. Higher indices are monsters, whose
 * row in monster_dat_tbl is the index minus btl_ply_max. renkei_dam_set calls nor_atk_dam_chk_chk
 * after its own reductions, so the shared modifiers apply last.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public partial class gameSystem
{
  /// <summary>
  /// Takes the name from the Japanese or English name table. A nonzero mode logs through
  /// btl_msg_log_set2; zero uses btl_msg_log_set with an empty second string.
  /// </summary>
  private void item_kouka_msg_set(GameLib app, int item_no, int mode)
  {
    string data;
    if (japan)
    {
      data = item_nam_tbl[item_no] + "の効果発動！";
    }
    else
    {
      data = e_item_nam_tbl[item_no] + "'s effects triggered!";
    }
    if (mode != 0)
    {
      btl_msg_log_set2(app, data, KEY_DIR_MAX);
    }
    else
    {
      btl_msg_log_set(app, data, string.Empty, KEY_DIR_MAX);
    }
  }

  /// <summary>
  /// The steps run in a fixed order on a 64-bit copy, and each percentage compounds on the running
  /// total. For example, 100 damage with flag bit 0x2000 becomes 400, and an effect-134 value of 20
  /// then makes it 480.
  /// </summary>
  private int nor_atk_dam_chk_chk(GameLib app, int idx, int tag, int damage)
  {
    long new_damage;
    long val;
    int ret;
    ret = damage;
    new_damage = damage;
    if ((app.btl_chr_flg2[idx] & 0x00002000) != 0)
    {
      new_damage = new_damage * 4;
    }
    val = soubi_kouka_chk(app, idx, 134);
    if (val != 0)
    {
      new_damage += new_damage * val / 100;
    }
    // The same effect-134 value is added a second time when srnd(app) % 100 falls below it, so the
    // value is both a percentage and a chance.
    val = soubi_kouka_chk(app, idx, 134);
    if (((srnd(app) % 100) < val))
    {
      new_damage += new_damage * val / 100;
    }
    val = soubi_kouka_chk_sub(app, idx, 163, 1);
    // This adds four times the running total, so the damage is multiplied by five overall.
    if ((val >= 2) && (app.main_koudou_data[1, 1] == 7))
    {
      new_damage += new_damage * 4;
    }
    if ((app.btl_chr_flg2[tag] & 4) != 0)
    {
      val = soubi_kouka_chk(app, idx, KEY_DIR_13);
      if (val != 0)
      {
        new_damage += new_damage * val / 100;
      }
    }
    if ((app.btl_chr_flg2[idx] & 4) != 0)
    {
      val = soubi_kouka_chk(app, idx, KEY_DIR_MENU);
      if (val != 0)
      {
        new_damage += new_damage * val / 100;
      }
    }
    // This bonus applies only when the target is a monster whose KEY_DIR_7 data field has the
    // SYS_KEY_BUTTON_MOVE_END bit set.
    if (tag >= app.btl_ply_max)
    {
      if ((app.monster_dat_tbl[tag - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_MOVE_END) != 0)
      {
        val = soubi_kouka_chk(app, idx, KEY_DIR_SC_UP);
        if (val != 0)
        {
          new_damage += new_damage * val / 100;
        }
      }
    }
    if ((app.other_flg & 8) != 0)
    {
      val = soubi_kouka_chk(app, idx, 11);
      if (val != 0)
      {
        new_damage += new_damage * val / 100;
      }
    }
    // Multiplies by the last decimal digit of btl_chr_hp_write; for example, 1234 gives ×4. A
    // digit of 0 would zero the damage, so the result is raised to 1.
    if (soubi_kouka_chk(app, idx, 96) != 0)
    {
      new_damage *= app.btl_chr_hp_write[idx] % 10;
      if (new_damage == 0)
      {
        new_damage = 1;
      }
    }
    // The result is cast back to int before damage_counter_stop. Afterwards, any nonzero incoming
    // damage is never reduced to nothing.
    damage = (int)new_damage;
    damage = damage_counter_stop(app, damage, 0);
    if ((ret != 0) && (damage <= 0))
    {
      damage = 1;
    }
    return (damage);
  }

  /// <summary>
  /// Handles party members, other than the actor at the head of the queue, that have flag bit
  /// 0x80000 and are linked to this target through renkei_atk_chr_idx. Each one deals its own
  /// btl_damage_get damage, raised by effect 101 and cut by a quarter. Returns 1 if any linked hit
  /// landed.
  /// </summary>
  private int renkei_dam_set(GameLib app, int tag)
  {
    int idx;
    int cnt;
    int i;
    int col;
    int magazine;
    int damage;
    int ret_val;
    ret_val = 0;
    app.dam_draw_position = 1;
    // magazine is the starting draw parameter: 8 in manual battle when sys_save[KEY_DIR_8] is at
    // least 1, otherwise KEY_DIR_8. Each draw then steps it by 12 or 8 under the same test.
    magazine = KEY_DIR_8;
    if ((app.btl_auto_flg_chg_chk_flg == false) && (app.sys_save[KEY_DIR_8] >= 1))
    {
      if (app.btl_auto_flg == false)
      {
        magazine = 8;
      }
    }

    for (idx = 0; idx < app.btl_ply_max; idx++)
    {
      if ((((app.btl_chr_flg2[idx] & 0x00080000) != 0) && (app.renkei_atk_chr_idx[idx] == tag)) && (idx != app.btl_act_que_tbl[0]))
      {
        damage = btl_damage_get(app, idx, tag, 0);
        int valval = soubi_kouka_chk(app, idx, 101);
        if (valval != 0)
        {
          damage += damage * valval / 100;
        }
        // Integer division cuts a quarter, so 100 becomes 75, and 3 stays 3.
        damage -= (damage / 4);
        damage = nor_atk_dam_chk_chk(app, idx, tag, damage);
        cnt = 1;
        // A missed link still draws, but with 0 damage. A hit is floored at 1 and marks the return
        // value.
        if (app.renkei_atk_hit_flg[idx] == false)
        {
          damage = 0;
        }
        else
        {
          if (damage <= 0)
          {
            damage = 1;
          }
          ret_val = 1;
        }
        col = 2;
        // Colour 2 is the default, and 6 is used when renkei_atk_clr_flg is set for this member.
        if (app.renkei_atk_clr_flg[idx])
        {
          col = 6;
        }
        int back_up;
        back_up = damage;

        // cnt is always 1, so each member draws once. back_up restores the damage after
        // dam_draw_req_sub replaces it.
        for (i = 0; i < cnt; i++)
        {
          damage = dam_draw_req_sub(app, tag, damage * -1, magazine, col);
          if (damage != 0)
          {
            skl_combo_num_add(app, app.btl_act_que_tbl[0]);
          }
          if ((app.btl_auto_flg_chg_chk_flg == false) && (app.sys_save[KEY_DIR_8] >= 1))
          {
            if (app.btl_auto_flg == false)
            {
              magazine += 12;
            }
            else
            {
              magazine += 8;
            }
          }
          else
          {
            magazine += 8;
          }
          // Starting from 1, the draw slot runs 1 through 6, then wraps to 0.
          app.dam_draw_position++;
          if (app.dam_draw_position >= 7)
          {
            app.dam_draw_position = 0;
          }
          damage = back_up;
        }
      }
    }
    return (ret_val);
  }

  /// <summary>
  /// A player's object is found through the area slot in scr_hensu[1050 + area], and a monster's at
  /// 9 plus its monster index. The child object at 118 + slot or 126 + monster index is zeroed. The
  /// main object is lowered by the stored float offset, and the offset is cleared so a repeated
  /// call moves nothing.
  /// </summary>
  private void btl_fuyuu_pos_reset(GameLib app, int chr_idx)
  {
    Vector3 vec;
    int obj;
    int area_num;
    area_num = app.scr_hensu[1050 + app.btl_chr_area[chr_idx]];
    if (chr_idx < app.btl_ply_max)
    {
      obj = area_num;
      GSYS.cobj_data_obj[118 + area_num].transform.localPosition = new Vector3(0, 0, 0);
    }
    else
    {
      obj = 9 + (chr_idx - app.btl_ply_max);
      GSYS.cobj_data_obj[126 + (chr_idx - app.btl_ply_max)].transform.localPosition = new Vector3(0, 0, 0);
    }
    vec = GSYS.cobj_data_obj[obj].transform.position;
    vec.y -= app.kp_add_fuyuu_ofs_y[chr_idx];
    GSYS.cobj_data_obj[obj].transform.position = vec;
    app.kp_add_fuyuu_ofs_y[chr_idx] = 0;
  }

  /// <summary>
  /// Shifts the object back on x by kp_add_mini_ofs_x. A player in slot 6 also has scale_pow reset.
  /// </summary>
  private void btl_mini_pos_reset(GameLib app, int chr_idx)
  {
    Vector3 vec;
    int obj;
    int area_num;
    area_num = app.scr_hensu[1050 + app.btl_chr_area[chr_idx]];
    if (chr_idx < app.btl_ply_max)
    {
      obj = area_num;
      if (app.scr_hensu[1050 + app.btl_chr_area[chr_idx]] == 6)
      {
        app.scale_pow = 0;
      }
    }
    else
    {
      obj = 9 + (chr_idx - app.btl_ply_max);
    }
    vec = GSYS.cobj_data_obj[obj].transform.position;
    vec.x -= app.kp_add_mini_ofs_x[chr_idx];
    GSYS.cobj_data_obj[obj].transform.position = vec;
  }

  /// <summary>
  /// The animation lasts 60 frames, or 6 under auto battle. The message depends on whether the
  /// actor at the head of the queue is a monster. Monsters whose data field 1 equals 2 shrink by
  /// twice the usual amount.
  /// </summary>
  private void btl_mini_dat_set(GameLib app, int idx)
  {
    int ATK_TIME_NOR = 60;
    int chk_idx;
    if (app.btl_auto_flg)
    {
      ATK_TIME_NOR = 6;
    }
    stat_counter_set(app, idx, KEY_DIR_13, 5, 8);
    btl_chr_flg_set2(app, idx, 0x42000000);
    if (japan)
    {
      if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
      {
        btl_msg_log_set(app, "体が小さくなってしまった・・・", string.Empty, 60);
      }
      else
      {
        btl_msg_log_set(app, "体を小さくさせた", string.Empty, 60);
      }
    }
    else
    {
      if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
      {
        btl_msg_log_set(app, "Shrunk down...", string.Empty, 60);
      }
      else
      {
        btl_msg_log_set(app, "Shrunk down!", string.Empty, 60);
      }
    }
    if ((idx < app.btl_ply_max) && (app.scr_hensu[1050 + app.btl_chr_area[idx]] == 6))
    {
      app.scale_pow = 0;
    }
    // When btl_vector_flg_chk is zero, a single value of 30 or 60 times the kept x scale is
    // requested. Otherwise x and y are requested separately from 0.3 or 0.6 of the kept scale,
    // with x negated.
    if (btl_vector_flg_chk(app, idx) == 0)
    {
      if (idx >= app.btl_ply_max)
      {
        if ((app.monster_dat_tbl[idx - app.btl_ply_max][1] == 2))
        {
          btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * (60)), ATK_TIME_NOR * 1, 0);
        }
        else
        {
          btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * (30)), ATK_TIME_NOR * 1, 0);
        }
      }
      else
      {
        btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * (30)), ATK_TIME_NOR * 1, 0);
      }
      // When scr_hensu[KEY_DIR_6] is at least 100, a character in area 0 to 2 also scales whoever
      // stands in area + 3, if that slot is not -1.
      if ((app.scr_hensu[KEY_DIR_6] >= 100) && (app.btl_chr_area[idx] < 3))
      {
        if (app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
        {
          chk_idx = btl_area_chr_get(app, app.btl_chr_area[idx] + 3);
          btl_chr_scale_req_set(app, chk_idx, (int)(app.btl_chr_scale_kp[chk_idx, 0] * (30)), ATK_TIME_NOR * 1, 0);
        }
      }
    }
    else
    {
      if (idx >= app.btl_ply_max)
      {
        if ((app.monster_dat_tbl[idx - app.btl_ply_max][1] == 2))
        {
          btl_chr_scale_req_set2(app, idx, app.btl_chr_scale_kp[idx, 0] * (0.6f) * (-1), app.btl_chr_scale_kp[idx, 1] * (0.6f), app.btl_chr_scale[idx, 2], ATK_TIME_NOR * 1, 0);
        }
        else
        {
          btl_chr_scale_req_set2(app, idx, app.btl_chr_scale_kp[idx, 0] * (0.3f) * (-1), app.btl_chr_scale_kp[idx, 1] * (0.3f), app.btl_chr_scale[idx, 2], ATK_TIME_NOR * 1, 0);
        }
      }
      else
      {
        btl_chr_scale_req_set2(app, idx, app.btl_chr_scale_kp[idx, 0] * (0.3f) * (-1), app.btl_chr_scale_kp[idx, 1] * (0.3f), app.btl_chr_scale[idx, 2], ATK_TIME_NOR * 1, 0);
      }
      if ((app.scr_hensu[KEY_DIR_6] >= 100) && (app.btl_chr_area[idx] < 3))
      {
        if (app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
        {
          chk_idx = btl_area_chr_get(app, app.btl_chr_area[idx] + 3);
          btl_chr_scale_req_set2(app, chk_idx, app.btl_chr_scale_kp[idx, 0] * (0.3f) * (-1), app.btl_chr_scale_kp[idx, 1] * (0.3f), app.btl_chr_scale[idx, 2], ATK_TIME_NOR * 1, 0);
        }
      }
    }
  }

}
