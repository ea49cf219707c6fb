/*
 * Turns raw touch input into logical-screen touch events each frame and drives the per-frame game
 * loop, along with helpers that place, color and animate 3D objects and set up the 3D camera.
 * game_exec calls onTouchEvent, which maps each touch or mouse press to one of three pointer slots
 * and passes down, move and up events to onTouchEventSub. onTouchEventSub converts positions into
 * canvas coordinates and appends them to the sys_touch_on_buff ring buffer. The old_mv_x/old_mv_y
 * arrays are shared between these methods: -1 marks a free slot, and a down event is only sent for
 * a slot that is free. game_exec also steps the point-purchase request states and the gameMode
 * startup sequence. not_flip_cnt_ctrl sets not_render_flg, which game_exec reads to skip input
 * while frames are suppressed.
 */
using System;
using System.IO.Compression;
using System.Net.Security;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	// 画面・タッチ座標
	float view_x;
	float view_y;
	/// <summary>
	/// Logical display size. The set_*_touch_pos methods clamp touch coordinates into 0..disp_width
	/// and 0..disp_height.
	/// </summary>
	int disp_width;
	int disp_height;
	/// <summary>
	/// A nonzero value mirrors both raw touch axes, which rotates input by 180 degrees before it is
	/// scaled.
	/// </summary>
	int screen_rotate;
	int sys_width;
	int sys_height;
	/// <summary>
	/// Offset and size of the touch area inside sys_width/sys_height. onTouchEventSub uses them to
	/// move points into canvas space.
	/// </summary>
	int touch_offwidth;
	int touch_offheight;
	int touch_screen_width;
	int touch_screen_height;
	/// <summary>
	/// -9999 means the mirrored offset for a 180-degree canvas has not been computed yet.
	/// onTouchEventSub fills it in on first use.
	/// </summary>
	int calac_key_x = -9999;
	int calac_key_y = -9999;
	float canvas_scale = 1.0f;
	float canvas_rotate;
	public const int SYS_TOUCH_MAX = 32;	// sys_touch_on_buffの１バンク分
	/// <summary>
	/// Selects which bank of sys_touch_on_buff and sys_touch_on_cnt receives new events.
	/// </summary>
	int sys_touch_swap;
	/// <summary>
	/// Per-touch scratch for up to three touches in the current frame: logical x/y, the pointer
	/// slot each touch maps to, and a per-touch flag used while choosing which slots get down or up
	/// events.
	/// </summary>
	int[] key_newx = new int[3];
	int[] key_newy = new int[3];
	int[] key_newidx = new int[3];
	int[] key_flgp = new int[3];
	/// <summary>
	/// 0 means no pinch. 1 means pinching without much change, 2 means the fingers are closing by
	/// more than 3 pixels per frame, and 3 means they are opening by more than 3 pixels per frame.
	/// </summary>
	int pinch_flg;
	float pinch_dist;
	/// <summary>
	/// 9999 means no baseline distance has been recorded yet for the current two-finger contact.
	/// </summary>
	float pinch_old_dist = 9999f;
	/// <summary>
	/// cam_shake_time counts up while cam_shake_flg is set. cam_shake_time2 is a countdown for a
	/// smaller shake that runs when the flag is clear.
	/// </summary>
	int cam_shake_time;
	int cam_shake_time2;
	/// <summary>
	/// Nonzero while not_flip_cnt_ctrl is suppressing frames. game_exec then skips touch polling.
	/// </summary>
	int not_render_flg;
	bool lang_flg;
	string model_name;
	// 広告・課金
	int admob_show_interstitial_flg;
	int cb_show_interstitial_flg;
	int admob_cancel_item_buy_chk;
	/// <summary>
	/// Point-purchase request state read by game_exec. 6 starts a purchase, 7 starts a point check,
	/// 8 waits for the dialog, and 0 means idle.
	/// </summary>
	int kakin_req_flg;
	int kakin_ans_flg;
	int kakin_cancel_flg;
	int first_exec_flg;
	public int next_pause_on;
	public int next_pause_wait;
	// 3Dオブジェクトのアニメーション (cobj_data_del_flgと同数)
	int[] cobj_ani_st = new int[KEY_DIR_21];
	/// <summary>
	/// Per-object animation state in frames: start frame, end frame, elapsed frames, a nonzero stop
	/// flag that holds the end frame, and a loop flag. All are indexed like GSYS.cobj_data_obj.
	/// </summary>
	int[] cobj_ani_ed = new int[KEY_DIR_21];
	int[] cobj_ani_tim = new int[KEY_DIR_21];
	int[] cobj_ani_stop = new int[KEY_DIR_21];
	bool[] cobj_ani_loop_flg = new bool[KEY_DIR_21];


	/// <summary>
	/// Sets col on every material of every Renderer under obj, including obj itself. A null obj
	/// does nothing.
	/// </summary>
	private void g3d_col_set_sub(GameObject obj, Color col)
	{
		if (obj != null)
		{
			Renderer[] componentsInChildren = obj.GetComponentsInChildren<Renderer>();
			int mat_num;
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				mat_num = componentsInChildren[i].materials.Length;
				for (int j = 0; j < mat_num; j++)
				{
					componentsInChildren[i].materials[j].color = col;
				}
			}
		}
	}

	private void g3d_col_set2(int gobj_idx, Color col, string ren_name)
	{
		this.g3d_col_set_sub2(GSYS.cobj_data_obj[gobj_idx], col, ren_name);
	}

	/// <summary>
	/// Works like g3d_col_set_sub but only recolors renderers whose GameObject name equals ren_name
	/// exactly. No match leaves everything unchanged.
	/// </summary>
	private void g3d_col_set_sub2(GameObject obj, Color col, string ren_name)
	{
		if (obj != null)
		{
			Renderer[] componentsInChildren = obj.GetComponentsInChildren<Renderer>();
			int mat_num;
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (ren_name == componentsInChildren[i].name)
				{
					mat_num = componentsInChildren[i].materials.Length;
					for (int j = 0; j < mat_num; j++)
					{
						componentsInChildren[i].materials[j].color = col;
					}
				}
			}
		}
	}

	/// <summary>
	/// Seeks the object's default Animation clip to an absolute time in seconds. With loop set,
	/// time wraps by the clip length, so 5 s on a 2 s clip becomes 1 s.
	/// </summary>
	private void g3d_animation(GameObject gobj, float time, bool loop)
	{
		if (gobj != null)
		{
			if (loop)
			{
				time %= gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].length;
			}
			gobj.GetComponent<Animation>()[gobj.GetComponent<Animation>().clip.name].time = time;
		}
	}

	private void M_animate2(int cobj_num)
	{
		// The current frame is the start frame plus elapsed frames. With start 30 and tim 50,
		// frame 80 is shown, or the end frame 60 if the stop flag is nonzero.
		int time = this.cobj_ani_tim[cobj_num] + this.cobj_ani_st[cobj_num];
		if (this.cobj_ani_st[cobj_num] + this.cobj_ani_tim[cobj_num] >= this.cobj_ani_ed[cobj_num] && this.cobj_ani_stop[cobj_num] != 0)
		{
			time = this.cobj_ani_ed[cobj_num];
		}
		this.M_animate2_sub(cobj_num, time, this.cobj_ani_loop_flg[cobj_num]);
	}

	private void M_animate2_sub(int cobj_num, int time, bool loop)
	{
		// Converts frames to seconds at 60 per second. For example, 90 frames becomes 1.5 s.
		float time_sec = (float)time / 60f;
		this.g3d_animation(GSYS.cobj_data_obj[cobj_num], time_sec, loop);
	}

	private void draw3d_start_sub(int x, int y, int w, int h, float c_near, float c_far)
	{
		// Flushes queued draw requests in the current mode before switching the renderer into 3D
		// setup for the given viewport.
		this.req_flush(1);
		this.g3d_req_init(x, y, w, h, c_near, c_far);
	}

	private void draw3d_start(int x, int y, int w, int h)
	{
		// Uses default clip planes of -50 near and 1000 far.
		this.draw3d_start_sub(x, y, w, h, -50f, 1000f);
	}

	private void draw3d_end()
	{
		// Flushes pending 3D draws before returning to 2D mode, so queued 3D requests are not
		// drawn with 2D state.
		this.req_flush(1);
		this.g2d_req_init(1f);
	}

	private Vector3 draw3d_camera_pos_get()
	{
		return gcam.GetComponent<Camera>().transform.position;
	}

	private Quaternion draw3d_camera_rot_get()
	{
		return gcam.GetComponent<Camera>().transform.rotation;
	}

	private Vector3 shake_cam_chk(Vector3 cam_vec)
	{
		if (this.cam_shake_flg)
		{
			// Divides the counter by 2 and keeps two bits, giving a four-step cycle where each
			// step lasts two frames. Steps 0 and 2 move the camera, and steps 1 and 3 leave it in
			// place.
			int shake_pha = this.cam_shake_time / 2 & 3;
			if (shake_pha == 0)
			{
				cam_vec.y += 0.1f;
			}
			else if (shake_pha == 2)
			{
				cam_vec.x += 0.2f;
				cam_vec.y -= 0.1f;
			}
			this.cam_shake_time++;
		}
		else if (this.cam_shake_time2 != 0)
		{
			// Applies a small diagonal jitter while bit 2 of the countdown is clear, and
			// decrements the countdown once per call until it reaches zero.
			int shake_pha = this.cam_shake_time2 & 2;
			if (shake_pha == 0)
			{
				cam_vec.y += 0.01f;
				cam_vec.x += 0.01f;
			}
			else if (shake_pha == 1)
			{
				cam_vec.x -= 0.01f;
				cam_vec.y -= 0.01f;
			}
			this.cam_shake_time2--;
		}
		return cam_vec;
	}

	private void cam_aspect_chk()
	{
		float scr_aspect = (float)this.screen_height / (float)this.screen_width;
		// Resets the viewport to full size first, so pixelHeight and pixelWidth measure the whole
		// output before the ratio is compared.
		gcam.GetComponent<Camera>().rect = new Rect(0f, 0f, 1f, 1f);
		float cam_aspect = (float)gcam.GetComponent<Camera>().pixelHeight / (float)gcam.GetComponent<Camera>().pixelWidth;
		float view_size;
		// Fits the game's screen_width x screen_height aspect inside the camera and centers it.
		// For a 960x640 game on a 1920x1080 camera, the ratios are 0.667 and 0.5625, so view_size
		// is 0.844 and the game area is pillarboxed at x 0.078.
		if (scr_aspect > cam_aspect)
		{
			view_size = cam_aspect / scr_aspect;
			gcam.GetComponent<Camera>().rect = new Rect((1f - view_size) * 0.5f, 0f, view_size, 1f);
		}
		else
		{
			view_size = scr_aspect / cam_aspect;
			gcam.GetComponent<Camera>().rect = new Rect(0f, (1f - view_size) * 0.5f, 1f, view_size);
		}
	}

	private void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov)
	{
		// Passes the position through shake_cam_chk so any active shake offset is added. Every
		// call also advances the shake counters.
		gcam.GetComponent<Camera>().transform.position = this.shake_cam_chk(cam);
		gcam.GetComponent<Camera>().transform.up = up;
		gcam.GetComponent<Camera>().transform.rotation = rot;
		gcam.GetComponent<Camera>().fieldOfView = fov;
		this.cam_aspect_chk();
	}

	private void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up)
	{
		gcam.GetComponent<Camera>().transform.position = cam;
		gcam.GetComponent<Camera>().transform.up = up;
		// Aims the camera at look. This overload leaves field of view and the viewport rect
		// unchanged.
		gcam.GetComponent<Camera>().transform.LookAt(look);
	}

	private void draw3d_camera(Matrix4x4 mat)
	{
		// Replaces the view matrix directly. Unity keeps using this matrix instead of the
		// transform until ResetWorldToCameraMatrix is called.
		gcam.GetComponent<Camera>().worldToCameraMatrix = mat;
	}

	private void M_postTranslate2(int cobj_num, float x, float y, float z)
	{
		if (GSYS.cobj_data_obj[cobj_num] != null)
		{
			// Sets the world position absolutely, and does nothing for an empty object slot.
			GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x, y, z);
		}
	}

	private void M_postRotate2(int cobj_num, float x, float y, float z)
	{
		Vector3 euler = new Vector3(x, y, z);
		if (GSYS.cobj_data_obj[cobj_num] != null)
		{
			// Rotates relative to the current orientation, so repeated calls accumulate.
			// M_postRotate below sets an absolute rotation instead.
			GSYS.cobj_data_obj[cobj_num].transform.Rotate(euler);
		}
	}

	private void M_postRotate(int cobj_num, float x, float y, float z)
	{
		Vector3 euler = new Vector3(x, y, z);
		if (GSYS.cobj_data_obj[cobj_num] != null)
		{
			GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(euler);
		}
	}

	private void M_postScale(int cobj_num, float x, float y, float z)
	{
		Vector3 localScale = new Vector3(x, y, z);
		if (GSYS.cobj_data_obj[cobj_num] != null)
		{
			GSYS.cobj_data_obj[cobj_num].transform.localScale = localScale;
		}
	}

	private void keep_read_tex_name_reset()
	{
		// Clears all 200 cached texture names to the empty string.
		for (int i = 0; i < 200; i++)
		{
			this.keep_read_tex_name[i] = string.Empty;
		}
	}

	private int hard_shadow_chk(int mode)
	{
		int result = 0;
		// Only mode 0 inspects the OS string and GPU device name. Any other mode returns the
		// initial 0.
		if (mode == 0)
		{
			string operatingSystem = SystemInfo.operatingSystem;
			if (operatingSystem.Contains("OS 2"))
			{
				result = 0;
			}
			operatingSystem = SystemInfo.graphicsDeviceName;
			if (operatingSystem.Contains("Tegra"))
			{
				result = 0;
			}
			if (operatingSystem.Contains("Adreno (TM) 205") || operatingSystem.Contains("Adreno (TM) 220"))
			{
				result = 0;
			}
			if (operatingSystem.Contains("PowerVR"))
			{
				result = 0;
			}
		}
		return result;
	}

	public void onTouchEvent()
	{
		int num = 0;
		// Touch positions are cleared every frame, so touch_pos_x/y hold -1 unless a touch sets
		// them again this frame. flick_end_flg is reset each frame as well.
		this.touch_pos_clr();
		this.flick_end_flg = 0;
		// Only one key path is handled per frame. The key compared against KEY_DIR_13, then Menu,
		// then the external key handler otherwise.
		if (Input.GetKeyDown((KeyCode)KEY_DIR_13))
		{
			this.onKeyEventBack(0);
		}
		else if (Input.GetKeyDown(KeyCode.Menu))
		{
			this.onKeyEventMenu();
		}
		else
		{
			this.icade_key_event_chk();
		}
		int pos_x = 0;
		int pos_y = 0;
		if (num == 0)
		{
			int touch_num = Input.touchCount;
			// At most three touches are tracked because the pointer slots, the key_new* arrays and
			// the slot flags each have three entries.
			if (touch_num > 3)
			{
				touch_num = 3;
			}
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (i >= 3)
				{
					break;
				}
				Touch touch = Input.GetTouch(i);
				pos_x = (int)touch.position.x;
				pos_y = (int)touch.position.y;
				// Unity places the origin at the bottom-left, so y is flipped. The point is then
				// converted to logical space. For example, with pixelHeight 1080, raw y 80 becomes
				// 1000, and with view_y 60 and view_scale 1.5 it becomes (1000-60)/1.5 = 626.
				pos_y = camera.pixelHeight - pos_y;
				if (this.screen_rotate != 0)
				{
					pos_x = camera.pixelWidth - pos_x;
					pos_y = camera.pixelHeight - pos_y;
				}
				this.key_newx[i] = (int)(((float)pos_x - view_x) / view_scale);
				this.key_newy[i] = (int)(((float)pos_y - view_y) / view_scale);
				int ptr_ofs = 0;
				// Moving touches search with offset 0 and widen by 80. Other phases use KEY_DIR_12
				// for both values when matching a touch to a pointer slot.
				int ptr_ofs_add = 80;
				if (touch.phase != TouchPhase.Moved)
				{
					ptr_ofs = KEY_DIR_12;
					ptr_ofs_add = KEY_DIR_12;
				}
				// In this mode the finger id is used directly as the slot when it is 0-2. Higher
				// ids retry getPointerId with the offsets scaled by 1 and then 2. If no slot is
				// found, slot 2 is used, so the index always stays in range.
				if (gameLibWork.sys_save[KEY_DIR_4] == 0)
				{
					this.key_newidx[i] = touch.fingerId;
					if (this.key_newidx[i] >= 3)
					{
						int ofs_mul = 1;
						this.key_newidx[i] = -1;
						while (this.key_newidx[i] == -1 && ofs_mul < 3)
						{
							this.key_newidx[i] = this.getPointerId(this.key_newx[i], this.key_newy[i], ptr_ofs * ofs_mul, ptr_ofs_add * ofs_mul);
							ofs_mul++;
						}
					}
					if (this.key_newidx[i] == -1)
					{
						this.key_newidx[i] = 2;
					}
				}
				else
				{
					// In the other mode the slot always comes from getPointerId, and it can stay
					// -1. Later code skips touches whose slot is -1.
					this.key_newidx[i] = this.getPointerId(this.key_newx[i], this.key_newy[i], ptr_ofs, ptr_ofs_add);
				}
			}
			for (int i = 0; i < touch_num; i++)
			{
				int index = i;
				Touch touch = Input.GetTouch(i);
				switch (touch.phase)
				{
				case TouchPhase.Began:
				case TouchPhase.Stationary:
				{
					// Flags every touch that has a slot. A flagged touch whose slot is free
					// (old_mv_x is -1) gets a down event, and sys_key_old_cnt counts how many
					// pointers are down.
					for (int j = 0; j < 3; j++)
					{
						this.key_flgp[j] = 0;
					}
					for (int j = 0; j < touch_num; j++)
					{
						pos_x = this.key_newx[j];
						pos_y = this.key_newy[j];
						int ptr_idx = this.key_newidx[j];
						if (ptr_idx != -1)
						{
							this.key_flgp[j] = 1;
						}
					}
					if (sys_key_old_cnt < 0L)
					{
						sys_key_old_cnt = 0L;
					}
					for (int j = 0; j < 3; j++)
					{
						// The slot check comes before indexing old_mv_x, so a -1 slot is never
						// used as an index.
						if (this.key_flgp[j] != 0 && old_mv_x[this.key_newidx[j]] == -1)
						{
							this.onTouchEventSub(this.key_newidx[j], this.key_newx[j], this.key_newy[j], 0);
							sys_key_old_cnt += 1L;
						}
					}
					// Only the first two touches update touch_pos, first_touch_pos and the touch
					// particle. Particles are shown only when the saved setting is on and no
					// interstitial ad is showing.
					if (i < 2)
					{
						if (gameLibWork.sys_save[KEY_DIR_MENU] != 0 && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0)
						{
							Glb.Wk.touch_particle.make_particle(pos_x, pos_y);
						}
						this.set_touch_pos(this.key_newidx[i], this.key_newx[i], this.key_newy[i]);
						if (touch.phase == TouchPhase.Began)
						{
							this.set_first_touch_pos(this.key_newidx[i], this.key_newx[i], this.key_newy[i]);
						}
					}
					break;
				}
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
				{
					int keep_touch_num = touch_num;
					// When the counted down events cover all current touches, every flagged slot
					// still holding a position gets an up event at its last position, and touch_num
					// shrinks. keep_touch_num restores touch_num for the move loop below.
					if (sys_key_old_cnt >= touch_num)
					{
						for (int j = 0; j < 3; j++)
						{
							this.key_flgp[j] = 1;
						}
						for (int j = 0; j < touch_num; j++)
						{
							pos_x = this.key_newx[j];
							pos_y = this.key_newy[j];
							int ptr_idx = this.key_newidx[j];
							if (ptr_idx != -1)
							{
								this.key_flgp[j] = 0;
							}
						}
						if (this.key_newidx[index] != -1)
						{
							this.key_flgp[this.key_newidx[index]] = 1;
						}
						for (int j = 0; j < 3; j++)
						{
							if (this.key_flgp[j] != 0 && this.key_newidx[j] != -1 && old_mv_x[this.key_newidx[j]] != -1)
							{
								this.onTouchEventSub(this.key_newidx[j], old_mv_x[this.key_newidx[j]], old_mv_y[this.key_newidx[j]], 1);
								touch_num--;
							}
						}
					}
					else
					{
						// Fewer pointers are recorded than current touches, so only this touch's
						// own slot gets an up event, at its last recorded position.
						int ptr_idx = this.key_newidx[index];
						if (ptr_idx != -1 && old_mv_x[ptr_idx] != -1)
						{
							this.onTouchEventSub(ptr_idx, old_mv_x[ptr_idx], old_mv_y[ptr_idx], 1);
						}
					}
					this.set_last_touch_pos(this.key_newidx[i], this.key_newx[i], this.key_newy[i]);
					// Records the number of pointers still down after the up events, which the
					// next release compares against.
					sys_key_old_cnt = touch_num;
					touch_num = keep_touch_num;
					break;
				}
				}
				if (touch.phase == TouchPhase.Moved)
				{
					// For a moving touch, index becomes -1 so its own slot is included in the move
					// pass. Otherwise the touch handled above is skipped, because it just got its
					// down or up event.
					index = -1;
				}
				for (int j = 0; j < touch_num; j++)
				{
					if (this.key_newidx[j] != -1)
					{
						pos_x = this.key_newx[j];
						pos_y = this.key_newy[j];
						int ptr_idx = this.key_newidx[j];
						if (j != index)
						{
							if (old_mv_x[ptr_idx] != -1)
							{
								// A move event goes out when the position changed or the phase is
								// Moved. onTouchEventSub still drops moves of less than 3 pixels
								// on both axes.
								if (old_mv_x[ptr_idx] != pos_x || old_mv_y[ptr_idx] != pos_y || touch.phase == TouchPhase.Moved)
								{
									this.onTouchEventSub(ptr_idx, pos_x, pos_y, 2);
									if (j < 2)
									{
										if (gameLibWork.sys_save[KEY_DIR_MENU] != 0 && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0)
										{
											Glb.Wk.touch_particle.make_particle(pos_x, pos_y);
										}
										this.set_touch_pos(this.key_newidx[j], this.key_newx[j], this.key_newy[j]);
									}
								}
							}
						}
					}
				}
			}
			// Pinch distance is measured in raw screen pixels between the first two touches, not
			// in logical coordinates.
			if (Input.touchCount >= 2)
			{
				Touch touch0 = Input.GetTouch(0);
				Touch touch1 = Input.GetTouch(1);
				this.pinch_dist = Vector2.Distance(touch0.position, touch1.position);
				if (this.pinch_old_dist != 9999f)
				{
					float dist_add = this.pinch_dist - this.pinch_old_dist;
					// Before a pinch starts the baseline is not updated, so the distance change is
					// measured from the first two-finger frame. A pinch starts only once that
					// change exceeds 50 pixels. Touch positions are then cleared so the gesture is
					// not also read as a tap.
					if (this.pinch_flg == 0)
					{
						if (dist_add < 0f)
						{
							dist_add *= -1f;
						}
						if (dist_add > 50f)
						{
							this.pinch_flg = 1;
							this.touch_pos_clr();
						}
					}
					else if (dist_add > 3f)
					{
						this.pinch_flg = 3;
					}
					else if (dist_add < -3f)
					{
						this.pinch_flg = 2;
					}
					else
					{
						this.pinch_flg = 1;
					}
				}
				// Once pinching, the baseline follows every frame, so the 3-pixel thresholds
				// compare consecutive frames.
				if (this.pinch_flg != 0 || this.pinch_old_dist == 9999f)
				{
					this.pinch_old_dist = this.pinch_dist;
				}
			}
			else
			{
				// Releasing a pinch clears touch positions again and resets the state to no pinch
				// with no baseline.
				if (this.pinch_flg != 0)
				{
					this.touch_pos_clr();
				}
				this.pinch_flg = 0;
				this.pinch_old_dist = 9999f;
			}
		}
		else if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(0))
		{
			// In the mouse path the left button acts as a single touch in pointer slot 0. Down,
			// held and up map to the same down, move and up handling as touches, with key_flgp
			// indexed by slot.
			int index = 0;
			int touch_num = 1;
			int ptr_ofs = 0;
			int ptr_ofs_add = 80;
			if (!Input.GetMouseButton(0))
			{
				ptr_ofs = KEY_DIR_12;
				ptr_ofs_add = KEY_DIR_12;
			}
			pos_x = (int)Input.mousePosition.x;
			pos_y = (int)Input.mousePosition.y;
			pos_y = camera.pixelHeight - pos_y;
			if (this.screen_rotate != 0)
			{
				pos_x = camera.pixelWidth - pos_x;
				pos_y = camera.pixelHeight - pos_y;
			}
			this.key_newx[index] = (int)(((float)pos_x - view_x) / view_scale);
			this.key_newy[index] = (int)(((float)pos_y - view_y) / view_scale);
			if (gameLibWork.sys_save[KEY_DIR_4] == 0)
			{
				// This sets slot 0 directly, so the getPointerId fallback below is not reached in
				// this mode.
				this.key_newidx[index] = 0;
				if (this.key_newidx[index] >= 3)
				{
					this.key_newidx[index] = this.getPointerId(this.key_newx[index], this.key_newy[index], ptr_ofs, ptr_ofs_add);
				}
			}
			else
			{
				this.key_newidx[index] = this.getPointerId(this.key_newx[index], this.key_newy[index], ptr_ofs, ptr_ofs_add);
			}
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
			{
				for (int k = 0; k < 3; k++)
				{
					this.key_flgp[k] = 0;
				}
				for (int j = 0; j < touch_num; j++)
				{
					pos_x = this.key_newx[j];
					pos_y = this.key_newy[j];
					int ptr_idx = this.key_newidx[j];
					if (ptr_idx != -1)
					{
						this.key_flgp[ptr_idx] = 1;
					}
				}
				if (sys_key_old_cnt < 0L)
				{
					sys_key_old_cnt = 0L;
				}
				for (int k = 0; k < 3; k++)
				{
					if (this.key_flgp[k] != 0 && old_mv_x[k] == -1)
					{
						this.onTouchEventSub(k, this.key_newx[k], this.key_newy[k], 0);
						sys_key_old_cnt += 1L;
					}
				}
				if (gameLibWork.sys_save[KEY_DIR_MENU] != 0 && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0)
				{
					Glb.Wk.touch_particle.make_particle(pos_x, pos_y);
				}
				this.set_touch_pos(this.key_newidx[0], this.key_newx[0], this.key_newy[0]);
				if (Input.GetMouseButtonDown(0))
				{
					this.set_first_touch_pos(this.key_newidx[0], this.key_newx[0], this.key_newy[0]);
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				int keep_touch_num = touch_num;
				if (sys_key_old_cnt >= touch_num)
				{
					for (int k = 0; k < 3; k++)
					{
						this.key_flgp[k] = 1;
					}
					for (int j = 0; j < touch_num; j++)
					{
						pos_x = this.key_newx[j];
						pos_y = this.key_newy[j];
						int ptr_idx = this.key_newidx[j];
						if (ptr_idx != -1)
						{
							this.key_flgp[ptr_idx] = 0;
						}
					}
					if (this.key_newidx[index] != -1)
					{
						this.key_flgp[this.key_newidx[index]] = 1;
					}
					for (int k = 0; k < 3; k++)
					{
						if (this.key_flgp[k] != 0 && old_mv_x[k] != -1)
						{
							this.onTouchEventSub(k, old_mv_x[k], old_mv_y[k], 1);
							touch_num--;
						}
					}
				}
				else
				{
					int ptr_idx = this.key_newidx[index];
					if (ptr_idx != -1 && old_mv_x[ptr_idx] != -1)
					{
						this.onTouchEventSub(ptr_idx, old_mv_x[ptr_idx], old_mv_y[ptr_idx], 1);
					}
				}
				this.set_last_touch_pos(this.key_newidx[0], this.key_newx[0], this.key_newy[0]);
				sys_key_old_cnt = touch_num;
				touch_num = keep_touch_num;
			}
			if (Input.GetMouseButton(0))
			{
				index = -1;
			}
			for (int j = 0; j < touch_num; j++)
			{
				if (this.key_newidx[j] != -1)
				{
					pos_x = this.key_newx[j];
					pos_y = this.key_newy[j];
					int ptr_idx = this.key_newidx[j];
					if (j != index)
					{
						if (old_mv_x[ptr_idx] != -1)
						{
							if (old_mv_x[ptr_idx] != pos_x || old_mv_y[ptr_idx] != pos_y)
							{
								this.onTouchEventSub(ptr_idx, pos_x, pos_y, 2);
							}
						}
					}
					if (j == 0)
					{
						if (gameLibWork.sys_save[KEY_DIR_MENU] != 0 && admob_show_interstitial_flg == 0 && cb_show_interstitial_flg == 0)
						{
							Glb.Wk.touch_particle.make_particle(pos_x, pos_y);
						}
						this.set_touch_pos(this.key_newidx[j], this.key_newx[j], this.key_newy[j]);
					}
				}
			}
		}
	}

	public void onTouchEventSub(int idx, int x, int y, int ev)
	{
		if (ev == 2)
		{
			// Move events within 3 pixels on both axes are dropped before old_mv is updated. Small
			// jitter therefore neither reaches the buffer nor moves the reference point. For
			// example, a move from (100,100) to (102,98) is ignored.
			int diff_x = old_mv_x[idx] - x;
			int diff_y = old_mv_y[idx] - y;
			if (diff_x < 0)
			{
				diff_x *= -1;
			}
			if (diff_y < 0)
			{
				diff_y *= -1;
			}
			if (diff_x < 3 && diff_y < 3)
			{
				return;
			}
		}
		// Storing the raw position marks the slot as active. The down checks in onTouchEvent use
		// this.
		old_mv_x[idx] = x;
		old_mv_y[idx] = y;
		// For a 180-degree canvas the point is made relative to the mirrored touch-area origin and
		// then flipped inside the touch area. Otherwise only the touch-area offset is removed.
		if (canvas_rotate == 180f)
		{
			if (calac_key_x == -9999)
			{
				calac_key_x = sys_width - (touch_offwidth + touch_screen_width);
				calac_key_y = sys_height - (touch_offheight + touch_screen_height);
			}
			x -= calac_key_x;
			y -= calac_key_y;
			x = touch_screen_width - x;
			y = touch_screen_height - y;
		}
		else
		{
			x -= touch_offwidth;
			y -= touch_offheight;
		}
		// Scales into canvas units. With canvas_scale 2, x 300 becomes 150. The result is kept in
		// old_mv_x2/old_mv_y2 alongside the raw values.
		x = (int)((float)x / canvas_scale);
		y = (int)((float)y / canvas_scale);
		old_mv_x2[idx] = x;
		old_mv_y2[idx] = y;
		// Each event takes the next entry in the current bank's ring of SYS_TOUCH_MAX entries. A
		// count of 31 writes entry 31 and wraps the counter to 0, so the oldest unread entries get
		// overwritten.
		int buf_idx = sys_touch_on_cnt[sys_touch_swap];
		sys_touch_on_cnt[sys_touch_swap] = (sys_touch_on_cnt[sys_touch_swap] + 1) % SYS_TOUCH_MAX;
		switch (ev)
		{
		// The buffer event codes differ from ev: down writes 0, up (ev 1) writes 2, and move (ev
		// 2) writes 1. Entries 1 and 2 hold the canvas x and y.
		case 0:
			this.shared_data.touch_sensor_flg = 1;
			sys_touch_on_buff[sys_touch_swap, buf_idx, 0] = 0;
			sys_touch_on_buff[sys_touch_swap, buf_idx, 1] = x;
			sys_touch_on_buff[sys_touch_swap, buf_idx, 2] = y;
			break;
		case 1:
			sys_touch_on_buff[sys_touch_swap, buf_idx, 0] = 2;
			sys_touch_on_buff[sys_touch_swap, buf_idx, 1] = x;
			sys_touch_on_buff[sys_touch_swap, buf_idx, 2] = y;
			// An up event frees the slot by resetting both the raw and canvas positions to -1. The
			// next touch on this slot therefore counts as a new down.
			old_mv_x[idx] = -1;
			old_mv_y[idx] = -1;
			old_mv_x2[idx] = -1;
			old_mv_y2[idx] = -1;
			break;
		case 2:
			sys_touch_on_buff[sys_touch_swap, buf_idx, 0] = 1;
			sys_touch_on_buff[sys_touch_swap, buf_idx, 1] = x;
			sys_touch_on_buff[sys_touch_swap, buf_idx, 2] = y;
			break;
		}
	}

	public void set_touch_pos(int idx, int x, int y)
	{
		// Stores the logical position clamped to 0..disp_width and 0..disp_height. For example, x
		// -5 becomes 0. The last and first variants below follow the same rule.
		this.touch_pos_x[idx] = x;
		this.touch_pos_y[idx] = y;
		if (this.touch_pos_x[idx] < 0)
		{
			this.touch_pos_x[idx] = 0;
		}
		else if (this.touch_pos_x[idx] > this.disp_width)
		{
			this.touch_pos_x[idx] = this.disp_width;
		}
		if (this.touch_pos_y[idx] < 0)
		{
			this.touch_pos_y[idx] = 0;
		}
		else if (this.touch_pos_y[idx] > this.disp_height)
		{
			this.touch_pos_y[idx] = this.disp_height;
		}
	}

	public void set_last_touch_pos(int idx, int x, int y)
	{
		this.last_touch_pos_x[idx] = x;
		this.last_touch_pos_y[idx] = y;
		if (this.last_touch_pos_x[idx] < 0)
		{
			this.last_touch_pos_x[idx] = 0;
		}
		else if (this.last_touch_pos_x[idx] > this.disp_width)
		{
			this.last_touch_pos_x[idx] = this.disp_width;
		}
		if (this.last_touch_pos_y[idx] < 0)
		{
			this.last_touch_pos_y[idx] = 0;
		}
		else if (this.last_touch_pos_y[idx] > this.disp_height)
		{
			this.last_touch_pos_y[idx] = this.disp_height;
		}
	}

	public void set_first_touch_pos(int idx, int x, int y)
	{
		this.first_touch_pos_x[idx] = x;
		this.first_touch_pos_y[idx] = y;
		if (this.first_touch_pos_x[idx] < 0)
		{
			this.first_touch_pos_x[idx] = 0;
		}
		else if (this.first_touch_pos_x[idx] > this.disp_width)
		{
			this.first_touch_pos_x[idx] = this.disp_width;
		}
		if (this.first_touch_pos_y[idx] < 0)
		{
			this.first_touch_pos_y[idx] = 0;
		}
		else if (this.first_touch_pos_y[idx] > this.disp_height)
		{
			this.first_touch_pos_y[idx] = this.disp_height;
		}
	}

	public void touch_pos_clr()
	{
		// -1 in all three slots means no touch position this frame. Callers use this at frame
		// start and when a pinch begins or ends.
		for (int i = 0; i < 3; i++)
		{
			this.touch_pos_x[i] = -1;
			this.touch_pos_y[i] = -1;
			this.last_touch_pos_x[i] = -1;
			this.last_touch_pos_y[i] = -1;
			this.first_touch_pos_x[i] = -1;
			this.first_touch_pos_y[i] = -1;
		}
	}

	public void priritec_kakin_init()
	{
		// Sets the point maximum to 15000 through the native binding. gameMode 0 startup calls it
		// once.
		Binding.priritec_point_max_set(15000);
	}

	public void game_exec()
	{
		int move_key_flg = 0;
		// Touch input and double-touch handling are skipped while frames are suppressed. The
		// controllers below still run every frame.
		if (not_render_flg == 0)
		{
			onTouchEvent();
			double_touch_ctrl();
		}
		Slb.SndDrv.snd_drv_ctrl();
		sys_touch_ctrl();
		key_ctrl();
		icade_key_ctrl();
		// A key request with -2 opens the frame's key registration. The -3 request near the end,
		// and sys_key_ctrl_end, close it.
		sys_key_req(-2, -1, -1, -1, -1, 0, 0);
		drag_area_reset();
		if (kakin_req_flg == 8)
		{
			// Waits until no pause is pending. Until then the screen is filled with a solid
			// rectangle and the frame ends early.
			if (GSYS.next_pause_wait == 0 && GSYS.next_pause_on == 0)
			{
				// While the dialog still reports something other than -1, the frame ends here, so
				// nothing else runs during the purchase UI.
				if (Binding.priritec_point_dialog() != -1)
				{
					return;
				}
				int num2 = Binding.user_priritec_point_add_get();
				kakin_point_set(gameLibWork, num2);
				// When the purchase started with ads still enabled, analytics index 81 or 82 is
				// sent if ads are now disabled. The choice depends on scr_flg[229].
				if (admob_cancel_item_buy_chk == 1)
				{
					if (ad_disable_chk())
					{
						if (gameLibWork.scr_flg[229] == 0)
						{
							analytics_send_idx(gameLibWork, 81, 1L);
						}
						else
						{
							analytics_send_idx(gameLibWork, 82, 1L);
						}
					}
					admob_cancel_item_buy_chk = 0;
				}
				if (ad_disable_chk())
				{
					ad_banner_hide(gameLibWork);
				}
				first_exec_flg = 2;
				Binding.priritec_plugin_end();
				kakin_req_flg = 0;
			}
			else
			{
				fillRectRGB(0, 0, screen_width, screen_height, -16777216, -1, 1);
				return;
			}
		}
		// The game is painted only when no purchase request is active or an answer or cancel was
		// flagged. Otherwise the request is advanced instead.
		if (kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0)
		{
			paint_sub(gameLibWork);
		}
		else if (kakin_req_flg == 6)
		{
			// States 6 and 7 both move to 8 in a single frame after starting the native plugin. 6
			// opens a point purchase and 7 a point check. Any other nonzero value ends the plugin
			// and returns to 0.
			kakin_req_flg = 8;
			admob_cancel_item_buy_chk = 1;
			if (ad_disable_chk())
			{
				admob_cancel_item_buy_chk = 0;
			}
			Binding.priritec_plugin_init();
			Binding.priritec_point_buy();
		}
		else if (kakin_req_flg == 7)
		{
			kakin_req_flg = 8;
			admob_cancel_item_buy_chk = 0;
			Binding.priritec_plugin_init();
			Binding.priritec_point_chk();
		}
		else if (kakin_req_flg != 0)
		{
			Binding.priritec_plugin_end();
			kakin_req_flg = 0;
		}
		vib_ctrl();
		jingle_play_chk();
		switch (gameWork.gameMode)
		{
		// Startup runs once per mode: 0 sets up language, window flags, the device model name and
		// the native helpers, then 1 or 2 goes to 3. Mode 3 sets not_flip_cnt to 2 so the next
		// frames are not shown, and every later mode runs the main branch.
		case 0:
			if (!this.lang_flg)
			{
				this.lang_flg = true;
				int lang = game_language_get();
				if (lang >= 0)
				{
					// A negative language result keeps the current japan setting. 0 selects
					// Japanese, and any other value clears it.
					if (lang == 0)
					{
						japan = true;
					}
					else
					{
						japan = false;
					}
				}
			}
			this.shared_data.sys_window_flg = KEY_DIR_18;
			this.shared_data.syswindow_key_on_wait = 0;
			this.shared_data.crack_flg = this.crack_chk();
			model_name = Binding.model_name_get();
			this.xplay_ctrl_init();
			this.notify_ctrl_init();
			this.priritec_kakin_init();
			gameWork.gameMode = 1;
			break;
		case 1:
		case 2:
			gameWork.gameMode = 3;
			break;
		case 3:
			gameLibWork.not_flip_cnt = 2;
			gameWork.gameMode = 4;
			break;
		default:
		{
			xplay_ctrl();
			if (this.shared_data.key_spr_not_draw == 0)
			{
				if ((this.shared_data.sys_window_flg & 545) != 0)
				{
					this.shared_data.syswindow_key_on_wait = 0;
				}
				if (gameLibWork.heal_auto_pha == 0 && (this.shared_data.syswindow_key_on_wait > 0 || ((this.shared_data.sys_window_flg & 257) == 0 && (((this.shared_data.sys_window_flg & KEY_DIR_18) == 0 && this.shared_data.precious_menu_flg == 0 && this.shared_data.result_menu_flg == 0 && (this.shared_data.sys_window_flg & KEY_DIR_2) != 0) || (this.shared_data.sys_window_flg & KEY_DIR_ASTER) == 0))))
				{
					int btn_typ = select_btn_typ_get(gameLibWork);
					if (btn_typ != 0)
					{
						int size_per = 100;
						// With size_per at 100 the button keeps its image size plus KEY_DIR_26.
						// Its position is shifted by the display and screen offsets.
						int x = 726 + this.disp_size_ofs;
						int y = 448 + this.screen_ofy;
						this.sys_key_req(10, x, y, (get_sys_image_size(0, 0) + KEY_DIR_26) * size_per / 100, (get_sys_image_size(0, 1) + KEY_DIR_26) * size_per / 100, 1, 2);
					}
					if (gameLibWork.sys_save[KEY_DIR_14] > 1 && gameLibWork.sys_save[KEY_DIR_17] == 0)
					{
						if ((this.shared_data.sys_window_flg & KEY_DIR_2) != 0 && this.shared_data.syswindow_key_on_wait < KEY_DIR_SC_DN)
						{
							this.shared_data.syswindow_key_on_wait = KEY_DIR_SC_DN;
						}
						if ((gameLibWork.joy & DEF_KEY_MOVE) == 0L)
						{
							this.shared_data.key_deg = -1;
						}
						int move_key_x = KEY_DIR_30 + this.shared_data.key_disp_ofs[0].ofsX - this.disp_size_ofs;
						int move_key_y = 340 + this.shared_data.key_disp_ofs[0].ofsY + this.screen_ofy;
						// The move-pad hit area is 60 pixels larger than its image, 30 on each
						// side. For example, a 100-pixel image gives a 160-pixel box starting 30
						// pixels left of and above the pad.
						int key_margin = 60;
						int size_x = get_sys_image_size(2, 0);
						int size_y = get_sys_image_size(2, 1);
						if (gameLibWork.sys_save[KEY_DIR_14] == 3)
						{
							size_x = size_x * KEY_ALL_WORK_IDX / 100;
							size_y = size_y * KEY_ALL_WORK_IDX / 100;
						}
						// Registering the move pad this frame keeps key_deg. If it is not
						// registered, key_deg is reset to -1 after the switch.
						move_key_flg = 1;
						this.sys_key_req_num_tag(0, 6);
						this.sys_key_req(KEY_DIR_MOVE, move_key_x - key_margin / 2, move_key_y - key_margin / 2, size_x + key_margin, size_y + key_margin, 1, 3);
						if (gameLibWork.menu_return[0] == 0)
						{
							this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
						}
					}
				}
				else if ((this.shared_data.sys_window_flg & 1) != 0)
				{
					this.sys_key_req(10, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 2, 2);
				}
				if (gameLibWork.menu_return[0] == 1)
				{
					this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
				}
			}
			else
			{
				this.shared_data.menuKeyChk = _KEY_DIR_SOFT1;
			}
			// Clears a fixed set of window flag bits every frame, so they must be set again each
			// frame to stay active. The key wait counter then counts down toward 0.
			this.shared_data.sys_window_flg &= -914;
			if (this.shared_data.syswindow_key_on_wait > 0)
			{
				this.shared_data.syswindow_key_on_wait--;
			}
			break;
		}
		}
		notify_ctrl();
		if (move_key_flg == 0)
		{
			this.shared_data.key_deg = -1;
		}
		// While key_off_stop_cnt is positive, the -3 key request is withheld and the counter
		// counts down by one per frame.
		if (this.shared_data.key_off_stop_cnt > 0)
		{
			this.shared_data.key_off_stop_cnt--;
		}
		else
		{
			this.sys_key_req(-3, -1, -1, -1, -1, 0, 0);
		}
		this.sys_key_ctrl_end();
		this.drag_area_clr();
	}

    public void not_flip_cnt_ctrl()
    {
      not_render_flg = 0;
      // A pending count N becomes a countdown of N+1 suppressed frames. For example, 2 from
      // gameMode 3 sets the countdown to 3. The next three calls each decrement it and set
      // not_render_flg, and the fourth call leaves the flag at 0.
      if (gameLibWork.not_flip_cnt > 0)
      {
        gameLibWork.not_flip_cnt_w = (short) ((int) gameLibWork.not_flip_cnt + 1);
        gameLibWork.not_flip_cnt = (short) 0;
      }
      if ((int) gameLibWork.not_flip_cnt_w <= 0)
        return;
      -- gameLibWork.not_flip_cnt_w;
      not_render_flg = 1;
    }
}
