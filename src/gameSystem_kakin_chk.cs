/*
 * Runs one pass of the point-shop screen's input handling. It first updates the thanks-dialog and
 * purchase-thread state and locks the joypad while either is busy. It then branches on app.selSys:
 * 0 picks an entry in the group list, 1 runs the screen of the chosen group in app.selGrp. Those
 * screens are the item shop (0), the draw screens (1), two point-purchase confirmations (2 and 3),
 * a web view (4) and a yes/no screen (5). The draw branch is a state machine keyed on app.selItm,
 * and its states hand work to each other through fields on app such as selEqu, selOpt, genCnt and
 * gatya_renzoku_flg. Both exits from the method release the joypad lock with returnLockJoy.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	// Category of each draw page: 0 weapons for holy stones, 1 jewels (spirits), 2 weapons for
	// tickets. Row 0 while scr_hensu[KEY_DIR_6] is below 88 (two pages; the holy-stone weapon
	// draw opens later), row 1 from then on (three pages).
	private short[,] gatya_category_tbl = new short[2, 3]
	{
		{ 1, 2, 2 },
		{ 0, 1, 2 },
	};
	// Rarity rows shown on one page of the draw list.
	private int gatya_item_draw_cnt = 2;
	// Camera shake: set id of the shake in progress (-1: none) and whether it runs.
	private int cam_shake_set_id = -1;
	/// <summary>
	/// True while a camera shake runs; cleared together with cam_shake_set_id and cam_shake_time
	/// when a draw effect is skipped.
	/// </summary>
	private bool cam_shake_flg;

	/// <summary>
	/// Reads app.joyTrg (keys triggered) and app.joyCnt (keys held) and moves the shop state on by
	/// at most one step per call; many branches also request a sound through snd_req_sub.
	/// </summary>
	private void kakin_chk_ctrl(GameLib app)
	{
		// h is the only local given a start value: 1 means a touch landed on the entry that was
		// already chosen, so the touch counts as confirming it, and 2 (selItm 1 only) means cancel
		// was pressed.
		int i, j, k, m, n, w, h = 0;
		// b, c, g and cnt are scratch values for row building and paging; b also flags whether a
		// draw passed its checks.
		int b, c, g, cnt;

		// リクエスト処理チェック
		checkRequestThanksDialog(app);
		// スレッド処理チェック
		checkWaitGoKakinPointThread(app);

		// 待ってもらうかチェック
		checkLockJoy(app, isWaitGoKakinPointThread() || isDrawThanksDialog());

		// ポイントチェックを描画
		app.cptDrw |= 0x4000000;

		// While outside the shop with a menu open and no title jump, the menu controller takes the
		// whole pass and the lock is released before the early return.
		if (app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0)
		{
			menu_ctrl(app);

			returnLockJoy(app);
			return;
		}

		// Group list: cancel leaves the screen, the first visit shows an explanation once, and
		// after that the group list is live.
		if (app.selSys == 0)
		{
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				// 効果音を鳴らす
				snd_req_sub(app, KEY_DIR_10, 1);

				// まずはマニュアルよりも先に
				if (app.kakin_shop_flg == 0)
				{
					// Leaving from outside the shop writes the script-variable pair 276 = 1 and
					// 277 = 0; the event-draw exit and the selGrp 5 screen write the same pair.
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
				}
				// フェーズを戻す
				else
				{
					// Inside the shop, cancel only stores 99 in kakin_shop_flg and leaves the
					// script variables untouched.
					app.kakin_shop_flg = 99;
				}

				// テレビにしない
				app.not_flip_cnt = 1;
			}
			// 説明ボタンのメニュー
			else if (app.sys_save[KEY_DIR_ASTER] == 0)
			{
				// バツボタンが押された場合
				if ((app.joyTrg & 0x4400L) != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_10, 1);

					// sys_save[KEY_DIR_ASTER] works as a one-time flag: while it is 0 only the
					// dismiss key is handled, and once it is set and saved through data_idx_save
					// the explanation is skipped on later visits.
					app.sys_save[KEY_DIR_ASTER] = 1;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);

					// 初期化
					menu_kakin_save_init(app);
				}
			}
			else
			{
				// 画面上の選択
				if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0x7C000L) != 0)
				{
					// Touches count only when no bit of the 0x4C9 mask is held in joyCnt.
					// get_sc_key_idx turns the masked trigger bits into the touched entry's index.
					j = get_sc_key_idx(app.joyTrg & 0x7C000L);

					// タッチ　その他
					if (app.selGrp != j)
					{
						// A touch on a different entry only moves the cursor and rebuilds the
						// entry through kakin_sel_ctrl_init; it does not open the entry.
						app.selGrp = (sbyte)j;

						kakin_sel_ctrl_init(app, app.selGrp);

						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					// 前回のまま
					else
						h = 1;
				}

				// Group 2 is ignored, with no sound, while kakin_dat_get returns 15000 or more;
				// for example 15000 points blocks it and 14999 lets it open.
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
				{
					// HOLY ONの場合は何もしない
					if (app.selGrp != 2 || kakin_dat_get(app) < 15000)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_10, 1);

						// オプション切り替え時間を設定
						app.sftKeyChg = 3;

						// システムを選択状態に
						app.selSys = 1;
						// Entering any group starts from selSys 1 and sub-state selItm 0, and
						// selAsk starts on choice 1.
						app.selItm = 0;

						// 選択vを設定
						app.selAsk = 1;

						// ショップ・チケット・蘇生アイテム選択
						if (app.selGrp == 0)
						{
							app.selCurSubPos = 0;
							// shop_menu_make builds the list with mode 9, the same number
							// select_shop_item later receives for this group.
							shop_menu_make(app, 9, 0);

							// ポイントショップ　基本描画設定
							changePhaseItemShop(app);
						}
						// ガチャ
						else if (app.selGrp == 1)
						{
							app.selItm = 0;

							// The draw screen starts on kakin_gatya_flg 1. selSys is zeroed again,
							// so selOpt receives 0 through it, and selUse keeps the group number.
							app.kakin_gatya_flg = 1;
							app.selSys = 0;
							app.selOpt = app.selSys;
							app.selUse = app.selGrp;

							app.selCurSubPos = 0;
							app.selBtl = 0;
							app.itemIdxSta = 0;

							//defaultはレアリティ低
							//kakin_gatya_level 0:ノーマル | 1:レア | 2:スペシャルレア
							app.kakin_gatya_level = 0;
							// The KEY_DIR_7 test runs first, so it wins: with scr_hensu[KEY_DIR_7]
							// = 175 the level is 2 whatever KEY_DIR_6 holds; otherwise KEY_DIR_6
							// >= 180 gives 1, and anything lower leaves 0.
							if (app.scr_hensu[KEY_DIR_7] >= 175)
							{
								app.kakin_gatya_level = 2;
							}
							else if (app.scr_hensu[KEY_DIR_6] >= 180)
							{
								app.kakin_gatya_level = 1;
							}

							changePhaseKakinShop(app, 1);
						}
						// ポイント購入
						else if (app.selGrp == 2 || app.selGrp == 3)
						{
							// When the group's bit is set in sys_save[109], the purchase thread
							// starts at once with phase -1. Otherwise selSys stays 1 and the group
							// 2 or 3 confirmation branch below takes over.
							int bit = getBitSysKakinPointIn(app.selGrp);
							if ((app.sys_save[109] & bit) != 0)
							{
								requestGoKakinPointThread(app, app.selGrp, -1);
							}
						}
						// 外部ページ
						else if (app.selGrp == 4)
						{
							// WebViewを表示リクエスト
							const int W = 900, H = 500;
							// Centres the 900-wide view; for example a screen_width of 960 gives x
							// = 30.
							int x = (screen_width - W) / 2;
							int y = KEY_DIR_26;
							web_view_req("http://www.priritec.jp/asct/asct.html", x, y, W, H);
						}
					}
				}
				else
				{
					// メニュー選択
					app.selGrp = (sbyte)sel_ctrl(app);
				}
			}
		}
		// 購入確認状態
		else if (app.selSys == 1)
		{
			// ポイントショップ	基本
			if (app.selGrp == 0)
			{
				// 注意文章表示中
				if (app.selItm == 0)
				{
					// バツボタンが押された場合
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
					{
						// 効果音
						snd_req_sub(app, KEY_DIR_10, 1);

						// Cancel on the notice goes back to the group list without touching the
						// shop state.
						app.selSys = 0;
					}
					// 丸ボタンが押された場合
					else if ((app.joyTrg & 0x4400L) != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_10, 1);

						// 購入情報保存
						app.selItm = 2;
						// Accepting the notice moves to the detail state (2) and records the point
						// total in keep_kakin_point. The line after stores scr_flg[0..1999] in
						// mem_flg_btl, so the flags from before any purchase are kept.
						app.selAsk = 0;

						// 購入前のポイントを取得
						app.keep_kakin_point = kakin_dat_get(app);

						// 購入状態値をバックアップ
						for (short a = 0; a < 2000; a++)
							app.mem_flg_btl[a] = app.scr_flg[a];
					}
				}

				// 購入確認表示中
				else if (app.selItm == 1)
				{
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
					{
						// Cancel is recorded as h = 2 so the touch test below is skipped on the
						// same pass.
						h = 2;
					}

					// Only the two 0xC000 touch areas count here; touching the choice already lit
					// sets h = 1, which confirms it.
					if ((app.joyCnt & 0x4C9L) == 0 && h == 0 && (app.joyTrg & 0xC000L) != 0)
					{
						i = get_sc_key_idx(app.joyTrg & 0xC000L);
						if (app.selAsk != i)
						{
							app.selAsk = (byte)i;

							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
							h = 1;
					}

					// 丸ボタンが押された場合
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
					{
						// 否定の場合
						if (h == 2)
						{
							// Cancel forces choice 1, so it runs the same point comparison as
							// choosing 1.
							app.selAsk = 1;

							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_10, 1);
						}
						else
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_10, 1);
						}

						// 否定の場合
						if (app.selAsk == 0)
						{
							// Choice 0 goes back to the detail state without checking points.
							app.selItm = 2;

							// フェーズ設定
							app.sftKeyChg = 3;
						}
						// 購入してたら
						else if (app.keep_kakin_point != kakin_dat_get(app))
						{
							// 購入完了表示に変更
							app.selItm = 5;
							// Any change in kakin_dat_get since keep_kakin_point counts as a
							// completed purchase: for example 100 stored and 150 now moves to the
							// completion state 5.
							app.selAsk = 1;

							// フェーズ設定
							app.sftKeyChg = 3;
						}
						// 購入してなかったら
						else
						{
							// ショップへ
							app.sftKeyChg = 4;
							// sftKeyChg = 4 together with selSys = 0 is how every direct return to
							// the group list in this method is written.
							app.selSys = 0;

							kakin_sel_ctrl_init(app, app.selGrp);
						}
					}
					// メニュー選択
					else if ((app.joyTrg & 0x9L) != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_9, 1);

						// (selAsk + 1) & 1 flips between the two choices 0 and 1.
						app.selAsk = (byte)((app.selAsk + 1) & 1);
					}
				}

				// 詳細表示中
				else if (app.selItm >= 2 && app.selItm <= 4)
				{
					// States 2 to 4 are run by select_shop_item; the purchase button is queued
					// only while shop_sel_flg is 0.
					select_shop_item(app, 9);

					if (app.shop_sel_flg == 0)
					{
						requestDrawButtonKakinPointShop(app);
					}
				}
			}
			// ガチャ
			else if (app.selGrp == 1)
			{
				// State 8 picks kakin_gatya_mode from two options: a touch sets it, confirm
				// returns to state 0 with the mode kept, and cancel leaves the draw group.
				if (app.selItm == 8)
				{
					if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0xC000L) != 0)
					{
						i = get_sc_key_idx(app.joyTrg & 0xC000L);
						if (app.kakin_gatya_mode != i)
						{
							app.kakin_gatya_mode = (byte)i;

							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
							h = 1;
					}

					// バツボタンが押された場合
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_10, 1);

						app.selSys = 0;
						app.sftKeyChg = 4;

						// メニューを作成
						kakin_sel_ctrl_init(app, app.selGrp);
					}

					// 丸ボタンが押された場合
					else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_10, 1);

						// 戻る
						app.selItm = 0;
						app.selAsk = 0;
					}

					//　選択
					else if ((app.joyCnt & 0x9L) != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_9, 1);

						// The held-key mask 0x9 flips the mode between 0 and 1.
						app.kakin_gatya_mode = (byte)((app.kakin_gatya_mode + 1) & 1);
					}
				}
				else if (app.selItm == 1 || app.selItm == 7)
				{
					// 10連ガチャの場合、通常ガチャのカテゴリを反映
					if (app.selItm == 7)
					{
						// State 7 folds into state 1; first, in mode 0 with kakin_gatya_flg 2,
						// selOpt takes the draw level.
						if (app.kakin_gatya_mode == 0 && app.kakin_gatya_flg == 2)
						{
							app.selOpt = app.kakin_gatya_level;
						}
						app.selItm = 1;
					}

					// The yes/no prompt runs only while genFlg is set; the choice branches below
					// clear it.
					if (app.genFlg != 0)
					{
						// 画面上の選択
						if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0x1C000L) != 0)
						{
							// Touch areas in the 0x1C000 mask map straight to selEqu, and h = 1
							// confirms that choice on the same pass.
							app.selEqu = get_sc_key_idx(app.joyTrg & 0x1C000L);

							h = 1;
						}

						// キャンセルの場合
						if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_10, 1);

							//「いいえ」
							app.genFlg = 0;
							// selEqu: 0 is no, 1 is yes, and 2 (only reachable when the third
							// choice exists) asks for the continuous draw.
							app.selEqu = 0;	//	00：いいえ  01：はい
							app.selItm = 0;	//	ガチャ/ルーレット選択
						}
						// 決定の場合
						else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_10, 1);

							app.genFlg = 0;

							// いいえ
							if (app.selEqu == 0)
							{
								// 「いいえ」
								app.selEqu = 0;	//	0 ０：いいえ １：はい
								app.selItm = 0;	//	ガチャ/ルーレット選択
							}

							// はい
							else if (app.selEqu >= 1)
							{
								// アクアチケット or イベントガチャの場合
								if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0)
								{
									// 演出表示いき
									app.selItm = 5;
									app.genCnt = 0;
									app.selEqu = 0;
									// Draws with kakin_gatya_flg 1, or any event draw, play at
									// once: gatya_play returns the rarity and writes the result
									// index into selUse through its out parameter.
									app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
								}

								//	神聖石系ガチャの場合は確認
								else
								{
									// Other draws go to the second confirmation in state 9. Choice
									// 2 is turned into gatya_renzoku_flg = 1 there, and selEqu
									// becomes 1 so the cursor starts on yes.
									app.selItm = 9;
									// 連続ガチャにする
									if (app.selEqu == 2)
									{
										app.gatya_renzoku_flg = 1;
									}
									app.selEqu = 1;
								}
							}
						}
						// 次
						else if ((app.joyCnt & 0x80L) != 0)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_9, 1);

							// The range is 0..1 with kakin_gatya_flg 1 or an event draw and 0..2
							// otherwise; for example with flg 2, stepping down from 0 wraps to 2.
							app.selEqu--;

							if (app.selEqu < 0)
							{
								// イベントガチャと神聖石系ガチャ
								if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0)
								{
									app.selEqu = 1;
								}
								// アクアチケットガチャ
								else
								{
									app.selEqu = 2;
								}
							}
						}
						// 前
						else if ((app.joyCnt & 0x40L) != 0)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_9, 1);

							// Stepping up uses the same range: with flg 1, moving up from 1 wraps
							// to 0.
							app.selEqu++;
							// イベントガチャと神聖石系ガチャ
							if (app.kakin_gatya_flg == 1 || app.gatya_event_flg != 0)
							{
								j = 1;
							}
							// アクアチケットガチャ
							else
							{
								j = 2;
							}
							if (app.selEqu > j)
							{
								app.selEqu = 0;
							}
						}
					}
				}
				else if (app.selItm == 9)
				{
					// 画面上の選択
					if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0xC000L) != 0)
					{
						app.selEqu = get_sc_key_idx(app.joyTrg & 0xC000L);

						h = 1;
					}

					// j works as an exit flag here; both cancel and "no" set it, and the reset
					// below then clears the continuous flag as well.
					j = 0;

					// キャンセルの場合
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_10, 1);

						j = 1;
					}
					// 決定の場合
					else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_10, 1);

						// はい
						if (app.selEqu == 1)
						{
							// 演出表示いき
							app.selItm = 5;
							app.genCnt = 0;
							app.selEqu = 0;
							{
								// A "yes" here runs the draw itself and moves to the effect state
								// 5 with genCnt 0.
								app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
							}
						}
						// いいえ
						else
						{
							j = 1;
						}
					}
					// 次
					else if ((app.joyCnt & 0xC0L) != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_9, 1);

						// The 0xC0 held mask flips the choice between 0 and 1.
						app.selEqu = (byte)((app.selEqu + 1) & 1);
					}
					if (j != 0)
					{
						app.gatya_renzoku_flg = 0;
						app.genFlg = 0;
						app.selEqu = 0;
						app.selItm = 0;
					}
				}
				// オーバー表示中
				else if (app.selItm == 6)
				{
					// genCnt is set to 5 when this overflow state opens, so keys are ignored for
					// the first five passes.
					if (app.genCnt > 0)
					{
						app.genCnt--;
					}
					// 決定が押された時は選択に戻る
					else if ((app.joyTrg & 0x4500L) != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_10, 1);

						app.selItm = 0;
						// Leaving the overflow state restores kakin_gatya_flg 1 and returns to
						// draw selection.
						app.kakin_gatya_flg = 1; // デフォルトは会場ガチャに戻す
						app.genFlg = 0;
						app.selEqu = 0;	//	00：いいえ  01：はい
					}
				}
				// 蘇生アイテム一覧
				else if (app.selItm == 4)
				{
					// State 4 pages through the prize lists. cnt is the page count from mnuMax,
					// and m picks the gatya_category_tbl row with the same scr_hensu[KEY_DIR_6] <
					// 88 rule as the draw list.
					cnt = app.mnuMax;
					m = 1;
					if (app.scr_hensu[KEY_DIR_6] < 88)
					{
						m = 0;
					}

					// menu_flick_chk returns 0 when no flick is running, 2 to jump to the first
					// page and 3 to jump to the last.
					n = menu_flick_chk(app, app.itemIdxSta, cnt - 1);

					// フリックなし
					if (n == 0)
					{
						// page_window_touch_ctrl returns a touched page number plus one, or 0;
						// touching the page already shown only resets the touch state.
						n = page_window_touch_ctrl(app, 480, KEY_DIR_9, KEY_DIR_14, KEY_DIR_22, cnt, app.itemIdxSta);
						if (n > 0)
						{
							if (n - 1 != app.itemIdxSta)
							{
								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_10, 1);

								menu_flick_set(app, n - 1, app.itemIdxSta, 1, 0);
							}
							else
							{
								page_window_touch_init(app);
							}
						}
					}
					// トップ
					else if (n == 2)
					{
						menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
					}
					// ラスト
					else if (n == 3)
					{
						menu_flick_set(app, cnt - 1, app.itemIdxSta, 1, 1);
					}

					if (n == 0)
					{
						// j keeps the old filter so a change can be detected after the touch
						// handling.
						j = app.selOdr;

						// 画面上の選択
						if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0x7C000L) != 0)
						{
							app.selOdr = get_sc_key_idx(app.joyTrg & 0x7C000L);
						}

						// バツボタンが押された場合
						if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_10, 1);

							// Cancel restores selAsk from selSubMnu and the draw-list page from
							// selEqu, where the page was saved when this list opened.
							app.selItm = 0;
							app.kakin_gatya_flg = 1;
							app.selAsk = app.selSubMnu;
							app.itemIdxSta = (short)app.selEqu;
						}
						else if (cnt > 1)
						{
							// 前のページ
							if ((app.joyCnt & 0x80L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
							{
								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_9, 1);

								// From the first page, "previous" flicks to the last page; from
								// any other page it starts a slide with menu_pos_spd_x = 1.
								if (app.itemIdxSta > 0)
								{
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = 1;
								}
								else
								{
									menu_flick_set(app, cnt - 1, app.itemIdxSta, 1, 1);
								}
							}
							// 次のページ
							else if ((app.joyCnt & 0x40L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
							{
								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_9, 1);

								// "Next" mirrors this: on the last page (cnt - 1) it flicks back
								// to page 0.
								if (app.itemIdxSta < cnt - 1)
								{
									app.menu_pos_add_x = 0;
									app.menu_pos_spd_x = -1;
								}
								else
								{
									menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
								}
							}
						}

						// 絞込みが変わったらリストを作り直す
						if (j != app.selOdr)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_9, 1);

							//選択カテゴリに対してノーマルガチャの場合、カテゴリを反映
							if (gatya_category_tbl[m, app.selEqu] == 0)
							{
								// The list's level index is kakin_gatya_level + 1 for the
								// holy-stone weapon draw, while the draw itself uses the level
								// with no offset. The jewel draw uses 1 and the ticket draw uses
								// 0.
								app.selOpt = app.kakin_gatya_level + 1;
							}
							//選択カテゴリに対して10連ガチャの場合
							else if (gatya_category_tbl[m, app.selEqu] == 1)
							{
								app.selOpt = 1;
							}
							//選択カテゴリにスピリットの場合
							else
							{
								app.selOpt = 0;
							}
							k = app.selOdr;

							// The list counters and row sizes are cleared before the rows are
							// refilled.
							app.have_item_list_max = 0;
							app.mnuMax = 0;

							for (j = 0; j < KEY_DIR_2; j++)
							{
								app.shop_price_list[j] = 0;
							}

							// Weapon categories read gatya_item_tbl[selOpt][filter]: row j is
							// copied from have_item_list[j * KEY_DIR_6] onward, and its entry
							// count goes into shop_price_list[j].
							if (gatya_category_tbl[m, app.selEqu] == 0 || gatya_category_tbl[m, app.selEqu] == 2)
							{
								for (j = 0; j < gatya_item_tbl[app.selOpt][k].Length; j++)
								{
									g = 0;
									for (b = 0; b < gatya_item_tbl[app.selOpt][k][j].Length; b++)
									{
										app.have_item_list[app.have_item_list_max + g] = gatya_item_tbl[app.selOpt][k][j][b];
										app.shop_price_list[j]++;
										g++;
									}
									app.have_item_list_max = (short)((j + 1) * KEY_DIR_6);
									// Only rows whose rarity entry in gatya_rare_tbl[0] is above 0
									// add to mnuMax.
									if (gatya_rare_tbl[0][app.selOpt][j] > 0)
									{
										app.mnuMax++;
									}
								}

								//リストのページを切り替える
								gatya_item_draw_cnt = 2;
								// Rows are paged two at a time, rounding up: 5 rows give (5 + 1) /
								// 2 = 3 pages, so mnuMax grows by 2.
								gatya_item_page = (j + (gatya_item_draw_cnt - 1)) / gatya_item_draw_cnt;

								app.mnuMax += (short)(gatya_item_page - 1);	//page切り替え
							}
							else
							{
								// Jewel rows come from gatya_seed_item_tbl[selOpt][c]. Each row
								// takes a fixed 7 slots, padded with -1: a row of 4 items fills
								// slots 0..3, marks 4..6 with -1, and the next row starts at 7.
								k = 0;
								for (c = 0; c < gatya_seed_item_tbl[app.selOpt].Length; c++)
								{
									g = 0;
									for (j = 0; j < gatya_seed_item_tbl[app.selOpt][c].Length; j++)
									{
										for (b = 0; b < gatya_seed_item_tbl[app.selOpt][c][j].Length; b++)
										{
											app.have_item_list[k + b] = gatya_seed_item_tbl[app.selOpt][c][j][b];
										}
										for (; b < 7; b++)
										{
											app.have_item_list[k + b] = -1;
										}
										app.have_item_list_max++;
										// k is recomputed from the running row count, so each
										// row starts right after the previous one.
										k = app.have_item_list_max * 7;
										g++;
									}
									// A rarity group c counts as a page, and stores its row count
									// in shop_price_list[c], only when gatya_rare_tbl[3] has a
									// positive entry for it.
									if (gatya_rare_tbl[3][app.selOpt][c] > 0)
									{
										app.shop_price_list[c] = g;
										app.mnuMax++;
									}
								}
							}

							// リセット
							menu_flick_init(app);
							// The flick and touch state are reset so they do not act on the
							// rebuilt list.
							page_window_touch_init(app);
						}
					}

					// menu_flick_ctrl moves itemIdxSta by ref; when it reports a stop with a
					// pending jump index, the page snaps there and the index is cleared to -1.
					n = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
					// 止まった場所をジャンプ
					if (n != 0 && app.menu_flick_jump_idx >= 0)
					{
						app.itemIdxSta = (short)app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					}
				}
				// スピリット絞り
				else if (app.selItm == 3)
				{
					// バツボタンが押された場合
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
					{
						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_10, 1);

						// The spirit filter state only handles cancel, which goes back to draw
						// selection with kakin_gatya_flg 1.
						app.selItm = 0;
						app.kakin_gatya_flg = 1;
					}
				}
				// エフェクト
				else if (app.selItm == 5)
				{
					// 演出再生中
					if (app.genCnt == 0)
					{
						// genCnt 0 means the effect is playing. A key in the 0x40500 mask skips
						// it, and when req_efe_idx is already 0 the result shows at once.
						if (req_efe_idx != 0)
						{
							// ボタンが押された場合は演出を止める
							if ((app.joyTrg & 0x40500L) != 0)
							{
								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_10, 1);

								draw_2d_req_init(app);

								// Effect names by mode, then by row, two objects per row.
								String[][][] effList = {
									new String[][] { new String[] { "ef411", "ef412" }
										  ,new String[] { "ef413", "ef417" }
										  ,new String[] { "ef414", "ef422" }
										  ,new String[] { "ef415", "ef427" }
										  ,new String[] { "ef416", "ef432" }
									}
									,new String[][] { new String[] { "ef406", "ef412" }
										  ,new String[] { "ef407", "ef417" }
										  ,new String[] { "ef408", "ef422" }
										  ,new String[] { "ef409", "ef427" }
										  ,new String[] { "ef410", "ef432" }
									}
								};
								int eff1st = 0;
								if (app.kakin_gatya_flg != 1)
								{
									// Draws with a kakin_gatya_flg other than 1 use the next row.
									// For example mode 0, flg 2, rarity 1 reads row 2, "ef414" and
									// "ef422", so gatya_rare + eff1st must stay within the five
									// rows.
									eff1st = 1;
								}
								for (j = 0; j < effList[app.kakin_gatya_mode][(app.gatya_rare + eff1st)].Length; j++)
								{
									// Unity names instantiated copies with a "(Clone)" suffix, and
									// GameObject.Find returns null when no object has that name,
									// so objects that are already gone are simply skipped.
									GameObject effect = GameObject.Find(effList[app.kakin_gatya_mode][(app.gatya_rare + eff1st)][j] + "(Clone)");
									if (effect != null)
									{
										GameObject.Destroy(effect);
									}
								}
								req_efe_idx = 0;
								req_efe_idx2 = 0;

								//エフェクト切り替わる時に揺れているとおかしくなるので止める
								cam_shake_set_id = -1;
								// The shake is stopped together with the effect; the existing note
								// says switching effects while shaking looks wrong.
								cam_shake_flg = false;
								cam_shake_time = 0;

								app.genCnt = 1;
							}
						}
						else
						{
							app.genCnt = 1;
						}

						// 選択結果の表示
						if (app.genCnt == 1)
						{
							// 通常武器
							if (app.kakin_gatya_mode == 0)
							{
								//連続練成
								if (app.gatya_renzoku_flg != 0)
								{
									// For continuous draws, scr_hensu[1700 + selUse] packs the
									// weapon: the low byte plus 100 is the weapon number and the
									// next byte is the parameter index. For example 0x0305 gives w
									// = 105 and i = 3.
									w = (app.scr_hensu[1700 + app.selUse] & 0xff) + 100;
									i = (app.scr_hensu[1700 + app.selUse] >> 8) & 0xff;

									if (japan)
									{
										app.code_put_work_str[0] = String.Format("{0}を手に入れました！攻撃値{1}",
											get_wep_name_code(app, w, get_wep_param(app, i, 1), get_wep_slot_num(app, i), 0),
											get_str_large_num(app, get_wep_atk(app, w, i, 3, 0), 1)
										);
									}
									else
									{
										app.code_put_work_str[0] = String.Format("{0} received! ATK {1}",
											get_wep_name_code(app, w, get_wep_param(app, i, 1), get_wep_slot_num(app, i), 0),
											get_str_large_num(app, get_wep_atk(app, w, i, 3, 0), 1)
										);
									}
								}
								else
								{
									// Single draws read generate_data: [0] is the weapon number,
									// [1] the value added to wep_str_tbl[weapon - 100] to give
									// attack, and [2] the slot argument.
									if (japan)
									{
										app.code_put_work_str[0] = String.Format("{0}を手に入れました！攻撃値{1}",
											get_wep_name_code(app, app.generate_data[0], app.generate_data[1], app.generate_data[2], 0),
											get_str_large_num(app, app.generate_data[1] + wep_str_tbl[app.generate_data[0] - 100], 1)
										);
									}
									else
									{
										app.code_put_work_str[0] = String.Format("{0} received! ATK {1}",
											get_wep_name_code(app, app.generate_data[0], app.generate_data[1], app.generate_data[2], 0),
											get_str_large_num(app, app.generate_data[1] + wep_str_tbl[app.generate_data[0] - 100], 1)
										);
									}
								}
							}
							else
							{
								// 10回ガチャの
								if (app.gatya_renzoku_flg != 0)
								{
									//アイテム枚数
									app.generate_data[0] = (short)app.renzoku_wep_idx_save[app.selUse];
									//種類（アイテム,枚数
									for (j = 0; j < app.generate_data[0]; j++)
									{
										// In mode 1, renzoku_wep_idx_save holds the item count for
										// that result, which is copied into generate_data[0].
										if (japan)
										{
											app.code_put_work_str[j] = item_nam_tbl[app.renzoku_item_no_save[app.selUse, j]];
										}
										else
										{
											app.code_put_work_str[j] = e_item_nam_tbl[app.renzoku_item_no_save[app.selUse, j]];
										}
										// Item results use pairs: the item number sits at
										// generate_data[2 + 2j] and the amount at [3 + 2j];
										// continuous draws copy their amounts into the odd slots.
										app.generate_data[3 + (j) * 2] = app.renzoku_item_num_save[app.selUse, j];
									}
								}
								else
								{
									//種類（アイテム,枚数
									for (j = 0; j < app.generate_data[0]; j++)
									{
										// Single item results already hold the pairs, so only the
										// names are looked up.
										if (japan)
										{
											app.code_put_work_str[j] = item_nam_tbl[app.generate_data[2 + (j) * 2]];
										}
										else
										{
											app.code_put_work_str[j] = e_item_nam_tbl[app.generate_data[2 + (j) * 2]];
										}
									}
								}
							}
						}
					}
					// 結果表示中
					else if (app.genCnt == 1)
					{
						// ボタンが押された場合
						if ((app.joyTrg & 0x4500L) != 0)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_10, 1);
							// j marks whether the next continuous result was queued; while it
							// stays 0 the draw ends.
							j = 0;
							// 連続ガチャの場合は、次の結果を表示する。もし、なかったら終わり
							if (app.gatya_renzoku_flg != 0 && app.gatya_renzoku_idx < 11)
							{
								// Continuous draws step through saved results while
								// gatya_renzoku_idx is below 11, going back to state 5 with genCnt
								// 0 for each one.
								app.selItm = 5;
								app.genFlg = 0;
								app.genCnt = 0;
								app.selEqu = 0;

								if (app.kakin_gatya_mode == 0)
								{
									//結果のレア度
									app.gatya_rare = app.renzoku_wep_rare_save[app.gatya_renzoku_idx];
									//表示する結果番号
									app.selUse = app.renzoku_wep_idx_save[app.gatya_renzoku_idx];

									// The 2D image is 5182 plus the rarity, moved up by one for
									// draws other than kakin_gatya_flg 1, which matches the eff1st
									// offset above.
									draw_2d_req_init(app);
									// ネオ
									if (app.kakin_gatya_flg == 1)
										draw_2d_req(app, 5182 + app.gatya_rare, 480 + screen_ofx, 320 + screen_ofy);
									// 元レア
									else
										draw_2d_req(app, 5182 + app.gatya_rare + 1, 480 + screen_ofx, 320 + screen_ofy);

									w = (app.scr_hensu[1700 + app.selUse] & 0xff) + 100;
									i = (app.scr_hensu[1700 + app.selUse] >> 8) & 0xff;

									if (japan)
									{
										app.code_put_work_str[0] = String.Format("{0}を手に入れました！攻撃値{1}",
											get_wep_name_code(app, w, get_wep_param(app, i, 1), get_wep_slot_num(app, i), 0),
											get_str_large_num(app, get_wep_atk(app, w, i, 3, 0), 1)
										);
									}
									else
									{
										app.code_put_work_str[0] = String.Format("{0} received! ATK {1}",
											get_wep_name_code(app, w, get_wep_param(app, i, 1), get_wep_slot_num(app, i), 0),
											get_str_large_num(app, get_wep_atk(app, w, i, 3, 0), 1)
										);
									}
								}
								else
								{
									//結果のレア度
									app.gatya_rare = app.renzoku_wep_rare_save[app.gatya_renzoku_idx];
									//表示する結果番号
									app.selUse = app.gatya_renzoku_idx;

									// Item results use base image 5187 with the same rarity
									// offset, and selUse is the running index itself.
									draw_2d_req_init(app);
									// ネオ
									if (app.kakin_gatya_flg == 1)
										draw_2d_req(app, 5187 + app.gatya_rare, 480 + screen_ofx, 320 + screen_ofy);
									// 元レア
									else
										draw_2d_req(app, 5187 + app.gatya_rare + 1, 480 + screen_ofx, 320 + screen_ofy);
								}
								j = 1;
								app.gatya_renzoku_idx++;
							}
							if (j == 0)
							{
								// イベントガチャの場合は終了
								if (app.gatya_event_flg != 0)
								{
									//フェーズ切り替え
									app.selSys = 0;
									// When an event draw finishes, the whole shop is left: all
									// shop flags are cleared and the script-variable pair is
									// written.
									app.kakin_gatya_flg = 0;
									app.kakin_shop_flg = 0;
									app.gatya_event_flg = 0;// デフォルトはイベントガチャ解除
									app.genFlg = 0;

									// まずはマニュアルよりも先に
									app.scr_hensu[276] = 1;
									// The next line clears the 0x4000000 bit that the top of this
									// method sets on each pass.
									app.scr_hensu[277] = 0;

									// オプション反映
									app.cptDrw &= ~0x4000000;

									// テレビにしない
									app.not_flip_cnt = 1;
								}
								else
								{
									// もう一回でオーバーなら選択表示、余裕があったらそのまま
									if (app.kakin_gatya_mode == 0)
									{
										// After a weapon draw, a full inventory opens the overflow
										// state 6; otherwise genCnt 2 opens the "again?" prompt
										// with the cursor on yes.
										if (get_have_wep_num(app) >= get_now_wep_have_max(app))
										{
											// オーバー
											app.selItm = 6;
											app.genFlg = 1;
											app.genCnt = 5;
											app.sftKeyChg = 3;
										}
										else
										{
											app.genCnt = 2;// 連続ガチャにする
											app.selPos = 1;
										}
									}
									else
									{
										// get_have_seed_max(app, flg - 1, 1) returns nonzero when
										// one more jewel draw might not fit; the same overflow
										// handling follows.
										j = get_have_seed_max(app, app.kakin_gatya_flg - 1, 1);
										if (j != 0)
										{
											// オーバー
											app.selItm = 6;
											app.genFlg = 1;
											app.genCnt = 5;
											app.sftKeyChg = 3;
										}
										else
										{
											app.genCnt = 2;// 連続ガチャにする
											app.selPos = 1;
										}
									}

									// twitter処理
									if (app.gatya_renzoku_flg == 0)
									{
										// The share request covers single draws only, at rarity 2
										// or higher: rarity 2 sends 1 and rarity 3 sends 2.
										if (app.gatya_rare >= 2)
										{
											twitter_req(app, 1 + app.gatya_rare - 2);
										}
									}
								}
							}
						}
					}
					// もう一回するかの確認
					else
					{
						//決定が押された
						if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0xC000L) != 0)
						{
							// genCnt 2 is the "again?" prompt; a touch sets selPos and confirms at
							// the same time.
							app.selPos = (short)get_sc_key_idx(app.joyTrg & 0xC000L);

							h = 1;
						}
						// 次
						if ((app.joyTrg & 0x500L) != 0 || h != 0)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_10, 1);

							// はい
							if ((app.joyTrg & _KEY_DIR_SOFT1) == 0 && app.selPos == 1)
							{
								// 10連継続状態
								if (app.gatya_renzoku_flg != 0)
								{
									// 通常武器の
									if (app.kakin_gatya_mode == 0)
									{
										// チケットを持っていない
										if (app.kakin_gatya_flg == 1 && get_have_item_num(app, 0x17b, 0) - gatya_10_price_tbl[0] < 0)
										{
											// Held count of item 0x17b minus gatya_10_price_tbl[0]
											// below zero blocks a repeat of the ten-draw;
											// dialogFlg 4 with dialog() shows the message.
											app.dialogFlg = 4;
											if (japan)
											{
												dialog(app, "アクアチケットが足りません！");
											}
											else
											{
												dialog(app, "Insufficient tickets!");
											}
											app.not_flip_cnt = 1;
										}
										// 持てるか？
										else if (get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
										{
											// A repeat ten-draw needs room for 11 weapons: with 90
											// held and a limit of 100 it is refused.
											app.dialogFlg = 4;
											if (japan)
											{
												dialog(app, "武器が持ちきれません！");
											}
											else
											{
												dialog(app, "Cannot carry anymore weapons!");
											}
											app.not_flip_cnt = 1;
										}
										else if (app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_10_price_tbl[1])
										{
											app.dialogFlg = 4;

											if (japan)
											{
												app.diaSubStr = String.Format("【武器練成】{0}回で神聖石{1}個必要です。",
													get_str_large_num(app, 11, 1),
													get_str_large_num(app, gatya_10_price_tbl[1], 1)
												);
												dialog(app, "神聖石が足りません！");
											}
											else
											{
												app.diaSubStr = String.Format("{1} Holy Stones are required to play {0} times.",
													get_str_large_num(app, 11, 1),
													get_str_large_num(app, gatya_10_price_tbl[1], 1)
												);
												dialog(app, "Insufficient Holy Stones!");
											}
											app.not_flip_cnt = 1;
										}
										else
										{
											app.selItm = 5;
											app.genFlg = 0;
											app.genCnt = 0;
											app.selEqu = 0;
											{
												app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
											}
										}
									}
									// スピリットの
									else
									{
										// For jewel repeats the seed check covers 11 draws; the
										// returned j also names the item used in the message.
										j = get_have_seed_max(app, app.kakin_gatya_flg - 1, 11);
										if (j != 0)
										{
											app.dialogFlg = 4;

											if (japan)
											{
												app.diaSubStr = "可能性があります！";

												// j & 0xffff indexes the item name tables, and (j >>
												// KEY_DIR_2) & 0xffff above 1 picks the wording with
												// "等" or ", etc." for more than one item.
												if ((j >> KEY_DIR_2 & 0xffff) > 1)
												{
													dialog(app, item_nam_tbl[j & 0xffff] + "等が持ちきれなくなる");
												}
												else
												{
													dialog(app, item_nam_tbl[j & 0xffff] + "が持ちきれなくなる");
												}
											}
											else
											{
												app.diaSubStr = " is possible!";

												if ((j >> KEY_DIR_2 & 0xffff) > 1)
												{
													dialog(app, e_item_nam_tbl[j & 0xffff] + ", etc. cannot be carried!");
												}
												else
												{
													dialog(app, e_item_nam_tbl[j & 0xffff] + " cannot be carried!");
												}
											}
											app.not_flip_cnt = 1;
										}
										// 神聖石もっていない
										else if (app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_10_price_tbl[2])
										{
											app.dialogFlg = 4;

											if (japan)
											{
												app.diaSubStr = String.Format("【ジュエル練成】{0}回で神聖石{1}個必要です。",
													get_str_large_num(app, 11, 1),
													get_str_large_num(app, gatya_10_price_tbl[2], 1)
												);
												dialog(app, "神聖石が足りません！");
											}
											else
											{
												app.diaSubStr = String.Format("{1} Holy Stones are required to play {0} times.",
													get_str_large_num(app, 11, 1),
													get_str_large_num(app, gatya_10_price_tbl[2], 1)
												);
												dialog(app, "Insufficient Holy Stones!");
											}
											app.not_flip_cnt = 1;
										}
										else
										{
											// 演出表示いき
											app.selItm = 5;
											app.genFlg = 0;
											app.genCnt = 0;
											app.selEqu = 0;
											{
												app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
											}
										}
									}
								}
								//会場ガチャのアクアコイン
								else if (app.kakin_gatya_mode == 0)
								{
									// A single ticket draw needs at least one item 0x17b, while a
									// single holy-stone weapon draw is priced from
									// gatya_price_tbl[selOpt].
									if (app.kakin_gatya_flg == 1 && get_have_item_num(app, 0x17b, 0) <= 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											dialog(app, "アクアチケットが足りません！");
										}
										else
										{
											dialog(app, "Insufficient Tickets!");
										}
										app.not_flip_cnt = 1;
									}
									else if (app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_price_tbl[app.selOpt])
									{
										app.dialogFlg = 4;

										if (japan)
										{
											app.diaSubStr = String.Format("【武器練成】１回で神聖石{0}個必要です。",
												get_str_large_num(app, gatya_price_tbl[app.selOpt], 1)
											);
											dialog(app, "神聖石が足りません！");
										}
										else
										{
											app.diaSubStr = String.Format("{0} Holy Stones are required to play each time.",
												get_str_large_num(app, gatya_price_tbl[app.selOpt], 1)
											);
											dialog(app, "Insufficient Holy Stones!");
										}

										app.not_flip_cnt = 1;
									}
									else
									{
										// 演出表示いき
										app.selItm = 5;
										app.genFlg = 0;
										app.genCnt = 0;
										app.selEqu = 0;
										{
											app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
										}
									}
								}
								// ジュエルの場合
								else if (app.kakin_gatya_flg == 2 && kakin_dat_get(app) < gatya_price_tbl[3])
								{
									// A single jewel repeat is priced from gatya_price_tbl[3].
									app.dialogFlg = 4;

									if (japan)
									{
										app.diaSubStr = String.Format("【ジュエル練成】１回で神聖石{0}個必要です。",
											get_str_large_num(app, gatya_price_tbl[3], 1)
										);
										dialog(app, "神聖石が足りません！");
									}
									else
									{
										app.diaSubStr = String.Format("{0} Holy Stones are required to play each time.",
											get_str_large_num(app, gatya_price_tbl[3], 1)
										);
										dialog(app, "Insufficient Holy Stones!");
									}
									app.not_flip_cnt = 1;
								}
								else
								{
									// 演出表示いき
									app.selItm = 5;
									app.genFlg = 0;
									app.genCnt = 0;
									app.selEqu = 0;
									{
										app.gatya_rare = gatya_play(app, app.kakin_gatya_flg, out app.selUse, false);
									}
								}
							}
							// いいえ
							else
							{
								// オプション切り替え時間を設定
								app.sftKeyChg = 3;
								// "No" or cancel clears the continuous flag and the prompt, then
								// goes back to draw selection.
								app.gatya_renzoku_flg = 0;	//	00：通常  01：連続
								app.genFlg = 0;
								app.selEqu = 0;	//	00：いいえ  01
								app.selItm = 0;
							}
						}
						// 選択
						else if ((app.joyCnt & 0xC0L) != 0)
						{
							// 効果音を鳴らす
							snd_req_sub(app, KEY_DIR_9, 1);

							// The 0xC0 held mask flips selPos between 0 and 1.
							app.selPos = (short)((app.selPos + 1) & 1);
						}
					}
				}
				// ガチャ選択
				else
				{
					// Draw selection: three pages (category row 1) once scr_hensu[KEY_DIR_6]
					// reaches 88, otherwise two.
					cnt = 3;
					m = 1;
					if (app.scr_hensu[KEY_DIR_6] < 88)
					{
						cnt = 2;
						m = 0;
					}

					// During event draws the page is fixed: no flick is read, so n stays 0.
					if (app.gatya_event_flg == 0)
					{
						n = menu_flick_chk(app, app.itemIdxSta, cnt - 1);

						// トップ
						if (n == 2)
						{
							menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
						}
						// ラスト
						else if (n == 3)
						{
							menu_flick_set(app, cnt - 1, app.itemIdxSta, 1, 1);
						}
					}
					else
					{
						n = 0;
					}

					if (n == 0)
					{
						j = app.selCurSubPos;

						// 画面上の選択
						if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0x7C000L) != 0)
						{
							// Touch areas 0, 1 and 4 become selCurSubPos directly. Areas 2 and 3
							// both select entry 3 and store selBtl = b - 2, so area 2 picks the
							// filter and area 3 picks the revival list.
							b = get_sc_key_idx(app.joyTrg & 0x7C000L);

							// スピリット絞り込みと蘇生アイテム
							if (b < 2 || b == 4)
							{
								app.selCurSubPos = (short)b;
							}
							else
							{
								app.selCurSubPos = 3;
								app.selBtl = (short)(b - 2);
							}

							// 前回のままの場合
							h = 1;
						}

						// ボタンが押された場合
						if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
						{
							// Cancel does nothing during event draws; otherwise it leaves the draw
							// group with kakin_gatya_flg 0.
							if (app.gatya_event_flg == 0)
							{
								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_10, 1);

								app.selSys = 0;
								app.kakin_gatya_flg = 0;

								// メニューを作成
								app.sftKeyChg = 4;
								kakin_sel_ctrl_init(app, app.selGrp);
							}
						}
						// 決定
						else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
						{
							// もう一度確認では効果音を鳴らすとポコポコ鳴るのでここでは鳴らさない
							if (app.selCurSubPos != 2)
							{
								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_10, 1);
							}

							// b starts at 0 and becomes 1 only when the chosen draw passes every
							// check.
							b = 0;
							// 通常ガチャ
							if (app.selCurSubPos == 0)
							{
								// 普通武器
								if (gatya_category_tbl[m, app.itemIdxSta] == 0)
								{
									// 持てるか？
									if (app.gatya_event_flg == 0 && get_have_wep_num(app) >= get_now_wep_have_max(app))
									{
										// The holy-stone weapon draw skips both the capacity and
										// the price check during events, and on success it uses
										// kakin_gatya_flg 2.
										app.dialogFlg = 4;
										if (japan)
										{
											dialog(app, "武器が持ちきれません！");
										}
										else
										{
											dialog(app, "Cannot carry anymore weapons!");
										}
									}
									else if (app.gatya_event_flg == 0 && kakin_dat_get(app) < gatya_price_tbl[0])
									{
										app.dialogFlg = 4;

										if (japan)
										{
											app.diaSubStr = String.Format("【武器練成】１回で神聖石{0}個必要です。",
												get_str_large_num(app, gatya_price_tbl[0], 1)
											);
											dialog(app, "神聖石が足りません！");
										}
										else
										{
											app.diaSubStr = String.Format("{0} Holy Stones are required to play each time.",
												get_str_large_num(app, gatya_price_tbl[0], 1)
											);
											dialog(app, "Insufficient Holy Stones!");
										}
									}
									else
									{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;

										// 選択したガチャの情報を的用する
										b = 1;
									}
								}

								//コレクター
								else if (gatya_category_tbl[m, app.itemIdxSta] == 1)
								{
									// The jewel draw checks room with get_have_seed_max(app, 1, 1)
									// and price with gatya_price_tbl[3]; events skip both checks.
									j = get_have_seed_max(app, 1, 1);
									if (app.gatya_event_flg == 0 && j != 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = "可能性があります！";
											if ((j >> KEY_DIR_2 & 0xffff) > 1)
											{
												dialog(app, item_nam_tbl[j & 0xffff] + "等が持ちきれなくなる");
											}
											else
											{
												dialog(app, item_nam_tbl[j & 0xffff] + "が持ちきれなくなる");
											}
										}
										else
										{
											app.diaSubStr = " is possible!";
											if ((j >> KEY_DIR_2 & 0xffff) > 1)
											{
												dialog(app, e_item_nam_tbl[j & 0xffff] + ", etc. cannot be carried!");
											}
											else
											{
												dialog(app, e_item_nam_tbl[j & 0xffff] + " cannot be carried!");
											}
										}
									}
									else if (app.gatya_event_flg == 0 && kakin_dat_get(app) < gatya_price_tbl[3])
									{
										app.dialogFlg = 4;

										if (japan)
										{
											app.diaSubStr = String.Format("【ジュエル練成】１回で神聖石{0}個必要です。",
												get_str_large_num(app, gatya_price_tbl[3], 1)
											);
											dialog(app, "神聖石が足りません！");
										}
										else
										{
											app.diaSubStr = String.Format("{0} Holy Stones are required to play each time.",
												get_str_large_num(app, gatya_price_tbl[3], 1)
											);
											dialog(app, "Insufficient Holy Stones!");
										}
									}
									else
									{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;

										// 選択したガチャの情報を的用する
										b = 1;
									}
								}

								// 持てるか？
								else if (get_have_wep_num(app) >= get_now_wep_have_max(app))
								{
									// The ticket weapon draw keeps both its checks even during
									// events, and on success it uses kakin_gatya_flg 1.
									app.dialogFlg = 4;
									if (japan)
									{
										dialog(app, "武器が持ちきれません！");
									}
									else
									{
										dialog(app, "Cannot carry anymore weapons!");
									}
								}
								else if (get_have_item_num(app, 0x17b, 0) <= 0)
								{
									app.dialogFlg = 4;
									if (japan)
									{
										dialog(app, "アクアチケットが足りません！");
									}
									else
									{
										dialog(app, "Insufficient Tickets!");
									}
								}
								// OK
								else
								{
									app.kakin_gatya_flg = 1;
									app.genFlg = 1;
									app.selEqu = 1;

									// 選択したガチャの情報を的用する
									b = 1;
								}

								if (b != 0)
								{
									//選択カテゴリをショップ絞込に反映
									app.selOpt = 0;
									// On success the draw goes to the yes/no state 1 with the
									// continuous flag off and mode 0, before the category
									// adjustments below.
									app.selOdr = 0;
									app.selItm = 1;
									app.gatya_renzoku_flg = 0;

									app.kakin_gatya_mode = 0; //ガチャ選択

									// 神聖石ガチャの場合は確認へ
									if (app.kakin_gatya_flg == 2)
									{
										// Holy-stone draws go straight to the second confirmation,
										// state 9, and genFlg 0 keeps the state 1 prompt from
										// running.
										app.selItm = 9;
										app.genFlg = 0;
									}
									//選択カテゴリに対してノーマルガチャの場合、カテゴリを反映
									if (gatya_category_tbl[m, app.itemIdxSta] == 0)
									{
										// The holy-stone weapon draw uses the level from entry
										// into the group as selOpt; the jewel category switches to
										// mode 1.
										app.selOpt = app.kakin_gatya_level;
									}
									//選択カテゴリに対して10連ガチャの場合
									else if (gatya_category_tbl[m, app.itemIdxSta] == 1)
									{
										app.kakin_gatya_mode = 1; //10連ガチャ選択
									}
								}
							}
							// １０回ガチャ
							else if (app.selCurSubPos == 1)
							{
								// 通常ガチャ
								if (gatya_category_tbl[m, app.itemIdxSta] == 0)
								{
									// 持てるか？
									// + 11
									if (get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
									{
										// Ten-draws need room for 11 results. In this category,
										// failures also set genFlg and not_flip_cnt, which the
										// other categories here do not.
										app.dialogFlg = 4;
										if (japan)
										{
											dialog(app, "武器が持ちきれません！");
										}
										else
										{
											dialog(app, "Cannot carry anymore weapons!");
										}
										app.not_flip_cnt = 1;
										app.genFlg = 1;
									}
									else if (kakin_dat_get(app) < gatya_10_price_tbl[1])
									{
										app.dialogFlg = 4;

										if (japan)
										{
											app.diaSubStr = String.Format("【武器練成】{0}回で神聖石{1}個必要です。",
												get_str_large_num(app, 11, 1),
												get_str_large_num(app, gatya_10_price_tbl[1], 1)
											);
											dialog(app, "神聖石が足りません！");
										}
										else
										{
											app.diaSubStr = String.Format("{1} Holy Stones are required to play {0} times.",
												get_str_large_num(app, 11, 1),
												get_str_large_num(app, gatya_10_price_tbl[1], 1)
											);
											dialog(app, "Insufficient Holy Stones!");
										}
										app.not_flip_cnt = 1;
										app.genFlg = 1;
									}
									else
									{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;

										// 選択したガチャの情報を的用する
										b = 1;
									}
								}
								else if (gatya_category_tbl[m, app.itemIdxSta] == 1)
								{
									//チェック。loop個分
									j = get_have_seed_max(app, 1, 11);
									// Room for 11 jewel draws is checked before the
									// gatya_10_price_tbl[2] price.
									if (j != 0)
									{
										app.dialogFlg = 4;
										if (japan)
										{
											app.diaSubStr = "可能性があります！";
											if ((j >> KEY_DIR_2 & 0xffff) > 1)
											{
												dialog(app, item_nam_tbl[j & 0xffff] + "等が持ちきれなくなる");
											}
											else
											{
												dialog(app, item_nam_tbl[j & 0xffff] + "が持ちきれなくなる");
											}
										}
										else
										{
											app.diaSubStr = " is possible!";
											if ((j >> KEY_DIR_2 & 0xffff) > 1)
											{
												dialog(app, e_item_nam_tbl[j & 0xffff] + ", etc. cannot be carried!");
											}
											else
											{
												dialog(app, e_item_nam_tbl[j & 0xffff] + " cannot be carried!");
											}
										}
									}
									else if (kakin_dat_get(app) < gatya_10_price_tbl[2])
									{
										app.dialogFlg = 4;

										if (japan)
										{
											app.diaSubStr = String.Format("【ジュエル練成】{0}回で神聖石{1}個必要です。",
												get_str_large_num(app, 11, 1),
												get_str_large_num(app, gatya_10_price_tbl[2], 1)
											);
											dialog(app, "神聖石が足りません！");
										}
										else
										{
											app.diaSubStr = String.Format("{1} Holy Stones are required to play {0} times.",
												get_str_large_num(app, 11, 1),
												get_str_large_num(app, gatya_10_price_tbl[2], 1)
											);
											dialog(app, "Insufficient Holy Stones!");
										}
									}
									else
									{
										app.kakin_gatya_flg = 2;
										app.genFlg = 1;
										app.selEqu = 1;

										// 選択したガチャの情報を的用する
										b = 1;
									}
								}

								// 持てるか？
								else if (get_have_wep_num(app) + 11 > get_now_wep_have_max(app))
								{
									app.dialogFlg = 4;
									if (japan)
									{
										dialog(app, "武器が持ちきれません！");
									}
									else
									{
										dialog(app, "Cannot carry anymore weapons!");
									}
								}
								//１０回分持っていない
								else if (get_have_item_num(app, 0x17b, 0) - gatya_10_price_tbl[0] < 0)
								{
									// The ticket ten-draw needs a held count of item 0x17b of at
									// least gatya_10_price_tbl[0].
									app.dialogFlg = 4;
									if (japan)
									{
										dialog(app, "アクアチケットが足りません！");
									}
									else
									{
										dialog(app, "Insufficient Tickets!");
									}
								}
								// OK
								else
								{
									app.kakin_gatya_flg = 1;
									app.genFlg = 1;
									app.selEqu = 1;

									// 選択したガチャの情報を的用する
									b = 1;
								}

								if (b != 0)
								{
									//選択カテゴリをショップ絞込に反映
									app.selOpt = 0;
									app.selOdr = 0;
									app.selItm = 1;
									// Same setup as the single draw, except that gatya_renzoku_flg
									// is set to 1.
									app.gatya_renzoku_flg = 1;

									app.kakin_gatya_mode = 0; //ガチャ選択

									// 神聖石ガチャの場合は確認へ
									if (app.kakin_gatya_flg == 2)
									{
										app.selItm = 9;
										app.genFlg = 0;
									}
									//選択カテゴリに対してノーマルガチャの場合、カテゴリを反映
									if (gatya_category_tbl[m, app.itemIdxSta] == 0)
									{
										app.selOpt = app.kakin_gatya_level;
									}
									//選択カテゴリに対して10連ガチャの場合
									else if (gatya_category_tbl[m, app.itemIdxSta] == 1)
									{
										app.kakin_gatya_mode = 1; //10連ガチャ選択
									}
								}
							}
							// コレクション
							else if (app.selCurSubPos == 2)
							{
								// Entry 2 only ORs bit 0x100000000000 into joyTrg, so code that
								// reads joyTrg after this sees that trigger.
								app.joyTrg |= 0x100000000000L;
							}
							// スピリット絞り
							else if (app.selBtl == 0)
							{
								// Entry 3 opens the spirit filter when selBtl is 0 and the revival
								// list otherwise.
								app.selItm = 3;
							}
							// 蘇生アイテム
							else
							{
								app.selItm = 4;
								// selEqu keeps the current draw page so the list knows its
								// category and cancel can restore the page.
								app.selAsk = 0;

								//絞込み:カテゴリ、レベル
								app.selOpt = 0;
								//絞込み:ステージ、キャラ名
								app.selOdr = 0;
								//絞込みリスト用に移行
								app.selEqu = app.itemIdxSta;

								// リセット
								menu_flick_init(app);
								page_window_touch_init(app);
								app.itemIdx = 0;
								app.itemIdxSta = 0;

								app.have_item_list_max = 0;
								// mnuMax starts at 1; weapon categories replace it below, and the
								// jewel path leaves it at 1.
								app.mnuMax = 1;
								//選択カテゴリに対してノーマルガチャの場合、カテゴリを反映
								if (gatya_category_tbl[m, app.selEqu] == 0)
								{
									app.selOpt = app.kakin_gatya_level + 1;
								}
								//選択カテゴリに対して10連ガチャの場合
								else if (gatya_category_tbl[m, app.selEqu] == 1)
								{
									app.selOpt = 1;
								}
								//選択カテゴリにスピリットの場合
								else
								{
									app.selOpt = 0;
								}
								k = app.selOdr;

								// KEY_DIR_2 row counts are cleared before filling, the same as in
								// the rebuild inside state 4.
								for (j = 0; j < KEY_DIR_2; j++)
								{
									app.shop_price_list[j] = 0;
								}

								// The rows are laid out as in the state 4 rebuild, except that the
								// weapon path sets mnuMax to a fixed 3 plus extra pages and does
								// not count rarity rows.
								if (gatya_category_tbl[m, app.selEqu] != 1)
								{
									for (j = 0; j < gatya_item_tbl[app.selOpt][app.selOdr].Length; j++)
									{
										g = 0;
										for (b = 0; b < gatya_item_tbl[app.selOpt][app.selOdr][j].Length; b++)
										{
											app.have_item_list[app.have_item_list_max + g] = gatya_item_tbl[app.selOpt][app.selOdr][j][b];
											app.shop_price_list[j]++;
											g++;
										}
										app.have_item_list_max = (short)((j + 1) * KEY_DIR_6);
									}
									app.mnuMax = 3;

									//リストのページを切り替える
									gatya_item_draw_cnt = 2;
									gatya_item_page = (j + (gatya_item_draw_cnt - 1)) / gatya_item_draw_cnt;

									app.mnuMax += (short)((gatya_item_page) - 1);	//page切り替え
								}
								else
								{
									for (c = 0; c < gatya_seed_item_tbl[app.selOpt].Length; c++)
									{
										g = 0;
										for (j = 0; j < gatya_seed_item_tbl[app.selOpt][c].Length; j++)
										{
											for (b = 0; b < gatya_seed_item_tbl[app.selOpt][c][j].Length; b++)
											{
												app.have_item_list[k + b] = gatya_seed_item_tbl[app.selOpt][c][j][b];
											}
											for (; b < 7; b++)
											{
												app.have_item_list[k + b] = -1;
											}
											app.have_item_list_max++;
											k = app.have_item_list_max * 7;
											g++;
										}
										if (gatya_rare_tbl[3][app.selOpt][c] > 0)
										{
											app.shop_price_list[c] = g;
										}
									}
								}
							}
						}
						// 前のページ
						else if ((app.joyCnt & 0x80L) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
						{
							j = 0;
							// Paging is ignored during event draws. Holding the 0x80 key on entry
							// 3 flips selBtl instead of turning the page.
							if (app.gatya_event_flg == 0)
							{
								// 押してる　
								if ((app.joyCnt & 0x80L) != 0 && app.selCurSubPos == 3)
								{
									app.selBtl = (short)((app.selBtl + 1) & 1);

									j = 1;
								}
								else
								{
									// Turning the page moves the cursor back to entry 0; on page
									// 0, "previous" flicks to cnt - 1.
									app.selCurSubPos = 0;

									if (app.itemIdxSta > 0)
									{
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = 1;
									}
									else
									{
										menu_flick_set(app, cnt - 1, app.itemIdxSta, 1, 1);
									}

									j = 1;
								}
							}

							if (j != 0)
							{
								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_9, 1);
							}
						}
						// 次のページ
						else if ((app.joyCnt & 0x40L) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
						{
							j = 0;
							if (app.gatya_event_flg == 0)
							{
								// 押してる　
								if ((app.joyCnt & 0x40L) != 0 && app.selCurSubPos == 3)
								{
									app.selBtl = (short)((app.selBtl + 1) & 1);

									j = 1;
								}
								else
								{
									app.selCurSubPos = 0;

									// On the last page, "next" flicks to page 0; for example with
									// cnt 3 and page 2 it goes back to 0.
									if (app.itemIdxSta < cnt - 1)
									{
										app.menu_pos_add_x = 0;
										app.menu_pos_spd_x = -1;
									}
									else
									{
										menu_flick_set(app, 0, app.itemIdxSta, 1, 1);
									}

									j = 1;
								}
							}

							if (j != 0)
							{
								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_9, 1);
							}
						}
						else
						{
							// ↑
							if ((app.joyCnt & 0x1L) != 0)
							{
								// Up and down wrap over entries 0..3, and during events 1 and 2
								// are skipped: from 0, down lands on 3, and from 3, up lands on 0.
								app.selCurSubPos--;
								if (app.gatya_event_flg != 0 && app.selCurSubPos == 2)
								{
									app.selCurSubPos--;
								}
								if (app.gatya_event_flg != 0 && app.selCurSubPos == 1)
								{
									app.selCurSubPos--;
								}
								if (app.selCurSubPos < 0)
								{
									app.selCurSubPos = 3;
								}
							}
							// ↓
							else if ((app.joyCnt & 0x8L) != 0)
							{
								app.selCurSubPos++;
								if (app.gatya_event_flg != 0 && app.selCurSubPos == 1)
								{
									app.selCurSubPos++;
								}
								if (app.gatya_event_flg != 0 && app.selCurSubPos == 2)
								{
									app.selCurSubPos++;
								}
								if (app.selCurSubPos >= 4)
								{
									app.selCurSubPos = 0;
								}
							}

							// j is the entry from before this pass. Moving onto entry 3 from
							// anything other than 2 resets selBtl to 0.
							if (j != app.selCurSubPos)
							{
								// 蘇生アイテムボタン選択時は蘇生剤種類を０にしておく
								if (j != 2 && app.selCurSubPos == 3)
								{
									app.selBtl = 0;
								}

								// 効果音を鳴らす
								snd_req_sub(app, KEY_DIR_9, 1);
							}
						}
					}

					n = menu_flick_ctrl(app, ref app.itemIdxSta, 1);
					// 止まった場所をジャンプ
					if (n != 0 && app.menu_flick_jump_idx >= 0)
					{
						app.itemIdxSta = (short)app.menu_flick_jump_idx;
						app.menu_flick_jump_idx = -1;
					}

					// The purchase button and point value are queued only outside event draws.
					if (app.gatya_event_flg == 0)
					{
						// 購入ボタンと値を描画
						requestDrawButtonKakinPointShop(app);
					}
				}
			}

			// ぱわーあっぷ
			else if (app.selGrp == 2)
			{
				// 画面上の選択
				if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0xC000L) != 0)
				{
					// In both purchase confirmations choice 0 is yes, and touching the lit choice
					// confirms it.
					i = get_sc_key_idx(app.joyTrg & 0xC000L);
					if (app.selAsk != i)
					{
						app.selAsk = (byte)i;

						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
						h = 1;
				}

				// バツボタンが押された場合
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_10, 1);

					// Cancel and "no" leave through returnPhasePointShop; "yes" starts the
					// purchase thread with memoPhaseKakinShop as its phase.
					returnPhasePointShop(app);
				}

				// 丸ボタンが押された場合
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_10, 1);

					// はい
					if (app.selAsk == 0)
					{
						// 購入リクエスト処理
						requestGoKakinPointThread(app, app.selGrp, memoPhaseKakinShop);
					}

					// いいえ
					else
					{
						returnPhasePointShop(app);
					}
				}
				// 選択
				else if ((app.joyTrg & 0x9L) != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_9, 1);

					app.selAsk = (byte)((app.selAsk + 1) & 1);
				}
			}

			// ぱわーあっぷ2nd
			else if (app.selGrp == 3)
			{
				// 画面上の選択
				if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0xC000L) != 0)
				{
					// The second purchase confirmation works the same way but returns directly to
					// the group list and starts the thread with -1.
					i = get_sc_key_idx(app.joyTrg & 0xC000L);
					if (app.selAsk != i)
					{
						app.selAsk = (byte)i;

						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
						h = 1;
				}

				// バツボタンが押された場合
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_10, 1);

					app.selSys = 0;
					app.sftKeyChg = 4;
				}

				// 丸ボタンが押された場合
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_10, 1);

					// はい
					if (app.selAsk == 0)
					{
						// 購入リクエスト処理
						requestGoKakinPointThread(app, app.selGrp, -1);
					}

					// いいえ
					else
					{
						app.selSys = 0;

						app.sftKeyChg = 4;
					}
				}
				// 選択
				else if ((app.joyTrg & 0x9L) != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_9, 1);

					app.selAsk = (byte)((app.selAsk + 1) & 1);
				}
			}

			// 外部ページ
			else if (app.selGrp == 4)
			{
				// WebViewを表示
				int input = web_view_ctrl(app);
				// The web view branch waits until web_view_ctrl returns a nonzero input, then
				// returns to the group list.
				if (input != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_10, 1);

					// ショップへ戻る
					app.selSys = 0;
					app.sftKeyChg = 4;
				}
			}
			// ALL O.K.
			else if (app.selGrp == 5)
			{
				// 画面上の選択
				if ((app.joyCnt & 0x4C9L) == 0 && (app.joyTrg & 0xC000L) != 0)
				{
					// This yes/no screen acts on title_jump. Without a title jump, "yes" calls
					// kakin_menu_save_init and "no" or cancel leave.
					i = get_sc_key_idx(app.joyTrg & 0xC000L);
					if (app.selAsk != i)
					{
						app.selAsk = (byte)i;

						// 効果音を鳴らす
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
						h = 1;
				}

				// バツボタンが押された場合
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_10, 1);

					// ショップへ戻る
					if (app.title_jump == 0)
					{
						// When scr_hensu[277] is 9, leaving writes the script-variable pair
						// instead of returning to the group list.
						if (app.scr_hensu[277] == 9)
						{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
						}
						else
						{
							app.selSys = 0;
							app.sftKeyChg = 4;
						}
					}
					else
					{
						// With title_jump set, the saved game phase and background music are
						// restored and both sftKeyChg values are zeroed, for cancel, "yes" (after
						// review_jump_set) and "no" alike.
						app.title_jump = 0;
						app.gamPha = app.bk_gamPha;
						bgm_req(app, app.bk_bgm);

						//コンティニュー画面へ
						app.selSys = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
					}
				}

				// 丸ボタンが押された場合
				else if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || h != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_10, 1);

					// はい
					if (app.selAsk == 0)
					{
						if (app.title_jump == 0)
						{
							// All OKへ
							kakin_menu_save_init(app, 0);
						}
						else
						{
							review_jump_set(app);
							app.title_jump = 0;
							app.gamPha = app.bk_gamPha;
							bgm_req(app, app.bk_bgm);

							//コンティニュー画面へ
							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}

					// いいえ
					else
					{
						if (app.title_jump == 0)
						{
							if (app.scr_hensu[277] == 9)
							{
								app.scr_hensu[276] = 1;
								app.scr_hensu[277] = 0;
							}
							else
							{
								app.selSys = 0;
								app.sftKeyChg = 4;
							}
						}
						else
						{
							app.title_jump = 0;
							app.gamPha = app.bk_gamPha;
							bgm_req(app, app.bk_bgm);

							//コンティニュー画面へ
							app.selSys = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
						}
					}
				}
				// 選択
				else if ((app.joyTrg & 0x9L) != 0)
				{
					// 効果音を鳴らす
					snd_req_sub(app, KEY_DIR_9, 1);

					// (selAsk + 1) & 1 flips between yes (0) and no (1).
					app.selAsk = (byte)((app.selAsk + 1) & 1);
				}
			}
		}

		// リックロック解除
		returnLockJoy(app);
	}
}
