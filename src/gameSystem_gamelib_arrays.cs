/*
 * Holds the state of a GameLib object as public instance fields: fixed-length arrays of numbers,
 * flags, strings, Unity objects and nested arrays, all allocated when a GameLib is constructed and
 * kept for that object's lifetime. The fields have no accessors or checks, so each rule they keep
 * is a length. Many fields come in parallel groups of equal length (12, 180, 120, 16, 20, 4000 and
 * others). One index is valid for every member of a group only while it stays below the group's
 * shared length. Jagged arrays get only their outer level here, so their rows start as null, while
 * numeric elements start at zero, bools at false and strings at null unless an initializer
 * supplies empty strings.
 */
using System.Text;
using UnityEngine;

public partial class gameSystem
{
public partial class GameLib
{
	/// <summary>
	/// A 1024-element sbyte buffer, so each element holds -128 to 127. A byte value above 127 ends
	/// up here as its negative two's-complement counterpart once it is cast to sbyte.
	/// </summary>
	public sbyte[] local_buff = new sbyte[1024];

	/// <summary>
	/// Both strings start as null. Concatenation treats a null slot as empty, but reading a member
	/// such as Length on an unassigned slot throws.
	/// </summary>
	public string[] soft_label = new string[2];

	/// <summary>
	/// menu_return, menu_end and c_menu_return each hold two sbyte values that start at zero, so
	/// only indexes 0 and 1 exist.
	/// </summary>
	public sbyte[] menu_return = new sbyte[2];

	public sbyte[] menu_end = new sbyte[2];

	public sbyte[] c_menu_return = new sbyte[2];

	/// <summary>
	/// Six 64-bit values, all zero when the object is constructed.
	/// </summary>
	public long[] _joyCnterOld = new long[6];

	/// <summary>
	/// Two hundred flags that start false. Valid indexes run from 0 to 199.
	/// </summary>
	public bool[] texture_load_flg = new bool[200];

	/// <summary>
	/// Unlike now_scr_msg below, its five entries start as empty strings rather than null, so
	/// string members can be called on any entry right after construction.
	/// </summary>
	public string[] dia_sub_str = new string[]{"", "", "", "", ""};

	/// <summary>
	/// now_scr_msg and save_now_scr_msg have the same length of 4, so one can be copied onto the
	/// other in full with Array.Copy. Their entries start null.
	/// </summary>
	public string[] now_scr_msg = new string[4];

	public string[] save_now_scr_msg = new string[4];

	/// <summary>
	/// scr_keep_msg and scr_keep_name_idx both have 50 entries, so one index reaches a string and a
	/// short in step. The strings start null and the shorts start at zero.
	/// </summary>
	public string[] scr_keep_msg = new string[50];

	public int[] scr_keep_msg_line = new int[4];

	public short[] scr_keep_name_idx = new short[50];

	public int[] scr_msg_draw_flg = new int[4];

	/// <summary>
	/// Unlike most of its neighbours, this array uses unsigned byte, so its 25 entries range from 0
	/// to 255.
	/// </summary>
	public byte[] jewel_type_area = new byte[25];

	public sbyte[] sys_save = new sbyte[256];

	/// <summary>
	/// This and the following length-12 short arrays form parallel tables. A slot index valid for
	/// one of them (0 to 11) is valid for all of them.
	/// </summary>
	public short[] btl_act_que_tbl = new short[12];

	public short[] btl_chr_pos = new short[12];

	public short[] btl_chr_area = new short[12];

	public short[] btl_chr_down_x = new short[12];

	public short[] btl_chr_down_y = new short[12];

	public short[] btl_chr_top_y = new short[12];

	public short[] btl_chr_cen_x = new short[12];

	public short[] btl_chr_cen_y = new short[12];

	public short[] btl_chr_cen_xd = new short[12];

	/// <summary>
	/// Only the 256 row references exist at construction, and each is null. A row must be assigned
	/// an array before any element is read, or indexing it throws NullReferenceException. Rows of a
	/// jagged array may differ in length.
	/// </summary>
	public sbyte[][] map_emy_data = new sbyte[256][];

	public sbyte[][] map_ex_data = new sbyte[256][];

	public sbyte[][] map_ex2_data = new sbyte[256][];

	public short[][] map_ex_data_hit = new short[256][];

	/// <summary>
	/// Every v2_scr_ and v2_mini_scr_ array here has exactly two int elements, so each value exists
	/// twice, at index 0 and index 1, and all start at zero.
	/// </summary>
	public int[] v2_scr_x = new int[2];

	public int[] v2_scr_y = new int[2];

	public int[] v2_scr_min_x = new int[2];

	public int[] v2_scr_min_y = new int[2];

	public int[] v2_scr_max_x = new int[2];

	public int[] v2_scr_max_y = new int[2];

	public int[] v2_scr_put_size_x = new int[2];

	public int[] v2_scr_put_size_y = new int[2];

	public int[] v2_scr_ofs_x = new int[2];

	public int[] v2_scr_ofs_y = new int[2];

	public int[] v2_scr_put_dot_size_x = new int[2];

	public int[] v2_scr_put_dot_size_y = new int[2];

	public int[] v2_mini_scr_x = new int[2];

	public int[] v2_mini_scr_y = new int[2];

	public int[] v2_mini_scr_put_size_x = new int[2];

	public int[] v2_mini_scr_put_size_y = new int[2];

	public int[] v2_mini_scr_put_dot_size_x = new int[2];

	public int[] v2_mini_scr_put_dot_size_y = new int[2];

	/// <summary>
	/// Fifty null row references. Each row needs its own short array before use.
	/// </summary>
	public short[][] scr_stop = new short[50][];

	public string[] any_str = new string[4];

	public string diaStr = "";

	public string diaSubStr = "";

	/// <summary>
	/// Five GameObject references that start null. Unity's overloaded equality also reports a
	/// destroyed object as null, so a slot can compare equal to null after its object is destroyed,
	/// even though the reference itself remains stored.
	/// </summary>
	public GameObject[] snow_obj = new GameObject[5];

	/// <summary>
	/// Its 6252 entries are exactly four times the 1563 entries of all_idx (4 × 1563 = 6252).
	/// </summary>
	public short[] all_ptn = new short[6252];

	public short[] all_idx = new short[1563];

	public sbyte[] img_type_tbl = new sbyte[61];

	public sbyte[] resDat = new sbyte[1200];

	public short[] efe_draw_slide_x = new short[32];

	public short[] efe_draw_slide_spd = new short[32];

	public short[] mov_yuka_x = new short[2];

	public short[] mov_yuka_y = new short[2];

	public short[] mov_yuka_chk_chr = new short[2];

	public sbyte[] trwWlk = new sbyte[2];

	/// <summary>
	/// 524288 sbytes, which is 512 × 1024. This block of about half a mebibyte is allocated with
	/// every GameLib instance, whether or not it is used.
	/// </summary>
	public sbyte[] any_buff = new sbyte[524288];

