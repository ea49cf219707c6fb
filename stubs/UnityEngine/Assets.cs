// Stand-in for Unity's asset loading (UnityEngine): Resources and AssetBundle. Resources.Load looks for the
// asset in the folder Resources under Application.dataPath, as a file of that path with any extension, and
// makes a blank asset of the kind its extension names (.ttf: Font, .png: Texture2D, .bytes/.txt: TextAsset);
// anything else, or nothing there, gives null (as Unity does for a missing asset) and the code's fallbacks run.
// AssetBundle.LoadFromFile opens a real file (null when it is missing); no asset in it can be decoded, so
// LoadAsset gives null.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) {
				Object asset = null;
				switch (Path.GetExtension(file)) {
				case ".ttf": asset = new Font { material = new Material((Shader)null) { mainTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false) } }; break;
				case ".png": Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false); tex.LoadImage(File.ReadAllBytes(file)); asset = tex; break;
				case ".bytes": asset = new TextAsset(File.ReadAllBytes(file)); break;
				case ".txt": asset = new TextAsset(File.ReadAllText(file)); break;
				}
				if (asset != null) { asset.name = Path.GetFileName(path); return asset; }
			}
			return null;
		}
		public static void UnloadAsset(Object assetToUnload) { Object.DestroyImmediate(assetToUnload); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public sealed class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			return new AssetBundle { name = Path.GetFileName(path) };
		}
		public Object LoadAsset(string name) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { DestroyImmediate(this); }
	}
}
