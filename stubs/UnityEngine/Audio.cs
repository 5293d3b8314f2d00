// Stand-in for the Unity engine (UnityEngine) audio: AudioSource, AudioClip. Plain state holders: what plays, paused or not; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        // The last PlayOneShot call (the host reads it; not copied by Instantiate).
        public AudioClip lastOneShot { get; private set; }

        // Play state is not copied by Instantiate (a copy starts silent).
        private bool playing;
        private bool paused;

        // True while the clip plays (not while paused or stopped, or without a clip).
        public bool isPlaying => playing && !paused && clip != null;

        // Whether Pause stopped it (the host reads it; Unity keeps this inside).
        public bool isPaused => playing && paused;

        // Starts the clip (a paused one plays again too).
        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            if (playing)
            {
                paused = true;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
        }
    }
}
