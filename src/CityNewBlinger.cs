/*
 * Shows a "new" marker in the city while a profile flag for its type is set, and sends a tap to a
 * scene. Each type maps to a profile key of the form "city_blinger_<name>". SetBlinger writes that
 * key from other code, for example the clothing store clears kClothing. Each blinger refreshes
 * when a profile bool with its own key changes.
 */
using UnityEngine;

public class CityNewBlinger : Touchable
{
	// I just have these for clarity, no
	// need to specify the indices explicitly
	public enum BlingerType
	{
		kUndefined = 0,
		kArcade,
		kSocial,
		kLab,
		kFurniture,
		kClothing,
		kFood
	}

	public BlingerType type;
	public GameObject blingerViz;
	public CityBuilding building;
	public string targetScene;

	public override void Start()
	{
		SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged += CityNewBlinger_OnProfileBoolChanged;
		Refresh();
		base.Start();
	}
	
	void CityNewBlinger_OnProfileBoolChanged (string obj)
	{
		if( obj == GetBoolName(type) )
		{
			Refresh();	
		}
	}
	
	public override void OnDestroy()
	{
		if( SaveData.Instance )
		{
			SaveData.Instance.GetPrivateData().GetLocalData().OnProfileBoolChanged -= CityNewBlinger_OnProfileBoolChanged;
		}
		base.OnDestroy();
	}
	private void Refresh()
	{
		// The marker is visible only if the flag is set and, when a building is attached, that
		// building's unlock has been witnessed. With no building, the flag alone decides.
		bool on = IsBlingerOn(type) && (!building || building.GetComponent<Unlockable>().HasUnlockBeenWitnessed());
		blingerViz.SetActive( on );
		// Disabling the collider as well keeps a hidden blinger from taking touches.
		collider.enabled = on;
	}
	
	public static bool IsBlingerOn(BlingerType type)
	{
		return SaveData.Instance.GetPrivateData().GetLocalData().GetValue(GetBoolName(type), false);
	}
	
	public static void SetBlinger (BlingerType type, bool on)
	{
		SaveData.Instance.GetPrivateData().GetLocalData().SetValue( GetBoolName(type), on );	
	}
	
	static string GetBoolName(BlingerType type)
	{
		string st = string.Empty;
		switch( type )
		{
			case BlingerType.kArcade:
			st = "arcade";
			break;
			case BlingerType.kSocial:
			st = "social";
			break;
			case BlingerType.kLab:
			st = "lab";
			break;
			case BlingerType.kFurniture:
			st = "furniture";
			break;
			case BlingerType.kClothing:
			st = "clothing";
			break;
			case BlingerType.kFood:
			st = "food";
			break;
			// kUndefined or any unlisted value logs an error, and the key is then just the
			// "city_blinger_" prefix.
			default:
			Debug.LogError("Unknown blinger type: " + type);
			break;
		}
		
		return "city_blinger_" + st;
	}
	
	protected override void OnTouchStart()
	{
	}
	
	protected override void OnTouchCancel()
	{
	}
	
	protected override void OnTouchConfirm()
	{
		// A linked building's scene takes precedence over targetScene.
		SceneMgr.Instance.GoToScene( building ? building.GetSceneName() : targetScene );
	}
}
