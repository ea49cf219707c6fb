// Stand-in for Unity's audio and text assets (UnityEngine): AudioSource, AudioClip, TextAsset. Nothing is
// heard: an AudioSource keeps its clip, volume and loop flag, and plays from Play until Stop, or, when not
// looping, until its clip's length has passed in Time.time.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		float started;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - started < clip.length); } }
		public void Play() { playing = true; started = Time.time; }
		public void Stop() { playing = false; }
	}

	public sealed class TextAsset : Object
	{
		public TextAsset(string text) { bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		public TextAsset(byte[] data) { bytes = data; }
		public byte[] bytes { get; private set; }
	}
}
