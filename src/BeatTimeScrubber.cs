using UnityEngine;

public class BeatTimeScrubber : MonoBehaviour 
{
	private Animator animator;
	public string animName;
	
	// Use this for initialization
	void Start () 
	{
		this.animator = this.GetComponent<Animator>();	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( !BeatClock.Instance) 
		{
			return;
		}
		
		// One cycle per four beats: 6 beats gives (6/4) % 1 = 0.5.
		this.animator.Play( animName, 0, (BeatClock.Instance.elapsedBeats / 4f) % 1f);
	}
}
