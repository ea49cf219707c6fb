// バトル系
// [main][git][anim][skill][drama][effect][3D]
public partial class gameSystem
{

	// 画面上のキャラ中心座標 [エリア][x,y]。0-5 味方、6-14 敵、15/24/42 から大型モデル用
	private short[][] btl_chr_cen_pos_tbl = { new short[]{320,470},new short[]{480,470},new short[]{640,470},new short[]{320,540},new short[]{480,540},new short[]{640,540},new short[]{240,200},new short[]{480,200},new short[]{720,200},new short[]{240,260},new short[]{480,260},new short[]{720,260},new short[]{240,320},new short[]{480,320},new short[]{720,320},new short[]{240,200},new short[]{480,200},new short[]{720,200},new short[]{240,260},new short[]{480,260},new short[]{720,260},new short[]{240,320},new short[]{480,320},new short[]{720,320},new short[]{240,200},new short[]{480,200},new short[]{720,200},new short[]{240,260},new short[]{480,260},new short[]{720,260},new short[]{240,320},new short[]{480,320},new short[]{720,320},new short[]{240,200},new short[]{480,200},new short[]{720,200},new short[]{240,260},new short[]{480,260},new short[]{720,260},new short[]{240,320},new short[]{480,320},new short[]{720,320},new short[]{240,200},new short[]{480,200},new short[]{720,200},new short[]{240,260},new short[]{480,260},new short[]{720,260},new short[]{240,320},new short[]{480,320},new short[]{720,320} };
	// モンスター画像番号ごとの当たり枠 [幅,高さ] とモデルの大きさ (0:通常 1,2,4,6,8:大型)
	// 大きさの分からない画像は味方と同じ 70x114 (読むだけなので一行を共有)
	private short[][] btl_mon_size_tbl = fill_rows(256, new short[]{ 70, 114 });
	/// <summary>
	/// One model-size code per monster image number; the value 0 is the default. btl_chr_make reads
	/// it to move an enemy's area into another block of btl_chr_cen_pos_tbl. Code 1 adds 9, codes
	/// 2, 4 and 6 add 18, code 8 adds 36, and any other code leaves the area unchanged. The image
	/// number is masked to 0..255 before lookup, so the 256 entries cover every image number.
	/// </summary>
	private byte[] btl_mon_model_size = new byte[256];
	// 第３形態テクスチャのモンスター (色<<8|画像番号)
	private short[] boss_tex_chg_monster = new short[0];
	// カチン系テクスチャのモンスター (色<<8|画像番号, テクスチャ) の組
	private short[] kachin_tex_chg_monster = new short[0];
	// エフェクトレイヤー (emy_anime_name_tbl の順)
	private int[] emy_anime_layer_tbl = { 0, 1 };
	/// <summary>
	/// Layers for five enemy animations, in emy_anime_name_tbl order. They are used when the
	/// monster's attack-effect entry is nonzero, and animations 2 and 3 share layer 2. Otherwise
	/// only the first two animations get layers, taken from emy_anime_layer_tbl.
	/// </summary>
	private int[] emy_anime_layer_tbl2 = { 0, 1, 2, 2, 3 };
	/// <summary>
	/// btl_init sets this back to false through GSYS at the start of every battle.
	/// </summary>
	public bool emy_tex_png_flg;
	/*
		[--]	表示系
		[01]	バトル状態
		[02]	メインメニュー
		[03]	スキルメニュー
		[04]	アイテムメニュー
		[05]	逃走メニュー
		[06]	スキル詳細メニュー
		[07]	コマンド
			[07j]	コマンド：地中タイプ確認
			[07q]	コマンド：ジョーカーチェンジ
		[08]	ターゲット選択
				スキル用
				スキルタグ用
				．．．
		[09]	アイテム使用者選択
		[10]	アイテム使用対象選択
		[11]	防御対象選択
		[12]	コマンド入れ替え
		[13]	攻撃開始
		[14]	ダメージ査定
		[15]　	ターゲット変更
		[16]	攻撃実行
		[17]	攻撃終了
		[18]	経験値
		[19]	戦闘結果
		[20]	ロスト処理
		[21]	アイテム取得
		[22]	カウンター処理
		[23]	再行動者処理
		[24]	戦闘エンド処理
		[25]	コールイレギュラー処理
		[26]	次コマンド受付開始処理
		[27]	状態異常ダメージ確認
		[28]	アクションスキル時ガード判定
		[29]	防衛者消失時処理
		[30]	ムエンザンイベント処理
		[31]	スキルリピート確認
		[32]	ジェルミ防御
	ミズアハアハンコマンド選択
	残量オーバーキル対応処理
	連続攻撃時処理
	ビビビノヨクアタルスキル使用処理
	4匹スキル対策追加
	カーテンレール対応処理
	*/

