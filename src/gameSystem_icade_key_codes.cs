/*
 * Turns keyboard, analog-stick and gamepad input into presses and releases of numbered buttons,
 * and handles button remapping and cursor movement in the system menu. On each call,
 * icade_key_event_chk finds the first row of icade_key_code_tbl whose press or release event
 * fired. It resolves that row's button number, either directly or through gameLibWork.sys_save,
 * and passes a one-bit mask to icade_setState. icade_setState keeps a pressed flag and a mask of
 * holding input sources for each button, and sets the system key flags and menu cursor step. When
 * no event fires, icade_key_err_release_chk releases buttons whose holding keys are no longer
 * down.
 */
using UnityEngine;


public partial class gameSystem {
	/// <summary>
	/// Analog direction bits held now; codes 24, 25, 26 and 27 test bits 1, 64, 8 and 128.
	/// </summary>
	long chk_real_ana_key;
	/// <summary>
	/// Previous sample of chk_real_ana_key; an analog release is a bit set here and clear in
	/// chk_real_ana_key.
	/// </summary>
	long chk_real_ana_key_old;
	/// <summary>
	/// Newly pressed analog bits, tested by key_code_event_down_chk for the press events of codes
	/// 24 to 27.
	/// </summary>
	long chk_real_ana_key_trg;
	/// <summary>
	/// Menu select state: set to 1 when the button stored in sys_save[102] is pressed; on a release
	/// of a button 4 or above it goes from 2 to -1, otherwise to 0.
	/// </summary>
	int sys_menu_csr_select;
	/// <summary>
	/// Pending cursor move for icade_opt_chk, -1 when none: 0 and 2 reload the column from saved
	/// data, 1 and 3 wrap or step the column.
	/// </summary>
	int icade_btn_num_trg = -1;
	/// <summary>
	/// Button number to register in the option menu, -1 when no registration is pending.
	/// </summary>
	int icade_opt_chg_btn = -1;
	/// <summary>
	/// Flat item index across all rows of the option menu; icade_opt_chk maps it to a row through
	/// idx_cnt_tbl.
	/// </summary>
	int icade_opt_chg_num;
	/// <summary>
	/// Source type (column 4 of icade_key_code_tbl) of the event being dispatched; while not -1,
	/// icade_setState records it in icade_button_type.
	/// </summary>
	int icade_button_type_now = -1;



