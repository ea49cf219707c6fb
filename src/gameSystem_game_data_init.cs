/*
 * Sets up, restores and summarises game state held in the shared scr_flg and scr_hensu arrays.
 * game_data_init clears both arrays and seeds party members, companions, names and starting items
 * from the ini_* tables; load_set copies loaded data into mem_flg and mem_hensu and enters play;
 * save_item_make reads each save slot into summary rows for the file menu. Companion stats come
 * from otomon_para_get, which the HP/MP reset methods use, with scr_hensu[249] naming the active
 * companion. Title choices go through isChangeEulaQuestion and changeNextPhasePhaTit, and dialog
 * stores a message on one call and draws it on later "rewrite" calls.
 */
using UnityEngine;

public partial class gameSystem
{
	// 仲間の初期データ (行0～5:ニューゲーム、行8～12:リセット時の0～4)
	// 0:レベル(0から) 1:基本属性 2,3:追加属性 4,5:初期装備 6:初期宝石 7:なし 8～16:初期スキル (-1:なし)
	private short[][] ini_ply_data = ini_ply_data_make();
	// 属性レベル (zoku_lv_idx の3つ)、行は ini_ply_data と同じ
	private sbyte[][] ini_zoku_data = ini_zoku_data_make();
	// オトモンの次のレベルまでの経験値 (レベル0～98)
	private sbyte[] otomon_next_lv = otomon_next_lv_make();
	// 信頼度 (scr_hensu[39]～[43]) の初期値
	private short[] default_sinraido = new short[5];

