// The start: a stand-in for the Unity player. It holds the scene table, runs the frame loop and
// turns typed lines into the player's input. It does Unity's part and no more.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>Each frame lasts this many seconds.</summary>
    public const float FrameLength = 0.05f;

    /// <summary>Each scene's objects, by name, with their components in the order they are added.</summary>
    public static readonly Dictionary<string, (string name, Type[] components)[]> Scenes = new Dictionary<string, (string, Type[])[]>
    {
        ["first"] = new[]
        {
            ("First", new[] { typeof(FirstScript) }),
            // The sound scripts sit on the kept object, so the music carries across scenes.
            ("Dontdestroy", new[] { typeof(Dontdestroy), typeof(CreateSoundScript), typeof(CreateVoiceScript), typeof(CreateSeScript), typeof(CreateLoopSeScript) }),
        },
        ["GameTitle"] = new[]
        {
            // TitleMovie starts before TitleScript, whose Start asks it for the opening movie.
            ("TitleMovie", new[] { typeof(TitleMovie) }),
            ("ClickableMap", new[] { typeof(ClickableMapScript) }),
            ("Title", new[] { typeof(TitleScript) }),
        },
        ["GameMain"] = new[]
        {
            ("LoadScenario", new[] { typeof(LoadScenarioScript) }),
            ("QSaveQLoad", new[] { typeof(QSaveQLoadScript) }),
            ("MessageWindow", new[] { typeof(CreateMessageWindowGUIScript) }),
            ("Dialog", new[] { typeof(CreateDialogScript) }),
            ("BGImage", new[] { typeof(Sprite2DBGImageScript) }),
            ("C", new[] { typeof(Sprite2DTestScript) }),
            ("L", new[] { typeof(Sprite2DTestScript) }),
            ("R", new[] { typeof(Sprite2DTestScript) }),
            ("LL", new[] { typeof(Sprite2DTestScript) }),
            ("RR", new[] { typeof(Sprite2DTestScript) }),
        },
        ["SceneMode"] = new (string, Type[])[0],
        ["EndingScene"] = new (string, Type[])[0],
    };

    public static int Main(string[] args)
    {
        Run(args.Length > 0 ? args[0] : ".", Console.In);
        return 0;
    }

    /// <summary>
    /// Boots the game in gameFolder (the folder that holds GameMaterial) and plays each typed line
    /// until the input ends.
    /// </summary>
    public static void Run(string gameFolder, TextReader input)
    {
        GameObject.alive.Clear();
        PlayerPrefs.store.Clear();
        Screen.fullScreen = false;
        Time.time = 0;
        Application.levelToLoad = null;
        // The scripts read dataPath + "/../../GameMaterial", so dataPath lies two folders below.
        Application.dataPath = Path.Combine(Path.GetFullPath(gameFolder), "Game", "Game_Data");
        LoadScene("first");
        string line;
        while ((line = input.ReadLine()) != null)
        {
            Play(line);
        }
    }

    /// <summary>
    /// move X Y (pointer, y up from the bottom), click, key NAME, wait SECONDS, fullscreen, screen.
    /// </summary>
    static void Play(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return;
        }
        switch (w[0])
        {
            case "move":
                Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                Frame();
                break;
            case "click":
                Input.mouseDown = true;
                Frame();
                Input.mouseUp = true;
                Frame();
                break;
            case "key":
                Input.keyDown = Enum.Parse<KeyCode>(w[1]);
                Frame();
                break;
            case "wait":
                for (int i = (int)Math.Round(Number(w[1]) / FrameLength); i > 0; i--)
                {
                    Frame();
                }
                break;
            case "fullscreen":
                Screen.fullScreen = !Screen.fullScreen;
                Frame();
                break;
            case "screen":
                PrintScreen();
                break;
            default:
                Console.WriteLine("unknown input: " + line);
                break;
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// One frame: Start for scripts that have not started, then Update, then OnGUI, each in the
    /// order the objects were made; a scene asked for by LoadLevel is loaded at the end.
    /// </summary>
    static void Frame()
    {
        Time.deltaTime = FrameLength;
        foreach (string message in new[] { "Start", "Update", "OnGUI" })
        {
            if (message == "OnGUI")
            {
                GUI.drawn.Clear();
            }
            foreach (GameObject go in GameObject.alive.ToArray())
            {
                foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (script.destroyed || (message == "Start") == script.started)
                    {
                        continue;
                    }
                    script.started = true;
                    MonoBehaviour.Call(script, message);
                }
            }
        }
        Time.time += FrameLength;
        Input.mouseDown = false;
        Input.mouseUp = false;
        Input.keyDown = KeyCode.None;
        if (Application.levelToLoad != null)
        {
            string level = Application.levelToLoad;
            Application.levelToLoad = null;
            LoadScene(level);
        }
    }

    /// <summary>Drops every object not kept by DontDestroyOnLoad and makes the scene's objects.</summary>
    static void LoadScene(string scene)
    {
        if (!Scenes.TryGetValue(scene, out (string name, Type[] components)[] objects))
        {
            Console.WriteLine("scene " + scene + " is not in the scene table");
            return;
        }
        foreach (GameObject go in GameObject.alive.Where(o => !o.keepOnLoad).ToArray())
        {
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            GameObject.alive.Remove(go);
        }
        GUI.drawn.Clear();
        foreach ((string name, Type[] components) in objects)
        {
            GameObject go = new GameObject(name);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
        }
        Console.WriteLine("scene " + scene + ": " + string.Join(", ", GameObject.alive.Select(o => o.name)));
    }

    /// <summary>Prints what the last frame drew, back to front.</summary>
    static void PrintScreen()
    {
        Console.WriteLine("screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : " windowed"));
        foreach (GUI.Drawn d in GUI.drawn.OrderByDescending(d => d.depth))
        {
            string what = d.texture is Texture2D t ? "picture " + t.width + "x" + t.height + " " + t.Mean()
                : d.texture != null ? "movie " + d.texture.name : "text \"" + d.text + "\"";
            if (d.color != Color.white)
            {
                what += " tinted " + d.color;
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  depth {0} at {1},{2} size {3}x{4}: {5}", d.depth, d.rect.x, d.rect.y, d.rect.width, d.rect.height, what));
        }
    }
}
