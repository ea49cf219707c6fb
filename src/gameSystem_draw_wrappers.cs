/*
 * Thin helpers for drawing, effects, sound, random numbers and record files, mostly forwarding to
 * lower-level routines after adjusting their arguments. Most 2D draw wrappers share one coordinate
 * step: when draw_pos_bai_flg is nonzero the logical position (and for fills the size) is doubled,
 * and then shared_data.sys_2d_ofs_x/y is added, so the offset itself is never doubled. Fills read
 * shared_data.alpha_mode to pick additive or normal blending, so callers that set it must clear it
 * after the call. Effect chains go from anime_link_tbl through ani_link_req2 to efe_req, and
 * particles go to the ParticleScript2 component on the "Particle2" object. Random streams keep
 * four words of xorshift state per index in app.srnd_x/y/z/w, which set_seed fills and srnd/srnd_i
 * advance.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {
	int draw_pos_bai_flg;		// 1:描画座標を２倍
	/// <summary>
	/// The req_efe_* values are overwritten by efe_particle_set_sub on each particle request: speed
	/// back to 1, delay to the wait argument, size to the size argument.
	/// </summary>
	float req_efe_speed = 1f;
	float req_efe_delay;
	float req_efe_size = 1f;
	/// <summary>
	/// Target object and position of the battle slot named by a particle request; only updated when
	/// that request's mode is above zero, so otherwise they keep the previous request's values.
	/// </summary>
	GameObject now_tag_obj;
	Vector3 now_tag_pos;


	/// <summary>
	/// Last size given to setFont; the base for its "reuse" (999) and relative (negative) size
	/// requests.
	/// </summary>
	private int old_font_size;

	// sin 0～90度 (16.16固定小数、sin90_tbl[90] == _KEY_DIR_2)
	private int[] sin90_tbl = sin90_tbl_make();
	// anime_link_tbl と同じ連鎖。先頭2つ (0) の後に (エフェクト番号, ウェイト) の組、-1 で終わり
	private int[][] anime_link_tbl2_work;
	/// <summary>
	/// Built once on first read: each row is the matching anime_link_tbl row shifted right by two,
	/// with the two new leading slots left at 0, so pair i sits at indexes i*2+2 and i*2+3.
	/// </summary>
	private int[][] anime_link_tbl2 {
		get {
			if (anime_link_tbl2_work == null) {
				anime_link_tbl2_work = new int[anime_link_tbl.Length][];
				for (int i = 0; i < anime_link_tbl.Length; i++) {
					anime_link_tbl2_work[i] = new int[anime_link_tbl[i].Length + 2];
					Array.Copy(anime_link_tbl[i], 0, anime_link_tbl2_work[i], 2, anime_link_tbl[i].Length);
				}
			}
			return anime_link_tbl2_work;
		}
	}

	// ソフトキーラベル 42 個 (0:なし 3:戻る)。_setSoftLabel が文字列から番号を引くので全て別の文字列
	public static string[] sftKeyTbl = sftKeyTbl_make();

	/// <summary>
	/// Entry i is round(sin(i degrees) * 65536), e.g. i = 30 gives 32768 (0.5) and i = 90 gives
	/// 65536 (1.0); sin_get folds every other angle into this 0..90 range.
	/// </summary>
	static int[] sin90_tbl_make() {
		int[] tbl = new int[91];
		for (int i = 0; i <= 90; i++) {
			tbl[i] = (int)Math.Round(Math.Sin(i * Math.PI / 180.0) * 65536.0);
		}
		return tbl;
	}

	/// <summary>
	/// Index 0 is the empty label, 3 is "戻る", and every other index holds its own decimal text,
	/// e.g. index 5 is "5", so a label string maps back to exactly one index.
	/// </summary>
	static string[] sftKeyTbl_make() {
		string[] tbl = new string[42];
		for (int i = 0; i < 42; i++) {
			tbl[i] = i.ToString();
		}
		tbl[0] = "";
		tbl[3] = "戻る";
		return tbl;
	}

	/// <summary>
	/// Requests every effect in one chain and returns the last efe_req result, or -1 when no effect
	/// was requested. mode is a 1-based battle slot (mode - 1 indexes slot tables); wait is added
	/// to each entry's own wait.
	/// </summary>
	private int ani_link_req2(int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2) {
		int i;
		int req_no = -1;
		int no;
		int[] pos = new int[3];
		int dir = mode;

		// Chain ids start at 5100, so id 5100 selects row 0.
		ani_no -= 5100;

		int dest_start_bak = shared_data.efe_req_idx_start;

		// An effect slot of -1 ends the chain; each pass handles one (effect, wait) pair.
		for (i = 0; anime_link_tbl2[ani_no][i * 2 + 2] != -1; i++) {
			no = anime_link_tbl2[ani_no][i * 2 + 2];
			// A negative effect number marks a one-shot entry; its absolute value is the effect
			// that gets requested.
			if (no < 0) {
				no *= -1;
			}

			// Entries that one_draw_efe_chk rejects are skipped, but the bookkeeping after this
			// block still runs for them.
			if (one_draw_efe_chk(no, anime_link_tbl2[ani_no][i * 2 + 1]) == 0) {
				if (anime_link_tbl2[ani_no][i * 2 + 2] < 0) {
					one_draw_efe_no_set(no, anime_link_tbl2[ani_no][i * 2 + 1]);
					gameLibWork.btl_req_wait_time[mode - 1] = 0;
				}

				mode = dir;
				pos[0] = x;
				pos[1] = y;
				pos[2] = z;
				pos_mov_efe_chk(no, mode, pos);

				// Numbers of 8192 and up carry a flag in that range; the effect is the number
				// minus 8192, e.g. 8200 requests effect 8, and no request is made when the slot
				// equals btl_act_que_tbl[0].
				if (anime_link_tbl2[ani_no][i * 2 + 2] >= 8192) {
					no = (anime_link_tbl2[ani_no][i * 2 + 2] - 8192);

					if (mode - 1 != gameLibWork.btl_act_que_tbl[0]) {
						// With flag argument 1 the wait is passed negated, and wait is rescaled by
						// 100/60 first: table wait 20 and wait 60 give -(20 + 100) = -120.
						req_no = efe_req(0, no, pos[0], pos[1], pos[2], mode, (anime_link_tbl2[ani_no][1 + i * 2 + 2] + wait * 100 / 60) * -1, 1, size, tag, tag2);
					}
				}
				else {
					// A negative table wait switches to the unscaled form with flag 0: table wait
					// -20 and wait 60 give 20 + 60 = 80.
					if (anime_link_tbl2[ani_no][1 + i * 2 + 2] < 0) {
						req_no = efe_req(0, no, pos[0], pos[1], pos[2], mode, anime_link_tbl2[ani_no][1 + i * 2 + 2] * -1 + wait, 0, size, tag, tag2);
					}
					else {
						req_no = efe_req(0, no, pos[0], pos[1], pos[2], mode, (anime_link_tbl2[ani_no][1 + i * 2 + 2] + wait * 100 / 60) * -1, 1, size, tag, tag2);
					}
				}
			}

			// Every entry starts from the same efe_req_idx_start and bumps effect_data_num, even
			// skipped ones; the start index is cleared to 0 once the chain is done.
			shared_data.efe_req_idx_start = (short)dest_start_bak;
			shared_data.effect_data_num++;
		}
		shared_data.efe_req_idx_start = 0;
		return req_no;
	}

	private void efe_particle_set(int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name) {
		efe_particle_set_sub(no, x, y, z, rot_y, x_vec, size, wait, tag, tag2, par_name, 0, true);
	}

	/// <summary>
	/// mode 0 places the particle without a target; mode &gt; 0 names a 1-based battle slot whose
	/// position and object become now_tag_pos and now_tag_obj. mo_flg and mode are passed on to
	/// make_particle2 unchanged.
	/// </summary>
	private void efe_particle_set_sub(int no, float x, float y, float z, float rot_y, float x_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name, int mode, bool mo_flg) {
		Vector3 tag2_bak = tag2;
		req_efe_speed = 1.0F;
		req_efe_delay = wait;
		req_efe_size  = 1.0F * size;

		if (mode > 0) {
			Glb.Wk.game_system.efe_pos_set(gameLibWork, mode - 1, 0);
			// efe_pos is kept in hundredths, so 250 becomes 2.5 units.
			now_tag_pos = new Vector3(gameLibWork.efe_pos[0] / 100f, gameLibWork.efe_pos[1] / 100f, gameLibWork.efe_pos[2] / 100f);

			// Slots below btl_ply_max are party members, found through their battle area in
			// scr_hensu; the rest are enemies, whose objects start at cobj_data_obj[9], e.g. with
			// btl_ply_max 4 slot 5 uses object 10.
			if (mode - 1 < gameLibWork.btl_ply_max) {
				now_tag_obj = GSYS.cobj_data_obj[gameLibWork.scr_hensu[1050 + gameLibWork.btl_chr_area[mode - 1]]];
			}
			else {
				now_tag_obj = GSYS.cobj_data_obj[9 + ((mode - 1) - gameLibWork.btl_ply_max)];
				// For enemies whose monster_dat_tbl entry [1] is 2, the third target vector passed
				// on becomes the spawn point instead of the caller's tag2.
				if (gameLibWork.monster_dat_tbl[(mode - 1) - gameLibWork.btl_ply_max][1] == 2) {
					tag2_bak.Set(x ,y , z);
				}
			}
		}

		// The component is looked up by object name on every call, so a "Particle2" object must
		// exist in the scene.
		ParticleScript2 particleScript = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");

		tag.x = tag.x;
		tag.y = tag.y;
		tag.z = tag.z;

		tag2.x = tag2.x;
		tag2.y = tag2.y;
		tag2.z = tag2.z;

		// The effect number is zero-padded to three digits, e.g. 7 loads "efe/ef007"; the last
		// value is sys_save[KEY_DIR_12] divided by 100.
		particleScript.make_particle2("efe/ef" + string.Format("{0:D3}", no), x, y, z, 1.0f * size,
						   				1.0f * size, 1.0f * size, rot_y, x_vec, tag, tag2, tag2_bak, 
										(float)((float)gameLibWork.sys_save[(int)(gameSystem.KEY_DIR_12)] / 100f), par_name, mode, mo_flg);
	}

	private void _setColor(int col) {
		setColor(col);
	}

	/// <summary>
	/// Draws the whole image held in slot idx; a slot of -1 means nothing is loaded and nothing is
	/// drawn. Mirroring follows shared_data.sprite_hanten_flg.
	/// </summary>
	private void java__drawImageNum(int idx, int x, int y) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		if (shared_data.all_img[idx] != -1) {
            Color col_L = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			drawImage(shared_data.all_img[idx], x, y, 0, 0, tex_getWidth(shared_data.all_img[idx]), tex_getHeight(shared_data.all_img[idx]), 1.0f, 1.0f, 0, 0, 0, col_L, col_L, col_L, col_L, 0, shared_data.sprite_hanten_flg); 
        }
	}

    void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah) {
    }

	void fillRect(int x1, int y1, int sx, int dankai_sz) {
		__fillRect(x1, y1, sx, dankai_sz);
	}

	/// <summary>
	/// Uses cos(a) = sin(90 - a): 120 becomes -30, wraps to 330, and sin_get returns -32768, i.e.
	/// -0.5 in 16.16.
	/// </summary>
	private int cos_get(int ang) {
		ang = 90 - ang;
		if (ang < 0) {
			ang += 360;
		}

		return sin_get(ang);
	}

	/// <summary>
	/// Returns sin in 16.16 fixed point. Only one 360 wrap is applied, so input must lie in
	/// -360..719 to reach a valid table index.
	/// </summary>
	private int sin_get(int ang) {
		int mugen = 1;

		if (ang < 0) {
			ang += 360;
		}
		else if (ang >= 360) {
			ang -= 360;
		}

		// Angles past 180 reuse the 0..180 half with the sign flipped, e.g. 210 becomes 30 and
		// gives -32768.
		if (ang > 180) {
			ang -= 180;
			mugen = -1;
		}

		if (ang <= 90) {
			mugen *= sin90_tbl[ang];
		}
		else if (ang <= 180) {
			// Angles in 90..180 mirror onto the table, since sin(a) = sin(180 - a), e.g. 150 reads
			// entry 30.
			mugen *= sin90_tbl[180 - ang];
		}

		return mugen;
	}

	private void _fillRect(int x, int y, int sx, int sy) {
		// A fill of exactly 0,0,960x640 is taken as full screen and stretched to cover the screen
		// offset margin, e.g. screen_ofx 40 starts it at x = -40 with width screen_width.
		if ((x == 0) && (y == 0) && (sx == 960) && (sy == 640)) {
			if (screen_ofx != 0) {
				x = -screen_ofx;
				sx = screen_width;
			}
			if (screen_ofy != 0) {
				y = -screen_ofy;
				sy = screen_height;
			}
		}
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
        __fillRect(x, y, sx, sy);
	}

    void _drawLine(int sx, int sy, int ex, int ey) {
        drawLine(sx, sy, ex, ey);
    }

	/// <summary>
	/// Returns the number of bytes copied into data at sta_idx, or -1 when fread_buff reports an
	/// empty or missing file.
	/// </summary>
	private int file_read(string fname, sbyte[] data, int sta_idx, int data_size) {
		int file_size;
        byte[] bytes = sysFile.fread_buff(fname, out file_size, japan);

		if (file_size == 0) {
			return -1;
		}

		// Copies at most the file's size, so asking for more than the file holds returns the file
		// size.
		if (data_size > file_size) {
			data_size = file_size;
		}

		System.Buffer.BlockCopy(bytes, 0, data, sta_idx, data_size);

		bytes = null;

		return data_size;
	}

	/// <summary>
	/// Always returns 0; the result carries no width.
	/// </summary>
	private int _drawStringWidthCenter(string str, int x, int y) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		_drawStringCenter(str, x, y);
		return 0;
	}

	private void _drawStringWidth(string str, int x, int y) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		drawString(str, x, y);
	}

    /// <summary>
    /// draw_pos_bai_flg doubles only the destination and draw_cut_bai_flg doubles the source
    /// rectangle. With mode 0 the position is used as given, without the 2D offset or
    /// offwidth/offheight.
    /// </summary>
    void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}

		if (draw_cut_bai_flg != 0) {
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}

		if (mode != 0) {
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
        if (tex_idx != -1) {
            Color col_L = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			drawImage(tex_idx, x, y, wx, wy, szx, szy, 1.0f, 1.0f, 0, 0, 0, col_L, col_L, col_L, col_L, 0, 0); 
        }
    }

	/// <summary>
	/// Same placement as drawAtPointMapBuff_Write, but scaled so the source rectangle fills dsx by
	/// dsy.
	/// </summary>
	private void drawAtPointMapBuff_WriteScale(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int dsx, int dsy, int mode) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}

		if (draw_cut_bai_flg != 0) {
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}

		if (mode != 0) {
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
        if (tex_idx != -1) {
            Color col_L = new Color(1.0f, 1.0f, 1.0f, 1.0f);

			float ofs_x = 1;
			float ofs_y = 1;

			// Scale is the destination size over the source size after any cut doubling, e.g. szx
			// 32 and dsx 64 give 2.0; dsx and dsy are never doubled.
			if ((szx != dsx) ||
				(szy != dsy)) {
				ofs_x = (float)dsx / (float)szx;
				ofs_y = (float)dsy / (float)szy;
			}

			drawImage(tex_idx, x, y, wx, wy, szx, szy, ofs_x, ofs_y, 0.0F, 0, 0, col_L, col_L, col_L, col_L, 0, 0); 
        }
    }

	/// <summary>
	/// color is 0xRRGGBB. flg 1 fills at alpha 0x80 with normal blending, flg 2 at alpha 0xFF with
	/// additive blending; any other flg draws nothing.
	/// </summary>
	private void fillRectPolyAng(int x, int y, int z, int wh, int ht, int color, int flg, int ang) {
		if (flg == 1) {
			// 0x80 << 24 gives a negative int, but fillRectRGB masks (col >> 24) with 255, so it
			// still reads alpha 128.
			fillRectRGB(x, y, wh, ht, (((color & 0xFF) << 0 | (((color >> 8) & 0xFF) << 8) | (((color >> 16) & 0xFF) << 16) | 0x80 << 24)), 0, 1);
		}
		else if (flg == 2) {
			// alpha_mode is read inside fillRectRGB, so it must be set before the call and reset
			// right after, or later fills would stay additive.
			shared_data.alpha_mode = 1;
			fillRectRGB(x, y, wh, ht, (((color & 0xFF) << 0 | (((color >> 8) & 0xFF) << 8) | (((color >> 16) & 0xFF) << 16) | 0xFF << 24)), 0, 1);
			shared_data.alpha_mode = 0;
		}
	}

    /// <summary>
    /// Only col[0] is used; blend_mode picks alpha and blending as in fillRectPolyAng.
    /// </summary>
    void drawPoly_col(int x, int y, int szx, int szy, int deg, int[] col, int col_cnt, int blend_mode) {
		if (blend_mode == 1) {
			fillRectRGB(x, y, szx, szy, (((col[0] & 0xFF) << 0 | (((col[0] >> 8) & 0xFF) << 8) | (((col[0] >> 16) & 0xFF) << 16) | 0x80 << 24)), 0, 1);
		}
		else if (blend_mode == 2) {
			shared_data.alpha_mode = 1;
			fillRectRGB(x, y, szx, szy, (((col[0] & 0xFF) << 0 | (((col[0] >> 8) & 0xFF) << 8) | (((col[0] >> 16) & 0xFF) << 16) | 0xFF << 24)), 0, 1);
			shared_data.alpha_mode = 0;
		}
    }

	/// <summary>
	/// point holds x,y pairs for three corners in point[0..5]. Doubling changes the caller's array
	/// in place, and no 2D offset is added here.
	/// </summary>
	private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode) {
		int i;
		int alp = 100;
		int mode = (int)Glb.Def.SPR_BLEND_NORMAL;

        if (draw_pos_bai_flg != 0) {
			for (i = 0 ; i < point_cnt; i++) {
				point[i] *= 2;
			}
		}

		// blend_mode 1 uses alpha KEY_DIR_ANA_ALL out of 100; blend_mode 2 keeps full alpha but
		// draws additively.
		if (blend_mode == 1) {
			alp = KEY_DIR_ANA_ALL;
		}
		else if (blend_mode == 2) {
			mode = (int)Glb.Def.SPR_BLEND_ADD;
		}

		// col[0] is 0xRRGGBB, e.g. 0xFF8000 gives (1, 0.502, 0); all three corners get the same
		// color.
		Color col_L = new Color(((col[0] >> 16) & 0xff) / 255f, ((col[0] >> 8) & 0xff) / 255f, ((col[0]  >> 0) & 0xff) / 255f, (float)alp / (float)100);
		Color col_R = new Color(((col[0] >> 16) & 0xff) / 255f, ((col[0] >> 8) & 0xff) / 255f, ((col[0]  >> 0) & 0xff) / 255f, (float)alp / (float)100);
		Color col_V = new Color(((col[0] >> 16) & 0xff) / 255f, ((col[0] >> 8) & 0xff) / 255f, ((col[0]  >> 0) & 0xff) / 255f, (float)alp / (float)100);
		fillTriangle(point[0], point[1], point[2], point[3], point[4], point[5], mode, col_L, col_R, col_V); 
	}

	/// <summary>
	/// Packs to 0xRRGGBB, e.g. (255, 128, 0) gives 0xFF8000; the alpha argument is dropped.
	/// </summary>
	private void setColor(int r, int g, int b, int a) {
		setColor(((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF)); 
	}

	/// <summary>
	/// Milliseconds since the application started, not wall-clock time.
	/// </summary>
	public long currentTimeMillis() {
		return (long)((Time.realtimeSinceStartup * 1000));
	}
		
	/// <summary>
	/// Returns the previous size so a caller can restore it later by passing that value back.
	/// </summary>
	private int setFont(int fno, int size) {
		// 999 keeps the current size; a negative size is relative, e.g. old size 24 and size -4
		// give 20.
		if (size == 999) {
			size = old_font_size;
		}
		else if (size < 0) {
			size = old_font_size + size;
		}

		int ret = old_font_size;
		old_font_size = size;

		set_font_type2(size);

		return ret;
	}

	/// <summary>
	/// mode 0 sets the left label, any other mode the right one; the matching sftKeyTbl index goes
	/// to c_menu_return, which is left unchanged when the text is not in the table.
	/// </summary>
	private void _setSoftLabel(GameLib app, int mode, string msg) {
		int i;
		if (mode == 0) {
			app.soft_label[0] = msg;
			for (i = 0; i < 42; i++) {
				if (msg == sftKeyTbl[i]) {
					app.c_menu_return[0] = (sbyte)i;
					break;
				}
			}
		}
		else {
			app.soft_label[1] = msg;
			for (i = 0; i < 42; i++) {
				if (msg == sftKeyTbl[i]) {
					app.c_menu_return[1] = (sbyte)i;
					break;
				}
			}
		}
	}

	/// <summary>
	/// The BGM channel is gated by sys_save[2], every other channel by sys_save[26]; nothing plays
	/// while sys_save[KEY_DIR_6] is nonzero.
	/// </summary>
	private void snd_req_sub(GameLib app, int no, int ch) {
		int offs = 2;//サウンド用
		if (ch != Slb.AudioTable.CH_BGM) {
			offs = 26;//効果音用
		}
		if ((app.sys_save[offs] != 0) && (app.sys_save[KEY_DIR_6] == 0)) {
			Slb.SndDrv.se_req(no, ch);
		}
	}

	/// <summary>
	/// col holds alpha in its top byte and 0xRRGGBB below it. The full-screen 960x640 case is
	/// stretched over the screen offset margin before doubling, as in _fillRect.
	/// </summary>
	public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode) {
		if ((sx == 0) && (sy == 0) && (szx == 960) && (szy == 640)) {
			if (screen_ofx != 0) {
				sx = -screen_ofx;
				szx = screen_width;
			}
			if (screen_ofy != 0) {
				sy = -screen_ofy;
				szy = screen_height;
			}
		}

        if (draw_pos_bai_flg != 0) {
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;

		if (shared_data.alpha_mode == 1) {
			fillRect_halfRGB(sx, sy, szx, szy, col & 0x00ffffff, ((col >> 24) & 255), Glb.Def.SPR_BLEND_ADD);
		}
		else {
			fillRect_halfRGB(sx, sy, szx, szy, col & 0x00ffffff, ((col >> 24) & 255), Glb.Def.SPR_BLEND_NORMAL);
		}
	}

	/// <summary>
	/// Unlike fillRectRGB, there is no full-screen stretch here; the colors, alphas and vec go to
	/// fill_gradation unchanged.
	/// </summary>
	private void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec) {
        if (draw_pos_bai_flg != 0) {
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += shared_data.sys_2d_ofs_x;
		sy += shared_data.sys_2d_ofs_y;

 		if (shared_data.alpha_mode == 1) {
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_ADD, vec);
		}
		else {
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Glb.Def.SPR_BLEND_NORMAL, vec);
		}
	}

	private void java_string_field_get(string field_name, int static_flg, string data) {
	}

	private void snd_stop(GameLib app, int ch) {
		Slb.SndDrv.se_stop(ch); 
	}

	/// <summary>
	/// The number is recorded in bgm_no even when the gates stop playback; bgm_stop resets it to
	/// -1.
	/// </summary>
	private void bgm_req(GameLib app, int no) {
		if ((app.sys_save[2] != 0) && (app.sys_save[KEY_DIR_6] == 0)) {
			Slb.SndDrv.bgm_req(no);
		}
		shared_data.bgm_no = no;
	}

	private void jingle_play_chk() {
		if ((gameLibWork.sys_save[KEY_DIR_12] != 0) && (gameLibWork.sys_save[KEY_DIR_6] == 0)) {
			Slb.SndDrv.jingle_play_chk();	
		}	
	}

	private void voi_stop(GameLib app)
	{
	}

	private void voice_req_trans(string name, int no) {
	}

	private int boss_voi_tbl_idx_get(int boss_idx) {
		return -1;
	}

	private void voice_req(int no) {
	}

	private void btl_voi_all_release() {
	}

	private void btl_voi_data_set(GameLib app, int btl_no) {
	}

    void _drawString(string str, int x, int y) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
        drawString(str, x, y);
    }

	private void drawStringCenter(string str, int x, int y) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
        _drawStringCenter(str, x, y);
    }

    void _drawStringRight(string str, int x, int y) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
        drawStringRight(str, x, y);
    }

    void drawStringRight_sub(GameLib app, string str, int x, int y, int type) {
        // Bit 3 of type (value 8) draws a shadow one pixel right and down in shadow_col first,
        // then restores now_col and draws the text over it. Both passes move down by fonty, and
        // the plain path does not.
        if ((type & 1 << 3) != 0) {
            _setColor(app.shadow_col);
            _drawStringRight(str, x + 1, y + 1 + app.fonty);
            __setColor(app, shared_data.now_col);
            _drawStringRight(str, x, y + app.fonty);
        } else {
            _drawStringRight(str, x, y);
        }
    }

	private void str_canvas_flush() {
	}

	/// <summary>
	/// xorshift128 on stream 0, with 32-bit unsigned words held in longs.
	/// </summary>
	private int srnd(GameLib app) {
		long t;

		// Masks keep each step inside 32 bits: the left shift is cut to 32 bits, and the masks
		// after >> 19 and >> 8 clear the copied sign bits so the shifts act as unsigned.
		t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xFFFFFFFF);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = (app.srnd_w[0] ^ ((app.srnd_w[0] >> 19) & 0x00001fff) ^ (t ^ ((t >> 8) & 0x00ffffff)));

		// Dropping bit 31 keeps the result non-negative, in 0..2147483647.
		return (int)(app.srnd_w[0] & 0x7fffffff);
	}

	/// <summary>
	/// Advances stream 0 like srnd and returns the new word modulo max; max must be positive, since
	/// 0 throws DivideByZeroException.
	/// </summary>
	private int srnd_i(GameLib app, long max) {
		long t;

		t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xFFFFFFFF);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = (app.srnd_w[0] ^ ((app.srnd_w[0] >> 19) & 0x00001fff) ^ (t ^ ((t >> 8) & 0x00ffffff)));

		return (int)(app.srnd_w[0] % max);
	}

    /// <summary>
    /// Copies stream 0 into ret[0..3] in x, y, z, w order, the order set_seed's long overload
    /// takes.
    /// </summary>
    void get_seed(GameLib app, long[] ret) {
        ret[0] = app.srnd_x[0];
        ret[1] = app.srnd_y[0];
        ret[2] = app.srnd_z[0];
        ret[3] = app.srnd_w[0];
    }

    /// <summary>
    /// Builds all four words from one seed; an idx past the stream count is ignored.
    /// </summary>
    void set_seed(GameLib app, int idx, int seed) {
		if (idx >= app.srnd_x.Length) {
			return;
		}
		// Each word comes from the previous one: xor with itself shifted right 30, multiply by
		// 1812433253, keep 32 bits, then add 1, 2 or 3 for y, z and w.
		app.srnd_x[idx] = 1812433253L * (seed ^ (seed >> 30)) & 0xFFFFFFFF;
		app.srnd_y[idx] = (1812433253 * (app.srnd_x[idx] ^ (app.srnd_x[idx] >> 30)) & 0xFFFFFFFF) + 1;
		app.srnd_z[idx] = (1812433253 * (app.srnd_y[idx] ^ (app.srnd_y[idx] >> 30)) & 0xFFFFFFFF) + 2;
		app.srnd_w[idx] = (1812433253 * (app.srnd_z[idx] ^ (app.srnd_z[idx] >> 30)) & 0xFFFFFFFF) + 3;
	}
	
	/// <summary>
	/// Restores an exact state, e.g. one saved by get_seed, so the same sequence can be replayed.
	/// </summary>
	private void set_seed(GameLib app, int idx, long seed_x, long seed_y, long seed_z, long seed_w) {
		if (idx >= app.srnd_x.Length) {
			return;
		}
		app.srnd_x[idx] = seed_x;
		app.srnd_y[idx] = seed_y;
		app.srnd_z[idx] = seed_z;
		app.srnd_w[idx] = seed_w;
	}

	/// <summary>
	/// An idx past the stream count returns 0 without advancing anything.
	/// </summary>
	int srnd_i(GameLib app, int idx, long max) {
		long t;
		if (idx >= app.srnd_x.Length) {
			return 0;
		}

		t = app.srnd_x[idx] ^ ((app.srnd_x[idx] << 11) & 0xFFFFFFFF);
		app.srnd_x[idx] = app.srnd_y[idx];
		app.srnd_y[idx] = app.srnd_z[idx];
		app.srnd_z[idx] = app.srnd_w[idx];
		app.srnd_w[idx] = (app.srnd_w[idx] ^ ((app.srnd_w[idx] >> 19) & 0x00001fff) ^ (t ^ ((t >> 8) & 0x00ffffff))); 
		// After each draw on stream 1 its four words are written into sys_save at offsets 110,
		// 114, 118 and 122, four bytes apart.
		if (idx == 1) {
			bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xffffffff), 4);
			bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xffffffff), 4);
			bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xffffffff), 4);
			bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xffffffff), 4);
		}
		return (int)(app.srnd_w[idx] % max);
	}

    public void bgm_stop(GameLib app) {
        Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
        shared_data.bgm_no = -1;
    }

	private int get_str_width(string str) {
		return str_getWidth(str);
	}

	private int get_sqrt(GameLib app, long r) {
		return get_sqrt(r);
	}

	private void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size) {
		int i = dofs;

		for (int j = sofs; j < (sofs + size); j++) {
			dbuf[i++] = sbuf[j];
		}
	} 

	/// <summary>
	/// Writes size shorts as 2*size bytes, low byte first, e.g. 0x1234 becomes 0x34, 0x12.
	/// </summary>
	private void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size) {
		int i = bofs;

		for (int j = sofs; j < (sofs + size); j++) {
			bbuf[i++] = (sbyte)((sbuf[j] >> 0) & 0xFF);
			bbuf[i++] = (sbyte)((sbuf[j] >> 8) & 0xFF);
		}
	} 

	private void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size) {
		int i = bofs;

		for (int j = sofs; j < (sofs + size); j++) {
			// C# evaluates left to right, so the first i++ reads the low byte; & 0xFF drops sign
			// extension, e.g. bytes -1 and 1 give 0x01FF.
			sbuf[j] = (short)(((bbuf[i++] & 0xFF) << 0) + ((bbuf[i++] & 0xFF) << 8));
		}
	} 

    /// <summary>
    /// Writes len bytes of data to mem_path + name, trying up to five times; returns len, or -1
    /// when every try failed.
    /// </summary>
    public int setRecordName(GameLib app, string name, sbyte[] data, int len) {
		byte[] writeBuf = new byte[len];
		int i;
		int err;
        string fileName;
        FileStream fs = null;

        fileName = name;
		Buffer.BlockCopy(data, 0, writeBuf, 0, len);

		//保存するファイルにデータを書き込む
		for (i = 0; i < 5; i++) {
			err = 0;
			try {
	            // OpenOrCreate does not truncate, so bytes past len from an earlier, longer file
	            // stay in place.
	            fs = new FileStream(mem_path + fileName, System.IO.FileMode.OpenOrCreate, FileAccess.Write);
				fs.Write(writeBuf, 0, len);
			}
			catch (Exception ex) {
				err = 1;
			}
			finally {
				try {
		            if(fs != null) {
		                fs.Close();
		                fs.Dispose();
						fs = null;
		            }
		        }
		        catch (Exception ex) {
					err = 1;
				}
			}
			if (err == 0) {
				break;
			}
		}
		// i only reaches 5 when no try succeeded, since a success breaks out with i below 5.
		if (i >= 5) {
			return -1;
		}
        return len;
    }

    /// <summary>
    /// Reads the whole file, trying up to five times, and copies at most len bytes into data;
    /// returns the count copied, or -1 after five failures, which includes a missing file.
    /// </summary>
    public int getRecordName(GameLib app, string name, sbyte[] data, int len) {
		int i;
		int err;
		int total;
		int read_len;
		int size = 0;
		byte[] readBuf = null;
        string fileName;
        System.IO.FileStream fs = null;

		//保存されているファイルの情報を読み込む
        fileName = name;
		for (i = 0; i < 5; i++) {
			err = 0;
			try {
				fs = new FileStream(mem_path + fileName, FileMode.Open, FileAccess.Read);
				size = (int)fs.Length;
				if (readBuf != null) {
					readBuf = null;
				}
				readBuf = new byte[size];
				total = 0;
				// Read may return fewer bytes than asked, so this loops until the whole length has
				// been read.
				while (size > 0) {
					read_len = fs.Read(readBuf, total, size);
					total += read_len;
					size -= read_len;
				}
			}
			catch (Exception ex) {
				err = 1;
			}
			finally {
                if(fs != null){
                    fs.Close();
                    fs.Dispose();
					fs = null;
                }
			}
			if (err == 0) {
				break;
			}
		}
		if (i >= 5) {
			return -1;
		}
		if (len > readBuf.Length) {
			len = readBuf.Length;
		}
		Buffer.BlockCopy(readBuf, 0, data, 0, len);
        return len;
    }

    private int setRecord(GameLib app, int num, sbyte[] data, int len) {
        System.IO.FileStream fs = null;
		byte[] writeBuf = new byte[len];
		int i;
		int err;
        string fileName;

        // Slot number picks the file, e.g. num 2 uses "savedata2"; retries and the return value
        // are the same as setRecordName.
        fileName = "savedata" + num;
		Buffer.BlockCopy(data, 0, writeBuf, 0, len);

		//保存するファイルにデータを書き込む
		for (i = 0; i < 5; i++) {
			err = 0;
			try {
	            fs = new FileStream(mem_path + fileName, FileMode.OpenOrCreate, FileAccess.Write);
				fs.Write(writeBuf, 0, len);
			}
			catch (Exception ex) {
				err = 1;
			}
			finally {
				try {
		            if(fs != null){
		                fs.Close();
		                fs.Dispose();
						fs = null;
		            }
		        }
		        catch (Exception ex) {
					err = 1;
				}
			}

			if (err == 0) {
				break;
			}
		}
		if (i >= 5) {
			return -1;
		}
        return len;
    }

    private int getRecord(GameLib app, int num, sbyte[] data, int len) {
        System.IO.FileStream fs = null;
		int i;
		int err;
		int total;
		int read_len;
		int size = 0;
		byte[] readBuf = null;
        string fileName;

		//保存されているファイルの情報を読み込む
        fileName = "savedata" + num;
		// Same retry and copy rules as getRecordName, on the "savedata" + num file.
		for (i = 0; i < 5; i++) {
			err = 0;
			try {
				fs = new FileStream(mem_path + fileName, FileMode.Open, FileAccess.Read);
				size = (int)fs.Length;
				if (readBuf != null) {
					readBuf = null;
				}
				readBuf = new byte[size];
				total = 0;
				while (size > 0) {
					read_len = fs.Read(readBuf, total, size);
					total += read_len;
					size -= read_len;
				}
			}
			catch (Exception ex) {
				err = 1;
			}
			finally {
                if(fs != null){
                    fs.Close();
                    fs.Dispose();
					fs = null;
                }
			}
			if (err == 0) {
				break;
			}
		}
		if (i >= 5) {
			return -1;
		}
		if (len > readBuf.Length) {
			len = readBuf.Length;
		}
		Buffer.BlockCopy(readBuf, 0, data, 0, len);
        return len;
    }

	private int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs) {
		return 0;
	}

    /// <summary>
    /// Applies the same transform and draw call as drawAtPointMapBuff_Write.
    /// </summary>
    void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}

		if (draw_cut_bai_flg != 0) {
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}

		if (mode != 0) {
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}
        if (tex_idx != -1) {
            Color col_L = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			drawImage(tex_idx, x, y, wx, wy, szx, szy, 1.0f, 1.0f, 0, 0, 0, col_L, col_L, col_L, col_L, 0, 0); 
        }
    }

    void _drawRect(int x, int y, int sx, int sy) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x, y, sx, sy);
    }

    /// <summary>
    /// Releases the texture in slot num with the delete routine matching how it was loaded, marks
    /// the slot empty (-1, type 0) and sets res_unload_req_flg; an empty slot does nothing.
    /// </summary>
    void Iimage_free(int num){
        if(shared_data.all_img[num] != -1){
            if (img_load_type[num] == 1) {
        	    deleteTexture2(shared_data.all_img[num]);
            }
            else {
        	    deleteTexture(shared_data.all_img[num]);
            }

	        shared_data.all_img[num] = -1;

			img_load_type[num] = 0;

			GSYS.res_unload_req_flg = 1;
        }
    }

    private void spr_req_font_set(int no) {
    }

	private void set_tex_pofs(float _pofs) {
		pofs = _pofs;
	}

	private void tex_req_start(int num) {
	}

	private void tex_req_end() {
	}

	private void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg) {
	}

    /// <summary>
    /// Replaces whatever is in slot imgIdx with a texture made from the first size bytes of buf,
    /// and returns the new handle; img_load_type stays at the 0 that Iimage_free set.
    /// </summary>
    private int java_image_set(sbyte[] buf, int imgIdx, int size) {
        byte[] bpic_bit = new byte[size];

		Iimage_free(imgIdx);

		Buffer.BlockCopy(buf, 0, bpic_bit, 0, size);

	  	shared_data.all_img[imgIdx] = makeTexture(imgIdx, bpic_bit, 1);

	 	return shared_data.all_img[imgIdx];
	}

    /// <summary>
    /// Handle -1 means no image and reports width 0; Iget_image_height does the same.
    /// </summary>
    private int Iget_image_width(int no) {
        if (no != -1) {
            return tex_getWidth(no);
        }
        return 0;
    }

    private int Iget_image_height(int no) {
        if (no != -1) {
            return tex_getHeight(no);
        }
        return 0;
    }

    /// <summary>
    /// The 2D offset is added to the position before the -1 check. zoomx and zoomy are percent,
    /// e.g. 150 draws at 1.5 times.
    /// </summary>
    private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg) {
        if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

        if (no != -1) {
			// cutx -1 means draw the whole texture, so cuty, sizex and sizey are replaced with the
			// full image.
			if (cutx == -1) {
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}

			if (draw_cut_bai_flg != 0) {
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}
            Color col_L = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100f, zoomy / 100f, 0, 0, 0, col_L, col_L, col_L, col_L, 0, shared_data.sprite_hanten_flg);
        }
    }
}
