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
