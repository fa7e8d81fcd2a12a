// Stand-in for the Unity engine: AudioSource, AudioListener and AudioClip as plain holders (no sound is played).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    /// <summary>Keeps its settings; isPlaying holds from Play() until Stop() or, unless looping, the clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        private bool playing, paused;
        private float startedAt, pausedAt;

        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (!loop && clip != null && (Time.time - startedAt) * Mathf.Abs(pitch) >= clip.length) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            if (paused) { startedAt += Time.time - pausedAt; paused = false; return; }
            playing = clip != null;
            startedAt = Time.time;
        }

        public void Stop() { playing = paused = false; }
        public void Pause() { if (isPlaying) { paused = true; pausedAt = Time.time; } }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
