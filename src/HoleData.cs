/*
 * Holds one hole's scene, par, star rule, audio and lighting settings. BestScore, ScoreThisRound
 * and SecretFound are NonSerialized, so they are not saved with the asset.
 */
using System;
using UnityEngine;

public class HoleData : ScriptableObject
{
	public string Name;
	public string Scene;
	public int Par = 3;
	public bool GivesStars = true;
	[NonSerialized]
	public int BestScore;
	[NonSerialized]
	public int ScoreThisRound;
	public bool IsSecret;
	[NonSerialized]
	public bool SecretFound = false;
	public bool Exists = true;
	public bool IsVisibleWhenHidden = true;
	public BackgroundAudioData BackgroundAudio;
	public bool OverrideLighting = false;
	public CourseData.LightingData Lighting;
	public float InacurracyScalar = 1;
	public float PitchScalar = 1;
	
	/// <summary>
	/// With Par 3, a BestScore of 2 gives 3 stars, 3 gives 2, and 4 or 5 give 1. A BestScore of 0,
	/// or GivesStars false, gives none.
	/// </summary>
	public int GetNumStars()
	{
		int stars = 0;
		
		if (this.BestScore > 0 && this.GivesStars)
		{
			if (this.BestScore < this.Par)
			{
				stars += 3;
			}
			else if (this.BestScore == this.Par)
			{
				stars += 2;
			}
			else if (this.BestScore <= this.Par + 2)
			{
				stars += 1;
			}
		}
		
		return stars;
	}
}
