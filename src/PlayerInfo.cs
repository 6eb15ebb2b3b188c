using System;

/// <summary>
/// One player's card for the round being played.
/// </summary>
public class PlayerInfo
{
	/// <summary>
	/// Shown name. ActualPlayerName keeps an online participant's own name.
	/// </summary>
	public string PlayerName = string.Empty;
	public string ActualPlayerName = string.Empty;
	/// <summary>
	/// Strokes per hole (by hole index); 0 means not played.
	/// </summary>
	public int[] ChampionshipScores = new int[9];
	public int NumHolesPlayed;
	public int TotalScore;
	/// <summary>
	/// Seconds.
	/// </summary>
	public float TotalCourseTime;

	/// <summary>
	/// Clears the card; the names stay.
	/// </summary>
	public void Reset()
	{
		Array.Clear(ChampionshipScores, 0, ChampionshipScores.Length);
		NumHolesPlayed = 0;
		TotalScore = 0;
		TotalCourseTime = 0f;
	}
}
