using System;
using UnityEngine;

/// <summary>
/// An unlock node: the object is locked or unlocked as the UnlockMgr record named unlockName is,
/// and the player may or may not have witnessed the unlock. It is available while unlocked and not
/// forced unavailable (the HUD hides its meters that way); GenericUnlockable and the other
/// *Unlockable scripts show, enable or leave by availability. The all-unlocked cheat unlocks
/// everything. AndUnlockable derives from it to require several records.
/// </summary>
public class Unlockable : MonoBehaviour
{
	public event DefaultHandler OnUnlocked;
	public event DefaultHandler OnLocked;
	public event DefaultHandler OnAvailable;
	public event DefaultHandler OnUnavailable;
	public event DefaultHandler OnWitnessedUnlock;

	/// <summary>
	/// Raised by any unlockable that becomes available.
	/// </summary>
	public static event DefaultHandler StaticOnAvailable;

	public string unlockName;

	/// <summary>
	/// The availability last announced; RefreshAvailableState raises the events when it changes.
	/// </summary>
	protected bool isAvailable;

	private bool forceUnavailable;

	/// <summary>
	/// The unlocked state last announced, once known. OnUnlocked and OnLocked are raised when it
	/// changes, which also serves listeners of a derived class that declares its own events.
	/// </summary>
	private bool knowsUnlocked;
	private bool wasUnlocked;

	private UnlockSerializedData data;
	private bool hookedCheat;
	private bool hookedSaveData;

	/// <summary>
	/// Binds to the record and announces the first state. The record is also bound on the first
	/// query, because other scripts may ask in their own Start, or this object may be switched off
	/// before its Start runs.
	/// </summary>
	protected virtual void Start()
	{
		Bind();
		RefreshAvailableState();
	}

	protected virtual void OnDestroy()
	{
		SetData(null);
		if (hookedSaveData && SaveData.Instance)
		{
			SaveData.Instance.OnDataLoaded -= new DefaultHandler(Instance_OnDataLoaded);
		}
		if (hookedCheat)
		{
			CheatMgr.OnCheatUnlock -= new DefaultHandler(CheatMgr_OnCheatUnlock);
		}
	}

	/// <summary>
	/// Moves this unlockable to another record, announcing any change of state.
	/// </summary>
	public virtual void SetUnlockName(string unlockName)
	{
		this.unlockName = unlockName;
		SetData(null);
		Bind();
		RefreshAvailableState();
	}

	public virtual bool IsUnlocked()
	{
		if (CheatMgr.allUnlocked)
		{
			return true;
		}
		Bind();
		return data != null && data.GetUnlocked();
	}

	public virtual bool HasUnlockBeenWitnessed()
	{
		if (CheatMgr.allUnlocked)
		{
			return true;
		}
		Bind();
		return data != null && data.GetWitnessedUnlock();
	}

	/// <summary>
	/// Records that the player has seen the unlock; OnWitnessedUnlock follows from the record.
	/// </summary>
	public virtual void WitnessedUnlock()
	{
		Bind();
		if (data != null)
		{
			data.SetWitnessedUnlocked();
		}
	}

	public virtual bool IsAvailable()
	{
		return !forceUnavailable && IsUnlocked();
	}

	/// <summary>
	/// With true the unlockable counts as unavailable whatever its record says, until called with
	/// false.
	/// </summary>
	public void SetForceUnavailable(bool b)
	{
		forceUnavailable = b;
		RefreshAvailableState();
	}

	/// <summary>
	/// Recomputes the state and raises OnUnlocked or OnLocked, then OnAvailable (with
	/// StaticOnAvailable) or OnUnavailable, for whatever changed since the last call. Availability
	/// starts out false, so an unlockable that is available at its first refresh announces it.
	/// </summary>
	protected void RefreshAvailableState()
	{
		bool unlocked = IsUnlocked();
		if (knowsUnlocked && unlocked != wasUnlocked)
		{
			wasUnlocked = unlocked;
			if (unlocked)
			{
				if (OnUnlocked != null)
				{
					OnUnlocked(this, null);
				}
			}
			else if (OnLocked != null)
			{
				OnLocked(this, null);
			}
		}
		knowsUnlocked = true;
		wasUnlocked = unlocked;

		bool available = !forceUnavailable && unlocked;
		if (available == isAvailable)
		{
			return;
		}
		isAvailable = available;
		if (available)
		{
			if (OnAvailable != null)
			{
				OnAvailable(this, null);
			}
			if (StaticOnAvailable != null)
			{
				StaticOnAvailable(this, null);
			}
		}
		else if (OnUnavailable != null)
		{
			OnUnavailable(this, null);
		}
	}

	protected virtual void data_OnUnlocked(object sender, EventArgs e)
	{
		RefreshAvailableState();
	}

	protected virtual void data_OnLocked(object sender, EventArgs e)
	{
		RefreshAvailableState();
	}

	protected virtual void data_OnWitnessedUnlock(object sender, EventArgs e)
	{
		if (OnWitnessedUnlock != null)
		{
			OnWitnessedUnlock(this, null);
		}
	}

	/// <summary>
	/// The cheat unlocks the record itself, so the unlock is kept and announced like a real one.
	/// </summary>
	protected virtual void CheatMgr_OnCheatUnlock(object sender, EventArgs e)
	{
		Bind();
		if (data != null)
		{
			data.SetUnlocked();
		}
		RefreshAvailableState();
	}

	/// <summary>
	/// Loaded save data replaces the records, so the handlers move to the new one.
	/// </summary>
	private void Instance_OnDataLoaded(object sender, EventArgs e)
	{
		SetData(FindData());
		RefreshAvailableState();
	}

	/// <summary>
	/// Hooks the cheat and the save data once each, and takes the record if it can be had yet. The
	/// unlocked state is known from the first record on, so a later unlock is announced even when
	/// Start has not run.
	/// </summary>
	private void Bind()
	{
		if (!hookedCheat)
		{
			hookedCheat = true;
			CheatMgr.OnCheatUnlock += new DefaultHandler(CheatMgr_OnCheatUnlock);
		}
		if (!hookedSaveData && SaveData.Instance)
		{
			hookedSaveData = true;
			SaveData.Instance.OnDataLoaded += new DefaultHandler(Instance_OnDataLoaded);
		}
		if (data == null)
		{
			SetData(FindData());
			if (data != null && !knowsUnlocked)
			{
				knowsUnlocked = true;
				wasUnlocked = CheatMgr.allUnlocked || data.GetUnlocked();
			}
		}
	}

	private UnlockSerializedData FindData()
	{
		if (string.IsNullOrEmpty(unlockName) || !UnlockMgr.Instance || !SaveData.Instance || !SaveData.Instance.hasLoaded)
		{
			return null;
		}
		return UnlockMgr.Instance.GetData(unlockName);
	}

	private void SetData(UnlockSerializedData newData)
	{
		if (newData == data)
		{
			return;
		}
		if (data != null)
		{
			data.OnUnlocked -= new DefaultHandler(data_OnUnlocked);
			data.OnLocked -= new DefaultHandler(data_OnLocked);
			data.OnWitnessedUnlock -= new DefaultHandler(data_OnWitnessedUnlock);
		}
		data = newData;
		if (data != null)
		{
			data.OnUnlocked += new DefaultHandler(data_OnUnlocked);
			data.OnLocked += new DefaultHandler(data_OnLocked);
			data.OnWitnessedUnlock += new DefaultHandler(data_OnWitnessedUnlock);
		}
	}
}
