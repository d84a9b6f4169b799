// CurrencySpawner.cs - Simplifies the task of spawning literal "beatnickel" rewards, in the Minigame's HUD, among other things

using System.Collections;
using UnityEngine;
using System;

public class CurrencySpawner : MonoBehaviour {
    #region Public Variables
	public enum BNType {
		kFake,
		kBeatnickel,
		kBeatbuck,
		kXP,
		kCustom
	}

	public GameObject beatnickel;
    public GameObject fakeBeatNickel;
    public GameObject beatbuck;
    public GameObject xp;
	
	// the default spawn location, relative to the HUD camera. set it in the editor
	public Transform defaultSpawnLocation;
	
	public float spawnRate;		// time to wait between each beatnickel spawn
	public int maxToSpawn;		// max beatnickels to spawn at once (and wait)
	
	public AudioSource xpClip, currencyClip, premiumCurrencyClip;
	
	private bool finishSpawning = false;
    #endregion

    #region Private Variables
    public UIPanel currencyPanel;	// we want to manipulate depth
	private int defaultDepth;

	private GameObject customPrefab;

	private int currencyRemaining = 0;
	private int premiumCurrencyRemaining = 0;
	private int xpRemaining = 0;
	#endregion

    #region Public Functions
	private bool playSFX = true;
	#endregion

	#region Private Functions
	void Start() {
        SceneMgr.Instance.OnSceneAboutToSwitchConfirmed += Instance_OnSceneAboutToSwitchConfirmed;
        Minigame.OnResultStateChangedStatic += Instance_OnResultStateChanged;
        SaveData.Instance.OnDataPresave += Instance_OnDataPresave;
        TimeMgr.Instance.OnMinigamePaused += Instance_OnMinigamePaused;
        TimeMgr.Instance.OnMinigameUnpaused += Instance_OnMinigameUnpaused;
		if(currencyPanel == null) {
			currencyPanel = this.GetComponent<UIPanel>();
		}
		// Read once at Start, so any depth changes made later in the editor are lost after a
		// pause.
		defaultDepth = currencyPanel.depth;
	}
    void OnDestroy() {
        if(SceneMgr.Instance) SceneMgr.Instance.OnSceneAboutToSwitchConfirmed -= Instance_OnSceneAboutToSwitchConfirmed;
        Minigame.OnResultStateChangedStatic -= Instance_OnResultStateChanged;
        if(SaveData.Instance) SaveData.Instance.OnDataPresave -= Instance_OnDataPresave;
        if(TimeMgr.Instance) TimeMgr.Instance.OnMinigamePaused -= Instance_OnMinigamePaused;
        if(TimeMgr.Instance) TimeMgr.Instance.OnMinigameUnpaused -= Instance_OnMinigameUnpaused;
    }
    private void Instance_OnMinigamePaused(object sender, System.EventArgs e) {
		// Depth 0 while paused puts this panel above the pause screen, per the original note;
		// unpause restores the depth read in Start.
		currencyPanel.depth = 0; // this will make me above everything else!!!
    }
    private void Instance_OnMinigameUnpaused(object sender, System.EventArgs e) {
		currencyPanel.depth = defaultDepth;
    }
    private void Instance_OnSceneAboutToSwitchConfirmed(object sender, System.EventArgs e) {
		finishSpawning = true;
		if(xpClip) {
			xpClip.Stop();
		}
		if(currencyClip) {
			currencyClip.Stop();
		}
		if(premiumCurrencyClip) {
			premiumCurrencyClip.Stop();
		}
		StartCoroutine(ResetFinish());
	}
	/// <summary>
	/// Cuts every running spawn short: the next loop step in each coroutine puts all its remaining
	/// value into one pickup and rewards it.
	/// </summary>
	private void Instance_OnResultStateChanged(object sender, EventArgs e) {
		finishSpawning = true;
		if(xpClip) {
			xpClip.Stop();
		}
		if(currencyClip) {
			currencyClip.Stop();
		}
		if(premiumCurrencyClip) {
			premiumCurrencyClip.Stop();
		}
		StartCoroutine(ResetFinish());
	}

