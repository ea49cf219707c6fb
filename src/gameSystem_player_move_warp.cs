/*
 * Moves and relocates the party and other map characters. Speed comes from chr_mov_spd_get, whose
 * doubling depends on boots_chk; the boots timer, like the one in spike_chk, spends durability
 * kept in scr_hensu[3722 + idx]. When a character stands on a fall area, worp_pos_para_set either
 * loads fall objects and starts an event, or sends the character back with damage: others go
 * through gctrl_chara_worp, while the player's target is stored in the worpPos fields.
 * gctrl_chara_worp also keeps both party slots' scr_hensu positions and packed directions in step.
 * Touch, event and item pickups are checked here too, and a picked battle item starts a timer that
 * bos_war_item_ctrl counts down.
 */
using UnityEngine;

public partial class gameSystem
{
    /* マップイベント ヘッダ (終端コード + イベント番号) */
    const int MAPEVT_MAX = 2;
    /* scr_action_chk の makFlg: 1 全ブロック記録、2 続きから検索 */
    const int MAPEVT_CHK_MAKE_1 = 1;
    const int MAPEVT_CHK_MAKE_2 = 2;
    /* bos_war_item_stat_tbl のタイプ (列 0) */
    const int ITEM_BOS_WAR_TYP_VITAL_UP = 1;
    const int ITEM_BOS_WAR_TYP_PROTECT_UP = 2;
    const int ITEM_BOS_WAR_TYP_MOVE_UP = 3;
    const int ITEM_BOS_WAR_TYP_POWER_UP = 4;
    const int ITEM_BOS_WAR_TYP_SLOT_UP = 5;
    /* スロット追加先 (列 7): 0 は何もしない */
    const int ITEM_WAR_SLOT_ADD_NONE = 0;
    /// <summary>
    /// bos_war_item_get reads column 7 as a heal percentage. A row holding ITEM_WAR_SLOT_ADD_TRACK
    /// (1) therefore restores 1% of maximum vitality, and a row holding NONE (0) restores nothing.
    /// </summary>
    const int ITEM_WAR_SLOT_ADD_TRACK = 1;
    /* 落下オブジェクト番号と位置セットの基準; 足す値がそのまま番号、セル */
    const int FALL_BASE = 0;
    /// <summary>
    /// All three bases are 0, so changing one shifts every fall_worp_tbl row that adds to it.
    /// </summary>
    const int CHR_POS_SET_0 = 0;
    const int CHR_POS_SET_1 = 0;
    const int CHR_POS_SET_2 = 0;
    /* 向き 0 右 1 上 2 左 3 下 */
    const int EVE_DEF_UP = 1;
    /* btl_item_dat_tbl TYPE: ply_getItem_chk が見る bit 16 */
    const int ITEM_DAT_TYP_BATTLE = 16;
    /// <summary>
    /// Message numbers stored as column 2 (MSG_NO) of btl_item_dat_tbl. Row k holds
    /// MSG_BTL_ITM_(k+1), so item 0 maps to message 1.
    /// </summary>
    const int MSG_BTL_ITM_001 = 1;
    const int MSG_BTL_ITM_002 = 2;
    const int MSG_BTL_ITM_003 = 3;
    const int MSG_BTL_ITM_004 = 4;
    const int MSG_BTL_ITM_005 = 5;
    const int MSG_BTL_ITM_006 = 6;
    const int MSG_BTL_ITM_007 = 7;
    const int MSG_BTL_ITM_008 = 8;
    const int MSG_BTL_ITM_009 = 9;
    const int MSG_BTL_ITM_010 = 10;
    const int MSG_BTL_ITM_011 = 11;
    const int MSG_BTL_ITM_012 = 12;
    const int MSG_BTL_ITM_013 = 13;
    const int MSG_BTL_ITM_014 = 14;
    const int MSG_BTL_ITM_015 = 15;
    const int MSG_BTL_ITM_016 = 16;
    const int MSG_BTL_ITM_017 = 17;
    const int MSG_BTL_ITM_018 = 18;
    const int MSG_BTL_ITM_019 = 19;
    const int MSG_BTL_ITM_020 = 20;
    const int MSG_BTL_ITM_021 = 21;
    const int MSG_BTL_ITM_022 = 22;
    const int MSG_BTL_ITM_023 = 23;
    const int MSG_BTL_ITM_024 = 24;
    const int MSG_BTL_ITM_025 = 25;
    const int MSG_BTL_ITM_026 = 26;
    const int MSG_BTL_ITM_027 = 27;
    const int MSG_BTL_ITM_028 = 28;
    const int MSG_BTL_ITM_029 = 29;
    const int MSG_BTL_ITM_030 = 30;
    const int MSG_BTL_ITM_031 = 31;
    const int MSG_BTL_ITM_032 = 32;
    const int MSG_BTL_ITM_033 = 33;
    const int MSG_BTL_ITM_034 = 34;
    const int MSG_BTL_ITM_035 = 35;
    const int MSG_BTL_ITM_036 = 36;
    const int MSG_BTL_ITM_037 = 37;
    const int MSG_BTL_ITM_038 = 38;
    const int MSG_BTL_ITM_039 = 39;
    const int MSG_BTL_ITM_040 = 40;
    const int MSG_BTL_ITM_041 = 41;
    /* scr_hensu[4000] のシステムフラグ */
    const int SH_BIT_0002 = 0x0002;
    /// <summary>
    /// The bits of scr_hensu[4000] read in this file work as follows. chr_mov_spd_get allows
    /// doubled speed unless both 0x0002 and 0x0080 are set. gctrl_chara_worp clears 0x0020 on every
    /// warp. 0x0800 switches gctrl_chara_worp from recording party positions to reading them back.
    /// </summary>
    const int SH_BIT_0008 = 0x0008;
    const int SH_BIT_0020 = 0x0020;
    const int SH_BIT_0040 = 0x0040;
    const int SH_BIT_0080 = 0x0080;
    const int SH_BIT_0400 = 0x0400;
    const int SH_BIT_0800 = 0x0800;
    /// <summary>
    /// Evaluates to { 406, 2 }. gctrl_Scr_event_go_chk_sub passes index 1 (MAPEVT_MAX) to
    /// scr_action_chk_sub.
    /// </summary>
    int[] tbl_make_base = { 404 + MAPEVT_MAX, MAPEVT_MAX };
    /// <summary>
    /// Paired with tbl_make_base by index. The event check passes index 1, which is
    /// MAPEVT_CHK_MAKE_2.
    /// </summary>
    int[] tbl_make_makFlg =
	{
		MAPEVT_CHK_MAKE_1,
		MAPEVT_CHK_MAKE_2
	};
    /// <summary>
    /// Indexed by the low 12 bits of an item carrying bit 0x4000 (see ply_getItem_chk).
    /// bos_war_item_get reads column 7 as a heal percentage, column 8 as a percentage applied to
    /// scr_hensu[3722 + idx] (a negative value lowers it) and column 9 as the countdown length,
    /// which is 3 in every row. An index of 14 or more throws IndexOutOfRangeException.
    /// </summary>
    short[][] bos_war_item_stat_tbl = new short[][]
    {
    //タイプ    体力     防御     移動力     攻撃     体力先     防御先     スロット追加先   スロット追加   無敵化時間   アイコン   絵   名前
        new short[]{    0,      0,      0,      0,      0,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     0,     0,     -1 },
        new short[]{    ITEM_BOS_WAR_TYP_VITAL_UP,      30,      0,      0,      0,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     1,     1,     1 },
        new short[]{    ITEM_BOS_WAR_TYP_PROTECT_UP,      0,      15,      0,      0,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     2,     2,     2 },
        new short[]{    ITEM_BOS_WAR_TYP_MOVE_UP,      0,      0,      30,      0,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     3,     3,     3 },
        new short[]{    ITEM_BOS_WAR_TYP_POWER_UP,      0,      0,      0,      20,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     4,     4,     4 },
        new short[]{    ITEM_BOS_WAR_TYP_SLOT_UP,      0,      0,      0,      0,      0,      0,  ITEM_WAR_SLOT_ADD_TRACK,          1,          3,     5,     5,     5 },
        //体力回復
        new short[]{    ITEM_BOS_WAR_TYP_VITAL_UP,      30,      0,      0,      0,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     1,     1,     1 },
        new short[]{    ITEM_BOS_WAR_TYP_VITAL_UP,      -10,      0,      0,      0,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     1,     1,     1 },
        //能力アップの上がるパラメータと自分パーティの誰に上がるか
        new short[]{    ITEM_BOS_WAR_TYP_VITAL_UP,      30,      0,      0,      0,      1,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     1,     1,     1 },
        new short[]{    ITEM_BOS_WAR_TYP_VITAL_UP,      30,      0,      0,      0,      2,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     1,     1,     1 },
        new short[]{    ITEM_BOS_WAR_TYP_PROTECT_UP,      0,      15,      0,      0,      0,      1,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     2,     2,     2 },
        new short[]{    ITEM_BOS_WAR_TYP_PROTECT_UP,      0,      15,      0,      0,      0,      2,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     2,     2,     2 },
        new short[]{    ITEM_BOS_WAR_TYP_MOVE_UP,      0,      0,      30,      0,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     3,     3,     3 },
        new short[]{    ITEM_BOS_WAR_TYP_MOVE_UP,      0,      0,      1,      0,      0,      0,  ITEM_WAR_SLOT_ADD_NONE,          0,          3,     3,     3,     3 },
    };

//落ちるエリア
// 0-3	マップ上の座標左上辺X、左上辺Y、右下辺X、右下辺Y
// 4	8bit=Map 左6bit＝Flag右2bit
// 5	発生したかどうかのフラグ
    int[][] fall_area_tbl = new int[][]
    {
        new int[]{ 29, 31, 33, 33, 25, 0 },//落ちるエリアと落ちてくる位置
        new int[]{ 34, 31, 37, 33, 25, 0 },
        new int[]{ 29, 36, 31, 37, 25, 0 },
        new int[]{ 32, 36, 33, 37, 25, 0 },
        new int[]{ 34, 36, 36, 37, 25, 0 },
        new int[]{ 37, 36, 38, 37, 25, 0 },
        new int[]{ 29, 38, 35, 39, 25, 0 },
        new int[]{ 29, 27, 31, 30, 25, 0 },
        new int[]{ 32, 27, 33, 30, 25, 0 },
        new int[]{ 34, 27, 37, 30, 25, 0 },
        new int[]{ 38, 29, 39, 33, 25, 0 },
        new int[]{ 31, 33, 33, 35, 25, 0 },
        new int[]{ 29, 27, 29, 27, 5, 0 },
        new int[]{ 38, 29, 39, 29, 5, 0 },
        new int[]{ 23, 23, 23, 23, 5, 0 },
        new int[]{ 38, 20, 38, 20, 5, 0 },
        new int[]{ 31, 31, 31, 31, 10, 0 },
        new int[]{ 39, 24, 42, 24, 15, 0 },
        new int[]{ 70, 15, 70, 15, 15, 0 },
        new int[]{ 72,  4, 72,  4, 15, 0 },
        new int[]{ 84,  2, 84,  2, 15, 0 },
        new int[]{ 72, 60, 72, 60, 15, 0 },
        new int[]{ 108, 74, 108, 74, 15, 0 },
        new int[]{ 72, 60, 72, 60, 26, 0 },
        new int[]{ 127, 19, 127, 19, 27, 0 },
        new int[]{ 127, 33, 127, 33, 27, 0 },
        new int[]{  49,  2,  49,  2, 26, 0 },
        new int[]{  53, 11,  53, 11, 26, 0 },
        new int[]{  49,  2,  49,  2, 27, 0 },
        new int[]{  53, 11,  53, 11, 27, 0 },
        new int[]{  13, 51,  13, 51, 30, 0 },
        new int[]{  13, 62,  13, 62, 30, 0 },
        new int[]{  44, 88,  44, 88, 30, 0 },
        new int[]{ 44+25, 88+25,  44+26, 88+26, 30, 0 },
        new int[]{  50, 88,  50, 88, 30, 0 },
        new int[]{  43, 45,  43, 45, 34, 0 },
        new int[]{  43, 48,  43, 48, 34, 0 },
        new int[]{  96, 37,  96, 37, 34, 0 },
        new int[]{  96, 35,  96, 35, 34, 0 },
        new int[]{ 127, 12, 127, 12, 30, 0 },
        new int[]{ 165, 15, 165, 15, 26, 0 },
        new int[]{ 174, 10, 174, 10, 26, 0 },
        new int[]{ 185,  2, 195, 2, 26, 0 },
        new int[]{ 181, 10, 181, 10, 26, 0 },
        new int[]{ -1, -1, -1, -1, -1, -1 },
    };

//チップの高さで決定できるもの
// 0	発生個数
// 1-3	出現アイテム
    int[][] fall_worp_tbl = new int[][]
    {
        new int[]{ 3, FALL_BASE + 0, FALL_BASE + 1, FALL_BASE + 2 },//落ちるオブジェクト番号
        new int[]{ 3, FALL_BASE + 3, FALL_BASE + 4, FALL_BASE + 5 },
        new int[]{ 3, FALL_BASE + 4, FALL_BASE + 5, FALL_BASE + 6 },
        new int[]{ 3, FALL_BASE + 2, FALL_BASE + 3, FALL_BASE + 4 },
        new int[]{ 3, FALL_BASE + 5, FALL_BASE + 6, FALL_BASE + 1 },
        new int[]{ 3, FALL_BASE + 1, FALL_BASE + 2, FALL_BASE + 3 },
        new int[]{ 3, FALL_BASE + 6, FALL_BASE + 0, FALL_BASE + 4 },
        new int[]{ 3, FALL_BASE + 0, FALL_BASE + 1, FALL_BASE + 2 },
        new int[]{ 3, FALL_BASE + 3, FALL_BASE + 4, FALL_BASE + 5 },
        new int[]{ 3, FALL_BASE + 4, FALL_BASE + 5, FALL_BASE + 6 },
        new int[]{ 3, FALL_BASE + 2, FALL_BASE + 3, FALL_BASE + 4 },
        new int[]{ 3, FALL_BASE + 5, FALL_BASE + 6, FALL_BASE + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 0, CHR_POS_SET_1 + 1, (3 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 0, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 1, CHR_POS_SET_1 + 1, (5 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 1, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 2, CHR_POS_SET_1 + 1, (23 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 2, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 3, CHR_POS_SET_1 + 1, (25 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 3, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 4, CHR_POS_SET_1 + 1, (23 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 4, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 5, CHR_POS_SET_1 + 1, (25 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 5, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 6, CHR_POS_SET_1 + 1, (39 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 6, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 7, CHR_POS_SET_1 + 1, (23 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 7, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 8, CHR_POS_SET_1 + 1, (25 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 8, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 9, CHR_POS_SET_1 + 1, (39 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 9, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 10, CHR_POS_SET_1 + 1, (37 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 10, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 11, CHR_POS_SET_1 + 1, (3 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 11, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 12, CHR_POS_SET_1 + 1, (5 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 12, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 13, CHR_POS_SET_1 + 1, (23 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 13, CHR_POS_SET_1 + 1 },
        new int[]{ 5, CHR_POS_SET_0 + 14, CHR_POS_SET_1 + 1, (25 << 2) | EVE_DEF_UP, 	CHR_POS_SET_0 + 14, CHR_POS_SET_1 + 1 },
        new int[]{ 3, CHR_POS_SET_1 + 1, CHR_POS_SET_2 + 15, CHR_POS_SET_2 + 15 },
        new int[]{ 3, CHR_POS_SET_1 + 1, CHR_POS_SET_2 + 16, CHR_POS_SET_2 + 16 },
        new int[]{ 3, CHR_POS_SET_2 + 17, CHR_POS_SET_2 + 17, CHR_POS_SET_2 + 17 },
        new int[]{ 3, CHR_POS_SET_2 + 17, CHR_POS_SET_2 + 17, CHR_POS_SET_2 + 17 },
        new int[]{ 3, CHR_POS_SET_2 + 17, CHR_POS_SET_2 + 17, CHR_POS_SET_2 + 17 },
        new int[]{ 5, CHR_POS_SET_2 + 17, CHR_POS_SET_2 + 18, (27 << 2) | EVE_DEF_UP, 	CHR_POS_SET_2 + 17, CHR_POS_SET_2 + 18 },
        new int[]{ 5, CHR_POS_SET_2 + 19, CHR_POS_SET_2 + 20, (27 << 2) | EVE_DEF_UP, 	CHR_POS_SET_2 + 19, CHR_POS_SET_2 + 20 },
        new int[]{ 5, CHR_POS_SET_2 + 21, CHR_POS_SET_2 + 22, (15 << 2) | EVE_DEF_UP, 	CHR_POS_SET_2 + 21, CHR_POS_SET_2 + 22 },
        new int[]{ 5, CHR_POS_SET_2 + 23, CHR_POS_SET_2 + 24, (15 << 2) | EVE_DEF_UP, 	CHR_POS_SET_2 + 23, CHR_POS_SET_2 + 24 },
        new int[]{ -1, -1, -1, -1 },
    };

    /// <summary>
    /// Indexed directly by item number. ply_getItem_chk tests bit 16 of TYPE. The battle items'
    /// own table (TYPE, U_TBL, MSG_NO); the general item table is item_dat_tbl (gameSystem_func.cs).
    /// </summary>
    int[][] btl_item_dat_tbl = new int[][]
    {	/* TYPE, U_TBL, MSG_NO */
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_001 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_002 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_003 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_004 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_005 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_006 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_007 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_008 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_009 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_010 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_011 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_012 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_013 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_014 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_015 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_016 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_017 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_018 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_019 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_020 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_021 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_022 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_023 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_024 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_025 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_026 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_027 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_028 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_029 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_030 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_031 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_032 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_033 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_034 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_035 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_036 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_037 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_038 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_039 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_040 },
        new int[]{ ITEM_DAT_TYP_BATTLE, 0, MSG_BTL_ITM_041 },
    };

    /* ----------------------------------------
    機能	プレイヤー移動
    戻り値       ----------------------------------------*/
    private int player_main_sub(GameLib app, int num)
    {
        int py = 0;

        return py;
    }

    /* ----------------------------------------
    機能	キャラクター 通常移動速度の取得
    戻り値       移動速度
    ----------------------------------------*/
    private int chr_mov_spd_get(GameLib app)
    {
        int py;
        // The base step is 60 / cel_move_cnt in integer division, so cel_move_cnt must be nonzero.
        // With cel_move_cnt 15 the base is 4, and it doubles to 8 below.
        py = 60 / cel_move_cnt;

        // Doubling is considered unless both SH_BIT_0002 and SH_BIT_0080 are set. It also needs no
        // warp walk, no script lock, no pushed character (pshChr -1) and a nonzero speed_max_chk.
        if ((app.scr_hensu[4000] & SH_BIT_0002) == 0 ||
            (app.scr_hensu[4000] & SH_BIT_0080) == 0)
        {
            if (app.worpWalk == 0 && Scr_lock_chk(app) == false && app.pshChr == -1 && speed_max_chk(app) != 0)
            {
                py *= 2;
            }
        }

        // A nonzero scr_flg[KEY_DIR_23] overrides everything above. The result becomes twice the
        // base, or exactly the base when its low byte is 1; for example, 0x0101 gives the base.
        if (app.scr_flg[KEY_DIR_23] != 0)
        {
            py = 60 / cel_move_cnt * 2;
            if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0)
            {
                py = 60 / cel_move_cnt * 2;
            }

            if ((app.scr_flg[KEY_DIR_23] & 0xff) == 1)
            {
                py = 60 / cel_move_cnt;
            }
        }

        return py;
    }

    /// <summary>
    /// Returns 1 when sys_save[9] is nonzero, boots are active, or bos_war_item_spc_chk(app, 2) is
    /// positive. The || short-circuits, so boots_chk, which rewrites app.boots_time, runs only when
    /// sys_save[9] is 0.
    /// </summary>
    private int speed_max_chk(GameLib app)
    {
        int py = 0;

        if (app.sys_save[9] != 0 ||
            boots_chk(app) == true ||
            bos_war_item_spc_chk(app, 2) > 0)
        {
            py = 1;
        }

        return py;
    }

    private void boots_ctrl(GameLib app)
    {
        int py;
        // idx is the current player's party slot, and scr_hensu[3722 + idx] is the durability the
        // boots consume; nothing happens while it is 0 or less.
        int idx = app.scr_hensu[269 + app.plyIdx];

        if (app.scr_hensu[3722 + idx] > 0) /* 寿命があるか */
        {
            py = app.boots_time;
            if (py > 0)
            {
                // Unequipping the boots while the timer runs drops the timer to 0 without costing
                // durability.
                if (soubi_status_chk(app, app.plyIdx, 0B1111000000000000) == 0) /* 靴装備 */
                {
                    py = 0;
                }
                else
                {
                    py--;
                    // When the timer reaches 0, one durability point is spent unless
                    // bos_war_item_spc_chk(app, 2) is nonzero, and the value is clamped at 0.
                    if (py <= 0)
                    {
                        /* 無敵アイテムではないか */
                        if (bos_war_item_spc_chk(app, 2) == 0)
                        {
                            app.scr_hensu[3722 + idx]--;
                            if (app.scr_hensu[3722 + idx] < 0)
                            {
                                app.scr_hensu[3722 + idx] = 0;
                            }
                        }
                    }
                }
            }
            else /* 靴のフラグを確認し、セットする */
            {
                // With the timer at 0 it is reloaded to six times the equipment check result. For
                // example, a result of 1 gives 6 calls before the next point is spent, and a
                // result of 0 leaves the timer idle.
                py = soubi_status_chk(app, app.plyIdx, 0B1111000000000000); /* 靴装備 */
                py = py * 6;
            }
            // Written back only while durability is positive, so the timer keeps its last value
            // once durability hits 0.
            app.boots_time = py;
        }
    }

    /* ----------------------------------------
    機能	靴チェック
    戻り値       true = 靴 on                 false = 靴 off             ----------------------------------------*/
    private bool boots_chk(GameLib app)
    {
        // Uses the same reload rule as boots_ctrl but never decrements, so repeated calls in one
        // frame spend no durability; it still writes app.boots_time.
        bool py = false;
        int num;
        int idx = app.scr_hensu[269 + app.plyIdx];

        if (app.scr_hensu[3722 + idx] > 0) /* 寿命があるか */
        {
            num = app.boots_time;
            if (num > 0)
            {
                if (soubi_status_chk(app, app.plyIdx, 0B1111000000000000) == 0) /* 靴装備 */
                {
                    num = 0;
                }
            }
            else /* 靴のフラグを確認し、セットする */
            {
                num = soubi_status_chk(app, app.plyIdx, 0B1111000000000000); /* 靴装備 */
                num = num * 6;
            }
            app.boots_time = num;
            // Active with a running timer or the chk_ply_spc(app, plyIdx, 8) effect. Both are
            // tested only while durability is positive.
            if (num > 0 || /* 無敵アイテム効果 */
                chk_ply_spc(app, app.plyIdx, 8) != 0)
            {
                py = true;
            }
        }

        if (py == true)
        {
            // Even when active, the result is false while scr_msg_wait is 3 or the script is
            // locked, which also cancels the doubled speed in chr_mov_spd_get.
            if (app.scr_msg_wait == 3 ||
                Scr_lock_chk(app) == true)
            {
                py = false;
            }
        }
        return py;
    }
    /* ----------------------------------------
    機能	みのチェック
    戻り値       true = みの on               false = みの off             ----------------------------------------*/
    private bool spike_chk(GameLib app)
    {
        bool py = false;
        int num;
        int idx = app.scr_hensu[269 + app.plyIdx];


        // Unlike boots, durability is paid up front. When spike_time is 0 and the equipment check
        // returns n > 0, the cost 5n is taken from scr_hensu[3722 + idx] and also becomes the new
        // timer.
        if (app.spike_time == 0)
        {
            num = soubi_status_chk(app, app.plyIdx, 0B1101000000000000);/* めの部分*/
            if (num > 0)
            {
                // For example, n = 2 costs 10. With durability 25, durability drops to 15 and
                // spike_time is set to 10, then decremented to 9 before returning. With durability
                // 8 the cost cannot be paid, so nothing is charged and the timer stays 0.
                num *= 5;
                if (app.scr_hensu[3722 + idx] < num)
                {
                    num = 0;
                }
                app.scr_hensu[3722 + idx] -= (short)num;
                if (app.scr_hensu[3722 + idx] < 0)
                {
                    app.scr_hensu[3722 + idx] = 0;
                }
            }
            app.spike_time = num;
        }
        else
        {
            // A timer that was already running makes the result true for this call, even if the
            // equipment check below then clears the timer.
            py = true;
        }

        num = app.spike_time;
        if (num > 0)
        {
            // Unequipping clears the timer at once. Otherwise it drops by one per call, so a cost
            // of 10 lasts 10 calls, counting the charging call.
            if (soubi_status_chk(app, app.plyIdx, 0B1101000000000000) == 0)/* めの部分*/ 
            {
                num = 0;
                app.spike_time = num;
            }
            else
            {
                num--;
                app.spike_time = num;
            }
        }

        // chk_ply_spc(app, plyIdx, 6) keeps the effect on without a timer or durability.
        if (num > 0 || /* 無敵アイテム効果 */
            chk_ply_spc(app, app.plyIdx, 6) != 0)
        {
            py = true;
        }

        return py;
    }

    void srip_spc_key_set(GameLib app)
    {
        // Converts the facing direction or stored keys into movement key bits and queues them with
        // spc_key_set for KEY_ALL_WORK_IDX / (60 / cel_move_cnt) steps. not_srip_cnt is cleared on
        // every call, even during a warp walk.
        app.not_srip_cnt = 0;
        if (app.worpWalkOld <= 0) /* vitualWalkの時抜ける */
        {
            long py = 0;
            // Directions follow move_muki_get2. 0 maps to 64, 1 to 1, 2 to 128 and 3 to 8, and
            // diagonals 4-7 OR two of these (4 gives 64|1). 127 or any other value leaves py at 0.
            switch (app.gchr_move_muki[app.plyIdx])
            {
                case 127: break;
                case 0: py = 64; break;
                case 1: py = 1; break;
                case 2: py = 128; break;
                case 3: py = 8; break;
                case 4: py = 64 | 1; break;
                case 5: py = 128 | 1; break;
                case 6: py = 128 | 8; break;
                case 7: py = 64 | 8; break;
            }
            // A joy_memo of -1 queues nothing. Recorded move bits in joy_memo take priority.
            // Otherwise a facing direction is required, and the current joy_chk bits are
            // preferred; the facing bits are used only when joySripKey still holds a move bit.
            if (app.joy_memo != -1)
            {
                if ((app.joy_memo & DEF_KEY_MOVE) != 0)
                {
                    spc_key_set(app, app.joy_memo & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
                    // joySripKey is cleared after each queue, so the facing fallback does not
                    // repeat until joySripKey gets a move bit again.
                    app.joySripKey = 0;
                }
                else
                {
                    if (py != 0)
                    {
                        if ((app.joy_chk & DEF_KEY_MOVE) != 0 ||
                            (app.joySripKey & DEF_KEY_MOVE) != 0)
                        {
                            if ((app.joy_chk & DEF_KEY_MOVE) != 0)
                            {
							    spc_key_set(app,  app.joy_chk & DEF_KEY_MOVE,  KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
							    app.joy  = app.joy_chk ;
                                app.joySripKey = 0;  
                            }
                            else
                            {
                                spc_key_set(app, py & DEF_KEY_MOVE, KEY_ALL_WORK_IDX / (60 / cel_move_cnt), 1);
                                app.joy = py;
                                app.joySripKey = 0;  
                            }
                        }
                    }
                }
            }
        }
    }


    void ply_pos_correct(GameLib app, int num, int spd)
    {
        int rx, ry;

        // spd is capped at the base step 60 / cel_move_cnt. It must be positive because it is used
        // as a divisor.
        if (spd > 60 / cel_move_cnt)
        {
            spd = 60 / cel_move_cnt;
        }

        // Snaps both axes down to a multiple of spd; for example, spd 4 and x 123 give remainder 3
        // and x 120. C# % keeps the dividend's sign, so a negative coordinate moves toward zero
        // (-5 becomes -4).
        rx = app.gchr_x[num] % spd;
        ry = app.gchr_y[num] % spd;

        if (rx != 0)
        {
            // gchr_x and gchr_object_x get the same snapped value. ply_fmov_x is reset to its
            // 16.16 fixed-point form so later fractional motion starts from the grid point.
            app.gchr_x[num] = app.gchr_object_x[num] -= (short)rx;
            app.ply_fmov_x[num] = app.gchr_x[num] << 16;
        }
        if (ry != 0)
        {
            app.gchr_y[num] = app.gchr_object_y[num] -= (short)ry;
            app.ply_fmov_y[num] = app.gchr_y[num] << 16;
        }
    }

    sbyte line_hit_chk(GameLib app, int num, int chkNum)
    {
        // Returns the direction from num toward chkNum (0 right, 1 up, 2 left, 3 down), or -1 when
        // no side applies. num's box uses gchr_x/y while chkNum's uses gchr_object_x/y, and sx, sy
        // make num's far edge inclusive.
        int sx = app.gchr_atr_size_x[num] - 1;
        int sy = app.gchr_atr_size_y[num] - 1;
        int cx = app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] / 2);
        int cy = app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] / 2);


        // The band through chkNum's centre x is tested first. When num straddles both centre lines
        // only up or down can be reported, and an overlapping box returns -1.
        if (app.gchr_x[num] <= cx && app.gchr_x[num] + sx >= cx)						/* 線上x */
        {
            // For example, chkNum at y 100 with height 48 has its bottom edge at 147. num at y 150
            // lies below it, so chkNum is up (1); touching edges count.
            if (app.gchr_y[num] >= app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1)) /* 上 */
            {
                return 1;
            }
            else if (app.gchr_y[num] + sy <= app.gchr_object_y[chkNum])					/* 下 */
            {
                return 3;
            }
        }
        else if (app.gchr_y[num] <= cy && app.gchr_y[num] + sy >= cy)					/* 線上y */
        {
            // Edges may touch: num.x equal to chkNum's right edge still counts as right of it and
            // returns 2.
            if (app.gchr_x[num] >= app.gchr_object_x[chkNum] + (app.gchr_atr_size_x[chkNum] - 1)) /* 右 */
            {
                return 2;
            }
            else if (app.gchr_x[num] + sx <= app.gchr_object_x[chkNum])					/* 左 */
            {
                return 0;
            }
        }
        return -1;
    }

    sbyte move_muki_get(GameLib app, short srcX, short srcY, short dstX, short dstY)
    {
        short s1;//x	
        short s2;//y
        sbyte no;

        // Gives a four-way direction along the dominant axis. A tie, including equal points, goes
        // horizontal: (0,0)→(3,-3) and (0,0)→(0,0) give 0. (0,0)→(-5,3) gives 2 and (0,0)→(2,-7)
        // gives 1.
        s1 = (short)(dstX - srcX);
        s2 = (short)(dstY - srcY);

        if (s1 < 0)
        {
            s1 *= -1;
        }
        if (s2 < 0)
        {
            s2 *= -1;
        }

        if (s1 < s2)
        {
            if (dstY > srcY)
            {
                no = 3;
            }
            else
            {
                no = 1;
            }
        }
        else
        {
            if (dstX < srcX)
            {
                no = 2;
            }
            else
            {
                no = 0;
            }
            
        }

        return no;
    }
    sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY)
    {
        short s1;		//x
        short s2;		//y
        sbyte no ;

        s1 = (short)(dstX - srcX);
        s2 = (short)(dstY - srcY);

        if (s1 < 0)
        {
            s1 *= -1;
        }
        if (s2 < 0)
        {
            s2 *= -1;
        }

        // Any offset on both axes, however small, gives a diagonal: 4 up-right, 5 up-left, 6
        // down-left, 7 down-right. For example, (0,0)→(100,1) gives 7. Only a pure axis move or
        // equal points fall back to the four-way rule.
        if (s1 != 0 && s2 != 0)
        {
            if (dstY > srcY)
            {
                if (dstX < srcX)
                {
                    no = 6;
                }
                else
                {
                    no = 7;
                }
            }
            else
            {
                if (dstX < srcX)
                {
                    no = 5;
                }
                else
                {
                    no = 4;
                }
            }
        }
        else
        {
            if (s1 < s2)
            {
                if (dstY > srcY)
                {
                    no = 3;
                }
                else
                {
                    no = 1;
                }
            }
            else
            {
                if (dstX < srcX)
                {
                    no = 2;
                }
                else
                {
                    no = 0;
                }
            }
        }
        return no;
    }

    void worp_pos_para_set(GameLib app, int num)
    {
        int i, j;
        int makFlg = 0, blkCnt;
        short x, y, chr = 0;
        int chrChk;

        // Characters 0 and 1 are party slots, and one whose scr_hensu[269 + num] is negative is
        // skipped entirely. Higher numbers are not checked.
        if (num < 2) {

            if (app.scr_hensu[269 + num] < 0) { /* Not Party */
                return;
            }
        }

        // An old_ply_act_num that points at this character is dropped before the fall is handled.
        if (num == app.old_ply_act_num)
        {
            app.old_ply_act_num = -1;
        }

        // Dividing the position by 60 gives the tile that is compared against fall_area_tbl
        // columns 0-3.
        x = (short)(app.gchr_x[num] / 60);
        y = (short)(app.gchr_y[num] / 60);

        // Packs scr_hensu[299] (6 bits) above scr_hensu[300] to match column 4. For example, 6 and
        // 1 give (6 << 2) | 1 = 25, the value of the first twelve rows.
        chrChk = ((app.scr_hensu[299] & 0x3f) << 2) |
            (app.scr_hensu[300] << 0);

        // Counts the rows before the -1 sentinel; with the table as written, blkCnt is 44.
        for (blkCnt = 0; fall_area_tbl[blkCnt][0] != -1; blkCnt++)
        {
        }

        // The first row wins when it is for this map, its rectangle holds the tile (all four edges
        // inclusive) and its column 5 is 0. i then selects the fall_worp_tbl row with the same
        // index, or its last row when i is past the end.
        for (i = 0; i < blkCnt; i++)
        {
            if (chrChk == fall_area_tbl[i][4])/* 対象のマップか */
            {
                if (x >= fall_area_tbl[i][0] &&
                    y >= fall_area_tbl[i][1] && 
                    x <= fall_area_tbl[i][2] &&
                    y <= fall_area_tbl[i][3])
                {
                    if (fall_area_tbl[i][5] == 0)
                    {
                        break;
                    }
                }
            }
        }

        // fall_worp_tbl has 37 rows including its sentinel. No match (i = 44) and matches at rows
        // 37-43 are therefore clamped to index 36, whose count of -1 sends control to the return
        // branch below.
        if (i >= fall_worp_tbl.Length)
        {
            i = fall_worp_tbl.Length - 1;
        }
        app.makParCnt = (short)fall_worp_tbl[i][0];/* 出現アイテム個数 */

        if (app.scr_hensu[4003] != 0) /* プロローグ落下制御 */
        {
            app.scr_hensu[4003] = 0;
            // Unless SH_BIT_0040 is set, consuming scr_hensu[4003] also clears SH_BIT_0002. makFlg
            // then selects direct fall damage further down.
            if ((app.scr_hensu[4000] & SH_BIT_0040) == 0)
            {
                app.scr_hensu[4000] &= ~SH_BIT_0002; /* システムフラグ */
            }
            makFlg = 1;
        }

        if (app.makParCnt > 0)/* 出現する */
        {
            // Columns 1-3 are copied as stored into makParDat[0..2]; for a 3-count row that is the
            // whole payload.
            for (j = 0; j < 3; j++)
            {
                app.makParDat[j] = (short)fall_worp_tbl[i][j + 1];
            }

            // For a count above 3, j is 3 after the loop, so column 4 of the row is split: bits
            // 2-7 go to makParDat[3] and bits 0-1 to makParDat[4], and the count becomes 5. For
            // example, 13 splits into 3 and 1.
            if (app.makParCnt > 3)/* ３個以上は、圧縮データ */
            {
                chr = (short)fall_worp_tbl[i][j + 1];
                int temp = (short)((chr >> 0) & 3);
                app.makParDat[j] = (short)((chr >> 2) & 0x3f);
                app.makParDat[j + 1] = temp;
                app.makParCnt = 5;
            }

            // For character type 0 the fall starts script event 46, with scr_hensu[11] naming the
            // falling character. With SH_BIT_0008 set, the active partner first gets flag 16 and
            // old_ply_act_num is cleared.
            if (app.gchr_char_type[num] == 0) /* 主人公 */
            {
                if ((app.scr_hensu[4000] & SH_BIT_0008) != 0)
                {
                    app.gchr_flg[app.ply_act_num] |= 16; /* ボルダリングフラグ */
                    app.old_ply_act_num = -1;
                }
                app.scr_hensu[11] = (short)num;
                app.scr_hensu[3] = 46;/* ボルダリングイベント呼び出し */
                app.scr_hensu[0] = 1; /* 実行開始 */
 
                if (makFlg != 0) /* プロローグの時 */
                {
                    app.mst_lok_fall = 1; /* 落下ダメージ直接 */
                }
            }
            else
            {
                app.gchr_flg[num] |= 16; /* ボルダリングフラグ */
            }
        }
        else
        {
            // With no fall objects the character is sent back. Other types return to
            // gchr_make_x/y. Type 0 uses the position saved in scr_hensu[3732 + num] and [3734 +
            // num], and sets ply_ent_flg to 3, which gctrl_chara_worp reads.
            app.ply_ent_flg = 0;
            x = app.gchr_make_x[num];
            y = app.gchr_make_y[num];

            if (app.gchr_char_type[num] == 0) /* 主人公 */
            {
                app.ply_ent_flg = 3;
                x = app.scr_hensu[3732 + num];
                y = app.scr_hensu[3734 + num];

                /* 自機ダメージ挿入 */
                chr = 0;
                short idx = app.scr_hensu[269 + num];
                if (idx >= 0 && idx < 2)
                {
                    // Fall damage is 5% of scr_hensu[3720 + idx], truncated, and never leaves HP
                    // below 1; a value of 200 costs 10 and 19 costs 0. A party index outside 0-1
                    // costs nothing.
                    chr = (short)((app.scr_hensu[3720 + idx] * 5) / 100);
                }
                app.gchr_hp[num] -= chr;
                if (app.gchr_hp[num] <= 0)
                {
                    app.gchr_hp[num] = 1;
                }

                /* ソーンダメージ */
                if ((app.scr_hensu[4000] & 128) != 0)
                {
                    // With bit 128 (SH_BIT_0080) set, the other slot, (num + 1) & 1, takes the
                    // same 5% damage based on its own party index.
                    int idx2 = (num + 1) & 1;
                    int idx3 = app.scr_hensu[269 + idx2];

                    if (idx3 >= 0 && idx3 < 2)
                    {
                        chr = (short)((app.scr_hensu[3720 + idx3] * 5) / 100);
                        app.gchr_hp[idx2] -= chr;
                        if (app.gchr_hp[idx2] <= 0)
                        {
                            app.gchr_hp[idx2] = 1;
                        }
                    }
                }

                /* 穴に落ちたので */
                app.cptDrw |= 2;
                // The current player is not moved here. Its target, facing and the map from
                // scr_hensu[3730 + plyIdx] are stored in worpPosX/Y, worpMuki and worpMap, along
                // with scr_hensu[6] = 6 and local_map_jmp = -1. gctrl_chara_worp is called
                // directly only for the other party member.
                if (num == app.plyIdx)
                {
                    app.worpPosX = x;
                    app.worpPosY = y;
                    app.worpMuki = app.gchr_muki[num];
                    app.worpMap = app.scr_hensu[3730 + app.plyIdx];
                    app.scr_hensu[6] = 6;
                    app.local_map_jmp = -1;
                }
                else
                {
                    gctrl_chara_worp(app, num, (short)x, (short)y, app.gchr_muki[num]);
                }
            }
            else
            {
                gctrl_chara_worp(app, num, (short)x, (short)y, app.gchr_muki[num]);
            }

            // sp_chr_hensu_set runs for every character sent back, whatever its type.
            sp_chr_hensu_set(app, num);  
        }
    }

    void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki)
    {
        int i;

        // For the current player, ms_lock_cnt is cleared and fukidasi_ctrl(app, -1) runs before
        // anything moves; several later steps also apply only to the current player.
        if (num == app.plyIdx)
        {
            app.ms_lock_cnt = 0;
            fukidasi_ctrl(app, -1);
        }

        // Party slots clear pending damage and animation lock, and old_speed is set to -1 for any
        // party warp.
        if (num < 2)
        {
            app.ply_dam[num] = 0;
            app.old_speed = -1;
            if (num == app.plyIdx)
            {
                app.first_suberi_flg = 0;
            }
            app.chr_ptn_lock_wait[num] = 0;
        }

        app.scr_hensu[4000] &= ~SH_BIT_0020; /* システムフラグ */

        app.next_sroll_init = 2;
        // Scroll position -9999 and next_sroll_init 2 are set on every warp. map_jamp_flg is
        // raised only when map_loop_worp_flg is false.
        app.scr_x = 	app.scr_y = -9999;
        if (app.map_loop_worp_flg == false)
        {
            app.map_jamp_flg = true;
        }
        app.add_scr_x = app.add_scr_y = 0;
        // Only the low byte of muki is used from here on, and that byte is what goes into the
        // packed direction word.
        muki &= 0xFF;

        if (num == app.plyIdx)
        {
            spc_key_init(app);
        }
            
        // gchr and gchr_object coordinates are set together. Party slots also reset ply_fmov to
        // 16.16 fixed point so the fractional mover stays in step.
        app.gchr_x[num] = app.gchr_object_x[num] = chipx;
        app.gchr_y[num] = app.gchr_object_y[num] = chipy;
        if (num < 2)
        {
            app.ply_fmov_x[num] = app.gchr_x[num] << 16;
            app.ply_fmov_y[num] = app.gchr_y[num] << 16;

            if ((app.scr_hensu[4000] & SH_BIT_0800) == 0) /* プレイヤーパーティが、通常通り移動 */
            {
                // With ply_ent_flg of 2 or more (worp_pos_para_set passes 3), the target is
                // recorded in scr_hensu[3732 + num] and [3734 + num], and the direction goes into
                // scr_hensu[3873]: the low byte for slot 0, the high byte for slot 1. For example,
                // slot 1 facing 3 turns 0x0002 into 0x0302.
                if (app.ply_ent_flg >= 2)
                {
                    app.scr_hensu[3732 + num] = chipx;
                    app.scr_hensu[3734 + num] = chipy;
                    if (num == 0)
                    {
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff00) | (muki & 0xff));
                    }
                    else
                    {
                        app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff) | ((muki & 0xff) << 8));
                    }

                    // For the current player without SH_BIT_0002, the partner slot receives the
                    // same position and facing unless worpPosXSub/YSub or worpMukiSub hold an
                    // override. Each override is reset to -1 once used.
                    if (app.plyIdx == num)
                    {
                        if ((app.scr_hensu[4000] & SH_BIT_0002) == 0)
                        {
                            short muki2 = muki;
                            short x2 = chipx;
                            short y2 = chipy;
                            if (app.worpMukiSub != -1)
                            {
								muki2 = app.worpMukiSub;
								app.worpMukiSub = -1;
                            }
                            if (app.worpPosXSub != -1)
                            {
                                x2 = (short)app.worpPosXSub;
                                y2 = (short)app.worpPosYSub;
                                app.worpPosXSub = 
                                app.worpPosYSub = -1;
                            }

                            // num is switched to the partner here and switched back at the end of
                            // the block. Without the second toggle, every later step of the method
                            // would act on the partner.
                            num = (num+1) & 1;
                            app.scr_hensu[3732 + num] = x2;
                            app.scr_hensu[3734 + num] = y2;
				            if( num == 0 )
				            {
				            	app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff00)|(muki2&0xff));
				            }
				            else
				            {
				            	app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff)|((muki2&0xff)<<8));
				            }
				            app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki2;
                            num = (num + 1) & 1;
                        }
                    }
                }
            }
            else /* 直接移動 */
            {
                // With SH_BIT_0800 set, the passed position is replaced by the stored one, except
                // for ply_sub_num while SH_BIT_0002 is set. chipx, chipy and muki change with it,
                // so later steps use the stored values.
                if (num != app.ply_sub_num ||
                    (app.scr_hensu[4000] & SH_BIT_0002) == 0)
                {
                    chipx = app.gchr_x[num] =
                    app.gchr_object_x[num] = app.scr_hensu[3732 + num];
                    chipy = app.gchr_y[num] =
                    app.gchr_object_y[num] = app.scr_hensu[3734 + num];
                    if (num == 0)
                    {
                        muki = (short)(app.scr_hensu[3873] & 0xff);
                    }
                    else
                    {
                        muki = (short)((app.scr_hensu[3873] >> 8) & 0xff);
                    }
                }
            }
        }

