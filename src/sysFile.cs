/*
 * Reads a named data file into a byte array. When japan is false, it first tries the English name
 * (name + "_e") and then the plain name. Each name is looked up in three places in a fixed order:
 * an asset bundle, then the storage folder, then Resources. A missing file gives an empty array
 * with size 0, never null.
 */
using System.IO;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// データファイルの読み込み
	/// </summary>
	public static class sysFile
	{
		/// <summary>
		/// name のデータを全部読む。ダウンロードしたバンドルにあればそこから、なければ保存先フォルダの
		/// ファイル、最後にアプリ内のリソース。japan が false なら英語版 (name + "_e") を先に探す。
		/// 見つからないときは size 0 の空データ。
		/// </summary>
		public static byte[] fread_buff(string name, out int size, bool japan) {
			byte[] dat = null;
			if (!japan) {
				dat = fread_sub(name + "_e");
			}
			if (dat == null) {
				dat = fread_sub(name);
			}
			if (dat == null) {
				dat = new byte[0];
			}
			size = dat.Length;
			return dat;
		}

		static byte[] fread_sub(string name) {
			gameSystem gs = GSYS;
			TextAsset txt;
			string bundle_name = gs.get_data_bundle_name(name);
			if (bundle_name != null) {
				AssetBundle bundle = AssetBundle.LoadFromFile(bundle_name);
				if (bundle != null) {
					txt = bundle.LoadAsset(name) as TextAsset;
					// Unload(false) frees the bundle but keeps any asset already loaded from it,
					// so txt.bytes can still be read afterwards.
					bundle.Unload(false);
					if (txt != null) {
						return txt.bytes;
					}
				}
			}
			// The folder prefix and name are joined as they are, with no separator added;
			// storage_mode 1 picks sdcard_path, and every other value picks mem_path.
			string path = ((gs.storage_mode == 1) ? gs.sdcard_path : gs.mem_path) + name;
			if (File.Exists(path)) {
				return File.ReadAllBytes(path);
			}
			txt = Resources.Load(name) as TextAsset;
			return (txt != null) ? txt.bytes : null;
		}
	}
}
