/*
 * Supports the game's scripted events. It fixes up the party formation slots, puts random values
 * into script variables, and routes sound requests. It parses numbers and commands out of message
 * strings and draws message text while keeping a log of it. It spawns or removes script-placed
 * characters, warps, monsters and objects. It also decides when an event may start, when input is
 * locked, and how a scripted move proceeds. All of these share state through the GameLib instance:
 * the scr_hensu and scr_flg script variables, the gchr_* per-character arrays and the worp_* warp
 * arrays. char_make_ctrl calls the warp, monster and object builders in that order, and
 * chr_mov_ctrl and chr_mov_code_get hand control back and forth through chr_mov_flg.
 */
using UnityEngine;
using System.Linq;
using System;
using UnityStandardAssets.ImageEffects;

using Object = UnityEngine.Object;

public partial class gameSystem {
	/*===========================*/
	/* Class declaration */
	/*===========================*/
	/*===============================*/
	/* Only one when there is only one person formation				*/
	/*===============================*/
	private void tairetu_tandoku_chk(GameLib app ) {
		// Only acts when the formation count is 1, so that the lone member can be moved into the
		// first of the six slots at scr_hensu 1050..1055, where -1 marks an empty slot.
		if (tairetu_num_get(app) == 1) {
			// Stops at the first filled slot, clears it and writes its value into slot 1050. If
			// the member is already in slot 0, the clear is undone at once by the write.
			for (int i = 0; i < 6; i++) {
				if (app.scr_hensu[1050+i] != -1) {
					
					int bk = app.scr_hensu[1050+i];
					app.scr_hensu[1050+i] = -1;
					
					// The cast is needed because scr_hensu holds shorts while bk was read into an
					// int.
					app.scr_hensu[1050] = (short)bk;
					break;
				}
			}
		}
	}
	/*===============================*/
	/* I am arranging my team itself.					 */
	/*===============================*/
	private void tairetu_koritu_chk(GameLib app) {
		 int			i, j;
		 int			bk;
		// Slots 0..2 pair with slots 3..5 (slot i with slot i+3). This loop finds the first filled
		// slot whose partner is empty, and leaves i at 6 if there is none.
		for (i = 0; i < 6; i++) {
			if (i < 3) {
				if (app.scr_hensu[1050+i] != -1 && app.scr_hensu[1050+i+3] == -1) {
					break;
				}
			}
			else {
				if (app.scr_hensu[1050+i] != -1 && app.scr_hensu[1050+i-3] == -1) {
					break;
				}
			}
		}
		if (i < 6) {
			// Looks for a second filled slot j with an empty partner. Its member moves into i's
			// empty partner, so two half-filled pairs merge into one. For example,
			// [A,-1,-1,-1,B,-1] gives i=0 and j=4, and B moves to slot 3, giving
			// [A,-1,-1,B,-1,-1].
			for (j = 0; j < 6; j++) {
				if (j != i) {
					if (j < 3) {
						if (app.scr_hensu[1050+j] != -1 && app.scr_hensu[1050+j+3] == -1) {
							break;
						}
					}
					else {
						if (app.scr_hensu[1050+j] != -1 && app.scr_hensu[1050+j-3] == -1) {
							break;
						}
					}
				}
			}
			if (j < 6) {
				if (i < 3) {
					app.scr_hensu[1050+i+3] = app.scr_hensu[1050+j];
					app.scr_hensu[1050+j] = -1;
				}
				else {
					app.scr_hensu[1050+i-3] = app.scr_hensu[1050+j];
					app.scr_hensu[1050+j] = -1;
				}
			}
		}
		// Shifts each wholly empty pair left by one pair. Two passes are needed because a gap can
		// be two pairs wide. With only pair 2 filled, the first pass moves it to pair 1 and the
		// second moves it to pair 0.
		for (j = 0; j < 2; j++) {
			for (i = 0; i < 2; i++) {
				if (app.scr_hensu[1050+i] == -1 && app.scr_hensu[1050+i+3] == -1) {
					app.scr_hensu[1050+i]   = app.scr_hensu[1050+i+1];
					app.scr_hensu[1050+i+3] = app.scr_hensu[1050+i+3+1];
					app.scr_hensu[1050+i+1] = -1;
					app.scr_hensu[1050+i+3+1] = -1;
				}
			}
		}
		// Any pair whose first slot holds the value 6 has its two slots swapped, so that member
		// ends up in the slot at i+3.
		for (i = 0; i < 3; i++) {
			if (app.scr_hensu[1050+i] == 6) {
				bk = app.scr_hensu[1050+i+3];
				app.scr_hensu[1050+i+3] = app.scr_hensu[1050+i];
				app.scr_hensu[1050+i] = (short)bk;
			}
		}
		// Called after the slots are rearranged, so that whatever hen_player_reset works from
		// reflects the final layout.
		hen_player_reset(app);
	}
	/*===============================*/
	/* Structural random random numbers				 */
	/*===============================*/
	private void flg_hen_rnd_set(GameLib app, int typ, int ridx, int  rmax, int rnot) {
		int	rnd;
		int	err = 0;
		
		// typ 0 writes into scr_flg (valid indices 0..1999) and any other typ writes into
		// scr_hensu (valid indices 0..4499). An index out of range makes the call do nothing.
		if (typ == 0) {
			if (ridx < 0 || ridx >= 2000) {
				err = 1;
			}
		}
		else {
			if (ridx < 0 || ridx >= 4500) {
				err = 1;
			}
		}
		if (err == 0) {
			// Forces the range to at least 1 so that the modulo below never divides by zero.
			if (rmax <= 0) {
				rmax = 1;
			}
			// rnot of -2 means "avoid the current value", which is read from the target itself and
			// masked to its unsigned width.
			if (rnot == -2) {
				if (typ == 0) {
					rnot = app.scr_flg[ridx] & 255;
				}
				else {
					rnot = app.scr_hensu[ridx] & 65535;
				}
			}
			// With rmax 1 the only draw is 0, so excluding 0 would loop forever. Switching rnot to
			// -1 lets the 0 through.
			if (rmax == 1 && rnot == 0) {
				rnot = -1;
			}
			// Redraws until the result differs from rnot. For example, with rmax 3 and a current
			// value of 1 under rnot -2, only 0 or 2 can be stored.
			do {
				rnd = srnd(app) % rmax;
			} while (rnd == rnot);
			
			if (typ == 0) {
				app.scr_flg[ridx] = (sbyte)rnd;
			}
			else {
				app.scr_hensu[ridx] = (short)rnd;
			}
		}
	}
/*===============================*/
/* Send a scenario corresponding sound source playback instruction */
/*===============================*/
	private void scr_snd_req(GameLib app, int track, int num) {
		if (track == 0) {
			// On the BGM track, 99 saves the playing tune number into bk_bgm and stops it, and 98
			// replays the tune saved that way. Any other number is played directly.
			if (num == 99) {
				app.bk_bgm = shared_data.bgm_no;
				bgm_stop(app);
			}
			else if (num == 98) {
				bgm_req(app, app.bk_bgm);
			}
			else {
				bgm_req(app, num);
			}
		}
		else if (track == 1) {
			snd_req_sub(app, num, 1);
		}
		else {
			snd_req_sub(app, num, 3);
		}
	}

