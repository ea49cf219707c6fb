// Stand-in for Unity's Social API (UnityEngine.Social, the game centre / Google Play Games sign-in). No sign-in
// service is reached: asked to authenticate, it signs in a local player; achievement reports succeed and are
// recorded, and the achievements window only records that it was asked for (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();
		public static readonly List<string> reported = new List<string>();
		public static int achievementsShown;

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			reported.Add(achievementID + ":" + progress);
			if (callback != null) callback(true);
		}
		public static void ShowAchievementsUI() { achievementsShown++; }

		public sealed class LocalUser
		{
			public bool authenticated { get; private set; }
			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				if (callback != null) callback(true);
			}
		}
	}
}
