/*
 * Handles a battle character reaching zero HP. btl_death_set saves a few status bits, zeroes HP,
 * clears the character and removes it from the action queue, then takes the party branch or the
 * enemy branch, and finally puts the saved bits back. The party branch resets SP limits,
 * animations and effect objects. The enemy branch plays death effects and adds experience, gold,
 * skill points and item drops to the battle totals, using item_drop_set. The queue helpers shift
 * entries in btl_act_que_tbl and btl_act_que_tbl_back, and btl_que_chr_pos_set uses them to move a
 * character to a given queue slot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	/// <summary>
	/// Each row holds five shorts. Column 1 is a scr_flg index that must be 1, column 4 is the
	/// enemy number to match, column 3 is the scr_flg counter to raise and column 2 is its cap. As
	/// declared here the array has zero rows, so GetLength(0) is 0.
	/// </summary>
	private short[,] sub_quest_mon_cnt = new short[0, 5];
	/// <summary>
	/// Set to 1 in this file whenever a battle effect GameObject is destroyed; nothing here sets it
	/// back.
	/// </summary>
	public sbyte res_unload_req_flg;		// 1: 使わなくなったリソースの解放要求

	/// <summary>
	/// Indices below btl_ply_max are party members; the rest are enemies, whose per-enemy tables
	/// are read at idx - btl_ply_max. When mode is 0, the treasure-box check can run. When mode is
	/// 2, the death effect and all rewards are skipped.
	/// </summary>
	private void btl_death_set(GameLib app, int idx, int mode)
	{
		long expGain;
		long goldGain;
		long bonus;
		int work = 0;
		int expRate = 1;
		int goldRate = 1;
		int lvRate;
		bool itemDropped = false;
		// These record flag bits before btl_chr_clear runs, so they can be OR-ed back at the end
		// of the method.
		bool keepFlgBit25 = false;
		bool keepFlg3Bit7 = false;
		bool keepFlg3Bit4 = false;
		bool keepFlg3Bit2 = false;
		bool keepFuyuu = false;
		bool scaleRestore = false;
		// For an enemy this bit is reapplied at the end, together with stat bit 16384. For a party
		// member the position is reset now instead.
		if ((app.btl_chr_flg2[idx] & 4) != 0)
		{
			if (idx >= app.btl_ply_max)
			{
				keepFuyuu = true;
			}
			else
			{
				btl_fuyuu_pos_reset(app, idx);
			}
		}
		if ((app.btl_chr_flg2[idx] & 33554432) != 0)
		{
			scaleRestore = true;
		}
		// The dying character heads the action queue, so it is the actor. Setting this other_flg
		// bit later blocks the duplicate-drop step.
		if (idx == app.btl_act_que_tbl[0])
		{
			app.other_flg |= KEY_DIR_2;
			app.bcombo_ply_flg = false;
		}
		if ((app.btl_chr_flg[idx] & 33554432) != 0)
		{
			keepFlgBit25 = true;
		}
		if ((app.btl_chr_flg3[idx] & 128) != 0)
		{
			keepFlg3Bit7 = true;
		}
		if ((app.btl_chr_flg3[idx] & KEY_DIR_2) != 0)
		{
			keepFlg3Bit4 = true;
		}
		if ((app.btl_chr_flg3[idx] & 4) != 0)
		{
			keepFlg3Bit2 = true;
		}
		// A treasure-box enemy outside numbers 220–225 that has not been opened yet is opened
		// instead of dying. Its HP is set to 1 and the method returns before any death processing.
		// Numbers 220–225, for example 221, go to hako_break_chk and then fall through into the
		// normal death.
		if (mode == 0 && idx >= app.btl_ply_max && (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0)
		{
			if (app.btl_emy_no[idx - app.btl_ply_max] < 220 || app.btl_emy_no[idx - app.btl_ply_max] >= 226)
			{
				if (!app.kibako_open_chr_flg[idx - app.btl_ply_max])
				{
					get_takara_set(app, idx, 0);
					app.btl_chr_hp[idx] = 1;
					app.kibako_open_flg = true;
					app.kibako_open_chr_flg[idx - app.btl_ply_max] = true;
					app.kibako_set_flg = false;
					app.kibako_idx = (sbyte)idx;
					app.takara_num--;
					// A pending command selection that points at this enemy slot would now point
					// at a removed target, so it is cleared.
					if (app.com_set_selUse == idx - app.btl_ply_max)
					{
						app.com_set_selUse = -1;
						app.com_set_area_check = -1;
					}
					btl_obj_animation_req(9 + (idx - app.btl_ply_max), emy_anime_name_tbl[1], 0f, 0);
					return;
				}
			}
			else
			{
				hako_break_chk(app, idx);
			}
		}
		if ((app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_ON) != 0 || (app.btl_chr_flg[idx] & 8388608) != 0)
		{
			if ((app.btl_chr_flg2[idx] & 16777216) != 0)
			{
				btl_chr_color_req_set(app, idx, 102, 102, 255, 60, 0);
			}
			else
			{
				btl_chr_color_req_set(app, idx, 255, 255, 255, 60, 0);
			}
		}
		if (idx < app.btl_ply_max)
		{
		}
		else
		{
			// Saved here because HP is forced to 0 a few steps below.
			app.keep_death_hp[idx - app.btl_ply_max] = app.btl_chr_hp[idx];
			// Gauges are credited only when a party member is acting. If that actor stands in area
			// 3 or higher, the character in area minus 3 receives the credit. The trigger gauge
			// gets 10, or 2 when btl_esc_flg is set.
			if (app.btl_act_que_tbl[0] < app.btl_ply_max)
			{
				int attacker = app.btl_act_que_tbl[0];
				if (app.btl_chr_area[app.btl_act_que_tbl[0]] >= 3)
				{
					attacker = btl_area_chr_get(app, app.btl_chr_area[app.btl_act_que_tbl[0]] - 3);
				}
				if (!app.btl_esc_flg)
				{
					tr_gauge_add(app, 10, attacker, 0);
				}
				else
				{
					tr_gauge_add(app, 2, attacker, 0);
				}
				chr_bskill_gauge_add(app, app.scr_hensu[1050 + app.btl_chr_area[attacker]], KEY_DIR_6);
				bpw_gauge_add(app, attacker, KEY_DIR_6);
			}
		}
		// The queue is compacted before btl_chr_death is raised. This matters because
		// btl_que_chr_del shifts entries up to btl_chr_max - btl_chr_death, and that count must
		// still include this character.
		app.btl_chr_hp[idx] = 0;
		app.btl_chr_hp_write[idx] = 0;
		btl_chr_clear(app, idx);
		btl_que_chr_del(app, idx);
		app.btl_chr_death++;
		if (idx < app.btl_ply_max)
		{
			app.btl_ply_death++;
			// scr_hensu[1050 + area] maps an area to a member number, which then indexes the
			// 800/418/554/730 tables. A member in area 0–2 with a partner in area+3 (entry not -1)
			// has the partner reset too.
			app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] = 0;
			app.btl_chr_bp_write[idx] = 0;
			if (app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
			{
				app.scr_hensu[800 + app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]] = 0;
				app.btl_chr_bp_write[btl_area_chr_get(app, app.btl_chr_area[idx] + 3)] = 0;
			}
			// The dead member's own trigger gauge is lowered by 20.
			tr_gauge_add(app, -20, idx, 0);
			int emyIdx = app.btl_ply_max;
			// Any enemy whose target lock points at this member is released (-1).
			while (emyIdx < app.btl_chr_max)
			{
				if (app.tag_lock_idx[emyIdx - app.btl_ply_max] == idx)
				{
					app.tag_lock_idx[emyIdx - app.btl_ply_max] = -1;
				}
				emyIdx++;
			}
			btl_obj_animation_req_clear(app, app.scr_hensu[1050 + app.btl_chr_area[idx]]);
			btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[idx]], 8, 0f, 0);
			if (app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
			{
				btl_obj_animation_req_clear(app, app.scr_hensu[1050 + app.btl_chr_area[idx] + 3]);
				btl_animation_req(app.scr_hensu[1050 + app.btl_chr_area[idx] + 3], 8, 0f, 0);
			}
			// The effect object is indexed by member number rather than by idx. The status-effect
			// object on the next check is indexed by idx.
			if (app.btl_efe_obj_id[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]]);
				app.btl_efe_obj_id[(int)app.scr_hensu[1050 + app.btl_chr_area[idx]]] = null;
				GSYS.res_unload_req_flg = 1;
			}
			if (app.btl_efe_obj_id_ijou[idx] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[idx]);
				app.btl_efe_obj_id_ijou[idx] = null;
				GSYS.res_unload_req_flg = 1;
			}
			// SP max is capped at the sum of the member's 418, 554 and 730 entries. The displayed
			// SP is then clamped to that cap and copied into btl_chr_sp.
			if (app.btl_chr_sp_max[idx] > app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[idx]]])
			{
				app.btl_chr_sp_max[idx] = app.scr_hensu[418 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] + app.scr_hensu[554 + app.scr_hensu[1050 + app.btl_chr_area[idx]]] + app.scr_hensu[730 + app.scr_hensu[1050 + app.btl_chr_area[idx]]];
			}
			if (app.btl_chr_sp_write[idx] > app.btl_chr_sp_max[idx])
			{
				app.btl_chr_sp_write[idx] = app.btl_chr_sp_max[idx];
			}
			app.btl_chr_sp[idx] = app.btl_chr_sp_write[idx];
			if (scaleRestore)
			{
				// The saved scale (factor × 100) is requested for the member and for a partner in
				// area+3 if there is one.
				btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), 60, 20);
				if (app.btl_chr_area[idx] < 3 && app.scr_hensu[1050 + app.btl_chr_area[idx] + 3] != -1)
				{
					btl_chr_scale_req_set(app, btl_area_chr_get(app, app.btl_chr_area[idx] + 3), (int)(app.btl_chr_scale_kp[idx, 0] * 100f), 60, 20);
				}
			}
		}
		else
		{
			if (app.com_set_selUse == idx - app.btl_ply_max)
			{
				app.com_set_selUse = -1;
				app.com_set_area_check = -1;
			}
			// No death effect for enemy numbers 214–219 and 226–231. Numbers 1, 2, KEY_DIR_1 and
			// 999 get six offset bursts. Other qualifying enemies get one burst.
			if (non_jaaku_mon_chk(app, idx) == 0 && mode != 2)
			{
				if (app.btl_emy_no[idx - app.btl_ply_max] < 214 || (app.btl_emy_no[idx - app.btl_ply_max] >= 220 && app.btl_emy_no[idx - app.btl_ply_max] < 226) || app.btl_emy_no[idx - app.btl_ply_max] >= 232)
				{
					efe_pos_set(app, idx, 0);
					if (app.btl_emy_no[idx - app.btl_ply_max] == 1 || app.btl_emy_no[idx - app.btl_ply_max] == 2 || app.btl_emy_no[idx - app.btl_ply_max] == KEY_DIR_1 || app.btl_emy_no[idx - app.btl_ply_max] == 999)
					{
						effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
						effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
						effect_request2(6, app.efe_pos[0] + KEY_DIR_6, app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
						effect_request2(6, app.efe_pos[0] + 10, app.efe_pos[1] - KEY_DIR_6, app.efe_pos[2], idx + 1, KEY_DIR_6, btl_efe_size_get(app, idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
						effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, KEY_DIR_6, btl_efe_size_get(app, idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
						effect_request2(6, app.efe_pos[0] - 10, app.efe_pos[1] + KEY_DIR_6, app.efe_pos[2], idx + 1, KEY_DIR_16, btl_efe_size_get(app, idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
					}
					else
					{
						effect_request2(6, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
					}
				}
			}
			// One fewer enemy on the field; area_data_del then releases its area slot.
			app.btl_mst_max--;
			area_data_del(app, idx);
			// Rewards are skipped while hoshoku_flg is set and in mode 2.
			if (!app.hoshoku_flg && mode != 2)
			{
				int lvBonus = 0;
				// scr_flg[140] raises the enemy level by 7 (value 2) or 14 (value 3) in the
				// level-gap formula. It also scales rewards further down.
				if (app.scr_flg[140] == 2)
				{
					lvBonus = 7;
				}
				else if (app.scr_flg[140] == 3)
				{
					lvBonus = 14;
				}
				lvRate = 100;
				// lvRate loses 10 per level that the party average exceeds the adjusted enemy
				// level, with a floor of KEY_DIR_ANA_ALL. Example: average 20, enemy 15, no bonus
				// gives 100 - 50 = 50. The bonus can push it above 100: average 16, enemy 15,
				// bonus 7 gives 100 - 10*(16-22) = 160.
				if (app.btl_chr_lv_ave > app.btl_emy_lv[idx - app.btl_ply_max])
				{
					lvRate -= 10 * (app.btl_chr_lv_ave - (app.btl_emy_lv[idx - app.btl_ply_max] + lvBonus));
					if (lvRate < KEY_DIR_ANA_ALL)
					{
						lvRate = KEY_DIR_ANA_ALL;
					}
				}
				// The ×100 followed by /100 leaves the integer unchanged. The monster flag 2048
				// multiplies both base values by 10.
				if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 2048) != 0)
				{
					expGain = ((long)((int)app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100) / 100L) * 10L;
					goldGain = ((long)((int)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100) / 100L) * 10L;
				}
				else
				{
					expGain = (long)((int)app.monster_dat_tbl[idx - app.btl_ply_max][14] * 100) / 100L;
					goldGain = (long)((int)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_1] * 100) / 100L;
				}
				// The multipliers apply in this order: escape flag ×3, scr_flg[140] ×1.5 or ×2,
				// flg2 bit ×40, then lvRate. Example: base exp 30, flag 140 = 2, lvRate 50 gives
				// 30 → 45 → 22.
				if (app.btl_esc_flg && (app.btl_chr_flg2[idx] & 4194304) != 0)
				{
					expGain = expGain * 300L / 100L;
					goldGain = goldGain * 300L / 100L;
				}
				if (app.scr_flg[140] == 2)
				{
					expGain = expGain * 150L / 100L;
					goldGain = goldGain * 150L / 100L;
				}
				else if (app.scr_flg[140] == 3)
				{
					expGain += expGain;
					goldGain += goldGain;
				}
				if ((app.btl_chr_flg2[idx] & 134217728) != 0)
				{
					expGain = expGain * 4000L / 100L;
					goldGain = goldGain * 4000L / 100L;
				}
				expGain = expGain * (long)lvRate / 100L;
				// Experience is never less than 1 per kill; gold may end at 0.
				if (expGain == 0L)
				{
					expGain = 1L;
				}
				goldGain = goldGain * (long)lvRate / 100L;
				// Overkill adds 5% per kill beyond the first, at least 1. Example: exp 200 with
				// over_kill_num 3 gives 200*10/100 = 20 bonus.
				if (app.over_kill_num[idx] > 1)
				{
					bonus = expGain * (5L * (app.over_kill_num[idx] - 1L)) / 100L;
					if (bonus <= 0L)
					{
						bonus = 1L;
					}
					app.btl_get_exp_bonus += (int)bonus;
					bonus = goldGain * (5L * (app.over_kill_num[idx] - 1L)) / 100L;
					if (bonus <= 0L)
					{
						bonus = 1L;
					}
					app.btl_get_gold_bonus += (int)bonus;
				}
				app.btl_get_exp += (int)expGain;
				app.btl_get_gold += (int)goldGain;
				app.btl_get_exp_bonus += (int)(expGain * (expRate - 1L));
				app.btl_get_gold_bonus += (int)(goldGain * (goldRate - 1L));
				// Each running total is capped at 9999999 after every kill.
				if (app.btl_get_exp > 9999999)
				{
					app.btl_get_exp = 9999999;
				}
				if (app.btl_get_gold > 9999999)
				{
					app.btl_get_gold = 9999999;
				}
				if (app.btl_get_exp_bonus > 9999999)
				{
					app.btl_get_exp_bonus = 9999999;
				}
				if (app.btl_get_gold_bonus > 9999999)
				{
					app.btl_get_gold_bonus = 9999999;
				}
				// Skill points start from a base set by the monster flags, raised by agility tier
				// (65/KEY_ALL_WORK_IDX/180/225). In the escape branch the base is 1–5 by agility,
				// multiplied by 3 for size 4 or 6 and by 5 for size 2. Example: agility 200, size
				// 2 gives 4*5 = 20.
				if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 2) != 0)
				{
					work = 10;
					if (app.btl_chr_agl[idx] >= 225)
					{
						work += KEY_DIR_26;
					}
					else if (app.btl_chr_agl[idx] >= 180)
					{
						work += KEY_DIR_16;
					}
					else if (app.btl_chr_agl[idx] >= KEY_ALL_WORK_IDX)
					{
						work += KEY_DIR_6;
					}
					else if (app.btl_chr_agl[idx] >= 65)
					{
						work += 10;
					}
				}
				else if ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_7] & 4) != 0 || app.btl_emy_no[idx - app.btl_ply_max] < KEY_DIR_16)
				{
					work = KEY_DIR_16;
					if (app.btl_chr_agl[idx] >= 225)
					{
						work += KEY_DIR_26;
					}
					else if (app.btl_chr_agl[idx] >= 180)
					{
						work += KEY_DIR_16;
					}
					else if (app.btl_chr_agl[idx] >= KEY_ALL_WORK_IDX)
					{
						work += KEY_DIR_6;
					}
					else if (app.btl_chr_agl[idx] >= 65)
					{
						work += 10;
					}
				}
				else if (!app.btl_esc_flg)
				{
					work = KEY_DIR_1;
				}
				else
				{
					work = 1;
					if (app.btl_chr_agl[idx] >= 225)
					{
						work = 5;
					}
					else if (app.btl_chr_agl[idx] >= 180)
					{
						work = 4;
					}
					else if (app.btl_chr_agl[idx] >= KEY_ALL_WORK_IDX)
					{
						work = 3;
					}
					else if (app.btl_chr_agl[idx] >= 65)
					{
						work = 2;
					}
					if (app.btl_chr_size[idx] == 4 || app.btl_chr_size[idx] == 6)
					{
						work *= 3;
					}
					else if (app.btl_chr_size[idx] == 2)
					{
						work *= 5;
					}
				}
				// These multipliers match the ones used for experience, with ×8 and ×KEY_DIR_6
				// instead of ×3 and ×40.
				if (app.btl_esc_flg && (app.btl_chr_flg2[idx] & 4194304) != 0)
				{
					work *= 8;
				}
				if ((app.btl_chr_flg2[idx] & 134217728) != 0)
				{
					work *= KEY_DIR_6;
				}
				if (app.scr_flg[140] == 2)
				{
					work = work * 150 / 100;
				}
				else if (app.scr_flg[140] == 3)
				{
					work += work;
				}
				if ((app.btl_chr_flg2[idx] & 16777216) != 0)
				{
					work++;
				}
				// The overkill bonus adds over_kill_num - 1, so a single kill adds nothing.
				if (app.over_kill_num[idx] > 0)
				{
					app.btl_get_skill_point_bonus += app.over_kill_num[idx] - 1;
				}
				// The ×1.5 uses integer division; for example, work 15 gives 22.
				app.btl_get_skill_point += work * 150 / 100;
				if (app.btl_get_skill_point >= 9999)
				{
					app.btl_get_skill_point = 9999;
				}
				if (app.btl_get_skill_point_bonus >= 9999)
				{
					app.btl_get_skill_point_bonus = 9999;
				}
				// Drops require fewer than 8 collected items and scr_flg[142] at 0. Outside escape
				// mode, a filled KEY_DIR_3 slot (rarity 1) always drops, and otherwise the
				// KEY_DIR_2 slot (rarity 0).
				if (app.get_item_cnt < 8 && app.scr_flg[142] == 0)
				{
					if (!app.btl_esc_flg)
					{
						if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
						{
							item_drop_set(app, idx, 1);
							itemDropped = true;
						}
						else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1)
						{
							item_drop_set(app, idx, 0);
							itemDropped = true;
						}
					}
					else
					{
						// In escape mode the drop chance is KEY_DIR_6 percent plus one point per
						// extra overkill. Nested rolls then choose the rarity 1 slot, the rarity 2
						// slot or the common slot.
						work = KEY_DIR_6;
						if (app.over_kill_num[idx] > 1)
						{
							work += app.over_kill_num[idx] - 1;
						}
						if (srnd(app) % 100 < work)
						{
							if (srnd(app) % 100 < KEY_DIR_ANA_ALL)
							{
								if (srnd(app) % 100 < 10 && app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
								{
									item_drop_set(app, idx, 1);
									itemDropped = true;
								}
							}
							else if (srnd(app) % 100 < 5)
							{
								if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
								{
									item_drop_set(app, idx, 2);
									itemDropped = true;
								}
							}
							else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1)
							{
								item_drop_set(app, idx, 0);
								itemDropped = true;
							}
						}
					}
					// Each later chance runs only while nothing has dropped and space remains.
					// This one rolls against equipment effect 92, then gives 66% to rarity 1 and
					// the rest to rarity 2.
					if (!itemDropped && app.get_item_cnt < 8)
					{
						work = (short)soubi_kouka_chk(app, -1, 92);
						if (srnd(app) % 100 < work)
						{
							if (srnd(app) % 100 < 66)
							{
								if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1)
								{
									item_drop_set(app, idx, 1);
									itemDropped = true;
								}
							}
							else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
							{
								item_drop_set(app, idx, 2);
								itemDropped = true;
							}
						}
					}
					// When the actor has this flag, a roll picks the first slot whose item id lies
					// in 62–99, checking common, then rarity 1, then rarity 2.
					if (!itemDropped && app.get_item_cnt < 8 && btl_flg_chk(app, app.btl_act_que_tbl[0], 2097152, 3) != 0 && srnd(app) % 100 < KEY_DIR_ANA_ALL)
					{
						if ((int)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] >= 62 && (int)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] <= 99)
						{
							item_drop_set(app, idx, 0);
							itemDropped = true;
						}
						else if ((int)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] >= 62 && (int)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] <= 99)
						{
							item_drop_set(app, idx, 1);
							itemDropped = true;
						}
						else if ((int)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] >= 62 && (int)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] <= 99)
						{
							item_drop_set(app, idx, 2);
							itemDropped = true;
						}
					}
					if (!itemDropped && app.get_item_cnt < 8)
					{
						// Holding item 385 raises the accumulated rare chance. A successful roll
						// prefers common below 70, rarity 1 below 95 and otherwise rarity 2,
						// falling through when a slot is -1.
						if (get_have_item_num(app, 385, 1) > 0)
						{
							app.rare_percentage_up += KEY_DIR_ANA_ALL;
						}
						if (srnd(app) % 100 < app.rare_percentage_up)
						{
							int rareRoll = srnd(app) % 100;
							if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2] != -1 && rareRoll < 70)
							{
								item_drop_set(app, idx, 0);
								itemDropped = true;
							}
							else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3] != -1 && rareRoll < 95)
							{
								item_drop_set(app, idx, 1);
								itemDropped = true;
							}
							else if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4] != -1)
							{
								item_drop_set(app, idx, 2);
								itemDropped = true;
							}
						}
					}
					// Equipment effect 68 copies the entry just added, at get_item_cnt - 1, into
					// the next slot and plays its drop effect again. itemDropped guarantees that
					// item_drop_set has already moved the count forward.
					if (itemDropped && (app.other_flg & KEY_DIR_2) == 0 && app.get_item_cnt < 8 && soubi_kouka_chk_sub(app, app.btl_act_que_tbl[0], 68, 1) != 0)
					{
						app.getItemEmyLv[(int)app.get_item_cnt] = app.getItemEmyLv[app.get_item_cnt - 1];
						app.getItemRareLv[(int)app.get_item_cnt] = app.getItemRareLv[app.get_item_cnt - 1];
						app.getItem[(int)app.get_item_cnt] = app.getItem[app.get_item_cnt - 1];
						efe_pos_set(app, idx, 0);
						effect_request2(drop_item_efe_no_get(app, app.getItem[(int)app.get_item_cnt], app.getItemRareLv[(int)app.get_item_cnt]), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 10, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
						app.get_item_cnt++;
					}
					// The accumulated rare chance is cleared after each rewarded kill that reaches
					// the drop checks.
					app.rare_percentage_up = 0;
				}
				Update_Counter(app, 1099, 1);
			}
			app.btl_chr_flg[idx] |= KEY_DIR_18;
			app.btldeathTime = KEY_DIR_7;
			if (app.btl_emy_no[idx - app.btl_ply_max] == 1 || app.btl_emy_no[idx - app.btl_ply_max] == 2 || app.btl_emy_no[idx - app.btl_ply_max] == KEY_DIR_1 || app.btl_emy_no[idx - app.btl_ply_max] == 999)
			{
				app.btldeathTime = KEY_DIR_28;
			}
			// Enemy numbers 1 and 2 take every other living enemy down with them through recursive
			// mode-0 calls, which also grant rewards. This enemy already has 0 HP, so it is not
			// visited again.
			if (app.btl_emy_no[idx - app.btl_ply_max] == 1 || app.btl_emy_no[idx - app.btl_ply_max] == 2)
			{
				work = app.btl_ply_max;
				while (work < app.btl_chr_max)
				{
					if (app.btl_chr_hp[work] > 0)
					{
						btl_death_set(app, work, 0);
					}
					work++;
				}
			}
			else if (app.scr_hensu[317] == 999)
			{
				app.btl_act_que_time_cnt[app.btl_ply_max + 1] = 0;
			}
			// Only the first matching row is counted, and the counter stops at the row's cap.
			work = 0;
			while (work < sub_quest_mon_cnt.GetLength(0))
			{
				if (app.scr_flg[(int)sub_quest_mon_cnt[work, 1]] == 1 && (int)app.btl_emy_no[idx - app.btl_ply_max] == (int)sub_quest_mon_cnt[work, 4])
				{
					if (app.scr_flg[(int)sub_quest_mon_cnt[work, 3]] < (int)sub_quest_mon_cnt[work, 2])
					{
						app.scr_flg[(int)sub_quest_mon_cnt[work, 3]]++;
					}
					break;
				}
				work++;
			}
			if (app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);
				app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
				GSYS.res_unload_req_flg = 1;
			}
			// These objects are destroyed on any enemy death, not only on the matching enemy's
			// death.
			if (app.lboss_gokou_id != null)
			{
				UnityEngine.Object.Destroy(app.lboss_gokou_id);
				app.lboss_gokou_id = null;
				GSYS.res_unload_req_flg = 1;
			}
			if (app.lboss_gokou_id2 != null)
			{
				UnityEngine.Object.Destroy(app.lboss_gokou_id2);
				app.lboss_gokou_id2 = null;
				GSYS.res_unload_req_flg = 1;
			}
		}
		// Each saved bit is OR-ed back, so it survives the clear even though the character is
		// dead.
		if (keepFlgBit25)
		{
			app.btl_chr_flg[idx] |= 33554432;
		}
		if (keepFlg3Bit7)
		{
			app.btl_chr_flg3[idx] |= 128;
		}
		if (keepFlg3Bit4)
		{
			app.btl_chr_flg3[idx] |= KEY_DIR_2;
		}
		if (keepFlg3Bit2)
		{
			app.btl_chr_flg3[idx] |= 4;
		}
		if (keepFuyuu)
		{
			app.btl_chr_flg2[idx] |= 4;
			app.btl_chr_stat[idx] |= 16384;
		}
		// Extra overkills feed counter 1099's neighbour 1009 for enemies only. The overkill count
		// is reset on every death.
		if (app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max)
		{
			Update_Counter(app, 1009, app.over_kill_num[idx] - 1);
		}
		app.over_kill_num[idx] = 0;
	}

	/// <summary>
	/// Appends one drop at get_item_cnt and then advances the count. rare 0, 1 and 2 read the
	/// KEY_DIR_2, KEY_DIR_3 and KEY_DIR_4 columns and store that rarity level; any other value does
	/// nothing. Callers check that get_item_cnt &lt; 8 first.
	/// </summary>
	private void item_drop_set(GameLib app, int idx, int rare)
	{
		if (rare == 0)
		{
			app.getItemEmyLv[(int)app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
			app.getItemRareLv[(int)app.get_item_cnt] = 0;
			app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2];
			efe_pos_set(app, idx, 0);
			effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_2], 0), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
		}
		else if (rare == 1)
		{
			app.getItemEmyLv[(int)app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
			app.getItemRareLv[(int)app.get_item_cnt] = 1;
			app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3];
			efe_pos_set(app, idx, 0);
			effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_3], 1), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
		}
		else if (rare == 2)
		{
			app.getItemEmyLv[(int)app.get_item_cnt] = app.btl_emy_lv[idx - app.btl_ply_max];
			app.getItemRareLv[(int)app.get_item_cnt] = 2;
			app.getItem[app.get_item_cnt++] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4];
			efe_pos_set(app, idx, 0);
			effect_request2(drop_item_efe_no_get(app, app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_4], 2), app.efe_pos[0], app.efe_pos[1], app.efe_pos[2], idx + 1, 0, btl_efe_size_get(app, idx), tag_pos_vec_get(app, idx), tag_pos_vec_get(app, idx));
		}
	}

	/// <summary>
	/// Removes idx from both queue tables by shifting the entries after it one place toward the
	/// front. The range ends at btl_chr_max - btl_chr_death, the live count before this death is
	/// counted. The last slot in that range keeps its old value.
	/// </summary>
	private void btl_que_chr_del(GameLib app, int idx)
	{
		int pos = que_tbl_pos_get(app, idx);
		pos++;
		while (pos < app.btl_chr_max - app.btl_chr_death)
		{
			app.btl_act_que_tbl[pos - 1] = app.btl_act_que_tbl[pos];
			pos++;
		}
		pos = que_tbl_pos_get2(app, idx);
		pos++;
		while (pos < app.btl_chr_max - app.btl_chr_death)
		{
			app.btl_act_que_tbl_back[pos - 1] = app.btl_act_que_tbl_back[pos];
			pos++;
		}
	}

	/// <summary>
	/// Linear search of btl_act_que_tbl; returns KEY_DIR_SC_UP when idx is absent. que_tbl_pos_get2
	/// does the same for the back table.
	/// </summary>
	private int que_tbl_pos_get(GameLib app, int idx)
	{
		int pos = 0;
		while (pos < KEY_DIR_SC_UP && app.btl_act_que_tbl[pos] != idx)
		{
			pos++;
		}
		return pos;
	}

	private int que_tbl_pos_get2(GameLib app, int idx)
	{
		int pos = 0;
		while (pos < KEY_DIR_SC_UP && app.btl_act_que_tbl_back[pos] != idx)
		{
			pos++;
		}
		return pos;
	}

	/// <summary>
	/// Moves idx to queue position set_idx. It deletes idx, then walks down from the last live
	/// slot, shifting entries right until it reaches set_idx. Example: [3,5,7,9] with 9 moved to
	/// slot 1 gives [3,9,5,7]. Characters with negative HP or absent from the queue are left
	/// unchanged.
	/// </summary>
	private void btl_que_chr_pos_set(GameLib app, int idx, int set_idx)
	{
		if (app.btl_chr_hp[idx] < 0)
		{
			return;
		}
		int pos = que_tbl_pos_get(app, idx);
		if (pos >= KEY_DIR_SC_UP)
		{
			return;
		}
		btl_que_chr_del(app, idx);
		pos = app.btl_chr_max - app.btl_chr_death - 1;
		while (pos >= 0)
		{
			if (pos <= set_idx)
			{
				app.btl_act_que_tbl[pos] = (short)idx;
				break;
			}
			if (pos > 0)
			{
				app.btl_act_que_tbl[pos] = app.btl_act_que_tbl[pos - 1];
			}
			pos--;
		}
		// In a tutorial battle every action time counter is cleared after a move.
		if (app.btl_tut_flg != 0)
		{
			pos = 0;
			while (pos < KEY_DIR_SC_UP)
			{
				app.btl_act_que_time_cnt[pos] = 0;
				pos++;
			}
		}
	}

	/// <summary>
	/// Marks all KEY_DIR_SC_UP initial queue positions as unset (-1).
	/// </summary>
	private void btl_que_chr_pos_ini_init(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_SC_UP; i++)
		{
			app.btl_que_chr_pos_ini[i] = -1;
		}
	}
}
