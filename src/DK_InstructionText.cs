/*
 * Shows instruction text through a token setter. It first shows the move hint and clears the text
 * after three seconds. Later, when a bird hit, wall hit or missed hot dog event fires, it switches
 * to the matching message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DK_InstructionText : MonoBehaviour {

	DK_GameEventManager eventManager;
	public string bird, wall, hotdog, move;
	public TextTokenTextMesh text;
	public TextMesh textMesh;
	// Use this for initialization
	void Start () {
		eventManager = DK_SceneManager.Instance.eventManager;
		eventManager.HitBird += HandleHitBird;
		eventManager.HitWall += HandleHitWall;
		eventManager.MissHotDog += HandleMissHotDog;
		StartCoroutine(MoveInstruction());
	}
	
	void HandleMissHotDog () {
		// The public string fields hold tokens, not final text, so SetToken resolves what is
		// displayed.
		text.SetToken(hotdog);
	}
	void HandleHitWall () {
		text.SetToken(wall);
	}
	void HandleHitBird () {
		text.SetToken(bird);
	}
	IEnumerator MoveInstruction(){
		text.SetToken(move);
		yield return new WaitForSeconds(3);
		// Sets the text mesh straight to a single space, which blanks the display while bypassing
		// the token component.
		textMesh.text = " ";
	} 
}
