using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the Bounce level of the playing song from BeatClock's beat data: a linked list of
/// platforms, one on each beat time that the rhythm pattern of its two bars picks, climbing up the
/// screen. The first platform is the one the pet starts on, at the song time of the build; the
/// others start off and wait for the player's tap or swipe.
/// </summary>
public class BounceLevel : MonoBehaviour
{
	public static BounceLevel Instance { get; private set; }

	public List<BouncePlatformData> mPlatforms;

	[Header("Timing")]
	public float leadInSecs = 1.5f;
	public float minGapSecs = 0.22f;
	public int sectionBeats = 8;

	[Header("Layout")]
	public float risePerSecond = 2.5f;
	public float minRise = 0.9f, maxRise = 2.5f;
	public float runPerSecond = 5f;
	public float edgeMargin = 1f;
	public Vector3 platformScale = new Vector3(1.6f, 1f, 1f);

	[Header("Swipes")]
	public float swipeChance = 0.25f;
	public float minSwipeGapSecs = 0.45f;

	[Header("Sounds")]
	public AudioClip tapSfx;
	public AudioClip swipeSfx;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void BuildLevel()
	{
		DestroyLevel();
		BeatClock.MIRData mir = BeatClock.Instance ? BeatClock.Instance.GetMIRData() : null;
		if (mir == null || mir.beats.Length < 2)
			return;

		float now = BeatClock.Instance.GetSongTime();
		List<float> times = new List<float>();
		List<PlatformPattern> patterns = new List<PlatformPattern>();
		PlaceBeats(mir, now + leadInSecs, times, patterns);

		System.Random rng = new System.Random(mir.beats.Length * 7919 + (int)(mir.bpm * 100));
		float halfWidth = Camera.main ? Camera.main.orthographicSize * Camera.main.aspect : 3f;
		float maxX = Mathf.Max(0f, halfWidth - edgeMargin);

		mPlatforms = new List<BouncePlatformData>();
		BouncePlatformData start = NewPlatform(now, PlatformPattern.kHalfs, PlatformType.kPlatformTap, Vector3.zero);
		start.mPlatformOn = true;
		start.Score();
		mPlatforms.Add(start);

		float direction = rng.Next(2) == 0 ? -1f : 1f;
		for (int i = 0; i < times.Count; i++)
		{
			BouncePlatformData prev = mPlatforms[mPlatforms.Count - 1];
			float gap = times[i] - prev.mTime;
			float gapAfter = i + 1 < times.Count ? times[i + 1] - times[i] : float.MaxValue;

			float run = runPerSecond * Mathf.Min(gap, 1f) * (0.4f + 0.6f * (float)rng.NextDouble());
			if (rng.NextDouble() < 0.3)
				direction = -direction;
			float x = prev.position.x + direction * run;
			if (Mathf.Abs(x) > maxX)
			{
				direction = -direction;
				x = Mathf.Clamp(prev.position.x + direction * run, -maxX, maxX);
			}
			float y = prev.position.y + Mathf.Clamp(gap * risePerSecond, minRise, maxRise);

			PlatformType type = PlatformType.kPlatformTap;
			if (patterns[i] != PlatformPattern.kEighths && gap >= minSwipeGapSecs && gapAfter >= minSwipeGapSecs && rng.NextDouble() < swipeChance)
			{
				if (Mathf.Abs(x - prev.position.x) > 1f)
					type = x > prev.position.x ? PlatformType.kPlatformSwipeRight : PlatformType.kPlatformSwipeLeft;
				else
					type = rng.Next(2) == 0 ? PlatformType.kPlatformSwipeUp : PlatformType.kPlatformSwipeDown;
			}

			BouncePlatformData p = NewPlatform(times[i], patterns[i], type, new Vector3(x, y, 0f));
			p.mPrevPlatform = prev;
			prev.mNextPlatform = p;
			mPlatforms.Add(p);
		}
	}

	/// <summary>
	/// Drops the list. The platforms keep their links, so BounceMgr can still walk them to return
	/// their objects to the pools.
	/// </summary>
	public void DestroyLevel()
	{
		mPlatforms = null;
	}

