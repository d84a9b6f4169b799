// Stand-in for UnityEngine's Input, Touch, Screen and SystemInfo (Unity 4): typed device state that the host sets; nothing is pressed by default.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Input
	{
		// A press is "down" for the whole of the first frame in which the game asks about it.
		const int Pending = int.MinValue;

		static readonly bool[] held = new bool[3];
		static readonly int[] mouseDownFrame = { -1, -1, -1 };
		static readonly Dictionary<string, int> buttonDownFrame = new Dictionary<string, int>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get; internal set; }

		public static bool GetMouseButton(int button) { return button >= 0 && button < held.Length && held[button]; }

		public static bool GetMouseButtonDown(int button)
		{
			return button >= 0 && button < held.Length && Seen(ref mouseDownFrame[button]);
		}

		public static bool GetButtonDown(string buttonName)
		{
			int frame;
			if (!buttonDownFrame.TryGetValue(buttonName, out frame))
				return false;
			bool seen = Seen(ref frame);
			buttonDownFrame[buttonName] = frame;
			return seen;
		}

		static bool Seen(ref int frame)
		{
			if (frame == Pending)
				frame = Time.frameCount;
			return frame == Time.frameCount;
		}

		// For the host: holds or releases a mouse button (0 left, 1 right, 2 middle).
		internal static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !held[button])
				mouseDownFrame[button] = Pending;
			held[button] = pressed;
		}

		// For the host: presses a virtual button such as "Jump".
		internal static void PressButton(string buttonName) { buttonDownFrame[buttonName] = Pending; }

		internal static void Reset()
		{
			for (int i = 0; i < held.Length; i++)
			{
				held[i] = false;
				mouseDownFrame[i] = -1;
			}
			buttonDownFrame.Clear();
			mousePosition = Vector3.zero;
			touchCount = 0;
		}
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static ScreenOrientation orientation { get; internal set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout = -2;

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			orientation = ScreenOrientation.LandscapeLeft;
			sleepTimeout = -2;
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public static class SystemInfo
	{
		static string id;

		// Stable per machine and user: a hash of their names.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id == null)
				{
					byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return id;
			}
		}

		public static string deviceModel { get { return "Stand-in Device"; } }
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
	}

	public enum KeyCode
	{
		Mouse0 = 323,
	}
}
