/*
 * Runs the farm screen for one input frame. menu_farm_ctrl reads the app's button and touch bits
 * and picks one of four modes from mnuFlg, farm_efe_set and genCnt: the facility placement
 * submenu, the six-plot grid, the seed list, and yes/no confirmations. Each plot's state lives in
 * app.scr_hensu at 3530 (facility type), 3536 (planted seed or dispatched buddy), 3542 (harvest
 * item) and 3548 (yield), each plus the plot index, while a nonzero sys_save[129+plot] means the
 * plot must be paid for before use. A harvest first requests two 2D effects and raises
 * req_efe_idx, and the reward is granted on a later call once req_efe_idx reads 0 again.
 */
using UnityEngine;

public partial class gameSystem : MonoBehaviour {

	/// <summary>
	/// Sound id that this method passes to snd_req_sub whenever a cursor or choice changes.
	/// </summary>
	public const int KEY_DIR_9           = 23;
	/// <summary>
	/// Sound id that this method passes to snd_req_sub when a selection is confirmed.
	/// </summary>
	public const int KEY_DIR_10          = 24;
	/// <summary>
	/// First seed item id. A value at or above it in scr_hensu[3536+plot] marks a planter holding a
	/// seed, and the seed list scans ids from here up to KEY_DIR_24.
	/// </summary>
	public const int KEY_DIR_15          = 29;
	public const int KEY_DIR_16          = 30;
	/// <summary>
	/// Together with KEY_DIR_23, splits seed ids into the three yield rows used when planting:
	/// below 35, below 37, and the rest.
	/// </summary>
	public const int KEY_DIR_21          = 35;
	public const int KEY_DIR_23          = 37;
	public const int KEY_DIR_24          = 38;
	/// <summary>
	/// joyTrg bit treated as "confirm" in every mode. It is also part of the joyCnt masks, so a
	/// touch is ignored while it is held.
	/// </summary>
	public const long _KEY_DIR_SELECT     = 1024L;
	public const long _KEY_DIR_9          = 8388608L;
	/// <summary>
	/// The bits 1|8|64|128. Bits 1 and 8 move between rows, and 64 and 128 step sideways (128
	/// decrements, 64 increments).
	/// </summary>
	public const long DEF_KEY_MOVE        = 201L;
	/// <summary>
	/// mnuFlg bit that keeps the facility placement submenu open. It is set when a plot is chosen
	/// and cleared after a facility is placed.
	/// </summary>
	public const int SYS_KEY_BUTTON_ON   = 256;

	/// <summary>
	/// This method adds 2 for each harvest effect pair it requests. The reward step runs only when
	/// farm_efe_set is set and this field reads 0.
	/// </summary>
	public int req_efe_idx;					//	byte, エフェクト呼び出し順検査用
	/// <summary>
	/// Screen offsets added to every effect position requested for a plot, together with
	/// screen_ofy.
	/// </summary>
	private int screen_ofx;				//	short
	private int screen_ofy;				//	short

	/// <summary>
	/// Only entry 3 is touched here: it is rescaled to 1 before the buddy list opens for a
	/// dispatch.
	/// </summary>
	private GameObject[] gobj2d_tbl = new GameObject[7];

