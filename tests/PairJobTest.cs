using Xunit;

public partial class gameSystem
{
	/// <summary>Pair input from a new game: after the elder's story step the companion joins behind the hero, and the
	/// fighter's battle (the shipped monsters 31 and 32) takes the front member's command, then the partner's.</summary>
	public class PairJobTest
	{
		/// <summary>The hero's skill kept through its target choice passes the input to the companion (with the HP of its
		/// row), whose return button brings back the hero's; the hero's attack kept, the companion's "with the first
		/// action" completes the pair: the companion's hit, then the hero's, fell the enemy (unless the hero's misses); then
		/// auto wins the battle with the pair.</summary>
		[Fact]
		public void PairInputReachesThePairsActionAndAutoRunsOn()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Story(h, true);
			TestGame.Walk(h, "right", TestGame.ArmsShop - TestGame.Friend);
			TestGame.Face(h, false);
			BattleCommandJobTest.Jewel(h);
			TestGame.Walk(h, "right", TestGame.Fighter - TestGame.ArmsShop);
			TestGame.Face(h, false);
			TestGame.Next(h, 1);									// "Fight!": the battle
			BattleCommandJobTest.Turn(h);
			int p = g.btl_area_chr_get(app, 3);						// the companion behind the hero
			Assert.Equal(new[] { 100, 6 }, new int[] { app.scr_hensu[20], app.scr_hensu[1050 + app.btl_chr_area[p]] });
			Assert.True(app.btl_chr_hp[p] > 0);
			TestGame.Tap(h, 16, 3);									// skill: 187 picked, the first enemy chosen and decided
			TestGame.Tap(h, 16, 5);
			TestGame.Tap(h, 20, 3);
			TestGame.Tap(h, 19, 1);
			Assert.Equal(new[] { 2, 1, p, 2, 187 }, new int[] { app.btl_pha, app.koudou_nyuuryoku_idx, app.btl_act_que_tbl[0], app.main_koudou_data[0, 1], app.main_koudou_data[0, 3] });
			TestGame.Frames(h, 10);
			TestGame.Tap(h, 8, 3);									// the return button: the hero's input again
			Assert.Equal(new[] { 2, 0, 0 }, new int[] { app.btl_pha, app.koudou_nyuuryoku_idx, app.btl_act_que_tbl[0] });
			TestGame.Frames(h, 10);
			TestGame.Tap(h, 17, 3);									// attack: kept, the companion's input
			Assert.Equal(new[] { 1, p, 3 }, new int[] { app.koudou_nyuuryoku_idx, app.btl_act_que_tbl[0], app.main_koudou_data[0, 1] });
			TestGame.Frames(h, 10);
			TestGame.Tap(h, 22, 1);									// with the first action: the pair attacks
			Assert.Equal(new[] { 4, 7 }, new int[] { app.btl_pha, app.main_koudou_data[1, 1] });
			int[] actors = { app.btl_act_que_tbl[0], -1 };
			bool hit = false;
			for (int n = 0, pha = 4; (actors[1] == -1 || app.btl_pha != 5) && n < 2000; n++) {
				h.Frame();
				if (app.btl_pha == 4 && pha != 4) {
					actors[1] = app.btl_act_que_tbl[0];
					hit = app.nor_atk_hit_flg[app.btl_tag_set_tbl[0]];	// atk_hit_chk's draw: not a miss
				}
				pha = app.btl_pha;
			}
			Assert.Equal(new[] { p, 0 }, actors);					// the companion's hit, then the hero's kept attack
			Assert.True(!hit || app.btl_chr_hp[2] == 0 || app.btl_chr_hp[3] == 0);	// which fells the enemy unless it misses
			Assert.DoesNotContain((short)p, app.btl_act_que_tbl[0..(app.btl_chr_max - app.btl_chr_death)]);
			BattleCommandJobTest.Turn(h);
			TestGame.Tap(h, 18, 1);									// auto: on to the battle's end
			for (int n = 0; app.gamPha == 34 && app.btl_pha != 19 && n < 6000; n++) h.Frame();
			Assert.Equal(new[] { 19, 0, 0 }, new[] { app.btl_pha, app.btl_chr_hp[2], app.btl_chr_hp[3] });
			Assert.True(app.btl_chr_hp[0] > 0 && app.btl_chr_hp[p] > 0);	// won, the pair alive
		}

		/// <summary>After the story step with no companion behind the hero, auto's kept command is carried out alone on
		/// each of his turns: the fighter's two monsters fall and the battle is won.</summary>
		[Fact]
		public void AutoWithNoPartnerRunsOn()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			TestGame.Story(h, false);
			TestGame.Walk(h, "right", TestGame.Fighter - TestGame.Elder);
			TestGame.Face(h, false);
			TestGame.Next(h, 1);
			BattleCommandJobTest.Turn(h);
			TestGame.Tap(h, 18, 1);									// auto
			for (int n = 0; app.gamPha == 34 && app.btl_pha != 19 && n < 6000; n++) h.Frame();
			Assert.Equal(new[] { 19, 0, 0 }, new[] { app.btl_pha, app.btl_chr_hp[1], app.btl_chr_hp[2] });
			Assert.True(app.btl_chr_hp[0] > 0);						// won, the hero alive
		}
	}
}
