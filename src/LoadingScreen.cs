/*
 * Singleton overlay showing one image at a time, advancing to the next image on each Show and
 * blocking toasts while visible.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
	public static LoadingScreen Instance { get; private set; }

	public GameObject[] cycledImages;
	int cycledImageIndex;

	void Awake()
	{
		Instance = this;

		// A random start, so the first Show displays the image after a random one.
		cycledImageIndex = Random.Range(0, cycledImages.Length);

		for (int i = 0; i < cycledImages.Length; ++i)
			cycledImages[i].SetActive(false);

		Hide();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		HUDMgr.Instance.toastRoot.RemoveBlocker(gameObject);
	}

	public void Show()
	{
		// Keeps the image from advancing when Show is called while already visible.
		if (IsShowing())
			return;

		cycledImageIndex++;
		cycledImageIndex %= cycledImages.Length;
		ShowCycle(cycledImageIndex);

		gameObject.SetActive(true);
		HUDMgr.Instance.toastRoot.AddBlocker(gameObject);
	}

	public bool IsShowing()
	{
		return gameObject.activeSelf;
	}

	void ShowCycle(int index)
	{
		for (int i = 0; i < cycledImages.Length; ++i)
			cycledImages[i].SetActive(i == index);
	}
}
