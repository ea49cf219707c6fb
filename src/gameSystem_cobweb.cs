/*
 * Runs several small game subsystems that share the game state object passed in as app. A queued
 * "special key" input buffer is filled by spc_key_set and drained by spc_key_chk, and it builds a
 * speed change and a movement vector for sliding movement. Cobweb areas are kept in
 * cobweb_ctrl_work as grids of COBWEB_TCB cells: lookups turn pixel positions into cells, the
 * check functions read or change those cells and cobweb_draw renders them. The file also draws a
 * boss-battle item timer, spawns item pickups, scales damage, ticks per-player timers kept in
 * scr_hensu, plays a one-slot animation table and sets up a minimap image.
 */
using UnityEngine; 

public partial class gameSystem {
	int cobweb_ctrl_cnt;	/* 蜘蛛の巣処理数 */
	/// <summary>
	/// Read index of the eight-slot spc_key_buff ring; the buffer is empty when it equals
	/// spc_key_ed.
	/// </summary>
	int spc_key_st;
	/// <summary>
	/// Write index of the ring, one past the last queued slot.
	/// </summary>
	int spc_key_ed;
	/// <summary>
	/// Web cell that cobweb_chr_chk or cobweb_speed_down_chk last found under the character;
	/// cobweb_mag_chk leaves this cell in place.
	/// </summary>
	gameSystem.COBWEB_TCB cobweb_mag_lock;
	/// <summary>
	/// Fields of one spc_key_buff slot: key, frames left, repeat count, last direction, x and y.
	/// </summary>
	public const int SPC_KEY_MUTI = 6;
				private gameSystem.GCHR_PTN_CTRL[] gchr_ptn_ctrl_work = { new gameSystem.GCHR_PTN_CTRL() };			/* アニメーション制御バッファ */ 
				 
				/// <summary>
				/// Eight ring slots with SPC_KEY_MUTI values each; columns 4 and 5 hold the
				/// movement vector that spc_key_vect_get adds to.
				/// </summary>
				private long[][] spc_key_buff = fill_rows(8, new long[gameSystem.SPC_KEY_MUTI]); /* スペシャルのユーザバッファ */ 
				 
				/// <summary>
				/// Up to four web areas; only the first cobweb_ctrl_cnt entries are searched or
				/// drawn.
				/// </summary>
				private gameSystem.COBWEB_CTRL[] cobweb_ctrl_work = new gameSystem.COBWEB_CTRL[4]{new gameSystem.COBWEB_CTRL(),new gameSystem.COBWEB_CTRL(),new gameSystem.COBWEB_CTRL(),new gameSystem.COBWEB_CTRL()};	/* 蜘蛛の巣処理マネージャ */ 
				 
				/// <summary>
				/// Nine (x, y) steps indexed by the result of key_vect_get; the last entry is the
				/// zero vector.
				/// </summary>
				private int[][] vect_spd_tbl	=	{	new[]{ 0 ,-50}, new[]{ 0 , 50}, new[]{-50 , 0}, new[]{ 50 , 0}, new[]{-50 ,-50}, new[]{ 50 ,-50}, new[]{-50 , 50}, new[]{ 50 , 50}, new[]{ 0 ,  0},	}; /* キーのベクトル値テーブル */ 
				 
				/*------------------------------------------------------------------------------------------ 
				* ゲームライブラリ 
				* ここに書かれている変数がゲームライブラリとして働くくらい重要な意味を持っているものです 
				* ゲームシステムで使う特別な事だけ自由に設定していいですが基本的にはいじってはならない変数です 
				*------------------------------------------------------------------------------------------*/ 
				 
				 
				/* キャラパターンのテーブル(定位置キャラ ステップキャラ 待機キャラ 攻撃キャラ) */ 
				/* ボス戦用アイテム状態テーブル */ 
				/* ボス戦用アイテム名テーブル */ 
				private string[] bos_war_item_name_tbl = { "", "体力", "防御", "移動力", "攻撃", "スロット" };	/* bos_war_item_stat_tbl 列 12 (タイプ順) */
				/* 蜘蛛の巣の揺らぎ処理用テーブル */ 
				private short[] cobweb_yure_tbl = { 0, 1 };	/* sysTim & 1 で交互 */
				/* ミニマップ用データサイズテーブル */ 
				private short[] mini_map_png_size_tbl = { 1 };
				/* ミニマップ用データテーブル */ 
				private short[][] mini_map_png_data_tbl = { new short[]{ -1, 0, 0, 0 } };	/* マップ番号, サイズ番号, x, y; -1 で終端 */

