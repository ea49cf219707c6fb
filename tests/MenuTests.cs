using Xunit;

public partial class gameSystem
{
	/// <summary>Part D: the weapon records the equipment and status menus read.</summary>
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

	/// <summary>Part D: items, equipment, jewels and the forge do their work (issue 9).</summary>
	public class ItemRuleTests
	{
		static void Give(GameLib app, gameSystem g, int item, int n)
		{
			app.item_chk_cnt = n;
			g.item_chk(app, item, 1);
		}

		static int Hp(gameSystem g, GameLib app) { return g.sint_get2(app, app.scr_hensu, 394, 1115); }

		[Fact]
		public void TheHealingItemHealsAHurtMemberAndIsSpentButIsKeptAtFullHp()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int max = g.chr_para_get(app, 0, 8);
			TestGame.Tap(h, 14, 5);				// items; the first is item 3
			Assert.Equal(3, app.have_item_list[0]);
			TestGame.Tap(h, 19, 5);				// use it: the member list
			Assert.Equal(1, app.item_use_mode);
			TestGame.Tap(h, 14, 5);				// on the hero at full HP: refused
			Assert.NotEqual(0, app.dialogFlg);
			Assert.Equal(5, app.scr_flg[660 + 3]);
			app.dialogFlg = 0;
			g.sint_set2(app, app.scr_hensu, 394, 1115, 5);	// hurt
			TestGame.Frames(h, 5);
			TestGame.Tap(h, 14, 5);
			Assert.True(Hp(g, app) > 5);
			Assert.Equal(System.Math.Min(max, 5 + g.item_heal_hp_add_tbl[0]), Hp(g, app));
			Assert.Equal(4, app.scr_flg[660 + 3]);
		}

		[Fact]
		public void EquippingRaisesAttackAndDefenceAndTakingOffRestoresThem()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			Give(app, g, 100, 1);
			Give(app, g, 200, 1);
			int atk = g.get_equ_wep_atk(app, 0, 0), def = g.chr_para_get(app, 0, 1);	// the status screen's ATK and DEF
			TestGame.Tap(h, 15, 5);				// equipment
			TestGame.Tap(h, 14, 10);			// the weapon slot: its list
			TestGame.Tap(h, 14, 10);			// the weapon
			Assert.Equal(100, app.scr_hensu[514]);
			Assert.True(g.get_equ_wep_atk(app, 0, 0) > atk);
			Assert.Equal(atk + g.wep_str_tbl[0], g.get_equ_wep_atk(app, 0, 0));
			TestGame.Tap(h, 15, 5);				// the armour slot: select, then open
			TestGame.Tap(h, 15, 10);
			TestGame.Tap(h, 14, 10);			// the armour
			Assert.Equal(200, app.scr_hensu[522]);
			Assert.Equal(0, app.scr_flg[660 + 200]);
			Assert.Equal(def + g.amr_def_tbl[0], g.chr_para_get(app, 0, 1));
			TestGame.Tap(h, 14, 5);				// the weapon slot again: take it off
			TestGame.Tap(h, 14, 10);
			Assert.Equal(9999, app.have_item_list[0]);
			TestGame.Tap(h, 14, 10);
			Assert.Equal(-1, app.scr_hensu[514]);
			Assert.Equal(atk, g.get_equ_wep_atk(app, 0, 0));
			Assert.Equal(100, (app.scr_hensu[1700] & 0xFF) + 100);	// back in the bag
		}

		[Fact]
		public void AJewelSetOnTheHeroGivesAHealingSkillThatSpendsSpAndHeals()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			Give(app, g, 62, 1);
			TestGame.Tap(h, 15, 5);				// equipment, the jewel board
			TestGame.Tap(h, 16, 3);
			TestGame.Tap(h, 16, 10);
			TestGame.Tap(h, 14, 5);				// unset jewels; set the first at the top-left cell
			h.Key("enter"); TestGame.Frames(h, 3);
			h.Key("enter"); TestGame.Frames(h, 5);
			h.Key("enter"); TestGame.Frames(h, 5);
			Assert.Equal(1, g.chk_jewel_set(app, 0, 62, 0));
			TestGame.Tap(h, 8, 5);				// back to the main menu
			TestGame.Tap(h, 8, 10);
			TestGame.Tap(h, 8, 10);
			g.sint_set2(app, app.scr_hensu, 394, 1115, 5);	// hurt
			int sp = app.scr_hensu[410];
			TestGame.Tap(h, 19, 5);				// skills: the jewel tab lists the jewel's skill
			TestGame.Tap(h, 15, 5);
			Assert.Equal(g.jewel_use_skill[0], app.have_item_list[0]);
			TestGame.Tap(h, 20, 5);				// use it
			Assert.Equal(5, app.item_use_mode);
			TestGame.Tap(h, 14, 5);				// on the hero
			Assert.Equal(sp - g.skill_data_tbl[g.jewel_use_skill[0]][0], app.scr_hensu[410]);
			Assert.True(Hp(g, app) > 5);
		}

		[Fact]
		public void TheForgeFeedsOneWeaponIntoAnotherWhichGainsALevel()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			Give(app, g, 100, 2);
			TestGame.Tap(h, 18, 10);			// the forge
			Assert.Equal("menu_custom_ctrl", TestGame.Top(g));
			TestGame.Tap(h, 17, 10);			// the hero: the weapons
			Assert.Equal(2, app.have_item_list_max);
			TestGame.Tap(h, 14, 10);			// the first: the other is the fodder
			Assert.Equal(1, app.mnuMax);
			TestGame.Tap(h, 14, 10);			// pick it
			TestGame.Tap(h, 20, 10);			// forge
			TestGame.Tap(h, 15, 10);			// yes
			TestGame.Tap(h, 14, 10);			// the result
			Assert.Equal(1, g.get_have_wep_num(app));
			int rec = (app.scr_hensu[1700] >> 8) & 0xFF;
			Assert.Equal(1, g.get_wep_param(app, rec, 1));	// level 1
		}
	}
}
