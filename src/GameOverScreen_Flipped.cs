/*
 * Flipped-mode game-over screen. Start records the score in the recent and all-time local flipped
 * tables, displays the recent table and submits the score online. AnimateScores then counts
 * accuracy, time and score up in turn. timeToWaitBeforeAnimatingScores is used as both the initial
 * delay and the length of each count-up.
 */
using UnityEngine;
using System.Collections;

public class GameOverScreen_Flipped : GameOverScreen
{
    public float Accuracy;
    public float CompletionTime;
    public int Score;

    private FlippedScore flippedScore;

    protected override string modeString { 
        get {
            return "Flipped";
        }
    }

    protected override string difficultyString { 
        get {
            return GlobalSingleton.Difficulty_ArcadeReverse.ToString();
        }
    }

    protected override GameplayScore score { 
        get {
            return this.flippedScore;
        }
    }

    /// <summary>
    /// flippedScore must be cast before the score property is read, because score returns that
    /// field. Any other score type in GlobalSingleton.Score makes the cast throw.
    /// </summary>
    protected override void Start()
    {
        base.Start ();
        this.accuracy_movesText.text = "Accuracy";
        this.accuracy_movesValue.text = "0%";
        this.flippedScore = (FlippedScore)GlobalSingleton.Score;

        LocalScores.AddScore(LocalScores.LeaderboardMode.FlippedRecent, "myName", score.Score);
        LocalScores.AddScore(LocalScores.LeaderboardMode.Flipped, "myName", score.Score);
        DisplayLocalScores(LocalScores.GetScoresAsList(LocalScores.LeaderboardMode.FlippedRecent));
        StartCoroutine(this.highScoresController.SubmitScore(Leaderboards.LeaderboardMode.Flipped, this.score.Score));
    }

    protected override void AnimateScores()
    {
        StartCoroutine(this.BeginAnimation(timeToWaitBeforeAnimatingScores));
    }

    /// <summary>
    /// Delay, then three sequential count-ups. Each waits for the previous one to finish before
    /// starting.
    /// </summary>
    private IEnumerator BeginAnimation(float timeToWaitBeforeAnimatingScores)
    {
        yield return new WaitForSeconds(timeToWaitBeforeAnimatingScores);

        yield return StartCoroutine(this.AnimateAccuracy(timeToWaitBeforeAnimatingScores));
        yield return StartCoroutine(this.AnimateTime(timeToWaitBeforeAnimatingScores));
        yield return StartCoroutine(this.AnimateScore(timeToWaitBeforeAnimatingScores));
    }

    private IEnumerator AnimateAccuracy(float waitTime)
    {
        float elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            // Scales the stored fraction to percent, so 0.5 accuracy counts toward 50.
            this.Accuracy = Mathf.Lerp(0, this.flippedScore.Accuracy * 100, elapsedTime / waitTime);
            this.SetAccuracyValue();
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // Sets the exact final value, since the loop ends before t reaches 1. With a zero wait,
        // only this runs.
        this.Accuracy = this.flippedScore.Accuracy * 100;
        this.SetAccuracyValue();
    }

    private IEnumerator AnimateTime(float waitTime)
    {
        float elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            this.CompletionTime = Mathf.Lerp(0, this.flippedScore.Time, elapsedTime / waitTime);
            this.SetTimeValue();
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        this.CompletionTime = this.flippedScore.Time;
        this.SetTimeValue();
    }

    private IEnumerator AnimateScore(float waitTime)
    {
        float elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            // The int cast truncates intermediate values, and the exact score appears after the
            // loop.
            this.Score = (int)Mathf.Lerp(0, this.flippedScore.Score, elapsedTime / waitTime);
            this.SetScoreValue();
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        this.Score = this.flippedScore.Score;
        this.SetScoreValue();
    }

    private void SetAccuracyValue()
    {
        // Whole percent, rounded: 49.6 shows "50%".
        this.accuracy_movesValue.text = string.Format("{0}%", Accuracy.ToString("F0"));
    }

    private void SetTimeValue()
    {
        // Shown with one decimal place.
        this.timeValue.text = CompletionTime.ToString("F1");
    }

    private void SetScoreValue()
    {
        this.scoreValue.text = this.Score.ToString("F0");
    }
}