				/// <summary>
				/// Draws a horizontal timer bar while a boss item is active: a white frame 2 pixels
				/// wider on each side, a cyan part for the time left and a black part for the rest.
				/// An icon and, if present, the item's name are drawn beside it.
				/// </summary>
				private void bos_war_item_ckpt_draw(gameSystem.GameLib app)
				{
					if (bos_war_item_ctrl_now(app) != 0)
					{
						int i, j, k, l, m, n, o, p, q;

						int ii = 75;
						o = 72 * ii / KEY_DIR_22;
						p = 72 * ii / KEY_DIR_22;

						int x_adj = KEY_DIR_22 * ii / 100 + 4;
						int y_adj = KEY_DIR_22 * ii / 100 - 8;

						j = USER_KEY_BUTTON_MAX;
						k = 4;
						i = (screen_width - j + x_adj) / 2;
						l = screen_height - KEY_DIR_10;
						// The filled width scales to the remaining time; if the bar were 100 wide
						// and half the time remained, m would be about 50. The integer division
						// can drop a small value to 0.
						m = app.bosWarItemGetTim * SYS_KEY_BUTTON_ON / (app.bosWarItemGetTimMax * SYS_KEY_BUTTON_ON / j);
						// Keeps at least one pixel filled while any time remains.
						if (app.bosWarItemGetTim > 0 && m == 0) m = 1;
						__setColor(app, 0x00ffffff); _fillRect(i - 2, l - 2, j + 4, k + 4);
						__setColor(app, 0x0000ffff); _fillRect(i, l, m, k);
						__setColor(app, 0);          _fillRect(i + m, l, j - m, k);

						n = app.bosWarItemGetNum;
						int font = 2;
						q = 7;
						int ptn = bos_war_item_stat_tbl[n][10];
						// Icons sit on the font sheet seven per row, so pattern 9 gives column 2,
						// row 1.
						int clip_x = ptn % q * KEY_DIR_22;
						int clip_y = ptn / q * KEY_DIR_22;

						SprReq(shared_data.sys_tex_font[font],
						i - x_adj, l - y_adj + k,
						clip_x, clip_y, KEY_DIR_22, KEY_DIR_22, 0, 0,
						o, p, 0, -1, 0);

						__setColor(app, 0x00ffffff);
						j = bos_war_item_stat_tbl[n][KEY_DIR_SC_UP];
						// A negative name index means the item has no label.
						if (j >= 0)
						{
							_drawString(bos_war_item_name_tbl[j], i, l - KEY_DIR_18);
						}
					}
				}
/// <summary>
/// Returns the column chk_item_work of the active item's stat row, or 0 when the active item number
/// is outside 0 to 4.
/// </summary>
private int bos_war_item_spc_chk(gameSystem.GameLib app, int chk_item_work)
{
    int j, ret;

    ret = 0;
    j = app.bosWarItemGetNum;
    if (j >= 0 && j < 5)
    {
        ret = bos_war_item_stat_tbl[j][chk_item_work];
    }
    return ret;
}
/// <summary>
/// Adds a percentage from the active item to dmg. For example, dmg 80 with par -25 gives 80 - 20 =
/// 60, and par -150 gives -40, which is clamped to 0.
/// </summary>
private int bos_war_item_spc_calc(gameSystem.GameLib app, int dmg, int chk_item_work)
{
    int par;
    par = bos_war_item_spc_chk(app, chk_item_work);
    if (par != 0)
    {
        dmg += (dmg * par) / 100;
        if (dmg < 0) dmg = 0;
    }
    return dmg;
}
/// <summary>
/// Places an item pickup in the first of the eight display slots whose counter is 0. Returns 1 on
/// success, or 0 when every slot is busy.
/// </summary>
private int bos_war_item_parts_make(gameSystem.GameLib app, int x, int y, int item)
{
    int i;
    int ret_code = 0;

    for (i = 0; i < 8; i++)
    {
        if (app.itemDspCnt[i] == 0) break;
    }
    if (i < 8)
    {
        // The 0x4000 bit marks this slot entry as a boss item, with the item number in the low
        // bits.
        app.itemDspIdx[i] = (short)(0x4000 + item);
        app.itemDspCnt[i] = 127;
        app.itemDspEfe[i] = bos_war_item_stat_tbl[item][11];
        // Stores the position scaled by KEY_DIR_2 as both the current and the base position.
        app.itemDspPosX[i] = app.itemDspBseX[i] = x * KEY_DIR_2;
        app.itemDspPosY[i] = app.itemDspBseY[i] = y * KEY_DIR_2;
        ret_code = 1;
    }
    return ret_code;
}
	/// <summary>
	/// Returns -1 when there are no entries, 0 when the chain of entries breaks, 1 when every entry
	/// resolves and 2 when an entry resolves to a different image or to a target already claimed.
	/// </summary>
	private short hako_nose_chk(gameSystem.GameLib app) /* 詰まってるか調べる 1=詰まっている 2=僅かなズレ込みで詰まってる*/ 
	{
		int i, j, idx, kaburi;
		int[] tbl = new int[9];
		short ret;
		
		if (app.hako_nose_cnt > 0)
		{
			for (j = 0; j < 9; j++) tbl[j] = 0;
			ret = 0;
			kaburi = 0;
			for (i = 0; i < app.hako_nose_cnt; i++)
			{
				idx = app.hako_nose_chr[1][i] & 0xff;
				// Only characters with flag bit 0 set, other than the acting character, are looked
				// up through talk_chk; the others end the scan.
				if ((app.gchr_flg[idx] & 1) != 0 && app.ply_act_num != idx)
				{
					idx = talk_chk(app, idx, app.gchr_x[idx], app.gchr_y[idx], app.gchr_move_muki[idx], 0);
				} else
				{
					idx = -1;
				}
				if (idx < 0) break;
				// The found target must itself appear in column 0 of the list, or the scan stops
				// early.
				for (j = 0; j < app.hako_nose_cnt; j++)
				{
					if (app.hako_nose_chr[0][j] == idx) break;
				}
				if (j >= app.hako_nose_cnt) break;
				if (app.gchr_image_num[app.hako_nose_chr[1][j]] != app.gchr_image_num[app.hako_nose_chr[1][i]])
				{
					kaburi = 1; 
				}
				else
				{
					// Records the target so that a later entry reaching the same target is counted
					// as an overlap.
					tbl[i] = idx;
					for (j = 0; j < i; j++)
					{
						if (tbl[j] == idx) { kaburi = 1; break; }
					}
				}
			}
			// Reaching the end without a break means every entry was matched.
			if (i == app.hako_nose_cnt)
			{
				ret = (short)(kaburi != 0 ? 2 : 1);
			}
		}
		else
			ret = -1;
		return ret;
	}
	private void scr_eve_move_suikomi_init(gameSystem.GameLib app)
	{
		app.scr_eve_move_suikomi_eve = -1;
		app.scr_eve_move_suikomi_chr = -1;
	}
	/// <summary>
	/// Records one pending pull: the event index and the character that is pulled to it. A value of
	/// -1 in either field means no request.
	/// </summary>
	private void scr_eve_move_suikomi_req(gameSystem.GameLib app, int eve, int idx)
	{
		app.scr_eve_move_suikomi_eve = (short)eve;
		app.scr_eve_move_suikomi_chr = (short)idx;
	}
	/// <summary>
	/// Cancels the request only when it belongs to character idx.
	/// </summary>
	private void scr_eve_move_suikomi_clr(gameSystem.GameLib app, int idx)
	{
		if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx)
			scr_eve_move_suikomi_init(app);
	}
	/// <summary>
	/// For the requested character, snaps the target position in slot pcnt onto the event's x
	/// and/or y on each axis where the event's size is 60. Once it snaps, the request is cleared.
	/// </summary>
	private int scr_eve_move_suikomi_chk(gameSystem.GameLib app, int idx, int pcnt, int vec)
	{
		int ret_code = 0;
		if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1 && app.scr_eve_move_suikomi_chr == idx)
		{
			int eve = app.scr_eve_move_suikomi_eve;
			if (app.gchr_atr_size_x[eve] == 60 && app.wk_move_pos_x[pcnt] != app.gchr_x[eve])
			{
				app.wk_move_pos_x[pcnt] = app.gchr_x[eve];
				scr_eve_move_suikomi_init(app);
			}
			if (app.gchr_atr_size_y[eve] == 60 && app.wk_move_pos_y[pcnt] != app.gchr_y[eve])
			{
				app.wk_move_pos_y[pcnt] = app.gchr_y[eve];
				scr_eve_move_suikomi_init(app);
			}
		}
		return ret_code;
	}
	private short monster_status_get(gameSystem.GameLib app, int statIdx, int typ)
	{
		short ret = 0;
		return ret;
	}
	private int soubi_status_chk(gameSystem.GameLib app, int pidx, int status)
	{
		int ret = 0;
		return ret;
	}
