using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the host, as `dotnet run --project host` does, from a clean engine.
/// </summary>
public static class World
{
    private static Dictionary<FieldInfo, object> _startingEvents;

    public static GameHost Boot(string dataFolder = null)
    {
        Engine.Reset();
        // A new process: the game's static events hold only what they started with.
        if (_startingEvents == null)
        {
            _startingEvents = new Dictionary<FieldInfo, object>();
            foreach (Type type in typeof(GameScene).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !type.ContainsGenericParameters)
                    {
                        _startingEvents[field] = field.GetValue(null);
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> start in _startingEvents)
        {
            start.Key.SetValue(null, start.Value);
        }
        GameHost host = new GameHost();
        host.Boot(dataFolder);
        return host;
    }

    /// <summary>
    /// Runs each command line and returns what the last one printed.
    /// </summary>
    public static string Run(this GameHost host, params string[] lines)
    {
        string output = string.Empty;
        foreach (string line in lines)
        {
            output = host.Run(line);
        }
        return output;
    }

    /// <summary>
    /// From the start, past the logo and the splash screen, to the course selector.
    /// </summary>
    public static GameHost ToCourseSelector(string dataFolder = null)
    {
        GameHost host = Boot(dataFolder);
        host.Run("frames 300", "tap 640 360", "frames 200");
        return host;
    }

    /// <summary>
    /// From the course selector to the first course's hole selector, through free play.
    /// </summary>
    public static GameHost ToHoleSelector(string dataFolder = null)
    {
        GameHost host = ToCourseSelector(dataFolder);
        host.Run("press DotMenuButton.OnButtonPressed 0", "frames 30", "tap 640 360", "frames 30",
            "press MapSelectorView.OnFreePlay", "frames 120");
        return host;
    }

    /// <summary>
    /// Into the first hole of the first course.
    /// </summary>
    public static GameHost ToFirstHole(string dataFolder = null)
    {
        GameHost host = ToHoleSelector(dataFolder);
        host.Run("tap 640 360", "frames 120");
        return host;
    }

    public static string NewDataFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "golf-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }
}
