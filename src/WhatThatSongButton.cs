/*
 * One answer button of the quiz. It keeps the index and WhatThatSong manager given by SetManager,
 * shows a choice string through a TextMesh with a marquee, and colours itself by TextMode. A
 * confirmed touch hides the pressed overlay and reports its index through OptionSelected. The two
 * correct modes start a Blink coroutine that alternates a highlight colour with black every 0.2
 * seconds until the next SetTextMode stops it.
 */
using UnityEngine;
using System.Collections;

public class WhatThatSongButton : Touchable
{
	public TextMesh text;
	private WhatThatSong mgr;
	private int id;
	private TextMarquee marquee;
	
	public enum TextMode
	{
		kNormal,
		kSelected,
		kCorrect,
		kIncorrect,
		kCorrectOneYouDidntPick
	};
	
	public GameObject correctBorder;
	public GameObject incorrectBorder;
	
	public GameObject pressed;
	
	private TextMode mode = TextMode.kNormal;
	
	private Color normalColor = Color.black;
	private Color selectedColor = Color.blue;
	private Color incorrectColor = Color.red;
	private Color correctColor = Color.green;
	private Color correctYouDidntPickColor = Color.yellow;
	
	void Awake()
	{
		// Cleared in Awake so no text shows before the first question.
		text.text = string.Empty;
	}
	
	// Use this for initialization
	public override void Start ()
	{
		base.Start();
		
		// The marquee is found in Start, and SetString notifies it after each text change.
		marquee = text.GetComponent<TextMarquee>();
	}
	
	public void SetManager(WhatThatSong wts, int _id)
	{
		mgr = wts;
		id = _id;
	}
	
	public void SetString(string s)
	{
		// A null string is shown as empty text.
		if(s != null)
		{
			text.text = s;
			marquee.TextChanged();
		}
		else
		{
			text.text = string.Empty;
			marquee.TextChanged();
		}
	}
	
	public void SetTextMode(TextMode _mode)
	{
		mode = _mode;
		
		// Ends any Blink left from the previous mode so only one runs.
		StopAllCoroutines();
		
		switch(mode)
		{
		case TextMode.kNormal:
		{
			correctBorder.SetActive(false);
			incorrectBorder.SetActive(false);
			text.renderer.material.color = normalColor;
			break;
		}
		case TextMode.kSelected:
		{
			correctBorder.SetActive(false);
			incorrectBorder.SetActive(false);
			text.renderer.material.color = selectedColor;
			break;
		}
		case TextMode.kIncorrect:
		{
			correctBorder.SetActive(false);
			incorrectBorder.SetActive(true);
			text.renderer.material.color = incorrectColor;
			break;
		}
		case TextMode.kCorrect:
		{
			correctBorder.SetActive(true);
			incorrectBorder.SetActive(false);
			StartCoroutine(Blink());
			break;
		}
		case TextMode.kCorrectOneYouDidntPick:
		{
			correctBorder.SetActive(true);
			incorrectBorder.SetActive(false);
			StartCoroutine(Blink());
			break;
		}
		}
	}
	
	private IEnumerator Blink()
	{
		while(true)
		{
			// mode is read each cycle: green for a correct pick, yellow for the correct answer the
			// player missed.
			text.renderer.material.color = mode == TextMode.kCorrect ? correctColor : correctYouDidntPickColor;
			yield return new WaitForSeconds(0.2f);
			text.renderer.material.color = normalColor;
			yield return new WaitForSeconds(0.2f);
		}
	}

	protected override void OnTouchStart()
	{
		pressed.SetActive(true);
	}
	
	protected override void OnTouchCancel()
	{
		pressed.SetActive(false);
	}
	
	protected override void OnTouchConfirm()
	{
		pressed.SetActive(false);
		mgr.OptionSelected(this, id);
	}
}
