// Stand-in for the Unity engine's audio: it plays nothing and writes a line when a clip starts or stops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip() { }
	}

	public class AudioSource : Behaviour
	{
		[System.NonSerialized] bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; Engine.Write("music: play " + ClipName(clip)); }
		public void Stop() { playing = false; Engine.Write("music: stop " + ClipName(clip)); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { Engine.Write("sfx: " + ClipName(clip)); }
		static string ClipName(AudioClip c) { return c == null ? "none" : c.name; }
	}
}
