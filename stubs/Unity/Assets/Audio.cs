// Stand-in for AudioClip, AudioSource, AudioMixer and AudioMixerGroup (engine substitute for running the scripts outside Unity).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        // Seconds.
        public float length { get; }

        // Length = bytes of the "data" chunk / byte rate of the "fmt " chunk.
        internal static AudioClip FromFile(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
                throw new InvalidDataException($"{path} is not a WAV file");
            long byteRate = 0, dataBytes = -1;
            for (long at = 12; at + 8 <= bytes.Length;)
            {
                string id = Encoding.ASCII.GetString(bytes, (int)at, 4);
                long size = BinaryPrimitives.ReadUInt32LittleEndian(bytes.AsSpan((int)at + 4));
                if (id == "fmt " && size >= 12 && at + 20 <= bytes.Length)
                    byteRate = BinaryPrimitives.ReadUInt32LittleEndian(bytes.AsSpan((int)at + 16));
                else if (id == "data")
                    dataBytes = Math.Min(size, bytes.Length - at - 8);
                at += 8 + size + (size & 1);
            }
            if (byteRate <= 0 || dataBytes < 0)
                throw new InvalidDataException($"{path} has no fmt or data chunk");
            return new AudioClip(Path.GetFileNameWithoutExtension(path), (float)((double)dataBytes / byteRate));
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip audioClip;
        [SerializeField] private float audioVolume = 1f;
        [SerializeField] private bool looping;
        [SerializeField] private AudioMixerGroup mixerGroup;
        private bool playing;
        private float startedAt;

        public AudioClip clip { get => audioClip; set => audioClip = value; }
        public float volume { get => audioVolume; set => audioVolume = Math.Clamp(value, 0f, 1f); }
        public bool loop { get => looping; set => looping = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => mixerGroup; set => mixerGroup = value; }

        // One-shots played on this source, in order (for the host and tests).
        public List<AudioClip> OneShots { get; } = new List<AudioClip>();

        // A non-looping clip stops by itself once its length has passed in unscaled time.
        public bool isPlaying => playing && clip && (loop || Time.unscaledTime - startedAt < clip.length);

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = clip;
            startedAt = Time.unscaledTime;
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (!clip)
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
            else if (!isActiveAndEnabled)
                Debug.LogWarning("Can not play a disabled audio source");
            else
                OneShots.Add(clip);
        }

        private void OnDisable() => playing = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new();

        // Exposed parameters set so far (for the host and tests).
        public IReadOnlyDictionary<string, float> Values => values;

        /// <summary>
        /// Any name is stored and true is always returned. Unity differs: its SetFloat returns
        /// false for a name the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        /// <summary>
        /// A name gives false until SetFloat has stored it. Unity's GetFloat instead reports the
        /// current value of any exposed parameter.
        /// </summary>
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
    }
}
