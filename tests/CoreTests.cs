/*
 * Starts the game on fresh and reused save directories, changes the static screen size, and calls
 * the packing, file, trigonometry, level-stat, option, analytics and day-check methods directly.
 * State carries between starts through the save files in the directory from TestGame. The screen
 * test restores the static Screen size in its finally block.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public partial class gameSystem
{
	/// <summary>Start-up, screen, saving, packing, maths, level stats.</summary>
	public class CoreTests
	{
		[Fact]
		public void FreshInstallWritesItsRecordsOnceAndLaterStartsKeepOneSeed()
		{
			string dir = TestGame.NewDir();
			// All three hosts share dir, so the second and third starts see the files the first
			// one wrote.
			Host h = TestGame.New(dir);
			TestGame.Frames(h, 2);
			GameLib app = h.game.gameLibWork;
			Assert.Equal(60, app.gamPha);
			Assert.Equal(1, File.ReadAllBytes(Path.Combine(dir, "savedata0"))[0]);
			Assert.Equal(1, app.kakin_hensu[2]);
			Assert.Equal(0, h.game.kakin_dat_get(app));
			Assert.Equal(0, h.game.bdat_get(app, app.sys_save, 110, 4));		// no seed on the fresh path

			// Only this second start on the same files creates the seed. It is read back from byte
			// 110 of savedata0 as a four-byte word.
			Host h2 = TestGame.New(dir);
			TestGame.Frames(h2, 2);
			int seed = h2.game.bdat_get(app, h2.game.gameLibWork.sys_save, 110, 4);
			Assert.NotEqual(0, seed);
			Assert.Equal(seed, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(dir, "savedata0")), 110));

			Host h3 = TestGame.New(dir);
			TestGame.Frames(h3, 2);
			Assert.Equal(seed, h3.game.bdat_get(app, h3.game.gameLibWork.sys_save, 110, 4));
			// The stored seed also seeds srnd_x[1]. The two are compared as uint so that a
			// negative seed still matches.
			Assert.Equal((uint)seed, (uint)h3.game.gameLibWork.srnd_x[1]);
		}

		[Fact]
		public void ScreenSizeKeepsTheDesignAreaAndWidensOneAxis()
		{
			gameSystem g = TestGame.Started(out _).game;
			try {
				Screen.width = 1920; Screen.height = 1080;
				g.set_screen_size();
				// 1920x1080 is wider than 960x640, so the height stays 640 and the width becomes
				// 640 * 1920 / 1080 = 1137. The offset is (1137 - 960) / 2 = 88.
				Assert.Equal(new[] { 1137, 640, 88, 0 }, new[] { g.screen_width, g.screen_height, g.screen_ofx, g.screen_ofy });
				Assert.Equal(88f, g.draw_ofx);
				g.sys_key_req(30, 10, 10, 20, 20, 0, 0);
				Assert.NotEqual(-1L, g.sys_button_key[30, 0]);
				g.sys_key_req(-2, -1, -1, -1, -1, 0, 0);		// the frame's mark and release
				g.sys_key_req(-3, -1, -1, -1, -1, 0, 0);
				Assert.Equal(-1L, g.sys_button_key[30, 0]);		// released, not moved by the offset
				Screen.width = 1024; Screen.height = 768;
				g.set_screen_size();
				// 1024x768 is narrower, so the width stays 960 and the height becomes 960 * 768 /
				// 1024 = 720. The vertical offset is (720 - 640) / 2 = 40.
				Assert.Equal(new[] { 960, 720, 0, 40 }, new[] { g.screen_width, g.screen_height, g.screen_ofx, g.screen_ofy });
				Assert.Equal(40f, g.draw_ofy);
			}
			finally {
				// Screen.width and Screen.height are static, so the design size is put back for
				// the other tests.
				Screen.width = 960; Screen.height = 640;
				g.set_screen_size();
			}
		}

		[Fact]
		public void SavedWordsPackLowByteFirst()
		{
			gameSystem g = TestGame.Bare();
			sbyte[] b = new sbyte[8];
			g.bdat_set(null, b, 1, 0x1234, 2);
			// Two bytes are written from index 1, low first: 0x34, then 0x12.
			Assert.Equal(new sbyte[] { 0, 0x34, 0x12, 0, 0, 0, 0, 0 }, b);
			Assert.Equal(0x1234, g.bdat_get(null, b, 1, 2));
			g.bdat_set(null, b, 0, -1, 2);
			Assert.Equal(65535, g.bdat_get(null, b, 0, 2));		// masked: never sign-extended below 4 bytes
			g.bdat_set(null, b, 4, -2, 4);
			Assert.Equal(-2, g.bdat_get(null, b, 4, 4));
			short[] s = { -1, -1, -1, 0 };
			Assert.Equal(-1, g.sint_get(null, s, 0));
			// s[2] = -1 is the low word and s[3] = 0 the high word, giving 0x0000FFFF = 65535. At
			// index 0 both words are -1, giving -1.
			Assert.Equal(65535, g.sint_get(null, s, 2));
			// 0x12345 splits into the low word 0x2345 and the high word 1.
			g.sint_set(null, s, 0, 0x12345);
			Assert.Equal(new short[] { 0x2345, 1 }, new[] { s[0], s[1] });
		}

		[Fact]
		public void RecordsRoundTripThroughTheirFiles()
		{
			string dir;
			gameSystem g = TestGame.Started(out dir).game;
			GameLib app = g.gameLibWork;
			sbyte[] buf = new sbyte[300];
			Assert.Equal(-1, g.data_idx_load(app, buf, 9, 300));		// no such record
			sbyte[] data = new sbyte[300];
			// (sbyte)(i * 7) wraps around. The pattern differs from byte to byte, so a shifted
			// read would fail.
			for (int i = 0; i < data.Length; i++) data[i] = (sbyte)(i * 7);
			Assert.Equal(300, g.data_idx_save(app, data, 9, 0, 300));
			Assert.Equal(300, g.data_idx_load(app, buf, 9, 300));
			Assert.Equal(data, buf);
			g.data_idx_save(app, new sbyte[10], 9, 0, 10);			// opened without truncating
			Assert.Equal(300, new FileInfo(Path.Combine(dir, "savedata9")).Length);
			Assert.Equal(300, g.data_idx_load(app, new sbyte[400], 9, 400));	// a longer ask reads what is there

			short[] s = { 0x1234, -2 };
			g.data_idx_save_short(app, s, 8, 0, 2);
			// Each short is written low byte first: 0x1234 gives 34 12, and -2 gives FE FF.
			Assert.Equal(new byte[] { 0x34, 0x12, 0xFE, 0xFF }, File.ReadAllBytes(Path.Combine(dir, "savedata8")));
			short[] back = new short[2];
			Assert.Equal(2, g.data_idx_load_short(app, back, 8, 4));
			Assert.Equal(s, back);
		}

		[Fact]
		public void SinAndCosWrapOnceAndTakeTheSignFromTheHalfTurn()
		{
			gameSystem g = TestGame.Bare();
			// Results are fixed point with 65536 as 1.0, so sin 150 = 0.5 gives 32768.
			Assert.Equal(65536, g.sin_get(90));
			Assert.Equal(32768, g.sin_get(150));
			Assert.Equal(-65536, g.sin_get(270));
			Assert.Equal(-65536, g.sin_get(-90));
			Assert.Equal(g.sin_get(10), g.sin_get(370));
			Assert.Equal(-32768, g.cos_get(120));		// 90 - 120 = -30, then 330
			Assert.Equal(65536, g.cos_get(0));
		}

		[Fact]
		public void LevelStatsScaleByRankAddTheFlatAmountAndStepPast99()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			app.scr_hensu[KEY_DIR_6] = 0;
			Assert.Equal(25, g.lv_base_data_get(app, 0, 3, 0));		// 20 * 129 / 100
			Assert.Equal(39, g.lv_base_data_get(app, 3, 1, 0));		// 18 * 108 / 100 + 20
			Assert.Equal(67, g.lv_base_data_get(app, 1, 1, 99));		// 56 * 108 / 100 + 1 * 7
			Assert.Equal(74, g.lv_base_data_get(app, 1, 1, 100));
			Assert.Equal(g.stat_tbl[98][2] + 2 * 2, g.lv_base_data_get(app, 2, 0, 100));
			app.scr_hensu[KEY_DIR_6] = 92;
			Assert.Equal(12, g.lv_base_data_get(app, 0, 3, 0));		// stat 0 halved, rounding down
		}

		[Fact]
		public void OptionPageTabsOpenThePagesTheRowsFill()
		{
			GameLib app;
			Host h = OptionJobTest.FieldOptions(out app);
			// pages rounds up: 9 rows make (9 + 3) / 4 = 3 pages.
			int pages = (opt_dat_idx.Length + 3) / 4;
			for (int j = pages - 1; j >= 0; j--) {
				// With 3 pages, tab 0 is at x 444 and tab 2 at x 516. Taps count y from the
				// bottom, hence 640 minus the layout's 141.
				h.Tap(480 - (pages - 1) * 18 + j * 36, 640 - 141);		// tab j's centre, as page_window_draw lays them out
				TestGame.Frames(h, 20);
				// Page j starts at row 4 * j.
				Assert.Equal(4 * j, app.selOptSta);
			}
		}

		[Fact]
		public void DifficultyRowStepsThroughTheFourLevelsAndIsRefusedInBattle()
		{
			GameLib app;
			Host h = OptionJobTest.FieldOptions(out app);
			app.btl_jump = 1;					// the option screen opened from a battle
			// While btl_jump is set, the change is refused and the level stays at 1.
			OptionJobTest.Change(h, KEY_DIR_2 + 3);
			Assert.Equal(1, app.sys_save[KEY_DIR_11]);
			app.btl_jump = 0;
			foreach (int lv in new[] { 2, 3, 0, 1 }) {		// Hard, Expert, Easy, Normal
				TestGame.Tap(h, KEY_DIR_2 + 3, 3);
				Assert.Equal(lv, app.sys_save[KEY_DIR_11]);
			}
		}

		[Fact]
		public void AnalyticsSendOnlyWhileTheConsentSaysYes()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			app.sys_save[KEY_DIR_SHARP] = 1;
			g.analytics_setting(app);
			// The count is read first because earlier starts may already have sent events.
			int n = Binding.AnalyticsSent.Count;
			g.analytics_send_idx(app, 70, 1L);
			Assert.Equal(n + 1, Binding.AnalyticsSent.Count);
			app.sys_save[KEY_DIR_SHARP] = 0;		// no: nothing is sent, though the SDK is still on
			g.analytics_send_idx(app, 70, 1L);
			Assert.Equal(n + 1, Binding.AnalyticsSent.Count);
			g.analytics_setting(app);
			// Applying the setting again with consent at 0 turns the SDK off.
			Assert.False(Binding.AnalyticsOn);
		}

		[Fact]
		public void TheShareDayCheckPassesOncePerCalendarDay()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			Assert.Equal(1, g.daily_chk(app, 1));		// no day stored: passes and stores today
			Assert.Equal(0, g.daily_chk(app, 1));
			DateTime y = DateTime.Now.AddDays(-1);
			// The stored day is kept as a two-byte year at 73, the month at 75 and the day at 76.
			// Writing yesterday there lets the check pass again.
			g.bdat_set(app, app.sys_save, 73, y.Year, 2);
			app.sys_save[75] = (sbyte)y.Month;
			app.sys_save[76] = (sbyte)y.Day;
			Assert.Equal(1, g.daily_chk(app, 0));		// a day later; mode 0 only looks
			Assert.Equal(1, g.daily_chk(app, 1));
			// The mode 1 call just above stored today, so looking again fails.
			Assert.Equal(0, g.daily_chk(app, 0));
		}
	}
}
