// Stand-in for Unity (the host engine, not rebuilt): the movie device and WWW. There is no video
// decoder: a movie made from an existing file plays for a few seconds of frame time once Play()ed
// and then stops by itself, unless it loops.
using System.IO;

namespace UnityEngine
{
    public class MovieTexture : Texture
    {
        /// <summary>How long every movie plays, in seconds of frame time.</summary>
        public const float Length = 3f;
        public bool loop;
        private bool playing;
        private float startTime;

        public MovieTexture(string file)
        {
            name = file;
        }

        public bool isPlaying { get { return playing && (loop || Time.time - startTime < Length); } }

        public void Play()
        {
            if (!isPlaying)
            {
                playing = true;
                startTime = Time.time;
            }
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class WWW
    {
        private readonly string path;

        public WWW(string url)
        {
            path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
        }

        public MovieTexture movie { get { return File.Exists(path) ? new MovieTexture(Path.GetFileName(path)) : null; } }

        /// <summary>The sound of an existing file, named folder/file (e.g. bgm/x.ogg); null when there is none.</summary>
        public AudioClip GetAudioClip(bool threeD)
        {
            return File.Exists(path) ? new AudioClip(Path.GetFileName(Path.GetDirectoryName(path)) + "/" + Path.GetFileName(path)) : null;
        }
    }
}
