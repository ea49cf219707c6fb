using System;
using System.IO;
using UnityEngine;
using Xunit;

public partial class gameSystem
{
	/// <summary>Test helper: games made as the host makes them, each in its own data folder.</summary>
	public static class TestGame
	{
		public static string NewDir()
		{
			return Path.Combine(Path.GetTempPath(), "gt-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>A new game as the host makes it. Unity holds one game per process, so the
		/// static start-up mode goes back to 0 for each.</summary>
		public static Host New(string dir)
		{
			gameWork = new GameWork();
			return new Host(dir);
		}

		public static void Frames(Host host, int n)
		{
			for (int i = 0; i < n; i++) host.Frame();
		}

		/// <summary>Started and two frames run: the records exist and the data check is next.</summary>
		public static Host Started(out string dir)
		{
			dir = NewDir();
			Host host = New(dir);
			Frames(host, 2);
			return host;
		}

		/// <summary>Through the first download, the intro and the analytics consent (agreed) to the title
		/// screen, as the boot test goes.</summary>
		public static Host Title(out string dir)
		{
			dir = NewDir();
			Host host = New(dir);
			Frames(host, 15);
			host.Tap(480, 302);
			Frames(host, 150);
			host.Tap(480, 220);
			Frames(host, 135);			// the intro takes a tap after 3 seconds
			host.Tap(480, 320);
			Frames(host, 15);
			host.Tap(480, 70);
			Frames(host, 60);
			return host;
		}

		/// <summary>A tap on the centre of the area a draw registered for key k this frame.</summary>
		public static void TapKey(Host h, int k)
		{
			gameSystem g = h.game;
			long x = g.sys_button_key[k, 0], y = g.sys_button_key[k, 1], w = g.sys_button_key[k, 2], ht = g.sys_button_key[k, 3];
			Assert.True(x != -1 && w > 0, "key " + k + " is not registered");
			h.Tap((x + w / 2f) * g.view_scale + g.view_x, 640 - ((y + ht / 2f) * g.view_scale + g.view_y));
		}

		/// <summary>Title, New Game, the licence accepted, Normal: the field.</summary>
		public static Host Field(out string dir)
		{
			Host h = Title(out dir);
			TapKey(h, 10);				// press to start
			Frames(h, 30);
			TapKey(h, 14);				// New Game
			Frames(h, 20);
			TapKey(h, 15);				// accept the licence
			Frames(h, 20);
			TapKey(h, 15);				// Normal
			Frames(h, 30);
			GameLib app = h.game.gameLibWork;
			Assert.Equal(KEY_DIR_SC_DN, app.gamPha);
			Frames(h, 5);
			return h;
		}

		/// <summary>The field's menu button (soft key 1) and the slide-in.</summary>
		public static Host MainMenu()
		{
			string dir;
			Host h = Field(out dir);
			TapKey(h, 8);
			Frames(h, 12);
			Assert.Equal(KEY_DIR_18, h.game.gameLibWork.mnuFlg);
			return h;
		}

		/// <summary>An event script message command (\G(...)\ etc.) as the message parser runs it.</summary>
		public static void RunMessageCommand(gameSystem g, GameLib app, string text)
		{
			byte[] cmd = System.Text.Encoding.ASCII.GetBytes(text);
			int at = app.scr_data.Length - 100;
			for (int i = 0; i < cmd.Length; i++) app.scr_data[at + i] = (sbyte)cmd[i];
			app.scr_msg_idx = at;
			g.msg_game_set(app);
			app.scr_msg_idx = -1;
			app.scr_msg_wait = 5;
		}

		/// <summary>Test data: the monster table file the battle reads (set1_022), one monster: HP 30, strength 5,
		/// defence 1, speed 5, 10 experience, 10 gold.</summary>
		public static void WriteMonsters(string dir)
		{
			int[] f = new int[16];
			f[0] = 30; f[2] = 5; f[3] = 1; f[4] = 1; f[5] = 1; f[6] = 5; f[8] = 10; f[9] = 10;
			System.Collections.Generic.List<byte> b = new System.Collections.Generic.List<byte> { 1, 0, 16, 0 };
			foreach (int v in f) b.AddRange(BitConverter.GetBytes(v));
			System.IO.File.WriteAllBytes(System.IO.Path.Combine(dir, "set1_022"), b.ToArray());
		}

		/// <summary>A tap on key k, then n frames.</summary>
		public static void Tap(Host h, int k, int n)
		{
			TapKey(h, k);
			Frames(h, n);
		}

		/// <summary>The ctrl method of the open menu on top of the menu stack.</summary>
		public static string Top(gameSystem g)
		{
			return g.menu_func_tbl[g.delegate_idx - 1][0].Method.Name;
		}

		/// <summary>The component alone, no Start: its tables and field defaults.</summary>
		public static gameSystem Bare()
		{
			return new GameObject("test").AddComponent<gameSystem>();
		}
	}
}