/// <summary>
/// scr_hensu[269 + pidx] holds the player number, and only 0 and 1 are accepted. Timers are stored
/// in pairs per attribute at 3874 + zokusei*2 + pidx; the value is returned only while it is
/// positive.
/// </summary>
private int chk_ply_spc(gameSystem.GameLib app, int pidx, int zokusei)
{
	int ply_num = app.scr_hensu[269 + pidx];
	if ((ply_num >= 0) && (ply_num < 2))
	{
		int dat_idx = 3874 + (pidx + zokusei * 2);
		if (app.scr_hensu[dat_idx] > 0) return app.scr_hensu[dat_idx];
	}
	return 0;
}
/// <summary>
/// Handles regeneration and ticks down the per-attribute timers of both players.
/// </summary>
private void chk_ply_spc_ctrl(gameSystem.GameLib app)
{
	int i, dat_idx, pl_idx;
	int ply_num = app.scr_hensu[269 + app.plyIdx];
	// Regeneration runs only every tenth tick, while none of the joy bits in the mask are pressed,
	// movKey is 0 and worpWalk is 0.
	if (app.sysTim % 10 == 0 && (app.joy & 1225L) == 0 && app.movKey == 0 && app.worpWalk == 0)
	{
		int par;
		par = soubi_status_chk(app, app.plyIdx, 0x8000);
		if (par > 0)
		{
			int hpMax = app.scr_hensu[3720 + ply_num];
			// Rounds the percentage up: with hpMax 200 and par 5, (1000 + 99) / 100 gives 10.
			int adjHp = (hpMax * par + 99) / 100;
			app.gchr_hp[app.plyIdx] += (short)adjHp;
			if (app.gchr_hp[app.plyIdx] > hpMax) app.gchr_hp[app.plyIdx] = (short)hpMax;
			// Copies the clamped HP back into the saved HP slot for this player number.
			app.scr_hensu[3718 + ply_num] = app.gchr_hp[app.plyIdx];
		}
		par = soubi_status_chk(app, app.plyIdx, 0xa000);
		if (par > 0)
		{
			int mpMax = app.scr_hensu[3724 + ply_num];
			int adjMp = (mpMax * par + 99) / 100;
			app.scr_hensu[3722 + ply_num] += (short)adjMp;
			if (app.scr_hensu[3722 + ply_num] > mpMax) app.scr_hensu[3722 + ply_num] = (short)mpMax;
		}
	}
	// Nine attributes with two players each. A player whose saved HP is 0 or less has the timer
	// zeroed instead of counted down.
	for (i = 0; i < 9; i ++)
	{
		dat_idx = 3874 + (i * 2);
		for (pl_idx = 0; pl_idx < 2; pl_idx ++)
		{
			ply_num = app.scr_hensu[269 + pl_idx];
			// A negative player number marks an empty party slot.
			if (ply_num < 0) continue;
			if (app.scr_hensu[3718 + ply_num] > 0)
			{
				if (app.scr_hensu[dat_idx +  pl_idx] > 0)
				{
					app.scr_hensu[dat_idx +  pl_idx]--;
				}
			}
			else
			{
				app.scr_hensu[dat_idx +  pl_idx] = 0;
			}
		}
	}
}

	/// <summary>
	/// Empties the ring and clears both players' speed change, pattern lock and slide key.
	/// </summary>
	private void spc_key_init(gameSystem.GameLib app)
	{
		spc_key_st = spc_key_ed = 0;
		app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
		app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
		app.suberi_key[0] = app.suberi_key[1] = 0;
	}
	/// <summary>
	/// Consumes one frame of the front slot. It returns the slot's key, -1 when nothing is queued,
	/// or -2 on the frame that empties the ring.
	/// </summary>
	private long spc_key_chk(gameSystem.GameLib app) /* キーの入力状態をチェックする */ 
	{
		int st, ed;
		long key;
		
		key = -1L;
		st = spc_key_st;
		ed = spc_key_ed;
		if (st != ed && spc_key_buff[st][1] > 0) /* バッファが空っぽならスキップ */ 
		{
			key = spc_key_buff[st][0];
			// When a slot's frames run out, the read index moves on and wraps from 8 to 0. If that
			// reaches the write index, the caller receives -2 in place of the key.
			if (--spc_key_buff[st][1] <= 0)
			{
				spc_key_buff[st][1] = 0;
				if (++st >= 8) st = 0;
				if (st == ed) key = -2L;
			}
		}
		spc_key_st = st;
		return key;
	}
	/// <summary>
	/// Reports 1 if a slot with frames left is waiting; unlike spc_key_chk, it consumes nothing.
	/// </summary>
	private int spc_key_info(gameSystem.GameLib app) /* キーの入力状態をチェックする */ 
	{
		int st, ed;
		
		st = spc_key_st;
		ed = spc_key_ed;
		if (st != ed && spc_key_buff[st][1] > 0) /* バッファが空っぽならスキップ */ 
		{
			return 1;
        }
		return 0;
	}
	
	/// <summary>
	/// Queues or extends a slide. mode 2 clears everything, mode 4 only shortens an active slide
	/// and mode 0 always starts fresh; any other mode extends the active slide or starts one when
	/// the ring is empty.
	/// </summary>
	private void spc_key_set(gameSystem.GameLib app, long key, int cnt, int mode)
	{
		int st, ed;
		int flg = 0;
		st = spc_key_st;
		ed = spc_key_ed;
		// A teleport, or a scripted move of the player character, drops all queued input and
		// locks.
		if (mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx)) /* 瞬間移動 物音停止 */ 
		{
			app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			app.suberi_key[0] = app.suberi_key[1] = 0;
			spc_key_st = spc_key_ed = 0; /* バッファのクリア */ 
			return;
		}
		if (mode == 4 && st == ed) return; /* 床走り中 */ 
		if (mode == 0) /* 通常の開始 */ 
		{
			flg = 1;
		}
		else if (st == ed)
		{
			flg = 1;
		}
		else
		{
			if (mode == 4)
			{
				// mode 4 caps the remaining frames at 2 and then takes one away, never going below
				// 1.
				if (spc_key_buff[st][1] > 2) spc_key_buff[st][1] = 2;
				if (--spc_key_buff[st][1] <= 0) spc_key_buff[st][1] = 1;
			}
			// Base speed per step. If cel_move_cnt were 6, ispd would be 10 and the frame cap
			// 360/10 = 36, so speed is halved below 34 frames.
			int ispd = 60 / cel_move_cnt;
			if (app.scr_hensu[3871] > 0)
				ispd *= 2; /* 高速移動結晶 */ 

			if (spc_key_buff[st][1] < ((360 / (60 / cel_move_cnt) - 2)))
				ispd /= 2; /* 速度下がってる */ 

			app.ply_spd_chg[app.plyIdx] = (short)ispd;
			
			// When both bits 0x02 and 0x80 of scr_hensu[4000] are set, the second character gets
			// the same speed.
			if ((app.scr_hensu[4000] & 0x02) != 0 && (app.scr_hensu[4000] & 0x80) != 0)
				app.ply_spd_chg[app.ply_sub_num] = (short)ispd;
			if ((key & DEF_KEY_MOVE) != 0) /* 動かすキーがあった場合 */ 
			{
				long d, k;
				d = spc_key_buff[st][0] & DEF_KEY_MOVE;
				// Also strips key down to its movement bits, which is what a restart below then
				// stores.
				k = key &= DEF_KEY_MOVE;
				// A new direction slows the slide to half the base speed and locks the character
				// pattern to that direction.
				if (k != d) /* 違う方向に入力された */ 
				{
					app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
					ispd = 60 / cel_move_cnt / 2; 
					app.ply_spd_chg[app.plyIdx] = (short)ispd;

					app.chr_ptn_lock[app.plyIdx] = k;
					if ((app.scr_hensu[4000] & 0x04) != 0)
						app.suberi_key[app.ply_sub_num] = k;
					if ((app.scr_hensu[4000] & 0x02) != 0 && (app.scr_hensu[4000] & 0x80) != 0)
					{
						app.ply_spd_chg[app.ply_sub_num] = (short)ispd;
						app.gchr_spd[app.ply_sub_num] = (short)ispd;
						app.chr_ptn_lock[0] = k;
						app.chr_ptn_lock[1] = k;
						// In the linked mode, the remaining frames are cut by half of cel_move_cnt
						// (3 when it is 6), keeping at least 1.
						spc_key_buff[st][1] -= ((60 / (60 / cel_move_cnt)) / 2);
						if (spc_key_buff[st][1] <= 0) spc_key_buff[st][1] = 1;
					}
					// Counts repeated presses of the same new direction. After more than 9, the
					// slide restarts with half of cnt.
					if (k == spc_key_buff[st][3])
					{
						++spc_key_buff[st][2];
					}
					else
					{
						spc_key_buff[st][2] = 0;
						spc_key_buff[st][3] = k;
					}
					if (spc_key_buff[st][2] > 9)
					{
						flg = 1;
						cnt /= 2;
					}
				}
				else 
				{
					app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
					// The same direction extends the slide by cel_move_cnt frames, up to the cap.
					// The first time the cap is hit, a sound plays, and first_suberi_flg blocks it
					// from playing again until that flag is cleared elsewhere.
					spc_key_buff[st][1] += ((60 / (60 / cel_move_cnt)));
					if (spc_key_buff[st][1] > ((360 / (60 / cel_move_cnt))))
					{
						if (app.first_suberi_flg == 0)
							snd_req_sub(app, KEY_DIR_10, 1); 
						
						app.first_suberi_flg = 4;
						spc_key_buff[st][1] = ((360 / (60 / cel_move_cnt)));
					}
					spc_key_buff[st][2] = 0;
					spc_key_buff[st][3] = k;
					app.suberi_key[app.plyIdx] = k;
					if ((app.scr_hensu[4000] & 0x02) == 0)
						app.suberi_key[app.ply_sub_num] = k;
				}
				if (spc_key_buff[st][1] <= 0)
					flg = 1;
			}
		}
		// Restarting always rebuilds the ring as a single slot 0, so spc_key_ed ends at 1.
		if (flg != 0)
		{
			app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
			app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
			spc_key_st = spc_key_ed = 0;
			st = 0;
			{
				spc_key_buff[st][3] = spc_key_buff[st][0] = key;
				spc_key_buff[st][1] = cnt;
				spc_key_buff[st][2] = 0; /* 重なりカウンタ クリア */ 
				{
					// The existing vector in columns 4 and 5 is carried over and the new key's
					// step is added onto it.
					long[] v = new long[2];
					v[0] = spc_key_buff[st][4];
					v[1] = spc_key_buff[st][5];
					spc_key_vect_get(app, key, cnt, v);
					spc_key_buff[st][4] = v[0];
					spc_key_buff[st][5] = v[1];
				}
				if (++st >= 8)
					st = 0;
				spc_key_ed = st;
			}
		}
	}
	/// <summary>
	/// Maps the key bits to a row of vect_spd_tbl. Paired bits are tested first, so a diagonal
	/// beats a single bit. With no matching bit it returns gameLibWork.jidou_muki, or -1 when that
	/// is -1.
	/// </summary>
	private int key_vect_get(long key)
	{
		int ret = -1;
		if ((key & 0x80) != 0 && (key & 0x01) != 0) ret = 5;
		else if ((key & 0x80) != 0 && (key & 0x08) != 0) ret = 6;
		else if ((key & 0x40) != 0 && (key & 0x01) != 0) ret = 4;
		else if ((key & 0x40) != 0 && (key & 0x08) != 0) ret = 7;
		else if ((key & 0x80) != 0) ret = 2;
		else if ((key & 0x40) != 0) ret = 0;
		else if ((key & 0x01) != 0) ret = 1;
		else if ((key & 0x08) != 0) ret = 3;

		if (ret == -1 && gameLibWork.jidou_muki != -1) ret = gameLibWork.jidou_muki;

		return ret;
	}
	/// <summary>
	/// Adds cnt times the table step to _p_vect. For example, cnt 6 with row 3 adds (300, 0).
	/// Nothing is added when key_vect_get gives -1.
	/// </summary>
	private void spc_key_vect_get(gameSystem.GameLib app, long key, int cnt, long[] _p_vect)
	{
		int i;
		int vec = key_vect_get(key);
		
		if (vec != -1)
			for (i = 0; i < 2; i ++)
			{
				long v;
				v = cnt;
				v *= vect_spd_tbl[vec][i];
				v += _p_vect[i];
				_p_vect[i] = v;
			}
	}
	/// <summary>
	/// Returns the first area whose rectangle holds the pixel point, with the left and top edges
	/// inclusive and the right and bottom edges exclusive, or null.
	/// </summary>
	private gameSystem.COBWEB_CTRL pos_cobweb_ctrl_get(gameSystem.GameLib app, int x, int y) /* 座標から取得 */ 
	{
		if (cobweb_ctrl_cnt > 0)
		{
			int i;
			gameSystem.COBWEB_CTRL[] ctrl;
			ctrl = cobweb_ctrl_work;
			for (i = 0; i < cobweb_ctrl_cnt; i ++)
			{
				if (x >= ctrl[i].posX && x < ctrl[i].posX + ctrl[i].sizX &&
					y >= ctrl[i].posY && y < ctrl[i].posY + ctrl[i].sizY)
				{
					return ctrl[i];
				}
			}
		}
		return null;
	}
	private gameSystem.COBWEB_TCB pos_cobweb_tcb_get(gameSystem.GameLib app, int x, int y) /* 座標から取得 */ 
	{
		int i;
		gameSystem.COBWEB_CTRL[] ctrl;
		gameSystem.COBWEB_TCB tcb = null;
		if (cobweb_ctrl_cnt > 0)
		{
			ctrl = cobweb_ctrl_work;
			for (i = 0; i < cobweb_ctrl_cnt; i ++)
			{
				if (x >= ctrl[i].posX && x < ctrl[i].posX + ctrl[i].sizX && y >= ctrl[i].posY && y < ctrl[i].posY + ctrl[i].sizY)
				{
					// Pixel to cell: x 130 gives cell 2 for 60-pixel cells.
					short narabi_x = (short)(x / 60);
					short narabi_y = (short)(y / 60);
					tcb = cobweb_tcb_get(app, ctrl[i], narabi_x, narabi_y);
					break;
				}
			}
		}
		return tcb;
	}
	/// <summary>
	/// Looks up the cell under the character's feet rather than under its top-left corner.
	/// </summary>
	private gameSystem.COBWEB_TCB chr_cobweb_tcb_get(gameSystem.GameLib app, int x, int y) /* プレイヤーキャラと重なっているものを取得 */ 
	{
		/* まずは足元を調べる */ 
		x += KEY_DIR_16;
		// The offset of 59 reaches the last pixel row of a 60-pixel cell below y.
		y += 59;
		
		/* 配置位置検査 */ 
		gameSystem.COBWEB_TCB ret = pos_cobweb_tcb_get(app, x, y);
		return ret;
	}
	/// <summary>
	/// Returns 0 if the feet stand on an active web cell (act 1 with a pattern), otherwise -1.
	/// </summary>
	private int cobweb_pos_chk(gameSystem.GameLib app, int x, int y)
	{
		int ret = -1;
		x += KEY_DIR_16;
		y += 59;
		
		gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y); /* 配置位置検査 */ 
		if (tcb != null && tcb.act == 1 && tcb.ptn != -1) 
		{
			ret = 0;
		}
		return ret;
	}
	/// <summary>
	/// Like cobweb_pos_chk, but it also records the found cell in cobweb_mag_lock, and clears it
	/// when none is found.
	/// </summary>
	private int cobweb_chr_chk(gameSystem.GameLib app, int x, int y)
	{
		x += KEY_DIR_16;
		y += 59;
		int ret = -1;
		cobweb_mag_lock = null;
		gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
		if (tcb != null && tcb.act == 1 && tcb.ptn != -1) 
		{
			cobweb_mag_lock = tcb;
			ret = 0;
		}
		return ret;
	}
	/// <summary>
	/// Same as cobweb_chr_chk, but only for areas with ptntyp 1.
	/// </summary>
	private int cobweb_speed_down_chk(gameSystem.GameLib app, int x, int y)
	{
		x += KEY_DIR_16;
		y += 59;
		int ret = -1;
		cobweb_mag_lock = null;
		gameSystem.COBWEB_CTRL ctrl = pos_cobweb_ctrl_get(app, x, y);
		if (ctrl != null && ctrl.ptntyp == 1)
		{
			gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
			if (tcb != null && tcb.act == 1 && tcb.ptn != -1)
			{
				cobweb_mag_lock = tcb;
				ret = 0;
			}
		}
		return ret;
	}
	/// <summary>
	/// Removes the web at the raw point, without the feet offset, in areas whose typ is not 2. The
	/// cell held in cobweb_mag_lock is kept. Returns 0 whenever a web was present, even if it was
	/// kept.
	/// </summary>
	private int cobweb_mag_chk(gameSystem.GameLib app, int x, int y) /* 魔法なので反対属性の蜘蛛の巣は消える */ 
	{
		int ret = -1;
		gameSystem.COBWEB_CTRL ctrl = pos_cobweb_ctrl_get(app, x, y);
		if (ctrl != null && ctrl.typ != 2) 
		{
			gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);

			if (tcb != null && tcb.ptn != -1)
			{
				if (cobweb_mag_lock == null || cobweb_mag_lock != tcb)
					tcb.ptn = -1;
				ret = 0;
			}
		}
		return ret;
	}
	/// <summary>
	/// For typ 2 areas, sets the timer of a present web cell to 1 and returns 0.
	/// </summary>
	private int cobweb_timer_chk(gameSystem.GameLib app, int x, int y)
	{
		int ret = -1;
		gameSystem.COBWEB_CTRL ctrl = pos_cobweb_ctrl_get(app, x, y);
		if (ctrl != null && ctrl.typ == 2)
		{
			gameSystem.COBWEB_TCB tcb = pos_cobweb_tcb_get(app, x, y);
			if (tcb != null && tcb.ptn != -1) 
			{
				tcb.timer = 1;
				ret = 0;
			}
		}
		return ret;
	}
	private void cobweb_draw(gameSystem.GameLib app)
	{
		if (cobweb_ctrl_cnt > 0)
		{
			gameSystem.COBWEB_CTRL[] ctrl;
			ctrl = cobweb_ctrl_work;
			short i;
			for (i = 0; i < cobweb_ctrl_cnt; i ++) /* 各処理管理ステータスでループ */ 
			{
				short wx = (short)(ctrl[i].posX + ctrl[i].sizX);
				short wy = (short)(ctrl[i].posY + ctrl[i].sizY);
				// Skips areas that lie fully outside the scroll window.
				if (ctrl[i].posX < app.scr_max_x && app.scr_min_x < wx && ctrl[i].posY < app.scr_max_y && app.scr_min_y < wy)
				{
					gameSystem.COBWEB_TCB tcb;
					short j, k, mx, my;
					short spd_x = (short)(ctrl[i].posX - app.scr_x);
					short spd_y = (short)(ctrl[i].posY - app.scr_y);
					short clipW, clipH;
					clipW = clipH = 60;
					short yy = spd_y;
					// The row offset divided by 60 is passed to the draw calls as their priority
					// argument.
					spd_y /= 60;
					for (j = 0, my = ctrl[i].mapY; j < ctrl[i].cntY; j ++, my ++) /* 面積分ループ */ 
					{
						// Cells are culled against a 960 by 640 view with a one-cell margin; xx
						// restarts at the area's left edge on each row.
						if (yy > -60 && yy < 640) { /* 画面上の垂直の位置 */ 
						short xx = spd_x;
						for (k = 0, mx = ctrl[i].mapX; k < ctrl[i].cntX; k ++, mx ++) /* 面積分ループ */ 
						{
								if (xx > -60 && xx < 960) { /* 画面上の水平の位置 */ 
									tcb = cobweb_tcb_get(app, ctrl[i], mx, my);
									if (tcb != null && tcb.ptn != -1) /* 蜘蛛の巣発生しているか */ 
									{
										short clipX, clipY;
										short pL = 100;
										short animX, animY;
										clipX = clipY = 0;
										animX = animY = 0;
										if (tcb.act == 2) /* 蜘蛛の巣消失中 */ 
										{
											pL = tcb.par;
											// While vanishing, par shrinks the sprite and shifts
											// it: par 50 gives animX 30 and animY 15. animX is
											// added to y and animY to x.
											animX = (short)(60 * (100 - pL) / 100);
											animY = (short)(animX / 2);
										}
										else if (tcb.timer >= 4) /* 蜘蛛の巣進軍以降 */ 
										{
											// Webs past timer stage 4 shake by one pixel on
											// alternate ticks.
											animY = cobweb_yure_tbl[app.sysTim & 1];
										}
										if (ctrl[i].ptntyp == 0) { /* 蜘蛛の巣 */ 
											short wtmp;
											// Sheet index is ptn - 3, three 60-pixel cells per
											// row: ptn 7 gives 4, so clip (60, 60).
											wtmp = (short)(tcb.ptn - 3);
											clipX = (short)(wtmp % 3 * 60);
											clipY = (short)(wtmp / 3 * 60);
											SprReq(shared_data.all_img[KEY_DIR_18], xx + animY, yy + animX, clipX, clipY, clipW, clipH, 0, 0, pL, pL, 0, spd_y, 0);
										} else if (ctrl[i].ptntyp == 1) { /* 魔力消去 */ 
											int wtmp;
											wtmp = 0;
											animX = (short)wtmp;animY = (short)wtmp;

											draw_chr_sub(app, 7, xx + animY, yy + animX, 433, spd_y, 100, pL);
										} else { /* それ以外のキャラ */ 
											int idx = ctrl[i].ptntyp;
											clipX = (short)(app.image_ptn[idx] & 0x7fff);
											int inum = chr_ptn_idx_tbl[idx][1];
											animY /= 2;
											animX /= 2;
											draw_chr_sub(app, inum, xx + animY, yy + animX, clipX, spd_y, 100, pL);
										}
									}
								}
							xx += 60;
						}
						}
						yy += 60;
					}
				}
			}
		}
	}
