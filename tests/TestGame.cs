using System;
using System.IO;
using UnityEngine;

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

		/// <summary>The component alone, no Start: its tables and field defaults.</summary>
		public static gameSystem Bare()
		{
			return new GameObject("test").AddComponent<gameSystem>();
		}
	}
}
