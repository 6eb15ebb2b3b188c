using System;
using UnityEngine;

public class CourseData : ScriptableObject
{
	/// <summary>
	/// A hole's own lighting (HoleData.Lighting, used when HoleData.OverrideLighting is on).
	/// </summary>
	[Serializable]
	public class LightingData
	{
	}

	/// <summary>
	/// Localization keys.
	/// </summary>
	public string Name;
	public string Location;
	/// <summary>
	/// The course's hole selector, used for free play.
	/// </summary>
	public string Scene;
	public HoleData[] Holes = new HoleData[0];
	/// <summary>
	/// Menu order.
	/// </summary>
	public int DefaultPosition;
	/// <summary>
	/// The course unlocks once the player's stars reach this count.
	/// </summary>
	public int StarsRequired;
	/// <summary>
	/// A hidden course is left out of the course selector.
	/// </summary>
	public bool Hidden;
	public bool CanPlayChampionship = true;
	public bool IsNightTime;
	public Sprite IconSource;
	public Color UIBackgroundColor = Color.white;
	/// <summary>
	/// Seconds.
	/// </summary>
	public float TargetTimeGold;
	public float TargetTimeSilver;
	public float TargetTimeBronze;

	/// <summary>
	/// Best championship total; 0 means none.
	/// </summary>
	[NonSerialized]
	public int BestScore;
	/// <summary>
	/// Best timed-mode time in whole seconds; 0 means none.
	/// </summary>
	[NonSerialized]
	public int BestTime;

	[NonSerialized]
	private HoleData _wholeCourse;

	public bool IsHidden()
	{
		return Hidden;
	}

	public int GetIndex(HoleData hole)
	{
		return Array.IndexOf(Holes, hole);
	}

	public int GetNumFreePlayStars()
	{
		int stars = 0;
		for (int i = 0; i < Holes.Length; ++i)
		{
			stars += Holes[i].GetNumStars();
		}
		return stars;
	}

	/// <summary>
	/// Three for every hole that gives stars and exists.
	/// </summary>
	public int GetPossibleFreePlayStars()
	{
		int stars = 0;
		for (int i = 0; i < Holes.Length; ++i)
		{
			if (Holes[i].GivesStars && Holes[i].Exists)
			{
				stars += 3;
			}
		}
		return stars;
	}

	/// <summary>
	/// The total par of the non-secret holes.
	/// </summary>
	public int GetTotalPar()
	{
		int par = 0;
		for (int i = 0; i < Holes.Length; ++i)
		{
			if (!Holes[i].IsSecret)
			{
				par += Holes[i].Par;
			}
		}
		return par;
	}

	/// <summary>
	/// BestScore judged by HoleData's star rule, with the total par as par.
	/// </summary>
	public int GetNumChampionshipStars()
	{
		if (_wholeCourse == null)
		{
			_wholeCourse = CreateInstance<HoleData>();
		}
		_wholeCourse.Par = GetTotalPar();
		_wholeCourse.GivesStars = true;
		_wholeCourse.BestScore = BestScore;
		return _wholeCourse.GetNumStars();
	}

	/// <summary>
	/// A BestTime within the gold, silver or bronze target gives 3, 2 or 1.
	/// </summary>
	public int GetNumTimedModeStars()
	{
		if (BestTime <= 0)
		{
			return 0;
		}
		if (BestTime <= TargetTimeGold)
		{
			return 3;
		}
		if (BestTime <= TargetTimeSilver)
		{
			return 2;
		}
		if (BestTime <= TargetTimeBronze)
		{
			return 1;
		}
		return 0;
	}
}
