using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>Menu jobs driven from a new game: the field's menu button, then the menus' own taps.</summary>
	public class MenuJobTest
	{
		[Fact]
		public void MainMenuOpensAndTheItemMenuOpensFromIt()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			for (int k = 14; k < 24; k++) Assert.NotEqual(-1L, g.sys_button_key[k, 0]);	// ten icons
			TestGame.TapKey(h, 14);				// items
			TestGame.Frames(h, 5);
			Assert.Equal(0, app.selMnu);
			Assert.Equal(KEY_DIR_18 | KEY_DIR_2, app.mnuFlg);
			Assert.Equal(1, g.delegate_idx);
			TestGame.TapKey(h, 8);				// back to the icons
			TestGame.Frames(h, 5);
			Assert.Equal(KEY_DIR_18, app.mnuFlg);
			Assert.Equal(0, g.delegate_idx);
			TestGame.TapKey(h, 8);				// close
			TestGame.Frames(h, 15);
			Assert.Equal(0, app.mnuFlg);
		}

		[Fact]
		public void EquipmentMenuOpensForTheChosenCharacter()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TapKey(h, 15);				// equipment
			TestGame.Frames(h, 5);
			Assert.Equal(1, app.selMnu);
			Assert.Equal(1, app.show_chr_sel);
			Assert.Equal(1, g.delegate_idx);
			TestGame.TapKey(h, 14);				// the first character's slots
			TestGame.Frames(h, 5);
			Assert.Equal(2, g.delegate_idx);
			TestGame.Frames(h, 30);
			Assert.Equal(KEY_DIR_18 | KEY_DIR_2, app.mnuFlg);
		}

		/// <summary>Closes the open menu: back to the icons, then the slide-out.</summary>
		static void Close(Host h)
		{
			if (h.game.delegate_idx > 0) TestGame.Tap(h, 8, 10);
			TestGame.Tap(h, 8, 15);
			Assert.Equal(0, h.game.gameLibWork.mnuFlg);
		}

		/// <summary>The memo's quest tab is empty on a new game; after the elder's story step it lists quest 0.</summary>
		[Fact]
		public void TheMemoListsTheQuestTheStoryStarts()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Tap(h, 16, 10);				// memo
			Assert.Equal("menu_memo_ctrl", TestGame.Top(g));
			Assert.Equal(0, app.have_item_list_max);
			Close(h);
			TestGame.Story(h, false);
			Assert.Equal(1, app.scr_flg[400]);
			TestGame.Menu(h);
			TestGame.Tap(h, 16, 10);
			Assert.Equal(new[] { 1, 0 }, new int[] { app.have_item_list_max, app.have_item_list[0] });
		}

		/// <summary>The tactics menu's third tab (the companion's) stays shut until character 6 has joined the
		/// party; after the companion beside the elder joins, it opens.</summary>
		[Fact]
		public void TheCompanionTabOpensOnceTheCompanionJoins()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Tap(h, 20, 10);				// tactics
			Assert.Equal("menu_senryaku_ctrl", TestGame.Top(g));
			Assert.NotEqual(-1L, g.sys_button_key[35, 0]);
			Assert.Equal(-1L, g.sys_button_key[36, 0]);		// the third tab: no key
			Close(h);
			TestGame.Story(h, true);
			Assert.Equal(3, g.tairetu_idx_get(app, 6));		// in the back row
			Assert.Equal(0, app.gchr_flg[10]);				// the companion's slot: gone from the map
			TestGame.Menu(h);
			TestGame.Tap(h, 20, 10);
			TestGame.Tap(h, 36, 10);
			Assert.Equal(new[] { 2, KEY_DIR_4 + 2 }, new int[] { app.selEqu, app.selMnu });
			Assert.True(app.otomon_zukan_flg);
		}

		/// <summary>The point shop icon stays locked while the copy is not genuine (a purchase answered unpaid:
		/// ShopTests; the gacha keeper's shop: HelpRecordsGachaBookJobTest).</summary>
		[Fact]
		public void PointShopStaysLockedWhileTheCopyIsNotGenuine()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TapKey(h, 23);				// the point shop icon: refused
			TestGame.Frames(h, 5);
			Assert.Equal(9, app.selMnu);
			Assert.Equal(KEY_DIR_18, app.mnuFlg);
			Assert.Equal(0, g.delegate_idx);
		}
	}
}
