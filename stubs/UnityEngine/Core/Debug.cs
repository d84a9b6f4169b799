// Stand-in for UnityEngine.Debug: each log call prints one line to standard output.
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) { Write("", message); }
		/// <summary>
		/// This stub ignores the context argument; Unity uses it to highlight that object in the
		/// Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }

		static void Write(string prefix, object message) {
			Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
