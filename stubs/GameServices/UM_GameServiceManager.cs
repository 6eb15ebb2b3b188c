// Stand-in for UM_GameServiceManager (game services plugin): sign-in succeeds when asked; achievement progress is kept in memory.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    public static event Action OnPlayerDisconnected;

    // Percent complete by achievement id.
    private readonly Dictionary<string, float> _progress = new Dictionary<string, float>();

    public bool IsConnected { get; private set; }

    public void Connect()
    {
        if (IsConnected)
        {
            return;
        }
        IsConnected = true;
        if (OnPlayerConnected != null)
        {
            OnPlayerConnected();
        }
    }

    public void Disconnect()
    {
        if (!IsConnected)
        {
            return;
        }
        IsConnected = false;
        if (OnPlayerDisconnected != null)
        {
            OnPlayerDisconnected();
        }
    }

    // The service's own screens are not shown.
    public void ShowAchievementsUI()
    {
    }

    public void ShowLeaderBoardsUI()
    {
    }

    public void ResetAchievements()
    {
        _progress.Clear();
    }

    public float GetAchievementProgress(string id)
    {
        float percent;
        return _progress.TryGetValue(id, out percent) ? percent : 0f;
    }

    // percent is the progress reached so far; progress never goes back.
    public void IncrementAchievement(string id, float percent)
    {
        _progress[id] = Math.Min(100f, Math.Max(GetAchievementProgress(id), percent));
    }

    public void UnlockAchievement(string id)
    {
        _progress[id] = 100f;
    }
}
