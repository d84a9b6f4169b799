// Stand-in for the ZenrinoMGameAPI library's ZenrinoDebugMgr: a leveled log line through Debug.Log.
using UnityEngine;

namespace ZenrinoMGameAPI {
	public static class ZenrinoDebugMgr {
		public static void Log(string message, int level) { Debug.Log(message); }
	}
}
