using UnityEngine;

/// <summary>
/// One character picture, standing on the bottom edge. The object's name (C, L, R, LL, RR) picks
/// its place, centred at 1/2, 1/3, 2/3, 1/6 or 5/6 of the screen width.
/// </summary>
public class Sprite2DTestScript : MonoBehaviour
{
    public static Sprite2DTestScript instanseC;
    public static Sprite2DTestScript instanseL;
    public static Sprite2DTestScript instanseR;
    public static Sprite2DTestScript instanseLL;
    public static Sprite2DTestScript instanseRR;
    /// <summary>How long a MoveAction lasts, in seconds.</summary>
    const float ActionTime = 0.5f;
    Texture2D fg;
    float pos;
    float fadetime;
    float fadecnt;
    string action = string.Empty;
    float actcnt;

    void Awake()
    {
        switch (gameObject.name)
        {
            case "C": instanseC = this; pos = 1f / 2; break;
            case "L": instanseL = this; pos = 1f / 3; break;
            case "R": instanseR = this; pos = 2f / 3; break;
            case "LL": instanseLL = this; pos = 1f / 6; break;
            case "RR": instanseRR = this; pos = 5f / 6; break;
        }
    }

    /// <summary>Shows fgimage/name, fading in over ms milliseconds.</summary>
    public void ShowFGImage(string name, string ms)
    {
        fg = ClickableMapScript.LoadTexture2D("fgimage", name);
        fadetime = float.Parse(ms) / 1000f;
        fadecnt = 0;
    }

    public void HideFGImage()
    {
        fg = null;
    }

    /// <summary>"jump": up and back; "shake": side to side.</summary>
    public void MoveAction(string act)
    {
        action = act;
        actcnt = 0;
    }

    void Update()
    {
        fadecnt += Time.deltaTime;
        actcnt += Time.deltaTime;
    }

    void OnGUI()
    {
        if (fg == null)
        {
            return;
        }
        float dx = 0;
        float dy = 0;
        if (actcnt < ActionTime)
        {
            float t = actcnt / ActionTime;
            if (action == "jump")
            {
                dy = -40f * (float)System.Math.Sin(System.Math.PI * t);
            }
            else if (action == "shake")
            {
                dx = 20f * (float)System.Math.Sin(4 * System.Math.PI * t);
            }
        }
        GUI.depth = 8;
        if (fadecnt < fadetime)
        {
            GUI.color = new Color(1f, 1f, 1f, fadecnt / fadetime);
        }
        GUI.DrawTexture(new Rect(Screen.width * pos - fg.width / 2f + dx, Screen.height - fg.height + dy, fg.width, fg.height), fg);
        GUI.color = Color.white;
    }
}
