/// <summary>
/// 画面タップキーのビット (sc_key_tbl の並び : 1L << 14 から順)
/// </summary>
public static class iGame
{
	/// <summary>
	/// Each key is a separate bit from 14 up to 24, so keys can be OR-ed into one mask and tested
	/// with &amp;; both scroll keys together give 3L &lt;&lt; 14, which is 0xC000.
	/// </summary>
	public const long KEY_DIR_SC_UP    = 1L << 14;
	public const long KEY_DIR_SC_DN    = 1L << 15;
	public const long KEY_DIR_1        = 1L << 16;
	public const long KEY_DIR_2        = 1L << 17;
	public const long KEY_DIR_3        = 1L << 18;
	public const long KEY_DIR_4        = 1L << 19;
	public const long KEY_DIR_MENU     = 1L << 20;
	public const long KEY_DIR_SHARP    = 1L << 21;
	public const long KEY_DIR_ASTER    = 1L << 22;
	public const long KEY_DIR_ANA_ALL3 = 1L << 23;
	public const long KEY_DIR_ANA_ALL4 = 1L << 24;
}
