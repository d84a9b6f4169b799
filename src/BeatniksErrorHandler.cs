using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports a failure: logs the code with its detail and tells the player in a negative dialog.
/// The dialog's texts are the tokens "error_" + the code in lower case + "_title" and "_desc"
/// (for example error_twitter_loginfailure_title), or error_generic_title and error_generic_desc
/// when the text data lacks them. While a dialog for a code is still open, the same code only logs,
/// so a burst of failures leaves one dialog.
/// </summary>
public static class BeatniksErrorHandler
{
	private const string kGenericToken = "error_generic";

	private static Dictionary<BeatniksErrorCode, GameObject> openDialogs = new Dictionary<BeatniksErrorCode, GameObject>();

	public static void ReportError(BeatniksErrorCode code, string detail = null)
	{
		if (string.IsNullOrEmpty(detail))
		{
			BeatniksDebugMgr.LogError("Error " + code);
		}
		else
		{
			BeatniksDebugMgr.LogError("Error " + code + ": " + detail);
		}

		// The dialog needs the HUD and the text data; without them (at boot, or in a test) the log
		// is all there is.
		if (!HUDMgr.Instance || !TextDataMgr.Instance)
		{
			return;
		}
		GameObject open;
		if (openDialogs.TryGetValue(code, out open) && open)
		{
			return;
		}

		GameObject dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab(false));
		GenericDialogUI dialogUI = dialog ? dialog.GetComponent<GenericDialogUI>() : null;
		if (!dialogUI)
		{
			return;
		}
		string token = "error_" + code.ToString().ToLowerInvariant();
		if (!TextDataMgr.Instance.HasString(token + "_title"))
		{
			token = kGenericToken;
		}
		dialogUI.SetTitleToken(token + "_title");
		dialogUI.SetDescriptionToken(token + "_desc");
		openDialogs[code] = dialog;
	}
}
