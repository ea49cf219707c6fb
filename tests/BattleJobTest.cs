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
		/// <summary>Test data: the monster table file the battle reads (set1_022), one monster, 16 fields:
		/// HP 30, strength 5, defence 1, speed 5, 10 experience, 10 gold.</summary>
		static void WriteMonsters(string dir)
		{
			int[] f = new int[16];
			f[0] = 30; f[2] = 5; f[3] = 1; f[4] = 1; f[5] = 1; f[6] = 5; f[8] = 10; f[9] = 10;
			List<byte> b = new List<byte> { 1, 0, 16, 0 };
			foreach (int v in f) b.AddRange(BitConverter.GetBytes(v));
			File.WriteAllBytes(Path.Combine(dir, "set1_022"), b.ToArray());
		}

		[Fact]
		public void EventBattleIsFoughtWonAndPaysExperience()
		{
			string dir;
			Host host = TestGame.Field(out dir);
			gameSystem g = host.game;
			GameLib app = g.gameLibWork;
			WriteMonsters(dir);
			g.set_seed(app, 0, 7);							// a seed that draws group 152 as one enemy
			// The event script's battle command \G(G=0,P=152,F=1)\ as the message parser runs it.
			byte[] cmd = System.Text.Encoding.ASCII.GetBytes("\\G(G=0,P=152,F=1)\\");
			int at = app.scr_data.Length - 100;
			for (int i = 0; i < cmd.Length; i++) app.scr_data[at + i] = (sbyte)cmd[i];
			app.scr_msg_idx = at;
			g.msg_game_set(app);
			app.scr_msg_idx = -1;
			app.scr_msg_wait = 5;
			int n = 0;
			while (app.gamPha != 34 && n++ < 200) host.Frame();
			Assert.Equal(new[] { 1, 1 }, new[] { (int)app.btl_ply_max, (int)app.btl_emy_max });
			Assert.Equal(30, app.btl_chr_hp[1]);
			for (n = 0; app.btl_pha != 19 && n < 2000; n++) {
				if (app.btl_pha == 2) host.Tap(890, 283);				// the attack button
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
