using System;
using Xunit;

public partial class gameSystem
{
	/// <summary>The event-script jobs of the shipped first map, from a new game: a character's message with a
	/// choice, name input, the chests, the warp to the second map and back.</summary>
	public class EventJobTest
	{
		static Host TalkTo(int x, out GameLib app, bool below = false)
		{
			string dir;
			Host h = TestGame.Field(out dir);
			app = h.game.gameLibWork;
			TestGame.TalkTo(h, x, below);
			return h;
		}

		static void Until(Host h, Func<bool> done)
		{
			for (int n = 0; !done() && n < 300; n++) h.Frame();
			Assert.True(done());
		}

		/// <summary>The first page shows, a tap on the message reveals it whole, the next turns the page;
		/// the choice page shows its two buttons.</summary>
		static void ToChoice(Host h, GameLib app)
		{
			Until(h, () => app.scr_msg_wait == 1);
			TestGame.Frames(h, 2);
			Assert.Equal(new[] { "Hello.", "Shall we go?" }, new[] { app.scr_msg[0], app.scr_msg[1] });
			Assert.True(app.scr_msg_put_cnt < app.scr_msg_cnt_max);		// still being typed out
			TestGame.Frames(h, 6);						// new text holds the keys a few frames
			TestGame.TapKey(h, 10);
			Assert.Equal(app.scr_msg_cnt_max, app.scr_msg_put_cnt);
			TestGame.Frames(h, 5);
			TestGame.TapKey(h, 10);
			TestGame.Frames(h, 10);
			Assert.Equal(2, app.scr_msg_wait);						// the choice
			Assert.Equal(new[] { "%@Yes%@", "%@No%@" }, new[] { app.scr_msg[0], app.scr_msg[1] });
			Assert.Equal("Shall we go?", app.bk_scr_msg[1]);			// the question stays above the buttons
			Assert.Equal(4, app.uin_cnt_copy);						// two buttons, two marks each
		}

		/// <summary>The branch's text typed out, a tap ends the message and the event: the player walks again.</summary>
		static void ToEnd(Host h, GameLib app)
		{
			Until(h, () => app.scr_msg_put_cnt == app.scr_msg_cnt_max);
			TestGame.Frames(h, 5);
			TestGame.Next(h);
			Assert.Equal(new[] { -1, 0, 0 }, new int[] { app.scr_msg_idx, app.scr_msg_wait, app.scr_hensu[3] });
			Assert.False(h.game.Scr_lock_chk(app));
		}

		[Fact]
		public void TappingTheSelectedChoiceTakesIt()
		{
			GameLib app;
			Host h = TalkTo(TestGame.Talker, out app);
			ToChoice(h, app);
			Assert.Equal(0, app.sel_idx);
			TestGame.TapKey(h, 14);				// "Yes", already selected: taken
			Until(h, () => app.scr_msg_wait == 1);
			Assert.Equal(0, app.scr_hensu[4]);
			Assert.Equal("Off we go.", app.scr_msg[0]);
			ToEnd(h, app);
		}

