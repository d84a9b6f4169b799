/*
 * Shows a speech bubble in the UI that follows the current beatnik on screen and types out its
 * line letter by letter. Every LateUpdate, AdjustPosition projects a point above the beatnik from
 * the main camera into the UI camera and scales the bubble by the beatnik's size and the camera
 * zoom. Speak stores the text and SetState moves through kPreparing, then kTalking after 0.4 s,
 * where emotion triggers and bracket tags removed by ProcessEscapeStrings are replayed as the
 * cursor passes them. Once the whole text shows, a fresh click or a Dismiss call leads through
 * kDismissing to conversation.DoneSpeaking and deactivation. Scene and beatnik events set
 * updateBeatnikInfo so the height is read again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConversationBubble : MonoBehaviour
{
	/// <summary>
	/// Update and SetState drive the order kNotTalking, kPreparing, kTalking, kDoneTalking,
	/// kDismissing and back to kNotTalking.
	/// </summary>
	public enum State
	{
		kNotTalking,
		kPreparing,
		kTalking,
		kDoneTalking,
		kDismissing,
	}

	private BeatnikConversation conversation;
	private Animator animator;

	/// <summary>
	/// AdjustPosition multiplies by defaultZoom / orthographic size, so at a size of 9.24 the
	/// bubble is half its initial scale.
	/// </summary>
	private float defaultZoom = 4.62f; // game's default orthographic size
	/// <summary>
	/// Beatnik x scale at which the bubble keeps its initial scale; a beatnik at 4.5 halves it.
	/// </summary>
	private float defaultBeatnikScale = 9f;

	public float texCycleSpeed;

	public UILabel speechBubbleText;
	
	/// <summary>
	/// Set once the button is seen up in kDoneTalking, so a press held over from earlier never
	/// counts as a click.
	/// </summary>
	bool hasMouseBeenUp = false;
	/// <summary>
	/// Records a press that began after hasMouseBeenUp; its release then calls Dismiss.
	/// </summary>
	bool mouseDown = false;
	/// <summary>
	/// Keys are character positions in the text as it grows during typing; values are emotion
	/// names.
	/// </summary>
	Dictionary<int, string> emotionMap = new Dictionary<int, string>();
	/// <summary>
	/// Keys are positions where a removed bracket tag is put back during typing; values are the
	/// whole tag.
	/// </summary>
	Dictionary<int, string> BBCodeTags = new Dictionary<int, string>();

	/// <summary>
	/// Tells AdjustPosition to read the beatnik height again on its next run.
	/// </summary>
	bool updateBeatnikInfo = false;
	
	Vector3 inWorldPos;
	Vector3 initialScale;
	/// <summary>
	/// Set in DoSpeak and added to the anchor's x in AdjustPosition; OnDisable resets it to 0.
	/// </summary>
	float zoomAdjust;
	float openChatShift;
	float beatnikHeight;
	Vector3 currentBeatnikScale;

	Transform inWorldParent = null;

	string text;

	[ScriptButton("Preview text", "SetDummyText")]
	public int dummyTextButton;

	float normalTextSpeed = 50;
	float fastTextSpeed = 120;

	Focusable f;

	State state = State.kNotTalking;
	/// <summary>
	/// Fractional count of revealed characters, advanced by speed times deltaTime.
	/// </summary>
	float textCursorPosition = 0;
	float stateTimer = 0;
	bool readyToDismiss = false;

	string defaultColorString;

	void Awake()
	{
		// Captured before AdjustPosition first changes localScale, because every later scale is
		// computed from it.
		initialScale = transform.localScale;
		animator = gameObject.GetOrAddComponent<Animator>();
	}
	
	void Start()
	{
		f = gameObject.GetOrAddComponent<Focusable>();
		inWorldParent = BeatnikMgr.Instance.currentBeatnik.conversationBubbleParent;
		beatnikHeight = BeatnikMgr.Instance.currentBeatnik.GetBeatnikHeight();

		if (inWorldParent != null)
		{
			AdjustPosition(defaultZoom);
		}

		SceneMgr.Instance.OnSceneSwitched += Instance_OnSceneSwitched;
		BeatnikMgr.Instance.OnActiveBeatnikTransformChanged += Instance_OnActiveBeatnikTransformChanged;
		BeatnikMgr.Instance.OnCurrentBeatnikChanged += Instance_OnCurrentBeatnikChanged;

		// Captures the label's colour as a "[RRGGBB]" tag, e.g. (1, 0.5, 0) becomes "[FF7F00]"
		// since 127.5 truncates to 127.
		defaultColorString = "[";
		defaultColorString += ((int)(speechBubbleText.color.r * 255)).ToString("X2");
		defaultColorString += ((int)(speechBubbleText.color.g * 255)).ToString("X2");
		defaultColorString += ((int)(speechBubbleText.color.b * 255)).ToString("X2");
		defaultColorString += "]";

		// After the colour is captured as a tag, the label itself is set to white.
		speechBubbleText.color = Color.white;
	}

	/// <summary>
	/// Each manager is checked before use, so teardown still runs when a manager no longer exists.
	/// </summary>
	void OnDestroy()
	{
		if (FocusMgr.Instance)
		{
			FocusMgr.Instance.UnregisterFocusable(f);
		}
		if (SceneMgr.Instance)
		{
			SceneMgr.Instance.OnSceneSwitched -= Instance_OnSceneSwitched;
		}
		if (BeatnikMgr.Instance)
		{
			BeatnikMgr.Instance.OnActiveBeatnikTransformChanged -= Instance_OnActiveBeatnikTransformChanged;
			BeatnikMgr.Instance.OnCurrentBeatnikChanged -= Instance_OnCurrentBeatnikChanged;
		}
	}

	//reposition the bubble due to perspective and orientation of the beatnik.
    void AdjustPosition(float orthoZoom)
    {
    	if (Camera.main == null)
    	{
    		return;
    	}

		if (inWorldParent == null)
		{
			return;
		}

		if (updateBeatnikInfo)
		{
			beatnikHeight = BeatnikMgr.Instance.currentBeatnik.GetBeatnikHeight();
			
			updateBeatnikInfo = false;
		}
		// x follows the anchor plus zoomAdjust; y is the beatnik's base plus its height; z stays
		// 0.
		inWorldPos = Vector3.zero;
		inWorldPos.x = inWorldParent.position.x + zoomAdjust;
		inWorldPos.y = BeatnikMgr.Instance.currentBeatnik.transform.position.y + beatnikHeight; 
		
		// World point to viewport via the main camera, then viewport to UI world via the UI
		// camera, so the bubble sits over the beatnik whatever each camera's projection.
		Vector3 viewport = Camera.main.WorldToViewportPoint(inWorldPos);
		
		Vector3 uiPosition = HUDMgr.Instance.uiCamera.ViewportToWorldPoint(viewport);
		
		uiPosition.z = 0;
		
		transform.position = uiPosition;
		
		currentBeatnikScale = BeatnikMgr.Instance.currentBeatnik.transform.localScale;
		// Absolute value so a flipped beatnik with negative x scale gives the same size.
		currentBeatnikScale.x = Mathf.Abs(currentBeatnikScale.x);
		
		// Example: initialScale 1, beatnik scale 4.5, orthographic size 9.24 gives 1 × 0.5 × 0.5 =
		// 0.25; a zero scale falls back to zoom alone.
		if (currentBeatnikScale.x > 0)
		{
			transform.localScale = initialScale * (currentBeatnikScale.x / defaultBeatnikScale) * defaultZoom / orthoZoom;
		}
		else
		{
			transform.localScale = initialScale * defaultZoom / orthoZoom;
		}
	}
	
	void Instance_OnSceneSwitched (object sender, System.EventArgs e)
	{
		updateBeatnikInfo = true;

		inWorldParent = BeatnikMgr.Instance.currentBeatnik.conversationBubbleParent;
	}
	
	void Instance_OnActiveBeatnikTransformChanged (object sender, BeatnikMgr.BeatnikArgs args)
	{
		updateBeatnikInfo = true;
	}
	
	void Instance_OnCurrentBeatnikChanged (object sender, BeatnikMgr.BeatnikArgs args)
	{
		updateBeatnikInfo = true;

		inWorldParent = BeatnikMgr.Instance.currentBeatnik.conversationBubbleParent;
	}
	
	/// <summary>
	/// Forces kNotTalking only when FocusMgr exists; the offsets are cleared so the next opening
	/// starts from the anchor.
	/// </summary>
	void OnDisable()
	{
		if (FocusMgr.Instance)
		{
			SetState(State.kNotTalking);
			FocusMgr.Instance.UnregisterFocusable(f);
		}
		zoomAdjust = 0;
		openChatShift = 0;
	}
	
	void OnEnable()
	{
		//if we don't have a beatnik to anchor to, grab the first one we can find.
		if (inWorldParent == null)
			inWorldParent = BeatnikMgr.Instance.currentBeatnik.conversationBubbleParent;
		
		animator.Play("chat_bubble_intro");

		updateBeatnikInfo = true;
	}

	public void SetConversation(BeatnikConversation c)
	{
		conversation = c;
	}

	/// <summary>
	/// Hiding is always allowed, showing only when the current scene lets beatniks talk; when
	/// showing, the bubble is placed at once rather than on the next LateUpdate.
	/// </summary>
	public void SetHasSomethingToSay(bool b)
	{
		if (!b || (SceneMgr.Instance.GetCurrentScene() && SceneMgr.Instance.GetCurrentScene().canBeatniksTalk))
		{
			gameObject.SetActive(b);
		}	

		if (b && Camera.main)
		{
			AdjustPosition(Camera.main.orthographicSize);
		}
	}

	/// <summary>
	/// Runs only from kNotTalking. With beatnik scale 9, zoomAdjust is −1 and openChatShift 0.5, so
	/// the conversation gets a point 1 left and 0.5 above the bubble's anchor.
	/// </summary>
	public void DoSpeak()
	{
		if (state != State.kNotTalking)
			return;


		zoomAdjust = -(1f / defaultBeatnikScale) * currentBeatnikScale.x;
		openChatShift = 0.5f / defaultBeatnikScale * currentBeatnikScale.y;
		Vector3 spot = inWorldPos;
		spot.x += zoomAdjust;
		spot.y += openChatShift;
		conversation.DoSpeak( spot );
	}

	public void Speak(string token)
	{
		string str = TextDataMgr.Instance.GetString(token);
		BeatniksDebugMgr.Log(transform.position, BeatniksDebugMgr.Context.kConversation);
		SpeakString(str);
	}

	void SpeakString(string str)
	{
		text = str;
		SetState(State.kPreparing);
	}

	void LateUpdate()
	{
		if (Camera.main)
		{
			AdjustPosition(Camera.main.orthographicSize);
		}
	}

	/// <summary>
	/// The state checks run in sequence, so a dismissal requested in kDoneTalking moves to
	/// kDismissing now and is finished on the next frame.
	/// </summary>
	void Update()
	{
		if (state == State.kNotTalking)
		{
			return;
		}

		stateTimer += Time.deltaTime;
		// 0.4 s in kPreparing before typing starts; the mouse flags are reset so no earlier press
		// counts.
		if (state == State.kPreparing && stateTimer > 0.4f)
		{
			SetState(State.kTalking);
			mouseDown = false;
			hasMouseBeenUp = false;
		}

		// kDismissing lasts one frame: it reports DoneSpeaking and hides the bubble.
		if (state == State.kDismissing)
		{
			SetState(State.kNotTalking);
			conversation.DoneSpeaking();
			gameObject.SetActive(false);
		}

		if (state == State.kDoneTalking)
		{
			if (readyToDismiss)
			{
				SetState(State.kDismissing);
			}

			if (!hasMouseBeenUp && !Input.GetMouseButton(0))
			{
				hasMouseBeenUp = true;
			}

			if (mouseDown && !Input.GetMouseButton(0) && !readyToDismiss)
			{
				Dismiss();
			}

			if (hasMouseBeenUp && Input.GetMouseButton(0) && !mouseDown)
			{
				mouseDown = true;
			}
		}

		if (state == State.kTalking)
		{		

			// 50 characters per second normally, 120 while InputFilter reports any touch.
			int lastLetterIdx = (int)textCursorPosition;
			textCursorPosition += Time.deltaTime * (
				(InputFilter.Instance.mOutputTouches.Count == 0) ? 
				normalTextSpeed :
				fastTextSpeed
			);
			int curLetterIdx = (int)textCursorPosition;

			// Every index crossed this frame is handled, so fast typing skips no emotion or tag.
			for (int i = lastLetterIdx; i < curLetterIdx; ++i)
			{
				string newEmotion;
				if (emotionMap.TryGetValue(i, out newEmotion))
				{
					conversation.GetBeatnik().brain.SetEmotion(newEmotion, 2f);
				}

				string bbCodeText;
				if (BBCodeTags.TryGetValue(i, out bbCodeText))
				{
					// The tag goes back into text at i and the cursor jumps past it, so a tag
					// never shows half typed; an 8-character "[FF0000]" moves the cursor by 8.
					text = text.Substring(0, i) + bbCodeText + text.Substring(i);
					textCursorPosition += bbCodeText.Length;
					curLetterIdx = (int)textCursorPosition;
				}
			}			

			// Past the end the cursor is clamped to the length and the bubble switches to
			// kDoneTalking.
			if (curLetterIdx > text.Length)
			{
				curLetterIdx = text.Length;
				SetState(State.kDoneTalking);
			}

			// The unrevealed rest stays in the label after a "[FFFFFF]" tag, so the label always
			// holds the full string.
			speechBubbleText.text = text.Substring(0, curLetterIdx) + "[FFFFFF]" + text.Substring(curLetterIdx);
		}
	}	

	public void Dismiss()
	{
		readyToDismiss = true;
	}
	
	public void SetDummyText(string propPath)
	{
		dummyTextButton = 1;
	}

	/// <summary>
	/// Every change resets stateTimer; entering kTalking runs ProcessEscapeStrings once for the
	/// line and restarts the cursor.
	/// </summary>
	public void SetState(State s)
	{
		state = s;

		if (state == State.kNotTalking)
		{
			FocusMgr.Instance.UnregisterFocusable(f);
		}
		else
		if (state == State.kPreparing)
		{
			FocusMgr.Instance.RegisterFocusable(f);
			animator.Play("chat_bubble_big_transition");
		}
		else
		if (state == State.kTalking)
		{
			text = ProcessEscapeStrings(text);

			textCursorPosition = 0;
		}
		else
		if (state == State.kDoneTalking)
		{
			readyToDismiss = false; 
		}
		stateTimer = 0;
	}

	/// <summary>
	/// Removes emotion triggers and bracket tags from the line and records where they belong. A
	/// tag's key is its position plus the lengths of earlier tags, i.e. its place once those are
	/// put back: in "[AABBCC]Hi [FF0000]x" the tags get keys 0 and 11.
	/// </summary>
	string ProcessEscapeStrings(string str)
	{
		int bbLetterOffset = 0;

		// Done before the scan, so the colour tags the name adds are recorded like any other.
		str = str.Replace("@name", TextDataMgr.Instance.GetBeatnikNameColor() + conversation.GetBeatnik().brain.GetName() + "[-]");

		// The default colour tag becomes BBCodeTags[0], restored on the first typed frame.
		str = defaultColorString + str;

		DataArray configArr = DataMgr.Instance.GetFileArray("brain_config");
		DataArray emotionConfig = configArr.GetArrayWithTag("emotions");

		emotionMap.Clear();
		BBCodeTags.Clear();
		for (int i = 0; i < str.Length; ++i)
		{
			char c = str[i];
			if (c == '@') //emotion trigger
			{
				// Node 0 of the emotions array is its tag, so entries start at 1; an '@' matching
				// no trigger stays in the text.
				for (int emotion_index = 1; emotion_index < emotionConfig.GetNumNodes(); ++emotion_index)
				{
					string textTrigger = emotionConfig.GetArray(emotion_index).GetTaggedString("text_trigger", string.Empty);
					if (textTrigger != string.Empty && str.IndexOf(textTrigger, i) == i)
					{
						// Triggers are not put back during typing, so they add nothing to
						// bbLetterOffset.
						emotionMap[i + bbLetterOffset] = emotionConfig.GetArray(emotion_index).GetString(0);
						
						str = str.Remove(i, textTrigger.Length);
						// Steps back so the character that moved into position i is still checked.
						i--;//compensate for str being one character shorter.

						break;
					}
				}
			}
			else if (c == '[')
			{
				// A '[' with no later ']' is left in the text as is.
				for (int j = i + 1; j < str.Length; ++j)
				{
					if (str[j] == ']')
					{
						string bbCode = str.Substring(i, (j - i) + 1);
						BBCodeTags[i + bbLetterOffset] = bbCode;
						str = str.Remove(i, bbCode.Length);
						bbLetterOffset += bbCode.Length;
						// Steps back so the character that moved into position i is still checked.
						i--;

						break;
					}
				}
			}
		}

		return str;
	}
}
