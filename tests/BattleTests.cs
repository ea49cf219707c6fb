using Xunit;

public partial class gameSystem
{
	/// <summary>Turn order, target sorting and the BP gauge.</summary>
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

		// Battle commands: the fighter's event battle (the shipped monsters 31 and 32) to its command window, then its
		// state set where the rule needs it.
		static Host CommandWindow(out gameSystem g, out GameLib app)
		{
			string dir;
			Host h = TestGame.Field(out dir);
			g = h.game;
			app = g.gameLibWork;
			TestGame.TalkTo(h, TestGame.Fighter);
			TestGame.Next(h, 1);
			BattleCommandJobTest.Turn(h);
			return h;
		}

		static void Press(gameSystem g, GameLib app, long trg)
		{
			app.joyTrg = trg;
			app.joyCnt = 0;
			g.btl_main(app);
		}

		[Fact]
		public void SelectActsOnTheCursorsButtonUnlessTheDrawGreysItAndABerserkerAttacks()
		{
			gameSystem g; GameLib app;
			Host h = CommandWindow(out g, out app);
			app.selNum = 2;												// the cursor on skill (65), which status 2048 greys
			app.btl_chr_stat[0] |= 2048;
			Press(g, app, _KEY_DIR_SELECT);
			Assert.Equal(2, app.btl_pha);
			app.btl_chr_stat[0] &= ~2048;
			app.scr_hensu[317] = 150;									// the skill tutorial: skill is the only live one
			app.selNum = 0;
			Press(g, app, _KEY_DIR_SELECT);
			Assert.Equal(2, app.btl_pha);
			app.selNum = 2;
			Press(g, app, _KEY_DIR_SELECT);
			Assert.Equal(8, app.btl_pha);
			Press(g, app, _KEY_DIR_SOFT1);								// back: the command cursor where it was
			Assert.Equal(new[] { 2, 2, 4 }, new[] { app.btl_pha, app.selNum, app.selMax });
			app.scr_hensu[317] = 152;
			app.joyCnt = 64;											// right: the left column, whose flee (0) is hidden here
			app.joyTrg = 0;
			g.btl_main(app);
			Assert.Equal(1, (int)app.btl_com_pha);
			app.selNum = 0;
			Press(g, app, _KEY_DIR_SELECT);
			Assert.Equal(2, app.btl_pha);
			app.btl_chr_flg2[0] |= 2304;								// a berserker attacks unasked
			Press(g, app, 0);
			Assert.Equal(new[] { 4, 1 }, new[] { app.btl_pha, app.btl_com_dat });
			app.btl_auto_flg_keep = true;								// the auto key turns auto battle off in any phase
			Press(g, app, 1L << 18);
			Assert.False(app.btl_auto_flg_keep);
		}

		[Fact]
		public void FleeIsCutOffInAnEventBattle()
		{
			gameSystem g; GameLib app;
			Host h = CommandWindow(out g, out app);
			Assert.False(app.btl_esc_flg);
			app.scr_hensu[984 + app.scr_hensu[1050 + app.btl_chr_area[0]]] = 4;	// 73, the planned action: flee
			Press(g, app, 1L << 21);
			Assert.Equal(49, app.btl_pha);
			Press(g, app, 1L << 19);									// no
			Assert.Equal(2, app.btl_pha);
			Press(g, app, 1L << 21);
			Press(g, app, 1L << 18);									// yes: cut off
			Assert.Equal(16, app.btl_chr_flg[0] & 24);
			for (int n = 0; app.btl_pha == 49 && n < 100; n++) h.Frame();
			Assert.Equal(new[] { 5, 0 }, new[] { app.btl_pha, app.btl_chr_flg[0] & 20 });
		}

