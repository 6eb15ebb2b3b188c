using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part: boots the game, then carries out one command a line (frames, taps, drags,
/// button handlers, keys, pad buttons and sticks, the signed-in player of the match server and
/// invitations to them) and says what the screen shows.
/// </summary>
public class GameHost
{
    public const float FrameTime = 1f / 30f;

    public bool QuitRequested { get; private set; }

    // What the camera last said of the cancel-shot prompt, which no screen of the game draws.
    private bool _cancelPrompt;

    /// <summary>
    /// Registers the scenes and loads the boot scene. dataFolder, when given, keeps the
    /// PlayerPrefs between runs.
    /// </summary>
    public void Boot(string dataFolder)
    {
        if (!string.IsNullOrEmpty(dataFolder))
        {
            PlayerPrefs.UseFolder(dataFolder);
        }
        PlayerCamera.OnShowCancelShotPromptChanged += show => _cancelPrompt = show;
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
                case "hold":
                    Drag(new Vector3(Float(args, 1), Float(args, 2), 0f), new Vector3(Float(args, 3), Float(args, 4), 0f),
                        args.Length > 5 ? Int(args, 5) : 10, args[0] == "drag");
                    return string.Empty;
                case "release":
                    Input.SetMouseButton(0, false);
                    Frames(1);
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
                case "axis":
                    Input.SetAxis(Word(args, 1), Float(args, 2));
                    return string.Empty;
                case "screen":
                    int width = Int(args, 1);
                    Screen.height = Int(args, 2);
                    Screen.width = width;
                    return string.Empty;
                case "player":
                    TBM.Matchmaker.LocalPlayerId = Word(args, 1);
                    return string.Empty;
                case "invite":
                    TBM.Matchmaker.Invite(Word(args, 1));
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
    /// Mouse down at from, moved to to in steps frames (one frame each), then released unless held.
    /// </summary>
    private void Drag(Vector3 from, Vector3 to, int steps, bool release)
    {
        Input.SetMousePosition(from);
        Input.SetMouseButton(0, true);
        Frames(1);
        for (int i = 1; i <= steps; ++i)
        {
            Input.SetMousePosition(Vector3.Lerp(from, to, (float)i / steps));
            Frames(1);
        }
        if (release)
        {
            Input.SetMouseButton(0, false);
            Frames(1);
        }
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
    /// place on screen, whether it rests, the strokes, the play (ShowPlay) and the level objects
    /// present.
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
        // The ball shows once its Start has run: whether it rests needs the Rigidbody it takes there.
        if (rig != null && rig.Ball != null && rig.Ball.RigidBody != null)
        {
            Vector3 p = rig.CameraObj.WorldToScreenPoint(rig.Ball.transform.position);
            sb.Append(string.Format(CultureInfo.InvariantCulture, "ball: {0:0},{1:0} on screen\n", p.x, p.y));
            sb.Append("resting: ").Append(rig.Ball.IsResting() ? "true" : "false").Append('\n');
            sb.Append("strokes: ").Append(GameScene.CurrentScore).Append('\n');
            ShowPlay(sb, rig);
            List<string> objects = new List<string>();
            foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (b is WindObject || b is Windmill || b is WaterBlock || b is TerrainProp || b is SmashObject ||
                    b is SecretObject || b is MovingBlock || b is RainObject)
                {
                    objects.Add(b.GetType().Name);
                }
            }
            if (objects.Count > 0)
            {
                objects.Sort(StringComparer.Ordinal);
                sb.Append("objects: ").Append(string.Join(", ", objects)).Append('\n');
            }
        }
        return sb.ToString();
    }

    // The ball's place and surface, the camera, the flag and, while aiming, the aim line, the
    // impact marker and the cancel prompt.
    private void ShowPlay(StringBuilder sb, PlayerCamera rig)
    {
        GolfBall ball = rig.Ball;
        Vector3 b = ball.transform.position;
        sb.Append(string.Format(CultureInfo.InvariantCulture, "ball at: {0:0.00},{1:0.00},{2:0.00} on {3}\n", b.x, b.y, b.z,
            ball.CurrentBlock != null ? ball.CurrentBlock.SurfaceType.ToString() : "nothing"));
        if (ball.IsOutOfBounds())
        {
            sb.Append("out of bounds\n");
        }
        Vector3 angles = rig.transform.eulerAngles;
        sb.Append(string.Format(CultureInfo.InvariantCulture, "camera: yaw {0:0} pitch {1:0} height {2:0.0}\n",
            angles.y, angles.x, rig.CameraObj.transform.localPosition.magnitude));
        foreach (GolfHole hole in UnityEngine.Object.FindObjectsOfType<GolfHole>())
        {
            if (hole.SecretHole == null && hole.FlagPole != null)
            {
                sb.Append("flag: ").Append(hole.FlagPole.activeSelf ? "shown" : "hidden").Append('\n');
            }
        }
        LineRenderer line = rig.PredictionArc;
        if (line.gameObject.activeSelf && line.positionCount > 0)
        {
            Vector3 end = line.GetPosition(line.positionCount - 1);
            sb.Append(string.Format(CultureInfo.InvariantCulture, "aim line: to {0:0.00},{1:0.00},{2:0.00}\n", end.x, end.y, end.z));
        }
        if (rig.ImpactProjector.gameObject.activeSelf)
        {
            Vector3 m = rig.ImpactProjector.transform.position;
            sb.Append(string.Format(CultureInfo.InvariantCulture, "impact marker: over {0:0.00},{1:0.00}\n", m.x, m.z));
        }
        if (_cancelPrompt)
        {
            sb.Append("cancel prompt: shown\n");
        }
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