        if (app.ply_ent_flg > 0) /* 1:save load 2:hole */
        {
            // Values 1 and 2 set worpWalk and worpWalkOld to 4 for the current player unless
            // SH_BIT_0080 or SH_BIT_0800 is set; a value of 3 does not.
            if (num == app.plyIdx &&
                app.ply_ent_flg <= 2 &&
                (app.scr_hensu[4000] & (SH_BIT_0080 | SH_BIT_0800)) == 0)
            {
                app.worpWalkOld =
                app.worpWalk = 4; /* クリック移動防止 コレで主人公が*/
            }
            // Only value 1 records the position again here, with the same partner copy as above,
            // and calls ply_buf_chg. Any positive value is reset to 0 afterwards, so the flag
            // covers a single warp.
            if (app.ply_ent_flg < 2) /* bellsとかではあり得ない */
            {
                if (num == app.plyIdx)
                {
                    if ((app.scr_hensu[4000] & SH_BIT_0800) == 0) /* プレイヤーパーティが、通常通り移動 */
                    {
                        app.scr_hensu[3732 + num] = chipx;
                        app.scr_hensu[3734 + num] = chipy;
                        if (num == 0)
                        {
                            app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff00) | (muki & 0xff));
                        }
                        else
                        {
                            app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff) | ((muki & 0xff) << 8));
                        }

