/*
 * Runs the formation screen, the strategy menu that hosts it, and the opening step of the system
 * menu. Formation state lives in app.scr_hensu: six slot entries at kh_party, where slots 0..2 are
 * main slots and each slot t+3 is the sub slot paired with main slot t, with -1 marking an empty
 * slot. Each character number also has a 0/1 column entry at kh_use. menu_senryaku_init registers
 * the strategy menu's ctrl/draw/ret functions with add_menu. Its ctrl function handles the tab bar
 * while selOptSta is 0 and otherwise forwards input to menu_narabi_ctrl or menu_tactics_ctrl.
 * menu_narabi_draw registers the touch keys that the next ctrl pass reads back through
 * get_sc_key_idx, and it repeats the ctrl's placement test to dim cells that cannot take the
 * picked character.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	// 控え編成: scr_hensu の位置
	const int kh_party = 269;	// 前列 3 + 後列 3 のキャラクタ番号 (-1:空き)
	/// <summary>
	/// Same index as kh_party, so scr_hensu[kh_user] reads the character in main slot 0; both ret
	/// handlers use it to refresh image_ptn[1] after the order may have changed.
	/// </summary>
	const int kh_user = 269;	// 先頭キャラクタ
	/// <summary>
	/// Indexed by character number, not by slot: kh_use + scr_hensu[kh_party + slot] gives the
	/// column of whoever is in that slot, 0 under the FRONT heading and 1 under BACK (cells are
	/// drawn at x 330 + column * 176).
	/// </summary>
	const int kh_use = 4200;	// キャラクタ番号ごとの列 (0/1)




	/// <summary>
	/// Indexed by skill number (a skill_data_tbl row, 0..223). The names kept are those of the
	/// petit skills, which petit_trust_skill_get numbers from 114; the others are lost and blank.
	/// The English table must keep the same length and order.
	/// </summary>
	private static readonly string[] skill_name_tbl = skill_name_tbl_make( new string[]
	{
		"ＨＰ回復", "自動ＨＰ回復", "ＨＰ大回復",
		"ＳＰ回復", "自動ＳＰ回復",
		"被ダメージ減",
		"自動ブロック", "自動コンボ", "アイテムドロップ上昇",
		"属性付加（雷）", "属性付加（水）", "属性付加（紅）", "属性付加（黄）", "属性付加（緑）",
		"無能力変化"
	} );

	/// <summary>
	/// English names, built the same way so that one skill number indexes both tables.
	/// </summary>
	private static readonly string[] e_skill_name_tbl = skill_name_tbl_make( new string[]
	{
		"HP Recovery", "Auto HP Recovery", "HP Greater Recovery",
		"SP Recovery", "Auto SP Recovery",
		"Reduced damage taken",
		"Auto Block", "Auto Combos", "Increased item drop rate",
		"Attribute Addition (Electric)", "Attribute Addition (Liquid)",
		"Attribute Addition (Fire)", "Attribute Addition (Earth)",
		 "Attribute Addition (Air)",
		"Stat Change"
	} );

	/// <summary>
	/// Starts from 224 empty strings and copies the given names in from index 114 onward. For
	/// example, the 15 names above land at indices 114..128 and every other entry stays blank.
	/// Array.Copy throws if more than 110 names are passed, because they would run past index 223.
	/// </summary>
	static string[] skill_name_tbl_make( string[] petit )
	{
		string[] tbl = fill_tbl(224, "");
		Array.Copy( petit, 0, tbl, 114, petit.Length );
		return tbl;
	}

	// スキルごとに 2 行の説明 (skill_data_tbl の行 * 2 + 行)
	private static readonly string[] skill_setumei_tbl = fill_tbl(224 * 2, "");
	/// <summary>
	/// Same two-lines-per-skill layout as skill_setumei_tbl; used when japan is false.
	/// </summary>
	private static readonly string[] e_skill_setumei_tbl = fill_tbl(224 * 2, "");

	/// <summary>
	/// Handles one frame of formation input; it is called only while the strategy tab bar does not
	/// have focus. Placement takes two steps: the first confirm picks the character under the
	/// cursor (selCurPos becomes its slot), and the second confirm on a target cell moves or swaps
	/// that character, after which selCurPos returns to -1. selOdr set means the cursor is on the
	/// petit details button of a row rather than on a cell.
	/// </summary>
	void menu_narabi_ctrl(GameLib app)
	{
		int new_sel, old_sel;
		int selOptFlag = 0;
		// Touch input counts only while joyCnt has none of the bits in this mask set.
		if( ( app.joyCnt & 1225L ) == 0 )
		{
			if( ( app.joyTrg & _KEY_DIR_NUM ) != 0 )
			{
				if( app.selCurPos < 0 )
				{
					// With nothing picked, the touch index is read as slot * 2 + column and only
					// the slot is kept. For example, index 7 gives slot 3. Touching the cell
					// already under the cursor still sets selOptFlag, so a second tap acts as
					// confirm.
					new_sel = get_sc_key_idx( app.joyTrg & _KEY_DIR_NUM );
					new_sel /= 2;
					if( new_sel == app.selPos )
					{
						selOptFlag = 1;
					}
					else
					{
						app.selPos = (short) new_sel;
						// The column follows the character occupying the touched slot, not the
						// touched cell.
						app.selSubPos = app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ];

						selOptFlag = 1;
					}
				}
				else
				{
					new_sel = get_sc_key_idx( app.joyTrg & _KEY_DIR_NUM );
					// While a character is picked, the whole cell matters: old_sel rebuilds the
					// same slot * 2 + column code from the cursor, so a repeated tap on the same
					// cell confirms.
					old_sel = app.selPos * 2 + app.selSubPos;
					if( new_sel == old_sel )
					{
						selOptFlag = 1;
					}
					else
					{
						app.selPos    = (short) ( new_sel / 2 );
						app.selSubPos = (short) ( new_sel & 1 );

						// Keeps the horizontal-move grid below in step with the cursor: X =
						// selCurSubPos * 2 + (1 for a sub slot, 0 for a main slot) and Y = row.
						// For example, selCurSubPos 1 with selPos 4 gives X 3, Y 1.
						app.selPosIdxX = (short) ( app.selCurSubPos * 2 + app.selPos / 3 );
						app.selPosIdxY = (short) ( app.selPos % 3 );

						selOptFlag = 1;
					}
				}
				// Touching any cell moves focus off the details button.
				app.selOdr = 0;
			}
			else if( ( app.joyTrg & 469762048L ) != 0 )
			{
				// Details buttons were registered as touch keys 12 + row; subtracting
				// KEY_DIR_SC_UP gives the row value stored in selAsk.
				new_sel = get_sc_key_idx( app.joyTrg & 469762048L ) - KEY_DIR_SC_UP;

				old_sel = app.selAsk;

				app.selOdr = 1;
				app.selAsk = (short) new_sel;
				// Keeps the current main or sub group and replaces only the row. For example,
				// selPos 4 with row 2 becomes 3 + 2 = 5.
				app.selPos = (short) ( app.selPos / 3 * 3 + new_sel );

				if( app.selCurPos >= 0 )
				{
					app.selPosIdxX = (short) ( app.selCurSubPos * 2 + app.selPos / 3 );
					app.selPosIdxY = (short) ( app.selPos % 3 );
				}

				selOptFlag = 1;
			}
		}
		// The confirm key or any accepted touch leads to one of three outcomes: the details dialog
		// when selOdr is set, a pick when nothing is picked yet, or otherwise a placement attempt.
		if( ( (app.joyTrg & SYS_KEY_BUTTON_MOVE_END ) != 0 ) || ( selOptFlag != 0 ) )
		{
			snd_req_sub( app, 24, 1 );
			if( app.selOdr != 0 )
			{
				int skill_no = petit_trust_skill_get( app, app.selPos % 3 );

				if( japan )
				{
					app.diaSubStr = skl_setumei_chk( app, app.scr_hensu[kh_party + ( app.selPos % 3)], skill_setumei_tbl[ skill_no*2 ], skill_no );
					app.dia_sub_str[ 0 ] = skl_setumei_chk( app, app.scr_hensu[kh_party + ( app.selPos % 3)], skill_setumei_tbl[ skill_no*2 + 1 ], skill_no + 1 );
				}
				else
				{
					app.diaSubStr = skl_setumei_chk( app, app.scr_hensu[kh_party + ( app.selPos % 3)], e_skill_setumei_tbl[ skill_no*2 ], skill_no );
					app.dia_sub_str[ 0 ] = skl_setumei_chk( app, app.scr_hensu[kh_party + ( app.selPos % 3)], e_skill_setumei_tbl[ skill_no*2 + 1 ], skill_no + 1 );
				}
				// The dialog flags are set before dialog() is called with the skill name in
				// brackets as its text.
				app.dialogFlg = 2;
				app.dia_str_col_num = 1;

				if ( japan )
					dialog( app, "『" + skill_name_tbl[skill_no] + "』" );
				else
					dialog( app, "『" + e_skill_name_tbl[skill_no] + "』" );
			}
			else if( app.selCurPos < 0 )
			{
				// Pick: the slot and its occupant's column are stored, and selPosIdxX/Y are seeded
				// so that left/right movement starts from this cell.
				app.selCurPos    = app.selPos;
				app.selCurSubPos = app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selCurPos ] ];

				app.selPosIdxX = (short) ( app.selCurSubPos * 2 + app.selPos / 3 );
				app.selPosIdxY = (short) ( app.selPos % 3 );
			}
			else
			{
				var isValidPetit = false;

				// Character number 6 is never accepted into a main slot; the on-screen prompt
				// calls it sub-only, and this empty block leaves isValidPetit false.
				if( app.scr_hensu[ kh_party + app.selCurPos ] == 6 && app.selPos < 3 )
				{
				}
				else if( app.selCurPos < 3 )
				{
					// Picked from a main slot: any main slot is a valid target. A sub slot is
					// valid only when its row's main slot is filled, that main character stands in
					// the chosen column, and the sub slot already holds a character other than 6.
					if(     app.selPos < 3 ||
						( app.selPos >= 3 &&
							app.scr_hensu[ kh_party + app.selPos - 3 ] != -1 &&
							app.scr_hensu[kh_use + app.scr_hensu[ kh_party + app.selPos - 3 ]] == app.selSubPos &&
							app.scr_hensu[ kh_party + app.selPos ] != 6 &&
							app.scr_hensu[ kh_party + app.selPos ] != -1 ) )
					{
						isValidPetit = true;
					}
				}
				else if( ( app.selPos < 3 && app.scr_hensu[ kh_party + app.selPos ] != -1 && app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ] == app.selSubPos ) ||
					( app.selPos >= 3 && app.scr_hensu[ kh_party + app.selPos - 3 ] != -1 && app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos - 3 ] ] == app.selSubPos ) )
				{
					// Picked from a sub slot: a main target must be occupied and stand in the
					// chosen column; a sub target's row must have a main character standing in the
					// chosen column.
					isValidPetit = true;
				}

				if( isValidPetit )
				{
					// The target cell counts as free when its slot is empty or its occupant stands
					// in the other column; the picked character then moves there. Otherwise the
					// two occupants swap.
					if( app.scr_hensu[ kh_party + app.selPos ] == -1 || app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ] != app.selSubPos )
					{
						if( app.selPos < 3 )
						{
							// Moving into a main slot: the picked character, and its sub partner
							// when picked from a main slot, take the target column, and then the
							// rows are exchanged. Example: main slot 0 moved to the free column-1
							// cell of slot 2 sets both characters of slots 0 and 3 to column 1,
							// then swaps slot 0 with 2 and slot 3 with 5.
							app.scr_hensu[ kh_use  + app.scr_hensu[ kh_party + app.selCurPos ] ] = app.selSubPos;
							if( app.selCurPos < 3 && app.scr_hensu[ kh_party + app.selCurPos + 3 ] != -1 )
							{
								app.scr_hensu[kh_use + app.scr_hensu[kh_party + app.selCurPos + 3]] = app.selSubPos;
							}

							// The picked row's main and sub characters are held here before their
							// slots are overwritten.
							new_sel = app.scr_hensu[ kh_party + app.selCurPos ];
							old_sel = app.scr_hensu[ kh_party + app.selCurPos + 3 ];

							app.scr_hensu[ kh_party + app.selCurPos ] = app.scr_hensu[ kh_party + app.selPos ];
							if( app.selCurPos < 3 )
							{
								app.scr_hensu[ kh_party + app.selCurPos + 3 ] = app.scr_hensu[ kh_party + app.selPos + 3 ];
							}

							app.scr_hensu[ kh_party + app.selPos ] = (short) new_sel;
							if( app.selCurPos < 3 )
							{
								app.scr_hensu[ kh_party + app.selPos + 3 ] = (short) old_sel;
							}
						}
						else if( app.selCurPos < 3 )
						{
							// Moving from a main slot into a sub slot: the character leaves its
							// main slot, and its sub partner, if any, is promoted into the vacated
							// main slot.
							app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selCurPos ] ] = app.selSubPos;

							app.scr_hensu[ kh_party + app.selPos ]       = app.scr_hensu[ kh_party + app.selCurPos ];
							app.scr_hensu[ kh_party + app.selCurPos ]     = -1;

							new_sel = app.scr_hensu[ kh_party + app.selCurPos + 3 ];
							if( new_sel != -1 )
							{
								app.scr_hensu[ kh_party + app.selCurPos + 3 ] = -1;
								app.scr_hensu[ kh_party + app.selCurPos ]     = (short) new_sel;
							}
						}
						else
						{
							// Moving from one sub slot to another: the character moves and its old
							// slot is cleared.
							app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selCurPos ] ] = app.selSubPos;

							app.scr_hensu[ kh_party + app.selPos ]       = app.scr_hensu[ kh_party + app.selCurPos ];
							app.scr_hensu[ kh_party + app.selCurPos ]     = -1;
						}
					}
					else
					{
						// Target occupied in the chosen column: the two characters exchange their
						// columns and then their slots; sub partners stay where they are.
						if( app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ] == app.selSubPos )
						{
							new_sel = app.scr_hensu[kh_use + app.scr_hensu[kh_party + app.selCurPos]];
							app.scr_hensu[kh_use + app.scr_hensu[kh_party + app.selCurPos]] = app.scr_hensu[kh_use + app.scr_hensu[kh_party + app.selPos]];
							app.scr_hensu[kh_use + app.scr_hensu[kh_party + app.selPos]] = (short)new_sel;
						}
						else
						{
							app.scr_hensu[ kh_use  + app.scr_hensu[ kh_party + app.selCurPos ] ] = app.selSubPos;
						}

						new_sel = app.scr_hensu[kh_party + app.selCurPos];
						app.scr_hensu[kh_party + app.selCurPos] = app.scr_hensu[kh_party + app.selPos];
						app.scr_hensu[kh_party + app.selPos] = (short)new_sel;
					}
					// The pick ends only after a successful placement; hen_player_reset runs after
					// scr_hensu has been changed.
					app.selCurPos = -1;

					hen_player_reset( app );
				}
				else
				{
					// Rejected target: selCurPos is left as it is, so the character stays picked.
					if( japan )
						dialog( app, "そのエリアには配置できません。" );
					else
						dialog( app, "Cannot set in that area." );
				}
			}
		}
		else if( ( app.joyTrg & 1L ) != 0 )
		{
			// Trigger bit 1 moves one row back within the current group of leader_num slots, and
			// from row 0 it hands focus back to the tab bar. Example with leader_num 3 and selPos
			// 4: group 1, row 1, so the new selPos is 3.
			int leader_num = leader_num_get( app );

			new_sel = app.selPos % leader_num - 1;
			if( new_sel < 0 )
			{
				snd_req_sub( app, 23, 1 );
				app.selOptSta = 0;
				app.selOpt = 0;
			}
			else
			{
				new_sel = app.selPos % leader_num;
				old_sel = app.selPos / leader_num;

				new_sel--;
				if( new_sel < 0 )
				{
					new_sel += leader_num;
				}

				app.selPos = (short) ( old_sel * leader_num + new_sel );
				// Clamps the result so the cursor never passes the last existing character.
				if( app.selPos >= app.character_max )
				{
					app.selPos = (short) ( app.character_max - 1 );
				}

				app.selPosIdxY = (short) ( app.selPos % leader_num );

				if( app.selCurPos < 0 )
				{
					// With nothing picked, the column cursor follows the new slot's occupant.
					app.selSubPos = app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ];
				}

				// The move sound plays only when there is more than one character to move between.
				if( app.character_max > 1 )
				{
					snd_req_sub( app, 23, 1 );
				}
			}
		}
		else if( ( app.joyTrg & 8L ) != 0 )
		{
			// Trigger bit 8 moves one row forward. While picking, only the last row (leader_num)
			// returns focus to the tab bar. Otherwise the character_max bound also ends the move:
			// for example, with leader_num 3, character_max 2 and selPos 1, 1 + 1 >= 2 returns
			// focus.
			int leader_num = leader_num_get( app );

			new_sel = app.selPos % leader_num + 1;
			if( app.selCurPos >= 0 )
			{
				if( new_sel >= leader_num )
				{
					snd_req_sub( app, 23, 1 );
					app.selOptSta = 0;
					app.selOpt = 0;
				}
				else
				{
					new_sel = app.selPos % leader_num;
					old_sel = app.selPos / leader_num;

					new_sel++;
					if( new_sel >= leader_num )
					{
						new_sel = 0;
					}

					app.selPos = (short) ( old_sel * leader_num + new_sel );
					app.selPosIdxY = (short) ( app.selPos % leader_num );

					if( app.selCurPos < 0 )
					{
						app.selSubPos = app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ];
					}

					if( app.character_max > 1 )
					{
						snd_req_sub( app, 23, 1 );
					}
				}
			}
			else
			{
				if( new_sel >= leader_num || ( app.selPos + 1 >= app.character_max ) )

				{
					snd_req_sub( app, 23, 1 );
					app.selOptSta = 0;
					app.selOpt = 0;
				}
				else
				{
					new_sel = app.selPos % leader_num;
					old_sel = app.selPos / leader_num;

					new_sel++;
					if( new_sel >= leader_num )
					{
						new_sel = 0;
					}

					app.selPos = (short) ( old_sel * leader_num + new_sel );
					// A row past character_max wraps to the group's first slot.
					if( app.selPos >= app.character_max )
					{
						app.selPos = (short) ( old_sel * leader_num );
					}

					app.selPosIdxY = (short) ( app.selPos % leader_num );

					if( app.selCurPos < 0 )
					{
						app.selSubPos = app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ];
					}

					if( app.character_max > 1 )
					{
						snd_req_sub( app, 23, 1 );
					}
				}
			}
		}
		else if( ( app.joyTrg & 192L ) != 0 )
		{
			// Bits 64 and 128 step horizontally. While picking, selPosIdxX walks a row of tbl,
			// whose entries are slot * 2 + column codes ordered: main column 0, sub column 0, main
			// column 1, sub column 1.
			if( app.selCurPos >= 0 )
			{
				// The rows of tbl are rows 0..2. For example, tbl[1,2] = 3, which decodes to slot
				// 1, column 1.
				int[,] tbl = { { 0,6,1,7 }, { 2,8,3,9 }, { 4,10,5,11 } };

				if( ( app.joyTrg & 64L ) != 0 )
				{
					if( app.character_max > 3 )
					{
						app.selPosIdxX++;
						if( app.selPosIdxX >= 4 )
						{
							app.selPosIdxX = 0;
						}
					}
					else
					{
						// With at most three characters the sub cells are skipped by stepping 2,
						// so X alternates between 0 and 2: 2 + 2 wraps to 0, and 0 - 2 wraps to 2.
						app.selPosIdxX += 2;
						if( app.selPosIdxX > 2 )
						{
							app.selPosIdxX = 0;
						}
					}

					app.selPos    = (short) ( tbl[ app.selPosIdxY, app.selPosIdxX ] / 2 );
					app.selSubPos = (short) ( tbl[ app.selPosIdxY, app.selPosIdxX ] & 1 );
				}
				else if( ( app.joyTrg & 128L ) != 0 )
				{
					if( app.character_max > 3 )
					{
						app.selPosIdxX--;
						if( app.selPosIdxX < 0 )
						{
							app.selPosIdxX = 3;
						}
					}
					else
					{
						app.selPosIdxX -= 2;
						if( app.selPosIdxX < 0 )
						{
							app.selPosIdxX = 2;
						}
					}

					app.selPos    = (short) ( tbl[ app.selPosIdxY, app.selPosIdxX ] / 2 );
					app.selSubPos = (short) ( tbl[ app.selPosIdxY, app.selPosIdxX ] & 1 );
				}

				snd_req_sub( app, 23, 1 );
			}
			else
			{
				// With nothing picked, horizontal input moves between a row's main slot and its
				// sub slot. It can also move onto the petit details button when scr_hensu[20] is
				// at least 200 and selOdr is still 0.
				int leader_num = leader_num_get( app );

				if( app.selPos < 3 )
				{
					if( ( app.scr_hensu[ 20 ] >= 200 ) &&
						( app.selOdr == 0 ) && ( ( app.joyTrg & 128L ) != 0 ) )
					{
						snd_req_sub( app, 23, 1 );
						app.selOdr = 1;
					}
					else
					{
						app.selOdr = 0;
						// Moves into the sub group only when this row's sub slot is occupied.
						if( app.scr_hensu[ kh_party + ( app.selPos + 3 ) ] != -1 )
						{
							app.selPos += (short) leader_num;

							snd_req_sub( app, 23, 1 );
						}
					}
				}
				/* 13/01/30 4.25追加分 ぷちトラダッシュボーナス修正 */
				else if( ( app.scr_hensu[ 20 ] >= 200 ) &&
						 ( app.selOdr == 0 ) && ( ( app.joyTrg & 64L ) != 0 ) )
				{
					snd_req_sub( app, 23, 1 );
					app.selOdr = 1;
				}
				else
				{
					app.selOdr = 0;
					app.selPos -= (short) leader_num;

					snd_req_sub( app, 23, 1 );
				}
			}
		}
	}

	/// <summary>
	/// Draws the formation screen: heading windows, the FRONT/BACK note text, a main and a sub cell
	/// per row in each column, the characters, and, when scr_hensu[20] is at least 200, each main
	/// row's petit skill panel. It also registers touch keys for cells and details buttons;
	/// menu_narabi_ctrl decodes these on the next frame.
	/// </summary>
	void menu_narabi_draw(GameLib app)
	{
		int i, t, j_h, j_w, j_y, j_x, sc, l, off;

		int leader_num = leader_num_get( app );

		// Entries 0..2 are the FRONT heading and its two note lines, and entries 3..5 are the BACK
		// heading and its note; the Japanese and English arrays keep the same order.
		string[] str_hd = { "ＦＲＯＮＴ", "物理的な与えるダメージと", "受けるダメージ１００％", "ＢＡＣＫ", "物理的な与えるダメージと", "受けるダメージ６６％" };
		string[] e_str_hd = { "Vanguard", "Vanguard: Damage dealt", "and received 100％","Rearguard", "Rearguard: Damage dealt", "and received 66％" };

		/* キャラ名前窓表示 */
		window_draw( app, 0, 6, 960, 54, 1024, 0, 100 );

		window_draw( app, 307, 70, 160, KEY_DIR_ANA_ALL3, 1024, 0, 100 );
		window_draw( app, 481, 70, 160, KEY_DIR_ANA_ALL3, 1024, 0, 100 );

		/* 13/01/30 4.25追加分 ぷちトラダッシュボーナス修正 */
		if( app.scr_hensu[ 20 ] >= 200)
		{
			window_draw( app, 660, 70, 228, 54, 1024, 0, 100 );
		}

		// j_x/j_y place the Main/Sub legend. With more than three players and the petit panel off,
		// the legend moves to the top right, where the panel would otherwise be drawn.
		j_x = 16;
		j_y = 280;

		// More than three players uses the layout with sub slots; otherwise a two-window layout is
		// drawn with main rows only.
		if( app.player_max > 3 )
		{
			/* みんな画面 */
			window_draw( app, 16, 68, 274, 198, 16, 1, 100 );
			/* 13/01/30 4.25追加分 修正 */
			if( app.scr_hensu[ 20 ] < 200 )
			{
				j_x = 660;
				j_y = 70;
			}
			window_draw( app, j_x, j_y, 274, 158, 16, 1, 100 );
		}
		else
		{
			/* ともだち画面 */
			window_draw( app, 24, 203, 285, 120, 16, 1, 100 );
			window_draw( app, 640, 203, 285, 120, 16, 1, 100 );
		}

		setFont( 0, 24 );
		__setColor( app, 0xffffff );

		if( japan )
		{
			if( app.selCurPos < 0 )
			{
				drawString_sub( app, "移動させたいキャラを選んでください。", 480, 20, 9 );
			}
			else if( app.scr_hensu[ kh_party + app.selCurPos ] != 6 )
			{
				drawString_sub( app, "移動させたい場所を選んでください。", 480, 20, 9 );
			}
			else
			{
				drawString_sub( app, "移動させたい場所を選んでください。（ともモンはサブ限定です）", 480, 20, 9 );
			}

			drawString_sub( app, str_hd[ 0 ], 387, 85, 1 );
			drawString_sub( app, str_hd[ 3 ], 561, 85, 1 );

		}
		else
		{
			if( app.selCurPos < 0 )
			{
				drawString_sub( app, "Select a character to move.", 480, 20, 9 );
			}
			else if( app.scr_hensu[ kh_party + app.selCurPos ] != 6 )
			{
				drawString_sub( app, "Select a space to move to.", 480, 20, 9 );
			}
			else
			{
				drawString_sub( app, "Select a space to move to. (Buddies are limited to sub.)", 480, 20, 9 );
			}

			drawString_sub( app, e_str_hd[ 0 ], 387, 85, 1 );
			drawString_sub( app, e_str_hd[ 3 ], 561, 85, 1 );

		}
		if( app.player_max > 3 )
		{
			if( japan )
			{
				drawString_sub( app, "：メイン", j_x + 47 * 2, j_y + 21, 0 );
				drawString_sub( app, "：サ　ブ", j_x + 47 * 2, j_y + 21 + 66, 0 );
			}
			else
			{
				drawString_sub( app, "Main: ", j_x + 47 * 2, j_y + 21, 0 );
				drawString_sub( app, "Sub: ", j_x + 47 * 2, j_y + 21 + 66, 0 );
			}

			/* 13/01/30 4.25追加分 ぷちトラダッシュボーナス修正 */
			if( app.scr_hensu[ 20 ] >= 200)
			{
				if ( japan )
					drawString_sub( app, "ぷちトラ", 773, 85, 1 );
				else
					drawString_sub( app, "Microburst", 773, 85, 1 );
			}

			setFont( 0, KEY_DIR_6 );

			if( japan )
			{
				drawString_sub( app, str_hd[ 0 ], 152, 82, 9 );
				drawString_sub( app, str_hd[ 1 ], 152, 108, 9 );
				drawString_sub( app, str_hd[ 2 ], 152, 134, 9 );

				drawString_sub( app, str_hd[ 3 ], 152, 180, 9 );
				drawString_sub( app, str_hd[ 4 ], 152, 206, 9 );
				drawString_sub( app, str_hd[ 5 ], 152, 232, 9 );
			}
			else
			{
				drawString_sub( app, e_str_hd[ 0 ], 152, 82, 9 );
				drawString_sub( app, e_str_hd[ 1 ], 152, 108, 9 );
				drawString_sub( app, e_str_hd[ 2 ], 152, 134, 9 );

				drawString_sub( app, e_str_hd[ 3 ], 152, 180, 9 );
				drawString_sub( app, e_str_hd[ 4 ], 152, 206, 9 );
				drawString_sub( app, e_str_hd[ 5 ], 152, 232, 9 );
			}
			draw_ptn( app, 396, j_x + 21, j_y + 26 );
			draw_ptn( app, 397, j_x + 21, j_y + 26 + 66 );
		}
		else
		{
			setFont( 0, KEY_DIR_6 );

			if( japan )
			{
				drawString_sub( app, str_hd[ 0 ], 166, 215, 9 );
				drawString_sub( app, str_hd[ 1 ], 166, 251, 9 );
				drawString_sub( app, str_hd[ 2 ], 166, 287, 9 );
				drawString_sub( app, str_hd[ 3 ], 782, 215, 9 );
				drawString_sub( app, str_hd[ 4 ], 782, 251, 9 );
				drawString_sub( app, str_hd[ 5 ], 782, 287, 9 );
			}
			else
			{
				drawString_sub( app, e_str_hd[ 0 ], 166, 215, 9 );
				drawString_sub( app, e_str_hd[ 1 ], 166, 251, 9 );
				drawString_sub( app, e_str_hd[ 2 ], 166, 287, 9 );
				drawString_sub( app, e_str_hd[ 3 ], 782, 215, 9 );
				drawString_sub( app, e_str_hd[ 4 ], 782, 251, 9 );
				drawString_sub( app, e_str_hd[ 5 ], 782, 287, 9 );
			}
		}

		// Sets the slot count and x offset: 6 slots for large parties, otherwise tairetu_num_get
		// slots shifted 16 pixels right.
		off = 0;
		i = 3 * 2;
		if( app.player_max <= 3 )
		{
			off = 16;
			i = tairetu_num_get( app );
		}

		for( t = 0; t < i; t++ )
		{
			int use = app.scr_hensu[kh_party + t];
			for( j_w=0 ; j_w<2 ; j_w++ )
			{
				j_h = 100;
				// j_h is the cell brightness. It pulses through icade_col_par_get for the picked
				// cell, and for the cursor cell when sys_save[KEY_DIR_17] is nonzero, the grid has
				// focus and details is not focused.
				if( t == app.selPos && j_w == app.selSubPos && app.sys_save[KEY_DIR_17] != 0 && app.selOptSta != 0 && app.selOdr == 0 )
				{
					j_h = icade_col_par_get();
				}
				else if( t == app.selCurPos && j_w == app.selCurSubPos )
				{
					j_h = icade_col_par_get();
				}

				l = 0;
				// l is this cell's touch key, 14 + t * 2 + j_w (slot 4, column 1 gives 23); 0
				// means no key. With nothing picked, only the cell where the slot's occupant
				// stands gets a key. While picking, the ctrl's placement test applies, and here a
				// cell also needs t % 3 < leader_num.
				if( app.selCurPos < 0 && ( use != -1 && app.scr_hensu[kh_use + use] == j_w ) )
				{
					l = 14 + t * 2 + j_w;
				}
				else if( app.selCurPos >= 0 )
				{
					if( app.scr_hensu[ kh_party + app.selCurPos ] == 6 && t < 3)
					{
					}
					else if( t % 3 < leader_num )
					{
						if( app.selCurPos < 3 )
						{
							if(		t < 3 ||
									t >= 3 &&
									app.scr_hensu[ kh_party + t - 3 ] != -1 &&
									app.scr_hensu[kh_use + app.scr_hensu[ kh_party + t - 3 ]] == j_w &&
									app.scr_hensu[ kh_party + t ] != 6 &&
									app.scr_hensu[ kh_party + t ] != -1 )
							{
								l = 14 + t * 2 + j_w;
							}
						}
						else if(	( t < 3 && app.scr_hensu[ kh_party + t ] != -1 && app.scr_hensu[kh_use + app.scr_hensu[ kh_party + t ]] == j_w ) ||
									( t >= 3 && app.scr_hensu[ kh_party + t - 3 ] != -1 && app.scr_hensu[kh_use + app.scr_hensu[ kh_party + t - 3 ]] == j_w ) )
						{
							l = 14 + t * 2 + j_w;
						}
					}
				}

				if( app.selCurPos >= 0 )
				{
					if( l == 0 )
					{
						// Cells that cannot take the picked character are dimmed by a third; for
						// example, 100 becomes 67.
						j_h -= j_h / 3;
					}
				}

				if( t >= 3 )
				{
					// Sub cells are drawn only for large parties, 60 pixels to the right of the
					// main cell in the same row.
					if( app.player_max > 3 )
					{
						draw_ptn_sub2( app, 397, 330 + j_w * 176 + off + 60, 178 + t % 3 * 102, 100, 100, 0, 100, j_h, 0, 0, 0, 0, 0, 0 );
						if( l != 0 )
						{
							sys_key_req( l, 330 + j_w * 176 + off + 60, 178 + t % 3 * 102 - 45, 58, 85, 1, 2 );
						}
					}
				}
				else
				{
					draw_ptn_sub2( app, 396, 330 + j_w * 176 + off, 178 + t * 102, 100, 100, 0, 100, j_h, 0, 0, 0, 0, 0, 0 );
					if( l != 0 )
					{
						sys_key_req( l, 330 + j_w * 176 + off, 178 + t * 102 - 45, 58, 85, 1, 2 );
					}
				}
			}

			// The character's x position comes from its own column in kh_use, not from j_w. The
			// half-scale flag is set around the draw and cleared afterwards.
			if( use != -1 )
			{
				chr_draw_scale_half_flg = 1;

				int pt = 2;
				if( app.selCurPos >= 0 && app.selCurPos == t )
				{
					pt = 3;
				}

				// Character numbers below 6 use pattern set 2 + number; 6 and above use set 21,
				// and in sub slots they are drawn with graphic 12.
				if( app.scr_hensu[ kh_party + t ] < 6 )
				{
					j_w = chr_pat_get( app, 2 + app.scr_hensu[ kh_party + t ], pt, app.sysTim % 24 );
				}
				else
				{
					j_w = chr_pat_get( app, 21, pt, app.sysTim % 24 );
				}

				if( t >= 3 )
				{

					if( app.scr_hensu[ kh_party + t ] < 6 )
					{
						gchr_draw_chr( app, 0, 330 + app.scr_hensu[ kh_use + use ] * 176 + off + 60, 188 + t % 3 * 102 - 16, (short) j_w, 100, 100, 0 , 0 );
					}
					else
					{
						gchr_draw_chr( app, 12, 330 + app.scr_hensu[ kh_use + use ] * 176 + off + 60, 188 + t % 3 * 102 - 16, (short) j_w, 100, 100, 0 , 0 );

					}
				}
				else
				{
					gchr_draw_chr( app, 0, 330 + app.scr_hensu[ kh_use + use ] * 176 + off, 188 + t * 102 - 16, (short) j_w, 100, 100, 0 , 0 );
				}

				chr_draw_scale_half_flg = 0;
			}

			// Frames and petit panels are drawn only for main rows that exist in the party.
			if( t < 3 && t < app.player_max )
			{
				if( app.player_max > 3 && app.scr_hensu[ 20 ] >= 200 )
				{
					draw_ptn( app, 209, 320, 222 + t * 102 );
				}
				else
				{
					draw_ptn_sub2( app, 209, 324, 222 + t * 102, 50, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
				}

				/* 13/01/30 4.25追加分 ぷち枠追加 */
				if( app.scr_hensu[ 20 ] >= 200 )
				{
					// j_h is reused here to hold the row's petit skill number; -1 means no panel
					// is drawn. The panel becomes touch key 12 + row while nothing is picked.
					j_h = petit_trust_skill_get( app, t );

					if( j_h != -1 )
					{
						sc = 1;
						__setColor( app, 0xffffff );
						if( app.selOdr != 0 && t == app.selPos % 3 )
						{
							sc |= 16384;
						}
						window_draw( app, 703, 177 + t * 102, 140, KEY_DIR_26, sc, 1, 100 );
						if( japan )
						{
							drawString_sub( app, skill_name_tbl[ j_h ], 773, 154 + t * 102, 9 );
						}
						else
						{
							drawString_sub( app, e_skill_name_tbl[ j_h ], 773, 154 + t * 102, 9 );
						}
						if( app.selOdr != 0 && t == ( app.selPos % 3 ) )
						{
							__setColor( app, 0xffff00 );
						}

						if( japan )
							drawString_sub( app, "詳細確認", 773, 186 + t * 102, 9 );
						else
							drawString_sub( app, "Details", 773, 186 + t * 102, 9 );


						if( app.selCurPos < 0 )
						{
							sys_key_req( 12 + t, 703, 177 + t * 102, 140, KEY_DIR_26, 1, 2 );
						}
					}
				}

			}
		}
	}

	/// <summary>
	/// Back while a character is picked cancels the pick and returns the cursor to that slot.
	/// Otherwise it refreshes image_ptn[1] from main slot 0 and leaves through kill_menu with main
	/// menu entry 6 selected.
	/// </summary>
	void menu_narabi_ret(GameLib app)
	{
		/* とりあえず一回タッチでキャンセル */
		if( app.selCurPos >= 0 )
		{
			app.selPos = app.selCurPos;
			app.selSubPos = app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ];
			app.selCurPos = -1;
		}
		else
		{
			app.image_ptn[ 1 ] = get_ply_ptn( app, app.scr_hensu[ kh_user ] );
			app.selSys = 0;
			app.genCnt = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.selMnu = 6;
			sel_ctrl_sub_init( app, 1, app.selSys, 3, 1, 1 );
			kill_menu();
		}
	}

	void jinkei_set( GameLib app, int jinkei_no )
	{
	}

	/// <summary>
	/// Resets the tab state and opens tab 0 (formation). Focus starts in the grid (selOptSta 1)
	/// unless this frame's trigger includes the select key, in which case it stays on the tab bar.
	/// </summary>
	void menu_senryaku_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selGrp = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;
		app.genCnt = 0;
		app.selMnu = KEY_DIR_4;
		menu_narabi_init( app );

		if( ( app.joyTrg & _KEY_DIR_SELECT ) == 0 )
		{
			app.selOptSta = 1;
		}

		add_menu(menu_senryaku_ctrl, menu_senryaku_draw, menu_senryaku_ret);
	}

	void menu_senryaku_ctrl(GameLib app)
	{
		int new_sel, flag;
		// equ_tmp is -1 when tab 2 is unavailable; menu_senryaku_draw makes the same test to grey
		// that tab out.
		int equ_tmp = tairetu_idx_get( app, 6 );
		flag = 0;
		if( ( app.joyCnt & 1225L ) == 0 && ( app.joyTrg & 120259084288L ) != 0 )
		{
			// Tab touch keys are registered in menu_senryaku_draw as KEY_DIR_20 + t, and
			// subtracting 20 gives the tab number. Only a tab other than selOpt counts, and it is
			// acted on immediately through flag.
			new_sel = get_sc_key_idx( app.joyTrg & 120259084288L );
			new_sel -= 20;
			if(new_sel != app.selOpt)
			{
				app.selOpt = new_sel;
				flag = 1;
				app.selOptSta = 1;
			}
		}

		if( app.selOptSta == 0 || flag != 0)
		{
			if( ( app.joyTrg & _KEY_DIR_SELECT ) != 0 || flag != 0 )
			{
				// The view switches only when the chosen tab differs from the open one (selEqu).
				// selMnu becomes KEY_DIR_4 + tab and the matching init runs, so the procs order
				// must match tabs 0..2.
				if( app.selEqu != app.selOpt )
				{
					snd_req_sub( app, 24, 1 );
					if(app.selOpt != 2 || equ_tmp != -1)
					{
						app.sub_cock_draw_cancel_flg = 0;
						new_sel = app.selOpt;
						app.selMnu = KEY_DIR_4 + app.selOpt;
						app.selEqu = new_sel;
						if( app.selOpt == 2 )
						{
							app.otomon_zukan_flg = true;
						}
						Action<GameLib>[] procs = { menu_narabi_init , menu_tactics_init, menu_zukan_init };
						procs[new_sel](app);
					}
					else
					{
						if( japan )
							dialog( app, "まだこの機能は開放されていません。" );
						else
							dialog( app, "This function has not been unlocked." );
					}
				}
			}
			else if( ( app.joyCnt & 128L ) != 0 )
			{
				snd_req_sub( app, 23, 1 );
				// Wraps around: decrementing from 0 gives -1, which becomes 2.
				app.selOpt--;
				if( app.selOpt < 0 )
				{
					app.selOpt += 3;
				}
			}
			else if( ( app.joyCnt & 64L ) != 0 )
			{
				snd_req_sub( app, 23, 1 );
				app.selOpt++;
				if( app.selOpt >= 3 )
				{
					app.selOpt = 0;
				}
			}
			else if( ( app.joyCnt & 1L ) != 0 )
			{
				// Bits 1 and 8 move focus from the tab bar into the content. Formation starts at
				// row leader_num - 1 for bit 1 or at row 0 for bit 8; the tactics view gets selSys
				// player_max or 0.
				app.selOptSta = 1;
				app.selOpt = 0;

				snd_req_sub( app, 23, 1 );

				if( app.selEqu == 0 )
				{
					app.selPos = (short) ( leader_num_get( app ) - 1 );
					sel_ctrl_sub_init( app, 2, app.selPos, app.player_max, 1, 0 );

					app.selSubPos = app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ];
					app.selPosIdxX = 0;
					app.selPosIdxY = app.selPos;
				}
				else
				{
					app.selSys = app.player_max;
					sel_ctrl_sub_init( app, 0, app.selSys, app.player_max + 1, 1, 1 );

					tactics_cur_init( app );
				}
			}
			else if( ( app.joyCnt & 8L ) != 0 )
			{
				app.selOptSta = 1;
				app.selOpt = 0;

				snd_req_sub( app, 23, 1 );

				if( app.selEqu == 0 )
				{
					app.selPos = 0;
					sel_ctrl_sub_init( app, 2, app.selPos, app.player_max, 1, 0 );

					app.selSubPos = app.scr_hensu[ kh_use + app.scr_hensu[ kh_party + app.selPos ] ];
					app.selPosIdxX = 0;
					app.selPosIdxY = 0;
				}
				else
				{
					app.selSys = 0;
					sel_ctrl_sub_init( app, 0, app.selSys, app.player_max + 1, 1, 1 );

					tactics_cur_init( app );
				}
			}
		}
		else
		{
			// With content focused, selEqu 0 goes to the formation handler and any other value to
			// the tactics handler.
			if( app.selEqu == 0 )
			{
				menu_narabi_ctrl(app);
			}
			else
			{
				menu_tactics_ctrl(app);
			}
		}
	}

	/// <summary>
	/// Draws three tab buttons at x = 92 + t * 288 (92, 380, 668). The selected tab is yellow and
	/// pulses; a locked tab 2 is grey, half brightness and gets no touch key. Content is drawn only
	/// for selEqu 0 or 1.
	/// </summary>
	void menu_senryaku_draw(GameLib app)
	{
		int t, j_h, x, y;

		int max = 2 + 1;
		int[] ansTbl = new int[ max ];

		int equ_tmp;

		equ_tmp = tairetu_idx_get( app, 6 );

		for( t = 0; t < max; t++ )
		{
			x = 76 + 16 + t * (96 + 96 + 96);
			y = 546;

			__setColor( app, 0xffffff );
			j_h = 100;
			if( t == app.selOpt )
			{
				j_h = icade_col_par_get();
				__setColor( app, 0xffff00 );
			}

			if( equ_tmp == -1 && t == 2 )
			{
				__setColor( app, 0x949494 );
				j_h /= 2;
			}
			else
			{
				sys_key_req( KEY_DIR_20 + t, x, y, 192, 82, 1, 2 );
			}
			draw_ptn_sub2( app, KEY_DIR_27, x, y, 100, 100, 0, 100, j_h, 0, 0, 0, 0, 0, 0 );

			if( japan )
				drawString_sub( app, menu_sel_ans_str_tbl[ KEY_DIR_7 ][ t ], x + 96, y + 27, 9 );
			else
				drawString_sub( app, e_menu_sel_ans_str_tbl[ KEY_DIR_7 ][ t ], x + 96, y + 27, 9 );
		}

		if( app.selEqu == 0 )
		{
			menu_narabi_draw( app );
		}
		else if( app.selEqu == 1 )
		{
			menu_tactics_draw( app );
		}
	}

	/// <summary>
	/// Back is ignored, apart from setting menu_ret_snd_cancel_flg, while efe_draw_flg is set;
	/// otherwise a set genCnt is cleared first. Without btl_jump the active tab's ret handler runs;
	/// with btl_jump the menu returns straight to battle.
	/// </summary>
	void menu_senryaku_ret(GameLib app)
	{
		int new_sel;
		if( app.efe_draw_flg == 0 )
		{
			if( app.genCnt != 0 )
			{
				app.genCnt = 0;
			}
			else if( app.btl_jump == 0 )
			{
				// delegate_idx is snapshotted so that a kill_menu inside the tab's ret handler can
				// be detected, which triggers restoring the main menu selection at entry 6.
				new_sel = delegate_idx;
				if( app.selEqu == 0 )
				{
					menu_narabi_ret( app );
				}
				else
				{
					menu_tactics_ret( app );
				}

				if( new_sel != delegate_idx )
				{
					app.image_ptn[ 1 ] = get_ply_ptn( app, app.scr_hensu[ kh_user ] );
					app.sftKeyChg2 = 0;
					app.selMnu = 6;
					sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
					app.selSys = 0;
					app.selGrp = 0;
					app.selOpt = 0;
				}
			}
			else
			{
				app.btl_jump = 0;

				app.sftKeyChg = 0;
				app.sftKeyChg2 = 6;
				// The battle command cursor gets 4 entries while scr_hensu[20] is below 100,
				// otherwise 3.
				if( app.scr_hensu[ 20 ] < 100 )
				{
					sel_ctrl_sub_init( app, 0, app.selBtlBk, 4, 1, 1 );
				}
				else
				{
					sel_ctrl_sub_init( app, 0, app.selBtlBk, 3, 1, 1 );
				}

				app.ply_stat_draw_flg = 1;

				app.sync_time = 5 * 16;
				app.ply_stat_draw_flg = 2;
				shared_data.key_spr_not_draw = 1;
				shared_data.sys_window_flg |= KEY_DIR_18;

				kill_menu();
			}
		}
		else
		{
			menu_ret_snd_cancel_flg = 1;
		}
	}

	/// <summary>
	/// Saves the current gamPha and bgm number into the bk_ fields and rebuilds the save list with
	/// save_item_make. ttlDsp becomes 1 when any of the first five entries in sav_tmp_dat has a
	/// nonzero first value.
	/// </summary>
	void menu_sys_init(GameLib app)
	{
		int i;

		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selGrp = 0;
		app.selOpt = 0;
		app.bk_gamPha = app.gamPha;
		app.bk_bgm = shared_data.bgm_no;
		app.genCnt = 0;
		app.ttlDsp = 0;
		save_item_make( app );
		for( i = 0; i < 5; i++ )
		{
			if( app.sav_tmp_dat[ i ][ 0 ] != 0 )
			{
				app.ttlDsp = 1;
				break;
			}
		}
		sel_ctrl_sub_init( app, 2, app.selSys, 8, 4, 1 );

		add_menu(menu_sys_ctrl, menu_sys_draw, menu_sys_ret);
	}
}
