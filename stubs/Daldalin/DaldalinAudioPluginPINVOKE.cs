// Stand-in for the native audio library behind src/Daldalin (DaldalinAudioPluginPINVOKE, TextCallback): a silent device that accepts every call.
namespace Daldalin.Audio {
	public delegate void TextCallback(string text);

	public static class DaldalinAudioPluginPINVOKE {
		static TextCallback print, notify, fail;

		public static void CSharp_Init(string root, bool initLiveUpdate) { }
		public static void CSharp_LeanInit(string root, bool initLiveUpdate) { }
		public static void CSharp_Terminate() { print = notify = fail = null; }
		public static void CSharp_RegisterCallbacks(TextCallback printCallback, TextCallback notifyCallback, TextCallback failCallback) { print = printCallback; notify = notifyCallback; fail = failCallback; }
		public static void CSharp_Poll() { }
		public static void CSharp_Reset() { }
		public static uint CSharp_GetNullObjectId() { return 0; }
		public static void CSharp_EnableProfilerLogging(bool enable) { }
		public static void CSharp_UpdateTransform(uint objectId, float posx, float posy, float posz, float fwdx, float fwdy, float fwdz, float upx, float upy, float upz) { }
	}
}
