/// <summary>
/// 共有ワークの基本型
/// </summary>
public class Rambase
{
	// キー補正座標
	public struct POINT
	{
		public short ofsX;
		public short ofsY;
	}
}
