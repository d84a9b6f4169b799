using UnityEngine;

///<summary>
///  Parent object should be a dimension manager
///</summary>
public class SceneSwitchButton : Touchable
{
	public string targetScene;
	public Texture2D normalTex;
	public Texture2D pressedTex;
	public bool receiveOwnClickEvents = true;
	
	//store delegate we invoke on clicked
	public ClickCallback clickCallback; 

	/// <summary>
	/// Applies the normal texture at once so the button starts unpressed.
	/// </summary>
	public void Configure(string targetScene, Texture2D normalTex, Texture2D pressedTex, ClickCallback clickCallback)
	{
		this.targetScene = targetScene;
		this.normalTex = normalTex;
		this.pressedTex = pressedTex;

		this.clickCallback = clickCallback;

		SetTexture(normalTex);
	}

	protected override void OnTouchCancel() 
	{
		SetTexture(normalTex);
	}
	
	protected override void OnTouchStart()
	{
		SetTexture(pressedTex);
	}
	
	protected override void OnTouchConfirm() 
	{
		// When false, the touch only swaps textures and GoToScene must be called from elsewhere.
		if(receiveOwnClickEvents)
		{
			GoToScene();
		}
	}
	
	public void GoToScene()
	{
		SetTexture(normalTex);
		// An empty targetScene skips loading but still runs the callback.
		if(targetScene != string.Empty)
		{
			SceneMgr.Instance.GoToScene(targetScene);
		}

		//assumes one targetscene
		if(clickCallback != null)
		{
			clickCallback.Invoke();
		}
	}

	private void SetTexture(Texture2D tex)
	{
		// guiTexture takes priority over the renderer; a null texture leaves the current one
		// unchanged.
		if(guiTexture != null && tex != null)
		{
			guiTexture.texture = tex;
		}
		else if(renderer != null && tex != null)
		{
			renderer.material.mainTexture = tex;
		}
	}
	
	///<summary>
	/// delegate that gets called when the button is clicked
	///</summary>
	public delegate void ClickCallback();
}
