// Stand-in for Unity (the host engine, not rebuilt): application, screen, input, time, player
// preferences and logging. The start sets the host-side fields each frame; nothing here renders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Set by the start: two folders below the game folder.</summary>
        public static string dataPath = string.Empty;
        /// <summary>Host side: the scene that LoadLevel asked for, loaded at the end of the frame.</summary>
        public static string levelToLoad;

        public static void LoadLevel(string name)
        {
            levelToLoad = name;
        }

        /// <summary>There is no renderer, so there is no picture to capture.</summary>
        public static void CaptureScreenshot(string filename)
        {
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static bool fullScreen;
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum KeyCode { None, Return, X }

    public static class Input
    {
        public static Vector3 mousePosition;
        /// <summary>Host side: the left button went down or up this frame; the key pressed this frame.</summary>
        public static bool mouseDown;
        public static bool mouseUp;
        public static KeyCode keyDown;

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key != KeyCode.None && key == keyDown;
        }

        public static bool anyKeyDown { get { return keyDown != KeyCode.None || mouseDown; } }
    }

    public static class Time
    {
        /// <summary>Set by the start's frame loop.</summary>
        public static float deltaTime;
        public static float time;
    }

    public static class PlayerPrefs
    {
        /// <summary>An in-memory store: nothing is kept after the program ends.</summary>
        public static readonly Dictionary<string, object> store = new Dictionary<string, object>();

        public static void SetInt(string key, int value)
        {
            store[key] = value;
        }

        public static int GetInt(string key)
        {
            return store.TryGetValue(key, out object v) && v is int i ? i : 0;
        }

        public static void SetString(string key, string value)
        {
            store[key] = value;
        }

        public static string GetString(string key)
        {
            return store.TryGetValue(key, out object v) && v is string s ? s : string.Empty;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Resources
    {
        /// <summary>Memory is the runtime's to manage here, so there is nothing to unload.</summary>
        public static void UnloadUnusedAssets()
        {
        }
    }
}
