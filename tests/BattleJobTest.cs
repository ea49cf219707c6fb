using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public partial class gameSystem
{
	/// <summary>The battle job: a new game on the field, a battle started by the event command, fought
	/// with the attack button until the enemy falls, the results hand out the experience, back to the field.</summary>
	public class BattleJobTest
	{
		[Fact]
		public void EventBattleIsFoughtWonAndPaysExperience()
		{
			string dir;
			Host host = TestGame.Field(out dir);
			gameSystem g = host.game;
			GameLib app = g.gameLibWork;
			TestGame.WriteMonsters(dir);
			g.set_seed(app, 0, 7);							// a seed that draws group 152 as one enemy
			TestGame.RunMessageCommand(g, app, "\\G(G=0,P=152,F=1)\\");	// the event script's battle command
			int n = 0;
			while (app.gamPha != 34 && n++ < 200) host.Frame();
			Assert.Equal(new[] { 1, 1 }, new[] { (int)app.btl_ply_max, (int)app.btl_emy_max });
			Assert.Equal(30, app.btl_chr_hp[1]);
			for (n = 0; app.btl_pha != 19 && n < 2000; n++) {
				if (app.btl_pha == 2) host.Tap(890, 171);				// the attack button
				else host.Frame();
			}
			Assert.Equal(19, app.btl_pha);							// results
			Assert.Equal(0, app.btl_chr_hp[1]);
			Assert.True(app.btl_chr_hp[0] > 0);
			Assert.Equal(10, app.btl_get_exp);
			TestGame.Frames(host, 20); host.Tap(480, 320); TestGame.Frames(host, 20);			// experience handed out
			Assert.Equal(10, g.sint_get(app, app.scr_hensu, 808));
			host.Tap(480, 320); TestGame.Frames(host, 20);
			Assert.Equal(13, app.gamPha);							// back on the field
		}
	}
}
