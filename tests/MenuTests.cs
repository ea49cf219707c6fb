using Xunit;

public partial class gameSystem
{
	/// <summary>The weapon records the equipment and status menus read.</summary>
	public class MenuTests
	{
		[Fact]
		public void WeaponRecordsPackTheirFieldsInHalfWords()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			g.wep_work_init(app);
			Assert.Equal(0, g.get_empty_wep_work(app));
			g.set_wep_param(app, 1, 0, 120);
			Assert.Equal(1, g.get_empty_wep_work(app));
			g.set_wep_param(app, 1, 1, 4100);
			g.set_wep_param(app, 1, 14, 9);
			Assert.Equal(4, g.get_wep_param(app, 1, 1));		// attack wraps at 4096
			Assert.Equal(9, g.get_wep_param(app, 1, 14));		// top nibble kept apart
			g.set_wep_param(app, 1, 6, 7);
			g.set_wep_param(app, 1, 2, 200);
			Assert.Equal(-56, g.get_wep_param(app, 1, 2));		// signed byte
			Assert.Equal(7, g.get_wep_param(app, 1, 6));		// the other half kept
			g.set_wep_param(app, 1, 10, 3);
			g.set_wep_param(app, 1, 11, 21);
			g.set_wep_param(app, 1, 12, 5);
			Assert.Equal(2, g.get_wep_slot_num(app, 1));		// 21 and empty slots not counted
			g.wep_work_clr(app, 0);					// 1-based: 0 clears nothing
			Assert.Equal(1, g.get_empty_wep_work(app));
			g.wep_work_clr(app, 1);
			Assert.Equal(0, g.get_empty_wep_work(app));
		}
	}

	/// <summary>The rules beneath the item jobs that the job tests do not reach.</summary>
	public class ItemRuleTests
	{
		/// <summary>The healing item on a member at full HP is refused and kept.</summary>
		[Fact]
		public void TheHealingItemIsRefusedAtFullHp()
		{
			Host h = TestGame.MainMenu();
			GameLib app = h.game.gameLibWork;
			TestGame.Tap(h, 14, 5);				// items; the first, item 3, is selected
			TestGame.Tap(h, 19, 5);				// use it: the member list
			Assert.Equal(1, app.item_use_mode);
			TestGame.Tap(h, 14, 5);				// on the hero at full HP: refused
			Assert.NotEqual(0, app.dialogFlg);
			Assert.Equal(5, app.scr_flg[660 + 3]);
		}

		/// <summary>Armour equipped raises the DEF the status screen shows by its defence and leaves the bag.</summary>
		[Fact]
		public void EquippedArmourRaisesTheDefence()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			app.item_chk_cnt = 1;
			g.item_chk(app, 200, 1);
			int def = g.chr_para_get(app, 0, 1);
			TestGame.Tap(h, 15, 5);				// equipment
			TestGame.Tap(h, 15, 5);				// the armour slot: select, then open
			TestGame.Tap(h, 15, 10);
			TestGame.Tap(h, 14, 10);			// the armour
			Assert.Equal(200, app.scr_hensu[522]);
			Assert.Equal(0, app.scr_flg[660 + 200]);
			Assert.Equal(def + g.amr_def_tbl[0], g.chr_para_get(app, 0, 1));
		}
	}
}
