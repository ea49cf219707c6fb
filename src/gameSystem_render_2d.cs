/*
 * Draws 2D graphics through a stack of up to six layer cameras, each paired with its own mesh
 * object. Queued quads and triangles (the req_* arrays) are merged at flush time into one mesh per
 * layer, split into submeshes by material. Materials are cached in mtl_tbl under a packed numeric
 * key. Textures live in tex_tbl, with slots 198 and 199 holding the runtime font textures. The
 * call order is: g2d_init once; req_init resets to layer 1; g2d_req_init activates the current
 * layer; requests are queued; req_flush builds the mesh and moves on to the next layer. The file
 * also handles the game-center save file and the sign-in and achievement buttons.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public partial class gameSystem {
	// 2D描画レイヤー
	Camera camera { get { return GetComponent<Camera>(); } }	// 本体のカメラ
	/// <summary>
	/// Set from gcam_tbl[cam_layer] by g2d_req_init, so g2d_camera_init and req_flush (through
	/// gobj2d) must run after it.
	/// </summary>
	GameObject gcam;				// 現在のレイヤーのカメラ
	GameObject gobj2d;				// 現在のレイヤーのメッシュ
	/// <summary>
	/// Serves as the index into gcam_tbl, as the camera depth and as the Unity layer that the
	/// camera culls to (1 &lt;&lt; cam_layer).
	/// </summary>
	int cam_layer = 1;				// 1～6
	/// <summary>
	/// Smaller of the screen-to-design ratios from g2d_camera_init(zoom); the rectangle overload of
	/// g2d_req_init reuses it along with view_x and view_y.
	/// </summary>
	float view_scale = 1.0f;
	int g3d_req_cnt;
	/// <summary>
	/// Inset that set_uv applies on every edge of a texture rectangle.
	/// </summary>
	float pofs;
	/// <summary>
	/// Added by set_vert to every vertex, and by roll_vert to the rotation centre so that both stay
	/// aligned.
	/// </summary>
	float draw_ofx;
	float draw_ofy;
	// マテリアル
	Dictionary<long, int> mtl_dict;
	/// <summary>
	/// Next free slot in mtl_tbl; it only grows when makeMaterial caches a new key.
	/// </summary>
	int mtl_idx;
	Material[] mtl_tbl = new Material[500];
	/// <summary>
	/// mtl_tcnt, mtl_flg, mtl_tno and mtl_s are indexed by submesh number in req_flush, while
	/// req_mtl is indexed by request and holds that request's submesh number.
	/// </summary>
	int[] mtl_tcnt = new int[5000];
	int[] mtl_flg = new int[5000];
	int[] mtl_tno = new int[5000];
	int[] mtl_s = new int[5000];
	int[] req_mtl = new int[5000];
	// ランタイムフォント
	int font_render_flg;
	/// <summary>
	/// Records the texture name loaded into each tex_tbl slot, so makeTexture_png_sub can reuse a
	/// slot instead of loading the same texture again.
	/// </summary>
	string[] keep_read_tex_name = new string[200];
	Dictionary<int, string> dynamic_font_tex_dict;
	int tex_font_st;
	int tex_font_ed;
	/// <summary>
	/// Counts down the control passes after a sign-in press; while it is nonzero, both the sign-in
	/// and the achievement button ignore input.
	/// </summary>
	int gms_sign_in_btn_ctrl_wait;
	int gms_sign_in_btn_ctrl_draw;
	int gms_sign_in_btn_ctrl_mode;

	/// <summary>
	/// Packs two 8-byte blocks into a zero-filled buffer of KEY_DIR_2 bytes and writes it. Returns
	/// the number of bytes written, or -1 if all five attempts fail.
	/// </summary>
	int game_center_data_save()
	{
		FileStream fs = null;

		byte[] pData = new byte[KEY_DIR_2];
		int page, err, sz;
		string fname = "gc_save";

		sz = KEY_DIR_2;
		// BlockCopy counts bytes, so exactly 8 bytes are taken from each source regardless of its
		// element type; KEY_DIR_2 must be at least 16.
		System.Buffer.BlockCopy(game_center_save, 0, pData, 0, 8);
		System.Buffer.BlockCopy(game_center_save_trans, 0, pData, 8, 8);

		// FileMode.Create truncates the file on every attempt; the loop stops at the first attempt
		// that raised nothing.
		for( page = 0; page < 5 ; page++ ){
			err = 0;
			try
			{
				fs = new FileStream( mem_path + fname, FileMode.Create, System.IO.FileAccess.Write);//書き込み専用で開く
				fs.Write(pData, 0, sz);	
			}
			catch (Exception e)
			{
				err = 1;
			}
			finally
			{
				// Close has its own try so that a failing close also marks the attempt as failed
				// and triggers a retry.
				try {
					if (fs != null)
					{
						fs.Close();
						fs.Dispose();	
					}
				}
				catch (Exception e)
				{
					err = 1;
				}
			}
			if (err == 0) break;
		}
		if (page >= 5) {
			return -1;
		}

		return sz;
	}

	/// <summary>
	/// Reads the whole file in up to five attempts, then copies its first 16 bytes back into the
	/// two 8-byte blocks.
	/// </summary>
	int game_center_data_load()
	{
		FileStream fs = null;

		byte[] pData = null;
		int page, d, r, sz, err;
		string fname = "gc_save";

		sz = KEY_DIR_2;
		for( page = 0; page < 5 ; page++ ){
			err = 0;
			try
			{
				fs = new FileStream( mem_path + fname, FileMode.Open, System.IO.FileAccess.Read);//読み込み専用で開く
				//	全データ読み込み

				d = 0;
				r = (int)fs.Length;
				if( pData != null ) pData = null;
				pData = new byte[r];
				// Read may return fewer bytes than requested, so the loop keeps going until the
				// file length has been consumed.
				while (r > 0)
				{
					int size;
					size = fs.Read(pData, d, r);
					d += size;
					r -= size;
				}
			}
			catch (Exception e)
			{
				err = 1;
			}
			finally
			{
				if (fs != null){
					fs.Close();
					fs.Dispose();
				}
			}
			if (err == 0) break;
		}
		if (page >= 5) {
			return -1;
		}

		// Returns the stored length, capped at KEY_DIR_2. Exactly 16 bytes are copied out; a file
		// shorter than that returns -1.
		if (sz > pData.Length) sz = pData.Length;
		if (pData.Length < 16) return -1;
		System.Buffer.BlockCopy(pData, 0, game_center_save, 0, 8);
		System.Buffer.BlockCopy(pData, 8, game_center_save_trans, 0, 8);

		return sz;
	}

	void gms_sign_in_btn_ctrl_init()
	{
		gms_sign_in_btn_ctrl_wait = 0;
		gms_sign_in_btn_ctrl_draw = 0;
		gms_sign_in_btn_ctrl_mode = 0;
	}

	/// <summary>
	/// Mode 0 hides the button; any other mode shows it and stores mode - 1, so mode 3 stores 2.
	/// </summary>
	void gms_sign_in_btn_ctrl_draw_req(int mode)
	{
		if (mode == 0) {
			gms_sign_in_btn_ctrl_draw = 0;
			gms_sign_in_btn_ctrl_mode = 0;
		} else {
			gms_sign_in_btn_ctrl_draw = 1;
			gms_sign_in_btn_ctrl_mode = mode - 1;
		}
	}

	/// <summary>
	/// Bit 1 of mode registers the hit area and handles presses, and bit 2 draws the icon. The icon
	/// is sys_tex_font[11] when game center is unavailable and [14] when it is available.
	/// </summary>
	void gms_sign_in_btn_ctrl(GameLib app, int mode)
	{


		int btn_idx = KEY_DIR_30;
		int x, y, w = 246, h = 84;
		// Places the 246-wide button by its right edge within a 960-wide layout, 5 px from the
		// top.
		x = 960 - w - KEY_DIR_9 + 95; y = 5;
		long mask = 1L << btn_idx;

		if ((mode & 1) != 0) {
			sys_key_req(btn_idx, x, y, w, h, 1, 1);
		}
		if ((mode & 2) != 0) {
			int bx, by;
			if (gc_isGameCenterAvailable() == false) {
				bx = 8; by = 1;
				SprReq( shared_data.sys_tex_font[11], x + bx, y + by, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
			} else {
				bx = 8; by = 1;
				SprReq( shared_data.sys_tex_font[14], x + bx, y + by, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
			}
		}

		// A press tests the button's bit in app.joyTrg, toggles sign-in or sign-out, records the
		// new state in sys_save and saves it.
		if ((mode & 1) != 0) {
			if (gms_sign_in_btn_ctrl_wait == 0) {
				if( (app.joyTrg & mask) != 0 ){
					snd_req_sub(app, KEY_DIR_10, 1);
					if (gc_isGameCenterAvailable() == false) {
						gc_SignIn();
						app.sys_save[KEY_DIR_ANA_ALL] = 1;
					} else {
						gc_SignOut();
						app.sys_save[KEY_DIR_ANA_ALL] = 0;
					}
					// The cooldown decrements only in calls with bit 1 set, so it lasts four
					// control passes.
					gms_sign_in_btn_ctrl_wait = 4;
					data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);				
				}
			} else {
				gms_sign_in_btn_ctrl_wait--;
			}
		}

	}

	/// <summary>
	/// Shown and active only while game center is available and the sign-in cooldown is zero. A
	/// press sets game_center_access_mode to 2 and game_center_access to 1 for other code to act
	/// on.
	/// </summary>
	void gc_achivement_ctrl(GameLib app, int mode)
	{
		int btn_idx = KEY_DIR_29;
		int x, y, w = 110, h = 84;
		x = 0; y = 0;
		long mask = 1L << btn_idx;

		if ((mode & 1) != 0) {
			if (gc_isGameCenterAvailable() == true) {
				if (gms_sign_in_btn_ctrl_wait == 0) {
					sys_key_req(btn_idx, x, y, w, h, 1, 1);
					if( (app.joyTrg & mask) != 0 ){
						snd_req_sub(app, KEY_DIR_10, 1);
						
						game_center_access_mode = 2;
						game_center_access = 1;
					}
				}
			}
		}
		if ((mode & 2) != 0) {
			if (gc_isGameCenterAvailable() == true) {
				// The x offset centres a 90-wide sprite in the 110-wide area: (110 - 90) / 2 = 10.
				SprReq( shared_data.sys_tex_font[KEY_DIR_SC_UP], x + (w-90)/2, y + (h-USER_KEY_BUTTON_MAX)/2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0);
			}
		}
	}
	void gpg_key_init(GameLib app)
	{
		gms_sign_in_btn_ctrl_init();
	}

	/// <summary>
	/// The sign-in button runs first, so a cooldown it starts in this pass already blocks the
	/// achievement button in the same pass.
	/// </summary>
	void gpg_key_ctrl(GameLib app)
	{
		gms_sign_in_btn_ctrl(app, 1);
		gc_achivement_ctrl(app, 1);
	}

	void gpg_key_draw(GameLib app)
	{
		gms_sign_in_btn_ctrl(app, 2);
		gc_achivement_ctrl(app, 2);
	}


	/// <summary>
	/// Toggles only the Camera components of layers 1-6; the GameObjects' active states are left as
	/// they are.
	/// </summary>
	public void g2d_camera_enable()
	{
		int i;

		for (i = 1; i < 7; i++) {
			if (gcam_tbl[i] != null) {
				gcam_tbl[i].GetComponent<Camera>().enabled = true;
			}
		}
	}

	public void g2d_camera_disable()
	{
		int i;
		
		for (i = 1; i < 7; i++) {
			if (gcam_tbl[i] != null) {
				gcam_tbl[i].GetComponent<Camera>().enabled = false;
			}
		}
	}

	public void ResetVortex() {
		UnityStandardAssets.ImageEffects.Vortex cam = GetCamera<UnityStandardAssets.ImageEffects.Vortex>();
		cam.angle = 0f;
		cam.enabled = false;
	}

	/// <summary>
	/// Looks only at the layer-1 camera; ResetVortex expects a Vortex effect component on it.
	/// </summary>
	public T GetCamera<T>() {
		return gcam_tbl[1].GetComponent<T>();
	}

	/// <summary>
	/// Sets up layers 1-6; slot 0 of gcam_tbl stays null.
	/// </summary>
	void g2d_init(int w, int h)
	{
		int i;

		// With an empty culling mask the main camera draws nothing, and all output comes from the
		// layer cameras.
		camera.cullingMask = 0;

		gcam_tbl[0] = null;
		for (i = 1; i < 7; i++) {
			if (i == 1) {
				gcam_tbl[i] = GameObject.Find("camera 1");
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.Skybox;
				gcam_tbl[i].GetComponent<Camera>().backgroundColor = new Color(0,0,0);
			}
			else {
				// Layer 1 is the scene's "camera 1", which clears to the skybox. Layers 2-6 clear
				// only depth, so they draw on top of the lower layers.
				gcam_tbl[i] = new GameObject();
				gcam_tbl[i].name = "camera " + i;
				gcam_tbl[i].AddComponent<Camera>();
				gcam_tbl[i].GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			}
			{
				gobj2d_tbl[i] = new GameObject();
				gobj2d_tbl[i].name = "mesh " + i;
				gobj2d_tbl[i].AddComponent<MeshFilter>();
				gobj2d_tbl[i].AddComponent<MeshRenderer>();
				
				var rend = gobj2d_tbl[i].GetComponent<MeshRenderer>();
				
				rend.receiveShadows = false;
				rend.castShadows = false;
				
				var filter = gobj2d_tbl[i].GetComponent<MeshFilter>();
				filter.mesh = new Mesh();

				layer_zoom[i] = 1.0f;
			}
		}

		mtl_dict = new Dictionary<long, int>();
		mtl_idx = 0;

		// Preallocates 5000 request slots of four vertices each, which caps a layer at 5000 quads
		// or triangles.
		for (i = 0; i < 5000; i++) {
			req_vert[i] = new Vector3[4];
			req_uv[i]   = new Vector2[4];
			req_col[i]  = new Color[4];
		}

		pofs = 0.0f;
		draw_pofs = 0.0f;

		tex_font_init ();

		for (i = 0; i < 10; i++) {
			save_clip[i] = new int[4];
		}

		disp_width  = w;
		disp_height = h;

		setClip(-screen_ofx, -screen_ofy, screen_width, screen_height);
		save_clip_idx = 0;

		clip_enable_flg = true;
	}

	/// <summary>
	/// Deactivates every layer, so only the layers that g2d_req_init reactivates afterwards are
	/// shown.
	/// </summary>
	public void req_init()
	{
		int i;

		for (i = 1; i < 7; i++) {
			gcam_tbl[i].SetActiveRecursively(false);
			gobj2d_tbl[i].SetActiveRecursively(false);
		}

		req_cnt = 0;
		g3d_req_cnt = 0;
		cam_layer = 1;

		if (gameLibWork.game_end_flg == 4) {
			gameLibWork.game_end_flg = 0;
		}
	}

	/// <summary>
	/// Fits the design resolution into the screen, keeping its aspect ratio and centring it with
	/// bars.
	/// </summary>
	void g2d_camera_init(float zoom)
	{
		float sc_x = (float)camera.pixelWidth / (float)disp_width;
		float sc_y = (float)camera.pixelHeight / (float)disp_height;
		
		bool fill = true;
		float sx, sy, px, py;

		gcam.GetComponent<Camera>().depth = cam_layer;
		gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;
		
		// Example: a 1920x1080 screen and a 960x640 design give sc_x 2 and sc_y 1.6875, so the
		// scale is 1.6875, the viewport is 1620x1080, px is 150 and py is 0.
		if (sc_x < sc_y) view_scale = sc_x; else view_scale = sc_y;
		sx = disp_width * view_scale;
		sy = disp_height * view_scale;
		px = (camera.pixelWidth - sx) / 2;
		py = (camera.pixelHeight - sy) / 2;
		if (fill) {
			gcam.GetComponent<Camera>().rect = new Rect(px/camera.pixelWidth, py/camera.pixelHeight, sx/camera.pixelWidth, sy/camera.pixelHeight);
			// disp_height / 2 is an integer division done before the float conversion; a larger
			// zoom shows less of the scene.
			gcam.GetComponent<Camera>().orthographicSize = (float)(disp_height/2) / zoom;
		}
		view_x = px;
		view_y = py;
		
		gcam.GetComponent<Camera>().orthographic = true;
		gcam.GetComponent<Camera>().nearClipPlane = 0.3f;
		gcam.GetComponent<Camera>().farClipPlane = 5001.0f;
		// The camera sits at z 5000, centred on the design area; near 0.3 and far 5001 cover
		// vertex depths from req_cnt 0 up to 4999.
		gcam.GetComponent<Camera>().transform.position = new Vector3(((float)(disp_width/2)) + 0.5f, ((float)(disp_height/2)) + 0.5f, 5000.0f);
		// Quaternion (1,0,0,0) is a 180° turn about X, which faces the camera toward -z and flips
		// y so it grows downward. The (0,1,0,0) alternative flips x instead, which gives the same
		// picture rotated 180°.
		if (screen_rotate == 0) {
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1.0f, 0, 0, 0);
		} else {
			gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0, 1.0f, 0, 0);			
		}
	}

	/// <summary>
	/// Takes the viewport directly in screen pixels, sets the orthographic size from the unscaled
	/// height h2 and centres the view on (cx, cy). It always uses the unrotated orientation.
	/// </summary>
	void g2d_camera_init(float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy)
	{
		bool fill = true;
		
		gcam.GetComponent<Camera>().depth = cam_layer;
		gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;

		if (fill) {
			gcam.GetComponent<Camera>().rect = new Rect(x/camera.pixelWidth, y/camera.pixelHeight, w/camera.pixelWidth, h/camera.pixelHeight);
			gcam.GetComponent<Camera>().orthographicSize = (float)(h2 / 2) / zoom;
		}
		
		gcam.GetComponent<Camera>().orthographic = true;
		gcam.GetComponent<Camera>().nearClipPlane = 0.3f;
		gcam.GetComponent<Camera>().farClipPlane = 5001.0f;
		gcam.GetComponent<Camera>().transform.position = new Vector3(cx + 0.5f, cy + 0.5f, 5000.0f);
		gcam.GetComponent<Camera>().transform.rotation = new Quaternion(1.0f, 0, 0, 0);
	}

	public void g2d_req_init(float zoom)
	{
		gcam  = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];

		g2d_camera_init(zoom);

		gobj2d.layer = cam_layer;

		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy)
	{
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];

		// Converts a top-down rectangle in the 640-high design space to a bottom-up viewport
		// origin; y 100 with h 200 becomes 340. It is then scaled and offset by the letterbox
		// values from the last g2d_camera_init(zoom).
		y = 640 - (y + h);
		
		g2d_camera_init(zoom, 
						view_x + x * view_scale, view_y + y * view_scale, 
						w * view_scale, h * view_scale, 
						w, h, 
						cx, cy);

		gobj2d.layer = cam_layer;
		
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	/// <summary>
	/// Returns 1 only when mat_name exactly equals one of the listed names, otherwise 0.
	/// </summary>
	public int KasanMaterialChk(string mat_name) {
		int count, i;
		int flg = 0;
		string[] kasan_tbl = {
			"mon08_2 (Instance)",
			"mon08_g_2 (Instance)"
		};

		count = kasan_tbl.Length;
		for (i  = 0; i < count; i++) {
			if ((kasan_tbl[i] == mat_name) == true) {
				flg = 1;
				break;
			}
		}
		return flg;
	}

	/// <summary>
	/// Builds a shader name from the indices. For example, zwrite 0, dblend 2, bind 1 and combine 0
	/// give "zw0db2bi1co0"; with zwrite nonzero, no "zw" part is added.
	/// </summary>
	public Material loadMaterial(int properties_idx, int zwrite_idx, 
								 int dblend_idx, int cull_idx, 
								 int bind_idx, int combine_idx, int light_idx) 
	{
		string matname = string.Empty;
		Material mat = null;

		if (zwrite_idx == 0) {
			matname += "zw" + zwrite_idx;
		}
		matname += "db" + dblend_idx;
		matname += "bi" + bind_idx;

		if (bind_idx == 1) {
			matname += "co" + combine_idx;
		}

		try {
			// Only culling 1 with lighting 0 creates a material; any other combination, or an
			// exception, returns null.
			if (cull_idx == 1 && light_idx == 0) {
				mat = new Material(Shader.Find(matname));
			}
		} catch (Exception) {
		}
		return mat;
	}

	/// <summary>
	/// Caches one material per combination of indices and texture number. With reset_mode nonzero,
	/// the cached entry is dropped and reloaded into the same mtl_tbl slot.
	/// </summary>
	public Material makeMaterial(int properties_idx, 
								 int zwrite_idx, 
								 int dblend_idx, int cull_idx, 
								 int bind_idx, int combine_idx, int light_idx, 
								 int tno, int reset_mode) 
	{
		Material material;
		long id_key;

		int mtl_material_old;

		//	マテリアルハッシュテーブル
		id_key  = properties_idx 
				+ zwrite_idx * 10 
				+ dblend_idx * 100 + cull_idx * 1000 
				+ bind_idx * 10000 + combine_idx * 100000 + light_idx * 1000000;

		// Each index fills one decimal digit and tno fills the last three. For example, zwrite 1,
		// dblend 2, cull 1, bind 1 and tno 5 give key 11210 * 1000 + 5 = 11210005. Keys stay
		// distinct only while each index is 0-9 and tno is below 1000.
		id_key = id_key * 1000 + tno;

		mtl_material_old = -1;
		if (reset_mode != 0) {
			if (mtl_dict.ContainsKey(id_key) == true){
				mtl_material_old = mtl_dict[id_key];
				mtl_tbl[mtl_material_old] = null;
				mtl_dict.Remove(id_key);				
			}
		}

		if (mtl_dict.ContainsKey(id_key) == true){
			int mtl_material;

			mtl_material = mtl_dict[id_key];
			material = mtl_tbl[mtl_material];
		}else{
			if (mtl_material_old == -1) {
				mtl_dict.Add(id_key, mtl_idx);
				material = mtl_tbl[mtl_idx] = loadMaterial(properties_idx, zwrite_idx, 
														   dblend_idx, cull_idx, 
														   bind_idx, combine_idx, light_idx);
				mtl_idx++;
			} else {
				mtl_dict.Add(id_key, mtl_material_old);
				material = mtl_tbl[mtl_material_old] = loadMaterial(properties_idx, zwrite_idx, 
																	dblend_idx, cull_idx, 
																	bind_idx, combine_idx, light_idx);
			}
		}

		// The texture is assigned on every call, including cache hits.
		if (bind_idx == 1) {
			material.mainTexture = tex_tbl[tno];
		}

		return material;
	}

	//	OBJECTの削除予約
	public void deleteGameObjectRec(int no) {
		// Only sets a flag; the object is not destroyed here.
		if (GSYS.cobj_data_obj[no] != null) {
			cobj_data_del_flg[no] = true;
		}
	}

	// テクスチャの削除予約
	public void deleteTexRec(int no) {
		// Only sets a flag for the texture slot; negative numbers and empty slots are ignored.
		if (no >= 0 && tex_tbl[no] != null) {
			cobj_tex_del_flg[no] = true;
		}
	}

	/// <summary>
	/// Drops every mtl_tbl reference; mtl_dict and mtl_idx are not touched.
	/// </summary>
	void deleteMaterial() {
		int i;

		for (i = 0; i < 500; i++) {
			if (mtl_tbl[i] != null) {
				mtl_tbl[i] = null;
			}
		}
	}
	/// <summary>
	/// Turns this layer's queued requests into one mesh with one submesh per run of requests that
	/// share a material. It advances to the next layer only when something was queued, so an empty
	/// flush leaves cam_layer where it was.
	/// </summary>
	public void req_flush(int mode)
	{
		int i, j, ii, jj;
		int f;

		//	ポリゴン完全不透過及び半透明の仕分け
		int mtl_no = 0;
		int mtl_end = 0;
		int mtl_material = 0;
		int mtl_material_old = -1;

		int vcnt_all = 0;
		int tcnt_all = 0;
		int tcnt = 0;
		
		MeshRenderer rend = gobj2d.GetComponent<MeshRenderer>();
		MeshFilter filter = gobj2d.GetComponent<MeshFilter>();
		Mesh mesh = filter.mesh;

		Vector3[] vertices;
		Vector2[] uvs;
		Color[] colors;
		int[][] tris;
		Material[] materials;
		int[] idx = new int[1];

		dynamic_font_pos_recalc();

		mesh.Clear();

		// The mode 0 sort key holds bit 25 for translucent (any vertex alpha below 1, or blend
		// details equal to KEY_DIR_2), bit 24 for textured and the texture number shifted by
		// KEY_DIR_SC_UP. The request index goes in the low 12 bits, so it ranges over 0-4095.
		if (mode == 0) {
			idx = new int[req_cnt];
			for (i = 0; i < req_cnt; i++) {
				int tmp;
				int details;
				
				f = req_flg[i] & KEY_DIR_1; // 可変_VS_固定
				details = req_flg[i] & 240;
				
				tmp = 0;
				for (j = 0; j < req_vcnt[i]; j++) {
					if (req_col[i][j].a != 1.0f) {
						tmp |= 1 << 25;
						break;
					}
				}
				if(details == KEY_DIR_2) {
					tmp |= 1 << 25;
				}
				
				//テクスチャ指定
				if (f == 1) { //可変
					tmp |= 1 << 24;
					tmp |= req_tno[i]<<KEY_DIR_SC_UP;
				}

				tmp |= i << 0;
				idx[i] = tmp;
			}
			// The ascending sort places opaque requests before translucent ones and untextured
			// before textured, then groups by texture; equal keys fall back to request order.
			Array.Sort(idx);	//	ソート
		}

		// Other modes keep the submission order and mark every submesh translucent.
		for (i = 0; i < req_cnt; i++) {
			if (mode == 0) {	//	ドロー時バインドアルゴリズム
				ii = (idx[i] & 0x00000fff) >> 0;
				if (i < req_cnt-1) jj = ((idx[i+1] & 0x00000fff) >> 0); else jj = 0;
			} else {
				ii = i;
				if (i < req_cnt-1) jj = i+1; else jj = 0;
			}
	
			f = req_flg[ii] & KEY_DIR_1; // 可変_VS_固定
	
			req_mtl[ii] = mtl_material;
			vcnt_all += req_vcnt[ii];
			// Each request adds (vertex count - 2) * 3 indices: 6 for a quad and 3 for a triangle.
			tcnt_all += (req_vcnt[ii] - 2) * 3;
			// A new submesh starts after the last request, on a change of flags, or on a change of
			// texture for textured requests; the jj of 0 at the end is never compared because of
			// the first test.
			if (i == req_cnt-1 || 
					req_flg[ii] != req_flg[jj] || 
			   		(f == 1 && (req_tno[ii] != req_tno[jj]))) {
				mtl_tcnt[mtl_material] = tcnt_all;			// トライアングル数
				
				mtl_flg [mtl_material] = req_flg[ii];
				mtl_tno [mtl_material] = req_tno[ii];
				if (mode == 0) {
					// Keeps bits 24-30 of the sort key; bit 25 later selects the z-write variant.
					mtl_s [mtl_material] = idx[i] & 0x7f000000; 
				} else {
					mtl_s [mtl_material] = 1 << 25;
				}
				
				mtl_material++;
				tcnt_all = 0;
			}
		}

		mesh.subMeshCount = mtl_material;

		vertices = new Vector3[vcnt_all];
		uvs  	 = new Vector2[vcnt_all];
		colors 	 = new Color[vcnt_all];
		
		tris   = new int[mtl_material][];

		for (i = 0; i < mtl_material; i++) {
			tris[i] = new int[mtl_tcnt[i]];
		}

		materials = new Material[mtl_material];

		vcnt_all = 0;
		// The second pass walks the requests in the same order as the first, so the submesh
		// numbers stored in req_mtl line up with the index arrays just allocated.
		for (i = 0; i < req_cnt; i++) {
			if (mode == 0) {
				ii = (idx[i] & 0x00000fff) >> 0;
			} else {
				ii = i;
			}
			
			f = req_flg[ii] & KEY_DIR_1; // 可変_VS_固定
			
			if (mtl_material_old != req_mtl[ii]) {
				tcnt = 0;
				mtl_material_old = req_mtl[ii];
			}

			for (j = 0; j < req_vcnt[ii]; j += 1) {
				vertices[vcnt_all + j] = req_vert[ii][j];
			}
			// UVs are copied only for textured requests; other vertices keep the default (0,0).
			if(f == 1){
				for (j = 0; j < req_vcnt[ii]; j += 1) {
					uvs[vcnt_all + j] = req_uv[ii][j];
				}
			}

			for (j = 0; j < req_vcnt[ii]; j += 1) {
				colors[vcnt_all + j] = req_col[ii][j];
			}

			// A quad is split into triangles (0,1,2) and (2,3,0), matching the corner order of
			// set_vert and set_uv.
			tris[mtl_material_old][tcnt+0] = vcnt_all + 0;
			tris[mtl_material_old][tcnt+1] = vcnt_all + 1;
			tris[mtl_material_old][tcnt+2] = vcnt_all + 2;
			if (req_vcnt[ii] == 4)	{
				tris[mtl_material_old][tcnt+3] = vcnt_all + 2;
				tris[mtl_material_old][tcnt+4] = vcnt_all + 3;
				tris[mtl_material_old][tcnt+5] = vcnt_all + 0;
			}
			vcnt_all += req_vcnt[ii];
			tcnt += (req_vcnt[ii] - 2) * 3;
		}

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.colors = colors;

		for (i = 0; i < mtl_material; i++) {
			int flg = mtl_flg[i] & KEY_DIR_1; // 可変_VS_固定
			int details = mtl_flg[i] & 240;

			// The blend mode comes from bits 4-7 of the request flags.
			int dblend = (details & 240) >> 4;

			Material material = null;

			mesh.SetTriangles(tris[i], i);

			int zw;
			// Opaque submeshes get zw 0, which adds the "zw0" part to the shader name; translucent
			// submeshes get zw 1.
			if((mtl_s[i] & 1<<25) == 0){
				zw = 0;
			}else{
				zw = 1;
			}

			if (flg == 1){
				int combine;

				// Texture numbers 198 and up (the font textures from tex_font_init) use combine 1.
				if (mtl_tno[i] < 198) {
					combine = 0;
				} else {
					combine = 1;
				}
				material = makeMaterial(0, zw, dblend, 1, 1, combine, 0, mtl_tno[i], 0);
			}else{
				material = makeMaterial(0, zw, dblend, 1, 0, 0, 0, 0, 0);
			}

			materials[i] = material;
		}
	
		rend.materials = materials;

		// The counters reset only when something was drawn, so the next g2d_req_init uses a fresh
		// layer.
		if (req_cnt > 0 || g3d_req_cnt > 0) {
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer++;
		}
	}

	/// <summary>
	/// The 4x4 texture is a placeholder that LoadImage resizes to the decoded image. Type 0 uses
	/// point filtering and other types use bilinear; the method returns the slot, or -1 if anything
	/// throws.
	/// </summary>
	int makeTexture(int no, string name, int type)
	{
		int ret = -1;

		try {
			deleteTexture(no);

			if (type == 0) {
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			} else {
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}

			int size;

			tex_tbl[no].LoadImage ( sysFile.fread_buff(name, out size, japan ) );

			ret = no;

		} catch (Exception){
		}

		return ret;
	}

	int makeTexture(int no, byte[] buff, int type)
	{
		int ret = -1;

		try {
			deleteTexture(no);
			
			if (type == 0) {
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Point;
			} else {
				tex_tbl[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				tex_tbl[no].filterMode = FilterMode.Bilinear;
			}
			
			tex_tbl[no].LoadImage (buff);

			cobj_tex_del_flg[no] = false;
			
			ret = no;
			
		} catch (Exception){
		}

		return ret;
	}

	/// <summary>
	/// Reuses the first slot whose recorded name matches tex_name; otherwise it loads into tex_idx
	/// and records the name there, then binds the chosen slot to the object.
	/// </summary>
	void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode) {
		int i;
		int idx = -1;
		
		for (i = 0; i < 200; i++) {
			if ((String.Compare(keep_read_tex_name[i], tex_name)) == 0) {
				idx = i;
				break;
			}
		}
		
		if (idx == -1) {
			makeTexture_png(tex_idx, tex_name, 1);
			keep_read_tex_name[tex_idx] = tex_name;
			idx = tex_idx;
		}
		
		GSYS.set_material(obj_idx, idx, dblend, flg, reset_mode);
	}

	/// <summary>
	/// Loads from an asset bundle when get_data_bundle_name returns one, and from Resources
	/// otherwise. It returns -1 when the asset is not found or loading throws.
	/// </summary>
	int makeTexture_png(int no, string name, int type)
	{
		int ret = -1;
		
		try {
			deleteTexture2(no);

			string bundle_name;
			
			bundle_name = get_data_bundle_name(name);

			if (bundle_name != null) {
				AssetBundle assetBundle = AssetBundle.LoadFromFile(bundle_name);
				tex_tbl[no] = assetBundle.LoadAsset(name) as Texture2D;
				// Unload(false) releases the bundle but keeps the texture already loaded from it.
				assetBundle.Unload(false);
				if (tex_tbl[no] == null) {
					return -1;
				}
			} else {
				tex_tbl[no] = Resources.Load (name) as Texture2D;
				if (tex_tbl[no] == null) {
					return -1;
				}
			}

			cobj_tex_del_flg[no] = false;
			
			ret = no;
			
		} catch (Exception){
		}
		
		return ret;
	}

	//	テクスチャの削除
	public void deleteTexture(int no) {
		//	テクスチャの削除
		if (no >= 0 && tex_tbl[no] != null) {
			// Destroy is used for textures created with new Texture2D; deleteTexture2 unloads
			// loaded assets instead.
			UnityEngine.Object.Destroy(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}

	public void deleteTexture2(int no) {
		//	テクスチャの削除
		if (no >= 0 && tex_tbl[no] != null) {
			Resources.UnloadAsset(tex_tbl[no]);
			tex_tbl[no] = null;
		}
	}

	/// <summary>
	/// Returns 0 for a negative number or an empty slot.
	/// </summary>
	int tex_getWidth(int no) {
		if (no >= 0 && tex_tbl[no] != null) {
			return (tex_tbl[no].width);
		}
		return 0;
	}

	int tex_getHeight(int no) {
		if (no >= 0 && tex_tbl[no] != null) {
			return (tex_tbl[no].height);
		}
		return 0;
	}

	void set_pofs(float ofs)
	{
		pofs = ofs;
	}

	void set_draw_ofs(float ofx, float ofy)
	{
		draw_ofx = ofx;
		draw_ofy = ofy;
	}

	/// <summary>
	/// Puts the main textures of two fonts into tex_tbl slots 198 and 199. font_render_flg becomes
	/// 1 if either font already has an 'A' glyph; at 0, the glyphs are requested into font 0 on
	/// demand.
	/// </summary>
	void tex_font_init() {
		dynamic_font_tex_dict = new Dictionary<int, string>();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();
		tex_font_st = tex_font_ed = 0;

		for (int i = 0; i < 2; i++) {
			tex_font_res[i] = Resources.Load ("font/ume-tgc5_" + i) as Font;
			tex_tbl[(198 + i)] = (Texture2D)tex_font_res[i].material.mainTexture;
		}
		font_render_flg = 0;
		for (int i = 0; i < 2; i++) {
			CharacterInfo info;			
			if (tex_font_res[i].GetCharacterInfo('A', out info)) {
				font_render_flg = 1;
				break;
			}
		}
	}

	/// <summary>
	/// The scale is font_size / 32, and y moves down by 0.9 of the line height. For example,
	/// font_size 24 gives a scale of 0.75 and a shift of 21.6.
	/// </summary>
	void tex_font_req(string str, float x, float y, Color col)
	{
		int i, j;
		float sc;

		sc = font_size / 32.0f;
		y += (32 * sc) * 0.9f;

		for (i = 0; i < str.Length; i++) {
			if (font_render_flg == 0) tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
			for (j = 0; j < 2; j++) {
				CharacterInfo info;			
				if (tex_font_res[j].GetCharacterInfo(str[i], out info)) {
					draw_dynamic_str_tex(198, x, y, sc, sc, col, 0, info, j);
					// The ideographic space U+3000, and characters found in neither font, advance
					// by a full 32 * sc; other characters advance by their glyph width.
					if (str[i] == 0x3000) {
						x += 32 * sc;
					} else {
						x += (info.width) * sc;
					}
					break;
				}
			}
			if (j == 2) {
				x += 32 * sc;
			}
		}
	}

	/// <summary>
	/// Unlike tex_font_req, missing glyphs add no width and U+3000 adds its glyph width.
	/// </summary>
	int str_getWidth(string str)
	{
		int i, j;
		float sc;
		float t = 0;

		sc = font_size / 32.0f;

		for (i = 0; i < str.Length; i++) {

			if (font_render_flg == 0) tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));

			for (j = 0; j < 2; j++) {
				CharacterInfo info;			
				if (tex_font_res[j].GetCharacterInfo(str[i], out info)) {
					t += (info.width);
					break;
				}
			}
		}
		// Rounds to the nearest pixel; a total of 50 at scale 0.75 gives 37.5 + 0.5, which
		// truncates to 38.
		return (int)((t * sc)+0.5f);
	}

	/// <summary>
	/// The line height is 32 * sc rounded, so font_size 24 gives 24.
	/// </summary>
	int str_getHeight() {
		float sc;

		sc = font_size / 32.0f;
		return (int)((32 * sc) + 0.5f);
	}

	/// <summary>
	/// z is the current request count, so later requests sit nearer to the camera at z 5000.
	/// </summary>
	void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
	{
		vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, (float)(req_cnt));
		vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, (float)(req_cnt));
		vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, (float)(req_cnt));
		vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, (float)(req_cnt));
		
	}

	/// <summary>
	/// Rotates the four corners about (rcx, rcy), which is shifted by the draw offset because
	/// set_vert has already shifted the vertices.
	/// </summary>
	void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
	{
		rcx += draw_ofx;
		rcy += draw_ofy;

		for (int i = 0; i < 4; i++) {
			float x, y;
			float tx, ty;

			x = vert[i].x - rcx;
			y = vert[i].y - rcy;

			// With cos 0 and sin 1, a corner at relative (1, 0) moves to relative (0, -1).
			tx =  (float)((rcx + (x * System.Math.Cos(toRadians(roll)) + y * System.Math.Sin(toRadians(roll)))));
			ty =  (float)((rcy - (x * System.Math.Sin(toRadians(roll)) - y * System.Math.Cos(toRadians(roll)))));
			vert[i] = new Vector3(tx, ty, vert[i].z);
		}
	}

	/// <summary>
	/// Corners 0-3 map to the rectangle's top-left, top-right, bottom-right and bottom-left. For
	/// example, on a 256-wide texture with x 0, w 32 and pofs 0.5, u runs from 0.5/256 to 31.5/256.
	/// </summary>
	void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten)
	{
		float u1 = (x + pofs) / tex_tbl[tno].width;
		// v is flipped because texture v grows upward while y grows downward.
		float v1 = 1.0f - (y + pofs) / tex_tbl[tno].height;
		float u2 = (x + w - pofs) / tex_tbl[tno].width;
		float v2 = 1.0f - (y + h - pofs) / tex_tbl[tno].height;

		if (hanten == 0) {
			uv[0] = new Vector2(u1, v1);
			uv[1] = new Vector2(u2, v1);
			uv[2] = new Vector2(u2, v2);
			uv[3] = new Vector2(u1, v2);
		} else {
			uv[0] = new Vector2(u2, v1);
			uv[1] = new Vector2(u1, v1);
			uv[2] = new Vector2(u1, v2);
			uv[3] = new Vector2(u2, v2);
		}
	}
}