		[Fact]
		public void TargetChoiceBacksOutToTheMenuAndTheCursorStepsToTheTargetUsed()
		{
			gameSystem g; GameLib app;
			Host h = CommandWindow(out g, out app);
			g.skill_data_tbl[1][0] = 0;								// skill 1, first in the list: no SP cost
			TestGame.Tap(h, 16, 3);
			TestGame.Tap(h, 20, 3);										// its row, picked at once
			Assert.Equal(new[] { 7, 1, 4 }, new[] { app.btl_pha, app.skillIdxSta, app.btl_chr_flg[0] & 4 });
			TestGame.Tap(h, 8, 3);										// back: the menu again, the skill unset
			Assert.Equal(new[] { 8, 0 }, new[] { app.btl_pha, app.btl_chr_flg[0] & 4 });
			TestGame.Tap(h, 20, 3);
			app.joyCnt = 8;												// the cursor to the second enemy and back
			app.joyTrg = 0;
			g.btl_main(app);
			Assert.Equal(1, app.selUse);
			app.joyCnt = 1;
			g.btl_main(app);
			Assert.Equal(0, app.selUse);
			app.joyCnt = 8;												// the second again, its mark drawn
			g.btl_main(app);
			h.Frame();
			Press(g, app, _KEY_DIR_SELECT);								// used on the one under it, which is remembered
			Assert.Equal(new[] { 4, 2, 2, 1 }, new[] { app.btl_pha, app.btl_com_dat, (int)app.btl_tag_set_tbl[0], app.com_set_selUse });
			app.btl_pha = 2;											// the next command window's attack hits it
			Press(g, app, 1L << 17);
			Assert.Equal(2, (int)app.Attack_Target);
		}

		[Fact]
		public void HealingTypeSkillsRestoreWhatHeelHpDamageGetGives()
		{
			gameSystem g; GameLib app;
			Host h = CommandWindow(out g, out app);
			g.skill_data_tbl[1][0] = 0;
			g.skill_data_tbl[1][2] = 10;								// skill 1 as a healing skill: on a member
			g.skill_data_tbl[1][11] = -1;								// uncapped
			app.btl_chr_hp[0] = app.btl_chr_hp_write[0] = 5;
			int heal = g.heel_hp_damage_get(app, app.btl_chr_mnd[0], 1, 0);
			TestGame.Tap(h, 16, 3);
			TestGame.Tap(h, 20, 3);
			Assert.Equal(6, app.btl_pha);
			TestGame.Tap(h, 14, 1);
			for (int n = 0; app.btl_pha != 2 && n < 400; n++) h.Frame();
			Assert.Equal(5 + heal, app.btl_chr_hp[0]);
		}

		[Fact]
		public void GameOverMenuRevivesOrQuits()
		{
			for (int choice = 0; choice < 3; choice += 2) {				// retry (1): the job test
				gameSystem g; GameLib app;
				Host h = CommandWindow(out g, out app);
				app.scr_flg[654] = 1;									// a doll (item 393) for the revival
				app.btl_chr_hp[0] = 0;
				app.btl_pha = 5;
				for (int n = 0; app.gamPha != 39 && n < 50; n++) h.Frame();
				TestGame.Frames(h, 10);
				TestGame.Tap(h, 14 + choice, 2);						// revive or quit: picked, then decided
				if (choice != 0) TestGame.Tap(h, 14 + choice, 2);
				TestGame.Frames(h, 3);
				Assert.Equal(1 + choice, (int)app.q_active2);
				TestGame.Tap(h, 14, 2);									// yes: picked, then decided
				TestGame.Tap(h, 14, 2);
				for (int n = 0; app.gamPha == 39 && n < 50; n++) h.Frame();
				TestGame.Frames(h, 10);
				if (choice == 0) Assert.Equal(new[] { 34, 5, 0 }, new[] { app.gamPha, app.btl_pha, (int)app.scr_flg[654] });
				if (choice == 2) Assert.Equal(7, app.gamPha);					// a must-win event battle: the title
			}
		}

		[Fact]
		public void TutorialChartHoldsTheBattleUntilTapped()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			app.scr_flg[0] = -1;										// chart_chk_tbl's row: flag 0 at -1
			TestGame.TalkTo(h, TestGame.Fighter);
			TestGame.Next(h, 1);
			for (int n = 0; app.btl_pha != KEY_DIR_24 && n < 400; n++) h.Frame();
			TestGame.Frames(h, 10);
			Assert.Equal(new[] { KEY_DIR_24, 1 }, new[] { app.btl_pha, (int)app.scr_flg[0] });
			TestGame.Tap(h, 14, 2);
			Assert.Equal(2, app.btl_pha);
		}
	}
}
