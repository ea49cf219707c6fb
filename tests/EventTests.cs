using Xunit;

public partial class gameSystem
{
	/// <summary>Item counts and the move slots the event scripts use.</summary>
	public class EventTests
	{
		[Fact]
		public void ItemCountsReadTheirFlagRangeAndAddEquippedCopies()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			Assert.Equal(0, g.get_have_item_num(app, -1, 0));
			app.scr_flg[660 + 10] = 3;
			app.scr_flg[600 + 11] = 4;
			g.item_dat_tbl[10][0] = 2;						// an equipment kind: worn copies count
			g.item_dat_tbl[350][0] = 0;
			app.scr_hensu[269] = 1; app.scr_hensu[270] = 4; app.scr_hensu[271] = -1; app.scr_hensu[272] = 2;
			app.scr_hensu[522 + 1] = 10;
			app.scr_hensu[522 + 4] = 10;
			app.scr_hensu[522 + 2] = 10;						// after the list's end: not counted
			Assert.Equal(5, g.get_have_item_num(app, 10, 0));
			Assert.Equal(3, g.get_have_item_num(app, 10, 1));			// flg 1: held only
			Assert.Equal(4, g.get_have_item_num(app, 350, 0));			// 339 on reads from scr_flg[600]
		}

		[Fact]
		public void MoveSlotsGoOnlyToMovableCharactersAndOnlyOnce()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			g.move_chr_init(app);
			app.gchr_flg[5] = 0;
			Assert.Equal(-1, g.move_chr_make_idx_get(app, 5));			// bit 1 missing
			app.gchr_flg[5] = 1;
			Assert.Equal(0, g.move_chr_make_idx_get(app, 5));
			Assert.Equal(-1, g.move_chr_make_idx_get(app, 5));			// already holds a slot
			Assert.Equal(1, g.move_chr_make_idx_get(app, 200));			// 180 on: no flag needed
			Assert.Equal(2, app.move_chr_cnt);
			Assert.Equal(1, g.move_chr_chk(app, 200));
			for (int i = 0; i < KEY_DIR_2 - 2; i++) g.move_chr_make_idx_get(app, 300 + i);
			Assert.Equal(-1, g.move_chr_make_idx_get(app, 250));			// table full
		}

		/// <summary>Farm rules (the story step and the items set by hand): accelerators for the seed's hours ripen it
		/// at once, and the harvest empties the plot and hands over the crop.</summary>
		[Fact]
		public void AcceleratorsRipenAPlantedSeedForItsHarvest()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			app.scr_hensu[KEY_DIR_6] = 100;		// the story far enough for the farm and a planter
			app.item_chk_cnt = 1;
			g.item_chk(app, KEY_DIR_15, 1);		// a seed
			app.item_chk_cnt = g.ueki_syuukaku_time[0];
			g.item_chk(app, 377, 1);			// accelerators for its hours
			TestGame.Frames(h, 2);
			TestGame.PlantSeed(h);
			int crop = app.scr_hensu[3548];
			TestGame.Tap(h, 14, 3);				// the plot: not grown, so the accelerators are offered
			TestGame.Tap(h, 22, 3);
			TestGame.Tap(h, 22, 5);
			Assert.Equal(0, app.scr_flg[600 + 377 - 339]);
			Assert.Equal(0, g.ueki_time_get(app, 0, 0) + g.ueki_time_get(app, 0, 1) + g.ueki_time_get(app, 0, 2));
			TestGame.Tap(h, 23, 5);				// the message
			TestGame.Tap(h, 14, 5);				// harvest
			Assert.Equal(0, app.scr_hensu[3536]);
			Assert.Equal(crop, app.scr_flg[660 + KEY_DIR_25]);
			TestGame.Tap(h, 15, 5);				// the message
			TestGame.Tap(h, 8, 10);				// close the farm
			Assert.Equal(0, g.delegate_idx);
		}

		/// <summary>Records rules (the story step and a count set by hand): a reached stage's reward is given once,
		/// a stage not reached gives nothing.</summary>
		[Fact]
		public void RecordsGiveAReachedStagesRewardOnce()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			app.scr_hensu[KEY_DIR_6] = 100;		// the story far enough for the records
			app.scr_hensu[1009] = 50;			// quest 4 (laurels): stages 10 and 50 reached, 100 not
			TestGame.Tap(h, 17, 10);				// records icon
			Assert.Equal("menu_rireki_ctrl", TestGame.Top(g));
			int had = app.scr_flg[660 + g.trophy_housyuu_tbl[4 * 3]];
			TestGame.Tap(h, KEY_DIR_2 + 4, 5);			// quest 4's row: its first stage's reward
			Assert.Equal(4, app.selOpt);
			Assert.Equal(1, app.scr_hensu[4243 + 4]);
			Assert.Equal(had + 1, app.scr_flg[660 + g.trophy_housyuu_tbl[4 * 3]]);
			had = app.scr_flg[660 + g.trophy_housyuu_tbl[4 * 3 + 1]];
			TestGame.Tap(h, KEY_DIR_2 + 4, 5);			// the second stage's
			Assert.Equal(2, app.scr_hensu[4243 + 4]);
			Assert.Equal(had + 1, app.scr_flg[660 + g.trophy_housyuu_tbl[4 * 3 + 1]]);
			had = app.scr_flg[660 + g.trophy_housyuu_tbl[4 * 3 + 2]];
			TestGame.Tap(h, KEY_DIR_2 + 4, 5);			// the third is not reached: nothing
			Assert.Equal(2, app.scr_hensu[4243 + 4]);
			Assert.Equal(had, app.scr_flg[660 + g.trophy_housyuu_tbl[4 * 3 + 2]]);
		}

		/// <summary>A new game's equipment (ini_ply_data): every slot (soubi_idx_tbl) is empty (-1), never item 0,
		/// and taking off an empty slot gives no item.</summary>
		[Fact]
		public void ANewGameStartsWithEmptySlotsAndAnEmptySlotGivesNothing()
		{
			string dir;
			GameLib app = TestGame.Field(out dir).game.gameLibWork;
			gameSystem g = GSYS;
			for (int m = 0; m < 5; m++) Assert.Equal(-1, app.scr_hensu[g.soubi_idx_tbl[m]]);
			g.item_soubi(app, 1, 9999, 0, -1, 0);				// the armour slot taken off
			Assert.Equal(-1, app.scr_hensu[g.soubi_idx_tbl[1]]);
			Assert.Equal(0, g.get_have_item_num(app, 0, 0));
			Assert.Equal(4, app.have_item_list_max);			// still the four items a new game holds
		}
	}
}
