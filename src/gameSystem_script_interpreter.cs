/*
 * Runs one step of the event script engine. While a message is being decoded or a wait is pending,
 * it turns the message bytes in scr_data into the on-screen lines and then handles page waits,
 * choice input, the skip and history shortcuts and the reveal counter. Otherwise it executes
 * script opcodes until one starts a message or stops the loop. Both halves share state on app:
 * scr_msg_idx (−1 when no message is active) and scr_msg_wait pick the half and the wait state,
 * and scr_idx is the opcode pointer. Opcodes that span several frames put scr_idx back on
 * themselves and stop, so the next call runs them again.
 */
using System;
using System.Text;

using UnityEngine;


public partial class gameSystem
{
	private int code_trophy_num;		// trophy number stashed by script id 3996 for 3997
	// Orders for shuffled choice lines: row rnd_idx, entry f = the script line shown at place f.
	// Rows 0-1 serve two lines, rows 0-7 three or four (rnd_msg_tmp holds 4), so every row keeps
	// its first two, three and four entries each a full set of those lines.
	private static readonly int[][] rnd_sel_tbl = {
		new int[] {0, 1, 2, 3}, new int[] {1, 0, 2, 3}, new int[] {2, 0, 1, 3}, new int[] {1, 2, 0, 3},
		new int[] {0, 2, 1, 3}, new int[] {2, 1, 0, 3}, new int[] {1, 0, 2, 3}, new int[] {0, 1, 2, 3},
	};
	/// <summary>
	/// In mode 1 the decoding loop consumes the whole message in one call and all input handling is
	/// skipped. In mode 0 decoding takes one step per call unless scr_msg_spd is 0, and input is
	/// then polled. The result is 0 when the opcode half ran and 1 when the message half ran, early
	/// returns included.
	/// </summary>
	private int scr_go_sub(GameLib app, int mode)
	{
		int i;
		int a;
		int c;
		int d;
		int f;
		int g;
		int j;
		int l;
		int m;
		int n;
		// o is set by an escape followed by a byte in 0x23..57. It makes the next line-break byte
		// clear the current line instead of moving on, and every line break resets it.
		int o = 0;
		int q;
		int r;
		StringBuilder buf = new StringBuilder();
		string str;
		int flg;
		int yesno;
		// gflg repeats the whole decoding pass after a page holding only 0x6A inline codes (wait
		// state 6) has been applied and the next page fetched.
		int gflg = 0;
		
		i = 0;
		
		// The message half runs while a message is being decoded (scr_msg_idx set) or while a wait
		// state is still pending after decoding stopped.
		if(app.scr_msg_idx != -1 || app.scr_msg_wait != 0){
			// While map_name_pha is nonzero and scr_flg[71] is clear, message work is put off.
			// Only a pending effect is advanced, and an effect flag carrying bit 0x80 is dropped
			// instead.
			if(app.map_name_pha != 0 && app.scr_flg[71] == 0) {
				if(app.efe_draw_flg != 0) {
					if((app.efe_draw_flg & 0x80) == 0) {
						disp_efe_ctrl(app);
					}
					else {
						app.efe_draw_flg = 0;
					}
				}
				return 1;
			}
			
			do {
				// Per-pass trackers: flg stays 1 only while every inline code seen is of the 0x6A
				// kind, l stays 1 until a plain or two-byte character is added, and m becomes 1
				// once any inline code is seen. n marks that a byte was consumed. a is 1 after a
				// 0x54 code and 2 once a character was rewound.
				flg = 1;
				l = flg;
				m = 0;
				n = 0;
				a = 0;
				do {
					if(app.scr_msg_idx != -1){
						c = app.scr_data[app.scr_msg_idx] & 0xFF;
						// A 0xFF followed by a byte of 0xFC or more ends the message. The position
						// is kept in scr_msg_idx_mem, and scr_msg_idx becomes −1, which also ends
						// this loop.
						if(c == 0xFF && (app.scr_data[app.scr_msg_idx + 1] & 0xFF) >= 0xFC) {
							// old_scr_msg_wait is set when state 4 flushes a page and cleared once
							// a character is decoded. Break bytes met before the first new
							// character therefore raise no new wait.
							if(app.old_scr_msg_wait == 0) {
								app.scr_msg_wait = 1;
							}
							app.scr_msg_idx_mem = app.scr_msg_idx;
							app.scr_msg_idx = -1;
						}
						
						// Bytes are consumed only while no wait is pending; n tells the input code
						// below that decoding moved this pass.
						if(app.scr_msg_idx != -1 && app.scr_msg_wait == 0){
							n = 1;
							if(app.scr_msg_wait_cnt != 0){
								app.scr_msg_wait_cnt -= 1;
							}
							if(c == 0){
								if(app.old_scr_msg_wait == 0) {
									if(app.scr_msg_line < 3){
										if(o == 0){
											app.scr_msg_line += 1;
										}
										else {
											app.scr_msg[app.scr_msg_line] = string.Empty;
											app.a_msg[app.scr_msg_line].Length = 0;
											if(app.scr_msg_line == 0){
												flg = 1;
												l = flg;
												m = 0;
												n = 0;
											}
										}
									}
									else {
										app.scr_msg_wait = 1;
									}
								}
								app.scr_msg_idx += 1;
								o = 0;
							}
							else {
								// q counts the visible characters this byte adds, for the line
								// counters below; r keeps where the byte started so it can be read
								// again.
								q = 0;
								str = string.Empty;
								r = app.scr_msg_idx;
								app.scr_msg_idx += 1;
								d = app.scr_data[app.scr_msg_idx] & 0xFF;
								// Lead bytes 0x80-0x9F and 0xE0-0xFF start a two-byte Shift JIS
								// character. The pair is converted together and counts as one
								// visible character.
								if(c >= 0x80 && (c < 0xA0 || c >= 0xE0)){
									str = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
									app.scr_msg_idx += 1;
									l = 0;
									app.msg_null_flg = 0;
									q = 1;
									app.a_msg[app.scr_msg_line].Append(str);
								}
								else if(c == 0x5C){
									if(d == 0x47){
										// Wait state 5 holds the message until the state-5 code
										// below sees scr_hensu[276] equal to 1; the soft key
										// values are also kept in this state.
										msg_game_set(app);
										app.scr_msg_wait = 5;
									}
									else if(d == 0x50){
										// Choice marker: writes "%@" into the line text and counts
										// one more option in sel_cnt. It also widens
										// rnd_line_sta..rnd_line_end to take in the current line,
										// which is the range the shuffle escape reorders.
										str = "%@";
										app.scr_msg_idx += 1;
										app.sel_cnt += 1;
										if(app.rnd_line_sta > app.scr_msg_line) {
											app.rnd_line_sta = app.scr_msg_line;
										}
										if(app.rnd_line_end < app.scr_msg_line){
											app.rnd_line_end = app.scr_msg_line;
										}
									}
									else if(d == 0x55){
										// Starts a choice wait (state 2). An optional byte in
										// 0x23..57 picks the choice group as byte − 0x23 + 1, so
										// 0x23 gives group 1, and no such byte also gives 1.
										// not_flip_cnt, which blocks the reveal step while
										// nonzero, becomes 1, or shop_sel_wait when that is set.
										yesno = app.scr_data[app.scr_msg_idx + 1] & 0xFF;
										app.uin_sindo = 0;
										if(yesno >= 0x23 && yesno <= 57) {
											app.uin_sindo = (short)(yesno - 0x23);
											app.scr_msg_idx += 1;
										}
										app.uin_sindo += 1;
										app.scr_msg_wait = 2;
										app.scr_msg_idx += 1;
										app.not_flip_cnt = 1;
										if(app.shop_sel_wait != 0) {
											app.not_flip_cnt = app.shop_sel_wait;
										}
									}
									else if(d == 0x43){
										// The next single character is a digit giving can_idx, the
										// option taken when the button key picks a choice.
										app.can_idx = int.Parse (sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if(d == 0x52){
										// Shuffle: g lines from rnd_line_sta are copied aside and
										// written back in the order of one rnd_sel_tbl row. Two
										// lines use row 0 or 1, and more lines any of rows 0-7.
										// For example, lines A, B, C with row 3 {1,2,0,3} show as
										// B, C, A. rnd_idx keeps the row for mapping the pick
										// back.
										g = app.rnd_line_end - app.rnd_line_sta + 1;
										for(f = 0; f < g; f++) {
											app.rnd_msg_tmp[f] = app.scr_msg[app.rnd_line_sta + f];
										}
										if(g == 2) {
											app.rnd_idx = srnd(app) & 1;
										}
										else {
											app.rnd_idx = srnd(app) & 7;
										}
										for(f = 0; f < g; f++) {
											app.scr_msg[app.rnd_line_sta + f] = app.rnd_msg_tmp[rnd_sel_tbl[app.rnd_idx][f]];
										}
										app.scr_msg_idx += 1;
									}
									else if(d == 0x54){
										// Timed choice: three digit characters give a step that is
										// divided by 10 and capped at 16, so 35 gives 3. The
										// choice code below confirms by itself once kaiwa_time
										// reaches 270.
										app.kaiwa_sel_flg = 1;
										app.kaiwa_time = 0;
										app.kaiwa_time_add = (sbyte)int.Parse (sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
										app.kaiwa_time_add /= 10;
										if(app.kaiwa_time_add > 16){
											app.kaiwa_time_add = 16;
										}
										app.scr_msg_idx += 4;
									}
									else if(d == 0x53){
										// A digit sets the pre-selected option and clears entry 2
										// of its uin_posi row.
										app.sel_idx = (sbyte)int.Parse (sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
										app.uin_posi[app.sel_idx][2] = 0;
									}
									else if(d == 0x4B || d == 0x4E || d == 0x42) {
										// Page-end escapes. 0x4E sets mov_next_chk, which state 3
										// turns into mov_next_flg. 0x42 sets bup_not_clr, which is
										// passed to cptDraw_clr when the page is cleared.
										if(d == 0x4E) {
											app.mov_next_chk = true;
										}
										else if(d == 0x42) {
											app.bup_not_clr = true;
										}
										app.scr_msg_idx += 1;
										// Outside top-message mode the page waits in state 1. A
										// page with an inline code but no plain or two-byte
										// character goes straight to state 4. If every such code
										// was the 0x6A kind it goes to state 6 instead, which the
										// outer loop applies at once before decoding the next
										// page.
										if(app.top_msg_flg == 0) {
											app.scr_msg_wait = 1;
											if(l != 0 && m != 0){
												app.scr_msg_wait = 4;
												if(flg == 1){
													app.scr_msg_wait = 6;
												}
											}
										}
										else {
											// In top-message mode the current line passes through
											// del_msg_com and del_msg_str, is appended to the
											// previous line, and the line counter returns to 0.
											// top_msg_flg 2 and a 0 make the next single-byte
											// character end the mode and be read again.
											StringBuilder top_buf = new StringBuilder();
											del_msg_com(app, app.scr_msg[app.scr_msg_line]);
											del_msg_str(app, top_buf, app.scr_msg[app.scr_msg_line]);
											app.scr_msg[app.scr_msg_line] = top_buf.ToString();
											if(app.scr_msg_line > 0){
												app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
												app.scr_msg[app.scr_msg_line] = string.Empty;
												app.scr_msg_line = 0;
											}
											app.top_msg_flg = 2;
											a = 0;
										}
									}
									else if(d == 0x57){
										// Sets wait state 1 and a count of 16 in scr_msg_wait_cnt.
										// That count stops the mode 0 loop while nonzero and drops
										// by one each time a byte is decoded.
										app.scr_msg_wait_cnt = 16;
										app.scr_msg_wait = 1;
										app.scr_msg_idx += 1;
									}
									else if(d == 0x4D){
										// A digit sets uin_cnt_max.
										app.uin_cnt_max = (sbyte)int.Parse (sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if(d == 0x45){
										// Ends the message here like the 0xFF terminator; a page
										// of only inline codes goes to state 4 so its codes are
										// applied.
										app.scr_msg_idx_mem = app.scr_msg_idx;
										app.scr_msg_idx = -1;
										if(app.old_scr_msg_wait == 0) {
											app.scr_msg_wait = 1;
										}
										if(l != 0 && m != 0){
											app.scr_msg_wait = 4;
										}
									}
									else if(d >= 0x23 && d <= 57) {
										// A digit after the escape marks the line for clearing at
										// the next break byte (see o).
										o = 1;
									}
								}
								else {
									// Any other byte is one single-byte character; 0x57 instead
									// opens an inline code that runs to the next 0x57.
									str = sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
									if(c == 0x57){
										int em_ck = 0;
										int id = 0;
										int style_count = 0;
										
										// The byte after 0x57 picks the kind: 0x6E inserts a name
										// or number, 0x54 starts top-message mode, and 0x62
										// inserts a stored work string. 0x51 and 0x71 insert a
										// flag or variable value, 0x51 through get_str_large_num.
										// Every kind but 0x6A clears flg.
										c = app.scr_data[app.scr_msg_idx] & 0xFF;
										m = 1;
										if(c != 0x6A) {
											flg = 0;
										}
										if(c == 0x6E) {
											em_ck = 1;
										}
										else if(c == 0x54){
											app.top_msg_flg = 1;
											a = 1;
										}
										else if(c == 0x62) {
											id = 1;
										}
										else if(c == 0x51) {
											style_count = 1;
										}
										else if(c == 0x71) {
											style_count = 2;
										}
										
										int code_count = 0;
										
										// Collects the code into str, starting with the 0x57
										// itself. A closing 0x57 is consumed but not kept. A 0 or
										// 0xFF stops the scan unconsumed, so the break or
										// terminator is still handled. Bytes 57 6E 32 33 57 give
										// "Wn23".
										do {
											c = app.scr_data[app.scr_msg_idx] & 0xFF;
											
											if(c == 0x00 || c == 0xFF){
												code_count = 1;
												break;
											}
											
											if(c != 0x57) {
												
												string ch_str = sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1);
												buf.Append(str);
												buf.Append(ch_str);
												str = buf.ToString();
												buf.Length = 0;
											}
											else {
												code_count = 1;
											}
											
											app.scr_msg_idx += 1;
										} while(code_count == 0);
										
										// Name code: character 2 picks the source and character 3
										// the length limit, with "A" meaning 10. Sources 0-7 are
										// ply_name_tbl entries cut to that length. 8 is a number
										// chosen by the first set flag among scr_flg 201, 202, 221
										// and 222. Higher values give an arena group name at
										// scr_hensu[4]*9 + scr_hensu[5]*3 + scr_hensu[6].
										if(em_ck != 0){
											c = int.Parse(str.Substring(2, 1));
											string len_str = str.Substring(3, 1);
											if(len_str == "A") {
												d = 10;
											}
											else {
												d = int.Parse(len_str);
											}
											if(c < 8){
												if(d > app.ply_name_tbl[c].Length) {
													d = app.ply_name_tbl[c].Length;
												}
												str = app.ply_name_tbl[c].Substring(0, d);
											}
											else if(c == 8) {
												if(app.scr_flg[201] != 0) {
													str = string.Empty + slong_get(app, app.scr_hensu, 1079);
												}
												else if(app.scr_flg[202] != 0) {
													str = string.Empty + app.btl_total_dam;
												}
												else if(app.scr_flg[221] != 0) {
													str = string.Empty + (app.scr_hensu[764] + 1);
												}
												else if(app.scr_flg[222] != 0) {
													str = string.Empty + (app.btl_toppa_klv + 1);
												}
											}
											else {
												if(japan) {
													str = tougijyou_emy_grp_name[app.scr_hensu[4] * 3 * 3 + app.scr_hensu[5] * 3 + app.scr_hensu[6]];
												}
												else {
													str = e_tougijyou_emy_grp_name[app.scr_hensu[4] * 3 * 3 + app.scr_hensu[5] * 3 + app.scr_hensu[6]];
												}
											}
											q = str.Length;
											app.a_msg[app.scr_msg_line].Append(str);
										}
										else if(id != 0) {
											// Work-string code: character 2 selects
											// code_put_work_str. If that string holds "%C", the
											// text from index 3 up to the next "%C" is kept and
											// stored back, so later uses see the trimmed text.
											// a_msg gets the text and scr_msg the placeholder
											// "%w2", while q still counts the text length.
											d = c = int.Parse(str.Substring(2, 1));
											string work_str = str = app.code_put_work_str[c];
											q = str.Length;
											
											if(str.IndexOf("%C") >= 0){
												c = str.IndexOf("%C", 3);
												work_str = str.Substring(3, c - 3);
												q = work_str.Length;
												app.code_put_work_str[d] = work_str;
											}
											
											str = "%w2";
											app.a_msg[app.scr_msg_line].Append(work_str);
										}
										else if(style_count != 0){
											// Value code: character 3 selects scr_flg when 0 and
											// scr_hensu otherwise, and character 4 is a one-digit
											// amount added to the value. The index runs from
											// character 6 to the one before last, so a
											// 10-character code uses characters 6 to 8. Any parse
											// failure or bad index shows an error text instead.
											try{
												c = int.Parse(str.Substring(3, 1));
												d = int.Parse(str.Substring(4, 1));
												g = int.Parse(str.Substring(6, str.Length - 6 - 1));
												if(c==0){
													if(style_count == 1){
														str = get_str_large_num(app, app.scr_flg[g] + d, 1);
													}
													else{
														str = string.Empty + (app.scr_flg[g] + d);
													}
												}else{
													if(style_count == 1){
														str = get_str_large_num(app, app.scr_hensu[g] + d, 1);
													}
													else{
														str = string.Empty + (app.scr_hensu[g] + d);
													}
												}
												q = str.Length;
												app.a_msg[app.scr_msg_line].Append(str);
											}
											catch(System.Exception){
												if(japan) {
													str = "##エラー##";
												}
												else {
													str = "##Error##";
												}
												q = str.Length;
												app.a_msg[app.scr_msg_line].Append(str);
											}
										}
									}
									else {
										// A plain character counts as one visible character and
										// clears the no-text trackers.
										l = 0;
										app.msg_null_flg = 0;
										q = 1;
										app.a_msg[app.scr_msg_line].Append(str);
									}
									
									// The first single-byte character after a top-message line was
									// closed ends the mode and flushes the page (state 4). It also
									// rewinds to r so this character is decoded again on the next
									// page, and a=2 keeps it out of the current line.
									if(app.top_msg_flg != 0 && a == 0) {
										app.top_msg_flg = 0;
										app.scr_msg_wait = 4;
										a = 2;
										app.scr_msg_idx = r;
									}
								}
								// Decoding a character lifts the guard set by state 4.
								app.old_scr_msg_wait = 0;
								// Appends the text, or an inline code kept as written, while the
								// line index is below 3. Each visible character adds 6 to
								// scr_msg_cnt_max, the target of the reveal counter, so a
								// 10-character page needs 60.
								if(app.top_msg_flg != 2 && a != 2 && app.scr_msg_line < 3){
									buf.Append(app.scr_msg[app.scr_msg_line]);
									buf.Append(str);
									app.scr_msg[app.scr_msg_line] = buf.ToString();
									buf.Length = 0;
									app.scr_msg_cnt[app.scr_msg_line] += q;
									app.scr_msg_cnt_max += q * 6;
								}
							}
						}
					}
				} while(app.scr_msg_idx != -1 && (mode == 1 || (app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0)));
				
				// State 6 comes only from a page of 0x6A codes. Those are applied at once, the
				// next page is set up, and decoding runs again in this same call.
				gflg = 0;
				if(app.scr_msg_wait == 6){
					scr_msg_code_set(app);
					next_msg_set(app, 0);
					gflg = 1;
				}
			} while(gflg != 0);
			
			// The soft key values are reset on every pass except in state 5; the shortcuts below
			// set them again where they apply.
			if(app.scr_msg_wait != 5){
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}

			app.cptDrw |= app.msgFlg;
			
			// cptDrw bits 0x208 are dropped while an effect of kind 1-3 runs or more effects are
			// queued than tefe_lock_cnt, unless mov_next_flg is set. && binds tighter than ||, so
			// gamPha != 8 only qualifies the queue test.
			if((app.efe_draw_flg & 0x7F) == 2 || (app.efe_draw_flg & 0x7F) == 3 || (app.efe_draw_flg & 0x7F) == 1 || shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != 8) {
				if(!app.mov_next_flg) {
					app.cptDrw &= ~0x208;
				}
			}
			
			
			// Input handling runs only in mode 0.
			if(mode == 0){
				
				app.map_rewrite_flg = 1;
				
				// Skip shortcut on screens 4 and 8. A double touch ends the message at once and
				// moves on through next_msg_set. Each top message's entry 6 is clamped to 2, and
				// those whose entry 5 is positive get entry 0 set to 9999 and lose their text.
				// scr_flg[136] = 2 keeps this shortcut and the history button off afterwards.
				if(app.scr_flg[137] == 0) {
					if(app.scr_hensu[3] == 4 || app.scr_hensu[3] == 8){
						if(app.rireki_disp_flg == 0 && app.mes_worp_flg == 0 && app.scr_hensu[276] == 0 && app.scr_flg[136] == 0){
							app.sftKeyChg = 3;
							if(double_touch_chk(-1)) {
								snd_req_sub(app, 10, 1);
								app.scr_flg[136] = 2;
								app.old_scr_msg_wait = 0;
								app.scr_msg_wait = 1;
								app.scr_msg_idx = -1;
								app.move_act_flg = app.move_chr_cnt = 0;
								next_msg_set(app, 1);
								for(f = 0; f < 16; f++) {
									if(app.top_msg_tbl[f][6] > 2) {
										app.top_msg_tbl[f][6] = 2;
									}
									if(app.top_msg_tbl[f][5] > 0){
										app.top_msg_tbl[f][0] = 9999;
										app.top_msg[f] = string.Empty;
									}
								}
								double_touch_init(false);
								
								return 1;
							}
						}
					}
				}
				
				// History button: key 0x200 or hp_history_btn_chk calls rireki_init and ends this
				// call. A pending choice saves a positive uin_cnt in uin_cnt_copy and zeroes it,
				// and a page in state 3 or 4 gets cptDraw_clr. Shop messages, the yad plate and
				// several scr_hensu[277] modes block it.
				if(app.scr_flg[177] == 0 && app.scr_flg[136] != 2){
					f = 0;
					
					if(app.rireki_disp_flg == 0 && app.yad_plate_flg == 0 && app.scr_hensu[277] != 5 && app.scr_hensu[301] == 0 && app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[277] != 8 && app.scr_hensu[277] != 9 && app.scr_hensu[277] != 4 && app.scr_hensu[277] != 10){
						if(app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2)){
							app.sftKeyChg2 = 27;
							if((app.joyTrg & 0x200) != 0 || hp_history_btn_chk(1)){
								snd_req_sub(app, 10, 1);
								rireki_init(app);
								
								if(app.scr_msg_wait == 2){
									if(app.uin_cnt > 0){
										app.uin_cnt_copy = app.uin_cnt;
									}
									app.uin_cnt = 0;
								}
								else if(app.scr_msg_wait == 3 || app.scr_msg_wait == 4) {
									cptDraw_clr(app, app.bup_not_clr);
								}
								return 1;
							}
						}
					}
				}
				
				// Choice state. The code below uses uin_cnt / 2 as the option count. At the end of
				// every pass here a positive uin_cnt is copied to uin_cnt_copy, then zeroed.
				if(app.scr_msg_wait == 2){
					if(app.uin_cnt > 0){
						bool key_sel = false;
						int tchFlg = 0;
						
						// Keys are read only while scr_msg_sel_wait is zero. Otherwise it counts
						// down, and reaching zero confirms the held option as tchFlg 2.
						if(app.scr_msg_sel_wait == 0){
							// With mnuFlg bit 2, the SYS_KEY_BUTTON_ON key picks can_idx. Without
							// a can_idx it picks option sel_cnt / 2 − 1 when sel_cnt is 4 or more
							// (sel_cnt 6 gives 2) and option 0 otherwise.
							if((app.mnuFlg & 2) != 0){
								int key_mask = SYS_KEY_BUTTON_ON;

								app.sftKeyChg = 3;
								if((app.joyTrg & key_mask) != 0){
									if(app.can_idx == -1) {
										if(app.sel_cnt >= 4) {
											app.sel_idx = (short)(app.sel_cnt / 2 - 1);
										}
										else {
											app.sel_idx = 0;
										}
									}
									else {
										app.sel_idx = (short)app.can_idx;
									}
									key_sel = true;
								}
							}
							else if(app.scr_hensu[3] == 9 || app.scr_hensu[3] == 10 || app.scr_hensu[3] == 11 || app.scr_hensu[3] == 17 || app.scr_hensu[3] == 18 || app.scr_hensu[3] == 16 || app.scr_hensu[3] == 22) {
								int key_mask = SYS_KEY_BUTTON_ON;
								
								app.sftKeyChg = 4;
								if((app.joyTrg & key_mask) != 0){
									if(app.scr_hensu[3] == 16) {
										app.sel_idx = 9;
									}
									else {
										app.sel_idx = 2;
									}
									key_sel = true;
								}
							}
							else if(app.scr_hensu[3] == 4) {
								// On screen 4 with scr_flg[170] set, key 0x0400 picks option 9.
								if(app.scr_flg[170] != 0) {
									app.sftKeyChg = 3;
									if((app.joyTrg & 0x0400) != 0){
										app.sel_idx = 9;
										key_sel = true;
									}
								}
							}
							// Direct option keys (bits 0x1C000) work only with none of joyCnt bits
							// 1225 held. Pressing the option already selected confirms it.
							// Otherwise the cursor moves there with sound 9, or the option is
							// confirmed at once in touch mode outside the listed screens and yad
							// plate 2.
							if((app.joyCnt & 1225) == 0 && key_sel == false && (app.joyTrg & 0x1C000) != 0){
								f = get_sc_key_idx(app.joyTrg & 0x1C000);
								
								if(app.sel_idx == f){
									tchFlg = 1;
								}
								else if(touch_mode == 0 || (app.scr_hensu[3] == 4 || app.scr_hensu[3] == 8 || app.scr_hensu[3] == 9 || app.scr_hensu[3] == 10 || app.scr_hensu[3] == 16 || app.scr_hensu[3] == 11 || app.scr_hensu[3] == 22 || app.scr_hensu[3] == 18 || app.yad_plate_flg == 2)){
									snd_req_sub(app, 9, 1);
								}
								else{
									tchFlg = 1;
								}
								app.sel_idx = (short)f;
							}
						}
						else{
							app.scr_msg_sel_wait -= 1;
							if(app.scr_msg_sel_wait == 0) {
								tchFlg = 2;
							}
						}
						
						// Confirmation waits for scr_msg_draw_chk to be zero. It can come from a
						// picked key, a touch or the countdown, a joyTrg bit in 0x1300, or the
						// timed choice reaching 270.
						if(app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0){
							if(key_sel || tchFlg != 0 || (app.joyTrg & 0x1300) != 0 || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270)){
								bool sel_wait_set = false;
								
								// A confirmation that is neither a picked key nor the countdown
								// end, with yad_plate_flg 0-2, only plays sound 10. For a touch or
								// key 0x1000 it also arms scr_msg_sel_wait, to 1 in the shop cases
								// and 7 otherwise. The choice is taken when that countdown ends as
								// tchFlg 2.
								if(tchFlg != 2 && !key_sel){
									if(app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2){
										if(key_sel == false){
											snd_req_sub(app, 10, 1);
										}
										else{
											snd_req_sub(app, 10, 1);
										}
										if(tchFlg != 0 || (app.joyTrg & 0x1000) != 0){
											if(app.scr_msg_shop_msg_flg == 1 && (app.scr_hensu[303] == 0 || app.scr_hensu[303] == 1 || app.scr_hensu[303] == 3)){
												app.scr_msg_sel_wait = 1;
											}
											else {
												app.scr_msg_sel_wait = 7;
											}
										}
										sel_wait_set = true;
									}
								}
								if(!sel_wait_set){
									if(key_sel || tchFlg == 1 || (tchFlg == 0 && (app.joyTrg & 0x1000) != 0)){
										if(key_sel == false){
											snd_req_sub(app, 10, 1);
										}
										else{
											snd_req_sub(app, 10, 1);
										}
									}
									// Taking the choice ends the wait and jumps scr_msg_idx to the
									// block chk_scr_msg finds for 4000 + option + (group − 1) ×
									// 10. Option 1 of group 2 gives 4011. The per-message flags
									// below are reset for the new block.
									app.scr_msg_wait = 0;
									// A shuffled list is mapped back through the same rnd_sel_tbl
									// row, so the jump key follows script order. The cancel index
									// from key_sel is already in script order, so it skips this step.
									if(!key_sel && app.rnd_idx != -1) {
										app.sel_idx = (short)rnd_sel_tbl[app.rnd_idx][app.sel_idx];
									}
									app.scr_hensu[4] = app.sel_idx;
									app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, 4000 + app.sel_idx + (app.uin_sindo - 1) * 10);
									scr_msg_clr(app);
									app.scr_bgm_req_flg = app.scr_snd_req_flg = 0;
									app.mes_medal_flg = app.mes_vib_flg = app.mes_gold_flg = 0;
									app.mes_fuki_bit = 0;
									app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
									app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
									app.mes_kakin_point_flg = 0;
									app.cptDrw &= ~0x8;
									if(app.scr_hensu[7] == 0) {
										app.map_rewrite_flg = 1;
									}
									
									// not_flip_cnt, which blocks the reveal step while nonzero, is
									// 3 for the reply page, 0 on screen 19 and 4 on screens 9 and
									// 10.
									bup_set(app, 0, 3);
									app.not_flip_cnt = 3;
									if(app.scr_hensu[3] == 19){
										app.not_flip_cnt = 0;
									}
									else if(app.scr_hensu[3] == 9 || app.scr_hensu[3] == 10){
										app.not_flip_cnt = 4;
									}
									// Menu bit 64 is closed along with its draw bit, the cursor
									// colour is restored, and the map is redrawn.
									if((app.mnuFlg & 64) != 0){
										app.mnuFlg &= ~64;
										app.cptDrw &= ~0x40;
										app.cur_col = app.last_cur_col;
										app.map_rewrite_flg = 1;
									}
								}
							}
							else{
								// Moving between options wraps with uin_cnt / 2 as the count.
								// Shops use joyCnt 0x40/0x80 and other screens 0x08/0x01. With
								// uin_cnt 6 there are 3 options, so moving on from 2 gives 0 and
								// moving back from 0 gives 2.
								if(app.scr_msg_shop_msg_flg == 1 && (app.scr_hensu[303] == 0 || app.scr_hensu[303] == 1 || app.scr_hensu[303] == 3)){
									if((app.joyCnt & 0x40) != 0){
										app.sel_idx += 1;
										app.sel_idx %= (short)(app.uin_cnt / 2);
										snd_req_sub(app, 9, 1);
									}
									else if((app.joyCnt & 0x80) != 0){
										app.sel_idx -= 1;
										if(app.sel_idx < 0) app.sel_idx += (short)(app.uin_cnt / 2);
										snd_req_sub(app, 9, 1);
									}
								}
								else if((app.joyCnt & 0x08) != 0){
									app.sel_idx += 1;
									app.sel_idx %= (short)(app.uin_cnt / 2);
									snd_req_sub(app, 9, 1);
								}
								else if((app.joyCnt & 0x01) != 0){
									app.sel_idx -= 1;
									if(app.sel_idx < 0) app.sel_idx += (short)(app.uin_cnt / 2);
									snd_req_sub(app, 9, 1);
								}
							}
						}
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				else if(app.scr_msg_wait == 5){
					// State 5 ends once scr_hensu[276] is 1: it is cleared, the next message is
					// set up, and the choice counters are reset.
					if(app.scr_hensu[276] == 1){
						app.scr_hensu[276] = 0;
						next_msg_set(app, 0);
						bup_init(app);
						app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = app.uin_cnt_copy = 0;
						app.map_rewrite_flg = 1;
						app.cptDrw &= ~0x8;
					}
				}
				else if(app.scr_msg_wait == 3){
					// State 3 first advances a running effect. Otherwise the next message starts
					// once the effect queue is within tefe_lock_cnt and move_chr_cnt is 0, or 1
					// when move_aft_eve is not −1, or mov_next_chk is set. not_clr is read before
					// next_msg_set runs.
					bool not_clr = app.bup_not_clr;
					
					if(app.efe_draw_flg != 0) {
						if((app.efe_draw_flg & 0x80) == 0) {
							disp_efe_ctrl(app);
						}
						else {
							app.efe_draw_flg = 0;
						}
					}
					else {
						if(shared_data.effect_req_cnt <= app.tefe_lock_cnt) {
							if(app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.mov_next_chk) {
								if(app.mov_next_chk) {
									app.mov_next_flg = true;
									app.mov_next_chk = false;
								}
								next_msg_set(app, 0);
							}
						}
					}
					
					cptDraw_clr(app, not_clr);
					shared_data.sys_window_flg |= 1;
				}
				else if(app.scr_msg_wait == 4){
					// State 4 applies the page's inline codes, clears the window and line buffers,
					// and moves to state 3. old_scr_msg_wait stops the next page's first break
					// bytes from raising another wait.
					scr_msg_code_set(app);
					cptDraw_clr(app, app.bup_not_clr);
					app.old_scr_msg_wait = 1;
					scr_msg_clr(app);
					app.scr_msg_wait = 3;
					mes_chr_make_chk(app);
					shared_data.sys_window_flg |= 1;
				}
				else{
					bool term_none = false;
					
					// Advancing needs no byte decoded this pass and no busy effect. Then the
					// select key, a mov_next_flg whose movement has ended, or a finished key-wait
					// effect on an empty message acts. The first press shows the whole page, and
					// the next press, once scr_msg_draw_chk is not positive, stops sound 1 and
					// loads the next message.
					if(n == 0){
						if(app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0) {
							if(shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == 8){
								// The select bit (key 10, the whole screen under a message window; the pad pulse in joyCntPad).
								if(app.msg_null_flg == 0 && !app.mov_next_flg && ((app.joyCntPad & _KEY_DIR_SELECT) != 0 || (app.joyCnt & _KEY_DIR_SELECT) != 0) || (app.mov_next_flg && (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1)) || (app.msg_null_flg == 1 && (app.efe_draw_flg & 0x80) != 0 && app.efe_draw_key_wait == 0))) {
									// joyCntPadCnt is set to 10 when joyCntPad is zero.
									if(app.joyCntPad == 0) {
										app.joyCntPadCnt = 10;
									}
									if((app.efe_draw_flg & 0x80) != 0 && app.efe_draw_key_wait == 0) {
										app.scr_msg_put_cnt = app.scr_msg_cnt_max;
									}
									app.mov_next_flg = false;
									if(app.scr_msg_draw_chk <= 0){
										if(app.scr_msg_put_cnt < app.scr_msg_cnt_max){
											app.scr_msg_put_cnt = app.scr_msg_cnt_max;
											app.joy_wait = 3;
										}
										else{
											snd_stop(app, 1);
											next_msg_set(app, 1);
										}
									}
								}
								else{
									// Without a press the page reveals scr_msg_cnt_add per pass,
									// blocked while not_flip_cnt is nonzero; sys_save[6] == 2
									// shows it all at once.
									if(app.not_flip_cnt == 0) {
										app.scr_msg_put_cnt += app.scr_msg_cnt_add;
									}
									if(app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2) {
										app.scr_msg_put_cnt = app.scr_msg_cnt_max;
									}
								}
								
								term_none = true;
							}
							
						}
					}
					
					// While still decoding or while an effect is busy, the reveal still advances;
					// with mov_next_flg a running effect is driven here too.
					if(term_none == false) {
						if(app.not_flip_cnt == 0) {
							app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						}
						if(app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2) {
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						if(app.mov_next_flg && app.efe_draw_flg != 0){
							if((app.efe_draw_flg & 0x80) == 0){
								disp_efe_ctrl(app);
							}
							else {
								app.efe_draw_flg = 0;
							}
						}
					}
				}
			}
			i = 1;
		}
		else{
			// Opcode half. Each opcode byte is read with scr_idx++, so its operands start one past
			// it and sit 2 apart, and branch targets are absolute positions. The loop runs until
			// an opcode starts a message (scr_msg_idx no longer −1) or sets loop.
			int loop = 0;
			
			app.uin_sindo = 0;
			do{
				a = get_scr_code(app, app.scr_idx++, 0);
				switch(a){
				// Set flag: ids 230-399 with a nonzero value are written only when
				// flg_eve_sys_set_chk allows id − 230; zero values and other ids always are. Flags
				// 54 and 65 also go through scr_flg_set.
				case 23:
					{
						int id = get_scr_code(app, app.scr_idx, 1);
						int val = get_scr_code(app, app.scr_idx + 2, 1);
						
						if(val == 0 || id < 230 || id >= 400 || flg_eve_sys_set_chk(app, id - 230)) {
							app.scr_flg[id] = (sbyte)val;
							if(id == 54 || id == 65) {
								scr_flg_set(app, id, val);
							}
						}
						
						// Flag 1 also turns the event character back one step, 0 wrapping to 3,
						// whatever value was written.
						if(id == 1){
							app.gchr_muki[app.eve_chr_num] -= 1;
							if(app.gchr_muki[app.eve_chr_num] < 0) {
								app.gchr_muki[app.eve_chr_num] = 3;
							}
						}
						else if(id == 54 && val == 1 && app.scr_flg[37] == 1){
							app.scr_flg[39] = app.gchr_muki[app.plyIdx];
							world_ride_pos_set(app, 0, 2, app.gchr_muki[app.plyIdx]);
						}
						else if(id == 58 && val == 1 && app.scr_flg[37] == 2){
							app.scr_flg[40] = app.gchr_muki[app.plyIdx];
							world_ride_pos_set(app, 1, 2, app.gchr_muki[app.plyIdx]);
						}
						else if(id == 65 && val == 1 && app.scr_flg[37] == 5){
							app.scr_flg[31] = app.gchr_muki[app.plyIdx];
							world_ride_pos_set(app, 2, 2, app.gchr_muki[app.plyIdx]);
						}
						else if(id == 37 && val == 2 && kakoi_hit_chk(app, 2) > 0){
							app.air_ship_ofy = 0;
							app.air_ship_addy = 4;
						}
						
						app.scr_idx += 4;
						// Any flag but 22 asks for a character rebuild check at the next end
						// opcode (0).
						if(id != 22){
							app.chrMakChk = true;
						}
					}
					break;
				// Set variable. Ids 3996-3999 are commands and are not stored. 3998 keeps a value
				// for 3999, which sends it through analytics_send_idx (1 if none kept) and resets
				// it. 3996 keeps a trophy number for 3997.
				case 24:
					{
						int id, val;
						
						id = get_scr_code(app, app.scr_idx, 1);
						val = get_scr_code(app, app.scr_idx + 2, 1);
						if(id == 3998) {
							code_analytics_value = val;
							id = -1;
						}
						else if(id == 3999) {
							if(code_analytics_value == 0) {
								code_analytics_value = 1;
							}
							analytics_send_idx(app, val, code_analytics_value);
							code_analytics_value = 0;
							id = -1;
						}
						else if(id == 3996) {
							code_trophy_num = val;
							id = -1;
						}
						else if(id == 3997) {
							scr_trophy_set(app, code_trophy_num, val);
							id = -1;
						}
						else if(id == 298 && (val == 2 || val == 3 || val == 14)){
							if(val == 3) {
								val = srnd(app) % (app.scr_hensu[298] + 1);
							}
							else if(val == 14){
								val = 30000 + app.makParDat[0];
							}
							else {
								val = 0;
							}
						}
						
						if(id >= 0) {
							app.scr_hensu[id] = (short)val;
						}
						
						// Writing 278 runs event checks. With 0, scr_hensu[275] becomes 9999,
						// eve_msg_go_chk_sub runs with it, and flag 230 + map_msg_eve is set when
						// below 2000 and allowed. With 1, eve_msg_go_chk runs; with 2, the sub
						// check reruns with the stored 275.
						if(id == 278) {
							if(val == 0) {
								app.scr_hensu[275] = 9999;
								eve_msg_go_chk_sub(app, 9999);
								int flg_idx = 230 + app.map_msg_eve;
								if(flg_idx < 2000 && flg_eve_sys_set_chk(app, flg_idx - 230)) {
									app.scr_flg[flg_idx] = 1;
								}
							}
							else if(val == 1) {
								eve_msg_go_chk(app);
							}
							else if(val == 2) {
								eve_msg_go_chk_sub(app, app.scr_hensu[275]);
							}
						}
						else if(id == 275 && val == 9998) {
							app.scr_hensu[275] = chk_event(app, 0, app.scr_hensu[1090]);
						}
						else if(id == 301){
							shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
						}
						
						app.scr_idx += 4;
						app.chrMakChk = true;
					}
					break;
				// Branches when a flag equals a value; the third operand is the absolute target.
				case 25:
					{
						int id, val, ofs;
						
						id = get_scr_code(app, app.scr_idx, 1);
						val = get_scr_code(app, app.scr_idx + 2, 1);
						ofs = get_scr_code(app, app.scr_idx + 4, 2);
						
						if(app.scr_flg[id] == val) {
							app.scr_idx = ofs;
						}
						else {
							app.scr_idx += 6;
						}
					}
					break;
				// Branches when chk_hensu approves variable hensu_no against val under test id.
				case 26:
					{
						int id, hensu_no, val, ofs;
						
						id = get_scr_code(app, app.scr_idx, 1);
						hensu_no = get_scr_code(app, app.scr_idx + 2, 1);
						val = get_scr_code(app, app.scr_idx + 4, 1);
						ofs = get_scr_code(app, app.scr_idx + 6, 2);
						if(chk_hensu(app, hensu_no, val, id) != 0) {
							app.scr_idx = ofs;
						}
						else {
							app.scr_idx += 8;
						}
					}
					break;
				// Copies a flag (27) or variable (28) into the work slot named by the 2-wide first
				// operand.
				case 27:
				case 28:
					{
						int id, val;
						
						id = get_scr_code(app, app.scr_idx, 2);
						val = get_scr_code(app, app.scr_idx + 2, 1);
						if(a == 27) {
							val = app.scr_flg[val];
						}
						else {
							val = app.scr_hensu[val];
						}
						
						set_scr_work(app, id, val);
						app.scr_idx += 4;
					}
					break;
				// Starts a message by id and value, with 37 reading a 2-wide id. A value stashed
				// in scr_work32 by opcode 38 replaces the operand once and is cleared. When
				// chk_scr_msg gives −1 no message starts and the loop goes on.
				case 22:
				case 37:
					{
						int val, id;
						app.joy_wait = 3;
						if(a != 37) {
							id = get_scr_code(app, app.scr_idx, 1);
						}
						else {
							id = get_scr_code(app, app.scr_idx, 2);
						}
						if(app.scr_work32 != 0) {
							val = app.scr_work32;
							app.scr_work32 = 0;
						}
						else {
							val = get_scr_code(app, app.scr_idx + 2, 1);
						}
						
						int msg_idx = chk_scr_msg(app, id, val);
						app.scr_msg_idx = msg_idx;
						
						if(msg_idx != -1) {
							scr_msg_clr(app);
						}
						app.scr_idx += 4;
					}
					break;
				// Stores a constant in a work slot; 32 reads it 2-wide.
				case 21:
				case 32:
					{
						int work, id;
						
						if(a != 32) {
							work = get_scr_code(app, app.scr_idx + 2, 1);
						}
						else {
							work = get_scr_code(app, app.scr_idx + 2, 2);
						}
						id = get_scr_code(app, app.scr_idx, 2);
						set_scr_work(app, id, work);
						app.scr_idx += 4;
					}
					break;
				// Opcodes 9-14 compare the first two operands (9 ==, 10 !=, 11 <, 12 >, 13 <=, 14
				// >=). They jump to the third operand on success and skip 6 otherwise.
				case 9:
					{
						int taget, adrs;
						
						taget = get_scr_code(app, app.scr_idx, 1);
						adrs = get_scr_code(app, app.scr_idx + 2, 1);
						if(taget == adrs) {
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else {
							app.scr_idx += 6;
						}
					}
					break;
				case 10:
					{
						int taget, adrs;
						
						taget = get_scr_code(app, app.scr_idx, 1);
						adrs = get_scr_code(app, app.scr_idx + 2, 1);
						if(taget != adrs) {
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else {
							app.scr_idx += 6;
						}
					}
					break;
				case 11:
					{
						int taget, adrs;
						
						taget = get_scr_code(app, app.scr_idx, 1);
						adrs = get_scr_code(app, app.scr_idx + 2, 1);
						if(taget < adrs) {
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else {
							app.scr_idx += 6;
						}
					}
					break;
				case 12:
					{
						int taget, adrs;
						
						taget = get_scr_code(app, app.scr_idx, 1);
						adrs = get_scr_code(app, app.scr_idx + 2, 1);
						if(taget > adrs) {
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else {
							app.scr_idx += 6;
						}
					}
					break;
				case 13:
					{
						int taget, adrs;
						
						taget = get_scr_code(app, app.scr_idx, 1);
						adrs = get_scr_code(app, app.scr_idx + 2, 1);
						if(taget <= adrs) {
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else {
							app.scr_idx += 6;
						}
					}
					break;
				case 14:
					{
						int taget, adrs;
						
						taget = get_scr_code(app, app.scr_idx, 1);
						adrs = get_scr_code(app, app.scr_idx + 2, 1);
						if(taget >= adrs) {
							app.scr_idx = get_scr_code(app, app.scr_idx + 4, 2);
						}
						else {
							app.scr_idx += 6;
						}
					}
					break;
				// Arithmetic 15-19 reads the first operand twice: 1-wide as the left value and
				// 2-wide as the destination slot. The result of +, −, ×, / or % with the second
				// operand goes there, and division or remainder by 0 yields 0.
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
					{
						int taget, id, adrs;
						
						id = get_scr_code(app, app.scr_idx, 1);
						taget = get_scr_code(app, app.scr_idx, 2);
						adrs = get_scr_code(app, app.scr_idx + 2, 1);
						
						switch(a){
						case 15:
							id += adrs;
							break;
						case 16:
							id -= adrs;
							break;
						case 17:
							id *= adrs;
							break;
						case 18:
							if(adrs == 0) {
								id = 0;
							}
							else {
								id /= adrs;
							}
							break;
						case 19:
							if(adrs == 0) {
								id = 0;
							}
							else {
								id %= adrs;
							}
							break;
						}
						
						set_scr_work(app, taget, id);
						app.scr_idx += 4;
					}
					break;
				case 255:
					app.scr_idx += 2;
					break;
				// End of block: a pending rebuild check runs char_make_ctrl when scr_hensu[1]
				// matches an action in the first make table; then the loop stops.
				case 0:
					if(app.chrMakChk && app.scr_hensu[1] != 0){
						if(scr_action_chk(app, app.scr_hensu[1], tbl_make_base[0], tbl_make_makFlg[0]) >= 0) {
							char_make_ctrl(app);
						}
						app.chrMakChk = false;
					}
					
					loop = 1;
					break;
				// Jump table: the 1-wide value stored at adrs indexes 2-wide entries from id. With
				// id 100 and a value of 3 the target is read from 106.
				case 4:
					{
						int id, adrs, idx;
						
						id = get_scr_code(app, app.scr_idx, 2);
						adrs = get_scr_code(app, app.scr_idx + 2, 2);
						idx = get_scr_code(app, adrs, 1);
						id += idx * 2;
						app.scr_idx = get_scr_code(app, id, 2);
					}
					break;
				case 1:
					{
						app.scr_idx = get_scr_code(app, app.scr_idx, 2);
					}
					break;
				// Calls through a table like opcode 4 but pushes scr_idx + 4 as the return point.
				// The stack holds up to 7 entries, and the call is not made when it is full.
				case 35:
					{
						int id, adrs, idx;
						
						if(app.ret_cnt < 7) {
							id = get_scr_code(app, app.scr_idx, 2);
							adrs = get_scr_code(app, app.scr_idx + 2, 2);
							idx = get_scr_code(app, adrs, 1);
							id += idx * 2;
							app.ret_idx[app.ret_cnt++] = app.scr_idx + 4;
							app.scr_idx = get_scr_code(app, id, 2);
						}
					}
					break;
				// Call: pushes the position after the operand and jumps to the operand, read
				// 1-wide (29) or 2-wide (30).
				case 29:
				case 30:
					{
						int ofs;
						
						if(app.ret_cnt < 7) {
							app.ret_idx[app.ret_cnt++] = app.scr_idx + 2;
							if(a == 29) {
								ofs = 1;
							}
							else {
								ofs = 2;
							}
							app.scr_idx = get_scr_code(app, app.scr_idx, ofs);
						}
					}
					break;
				// Returns to the last pushed position; with an empty stack it does nothing.
				case 31:
					{
						if(app.ret_cnt > 0) {
							app.scr_idx = app.ret_idx[--app.ret_cnt];
						}
					}
					break;
				case 2:
					{
						int msg_adrs;
						
						app.joy_wait = 3;
						msg_adrs = get_scr_code(app, app.scr_idx, 2);
						app.scr_idx += 2;
						app.scr_msg_idx = msg_adrs;
						scr_msg_clr(app);
					}
					break;
				// Stores a count in a work slot; 0 is stored as 1 and a negative slot is skipped.
				case 3:
					{
						int work, id;
						
						work = get_scr_code(app, app.scr_idx, 1);
						if(work == 0) {
							work = 1;
						}
						id = get_scr_code(app, app.scr_idx + 2, 2);
						if(id >= 0) {
							set_scr_work(app, id, work);
						}
						app.scr_idx += 4;
					}
					break;
				// Opcodes 6-8 look the operand up with scr_action_chk in make table a − 6 and, on
				// a hit, use the data after the block start. 6 rebuilds characters, and 8 starts
				// the message whose address follows. 7 sets screen kind scr_hensu[3], and for 4 or
				// 8 with the player's gchr_flg 0 it also rebuilds and stops.
				case 6:
				case 7:
				case 8:
					{
						int makIdx, blk_idx;
						
						makIdx = get_scr_code(app, app.scr_idx, 2);
						app.scr_idx += 2;
						j = tbl_make_base[a - 6];
						blk_idx = scr_action_chk(app, makIdx, j, tbl_make_makFlg[a - 6]);
						
						if(blk_idx >= 0){
							blk_idx++;
							switch(a){
							case 6:
								char_make_ctrl(app);
								break;
							case 7:
								app.scr_hensu[3] = (short)get_byte_code(app, blk_idx);
								if(app.gchr_flg[app.plyIdx] == 0){
									if(app.scr_hensu[3] == 4 || app.scr_hensu[3] == 8){
										char_make_ctrl(app);
										loop = 1;
									}
								}
								break;
							case 8:
								app.scr_msg_idx = get_scr_code(app, blk_idx, 2);
								break;
							}
						}
					}
					break;
				// Warp. With the player's hp at 0 only the clearing happens and scr_idx stays
				// before the operand. makParCnt picks the target: 1 a map (ids 192-196 set
				// scr_hensu[6] to 3 instead), 4 or more a position, direction and map, and 3 a
				// move within the map. 0 uses (scr_hensu[299] << 2) + scr_hensu[300], so 5 and 1
				// give 21.
				case 33:
					{
						int worp_type;
						
						worp_chr_clr(app);
						GSYS.route_ctrl_init(1);
						zoom_tx = zoom_ty = -1;
						if(app.gchr_hp[app.plyIdx] != 0){
							efe_wait_set(app, 1);
							worp_type = get_scr_code(app, app.scr_idx, 1);
							app.worpPosX = -1;
							if(worp_type == 99) {
								app.worpFlg = 1;
							}
							else {
								app.worpFlg = 2;
							}
							
							if(app.makParCnt == 1){
								if(app.makParDat[0] == 192 || app.makParDat[0] == 193 || app.makParDat[0] == 194 || app.makParDat[0] == 195 || app.makParDat[0] == 196){
									app.scr_hensu[6] = 3;
								}
								else{
									app.worpMap = app.makParDat[0];
									app.scr_hensu[6] = 6;
								}
							}
							else if(app.makParCnt > 3){
								app.worpPosX = app.makParDat[0];
								app.worpPosY = app.makParDat[1];
								app.worpMuki = (sbyte)app.makParDat[2];
								app.worpMap = app.makParDat[3];
								app.scr_hensu[6] = 6;
							}
							else if(app.makParCnt == 3){
								chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
								if(app.scr_tobi_flg != 0){
									app.scr_tobi_flg = 2;
								}
							}
							else if(app.makParCnt == 0){
								app.worpMap = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
								app.scr_hensu[6] = 6;
							}
							
							app.scr_idx += 2;
						}
					}
					break;
				// Character movement: while chr_mov_ctrl reports it unfinished, scr_idx goes back
				// onto the opcode and the loop stops, so the next call runs it again.
				case 34:
					{
						int mov_idx = get_scr_code(app, app.scr_idx, 2);
						if(chr_mov_ctrl(app, mov_idx)){
							app.scr_idx += 2;
						}
						else{
							app.scr_idx--;
							loop = 1;
						}
					}
					break;
				// Item test: the result goes into flag 1 unless id is 65535; the count operand is
				// stored either way.
				case 36:
					{
						int id;
						int item_flg;
						
						id = get_scr_code(app, app.scr_idx, 1);
						item_flg = get_scr_code(app, app.scr_idx + 2, 1);
						app.item_chk_cnt = get_scr_code(app, app.scr_idx + 4, 1);
						if(id != 65535) {
							app.scr_flg[1] = (sbyte)item_chk(app, id, item_flg);
						}
						
						app.scr_idx += 6;
					}
					break;
				// With 6666 as the operand, the 2-wide operand is the slot and the value is 20000
				// + high byte × 1000 + low byte of scr_hensu[288]. 0x0203 gives 22003.
				case 38:
					{
						int work_idx;
						int adrs;
						
						work_idx = get_scr_code(app, app.scr_idx, 1);
						if(work_idx == 6666) {
							work_idx = get_scr_code(app, app.scr_idx, 2);
							adrs = 20000 + ((app.scr_hensu[288] >> 8) & 0xFF) * 1000 + ((app.scr_hensu[288]) & 0xFF);
							set_scr_work(app, work_idx, adrs);
							
							app.scr_idx += 2;
							break;
						}
						
						// Otherwise the id comes from makParDat, or from scr_hensu[10] with 200
						// read as 0. With 3 or more parameters it is 30000 + p0 × 10000 + p1 × 100
						// + p2 % 100, so (1, 2, 305) gives 40205. With fewer it is p1 (or
						// scr_hensu[10]) % 1000 + p0 × 1000.
						int id;
						
						id = get_scr_code(app, app.scr_idx, 2);
						a = app.scr_hensu[10];
						if(a == 200) {
							a = 0;
						}
						
						sbyte chr_ck = 1;
						
						// A fourth parameter gates the id on the flag named by p2. When it is 0
						// that flag must be 0, otherwise 1, 2 or 4; failing gives 8888.
						if(app.makParCnt >= 4){
							if(app.makParDat[3] == 0){
								if(app.scr_flg[app.makParDat[2]] != 0) {
									chr_ck = 0;
								}
							}
							else{
								if(app.scr_flg[app.makParDat[2]] != 1 && app.scr_flg[app.makParDat[2]] != 2 && app.scr_flg[app.makParDat[2]] != 4) {
									chr_ck = 0;
								}
							}
						}
						
						if(chr_ck != 0){
							if(app.makParCnt >= 3){
								a = app.makParDat[2] % 100;
								a += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
							}
							else{
								if(app.makParCnt >= 2){
									a = app.makParDat[1];
								}
								a %= 1000;
								if(app.makParCnt >= 1) {
									a += app.makParDat[0] * 1000;
								}
							}
						}
						else {
							a = 8888;
						}
						
						// Ids above 65535 do not fit a work slot and go to scr_work32 for the next
						// message opcode; (4, 0, 0) gives 70000.
						app.scr_work32 = 0;
						if(a > 65535) {
							app.scr_work32 = a;
						}
						else {
							set_scr_work(app, id, a);
						}
						
						app.scr_idx += 2;
					}
					break;
				// Treasure: reads the triple at chkChrHit × 3 in makParDat. Flag 3 equal to 99
				// makes it silent: no sound, no opened mark and no work slot write.
				case 39:
					{
						int id;
						
						id = get_scr_code(app, app.scr_idx, 2);
						if(app.chkChrHit >= 0){
							int x;
							int y;
							int z;
							int first_idx;
							int tbox_idx;
							int item_max;
							int item_idx;
							int silent;
							
							silent = 0;
							item_idx = -1;
							x = app.makParDat[app.chkChrHit * 3] & 0xFF;
							y = app.makParDat[app.chkChrHit * 3 + 1] & 0xFF;
							z = app.makParDat[app.chkChrHit * 3 + 2] & 0xFF;
							
							if(app.scr_flg[3] == 99) {
								silent = 1;
							}
							
							// Gold: the third value times the second is added to the 32-bit value
							// at scr_hensu 308 only if the total stays at most 99999999. Flag 2 is
							// 1 on success and 2 otherwise.
							if(x == 5){
								z *= y;
								
								a = sint_get(app, app.scr_hensu, 308);
								a += z;
								if(a <= 99999999){
									sint_set(app, app.scr_hensu, 308, a);
									app.scr_flg[2] = 1;
								}
								else{
									app.scr_flg[2] = 2;
								}
								
								app.item_col_idx2 = -1;
								app.item_col_idx = 10;
								
								if (japan) {
									app.code_put_work_str[0] = string.Format("{0} GOLD", z);
								}
								else {
									app.code_put_work_str[0] = string.Format("{0} gold", z);
								}
								app.code_put_work[0] = 1;
							}
							else if(x == 1){
								for(l = 0; l < app.tbox_wep_param.Length; l++) {
									app.tbox_wep_param[l] = 0;
								}

								a = 0;
								if(app.makParCnt > 3){
									for(l = 3; l < app.makParCnt; l++) {
										app.tbox_wep_param[1 + (l - 3)] = (short)(app.makParDat[app.chkChrHit * 3 + l] & 0xFF);
									}
									app.tbox_wep_param[0] = 1;
									
									if(app.makParCnt > 4) {
										a = (app.makParCnt - 4) / 2;
									}
								}
								
								item_idx = item_base_tbl[x] + y;
								app.item_col_idx2 = item_icon_ptn_get(app, item_idx);
								app.item_col_idx = getColIdxItemTbxPicChangeTbl(item_idx);
								if(app.item_col_idx == -1){
									app.item_col_idx = col_idx_tbl[a];
								}
								item_chk(app, item_idx, 2);
								app.code_put_work_str[0] = get_wep_name_code(app, item_idx, app.tbox_wep_param[1], a, 1);
								app.code_put_work[0] = z;
							}
							else{
								item_idx = item_base_tbl[x] + y;
								app.item_col_idx2 = item_icon_ptn_get(app, item_idx);
								app.item_col_idx = getColIdxItemTbxPicChangeTbl(item_idx);
								if(app.item_col_idx == -1){
									app.item_col_idx = 10 + x;
								}
								app.item_chk_cnt = z;
								item_chk(app, item_idx, 3);

								if (japan) {
									app.code_put_work_str[0] = item_nam_tbl[item_idx];
								}
								else {
									app.code_put_work_str[0] = e_item_nam_tbl[item_idx];
								}
								app.code_put_work[0] = z;
							}
							
							app.scr_hensu[318] = (short)app.code_put_work[0];
							app.scr_flg[3] = (sbyte)x;
							// The box is marked opened only when its index from the map's first
							// item is under 18 and within the map's item count; the bit set is
							// tbox_idx + 1.
							if(silent == 0){
								snd_req_sub(app, 100, 3);
								int sobj_id = app.eve_chr_num;
								first_idx = get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
								tbox_idx = sobj_id - app.tboxIdx + first_idx;
								item_max = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
								if(tbox_idx < 18 && item_max > 0 && (sobj_id - app.tboxIdx) < item_max){
									sint_bit_set(app, app.scr_hensu, tbx_open_hen_idx_get(app, app.scr_hensu[299]), 2, tbox_idx + 1, 1);
									Update_Counter(app, 1105, 1);
									tbx_open_set(app, sobj_id);
									mini_map_point_set(app, app.gchr_x[sobj_id], app.gchr_y[sobj_id], app.gchr_atr_size_x[sobj_id], app.gchr_atr_size_y[sobj_id], -1);
								}
							}
							// scr_tbox_msg_flg is set even when silent; for gold item_idx stays
							// −1.
							app.scr_tbox_msg_flg = 1;
							if(silent == 0) {
								a = item_idx;
								set_scr_work(app, id, a);
							}
						}
						app.scr_idx += 2;
					}
					break;
				// Table read: the 1-wide value at adrs indexes 2-wide entries from ofs, and the
				// entry goes into work slot id.
				case 40:
					{
						int id, ofs, adrs;
						
						id = get_scr_code(app, app.scr_idx, 2);
						ofs = get_scr_code(app, app.scr_idx + 2, 2);
						adrs = get_scr_code(app, app.scr_idx + 4, 2);
						
						a = get_scr_code(app, adrs, 1);
						ofs += a * 2;
						a = get_scr_code(app, ofs, 2);
						set_scr_work(app, id, a);
						app.scr_idx += 6;
					}
					break;
				// Copies parameter wid into a work slot only when that many parameters exist.
				case 41:
					{
						int wid, id, work;
						
						wid = get_scr_code(app, app.scr_idx, 1);
						if(app.makParCnt > wid) {
							id = get_scr_code(app, app.scr_idx + 2, 2);
							work = app.makParDat[wid];
							set_scr_work(app, id, work);
						}
						
						app.scr_idx += 4;
					}
					break;
				// Effect: the first pass starts it and stays on the opcode. Later passes drive
				// disp_efe_ctrl and skip the 10 operand positions once it reports done.
				case 42:
					{
						int id, wid, hh, mm, no;
						
						id = get_scr_code(app, app.scr_idx, 1);
						if(app.efe_draw_flg == 0) {
							wid = get_scr_code(app, app.scr_idx + 2, 1);
							hh = get_scr_code(app, app.scr_idx + 4, 1);
							mm = get_scr_code(app, app.scr_idx + 6, 1);
							no = get_scr_code(app, app.scr_idx + 8, 1);
							efe_set(app, id, wid, hh, mm, no);
							app.scr_idx--;
							loop = 1;
						}
						else {
							if(disp_efe_ctrl(app)) {
								app.scr_idx += 10;
								app.efe_draw_flg = 0;
							}
							else {
								app.scr_idx--;
								loop = 1;
							}
						}
					}
					break;
				// Sound effect; 5555 takes the id from makParDat[0], and ids 28 and up are
				// ignored.
				case 45:
					{
						int id;
						
						id = get_scr_code(app, app.scr_idx, 1);
						if(id == 5555) {
							id = app.makParDat[0] & 0xFF;
						}
						if(id < 28) {
							snd_req_sub(app, id, 1);
						}
						
						app.scr_idx += 2;
					}
					break;
				// Music: 9999 stops playback, 9998 requests the map's track, and other ids are
				// requested directly.
				case 43:
					{
						int id;
						
						id = get_scr_code(app, app.scr_idx, 1);
						if(id == 9999) {
							snd_stop(app, 0);
						}
						else if(id == 9998) {
							map_bgm_req_set(app);
						}
						else {
							bgm_req(app, id);
						}
						
						app.scr_idx += 2;
					}
					break;
				case 44:
					app.scr_idx += 2;
					break;
				// Builds a table: kind 0 the event field map for id, kind 1 the item count table;
				// negative ids skip it.
				case 46:
					{
						int tbl_kind;
						int id;
						
						tbl_kind = get_scr_code(app, app.scr_idx, 1);
						id = get_scr_code(app, app.scr_idx + 2, 2);
						if(id >= 0){
							switch(tbl_kind){
							case 0:
								make_eve_field_map_tbl(app, id);
								break;
							case 1:
								makeItemNumTbxTbl(app);
								break;
							}
						}
						
						app.scr_idx += 4;
					}
					break;
				}
			}while(app.scr_msg_idx == -1 && loop == 0);
			// scr_flg[21] is cleared each time the opcode loop ends.
			app.scr_flg[21] = 0;
		}
		return i;
	}
}
