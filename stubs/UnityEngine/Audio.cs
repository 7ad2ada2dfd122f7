// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System;

namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>A silent clip: only a name and a length.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }
        public bool isReadyToPlay { get { return true; } }

        /// <summary>Factory of the stand-in (the host makes its silent clips with it).</summary>
        public static AudioClip Create(string name, float lengthSeconds) { return new AudioClip { name = name, length = lengthSeconds }; }
    }

    /// <summary>Plays a clip by printing "sound: NAME"; it counts as playing for the clip's length (or while looping).</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        double startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying { get { return playing && !ReferenceEquals(clip, null) && (loop || Time.real < startedAt + clip.length); } }

        public void Play()
        {
            if (ReferenceEquals(clip, null)) return;
            playing = true;
            startedAt = Time.real;
            Console.Out.WriteLine("sound: " + clip.name);
        }

        public void Stop() { playing = false; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        public void Apply() { }
    }
}
