using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips by name through Orthello's OTSound, which OTSounds runs frame by frame.
/// The on/off choice is kept in PlayerPrefs so it survives a restart.
/// </summary>
public class AudioManager : MonoBehaviour, IAudioManager
{
    private const string AudioEnabledKey = "AudioEnabled";

    public bool audioEnabled
    {
        get
        {
            return PlayerPrefs.GetInt(AudioEnabledKey, 1) == 1;
        }
    }

    public void ToggleAudio()
    {
        bool enable = !this.audioEnabled;
        PlayerPrefs.SetInt(AudioEnabledKey, enable ? 1 : 0);
        PlayerPrefs.Save();
        if (OTSounds.instance != null)
        {
            OTSounds.instance.mute = !enable;
        }
    }

    public void PlaySfx(string name)
    {
        if (!this.audioEnabled || OTSounds.instance == null)
        {
            return;
        }

        if (!OTSounds.instance.lookup.ContainsKey(name.ToLower()))
        {
            Debug.LogWarning("Unknown sound: " + name);
            return;
        }

        new OTSound(name);
    }

    public void StopAllSfx()
    {
        if (OTSounds.instance == null)
        {
            return;
        }

        // Stopping a sound may take it out of the list, so walk a copy.
        foreach (OTSound sound in new List<OTSound>(OTSounds.instance.sounds))
        {
            sound.Stop();
        }
    }
}
