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

		/// <summary>The elder's story step raises flag 229 and writes its variable by the script's command: ads on. Talked
		/// to again he offers a reward video, which runs to the ad stand-in's answer: closed, never rewarded. With ads
		/// on, Continue's map load asks the stand-in for a banner and play goes on.</summary>
		[Fact]
		public void TheElderSwitchesAdsOnThenAVideoIsOfferedAndContinueRequestsTheBanner()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			Assert.Equal(0, app.sys_save[70]);
			TestGame.Story(h, false);
			Assert.Equal(new[] { 1, 1, 100 }, new int[] { app.scr_flg[229], app.sys_save[70], app.scr_hensu[KEY_DIR_6] });
			TestGame.Face(h, true);					// the elder again: the video's offer
			TestGame.Next(h, 10);
			Assert.Equal(2, app.scr_msg_wait);
			TestGame.Tap(h, 14, 1);					// yes: the video is asked for (58 = 1)
			for (int n = 0; app.scr_hensu[58] == 0 && n < 100; n++) h.Frame();
			TestGame.Frames(h, 3);
			Assert.Equal(3, app.scr_hensu[58]);			// the stand-in reports it closed: no reward
			TestGame.EndEvent(h);
			h.Key("right");						// a step: the quick save Continue resumes
			TestGame.Frames(h, 10);
			h = TestGame.New(dir);
			TestGame.Frames(h, 165);
			app = h.game.gameLibWork;
			Assert.Equal(7, app.gamPha);
			Assert.Equal(1, app.sys_save[70]);			// kept in the records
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
