using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The beat clock of the playing song. When the music player's current song changes, the song's
/// audio file is analysed off the main thread ("MIR": beats, kicks and snares); callers poll the
/// progress and the error state, hear OnMIRDataUpdated when the data changes, and read the clock
/// (elapsedSecs, elapsedBeats, curBeat) that follows the player's song time every frame.
/// Song time, elapsedSecs and beat times are seconds from the start of the song; beats are counted
/// from 0, the first beat of the song.
/// </summary>
public class BeatClock : MonoBehaviour
{
	/// <summary>
	/// What the analysis found in one song. Times are seconds of song time, in increasing order.
	/// </summary>
	public class MIRData
	{
		public string path;
		public float bpm;
		public float[] beats;
		/// <summary>RMS loudness of each beat's span (from its beat to the next).</summary>
		public float[] beatLoudness;
		/// <summary>Bass and treble hits, on the grid of half beats.</summary>
		public float[] kicks;
		public float[] snares;
		/// <summary>True when bars start on even beats (0, 2, ...), false when on odd ones.</summary>
		public bool evenBeatsDown;
	}

	public static BeatClock Instance { get; private set; }

	public event DefaultHandler OnMIRDataUpdated;

	public float elapsedSecs;
	public float elapsedBeats;
	public int curBeat;
	public bool evenBeatsDown = true;

	/// <summary>A failed song is analysed again on request only after this many seconds.</summary>
	public float retryDelay = 10f;

	private const int kMaxCachedSongs = 8;
	private static readonly Dictionary<string, MIRData> cache = new Dictionary<string, MIRData>();
	private static readonly List<string> cacheOrder = new List<string>();

	private Song song;
	private MIRData data;
	private Task<MIRData> analysis;
	private CancellationTokenSource cancel;
	private Progress progress;
	private bool errorState;
	private float errorTime;

	void Awake()
	{
		if (Instance != null && Instance != this)
			BeatniksDebugMgr.LogWarning("BeatClock singleton already set...");
		Instance = this;
	}

	void OnDestroy()
	{
		CancelAnalysis();
		if (Instance == this)
			Instance = null;
	}

	void Update()
	{
		Song current = MasterMusicPlayer.Instance ? MasterMusicPlayer.Instance.GetCurrentSong() : null;
		if (current != song)
			SetSong(current);

		if (analysis != null && analysis.IsCompleted)
			FinishAnalysis();

		elapsedSecs = GetSongTime();
		elapsedBeats = data != null ? GetBeatFromSecs(elapsedSecs) : 0f;
		curBeat = Mathf.FloorToInt(elapsedBeats);
	}

	public float GetSongTime()
	{
		return MasterMusicPlayer.Instance ? MasterMusicPlayer.Instance.GetSongTime() : 0f;
	}

	public MIRData GetMIRData()
	{
		return data;
	}

	public bool HasBeatData()
	{
		return data != null && data.beats.Length > 0;
	}

	public int GetNumBeats()
	{
		return data != null ? data.beats.Length : 0;
	}

	public bool IsMIRInErrorState()
	{
		return errorState;
	}

	/// <summary>
	/// 0 to 1: how far the analysis of the current song has come (1 once its data is in).
	/// </summary>
	public float GetMIRProgress()
	{
		if (data != null)
			return 1f;
		return analysis != null ? progress.Value : 0f;
	}

	/// <summary>
	/// Asks for the current song's data: starts its analysis unless it is running or done, or it
	/// failed less than retryDelay seconds ago. Cheap to call every frame.
	/// </summary>
	public void RequestMIRDataUpdate()
	{
		if (data != null || analysis != null || song == null)
			return;
		if (errorState && Time.realtimeSinceStartup - errorTime < retryDelay)
			return;
		StartAnalysis();
	}

	/// <summary>
	/// Song time of a beat; beats before the first or past the last are spaced by the nearest
	/// beat period.
	/// </summary>
	public float GetSecsFromBeat(int beat)
	{
		if (data == null || data.beats.Length == 0)
			return 0f;
		float[] b = data.beats;
		int n = b.Length;
		if (beat < 0)
			return b[0] + beat * FirstPeriod();
		if (beat >= n)
			return b[n - 1] + (beat - (n - 1)) * LastPeriod();
		return b[beat];
	}

