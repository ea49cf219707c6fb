using System.IO;
using Xunit;

public partial class gameSystem
{
	/// <summary>Saving on the field and loading from the title of a new start on the same data folder.</summary>
	public class SaveJobTest
	{
		/// <summary>Two steps from the start (right, then down): the player stands off the map's start tile.</summary>
		static Host Walked(out string dir)
		{
			Host h = TestGame.Field(out dir);
			h.Key("right");
			TestGame.Frames(h, 10);
			h.Key("down");
			TestGame.Frames(h, 10);
			return h;
		}

		/// <summary>The game started again on the same folder, as after quitting: the title.</summary>
		static Host Restart(string dir)
		{
			Host h = TestGame.New(dir);
			TestGame.Frames(h, 165);
			Assert.Equal(7, h.game.gameLibWork.gamPha);
			return h;
		}

		/// <summary>The player where the save was made: map, tile position, facing, the step count.</summary>
		static void AssertBack(Host h, int map, int x, int y, int muki, int steps)
		{
			GameLib app = h.game.gameLibWork;
			int p = app.plyIdx;
			Assert.Equal(KEY_DIR_SC_DN, app.gamPha);
			Assert.Equal(map, app.scr_hensu[299]);
			Assert.Equal(new[] { x, y, muki }, new int[] { app.gchr_x[p], app.gchr_y[p], app.gchr_muki[p] });
			Assert.Equal(steps, h.game.sint_get(app, app.scr_hensu, 1097));
			Assert.NotEqual(0, h.game.shared_data.crack_flg);		// the copy stays not genuine:
			Assert.Equal(1, app.scr_flg[29]);			// the load marks the data so
		}

		[Fact]
		public void WalkingQuickSavesAndContinueResumesThere()
		{
			string dir;
			Host h = Walked(out dir);
			GameLib app = h.game.gameLibWork;
			int p = app.plyIdx;
			Assert.Equal(1, h.game.quick_save_chk(app));
			int x = app.gchr_x[p], y = app.gchr_y[p], muki = app.gchr_muki[p];
			Assert.Equal(new[] { 915, 915 }, new[] { x, y });
			int steps = h.game.sint_get(app, app.scr_hensu, 1097);

			h = Restart(dir);
			TestGame.TapKey(h, KEY_DIR_12);		// Continue (the cursor starts on it once a quick save exists)
			TestGame.Frames(h, 30);
			AssertBack(h, 0, x, y, muki, steps);
			h.Key("down");					// and walks on from there, the way it faces
			TestGame.Frames(h, 10);
			Assert.Equal(y + 15, h.game.gameLibWork.gchr_y[p]);
		}

		/// <summary>Past 2^18 ms of play, a step's quick save keeps the play time as it is: under an hour, no hours.</summary>
		[Fact]
		public void PlayTimeOfFiveMinutesSurvivesTheQuickSave()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			TestGame.Frames(h, 8000);				// about 266 s of play at 30 frames a second
			TestGame.Walk(h, "right", 1);			// a step quick-saves the play time
			Assert.Equal(0, app.scr_hensu[284]);		// whole hours
			Assert.InRange(h.game.get_game_time(app), 262144L, 3600000L);
		}

		[Fact]
		public void SaveFromTheSystemMenuAndLoadItFromTheTitle()
		{
			string dir;
			Host h = Walked(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			int p = app.plyIdx;
			int x = app.gchr_x[p], y = app.gchr_y[p], muki = app.gchr_muki[p], steps = g.sint_get(app, app.scr_hensu, 1097);
			TestGame.TapKey(h, 8);				// the main menu
			TestGame.Frames(h, 12);
			TestGame.TapKey(h, 21);				// system
			TestGame.Frames(h, 10);
			Assert.Equal(7, app.selMnu);
			TestGame.TapKey(h, 14);				// save: the slot list, File 1 shown
			TestGame.Frames(h, 10);
			Assert.Equal(KEY_DIR_11, app.sys_menu_pha);
			TestGame.TapKey(h, KEY_DIR_4);			// "Save" on File 1
			TestGame.Frames(h, 10);
			Assert.Equal(KEY_DIR_12, app.sys_menu_pha);
			TestGame.TapKey(h, KEY_DIR_4);			// yes
			TestGame.Frames(h, 10);
			Assert.Equal(KEY_DIR_13, app.sys_menu_pha);	// saved
			Assert.True(File.Exists(Path.Combine(dir, "savedata2")));
			TestGame.TapKey(h, 14);				// the notice closes
			TestGame.Frames(h, 10);
			Assert.Equal(KEY_DIR_11, app.sys_menu_pha);
			Assert.NotEqual(0, app.sav_tmp_dat[0][0]);	// File 1 now holds data
			for (int i = 0; i < 3; i++) {			// back out of the menus and walk on: the quick save moves on
				TestGame.TapKey(h, 8);
				TestGame.Frames(h, 15);
			}
			Assert.Equal(0, app.mnuFlg);
			Assert.Equal(0, g.admob_show_interstitial_flg);	// the interstitial asked for on leaving the save menu was reported closed
			h.Key("right");
			TestGame.Frames(h, 10);
			Assert.Equal(x + 15, app.gchr_x[p]);

			h = Restart(dir);
			app = h.game.gameLibWork;
			Assert.Equal(1, app.ttlDsp);			// Load Game is offered
			TestGame.TapKey(h, KEY_DIR_2);			// Load Game: the first tap selects, the second decides
			TestGame.Frames(h, 3);
			TestGame.TapKey(h, KEY_DIR_2);
			TestGame.Frames(h, 10);
			Assert.Equal(KEY_DIR_7, app.sys_menu_pha);	// the slot list to load from
			TestGame.TapKey(h, KEY_DIR_4);			// "Load" on File 1
			TestGame.Frames(h, 10);
			TestGame.TapKey(h, KEY_DIR_4);			// yes
			TestGame.Frames(h, 30);
			AssertBack(h, 0, x, y, muki, steps);
		}
	}
}
