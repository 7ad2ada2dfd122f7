/*
 * Runs the Arcade round: a 4x5 grid of tiles, each labelled with the answer to one generated
 * question, and a queue of questions the player answers by tapping the matching tile. Start forces
 * Normal difficulty, builds the question list with easier kinds in the first half, labels the
 * tiles from its first rows*columns entries, then shuffles the list and shows its head as the
 * current question and its second entry as the upcoming one. A correct tap spins and shrinks its
 * tile away and advances, or ends the game when the list is empty; the score then combines
 * accuracy and completion time.
 */
using Standard.Util.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MathBuster2;

public class GameplayMode_Arcade : GameplayMode
{
    /// <summary>
    /// Upper bound used for addition, subtraction, division and squared or square-root questions at
    /// each difficulty; multiplication has its own bounds below.
    /// </summary>
    const int easyRangeAddSubDiv = 5;
    const int normalRangeAddSubDiv = 10;
    const int hardRangeAddSubDiv = 25;
    const int insaneRangeAddSubDiv = 50;

    const int multiplyRangeEasy = 5;
    const int multiplyRangeNormal = 10;
    const int multiplyRangeHard = 15;
    const int multiplyRangeInsane = 20;

    QuestionHelper nextQuestionHelper;

    public OTTextSprite NextQuestionTextSprite;

    Vector2 nextQuestionFinalPosition;
    Vector2 currentQuestionFinalPosition;
    
    protected override int rows { get { return 4; } }
    protected override int columns { get { return 5; } }

    protected override GlobalSingleton.GameMode mode
    {
        get { return GlobalSingleton.GameMode.Arcade; }
    }

    protected override float goldPercent
    {
        get { return 0.1f; }
    }

    protected override void Start()
    {
        // Setting Normal here means GetNewQuestionSet takes the Easy/Normal branch, not
        // Hard/Insane, for this mode.
        GlobalSingleton.Difficulty_ArcadeReverse = GlobalSingleton.Arcade_ReverseDifficulty.Normal;

        base.Start();

        currentQuestionFinalPosition = new Vector2(0.1f, 220f);
        nextQuestionFinalPosition = new Vector2(0.1f, 310f);

        // Must come before CreateBoardPieces, which reads QuestionList by tile index.
        GetNewQuestionSet();

        boardPieceSprites = new List<OTSprite>(columns * rows);
        CreateBoardPieces();

        // Shuffling after the tiles are labelled leaves each tile bound to its question while
        // randomising the order in which questions are asked.
        for (int i = 0; i < 10; i++)
        {
            QuestionList.Shuffle();
        }

        GetNewQuestionAndAnswer();
        HideTextUntilCountdownFinished();
    }

    protected override void CreateBoardPieces()
    {
        // This uses size as it stands on entry, before size is reassigned to the tile width below.
        var height = rows * (int)size.y;
        
        var heightOffset = (GlobalSingleton.DesignHeight / 2) - height - 300;
 
        var sidePadding = 0.1f; // As a percentage of the screen to edge
        var totalSideOffset = GlobalSingleton.DesignWidth * sidePadding;
        var gridCenterWidth = GlobalSingleton.DesignWidth - totalSideOffset;
        // For a design width of 600: side offset 60, usable width 540, gap 12 and tiles 108 wide.
        var eachOffsetX = totalSideOffset / columns;
        // Tile width is 90% of the design width split over the columns, so all five columns fit.
        var widthForEachPiece = gridCenterWidth / columns;

        size = new Vector2(widthForEachPiece, widthForEachPiece);

        for (int r = 0; r < rows; r++)
        {
            var yOffset = eachOffsetX * r;

            for (int c = 0; c < columns; c++)
            {
                var xOffset = eachOffsetX * c;

                var board = OT.CreateSprite("GameplayButton_Arcade");
                // Each tile's depth is lowered by twice its index, so no two tiles share a depth.
                board.depth = board.depth - (((r * columns) + c) * 2);
                board.size = size;
                // With the 600 example, column 0 centres at x -234 and column 4 at 246. y adds
                // xOffset as well as yOffset, so within a row each column sits one gap higher than
                // the one to its left.
                board.position = new Vector2(eachOffsetX + (size.x * c) + size.x / 2f + xOffset - GlobalSingleton.DesignWidth / 2, (size.y * r) + xOffset + yOffset + heightOffset);
                board.onInput += HandleInput;
                boardPieceSprites.Add(board);

                var piece = board.GetComponent<BoardPiece>();
                // Tile r,c takes question r*5+c, so QuestionList needs at least 20 entries here.
                piece.QuestionHelper = QuestionList[(r * columns) + c];

                var label = board.GetComponentInChildren<OTTextSprite>();
                label.text = piece.QuestionHelper.Answer.ToString();
            }
        }
    }

