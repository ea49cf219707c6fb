using Xunit;

public partial class gameSystem
{
	/// <summary>The battle's command window as a player uses it: a battle started by the event command, the skill and
	/// item menus opened and left, a guard, the cursor moved and the attack selected, the level gained shown and
	/// applied; a second battle left to auto battle, its key turned off again.</summary>
	public class BattleCommandJobTest
	{
		internal static Host Battle(Host host)
		{
			GameLib app = host.game.gameLibWork;
			host.game.set_seed(app, 0, 7);								// group 152: one enemy
			TestGame.RunMessageCommand(host.game, app, "\\G(G=0,P=152,F=1)\\");	// the event script's battle command
			for (int n = 0; (app.gamPha != 34 || app.btl_pha != 2) && n < 400; n++) host.Frame();
			TestGame.Frames(host, 10);									// the command window slides in
			return host;
		}

		[Fact]
		public void CommandWindowButtonsReachTheirResults()
		{
			string dir;
			Host host = TestGame.Field(out dir);
			gameSystem g = host.game;
			GameLib app = g.gameLibWork;
			TestGame.WriteMonsters(dir);
			Battle(host);
			Assert.Equal(2, app.btl_pha);
			Assert.Equal(-1L, g.sys_button_key[20, 0]);					// an event battle shows no flee button
			TestGame.Tap(host, 16, 3);									// skill: the member's skill menu
			Assert.Equal(8, app.btl_pha);
			Assert.True(app.have_item_list_max > 0);
			TestGame.Tap(host, 8, 3);									// back
			Assert.Equal(2, app.btl_pha);
			TestGame.Tap(host, 15, 3);									// item: the held items
			Assert.Equal(new[] { 9, 4 }, new[] { app.btl_pha, (int)app.have_item_list_max });
			TestGame.Tap(host, 8, 3);
			TestGame.Tap(host, 14, 1);									// guard
			Assert.Equal(1, app.btl_chr_flg[0] & 1);
			for (int n = 0; app.btl_pha != 2 && n < 400; n++) host.Frame();	// the next turn
			TestGame.Frames(host, 10);
			Assert.Equal(3, app.selBtlBk);								// the cursor starts on attack
			host.Key("up"); TestGame.Frames(host, 2);
			Assert.Equal(2, app.selBtlBk);
			host.Key("down"); TestGame.Frames(host, 2);
			host.Key("enter"); host.Key("enter");							// the pad takes over, then select
			Assert.Equal(4, app.btl_pha);
			for (int n = 0; app.btl_pha != 19 && n < 400; n++) host.Frame();
			Assert.Equal(0, app.btl_chr_hp[1]);
			int hp = g.chr_para_get(app, 0, 8);
			TestGame.Frames(host, 3); TestGame.Tap(host, 14, 3);				// the experience: a level counted
			Assert.Equal(new[] { 0, 1 }, new[] { (int)app.scr_hensu[738], (int)app.lvup_cnt[0][0] });
			int next = g.sint_get(app, app.scr_hensu, 746);					// what exp_dat_set leaves to the next level
			TestGame.Tap(host, 14, 3);										// no end before the level is shown
			Assert.Equal(KEY_DIR_20, app.gamPha);
			TestGame.Frames(host, 20);
			Assert.Equal(1, (int)app.scr_hensu[738]);						// level 2 with its stats
			Assert.True(g.chr_para_get(app, 0, 8) > hp);
			Assert.Equal(next, g.sint_get(app, app.scr_hensu, 746));			// not moved a second time
			TestGame.Tap(host, 14, 20);
			Assert.Equal(13, app.gamPha);									// back on the field
			Battle(host);
			TestGame.Tap(host, 18, 1);										// auto
			Assert.True(app.btl_auto_flg && app.btl_auto_flg_keep);
			Assert.Equal(4, app.btl_pha);									// it attacked at once
			TestGame.Tap(host, 18, 1);										// its key turns it off again
			Assert.False(app.btl_auto_flg_keep);
			for (int n = 0; app.btl_pha != 19 && n < 400; n++) host.Frame();
			Assert.Equal(0, app.btl_chr_hp[1]);
		}
	}
}
