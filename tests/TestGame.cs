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

		/// <summary>Through the first download to the title screen, as the boot test goes.</summary>
		public static Host Title(out string dir)
		{
			dir = NewDir();
			Host host = New(dir);
			Frames(host, 15);
			host.Tap(480, 302);
			Frames(host, 150);
			host.Tap(480, 220);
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

		/// <summary>The component alone, no Start: its tables and field defaults.</summary>
		public static gameSystem Bare()
		{
			return new GameObject("test").AddComponent<gameSystem>();
		}
	}
}