	/// <summary>
	/// Keeps finishSpawning set for at least 0.1 seconds and one spawnRate, counted in unscaled
	/// time as the spawn loops count their waits, long enough for running coroutines to see it; a
	/// spawn started in that window also ends after a single pickup.
	/// </summary>
	IEnumerator ResetFinish() {
		yield return StartCoroutine(WaitForSecondsUnisgned.Wait(Mathf.Max(0.1f, spawnRate)));
		finishSpawning = false;
	}


    /// <summary>
    /// On app pause or quit, the in-flight coroutines are stopped and every pending total is
    /// credited directly, so the player never loses value that had not yet landed. The totals are
    /// then zeroed so nothing gets credited twice.
    /// </summary>
    private void Instance_OnDataPresave(object sender, SaveData.PresaveEventArgs args) {
        if(args != null && (args.isPausing || args.isQuitting)) {
            finishSpawning = false;
            if(xpClip) {
                xpClip.Stop();
            }
            if(currencyClip) {
                currencyClip.Stop();
            }
            if(premiumCurrencyClip) {
                premiumCurrencyClip.Stop();
            }
            StopAllCoroutines(); // this will add all remaining currency on app pause
            if(currencyRemaining > 0) {
                InventoryMgr.Instance.AddCurrency(currencyRemaining, true);
            }
            if(premiumCurrencyRemaining > 0) {
                InventoryMgr.Instance.AddPremiumCurrency(premiumCurrencyRemaining);
            }
            if(xpRemaining > 0) {
                XPMgr.Instance.AddXPToCurrentBeatnik(xpRemaining, false);
            }
            currencyRemaining = 0;
            premiumCurrencyRemaining = 0;
            xpRemaining = 0;
        }
    }

	/// <summary>
	/// Shows the reward as up to maxToSpawn pickups and splits amount among them, each pickup
	/// carrying its share as a denomination. The amount is first added to the pending total for its
	/// type, and each pickup subtracts its share once created, so the pending total always holds
	/// the value not yet handed to a pickup.
	/// </summary>
	IEnumerator SpawnBeatnickelsCoroutine(int amount, Vector3 loc, BNType bntype) {
		switch(bntype) {
		case BNType.kFake:
			//don't count against currency total
			if(currencyClip) {
				currencyClip.Play();
			}
			break;
		case BNType.kBeatnickel:
			if(currencyClip) {
				currencyClip.Play();
			}
			currencyRemaining += amount;
			break;
		case BNType.kBeatbuck:
			if(premiumCurrencyClip) {
				premiumCurrencyClip.Play();
			}
			premiumCurrencyRemaining += amount;
			break;
		case BNType.kXP:
			if(xpClip) {
				xpClip.Play();
			}
			xpRemaining += amount;
			break;
		default:
			break;
		}
		
		// no need for FAR MORE than 10, right? this is just for visuats
		// spawns 10 BNs, divides and distributes the rest of the amount
		// to those 10
		int bnToSpawn = Mathf.Min(amount, maxToSpawn);
		int valueToSpawn = amount;		// start spawning and aim for this value
		
		while(bnToSpawn > 0) {
			// Integer division before Floor, so the remainder rolls forward to later pickups.
			// Example: 23 over 10 pickups gives 2 each for seven, then 3, 3 and 3, adding up to
			// 23.
			int currencyValue = (int)Mathf.Floor(valueToSpawn / bnToSpawn);
            // Once finishSpawning is set, the whole remaining value goes into one final pickup and
            // the loop ends after it.
            if(finishSpawning) {
                currencyValue = valueToSpawn;
                bnToSpawn = 0;
            } else {
                bnToSpawn--;
                valueToSpawn -= currencyValue;
            }

            // create a single beatnickel
			GameObject newBN = null;
			switch(bntype) {
				case BNType.kFake:
					newBN = CreateBeatnickel(fakeBeatNickel, loc, 0);
					break;
				case BNType.kBeatnickel:
					newBN = CreateBeatnickel(beatnickel, loc, currencyValue);
					currencyRemaining -= currencyValue;
					break;
				case BNType.kBeatbuck:
					newBN = CreateBeatnickel(beatbuck, loc, currencyValue);
					premiumCurrencyRemaining -= currencyValue;
					break;
				case BNType.kXP:
					newBN = CreateBeatnickel(xp, loc, currencyValue);
					xpRemaining -= currencyValue;
					break;
				case BNType.kCustom:
					newBN = CreateBeatnickel(customPrefab, loc, currencyValue);
					break;
				default:
					break;
			}

            // A forced finish credits the final pickup at once through Reward instead of letting
            // it fly; prefabs without FlyUp are destroyed, since they carry no value.
            if(finishSpawning) {
                FlyUp bnFlyUp = newBN.GetComponent<FlyUp>();
                if(bnFlyUp != null) {
                    bnFlyUp.Reward();
                } else {
                    Destroy(newBN);
                }
            }

            // Waits spawnRate between pickups with WaitForSecondsUnisgned, so spacing may run
            // apart from the scaled game time.
            yield return StartCoroutine(WaitForSecondsUnisgned.Wait(spawnRate));
		}
		
		yield return null;
	}
	
