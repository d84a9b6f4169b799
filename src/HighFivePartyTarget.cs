/*
 * Handles one hand target, whose growth animation and hit timing follow a beat that HighFiveParty
 * assigns. The animator is frozen, and Update sets the frame from how many beats remain. It marks
 * the target missed once the timing window has passed, and resets it while the game is paused. A
 * tap inside the window counts as a hit and pays currency. A tap outside it counts as a miss at
 * once. The parent reads isHit and missed to score each window.
 */
using UnityEngine;

public class HighFivePartyTarget : Touchable {
	public float beatsToMe;
	
	public float secondsToMe;
	
	/// <summary>
	/// A value of -1 means no beat is assigned, and automatic miss detection is skipped.
	/// </summary>
	private int beatNum = -1;
	
	private float timeSeconds;
	
	public bool isHit;
	
	private int currencyPerHandHit;
	
	public bool missed;
	
	public event DefaultHandler OnMissedTarget;
	
	public event DefaultHandler OnBeatAssigned;
	public float animationTime = 1.0f;
	
	public Animator animator;
	
	public MeshRenderer correctHand;
	
	public MeshRenderer wrongHand;

	public override void Start()
	{
		// With speed 0, the animator never advances on its own. Each Update sets the frame
		// explicitly through Play with a normalized time.
		animator.speed = 0.0f;
		
		base.Start();
		
		currencyPerHandHit = HighFiveParty.Instance.minigame.GetDataInt("bn_per_hand_hit");
	}

	public override void Update()
	{
        if( !BeatClock.Instance )
			return;

		if( !HighFiveParty.Instance.IsPaused() )
		{
            // A negative value means the target's beat or time has already passed.
            beatsToMe = beatNum - BeatClock.Instance.elapsedBeats;
            secondsToMe = timeSeconds - BeatClock.Instance.elapsedSecs;
			// While the parent has no window assigned, the target stays hidden, cannot be touched,
			// and shows its first frame.
			if( !HighFiveParty.Instance.GetBeatsAssigned() )
			{
				missed = false;
				isHit = false;
				wrongHand.enabled = false;
				collider.enabled = false;
				correctHand.enabled = false;
				animator.Play("grow_target", 0, 0.0f);
                return;
			}

			// With a slop of 0.2, a target left untouched is marked missed once more than 0.2
			// seconds have passed after its time.
			if( !missed && !isHit && secondsToMe < -1 * HighFiveParty.Instance.slopWindowSeconds && beatNum != -1 )
			{
				missed = true;
				MissedTarget();
			}

			if (missed)
				animator.Play ("grow_target", 0, 1.0f);
			else if (MasterMusicPlayer.Instance && MasterMusicPlayer.Instance.IsPlaying() && beatNum >=0)
				animator.Play ("grow_target", 0, Mathf.Min(.99f,(Utl.RemapClamp (beatsToMe/2.0f, animationTime, 0))));
			else
				animator.Play ("grow_target", 0, 0.0f);
		}
		else
		{
			// Pausing clears the beat and flags. Through RefreshPauseState, the parent closes the
			// window, so these targets are reassigned later.
			Reset();
		}
	}
	
	public void SetBeat(int b)
	{
		beatNum = b;
        
        if( BeatClock.Instance )
            timeSeconds = BeatClock.Instance.GetSecsFromBeat( beatNum );
        isHit = false;
		missed = false;
		collider.enabled = true;
		wrongHand.enabled = false;
		correctHand.enabled = false;
		
		if( OnBeatAssigned != null )
			OnBeatAssigned( this, null );
	}
	
	public void Reset()
	{
		// SetBeat enables the collider, so Reset turns it off again afterward.
		SetBeat( -1 );
		
		collider.enabled = false;
		animator.Play("grow_target", 0, 0.0f);
	}
	
	public int GetBeat()
	{
		return beatNum;
	}
	
	public bool InTimingWindow()
	{
		// Example: a target at 10.0 s with a slop of 0.2 accepts taps strictly between 9.8 and
		// 10.2 s.
		return ( Mathf.Abs( timeSeconds - ( BeatClock.Instance ? BeatClock.Instance.elapsedSecs : 0 ) ) ) < HighFiveParty.Instance.slopWindowSeconds;
	}
	
	void MissedTarget()
	{
		if( OnMissedTarget != null )
			OnMissedTarget( this, null );
			
		wrongHand.enabled = true;
		collider.enabled = false;
	}
	
	protected override void OnTouchStart()
	{
		// A tap that comes early counts as a miss right away, and this fails the window for the
		// parent.
		if( InTimingWindow() )
		{
			HighFiveParty.Instance.PlaySlap();
			HighFiveParty.Instance.minigame.AddCurrency( currencyPerHandHit );
			collider.enabled = false;
			correctHand.enabled = true;
			isHit = true;
		}
		else
		{
			missed = true;
			MissedTarget();
		}
	}

	protected override void OnTouchCancel(){}
	protected override void OnTouchConfirm(){}
}
