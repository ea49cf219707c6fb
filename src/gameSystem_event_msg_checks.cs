/*
 * Checks for and reacts to script messages and event flags for gameSystem: it matches pending
 * script messages to event keys, runs character making once a script value is set, places the
 * character after a warp, sets event flags, picks the text speed, finds free top-message slots and
 * splits message strings around '%' and "T(" markers. Most of this state lives in app's scr_hensu
 * and scr_flg arrays, so these methods talk to each other through fixed indices in them, such as
 * 278 for the matched event key and 230 onward for event flags.
 */
using UnityEngine;
using UnityEngine.UI;


using System.Xml;                                                          //xml
using System.Text;

public partial class gameSystem{
	//----------- 製作 -------------------
	// events never marked (none known)
	private short [] flg_eve_sys_set_cancel_tbl = new short[0];
//--------------------------------------------------------------
//	scriptからのメッセージ：：ゲーム終息
//--------------------------------------------------------------
	private bool eve_msg_go_chk_sub(GameLib app, short ev_num)
	{
		// An ev_num of 9999 means no event, so it skips the lookup and stores 9999 in slot 278.
		if(ev_num != 9999){
			int eve_key = map_eve_msg_key_get(app, ev_num);
			// A result of -1 means no match. On a match the key is kept in slot 278 and the
			// pending messages are cleared.
			int num = chk_scr_msg(app, app.scr_hensu[306], eve_key);
			if(num != -1){
				app.scr_hensu[278]= (short)eve_key;
				scr_msg_clr(app);
				return true;
			}
		}
		app.scr_hensu[278]= 9999;
		return false;
	}
	private int map_eve_msg_key_get(GameLib app, int ev_num)
	{
		// Event keys are offset by 10000, so event 5 gives key 10005.
		int eve_key = 10000 + ev_num;
		return eve_key;
	}
	//--------------------------------------------------------
	//	製作
	//--------------------------------------------------------
	private void mes_chr_make_chk(GameLib app)
	{
		if(app.chrMakChk){
			// The request stays pending while scr_hensu[1] is 0. Once it is set, the request is
			// cleared whether or not the action check passes.
			if(app.scr_hensu[1] != 0){
				if(scr_action_chk(app, app.scr_hensu[1],
				        tbl_make_base[0],tbl_make_makFlg[0]) >= 0){
					char_make_ctrl(app);
				}
				app.chrMakChk = false;
			}
		}
	}
	//--------------------------------------------------------
	//	ワープ直後にキャラワープ（メッセージ返送が一瞬マップ遅い
	//--------------------------------------------------------
	private void mes_worp_chk(GameLib app)
	{
		if(app.mes_worp_flg != 0){
			bool worped = false;
			// The character is warped directly only when the target is map 207 or the current map
			// and flag 1330 is 0. Otherwise it falls through to a full map move using
			// scr_hensu[260].
			if(app.worpMap == 207 || app.worpMap == app.mapNum){
				if(app.scr_flg[1330] == 0){
					chara_worp(app, (short) app.worpPosX, (short) app.worpPosY, app.worpMuki);
					// The value 2 requests an effect once, and the flag is reset right after.
					if(app.scr_flg[KEY_DIR_ANA_ALL4] == 2){
						efe_set(app, 11, 4, 480, 320, 0);
						app.scr_flg[KEY_DIR_ANA_ALL4]=0;
					}
					worped = true;
				}
			}
			if(!worped){
				set_map_pos(app, app.scr_hensu[260]);
				app.scr_hensu[6] = 6;
				if(app.scr_flg[71]==0){
					app.map_name_cancel=1;
				}
				// Setting these to -1 clears the remembered name and bit values.
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
			}
			app.mes_worp_flg =0;
		}
	}
	private bool flg_eve_sys_set_chk(GameLib app, int eve)
	{
		bool ret = true;
		// Only events 0 to 169 are allowed, so the flags written stay in scr_flg[230..399].
		// Because the cancel table is empty, every event in range passes.
		if(eve >= 0 && eve < 170){
			int num = flg_eve_sys_set_cancel_tbl.Length;
			for(int i=0; i<num; ++i){
				if(eve == flg_eve_sys_set_cancel_tbl[i]){
					ret = false;
					break;
				}
			}
		}else{
			ret = false;
		}
		return ret;
	}
	private void flg_eve_sys_set(GameLib app, int eve)
	{
		if(flg_eve_sys_set_chk(app, eve)){
			app.scr_flg[eve + 230] = 1;
		}
	}
	//スピード
	private void txt_spd_chg(GameLib app)
	{
		// Values of sys_save[6] other than 0 or 1 leave the speed unchanged.
		if(app.sys_save[6]==1){
			app.scr_msg_cnt_add = 10;
		}else if(app.sys_save[6]==0){
			app.scr_msg_cnt_add = 5;
		}
	}
	//空いてるトップメッセージ配列番号
	private int get_top_msg_idx(GameLib app)
	{
		int ret = -1;
		for(int i=0; i<KEY_DIR_16; ++i){
			// 9999 marks a free slot. It returns the first free one, or -1 when all KEY_DIR_16
			// slots are used.
			if(app.top_msg_tbl[i][0]==9999){
				ret = i;
				break;
			}
		}
		return ret;
	}
	private int get_top_msg_idx2(GameLib app)
	{
		int ret = -1;
		for(int i=0; i<KEY_DIR_16; ++i){
			if(app.top_msg[i].Length <= 0){
				ret = i;
				break;
			}
		}
		return ret;
	}
	//意思決定メッセージ前のメッセージを消す処理
	private void del_msg_com(GameLib app, string msg)
	{
		int get_i, len, top;
		char c1;
		char [] cmsg = msg.ToCharArray();
		len = msg.Length;
		get_i = 0;
		for(; get_i<len; ++get_i){
			c1 = cmsg[get_i];
			// Finds the first "T(". If there is none, get_i ends at len and nothing is stored.
			if(c1=='T' && get_i+1 < len && cmsg[get_i+1]=='('){
				break;
			}
		}
		top = 0;
		for(; get_i<len; ++get_i){
			c1 = cmsg[get_i];
			// Only the first ')' counts, and top blocks any later ones. For "xT(1)abc", "abc" goes
			// into the first empty top_msg slot.
			if(top==0&&c1==')'){
				if(get_i < len){
					int ii =  get_top_msg_idx2(app);
					if(ii >= 0){
						app.top_msg[ii] = msg.Substring(get_i+1);
					}
				}
				top = 1;
			}
		}
	}
	//%xx%メッセージ除き文字列取得
	private void del_msg_str(GameLib app, StringBuilder ret_msg, string msg)
	{
		int get_i, len;
		char c1;
		char [] cmsg = msg.ToCharArray();
		len = msg.Length;
		get_i = 0;
		for(; get_i<len; ++get_i){
			c1 = cmsg[get_i];
			// Each '%' copies characters through the next ')' inclusive, and all text outside
			// these runs is dropped.
			if(c1=='%'){
				for(; get_i<len; ++get_i){
					c1 = cmsg[get_i];
					ret_msg.Append(msg.Substring(get_i, 1));
					if(c1==')'){
						break;
					}
				}
			}
		}
	}
	//%xx%メッセージ抜き出し文字列取得
	private void del_com_str(GameLib app, StringBuilder ret_msg, StringBuilder ret_msg2, string msg)
	{
		int get_i, len;
		char c1;
		char [] cmsg = msg.ToCharArray();
		len = msg.Length;
		get_i = 0;
		for(; get_i<len; ++get_i){
			c1 = cmsg[get_i];
			// Text outside '%' pairs goes to both builders. ret_msg2 also gets the opening '%' and
			// the inner text but not the closing one, so "a%b%c" gives "ac" and "a%bc".
			if(c1=='%'){
				ret_msg2.Append(msg.Substring(get_i, 1));
				++get_i;
				for(; get_i<len; ++get_i){
					c1 = cmsg[get_i];
					if(c1=='%'){
						break;
					}else{
						ret_msg2.Append(msg.Substring(get_i, 1));
					}
				}
			}else{
				ret_msg.Append(msg.Substring(get_i, 1));
				ret_msg2.Append(msg.Substring(get_i, 1));
			}
		}
	}
}
