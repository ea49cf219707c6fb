using Xunit;

public partial class gameSystem
{
	/// <summary>Part C: item counts and the move slots the event scripts use.</summary>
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
	}
}
