// Stands in for Unity's UnityEngine.AudioSource: keeps what would play (no sound here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        /// <summary>True from Play until Stop (clips here have no length).</summary>
        public bool isPlaying { get; private set; }

        /// <summary>The clips PlayOneShot was asked for, oldest first, with their volume scale.</summary>
        public readonly List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            oneShots.Add(new KeyValuePair<AudioClip, float>(clip, volumeScale));
        }
    }
}
