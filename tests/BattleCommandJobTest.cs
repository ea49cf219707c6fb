using Xunit;

public partial class gameSystem
{
	/// <summary>The battle's command window as a player uses it, from a new game: the fighter's event battle with the
	/// skill of a jewel bought and set, guard, the healing item and auto; a field battle fled; the second map's monster,
	/// a guard against it, the wipe-out and the retry.</summary>
	public class BattleCommandJobTest
	{
		/// <summary>Frames until the command window is up for the hero's turn, and its slide-in.</summary>
		internal static void Turn(Host h)
		{
			GameLib app = h.game.gameLibWork;
			for (int n = 0; (app.gamPha != 34 || app.btl_pha != 2) && n < 2000; n++) h.Frame();
			Assert.Equal(2, app.btl_pha);
			TestGame.Frames(h, 10);
		}

		/// <summary>From the start down into the monsters' band, then left until a battle starts, to its command window.</summary>
		internal static void Encounter(Host h)
		{
			GameLib app = h.game.gameLibWork;
			TestGame.Walk(h, "down", 3);
			for (int n = 0; app.gamPha == 13 && app.map_effect_mode == 0 && n < 400; n++) {
				h.Key("left");
				h.Frame();
			}
			Turn(h);
			Assert.True(app.btl_esc_flg);
		}

		/// <summary>Facing the arms shop: jewel 63 bought and set on the hero (its attack skill 187), the menus closed.</summary>
		internal static void Jewel(Host h)
		{
			TestGame.Buy(h, 1);										// jewel 63
			TestGame.Menu(h);
			TestGame.Tap(h, 15, 5);									// equipment, the jewel board, the unset jewels
			TestGame.Tap(h, 16, 3);
			TestGame.Tap(h, 16, 10);
			TestGame.Tap(h, 14, 5);
			h.Key("enter"); TestGame.Frames(h, 3);						// the pad takes over, the jewel picked up and set
			h.Key("enter"); TestGame.Frames(h, 5);
			h.Key("enter"); TestGame.Frames(h, 5);
			for (int k = 0; k < 4; k++) TestGame.Tap(h, 8, 10);		// back through the menus, the main menu closed
		}

		/// <summary>Jewel 63 bought at the arms shop and set on the hero, the fighter's battle (the shipped monsters 31 and
		/// 32): the jewel's skill 187 from the skill menu on the first enemy, guard until the second has used its own skill
		/// 187 on the hero, the healing item 3 on him, then auto plays the battle out.</summary>
		[Fact]
		public void CommandWindowButtonsReachTheirResults()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.TalkTo(h, TestGame.ArmsShop);
			Jewel(h);
			TestGame.Walk(h, "right", TestGame.Fighter - TestGame.ArmsShop);
			TestGame.Face(h, false);
			TestGame.Next(h, 1);									// "Fight!": the battle
			Turn(h);
			Assert.Equal(-1L, g.sys_button_key[20, 0]);				// an event battle shows no flee button
			TestGame.Tap(h, 16, 3);									// skill: its menu's jewel tab holds skill 187
			TestGame.Tap(h, 16, 5);
			Assert.Equal(new[] { 8, 187 }, new int[] { app.btl_pha, app.have_item_list[0] });
			TestGame.Tap(h, 20, 3);									// picked: the enemies, the first one chosen
			Assert.Equal(7, app.btl_pha);
			int sp = app.btl_chr_sp[0];
			TestGame.Tap(h, 19, 1);									// it again: used on it, its SP spent
			Assert.Equal(new[] { 4, 187, 1 }, new int[] { app.btl_pha, app.skillIdxSta, app.btl_tag_set_tbl[0] });
			Assert.Equal(sp - g.ace_shouhi_sp_get(app, 0, g.skill_data_tbl[187][0], 187), app.btl_chr_sp[0]);
			Assert.True(app.btl_chr_sp[0] < sp);
			Turn(h);
			Assert.Equal(new[] { 0, 30 }, new[] { app.btl_chr_hp[1], app.btl_chr_hp[2] });	// the skill's damage

			int hp = 0, skill = 0;
			for (int n = 0; skill == 0 && n < 60; n++) {				// guard until the enemy has used its skill (half its turns, drawn)
				TestGame.Tap(h, 14, 1);
				Assert.Equal(new[] { 1, 5 }, new[] { app.btl_chr_flg[0] & 1, app.btl_pha });
				for (int f = 0; app.btl_pha != 2 && f < 2000; f++) {
					if (app.btl_pha == 4 && app.btl_act_que_tbl[0] == 2 && app.btl_com_dat == 2 && skill == 0) {
						skill = app.skillIdxSta;
						hp = app.btl_chr_hp[0];
					}
					h.Frame();
				}
				TestGame.Frames(h, 10);
			}
			Assert.Equal(187, skill);
			Assert.True(app.btl_chr_hp[0] < hp);						// it hit the hero

