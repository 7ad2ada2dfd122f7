/*
 * Arcade game-over screen. After base setup, Start records the score in the recent and all-time
 * local arcade tables, shows the recent table and submits the score to the online leaderboard.
 * AnimateScores then counts accuracy, time and score up from zero in sequence.
 * timeToWaitBeforeAnimatingScores serves as both the initial delay and each count-up's length.
 */
using UnityEngine;
using System.Collections;

public class GameOverScreen_Arcade : GameOverScreen
{
    public float Accuracy;
    public float CompletionTime;
    public int Score;

    private ArcadeScore arcadeScore;

    protected override string modeString {
        get {
            return "Arcade";
        }
    }
    protected override string difficultyString { 
        get {
            return GlobalSingleton.Difficulty_ArcadeReverse.ToString();
        }
    }
    protected override GameplayScore score { 
        get {
            return this.arcadeScore;
        }
    }
    /// <summary>
    /// Order matters: arcadeScore must be cast before the score property is read, since it returns
    /// that field. If GlobalSingleton.Score is not an ArcadeScore, the cast throws.
    /// </summary>
    protected override void Start()
    {
        base.Start ();
        this.accuracy_movesText.text = "Accuracy";
        this.accuracy_movesValue.text = "0%";
        this.arcadeScore = (ArcadeScore)GlobalSingleton.Score;
        
        LocalScores.AddScore(LocalScores.LeaderboardMode.ArcadeRecent, "anon", score.Score);
        LocalScores.AddScore(LocalScores.LeaderboardMode.Arcade, "anon", score.Score);
        DisplayLocalScores(LocalScores.GetScoresAsList(LocalScores.LeaderboardMode.ArcadeRecent));
        
        
        Debug.Log ("Submitting score to server");
        StartCoroutine(this.highScoresController.SubmitScore(Leaderboards.LeaderboardMode.Arcade, this.score.Score));
    }

    protected override void AnimateScores()
    {
        StartCoroutine(this.BeginAnimation(timeToWaitBeforeAnimatingScores));
    }

    /// <summary>
    /// Waits, then runs the three count-ups one after another. With a 1 s wait, the score settles
    /// about 4 s after this starts.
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
            // Accuracy is stored as a fraction, so 0.87 counts up toward 87. t = elapsed/wait
            // stays below 1 inside the loop.
            this.Accuracy = Mathf.Lerp(0, this.arcadeScore.Accuracy * 100, elapsedTime / waitTime);
            this.SetAccuracyValue();
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // The final frame of the loop stops short of t = 1, so the exact value is set here. A zero
        // wait skips the loop and lands here directly.
        this.Accuracy = this.arcadeScore.Accuracy * 100;
        this.SetAccuracyValue();
    }

    private IEnumerator AnimateTime(float waitTime)
    {
        float elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            this.CompletionTime = Mathf.Lerp(0, this.arcadeScore.Time, elapsedTime / waitTime);
            this.SetTimeValue();
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        this.CompletionTime = this.arcadeScore.Time;
        this.SetTimeValue();
    }

    private IEnumerator AnimateScore(float waitTime)
    {
        float elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            // The int cast truncates, so the shown score reaches the full value only at the final
            // assignment.
            this.Score = (int)Mathf.Lerp(0, this.arcadeScore.Score, elapsedTime / waitTime);
            this.SetScoreValue();
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        this.Score = this.arcadeScore.Score;
        this.SetScoreValue();
    }

    private void SetAccuracyValue()
    {
        // "F0" rounds to a whole percent: 86.6 becomes "87%".
        this.accuracy_movesValue.text = string.Format("{0}%", Accuracy.ToString("F0"));
    }

    private void SetTimeValue()
    {
        // One decimal place: 12.34 shows as "12.3".
        this.timeValue.text = CompletionTime.ToString("F1");
    }

    private void SetScoreValue()
    {
        this.scoreValue.text = this.Score.ToString("F0");
    }
}
