// Stand-in for Unity's WWW download (UnityEngine). It never reaches the network: the URL's path is read
// from the local folder named by the environment variable GAME_SERVER_DIR (the game's download server).
// A missing file or an unset GAME_SERVER_DIR is a failed download: error set, bytes null. The file is read
// at construction, so isDone is true at once; a coroutine yielding the WWW goes on at its next step.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get; private set; }
		public float progress { get { return isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return bytes == null ? 0 : bytes.Length; } }
		public override bool keepWaiting { get { return !isDone; } }

		public WWW(string url)
		{
			string root = Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
			string file = null;
			Uri uri;
			if (string.IsNullOrEmpty(root)) error = "Cannot connect to destination host (GAME_SERVER_DIR is not set)";
			else if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) error = "Malformed URL";
			else
			{
				string rel = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
				string full = Path.GetFullPath(Path.Combine(root, rel));
				string top = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
				if (full.StartsWith(top) && File.Exists(full)) file = full;
				else error = "404 Not Found";
			}
			if (file != null) bytes = File.ReadAllBytes(file);
			isDone = true;
		}

		public void Dispose() { }

		/// <summary>Escapes a string for a URL as Unity does (UTF-8, lower-case hex, space as '+').</summary>
		public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8); }
	}
}