	/// <summary>
	/// The inverse of GetSecsFromBeat, fractional between beats: a time halfway from beat 3 to
	/// beat 4 gives 3.5.
	/// </summary>
	public float GetBeatFromSecs(float secs)
	{
		if (data == null || data.beats.Length == 0)
			return 0f;
		float[] b = data.beats;
		int n = b.Length;
		if (secs < b[0])
			return (secs - b[0]) / FirstPeriod();
		if (secs >= b[n - 1])
			return (n - 1) + (secs - b[n - 1]) / LastPeriod();
		int i = Array.BinarySearch(b, secs);
		if (i < 0)
			i = ~i - 1;
		if (i >= n - 1)
			return n - 1;
		return i + (secs - b[i]) / (b[i + 1] - b[i]);
	}

	// The mean period of up to eight beats at either end of the song.
	float FirstPeriod()
	{
		float[] b = data.beats;
		int k = Mathf.Min(8, b.Length - 1);
		return k > 0 ? (b[k] - b[0]) / k : 60f / Mathf.Max(data.bpm, 1f);
	}

	float LastPeriod()
	{
		float[] b = data.beats;
		int k = Mathf.Min(8, b.Length - 1);
		return k > 0 ? (b[b.Length - 1] - b[b.Length - 1 - k]) / k : 60f / Mathf.Max(data.bpm, 1f);
	}

	void SetSong(Song s)
	{
		CancelAnalysis();
		song = s;
		errorState = false;
		bool hadData = data != null;
		data = null;
		evenBeatsDown = true;
		if (s != null)
			StartAnalysis();
		if (hadData && data == null)
			RaiseUpdated();
	}

	void StartAnalysis()
	{
		errorState = false;
		LocalSong local = song as LocalSong;
		string path = local != null ? local.GetPath() : null;
		if (string.IsNullOrEmpty(path))
		{
			// Only local files can be analysed; a streamed song has no audio to read.
			Fail("no audio file for '" + song.GetTitle() + "'");
			return;
		}
		MIRData cached;
		if (cache.TryGetValue(path, out cached))
		{
			SetData(cached);
			return;
		}
		progress = new Progress();
		cancel = new CancellationTokenSource();
		Progress p = progress;
		CancellationToken token = cancel.Token;
		analysis = System.Threading.Tasks.Task.Run(() => Analyze(path, p, token), token);
	}

	void FinishAnalysis()
	{
		Task<MIRData> t = analysis;
		analysis = null;
		if (cancel != null)
		{
			cancel.Dispose();
			cancel = null;
		}
		if (t.Status == TaskStatus.RanToCompletion)
		{
			AddToCache(t.Result);
			SetData(t.Result);
		}
		else
		{
			Exception e = t.Exception != null ? t.Exception.GetBaseException() : null;
			Fail(e != null ? e.Message : "analysis cancelled");
			RaiseUpdated();
		}
	}

	void SetData(MIRData d)
	{
		data = d;
		errorState = false;
		evenBeatsDown = d.evenBeatsDown;
		BeatniksDebugMgr.Log("BeatClock: " + d.beats.Length + " beats at " + d.bpm.ToString("0.0") + " bpm");
		RaiseUpdated();
	}

	void Fail(string why)
	{
		errorState = true;
		errorTime = Time.realtimeSinceStartup;
		BeatniksDebugMgr.LogWarning("BeatClock: cannot analyse the song: " + why);
	}

	void CancelAnalysis()
	{
		if (cancel != null)
		{
			cancel.Cancel();
			cancel = null;
		}
		analysis = null;
	}

	void RaiseUpdated()
	{
		if (OnMIRDataUpdated != null)
			OnMIRDataUpdated(this, null);
	}

