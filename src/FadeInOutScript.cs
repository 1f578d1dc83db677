using UnityEngine;

/// <summary>
/// A full-screen cover of one colour drawn in front of everything. Its alpha runs 0 to 1 (fade
/// out; the cover stays) or 1 to 0 (fade in) over the given seconds after the delay, then the
/// action is called. The object is made on first use in each scene.
/// </summary>
public class FadeInOutScript : MonoBehaviour
{
    public static FadeInOutScript instanse;
    Texture2D cover;
    Color color;
    bool fadeIn;
    bool running;
    float seconds;
    float delay;
    float elapsed;
    float alpha;
    System.Action action;

    void Awake()
    {
        instanse = this;
        cover = new Texture2D(1, 1);
    }

    public static void StartAlphaFade(Color color, bool fadeIn, float seconds, float delay, System.Action action = null)
    {
        if (instanse == null)
        {
            new GameObject("FadeInOut").AddComponent<FadeInOutScript>();
        }
        instanse.color = color;
        instanse.fadeIn = fadeIn;
        instanse.seconds = seconds;
        instanse.delay = delay;
        instanse.action = action;
        instanse.elapsed = 0;
        instanse.alpha = fadeIn ? 1f : 0f;
        instanse.running = true;
    }

    void Update()
    {
        if (!running)
        {
            return;
        }
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            return;
        }
        elapsed += Time.deltaTime;
        float t = seconds > 0 ? System.Math.Min(elapsed / seconds, 1f) : 1f;
        alpha = fadeIn ? 1f - t : t;
        if (t >= 1f)
        {
            running = false;
            if (action != null)
            {
                action();
            }
        }
    }

    void OnGUI()
    {
        if (alpha > 0)
        {
            GUI.depth = -10;
            cover.SetPixel(0, 0, new Color(color.r, color.g, color.b, alpha));
            cover.Apply();
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), cover);
        }
    }
}