	/// <summary>
	/// Builds 13 rows of 17 entries; columns 0 and 1 stay 0 and columns 2 to 16 start at -1, so
	/// every equipment, jewel and skill slot reads as empty until the table is filled in.
	/// </summary>
	static short[][] ini_ply_data_make()
	{
		short[][] tbl = new short[13][];
		for (int i = 0; i < tbl.Length; i++)
		{
			tbl[i] = new short[17];
			for (int j = 2; j < 17; j++)
			{
				tbl[i][j] = -1;
			}
		}
		return tbl;
	}
	/// <summary>
	/// Builds 13 rows of three zero attribute levels, matching the row layout of ini_ply_data.
	/// </summary>
	static sbyte[][] ini_zoku_data_make()
	{
		sbyte[][] tbl = new sbyte[13][];
		for (int i = 0; i < tbl.Length; i++)
		{
			tbl[i] = new sbyte[3];
		}
		return tbl;
	}
	/// <summary>
	/// Entry i holds i + 1, so level 0 needs 1 and level 98 needs 99; the sbyte type caps entries
	/// at 127.
	/// </summary>
	static sbyte[] otomon_next_lv_make()
	{
		sbyte[] tbl = new sbyte[99];
		for (int i = 0; i < tbl.Length; i++)
		{
			tbl[i] = (sbyte)(i + 1);
		}
		return tbl;
	}
	/// <summary>
	/// Only choices 0, 1 and 2 consult GSYS.eulaCheck(); any other choice returns false without
	/// calling it.
	/// </summary>
	private bool isChangeEulaQuestion(gameSystem.GameLib app, int selNum)
	{
		bool result = false;
		if (selNum == 0 || selNum == 1 || selNum == 2)
		{
			result = GSYS.eulaCheck();
		}
		return result;
	}
	/// <summary>
	/// Dispatches a title-menu choice by number; choices other than 0 to 5 change nothing.
	/// </summary>
	private void changeNextPhasePhaTit(gameSystem.GameLib app, int selNum, bool isTitle)
	{
		// Continue: stops sound, frees the title images, loads save 3 and prepares the menu image
		// for the active companion before play resumes.
		if (selNum == 1)
		{
			this.bgm_stop(app);
			this.snd_stop(app, 0);
			this.image_delete(app, 1);
			this.image_delete(app, 2);
			this.image_delete(app, 9);
			this.image_delete(app, 3);
			this.image_delete(app, 10);
			this.game_load(app, 3);
			this.menu_mbup_img_set(app, app.scr_hensu[249]);
			// Holds back two screen flips while the loaded scene is set up.
			app.not_flip_cnt = 2;
			return;
		}
		// Choices 3, 4 and 2 each switch gamPha and set title_jump so the target screen returns to
		// the title; selSys and selGrp get the same group number (4, 3 or 1).
		if (selNum == 3)
		{
			app.sftKeyChg = 0;
			app.selOpt = 0;
			app.selOptSta = 0;
			app.gamPha = 17;
			app.selMnu = 7;
			app.title_jump = 1;
			app.selSys = (app.selGrp = 4);
			return;
		}
		if (selNum == 4)
		{
			app.help_sub_idx = 0;
			app.help_idx = 0;
			app.help_idx_sta = 0;
			app.sftKeyChg = 0;
			app.selMnu = 7;
			app.gamPha = 14;
			app.title_jump = 1;
			app.selSys = (app.selGrp = 3);
			return;
		}
		if (selNum == 2)
		{
			app.gamPha = 20;
			app.selMnu = 7;
			app.title_jump = 1;
			app.selSys = (app.selGrp = 1);
			return;
		}
		if (selNum == 5)
		{
			app.gamPha = 80;
			app.title_jump = 1;
			return;
		}
		// Only choice 0 gets past this point; it enters phase 57 with a two-item selection cursor.
		if (selNum != 0)
		{
			return;
		}
		app.gamPha = 57;
		app.sftKeyChg = 3;
		this.icade_key_csr_init();
		this.sel_ctrl_init(app, 1, 1, 2);
	}
	/// <summary>
	/// Turns freshly loaded data into a running game: refreshes the seven names, forces the field
	/// and place to reload through -1, and enters phase 11.
	/// </summary>
	private void load_set(gameSystem.GameLib app, bool qflg)
	{
		for (int i = 0; i < 5; i++)
		{
			this.name_str_set(app, i);
		}
		this.name_str_set(app, 5);
		this.name_str_set(app, 6);
		app.fldNum = -1;
		app.plaNum = -1;
		app.continue_flg = 1;
		app.gamPha = 11;
		app.mini_map_pos = 255;
		app.mini_map_wait = 0;
		// Keeps a copy of all 2000 flags and 4500 variables as loaded, so the mem_* arrays can
		// later be compared with or restored from this state.
		for (int i = 0; i < 2000; i++)
		{
			app.mem_flg[i] = app.scr_flg[i];
		}
		for (int i = 0; i < 4500; i++)
		{
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		app.sftKeyChg = 0;
		app.title_jump = 0;
		app.btl_jump = 0;
		app.image_ptn[1] = this.get_ply_ptn(app, (int)app.scr_hensu[1058]);
		// Restarts play-time counting from now with no suspended time, so time spent before the
		// load is not counted.
		app.startGameTime = this.currentTimeMillis();
		app.suspendTime = 0L;
		app.map_name_idx = -1;
		app.map_name_cancel = 0;
		app.battle_flg = false;
		// A quick load (qflg true) skips remembering the chosen menu row and leaves bk_gamPha
		// alone; otherwise rows 0 to 4 are saved to sys_save[4] at once.
		if (!qflg)
		{
			if (app.menu_sel < 5)
			{
				app.sys_save[4] = (sbyte)app.menu_sel;
				this.data_idx_save(app, app.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);
			}
			if (app.bk_gamPha == 34)
			{
				app.bk_gamPha = 7;
			}
		}
		// Mirrors flag 140 of the loaded game into system save slot 25, as game_data_init also
		// does.
		app.sys_save[25] = app.scr_flg[140];
		app.keep_data_chk_start = 1;
		app.debComIdx = 0;
		this.msg_rireki_init(app);
	}
	/// <summary>
	/// Counts the two soft keys whose requested label (not -1) differs from the one shown; returns
	/// 1 only when both differ. Example: sftKeyChg 3 against sftKeyNum 0 with sftKeyChg2 at -1
	/// gives a count of 1 and returns 0.
	/// </summary>
	private int soft_all_chg_chk(gameSystem.GameLib app)
	{
		int chg_cnt = 0;
		if (app.sftKeyChg != -1 && (int)app.sftKeyNum != app.sftKeyChg)
		{
			chg_cnt++;
		}
		if (app.sftKeyChg2 != -1 && (int)app.sftKeyNum2 != app.sftKeyChg2)
		{
			chg_cnt++;
		}
		if (chg_cnt > 1)
		{
			return 1;
		}
		return 0;
	}
	private void dialog(gameSystem.GameLib app, string bstr)
	{
		string dia_msg = string.Empty;
		int draw_type = 0;
		int str_x;
		int sub_w;
		int str_w;
		int[] row_y_tbl = new int[]{ 300, 300, 300, 300 };
		int ofs_y = 0;
		int color = 16777215;
		// The first call of a dialog marks it as mode 1 and turns on now_not_flip_flg.
		if (app.dialogFlg == 0)
		{
			app.now_not_flip_flg = true;
			app.dialogFlg = 1;
		}
		this._setSoftLabel(app, 1, string.Empty);
		this._setSoftLabel(app, 0, string.Empty);
		// Any string other than "rewrite" is only stored, with input held off for 5 and the
		// animation timer set to sysTim; nothing is drawn until a later call passes "rewrite".
		if (string.Compare(bstr, "rewrite") == 0)
		{
			dia_msg = app.diaStr;
			app.dialog_disp_flg = 1;
		}
		else
		{
			app.diaStr = bstr;
			app.joy_wait = 5L;
			app.diaTim = app.sysTim;
			return;
		}
		// num4 stays 16 with no diaSubStr and becomes 32 with one; ofs_y lifts the block 16 pixels
		// for a second line, or 32 when dia_sub_str[0] also has text.
		int num4 = 16;
		if (app.diaSubStr.Length > 0)
		{
			num4 += 16;
			ofs_y = -16;
			if (app.dia_sub_str[0].Length > 0)
			{
				ofs_y = -32;
			}
		}
		// In phase 0 the message is drawn on a cleared 960x640 screen, centred on the wider of the
		// two strings: a width of 400 gives str_x = (960 - 400) / 2 = 280.
		if (app.gamPha == 0)
		{
			this.__setColor(app, 0);
			this._fillRect(0, 0, 960, 640);
			if (app.draw_gage_flg != 0)
			{
				this.draw_gage(app, app.draw_gage_len);
			}
			str_w = this.get_str_width(dia_msg);
			if (num4 != 24)
			{
				sub_w = this.get_str_width(app.diaSubStr);
				if (str_w < sub_w)
				{
					str_w = sub_w;
				}
			}
			str_x = (960 - str_w) / 2;
			this.__setColor(app, 16777215);
		}
		else
		{
			// Outside phase 0 the current scene is redrawn first so the dialog window overlays it.
			if (app.gamPha == 13)
			{
				this.gctrl_v2_ctrl_draw(app);
			}
			if (app.mnuFlg != 0)
			{
				app.cptDrw |= app.mnuFlg;
			}
			if (app.scr_hensu[301] != 0)
			{
				this.select_shop_item(app, (int)app.scr_hensu[301]);
			}
			this.cock_disp(app);
			this.str_canvas_flush();
			if (app.dialogFlg == 1)
			{
				this.window_draw(app, 8, 205, 944, 230, 8, 1, 100);
				// The cursor pattern cycles through 355 to 359, moving one step every 4 ticks:
				// diaTim 9 gives 9 / 4 = 2, so pattern 357.
				this.draw_ptn(app, 225, 860, 355 + app.diaTim / 4 % 5);
				str_x = 480;
				draw_type = 9;
				this.setShadowColor(app, 0);
				color = 16776960;
				if (app.dia_str_col_num != 0)
				{
					color = 16777215;
				}
				// Setting -1 makes the sub lines below reuse the main text color.
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(15, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else if (app.dialogFlg == 2)
			{
				// Modes 2 and above also lay a full-screen fill under the window; otherwise they
				// draw the same as mode 1.
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 1, 100);
				this.draw_ptn(app, 225, 860, 355 + app.diaTim / 4 % 5);
				str_x = 480;
				draw_type = 9;
				this.setShadowColor(app, 0);
				color = 16776960;
				if (app.dia_str_col_num != 0)
				{
					color = 16777215;
				}
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(15, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else if (app.dialogFlg == 3)
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 1, 100);
				this.draw_ptn(app, 225, 860, 355 + app.diaTim / 4 % 5);
				str_x = 480;
				draw_type = 9;
				this.setShadowColor(app, 0);
				color = 16776960;
				if (app.dia_str_col_num != 0)
				{
					color = 16777215;
				}
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(15, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			else
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 8, 205, 944, 230, 8, 1, 100);
				this.draw_ptn(app, 225, 860, 355 + app.diaTim / 4 % 5);
				str_x = 480;
				draw_type = 9;
				this.setShadowColor(app, 0);
				color = 16776960;
				if (app.dia_str_col_num != 0)
				{
					color = 16777215;
				}
				app.dia_sub_str_col_num = -1;
				this.sys_key_req(15, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			app.diaTim++;
		}
		this.setFont(0, 24);
		this.__setColor(app, color);
		// row_y_tbl is indexed by dialogFlg - 1, so dialogFlg must be 1 to 4 here; every entry is
		// 300.
		this.drawString_sub(app, dia_msg, str_x, row_y_tbl[app.dialogFlg - 1] + ofs_y, draw_type);
		// Lines step down by 36: with ofs_y -32 the message sits at 268, diaSubStr at 304, and
		// dia_sub_str[0] and [1] at 340 and 376.
		if (num4 != 16)
		{
			this.drawString_sub(app, app.diaSubStr, str_x, row_y_tbl[app.dialogFlg - 1] + 36 + ofs_y, draw_type);
		}
		// Sub-line color: 0 selects 16766498, -1 keeps the current color, any other value selects
		// 16777215.
		if (app.dia_sub_str_col_num == 0)
		{
			this.__setColor(app, 16766498);
		}
		else if (app.dia_sub_str_col_num != -1)
		{
			this.__setColor(app, 16777215);
		}
		for (int i = 0; i < 2; i++)
		{
			if (app.dia_sub_str[i].Length > 0)
			{
				this.drawString_sub(app, app.dia_sub_str[i], str_x, row_y_tbl[app.dialogFlg - 1] + (i + 2) * 36 + ofs_y, draw_type);
			}
		}
		this.setFont(0, 24);
	}
	/// <summary>
	/// Parameters 1 to 6 are scaled by a character stat picked through para_mode_tbl (1→8, 2→9,
	/// 3→0, 4→1, 5→4, 6→5) times the table value plus the companion's bonus at scr_hensu[3629 +
	/// index], over 100; other parameters return the table value unchanged.
	/// </summary>
	private int otomon_para_get(gameSystem.GameLib app, int otomon_idx, int get_para)
	{
		int val = (int)this.otomon_para_tbl[otomon_idx][get_para];
		int[] para_mode_tbl = new int[]{ 8, 9, 0, 1, 4, 5 };
		if (get_para >= 1 && get_para <= 6)
		{
			// Example: stat 200, table value 50 and bonus 10 give 200 * 60 / 100 = 120.
			val = this.chr_para_get(app, 1, para_mode_tbl[get_para - 1]) * (val + (int)app.scr_hensu[3629 + otomon_idx]) / 100;
			// Parameter 1 is capped at 99999 and parameters 2 to 6 at 9999.
			if (get_para == 1)
			{
				if (val >= 99999)
				{
					val = 99999;
				}
			}
			else if (val >= 9999)
			{
				val = 9999;
			}
		}
		return val;
	}
	private void otomon_hp_mp_reset(gameSystem.GameLib app)
	{
		this.otomon_hp_mp_max_reset(app);
		// Refills all KEY_DIR_24 (38) companions to full HP and MP, then copies the active
		// companion (value 249) into the current HP and MP slots.
		for (int i = 0; i < KEY_DIR_24; i++)
		{
			this.sint_set2(app, app.scr_hensu, 4005 + i, 4043 + i, this.otomon_para_get(app, i, 1));
			app.scr_hensu[4081 + i] = (short)this.otomon_para_get(app, i, 2);
		}
		// The active companion's current HP pair (400/1121) and MP (416) are filled from its own
		// slots.
		this.sint_set2(app, app.scr_hensu, 400, 1121, this.sint_get2(app, app.scr_hensu, 4005 + (int)app.scr_hensu[249], 4043 + (int)app.scr_hensu[249]));
		app.scr_hensu[416] = app.scr_hensu[4081 + (int)app.scr_hensu[249]];
	}
	/// <summary>
	/// Recomputes the active companion's maximum HP (pair 408/1129) and MP (424), then lowers its
	/// current HP and MP, in both the live and per-companion slots, only where they exceed the new
	/// maximum; it never raises them.
	/// </summary>
	private void otomon_hp_mp_max_reset(gameSystem.GameLib app)
	{
		int hp_max = this.otomon_para_get(app, (int)app.scr_hensu[249], 1);
		short mp_max = (short)this.otomon_para_get(app, (int)app.scr_hensu[249], 2);
		this.sint_set2(app, app.scr_hensu, 408, 1129, hp_max);
		app.scr_hensu[424] = mp_max;
		if (hp_max < this.sint_get2(app, app.scr_hensu, 400, 1121))
		{
			this.sint_set2(app, app.scr_hensu, 4005 + (int)app.scr_hensu[249], 4043 + (int)app.scr_hensu[249], hp_max);
			this.sint_set2(app, app.scr_hensu, 400, 1121, hp_max);
		}
		if (mp_max < app.scr_hensu[416])
		{
			app.scr_hensu[4081 + (int)app.scr_hensu[249]] = mp_max;
			app.scr_hensu[416] = mp_max;
		}
	}
	/// <summary>
	/// Starts a new game: zeroes all flags and variables, then seeds the five party members, the
	/// trust values, the extra names, the companions and the starting items.
	/// </summary>
	private void game_data_init(gameSystem.GameLib app)
	{
		app.plyIdx = 0;
		// Because scr_hensu is cleared first, scr_hensu[249] is 0 below, so companion 0 is the
		// active one.
		for (int i = 0; i < 2000; i++)
		{
			app.scr_flg[i] = 0;
		}
		for (int i = 0; i < 4500; i++)
		{
			app.scr_hensu[i] = 0;
		}
		this.sint_set(app, app.scr_hensu, 308, 30000);
		this.wep_work_init(app);
		this.bcombo_data_init(app);
		for (int chr_no = 0; chr_no < 5; chr_no++)
		{
			app.scr_hensu[738 + chr_no] = this.ini_ply_data[chr_no][0];
			app.scr_hensu[514 + chr_no] = -1;
			app.scr_hensu[522 + chr_no] = -1;
			app.scr_hensu[530 + chr_no] = -1;
			app.scr_hensu[466 + chr_no] = -1;
			app.scr_hensu[594 + chr_no] = -1;
			app.scr_hensu[864 + chr_no * 4] = this.ini_ply_data[chr_no][1];
			app.scr_hensu[865 + chr_no * 4] = this.ini_ply_data[chr_no][2];
			app.scr_hensu[866 + chr_no * 4] = this.ini_ply_data[chr_no][3];
			app.scr_hensu[867 + chr_no * 4] = -1;
			app.scr_hensu[538 + chr_no] = 0;
			app.scr_hensu[984 + chr_no] = 0;
			app.scr_hensu[992 + chr_no] = 0;
			if (chr_no < 5)
			{
				for (int i = 0; i < 11; i++)
				{
					// Each member has 11 jewel slots starting at jewel_equ_idx_tbl[chr_no]; -1
					// marks them empty before any starting jewel is placed.
					app.scr_hensu[(int)this.jewel_equ_idx_tbl[chr_no] + i] = -1;
				}
				this.set_hurts(app, chr_no);
			}
			this.lvup_dat_set(app, chr_no, 2);
			// The starting equipment from columns 4 and 5 is added only when those columns hold an
			// item number of 0 or more.
			app.scr_hensu[792 + chr_no] = 900;
			app.scr_hensu[800 + chr_no] = 300;
			if (this.ini_ply_data[chr_no][4] >= 0)
			{
				this.item_soubi(app, 0, -1, chr_no, this.ini_ply_data[chr_no][4], 0);
			}
			if (this.ini_ply_data[chr_no][5] >= 0)
			{
				this.item_soubi(app, 1, -1, chr_no, this.ini_ply_data[chr_no][5], 0);
			}
			// shop_item_list serves as scratch space here, holding at most one packed jewel entry
			// per member.
			for (int i = 0; i < 12; i++)
			{
				app.shop_item_list[i] = -1;
			}
			app.jewel_type_rotate = 0;
			app.jewel_sel_pos = 0;
			app.mnuMax = 0;
			if (this.ini_ply_data[chr_no][6] >= 0)
			{
				this.jewel_type_area_set(app, this.jewel_have_tbl_idx_get((int)this.ini_ply_data[chr_no][6]), 0);
				this.set_jewel(app, chr_no, 0, this.jewel_have_tbl_idx_get((int)this.ini_ply_data[chr_no][6]));
				// The packed entry is rotation << 13 | jewel index << 6 | position: rotation 1,
				// index 5, position 2 give 8192 + 320 + 2 = 8514.
				app.shop_item_list[app.mnuMax++] = (short)((int)app.jewel_type_rotate << 13 | this.jewel_have_tbl_idx_get((int)this.ini_ply_data[chr_no][6]) << 6 | (int)app.jewel_sel_pos);
				for (int i = 0; i < 11; i++)
				{
					if (i < (int)app.mnuMax)
					{
						app.scr_hensu[(int)this.jewel_equ_idx_tbl[chr_no] + i] = app.shop_item_list[i];
					}
					else
					{
						app.scr_hensu[(int)this.jewel_equ_idx_tbl[chr_no] + i] = -1;
					}
				}
				this.jewel_efe_set(app, chr_no, this.jewel_have_tbl_idx_get((int)this.ini_ply_data[chr_no][6]), 0);
			}
			// Each skill number s in columns 8 to 16 sets bit s + 1 in the member's 15-word bit
			// field starting at 602 + chr_no * 15; -1 entries are skipped.
			for (int i = 8; i <= 16; i++)
			{
				if (this.ini_ply_data[chr_no][i] >= 0)
				{
					this.sint_bit_set(app, app.scr_hensu, 602 + chr_no * 15, 15, (int)(this.ini_ply_data[chr_no][i] + 1), 1);
				}
			}
			// Current HP is set from stat 8 of the member, and scr_hensu[410 + chr_no] becomes the
			// sum of slots 418, 554 and 730 for that member.
			this.sint_set2(app, app.scr_hensu, 394 + chr_no, 1115 + chr_no, this.chr_para_get(app, chr_no, 8));
			app.scr_hensu[410 + chr_no] = (short)((int)app.scr_hensu[418 + chr_no] + (int)app.scr_hensu[554 + chr_no] + (int)app.scr_hensu[730 + chr_no]);
			for (int i = 0; i < 3; i++)
			{
				app.scr_hensu[(int)this.zoku_lv_idx[i] + chr_no] = (short)this.ini_zoku_data[chr_no][i];
				app.scr_hensu[426 + chr_no + i * 8] = 0;
			}
			if (chr_no < 5)
			{
				if (gameSystem.japan)
				{
					app.ply_name_tbl[chr_no] = gameSystem.chr_name_tbl[chr_no];
				}
				else
				{
					app.ply_name_tbl[chr_no] = gameSystem.e_chr_name_tbl[chr_no];
				}
				this.name_data_set(app, app.ply_name_tbl[chr_no], chr_no);
			}
			app.scr_hensu[1013 + chr_no] = 2;
			app.scr_hensu[776 + chr_no] = 3;
			app.scr_hensu[784 + chr_no] = 0;
			app.scr_hensu[768 + chr_no] = 0;
		}
		// The five trust values at scr_hensu[39] to [43] come from default_sinraido;
		// save_item_make reads member m's value from 39 + m - 1.
		for (int i = 0; i < this.default_sinraido.Length; i++)
		{
			app.scr_hensu[39 + i] = this.default_sinraido[i];
		}
		// Name slots 5 and 6 take entries 10 and 33 of the language's name table.
		if (gameSystem.japan)
		{
			app.ply_name_tbl[5] = gameSystem.chr_name_tbl[10];
		}
		else
		{
			app.ply_name_tbl[5] = gameSystem.e_chr_name_tbl[10];
		}
		this.name_data_set(app, app.ply_name_tbl[5], 5);
		if (gameSystem.japan)
		{
			app.ply_name_tbl[6] = gameSystem.chr_name_tbl[33];
		}
		else
		{
			app.ply_name_tbl[6] = gameSystem.e_chr_name_tbl[33];
		}
		this.name_data_set(app, app.ply_name_tbl[6], 6);
		this.otomon_hp_mp_reset(app);
		// After the companion reset, current and maximum HP and MP are set again from companion
		// 0's own slots.
		this.sint_set2(app, app.scr_hensu, 400, 1121, this.sint_get2(app, app.scr_hensu, 4005, 4043));
		this.sint_set2(app, app.scr_hensu, 408, 1129, this.sint_get2(app, app.scr_hensu, 4005, 4043));
		app.scr_hensu[424] = app.scr_hensu[4081];
		app.scr_hensu[416] = app.scr_hensu[4081];
		app.scr_hensu[275] = 9999;
		app.scr_hensu[293] = 9999;
		app.scr_hensu[299] = 0;
		app.scr_flg[140] = 0;
		app.sys_save[25] = app.scr_flg[140];
		this.data_idx_save(app, app.sys_save, 0, 0, gameSystem.SYS_KEY_BUTTON_ON);
		app.scr_hensu[260] = 0;
		app.scr_hensu[1114] = app.scr_hensu[260];
		this.sint_bit_set(app, app.scr_hensu, 312, 3, 1, 1);
		// Party slots 269 to 274 and 1050 to 1055 start empty (-1); slot 0 of each then holds
		// member 0.
		for (int i = 0; i < 6; i++)
		{
			app.scr_hensu[269 + i] = -1;
			app.scr_hensu[1050 + i] = -1;
		}
		// Each companion starts needing otomon_next_lv[0] (1) experience for its next level.
		for (int i = 0; i < KEY_DIR_24; i++)
		{
			app.scr_hensu[3667 + i] = (short)this.otomon_next_lv[0];
		}
		app.scr_hensu[269] = 0;
		app.scr_hensu[1050] = 0;
		app.encounter_init_flg = 1;
		app.scr_hensu[98] = 99;
		app.scr_hensu[259] = -1;
		app.scr_hensu[247] = -1;
		app.scr_hensu[393] = 0;
		app.scr_hensu[762] = 100;
		app.scr_hensu[1000] = 0;
		this.have_item_list_init(app);
		this.effect_work_init();
		app.scr_flg[60] = 1;
		app.scr_flg[101] = 0;
		app.keep_data_chk_start = 1;
		app.ship_chk_cancel = 0;
		app.gchr_talk_id = -1;
		// item_chk_cnt is set back to 5 before each of the four starting-item calls so each call
		// sees the same value.
		app.item_chk_cnt = 5;
		this.item_chk(app, 3, 1);
		app.item_chk_cnt = 5;
		this.item_chk(app, 8, 1);
		app.item_chk_cnt = 5;
		this.item_chk(app, 12, 1);
		app.item_chk_cnt = 5;
		this.item_chk(app, 23, 1);
		// Item 368 is given only when system save slot 140 is set and the item is not already
		// held.
		if ((int)app.sys_save[140] != 0 && this.get_have_item_num(app, 368, 0) == 0)
		{
			this.item_chk(app, 368, 1);
		}
		if (this.shared_data.crack_flg == 0)
		{
			app.scr_flg[29] = 0;
		}
		else
		{
			app.scr_flg[29] = 1;
		}
		app.scr_hensu[59] = 0;
		app.scr_flg[185] = 0;
		// Flag 185 becomes 2 when crack_flg is set, otherwise 1 when system save slot 32 is set,
		// otherwise 0.
		if (this.shared_data.crack_flg != 0)
		{
			app.scr_flg[185] = 2;
		}
		else if (app.sys_save[32] != 0)
		{
			app.scr_flg[185] = 1;
		}
		app.scr_flg[137] = 1;
		app.scr_flg[177] = 1;
	}
	/// <summary>
	/// Fills five menu rows with summaries of save data: rows 0 to 2 read slots 0 to 2 and rows 3
	/// and 4 read slots 5 and 6, each from data index 2 + slot.
	/// </summary>
	private void save_item_make(gameSystem.GameLib app)
	{
		int[] slotBase = new int[]{ 0, 5 };
		sbyte[] saveFlg = new sbyte[2000];
		short[] saveHensu = new short[4500];
		for (int row = 0; row < 5; row++)
		{
			int slot;
			if (row < 3)
			{
				if (gameSystem.japan)
				{
					app.menu_one_page_data[row] = string.Format("データ．{0}", this.get_str_large_num(app, row + 1, 1));
				}
				else
				{
					app.menu_one_page_data[row] = string.Format("File {0}", this.get_str_large_num(app, row + 1, 1));
				}
				slot = slotBase[0] + row;
			}
			else
			{
				if (gameSystem.japan)
				{
					app.menu_one_page_data[row] = string.Format("データ．{0}", this.get_str_large_num(app, row + 1, 1));
				}
				else
				{
					app.menu_one_page_data[row] = string.Format("File {0}", this.get_str_large_num(app, row + 1, 1));
				}
				slot = slotBase[1] + (row - 3);
			}
			// A save of 11000 bytes holds 2000 flag bytes followed by 4500 variables stored from
			// byte offset 2000.
			if (this.data_idx_load(app, app.any_buff, 2 + slot, 11000) > 0)
			{
				this.data_move_byte2byte(saveFlg, app.any_buff, 0, 0, 2000);
				this.data_move_byte2short(saveHensu, app.any_buff, 0, 2000, 4500);
				// Bit 0 marks the row as filled and bits 1 to 2 hold the low two bits of variable
				// 99: a value of 3 gives 1 | 6 = 7.
				app.sav_tmp_dat[row][0] = (short)(1 | (saveHensu[99] << 1 & 6));
				app.sav_tmp_dat[row][1] = (sbyte)saveHensu[260];
				app.sav_tmp_dat[row][2] = saveHensu[284];
				// Variable 285 is split into quotient and remainder by 60, packed as high byte and
				// low byte: 125 gives 2 << 8 | 5 = 517.
				app.sav_tmp_dat[row][3] = (short)(saveHensu[285] / 60 << 8 | saveHensu[285] % 60);
				app.sav_tmp_dat[row][4] = saveHensu[765];
				app.sav_tmp_dat[row][5] = 0;
				app.sav_tmp_dat[row][6] = saveHensu[308];
				app.sav_tmp_dat[row][7] = saveHensu[309];
				app.sav_tmp_dat[row][122] = saveHensu[249];
				app.sav_tmp_dat[row][121] = saveFlg[140];
				for (int i = 0; i < 6; i++)
				{
					app.sav_tmp_dat[row][8 + i] = saveHensu[269 + i];
					// Each of the six party slots records the member number; stats are copied only
					// for members 0 or above, read from that member's slots in the save.
					int member = app.sav_tmp_dat[row][113 + i] = saveHensu[1050 + i];
					if (member >= 0)
					{
						app.sav_tmp_dat[row][16 + i] = saveHensu[738 + member];
						this.sint_set2(app, app.sav_tmp_dat[row], 24 + i, 89 + i, this.sint_get2(app, saveHensu, 394 + member, 1115 + member));
						app.sav_tmp_dat[row][32 + i] = saveHensu[410 + member];
						app.sav_tmp_dat[row][40 + i] = saveHensu[1040 + member];
						// The stored value is the sum of three HP-pair values (402/1123, 546/1131
						// and 722/1139) for the member.
						this.sint_set2(app, app.sav_tmp_dat[row], 48 + i, 97 + i, this.sint_get2(app, saveHensu, 402 + member, 1123 + member) + this.sint_get2(app, saveHensu, 546 + member, 1131 + member) + this.sint_get2(app, saveHensu, 722 + member, 1139 + member));
						app.sav_tmp_dat[row][56 + i] = (short)(saveHensu[418 + member] + saveHensu[554 + member] + saveHensu[730 + member]);
						app.sav_tmp_dat[row][105 + i] = saveHensu[800 + member];
					}
					// Member 0 has no trust value and gets 0; member m reads the saved
					// scr_hensu[39 + m - 1].
					if (member == 0)
					{
						app.sav_tmp_dat[row][64 + i] = 0;
					}
					else
					{
						app.sav_tmp_dat[row][64 + i] = saveHensu[39 + member - 1];
					}
				}
				for (int i = 0; i < 8; i++)
				{
					app.sav_tmp_dat_name[row][i] = string.Empty;
					for (int j = 0; j < 10; j++)
					{
						// Eight names of ten characters each start at flag byte 1112, two bytes
						// per character, so name 1 starts at 1132.
						int nameTop = 1112 + i * 10 * 2;
						// Each character code is little-endian; a code of -1 (both bytes 255)
						// marks an unused position and is skipped.
						short code = (short)(saveFlg[nameTop + j * 2] & 255 | (saveFlg[nameTop + j * 2 + 1] & 255) << 8);
						if (code != -1)
						{
							app.sav_tmp_dat_name[row][i] = app.sav_tmp_dat_name[row][i] + this.name_str_tbl[code];
						}
					}
				}
			}
			else
			{
				// An unreadable slot is marked empty by clearing bit 0 of entry 0.
				app.sav_tmp_dat[row][0] = 0;
				app.sav_tmp_dat[row][1] = 41;
				app.sav_tmp_dat[row][121] = 1;
			}
		}
	}
}
