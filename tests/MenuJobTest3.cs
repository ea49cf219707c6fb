using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>Help from the title, the records (trophies), the gacha and the monster book, driven with their own keys.</summary>
	public class MenuJobTest3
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

		/// <summary>Two aqua tickets from the second chest; the gacha keeper's \G(G=8)\ opens the shop (its explanation
		/// first), where a ticket draws a weapon while billing stays unpaid.</summary>
		[Fact]
		public void GachaDrawsAWeaponForAnAquaTicketWhileBillingStaysUnpaid()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			Assert.NotEqual(0, g.shared_data.crack_flg);	// not genuine: the menu's point shop icon stays locked
			TestGame.TalkTo(h, TestGame.ItemChest, true);
			TestGame.EndEvent(h);
			Assert.Equal(2, g.get_have_item_num(app, 379, 0));	// two aqua tickets, the game's own currency
			TestGame.Walk(h, "right", TestGame.Gacha - TestGame.ItemChest);
			TestGame.Face(h, false);
			TestGame.Frames(h, 10);
			Assert.Equal(new[] { 3, 8, 0 }, new[] { (int)app.scr_hensu[276], (int)app.scr_hensu[277], (int)app.sys_save[KEY_DIR_ASTER] });
			TestGame.Tap(h, 14, 5);				// the explanation, seen once: the shop's top
			Assert.Equal(new[] { 1, 0 }, new[] { (int)app.sys_save[KEY_DIR_ASTER], (int)app.kakin_shop_flg });
			TestGame.Tap(h, 15, 3);				// the gacha: select, then decide
			TestGame.Tap(h, 15, 3);
			Assert.Equal(1, app.selSys);
			Assert.Equal(1, app.selGrp);
			TestGame.Tap(h, 14, 3);				// page 0 draws for holy stones: refused, none bought
			Assert.Equal(4, app.dialogFlg);
			Assert.Equal(0, app.selItm);
			TestGame.Frames(h, 5);			// the dialog holds the keys a few frames
			TestGame.Tap(h, 15, 8);				// its OK
			Assert.Equal(0, app.dialogFlg);
			TestGame.Tap(h, 13, 20);				// next page: the ticket draw
			Assert.Equal(1, app.itemIdxSta);
			TestGame.Tap(h, 14, 3);				// draw once
			Assert.Equal(1, app.selItm);
			Assert.Equal(1, app.kakin_gatya_flg);
			TestGame.Tap(h, 15, 3);				// yes
			Assert.Equal(5, app.selItm);
			Assert.Equal(1, g.get_have_item_num(app, 379, 0));	// one ticket paid
			Assert.Equal(1, g.get_have_wep_num(app));			// a weapon got
			int w = (app.scr_hensu[1700 + app.selUse] & 0xff) + 100;
			Assert.Equal(app.generate_data[0], w);
			Assert.InRange(w, 100, 199);
			TestGame.Frames(h, 5);
			Assert.Equal(1, app.genCnt);			// the result shown
			TestGame.Tap(h, 14, 3);				// on: draw again?
			Assert.Equal(2, app.genCnt);
			TestGame.Tap(h, 14, 3);				// no
			Assert.Equal(0, app.selItm);
			TestGame.Tap(h, 8, 3);				// back to the shop's top
			Assert.Equal(0, app.selSys);
			TestGame.Tap(h, 8, 5);				// leave: the script goes on, back on the field
			Assert.Equal(0, app.scr_hensu[276]);
			Assert.Equal(0, app.scr_hensu[277]);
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
