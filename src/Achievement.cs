/*
 * Base for achievement assets: subclasses subscribe to game events in Register and report through
 * Progress or Complete, which pass UniqueID to UM_GameServiceManager.
 */
using UnityEngine;
using System;

public class Achievement : ScriptableObject {

	/// <summary>
	/// The achievement unique ID.
	/// </summary>
	public string UniqueID;

	[System.NonSerialized]
	public bool Completed;

	public int Count = 1;

	public virtual void Register()
	{
	}

	protected virtual void Progress(float percent)
	{
		UM_GameServiceManager.Instance.IncrementAchievement(UniqueID, percent);
        // Completed is set only when the service reports progress of 100 or more.
        if (UM_GameServiceManager.Instance.GetAchievementProgress(UniqueID) >= 100.0f) Completed = true;
	}

	protected virtual void Complete()
	{
        UM_GameServiceManager.Instance.UnlockAchievement(UniqueID);
        if (UM_GameServiceManager.Instance.GetAchievementProgress(UniqueID) >= 100.0f) Completed = true;
	}
}
