// Stand-in for Unity's audio (UnityEngine AudioClip/AudioSource, UnityEngine.Audio mixer): lengths and timings only, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }

        /// A clip from WAV (RIFF) bytes, or null when they aren't WAV.
        internal static AudioClip FromWav(string name, byte[] d)
        {
            if (d == null || d.Length < 12 || System.Text.Encoding.ASCII.GetString(d, 0, 4) != "RIFF"
                || System.Text.Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return null;
            int channels = 0, frequency = 0, bits = 0;
            for (int i = 12; i + 8 <= d.Length; )
            {
                string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                int size = System.BitConverter.ToInt32(d, i + 4);
                if (id == "fmt " && i + 24 <= d.Length)
                {
                    channels = System.BitConverter.ToInt16(d, i + 10);
                    frequency = System.BitConverter.ToInt32(d, i + 12);
                    bits = System.BitConverter.ToInt16(d, i + 22);
                }
                else if (id == "data" && channels > 0 && bits > 0)
                {
                    return Create(name, size / (channels * bits / 8), channels, frequency, false);
                }
                i += 8 + size + (size & 1);
            }
            return null;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] Audio.AudioMixerGroup m_Output;
        float startedAt = float.NegativeInfinity;
        AudioClip playing;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }

        /// True until the clip's length of game time has passed since Play, or until Stop.
        public bool isPlaying => playing != null && playing == m_Clip && Time.time - startedAt < playing.length;

        public void Play()
        {
            playing = m_Clip;
            startedAt = Time.time;
        }

        public void Stop() => playing = null;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and gives true, where Unity returns false for a parameter the
            // mixer does not expose.
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
