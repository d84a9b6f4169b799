using System;
using ChartboostSDK;
using UnityEngine;

/// <summary>
/// Rewarded videos through Chartboost: keeps a video cached, shows it on request with input
/// blocked, and pays out through OnGiveAdReward once the video has been watched to the end.
/// </summary>
public class BeatniksChartboostMgr : MonoBehaviour
{
	public static BeatniksChartboostMgr Instance { get; private set; }

	/// <summary>
	/// Raised when a video completes, not when it is shown, with the premium currency it earns:
	/// "global" premium_currency_per_ad, the amount the offer dialog promises.
	/// </summary>
	public event Action<int> OnGiveAdReward;

	// Seconds to wait before asking again when no video could be cached.
	public float retryDelay = 30f;

	private bool caching;
	private float nextCacheTime;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		Chartboost.didCacheRewardedVideo += Chartboost_didCacheRewardedVideo;
		Chartboost.didFailToLoadRewardedVideo += Chartboost_didFailToLoadRewardedVideo;
		Chartboost.didCompleteRewardedVideo += Chartboost_didCompleteRewardedVideo;
		Chartboost.didCloseRewardedVideo += Chartboost_didCloseRewardedVideo;
		CacheVideo();
	}

	void OnDestroy()
	{
		Chartboost.didCacheRewardedVideo -= Chartboost_didCacheRewardedVideo;
		Chartboost.didFailToLoadRewardedVideo -= Chartboost_didFailToLoadRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= Chartboost_didCompleteRewardedVideo;
		Chartboost.didCloseRewardedVideo -= Chartboost_didCloseRewardedVideo;
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Once a video has been shown, or the retry delay has passed after a failure, the next one is
	/// cached.
	/// </summary>
	void Update()
	{
		if (!caching && Time.realtimeSinceStartup >= nextCacheTime && !Chartboost.isImpressionVisible() && !HasAdsToDisplay())
			CacheVideo();
	}

	public bool HasAdsToDisplay()
	{
		return Chartboost.hasRewardedVideo(CBLocation.Default);
	}

	public bool IsImpressionVisible()
	{
		return Chartboost.isImpressionVisible();
	}

	/// <summary>
	/// Input stays blocked until the video closes or fails to show.
	/// </summary>
	public void ShowVideoInterstitial()
	{
		if (ChartboostInputBlocker.Instance)
			ChartboostInputBlocker.Instance.Block();
		Chartboost.showRewardedVideo(CBLocation.Default);
	}

	public void IAPCompleted()
	{
		BeatniksDebugMgr.Log("Chartboost: in-app purchase completed");
	}

	private void CacheVideo()
	{
		caching = true;
		Chartboost.cacheRewardedVideo(CBLocation.Default);
	}

	private void Chartboost_didCacheRewardedVideo(CBLocation location)
	{
		caching = false;
	}

	private void Chartboost_didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
	{
		BeatniksDebugMgr.Log("Chartboost: no rewarded video (" + error + ")");
		caching = false;
		nextCacheTime = Time.realtimeSinceStartup + retryDelay;
		Unblock();
	}

	private void Chartboost_didCompleteRewardedVideo(CBLocation location, int reward)
	{
		if (OnGiveAdReward != null)
			OnGiveAdReward(DataMgr.Instance.GetFileArray("global").GetTaggedInt("premium_currency_per_ad"));
	}

	private void Chartboost_didCloseRewardedVideo(CBLocation location)
	{
		nextCacheTime = 0f;
		Unblock();
	}

	private void Unblock()
	{
		if (ChartboostInputBlocker.Instance)
			ChartboostInputBlocker.Instance.Unblock();
	}
}