	/*===============================*/
	/* Check whether the variable game value has been calculated		*/
	/*===============================*/
	private void hen_calc_chk(GameLib app, int idx) {
		// Only reads of variable 289 trigger a draw. Every other index returns at once.
		if (idx != 289) {
			return;
		}
		
		// A non-zero scr_hensu[258] acts as a pending range. 289 gets srnd modulo that range, and
		// 258 is zeroed so that the draw happens once per setting.
		if (app.scr_hensu[258] != 0) {
			app.scr_hensu[289] = (short)(srnd(app) % app.scr_hensu[258]);
			app.scr_hensu[258] = 0;
		}
	}
	/*===============================*/
	/* Read message command				 */
	/*===============================*/
	private void msg_cmd_get(GameLib app, string str, int idx, string end) {
		string cmd;
		
		int		num;
		int		i, lmax, c, n, ncal;
		char	msg_kakko_get = '\0';
		i = idx;
		app.str_end_cod = '\0';
		app.msg_num_cnt = 0;
		
		lmax = str.Length;
		string buf_char = str;
		char loopChar;
		
		// Scans from idx. i marks where the current token began, and msg_num and msg_num_cnt
		// collect each number found.
		for (; idx < lmax; idx++) {
			loopChar = buf_char[idx];
			// The first '=' ends the command name, which is stored in msg_cmd_str, and the numbers
			// start after it. A second '=' stops parsing with whatever has been collected.
			if (loopChar == '=') {
				if (msg_kakko_get == '\0') {
					app.msg_cmd_str = str.Substring(i, idx - i);
					i = idx + 1;
					msg_kakko_get = '\x001';
				} 
				else {
					return;
				}
			}
			// Any character found in end terminates a number. A ',' continues to the next number,
			// while any other terminator stores its number and returns.
			for(int j = 0, endLength = end.Length; j < endLength; j++) {
				if (loopChar == end[j]) {
					cmd = str.Substring(i ,2);
				// "0x" tokens are read as hex digit by digit. The '0' and 'x' add only zeros, so
				// "0x1F" gives 0,0,1,15, which is 31. Other tokens go through int.Parse, and text
				// that fails to parse yields 0.
				if (cmd == "0x") {
					num = 0;
					for (n = i; n < idx; n++){
						c = buf_char[n];
						ncal = 0;
						if (c >= '0' && c <= '9') {
							ncal = c - '0';
						} else if (c >= 'A' && c <= 'F') {
									ncal = c - 'A' + 10;
						} else if (c >= 'a' && c <= 'f') {
										ncal = c - 'a' + 10;
						}
						num *= 16;
						num += ncal;
					}
				} else {
					try {
						num = int.Parse(str.Substring(i, idx - i));
					} catch (Exception) {
						num = 0;
					}
				}
				// str_num_idx points just past the terminator and str_end_cod records which
				// terminator it was, so callers can resume or branch on them.
				app.str_num_idx = idx + 1;
				app.str_end_cod = loopChar;
				app.msg_num[app.msg_num_cnt] = num;
				app.msg_num_cnt ++ ;
				if (loopChar == ',') {
					i = idx + 1;
				} else {
					return;
				}
			}
		}
	}
	}
	/*===============================*/
	/* Number for reading message				 */
	/*===============================*/
	/* Search for the opening and closing characters from the idx part of the character string and convert it to a numerical value. */
	private int str_num_get(GameLib app, string str, int idx, string end) {
		
		string cmd;
		
		int		num;
		int		i, lmax, xmax, c, n, k, ncal;
		char	evchar, numchar;
		string buf_char;
		
		
		lmax = str.Length;
		xmax = end.Length;
		
		
		
		// A leading '+' is skipped. A following apostrophe switches the radix in str_num_car to
		// 16, and in that case i stays on the apostrophe, which the hex loop reads as a zero
		// digit.
		if (idx < lmax && str[idx] == '+') {
			idx++;
		}
		
		i = idx;
		app.str_end_cod = '\0';
		n = 0;
		app.str_num_dec = 0;
		app.str_num_car = 10;
		if (idx < lmax && str[idx] == '\'') {
			app.str_num_car = 16;
			idx ++;
		}
		
		buf_char = str;

		for (; idx < lmax; idx++) {
			evchar = buf_char[idx];
			for (c = 0; c < xmax; c++){
				// A '.' ends the integer part just as an end character would, so "12.34," is read
				// as two numbers.
				if (evchar == end[c] || evchar == '.') {
					cmd = str.Substring(i,2);
					// Hex applies when the token starts with "0x" or the apostrophe prefix was
					// seen. Once set, radix 16 also applies to the digits after a '.'.
					if (cmd == "0x" || app.str_num_car == 16) {
						app.str_num_car = 16;
						num = 0;
						for (k = i ;k < idx; k++){
							numchar = buf_char[k];
							ncal = 0;
							if (numchar >= '0' && numchar <= '9') {
								ncal = numchar - '0';
							} else if (numchar >= 'A' && numchar <= 'F') {
									ncal = numchar - 'A' + 10;
							} else if (numchar >= 'a' && numchar <= 'f') {
										ncal = numchar - 'a' + 10;
							}
							
							num *= 16;
							num += ncal;
						}
					} else {
						
						try {
							num = int.Parse(str.Substring(i, idx - i));
						} catch (Exception) {
							num = 0;
						}
					}
					// After a '.', the integer part is kept in n and parsing restarts just past
					// the dot, with str_num_dec marking that a fraction follows.
					if (evchar == '.') {
						n = num;
						i = idx + 1;
						app.str_num_dec = 1;
						break;
					}
					
					// For a fraction, the return value is the integer part, str_num_dec holds the
					// digits after the point, and str_num_car becomes radix^digit-count. For
					// "12.34,", the call returns 12 with str_num_dec 34 and str_num_car 100.
					if (app.str_num_dec != 0) {
						app.str_num_dec = num;
						num = n;
						n = app.str_num_car;
						for (ncal = i + 1; ncal < idx; ncal++) {
							n *= app.str_num_car;
						}
						app.str_num_car = n;
					}
					app.str_num_idx = idx + 1;
					app.str_end_cod = evchar;
					return num;
				}
			}
		}
		// With no terminator found, the result is 0 and str_end_cod stays '\0', which is how
		// callers can tell it failed.
		return 0;
	}
/*===============================*/
/* Character drawing control		 */
/*===============================*/
	private void code_string_draw(GameLib app, string str, int x, int y, int col, int cen, int bold) {
		
		int shadowCol = 4;
	
		// Wait mode 4 suppresses drawing entirely, including the text log below.
		if (app.scr_msg_wait == 4) {
			return;
		}
		
		// Outside shop messages and wait mode 2, drawn text is appended to the log line for
		// scr_keep_msg_idx2, provided that index is inside now_scr_msg.
		if (app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2 && app.scr_keep_msg_idx2 < app.now_scr_msg.Length) {//message
			// Text is appended only once the line's cursor has reached the stored length, so
			// redrawing text already logged does not duplicate it, although the cursor still
			// advances by the drawn length.
			if (app.scr_keep_msg_line[app.scr_keep_msg_idx2] >= app.now_scr_msg[app.scr_keep_msg_idx2].Length) {
				app.now_scr_msg[app.scr_keep_msg_idx2] += str;
			}
			app.scr_keep_msg_line[app.scr_keep_msg_idx2] += str.Length;
		}
		
		// While a voice request is active, the default colour index 0 is replaced by table entry
		// 15. In wait mode 2 the default colour becomes white instead.
		if (app.scr_voice_req_flg != 0 && col == 0) {
			col = 15;
		}
		
		if (app.scr_msg_wait == 2 && col == 0) {
			__setColor(app,0xffffff);
		} else {
			__setColor(app, col_tbl[col]);
		}
		
		// bold 0 draws plain text. bold 2..6 draws with an outline and the shadow flag 4 (8 for
		// bold 2). Any other value uses flag 2. For every drawString_sub call, OR-ing in 1 selects
		// centred drawing.
		if (bold == 0) {
			// normal
			if (cen != 0) {
				drawStringCenter(str, x, y);
			} else {
				_drawString(str, x, y);
			}
		}else if (bold == 2 || bold == 3 || bold == 4 || bold == 5 || bold == 6 ){
			// shadow + outlined character
			if (bold == 2) {
				// bold 2 and bold 5 override the text colour with 0xffff00. bold 2 also sets
				// shadow colour 0, and its outline gets 0xff6704 where bold 3..6 get 0.
				__setColor(app,0xffff00);
				setShadowColor(app,0);
				shadowCol = 8;
			} else if (bold == 5) {
				__setColor(app,0xffff00);
			}
			
			if (bold == 3) {
				setHutiColor(app,0);
			} else if (bold == 4 || bold == 5 || bold == 6) {
				setHutiColor(app,0);
			} else {
				setHutiColor(app,0xff6704);
			}
			
			if (cen != 0) {
				drawString_sub(app, str, x, y, shadowCol | 1);
			} else {
				drawString_sub(app, str, x, y, shadowCol);
			}
		}else {
			// square character
			if (cen != 0) {
				drawString_sub(app, str, x, y, 3);
			} else {
				drawString_sub(app, str, x, y, 2);
			}
		}
	}
	
	
/*===============================*/
/* Character generation control			*/
/*===============================*/
	private void char_make_ctrl(GameLib app) {
		int		i, dat;
		sbyte		chr_type;
		// eveChrCnt is taken from makFlgCnt, and makFlgIdx[i] gives each slot's offset into the
		// byte code, where 0 means the slot should not exist.
		app.eveChrCnt = app.makFlgCnt;
		// vanishing character setting
		for (i = 0; i < app.eveChrCnt; i++) {
			dat  = app.makFlgIdx[i];
			short j = (short)i;
			// A live slot (flag bit 1) whose offset is now 0 is removed. Its hit area at the old
			// position is cleared and a map redraw is requested. Type 12 also updates the mini-map
			// point and move type 5 goes through kotei_flo_free. Live slots are never rebuilt
			// here.
			if ((app.gchr_flg[j] & 1) != 0) {
				if (dat == 0) {
					app.gchr_flg[j] = 0;
					set_hit_atr(app, app.gchr_old_x[j], app.gchr_old_y[j],
					app.gchr_atr_size_x[j], app.gchr_atr_size_y[j], false);
					app.map_rewrite_flg = 1;
					
					if (app.gchr_char_type[j] == 12){
						mini_map_point_set(app, app.gchr_x[j], app.gchr_y[j], app.gchr_atr_size_x[j], app.gchr_atr_size_y[j], 1);
					}
					if (app.gchr_move_type[j] == 5) {
						kotei_flo_free(app, j);
					}
				}
				continue;
			}
			if (dat == 0) {
				continue;
			}
			// An empty slot with an offset is built from the 15 bytes after dat. The byte at dat+3
			// is split into its high and low nibbles, and the bytes are passed out of order (4,5
			// before 1,2, and 14 before 13).
			chr_type = (sbyte)get_byte_code(app, dat + 3);
			gchr_Chara(app, i,
				(short)get_byte_code(app, dat + 4), 
				(short)get_byte_code(app, dat + 5), 
				(sbyte)get_byte_code(app, dat + 1), 
				(sbyte)get_byte_code(app, dat + 2), 
				(sbyte)((chr_type >> 4) & 15), 
				(sbyte)(chr_type & 15), 
				(short)get_byte_code(app, dat + 6), 
				(short)get_byte_code(app, dat + 7), 
				(short)get_byte_code(app, dat + 8), 
				(short)get_byte_code(app, dat + 9),
				(short)get_byte_code(app, dat + 10), 
				(sbyte)get_byte_code(app, dat + 11), 
				(sbyte)get_byte_code(app, dat + 12), 
				(sbyte)get_byte_code(app, dat + 14), 
				(short)get_byte_code(app, dat + 13), 
				(sbyte)get_byte_code(app, dat + 15))  ;
		}
		// Warps, monsters and objects are only regenerated when at least one event-character slot
		// exists.
		app.con_mst_flg = 0;
		if (app.eveChrCnt > 0) {
			worp_make_ctrl(app);//warp
			sub_mst_make_ctrl(app);
			sub_obj_make_ctrl(app);
		}
	}

