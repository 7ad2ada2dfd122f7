/*
 * Drives the Reverse, Flipped, Practice and Arcade scenes and checks scoring, the game clock and
 * the question list. Reverse is solved by tapping tiles picked by their answer value, the other
 * modes through Answer. AssertPaidOnce holds the checks shared by finished games, and Dispose
 * resets the static Practice settings so the next test starts from defaults.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GameplayTests : Play
{
    public override void Dispose()
    {
        GameplayMode_Practice.MathType = default;
        GameplayMode_Practice.Difficulty = default;
        base.Dispose();
    }

    /// <summary>
    /// Reverse: taps the first tile of each value; tapping a selected tile again takes it back.
    /// </summary>
    void TapTiles(params int[] values)
    {
        foreach (int value in values)
        {
            Tap(Tiles().First(p => p.QuestionHelper.Answer == value));
        }
    }

    static float Clock()
    {
        return float.Parse(Text("Timer"));
    }

    void AssertPaidOnce(float goldPercent)
    {
        Assert.Single(Regex.Matches(Output.ToString(), "Gold awarded"));
        // Gold is the score times the rate, truncated: a score of 1937 at 0.15 pays 290.
        Assert.Equal((int)(GlobalSingleton.Score.Score * goldPercent), SavedPlayerPrefs.Instance.Gold);
        Assert.Equal(GlobalSingleton.Score.Score.ToString(), Text("ScoreValue"));
        Assert.Equal(GlobalSingleton.Score.Time.ToString("F1"), Text("TimeValue"));
    }

    [Fact]
    public void ReverseGameScoresByTimeAndMoves()
    {
        Start("ReverseMode");
        Run("wait 4");
        // Undo of a first term whose " x 1" also begins " x 10", then of a subtraction's first term.
        TapTiles(1, 5, 10, 1);
        // The second 1 takes back the first, leaving only the 5 and 10 picks.
        Assert.Equal("5 x 10", Text("SelectedAnswers"));
        TapTiles(5, 10);
        SolveReverse();
        SolveReverse();
        Assert.Equal("3 (SUBTRACT)", Mode.CurrentQuestionString);
        TapTiles(9, 2, 9);
        // Tapping 9 again took it back, so only the 2 remains in the total.
        Assert.Equal("=2", Text("SelectedAnswersTotal"));
        TapTiles(2);
        // Counts the two solves above; the undone taps must not show up in score.Moves below.
        int targets = 2;
        PlayToGameOver(() => { SolveReverse(); targets++; });
        Run("wait 6");
        var score = (ReverseScore)GlobalSingleton.Score;
        Assert.Equal(targets, score.Moves);
        // Score is 10000 less time times moves, truncated: 40.5 seconds over 12 moves gives 10000
        // - 486 = 9514.
        Assert.Equal((int)(10000 - score.Time * score.Moves), score.Score);
        Assert.Equal(targets.ToString(), Text("Accuracy_MovesValue"));
        AssertPaidOnce(0.1f);
        Run("tap Button_PlayAgain", "tap ContinueButton");
        Assert.Equal("ReverseMode", Application.loadedLevelName);
    }

    [Fact]
    public void FlippedGameEndsWhenTheClockRunsOut()
    {
        Start("FlippedMode");
        Run("wait 4");
        float start = Clock();
        Run("wait 1");
        // The clock counts down about one unit a second.
        Assert.InRange(start - Clock(), 0.9f, 1.1f);
        float before = Clock();
        Answer(false);
        float wrong = Clock();
        // A wrong answer takes about four seconds off the clock.
        Assert.InRange(before - wrong, 4f, 4.2f);
        Answer();
        // A right answer adds between 0.6 and 0.75 seconds back.
        Assert.InRange(Clock() - wrong, 0.6f, 0.75f);
        Run("wait 30");
        Assert.Equal("GameOver", Application.loadedLevelName);
        var score = (FlippedScore)GlobalSingleton.Score;
        Assert.InRange(score.Time, 26.6f, 26.9f);
        // Half the guesses right: 3333 * 0.5, no streak bonus, 10 a second played.
        Assert.Equal(1666 + (int)(score.Time * 10), score.Score);
        Run("wait 6");
        Assert.True(Printed("sound: GameWon"));
        Assert.Equal("50%", Text("Accuracy_MovesValue"));
        AssertPaidOnce(0.15f);
    }

    [Fact]
    public void PracticeGameShowsItsModeInsteadOfGold()
    {
        Start("MainMenu");
        Run("wait 1", "tap PracticeButton", "wait 1", "tap MultiplicationButton", "wait 1", "tap NormalButton", "wait 4");
        Assert.Contains(" x ", Text("CurrentQuestion"));
        PlayToGameOver(() => Answer());
        Run("wait 6");
        Assert.Equal("Practice", Text("GoldEarnedText"));
        Assert.Equal("Normal", Text("GoldEarnedValue"));
        Assert.False(GameObject.Find("Rank_TodayValue").GetComponent<OTTextSprite>().visible);
        Assert.Equal("100%", Text("Accuracy_MovesValue"));
        AssertPaidOnce(0.1f);
        Assert.False(GameOverScreen.DidWeLevelUpLastGame); // quick answers, but Practice earns no experience
        Run("tap Button_PlayAgain");
        Assert.Equal("PracticeMode", Application.loadedLevelName);
    }

    [Theory]
    [InlineData("ArcadeMode")]
    [InlineData("PracticeMode")]
    [InlineData("FlippedMode")]
    [InlineData("ReverseMode")]
    public void EachCorrectAnswerTakesOneQuestion(string scene)
    {
        Start(scene);
        Run("wait 4");
        var questions = GameplayMode.QuestionList;
        int count = questions.Count, tiles = Tiles().Length;
        if (scene == "ReverseMode")
        {
            SolveReverse();
            // A Reverse solve uses several tiles, and the question list shrinks by as many as the
            // tiles that vanished.
            Assert.Equal(count - (tiles - Tiles().Length), questions.Count);
            return;
        }
        var current = questions[0];
        Answer();
        Assert.Equal(count - 1, questions.Count);
        // The answered question is the one removed, not merely any one.
        Assert.DoesNotContain(current, questions);
        Run("wait 0.5");
        // Half a second later Flipped mode has refilled to 16 questions and tiles, while the other
        // modes still hold one fewer.
        Assert.Equal(scene == "FlippedMode" ? 16 : count - 1, questions.Count);
        Assert.Equal(scene == "FlippedMode" ? 16 : count - 1, Tiles().Length);
    }

    [Fact]
    public void EveryGuessCountsAndTheClockSkipsCountdownAndPause()
    {
        Start("ArcadeMode");
        Run("wait 4");
        // Four seconds after start the clock reads about one, so time before play began is not
        // counted.
        Assert.InRange(Clock(), 0.9f, 1.1f);
        Answer(false);
        Answer();
        Answer(false);
        Assert.Equal(3, Mode.TotalGuesses);
        // The back key pauses the game; the answer given during the pause adds no guess.
        Run("key back", "wait 5");
        Answer();
        Assert.Equal(3, Mode.TotalGuesses);
        float paused = Mode.CompletionTime;
        Run("click Continue", "wait 1");
        // Only the second after Continue counts, not the five paused seconds.
        Assert.InRange(Mode.CompletionTime - paused, 0.9f, 1.1f);
        Assert.Equal(Mode.CompletionTime.ToString("F1"), Text("Timer"));
    }
}
