// Stand-in for the engine's rendering, animation, particle and audio parts. Nothing is drawn: each
// keeps the state that is read back (colours, animator flags; material keywords and emission colours
// only drawing would read, so they are dropped), and audio sources play their clips' samples in time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public void EnableKeyword(string keyword) { }
        public void SetColor(string property, Color value) { }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public Material sharedMaterial = new Material("Default-Material");
        bool instanced;

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    instanced = true;
                }
                return sharedMaterial;
            }
        }

        internal override void OnCloned() => instanced = false;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        internal string Flags() => string.Concat(bools.Where(b => b.Value).Select(b => " " + b.Key));
        internal override void OnCloned() => bools = new Dictionary<string, bool>(bools);
    }

    public class ParticleSystem : Component
    {
        Color startColor = Color.white;
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }
    }

    public class ReflectionProbe : Behaviour
    {
        public void RenderProbe() { }
    }

    public class Camera : Behaviour { }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    /// <summary>Samples of a sound; a blank placeholder clip is silence.</summary>
    public class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] values, int offsetSamples)
        {
            Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels));
            return true;
        }

        internal float Sample(int index, int channel) => index >= 0 && index < samples ? data[index * channels + Math.Min(channel, channels - 1)] : 0;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, time;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (clip != null) Debug.Log("[Audio] " + name + " plays " + clip.name + " at " + time.ToString("F2") + "s, pitch " + pitch.ToString("F2"));
        }

        public void Stop()
        {
            if (isPlaying) Debug.Log("[Audio] " + name + " stops " + clip.name);
            isPlaying = false;
            time = 0;
        }

        /// <summary>The samples most recently played, scaled by the listener's volume; silence when stopped.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            int end = clip == null ? 0 : (int)(time * clip.frequency);
            for (int i = 0; i < samples.Length; i++)
                samples[i] = isPlaying ? clip.Sample(end - samples.Length + i, channel) * AudioListener.volume : 0;
        }

        internal void Advance(float dt)
        {
            if (!isPlaying || !gameObject.activeInHierarchy) return;
            time += dt * Math.Abs(pitch);
            if (time < clip.length) return;
            if (loop) time %= clip.length;
            else Stop();
        }
    }
}
