// Not part of Unity: the engine side of the Java bridge stand-in. It holds the game's Java activity stand-in, and delivers the messages that Java sends with UnitySendMessage on the main thread, one frame later, as Unity does.
using System;
using System.Collections.Concurrent;
using Android;

namespace UnityEngine {
	public static class AndroidBridge {
		// The game's activity class, as the scripts spell it (the auth and SFX code names one package, the music and download code another).
		static readonly string[] activityClasses = { "com.mileviomusic.beatniks.BeatniksActivity", "com.ralravel.beatniks.BeatniksActivity" };
		static readonly ConcurrentQueue<(string obj, string method, string arg)> messages = new ConcurrentQueue<(string, string, string)>();

		// The running activity (its static field "context"): the tests' handle on the device's Java side.
		public static JavaActivity Activity { get; private set; } = new JavaActivity();

		internal static bool HasClass(string className) { return Array.IndexOf(activityClasses, className) >= 0; }

		internal static object GetStaticField(string className, string field) {
			return HasClass(className) && field == "context" ? Activity : null;
		}

		// Java's UnityPlayer.UnitySendMessage: queued from any thread, delivered by the next Pump.
		public static void UnitySendMessage(string gameObjectName, string methodName, string message) {
			messages.Enqueue((gameObjectName, methodName, message ?? string.Empty));
		}

		// Once a frame, on the main thread: the Java side's clocks move on, then the messages queued before this call are delivered.
		public static void Pump() {
			Activity.Update();
			int count = messages.Count;
			for (int i = 0; i < count && messages.TryDequeue(out var m); i++) {
				GameObject go = GameObject.Find(m.obj);
				if (go == null) Debug.Log("UnitySendMessage: object " + m.obj + " not found!");
				else go.SendMessage(m.method, m.arg, SendMessageOptions.RequireReceiver);
			}
		}

		// A fresh device: new Java objects, downloads cancelled, no messages pending.
		public static void Reset() {
			Activity.Downloader.cancelPendingRequests();
			while (messages.TryDequeue(out _)) { }
			Activity = new JavaActivity();
		}
	}
}
