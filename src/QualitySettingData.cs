using UnityEngine;

/// <summary>
/// One quality level's options. The three levels are assets at Resources "Quality/Low",
/// "Quality/Medium" and "Quality/High"; the current level is kept in GameData.QualityType.
/// </summary>
public class QualitySettingData : ScriptableObject
{
	public enum Setting
	{
		Low,
		Medium,
		High
	}

	/// <summary>
	/// Localization key of the level's name.
	/// </summary>
	public string LocName;
	public bool EnableBallShadow = true;
	public bool EnableArcShadow = true;

	public static Setting QualitySetting
	{
		get { return GameData.QualityType; }
	}

	public static QualitySettingData GetQualityInfo()
	{
		return Resources.Load<QualitySettingData>("Quality/" + QualitySetting);
	}

	/// <summary>
	/// Low, Medium, High, then Low again.
	/// </summary>
	public static void CycleQuality()
	{
		GameData.QualityType = QualitySetting == Setting.High ? Setting.Low : QualitySetting + 1;
	}
}
