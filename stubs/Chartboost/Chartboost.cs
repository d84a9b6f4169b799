// Stand-in for the Chartboost Unity SDK (ChartboostSDK: Chartboost, CBLocation, CBImpressionError): rewarded videos only, and no ad exists unless a test's own call (Chartboost.TestProvideRewardedVideo) provides one.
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
		static readonly Dictionary<string, int> provided = new Dictionary<string, int>();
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
				if (provided.ContainsKey(location.ToString())) { cached.Add(location.ToString()); didCacheRewardedVideo?.Invoke(location); }
				else didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound);
			});
		}

		public static bool hasRewardedVideo(CBLocation location) { return cached.Contains(location.ToString()); }

		// The video shows for one frame, is watched to its end, and closes.
		public static void showRewardedVideo(CBLocation location) {
			string key = location.ToString();
			if (!cached.Remove(key) || !provided.TryGetValue(key, out int reward)) {
				PluginCallbacks.Later(() => didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound));
				return;
			}
			provided.Remove(key);
			impressionVisible = true;
			PluginCallbacks.Later(() => {
				didCompleteRewardedVideo?.Invoke(location, reward);
				impressionVisible = false;
				didDismissRewardedVideo?.Invoke(location);
				didCloseRewardedVideo?.Invoke(location);
			});
		}

		// Test hook: the ad network has one rewarded video for this location, worth reward.
		public static void TestProvideRewardedVideo(CBLocation location, int reward) { provided[location.ToString()] = reward; }

		// Test hook: back to no ads.
		public static void TestReset() { provided.Clear(); cached.Clear(); impressionVisible = false; }
	}
}
