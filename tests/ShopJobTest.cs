using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>Shop and arena jobs from a new game on the field: the event script's variable command opens
	/// the shop (variable 301, the shop number in the event's make parameter), the shop is worked with taps.</summary>
	public class ShopJobTest
	{
		/// <summary>A few script commands run as the map script calls a sub-script (opcode 29): they end
		/// with a return (31) to where the map script stood.</summary>
		static void RunScript(GameLib app, params int[] code)
		{
			int at = app.scr_data.Length - 100;
			for (int i = 0; i < code.Length; i++) app.scr_data[at + i] = (sbyte)code[i];
			app.ret_idx[app.ret_cnt++] = app.scr_idx;
			app.scr_idx = at;
		}

		/// <summary>Script opcode 24: variable id = value (16-bit words).</summary>
		static int[] SetVar(int id, int v)
		{
			return new[] { 24, id & 255, id >> 8, v & 255, v >> 8 };
		}

		static int[] Join(params int[][] parts)
		{
			int n = 0;
			foreach (int[] p in parts) n += p.Length;
			int[] r = new int[n + 1];
			n = 0;
			foreach (int[] p in parts) { p.CopyTo(r, n); n += p.Length; }
			r[n] = 31;
			return r;
		}

		/// <summary>A tap at a point of the game's 960x640 screen.</summary>
		static void TapAt(Host h, float x, float y)
		{
			gameSystem g = h.game;
			h.Tap(x * g.view_scale + g.view_x, 640 - (y * g.view_scale + g.view_y));
		}

		/// <summary>The quantity drum (drag area 2): row r of its five (2 the middle) chosen by a tap.</summary>
		static void TapDrum(Host h, int r)
		{
			gameSystem g = h.game;
			TapAt(h, g.drag_area_x[2] + g.dram_roll_width[2] / 2f, g.drag_area_y[2] + g.drag_key_area_ofy[2] + r * g.drag_btn_height[2] + g.drag_btn_height[2] / 2f);
		}

		/// <summary>Test data: shop 3 sells items 1 and 2 for 10 and 25 gold (the game's stock tables were lost).</summary>
		static void Stock(gameSystem g)
		{
			g.item_shop_tbl[1] |= 1 << 3; g.item_price_tbl[1] = 10;
			g.item_shop_tbl[2] |= 1 << 3; g.item_price_tbl[2] = 25;
		}

		[Fact]
		public void ShopBuysForGoldAndSellsBackAtHalfPrice()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			Stock(g);
			int gold = g.sint_get(app, app.scr_hensu, 308);
			Assert.Equal(0, g.get_have_item_num(app, 1, 0));
			app.makParDat[0] = 3;										// the shop keeper's make parameter: shop 3
			RunScript(app, Join(SetVar(303, 0), SetVar(301, 1)));			// item group 0, buy
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 0, 2 }, new[] { (int)app.shop_mode, (int)app.mnuMax });
			Assert.Equal(new[] { 1, 2 }, new[] { (int)app.shop_item_list[0], (int)app.shop_item_list[1] });
			Assert.Equal(10, app.shop_price_list[0]);
			TestGame.TapKey(h, 14);										// the first row (the cursor's): chosen
			TestGame.Frames(h, 6);
			Assert.Equal(1, app.shop_sel_flg);							// how many
			TapDrum(h, 3);												// 2 on the drum: it rolls there
			TestGame.Frames(h, 12);
			Assert.Equal(11, app.shop_sel_flg);							// buy 2 for 20?
			Assert.Equal(20, app.shop_all_price);
			TestGame.TapKey(h, 15);										// yes
			TestGame.Frames(h, 2);
			Assert.Equal(21, app.shop_sel_flg);							// bought
			Assert.Equal(gold - 20, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(2, g.get_have_item_num(app, 1, 0));
			Assert.Equal(20, g.sint_get(app, app.scr_hensu, 1005));		// spent in all
			TestGame.TapKey(h, 14);										// the message closed
			TestGame.Frames(h, 3);
			Assert.Equal(0, app.shop_sel_flg);
			TestGame.TapKey(h, 8);										// leave: the shop's exit event 25 asked for
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 25, 1 }, new[] { (int)app.scr_hensu[3], (int)app.scr_hensu[0] });
			// The map script takes the request (variables 0 and 3 back to 0), its exit event closes the
			// shop; the sell choice opens it for items (287 = 2).
			RunScript(app, Join(SetVar(0, 0), SetVar(3, 0), SetVar(301, 0), SetVar(287, 2), SetVar(301, 2)));
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 1, 1 }, new[] { (int)app.shop_mode, (int)app.shop_sell_type });
			Assert.Equal(5, app.mnuMax);									// item 1 and the four items a new game holds
			Assert.Equal(1, app.shop_item_list[0]);
			Assert.Equal(5, app.shop_price_list[0]);						// half the price
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 6);
			Assert.Equal(2, app.shop_sel_flg);
			Assert.Equal(2, app.have_item_list_max);						// up to the number held
			TapDrum(h, 2);												// 1
			TestGame.Frames(h, 3);
			Assert.Equal(12, app.shop_sel_flg);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 2);
			Assert.Equal(22, app.shop_sel_flg);							// sold
			Assert.Equal(gold - 15, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(1, g.get_have_item_num(app, 1, 0));
			Assert.Equal(new[] { 5, 1 }, new[] { (int)app.mnuMax, (int)app.shop_item_list[0] });	// rebuilt from what is held
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 3);
			Assert.Equal(3, app.shop_item_list[1]);
			Assert.Equal(-1, app.shop_price_list[1]);					// no price: not for sale
			TestGame.TapKey(h, 15);										// the cursor to it, then chosen
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 3);
			Assert.Equal(3, app.dialogFlg);								// "Cannot sell!"
			Assert.Equal(0, app.shop_sel_flg);
			Assert.Equal(gold - 15, g.sint_get(app, app.scr_hensu, 308));
		}

		[Fact]
		public void ShopRefusesWhatTheMoneyDoesNotCover()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			Stock(g);
			g.sint_set(app, app.scr_hensu, 308, 60);
			app.makParDat[0] = 3;
			RunScript(app, Join(SetVar(303, 0), SetVar(301, 1)));
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);										// the second row: the cursor moves
			TestGame.Frames(h, 3);
			Assert.Equal(1, app.menu_csr);
			TestGame.TapKey(h, 15);										// chosen: 60 gold buys two at 25
			TestGame.Frames(h, 6);
			Assert.Equal(1, app.shop_sel_flg);
			Assert.Equal(2, app.have_item_list_max);
			g.sint_set(app, app.scr_hensu, 308, 20);						// less than one costs: no picker
			TestGame.TapKey(h, 14);										// cancel: the first tap moves to it, the second decides
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 6);
			Assert.Equal(0, app.shop_sel_flg);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 6);
			Assert.Equal(0, app.shop_sel_flg);
			Assert.Equal(20, g.sint_get(app, app.scr_hensu, 308));
		}

		/// <summary>The message command \G(G=1,P=1)\ opens shop 0 to buy; its cancel closes it and hands back to the script.</summary>
		[Fact]
		public void MessageCommandShopBuysAndCloses()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			g.item_shop_tbl[2] |= 1; g.item_price_tbl[2] = 25;				// test data: shop 0 sells item 2
			int gold = g.sint_get(app, app.scr_hensu, 308);
			app.scr_hensu[303] = 0;
			TestGame.RunMessageCommand(g, app, "\\G(G=1,P=1)\\");
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 3, 1, 1 }, new[] { (int)app.scr_hensu[276], (int)app.scr_hensu[301], (int)app.mnuMax });
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 6);
			TapDrum(h, 2);												// 1
			TestGame.Frames(h, 12);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 2);
			Assert.Equal(gold - 25, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(1, g.get_have_item_num(app, 2, 0));
			TestGame.TapKey(h, 14);
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 8);										// leave
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 0, 0 }, new[] { (int)app.scr_hensu[301], (int)app.scr_hensu[276] });
		}

		/// <summary>The arena: the event's \G(G=5)\ opens it, a cup and a difficulty are picked and paid for,
		/// the arena script's battle is fought under the arena's rules, its pay comes as in any battle.</summary>
		[Fact]
		public void ArenaEntryIsPaidAndItsBattleFoughtUnderItsRules()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.WriteMonsters(dir);
			app.scr_flg[120] = 1;										// cup A's easy round won before: normal open
			int gold = g.sint_get(app, app.scr_hensu, 308);
			int fee = g.tougijyou_info_tbl[1, 1];							// cup A, normal
			TestGame.RunMessageCommand(g, app, "\\G(G=5)\\");
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 3, 5, 0 }, new[] { (int)app.scr_hensu[276], (int)app.scr_hensu[277], (int)app.selGrp });
			Assert.NotEqual(-1L, g.sys_button_key[0, 0]);					// cups B and C locked (key 0)
			TestGame.TapKey(h, 14);										// cup A
			TestGame.Frames(h, 3);
			Assert.Equal(1, app.selGrp);
			Assert.Equal(-1L, g.sys_button_key[16, 0]);					// hard still locked
			TestGame.TapKey(h, 15);										// normal: picked, then decided
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 2, 1 }, new[] { (int)app.selGrp, (int)app.selMnu });
			TestGame.TapKey(h, 14);										// the first answer (focused) goes back
			TestGame.Frames(h, 3);
			Assert.Equal(1, app.selGrp);
			Assert.Equal(gold, g.sint_get(app, app.scr_hensu, 308));
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);										// challenge: picked, then decided
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, 15);
			TestGame.Frames(h, 3);
			Assert.Equal(gold - fee, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(new[] { 0, 1, 1, 0 }, new[] { (int)app.scr_hensu[18], (int)app.scr_hensu[19], (int)app.scr_flg[142], (int)app.scr_hensu[277] });
			Assert.Equal(1, app.scr_flg[200]);							// the early bonus still applies
			// The arena script's first round: \G(G=0,P=152,F=1)\ as in the battle job.
			g.set_seed(app, 0, 7);
			TestGame.RunMessageCommand(g, app, "\\G(G=0,P=152,F=1)\\");
			int n = 0;
			while (app.gamPha != 34 && n++ < 200) h.Frame();
			Assert.Equal(new[] { 1, 1 }, new[] { (int)app.btl_ply_max, (int)app.btl_emy_max });
			Assert.Equal(32, app.btl_chr_hp[1]);							// HP 30 at 108 %: the difficulty's step
			Assert.False(app.btl_esc_flg);								// no escape from the arena
			Assert.True(app.btl_chr_add_str[1] > 0);						// cup A normal: the enemies' stats raised
			for (n = 0; app.btl_pha != 19 && n < 2000; n++) {
				if (app.btl_pha == 2) h.Tap(890, 171);					// the attack button
				else h.Frame();
			}
			Assert.Equal(19, app.btl_pha);
			Assert.Equal(0, app.btl_chr_hp[1]);
			Assert.Equal(new[] { 10, 10, 0 }, new[] { app.btl_get_exp, app.btl_get_gold, (int)app.get_item_cnt });
			TestGame.Frames(h, 20); h.Tap(480, 320); TestGame.Frames(h, 20);
			h.Tap(480, 320); TestGame.Frames(h, 20);
			Assert.Equal(13, app.gamPha);									// back, the arena script goes on
			Assert.Equal(gold - fee + 10, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(1, app.scr_flg[142]);
		}

		[Fact]
		public void ArenaTurnsAwayTooLittleGold()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int fee = g.tougijyou_info_tbl[0, 1];
			g.sint_set(app, app.scr_hensu, 308, fee - 1);
			TestGame.RunMessageCommand(g, app, "\\G(G=5)\\");
			TestGame.Frames(h, 3);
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
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 99, 0 }, new[] { (int)app.scr_hensu[18], (int)app.scr_hensu[277] });
		}
	}
}
