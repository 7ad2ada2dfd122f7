/*
 * Plays the ArcadeMode scene to game over and checks the GameOver screen against the ArcadeScore
 * in GlobalSingleton, the gold paid and the list of recent scores. The second test also checks
 * that the end buttons ignore a tap before a second has passed, and that Play Again goes through
 * the Powerups screen before returning to ArcadeMode.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ArcadeGameTests : Play
{
    /// <summary>
    /// Texts of the active LocalScore_Score objects, in EngineLoop.Objects order, which the
    /// assertions read as newest score first.
    /// </summary>
    static string[] RecentScores()
    {
        return EngineLoop.Objects.Where(o => o.name == "LocalScore_Score" && o.activeSelf)
            .Select(o => o.GetComponent<OTTextSprite>().text).ToArray();
    }

    [Fact]
    public void ArcadeGamePlayedToGameOverPaysGoldAndShowsTheScore()
    {
        Start("ArcadeMode");
        PlayToGameOver(() => Answer());
        Run("wait 6");
        var score = (ArcadeScore)GlobalSingleton.Score;
        Assert.Equal("GameOver", Application.loadedLevelName);
        Assert.Equal(score.Score.ToString(), Text("ScoreValue"));
        Assert.Equal("100%", Text("Accuracy_MovesValue"));
        Assert.Equal(score.Time.ToString("F1"), Text("TimeValue"));
        Assert.Equal(new[] { score.Score.ToString() }, RecentScores());
        Assert.Single(Regex.Matches(Output.ToString(), "Gold awarded"));
        Assert.Equal((int)(score.Score * 0.1f), SavedPlayerPrefs.Instance.Gold);
    }

    [Fact]
    public void GameOverButtonsWaitASecondThenPlayAgainAndGoToTheMenu()
    {
        Start("ArcadeMode");
        PlayToGameOver(() => Answer());
        int first = GlobalSingleton.Score.Score;
        Run("tap Button_PlayAgain");
        Assert.Equal("GameOver", Application.loadedLevelName);
        Run("wait 1", "tap Button_PlayAgain");
        Assert.Equal("Powerups", Application.loadedLevelName);
        Run("tap ContinueButton");
        Assert.Equal("ArcadeMode", Application.loadedLevelName);
        // Only the first guess of this second game is passed false.
        PlayToGameOver(() => Answer(Mode.TotalGuesses > 0));
        Assert.Equal(new[] { GlobalSingleton.Score.Score.ToString(), first.ToString() }, RecentScores());
        Run("wait 1", "tap Button_MainMenu");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
