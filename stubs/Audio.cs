// Stand-in for Unity's audio: no sound is played. AudioClip (blank placeholders through AudioClip.Create),
// AudioSource (keeps clip, volume, loop; "plays" for the clip's length in real time), AudioListener.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_Samples;
        int m_Channels;
        int m_Frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Channels = channels;
            clip.m_Frequency = frequency;
            return clip;
        }

        public float length { get { return m_Frequency == 0 ? 0f : (float)m_Samples / m_Frequency; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        /// <summary>Starts playing when the source is enabled on an active object (if it has a clip).</summary>
        public bool playOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartRealtime;

        /// <summary>True from the (delayed) start until the clip's length has passed (always while looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null) return false;
                float elapsed = Time.realtimeSinceStartup - m_StartRealtime;
                if (elapsed < 0f) return false;
                return loop || elapsed < clip.length;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartRealtime = Time.realtimeSinceStartup;
        }

        public void PlayDelayed(float delay)
        {
            m_Playing = true;
            m_StartRealtime = Time.realtimeSinceStartup + delay;
        }

        public void Stop() { m_Playing = false; }

        /// <summary>As in Unity: a temporary "One shot audio" object plays the clip and is destroyed when it is over.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
