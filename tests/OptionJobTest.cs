using UnityEngine;
using Xunit;

public partial class gameSystem
{
	/// <summary>The option rows, the first start's intro and consent, and the share, driven with their own keys.</summary>
	public class OptionJobTest
	{
		/// <summary>The option screen from the field's main menu: the system icon, then its option entry.</summary>
		internal static Host FieldOptions(out GameLib app, Host h = null)
		{
			h = h ?? TestGame.MainMenu();
			app = h.game.gameLibWork;
			TestGame.Tap(h, 21, 5);				// system icon
			TestGame.Tap(h, 17, 5);				// its option entry (3): the first tap selects, the second opens
			TestGame.Tap(h, 17, 10);
			Assert.Equal("menu_option_ctrl", TestGame.Top(h.game));
			return h;
		}

		/// <summary>An option row's key: the first tap picks the row, the second changes its value.</summary>
		internal static void Change(Host h, int key)
		{
			TestGame.Tap(h, key, 3);
			TestGame.Tap(h, key, 3);
		}

		[Fact]
		public void EachOptionRowChangesTheSettingItsReadersUse()
		{
			GameLib app;
			Host h = FieldOptions(out app);
			sbyte[] s = app.sys_save;
			Assert.Equal(new[] { 1, 0, 1, 1 }, new int[] { s[3], s[KEY_DIR_4], s[KEY_DIR_SHARP], s[KEY_DIR_11] });
			Change(h, KEY_DIR_2);					// row 0: vibration off
			Change(h, KEY_DIR_2 + 1);				// row 1: touch slots by position
			Change(h, KEY_DIR_2 + 2);				// row 2: analytics off
			Change(h, KEY_DIR_2 + 3);				// row 3: difficulty Normal -> Hard
			Assert.Equal(new[] { 0, 1, 0, 2 }, new int[] { s[3], s[KEY_DIR_4], s[KEY_DIR_SHARP], s[KEY_DIR_11] });
			TestGame.Tap(h, 13, 20);				// next page: the volume bars and row 6
			Change(h, KEY_DIR_2 + 2);				// row 6: battle effects off
			Assert.Equal(0, s[KEY_DIR_8]);
			TestGame.Tap(h, 13, 20);				// the last page: key display, settings, share
			Assert.Equal(8, app.selOpt);
			TestGame.Tap(h, KEY_DIR_2, 3);			// row 8, where the cursor starts: key display 0 -> 1
			Assert.Equal(1, s[KEY_DIR_14]);
			Change(h, KEY_DIR_2 + 2);				// row 10: share on
			Assert.Equal(1, s[72]);
			Assert.True(Binding.AnalyticsOn);
			TestGame.Tap(h, 8, 10);				// back: the settings are taken up
			Assert.Equal("menu_sys_ctrl", TestGame.Top(h.game));
			Assert.Equal(2, app.scr_flg[140]);		// the battles' difficulty
			Assert.False(Binding.AnalyticsOn);
		}

		[Fact]
		public void KeyDisplayChangesWhatTheFieldDraws()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			gameSystem g = h.game;
			Assert.False(Draws(g, g.shared_data.sys_tex_font[2]));
			TestGame.Tap(h, 8, 12);				// the menu button
			GameLib app;
			FieldOptions(out app, h);
			TestGame.Tap(h, 13, 20);
			TestGame.Tap(h, 13, 20);
			TestGame.Tap(h, KEY_DIR_2, 3);			// key display 0 -> 1 -> 2: the on-screen pad
			TestGame.Tap(h, KEY_DIR_2, 3);
			Assert.Equal(2, app.sys_save[KEY_DIR_14]);
			TestGame.Tap(h, 8, 10);				// back to the system menu, then the field
			TestGame.Tap(h, 8, 10);
			TestGame.Tap(h, 8, 15);
			Assert.Equal(0, app.mnuFlg);
			Assert.True(Draws(g, g.shared_data.sys_tex_font[2]));
		}

		[Fact]
		public void DifficultyIsRefusedOnTheTitle()
		{
			string dir;
			Host h = TestGame.Title(out dir);
			GameLib app = h.game.gameLibWork;
			TestGame.Tap(h, 10, 30);				// press to start
			TestGame.Tap(h, 17, 5);				// Option
			TestGame.Tap(h, 17, 10);
			Assert.Equal(KEY_DIR_5, app.gamPha);
			int lv = app.sys_save[KEY_DIR_11];
			Change(h, KEY_DIR_2 + 3);				// difficulty: refused here
			Assert.Equal(3, app.selOpt);
			Assert.Equal(lv, app.sys_save[KEY_DIR_11]);
			Change(h, KEY_DIR_2 + 1);				// the row above it changes
			Assert.Equal(1, app.sys_save[KEY_DIR_4]);
			TestGame.Tap(h, 8, 30);				// back to the title
			Assert.Equal(7, app.gamPha);
			Assert.Equal(lv, app.sys_save[KEY_DIR_11]);
		}

