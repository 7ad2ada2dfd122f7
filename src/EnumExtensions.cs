using UnityEngine;

/// <summary>
/// Flag helpers for the powerup set; SetFlag and RemoveFlag return the changed value.
/// </summary>
public static class EnumExtensions
{
    public static bool Has(this GlobalSingleton.Powerups value, GlobalSingleton.Powerups flag)
    {
        return (value & flag) == flag;
    }

    public static GlobalSingleton.Powerups SetFlag(this GlobalSingleton.Powerups value, GlobalSingleton.Powerups flag)
    {
        return value | flag;
    }

    public static GlobalSingleton.Powerups RemoveFlag(this GlobalSingleton.Powerups value, GlobalSingleton.Powerups flag)
    {
        return value & ~flag;
    }
}
