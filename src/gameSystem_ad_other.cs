/*
 * Builds and sends analytics events through Binding; each event is chosen by an index from 0 to 99
 * into analytics_send_str. Item counts are summed per send index by analytics_item_req and sent as
 * one batch by analytics_item_send, which then resets the buffer. Option changes work in two
 * calls: sys_save values are saved by analytics_option_change_chk_start, and
 * analytics_option_change_chk_exec compares them later. Nothing leaves the game unless
 * sys_save[KEY_DIR_SHARP] is nonzero. The item and option tables hold only their -1 terminator, so
 * those paths find no rows.
 */
using UnityEngine;

public partial class gameSystem {
	// 解析に送るアイテム数 (送るまで貯める、100 種まで)
	int[] analytics_item_req_idx = new int[100];
	int[] analytics_item_req_val = new int[100];
	int analytics_item_cnt;
	// kakin_item_para の行ごとの {送信番号, 1 : 送る}、-1 で終わり (送るアイテムなし)
	static int[][] analytics_item_send_idx_tbl = { new int[] { -1, 0 } };
	// 変化を見るオプション {sys_save 番号, 2 つめ (-1 : なし), 種類, 送信番号}、-1 で終わり (なし)
	static int[][] opt_chg_chk_tbl = { new int[] { -1, -1, 0, -1 } };
	/// <summary>
	/// One two-entry snapshot per option row, allocated by analytics_option_change_chk_init; that
	/// must run before the start and exec checks index it.
	/// </summary>
	sbyte[][] analytics_option_mem = new sbyte[opt_chg_chk_tbl.Length][];
	// 送信番号ごとの {カテゴリ, アクション, ラベル}: 名前は失われた、番号で区別する
	static string[][] analytics_send_str = analytics_send_str_make();

	/// <summary>
	/// Each of the 100 rows gets category "game", an action numbered with two digits (index 7 gives
	/// "event07") and an empty label.
	/// </summary>
	static string[][] analytics_send_str_make() {
		string[][] tbl = new string[100][];
		for (int i = 0; i < 100; i++) {
			tbl[i] = new string[] { "game", string.Format("event{0:D2}", i), "" };
		}
		tbl[66][2] = "{0}";		// analytics_send_idx_label_num が数 (scr_hensu[317]) を入れる書式
		return tbl;
	}

