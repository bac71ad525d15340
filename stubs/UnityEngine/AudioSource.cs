// Stand-in for the engine's AudioSource: plays a clip in time with the frame loop; no sound is made.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        /// <summary>Seconds into the clip.</summary>
        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        /// <summary>Advances the play position; a clip that is not looping stops at its end.</summary>
        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime * pitch;
            if (clip == null || time >= clip.length)
            {
                if (loop && clip != null && clip.length > 0f)
                {
                    time %= clip.length;
                }
                else
                {
                    isPlaying = false;
                    time = 0f;
                }
            }
        }
    }
}
