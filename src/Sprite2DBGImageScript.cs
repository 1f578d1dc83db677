using UnityEngine;

/// <summary>
/// The scenario's background layer: the background picture (shown at once or faded in over the
/// old one), a cut-in picture, letterbox bars, a looping event movie over the background, and the
/// full-screen movie of [playmovie], which lets the script go on when it ends or is clicked.
/// </summary>
public class Sprite2DBGImageScript : MonoBehaviour
{
    public static Sprite2DBGImageScript instanse;
    Texture2D bg;
    Texture2D oldbg;
    Texture2D cutin;
    Texture2D bgblack;
    float fadetime;
    float fadecnt;
    bool letbox;
    MovieTexture eventMovie;
    MovieTexture opMovie;
    bool opsw;
    float opstart;

    void Awake()
    {
        instanse = this;
        bgblack = new Texture2D(1, 1);
        bgblack.SetPixel(0, 0, Color.black);
        bgblack.Apply();
    }

    /// <summary>Shows the picture at once; the flag is not used.</summary>
    public void ChangeBG(string name, bool sw)
    {
        ChangeBG(name, "0");
    }

    /// <summary>Fades bgimage/name in over the old background in ms milliseconds; ends an event movie.</summary>
    public void ChangeBG(string name, string ms)
    {
        if (eventMovie != null)
        {
            eventMovie.Stop();
            eventMovie = null;
        }
        oldbg = bg;
        bg = ClickableMapScript.LoadTexture2D("bgimage", name);
        fadetime = float.Parse(ms) / 1000f;
        fadecnt = 0;
    }

    public void CutInOn(string name)
    {
        cutin = ClickableMapScript.LoadTexture2D("bgimage", name);
    }

    public void CutInOff()
    {
        cutin = null;
    }

    public void LetBoxOn()
    {
        letbox = true;
    }

    public void LetBoxOff()
    {
        letbox = false;
    }

    public void PlayEventMovie(string name)
    {
        eventMovie = LoadMovie(name);
        if (eventMovie != null)
        {
            eventMovie.loop = true;
            eventMovie.Play();
        }
    }

    /// <summary>Plays video/name.ogv full screen; without the file the script goes on at the next frame.</summary>
    public void PlayOpMovie(string name)
    {
        opMovie = LoadMovie(name);
        if (opMovie != null)
        {
            opMovie.loop = false;
            opMovie.Play();
        }
        opsw = true;
        opstart = Time.time;
    }

    static MovieTexture LoadMovie(string name)
    {
        System.IO.FileInfo fi = ClickableMapScript.Filepathinfo("video", name + ".ogv");
        return fi.Exists ? new WWW("file://" + fi.FullName).movie : null;
    }

    void Update()
    {
        fadecnt += Time.deltaTime;
        // The click that reached [playmovie] may still be down, so clicks count after a short time.
        if (opsw && (opMovie == null || !opMovie.isPlaying || (Input.GetMouseButtonUp(0) && Time.time - opstart > 0.5f)))
        {
            if (opMovie != null)
            {
                opMovie.Stop();
                opMovie = null;
            }
            opsw = false;
            CreateMessageWindowGUIScript.instanse.WaitTime("0");
        }
    }

    void OnGUI()
    {
        Rect full = new Rect(0, 0, Screen.width, Screen.height);
        GUI.depth = 10;
        if (bg != null)
        {
            if (fadecnt < fadetime)
            {
                if (oldbg != null)
                {
                    GUI.DrawTexture(full, oldbg);
                }
                GUI.color = new Color(1f, 1f, 1f, fadecnt / fadetime);
            }
            GUI.DrawTexture(full, bg);
            GUI.color = Color.white;
        }
        if (eventMovie != null)
        {
            GUI.DrawTexture(full, eventMovie);
        }
        if (cutin != null)
        {
            GUI.depth = 9;
            GUI.DrawTexture(new Rect((Screen.width - cutin.width) / 2, (Screen.height - cutin.height) / 2, cutin.width, cutin.height), cutin);
        }
        if (letbox)
        {
            GUI.depth = 7;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height / 8), bgblack);
            GUI.DrawTexture(new Rect(0, Screen.height - Screen.height / 8, Screen.width, Screen.height / 8), bgblack);
        }
        if (opMovie != null)
        {
            GUI.depth = 2;
            GUI.DrawTexture(full, opMovie);
        }
    }
}
