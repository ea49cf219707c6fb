using UnityEngine;
using Xunit;

public partial class gameSystem
{
	/// <summary>The back key's quit dialog, sign-in and achievements on the records screen, and the map's banner ad.</summary>
	public class SystemJobTest
	{
		/// <summary>The quit dialog's buttons: key 15 (No) holds the cursor when it opens; key 14 (Yes) takes a tap
		/// to move the cursor onto it and one to confirm.</summary>
		const int DialogYes = 14, DialogNo = 15;

		[Fact]
		public void EscapeOnTheFieldOpensTheQuitDialogAndNoGoesBackToPlay()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			int p = app.plyIdx, x = app.gchr_x[p];
			h.Key("Escape");
			TestGame.Frames(h, 3);
			Assert.Equal(3, app.game_end_flg);			// the dialog is up
			TestGame.Tap(h, DialogNo, 3);
			Assert.Equal(0, app.game_end_flg);
			Assert.Equal(KEY_DIR_SC_DN, app.gamPha);
			h.Key("right");						// and the field goes on: a step
			TestGame.Frames(h, 3);
			Assert.Equal(x + 15, app.gchr_x[p]);
		}

		[Fact]
		public void YesInTheQuitDialogLeavesTheFieldForTheTitleAndQuitsFromTheTitle()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			h.Key("Escape");
			TestGame.Frames(h, 3);
			TestGame.Tap(h, DialogYes, 3);
			TestGame.Tap(h, DialogYes, 40);			// on the field Yes fades back to the title
			Assert.Equal(7, app.gamPha);
			Assert.Equal(0, app.game_end_flg);
			try {
				h.Key("Escape");
				TestGame.Frames(h, 3);
				TestGame.Tap(h, DialogYes, 3);
				TestGame.Tap(h, DialogYes, 2);			// on the title Yes ends the program
				Assert.True(Application.quitRequested);
			} finally {
				Glb.Wk.system_kill_flg = 0;			// the next test's game runs in this process
			}
		}

		[Fact]
		public void TheRecordsScreenSignsInAndShowsTheAchievements()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Story(h, false);				// the elder's story step opens the records
			TestGame.Menu(h);
			TestGame.Tap(h, 17, 10);				// records icon
			Assert.Equal("menu_rireki_ctrl", TestGame.Top(g));
			Assert.False(g.gc_isGameCenterAvailable());
			TestGame.Tap(h, KEY_DIR_30, 8);			// sign in
			Assert.True(Social.localUser.authenticated);
			Assert.True(g.gc_isGameCenterAvailable());
			Assert.Equal(1, app.sys_save[KEY_DIR_ANA_ALL]);	// the choice kept in the records
			int shown = Social.achievementsShown;
			TestGame.Tap(h, KEY_DIR_29, 10);			// the achievements button, shown once signed in
			Assert.Equal(shown + 1, Social.achievementsShown);
			Assert.Equal(0, g.game_center_access);
			Assert.Equal("menu_rireki_ctrl", TestGame.Top(g));
			h = TestGame.New(dir);					// a restart: signed in again
			TestGame.Frames(h, 2);
			Assert.True(h.game.gc_isGameCenterAvailable());
		}

		[Fact]
		public void WithAdsOnContinueLoadsTheMapAndRequestsTheBanner()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			h.Key("right");						// a step: the quick save Continue resumes
			TestGame.Frames(h, 10);
			h = TestGame.New(dir);
			TestGame.Frames(h, 165);
			GameLib app = h.game.gameLibWork;
			Assert.Equal(7, app.gamPha);
			// Ads on, as the game's event script switches them on (a variable set while flag 229 is up,
			// scr_hensu_set); no shipped script line does, and nothing else sets it: the one state the test sets.
			app.sys_save[70] = 1;
			int requests = ChartboostMain.GetInstance().bannerRequests;
			TestGame.TapKey(h, KEY_DIR_12);			// Continue
			TestGame.Frames(h, 30);
			Assert.Equal(KEY_DIR_SC_DN, app.gamPha);		// the map loaded
			Assert.Equal(requests + 1, ChartboostMain.GetInstance().bannerRequests);
			int p = app.plyIdx, x = app.gchr_x[p];
			h.Key("right");						// and walks on, the way it faces
			TestGame.Frames(h, 3);
			Assert.Equal(x + 15, app.gchr_x[p]);
		}
	}
}