		[Fact]
		public void FreshInstallStartsWithTheOptionDefaultsAndKeepsThem()
		{
			string dir;
			Host h = TestGame.Title(out dir);
			sbyte[] s = h.game.gameLibWork.sys_save;
			// the reset's values: volumes 40 and 60, vibration, text speed, battle effects, encounters 2, mini map,
			// the pad's transparency 100
			int[] defaults = { 40, 60, 1, 1, 1, 2, 1, 100 };
			Assert.Equal(defaults, new int[] { s[2], s[KEY_DIR_12], s[3], s[6], s[KEY_DIR_8], s[KEY_SENSOR_INIT], s[65], s[KEY_DIR_30] });
			Assert.Equal(0.4f, h.game.shared_data.sound_main_vol);

			Host h2 = TestGame.New(dir);			// a later start reads them from its record
			TestGame.Frames(h2, 2);
			s = h2.game.gameLibWork.sys_save;
			Assert.Equal(defaults, new int[] { s[2], s[KEY_DIR_12], s[3], s[6], s[KEY_DIR_8], s[KEY_SENSOR_INIT], s[65], s[KEY_DIR_30] });
			AudioSource[] ch = GameObject.Find("SndDrv").GetComponents<AudioSource>();
			Assert.Equal(new[] { 0.4f, 0.6f }, new[] { ch[0].volume, ch[1].volume });	// music, sound effects
		}

		[Fact]
		public void TheIntroAndTheConsentShowUntilAnsweredAndKeepTheAnswer()
		{
			string dir = TestGame.NewDir();
			Host h = TestGame.New(dir);
			TestGame.Frames(h, 15);
			Assert.Equal(61, h.game.gameLibWork.gamPha);	// a first start closed at the download prompt
			h = TestGame.New(dir);				// the next start: the download, then the intro and the consent
			GameLib app = h.game.gameLibWork;
			TestGame.Frames(h, 15);
			h.Tap(480, 302);					// device memory
			TestGame.Frames(h, 150);
			h.Tap(480, 220);					// "Start game"
			TestGame.Frames(h, 135);
			Assert.Equal(79, app.gamPha);			// the intro
			h.Tap(480, 320);
			TestGame.Frames(h, 15);
			Assert.Equal(111, app.gamPha);		// the analytics consent
			TestGame.Tap(h, 14, 60);				// the first choice: no
			Assert.Equal(7, app.gamPha);			// the title
			Assert.Equal(new[] { 0, 1 }, new int[] { app.sys_save[KEY_DIR_SHARP], app.sys_save[KEY_DIR_MOVE] });
			Assert.False(Binding.AnalyticsOn);

			Host h2 = TestGame.New(dir);			// the next start: straight to the title
			app = h2.game.gameLibWork;
			TestGame.Frames(h2, 60);
			Assert.Equal(7, app.gamPha);
			Assert.Equal(0, app.sys_save[KEY_DIR_SHARP]);
			Assert.False(Binding.AnalyticsOn);
		}

		[Fact]
		public void ShareOptionShowsTheShareButtonAndAShareGivesTheDaysPointsOnce()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app;
			Assert.Equal(-1L, g.sys_button_key[KEY_DIR_20, 0]);	// no share button while the option is off
			FieldOptions(out app, h);
			TestGame.Tap(h, 13, 20);
			TestGame.Tap(h, 13, 20);
			Change(h, KEY_DIR_2 + 2);				// row 10: share on
			TestGame.Tap(h, 8, 10);				// back to the system menu, then the icons
			TestGame.Tap(h, 8, 10);
			Assert.Equal(KEY_DIR_18, app.mnuFlg);
			int urls = Application.openedURLs.Count;
			TestGame.Tap(h, KEY_DIR_20, 10);			// the share button
			Assert.Equal(2, g.twitter_req_stat);
			TestGame.Tap(h, 15, 5);				// "Tweet"
			Assert.Equal(0, g.twitter_req_stat);
			Assert.Equal(urls + 1, Application.openedURLs.Count);
			Assert.StartsWith("https://twitter.com/intent/tweet?", Application.openedURLs[urls]);
			Assert.Equal(10, g.kakin_dat_get(app));
			TestGame.Tap(h, KEY_DIR_20, 10);			// again the same day: the link opens, no more points
			TestGame.Tap(h, 15, 5);
			Assert.Equal(urls + 2, Application.openedURLs.Count);
			Assert.Equal(10, g.kakin_dat_get(app));
		}

		/// <summary>Whether the last frame's 2D layers hold the texture.</summary>
		static bool Draws(gameSystem g, int tex)
		{
			for (int i = 1; i < 7; i++) {
				if (!g.gobj2d_tbl[i].activeSelf) continue;
				foreach (Material m in g.gobj2d_tbl[i].GetComponent<MeshRenderer>().materials) {
					if (m != null && m.mainTexture == g.tex_tbl[tex]) return true;
				}
			}
			return false;
		}
	}
}
