using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MathBuster2;

/// <summary>
/// Shared game loop of the modes: question making, the clock, answer handling with its powerups,
/// and the gold paid at game over.
/// </summary>
public abstract class GameplayMode : MonoBehaviour
{
    /// <summary>
    /// The questions still to be answered; QuestionList[0] is the current one (not in Reverse).
    /// </summary>
    public static List<QuestionHelper> QuestionList = new List<QuestionHelper>();

    /// <summary>
    /// Percentage used by the ExtraQuestionChance powerup (checked as Random.Range(0, 100) &lt;= it).
    /// </summary>
    public static int ExtraQuestionAnsweredPowerupChance = 10;

    public OTTextSprite CurrentQuestionTextSprite;

    public int CurrentAnswer;
    public string CurrentQuestionString;
    public string NextQuestionString;
    public int TotalGuesses;
    public int GoldToAward;

    protected List<OTSprite> boardPieceSprites;
    /// <summary>
    /// Tile size; set in the scene because Arcade lays out its board before computing it.
    /// </summary>
    [SerializeField]
    protected Vector2 size;
    protected int totalQuestions;
    protected float accuracy;
    protected int score;
    protected bool isGameOver;
    protected bool wasWrongAnswerJustBlocked;

    protected PauseMenu pauseMenu;
    protected PreGameCountdown preGameCountdown;
    protected ExperienceManager experienceManager;

    OTTextSprite timerText;
    bool wrongAnswerBlockUsed;

    protected abstract int rows { get; }
    protected abstract int columns { get; }
    protected abstract GlobalSingleton.GameMode mode { get; }
    protected abstract float goldPercent { get; }

    /// <summary>
    /// Seconds played (Flipped: the time left).
    /// </summary>
    public virtual float CompletionTime { get; set; }

    protected abstract void CreateBoardPieces();
    protected abstract void HandleInput(OTObject owner);
    protected abstract void GetNewQuestionSet();
    public abstract void GetNewQuestionAndAnswer();

    protected virtual void SetScore(float accuracy, float completionTime)
    {
    }

    protected virtual void Start()
    {
        GlobalSingleton.Mode = mode;
        QuestionList.Clear();
        totalQuestions = rows * columns;

        pauseMenu = FindObjectOfType<PauseMenu>();
        preGameCountdown = FindObjectOfType<PreGameCountdown>();
        experienceManager = FindObjectOfType<ExperienceManager>();
        timerText = GameObject.Find("Timer").GetComponent<OTTextSprite>();

        preGameCountdown.StartCountdown();
    }

    protected virtual void Update()
    {
        // Time.time is scaled and the pause menu sets timeScale to 0, so paused time is not counted.
        // Flipped keeps its own CompletionTime (the time left) before calling this.
        if (!isGameOver && !pauseMenu.IsPaused && !preGameCountdown.IsActive && mode != GlobalSingleton.GameMode.Flipped)
        {
            CompletionTime = Time.time - preGameCountdown.StartTime;
        }

        timerText.text = Mathf.Max(0f, CompletionTime).ToString("F1");
    }

    /// <summary>
    /// Pays the gold for the score (GoldBonus: +50%) once and loads the game over scene. The modes
    /// set the score before calling this.
    /// </summary>
    public virtual void InitiateGameOver()
    {
        if (isGameOver)
        {
            return;
        }
        isGameOver = true;

        if (SingletonBehavior<IAudioManager>.Instance.audioEnabled)
        {
            SingletonBehavior<IAudioManager>.Instance.PlaySfx("GameWon");
        }

        GoldToAward = (int)(score * goldPercent);
        if (GlobalSingleton.EnabledPowerups.Has(GlobalSingleton.Powerups.GoldBonus))
        {
            GoldToAward = (int)(GoldToAward * 1.5f);
        }
        GameOverScreen.GoldAwardedForMostRecentGame = GoldToAward;
        Debug.Log("Gold awarded for this game: " + GoldToAward);
        SavedPlayerPrefs.Instance.Gold += GoldToAward;

        Application.LoadLevel("GameOver");
    }

    /// <summary>
    /// Counts the guess and applies the powerups. A correct answer removes the current question
    /// (Flipped removes its own entry); a wrong one may be blocked once per game.
    /// </summary>
    protected void HandleGeneralInput(BoardPiece piece, bool correct)
    {
        if (correct)
        {
            TotalGuesses++;
            piece.IsAnswered = true;

            if (SingletonBehavior<IAudioManager>.Instance.audioEnabled)
            {
                SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
            }

            experienceManager.EnableOrIncreaseFastStreakTimer();

            if (mode != GlobalSingleton.GameMode.Flipped)
            {
                QuestionList.RemoveAt(0);
            }

            // Flipped and Reverse run their own extra question check; Practice has no powerups.
            if (mode == GlobalSingleton.GameMode.Arcade && GlobalSingleton.EnabledPowerups.Has(GlobalSingleton.Powerups.ExtraQuestionChance) && QuestionList.Count > 0)
            {
                CheckForExtraQuestionPowerupTrigger();
            }
        }
        else if (GlobalSingleton.EnabledPowerups.Has(GlobalSingleton.Powerups.WrongAnswerBlock) && !wrongAnswerBlockUsed)
        {
            wrongAnswerBlockUsed = true;
            wasWrongAnswerJustBlocked = true;
            piece.WrongAnswerBlocked();
        }
        else
        {
            TotalGuesses++;
        }
    }

