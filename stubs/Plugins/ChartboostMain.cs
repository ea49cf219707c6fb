// Stand-in for the ad SDK wrapper `ChartboostMain` (banners, interstitials, rewarded videos). Ads never
// load and never show: a banner request is counted (bannerRequests) and fails (status 2), and an interstitial
// or a rewarded video asked to show is reported closed at the next frame, by calling the game's static
// gameSystem.closeInterstitial() or gameSystem.closeRewardBasedVideo() as the SDK's close callback does (the
// host steps it with MonoBehaviour.StepCoroutines()).
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class ChartboostMain
{
	static readonly ChartboostMain instance = new ChartboostMain();
	public static ChartboostMain GetInstance() { return instance; }

	int bannerStat;	// 0 none requested, 2 failed to load
	public int bannerRequests { get; private set; }
	public double timeoutSeconds { get; private set; }
	public bool bannerVisible { get; private set; }

	public void set_timeout(double seconds) { timeoutSeconds = seconds; }
	public void RequestInterstitial(int scene) { }
	public void RequestBanner(int pos, int size, int scene) { bannerRequests++; bannerStat = 2; }
	public int get_ad_banner_stat() { return bannerStat; }
	public void ShowBanner() { bannerVisible = false; }
	public void HideBanner() { bannerVisible = false; }
	public void ShowInterstitial(int scene) { MonoBehaviour.Schedule(ReportClosed("closeInterstitial")); }
	public void RequestRewardBasedVideo() { }
	public void RequestRewardBasedVideoDraw() { MonoBehaviour.Schedule(ReportClosed("closeRewardBasedVideo")); }

	static IEnumerator ReportClosed(string callback)
	{
		yield return null;
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type t = a.GetType("gameSystem");
			MethodInfo m = t == null ? null : t.GetMethod(callback, BindingFlags.Public | BindingFlags.Static);
			if (m != null) { m.Invoke(null, null); yield break; }
		}
	}
}
