/*
 * Exposes the native audio plugin to C# as static methods that each forward their arguments
 * unchanged to a matching entry point on DaldalinAudioPluginPINVOKE and return any result as is.
 * No state is kept on the managed side.
 */
using System;

namespace Daldalin.Audio
{
public class DaldalinAudioPlugin {
  public static void Init(string root, bool initLiveUpdate) {
    DaldalinAudioPluginPINVOKE.CSharp_Init(root, initLiveUpdate);
  }

  public static void LeanInit(string root, bool initLiveUpdate) {
    DaldalinAudioPluginPINVOKE.CSharp_LeanInit(root, initLiveUpdate);
  }

  public static void Terminate() {
    DaldalinAudioPluginPINVOKE.CSharp_Terminate();
  }

  public static void RegisterCallbacks(TextCallback printCallback, TextCallback notifyCallback, TextCallback failCallback) {
    DaldalinAudioPluginPINVOKE.CSharp_RegisterCallbacks(printCallback, notifyCallback, failCallback);
  }

  public static void Poll() {
    DaldalinAudioPluginPINVOKE.CSharp_Poll();
  }

  public static void Reset() {
    DaldalinAudioPluginPINVOKE.CSharp_Reset();
  }

  public static uint GetNullObjectId() {
    uint ret = DaldalinAudioPluginPINVOKE.CSharp_GetNullObjectId();
    return ret;
  }

  public static void EnableProfilerLogging(bool enable) {
    DaldalinAudioPluginPINVOKE.CSharp_EnableProfilerLogging(enable);
  }

  /// <summary>
  /// The position, forward and up vectors are passed as nine separate floats, each vector in x, y,
  /// z order.
  /// </summary>
  public static void UpdateTransform(uint objectId, float posx, float posy, float posz, float fwdx, float fwdy, float fwdz, float upx, float upy, float upz) {
    DaldalinAudioPluginPINVOKE.CSharp_UpdateTransform(objectId, posx, posy, posz, fwdx, fwdy, fwdz, upx, upy, upz);
  }
}

/// <summary>
/// Mono looks for this attribute by name, so marking a static method with it and its delegate type
/// lets native code call back into that method under ahead-of-time compilation.
/// </summary>
public class MonoPInvokeCallbackAttribute : System.Attribute {
  private Type type;
  public MonoPInvokeCallbackAttribute(Type t) { type = t; }
}

}