	/// <summary>
	/// shop_item_list, shop_price_list and shop_buy_num_list all have 450 entries, so one index
	/// reaches a row across all three. The prices are int rather than short, so they are not capped
	/// at 32767.
	/// </summary>
	public short[] shop_item_list = new short[450];

	public int[] shop_price_list = new int[450];

	public short[] shop_buy_num_list = new short[450];

	/// <summary>
	/// A rectangular 45 × 3 block, allocated as one object and indexed [i, j]. Its 45 rows match
	/// the lengths of obj_ani_end_req_dat, obj_ani_end_req_name and btl_obj_ani_req.
	/// </summary>
	public sbyte[,] chr_ani_end_req = new sbyte[45, 3];

	public int[,] obj_ani_end_req_dat = new int[45, 2];

	public string[] obj_ani_end_req_name = new string[45];

	public ObjAniReq[] btl_obj_ani_req = new ObjAniReq[45];

	/// <summary>
	/// have_item_list has the same 450-entry length as the shop lists and menu_one_page_data.
	/// have_item_list2 is a separate, much shorter array of 16.
	/// </summary>
	public short[] have_item_list = new short[450];

	public short[] have_item_list2 = new short[16];

	/// <summary>
	/// 102 row references, all null until rows are assigned.
	/// </summary>
	public sbyte[][] map_worp = new sbyte[102][];

	public short[] tmp_hensu = new short[615];

	/// <summary>
	/// sav_tmp_dat and sav_tmp_dat_name both have five null rows, so one index can pair a short row
	/// with a string row once both are filled.
	/// </summary>
	public short[][] sav_tmp_dat = new short[5][];

	public string[][] sav_tmp_dat_name = new string[5][];

	public short[] bh_item_list = new short[407];

	public sbyte[] auto_brain_hosei_chk = new sbyte[6];

	public sbyte[] brain_action_time = new sbyte[6];

	public short[] btbg_act_koma = new short[30];

	public string[] ply_name_tbl = new string[8];

	/// <summary>
	/// A 7 × 14 rectangular table (98 sbytes) indexed [row, column]. GetLength(0) returns 7 and
	/// GetLength(1) returns 14.
	/// </summary>
	public sbyte[,] job_brain_tbl = new sbyte[7, 14];

	public sbyte[] sort_chr_tbl = new sbyte[6];

	public short[] input_name = new short[18];

	public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];

	public sbyte[] tbox_map_idx_tbl = new sbyte[32];

	/// <summary>
	/// map_mon_put_dat has six null rows, while map_mon_pat_tbl has three, matching the length of
	/// map_mon_use_img.
	/// </summary>
	public short[][] map_mon_put_dat = new short[6][];

	public short[] map_mon_use_img = new short[3];

	public short[][] map_mon_pat_tbl = new short[3][];

	public short[] btl_emy_lv = new short[4];

	/// <summary>
	/// monster_dat_tbl has four null int rows. monster_dat_tbl_uni is a flat array of 22 ints that
	/// exists from construction.
	/// </summary>
	public int[][] monster_dat_tbl = new int[4][];

	public int[] monster_dat_tbl_uni = new int[22];

	public short[] now_monster_group_tbl = new short[4];

	public int[] efe_para_fix = new int[4];

	public int[] e_pos = new int[2];

	/// <summary>
	/// A 2 × 4 rectangular block of shorts, all zero at start.
	/// </summary>
	public short[,] main_koudou_data = new short[2, 4];

	/// <summary>
	/// 300 null row references. Any row read before it is assigned throws.
	/// </summary>
	public short[][] _tex_size = new short[300][];

	/// <summary>
	/// srnd_x, srnd_y, srnd_z and srnd_w each hold two 64-bit values that start at zero. Index 0
	/// across the four arrays forms one set of four values, and index 1 forms another.
	/// </summary>
	public long[] srnd_x = new long[2];

	public long[] srnd_y = new long[2];

	public long[] srnd_z = new long[2];

	public long[] srnd_w = new long[2];

	/// <summary>
	/// 256 long entries, all zero until written. Any index computed from a single byte value (0 to
	/// 255) always falls inside this table.
	/// </summary>
	public long[] crc_table = new long[256];

	/// <summary>
	/// getItem, getItemEmyLv, getItemRareLv and getWepSetIdx share a length of 11, so each index
	/// reaches one entry in all four.
	/// </summary>
	public short[] getItem = new short[11];

	public short[] getItemEmyLv = new short[11];

	public short[] getItemRareLv = new short[11];

	public short[] getWepSetIdx = new short[11];

	public short[] image_ptn = new short[111];

	/// <summary>
	/// keep_wep_tbl, keep_amr_tbl, keep_ace_tbl, keep_ace2_tbl and keep_ace3_tbl are parallel
	/// arrays of six shorts each.
	/// </summary>
	public short[] keep_wep_tbl = new short[6];

	public short[] keep_amr_tbl = new short[6];

	public short[] keep_ace_tbl = new short[6];

	public short[] keep_ace2_tbl = new short[6];

	public short[] keep_ace3_tbl = new short[6];

	public int[] ret_btl_pha = new int[5];

	public int[] keep_death_hp = new int[4];

	/// <summary>
	/// Ten null int rows.
	/// </summary>
	public int[][] draw_2d_req_efe_tbl = new int[10][];

	public short[] steal_item_no = new short[16];

	public short[] btl_emy_no = new short[4];

	public short[] takara_spd = new short[4];

	public short[] takara_item_idx = new short[4];

	public short[] takara_item_idx_kp = new short[4];

	public bool[] takara_kara_flg = new bool[4];

	public bool[] takara_kara_flg_kp = new bool[4];

	/// <summary>
	/// Six null rows, the same count as get_skill_tbl_idx.
	/// </summary>
	public short[][] btl_get_skill = new short[6][];

	public short[] mon_set_area_tbl = new short[4];

	public sbyte[] req_sound = new sbyte[2];

	/// <summary>
	/// lvup_cnt, lvup_ani and btl_mon_ev_cnt each have four null sbyte rows.
	/// </summary>
	public sbyte[][] lvup_cnt = new sbyte[4][];

	public sbyte[][] lvup_ani = new sbyte[4][];

	public sbyte[] get_skill_tbl_idx = new sbyte[6];

	public sbyte[][] btl_mon_ev_cnt = new sbyte[4][];

	/// <summary>
	/// A three-level array in which only the 4000 outer slots exist. Each slot needs its own array
	/// of rows, and each of those rows needs its own sbyte array, before a single element can be
	/// read.
	/// </summary>
	public sbyte[][][] btl_dam_moji = new sbyte[4000][][];

	public sbyte[] btl_emy_atk_tag = new sbyte[4];

	public sbyte[] keep_chr_narabi = new sbyte[6];

	public sbyte[] keep_chr_tairetu = new sbyte[6];

	public sbyte[] stat_icon_draw_time = new sbyte[4];

	public bool[] fa_tuika_dam_flg = new bool[4];

	/// <summary>
	/// A rectangular 4 × 3 bool block. All twelve flags start false.
	/// </summary>
	public bool[,] fa_tuika_dam_flg2 = new bool[4, 3];

