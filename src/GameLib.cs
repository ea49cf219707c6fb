public partial class gameSystem
{
    public partial class GameLib
    {
        /************************************************/
		/* 変数 */
		/************************************************/
		public sbyte lock_flg;
		/// <summary>
		/// Apart from the four result multipliers (get_exp_late and its kin, 1) and menu_flick_jump_idx
		/// (-1, no jump), no field in this file
		/// has an initializer, so at allocation each one holds its type's default: 0, false, '\0' or null. Every field is a public mutable field with no range
		/// check, so any caller can store any value the type allows. Strings start null:
		/// concatenation treats null as empty, but member access such as Length throws
		/// NullReferenceException until a value is assigned.
		/// </summary>
		public string num_str_buff;
		/// <summary>
		/// A short holds -32768 to 32767. C# arithmetic promotes short operands to int, so
		/// next_not_flip_cnt = next_not_flip_cnt + 1 does not compile without a (short) cast, while
		/// ++ and += cast back implicitly. In an unchecked context, 32767 + 1 stored back becomes
		/// -32768. The same promotion and wrap apply to every short field below. not_flip_cnt,
		/// declared further down, is separate storage with its own value.
		/// </summary>
		public  short next_not_flip_cnt;
		public string str_buff;
		/// <summary>
		/// key and the joy* fields are long, so a stored bit mask keeps all 64 bits. A shift whose
		/// left operand is an int uses only the low five bits of the count. For example, 1 &lt;&lt;
		/// 40 shifts by 40 mod 32 = 8 and gives 256, so reaching a bit above 31 needs a long
		/// operand such as 1L &lt;&lt; 40. Reading one of these longs into an int needs a cast that
		/// drops the high 32 bits.
		/// </summary>
		public long key;
		public long joy_chk;
		public long joy_memo;
		public long joyCnt;
		public long joyCntPad;
		public long joyCntPadCnt;
		public long joyPad;
		public long joySripKey;
		public long joy_mem;
		public int _not_key_cnt;
		/// <summary>
		/// _joyOld and joyOld, declared further down, are two independent long fields despite the
		/// near-identical names. Writing one leaves the other untouched, so a read through the
		/// other spelling returns whatever was last stored there, which is 0 on a new object.
		/// </summary>
		public long _joyOld;
		public int fontHeight;
		public int fonty;
		/// <summary>
		/// endFlg (int) and game_end_flg (byte, below) are unrelated storage, and setting one does
		/// not change the other.
		/// </summary>
		public int endFlg;
		public int _cur_before;
		public int menu_one_select_cnt;
		/// <summary>
		/// _offwidth and _offheight are distinct from offWidth and offHeight declared later. The
		/// exact spelling decides which storage a read or write reaches, and all four start at 0.
		/// </summary>
		public int _offwidth;
		public int _offheight;
		public int bold_flg;
		public int bold_col;
		public int bold_flg_type;
		/// <summary>
		/// width and height start at 0, so integer division by either before assignment throws
		/// DivideByZeroException; the same division in float gives Infinity or NaN. A product of
		/// two ints beyond 2147483647 wraps in an unchecked context: 50000 * 50000 is 2500000000,
		/// which wraps to -1794967296.
		/// </summary>
		public int width;
		
		public int height;
		public int _sensor_pause_flg;
		/// <summary>
		/// _pause_flg, Pause_flg, key_pause_flg and btl_pause_flg are four separate fields of types
		/// int, int, sbyte and int. Nothing declared here links them, so each keeps only what is
		/// written to it directly.
		/// </summary>
		public int _pause_flg;
		public long srnd_num;
		public long srnd2_num;
		public int vib_cnt;
		/// <summary>
		/// A byte holds 0 to 255 and is unsigned. Decrementing 0 with -- (or assigning 0 - 1
		/// through a cast) yields 255 in an unchecked context, and 255 + 1 stored back yields 0.
		/// This range and wrap apply to every byte field below.
		/// </summary>
		public byte game_end_flg;
		public byte end_idx;
		public int scr_msg_draw_chk;
		public int scr_msg_record;
		public string keep_scr_name;
		public  short scr_keep_msg_idx;
		public  short scr_keep_msg_idx2;
		public int key_zero_cnt;
		public int key_zero_cnt_time;
		public int spc_key_zero_cnt_time;
		public int not_key_zero_cnt_time;
		public int scr_msg_draw_cnt;
		public int scr_msg_draw_cnt_old;
		public int not_scr_msg_draw_cnt;
		public int scr_msg_draw_flg_cnt;
		public int scr_msg_draw_flg_cnt_max;
		public byte rireki_disp_flg;
		public  short jewel_type_sizex;
		public  short jewel_type_sizey;
		public byte jewel_type_rotate;
		public byte jewel_type_idx;
		public  short jewel_type_base_x;
		public  short jewel_sel_no;
		public  short jewel_sel_pos;
		public byte jewel_drag_flg;
		public  short jewel_drag_pos_ofs;
		public  short hurts_size_x;
		public  short hurts_size_y;
		public long joyKeyOld;
		public long joy;
		public long joyTrg;
		public long joyAdd;
		public long joyAddTrg;
		public long joyAddOld;
		public long joy_wait;
		public  long joyOld;
		public long next_key_trg;
		public int mnuFlg;
		public int gamPha;
		public  short not_flip_cnt;
		public  short not_flip_cnt_w;
		public  short btl_ply_max;
		public byte reset_cnt;
		public int dialogFlg;
		public sbyte sys_key_req_hosei_flg;
		/// <summary>
		/// gamIniFlg, gamIniFlg2 and gamIniFlg3 are independent bools, and setting one leaves the
		/// other two as they were.
		/// </summary>
		public bool gamIniFlg;
		public bool gamIniFlg2;
		public bool gamIniFlg3;
		public long joyOffTrg;
		public long joyNowTrg;
		public long joyJustTrg;
		/// <summary>
		/// map_size_x, map_size_y and the other short sizes widen to int in arithmetic, so
		/// map_size_x * map_size_y is an int. For example, 300 * 300 = 90000 fits in an int, but a
		/// (short) cast of 90000 keeps only the low 16 bits and gives 24464.
		/// </summary>
		public  short map_size_x;
		public  short map_size_y;
		public  short map_put_size_x;
		public  short map_put_size_y;
		public  short map_cel_size;
		public  short map_cel_line_x;
		public  short mini_map_put_size_x;
		public  short mini_map_put_size_y;
		public  short mini_map_pos;
		public sbyte mini_map_wait;
		public  short map_emy_flg;
		public int map_rewrite_flg;
		public int now_def_cam_type;
		public int map_reload_flg;
		public int scr_tobi_flg;
		public int scr_loop_flg;
		public int scr_x;
		public int scr_y;
		public int snow_x;
		public int snow_y;
		public int view_mov_y;
		/// <summary>
		/// map_jamp_flg here is a bool, while map_jump_flg further down is an sbyte. The two
		/// spellings name different fields of different types, so true or false can be assigned
		/// only to this one, and the other takes numbers.
		/// </summary>
		public bool map_loop_worp_flg;
		public bool map_jamp_flg;
		public int scr_min_x;
		public int scr_min_y;
		public int scr_max_x;
		public int scr_max_y;
		public int scr_put_size_x;
		public int scr_put_size_y;
		public  short map_addx;
		public  short map_addy;
		public  short map_next_x;
		public  short map_next_y;
		/// <summary>
		/// An sbyte holds -128 to 127. map_mov_cnt++ at 127 wraps to -128 in an unchecked context,
		/// so a loop or comparison expecting a value above 127 can never see it. Sbyte operands
		/// promote to int in arithmetic, so assigning an expression back requires a cast. The same
		/// range holds for each sbyte field.
		/// </summary>
		public sbyte map_mov_cnt;
		public sbyte map_ask_flg;
		public int map_tim_cnt;
		public sbyte enco_chk_flg;
		public int scr_put_dot_size_x;
		public int scr_put_dot_size_y;
		public int scr_ofs_x;
		public int scr_ofs_y;
		public int btl_scr_mode;
		public int mini_scr_x;
		public int mini_scr_y;
		public int mini_scr_put_size_x;
		public int mini_scr_put_size_y;
		public int mini_scr_put_dot_size_x;
		public int mini_scr_put_dot_size_y;
		public int v2_scr_idx;
		public int v2_scr_chr;
		public sbyte scr_stop_cnt;
		public sbyte genFlg;
		public sbyte genFlg2;
		public sbyte delFlg;
		public int genCnt;
		public int genCnt2;
		/// <summary>
		/// ONKeyBuff, KeyBuff and UNKeyBuff are 32-bit ints, while key and the joy fields are long.
		/// Storing one of those longs here needs a cast that keeps only the low 32 bits. An int
		/// stored into a long widens with sign extension, so int -1 becomes long -1 with all 64
		/// bits set.
		/// </summary>
		public int ONKeyBuff;
		public int KeyBuff;
		public int UNKeyBuff;
		public  short draw_gage_flg;
		public  short draw_gage_len;
		/// <summary>
		/// _init_flg and init_flg (further down) are two separate int fields. Both start at 0, and
		/// a write to one is not seen through the other.
		/// </summary>
		public int _init_flg;
		public int sysTim;
		public int curTim;
		public int curTim2;
		/// <summary>
		/// gamMod, gamModNext and gamModBack are plain ints with no link between them. Assigning
		/// one does not update the others, so any copying among them happens only through explicit
		/// assignments elsewhere.
		/// </summary>
		public int gamMod;
		public int gamModNext;
		public int gamModBack;
		public int errNum;
		public int bk_gamPha;
		public int bk_bgm;
		public int bk_bgm2;
		public string _jump_url;
		public string _jump_url2;
		public bool btl_end_save_flg;
		public int mov_vec;
		public int mov_joy_old;
		/// <summary>
		/// joyCnt_cnt is an sbyte, unlike the long joyCnt. Storing joyCnt into it needs a cast that
		/// keeps only the low 8 bits as a signed value; for example, 300 becomes 44.
		/// </summary>
		public sbyte joyCnt_cnt;
		public int key_stat;
		public bool intFlg;
		public bool _intEve;
		public int now_col;
		public int huti_col;
		public int shadow_col;
		public int paint_flg;
		public int paint_mode;
		public bool now_not_flip_flg;
		public int Pause_flg;
		public int ret_title;
		public sbyte paint_sub_flg;
		public sbyte spr_trew_flg;
		public sbyte key_pause_flg;
		public sbyte quick_save_flg;
		public sbyte quick_save_cansel;
		public sbyte dialog_disp_flg;
		public int btl_pause_flg;
		public int dia_sub_str_col_num;
		public int dia_str_col_num;
		public int diaTim;
		/// <summary>
		/// selNum and each bk_-prefixed counterpart (bk_selNum, bk_selMax, bk_selVec, bk_selXlen,
		/// bk_selLoopMode) are independent ints of the same type. A value moves between a pair only
		/// through an explicit assignment.
		/// </summary>
		public int selNum;
		public int bk_selNum;
		public int selMax;
		public int bk_selMax;
		public int selVec;
		public int bk_selVec;
		public int selXlen;
		public int bk_selXlen;
		public int selLoopMode;
		public int bk_selLoopMode;
		public int selOpt;
		public int selOptSta;
		public int menu_sel;
		public byte farm_efe_set;
		public int snd_wait;
		public int pause_bgm_flg;
		public int vib_time_cnt;
		public int offWidth;
		public int offHeight;
		/// <summary>
		/// startGameTime and suspendTime are long, and the difference of two longs is also a long.
		/// Assigning such a difference to an int field needs a cast that keeps only the low 32
		/// bits; for example, 4294967297 becomes 1.
		/// </summary>
		public long startGameTime;
		public long suspendTime;
		public bool snow_btl_map_flg;
		/// <summary>
		/// Vector3 is a struct, so snow_cam_pos is never null; with no initializer it holds (0, 0,
		/// 0). Because this is a field, snow_cam_pos.x = 1 writes the field in place. Changing a
		/// copy read into a local leaves the field unchanged.
		/// </summary>
		public UnityEngine.Vector3 snow_cam_pos;
		/// <summary>
		/// draw_tex_scale is an int that starts at 0. Used as an integer divisor before assignment,
		/// it throws DivideByZeroException, as described for width.
		/// </summary>
		public int draw_tex_scale;
		public sbyte taiken_save_flg;
		public int sftKeyChg;
		public int sftKeyNum;
		public int sftKeyChg2;
		public int sftKeyNum2;
		public int bk_sftKeyChg;
		public int bk_sftKeyChg2;
		public sbyte shpFlg;
		public sbyte datLodFlg;
		public sbyte ttlDsp;
		public bool cut_cen_data_flg;
		public sbyte cut_cancel_flg;
		public bool map_op_del_flg;
		public sbyte get_res_mode;
		public sbyte get_res_mode_idx;
		public int efe_draw_time;
		public int efe_draw_st_time;
		public int efe_draw_flg;
		public int efe_draw_spd;
		public int efe_draw_next_bg;
		public int efe_draw_key_wait;
		public  short map_effect_mode;
		public  short draw_req_alpha;
		public int credit_timer;
		public int credit_idx;
		public sbyte credit_img_idx;
		public sbyte credit_img_idx2;
		public int mapNum;
		public int fldNum;
		public int plaNum;
		public sbyte proPha;
		public  short pro_fill_ht;
		public  short pro_str_idx;
		public int shop_all_price;
		public sbyte datIni;
		public string semi_auto_msg;
		public string kp_semi_auto_msg;
		public  short have_item_list_max;
		public  short have_item_list_max2;
		public  short now_list_cnt_max;
		public sbyte continue_flg;
		public sbyte con_mst_flg;
		public sbyte worpFlg;
		public int worpPosX;
		public int worpPosY;
		public int worpPosZ;
		public sbyte worpMuki;
		public int worpMap;
		public sbyte worpWalk;
		public sbyte map_worp_cnt;
		public sbyte map_worp_make_flg;
		public sbyte help_idx;
		public sbyte help_sub_idx;
		public  short help_idx_sta;
		public  short save_item_hp;
		public  short save_item_hp_max;
		public  short save_item_stat;
		public  short save_item_chr_idx;
		public sbyte clr_save_flg;
		public int scrn_width;
		public int scrn_height;
		public int k_skl_idx;
		public int bh_item_list_max;
		public sbyte btbg_kousei_tbl_idx;
		public  short input_chr_no;
		public  short name_input_idx;
		public  short name_input_mode;
		public  short name_input_end;
		public  short name_input_csr_x;
		public  short name_input_csr_y;
		public  short name_input_on_flg;
		public  short name_input_cnt;
		public sbyte name_input_end_chk;
		public sbyte efe_wait_pha;
		public sbyte efe_wait_worp_muki;
		public  short efe_wait_worp_x;
		public  short efe_wait_worp_y;
		public sbyte ply_stat_draw_flg;
		public sbyte gage_disp_flg;
		public bool atk_hit_draw_flg;
		public bool atk_hit_draw_flg2;
		public bool atk_hit_draw_flg_chk;
		public bool atk_hit_draw_flg_chk2;
		public sbyte koudou_nyuuryoku_idx;
		public sbyte camera_num;
		public int efe_cam_idx;
		public int efe_cam_time;
		public  short trans_mode;
		public int nearest_mode;
		public  short color_kye_mode;
		public int logo_idx;
		public int logo_cnt;
		public int fade_cnt;
		public bool fade_read_flg;
		public int sync_time;
		public int init_flg;
		public  short recordstore_err;
		public int crc_table_computed;
		public int gamPhaMem;
		public int debIdx;
		public int debExpFlg;
		public int debSklExpFlg;
		public int debBSklExpFlg;
		public int debBtlFlg;
		public int debGldNum;
		public int debBsklNum;
		public int debComIdx;
		public int debRituMax;
		public int debItemMax;
		/// <summary>
		/// logoTime is a float starting at 0f. Float division by it gives Infinity or NaN instead
		/// of throwing, and any comparison with NaN, including NaN == NaN, is false.
		/// </summary>
		public float logoTime;
		public int debIdxSta;
		public int player_walk_end_flg;
		public  short eveChrCnt;
		public  short eat_gem_no;
		public int pshChr;
		public  short scr_btl_field;
		public  short keep_btl_field;
		public sbyte keep_data_chk_start;
		public int btl_pha;
		public int ret_btl_pha_idx;
		public int btl_get_exp;
		public int btl_get_gold;
		public int btl_get_exp_bonus;
		public int btl_get_gold_bonus;
		public int btl_effect;
		public int skillIdxSta;
		public int learning_skill_no;
		public int learning_msg_wait;
		public int moji_time;
		public int dam_ani_time;
		public int btl_damage_point;
		public int all_damage_point;
		/// <summary>
		/// btl_total_dam, btl_total_dam2, btl_high_total_dam2 and rupi_dam_goukei are long, while
		/// btl_damage_point, all_damage_point and btl_damage_max are int. int + long evaluates as
		/// long, so sums kept here do not wrap at 2147483647. Copying one into an int field needs a
		/// cast that truncates to the low 32 bits.
		/// </summary>
		public long btl_total_dam;
		public long btl_total_dam2;
		public long btl_high_total_dam2;
		public long rupi_dam_goukei;
		public int btl_damage_max;
		public int btl_get_skill_point;
		public int btl_get_skill_point_bonus;
		public  short keep_get_sp;
		public  short nor_atk_num;
		public  short btl_mst_max;
		public  short Attack_Target;
		public  short keep_Target;
		public  short now_turn_chr;
		public  short btl_chr_death;
		public  short btl_ply_death;
		public  short btl_act_stn_time;
		public  short other_flg;
		public  short battle_efe_idx;
		public  short loop_exp_point;
		public  short rare_percentage_up;
		public sbyte cr_rnd_ofs;
		public  short speak_tbl_idx;
		public  short btl_shouhi_hp;
		public  short btl_shouhi_ep;
		public  short btl_all_trun;
		public  short result_ani_time;
		public  short get_bskill_num;
		public  short skl_combo_num;
		public  short skl_combo_draw_num;
		public  short skl_combo_draw_num_sub;
		public  short act_chr_idx;
		public  short dam_req_idx_max;
		public  short dam_req_idx_max_kp;
		public  short tag_set_idx_max;
		public  short skl_combo_draw_num_max;
		public  short dam_up_tag_idx;
		public  short stan_chk_dam_idx;
		public sbyte btl_acm_mov_wait;
		public bool blvup_efe_req_flg;
		public  short btl_toppa_klv;
		public  short btl_get_kp;
		public sbyte death_voi_wait;
		public sbyte btl_item_use_cnt;
		public sbyte kp_tag_lock_idx;
		public sbyte btl_over_kill_max;
		public sbyte keep_atk_wait;
		public sbyte keep_snd_wait;
		public sbyte keep_act_chr_idx;
		public sbyte dam_req_idx;
		public  short btlaniTime;
		public  short btlaniTime2;
		public sbyte btlemyTime;
		public  short startbtlaniTime;
		public  short btldeathTime;
		public sbyte result_wait;
		public sbyte get_item_wait;
		public sbyte atk_btl_wait;
		public sbyte forward_cnt;
		public sbyte back_cnt;
		public sbyte get_item_cnt;
		public sbyte area_check;
		public sbyte com_set_area_check;
		public sbyte keep_ev_no;
		public sbyte keep_ev_chr;
		public sbyte result_phase;
		public sbyte btl_com_pha;
		public sbyte dam_draw_position;
		public sbyte double_atk_death_time;
		public sbyte reflect_cnt;
		public sbyte reflect_cnt_keep;
		/// <summary>
		/// atk_dam_late is an sbyte, but an expression that multiplies an int by it is computed in
		/// int. The product can therefore exceed 127 without wrapping as long as it is not stored
		/// back into an sbyte.
		/// </summary>
		public sbyte atk_dam_late;
		public  short efe_chk_cnt;
		public sbyte mov_chk_cnt;
		// Experience and gold multipliers of the result (late + late2 - 1); 1 is "x1", as a short-cut battle sets them.
		public sbyte get_exp_late = 1;
		/// <summary>
		/// These field initializers run on every construction before any constructor body. A new
		/// GameLib therefore reads 1 in all four multipliers while the neighbouring sbyte fields
		/// read 0. Each multiplier is an sbyte and is still limited to -128 to 127.
		/// </summary>
		public sbyte get_gold_late = 1;
		public sbyte get_exp_late2 = 1;
		public sbyte get_gold_late2 = 1;
		public sbyte damage_wait;
		public sbyte keep_bgm_no;
		public sbyte keep_bgm_wait;
		public sbyte bcombo_num_max;
		public sbyte bcombo_num_idx;
		public sbyte takara_num;
		public sbyte takara_op_ani_wait;
		public sbyte tag_area_draw_wait;
		public sbyte drop_item_msg_idx;
		public sbyte btl_menu_move_time;
		public sbyte btl_menu_move_set_time;
		public sbyte moshasu_chr_idx;
		public sbyte moshasu_chr_ebup;
		public bool exp_up_item_use;
		public bool exp_up_item_use2;
		public bool sp_up_item_use;
		public bool sp_up_item_use2;
		public bool gold_up_item_use;
		public bool gold_up_item_use2;
		public bool kuishibari_chk;
		public bool kuishibari_on_flg;
		public bool btl_menu_move_set_flg;
		public bool dcounter_end_flg;
		public bool dcounter_chk_flg;
		public bool brave_arts_use;
		public bool btl_sp_up_flg;
		public bool btl_gold_up_flg;
		public bool btl_exp_up_flg;
		public bool btl_sp_up_flg2;
		public bool btl_gold_up_flg2;
		public bool btl_exp_up_flg2;
		public bool takara_op_end;
		public bool skl_combo_num_flg;
		public bool attack_hit_flg;
		public bool btl_end_flg;
		public bool ncall_flg;
		public bool effect_draw_end;
		public bool btl_menu_flg;
		public bool btl_esc_flg;
		public bool dam_non_hendou;
		public bool btl_all_esc_flg;
		public bool draw_dam_num_chk;
		public bool battle_flg;
		public bool jskl_set_flg;
		public bool btl_auto_flg;
		public bool btl_auto_flg_keep;
		public bool battle_end_flg;
		public bool btl_auto_chg_flg;
		public bool skl_death_set_flg;
		public bool ouen_flg;
		public bool ouen_flg2;
		/// <summary>
		/// kakin_save_flg is an int among bool neighbours. It takes numeric values, and C# will not
		/// accept it directly as an if condition; it needs a comparison such as != 0.
		/// </summary>
		public int kakin_save_flg;
		public bool dram_draw_flg;
		public bool chr_move_flg;
		public bool flash_req_flg;
		public bool btl_ranaway_flg;
		public bool btl_auto_flg_chg_chk_flg;
		public bool result_start_flg;
		public bool kaiwa_flg;
		public bool auto_moji_non_kasoku_flg;
		public bool inferno_flg;
		public bool d_dnt_chk;
		public bool draw_name_flg;
		public bool esc_win_flg;
		public bool death_set_flg;
		public bool kakure_end_flg;
		public bool emy_attack_flg;
		public bool non_act_flg;
		public bool mahi_sleep_flg;
		public bool sensei_flg;
		public bool fuiuchi_flg;
		public bool boss_cam_flg;
		public bool effect_set_flg;
		public bool chr_hanten_reset_flg;
		public bool dam_limit_flg;
		public bool hinshi_hit_flg;
		public bool kabau_flg;
		public bool dam_ref_flg;
		public bool atk_auto_flg;
		public bool kakuri_chk_flg;
		public bool ran_dam_flg;
		public bool nor_atk_heel_flg;
		public bool tag_set_flg;
		public bool win_ret_ani_flg;
		public bool nakama_kougeki_flg;
		public bool btl_result_flg;
		public bool res_bonus_end_flg;
		public bool act_chr_flg;
		public bool bcombo_ply_flg;
		public bool hoshoku_flg;
		public bool semi_auto_flg;
		public bool repeat_flg;
		public bool repeat_end_flg;
		public bool trust_skill_flg;
		public bool she_hit_flg;
		public bool she_miss_flg;
		public bool jyogai_flg;
		public bool zenmetu_flg;
		public bool subsuteyu_flg;
		public bool skill_execute_flg;
		public bool skill_eisyou_flg;
		public bool non_pos_reset_flg;
		public bool auto_lock_flg;
		public bool btl_main_loop_flg;
		public bool skill_dam_up_flg;
		public bool atk_critical_flg;
		public sbyte steal_msg_idx;
		public sbyte steal_msg_draw_idx;
		public bool steal_msg_flg;
		public bool ijyou_fuyo_flg;
		public bool non_escape_flg;
		public bool stat_msg_set;
		public bool stat_wep_kouka_chk;
		public bool resist_flg;
		public sbyte btl_retry_flg;
		public bool kakin_makechisiki_flg;
		public sbyte kakin_mamechisiki_idx;
		public  short dam_ref_cnt;
		public  short btl_jinkei_type;
		public  short mamechisiki_idx;
		public  short btl_turn_cnt;
		public  short command_ini_wait_time;
		public  short ncall_idx;
		public int btl_moji_flg;
		public int btl_com_dat;
		public int btl_short_cut_num;
		public  short btl_chr_lv_ave;
		public  short btl_emy_max_lv;
		public int keep_skl_no;
		public byte ran_critical_flash_wait;
		/// <summary>
		/// GameObject derives from UnityEngine.Object, whose == and != are overloaded. After the
		/// object is destroyed, lboss_gokou_id == null is true even though the field still holds a
		/// reference. In contrast, ?., ?? and is null test only the raw reference and do not detect
		/// the destruction. The same holds for lboss_gokou_id2.
		/// </summary>
		public UnityEngine.GameObject lboss_gokou_id;
		public UnityEngine.GameObject lboss_gokou_id2;
		public  short use_zoku_max;
		public bool tuigeki_set_flg;
		public bool tap_key_select;
		public bool skl_effect_on;
		public bool trans_chg_flg;
		public byte ambient_light_chg_tim;
		public sbyte scale_pow;
		public  short btl_emy_max;
		public  short btl_chr_max;
		public sbyte dam_draw_num;
		public sbyte trans_action_time;
		public sbyte tuigeki_tag_keep_idx;
		public bool atk_tuigeki_flg;
		public sbyte keep_tuigeki_idx;
		public sbyte top_tag_idx;
		public  short atc_end_idx;
		public sbyte dam_req_num;
		public bool btl_efe_cam_roll_flg;
		public  short btl_in_voi_idx;
		public sbyte btl_voi_boss_idx;
		public  short voice_req_dat;
		public  short voice_req_wait;
		public  short btl_voi_boss_no;
		public bool btl_in_voi_req_flg;
		public sbyte fast_emy_num;
		public sbyte emy_iwa_num;
		public sbyte emy_takara_num;
		public sbyte leader_kouka;
		public  short btl_counter_use_idx;
		public int btl_emy_sum_damage;
		public  short btl_act_chr_idx;
		public  short btl_skill_idx_bak;
		public string btl_msg_log_tbl;
		public string btl_msg_log_tbl2;
		public string eat_gem_msg;
		public int btl_shouhi_agp_num;
		public  short btl_msg_log_time;
		public  short btl_msg_log_time2;
		public sbyte stan_button_draw_time;
		public bool turuhasi_flg;
		public bool btl_code_msg_draw_flg;
		public bool stan_moji_draw_flg;
		public bool stan_button_draw_flg;
		public bool non_tex_load_flg;
		public bool battle_kyousei_end_flg;
		public bool btl_skl_msg_flg;
		public bool rand_dam_req_flg;
		public bool big_emy_flg;
		public bool big_emy_flg2;
		public bool middle_emy_flg;
		public bool btl_in_boss_voi_flg;
		public bool atk_rot_req_flg;
		public bool eizoku_doku_flg;
		public bool eizoku_doku_msg_flg;
		public bool eizoku_virus_flg;
		public bool eizoku_virus_msg_flg;
		public bool eizoku_taida_flg;
		public bool eizoku_taida_msg_flg;
		public bool eizoku_hirou_flg;
		public bool eizoku_hirou_msg_flg;
		public bool kiri_msg_draw_flg;
		public bool kiri_kouka_set_flg;
		public bool llboss_death_flg;
		public bool btl_tw_flg_set;
		public bool btl_shokai_chart_flg;
		public sbyte wlong_emy_num;
		public sbyte btl_start_mov_wait;
		public sbyte btl_start_mov_time;
		public sbyte draw_stat_str_chg_tim;
		public sbyte emy_draw_stat_str_chg_tim;
		public sbyte moshasu_chg_idx;
		public sbyte moshasu_wait;
		public sbyte brave_efe_wait;
		/// <summary>
		/// sho_trans starts as a null array reference, so indexing it or reading Length throws
		/// NullReferenceException. After new Transform[n], each element is null until assigned, and
		/// Unity's destroyed-object equality applies to each element.
		/// </summary>
		public UnityEngine.Transform[] sho_trans;
		public int btl_keep_sp;
		public int btl_keep_bp;
		public int ref_dam_pt;
		public int move_chr_cnt;
		public int move_act_flg;
		public int move_lop_chr;
		public int move_aft_eve;
		public int npc_eve_req;
		/// <summary>
		/// gcam_angle and gcam_angle_add are floats starting at 0f. Repeatedly adding one into the
		/// other accumulates binary rounding, so the sum of ten additions of 0.1f is not exactly 1f
		/// and an == test against 1f fails.
		/// </summary>
		public float gcam_angle;
		public float gcam_angle_add;
		public int btl_gcam_type;
		public bool btl_start_mov;
		public  short bk_HenMsgGamNum;
		public  short btl_dth_chr;
		public int btl_eve_jmp_label;
		public  short scr_btl_wait_idx;
		public  short scr_btl_sakusen_lock;
		public  short btl_skl_use_select;
		public int btl_chr_no_death;
		public int btl_chr_one_death;
		public  short btl_tut_flg;
		public  short btl_last_flg;
		public int btl_end_chr;
		public  short btl_eve_target;
		public int btl_menu_sel_chr;
		public  short unipar_tenmetu_flg;
		public  short unipar_tenmetu_cnt;
		public  short gpst_disp_flg;
		public sbyte que_irekae_lock;
		public sbyte efe_tame_lock;
		public  short ply_old_x;
		public  short ply_old_y;
		public int draw_chr_line;
		public int mag_atk_cnt;
		public int cptDrw;
		public  short msgFlg;
		public int com_set_selUse;
		public int selMnu;
		public int selItm;
		public int selUse;
		public int selSys;
		public int selAsk;
		public int selBtl;
		
		public int selBtlBk;
		public int selEqu;
		public int selOdr;
		public int selSubMnu;
		public int selGrp;
		public int loadAsk;
		public  short sub_menu_flg;
		public  short map_ply_x;
		public  short map_ply_y;
		public  short map_ship_x;
		public  short map_ship_y;
		public  short map_airship_x;
		public  short map_airship_y;
		public  short map_rikka_x;
		public  short map_rikka_y;
		public sbyte map_jump_flg;
		/// <summary>
		/// map_scale is an int, separate from the float fields map_scale_f and map_scale_f2
		/// declared later. Converting int to float is implicit, but float to int needs a cast that
		/// truncates toward zero, so 2.9f becomes 2 and -2.9f becomes -2.
		/// </summary>
		public int map_scale;
		public sbyte title_jump;
		public sbyte btl_jump;
		public sbyte menu_act_time;
		public sbyte b_menu_act_time;
		public sbyte b_menu_act_time_now;
		public sbyte scut_save_flg;
		public  short bup_active_num;
		public  short bup_active_pos;
		public int tboxIdx;
		public int map_tbox_idx;
		public int itemIdx;
		public int itemIdxSta;
		public sbyte item_csr_mode;
		public int itemIdxKeep;
		public int itemIdxStaKeep;
		public int itemIdxKeep2;
		public int itemIdxStaKeep2;
		public int itemIdxBk;
		public int itemIdxStaBk;
		public sbyte item_use_mode;
		public sbyte team_use_mode;
		public  short use_item_num;
		public  short use_item_chr;
		public  short use_item_wait_cnt;
		public sbyte item_show_mode;
		public sbyte player_max;
		public sbyte character_max;
		public bool akichi_tap_flg;
		public  short selCurPos;
		public  short selCurSubPos;
		public  short selPos;
		public  short selSubPos;
		public  short selPosIdxX;
		public  short selPosIdxY;
		public sbyte jewel_sub_button_max;
		public int eve_chr_num;
		public  short air_ship_ofy;
		public sbyte air_ship_addy;
		public sbyte movKey;
		public sbyte magTrg;
		public sbyte iniMesFlg;
		public int ply_atr_now_eve;
		public bool ply_atr_now_eve_set_flg;
		public bool otomon_zukan_flg;
		public bool otomon_haken_flg;
		public int cur_col;
		public int last_cur_col;
		public sbyte kaiwa_sel_flg;
		public int kaiwa_time;
		public  short kaiwa_time_add;
		public bool gattai_list_flg;
		public sbyte show_stat_sel;
		public sbyte show_chr;
		public sbyte show_skill_flg;
		public sbyte show_chr_sel;
		public sbyte show_equ_sel;
		public sbyte show_quest;
		public sbyte show_item_sel;
		public sbyte show_quest_sel;
		public sbyte command_sel_flg;
		public sbyte quest_clear_num;
		public sbyte quest_clear_num2;
		public sbyte item_chg_flg;
		public sbyte keep_mon_idx;
		public  short item_chg_sel;
		public  short name_win_idx;
		public  short name_win_cod;
		public int worp_chr_idx;
		public int worp_chr_cnt;
		public int worp_hit_idx;
		public sbyte worp_snd_flg;
		public int mst_chr_idx;
		public int mst_chr_cnt;
		public int obj_chr_idx;
		public int obj_chr_cnt;
		public  short jinkei_sel;
		public int zukan_hp;
		public int zukan_mp;
		public int zukan_gold;
		public int zukan_mst_wh;
		public int zukan_mst_ht;
		public  short zukan_weak;
		public  short zukan_item;
		public  short zukan_rare;
		public bool kibako_set_flg;
		public bool kibako_open_flg;
		public sbyte auto_chg_wait;
		public  short now_turn_death;
		public sbyte kibako_idx;
		public bool ev_atk_flg;
		public int zukan_emy_no;
		public sbyte map_half_poly_flg;
		public int map_half_poly_col;
		public sbyte encounter_init_flg;
		public sbyte niku_reset_cancel_flg;
		public  short hitX;
		public  short hitY;
		public int item_chk_cnt;
		public int view_x;
		public int view_y;
		public int view_object_x;
		public int view_object_y;
		public int view_spd;
		public  short map_name_x;
		public  short map_name_x2;
		public  short map_name_y;
		public int map_disp_col;
		public  short map_disp_col_time;
		public  short map_name_pos_x;
		public  short map_name_pos_x2;
		public int map_name_idx;
		public sbyte map_name_pha;
		public sbyte map_name_cnt;
		public sbyte map_name_cancel;
		public  short map_name_width;
		public sbyte map_name_alpha;
		public  short makFlgCnt;
		public int makWorpCnt;
		public int makMstCnt;
		public int makObjCnt;
		public int makMedalCnt;
		public int chkChrHit;
		public int makParCnt;
		public bool chrMakChk;
		public bool mov_next_chk;
		public bool mov_next_flg;
		public bool bup_not_clr;
		public int set_par_flg;
		public sbyte chr_mov_flg;
		public sbyte chr_mov_num;
		public sbyte chr_mov_cod;
		public sbyte chr_mov_ply;
		public sbyte chr_mov_spd;
		public  short chr_mov_dis;
		public  short kouka_hatudou_soubi;
		public int chr_mov_idx;
		public bool q_save_flg;
		public  short q_active;
		public  short q_active2;
		public sbyte q_selAsk;
		public bool skill_act_flg;
		public bool skill_miss_flg;
		public  short mem_scr_btl_field;
		public int scr_idx;
		public int scr_idxw;
		public int scr_msg_idx;
		public int scr_msg_idx_mem;
		public int scr_msg_line;
		public int scr_msg_wait_cnt;
		public int scr_msg_wait;
		public int old_scr_msg_wait;
		public int scr_msg_spd;
		public int scr_msg_x;
		public int scr_msg_y;
		public int ret_cnt;
		public  short uin_cnt;
		public  short uin_cnt_max;
		public  short uin_sindo;
		public  short uin_cnt_copy;
		public  short sel_idx;
		public  short cur_center_flg;
		public  short cur_msg_len;
		public int scr_now_chk_msg;
		public int can_idx;
		public int sel_cnt;
		public int rnd_line_sta;
		public int rnd_line_end;
		public int rnd_idx;
		public int mes_flg_cnt;
		public int mes_flg_bit;
		public int mes_hen_cnt;
		public int mes_hen_bit;
		public int mes_befe_cnt;
		public int mes_befe_bit;
		public int mes_fuki_cnt;
		public int mes_fuki_bit;
		public int mes_worp_flg;
		public sbyte mes_vib_flg;
		public sbyte mes_gold_flg;
		public sbyte mes_medal_flg;
		public sbyte mes_kakin_point_flg;
		public int mes_flg_hen_rnd_cnt;
		public int mes_flg_hen_rnd_bit;
		public  short scr_snd_req_flg;
		public  short scr_bgm_req_flg;
		public  short scr_voice_req_flg;
		public  short scr_voice_req_flg_bk;
		public int msg_null_flg;
		public int item_set_flg;
		public int item_clr_flg;
		public int top_msg_set_flg;
		public int tefe_set_flg;
		public int item_set_cnt;
		public int item_clr_cnt;
		public int top_msg_set_cnt;
		public int tefe_set_cnt;
		public sbyte tefe_lock_cnt;
		public sbyte fairy_end_flg;
		public sbyte yad_plate_flg;
		public sbyte top_msg_tbl_cnt;
		public sbyte top_msg_flg;
		public sbyte top_msg_id;
		public int str_num_idx;
		public int str_num_dec;
		public int str_num_car;
		/// <summary>
		/// str_end_cod is a char. Arithmetic on a char yields an int, so 'A' + 1 is 66 and needs a
		/// (char) cast to become 'B' again.
		/// </summary>
		public char str_end_cod;
		public sbyte msg_jmp_flg;
		public int msg_jmp_lavel;
		public int msg_jmp_map;
		public int msg_jmp_x;
		public int msg_jmp_y;
		public int msg_jmp_muki;
		public string msg_cmd_str;
		public int msg_num_cnt;
		public int msg_if_jmp_cnt;
		public int msg_if_jyoken;
		public int map_msg_eve;
		public int scr_msg_cnt_max;
		public int scr_msg_put_cnt;
		public int bk_scr_msg_put_cnt;
		public int scr_msg_cnt_add;
		public int scr_msg_disp_up_flg;
		public sbyte scr_msg_up_flg;
		public sbyte bk_scr_msg_up_flg;
		
		public sbyte scr_msg_win_put_flg;
		public sbyte scr_msg_shop_msg_flg;
		public sbyte mes_clear_save_flg;
		public sbyte scr_msg_fuki_cancel_flg;
		public  short scr_msg_fuki_pos_x;
		public sbyte scr_yad_flg;
		public sbyte scr_tp_add_flg;
		public int get_w;
		public int get_w2;
		public int get_lidx;
		public string get_cmd;
		public int get_dat;
		public int item_col_idx2;
		public int item_col_idx;
		public sbyte shop_mode;
		public sbyte shop_sel_flg;
		public sbyte shop_sel_wait;
		public int menu_csr;
		public int menu_idx_start;
		public  short mnuMax;
		public  short lock_ani_wep_idx;
		public  short lock_ani_time;
		public bool tag_chg_flg;
		public sbyte scr_unprotect_flg;
		public sbyte map_stop_err_flg;
		public  short map_stop_err_sizex;
		public  short map_stop_err_ofx;
		public  short sys_sc_flg;
		public  short emy_draw_add_cnt;
		public  short btl_emy_efe_idx;
		public  short map_write_ofx;
		public  short map_write_ofy;
		/// <summary>
		/// _up defaults to (0, 0, 0), not to Vector3.up, which is (0, 1, 0). The normalized
		/// property of a zero-length Vector3 returns the zero vector rather than a unit length.
		/// </summary>
		public UnityEngine.Vector3 _up;
		public UnityEngine.Vector3 kp_cam;
		public UnityEngine.Vector3 kp_ye_cam;
		/// <summary>
		/// kp_qua defaults to all four components zero, which is not Quaternion.identity (0, 0, 0,
		/// 1). kp_cam and kp_ye_cam above start at (0, 0, 0).
		/// </summary>
		public UnityEngine.Quaternion kp_qua;
		public int clrDrw;
		public int scr_font_size;
		public int scr_msg_user_x;
		public int scr_msg_user_y;
		public int bk_scr_msg_user_x;
		public int bk_scr_msg_user_y;
		public int selOption;
		public int selOptIdx;
		public int selOptNum;
		/// <summary>
		/// DateTime is a struct, so kijyun_dt and kijyun_utc_dt both start at DateTime.MinValue
		/// with Kind Unspecified. Only the value assigned sets Kind, not the field name. Comparison
		/// and subtraction of two DateTime values use ticks alone and ignore Kind, so a local time
		/// and a UTC time compare as if in the same zone.
		/// </summary>
		public System.DateTime kijyun_dt;
		public System.DateTime kijyun_utc_dt;
		public sbyte title_menu_end_flg;
		public  short sys_menu_pha;
		public byte sub_cock_draw_cancel_flg;
		public  short help_idx_ana_y;
		public  short help_idx_sta_bk;
		public int help_idx_ana_spd;
		public sbyte worp_name_bk;
		public sbyte worp_bit_bk;
		public sbyte cock_half_wait;
		public sbyte cock_draw_alpha;
		public sbyte scr_tbox_msg_flg;
		public  short ply_next_pos_set_wait;
		public  short ply_next_pos_wait;
		public  short ply_next_pos_x;
		public  short ply_next_pos_y;
		public  short ply_next_pos_old_x;
		public  short ply_next_pos_old_y;
		public  short ply_next_key_dir;
		public  short ply_next_key_dir_cnt;
		public  short ply_next_pos_start_x;
		public  short ply_next_pos_start_y;
		public  short ply_next_pos_disp_x;
		public  short ply_next_pos_disp_y;
		public  short ply_next_hosei_x;
		public  short ply_next_hosei_y;
		public sbyte ply_next_move_not_cnt;
		public  short ply_next_talk_id;
		/// <summary>
		/// ply_next_pos_key is a long like the joy fields. An int combined with it by | or &amp;
		/// widens first with sign extension, so a negative int such as -2 sets every high bit of
		/// the result.
		/// </summary>
		public long ply_next_pos_key;
		public bool shadow_use_flg;
		public  short efe_end_next_pha;
		public float map_scale_f;
		public float map_scale_f2;
		public sbyte map_top_obj_on;
		public  short map_top_obj_make_time;
		public  short map_top_obj_make_time_max;
		public  short map_top_obj_type;
		public  short map_top_obj_mode;
		public  short map_top_obj_sub_time;
		public sbyte map_top_obj_wind;
		public sbyte map_top_obj_wind_flg;
		public int scr_work32;
		public int title_bg_cnt;
		public int title_bg_cnt2;
		public int title_bg_add;
		public  short title_bg_add_hugo;
		public int ship_btn_ctrl_typ;
		public int ship_chk_cancel;
		public int kakoi_cnt;
		public  short air_ship_obj_x;
		public  short air_ship_obj_y;
		public  short kotei_flo_cnt;
		public  short top_draw_cnt;
		public int keep_kakin_point;
		public  short kakin_jump_flg;
		public sbyte review_flg;
		public float bk_layer_zoom;
		public byte kakin_shop_flg;
		public byte game_load_flg;
		public byte ply_fbx_load_idx;
		public int def_chr_obj_num;
		public byte ret_sel_flg;
		/// <summary>
		/// time_f is a float with a 24-bit significand. Beyond 16777216, adding 1f no longer
		/// changes the stored value, so a count held in a float stops increasing there.
		/// </summary>
		public float time_f;
		public int eat_keep_max;
		public  short yuka_dam_posx;
		public  short yuka_dam_posy;
		public  short yuka_dam_ptn;
		public sbyte jidou_muki;
		public sbyte max_use_mode;
		public  short key_pad_chg_draw;
		public  short pad_chg_wait;
		public int data_FlgHalfDrawAlphaObj;
		public int data_FlgHalfDrawAlphaWork;
		public int data_FlgHalfDrawAlphaAdd;
		public int data_FlgHalfDrawAlphaWait;
		public byte heal_auto_pha;
		public bool atk_spd_up_flg;
		public bool two_active_flg;
		public bool efe_req_wait_chk;
		public sbyte list_camera_cancel;
		public  short scr_msg_sel_wait;
		public sbyte custom_idx_max;
		public  short custom_base_lv;
		public  short custom_add_lv;
		public int custom_add_exp;
		public int custom_sub_exp;
		public int custom_base_exp;
		public sbyte shop_sell_type;
		public  short tbox_wep_idx;
		public sbyte dmg_yuka_chk;
		public int btl_chart_draw_cnt;
		public int kepp_btl_pha;
		public bool emy_heni_flg;
		public bool emy_taru_iwa_flg;
		public bool leader_emy_flg;
		public int menu_pos_add_x;
		public int menu_pos_spd_x;
		public byte now_loading_type;
		public byte soft_key_ret_hide;
		public sbyte bup_all_clr_flg;
		public byte zukan_jump_flg;
		public byte encount_off_mode;
		/// <summary>
		/// Like the four multipliers, this initializer runs on each construction. A new object
		/// therefore reads -1 here, while menu_flick_jump_csr on the next line reads 0.
		/// </summary>
		public int menu_flick_jump_idx = -1;		// page a flick jumps to, -1: none (as menu_flick_init sets it)
		public int menu_flick_jump_csr;
		public sbyte max_use_flg;
		public sbyte item_dust_flg;
		public byte kakin_gatya_flg;
		public sbyte map_full_flg;
		public byte kakin_gatya_mode;
		public byte kakin_gatya_level;
		public  short gatya_rare;
		public sbyte gatya_renzoku_flg;
		public sbyte gatya_renzoku_idx;
		/// <summary>
		/// gatya_rare_cnt is a byte, so ++ at 255 yields 0 in an unchecked context, and it can
		/// never hold a negative value.
		/// </summary>
		public byte gatya_rare_cnt;
		public byte gatya_event_flg;
		public sbyte scut_kakin_flg;
		public sbyte bcombo_save_max;
		public sbyte bcombo_psave_max;
		public sbyte bcombo_menu_pha;
		public sbyte bcombo_menu_pha_back;
		public sbyte bcombo_skl_type_max;
		public sbyte now_max_cost;
		public sbyte bcombo_menu_pha_sub;
		public sbyte bcombo_name_end;
		public sbyte bcombo_list_show;
		public byte zukan_draw_chg_time;
		public byte zukan_page_ofs;
		public sbyte top_change_menu_flg;
		public  short top_chg_flg;
		public int top_chg_x;
		public int top_chg_y;
		public  short btl_admob_cnt;
		public sbyte btl_admob_flg;
		public sbyte map_warp_fade_in_req;
		public  short view_char;
		public int make_scr_x;
		public int make_scr_y;
		/// <summary>
		/// memo_dialog_str is a null array until assigned, and indexing it throws
		/// NullReferenceException. After new string[n], each element is null, so calling Length on
		/// an element throws, while concatenating an element treats it as empty.
		/// </summary>
		public string[] memo_dialog_str;
		/// <summary>
		/// chg_key_flg and chg_key_flgw are long, so they hold the same 64-bit masks as key and the
		/// joy fields without truncation. Copying between any of these longs needs no cast.
		/// </summary>
		public long chg_key_flg;
		public long chg_key_flgw;
		public int plyIdx;
		public int ply_sub_num;
		public int ply_npc_num;
		public int ply_npc_img;
		public int ply_npc_muki;
		public int now_mov_flg;
		public int map_haba;
		public int spc_load_flg;
		public int game_think_cnt;
		public int map_fade_cnt;
		public int local_map_jmp;
		public int worp_on_flg;
		public int chg_not_cnt;
		public int worpPosAddX;
		public int worpPosAddY;
		public int mapLvl;
		public int OldmapNum;
		public int map_continue_flg;
		public int diaMod;
		public int last_move_cnt;
		public int scr_unlock;
		public int player_walk_end_flg_bk;
		public int gchr_talk_id;
		public int move_masu_flg;
		public int worp_ret;
		public int omori_wit;
		public int omori_wit_old;
		public int brkChrIdx;
		public int squ_hit_cnt;
		public int pshCnt;
		public int bk_talk_id;
		public int boots_time;
		public int spike_time;
		public int not_srip_cnt;
		public int old_speed;
		public int chr_ind_spd;
		public int throw_ofs;
		public int cntStp;
		public int scr_msg_wait_mem;
		public int scr_msg_next_cnt;
		public int yes_no_flg;
		public int title_wait;
		public int scr_now_x;
		public int scr_now_y;
		public int scr_now_xw;
		public int scr_now_yw;
		public int add_scr_x;
		public int add_scr_y;
		public int add_scr_x_work;
		public int add_scr_y_work;
		public int scr_stop_idx;
		public int next_sroll_init;
		public int deathMapCnt;
		public int deathMapNum;
		public int deathPlaNum;
		public int ms_lock_cnt;
		public int ms_lock_work;
		public int ply_nor_skill_button;
		public int ply_nor_skill;
		public int ply_nor_skill_mode;
		public int ply_nor_skill_muki;
		public int ply_nor_skill_x;
		public int ply_nor_skill_y;
		public int ply_nor_skill_x_old;
		public int ply_nor_skill_y_old;
		public int ply_nor_skill_x_old2;
		public int ply_nor_skill_y_old2;
		public int ply_nor_skill_add_x;
		public int ply_nor_skill_add_y;
		public int ply_nor_skill_talk_id;
		public int ply_hit_mv_cnt;
		public int nuru_vec;
		public  short nuru_xw;
		public  short nuru_yw;
		public int now_worp_hit;
		public  short mapNumDsp;
		public  short plaNumDsp;
		public  short null_parts_map_num;
		public  short magSelFlg;
		public  short scr_move_flg;
		public  short scr_sel_idx;
		public int worpPosXSub;
		public int worpPosYSub;
		public  short worpMukiSub;
		public  short now_chr_worp_flg;
		public  short now_hit_worp_idx;
		public  short hit_worp_idx_cancel;
		public  short now_hit_chr_num;
		public  short chr_disp_off_x;
		public  short chr_disp_off_y;
		public  short last_sepa_cnt;
		public  short hpAdd;
		public  short gchr_up_disp_cnt;
		public  short egg_mon_make_flg;
		public  short mini_map_zoom;
		/// <summary>
		/// The mini_map_put_ and mini_map_png_ width, height and size fields are shorts. Products
		/// such as mini_map_png_w * mini_map_png_h are computed in int, so 200 * 200 = 40000 is
		/// correct as an int but becomes -25536 if cast back to short.
		/// </summary>
		public  short mini_map_put_w;
		public  short mini_map_put_h;
		public  short mini_map_png_act;
		public  short mini_map_png_px;
		public  short mini_map_png_py;
		public  short mini_map_png_w;
		public  short mini_map_png_h;
		public  short mini_map_png_siz;
		public  short mini_map_obj_act;
		public  short mini_map_obj_px;
		public  short mini_map_obj_py;
		public  short msg_next_lock;
		public  short eve_mag_chr;
		public  short door_op_msg_wait;
		public  short snd_wait_cnt;
		public  short scr_eve_move_suikomi_eve;
		public  short scr_eve_move_suikomi_chr;
		public  short map_floor_num_flo;
		public  short map_floor_num_nam;
		public  short map_floor_num_typ;
		public  short map_floor_num_idx;
		public  short memo_dialog_mode;
		public  short jouhou_act;
		public  short scr_go_pause_mode;
		public  short scr_go_pause_kill;
		public  short ship_chr_idx;
		public  short ship_chk_hit;
		public  short ship_exit_x;
		public  short ship_exit_y;
		public  short ship_ori_x;
		public  short ship_ori_y;
		public  short ship_ori_idx;
		public  short bomb_chr_idx;
		public  short bom_throw_ofs;
		public  short bom_act_num;
		public  short bom_act_pha;
		public  short bom_act_time_out;
		public  short bom_act_ach_cnt;
		public  short bom_act_ach_max;
		public  short chr_make_pos_typ;
		public sbyte worpMuki2;
		public sbyte worpWalkOld;
		public sbyte spc_key_on;
		public sbyte move_add_lock;
		public sbyte move_add_muki;
		public sbyte separate_flg;
		public sbyte map_png_num;
		public sbyte first_suberi_flg;
		public sbyte not_worp_dialog_flg;
		public sbyte mst_lok_fall;
		public sbyte play_lock_cnt;
		public sbyte plyDth;
		public sbyte chr_ind_muki;
		public sbyte mapEV_clr_cansel;
		/// <summary>
		/// spd_mul is an sbyte, but multiplying it by an int yields an int. For example, a spd_mul
		/// of 3 times 100 gives 300, which a (sbyte) cast turns into 44.
		/// </summary>
		public sbyte spd_mul;
		public sbyte gchr_main_sub_flg;
		public sbyte dashAtk;
		public sbyte spCnt;
		public sbyte spFlg;
		public sbyte hpCnt;
		public sbyte msg_qsv_set;
		public sbyte kaiwa_add_idx;
		public sbyte map_stop_no;
		public sbyte map_scroll_hosei_flg;
		public  short chr_mov_num_sub;
		public  short chr_mov_x;
		public  short chr_mov_y;
		public  short scr_msg_bom_tim;
		public  short scr_msg_bom_x;
		public  short scr_msg_bom_y;
		public  short scr_msg_efeAge_act;
		public  short scr_msg_efeAge_idx;
		public  short scr_msg_efeAge_cnt;
		public  short scr_msg_efeAge_x;
		public  short scr_msg_efeAge_y;
		public  short scr_mag_act;
		public int ply_efe_num;
		public int ply_efe_cnt;
		public int ply_efe_dis;
		public sbyte ply_efe_vec;
		public sbyte ply_efe_level;
		public sbyte ply_rec_moreCnt;
		public int chr_eve_num;
		public int chr_eve_num_sub;
		public  short chr_eve_pos_x;
		public  short chr_eve_pos_y;
		public  short chr_eve_fal_siz;
		public int inhala_dis;
		public sbyte town_in_flg;
		public sbyte ply_fal_flg;
		public sbyte ply_acc_flg;
		public sbyte ply_plt_cnt;
		public sbyte ply_plt_efe;
		public int efe_ptn_idx;
		public int ply_act_flg;
		public int ply_act_num;
		public int old_ply_act_num;
		public int ply_act_time_out;
		public  short ply_now_x;
		public  short ply_now_y;
		/// <summary>
		/// ply_act_ach_cnt is an sbyte while ply_act_ach_max on the next line is an int. Comparing
		/// them widens the sbyte, but the counter itself holds only -128 to 127, and ++ at 127
		/// wraps to -128. bom_act_ach_cnt and bom_act_ach_max above are both short.
		/// </summary>
		public sbyte ply_act_ach_cnt;
		public int ply_act_ach_max;
		public int next_magic_flg;
		public int not_mag_cnt;
		public int select_cnt;
		public int ply_up_cnt;
		public sbyte mst_eve_cnt;
		public sbyte mst_eve_suc;
		public int ply_srp_cnt;
		public int ply_sub_srp_cnt;
		public int ply_wit_cnt;
		public int ply_hit_mst;
		public int ply_sub_jmp_flg_wait;
		public sbyte ply_sub_jmp_flg;
		public sbyte ply_sub_mov_flg;
		public sbyte ply_sub_jmp_vec;
		public sbyte ply_chg_flg;
		public sbyte ply_ent_flg;
		public sbyte ply_srp_flg;
		public sbyte ply_sub_srp_flg;
		public sbyte ply_ara_cnt;
		public sbyte ply_jmp_cnt;
		public sbyte ply_buf_chk;
		public  short mst_idx_sta;
		public  short mst_idx_max;
		public  short brk_idx_sta;
		public  short brk_idx_max;
		public int flo_start_idx;
		/// <summary>
		/// flo_idx_max is a short while flo_start_idx on the line above is an int. A sum or
		/// comparison of the two is evaluated in int, so storing such a sum into a short field
		/// requires a cast.
		/// </summary>
		public  short flo_idx_max;
		public sbyte flo_ply_sub_flg;
		public sbyte lif_idx_max;
		public sbyte lif_thw_flg;
		public sbyte sikake_idx_max;
		public  short put_uin_num;
		public int hako_nose_cnt;
		public  short bosWarItemGetNum;
		public  short bosWarItemGetTim;
		public  short bosWarItemGetTimMax;
		public  short atrWlkStiStart;
		public  short chgWlkCnt;
		public int atrCnt_hedge_hit;
		public int atrCnt_L_hit;
		public int atrCnt_blk_hit;
		/// <summary>
		/// draw_chr_zoom, draw_chr_zoom_idx and draw_chr_zoom_idx_sub are ints starting at 0.
		/// Integer division by any of them before assignment throws DivideByZeroException, and
		/// dividing two ints discards the fraction, so 7 / 2 is 3.
		/// </summary>
		public int draw_chr_zoom;
		public int draw_chr_zoom_idx;
		public int draw_chr_zoom_idx_sub;
		public int draw_fall_line;
		public int map_hit_umi;
		/// <summary>
		/// map_hit_umi and map_hit_base are the last fields of this part of the class. Like the
		/// other ints, they start at 0 and are limited to the signed 32-bit range.
		/// </summary>
		public int map_hit_base;
	}
}
