/*
 *
 * ゲームシステム : 共通の型と実行中インスタンス
 *
 */
public partial class gameSystem
{
	/// <summary>
	/// メニュー処理(ctrl / draw / ret)の関数型
	/// </summary>
	public delegate void Delegate(GameLib app);

	/// <summary>
	/// 実行中の gameSystem (Start で this を入れる)
	/// </summary>
	public static gameSystem GSYS;
}

/*
 *
 * Unity から呼ばれるメッセージ
 *
 */
public partial class gameSystem
{
	// 起動 : 実行中インスタンスを登録し、画面・描画・ワーク・常駐画像を用意してからシステムを初期化する
	void Start()
	{
		GSYS = this;
		set_screen_size();
		g2d_init(960, 640);
		font_init();
		app_mem_init(gameLibWork);
		initImgCtrl();
		app_image_load();
		image_set_tbl(KEY_DIR_1);
		image_set_tbl(KEY_DIR_2);
		game_sys_init();
	}

	// 毎フレーム : 終了要求を見てから、描画抑止カウントと 1 フレーム分のゲーム処理
	void Update()
	{
		if (Glb.Wk.system_kill_flg == 1) {
			UnityEngine.Application.Quit();
			return;
		}
		not_flip_cnt_ctrl();
		req_init();
		game_exec();
		req_end();
	}
}
