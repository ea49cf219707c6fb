/*
 * Manages up to three portrait slots (left, centre, right) and the party-order lists kept in
 * script variables. bup_set looks up a table row for the requested picture, reloads the slot's
 * image only when the picture changes, and places it by the image size; passing 0 clears a slot
 * through bup_clr. bup_init and ctl_img_free reset every slot, and the search helpers scan the
 * live or saved order list for a character.
 */
using UnityEngine;


/***************************/
/* ゲームシステム（共通） */
/***************************/
public partial class gameSystem{
	/* 立ち絵外部DATA */
	private	short[]		bup00_ptn=null;

	private	short[]		bup01_ptn=null;

	private	short[]		bup02_ptn=null;

	private	short[]		bup03_ptn=null;

	private	short[]		bup04_ptn=null;

	private	short[]		bup05_ptn=null;

	private	short[]		bup06_ptn=null;

	private	short[]		bup07_ptn=null;

	private	short[]		bup08_ptn=null;

	private	short[]		bup09_ptn=null;

	private	short[]		bup10_ptn=null;

	private	short[]		bup11_ptn=null;

	/* その他 */
	private int[] 	bup_pos_tbl=new int[] {161,480,800};	//立ち絵会話アイコン座標 LEFT,ｾﾝﾀｰ,RIGHT

	/// <summary>
	/// Row num-1 is used by bup_set: column 0 becomes bupNum, column 2 bupChr, and columns 3 and 4
	/// are X and Y pixel offsets.
	/// </summary>
	private short[][] bup_num_tbl=new short[][]{
		new short[]{11,-1,33,-41,14},		// 立ち絵会話アイコン 0
		new short[]{12,-1,24,1,13},
		new short[]{13,-1,9,14,15},
		new short[]{14,-1,45,-34,16},
		new short[]{15,-1,48,-40,23},
		new short[]{16,-1,21,14,10},
		new short[]{17,-1,39,-35,4},
		new short[]{18,-1,20,-27,5},
		new short[]{19,-1,34,17,15},
		new short[]{-1,18,31,0,10},		// 吹き出しｱｲｺﾝ
		new short[]{-1,19,3,0,8},
		new short[]{-1,20,7,0,2}
	};


