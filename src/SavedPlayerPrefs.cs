using UnityEngine;

/// <summary>
/// The player's gold and level, read from and written to PlayerPrefs on every access so they
/// survive a restart.
/// </summary>
public class SavedPlayerPrefs
{
    const string goldKey = "Gold";
    const string currentLevelKey = "CurrentLevel";

    static SavedPlayerPrefs instance;

    public static SavedPlayerPrefs Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SavedPlayerPrefs();
            }
            return instance;
        }
    }

    SavedPlayerPrefs()
    {
    }

    public int Gold
    {
        get { return PlayerPrefs.GetInt(goldKey, 0); }
        set { PlayerPrefs.SetInt(goldKey, value); }
    }

    /// <summary>
    /// A new player starts at level 1.
    /// </summary>
    public int CurrentLevel
    {
        get { return PlayerPrefs.GetInt(currentLevelKey, 1); }
        set { PlayerPrefs.SetInt(currentLevelKey, value); }
    }
}
