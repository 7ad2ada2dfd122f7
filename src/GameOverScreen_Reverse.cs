/*
 * Shows the end-of-game results for the Reverse mode and reports its score. Start reads the shared
 * global score as a ReverseScore, saves it to the recent and overall local Reverse tables, shows
 * the recent table and starts an online submission coroutine. When the base screen calls
 * AnimateScores, a coroutine counts moves, then time, then score up from zero, each over the same
 * duration. OnGUI draws an in-game help box while showHelpMessage is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameOverScreen_Reverse : GameOverScreen
{
    public static GUISkin GUISkin;

    /// <summary>
    /// Values currently shown by the count-up animation; each ends equal to the matching field of
    /// reverseScore.
    /// </summary>
    public float Moves;
    public float CompletionTime;
    public int Score;

    ReverseScore reverseScore;
    bool showHelpMessage;

    protected override string modeString
    {
        get { return "Reverse"; }
    }

    protected override string difficultyString
    {
        get
        {
            return GlobalSingleton.Difficulty_ArcadeReverse.ToString();
        }
    }

    protected override GameplayScore score
    {
        get { return reverseScore; }
    }

    protected override void Start()
    {
        base.Start();

        accuracy_movesText.text = "[?] Moves";
        // Tapping the moves label opens a native help dialog whose OK callback does nothing.
        accuracy_movesText.onInput = delegate(OTObject owner)
        {
            // Note: OpenFeint's "Also Like" follows the recommendation there will only be one
            // finished input a frame on mobile. As such do not check the finished input on
            // both TouchPhase.Ended and MouseUp, or you'll get two button clicks on mobile only.
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                NativeDialogs.Instance.ShowMessageBox("Help", "'Moves' tracks how many questions you answered in the previous game. You can answer a question with more than 2 pieces to decrease your 'Moves' value. Ex: if '10 (ADD)' is displayed you could choose the following pieces to solve the puzzle; 3, 3, 4. When added together their values equal 10. Try to solve each question using as many pieces as you can.", new string[] { "OK" }, (string button) => { });
            }
        };

        accuracy_movesValue.text = "0";

        // The cast throws InvalidCastException if the global score is not a ReverseScore. Until it
        // runs, reverseScore is null, so the score property must not be read earlier; the AddScore
        // calls below depend on this order.
        reverseScore = (ReverseScore)GlobalSingleton.Score;

        LocalScores.AddScore(LocalScores.LeaderboardMode.ReverseRecent, "myName", score.Score);
        LocalScores.AddScore(LocalScores.LeaderboardMode.Reverse, "myName", score.Score);

        // Only the recent table is shown, right after this game's score was added to it.
        DisplayLocalScores(LocalScores.GetScoresAsList(LocalScores.LeaderboardMode.ReverseRecent));

        StartCoroutine(highScoresController.SubmitScore(Leaderboards.LeaderboardMode.Reverse, score.Score));
    }

    protected override void AnimateScores()
    {
        StartCoroutine(BeginAnimation(timeToWaitBeforeAnimatingScores));
    }

    /// <summary>
    /// The same value is both the initial delay and each animation's length, so with 1 second the
    /// three values finish at 2, 3 and 4 seconds. Each nested coroutine is awaited, so they run one
    /// after another.
    /// </summary>
    IEnumerator BeginAnimation(float timeToWaitBeforeAnimatingScores)
    {
        yield return new WaitForSeconds(timeToWaitBeforeAnimatingScores);

        yield return StartCoroutine(AnimateAccuracy(timeToWaitBeforeAnimatingScores));
        yield return StartCoroutine(AnimateTime(timeToWaitBeforeAnimatingScores));
        yield return StartCoroutine(AnimateScore(timeToWaitBeforeAnimatingScores));
    }

    IEnumerator AnimateAccuracy(float waitTime)
    {
        var elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            // elapsedTime / waitTime goes from 0 toward 1, e.g. 0.5 s into a 1 s run with 12 moves
            // shows 6.
            Moves = Mathf.Lerp(0f, reverseScore.Moves, elapsedTime / waitTime);

            SetAccuracyValue();

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The loop stops before the fraction reaches 1, so the exact final value is set here; if
        // waitTime is zero or less the loop is skipped and only this runs.
        Moves = reverseScore.Moves;
        SetAccuracyValue();
    }

    IEnumerator AnimateTime(float waitTime)
    {
        var elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            CompletionTime = Mathf.Lerp(0f, reverseScore.Time, elapsedTime / waitTime);

            SetTimeValue();

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        CompletionTime = reverseScore.Time;
        SetTimeValue();
    }

    IEnumerator AnimateScore(float waitTime)
    {
        var elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            // The cast truncates toward zero, so halfway through a score of 7701 the display reads
            // 3850.
            Score = (int)Mathf.Lerp(0f, reverseScore.Score, elapsedTime / waitTime);

            SetScoreValue();

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        Score = reverseScore.Score;

        SetScoreValue();
    }

    void OnGUI()
    {
        GUI.skin = GUISkin;

        // Screens under 480 pixels wide use the whole screen; wider ones get a box 75% wide,
        // centred, half as tall and starting 40% down, e.g. 800x600 gives x 100, y 240, 600 by
        // 300.
        var width = Screen.width < 480 ? Screen.width : Screen.width * 0.75f;
        var x = (Screen.width - width) / 2;
        var height = Screen.width < 480 ? Screen.height : Screen.height * 0.5f;
        var y = Screen.width < 480 ? 0 : Screen.height * 0.4f;
        var rect = new Rect(x, y, width, height);

        if (showHelpMessage)
        {
            GUILayout.BeginArea(rect);
            {
                GUILayout.BeginVertical("box");
                {
                    GUILayout.Label("'Moves' tracks how many questions you answered in the previous game. You can answer a question with more than 2 pieces to decrease your 'Moves' value. Ex: if '10 (ADD)' is displayed you could choose the following pieces to solve the puzzle; 3, 3, 4. When added together their values equal 10. Try to solve each question using as many pieces as you can.");
                    GUILayout.Space(25f);

                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.FlexibleSpace();

                        if (GUILayout.Button("OK", GUILayout.Width(100f)))
                        {
                            // Closing the box hides it from the next OnGUI call on.
                            showHelpMessage = false;
                        }

                        GUILayout.FlexibleSpace();
                    }
                    GUILayout.EndHorizontal();
                }
                GUILayout.EndVertical();
            }
            GUILayout.EndArea();
        }
    }

    void SetAccuracyValue()
    {
        // F0 rounds the interpolated moves to a whole number, e.g. 12.6 shows as 13.
        accuracy_movesValue.text = string.Format("{0}", Moves.ToString("F0"));
    }

    void SetTimeValue()
    {
        // One decimal place, e.g. 42.37 shows as 42.4.
        timeValue.text = CompletionTime.ToString("F1");
    }

    void SetScoreValue()
    {
        scoreValue.text = Score.ToString("F0");
    }
}
