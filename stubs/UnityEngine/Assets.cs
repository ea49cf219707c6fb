// Stand-in for Unity's asset loading (UnityEngine): Resources and AssetBundle. The project holds no Unity
// assets, so Resources.Load gives null (as Unity does for a missing asset) and the code's own fallbacks run.
// AssetBundle.LoadFromFile opens a real file (null when it is missing); no asset in it can be decoded, so
// LoadAsset gives null.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return null; }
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