	void analytics_item_init(){
		for(int i = 0; i < 100; i++){
			analytics_item_req_idx[i] = -1;
			analytics_item_req_val[i] = 0;
		}
		analytics_item_cnt = 0;
	}
	/// <summary>
	/// The loop stops at the -1 terminator or at the end of kakin_item_para. A row matches when its
	/// column 2 equals num, its column 3 equals base_cnt and its send flag is 1.
	/// </summary>
	int analytics_item_send_idx_tbl_idx_get(int num, int base_cnt){
		int i;
		int ret = -1;
		for(i = 0; analytics_item_send_idx_tbl[i][0] != -1 && i < kakin_item_para.GetLength(0); i++){
			if(kakin_item_para[i, 2] == num && kakin_item_para[i, 3] == base_cnt && analytics_item_send_idx_tbl[i][1] == 1){
				ret = i;
				break;
			}
		}
		return ret;
	}
	/// <summary>
	/// Counts with the same send index are merged into one slot, for up to 100 distinct indexes;
	/// once all slots are full, counts for new indexes are dropped.
	/// </summary>
	void analytics_item_req(int num, int cnt, int base_cnt){
		int i;
		int idx = analytics_item_send_idx_tbl_idx_get(num, base_cnt);
		if(idx != -1){
			int send_idx = analytics_item_send_idx_tbl[idx][0];
			int unit = kakin_item_para[idx, 3];
			if(send_idx != -1){
				idx = -1;
				for(i = 0; i < analytics_item_cnt; i++){
					if(analytics_item_req_idx[i] == send_idx){
						idx = i;
						break;
					}
				}
				if(idx == -1){
					idx = analytics_item_cnt;
					if(idx < 100){
						analytics_item_req_idx[idx] = send_idx;
						analytics_item_req_val[idx] = 0;
						analytics_item_cnt++;
					}
				}
				if(idx < 100){
					// Counts are converted to units with integer division, so cnt 250 with unit
					// 100 adds 2 and the remainder is lost.
					if(unit > 1){
						cnt /= unit;
					}
					analytics_item_req_val[idx] += cnt;
				}
			}
		}
	}
	/// <summary>
	/// Sends every buffered total, then resets the buffer so the same totals are not sent twice.
	/// </summary>
	void analytics_item_send(GameLib app){
		for(int i = 0; i < analytics_item_cnt; i++){
			int idx = analytics_item_req_idx[i];
			int val = analytics_item_req_val[i];
			analytics_send_idx(app, idx, (long)val);
		}
		analytics_item_init();
	}
	void analytics_check_point(GameLib app, int idx){
		// Only checkpoint 0 sends anything: one of events 83 to 86 from sys_save[KEY_DIR_14], then
		// 87 or 88, and then 89 or 90.
		if(idx == 0){
			if(app.sys_save[KEY_DIR_14] == 2){
				analytics_send_idx(app, 83, 1L);
			}else if(app.sys_save[KEY_DIR_14] == 3){
				analytics_send_idx(app, 84, 1L);
			}else if(app.sys_save[KEY_DIR_14] == 0){
				analytics_send_idx(app, 85, 1L);
			}else{
				analytics_send_idx(app, 86, 1L);
			}
			if(app.sys_save[KEY_DIR_8] == 0){
				analytics_send_idx(app, 88, 1L);
			}else{
				analytics_send_idx(app, 87, 1L);
			}
			if(app.sys_save[88] == 0){
				analytics_send_idx(app, 89, 1L);
			}else{
				analytics_send_idx(app, 90, 1L);
			}
		}
	}
	/// <summary>
	/// Returns the 1-based position of the top quest in quest_narabi_tbl; it returns 0 when there
	/// is no top quest or the quest is not in the table.
	/// </summary>
	int get_story_quest_num(GameLib app){
		int i, top, quest;
		int ret = 0;
		set_quest_list(app, 0);
		top = get_top_quest_no(app);
		if(top >= 0){
			quest = app.have_item_list[top];
			ret = 0;
			for(i = 0; i < quest_narabi_tbl.Length; i++){
				if(quest_narabi_tbl[i] == quest){
					ret = i + 1;
					break;
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// The mode picks the row and lv picks the column; for example, mode 1 and lv 2 send event 97,
	/// and out-of-range values send nothing.
	/// </summary>
	void analytics_gameLV_change(GameLib app, int lv, int num, int mode){
		int idx;
		int[][] lv_tbl = new int[][]{
			new int[]{91, 92, 93, 94},
			new int[]{95, 96, 97, 98}
		};
		idx = -1;
		if(mode >= 0 && mode < lv_tbl.Length && lv >= 0 && lv < lv_tbl[mode].Length){
			idx = lv_tbl[mode][lv];
		}
		if(idx >= 0 && idx < 100){
			analytics_send_idx(app, idx, 1L);
		}
	}
	void analytics_option_change_chk_init(){
		for(int i = 0; i < opt_chg_chk_tbl.Length; i++){
			analytics_option_mem[i] = new sbyte[2];
		}
	}
	void analytics_option_change_chk_start(GameLib app){
		for(int i = 0; opt_chg_chk_tbl[i][0] != -1; i++){
			for(int j = 0; j < 2; j++){
				int opt = opt_chg_chk_tbl[i][j];
				if(opt != -1){
					analytics_option_mem[i][j] = app.sys_save[opt];
				}
			}
		}
	}
	/// <summary>
	/// Kind 1 reports only a change to nonzero, kind 2 only a change to zero, and any other kind
	/// reports every change. A row sends at most one event, even when both of its options changed.
	/// </summary>
	void analytics_option_change_chk_exec(GameLib app){
		for(int i = 0; opt_chg_chk_tbl[i][0] != -1; i++){
			int j, kind, opt;
			bool chg = false;
			kind = opt_chg_chk_tbl[i][2];
			for(j = 0; j < 2; j++){
				opt = opt_chg_chk_tbl[i][j];
				if(opt != -1 && analytics_option_mem[i][j] != app.sys_save[opt]){
					switch(kind){
					case 1:
						if(app.sys_save[opt] != 0) chg = true;
						break;
					case 2:
						if(app.sys_save[opt] == 0) chg = true;
						break;
					default:
						chg = true;
						break;
					}
				}
			}
			if(chg){
				opt = opt_chg_chk_tbl[i][3];
				analytics_send_idx(app, opt, 1L);
			}
		}
	}
	/// <summary>
	/// Getting item 98 sends event 70, and item 99 sends event 71; other items send nothing.
	/// </summary>
	void checkAnalyticsItemGet(GameLib app, int item){
		int[][] item_tbl = new int[][]{
			new int[]{98, 70},
			new int[]{99, 71}
		};
		for(int i = 0; i < item_tbl.Length; i++){
			if(item_tbl[i][0] == item){
				analytics_send_idx(app, item_tbl[i][1], 1L);
				break;
			}
		}
	}

	void analytics_init(){
		analytics_option_change_chk_init();
	}

	void analytics_on(){
		Binding.analytics_create ();
	}
	void analytics_off(){
		Binding.analytics_destroy ();
	}
	void analytics_setting (GameLib app){
		if (app.sys_save [KEY_DIR_SHARP] != 0) {
			analytics_on ();
		} else {
			analytics_off ();
		}
	}
	/// <summary>
	/// An index outside 0..99 is ignored without sending.
	/// </summary>
	void analytics_send_idx(GameLib app,int idx,long value){
		if (idx >= 0 && idx < 100) {
			analytics_send (app, analytics_send_str [idx][0], analytics_send_str [idx][1], analytics_send_str [idx][2], value);
		}
	}
	
	void analytics_send_idx(GameLib app,int idx,string label,long value){
		if (idx >= 0 && idx < 100) {
			analytics_send (app, analytics_send_str [idx][0], analytics_send_str [idx][1], label, value);
		}
	}
	/// <summary>
	/// The row's label is used as a format string: row 66 with num 5 gives label "5", while other
	/// rows have an empty label.
	/// </summary>
	void analytics_send_idx_label_num(GameLib app,int idx,long value,int num){
		if (idx >= 0 && idx < 100) {
			string labelstr = string.Format(analytics_send_str [idx][2],num);
			analytics_send (app, analytics_send_str [idx][0], analytics_send_str [idx][1], labelstr, value);
		}
	}
	
	void analytics_send(GameLib app,string category,string action,string label,long value){
		if (app.sys_save[KEY_DIR_SHARP] != 0) {
			Binding.analytics_send (category,action,label,value);
		}
	}
}
