using UnityEngine;

/// <summary>
/// パーティクル発生 ("Particle2" に付ける)
/// </summary>
public class ParticleScript2 : MonoBehaviour
{
	/// <summary>
	/// エフェクト name を (x, y, z) に出す。サイズ (sx, sy, sz)、Y 回転 rot_y、x_vec は左右の向き (-1 で反転)。
	/// par_name があればその名前を付ける (GameObject.Find で探せる)。tag / tag2 は発動位置と目標位置。
	/// </summary>
	public void make_particle2(string name, float x, float y, float z, float sx, float sy, float sz,
								float rot_y, float x_vec, Vector3 tag, Vector3 tag2, Vector3 tag2_bak,
								float se_vol, string par_name, int mode, bool mo_flg) {
		GameObject res = Resources.Load(name) as GameObject;
		if (res == null) {
			// エフェクトが無い: 出た時点で終わり、再生中の数 (req_efe_idx) から外す
			if (gameSystem.GSYS.req_efe_idx > 0) gameSystem.GSYS.req_efe_idx--;
			return;
		}
		GameObject obj = (GameObject)Instantiate(res, new Vector3(x, y, z), Quaternion.Euler(0f, rot_y, 0f));
		obj.transform.localScale = new Vector3(sx * ((x_vec < 0f) ? -1f : 1f), sy, sz);
		if (!string.IsNullOrEmpty(par_name)) {
			obj.name = par_name;
		}
	}

	/// <summary>
	/// タッチした画面位置 (x, y) にパーティクルを出す
	/// </summary>
	public void make_particle(int x, int y) {
		GameObject res = Resources.Load("efe/touch") as GameObject;
		if (res == null) {
			return;
		}
		Instantiate(res, new Vector3(x, y, 0f), Quaternion.identity);
	}
}
