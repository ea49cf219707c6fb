using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>Shop, inn and arena jobs from a new game on the shipped first map: the shopkeepers' message
	/// command \G(G=1,P=1)\ (buy) or P=2 (sell) opens shop 0, the innkeeper's %c(YAD=0) rests the party, the
	/// arena keeper's \G(G=5)\ opens the arena and the script fights its round.</summary>
	public class ShopJobTest
	{
		/// <summary>A shopkeeper talked to, "Buy or sell?" shown and answered (choice 0 buy, 1 sell): the shop opens.</summary>
		static void Open(Host h, int choice)
		{
			GameLib app = h.game.gameLibWork;
			TestGame.Next(h, 10);								// the question's page: the choice
			Assert.Equal(2, app.scr_msg_wait);
			if (choice != 0) TestGame.Tap(h, 14 + choice, 3);		// the cursor to it
			TestGame.Tap(h, 14 + choice, 12);
			Assert.Equal(new[] { 3, 1, choice + 1 }, new[] { (int)app.scr_hensu[276], (int)app.scr_hensu[277], (int)app.scr_hensu[301] });
		}

		/// <summary>The item shop's stock (the healing item 3, the world map item 23, the seed 29) at its prices; two of
		/// item 3 bought, the shop left; then sold back at half price, and an item with no price refused.</summary>
		[Fact]
		public void ShopBuysForGoldAndSellsBackAtHalfPrice()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int gold = g.sint_get(app, app.scr_hensu, 308);
			Assert.Equal(5, g.get_have_item_num(app, 3, 0));			// a new game's five
			TestGame.TalkTo(h, TestGame.ItemShop);
			Open(h, 0);
			Assert.Equal(new[] { 0, 3 }, new[] { (int)app.shop_mode, (int)app.mnuMax });
			Assert.Equal(new[] { 3, 23, 29 }, new[] { (int)app.shop_item_list[0], (int)app.shop_item_list[1], (int)app.shop_item_list[2] });
			Assert.Equal(10, app.shop_price_list[0]);
			TestGame.TapKey(h, 14);										// the first row (the cursor's): chosen
			TestGame.Frames(h, 6);
			Assert.Equal(1, app.shop_sel_flg);							// how many
			TestGame.TapDrum(h, 3);										// 2 on the drum: it rolls there
			TestGame.Frames(h, 12);
			Assert.Equal(11, app.shop_sel_flg);							// buy 2 for 20?
			Assert.Equal(20, app.shop_all_price);
			TestGame.TapKey(h, 15);										// yes
			TestGame.Frames(h, 2);
			Assert.Equal(21, app.shop_sel_flg);							// bought
			Assert.Equal(gold - 20, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(7, g.get_have_item_num(app, 3, 0));
			Assert.Equal(20, g.sint_get(app, app.scr_hensu, 1005));		// spent in all
			TestGame.TapKey(h, 14);										// the message closed
			TestGame.Frames(h, 3);
			Assert.Equal(0, app.shop_sel_flg);
			TestGame.TapKey(h, 8);										// leave: the message and the event end
			TestGame.Frames(h, 10);
			Assert.Equal(new[] { 0, 0, 0 }, new[] { (int)app.scr_hensu[301], (int)app.scr_hensu[276], (int)app.scr_hensu[3] });
			TestGame.Face(h, false);									// again, to sell
			Open(h, 1);
			Assert.Equal(new[] { 1, 1 }, new[] { (int)app.shop_mode, (int)app.shop_sell_type });
			Assert.Equal(4, app.mnuMax);									// the four items a new game holds
			Assert.Equal(3, app.shop_item_list[0]);
			Assert.Equal(5, app.shop_price_list[0]);						// half the price
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 6);
			Assert.Equal(2, app.shop_sel_flg);
			Assert.Equal(7, app.have_item_list_max);						// up to the number held
			TestGame.TapDrum(h, 2);										// 1
			TestGame.Frames(h, 3);
			Assert.Equal(12, app.shop_sel_flg);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 2);
			Assert.Equal(22, app.shop_sel_flg);							// sold
			Assert.Equal(gold - 15, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(6, g.get_have_item_num(app, 3, 0));
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 3);
			Assert.Equal(8, app.shop_item_list[1]);
			Assert.Equal(-1, app.shop_price_list[1]);					// no price: not for sale
			TestGame.TapKey(h, 15);										// the cursor to it, then chosen
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 3);
			Assert.Equal(3, app.dialogFlg);								// "Cannot sell!"
			Assert.Equal(0, app.shop_sel_flg);
			Assert.Equal(gold - 15, g.sint_get(app, app.scr_hensu, 308));
		}

		/// <summary>Eight weapons bought at the arms shop; in the main menu's weapon list one is marked and discarded: the
		/// confirmation's No keeps it, Yes removes it. Then the shop's sale of weapons: its page arrows turn the list's two
		/// pages, "Select all" marks the seven and "Sell" sells them at half price.</summary>
		[Fact]
		public void WeaponsAreDiscardedInTheMenuAndSoldAllAtOnceAtTheArmsShop()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TalkTo(h, TestGame.ArmsShop);
			for (int i = 0; i < 8; i++) {
				if (i > 0) TestGame.Face(h, false);
				TestGame.Buy(h, ItemJobTest.ArmsRow(g, 100));
			}
			Assert.Equal(8, g.get_have_wep_num(app));
			TestGame.Menu(h);
			TestGame.Tap(h, 14, 5);										// items, the weapon tab
			TestGame.Tap(h, 15, 5);
			TestGame.Tap(h, 19, 5);										// the first weapon marked
			Assert.Equal(1, app.shop_price_list[0]);
			TestGame.Tap(h, KEY_DIR_13, 5);								// discard: are you sure?
			Assert.NotEqual(0, app.mnuFlg & (1 << 27));
			TestGame.Tap(h, 14, 5);										// no: kept, still marked
			Assert.Equal(0, app.mnuFlg & (1 << 27));
			Assert.Equal(new[] { 8, 1 }, new int[] { g.get_have_wep_num(app), app.shop_price_list[0] });
			TestGame.Tap(h, KEY_DIR_13, 5);
			TestGame.Tap(h, 15, 5);										// yes: picked, then decided
			TestGame.Tap(h, 15, 5);
			Assert.Equal(7, g.get_have_wep_num(app));
			TestGame.Tap(h, 14, 5);										// "Discarded." closed
			Assert.Equal(0, app.mnuFlg & (1 << 27));
			TestGame.Tap(h, 8, 10);										// the menu closed
			TestGame.Tap(h, 8, 15);
			int gold = g.sint_get(app, app.scr_hensu, 308);
			TestGame.Face(h, false);
			Open(h, 1);
			Assert.Equal(new[] { 1, 0, 7 }, new int[] { app.shop_mode, app.shop_sell_type, app.mnuMax });
			TestGame.Tap(h, KEY_DIR_SC_DN, 20);							// the right arrow: the second page
			Assert.Equal(6, app.menu_idx_start);
			TestGame.Tap(h, KEY_DIR_SC_UP, 20);							// the left arrow: back
			Assert.Equal(0, app.menu_idx_start);
			TestGame.Tap(h, KEY_DIR_10, 5);								// "Select all"
			Assert.Equal(35, app.shop_all_price);
			TestGame.Tap(h, KEY_DIR_10 + 1, 5);							// "Sell": are you sure?
			Assert.Equal(12, app.shop_sel_flg);
			TestGame.Tap(h, 15, 5);										// yes
			Assert.Equal(22, app.shop_sel_flg);							// sold
			Assert.Equal(gold + 35, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(0, g.get_have_wep_num(app));
		}

		/// <summary>Rules: the buy picker offers only what the gold covers and refuses when nothing is covered.</summary>
		[Fact]
		public void ShopRefusesWhatTheMoneyDoesNotCover()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TalkTo(h, TestGame.ItemShop);
			Open(h, 0);
			g.sint_set(app, app.scr_hensu, 308, 25);
			TestGame.TapKey(h, 15);										// the second row: the cursor moves
			TestGame.Frames(h, 3);
			Assert.Equal(1, app.menu_csr);
			TestGame.TapKey(h, 15);										// chosen: 25 gold buys two at 10
			TestGame.Frames(h, 6);
			Assert.Equal(1, app.shop_sel_flg);
			Assert.Equal(2, app.have_item_list_max);
			g.sint_set(app, app.scr_hensu, 308, 5);						// less than one costs: no picker
			TestGame.TapKey(h, 14);										// cancel: the first tap moves to it, the second decides
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 6);
			Assert.Equal(0, app.shop_sel_flg);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 6);
			Assert.Equal(0, app.shop_sel_flg);
			Assert.Equal(5, g.sint_get(app, app.scr_hensu, 308));
		}

		/// <summary>After a battle the innkeeper asks his price with the gold plate shown; "Yes" pays it and rests
		/// the party: HP back to its maximum.</summary>
		[Fact]
		public void TheInnTakesItsPriceAndRestoresThePartyAfterABattle()
		{
			Host h = ItemJobTest.Hurt();								// the fighter's battles until the hero is hurt
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int max = g.chr_para_get(app, 0, 8), gold = g.sint_get(app, app.scr_hensu, 308);
			TestGame.Walk(h, "left", TestGame.Fighter - TestGame.Inn);
			TestGame.Face(h, false);
			TestGame.Next(h);
			Assert.EndsWith("Stay the night? 10 gold.", app.bk_scr_msg[0]);	// the question above the choice
			Assert.Equal(2, app.yad_plate_flg);							// the gold plate
			TestGame.Tap(h, 14, 20);									// yes
			Assert.Equal(max, g.sint_get2(app, app.scr_hensu, 394, 1115));
			Assert.Equal(gold - 10, g.sint_get(app, app.scr_hensu, 308));
			TestGame.Next(h);
			Assert.Equal(0, app.scr_hensu[3]);
		}

		/// <summary>The arena: the keeper's \G(G=5)\ opens it, cup A's easy rank is picked and paid for, the round's
		/// battle is fought under the arena's rules and pays as any battle; the won rank opens the next.</summary>
		[Fact]
		public void ArenaEntryIsPaidAndItsBattleFoughtUnderItsRules()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int gold = g.sint_get(app, app.scr_hensu, 308);
			int fee = g.tougijyou_info_tbl[0, 1];							// cup A, easy
			TestGame.TalkTo(h, TestGame.Arena);
			TestGame.Next(h, 3);
			Assert.Equal(new[] { 3, 5, 0 }, new[] { (int)app.scr_hensu[276], (int)app.scr_hensu[277], (int)app.selGrp });
			Assert.NotEqual(-1L, g.sys_button_key[0, 0]);					// cups B and C locked (key 0)
			TestGame.TapKey(h, 14);										// cup A
			TestGame.Frames(h, 3);
			Assert.Equal(1, app.selGrp);
			Assert.Equal(-1L, g.sys_button_key[15, 0]);					// normal still locked
			TestGame.TapKey(h, 14);										// easy
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 2, 0 }, new[] { (int)app.selGrp, (int)app.selMnu });
			TestGame.TapKey(h, 14);										// the first answer (focused) goes back
			TestGame.Frames(h, 3);
			Assert.Equal(1, app.selGrp);
			Assert.Equal(gold, g.sint_get(app, app.scr_hensu, 308));
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);										// challenge: picked, then decided
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 3);
			Assert.Equal(gold - fee, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(new[] { 0, 0, 1 }, new[] { (int)app.scr_hensu[18], (int)app.scr_hensu[19], (int)app.scr_flg[142] });
			Assert.Equal(1, app.scr_flg[200]);							// the early bonus still applies
			for (int n = 0; app.gamPha != 34 && n < 200; n++) h.Frame();	// the script's round
			Assert.Equal(new[] { 1, 2 }, new[] { (int)app.btl_ply_max, (int)app.btl_emy_max });
			Assert.Equal(30, app.btl_chr_hp[1]);							// easy: HP at 100 %
			Assert.False(app.btl_esc_flg);								// no escape from the arena
			TestGame.WinBattle(h);
			Assert.Equal(13, app.gamPha);
			Assert.Equal(gold - fee + 20, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(new[] { 0, 99, 1 }, new[] { (int)app.scr_flg[142], (int)app.scr_hensu[18], (int)app.scr_flg[120] });	// over, easy won
			TestGame.Face(h, false);										// again: normal is open now
			TestGame.Next(h, 3);
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 3);
			Assert.NotEqual(-1L, g.sys_button_key[15, 0]);
		}

		/// <summary>Rules: with less gold than the fee the arena refuses the entry and takes nothing.</summary>
		[Fact]
		public void ArenaTurnsAwayTooLittleGold()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int fee = g.tougijyou_info_tbl[0, 1];
			g.sint_set(app, app.scr_hensu, 308, fee - 1);
			TestGame.TalkTo(h, TestGame.Arena);
			TestGame.Next(h, 3);
			TestGame.TapKey(h, 14);										// cup A
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 14);										// easy
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 3);
			Assert.Equal(3, app.selGrp);									// "Not enough money!"
			Assert.Equal(new[] { 0, 5 }, new[] { (int)app.scr_flg[142], (int)app.scr_hensu[277] });
			Assert.Equal(fee - 1, g.sint_get(app, app.scr_hensu, 308));
			TestGame.TapKey(h, 14);										// the notice closed
			TestGame.Frames(h, 3);
			Assert.Equal(1, app.selGrp);
			TestGame.TapKey(h, 8);										// back to the cups, then out
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 8);
			TestGame.Frames(h, 10);
			Assert.Equal(new[] { 99, 0 }, new[] { (int)app.scr_hensu[18], (int)app.scr_hensu[277] });
			Assert.Equal(0, app.scr_hensu[3]);								// the keeper's event is over
		}
	}
}
