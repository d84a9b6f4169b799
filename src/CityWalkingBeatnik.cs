/*
 * Drives one walking beatnik on a city path. An Animator plays a randomly picked walk or run clip;
 * when a clip ends, the manager reassigns which friend's beatnik this walker shows, and another
 * clip starts after a short random delay. A static pool shared by all walkers holds the clips not
 * in use, so walkers tend not to play the same one at once. The walker also keeps its name label
 * and level star readable when mirrored, and counts first pokes in the save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CityWalkingBeatnik : MonoBehaviour
{
	public string[] walkAnims;
	public string[] runAnims;
	
	/// <summary>
	/// Static, so it holds clips from every walker; each Awake adds its own walk and run names.
	/// </summary>
	private static HashSet<string> availableAnims = new HashSet<string>();
	
	[HideInInspector]
	public CityWalkingBeatnikMgr mgr;
	
	[HideInInspector]
	public int saveIndex = -1;
	[HideInInspector]
	public int dataVer = -1;
	
	[HideInInspector]
	public bool isSomePlayersBeatnik;
	
	[HideInInspector]
	public bool hasBeenPoked;
	
	[HideInInspector]
	public string playerName;
	
	private Animator animator;
	
	public Beatnik beatnik;
	
	private bool started;
	
	public TextMesh nameMesh;
	public TextMesh levelMesh;
	public GameObject levelStar;
	public float levelStarDistance;
	
	private bool showingBeatnikName;
	
	private string currentAnim;
	
	void Awake()
	{
		foreach( string anim in walkAnims )
		{
			availableAnims.Add(anim);	
		}
		
		foreach( string anim in runAnims )
		{
			availableAnims.Add(anim);	
		}
	}
	
	void Start ()
	{
		animator = Utl.GetOrAddComponent<Animator>(gameObject);
		PlayRandomAnim(true);
		beatnik.conversation.isAbleToSpeak = false;
		
		beatnik.animationController.OnAnimStateChanged += animationController_OnAnimStateChanged;
	}
	
	public void SetText()
	{
		// A profane beatnik name is never shown; the player's name stands in.
		if( beatnik.GetPublicData().IsNameProfane() )
		{
			nameMesh.text = playerName;
			showingBeatnikName = false;	
		}
		else
		{
			nameMesh.text = beatnik.GetPublicData().GetName();
			showingBeatnikName = true;
		}
		AdjustStar();
	}
	
	void animationController_OnAnimStateChanged (BeatnikAnimationController sender, BeatnikAnimationController.AnimStateEventArgs e)
	{
		if( e.state == BeatnikAnimationController.AnimationState.kPoking )
		{
			// hopefully this will show their name if it's not profane
			if( !beatnik.GetPublicData().IsNameProfane() )
			{
				// Each poke toggles the label between the beatnik's name and the player's name.
				// With no player name, it stays on the beatnik's name.
				if( !showingBeatnikName )
				{
					nameMesh.text = beatnik.GetPublicData().GetName();
					showingBeatnikName = true;
				}
				else if( !string.IsNullOrEmpty(playerName))
				{
					nameMesh.text = playerName;
					showingBeatnikName = false;
				}
				AdjustStar();
			}
			// Counted once per assignment, since the manager clears hasBeenPoked whenever it
			// builds a new beatnik into this walker.
			if( !hasBeenPoked )
			{
				SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("city_unique_poke_count", 1);
				if( isSomePlayersBeatnik )
				{
					SaveData.Instance.GetPrivateData().GetLocalData().ModifyValue("city_friend_unique_poke_count", 1);
				}
				hasBeenPoked = true;
			}
		}
	}
	
	void Update ()
	{
		if((beatnik.animationController.state != BeatnikAnimationController.AnimationState.kWalking)
			&&(beatnik.animationController.state != BeatnikAnimationController.AnimationState.kRunning)
			&& (beatnik.animationController.state != BeatnikAnimationController.AnimationState.kDancingWalk))
		{
			// Freezes path movement while the beatnik is in any other state, such as poking.
			animator.speed = 0;
		}
		else
		{
			animator.speed = 1.0f;
		}
		if( started && !animator.IsInTransition(0) )
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if( info.normalizedTime > 1 )
			{
				// Cleared at once so the delayed restart is queued only once, not every frame
				// during the 0 to 3 second wait.
				started = false;
				PlayRandomAnim(false);
			}
		}
		
		Vector3 nameMeshScale = nameMesh.transform.localScale;
		// A negative x scale mirrors the walker; flipping the label back keeps the text from
		// reading backwards.
		if( (transform.localScale.x < 0 && nameMeshScale.x > 0)
			|| (transform.localScale.x > 0 && nameMeshScale.x < 0) )
		{
			nameMesh.transform.localScale = new Vector3(-nameMeshScale.x, nameMeshScale.y, nameMeshScale.z);
		}
		
		// star scale
		Vector3 starScale = levelStar.transform.localScale;
		if( (transform.localScale.x < 0 && starScale.x > 0)
			|| (transform.localScale.x > 0 && starScale.x < 0) )
		{
			levelStar.transform.localScale = new Vector3(-starScale.x, starScale.y, starScale.z);
		}
		
		Vector3 starPos = levelStar.transform.localPosition;
		// Keeps the star on the label's left: its local x is negative when unmirrored and positive
		// when the parent is mirrored.
		if( (starPos.x > 0 && transform.localScale.x > 0) || (starPos.x < 0 && transform.localScale.x < 0) )
		{
			Vector3 pos = new Vector3(-starPos.x, starPos.y, starPos.z);
			levelStar.transform.localPosition = pos;
			starPos = pos;
		}
	}
	
	void PlayRandomAnim( bool randomStart )
	{
		StartCoroutine( PlayAnimAfterTime( randomStart ) );
	}
	
	IEnumerator PlayAnimAfterTime( bool randomStart )
	{
		if( !randomStart )
		{
			// The first play starts at once at a random point in the clip. Later ones start from
			// the beginning after this delay.
			yield return new WaitForSeconds( UnityEngine.Random.Range(0.0f, 3.0f) );
		}
		
		if( BeatnikDataMgr.Instance )
		{
			mgr.BuildBeatnik( this );
			
			// we don't want a bunch of the same animations playing
			if( !string.IsNullOrEmpty(currentAnim) )
			{
				availableAnims.Add(currentAnim);
			}
			
			string[] arr = new string[availableAnims.Count];
			availableAnims.CopyTo(arr);
			string anim = Utl.PickOne(arr);
			
			if( Utl.Contains(walkAnims, anim) )
			{
				animator.Play(anim, 0, ( randomStart ? UnityEngine.Random.Range(0.0f, 1.0f) : 0.0f) );
				// A music XP multiplier above 1 turns walking into a dancing walk.
				if( XPMgr.Instance.GetMusicXPMultiplier() > 1.0f)
				{
					beatnik.animationController.ExternalRequestState( BeatnikAnimationController.AnimationState.kDancingWalk, true );
				}
				else
				{
					beatnik.animationController.ExternalRequestState( BeatnikAnimationController.AnimationState.kWalking, true );
				}
			}
			else if( Utl.Contains(runAnims, anim) )
			{
				animator.Play(anim, 0, ( randomStart ? UnityEngine.Random.Range(0.0f, 1.0f) : 0.0f) );
				beatnik.animationController.ExternalRequestState( BeatnikAnimationController.AnimationState.kRunning, true );
			}
			
			started = true;
			availableAnims.Remove(anim);
			currentAnim = anim;
		}
	}
	
	public void AdjustStar()
	{
		Bounds bounds = nameMesh.renderer.bounds;
		float nameWidth = bounds.size.x / 2.0f;

		// we need a negative local position if it should be on the left
		Vector3 starPos = nameMesh.transform.localPosition;
		// Half the label's renderer width plus the gap, negated: a label 4 wide with a distance of
		// 0.5 puts the star at x = -2.5.
		starPos.x = -nameWidth - levelStarDistance;
		starPos.y = levelStar.transform.localPosition.y;
		starPos.z = levelStar.transform.localPosition.z;
		levelStar.transform.localPosition = starPos;
	}
}
