using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pet of the Bounce minigame. It bounces from platform to platform along BounceLevel's list,
/// each Jump landing on the next platform's beat. A platform the player has turned on holds it;
/// one still off when the landing time (plus Jump's slop) has passed is a miss, and the pet falls,
/// then jumps up to the platform after it. The main camera follows the pet's next platform up the level.
/// </summary>
public class BouncePlayer : MonoBehaviour
{
	public class PlatformEventArgs : EventArgs
	{
		public BouncePlatformData platform;

		public PlatformEventArgs(BouncePlatformData platform)
		{
			this.platform = platform;
		}
	}

	public delegate void PlatformEventHandler(object sender, PlatformEventArgs args);

	public static BouncePlayer Instance { get; private set; }

	public event DefaultHandler OnFall;
	public event PlatformEventHandler OnReachedPlatform;

	/// <summary>Units per second squared; negative pulls down.</summary>
	public float mGravity = -25f;
	/// <summary>True while the music is paused by this player (for a minigame pause).</summary>
	public bool hasPausedMusic;

	/// <summary>Jump lowers its landing point by this much, so the pet lands on the platform.</summary>
	public float mStandHeight = 0.65f;
	/// <summary>After a miss, the pet starts back up this long before the next platform's beat.</summary>
	public float recoverSecs = 0.6f;
	/// <summary>A new level is joined at the first platform at least this far ahead.</summary>
	public float minJoinSecs = 0.3f;

	public float cameraOffset = 2.5f;
	public float cameraSmoothing = 5f;

	public Animator animator;
	public string jumpAnim, fallAnim;
	/// <summary>Flipped on X to face the way the pet jumps.</summary>
	public Transform body;

	private bool active;
	private List<BouncePlatformData> level;
	private BouncePlatformData target;
	private Jump jump;
	private bool falling;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public BouncePlatformData NextPlatform()
	{
		return target;
	}

	public bool Falling()
	{
		return falling;
	}

	public void Enable()
	{
		active = true;
	}

	/// <summary>
	/// Stops the pet. A hard stop also drops its place in the level, so the next Enable joins the
	/// level afresh; a soft one (the minigame's pause) keeps it and pauses the music.
	/// </summary>
	public void Disable(bool hard)
	{
		active = false;
		if (hard)
		{
			ResetState(null);
		}
		else if (MasterMusicPlayer.Instance && MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPlaying)
		{
			MasterMusicPlayer.Instance.Pause();
			hasPausedMusic = true;
		}
	}

	public void MinigameUnpaused()
	{
		if (hasPausedMusic && MasterMusicPlayer.Instance && MasterMusicPlayer.Instance.GetPlaybackState() == PlaybackState.kPaused)
			MasterMusicPlayer.Instance.Resume();
		hasPausedMusic = false;
	}

	void Update()
	{
		if (!active || !BounceLevel.Instance || !BounceMgr.Instance || !BeatClock.Instance || !MasterMusicPlayer.Instance)
			return;

		if (BounceLevel.Instance.mPlatforms != level)
			JoinLevel(BounceLevel.Instance.mPlatforms);
		if (jump == null)
			return;

		float frame;
		Vector2 pos = jump.Update(out frame);
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		if (animator && !falling && !string.IsNullOrEmpty(jumpAnim))
			animator.Play(jumpAnim, 0, frame);

		if (falling)
		{
			if (target != null && BeatClock.Instance.GetSongTime() >= target.mTime - recoverSecs)
				JumpTo(target);
		}
		else if (jump.GetPassedEndPos())
		{
			if (target.mPlatformOn)
				Land(target);
			else if (jump.GetPassedEndPosWithSlop())
				Miss(target);
		}
	}

	void LateUpdate()
	{
		if (!active || jump == null || falling || !Camera.main)
			return;
		// The camera rises with the platform the pet is jumping to, not with its arc, so that platform stays in view.
		Transform cam = Camera.main.transform;
		float focus = target != null ? target.position.y + mStandHeight - 0.65f : transform.position.y;
		float y = Mathf.Lerp(cam.position.y, focus + cameraOffset, 1f - (float)Math.Exp(-cameraSmoothing * Time.deltaTime));
		cam.position = new Vector3(cam.position.x, y, cam.position.z);
	}

	void ResetState(List<BouncePlatformData> platforms)
	{
		level = platforms;
		target = null;
		jump = null;
		falling = false;
	}

	/// <summary>
	/// Puts the pet on the platform before the first one still far enough ahead in the song, and
	/// sends it off toward that one; the camera jumps there with it.
	/// </summary>
	void JoinLevel(List<BouncePlatformData> platforms)
	{
		ResetState(platforms);
		if (platforms == null || platforms.Count == 0)
			return;

		float now = BeatClock.Instance.GetSongTime();
		BouncePlatformData next = null;
		for (int i = 1; i < platforms.Count && next == null; i++)
		{
			if (platforms[i].mTime > now + minJoinSecs)
				next = platforms[i];
		}
		BouncePlatformData from = next != null ? next.mPrevPlatform : platforms[platforms.Count - 1];
		transform.position = new Vector3(from.position.x, from.position.y + mStandHeight - 0.65f, transform.position.z);
		if (Camera.main)
		{
			Transform cam = Camera.main.transform;
			cam.position = new Vector3(cam.position.x, transform.position.y + cameraOffset, cam.position.z);
		}
		if (next == null)
		{
			BounceMgr.Instance.LastPlatformReached();
			return;
		}
		from.OnJumpedFrom();
		JumpTo(next);
	}

	void JumpTo(BouncePlatformData p)
	{
		target = p;
		falling = false;
		jump = new Jump(transform.position, new Vector2(p.position.x, p.position.y + mStandHeight), p.mTime);
		if (body)
		{
			Vector3 s = body.localScale;
			s.x = Mathf.Abs(s.x) * (jump.MovingRight() ? 1f : -1f);
			body.localScale = s;
		}
	}

	void Land(BouncePlatformData p)
	{
		transform.position = new Vector3(p.position.x, p.position.y + mStandHeight - 0.65f, transform.position.z);
		if (OnReachedPlatform != null)
			OnReachedPlatform(this, new PlatformEventArgs(p));

		if (p.mNextPlatform == null)
		{
			target = null;
			jump = null;
			BounceMgr.Instance.LastPlatformReached();
			return;
		}
		p.OnJumpedFrom();
		JumpTo(p.mNextPlatform);
	}

	/// <summary>
	/// The pet drops past the platform and keeps falling on its arc until recoverSecs before the
	/// next platform's beat.
	/// </summary>
	void Miss(BouncePlatformData p)
	{
		falling = true;
		target = p.mNextPlatform;
		if (animator && !string.IsNullOrEmpty(fallAnim))
			animator.Play(fallAnim);
		if (!BounceMgr.Instance.HasFailed())
			BounceMgr.Instance.MissedPlatform();
		if (OnFall != null)
			OnFall(this, null);
		if (target == null)
			BounceMgr.Instance.LastPlatformReached();
	}
}
