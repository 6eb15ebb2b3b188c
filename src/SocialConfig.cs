using System;

/// <summary>
/// Sign-in, leaderboards and achievements through the game services.
/// </summary>
public static class SocialConfig
{
	/// <summary>
	/// Raised when the player signs in or out.
	/// </summary>
	public static event Action OnConnectionStatusEvent;

	/// <summary>
	/// silent is not used: sign-in is the same either way.
	/// </summary>
	public static void Connect(bool silent)
	{
		Listen();
		UM_GameServiceManager.Instance.Connect();
	}

	public static void Disconnect()
	{
		Listen();
		UM_GameServiceManager.Instance.Disconnect();
	}

	public static bool IsConnected()
	{
		return UM_GameServiceManager.Instance.IsConnected;
	}

	public static void ShowLeaderboards()
	{
		UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
	}

	public static void ShowAchievements()
	{
		UM_GameServiceManager.Instance.ShowAchievementsUI();
	}

	public static void ResetAchievements()
	{
		UM_GameServiceManager.Instance.ResetAchievements();
	}

	/// <summary>
	/// Removing first keeps one handler of each, however often this runs.
	/// </summary>
	private static void Listen()
	{
		UM_GameServiceManager.OnPlayerConnected -= HandlePlayerConnected;
		UM_GameServiceManager.OnPlayerConnected += HandlePlayerConnected;
		UM_GameServiceManager.OnPlayerDisconnected -= HandlePlayerDisconnected;
		UM_GameServiceManager.OnPlayerDisconnected += HandlePlayerDisconnected;
	}

	private static void HandlePlayerConnected()
	{
		RaiseConnectionStatus();
		CloudSave.Login();
	}

	private static void HandlePlayerDisconnected()
	{
		RaiseConnectionStatus();
	}

	private static void RaiseConnectionStatus()
	{
		if (OnConnectionStatusEvent != null)
		{
			OnConnectionStatusEvent();
		}
	}
}
