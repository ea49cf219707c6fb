/*
 * Manages battle effects as a pool of 200 slots whose fields are split between shared_data arrays
 * and the per-slot arrays here. effect_request and effect_request2 go through effect_request_sub,
 * which either queues one effect with efe_req or, for numbers from 5100 up, expands a chain from
 * anime_link_tbl in ani_link_req, with pos_mov_efe_chk moving positions. draw_req_effect then
 * counts down each slot's wait and hands it to efe_particle_set_sub, and efe_control frees slots
 * based on the req_efe_idx and req_efe_idx2 counters. The rest are helpers: integer angle and root
 * maths, treasure-box item scanning of the script bytes, float timers, image-control slots, layout
 * drawing and a save/restore of input state.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Filled in script order by makeItemNumTbxTbl; entries at or past itemNumTbxTblMax stay 0
	/// after clearTbxPicChange.
	/// </summary>
	private int[] itemNumTbxTbl = new int[32];	// 宝箱のアイテム番号 (最大32)
	/// <summary>
	/// Number of filled entries in itemNumTbxTbl, from 0 to 32; extra box items beyond 32 are
	/// dropped without changing it.
	/// </summary>
	private int itemNumTbxTblMax;				// itemNumTbxTbl の有効数

	/// <summary>
	/// effect_request2 adds one here and takes one from req_efe_idx; while this is positive,
	/// efe_control keeps live slots and sets battle_efe_idx to -1 instead of killing them.
	/// </summary>
	public int req_efe_idx2;					// effect_request2 で数えるエフェクト数
	private bool efe_cam_idx_off_flg;

	// 行動中キャラのモデル (2 は第二の行動者、act_mode 付きエフェクト用)
	private byte now_act_ply_obj_idx, now_act_ply_obj_idx2;
	/// <summary>
	/// For slots with a nonzero act_mode, draw_req_effect copies the "2" set into these fields
	/// before drawing and restores them afterwards.
	/// </summary>
	private GameObject now_act_ply_obj, now_act_ply_obj2;
	private string now_ply_motion_name = "", now_ply_motion_name2 = "";
	private Vector3 now_act_ply_pos, now_act_ply_pos2;

	// 入力ロック中に退避したキー
	private bool isJoyLock;
	/// <summary>
	/// Hold app.joy, joyTrg and joyCnt while input is locked; returnLockJoy writes them back only
	/// if isJoyLock is still set.
	/// </summary>
	private long memJoy, memJoyTrg, memJoyCnt;

	// 画像の制御
	private ImgCtrl[]	imgCtrl = new ImgCtrl[4];	// 同時に動く画像 (保存通知とその背景、お礼ダイアログ)

	/// <summary>
	/// Used by search_deg4096 as the angle value that doubles to a full turn: negative atan2
	/// results get 2 * search_fixpi added, and the final scale divisor is derived from it.
	/// </summary>
	public int	search_fixpi ;

	/// <summary>
	/// Source and target positions per effect slot, indexed like the 200-slot pool; efe_req stores
	/// the tag and tag2 arguments here and draw_req_effect passes them on.
	/// </summary>
	public Vector3[]	efe_buff_hatudou_pos = new Vector3[200];
	public Vector3[]	efe_buff_target_pos = new Vector3[200];

	/// <summary>
	/// btl_com_idx_get reads row 0 when scr_hensu[KEY_DIR_6] is below 100, otherwise row 1 +
	/// koudou_nyuuryoku_idx; all three rows share their first six entries.
	/// </summary>
	readonly	short[][] btl_com_tbl = {
		new short[]{ 3752,3753,4008,3096,0,108,3918 },
		new short[]{ 3752,3753,4008,3096,0,108,3898,3294,3246,3738,3326,1746,1738,2230 },
		new short[]{ 3752,3753,4008,3096,0,108,3087,3337,4027,3344,3258,3343,1724,1253 }
	};
    /// <summary>
    /// Nine base rows of x, y, z, expanded by btl_mon_pos_dat_make to 45 rows of six columns;
    /// pos_mov_efe_chk reads only the first three columns.
    /// </summary>
    readonly	float[,]	btl_mon_pos_dat = btl_mon_pos_dat_make(new float[,]{{0f,0,0},{-1.2f,0,0}, {-1.2f,0,0}, {-5.2f,0,0},{-5.2f,0,0},{-5.2f,0,0},{-6f,0,0},{-6f,0,0},{-6f,0,0}});
	// emy_pos_get_sub reads 45 rows (5 size blocks of 9 areas) of x,y,z and rotation x,y,z:
	// every block repeats the 9 areas, with no rotation.
	static float[,] btl_mon_pos_dat_make(float[,] b) {
		// Columns 3 to 5 are never written and so stay at the default 0f.
		float[,] t = new float[45, 6];
		// i % 9 repeats the base rows in each block of nine; for example row 20 takes base row 2,
		// giving (-1.2, 0, 0).
		for (int i = 0; i < 45; i++) for (int j = 0; j < 3; j++) t[i, j] = b[i % 9, j];
		return t;
	}

	/// <summary>
	/// Returns 1 when idx is the actor at the head of btl_act_que_tbl, or when idx is a player
	/// whose area differs from the actor's by 3 in the matching direction: an area 3 or above pairs
	/// with area - 3, a lower area with area + 3. For example, a player in area 4 matches an actor
	/// in area 1. Any idx at or above btl_ply_max matches only itself.
	/// </summary>
	private int act_chr_chk( GameLib app, int idx ) {
		int	res = 0;
		
		if( idx == app.btl_act_que_tbl[0] ) {
			res = 1;
		} else {
			if( idx < app.btl_ply_max ) {
				if( app.btl_chr_area[idx] >= 3 ) {
					if( app.btl_chr_area[idx] - 3 == app.btl_chr_area[app.btl_act_que_tbl[0]] ) {
						res = 1;
					}
				} else {
					if( app.btl_chr_area[idx] + 3 == app.btl_chr_area[app.btl_act_que_tbl[0]] ) {
						res = 1;
					}
				}
			}
		}

		return res;
	}

	/// <summary>
	/// Returns the position of com in the selected row of btl_com_tbl; when com is not found the
	/// result is 0, the same as a match on the row's first entry.
	/// </summary>
	private int btl_com_idx_get( GameLib app, int com ) {
		int	i;
		int	idx = 0;
		
		if( app.scr_hensu[KEY_DIR_6] < 100 ) {
			for( i=0; i<btl_com_tbl[0].Length; i++ ) {
				if( com == btl_com_tbl[0][i] ) {
					idx = i;
					break;
				}
			}
		} else {
			for( i=0; i<btl_com_tbl[1+app.koudou_nyuuryoku_idx].Length; i++ ) {
				if( com == btl_com_tbl[1+app.koudou_nyuuryoku_idx][i] ) {
					idx = i;
					break;
				}
			}
		}
		return idx;
	}

	/// <summary>
	/// For a player whose area is 3 or above, swaps idx for whatever btl_area_chr_get returns for
	/// area - 3; non-players and players in lower areas come back unchanged.
	/// </summary>
	private int btl_main_chr_get( GameLib app, int idx ) {
		
		if( idx < app.btl_ply_max ) {
			
			if( app.btl_chr_area[idx] >= 3 ) {
				idx = btl_area_chr_get( app, app.btl_chr_area[idx]-3 );
			}
		}
		
		return idx;
	}

	/// <summary>
	/// Counts, among the first leader_num_get(app) characters, those with positive HP and bit
	/// 0x2000 set in btl_chr_stat; a character at 0 HP is never counted, whatever its status bits.
	/// </summary>
	private int btl_ply_rock_cnt_get( GameLib app ) {
		int		idx;
		int		cnt = 0;
		int		ply_max;
		
		ply_max = leader_num_get( app );
		
    	for( idx=0; idx<ply_max; idx++ ) {
		
    		if( app.btl_chr_hp[idx] > 0 ) {
				if( ( app.btl_chr_stat[idx] & 0x2000 ) != 0 ) {
   					cnt++;
				}
			}
		}
		return cnt;
	}

/// <summary>
/// Fixed-point division: x is scaled by _KEY_DIR_SC_UP in int arithmetic before dividing, so x *
/// _KEY_DIR_SC_UP must fit in an int, and y = 0 throws DivideByZeroException.
/// </summary>
public	int	fix_div( int x ,int y	)
	{
		return (int)((x	*_KEY_DIR_SC_UP	)/y	);
	}
	/// <summary>
	/// Fixed-point multiply done in long and then divided by BFIXED; for example fix_mul(12288,
	/// 12288) = 150994944 / 65536 = 2304.
	/// </summary>
	public	int	fix_mul( int x ,int y	)
	{
		return ( int )( ( ( long )x*( long )y	)/BFIXED	);
	}


	/// <summary>
	/// Divisor used by fix_mul; it is static and not readonly, so changing it changes every fix_mul
	/// result.
	/// </summary>
	public	static	long	BFIXED	=65536;
	/// <summary>
	/// Arctangent in a scale of 4096 per unit. Inputs beyond ±unit are replaced by fix_div(unit, x)
	/// and flagged in f1, and the result for those becomes ±fix_div(d, 4096*2) minus the folded
	/// value's term. The loop builds a continued-fraction denominator from i = 3 down to 1. x = 0
	/// gives r = 0 on every pass, and the function returns 0.
	/// </summary>
	public	int	_atan(int	x	)
	{		
		int i ;
		int d ;
		int f1 ;
		int f2  ;
		int r =0 ;

		d =  12867	; // fixed.inc ->   3.1415926536 *	4096
		int unit = 4096;

		// アークタンジェント関数：アークタンジェントを計算

		if ( x > unit ) {			
			f1 = 1;
			x = fix_div( unit, x );			
		}
		else if ( x < -unit ) {			
			f1 = -1;
			x = fix_div( unit, x );			
		}
		else {			
			f1 = 0;
		}

		// Starts with the innermost term. Each pass adds fix_mul(8192, i << 12) (1536 for i = 3)
		// plus 4096 to r, then divides an i²·x² numerator by it, so the order of i matters.
		for( i=3;i>=1;i--) {

			f2 = fix_mul(( i << 12), ( i << 12) );
			f2 = fix_mul( f2 , x );
			f2 = fix_mul( f2 , x );
		
			r = fix_mul( 4096*2 , ( i << 12 ) ) + 4096 + r;
		
			r = fix_div( f2, r );
			
		}

		if ( f1 > 0 ) {
			return fix_div( d, 4096*2 ) - fix_div( x, unit + r );
		}
		else if ( f1 < 0 ) {
			return -fix_div( d, 4096*2 ) - fix_div( x, unit + r );
		}
		else {
			return fix_div( x, unit+r );
		}
	}

	/// <summary>
	/// Angle of (x, y) with d as the half-turn value. The origin gives 0, the y axis gives ±d/2 and
	/// the negative x axis gives d. The positive x axis goes to the general branch: f = 0 there,
	/// and -_atan(0) returns 0.
	/// </summary>
	public	int	_atan2(int y, int x	)
	{
		int	r = 0;
		
		// アークタンジェント２関数：２次元の点(x,y)のアークタンジェントを計算(-PI〜PI)
		int d = 12867;	// fixed.inc -> 3.1415926536 *	4096
		
		if ( x ==0 && y == 0	) {
			r = 0;
		}
		else if ( x == 0 ) {
			if ( y > 0 ) {
				r = d/2;
			}
			else {
				r = -d/2;
			}
		}
		else if ( y == 0 && x < 0 ) {
			r = d;
		}
		else {
	
			// f is y/x in fix_div scale; the quadrant branches below pick the offset from the
			// signs of y and x, not from the sign of f alone.
			int f = fix_div( y, x );
		
			if ( y > 0 && x > 0 ) {
				r = _atan(f);
			}			
			else if ( y > 0 && x < 0 ) {
				r = _atan(f) + d;
			}			
			else if ( y < 0 && x < 0 ) {
				r = -(_atan(-f) + d);
			}
			else {
				r = -_atan(-f);
			}
		}

		return r;
	}

	/// <summary>
	/// Direction from (x1, y1) to (x2, y2) as a value from 0 to 4095. Both deltas are multiplied by
	/// 10 before _atan2, and negative angles are wrapped by adding 2 * search_fixpi. The angle is
	/// then rescaled by ret / val with val / 2 added, so it rounds to the nearest step. val =
	/// search_fixpi * 100 / 128 / KEY_DIR_2 must be nonzero, or the division throws.
	/// </summary>
	public	int	search_deg4096(int x1, int y1, int x2, int y2)
	{
		int	deg = 0;

		int ret = 100;
		int val = ( search_fixpi * ret /128/KEY_DIR_2 );
	
		deg = _atan2( ( y2 - y1 ) * 10, ( x2 - x1 ) * 10 );
		
		if ( deg < 0 ) {
			deg = search_fixpi * 2 + deg;
		}
		
		deg = ( deg * ret + ( val /2 ) ) / val;
		
		// A value that rounds up to a full turn is clamped to 4095 so the result stays within
		// 0–4095.
		if ( deg >= 4096 ) {
			deg = 4095;
		}
				
		return deg;
	}
	
	/// <summary>
	/// Euclidean distance rounded down by get_sqrt; the sum of squares is computed in int and only
	/// then widened to long.
	/// </summary>
	public int get_distance( int x1, int y1, int x2, int y2 )
	{	
		return get_sqrt((x1-x2)*(x1-x2)+(y1-y2)*(y1-y2));
	}
	
	/// <summary>
	/// Integer square root by Newton steps, where x holds r - 1 and r is the running estimate. It
	/// stops once the estimate no longer falls. For example, 10 gives x = 9 and estimates 10, 5, 3,
	/// 3, returning 3; 16 gives 16, 8, 4, 3, 4, returning 4. Inputs of 1 or less, negatives
	/// included, are returned as they are.
	/// </summary>
	public int get_sqrt( long r )
	{	
		long	x;		// 解x
		long	b;		// 解x0
	
		b = r;
		x = r -1;
		
		if ( x > 0 ) {
			do {
				b = r;
				r = ( x / r + r )/ 2;
			}while( b > r );
		}
		return( (int)r );
	}



	/// <summary>
	/// Zeroes the battle position and anchor arrays for indices 0 to KEY_DIR_SC_UP - 1 in
	/// gameLibWork.
	/// </summary>
	void btl_chr_work_init( )
	{
		int i ;
		
		for( i =0;i< KEY_DIR_SC_UP ; i++ ) {
		
			gameLibWork.btl_chr_pos[i] = 0;
		
			gameLibWork.btl_chr_down_x[i] = 0;
			gameLibWork.btl_chr_down_y[i] = 0;
			gameLibWork.btl_chr_top_y[i] = 0;
			gameLibWork.btl_chr_cen_x[i] = 0;
			gameLibWork.btl_chr_cen_y[i] = 0;
		}
	}

	/// <summary>
	/// Adds KEY_DIR_29 to x only for a player whose btl_chr_pos is 2; any other index or position
	/// returns x unchanged.
	/// </summary>
	int pos_x_get( int idx, int x ) {
	
		if( idx < gameLibWork.btl_ply_max ) {
		
			if( gameLibWork.btl_chr_pos[idx] == 2 ) {
				x += KEY_DIR_29;
			}
		}
		return x;
	}

	int pos_y_get( int idx, int y ) {
	
		return y;
	}

	/// <summary>
	/// Stores a scroll offset target and speed in shared_data; a speed of 0 is stored as 1, so the
	/// stored speed is never zero.
	/// </summary>
	void camera_ofs_set( int ofs_x, int spd ) {
	
		shared_data.btl_scr_ofs_x_sub = ofs_x;
		shared_data.btl_scr_ofs_spd = spd;
		
		if( shared_data.btl_scr_ofs_spd == 0 ) shared_data.btl_scr_ofs_spd = 1;
	}

	/// <summary>
	/// Per-slot effect file number; -1 means the slot is free or its draw has already been issued,
	/// and draw_req_effect skips such slots.
	/// </summary>
	static	short[] efe_buff_data_efe_file_no = new short[200];

	/// <summary>
	/// Per-slot character reference: a nonzero value is a 1-based character index (value - 1
	/// indexes btl_req_wait_time) and 0 means none.
	/// </summary>
	static	sbyte[] efe_buff_data_mode = new sbyte[200]; //EFE_BUFF_DATA_MODE[200];
	/// <summary>
	/// Per-slot wait. A positive value is counted down once per draw_req_effect call before
	/// drawing; a value of 0 or below is drawn at once and passed on as value / -100f.
	/// </summary>
	static	short[] efe_buff_data_mk_wait = new short[200]; //EFE_BUFF_DATA_MK_WAIT[200];
	/// <summary>
	/// Per-slot flag: nonzero makes draw_req_effect swap in the second actor model fields while
	/// this slot is drawn.
	/// </summary>
	static	sbyte[] efe_buff_data_act_mode = new sbyte[200]; //EFE_BUFF_DATA_ACT_MODE[200];
	static	float[] efe_buff_data_size = new float[200];

	/// <summary>
	/// Marks a slot free (efe_no -1, file no -1) and resets its position, mode, act_mode and size
	/// to 1. The wait and flag are left as they are because efe_req writes both after calling this.
	/// </summary>
	void efe_init( int buff_no )
	{
		shared_data.efe_buff_data_efe_no[buff_no]=-1;
		shared_data.efe_buff_data_x[buff_no]=0;
		shared_data.efe_buff_data_y[buff_no]=0;
		shared_data.efe_buff_data_z[buff_no]=0;
		efe_buff_data_mode[buff_no]=0;
		efe_buff_data_act_mode[buff_no]=0;

		efe_buff_data_efe_file_no[buff_no]=-1;
		efe_buff_data_size[buff_no] = 1f;
	}

	/// <summary>
	/// Frees all 200 slots and zeroes the request count and the start index for slot searches.
	/// </summary>
	void efe_all_reset( int bmp_st, int cut_st )
	{
		int i;

		for( i= 0 ;i<200;i++ ) {
			efe_init( i );
		}
		shared_data.effect_req_cnt = 0;
		shared_data.efe_req_idx_start = 0;
	}

	void effect_req_cnt_reset()
	{
		shared_data.effect_req_cnt = 0;
	}

	/// <summary>
	/// Claims the first free slot from efe_req_idx_start up to 199 and fills it; pal is stored as
	/// act_mode. Coordinates and wait are cast to short and mode and pal to sbyte, so larger values
	/// are truncated. Returns the slot index, or -1 if none is free in that range.
	/// </summary>
	int efe_req( int efe_file_no,int efe_no, int x, int y, int z, int mode, int wait, int pal, float size,Vector3 tag,Vector3 tag2)
	{
		int i;
		int	start_idx = shared_data.efe_req_idx_start;

		// The start index is used for one call only; any later call searches from 0 unless its
		// caller sets the index again, as ani_link_req does.
		shared_data.efe_req_idx_start = 0;

		for( i= start_idx ;i<200;i++ ) {

			if( shared_data.efe_buff_data_efe_no[i] == -1 ) {
				efe_init( i );
				shared_data.efe_buff_data_efe_no[i]=(short)efe_no;
				shared_data.efe_buff_data_x[i]=(short)x;
				shared_data.efe_buff_data_y[i]=(short)y;
				shared_data.efe_buff_data_z[i]=(short)z;
				efe_buff_data_mode[i]=(sbyte)mode;
				efe_buff_data_efe_file_no[i] = (short)efe_file_no;
				efe_buff_data_mk_wait[i]=(short)wait;

				efe_buff_hatudou_pos [i]= tag;
				efe_buff_target_pos [i]= tag2;
				efe_buff_data_size[i] = size;
				efe_buff_data_act_mode[i]=(sbyte)pal;
				shared_data.efe_buff_data_flg[i] = 0;
				shared_data.effect_req_cnt ++;
				// Effect numbers of 5000 and above take a slot but do not add to req_efe_idx, so
				// they do not affect efe_control's checks.
				if( efe_no < 5000 )
					req_efe_idx++;
				return i;
			}
		} 
		return -1;
	}

	/// <summary>
	/// Ignores -1 so efe_req's failure value can be passed straight in; the request count is never
	/// taken below 0.
	/// </summary>
	void efe_kill( int buff_no )
	{
		if( buff_no != -1 )	{
			efe_init( buff_no );
			if( shared_data.effect_req_cnt > 0 )
				shared_data.effect_req_cnt--;
		}
	}

	/// <summary>
	/// For each occupied slot: if req_efe_idx is 0 or less, either keeps the slot (when
	/// req_efe_idx2 is positive) and sets battle_efe_idx to -1, or kills it and zeroes
	/// req_efe_idx2. req_efe_idx is then clamped to 0. Otherwise the slot just sets
	/// now_effect_draw_flg. With no occupied slots, both flags stay 0.
	/// </summary>
	void efe_control( )
	{
		int i ;

		shared_data.now_effect_draw_flg=0;
		shared_data.efe_chr_draw_flg=0;


		for( i=0;i< 200 ;i++ ) {
			if( shared_data.efe_buff_data_efe_no[i] != -1 ){

				if( req_efe_idx <= 0 )
				{
					if( req_efe_idx2 > 0 ) {
						Glb.Wk.game_system.gameLibWork.battle_efe_idx=-1;
					} else {
						efe_kill( i );
						req_efe_idx2 = 0;
					}
					req_efe_idx = 0;

				} else {
					shared_data.now_effect_draw_flg = 1;
				}
			}
		}
	}


	/// <summary>
	/// Rotates pos[0], pos[1] in place about (cx, cy) by rt with sin_get and cos_get, each product
	/// divided by _KEY_DIR_2 as the fixed-point scale. Each term is truncated on its own, so small
	/// rotations can shift a point by a unit.
	/// </summary>
	void	spr_rotate2( int rt , int cx , int cy , int[] pos	)
	{
		int s,c ;
		int tempx;
		int tempy;

		s = sin_get( rt	);
		c = cos_get( rt	);

		tempx = pos [0]- cx;
		tempy = pos [1 ]- cy;

		pos[0] = (int)( tempx*c/_KEY_DIR_2 - tempy*s/_KEY_DIR_2 + cx);
		pos[1] = (int)( tempx*s/_KEY_DIR_2 + tempy*c/_KEY_DIR_2 +cy );
	}

	/// <summary>
	/// Same as effect_request but moves one count from req_efe_idx to req_efe_idx2. A chain from
	/// ani_link_req may have added several counts to req_efe_idx, yet only one is moved.
	/// </summary>
	int effect_request2(int efe_no, int x, int y, int z, int mode, int wait, float size,Vector3 tag,Vector3 tag2)
	{
		int	res = 0;

		res = effect_request_sub( efe_no, x, y, z, mode, wait, size, 0,tag,tag2 );
		req_efe_idx --;
		req_efe_idx2++;
		return res;
	}


	int effect_request(int efe_no, int x, int y, int z, int mode, int wait, float size,Vector3 tag,Vector3 tag2)
	{
		return effect_request_sub( efe_no, x, y, z, mode, wait, size, 0,tag,tag2 );
	}

	/// <summary>
	/// If efe_pos_hosei_chk returns nonzero for character mode - 1, the position is taken from
	/// gameLibWork.efe_pos instead. Numbers from 5100 up are expanded as chains; others take one
	/// slot with file number 0 and pal 0. The return value is a slot index or -1.
	/// </summary>
	int effect_request_sub(int efe_no, int x, int y, int z, int mode, int wait, float size,int act_mode,Vector3 tag,Vector3 tag2)
	{
		if( Glb.Wk.game_system.efe_pos_hosei_chk (gameLibWork, (int)mode - 1,efe_no )!= 0) {
			x = gameLibWork.efe_pos[0];
			y = gameLibWork.efe_pos[1];
			z = gameLibWork.efe_pos[2];
		}			
		gameLibWork.efe_cam_idx = -1;
		gameLibWork.efe_cam_time = 2;

		efe_cam_idx_off_flg = false;
		
		// Reset here and counted up by the chain or single request, so it ends up holding the
		// entries processed for this request only.
		shared_data.effect_data_num = 0;
		if( efe_no >= 5100 ) {
			if( act_mode != 0 ) {
				return ani_link_req2( efe_no,x,y,z,mode,wait, size, tag, tag2 );
			} else {
				return ani_link_req( efe_no,x,y,z,mode,wait, size, tag, tag2 );
			}			
		} else {
			shared_data.effect_data_num ++;
			return efe_req( 0, efe_no,x,y,z,mode,wait,0, size, tag, tag2 );
		}
	}

	/// <summary>
	/// Runs the pool once: a slot with a positive wait is decremented and sets efe_req_wait_chk; a
	/// slot at 0 or below is drawn and then marked drawn. Occlusion culling is off while either
	/// request counter is nonzero. Drawn slots stay occupied until efe_kill or efe_control frees
	/// them.
	/// </summary>
	void draw_req_effect( int mode, int z_mode )
	{
		int	i;
		bool	hantei_flg;
		
		// Saved so that a slot with act_mode can swap in the second actor fields and the next slot
		// still sees the original ones.
		byte	bk_now_act_ply_obj_idx = now_act_ply_obj_idx;
		GameObject bk_now_act_ply_obj = now_act_ply_obj;
		string	 bk_now_ply_motion_name= now_ply_motion_name;
		Vector3	bk_now_act_ply_pos = now_act_ply_pos;

		if( req_efe_idx != 0 || req_efe_idx2 != 0 )gcam.GetComponent<Camera>().useOcclusionCulling=false;
		else gcam.GetComponent<Camera>().useOcclusionCulling=true;
		
		gameLibWork.efe_req_wait_chk = false;


		for( i=0;i< 200 ;i++ ) {
			if( shared_data.efe_buff_data_efe_no[i] != -1 &&  efe_buff_data_efe_file_no[i]!=-1 ){
				if( efe_buff_data_mk_wait[i] <= 0 ) {

					if( efe_buff_data_act_mode[i] != 0 ) {
						now_act_ply_obj_idx = now_act_ply_obj_idx2;
						now_act_ply_obj = now_act_ply_obj2;
						now_ply_motion_name = now_ply_motion_name2;
						now_act_ply_pos = now_act_ply_pos2;
					}
					
					hantei_flg = true;
					// The draw gets hantei_flg false while the referenced character still has a
					// nonzero btl_req_wait_time.
					if( efe_buff_data_mode[i] > 0 ) {
						if( gameLibWork.btl_req_wait_time[efe_buff_data_mode[i] - 1] != 0 ) {
							hantei_flg = false;
						}
					}
					// A slot tied to a player (mode 1 to btl_ply_max) whose effect is not in
					// efe_non_hanten_chk's list is drawn with 0 and -1; every other slot gets 180
					// and 1. Positions are stored in hundredths and divided by 100f here.
					if ( ( efe_buff_data_mode[i]-1 < gameLibWork.btl_ply_max && efe_buff_data_mode[i] != 0) && (efe_non_hanten_chk( shared_data.efe_buff_data_efe_no[i]) == 0 )) {
						efe_particle_set_sub( shared_data.efe_buff_data_efe_no[i],
							shared_data.efe_buff_data_x[i]/100f,
							shared_data.efe_buff_data_y[i]/100f,
							shared_data.efe_buff_data_z[i]/100f ,0,-1, efe_buff_data_size[i],
							efe_buff_data_mk_wait[i] /-100f,
							efe_buff_hatudou_pos[i],
							efe_buff_target_pos[i],string.Empty, efe_buff_data_mode[i],hantei_flg);
					} else {
						efe_particle_set_sub( shared_data.efe_buff_data_efe_no[i],
							shared_data.efe_buff_data_x[i]/100f,
							shared_data.efe_buff_data_y[i]/100f,
							shared_data.efe_buff_data_z[i]/100f ,180,1, efe_buff_data_size[i],
							efe_buff_data_mk_wait[i] /-100f,
							efe_buff_hatudou_pos[i],
							efe_buff_target_pos[i],string.Empty, efe_buff_data_mode[i],  hantei_flg); 

					}

					if( efe_buff_data_act_mode[i] != 0 ) {
						now_act_ply_obj_idx = bk_now_act_ply_obj_idx;
						now_act_ply_obj = bk_now_act_ply_obj;
						now_ply_motion_name = bk_now_ply_motion_name;
						now_act_ply_pos = bk_now_act_ply_pos;
					}
					// Marks the slot drawn so later calls skip it, while efe_no still keeps it
					// occupied.
					efe_buff_data_efe_file_no[i] = -1;

				} else {
					efe_buff_data_mk_wait[i]-- ;
					gameLibWork.efe_req_wait_chk = true;
				}
			}
		}
		shared_data.draw_counter = 0;

	}
	/// <summary>
	/// Returns 1 only for the four effect numbers in the list, which makes draw_req_effect use its
	/// 180, 1 branch for them.
	/// </summary>
	int efe_non_hanten_chk( int efe_no )
	{
		int[] no = {442,85,86,703 };
		int	i,max;
		int	res = 0;

		max = no.Length;
		for( i=0;i<max;i++) {
			if ( no[i] == efe_no ){
				res = 1;
				break;
			}
		}
		return res;
	}

	void effect_work_init() 
	{
		efe_all_reset( 0, 0 );
	}

	/// <summary>
	/// Stores (no, wait) in the first of KEY_DIR_3 pairs whose first entry is -1; when every pair
	/// is taken the request is dropped.
	/// </summary>
	void one_draw_efe_no_set( int no, int wait )
	{
		int	i;

		for( i = 0;i<KEY_DIR_3 ; i++ ) {
			if( shared_data.one_draw_efe_idx[i*2] == -1 ) {
				shared_data.one_draw_efe_idx[i*2] = (short)no;
				shared_data.one_draw_efe_idx[i*2+1] = (short)wait;
				break;
			}
		}


	}

	/// <summary>
	/// Returns 1 if any stored pair equals both no and wait. The same number with a different wait
	/// does not count as a match.
	/// </summary>
	int one_draw_efe_chk( int no, int wait ) 
	{
		int	i;
		int res = 0;
		for( i= 0; i<KEY_DIR_3 ; i++ ) {
			if( shared_data.one_draw_efe_idx[i*2] == no && shared_data.one_draw_efe_idx[i*2+1] == wait ) {
				res = 1;
			}
		}
		return res;
	}

	/// <summary>
	/// tag is a 1-based character index, and 0 leaves epos untouched. The first mov_efe_tbl row for
	/// efe_idx picks the rule. Mode 0 moves only monsters, to the first row of their area's group
	/// of three. Mode 1 uses the area's column for monsters and btl_chr_pos_dat for players. Mode 2
	/// gives a fixed point, and modes 3 and 4 give two fixed points swapped by side. Effects not
	/// listed keep epos.
	/// </summary>
	void pos_mov_efe_chk( int efe_idx, int tag,int[] epos )
	{
		int	i ;
		int	pos_idx;

		if( tag > 0 ) {
			tag--;

			for( i = 0; i < mov_efe_tbl.Length ; i++ ) {
				if( mov_efe_tbl[i][0] == efe_idx ) {
					if( mov_efe_tbl[i][1] == 0 ) {
						if( tag >= gameLibWork.btl_ply_max ) {
							// Example: a monster in area 10 gives (10 - 6) / 3 * 3 = 3, so base
							// row 3 with x -5.2, stored ×100 in epos.
							pos_idx = ( gameLibWork.btl_chr_area[tag] -6 ) /3 *3;
							epos[0] = (int)( btl_mon_pos_dat[pos_idx,0] * 100 );								
							epos[1] = (int)( btl_mon_pos_dat[pos_idx,1] * 100 );	
							epos[2] = (int)( btl_mon_pos_dat[pos_idx,2] * 100 );
						}
					} else if( mov_efe_tbl[i][1] == 1 ) {
						if( tag >= gameLibWork.btl_ply_max ) {
							// Example: a monster in area 7 gives (7 - 6) % 3 = 1, so base row 1
							// and epos (-120, 0, 0).
							pos_idx = ( gameLibWork.btl_chr_area[tag] -6 ) %3;
							epos[0] = (int)( btl_mon_pos_dat[pos_idx,0] * 100 );								
							epos[1] = (int)( btl_mon_pos_dat[pos_idx,1] * 100 );	
							epos[2] = (int)( btl_mon_pos_dat[pos_idx,2] * 100 );
						} else {
							epos[0] = (int)( gameLibWork.btl_chr_pos_dat[tag,0] * 100 );								
							epos[1] = (int)( gameLibWork.btl_chr_pos_dat[tag,1] * 100 );	
							epos[2] = (int)( gameLibWork.btl_chr_pos_dat[tag,2] * 100 );
						}

					} else if( mov_efe_tbl[i][1] == 2) {
							epos[0] = -530;
							epos[1] = 0;
							epos[2] = 0;

					} else if( mov_efe_tbl[i][1] == 3) {
						if( tag < gameLibWork.btl_ply_max ) {
							epos[0] = - 770;								
							epos[1] = 0;	
							epos[2] = 0;
						} else {
							epos[0] = -350;								
							epos[1] = 0;	
							epos[2] = 0;
						}
					} else if( mov_efe_tbl[i][1] == 4) {
					if( tag >= gameLibWork.btl_ply_max ) {
							epos[0] = - 770;								
							epos[1] = 0;	
							epos[2] = 0;
						} else {
							epos[0] = -350;								
							epos[1] = 0;	
							epos[2] = 0;
						}
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// Expands anime_link_tbl[ani_no - 5100], a list of (effect, delay) pairs ending at the first
	/// -1 in an effect position. A negative effect is recorded as one-shot with its delay, and
	/// every entry whose (number, delay) pair is already recorded is skipped. Entries of 8192 or
	/// more have 8192 removed and are skipped when mode - 1 is the current actor. Returns the
	/// result of the last efe_req call, or -1 if none ran.
	/// </summary>
	int ani_link_req( int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2 )
	{
		int res = -1,next_no;
		int[]	pos = new int[3];
		int	mode_st = mode,start_idx;
		ani_no -= 5100;
		start_idx = shared_data.efe_req_idx_start;
		for( int next_i = 0; anime_link_tbl [ani_no] [next_i * 2] != -1; next_i ++ )
		{
			next_no = anime_link_tbl [ani_no]	[next_i * 2];
			if ( next_no < 0 ){
				next_no *= -1;
			}
			if ( one_draw_efe_chk( next_no,anime_link_tbl [ani_no] [next_i * 2 + 1] ) == 0 ) {

				if ( 	anime_link_tbl [ani_no] [next_i * 2] < 0 ) {
					one_draw_efe_no_set( next_no,anime_link_tbl [ani_no] [next_i * 2 + 1] );
					// Clears the wait time of character mode - 1, so mode must be at least 1 when
					// a chain has one-shot entries.
					gameLibWork.btl_req_wait_time[mode-1] = 0;
				}
				mode = mode_st;
				pos[0] = x;
				pos[1] = y;
				pos[2] = z;

				pos_mov_efe_chk( next_no,mode,pos );
				// Example with wait 0: row 1 {8750,-16,701,12} queues effect 558 with stored wait
				// -(-16) = 16, counted down, and effect 701 with stored wait -12, drawn at once
				// with 0.12 passed on.
				if ( anime_link_tbl [ani_no] [next_i * 2] >=8192 ) {
					next_no = anime_link_tbl [ani_no] [next_i * 2] - 8192;
					if( mode - 1 != gameLibWork.btl_act_que_tbl[0] ) {
						res = efe_req( 0, next_no,pos[0],pos[1],pos[2],mode, ( anime_link_tbl [ani_no] [1 + next_i * 2] + (int)(wait * 100 / 60) ) * -1,0, size, tag, tag2 );
					}
				} else { 
					// A negative delay becomes a positive countdown of -delay + wait. A delay of 0
					// or more becomes a negative stored wait of -(delay + wait * 100 / 60); for
					// example, wait 30 adds 50.
					if ( anime_link_tbl [ani_no] [1 + next_i * 2]  < 0) {
						res = efe_req( 0, next_no,pos[0],pos[1],pos[2],mode, anime_link_tbl [ani_no] [1 + next_i * 2] *-1 + wait, 0, size, tag, tag2 );
					} else {
						res = efe_req( 0, next_no,pos[0],pos[1],pos[2],mode, ( anime_link_tbl [ani_no] [1 + next_i * 2] + (int)(wait * 100 / 60) ) * -1, 0, size, tag, tag2 );
					}
				}
			}
			// efe_req clears the start index, so it is restored after every entry to make each
			// slot search in the chain begin at the caller's start.
			shared_data.efe_req_idx_start = (short)start_idx;
			shared_data.effect_data_num ++ ;
		}
		shared_data.efe_req_idx_start = 0;
		return res;
	}	
	
	
	/// <summary>
	/// Each row is one chain for effect numbers 5100 + row index, in the format read by
	/// ani_link_req. Adding a row extends the accepted numbers, and each row must end with -1 in an
	/// effect position.
	/// </summary>
	readonly int[][] anime_link_tbl = {
		new int[]{ 9701,0,8712,0,0,-17,8194,-14,8213,-10,8218,-14,8211,-10,8215,-13,8223,-14,4291,2,-1 },
		new int[]{ 8750,-16,701,12,-1 },
		new int[]{ 8706,-1,7,-1,8,-2,4294,6,-1 },
		new int[]{ 9401,12,10,-12,11,-12,12,-12,13,-11,14,-11,15,-11,9,-9,16,-9,17,1,18,-2,4294,8,4282,33,4291,30,9403,-4,9480,-9,-1 },
		new int[]{ 5720,-14,8218,-13,8221,-14,8217,-16,21,-1,4294,1,8225,-12,8226,-12,8215,2,8211,-14,8224,-15,-1 },
		new int[]{ 521,10,8704,0,3342,0,5,-11,4289,6,-1 },
		new int[]{ 20,8,22,-3,23,-1,24,-4,4294,13,4294,13, 8193, 9,589,-5,574,2,8192,17,8192,7,5705,-14,8221,-14,8225,-17,8713,0,8216,-12,8204,-13,9580,-12,-1 },
		new int[]{ 8709,17,8710,17,299,-3,-300,-8,-1 },
		new int[]{ 9354,2,-1 },
		new int[]{ 27,2,-1 },
		new int[]{ 1473,0,1474,0,1475,0,-1 },
		new int[]{ 8706,-17,7,0,8,0,9,-3,4294,2,8215,-3,8224,-11,8226,-14,10,-17,11,-19,12,-18,13,-16,14,-14,15,-11,16,-8,17,-1,18,2,22,14,23,14,24,14,25,14,26,14,27,14, 589,17, 574,31,8214,0,8690,6,8201,-12,8216,-14,8213,-14,8218,-14,8211,-13,8227,-13,8212,-12,8217,-11,221,12,303,1,8716,-15,-1 },
		new int[]{ 8706,17,7,0,8,0,9,-3,4294,2,8215,-3,10,-17,11,-19,12,-18,13,-16,14,-14,15,-11,16,-8,17,-1,18,2,28,-2,21,2,-1 },
		new int[]{ 29,-2,30,-6,-1 },
		new int[]{ 31,-6,8704,0,8710,-4,3341,-3,-1 },
		new int[]{ 9340,0,-1 },
		new int[]{ 35,-5,36,-3,37,16,8706,-17,7,0,8,0,9,-11,4294,2,8215,0,10,-17,11,-19,12,-18,13,-16,14,-14,15,-11,16,-8,17,-1,18,2,-1 },
		new int[]{ 38,-6,8704,0,8710,-3,-1 },
		new int[]{ 3277,7,1721,31,9490,-5,-1 },
		new int[]{ 8706,17,7,0,8,0,9,-1,4294,2,8215,-2,10,-17,11,-19,12,-18,13,-16,14,-14,15,-11,16,-8,17,-1,18,2,722,-1,8704,19,232,0,2252,0,2251,0,301,0,2253,0,2255,17,4290,2,8192,14,9311,0,9313,0,9312,0,9480,-3,-1 },
		new int[]{ 49,3,48,-3,46,-9,-1 },
		new int[]{ 8706,17,7,0,8,0,9,-1,4294,2,8215,0,10,-17,11,-19,12,-18,13,-16,14,-14,15,-11,16,-8,17,-1,18,2,721,-1,299,-2,2256,-3,9481,-3,-1 },
		new int[]{ 2256,-17,8709,0,8710,-3,-1 },
		new int[]{ 53,-1,7,-1,8,-2,9,-3,10,-3,11,-2,4293,-3,-1 },
		new int[]{ 10,2,11,-1,12,-1,13,0,14,0,273,-3,226,-2,2253,-3,283,-4,282,-5,281,-4,301,-2,2255,-2,278,-3,8716,-2,-1 },
		new int[]{ 9560,-3,-1 },
		new int[]{ 28,0,8706,17,7,0,8,0,9,-1,4294,2,8215,0,8224,-11,8226,-14,10,-7,11,-4,12,-4,13,-4,14,-4,15,-4,16,-8,17,-1,18,2,34,12,-1 },
		new int[]{ 8694,17,8700,3,8698,-17,8711,-17,8697,-17,8714,-17,8712,3,8702,3,8708,3,8703,3,8701,3,8707,3,8713,7,8692,17,8706,17,8706,17,7,0,8,0,9,-1,4294,2,8215,-19,8224,-16,8226,-15,10,-17,11,10,12,8,13,7,14,6,15,5,16,3,17,-1,18,2,5734,-13,5745,-11,5735,-11,-1 },
		new int[]{ 28,0,8709,0,8710,-1,4294,4,3335,-8,-1 },
		new int[]{ 73,4,299,10,300,7,-1 },
		new int[]{ 1741,2,8717,2,-1 },
		new int[]{ 5709,-13,-1 },
		new int[]{ 52,-3,51,-3,50,4,49,2,48,-8,47,-1,4289,0,48,-3,46,-17,4294,4,86,5,443,9,-1 },
		new int[]{ 8706,-9,7,-16,8,-16,9,-11,4294,1,8705,-17,73,-15,77,-12,3289,-1,86,-10,-1 },
		new int[]{ 8216,-17,8224,-14,9560,4,-1 },
		new int[]{ 8731,10,737,10, 589,21, 574,39, 193,14, 190,4, 185,-6, 182,-13, 177,-17, 52,-22,51,-19,50,-12,49,-3,48,6,47,14,8,5,9,6,8690,6,8201,-12,8216,-17,9560,4,-1 },
		new int[]{ 8223,-13,8210,-11,9560,4,-1 },
		new int[]{ 193,14, 190,21, 185,6, 182,-5, 177,-13,8212,-17,8693,3,8704,-3,299,-5,80,-1,-1 },
		new int[]{ 9460,100,-1 },
		new int[]{ 190,2, 88,-2, 85,-5, 80,-8, 8217,-13,8218,-17,8712,-17,7,11,8,7,9,6,8706,0,4294,3,2430,-7,3350,-10,8226,-16,761,-17,586,7,8192,23,9460,-2,-1 },
		new int[]{ 8215,12,8226,8,8225,5,8712,-17,9526,6,-1 },
		new int[]{ 86,20,80,3, 85,-7, 88,-15, 8710,-17,7,15,701,13,735,11,724,8,9466,-1,-1 },
		new int[]{ 701,1,755,1,735,1,724,1,-1 },
		new int[]{ 23,9,24,13,334,13,335,12,26,9,8706,8,7,12,8,12,9,11,8711,0,4294,5,8224,0,8220,-10,8226,-11,10,-3,11,15,12,11,13,7,14,2,15,-2,16,-8,17,-11,18,-11,19,-11,20,-11,21,-11,22,-11,379,-9,8217,-12,696,-17,753,-17,724,-16,735,-17,8708,-17,-1 },
		new int[]{ 8215,6,8216,-11,8226,-14,8217,-17,8224,-17,8711,-17,7,0,8,0,9,-7,10,-7,11,-7,12,-7,13,-7,14,-7,15,-7,16,-8,17,-9,18,-11,-1 },
		new int[]{ 729,0,8706,0,7,17,8,15,9,14,8713,11,396,12,399,10,790,4,792,-1,586,-17,8718,-13,8217,-12,586,-7,-1 },
		new int[]{ 86,0, 88,-14, 85,-9,80,-5,8217,-12,8217,-9,8713,-17,7,0,8,-17,9,-15,8706,-5,1053,0,4294,3,2430,-5,3350,-9,8226,-15,76,-10,79,-13,1051,-14,299,-11,8211,-17,761,-17,586,2,8192,1,-1 },
		new int[]{ 755,-1, 735,-3, 724,-5,761,-17,8712,-6,397,-1, 396,4, 399,3,8224,12,334,-5,335,-16,586,-1,8192,6,-1 },
		new int[]{ 85,-12,8217,-14,8216,-15,75,-17,76,-13,79,-14,8713,-17,7,-17,8,-16,9,-13,73,-16,84,-15,1053,-14,8700,-9,1045,-3,1047,-2,747,-11,8224,-11,8226,-14,1051,-17,8220,-17,1050,-16,10,-17,761,-17,299,-15,586,1,8192,16,-1 },
		new int[]{ 1045,-3,8217,-12,1051,-14,76,-10,79,-13,75,-16,1047,-2, 398,-15,8224,-7,8226,-10,8217,-11,8713,-17,335,-13, 334,-8,8700,-7, 8693,2,8585,10,1053,8,8214,10,8211,10, 399,6, 396,6,-1 },
		new int[]{ 8713,-17,9466,10,-1 },
		new int[]{ 723,0, 713,-2, 421,-3, 729,-6, 28,-7, 30,-9,8224,-12, 396,-14, 399,-14,8226,-17,8212,-5,788,9,723,13,713,15,421,16, 729,11, 28,19, 30,23,8226,26,8217,23,8224,20, 396,18, 399,23, 399,17, 396,18, 396,12, 399,8, 396,10, 396,13, 399,15, 399,17, 8212,23,795,22,788,18,724,13,421,11, 729,14, 28,18, 30,18, 30,16, 28,12, 421,11, 421,9, 729,7, 729,6, 723,5, 713,4,8715,-1,8192,-15,8211,-8,8192,8,9481,16,-1 },
		new int[]{ 8223,4,8210,5,8711,5,9560,2,-1 },
		new int[]{ 85,-14,8211,-16,8210,-12,9500,0,-1 },
		new int[]{ 9617,-13,9619,-9,-1 },
		new int[]{ 8713,-8,7,1,8,-3,9,1,8224,-2,8226,0,8217,0,8216,-5,8214,-17,1053,-15,9510,4,-1 },
		new int[]{ 23,9,24,13,334,13,335,12,26,9,8706,8,7,12,8,12,9,11,8711,0,4294,5,8224,0,8220,-10,8226,-11,10,-3,11,15,12,11,13,7,14,2,15,-2,16,-8,17,-11,18,-11,19,-11,20,-11,21,-11,22,-11,379,-9,8217,-12,696,-17,753,-17,724,-16,735,-17,8708,-17,-1 },
		new int[]{ 8708,-17,7,0,8,0,9,-1,4294,2,8215,0,10,-17,11,-19,12,-18,13,-16,14,-14,15,-11,16,-8,17,-1,18,2,2946,-17,747,-12,379,-1,-1 },
		new int[]{ 378,0, 376,-2, 375,-3, 373,-5,8224,6,8710,-1,4294,1,8735,-9, 379,-1,-1 },
		new int[]{ 8704,1,8210,-11,9510,4,-1 },
		new int[]{ 8709,17,299,-11,-1 },
		new int[]{ 8710,17,299,-15,76,-17,79,-15,9500,4,-1 },
		new int[]{ 7,1,8,-1,9,-6,8711,-3,4293,1,8218,-1,8211,-1,8212,-2,2257,-2,1053,-4,300,-3,1744,-17,729,-17,9621,-2,-1 },
		new int[]{ 8706,0,7,0,8,0,9,-3,8215,1,8709,10,11,-17,300,-5,-1 },
		new int[]{ 8706,0,7,-1,8,0,9,-2,8215,1,8708,9,12,-9,300,-3,-1 },
		new int[]{ 7,0,8,0,9,-3,8224,4,8709,17,13,-17,300,-4,-1 },
		new int[]{ 8706,0,7,0,8,-1,9,-3,8224,2,8710,14,14,-17,2300,-5,300,-9,-1 },
		new int[]{ 7,0,8,0,9,-3,8286,10,8710,-17,300,-11,8700,4,-1 },
		new int[]{ 8700,4,729,17,300,-17,-1 },
		new int[]{ 7,-1,8,-2,8216,14,8212,17,8210,17,2262,-5,2263,-5,86,-4,8224,-4,8226,-14,8217,-17,8711,17,9462,-5,-1 },
		new int[]{ 8706,-6,7,-6,8,-6,9,-9,8215,1,8224,-11,8226,-14,10,-17,11,-17,12,-17,13,-17,14,-15,15,-11,16,-8,17,-1,18,2,89,-13,84,-11,747,-9,701,0,3259,6,2258,-4,-1 },
		new int[]{ 89,-3,84,-3,747,-11,761,-17,735,-17,724,-17,8201,-17,701,-17,586,2,8192,0,9617,0,9616,1,9623,0,-1 },
		new int[]{ 89,-10,701,-5,701,-5,9505,-6,-1 },
		new int[]{ 8706,0,7,0,8,0,9,-1,8224,0,8226,-17,8214,8,10,-17,11,-18,12,-18,13,-17,14,-16,15,-14,16,-11,17,-8,18,-2,89,-13,84,-11,747,-6,8711,-17,9617,-1,9616,-4,-1 },
		new int[]{ 761,-17,586,0,-1 },
		new int[]{ 8706,1,7,1,8,1,9,-1,8214,8,10,-17,11,-17,12,-17,13,-17,14,-17,15,-14,16,-11,17,-7,18,-2,89,-13,84,-11,747,-12,8215,13,8224,13,8226,12,8211,12,8216,12,8217,7,8218,4,8210,-1,8712,-16,9617,-2,9616,-5,-1 },
		new int[]{ 7,12,8,11,9,12,84,10,747,4,8710,-17,8224,22,8226,21,8218,17,8210,0,8711,-17,8714,-11,-1 },
		new int[]{ 9489,0,-1 },
		new int[]{ 747,-17,8210,10,8224,10,8226,6,8217,0,8211,-6,8216,-11,8712,-13,8713,-17,761,-17,-1 },
		new int[]{ 8701,6,3259,6,8709,4,-1 },
		new int[]{ 373,4,375,3,376,2,8224,0,8215,-1, 379,-3,8226,-9,8217,-11,8214,-13, 376,-13, 375,-12, 373,-10,8713,-6,88,-6,85,-5,9462,-4,-1 },
		new int[]{ 7,13,8,3,9,-3,8214,0,88,-17,-1 },
		new int[]{ 8712,6,8719,5,8720,6,9617,0,9616,2,-1 },
		new int[]{ 8711,12,8710,10,8705,5,9623,0,9611,-2,-1 },
		new int[]{ 8713,11,747,6,8224,6,8226,0,8217,-4,8216,-6,8210,-10, 378,-9,8215,-9, 376,-8, 375,-7, 373,-6,3259,6,9619,4,9497,-6,-1 },
	};
	

	
	/// <summary>
	/// Pairs of effect number and move mode (0 to 4) for pos_mov_efe_chk; the search stops at the
	/// first row with a matching number.
	/// </summary>
	private int[][] mov_efe_tbl = {
		new int[]{ 15,0},	
		new int[]{ 16,0},	
		new int[]{ 47,0},	
		new int[]{ 48,0},
		new int[]{ 49,0},
		new int[]{ 50,0},
		new int[]{ 85,0},	
		new int[]{ 84,0},	
		new int[]{ 99,0},	
		new int[]{ 101,0},
		new int[]{ 230,0},
		new int[]{ 202,0},
		new int[]{ 245,0},
		new int[]{ 290,0},
		new int[]{ 312,0},
		
		new int[]{ 313,0},
		new int[]{ 314,0},
		new int[]{ 316,0},	
		new int[]{ 317,0},	
		new int[]{ 318,0},	
		new int[]{ 319,0},	
		new int[]{ 320,0},
		new int[]{ 321,0},	
		new int[]{ 322,0},	
		new int[]{ 323,0},
		
		new int[]{ 324,0},
		new int[]{ 325,0},
		new int[]{ 415,0},
		new int[]{ 417,0},
		new int[]{ 530,0},
		
		new int[]{ 431,0},
		new int[]{ 432,0},
		new int[]{ 532,0},
		new int[]{ 533,0},
		new int[]{ 551,0},
		
		new int[]{ 560,0},
		new int[]{ 547,0},
		new int[]{ 564,0},
		new int[]{ 566,0},
		new int[]{ 567,0},
		
		new int[]{ 568,0},
		new int[]{ 569,0},
		new int[]{ 598,0},
		new int[]{ 676,0},
		new int[]{ 687,0},

		new int[]{ 688,0},
		new int[]{ 703,0},
		new int[]{ 702,0},
		new int[]{ 704,0},
		new int[]{ 713,0},

		new int[]{ 733,0},
		new int[]{ 731,0},
		new int[]{ 743,0},
		new int[]{ 2698,0},
		new int[]{ 2699,0},

		new int[]{ 2701,0},
		new int[]{ 151,0},
		
		new int[]{ 149,3},
		new int[]{ 150,1},

		new int[]{ 754,0},
		new int[]{ 789,0},
		new int[]{ 790,0},
		new int[]{ 383,0},		
		new int[]{ 254,0},
		
		new int[]{ 793,0},
		
		new int[]{ 797,0},		

							
		new int[]{ 1090,2},		
		new int[]{ 1091,2},		
		new int[]{ 1092,2},		
		new int[]{ 1093,2},
		
		new int[]{ 1113,0},		
		new int[]{ 1114,0},	
		new int[]{ 1115,0},		
		new int[]{ 1116,0},		
		new int[]{ 1117,0},		
		new int[]{ 1118,0},		

		//	1129,2	0	胞子爆発
		new int[]{ 1129,2},
		//	1130,2	1	樹木再生
		new int[]{ 1130,2},
		//	1131,3	0	樹木再生(未使用？)
		new int[]{ 1131,3},
		//	1132,2	0	樹化
		new int[]{ 1132,2},
		//	1133,2	0	がれき攻撃
		new int[]{ 1133,2},
		//	1134,4	0	ガレキ再生
		new int[]{ 1134,4},
		//	1135,2	0	金光
		new int[]{ 1135,2},
		//	1136,0		鏡攻撃
		new int[]{ 1136,0},
		//	1137,0		鏡
		new int[]{ 1137,0},
		//	1138,0		鏡反射
		new int[]{ 1138,0},
		//	1139,0	0	果実化
		new int[]{ 1139,0},
		//	1140,0		ジュエルフォーム
		new int[]{ 1140,0},
		//	1141,0	0	いやし
		new int[]{ 1141,0},
		
		//	1195,0	光喰い
		new int[]{ 1195,0},
		//	1200,0	ふらふら低
		new int[]{ 1200,0},
		//	1232,0	浮遊
		new int[]{ 1232,0},
		//	1239,0	頭専用シャドウ
		new int[]{ 1239,0},
		//	1248,1	レッド小影
		new int[]{ 1248,1},
		
		//	1258,0	神殺し
		new int[]{ 1258,0},
		//	1259,0	PJとビスタ
		new int[]{ 1259,0},
		new int[]{ 1261,0},
		//	1262,3	F
		new int[]{ 1262,3},
		//	1263,3	G
		new int[]{ 1263,3},
		
		//	1264,3	H
		new int[]{ 1264,3},
		//	1271,0	体影
		new int[]{ 1271,0},
		//	1311,0	モメント
		new int[]{ 1311,0},
		//	1312,0	プレッシャー
		new int[]{ 1312,0},
		//	1344,0	本体シャドウ
		new int[]{ 1344,0},
		
		//	1345,0	全体攻撃A
		new int[]{ 1345,0},
		//	1346,0	全体攻撃B
		new int[]{ 1346,0},
		//	1447,0	カバー
		new int[]{ 1447,0},
		//	1448,0	庇立て
		new int[]{ 1448,0},
		//	1449,0	庇立て終
		new int[]{ 1449,0},
		
		//	1458,0	コンボ２１
		new int[]{ 1458,0},
		//	1460,0	温存バフ１
		new int[]{ 1460,0},
		//	1461,0	温存バフ２
		new int[]{ 1461,0},
		//	1462,0	体当バフ１
		new int[]{ 1462,0},
		//	1464,0	全体バフ１
		new int[]{ 1464,0},
		//	1465,0	全体バフ２
		new int[]{ 1465,0},
		//	1466,0	アラシバフ
		new int[]{ 1466,0},
		//	1468,0	まもりUP
		new int[]{ 1468,0},	
		//	1472,0	ちから全開
		new int[]{ 1472,0},
		
		//	1473,0	アイカ徴収
		new int[]{ 1473,0},
		//	1474,0	アイカ復帰
		new int[]{ 1474,0},
		//	1476,0	アイカ天舞
		new int[]{ 1476,0},
		//	1477,0	アイカ龍飛
		new int[]{ 1477,0},
		
		//	1492,0	CSタイトル表示開始
		new int[]{ 1492,0},
		//	1493,0	CSタイトル表示終了
		new int[]{ 1493,0},
		//	1495,0	CS旅立ち表示開始
		new int[]{ 1495,0},
		//	1496,0	CS旅立ち表示終了
		new int[]{ 1496,0},
		//	1502,0	背景エフェクト
		new int[]{ 1502,0},		
	};


    /// <summary>
    /// ３２個分の変数（0〜31）、配置番号(0〜31)を指定します。
    /// 
    /// colIdx : 色配列番号（ex_colorタグのパラメータに設定されている番号）
    /// 
    /// 変数とアイテム番号が同じ場合、
    /// アイテムタグの後半に設定された色配列番号の色、
    /// または、
    /// このexタグで設定された色配列番号の色に設定する。
    /// </summary>
	private ItemTbxPicChangeTbl[]	itemTbxPicChangeTbl = {
		new ItemTbxPicChangeTbl( 0,0,0 ),
		new ItemTbxPicChangeTbl( 0,0,0 ),

		new ItemTbxPicChangeTbl( 90, 91, 0 ),
		new ItemTbxPicChangeTbl( 165, 171, 0 ),
		new ItemTbxPicChangeTbl( 172, 174, 0 ),
		new ItemTbxPicChangeTbl( 175, 180, 0 ),
		new ItemTbxPicChangeTbl( 183, 193, 0 ),
		new ItemTbxPicChangeTbl( 222, 227, 0 ),
		new ItemTbxPicChangeTbl( 265, 266, 0 ),
		new ItemTbxPicChangeTbl( 326, 327, 0 ),
		new ItemTbxPicChangeTbl( 330, 331, 0 ),
		new ItemTbxPicChangeTbl( 336, 337, 0 ),
		new ItemTbxPicChangeTbl( 343, 344, 0 ),
		new ItemTbxPicChangeTbl( 418, 421, 0 ),
		new ItemTbxPicChangeTbl( 427, 428, 0 ),
		new ItemTbxPicChangeTbl( 430, 431, 0 ),
		new ItemTbxPicChangeTbl( 432, 435, 0 ),
		new ItemTbxPicChangeTbl( 462, 463, 0 ),
		new ItemTbxPicChangeTbl( 464, 513, 0 )
	};




	/// <summary>
	/// Clears the treasure-box item table; app is passed through but not used here.
	/// </summary>
	private void initTbxPicChange( GameLib app )
	{

		clearTbxPicChange();

	}


	/// <summary>
	/// Zeroes all 32 entries. A zero entry matches the first (0,0,0) row of itemTbxPicChangeTbl,
	/// because that row's itemEd is 0 and its itemSt is 0.
	/// </summary>
	private void clearTbxPicChange(){
		int i;
		for( i=0;i<32;i++ ) {
			itemNumTbxTbl[i] = 0;
		}
		itemNumTbxTblMax = 0;
	}

	/// <summary>
	/// Scans the script from the low 16 bits of scr_hensu[KEY_DIR_1], stepping past each 0xFF byte.
	/// When the byte after it is KEY_DIR_SC_DN, it steps past the next 0xEC and reads an item
	/// number from there. Scanning ends at 0xFE; after 32 items the rest are still scanned but not
	/// stored.
	/// </summary>
	private void makeItemNumTbxTbl( GameLib app )
	{
		clearTbxPicChange();

		int i,c,ic,it;
		bool isAct = false;

		it = 0;
		i = ( app.scr_hensu[KEY_DIR_1] & 0xFFFF );

		while( true ) {

			i = getIdxScrCode( app, i, 0xFF );

			if( i == -1 ) break;

			c = get_byte_code(app, i);

			if( c == KEY_DIR_SC_DN ) {
				i = getIdxScrCode( app, i, 0xEC );
				if( i == -1 ) break;
				// iの次にいれるコードは、そのアイテムIdx
				if( it < 32 )
				{
					ic = getItemNumScrData( app, i );
					itemNumTbxTbl[it] = ic;
					it++;
					itemNumTbxTblMax = it ;

				}
			}
		}
	}


	/// <summary>
	/// The item number is item_base_tbl[first byte] + second byte; for example, bytes 2 and 7 give
	/// item_base_tbl[2] + 7. A first byte of 5 gives 10000 without using the table.
	/// </summary>
	private int getItemNumScrData( GameLib app, int scrIdx )
	{
		// itemNum = item_base_tbl[scrValue1] + scrValue2
		int num;
		int scrValue1 = get_byte_code(app, scrIdx+0);
		int scrValue2 = get_byte_code(app, scrIdx+1);
		int scrValue3 = get_byte_code(app, scrIdx+2);

		if( scrValue1 == 5 ) {
			// o5a_1は歯抜けなので、
			// 特別に 10000に設定
			num = 10000;
		}
		else {
			num = item_base_tbl[scrValue1] + scrValue2;
		}

		return num;
	}


	/// <summary>
	/// Turns a box number into a table index by subtracting app.tboxIdx; num must lie from tboxIdx
	/// to tboxIdx + 31, and indices at or past itemNumTbxTblMax read 0.
	/// </summary>
	private ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl( GameLib app, int num )
	{
		num = num - app.tboxIdx;
		int itemNum = itemNumTbxTbl[num];

		return getClassItemTbxPicChangeTbl( itemNum );
	}


	/// <summary>
	/// Returns the first row that matches or null. A row with itemEd 0 needs an exact match on
	/// itemSt; any other row matches the half-open range from itemSt up to but not including
	/// itemEd. For example, 170 matches (165, 171), while 171 falls to a later row or none.
	/// </summary>
	private ItemTbxPicChangeTbl getClassItemTbxPicChangeTbl( int itemNum )
	{
		ItemTbxPicChangeTbl comp;
		ItemTbxPicChangeTbl ret = null;
		// 検索
		for( int i = 0;i<itemTbxPicChangeTbl.Length;i++ )
		{
			bool isAct = false;
			comp = itemTbxPicChangeTbl[i];

			if( comp.itemEd == 0 ) {
				if( itemNum == comp.itemSt ) {
					isAct = true;
				}
			} else {
				if( ( itemNum >= comp.itemSt ) &&
				    ( itemNum <  comp.itemEd ) ) {
					isAct = true;
				}
			}

			if( isAct ) {
				ret = comp;
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// -1 means no row matched; otherwise the matched row's colIdx.
	/// </summary>
	private int getColIdxItemTbxPicChangeTbl( int itemNum )
	{
		ItemTbxPicChangeTbl comp = getClassItemTbxPicChangeTbl( itemNum );
		int ret = -1;

		if( comp != null ) {
			ret = comp.colIdx;
		}

		return ret;
	}
	private void initScrSub( GameLib app )
	{
		initTbxPicChange( app );
	}

	/// <summary>
	/// Any exception from int.Parse, such as null, non-numeric text or overflow, turns into 0, so a
	/// result of 0 does not tell a failed parse from the text "0".
	/// </summary>
	private int int_Parse( string numStr )
	{
		try{
			return int.Parse( numStr );
		}
		catch( System.Exception ){
			// 数値に出来ないときは、0を返す
			return 0;
		}
	}

	/// <summary>
	/// Returns the index just past the first byte equal to code, or -1 if 0xFE comes first. The
	/// code test runs first, so searching for 0xFE itself returns the index after it. There is no
	/// other bound, so the bytes must contain one of the two.
	/// </summary>
	private int getIdxScrCode( GameLib app, int scrIdx, int code )
	{
		while( true )
		{
			int c = get_byte_code(app, scrIdx);
			scrIdx ++;

			if( c == code )
			{
				// 該当コードを見つけた
				break;
			}
			else if( c == 0xFE ){
				scrIdx = -1;
				// スクリプト最終なら、抜ける
				break;
			}
		}

		return scrIdx;
	}



	/// <summary>
	/// Negative durations are stored as 0, so the timer reads as finished at once.
	/// </summary>
	private void setTimer( ref float tim, float sec )
	{
		if( sec < 0 ) {
			sec = 0;
		}
		tim = sec;
	}

	/// <summary>
	/// Subtracts the frame time and stops at 0; a timer already at 0 or below is left untouched.
	/// </summary>
	private void countdownTimer( ref float tim )
	{
		if( tim > 0 ) {
			tim -= Time.deltaTime;

			if( tim < 0 ) {
				tim = 0;
			}
		}
	}

	/// <summary>
	/// Counts down before testing, so calling this once per frame both advances and checks the
	/// timer.
	/// </summary>
	private bool isCompletedCountdownTimer( ref float tim )
	{
		countdownTimer( ref tim );

		return isCompletedTimer( ref tim );
	}

	/// <summary>
	/// Finished means the timer is at or below 0.
	/// </summary>
	private bool isCompletedTimer( ref float tim )
	{
		return ( tim <= 0 );
	}




	// Posision[] pos を ptblで用意したデータに設定する
	// この関数はポインタ型で渡しています
	private void getPosision( ref Pos2Int[] pos, Pos2Int[] ptbl )
	{
		// Assigns ptbl[i] into pos[i] for the shorter of the two lengths; elements of pos beyond
		// ptbl's length keep their old values.
		int ptsU = pos.Length;
		int ptsL = ptbl.Length;

		for( int i=0; i< ptsL && i < ptsU; i++ ) {
			pos[i] = (Pos2Int)( ptbl[i] );
		}
	}

	// Rect[] rect を rtblで用意したデータに設定する
	// この関数はポインタ型で渡しています
	private void getRect( ref RectInt[] rect, RectInt[] rtbl )
	{
		// Same length rule as getPosision: only min(rect.Length, rtbl.Length) elements are
		// assigned.
		int rtsU = rect.Length;
		int rtsL = rtbl.Length;

		for( int i=0; i< rtsL && i < rtsU; i++ ) {
			rect[i] = (RectInt)( rtbl[i] );
		}
	}




	/// <summary>
	/// Calls Exit on any existing controller before replacing all four with new, inactive ones.
	/// </summary>
	private void initImgCtrl()
	{
		for( int i = 0;i<imgCtrl.Length;i++ ){
			if( imgCtrl[i] != null ) {
				imgCtrl[i].Exit();
			}
			imgCtrl[i] = new ImgCtrl();
		}
	}


	/// <summary>
	/// In mode 0, remembers the first inactive slot, but an active slot with the same name takes
	/// priority and ends the search; in mode 1, only a same-named active slot counts. For example,
	/// with slot 1 inactive and slot 3 active as "a", mode 0 for "a" gives 3 and for "b" gives 1.
	/// The result is -1 when nothing fits.
	/// </summary>
	private int getIdxImgCtrl( string name, int mode )
	{
		// mode が 0 :同名のActなImgCtrl、なければ最初の非ActなImgCtrlを検索
		// mode が 1 :同名のActなImgCtrlを検索

		int cc = -1;
		for( int i = 0;i<imgCtrl.Length;i++ ){
			ImgCtrl comp = imgCtrl[i];
			if( mode == 0 ) {
				if( cc == -1 ) {
					if( !comp.act ) {
						cc = i;
					}
				}
			}

			if( comp.act ) {
				if( comp.name.Equals( name ) ) {
					cc = i;
					break;
				}
			}
		}
		
		return cc;
	}

	// mode が 1 :ImgCtrl を検索してその参照を返却
	private ImgCtrl getClassImgCtrl( string name )
	{
		ImgCtrl ret = null;
		int idx = getIdxImgCtrl( name, 1 );

		if( idx != -1 ) {
			ret = imgCtrl[idx];
		}

		return ret;
	}




	/// <summary>
	/// Reuses a same-named active controller or takes the first free one; with all four active
	/// under other names, the request is dropped.
	/// </summary>
	private void reqImgCtrl( string name, Pos2Int pos, Pos2Int sca = null, int alp = 100, int rgb = 0xFFFFFF,  float time = 0f, string easeType="easeOutExpo" )
	{
		int idx = getIdxImgCtrl( name, 0 );

		if( idx != -1 )
		{
			imgCtrl[idx].Req( name, pos, sca, alp, rgb, time, easeType );
		}
	}


	/// <summary>
	/// Exits the same-named active controller and puts a new inactive one in its slot, which frees
	/// the slot for getIdxImgCtrl's mode 0.
	/// </summary>
	private void offImgCtrl( string name )
	{
		int idx = getIdxImgCtrl( name, 1 );
		if( idx != -1) {
			imgCtrl[idx].Exit();
			imgCtrl[idx] = new ImgCtrl();
		}
	}


	/// <summary>
	/// Advances every active controller by one step through calcImgCtrl.
	/// </summary>
	private void execImgCtrl()
	{
		for( int i=0;i<imgCtrl.Length;i++ )
		{
			ImgCtrl comp = imgCtrl[i];
			if( comp.act ) {
				calcImgCtrl( i );
			}
		}
	}

	void calcImgCtrl(string name)
	{
		int idx = getIdxImgCtrl( name, 1 );

		if( idx != -1 ) {
			calcImgCtrl( idx );
		}
	}

	void calcImgCtrl( int idx )
	{
		ImgCtrl comp = imgCtrl[idx];
		if( comp.act ) {
			comp.MoveCalc();
		}
	}


	/// <summary>
	/// Scales each 8-bit channel of col by rgb percent and sets alpha to 0xFF. For example,
	/// 0x804020 at 50 gives 0xFF402010. A scaled channel above 255 keeps only its low 8 bits.
	/// </summary>
	private int getRGBColorCalc( int col, int rgb) {

		int r = ((( col >> 16) & 0xFF ) * rgb / 100 );
		int g = ((( col >>  8) & 0xFF ) * rgb / 100 );
		int b = ((( col >>  0) & 0xFF ) * rgb / 100 );
		int ret = (int)( ( b & 0xFF ) + ( (g & 0xFF ) << 8 ) + ( (r & 0xFF) << 16 ) + (0xFF<<24));

		return ret;
	}




	/// <summary>
	/// Walks the rows in order: a type 1 row becomes the preset for the rows after it, a type 2 row
	/// draws a pattern, and a type 3 row draws a string. col = 0xFFFFFF and cols = 0 tell the
	/// string rows to use their own colours; any other value is first scaled by rgb.
	/// </summary>
	private void drawLayoutItem( GameLib app, LayoutItem[] layout, bool act=true, int sca=100, int alp=100, int rgb=100, int col=0xFFFFFF, int cols=0, int dtype=0) {
		// Starts empty, so centred rows fall back to the preset position until a pattern row with
		// a key sets it.
		RectInt rect = new RectInt (0,0,0,0);

		// presetがあることを前提
		LayoutItem pre = new LayoutItem();
		// データ表示
		for( int i = 0 ;i<layout.Length ; i++ ) {
			LayoutItem li = layout[i];

			switch( li.type ){
			case 1:{
					// PRESET行
					pre = li;
				}break;
			case 2:{
					// PTN行　矩形をからませた画像表示が出来る
					drawLayoutPtn( app, li, pre, ref rect, act, sca,alp,rgb );
				}break;
			case 3:{
					// STR行
					int c = col != 0xFFFFFF ? getRGBColorCalc( col, rgb ) : col;
					int cs = cols != 0 ? getRGBColorCalc( cols, rgb) : cols;

					drawLayoutStr( app, li, pre, ref rect, sca,c,cs,dtype);
				}break;
			}
		}
	}



	/// <summary>
	/// Scale, alpha and brightness are the product of preset, row and argument percentages, so 100,
	/// 50 and 200 give 100. A coordinate of -99999 centres the pattern in rect when rect has size,
	/// and otherwise around the preset point. A row with a key replaces rect with this pattern's
	/// box, and registers it with sys_key_req when act is true.
	/// </summary>
	private void drawLayoutPtn( GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, bool act=true, int sca=100, int alp=100, int rgb=100 ) {

		int x, y, w, h, sx, sy;

		sx = ( lir.scax * li.scax * sca ) / (100*100);
		sy = ( lir.scay * li.scay * sca ) / (100*100);

		w = get_ptn_width( app, li.ptn  ) * sx / 100;// ->100 は四捨五入していない
		h = get_ptn_height( app, li.ptn ) * sy / 100;// ->100 は四捨五入していない

		if( li.x == -99999 ) {
			if( rect.width > 0 ) {
				x = rect.x + ( rect.width - w ) /2;
			} else {
				x = lir.x - w/2;
			}
		} else {
			x = lir.x + ( li.x * sx / 100 );
		}


		if( li.y == -99999 ) {
			if( rect.height > 0 ) {
				y = rect.y + ( rect.height - h ) /2;
			} else {
				y = lir.y - h/2;
			}
		} else {
			y = lir.y + ( li.y * sy / 100);
		}

		int a = ( lir.alp * li.alp * alp ) / (100*100);
		int r = ( lir.rgb * li.rgb * rgb ) / (100*100);
		
		draw_ptn_sub2( app, li.ptn, x, y, sx, sy, 0, a, r, 0, 0, 0, 0, 0, 0 );

		if( li.key != 0 ) {
			
			rect = new RectInt( x, y, w, h );
			if( act ) {
				sys_key_req( li.key, x, y, w, h, 1, 2 );
			}
		}
	}



	/// <summary>
	/// Scale here comes from the preset and sca only, and the font size is li.fsize scaled by sx. A
	/// coordinate of -99999 uses rect: x takes its horizontal centre and y is centred on font_size.
	/// The font is set back to its earlier size afterwards so later drawing is not affected.
	/// </summary>
	private void drawLayoutStr( GameLib app, LayoutItem li, LayoutItem lir, ref RectInt rect, int sca=100, int col=0xFFFFFF, int cols=0, int dtype=0) {
		int x, y, sx, sy, FONT_SIZE ;
		int fbk = font_size;

		// 元の座標を矩形から読んだ場合は、prex, yを反映してはだめ
		sx = ( lir.scax * sca ) / 100;
		sy = ( lir.scay * sca ) / 100;


		FONT_SIZE = ( li.fsize * sx ) / 100;

		setFont( 0, FONT_SIZE );

		if( li.x == -99999 ) {
			x = rect.x + rect.width/2;
		} else {
			x = lir.x + ( ( li.x * sx ) / 100 );
		}


		if( li.y == -99999 ) {
			y = rect.y + ( rect.height - font_size ) /2;
		} else {
			y = lir.y + ( ( li.y * sy ) / 100 );
		}




		// colが0xFFFFFFの場合はpreset値で補完する
		col = col != 0xFFFFFF ? col : li.col;
		// An explicit col overrides the row's colour, and 0xFFFFFF means use the row's own.
		__setColor( app, col );

		cols = cols != 0 ? cols : li.cols;
		setShadowColor( app, cols );

		dtype = dtype != 0 ? dtype : li.dtype;

		drawString_sub ( app,li.str, x, y, dtype );


		setFont( 0, fbk ); // font_size を、fbkで指定された値で戻す
	}



	
	// layoutにkeyを含む場合、最初に見つけたkey値を返します
	// layout中にkeyを複数持つ場合は、到達不能
	private	int getKeyLayoutItem( LayoutItem[] layout ) {
		// Returns the key of the first type 2 row with a nonzero key, or 0 if there is none.
		int key=0;

		for( int i = 0 ;i<layout.Length ; i++ ) {
			LayoutItem li = layout[i];
			switch( li.type ){

			case 1:{
				// PRESET行
			}break;

			case 2:{
				// PTN行 矩形を確保する
				key = li.key;
			}break;
			}
			if( key != 0 ) {
				break;
			}
		}
		return key;
	}

	// 指定したlayout内に、コードがあって、
	// かつkeyOnのbitで示される項目がある場合、trueを返す
	private	bool isKeyOnLayoutItem( long keyOn, LayoutItem[] layout ) {
		// True only when the layout has a positive key and that bit is set in keyOn; for example,
		// key 3 tests 1L << 3 = 8.
		bool ret=false;

		int key = getKeyLayoutItem( layout );
		if( key > 0 ) {
			if( ( keyOn & ( 1L << key ) ) != 0 ) {
				ret = true;
			}
		}
		return ret;
	}



	/// <summary>
	/// Clears the lock flag and the saved input values.
	/// </summary>
	private void initLockJoy()
	{
		isJoyLock = false;
		memJoy = 0;
		memJoyTrg = 0;
		memJoyCnt = 0;

	}

	/// <summary>
	/// Locking saves the current input and zeroes it, so input handling sees no keys; calling with
	/// false only clears the flag, and nothing is restored. A second lock while already locked
	/// saves the zeroed values over the first ones.
	/// </summary>
	private void checkLockJoy( GameLib app, bool isLock )
	{
		isJoyLock = isLock;

		if( isLock ) {
			memJoy = app.joy;
			memJoyTrg = app.joyTrg;
			memJoyCnt = app.joyCnt;
			app.joy = 0;
			app.joyTrg = 0;
			app.joyCnt = 0;
		}
	}

	/// <summary>
	/// Restores the saved input once and clears the flag, so further calls do nothing until the
	/// next lock.
	/// </summary>
	private void returnLockJoy( GameLib app )
	{
		if( isJoyLock ) {
			isJoyLock = false;
			app.joy = memJoy;
			app.joyTrg = memJoyTrg;
			app.joyCnt = memJoyCnt;
		}
	}
}
