using Xunit;

public partial class gameSystem
{
	/// <summary>Item jobs from a new game, through the field's main menu.</summary>
	public class ItemJobTest
	{
		static int Hp(gameSystem g, GameLib app) { return g.sint_get2(app, app.scr_hensu, 394, 1115); }

		/// <summary>The arms shop's row of an item: its stock of weapons, armour and jewels in item order.</summary>
		public static int ArmsRow(gameSystem g, int item) { return System.Array.FindAll(shop_stock, i => i < item && (g.item_dat_tbl[i][0] & 7) != 0).Length; }

		/// <summary>A new game's field, the fighter's battle, guarded until a hit has hurt the hero (the hero fells a monster
		/// at a blow), then won; again until one leaves the hero hurt (a level-up refills HP).</summary>
		public static Host Hurt()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TalkTo(h, TestGame.Fighter);
			FightUntilHurt(h, true);
			return h;
		}

		/// <summary>Facing the fighter (already talked to, or not): his battle, again until the hero is hurt.</summary>
		static void FightUntilHurt(Host h, bool talked)
		{
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			for (int k = 0; k < 8 && Hp(g, app) == g.chr_para_get(app, 0, 8); k++) {
				if (k > 0 || !talked) TestGame.Face(h, false);
				TestGame.Next(h, 1);
				BattleCommandJobTest.Turn(h);
				for (int n = 0; app.btl_chr_hp[0] == app.btl_chr_hp_max[0] && n < 60; n++) {
					TestGame.Tap(h, 14, 1);
					BattleCommandJobTest.Turn(h);
				}
				TestGame.WinBattle(h);
			}
			Assert.True(Hp(g, app) < g.chr_para_get(app, 0, 8));
		}

		/// <summary>The healing item a new game holds, used on the hero hurt in a battle: HP up, one fewer held.</summary>
		[Fact]
		public void TheHealingItemHealsAHurtMemberAndIsSpent()
		{
			Host h = Hurt();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int hp = Hp(g, app);
			TestGame.Menu(h);
			TestGame.Tap(h, 14, 5);				// items; the first, item 3, is selected
			Assert.Equal(3, app.have_item_list[0]);
			TestGame.Tap(h, 19, 5);				// use it: the member list
			TestGame.Tap(h, 14, 5);				// on the hero
			Assert.True(Hp(g, app) > hp);
			Assert.Equal(4, g.get_have_item_num(app, 3, 0));
		}

		/// <summary>The jewel bought at the arms shop and set on the hero: the skill menu's jewel tab lists its
		/// healing skill, which heals the hero hurt in a battle for its SP.</summary>
		[Fact]
		public void AJewelSetOnTheHeroGivesAHealingSkillThatSpendsSpAndHeals()
		{
			Host h = Hurt();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int hp = Hp(g, app), sp = app.scr_hensu[410];
			TestGame.Walk(h, "left", TestGame.Fighter - TestGame.ArmsShop);
			TestGame.Face(h, false);
			TestGame.Buy(h, 0);					// the jewel, the stock's first row
			TestGame.Menu(h);
			TestGame.Tap(h, 15, 5);				// equipment, the jewel board
			TestGame.Tap(h, 16, 3);
			TestGame.Tap(h, 16, 10);
			TestGame.Tap(h, 14, 5);				// unset jewels; the first set at the top-left cell
			h.Key("enter"); TestGame.Frames(h, 3);
			h.Key("enter"); TestGame.Frames(h, 5);
			h.Key("enter"); TestGame.Frames(h, 5);
			TestGame.Tap(h, 8, 5);				// back to the main menu
			TestGame.Tap(h, 8, 10);
			TestGame.Tap(h, 8, 10);
			TestGame.Tap(h, 19, 5);				// skills: the jewel tab lists the jewel's skill
			TestGame.Tap(h, 15, 5);
			Assert.Equal(186, app.have_item_list[0]);
			TestGame.Tap(h, 20, 5);				// use it
			TestGame.Tap(h, 14, 5);				// on the hero
			Assert.Equal(sp - 5, app.scr_hensu[410]);
			Assert.True(Hp(g, app) > hp);
			// Hurt again by the fighter and healed until the SP left is short of the cost: "Insufficient MP.",
			// which a tap closes, back to the skill list.
			for (int r = 0; r < 20 && app.use_item_wait_cnt == 0; r++) {
				for (int i = 0; i < 4 && app.mnuFlg != 0; i++) {
					h.Key("Escape");
					TestGame.Frames(h, 10);
				}
				if (r == 0) TestGame.Walk(h, "right", TestGame.Fighter - TestGame.ArmsShop);
				FightUntilHurt(h, false);
				TestGame.Menu(h);
				TestGame.Tap(h, 19, 5);
				TestGame.Tap(h, 15, 5);
				TestGame.Tap(h, 20, 5);
				TestGame.Tap(h, 14, 5);
			}
			Assert.True(app.scr_hensu[410] < 5);
			Assert.NotEqual(0, app.use_item_wait_cnt);
			h.Tap(480, 320);
			TestGame.Frames(h, 3);
			Assert.Equal(0, app.use_item_wait_cnt);
			Assert.Equal(0, app.mnuFlg & 0x2000);
		}

