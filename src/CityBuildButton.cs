using UnityEngine;

public class CityBuildButton : Touchable
{
	public CityBuilding building;
	public GameObject buildButton; // The method used to communicate we're there to build, or if it's active, that's what we're saying that exists

	public void PrepareForBuild()
	{
		buildButton.SetActive( true );
	}

	protected override void OnTouchStart()
	{
	}
	
	protected override void OnTouchCancel()
	{
	}
	
	protected override void OnTouchConfirm()
	{
		building.Build();
	}
}
