// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener (Unity 4): a source keeps its state and its play position follows game time; no sound.
// Playing a clip that has a length prints where it plays from (the speaker's stand-in).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip clipField;
		bool playing;
		float markPosition;
		float markTime;
		float pitchField = 1f;

		public float volume = 1f;
		public bool loop;

		// A new clip stops the source, as in Unity.
		public AudioClip clip
		{
			get { return clipField; }
			set
			{
				if (ReferenceEquals(value, clipField))
					return;
				clipField = value;
				playing = false;
				markPosition = 0f;
			}
		}

		public float pitch
		{
			get { return pitchField; }
			set { Mark(time); pitchField = value; }
		}

		// The position is worked out when asked: where it was marked, plus game time since, times pitch.
		public float time
		{
			get
			{
				if (!playing)
					return markPosition;
				float position = markPosition + (Time.time - markTime) * pitchField;
				float length = clipField != null ? clipField.length : 0f;
				if (clipField == null || position < length)
					return position;
				if (!loop)
				{
					playing = false;
					markPosition = 0f;
					return 0f;
				}
				Mark(length > 0f ? position % length : 0f);
				return markPosition;
			}
			set { Mark(value); }
		}

		public int timeSamples
		{
			get { return clipField != null ? (int)(time * clipField.frequency) : 0; }
			set { if (clipField != null && clipField.frequency > 0) time = (float)value / clipField.frequency; }
		}

		public bool isPlaying
		{
			get
			{
				float t = time;
				return playing;
			}
		}

		void Mark(float position)
		{
			markPosition = position;
			markTime = Time.time;
		}

		// From the current position (set by time, or kept by Pause); a playing source restarts.
		public void Play()
		{
			if (clipField == null)
				return;
			Mark(isPlaying ? 0f : markPosition);
			playing = true;
			if (clipField.length > 0f)
				Debug.Log("Audio " + name + ": " + clipField.name + " plays from " + markPosition.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " s of " + clipField.length.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
		}

		public void Pause()
		{
			Mark(time);
			playing = false;
		}

		public void Stop()
		{
			playing = false;
			markPosition = 0f;
		}

		public void PlayOneShot(AudioClip clip) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		// A blank placeholder clip: no samples.
		internal AudioClip() { channels = 1; frequency = 44100; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;

		internal static void Reset() { volume = 1f; }
	}
}
