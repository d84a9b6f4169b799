using System.Globalization;
using UnityEngine;

/// <summary>
/// The language the game shows: one of the seven it supports, English for any other. A debug
/// language, once set, replaces the device's.
/// </summary>
public static class Language
{
	private static bool useDebugLanguage = false;
	private static SystemLanguage debugLanguage = SystemLanguage.English;

	public static SystemLanguage GetLanguage()
	{
		if (useDebugLanguage)
		{
			return debugLanguage;
		}
		return GetDeviceLanguage();
	}

	/// <summary>
	/// The three-letter code of the language: eng, fre, ita, ger, spa, rus or por.
	/// </summary>
	public static string GetLanguageIdentifier()
	{
		switch (GetLanguage())
		{
			case SystemLanguage.French:
				return "fre";
			case SystemLanguage.Italian:
				return "ita";
			case SystemLanguage.German:
				return "ger";
			case SystemLanguage.Spanish:
				return "spa";
			case SystemLanguage.Russian:
				return "rus";
			case SystemLanguage.Portuguese:
				return "por";
		}
		return "eng";
	}

	public static void SetDebugLanguage(SystemLanguage language)
	{
		useDebugLanguage = true;
		debugLanguage = language;
		BeatniksDebugMgr.Log("Debug language set to " + GetLanguageIdentifier());
	}

	/// <summary>
	/// The device's language from its interface culture; a language the game lacks gives English.
	/// </summary>
	private static SystemLanguage GetDeviceLanguage()
	{
		switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
		{
			case "fr":
				return SystemLanguage.French;
			case "it":
				return SystemLanguage.Italian;
			case "de":
				return SystemLanguage.German;
			case "es":
				return SystemLanguage.Spanish;
			case "ru":
				return SystemLanguage.Russian;
			case "pt":
				return SystemLanguage.Portuguese;
		}
		return SystemLanguage.English;
	}
}
