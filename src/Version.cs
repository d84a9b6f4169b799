/// <summary>
/// The client build version, sent to the server as the client id and folded into the scenes bundle
/// cache version. It is read with BeatniksVersion.FromString, so it takes the "a.b.c" form.
/// </summary>
public static class Version
{
	public const string VERSION = "1.0.0";
}
