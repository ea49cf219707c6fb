using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>Status, skill, jewel and farm menus driven from the main menu with their own keys.</summary>
	public class StatusSkillJewelFarmMenuJobTest
	{
		[Fact]
		public void StatusMenuOpensFromTheSystemMenuPagesAndShowsSkills()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Tap(h, 21, 5);				// system icon
			Assert.Equal("menu_sys_ctrl", TestGame.Top(g));
			TestGame.Tap(h, 21, 10);				// its status entry (7)
			Assert.Equal("menu_stat_ctrl", TestGame.Top(g));
			Assert.Equal(17, app.selMnu);
			TestGame.Tap(h, 17, 5);				// the first member
			Assert.Equal(0, app.show_chr);
			TestGame.Tap(h, 13, 15);				// next page
			Assert.Equal(1, app.selGrp);
			TestGame.Tap(h, 12, 15);				// previous page
			Assert.Equal(0, app.selGrp);
			TestGame.Tap(h, 22, 10);				// the skill button
			Assert.Equal("menu_stat_skill_ctrl", TestGame.Top(g));
			TestGame.Tap(h, 8, 10);				// back to the status page
			Assert.Equal("menu_stat_ctrl", TestGame.Top(g));
			Assert.Equal(0, app.show_chr);
			TestGame.Tap(h, 8, 10);				// back to the system menu
			Assert.Equal("menu_sys_ctrl", TestGame.Top(g));
			TestGame.Tap(h, 8, 10);
			Assert.Equal(0, g.delegate_idx);
			Assert.Equal(KEY_DIR_18, app.mnuFlg);
		}

		/// <summary>A new game's skill bits (602 on) share their words with the jewel slots (jewel_equ_idx_tbl),
		/// which start empty (-1): every skill reads as learned. The combined techniques open with the story step.</summary>
		[Fact]
		public void SkillMenuListsLearnedSkillsPagesAndRefusesABattleSkill()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int chr = app.scr_hensu[1050];
			TestGame.Story(h, false);
			TestGame.Menu(h);
			TestGame.Tap(h, 19, 5);				// skill icon
			Assert.Equal("menu_skill_ctrl", TestGame.Top(g));
			Assert.Equal(5, app.selMnu);
			Assert.True(app.have_item_list_max >= 12);
			Assert.Equal(1, app.have_item_list[0]);
			TestGame.Tap(h, 28, 5);				// the first member
			Assert.Equal(0, app.show_chr);
			TestGame.Tap(h, 14, 5);				// the first attribute tab
			Assert.Equal(0, app.selGrp);
			TestGame.Tap(h, 13, 20);				// next page of eight
			Assert.Equal(8, app.itemIdxSta);
			TestGame.Tap(h, 21, 5);				// second row of the page
			Assert.Equal(9, app.itemIdx);
			int sp = app.scr_hensu[410 + chr];
			TestGame.Tap(h, 21, 5);				// again: decide; a battle skill is not used on the field
			Assert.Equal(0, app.item_use_mode);
			Assert.Equal(KEY_DIR_18 | KEY_DIR_2, app.mnuFlg);
			Assert.Equal(sp, app.scr_hensu[410 + chr]);
			TestGame.Tap(h, 8, 5);				// back to the icons
			Assert.Equal(0, g.delegate_idx);
			Assert.Equal(KEY_DIR_18, app.mnuFlg);
			// The combined techniques, from the system menu's skill entry, open since the story step.
			TestGame.Tap(h, 21, 5);
			TestGame.Tap(h, 16, 10);
			Assert.Equal("menu_skill_ctrl", TestGame.Top(g));
			Assert.True(app.gattai_list_flg);
			Assert.Equal(24, app.have_item_list_max);
			Assert.Equal(-48, app.have_item_list[0]);	// locked ones listed negated
			TestGame.Tap(h, 13, 20);				// next page
			Assert.Equal(8, app.itemIdxSta);
			TestGame.Tap(h, 8, 10);				// back to the system menu
			Assert.Equal("menu_sys_ctrl", TestGame.Top(g));
			Assert.False(app.gattai_list_flg);
		}

		[Fact]
		public void JewelMenuSetsAJewelOnTheBoardAndTakesAllOff()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int chr = app.scr_hensu[269];
			int slot = g.jewel_equ_idx_tbl[chr];
			for (int i = 0; i < 12; i++) Assert.Equal(-1, app.scr_hensu[slot + i]);
			TestGame.TalkTo(h, TestGame.ArmsShop);
			TestGame.Buy(h, 0);					// the first jewel, the arms shop's first row
			Assert.Equal(1, app.scr_flg[660 + 62]);
			TestGame.Menu(h);
			TestGame.Tap(h, 15, 5);				// equipment icon
			TestGame.Tap(h, 16, 3);				// the jewel board: select, then decide
			TestGame.Tap(h, 16, 10);
			Assert.Equal("menu_jewel_ctrl", TestGame.Top(g));
			Assert.Equal(1, app.have_item_list_max);
			TestGame.Tap(h, 14, 5);				// unset jewels
			Assert.Equal(1, app.selSubMnu);
			h.Key("enter"); TestGame.Frames(h, 3);		// the pad takes over from touch
			h.Key("enter"); TestGame.Frames(h, 5);		// the jewel picked up
			Assert.Equal(1, app.selEqu);
			h.Key("enter"); TestGame.Frames(h, 5);		// set at the top-left cell
			Assert.Equal(0, app.selEqu);
			Assert.Equal(1, app.mnuMax);
			Assert.Equal(0, app.have_item_list_max);
			Assert.Equal(0, app.scr_flg[660 + 62]);
			Assert.Equal(0, (app.scr_hensu[slot] >> 6) & 127);	// jewel 0 (item 62) ...
			Assert.Equal(0, app.scr_hensu[slot] & 63);			// ... at cell 0
			Assert.Equal(1, g.chk_jewel_set(app, chr, 62, 0));
			TestGame.Tap(h, 8, 5);				// back to the three choices
			Assert.Equal(0, app.selSubMnu);
			TestGame.Tap(h, 16, 3);				// take all off: select (pad mode), then decide
			TestGame.Tap(h, 16, 5);
			Assert.Equal(2, app.selSubMnu);
			TestGame.Tap(h, 15, 5);				// yes
			Assert.Equal(0, app.selSubMnu);
			Assert.Equal(-1, app.scr_hensu[slot]);
			Assert.Equal(1, app.scr_flg[660 + 62]);
			Assert.Equal(1, app.have_item_list_max);
			TestGame.Tap(h, 8, 10);				// back to the equipment
			Assert.Equal("menu_soubi_ctrl", TestGame.Top(g));
		}

		/// <summary>The farm, shut on a new game, opens with the elder's story step; a seed bought at the item
		/// shop is planted in a planter set on the first plot.</summary>
		[Fact]
		public void FarmOpensWithTheStoryAndASeedBoughtIsPlanted()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Tap(h, 22, 5);				// farm icon: shut
			Assert.Equal(0, g.delegate_idx);
			TestGame.Tap(h, 8, 15);
			TestGame.Story(h, false);
			TestGame.Walk(h, "right", TestGame.ItemShop - TestGame.Elder);
			TestGame.Face(h, false);
			TestGame.Buy(h, 2);					// the seed, the stock's third row
			Assert.Equal(1, g.get_have_item_num(app, KEY_DIR_15, 0));
			TestGame.Menu(h);
			TestGame.PlantSeed(h);
			TestGame.Tap(h, 8, 10);				// close the farm
			Assert.Equal(0, g.delegate_idx);
		}
	}
}