/// <summary>
/// Chooses the pattern for a web cell, or -1 when a web can't be placed there. With step 0 a floor
/// cell always gets 7. Otherwise the pattern depends on which neighbours have ptn_mem set.
/// </summary>
private short cobweb_ptn_make(gameSystem.GameLib app, gameSystem.COBWEB_CTRL _p_wctrl, short mx, short my, int step)
{
gameSystem.COBWEB_TCB tmp, tmp2, tmp3, tmp4;
short ptn = -1;
short xx = (short)(mx - _p_wctrl.mapX);
short yy = (short)(my - _p_wctrl.mapY);
if (xx >= 0 && xx < _p_wctrl.cntX && yy >= 0 && yy < _p_wctrl.cntY)
{
short wtile;
if (_p_wctrl.typ == 0) /* 蜘蛛の巣 */ 
{
	// typ 0 needs a tile below atrWlk[1] with the KEY_DIR_1 height bit set.
	wtile = (short)(app.map_data[mx][my] & 0xfff);
	short wtile_h = (short)(app.map_dat_height[mx][my] & KEY_DIR_1);
	if (wtile < app.atrWlk[1] && wtile_h == 1) /* 床なら */ 
	{
		ptn = 7; /* 蜘蛛の巣 */ 
		if (step != 0) 
		{
			tmp = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
			tmp2 = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
			tmp3 = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
			tmp4 = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));
			
			// The missing-neighbour tests run in the order left, right, up, down. With the left
			// and upper neighbours both missing the result is 3, and with only the left missing it
			// is 6 unless a lower-missing wall case gives 9.
			if (tmp == null || tmp.ptn_mem == -1) /* 隣なし */ 
			{
				ptn = 6; /* 右下 蜘蛛の巣 */ 
				if (tmp3 == null || tmp3.ptn_mem == -1) /* 中段なし */ 
				{
					ptn = 3; /* ひだり */ 
				} else if (tmp4 == null || tmp4.ptn_mem == -1) /* 下段なし */ 
				{
					if (wtile == KEY_DIR_28) /* 壁 */ 
						ptn = 9; /* 左上 */ 
				}
			} else if (tmp2 == null || tmp2.ptn_mem == -1) /* 隣なし */ 
			{
				ptn = 8; /* 左下 */ 
				if (tmp3 == null || tmp3.ptn_mem == -1) /* 中段なし */ 
				{
					ptn = 5; /* みぎ */ 
				} else if (tmp4 == null || tmp4.ptn_mem == -1) /* 下段なし */ 
				{
					if (wtile == KEY_DIR_28) /* 壁 */ 
						ptn = 11; /* 右上 */ 
				}
			} else if (tmp3 == null || tmp3.ptn_mem == -1) /* 中段なし */ 
			{
				ptn = 4; /* うえ */ 
			} else if (tmp4 == null || tmp4.ptn_mem == -1) /* 下段なし */ 
			{
				if (wtile == KEY_DIR_28) /* 壁 */ 
					ptn = 10; /* 左右 */ 
			}
			if (ptn >= 3 && ptn <= 5)
			{
				// On tiles KEY_DIR_29 through KEY_DIR_31, edge patterns 3 to 5 become 0 to 2.
				if (wtile >= KEY_DIR_29 && wtile <= KEY_DIR_31) /* ダート床ならば上下左右反転 */ 
					ptn -= 3;
			}
		}
	} 			/* 壁の場合は半分を天井裏として座標マスに触れています */ 
	else if (wtile >= app.atrWlk[8] && wtile < app.atrWlk[9])
	{
		tmp3 = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
		if (tmp3 != null && tmp3.ptn_mem != -1)
			ptn = 10;
	}
	else
	{
		ptn = -1; /* 設置ダメ */ 
	}
} 			/* 魔力 */ 
else if (_p_wctrl.typ == 1 || _p_wctrl.typ == 2) /* 魔力消去 */ 
{
	wtile = (short)(app.map_data[mx][my] & 0xfff);
	if (wtile >= app.atrWlk[KEY_DIR_7] && wtile <= app.atrWlk[3]) /* 床なら */ 
	{
		ptn = 7; /* 蜘蛛の巣 */ 
		if (step != 0) 
		{
			tmp = cobweb_tcb_get(app, _p_wctrl, (short)(mx - 1), my);
			tmp2 = cobweb_tcb_get(app, _p_wctrl, (short)(mx + 1), my);
			tmp3 = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
			tmp4 = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my + 1));
			
			if (tmp == null || tmp.ptn_mem == -1) /* 隣なし */ 
			{
				ptn = 6; /* 右下 蜘蛛の巣 */ 
				if (tmp3 == null || tmp3.ptn_mem == -1) /* 中段なし */ 
				{
					ptn = 3; /* ひだり */ 
				} else if (tmp4 == null || tmp4.ptn_mem == -1) /* 下段なし */ 
				{
					if (wtile == KEY_DIR_28) /* 壁 */ 
						ptn = 9; /* 左上 */ 
				}
			} else if (tmp2 == null || tmp2.ptn_mem == -1) /* 隣なし */ 
			{
				ptn = 8; /* 左下 */ 
				if (tmp3 == null || tmp3.ptn_mem == -1) /* 中段なし */ 
				{
					ptn = 5; /* みぎ */ 
				} else if (tmp4 == null || tmp4.ptn_mem == -1) /* 下段なし */ 
				{
					if (wtile == KEY_DIR_28) /* 壁 */ 
						ptn = 11; /* 右上 */ 
				}
			} else if (tmp3 == null || tmp3.ptn_mem == -1) /* 中段なし */ 
			{
				ptn = 4; /* うえ */ 
			} else if (tmp4 == null || tmp4.ptn_mem == -1) /* 下段なし */ 
			{
				if (wtile == KEY_DIR_28) /* 壁 */ 
					ptn = 10; /* 左右 */ 
			}
			if (ptn >= 3 && ptn <= 5)
			{
				if (wtile >= KEY_DIR_29 && wtile <= KEY_DIR_31) /* ダート床ならば上下左右反転 */ 
					ptn -= 3;
			}
		}
	} 			/* 壁の場合は半分を天井裏として座標マスに触れています */ 
	else if (wtile >= app.atrWlk[8] && wtile < app.atrWlk[9])
	{
		tmp3 = cobweb_tcb_get(app, _p_wctrl, mx, (short)(my - 1));
		if (tmp3 != null && tmp3.ptn_mem != -1)
			ptn = 10;
	}
	else
	{
		ptn = -1; /* 設置ダメ */ 
	}
}
}
return ptn;
}
	/// <summary>
	/// Cells are stored row by row: with cntX 4, cell offset (1, 2) is entry 9. Returns null
	/// outside the area or when no cell array exists.
	/// </summary>
	private gameSystem.COBWEB_TCB cobweb_tcb_get(gameSystem.GameLib app, gameSystem.COBWEB_CTRL _p_wctrl, short mx, short my)
	{
		gameSystem.COBWEB_TCB tcb = null;
		if (_p_wctrl.tcb != null)
		{
			short xx = (short)(mx - _p_wctrl.mapX);
			short yy = (short)(my - _p_wctrl.mapY);
			if (xx >= 0 && xx < _p_wctrl.cntX && yy >= 0 && yy < _p_wctrl.cntY)
				tcb = _p_wctrl.tcb[yy * _p_wctrl.cntX + xx];
		}
		return tcb;
	}
	/// <summary>
	/// Only slot 0 is searched. The result is -1 once that slot's num has been set to -1 at the end
	/// of its table.
	/// </summary>
	private int gchr_ptn_ctrl_idx_get(gameSystem.GameLib app, int num)
	{
		int i;
		gameSystem.GCHR_PTN_CTRL[] work;
		for (i = 0, work = gchr_ptn_ctrl_work; i < 1; i ++)
		{
			if (work[i].num == num) { return i; }
		}
		return -1;
	}
	/// <summary>
	/// A negative cnt in the table marks the end: the slot is released by setting num to -1 and the
	/// result is -1.
	/// </summary>
	private int gchr_ptn_ctrl_tbl_set(gameSystem.GameLib app, int idx, int ptn_idx)
	{
		gameSystem.GCHR_PTN_CTRL work;
		gameSystem.PTN_DRAW draw;
		int ret;
		
		work = gchr_ptn_ctrl_work[idx];
		draw = work.tbl[ptn_idx];
		if (draw.cnt >= 0)
		{
			/* このモーションパターンで動作する事が決定している場合 */ 
			work.ptn_idx = (short)ptn_idx;
			work.ptn_cnt = draw.cnt;
			ret = 0;
		} else
		{
			/* どのモーションパターンでも動作していない場合 */ 
			work.num = -1;
			ret = -1;
		}
		return ret;
	}
	/// <summary>
	/// _p_cut holds six clip values per pattern, so pattern 2 starts at index 12.
	/// </summary>
	private void gchr_ptn_draw(gameSystem.GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom)
	{
		short[] clip = new short[6];
		
		clip[0] = _p_cut[ptn * 6 + 0];
		clip[1] = _p_cut[ptn * 6 + 1];
		clip[2] = _p_cut[ptn * 6 + 2];
		clip[3] = _p_cut[ptn * 6 + 3];
		clip[4] = _p_cut[ptn * 6 + 4];
		clip[5] = _p_cut[ptn * 6 + 5];
		draw_chr_cut(app, img, x, y, clip[0], clip[1], 
		clip[2], clip[3], clip[4], clip[5], pri, alpha, zoom);
	}
	/// <summary>
	/// Draws up to two layered patterns for the current step, then counts one frame down. When the
	/// count reaches 0 it moves to the next table step.
	/// </summary>
	private void gchr_ptn_ctrl_draw(gameSystem.GameLib app, int idx, int x, int y, int pri, int alpha, int zoom)
	{
		gameSystem.GCHR_PTN_CTRL work;
		gameSystem.PTN_DRAW draw;
		int i, ptn;

		work = gchr_ptn_ctrl_work[idx];
		draw = work.tbl[work.ptn_idx];
		for (i = 0; i < 2; i ++)
		{
			ptn = draw.ptn[i];
			if (ptn != -1)
			{
				gchr_ptn_draw(app, work.img, work.cut, ptn, x, y, pri, alpha, zoom);
			}
		}
		--work.ptn_cnt;
		if (work.ptn_cnt <= 0)
		{
			/* ptn_cnt枚の再生が終了 */ 
			if (gchr_ptn_ctrl_tbl_set(app, idx, work.ptn_idx + 1) == -1)
			{
				/* これ以上このモーションパターンで動作しませんね */ 
			}
		}
	}
