using UnityEngine;

/// <summary>
/// The background music: bgm/name.ogg, looping, faded in over FadeTime. It sits on the boot
/// scene's Dontdestroy object, so the music carries across scenes.
/// </summary>
public class CreateSoundScript : MonoBehaviour
{
    public static CreateSoundScript instanse;
    const float FadeTime = 1f;
    AudioSource audioSource;

    void Awake()
    {
        instanse = this;
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.loop = true;
    }

    /// <summary>The clip of folder/name.ogg, patch folders first; null when there is no such file.</summary>
    public static AudioClip LoadClip(string folder, string name)
    {
        System.IO.FileInfo fi = ClickableMapScript.Filepathinfo(folder, name + ".ogg");
        return fi.Exists ? new WWW("file://" + fi.FullName).GetAudioClip(false) : null;
    }

    public void LoadSoundIn(string name)
    {
        audioSource.Stop();
        audioSource.clip = LoadClip("bgm", name);
        audioSource.volume = 0;
        audioSource.Play();
    }

    public void StopSound()
    {
        audioSource.Stop();
    }

    void Update()
    {
        audioSource.volume = System.Math.Min(audioSource.volume + Time.deltaTime / FadeTime, 1f);
    }
}
