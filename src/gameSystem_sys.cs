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
	// 起動 : 実行中インスタンスを登録し、画面・描画・ワーク・常駐画像を用意してからシステムを初期化し、実績の記録を読む
	void Start()
	{
		GSYS = this;
		set_screen_size();
		g2d_init(960, 640);
		font_init();
		app_mem_init(gameLibWork);
		gctrl_mem_init(gameLibWork);
		initImgCtrl();
		app_image_load();
		image_set_tbl(KEY_DIR_1);
		image_set_tbl(KEY_DIR_2);
		game_sys_init();
		game_center_ctrl_init(gameLibWork);
	}

	// 毎フレーム : 終了要求を見てから、描画抑止カウント、描画リクエストを開いて 1 フレーム分のゲーム処理、描画して閉じる
	void Update()
	{
		if (Glb.Wk.system_kill_flg == 1) {
			UnityEngine.Application.Quit();
			return;
		}
		not_flip_cnt_ctrl();
		req_init();
		g2d_req_init(layer_zoom[cam_layer]);
		game_exec();
		req_flush(1);
		req_end();
		coroutine_make();
	}

	// 要求されたコルーチンを起動する (1 : マップ読み込み 画像から、2 : マップ読み込み 後半のみ、3 : データダウンロード、4 : データチェック)
	void coroutine_make()
	{
		switch (coroutine_make_flg) {
		case 1:
		case 2:
			coroutine_pha = coroutine_make_flg;
			StartCoroutine(coroutine_map_res_read(gameLibWork));
			break;
		case 3:
			StartCoroutine(coroutine_data_download(gameLibWork));
			break;
		case 4:
			StartCoroutine(coroutine_data_chk(gameLibWork));
			break;
		}
		coroutine_make_flg = 0;
	}
}