	/******************************************/
	/* Warp control						*/ /* Generation control of the warp point */
	/******************************************/
	private void worp_make_ctrl(GameLib app) {
		// Follows the same pattern as char_make_ctrl for warps. A live warp with offset 0 is
		// cleared and its mini-map point updated, and a free warp with an offset is built from
		// bytes dat+1..dat+15.
		app.worp_chr_cnt = app.makWorpCnt;
		int i, dat, worp_x, worp_y, tmp1, tmp2;
		for (i = 0; i < app.worp_chr_cnt; i++) {
			dat = app.makWorpIdx[i];
			if (app.worp_flg[i] != 0) {
				if (dat == 0) {
					app.worp_flg[i] = 0;
					mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 1);
					if (app.worp_image_num[i] != 0) {
						app.map_rewrite_flg = 1;
					}
				}
				continue;
			}
			if (dat == 0) {
				continue;
			}
			// Byte positions are cell indices, and one cell is 60 units, so cell 3 becomes 180.
			worp_x = get_byte_code(app, dat + 4);
			worp_y = get_byte_code(app, dat + 5);
			app.worp_flg[i]				= 1;
			app.worp_x[i]				= (short)(worp_x * 60);
			app.worp_y[i]				= (short)(worp_y * 60);
			app.worp_image_num[i]		= (sbyte)get_byte_code(app, dat + 1);
			app.worp_muki[i]			= (sbyte)get_byte_code(app, dat + 2);
			app.worp_height[i]			= (sbyte)(app.map_dat_height[worp_x][worp_y] & 15);
			// A size byte above 50 means (byte-50) cells plus a 16-unit offset of the warp
			// position. For example, 52 gives a 120-unit area starting 16 further along.
			if (get_byte_code(app, dat + 6) > 50) {
				app.worp_atr_size_x[i]	= (short)((get_byte_code(app, dat + 6)-50)*60);
				app.worp_x[i]			+= 16;
			} else {
				app.worp_atr_size_x[i]	= (short)(get_byte_code(app, dat + 6)*60);
			}
			if (get_byte_code(app, dat + 7) > 50) {
				app.worp_atr_size_y[i]	= (short)((get_byte_code(app, dat + 7)-50)*60);
				app.worp_y[i]			+= 16;
			} else {
				app.worp_atr_size_y[i]	= (short)(get_byte_code(app, dat + 7)*60);
			}
			// Offsets inside the destination cell are rounded down to multiples of 15 (37 becomes
			// 30), and negative values are clamped to 0, before being added to the destination
			// cell times 60.
			tmp1 = get_byte_code(app, dat + 12) / 15*15;
			tmp2 = get_byte_code(app, dat + 13) / 15*15;
			if (tmp1 < 0) {
				tmp1 = 0;
			}
			if (tmp2 < 0) {
				tmp2 = 0;
			}
			app.worp_para[i][0]		= (get_byte_code(app, dat + 8) * 60) + tmp1;
			app.worp_para[i][1]		= (get_byte_code(app, dat + 9) * 60) + tmp2;
			app.worp_para[i][2]		= (sbyte)get_byte_code(app, dat + 10);
			app.worp_para[i][3]		= (sbyte)get_byte_code(app, dat + 11);
			// A fourth parameter of -49 limits worp_para_cnt to 3, so the fourth parameter is not
			// counted.
			if (app.worp_para[i][3] == -49) {
				app.worp_para_cnt[i] = 3;
			}
			else {
				app.worp_para_cnt[i] = 4;
			}
			app.worp_map_name[i]	= (sbyte)get_byte_code(app, dat + 14);
			app.worp_bit_num[i]		= (sbyte)get_byte_code(app, dat + 15);
			if (app.worp_bit_num[i] != 0) {
				mini_map_point_set(app, app.worp_x[i], app.worp_y[i], app.worp_atr_size_x[i], app.worp_atr_size_y[i], 2);
			}
			app.worp_target_atr_size_x[i] = 60;
			app.worp_target_atr_size_y[i] = 60;
		}
		// Warps defined by the map data are appended after the script warps only once, guarded by
		// map_worp_make_flg, and are marked with flag 8.
		if (app.map_worp_make_flg == 0) {
			dat = app.worp_chr_cnt;
			for (i = 0; i < app.map_worp_cnt; i++ ) {
				app.worp_flg[dat]				= 8;
				app.worp_x[dat]					= (short)((app.map_worp[i][0] & 255) * app.map_cel_size);
				app.worp_y[dat]					= (short)((app.map_worp[i][1] & 255) * app.map_cel_size);
				app.worp_image_num[dat]			= 0;
				app.worp_muki[dat]				= app.map_worp[i][2];
				app.worp_height[dat]			= app.map_worp[i][5];
				app.worp_atr_size_x[dat]		= (short)(app.map_worp[i][3] * 60);
				app.worp_atr_size_y[dat]		= (short)(app.map_worp[i][4] * 60);
				// These offsets centre the arrival point in the target area. A target 3 cells wide
				// gives (3-1)*60/2 = 60, and a width of 0 or 1 clamps to 0.
				tmp1 = (app.map_worp[i][9] - 1) * 60 / 2;
				tmp2 = (app.map_worp[i][10] - 1) * 60 / 2;
				if (tmp1 < 0) {
					tmp1 = 0;
				}
				if (tmp2 < 0) {
					tmp2 = 0;
				}
				app.worp_para[dat][0]			= (app.map_worp[i][6] & 255) * app.map_cel_size + tmp1;
				app.worp_para[dat][1]			= (app.map_worp[i][7] & 255) * app.map_cel_size + tmp2;
				app.worp_para[dat][2]			= app.map_worp[i][2];
				app.worp_para_cnt[dat]			= 3;
				app.worp_map_name[dat]			= 0;
				app.worp_bit_num[dat]			= 0;
				app.worp_target_atr_size_x[dat]	= (short)(app.map_worp[i][9] * 60);
				app.worp_target_atr_size_y[dat]	= (short)(app.map_worp[i][10] * 60);
				mini_map_point_set(app, app.worp_x[dat], app.worp_y[dat], app.worp_atr_size_x[dat], app.worp_atr_size_y[dat], 2);
				dat ++;
			}
			app.map_worp_make_flg = 1;
		}
		// The count always includes the map warps, on every call, because they occupy the slots
		// just after the script warps.
		app.worp_chr_cnt += app.map_worp_cnt;
	}
	private void sub_mst_make_ctrl(GameLib app) {
		int i, dat, num;
		
		sbyte chr_type;
		// Monster slots start at mst_chr_idx within the shared gchr arrays.
		app.mst_chr_cnt = app.makMstCnt;
		for (i = 0; i < app.mst_chr_cnt; i++) {
			dat = app.makMstIdx[i];
			num = i + app.mst_chr_idx;
			// A live monster that is not already in the state set by flg2 bit 2 and has no offset
			// is switched to flags 17, flg2 2 and character type 2, and a map redraw is requested.
			if ((app.gchr_flg[num] & 1) != 0 && (app.gchr_flg2[num] & 2) == 0) {
				if (dat == 0) {
					app.gchr_flg[num] = 17;
					app.gchr_flg2[num] = 2;
					app.gchr_char_type[num] = 2;
					app.map_rewrite_flg = 1;
				}
				continue;
			}
			if (dat == 0) {
				continue;
			}
			// Only slots whose flg2 bit 2 is set are rebuilt, so an empty slot without that bit is
			// not created here. The trailing 0,-1,0 fill the last three gchr_Chara parameters,
			// which char_make_ctrl reads from bytes 14, 13 and 15.
			if ((app.gchr_flg2[num] & 2) != 0) {
				app.gchr_flg[num] = 0;
				app.gchr_flg2[num] = 0;
				chr_type = (sbyte)get_byte_code(app, dat + 3);
				gchr_Chara(app, num,
					(short)get_byte_code(app, dat + 4), 
					(short)get_byte_code(app, dat + 5), 
					(sbyte)get_byte_code(app, dat + 1), 
					(sbyte)get_byte_code(app, dat + 2), 
					(sbyte)((chr_type >> 4) & 15), 
					(sbyte)(chr_type & 15), 
					(short)get_byte_code(app, dat + 6), 
					(short)get_byte_code(app, dat + 7), 
					(short)get_byte_code(app, dat + 8),
					(short)get_byte_code(app, dat + 9),
					(short)get_byte_code(app, dat + 10),
					(sbyte)get_byte_code(app, dat + 11), 
					(sbyte)get_byte_code(app, dat + 12), 
					0, -1, 0);
			}
		}
	}
	private void sub_obj_make_ctrl(GameLib app) {
		// Repeats sub_mst_make_ctrl for object slots, which start at obj_chr_idx.
		app.obj_chr_cnt = app.makObjCnt;
		for (int i = 0; i < app.obj_chr_cnt; i++) {
			int dat = app.makObjIdx[i];
			int num = i + app.obj_chr_idx;
			
			if ((app.gchr_flg[num] & 1) != 0 && (app.gchr_flg2[num] & 2) == 0) {
				if (dat == 0) {
					app.gchr_flg[num] = 17;
					app.gchr_flg2[num] = 2;
					app.gchr_char_type[num] = 2;
					app.map_rewrite_flg = 1;
				}
				continue;
			}
			if (dat == 0) {
				continue;
			}
			if ((app.gchr_flg2[num] & 2) != 0) {
				app.gchr_flg[num] = 0;
				app.gchr_flg2[num] = 0;
				sbyte chr_type = (sbyte)get_byte_code(app, dat + 3);
				gchr_Chara(app, num,
					(short)get_byte_code(app, dat + 4), 
					(short)get_byte_code(app, dat + 5), 
					(sbyte)get_byte_code(app, dat + 1), 
					(sbyte)get_byte_code(app, dat + 2), 
					(sbyte)((chr_type >> 4) & 15), 
					(sbyte)(chr_type & 15), 
					(short)get_byte_code(app, dat + 6), 
					(short)get_byte_code(app, dat + 7), 
					(short)get_byte_code(app, dat + 8),
					(short)get_byte_code(app, dat + 9),
					(short)get_byte_code(app, dat + 10),
					(sbyte)get_byte_code(app, dat + 11), 
					(sbyte)get_byte_code(app, dat + 12), 
					0, -1, 0);
			}
		}
	}