	public GameObject CreateBeatnickel(GameObject bnGameObject, Vector3 loc, int currencyValue) {

        GameObject newBN = Instantiate(bnGameObject) as GameObject;

		Vector3 newLoc = loc;
		// Pickups are kept on the z = 0 plane of the HUD.
		newLoc.z = 0; // always keep it at the same z

		newBN.transform.parent = transform;		// move it to the HUD universe
		newBN.transform.position = newLoc;		// move it to the right position

		FlyUp flipBH = newBN.GetComponent<FlyUp>();

		if(flipBH != null) {
			flipBH.denomination = currencyValue;	// set the amount it gives off
        }else{
            // Prefabs without FlyUp must carry CurrencyFallDown for their sound; playSFX only
            // gates that path.
            if (playSFX) {newBN.GetComponent<CurrencyFallDown>().PlaySFX();}
        }

		return newBN;
	}
	#endregion

	public void SpawnFakeBeatnickels(int amount) {
		StartCoroutine(SpawnBeatnickelsCoroutine(amount, defaultSpawnLocation.position, BNType.kFake));
	}

	public void SpawnFakeBeatnickels(int amount, Vector3 loc, bool inHUD = true) {
		if(inHUD) {
			StartCoroutine(SpawnBeatnickelsCoroutine(amount, loc, BNType.kFake));		
		}
		else {
			// translate into the HUD camera space
			Vector3 screenCoordLoc = Camera.main.WorldToViewportPoint(loc) - new Vector3(0.5f, 0.5f);
			screenCoordLoc.x *= 3.0f;
			screenCoordLoc.y *= 2.0f;// we need to convert this so that it maps fine to UI coordinates
			StartCoroutine(SpawnBeatnickelsCoroutine(amount, screenCoordLoc, BNType.kFake));	// spawn at that location
		}		
	}
	public void SpawnCustomBeatnickels(int amount, GameObject prefab) {
		SpawnCustomBeatnickels(amount, defaultSpawnLocation.position, prefab);
	}
	public void SpawnCustomBeatnickels(int amount, Vector3 loc, GameObject prefab, bool inHUD = true) {
		// Shared field: a second custom spawn started before the first one finishes swaps in its
		// prefab for the pickups still left in the first.
		customPrefab = prefab;
		if(inHUD) {
			StartCoroutine(SpawnBeatnickelsCoroutine(amount, loc, BNType.kCustom));		
		}
		else {
			// translate into the HUD camera space
			Vector3 screenCoordLoc = Camera.main.WorldToViewportPoint(loc) - new Vector3(0.5f, 0.5f);
			screenCoordLoc.x *= 3.0f;
			screenCoordLoc.y *= 2.0f;// we need to convert this so that it maps fine to UI coordinates
			StartCoroutine(SpawnBeatnickelsCoroutine(amount, screenCoordLoc, BNType.kCustom));	// spawn at that location
		}
	}

