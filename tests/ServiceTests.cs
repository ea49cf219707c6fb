/*
 * Checks downloads and services: MD5 checks against stored check files, a failed download and its
 * retries through paint_sub, the version file, split files joined from parts, the XOR-kept point
 * balance, the locked title, the back key and achievement reporting. Run drains coroutines
 * synchronously and RunGameCenter steps the game-center control, both without frames.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Xunit;

public partial class gameSystem
{
	/// <summary>Download, file checks, the points balance and the licence check.</summary>
	public class ServiceTests
	{
		/// <summary>
		/// Calls MoveNext until the coroutine ends, ignoring what it yields, so a whole download
		/// finishes inside one test call.
		/// </summary>
		static void Run(IEnumerator e)
		{
			while (e.MoveNext()) { }
		}

		/// <summary>
		/// chk_md5 hashes the data file and compares it with the 16 bytes of the check file; a
		/// changed byte, a 15-byte check file or a missing data file fail. With
		/// data_download_hash_chk_flg set only existence counts, even of the short check file.
		/// </summary>
		[Fact]
		public void Md5CheckRefusesAWrongShortOrMissingCheckFile()
		{
			gameSystem g = TestGame.Bare();
			string dir = TestGame.NewDir();
			Directory.CreateDirectory(dir);
			string f = Path.Combine(dir, "d.bin"), hs = Path.Combine(dir, "d_hs.bin");
			File.WriteAllBytes(f, new byte[] { 1, 2, 3 });
			byte[] hash = MD5.HashData(new byte[] { 1, 2, 3 });
			File.WriteAllBytes(hs, hash);
			Assert.True(g.chk_md5(f, hs));
			hash[15] ^= 1;
			File.WriteAllBytes(hs, hash);
			Assert.False(g.chk_md5(f, hs));
			File.WriteAllBytes(hs, new byte[15]);
			Assert.False(g.chk_md5(f, hs));
			Assert.False(g.chk_md5(f + "x", hs));
			g.data_download_hash_chk_flg = 1;		// then two existing files are enough
			Assert.True(g.chk_md5(f, hs));
		}

		[Fact]
		public void AMissingServerFileFailsTheDownloadWithFlag2()
		{
			string dir;
			gameSystem g = TestGame.Started(out dir).game;
			// GAME_SERVER_DIR points to an empty directory so that the server file is missing; it
			// is restored in finally because environment variables are process-wide.
			string old = Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
			string empty = TestGame.NewDir();
			Directory.CreateDirectory(empty);
			Environment.SetEnvironmentVariable("GAME_SERVER_DIR", empty);
			try {
				g.data_download_idx = 0;
				g.data_download_tbl[0] = 3;
				g.data_download_end_flg = 0;
				g.data_download_progress_add = 40;
				Run(g.coroutine_data_download(g.gameLibWork));
				// A failure sets the end flag to 2, clears the progress step and writes no check
				// file for entry 3.
				Assert.Equal(2, g.data_download_end_flg);
				Assert.Equal(0, g.data_download_progress_add);
				Assert.False(File.Exists(Path.Combine(dir, "data03_hs.bin")));
				g.data_download_end_flg = 0;
				Run(g.coroutine_data_chk(g.gameLibWork));
				Assert.Equal(2, g.data_download_end_flg);
			}
			finally {
				Environment.SetEnvironmentVariable("GAME_SERVER_DIR", old);
			}
		}

		[Fact]
		public void AFailedFileIsRetriedAndTheFourthFailureOpensTheErrorScreen()
		{
			gameSystem g = TestGame.Title(out _).game;
			GameLib app = g.gameLibWork;
			app.gamPha = 61;
			app.gamMod = 28;
			g.data_download_max = 1;
			g.data_download_idx = 0;
			g.data_download_tbl[0] = 3;
			g.data_download_retry_cnt = 0;
			g.data_download_end_flg = 2;
			// In phase 61, mode 28, a failed file with fewer than three retries counts one retry,
			// asks for coroutine 3 and clears the flag, staying in the mode.
			g.paint_sub(app);
			Assert.Equal(new[] { 1, 3, 0, 28 }, new[] { g.data_download_retry_cnt, g.coroutine_make_flg, g.data_download_end_flg, app.gamMod });
			g.coroutine_make_flg = 0;
			g.data_download_retry_cnt = 3;
			g.data_download_end_flg = 2;
			// With three retries spent, the next failure leaves for KEY_DIR_16, keeps 28 in
			// gamModBack to return to and starts no coroutine.
			g.paint_sub(app);
			Assert.Equal(KEY_DIR_16, app.gamMod);
			Assert.Equal(28, app.gamModBack);
			Assert.Equal(0, g.coroutine_make_flg);
		}

		[Fact]
		public void VersionFileIsRewrittenOnlyWhenItDiffersAndAFailedCompareGives3()
		{
			gameSystem g = TestGame.Bare();
			string dir = TestGame.NewDir();
			Directory.CreateDirectory(dir);
			string p = Path.Combine(dir, "v.bin");
			// ver_file_write rewrites only when the bytes differ, setting 1; when the compare
			// throws it sets 3 and leaves the file as it was.
			g.ver_file_write(p, new byte[] { 1, 2 });		// none yet: written
			Assert.Equal(1, g.data_download_end_flg);
			Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(p));
			g.data_download_end_flg = 0;
			g.ver_file_write(p, new byte[] { 1, 3 });
			Assert.Equal(1, g.data_download_end_flg);
			Assert.Equal(new byte[] { 1, 3 }, File.ReadAllBytes(p));
			File.WriteAllBytes(p, new byte[] { 1, 3, 5, 7 });
			g.ver_file_write(p, new byte[] { 1, 3 });		// shorter data than the file: the compare throws
			Assert.Equal(3, g.data_download_end_flg);
			Assert.Equal(4, File.ReadAllBytes(p).Length);
		}

		[Fact]
		public void SplitFilesCountByTheirPartsAndJoinOrLeaveNothing()
		{
			gameSystem g = TestGame.Started(out _).game;
			g.data_download_max = 3;
			g.data_download_tbl[0] = 2; g.data_download_tbl[1] = 5; g.data_download_tbl[2] = 7;
			g.sub_download_file_tbl[5] = 4;
			g.data_download_sub_max[5] = 4;
			Assert.Equal(6, g.get_all_data_download_max());		// 3 + 4 - 1
			g.data_download_idx = 1;
			g.data_download_sub_idx[5] = 4;
			// Entry 1 is file 5 in 4 parts, so index 1 with all four parts in counts 1 + 4 = 5 in
			// mode 0.
			Assert.Equal(5, g.get_all_data_download_idx(0));
			Assert.Equal(4, g.get_all_data_download_idx(1));	// all parts in but not joined: one back

			string dir = TestGame.NewDir() + "/";
			Directory.CreateDirectory(dir);
			g.sub_download_file_tbl[5] = 2;
			// Parts are named X, a two-digit part number, then data05.bin, and are joined in order
			// into data05 with the extension from download_file_ext_tbl; a missing part gives -1
			// and no joined file.
			File.WriteAllBytes(dir + "X00data05.bin", new byte[] { 1, 2 });
			File.WriteAllBytes(dir + "X01data05.bin", new byte[] { 3 });
			Assert.Equal(0, g.sub_download_file_make(dir, 5));
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(dir + "data05." + g.download_file_ext_tbl[5]));
			File.Delete(dir + "X01data05.bin");
			Assert.Equal(-1, g.sub_download_file_make(dir, 5));
			Assert.False(File.Exists(dir + "data05." + g.download_file_ext_tbl[5]));
		}

		[Fact]
		public void PointBalanceIsKeptXoredCappedAndCompared()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			// The balance is stored XORed, capped at 99999; kakin_dat_cmp gives 0 when equal and a
			// negative value when the balance is below.
			g.kakin_dat_set(app, 100, 0);
			Assert.Equal(373, app.kakin_hensu[0]);		// 100 ^ 273
			Assert.Equal(100, g.kakin_dat_get(app));
			g.kakin_dat_add(app, 99950, 0);
			Assert.Equal(99999, g.kakin_dat_get(app));
			Assert.Equal(0, g.kakin_dat_cmp(app, 99999));
			Assert.True(g.kakin_dat_cmp(app, 100000) < 0);
		}

		[Fact]
		public void TheLicenceCheckKeepsTheTitleLocked()
		{
			Host h = TestGame.Title(out _);
			GameLib app = h.game.gameLibWork;
			// With crack_flg set, a tap where Review stands selects nothing and sends no request.
			Assert.Equal(1, h.game.shared_data.crack_flg);
			Assert.Equal(4, app.have_item_list_max);		// no quick save: 5 entries, the last dropped
			h.Tap(480, 320);					// past the press-to-start screen
			TestGame.Frames(h, 20);
			Assert.Equal(-1, app.logo_cnt);
			int requests = Binding.Requests.Count;
			h.Tap(880, 87);						// where Review stands when unlocked
			TestGame.Frames(h, 20);
			Assert.Equal(0, app.selNum);
			Assert.Equal(7, app.gamPha);
			Assert.Equal(requests, Binding.Requests.Count);
			h.Tap(651, 86);						// Option, moved right into the freed place
			TestGame.Frames(h, 5);
			Assert.Equal(3, app.selNum);
		}

		[Fact]
		public void TheBackKeyIsIgnoredBeforeTheTitleGoesBackInAMenuAndClosesAnOpenQuitDialog()
		{
			Host h = TestGame.Started(out _);			// the boot: the back key is not enabled yet
			h.Key("Escape");
			TestGame.Frames(h, 3);
			Assert.Equal(0, h.game.gameLibWork.game_end_flg);
			h = TestGame.MainMenu();				// a menu with its back label: the back key goes back
			GameLib app = h.game.gameLibWork;
			TestGame.Frames(h, 1);
			h.Key("Escape");
			TestGame.Frames(h, 15);
			Assert.Equal(0, app.game_end_flg);
			Assert.Equal(0, app.mnuFlg);
			h = TestGame.Title(out _);
			app = h.game.gameLibWork;
			h.Key("Escape");
			TestGame.Frames(h, 3);
			// On the title the back key opens the quit dialog, game_end_flg 3; a second press
			// closes it and the title stays at phase 7.
			Assert.Equal(3, app.game_end_flg);
			h.Key("Escape");					// again while the dialog is up: it closes
			TestGame.Frames(h, 1);
			Assert.Equal(0, app.game_end_flg);
			Assert.Equal(7, app.gamPha);
		}

		static void RunGameCenter(gameSystem g)
		{
			// Stops when game_center_ctrl returns 0, capped at 50 steps so that a stuck state
			// fails the assertions instead of hanging.
			for (int i = 0; i < 50 && g.game_center_ctrl(g.gameLibWork) != 0; i++) { }
		}

		[Fact]
		public void AnAchievementUnlockedSignedOutWaitsThroughARestartAndIsReportedSignedIn()
		{
			string dir;
			gameSystem g = TestGame.Started(out dir).game;
			int reported = UnityEngine.Social.reported.Count;
			g.scr_trophy_set(g.gameLibWork, 0, 5);		// as the event script's trophy command
			RunGameCenter(g);					// signed out: nothing reported, the unlock kept
			Assert.Equal(reported, UnityEngine.Social.reported.Count);
			g = TestGame.New(dir).game;				// started again: the unlock read back
			// The unlock survives the restart as bit 5 of game_center_save; after sign-in it is
			// reported as 5:100 and marked in game_center_save_trans.
			Assert.Equal(1, g.bit_data_get(g.game_center_save, 5, KEY_DIR_21));
			g.gc_SignIn();
			g.game_center_access_mode = 2;			// the achievements button
			g.game_center_access = 1;
			int shown = UnityEngine.Social.achievementsShown;
			RunGameCenter(g);
			Assert.Equal(new[] { "5:100" }, UnityEngine.Social.reported.GetRange(reported, UnityEngine.Social.reported.Count - reported));
			Assert.Equal(shown + 1, UnityEngine.Social.achievementsShown);
			Assert.Equal(1, g.bit_data_get(g.game_center_save_trans, 5, KEY_DIR_21));	// marked sent
		}
	}
}
