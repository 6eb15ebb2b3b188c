/*
 * Asset listing AudioData entries, each with an integer weighting.
 */
using UnityEngine;
using System;

public class BackgroundAudioData : ScriptableObject
{

	[Serializable]
	public class AudioDataEntry
	{
		public AudioData Audio;
		public int Weighting = 1;
	}

	/// <summary>
	/// Starts empty, not null.
	/// </summary>
	public AudioDataEntry[] Entries = new AudioDataEntry[0];

}