		/// <summary>The weapon bought at the arms shop, equipped: the status screen's ATK rises by its attack; taken off, back.</summary>
		[Fact]
		public void AWeaponBoughtAndEquippedRaisesTheAttackAndTakenOffLowersIt()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TalkTo(h, TestGame.ArmsShop);
			TestGame.Buy(h, ArmsRow(g, 100));	// the weapon's row
			TestGame.Menu(h);
			int atk = g.get_equ_wep_atk(app, 0, 0);		// the ATK soubi_param_draw shows
			TestGame.Tap(h, 15, 5);				// equipment
			TestGame.Tap(h, 14, 10);			// the weapon slot: its list
			TestGame.Tap(h, 14, 10);			// the weapon
			Assert.Equal(atk + 2, g.get_equ_wep_atk(app, 0, 0));
			TestGame.Tap(h, 14, 10);			// the weapon slot again: take it off, the list's first entry
			Assert.Equal(9999, app.have_item_list[0]);
			TestGame.Tap(h, 14, 10);
			Assert.Equal(atk, g.get_equ_wep_atk(app, 0, 0));
			Assert.Equal(100, (app.scr_hensu[1700] & 0xFF) + 100);	// back in the bag
		}

		/// <summary>Two weapons bought at the arms shop: the forge feeds one into the other, which gains a level.</summary>
		[Fact]
		public void TheForgeFeedsOneWeaponIntoAnotherWhichGainsALevel()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TalkTo(h, TestGame.ArmsShop);
			TestGame.Buy(h, ArmsRow(g, 100));	// the weapon, twice
			TestGame.Face(h, false);
			TestGame.Buy(h, ArmsRow(g, 100));
			TestGame.Menu(h);
			TestGame.Tap(h, 18, 10);			// the forge
			TestGame.Tap(h, 17, 10);			// the hero: the weapons
			TestGame.Tap(h, 14, 10);			// the first: the other is the fodder
			TestGame.Tap(h, 14, 10);			// pick it
			TestGame.Tap(h, 20, 10);			// forge
			TestGame.Tap(h, 15, 10);			// yes
			TestGame.Tap(h, 14, 10);			// the result
			Assert.Equal(1, g.get_have_wep_num(app));
			Assert.Equal(1, g.get_wep_param(app, (app.scr_hensu[1700] >> 8) & 0xFF, 1));	// level 1
		}

		[Fact]
		public void TheWorldMapItemANewGameHoldsTakesThePartyToAVisitedTown()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Tap(h, 14, 5);				// items: the four a new game holds
			Assert.Equal(4, app.have_item_list_max);
			Assert.Equal(23, app.have_item_list[3]);
			TestGame.Tap(h, 22, 5);				// the fourth: select, then use
			TestGame.Tap(h, 22, 5);
			Assert.Equal("menu_item_warp_ctrl", TestGame.Top(g));
			Assert.NotEqual(0, app.mnuFlg & (1 << 20));		// the world map drawn
			Assert.Equal(1, app.mnuMax);				// the town the new game has visited
			Assert.Equal(mini_map_town_point[0][0], app.shop_item_list[0]);
			h.Key("enter"); TestGame.Frames(h, 5);		// the pad takes over from touch
			h.Key("enter"); TestGame.Frames(h, 5);		// the town: are you sure?
			Assert.Equal(1, app.genFlg);
			TestGame.Tap(h, 14, 5);				// no: back to the towns, nothing spent
			Assert.Equal(0, app.genFlg);
			Assert.Equal(5, g.get_have_item_num(app, 23, 0));
			h.Key("enter"); TestGame.Frames(h, 5);		// the pad again, the town again
			h.Key("enter"); TestGame.Frames(h, 5);
			TestGame.Tap(h, 15, 5);				// yes
			TestGame.Frames(h, 60);
			Assert.Equal(0, g.delegate_idx);			// the menus closed, on the field
			Assert.Equal(0, app.mnuFlg);
			Assert.Equal(KEY_DIR_SC_DN, app.gamPha);
			Assert.Equal(4, g.get_have_item_num(app, 23, 0));	// one spent
		}
	}
}
