/*
 * Plays one-shot sound effects on its own AudioSource; a new LoadSE cuts off the previous effect
 * instead of layering it.
 */
using UnityEngine;

/// <summary>The sound effect: se/name.ogg, played once.</summary>
public class CreateSeScript : MonoBehaviour
{
    public static CreateSeScript instanse;
    AudioSource audioSource;

    void Awake()
    {
        instanse = this;
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    public void LoadSE(string name)
    {
        audioSource.Stop();
        // Without the file the clip is null and stays silent.
        audioSource.clip = CreateSoundScript.LoadClip("se", name);
        audioSource.Play();
    }

    public void StopSE()
    {
        audioSource.Stop();
    }
}
