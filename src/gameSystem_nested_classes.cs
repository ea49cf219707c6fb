/*
 * Holds the small data classes nested in gameSystem. FootPrint records count down over a fixed
 * number of frames and are pruned from one shared static list. ImgCtrl drives a single GUITexture
 * GameObject, either instantly or through iTween tweens, and reads the animated state back into
 * int fields. The rest are value holders: points, rectangles, layout entries, key positions,
 * pattern tables and cobweb data, and several of their constructors narrow int arguments to short
 * or sbyte. ImgCtrl expects Req to set a target, then MoveCalc on each frame while a tween runs,
 * then Exit to destroy the object.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class gameSystem {

/// <summary>
/// 画像の座標に足跡を描画する
/// </summary>
public class FootPrint {
    public int                  x;          // X座標
    public int                  y;          // Y座標
    public int                  image;      // 足跡画像
    public int                  alpha;      // アルファ値
    public bool                 endFlag;    // 終了フラグ
    /// <summary>
    /// Counts down from 60 in Run; once it reaches 0 the footprint is marked finished.
    /// </summary>
    private int                 time;       // 描画時間

    /// <summary>
    /// Raised by every constructor call and lowered nowhere in this class, so it counts footprints
    /// created, not footprints still held in _list.
    /// </summary>
    public static  int          count = 0;  // 足跡数カウント
    public static bool   cnt;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public FootPrint(int image, int x, int y) {
        this.image = image;
        this.x = x;
        this.y = y;
        // time and alpha both start at 60 and drop together by one per Run, so while nothing else
        // writes them alpha equals the frames left.
        this.time = 60;
        this.alpha = 60;
        this.endFlag = false;
        FootPrint.count++;
    }

    /// <summary>
    /// 実行
    /// </summary>
    public void Run() {
        // Trace: after 60 Run calls time and alpha are both 0, and the 61st call sets endFlag. The
        // next Remove then drops the entry. endFlag is never cleared here.
        if(this.time <= 0) {
            this.endFlag = true;
        }
        else {
            this.time--;
            this.alpha--;
        }
    }

    /// <summary>
    /// 削除
    /// </summary>
    static public void Remove() {
        // Walks from the end so that RemoveAt, which shifts later elements down, cannot make the
        // loop skip the element after a removed one.
        for(int i = _list.Count - 1; i >= 0; i--) {
            if(_list[i].endFlag) {
                _list.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Shared by every footprint. The constructor does not add the new instance, so callers must
    /// Add it themselves for Run results to be pruned by Remove.
    /// </summary>
    public static List<FootPrint> _list = new List<FootPrint>();
}

//****************************************************************
/// <summary>
/// アイテム詳細画像関連の切り替わり管理用テーブル
/// <para>・itemSt/itemEd</para>  
/// <para>指定した値連続用に他の画像関連を呼ぶ</para> 
/// </summary>
private class ItemTbxPicChangeTbl {
    public int picCl;
    public int picOp;
    public int itemSt;
    public int itemEd;
    public int colIdx;

    /// <summary>
    /// The parameterless form leaves colIdx at 0, while every other constructor defaults it to -1.
    /// </summary>
    public ItemTbxPicChangeTbl(){;}
    /// <summary>
    /// Single-item form: itemEd is set to 0 and colIdx to -1 to mark both as not supplied.
    /// </summary>
    public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt){
        this.picCl = picCl;
        this.picOp = picOp;
        this.itemSt = itemSt;
        itemEd = 0;
        colIdx = -1;
    }
    public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd){
        this.picCl = picCl;
        this.picOp = picOp;
        this.itemSt = itemSt;
        this.itemEd = itemEd;
        colIdx = -1;
    }
    public ItemTbxPicChangeTbl(int picCl, int picOp, int itemSt, int itemEd, int colIdx){
        this.picCl = picCl;
        this.picOp = picOp;
        this.itemSt = itemSt;
        this.itemEd = itemEd;
        this.colIdx = colIdx;
    }
}

//****************************************************************
/// <summary>
/// 2次元座標用クラス
/// </summary>
private class Pos2Int {
    public int x;
    public int y;
    /// <summary>
    /// Default point is (0,0).
    /// </summary>
    public Pos2Int(){
        this.x = 0;
        this.y = 0;
    }
    public Pos2Int(int x, int y){
        this.x = x;
        this.y = y;
    }
}

/// <summary>
/// 範囲座標用クラス
/// </summary>
private class RectInt {
    public int x;
    public int y;
    public int width;
    public int height;
    public RectInt(){
        this.x = 0;
        this.y = 0;
        this.width = 0;
        this.height = 0;
    }
    public RectInt(int x, int y, int width, int height){
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }
}

/// <summary>
/// Keeps the current image state (pos, sca, alp, rgb, color) and the target state (the Dst fields),
/// together with the GameObject that displays them. act becomes true on the first Req, and nothing
/// here sets it back to false.
/// </summary>
private class ImgCtrl {
    public  bool            act;
    public  string          name;
    public  Pos2Int         pos;
    public  Pos2Int         sca;
    public  int             alp;
    public  int             rgb;
    public  Color           color;
    public  Pos2Int         posDst;
    public  Pos2Int         scaDst;
    public  int             alpDst;
    public  int             rgbDst;
    public  float           time;
    public  string          easeType;
    public  GameObject      gobj;

    public ImgCtrl(){
        this.act        = false;
        this.name       = string.Empty;
        this.pos        = new Pos2Int(0, 0);
        this.sca        = new Pos2Int(0, 0);
        // Alpha uses a 0 to 100 scale, because Req divides it by 100 to build the Color.
        this.alp        = 100;
        this.rgb        = -1;
        this.color      = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        this.posDst     = new Pos2Int(0, 0);
        this.scaDst     = new Pos2Int(0, 0);
        this.alpDst     = 100;
        this.rgbDst     = -1;
        this.time       = 0;
        this.easeType   = "easeOutExpo";
        this.gobj       = null;
    }

    /// <summary>
    /// With time &lt;= 0 the current fields and the object change at once. With time &gt; 0 only
    /// the Dst fields and the tween settings are stored, and iTween animates an existing object
    /// over time seconds with easeType. MoveCalc must then be called to copy the tweened values
    /// back.
    /// </summary>
    public void Req(string name, Pos2Int pos, Pos2Int sca, int alp, int rgb, float time, string easeType){
        // Unpacks rgb into a Color. The low byte is blue, bits 8 to 15 are green, and the byte
        // shifted by KEY_DIR_2 is red. Alpha is alp/100, so alp 50 gives 0.5 and alp 100 gives
        // 1.0.
        Color color = new Color(
            ((rgb >> KEY_DIR_2) & 0xFF) / 255.0f,
            ((rgb >>  8) & 0xFF) / 255.0f,
            ((rgb >>  0) & 0xFF) / 255.0f,
            alp / 100.0f
        );
        // A null scale becomes 100x100, which is applied unchanged as localScale.
        if(sca == null){
            sca = new Pos2Int(100, 100);
        }

        this.act = true;
        this.name = name;
        if(time <= 0.0f){
			// When time <= 0 the caller's Pos2Int objects are stored by reference. pos and posDst,
			// and likewise sca and scaDst, then refer to the same instance, so MoveCalc's writes
			// into pos also appear in posDst and in the caller's object.
			this.pos = pos;
			this.sca = sca;
            this.alp = alp;
            this.rgb = rgb;
            this.color = color;
        }
        this.posDst = pos;
        this.scaDst = sca;
        this.alpDst = alp;
        this.rgbDst = rgb;
        this.time = time;
        this.easeType = easeType;

        if(this.gobj != null){
            if(time > 0.0f){
                iTween.MoveTo(this.gobj, iTween.Hash("x", pos.x, "y", pos.y, "easetype", easeType, "time", time));
                iTween.ScaleTo(this.gobj, iTween.Hash("x", sca.x, "y", sca.y, "easetype", easeType, "time", time));
                iTween.ColorTo(this.gobj, iTween.Hash("color", color, "easetype", easeType, "time", time));
            }
            else{
                // The z components of position and scale are set to 0.
                this.gobj.transform.position = new Vector3(pos.x, pos.y, 0);
                this.gobj.transform.localScale = new Vector3(sca.x, sca.y, 0);
                this.gobj.GetComponent<GUITexture>().color = color;
            }
        }
        else{
            // On the first Req, or on the first Req after Exit, a new GameObject with a GUITexture
            // is created and placed at the target immediately, even when time > 0. No tween runs
            // for that call, and pos, sca, alp, rgb and color keep their old values until MoveCalc
            // reads them.
            this.gobj = new GameObject();
            this.gobj.AddComponent<GUITexture>();
            this.gobj.transform.position = new Vector3(pos.x, pos.y, 0);
            this.gobj.transform.localScale = new Vector3(sca.x, sca.y, 0);
            this.gobj.GetComponent<GUITexture>().color = color;
            
        }
        // The object is renamed on every Req, so its name always follows the latest name argument.
        this.gobj.name = "ImgCtrl_" + this.name;

        return;
    }

    /// <summary>
    /// Packs color into one int. Each channel is multiplied by 255 and truncated, so 0.5 gives 127.
    /// Blue goes in the low byte, green at bit 8, red at the KEY_DIR_2 shift and alpha at the
    /// KEY_DIR_10 shift.
    /// </summary>
    public int GetRGBA(){
        return
            ((int)(this.color.b * 255.0f) & 0xFF) <<  0 |
            ((int)(this.color.g * 255.0f) & 0xFF) <<  8 |
            ((int)(this.color.r * 255.0f) & 0xFF) << KEY_DIR_2 |
            ((int)(this.color.a * 255.0f) & 0xFF) << KEY_DIR_10;
    }
    
    /// <summary>
    /// Uses the same packing as GetRGBA but forces 0xFF into the top byte. That sets the sign bit,
    /// so the result is always negative.
    /// </summary>
    public int GetRGB(){
        return
            ((int)(this.color.b * 255.0f) & 0xFF) <<  0 |
            ((int)(this.color.g * 255.0f) & 0xFF) <<  8 |
            ((int)(this.color.r * 255.0f) & 0xFF) << KEY_DIR_2 |
            0xFF << 24;
    }
    
    /// <summary>
    /// Converts alpha back to the 0 to 100 scale that Req uses, truncating, so an alpha of 1.0
    /// gives 100.
    /// </summary>
    public int GetAlpha(){
        return (int)(this.color.a * 100.0f); 
    }

    /// <summary>
    /// Copies the GameObject's position, scale and GUITexture color, which iTween changes during a
    /// tween, into the fields, truncating floats toward zero. Afterwards rgb holds GetRGB's packing
    /// with a top byte of 0xFF, not the value passed to Req. Does nothing while no object exists.
    /// </summary>
    public void MoveCalc(){
        if(this.gobj != null){
            this.pos.x = (int)this.gobj.transform.position.x;
            this.pos.y = (int)this.gobj.transform.position.y;
            this.sca.x = (int)this.gobj.transform.localScale.x;
            this.sca.y = (int)this.gobj.transform.localScale.y;
            this.color = this.gobj.GetComponent<GUITexture>().color;
            this.alp = GetAlpha();
            this.rgb = GetRGB();
        }

        return;
    }

    /// <summary>
    /// Clearing the reference makes the next Req build a fresh object, and a second Exit call sees
    /// null and does nothing. act and the stored values are left as they are.
    /// </summary>
    public void Exit(){
        if(this.gobj != null){
            Object.Destroy(this.gobj);
            this.gobj = null;
        }
    }

};

/// <summary>
/// Each constructor fixes type: the parameterless form leaves 0, the position/scale/alpha/rgb form
/// gives 1, the form with ptn and key gives 2, and the string form gives 3.
/// </summary>
private class LayoutItem {
    public  int             type;   // 1:Collider, 2:Sprite, 3:String
    public  int             ptn;    // Spriteパターン番号
	public  string          str;    // 文字列
	public  int             x;      // X座標
	public  int             y;      // Y座標
	public  int             scax;   // X拡大
	public  int             scay;   // Y拡大
	public  int             alp;    // アルファ値
	public  int             rgb;    // カラー値
	public  int             fsize;  // フォントサイズ
	public  int             col;    // 色
	public  int             dtype;  // 表示タイプ
	public  int             cols;   // 行数
	public  int             key;    // キー

    public LayoutItem(){
        this.type   = 0;
        this.ptn    = 0;
        this.str    = string.Empty;
        this.x      = 0;
        this.y      = 0;
        this.scax   = 100;
        this.scay   = 100;
        this.alp    = 100;
        // rgb defaults to 100 here, whereas ImgCtrl starts rgb at -1.
        this.rgb    = 100;
        this.fsize  = 0;
        this.col    = 0;
        this.dtype  = 0;
        this.cols   = 0;
        this.key    = 0;
    }

    public LayoutItem(int x, int y, int scax, int scay, int alp, int rgb){
        this.type   = 1;
        this.ptn    = 0;
        this.str    = string.Empty;
        this.x      = x;
        this.y      = y;
        this.scax   = scax;
        this.scay   = scay;
        this.alp    = alp;
        this.rgb    = rgb;
        this.fsize  = 0;
        this.col    = 0;
        this.dtype  = 0;
        this.cols   = 0;
        this.key    = 0;
    }

    public LayoutItem(int ptn, int x, int y, int scax, int scay, int alp, int rgb, int key){
        this.type   = 2;
        this.ptn    = ptn;
        this.str    = string.Empty;
        this.x      = x;
        this.y      = y;
        this.scax   = scax;
        this.scay   = scay;
        this.alp    = alp;
        this.rgb    = rgb;
        this.fsize  = 0;
        this.col    = 0;
        this.dtype  = 0;
        this.cols   = 0;
        this.key    = key;
    }

    /// <summary>
    /// The parameter order puts cols before dtype, although the fields are declared in the reverse
    /// order.
    /// </summary>
    public LayoutItem(string str, int x, int y, int fsize, int col, int cols, int dtype){
        this.type   = 3;
        this.ptn    = 0;
        this.str    = str;
        this.x      = x;
        this.y      = y;
        this.scax   = 100;
        this.scay   = 100;
        this.alp    = 100;
        this.rgb    = 100;
        this.fsize  = fsize;
        this.col    = col;
        this.dtype  = dtype;
        this.cols   = cols;
        this.key    = 0;
    }
};

private partial class SHARED_DATA {
    /// <summary>
    /// This is a partial class, so further members may be declared elsewhere. Its arrays are
    /// allocated at fixed sizes on construction, and its scalar fields start at zero or false.
    /// </summary>
    public long     menuKeyChk;
    public int[]    all_img = new int[256];
    public long 	analog_key_dir_flg			= 0;
	public long 	analog_key_dir_flg_old		= 0;
	public int[]	analog_gage_x_w = new int[4];	// 移動後に更新した座標
	public int[]	analog_gage_y_w = new int[4];
	public float	sound_main_vol;
    public int		sound_init_flg;
	public int      analog_gage_y;
	public int      se_not_req;
	public int      sound_all_stop_flg;
	public int      _soundFlg;
	public int      bgm_no;
	public int      bgm_wait;
	public int      offwidth;
	public int      offheight;
	public int      err_code;
	public int      enable_vol;
	public int      dialog_put_flg;
	public int      crack_flg;
	public int      spc_record_flg;
	public int      touch_sensor_flg;
	public int      sys_key_req_wait;
	public int      analog_key_dir_idx_old;
	public int      spr_req_cnt;
	public int      frate_high;
	public int[]    sys_tex_font = new int[17];
	public int      system_nor_font;
	public int      system_small_font;
	public int      system_font;
	public int      sys_window_flg;
	public int      syswindow_key_on_wait;
	public int      chr_key_icon_flg;
	public int      key_spr_not_draw;
	public int      not_chg_bgm;
	public int      menu_select_flg;
	public int      StringEdgeFlg;
	public int      texture_spr_zoom;
	public int      main_menu_flg;
	public int      menu_str_num;
	public int      menu_spr_start_no;
    public sbyte    alpha_mode;
    public short    menu_ply_idx;
    public short    cut_cen_idx;
    public int      sys_spc_col_flg;
    public int      sys_2d_ofs_x;
    public int      sys_2d_ofs_y;
    public sbyte    back_shake;
    public sbyte    precious_menu_flg;
    public sbyte    result_menu_flg;
    public sbyte    pause_flg;
    public sbyte    scr_bgm_set_flg;
    public sbyte    system_key_wait;
    public int      fill_tex_no;
    public int      map_write_texture;
    public int      old_color_r;
    public int      old_color_g;
    public int      old_color_b;
    public int      old_color_a;
    public int      now_col;
    public int      draw_string_add_x;
    public int      code_string_add_x_w;
    public int      sys_flag_3gs;
	public int      dl_file_per;
	public int      dl_file_mode;
	public bool     gamIniFlg;
	public int      chg_bgm;
	public int      scr_bgm_stop;
	public int      menu_one_select;
	public int      _cur_sel_wait;
	public int      _selNum;
	public int      _cur_next;
	public int      _cur;
	public int      not_sel_cnt;
	public sbyte    sprite_hanten_flg;
	public sbyte    effect_data_num;
	public sbyte    now_effect_draw_flg;
    public sbyte    efe_chr_draw_flg;
    public short[]  efe_tex_center = new short[436];
    public sbyte    wait_ofs;
    public sbyte    draw_3d_flg;
    public sbyte    effect_req_cnt;
    public int      key_off_stop_cnt;
    public short    draw_counter;
    public int      menu_timer;
    public int      key_deg;
    public int      efe_pri;
    public short[,] menu_spr_ptn = new short[4,4];
    /// <summary>
    /// KeyOfs is a class, so all 11 slots of this array stay null until each one is assigned.
    /// </summary>
    public KeyOfs[] key_disp_ofs = new KeyOfs[11];
    public short efe_req_idx_start;
    public int eve_skip_adr;
    /// <summary>
    /// The efe_buff_data_* arrays all share the length 200.
    /// </summary>
    public short[] efe_buff_data_x = new short[200];
    public short[] efe_buff_data_y = new short[200];
    public short[] efe_buff_data_z = new short[200];
    public short[] efe_buff_data_flg = new short[200];
    public int kyu_timer;
    public int btl_scr_ofs_x;
    public int btl_scr_ofs_x_sub;
    public int btl_scr_ofs_spd;
    public short[] efe_buff_data_efe_no = new short[200];
    public short[] one_draw_efe_idx = new short[35];
}

private class KeyOfs {
    public short ofsX;
    public short ofsY;
}

private class KeyPos {
    /// <summary>
    /// Every int argument is cast to short, so a value outside -32768 to 32767 wraps around. The
    /// rendou array is kept by reference, not copied.
    /// </summary>
    public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou){
        this.posX   = (short)posX;
        this.posY   = (short)posY;
        this.sizX   = (short)sizX;
        this.sizY   = (short)sizY;
        this.ofsX   = (short)ofsX;
        this.ofsY   = (short)ofsY;
        this.hitX   = (short)hitX;
        this.hitY   = (short)hitY;
        this.minX   = (short)minX;
        this.minY   = (short)minY;
        this.maxX   = (short)maxX;
        this.maxY   = (short)maxY;
        this.areaL  = (short)areaL;
        this.areaR  = (short)areaR;
        this.areaU  = (short)areaU;
        this.areaD  = (short)areaD;
        this.rendou = rendou;
    }

    public short posX;
    public short posY;
    public short sizX;
    public short sizY;
    public short ofsX;
    public short ofsY;
    public short hitX;
    public short hitY;
    public short minX;
    public short minY;
    public short maxX;
    public short maxY;
    public short areaL;
    public short areaR;
    public short areaU; 
    public short areaD; 
    public short[] rendou;
}

private class PTN_DRAW {
    /// <summary>
    /// The ptn array comes from its field initializer, which runs before the constructor body, so
    /// writing ptn[0] and ptn[1] here is valid.
    /// </summary>
    public PTN_DRAW(int _cnt, int ptn1, int ptn2){
        cnt = (short)_cnt;
        ptn[0] = (short)ptn1;
        ptn[1] = (short)ptn2;
    }
    
    public short cnt;
    public short[] ptn = new short[2];
}

private class GCHR_PTN_CTRL {
    public PTN_DRAW[] tbl;      // パターン切替指定アドレス
    public short[] cut = new short[6];  // パターン番号 (1パターン6個)
    public short num = -1;      // 切り替え数 (-1:空き)
    public short img;           // 表示画像番号
    public short ptn_idx;       // パターンセットのインデックス
    public short ptn_cnt;       // パターンセットのカウンタ
}

private class FontStrReqPos {
    public float x;
    public float y;
    public float r;
    public float b;
    public Color col;
    public int flg;
    public string str;
    public int cx;
    public int cy;
    public int cw;
    public int ch;
    public int font_idx;
}

private class COBWEB_DAT {
    /// <summary>
    /// typ and ini are narrowed to sbyte (-128 to 127) and the other arguments to short, and
    /// out-of-range values wrap.
    /// </summary>
    public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp){
        typ = (sbyte)_typ;
        ini = (sbyte)_ini;
        posX = (short)_posX;
        posY = (short)_posY;
        sizX = (short)_sizX;
        sizY = (short)_sizY;
        ptntyp = (short)_ptntyp;
    }

    public sbyte typ;
    public sbyte ini;
    public short posX;
    public short posY;
    public short sizX;
    public short sizY;
    public short ptntyp;
}

private class COBWEB_TBL {
    /// <summary>
    /// Keeps a reference to the caller's array rather than a copy; mapNum is narrowed to short.
    /// </summary>
    public COBWEB_TBL(COBWEB_DAT[] _adr, int _mapNum){
        adr = _adr;
        mapNum = (short)_mapNum;
    }

    public COBWEB_DAT[] adr;
    public short mapNum;
}

private class COBWEB_TCB {
    public sbyte act;
    public sbyte ptn;
    public sbyte ptn_mem;
    public sbyte par;
    public short timer;
}

private class COBWEB_CTRL {
    public sbyte typ;
    public sbyte ini;
    public short ptntyp;
    public short posX;
    public short posY;
    public short sizX;
    public short sizY;
    public short mapX;
    public short mapY;
    public short cntX;
    public short cntY;
    /// <summary>
    /// Stays null until it is assigned.
    /// </summary>
    public COBWEB_TCB[] tcb;
}

/// <summary>
/// カーソルの向き
/// </summary>
public class KATAMUKI
{
	public float x;
	public float y;
	public float z;

	public int init_wait;

	/// <summary>
	/// Starts with zero tilt and zero init_wait.
	/// </summary>
	public KATAMUKI(){
		x = y = z = 0.0f;
		init_wait = 0;
	}
}



public class GameWork 
{
	public long 	analog_key_dir_flg			= 0;
	public long 	analog_key_dir_flg_old		= 0;
	public int 		analog_key_dir_idx			= 0;
	public int 		analog_key_dir_idx_old		= 0;
	public int		key_deg						= 0;
	public int		key_dis						= 0;
	
	public int		analog_gage_x				= 0;
	public int		analog_gage_y				= 0;
	public int		analog_gage_x_w 			= 0;
	public int		analog_gage_y_w 			= 0;

	public string	msg;

	/// <summary>
	/// The constructor sets the four gauge fields to 0 again, the same values their initializers
	/// already give.
	/// </summary>
	public GameWork(){
		analog_gage_x = analog_gage_y = analog_gage_x_w = analog_gage_y_w = 0;
	}

	/// <summary>
	/// Key state is held in 64-bit longs.
	/// </summary>
	public long		key_buff		= 0x00000000;
	public long		key				= 0x00000000;
	public long		key_trg			= 0x00000000;
	public long		key_cnter		= 0x00000000;
	public long		key_cnt			= 0x00000000;

	public int		gameMode		= 0;	// モード

	public long		up_key			= 0;	// up keyに入ってるkeyの数
}

// ******************************************************
//	OBJアニメ1種類
// ******************************************************
public class ObjAniReq{
	public int	obj_idx;		// 対象モデル番号
	public int	mode;			// 1 ... ループ繰り返し

	public int	wait;			// mode = 1 のみ有効。0:等倍　-:遅く +:早く 内部の byte case 変換にある数値以内
	public float	fade_time;		// フェードイン時間 byte[0] のフェードスピードと違うので注意
	/// <summary>
	/// Defaults to an empty string, not null.
	/// </summary>
	public string 	ani_name = "";	// 名称。"stand"など

}

}