			hp = app.btl_chr_hp[0];
			TestGame.Tap(h, 15, 3);									// item: the held items, item 3 first
			TestGame.Tap(h, 19, 3);									// picked: the members, the hero chosen
			Assert.Equal(new[] { 6, 3 }, new int[] { app.btl_pha, app.have_item_list[0] });
			TestGame.Tap(h, 14, 1);									// him again: used
			Assert.Equal(4, (int)app.scr_flg[663]);					// five held, one used
			Turn(h);
			Assert.True(app.btl_chr_hp[0] > hp);						// its heal

			TestGame.Tap(h, 18, 1);									// auto: no more input
			Assert.True(app.btl_auto_flg);
			for (int n = 0; app.btl_pha != 19 && n < 3000; n++) h.Frame();
			Assert.Equal(new[] { 19, 0 }, new[] { app.btl_pha, app.btl_chr_hp[2] });
		}

		/// <summary>A random battle in the first map's band: guarded until hurt, the flee button, yes, back on the field with
		/// nothing won and the battle's HP.</summary>
		[Fact]
		public void FleeLeavesAFieldBattle()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int gold = g.sint_get(app, app.scr_hensu, 308);
			Encounter(h);
			for (int n = 0; app.btl_chr_hp[0] == app.btl_chr_hp_max[0] && n < 40; n++) {	// guard until hurt
				TestGame.Tap(h, 14, 1);
				Turn(h);
			}
			Assert.True(app.btl_chr_hp[0] < app.btl_chr_hp_max[0]);
			TestGame.Tap(h, 20, 3);									// flee: its window
			Assert.Equal(49, app.btl_pha);
			TestGame.Tap(h, 18, 1);									// yes
			Assert.Equal(8, app.btl_chr_flg[0] & 24);					// escaped
			int hp = app.btl_chr_hp[0];
			for (int n = 0; app.gamPha != 13 && n < 300; n++) h.Frame();
			Assert.Equal(13, app.gamPha);
			Assert.Equal(hp, g.chr_para_get(app, app.scr_hensu[1050], 6));	// the battle's HP kept
			Assert.Equal(gold, g.sint_get(app, app.scr_hensu, 308));
		}

		/// <summary>The second map's band holds the shipped monster 33, too strong for a new party: of its single hits, each
		/// taken guarded is smaller than each taken unguarded, and a plain (not critical) one guarded is half of a plain one
		/// unguarded; the party is wiped out, and the game-over menu's retry starts the battle again.</summary>
		[Fact]
		public void GuardHalvesAHitAndAWipedOutPartyRetries()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			TestGame.Walk(h, "right", 3);							// the warp to the second map
			TestGame.Frames(h, 60);
			Assert.Equal(1, (int)app.scr_hensu[300]);
			Encounter(h);
			Assert.Equal(new[] { 1, 999 }, new[] { (int)app.btl_emy_max, app.btl_chr_hp[1] });
			int[] most = { 0, 0 }, least = { 999, 999 }, plain = { 0, 0 };	// of the hits taken guarded [0] and unguarded [1]
			for (int n = 0; app.gamPha == 34 && n < 60; n++) {			// guard until hit, then attack, until wiped out
				TestGame.Tap(h, most[0] == 0 ? 14 : 17, 1);
				int hp = 0, k = -1;
				bool cri = false;
				for (int f = 0; app.gamPha == 34 && app.btl_pha != 2 && f < 2000; f++) {
					if (k < 0 && app.btl_pha == 4 && app.btl_act_que_tbl[0] >= app.btl_ply_max) {	// the monster's turn: one hit
						hp = app.btl_chr_hp[0];
						k = (app.btl_chr_flg[0] & 1) != 0 ? 0 : 1;
						cri = false;
					}
					if (k >= 0) cri |= (app.other_flg & SYS_KEY_BUTTON_ON) != 0;	// atk_hit_chk's critical
					if (k >= 0 && app.btl_pha == 5) {
						int d = hp - app.btl_chr_hp[0];
						if (d > 0 && app.btl_chr_hp[0] > 0) {				// a hit (not a miss) that the HP left does not cap
							most[k] = System.Math.Max(most[k], d);
							least[k] = System.Math.Min(least[k], d);
							if (!cri) plain[k] = d;
						}
						k = -1;
					}
					h.Frame();
				}
				TestGame.Frames(h, 10);
			}
			Assert.True(most[0] > 0 && most[0] < least[1]);				// guarded below unguarded, criticals included
			if (plain[0] > 0 && plain[1] > 0) Assert.Equal(plain[1] >> 1, plain[0]);	// the guard's half
			for (int n = 0; app.gamPha != 39 && n < 100; n++) h.Frame();
			TestGame.Frames(h, 10);
			Assert.Equal(0, app.btl_chr_hp[0]);
			TestGame.Tap(h, 15, 2);									// retry: picked, then decided
			TestGame.Tap(h, 15, 2);
			TestGame.Frames(h, 3);
			Assert.Equal(2, (int)app.q_active2);
			TestGame.Tap(h, 14, 2);									// yes: picked, then decided
			TestGame.Tap(h, 14, 2);
			for (int n = 0; app.gamPha == 39 && n < 100; n++) h.Frame();
			Turn(h);
			Assert.Equal(new[] { 20, 999 }, new[] { app.btl_chr_hp[0], app.btl_chr_hp[1] });	// the battle from its start
		}
	}
}
