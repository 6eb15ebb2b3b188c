using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Saves and reads the player's progress. Each course is kept as the XML text of a CourseSaveData
/// in PlayerPrefs "course_N" (N is its index in GameData.Courses), the stats as the XML text of a
/// GameData.StatsData in "stats". The same entries, and "misc" with the star count, go to the cloud.
/// </summary>
public static class PlayerData
{
	private const string COURSE_KEY = "course_";
	private const string STATS_KEY = "stats";
	private const string MISC_KEY = "misc";

	/// <summary>
	/// Reads back what Save stored on this device.
	/// </summary>
	public static void Load()
	{
		GameData gameData = GameScene.Instance.GameData;
		for (int i = 0; i < gameData.Courses.Length; ++i)
		{
			if (PlayerPrefs.HasKey(COURSE_KEY + i))
			{
				ParseCourse(gameData.Courses[i], PlayerPrefs.GetString(COURSE_KEY + i));
			}
		}
		if (PlayerPrefs.HasKey(STATS_KEY))
		{
			ParseStats(PlayerPrefs.GetString(STATS_KEY));
		}
	}

	public static void Save()
	{
		GameData gameData = GameScene.Instance.GameData;
		// The star count goes first: the cloud weighs the entries after it by it.
		CloudSave.SubmitGameDataToCloud(MISC_KEY, "stars:" + gameData.GetNumStars());
		for (int i = 0; i < gameData.Courses.Length; ++i)
		{
			CourseData course = gameData.Courses[i];
			CourseSaveData save = new CourseSaveData();
			save.BestScore = course.BestScore;
			save.BestTime = course.BestTime;
			save.Holes = new HoleSaveData[course.Holes.Length];
			for (int h = 0; h < course.Holes.Length; ++h)
			{
				save.Holes[h] = new HoleSaveData();
				save.Holes[h].BestScore = course.Holes[h].BestScore;
				save.Holes[h].SecretFound = course.Holes[h].SecretFound;
			}
			Store(COURSE_KEY + i, ToXml(save));
		}
		Store(STATS_KEY, ToXml(gameData.Stats));

		PlayerPrefs.Save();
		CloudSave.GPCommit();
	}

	/// <summary>
	/// Text that cannot be read leaves the course as it is. Holes past the saved ones are left too.
	/// </summary>
	public static void ParseCourse(CourseData course, string data)
	{
		CourseSaveData save = FromXml<CourseSaveData>(data);
		if (save == null)
		{
			return;
		}
		course.BestScore = save.BestScore;
		course.BestTime = save.BestTime;
		if (save.Holes != null)
		{
			for (int h = 0; h < save.Holes.Length && h < course.Holes.Length; ++h)
			{
				course.Holes[h].BestScore = save.Holes[h].BestScore;
				course.Holes[h].SecretFound = save.Holes[h].SecretFound;
			}
		}
	}

	public static void ParseStats(string data)
	{
		GameData.StatsData stats = FromXml<GameData.StatsData>(data);
		if (stats != null)
		{
			GameScene.Instance.GameData.Stats = stats;
		}
	}

	/// <summary>
	/// Deletes the saved progress on this device.
	/// </summary>
	public static void EraseData()
	{
		GameData gameData = GameScene.Instance.GameData;
		for (int i = 0; i < gameData.Courses.Length; ++i)
		{
			PlayerPrefs.DeleteKey(COURSE_KEY + i);
		}
		PlayerPrefs.DeleteKey(STATS_KEY);
		PlayerPrefs.Save();
	}

	private static void Store(string key, string data)
	{
		PlayerPrefs.SetString(key, data);
		CloudSave.SubmitGameDataToCloud(key, data);
	}

	/// <summary>
	/// One line, without the XML declaration and namespaces.
	/// </summary>
	private static string ToXml<T>(T value)
	{
		XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
		namespaces.Add(string.Empty, string.Empty);
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.OmitXmlDeclaration = true;
		settings.Indent = false;

		StringWriter text = new StringWriter();
		using (XmlWriter writer = XmlWriter.Create(text, settings))
		{
			new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
		}
		return text.ToString();
	}

	private static T FromXml<T>(string data) where T : class
	{
		if (string.IsNullOrEmpty(data))
		{
			return null;
		}
		try
		{
			return new XmlSerializer(typeof(T)).Deserialize(new StringReader(data)) as T;
		}
		catch (InvalidOperationException e)
		{
			Debug.Log("PlayerData: cannot read " + typeof(T).Name + ": " + e.Message);
			return null;
		}
	}
}