	/***************/
	/* 立ち絵関連 */
	/***************/
	/* 解放 */
	private void ctl_img_free(GameLib app)
	{
		// Slot state is reset first, then image slots 4 to 6 (one per portrait position) and slot
		// 3 are released.
		bup_init(app);
		for(int i=0;i<3;i++)
		{
			image_delete(app,4+i);
		}
		image_delete(app,3);
	}
	/* 初期化 */
	private void bup_init(GameLib app){
		for(int i=0;i<3;i++){
			app.bupNum[i]=0;					// 種類
			app.bupOldNum[i]=app.bupImg[i]=0;		// 画像の種類
			app.bupChr[i]=(KEY_DIR_16);		// 直前に表示中のｷｬﾗ
			app.face_type[i]=0;				// 目の形指定
			app.mouth_type[i]=0;				// 口の形指定
			app.tere_type[i]=0;				// 照れ表示
			app.face_sub_type[i]=0;			// 目の位置指定
			app.mouth_sub_type[i]=0;			// 口の位置指定
		}
		// bup_active_pos -1 means no slot is marked as the speaker.
		app.bup_active_num=99;
		app.bup_active_pos=-1;
	}
	/* 表示登録 */
	private void bup_set(GameLib app, int num, int pos)
	{
		int	i;
		int old_num=255;
		int ofx,ofy;

		ofx=ofy=0;
		app.map_rewrite_flg=1;
		// A num of 0 clears rather than draws.
		if(num!=0){
			// num is 1-based, so num 1 reads table row 0.
			old_num=num-1;
			int old_p=app.bupNum[pos];
			if(num<(KEY_DIR_SC_DN)){
				app.bupNum[pos]=bup_num_tbl[old_num][0];
				app.bupChr[pos]=bup_num_tbl[old_num][2];
				ofx=bup_num_tbl[old_num][3];
				ofy=bup_num_tbl[old_num][4];
				app.bup_active_pos=(short)pos;
			}else{
				app.bupNum[pos]=bup_num_tbl[KEY_DIR_SC_UP][0];
				app.bupChr[pos]=bup_num_tbl[KEY_DIR_SC_UP][2];
				ofx=bup_num_tbl[KEY_DIR_SC_UP][3];
				ofy=bup_num_tbl[KEY_DIR_SC_UP][4];
				app.bup_active_pos=(-1);
			}
			if(app.bupImg[pos]!=(sbyte)num){
				if(num<=(KEY_DIR_SC_UP)){
					if(old_p!=app.bupNum[pos]){
						image_delete(app,4+pos);
						// Each num from 1 up picks its own pattern array and number, so num 3
						// loads bup02_ptn into image slot 4+pos.
						if(num<=1){
							image_ptn_set_name_png(app,"set1",4+pos,bup00_ptn,765,0,(KEY_ALL_WORK_IDX));
						}else if(num<=2){
							image_ptn_set_name_png(app,"set1",4+pos,bup01_ptn,818,1,(KEY_ALL_WORK_IDX));
						}else if(num<=3){
							image_ptn_set_name_png(app,"set1",4+pos,bup02_ptn,871,2,(KEY_ALL_WORK_IDX));
						}else if(num<=4){
							image_ptn_set_name_png(app,"set1",4+pos,bup03_ptn,926,3,(KEY_ALL_WORK_IDX));
						}else if(num<=5){
							image_ptn_set_name_png(app,"set1",4+pos,bup04_ptn,979,4,(KEY_ALL_WORK_IDX));
						}else if(num<=6){
							image_ptn_set_name_png(app,"set1",4+pos,bup05_ptn,1032,5,(KEY_ALL_WORK_IDX));
						}else if(num<=7){
							image_ptn_set_name_png(app,"set1",4+pos,bup06_ptn,1085,6,(KEY_ALL_WORK_IDX));
						}else if(num<=8){
							image_ptn_set_name_png(app,"set1",4+pos,bup07_ptn,1138,7,(KEY_ALL_WORK_IDX));
						}else if(num<=9){
							image_ptn_set_name_png(app,"set1",4+pos,bup08_ptn,1191,8,(KEY_ALL_WORK_IDX));
						}else if(num<=10){
							image_ptn_set_name_png(app,"set1",4+pos,bup09_ptn,1244,9,(KEY_ALL_WORK_IDX));
						}else if(num<=11){
							image_ptn_set_name_png(app,"set1",4+pos,bup10_ptn,1297,10,(KEY_ALL_WORK_IDX));
						}else if(num<=(KEY_DIR_SC_UP)){
							image_ptn_set_name_png(app,"set1",4+pos,bup11_ptn,1350,11,(KEY_ALL_WORK_IDX));
						}
					}
				}else if(num >= KEY_DIR_SC_DN){
					// This branch always loads into image slot 4, whatever pos is.
					image_ptn_set_name_png(app,"set1",4,null,-1,(KEY_DIR_14)+num-(KEY_DIR_SC_DN),(KEY_ALL_WORK_IDX));
				}

				app.bupImg[pos]=(sbyte)num;		// 描画ＯＲＤＥＲ変更
				app.bupCnt[pos]=0;
			}
			app.bupOldNum[pos]=(sbyte)num;
			if(num<(KEY_DIR_SC_DN)){
				if(num<=(KEY_DIR_SC_UP)){
					// The portrait is centred on its slot and bottom-aligned: with pos 1 (480), a
					// 200-wide, 300-high pattern and screen_ofy 0, X is 480-100+ofx and Y is
					// 640-300+ofy.
					app.bupPosX[pos]=(short)(bup_pos_tbl[pos]-(app.all_ptn[app.bupNum[pos]*4+2]/2&0xffff)+ofx);
					app.bupPosY[pos]=(short)(640+screen_ofy-(app.all_ptn[app.bupNum[pos]*4+3]&0xffff)+ofy);
				}else{
					app.bupPosY[pos]=(USER_KEY_BUTTON_MAX);
				}
			}else{
				app.bupPosX[pos]=(short)(480-Iget_image_width(4)/2);
				app.bupPosY[pos]=0;
			}

			app.cptDrw|=(SYS_KEY_BUTTON_OFF);			// 立ち絵

		}else{
			// pos 3 is not a slot; it clears all three.
			if(pos==3){
				for(i=0;i<3;i++)bup_clr(app,i);
				return;
			}
			bup_clr(app,pos);
		}
	}
	/* クリア */
	private void bup_clr(GameLib app,int pos){
		app.bupNum[pos]=0;					// 種類
		app.bupChr[pos]=(KEY_DIR_16);		// 直前に表示中のｷｬﾗ
		app.bupOldNum[pos]=0;				// 画像の種類
		app.bupImg[pos]=0;					// ｱｲｺﾝ用画像指定
		if(app.bup_active_pos==pos)app.bup_active_pos=-1;

		// The drawing flag stays set while any slot still holds a portrait.
		for(int i=0;i<3;i++){
			if(app.bupNum[i]!=0)return;
		}
		app.cptDrw&=(~(SYS_KEY_BUTTON_OFF));			// 立ち絵
	}
	/* 表示チェック */
	private int bup_disp_chk(GameLib app){
		int i,flg=0;
		// Reports 1 only while the script is locked or waiting on a message and some slot is
		// filled; otherwise 0.
		if(Scr_lock_chk(app) || app.scr_msg_wait!=0){
			for(i=0;i<3;i++){
				if(app.bupNum[i]!=0){
					flg=1;
					break;
				}
			}
		}
		return flg;
	}
	/* リスト検索 */
	private int tairetu_idx_get(GameLib app,int chr){
		int	i,idx=(-1);

		// Linear search of the order list at variable 1050; returns the first match's index, or
		// -1.
		for(i=0;i<KEY_ALL_WORK_IDX/20;i++)
		{
			if(app.scr_hensu[1050+i]==chr)
			{
				idx=i;
				break;
			}
		}
		return idx;
	}

