/*
 * Finds a battle character's screen point from its model via the camera, or from the viewport
 * table if it has none, and stores foot and centre pixels in app.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem
{
	float[] cpos_tbl = fill_tbl(90, 0.5f);	// モデルなしの画面位置 (ビューポート x,y)

	void btl_chr_2d_pos_set(GameLib app, int idx, int obj_idx)
	{
		Vector3 btlpos = new Vector3(0f, 0f, 0f);

		if (GSYS.cobj_data_obj[obj_idx] != null)
			btlpos = gcam.GetComponent<Camera>().WorldToViewportPoint (GSYS.cobj_data_obj [obj_idx].transform.position);
		else {
			if (idx < app.btl_ply_max) {
				btlpos.x = cpos_tbl [idx * 2];
				btlpos.y = cpos_tbl [(idx * 2) + 1];
			} else {
				// Non-player slots index the table by area value minus 6.
				btlpos.x = cpos_tbl [(app.btl_chr_area [idx] - 6) * 2];
				btlpos.y = cpos_tbl [((app.btl_chr_area [idx] - 6) * 2) + 1];
			}
		}

		app.btl_chr_down_x[idx] = (Int16)(btlpos.x * screen_width);
		// Viewport y grows upward, so it is flipped to count pixels downward.
		app.btl_chr_down_y[idx] = (Int16)((1 - btlpos.y) * screen_height);

		app.btl_chr_cen_x[idx] = app.btl_chr_down_x[idx];
		// The centre is half the character height above the foot point.
		app.btl_chr_cen_y[idx] = (Int16)(app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1));

		if (app.btl_pha == 1) {  
			app.btl_chr_cen_xd[idx] = app.btl_chr_cen_x[idx];
		}
	}
}
