using UnityEngine;

/// <summary>
/// Plays the game's named sound effects and keeps the sound on/off choice.
/// </summary>
public interface IAudioManager
{
    bool audioEnabled { get; }

    void ToggleAudio();

    void PlaySfx(string name);

    void StopAllSfx();
}
