/*
 * Mirrors the Android system auto-rotate setting into Unity's screen orientation flags:
 * UpdateAutoRotation reads the setting through JNI, then enables or disables all four orientations
 * together before switching the screen to AutoRotation.
 */
using System;
using UnityEngine;
 
public class AndroidRotationHelper
{
    public AndroidRotationHelper()
    {
    }

	public static void UpdateAutoRotation()
	{
		bool isOn = DeviceAutoRotationIsOn();

		Screen.autorotateToPortrait = isOn;
		Screen.autorotateToPortraitUpsideDown = isOn;

		Screen.autorotateToLandscapeLeft = isOn;
		Screen.autorotateToLandscapeRight = isOn;

		// turn auto rotate ON
		Screen.orientation = ScreenOrientation.AutoRotation;
	}

	/// <summary>
	/// Returns true if Auto Rotation is ON
	/// </summary>
	private static bool DeviceAutoRotationIsOn()
	{
		// Uses Android JNI classes, so it needs an Android player; each using block releases its
		// Java reference when the block exits.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			using AndroidJavaClass systemSettingsClass = new AndroidJavaClass("android.provider.Settings$System");
			using AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			int rotationOn = systemSettingsClass.CallStatic<Int32>("getInt", contentResolver, "accelerometer_rotation");

			// A stored setting of 1 means auto-rotate is on.
			return rotationOn == 1;
		}
	}
}
