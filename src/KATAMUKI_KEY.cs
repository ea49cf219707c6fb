using UnityEngine;

/// <summary>
/// 傾きセンサーから作るキーのワーク
/// </summary>
public struct KATAMUKI_KEY
{
	public short now_degx, now_degy, now_degz;		// 今の角度
	public short base_degx, base_degy, base_degz;	// 基準の角度
	public short mv_degx, mv_degy, mv_degz;			// 移動用の角度
	public short nor_degx, nor_degy, nor_degz;		// 向きチェック用の角度

	public long _katamuki_key;						// 傾きで押されたキー
	public int _key_asobix;							// 左右の遊び
	public int _key_asobiy;							// 上下の遊び
	public short _katamuki_power_right_left;		// 左右の傾きの強さ
	public short _katamuki_power_up_down;			// 上下の傾きの強さ

	public Vector3 _katamuki_key_pos;				// 9999 : 未取得
	public Vector3 _katamuki_key_pos_old;
	public Vector3 _katamuki_key_move_spd;
}
