/*
 * Queues 2D and 3D drawing work into fixed-size parallel request arrays indexed by req_cnt; each
 * primitive fills one slot and advances the counter. Images, rectangles, lines and triangles are
 * clipped against the current clip rectangle before their corners are written, and lines become
 * rotated thin quads. setClip and setClipPush/setClipPop manage that clip rectangle. Dynamic-font
 * glyphs only reserve a slot at first, and dynamic_font_pos_recalc fills them in after they are
 * queued. The 3D part selects a per-layer camera, gives registered GameObjects layers and render
 * queues, and tints battle characters by a per-field ambient colour, moving fully transparent ones
 * down to y=-7.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class gameSystem
{

#region gameSystem_RD_global


#endregion // gameSystem_RD_global


#region gameSystem_RD_3d_global

/// <summary>
/// Camera objects indexed by cam_layer; g3d_req_init copies the current layer's entry into gcam.
/// </summary>
GameObject[] gcam_tbl = new GameObject[7];


/// <summary>
/// Parallel per-request arrays with 5000 slots: req_cnt is the next free slot, and each primitive
/// writes the same index in every array it uses before incrementing req_cnt.
/// </summary>
int[] req_tno = new int[5000];
Vector3[][] req_vert = new Vector3[5000][];
Vector2[][] req_uv = new Vector2[5000][];
Color[][] req_col = new Color[5000][];
int[] req_vcnt = new int[5000];
/// <summary>
/// Bit 0 is set by the textured paths (drawImage and the font recalculation); 16 is the value the
/// blend helpers substitute for Glb.Def.SPR_BLEND_ADD.
/// </summary>
int[] req_flg = new int[5000];

// ランタイムフォント
Font[] tex_font_res = new Font[2];

/// <summary>
/// Clip-rectangle stack of ten entries, each read as {x, y, w, h}; save_clip_idx is its current
/// depth.
/// </summary>
int[][] save_clip = new int[10][];

// 戦闘背景ごとのキャラ環境光 (r,g,b,a)。背景19種、全て等倍
float[][] btl_chr_amb_light_col_tbl = {
	new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1},
	new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1},
	new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1},
	new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1}, new float[]{1,1,1,1},
};

int req_cnt;		// 描画リクエスト数
/// <summary>
/// Current clip rectangle; drawImage (unrotated only) and fillRect apply it when clip_enable_flg is
/// set, while glyphs always capture and apply it.
/// </summary>
int clip_x, clip_y, clip_w, clip_h;
int save_clip_idx;
bool clip_enable_flg;
/// <summary>
/// Subtracted from image and glyph positions and added to image width and height.
/// </summary>
float draw_pofs;
int font_size;
bool bold_flg;
int bold_type;
int bold_col;
int end_cam_layer;
/// <summary>
/// Pending glyph requests keyed by their reserved req_cnt slot; filled in and emptied by
/// dynamic_font_pos_recalc.
/// </summary>
Dictionary<int, FontStrReqPos> font_str_req_dict;

#endregion // gameSystem_RD_3d_global



// --------------------------------
// gsys_draw_相当

	void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy,
		float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3,
		int flg, int hanten) {

		// A missing texture queues nothing, so req_cnt does not advance.
		if(tex_tbl[tno] == null) return;

		// Shifts the origin up-left and grows the source size by the same amount, before clipping
		// sees the rectangle.
		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;

		// Clipping is skipped for rotated images. w and h are in source texels, so screen overhang
		// is divided by the scale; e.g. clip_x=10, x=4, sx=2 trims 3 texels from w and, when not
		// flipped, adds 3 to u.
		if(clip_enable_flg && roll == 0){
			if(x < clip_x){
				w -= (clip_x - x) / sx;
				if(hanten == 0) u += (clip_x - x) / sx;
				x = clip_x;
			}
			if(y < clip_y){
				h -= (clip_y - y) / sy;
				v += (clip_y - y) / sy;
				y = clip_y;
			}
			if(x + w*sx > clip_x + clip_w){
				// When flipped (hanten != 0), the right-edge cut is taken from the start of the
				// source span, so u moves here instead of in the left-edge case.
				if(hanten != 0) u += w - (clip_x + clip_w - x) / sx;
				w = (clip_x + clip_w - x) / sx;
			}
			if(y + h*sy > clip_y + clip_h){
				h = (clip_y + clip_h - y) / sy;
			}
			
			// A fully clipped image queues nothing.
			if(w <= 0 || h <= 0) return;
		}

		float r = x + w * sx;
		float b = y + h * sy;

		req_tno[req_cnt] = tno;
		set_vert(req_vert[req_cnt], x,y, r,y, r,b, x,b);
		// The angle is inverted as 360 - roll, then the corners rotate about the scaled pivot
		// (rcx, rcy) measured from the top-left corner.
		if(roll != 0){
			roll = 360.0f - roll;
			roll_vert(req_vert[req_cnt], roll, x+rcx*sx, y+rcy*sy);
		}

		set_uv(req_uv[req_cnt], tno, u,v, w,h, hanten);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		// Bit 0 is forced on for textured requests; fillRect and the line paths pass flg through
		// without it.
		req_flg[req_cnt]  = flg | 1;
		req_cnt++;
	}

	/// <summary>
	/// Untextured quad in screen units; corners run top-left, top-right, bottom-right, bottom-left,
	/// and col0..col3 follow that order. Clipping matches drawImage but without scale or UV
	/// adjustment.
	/// </summary>
	void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3){

		if(clip_enable_flg){
			if(x < clip_x){
				w -= (clip_x - x);
				x = clip_x;
			}
			if(y < clip_y){
				h -= (clip_y - y);
				y = clip_y;
			}
			if(x + w > clip_x + clip_w){
				w = (clip_x + clip_w - x);
			}
			if(y + h > clip_y + clip_h){
				h = (clip_y + clip_h - y);
			}
			
			if(w <= 0 || h <= 0) return;
		}
		
		float r = x + w;
		float b = y + h;

		set_vert(req_vert[req_cnt], x,y, r,y, r,b, x,b);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt]  = flg | 0;
		req_cnt++;
	}

	/// <summary>
	/// Four one-pixel lines, each using its own request slot.
	/// </summary>
	void drawRect(float x, float y, float w, float h, Color col){
		
		drawLine(x, y, x+w, y, col);
		drawLine(x, y+h, x+w, y+h, col);
		drawLine(x, y, x, y+h, col);
		drawLine(x+w, y, x+w, y+h, col);
	}

	void fillTriangle(float x0, float y0,
		float x1, float y1, float x2, float y2,
		int flg, Color col0, Color col1, Color col2){
		
		// Additive blending is translated into request flag 16 before queuing.
		if(flg == Glb.Def.SPR_BLEND_ADD) flg = 16;
		
		// The unused fourth vertex is zeroed and req_vcnt=3 marks the slot as a triangle; no
		// clipping is applied.
		set_vert(req_vert[req_cnt], x0,y0, x1,y1, x2,y2, 0,0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt]  = flg | 0;
		req_cnt++;
	}

	void drawTriangle(float x0, float y0,
		float x1, float y1, float x2, float y2,
		int flg, Color col)
	{
		if(flg == Glb.Def.SPR_BLEND_ADD) flg = 16;
		
		// Each edge is a separate one-pixel line request carrying the translated flag.
		drawLine(x0, y0, x1, y1, col, 1, flg);
		drawLine(x1, y1, x2, y2, col, 1, flg);
		drawLine(x0, y0, x2, y2, col, 1, flg);
	}

	 /// <summary>
	 /// Builds a thick line as an axis-aligned box of length w and height h starting at (x0, y0),
	 /// then rotates it about the start point.
	 /// </summary>
	 void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg){

		// Shifts both ends up by h/2-0.5 so the thickness is centred; for h=1 the shift is zero.
		y0 -= h/2f-0.5f;
		y1 -= h/2f-0.5f;

		float w = (float)Math.Sqrt( (x1-x0) * (x1-x0) + (y1-y0) * (y1-y0) );
		// Length is padded by 1.4 pixels; e.g. (0,0) to (10,0) gives an 11.4-wide, 1-high box.
		w += 1.4f;

		float r = x0 + w;
		float b = y0 + h;

		// Angle in degrees with y negated because screen y grows downward; (0,0) to (0,10) gives
		// -90.
		float roll = (float)(Math.Atan2(y0-y1, x1-x0) / (Math.PI/180.0));
		set_vert(req_vert[req_cnt], x0,y0, r,y0, r,b, x0,b);
		// Horizontal lines skip rotation; others rotate about (x0+0.5, y0+h/2).
		if(roll != 0)
			roll_vert(req_vert[req_cnt], roll, x0 + 0.5f, y0 + h/2f);

		for (var cnt=0; cnt<4; cnt++) {
			req_col[req_cnt][cnt] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt]  = flg | 0;
		req_cnt++;

	}

	 /// <summary>
	 /// One pixel thick with flags 0.
	 /// </summary>
	 void drawLine(float x0, float y0, float x1, float y1, Color col){

		drawLine(x0, y0, x1, y1, col, 1, 0);
	}

	/// <summary>
	/// Clamps the rectangle to the area from (-screen_ofx, -screen_ofy) to (screen_width,
	/// screen_height) before storing it; e.g. x=-20 with screen_ofx=8 moves x to -8 and shrinks sx
	/// by 12. A width or height of zero or less makes the clipping draw paths drop everything.
	/// </summary>
	void setClip(int x, int y, int sx, int sy){

		if(x < -screen_ofx){
			sx += x - (-screen_ofx);
			x = -screen_ofx;
		}
		if(y < -screen_ofy){
			sy += y - (-screen_ofy);
			y = -screen_ofy;
		}
		if(x + sx > screen_width){
			sx = screen_width - x;
		}
		if(y + sy > screen_height){
			sy = screen_height - y;
		}
		
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	// 補正なし版
	 void setClip2(int x, int y, int sx, int sy){

		// Values outside the screen stay as given, but setClipPop reapplies saved rectangles
		// through setClip, so they come back clamped.
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	 /// <summary>
	 /// Each push must be matched by setClipPop, with at most ten outstanding.
	 /// </summary>
	 void setClipPush(){
		
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}

	 void setClipPop(){
	
		// Pops the last pushed rectangle and reapplies it through the screen clamp of setClip.
		save_clip_idx--;

		setClip(save_clip[save_clip_idx][0], save_clip[save_clip_idx][1],
			save_clip[save_clip_idx][2], save_clip[save_clip_idx][3]);
	}

	// 描画ﾘｸｴｽﾄ終了
	public void req_end() {

		// Records the layer of the finished request: cam_layer itself for 0 and 1, otherwise one
		// less, e.g. 4 gives 3.
		int lay = cam_layer;
		if (lay > 1) lay -=1;

		end_cam_layer = lay;
	}

	// gsys_draw_(int)に合わせたカラー設定
	void setColor(int rgb){
	
		// Unpacks 0xRRGGBB into req_col2 with full alpha; e.g. 0xFF8000 becomes (1, 0.502, 0, 1).
		// Bits above 23 are ignored.
		req_col2 =new Color(
			((rgb >> 16) & 0xff)/255.0f,
			((rgb >>  8) & 0xff)/255.0f,
			((rgb >>  0) & 0xff)/255.0f,
			1);
	}
	
	// gsys_draw_(int)に合わせたカラー設定
	void setColor(int rgb, int a){
	
		// Same unpacking with alpha on a 0-255 scale.
		req_col2 =new Color(
			((rgb >> 16) & 0xff)/255.0f,
			((rgb >>  8) & 0xff)/255.0f,
			((rgb >>  0) & 0xff)/255.0f,
			a/255.0f);
	}

	/// <summary>
	/// Numbers from 200 up index the pattern table, four ints per pattern read as source x, source
	/// y, width, height; lower numbers are texture numbers.
	/// </summary>
	int ptn_getWidth(int num) {

		if (num >= 200) {
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 2];
		}
		return tex_getWidth(num);
	}

	int ptn_getHeight(int num) {

		if (num >= 200) {
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 3];
		}
		return tex_getHeight(num);
	}

	 /// <summary>
	 /// Resolves a pattern or texture number into a source rectangle and queues it unrotated and
	 /// unflipped. rgb_alpha is a grey multiplier applied to all three channels.
	 /// </summary>
	 void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha,
		float rgb_alpha) {

		int		idx;
		float	w, h;
		float   ofsx, ofsy;

		// Patterns take their texture from shared_data.all_img through gameLibWork.all_idx and
		// their source offset from the pattern table; plain textures draw whole from (0,0).
		if (num >= 200) {
			num -= 200;
			idx  = shared_data.all_img[(int)gameLibWork.all_idx[num]];
			// tex
			w   = gameLibWork.all_ptn[num * 4 + 2];
			h   = gameLibWork.all_ptn[num * 4 + 3];
			// ptn
			ofsx = gameLibWork.all_ptn[num * 4];
			ofsy = gameLibWork.all_ptn[num * 4 + 1];
		} else {
			idx = num;
			w   = ptn_getWidth(num);
			h   = ptn_getHeight(num);

			ofsx = 0.0f;
			ofsy = 0.0f;
		}
		
		Color col;
		col = new Color(rgb_alpha,rgb_alpha,rgb_alpha,alpha);
		drawImage(idx, x, y,
			ofsx, ofsy,w, h,
			perx, pery, 0, 0, 0,
			col, col, col, col, 0, 0);
	}

	 void _drawImage(int num, int x, int y,
		int perx, int pery, int alpha,
		int rgb_alpha) {
			
		// Converts percentages to fractions: perx=50 halves the width, alpha=100 is opaque.
		_drawImage_f(num, x, y, perx/100f, pery/100f, alpha/100f, rgb_alpha/100f);
	}

	 void _drawImage(int num, int x, int y, int perx, int pery) {

		_drawImage(num, x, y, perx, pery, 100, 100);
	}

	 void _drawImage(int num, int x, int y){
	
		_drawImage(num, x, y, 100, 100);
	}

	// 中央描画
	 void _drawImageCenter(int num,int x,int y){

		// Centres horizontally only, using the unscaled width; y stays the top edge.
		x -= ptn_getWidth(num) / 2;
		_drawImage(num, x, y);
	}

	// 四角描画
	 void fillRect(int x, int y, int w, int h, int flg)
	{
		// req_col2 colours all four corners.
		fillRect(x, y, w, h, flg,req_col2,req_col2,req_col2,req_col2);
	}

	// 四角描画
	 void __fillRect(int x, int y, int w, int h)
	{
		fillRect(x,y,w,h,0);
	}

	// 半透明描画
	 void fillRect_half(int x, int y, int w, int h, int alpha){

		// alpha is a percentage (0-100) here, unlike fillRect_halfRGB which takes 0-255.
		Color col = new Color(req_col2.r,req_col2.g,req_col2.b,alpha/100f);
		fillRect(x, y, w, h, 0, col,col,col,col);
	}

	// 半透明描画ドット用
	 void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend){

		float r = ((rgb >> 16) & 0xff)/255.0f,
		      g = ((rgb >>  8) & 0xff)/255.0f,
		      b = ((rgb >>  0) & 0xff)/255.0f;

		// alpha here is on a 0-255 scale.
		Color col = new Color(r,g,b,alpha/255.0f);

		int flg = 0;
		// Only additive blending changes the flag; any other blend value draws with flag 0.
		if(blend == Glb.Def.SPR_BLEND_ADD) flg = 16;

		fillRect(x, y, w, h, flg, col,col,col,col);
	}

	// グラデーション
	 void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1,
				int alpha0, int alpha1, int blend, int vec){

		// Colours are 0xRRGGBB and alphas are percentages.
		Color col0 =new Color(
			((rgb0 >> 16) & 0xff)/255.0f,
			((rgb0 >>  8) & 0xff)/255.0f,
			((rgb0 >>  0) & 0xff)/255.0f,
			alpha0/100.0f);

		Color col1 =new Color(
			((rgb1 >> 16) & 0xff)/255.0f,
			((rgb1 >>  8) & 0xff)/255.0f,
			((rgb1 >>  0) & 0xff)/255.0f,
			alpha1/100.0f);

		int flg = 0;
		if(blend == Glb.Def.SPR_BLEND_ADD) flg = 16;

		// vec 0 puts col0 on the top two corners and col1 on the bottom two; any other vec puts
		// col0 on the left corners and col1 on the right.
		if(vec == 0){ // 横
			fillRect(x, y, w, h, flg, col0,col0,col1,col1);
		} else { // 縦
			fillRect(x, y, w, h, flg, col0,col1,col1,col0);
		}
	}

	// 枠描画
	 void drawRect(int x, int y, int w, int h){

		drawRect(x, y, w, h, req_col2);
	}

	// 線描画
	 void drawLine(int x0, int y0, int x1, int y1){

		drawLine(x0, y0, x1, y1, req_col2);
	}

	// 横線描画
	 void drawLineWidth(int x, int y, int w){

		// Ends at x+w-1 so the span covers w pixels before the line's own length padding.
		drawLine(x, y, x+w-1, y);
	}

	// 縦線描画
	 void drawLineHeight(int x, int y, int h){

		drawLine(x, y, x, y+h-1);
	}

	// font
	void font_init(){
		set_font_type(0);
	}

	void set_font_type(int type){

		// Type 0 gives 20 (japan) or 18, type 1 gives 14 or 13; other types leave font_size
		// unchanged.
		switch (type) {
		case 0/*SMALL_FONT*/:
			if (japan) font_size = 20;
			else font_size = 18;
			break;

		case 1/*MIDDLE_FONT*/:
			if (japan) font_size = 14;
			else font_size = 13;
			break;
		default:
			break;			
		}
	}

	void set_font_type_eng(int size){

		if( !japan){
			// Only takes effect when japan is false.
			font_size = size;
		}
	}

	void set_font_type2(int size){
  
		// Non-japan sizes are two smaller.
		if (japan) font_size = size;
		else       font_size = size - 2;
	}

	// gsys_draw_str_sub相当
	int drawString_sub(string str, int x, int y, bool write_flg, int moji_max){

		// Takes the first moji_max characters, optionally draws them, and returns x advanced by
		// their width, so write_flg=false only measures. A null string returns 0 rather than x;
		// moji_max of 0 or less returns x unchanged.
		string one_str = "";
		int moji_cnt = 0, i;
		Color col = req_col2;

		if(str == null) return 0;

		// 1文字ずつ追加
		for(i = 0; i < str.Length; i++){
			if(moji_cnt < moji_max){
				one_str += str[i];
				moji_cnt++;
			}
			// 指定文字数まで
			if(moji_cnt >= moji_max) break;
		}
		if(one_str != ""){
			if(write_flg) drawString_wt(one_str, x, y);
			x += str_getWidth(one_str);
		}

		// Restores the colour captured at entry so changes made while drawing do not reach later
		// calls.
		req_col2 = col;

		return x;
	}

	// gsys_draw_str_wt相当
	void drawString(string str, int x, int y){
		// Caps the string at 255 characters.
		drawString_sub(str, x, y, true,255);
	}

	void drawString_wt(string str, int x, int y){

		// Bold type 1 draws an outline: four copies in bold_col (0xRRGGBB, opaque) offset one
		// pixel left, right, up and down, queued before the main text in req_col2.
		if(bold_flg && bold_type == 1) {
			Color col = new Color(
				((bold_col >> 16) & 0xff)/255.0f,
				((bold_col >>  8) & 0xff)/255.0f,
				((bold_col >>  0) & 0xff)/255.0f,
				1.0f);
			tex_font_req(str, x-1, y  , col);
			tex_font_req(str, x+1, y  , col);
			tex_font_req(str, x  , y-1, col);
			tex_font_req(str, x  , y+1, col);
		}
		tex_font_req(str, x, y, req_col2);
	}

	//中央揃え
	 void _drawStringCenter(string str, int x, int y){

		// Shifts left by half the measured width.
		x -= str_getWidth(str) / 2;
		drawString(str,x,y);
	}

	// 右揃え用
	 void drawStringRight(string str, int x, int y){

		// x becomes the right edge.
		x -= str_getWidth(str);
		drawString(str,x,y);
	}

	// dynamic_font 1文字毎描画メソッド
	void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo, int font_idx)
	{
		// Only reserves the glyph's slot: position, colour, flags, character, font index and
		// current clip are stored in font_str_req_dict under req_cnt, and dynamic_font_pos_recalc
		// writes vertices and UVs later.
		float right, bottom;
		x -= draw_pofs;
		y -= draw_pofs;
		Rect vert = cinfo.vert;
		// Glyph metrics are scaled by sx and sy; the glyph's vertical offset is subtracted from y,
		// and bottom is y minus the scaled height.
		x += (vert.x * sx);
		y -= (vert.y * sy);
		right = x + (vert.width * sx);
		bottom = y - (vert.height * sy);

		FontStrReqPos fsrp = new FontStrReqPos();
		fsrp.x = x;
		fsrp.y = y;
		fsrp.r = right;
		fsrp.b = bottom;
		fsrp.col = col;
		fsrp.flg = flg;
		fsrp.str = ((char)cinfo.index).ToString();
		// The clip is captured now because it may change before recalculation; it is applied
		// whether or not clip_enable_flg is set.
		fsrp.cx = clip_x;
		fsrp.cy = clip_y;
		fsrp.cw = clip_w;
		fsrp.ch = clip_h;
		fsrp.font_idx = font_idx;
		font_str_req_dict.Add(req_cnt, fsrp);

		req_cnt++;
	}

	/// <summary>
	/// Completes every slot reserved by draw_dynamic_str_tex, then clears the dictionary, so it
	/// must run after all glyphs of a pass are queued and before their slots are read.
	/// </summary>
	void dynamic_font_pos_recalc()
	{
		CharacterInfo ch_info;
		float  ofs_l, ofs_r, ofs_t, ofs_b;
		Rect  uv;
		int   count;
		int	  tex_no;
		float offset_value;

		// When font_render_flg is 0, every pending character is requested first, since a request
		// can rebuild the font texture and change UVs already read.
		if (font_render_flg == 0)
		{
			foreach (FontStrReqPos fsrp_in in font_str_req_dict.Values)
				tex_font_res[fsrp_in.font_idx].RequestCharactersInTexture(fsrp_in.str);
		}
		foreach (int fsrp_key in font_str_req_dict.Keys)
		{
			FontStrReqPos fsrp = font_str_req_dict[fsrp_key];
			// A glyph the font cannot report leaves its reserved slot unwritten.
			if (tex_font_res[fsrp.font_idx].GetCharacterInfo(fsrp.str[0], out ch_info) == true){
				uv = ch_info.uv;
				offset_value = 0.5f;
				ofs_t = ofs_r = ofs_l = ofs_b = 0.0f;
				// Clips against the captured rectangle and records overhang in pixels: ofs_t for
				// the left edge, ofs_r for the top, ofs_l for the right, ofs_b for the bottom.
				if (fsrp.x < fsrp.cx)
				{
					ofs_t = (fsrp.cx - fsrp.x);
					fsrp.x = fsrp.cx;
				}
				if (fsrp.y < fsrp.cy)
				{
					ofs_r = (fsrp.cy - fsrp.y);
					fsrp.y = fsrp.cy;
				}
				if (fsrp.r > fsrp.cx + fsrp.cw)
				{
					ofs_l = (fsrp.r - (fsrp.cx + fsrp.cw));
					fsrp.r = fsrp.cx + fsrp.cw;
				}
				if (fsrp.b > fsrp.cy + fsrp.ch)
				{
					ofs_b = (fsrp.b - (fsrp.cy + fsrp.ch));
					fsrp.b = fsrp.cy + fsrp.ch;
				}
				// The texture number is 198 plus font_idx; that entry's size converts the pixel
				// overhangs into UV units below.
				tex_no = 198 + fsrp.font_idx;
				req_tno[fsrp_key] = tex_no;
				// The bottom corners are extended by 0.5, matched by a half-texel offset in the
				// UVs.
				set_vert(req_vert[fsrp_key], fsrp.x, fsrp.y, fsrp.r, fsrp.y,
							  fsrp.r, fsrp.b + offset_value, fsrp.x, fsrp.b + offset_value);

				// For flipped glyphs the u and v axes are swapped, so horizontal overhangs divide
				// by texture height, vertical ones by width, and the UV corners are assigned in
				// swapped order.
				if (ch_info.flipped){
					offset_value /= tex_tbl[tex_no].width;
					if (ofs_t != 0) ofs_t /= tex_tbl[tex_no].height;
					if (ofs_r != 0) ofs_r /= tex_tbl[tex_no].width;
					if (ofs_l != 0) ofs_l /= tex_tbl[tex_no].height;
					if (ofs_b != 0) ofs_b /= tex_tbl[tex_no].width;
					req_uv[fsrp_key][0] = new Vector2(uv.x + uv.width - ofs_r, uv.y - ofs_t);
					req_uv[fsrp_key][1] = new Vector2(uv.x + uv.width - ofs_r, uv.y + uv.height + ofs_l);
					req_uv[fsrp_key][2] = new Vector2(uv.x - offset_value + ofs_b, uv.y + uv.height + ofs_l);
					req_uv[fsrp_key][3] = new Vector2(uv.x - offset_value + ofs_b, uv.y - ofs_t);
				}
				else{
					// Unflipped: horizontal overhangs move u inward from the glyph's edges and
					// vertical ones move v, each divided by the matching texture dimension.
					offset_value /= tex_tbl[tex_no].height;
					if (ofs_t != 0) ofs_t /= tex_tbl[tex_no].width;
					if (ofs_r != 0) ofs_r /= tex_tbl[tex_no].height;
					if (ofs_l != 0) ofs_l /= tex_tbl[tex_no].width;
					if (ofs_b != 0) ofs_b /= tex_tbl[tex_no].height;
					req_uv[fsrp_key][0] = new Vector2(uv.x + ofs_t, uv.y + uv.height + ofs_r);
					req_uv[fsrp_key][1] = new Vector2(uv.x + uv.width - ofs_l, uv.y + uv.height + ofs_r);
					req_uv[fsrp_key][2] = new Vector2(uv.x + uv.width - ofs_l, uv.y + offset_value - ofs_b);
					req_uv[fsrp_key][3] = new Vector2(uv.x + ofs_t, uv.y + offset_value - ofs_b);
				}

				for (count = 0; count < 4; count++)
				{
					req_col[fsrp_key][count] = fsrp.col;
				}
				req_vcnt[fsrp_key] = 4;
				// Bit 0 marks the slot as textured, as in drawImage.
				req_flg[fsrp_key] = fsrp.flg | 1;
			}
		}
		// Clearing keeps the next pass from reprocessing these slots.
		font_str_req_dict.Clear();
	}

	void g3d_init(){
	}

	void g3d_camera_init(float x, float y, float w, float h, float near, float far){
		
		// The camera draws after lower layers (depth = cam_layer) and renders only objects on its
		// own layer.
		gcam.GetComponent<Camera>().depth = (float)cam_layer;
		gcam.GetComponent<Camera>().cullingMask = (1 << cam_layer);

		// Camera.rect takes fractions of the main camera's pixel size.
		gcam.GetComponent<Camera>().rect = new Rect(x/camera.pixelWidth, y/camera.pixelHeight, w/camera.pixelWidth, h/camera.pixelHeight);
		
		gcam.GetComponent<Camera>().orthographic = true;
		
		// Zoomを調整する Unityで2dゲーム制御するなら3に調整する
		gcam.GetComponent<Camera>().orthographicSize = 3;
		
		gcam.GetComponent<Camera>().near = near;
		gcam.GetComponent<Camera>().far  = far;

		gcam.GetComponent<Camera>().transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
	}

	// 3dReq初期化
	void g3d_req_init(float x, float y, float w, float h, float near, float far){
		
		// 基本Camera引継ぐ
		gcam    = gcam_tbl[cam_layer];
		gobj2d  = gobj2d_tbl[cam_layer];

		// Converts a top-left-origin y into the bottom-left origin Camera.rect uses; e.g.
		// screen_height 640, y 0, h 100 gives 540.
		y = screen_height - (y + h);

		// Applies view_scale and the view_x/view_y offset before building the camera rect.
		g3d_camera_init(view_x + x*view_scale, view_y + y*view_scale, w*view_scale, h*view_scale, near, far);
		gcam.SetActiveRecursively(true);

		gobj2d.SetActiveRecursively(true);
	}

	// 座標設定
	void set_vert(Vector3[] vert,
		float x0, float y0, float z0,
		float x1, float y1, float z1,
		float x2, float y2, float z2,
		float x3, float y3, float z3){

		// Writes all four corners with explicit z; triangle requests pass zeros for the last one.
		vert[0] = new Vector3(x0,y0,z0);
		vert[1] = new Vector3(x1,y1,z1);
		vert[2] = new Vector3(x2,y2,z2);
		vert[3] = new Vector3(x3,y3,z3);
	}

	// 四角描画
	void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3, int flg,
		Color col0, Color col1, Color col2, Color col3){

		// 3D quad with corners taken as given: no clipping and no draw_pofs.
		set_vert(req_vert[req_cnt], ver0.x,ver0.y,ver0.z, ver1.x,ver1.y,ver1.z,
							    ver2.x,ver2.y,ver2.z, ver3.x,ver3.y,ver3.z);

		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt]  = flg | 0;
		req_cnt++;
	}

	// 三角形描画
	void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2, int flg, Color col0, Color col1, Color col2){
		
		// Unlike the 2D version, flg is not translated from SPR_BLEND_ADD.
		set_vert(req_vert[req_cnt], ver0.x,ver0.y,ver0.z, ver1.x,ver1.y,ver1.z,
					            ver2.x,ver2.y,ver2.z, 0,0,0);

		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt]  = flg | 0;
		req_cnt++;
	}

	 /// <summary>
	 /// Keeps on-screen thickness h constant: projects both ends to screen pixels, builds the
	 /// rotated quad as the 2D drawLine does, then unprojects the corners.
	 /// </summary>
	 void drawLine(Vector3 ver0, Vector3 ver1, Color col0, Color col1, float h){

		ver0 = (gcam.GetComponent<Camera>().WorldToViewportPoint(ver0));
		ver1 = (gcam.GetComponent<Camera>().WorldToViewportPoint(ver1));

		float x0 = ver0.x * screen_width;
		// Viewport y is flipped into top-down pixels; e.g. viewport (0.5, 0.25) on a 960x640
		// screen gives (480, 480).
		float y0 = (1f - ver0.y) * screen_height;
		float x1 = ver1.x * screen_width;
		float y1 = (1f - ver1.y) * screen_height;

		// Unlike the 2D version, x moves by -0.5, y by the full h/2, and the length is padded by 1
		// instead of 1.4.
		x0 -= 0.5f;
		x1 -= 0.5f;

		y0 -= h/2f;
		y1 -= h/2f;

		float w = (float)Math.Sqrt( (x1-x0) * (x1-x0) + (y1-y0) * (y1-y0) );
		w += 1f;

		float r = x0 + w;
		float b = y0 + h;

		float roll = (float)(Math.Atan2(y0-y1, x1-x0) / (Math.PI/180.0));
		set_vert(req_vert[req_cnt], x0,y0, r,y0, r,b, x0,b);
		if(roll != 0)
			roll_vert(req_vert[req_cnt], roll, x0 + 0.5f, y0 + h/2f);

		// Start corners (0, 3) take ver0's depth and end corners (1, 2) take ver1's, so the quad
		// follows the line in depth.
		req_vert[req_cnt][0] = (gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][0].x / screen_width,(1f - req_vert[req_cnt][0].y / screen_height), ver0.z)));
		req_vert[req_cnt][1] = (gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][1].x / screen_width,(1f - req_vert[req_cnt][1].y / screen_height), ver1.z)));
		req_vert[req_cnt][2] = (gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][2].x / screen_width,(1f - req_vert[req_cnt][2].y / screen_height), ver1.z)));
		req_vert[req_cnt][3] = (gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][3].x / screen_width,(1f - req_vert[req_cnt][3].y / screen_height), ver0.z)));

		// col0 colours the start of the line and col1 the end.
		req_col[req_cnt][0] = req_col[req_cnt][3]  = col0;
		req_col[req_cnt][1] = req_col[req_cnt][2]  = col1;

		req_vcnt[req_cnt] = 4;
		// Flags are always 0 here.
		req_flg[req_cnt]  = 0;
		req_cnt++;
	}


	// 3dリクエスト登録
	void g3d_req(GameObject gobj){

		// Puts the object and every transform under it on cam_layer and sets each material's
		// renderQueue to g3d_req_cnt, which then rises so later registrations draw later. Null
		// does nothing and leaves the counter unchanged.
		if(gobj != null){
			gobj.layer = cam_layer;

			int j;
			
			Transform[] tr_tbl =  gobj.GetComponentsInChildren<Transform>();
			for (var cnt=0; cnt<tr_tbl.Length; cnt++) {
				tr_tbl[cnt].gameObject.layer = cam_layer;
			}

			Renderer[] r_tbl =  gobj.GetComponentsInChildren<Renderer>();

			for (var cnt=0; cnt<r_tbl.Length; cnt++) {
				for(j = 0; j < r_tbl[cnt].materials.Length; j++){
					r_tbl[cnt].materials[j].renderQueue = g3d_req_cnt;
				}
							
			}
			g3d_req_cnt++;
		}
	}

	// 3dリクエスト削除
	void g3d_del_req(GameObject gobj){
		// Moves the tree to layer 20 and every material's renderQueue to 200; g3d_req_cnt is not
		// decremented.
		if(gobj != null){
		
			gobj.layer = 20;
		
			int j;

			Transform[] tr_tbl =  gobj.GetComponentsInChildren<Transform>();
			for (var cnt=0; cnt<tr_tbl.Length; cnt++) {
				tr_tbl[cnt].gameObject.layer = 20;
			}

			Renderer[] r_tbl =  gobj.GetComponentsInChildren<Renderer>();

			for (var cnt=0; cnt<r_tbl.Length; cnt++) {
				for(j = 0; j < r_tbl[cnt].materials.Length; j++){
					r_tbl[cnt].materials[j].renderQueue = 200;
				}
							
			}
		
		}
	}

	// against相当
	void g3d_col_set_chr(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs){

		// An empty ren_name makes the sub call tint the whole object through g3d_col_set.
		g3d_col_set_chr_sub(app, chr_idx, r,g,b,a,max_ofs, -1, "");
	}

	// against相当
	void g3d_col_set_chr_sub(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs, int hako_idx, string ren_name){
		// Tints one battle character and, when max_ofs is 0, also handles its shadow and
		// visibility.
		int		gobj_idx, shadow_idx;
		int		area_idx;
		float		tmp_a;
		tmp_a = a;

		area_idx = btl_area_chr_get(app, chr_idx);
		// Indices below 6+max_ofs take the object index from scr_hensu[1050+chr_idx]; others use 9
		// plus the area index past btl_ply_max, e.g. area 5 with btl_ply_max 4 gives 10.
		if (chr_idx < 6 + max_ofs) {
			gobj_idx   = app.scr_hensu[1050 + chr_idx];
			// The colour is the keep_btl_field row of the ambient table times r, g, b, a; a
			// non-empty ren_name goes to g3d_col_set2 with that name.
			if (ren_name == "")
				g3d_col_set(gobj_idx, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a));
			else
				g3d_col_set2(gobj_idx, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a), ren_name);
		} else {
			gobj_idx   = 9 + (area_idx - app.btl_ply_max);
			if (ren_name == "")
				g3d_col_set(gobj_idx, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a));
			else
				g3d_col_set2(gobj_idx, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a), ren_name);
		}

		// Shadows are tinted only when max_ofs is 0 and shadow_use_flg is false: white with alpha
		// a*0.7 (a=1 gives 0.7), without the ambient table.
		if (max_ofs == 0 && app.shadow_use_flg == false){
			// Shadow indices follow the body's: 118 plus the scr_hensu value, or 126 plus the area
			// offset.
			if (chr_idx < 6 + max_ofs) {
				shadow_idx = 118 + app.scr_hensu[1050 + chr_idx];
			} else {
				shadow_idx = 126 + (area_idx - app.btl_ply_max);
			}
			g3d_col_set(shadow_idx, new Color(1, 1, 1, a * 0.7f));
		}
		/*----------------------------------------
		    透明時は画面外へ退避、表示再開で位置を戻す
		*----------------------------------------*/
		if (max_ofs == 0) {
			// Alpha exactly 0 sets y to -7 on every call; a non-zero alpha restores y only when
			// this area's stored alpha was 0, so ongoing fades keep their position.
			if (tmp_a == 0.0f) {
				if (GSYS.cobj_data_obj[gobj_idx] != null){
					Vector3 tmp_pos = GSYS.cobj_data_obj[gobj_idx].transform.position;
					tmp_pos.y = -7.0f;
					GSYS.cobj_data_obj[gobj_idx].transform.position = tmp_pos;
				}
			} else if (app.btl_chr_alpha_now[area_idx] == 0.0f && tmp_a != 0.0f) {
				if (GSYS.cobj_data_obj[gobj_idx] != null){
					Vector3 tmp_pos1 = GSYS.cobj_data_obj[gobj_idx].transform.position;
					// Player areas (below btl_ply_max) return to y=0; enemies take y from
					// emy_pos_get with their area value minus 6.
					if (area_idx < app.btl_ply_max)
						tmp_pos1.y = 0.0f;
					else
						tmp_pos1.y =((emy_pos_get(app, area_idx, app.btl_chr_area[area_idx] - 6, 1)));
				
					GSYS.cobj_data_obj[gobj_idx].transform.position = tmp_pos1;
				}
			}
			// Stores the alpha so the next call can detect a change from 0.
			app.btl_chr_alpha_now[area_idx] = tmp_a;
		}
	}


	/// <summary>
	/// Passes the object at gobj_idx in GSYS.cobj_data_obj to g3d_col_set_sub.
	/// </summary>
	void g3d_col_set(int gobj_idx, Color col){
	
		g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx], col);
	}
}
