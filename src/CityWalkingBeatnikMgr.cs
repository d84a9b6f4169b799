using UnityEngine;
using System.Collections.Generic;
using BeatniksInternal;

/*! Manages the walkingBeatniks array, substituting beatniks out for names and key
 * values as appropriate
 */
public class CityWalkingBeatnikMgr : MonoBehaviour
{
	public CityWalkingBeatnik[] walkingBeatniks;
	/// <summary>
	/// One flag per friend save; true while some walker is showing that save's character.
	/// </summary>
	private List<bool> usedSlots = new List<bool>();
	private int dataVer;
	
	void Awake()
	{
		for( int i = 0; i < walkingBeatniks.Length; ++i )
		{
			walkingBeatniks[i].mgr = this;
		}
	}
	
	void Start ()
	{
		if( FriendDataMgr.Instance )
		{
			FriendDataMgr.Instance.OnFriendsUpdated += new DefaultHandler(Instance_OnFriendsUpdated);
		}
		UpdateSlots();
	}
	
	void OnDestroy()
	{
		if( FriendDataMgr.Instance )
		{
			FriendDataMgr.Instance.OnFriendsUpdated -= Instance_OnFriendsUpdated;
		}
	}
	
	void Instance_OnFriendsUpdated (object sender, System.EventArgs e)
	{
		UpdateSlots();
	}
	
	void UpdateSlots()
	{
		if( !FriendDataMgr.Instance )
		{
			return;
		}
		 
		// exact range doesn't matter
		dataVer++;
		
		usedSlots.Clear();
		
		for( int i = 0; i < FriendDataMgr.Instance.friendSavesWithBeatniks.Count; i++)
		{
			usedSlots.Add( false );
		}
		
		BeatniksDebugMgr.Log("Num saves: " + FriendDataMgr.Instance.friendSavesWithBeatniks.Count);
	}
	
	public void BuildBeatnik( CityWalkingBeatnik b )
	{
		// release the previous save index, but only if it was taken
		// under the current data version
		if( b.saveIndex >= 0 && b.dataVer == dataVer )
		{
			usedSlots[b.saveIndex] = false;
		}
		
		b.hasBeenPoked = false;
		
		// try every slot starting from a random one. if none open, give up & create a generic beatnik
		int randomIndex = UnityEngine.Random.Range(0, usedSlots.Count);
		for( int k = 0; k < usedSlots.Count; ++k )
		{
			int pick = (randomIndex + k) % usedSlots.Count;
			
			if( !usedSlots[pick] )
			{
				PublicSaveData save = FriendDataMgr.Instance.friendSavesWithBeatniks[pick];
				int numBNs = save.GetBeatnikDataCount();
				// Saves without characters are skipped but left unclaimed.
				if( numBNs == 0 )
				{
					BeatniksDebugMgr.Log("No beatnik in save...");
					continue;
				}
				// Only the first character of a save is shown.
				BeatnikPublicData pubDat = save.GetBeatnikData(0);
				
				usedSlots[pick] = true;
				b.dataVer = dataVer;
				b.saveIndex = pick;
				
				b.beatnik.SetData(pubDat, new BeatnikPrivateData());
				
				b.playerName = save.GetPlayerIdentifier();
				
				b.levelMesh.text = pubDat.GetLevel().ToString();
				b.SetText();
				b.isSomePlayersBeatnik = true;
				
				return;
			}
		}
		
		// did not find a valid beatnik... give up and generate a generic looking one
		
		b.nameMesh.text = string.Empty;
		// Clearing the profane flag lets poking show the randomized name.
		b.beatnik.GetPublicData().SetNameProfane(false);
		b.saveIndex = -1;
		b.dataVer = -1;
		b.levelStar.SetActive(false);
		b.isSomePlayersBeatnik = false;

		b.beatnik.Randomize();
		
		// at least *some* beatniks need to look nice, sometimes at least
		if( UnityEngine.Random.Range(0.0f, 1.0f) < 0.75f )
		{
			b.beatnik.GetBuilder().StartBatch();
			Outfit o = Outfit.GetRandomOutfit();
			Dictionary<BeatnikAccessories, string> pieces = o.GetPieces();
			
			// Clears accessory slots 0 to 4 first so no randomized piece survives beneath the
			// outfit.
			for( int i = 0; i < 5; ++i )
			{
				b.beatnik.GetBuilder().SetAccessory( (BeatnikAccessories)i, string.Empty );
			}
			
			foreach( KeyValuePair<BeatnikAccessories, string> pair in pieces )
			{
				b.beatnik.GetBuilder().SetAccessory( pair.Key, pair.Value );
			}
			b.beatnik.GetBuilder().EndBatch( true );
		}
		
		b.AdjustStar();
	}
}
