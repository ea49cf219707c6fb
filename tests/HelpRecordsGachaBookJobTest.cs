using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>Help from the title, the records (trophies), the gacha and the monster book, driven with their own keys.</summary>
	public class HelpRecordsGachaBookJobTest
	{
		[Fact]
		public void HelpOpensFromTheTitleShowsATopicAndGoesBack()
		{
			string dir;
			Host h = TestGame.Title(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Tap(h, 10, 30);				// press to start
			TestGame.Tap(h, 15, 5);				// Help: the first tap selects, the second decides
			TestGame.Tap(h, 15, 10);
			Assert.Equal(KEY_DIR_4, app.gamPha);
			Assert.Equal(0, app.sys_menu_pha);
			for (int t = 0; t < 10; t++) {
				if (t > 0) TestGame.Tap(h, 14 + t, 3);	// another topic: the first tap selects it
				Assert.Equal(t, app.help_sub_idx);
				TestGame.Tap(h, 14 + t, 5);			// the selected topic's tap opens its page
				Assert.Equal(1, app.sys_menu_pha);
				TestGame.Tap(h, 8, 5);				// back to the topics
				Assert.Equal(0, app.sys_menu_pha);
			}
			TestGame.Tap(h, 8, 30);				// back to the title
			Assert.Equal(7, app.gamPha);
		}

		/// <summary>The records, shut on a new game, open with the elder's story step and page through their quests.</summary>
		[Fact]
		public void RecordsOpenWithTheStory()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Tap(h, 17, 10);				// records icon: shut
			Assert.Equal(0, g.delegate_idx);
			TestGame.Tap(h, 8, 15);
			TestGame.Story(h, false);
			Assert.Equal(100, app.scr_hensu[KEY_DIR_6]);
			TestGame.Menu(h);
			TestGame.Tap(h, 17, 10);
			Assert.Equal("menu_rireki_ctrl", TestGame.Top(g));
			Assert.Equal(0, app.selGrp);
			TestGame.Tap(h, 13, 20);				// next page
			Assert.Equal(1, app.selGrp);
			TestGame.Tap(h, 12, 20);				// previous page
			Assert.Equal(0, app.selGrp);
			TestGame.Tap(h, 8, 10);				// back to the icons
			Assert.Equal(0, g.delegate_idx);
			Assert.Equal(KEY_DIR_18, app.mnuFlg);
		}

		/// <summary>Talked to with no ticket, the gacha keeper says so and the event ends on the field (the event gacha
		/// takes no back key). Two aqua tickets from the second chest; the gacha keeper's \G(G=10,P=1)\ opens the game's own event
		/// gacha on its ticket page, where a ticket draws the shipped weapon 100; the event then ends on the field,
		/// the point shop never opened and billing unpaid.</summary>
		[Fact]
		public void GachaKeeperDrawsAWeaponForAnAquaTicket()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			Assert.NotEqual(0, g.shared_data.crack_flg);	// not genuine: the menu's point shop icon stays locked
			TestGame.TalkTo(h, TestGame.Gacha);
			for (int n = 0; app.scr_msg_wait != 1 && n < 100; n++) h.Frame();
			Assert.Equal("No ticket, no draw.", app.scr_msg[0]);
			TestGame.EndEvent(h);
			Assert.Equal(new[] { 13, 0, 0 }, new[] { (int)app.gamPha, (int)app.scr_hensu[276], (int)app.gatya_event_flg });
			TestGame.Walk(h, "left", TestGame.Gacha - TestGame.ItemChest);
			TestGame.Face(h, true);
			TestGame.EndEvent(h);
			Assert.Equal(2, g.get_have_item_num(app, 379, 0));	// two aqua tickets, the game's own currency
			TestGame.Walk(h, "right", TestGame.Gacha - TestGame.ItemChest);
			TestGame.Face(h, false);
			TestGame.Frames(h, 10);
			Assert.Equal(new[] { 3, 10, 1, 1, 1 }, new[] { (int)app.scr_hensu[276], (int)app.scr_hensu[277], (int)app.selSys, (int)app.gatya_event_flg, (int)app.itemIdxSta });
			TestGame.Tap(h, 14, 3);				// draw once
			Assert.Equal(1, app.selItm);
			Assert.Equal(1, app.kakin_gatya_flg);
			TestGame.Tap(h, 15, 3);				// yes
			Assert.Equal(5, app.selItm);
			Assert.Equal(1, g.get_have_item_num(app, 379, 0));	// one ticket paid
			Assert.Equal(1, g.get_have_wep_num(app));			// a weapon got
			Assert.Equal(100, (app.scr_hensu[1700 + app.selUse] & 0xff) + 100);
			TestGame.Frames(h, 5);
			Assert.Equal(1, app.genCnt);			// the result shown
			TestGame.Tap(h, 14, 10);				// on: the event gacha is over, the script goes on
			Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { (int)app.scr_hensu[276], (int)app.scr_hensu[277], (int)app.gatya_event_flg, (int)app.kakin_shop_flg });
			TestGame.EndEvent(h);
			Assert.Equal(13, app.gamPha);
			Assert.Equal(0, g.kakin_dat_get(app));	// billing never paid: no points
		}

		/// <summary>The fighter's battle meets the shipped monsters 31 and 32; the book lists them as new.</summary>
		[Fact]
		public void MonsterBookListsSeenMonstersAndPagesToTheNewOnes()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TalkTo(h, TestGame.Fighter);
			TestGame.Next(h, 1);					// "Fight!": the battle command
			TestGame.WinBattle(h);
			TestGame.Menu(h);
			TestGame.Tap(h, 21, 5);				// system icon
			TestGame.Tap(h, 18, 10);				// its monster book entry (4)
			Assert.Equal("menu_zukan_ctrl", TestGame.Top(g));
			// the rows of the met monsters, in the order the book's names sort them; the others are blank rows
			System.Collections.Generic.List<int> idx = new System.Collections.Generic.List<int>();
			for (int i = 0; i < app.have_item_list_max; i++) if (app.have_item_list[i] >= 0) idx.Add(i);
			Assert.Equal(new int[] { 31, 32 }, System.Linq.Enumerable.OrderBy(idx.ConvertAll(i => (int)app.have_item_list[i]), m => m));
			Assert.Equal(1, app.shop_price_list[idx[0]]);	// new
			Assert.Equal(app.have_item_list_max - 3, System.Linq.Enumerable.Count(System.Linq.Enumerable.Take(app.have_item_list, app.have_item_list_max), m => m == -1));	// the others not met: blank rows, beside one headword
			for (int n = 0; n < 2; n++) {
				TestGame.Tap(h, 20, 10);			// the next new one
				Assert.Equal(idx[n], app.itemIdx);
				Assert.Equal(Math.Min(idx[n], app.have_item_list_max - 6), app.itemIdxSta);	// its page
				int mon = app.have_item_list[app.itemIdx];
				Assert.NotEqual(0, g.byte_bit_get(app, app.scr_flg, 1331, 100, (mon << 1) + 1));	// seen
				Assert.Equal(mon, app.now_monster_group_tbl[0]);
			}
			TestGame.Tap(h, 21, 10);				// the next headword
			Assert.True(app.have_item_list[app.itemIdx] < -1);
			Assert.Equal(app.itemIdx, app.itemIdxSta);
			TestGame.Tap(h, 8, 10);				// back to the system menu
			Assert.Equal("menu_sys_ctrl", TestGame.Top(g));
			TestGame.Tap(h, 8, 10);
			Assert.Equal(0, g.delegate_idx);
		}
	}
}