	static void AddToCache(MIRData d)
	{
		if (cache.ContainsKey(d.path))
			return;
		cache[d.path] = d;
		cacheOrder.Add(d.path);
		if (cacheOrder.Count > kMaxCachedSongs)
		{
			cache.Remove(cacheOrder[0]);
			cacheOrder.RemoveAt(0);
		}
	}

	#region Analysis (worker thread)

	/// <summary>
	/// Written by the worker, read by the main thread.
	/// </summary>
	class Progress
	{
		private volatile float value;
		public float Value { get { return value; } set { this.value = value; } }
	}

	/// <summary>
	/// Frames of the onset envelope are kHop blocks of 1 ms apart and sum kWindow blocks of energy.
	/// </summary>
	private const int kHop = 5;
	private const int kWindow = 20;
	private const float kMinBpm = 50f, kMaxBpm = 220f, kPreferredBeatSecs = 0.5f;

	/// <summary>
	/// Decodes the file (WAV, or MP3 through NLayer), then finds the tempo by autocorrelation of
	/// an energy-flux onset envelope, aligns the beat phase, follows the beats through the song
	/// and sharpens each one to the millisecond onset it sits on.
	/// </summary>
	static MIRData Analyze(string path, Progress progress, CancellationToken token)
	{
		Bands bands = Decode(path, progress, token);
		double blockSecs = bands.blockLen / (double)bands.sampleRate;
		int numBlocks = bands.full.Count;
		if (numBlocks < 2000)
			throw new InvalidDataException("the song is too short to find beats in");

		int numFrames = (numBlocks - kWindow) / kHop + 1;
		float[] dFull = Flux(bands.full, numFrames);
		float[] dLow = Flux(bands.low, numFrames);
		float[] dHigh = Flux(bands.high, numFrames);
		float[] onset = new float[numFrames];
		for (int k = 0; k < numFrames; k++)
			onset[k] = dFull[k] + dLow[k] + dHigh[k];
		progress.Value = 0.85f;
		token.ThrowIfCancellationRequested();

		double frameSecs = kHop * blockSecs;
		double period = EstimatePeriod(onset, frameSecs);
		if (period <= 0)
			throw new InvalidDataException("no steady beat found");
		progress.Value = 0.9f;

		List<double> beatFrames = TrackBeats(onset, period);
		token.ThrowIfCancellationRequested();
		if (beatFrames.Count < 4)
			throw new InvalidDataException("no steady beat found");

		// A frame's flux comes from its newest kHop blocks, so an onset lies in that span.
		double frameOffset = kWindow - kHop * 0.5;
		float duration = (float)(numBlocks * blockSecs);
		List<float> beats = new List<float>();
		foreach (double f in beatFrames)
		{
			float t = (float)(SharpenOnset(bands.full, f * kHop + frameOffset) * blockSecs);
			if (t >= 0f && t < duration && (beats.Count == 0 || t > beats[beats.Count - 1] + 0.05f))
				beats.Add(t);
		}
		if (beats.Count < 4)
			throw new InvalidDataException("no steady beat found");
		progress.Value = 0.95f;

		MIRData d = new MIRData();
		d.path = path;
		d.beats = beats.ToArray();
		d.bpm = 60f * (beats.Count - 1) / (beats[beats.Count - 1] - beats[0]);
		d.beatLoudness = new float[beats.Count];
		for (int i = 0; i < beats.Count; i++)
		{
			int from = (int)(beats[i] / blockSecs);
			int to = i + 1 < beats.Count ? (int)(beats[i + 1] / blockSecs) : Math.Min(numBlocks, from + (int)(period * kHop));
			double sum = 0;
			for (int j = from; j < to && j < numBlocks; j++)
				sum += bands.full[j];
			d.beatLoudness[i] = (float)Math.Sqrt(sum / Math.Max(1, (to - from) * bands.blockLen));
		}

		// Bars start on the beats with more bass: the kick drum falls on the first beat of a bar.
		double even = 0, odd = 0;
		for (int i = 0; i < beats.Count; i++)
		{
			float v = Rise(bands.low, beats[i], blockSecs);
			if (i % 2 == 0) even += v; else odd += v;
		}
		d.evenBeatsDown = even >= odd;

		d.kicks = Hits(bands.low, d.beats, blockSecs);
		d.snares = Hits(bands.high, d.beats, blockSecs);
		progress.Value = 1f;
		return d;
	}

