// Stand-in for Unity (the host engine, not rebuilt): immediate-mode GUI without a renderer. Each
// call is recorded for the current frame, so the start can print the screen as text.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize;
        public bool richText;
        public bool wordWrap;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>Host side: one record per draw call this frame.</summary>
        public class Drawn
        {
            public int depth;
            public Rect rect;
            public Texture texture;
            public string text;
            public Color color;
        }

        public static int depth;
        public static Color color = Color.white;
        public static readonly List<Drawn> drawn = new List<Drawn>();

        public static void DrawTexture(Rect position, Texture image)
        {
            drawn.Add(new Drawn { depth = depth, rect = position, texture = image, color = color });
        }

        /// <summary>True in the frame a click lands inside the button (GUI y counts from the top).</summary>
        public static bool Button(Rect position, string text)
        {
            drawn.Add(new Drawn { depth = depth, rect = position, text = text, color = color });
            float x = Input.mousePosition.x;
            float y = Screen.height - Input.mousePosition.y;
            return Input.mouseDown && x >= position.x && x < position.x + position.width && y >= position.y && y < position.y + position.height;
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            drawn.Add(new Drawn { depth = depth, rect = position, text = text, color = color });
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
