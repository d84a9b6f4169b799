// Stand-in for UnityEngine's Animator, AnimatorStateInfo and AnimationCurve (Unity 4): an Animator records the state played, its triggers and bools; every state lasts one second
// and stays current unless its controller has an exit transition from it (UnityHost.SetExitTransition). A live animator starts in its
// controller's default state and sends its states' clip events (UnityHost.SetDefaultState, AddStateEvent) as the clip plays.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		const float StateLength = 1f;

		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly HashSet<string> triggers = new HashSet<string>();
		internal readonly Dictionary<string, string> exits = new Dictionary<string, string>();
		// The controller asset's part, which copies share: the default state, and each state's clip events (time in the clip, message).
		internal class Controller
		{
			internal string defaultState;
			internal readonly Dictionary<string, List<(float time, string message)>> events = new Dictionary<string, List<(float, string)>>();
		}
		internal Controller controller = new Controller();
		static readonly List<Animator> animators = new List<Animator>();
		readonly List<string> due = new List<string>();
		float played = -1f;
		string state = "";
		float markNormalizedTime;
		float markTime = Time.time;
		float speedField = 1f;

		public Animator() { animators.Add(this); }

		float normalizedTime { get { return markNormalizedTime + (Time.time - markTime) * speedField / StateLength; } }

		public float speed
		{
			get { return speedField; }
			set
			{
				markNormalizedTime = normalizedTime;
				markTime = Time.time;
				speedField = value;
			}
		}

		// Without a time, playing the state already current lets it run on, as in Unity.
		public void Play(string stateName) { Play(stateName, -1); }
		public void Play(string stateName, int layer)
		{
			FollowExits();
			if (stateName != state)
				Play(stateName, layer, 0f);
		}
		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName;
			markNormalizedTime = normalizedTime;
			markTime = Time.time;
			played = normalizedTime - 0.0001f;
		}

		// The fade is instant: IsInTransition is always false.
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }

		public bool IsInTransition(int layerIndex) { return false; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			FollowExits();
			return new AnimatorStateInfo(state, StateLength, normalizedTime);
		}

		// What the host's tree shows: the current state and how far into it the animator is (normalized time); null before any.
		internal string Shown
		{
			get
			{
				FollowExits();
				return string.IsNullOrEmpty(state) ? null : state + " " + normalizedTime.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		// A state with an exit transition hands over to the next state once it has played through.
		void FollowExits()
		{
			string next;
			while (speedField > 0f && state != null && exits.TryGetValue(state, out next) && normalizedTime >= 1f)
			{
				float ended = markTime + (1f - markNormalizedTime) * StateLength / speedField;
				Reach(1f);
				state = next;
				played = -1f;
				markNormalizedTime = 0f;
				markTime = ended;
			}
		}

		// The events of the current state's clip from where it was last played to t (normalized) fall due.
		void Reach(float t)
		{
			List<(float time, string message)> list;
			if (state != null && controller.events.TryGetValue(state, out list))
				due.AddRange(list.Where(e => e.time / StateLength > played && e.time / StateLength <= t).Select(e => e.message));
			played = System.Math.Max(played, t);
		}

		// Each frame after Update, as Unity's animation step: a live animator plays on and its clips' events reach the scripts of its object.
		internal static void Tick()
		{
			animators.RemoveAll(a => a.destroyed);
			foreach (Animator a in animators.ToArray())
			{
				// An animator that is off or inactive starts again from its default state once back on, as Unity rebinds it.
				if (!a.isActiveAndEnabled)
				{
					a.state = "";
					continue;
				}
				if (a.state == "" && a.controller.defaultState != null)
					a.Play(a.controller.defaultState, -1, 0f);
				a.FollowExits();
				a.Reach(a.normalizedTime);
				string[] messages = a.due.ToArray();
				a.due.Clear();
				foreach (string message in messages)
					if (!a.destroyed)
						a.gameObject.SendMessage(message, SendMessageOptions.RequireReceiver);
			}
		}

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool b; return triggers.Contains(name) || bools.TryGetValue(name, out b) && b; }
		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
	}

	public struct AnimatorStateInfo
	{
		readonly string stateName;

		internal AnimatorStateInfo(string stateName, float length, float normalizedTime)
		{
			this.stateName = stateName;
			this.length = length;
			this.normalizedTime = normalizedTime;
		}

		public float length { get; }
		public float normalizedTime { get; }

		// Takes "State" or "Layer.State".
		public bool IsName(string name)
		{
			return !string.IsNullOrEmpty(stateName) && (name == stateName || name.EndsWith("." + stateName));
		}
	}

	[System.Serializable]
	public class AnimationCurve
	{
		float[] times = new float[0];
		float[] values = new float[0];

		internal AnimationCurve() { }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve { times = new float[] { timeStart, timeEnd }, values = new float[] { valueStart, valueEnd } };
		}

		// Linear between the keys, held flat outside them.
		public float Evaluate(float time)
		{
			int n = times.Length;
			if (n == 0)
				return 0f;
			if (time <= times[0])
				return values[0];
			for (int i = 1; i < n; i++)
			{
				if (time <= times[i])
				{
					float span = times[i] - times[i - 1];
					float t = span > 0f ? (time - times[i - 1]) / span : 1f;
					return values[i - 1] + (values[i] - values[i - 1]) * t;
				}
			}
			return values[n - 1];
		}
	}
}
