using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>A new game as the example plays it, through to the first map, where the player walks.</summary>
	public class FieldJobTest
	{
		[Fact]
		public void NewGameStandsThePlayerOnTheFirstMapAndInputMovesIt()
		{
			Host host = TestGame.New(TestGame.NewDir());
			GameLib app = host.game.gameLibWork;
			TestGame.Frames(host, 15);
			host.Tap(480, 302);				// first choice: device memory
			TestGame.Frames(host, 150);
			host.Tap(480, 220);				// "Start game"
			TestGame.Frames(host, 135);
			host.Tap(480, 320);				// the intro
			TestGame.Frames(host, 15);
			host.Tap(480, 70);				// the analytics consent: yes
			TestGame.Frames(host, 100);
			Assert.Equal(7, app.gamPha);			// the title
			host.Tap(483, 206);				// "New Game"
			TestGame.Frames(host, 30);
			Assert.Equal(113, app.gamPha);		// the terms asked first
			host.Tap(480, 70);				// "Agree"
			TestGame.Frames(host, 30);
			Assert.Equal(57, app.gamPha);			// difficulty
			host.Tap(356, 219);				// "Normal"
			TestGame.Frames(host, 40);
			Assert.Equal(13, app.gamPha);			// the field
			Assert.Equal(0, app.scr_hensu[299]);
			Assert.Equal(new[] { 30, 30 }, new int[] { app.map_size_x, app.map_size_y });
			for (int m = 0; m < KEY_DIR_24; m++) {
				Assert.Equal(host.game.otomon_next_lv[0], app.scr_hensu[3667 + m]);	// every companion's exp to its next level
				Assert.Equal(host.game.otomon_para_get(app, m, 1), host.game.sint_get2(app, app.scr_hensu, 4005 + m, 4043 + m));	// and full HP
			}

			int p = app.plyIdx;
			Assert.Equal(new[] { 900, 900 }, new int[] { app.gchr_x[p], app.gchr_y[p] });	// tile 15, 15 of the map's script
			int scr_x = app.scr_x;
			host.Key("right");
			TestGame.Frames(host, 2);
			Assert.Equal(915, (int)app.gchr_x[p]);		// one step
			Assert.Equal(900, (int)app.gchr_y[p]);
			Assert.Equal(scr_x + 15, app.scr_x);		// the map scrolls with the player

			// A tap two tiles below the player: the route search walks it there, tile by tile.
			int tx = app.gchr_x[p] - app.scr_x + 30, ty = app.gchr_y[p] + 120 - app.scr_y + 30;
			host.Tap(tx, 640 - ty);
			TestGame.Frames(host, 20);
			Assert.Equal(new[] { 900, 1020 }, new int[] { app.gchr_x[p], app.gchr_y[p] });
			Assert.Equal(13, app.gamPha);
		}

		/// <summary>Two tiles up from the start, the wall at tile 17, 13 stops the player walking right on tile 16.</summary>
		[Fact]
		public void AWallStopsThePlayer()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			int p = app.plyIdx;
			TestGame.Walk(h, "up", 2);
			TestGame.Walk(h, "right", 3);
			Assert.Equal(new[] { 960, 780 }, new int[] { app.gchr_x[p], app.gchr_y[p] });
			TestGame.Walk(h, "down", 1);								// below it the way is open
			TestGame.Walk(h, "right", 1);
			Assert.Equal(1020, (int)app.gchr_x[p]);
		}

		/// <summary>Three tiles down from the start lies the monsters' band (group 0): walking there starts a
		/// battle with the shipped monsters, which can be won and left back to the field.</summary>
		[Fact]
		public void WalkingAmongMonstersStartsARandomBattle()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			Assert.Equal(1, app.map_emy_flg);
			TestGame.Walk(h, "down", 3);
			Assert.Equal(0, app.map_emy_data[15][18]);
			int steps = 0;
			for (; app.gamPha == 13 && app.map_effect_mode == 0 && steps < 400; steps++) {
				h.Key("left");
				h.Frame();
			}
			Assert.True(steps > 4);										// not at once: the countdown runs first
			Assert.Equal(0, app.scr_hensu[317]);
			for (int n = 0; app.gamPha != 34 && n < 200; n++) h.Frame();
			Assert.True(app.btl_esc_flg);								// a random battle can be fled
			Assert.InRange(app.btl_emy_max, 1, 2);
			Assert.Equal(30, app.btl_chr_hp[app.btl_ply_max]);			// a shipped monster
			int gold = h.game.sint_get(app, app.scr_hensu, 308);
			TestGame.WinBattle(h);
			Assert.Equal(13, app.gamPha);
			Assert.Equal(gold + 10 * app.btl_emy_max, h.game.sint_get(app, app.scr_hensu, 308));
		}

		/// <summary>The rider (row 13, column 19) boards the party onto the land vehicle (flag 37 = 5). On it the
		/// party crosses the wall at tile 17, 13; it is left only where the code allows (map part 16, at tile
		/// 17, 15; not on the ground), and stays parked there.</summary>
		[Fact]
		public void TheRiderBoardsThePartyOntoTheLandVehicle()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			int p = app.plyIdx;
			TestGame.TalkTo(h, 19, true);
			TestGame.EndEvent(h);
			Assert.Equal(5, app.scr_flg[37]);
			TestGame.Walk(h, "left", 2);
			h.Key("enter");
			TestGame.Frames(h, 10);
			Assert.Equal(new[] { 5, 0 }, new int[] { app.scr_flg[37], app.scr_hensu[3] });	// not left on the ground
			TestGame.Walk(h, "down", 3);
			Assert.Equal(new[] { 1020, 900 }, new int[] { app.gchr_x[p], app.gchr_y[p] });	// over the wall
			h.Key("enter");
			TestGame.Frames(h, 3);
			Assert.Equal(40, app.scr_hensu[3]);						// landed: the script's event
			TestGame.EndEvent(h);
			Assert.Equal(new[] { 0, 1 }, new int[] { app.scr_flg[37], app.scr_flg[65] });
			Assert.Equal(new[] { 1020, 900 }, new int[] { app.scr_hensu[245], app.scr_hensu[246] });
			Assert.Equal(new[] { 43, 1020, 900 }, new int[] { app.gchr_image_num[3], app.gchr_x[3], app.gchr_y[3] });	// parked
			TestGame.Walk(h, "up", 3);
			Assert.Equal(840, (int)app.gchr_y[p]);						// on foot the wall stops the party again
		}
	}
}
