using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part: boots the game, then carries out one command a line (frames, taps, drags,
/// button handlers, keys) and says what the screen shows.
/// </summary>
public class GameHost
{
    public const float FrameTime = 1f / 30f;

    public bool QuitRequested { get; private set; }

    /// <summary>
    /// Registers the scenes and loads the boot scene. dataFolder, when given, keeps the
    /// PlayerPrefs between runs.
    /// </summary>
    public void Boot(string dataFolder)
    {
        Screen.width = 1280;
        Screen.height = 720;
        if (!string.IsNullOrEmpty(dataFolder))
        {
            PlayerPrefs.UseFolder(dataFolder);
        }
        Scenes.Register(Assets.Create());
        Engine.LoadScene(Assets.BootScene);
    }

    /// <summary>
    /// Carries out one command line and returns what it prints.
    /// </summary>
    public string Run(string commandLine)
    {
        string[] args = commandLine.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0)
        {
            return string.Empty;
        }
        try
        {
            switch (args[0])
            {
                case "frames":
                    Frames(Int(args, 1));
                    return string.Empty;
                case "tap":
                    Input.SetMousePosition(new Vector3(Float(args, 1), Float(args, 2), 0f));
                    Input.SetMouseButton(0, true);
                    Frames(1);
                    Input.SetMouseButton(0, false);
                    Frames(1);
                    return string.Empty;
                case "drag":
                    Drag(new Vector3(Float(args, 1), Float(args, 2), 0f), new Vector3(Float(args, 3), Float(args, 4), 0f),
                        args.Length > 5 ? Int(args, 5) : 10);
                    return string.Empty;
                case "press":
                    return Press(Word(args, 1), args.Length > 2 ? Int(args, 2) : 0);
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(Word(args, 1), true, out key))
                    {
                        return "unknown key: " + args[1] + "\n";
                    }
                    Input.PressKey(key);
                    Frames(1);
                    return string.Empty;
                case "button":
                    Input.PressButton(Word(args, 1));
                    Frames(1);
                    return string.Empty;
                case "screen":
                    int width = Int(args, 1);
                    Screen.height = Int(args, 2);
                    Screen.width = width;
                    return string.Empty;
                case "show":
                    return Show();
                case "quit":
                    QuitRequested = true;
                    return string.Empty;
                default:
                    return "unknown command: " + args[0] + "\n";
            }
        }
        catch (BadCommand)
        {
            return "bad command: " + commandLine + "\n";
        }
    }

    private void Frames(int count)
    {
        for (int i = 0; i < count && !QuitRequested; ++i)
        {
            Engine.Frame(FrameTime);
            QuitRequested = Application.QuitRequested;
        }
    }

    /// <summary>
    /// Mouse down at from, moved to to in steps frames (one frame each), then released.
    /// </summary>
    private void Drag(Vector3 from, Vector3 to, int steps)
    {
        Input.SetMousePosition(from);
        Input.SetMouseButton(0, true);
        Frames(1);
        for (int i = 1; i <= steps; ++i)
        {
            Input.SetMousePosition(Vector3.Lerp(from, to, (float)i / steps));
            Frames(1);
        }
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    /// <summary>
    /// What a tap on a UI button wired to Type.Method does: calls it on the index-th active
    /// component of that type, then runs a frame.
    /// </summary>
    private string Press(string target, int index)
    {
        int dot = target.LastIndexOf('.');
        if (dot < 0)
        {
            return "press needs Type.Method\n";
        }
        string typeName = target.Substring(0, dot);
        string methodName = target.Substring(dot + 1);
        List<MonoBehaviour> found = new List<MonoBehaviour>();
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour.GetType().Name == typeName)
            {
                found.Add(behaviour);
            }
        }
        if (index < 0 || index >= found.Count)
        {
            return "no active " + typeName + " #" + index + "\n";
        }
        MethodInfo method = found[index].GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
        if (method == null)
        {
            return "no public " + typeName + "." + methodName + "()\n";
        }
        method.Invoke(found[index], BindingFlags.DoNotWrapExceptions, null, null, null);
        Frames(1);
        return string.Empty;
    }

    /// <summary>
    /// The loaded scene, each visible text (object name and text) and, on a hole, the ball's
    /// place on screen, whether it rests and the strokes.
    /// </summary>
    private string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("scene: ").Append(Engine.ActiveSceneName).Append('\n');
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (text.enabled && !string.IsNullOrEmpty(text.text) && Alpha(text) > 0f)
            {
                sb.Append(text.name).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
            }
        }
        PlayerCamera rig = UnityEngine.Object.FindObjectOfType<PlayerCamera>();
        if (rig != null && rig.Ball != null)
        {
            Vector3 p = rig.CameraObj.WorldToScreenPoint(rig.Ball.transform.position);
            sb.Append(string.Format(CultureInfo.InvariantCulture, "ball: {0:0},{1:0} on screen\n", p.x, p.y));
            sb.Append("resting: ").Append(rig.Ball.IsResting() ? "true" : "false").Append('\n');
            sb.Append("strokes: ").Append(GameScene.CurrentScore).Append('\n');
        }
        return sb.ToString();
    }

    // The text's own alpha times that of every CanvasGroup above it.
    private static float Alpha(Text text)
    {
        float alpha = text.color.a;
        for (Transform t = text.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null)
            {
                alpha *= group.alpha;
            }
        }
        return alpha;
    }

    private static int Int(string[] args, int i)
    {
        int value;
        if (i >= args.Length || !int.TryParse(args[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            throw new BadCommand();
        }
        return value;
    }

    private static float Float(string[] args, int i)
    {
        float value;
        if (i >= args.Length || !float.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            throw new BadCommand();
        }
        return value;
    }

    private static string Word(string[] args, int i)
    {
        if (i >= args.Length)
        {
            throw new BadCommand();
        }
        return args[i];
    }

    // A command line with missing or malformed arguments.
    private class BadCommand : Exception
    {
    }
}
