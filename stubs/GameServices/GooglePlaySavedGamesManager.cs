// Stand-in for GooglePlaySavedGamesManager (game services plugin): keeps saved-game snapshots by name in memory; a save over a snapshot changed elsewhere since it was last read raises a conflict.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
    public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
    public static event Action<GP_SnapshotConflict> ActionConflict;

    private readonly Dictionary<string, GP_Snapshot> _snapshots = new Dictionary<string, GP_Snapshot>();
    // Version of each stored snapshot, and the version this device last read or wrote.
    private readonly Dictionary<string, int> _versions = new Dictionary<string, int>();
    private readonly Dictionary<string, int> _seenVersions = new Dictionary<string, int>();
    private int _lastVersion;

    public void CreateNewSnapshot(string name, string description, Texture2D image, byte[] data, long playedTime)
    {
        GP_Snapshot snapshot = NewSnapshot(data, playedTime);
        GP_Snapshot stored;
        if (_snapshots.TryGetValue(name, out stored) && !HasSeen(name))
        {
            if (ActionConflict != null)
            {
                ActionConflict(new GP_SnapshotConflict(name, snapshot, stored));
            }
            return;
        }
        Store(name, snapshot);
        _seenVersions[name] = _versions[name];
        RaiseSaveResult(snapshot);
    }

    public void LoadSpanshotByName(string name)
    {
        GP_Snapshot stored;
        GP_SpanshotLoadResult result;
        if (_snapshots.TryGetValue(name, out stored))
        {
            _seenVersions[name] = _versions[name];
            result = new GP_SpanshotLoadResult(true, stored);
        }
        else
        {
            result = new GP_SpanshotLoadResult(false, null);
        }
        if (ActionGameSaveLoaded != null)
        {
            ActionGameSaveLoaded(result);
        }
    }

    public void DeleteSpanshotByName(string name)
    {
        _snapshots.Remove(name);
        _versions.Remove(name);
        _seenVersions.Remove(name);
    }

    /// <summary>
    /// Stores a snapshot as another device would save it; this device's next save under that
    /// name conflicts with it unless the device loads it first.
    /// </summary>
    public void PutSnapshot(string name, byte[] bytes, long playedTime)
    {
        Store(name, NewSnapshot(bytes, playedTime));
    }

    internal void Resolve(string name, GP_Snapshot chosen)
    {
        GP_Snapshot snapshot = NewSnapshot(chosen.bytes, chosen.meta.TotalPlayedTime);
        Store(name, snapshot);
        _seenVersions[name] = _versions[name];
        RaiseSaveResult(snapshot);
    }

    private bool HasSeen(string name)
    {
        int seen;
        return _seenVersions.TryGetValue(name, out seen) && seen == _versions[name];
    }

    private void Store(string name, GP_Snapshot snapshot)
    {
        _snapshots[name] = snapshot;
        _versions[name] = ++_lastVersion;
    }

    private static GP_Snapshot NewSnapshot(byte[] bytes, long playedTime)
    {
        GP_Snapshot snapshot = new GP_Snapshot();
        snapshot.bytes = bytes == null ? null : (byte[])bytes.Clone();
        snapshot.meta.TotalPlayedTime = playedTime;
        return snapshot;
    }

    private static void RaiseSaveResult(GP_Snapshot snapshot)
    {
        if (ActionGameSaveResult != null)
        {
            ActionGameSaveResult(new GP_SpanshotLoadResult(true, snapshot));
        }
    }
}
