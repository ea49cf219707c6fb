using UnityEngine;

/// <summary>
/// グローバル定義とワーク
/// </summary>
public static class Glb
{
	/// <summary>
	/// 定数
	/// </summary>
	public static class Def
	{
		public const int FPS  = 30;		// 通常のフレームレート
		public const int BFPS = 60;		// 戦闘中のフレームレート

		// スプライトの合成方法 (描画要求では ADD が flg 16 になる)
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD    = 1;

		// map_img_set の段階
		public const int IMG_MAP_SET_FONT   = 0;	// フォント
		public const int IMG_MAP_SET_JYOU   = 1;	// 常駐画像
		public const int IMG_MAP_SET_HIJYOU = 2;	// 非常駐画像(マップ)
	}

	/// <summary>
	/// ワーク
	/// </summary>
	public static class Wk
	{
		public static int system_kill_flg;	// 1 : アプリ終了要求
		public static int mv_req_flg;		// 1 : ムービー再生要求あり
		public static int mv_nexus_flg;		// 1 : 画面いっぱいに引き伸ばして再生する端末

		// 実行中の gameSystem
		public static gameSystem game_system {
			get { return gameSystem.GSYS; }
		}

		// 画面を写すメインカメラ
		public static Camera main_camear {
			get { return Camera.main; }
		}

		// タッチ位置に出すパーティクル
		public static ParticleScript2 touch_particle {
			get { return GameObject.Find("Particle2").GetComponent<ParticleScript2>(); }
		}
	}
}