	public bool[] tuigeki_chk_flg = new bool[12];

	/// <summary>
	/// steal_end_chk and btl_mon_ev_chk each have four null bool rows. Unlike the flat bool arrays
	/// nearby, they hold no flags until rows are assigned.
	/// </summary>
	public bool[][] steal_end_chk = new bool[4][];

	public bool[][] btl_mon_ev_chk = new bool[4][];

	public bool[] death_dam_req_flg = new bool[6];

	public bool[] action_two_flg = new bool[12];

	public bool[] buki_kouka_chk_flg = new bool[12];

	public bool[] dam_bar_write_flg = new bool[4];

	public bool[] dam_tenmetu_flg = new bool[4];

	public sbyte[] tag_lock_idx = new sbyte[4];

	/// <summary>
	/// steal_msg, steal_wep_set_idx and steal_item_no all have 16 entries, so they can be indexed
	/// together. The strings start null.
	/// </summary>
	public string[] steal_msg = new string[16];

	public short[] steal_wep_set_idx = new short[16];

	public short[] mst_img_tbl = new short[4];

	/// <summary>
	/// The btl_chr_ int arrays from here on, including btl_chr_hp and btl_chr_sp with their _max
	/// and _write companions, use int, so they are not capped at short's 32767.
	/// </summary>
	public int[] btl_chr_ptn = new int[12];

	public int[] btl_chr_hp = new int[12];

	public int[] btl_chr_hp_write = new int[12];

	public int[] btl_chr_hp_max = new int[12];

	public int[] btl_chr_sp = new int[12];

	public int[] btl_chr_sp_max = new int[12];

	public int[] btl_chr_sp_write = new int[12];

	public int[] btl_chr_bp_write = new int[12];

	public int[] btl_chr_flg = new int[12];

	public int[] btl_chr_flg2 = new int[12];

	public int[] btl_chr_flg3 = new int[12];

	public int[] dam_keep_tbl = new int[12];

	/// <summary>
	/// The btl_chr_ stat arrays from here on are short, holding -32768 to 32767. In C#, adding two
	/// shorts gives an int, so storing a sum back needs a cast, and under the default unchecked
	/// context that cast wraps silently when the sum is out of range.
	/// </summary>
	public short[] btl_chr_str = new short[12];

	public short[] btl_chr_str2 = new short[12];

	public short[] btl_chr_atk2 = new short[12];

	public short[] btl_chr_def = new short[12];

	public short[] btl_chr_def2 = new short[12];

	public short[] btl_chr_vit = new short[12];

	public short[] btl_chr_mnd = new short[12];

	public short[] btl_chr_mnd2 = new short[12];

	public short[] btl_chr_mdef = new short[12];

	public short[] btl_chr_mdef2 = new short[12];

	public short[] btl_chr_agl = new short[12];

	public short[] btl_chr_agl2 = new short[12];

	public int[] btl_chr_stat = new int[12];

	public short[] btl_chr_size = new short[12];

	public short[] btl_chr_turn = new short[12];

	public short[] btl_chr_skill = new short[12];

	public short[] btl_chr_img_no = new short[12];

	public short[] btl_chr_col_no = new short[12];

	public short[] btl_chr_img_idx = new short[12];

	/// <summary>
	/// The _add_ and _add_ …2 arrays each mirror one stat array above with the same 12 slots, all
	/// zero at start.
	/// </summary>
	public short[] btl_chr_add_str = new short[12];

	public short[] btl_chr_add_def = new short[12];

	public short[] btl_chr_add_agl = new short[12];

	public short[] btl_chr_add_mnd = new short[12];

	public short[] btl_chr_add_mdef = new short[12];

	public short[] btl_chr_add_str2 = new short[12];

	public short[] btl_chr_add_def2 = new short[12];

	public short[] btl_chr_add_agl2 = new short[12];

	public short[] btl_chr_add_mnd2 = new short[12];

	public short[] btl_chr_add_mdef2 = new short[12];

	/// <summary>
	/// The _keep arrays cover str, def, mnd, mdef and agl with 12 slots each. There is no _keep
	/// array for vit.
	/// </summary>
	public short[] btl_chr_str_keep = new short[12];

	public short[] btl_chr_def_keep = new short[12];

	public short[] btl_chr_mnd_keep = new short[12];

	public short[] btl_chr_mdef_keep = new short[12];

	public short[] btl_chr_agl_keep = new short[12];

	public short[] btl_chr_width = new short[12];

	public short[] btl_chr_height = new short[12];

	/// <summary>
	/// Float offsets for the same 12 slots, starting at 0.0f.
	/// </summary>
	public float[] btl_chr_pos_ofsz = new float[12];

	public short[] btl_chr_alpha = new short[12];

	public float[] btl_chr_alpha_now = new float[12];

	/// <summary>
	/// btl_chr_col, btl_chr_scale and btl_chr_scale_kp are 12 × 3 float blocks. Each holds three
	/// floats per slot, and all start at 0.0f rather than 1.0f.
	/// </summary>
	public float[,] btl_chr_col = new float[12, 3];

	public float[,] btl_chr_scale = new float[12, 3];

	public float[,] btl_chr_scale_kp = new float[12, 3];

	public short[] emy_req_use_item = new short[4];

	public short[] btl_chr_ptn_chg = new short[12];

	/// <summary>
	/// Four GameObject arrays of lengths 8, 4, 10 and 8. All their slots start null.
	/// </summary>
	public GameObject[] btl_efe_obj_id = new GameObject[8];

	public GameObject[] btl_efe_obj_id_emy = new GameObject[4];

	public GameObject[] btl_efe_obj_id_tag = new GameObject[10];

	public GameObject[] btl_efe_obj_id_ijou = new GameObject[8];

	/// <summary>
	/// btl_chr_stat_counter, btl_stat_chk_start_cnt and btl_stat_chk_max_cnt each have 12 null
	/// sbyte rows. A slot's row must be assigned before its counters can be touched.
	/// </summary>
	public sbyte[][] btl_chr_stat_counter = new sbyte[12][];

	public sbyte[][] btl_stat_chk_start_cnt = new sbyte[12][];

	public sbyte[][] btl_stat_chk_max_cnt = new sbyte[12][];

	public sbyte[] btl_chr_skill_tag = new sbyte[12];

	public short[] btl_up_damage = new short[12];

	public sbyte[] btl_chr_lv = new sbyte[12];

	public sbyte[] btl_mst_tag_thk = new sbyte[4];

	public sbyte[] btl_mst_zoku = new sbyte[4];

	public sbyte[] btl_mst_skl_tbl_no = new sbyte[4];

	public sbyte[] btl_ref_draw_time = new sbyte[12];

	public sbyte[] skill_fore_use_flg = new sbyte[4];

	public sbyte[] btl_chr_vector = new sbyte[12];

	public short[] over_kill_num = new short[12];

	public sbyte[] btl_chr_ptn_chg_req = new sbyte[12];

	public sbyte[] renkei_atk_chr_idx = new sbyte[12];

