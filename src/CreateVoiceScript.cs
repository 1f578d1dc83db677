using UnityEngine;

/// <summary>The voice: voice/name.ogg, played once in place of the voice playing.</summary>
public class CreateVoiceScript : MonoBehaviour
{
    public static CreateVoiceScript instanse;
    AudioSource audioSource;

    void Awake()
    {
        instanse = this;
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    public void LoadSound(string name)
    {
        audioSource.Stop();
        audioSource.clip = CreateSoundScript.LoadClip("voice", name);
        audioSource.Play();
    }

    public void StopVoice()
    {
        audioSource.Stop();
    }
}
