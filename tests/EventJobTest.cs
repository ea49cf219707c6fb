using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

public partial class gameSystem
{
	/// <summary>The event-script job: a map script the test writes into its data folder shows a message,
	/// a tap turns the page, a choice is tapped and both the text and the byte code branch on it.</summary>
	public class EventJobTest
	{
		static void Add(List<byte> b, params int[] v) { foreach (int x in v) b.Add((byte)x); }
		static void Text(List<byte> b, string s) { b.AddRange(Encoding.ASCII.GetBytes(s)); }

		/// <summary>The first map's script file 001, read after the placeholder 000 whose label 0 jumps to label 1
		/// (labels ff fc n; references fc n). Label 1 makes the map's characters (the placeholder's table at
		/// label 2), shows message 5, then sets flag 150 to 1 when choice 0 was taken (scr_hensu[4] == 0), else
		/// to 2, and idles at label 3. Message text: 0 a new line, \K the page's end, \P..\P a choice,
		/// \U wait for the choice, \4000 + n the text of choice n, \E the end.</summary>
		static void WriteScript(string dir)
		{
			WriteScript(dir, b => {
				Text(b, "Hello there."); b.Add(0);
				Text(b, "Shall we go?\\K");
				Text(b, "\\PYes\\P"); b.Add(0);
				Text(b, "\\PNo\\P\\U");
				Text(b, "\\4000"); b.Add(0); Text(b, "Off we go.\\E");
				Text(b, "\\4001"); b.Add(0); Text(b, "Maybe later.\\E");
			});
		}

		static void WriteScript(string dir, Action<List<byte>> message)
		{
			byte[] res = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "emstr_001.bytes"));
			List<byte> b = new List<byte>();
			Add(b, 0xff, 0xfc, 1);
			Add(b, 6, 0xfc, 2);							// make the characters of table 2
			Add(b, 2, 0xfc, 5);							// message 5
			Add(b, 26, 247, 0, 4, 0, 0, 0, 0xfc, 6);		// scr_hensu[4] == 0: to label 6
			Add(b, 23, 150, 0, 2, 0);						// scr_flg[150] = 2
			Add(b, 1, 0xfc, 3);
			Add(b, 0xff, 0xfc, 6);
			Add(b, 23, 150, 0, 1, 0);						// scr_flg[150] = 1
			Add(b, 0xff, 0xfc, 3, 0, 1, 0xfc, 3);			// label 3: stop, again
			Add(b, 0xff, 0xfc, 5);
			message(b);
			int at = Array.IndexOf(res, (byte)0xff, 3);		// the placeholder's label 2 on
			while (res[at + 2] != 2) at = Array.IndexOf(res, (byte)0xff, at + 1);
			for (int i = at; i < res.Length; i++) b.Add(res[i]);
			File.WriteAllBytes(Path.Combine(dir, "emstr_001"), b.ToArray());
		}

		/// <summary>The field with the test's script: the first download, New Game, the licence, Normal.</summary>
		static Host FieldWithScript(out GameLib app, Action<string> write = null)
		{
			string dir = TestGame.NewDir();
			Directory.CreateDirectory(dir);
			(write ?? WriteScript)(dir);
			Host h = TestGame.New(dir);
			TestGame.Frames(h, 15);
			h.Tap(480, 302);
			TestGame.Frames(h, 150);
			h.Tap(480, 220);
			TestGame.Frames(h, 60);
			TestGame.TapKey(h, 10);				// press to start
			TestGame.Frames(h, 30);
			TestGame.TapKey(h, 14);				// New Game
			TestGame.Frames(h, 20);
			TestGame.TapKey(h, 15);				// the licence
			TestGame.Frames(h, 20);
			TestGame.TapKey(h, 15);				// Normal
			app = h.game.gameLibWork;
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
			Until(h, () => app.gamPha == 13 && app.scr_msg_wait == 1);
			TestGame.Frames(h, 8);						// new text holds the keys a few frames
			Assert.Equal(new[] { "Hello there.", "Shall we go?" }, new[] { app.scr_msg[0], app.scr_msg[1] });
			Assert.True(app.scr_msg_put_cnt < app.scr_msg_cnt_max);		// still being typed out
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

		[Fact]
		public void TappingTheSelectedChoiceTakesIt()
		{
			GameLib app;
			Host h = FieldWithScript(out app);
			ToChoice(h, app);
			Assert.Equal(0, app.sel_idx);
			TestGame.TapKey(h, 14);				// "Yes", already selected: taken
			Until(h, () => app.scr_msg_wait == 1);
			Assert.Equal(0, app.scr_hensu[4]);
			Assert.Equal("Off we go.", app.scr_msg[0]);
			Until(h, () => app.scr_msg_put_cnt == app.scr_msg_cnt_max);
			TestGame.Frames(h, 5);
			TestGame.TapKey(h, 10);				// the message ends, the byte code goes on
			TestGame.Frames(h, 5);
			Assert.Equal(new[] { -1, 0 }, new int[] { app.scr_msg_idx, app.scr_msg_wait });
			Assert.Equal(1, app.scr_flg[150]);
		}

		[Fact]
		public void TheOtherChoiceIsPickedThenTaken()
		{
			GameLib app;
			Host h = FieldWithScript(out app);
			ToChoice(h, app);
			TestGame.TapKey(h, 15);				// "No": the cursor moves to it
			TestGame.Frames(h, 3);
			Assert.Equal(new[] { 1, 2 }, new int[] { app.sel_idx, app.scr_msg_wait });
			TestGame.TapKey(h, 15);				// and now it is taken
			Until(h, () => app.scr_msg_wait == 1);
			Assert.Equal(1, app.scr_hensu[4]);
			Assert.Equal("Maybe later.", app.scr_msg[0]);
			Until(h, () => app.scr_msg_put_cnt == app.scr_msg_cnt_max);
			TestGame.Frames(h, 5);
			TestGame.TapKey(h, 10);
			TestGame.Frames(h, 5);
			Assert.Equal(new[] { -1, 0 }, new int[] { app.scr_msg_idx, app.scr_msg_wait });
			Assert.Equal(2, app.scr_flg[150]);
			Assert.Equal(13, app.gamPha);
		}

		/// <summary>A tap on name-input key k, then a few frames.</summary>
		static void Key(Host h, int k)
		{
			TestGame.TapKey(h, k);
			TestGame.Frames(h, 3);
		}

		/// <summary>The script's message command \G(G=4,P=0)\ opens the name input for the party's first
		/// member; keys typed with taps, OK, Yes: the name is stored and the message goes on with it.</summary>
		[Fact]
		public void NameInputFromTheScriptStoresTheTypedName()
		{
			GameLib app;
			Host h = FieldWithScript(out app, dir => WriteScript(dir, b => {
				Text(b, "Your name?\\K");
				Text(b, "\\G(G=4,P=0)\\K");
				Text(b, "Hello, Wn0AW!\\E");				// Wn0A..W: up to 10 letters of name 0
			}));
			Until(h, () => app.gamPha == 13 && app.scr_msg_wait == 1);
			TestGame.Frames(h, 40);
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
	}
}