	public sbyte[] skl_count = new sbyte[12];

	public sbyte[] madmaddo_idx = new sbyte[12];

	public bool[] nor_atk_hit_flg = new bool[12];

	public bool[] nor_atk_cri_flg = new bool[12];

	public bool[] renkei_atk_hit_flg = new bool[12];

	public bool[] renkei_atk_clr_flg = new bool[12];

	public float[] kp_add_mini_ofs_x = new float[12];

	public float[] kp_add_fuyuu_ofs_y = new float[12];

	public short[] use_zoku_tbl = new short[6];

	/// <summary>
	/// The *_req tables share 30 rows but differ in width: 5, 7, 6, 4, 6 and 4 shorts per row.
	/// Their Vector3 and Quaternion companions hold two values per row. A row index therefore lines
	/// up across all of them.
	/// </summary>
	public short[,] btl_chr_alpha_req = new short[30, 5];

	public short[,] btl_chr_color_req = new short[30, 7];

	public short[,] btl_chr_trans_req = new short[30, 6];

	public Vector3[,] btl_chr_trans_reqf = new Vector3[30, 2];

	public short[,] btl_chr_rotate_req = new short[30, 4];

	/// <summary>
	/// Default Quaternion entries are all zeros (x, y, z and w equal to 0), which differs from
	/// Quaternion.identity. An unassigned entry therefore carries no meaningful rotation.
	/// </summary>
	public Quaternion[,] btl_chr_rotate_reqf = new Quaternion[30, 2];

	public short[,] btl_chr_scale_req = new short[30, 6];

	public short[,] btl_chr_scale_req2 = new short[30, 4];

	public Vector3[,] btl_chr_scale_req2f = new Vector3[30, 2];

	/// <summary>
	/// A 6 × 6 float block of 36 values. Its first dimension matches the six-entry
	/// btl_chr_senjyutu_set.
	/// </summary>
	public float[,] btl_chr_pos_dat = new float[6, 6];

	public short[] btl_chr_senjyutu_set = new short[6];

	/// <summary>
	/// req_dam_tbl_num, req_dam_tbl and btl_tag_set_tbl all have 4000 entries, matching the outer
	/// length of btl_dam_moji. The rows of req_dam_tbl start null.
	/// </summary>
	public int[] req_dam_tbl_num = new int[4000];

	public short[][] req_dam_tbl = new short[4000][];

	public short[] btl_tag_set_tbl = new short[4000];

	public short[][] btl_emy_skill = new short[4][];

	public sbyte[] btl_chr_death_turn = new sbyte[4];

	public string[] btl_mon_name = new string[4];

	public int[] btl_chr_drain_damage = new int[12];

	public short[] tuigeki_tag_keep = new short[12];

	public bool[] btl_kaihi_flg = new bool[12];

	public short[] btl_mst_thk = new short[4];

	public int[] btl_act_que_time_cnt = new int[12];

	/// <summary>
	/// A 12 × 2 rectangular block. btl_act_que_tbl_back has the same 12-entry length as
	/// btl_act_que_tbl, so a full Array.Copy between them fits exactly.
	/// </summary>
	public short[,] keep_act_que_tbl = new short[12, 2];

	public short[] btl_act_que_tbl_back = new short[12];

	/// <summary>
	/// Four parallel bool arrays, all false at start.
	/// </summary>
	public bool[] kp_leader_emy_flg = new bool[4];

	public bool[] kp_kachin_emy_flg = new bool[4];

	public bool[] kp_big_emy_flg = new bool[4];

	public bool[] kp_small_emy_flg = new bool[4];

	/// <summary>
	/// The move_ arrays have 16 slots, and the wk_move_ arrays below mostly have 20.
	/// </summary>
	public int[] MoveChr = new int[16];

	public int[] move_pos_idx = new int[16];

	public int[] move_pos_cnt = new int[16];

	public int[] move_lop_flg = new int[16];

	public int[] move_wait_time = new int[16];

	public short[] move_chr_spd_mem = new short[16];

	/// <summary>
	/// A row of move_pos_x has the same type as wk_move_pos_x, and the same holds for the other
	/// move_/wk_move_ pairs. Assigning a wk_ array as a row stores a reference, so both names then
	/// share one array. Array.Copy into a row, or Clone, keeps them independent.
	/// </summary>
	public short[][] move_pos_x = new short[16][];

	public short[][] move_pos_y = new short[16][];

	public short[][] move_spd = new short[16][];

	public short[][] move_wait = new short[16][];

	public sbyte[][] move_muki = new sbyte[16][];

	public sbyte[][] move_jmp = new sbyte[16][];

	public sbyte[][] move_pyon_cnt = new sbyte[16][];

	public int[][] move_flg_set = new int[16][];

	public int[][] move_flg_clr = new int[16][];

	public sbyte[][] move_pyon_rot = new sbyte[16][];

	public sbyte[][] move_ang = new sbyte[16][];

	public sbyte[][] move_ang_cnt = new sbyte[16][];

	public sbyte[][] move_alpha = new sbyte[16][];

	public sbyte[][] move_alpha_time = new sbyte[16][];

	public sbyte[][] move_pyon_rot_frame = new sbyte[16][];

	public sbyte[][] move_draw_ofx = new sbyte[16][];

	public sbyte[][] move_draw_ofy = new sbyte[16][];

	public sbyte[][] move_blend_add = new sbyte[16][];

	public sbyte[][] move_blend_add_cnt = new sbyte[16][];

	public sbyte[][] move_blend_add_time = new sbyte[16][];

	public int[][] move_pos_z = new int[16][];

	public int[][] move_zspd = new int[16][];

	public int[] move_alpha_obj = new int[16];

	public int[] move_alpha_now = new int[16];

	public int[] move_alpha_spd = new int[16];

	public sbyte[] move_blend_add_base = new sbyte[16];

	public int[] move_blend_add_cnt_max = new int[16];

	public int[] move_blend_add_cnt_now = new int[16];

	public int[] move_blend_add_spd = new int[16];

	/// <summary>
	/// The wk_move_ arrays are flat and allocated in full at construction, so they can be written
	/// without first assigning rows.
	/// </summary>
	public short[] wk_move_pos_x = new short[20];

	public short[] wk_move_pos_y = new short[20];

	public short[] wk_move_spd = new short[20];

	public short[] wk_move_wait = new short[20];

	public sbyte[] wk_move_muki = new sbyte[20];

	public sbyte[] wk_move_jmp = new sbyte[20];

	public sbyte[] wk_move_pyon_cnt = new sbyte[20];

	public int[] wk_move_flg_set = new int[20];

	public int[] wk_move_flg_clr = new int[20];

	public sbyte[] wk_move_pyon_rot = new sbyte[20];

	public sbyte[][] move_pru_cnt = new sbyte[16][];

	public sbyte[] wk_move_pru_cnt = new sbyte[20];

	public sbyte[] wk_move_ang = new sbyte[20];

	public sbyte[] wk_move_ang_cnt = new sbyte[20];

	public sbyte[] wk_move_alpha = new sbyte[20];

