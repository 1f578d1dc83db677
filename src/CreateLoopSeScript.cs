/*
 * Keeps one repeating sound effect on its own AudioSource; LoadSE stops the current loop first, so
 * loops never overlap.
 */
using UnityEngine;

/// <summary>The looping sound effect: se/name.ogg, looping until StopSE.</summary>
public class CreateLoopSeScript : MonoBehaviour
{
    public static CreateLoopSeScript instanse;
    AudioSource audioSource;

    void Awake()
    {
        instanse = this;
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.loop = true;
    }

    public void LoadSE(string name)
    {
        audioSource.Stop();
        // A missing file yields a null clip, so nothing plays.
        audioSource.clip = CreateSoundScript.LoadClip("se", name);
        audioSource.Play();
    }

    public void StopSE()
    {
        audioSource.Stop();
    }
}