    /// <summary>
    /// Answers one more random tile. Tiles are answered by value, so a tile may take any question
    /// with its value; QuestionList[0] (the new current question) is left to the player unless it
    /// is the last one. The caller then moves on or ends the game.
    /// </summary>
    void CheckForExtraQuestionPowerupTrigger()
    {
        if (Random.Range(0, 100) > ExtraQuestionAnsweredPowerupChance)
        {
            return;
        }

        var firstIndex = QuestionList.Count == 1 ? 0 : 1;
        var candidates = new List<BoardPiece>();
        foreach (var sprite in boardPieceSprites)
        {
            if (sprite == null)
            {
                continue;
            }

            var piece = sprite.GetComponent<BoardPiece>();
            if (!piece.IsAnswered && QuestionList.FindIndex(firstIndex, q => q.Answer == piece.QuestionHelper.Answer) >= 0)
            {
                candidates.Add(piece);
            }
        }

        if (candidates.Count == 0)
        {
            return;
        }

        var chosen = candidates[Random.Range(0, candidates.Count)];
        // The tile's own question when it is still asked, else another with the same value.
        var index = QuestionList.IndexOf(chosen.QuestionHelper);
        if (index < firstIndex)
        {
            index = QuestionList.FindIndex(firstIndex, q => q.Answer == chosen.QuestionHelper.Answer);
        }

        Debug.Log("Extra piece answered: " + chosen.QuestionHelper.Answer);
        chosen.IsAnswered = true;
        QuestionList.RemoveAt(index);

        // DestroySprite is the mode's own callback, found by name on this object.
        iTween.RotateTo(chosen.Sprite.gameObject, iTween.Hash("time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "z", Random.Range(0, 2) == 0 ? 120f : -120f));
        iTween.ScaleTo(chosen.Sprite.gameObject, iTween.Hash("time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "x", 0f, "y", 0f, "oncomplete", "DestroySprite", "oncompletetarget", gameObject, "oncompleteparams", chosen.Sprite));
    }

    /// <summary>
    /// Hides the question texts until the countdown has finished.
    /// </summary>
    protected void HideTextUntilCountdownFinished()
    {
        StartCoroutine(ShowTextAfterCountdown(CurrentQuestionTextSprite, NextQuestionTextSprite()));
    }

    IEnumerator ShowTextAfterCountdown(OTTextSprite current, OTTextSprite next)
    {
        current.visible = false;
        if (next != null)
        {
            next.visible = false;
        }

        while (preGameCountdown.IsActive)
        {
            yield return null;
        }

        current.visible = true;
        if (next != null)
        {
            next.visible = true;
        }
    }

    /// <summary>
    /// The modes that show the next question keep its text sprite in their own field.
    /// </summary>
    OTTextSprite NextQuestionTextSprite()
    {
        if (this is GameplayMode_Arcade)
        {
            return ((GameplayMode_Arcade)this).NextQuestionTextSprite;
        }
        if (this is GameplayMode_Flipped)
        {
            return ((GameplayMode_Flipped)this).NextQuestionTextSprite;
        }
        return null;
    }

    protected virtual QuestionHelper FindAddition(int lowRange, int highRange)
    {
        var a = Random.Range(lowRange, highRange + 1);
        var b = Random.Range(lowRange, highRange + 1);
        return new QuestionHelper(new Vector2(a, b), Sign.Add, a + b);
    }

    /// <summary>
    /// The larger operand comes first, so the answer is never negative.
    /// </summary>
    protected virtual QuestionHelper FindSubtraction(int lowRange, int highRange)
    {
        var a = Random.Range(lowRange, highRange + 1);
        var b = Random.Range(lowRange, highRange + 1);
        return new QuestionHelper(new Vector2(Mathf.Max(a, b), Mathf.Min(a, b)), Sign.Sub, Mathf.Abs(a - b));
    }

    protected virtual QuestionHelper FindMultiplication(int lowRange, int highRange)
    {
        var a = Random.Range(lowRange, highRange + 1);
        var b = Random.Range(lowRange, highRange + 1);
        return new QuestionHelper(new Vector2(a, b), Sign.Mul, a * b);
    }

    /// <summary>
    /// The answer and the divisor (at least 1) are in range; the dividend is their product, so the
    /// division is exact.
    /// </summary>
    protected virtual QuestionHelper FindDivision(int lowRange, int highRange)
    {
        var answer = Random.Range(lowRange, highRange + 1);
        var divisor = Random.Range(Mathf.Max(1, lowRange), highRange + 1);
        return new QuestionHelper(new Vector2(answer * divisor, divisor), Sign.Div, answer);
    }

    protected QuestionHelper FindSquared(int lowRange, int highRange)
    {
        var a = Random.Range(lowRange, highRange + 1);
        return new QuestionHelper(new Vector2(a, a), Sign.Squared, a * a);
    }

    /// <summary>
    /// The question shows a perfect square; the answer is its root.
    /// </summary>
    protected QuestionHelper FindSquareRoot(int lowRange, int highRange)
    {
        var a = Random.Range(lowRange, highRange + 1);
        return new QuestionHelper(new Vector2(a * a, 0), Sign.SquareRoot, a);
    }

    /// <summary>
    /// The question as shown to the player, e.g. "3 + 4", "3 x 4", "12 / 3", "5²", "√25"; null
    /// gives an empty string.
    /// </summary>
    protected string GetQuestionString(QuestionHelper question)
    {
        if (question == null)
        {
            return string.Empty;
        }

        var a = (int)question.Question.x;
        var b = (int)question.Question.y;

        switch (question.Sign)
        {
            case Sign.Add:
                return a + " + " + b;
            case Sign.Sub:
                return a + " - " + b;
            case Sign.Mul:
                return a + " x " + b;
            case Sign.Div:
                return a + " / " + b;
            case Sign.Squared:
                return a + "²";
            default:
                return "√" + a;
        }
    }
}
