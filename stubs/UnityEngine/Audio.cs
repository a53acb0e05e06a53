// Stand-in for the Unity engine's audio (UnityEngine): AudioSource. Nothing is heard; a source
// only keeps time: a played clip is playing until its length has passed in unscaled time (for
// ever when looping), and each PlayOneShot while its clip lasts.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] float m_MinDistance = 1;
        [SerializeField] float m_MaxDistance = 500;
        AudioClip m_Playing;
        float m_PlayEnd;
        readonly List<float> m_OneShotEnds = new List<float>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        /// <summary>0 is heard alike everywhere (2D), 1 fades with distance (3D).</summary>
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }
        public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }

        public bool isPlaying
        {
            get
            {
                float now = Time.unscaledTime;
                m_OneShotEnds.RemoveAll(end => end <= now);
                if (m_Playing != null && !m_Loop && now >= m_PlayEnd) m_Playing = null;
                return m_Playing != null || m_OneShotEnds.Count > 0;
            }
        }

        /// <summary>Plays the clip from its start; a disabled source plays nothing.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_Playing = m_Clip;
            if (m_Clip != null) m_PlayEnd = Time.unscaledTime + m_Clip.length;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_OneShotEnds.Add(Time.unscaledTime + clip.length);
        }

        /// <summary>A one-shot at a share of the source's volume (nothing is heard, so it lasts as any one-shot).</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => PlayOneShot(clip);

        /// <summary>Stops the clip and every one-shot.</summary>
        public void Stop()
        {
            m_Playing = null;
            m_OneShotEnds.Clear();
        }

        void OnDisable() => Stop();
    }
}
