using System.IO;
using Xunit;

public partial class gameSystem
{
	/// <summary>The point purchase and the shop's page turning.</summary>
	public class ShopTests
	{
		[Fact]
		public void APurchaseAnsweredUnpaidCreditsNothingAndEndsTheRequest()
		{
			string dir;
			Host h = TestGame.Title(out dir);
			gameSystem g = h.game;
			GameLib app = g.gameLibWork;
			g.kakin_req_flg = 6;
			h.Frame();
			Assert.Equal("point_buy", Binding.Requests[Binding.Requests.Count - 1]);
			Assert.Equal(8, g.kakin_req_flg);
			Assert.Equal(1, g.admob_cancel_item_buy_chk);		// no ad-free item bought
			h.Frame();
			Assert.Equal(0, g.kakin_req_flg);
			Assert.Equal(0, g.kakin_dat_get(app));

			Binding.TestPointsToAdd = 500;				// a test's own purchase: credited and saved
			g.kakin_req_flg = 7;
			TestGame.Frames(h, 2);
			Assert.Equal(500, g.kakin_dat_get(app));
			Assert.Equal(500, Binding.UserPoints);
			byte[] rec = File.ReadAllBytes(Path.Combine(dir, "savedata6"));
			Assert.Equal(500 ^ 273, rec[0] | rec[1] << 8);
		}

		[Fact]
		public void PageUpWrapsToTheLastPage()
		{
			gameSystem g = TestGame.Bare();
			int start = 0, csr = 2;
			g.menu_page_up(ref start, ref csr, 13, 6);
			Assert.Equal(new[] { 12, 12 }, new[] { start, csr });	// cursor 14 clamped to the last entry
			start = 0; csr = 2;
			g.menu_page_up(ref start, ref csr, 12, 6);			// an even count: the last full page
			Assert.Equal(new[] { 6, 8 }, new[] { start, csr });
			g.menu_page_up(ref start, ref csr, 12, 6);
			Assert.Equal(new[] { 0, 2 }, new[] { start, csr });
		}

		[Fact]
		public void PageDownWrapsToTheFirstPageKeepingTheRow()
		{
			gameSystem g = TestGame.Bare();
			int start = 6, csr = 9;
			g.menu_page_down(ref start, ref csr, 14, 6, 2);
			Assert.Equal(new[] { 12, 12 }, new[] { start, csr });	// past the end: first column of the last row
			g.menu_page_down(ref start, ref csr, 14, 6, 2);
			Assert.Equal(new[] { 0, 0 }, new[] { start, csr });
		}
	}
}
