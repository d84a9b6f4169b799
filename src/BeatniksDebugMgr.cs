/*
 * Each method passes a message to Unity's Debug.Log, LogWarning or LogError, and Tagged adds the
 * context name in brackets unless the context is kMisc.
 */
using UnityEngine;

/// <summary>
/// The game's logger: wrappers around UnityEngine.Debug that tag each line with its context.
/// </summary>
public static class BeatniksDebugMgr {
	public enum Context {
		kMisc,
		kConfig,
		kCooking,
		kConversation,
	}

	public static void Log(object message, Context context = Context.kMisc) {
		Debug.Log(Tagged(message, context));
	}

	/// <summary>
	/// kError and kWarning go to their own Unity levels, and any other type is logged as a plain
	/// kMisc message.
	/// </summary>
	public static void Log(string message, BeatniksMessageType type) {
		if (type == BeatniksMessageType.kError) LogError(message);
		else if (type == BeatniksMessageType.kWarning) LogWarning(message);
		else Log(message);
	}

	public static void LogWarning(string message, Context context = Context.kMisc) {
		Debug.LogWarning(Tagged(message, context));
	}

	public static void LogError(string message, Context context = Context.kMisc) {
		Debug.LogError(Tagged(message, context));
	}

	static string Tagged(object message, Context context) {
		// Adding to "" turns the object into text. For example, kConfig and "loaded" give
		// "[kConfig] loaded".
		return context == Context.kMisc ? "" + message : "[" + context + "] " + message;
	}
}
