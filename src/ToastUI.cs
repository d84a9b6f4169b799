using UnityEngine;

/// <summary>
/// One toast on screen: its text and optional icon. Its animation calls back through
/// ToastUIHelper to play the pop sounds and, at the end, to destroy the toast.
/// </summary>
public class ToastUI : MonoBehaviour
{
	public UILabel text;
	public UITexture icon;
	public AudioClip popInSound;
	public AudioClip popOutSound;

	/// <summary>
	/// Fills the toast from its data; the icon is hidden when the data has none.
	/// </summary>
	public void SetToast(ToastData data)
	{
		if (text)
		{
			text.text = data.text;
		}
		if (icon)
		{
			icon.mainTexture = data.tex;
			icon.gameObject.SetActive(data.tex != null);
		}
	}

	public void PopInSFX()
	{
		PlaySound(popInSound);
	}

	public void PopOutSFX()
	{
		PlaySound(popOutSound);
	}

	public void DestroyToast()
	{
		Destroy(gameObject);
	}

	private void PlaySound(AudioClip clip)
	{
		if (clip && audio)
		{
			audio.PlayOneShot(clip);
		}
	}
}
