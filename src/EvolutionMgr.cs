/*
 * Singleton front end for evolving the current beatnik's body parts. Each operation forwards to
 * that beatnik's brain, keeps the kLab blinger in step with whether an evolution is pending, and
 * tracks the paid flag. Completing a part also raises OnEvolvedNewPart for listeners. Cost, skip
 * cost and pipe count are read from the "evolution" data file under its "evolutions" array.
 */
using UnityEngine;
using System;

public class EvolutionMgr : MonoBehaviour 
{
    public class EvolutionArgs : EventArgs {
        public BeatnikParts part;
        public EvolutionArgs( BeatnikParts part )
        {
            this.part = part;
        }
    }

    public delegate void EvolutionHandler( object sender, EvolutionArgs args);
    public event EvolutionHandler OnEvolvedNewPart;

    static EvolutionMgr instance = null;
	public static EvolutionMgr Instance
	{
		get { return instance; }
        private set { instance = value; }
	}
	
	void Awake ()
	{
		// The most recently awakened instance becomes the singleton; OnDestroy clears it only if
		// it is still this one.
		instance = this;
	}
	
	void OnDestroy ()
	{
		if (this == instance)
		{
			instance = null;
		}
	}

    public void CompleteActiveBeatnikEvolution( BeatnikParts part )
    {
        if (BeatnikMgr.Instance.currentBeatnik == null)
        {
            return;
        }

        // Order matters: the part is completed before listeners are told, the paid flag is reset
        // for the next evolution, and the kLab blinger is cleared only once the brain reports
        // nothing left pending.
        BeatnikMgr.Instance.currentBeatnik.GetBrain().CompletePendingEvolution(part);
        if (OnEvolvedNewPart != null)
        {
            OnEvolvedNewPart(this, new EvolutionArgs(part));
        }

        BeatnikMgr.Instance.currentBeatnik.brain.SetHasPaidForEvolution( false);

        if (!GetActiveBeatnikHasPendingEvolution())
        {
            CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kLab, false);
        }

    }

    public void EnqueueActiveBeatnikEvolution( BeatnikParts part )
    {
        if (BeatnikMgr.Instance.currentBeatnik == null)
        {
            return;
        }

        BeatnikMgr.Instance.currentBeatnik.GetBrain().EnqueuePendingEvolution(part);
        CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kLab, true);
    }

    public void UndoEvolution( BeatnikParts part )
    {
        if (BeatnikMgr.Instance.currentBeatnik == null)
        {
            return;
        }

        // Reverting a part leaves the evolution marked as paid and turns the kLab blinger back on.
        BeatnikMgr.Instance.currentBeatnik.GetBrain().UndoEvolution(part);
        BeatnikMgr.Instance.currentBeatnik.brain.SetHasPaidForEvolution(true);
        CityNewBlinger.SetBlinger(CityNewBlinger.BlingerType.kLab, true);
    }

    public bool HasCurrentBeatnikEvolvedPart( BeatnikParts part )
    {
        if (BeatnikMgr.Instance.currentBeatnik == null)
        {
            return false;
        }
        return BeatnikMgr.Instance.currentBeatnik.GetBrain().HasEvolvedPart(part);
    }

    public int GetTotalCostForPart( BeatnikParts part )
    {
        DataArray evolutionArray = DataMgr.Instance.GetFileArray("evolution");
        DataArray allEvolutionArray = evolutionArray.GetArrayWithTag( "evolutions");
        // The part enum's integer value is the tag for that part's entry; GetTotalSkipCostForPart
        // and GetNumPipes follow the same path to different keys.
        DataArray partArray = allEvolutionArray.GetArrayWithTag( (int)part);
        return partArray.GetTaggedInt("cost");
    }

    public int GetTotalSkipCostForPart( BeatnikParts part )
    {
        DataArray evolutionArray = DataMgr.Instance.GetFileArray("evolution");
        DataArray allEvolutionArray = evolutionArray.GetArrayWithTag( "evolutions");
        DataArray partArray = allEvolutionArray.GetArrayWithTag( (int)part);
        return partArray.GetTaggedInt("retry_cost");
    }

    public bool GetActiveBeatnikHasEvolutionRemaining()
    {
        // With no current beatnik this reports that evolutions remain; otherwise it is true until
        // the completed count equals kNumBodyParts.
        if (!BeatnikMgr.Instance.currentBeatnik)
        {
            return true;
        }

        return (BeatnikMgr.Instance.currentBeatnik.brain.GetNumCompletedEvolutions() != (int)BeatnikParts.kNumBodyParts);
    }

    public bool GetActiveBeatnikHasPaidForEvolution()
    {
        if (!BeatnikMgr.Instance.currentBeatnik)
        {
            return false;
        }

        return BeatnikMgr.Instance.currentBeatnik.brain.HasPaidForEvolution();
    }

    public BeatnikParts GetActiveBeatnikPendingEvolution()
    {
        if (!BeatnikMgr.Instance.currentBeatnik)
        {
            // kNumBodyParts doubles as the no-beatnik sentinel here.
            return BeatnikParts.kNumBodyParts;
        }
        return BeatnikMgr.Instance.currentBeatnik.brain.GetPendingEvolution();
    }

    bool GetActiveBeatnikHasPendingEvolution()
    {
        BeatnikParts pendingEvolution = GetActiveBeatnikPendingEvolution();
        // Both the no-beatnik sentinel and kNone mean nothing is pending.
        if (pendingEvolution == BeatnikParts.kNumBodyParts || pendingEvolution == BeatnikParts.kNone)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public void SetActiveBeatnikHasPaid()
    {
        // Requires a current beatnik; unlike the other members there is no null check.
        BeatnikMgr.Instance.currentBeatnik.brain.SetHasPaidForEvolution(true);
    }

    public int GetNumPipes( BeatnikParts part )
    {
        int partInt = (int)part;

        DataArray evolutionArray = DataMgr.Instance.GetFileArray("evolution");
        DataArray allEvolutionArray = evolutionArray.GetArrayWithTag( "evolutions");
        DataArray partArray = allEvolutionArray.GetArrayWithTag( partInt);
        return partArray.GetTaggedInt("pipes");

    }
}
