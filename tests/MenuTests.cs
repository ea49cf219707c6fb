using Xunit;

public partial class gameSystem
{
	/// <summary>Part D: the weapon records the equipment and status menus read.</summary>
	public class MenuTests
	{
		[Fact]
		public void WeaponRecordsPackTheirFieldsInHalfWords()
		{
			gameSystem g = TestGame.Started(out _).game;
			GameLib app = g.gameLibWork;
			g.wep_work_init(app);
			Assert.Equal(0, g.get_empty_wep_work(app));
			g.set_wep_param(app, 1, 0, 120);
			Assert.Equal(1, g.get_empty_wep_work(app));
			g.set_wep_param(app, 1, 1, 4100);
			g.set_wep_param(app, 1, 14, 9);
			Assert.Equal(4, g.get_wep_param(app, 1, 1));		// attack wraps at 4096
			Assert.Equal(9, g.get_wep_param(app, 1, 14));		// top nibble kept apart
			g.set_wep_param(app, 1, 6, 7);
			g.set_wep_param(app, 1, 2, 200);
			Assert.Equal(-56, g.get_wep_param(app, 1, 2));		// signed byte
			Assert.Equal(7, g.get_wep_param(app, 1, 6));		// the other half kept
			g.set_wep_param(app, 1, 10, 3);
			g.set_wep_param(app, 1, 11, 21);
			g.set_wep_param(app, 1, 12, 5);
			Assert.Equal(2, g.get_wep_slot_num(app, 1));		// 21 and empty slots not counted
			g.wep_work_clr(app, 0);					// 1-based: 0 clears nothing
			Assert.Equal(1, g.get_empty_wep_work(app));
			g.wep_work_clr(app, 1);
			Assert.Equal(0, g.get_empty_wep_work(app));
		}
	}
}
