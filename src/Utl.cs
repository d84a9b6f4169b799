using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's small helpers: random picks from arrays, component lookup, timing, remapping and
/// string shaping. The array, GameObject and string helpers are extension methods, so they can be
/// called either as Utl.PickOne(arr) or as arr.PickOne().
/// </summary>
public static class Utl
{
	/// <summary>
	/// 1970-01-01 00:00 UTC; saved times are whole seconds after it.
	/// </summary>
	public static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// The frame on which a back action was last accepted, so one press acts on one object only.
	/// </summary>
	private static int backActionFrame = -1;

	/// <summary>
	/// The component of type T on the object, added first if the object has none.
	/// </summary>
	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		Component existing = go.GetComponent(typeof(T));
		if (existing != null)
		{
			return (T)existing;
		}
		return go.AddComponent<T>();
	}

	/// <summary>
	/// One element at random, or the default value for a null or empty array.
	/// </summary>
	public static T PickOne<T>(this T[] arr)
	{
		if (arr == null || arr.Length == 0)
		{
			return default(T);
		}
		return arr[UnityEngine.Random.Range(0, arr.Length)];
	}

	/// <summary>
	/// n distinct elements in random order, as a new array; the source is left as it is. n is
	/// clamped to the array's length, so asking for all of them gives a shuffled copy.
	/// </summary>
	public static T[] PickN<T>(this T[] arr, int n)
	{
		if (arr == null)
		{
			return new T[0];
		}
		T[] copy = (T[])arr.Clone();
		n = Mathf.Clamp(n, 0, copy.Length);
		// A partial Fisher-Yates shuffle: slot i takes a random element from the ones not yet
		// picked.
		for (int i = 0; i < n; i++)
		{
			int j = UnityEngine.Random.Range(i, copy.Length);
			T tmp = copy[i];
			copy[i] = copy[j];
			copy[j] = tmp;
		}
		T[] result = new T[n];
		Array.Copy(copy, result, n);
		return result;
	}

	/// <summary>
	/// Shuffles the array in place.
	/// </summary>
	public static void Reshuffle<T>(this T[] arr)
	{
		if (arr == null)
		{
			return;
		}
		for (int i = 0; i < arr.Length - 1; i++)
		{
			int j = UnityEngine.Random.Range(i, arr.Length);
			T tmp = arr[i];
			arr[i] = arr[j];
			arr[j] = tmp;
		}
	}

	public static bool Contains<T>(this T[] arr, T item)
	{
		return arr != null && Array.IndexOf(arr, item) >= 0;
	}

	/// <summary>
	/// A lookup key for a name: lower case, letters and digits only, so "Hip-Hop", "hip hop" and
	/// "HipHop" all give "hiphop".
	/// </summary>
	public static string SimplifyString(this string s)
	{
		if (s == null)
		{
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder(s.Length);
		foreach (char c in s)
		{
			if (char.IsLetterOrDigit(c))
			{
				sb.Append(char.ToLowerInvariant(c));
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// Where v lies between from (0) and to (1), clamped to 0..1. from may be above to: with from 2
	/// and to 0, a v of 1.5 gives 0.25.
	/// </summary>
	public static float RemapClamp(float v, float from, float to)
	{
		if (from == to)
		{
			return v < to ? 0f : 1f;
		}
		return Mathf.Clamp01((v - from) / (to - from));
	}

	/// <summary>
	/// Moves cur toward target the same way at any frame rate: factor is the share of the distance
	/// covered in one second, so with 0.99 a hundredth of the gap is left after a second, whatever
	/// the number of frames in it.
	/// </summary>
	public static Vector3 TimeInvariantSmooth(Vector3 cur, Vector3 target, float factor, float dt)
	{
		float remaining = Mathf.Pow(Mathf.Clamp01(1f - factor), dt);
		return target + (cur - target) * remaining;
	}

	/// <summary>
	/// Steps from toward to by at most maxStep; true once the step reaches to.
	/// </summary>
	public static bool MoveToPosition(Vector3 from, Vector3 to, float maxStep, out Vector3 newPos)
	{
		if ((to - from).magnitude <= maxStep)
		{
			newPos = to;
			return true;
		}
		newPos = Vector3.MoveTowards(from, to, maxStep);
		return false;
	}

	/// <summary>
	/// Word-wraps text so that no line shows more than maxCharsPerLine characters. Rich text tags
	/// such as &lt;size=30&gt; take no room, existing line breaks are kept, and a word longer than a
	/// line gets a line of its own.
	/// </summary>
	public static string SpaceString(string text, int maxCharsPerLine)
	{
		if (string.IsNullOrEmpty(text) || maxCharsPerLine <= 0)
		{
			return text;
		}
		StringBuilder sb = new StringBuilder(text.Length + 16);
		int lineLength = 0;
		int i = 0;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '\n')
			{
				sb.Append(c);
				lineLength = 0;
				i++;
			}
			else if (c == ' ')
			{
				// A space at the end of a full line becomes the break instead.
				if (lineLength >= maxCharsPerLine)
				{
					sb.Append('\n');
					lineLength = 0;
				}
				else
				{
					sb.Append(c);
					lineLength++;
				}
				i++;
			}
			else
			{
				// A word runs to the next space or line break; tags inside it are copied but not
				// counted.
				int end = i;
				int visible = 0;
				while (end < text.Length && text[end] != ' ' && text[end] != '\n')
				{
					int tagEnd = text[end] == '<' ? TagEnd(text, end) : -1;
					if (tagEnd > end)
					{
						end = tagEnd + 1;
					}
					else
					{
						visible++;
						end++;
					}
				}
				if (lineLength > 0 && lineLength + visible > maxCharsPerLine)
				{
					// The space that ended the previous word is replaced by the break.
					if (sb.Length > 0 && sb[sb.Length - 1] == ' ')
					{
						sb[sb.Length - 1] = '\n';
					}
					else
					{
						sb.Append('\n');
					}
					lineLength = 0;
				}
				sb.Append(text, i, end - i);
				lineLength += visible;
				i = end;
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// The index of the '>' closing a tag that opens at start, or -1 if no '>' comes before the next
	/// space or line break.
	/// </summary>
	private static int TagEnd(string text, int start)
	{
		for (int i = start + 1; i < text.Length; i++)
		{
			if (text[i] == '>')
			{
				return i;
			}
			if (text[i] == ' ' || text[i] == '\n')
			{
				return -1;
			}
		}
		return -1;
	}

	/// <summary>
	/// The parent folder of a path: "/a/b/c" and "/a/b/c/" give "/a/b". A path with no folder
	/// above gives an empty string.
	/// </summary>
	public static string UpOneLevel(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return string.Empty;
		}
		string trimmed = path.TrimEnd('/', '\\');
		int idx = trimmed.LastIndexOfAny(new char[] { '/', '\\' });
		if (idx < 0)
		{
			return string.Empty;
		}
		if (idx == 0)
		{
			return trimmed.Substring(0, 1);
		}
		return trimmed.Substring(0, idx);
	}

	/// <summary>
	/// Waits in real time, so it still ends while the game's time scale is 0.
	/// </summary>
	public static IEnumerator WaitForUnscaledSeconds(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Polled each Update by back and close buttons. True on the frame the back key is pressed
	/// (Android's back key, which Unity reports as the "Cancel" button, Escape on a keyboard), when
	/// go is active and on the layer that has focus: its nearest Focusable must be active, and an
	/// object under no Focusable belongs to the base layer (0), so it acts only while nothing above
	/// that layer holds focus. The first object to accept a press takes it; later calls in the same
	/// frame get false, so a dialog that closes cannot pass the press on to the screen beneath.
	/// </summary>
	public static bool DidPerformValidBackAction(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return false;
		}
		if (backActionFrame == Time.frameCount || !Input.GetButtonDown("Cancel"))
		{
			return false;
		}
		Focusable focusable = go.GetComponentInParent<Focusable>();
		if (focusable != null)
		{
			if (!focusable.GetActive())
			{
				return false;
			}
		}
		else if (FocusMgr.Instance)
		{
			Focusable top = FocusMgr.Instance.GetTopFocusable();
			if (top != null && top.layer > 0)
			{
				return false;
			}
		}
		backActionFrame = Time.frameCount;
		return true;
	}

	/// <summary>
	/// A store or inventory screen's item cell: made from its prefab (or a bare object) under the grid (or the
	/// screen), showing the icon and text.
	/// </summary>
	public static GameObject NewCell(GameObject prefab, UIGrid parent, Transform screen, string cellName, Texture2D icon, string text)
	{
		GameObject cell = prefab ? UnityEngine.Object.Instantiate(prefab) as GameObject : new GameObject();
		cell.name = cellName;
		cell.transform.parent = parent ? parent.transform : screen;
		cell.transform.localPosition = Vector3.zero;
		cell.transform.localScale = prefab ? prefab.transform.localScale : Vector3.one;
		cell.SetActive(true);

		UITexture tex = cell.GetComponentInChildren<UITexture>();
		if (tex)
		{
			tex.mainTexture = icon;
		}
		UILabel label = cell.GetComponentInChildren<UILabel>();
		if (label)
		{
			label.text = text;
		}
		return cell;
	}

	public static void ClearCells(List<GameObject> cells)
	{
		foreach (GameObject cell in cells)
		{
			if (cell)
			{
				cell.SetActive(false);
				cell.transform.parent = null;
				UnityEngine.Object.Destroy(cell);
			}
		}
		cells.Clear();
	}

	/// <summary>
	/// Cells always call back for their own item; a fixed button keeps the prefab's wiring.
	/// </summary>
	public static void Hook(GameObject button, EventDelegate.Callback callback, bool replace)
	{
		UIButton uiButton = button.GetComponent<UIButton>();
		if (uiButton == null)
		{
			uiButton = button.AddComponent<UIButton>();
		}
		if (replace)
		{
			EventDelegate.Set(uiButton.onClick, callback);
		}
		else if (uiButton.onClick.Count == 0)
		{
			EventDelegate.Add(uiButton.onClick, callback);
		}
	}
}
