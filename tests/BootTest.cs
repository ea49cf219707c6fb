using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public partial class gameSystem
{
	/// <summary>The game started as the example starts it, one frame at a time.</summary>
	public class BootTest
	{
		[Fact]
		public void FirstInstallDownloadsItsDataAndReachesTheTitle()
		{
			string dir = TestGame.NewDir();
			Host host = TestGame.New(dir);
			GameLib app = host.game.gameLibWork;
			TestGame.Frames(host, 15);
			Assert.Equal(61, app.gamPha);		// the data check asks to download
			host.Tap(480, 302);				// first choice: device memory
			TestGame.Frames(host, 150);
			Assert.True(host.game.chk_md5(Path.Combine(dir, "data19.bin"), Path.Combine(dir, "data19_hs.bin")));
			host.Tap(480, 220);				// "Start game"
			TestGame.Frames(host, 135);
			host.Tap(480, 320);				// a first start: the intro, then the analytics consent
			TestGame.Frames(host, 15);
			host.Tap(480, 70);
			TestGame.Frames(host, 60);
			Assert.Equal(7, app.gamPha);
		}
	}
}
