/*
 * Asset holding one sound's settings: group, channel, looping, start flag and delay bounds.
 */
using System;
using UnityEngine;
using DarkTonic.MasterAudio;


public class AudioData : ScriptableObject
{
	[SoundGroup] public string Sound;
	[Tooltip("Using the same channel means it can't play simultaneously")]
	[Range(0, 5)] public int ChannelId;
	public bool Loop;
	public bool StartImmediately;
	public float MinDelay = 1f;
	public float MaxDelay = 5f;
}
