// Stand-in for the Chartboost Unity SDK (ChartboostSDK: Chartboost, CBLocation, CBImpressionError): rewarded videos only. The network has a rewarded video to cache at every location, unless a test's own call (Chartboost.TestNoRewardedVideo) says it has none; a shown video plays for a few seconds and is watched to its end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
	public enum CBImpressionError { Internal, NoAdFound }

	public sealed class CBLocation {
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string name;
		CBLocation(string name) { this.name = name; }
		public static CBLocation locationFromName(string name) { return name == Default.name ? Default : new CBLocation(name); }
		public override string ToString() { return name; }
		public override bool Equals(object o) { return o is CBLocation l && l.name == name; }
		public override int GetHashCode() { return name.GetHashCode(); }
	}

	public static class Chartboost {
		static readonly HashSet<string> withoutAds = new HashSet<string>();
		static readonly HashSet<string> cached = new HashSet<string>();
		static bool impressionVisible;

		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;

		public static bool isImpressionVisible() { return impressionVisible; }

		public static void cacheRewardedVideo(CBLocation location) {
			PluginCallbacks.Later(() => {
				if (!withoutAds.Contains(location.ToString())) { cached.Add(location.ToString()); didCacheRewardedVideo?.Invoke(location); }
				else didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound);
			});
		}

		public static bool hasRewardedVideo(CBLocation location) { return cached.Contains(location.ToString()); }

		// The video plays for videoSeconds of unscaled time (realtimeSinceStartup), is watched to its end, and closes; the network's reward (set on
		// its dashboard) is 1.
		const float videoSeconds = 3f;
		public static void showRewardedVideo(CBLocation location) {
			if (!cached.Remove(location.ToString())) {
				PluginCallbacks.Later(() => didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound));
				return;
			}
			impressionVisible = true;
			Debug.Log("Chartboost: rewarded video at " + location + " plays for " + videoSeconds + " s");
			float end = Time.realtimeSinceStartup + videoSeconds;
			Action played = null;
			played = () => {
				if (Time.realtimeSinceStartup < end) { PluginCallbacks.Later(played); return; }
				Debug.Log("Chartboost: rewarded video at " + location + " completed");
				didCompleteRewardedVideo?.Invoke(location, 1);
				impressionVisible = false;
				didDismissRewardedVideo?.Invoke(location);
				didCloseRewardedVideo?.Invoke(location);
			};
			PluginCallbacks.Later(played);
		}

		// Test hook: the ad network has no rewarded video for this location (a video already cached still shows).
		public static void TestNoRewardedVideo(CBLocation location) { withoutAds.Add(location.ToString()); }

		// Test hook: back to a network with ads.
		public static void TestReset() { withoutAds.Clear(); cached.Clear(); impressionVisible = false; }
	}
}
