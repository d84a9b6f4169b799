/// <summary>
/// The severity of a BeatniksDebugMgr line.
/// </summary>
public enum BeatniksMessageType {
	kLog,
	kWarning,
	kError,
}
