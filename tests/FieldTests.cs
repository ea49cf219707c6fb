/*
 * Checks field movement: a position stepped by facing, wall bits picked for a facing, per-call
 * clamped moves of a field character, and how route_search_loop shifts the tap target when the
 * view scrolls.
 */
using Xunit;

public partial class gameSystem
{
	/// <summary>Field movement rules.</summary>
	public class FieldTests
	{
		[Fact]
		public void FacingsStepAlongTheirAxisAndPickTheirWallBits()
		{
			gameSystem g = TestGame.Bare();
			// Facing 0 adds the step to x and 2 subtracts it; facing 3 adds it to y and 1
			// subtracts it.
			Assert.Equal(60, g.muki_pos_get(null, 0, 120, 2, 60));
			Assert.Equal(120, g.muki_pos_get(null, 1, 120, 2, 60));		// y unchanged for an x facing
			Assert.Equal(180, g.muki_pos_get(null, 0, 120, 0, 60));
			Assert.Equal(60, g.muki_pos_get(null, 1, 120, 1, 60));
			Assert.Equal(180, g.muki_pos_get(null, 1, 120, 3, 60));
			// For 0xC0, facings 1 and 2 both move bits 6-7 into bits 2-3, giving 12; facing 4
			// gives 0.
			Assert.Equal(12, g.get_muki_atr(null, 0xC0, 2));
			Assert.Equal(12, g.get_muki_atr(null, 0xC0, 1));
			Assert.Equal(0xD, g.get_muki_atr(null, 0x31, 0));		// bits 0-1 and 4-5 moved to 2-3
			Assert.Equal(5, g.get_muki_atr(null, 0xA5, 3));
			Assert.Equal(0, g.get_muki_atr(null, 0xFF, 4));
		}

		[Fact]
		public void SlowMovesClampEachAxisToTheSpeedAndReportArrival()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			int n = 3;
			app.pshChr = -1;
			app.gchr_x[n] = 100; app.gchr_y[n] = 100;
			app.gchr_object_x[n] = 50; app.gchr_object_y[n] = 90;
			app.gchr_spd[n] = 15;
			// Each axis moves at most gchr_spd, so x goes from 100 to 85 but y only the 10 left,
			// to 90; 255 means still moving, and 2 is returned on arrival after 70, 55 and 50.
			Assert.Equal(255, g.gchr_move_add(app, n));
			Assert.Equal(new[] { 85, 90 }, new[] { (int)app.gchr_x[n], (int)app.gchr_y[n] });
			for (int i = 0; i < 2; i++) g.gchr_move_add(app, n);
			Assert.Equal(2, g.gchr_move_add(app, n));
			Assert.Equal(50, (int)app.gchr_x[n]);
			app.pshChr = n;							// a pushed object waits one call
			app.gchr_think_cnt[n] = 1;
			app.gchr_object_x[n] = 80;
			Assert.Equal(255, g.gchr_move_add(app, n));
			Assert.Equal(50, (int)app.gchr_x[n]);
		}

		[Fact]
		public void ScrollingMovesTheTapTargetByOneScreenPlusTheOverlap()
		{
			gameSystem g = TestGame.Title(out _).game;
			GameLib app = g.gameLibWork;
			app.scr_max_x = 960;
			app.ply_next_pos_x = 100; app.ply_next_pos_y = 100;
			app.ply_next_pos_start_x = 10;
			app.ply_next_pos_disp_x = -1; app.ply_next_pos_old_x = 5; app.ply_next_hosei_x = -1;
			app.sys_save[KEY_DIR_14] = 1;						// the simple target set keeps these
			app.sys_save[(int)scr_sys.scr_play] = 1;				// replaying: nothing moves
			g.route_search_loop(app, 1, 3);
			Assert.Equal(10, (int)app.ply_next_pos_start_x);
			app.sys_save[(int)scr_sys.scr_play] = 0;
			g.route_search_loop(app, 1, 3);
			Assert.Equal(10 + 954, (int)app.ply_next_pos_start_x);		// left: 960 - 2 * 3
			Assert.Equal(5 + 954, (int)app.ply_next_pos_old_x);
			Assert.Equal(-1, (int)app.ply_next_hosei_x);				// an unset point stays unset
		}
	}
}