	public sbyte[] wk_move_alpha_time = new sbyte[20];

	public sbyte[] wk_move_pyon_rot_frame = new sbyte[20];

	public sbyte[] wk_move_draw_ofx = new sbyte[20];

	public sbyte[] wk_move_draw_ofy = new sbyte[20];

	public sbyte[] wk_move_blend_add = new sbyte[20];

	public sbyte[] wk_move_blend_add_cnt = new sbyte[16];

	public sbyte[] wk_move_blend_add_time = new sbyte[16];

	public int[] wk_move_pos_z = new int[20];

	public int[] wk_move_zspd = new int[20];

	/// <summary>
	/// move_efe_para and move_snd_para add one more level than their wk_ counterparts. Each of the
	/// 16 slots holds an array shaped like wk_move_efe_para, and all levels start null.
	/// </summary>
	public sbyte[][][] move_efe_para = new sbyte[16][][];

	public sbyte[][] wk_move_efe_para = new sbyte[20][];

	public sbyte[][][] move_snd_para = new sbyte[16][][];

	public sbyte[][] wk_move_snd_para = new sbyte[20][];

	/// <summary>
	/// move_fset_para, move_hset_para and move_cmd_para are four levels deep. Only their 16 outer
	/// slots exist here. wk_move_fset_para and its siblings are three levels deep with 20 null
	/// slots.
	/// </summary>
	public short[][][][] move_fset_para = new short[16][][][];

	public short[][][] wk_move_fset_para = new short[20][][];

	public short[][][][] move_hset_para = new short[16][][][];

	public short[][][] wk_move_hset_para = new short[20][][];

	public short[][][][] move_cmd_para = new short[16][][][];

	public short[][][] wk_move_cmd_para = new short[20][][];

	public short[][] move_ptn_num = new short[16][];

	public short[] wk_move_ptn_num = new short[20];

	/// <summary>
	/// scr_btl_wait, scr_btl_wait_chr, scr_btl_wait_dat and scr_btl_wait_label are parallel arrays
	/// of four entries.
	/// </summary>
	public short[] scr_btl_wait = new short[4];

	public short[] scr_btl_wait_chr = new short[4];

	public int[] scr_btl_wait_dat = new int[4];

	public int[] scr_btl_wait_label = new int[4];

	public int[] btl_que_chr_pos_ini = new int[12];

	public short[] toki_btl_skl_use_select = new short[12];

	/// <summary>
	/// The gchr_ arrays, together with mst_mov_par1/2, mst_nxt_stp, mst_mov_typ and mst_mov_tim,
	/// all have 180 entries, so one index from 0 to 179 selects an entry in each. x and y are
	/// stored as short, while z is int.
	/// </summary>
	public int[] gchr_atr_size_x = new int[180];

	public int[] gchr_atr_size_y = new int[180];

	public int[] gchr_flg = new int[180];

	public int[] gchr_flg2 = new int[180];

	public short[] gchr_x = new short[180];

	public short[] gchr_y = new short[180];

	public int[] gchr_z = new int[180];

	public short[] gchr_old_x = new short[180];

	public short[] gchr_old_y = new short[180];

	public int[] gchr_old_z = new int[180];

	public short[] gchr_object_x = new short[180];

	public short[] gchr_object_y = new short[180];

	public int[] gchr_object_z = new int[180];

	public short[] gchr_bef_x = new short[180];

	public short[] gchr_bef_y = new short[180];

	public int[] gchr_bef_z = new int[180];

	/// <summary>
	/// The many sbyte gchr_ fields only hold -128 to 127. A wider value cast into one wraps without
	/// an error in an unchecked context.
	/// </summary>
	public short[] gchr_add_pru = new short[180];

	public sbyte[] gchr_add_pru_cnt = new sbyte[180];

	public sbyte[] gchr_rot_add = new sbyte[180];

	public sbyte[] gchr_rot_muki = new sbyte[180];

	public sbyte[] gchr_image_num = new sbyte[180];

	public sbyte[] gchr_char_type = new sbyte[180];

	public sbyte[] gchr_muki = new sbyte[180];

	public sbyte[] gchr_move_muki = new sbyte[180];

	public sbyte[] gchr_move_type = new sbyte[180];

	public sbyte[] gchr_atr_type = new sbyte[180];

	public sbyte[] gchr_ofs_x = new sbyte[180];

	public sbyte[] gchr_ofs_y = new sbyte[180];

	public short[] gchr_make_x = new short[180];

	public short[] gchr_make_y = new short[180];

	public int[] gchr_make_z = new int[180];

	public short[] gchr_spd = new short[180];

	public sbyte[] gchr_ptn_cnt = new sbyte[180];

	public sbyte[] gchr_make_muki = new sbyte[180];

	public sbyte[] gchr_old_move = new sbyte[180];

	public sbyte[] gchr_think_cnt = new sbyte[180];

	public sbyte[] gchr_act_cnt = new sbyte[180];

	public sbyte[] gchr_muki_chg = new sbyte[180];

	public sbyte[] gchr_eve = new sbyte[180];

	public sbyte[] gchr_fuk = new sbyte[180];

	public sbyte[] gchr_fuk_mode = new sbyte[180];

	public sbyte[] gchr_fuk_move_cnt = new sbyte[180];

	public sbyte[] gchr_ang_cnt = new sbyte[180];

	public sbyte[] gchr_ang_idx = new sbyte[180];

	public sbyte[] gchr_ang = new sbyte[180];

	public sbyte[] gchr_make_ang = new sbyte[180];

	public short[] gchr_hp_max = new short[180];

	public short[] gchr_bas_spd = new short[180];

	public sbyte[] gchr_rot_add_frame = new sbyte[180];

	public sbyte[] gchr_rot_add_frame_add = new sbyte[180];

	public int[] gchr_add_z = new int[180];

	public int[] gchr_add_zspd = new int[180];

	public sbyte[] gchr_stp_cnt = new sbyte[180];

	public short[] gchr_hp = new short[180];

	public sbyte[] gchr_blend_add_cnt = new sbyte[180];

	public sbyte[] gchr_blend_add_num = new sbyte[180];

	/// <summary>
	/// The bup arrays and face_type through tere_type all have three entries, so one index from 0
	/// to 2 selects a row across them.
	/// </summary>
	public short[] bupNum = new short[3];

	public short[] bupPosX = new short[3];

	public short[] bupPosY = new short[3];

	public sbyte[] bupOldNum = new sbyte[3];

	public sbyte[] bupImg = new sbyte[3];

	public short[] bupCnt = new short[3];

	public short[] bupChr = new short[3];

	public sbyte[] face_type = new sbyte[3];

	public sbyte[] mouth_type = new sbyte[3];

	public sbyte[] face_sub_type = new sbyte[3];

	public sbyte[] mouth_sub_type = new sbyte[3];

	public sbyte[] tere_type = new sbyte[3];

	/// <summary>
	/// The worp_ arrays share 120 entries. worp_para starts with 120 null int rows, which must be
	/// assigned before their parameters can be read.
	/// </summary>
	public sbyte[] worp_flg = new sbyte[120];

