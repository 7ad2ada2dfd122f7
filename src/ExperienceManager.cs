using UnityEngine;

/// <summary>
/// Fast streak and experience: correct answers in quick succession raise the streak, each correct
/// answer earns XP that grows with it, and enough XP raises the saved level. Draws the XP bar
/// (level, XP and streak).
/// </summary>
public class ExperienceManager : MonoBehaviour
{
    const float fastStreakWindow = 3f;
    const int experiencePerAnswer = 10;
    const int experiencePerLevel = 1000;
    const string experienceKey = "Experience";

    /// <summary>
    /// The pause menu hides the bar while it is open.
    /// </summary>
    public static bool showXPBar = true;

    public int CurrentFastStreak { get; private set; }

    float fastStreakTimeLeft;

    int Experience
    {
        get { return PlayerPrefs.GetInt(experienceKey, 0); }
        set { PlayerPrefs.SetInt(experienceKey, value); }
    }

    int ExperienceForNextLevel
    {
        get { return experiencePerLevel * SavedPlayerPrefs.Instance.CurrentLevel; }
    }

    void Start()
    {
        GameOverScreen.DidWeLevelUpLastGame = false;
    }

    void Update()
    {
        // Scaled time: the window does not run out while the game is paused.
        if (fastStreakTimeLeft > 0f)
        {
            fastStreakTimeLeft -= Time.deltaTime;
            if (fastStreakTimeLeft <= 0f)
            {
                CurrentFastStreak = 0;
            }
        }
    }

    /// <summary>
    /// Called for each correct answer: the first one opens the streak window, each one inside the
    /// window raises the streak (twice as fast with DoubleFastStreak). Then the answer's XP is added.
    /// </summary>
    public void EnableOrIncreaseFastStreakTimer()
    {
        if (fastStreakTimeLeft > 0f)
        {
            CurrentFastStreak += GlobalSingleton.EnabledPowerups.Has(GlobalSingleton.Powerups.DoubleFastStreak) ? 2 : 1;
        }
        fastStreakTimeLeft = fastStreakWindow;

        var experience = experiencePerAnswer * (1 + CurrentFastStreak);
        if (GlobalSingleton.EnabledPowerups.Has(GlobalSingleton.Powerups.DoubleXP))
        {
            experience *= 2;
        }
        AddExperience(experience);
    }

    void AddExperience(int amount)
    {
        // Practice stays offline: it earns no experience, so it never submits a level.
        if (GlobalSingleton.Mode == GlobalSingleton.GameMode.Practice)
        {
            return;
        }
        var experience = Experience + amount;
        while (experience >= ExperienceForNextLevel)
        {
            experience -= ExperienceForNextLevel;
            SavedPlayerPrefs.Instance.CurrentLevel++;
            GameOverScreen.DidWeLevelUpLastGame = true;
            Debug.Log("Level up! Level " + SavedPlayerPrefs.Instance.CurrentLevel);
        }
        Experience = experience;
    }

    void OnGUI()
    {
        if (showXPBar)
        {
            GUI.Label(new Rect(10f, 10f, 120f, 30f), "Level " + SavedPlayerPrefs.Instance.CurrentLevel);
            GUI.Label(new Rect(130f, 10f, 200f, 30f), "XP " + Experience + "/" + ExperienceForNextLevel);
            GUI.Label(new Rect(330f, 10f, 140f, 30f), "Fast Streak " + CurrentFastStreak);
        }
    }
}
