/*
 * Keeps the player's progress in one Google Play saved-games snapshot, stored as a
 * string-to-string dictionary serialized with BinaryFormatter. Local data enters _save through
 * SubmitGameDataToCloud, and GPCommit uploads it. Login subscribes the snapshot callbacks and
 * requests the snapshot; GPReceiveSnapshot then passes its entries one by one to ReceiveCloudData.
 * There, the star count from the "misc" entry is weighed against the local count to decide whether
 * the cloud data is applied, copied into _save, or buffered until the player answers a sync
 * prompt. GameData's static DismissedCloudSync and TetheredToCloud flags carry that decision
 * across calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using SA.Common.Pattern;

public static class CloudSave {

	/// <summary>
	/// Loads, deletes and commits all address the snapshot by this one name.
	/// </summary>
	private const string SAVE_NAME = "okGolfCloudSave";

	public static bool CloudInitialized { get { return _cloudInitialized; } }
	private static bool _cloudInitialized = false;
	/// <summary>
	/// Each event starts with an empty handler, so raising it with no subscribers does not throw.
	/// </summary>
	public static event Action OnCloudInit = () => { };
	
	public static event Action OnCloudFail = () => { };
	public static event Action OnCloudSynced = () => { };

	/*
	 * {
			"okGolfCloudSave",
			someNewSaveIdWith{"dataKey", "dataString"}
		}
	 */
	private static bool SyncedDeviceCloudData = false;
	private static bool SyncedDeviceData = false;
	/// <summary>
	/// Local star count, read at Login and refreshed by each GPCommit; ReceiveCloudData compares it
	/// with _cloudStars.
	/// </summary>
	private static int _cachedStars = 0;
	/// <summary>
	/// Star count taken from the snapshot's "misc" entry; it is 0 until that entry is reached in a
	/// successful load.
	/// </summary>
	private static int _cloudStars = 0;

	/// <summary>
	/// Entries GPCommit uploads, each payload with its '|' characters swapped for '@'.
	/// </summary>
	private static Dictionary<string, string> _save = new Dictionary<string, string>();
	/// <summary>
	/// Holds cloud entries while the sync prompt waits for an answer; it is null whenever no prompt
	/// is pending.
	/// </summary>
	private static Dictionary<string, string> _cloudSyncBuffer = null;

	#region IO
	public static void Login()
	{
		// Without a connection, nothing is subscribed and no load is requested.
		if (!SocialConfig.IsConnected())
		{
			return;
		}
		

		// subscribe to events
		GooglePlaySavedGamesManager.ActionGameSaveResult 	+= GPGameSaveResult;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded	+= GPReceiveSnapshot;
		GooglePlaySavedGamesManager.ActionConflict			+= GPConflict;
		
		// The local count is set before the load is requested, so the reply has something to
		// compare against.
		_cachedStars = GameScene.Instance.GameData.GetNumStars();

		// start loading cloud data
		Init();
	}

	public static void Init()
	{
		RequestCloudData();
	}

	public static void RequestCloudData()
	{
		Singleton<GooglePlaySavedGamesManager>.Instance.LoadSpanshotByName(SAVE_NAME);
	}

	public static void DeleteCloudData()
	{
		Singleton<GooglePlaySavedGamesManager>.Instance.DeleteSpanshotByName(SAVE_NAME);
	}

	private static void GPReceiveSnapshot(GP_SpanshotLoadResult result)
	{
		if (result.IsSucceeded)
		{
			// The snapshot's "misc" entry, saved first, gives the stars its other entries are weighed by.
			_cloudStars = 0;
			byte[] dataReceived = result.Snapshot.bytes;
			// This is null when the root object is not a Dictionary<string, string>; a disallowed
			// type makes the binder throw instead.
			Dictionary<string, string> saveReceived = ByteArrayToDictionnary(dataReceived);
			if (saveReceived != null)
			{
				foreach(KeyValuePair<string, string> pair in saveReceived)
				{
					ReceiveCloudData(pair.Key, pair.Value);
				}
				
				// On a successful load, the three tutorial flags are set whatever the entries
				// held.
				GameData.ShownRiskyTutorial = true;
				GameData.ShownAimTutorial = true;
				GameData.PassedCancelTutorial = true;

			}
			else
			{
				Debug.Log("CloudSave::GPReceiveSnapshot::Error, casting snapshot data to dictionnary");
			}
		}
		else
		{
			// A failed load with no earlier decision marks the device as tethered, so later cloud
			// data is applied whenever its stars are at least the local ones.
			if (!GameData.DismissedCloudSync && !GameData.TetheredToCloud)
			{
				GameData.TetheredToCloud = true;
				SyncedDeviceCloudData = true;
				SyncedDeviceData = true;
			}
			// Within this class, OnCloudInit is raised only here, on a failed load.
			OnCloudInit();
		}
	}

	private static void GPConflict(GP_SnapshotConflict conflict)
	{
		// Resolve between conflicts by selecting the newest of the conflicting snapshots,
		// or the one with more data.
		GP_Snapshot selectedSnapshot = conflict.Snapshot;
		GP_Snapshot conflictSnapshot = conflict.ConflictingSnapshot;

		GP_Snapshot mostRecentSnapshot = selectedSnapshot;

		byte[] originalSaveData = selectedSnapshot.bytes;
		Dictionary<string, string> originalParsed = ByteArrayToDictionnary(originalSaveData);
		byte[] otherSaveData = conflictSnapshot.bytes;
		Dictionary<string, string> otherParsed = ByteArrayToDictionnary(otherSaveData);

		// Example: TotalPlayedTime 100 against 200 picks the conflicting snapshot; equal times
		// with 3 entries against 5 also pick it. If either byte array does not parse to a
		// dictionary, only the times are compared.
		if (selectedSnapshot.meta.TotalPlayedTime < conflictSnapshot.meta.TotalPlayedTime
			|| (originalParsed != null && otherParsed != null && originalParsed.Count < otherParsed.Count))
		{
			mostRecentSnapshot = conflictSnapshot;
		}

		conflict.Resolve(mostRecentSnapshot);
	}
	
	private static void GPGameSaveResult(GP_SpanshotLoadResult result)
	{
		
	}
	#endregion
	#region Commit, Parsers
	
	public static void GPCommit()
	{
		// While a sync is dismissed or pending, the cloud's snapshot is left as it is.
		if (!SocialConfig.IsConnected() || GameData.DismissedCloudSync)
		{
			return;
		}

		GameData gameData = GameScene.Instance.GameData;
		_cachedStars = gameData.GetNumStars();

		// The whole _save is serialized each time, not just the entries changed since the last
		// commit.
		Singleton<GooglePlaySavedGamesManager>.Instance.CreateNewSnapshot(
			SAVE_NAME,  
			"CloudSave",
			new Texture2D(0, 0), 
			DictionnaryToByteArray(_save),
			gameData.GetNumStars()
		);
	}

	public static void ReceiveCloudData(string dataKey, string dataString)
	{
		// restore encoded delims
		dataString = dataString.Replace('@', '|');

		// Example: "stars:30;a:1337" splits into "stars:30" and "a:1337"; only "stars" is read,
		// setting _cloudStars to 30. The "misc" entry then goes through step 1 like any other key,
		// and ParseCloudData ignores it.
		if (dataKey == "misc")
		{
			// Format: "stars:30;a:1337"
			string[] splitValues = dataString.Split(';'); // split column
			for(int i=0; i < splitValues.Length; i++)
			{
				string[] splitParts = splitValues[i].Split(':'); // first item is key, second is value, more items aren't needed
				switch(splitParts[0])
				{
					case "stars":
						_cloudStars = System.Convert.ToInt32(splitParts[1]);
						break;
				}
			}
		}

		/////////step 1: sync the cloud data to the local save data on device
		///
		
		if (!GameData.TetheredToCloud)
		{
			// already sync'd on device but haven't prompted to sync the two
			if (!GameData.DismissedCloudSync)
			{
				// Example: with 40 local stars and 30 in the cloud, the first entry marks the sync
				// as dismissed, starts a fresh buffer and prompts the player. With 40 or more in
				// the cloud, the device tethers and the entry is applied at once.
				if (_cloudStars < _cachedStars)
				{
					GameData.DismissedCloudSync = true;

					// buffer the data, prompt to sync later
					_cloudSyncBuffer = new Dictionary<string, string>();
					_cloudSyncBuffer[dataKey] = dataString;

					// prompt cloud sync after ui loaded
					if (GameUI.Instance.LoadedSplashScene)
					{
						HandleUIReady();
					}
					else
					{
						GameUI.OnSplashSceneLoaded += HandleUIReady;
					}
				}
				else
				{
					GameData.TetheredToCloud = true;
					ParseCloudData(dataKey, dataString);
				}
			}
			// already synced and dismissed cloud data, pending for user response
			else
			{
				// Later entries join the buffer only while a prompt is pending; once
				// OnCloudDismiss has set it to null, they are dropped.
				if (_cloudSyncBuffer != null)
				{
					_cloudSyncBuffer[dataKey] = dataString;
				}
			}
		}
		// is synced with cloud
		else
		{
			// Once tethered, cloud data with fewer stars than the device is ignored. Equal stars
			// apply it; more stars also copy it into _save, so the next GPCommit uploads it again.
			if (_cloudStars >= _cachedStars)
			{
				if (_cloudStars > _cachedStars)
				{
					if (_save.ContainsKey(dataKey))
					{
						_save[dataKey] = dataString;
					}
					else
					{
						_save.Add(dataKey, dataString);
					}
				}
				ParseCloudData(dataKey, dataString);
			}
		}
	}

	private static void HandleUIReady()
	{
		// Unsubscribing first keeps the prompt from showing again on a later splash load.
		GameUI.OnSplashSceneLoaded -= HandleUIReady;
		// prompt sync
		GameUI.Instance.ShowPopupUI(Localization.Get("LOC_Prompt_CloudSync"), Localization.Get("LOC_ButtonYes"), Localization.Get("LOC_ButtonNo"),
		() => { HandleCloudSync(); }, () => { OnCloudDismiss(); });
	}

	private static void HandleCloudSync()
	{
		GameData.DismissedCloudSync = false;
		GameData.TetheredToCloud = true;
		
		// ReceiveCloudData creates the buffer before it prompts, so it is set when the player
		// answers yes.
		foreach(KeyValuePair<string, string> keyPair in _cloudSyncBuffer)
		{
			ParseCloudData(keyPair.Key, keyPair.Value);
		}
		_cloudSyncBuffer = null;
		
		OnCloudSynced();
	}
	
	private static void OnCloudDismiss()
	{
		// DismissedCloudSync stays true, so GPCommit and SubmitGameDataToCloud keep returning
		// early.
		_cloudSyncBuffer = null;
	}

	private static void ParseCloudData(string dataKey, string dataString)
	{
		// "misc" and any other key that matches neither branch is ignored here.
		if (dataKey == "stats")
		{
			PlayerData.ParseStats(dataString);
		}
		else if (dataKey.StartsWith("course"))
		{
			// Example: "course_3" loses its 7-character prefix, leaving "3" and index 3. A
			// non-numeric remainder makes Convert.ToInt32 throw FormatException, and an index
			// outside Courses is skipped.
			string courseIndexText = dataKey.Remove(0, "course_".Length);
			int courseIdx = System.Convert.ToInt32(courseIndexText);
			GameData gameData = GameScene.Instance.GameData;
			if (courseIdx >= 0 && courseIdx < gameData.Courses.Length)
			{
				PlayerData.ParseCourse(gameData.Courses[courseIdx], dataString);
				
				// The same key and string are also kept in PlayerPrefs.
				PlayerPrefs.SetString(dataKey, dataString);
			}
		}
	}

	public static void SubmitGameDataToCloud(string key, string data)
	{
		if (GameData.DismissedCloudSync)
		{
			return;
		}
		// key: "data_stats"
		// data: "data"

		// store encoded delims
		data = data.Replace('|', '@');
		
		// Adding or replacing under the key means the latest data wins; nothing reaches the cloud
		// until GPCommit.
		if (_save.ContainsKey(key))
		{
			_save[key] = data;
		}
		else
		{
			_save.Add(key, data);
		}
	}
	#endregion
	#region IOServer

	private static Dictionary<string, string> ByteArrayToDictionnary(byte[] bytes)
	{
		MemoryStream memStream = new MemoryStream();
		BinaryFormatter binForm = new BinaryFormatter();
		binForm.Binder = new SaveDataBinder();
		// The bytes are copied in and the stream is rewound, so Deserialize reads from the first
		// byte.
		memStream.Write(bytes, 0, bytes.Length);
		memStream.Seek(0, SeekOrigin.Begin);
		
		return binForm.Deserialize(memStream) as Dictionary<string, string>;
	}
	private static byte[] DictionnaryToByteArray(Dictionary<string, string> dictionnary)
	{
		MemoryStream memStream = new MemoryStream();
		BinaryFormatter binForm = new BinaryFormatter();
		binForm.Serialize(memStream, dictionnary);
		return memStream.ToArray();
	}

	// only lets the string dictionary of a save through
	private sealed class SaveDataBinder : SerializationBinder
	{
		/// <summary>
		/// The type is resolved from "typeName, assemblyName"; a type that cannot be found or is
		/// not allowed throws SerializationException, which stops the whole deserialization.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type != null && IsAllowed(type))
			{
				return type;
			}
			throw new SerializationException("CloudSave: unexpected type in save data: " + typeName);
		}

		private static bool IsAllowed(Type type)
		{
			// Example: Dictionary<string, string> and KeyValuePair<string, string>[] pass, while
			// int, List<int> or a generic type from another namespace fail.
			if (type.IsArray)
			{
				return IsAllowed(type.GetElementType());
			}
			if (type == typeof(string))
			{
				return true;
			}
			if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
			{
				foreach (Type argument in type.GetGenericArguments())
				{
					if (argument != typeof(string))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}
	}
	#endregion
}
