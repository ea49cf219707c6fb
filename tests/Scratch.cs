using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;

public partial class gameSystem
{
	public class Scratch
	{
		readonly ITestOutputHelper o;
		public Scratch(ITestOutputHelper o) { this.o = o; }
		[Fact]
		public void Explore()
		{
			string dir = Path.Combine(Path.GetTempPath(), "scr-" + Guid.NewGuid().ToString("N"));
			Host host = new Host(dir);
			GameLib app = host.game.gameLibWork;
			for (int i = 0; i < 3; i++) { host.Frame(); o.WriteLine($"f{i} pha {app.gamPha}/{app.gamMod} s0 {app.sys_save[0]} k2 {app.kakin_hensu[2]} k0 {app.kakin_hensu[0]} seed {host.game.bdat_get(app, app.sys_save, 110, 4)} any0 {app.any_buff[0]} ini {app.gamIniFlg}"); }
			for (int i = 0; i < 12; i++) host.Frame();
			host.Tap(480, 302);
			for (int i = 0; i < 150; i++) host.Frame();
			host.Tap(480, 220);
			for (int i = 0; i < 60; i++) host.Frame();
			o.WriteLine($"pha {app.gamPha}/{app.gamMod} file0 {File.ReadAllBytes(Path.Combine(dir, "savedata0"))[0]} len {new FileInfo(Path.Combine(dir, "savedata0")).Length} k6 {new FileInfo(Path.Combine(dir, "savedata6")).Length}");
			Host h2 = new Host(dir);
			GameLib a2 = h2.game.gameLibWork;
			for (int i = 0; i < 40; i++) { h2.Frame(); if (i < 4 || i % 10 == 0) o.WriteLine($"b2 f{i} pha {a2.gamPha}/{a2.gamMod} s0 {a2.sys_save[0]} seed {h2.game.bdat_get(a2, a2.sys_save, 110, 4)} x {a2.srnd_x[1]}"); }
			Host h3 = new Host(dir);
			GameLib a3 = h3.game.gameLibWork;
			for (int i = 0; i < 3; i++) { h3.Frame(); o.WriteLine($"b3 f{i} pha {a3.gamPha}/{a3.gamMod} seed {h3.game.bdat_get(a3, a3.sys_save, 110, 4)} x {a3.srnd_x[1]}"); }
			o.WriteLine($"sub {string.Join(",", h3.game.sub_download_file_tbl)} ext {string.Join(",", h3.game.download_file_ext_tbl)}");
		}
	}
}
