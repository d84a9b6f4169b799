/*
 * Runs a debug scene for testing conversation speech tokens and popups on a test beatnik, drawn
 * with immediate-mode GUI buttons. Start swaps the manager's current beatnik for the
 * inspector-assigned one and remembers the real one. The real one is put back before each save and
 * on destroy, and the test one is set again on resume and before each speech. Token and popup
 * names are read from data files into arrays that OnGUI pages through with a shared index. That
 * index is reset whenever the mode is toggled.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ConversationTest : MonoBehaviour
{
	private enum Mode
	{
		kBeatnik,
		kPopup
	}

	public Beatnik beatnik;

	/// <summary>
	/// Beatnik that was current before this scene took over; restored so saves and later scenes
	/// never keep the test beatnik.
	/// </summary>
	private Beatnik realCurrentBeatnik;

	/// <summary>
	/// Shared cursor into whichever list the current mode shows; it must stay below that list's
	/// length or the play button is hidden.
	/// </summary>
	private int tokenIndex;
	private Mode mode;

	string[] availableSpeechTokens;
	string[] availablePopups;

	void Start()
	{
		// Without the manager nothing is swapped or subscribed, so OnDestroy bails out the same
		// way.
		if(!BeatnikMgr.Instance)
		{
			return;
		}

		realCurrentBeatnik = BeatnikMgr.Instance.currentBeatnik;
		BeatnikMgr.Instance.SetCurrentBeatnik(beatnik);
		RandomBeatnikWithPersonality( "grumpy" );

		// Subscribing here pairs with the unsubscribes in OnDestroy; both sit behind the same
		// manager check.
		SaveData.Instance.OnDataPresave += Instance_OnDataPresave;
		if(DataMgr.Instance)
		{
			DataMgr.Instance.OnDataUpdated += new DefaultHandler( Instance_OnDataUpdated );
		}

		DetermineAvailableSpeechTokens();
		DetermineAvailablePopups();
	}

	/// <summary>
	/// Rebuilds the token list after data changes and clamps the cursor so it is not left far
	/// outside the new list.
	/// </summary>
	void Instance_OnDataUpdated( object sender, EventArgs e )
	{
		DetermineAvailableSpeechTokens();
		tokenIndex = Mathf.Clamp( tokenIndex, 0, availableSpeechTokens.Length );
	}

	void OnDestroy()
	{
		if(!BeatnikMgr.Instance)
		{
			return;
		}

		BeatnikMgr.Instance.SetCurrentBeatnik(realCurrentBeatnik);

		SaveData.Instance.OnDataPresave -= Instance_OnDataPresave;
		if(DataMgr.Instance)
		{
			DataMgr.Instance.OnDataUpdated -= Instance_OnDataUpdated;
		}
	}

	/// <summary>
	/// Puts the real beatnik back just before saving so the test beatnik is not written out as
	/// current.
	/// </summary>
	void Instance_OnDataPresave( object sender, EventArgs args )
	{
		if(!BeatnikMgr.Instance)
		{
			return;
		}

		BeatnikMgr.Instance.SetCurrentBeatnik(realCurrentBeatnik);
	}

	/// <summary>
	/// On resume the test beatnik is made current again, since a save during pause may have
	/// restored the real one.
	/// </summary>
	void OnApplicationPause( bool paused )
	{
		if(!BeatnikMgr.Instance)
		{
			return;
		}

		if(!paused)
		{
			BeatnikMgr.Instance.SetCurrentBeatnik(beatnik);
		}
	}
	
	void OnGUI()
	{
		int oldFontSize = GUI.skin.button.fontSize;
		// Scales button text with screen height from a base of 24 at 800 pixels, so a
		// 1600-pixel-high screen gives 48.
		GUI.skin.button.fontSize = (int) ( 24 * Screen.height / 800.0f );

		if(mode == Mode.kBeatnik)
		{
			if(GUI.Button(GetScreenRect(0, 0, 8, 6), GetPersonalityButtonString("excited")))
			{
				RandomBeatnikWithPersonality("excited");
			}
			
			if(GUI.Button(GetScreenRect(0, 1, 8, 6), GetPersonalityButtonString("grumpy")))
			{
				RandomBeatnikWithPersonality("grumpy");
			}
			
			if(GUI.Button(GetScreenRect(0, 2, 8, 6), GetPersonalityButtonString("dumb")))
			{
				RandomBeatnikWithPersonality("dumb");
			}
			
			if(GUI.Button(GetScreenRect(0, 3, 8, 6), GetPersonalityButtonString("nervous")))
			{
				RandomBeatnikWithPersonality("nervous");
			}
			
			if(GUI.Button(GetScreenRect(0, 4, 8, 6), GetPersonalityButtonString("sophisticated")))
			{
				RandomBeatnikWithPersonality("sophisticated");
			}
			
			if(availableSpeechTokens != null && tokenIndex >= 0 && tokenIndex < availableSpeechTokens.Length)
			{
				if(GUI.Button(GetScreenRect(1, 5, 3, 6), (tokenIndex + 1) + "/" + availableSpeechTokens.Length + "\n" + availableSpeechTokens[tokenIndex]))
				{
					// Re-selects the test beatnik first, because a presave may have swapped the
					// real one back in.
					BeatnikMgr.Instance.SetCurrentBeatnik(beatnik);
					beatnik.conversation.WantToSpeak(availableSpeechTokens[tokenIndex], 0, BeatnikConversation.ConversationType.kUndefined, false, false);
				}
			}

			if(GUI.Button(GetScreenRect(2, 0, 5, 12), "Toggle mode"))
			{
				tokenIndex = 0;
				mode = Mode.kPopup;
			}
		}
		else
		{
			if(availablePopups != null && tokenIndex >= 0 && tokenIndex < availablePopups.Length)
			{
				if(GUI.Button(GetScreenRect(1, 5, 3, 6), (tokenIndex + 1) + "/" + availablePopups.Length + "\n" + availablePopups[tokenIndex]))
				{
					// Clears the popup queue before creating the selected popup.
					PopupMgr.Instance.DestroyPopupQueue();

					PopupMgr.Instance.CreatePopup(availablePopups[tokenIndex]);
				}
			}
			
			if(GUI.Button(GetScreenRect(2, 0, 5, 12), "Toggle mode"))
			{
				tokenIndex = 0;
				mode = Mode.kBeatnik;
			}
		}

		// At least 1 so the modulo steps below never divide by zero when the list is empty or
		// missing.
		int count = Math.Max( 1, mode == Mode.kBeatnik ? ( availableSpeechTokens != null ? availableSpeechTokens.Length : 0 ) : ( availablePopups != null ? availablePopups.Length : 0 ) );

		if(GUI.Button(GetScreenRect(0, 5, 6, 6), "<<"))
		{
			// C# remainder keeps the sign of the dividend, so count is added after the first
			// modulo to wrap negatives. With count 7 and index 2, -8 % 7 is -1, +7 gives 6, and %
			// 7 leaves 6.
			tokenIndex -= 10;
			tokenIndex %= count;
			tokenIndex += count;
			tokenIndex %= count;
		}

		if(GUI.Button(GetScreenRect(1, 5, 6, 6), "<"))
		{
			tokenIndex--;
			tokenIndex += count;
			tokenIndex %= count;
		}
		
		if(GUI.Button(GetScreenRect(4, 5, 6, 6), ">"))
		{
			tokenIndex++;
			tokenIndex %= count;
		}
		
		if(GUI.Button(GetScreenRect(5, 5, 6, 6), ">>"))
		{
			tokenIndex += 10;
			tokenIndex %= count;
		}

		if(GUI.Button(GetScreenRect(5, 2, 6, 12), GetLanguageString("eng")))
		{
			Language.SetDebugLanguage(SystemLanguage.English);
		}
		
		if(GUI.Button(GetScreenRect(5, 3, 6, 12), GetLanguageString("fre")))
		{
			Language.SetDebugLanguage(SystemLanguage.French);
		}

		if(GUI.Button(GetScreenRect(5, 4, 6, 12), GetLanguageString("ita")))
		{
			Language.SetDebugLanguage(SystemLanguage.Italian);
		}

		if(GUI.Button(GetScreenRect(5, 5, 6, 12), GetLanguageString("ger")))
		{
			Language.SetDebugLanguage(SystemLanguage.German);
		}

		if(GUI.Button(GetScreenRect(5, 6, 6, 12), GetLanguageString("spa")))
		{
			Language.SetDebugLanguage(SystemLanguage.Spanish);
		}

		if(GUI.Button(GetScreenRect(5, 7, 6, 12), GetLanguageString("rus")))
		{
			Language.SetDebugLanguage(SystemLanguage.Russian);
		}

		if(GUI.Button(GetScreenRect(5, 8, 6, 12), GetLanguageString("por")))
		{
			Language.SetDebugLanguage(SystemLanguage.Portuguese);
		}
		
		if(GUI.Button(GetScreenRect(5, 0, 6, 12), GetLanguageString("EXIT")))
		{
			SceneMgr.Instance.GoToScene("city");
		}

		// Restores the shared skin's font size so other GUI drawn later is not affected.
		GUI.skin.button.fontSize = oldFontSize;
	}

	/// <summary>
	/// Randomizes the test beatnik, then forces the given personality and matching eyes, names it
	/// "test", and makes it current.
	/// </summary>
	public void RandomBeatnikWithPersonality( string personality )
	{
		beatnik.Randomize();
		beatnik.GetComponent<BeatnikBrain>().SetPersonality(personality);
		beatnik.GetComponent<BeatnikBuilder>().SetPart( BeatnikParts.kEyes, GetEyesForPersonality(personality) );
		beatnik.brain.SetName("test");

		BeatnikMgr.Instance.SetCurrentBeatnik(beatnik);
	}
	
	string GetEyesForPersonality( string personality )
	{
		// Looks up the data array for eye parts. Entries start at index 1, and the first whose
		// "personality" tag matches gives its part name from element 0.
		DataArray partsOfType = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag( BeatnikDataMgr.Instance.partTags[BeatnikParts.kEyes] );
		
		for (int i = 1; i < partsOfType.GetNumNodes(); i++)
		{
			DataArray eyes = partsOfType.GetArray(i);
			string currPersonality = eyes.GetTaggedString("personality");

			if( currPersonality == personality )
			{
				return eyes.GetString(0);
			}
		}

		BeatniksDebugMgr.Log("Couldn't find eyes for personality " + personality, BeatniksMessageType.kError);

		// After logging the error, an empty part name is returned when no entry matches.
		return string.Empty;
	}

	/// <summary>
	/// Splits the screen into totalX columns and totalY rows and returns cell (x, y). On 1280x720,
	/// (1, 5, 3, 6) gives a cell about 426.7 wide and 120 high at (426.7, 600).
	/// </summary>
	Rect GetScreenRect( int x, int y, int totalX, int totalY )
	{
		float height = (float) Screen.height / (float) totalY;
		float width = (float) Screen.width / (float) totalX;
		
		return new Rect(x * width, y * height, width, height);
	}

	string GetPersonalityButtonString( string personality )
	{
		// Current selection is marked with angle brackets, for example "> grumpy <".
		if(beatnik.GetBrain().GetPersonality() == personality)
		{
			return "> " + personality + " <";
		}

		return personality;
	}

	string GetLanguageString( string language )
	{
		if(Language.GetLanguageIdentifier() == language)
		{
			return "> " + language + " <";
		}
		
		return language;
	}

	void DetermineAvailableSpeechTokens()
	{
		// Without data the array stays null, and OnGUI's null check then hides the token button.
		if(!DataMgr.Instance)
		{
			return;
		}

		List<string> tokenList = new List<string>();

		DataArray tokenFile = DataMgr.Instance.GetFileArray("tokens");

		for (int i = 0; i < tokenFile.GetNumNodes(); i++) 
		{
			string token = tokenFile.GetArray(i).GetString(0);

			// Only "_grumpy" entries are listed, with every "_grumpy" removed, so "hello_grumpy"
			// is shown as "hello".
			if(token.EndsWith("_grumpy"))
			{
				tokenList.Add( token.Replace("_grumpy", string.Empty) );
			}
		}

		availableSpeechTokens = tokenList.ToArray();
	}

	void DetermineAvailablePopups()
	{
		if(!DataMgr.Instance)
		{
			return;
		}
		
		List<string> popupList = new List<string>();
		
		DataArray popupsFile = DataMgr.Instance.GetFileArray("popups");
		
		for (int i = 0; i < popupsFile.GetNumNodes(); i++) 
		{
			string popup = popupsFile.GetArray(i).GetString(0);

			popupList.Add( popup );
		}

		availablePopups = popupList.ToArray();
	}
}
