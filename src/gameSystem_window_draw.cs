/*
 * gameSystemクラス
 */
public partial class gameSystem {
	// Window colours 0..11: fill colour, (unused), gradient top and bottom colours.
	private	int[][]	win_col_tbl = new int[][]
	{
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 },
		new int[] { 3539071, 3539071, 3693126, 1979178 }
	};
	// Fill pattern of window colours 0..11.
	private	int[]	win_col_ptn_tbl = new int[] { 211, 211, 211, 211, 211, 211, 211, 211, 211, 211, 211, 211 };
	// Button rows, centred in the 944-wide window: x offset, width, step. Rows 0..4 text
	// buttons (1..5 of them), 5..9 portraits (1..5), 10..12 cursor layout (1..3 columns).
	private	short[,]	sel_btn_pos_tbl = new short[13, 3]
	{
		{ 332, 280, 300 },
		{ 182, 280, 300 },
		{ 92, 240, 260 },
		{ 42, 200, 220 },
		{ 19, 170, 184 },
		{ 397, 150, 170 },
		{ 312, 150, 170 },
		{ 227, 150, 170 },
		{ 142, 150, 170 },
		{ 57, 150, 170 },
		{ 352, 240, 260 },
		{ 222, 240, 260 },
		{ 92, 240, 260 }
	};

	/// <summary>
	/// Draws one framed panel at (x,y) of size wh by ht. Only the first branch whose bit test
	/// matches mode runs, so the order of the else-if chain decides the style when mode carries
	/// several bits. col_num indexes win_col_tbl and win_col_ptn_tbl, and rgb_alpha is a percentage
	/// applied to most pieces. The buttons of sel_window_draw_sub pass mode 1 or 16385, and both
	/// take the first branch.
	/// </summary>
	private	void	window_draw( gameSystem.GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha )
	{
		int	a,b,c,d;
		// alpha_max stays 100 unless a mode bit below replaces it, and it scales only the fill,
		// not the frame pieces.
		int	alpha_max =	100;
		int	gr_col1 = 0;
		int	gr_col2 = 0;
		int	gr_idx = 0;
		if( ( mode & 1048576 ) != 0 )
		{
			// With this bit set, alpha_max alternates between KEY_DIR_ANA_ALL and twice that,
			// switching every two ticks of app.sysTim, so the fill pulses.
			alpha_max = KEY_DIR_ANA_ALL + (app.sysTim/2 & 1) * KEY_DIR_ANA_ALL;
		}
		else if( ( mode & 16384 ) != 0 )
		{
			// Checked only when the bit above is clear; sel_window_draw_sub sets this bit on the
			// highlighted button.
			alpha_max = icade_col_par_get();
		}
		if( ( mode & 32768 ) != 0 )
		{
			// Outside the else-if, so this bit overrides either value set above.
			alpha_max = KEY_DIR_16;
		}
		if( ( mode & 129 ) != 0 )
		{
			// Colour 11 skips the fill and draws only the frame.
			if( col_num != 11 )
			{
				// a and b are 16.16 fixed-point ratios of the area to cover over the pattern size;
				// adding 58982 before the last division keeps a ratio that truncated just below a
				// whole percent, such as a=65534, at c=100, as is an exact a=65535.
				a = ( wh - KEY_DIR_SC_UP ) * 65535 / get_ptn_width( app, win_col_ptn_tbl[col_num] );
				b = ( ht - 8 ) * 65535 / get_ptn_height( app, win_col_ptn_tbl[col_num] );
				c = ( a * 100 + 58982 ) / 65535;
				d = ( b * 100 + 58982 ) / 65535;
				// The fill sits 6 px right and 4 px down, at alpha_max scaled by rgb_alpha, e.g.
				// 50 and 80 give 40.
				draw_ptn_sub2( app, win_col_ptn_tbl[col_num], x+6, y+4, c, d, 0, 100, alpha_max*rgb_alpha/100, 0, 0, 0, 0, 0, 0 );
			}
			// Edge pieces are scaled against a fixed 10 px, giving the percentages that stretch
			// them between the corners.
			a = ( wh - KEY_DIR_6 ) * 65535 / 10;
			b = ( ht - KEY_DIR_6 ) * 65535 / 10;
			c = ( a * 100 + 58982 ) / 65535;
			d = ( b * 100 + 58982 ) / 65535;
			// In this style the edges sit a few pixels outside the rectangle (y-2, x-4, and +2 or
			// +4 on the far sides); 184 and 189 stretch horizontally, 186 and 187 vertically.
			draw_ptn_sub2( app, 184, x+10, y-2, c, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 189, x+10, y+ht-KEY_DIR_16+2, c, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 186, x-4, y+10, 100, d, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 187, x+wh-KEY_DIR_16+4, y+10, 100, d, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			// The four corners are drawn last, at a fixed 100% scale.
			draw_ptn_sub2( app, 191, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 192, x+wh-KEY_DIR_16, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 194, x+wh-KEY_DIR_16, y+ht-KEY_DIR_16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 193, x, y+ht-KEY_DIR_16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
		}
		else if( ( mode & 4 ) != 0 )
		{
			// gr_idx is always 0 here, so columns 2 and 3 of the colour row give the gradient's
			// two colours.
			gr_col1 = win_col_tbl[col_num][gr_idx+2];
			gr_col2 = win_col_tbl[col_num][gr_idx+3];
			// The gradient starts 5 px below y and is 3 px shorter than ht, with both ends at
			// rgb_alpha.
			fillRectGradationRGB( x, y+5, wh, ht-3, gr_col1, gr_col2, rgb_alpha, rgb_alpha, 0 );
			// Pattern 209 is scaled so its 603 px span covers wh, then drawn at the top and at
			// y+ht.
			a = wh * 65535 / 603;
			c = ( a * 100 + 58982 ) / 65535;
			draw_ptn_sub( app, 209+gr_idx, x, y, c, 100, 0 );
			draw_ptn_sub( app, 209+gr_idx, x, y+ht, c, 100, 0 );
		}
		else if( ( mode & KEY_DIR_10 ) != 0 )
		{
			// Same fill-then-frame layout as the first branch, but with the fill at (x+10,y+6) and
			// the frame kept inside the rectangle.
			if( col_num != 11 )
			{
				if( col_num == 4 )
				{
					a = ( wh - KEY_DIR_6 ) * 65535 / get_ptn_width( app, 211 );
					b = ( ht - KEY_DIR_SC_UP ) * 65535 / get_ptn_height( app, 211 );
					c = ( a * 100 + 58982 ) / 65535;
					d = ( b * 100 + 58982 ) / 65535;
				}
				else
				{
					a = ( wh - KEY_DIR_6 ) * 65535 / get_ptn_width( app, win_col_ptn_tbl[col_num] );
					b = ( ht - KEY_DIR_SC_UP ) * 65535 / get_ptn_height( app, win_col_ptn_tbl[col_num] );
					c = ( a * 100 + 58982 ) / 65535;
					d = ( b * 100 + 58982 ) / 65535;
				}
				draw_ptn_sub2( app, win_col_ptn_tbl[col_num], x+10, y+6, c, d, 0, 100, alpha_max*rgb_alpha/100, 0, 0, 0, 0, 0, 0 );
			}
			a = ( wh - KEY_DIR_6 ) * 65535 / 10;
			b = ( ht - KEY_DIR_6 ) * 65535 / 10;
			c = ( a * 100 + 58982 ) / 65535;
			d = ( b * 100 + 58982 ) / 65535;
			draw_ptn_sub2( app, 184, x+10, y, c, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 189, x+10, y+ht-KEY_DIR_16, c, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 186, x, y+10, 100, d, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 187, x+wh-KEY_DIR_16, y+10, 100, d, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 183, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 185, x+wh-KEY_DIR_16, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 190, x+wh-KEY_DIR_16, y+ht-KEY_DIR_16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 188, x, y+ht-KEY_DIR_16, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			// Optional side markers, pattern 196 or 197 on both sides at ht/2-9; the KEY_DIR_2 bit
			// wins over 8.
			if( ( mode & KEY_DIR_2 ) != 0 )
			{
				draw_ptn_sub2( app, 196, x, y+(ht/2-9), 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
				draw_ptn_sub2( app, 196, x+wh-KEY_DIR_5, y+(ht/2-9), 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			}
			else if( ( mode & 8 ) != 0 )
			{
				draw_ptn_sub2( app, 197, x, y+(ht/2-9), 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
				draw_ptn_sub2( app, 197, x+wh-KEY_DIR_5, y+(ht/2-9), 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			}
		}
		else if( ( mode & ( 32 | SYS_KEY_BUTTON_OFF ) ) != 0 )
		{
			// With SYS_KEY_BUTTON_OFF set the gradient fill is skipped and only the frame is
			// drawn; the frame here is always at 100% whatever rgb_alpha is.
			if( ( mode & SYS_KEY_BUTTON_OFF ) == 0 )
			{
				fillRectGradationRGB( x+10, y+6, wh-KEY_DIR_6, ht-KEY_DIR_SC_UP, 3539071, 0, 80, 80, 0 );
			}
			a = ( wh - KEY_DIR_6 ) * 65535 / 10;
			b = ( ht - KEY_DIR_6 ) * 65535 / 10;
			c = ( a * 100 + 58982 ) / 65535;
			d = ( b * 100 + 58982 ) / 65535;
			draw_ptn_sub2( app, 184, x+10, y, c, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 189, x+10, y+ht-KEY_DIR_16, c, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 186, x, y+10, 100, d, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 187, x+wh-KEY_DIR_16, y+10, 100, d, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 183, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 185, x+wh-KEY_DIR_16, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 190, x+wh-KEY_DIR_16, y+ht-KEY_DIR_16, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 188, x, y+ht-KEY_DIR_16, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
		}
		else if( ( mode & SYS_KEY_BUTTON_ON ) != 0 )
		{
			// Edges scale against 4 px after 62 px of corners, and a scale that is not positive
			// skips the edge: wh=62 gives a=0 and c=0, while wh=66 gives c=100.
			a = ( wh - 62 ) * 65535 / 4;
			b = ( ht - 62 ) * 65535 / 4;
			c = ( a * 100 + 58982 ) / 65535;
			d = ( b * 100 + 58982 ) / 65535;
			if( c > 0 )
			{
				draw_ptn_sub2( app, 271, x+KEY_DIR_17, y, c, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
				draw_ptn_sub2( app, 273, x+KEY_DIR_17, y+ht-KEY_DIR_21, c, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			}
			if( d > 0 )
			{
				draw_ptn_sub2( app, 272, x, y+KEY_DIR_17, 100, d, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
				draw_ptn_sub2( app, 274, x+wh-KEY_DIR_21, y+KEY_DIR_17, 100, d, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			}
			draw_ptn_sub2( app, 267, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 268, x+wh-KEY_DIR_21, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 270, x+wh-KEY_DIR_21, y+ht-KEY_DIR_21, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 269, x, y+ht-KEY_DIR_21, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
		}
		else if( ( mode & USER_KEY_BUTTON_MAX ) != 0 )
		{
			if( ( mode & 1064960 ) != 0 )
			{
				// Each of the bytes 0xff, 0x7c and 0x5d is scaled by alpha_max percent and masked
				// to a byte, e.g. alpha_max 50 gives 0x7f, 0x3e and 0x2e, under 0x7F in the top
				// byte. 1064960 is 1048576|16384, the two bits that set alpha_max above.
				fillRectRGB( x, y, wh, ht,
					( 0xff * alpha_max / 100 & 0xff ) + ( ( 0x7c * alpha_max / 100 & 0xff ) << 8 ) + ( ( 0x5d * alpha_max / 100 & 0xff ) << 16 ) + 0x7F000000,
					0/*枠色*/, 1/*塗りつぶしフラグ*/
				);

			}
			else
			{
				// Without those bits the fill keeps the same top byte with all colour bytes zero.
				fillRectRGB( x, y, wh, ht, 0x7F000000, 0/*枠色*/, 1/*塗りつぶしフラグ*/ );
			}
		}
		else if( ( mode & SYS_KEY_BUTTON_MOVE_END ) != 0 )
		{
			// The fill matches the KEY_DIR_10 branch, but the frame is only top and bottom edges
			// plus the two top corners 316 and 317, with the bottom edge one pixel higher.
			if( col_num != 11 )
			{
				if( col_num == 4 )
				{
					a = ( wh - KEY_DIR_6 ) * 65535 / get_ptn_width( app, 211 );
					b = ( ht - KEY_DIR_SC_UP ) * 65535 / get_ptn_height( app, 211 );
					c = ( a * 100 + 58982 ) / 65535;
					d = ( b * 100 + 58982 ) / 65535;
				}
				else
				{
					a = ( wh - KEY_DIR_6 ) * 65535 / get_ptn_width( app, win_col_ptn_tbl[col_num] );
					b = ( ht - KEY_DIR_SC_UP ) * 65535 / get_ptn_height( app, win_col_ptn_tbl[col_num] );
					c = ( a * 100 + 58982 ) / 65535;
					d = ( b * 100 + 58982 ) / 65535;
				}
				draw_ptn_sub2( app, win_col_ptn_tbl[col_num], x+10, y+6, c, d, 0, 100, alpha_max*rgb_alpha/100, 0, 0, 0, 0, 0, 0 );
			}
			a = ( wh - KEY_DIR_6 ) * 65535 / 10;
			b = ( ht - KEY_DIR_6 ) * 65535 / 10;
			c = ( a * 100 + 58982 ) / 65535;
			d = ( b * 100 + 58982 ) / 65535;
			draw_ptn_sub2( app, 184, x+10, y, c, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 189, x+10, y+ht-KEY_DIR_16-1, c, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 316, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 317, x+wh-KEY_DIR_16, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0 );
		}
	}

	private	void	name_window_draw( gameSystem.GameLib app, int x, int y, int wh, int ht )
	{
		// Draws a panel 366 wide and KEY_SENSOR_INIT tall in the SYS_KEY_BUTTON_MOVE_END style,
		// colour row 0 at full alpha.
		window_draw( app, x, y, 366, KEY_SENSOR_INIT, SYS_KEY_BUTTON_MOVE_END, 0, 100 );
	}

	private	void	msg_window_draw( gameSystem.GameLib app, int x, int y, int mode )
	{
		// A full-width, 160 px gradient at 70% alpha, with pattern 209 stretched over screen_width
		// against 603 and drawn at the top and 4 px above the bottom.
		fillRectGradationRGB( x, y, screen_width, 160, 3693126, 1979178, 70, 70, 0 );
		int	a = screen_width * 65535 / 603;
		int	ofy = (a*100+58982)/65535;
		draw_ptn_sub( app, 209, x, y, ofy, 100, 0 );
		draw_ptn_sub( app, 209, x, y+160-4, ofy, 100, 0 );
	}

	private	void	msg_window_draw2( gameSystem.GameLib app, int x, int y, int mode, int heigth )
	{
		// Same as msg_window_draw, but with the height given by the caller.
		fillRectGradationRGB( x, y, screen_width, heigth, 3693126, 1979178, 70, 70, 0 );
		int	a = screen_width * 65535 / 603;
		int	ofy = (a*100+58982)/65535;
		draw_ptn_sub( app, 209, x, y, ofy, 100, 0 );
		draw_ptn_sub( app, 209, x, y+heigth-4, ofy, 100, 0 );
	}

	private	void	sel_window_draw( gameSystem.GameLib app,
		int x, int y, string[] str_tbl, string[] btn_str_tbl, int sel_max, int sel, int key_start, int key_add )
	{
		// No enable table and all three mode arguments 0: a row of text buttons, or portraits when
		// the first button string is "%P" or "%P2".
		sel_window_draw_sub( app, x, y, str_tbl, btn_str_tbl, null, sel_max, sel, key_start, key_add, 0, 0, 0 );
	}

	private	void	sel_window_draw_sub( gameSystem.GameLib app,
		int x, int y, string[] str_tbl, string[] btn_str_tbl, int[] btn_enable_tbl, int sel_max, int sel, int key_start, int key_add, int cur_use, int ico_mode, int cur_mode )
	{
		// Draws a 944 by 230 selection panel: the str_tbl lines centred at x=480, then sel_max
		// buttons in one row, each one registered as a key through sys_key_req. idx1 picks the
		// sel_btn_pos_tbl row, and a, c, e and idx are reused for different values in the loop.
		int a,b,c,d,e,alpha,idx;
		// For text buttons the row is the button count minus one, e.g. 3 buttons use row 2 (x
		// offset 92, width 240, step 260).
		int	idx1 = sel_max - 1;
		int	bup_idx = 0;
		string[] ptn_str_tbl = new string[ 7 ];
		int	tairetu_cnt = leader_num_get( app );
		// A first entry of "%P" or "%P2" replaces the button list with portrait markers; with
		// "%P2" a slot whose app.scr_hensu[269+c] is 0 becomes "%P0" and is drawn greyed.
		if( btn_str_tbl[0] == "%P" || btn_str_tbl[0] == "%P2" )
		{
			if( ico_mode == 0 )
			{
				if( cur_mode == 0 )
				{
					a = player_num_get( app );
				}
				else
				{
					// With cur_mode set, the count comes from tairetu_num_get and also replaces
					// sel_max.
					a = tairetu_num_get( app );
					sel_max = a;
				}
			}
			else
			{
				a = sel_max;
			}
			for( c = 0 ; c < a ; c++ )
			{
				if( btn_str_tbl[0] == "%P2" && app.scr_hensu[269+c] == 0 )
				{
					ptn_str_tbl[c] = "%P0";
				}
				else
				{
					ptn_str_tbl[c] = "%P";
				}
			}
			btn_str_tbl = ptn_str_tbl;
			if( cur_mode == 0 )
			{
				// Portrait rows start 5 entries later, e.g. 3 portraits use row 7.
				idx1 = idx1 + 5;
			}
			else
			{
				// With cur_mode set, the row comes from leader_num_get's count instead.
				idx1 = 10 + ( tairetu_cnt - 1 );
			}
		}
		window_draw( app, x, y, 944, 230, 16, 0, 100 );
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		for(a=0;a<str_tbl.Length;a++)
		{
			drawString_sub(app, str_tbl[a], 480, y+22+a*32, 9);
		}
		for(b=0;b<sel_max;b++)
		{
			__setColor(app, 0xffffff);
			d = 1;
			idx = 1;
			alpha = 100;
			// In cur_mode every button whose index modulo tairetu_cnt equals sel is highlighted,
			// e.g. tairetu_cnt 2 and sel 1 highlights buttons 1, 3 and 5. The highlight shows only
			// if app.sys_save[KEY_DIR_17] or cur_use is nonzero.
			if( b == sel || ( cur_mode != 0 && ( b % tairetu_cnt ) == sel ) )
			{
				if( app.sys_save[gameSystem.KEY_DIR_17] != 0 || cur_use != 0 )
				{
					// Bit 16384 makes window_draw take the fill alpha from icade_col_par_get.
					idx = idx | 16384;
					__setColor(app, 0xffff00);
				}
			}
			// A disabled button is greyed with alpha KEY_DIR_ANA_ALL, but not in cur_mode.
			if( btn_enable_tbl != null && btn_enable_tbl[b] != 0 && cur_mode == 0 )
			{
				alpha = KEY_DIR_ANA_ALL;
				__setColor(app, 0x949494);
			}
			if( cur_mode != 0 )
			{
				// In cur_mode the column comes from btl_tidx_get2 modulo 3 instead of b, and the
				// row shifts left by KEY_ALL_WORK_IDX.
				c = x + sel_btn_pos_tbl[idx1,0] - KEY_ALL_WORK_IDX;
				bup_idx = btl_tidx_get2( app, b );
				e = ( bup_idx % 3 ) * sel_btn_pos_tbl[idx1,2];
			}
			else
			{
				c = x + sel_btn_pos_tbl[idx1,0];
				e = b*sel_btn_pos_tbl[idx1,2];
			}
			// For a portrait, a becomes the alpha actually drawn, while alpha is recoded as 0 to 3
			// for menu_bup_draw_sub: 2 and 3 when highlighted, 1 and 3 when greyed.
			if( btn_str_tbl[b].IndexOf("%P") >= 0 )
			{
				if( btn_str_tbl[b] == "%P0" )
				{
					alpha = KEY_DIR_ANA_ALL;
					__setColor(app, 0x949494);
				}
				if( ( idx & 16384 ) != 0 )
				{
					a = icade_col_par_get();
					if( alpha == 100 )
					{
						alpha = 2;
					}
					else
					{
						alpha = 3;
					}
				}
				else
				{
					a = alpha;
					if( alpha == 100 )
					{
						alpha = 0;
					}
					else
					{
						alpha = 1;
					}
				}
				if( ico_mode == 0 )
				{
					if( cur_mode != 0 )
					{
						if( b < tairetu_cnt )
						{
							// Only the first tairetu_cnt buttons get a frame behind the portrait.
							window_draw( app,
								x + sel_btn_pos_tbl[idx1,0] - KEY_ALL_WORK_IDX + e, y+124-4, 240, 98, idx, d, a );
						}
						// The portrait's x depends on bup_idx: -1, or a slot below 3 whose
						// scr_hensu[1053+bup_idx] is -1, shifts left by KEY_DIR_ANA_ALL; framed
						// buttons shift 100 left; a value of 6 shifts right and passes 1 as the
						// last argument.
						if( bup_idx == -1 || ( bup_idx < 3 && app.scr_hensu[1050+bup_idx+3] == -1 ) )
						{
							menu_bup_draw_sub( app, x + sel_btn_pos_tbl[idx1,0] + e - KEY_DIR_ANA_ALL, y+124, app.scr_hensu[1050+bup_idx], 7, 0, alpha, 0, -1, 0, 0 );
						}
						else if( b < tairetu_cnt )
						{
							menu_bup_draw_sub( app, x + sel_btn_pos_tbl[idx1,0] + e - 100, y+124, app.scr_hensu[1050+bup_idx], 7, 0, alpha, 0, -1, 0, 0 );
						}
						else if( app.scr_hensu[1050+bup_idx] == 6 )
						{
							menu_bup_draw_sub( app, x + sel_btn_pos_tbl[idx1,0] + e + KEY_DIR_ANA_ALL, y+124, app.scr_hensu[1050+bup_idx], 7, 0, alpha, 0, -1, 0, 1 );
						}
						else
						{
							menu_bup_draw_sub( app, x + sel_btn_pos_tbl[idx1,0] + e, y+124, app.scr_hensu[1050+bup_idx], 7, 0, alpha, 0, -1, 0, 0 );
						}
					}
					else
					{
						menu_bup_draw_sub( app, x + sel_btn_pos_tbl[idx1,0] + e, y+124, app.scr_hensu[269+b], 7, 0, alpha, 0, -1, 0, 0 );
					}
				}
				else
				{
					// With ico_mode set, icon pattern 54+b is drawn at 133% in place of a
					// portrait.
					draw_ptn_sub2( app, 54+b, x + sel_btn_pos_tbl[idx1,0] + e + 5, y+124, 133, 133, 0, 100, a, 0, 0, 0, 0, 0, 0 );
				}
				// idx becomes a flag from here on, 1 for portraits and 0 for text, and it picks
				// the height of the key area below.
				idx = 1;
			}
			else
			{
				window_draw( app,
					x + sel_btn_pos_tbl[idx1,0] + e, y+123, sel_btn_pos_tbl[idx1,1], 70, idx, d, alpha );
				// The label is centred on the button: x offset plus half the width, 24 px below
				// the top.
				drawString_sub(app, btn_str_tbl[b], x + sel_btn_pos_tbl[idx1,0] + e + sel_btn_pos_tbl[idx1,1]/2, y+123+24, 9);
				idx = 0;
			}
			// A key_start of -1 registers no keys, and disabled buttons are never registered.
			// key_add 0 numbers keys upward from key_start and any other value numbers them
			// downward, e.g. 10, 11, 12 or 10, 9, 8.
			if( key_start != -1 )
			{
				if( btn_enable_tbl == null || btn_enable_tbl[b] == 0 )
				{
					if( idx == 0 )
					{
						if( key_add == 0 )
						{
							sys_key_req( key_start+b, c+e, y+123, sel_btn_pos_tbl[idx1,1], 70, 1, 2 );
						}
						else
						{
							sys_key_req( key_start-b, c+e, y+123, sel_btn_pos_tbl[idx1,1], 70, 1, 2 );
						}
					}
					else
					{
						if( key_add == 0 )
						{
							// Portrait buttons get a key area 90 px tall instead of 70.
							sys_key_req( key_start+b, c+e, y+123, sel_btn_pos_tbl[idx1,1], 90, 1, 2 );
						}
						else
						{
							sys_key_req( key_start-b, c+e, y+123, sel_btn_pos_tbl[idx1,1], 90, 1, 2 );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the overlays in a fixed order, each after the previous one: the character-chip atlas,
	/// a screen-clear fill, effects, the outer frame, the map name, top messages, the history, and
	/// the twitter_draw status.
	/// </summary>
	private	void	cock_disp( gameSystem.GameLib app )
	{
		int	idx,new_flg;

		/* キャラチップデータを書いたアトラス作成 */
		if( app.map_rewrite_flg != 0 )
		{
			app.map_rewrite_flg = 0;
		}
		// The pending bits of app.cptDrw are taken and cleared before cock_wrt; bits it returns in
		// new_flg are dropped, and the rest are OR-ed back for a later call along with any bits
		// set meanwhile.
		idx = app.cptDrw;
		app.cptDrw = 0;
		new_flg = cock_wrt( app, idx );
		app.cptDrw |= idx & ~new_flg;

		/* 画面クリアフィルタ */
		if( app.scr_flg[59] != 0 )
		{
			// scr_flg[59] values 1 and 5 fill black, and 3 and 6 fill white; 5 and 6 cover
			// 480+screen_ofy rows, 1 and 3 the full 960 by 640, and other nonzero values only set
			// the colour.
			__setColor(app, 0);
			if( app.scr_flg[59] == 1 || app.scr_flg[59] == 5 )
			{
				if( app.scr_flg[59] == 5 )
				{
					_fillRect( 0, 0, 960, 480 + screen_ofy );
				}
				else
				{
					_fillRect( 0, 0, 960, 640 );
				}
			}
			else if( app.scr_flg[59] == 3 || app.scr_flg[59] == 6 )
			{
				__setColor(app, 0xffffff);
				if( app.scr_flg[59] == 6 )
				{
					_fillRect( 0, 0, 960, 480 + screen_ofy );
				}
				else
				{
					_fillRect( 0, 0, 960, 640 );
				}
			}
		}

		/* 戦闘作戦選択文字描いてんじゃない */
		if( app.btl_pha == KEY_DIR_3 )
		{
			str_canvas_flush();
		}

		/* エフェクト */
		if( app.efe_draw_flg != 0 && ( app.efe_draw_flg & 128 ) == 0 )
		{
			// Skipped while bit 128 of efe_draw_flg is set, whatever its other bits are.
			efe_draw( app );
		}

		/* 外枠 */
		if( app.gamPha != KEY_DIR_20 && app.rireki_disp_flg == 0 )
		{
			// The outer frame is left out in phase KEY_DIR_20 and while the history is shown.
			cock_waku_draw( app, 0 );
		}

		/* マップ名 */
		map_name_ctrl( app );

		/* 画面上メッセージ */
		if( app.top_msg_tbl_cnt > 0 )
		{
			top_msg_draw( app );
		}

		/* 履歴 */
		if( app.rireki_disp_flg != 0 )
		{
			rireki_draw( app );
		}

		/* TWITTER通信中 */
		if( twitter_req_stat != 0 )
		{
			twitter_draw( app );
		}
	}
}
