// Stand-in for Unity's AudioClip and AudioSource (UnityEngine): no sound device; a source "plays" for its clip's length in simulated time.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_Samples, m_Frequency = 44100;
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop;

        float end = float.NegativeInfinity;   // Time.time at which the playing clip ends
        AudioClip playing;

        public void Play()
        {
            playing = m_Clip;
            end = m_Clip == null ? float.NegativeInfinity : Time.time + m_Clip.length;
        }
        public void Stop() { playing = null; end = float.NegativeInfinity; }
        void OnDisable() { Stop(); } // disabling the source or deactivating its object stops it

        // Playing while the clip lasts (forever when looping).
        public bool isPlaying { get { return playing != null && (loop || Time.time < end - 1e-4f); } }
    }
}
