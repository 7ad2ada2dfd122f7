/*
 * Runs a practice round on a 4x4 board. Start fills the shared QuestionList with one generated
 * question per index, lays out one tile per question showing that question's answer, and then
 * shuffles the list so the order of prompts does not follow the tile layout. The static MathType
 * and Difficulty choose the operation and number range for every question, and Custom difficulty
 * reads LowRange and HighRange in place of the fixed constants. The prompt is always
 * QuestionList[0]. Tapping a tile whose answer equals CurrentAnswer spins and shrinks that tile,
 * then either shows the next prompt or, once the list is empty, ends the round and scores it from
 * accuracy and time.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GameplayMode_Practice : GameplayMode
{
    /// <summary>
    /// Upper bound of the operands for Add, Sub and Div at each fixed difficulty; the lower bound
    /// is 0 for Add and Sub and 1 for Div.
    /// </summary>
    private const int easyRangeAddSubDiv = 5;
    private const int normalRangeAddSubDiv = 10;
    private const int hardRangeAddSubDiv = 25;
    private const int insaneRangeAddSubDiv = 50;

    /// <summary>
    /// Upper bound for Mul, Squared and SquareRoot at each fixed difficulty, each with a lower
    /// bound of 1.
    /// </summary>
    private const int multiplyRangeEasy = 5;
    private const int multiplyRangeNormal = 10;
    private const int multiplyRangeHard = 15;
    private const int multiplyRangeInsane = 20;

    /// <summary>
    /// These bounds are passed straight to the Find methods, and FindQuestionsAndAnswers clamps
    /// them in place, so the clamped values stay in these static fields afterwards.
    /// </summary>
    public static int LowRange; //For use with CustomDifficulty;
    public static int HighRange; //For use with CustomDifficulty;

    /// <summary>
    /// FindQuestionsAndAnswers reads both of these for every question, so they must be set before
    /// Start runs; any Difficulty without its own case falls back to the Easy branch.
    /// </summary>
    public static MathBuster2.Sign MathType;
	public static GlobalSingleton.PracticeDifficulty Difficulty;

    public static readonly int LowRangeMin;
    /// <summary>
    /// Ceiling for HighRange in Custom Add and Sub questions; LowRangeMin has no initializer and so
    /// is 0.
    /// </summary>
    public static readonly int HighRangeMax = 4999;

    protected override float goldPercent
    {
        get { return 0.1f; }
    }

    // board pieces
    protected override int rows
    {
        get { return 4; }
    }
    protected override int columns
    {
        get { return 4; }
    }

    // mode
    protected override GlobalSingleton.GameMode mode
    {
        get { return GlobalSingleton.GameMode.Practice; }
    }

    // main loop
    protected override void Start()
    {
        base.Start();

        Debug.Log("Practice Type: " + MathType);
        Debug.Log("Practice Difficulty: " + Difficulty);

        // get questions
        GetNewQuestionSet();

        // draw board;
        boardPieceSprites = new List<OTSprite>(columns * rows);

        // Tiles take their questions by index before the shuffle below, so QuestionList must hold
        // at least rows * columns = 16 entries here; shuffling afterwards keeps each tile bound to
        // its own question but makes the prompt order differ from the tile order.
        CreateBoardPieces();

        // shuffle questions for variance
        for (var i = 0; i < 10; i++)
            GameplayMode.QuestionList.Shuffle();

        // Shows the head of the shuffled list as the first prompt.
        GetNewQuestionAndAnswer();
        HideTextUntilCountdownFinished();
    }

    /// <summary>
    /// Lays out a square grid across DesignWidth: 10% of the width is split into columns + 1 equal
    /// gaps and the rest into equal square tiles. With a DesignWidth of 1000, each gap is 100 / 5 =
    /// 20 and each tile is 900 / 4 = 225 wide, so column 0 is centred at -500 + 112.5 + 20 = -367.5
    /// and column 3 at 367.5. Rows stack upward from -DesignHeight / 2 using the same gap, and odd
    /// columns are raised by one extra gap to give the wave.
    /// </summary>
    protected override void CreateBoardPieces()
    {
        var gridLeftRightPadding = 0.1f;
        var gridLeftRightWidth = GlobalSingleton.DesignWidth * gridLeftRightPadding;
        var gridCenterWidth = GlobalSingleton.DesignWidth - gridLeftRightWidth;
        var spaceBetweenEachPiece = gridLeftRightWidth/(columns + 1);
        var widthOfEachPiece = gridCenterWidth/columns;
        size = new Vector2(widthOfEachPiece ,widthOfEachPiece);

        for (var y = 0; y < rows; y++)
        {
            var heightBetweenPiece = spaceBetweenEachPiece * y;
            for (var x = 0; x < columns; x++)
            {
                var widthBetweenPiece = spaceBetweenEachPiece * x;
                var widthMod = spaceBetweenEachPiece*(x%2); //create a wave look

                // Each tile is wired to HandleInput and kept in boardPieceSprites; its BoardPiece
                // gets the question at row-major index y * columns + x and shows that question's
                // answer as its label.
                var sprite = OT.CreateSprite("GameplayButton_Arcade");
                sprite.size = size;
                var positionX = -(GlobalSingleton.DesignWidth / 2) + size.x / 2 + (size.x * x) + widthBetweenPiece + spaceBetweenEachPiece;
                var positionY = -(GlobalSingleton.DesignHeight / 2) + size.y / 2 + (size.y * y) + widthMod + heightBetweenPiece + spaceBetweenEachPiece;

                sprite.position = new Vector2(positionX, positionY);
                sprite.onInput += HandleInput;
                boardPieceSprites.Add(sprite);

                var pieceComponent = sprite.GetComponent<BoardPiece>();
                pieceComponent.QuestionHelper = QuestionList[(y*columns) + x];
                var pieceTextSprite = sprite.GetComponentInChildren<OTTextSprite>();
                pieceTextSprite.text = pieceComponent.QuestionHelper.Answer.ToString();
            }
        }
    }

    /// <summary>
    /// Accuracy is questions divided by guesses, clamped to 0..1: 16 questions in 20 guesses give
    /// 0.8, and a TotalGuesses of 0 gives infinity, which the clamp turns into 1. SetScore runs
    /// before base.InitiateGameOver, so GlobalSingleton.Score is already set when the base call
    /// runs.
    /// </summary>
    public override void InitiateGameOver()
    {
        accuracy = totalQuestions / (float)TotalGuesses;
        accuracy = Mathf.Clamp(accuracy, 0, 1);
        Debug.Log("Time: " + CompletionTime);

        SetScore(accuracy, CompletionTime);
        base.InitiateGameOver();
    }

    /// <summary>
    /// The score starts at 10000 times accuracy and loses 5 points per second. For example,
    /// accuracy 0.8 over 60 seconds gives 8000 - 300 = 7700. A long enough round makes it negative,
    /// and the cast truncates toward zero.
    /// </summary>
    protected override void SetScore(float accuracy, float completionTime)
    {
        score = (int) (10000*accuracy - (completionTime*5f));
        GlobalSingleton.Score = new ArcadeScore(score, accuracy, completionTime);
        Debug.Log("Score set! " + score);
    }

    /// <summary>
    /// Ignores taps while paused, during the countdown, while input is disabled, for anything other
    /// than a started tap or left click, and on tiles already answered. The answer is judged by
    /// value, so any tile showing the same number as CurrentAnswer counts as correct.
    /// </summary>
    protected override void HandleInput(OTObject owner)
    {
        if (pauseMenu.IsPaused || preGameCountdown.IsActive || !pauseMenu.InputEnabled) return;
        var piece = owner.GetComponent<BoardPiece>();
        DebugUtils.Assert(piece != null, "Failed to find board piece in GameplayMode_Arcade HandleInput");
        //if not a mobile device and the input was not a click event don't do anything
        if (!InputManager.IsTouchOrClickStarted(InputManager.Button.MouseLeftClickOrMobileTap) || piece.IsAnswered) return;

        if (piece.QuestionHelper.Answer == CurrentAnswer)
        {
            HandleGeneralInput(piece, true);

            // QuestionList is read after HandleGeneralInput, so any change that call makes to the
            // list decides whether another prompt follows or the round ends.
            if (QuestionList.Count > 0)
                GetNewQuestionAndAnswer();
            else
                InitiateGameOver();

            // Spins the tile 120 degrees in a random direction while it shrinks to zero over 0.2
            // seconds. iTween then sends DestroySprite by name to this object, passing the sprite,
            // so renaming that method stops the tile from being destroyed.
            iTween.RotateTo(piece.Sprite.gameObject,
                iTween.Hash("time", 0.2f,
                    "z", UnityEngine.Random.Range(0, 2) == 0 ? 120f : -120f,
                    "easetype", iTween.EaseType.easeInQuad));

            iTween.ScaleTo(piece.Sprite.gameObject,
                iTween.Hash("time", 0.2f,
                    "x", 0f,
                    "y", 0f,
                    "easetype", iTween.EaseType.easeInQuad,
                    "oncomplete", "DestroySprite",
                    "oncompletetarget", gameObject,
                    "oncompleteparams", piece.Sprite));
        }
        else
        {
            HandleGeneralInput(piece, false);
        }
    }

    private void DestroySprite(OTSprite sprite)
    {
        OT.DestroyObject(sprite);
    } 

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Appends totalQuestions new questions to whatever the shared QuestionList already holds.
    /// </summary>
    protected override void GetNewQuestionSet()
    {
        for (var i = 0; i < totalQuestions; i++)
        {
            GameplayMode.QuestionList.Add(FindQuestionsAndAnswers(i));
        }
    }

    /// <summary>
    /// Shows the head of the list and stores its answer in CurrentAnswer, the value HandleInput
    /// compares tile answers against; HandleInput only calls this after checking that the list is
    /// not empty.
    /// </summary>
    public override void GetNewQuestionAndAnswer()
    {
        CurrentQuestionString = GetQuestionString(QuestionList[0]);
        CurrentQuestionTextSprite.text = CurrentQuestionString;
        CurrentAnswer = GameplayMode.QuestionList[0].Answer;
    }

    private MathBuster2.QuestionHelper FindQuestionsAndAnswers(int index)
    {
        // Each difficulty branch throws NotImplementedException for a MathType other than the six
        // signs it handles.
        switch (Difficulty)
        {
                case GlobalSingleton.PracticeDifficulty.Easy: 
                    default:
                    if (MathType == MathBuster2.Sign.Add)
                        return FindAddition(0, easyRangeAddSubDiv);
                    else if (MathType == MathBuster2.Sign.Sub)
                        return FindSubtraction(0, easyRangeAddSubDiv);
                    else if (MathType == MathBuster2.Sign.Mul)
                        return FindMultiplication(1, multiplyRangeEasy);
                    else if (MathType == MathBuster2.Sign.Div)
                        return FindDivision(1, easyRangeAddSubDiv);
                    else if (MathType == MathBuster2.Sign.Squared)
                        return FindSquared(1, multiplyRangeEasy);
                    else if (MathType == MathBuster2.Sign.SquareRoot)
                        return FindSquareRoot(1, multiplyRangeEasy);
                    throw new NotImplementedException("Math type not found: " + MathType);


                case GlobalSingleton.PracticeDifficulty.Normal:
                    if (MathType == MathBuster2.Sign.Add)
                        return FindAddition(0, normalRangeAddSubDiv);
                    else if (MathType == MathBuster2.Sign.Sub)
                        return FindSubtraction(0, normalRangeAddSubDiv);
                    else if (MathType == MathBuster2.Sign.Mul)    
                        return FindMultiplication(1, multiplyRangeNormal);
                    else if (MathType == MathBuster2.Sign.Div)
                        return FindDivision(1, normalRangeAddSubDiv);
                     else if (MathType == MathBuster2.Sign.Squared)
                        return FindSquared(1, multiplyRangeNormal);
                    else if (MathType == MathBuster2.Sign.SquareRoot)
                        return FindSquareRoot(1, multiplyRangeNormal);
                throw new NotImplementedException("Math type not found: " + MathType);


                case GlobalSingleton.PracticeDifficulty.Hard:
                if (MathType == MathBuster2.Sign.Add)
                    return FindAddition(0, hardRangeAddSubDiv);
                else if (MathType == MathBuster2.Sign.Sub)
                    return FindSubtraction(0, hardRangeAddSubDiv);
                else if (MathType == MathBuster2.Sign.Mul)
                    return FindMultiplication(1, multiplyRangeHard);
                else if (MathType == MathBuster2.Sign.Div)
                    return FindDivision(1, hardRangeAddSubDiv);
                else if (MathType == MathBuster2.Sign.Squared)
                    return FindSquared(1, multiplyRangeHard);
                else if (MathType == MathBuster2.Sign.SquareRoot)
                    return FindSquareRoot(1, multiplyRangeHard);
                throw new NotImplementedException("Math type not found: " + MathType);


                case GlobalSingleton.PracticeDifficulty.Insane:
                if (MathType == MathBuster2.Sign.Add)
                    return FindAddition(0, insaneRangeAddSubDiv);
                else if (MathType == MathBuster2.Sign.Sub)
                    return FindSubtraction(0, insaneRangeAddSubDiv);
                else if (MathType == MathBuster2.Sign.Mul)
                    return FindMultiplication(1, multiplyRangeInsane);
                else if (MathType == MathBuster2.Sign.Div)
                    return FindDivision(1, insaneRangeAddSubDiv);
                else if (MathType == MathBuster2.Sign.Squared)
                    return FindSquared(1, multiplyRangeInsane);
                else if (MathType == MathBuster2.Sign.SquareRoot)
                    return FindSquareRoot(1, multiplyRangeInsane);
                throw new NotImplementedException("Math type not found: " + MathType);



                // Custom clamps the static bounds in place before using them. Add and Sub cap only
                // HighRange, to 0..4999, and leave LowRange as set, while Mul, Div, Squared and
                // SquareRoot hold both bounds to 1..99. For example, a HighRange of 150 with Mul
                // becomes 99, and 6000 with Add becomes 4999.
                case GlobalSingleton.PracticeDifficulty.Custom:
                //ENSURE ONLY VALID RANGES
                if (MathType == MathBuster2.Sign.Add || MathType == MathBuster2.Sign.Sub)
                {
                    HighRange = Mathf.Clamp(HighRange, 0, HighRangeMax);
                    
                }
                else if (MathType == MathBuster2.Sign.Mul || MathType == MathBuster2.Sign.Div || MathType == MathBuster2.Sign.Squared || MathType == MathBuster2.Sign.SquareRoot)
                {
                    HighRange = Mathf.Clamp(HighRange, 1, 99);
                    LowRange = Mathf.Clamp(LowRange, 1, 99);
                }

                if (MathType == MathBuster2.Sign.Add)
                    return FindAddition(LowRange, HighRange);
                else if (MathType == MathBuster2.Sign.Sub)
                    return FindSubtraction(LowRange, HighRange);
                else if (MathType == MathBuster2.Sign.Mul)
                    return FindMultiplication(LowRange, HighRange);
                else if (MathType == MathBuster2.Sign.Div)
                    return FindDivision(LowRange, HighRange);
                else if (MathType == MathBuster2.Sign.Squared)
                    return FindSquared(LowRange, HighRange);
                else if (MathType == MathBuster2.Sign.SquareRoot)
                    return FindSquareRoot(LowRange, HighRange);
                throw new NotImplementedException("Math type not found: " + MathType);
                
        }
    }
}
