using Xunit;

public partial class gameSystem
{
	/// <summary>Part F: turn order, target sorting and the BP gauge.</summary>
	public class BattleTests
	{
		[Fact]
		public void TurnOrderIsFastestFirstAndKeepsTiesInIndexOrder()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			app.btl_chr_agl[0] = 30; app.btl_chr_agl[1] = 50; app.btl_chr_agl[2] = 40;
			app.btl_act_que_tbl[0] = 0;
			g.que_tbl_fset(app, 0, 0, 3);
			Assert.Equal(new short[] { 1, 2, 0 }, new[] { app.btl_act_que_tbl[0], app.btl_act_que_tbl[1], app.btl_act_que_tbl[2] });
			app.btl_chr_agl[4] = 20; app.btl_chr_agl[5] = 20;			// a range from index 4, into slot 3
			app.btl_act_que_tbl[3] = 4;
			g.que_tbl_fset(app, 3, 4, 2);
			Assert.Equal(new short[] { 4, 5 }, new[] { app.btl_act_que_tbl[3], app.btl_act_que_tbl[4] });
		}

		[Fact]
		public void PartySortsStrongestFirstOrWeakestDefenceFirst()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			app.btl_ply_max = 3;
			app.btl_chr_str[0] = 5; app.btl_chr_str[1] = 9; app.btl_chr_str[2] = 7;
			g.param_chr_sort_set(app, 0);
			Assert.Equal(new sbyte[] { 1, 2, 0 }, new[] { app.sort_chr_tbl[0], app.sort_chr_tbl[1], app.sort_chr_tbl[2] });
			app.btl_chr_def[0] = 8; app.btl_chr_def[1] = 3; app.btl_chr_def[2] = 8;
			g.param_chr_sort_set(app, 1);
			Assert.Equal(new sbyte[] { 1, 0, 2 }, new[] { app.sort_chr_tbl[0], app.sort_chr_tbl[1], app.sort_chr_tbl[2] });
		}

		[Fact]
		public void BpGaugeIsClampedToTheCharactersMaximumAndZero()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			app.btl_ply_max = 1;
			app.btl_chr_area[0] = 0;
			app.scr_hensu[1050] = 2;						// character 2 in area 0
			app.scr_hensu[792 + 2] = 100;
			app.btl_chr_bp_write[0] = 90;
			g.bpw_gauge_add_sub(app, 0, 30, 1);
			Assert.Equal(100, (int)app.btl_chr_bp_write[0]);
			g.bpw_gauge_add_sub(app, 0, -130, 1);
			Assert.Equal(0, (int)app.btl_chr_bp_write[0]);
			g.bpw_gauge_add_sub(app, 0, 40, 1);
			Assert.Equal(40, (int)app.btl_chr_bp_write[0]);
			app.scr_hensu[1050] = 6;						// character 6 never gains
			g.bpw_gauge_add_sub(app, 0, 40, 1);
			Assert.Equal(40, (int)app.btl_chr_bp_write[0]);
			app.btl_ply_max = 0;							// nor does an enemy index
			g.bpw_gauge_add_sub(app, 0, 40, 1);
			Assert.Equal(40, (int)app.btl_chr_bp_write[0]);
		}
	}
}
