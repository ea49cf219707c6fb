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

		/// <summary>Presses a direction key, one frame each, until the player has walked n tiles, stands still or leaves the field.</summary>
		public static void Walk(Host h, string key, int n)
		{
			GameLib app = h.game.gameLibWork;
			int p = app.plyIdx, x = app.gchr_x[p], y = app.gchr_y[p], still = 0;
			for (int i = 0; i < 200 && Math.Abs(app.gchr_x[p] - x) + Math.Abs(app.gchr_y[p] - y) < n * 60 && still < 8 && app.gamPha == 13; i++) {
				int ox = app.gchr_x[p], oy = app.gchr_y[p];
				h.Key(key);
				h.Frame();
				still = (ox == app.gchr_x[p] && oy == app.gchr_y[p]) ? still + 1 : 0;
			}
			Frames(h, 4);
		}

		/// <summary>The shipped first map's characters: row 11 (talked to from below) and row 13 (from above) by column.</summary>
		public const int Talker = 11, Namer = 12, ItemShop = 13, ArmsShop = 14, Inn = 15, Arena = 16, Gacha = 17, Fighter = 18;
		public const int Elder = 11, Friend = 12, GoldChest = 13, ItemChest = 14;

		/// <summary>From the start (tile 15, 15) up to row 12, along it to column x, facing the character
		/// above (row 11) or below (row 13), select: its event starts.</summary>
		public static void TalkTo(Host h, int x, bool below = false)
		{
			Walk(h, "up", 3);
			if (x != 15) Walk(h, x < 15 ? "left" : "right", Math.Abs(x - 15));
			Face(h, below);
		}

		/// <summary>Turns up (or down) and presses select: the character there is talked to.</summary>
		public static void Face(Host h, bool below)
		{
			h.Key(below ? "down" : "up");
			Frames(h, 3);
			h.Key("enter");
			Frames(h, 2);
		}

		/// <summary>The message's page typed out whole, then a tap on the window (key 10) and n frames.</summary>
		public static void Next(Host h, int n = 15)
		{
			GameLib app = h.game.gameLibWork;
			for (int i = 0; (app.scr_msg_wait != 1 || app.scr_msg_put_cnt < app.scr_msg_cnt_max) && i < 200; i++) h.Frame();
			Frames(h, 5);
			Tap(h, 10, n);
		}

		/// <summary>A tap at a point of the game's 960x640 screen.</summary>
		public static void TapAt(Host h, float x, float y)
		{
			gameSystem g = h.game;
			h.Tap(x * g.view_scale + g.view_x, 640 - (y * g.view_scale + g.view_y));
		}

		/// <summary>The shop's quantity drum (drag area 2): row r of its five (2 the middle) chosen by a tap.</summary>
		public static void TapDrum(Host h, int r)
		{
			gameSystem g = h.game;
			TapAt(h, g.drag_area_x[2] + g.dram_roll_width[2] / 2f, g.drag_area_y[2] + g.drag_key_area_ofy[2] + r * g.drag_btn_height[2] + g.drag_btn_height[2] / 2f);
		}

		/// <summary>A shopkeeper just talked to: "Buy", one of the stock's row r bought, the shop left.</summary>
		public static void Buy(Host h, int r)
		{
			Next(h, 10);
			Tap(h, 14, 12);
			if (r != 0) Tap(h, 14 + r, 3);							// the cursor to it, then chosen
			Tap(h, 14 + r, 6);
			TapDrum(h, 2);
			Frames(h, 12);
			Tap(h, 15, 2);
			Assert.Equal(21, h.game.gameLibWork.shop_sel_flg);			// bought
			Tap(h, 14, 3);
			Tap(h, 8, 10);
		}

		/// <summary>From the main menu's icons, with a seed held: the farm, a planter on its first plot, the seed planted.</summary>
		public static void PlantSeed(Host h)
		{
			GameLib app = h.game.gameLibWork;
			Tap(h, 22, 5);				// farm icon
			Assert.Equal("menu_farm_ctrl", Top(h.game));
			Tap(h, 14, 3);				// the first plot: empty, so the facilities open
			Assert.NotEqual(0, app.mnuFlg & SYS_KEY_BUTTON_ON);
			Tap(h, 14, 3);				// planter
			Tap(h, 22, 5);				// yes
			Assert.Equal(1, app.scr_hensu[3530]);
			Tap(h, 15, 5);				// the message
			Tap(h, 14, 5);				// the plot again: the seed list
			Assert.Equal(3, app.selOpt);
			Assert.Equal(KEY_DIR_15, app.have_item_list[0]);
			Tap(h, 14, 5);				// the seed
			Tap(h, 22, 3);				// yes: select, then decide
			Tap(h, 22, 5);
			Assert.Equal(KEY_DIR_15, app.scr_hensu[3536]);
			Assert.Equal(KEY_DIR_25, app.scr_hensu[3542]);
			Assert.Equal(0, app.scr_flg[660 + KEY_DIR_15]);
			Assert.True(app.scr_hensu[3548] > 0);					// the crop it will give
		}

		/// <summary>The event's messages tapped away until it is over.</summary>
		public static void EndEvent(Host h)
		{
			GameLib app = h.game.gameLibWork;
			for (int i = 0; app.scr_hensu[3] != 0 && i < 10; i++) Next(h);
			Assert.Equal(0, app.scr_hensu[3]);
		}

		/// <summary>The story step: the elder (row 13, column 11) talked to; then the companion beside him joins.</summary>
		public static void Story(Host h, bool join)
		{
			TalkTo(h, Elder, true);
			EndEvent(h);
			if (!join) return;
			Walk(h, "right", Friend - Elder);
			Face(h, true);
			EndEvent(h);
		}

		/// <summary>A battle from its start: the attack button until the results, tapped away back to the field.</summary>
		public static void WinBattle(Host h)
		{
			GameLib app = h.game.gameLibWork;
			for (int n = 0; app.gamPha != 34 && n < 200; n++) h.Frame();
			Assert.Equal(34, app.gamPha);
			for (int n = 0; app.btl_pha != 19 && n < 3000; n++) {
				if (app.btl_pha == 2) h.Tap(890, 171);				// the attack button
				else h.Frame();
			}
			Assert.Equal(19, app.btl_pha);
			for (int n = 0; app.gamPha != 13 && n < 40; n++) {
				Frames(h, 20);
				h.Tap(480, 320);
			}
			Frames(h, 20);
		}

		/// <summary>A new game's field with the main menu open.</summary>
		public static Host MainMenu()
		{
			string dir;
			Host h = Field(out dir);
			Menu(h);
			return h;
		}

		/// <summary>The field's menu button (soft key 1) and the slide-in.</summary>
		public static void Menu(Host h)
		{
			TapKey(h, 8);
			Frames(h, 12);
			Assert.Equal(KEY_DIR_18, h.game.gameLibWork.mnuFlg);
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
