/*
 * Checks what bought powerups do inside a game: the Wrong Answer Block, the extra question, the
 * gold bonus on the award, and the streak and XP gains. StartArcadeWith buys from 20,000 gold on
 * the Powerups screen and waits until the game has begun. Tests that raise the static
 * extra-question chance rely on Dispose to set it back to 10.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerupTests : Play
{
    public override void Dispose()
    {
        GameplayMode.ExtraQuestionAnsweredPowerupChance = 10;
        base.Dispose();
    }

    /// <summary>
    /// Buys the powerups on the Powerups screen and starts an Arcade game.
    /// </summary>
    void StartArcadeWith(params string[] buttons)
    {
        ChoosePowerups.ModeToLoad = GlobalSingleton.GameMode.Arcade;
        SavedPlayerPrefs.Instance.Gold = 20000;
        Start("Powerups");
        foreach (string button in buttons)
        {
            Run("tap " + button, "wait 0.5");
        }
        Run("tap ContinueButton", "wait 4");
        Assert.Equal("ArcadeMode", Application.loadedLevelName);
    }

    [Fact]
    public void BlockExtraQuestionAndGoldBonusWorkInAnArcadeGame()
    {
        GameplayMode.ExtraQuestionAnsweredPowerupChance = 100;
        StartArcadeWith("BlockButton", "ExtraQuestionButton", "GoldBonusButton");
        // Block, Extra Question and Gold Bonus together take 11,000 of the 20,000.
        Assert.Equal(9000, SavedPlayerPrefs.Instance.Gold);

        // The first wrong answer is absorbed: no guess is counted and the block shows. A wrong
        // answer one second later is counted.
        Answer(false);
        Assert.Equal(0, Mode.TotalGuesses);
        Assert.True(GameObject.Find("WrongAnswerBlock").GetComponent<OTSprite>().visible);
        Run("wait 1");
        Answer(false);
        Assert.Equal(1, Mode.TotalGuesses);

        Answer();
        // With the chance at 100, the correct answer adds a question, bringing both questions and
        // tiles to 18.
        Assert.Equal(18, GameplayMode.QuestionList.Count);
        Assert.Equal(18, Tiles().Length);

        PlayToGameOver(() => Answer());
        // The award is 10% of the score rounded down, then one and a half times that rounded down.
        // For example, 12,345 gives 1,234 and then 1,851.
        int gold = (int)((int)(GlobalSingleton.Score.Score * 0.1f) * 1.5f);
        Assert.Equal(gold, GameOverScreen.GoldAwardedForMostRecentGame);
        Assert.Equal(9000 + gold, SavedPlayerPrefs.Instance.Gold);
    }

    [Fact]
    public void GoldBonusPaysMoreForAReverseGame()
    {
        SavedPlayerPrefs.Instance.Gold = 12000;
        Start("MainMenu");
        Run("wait 1", "tap ReverseButton", "wait 0.5", "tap GoldBonusButton", "wait 0.5", "tap ContinueButton");
        Assert.Equal("ReverseMode", Application.loadedLevelName);
        int left = SavedPlayerPrefs.Instance.Gold;
        PlayToGameOver(SolveReverse);
        int gold = (int)((int)(GlobalSingleton.Score.Score * 0.1f) * 1.5f);
        Assert.Equal(gold, GameOverScreen.GoldAwardedForMostRecentGame);
        Assert.Equal(left + gold, SavedPlayerPrefs.Instance.Gold);
    }

    [Fact]
    public void ExtraQuestionInFlippedTakesOnlyATileThatIsNotAnswered()
    {
        UnityEngine.Random.seed = 3;
        SavedPlayerPrefs.Instance.Gold = 12000;
        Start("FlippedMode");
        Run("key back", "click Restart", "wait 0.5", "tap ExtraQuestionButton", "wait 0.5", "tap ContinueButton", "wait 3.6");
        // The second answer comes while the first two tiles still turn, and seed 3 picks one of them.
        Answer();
        Answer();
        Run("wait 0.5");
        // Sorted answers match one to one, so the extra question did not take over a tile that was
        // still turning.
        Assert.Equal(Tiles().Select(p => p.QuestionHelper.Answer).OrderBy(a => a), GameplayMode.QuestionList.Select(q => q.Answer).OrderBy(a => a));
    }

    [Theory]
    [InlineData(null, 2, 60)]
    [InlineData("DoubleFastStreakButton", 4, 90)]
    [InlineData("DoubleXPButton", 2, 120)]
    public void StreakAndExperienceGrowWithQuickAnswers(string powerup, int streak, int experience)
    {
        StartArcadeWith(powerup == null ? new string[0] : new[] { powerup });
        Answer();
        Answer();
        Answer();
        var manager = Object.FindObjectOfType<ExperienceManager>();
        // Three quick answers give a streak of 2, which Double Fast Streak makes 4. XP is 60,
        // rises to 90 with the longer streak, and doubles to 120 with Double XP.
        Assert.Equal(streak, manager.CurrentFastStreak);
        Assert.Contains("label: XP " + experience + "/1000", GUI.LastDrawn);
        Assert.Contains("label: Fast Streak " + streak, GUI.LastDrawn);
        // Three idle seconds end the streak.
        Run("wait 3");
        Assert.Equal(0, manager.CurrentFastStreak);
        Assert.Contains("label: Fast Streak 0", GUI.LastDrawn);
    }
}