	private short[][] otomon_para_tbl = otomon_para_tbl_make(new short[][]
	{
		new short[]{  0, 0, 0, 0, 0, 0, 1, 5 },			//	初期値
		new short[]{  4, 1, 2, 0, 0, 2, 1, 3 },			//	1.ギンギン
		new short[]{  7, 1, 4, 0, 0, 2, 4, 3 },			//	2.アラアラ
		new short[]{ 10, 2, 8, 6, 0, 2, 7, 5 },			//	3.リキリキ
		new short[]{ 13, 4,16, 4, 0, 2, 9, 5 },			//	4.ドキドキ
		new short[]{ 16, 4, 9, 4, 0, 2,11,13 },			//	5.ルンルン
		new short[]{ 19, 8, 9, 4, 0, 2,13, 5 },			//	6.クキクキ
		new short[]{ 22, 1,15, 0, 0, 2,18,21 },			//	7.ゾクゾク
		new short[]{ 25, 1,17, 8, 0, 2,19, 5 },			//	8.コドコド
		new short[]{ 28, 2,18, 0, 0, 2,22,25 },			//	9.バビバビ
		new short[]{ 31, 4,19, 4, 0, 2,26,29 },			//  10.ユラユラ
		new short[]{ 34, 8, 9, 0, 0, 2,28,29 },			//	11.タプタプ
		new short[]{ 37, 1,21, 0, 0, 2,33, 1 },			//	12.ヌラヌラ
		new short[]{ 40, 2,18,10, 4, 2,33, 3 },			//	13.ユルユル
		new short[]{ 43, 4,20,10, 2, 2,34, 5 },			//	14.ムカムカ
		new short[]{ 46, 4,18,10, 2, 2,34, 5 },			//	15.ヤルヤル
		new short[]{ 49, 8,11, 0, 0, 2,37, 0 },			//	16.ヌルヌル
		new short[]{ 52, 8,19,10, 4, 2,37, 1 },			//	17.ギリギリ
		new short[]{ 55, 8,24, 4, 0, 2,37, 5 },			//	18.グフグフ
		new short[]{ 58, 2,24,10, 4, 2,37, 5 },			//	19.ネムネム
		new short[]{ 61, 1,26,10, 2, 2,38, 5 },			//	20.ムキムキ
		new short[]{ 64, 1,27,10, 2, 2,38, 5 },			//	21.イラ　そのままイラが必要です
		new short[]{ 67, 1,15,10, 2, 2,32,42 },			//	22.ピュンピュン
		new short[]{ 70, 2,18,10, 4, 2,32,42 },			//	23.ヘラヘラ
		new short[]{ 73, 2,18,10, 2, 2,32,42 },			//	24.キビキビ
		new short[]{ 76, 1,26,10, 8, 2,38,10 },			//	25.ムキムキ
		new short[]{ 79, 1,20,10, 4, 2,34,10 },			//	26.モテモテ
		new short[]{ 82, 4,20,10, 2, 2,34,10 },			//	27.モゾムゾ
		new short[]{ 85, 2,13,10, 8, 2,33,10 },			//	28.ユルユル
		new short[]{ 88, 8,23,10, 2, 2,37,10 },			//	29.ノロノロ
		new short[]{ 91, 1,27,10, 4, 2,38,41 },			//	30.イライラ
		new short[]{ 94, 8,12,10, 2, 2,37,41 },			//	31.ビュンビュン
		new short[]{ 97, 4,20,10, 8, 2,34,41 },			//	32.ムラムラ
		new short[]{ 100, 2,13,10, 8, 2,33,41 },		//  33.ユルユル
	});
	// ともモン 0..37 (scr_hensu[3629 + 番号]): 行の無い 34..37 は初期値の行、列 8..13 (スキル) は分からない: -1 (無し)
	static short[][] otomon_para_tbl_make(short[][] head)
	{
		short[][] tbl = new short[38][];
		for (int i = 0; i < tbl.Length; i++) {
			tbl[i] = new short[]{ 0, 0, 0, 0, 0, 0, 0, 0, -1, -1, -1, -1, -1, -1 };
			// CopyTo writes only the head row's 8 values, so the -1 skill columns survive. A head
			// row longer than 14 would make CopyTo throw.
			head[i < head.Length ? i : 0].CopyTo(tbl[i], 0);
		}
		return tbl;
	}

	/// <summary>
	/// Base coin amounts. A buddy's column 7 selects one of them to decide whether the large reward
	/// effect is shown.
	/// </summary>
	private short[] otomon_get_gcoin_tbl = { 15, 25, 35, 50 };

	/// <summary>
	/// Indexed by selOdr in the "set!" dialog. e_set_garden_type_name is the English counterpart
	/// and is chosen when japan is false.
	/// </summary>
	private string[] set_garden_type_name =
	{
		"防衛カメラ",
		"武器庫",
		"シードプランター",
		"シーオテラス",
	};

	private string[] e_set_garden_type_name =
	{
		"Defense Camera",
		"Tool Shed",
		"Seed Planter",
		"Ocean View",
	};