                        if ((app.scr_hensu[4000] & SH_BIT_0002) == 0)
                        {
                            short muki2 = muki;
                            short x2 = chipx;
                            short y2 = chipy;
                            if (app.worpMukiSub != -1)
                            {
								muki2 = app.worpMukiSub;
								app.worpMukiSub = -1;
                            }
                            if (app.worpPosXSub != -1)
                            {
                                x2 = (short)app.worpPosXSub;
                                y2 = (short)app.worpPosYSub;
                                app.worpPosXSub = 
                                app.worpPosYSub = -1;
                            }

                            num = (num+1) & 1;
                            app.scr_hensu[3732 + num] = x2;
                            app.scr_hensu[3734 + num] = y2;
				            if( num == 0 )
				            {
				            	app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff00)|(muki2&0xff));
				            }
				            else
				            {
				            	app.scr_hensu[3873] = (short)((app.scr_hensu[3873] & 0xff)|((muki2&0xff)<<8));
				            }
				            app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki2;
                            num = (num + 1) & 1;
                        }
                    }

                    ply_buf_chg(app, chipx, chipy, 0);
                }
            }
            app.ply_ent_flg = 0;
        }

        // Facing is applied after the bookkeeping, so under SH_BIT_0800 it is the stored
        // direction. chr_height_set is then called with the final position.
        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;

        chr_height_set(app, num);

        if (num == app.scr_hensu[4001])/* ソーンキャラ */
        {
            // If scr_hensu[290] is nonzero, the view goes to the other slot first and then back to
            // num. The walk-end flag is restored from its backup, and the backup is cleared.
            if (app.scr_hensu[290] != 0)
            {
                app.scr_now_x = app.gchr_x[(num + 1) & 1];
                app.scr_now_y = app.gchr_y[(num + 1) & 1];
                gctrl_char_view_change(app, (num + 1) & 1);
            }

            app.scr_now_x = app.gchr_x[num];
            app.scr_now_y = app.gchr_y[num];
            gctrl_char_view_change(app, num);
            app.player_walk_end_flg = app.player_walk_end_flg_bk;
            app.player_walk_end_flg_bk = 0;
            app.map_rewrite_flg = 1;

            app.view_char = -1;/* 体力表示キャラ */
            app.scr_flg[KEY_DIR_SC_DN] = 0;	/*1:ｿｰﾝが主人公に合わせて方向変更させようとしている */
            app.flo_ply_sub_flg = 0; /* 0:自機   1:ソーンに変更 */
            app.ply_slw_cnt[0] =	app.ply_slw_cnt[1] = 0;
            if (app.mag_atk_cnt > 0)
            {
                app.mag_atk_cnt = 0;
            }
            app.cptDrw |= 2;	/* マップ描画終了 */

            if (app.ply_efe_num == 5) /* vitualWalk */
            {
                app.worpWalkOld =
                app.worpWalk = 0;
            }

            if (app.scr_flg[KEY_DIR_3] != 0)
            {
                app.scr_flg[KEY_DIR_3] = 0;
            }
            // Enemies (type 1) with flag bit value 1 return to their spawn points unless
            // scr_flg[KEY_DIR_1] is set.
            for (i = app.eveChrCnt - 1; i >= 0; i--)
            {
                if (app.gchr_char_type[i] == 1) /* 敵キャラ */
                {
                    if (app.scr_flg[KEY_DIR_1] == 0 &&
                        (app.gchr_flg[i] & 1) != 0) /* 敵初期化フラグ */
                    {
                        app.gchr_x[i] = app.gchr_object_x[i] = app.gchr_make_x[i];
                        app.gchr_y[i] = app.gchr_object_y[i] = app.gchr_make_y[i];
                        chr_height_set(app, i);
                    }
                }
            }

            // Only tama_flg[0] is cleared, since the loop bound is 1.
            for (i = 0; i < 1; i++)
            {
                app.tama_flg[i] = 0;
            }
        }

        if (num == 0) /* ソーン以外 */
        {
            if (app.scr_hensu[4001] == 0) /* ソーンはいない   キャラセット */
            {
                app.ply_efe_num = 
                app.ply_efe_cnt = -1;		/* エフェクト消去 */
                app.gchr_flg[num] &= ~(1 << 19);
            }
            // A saved old_ply_act_num is restored as ply_act_num and sets SH_BIT_0008, which the
            // next block tests.
            if (app.old_ply_act_num != -1)
            {
                app.scr_hensu[4000] |= SH_BIT_0008; /* システムフラグ */
                app.ply_act_num = app.old_ply_act_num;
                app.old_ply_act_num = -1;
            }

            if ((app.scr_hensu[4000] & (SH_BIT_0008 | 0x0004)) != 0) /* 1:ソーンパーティが、方向を考えずに自由に歩ける */
            {
                // A partner with ply_act_num above 0 is placed at chipx and at gchr_y[num] + 8 -
                // (its height - 1); y 600 with height 48 gives 561. It faces down (3) unless it is
                // character 1, and party slots resync ply_fmov.
                if (app.ply_act_num > 0)
                {
                    chipy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
                    app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
                    app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
                    if (app.ply_act_num != 1)
                    {
                        muki = 3;
                    }
                    app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;
                    if (app.ply_act_num < 2)
                    {
                        app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] << 16;
                        app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] << 16;
                        app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
                    }
                }
                else
                {
                    // With ply_act_num 0 or below, bits 0x0400, 0x0008 and 0x0004 are cleared when
                    // old_ply_act_num is -1; otherwise the saved number is restored.
                    if (app.old_ply_act_num == -1)
                    {
                        app.scr_hensu[4000] &= ~(SH_BIT_0400 | SH_BIT_0008 | 0x0004); /* 解除 */
                    }
                    else
                    {
                        app.scr_hensu[4000] |= SH_BIT_0008;
                        app.ply_act_num = app.old_ply_act_num;
                        app.old_ply_act_num = -1;
                    }
                }
            }
        }

        // A pending fall-line draw is cancelled and the zoom reset to 100, and party characters
        // also reset their per-slot fall values.
        if (app.draw_fall_line != 0)
        {
            app.draw_fall_line = 0;
            app.draw_chr_zoom = 100;
            app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;	/* イベント落ちキャラ番号 */
            if (num < 2)
            {
                app.draw_fall_line_fall[num] = 0;
                app.draw_chr_zoom_fall[num] = 100;
            }
        }
        // now_chr_worp_flg is raised on every call, while map_top_obj_chk runs only for the
        // current player.
        app.now_chr_worp_flg = 1;

        if (num == app.plyIdx)
        {
            map_top_obj_chk(app);
        }
    }

    /* ----------------------------------------
    機能    キャラ接触チェック
    戻り値       接触したキャラ番号  -1 なし
    ----------------------------------------*/
    int chr_touch_chk(GameLib app, int num, short x, short y)
    {
        int dis;
        int i;

        // Scans from the highest index down, so the highest-numbered match wins. When nothing
        // matches, the loop ends with i = -1, which is the "none" result.
        for (i = app.eveChrCnt - 1; i >= 0; i--)
        {
            if (i == num)
            {
                continue;
            }

            // Type 14 characters are skipped, as are those that fail the screen or life checks or
            // carry flag 32.
            if (app.gchr_char_type[i] == 14)
            {
                continue;
            }
            if (chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0) == true)/* 画面内か */
            {
                if (gchr_chk_life(app, i) == true)
                {
                    if ((app.gchr_flg[i] & 32) == 0)
                    {
                        dis = sub_dis_get_light(app, x, y, app.gchr_x[i], app.gchr_y[i]);
                        // Contact needs a distance from (x, y) below num's width minus 16; a width
                        // of 48 accepts distances up to 31.
                        if (dis < app.gchr_atr_size_x[num] - 16)
                        {
                            break;
                        }
                    }
                }
            }
        }
        return i;
    }

    void move_lop_end_set(GameLib app, int num)
    {
        int i;

        // move_chr_chk gives num's movement-loop slot, or a negative value when there is none. The
        // slot's index is set to its count, the object position is synced to gchr_x/y and
        // move_lop_chr is cleared, so the character stops where it stands.
        i = move_chr_chk(app, num);
        if (i >= 0)
        {
            app.move_pos_idx[i] = app.move_pos_cnt[i];
            app.gchr_object_x[num] = app.gchr_x[num];
            app.gchr_object_y[num] = app.gchr_y[num];
            app.move_lop_flg[i] = 0;
            app.move_lop_chr = -1;
            if (num < 2)
            {
                app.ply_fmov_x[num] = app.gchr_x[num] << 16;
                app.ply_fmov_y[num] = app.gchr_y[num] << 16;
            }
        }
    }

    /* ----------------------------------------
    機能    イベント見に行くチェック
    戻り値     true 行く false 行かない
    ----------------------------------------*/
    bool gctrl_Scr_event_go_chk(GameLib app, short ev_num)
    {
        // Mode 0 both checks and starts the event.
        return gctrl_Scr_event_go_chk_sub(app, ev_num, 0);
    }
    bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode)
    {
        bool retFlg = false;
        // scr_move_flg is set to 4 before any check, so it changes even when false is returned.
        app.scr_move_flg = 4;	// キー入力受け付けフラグ処理
        // Nothing is searched when the character has flag bit 29, KEY_DIR_22 is already raised,
        // scr_hensu[3] already holds an event, or the character is type 1.
        if ((app.gchr_flg[ev_num] & (1 << 29)) == 0 &&
            app.scr_flg[KEY_DIR_22] == 0 &&
            app.scr_hensu[3] == 0 &&
            app.gchr_char_type[ev_num] != 1)
        {
            // These writes happen in every mode, before the search result is known: the label into
            // scr_hensu[2], the target into [10] and the player's object position into [3714 +
            // plyIdx] and [3716 + plyIdx].
            app.scr_hensu[2] = app.scr_hensu[15];
            app.scr_hensu[10] = ev_num;
            app.scr_hensu[3714 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[3716 + app.plyIdx] = app.gchr_object_y[app.plyIdx];

            // Called with tbl_make_base[1] (2) and tbl_make_makFlg[1] (MAPEVT_CHK_MAKE_2) under
            // scr_label[scr_hensu[15]]. A negative result means no event.
            int nOne = scr_action_chk_sub(app,
                                          app.scr_label[app.scr_hensu[15]],
                                          tbl_make_base[1],
                                          tbl_make_makFlg[1],
                                          mode);
            if (nOne >= 0)
            {
                int nTwo = get_byte_code(app, nOne + 1);/* 何か事件がある */
                if (nTwo != 0)
                {
                    int nThr = 1;
                    if (nTwo == 22 && eve_msg_go_chk(app) == false)/* この場合はメッセージ無いから行かない */
                    {
                        nThr = 0;
                    }
                    if (nThr == 1)
                    {
                        // Code 4 with set_par_flg 0 zeroes makParCnt even when mode is nonzero.
                        if (nTwo == 4 && app.set_par_flg == 0)/* パーティ規定が0の時はﾕﾎﾞーするな */
                        {
                            app.makParCnt = 0;
                        }
                        // Only mode 0 commits the event. It clears movKey, stores the code as the
                        // pending event with scr_hensu[0] = 2, raises KEY_DIR_22 (which blocks
                        // further searches above) and records plyIdx in scr_hensu[4004]. Other
                        // modes only report true.
                        if (mode == 0)
                        {
                            app.movKey = 0;/* こいつがないと一歩歩く */
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short)nTwo;/* ワープ */
                            app.scr_hensu[0] = 2;/* 実行開始 */
                            app.scr_flg[KEY_DIR_22] = 1;/* マップ飛び越すフラグ  EVENT_SCR_WORP時に使う */
                            app.scr_hensu[4004] = (short)app.plyIdx;
							scr_eve_move_suikomi_init(app);
                            app.scr_msg_next_cnt = 0;
                        }
                        retFlg = true;
                    }
                }
            }
        }
        return retFlg;
    }

    void ply_getItem_chk(GameLib app, int num, int x, int y, int item)
    {
        // The item's point is its position plus 12 on each axis. It is tested against the player's
        // box with both edges inclusive, so the box spans width + 1 units.
        x += 12;
        y += 12;

        if (x >= app.gchr_x[app.plyIdx] &&
            x <= app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] &&
            y >= app.gchr_y[app.plyIdx] &&
            y <= app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx])
        {
            int type;
            int uTbl;
            // Bit 0x4000 marks a battle item whose low 12 bits index bos_war_item_stat_tbl. The
            // return skips btl_item_dat_tbl, so such items need no row there. Other items index
            // btl_item_dat_tbl directly and must be below its 41 rows.
            if ((item & (0x4000)) != 0)
            {
                item &= 0x0FFF;/* 戦闘アイテムテーブル番号 */

                bos_war_item_get(app, item);

                snd_req_sub(app, 12 ,1);

                app.itemDspCnt[num] = 0;
                return;
            }

            // Only bit 16 of TYPE is tested. Battle-type rows read MSG_NO and clear selUse; others
            // call item_chk and start script event 0x3B.
            type = btl_item_dat_tbl[item][0] & 16;

            if (type != 0)
            {
                uTbl = btl_item_dat_tbl[item][2];
                app.selUse = 0;
            }
            else
            {
                item_chk(app, item, 1);
                app.scr_hensu[0] = 1;
                app.scr_hensu[3] = 0x3B;
            }

            // Both branches play sound 12 and clear itemDspCnt[num], the same as the 0x4000 path.
            snd_req_sub(app, 12, 1); /* カーソル */

            app.itemDspCnt[num] = 0;
        }
    }

    /* ----------------------------------------
    機能    戦闘アイテム 初期化＆取得
    戻り値       
    ----------------------------------------*/
    void bos_war_item_init(GameLib app)
    {
        // -1 marks no active item, and a zero timer makes bos_war_item_ctrl_now report 0.
        app.bosWarItemGetNum = -1;
        app.bosWarItemGetTim = 0;
        app.bosWarItemGetTimMax = 0;
    }
    void bos_war_item_get(GameLib app, int item)
    {
        int slot_cnt;
        short _s;
        short _val;

        // A positive column 9 starts the countdown and records the item in bosWarItemGetNum. A
        // value of 0 or below clears any running countdown instead.
        if ((slot_cnt = bos_war_item_stat_tbl[item][9]) > 0)
        {
            app.bosWarItemGetNum = (short)item;
            app.bosWarItemGetTim = 
            app.bosWarItemGetTimMax = (short)slot_cnt;
        }
        else
        {
            bos_war_item_init(app);
        }

        // Column 7 is a heal percentage of maximum vitality scr_hensu[3720 + idx]. It applies only
        // while HP is below that maximum, is capped at it, and zero or negative values do nothing.
        // For example, max 200 and HP 150 with 1 gives 152, while HP 199 gains only 1.
        _s = bos_war_item_stat_tbl[item][7];
        if (_s != 0)
        {
            if (_s > 0)
            {
                int num;
                int idx;
                int partyIdx;
                int snd_flg = 0;
                int rit;

                rit = _s;
                num = app.plyIdx;
                idx = app.scr_hensu[269 + num];
                // The party index must be 0 or 1; otherwise nothing is restored and no sound
                // plays.
                if (idx >= 0 && idx < 2)
                {
                    _val = app.scr_hensu[3720 + idx];

                    _s = _val;
                    if (app.gchr_hp[num] < _s)
                    {
                        _s = (short)(_s * rit / 100);

                        partyIdx = app.gchr_hp[num];
                        if (partyIdx + _s > _val)
                        {
                            _s = (short)(_val - partyIdx);
                        }
                        partyIdx += _s;
                        app.gchr_hp[num] = (short)partyIdx;
                        app.scr_hensu[3718 + idx] = app.gchr_hp[num];/* /プレイヤー体力 */
                        snd_flg = 1;
                    }
                }
                if (snd_flg != 0)
                {
                    // Sound 24 plays once for this column, and only when HP actually changed.
                    snd_req_sub(app, 24, 1);
                }
            }
        }

        // Column 8 works the same way on scr_hensu[3722 + idx], with scr_hensu[3724 + idx] as the
        // ceiling. Truncation matters: a ceiling of 80 with ratio 1 adds 80 * 1 / 100 = 0.
        _s = bos_war_item_stat_tbl[item][8];
        if (_s != 0) /* それぞれの能力値は割合から値を送 */
        {
            if (_s > 0)/* 防御力 *//* 本人 */
            {
                int num;
                int idx;
                int partyIdx;
                int snd_flg = 0;
                int rit;

                rit = _s;
                num = app.plyIdx;
                idx = app.scr_hensu[269 + num];
                if (idx >= 0 && idx < 2)
                {
                    _val = app.scr_hensu[3724 + idx];

                    _s = _val;
                    if (app.scr_hensu[3722 + idx] < _s)
                    {
                        _s =(short)(_s * rit / 100);

                        partyIdx = app.scr_hensu[3722 + idx];
                        if (partyIdx + _s > _val)
                        {
                            _s = (short)(_val - partyIdx);
                        }

                        partyIdx += _s;
                        app.scr_hensu[3722 + idx] = (short)partyIdx;
                        snd_flg = 1;
                    }
                }
                if (snd_flg != 0)
                {
                    snd_req_sub(app, 24, 1);
                }
            }
            else/* 逆引き */
            {
                // A negative column lowers the value by that percentage of the ceiling, floored at
                // 0, and only when the value is above 0. For example, -10 with ceiling 80 takes 8.
                int _bairitsu = _s * -1;
                int num;
                int idx;
                int partyIdx;
                int snd_flg = 0;

                num = app.plyIdx;
                idx = app.scr_hensu[269 + num];/* パーティIdx */
                if (idx >= 0 && idx < 2 && app.scr_hensu[3722 + idx] > 0)
                {
                    _val = app.scr_hensu[3724 + idx];
                    _s = _val;

                    _s = (short)(_s * _bairitsu / 100);
                    partyIdx = app.scr_hensu[3722 + idx];
                    partyIdx -= _s;
                    if (partyIdx < 0)
                    {
                        partyIdx = 0;
                    }
                    app.scr_hensu[3722 + idx] = (short)partyIdx;
                    snd_flg = 1;
                }
                if (snd_flg != 0)
                {
                    snd_req_sub(app, 24, 1);
                }
            }
        }
    }

    int bos_war_item_ctrl_now(GameLib app)
    {
        int py = 0;

        // The countdown pauses while scr_msg_wait is 3 or the script is locked, and the function
        // returns 1 only when a tick would happen.
        if (app.bosWarItemGetTim > 0 &&							/* タイマー有効？ */
            app.scr_msg_wait != 3 &&							/* メッセージ出ている？ */
            Scr_lock_chk(app) == false)							/* Scrロックされている？ */
        {
            py = 1;
        }

        return py;
    }

    void bos_war_item_ctrl(GameLib app)
    {
        if (bos_war_item_ctrl_now(app) != 0)
        {
            // Each call that bos_war_item_ctrl_now allows is one tick. With column 9 at 3, the
            // third tick resets through bos_war_item_init and bosWarItemGetNum returns to -1.
            app.bosWarItemGetTim--;
            if (app.bosWarItemGetTim <= 0)
            {
                bos_war_item_init(app);
            }
        }
    }
}