	/* ﾌﾟﾚｲﾔｰｷｬﾗ整列 */
	private void hen_player_reset(GameLib app)
	{
		int i,idx=0;

		// Rebuilds the compact list at 269 from the list at 1050, skipping entries that are -1 or
		// 6, and keeping order.
		for(i=0;i<KEY_ALL_WORK_IDX/20;i++)				// 非表示
			app.scr_hensu[269+i]=(-1);

		for(i=0;i<KEY_ALL_WORK_IDX/20;i++)
		{
			if(app.scr_hensu[1050+i]!=(-1) && app.scr_hensu[1050+i]!=6)	// 有効なﾃﾞｰﾀ
			{
				if(i<KEY_ALL_WORK_IDX/20/2)
				{	// 近云々用 ﾜｰｸ移動
					// For a first-half entry whose partner in the second half is set, the value at
					// 538+character is copied to the partner.
					if(app.scr_hensu[1050+i+(KEY_ALL_WORK_IDX/20/2)]!=(-1))
					{
						app.scr_hensu[538+app.scr_hensu[1050+i+(KEY_ALL_WORK_IDX/20/2)]]=app.scr_hensu[538+app.scr_hensu[1050+i]];
					}
				}
				app.scr_hensu[269+idx]=app.scr_hensu[1050+i];
				idx++;
			}
		}
		for(i=0;i<KEY_ALL_WORK_IDX/20;i++)
		{
			if(app.scr_hensu[269+i]==app.scr_hensu[1058])break;
		}
		// If the character held in variable 1058 is not in the rebuilt list, it becomes the list's
		// first entry.
		if(i==KEY_ALL_WORK_IDX/20)
		{
			app.scr_hensu[1058]=app.scr_hensu[269];
		}
	}
	/* リスト検索（セーブデータ） */
	private int sav_tairetu_idx_get(GameLib app,int chr,int idx){
		int	i,idx2=(-1);
		// Same search over saved record idx, whose order list starts at offset 113.
		for(i=0;i<KEY_ALL_WORK_IDX/20;i++)
		{
			if(app.sav_tmp_dat[idx][113+i]==chr)
			{
				idx2=i;
				break;
			}
		}
		return idx2;
	}
}
