// Stand-in for the Orthello 2D framework: OTSound, one sound that OTSounds drives frame by frame through _boolMessage.
using UnityEngine;

public class OTSound
{
    public enum MessageType { HasDelay, Wait, Play, Playing, Repeat, Expired, Destroy }

    /// <summary>Frames counted by OTSounds once the clip is ready.</summary>
    public int tick;
    private readonly OTSounds owner;
    private readonly OTSoundClip clip;
    private GameObject holder;
    private AudioSource source;
    // Nothing here sets a delay or a duration, so a sound starts at once and ends with its clip.
    private float delay = 0f, duration = 0f, elapsed;

    /// <summary>Looks the clip up by lower-cased name and joins the OTSounds list.</summary>
    public OTSound(string name)
    {
        owner = OTSounds.instance;
        if (owner == null || !owner.lookup.TryGetValue(name.ToLower(), out clip))
        {
            Debug.LogWarning("OTSound: no sound clip named " + name);
            return;
        }
        owner.sounds.Add(this);
    }

    public bool ready { get { return clip != null && clip.ready; } }

    public bool isPlaying { get { return source != null && source.isPlaying; } }

    public void Stop()
    {
        _boolMessage(MessageType.Destroy);
    }

    public bool _boolMessage(MessageType type)
    {
        return _boolMessage(type, 0f);
    }

    public bool _boolMessage(MessageType type, float value)
    {
        switch (type)
        {
            case MessageType.HasDelay:
                return delay > 0f;
            case MessageType.Wait:
                delay -= value;
                return true;
            case MessageType.Play:
                // Plays through an AudioSource on a child of the OTSounds object.
                holder = new GameObject("OTSound " + clip.name);
                holder.transform.parent = owner.transform;
                source = holder.AddComponent<AudioSource>();
                source.clip = clip.clip;
                source.Play();
                return true;
            case MessageType.Playing:
                elapsed += value;
                return true;
            case MessageType.Repeat:
                return false;
            case MessageType.Expired:
                return duration > 0f && elapsed >= duration;
            case MessageType.Destroy:
                if (source != null)
                    source.Stop();
                if (holder != null)
                    Object.Destroy(holder);
                if (owner != null)
                    owner.sounds.Remove(this);
                return true;
        }
        return false;
    }
}
