/// <summary>
/// The failures the game reports to the player through BeatniksErrorHandler, named service first.
/// </summary>
public enum BeatniksErrorCode
{
	Dingo_AuthFailure,
	Facebook_LoginFailure,
	Facebook_PermissionSyncFailure,
	Facebook_ReauthorizationFailure,
	Facebook_PostImageFailure,
	Facebook_FetchMusicFailure,
	GameServices_LoginFailureAndroid,
	Leaderboards_SubmissionFailed,
	IAP_BillingNotSupported,
	IAP_CurrencyExchangeInvalid,
	IAP_InvalidProduct,
	IAP_UnableToPurchase,
	Image_SaveFailed,
	OTA_DiskFullError,
	OTA_DownloadFailure,
	Twitter_LoginFailure,
	Twitter_PostImageFailure,
}