	//--------------------------------------------------------------
	//	畑メニュー制御
	//--------------------------------------------------------------
	void	menu_farm_ctrl( GameLib app )
	{
		int		tmp;
		int		tmp2;
		int		cnt = 0;
		int		hit;
		int		item_max;
		bool	fKeep = false;

		// Placement submenu. selOpt 0 picks a facility, and any other value asks yes/no.
		if((app.mnuFlg&gameSystem.SYS_KEY_BUTTON_ON) != 0)
		{
			if(app.selOpt == 0)
			{
				//	設置開始
				if((app.joyCnt & (DEF_KEY_MOVE|1024L) ) == 0 && (app.joyTrg & (16384L|32768L|65536L)) != 0)
				{
					// A facility touch counts only while no move or confirm bit is held. Touching
					// the already-selected facility again sets cnt, which acts as confirm.
					tmp = app.selOdr;
					app.selOdr = (short)(get_sc_key_idx(app.joyTrg & (16384L|32768L|65536L)));

					if(tmp == app.selOdr)
					{
						cnt = 1;
					}
					else
					{
						snd_req_sub( app , gameSystem.KEY_DIR_9 , 1 );
					}
				}

				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || cnt != 0)
				{
					// Unlock thresholds per facility, compared with scr_hensu[KEY_DIR_6]. For
					// example, selOdr 1 needs a value of 135 or more, otherwise the "cannot be set
					// yet" dialog appears.
					int[] tmpTbl = { 100 , 135 , 185 };
					snd_req_sub( app , KEY_DIR_10 , 1 );
					if(app.scr_hensu[KEY_DIR_6] >= tmpTbl[app.selOdr])
					{
						// Goes to the yes/no step with selAsk 0 preselected.
						app.selOpt = 1;
						app.selAsk = 0;
					}
					else
					{
						if(japan){
							dialog( app , "まだ利用できない設備です。" );
						}
						else{
							dialog( app , "This cannot be set yet." );
						}
					}
				}
				else
				{
					if((app.joyCnt&128) != 0)
					{
						snd_req_sub( app , gameSystem.KEY_DIR_9 , 1 );
						// Sideways steps wrap around within 0..2.
						app.selOdr--;
						if(app.selOdr < 0)
						{
							app.selOdr = 2;
						}
					}
					else if((app.joyCnt&64) != 0)
					{
						snd_req_sub( app , gameSystem.KEY_DIR_9 , 1 );
						app.selOdr++;
						if(app.selOdr > 2)
						{
							app.selOdr = 0;
						}
					}
				}
			}
			else
			{
				//	設置確認

				if((app.joyCnt & (DEF_KEY_MOVE|1024L) ) == 0 && (app.joyTrg&(0x200000L|0x400000L)) != 0)
				{
					tmp = app.selAsk;
					// The yes/no touch index minus 7 gives selAsk, and cnt=1 confirms on the same
					// frame.
					app.selAsk = (short)(get_sc_key_idx(app.joyTrg & (0x200000L|0x400000L)) - 7);
					cnt = 1;
				}
				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || cnt != 0)
				{
					snd_req_sub( app , KEY_DIR_10 , 1 );
					// Both answers return to the facility list. Only a nonzero selAsk writes the
					// plot.
					app.selOpt = 0;
					if(app.selAsk != 0)
					{
						// The stored type is selOdr+1, so 0 keeps meaning empty. Types 1 and 3 are
						// handled below as planter and buddy dispatch, and type 2 as tool shed.
						app.scr_hensu[3530+app.selCurPos] = (short)(1+app.selOdr);
						if(japan){
							dialog( app , set_garden_type_name[app.selOdr]+"　をセットした！" );
						}
						else{
							dialog( app , e_set_garden_type_name[app.selOdr]+" set!" );
						}
						app.mnuFlg &= (int)~SYS_KEY_BUTTON_ON;
						if(app.akichi_tap_flg == true)
						{
							//	空き地をタッチで設置した場合、タッチ待ちわく呼び直し
							app.akichi_tap_flg = false;
							// An empty-plot tap opened the submenu with selPos forced to 1, so the
							// grid goes back to selPos 0 after placing.
							app.selPos = 0;
						}
					}
				}
				else
				{
					if((app.joyCnt&192) != 0)
					{
						snd_req_sub( app , gameSystem.KEY_DIR_9 , 1 );
						app.selAsk++;
						// Masking with 1 makes both sideways directions toggle between 0 and 1.
						app.selAsk &= 1;
					}
				}
			}
		}
		else if((app.mnuFlg & 0x20000000) == 0)
		{
			// A harvest effect was started. Soft keys stay cleared every frame until the reward
			// step has run.
			if(app.farm_efe_set != 0)
			{
				app.sftKeyChg = 0;

				if(req_efe_idx == 0)
				{
					app.selOpt = 0;
					app.dialogFlg = 2;
					app.farm_efe_set = 0;
					app.sftKeyChg = 3;
					// Planter reward. An item id of 100 or more is a weapon and is added singly,
					// and the yield count is used only for other items.
					if(app.scr_hensu[3530+app.selCurPos] == 1)
					{
						if(app.scr_hensu[3542+app.selCurPos] >= 100)
						{
							if(japan){
								dialog( app , item_nam_tbl[app.scr_hensu[3542+app.selCurPos]]+"　を収穫した！" );
							}
							else{
								dialog( app , e_item_nam_tbl[app.scr_hensu[3542+app.selCurPos]]+" harvested!" );
							}
							add_have_wep_item( app , app.scr_hensu[3542+app.selCurPos] , 0 , new short[]{0,KEY_DIR_6,KEY_DIR_16} );
							// Zeroing the seed slot drops it below KEY_DIR_15, so the planter
							// reads as empty again.
							app.scr_hensu[3536+app.selCurPos] = 0;
							Update_Counter( app , 1037 , 1 );
							Update_Counter( app , 1049 , 1 );
						}
						else
						{
							if(japan){
								dialog( app , item_nam_tbl[app.scr_hensu[3542+app.selCurPos]]+"　を"+get_str_large_num(app,app.scr_hensu[3548+app.selCurPos],1)+"個収穫した！" );
							}
							else{
								dialog( app , e_item_nam_tbl[app.scr_hensu[3542+app.selCurPos]]+" x"+get_str_large_num(app,app.scr_hensu[3548+app.selCurPos],1)+" harvested!" );
							}
							// The item counter advances by the full yield, while counter 1049
							// advances by one per harvest.
							app.item_chk_cnt = app.scr_hensu[3548+app.selCurPos];	//	ソタ回収景品リストカウント用
							Update_Counter( app , 1037 , app.item_chk_cnt );
							Update_Counter( app , 1049 , 1 );
							item_chk( app , app.scr_hensu[3542+app.selCurPos] , 1 );
							app.scr_hensu[3536+app.selCurPos] = 0;
						}
						analytics_send_idx( app , 67 , 1L );
					}
					else if(app.scr_hensu[3530+app.selCurPos] == 3)
					{
						// Coins are the base times (1 + count held of item 386). For example, a
						// base of 20 with 2 held gives 20+40=60.
						tmp = app.scr_hensu[3548+app.selCurPos];
						tmp = tmp + (tmp * get_have_item_num( app , 386 , 1 ));
						if(japan){
							dialog( app , "報酬としてギルドコインを"+get_str_large_num(app,tmp,1)+"枚受け取った！" );
						}
						else{
							dialog( app , "Received Guild Coin x"+get_str_large_num(app,tmp,1)+" as a reward!" );
						}
						sint_add( app , app.scr_hensu , 255 , tmp );
						// The guild coin total is capped at 99999 after adding.
						if(sint_get( app , app.scr_hensu , 255 ) > 99999)
						{
							sint_set( app , app.scr_hensu , 255 , 99999 );
						}
						app.scr_hensu[3536+app.selCurPos] = 0;
						analytics_send_idx( app , 68 , 1L );
					}

					syuukaku_time_keep( app );
				}
			}
			else
			if(app.genCnt == 0)
			{
				if((app.joyCnt & (DEF_KEY_MOVE|1024L) ) == 0 && (app.joyTrg & (0x4000L|0x8000L|0x10000L|0x20000L|0x40000L|0x80000L)) != 0)
				{
					// Grid touch: six touch bits map to plots 0..5. Touching the current plot
					// again confirms, and a new plot resets the grid cursor there.
					tmp = app.selCurPos;
					app.selCurPos = (short)(get_sc_key_idx(app.joyTrg & (0x4000L|0x8000L|0x10000L|0x20000L|0x40000L|0x80000L)));
					if(tmp == app.selCurPos)
					{
						cnt = 1;
					}
					else
					{
						snd_req_sub( app , KEY_DIR_9 , 1 );
						sel_ctrl_sub_init( app , 2 , app.selCurPos , 6 , 3 , 1 );
					}
				}

				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || cnt != 0)
				{
					snd_req_sub( app , KEY_DIR_10 , 1 );
					// selSys nonzero means the cursor is on the mode button row, so confirm only
					// returns it to plot 0.
					if(app.selSys != 0)
					{
						app.selSys = 0;
						app.selCurPos = 0;

						sel_ctrl_sub_init( app , 2 , app.selCurPos , 6 , 3 , 1 );
					}
					else
					if(app.selPos != 0 && app.sys_save[129+app.selCurPos] == 0)
					{
						// Replacement mode (selPos nonzero) on a payable-free plot. A facility can
						// only be swapped when nothing is pending on it.
						if(app.scr_hensu[3530+app.selCurPos] == 1 && app.scr_hensu[3536+app.selCurPos] >= KEY_DIR_15)
						{	//	プランター育成待ち状態
							app.dialogFlg = 2;
							if(japan){
								app.diaSubStr = "シードの収穫後、設備を入れ替えられます。";
								dialog( app , "プランターにまだシードが植えられています。" );
							}
							else{
								app.diaSubStr = "Cannot convert plot until after harvesting.";
								dialog( app , "The seed is still in the planter." );
							}
						}
						else if(app.scr_hensu[3530+app.selCurPos] == 3 && app.scr_hensu[3536+app.selCurPos] > 0)
						{	//	ともモンオテラス派遣中
							app.dialogFlg = 2;
							if(japan){
								app.diaSubStr = "ともモンの帰還後、設備を入れ替えられます。";
								dialog( app , "ともモンが派遣中の状態です。" );
							}
							else{
								app.diaSubStr = "Cannot convert plot until buddy returns.";
								dialog( app , "A buddy is currently being dispatched." );
							}
						}
						else if(app.scr_hensu[3530+app.selCurPos] == 2 && (get_now_wep_have_max(app)-10) < get_have_wep_num(app))
						{	//	武器庫で所持可能数がオーバーする場合
							// Replacing a tool shed is refused when the current weapon cap minus
							// 10 is below the weapons held. For example, a cap of 60 with 55 held
							// gives 50<55, so it is refused.
							app.dialogFlg = 2;
							if(japan){
								app.diaSubStr = "設備を入れ替えられません。所持武器数を減らして下さい。";
								dialog( app, "この武器庫の削除によって武器の所持数が限界を超えるため、");
							}
							else{
								app.diaSubStr = "Cannot convert plot until weapon stock is reduced.";
								dialog( app, "Removing this tool shed will cause the current weapon stock to exceed");
							}
						}
						else
						{
							// Opens the placement submenu at the first facility, with the yes/no
							// answer preset to 0.
							app.selOdr = 0;
							app.selOpt = 0;
							app.selAsk = 0;
							app.mnuFlg |= SYS_KEY_BUTTON_ON;
						}
					}
					else
					if(app.sys_save[129+app.selCurPos] == 0)
					{
						// Normal mode: the action depends on the plot's facility type.
						if(app.scr_hensu[3530+app.selCurPos] == 0)
						{
							// The flag and the forced selPos are undone once a facility is placed
							// from this tap.
							app.akichi_tap_flg = true;
							app.selPos = 1;
							app.selOdr = 0;
							app.selOpt = 0;
							app.selAsk = 0;
							app.mnuFlg |= SYS_KEY_BUTTON_ON;
						}
						else
						if(app.scr_hensu[3530+app.selCurPos] == 2)
						{
							app.dialogFlg = 2;
							if(japan){
								app.diaSubStr = "武器庫により武器の所持数が１０個増えています。";
								dialog( app , "武器庫がセットされています。" );
							}
							else{
								app.diaSubStr = "its limits as this one has increased that limit by 10.";
								dialog( app , "A tool shed is already set on this plot." );
							}
						}
						else
						{
							if(app.scr_hensu[3530+app.selCurPos] == 1)
							{
								// item_max is the number of accelerators needed to finish: the
								// whole count from ueki_time_get(...,0), plus one if any hours or
								// minutes remain. For example, 2, 0 h and 30 min give 3.
								item_max = 1;
								if(app.scr_hensu[3536+app.selCurPos] >= KEY_DIR_15)
								{
									tmp = ueki_time_get( app , app.selCurPos , 0 );
									tmp2 = ueki_time_get( app , app.selCurPos , 1 );	//	hour
									hit = ueki_time_get( app , app.selCurPos , 2 );	//	min
									item_max = tmp;
									if(tmp2 != 0 || hit != 0){
										item_max++;
									}
									if(tmp == 0 && tmp2 == 0 && hit == 0){
										// When the timer is done, the harvest is blocked if it is
										// a weapon and the weapon stock is already full.
										if(app.scr_hensu[3542+app.selCurPos] >= 100 && get_have_wep_num( app ) >= get_now_wep_have_max( app ) )
										{
											app.selOpt = 0;
											app.dialogFlg = 2;
											if(japan){
												app.diaSubStr = "所持数を減らしてから収穫してください。";
												dialog( app , "武器これ以上持てません！" );
											}
											else{
												app.diaSubStr = "The current stock will need to be reduced first.";
												dialog( app , "Cannot carry anymore weapons!" );
											}
										}
										else if(app.scr_hensu[3542+app.selCurPos] < 100 && (get_have_item_num( app , app.scr_hensu[3542+app.selCurPos] , 1 ) + app.scr_hensu[3548+app.selCurPos]) > 99 )
										{
											// Also blocked for a non-weapon item when the held
											// count plus the yield would pass 99.
											app.selOpt = 0;
											app.dialogFlg = 2;
											if(japan){
												app.diaSubStr = "所持数を減らしてから収穫してください。";
												dialog( app , item_nam_tbl[app.scr_hensu[3542+app.selCurPos]]+"はこれ以上収穫できません！" );
											}
											else{
												app.diaSubStr = "The current stock will need to be reduced first.";
												dialog( app , e_item_nam_tbl[app.scr_hensu[3542+app.selCurPos]]+" is unable to be harvested!" );
											}
										}
										else
										{
											// Starts the reward: farm_efe_set holds the grid
											// frozen until req_efe_idx is back to 0.
											app.sftKeyChg = 0;
											app.farm_efe_set = 1;
											draw_2d_req_init( app );
											// A weapon, or a yield of 6 or more, picks the larger
											// effect pair. The second id in each pair depends on
											// japan.
											if(app.scr_hensu[3542+app.selCurPos] >= 100 || app.scr_hensu[3548+app.selCurPos] >= 6)
											{
												// Effects are centred on the plot's cell: x =
												// 230+column*250, y = 300+row*210. For example, plot
												// 4 (column 1, row 1) gives 480 and 510 before the
												// offsets.
												draw_2d_req( app , 434 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												req_efe_idx++;
												if(japan){
													draw_2d_req( app , 436 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												}
												else{
													draw_2d_req( app , 705 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												}
												req_efe_idx++;
											}
											else
											{
												draw_2d_req( app , 433 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												req_efe_idx++;
												if(japan){
													draw_2d_req( app , 435 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												}
												else{
													draw_2d_req( app , 704 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												}
												req_efe_idx++;
											}
										}
									}
									else if(app.scr_hensu[3536+app.selCurPos] >= KEY_DIR_15)
									{
										// Speeding up needs at least item_max of item 377.
										// Confirming with selOpt 1 then deducts item_max from
										// scr_flg[638].
										if(get_have_item_num( app , 377 , 1 ) >= item_max)
										{
											app.selOpt = 1;
											app.selAsk = 1;
											app.selOdr = 0;
											app.mnuFlg |= 536870912;
										}
										else
										{
											app.dialogFlg = 2;
											app.dia_str_col_num = 1;
											if(japan){
												app.diaSubStr = "加速器Ωは『メニュー』⇒『ＳＨＯＰ』からも購入できます。";
												dialog( app , "所持している加速器Ωが足りません！" );
											}
											else{
												app.diaSubStr = "Accelerators can be purchased in the Shop section of the menu.";
												dialog( app , "Insufficient Accelerators!" );
											}
										}
									}
								}
								else
								{
									// An empty planter opens the seed list (genCnt 1). It lists
									// each seed id 29..38 whose stock in scr_flg[660+id] is
									// positive.
									app.selOpt = 3;
									app.genCnt = 1;
									app.itemIdx = 0;
									app.itemIdxSta = 0;
									app.have_item_list_max = 0;
									for(tmp=KEY_DIR_15;tmp<=KEY_DIR_24;tmp++)
									{
										if(app.scr_flg[660+tmp] > 0)
										{
											app.have_item_list[app.have_item_list_max++] = (short)tmp;
										}
									}
								}
							}
							else if(app.scr_hensu[3530+app.selCurPos] == 3)
							{
								// A buddy is dispatched: the same timer and accelerator rules
								// apply as for the planter.
								if(app.scr_hensu[3536+app.selCurPos] > 0)
								{
									tmp = ueki_time_get( app , app.selCurPos , 0 );
									tmp2 = ueki_time_get( app , app.selCurPos , 1 );	//	hour
									hit = ueki_time_get( app , app.selCurPos , 2 );	//	min
									item_max = tmp;
									if(tmp2 != 0 || hit != 0){
										item_max++;
									}
									if(tmp == 0 && tmp2 == 0 && hit == 0){

										tmp = app.scr_hensu[3548+app.selCurPos];
										tmp = tmp + (tmp * get_have_item_num( app , 386 , 1 ));

										// The coin reward is refused when it would bring the total
										// to 99999 or more. This test is stricter than the clamp
										// applied at payout.
										if((sint_get( app , app.scr_hensu , 255 ) + tmp) >= 99999)
										{
											app.selOpt = 0;
											app.dialogFlg = 2;
											if(japan){
												app.diaSubStr = "所持数を減らしてから受け取ってください。";
												dialog( app , "ギルドコインはこれ以上所持できません！" );
											}
											else{
												app.diaSubStr = "The current weapon stock will need to be reduced first.";
												dialog( app , "Cannot carry anymore Guild Coins!" );
											}
										}
										else
										{
											app.sftKeyChg = 0;
											app.farm_efe_set = 1;
											draw_2d_req_init( app );
											// Large-effect threshold: the buddy's row is the
											// stored number minus 1. Column 7 minus 1, halved and
											// clamped to 3, picks the base, which is then scaled
											// by 1.5. For example, column 7 = 13 gives
											// 6→3→50*150/100 = 75, and 0 gives -1/2 = 0→22.
											if(app.scr_hensu[3542+app.selCurPos] >= 100 || app.scr_hensu[3548+app.selCurPos] >= (otomon_get_gcoin_tbl[System.Math.Min((otomon_para_tbl[app.scr_hensu[3536+app.selCurPos]-1][7]-1)/2, otomon_get_gcoin_tbl.Length-1)]*150/100))
											{
												draw_2d_req( app , 434 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												req_efe_idx++;
												if(japan){
													draw_2d_req( app , 493 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												}
												else{
													draw_2d_req( app , 707 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												}
												req_efe_idx++;
											}
											else
											{
												draw_2d_req( app , 433 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												req_efe_idx++;
												if(japan){
													draw_2d_req( app , 492 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												}
												else{
													draw_2d_req( app , 706 , screen_ofx+(230+(app.selCurPos%3)*250) , screen_ofy+(300+(app.selCurPos/3)*210) );
												}

												req_efe_idx++;
											}
										}
									}
									else
									{
										if(get_have_item_num( app , 377 , 1 ) >= item_max)
										{
											app.selOpt = 1;
											app.selAsk = 1;
											app.selOdr = 0;
											app.mnuFlg |= 536870912;
										}
										else
										{
											app.dialogFlg = 2;
											app.dia_str_col_num = 1;
											if(japan){
												app.diaSubStr = "加速器Ωは『メニュー』⇒『ＳＨＯＰ』からも購入できます。";
												dialog( app , "所持している加速器Ωが足りません！" );
											}
											else{
												app.diaSubStr = "Accelerators can be purchased in the Shop section of the menu.";
												dialog( app , "Insufficient Accelerators!" );
											}
										}
									}
								}
								else
								{
									// With scr_flg[100] zero, the buddy list opens in dispatch
									// mode. Otherwise the party-member dialog blocks the dispatch.
									if(app.scr_flg[100] == 0)
									{
										app.otomon_haken_flg = true;
										app.otomon_zukan_flg = true;
										gobj2d_tbl[3].transform.localScale = new Vector3( 1f , 1f , 1f );
										menu_zukan_init( app );
									}
									else
									{
										app.dialogFlg = 2;
										if(japan){
											app.diaSubStr = "ともモンを派遣する事ができません！";
											dialog( app , app.ply_name_tbl[1]+"がパーティに居ないため、" );
										}
										else{
											app.diaSubStr = "Cannot dispatch any buddies!";
											dialog( app , app.ply_name_tbl[1]+" is not in the current party." );
										}
									}
								}
							}
						}
					}
					else
					{
						// A plot whose sys_save entry is nonzero costs 100 from kakin_dat_get to
						// use. With enough, it asks yes/no as selOpt 2.
						if(kakin_dat_get(app) < 100)
						{
							app.dialogFlg = 2;
							if(japan){
								dialog( app , "所持している神聖石が足りません！" );
							}
							else{
								dialog( app , "Insufficient Holy Stones!" );
							}
						}
						else
						{
							app.selOpt = 2;
							app.selAsk = 1;
							app.selOdr = 0;
							app.mnuFlg |= 536870912;
						}
					}
				}
				else
				{
					// Touching a mode button sets selPos to its index minus 6. Changing mode also
					// puts the cursor back on plot 0.
					if((app.joyTrg & ( 0x300000L )) != 0)	//	イエローボタンをチェック
					{
						tmp = app.selPos;
						app.selPos = (short)(get_sc_key_idx(app.joyTrg & ( 0x300000L ))-6);
						if(tmp != app.selPos)
						{
							snd_req_sub( app , KEY_DIR_9 , 1 );
							//	空き地設置キーが押された場合はカーソル初期化
							app.selCurPos = 0;
							sel_ctrl_sub_init( app , 2 , app.selCurPos , 6 , 3 , 1 );
						}
					}
					else if((app.joyCnt & (DEF_KEY_MOVE)) != 0)
					{
						if(app.selSys == 0)
						{
							// Bit 1 on the first row or bit 8 on the second row leaves the grid
							// for the mode button row. Other moves go through sel_ctrl.
							if(((app.selCurPos/3)==0 && ( app.joyCnt & (1) ) != 0) ||
							    ((app.selCurPos/3)==1 && ( app.joyCnt & (8) ) != 0))
							{
								snd_req_sub( app , gameSystem.KEY_DIR_9 , 1 );
								app.selSys = 1;
							}
							else
							{
								app.selCurPos = (short)(sel_ctrl( app ));
							}
						}
						else
						{
							if((app.joyCnt&(192))!=0)
							{
								snd_req_sub( app , gameSystem.KEY_DIR_9 , 1 );
								app.selPos ++;
								app.selPos &= 1;
							}
							else
							{
								snd_req_sub( app , gameSystem.KEY_DIR_9 , 1 );
								app.selSys = 0;

								// Leaving the mode row lands in the same column: bit 1 goes to the
								// second row (column+3), and bit 8 goes to the first row.
								if(( app.joyCnt & (1) ) != 0)
								{
									app.selCurPos = (short)((app.selCurPos%3)+3);
								}
								else
								if( ( app.joyCnt & (8) ) != 0)
								{
									app.selCurPos = (short)((app.selCurPos%3));
								}

								sel_ctrl_sub_init( app , 2 , app.selCurPos , 6 , 3 , 1 );
							}
						}
					}
				}
			}
			else
			{
				// Seed list touch: a new index only moves the cursor, and touching the current one
				// confirms.
				if((app.joyCnt & (DEF_KEY_MOVE|1024L) ) == 0 && (app.joyTrg & (0xFFC000L)) != 0)
				{
					tmp2 = get_sc_key_idx(app.joyTrg & (0xFFC000L));
					if(app.itemIdx != tmp2)
					{
						snd_req_sub( app , KEY_DIR_9 , 1 );
						app.itemIdx = tmp2;
					}
					else
					{
						cnt = 1;
					}
				}

				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || cnt != 0)
				{
					// Confirm is ignored on an empty list. Otherwise it asks yes/no with selOpt 4.
					if(app.have_item_list_max > 0)
					{
						snd_req_sub( app , KEY_DIR_10 , 1 );

						app.selOpt = 4;
						app.selAsk = 1;
						app.selOdr = 0;
						app.mnuFlg |= 536870912;
					}
				}
				else
				{
					tmp2 = app.itemIdx;
					// Moves the cursor in a 2-column list showing 5 rows. If it did not move, bits
					// 1 and 8 jump to the last or first row.
					item_csr_ctrl3( app , 5 , app.have_item_list_max , 2 , ref app.itemIdx , ref app.itemIdxSta );
					if(tmp2 == app.itemIdx)
					{
						if((app.joyCnt&(1)) != 0)
						{
							// Jumps to the last filled row in the same column. For example, with 7
							// entries and index 1: 9→7→5.
							app.itemIdx += (5*2) - 2;
							while(app.itemIdx >= app.have_item_list_max)
							{
								app.itemIdx -= 2;
							}
						}
						else if((app.joyCnt&(8)) != 0)
						{
							// Index modulo 2 keeps the column on the first row.
							app.itemIdx %= 2;
						}

						if(tmp2 != app.itemIdx && app.have_item_list_max > 0)
						{
							snd_req_sub( app , KEY_DIR_9 , 1 );
						}
					}
				}
			}
		}
		else
		{
			// Yes/no confirmation mode. Nothing reacts while the selected plot holds a tool shed.
			if(app.scr_hensu[3530+app.selCurPos] != 2)
			{
				cnt = 0;
				if((app.joyCnt & (DEF_KEY_MOVE|1024L) ) == 0)
				{
					if(app.selAsk == 1)
					{
						//	収穫確認
						if((app.joyTrg & (0x200000L|0x400000L)) != 0)
						{
							// The yes/no touch index minus 7 gives selOdr. In touch mode, picking
							// the other answer confirms it at once.
							tmp2 = get_sc_key_idx(app.joyTrg & (0x200000L|0x400000L)) - 7;
							if(app.selOdr != tmp2)
							{
								app.selOdr = tmp2;
								if(touch_mode == 0) {
									snd_req_sub( app , KEY_DIR_9 , 1 );
								}else{
									cnt = 1;
								}
							}
							else
							{
								cnt = 1;
							}
						}
					}
					else
					{
						//	上位確認と移植確認
						if((app.joyTrg & (0x800000L)) != 0)
						{
							// Any selAsk other than 1 is a result message, and bit 0x800000
							// acknowledges it.
							cnt = 1;
						}
					}
				}

				if((app.joyTrg & _KEY_DIR_SELECT) != 0 || cnt != 0)
				{
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || cnt != 0)
					{
						snd_req_sub( app , KEY_DIR_10 , 1 );

						if(app.selAsk == 1)
						{
							// selOdr 0 is "no": it drops the confirmation and returns to the grid.
							if(app.selOdr == 0)
							{
								app.mnuFlg &= (int)~(0x20000000);
								app.selOpt = 0;
							}
							else
							{
								// Follows up selOpt 1 (accelerate) or 2 (pay for the plot), then
								// waits in selAsk 2. selOpt 4 plants a seed and closes
								// immediately.
								if(app.selOpt != 4)
								{
									app.selAsk = 2;

									if(app.selOpt == 1)
									{
										tmp = ueki_time_get( app , app.selCurPos , 0 );
										tmp2 = ueki_time_get( app , app.selCurPos , 1 );	//	hour
										hit = ueki_time_get( app , app.selCurPos , 2 );	//	min
										item_max = tmp;
										if(tmp2 != 0 || hit != 0){
											item_max++;
										}
										// The cost is recomputed from the current timer, so it
										// matches item_max as checked when the question opened. It
										// is stored as sbyte.
										app.scr_flg[638] -= (sbyte)(item_max);

										use_seichouzai( app , app.selCurPos );
									}
									else if(app.selOpt == 2)
									{
										//	神聖石で処理
										app.sys_save[129+app.selCurPos] = 0;
										// Persists sys_save right after clearing this plot's
										// entry, before the 100 is charged.
										data_idx_save( app , app.sys_save , 0 , 0 , 256 );

										kakin_dat_add( app , -100 , 1 );
										analytics_send_idx( app , 62 , 1L );
									}
								}
								else
								{
									app.mnuFlg &= (int)~(0x20000000);
									app.selAsk = 0;
									app.selOdr = 0;

									app.genCnt = 0;
									app.selOpt = 0;
									// Planting uses up one seed, records the seed id, and derives
									// the harvest item from its offset past KEY_DIR_15.
									app.scr_flg[660+app.have_item_list[app.itemIdx]] --;
									app.scr_hensu[3536+app.selCurPos] = app.have_item_list[app.itemIdx];
									app.scr_hensu[3542+app.selCurPos] = (short)(gameSystem.KEY_DIR_25+(app.have_item_list[app.itemIdx]-gameSystem.KEY_DIR_15));
									// Rolls 0..99 into tier 0..3 against the 70/86/96/100
									// cut-offs. The seed id picks the row: for example, a roll of
									// 90 with seed 36 gives tier 2 in row 1, a yield of 4.
									int val = srnd( app )%100;
									int[] tmpTable0 = { 70 , 86 , 96 ,100 };
									short[][] tmpTable =
									{
										new short[]{ 3 , 4 , 5 , 10 },
										new short[]{ 2 , 3 , 4 ,  8 },
										new short[]{ 1 , 2 , 3 ,  6 },
									};
									for(tmp=0;tmp<4;tmp++)
									{
										if(val < tmpTable0[tmp])
										{
											break;
										}
									} 
									if(app.have_item_list[app.itemIdx] < KEY_DIR_21)
									{
										app.scr_hensu[3548+app.selCurPos] = tmpTable[0][tmp];
									}
									else
									if(app.have_item_list[app.itemIdx] < KEY_DIR_23)
									{
										app.scr_hensu[3548+app.selCurPos] = tmpTable[1][tmp];
									}
									else
									{
										app.scr_hensu[3548+app.selCurPos] = tmpTable[2][tmp];
									}

									app.scr_hensu[3590] ++;
									set_ueki_time( app , app.selCurPos );

									app.itemIdx = 0;
									// joy_wait pauses input for a few frames so the confirming
									// press does not act again on the grid.
									app.joy_wait = 5;
								}
							}
						}
						else if(app.selAsk == 2)
						{
							// Closes the result message and returns to the grid.
							app.mnuFlg &= (int)~(0x20000000);
							app.selAsk = 0;
							app.selOdr = 0;
							app.selOpt = 0;
						}
					}
				}
				else
				{
					// Sideways input toggles the yes/no answer only while the question is shown.
					if((app.joyCnt&(192)) != 0 && app.selAsk == 1)
					{
						snd_req_sub( app , gameSystem.KEY_DIR_9 , 1 );
						app.selOdr ++;
						app.selOdr &= 1;
					}
				}
			}
		}
	}

}