	//
	// 戦闘進行状態
	//
	private void btl_moji_disp( GameLib app )
	{
		// Y position of the bobbing indicator, computed only when flag 0x00020000 is set.
		int		ry = 0;

		// While the result screen is starting, nothing here runs: no log drawing, no log control
		// and no message countdown.
		if( app.result_start_flg != false ) return;

		// The font type is set before the log is drawn so the log uses the same font as the
		// message below.
		set_font_type2( KEY_DIR_10 );

		// The log is drawn first and then its control is updated, once per call.
		btl_msg_log_draw( app );
		btl_msg_log_ctrl( app );

		// moji_time is the number of calls left for the current battle message; all drawing below
		// happens only while it is nonzero.
		if( app.moji_time != 0 )
		{
			setFont( 0, KEY_DIR_10 );

			// The target name is drawn only when the SYS_KEY_BUTTON_OFF bit is set and bit
			// 0x01000000 is clear.
			if( ( app.btl_moji_flg & SYS_KEY_BUTTON_OFF ) != 0 &&
				( app.btl_moji_flg & 0x01000000 ) == 0 )
			{
				// When btl_com_dat is 3, the value passed is column 1 of the item_effect_no_tbl
				// row for the selected held item (have_item_list[itemIdx]). Otherwise the skill
				// tables are used.
				if( app.btl_com_dat == 3 )
				{
					skill_target_name_draw( app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
				}
				else
				{
					// When the character at the head of the action queue has flag 0x00200000 and
					// the phase is 6 or 7, 0 is passed instead of column 3 of the current skill's
					// skill_data_tbl row.
					if( ( app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x00200000 ) != 0 &&
						( app.btl_pha == 7 || app.btl_pha == 6 ) )
					{
						skill_target_name_draw( app, 0 );
					} else {
						skill_target_name_draw( app, skill_data_tbl[app.skillIdxSta][3] );
					}
				}
			}

			// The countdown runs once per call. On reaching zero it is clamped at 0 and every
			// message flag is cleared, which also ends the target name and the indicator.
			app.moji_time--;
			if( app.moji_time <= 0 ) {
				app.moji_time = 0;
				app.btl_moji_flg = 0;
			}

			// 連戦時の説明文字を加速させる
			if( app.btl_auto_flg == true && !app.kaiwa_flg && !app.auto_moji_non_kasoku_flg && app.moji_time > 8 )
			{
				// In auto battle, outside conversation and unless acceleration is suppressed, the
				// remaining time is cut to 8. For example, 60 left becomes 8, so the message ends
				// 8 calls later. The cut happens after the decrement, so a value of 8 or less is
				// untouched.
				app.moji_time = 8;
			}

			// Flag 0x00020000 adds an indicator that moves up and down under the message.
			if( ( app.btl_moji_flg & 0x00020000 ) != 0 ) {

				ry = 95 - screen_ofy;
				// sysTim/4 % 5 gives an offset of 0..4 that changes every 4 ticks. For example,
				// sysTim 37 gives 9 % 5 = 4, so ry = 99 - screen_ofy.
				ry += app.sysTim / 4 % 5;
				// The indicator is drawn at x 850 with the bobbing y; screen_ofy keeps it aligned
				// with the shifted screen.
				draw_ptn_sub( app, 225, 850, ry, 70, KEY_DIR_ANA_ALL, 0 );
			}
		}
	}

	//
	// [01a]	戦闘ステータス初期化
	//
	private void btl_init( GameLib app )
	{
		// sp_idx and wk_idx are reused as loop indices by every loop below.
		int		sp_idx = 0, wk_idx = 0;

		// Resets every per-character slot from 0 to KEY_DIR_SC_UP-1. btl_chr_ptn, btl_chr_ptn_chg
		// and btl_chr_ptn_chg_req start at -1 and the stats start at 0, so btl_chr_make must fill
		// a slot before it is used.
		for( sp_idx = 0; sp_idx < KEY_DIR_SC_UP; sp_idx++ )
		{
			app.btl_chr_ptn[sp_idx] = -1;
			app.btl_chr_hp_max[sp_idx] = (int)(0);
			app.btl_chr_hp[sp_idx] = (int)(0);
			app.btl_chr_hp_write[sp_idx] = (int)(0);
			app.btl_chr_sp[sp_idx] = (int)(0);
			app.btl_chr_sp_write[sp_idx] = (int)(0);
			app.btl_chr_sp_max[sp_idx] = (int)(0);
			app.btl_chr_str[sp_idx] = (short)(0);
			app.btl_chr_str2[sp_idx] = (short)(0);
			app.btl_chr_atk2[sp_idx] = (short)(0);
			app.btl_chr_def[sp_idx] = (short)(0);
			app.btl_chr_def2[sp_idx] = (short)(0);
			app.btl_chr_agl[sp_idx] = (short)(0);
			app.btl_chr_agl2[sp_idx] = (short)(0);
			app.btl_chr_mnd[sp_idx] = (short)(0);
			app.btl_chr_mnd2[sp_idx] = (short)(0);
			app.btl_chr_mdef[sp_idx] = (short)(0);
			app.btl_chr_mdef2[sp_idx] = (short)(0);
			app.btl_chr_str_keep[sp_idx] = (short)(0);
			app.btl_chr_def_keep[sp_idx] = (short)(0);
			app.btl_chr_mnd_keep[sp_idx] = (short)(0);
			app.btl_chr_mdef_keep[sp_idx] = (short)(0);
			app.btl_chr_agl_keep[sp_idx] = (short)(0);
			app.btl_chr_stat[sp_idx] = (short)(0);
			app.btl_chr_size[sp_idx] = (short)(0);
			app.btl_chr_area[sp_idx] = (short)(0);
			app.btl_chr_pos[sp_idx] = (short)(0);
			app.btl_chr_ptn_chg[sp_idx] = (short)(-1);
			app.btl_act_que_time_cnt[sp_idx] = (short)(0);
			app.btl_act_que_tbl[sp_idx] = (short)(0);
			app.btl_chr_turn[sp_idx] = (short)(0);
			app.btl_ref_draw_time[sp_idx] = (sbyte)(0);
			app.btl_chr_vector[sp_idx] = (sbyte)(0);
			app.over_kill_num[sp_idx] = (short)(0);
			app.renkei_atk_chr_idx[sp_idx] = (sbyte)(0);
			app.btl_chr_lv[sp_idx] = (sbyte)(0);
			app.skl_count[sp_idx] = (int)(0);
			app.btl_chr_ptn_chg_req[sp_idx] = (sbyte)(-1);
			btl_chr_clear( app, sp_idx );
			// flg2 and flg3 are zeroed after btl_chr_clear, so they end at zero whatever that call
			// leaves in them.
			app.btl_chr_flg2[sp_idx] = (int)(0);
			app.btl_chr_flg3[sp_idx] = (int)(0);
			app.nor_atk_hit_flg[sp_idx] = (bool)(false);
			app.nor_atk_cri_flg[sp_idx] = (bool)(false);
			app.renkei_atk_hit_flg[sp_idx] = (bool)(false);
			app.renkei_atk_clr_flg[sp_idx] = (bool)(false);
			app.action_two_flg[sp_idx] = (bool)(false);
			app.btl_chr_drain_damage[sp_idx] = (int)(0);
			// Colour multipliers start at 1.0 on all three channels. btl_emy_model_set later
			// passes them to g3d_col_set_chr as the character's colour.
			app.btl_chr_col[sp_idx,0] = 1.0f;
			app.btl_chr_col[sp_idx,1] = 1.0f;
			app.btl_chr_col[sp_idx,2] = 1.0f;
			app.btl_up_damage[sp_idx] = 0;
			app.madmaddo_idx[sp_idx] = 0;
			app.btl_kaihi_flg[sp_idx] = false;
		}
		// Clears eight effect-object references of each kind, so the new battle holds no
		// GameObject from the last one.
		for( sp_idx = 0; sp_idx < 8; sp_idx++ )
		{
			app.btl_efe_obj_id[sp_idx] = null;
			app.btl_efe_obj_id_ijou[sp_idx] = null;
		}

		// For the six party slots, this clears level-up counters and animations in all four rows
		// and copies the formation from scr_hensu 269+i and 1050+i. btl_chr_make reads the
		// scr_hensu 1050 block again when it sets a party member's bp.
		for( sp_idx = 0; sp_idx < 6; sp_idx++ )
		{
			app.lvup_cnt[0][sp_idx] = 0;
			app.lvup_cnt[1][sp_idx] = 0;
			app.lvup_cnt[2][sp_idx] = 0;
			app.lvup_cnt[3][sp_idx] = 0;

			app.lvup_ani[0][sp_idx] = 0;
			app.lvup_ani[1][sp_idx] = 0;
			app.lvup_ani[2][sp_idx] = 0;
			app.lvup_ani[3][sp_idx] = 0;

			app.keep_chr_narabi[sp_idx] = (sbyte)app.scr_hensu[269 + sp_idx];
			app.keep_chr_tairetu[sp_idx] = (sbyte)app.scr_hensu[1050 + sp_idx];

			app.death_dam_req_flg[sp_idx] = false;

			app.brain_action_time[sp_idx] = 0;
			app.auto_brain_hosei_chk[sp_idx] = 0;
		}
		// 削除してはいけない変数
		for( sp_idx = 0; sp_idx < 4; sp_idx++ )
		{
			// All five btl_emy_skill entries of each of the four enemy slots start at -120.
			app.btl_emy_skill[sp_idx][0] = -120;
			app.btl_emy_skill[sp_idx][1] = -120;
			app.btl_emy_skill[sp_idx][2] = -120;
			app.btl_emy_skill[sp_idx][3] = -120;
			app.btl_emy_skill[sp_idx][4] = -120;
			app.btl_mst_skl_tbl_no[sp_idx] = (sbyte)(0);
			app.emy_req_use_item[sp_idx] = -1;
			app.btl_chr_death_turn[sp_idx] = (sbyte)(0);
			app.skill_fore_use_flg[sp_idx] = (sbyte)(0);
			app.tag_lock_idx[sp_idx] = (sbyte)(-1);
			app.btl_emy_atk_tag[sp_idx] = (int)(0);
			app.takara_spd[sp_idx] = (int)(0);
			app.takara_item_idx[sp_idx] = (sbyte)(-1);
			app.takara_kara_flg[sp_idx] = (bool)(false);
			app.dam_bar_write_flg[sp_idx] = (bool)(false);
			app.steal_end_chk[sp_idx][0] = (bool)(false);
			app.steal_end_chk[sp_idx][1] = (bool)(false);
			app.steal_end_chk[sp_idx][2] = (bool)(false);
			app.kibako_open_chr_flg[sp_idx] = (bool)(false);
			app.btl_mon_name[sp_idx] = string.Empty;
			app.keep_death_hp[sp_idx] = (int)(0);
			app.stat_icon_draw_time[sp_idx] = (int)(0);
			app.btl_efe_obj_id_emy[sp_idx] = null;

			// On a fresh battle (btl_retry_flg 0), the kept treasure index and empty flag are
			// reset. On a retry, the kept values carry over into the rematch.
			if( app.btl_retry_flg == 0 ) {
				app.takara_item_idx_kp[sp_idx] = (sbyte)(-1);
				app.takara_kara_flg_kp[sp_idx] = (bool)(false);
			}else{
				if( app.takara_item_idx_kp[sp_idx] == 381 /* 宝箱のカラ */ ) {
					/* バトルを再戦したら宝箱は中身が残っているように見える */
					app.takara_item_idx_kp[sp_idx] = (sbyte)(0);
				}
			}
		}
		// エリアーに生存しているキャラは、-1で初期化
		for( sp_idx = 0; sp_idx < 9; sp_idx++ )
		{
			app.area_emy_idx_tbl[sp_idx] = (sbyte)(-1);
		}

		// コマ登録用の配列初期化
		for( sp_idx = 0; sp_idx < KEY_DIR_16; sp_idx++ )
		{
			// btbg_act_koma is cleared for KEY_DIR_16 entries.
			app.btbg_act_koma[sp_idx] = (sbyte)0;
		}
		// 戦闘最後に記述あり
		if( app.btl_retry_flg == 0 ) {
			// The boss glow effect references are cleared only on a fresh battle. On a retry they
			// keep whatever btl_emy_model_set found last time.
			app.lboss_gokou_id = null;
			app.lboss_gokou_id2 = null;
			for( sp_idx = 0; sp_idx < 10; sp_idx++ )
			{
				app.btl_efe_obj_id_tag[sp_idx] = null;
			}
		}
		for( sp_idx = 0; sp_idx < KEY_DIR_6; sp_idx++ )
		{
			for( wk_idx = 0; wk_idx < 4; wk_idx++ )
			{
				// Monster event counters and checks are cleared for four rows of KEY_DIR_6
				// entries.
				app.btl_mon_ev_cnt[wk_idx][sp_idx] = (int)(0);
				app.btl_mon_ev_chk[wk_idx][sp_idx] = (bool)(false);
			}
		}

		get_skill_tbl_clear( app );

		// monster_dat_tbl is zeroed for four monsters by KEY_DIR_8 columns.
		for( wk_idx = 0; wk_idx < KEY_DIR_8; wk_idx++ ) {
			for( sp_idx = 0; sp_idx < 4; sp_idx++ ) {
				app.monster_dat_tbl[sp_idx][wk_idx] = 0;
			}
		}

		// Resets all 4000 damage-request rows. Columns 0, 3 and 6 become -1, columns 2, 4, 5 and 7
		// become 0, and column 1 is not written here. req_dam_tbl_num returns to 0, and every
		// btl_tag_set_tbl entry and the first two fields of all seven btl_dam_moji entries become
		// -1.
		for( sp_idx = 0; sp_idx < 4000; sp_idx++ )
		{
			app.req_dam_tbl[sp_idx][0] 		= -1;
			app.req_dam_tbl_num[sp_idx] 	= 0;
			app.req_dam_tbl[sp_idx][2] 		= 0;
			app.req_dam_tbl[sp_idx][3] 		= -1;
			app.req_dam_tbl[sp_idx][6] 		= -1;
			app.req_dam_tbl[sp_idx][4] 		= 0;
			app.req_dam_tbl[sp_idx][5] 		= 0;
			app.req_dam_tbl[sp_idx][7] 		= 0;
			app.btl_tag_set_tbl[sp_idx] 	= -1;

			for( wk_idx = 0; wk_idx < 7; wk_idx++ )
			{
				app.btl_dam_moji[sp_idx][wk_idx][0]	=	-1;
				app.btl_dam_moji[sp_idx][wk_idx][1]	=	-1;
				app.btl_dam_moji[sp_idx][wk_idx][2]	=	0;
			}
		}

		for( sp_idx = 0; sp_idx < KEY_DIR_31; sp_idx++ )
		{
			app.btl_obj_ani_req[sp_idx] = null;
			// Each slot gets a new ObjAniReq, so no field from the previous battle survives.
			// obj_idx -1, wait 0 and an empty name are the starting values.
			app.btl_obj_ani_req[sp_idx] = new ObjAniReq();
			app.btl_obj_ani_req[sp_idx].obj_idx = (sbyte)-1;
			app.btl_obj_ani_req[sp_idx].mode = (sbyte)0;
			app.btl_obj_ani_req[sp_idx].wait = (short)0;
			app.btl_obj_ani_req[sp_idx].fade_time = (int)0;
			app.btl_obj_ani_req[sp_idx].ani_name = string.Empty;

			// The end-request tables for objects and characters get the same starting pattern: -1
			// in the first field and 0 in the rest.
			app.obj_ani_end_req_dat[sp_idx,0] = (sbyte)-1;
			app.obj_ani_end_req_dat[sp_idx,1] = (sbyte)0;
			app.obj_ani_end_req_name[sp_idx] = string.Empty;

			app.chr_ani_end_req[sp_idx,0] = (sbyte)-1;
			app.chr_ani_end_req[sp_idx,1] = (sbyte)0;
			app.chr_ani_end_req[sp_idx,2] = (sbyte)0;
		}
		// Alpha, colour and scale request tables are filled with -1 for KEY_DIR_16 characters.
		// btl_chr_scale_req2f gets zero vectors instead, because it holds Vector3 values.
		for( sp_idx = 0; sp_idx < KEY_DIR_16; sp_idx++ )
		{
			for( wk_idx = 0; wk_idx < 5; wk_idx++ )
			{
				app.btl_chr_alpha_req[sp_idx,wk_idx] = (short)-1;
			}
		}
		for( sp_idx = 0; sp_idx < KEY_DIR_16; sp_idx++ )
		{
			for( wk_idx = 0; wk_idx < 7; wk_idx++ )
			{
				app.btl_chr_color_req[sp_idx,wk_idx] = (sbyte)-1;
			}
		}
		for( sp_idx = 0; sp_idx < KEY_DIR_16; sp_idx++ )
		{
			for( wk_idx = 0; wk_idx < 6; wk_idx++ )
			{
				app.btl_chr_scale_req[sp_idx,wk_idx] = (sbyte)-1;
			}
		}
		for( sp_idx = 0; sp_idx < KEY_DIR_16; sp_idx++ )
		{
			for( wk_idx = 0; wk_idx < 4; wk_idx++ )
			{
				app.btl_chr_scale_req2[sp_idx,wk_idx] = (sbyte)-1;
			}
		}
		for( sp_idx = 0; sp_idx < KEY_DIR_16; sp_idx++ )
		{
			for( wk_idx = 0; wk_idx < 2; wk_idx++ )
			{
				app.btl_chr_scale_req2f[sp_idx,wk_idx] = UnityEngine.Vector3.zero;
			}
		}

		// 2D draw requests and move/rotate requests are reset, then the message log is emptied and
		// all effects are reset, so the first frame starts with nothing queued.
		draw_2d_req_init( app );
		mov_rol_req_reset( app );

		btl_msg_log_clear( app );
		efe_all_reset(0, 0);


		// req_sound[0] = -1 with req_sound[1] = 0 is the value set for no pending sound.
		app.req_sound[0] = -1;
		app.req_sound[1] = 0;
		// The counts go back to zero. btl_chr_make uses btl_chr_max as the next free slot, so
		// btl_init must run before the first btl_chr_make.
		app.btl_ply_max		= 0;
		app.btl_emy_max		= 0;
		app.btl_chr_max		= 0;
		app.btl_mst_max    = 0;
		app.btl_chr_death 	= 0;
		app.btl_ply_death 	= 0;
		app.btlemyTime		= 0;
		app.btlaniTime	 	= 0;
		app.btldeathTime	= 0;
		app.btl_moji_flg	= 0;
		app.btl_act_stn_time = 1;	// 余韻表示は次のルーチンまで有効
		app.btl_damage_point= 0;
		app.forward_cnt     = 0;
		app.back_cnt        = 0;
		app.other_flg       = 0;
		app.Attack_Target   = 0;

		app.get_item_cnt	= 0;			// 取得したアイテム数をカウント
		app.efe_draw_flg	= 0x0;
		app.battle_efe_idx  = -1;
		app.moji_time					= 0;
		app.dam_ani_time             	= 0;
		app.loop_exp_point              = 0;
		app.rare_percentage_up          = 0;
		shared_data.alpha_mode			= 0;
		app.dam_draw_position = 0;
		app.reflect_cnt						= 0;
		app.reflect_cnt_keep				= 0;
		app.btl_get_exp						= 0;
		app.btl_get_gold					= 0;
		app.btl_get_skill_point				= 0;
		app.btl_get_exp_bonus				=
		app.btl_get_gold_bonus				=
		app.btl_get_skill_point_bonus		= 0;

		app.keep_get_sp						= 0;
		app.skl_combo_num			= 0;
		app.skl_combo_draw_num		=
		app.skl_combo_draw_num_sub	= (short)0;

		// double_atk_death_time starts at -1 and atk_dam_late at 1, not 0.
		app.double_atk_death_time           = -1;
		app.atk_dam_late    			= 1;
		app.result_wait     			= 0;
		app.get_item_wait               = 0;
		app.btl_all_trun	            = 0;
		app.use_zoku_max	            = 0;

		shared_data.btl_scr_ofs_x          = 0;
		shared_data.btl_scr_ofs_spd        = 0;
		shared_data.btl_scr_ofs_x_sub      = 0;
		app.btl_scr_mode               = 0;
		app.keep_bgm_wait              = 0;
		app.get_bskill_num             = -1;

		app.tag_set_idx_max			= 0;
		app.dam_req_idx_max			= 0;
		app.draw_req_alpha          = 100;
		app.skl_combo_draw_num_max		= 0;
		app.result_phase				= 0;
		app.takara_op_ani_wait			= 0;
		app.takara_op_end				= false;

		app.btl_menu_flg				= false;
		app.btl_esc_flg					= ( app.scr_hensu[276] == 0 );	// a field encounter, not an event battle: it can be fled
		app.btl_all_esc_flg				= false;
		app.btl_end_flg					= false;

		app.ncall_flg           		= false;
		shared_data.back_shake          = 0;
		app.attack_hit_flg      		= false;
		app.draw_dam_num_chk    		= false;
		app.battle_flg          		= true;
		// Auto battle and its kept copy both start off, so btl_moji_disp does not shorten messages
		// at the start of a battle.
		app.btl_auto_flg_keep			= app.btl_auto_flg = false;
		app.battle_end_flg      		= false;
		shared_data.now_effect_draw_flg = 0;
		app.chr_move_flg        		= false;
		app.flash_req_flg       		= false;
		app.btl_ranaway_flg     		= false;
		app.btl_auto_flg_chg_chk_flg	= false;

		app.kaiwa_flg				= false;
		app.auto_moji_non_kasoku_flg= false;
		// The ambush and first-strike flags are reset only on a fresh battle, so a retry keeps
		// them.
		if( app.btl_retry_flg == 0 ) {
			app.fuiuchi_flg				= (bool)(false);
			app.sensei_flg          = false;
		}
		app.kakuri_chk_flg = false;
		app.act_chr_flg				= false;
		app.btl_result_flg          = false;
		app.res_bonus_end_flg		= false;
		app.btl_skl_msg_flg			= false;
		app.bcombo_ply_flg			= false;
		app.hoshoku_flg				= false;
		app.repeat_flg				= false;
		app.repeat_end_flg			= false;
		app.zenmetu_flg				= false;
		app.skill_eisyou_flg		= false;
		app.dam_ref_cnt				= 0;
		app.auto_lock_flg			= false;
		app.skill_dam_up_flg		= false;
		app.atk_critical_flg		= false;
		app.btl_turn_cnt			= 0;
		app.command_ini_wait_time	= 0;
		app.btl_act_chr_idx			= -1;
		app.ncall_idx				= 0;
		app.btl_counter_use_idx		= -1;
		app.btl_emy_sum_damage		= 0;
		app.btl_skill_idx_bak		= -1;

		app.btl_exp_up_flg			= (bool)(false);				app.btl_exp_up_flg2			= (bool)(false);
		app.btl_gold_up_flg			= (bool)(false);				app.btl_gold_up_flg2		= (bool)(false);
		app.btl_sp_up_flg			= (bool)(false);				app.btl_sp_up_flg2			= (bool)(false);

		app.btl_emy_efe_idx			= -1;

		app.emy_draw_add_cnt		= 0;
		app.ambient_light_chg_tim	= 0;
		app.skl_effect_on			= false;
		app.boss_cam_flg			= false;
		app.bcombo_num_idx			= 0;
		app.btl_shouhi_agp_num		= 0;

		app.b_menu_act_time = app.b_menu_act_time_now = (sbyte)0;

		// This is the same field declared in this class, reached through GSYS.
		GSYS.emy_tex_png_flg		= false;
		app.effect_set_flg			= false;
		app.stan_button_draw_time	= 0;
		app.btl_total_dam			= (long)0;
		app.btl_toppa_klv			= (short)0;
		app.btl_get_kp				= 0;
		app.draw_stat_str_chg_tim	=
		app.emy_draw_stat_str_chg_tim = (sbyte)0;
		app.btl_high_total_dam2		= (long)0;
		app.btl_total_dam2			= (long)0;
		app.voice_req_dat			= (short)-1;
		app.voice_req_wait			= (short)0;
		app.auto_chg_wait			= (sbyte)0;
		app.rupi_dam_goukei			= (long)0;
		app.moshasu_chr_idx			= -1;
		app.com_set_selUse			= -1;
		app.com_set_area_check		= -1;
		app.scale_pow				= (sbyte)0;
		app.chr_hanten_reset_flg	= false;
		app.stan_moji_draw_flg		= false;
		app.stan_button_draw_flg	= false;
		app.non_tex_load_flg		= false;
		app.battle_kyousei_end_flg	= false;

		// The chained assignments set every named flag to false in one statement.
		app.resist_flg    = app.ijyou_fuyo_flg = app.non_escape_flg = false;
		app.stat_msg_set  = false;
		app.eizoku_doku_flg = app.eizoku_doku_msg_flg  =
		app.eizoku_virus_flg= app.eizoku_virus_msg_flg =
		app.eizoku_taida_flg= app.eizoku_taida_msg_flg =
		app.eizoku_hirou_flg= app.eizoku_hirou_msg_flg =
		app.kiri_msg_draw_flg = false;
		app.llboss_death_flg = false;
		app.btl_tw_flg_set = false;
		app.btl_shokai_chart_flg = false;
		app.exp_up_item_use = app.exp_up_item_use2 = app.sp_up_item_use =
		app.sp_up_item_use2 = app.gold_up_item_use = app.gold_up_item_use2 = app.gold_up_item_use2 = false;
		app.kuishibari_on_flg = app.kuishibari_chk = false;
		app.btl_admob_flg = 0;
	}

	//
	// [01b]	戦闘パーティ登録
	//
	private void btl_chr_make( GameLib app,
		int chr_flg, int hpmax, int hp, int spmax, int sp,
		int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn,
		int stat, int size, int area, int lv, int flg )
	{
		// The new character takes slot btl_chr_max, which is increased only at the end. chr_flg 0
		// counts the character as party and any other value as enemy. Enemy object slots are
		// computed as idx - btl_ply_max, so they come out 0-based only when every party member is
		// registered before the first enemy.
		int		btl_chr_idx = app.btl_chr_max;
		int		area2;

		if( chr_flg == 0 )
			app.btl_ply_max++;
		else
			app.btl_emy_max++;

		// Lower bounds keep each stat at least 1. def is replaced only when it is exactly 0, while
		// the others are replaced when 0 or below.
		if( agl<= 0 ) agl = 1;
		if( str<= 0 ) str = 1;
		if( def== 0 ) def = 1;
		if( vit<= 0 ) vit = 1;
		if( mnd<= 0 ) mnd = 1;
		if( mdef<= 0 ) mdef = 1;

		// The upper bound of 32000 keeps the later casts to short inside the short range of up to
		// 32767.
		if( agl >= 32000 ) agl = 32000;
		if( str >= 32000 ) str = 32000;
		if( def >= 32000 ) def = 32000;
		if( vit >= 32000 ) vit = 32000;
		if( mnd >= 32000 ) mnd = 32000;
		if( mdef >= 32000 ) mdef = 32000;

		// HP and HP max are capped at 99999999 and SP at 32000; neither HP nor SP has a lower
		// bound here.
		if( hpmax >= 99999999 ) hpmax = 99999999;
		if( hp >= 99999999 ) hp = 99999999;
		if( spmax >= 32000 ) spmax = 32000;
		if( sp >= 32000 ) sp = 32000;

		app.btl_chr_ptn[btl_chr_idx] = ptn;
		app.btl_chr_hp_max[btl_chr_idx] = hpmax;
		app.btl_chr_hp[btl_chr_idx] = hp;
		app.btl_chr_hp_write[btl_chr_idx] = hp;
		app.btl_chr_sp_max[btl_chr_idx] = spmax;
		app.btl_chr_sp[btl_chr_idx] = sp;
		app.btl_chr_sp_write[btl_chr_idx] = sp;
		app.btl_chr_str[btl_chr_idx] = (short)str;
		app.btl_chr_str2[btl_chr_idx] = (short)str2;
		app.btl_chr_def[btl_chr_idx] = (short)def;
		app.btl_chr_vit[btl_chr_idx] = (short)vit;
		app.btl_chr_mnd[btl_chr_idx] = (short)mnd;
		app.btl_chr_mdef[btl_chr_idx] = (short)mdef;
		app.btl_chr_agl[btl_chr_idx] = (short)agl;
		// The keep fields store the clamped base stats as they are at registration.
		app.btl_chr_str_keep[btl_chr_idx]	= app.btl_chr_str[btl_chr_idx];		// 基本ステータス保存
		app.btl_chr_def_keep[btl_chr_idx]	= app.btl_chr_def[btl_chr_idx];
		app.btl_chr_mnd_keep[btl_chr_idx]	= app.btl_chr_mnd[btl_chr_idx];
		app.btl_chr_mdef_keep[btl_chr_idx]	= app.btl_chr_mdef[btl_chr_idx];
		app.btl_chr_agl_keep[btl_chr_idx]	= app.btl_chr_agl[btl_chr_idx];
		app.btl_chr_size[btl_chr_idx] = (short)size;
		app.btl_chr_area[btl_chr_idx] = (short)area;
		app.btl_chr_lv[btl_chr_idx] = (sbyte)lv;
		// btl_chr_clear is called before stat is stored, so the stat passed in is the value that
		// remains.
		btl_chr_clear( app, btl_chr_idx );
		app.btl_chr_stat[btl_chr_idx] = (short)stat;
		// img packs the colour in bits 8..15 and the image in bits 0..7. For example, 0x0312 gives
		// image 0x12 = 18 and colour 3. A negative img sets the image to -1 and stores img itself
		// as the image index.
		app.btl_chr_img_no[btl_chr_idx] = (short)((img < 0) ? -1 : (img & 0xff));
		app.btl_chr_col_no[btl_chr_idx] = (short)((img >>8) & 0xff);
		if( img < 0 )
			app.btl_chr_img_idx[btl_chr_idx]=(short)img;
		else if( app.btl_short_cut_num < KEY_DIR_2 )
		{
			// When btl_short_cut_num is below KEY_DIR_2, an image slot is assigned, the pattern
			// becomes 683 + (image index - KEY_DIR_9), and the 3D model is built.
			app.btl_chr_img_idx[btl_chr_idx] = btl_chr_img_set( app, img, 0, btl_chr_idx );
			app.btl_chr_ptn[btl_chr_idx] = (short)(683 +(app.btl_chr_img_idx[btl_chr_idx]-KEY_DIR_9));
			btl_emy_model_set( app, btl_chr_idx, area, flg );
		}

		// area2 indexes btl_chr_cen_pos_tbl. For enemies it can move to another block: an enemy in
		// area 7 with model size 2 gets 7-6+24 = 25. Row 25 holds {480,200}, the same point as row
		// 7, and sizes 1 (row 16) and 8 (row 43) give that point too.
		area2 = area;
		if( chr_flg != 0 ) {

			// Enemy hit box width and height come from btl_mon_size_tbl by image number. Images
			// without their own entry get the default 70x114.
			app.btl_chr_width[btl_chr_idx] = btl_mon_size_tbl[app.btl_chr_img_no[btl_chr_idx]][0];
			app.btl_chr_height[btl_chr_idx] = btl_mon_size_tbl[app.btl_chr_img_no[btl_chr_idx]][1];
			app.btl_chr_pos_ofsz[btl_chr_idx] = 0.0f;

			switch( btl_mon_model_size[app.btl_chr_img_no[btl_chr_idx]] )
			{
				case 1:
					area2 = (int)(area2 - 6 + 15);
					break;
				case 4:
				case 6:
				case 2:
					area2 = (int)(area2 - 6 + 24);
					break;
				case 8:
					area2 = (int)(area2 - 6 + 42);
					break;
			}
		} else {
			// Party members always use 70x114.
			app.btl_chr_width[btl_chr_idx] = 70;
			app.btl_chr_height[btl_chr_idx] = 114;
			app.btl_chr_pos_ofsz[btl_chr_idx] = 0.0f;
			// When the formation value read through scr_hensu 1050 is below 6, it selects an entry
			// from scr_hensu 800 upward as this member's shown bp; otherwise bp is 0.
			if( app.scr_hensu[1050+app.btl_chr_area[area]] < 6 )
				app.btl_chr_bp_write[btl_chr_idx] = app.scr_hensu[800+app.scr_hensu[1050+app.btl_chr_area[area]]];
			else
				app.btl_chr_bp_write[btl_chr_idx] = 0;
		}

		// 最初の処理
		if( chr_flg == 0 ) {
			// For party members the bottom is the centre plus half the height. For example, area 0
			// gives centre (320,470) and down_y 470+57 = 527. top_y is set only for enemies.
			app.btl_chr_down_x[btl_chr_idx] = (short)btl_chr_cen_pos_tbl[area2][0];
			app.btl_chr_down_y[btl_chr_idx] = (short)(btl_chr_cen_pos_tbl[area2][1] + (app.btl_chr_height[btl_chr_idx]>>1));
			app.btl_chr_cen_x[btl_chr_idx] = (short)btl_chr_cen_pos_tbl[area2][0];
			app.btl_chr_cen_y[btl_chr_idx] = (short)btl_chr_cen_pos_tbl[area2][1];
		} else {
			app.btl_chr_down_x[btl_chr_idx] = (short)btl_chr_cen_pos_tbl[area2][0];
			// For enemies, half the height is scaled by emy_draw_rate_get as a percentage. For
			// example, height 114 at rate 150 gives 57*150/100 = 85, so at row {480,200} down_y is
			// 285 and top_y is 115.
			app.btl_chr_down_y[btl_chr_idx] = (short)( btl_chr_cen_pos_tbl[area2][1] + ((app.btl_chr_height[btl_chr_idx]>>1) * emy_draw_rate_get( app, btl_chr_idx ) / 100));
			app.btl_chr_top_y[btl_chr_idx] = (short)( btl_chr_cen_pos_tbl[area2][1] - ((app.btl_chr_height[btl_chr_idx]>>1) * emy_draw_rate_get( app, btl_chr_idx ) / 100));
			app.btl_chr_cen_x[btl_chr_idx] = (short)btl_chr_cen_pos_tbl[area2][0];
			app.btl_chr_cen_y[btl_chr_idx] = (short)btl_chr_cen_pos_tbl[area2][1];
		}
		app.btl_chr_max ++;
	}

	//----------------------------------------------------------------------
	// [01b2]	３Ｄモンスター
	//----------------------------------------------------------------------
	// 第３形態法変チェック
	private int btl_boss_tex_chg_emy_chk( GameLib app, int img_no, int col_no )
	{
		int	i,num,m_id,c_id;
		int	res= 0;

		// Returns 1 on the first entry whose low byte matches img_no and whose high byte matches
		// col_no, and 0 otherwise, including when the table is empty.
		num = boss_tex_chg_monster.Length;
		for(i=0; i<num ;i++) {
			// A negative entry gives -1 for the image part, so it can match only an img_no of -1.
			m_id = boss_tex_chg_monster[i] < 0 ? -1 : boss_tex_chg_monster[i] & 0xff;
			c_id = ( boss_tex_chg_monster[i] >>8) & 0xff;
			if( m_id == img_no && c_id == col_no) {
				res = 1;
				break;
			}
		}
		return res;
	}
	// カチン系テクスチャ変更モンスターチェック
	private int btl_kachin_tex_chg_emy_chk( GameLib app, int img_no, int col_no )
	{
		int	i,num,m_id,c_id;
		int	res= 0;

		// The table is read as pairs, so the count is Length/2 and an odd last element is ignored.
		num = kachin_tex_chg_monster.Length/2;
		for(i=0; i<num ;i++) {
			m_id = kachin_tex_chg_monster[i*2] < 0 ? -1 : kachin_tex_chg_monster[i*2] & 0xff;
			c_id = ( kachin_tex_chg_monster[i*2] >>8) & 0xff;
			if( m_id == img_no && c_id == col_no) {
				// Returns the texture value of the first matching pair. A match whose texture is 0
				// looks the same as no match to btl_emy_model_set.
				res = kachin_tex_chg_monster[i*2+1];
				break;
			}
		}
		return res;
	}
	// [01b3] モンスターモデルセット
	private void btl_emy_model_set( GameLib app, int idx, int area, int flg )
	{
		int 	i, wk;

		// 頼子ハロ用モデル
		if( ( app.btl_chr_flg2[idx] & 0x8000000 ) != 0 ) {
			// With flag 0x8000000, the texture comes from the kachin table, or KEY_DIR_13 when
			// that gives 0. idx - btl_ply_max and area - 6 turn the slot and area into 0-based
			// enemy numbers.
			if( ( wk = btl_kachin_tex_chg_emy_chk( app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx] ) ) != 0 ) {
				btl_mon_fbx_road( app, app.btl_chr_img_no[idx], wk, idx - app.btl_ply_max , area - 6 );
			} else {
				btl_mon_fbx_road( app, app.btl_chr_img_no[idx], KEY_DIR_13, idx - app.btl_ply_max , area - 6 );
			}
		}
		// 第３形態用モデル
		else if( ( app.btl_chr_flg2[idx] & 0x400000 ) != 0 && btl_boss_tex_chg_emy_chk( app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx] ) != 0)
		{
			// The third-form model resets the colour to white before g3d_col_set_chr below applies
			// it.
			app.btl_chr_col[idx,0] = 1.0f;
			app.btl_chr_col[idx,1] = 1.0f;
			app.btl_chr_col[idx,2] = 1.0f;
			btl_mon_fbx_road( app, app.btl_chr_img_no[idx], KEY_DIR_14, idx - app.btl_ply_max, area - 6 );
		} else
			btl_mon_fbx_road( app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx], idx - app.btl_ply_max , area - 6 );

		// シャドー
		if( app.scr_hensu[317] != 166 && app.scr_hensu[317] != 171 && ( !app.shadow_use_flg ) ) {
			// A shadow object 126+n is loaded for enemy n unless scr_hensu[317] is 166 or 171 or
			// shadow_use_flg is set. It is then made a child of the enemy's object 9+n.
			GSYS.fbx_data_read( 126 + (idx - app.btl_ply_max), "cha/S" );
			// 消える事があるので毎回親子関係設定
			GSYS.obj_parent_set( 9 + (idx - app.btl_ply_max), 126 + (idx - app.btl_ply_max), "shadow" );
		}

		// 環境光設定
		g3d_col_set_chr( app,
			app.btl_chr_area[idx],
			app.btl_chr_col[idx,0],
			app.btl_chr_col[idx,1],
			app.btl_chr_col[idx,2],
			1.0f,0 );

		// Automatic playback is turned off and animation 0 is stopped, so layers can be set before
		// playback starts again further down.
		if( GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ] != null )
		{
			GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ].GetComponent<UnityEngine.Animation>().playAutomatically = false;
			GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ].GetComponent<UnityEngine.Animation>().Stop( anime_name_tbl[0] );
		}

		// エフェクトレイヤー設定
		if( GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ] != null ) {
			// btl_mon_atk_efe_dat holds three entries per image. When the third one is nonzero,
			// all five animations get layers from emy_anime_layer_tbl2; otherwise only the first
			// two get layers from emy_anime_layer_tbl.
			if( btl_mon_atk_efe_dat[app.btl_chr_img_no[idx]*3+2] != 0 ) {
			for( i=0; i<5; i++ ) {
				GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ].GetComponent<UnityEngine.Animation>()[ emy_anime_name_tbl[i] ].layer
					= emy_anime_layer_tbl2[i];
				}
			} else {
				for( i=0; i<2; i++ ) {
					GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ].GetComponent<UnityEngine.Animation>()[ emy_anime_name_tbl[i] ].layer
						= emy_anime_layer_tbl[i];
				}
			}
			if( ( flg & 0x4100 ) != 0 ) {		// レイヤー低い方になおす
				// Any flg bit in 0x4100 moves animations 2 and 3 to layer emy_anime_layer_tbl[1],
				// which is 1.
				GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ].GetComponent<UnityEngine.Animation>()[ emy_anime_name_tbl[2] ].layer = emy_anime_layer_tbl[1];
				GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ].GetComponent<UnityEngine.Animation>()[ emy_anime_name_tbl[3] ].layer = emy_anime_layer_tbl[1];
			}
		}

		// 第３形態エフェクト
		if( (app.scr_hensu[317] >= 65 && app.scr_hensu[317] <= 69)
			|| app.scr_hensu[317] == 177){

			// The effect number is 701 when scr_hensu[317] is 177, and otherwise 444 + (value -
			// 65). For example, 67 gives 446 and the tag name "efe_wait446".
			if(app.scr_hensu[317] == 177){
				wk = 701;
			}else{
				wk = (444 + (app.scr_hensu[317]-65));
			}
			/* エフェクトファイルタグ名 */
			string tag_name_str = (("efe_wait") + (wk));

			// efe_pos is in hundredths, so it is divided by 100 for world units, with y fixed at
			// 0.4.
			efe_pos_set( app, app.btl_act_que_tbl[0], 1 );
			// The now_act_* fields are pointed at this enemy's object, its animation 0, its
			// position and its scale before the particle is created.
			now_act_ply_obj_idx = (byte)( 9 + (idx - app.btl_ply_max) );
			now_act_ply_obj = GSYS.cobj_data_obj[9 + (idx - app.btl_ply_max)];
			now_ply_motion_name = emy_anime_name_tbl[0];
			now_act_ply_pos = new UnityEngine.Vector3( (float)(app.efe_pos[0]/100.0f),
				0.4f,
				(float)(app.efe_pos[2]/100.0f) );
			now_act_ply_scale = new UnityEngine.Vector3( app.btl_chr_scale[idx,0],
				app.btl_chr_scale[idx,1],
				app.btl_chr_scale[idx,2] );

			efe_particle_set( wk, (float)(app.efe_pos[0]/100.0f), 0.4f, (float)(app.efe_pos[2]/100.0f),
				0.0f, 1.0f, 1.0f, 0.0f, new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f ), new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f ), tag_name_str);

			// The particle is spawned under the tag name and then looked up by that name to keep a
			// reference. btl_init clears this reference only on a fresh battle.
			app.lboss_gokou_id = UnityEngine.GameObject.Find( tag_name_str );

			// 最終（４形態に変身する）
			if(app.scr_hensu[317] == 177){
				// When scr_hensu[317] is 177, a second effect is spawned, 701+1 = 702
				// ("efe_wait702"), and kept in lboss_gokou_id2.
				wk += 1;

				/* エフェクトファイルタグ名 */
				tag_name_str = (("efe_wait" + wk));

				efe_particle_set( wk, (float)(app.efe_pos[0]/100.0f), 0.4f, (float)(app.efe_pos[2]/100.0f),
				0.0f, 1.0f, 1.0f, 0.0f, new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f ), new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f ), tag_name_str);

				app.lboss_gokou_id2 = UnityEngine.GameObject.Find( tag_name_str );
			}
		}

		if( GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ] != null ) {
			// Animation 0 starts only after the layers and effects are set up.
			GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ].GetComponent<UnityEngine.Animation>().Play( emy_anime_name_tbl[0] );
		}

		if( GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ] != null ) {

			UnityEngine.AnimationState _state;
			_state = GSYS.cobj_data_obj[ 9 + (idx - app.btl_ply_max) ].GetComponent<UnityEngine.Animation>()[ emy_anime_name_tbl[ 0 ]];
			// The start time of animation 0 is set to srnd % KEY_DIR_6 hundredths of a second, so
			// enemies loaded together do not start that animation at the same point.
			_state.time = (float)( srnd(app) % KEY_DIR_6 ) / 100.0f;
		}
	}
}