    public override void InitiateGameOver()
    {
        // Float division, e.g. 20 questions over 25 guesses gives 0.8; the clamp keeps the ratio
        // at most 1 when guesses are fewer than questions.
        accuracy = (float)totalQuestions / TotalGuesses;
        accuracy = Mathf.Clamp(accuracy, 0f, 1f);

        Debug.Log("Time: " + CompletionTime);
        SetScore(accuracy, CompletionTime);
        
        base.InitiateGameOver();
    }

    protected override void SetScore(float accuracy, float completionTime)
    {
        // Accuracy is worth up to 10000 and each second costs 5, e.g. 0.8 accuracy in 60 s gives
        // 8000 - 300 = 7700; slow games can go negative, and the cast truncates.
        score = (int)((10000f * accuracy) - (completionTime * 5f));
        GlobalSingleton.Score = new ArcadeScore(score, accuracy, completionTime);

        Debug.Log("Score set! " + score);
    }

    protected override void HandleInput(OTObject owner)
    {
        // Taps are ignored while paused, during the countdown or when the pause menu has input
        // disabled.
        if (!pauseMenu.IsPaused && !preGameCountdown.IsActive && pauseMenu.InputEnabled)
        {
            var piece = owner.GetComponent<BoardPiece>();
            DebugUtils.Assert(piece != null, "Failed to find board piece in GameplayMode_Arcade HandleInput");

            if (InputManager.IsTouchOrClickStarted(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                if (!piece.IsAnswered)
                {
                    // The match is by answer value, so any unanswered tile showing the current
                    // answer counts.
                    if (piece.QuestionHelper.Answer == this.CurrentAnswer)
                    {
                        HandleGeneralInput(piece, true);

                        if (QuestionList.Count > 0)
                        {
                            GetNewQuestionAndAnswer();
                        }
                        else
                        {
                            InitiateGameOver();
                        }

                        // The tile spins 120 degrees either way at random while shrinking to zero
                        // over 0.2 s; when the scale ends, DestroySprite on this object removes
                        // the sprite.
                        iTween.RotateTo(piece.Sprite.gameObject, iTween.Hash("time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "z", UnityEngine.Random.Range(0, 2) == 0 ? 120f : -120f));
                        iTween.ScaleTo(piece.Sprite.gameObject, iTween.Hash("time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "x", 0f, "y", 0f, "oncomplete", "DestroySprite", "oncompletetarget", gameObject, "oncompleteparams", piece.Sprite));
                    }
                    else
                    {
                        HandleGeneralInput(piece, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// iTween calls this by name through oncomplete, so renaming it breaks that link.
    /// </summary>
    void DestroySprite(OTSprite sprite)
    {
        OT.DestroyObject(sprite);
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void GetNewQuestionSet()
    {
        for (int i = 0; i < totalQuestions; i++)
        {
            // Half the questions, rounded down, use the first difficulty; e.g. with 20, indices
            // 0-9 are Easy and 10-19 Normal.
            var division = totalQuestions / 2;

            if (GlobalSingleton.Difficulty_ArcadeReverse == GlobalSingleton.Arcade_ReverseDifficulty.Insane)
            {
                if (i < division)
                {
                    QuestionList.Add(FindQuestionsAndAnswers(QuestionDifficulty.Hard, i));
                }
                else
                {
                    QuestionList.Add(FindQuestionsAndAnswers(QuestionDifficulty.Insane, i));
                }
            }
            else
            {
                if (i < division)
                {
                    QuestionList.Add(FindQuestionsAndAnswers(QuestionDifficulty.Easy, i));
                }
                else
                {
                    QuestionList.Add(FindQuestionsAndAnswers(QuestionDifficulty.Normal, i));
                }
            }
        }
    }

    public override void GetNewQuestionAndAnswer()
    {
        // On the first call, and whenever two or more questions remain, the upcoming question is
        // the second list entry, so the first call needs at least two questions.
        if (nextQuestionHelper == null)
        {
            nextQuestionHelper = QuestionList[1];
        }
        else if (QuestionList.Count <= 1)
        {
            // With one question left there is no next question, and nextQuestionHelper is null.
            nextQuestionHelper = null;
        }
        else
        {
            nextQuestionHelper = QuestionList[1];
        }

        CurrentQuestionString = GetQuestionString(QuestionList[0]);
        CurrentQuestionTextSprite.text = CurrentQuestionString;

        NextQuestionString = GetQuestionString(nextQuestionHelper);
        NextQuestionTextSprite.text = NextQuestionString;

        // HandleInput compares each tapped tile's answer against this value.
        CurrentAnswer = QuestionList[0].Answer;

        // MoveFrom and ScaleFrom start the current question at the upcoming question's spot and
        // half size and tween it into place over 0.25 s, while the upcoming text grows from a
        // tenth of its size.
        iTween.MoveFrom(CurrentQuestionTextSprite.gameObject, iTween.Hash("time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "x", nextQuestionFinalPosition.x, "y", nextQuestionFinalPosition.y));
        iTween.ScaleFrom(CurrentQuestionTextSprite.gameObject, iTween.Hash("time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "x", 0.5f, "y", 0.5f));
        iTween.ScaleFrom(NextQuestionTextSprite.gameObject, iTween.Hash("time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "x", 0.1f, "y", 0.1f));
    }

    QuestionHelper FindQuestionsAndAnswers(QuestionDifficulty difficulty, int index)
    {
        // totalQuestions must be at least 4, otherwise the modulo below divides by zero. The
        // remainder picks the operation: 0 addition, 1 subtraction, 2 multiplication, 3 division,
        // higher values squared or square root; e.g. with 20 questions division is 5, and index 7
        // gives remainder 2, a multiplication.
        var division = totalQuestions / 4;
        
        switch(difficulty)
        {
            // default also lands here, so an unlisted difficulty generates Easy questions.
            case QuestionDifficulty.Easy:
            default:
                if (index % division < 1)
                {
                    return FindAddition(0, easyRangeAddSubDiv);
                }
                else if (index % division < 2)
                {
                    return FindSubtraction(0, easyRangeAddSubDiv);
                }
                else if (index % division < 3)
                {
                    return FindMultiplication(1, multiplyRangeEasy);
                }
                else if (index % division < 4)
                {
                    return FindDivision(1, easyRangeAddSubDiv);
                }
                // Easy and Hard end on squared questions, Normal and Insane on square roots.
                return FindSquared(1, easyRangeAddSubDiv);
            
            case QuestionDifficulty.Normal:
                if (index % division < 1)
                {
                    return FindAddition(0, normalRangeAddSubDiv);
                }
                else if (index % division < 2)
                {
                    return FindSubtraction(0, normalRangeAddSubDiv);
                }
                else if (index % division < 3)
                {
                    return FindMultiplication(1, multiplyRangeNormal);
                }
                else if (index % division < 4)
                {
                    return FindDivision(1, normalRangeAddSubDiv);
                }
                return FindSquareRoot(1, normalRangeAddSubDiv);

            case QuestionDifficulty.Hard:
                if (index % division < 1)
                {
                    return FindAddition(0, hardRangeAddSubDiv);
                }
                else if (index % division < 2)
                {
                    return FindSubtraction(0, hardRangeAddSubDiv);
                }
                else if (index % division < 3)
                {
                    return FindMultiplication(1, multiplyRangeHard);
                }
                else if (index % division < 4)
                {
                    return FindDivision(1, hardRangeAddSubDiv);
                }
                return FindSquared(1, hardRangeAddSubDiv);

            case QuestionDifficulty.Insane:
                if (index % division < 1)
                {
                    return FindAddition(0, insaneRangeAddSubDiv);
                }
                else if (index % division < 2)
                {
                    return FindSubtraction(0, insaneRangeAddSubDiv);
                }
                else if (index % division < 3)
                {
                    return FindMultiplication(1, multiplyRangeInsane);
                }
                else if (index % division < 4)
                {
                    return FindDivision(1, insaneRangeAddSubDiv);
                }
                return FindSquareRoot(1, insaneRangeAddSubDiv);
        }
    }

    enum QuestionDifficulty
    {
        Easy, // 0 - 5
        Normal, // 0 - 10
        Hard, // 0 - 25
        Insane, // 0 - 50
    }
}
