using Xunit;

public partial class gameSystem
{
	/// <summary>Pair input from a new game: after the elder's story step the companion joins behind the hero, and a field
	/// battle takes the front member's command, then the partner's.</summary>
	public class PairJobTest
	{
		/// <summary>The hero's attack is kept and input passes to the companion (with the HP of its row), whose "with the
		/// first action" completes the pair, which attacks; the turn goes back to the hero; then auto plays the battle
		/// out with the pair.</summary>
		[Fact]
		public void PairInputReachesThePairsActionAndAutoRunsOn()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Story(h, true);
			TestGame.Walk(h, "down", 3);								// from beside the elder back to the start's row
			BattleCommandJobTest.Encounter(h);
			int p = g.btl_area_chr_get(app, 3);						// the companion behind the hero
			Assert.Equal(new[] { 100, 6 }, new int[] { app.scr_hensu[20], app.scr_hensu[1050 + app.btl_chr_area[p]] });
			Assert.True(app.btl_chr_hp[p] > 0);
			Assert.Equal(0, (int)app.btl_act_que_tbl[0]);
			TestGame.Tap(h, 17, 3);									// attack: kept, the companion's input
			Assert.Equal(new[] { 2, 1, p, 3 }, new int[] { app.btl_pha, app.koudou_nyuuryoku_idx, app.btl_act_que_tbl[0], app.main_koudou_data[0, 1] });
			TestGame.Tap(h, 8, 3);									// back: the hero's input again
			Assert.Equal(new[] { 2, 0, 0 }, new int[] { app.btl_pha, app.koudou_nyuuryoku_idx, app.btl_act_que_tbl[0] });
			TestGame.Frames(h, 10);
			TestGame.Tap(h, 17, 3);									// attack again
			Assert.Equal(p, (int)app.btl_act_que_tbl[0]);
			TestGame.Frames(h, 10);
			TestGame.Tap(h, 22, 1);									// with the first action: the pair attacks
			Assert.Equal(new[] { 4, 7 }, new int[] { app.btl_pha, app.main_koudou_data[1, 1] });
			for (int n = 0; app.btl_pha != 5 && n < 2000; n++) h.Frame();
			h.Frame();
			Assert.Equal(0, (int)app.koudou_nyuuryoku_idx);				// back to the hero, who is in the queue again
			Assert.Contains((short)0, app.btl_act_que_tbl);
			Assert.DoesNotContain((short)p, app.btl_act_que_tbl[0..(app.btl_chr_max - app.btl_chr_death)]);
			BattleCommandJobTest.Turn(h);
			Assert.Equal(0, (int)app.btl_act_que_tbl[0]);
			TestGame.Tap(h, 18, 1);									// auto: on to the battle's end
			for (int n = 0; app.gamPha == 34 && app.btl_pha != 19 && n < 6000; n++) h.Frame();
			Assert.True(app.btl_pha == 19 || app.gamPha != 34);
		}

		/// <summary>After the story step with no companion behind the hero, auto's kept command is carried out alone and the
		/// battle runs on to its end.</summary>
		[Fact]
		public void AutoWithNoPartnerRunsOn()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			TestGame.Story(h, false);
			TestGame.Walk(h, "left", 1);
			TestGame.Walk(h, "down", 3);
			BattleCommandJobTest.Encounter(h);
			TestGame.Tap(h, 18, 1);									// auto
			for (int n = 0; app.gamPha == 34 && app.btl_pha != 19 && n < 6000; n++) h.Frame();
			Assert.True(app.btl_pha == 19 || app.gamPha != 34);
		}
	}
}
