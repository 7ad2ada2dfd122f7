/*
 * Base behaviour for a game-over screen that subclasses complete by supplying the mode,
 * difficulty, score and score animation. Start clears the enabled powerups, finds the text sprites
 * and buttons by object name, fills the gold and time fields, calls AnimateScores, and hides the
 * online widgets in Practice mode. The buttons respond only after a one-second delay coroutine
 * sets inputEnabled. Rank display is event-driven: after a successful submission that is neither
 * in Practice nor of mode "Level", GrabCurrentRanks asks HighScoresController for ranks, and the
 * two rank-received handlers write each rank and target score into their sprites. If the static
 * level-up flag is set, Start also submits the current level to the Level leaderboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class GameOverScreen : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Timings in seconds for the score animations that subclasses implement.
    /// </summary>
    protected const float timeToWaitBeforeAnimatingScores = 1f;
    protected const float timeToAnimateEachValue = 0.75f;
    protected const float timeToWaitBetweenEachValue = 0.25f;

    #endregion

    //Flag used to display the whose next screen. Basically, did the player just level up in the last game, if so, show them the leveling up screen, otherwise, do not.
    public static bool DidWeLevelUpLastGame;
    /// <summary>
    /// Static, so a value set before this scene loads is still there when Start formats it into the
    /// gold field.
    /// </summary>
    public static int GoldAwardedForMostRecentGame = 0;
    protected OTTextSprite goldEarnedValue;
    protected OTTextSprite accuracy_movesText, accuracy_movesValue, timeText, timeValue, scoreValue;
    /// <summary>
    /// Compared with "Practice" to choose the play-again scene, and passed to
    /// HighScoresController.GetRank.
    /// </summary>
    protected abstract string modeString { get; }

    protected abstract string difficultyString { get; }

    protected OTTextSprite[] textSprites;
    protected HighScoresController highScoresController;
    protected abstract GameplayScore score { get; }

    private MenuButton mainMenuButton, playAgainButton;
    private OTTextSprite globalRankSprite, todaysRankSprite, globalTargetScore, todaysTargetScore;
    /// <summary>
    /// Stays false until EnableInput's wait ends; both button handlers and the Back key path check
    /// it.
    /// </summary>
    private bool inputEnabled;

    protected virtual void Start()
    {
        // The coroutine runs here only up to its first yield, so the buttons are disabled further
        // down and then re-enabled about one second later.
        StartCoroutine(EnableInput(1.0f));


        //Reset the game powerup settings so that we don't carry any over next game
        GlobalSingleton.EnabledPowerups = GlobalSingleton.Powerups.None;
        Debug.Log("Resetting the enabled powerups: " + GlobalSingleton.EnabledPowerups);

        //Get all of the different text sprites
        textSprites = GetComponentsInChildren<OTTextSprite>();
        highScoresController = GetComponent<HighScoresController>();

        //Add our event handlers
        highScoresController.TodaysRankReceivedEvent += highScoresController_TodaysRankReceivedEvent;
        highScoresController.AllTimeRankReceivedEvent += highScoresController_AllTimeRankReceivedEvent;
        highScoresController.ScoreSubmittedSuccessEvent += highScoresController_ScoreSubmittedEvent;

        // GameObject.Find returns null when no object has the name, and GetComponent would then
        // throw, so each of these objects must exist in the scene.
        globalRankSprite = GameObject.Find("Rank_GlobalValue").GetComponent<OTTextSprite>();
        todaysRankSprite = GameObject.Find("Rank_TodayValue").GetComponent<OTTextSprite>();
        globalTargetScore = GameObject.Find("TargetScore_AllTime").GetComponent<OTTextSprite>();
        todaysTargetScore = GameObject.Find("TargetScore_Today").GetComponent<OTTextSprite>();

        mainMenuButton = GameObject.Find("Button_MainMenu").GetComponent<MenuButton>();
        mainMenuButton.enabled = false;
        // This handler checks inputEnabled itself rather than relying only on the button being
        // disabled.
        mainMenuButton.ButtonClickedEvent += () =>
        {
            if (inputEnabled)
            {
                Application.LoadLevel("MainMenu");
            }
        };

        playAgainButton = GameObject.Find("Button_PlayAgain").GetComponent<MenuButton>();
        playAgainButton.enabled = false;
        playAgainButton.ButtonClickedEvent += playAgainButton_ButtonClickedEvent;

        //Store the target to our UI elements
        foreach (OTTextSprite sprite in textSprites)
        {
            // Children are matched by exact name, and each match fills one field; other sprites
            // are ignored. TimeText and TimeValue must be found, because they are written without
            // a check after the loop.
            if (sprite.name == "GoldEarnedValue")
            {
                goldEarnedValue = sprite;
                // "{0:n0}" adds group separators and drops decimals, for example 12345 becomes
                // "12,345" in an English culture.
                goldEarnedValue.text = string.Format("{0:n0}", GoldAwardedForMostRecentGame);

                if (GlobalSingleton.Mode == GlobalSingleton.GameMode.Practice)
                {
                    goldEarnedValue.visible = false;
                    GameObject.Find("GoldEarnedValue").GetComponent<OTTextSprite>().visible = false;

                }

                continue;
            }

            if (sprite.name == "Accuracy_MovesText")
            {
                accuracy_movesText = sprite;
                continue;
            }

            if (sprite.name == "Accuracy_MovesValue")
            {
                accuracy_movesValue = sprite;
                continue;
            }

            if (sprite.name == "TimeText")
            {
                timeText = sprite;
                continue;
            }

            if (sprite.name == "TimeValue")
            {
                timeValue = sprite;
                continue;
            }

            if (sprite.name == "ScoreValue")
            {
                scoreValue = sprite;
                continue;
            }
        }

        // These fields, like the others the loop filled, are set before AnimateScores runs, so
        // subclasses can use them there.
        timeText.text = "Time";
        timeValue.text = "0.0";

        // Start Animation
        AnimateScores();

        //If this is Practice Mode, then disable all online features, we will never post scores
        if (GlobalSingleton.Mode == GlobalSingleton.GameMode.Practice)
        {
            //Remove the gold earned text
            goldEarnedValue.visible = false;
            // The label objects are looked up only here, because they are hidden only in Practice
            // mode.
            GameObject.Find("GoldEarnedText").GetComponent<OTTextSprite>().visible = false;

            //Disable the 'Todays' rank
            todaysRankSprite.visible = false;
            GameObject.Find("Rank_TodayText").GetComponent<OTTextSprite>().visible = false;

            //Disable the 'All Time' rank and target score
            globalRankSprite.visible = false;
            GameObject.Find("Rank_GlobalText").GetComponent<OTTextSprite>().visible = false;
            globalTargetScore.visible = false;
            GameObject.Find("Rank_RankText").GetComponent<OTTextSprite>().visible = false;

            //Disable the 'Todays' target score
            todaysTargetScore.visible = false;
            GameObject.Find("TargetScore_Text").GetComponent<OTTextSprite>().visible = false;
        }

        // So if you have leveled up, then we are going to submit a Your Next Level score
        if (DidWeLevelUpLastGame)
        {
            // Submits SavedPlayerPrefs' current level to the Level leaderboard; the
            // submitted-event handler does not fetch ranks when the reported mode is "Level".
            StartCoroutine(highScoresController.SubmitScore(Leaderboards.LeaderboardMode.Level, SavedPlayerPrefs.Instance.CurrentLevel));
        }
    }

    /// <summary>
    /// Waits waitTime seconds before enabling input and both buttons.
    /// </summary>
    private IEnumerator EnableInput(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        inputEnabled = true;
        mainMenuButton.enabled = true;
        playAgainButton.enabled = true;
    }

    /// <summary>
    /// Practice games go back to the "PracticeMode" scene and all others go to the "Powerups"
    /// scene. It is also called by the Back key in Update.
    /// </summary>
    void playAgainButton_ButtonClickedEvent()
    {
        if (inputEnabled)
        {
            if (modeString == "Practice")
                Application.LoadLevel("PracticeMode");
            else
                Application.LoadLevel("Powerups");
                
        }
    }

    /// <summary>
    /// The rank argument is not used; new ranks are always requested instead.
    /// </summary>
    void highScoresController_ScoreSubmittedEvent(int rank, string mode)
    {
        //Only grab the rank when it's a regular game, despite whether we've submitted it or not
        if (GlobalSingleton.Mode != GlobalSingleton.GameMode.Practice && mode != "Level")
        {
            GrabCurrentRanks();
        }
    }

    void GrabCurrentRanks()
    {
        // Starts two rank lookups for the current mode, the second with the extra true flag; their
        // results come back through the rank-received handlers.
        StartCoroutine(highScoresController.GetRank(modeString));
        StartCoroutine(highScoresController.GetRank(modeString, true));
    }

    void highScoresController_TodaysRankReceivedEvent(int rank, int targetScore)
    {
        // For example, rank 42 shows "#42" and rank 12000 shows ">9999".
        if (rank <= 9999)
        {
            todaysRankSprite.text = "#" + rank;
        }
        else
        {
            todaysRankSprite.text = ">9999";
        }

        todaysTargetScore.text = string.Format("{0:n0}", targetScore);
    }

    /// <summary>
    /// Same formatting as today's rank, applied to the all-time sprites.
    /// </summary>
    void highScoresController_AllTimeRankReceivedEvent(int rank, int targetScore)
    {
        if (rank <= 9999)
        {
            globalRankSprite.text = "#" + rank;
        }
        else
        {
            globalRankSprite.text = ">9999";
        }

        globalTargetScore.text = string.Format("{0:n0}", targetScore);
    }

    protected abstract void AnimateScores();

    protected virtual void Update()
    {
        // Back acts like Play Again, and is still gated by inputEnabled.
        if (InputManager.IsBackButtonPressed())
        {
            playAgainButton_ButtonClickedEvent();
        }
    }

    /// <summary>
    /// Creates one sprite per score from the "LocalScore_Score" prototype, starting at (-115, -210)
    /// and stacking each one below the last by its rendered height. With a height of 30, the y
    /// values are -210, -240 and -270. An empty list creates nothing.
    /// </summary>
    protected void DisplayLocalScores(List<LocalScore> scores)
    {
        float yPos = -210;
        float xPos = -115;

        int counter = 0;

        foreach (var item in scores)
        {
            GameObject scoreObject = OT.CreateObject("LocalScore_Score");
            OTTextSprite textSprite = scoreObject.GetComponent<OTTextSprite>();

            textSprite.position = new Vector2(xPos, yPos);
            textSprite.text = item.Score.ToString();

            yPos -= textSprite.renderer.bounds.size.y;
            counter++;
        }
    }
}
