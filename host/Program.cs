// Plays Unity's part: loads the scenes, runs the frames, takes typed input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// `[SceneName] [--seed N]`: loads the scene (the splash by default), then runs the commands read
/// from standard input, one a line; frames run only inside commands.
/// </summary>
public static class Program
{
    const float frameTime = 1f / 30f;

    /// <summary>
    /// The ids `show` prints, kept per object so they stay valid while the scene changes.
    /// </summary>
    static readonly Dictionary<GameObject, int> ids = new Dictionary<GameObject, int>();

    static readonly Stopwatch clock = Stopwatch.StartNew();
    static TimeSpan nextFrame;

    public static void Main(string[] args)
    {
        string scene = "Splash";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seed")
            {
                UnityEngine.Random.seed = int.Parse(args[++i]);
            }
            else
            {
                scene = args[i];
            }
        }

        RealTime = true;
        Application.quitting += () => Environment.Exit(0);
        Start(scene);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            if (line == "quit")
            {
                return;
            }
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Frames keep pace with a real clock (30 a second) when set, as the program runs; tests run them
    /// as fast as they go unless they wait for a server.
    /// </summary>
    public static bool RealTime;

    /// <summary>
    /// Registers the scene loader, loads the first scene and runs one frame, so Awake and Start
    /// have run before the first command. A mode scene is the mode Play Again and Restart go back to.
    /// </summary>
    public static void Start(string scene)
    {
        GlobalSingleton.GameMode mode;
        if (scene.EndsWith("Mode") && Enum.TryParse(scene.Substring(0, scene.Length - 4), out mode))
        {
            ChoosePowerups.ModeToLoad = mode;
        }
        EngineLoop.SceneLoader = Scenes.Load;
        EngineLoop.LoadScene(scene);
        Frame();
    }

    /// <summary>
    /// Runs one command line (tap, click, type, key, wait, show).
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string command = words[0];
        string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (command)
        {
            case "tap":
                Tap(argument);
                break;
            case "click":
                GUI.Click(argument);
                Frame();
                break;
            case "type":
                string[] field = argument.Split(new[] { ' ' }, 2);
                GUI.TypeText(int.Parse(field[0]), field.Length > 1 ? field[1] : string.Empty);
                Frame();
                break;
            case "key":
                var keys = new Dictionary<string, KeyCode> { { "return", KeyCode.Return }, { "back", KeyCode.Escape }, { "menu", KeyCode.Menu } };
                Input.PressKey(keys[argument]);
                Frame();
                break;
            case "wait":
                for (int n = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) * 30); n > 0; n--)
                {
                    Frame();
                }
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + command + " (tap NAME|#ID, click LABEL, type N TEXT, key return|back|menu, wait SECONDS, show, quit)");
                break;
        }
    }

    /// <summary>
    /// One frame, paced at 30 frames a real second as on a device, so server replies arrive while
    /// the game waits for them.
    /// </summary>
    static void Frame()
    {
        EngineLoop.Step(frameTime);
        if (!RealTime)
        {
            return;
        }
        nextFrame += TimeSpan.FromSeconds(frameTime);
        TimeSpan ahead = nextFrame - clock.Elapsed;
        if (ahead > TimeSpan.Zero)
        {
            Thread.Sleep(ahead);
        }
        else
        {
            nextFrame = clock.Elapsed;
        }
    }

    /// <summary>
    /// Presses on one frame and releases on the next, with the pointer over the object; Orthello
    /// decides who gets the input.
    /// </summary>
    static void Tap(string target)
    {
        GameObject go = target.StartsWith("#")
            ? ids.Where(p => p.Value.ToString() == target.Substring(1) && IsLive(p.Key)).Select(p => p.Key).FirstOrDefault()
            : Find(target);
        if (go == null)
        {
            Console.WriteLine("tap: no object " + target);
            return;
        }
        Tap(go);
    }

    public static void Tap(GameObject go)
    {
        Vector3 pointer = ScreenPoint(go);
        if (!OnScreen(pointer))
        {
            Console.WriteLine("tap: " + go.name + " is off screen");
            return;
        }
        Input.mousePosition = pointer;
        Input.SetMouseButton(0, true);
        Frame();
        Input.SetMouseButton(0, false);
        Frame();
    }

    /// <summary>
    /// The first live, active object of that name, preferring one the player can see and tap.
    /// </summary>
    static GameObject Find(string name)
    {
        var named = EngineLoop.Objects.Where(o => o.name == name && IsLive(o)).ToList();
        return named.FirstOrDefault(o => Visible(o) && o.GetComponent<OTObject>().registerInput)
            ?? named.FirstOrDefault(Visible)
            ?? named.FirstOrDefault();
    }

    /// <summary>
    /// The scene, every visible sprite that takes taps (with its label) and every visible text,
    /// then what the GUI panels drew and the last message box.
    /// </summary>
    static void Show()
    {
        Console.WriteLine("scene: " + Application.loadedLevelName);
        var listed = new HashSet<GameObject>();
        foreach (GameObject go in EngineLoop.Objects.ToList())
        {
            if (!IsLive(go) || !Visible(go))
            {
                continue;
            }
            var sprite = go.GetComponent<OTObject>();
            var text = sprite as OTTextSprite;
            Transform parent = go.transform.parent;
            if (text == null ? !sprite.registerInput : parent != null && listed.Contains(parent.gameObject))
            {
                continue;
            }
            listed.Add(go);
            if (text == null)
            {
                text = go.GetComponentInChildren<OTTextSprite>();
            }
            if (!ids.ContainsKey(go))
            {
                ids[go] = ids.Count + 1;
            }
            Console.WriteLine("#" + ids[go] + " " + go.name + (text != null ? " \"" + text.text + "\"" : string.Empty));
        }
        foreach (string entry in GUI.LastDrawn)
        {
            Console.WriteLine(entry);
        }
        Console.WriteLine(NativeDialogs.Instance.LastMessageBox ?? "box: (none)");
    }

    /// <summary>
    /// What the player can see: a shown, not fully transparent sprite on the screen.
    /// </summary>
    static bool Visible(GameObject go)
    {
        var sprite = go.GetComponent<OTObject>();
        return sprite != null && sprite.visible && sprite.alpha > 0f && OnScreen(ScreenPoint(go));
    }

    static Vector3 ScreenPoint(GameObject go)
    {
        Vector3 position = go.transform.position;
        return OT.WorldToScreen(new Vector2(position.x, position.y));
    }

    static bool OnScreen(Vector3 point)
    {
        return point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height;
    }

    static bool IsLive(GameObject go)
    {
        return EngineLoop.Objects.Contains(go) && go.activeInHierarchy;
    }
}
