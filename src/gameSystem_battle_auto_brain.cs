/*
 * Drives the automatic side of battle: idle animations for enemies and party members, attack hit
 * and sound timing, BP gain shared with a paired partner, and the auto-battle choice of an action
 * for a party member. auto_brain_set is the center. It draws an action code (koudou) from
 * job_brain_tbl weights and tries to carry it out through skill or item lists built into
 * have_item_list and filtered into bh_item_list. The skill lists are ordered by skl_pw_data_get
 * through bh_item_list_sort and vetted by koudou_ply_chk. If nothing can be carried out, it rolls
 * a fallback. All state passes through GameLib fields such as Attack_Target, selUse, skillIdxSta,
 * k_skl_idx and the list lengths, so each list length is cleared before its builder runs, and the
 * skill indices are set before koudou_ply_chk reads them.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


public partial class gameSystem {
	/// <summary>
	/// Read in pairs by btl_chr_ani_ctrl: entry mode*2 is the looping animation and mode*2+1 its
	/// variation. With two entries, only mode 0 stays in range.
	/// </summary>
	private string[]    c_ani_name = { "0", "1" };	// anime_name_tbl の待機ループと変化
	/// <summary>
	/// One row per character number (chr_no). Column 0 is the attack-animation time that raises
	/// atk_hit_draw_flg, and column 1 the time that raises atk_hit_draw_flg2. A value of -1 in
	/// column 1 turns that second trigger off.
	/// </summary>
	private float[,]    btl_atk_snd_req_tbl = new float[9, 2];
	/// <summary>
	/// Skill numbers that let a type-11 skill into bh_item_list in have_skill_list_data_get. While
	/// the array is empty, no type-11 skill is listed.
	/// </summary>
	private int[] sup_skill_tbl = new int[0];
	/// <summary>
	/// Effect codes that make koudou_ply_chk refuse a skill when they appear in skill column 8 or
	/// 9. An empty array refuses nothing on this ground.
	/// </summary>
	private short[] jidou_non_use_skill_kouka_list = new short[0];

	/// <summary>
	/// Enemy objects live at cobj_data_obj[9 + emy_idx]. btl_emy_ani_idx_chk takes the battle index
	/// (emy_idx + btl_ply_max) and a slot. Slots 0 and 1 give the loop and its variation while the
	/// monster_dat_tbl flag bit is clear, and slots 2 and 3 do the same once it is set.
	/// </summary>
	void btl_emy_ani_ctrl(gameSystem.GameLib app, int emy_idx, int type)
	{
		if ((UnityEngine.Object)GSYS.cobj_data_obj[9 + emy_idx] != (UnityEngine.Object)null)
		{
			UnityEngine.AnimationState animationState = GSYS.cobj_data_obj[9 + emy_idx].GetComponent<UnityEngine.Animation>()[this.emy_anime_name_tbl[this.btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 0)]];
			// The loop restarts only while the current animation type is still the slot-0 loop and
			// its state has played to its full length.
			if ((int)this.cobj_ani_type[9 + emy_idx] == this.btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 0) && animationState.time >= animationState.length && (app.monster_dat_tbl[(int)emy_idx][ KEY_DIR_7] & SYS_KEY_BUTTON_ON) == 0)
			{
				// While scr_hensu[317] holds 166, 177 or 150, a finished loop is left stopped
				// rather than rewound.
				if (app.scr_hensu[317] != 166 && app.scr_hensu[317] != 177 && app.scr_hensu[317] != 150)
				{
					// Setting time back to 0 replays the loop from its start, with no new request
					// needed.
					animationState.time = 0f;
					// srnd % 100 gives 0..99, so the variation is requested, with a 0.1 fade, on a
					// roll below KEY_DIR_1. This happens only if the variation is not already
					// playing.
					if (!GSYS.cobj_data_obj[9 + emy_idx].GetComponent<UnityEngine.Animation>().IsPlaying(this.emy_anime_name_tbl[this.btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 1)]) && (int)((uint)this.srnd(app) % 100U) < KEY_DIR_1)
					{
						this.btl_emy_animation_req(emy_idx, this.btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 1), 0.1f, 1);
					}
				}
			}
			else if ((app.monster_dat_tbl[emy_idx][ KEY_DIR_7] & SYS_KEY_BUTTON_ON) != 0)
			{
				// Flagged monsters follow the same restart-and-maybe-vary pattern with slots 2 and
				// 3, but without the scr_hensu[317] exception.
				animationState = GSYS.cobj_data_obj[9 + emy_idx].GetComponent<UnityEngine.Animation>()[this.emy_anime_name_tbl[this.btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 2)]];
				if ((int)this.cobj_ani_type[9 + emy_idx] == this.btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 2) && animationState.time >= animationState.length)
				{
					animationState.time = 0f;
					if (!GSYS.cobj_data_obj[9 + emy_idx].GetComponent<UnityEngine.Animation>().IsPlaying(this.emy_anime_name_tbl[this.btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 3)]) && (int)((uint)this.srnd(app) % 100U) < KEY_DIR_1)
					{
						this.btl_emy_animation_req(emy_idx, this.btl_emy_ani_idx_chk(app, emy_idx + app.btl_ply_max, 3), 0.1f, 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Party objects sit in slots 0 to 5. Each non-null one is handed to g3d_del_req, and null
	/// slots are skipped.
	/// </summary>
	void btl_chr_obj_layer_reset()
	{
		for (int i = 0; i < 6; i++)
		{
			if ((UnityEngine.Object)GSYS.cobj_data_obj[i] != (UnityEngine.Object)null)
			{
				this.g3d_del_req(GSYS.cobj_data_obj[i]);
			}
		}
	}

	float obj_ani_time_get(int obj_idx, string ani_name)
	{
		// A missing object yields 0, which btl_atk_snd_flg_set compares like any other time.
		if ((UnityEngine.Object)GSYS.cobj_data_obj[obj_idx] != (UnityEngine.Object)null)
		{
			UnityEngine.AnimationState animationState = GSYS.cobj_data_obj[obj_idx].GetComponent<UnityEngine.Animation>()[ani_name];
			return animationState.time;
		}
		return 0f;
	}

	/// <summary>
	/// Party version of the idle loop. motion_chg_chk, with the formation index from
	/// btl_tairetu_idx_get, gives the loop type (0) and the variation type (1). The variation is
	/// also held back while learning_msg_wait is nonzero, and it is requested with no fade.
	/// </summary>
	void btl_chr_ani_ctrl(gameSystem.GameLib app, int cha, int mode)
	{
		if ((UnityEngine.Object)GSYS.cobj_data_obj[cha] != (UnityEngine.Object)null)
		{
			UnityEngine.AnimationState animationState = GSYS.cobj_data_obj[cha].GetComponent<UnityEngine.Animation>()[this.c_ani_name[mode * 2]];
			int idx = this.btl_tairetu_idx_get(app, cha);
			if ((int)this.cobj_ani_type[cha] == this.motion_chg_chk(app, idx, 0) && animationState.time >= animationState.length)
			{
				animationState.time = 0f;
				if (!GSYS.cobj_data_obj[cha].GetComponent<UnityEngine.Animation>().IsPlaying(this.c_ani_name[mode * 2 + 1]) && (int)((uint)this.srnd(app) % 100U) < KEY_DIR_1 && app.learning_msg_wait == 0)
				{
					this.btl_animation_req(cha, this.motion_chg_chk(app, idx, 1), 0f, 0);
				}
			}
		}
	}

	/// <summary>
	/// Polled while the attack animation anime_name_tbl[10] plays. Each trigger fires once per
	/// attack, because its _chk flag is raised together with its draw flag, and the _chk flags must
	/// be cleared before the next attack.
	/// </summary>
	void btl_atk_snd_flg_set(gameSystem.GameLib app, int idx)
	{
		int chr_no;
		
		float spd_div = 1f;
		
		// In auto battle the thresholds are halved. For example, a table time of 0.6 fires once
		// the animation passes 0.3.
		if (app.btl_auto_flg) {
			spd_div = 2f;
		}
		// scr_hensu[1050 + area] maps a battle area to a character number. The same mapping is
		// used throughout this file.
		chr_no = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[idx]];
		float ani_time = this.obj_ani_time_get(chr_no, this.anime_name_tbl[10]);
		if ((double)this.btl_atk_snd_req_tbl[chr_no, 1] != -1.0 && !app.atk_hit_draw_flg_chk2 && ani_time >= this.btl_atk_snd_req_tbl[chr_no, 1] / spd_div)
		{
			app.atk_hit_draw_flg_chk2 = (app.atk_hit_draw_flg2 = true);
		}
		if (!app.atk_hit_draw_flg_chk && ani_time >= this.btl_atk_snd_req_tbl[chr_no, 0] / spd_div)
		{
			app.atk_hit_draw_flg_chk = (app.atk_hit_draw_flg = true);
		}
	}

	/// <summary>
	/// Mode 0 makes the partner three areas away gain BP as well.
	/// </summary>
	void bpw_gauge_add(gameSystem.GameLib app, int idx, int add_val)
	{
		this.bpw_gauge_add_sub(app, idx, add_val, 0);
	}

	/// <summary>
	/// Only party indices (idx &lt; btl_ply_max) gain BP, and character number 6 is skipped.
	/// Positive gains are raised first by equipment effect 58 and then by the weapon parameter. For
	/// example, 20 with 50% becomes 30, and with a further 10% becomes 33. Negative values skip
	/// both boosts. The result is clamped to 0..scr_hensu[792 + number].
	/// </summary>
	void bpw_gauge_add_sub(gameSystem.GameLib app, int idx, int add_val, int mode)
	{
		if (idx < app.btl_ply_max)
		{
			int number = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[idx]];
			if (number != 6)
			{
				int per;
				if (add_val > 0)
				{
					per = this.soubi_kouka_chk(app, idx, 58);
					if (per != 0)
					{
						add_val += add_val * per / 100;
					}
					per = this.get_wep_param_chk(app, app.scr_hensu[1694 + number], KEY_DIR_6);
					if (per != -1)
					{
						add_val += add_val * per / 100;
					}
				}
				app.btl_chr_bp_write[idx] += add_val;
				if (app.btl_chr_bp_write[idx] > app.scr_hensu[792 + number])
				{
					app.btl_chr_bp_write[idx] = app.scr_hensu[792 + number];
				}
				else if (app.btl_chr_bp_write[idx] < 0)
				{
					app.btl_chr_bp_write[idx] = 0;
				}
				
				if (mode == 0) {
					// The partner sits at area + 3. A value of -1 (empty) or 6 leaves the partner
					// out.
					number = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[idx] + 3];
					if (number != -1 && number != 6) {
						int pair_idx = this.btl_area_chr_get(app, (int)app.btl_chr_area[idx] + 3);
						// add_val already carries the first character's boosts, so the partner's
						// boosts compound. For example, 30 with another 50% becomes 45.
						if (add_val > 0)
						{
							per = this.soubi_kouka_chk(app, pair_idx, 58);
							if (per != 0)
							{
								add_val += add_val * per / 100;
							}
							per = this.get_wep_param_chk(app, app.scr_hensu[1694 + number], KEY_DIR_6);
							if (per != -1)
							{
								add_val += add_val * per / 100;
							}
						}
						app.btl_chr_bp_write[pair_idx] += add_val;
						if (app.btl_chr_bp_write[pair_idx] > app.scr_hensu[792 + number])
						{
							app.btl_chr_bp_write[pair_idx] = app.scr_hensu[792 + number];
						}
						else if (app.btl_chr_bp_write[pair_idx] < 0)
						{
							app.btl_chr_bp_write[pair_idx] = 0;
						}					
					}				
				}
			}
		}
	}

	void auto_brain_set(gameSystem.GameLib app, int chr_idx)
	{
		// list_mode goes to use_skill_list_set for koudou 1 and 2. Koudou 3 uses mode 5 instead.
		int list_mode = 4;
		int number = (int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx]];
		app.skillIdxSta = 0;
		app.k_skl_idx = 0;
		int koudou = -1;
		// Targets are cleared before the first-enemy search below picks tag_keep.
		this.btl_target_reset(app);
		int num2 = 6;
		short tag_keep = -1;
		int zoku_bits = -1;
		// use_zoku_set fills use_zoku_tbl and use_zoku_max for this character before the mask loop
		// reads them.
		this.use_zoku_set(app, number, 0);
		for (int k = 0; k < (int)app.use_zoku_max; k++)
		{
			zoku_bits |= 1 << (int)app.use_zoku_tbl[k];
		}
		// Takes the first area from 6 upward that holds an enemy. Once area 10 has been checked,
		// the target becomes btl_ply_max instead. tag_keep is the target restored when an attempt
		// fails.
		do
		{
			tag_keep = (short)this.area_emy_idx_get(app, num2);
			num2++;
			if (num2 > 10)
			{
				num2 = 6;
				tag_keep = app.btl_ply_max;
				break;
			}
			
		}while (tag_keep == -1);
		// target_reset settles the search result. Attack_Target and tag_keep start out equal.
		tag_keep = app.Attack_Target = this.target_reset(app, (int)tag_keep, 0);
		while (true)
		{
			if (!app.bcombo_ply_flg && (app.scr_hensu[1013 + number] == 0 || app.scr_hensu[1013 + number] == 6) && app.auto_brain_hosei_chk[chr_idx] > 0) {
				koudou = app.job_brain_tbl[number, 1];
				app.auto_brain_hosei_chk[chr_idx] = 0;
			}
			else {
				// Weighted draw over seven (rate, act) pairs. Each rate is multiplied by the
				// sakusen factor for its act. A pair passes when roll + 1 < rate, so a rate of 30
				// accepts rolls 0..28 (29%). The passes repeat until some pair sticks.
				while (koudou == -1) {
					for (int j = 0; j < 7; j++) {
						int rate = app.job_brain_tbl[number, j * 2];
						int act = app.job_brain_tbl[number, j * 2 + 1];
						rate *= this.sakusen_num_chg_get(app, act, 4, chr_idx);
						if ((int)((uint)this.srnd(app) % 100U) + 1 < rate) {
							koudou = act;
							// A rejected pick resets koudou to -1 so later pairs in the same pass can
							// still try.
							if (koudou == 3 && this.btl_stat_chk(app, chr_idx, 2048) != 0) {
								koudou = -1;
								continue;
							}
							if ((koudou == 1 || koudou == 2) && this.btl_stat_chk(app, chr_idx, 2048) != 0) {
								koudou = -1;
								continue;
							}
							// Codes 4 and 5 are refused when scr_hensu[KEY_DIR_6] >= 100 and the
							// character stands in areas 0-2.
							if ((koudou == 4 || koudou == 5) && (app.scr_hensu[KEY_DIR_6] >= 100 && app.btl_chr_area[chr_idx] < 3)) {
								koudou = -1;
								continue;
							}
							// In areas 3 and up, a drawn 0 or 6 becomes 7. continue lets a later
							// pair that passes its roll overwrite that 7.
							if ((koudou == 0 || koudou == 6) && (app.scr_hensu[KEY_DIR_6] >= 100 && app.btl_chr_area[chr_idx] >= 3)) {
								koudou = 7;
								continue;
							}
							else {
								break;
							}
						}
					}
				}
			}
			// Setting 4 or 10 turns a plain attack into 6, or into 7 in the same back-area case.
			if ((app.scr_hensu[1013 + number] == 4 || app.scr_hensu[1013 + number] == 10) && koudou == 0) {
				koudou = 6;
				if (app.scr_hensu[KEY_DIR_6] >= 100 && app.btl_chr_area[chr_idx] >= 3) {
					koudou = 7;
				}
			}
			if (koudou != -1) {
				// Each attempt starts with the item indices and the list length at 0, so stale
				// entries from a failed attempt are not reused.
				app.itemIdx = (app.itemIdxSta = (short)(app.have_item_list_max = 0));
				bool skl_none_flg = false;
				switch (koudou)
				{
				// Below 100 the attack data and target are set at once, with the target built from
				// selUse + btl_ply_max. From 100 up the attack is stored as command 3 through
				// btl_main_char_cmd_keep.
				case 0:
					app.btl_com_dat = 1;
					app.area_check = 0;
					this.fast_tag_set(app, 1);
					if (app.scr_hensu[KEY_DIR_6] < 100)
					{
						this.btl_attack_dat_set(app);
						this.btl_target_reset(app);
						app.Attack_Target = this.target_reset(app, (int)(app.selUse + app.btl_ply_max), 0);
						app.Attack_Target = (short)this.nor_atk_tag_set(app, chr_idx, (int)app.Attack_Target);
					}
					else
					{
						this.btl_main_char_cmd_keep(app, chr_idx, 3, 0, (int)(app.selUse + app.btl_ply_max));
					}
					break;
				// Branches on main_koudou_data[0, 1]. A value of 3 starts a one-hit combo and sets
				// attack data. A value of 0 runs def_action_set, and with effect 166 at level 2 or
				// more it also switches phase and draws a value of the character's max HP. Any
				// other value stores command 7 and starts a one-hit combo.
				case 7:
					if (app.main_koudou_data[0, 1] == 3)
					{
						app.btl_com_dat = 1;
						app.area_check = 0;
						this.btl_main_char_cmd_keep(app, chr_idx, 7, 0, (int)(app.selUse + app.btl_ply_max));
						app.bcombo_ply_flg = true;
						app.bcombo_num_idx = 0;
						app.bcombo_num_max = 1;
						this.btl_attack_dat_set(app);
						this.btl_target_reset(app);
						app.Attack_Target = this.target_reset(app, (int)(app.selUse + app.btl_ply_max), 0);
						app.Attack_Target = (short)this.nor_atk_tag_set(app, chr_idx, (int)app.Attack_Target);
					}
					else if (app.main_koudou_data[0, 1] == 0)
					{
						this.def_action_set(app);
						app.btl_pha = 5;
						if (this.soubi_kouka_chk_sub(app, chr_idx, 166, 1) >= 2)
						{
							app.btl_pha = KEY_DIR_18;
							this.dam_draw_req(app, (int)app.main_koudou_data[0, 0], this.btl_chr_hpmax_get(app, chr_idx), 0, KEY_DIR_14, 0);
						}
					}
					else
					{
						this.btl_main_char_cmd_keep(app, chr_idx, 7, 0, (int)(app.selUse + app.btl_ply_max));
						app.btl_pha = 5;
						app.bcombo_ply_flg = true;
						app.bcombo_num_idx = 0;
						app.bcombo_num_max = 1;
					}
					break;
				case 6:
					if (app.scr_hensu[KEY_DIR_6] < 100)
					{
						this.def_action_set(app);
						app.btl_pha = 5;
					}
					else
					{
						this.btl_main_char_cmd_keep(app, chr_idx, 0, 0, (int)(app.selUse + app.btl_ply_max));
					}
					break;
				case 1:
				case 3:
					if (koudou == 1)
					{
						app.have_item_list_max = 0;
						// Koudou 1 lists with zoku_bits and list_mode. Koudou 3 lists with -1 and
						// mode 5.
						this.use_skill_list_set(app, zoku_bits, number,(int)(list_mode));
					}
					else
					{
						app.have_item_list_max = 0;
						this.use_skill_list_set(app, -1, number, 5);
					}
					if (app.have_item_list_max != 0)
					{
						num2 = 6;
						bool self_flg = false;
						// && binds tighter than ||, so setting 4 takes the self-target list on its
						// own. Otherwise the self-target list needs all of these: no combo,
						// brain_action_time >= 6 or btl_chr_turn == 1, no escape, and a 60% roll.
						if (!app.bcombo_ply_flg && (((int)app.brain_action_time[chr_idx] >= num2 || app.btl_chr_turn[chr_idx] == 1) && !app.btl_esc_flg && (int)((uint)this.srnd(app) % 100U) < 60) || app.scr_hensu[1013 + number] == 4)
						{
							// Mode 0 lists type-11 skills only and resets brain_action_time. Mode
							// 1 lists types 0..8 sorted strongest first.
							this.have_skill_list_data_get_sub(app, koudou, 0, chr_idx);
							app.brain_action_time[chr_idx] = 0;
							self_flg = true;
						}
						else
						{
							this.have_skill_list_data_get_sub(app, koudou, 1, chr_idx);
						}
						if (app.bh_item_list_max != 0)
						{
							app.k_skl_idx = -1;
							app.skillIdxSta = -1;
							int walk_max = this.sakusen_num_chg_get(app, 0, 2, chr_idx);
							num2 = 0;
							while (num2 < walk_max)
							{
								int per = this.sakusen_num_chg_get(app, num2, 0, chr_idx);
								// Each entry is accepted with the sakusen percentage for its
								// position. The last list entry is always taken if the walk
								// reaches it, but walk_max can end the walk sooner.
								if ((int)((uint)this.srnd(app) % 100U) < per || num2 == (int)(app.bh_item_list_max - 1))
								{
									app.k_skl_idx = (int)app.have_item_list[app.bh_item_list[num2]];
									app.skillIdxSta = (int)app.have_item_list[app.bh_item_list[num2]];
									// A candidate is kept only with a valid target, a passing
									// koudou_ply_chk and a column 8 other than 22. During a combo
									// it is kept without storing any command.
									if (app.Attack_Target != -1 && this.koudou_ply_chk(app, koudou, (int)app.Attack_Target, chr_idx) != 0 && (int)this.skill_data_tbl[(int)app.skillIdxSta][8] != 22)
									{
										if (!app.bcombo_ply_flg)
										{
											if (!self_flg)
											{
												// selUse holds an enemy index relative to
												// btl_ply_max. The self path puts chr_idx into both
												// selUse and the target.
												app.selUse = app.Attack_Target - app.btl_ply_max;
											}
											else
											{
												app.selUse = (app.Attack_Target = (short)chr_idx);
											}
											// Below 100, or during command input, the skill is
											// used at once and the phase moves to 5. Otherwise bit
											// 4 of btl_chr_flg, the skill and the target are
											// stored for later.
											if (app.scr_hensu[KEY_DIR_6] < 100 || app.koudou_nyuuryoku_idx != 0)
											{
												this.btl_main_char_cmd_keep(app, chr_idx, 2, (int)app.skillIdxSta, (int)app.Attack_Target);
												this.btl_skill_use_dat_set(app, (int)app.bh_item_list[num2], (int)app.Attack_Target);
												app.btl_pha = 5;
											}
											else
											{
												app.btl_chr_flg[chr_idx] |= 4;
												app.btl_chr_skill[chr_idx] = (short)app.skillIdxSta;
												app.btl_chr_skill_tag[chr_idx] = (sbyte)app.Attack_Target;
												this.btl_main_char_cmd_keep(app, chr_idx, 2, (int)app.btl_chr_skill[chr_idx], (int)app.btl_chr_skill_tag[chr_idx]);
											}
										}
										break;
									}
									app.k_skl_idx = -1;
									app.skillIdxSta = -1;
								}
								num2++;
							}
							// A kept skill leaves koudou set, which ends the outer loop after the
							// switch.
							if (app.skillIdxSta != -1)
							{
								break;
							}
						}
						else if (app.scr_hensu[1013 + number] != 3 && app.scr_hensu[1013 + number] != 9)
						{
							skl_none_flg = true;
						}
					}
					else if (app.scr_hensu[1013 + number] != 3 && app.scr_hensu[1013 + number] != 9)
					{
						skl_none_flg = true;
					}
					// Failure falls through here with koudou -1, which triggers the fallback.
					app.k_skl_idx = 0;
					app.skillIdxSta = 0;
					koudou = -1;
					break;
				// Healing is tried in tiers, and the first tier that yields a list index wins. The
				// tiers are: the KEY_DIR_16 HP threshold with the best heal skill; HP threshold 0
				// with a type-9 entry; a status ailment; the sakusen HP threshold with the best
				// heal skill; and skill_all_up_kouka_tag_chk. The candidates come from skill types
				// 10..11.
				case 2:
					app.have_item_list_max = 0;
					this.use_skill_list_set(app, zoku_bits, number, list_mode);
					if (app.have_item_list_max != 0)
					{
						this.have_skill_list_data_get(app, 10, 11);
						if (app.bh_item_list_max != 0)
						{
							app.skillIdxSta = (app.k_skl_idx = -1);
							int list_idx = -1;
							int tag_chr = this.hp_down_chr_get(app, KEY_DIR_16, -1);
							if (tag_chr != -1)
							{
								int num10 = this.sakusen_num_chg_get(app, 0, 3, chr_idx);
								list_idx = -1;
								list_idx = this.best_heel_skill_get(app, tag_chr, 0, chr_idx);
								if (list_idx != -1)
								{
									tag_keep = (app.Attack_Target = (short)tag_chr);
								}
							}
							if (list_idx == -1)
							{
								tag_chr = this.hp_down_chr_get(app, 0, -1);
								if (tag_chr != -1)
								{
									list_idx = this.have_item_list_idx_get(app, 9);
									if (list_idx != -1)
									{
										tag_keep = (app.Attack_Target = (short)tag_chr);
									}
								}
								if (list_idx == -1)
								{
									if (this.stat_abnormal_chr_get(app, 1) != -1)
									{
										// list_idx takes app.itemIdx as it stands here, and this tier
										// leaves Attack_Target unchanged.
										list_idx = (int)app.itemIdx;
									}
									else
									{
										tag_chr = this.hp_down_chr_get(app, this.sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
										if (tag_chr != -1)
										{
											list_idx = this.best_heel_skill_get(app, tag_chr, 0, chr_idx);
											if (list_idx != -1)
											{
												tag_keep = (app.Attack_Target = (short)tag_chr);
											}
										}
										if (list_idx == -1)
										{
											tag_chr = this.skill_all_up_kouka_tag_chk(app, 0);
											if (tag_chr != -1)
											{
												tag_keep = (app.Attack_Target = (short)tag_chr);
												list_idx = (int)app.itemIdx;
											}
										}
									}
								}
							}
							if (list_idx != -1)
							{
								app.k_skl_idx = (int)app.have_item_list[list_idx];
								app.skillIdxSta = (int)app.have_item_list[list_idx];
								// On a pass the skill is used at once or stored as in case 1. The
								// break leaves koudou at 2, which ends the outer loop.
								if (this.koudou_ply_chk(app, koudou, (int)app.Attack_Target, chr_idx) != 0)
								{
									if (app.scr_hensu[KEY_DIR_6] < 100 || app.koudou_nyuuryoku_idx != 0)
									{
										this.btl_main_char_cmd_keep(app, chr_idx, 2, 0, (int)app.Attack_Target);
										app.selUse = app.Attack_Target;
										this.btl_target_set(app, (int)app.Attack_Target);
										this.btl_skill_use_dat_set(app, list_idx, (int)app.Attack_Target);
									}
									else
									{
										app.btl_chr_flg[chr_idx] |= 4;
										app.btl_chr_skill[chr_idx] = (short)app.skillIdxSta;
										app.selUse = app.Attack_Target;
										app.btl_chr_skill_tag[chr_idx] = (sbyte)app.selUse;
										this.btl_main_char_cmd_keep(app, chr_idx, 2, (int)app.btl_chr_skill[chr_idx], (int)app.btl_chr_skill_tag[chr_idx]);
									}
									break;
								}
							}
						}
					}
					app.k_skl_idx = 0;
					app.skillIdxSta = 0;
					koudou = -1;
					break;
				case 5:
					app.have_item_list_max = 0;
					// Builds the item list, and itemIdx starts at -1 so every tier below begins
					// unfound.
					this.btl_item_list_set(app, 100, 1, KEY_DIR_13);
					app.itemIdx = -1;
					if (app.have_item_list_max != 0)
					{
						while (true)
						{
							int tag_chr = this.hp_down_chr_get(app, KEY_DIR_16, -1);
							if (tag_chr != -1)
							{
								app.itemIdx = this.best_heel_item_get(app, tag_chr, 0);
								if (app.itemIdx != -1)
								{
									tag_keep = (app.Attack_Target = (short)tag_chr);
									break;
								}
							}
							// A status ailment ends the pass with itemIdx still -1, so no item is
							// chosen this attempt.
							if (this.stat_abnormal_chr_get(app, 0) != -1)
							{
								break;
							}
							tag_chr = this.sp_down_chr_get(app, 50, -1);
							if (tag_chr != -1)
							{
								app.itemIdx = this.best_heel_item_get(app, tag_chr, 1);
								if (app.itemIdx != -1)
								{
									tag_keep = (app.Attack_Target = (short)tag_chr);
									break;
								}
							}
							tag_chr = this.hp_down_chr_get(app, this.sakusen_num_chg_get(app, 0, 1, chr_idx), -1);
							if (tag_chr != -1)
							{
								app.itemIdx = this.best_heel_item_get(app, tag_chr, 0);
								if (app.itemIdx != -1)
								{
									tag_keep = (app.Attack_Target = (short)tag_chr);
									break;
								}
							}
							tag_chr = this.hp_down_chr_get(app, 0, -1);
							if (tag_chr != -1)
							{
								app.itemIdx = this.have_item_list_idx_get(app, KEY_DIR_4);
								if (app.itemIdx == -1)
								{
									app.itemIdx = this.have_item_list_idx_get(app, KEY_DIR_5);
								}
								if (app.itemIdx != -1)
								{
									tag_keep = (app.Attack_Target = (short)tag_chr);
									break;
								}
							}
							// The support-item tier waits 2 brain actions normally, or 4 while
							// btl_esc_flg is set.
							int wait_time = 4;
							if (!app.btl_esc_flg)
							{
								wait_time = 2;
							}
							if ((int)app.brain_action_time[chr_idx] >= wait_time)
							{
								app.itemIdx = this.support_item_tag_set(app);
								if (app.itemIdx != -1)
								{
									tag_keep = app.Attack_Target;
									break;
								}
							}
							if (app.itemIdx == -1) {
								break; 
							}
						}
						if (app.itemIdx != -1)
						{
							this.semi_auto_dat_set(app, chr_idx, 1, (int)app.have_item_list[(int)app.itemIdx]);
							if (app.scr_hensu[KEY_DIR_6] < 100 || app.koudou_nyuuryoku_idx != 0)
							{
								app.selUse = app.Attack_Target;
								this.btl_target_set(app, (int)app.Attack_Target);
								this.btl_item_use_dat_set(app, (int)app.itemIdx, 1, (int)app.Attack_Target);
								// In input mode with main_koudou_data[0, 1] of 2 or 3, the item
								// use also starts a one-hit combo.
								if (app.koudou_nyuuryoku_idx != 0 && (app.main_koudou_data[0, 1] == 2 || app.main_koudou_data[0, 1] == 3))
								{
									app.bcombo_ply_flg = true;
									app.bcombo_num_idx = 0;
									app.bcombo_num_max = 1;
								}
								app.itemIdxKeep = app.itemIdx;
								break;
							}
							break;
						}
					}
					koudou = -1;
					break;
				}
				if (koudou != -1)
				{
					// tag_keep follows the target that was finally used.
					tag_keep = app.Attack_Target;
					break;
				}
				else
				{
					// Nothing stuck, so the target kept in tag_keep is restored and a fallback is
					// rolled. A 90% roll, or skl_none_flg, gives attack. Otherwise a separate 5% roll and
					// then a KEY_DIR_ANA_ALL% roll give case 6. With no fallback, koudou stays -1 and
					// the loop draws again.
					app.Attack_Target = tag_keep;
					// During a combo no fallback is rolled. koudou stays -1 and the weighted draw
					// runs again.
					if (!app.bcombo_ply_flg)
					{
						if ((int)((uint)this.srnd(app) % 100U) < 90 || skl_none_flg)
						{
							koudou = 0;
							if (app.scr_hensu[KEY_DIR_6] >= 100 && app.btl_chr_area[chr_idx] >= 3)
							{
								koudou = 7;
							}
						}
						else if ((int)((uint)this.srnd(app) % 100U) < 5 && (int)((uint)this.srnd(app) % 100U) < KEY_DIR_ANA_ALL)
						{
							koudou = 6;
							if (app.scr_hensu[KEY_DIR_6] >= 100 && app.btl_chr_area[chr_idx] >= 3)
							{
								koudou = 7;
							}
						}
						// When the sakusen value for act 6 is 2, an extra roll at the sakusen mode
						// 5 percentage can override a fallback already chosen, turning it into 6
						// or 7.
						if (this.sakusen_num_chg_get(app, 6, 4, chr_idx) == 2)
						{
							num2 = this.sakusen_num_chg_get(app, 0, 5, chr_idx);
							if ((int)((uint)this.srnd(app) % 100U) < num2)
							{
								koudou = 6;
								if (app.scr_hensu[KEY_DIR_6] >= 100 && app.btl_chr_area[chr_idx] >= 3)
								{
									koudou = 7;
								}
							}
						}
					}
				}
			}
		}
		if (!app.bcombo_ply_flg && koudou != 0 && koudou != 6 && koudou != 7)
		{
			app.brain_action_time[chr_idx] += 1;
		}
		if (!app.bcombo_ply_flg && (app.scr_hensu[1013 + number] == 0 || app.scr_hensu[1013 + number] == 6) && koudou != app.job_brain_tbl[number, 1])
		{
			app.auto_brain_hosei_chk[chr_idx] += 1;
		}
	}
	
	/// <summary>
	/// Estimates skill power for sorting. The base is column 7 times the hit count, and column 8
	/// effect codes then adjust it. Mode 2 alone adds the 112 and 143 adjustments. For 143, a base
	/// of 200 with a column 13 of 150 gives 300.
	/// </summary>
	int skl_pw_data_get(gameSystem.GameLib app, int skl_no, int chr_idx, int mode)
	{   
		int atk_num = 1;
		int chr_no =  (int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx]];
		int hp;
		int hp_max;
		int sp;
		int sp_max;
		int bp;
		// In battle, hp..bp come from btl_chr_hpw_get, btl_chr_hpmax_get, SP write, SP max and
		// BP write. Outside battle they come from stored values.
		if (!app.battle_flg)
		{
			hp = this.sint_get2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no);
			hp_max = this.sint_get2(app, app.scr_hensu, 402 + chr_no, 1123 + chr_no) + this.sint_get2(app, app.scr_hensu, 546 + chr_no, 1131 + chr_no) + this.sint_get2(app, app.scr_hensu, 722 + chr_no, 1139 + chr_no);
			sp = (int)app.scr_hensu[410 + chr_no];
			sp_max = (int)app.scr_hensu[418 + chr_no];
			bp = (int)app.scr_hensu[800 + chr_no];
		}
		else
		{
			hp = this.btl_chr_hpw_get(app, chr_idx);
			hp_max = this.btl_chr_hpmax_get(app, chr_idx);
			sp = app.btl_chr_sp_write[chr_idx];
			sp_max = app.btl_chr_sp_max[chr_idx];
			bp = app.btl_chr_bp_write[chr_idx];
		}
		// Only skills of type 1 or 2, or with column 3 in {6, 8, 11, 13}, get a hit count from
		// skl_atk_num_get. All others count one hit.
		if (this.skill_data_tbl[skl_no][2] == 2 || (ushort)this.skill_data_tbl[skl_no][3] == 13 || (ushort)this.skill_data_tbl[skl_no][3] == 11 || (ushort)this.skill_data_tbl[skl_no][3] == 8 || (ushort)this.skill_data_tbl[skl_no][3] == 6 || this.skill_data_tbl[skl_no][2] == 1)
		{
			atk_num = this.skl_atk_num_get(app, skl_no, hp, sp, mode, chr_idx);
		}
		int pw = 0;
		pw = (int)this.skill_data_tbl[skl_no][7] * atk_num;
		if ((ushort)this.skill_data_tbl[skl_no][8] == 112)
		{
			if (mode == 2)
			{
				pw += (int)this.skill_data_tbl[skl_no][13];
			}
		}
		else if ((ushort)this.skill_data_tbl[skl_no][8] == 143)
		{
			if (mode == 2)
			{
				pw = pw * (int)this.skill_data_tbl[skl_no][13] / 100;
			}
		}
		else if ((ushort)this.skill_data_tbl[skl_no][8] == 132)
		{
			// Scales by the SP still left, using long to avoid overflow: 100 × 30 / 60 = 50.
			long pw_long = (long)pw;
			pw_long = (pw_long * (long)sp/ (long)sp_max);
			pw = (int)pw_long;
		}
		else if ((ushort)this.skill_data_tbl[skl_no][8] == 169)
		{
			pw = (int)this.skill_data_tbl[skl_no][13];
		}
		else if ((ushort)this.skill_data_tbl[skl_no][8] == 233)
		{
			long pw_long = (long)pw;
			// Scales by the missing share of hp_max: 120 × (200 − 50) / 200 = 90.
			pw_long = pw_long * (long)(hp_max - hp) / (long)hp_max;
			pw = (int)pw_long;
		}
		else if ((ushort)this.skill_data_tbl[skl_no][8] == 168)
		{
			// Effect 168 ignores the base and takes three times the current BP.
			pw = 3 * bp;
		}
		else if ((ushort)this.skill_data_tbl[skl_no][8] == 247 && hp % 2 == 0)
		{
			// Needs even hp. With odd hp the chain goes on to test column 9 for 265.
			pw *= 2;
		}
		else if (((ushort)this.skill_data_tbl[skl_no][8] == 121 || (ushort)this.skill_data_tbl[skl_no][8] == 265 || (ushort)this.skill_data_tbl[skl_no][9] == 265) && chr_idx < app.btl_ply_max)
		{
			// Party only. lv is this character's value plus one. For 265 it is averaged with
			// the partner three areas away, e.g. (9 + 1 + 5 + 1) / 2 = 8; then 8 × column 12 is
			// added, capped at column 13 × 100.
			int lv = (int)app.scr_hensu[738 + chr_no] + 1;
			if (((ushort)this.skill_data_tbl[skl_no][8] == 265 || (ushort)this.skill_data_tbl[skl_no][9] == 265) && app.btl_chr_area[chr_idx] < 3 && app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx] + 3] != -1)
			{
				if (app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx] + 3] != 6)
				{
					lv += (int)app.scr_hensu[738 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx] + 3]] + 1;
					lv /= 2;
				}
				else
				{
					// When the partner slot holds 6, half of another stored value plus one is
					// added without halving lv. For example, lv 10 and a value of 7 give 10 + 4 =
					// 14.
					lv += (int)(app.scr_hensu[3629 + (int)app.scr_hensu[249]] + 1) / 2;
				}
			}
			else if (((ushort)this.skill_data_tbl[skl_no][8] == 265 || (ushort)this.skill_data_tbl[skl_no][9] == 265) && app.btl_chr_area[chr_idx] >= 3 && app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx] - 3] != -1)
			{
				// In areas 3 and up the partner is found three areas back, and the two values are
				// averaged as in the front case.
				lv += (int)app.scr_hensu[738 + (int)app.scr_hensu[1050 + (int)app.btl_chr_area[chr_idx] - 3]] + 1;
				lv /= 2;
			}
			pw += lv * (int)this.skill_data_tbl[skl_no][12];
			if (pw > (int)this.skill_data_tbl[skl_no][13] * 100)
			{
				pw = (int)this.skill_data_tbl[skl_no][13] * 100;
			}
		}
		// Column 9 checks run after the chain. 122 at full hp and full SP replaces everything
		// with column 13.
		if ((ushort)this.skill_data_tbl[skl_no][9] == 122 && hp == hp_max && sp == sp_max)
		{
			pw = (int)this.skill_data_tbl[skl_no][13];
		}
		if ((ushort)this.skill_data_tbl[skl_no][9] == 266)
		{
			// Scales by a stored percentage chosen through column 11. For example, a value of 150
			// gives pw + pw × 50 / 100. The result is capped at column 13 × 100.
			pw += pw * (app.scr_hensu[KEY_DIR_25 + (int)this.skill_data_tbl[skl_no][11] - 1] - 100) / 100;
			if (pw > (int)this.skill_data_tbl[skl_no][13] * 100)
			{
				pw = (int)this.skill_data_tbl[skl_no][13] * 100;
			}
		}
		return pw; 
	}

	/// <summary>
	/// Exchange sort, strongest first. pw_i tracks the power now at i, so it is not recomputed after
	/// a swap. Equal powers are never swapped.
	/// </summary>
	void bh_item_list_sort(gameSystem.GameLib app, int chr_idx)
	{
		for (int i = 0; i < (int)(app.bh_item_list_max - 1); i++)
		{
			// Mode 0 leaves out the 112 and 143 adjustments from the ranking.
			int pw_i = this.skl_pw_data_get(app, (int)app.have_item_list[app.bh_item_list[i]], chr_idx, 0);
			for (int j = i + 1; j < (int)app.bh_item_list_max; j++)
			{
				int pw_j = this.skl_pw_data_get(app, (int)app.have_item_list[app.bh_item_list[j]], chr_idx, 0);
				if (pw_i < pw_j)
				{
					// Swaps positions within have_item_list, not skill numbers.
					int tmp = (int)app.bh_item_list[i];
					app.bh_item_list[i] = app.bh_item_list[j];
					app.bh_item_list[j] = (short)tmp;
					pw_i = pw_j;
				}
			}
		}
	}

	/// <summary>
	/// Mode 0 lists only type-11 skills. Mode 1 lists types 0..8 and sorts them. Any other mode
	/// leaves bh_item_list as it was.
	/// </summary>
	void have_skill_list_data_get_sub(gameSystem.GameLib app, int koudou, int mode, int chr_idx)
	{
		if (mode == 0)
		{
			this.have_skill_list_data_get(app, 11, 11);
		}
		else if (mode == 1)
		{
			this.have_skill_list_data_get(app, 0, 8);
			this.bh_item_list_sort(app, chr_idx);
		}
	}

	/// <summary>
	/// Stores positions in have_item_list, not skill numbers, for the skills whose type (column 2)
	/// lies within type_min..type_max. The walk runs backwards, so bh_item_list lists them in
	/// reverse order. A type-11 skill enters only if sup_skill_tbl names it.
	/// </summary>
	void have_skill_list_data_get(gameSystem.GameLib app, int type_min, int type_max)
	{
		app.bh_item_list_max = 0;
		for (int i = (int)(app.have_item_list_max - 1); i >= 0; i--)
		{
			if ((int)this.skill_data_tbl[(int)app.have_item_list[i]][2] >= type_min)
			{
				if ((int)this.skill_data_tbl[(int)app.have_item_list[i]][2] <= type_max)
				{
					if ((int)this.skill_data_tbl[(int)app.have_item_list[i]][2] != 11)
					{
						short[] list = app.bh_item_list;
						int count = (int)app.bh_item_list_max;
						app.bh_item_list_max=(short)(count + 1);
						list[count] = (short)i;
					}
					else
					{
						int tbl_len = this.sup_skill_tbl.Length;
						for (int j = 0; j < tbl_len; j++)
						{
							if (this.sup_skill_tbl[j] == (int)app.have_item_list[i])
							{
								short[] list = app.bh_item_list;
								int count = (int)app.bh_item_list_max;
								app.bh_item_list_max = (short)(count + 1);
								list[count] = (short)i;
								break;
							}
						}
					}
				}
			}
		}
	}

	int btl_skl_sp_get(gameSystem.GameLib app, int skl_no)
	{
		// Column 0 of skill_data_tbl holds the skill's SP cost.
		return (int)this.skill_data_tbl[skl_no][0];
	}
	
	/// <summary>
	/// Returns 1 when the action may go ahead and 0 to refuse it. Only codes 1 to 3 are checked,
	/// and code -1 is refused at once. SP and BP come from the character at btl_act_que_tbl[0], not
	/// from chr_idx. The usability check reads k_skl_idx, while the other checks read skillIdxSta,
	/// so the caller sets both first.
	/// </summary>
	int koudou_ply_chk(gameSystem.GameLib app, int koudou, int tag, int chr_idx)
	{
		int result = 1;
		if (koudou == -1)
		{
			return 0;
		}
		if (koudou == 1 || koudou == 2 || koudou == 3)
		{
			int i;
			if (koudou == 1 || koudou == 2)
			{
				if (this.skill_use_chk(app, (int)app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.btl_act_que_tbl[0]]], app.k_skl_idx, (int)app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]], 1) != 0)
				{
					result = 0;
				}
			}
			else
			{
				int use_pt = (int)app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]];
				// Code 3 pays with BP, except that character number 6 still pays with SP.
				if (koudou == 3 && app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.btl_act_que_tbl[0]]] != 6)
				{
					use_pt = (int)app.btl_chr_bp_write[(int)app.btl_act_que_tbl[0]];
				}
				if (this.skill_use_chk(app, (int)app.scr_hensu[1050 + (int)app.btl_chr_area[(int)app.btl_act_que_tbl[0]]], app.k_skl_idx, use_pt, 1) != 0)
				{
					result = 0;
				}
			}
			if (this.skill_kouka_tag_chk(app, (int)app.skillIdxSta, tag, chr_idx) != 0)
			{
				result = 0;
			}
			// Column 3 values of 14 or KEY_DIR_1 are never chosen automatically.
			if ((int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 14 || (int)this.skill_data_tbl[(int)app.skillIdxSta][3] == KEY_DIR_1)
			{
				result = 0;
			}
			int list_max = this.jidou_non_use_skill_kouka_list.Length;
			for (i = 0; i < list_max; i++)
			{
				if ((int)this.skill_data_tbl[(int)app.skillIdxSta][8] == (int)this.jidou_non_use_skill_kouka_list[i] || (int)this.skill_data_tbl[(int)app.skillIdxSta][9] == (int)this.jidou_non_use_skill_kouka_list[i])
				{
					result = 0;
					break;
				}
			}
		}
		return result;
	}
}
