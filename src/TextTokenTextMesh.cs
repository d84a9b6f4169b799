using UnityEngine;

/// <summary>
/// Shows a localised text token on the TextMesh beside it; the TextMesh counterpart of
/// TextTokenNGUILabel.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class TextTokenTextMesh : MonoBehaviour {

	public string token;

	void Awake() {
		// Adds a TextComponent so the Russian font-size shrink also applies to this text.
		gameObject.GetOrAddComponent<TextComponent>();
	}

	void Start() {
		Refresh();
	}

	public void SetToken(string token) {
		this.token = token;
		Refresh();
	}

	/// <summary>
	/// Does nothing until TextDataMgr exists, leaving the text as it is.
	/// </summary>
	public void Refresh() {
		TextMesh textMesh = GetComponent<TextMesh>();
		if (TextDataMgr.Instance && textMesh) {
			textMesh.text = TextDataMgr.Instance.GetString(token);
		}
	}
}
