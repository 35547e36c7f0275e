// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: playback state only; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; 0 stands for a clip of unknown length, which plays until Stop.
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f, pitch = 1f;
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		bool _playing;
		float _start;

		// Every clip given to PlayOneShot, in order (stand-in: lets the host and tests hear what was played).
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		// A source plays its clip's length (looping or length 0: until Stop) while it stays enabled on an active object.
		public bool isPlaying => _playing && enabled && gameObject.activeInHierarchy
			&& (loop || clip.length <= 0f || Time.time - _start < clip.length / pitch);

		void Awake()
		{
			if (playOnAwake) Play();
		}

		public void Play() { _playing = clip != null; _start = Time.time; }
		public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
		public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add(clip);
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}
