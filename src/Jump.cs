/*
 * Moves the player along a ballistic arc timed so it lands at a given song time. The constructor
 * solves for the launch velocity. Each Update evaluates position and an animation frame from
 * wall-clock time, and wraps x across the screen edges.
 */
using UnityEngine;

class Jump
{
	Vector2 mStartPos;
	Vector2 mEndPos;
	float mStartTime; 
	float mEndTime;
	Vector2 mInitialVelocity;
	bool mPassedEndPos;
	bool mPassedEndPosWithSlop;
	float mGravityMultiplier = 1.0f;
	bool mPlatformCollisionUpwards = false;

	public Jump( Vector2 startPos, Vector2 endPos, float endAudioTime )
	{
		mStartPos = startPos;
		mEndPos = endPos;

		// The target is lowered 0.65 below the given end point.
		mEndPos.y -= 0.65f;

		float songTime = BeatClock.Instance.GetSongTime();
		mStartTime = Time.time;
		mEndTime = mStartTime + (endAudioTime - songTime);

		float timeDiff = ( mEndTime - mStartTime );
		// Pushes the start back in 0.2 s steps so the flight time is at least 0.01 s and the
		// velocity divisions stay finite.
		while( timeDiff < 0.01f ) {
			mStartTime -= 0.2f;
			timeDiff = ( mEndTime - mStartTime );
		}

		mInitialVelocity.x = ( mEndPos.x - mStartPos.x ) / timeDiff;
		// Solves y(T) = start + vy·T + ½gT² = end for vy.
		mInitialVelocity.y = ( mEndPos.y - mStartPos.y ) / timeDiff - 0.5f * BouncePlayer.Instance.mGravity * timeDiff;

		// The vertical speed at arrival is vy + gT. If it is still positive, the player reaches
		// the end point while rising.
		if( mInitialVelocity.y + BouncePlayer.Instance.mGravity * timeDiff > 0 ) {
			mPlatformCollisionUpwards = true;
		}

		mPassedEndPos = false;
		mPassedEndPosWithSlop = false;
	}

	public bool MovingRight()
	{
		return mEndPos.x > mStartPos.x;
	}

	float lastFrame;
	Vector2 lastPos;
	public Vector2 Update( out float frame )
	{
		if( BounceMgr.Instance.IsFadingOut() ) {
			frame = lastFrame;
			return lastPos;
		}
		// While the music is stopped without a player pause, both times shift forward, so the arc
		// holds still.
		if( !MasterMusicPlayer.Instance.IsPlaying() && !BouncePlayer.Instance.hasPausedMusic ) {
			mStartTime += Time.deltaTime;
			mEndTime += Time.deltaTime;
		}

		float time = Time.time;
		float timeSinceStart = ( time - mStartTime );

		mPassedEndPos = time >= mEndTime;
		if( time >= mEndTime + 0.2f ) {
			mPassedEndPosWithSlop = true;
		} else {
			mPassedEndPosWithSlop = false;
		}

		Vector2 position = Vector2.zero;
		float flipPointTime = 0.0f;

		if( !mPassedEndPos || !mPlatformCollisionUpwards ) {
			position.x = mStartPos.x + mInitialVelocity.x * timeSinceStart;
			position.y = mStartPos.y + mInitialVelocity.y * timeSinceStart + 0.5f * BouncePlayer.Instance.mGravity * mGravityMultiplier * timeSinceStart * timeSinceStart;
			flipPointTime = -1.0f * mInitialVelocity.y / ( BouncePlayer.Instance.mGravity * mGravityMultiplier ) + mStartTime;
		} else {
			float timeSinceEnd = ( time - mEndTime );
			position.x = mEndPos.x + Mathf.Clamp( mInitialVelocity.x, -5, 5 ) * timeSinceEnd;
			position.y = mEndPos.y + 0.5f * BouncePlayer.Instance.mGravity * mGravityMultiplier * timeSinceEnd * timeSinceEnd;
			flipPointTime = ( mStartTime + mEndTime ) / 2.0f; 
		}

		// frame runs from 0 at launch to 1 at the apex, where vertical speed is zero, and stays 1
		// after.
		if( time < flipPointTime ) {
			frame = Mathf.InverseLerp( mStartTime, flipPointTime, time );
		} else {
			frame = 1.0f;
		}

		// Wraps x into [-w, w), where w is the half screen width. With w = 3, x = 4 becomes -2 and
		// x = -4 becomes 2.
		float screenWidth = Camera.main.orthographicSize * Camera.main.aspect;
		position.x += screenWidth;
		position.x %= 2 * screenWidth;
		if( position.x < 0 ) {
			position.x += 2 * screenWidth;
		}
		position.x -= screenWidth;
		
		lastFrame = frame;
		lastPos = position;

		return position;
	}

	public bool GetPassedEndPos()
	{
		return mPassedEndPos;
	}

	public bool GetPassedEndPosWithSlop()
	{
		return mPassedEndPosWithSlop;
	}
}