/// <summary>
/// Turns the minimap image off, then turns it on again only if the scr_flg flag is set and mapNum
/// appears in the table before the -1 terminator. Size comes from all_img[1].
/// </summary>
private void mini_map_png_set(gameSystem.GameLib app, int mapNum)
{
	int i, j;
	app.mini_map_png_act = 0;
	if (app.scr_flg[KEY_DIR_23] != 0)
	{
		i = 0;
		while (mini_map_png_data_tbl[i][0] != -1)
		{
			if (mini_map_png_data_tbl[i][0] == mapNum)
			{
				j = mini_map_png_data_tbl[i][1];
				app.mini_map_png_px = mini_map_png_data_tbl[i][2];
				app.mini_map_png_py = mini_map_png_data_tbl[i][3];
				app.mini_map_png_w = (short)Iget_image_width(shared_data.all_img[1]);
				app.mini_map_png_h = (short)Iget_image_height(shared_data.all_img[1]);
				app.mini_map_png_siz = mini_map_png_size_tbl[j];
				app.mini_map_png_act = 1;
				break;
			}
			i ++;
		}
	}
}
	/// <summary>
	/// Turns the minimap image off and frees image slot 1.
	/// </summary>
	private void mini_map_png_clr(gameSystem.GameLib app)
	{
		app.mini_map_png_act = 0;
		Iimage_free(1);
	}
}
