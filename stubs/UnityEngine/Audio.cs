// Stands in for Unity's audio types: clips and sources keep their playback state only; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		AudioClip() { }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		bool playing;
		[System.NonSerialized] public AudioClip lastOneShot;
		public bool isPlaying => playing && isActiveAndEnabled;
		public void Play() { if (!isActiveAndEnabled) return; playing = true; }
		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip clip) { if (isActiveAndEnabled) lastOneShot = clip; }
		/// <summary>
		/// The volumeScale argument is ignored here, whereas Unity scales the one-shot clip's
		/// volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);
	}
}