/*===============================*/
/* Check event run flag			 */
/*===============================*/
	private bool Scr_event_go_chk(GameLib app, short ev_num) {
		// Mode 0 both checks for an event and starts it.
		return Scr_event_go_chk_sub(app, ev_num, 0);
	}
	private bool Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode) {
		int		idx, cod;
		bool	ret;
		ret = false;
		// Checks run only when bit 29 of the character's flags is clear, no event is active
		// (scr_flg[22] and scr_hensu[3] both 0), and the character type is not 1.
		if ((app.gchr_flg[ev_num] & (1<<29)) == 0 && app.scr_flg[22] == 0 
			&& app.scr_hensu[3] == 0 && 1 != app.gchr_char_type[ev_num]) {
			//Set the event processing number of the place where the event occurred to the variable
			app.scr_hensu[2] = app.scr_hensu[15];
			// These script variables are written before the lookup, so they change even when no
			// event is found.
			app.scr_hensu[10] = (short)(ev_num & 255);
			app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
			app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
			// scr_action_chk_sub gives the byte-code position of a matching event or a negative
			// value. The byte at idx+1 is the event code, and 0 means nothing to run.
			idx = scr_action_chk_sub(app, app.scr_hensu[15], tbl_make_base[1], tbl_make_makFlg[1], mode);
			
			if (idx >= 0) {
				cod = get_byte_code(app, idx + 1);
				if (cod != 0) {
					bool chk = true;
					// Code 22 additionally needs eve_msg_go_chk to pass. Code 4 resets makParCnt
					// unless set_par_flg is set.
					if (cod == 22 && !eve_msg_go_chk(app)) {
						chk = false;
					}
					if (chk) {
						if (cod == 4 && app.set_par_flg == 0) {
							app.makParCnt = 0;
						}
						// Only mode 0 commits the start. Setting scr_flg[22] and scr_hensu[3] here
						// also makes every later call fail the entry check until they are cleared.
						if (mode == 0) {
							
							app.movKey = 0;
							app.eve_chr_num = ev_num;
							app.scr_hensu[3] = (short)cod;
							app.scr_hensu[0] = 2;
							app.scr_flg[22] = 1;
						}
						ret = true;
					}
				}
			}
		}
		return ret;
	}
	private bool Scr_lock_chk(GameLib app) {
		// A pending NPC event locks input until player_walk_end_flg reaches 7, the value
		// chr_mov_ctrl sets when a player move ends.
		if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7) {
			shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
			return true;
		}
		// Wait mode 3 unlocks input unless mov_next_chk is set.
		if (app.scr_msg_wait == 3 && !app.mov_next_chk) {
			return false;
		}
		if ((app.scr_flg[22] != 0) || (app.scr_hensu[3] != 0) || (app.chr_mov_flg) != 0 
				|| (app.scr_msg_idx != -1) || app.scr_msg_wait != 0) {
			
			shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;	// Window display flag ON
			// Every locked state turns on the window flag except wait mode 2, which clears it
			// while still returning true.
			if (app.scr_msg_wait == 2) {
				shared_data.sys_window_flg &= ~SYS_KEY_BUTTON_ON;
			}
			return true; //Flag lock due to event execution
		}
		return false;
	}

	/*===============================*/
	/* Character movement program			 */
	/*===============================*/	
	private bool chr_mov_ctrl(GameLib app, int idx) {
		sbyte	cod;
		int		e_chk;
		bool	ret;
		ret = false;
		// chr_mov_flg 0 starts a move script: the mover defaults to the player, the step covers 60
		// units at 60/cel_move_cnt per frame, and flag bit 262144 marks the mover.
		if (app.chr_mov_flg == 0) {
			app.chr_mov_ply = 0;
			app.chr_mov_idx = 0;
			app.chr_mov_flg = 2;
			app.chr_mov_num = (sbyte)app.plyIdx;
			// Number of frames to calculate one square
			app.chr_mov_spd = (sbyte)(60 / cel_move_cnt);
			app.chr_mov_dis = 60;	// 1 koma
			app.gchr_flg[app.chr_mov_num] |= 262144;
			app.chr_mov_y = app.chr_mov_x = -1;
		}
		// State 2 reads codes from idx+chr_mov_idx. Control codes -127, -126 and -125 loop on to
		// the next code in the same call, while the other codes end the loop.
		if (app.chr_mov_flg == 2) {
			int loopFlg = 1;
			while (loopFlg == 1) {
				cod = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);
				switch (cod) {
					// The end code waits until the mover reaches its object position, then clears
					// its move flags, resets the state to 0 and returns true. Until then, each
					// call just requests a redraw.
					case -128: {
						if (app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] 
							&& app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num]) {
							if (app.chr_mov_ply != 0) {
								app.player_walk_end_flg = 7 ; // When the player moves, it indicates the movement end pointer.
							}	
							app.gchr_flg[app.chr_mov_num] &= ~(262144 | 192);
							app.chr_mov_flg = 0;
							ret = true;
						}
						else {
							app.map_rewrite_flg = 1;
						}
						loopFlg = 0;
					}
					continue;
				// Switches the mover to the character number stored in the next byte.
				case -127: {
						app.gchr_flg[app.chr_mov_num] &= ~(262144 | 192);
						app.chr_mov_idx ++;
						app.chr_mov_num = (sbyte)get_byte_code(app, idx + app.chr_mov_idx);
						app.gchr_flg[app.chr_mov_num] |= 262144;
						app.chr_mov_idx ++;
						}
						continue;
				case -126: {
						app.gchr_flg[app.chr_mov_num] |= 192;
						app.chr_mov_idx ++;
						}
						continue;
				case -125: {
						app.gchr_flg[app.chr_mov_num] &= ~192;
						app.chr_mov_idx ++;
						}
						continue;
				// The approach moves depend on the active event in scr_hensu[3]: 27 rides as slot
				// 1, 41 faces direction 2 (at double speed when the low nibble of sys_save[24] is
				// non-zero), and any other value moves toward character 1.
				case -123: {
						if (app.scr_hensu[3] == 27) {
							app.gchr_muki[1] = app.scr_flg[39] = app.gchr_muki[app.chr_mov_num];
							world_ride_pos_set(app, 0, 2, app.scr_flg[39]);
						}
						else if (app.scr_hensu[3] == 41) {
							app.gchr_muki[app.chr_mov_num] = 2;
							if ((app.sys_save[24] & 15) != 0){
								app.chr_mov_spd = (sbyte)((60 / cel_move_cnt) * 2);
							}
							app.ply_old_x = app.gchr_x[app.plyIdx];
							app.ply_old_y = app.gchr_y[app.plyIdx];
						}
						else {
							int block = 1;
							if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
								app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[block], app.gchr_y[block]);
							}
							app.chr_mov_x = app.gchr_object_x[block];
							app.chr_mov_y = app.gchr_object_y[block];
						}
						app.chr_mov_dis = 60;
						app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
						app.map_rewrite_flg = 1;
						app.chr_mov_ply = 1;
						app.chr_mov_flg = 1;
						app.chr_mov_idx ++;
						loopFlg = 0;
					}
					continue;
				// The target is centred on the talk target horizontally. Vertically it is centred
				// only for event 39 and otherwise placed 60 below.
				case -122:
				case -121: {
						if (app.scr_hensu[3] == 29 || app.scr_hensu[3] == 40) {
							if (app.scr_hensu[3] == 40) {
								app.gchr_muki[3] = app.scr_flg[31] = app.gchr_muki[app.chr_mov_num];
								world_ride_pos_set(app, 2, 2, app.scr_flg[31]);
							}
							else {
								app.gchr_muki[2] = app.scr_flg[40] = app.gchr_muki[app.chr_mov_num];
								world_ride_pos_set(app, 1, 2, app.scr_flg[40]);
							}
						}
						else {
							e_chk = talk_chk(app, app.plyIdx, app.gchr_x[app.chr_mov_num], app.gchr_y[app.chr_mov_num],
								app.gchr_move_muki[app.chr_mov_num], SYS_KEY_BUTTON_ON);
							if (app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num]) {
								app.gchr_muki[app.chr_mov_num] = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
									 app.gchr_x[e_chk], app.gchr_y[e_chk]);
							}
							app.chr_mov_x = (short)(app.gchr_object_x[e_chk] + ((app.gchr_atr_size_x[e_chk] - app.gchr_atr_size_x[app.chr_mov_num]) / 2));
							if (app.scr_hensu[3] == 39) {
								app.chr_mov_y = (short)(app.gchr_object_y[e_chk] + ((app.gchr_atr_size_y[e_chk] - app.gchr_atr_size_y[app.chr_mov_num]) / 2));
							}
							else{
								app.chr_mov_y = (short)(app.gchr_object_y[e_chk] + (60));
							}
							int X = app.chr_mov_x - app.gchr_x[app.chr_mov_num];
							int Y = app.chr_mov_y - app.gchr_y[app.chr_mov_num];
							if (X < 0) X *= - 1;
							if (Y < 0) Y *= - 1;
							// The facing follows the longer axis, with 1 up, 3 down, 2 left and 0
							// right. For example, dx 30 and dy 120 gives a vertical facing.
							if (X < Y) {
								if (app.chr_mov_y < app.gchr_y[app.chr_mov_num]) {
									app.gchr_muki[app.chr_mov_num] = 1;
								}
								else if (app.chr_mov_y > app.gchr_y[app.chr_mov_num]) {
									app.gchr_muki[app.chr_mov_num] = 3;
								}
							}
							else {
								if (app.chr_mov_x < app.gchr_x[app.chr_mov_num]) {
									app.gchr_muki[app.chr_mov_num] = 2;
								}
								else if (app.chr_mov_x > app.gchr_x[app.chr_mov_num]) {
									app.gchr_muki[app.chr_mov_num] = 0;
								}
							}
						}
						app.chr_mov_dis = 60;
						app.chr_mov_cod = app.gchr_muki[(sbyte)app.chr_mov_num];
						app.map_rewrite_flg = 1;
						app.chr_mov_ply = 1;
						app.chr_mov_flg = 1;
						app.chr_mov_idx ++;
						loopFlg = 0;
					}
					continue;
				// Leaving the screen runs at double speed for a distance that reaches one cell
				// past the view edge in the current direction. For example, with scr_x 100, a
				// 240-wide screen and x 280, moving right gives 100+240-280 = 60.
				case -124: {
						app.scr_flg[13] = 1;
						app.view_x = app.view_object_x = app.scr_x;
						app.view_y = app.view_object_y = app.scr_y;
						app.chr_mov_spd = (sbyte)((60 / cel_move_cnt) * 2);

							switch (app.chr_mov_cod) {
							case 0:
								app.chr_mov_dis = (short)(app.scr_x + (short)((screen_width  + 59) / 60) * 60 - app.gchr_x[app.chr_mov_num]);
								break;
							case 1:
								app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y + 60);
								break;
							case 2:
								app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x + 60);
								break;
							case 3:
								app.chr_mov_dis = (short)(app.scr_y + (short)((screen_height + 59) / 60) * 60 - app.gchr_y[app.chr_mov_num]);
								break;
							}
							// This code then reuses the current direction and, like ordinary
							// direction codes, falls through to start the step below.
							cod = app.chr_mov_cod;
					}
					break;
				}
				// Any other code is taken as a direction: it is stored in chr_mov_cod, the state
				// moves to 1 and the index moves past it.
				app.map_rewrite_flg = 1;
				if (app.chr_mov_num == app.plyIdx) {
					app.chr_mov_ply = 1;
				}
				app.chr_mov_cod = cod;
				app.chr_mov_flg = 1;
				app.chr_mov_idx ++;
				loopFlg = 0;
			}
		}
		return ret;
	}
/*===============================*/
/* Get character control code			 */
/*===============================*/
	private bool chr_mov_code_get(GameLib app, int num) {
		bool ret = false;
		// Returns true while character num is being moved by script. Once it has no target point
		// or has reached it, the state goes back to 2 so that the next chr_mov_ctrl call reads the
		// following code.
		if (app.chr_mov_flg == 1 && app.chr_mov_num == num) {
			if (app.chr_mov_x == -1 || app.chr_mov_y == -1 || (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num])) {
				app.chr_mov_flg = 2;
			}
			ret = true;
		}
		return ret;
	}
	/*===============================*/
	/* Check if message event can be executed			*/
	/*===============================*/
	private bool eve_msg_go_chk(GameLib app) {
		// The message-event number is stored both in map_msg_eve and in scr_hensu[275] before it
		// is checked.
		app.map_msg_eve = app.scr_hensu[275] = chk_event(app, 4, app.scr_hensu[299]);
		if (eve_msg_go_chk_sub(app, app.scr_hensu[275])) {
			return true;
		}
		return false;
	}
}
