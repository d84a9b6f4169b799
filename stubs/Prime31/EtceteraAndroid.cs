// Stand-in for Prime31's Etcetera plugin for Android (EtceteraAndroid, AndroidNotificationConfiguration): keeps the scheduled local notifications, records the review prompts, and saves gallery images into GAME_DATA_DIR/Gallery.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AndroidNotificationConfiguration {
	public long secondsFromNow;
	public string title;
	public string subtitle;
	public string tickerText;
	public string extraData;
	public string smallIcon;
	public string largeIcon;
	public int requestCode;
}

public static class EtceteraAndroid {
	static readonly List<AndroidNotificationConfiguration> scheduled = new List<AndroidNotificationConfiguration>();
	static readonly List<string> reviewPrompts = new List<string>();

	public static void scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode) {
		scheduled.RemoveAll(n => n.requestCode == requestCode);
		scheduled.Add(new AndroidNotificationConfiguration { secondsFromNow = secondsFromNow, title = title, subtitle = subtitle, tickerText = tickerText, extraData = extraData, smallIcon = smallIcon, largeIcon = largeIcon, requestCode = requestCode });
		Debug.Log("Etcetera: notification " + requestCode + " in " + secondsFromNow + " s: " + title);
	}

	public static void cancelNotification(int requestCode) {
		if (scheduled.RemoveAll(n => n.requestCode == requestCode) > 0) Debug.Log("Etcetera: notification " + requestCode + " cancelled");
	}

	// Copies the image into the gallery folder as title.png; false when there is no such image.
	public static bool saveImageToGallery(string pathToPhoto, string title) {
		if (string.IsNullOrEmpty(pathToPhoto) || !File.Exists(pathToPhoto)) return false;
		string gallery = Path.Combine(Application.persistentDataPath, "Gallery");
		Directory.CreateDirectory(gallery);
		File.Copy(pathToPhoto, Path.Combine(gallery, title + ".png"), true);
		return true;
	}

	public static void resetAskForReview() { }

	public static void askForReviewNow(string title, string message) {
		reviewPrompts.Add(title + ": " + message);
		Debug.Log("Etcetera: review prompt '" + title + "'");
	}

	// Test hooks: what the device holds, and back to a fresh device.
	public static IReadOnlyList<AndroidNotificationConfiguration> TestScheduledNotifications { get { return scheduled.ToArray(); } }
	public static IReadOnlyList<string> TestReviewPrompts { get { return reviewPrompts.ToArray(); } }
	public static void TestReset() { scheduled.Clear(); reviewPrompts.Clear(); }
}
