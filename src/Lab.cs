/*
 * EvolutionRequirements shows whether the pet can evolve next. Start reads the next evolution part
 * and level; if there is none, it shows the fully evolved view and subscribes to nothing.
 * Otherwise it fills the labels, runs CheckRequirements and reruns it on currency updates and
 * level rewards. CheckRequirements updates the check marks, lock icon and button, writes save
 * flags, and leaves for the evolution room once the level is met and the evolution is already
 * paid. Lab only spawns this UI through the HUD manager, when that manager exists.
 */
using UnityEngine;

public class EvolutionRequirements : MonoBehaviour 
{
	int evolutionCost = 0;
	BeatnikParts nextPart;
	int nextLevel = 0;
	
	bool levelReqMet = false;
	bool costReqMet = false;
	
	public GameObject costCheck;
	public GameObject costUncheck;
	
	public GameObject levelCheck;
	public GameObject levelUncheck;
	
	public UILabel levelLabel;
	public UILabel costLabel;
	public UILabel evolveLabel;
	
	public GameObject fullyEvolved;
	public GameObject[] fullyEvolvedHide;

	public UI2DSprite lockIcon;
	public DisableButton button;
	
	void Start()
	{		
		XPMgr.EvolutionInfo info = XPMgr.Instance.GetNextEvolutionInfo();
		
		// If there is no next part, the beatnik is fully evolved
		if(info.part == BeatnikParts.kNone) {
			fullyEvolved.SetActive(true);
			for(int i=0; i<fullyEvolvedHide.Length; ++i)
				fullyEvolvedHide[i].SetActive(false);
		}
		else
		{
			nextPart = info.part;
			nextLevel = info.level;
		
			evolutionCost =  EvolutionMgr.Instance.GetTotalCostForPart(nextPart);

			// The "%0" in the description is replaced with the localized part name, found through
			// body_config, then part_data, then the entry tagged with the part's numeric value,
			// then its name_token.
			evolveLabel.text = TextDataMgr.Instance.GetString("next_evolve_desc").Replace ("%0", TextDataMgr.Instance.GetString(DataMgr.Instance.GetFileArray("body_config").GetArrayWithTag("part_data").GetArrayWithTag((int)nextPart).GetTaggedString("name_token")));
			
			levelLabel.text = nextLevel.ToString();
			costLabel.text = evolutionCost.ToString();
		
			CheckRequirements();
			
			InventoryMgr.Instance.OnCurrencyUpdated += Instance_OnCurrencyUpdated;
			XPMgr.Instance.OnReceivedLevelRewards += Instance_OnLevelUp;
		}
	}
	
	void OnDestroy ()
	{
		// The managers are checked first; removing a handler that was never added, as in the fully
		// evolved case, has no effect.
		if (InventoryMgr.Instance) {
			InventoryMgr.Instance.OnCurrencyUpdated -= Instance_OnCurrencyUpdated;
		}
		
		if (XPMgr.Instance)
		{
			XPMgr.Instance.OnReceivedLevelRewards -= Instance_OnLevelUp;
		}
	}
	
	void Instance_OnCurrencyUpdated (object sender, System.EventArgs e)
	{
		CheckRequirements();
	}
	
	void Instance_OnLevelUp (object sender, System.EventArgs e)
	{
		CheckRequirements();
	}
	
	void CheckRequirements()
	{
		// A reward level equal to the required level passes: with nextLevel 5, level 5 meets the
		// requirement and level 4 does not.
		levelReqMet = XPMgr.Instance.GetCurrentBeatnikReceivedRewardsLevel() >= nextLevel;
		levelCheck.SetActive(levelReqMet);
		levelUncheck.SetActive(!levelReqMet);
		
		costReqMet = InventoryMgr.Instance.GetCurrency() >= evolutionCost;
		costCheck.SetActive(costReqMet);
		costUncheck.SetActive(!costReqMet);

		// An evolution that is already paid skips the cost check and goes straight to the
		// evolution room once the level is reached.
		if(levelReqMet && EvolutionMgr.Instance.GetActiveBeatnikHasPaidForEvolution()) {
			SceneMgr.Instance.GoToScene("evolution_room");
		}

		if(!levelReqMet || !costReqMet) {
			button.ButtonDisable();
			lockIcon.gameObject.SetActive(true);
		} else {
			button.ButtonEnable();
			lockIcon.gameObject.SetActive(false);
		}

		// With enough money but too low a level, neither flag is set. Both flags are only ever set
		// to true here.
		if(!costReqMet) 
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evo_not_enough_money", true);
		else if(levelReqMet) 
			SaveData.Instance.GetPrivateData().GetLocalData().SetValue("evo_requirements_met", true);
	
	}
	
	public void GoToEvolutionMachine()
	{
		HUDMgr.Instance.PlayClickOn();
		// The cost is checked before the level, so when both fail the dialog names the cost.
		// Currency is spent and the payment recorded before the scene changes.
		if(!costReqMet) {
			GameObject dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab());
			GenericDialogUI dialogUI = dialog.GetComponent<GenericDialogUI>();
			
			dialogUI.SetTitleToken("evolution_lockout_cost_title");
			dialogUI.SetDescriptionToken("evolution_lockout_cost_description");
		}
		else if(!levelReqMet) {
			GameObject dialog = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab());
			GenericDialogUI dialogUI = dialog.GetComponent<GenericDialogUI>();
			
			dialogUI.SetTitleToken("evolution_lockout_level_title");
			dialogUI.SetDescriptionToken("evolution_lockout_level_description");
		}
		else {
			InventoryMgr.Instance.SpendCurrency(evolutionCost);
			EvolutionMgr.Instance.SetActiveBeatnikHasPaid();
			SceneMgr.Instance.GoToScene("evolution_room");
		}
	}
}

public class Lab : MonoBehaviour {
	public EvolutionRequirements requirementsPrefab;
	
	// Use this for initialization
	void  Start () {
		if(HUDMgr.Instance)
			HUDMgr.Instance.CreateSceneUI(requirementsPrefab.gameObject);
	}
}
