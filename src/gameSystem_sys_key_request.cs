/*
 * Turns touch and gamepad input into per-key bit masks for a fixed set of rectangular button
 * areas, and sets up screen, language and vibration state. Callers register an area per key index
 * with sys_key_req, sys_key_reqS or sys_key_req_ana, which store it in sys_button_key.
 * sys_key_button_on hit-tests a touch against those areas and sets the key's bit in one of two
 * alternating on/off buffers. Once per frame sys_key_ctrl merges both buffers into the held mask
 * and sys_key_ctrl_end then clears keys that were pressed and released in the same period. Gamepad
 * reads go through the Input_* helpers, which use a platform axis prefix or fall back to fixed
 * keyboard keys.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem{
	/// <summary>
	/// Stays null on every platform but Android, which sends the Input_* helpers to the keyboard
	/// mapping; because null also means "not looked up yet", GetPlatformPrefix runs again on each
	/// call there.
	/// </summary>
	private static string ama_key_str;			// ゲームパッドのボタン名の前置き
	private static string ama_key_str_back;
	/// <summary>
	/// Chooses which of the two on/off buffers a touch press writes into; sys_key_buff_idx_chg
	/// flips it.
	/// </summary>
	public static long sys_key_buff_idx;		// 0/1 交互
	/// <summary>
	/// Keys set in both an on buffer and an off buffer at the last sys_key_ctrl, i.e. pressed and
	/// released within the same pair; sys_key_ctrl_end clears these from the on buffers.
	/// </summary>
	public static long end_off_key;
	public static int SysScreenSizeX;
	public static int SysScreenSizeY;
	public static int sys_key_spd_x;
	public static int sys_key_spd_y;
	int xplay_flg;
	int xplay_chk_cnt;
	int touch_time;
	int last_mv_x = -1;
	int last_mv_y = -1;
	int last_mv_timer;

	// タッチ座標は論理座標(view_x, view_scale補正済み)で届くので、キャンバスは等倍・原点一致とする
	void appCanvas(GameLib app) {
		sys_width  = touch_screen_width  = screen_width;
		sys_height = touch_screen_height = screen_height;
		touch_offwidth = touch_offheight = 0;
		canvas_scale  = 1.0f;
		canvas_rotate = 0f;
		calac_key_x = calac_key_y = -9999;
	}

	
	private static string[] ama_key = {"Button0","Button1","Button2","Button3","left","right","leftshoulder","back","start",	
									   "rightshoulder","lefttrigger","righttrigger","lthumbstick","rthumbstick",
									   "lstick_left","lstick_right","lstick_up","lstick_down",};
	/// <summary>
	/// While above zero, Input_GetButton and Input_GetButtonDown return false and Input_GetButtonUp
	/// returns true on the gamepad path.
	/// </summary>
	private static int sys_key_clr_time = 0;	//Input_getbutton処理を１キー入力分キャンセル
	
	/// <summary>
	/// Bit 10 records that the left trigger is past its threshold, so Input_GetButtonDown reports
	/// one press per pull and Input_GetButtonUp one release.
	/// </summary>
	private static long l2r2_flg;
	
	public static GameWork gameWork = new GameWork();

	public readonly static int TOUCH_CTRL_MAX      = 5;
	/// <summary>
	/// Per-touch slots; column 0 set to -1 marks a slot as free.
	/// </summary>
	public static long[,]     touch_posi_work      = new long[TOUCH_CTRL_MAX, 6];

	/// <summary>
	/// Bit i is key index i; slot sys_key_buff_idx receives new presses, and both slots are merged
	/// and trimmed in sys_key_ctrl.
	/// </summary>
	public static long[]      sys_on_key_buff       = new long[2];
	/// <summary>
	/// Initialised to -1, every bit set, so every key counts as released until it is first pressed.
	/// </summary>
	public static long[]      sys_off_key_buff      = new long[2];
	public static long[]      last_sys_key_buff     = new long[2];
	public static long[]      up_sys_key_buff       = new long[2];
	/// <summary>
	/// Columns per key index: 0-3 area x, y, width, height (x of -1 means unregistered), 4-7 a copy
	/// of them, 8-9 the clip shift, 11 the requested key_dir, KEY_DIR_SC_UP and KEY_DIR_SC_DN the
	/// request number and tag, 14 set to 2.
	/// </summary>
	public long[,]            sys_button_key        = new long[KEY_ALL_WORK_IDX,16];
	public static long[]      sys_req_release_req   = new long[KEY_DIR_MAX];
	public static int[,]      sys_key_ana           = new int[KEY_ALL_WORK_IDX,2];
	public static int[]       sys_button_set_idx    = new int[KEY_ALL_WORK_IDX];
	/// <summary>
	/// Middle index 0 is the latest touch start, 1 is cleared to -1 on each press, 2 is the first
	/// touch position kept while sys_button_set_idx is -1; last index is x or y.
	/// </summary>
	public static int[,,]     sys_button_set_move   = new int[KEY_ALL_WORK_IDX,3,2];
	/// <summary>
	/// Row is the touch group from touch_posi_idx_chk (0 for the move area, 1 otherwise); columns
	/// are start x, start y and the key index hit, or -1.
	/// </summary>
	public static int[,]      sys_buton_old_posi    = new int[2,3];
	public static int[]       sys_key_proc          = new int[KEY_ALL_WORK_IDX];
	public static int[]       sys_key_draw_proc     = new int[KEY_ALL_WORK_IDX];


	public        volatile int[]      old_mv_x              = new int[3];
	public        volatile int[]      old_mv_y              = new int[3];
	
	public static long                sys_key_old_cnt       = -1;
	public static long                sys_key_old_cnt_w     = -1;
	public static long                old_ev_time           = 0;


	public bool[]                     cam_flush_flg         = new bool[10];
	public bool[]                     cobj_data_del_flg     = new bool[KEY_DIR_21];
	public bool[]                     cobj_tex_del_flg      = new bool[200];

	public GameLib                    gameLibWork = new GameLib();
	private SHARED_DATA               shared_data = new SHARED_DATA();
	
	private int[]                     flick_start_x         = new int[4];
	private int[]                     flick_start_y         = new int[4];
	private int[]                     flick_time            = new int[4];



	// Key indices: 0-13 system keys, KEY_DIR_N = N + 14, then menu, *, #, move and the analog pads.
	public const int KEY_DIR_3        = 17;
	public const int KEY_DIR_8        = 22;
	public const int KEY_DIR_11       = 25;
	public const int KEY_DIR_12       = 26;
	public const int KEY_DIR_17       = 31;
	public const int KEY_DIR_27       = 41;
	public const int KEY_DIR_28       = 42;
	public const int KEY_DIR_29       = 43;
	public const int KEY_DIR_30       = 44;
	public const int KEY_DIR_31       = 45;
	public const int KEY_DIR_MENU     = 46;
	public const int KEY_DIR_SHARP    = 48;
	public const int KEY_DIR_MOVE     = 49;	//アナログ移動
	public const int KEY_DIR_ANA_ALL2 = 51;
	public const int KEY_DIR_ANA_ALL3 = 52;
	public const int KEY_DIR_ANA_ALL4 = 53;
	public const int KEY_DIR_MAX      = 56;
	public const int KEY_LADDER       = 24;
	public const int KEY_ALL_WORK_IDX = 120;	//ボタン登録数
	// Key flags: _KEY_DIR_X == 1L << KEY_DIR_X.
	public const long _KEY_DIR_DOWN_R   = 1L << 4;
	public const long _KEY_DIR_SOFT1    = 1L << 8;
	public const long _KEY_DIR_SC_UP    = 1L << KEY_DIR_SC_UP;
	public const long _KEY_DIR_SC_DN    = 1L << KEY_DIR_SC_DN;
	public const long _KEY_DIR_2        = 1L << KEY_DIR_2;
	public const long _KEY_DIR_3        = 1L << KEY_DIR_3;
	public const long _KEY_DIR_4        = 1L << KEY_DIR_4;
	public const long _KEY_DIR_5        = 1L << KEY_DIR_5;
	public const long _KEY_DIR_6        = 1L << KEY_DIR_6;
	public const long _KEY_DIR_8        = 1L << KEY_DIR_8;
	public const long _KEY_DIR_14       = 1L << KEY_DIR_14;
	public const long _KEY_DIR_15       = 1L << KEY_DIR_15;
	public const long _KEY_DIR_17       = 1L << KEY_DIR_17;
	public const long _KEY_DIR_20       = 1L << KEY_DIR_20;
	public const long _KEY_DIR_21       = 1L << KEY_DIR_21;
	public const long _KEY_DIR_MENU     = 1L << KEY_DIR_MENU;
	public const long _KEY_DIR_MOVE     = 1L << KEY_DIR_MOVE;
	public const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;
	public const long _KEY_DIR_ANA_ALL4 = 1L << KEY_DIR_ANA_ALL4;
	/// <summary>
	/// Bits 14 to 23 inclusive, ten keys; since KEY_DIR_N equals N + 14, KEY_DIR_0 is bit 14 and
	/// KEY_DIR_9 bit 23.
	/// </summary>
	public const long _KEY_DIR_NUM      = (1L << 24) - (1L << 14);	//KEY_DIR_0～KEY_DIR_9

	/// <summary>
	/// Entry i equals 1L &lt;&lt; i and covers indices 0 to 63, which lets loops index a key's bit
	/// directly.
	/// </summary>
	public static long[] key_idx_flg_tbl = {
		(1L << 0),(1L << 1),(1L << 2),(1L << 3),(1L << 4),(1L << 5),(1L << 6),(1L << 7)
		,(1L << 8),(1L << 9),(1L << 10),(1L << 11),(1L << 12),(1L << 13),(1L << 14),(1L << 15)
		,(1L << 16),(1L << 17),(1L << 18),(1L << 19),(1L << 20),(1L << 21),(1L << 22),(1L << 23)
		,(1L << 24),(1L << 25),(1L << 26),(1L << 27),(1L << 28),(1L << 29),(1L << 30),(1L << 31)
		,(1L << 32),(1L << 33),(1L << 34),(1L << 35),(1L << 36),(1L << 37),(1L << 38),(1L << 39)
		,(1L << 40),(1L << 41),(1L << 42),(1L << 43),(1L << 44),(1L << 45),(1L << 46),(1L << 47)
		,(1L << 48),(1L << 49),(1L << 50),(1L << 51),(1L << 52),(1L << 53),(1L << 54),(1L << 55)
		,(1L << 56),(1L << 57),(1L << 58),(1L << 59),(1L << 60),(1L << 61),(1L << 62),(1L << 63)
		,
	};
	
	
	
	//old_posi_work_init
	private void key_old_posi_work_init(){
		for( int i = 0; i < 3 ; i++ ) {
			// -1 marks the previous-movement positions as unset.
			old_mv_x[i] = old_mv_y[i] = -1;
		}
		old_ev_time = 0;
		sys_key_old_cnt = -1;
		last_mv_x = last_mv_y = -1;
		last_mv_timer = 0;
	}
	
	
	//obj_del_flg_ini/////////////////////////////////////////
	private void obj_del_flg_ini() {
		// The count of data flags is the constant KEY_DIR_21, which is also the array length.
		for (int i = 0; i < KEY_DIR_21; i++) {
			cobj_data_del_flg[i] = false;
		}
		for (int i = 0; i < 200; i++) {
			cobj_tex_del_flg[i] = false;
		}
		GSYS.btl_release_tex_flg = false;
		GSYS.btl_release_tex_flg2 = false;
		GSYS.game_btl_flg = false;
	}
	
	
	////////////////////////////////////////////////
	public void game_sys_init() {
		
		// Everything in this method is reset on each start, before the key system is rebuilt
		// below.
		backKeyTrg = backKeyChk = 0;
		backKeyPadFlg = backKeyOnFlg = 0;
		
		touch_time = 0;
		req_efe_idx = 0;
		req_efe_idx2 = 0;
		cam_shake_time = 0;
		cam_shake_time2 = 0;
		cam_shake_set_id = -1;
		cam_shake_flg = false;
		cam_flush_flg[0] = false;
		cam_flush_flg[1] = false;
		cam_flush_flg[2] = false;
		menuKeyTrg = 0;
		shared_data.menuKeyChk = 0;
		
		key_old_posi_work_init();
		// Sets SysScreenSizeX to 640 and SysScreenSizeY to 960, then clears every button area and
		// both key buffers.
		sys_key_init(640, 960);	//sysKeyNameSpace
		// sys_key_init has just set every area to -1, so the release loop here finds no registered
		// key and only the buffer reset takes effect.
		sys_key_req_init();//sys_key
		
		obj_del_flg_ini();
		
		gameLibWork.vib_cnt = 0;
		// The play stream 0 (srnd) is seeded from the clock at each start, as stream 1 is on the first boot;
		// an unseeded xorshift gives 0 for ever.
		set_seed(gameLibWork, 0, System.DateTime.Now.Millisecond + 1);
		
		sjis_tbl_set();
		// Runs after the screen size is known, because appCanvas copies screen_width and
		// screen_height into the touch sizes.
		appCanvas(gameLibWork);
		menu_init();

		pinch_flg = 0;
	}
	
	////////////////////////////////////////////////
	public void vib_ctrl() {
		// One vibration per call while the counter lasts; a vib_cnt of 3 gives three calls that
		// vibrate.
		if (gameLibWork.vib_cnt > 0) {
			Handheld.Vibrate();
			gameLibWork.vib_cnt--;
		}
	}
	
	////////////////////////////////////////////////
	
	private void set_screen_size() {
		screen_width = 960;
		screen_height = 640;
		screen_ofx = 0;
		screen_ofy = 0;
		screen_rotate = 0;
		disp_size_ofs = 0;
		
		set_draw_ofs( 0, 0 );
		
		// Aspect ratio of the camera in pixels, e.g. 1.333 for 4:3 or 1.778 for 16:9.
		float rate = ((float)(Glb.Wk.main_camear.pixelWidth)) / ((float)(Glb.Wk.main_camear.pixelHeight));
		
		// Width that the 640-high logical screen would need at this aspect ratio.
		float work1 = ((float)(640)) * rate;
		
		// Narrower than 3:2: width stays 960 and the height grows. For 4:3, work1 is 853, the
		// height becomes 960 / 1.333 = 720 and screen_ofy = 40, centring the 640 area.
		if( work1 < 960 ) {
			float work2 = (float)960 / rate;
			screen_width = 960;
			screen_height = (int)work2;
			
			screen_ofy = ( screen_height - 640 ) / 2;
			
			set_draw_ofs( 0, screen_ofy );
		}
		else {
			// Wider than 3:2: height stays 640 and the width grows. For 16:9, work1 is 1137 and
			// screen_ofx = (1137 - 960) / 2 = 88.
			screen_width = (int)work1;
			screen_height = 640;
			screen_ofx = ( screen_width - 960 ) / 2;
			disp_size_ofs = screen_ofx;
			
			set_draw_ofs( screen_ofx, 0 );
		}
		
	}
	
	public int auto_sign_in_chk() {
		int result = 0;
		
		// Loads saved data into any_buff and returns 0 when the load does not report success.
		if( data_idx_load(gameLibWork, gameLibWork.any_buff, 0, SYS_KEY_BUTTON_ON ) > 0 ) {
			result = gameLibWork.any_buff[66];
		}

		return result;
	}
	
	
	private void xplay_ctrl_init() {
		// Evaluated once; xplay_ctrl then chooses its polling branch by this flag.
		xplay_flg = xplay_chk();	
		xplay_chk_cnt = 0;
	}
	
	private void xplay_ctrl() {
		if( xplay_flg != 0 ) {
			// Polls xplay_key_chk only when the counter reaches 0, then reloads it with KEY_DIR_16
			// (30), so a poll happens once every 31 calls.
			if( xplay_chk_cnt == 0 ) {
				if( xplay_key_chk() != 0 ) {
					if( gameLibWork.sys_save[KEY_DIR_17] == 0 ) {
						gameLibWork.sys_save[KEY_DIR_17] = 1;
					}
					// A large count keeps the else branch's sys_save flag on if xplay_flg is later
					// cleared.
					icade_btn_on_cnt = 99999;
				}
				else {
					if( gameLibWork.sys_save[KEY_DIR_17] != 0 ) {
						gameLibWork.sys_save[KEY_DIR_17] = 0;
					}
					icade_btn_on_cnt = 0;
				}
				xplay_chk_cnt = KEY_DIR_16;
			}
			else {
				xplay_chk_cnt--;
			}
		}
		else {
			// Without that device, the saved flag simply follows whether icade_btn_on_cnt is still
			// positive.
			if( icade_btn_on_cnt > 0 ) {
				if( gameLibWork.sys_save[KEY_DIR_17] == 0 ) {			//KEY_DIR_17
					gameLibWork.sys_save[KEY_DIR_17] = 1;
				}			
			}
			else {
				if( gameLibWork.sys_save[KEY_DIR_17] != 0 ) {
					gameLibWork.sys_save[KEY_DIR_17] = 0;
				}
			}
		}
	}	
	
	private bool xplay_key_down_chk(KeyCode keycode)
	{
		bool result = false;
		
		result = Input.GetKeyDown( keycode );
		
		return result;
	}
	
	
	public int game_language_get() {
		int result;
		if( data_idx_load(gameLibWork, gameLibWork.any_buff, 0, SYS_KEY_BUTTON_ON ) > 0 ) {
			// Index KEY_DIR_27 (41) holds the language: 0 when japan was set, 1 otherwise; -1
			// means nothing could be loaded.
			result = gameLibWork.any_buff[KEY_DIR_27];
		}
		else {
			result = -1;
		}
			
		return result;
	}
	
	public void game_language_set() {
		if( japan ) {
			gameLibWork.any_buff[KEY_DIR_27] = 0;
		}
		else {
			gameLibWork.any_buff[KEY_DIR_27] = 1;
		}
		
		// Copies into sys_save because that buffer is the one written by data_idx_save.
		gameLibWork.sys_save[KEY_DIR_27] = gameLibWork.any_buff[KEY_DIR_27];
		data_idx_save(gameLibWork, gameLibWork.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
	
	}

	private int iphone_game_controller_ctrl() {
		int rtn = -1;

		return rtn;
	}


	private string GetPlatformPrefix()
	{
		switch( Application.platform )
		{
			// Only Android gets a prefix, so axis names become e.g. "AndroidDpadX"; every other
			// platform returns null and uses the keyboard mapping.
			case RuntimePlatform.Android:			return "Android";		//GooglePlayストア
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsWebPlayer:
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXEditor:			return null;			//Xboxエミュレーション用のキー設定
			default:

			if( ama_key_str_back == null ) {
				// Records the platform name once, the first time an unlisted platform is seen.
				ama_key_str_back = string.Empty + Application.platform;
			}

			return null;			//Xboxエミュレーション用のキー設定
		}
	}

	private bool Input_GetButton(int no)
	{
		// Looked up on the first call; a null result means the keyboard branch below.
		if(ama_key_str == null)ama_key_str = GetPlatformPrefix();

		//Xboxエミュレーション
		if(ama_key_str == null){

			switch(no){
				// Keyboard mapping: 0-3 arrows, then A, B, X, Y, R, L, P, M, H for 4-12; any other
				// number returns false.
				case 0 : if(Input.GetKey(KeyCode.UpArrow   )){ return true; } return false;
				case 1 : if(Input.GetKey(KeyCode.DownArrow )){ return true; } return false;
				case 2 : if(Input.GetKey(KeyCode.RightArrow)){ return true; } return false;
				case 3 : if(Input.GetKey(KeyCode.LeftArrow )){ return true; } return false;
				case 4 : if(Input.GetKey(KeyCode.A         )){ return true; } return false;
				case 5 : if(Input.GetKey(KeyCode.B         )){ return true; } return false;
				case 6 : if(Input.GetKey(KeyCode.X         )){ return true; } return false;
				case 7 : if(Input.GetKey(KeyCode.Y         )){ return true; } return false;
				case 8 : if(Input.GetKey(KeyCode.R         )){ return true; } return false;
				case 9 : if(Input.GetKey(KeyCode.L         )){ return true; } return false;
				case 10 : if(Input.GetKey(KeyCode.P         )){ return true; } return false;
				case 11 : if(Input.GetKey(KeyCode.M         )){ return true; } return false;
				case 12 : if(Input.GetKey(KeyCode.H         )){ return true; } return false;
				//L&R(10,11)
			}
			return false;
		}

		if(sys_key_clr_time>0)return false;

		// Numbers 4 and up are named through ama_key, e.g. 5 becomes "Androidright"; 0-3 are read
		// from the D-pad axes below.
		if(no >= 4){//Button0,1,2,3の次から

			//L&R[押している時にもtrueを返すように変更20140703]
			if((no==11||no==10)){
				if (no == 10){	//lefttrigger
					// The raw axis may be negative, so its absolute value times 100 is compared
					// with 20: -0.3 gives 30 and counts as pressed, 0.1 gives 10 and does not.
					float val = Input.GetAxisRaw(ama_key_str + ama_key[no]);
					if(val < 0 ){//トリガーを手前に引くとマイナス値
						val *= -1.0f;//(-1～0 → 0～1)
					}
					val *= 100.0f;
					if(val >= 20f){
						return true;
					}
				}
			}else			//その他十字以外のボタン
				if(Input.GetButton (ama_key_str + ama_key[no])){//押している間返す！
					return true;
			}
			return false;
		}
		
		if(no < 4){//十字だけは自力
			// D-pad direction comes from the sign of the raw axis, so any non-zero tilt counts and
			// the direction is reported on every frame it is held.
			float hor = Input.GetAxisRaw(ama_key_str + "DpadX");
			float ver = Input.GetAxisRaw(ama_key_str + "DpadY");
			switch(no){
				case 0	: if(ver >0){ return true; }break;		//KeyCode.UpArrow
				case 1	: if(ver <0){ return true; }break;		//KeyCode.DownArrow
				case 2	: if(hor >0){ return true; }break;		//KeyCode.RightArrow
				case 3	: if(hor <0){ return true; }break;		//KeyCode.LeftArrow
			}
		}
		
		
		return false;
	}
	
	private bool Input_GetButtonDown(int no)
	{
		
		if(ama_key_str == null)ama_key_str = GetPlatformPrefix();

		
		//Xboxエミュレーション
		if(ama_key_str == null){

			switch(no){
				case 0 : if(Input.GetKeyDown(KeyCode.UpArrow   )){ return true; } return false;
				case 1 : if(Input.GetKeyDown(KeyCode.DownArrow )){ return true; } return false;
				case 2 : if(Input.GetKeyDown(KeyCode.RightArrow)){ return true; } return false;
				case 3 : if(Input.GetKeyDown(KeyCode.LeftArrow )){ return true; } return false;
				case 4 : if(Input.GetKeyDown(KeyCode.A         )){ return true; } return false;
				case 5 : if(Input.GetKeyDown(KeyCode.B         )){ return true; } return false;
				case 6 : if(Input.GetKeyDown(KeyCode.X         )){ return true; } return false;
				case 7 : if(Input.GetKeyDown(KeyCode.Y         )){ return true; } return false;
				case 8 : if(Input.GetKeyDown(KeyCode.R         )){ return true; } return false;
				case 9 : if(Input.GetKeyDown(KeyCode.L         )){ return true; } return false;
				case 10 : if(Input.GetKeyDown(KeyCode.P         )){ return true; } return false;
				case 11 : if(Input.GetKeyDown(KeyCode.M         )){ return true; } return false;
				case 12 : if(Input.GetKeyDown(KeyCode.H         )){ return true; } return false;
				//l&R(10,11)
			}
			return false;
		}

		if(sys_key_clr_time>0)return false;

		if(no >= 4){//Button0,1,2,3の次から

			//L&R
			if((no==11||no==10)){
				if (no == 10){	//lefttrigger
					float val = Input.GetAxisRaw(ama_key_str + ama_key[no]);
					if(val < 0 ){//トリガーを手前に引くとマイナス値
						val *= -1.0f;//(-1～0 → 0～1)
					}
					val *= 100.0f;
					// Edge detection for the trigger: the bit is set on the first frame past the
					// threshold, so later frames return false until Input_GetButtonUp clears it.
					if(val >= 20f && (l2r2_flg & (1<<no)) == 0 ){
						l2r2_flg |= (1<<no);
						return true;
					}
				}
			}else			//その他十字以外のボタン
				if(Input.GetButtonDown (ama_key_str + ama_key[no])){
					return true;
			}
			return false;
		}

		//十字キー [一定以上引いた時に360度変化しないように注意]
		if(no < 4){//十字だけは自力
			float hor = Input.GetAxisRaw(ama_key_str + "DpadX");
			float ver = Input.GetAxisRaw(ama_key_str + "DpadY");
			switch(no){
				// Unlike the buttons, the D-pad here reports on every frame it is held, not just
				// on the first.
				case 0	: if(ver >0){ return true; }break;		//KeyCode.UpArrow
				case 1	: if(ver <0){ return true; }break;		//KeyCode.DownArrow
				case 2	: if(hor >0){ return true; }break;		//KeyCode.RightArrow
				case 3	: if(hor <0){ return true; }break;		//KeyCode.LeftArrow
			}
		}
		return false;
	}
	
	private bool Input_GetButtonUp(int no)
	{
		
		if(ama_key_str == null)ama_key_str = GetPlatformPrefix();

		//Xboxエミュレーション
		if(ama_key_str == null){

			switch(no){
				case 0 : if(Input.GetKeyUp(KeyCode.UpArrow   )){ return true; } return false;
				case 1 : if(Input.GetKeyUp(KeyCode.DownArrow )){ return true; } return false;
				case 2 : if(Input.GetKeyUp(KeyCode.RightArrow)){ return true; } return false;
				case 3 : if(Input.GetKeyUp(KeyCode.LeftArrow )){ return true; } return false;
				case 4 : if(Input.GetKeyUp(KeyCode.A         )){ return true; } return false;
				case 5 : if(Input.GetKeyUp(KeyCode.B         )){ return true; } return false;
				case 6 : if(Input.GetKeyUp(KeyCode.X         )){ return true; } return false;
				case 7 : if(Input.GetKeyUp(KeyCode.Y         )){ return true; } return false;
				case 8 : if(Input.GetKeyUp(KeyCode.R         )){ return true; } return false;
				case 9 : if(Input.GetKeyUp(KeyCode.L         )){ return true; } return false;
				case 10 : if(Input.GetKeyUp(KeyCode.P         )){ return true; } return false;
				case 11 : if(Input.GetKeyUp(KeyCode.M         )){ return true; } return false;
				case 12 : if(Input.GetKeyUp(KeyCode.H         )){ return true; } return false;
				//L&R(10,11)
			}
			return false;
		}

		if(sys_key_clr_time>0)return true;

		if(no >= 4){//Button0,1,2,3の次から

			//L&R
			if((no==11||no==10)){
				if (no == 10){	//lefttrigger
					float val = Input.GetAxisRaw(ama_key_str + ama_key[no]);
					if(val < 0 ){//トリガーを手前に引くとマイナス値
						val *= -1.0f;//(-1～0 → 0～1)
					}
					val *= 100.0f;
					// Reports the release once: the trigger must fall below 20 while bit 10 is
					// still set, and clearing the bit re-arms Input_GetButtonDown.
					if(val < 20f && (l2r2_flg & (1<<no)) != 0 ){
						l2r2_flg &= ~(1<<no);
						return true;
					}
				}
			}else			//その他十字以外のボタン
				if(Input.GetButtonUp (ama_key_str + ama_key[no])){
					return true;
			}
			return false;
		}
		
		//十字キーは押されているか継続的に調べる
		return false;
	}
	
	private float get_ana_key_x()
	{
		if(ama_key_str == null)ama_key_str = GetPlatformPrefix();

		//Xboxエミュレーション
		if(ama_key_str == null){
			return 0;
		}
		
		// Raw stick value in the range -1 to 1, with no dead zone applied; the keyboard branch
		// always gives 0.
		float x = Input.GetAxisRaw(ama_key_str + "LeftStickX");
		return x;
	}
	
	private float get_ana_key_y()
	{
		
		if(ama_key_str == null)ama_key_str = GetPlatformPrefix();
		
		//Xboxエミュレーション
		if(ama_key_str == null){
			return 0;
		}
		
		float x = Input.GetAxisRaw(ama_key_str + "LeftStickY");
		return x;
	}
	

	////////////////////////////////////////////////
	public void touch_ctrl_init() {
		for (int i = 0; i < TOUCH_CTRL_MAX; i++) {
			// Marks every touch slot free; only column 0 is reset here.
			touch_posi_work[i, 0] = -1;
		}
		touch_time = 0;
		end_off_key = 0;
		
		gameLibWork.next_key_trg = 0;
		
		for (int i = 0; i < 4; i++) {
			flick_start_x[i] = flick_start_y[i] = -1;
			flick_time[i] = 0;
		}
		double_touch_init(false);
	}
	
	public int touch_posi_key_chk(int xw,int yw){
		for( int i = 0; i < KEY_ALL_WORK_IDX ; i ++ ) {
			// Edges count as inside: an area at x 100 with width 50 accepts x from 100 to 150. The
			// lowest key index wins where areas overlap, and -1 means no hit.
			if(sys_button_key[i,0] != -1 && sys_button_key[i,0] <= xw && xw <= sys_button_key[i,0]+sys_button_key[i,2] && sys_button_key[i,1] <= yw && yw <= sys_button_key[i,1]+sys_button_key[i,3]){
				return i;
			}
		}
		return -1;
	}
	
	

	////////////////////////////////////////////////////////
	public int touch_posi_idx_chk(int x, int y, int mode) {
		int key_no = touch_posi_key_chk(x, y);
		// Sorts a touch into group 0 when it lands in the analog move area and group 1 otherwise;
		// this indexes sys_buton_old_posi and last_sys_key_buff.
		if(key_no==KEY_DIR_MOVE)return 0;
		
		return 1;
	}

	////////////////////////////////////////////////////////
	public void touch_posi_idx_free(int idx) {
		touch_posi_work[idx,0] = -1;
		touch_posi_work[idx,1] = -1;
		touch_posi_work[idx,2] = -1;
		touch_posi_work[idx,3] = -1;
		touch_posi_work[idx,4] = -1;
	}

	////////////////////////////////////////////////////////
	public int touch_posi_ctrl() {
		int rtn = 1;
		
		// Returns 0 only when the count was 0 both now and on the previous call, which makes
		// sys_key_ctrl drop all held keys and analog direction state.
		if( sys_key_old_cnt_w == 0 && sys_key_old_cnt == 0 ) {
			rtn = 0;
		}
		
		sys_key_old_cnt_w = sys_key_old_cnt;
		touch_time ++;
		
		return rtn;

	}

	////////////////////////////////////////////////////////
	public int sys_key_buff_idx_chg() {
		int rtn;
		rtn = (int)sys_key_buff_idx;
		// Returns the index that was current and switches to the other one: 0 returns 0 and leaves
		// 1.
		sys_key_buff_idx = ( sys_key_buff_idx + 1 ) & 1;

		return rtn;
	}

	////////////////////////////////////////////////////////
	public int chk_key_req_ana(){
		if(sys_button_key[KEY_DIR_MOVE,0] != -1)return 1;
		return 0;
	}

	////////////////////////////////////////////////////////
	public long sys_key_ctrl(int idx, out long up_key) {
		
		// With no touches on two calls in a row, the on buffers are emptied so nothing stays held.
		if( touch_posi_ctrl() == 0 ) {
			shared_data.analog_key_dir_flg = 0;
			shared_data.analog_key_dir_flg_old = 0;
			shared_data.analog_key_dir_idx_old = 0;
			
			for( int i = 0 ; i < 2 ; i ++ ) {
				sys_on_key_buff[i] = 0;
			}
		}
		
		long work_key1  = 0;
		long work_key2  = 0;
		long up_key_w   = 0;
		
		for( int i = 0 ; i < 2 ; i ++ ) {
			work_key1 |= sys_on_key_buff[i];
			work_key2 |= sys_off_key_buff[i];
			up_key_w  |= up_sys_key_buff[i];
		}
		
		// A key in both an on and an off buffer was pressed and released within the pair; it is
		// still reported as pressed once and removed later by sys_key_ctrl_end.
		end_off_key = ( work_key1 & work_key2 );
		
		// Left with keys that were only released, which are taken out of the held mask next.
		work_key2  &= ~end_off_key;
		// E.g. key 3 set in on[0] and off[1]: end_off_key has bit 3, so bit 3 stays in work_key1;
		// a key set only in off loses its bit.
		work_key1  &= ~work_key2;
		
		// Held keys that were also flagged in the up buffers during this period.
		up_key = work_key1 & up_key_w;

		for( int i = 0 ; i < 2 ; i ++ ) {
			sys_on_key_buff[i] &= ~work_key2;
			// Off and up buffers are consumed each call; the on buffers keep their bits so a held
			// key is reported again next frame.
			sys_off_key_buff[i] = 0;
			up_sys_key_buff[i]  = 0;
		}
		
		// While a wait count is pending, each call uses one count and returns -1 instead of the
		// mask, though the buffers above have already been consumed.
		if( shared_data.sys_key_req_wait > 0 )
		{
			shared_data.sys_key_req_wait --;
			return (-1);
		}

		return work_key1;


	}
	
	////////////////////////////////////////////////////////
	public void sys_key_ctrl_end() {
		for( int i = 0 ; i < 2 ; i ++ ) {
			// Must run after sys_key_ctrl in the same frame; it clears the press-and-release keys
			// that the frame has already seen once.
			sys_on_key_buff[i] &= ~end_off_key;
		}
	}

	////////////////////////////////////////////////////////
	public void sys_key_work_init() {
		touch_ctrl_init();

		sys_on_key_buff[0]   = 0;
		// Off buffers start at -1 so every key begins released.
		sys_off_key_buff[0]  = -1;
		sys_on_key_buff[1]   = 0;
		sys_off_key_buff[1]  = -1;
		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		up_sys_key_buff[0]   = 0;
		up_sys_key_buff[1]   = 0;
		sys_key_buff_idx     = 0;

		for( int i = 0 ; i < KEY_ALL_WORK_IDX ; i ++ ) {
			// Only columns 0-7 are cleared here; the clip shift and request columns keep their old
			// values until the next request.
			for( int ii = 0 ; ii < 8 ; ii ++ ) {
				sys_button_key[i,ii] = -1;
			}
			
			sys_key_ana[i,0] = 0;
			sys_key_ana[i,1] = 0;

			for( int ii = 0 ; ii < 3 ; ii ++ ) {
				for( int iii = 0 ; iii < 2 ; iii ++ ) {
					sys_button_set_move[i, ii, iii] = -1;
				}
			}
			
			sys_key_proc[i]      = 0;
			sys_key_draw_proc[i] = 0;
			sys_button_set_idx[i] = -1;
			sys_button_key[i,KEY_DIR_SC_UP] = -1;
		}

		// Clears the pending request number and tag before any area is registered.
		sys_key_req_num_tag(-1, 0);
		
		check_dim_key_init();
		check_dim_key_csr_init();
	}
	
	////////////////////////////////////////////////////////
	public void sys_key_init(int sx, int sy) {
		
		dim_key_work_init();
		icade_init();
		touch_ctrl_init();
		
		// Passing -1 keeps the previous SysScreenSizeX and SysScreenSizeY.
		if( sx != -1 )
		{
			SysScreenSizeX = sx;
			SysScreenSizeY = sy;
		}
		
		// Runs touch_ctrl_init again through sys_key_work_init, after the size is stored.
		sys_key_work_init();
		drag_area_init();
		
		sys_key_spd_x = sys_key_spd_y = 0;
		
		sys_katamuki_init(11, 9 );
	}
	
	////////////////////////////////////////////////////////
	public void sys_key_all_draw_proc() {
		int i;
		
		for( i = 0 ; i < KEY_ALL_WORK_IDX ; i ++ ) {
			switch( sys_key_draw_proc[i] )
			{
				case 0:	break;
				case 1:	break;
				case 2:	break;
			}
		}
	}
	
	////////////////////////////////////////////////////////
	public void sys_key_req(int key_dir, int x,int y, int szx, int szy, int draw_prog, int proc_prog){
		int hosei = 0;

		// Small areas are widened to USER_KEY_BUTTON_MAX and re-centred: if that were 80, a width
		// of 60 gives hosei 10, x moves left by 10 and the width becomes 80. A size of -1 (a
		// release) is left alone.
		if(  gameLibWork.sys_key_req_hosei_flg != 0  ) {
			int w = USER_KEY_BUTTON_MAX;
			if(  szx > 0 && szx < w  ) {
				hosei = ( w - szx ) / 2;
				x -= hosei;
				szx = w;
			}
			if(  szy > 0 && szy < w  ) {
				hosei = ( w - szy ) / 2;
				y -= hosei;
				szy = w;
			}
		}
		
		sys_key_req_sub(key_dir,x,y,szx,szy,0,0,draw_prog,proc_prog);
	}
	

	////////////////////////////////////////////////////////
	public void sys_key_reqS(int key_dir, int x,int y, int szx, int szy, int draw_prog, int proc_prog){
		// Takes half-scale values; x 10, y 20, size 30 × 40 become 20, 40, 60 × 80.
		sys_key_req(key_dir,x*2,y*2,szx*2,szy*2,draw_prog,proc_prog);
	}

	////////////////////////////////////////////////////////
	public void sys_key_req_ana(int key_dir, int x,int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog) {
		sys_key_req_sub(key_dir,x,y,szx,szy,ana_x,ana_y,draw_prog,proc_prog);
	}
	

	
	////////////////////////////////////////////////////////
	public void sys_key_req_sub(int key_dir, int x,int y, int szx, int szy, int ana_x, int ana_y, int draw_prog, int proc_prog) {
		int a;
		int b;
		int start;
		int end;
		
		int x_work = x;
		int y_work = y;
		int szx_work = szx;
		int szy_work = szy;
		int ana_x_w = ana_x;
		int ana_y_w = ana_y;

		// A negative key_dir applies to every index from 0 to KEY_DIR_MAX - 1. -1 and -5 fall
		// through and store the given values in each of them (usually -1 for a release); -5 also
		// skips the key-buffer update.
		if( key_dir < 0 ) {
			start = 0;
			end = KEY_DIR_MAX;
			switch( key_dir )
			{
				case ( -1 * 5 ):	break;
					
				case ( -1 * 1 ):	break;
					
				// -2 only marks every index; a later -3 call releases the marked ones.
				case ( -1 * 2 ):	for( ; start < end ; start ++ ) {
										sys_req_release_req[start] = 1;
									}
					return;
					
				case ( -1 * 3 ):	for( ; start < end ; start ++ ) {
										if( sys_req_release_req[start] != 0 )
										{
											// Goes through sys_key_req with a non-negative key_dir
											// and all -1, which counts as a release: no hosei and
											// no draw offset.
											sys_key_req(start,-1,-1,-1,-1,0,0);
											sys_req_release_req[start] = 0;
										}
									}
					return;
			}
		}
		else
		{
			// The draw offset moves only a real area; a request of four -1 values is a release.
			if( x != -1 || y != -1 || szx != -1 || szy != -1 ) {
				x += (int)draw_ofx;
				y += (int)draw_ofy;
			}
			x_work = x;
			y_work = y;
		
			start = key_dir;
			end = key_dir + 1;
			
		}
		
		int x_move_w = 0;
		int y_move_w = 0;

		for( ; start < end ; x_move_w = y_move_w = 0, x = x_work, y = y_work,
										szx = szx_work, szy = szy_work,
										ana_x = ana_x_w, ana_y = ana_y_w,
										start ++ ) {
			// Any pending -2 mark on this index is cancelled, because the index is being set again
			// now.
			sys_req_release_req[start] = 0;
			a = 0;
			
			// Remembers that the index had no area before, so its touch anchor is reset below.
			if((int)sys_button_key[start,0] == -1)
			{
				a = 1;
			}
			
			if ( x != -1 || y != -1 || szx != -1 || szy != -1 ) {
				// Clips an area that starts left of the visible edge. With screen_ofx 88 and x
				// -100, the width shrinks by 12, x becomes -88 and column 8 keeps the shift as
				// +12.
				if( x < -screen_ofx )
				{
					szx = szx + x - -screen_ofx;
					x_move_w = x - -screen_ofx;
					x = -screen_ofx;
				}
				if( y < -screen_ofy )
				{
					szy = szy + y - -screen_ofy;
					y_move_w = y - -screen_ofy;
					y = -screen_ofy;
				}
			}
			else {
				// Releasing an analog pad clears its gauge values and its touch anchor.
				if( start >= KEY_DIR_ANA_ALL && start <= KEY_DIR_ANA_ALL4 ) {
					b = start - KEY_DIR_ANA_ALL;
					
					gameWork.analog_gage_x              = 0;
					shared_data.analog_gage_y           = 0;
					shared_data.analog_gage_x_w[b]      = 0;
					shared_data.analog_gage_y_w[b]      = 0;
					
					sys_button_set_move[start, 2, 0]    = -1;
					sys_button_set_move[start, 2, 1]    = -1;
					
					
				} else if (start == KEY_DIR_MOVE) {//アナログ移動

					shared_data.analog_key_dir_flg      = 0;
					shared_data.analog_key_dir_flg_old  = 0;
					shared_data.analog_key_dir_idx_old  = 0;
					
				}
				// A release normally marks the key released in both buffers and clears its held
				// bit, so it is not reported as held after its area is gone.
				if( key_dir != -1 * 5 )
				{
					sys_off_key_buff[0] |= key_idx_flg_tbl[start];
					sys_off_key_buff[1] |= key_idx_flg_tbl[start];
					sys_on_key_buff[0]  &= ~key_idx_flg_tbl[start];
					sys_on_key_buff[1]  &= ~key_idx_flg_tbl[start];
				}
			}

			// Columns 4-7 keep the clipped area a second time.
			sys_button_key[start,4]    = x;
			sys_button_key[start,5]    = y;
			sys_button_key[start,6]    = szx;
			sys_button_key[start,7]    = szy;
			sys_button_key[start,8]    = -x_move_w;
			sys_button_key[start,9]    = -y_move_w;

			
			sys_button_key[start,0]    = x;
			sys_button_key[start,1]    = y;
			sys_key_ana[start,0]      = ana_x;
			sys_key_ana[start,1]      = ana_y;
			sys_button_key[start,2]    = szx;
			sys_button_key[start,3]    = szy;

			if( a != 0 ) {
				sys_button_set_idx[start] = -1;
			}

			sys_key_proc      [start] = proc_prog;
			sys_key_draw_proc [start] = draw_prog;
			// Keeps the key_dir as requested, which is negative for bulk requests.
			sys_button_key[start,11]   = key_dir;
			sys_button_key[start,KEY_DIR_SC_UP] = sys_key_req_num;
			sys_button_key[start,KEY_DIR_SC_DN] = sys_key_req_tag;
			sys_button_key[start,14]   = 2;
		}
		
		// Runs after the number and tag have been stored on every index of this request.
		sys_key_req_num_tag(-1,0);
	}
	
	////////////////////////////////////////////////////////
	public void sys_key_req_init() {
		
		touch_ctrl_init();
		
		for( int i = 0 ; i < KEY_ALL_WORK_IDX ; i ++ ) {
			// Each registered key gets its handler run once with the off state before the buffers
			// are cleared, so handlers can undo what they did on press.
			if(sys_button_key[i,0] != -1){
				switch( sys_key_proc[i] ) {
					case 0: break;
					case 1: key_on_proc_menu(   i,  	SYS_KEY_BUTTON_OFF ); break;
					case 2: key_on_proc(		i,  	SYS_KEY_BUTTON_OFF ); break;
					case 3: key_on_proc_ana(	i,  	SYS_KEY_BUTTON_OFF ); break;
				}
			}
		}

		sys_on_key_buff[0]   = 0;
		sys_off_key_buff[0]  = -1;
		sys_on_key_buff[1]   = 0;
		sys_off_key_buff[1]  = -1;
		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		up_sys_key_buff[0]   = 0;
		up_sys_key_buff[1]   = 0;
		
		shared_data.sys_key_req_wait = 0;
	}
	
	////////////////////////////////////////////////////////
	public void sys_key_release(int key_dir) {
		int idx = key_dir;
		// Indices outside 0 to KEY_ALL_WORK_IDX - 1 are ignored.
		if(idx >= 0 && idx < KEY_ALL_WORK_IDX) {
			for( int i = 0 ; i < 8 ; i ++ ) {
				// Clears the area and its copy but not the key buffers, so a bit already held
				// stays set until sys_key_ctrl or a release through sys_key_req removes it.
				sys_button_key[idx,i] = -1;
			}

			for( int ii = 0 ; ii < 3 ; ii ++ ) {
				for( int iii = 0 ; iii < 2 ; iii ++ ) {
					sys_button_set_move[idx, ii, iii] = -1;
				}
			}
			
			sys_key_proc[idx] = 0;
		}
	}
	
	////////////////////////////////////////////////////////
	public void sys_key_button_on(int x,int y, int mode) { // タッチ処理[touchbegan]
		int z;
		int x_pos;
		int y_pos;
		int idx = touch_posi_idx_chk(x, y, mode);
		if(idx== -1) return;
		
		// While sys_key_ctrl is still using up a wait count, new touches are ignored.
		if( shared_data.sys_key_req_wait != 0 )
		{
			return;
		}

		x_pos = x;
		y_pos = y;

		if( idx != -1 ) {
			// A non-zero mode is a real press: the start point is recorded, and the loop below
			// acts on the first key hit and stops.
			if( mode != 0 ) {
				sys_buton_old_posi[idx,0] = x_pos;
				sys_buton_old_posi[idx,1] = y_pos;
				sys_buton_old_posi[idx,2] = -1;
				
				// A touch caps the external-controller counter at 2.
				if( icade_btn_on_cnt > 2 ) {
					icade_btn_on_cnt = 2;
				}
			}
			

			for(z=0; z <KEY_ALL_WORK_IDX ;z++ ) {
				// The same inclusive hit test as touch_posi_key_chk, run over every index in
				// order.
				if(sys_button_key[z, 0] != -1 && sys_button_key[z, 0] <= x_pos && x_pos <= sys_button_key[z, 0] +  sys_button_key[z, 2] && sys_button_key[z, 1] <= y_pos && y_pos <= sys_button_key[z, 1] +  sys_button_key[z, 3]) {
					
					if( mode != 0 ) {
						sys_buton_old_posi[idx,2] = z;
						sys_button_set_move[z, 0, 0] = x;
						sys_button_set_move[z, 0, 1] = y;
						sys_button_set_move[z, 1, 0] = -1;
						sys_button_set_move[z, 1, 1] = -1;
						
						
						// The anchor is set only when the key was not yet pressed, so it keeps the
						// first touch point while the key stays pressed.
						if( sys_button_set_idx[z] == -1 ) {
							sys_button_set_move[z, 2, 0] = x;
							sys_button_set_move[z, 2, 1] = y;
						}
						
						
						switch( sys_key_proc[z] ) {
							case 0: break;
							case 1: key_on_proc_menu(	z,  	SYS_KEY_BUTTON_ON  ); break;
							case 2: key_on_proc(		z,  	SYS_KEY_BUTTON_ON  ); break;
							case 3: key_on_proc_ana(	z,  	SYS_KEY_BUTTON_ON  ); break;
						}
						
						
						// Clears the key's released bit in both buffers and sets the held bit only
						// in the current one, so sys_key_ctrl reports it held from its next call.
						sys_off_key_buff[(int)sys_key_buff_idx]             &= ~key_idx_flg_tbl[z];
						sys_off_key_buff[(int)(sys_key_buff_idx + 1) &   1] &= ~key_idx_flg_tbl[z];
						sys_on_key_buff[(int)sys_key_buff_idx]              |= key_idx_flg_tbl[z];
						
						// The bit of the key this touch group last pressed, kept per group so the
						// two groups do not overwrite each other.
						last_sys_key_buff[idx]                             = key_idx_flg_tbl[z];
						
						sys_button_set_idx[z] = SYS_KEY_BUTTON_ON;
						
						
						break;
					}
					else {
						// With mode 0 nothing is pressed; the bit of every key containing the
						// point is added to in_key_work, with no early stop.
						in_key_work |= key_idx_flg_tbl[z];
					}
				}
			}
		}
	}
	
}