	public short[] worp_x = new short[120];

	public short[] worp_y = new short[120];

	public int[] worp_atr_size_x = new int[120];

	public int[] worp_atr_size_y = new int[120];

	public sbyte[] worp_image_num = new sbyte[120];

	public sbyte[] worp_muki = new sbyte[120];

	public sbyte[] worp_height = new sbyte[120];

	public sbyte[] worp_para_cnt = new sbyte[120];

	public int[][] worp_para = new int[120][];

	public sbyte[] worp_map_name = new sbyte[120];

	public sbyte[] worp_bit_num = new sbyte[120];

	public int[] worp_target_atr_size_x = new int[120];

	public int[] worp_target_atr_size_y = new int[120];

	public bool[] kibako_open_chr_flg = new bool[4];

	public sbyte[] btl_req_wait_time = new sbyte[12];

	public sbyte[] stan_chk_flg = new sbyte[12];

	public int[] disp_pri_tbl = new int[12];

	public bool[] btl_req_wait_time_chk = new bool[12];

	public string menu_title = "";

	/// <summary>
	/// makFlgIdx has 180 entries, the same as the gchr_ arrays, and makWorpIdx has 120, the same as
	/// the worp_ arrays. makMedalIdx has a single element, so only index 0 is valid.
	/// </summary>
	public int[] makFlgIdx = new int[180];

	public int[] makWorpIdx = new int[120];

	public int[] makMstIdx = new int[10];

	public int[] makObjIdx = new int[60];

	public int[] makMedalIdx = new int[1];

	public int[] makParDat = new int[64];

	/// <summary>
	/// scr_data is a flat sbyte block of 180000 entries. scr_label stores ints, so its values are
	/// not limited to short's 32767 ceiling.
	/// </summary>
	public sbyte[] scr_data = new sbyte[180000];

	public int[] scr_label = new int[200];

	/// <summary>
	/// scr_hensu, mem_hensu, mem_hensu_q and mem_hensu_btl all have 4500 shorts. scr_flg and the
	/// three mem_flg arrays all have 2000 sbytes. Equal lengths within each family let a full
	/// Array.Copy move one array onto another.
	/// </summary>
	public short[] scr_hensu = new short[4500];

	public short[] mem_hensu = new short[4500];

	public sbyte[] scr_flg = new sbyte[2000];

	public sbyte[] mem_flg = new sbyte[2000];

	public short[] mem_hensu_q = new short[4500];

	public sbyte[] mem_flg_q = new sbyte[2000];

	public short[] mem_hensu_btl = new short[4500];

	public sbyte[] mem_flg_btl = new sbyte[2000];

	/// <summary>
	/// scr_msg, bk_scr_msg and bk_a_msg have three null strings each, the same count as the
	/// StringBuilders in a_msg and the ints in scr_msg_cnt.
	/// </summary>
	public string[] scr_msg = new string[3];

	public string[] bk_scr_msg = new string[3];

	public string[] bk_a_msg = new string[3];

	public int[] ret_idx = new int[8];

	public short[][] uin_posi = new short[4][];

	public string[] rnd_msg_tmp = new string[4];

	public short[] tefe_lock_tbl = new short[200];

	/// <summary>
	/// top_msg_tbl has 30 null short rows alongside 30 null strings in top_msg.
	/// </summary>
	public short[][] top_msg_tbl = new short[30][];

	public string[] top_msg = new string[30];

	public int[] msg_num = new int[20];

	/// <summary>
	/// The msg_if_jmp_ arrays each hold two values, so indexes 0 and 1 select two parallel sets.
	/// </summary>
	public int[] msg_if_jmp_map = new int[2];

	public int[] msg_if_jmp_lavel = new int[2];

	public int[] msg_if_jmp_x = new int[2];

	public int[] msg_if_jmp_y = new int[2];

	public int[] msg_if_jmp_muki = new int[2];

	public short[] msg_if_jmp_lavel_adr = new short[2];

	public int[] scr_msg_cnt = new int[3];

	public int[] code_put_work = new int[10];

	public string[] code_put_work_str = new string[10];

	public string[] menu_one_page_data = new string[450];

	/// <summary>
	/// The efe_buff_data_ arrays, efe_buff_hatudou_pos and efe_buff_target_pos share 200 entries.
	/// The Vector3 entries start at Vector3.zero.
	/// </summary>
	public short[] efe_buff_data_efe_no = new short[200];

	public short[] efe_buff_data_efe_file_no = new short[200];

	public sbyte[] efe_buff_data_wait_cnt = new sbyte[200];

	public sbyte[] efe_buff_data_end_flg = new sbyte[200];

	public sbyte[] efe_buff_data_efe_ani_end_idx = new sbyte[200];

	public sbyte[] efe_buff_data_mode = new sbyte[200];

	public sbyte[] efe_buff_data_act_mode = new sbyte[200];

	public short[] efe_buff_data_mk_wait = new short[200];

	public Vector3[] efe_buff_hatudou_pos = new Vector3[200];

	public Vector3[] efe_buff_target_pos = new Vector3[200];

	public sbyte[] area_emy_idx_tbl = new sbyte[9];

	/// <summary>
	/// Unlike the string arrays, each of these three slots gets a fresh StringBuilder at
	/// construction. Append or Clear can therefore be called immediately, and the builders are
	/// reused instead of being reallocated.
	/// </summary>
	public StringBuilder[] a_msg = new StringBuilder[]{new StringBuilder(), new StringBuilder(), new StringBuilder()};

	public sbyte[] opt_sound_chg_flg = new sbyte[3];

	/// <summary>
	/// The map_top_obj_ arrays share 400 entries. Use flags are sbyte, position, speed, pattern and
	/// time are int, and alpha and work are short.
	/// </summary>
	public sbyte[] map_top_obj_use = new sbyte[400];

	public int[] map_top_obj_x = new int[400];

	public int[] map_top_obj_y = new int[400];

	public int[] map_top_obj_ptn = new int[400];

	public int[] map_top_obj_spdx = new int[400];

	public int[] map_top_obj_spdy = new int[400];

	public int[] map_top_obj_time = new int[400];

	public short[] map_top_obj_alpha = new short[400];

	public short[] map_top_obj_work = new short[400];

	/// <summary>
	/// The title_bg_ arrays form parallel tables of ten entries.
	/// </summary>
	public int[] title_bg_x = new int[10];

	public int[] title_bg_y = new int[10];

	public sbyte[] title_bg_use = new sbyte[10];

	public int[] title_bg_spd = new int[10];

	public int[] kakoi_num = new int[5];

	/// <summary>
	/// The kotei_flo_ arrays share 16 entries each.
	/// </summary>
	public short[] kotei_flo_num = new short[16];

	public short[] kotei_flo_x = new short[16];

	public short[] kotei_flo_y = new short[16];

	public short[] kotei_flo_sx = new short[16];

	public short[] kotei_flo_sy = new short[16];

