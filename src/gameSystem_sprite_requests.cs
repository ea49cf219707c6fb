/*
 * Turns game draw requests into drawImage calls, loads and frees the textures behind them, and
 * supplies helpers for text, padded numbers, little-endian buffers and bundle paths. Sprite
 * positions are doubled when draw_pos_bai_flg is set and then shifted by
 * shared_data.sys_2d_ofs_x/y, while cut rectangles are doubled separately under draw_cut_bai_flg.
 * The pattern loaders fill app.all_idx and app.all_ptn, which draw_ptn_sub2 later reads to turn a
 * pattern number into an image slot and cut rectangle. sjis_tbl_set must fill the uni table before
 * sjis_to_unicode can return any characters. The end dialog and the capture and startup-screen
 * routines run once per frame and keep their state in shared flags such as game_end_flg.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.Linq;

public partial class gameSystem
{
	/// <summary>
	/// Texture slots. FontReq hands out slots 61 to 196, image_set_tbl loads into slot 61+idx, and
	/// slot 197 holds the screen capture.
	/// </summary>
	public Texture2D[] tex_tbl = new Texture2D[200];
	public float[] layer_zoom={0.4f,0.5f,0.6666666f,1,2,0.5859375f,1};	// cam_layer 1～6 (g2d_init で1に)
	/// <summary>
	/// Keys are Shift-JIS codes stored as int, with one byte or two bytes combined as
	/// first&lt;&lt;8|second. Values are chars. sjis_to_unicode looks up the same int form.
	/// </summary>
	Hashtable uni = new Hashtable();	// Shift-JIS → Unicode
	/// <summary>
	/// NumKeta prefixes this to a number and cuts from the left to get right-padded output.
	/// </summary>
	public string nums = "0123456789";
	byte touch_mode=0;
	/// <summary>
	/// Indexed by image slot. The PNG pattern loader sets an entry to 1 whether or not the texture
	/// was created.
	/// </summary>
	sbyte[] img_load_type = new sbyte[256];	// all_imgと同数
	/// <summary>
	/// Japanese texture names. Both this table and e_texture_tbl hold 64 names, and the chosen one
	/// is read at the same index, so an entry added to one needs a partner at the same position in
	/// the other.
	/// </summary>
	string[] texture_tbl={
"inter",
"font",
"seiyu",
"gray",
"gaze_l",
"gaze_r",
"se_font",
"battle_shadow",
"battle_max",
"battle_name",
"battle_resu",
"system_obj",
"info_board",
"kakifuda",
"gazou",
"log_all",
"bou",
"bgyou",
"walk_talk",
"etsuran_img",
"sikaku",
"logo",
"kanzen",
"guide_mark",
"epllogue",
"mansion_chara_shrink",
"tanteidokoro",
"end_flavour",
"present_button",
"e_result_logo",
"mansion_mini",
"sonota",
"fudaura",
"akarui_jikan",
"kakushi",
"minimap",
"warp",
"icon_msk",
"saymsg",
"sys_icon",
"energy",
"fudalogo",
"touch_btn",
"title",
"bar",
"mansionmap",
"akegata",
"epilogue",
"sys_busy",
"sys_excla",
"sys_warning",
"bar_item",
"results",
"results_story",
"option",
"t_sonota",
"warning",
"sonota",
"battle",
"shopping",
"gm_over",
"kakushi",
"epilogue",
"myroom_present"
	};
	string[] e_texture_tbl={
"inter_e","font_e","seiyu","gray","gaze_l",
"gaze_r","se_font","battle_shadow_e","battle_max_e","battle_name_e",	
"battle_resu_e","system_obj_e","info_board_e","kakifuda_e","gazou_e","pik_log",	
"bou_e","bgyou_e",	"walk_talk_e","etsuran_img_e","sikaku",	
"logo_e","kanzen_e","guide_mark","epllogue_e","mansion_chara_shrink_e",
"tanteidokoro_e",	"end_flavour_e","present_button_e","e_result_logo","mansion_mini_e",	
"sonota_e","fudaura_e","akarui_jikan","kakushi_e","minimap_e",
"warp_e","icon_msk","saymsg","sys_icon",	"energy_e",	
"fudalogo_e","touch_btn_e",	"title_e","bar_e","mansionmap_e",
"akegata_e","epilogue_img","sys_busy","sys_excla","sys_warning",
"bar_item_e","results_e","results_story_e","option_e","t_sonota_e",
"warning_e", "sonota_e", "battle_e", "shopping_e", "gm_over_e",
"kakushi_e", "epilogue_e", "myroom_present_e"
	};
	// data01～data17.binに入っているファイル名 (@は部分一致)。登録なしはResourcesから読む
	string[][] data_in_bundle_tbl = {
		new string[0], new string[0], new string[0], new string[0], new string[0], new string[0], new string[0], new string[0], new string[0],
		new string[0], new string[0], new string[0], new string[0], new string[0], new string[0], new string[0], new string[0],
	};
	/// <summary>
	/// NumKeta adds entry keta to a number so its decimal string has keta+1 digits, then drops the
	/// leading 1 to leave zero padding.
	/// </summary>
	public static int[] num_keta_tbl = { 0, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };	// 桁数分の10の累乗

    /// <summary>
    /// Zoom, alpha and rgb_alpha are percentages, where 100 means unchanged. A no of -1 draws
    /// nothing, and a cutx of -1 uses the whole texture. The rotation pivot passed on is the centre
    /// of the cut, sizex/2 and sizey/2, taken after any doubling.
    /// </summary>
    void SprReqSub(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,int zoomx,int zoomy,int turn,int pri,int flg,int alpha,int rgb_alpha)
	{
		if (draw_pos_bai_flg != 0)		{
			x*=2;y*=2;
		}
		// The offset is added after the doubling, so it is never scaled.
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		if (no!=-1){
			if (cutx==-1) {
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if (draw_cut_bai_flg!=0) {
				cutx*=2;
				cuty*=2;
				sizex*=2;
				sizey*=2;
				cenx*=2;
				ceny*=2;
			}
			Color col;
			float alpha_f=1.0f,rgb_f=1.0f;
			float cr=rgb_f;
			float cg=rgb_f;
			float cb=rgb_f;
			// rgb_alpha sets the same level on all three channels, so 50 gives grey 0.5 multiplied
			// into the sprite.
			if (rgb_alpha!=100) {
				float pal=(float)rgb_alpha/100.0f;
				cr=pal;
				cg=pal;
				cb=pal;
			}
			if (alpha!=100) {
				alpha_f=(float)alpha/100.0f;
			}
			// Flag 4096 becomes KEY_DIR_2 for drawImage. Flag 8192 darkens the colour to 0.3 and
			// is passed on unchanged. Every other flag is cleared to 0.
			if (flg==4096) {
				flg=KEY_DIR_2;
			} else if (flg==8192) {
				float pal=0.3f;
				cr=pal;
				cg=pal;
				cb=pal;
			} else {
				flg=0;
			}
			col=new Color(cr,cg,cb,alpha_f);
			drawImage(no,x,y,cutx,cuty,sizex,sizey,(float)zoomx/100.0f,(float)zoomy/100.0f,turn,sizex/2,sizey/2,
				col,col,col,col,flg,shared_data.sprite_hanten_flg);
		}
	}
	
	/// <summary>
	/// Same as SprReqSub, but zoom is a float factor that is passed through directly, so 1.0 is
	/// unchanged rather than 100.
	/// </summary>
	void SprReqSubF(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,float zoomx,float zoomy,int turn,
		int pri,int flg,int alpha,int rgb_alpha)
	{
		if (draw_pos_bai_flg!=0) {
			x*=2; y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		
		if (no!=-1){
			if (cutx==-1) {
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if (draw_cut_bai_flg!=0) {
				cutx*=2;
				cuty*=2;
				sizex*=2;
				sizey*=2;
				cenx*=2;
				ceny*=2;
			}
			Color col;
			float alpha_f=1.0f,rgb_f=1.0f;
			float cr=rgb_f;
			float cg=rgb_f;
			float cb=rgb_f;
			if (rgb_alpha!=100) {
				float pal=(float)rgb_alpha/100.0f;
				cr=pal;
				cg=pal;
				cb=pal;
			}
			// Here the flag cases are only checked when alpha is 100. With any other alpha, flg
			// reaches drawImage as given.
			if (alpha!=100) {
				alpha_f=(float)alpha/100.0f;
			} else if (flg==4096) {
				flg=KEY_DIR_2;
			} else if (flg==8192) {
				float pal=0.3f;
				cr=pal;
				cg=pal;
				cb=pal;
			} else {
				flg=0;
			}
			col=new Color(cr,cg,cb,alpha_f);
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx,zoomy,turn,sizex/2,sizey/2,col,col,col,col,flg,
				shared_data.sprite_hanten_flg);
		}
	}
	
	/// <summary>
	/// The colour comes from a packed integer instead of a grey percentage. Bits 8–15 give green
	/// and bits 0–7 give blue, each divided by 255, so 0x00ff00 gives cg=1.0 and cb=0.0.
	/// </summary>
	void SprReqSubRGB(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,float zoomx,float zoomy,int turn,
		int pri,int flg,int alpha,int rgb)
	{
		if (draw_pos_bai_flg!=0) {
			x*=2; y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		
		if (no!=-1){
			if (cutx==-1) {
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if (draw_cut_bai_flg!=0) {
				cutx*=2;
				cuty*=2;
				sizex*=2;
				sizey*=2;
				cenx*=2;
				ceny*=2;
			}
			Color col;
			float alpha_f=1.0f;
			// Red is taken from the byte at shift KEY_DIR_2.
			float cr=(float)(rgb>>KEY_DIR_2&0xff)/255.0f;
			float cg=(float)(rgb>>8&0xff)/255.0f;
			float cb=(float)(rgb&0xff)/255.0f;
			if (alpha!=100) {
				alpha_f=(float)alpha/100.0f;
			} else if (flg==4096) {
				flg=KEY_DIR_2;
			} else {
				flg=0;
			}
			col=new Color(cr,cg,cb,alpha_f);
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx,zoomy,turn,sizex/2,sizey/2,col,col,col,col,flg,
				shared_data.sprite_hanten_flg);
		}
	}
	
	/// <summary>
	/// col1 goes to the first two colour arguments of drawImage and col2 to the last two, so the
	/// sprite blends from alpha/rgb_alpha to alpha2/rgb_alpha2.
	/// </summary>
	void SprReqSubGrad(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,int zoomx,int zoomy,int turn,
		int pri,int flg,int alpha,int alpha2,int rgb_alpha,int rgb_alpha2)
	{
		if (draw_pos_bai_flg!=0) {
			x*=2; y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		
		if (no!=-1){
			if (cutx==-1) {
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if (draw_cut_bai_flg!=0) {
				cutx*=2;
				cuty*=2;
				sizex*=2;
				sizey*=2;
				cenx*=2;
				ceny*=2;
			}
			Color col1,col2;
			float alpha_f=1.0f,alpha_f2=1.0f,rgb_f=1.0f;
			float cr1=rgb_f;
			float cg1=rgb_f;
			float cb1=rgb_f;
			float cr2=rgb_f;
			float cg2=rgb_f;
			float cb2=rgb_f;
			if (rgb_alpha!=100) {
				float pal=(float)rgb_alpha/100.0f;
				cr1=pal;
				cg1=pal;
				cb1=pal;
			}
			if (rgb_alpha2!=100) {
				float pal=(float)rgb_alpha2/100.0f;
				cr2=pal;
				cg2=pal;
				cb2=pal;
			}
			// alpha2 is only applied when alpha is not 100. With alpha 100, the second colour
			// stays fully opaque whatever alpha2 holds. For example, alpha 50 with alpha2 0 fades
			// from 0.5 to 0.
			if (alpha!=100) {
				alpha_f=(float)alpha/100.0f;
				alpha_f2=(float)alpha2/100.0f;
				
			} else if (flg==4096) {
				flg=KEY_DIR_2;
			} else if (flg==8192) {
				float pal=0.3f;
				cr1=pal;
				cg1=pal;
				cb1=pal;
				cr2=pal;
				cg2=pal;
				cb2=pal;
			} else {
				flg=0;
			}
			col1=new Color(cr1,cg1,cb1,alpha_f);
			col2=new Color(cr2,cg2,cb2,alpha_f2);
			drawImage(no,x,y,cutx,cuty,sizex,sizey,(float)zoomx/100.0f,(float)zoomy/100.0f,turn,sizex/2,sizey/2,
				col1,col1,col2,col2,flg,shared_data.sprite_hanten_flg);
		}
	}
	
	/// <summary>
	/// num is an index into shared_data.all_img, and an entry of -1 means nothing is loaded there.
	/// The low two bits of gameLibWork.trans_mode choose a quarter turn: 2 gives 180 degrees about
	/// (sx/2, sy/2). With no turn, the pivot is (0,0).
	/// </summary>
	void IdrawImageNumCut(int num,int x,int y,int px,int py,int sx,int sy)
	{
		int i1,cx,cy;
		float scale=1.0f;
		if (draw_pos_bai_flg!=0) {
			x*=2; y*=2;
		}
		if (draw_cut_bai_flg!=0) {
			px*=2;py*=2;
			sx*=2;sy*=2;
		}
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		cx=cy=0;
		i1=gameLibWork.trans_mode&3;
		if (i1!=0) {
			i1*=90;
			cx=sx/2;
			cy=sy/2;
		}
		if (shared_data.all_img[num]!=-1){
			Color col=new Color(1.0f,1.0f,1.0f,1.0f);
			if (chr_draw_scale_half_flg!=0) {
				scale=0.5f;
			}
			drawImage(shared_data.all_img[num],x,y,px,py,sx,sy,scale,scale,i1,cx,cy,col,col,col,col,0,
				shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// Frees the slot, reads the file, and optionally overlays palette data from "set_" plus
	/// 9999+pal as three or more digits (a sum of 12 gives "set_012"). The bytes are copied in
	/// starting at offset KEY_DIR_27, and pal equal to KEY_ALL_WORK_IDX skips the overlay. Any
	/// exception is swallowed, leaving whatever state was reached.
	/// </summary>
	void java_image_ptn_set_file(gameSystem.GameLib app,string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		int j,i,k,n;
		int efe_pos=shared_data.cut_cen_idx;
		try {
			Iimage_free(imgIdx);
			byte[] dat=sysFile.fread_buff(file,out n,japan);
			if (n>0) {
				if (pal!=KEY_ALL_WORK_IDX) {
					string file2=string.Format("set_{0:D3}",9999+pal);
					byte[] dat2=sysFile.fread_buff(file2,out i,japan);
					if (i>0) {
						for (j = 0; j < i; j++) {
							dat[KEY_DIR_27 + j] = dat2[j];
						}
					}
				}
				shared_data.all_img[imgIdx] = makeTexture(imgIdx, dat, 1);
				// Patterns are registered only when the texture was created and ptnIdx is not -1
				// and below 1563. ptnIdx is the first pattern number, and its four rectangle
				// values start at all_ptn[ptnIdx*4].
				if (shared_data.all_img[imgIdx]!=-1 && ptnTbl!=null && ptnIdx!=-1 && ptnIdx<1563) {
					k = ptnIdx;
					i = ptnIdx * 4;
					n = ptnTbl.Length;
					for (j = 0; j < n; j++) {
						// With cen_flg, ptnTbl is read in groups of six: four cut values and two
						// centre values. The centre values are halved into efe_tex_center,
						// starting at shared_data.cut_cen_idx, which is not advanced here. Without
						// cen_flg, groups are four. For example, ptnIdx 10 with 8 shorts and no
						// cen_flg sets all_idx[10] and all_idx[11] and fills all_ptn[40..47].
						if (cen_flg!=0) {
							if (j % 6 == 0) {
								app.all_idx[k++] = (sbyte)imgIdx;
							}
							if (j % 6 < 4) {
								app.all_ptn[i++] = ptnTbl[j];
							} else {
								shared_data.efe_tex_center[efe_pos++] = (short)(ptnTbl[j] / 2);
							}
						} else {
							if (j % 4 == 0) {
								app.all_idx[k++] = (sbyte)imgIdx;
							}
							app.all_ptn[i++] = ptnTbl[j];
						}
					}
				}
			}
		} catch (Exception) {
		}
	}
	
	/// <summary>
	/// PNG variant of the loader above with the same pattern registration. Outside Japanese mode,
	/// names starting with "set" first try an "e"-prefixed file and fall back to the plain name if
	/// that fails.
	/// </summary>
	void java_image_ptn_set_file_png(gameSystem.GameLib app,string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		int j,i,k,n;
		int efe_pos=shared_data.cut_cen_idx;
		try {
			Iimage_free(imgIdx);
			if (!japan) {
				if (file.IndexOf("set") == 0) {
					shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, "e" + file, 1);
					if (shared_data.all_img[imgIdx] == -1) {
						shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
					}
				} else {
					shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
				}
			} else {
				shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
			}
			img_load_type[imgIdx] = 1;
			if (shared_data.all_img[imgIdx]!=-1 && ptnTbl!=null && ptnIdx!=-1 && ptnIdx<1563) {
				k = ptnIdx;
				i = ptnIdx * 4;
				n = ptnTbl.Length;
				for (j = 0; j < n; j++) {
					if (cen_flg!=0) {
						if (j % 6 == 0) {
							app.all_idx[k++] = (sbyte)imgIdx;
						}
						if (j % 6 < 4) {
							app.all_ptn[i++] = ptnTbl[j];
						} else {
							shared_data.efe_tex_center[efe_pos++] = (short)(ptnTbl[j] / 2);
						}
					} else {
						if (j % 4 == 0) {
							app.all_idx[k++] = (sbyte)imgIdx;
						}
						app.all_ptn[i++] = ptnTbl[j];
					}
				}
			}
		} catch (Exception) {
		}
	}
	
	/// <summary>
	/// Picks the storage root by storage_mode (1 means sdcard_path, otherwise mem_path). It returns
	/// the bundle whose list holds fname, named data plus the list index plus one in two digits, so
	/// list 0 gives "data01.bin". An entry starting with '@' matches any fname containing the rest
	/// of it, but never a name containing "png". No match returns null.
	/// </summary>
	public string get_data_bundle_name(string fname)
	{
		int i,j;
		string top_path="";
		if (storage_mode==1) {
			top_path=sdcard_path;
		} else {
			top_path=mem_path;
		}
		for (i=0;i<data_in_bundle_tbl.Length;i++) {
			for (j=0;j<data_in_bundle_tbl[i].Length;j++) {
				if (data_in_bundle_tbl[i][j]==fname) {
					return ""+top_path+string.Format("{0}{1:D2}.bin","data",1+i);
				} else if (data_in_bundle_tbl[i][j][0]=='@' && fname.IndexOf("png")<0 && fname.IndexOf(data_in_bundle_tbl[i][j].Substring(1))>=0) {
					return ""+top_path+string.Format("{0}{1:D2}.bin","data",1+i);
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The BGM bundle is number 0, i.e. "data00.bin", under the same storage root rule.
	/// </summary>
	public string get_bgm_bundle_name()
	{
		string part1="",part2;
		part2=string.Format("{0}{1:D2}.bin","data",0);
		if (storage_mode==1) {
			part1=sdcard_path;
		} else {
			part1=mem_path;
		}
		return part1+part2;
	}
		
	public string get_se_bundle_name()
	{
		string part1="",part2;
		part2=string.Format("{0}{1:D2}.bin","data",KEY_DIR_5);
		if (storage_mode==1) {
			part1=sdcard_path;
		} else {
			part1=mem_path;
		}
		return part1+part2;
	}

	public string get_bvoice_bundle_name()
	{
		string part1="",part2;
		part2=string.Format("{0}{1:D2}.bin","data",KEY_DIR_4);
		if (storage_mode==1) {
			part1=sdcard_path;
		} else {
			part1=mem_path;
		}
		return part1+part2;
	}
	
	void vib_set()
	{
		// Setting the counter to 1 requests a vibration.
		gameLibWork.vib_cnt=1;
	}
	
	bool drawAtPointMapBuff_Write_id_init()
	{
		return true;
	}
	
	void drawAtPointMapBuff_Write_id_end()
	{
	}
	
	void SprReqSort(int st,int ed)
	{
	}
	
	void SprReqTrans(int st,int ed,int mode)
	{
	}
	
	/// <summary>
	/// keta below 10 pads str with leading spaces up to keta characters. For keta 10 or more,
	/// keta%10 is used and spaces are added on the right. For example, "ab" with 5 gives "   ab"
	/// and with 15 gives "ab   ". A longer string is returned unchanged.
	/// </summary>
	string StrKeta(GameLib app,string str,int keta)
	{
		int i=0;
		int add_mode=0;
		if (keta>=10) {
			add_mode=1;
			keta%=10;
		}
		for (i=str.Length;i<keta;i++) {
			if (add_mode!=0) {
				str+=" ";
			} else {
				str=" "+str;
			}
		}
		return str;
	}
	
	/// <summary>
	/// For keta below 10, the value is zero-padded to keta digits: 42 with keta 5 is 100042 minus
	/// its first character, giving "00042". For a negative number, one digit goes to the sign: -42
	/// with keta 5 becomes 10042, giving "-0042". keta 0 returns the plain number.
	/// </summary>
	string NumKeta(GameLib app,int num,int keta)
	{
		int add_mode=0;
		string str;
		if (keta>=10) {
			add_mode=1;
			keta%=10;
		}
		if (add_mode==0) {
			if (num<0) {
				num*=-1;
				keta--;
				str=""+(num+num_keta_tbl[keta]);
				str="-"+str.Substring(1);
			} else {
				str=""+(num+num_keta_tbl[keta]);
				if (keta!=0) {
					str=str.Substring(1);
				}
			}
		} else {
			if (num<0) {
				keta--;
			}
			
			// Right-aligned mode: the number is appended to the digit string and the result keeps
			// everything from index 9-keta on.
			str=nums+num;
			str=str.Substring(9-keta);
		}
		
		return str;
	}
	
	void key_make(GameLib app)
	{
	}

	/// <summary>
	/// Applies the same doubling and 2D offset as the sprite requests before calling the
	/// three-argument drawString. pri and buff_mode are not passed on.
	/// </summary>
	void drawString(string str,int x,int y,int pri,int buff_mode)
	{
		if (draw_pos_bai_flg != 0) {
			x*=2;y*=2;
		}
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		drawString(str,x,y);
	}
	
	/// <summary>
	/// Chooses the name by language and loads it as a PNG into texture slot 61+idx, storing the
	/// handle in sys_tex_font[idx]. Only index KEY_DIR_1 gets "1" appended to its name.
	/// </summary>
	public void image_set_tbl(int idx) {
		string fname;
		if (japan) {
			fname=texture_tbl[idx];
		} else {
			fname=e_texture_tbl[idx];
		}
		if (idx == KEY_DIR_1) {
			fname+="1";
		}

		shared_data.sys_tex_font[idx]=makeTexture_png(61+idx,fname,1);
	}

	void app_image_load()
	{
		int i;
		// The loop stops before KEY_DIR_1, so that entry, which init_start_draw uses, has to be
		// loaded by a separate image_set_tbl call.
		for (i=0;i<KEY_DIR_1;i++) {
			image_set_tbl(i);
		}
	}

	void app_image_delate(GameLib app)
	{
		int i;
		for (i=0;i<KEY_DIR_1;i++) {
			// Each handle is reset to -1 after deletion, and a resource unload is requested.
			deleteTexture2(shared_data.sys_tex_font[i]);
			shared_data.sys_tex_font[i]=-1;
			GSYS.res_unload_req_flg=1;
		}
	}

	/// <summary>
	/// Returns -1 when slots 61 to 196 are all taken. The search stops before slot 197, which
	/// screen_capture uses.
	/// </summary>
	int FontReq(int idx)
	{
		int i,r=-1;
		for (i=61;i<197;i++) {
			if (tex_tbl[i]==null) {
				break;
			}
		}
		if (i<197) {
			if (japan) {
				r=makeTexture(i,texture_tbl[idx],1);
			} else {
				r=makeTexture(i,e_texture_tbl[idx],1);
			}
		}
		return r;
	}

	void FontFree(int no)
	{
		deleteTexture(no);
	}
	
	/// <summary>
	/// alpha_flg 1 draws at alpha KEY_DIR_ANA_ALL, and alpha_flg 2 sets flag 4096, which SprReqSub
	/// turns into KEY_DIR_2. Mirroring is switched on only for this draw and is then set back to 0,
	/// not to its earlier value.
	/// </summary>
	void drawTex3D_old(GameLib _p_app,int img_idx,int x,int y,int z,int alpha_flg,int size,int ang,int hanten,int pri)
	{
		int idx=img_idx*4;
		int ptn=_p_app.all_idx[img_idx];
		int alpha=100;
		int flg=0;
		if (alpha_flg==1) {
			alpha=KEY_DIR_ANA_ALL;
		}
		if (alpha_flg==2) {
			flg=4096;
		}
		if (hanten!=0) {
			shared_data.sprite_hanten_flg=1;
		}
		draw_ptn_sub2(_p_app,img_idx,x,y,size,size,flg,alpha,100,0,0,0,0,ang,pri);
		if (hanten!=0) {
			shared_data.sprite_hanten_flg=0;
		}
	}
	/// <summary>
	/// all_idx[ptn] gives the image slot, and all_ptn[ptn*4..ptn*4+3] give the cut x, y, width and
	/// height, with the of* values added. For example, ptn 10 reads all_ptn[40..43]. Zoom is in
	/// percent.
	/// </summary>
	void draw_ptn_sub2(	GameLib _p_app,int ptn,int x,int y,	int zoomx,int zoomy,
		int flg,int alpha,int rgb_alpha,int ofx,int ofy,int ofw,int ofh,int deg,int pri)
	{
		int i1=ptn*4;
		int ptn2=_p_app.all_idx[ptn];
		if (shared_data.all_img[ptn2]!=-1) {
			int xadd=1;
			int sx=_p_app.all_ptn[i1]+ofx,sy=_p_app.all_ptn[i1+1]+ofy;
			int sw=_p_app.all_ptn[i1+2]+ofw,sh=_p_app.all_ptn[i1+3]+ofh;
			SprReqSub(shared_data.all_img[ptn2],x,y,sx,sy,	sw,sh,0,0,
				zoomx*xadd,zoomy*xadd,deg,pri,flg,alpha,rgb_alpha);
		}
	}
	/// <summary>
	/// Float-zoom twin of draw_ptn_sub2; zoom 1.0 is unchanged.
	/// </summary>
	void draw_ptn_sub2f(GameLib _p_app,int ptn,int x,int y,	float zoomx,float zoomy,
		int flg,int alpha,int rgb_alpha,int ofx,int ofy,int ofw,int ofh,int deg,int pri)
	{
		int i1=ptn*4;
		int ptn2=_p_app.all_idx[ptn];
		if (shared_data.all_img[ptn2]!=-1) {
			int xadd=1;
			int sx=_p_app.all_ptn[i1]+ofx,sy=_p_app.all_ptn[i1+1]+ofy;
			int sw=_p_app.all_ptn[i1+2]+ofw,sh=_p_app.all_ptn[i1+3]+ofh;
			SprReqSubF(shared_data.all_img[ptn2],x,y,sx,sy,	sw,sh,0,0,
				zoomx,zoomy,deg,pri,flg,alpha,rgb_alpha);
		}
	}

	/// <summary>
	/// Fills a rounded rectangle whose corner arcs are as large as the box, giving an ellipse.
	/// x=100 with rx=20 spans 80 to 120.
	/// </summary>
	void _fillCircle(int x,int y,int rx,int ry)
	{
		fillRoundRect(x-rx,y-ry,rx*2,ry*2,rx*2,ry*2);
	}
	
	/// <summary>
	/// Only alpha modes 0 and 1 draw, using polygon mode 1 or 2. Any other mode draws nothing.
	/// </summary>
	void drawCircleHalf(int rx,int ry,int cen_x,int cen_y,int z,int color,int fast_angle,int angle_max)
	{
		if (shared_data.alpha_mode==0) {
			drawCirclePoly(rx,ry,cen_x,cen_y,z,color,fast_angle,angle_max,1);
		} else if (shared_data.alpha_mode==1) {
			drawCirclePoly(rx,ry,cen_x,cen_y,z,color,fast_angle,angle_max,2);
		}
	}
	
	/// <summary>
	/// Unlike sprite positions, the width and height are doubled too. The colour is req_col2.
	/// </summary>
	void drawRect(float x,float y,float w,float h)
	{
		if (draw_pos_bai_flg != 0) {
			x*=2;y*=2;
			w*=2;h*=2;
		}
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		drawRect(x,y,w,h,req_col2);
	}
	
	/// <summary>
	/// Reads a little-endian 16-bit value: bytes 0x34, 0x12 give 0x1234.
	/// </summary>
	short get_s_data_buff(byte[] buff,int pos)
	{
		short re;
		re=(short)((buff[pos]&0xff)+(buff[pos+1]<<8));
		return re;
	}
	
	/// <summary>
	/// Writes the low 16 bits of data low byte first, the reverse of get_s_data_buff.
	/// </summary>
	void set_s_data_buff(int data,byte[] buff,int pos)
	{
		int i;
		for (i=0;i<2;i++) {
			buff[pos+i]=(byte)(data>>i*8&0xff);
		}
	}
	
	/// <summary>
	/// Reads a little-endian 32-bit value: 0x78, 0x56, 0x34, 0x12 give 0x12345678. The top byte's
	/// sign carries into the result.
	/// </summary>
	int get_i_data_buff(byte[] buff,int pos)
	{
		int re;
		re=(buff[pos]&0xff)+((buff[pos+1]&0xff)<<8)|(buff[pos+2]&0xff)<<16|buff[pos+3]<<24;
		return re;
	}
	
	/// <summary>
	/// Writes all four bytes low first, matching get_i_data_buff.
	/// </summary>
	void set_i_data_buff(int data,byte[] buff,int pos)
	{
		int i;
		for (i=0;i<4;i++) {
			buff[pos+i]=(byte)(data>>i*8&0xff);
		}
	}
	
	/// <summary>
	/// 180 degrees gives π.
	/// </summary>
	float toRadians(float f)
	{
		return (float)(f*Math.PI/180d);
	}
	int j_abs(int num) {
		if (num<0) {
			num*=-1;
		}
		return num;
	}
	
	/// <summary>
	/// Parses the "sjis" file into uni. Tokens are separated by tab, LF or KEY_DIR_SC_DN and parsed
	/// in base KEY_DIR_2. They alternate as code and character, and each pair is added as one
	/// entry. Hashtable.Add throws on a duplicate code, so the method must be run only once per
	/// table.
	/// </summary>
	public void sjis_tbl_set()
	{
		int i,st=0,n,m;
		int bit=0;
		byte[] dat = sysFile.fread_buff("sjis", out n, true);
		StringBuilder sb=new StringBuilder();
		int ch1=0;
		char uni_ch='\0';
		for (i=0;i<n;i++) {
			if (dat[i]!=9 && dat[i]!=KEY_DIR_SC_DN && dat[i]!=10) {
				sb.Append((char)dat[i]);
			} else {
				if (sb.Length>0) {
					if (bit==0) {
						ch1=System.Convert.ToInt32(sb.ToString(),KEY_DIR_2);
						bit=1;
					} else {
						uni_ch=(char)System.Convert.ToInt32(sb.ToString(),KEY_DIR_2);
						uni.Add(ch1,uni_ch);
						bit=0;
					}
					sb.Length=0;
				}
			}
		}
		// A final character token without a trailing separator is still paired with the last code
		// read.
		if (sb.Length > 0) {
			uni_ch=(char)System.Convert.ToInt32(sb.ToString(),KEY_DIR_2);
			uni.Add(ch1,uni_ch);
		}
	}
	
	/// <summary>
	/// Bytes below 128 or from 160 to 223 are single-byte codes, and any other byte starts a
	/// two-byte code. Codes missing from uni are dropped from the output rather than replaced.
	/// </summary>
	string sjis_to_unicode(sbyte[] buff,int start,int length)
	{
		int i;
		StringBuilder s1=new StringBuilder();
		int j;
		byte c1,c2;
		for (i=0;i<length;i++) {
			if (start+i>=buff.Length){
				break;
			}
			c1=(byte)buff[start+i];
			if (c1<128 || (c1>=160 && c1<224)) {
				j=c1;
			} else {
				c2=(byte)buff[start+i+1];
				i++;
				j=c1<<8|c2;
			}
			if (uni.ContainsKey(j)) {
				s1.Append(uni[j]);
			}
		}
		return s1.ToString();
	}

	/// <summary>
	/// Per-frame exit confirmation driven by game_end_flg. Value 2 resets the cursor to button 1
	/// and, in the same call, moves to 3. Values above 2 draw the dialog and read input. 4 is set
	/// on No or once the exit effect finishes, and 5 is set while the exit effect plays.
	/// </summary>
	void draw_end_dialog(GameLib app)
	{
		int i,x,y,i1,i2,r;
		int nasi_mode = 0;
		if (gameLibWork.game_end_flg == 2) {
			news_window_release();
			gameLibWork.end_idx=1;
			icade_key_csr_init();
		}
		if (gameLibWork.game_end_flg>=2) {
			app.sysTim++;
			app.curTim=app.sysTim%3;
			if (gameLibWork.game_end_flg>2) {
				setFont(0,KEY_DIR_10);
				__setColor(app,0x000000);
				_fillRect(0,0,960,640);
				x=150;y=90;
				window_draw(app,8,205,944,230,KEY_DIR_2,2,100);
				// The cursor is refreshed from the keyboard-cursor helper every frame before
				// drawing, so highlight and input use the same index.
				app.end_idx=(byte)icade_key_csr_get(app.end_idx);
				
				__setColor(app,0xffffff);
				// Phases 7, 5 and 6 ask about ending the game. Other phases ask about returning to
				// the title and add a red note that the game may freeze and can be resumed with
				// Continue.
				if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6) {
					if (japan) {
						drawStringCenter("ゲームを終了しますか？", 480, 227);
					} else {
						drawStringCenter("End game?",480, 227);
					}
				} else {
					if (japan) {
						drawStringCenter("タイトルに戻りますか？", 480, 227);
					} else {
						drawStringCenter("Return to title?", 480, 227);
					}
					__setColor(app, 0xff0000);
					if (japan) {
						drawStringCenter("ご利用端末や端末内環境によって、アプリの動作が一時的に止まるケースがあります。",
							480, 450);
						drawStringCenter("その場合はお手数ですが、アプリを一旦終了し、コンティニューから", 480, 478);
						drawStringCenter("ゲームの再開をお願い致します。", 480, 506);
					} else {
						drawStringCenter("Depending on mobile device type and applications in use, the", 480, 450);
						drawStringCenter("game may freeze. If this happens, please quit the application,", 480, 478);
						drawStringCenter("and then resume the adventure by tapping ”Continue.”", 480, 506);
					}
				}
				for (i=0;i<2;i++) {
					r=1;i1=1;
					__setColor(app,0xffffff);
					// The selected button is drawn yellow with flag 0x4000 only when
					// sys_save[KEY_DIR_17] is nonzero.
					if (i==app.end_idx && app.sys_save[KEY_DIR_17] != 0) {
						i1|=0x4000;
						__setColor(app,0xffff00);
					}
					sys_key_req_num_tag(i,1);
					// Button i is drawn at (1-i) button offsets, so button 0 (key 14, yes) sits to
					// the right of button 1 and shows Yes.
					window_draw(app,8+sel_btn_pos_tbl[0, 0]+(1-i)*sel_btn_pos_tbl[0, 2],328,sel_btn_pos_tbl[0, 1],70,i1,r,100);
					if (japan) {
						drawString_sub(app,esc_ask_str[i],
							8+sel_btn_pos_tbl[0, 0]+(1-i)*sel_btn_pos_tbl[0, 2]+sel_btn_pos_tbl[0, 1]/2,352,9);
					} else {
						drawString_sub(app,e_esc_ask_str[i],
							8+sel_btn_pos_tbl[0, 0]+(1-i)*sel_btn_pos_tbl[0, 2]+sel_btn_pos_tbl[0, 1]/2,352,9);
					}
					sys_key_req(14+i,8+sel_btn_pos_tbl[0, 0]+(1-i)*sel_btn_pos_tbl[0, 2],328,sel_btn_pos_tbl[0, 1],70,1,2);
				}
				if (app.game_end_flg != 5) {
					// With touch_mode 0, a press that moves the selection plays KEY_DIR_9 and sets
					// nasi_mode, so confirming needs a second press on the same button. A press on
					// the already selected button confirms with KEY_DIR_10.
					if ((app.joyTrg&0xc000L)!=0) {
						i=get_sc_key_idx(app.joyTrg&0xc000L);
						if (app.end_idx!=i) {
							app.end_idx=(byte)i;
							icade_key_csr_set(app.end_idx);
							if (touch_mode==0) {
								snd_req_sub(app,KEY_DIR_9,1);
								nasi_mode=1;
							}
						}
						if (app.end_idx==i && nasi_mode==0) {
							snd_req_sub(app, KEY_DIR_10, 1);
							if (i==0) {
								// Before leaving a battle, the frame rate is reset, and any
								// pending btl_shouhi_agp_num is passed to kakin_dat_add and then
								// cleared so it is added only once.
								if (app.battle_flg) {
									GSYS.set_fps(Glb.Def.FPS);
									if (app.btl_shouhi_agp_num!=0) {
										kakin_dat_add(app, app.btl_shouhi_agp_num, 1);
										kakin_point_update(app);
										app.btl_shouhi_agp_num=0;
									}
								}
								// Yes in phases 7, 5 or 6 sets system_kill_flg. In any other
								// phase, effect 14 starts and state 5 waits for it to finish.
								if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6) {
									Glb.Wk.system_kill_flg = 1;
								} else {
									efe_set(app, 14, 5, 0, 0, 0);
									app.game_end_flg=5;
								}
							} else {
								app.game_end_flg=4;
								if (app.gamPha == 7) {
									sys_key_work_init();
									check_dem_key_csr_pos_set(app.selNum, -1);
								}
							}
						}
					}
				} else {
					disp_efe_ctrl(app);
					// Bit 0x80 of efe_draw_flg marks the effect as done. The screen is blacked
					// out, any menu is reset, and the phase switches to 5.
					if ((app.efe_draw_flg&0x80)!=0) {
						__setColor(app,0x000000);
						_fillRect(0,0,960,640);
						if (app.mnuFlg != 0) {
							menu_work_init();
						}
						app.gamPha=5;
						app.game_end_flg=4;
						app.efe_draw_flg=0;
					} else {
						efe_draw(app);
					}
				}
			} else {
				gameLibWork.game_end_flg=3;
			}
		}
	}
	
	void set_draw_pofs(float _pofs)
	{
		draw_pofs=_pofs;
	}
	
	/// <summary>
	/// Non-zero mode draws texture KEY_DIR_1 on black, scaled so its width becomes 1136 and its
	/// height 768 from (-88,-64). That covers 88 units beyond each side of the 960-wide fill and 64
	/// beyond the 640 height; a 568-wide texture gets zoom 2.0. Mode 0 draws KEY_DIR_2 on white at
	/// fixed factors. Clipping is off only for the draw.
	/// </summary>
	public void init_start_draw(int mode) {
		if (mode!=0) {
			__setColor(gameLibWork, 0x000000);
			_fillRect(0, 0, 960, 640);
			clip_enable_flg=false;
			SprReqSubF(shared_data.sys_tex_font[KEY_DIR_1],-88,-64,-1,-1,-1,-1,0,0,
				1136f/(float)Iget_image_width(shared_data.sys_tex_font[KEY_DIR_1]),
				768f/(float)Iget_image_height(shared_data.sys_tex_font[KEY_DIR_1]),
				0,-1,0,100,100);
			clip_enable_flg=true;
		} else {
			__setColor(gameLibWork, 0xffffff);
			_fillRect(0, 0, 960, 640);
			clip_enable_flg=false;
			SprReqSubF(shared_data.sys_tex_font[KEY_DIR_2],-88,0,-1,-1,-1,-1,0,0,
				1.109375f,
				1.25f,
				0,-1,0,100,100);
			clip_enable_flg=true;
		}
	}

	/// <summary>
	/// Frees both startup textures and requests a resource unload. Their handles are reset to -1 so
	/// later code does not reuse them.
	/// </summary>
	public void init_start_end() {
		deleteTexture2(shared_data.sys_tex_font[KEY_DIR_1]);
		shared_data.sys_tex_font[KEY_DIR_1] = -1;
		deleteTexture2(shared_data.sys_tex_font[KEY_DIR_2]);
		shared_data.sys_tex_font[KEY_DIR_2] = -1;
		GSYS.res_unload_req_flg = 1;
	}

	public void play_movie(string fname) {
		// Flag is set before playback starts. With mv_nexus_flg 0 the movie is scaled with
		// AspectFill, otherwise with Fill, and input cancels it.
		Glb.Wk.mv_req_flg=1;
		if (Glb.Wk.mv_nexus_flg == 0) {
			Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
			Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
		} else {
			Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
			Handheld.PlayFullScreenMovie (fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
		}
	}
	
	public void screen_capture() {
		// Copies the camera's pixel area from the active render target into a new ARGB32 texture
		// without mipmaps. Apply uploads the pixels, and the result is stored in slot 197.
		Texture2D tmpTexture2D=new Texture2D (camera.pixelWidth,camera.pixelHeight,TextureFormat.ARGB32,false);

		tmpTexture2D.ReadPixels(new Rect(0f, 0f, (float)camera.pixelWidth, (float)camera.pixelHeight), 0, 0);

		tmpTexture2D.Apply();
		tex_tbl [197] = tmpTexture2D;
	}
	
	/// <summary>
	/// Sets the camera to cover the whole output with orthographic size of half the pixel height
	/// and centres it, so one unit maps to one pixel while capturing.
	/// </summary>
	public void capture_draw_start() {
		gcam.GetComponent<Camera>().rect = new Rect (
		0f,0f,1f,1f);
		gcam.GetComponent<Camera>().orthographicSize = camera.pixelHeight/2f;
		
		gcam.GetComponent<Camera>().transform.position = new Vector3 (
		camera.pixelWidth/2f,camera.pixelHeight/2f,5000f);
		setClip2 (0, 0, camera.pixelWidth, camera.pixelHeight);
	}
		
	/// <summary>
	/// Flushes pending requests and restores the letterboxed view. With pixels 1200x640, a 960x640
	/// screen and view_scale 1, x is 120 and the viewport rect is (0.1, 0, 0.8, 1).
	/// </summary>
	public void capture_draw_end() {
		float x, y, w, h;
		int mode = 0;
		req_flush(1);
		g2d_req_init (layer_zoom[cam_layer]);

		w = screen_width * view_scale;
		h = screen_height * view_scale;
		x = ((camera.pixelWidth - w) / 2.0f);
		y = ((camera.pixelHeight - h) / 2.0f);

		gcam.GetComponent<Camera>().rect = new Rect (
			x/camera.pixelWidth,y/camera.pixelHeight,w/camera.pixelWidth,h/camera.pixelHeight);
		gcam.GetComponent<Camera>().orthographicSize=screen_height/2;
		
		gcam.GetComponent<Camera>().transform.position = new Vector3 (
			screen_width/2,screen_height/2,5000f);
		setClip (mode, 0, screen_width, screen_height);
	}

	public void screen_capture_delete() {
		// Only the table reference is cleared.
		tex_tbl [197] = null;
	}
	
	/// <summary>
	/// scr_flg[178], the request-end flag and the cancel flag each block the request. Otherwise it
	/// is allowed when sys_save[70] or interstitial_request_flg is set and ad_disable_chk returns
	/// false.
	/// </summary>
	bool interstitial_req_chk(GameLib app) {
		bool ret = false;
		if (app.scr_flg[178] != 0){
			return false;
		}
		if (interstitial_request_end_flg != 0) {
			return false;
		}
		if (interstitial_request_cancel_flg != 0) {
			return false;
		}
		if (app.sys_save[70] != 0 || interstitial_request_flg != 0) {
			if (!ad_disable_chk()) {
				ret = true;
			}
		}
		return ret;
	}
}
