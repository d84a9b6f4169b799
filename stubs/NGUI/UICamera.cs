// Stand-in for NGUI's UICamera: keeps the selected object and tells it (OnSelect) when the selection changes. Taps arrive through UnityHost.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static GameObject mSelected;

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			// The old object's OnSelect may have chosen another one.
			if (mSelected == value && value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}
}
