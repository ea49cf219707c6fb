using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>The battle job: a new game on the field, the fighter's event battle (\G(G=0,P=152,F=1)\, the
	/// shipped monsters 31 and 32), fought with the attack button until the enemies fall, the results hand out
	/// the experience, whose level is shown and applied with its stats, back to the field.</summary>
	public class BattleJobTest
	{
		[Fact]
		public void EventBattleIsFoughtWonAndPaysExperience()
		{
			string dir;
			Host host = TestGame.Field(out dir);
			gameSystem g = host.game;
			GameLib app = g.gameLibWork;
			TestGame.TalkTo(host, TestGame.Fighter);
			for (int n = 0; app.scr_msg_wait != 1 && n < 100; n++) host.Frame();
			Assert.Equal("Fight!", app.scr_msg[0]);
			TestGame.Next(host, 1);								// the page's end: the battle command
			Assert.Equal(new[] { 0, 152 }, new int[] { app.scr_hensu[277], app.scr_hensu[317] });
			for (int n = 0; app.gamPha != 34 && n < 200; n++) host.Frame();
			Assert.Equal(new[] { 1, 2 }, new[] { (int)app.btl_ply_max, (int)app.btl_emy_max });
			Assert.Equal(new[] { 30, 30 }, new[] { app.btl_chr_hp[1], app.btl_chr_hp[2] });
			Assert.False(app.btl_esc_flg);						// an event battle cannot be fled
			Assert.Equal(187, app.btl_emy_skill[1][0]);			// monster 32 has its skill row
			for (int n = 0; app.btl_pha != 19 && n < 3000; n++) {
				if (app.btl_pha == 2) host.Tap(890, 171);				// the attack button
				else host.Frame();
			}
			Assert.Equal(19, app.btl_pha);							// results
			Assert.Equal(new[] { 0, 0 }, new[] { app.btl_chr_hp[1], app.btl_chr_hp[2] });
			Assert.True(app.btl_chr_hp[0] > 0);
			Assert.Equal(new[] { 20, 0 }, new[] { app.btl_get_exp, (int)app.get_item_cnt });	// no drops
			int hp = g.chr_para_get(app, 0, 8);
			TestGame.Frames(host, 20); host.Tap(480, 320); TestGame.Frames(host, 3);			// experience handed out: a level counted
			Assert.Equal(20, g.sint_get(app, app.scr_hensu, 808));
			Assert.Equal(new[] { 0, 1 }, new[] { (int)app.scr_hensu[738], (int)app.lvup_cnt[0][0] });
			int next = g.sint_get(app, app.scr_hensu, 746);					// what exp_dat_set leaves to the next level
			host.Tap(480, 320); TestGame.Frames(host, 3);
			Assert.Equal(KEY_DIR_20, app.gamPha);							// no end before the level is shown
			TestGame.Frames(host, 20);
			Assert.Equal(1, (int)app.scr_hensu[738]);						// level 2 with its stats
			Assert.True(g.chr_para_get(app, 0, 8) > hp);
			Assert.Equal(next, g.sint_get(app, app.scr_hensu, 746));			// not moved a second time
			host.Tap(480, 320); TestGame.Frames(host, 20);
			Assert.Equal(13, app.gamPha);							// back on the field
			Assert.Equal(new[] { 0, 0 }, new int[] { app.scr_hensu[3], app.scr_hensu[276] });	// the event over
		}
	}
}
