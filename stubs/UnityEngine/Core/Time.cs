// Stand-in for UnityEngine.Time: the host advances game time by a fixed step each frame (timeScale applies to game time).
namespace UnityEngine {
	public static class Time {
		internal static float timeField, unscaledTimeField, deltaTimeField, unscaledDeltaTimeField;
		internal static int frameCountField;
		static float scale = 1f;

		public static float time { get { return timeField; } }
		public static float deltaTime { get { return deltaTimeField; } }
		public static float unscaledDeltaTime { get { return unscaledDeltaTimeField; } }
		/// <summary>
		/// Sums the fixed frame steps rather than reading the real clock as Unity does, so it
		/// stands still between frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTimeField; } }
		public static int frameCount { get { return frameCountField; } }
		public static float timeScale { get { return scale; } set { scale = value; } }

		internal static void Advance(float step) {
			frameCountField++;
			unscaledDeltaTimeField = step;
			unscaledTimeField += step;
			deltaTimeField = step * scale;
			timeField += deltaTimeField;
		}

		internal static void Reset() {
			timeField = unscaledTimeField = deltaTimeField = unscaledDeltaTimeField = 0f;
			frameCountField = 0;
			scale = 1f;
		}
	}
}
