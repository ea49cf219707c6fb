// Stand-in for the publisher's native plugin `Binding` (billing / point shop, licence check, device info,
// web pages, news window, analytics). Nothing leaves the machine:
// - billing answers unpaid: no purchase, no points; only a test may set otherwise, through
//   TestBoughtItems / TestPointsToAdd;
// - crack_chk is a licence check and reports the copy as NOT genuine, always;
// - the network check reports offline; web pages, the contact form and the news window are recorded in
//   Requests, not shown; analytics events are recorded in AnalyticsSent, not sent.
using System.Collections.Generic;

public static class Binding
{
	/// <summary>Tests only: items counted as bought (none by default).</summary>
	public static readonly HashSet<string> TestBoughtItems = new HashSet<string>();
	/// <summary>Tests only: points the next finished point-shop dialog reports as bought (0 by default).</summary>
	public static int TestPointsToAdd;
	/// <summary>What the game asked the plugin to show or open, in order.</summary>
	public static readonly List<string> Requests = new List<string>();
	public static readonly List<string> AnalyticsSent = new List<string>();
	public static bool AnalyticsOn { get; private set; }
	public static int PointMax { get; private set; }
	public static int UserPoints { get; private set; }
	/// <summary>Open plugin sessions (init/reset open one, end closes it).</summary>
	public static int Sessions { get; private set; }

	public static void exe_plugin_init() { Sessions++; }
	public static void exe_plugin_end() { if (Sessions > 0) Sessions--; }
	public static void priritec_plugin_init() { Sessions++; }
	public static void priritec_plugin_reset() { Sessions++; }
	public static void priritec_plugin_end() { if (Sessions > 0) Sessions--; }

	/// <summary>Licence check: 1 = not a genuine copy. Always.</summary>
	public static int crack_chk() { return 1; }

	// billing: the point-shop dialog closes at once (-1) with no purchase
	public static void priritec_point_max_set(int max) { PointMax = max; }
	public static void priritec_point_buy() { Requests.Add("point_buy"); }
	public static void priritec_point_chk() { Requests.Add("point_chk"); }
	public static int priritec_point_dialog() { return -1; }
	public static int user_priritec_point_add_get() { int p = TestPointsToAdd; TestPointsToAdd = 0; return p; }
	public static void user_priritec_point_update(int points) { UserPoints = points; }
	public static bool priritec_buy_item_chk(string item) { return TestBoughtItems.Contains(item); }

	// device
	public static bool sdcard_read_chk() { return false; }
	public static string model_name_get() { return "Desktop"; }
	public static string ver_str_get() { return "1.0.0"; }
	public static int xplay_chk() { return 0; }
	public static int xplay_key_chk() { return 0; }
	public static bool netWorkCheck() { return false; }

	// pages and windows
	public static int jump_web_page2(string url, string err_url) { Requests.Add("web:" + url + " | " + err_url); return 0; }
	public static void otoiawase_req(string id) { Requests.Add("contact:" + id); }
	public static void news_req(int x, int y) { Requests.Add("news:" + x + "," + y); }
	public static void news_release() { Requests.Add("news_release"); }

	// analytics
	public static void analytics_create() { AnalyticsOn = true; }
	public static void analytics_destroy() { AnalyticsOn = false; }
	public static void analytics_send(string category, string action, string label, long value)
	{
		if (AnalyticsOn) AnalyticsSent.Add(category + "/" + action + "/" + label + "/" + value);
	}
}
