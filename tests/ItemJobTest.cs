using Xunit;

public partial class gameSystem
{
	/// <summary>Item jobs from a new game, through the field's main menu.</summary>
	public class ItemJobTest
	{
		[Fact]
		public void TheWorldMapItemANewGameHoldsTakesThePartyToAVisitedTown()
		{
			Host h = TestGame.MainMenu();
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			TestGame.Tap(h, 14, 5);				// items: the four a new game holds
			Assert.Equal(4, app.have_item_list_max);
			Assert.Equal(23, app.have_item_list[3]);
			TestGame.Tap(h, 22, 5);				// the fourth: select, then use
			TestGame.Tap(h, 22, 5);
			Assert.Equal("menu_item_warp_ctrl", TestGame.Top(g));
			Assert.NotEqual(0, app.mnuFlg & (1 << 20));		// the world map drawn
			Assert.Equal(1, app.mnuMax);				// the town the new game has visited
			Assert.Equal(mini_map_town_point[0][0], app.shop_item_list[0]);
			h.Key("enter"); TestGame.Frames(h, 5);		// the pad takes over from touch
			h.Key("enter"); TestGame.Frames(h, 5);		// the town: are you sure?
			Assert.Equal(1, app.genFlg);
			TestGame.Tap(h, 14, 5);				// no: back to the towns, nothing spent
			Assert.Equal(0, app.genFlg);
			Assert.Equal(5, g.get_have_item_num(app, 23, 0));
			h.Key("enter"); TestGame.Frames(h, 5);		// the pad again, the town again
			h.Key("enter"); TestGame.Frames(h, 5);
			TestGame.Tap(h, 15, 5);				// yes
			TestGame.Frames(h, 60);
			Assert.Equal(0, g.delegate_idx);			// the menus closed, on the field
			Assert.Equal(0, app.mnuFlg);
			Assert.Equal(KEY_DIR_SC_DN, app.gamPha);
			Assert.Equal(4, g.get_have_item_num(app, 23, 0));	// one spent
		}
	}
}