	/// <summary>
	/// The top_draw_ arrays each have two entries and mix int and short element types.
	/// </summary>
	public int[] top_draw_idx = new int[2];

	public int[] top_draw_x = new int[2];

	public int[] top_draw_y = new int[2];

	public short[] top_draw_pat = new short[2];

	public int[] top_draw_alpha = new int[2];

	public int[] top_draw_rgb_alpha = new int[2];

	public int[] top_draw_kage = new int[2];

	public short[] top_draw_mode = new short[2];

	public short[] top_draw_img_mode = new short[2];

	/// <summary>
	/// kakin_hensuD, kakin_hensuD2 and kakin_hensuD3 hold 100 shorts each. kakin_hensu, further on,
	/// has only 20.
	/// </summary>
	public short[] kakin_hensuD = new short[100];

	public short[] kakin_hensuD2 = new short[100];

	public short[] keep_msg_game = new short[3];

	public int[] menu_move_time = new int[10];

	/// <summary>
	/// A 6 × 2 int block of twelve values, all zero at start.
	/// </summary>
	public int[,] eat_keep_data = new int[6, 2];

	public short[] custom_idx_list = new short[5];

	public short[] slot_param_mode = new short[4];

	public short[] slot_param_lv = new short[4];

	public short[] kakin_hensu = new short[20];

	public int[] custom_exp_list = new int[150];

	public short[] tbox_wep_param = new short[10];

	public int[] efe_pos = new int[3];

	public short[] mst_no_keep_tbl = new short[4];

	public int[] sel_window_enable_tbl = new int[5];

	public short[] skill_gousei = new short[2];

	public short[] generate_data = new short[21];

	public short[] kakin_hensuD3 = new short[100];

	public short[] renzoku_wep_rare_save = new short[11];

	public int[] renzoku_wep_idx_save = new int[11];

	/// <summary>
	/// renzoku_item_no_save and renzoku_item_num_save are 11 × 20 blocks. Their first dimension
	/// matches renzoku_wep_rare_save and renzoku_wep_idx_save, so row i pairs with entry i of those
	/// arrays.
	/// </summary>
	public short[,] renzoku_item_no_save = new short[11, 20];

	public short[,] renzoku_item_num_save = new short[11, 20];

	/// <summary>
	/// Six names pre-set to empty strings, whereas bcombo_skl_keep_tbl has only five entries.
	/// </summary>
	public string[] bcombo_name_tbl = new string[]{"", "", "", "", "", ""};

	public short[] bcombo_skl_keep_tbl = new short[5];

	public int[] bcombo_work_bk = new int[9];

	public short[] zukan_emy_skill = new short[9];

	/// <summary>
	/// map_data, map_data_put, map_atr_cnt and map_dat_height share the 256-row outer length of
	/// map_emy_data. All their rows start null.
	/// </summary>
	public int[][] map_data = new int[256][];

	public int[][] map_data_put = new int[256][];

	public sbyte[][] map_atr_cnt = new sbyte[256][];

	public sbyte[][] map_dat_height = new sbyte[256][];

	/// <summary>
	/// ply_pos_buf and bk_ply_pos_buf each have 12 null rows. Assigning one array as a row of both
	/// would make the two share storage.
	/// </summary>
	public short[][] ply_pos_buf = new short[12][];

	public short[][] bk_ply_pos_buf = new short[12][];

	public short[] ply_sub_jmp_pos = new short[6];

	/// <summary>
	/// These arrays continue the 180-entry gchr_ group, so the same index from 0 to 179 applies.
	/// gchr_height starts with 180 null rows.
	/// </summary>
	public int[] gchr_spd_x = new int[180];

	public int[] gchr_spd_y = new int[180];

	public short[] gchr_stat_idx = new short[180];

	public short[] gchr_dmg = new short[180];

	public short[] gchr_dam_acm = new short[180];

	public short[] gchr_str = new short[180];

	public short[] gchr_def = new short[180];

	public short[] gchr_change = new short[180];

	public short[] gchr_wait_cnt = new short[180];

	public short[] mst_mov_par1 = new short[180];

	public short[] mst_mov_par2 = new short[180];

	public short[] gchr_think_val = new short[180];

	public sbyte[] gchr_bur_chr = new sbyte[180];

	public sbyte[] gchr_talk_flg = new sbyte[180];

	public sbyte[] gchr_spc = new sbyte[180];

	public sbyte[] gchr_alpha = new sbyte[180];

	public sbyte[] gchr_think_dat = new sbyte[180];

	public sbyte[] gchr_dam_cnt = new sbyte[180];

	public sbyte[] gchr_mtk_cnt = new sbyte[180];

	public sbyte[] gchr_atk_cnt = new sbyte[180];

	public sbyte[] gchr_out_cnt = new sbyte[180];

	public sbyte[] gchr_dam_sub = new sbyte[180];

	public sbyte[] gchr_weight = new sbyte[180];

	public sbyte[] gchr_dam_atb = new sbyte[180];

	public sbyte[] mst_nxt_stp = new sbyte[180];

	public sbyte[] mst_mov_typ = new sbyte[180];

	public sbyte[] mst_mov_tim = new sbyte[180];

	public sbyte[] gchr_rot_cnt = new sbyte[180];

	public sbyte[][] gchr_height = new sbyte[180][];

	/// <summary>
	/// The ply_fmov_ arrays share two entries each.
	/// </summary>
	public int[] ply_fmov_x = new int[2];

	public int[] ply_fmov_y = new int[2];

	public int[] ply_fmov_spd = new int[2];

	public int[] ply_fmov_spd_x = new int[2];

	public int[] ply_fmov_spd_y = new int[2];

	public sbyte[] ply_fmov_muki = new sbyte[2];

	/// <summary>
	/// suberi_key and chr_ptn_lock hold two 64-bit values each, starting at zero.
	/// </summary>
	public long[] suberi_key = new long[2];

	public long[] chr_ptn_lock = new long[2];

	public short[] chr_ptn_lock_wait = new short[2];

	public short[] ply_spd_chg = new short[2];

	public short[] ply_dam = new short[2];

	/// <summary>
	/// These two-entry arrays sit alongside the v2_scr_ arrays at the top and use the same 0 and 1
	/// indexing.
	/// </summary>
	public int[] v2_scr_now_x = new int[2];

	public int[] v2_scr_now_y = new int[2];

	public int[] v2_add_scr_x = new int[2];

	public int[] v2_add_scr_y = new int[2];

	public int[] v2_old_scr_x = new int[2];

	public int[] v2_old_scr_y = new int[2];

	/// <summary>
	/// worp_x_ofs and worp_y_ofs extend the 120-entry worp_ group.
	/// </summary>
	public int[] worp_x_ofs = new int[120];

	public int[] worp_y_ofs = new int[120];

	/// <summary>
	/// lift_chr_num and lift_chr_flg are parallel arrays of ten ints.
	/// </summary>
	public int[] lift_chr_num = new int[10];

	public int[] lift_chr_flg = new int[10];

	/// <summary>
	/// The gchr_up_disp_ arrays share eight short entries.
	/// </summary>
	public short[] gchr_up_disp_img = new short[8];

