// Stand-in for Unity (the host engine, not rebuilt): the sound device. Nothing is heard; starting
// and stopping a sound print a line. A clip that does not loop ends by itself after
// AudioClip.Length seconds of frame time, like MovieTexture.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>How long every clip plays, in seconds of frame time.</summary>
        public const float Length = 3f;

        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        private bool playing;
        private float startTime;

        public bool isPlaying { get { return playing && (loop || Time.time - startTime < AudioClip.Length); } }

        /// <summary>Prints "sound play folder/file.ogg[ loop]"; without a clip nothing plays.</summary>
        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            startTime = Time.time;
            Debug.Log("sound play " + clip.name + (loop ? " loop" : string.Empty));
        }

        /// <summary>Prints "sound stop folder/file.ogg" when a sound was playing.</summary>
        public void Stop()
        {
            if (isPlaying)
            {
                Debug.Log("sound stop " + clip.name);
            }
            playing = false;
        }
    }
}