	BouncePlatformData NewPlatform(float time, PlatformPattern pattern, PlatformType type, Vector3 position)
	{
		BouncePlatformData p = new BouncePlatformData();
		p.mTime = time;
		p.rhythmPattern = pattern;
		p.mType = type;
		p.position = position;
		p.scale = platformScale;
		p.sfx = type == PlatformType.kPlatformTap ? tapSfx : swipeSfx;
		p.visible = true;
		p.mPlatformOn = false;
		return p;
	}

	/// <summary>
	/// Splits the song into sections of sectionBeats beats from the first down beat, and gives
	/// each a pattern by its loudness among the sections: the quietest get half notes, then
	/// quarters, then the kicks and snares found there, and the loudest eighths. The first section
	/// played is always half notes. Times before 'from' or closer than minGapSecs are left out.
	/// </summary>
	void PlaceBeats(BeatClock.MIRData mir, float from, List<float> times, List<PlatformPattern> patterns)
	{
		float[] beats = mir.beats;
		int n = beats.Length;
		int down = mir.evenBeatsDown ? 0 : 1;
		int size = Mathf.Max(2, sectionBeats);

		List<int> starts = new List<int>();
		if (down > 0)
			starts.Add(0);
		for (int s = down; s < n; s += size)
			starts.Add(s);

		float[] loudness = new float[starts.Count];
		for (int k = 0; k < starts.Count; k++)
		{
			int end = k + 1 < starts.Count ? starts[k + 1] : n;
			float sum = 0;
			for (int i = starts[k]; i < end; i++)
				sum += mir.beatLoudness[i];
			loudness[k] = sum / Mathf.Max(1, end - starts[k]);
		}

		float halfBeat = 30f / Mathf.Max(1f, mir.bpm);
		bool firstPlayed = true;
		float last = float.MinValue;
		for (int k = 0; k < starts.Count; k++)
		{
			int first = starts[k];
			int end = k + 1 < starts.Count ? starts[k + 1] : n;
			float sectionEnd = end < n ? beats[end] : beats[n - 1] + 0.001f;
			if (sectionEnd <= from)
				continue;

			int quieter = 0;
			for (int j = 0; j < loudness.Length; j++)
			{
				if (loudness[j] < loudness[k])
					quieter++;
			}
			float rank = (float)quieter / loudness.Length;
			PlatformPattern pattern = rank < 0.3f ? PlatformPattern.kHalfs : rank < 0.6f ? PlatformPattern.kQuarters : rank < 0.85f ? PlatformPattern.kKicksAndSnares : PlatformPattern.kEighths;
			if (firstPlayed)
				pattern = PlatformPattern.kHalfs;
			firstPlayed = false;
			if (pattern == PlatformPattern.kEighths && halfBeat < minGapSecs)
				pattern = PlatformPattern.kQuarters;

			List<float> section = new List<float>();
			if (pattern == PlatformPattern.kKicksAndSnares)
			{
				AddHits(mir.kicks, beats[first], sectionEnd, section);
				AddHits(mir.snares, beats[first], sectionEnd, section);
				section.Sort();
				if (section.Count < 4)
				{
					section.Clear();
					pattern = PlatformPattern.kQuarters;
				}
			}
			if (section.Count == 0)
			{
				for (int i = first; i < end; i++)
				{
					if (pattern == PlatformPattern.kHalfs && (i - down) % 2 != 0)
						continue;
					section.Add(beats[i]);
					if (pattern == PlatformPattern.kEighths && i + 1 < n)
						section.Add(0.5f * (beats[i] + beats[i + 1]));
				}
			}

			foreach (float t in section)
			{
				if (t < from || t - last < minGapSecs)
					continue;
				times.Add(t);
				patterns.Add(pattern);
				last = t;
			}
		}
	}

	static void AddHits(float[] hits, float from, float to, List<float> into)
	{
		foreach (float t in hits)
		{
			if (t >= from - 0.01f && t < to - 0.01f && !into.Contains(t))
				into.Add(t);
		}
	}
}