		[Fact]
		public void TheOtherChoiceIsPickedThenTaken()
		{
			GameLib app;
			Host h = TalkTo(TestGame.Talker, out app);
			ToChoice(h, app);
			TestGame.TapKey(h, 15);				// "No": the cursor moves to it
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 1, 2 }, new int[] { app.sel_idx, app.scr_msg_wait });
			TestGame.TapKey(h, 15);				// and now it is taken
			Until(h, () => app.scr_msg_wait == 1);
			Assert.Equal(1, app.scr_hensu[4]);
			Assert.Equal("Maybe later.", app.scr_msg[0]);
			ToEnd(h, app);
			Assert.Equal(13, app.gamPha);
		}

		/// <summary>A tap on name-input key k, then a few frames.</summary>
		static void Key(Host h, int k)
		{
			TestGame.TapKey(h, k);
			TestGame.Frames(h, 3);
		}

		/// <summary>The character's message command \G(G=4,P=0)\ opens the name input for the party's first
		/// member; keys typed with taps, OK, Yes: the name is stored and the message goes on with it.</summary>
		[Fact]
		public void NameInputFromTheScriptStoresTheTypedName()
		{
			GameLib app;
			Host h = TalkTo(TestGame.Namer, out app);
			Until(h, () => app.scr_msg_wait == 1);
			TestGame.Frames(h, 40);
			Assert.Equal("Your name?", app.scr_msg[0]);
			TestGame.TapKey(h, 10);
			TestGame.Frames(h, 10);
			Assert.Equal(new[] { 5, 3, 4 }, new int[] { app.scr_msg_wait, app.scr_hensu[276], app.scr_hensu[277] });
			Assert.Equal(1, app.selGrp);							// the 5x5 key grid, ABC mode
			Assert.Equal(0, app.name_input_mode);
			int p = app.scr_hensu[269];								// the first member's name slot
			Key(h, 15);												// the "ABC" key: the cursor moves there
			Assert.Equal(1, app.itemIdx);
			Key(h, 15);
			Assert.Equal(0, app.input_name[0]);						// A
			Key(h, 15);
			Assert.Equal(1, app.input_name[0]);						// again while pending: B
			TestGame.Frames(h, 40);									// the cursor moves on
			Assert.Equal(1, app.name_input_idx);
			Key(h, 21);												// "MNO"
			Key(h, 21); Key(h, 21); Key(h, 21);
			Assert.Equal(14, app.input_name[1]);					// O
			TestGame.Frames(h, 40);
			Key(h, 33);												// OK
			Key(h, 33);
			Assert.Equal(2, app.selGrp);							// save it?
			Key(h, 15);												// Yes (already selected)
			Assert.Equal("BO", app.ply_name_tbl[p]);
			Assert.Equal(new sbyte[] { 1, 0, 14, 0, -1, -1 }, new[] { app.scr_flg[1112 + p * 20], app.scr_flg[1113 + p * 20],
				app.scr_flg[1114 + p * 20], app.scr_flg[1115 + p * 20], app.scr_flg[1116 + p * 20], app.scr_flg[1117 + p * 20] });
			Until(h, () => app.scr_msg_wait == 1);
			Assert.Equal("Hello, BO!", app.scr_msg[0]);				// the message goes on with the name
			Assert.Equal(0, app.scr_hensu[276]);
		}

		/// <summary>The first chest gives 100 gold, the second two of item 379; each shows open and gives no more.</summary>
		[Fact]
		public void ChestsGiveGoldAndAnItemOnce()
		{
			GameLib app;
			Host h = TalkTo(TestGame.GoldChest, out app, true);
			gameSystem g = h.game;
			int gold = 30000, chest = 11;							// the gold chest's slot, the item chest's 12
			Until(h, () => app.scr_msg_wait == 1);
			Assert.Equal(gold + 100, g.sint_get(app, app.scr_hensu, 308));
			Assert.Equal(new[] { 66, 1 }, new[] { (int)app.gchr_image_num[chest], (app.gchr_flg[chest] >> 29) & 1 });	// open, no event
			Assert.Equal("100 gold", app.code_put_work_str[0]);
			ToEnd(h, app);
			TestGame.Face(h, true);								// once more: nothing
			TestGame.Frames(h, 10);
			Assert.Equal(new[] { 0, 0 }, new int[] { app.scr_hensu[3], app.scr_msg_wait });
			Assert.Equal(gold + 100, g.sint_get(app, app.scr_hensu, 308));
			TestGame.Walk(h, "right", 1);
			TestGame.Face(h, true);								// the second chest
			Until(h, () => app.scr_msg_wait == 1);
			Assert.Equal(2, g.get_have_item_num(app, 379, 0));
			Assert.Equal(68, app.gchr_image_num[chest + 1]);
			ToEnd(h, app);
			Assert.Equal(2, g.sint_bit_get(app, app.scr_hensu, 319, 2, 1) + g.sint_bit_get(app, app.scr_hensu, 319, 2, 2));	// both kept as opened
		}

		/// <summary>Three tiles right of the start the warp takes the player to the second map's tile 13, 15;
		/// one tile left of that its own warp brings the player back beside the first.</summary>
		[Fact]
		public void TheWarpGoesToTheSecondMapAndBack()
		{
			string dir;
			Host h = TestGame.Field(out dir);
			GameLib app = h.game.gameLibWork;
			int p = app.plyIdx;
			TestGame.Walk(h, "right", 3);
			for (int n = 0; (app.gamPha != 13 || app.mapNum != 1) && n < 200; n++) h.Frame();
			TestGame.Frames(h, 5);
			Assert.Equal(new[] { 0, 1, 13 }, new int[] { app.scr_hensu[299], app.scr_hensu[300], app.gamPha });
			Assert.Equal(new[] { 780, 900 }, new int[] { app.gchr_x[p], app.gchr_y[p] });
			Assert.Equal(-1, app.map_emy_data[15][15]);				// no monsters there
			TestGame.Walk(h, "left", 1);
			for (int n = 0; (app.gamPha != 13 || app.mapNum != 0) && n < 200; n++) h.Frame();
			TestGame.Frames(h, 5);
			Assert.Equal(new[] { 0, 0, 13 }, new int[] { app.scr_hensu[299], app.scr_hensu[300], app.gamPha });
			Assert.Equal(new[] { 1020, 900 }, new int[] { app.gchr_x[p], app.gchr_y[p] });
			Assert.Equal(16, app.eveChrCnt);						// the first map's characters again
		}
	}
}
