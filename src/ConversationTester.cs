/*
 * Cycles a conversation through a fixed token list for testing: Start randomizes the beatnik and
 * requests token 0, each OnTokenSpoken requests the next, wrapping to 0 after the last, and Update
 * pushes the inspector personality into the brain every frame.
 */
using UnityEngine;

public class ConversationTester : MonoBehaviour 
{
	public Beatnik beatnik;
	public BeatnikConversation conversation;
	public BeatnikBrain brain;
		
	[BeatnikPersonalities]
	public	string			personality		= "excited";	
	public	string[]		conversationTokens = new string[]{
		"test_excite",
		"test_grumpy",
		"test_dumb",
		"test_anxious",
		"test_soph",
		"test_gigg",
		"test_happy",
		"test_sad",
		"test_surp",
		"test_love"
	};

	private int _curToken;	

	void Start()
	{
		if (beatnik != null)
			beatnik.Randomize();

		if (conversation != null)
		{
			conversation.OnTokenSpoken += OnTokenSpoken;

			TriggerToken(0);
		}
	}

	void OnTokenSpoken(object sender, BeatnikConversation.SpeechArgs args)
	{
		_curToken = (_curToken + 1) % conversationTokens.Length;
		TriggerToken(_curToken);
	}

	void TriggerToken(int idx)
	{
		conversation.WantToSpeak(conversationTokens[idx], 0, BeatnikConversation.ConversationType.kUndefined, true, false);
	}

	void Update()
	{
		if (brain != null) 
			brain.SetPersonality(personality);	
	}	
}
