/// <summary>
/// 座標と矩形 (JAVA の Point / Rectangle)
/// </summary>
public class Pnt
{
	// 位置
	public struct Point
	{
		public int x;
		public int y;
	}

	// 2D 座標 (x == -1 : なし)
	public struct Point2D
	{
		public int x;
		public int y;

		public Point2D(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}

	// 矩形
	public struct Rect
	{
		public int x;
		public int y;
		public int width;
		public int height;
	}
}