	public short[] gchr_up_disp_pat = new short[8];

	public short[] gchr_up_disp_x = new short[8];

	public short[] gchr_up_disp_y = new short[8];

	public short[] gchr_up_disp_pri = new short[8];

	public short[] gchr_up_disp_alp = new short[8];

	public short[] gchr_up_disp_zom = new short[8];

	public short[] bom_act_mov_pos = new short[2];

	public short[] bom_act_mov_sub = new short[2];

	public short[] throw_chk_pos = new short[2];

	public short[] ply_efe_zan_x = new short[2];

	public short[] ply_efe_zan_y = new short[2];

	public sbyte[] ply_efe_zan_vec = new sbyte[2];

	/// <summary>
	/// The ply_rec_ and ply_fsh_ arrays each have two entries. The Cnt arrays are sbyte, so their
	/// values stay between -128 and 127.
	/// </summary>
	public short[] ply_rec_hp = new short[2];

	public short[] ply_rec_mp = new short[2];

	public short[] ply_rec_hpDec = new short[2];

	public short[] ply_rec_mpDec = new short[2];

	public sbyte[] ply_rec_hpCnt = new sbyte[2];

	public sbyte[] ply_rec_mpCnt = new sbyte[2];

	public sbyte[] ply_fsh_hpCnt = new sbyte[2];

	public sbyte[] ply_fsh_mpCnt = new sbyte[2];

	public short[] chr_eve_pos_fall_x = new short[2];

	public short[] chr_eve_pos_fall_y = new short[2];

	public short[] ply_act_mov_pos = new short[6];

	public short[] ply_act_mov_sub = new short[6];

	public int[] oldMapX = new int[2];

	public int[] oldMapY = new int[2];

	/// <summary>
	/// mst_eve_thk, mst_eve_num and mst_eve_pat share 20 entries.
	/// </summary>
	public sbyte[] mst_eve_thk = new sbyte[20];

	public int[] mst_eve_num = new int[20];

	public int[] mst_eve_pat = new int[20];

	/// <summary>
	/// The brk_ arrays are parallel arrays of ten entries.
	/// </summary>
	public sbyte[] brk_hit_atr = new sbyte[10];

	public sbyte[] brk_hit_cnt = new sbyte[10];

	public short[] brk_chr_x = new short[10];

	public short[] brk_chr_y = new short[10];

	public sbyte[] ply_slw_efe_cnt = new sbyte[2];

	public int[] ply_slw_cnt = new int[2];

	public short[] ply_rep_pos_flg = new short[2];

	public sbyte[] sikake_num = new sbyte[2];

	public short[] sikake_chk_y = new short[2];

	/// <summary>
	/// Two null sbyte rows.
	/// </summary>
	public sbyte[][] hako_nose_chr = new sbyte[2][];

	/// <summary>
	/// The itemDsp arrays share eight entries. Positions are int, and counters, effects, indexes
	/// and speeds are short.
	/// </summary>
	public sbyte[] itemDspTch = new sbyte[8];

	public short[] itemDspCnt = new short[8];

	public short[] itemDspEfe = new short[8];

	public short[] itemDspIdx = new short[8];

	public int[] itemDspPosX = new int[8];

	public int[] itemDspPosY = new int[8];

	public int[] itemDspBseX = new int[8];

	public int[] itemDspBseY = new int[8];

	public short[] itemDspSpdX = new short[8];

	public short[] itemDspSpdY = new short[8];

	/// <summary>
	/// atrWlk, atrWlkCnt and chgWlk each hold 600 shorts.
	/// </summary>
	public short[] atrWlk = new short[600];

	public short[] atrWlkCnt = new short[600];

	public short[] chgWlk = new short[600];

	/// <summary>
	/// The draw_ …_fall arrays hold two ints each.
	/// </summary>
	public int[] draw_chr_line_fall = new int[2];

	public int[] draw_chr_zoom_fall = new int[2];

	public int[] draw_chr_zoom_idx_fall = new int[2];

	public int[] draw_fall_line_fall = new int[2];

	/// <summary>
	/// Every tama_ array has exactly one element, so only index 0 is valid and index 1 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public int[] tama_sch = new int[1];

	public int[] tama_ofs_chr = new int[1];

	public int[] tama_flg = new int[1];

	public int[] tama_x = new int[1];

	public int[] tama_y = new int[1];

	public int[] tama_spd = new int[1];

	public int[] tama_spd_x = new int[1];

	public int[] tama_spd_y = new int[1];

	public int[] tama_spd_add = new int[1];

	public int[] tama_han = new int[1];

	public int[] tama_han_add = new int[1];

	public int[] tama_zan_x = new int[1];

	public int[] tama_zan_y = new int[1];

	public int[] tama_zan2_x = new int[1];

	public int[] tama_zan2_y = new int[1];

	public int[] tama_bef_zan_x = new int[1];

	public int[] tama_bef_zan_y = new int[1];

	public int[] tama_bef_zan2_x = new int[1];

	public int[] tama_bef_zan2_y = new int[1];

	public short[] tama_zof_x = new short[1];

	public short[] tama_zof_y = new short[1];

	public short[] tama_size_x = new short[1];

	public short[] tama_size_y = new short[1];

	public short[] tama_str = new short[1];

	public short[] tama_tim = new short[1];

	public short[] tama_deg = new short[1];

	public short[] tama_deg_add = new short[1];

	public short[] tama_near_search_deg = new short[1];

	public short[] tama_img = new short[1];

	public short[] tama_img_pat = new short[1];

	public short[] tama_img_pat_base = new short[1];

	public short[] tama_zan_pat = new short[1];

	public short[] tama_zan_pat2 = new short[1];

	public short[] tama_next_spd = new short[1];

	public short[] tama_next_deg = new short[1];

	public short[] tama_wait = new short[1];

	public short[] tama_life_cnt = new short[1];

	public short[] tama_make_chr = new short[1];

	public short[] tama_alpha = new short[1];

	public short[] tama_zoom = new short[1];

	public short[] tama_search_wait = new short[1];

	public short[] tama_search_dis = new short[1];

	public short[] tama_think_wait = new short[1];

	public short[] tama_data = new short[1];

	/// <summary>
	/// The sbyte tama_ fields from here to the end each hold a single value between -128 and 127.
	/// </summary>
	public sbyte[] tama_map_not_hit_cnt = new sbyte[1];

	public sbyte[] tama_cnt = new sbyte[1];

	public sbyte[] tama_near_search_cnt = new sbyte[1];

	public sbyte[] tama_lv = new sbyte[1];

	public sbyte[] tama_efe = new sbyte[1];

	public sbyte[] tama_blink = new sbyte[1];

	public sbyte[] tama_height = new sbyte[1];

	public sbyte[] tama_ani_cnt = new sbyte[1];

	public sbyte[] tama_next = new sbyte[1];

	public sbyte[] tama_next_cnt = new sbyte[1];

	public sbyte[] tama_next_fre = new sbyte[1];
}
}