	/*---------------------------------------------------
	 * iCade
	 */
	//キーのオプション
	private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
	{
		//移動（一般ボタン）
		if(icade_btn_num_trg != -1){
			// Button 1 at the first column wraps to the last column of the row; elsewhere the
			// current position is handed to icade_csr_move_num_set.
			if(icade_btn_num_trg == 1){
				if(check_dim_key_csr_x == 0){
					check_dim_key_csr_x = idx_cnt_tbl[check_dim_key_csr_y]-1;
				} else {
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			} else if(icade_btn_num_trg == 3){
				// Button 3 mirrors this: at the last column it wraps to column 0.
				if(check_dim_key_csr_x == idx_cnt_tbl[check_dim_key_csr_y]-1){
					check_dim_key_csr_x = 0;
				} else {
					icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
				}
			}
			// Buttons 0 and 2 change row, so the column is reloaded: type-1 rows start at 0, other
			// rows, and all rows when typ_tbl is null, start at the saved value.
			if(icade_btn_num_trg == 0 || icade_btn_num_trg == 2){
				int idx = syssave_idx_tbl[check_dim_key_csr_y], sysidx = ((typ_tbl==null) ? 0 : typ_tbl[check_dim_key_csr_y]);
				check_dim_key_csr_x = (sysidx==1) ? 0 : gameLibWork.sys_save[idx];
				icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
			}

			// Consume the trigger so the move runs once per press.
			icade_btn_num_trg = -1;
		}

		//ボタン登録（システムメニュー内）
		if(icade_opt_chg_btn != -1 && typ_tbl != null){
			var cnt = 0;
			int idx_idx=0, idx_cnt=0;
			int syssave_idx = 0, wk = 0;
			
			// Find the row holding icade_opt_chg_num by subtracting row sizes. Example: sizes {3,
			// 4, ...} and index 5; row 0 passes since 5-3 is 2, cnt becomes 3, and row 1 stops
			// since 5-7 is -2, so the item is in row 1. idx_idx has no bound, so the index must
			// lie inside the table.
			while(true) {
				idx_cnt = idx_cnt_tbl[idx_idx];
				if(icade_opt_chg_num - (idx_cnt + cnt) < 0) {	break; }
				cnt += idx_cnt; idx_idx++;
			}
			
			syssave_idx = syssave_idx_tbl[idx_idx];
			wk = gameLibWork.sys_save[syssave_idx];
			
			// Nothing changes when the row already holds the chosen button.
			if(wk != icade_opt_chg_btn){
				// syssave_idx_tbl ends at its first 0 entry. The new button is written only by
				// swapping with another type-1 row that already holds it; that row gets this row's
				// old value, then the sound, save and joystick refresh run.
				for(int i=0;syssave_idx_tbl[i]!=0;i++){
					//入れ替えの場合、入れ替え先にボタン変更したボタンが登録されているか
					if(idx_idx != i && typ_tbl[i]==1){
						int idx = syssave_idx_tbl[i];
						int sys = gameLibWork.sys_save[idx];
						if(sys == icade_opt_chg_btn){
							gameLibWork.sys_save[idx] = (sbyte)wk;
							gameLibWork.sys_save[syssave_idx] = (sbyte)icade_opt_chg_btn;
							snd_req_sub(gameLibWork, KEY_DIR_10, 1);
							data_idx_save(gameLibWork, gameLibWork.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
							icade_joy_data_work_set();
						}
					}
				}
			}
		}
	}

	//iCadeカーソル制御用関数
	private int icade_col_par_get()
	{
		// Blink value that advances every 2 ticks of gameLibWork.sysTim.
		return icade_col_par_get_sub(2, gameLibWork.sysTim);
	}
	private int icade_col_par_get_sub(int wait, int time)
	{
		int	ii;
		
		int[] col_par_tbl   = {
			100,	87,	75,	62,
			KEY_DIR_ANA_ALL,	KEY_DIR_ANA_ALL,	62,	75,
			87,	100, -1,
		};
		
		// Count the entries before the first -1, then pick by time. Each entry lasts wait ticks;
		// with wait 2 and time 7, 7/2 is 3, giving the fourth entry.
		for(ii = 0;(col_par_tbl[ii]!=-1);ii++);
		return col_par_tbl[((time / wait) % ii)];
	}
	private int icade_fnt_col_get()
	{
		int	ii;

		int[] cols = {
			0xffffff, 0xe0e0e0, 0xc0c0c0, 0xa0a0a0, 0x808080, 0x808080, 0xa0a0a0, 0xc0c0c0, 0xe0e0e0, 0xffffff, -1,
		};
		// cols has 10 entries before -1, so the color changes every tick and repeats every 10;
		// sysTim 14 gives index 4, 0x808080.
		for(ii = 0;cols[ii]!=-1;ii++);
		return cols[(gameLibWork.sysTim % ii)];
	}

	/// <summary>
	/// Same as icade_col_par_get but over a longer table, so one fade cycle takes more ticks.
	/// </summary>
	private int b_icade_col_par_get()
	{
		return b_icade_col_par_get_sub(2, gameLibWork.sysTim);
	}

	private int b_icade_col_par_get_sub(int wait, int time)
	{
		int	ii;
		
		int[] col_par_tbl   = {
			100,95, 90, 85, 80, 75, 70, 65, 60, KEY_DIR_ALL, KEY_DIR_ANA_ALL,
			KEY_DIR_ANA_ALL, KEY_DIR_ALL, 60, 65, 70, 75, 80, 85, 90, 95,
			100, -1,
		};
	
		// Same sentinel count and time lookup as icade_col_par_get_sub.
		for(ii = 0;(col_par_tbl[ii]!=-1);ii++);
		return col_par_tbl[((time / wait) % ii)];
	}

	private bool icade_move_key_on()
	{
		bool on_off = false;
		
		// Buttons 0 to 3 are the directions set in icade_setState, so this is true while any
		// direction is held.
		for(int key_idx = 0;(key_idx <= 3);key_idx++)
		{
			if(icade_button_selected[key_idx])
			{
				on_off = true;
				break;
			}
		}
		
		return on_off;
	}

	//iCadeカーソル初期位置
	private void icade_key_csr_init()
	{
		// -1 marks that no cursor is stored, so the next icade_key_csr_get takes the caller's
		// value.
		shared_data._selNum = -1;
	}

	//iCadeで使用するカーソルの取得
	private int icade_key_csr_get(int csr)
	{
		// カーソルの格納場所を確認
		if(shared_data._selNum == -1)
		{// 格納されていない
			// カーソルの登録(呼ばれた側で入れておく)
			icade_key_csr_set(csr);
		}
		// The csr argument only matters on the first call after icade_key_csr_init; later calls
		// return the stored cursor.
		return shared_data._selNum;
	}

	private void icade_key_csr_set(int csr)
	{
		shared_data._selNum = csr;
		check_dem_key_csr_pos_set(csr, -1);
	}

	private void icade_init()
	{
		// Clears the pressed flag and source mask of every button; both arrays are sized
		// KEY_DIR_SC_UP.
		for(int i = 0; i < KEY_DIR_SC_UP; ++i)
		{
			icade_button_selected[i] = false;
			icade_button_type[i] = 0;
		}
		dim_key_reset();
		code_escape_on = code_menu_on = false;
		// With this back at -1, icade_setState leaves source masks alone until an event sets it
		// again.
		icade_button_type_now = -1;
		icade_btn_on_cnt = 0;	//ボタン押下時間クリア
		icade_joy_mem = 0L;		//ジョイスティック＋Dimキー押下クリア
	}

	// ボタン押下フラグ
	private void icade_setState(bool state, int button)
	{
		// Only single-bit masks 1 to 2048 map to buttons 0 to 11; any other value, such as 0 or 3,
		// leaves -1 and the call does nothing.
		int buttonCode = -1;

		// 指定されたボタンコードから、0開始のみでユニークなコードを取得する
		switch(button)
		{
		case 1:
			buttonCode = 0;
			break;
		case 2:
			buttonCode = 1;
			break;
		case 4:
			buttonCode = 2;
			break;
		case 8:
			buttonCode = 3;
			break;
		case 16:
			buttonCode = 4;
			break;
		case 32:
			buttonCode = 5;
			break;
		case 64:
			buttonCode = 6;
			break;
		case 128:
			buttonCode = 7;
			break;
		case 256:
			buttonCode = 8;
			break;
		case 512:
			buttonCode = 9;
			break;
		case 1024:
			buttonCode = 10;
			break;
		case 2048:
			buttonCode = 11;
			break;
		}

		// Input is dropped while icade_active is false; icade_key_event_chk sets the flag only
		// after dispatching, so the event that activates it is itself ignored.
		if(buttonCode < 0 || !icade_active)
		{
			return;
		}

		if(icade_button_type_now != -1)
		{
			if(state)
			{
				// A press adds this event's source bit and a release clears all bits, whatever
				// source released it. Example: source 2 pressing button 5 ORs 4 into
				// icade_button_type[5].
				icade_button_type[buttonCode] |= (short)(1 << icade_button_type_now);
			}
			else
			{
				icade_button_type[buttonCode] = 0;
			}
		}

		// An event that repeats the current state is ignored.
		if(icade_button_selected[buttonCode] != state)
		{
			icade_button_selected[buttonCode] = state;

			// キーが押された
			if(state && 0 == sys_key_flg)
			{
				// sys_key_flg 0 means idle; the first press while idle sets it to 1 with a wait of
				// 8.
				sys_key_flg = 1;
				sys_key_wait = 8;

				icade_btn_num = buttonCode;

				// ジョイスティック認識以外
				if(buttonCode >= 4)
				{
					if(buttonCode == gameLibWork.sys_save[102])
					{
						sys_menu_csr_select = 1;
					}
				}
				else
				{
					// 一般ボタン認識
					switch(buttonCode)
					{
					// Buttons 0 to 3 set the cursor step: 0 up, 1 right, 2 down, 3 left.
					case 0:
						sys_menu_csr_add_x = 0;
						sys_menu_csr_add_y = -1;
						break;
					case 1:
						sys_menu_csr_add_x = 1;
						sys_menu_csr_add_y = 0;
						break;
					case 2:
						sys_menu_csr_add_x = 0;
						sys_menu_csr_add_y = 1;
						break;
					case 3:
						sys_menu_csr_add_x = -1;
						sys_menu_csr_add_y = 0;
						break;
					}
				}
			}
			// キーが離された
			else
			{
				// This branch also runs for a press while sys_key_flg is already nonzero, not only
				// for releases; any nonzero flag becomes 3.
				if(0 != sys_key_flg)
				{
					sys_key_flg = 3;
				}

				// ジョイスティック認識以外
				if(buttonCode >= 4)
				{
					if(2 == sys_menu_csr_select)
					{
						sys_menu_csr_select = -1;
					}
					else
					{
						sys_menu_csr_select = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Both wrappers take a one-bit button mask, as built by icade_key_event_chk.
	/// </summary>
	void icade_buttonDown(int button)
	{
		icade_setState(true, button);
	}

	void icade_buttonUp(int button)
	{
		icade_setState(false, button);
	}

	//ボタンコード　→　キーボードコードテーブルのindex取得
	private int icade_key_code_tbl_idx_get(int keyCode)
	{
		int idx;
		int gameSys_code = -1;
		
		// Linear search on column 0 returning the first matching row or -1; codes 24 to 40 have
		// their press row before their release row, so the press row is found.
		for(idx = 0;(icade_key_code_tbl[idx][0] != -1);idx++) {
			if(icade_key_code_tbl[idx][0] == keyCode) {
				gameSys_code = idx; break;
			}
		}
		return gameSys_code;
	}

	//各キーが押下されたかチェック
	private bool key_code_event_down_chk(int code)
	{
		bool down_off = false;
		
		switch(code)
		{
		// Codes 4 to 11 and 16 to 23 are keyboard letters, 24 to 27 read the analog trigger bits,
		// 28 to 33 go to Input_GetButtonDown, and 35 to 40 are F1 to F6. Unlisted codes return
		// false.
		case  4: down_off = Input.GetKeyDown(KeyCode.Y); break;
		case  5: down_off = Input.GetKeyDown(KeyCode.H); break;
		
		case  6: down_off = Input.GetKeyDown(KeyCode.U); break;
		case  7: down_off = Input.GetKeyDown(KeyCode.J); break;
		
		case  8: down_off = Input.GetKeyDown(KeyCode.I); break;
		case  9: down_off = Input.GetKeyDown(KeyCode.K); break;
		
		case 10: down_off = Input.GetKeyDown(KeyCode.O); break;
		case 11: down_off = Input.GetKeyDown(KeyCode.L); break;
		
		case 16: down_off = Input.GetKeyDown(KeyCode.T); break;
		case 17: down_off = Input.GetKeyDown(KeyCode.R); break;
		
		case 18: down_off = Input.GetKeyDown(KeyCode.F); break;
		case 19: down_off = Input.GetKeyDown(KeyCode.N); break;
		
		case 20: down_off = Input.GetKeyDown(KeyCode.M); break;
		case 21: down_off = Input.GetKeyDown(KeyCode.P); break;
		
		case 22: down_off = Input.GetKeyDown(KeyCode.G); break;
		case 23: down_off = Input.GetKeyDown(KeyCode.V); break;
		
		case 24: if((chk_real_ana_key_trg & 1L) != 0) { down_off = true; } break;
		case 25: if((chk_real_ana_key_trg & 64L) != 0) { down_off = true; } break;
		case 26: if((chk_real_ana_key_trg & 8L) != 0) { down_off = true; } break;
		case 27: if((chk_real_ana_key_trg & 128L) != 0) { down_off = true; } break;
		
		// The gamepad indices are not in code order: 29 and 30 use 6 and 7, 31 uses 5, and 32 and
		// 33 use 9 and 8.
		case 28: down_off = Input_GetButtonDown(4); break;
		case 31: down_off = Input_GetButtonDown(5); break;
		case 29: down_off = Input_GetButtonDown(6); break;
		case 30: down_off = Input_GetButtonDown(7); break;
		case 32: down_off = Input_GetButtonDown(9); break;
		case 33: down_off = Input_GetButtonDown(8); break;
		case 34: down_off = Input.GetKeyDown((KeyCode)KEY_DIR_SC_DN); break;
		
		case 35: down_off = Input.GetKeyDown(KeyCode.F1); break;
		case 36: down_off = Input.GetKeyDown(KeyCode.F2); break;
		case 37: down_off = Input.GetKeyDown(KeyCode.F3); break;
		case 38: down_off = Input.GetKeyDown(KeyCode.F4); break;
		case 39: down_off = Input.GetKeyDown(KeyCode.F5); break;
		case 40: down_off = Input.GetKeyDown(KeyCode.F6); break;
		}
		return down_off;
	}

	//各キーが離されたかチェック
	private bool key_code_event_up_chk(int code)
	{
		bool up_off = false;
		
		switch(code)
		{
		// Same code mapping as key_code_event_down_chk, using release checks.
		case  4: up_off = Input.GetKeyUp(KeyCode.Y); break;
		case  5: up_off = Input.GetKeyUp(KeyCode.H); break;
		
		case  6: up_off = Input.GetKeyUp(KeyCode.U); break;
		case  7: up_off = Input.GetKeyUp(KeyCode.J); break;
		
		case  8: up_off = Input.GetKeyUp(KeyCode.I); break;
		case  9: up_off = Input.GetKeyUp(KeyCode.K); break;
		
		case 10: up_off = Input.GetKeyUp(KeyCode.O); break;
		case 11: up_off = Input.GetKeyUp(KeyCode.L); break;
		
		case 16: up_off = Input.GetKeyUp(KeyCode.T); break;
		case 17: up_off = Input.GetKeyUp(KeyCode.R); break;
		
		case 18: up_off = Input.GetKeyUp(KeyCode.F); break;
		case 19: up_off = Input.GetKeyUp(KeyCode.N); break;
		
		case 20: up_off = Input.GetKeyUp(KeyCode.M); break;
		case 21: up_off = Input.GetKeyUp(KeyCode.P); break;
		
		case 22: up_off = Input.GetKeyUp(KeyCode.G); break;
		case 23: up_off = Input.GetKeyUp(KeyCode.V); break;
		
		// An analog release is a falling edge: the bit was set in the previous sample and is clear
		// now.
		case 24: if(((chk_real_ana_key_old & 1L) != 0) &&
					 ((chk_real_ana_key & 1L) == 0)) { up_off = true; } break;
		case 25: if(((chk_real_ana_key_old & 64L) != 0) &&
					 ((chk_real_ana_key & 64L) == 0)) { up_off = true; } break;
		case 26: if(((chk_real_ana_key_old & 8L) != 0) &&
					 ((chk_real_ana_key & 8L) == 0)) { up_off = true; } break;
		case 27: if(((chk_real_ana_key_old & 128L) != 0) &&
					 ((chk_real_ana_key & 128L) == 0)) { up_off = true; } break;
		
		case 28: up_off = Input_GetButtonUp(4); break;
		case 31: up_off = Input_GetButtonUp(5); break;
		case 29: up_off = Input_GetButtonUp(6); break;
		case 30: up_off = Input_GetButtonUp(7); break;
		case 32: up_off = Input_GetButtonUp(9); break;
		case 33: up_off = Input_GetButtonUp(8); break;
		case 34: up_off = Input.GetKeyUp((KeyCode)KEY_DIR_SC_DN); break;
		
		case 35: up_off = Input.GetKeyUp(KeyCode.F1); break;
		case 36: up_off = Input.GetKeyUp(KeyCode.F2); break;
		case 37: up_off = Input.GetKeyUp(KeyCode.F3); break;
		case 38: up_off = Input.GetKeyUp(KeyCode.F4); break;
		case 39: up_off = Input.GetKeyUp(KeyCode.F5); break;
		case 40: up_off = Input.GetKeyUp(KeyCode.F6); break;
		}
		return up_off;
	}
	
	//各キーが押されているかチェック
	private bool key_code_event_now_chk(int code)
	{
		bool up_off = false;
		
		switch(code)
		{
		
		// Same code mapping again for the held state, used by icade_key_err_release_chk.
		case  4: up_off = Input.GetKey(KeyCode.Y); break;
		case  5: up_off = Input.GetKey(KeyCode.H); break;
		
		case  6: up_off = Input.GetKey(KeyCode.U); break;
		case  7: up_off = Input.GetKey(KeyCode.J); break;
		
		case  8: up_off = Input.GetKey(KeyCode.I); break;
		case  9: up_off = Input.GetKey(KeyCode.K); break;
		
		case 10: up_off = Input.GetKey(KeyCode.O); break;
		case 11: up_off = Input.GetKey(KeyCode.L); break;
		
		case 16: up_off = Input.GetKey(KeyCode.T); break;
		case 17: up_off = Input.GetKey(KeyCode.R); break;
		
		case 18: up_off = Input.GetKey(KeyCode.F); break;
		case 19: up_off = Input.GetKey(KeyCode.N); break;
		
		case 20: up_off = Input.GetKey(KeyCode.M); break;
		case 21: up_off = Input.GetKey(KeyCode.P); break;
		
		case 22: up_off = Input.GetKey(KeyCode.G); break;
		case 23: up_off = Input.GetKey(KeyCode.V); break;
		
		case 24: if((chk_real_ana_key & 1L) != 0) { up_off = true; } break;
		case 25: if((chk_real_ana_key & 64L) != 0) { up_off = true; } break;
		case 26: if((chk_real_ana_key & 8L) != 0) { up_off = true; } break;
		case 27: if((chk_real_ana_key & 128L) != 0) { up_off = true; } break;
		
		case 28: up_off = Input_GetButton(4); break;
		case 31: up_off = Input_GetButton(5); break;
		case 29: up_off = Input_GetButton(6); break;
		case 30: up_off = Input_GetButton(7); break;
		case 32: up_off = Input_GetButton(9); break;
		case 33: up_off = Input_GetButton(8); break;
		case 34: up_off = Input.GetKey((KeyCode)KEY_DIR_SC_DN); break;
		
		case 35: up_off = Input.GetKey(KeyCode.F1); break;
		case 36: up_off = Input.GetKey(KeyCode.F2); break;
		case 37: up_off = Input.GetKey(KeyCode.F3); break;
		case 38: up_off = Input.GetKey(KeyCode.F4); break;
		case 39: up_off = Input.GetKey(KeyCode.F5); break;
		case 40: up_off = Input.GetKey(KeyCode.F6); break;
		}
		return up_off;
	}

	//イベント取得
	private int icade_key_idx_get()
	{
		int idx;
		int key_idx = -1;
		
		// Rows are scanned in table order and only the first firing row is returned; other events
		// in the same call are not reported.
		for(idx = 0;(icade_key_code_tbl[idx][0] != -1);idx++) {
			if(icade_key_code_tbl[idx][3] == 0) {	//プレス
				if(key_code_event_down_chk(icade_key_code_tbl[idx][0])) {	//プレスか
					key_idx = idx; break;
				}
			} else {								//リリース
				if(key_code_event_up_chk(icade_key_code_tbl[idx][0])) {		//リリースか
					key_idx = idx; break;
				}
			}
		}
		return key_idx;
	}

	//キーコードから常駐ボタンに割り当てるキーのindex取得
	private int icade_key_code_idx_get(int id)
	{
		// Example: 0x1000|102 has bit 0x1000 set, the low 12 bits give 102, and the button is
		// sys_save[102]; a plain value such as 5 is the button itself.
		int key_idx = icade_key_code_tbl[id][2];
		
		if((key_idx & 0x1000) != 0) {	//iCade設定されているならそちらから取得
			key_idx &= ((1 << 12) - 1); key_idx = gameLibWork.sys_save[key_idx];
		}
		return key_idx;
	}

	//キー押下されてる状態のボタン状態チェック
	//イベント時にキーが押下解除されてるのにボタン状態がプレスになっているのが判明
	private void icade_key_err_release_chk()
	{
		int idx;
		int key_idx;
		int wk;
		int tr_cnt = 0;
		int tr_cnt_now = 0;
		
		for(idx = 0;(icade_key_code_tbl[idx][0] != -1);idx++) {
			// Only rows that release on a release event (codes 24 to 40) are checked; letter
			// buttons are released by pressing another key, so they are not covered.
			if((icade_key_code_tbl[idx][1] == 1) &&			//常駐ボタン
				(icade_key_code_tbl[idx][3] == 1)) {		//リリース
				//どのキーが該当か
				key_idx = icade_key_code_idx_get(idx);
				
				// A row counts only if its source bit is in the button's mask, so release rows of
				// sources that never pressed the button are skipped.
				if((icade_button_selected[key_idx]) &&		//状態がボタンONか
					(icade_button_type[key_idx] & (1 << icade_key_code_tbl[idx][4])) != 0) {
					
					// tr_cnt marks buttons some counted key still holds, and tr_cnt_now marks
					// buttons to release. A held key cancels a pending release and blocks later
					// rows from adding it, so a button shared by gamepad and F-key rows is
					// released only when none of its counted keys is held.
					wk = (1 << key_idx);
					if(((tr_cnt & wk) == 0) &&
						(key_code_event_now_chk(icade_key_code_tbl[idx][0]) == false)) {
						// The source is set so icade_setState handles the release; with several
						// buttons it keeps the last one set.
						icade_button_type_now = icade_key_code_tbl[idx][4];
						tr_cnt_now |= wk;
					} else {
						tr_cnt |= wk;
						tr_cnt_now &= ~wk;
					}
				}
			}
		}
		
		if(tr_cnt_now != 0) {
			// Release each marked button through its one-bit mask.
			for(idx = 0;idx < KEY_DIR_SC_UP;idx++) {
				if((tr_cnt_now & (1 << idx)) != 0) {
					icade_buttonUp((1 << idx));
				}
			}
		}
	}

	// iCadeキーイベント取得
	public void icade_key_event_chk()
	{
		// Press and release rows both map to a button, and column 4 becomes the source that
		// icade_setState records.
		int key_idx = icade_key_idx_get();
		int g_idx;
		
		if(key_idx >= 0) {
			g_idx = icade_key_code_idx_get(key_idx);
			icade_button_type_now = icade_key_code_tbl[key_idx][4];
			if(icade_key_code_tbl[key_idx][1] == 0) {	//ボタン押下
				icade_buttonDown((1 << g_idx));
			} else {									//ボタン解除
				icade_buttonUp((1 << g_idx));
			}
		} else {
			//キーが離されたのに押し続けてると判断する場合があるので、エラーチェックをする
			icade_key_err_release_chk();
		}
		if(!icade_active) {
			icade_active = true;
		}
	}

	/*---------------------------------------------------
	 * ボタン状態
	 */
	private bool[] icade_button_selected = new bool[KEY_DIR_SC_UP];	// 一般ボタン、特殊ボタンの押下状態
	/// <summary>
	/// Per-button mask of the source types (column 4 of the table) whose press is holding the
	/// button; cleared on any release.
	/// </summary>
	private short[] icade_button_type = new short[KEY_DIR_SC_UP];

	/*---------------------------------------
	 *  キー管理用テーブル
	 *  0:キーコード(-1で終端)
	 *  1:0=ボタン押下,それ以外=ボタン解除
	 *  2:ボタンindex(0x1000が立っていればsys_saveから取得)
	 *  3:イベント(0:プレス,1:リリース)
	 *  4:押下中の特殊ボタンに指定するbit値
	 */
	static short[][] icade_key_code_tbl = icade_key_code_tbl_make();

	// iCade : 4～11 (Y H U J I K O L) の押下で一般ボタン4～11 ON、16～23 (T R F N M P G V) の押下で OFF
	// 24～27 : アナログ 上右下左 (ボタン0～3)、プレス/リリース
	// 28～33 : ゲームパッド、34 : Enter、35～40 : F1～F6 (sys_save[102]～ に登録したボタン)、プレス/リリース
	static short[][] icade_key_code_tbl_make()
	{
		// 51 rows: 2 for each of the 8 letter codes, 2 for each of the 17 codes 24 to 40, and the
		// -1 terminator.
		short[][] tbl = new short[51][];
		int n = 0;
		// Letter i (4 to 11) presses button i on, and letter i+12 (16 to 23) presses it off; both
		// are press events of source 0.
		for(int i = 4; i <= 11; i++) {
			tbl[n++] = new short[] { (short)i, 0, (short)i, 0, 0 };
			tbl[n++] = new short[] { (short)(i + 12), 1, (short)i, 0, 0 };
		}
		// Codes 24 to 27 map to buttons 0 to 3 as source 1. Codes 28 to 33 read sys_save[102] to
		// [107] as source 2; code 34 reads sys_save[102] and codes 35 to 40 read sys_save[103] to
		// [108] as source 3, because the later ifs override the earlier ones.
		for(int i = 24; i <= 40; i++) {
			short idx = (short)(i - 24);
			short typ = 1;
			if(i >= 28) { idx = (short)(0x1000 | (102 + i - 28)); typ = 2; }
			if(i == 34) { idx = 0x1000 | 102; typ = 3; }
			if(i >= 35) { idx = (short)(0x1000 | (103 + i - 35)); typ = 3; }
			// Each code gets a press row (column 1 is 0, event 0) and a release row (column 1 is
			// 1, event 1).
			tbl[n++] = new short[] { (short)i, 0, idx, 0, typ };
			tbl[n++] = new short[] { (short)i, 1, idx, 1, typ };
		}
		// The -1 row stops every scan of the table.
		tbl[n] = new short[] { -1, 0, 0, 0, 0 };
		return tbl;
	}
}
