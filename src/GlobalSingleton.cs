using UnityEngine;

/// <summary>
/// Game state shared between scenes: the chosen mode and difficulties, the enabled powerups and the
/// score of the last game.
/// </summary>
public static class GlobalSingleton
{
    /// <summary>
    /// The size of the portrait screen the layouts are designed for, in world units.
    /// </summary>
    public const int DesignWidth = 480;
    public const int DesignHeight = 800;

    /// <summary>
    /// The scene of a mode is named after it plus "Mode", e.g. "ArcadeMode".
    /// </summary>
    public enum GameMode
    {
        Arcade,
        Reverse,
        Flipped,
        Practice
    }

    public enum Arcade_ReverseDifficulty
    {
        Easy,
        Normal,
        Hard,
        Insane
    }

    public enum PracticeDifficulty
    {
        Easy,
        Normal,
        Hard,
        Insane,
        Custom
    }

    [System.Flags]
    public enum Powerups
    {
        None = 0,
        DoubleXP = 1,
        ExtraQuestionChance = 2,
        DoubleFastStreak = 4,
        GoldBonus = 8,
        WrongAnswerBlock = 16
    }

    public static GameMode Mode;
    public static Arcade_ReverseDifficulty Difficulty_ArcadeReverse;
    public static PracticeDifficulty Difficulty_Practice;
    public static Powerups EnabledPowerups;
    public static GameplayScore Score;
}