	/// <summary>
	/// Energy per 1 ms block of the whole signal, its bass (below 150 Hz) and its treble (above
	/// 1.5 kHz).
	/// </summary>
	class Bands
	{
		public int sampleRate, blockLen;
		public List<float> full = new List<float>(), low = new List<float>(), high = new List<float>();
	}

	static Bands Decode(string path, Progress progress, CancellationToken token)
	{
		using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			byte[] head = new byte[12];
			int got = file.Read(head, 0, 12);
			file.Position = 0;
			bool wav = got == 12 && head[0] == 'R' && head[1] == 'I' && head[2] == 'F' && head[3] == 'F' && head[8] == 'W' && head[9] == 'A' && head[10] == 'V' && head[11] == 'E';
			if (wav)
				return ReadWav(file, progress, token);
			using (NLayer.MpegFile mp3 = new NLayer.MpegFile(file))
			{
				Bands b = NewBands(mp3.SampleRate);
				BandFilter filter = new BandFilter(b);
				int channels = Math.Max(1, mp3.Channels);
				float[] buf = new float[4096 * channels];
				int n;
				while ((n = mp3.ReadSamples(buf, 0, buf.Length)) > 0)
				{
					for (int i = 0; i + channels <= n; i += channels)
					{
						float x = 0;
						for (int c = 0; c < channels; c++)
							x += buf[i + c];
						filter.Add(x / channels);
					}
					progress.Value = 0.8f * file.Position / Math.Max(1, file.Length);
					token.ThrowIfCancellationRequested();
				}
				if (b.full.Count == 0)
					throw new InvalidDataException("not a WAV or MP3 file");
				return b;
			}
		}
	}

	static Bands NewBands(int sampleRate)
	{
		if (sampleRate < 4000)
			throw new InvalidDataException("unsupported sample rate " + sampleRate);
		Bands b = new Bands();
		b.sampleRate = sampleRate;
		b.blockLen = Math.Max(1, (int)Math.Round(sampleRate / 1000.0));
		return b;
	}

	/// <summary>
	/// RIFF WAVE: integer PCM of 8, 16, 24 or 32 bits, or 32-bit float, any number of channels.
	/// </summary>
	static Bands ReadWav(FileStream file, Progress progress, CancellationToken token)
	{
		BinaryReader r = new BinaryReader(file);
		r.ReadBytes(12);
		int format = 0, channels = 0, rate = 0, bits = 0;
		long dataLen = -1;
		while (file.Position + 8 <= file.Length)
		{
			string id = new string(r.ReadChars(4));
			long size = r.ReadUInt32();
			long next = file.Position + size + (size & 1);
			if (id == "fmt ")
			{
				format = r.ReadUInt16();
				channels = r.ReadUInt16();
				rate = r.ReadInt32();
				r.ReadBytes(6);
				bits = r.ReadUInt16();
				if (format == 0xFFFE && size >= 26)
				{
					r.ReadBytes(8);
					format = r.ReadUInt16();
				}
			}
			else if (id == "data")
			{
				dataLen = Math.Min(size, file.Length - file.Position);
				if (size == 0)
					dataLen = file.Length - file.Position;
				break;
			}
			file.Position = next;
		}
		if (dataLen < 0 || channels < 1)
			throw new InvalidDataException("WAV file without fmt or data chunk");
		if (!(format == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32)) && !(format == 3 && bits == 32))
			throw new InvalidDataException("unsupported WAV format " + format + "/" + bits + " bits");

		Bands b = NewBands(rate);
		BandFilter filter = new BandFilter(b);
		int bytesPerSample = bits / 8, frameBytes = bytesPerSample * channels;
		byte[] buf = new byte[frameBytes * 4096];
		long left = dataLen - dataLen % frameBytes;
		while (left > 0)
		{
			int want = (int)Math.Min(buf.Length, left);
			int n = 0, got;
			while (n < want && (got = file.Read(buf, n, want - n)) > 0)
				n += got;
			n -= n % frameBytes;
			if (n == 0)
				break;
			left -= n;
			for (int i = 0; i < n; i += frameBytes)
			{
				float x = 0;
				for (int c = 0; c < channels; c++)
					x += WavSample(buf, i + c * bytesPerSample, bits, format);
				filter.Add(x / channels);
			}
			progress.Value = 0.8f * (1f - (float)left / dataLen);
			token.ThrowIfCancellationRequested();
		}
		return b;
	}

	static float WavSample(byte[] b, int i, int bits, int format)
	{
		switch (bits)
		{
		case 8: return (b[i] - 128) / 128f;
		case 16: return (short)(b[i] | b[i + 1] << 8) / 32768f;
		case 24: return ((b[i] << 8 | b[i + 1] << 16 | b[i + 2] << 24) >> 8) / 8388608f;
		default:
			return format == 3 ? BitConverter.ToSingle(b, i) : BitConverter.ToInt32(b, i) / 2147483648f;
		}
	}

	/// <summary>
	/// Splits mono samples into the three bands and sums their energy per block.
	/// </summary>
	class BandFilter
	{
		Bands bands;
		Biquad lowPass, highPass;
		double eFull, eLow, eHigh;
		int count;

		public BandFilter(Bands b)
		{
			bands = b;
			lowPass = new Biquad(b.sampleRate, 150, true);
			highPass = new Biquad(b.sampleRate, Math.Min(1500, b.sampleRate * 0.4), false);
		}

		public void Add(float x)
		{
			double l = lowPass.Process(x), h = highPass.Process(x);
			eFull += x * x;
			eLow += l * l;
			eHigh += h * h;
			if (++count == bands.blockLen)
			{
				bands.full.Add((float)eFull);
				bands.low.Add((float)eLow);
				bands.high.Add((float)eHigh);
				eFull = eLow = eHigh = 0;
				count = 0;
			}
		}
	}

	/// <summary>
	/// Second-order Butterworth low- or high-pass (bilinear transform).
	/// </summary>
	class Biquad
	{
		double b0, b1, b2, a1, a2, x1, x2, y1, y2;

		public Biquad(double sampleRate, double cutoff, bool lowPass)
		{
			double w = 2 * Math.PI * cutoff / sampleRate, cos = Math.Cos(w), alpha = Math.Sin(w) / Math.Sqrt(2);
			double a0 = 1 + alpha;
			b1 = (lowPass ? 1 - cos : -(1 + cos)) / a0;
			b0 = b2 = (lowPass ? (1 - cos) : (1 + cos)) / 2 / a0;
			a1 = -2 * cos / a0;
			a2 = (1 - alpha) / a0;
		}

		public double Process(double x)
		{
			double y = b0 * x + b1 * x1 + b2 * x2 - a1 * y1 - a2 * y2;
			x2 = x1; x1 = x; y2 = y1; y1 = y;
			return y;
		}
	}

	/// <summary>
	/// Half-wave rectified rise of log energy from one frame to the next, the floor set by the
	/// band's mean energy so that silence and hiss give no onsets.
	/// </summary>
	static float[] Flux(List<float> blocks, int numFrames)
	{
		double[] e = new double[numFrames];
		double sum = 0, mean = 0;
		for (int j = 0; j < kWindow && j < blocks.Count; j++)
			sum += blocks[j];
		for (int k = 0; k < numFrames; k++)
		{
			e[k] = sum;
			mean += sum;
			int start = k * kHop;
			for (int j = 0; j < kHop; j++)
			{
				int add = start + kWindow + j;
				sum += (add < blocks.Count ? blocks[add] : 0) - blocks[start + j];
			}
		}
		double floor = 1e-3 * mean / Math.Max(1, numFrames) + 1e-12;
		float[] d = new float[numFrames];
		double prev = Math.Log(Math.Max(e[0], 0) + floor);
		for (int k = 1; k < numFrames; k++)
		{
			double cur = Math.Log(Math.Max(e[k], 0) + floor);
			d[k] = (float)Math.Max(0, cur - prev);
			prev = cur;
		}
		return d;
	}

	/// <summary>
	/// The beat period in frames: the autocorrelation lag of the onset envelope between kMinBpm
	/// and kMaxBpm with the highest score, weighed toward kPreferredBeatSecs to settle between a
	/// tempo and its double or half.
	/// </summary>
	static double EstimatePeriod(float[] onset, double frameSecs)
	{
		int n = onset.Length;
		double mean = 0;
		for (int k = 0; k < n; k++)
			mean += onset[k];
		mean /= n;
		float[] o = new float[n];
		for (int k = 0; k < n; k++)
			o[k] = (float)(onset[k] - mean);

		int minLag = Math.Max(2, (int)(60.0 / kMaxBpm / frameSecs));
		int maxLag = Math.Min(n / 4, (int)Math.Ceiling(60.0 / kMinBpm / frameSecs));
		if (maxLag <= minLag + 2)
			return 0;
		double[] ac = new double[maxLag + 2];
		for (int lag = minLag - 1; lag <= maxLag + 1; lag++)
		{
			double s = 0;
			for (int k = 0; k + lag < n; k++)
				s += o[k] * o[k + lag];
			ac[lag] = s / (n - lag);
		}
		int best = -1;
		double bestScore = 0;
		for (int lag = minLag; lag <= maxLag; lag++)
		{
			if (ac[lag] < ac[lag - 1] || ac[lag] < ac[lag + 1])
				continue;
			double octaves = Math.Log(lag * frameSecs / kPreferredBeatSecs, 2);
			double score = ac[lag] * Math.Exp(-0.5 * octaves * octaves);
			if (score > bestScore)
			{
				bestScore = score;
				best = lag;
			}
		}
		if (best < 0)
			return 0;
		double den = ac[best - 1] - 2 * ac[best] + ac[best + 1];
		return den < 0 ? best + 0.5 * (ac[best - 1] - ac[best + 1]) / den : best;
	}

	/// <summary>
	/// Finds the phase from the comb of the period over the first stretch of onsets, then follows
	/// the beats forward and backward from there: each next beat is looked for near one period on,
	/// taken at the strongest onset close to that spot or, with none, at the spot itself.
	/// </summary>
	static List<double> TrackBeats(float[] onset, double period)
	{
		int n = onset.Length;
		double mean = 0, sq = 0;
		for (int k = 0; k < n; k++)
		{
			mean += onset[k];
			sq += onset[k] * onset[k];
		}
		mean /= n;
		double threshold = mean + 0.5 * Math.Sqrt(Math.Max(0, sq / n - mean * mean));

		int first = 0;
		while (first < n && onset[first] <= threshold)
			first++;
		if (first >= n)
			return new List<double>();

		int bestPhase = first;
		double bestScore = -1;
		for (int phase = first; phase < first + period && phase < n; phase++)
		{
			double s = 0;
			for (int m = 0; m < 16; m++)
				s += PeakNear(onset, phase + m * period, 1);
			if (s > bestScore)
			{
				bestScore = s;
				bestPhase = phase;
			}
		}

		List<double> beats = new List<double>(), back = new List<double>();
		List<bool> onBeat = new List<bool>(), backOn = new List<bool>();
		Follow(onset, bestPhase, period, -1, threshold, back, backOn);
		back.Reverse();
		backOn.Reverse();
		beats.AddRange(back);
		onBeat.AddRange(backOn);
		beats.Add(bestPhase);
		onBeat.Add(true);
		Follow(onset, bestPhase, period, 1, threshold, beats, onBeat);

		// Beats guessed in the silence before the first onset on the beat and after the last are
		// dropped.
		int last = onBeat.LastIndexOf(true), firstOn = onBeat.IndexOf(true);
		return beats.GetRange(firstOn, last - firstOn + 1);
	}

	static void Follow(float[] onset, double start, double period, int dir, double threshold, List<double> beats, List<bool> onBeat)
	{
		double pos = start, local = period;
		double sigma = 0.05 * period;
		while (true)
		{
			double predicted = pos + dir * local;
			if (predicted < 0 || predicted > onset.Length - 1)
				break;
			int lo = Math.Max(0, (int)Math.Floor(predicted - 0.1 * period));
			int hi = Math.Min(onset.Length - 1, (int)Math.Ceiling(predicted + 0.1 * period));
			int best = -1;
			double bestScore = 0;
			for (int k = lo; k <= hi; k++)
			{
				if (onset[k] <= threshold)
					continue;
				double off = (k - predicted) / sigma;
				double score = onset[k] * Math.Exp(-0.5 * off * off);
				if (score > bestScore)
				{
					bestScore = score;
					best = k;
				}
			}
			double next = best >= 0 ? best : predicted;
			if (best >= 0)
				local = Math.Max(0.9 * period, Math.Min(1.1 * period, 0.8 * local + 0.2 * Math.Abs(next - pos)));
			beats.Add(next);
			onBeat.Add(best >= 0);
			pos = next;
		}
	}

	/// <summary>
	/// Moves a beat found at frame resolution to the start of the 1 ms block where the energy
	/// rises most within a frame's reach, when there is a clear rise.
	/// </summary>
	static double SharpenOnset(List<float> blocks, double block)
	{
		int centre = (int)Math.Round(block);
		int best = -1;
		double bestRise = Math.Log(4);
		double floor = 1e-9;
		for (int j = Math.Max(2, centre - kHop * 2); j <= centre + kHop * 2 && j + 1 < blocks.Count; j++)
		{
			double rise = Math.Log(blocks[j] + blocks[j + 1] + floor) - Math.Log(blocks[j - 2] + blocks[j - 1] + floor);
			if (rise > bestRise)
			{
				bestRise = rise;
				best = j;
			}
		}
		return best >= 0 ? best : block;
	}

	static float PeakNear(float[] d, double frame, int reach)
	{
		int c = (int)Math.Round(frame);
		float max = 0;
		for (int k = Math.Max(0, c - reach); k <= c + reach && k < d.Length; k++)
			max = Math.Max(max, d[k]);
		return max;
	}

	/// <summary>
	/// How much a band's energy grows from the 30 ms before a time to the 30 ms after it. Unlike
	/// the log flux this keeps the band's level, so a snare's faint bass is no kick.
	/// </summary>
	static float Rise(List<float> blocks, float t, double blockSecs)
	{
		int at = (int)Math.Round(t / blockSecs), span = (int)Math.Round(0.03 / blockSecs);
		double after = 0, before = 0;
		for (int j = 0; j < span; j++)
		{
			if (at + j < blocks.Count) after += blocks[at + j];
			if (at - 1 - j >= 0) before += blocks[at - 1 - j];
		}
		return (float)Math.Max(0, after - before);
	}

	/// <summary>
	/// The beats and half beats where a band's energy rises by at least a quarter of its strong
	/// rises (the 95th percentile).
	/// </summary>
	static float[] Hits(List<float> blocks, float[] beats, double blockSecs)
	{
		List<float> times = new List<float>();
		for (int i = 0; i < beats.Length; i++)
		{
			times.Add(beats[i]);
			if (i + 1 < beats.Length)
				times.Add(0.5f * (beats[i] + beats[i + 1]));
		}
		float[] strength = new float[times.Count];
		for (int i = 0; i < times.Count; i++)
			strength[i] = Rise(blocks, times[i], blockSecs);
		float[] sorted = (float[])strength.Clone();
		Array.Sort(sorted);
		float threshold = 0.25f * sorted[(int)(0.95 * (sorted.Length - 1))];
		List<float> hits = new List<float>();
		for (int i = 0; i < times.Count; i++)
		{
			if (strength[i] > threshold && strength[i] > 0)
				hits.Add(times[i]);
		}
		return hits.ToArray();
	}

	#endregion
}