	// beatbucks, premium currency
	public void SpawnBeatbucks(int amount) {
		StartCoroutine(SpawnBeatnickelsCoroutine(amount, defaultSpawnLocation.position, BNType.kBeatbuck));
	}

	public void SpawnBeatbucks(int amount, Vector3 loc, bool inHUD = true) {
		if(inHUD) {
			StartCoroutine(SpawnBeatnickelsCoroutine(amount, loc, BNType.kBeatbuck));		
		}
		else {
			// translate into the HUD camera space
			Vector3 screenCoordLoc = Camera.main.WorldToViewportPoint(loc) - new Vector3(0.5f, 0.5f);
			screenCoordLoc.x *= 3.0f;
			screenCoordLoc.y *= 2.0f;// we need to convert this so that it maps fine to UI coordinates
			StartCoroutine(SpawnBeatnickelsCoroutine(amount, screenCoordLoc, BNType.kBeatbuck));	// spawn at that location
		}		
	}

	// normal currency
	public void SpawnBeatnickels(int amount) {
		SpawnBeatnickels(amount, defaultSpawnLocation.position);
	}

	public void SpawnBeatnickels(int amount, Vector3 loc, bool inHUD = true, bool multiply = true) {
		// Currency multiplier is applied before spawning, so the pending total and the pickups
		// both carry the multiplied amount.
		int finalAmount = multiply ? amount * InventoryMgr.Instance.GetCurrencyMultiplier() : amount;
		if(inHUD) {
			StartCoroutine(SpawnBeatnickelsCoroutine(finalAmount, loc, BNType.kBeatnickel));		
		}
		else {
			// translate into the HUD camera space
			Vector3 screenCoordLoc = Camera.main.WorldToViewportPoint(loc) - new Vector3(0.5f, 0.5f);
			screenCoordLoc.x *= 3.0f;
			screenCoordLoc.y *= 2.0f;// we need to convert this so that it maps fine to UI coordinates
			StartCoroutine(SpawnBeatnickelsCoroutine(finalAmount, screenCoordLoc, BNType.kBeatnickel));	// spawn at that location
		}		
	}
	public void SpawnXP(int amount, bool multiply = true) {
		// Zero XP spawns nothing and plays no sound.
		if(amount == 0) { return; }
		if(multiply) {
			// The float product is truncated toward zero, so 5 XP times 1.5 gives 7.
			StartCoroutine(SpawnBeatnickelsCoroutine((int)(amount*XPMgr.Instance.GetXPMultiplier()), defaultSpawnLocation.position, BNType.kXP));	
		}
		else {
			StartCoroutine(SpawnBeatnickelsCoroutine(amount, defaultSpawnLocation.position, BNType.kXP));
		}
		
	}
	public void SpawnXP(int amount, Vector3 loc, bool inHUD = true, bool multiply = true) {
		if(amount == 0) { return; }
		Vector3 finalVector = loc;
		if(!inHUD) {
			// translate into the HUD camera space
			Vector3 screenCoordLoc = Camera.main.WorldToViewportPoint(loc) - new Vector3(0.5f, 0.5f);
			screenCoordLoc.x *= 3.0f;
			screenCoordLoc.y *= 2.0f;// we need to convert this so that it maps fine to UI coordinates
			finalVector = screenCoordLoc;
		}
			
		if(multiply) {
			StartCoroutine(SpawnBeatnickelsCoroutine((int)(amount*XPMgr.Instance.GetXPMultiplier()), finalVector, BNType.kXP));	// spawn at that location
		}
		else {
			StartCoroutine(SpawnBeatnickelsCoroutine(amount, finalVector, BNType.kXP));	// spawn at that location
		}
	}

	public void SetSFXOn(bool b) {
		playSFX = b;
	}
}
