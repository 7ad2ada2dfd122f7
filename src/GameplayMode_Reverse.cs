/*
 * Runs a reverse round on a 4x4 board: each tile shows one number, and the prompt shows a target
 * together with its operation. Start generates the numbers and binds tiles to them, and
 * GetNewQuestionAndAnswer builds each target by passing two different QuestionList entries to
 * GetQuestionString. Taps select or deselect tiles, keeping selectedAnswersText and the running
 * float total selectedAnswersTotal in step under currentQuestionSign. CheckForCorrectAnswer runs
 * after each selection and after each deselection that leaves tiles selected. When the total
 * equals the target, the selected tiles and their entries are removed and a new target is drawn,
 * until the list empties and the score is set from time and moves.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GameplayMode_Reverse : GameplayMode
{
    /// <summary>
    /// Upper bounds per difficulty for Add, Sub and Div tile numbers, with Mul bounds below; every
    /// tile number here starts at 1.
    /// </summary>
    private const int easyRangeAddSubDiv = 5;
    private const int normalRangeAddSubDiv = 10;
    private const int hardRangeAddSubDiv = 25;
    private const int insaneRangeAddSubDiv = 50;

    private const int multiplyRangeEasy = 5;
    private const int multiplyRangeNormal = 10;
    private const int multiplyRangeHard = 15;
    private const int multiplyRangeInsane = 20;

    /// <summary>
    /// Number of tiles currently selected. Each newly selected tile records it as its
    /// SelectionIndex, and deselecting when it is 1 or less clears the whole equation instead of
    /// editing it.
    /// </summary>
    private int totalPiecesSelected;

    /// <summary>
    /// Equation text and its "=" total; both are written on every selection, so they must be
    /// assigned before the first tap.
    /// </summary>
    public OTTextSprite selectedAnswersText = null;
    public OTTextSprite selectedAnswersTotalText = null;

    /// <summary>
    /// Operation of the current target. It is set only when a target is built from two entries, so
    /// with one entry left the previous target's operation still drives the equation text.
    /// </summary>
    private MathBuster2.Sign currentQuestionSign;
    private int GamesPlayed;

    /// <summary>
    /// BoardPiece of each tile, in the same order as boardPieceSprites; a tile answered through an
    /// equation is removed from both lists.
    /// </summary>
    private List<BoardPiece> boardPieces;
    /// <summary>
    /// Held as a float so division can give fractions; compared exactly with CurrentAnswer.
    /// </summary>
    private float selectedAnswersTotal;

    protected override int rows
    {
        get { return 4; }
    }

    protected override int columns
    {
        get { return 4; }
    }

    protected override GlobalSingleton.GameMode mode
    {
        get { return GlobalSingleton.GameMode.Reverse; }
    }

    protected override float goldPercent
    {
        get { return 0.1f; }
    }

    protected override void Start()
    {
        base.Start();
        // Replaces the stored difficulty with Normal on every start, so GetNewQuestionSet takes
        // the non-Insane path with levels 0 and 1.
        GlobalSingleton.Difficulty_ArcadeReverse =
            GlobalSingleton.Arcade_ReverseDifficulty.Normal; //FOR TESTING PURPOSES
        // Created with capacity totalQuestions before CreateBoardPieces fills it.
        boardPieces = new List<BoardPiece>(totalQuestions);

        // get questions
        GetNewQuestionSet();

        // draw board;
        boardPieceSprites = new List<OTSprite>(columns*rows);

        // Tiles are bound to QuestionList entries by index before the shuffle;
        // CheckForCorrectAnswer later finds each tile's entry by its Question value, not by its
        // position.
        CreateBoardPieces();

        // shuffle questions for variance
        for (var i = 0; i < 10; i++)
            GameplayMode.QuestionList.Shuffle();

        GetNewQuestionAndAnswer();
        HideTextUntilCountdownFinished();
    }

    /// <summary>
    /// Ignores taps while paused, during the countdown, while input is disabled, for anything other
    /// than a started tap or left click, and on answered tiles. An unselected tile is tinted yellow
    /// and appended to the equation: with sign Sub, tapping 9 and then 4 gives the text "9 - 4" and
    /// the total 5. A selected tile is tinted gray and taken back out.
    /// </summary>
    protected override void HandleInput(OTObject owner)
    {
        if (pauseMenu.IsPaused || preGameCountdown.IsActive || !pauseMenu.InputEnabled) return;
        if (!InputManager.IsTouchOrClickStarted(InputManager.Button.MouseLeftClickOrMobileTap))
            return;

        var piece = owner.GetComponent<BoardPiece>();
        DebugUtils.Assert(piece != null, "Failed to find board piece in GameplayMode_Arcade HandleInput");

        if (!piece.IsAnswered)
        {
            if (!piece.IsSelected)
            {
                piece.IsSelected = true;
                piece.Sprite.tintColor = Color.yellow;
                totalPiecesSelected++;
                piece.SelectionIndex = totalPiecesSelected;
                // Empty text marks the first term, which sets the total directly instead of
                // applying the operation; ResetSelectedAnswers empties the text so that the next
                // tap starts a new equation.
                if (string.IsNullOrEmpty(selectedAnswersText.text))
                {
                    selectedAnswersText.text = piece.QuestionHelper.Answer.ToString();
                    selectedAnswersTotal = piece.QuestionHelper.Answer;
                    SetTotalAnswerText();
                }
                else
                {
                    // A sign outside these four cases adds nothing to the text or the total,
                    // though the tile stays selected.
                    switch (currentQuestionSign)
                    {
                        case MathBuster2.Sign.Add:
                            selectedAnswersText.text += (" + " + piece.QuestionHelper.Answer);
                            selectedAnswersTotal += piece.QuestionHelper.Answer;
                            SetTotalAnswerText();
                            break;
                        case MathBuster2.Sign.Mul:
                            selectedAnswersText.text += (" x " + piece.QuestionHelper.Answer);
                            selectedAnswersTotal *= piece.QuestionHelper.Answer;
                            SetTotalAnswerText();
                            break;
                        case MathBuster2.Sign.Sub:
                            selectedAnswersText.text += (" - " + piece.QuestionHelper.Answer);
                            selectedAnswersTotal -= piece.QuestionHelper.Answer;
                            SetTotalAnswerText();
                            break;
                        case MathBuster2.Sign.Div:
                            selectedAnswersText.text += (" / " + piece.QuestionHelper.Answer);
                            if (piece.QuestionHelper.Answer == 0) //can't divide by 0
                            {
                                selectedAnswersTotal = 0;
                            }
                            else
                            {
                                selectedAnswersTotal /= piece.QuestionHelper.Answer;
                            }
                            SetTotalAnswerText();
                            break;
                    }
                }
                CheckForCorrectAnswer();
            }
            else
            {
                piece.Sprite.tintColor = Color.gray;
                piece.ResetReverseModeVariables();

                // With one or no tile selected, deselecting clears the text, total and count
                // outright, and the answer check is skipped.
                if (totalPiecesSelected <= 1)
                {
                    ResetSelectedAnswers();
                }
                else
                {
                    DeselectPieceAndUpdateEquation(piece);
                }

            }

        }

    }

    /// <summary>
    /// Removes a tile's term from the equation text, updates the total, lowers the count and then
    /// checks the answer again. Add and Mul undo the tile's value directly: with "6 x 2 x 3" at 36,
    /// removing 2 leaves "6 x 3" and 18.
    /// </summary>
    private void DeselectPieceAndUpdateEquation(BoardPiece b)
    {
        var index = 0;
        var textToRemove = "";
        // Removing a tile's text goes by its rendered value: the last whole " op value" term is
        // removed, so with duplicate values it may not be this tile's own text.
        switch (currentQuestionSign)
        {
            case MathBuster2.Sign.Add:
                textToRemove = " + " + b.QuestionHelper.Answer;
                selectedAnswersTotal -= b.QuestionHelper.Answer;
                break;
            case MathBuster2.Sign.Mul:
                textToRemove = " x " + b.QuestionHelper.Answer;
                selectedAnswersTotal /= b.QuestionHelper.Answer;
                break;
            case MathBuster2.Sign.Sub:
                textToRemove = " - " + b.QuestionHelper.Answer;
                break;
            case MathBuster2.Sign.Div:
                textToRemove = " / " + b.QuestionHelper.Answer;
                // For subtraction and division the total is not undone step by step. It is
                // rebuilt from the remaining text below.
                break;
            default:
                textToRemove = " + " + b.QuestionHelper.Answer;
                selectedAnswersTotal -= b.QuestionHelper.Answer;
                break;
        }

        // A space is appended to both the text and the term so that only whole numbers match.
        // Removing " + 4" finds nothing in "9 + 45 ", while in "9 + 4 + 45 " it matches at index
        // 1. No match means the tile's value appears only as the leading term.
        index = (selectedAnswersText.text + " ").LastIndexOf(textToRemove + " ");
        if (index == -1)
        {
            // Falls back to removing "value op " from position 0: deselecting 9 from "9 + 4"
            // removes "9 + " and leaves "4".
            RemoveFirstPartOfEquation(b, ref index, ref textToRemove, currentQuestionSign);
        }
        selectedAnswersText.text = selectedAnswersText.text.Remove(index, textToRemove.Length);

        if (currentQuestionSign == MathBuster2.Sign.Div || currentQuestionSign == MathBuster2.Sign.Sub)
        {
            // Parses the remaining "a / b / c" or "a - b - c" text back to integers and divides or
            // subtracts left to right. A zero term is not skipped here, so with float division it
            // gives infinity or NaN.
            var text = selectedAnswersText.text.Replace(" ", string.Empty);
            // For example, with "9 - 4 - 2" and the 9 removed, the text "4 - 2" becomes "4-2",
            // splits into 4 and 2, and the total is rebuilt as 2.
            var numberStringList = text.Split(currentQuestionSign == MathBuster2.Sign.Div ? '/' : '-');
            var numberList = new int[numberStringList.Length];
            for (var i = 0; i < numberStringList.Length; i++)
            {
                numberList[i] = int.Parse(numberStringList[i]);
            }

            selectedAnswersTotal = numberList[0];
            for (var i = 1; i < numberList.Length; i++)
            {
                if (currentQuestionSign == MathBuster2.Sign.Div)
                {
                    selectedAnswersTotal /= numberList[i];
                }
                else
                {
                    selectedAnswersTotal -= numberList[i];
                }
            }
        }
        SetTotalAnswerText();
        totalPiecesSelected--;
        // The check runs last, so a removal that brings the total to the target clears the
        // selected tiles.
        CheckForCorrectAnswer();
    }

    /// <summary>
    /// Sets index to 0 and the term to the tile's value followed by the operation text, which
    /// removes the leading term; a sign outside the four cases leaves textToRemove as the caller
    /// set it.
    /// </summary>
    private static void RemoveFirstPartOfEquation(BoardPiece b, ref int index, ref string textToRemove, MathBuster2.Sign sign)
    {
        index = 0;
        switch (sign)
        {
            case MathBuster2.Sign.Add:
                textToRemove = b.QuestionHelper.Answer + " + ";
                break;
            case MathBuster2.Sign.Sub:
                textToRemove = b.QuestionHelper.Answer + " - ";
                break;
            case MathBuster2.Sign.Mul:
                textToRemove = b.QuestionHelper.Answer + " * ";
                break;
            case MathBuster2.Sign.Div:
                textToRemove = b.QuestionHelper.Answer + " / ";
                break;
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Uses the same layout as the other grid modes: 10% of DesignWidth is split into columns + 1
    /// gaps, the tiles are square, and odd columns are raised by one gap. Each tile also records
    /// its row-major index, and its BoardPiece is kept in boardPieces for the answer checks.
    /// </summary>
    protected override void CreateBoardPieces()
    {
        var gridLeftRightPadding = 0.1f;
        var gridLeftRightWidth = GlobalSingleton.DesignWidth*gridLeftRightPadding;
        var gridCenterWidth = GlobalSingleton.DesignWidth - gridLeftRightWidth;
        var spaceBetweenEachPiece = gridLeftRightWidth/(columns + 1);
        var widthOfEachPiece = gridCenterWidth/columns;
        size = new Vector2(widthOfEachPiece, widthOfEachPiece);

        for (var y = 0; y < rows; y++)
        {
            var heightBetweenPiece = spaceBetweenEachPiece*y;
            for (var x = 0; x < columns; x++)
            {
                var widthBetweenPiece = spaceBetweenEachPiece * x;
                var widthMod = spaceBetweenEachPiece * (x % 2); //create a wave look

                var sprite = OT.CreateSprite("GameplayButton_Arcade");
                sprite.size = size;
                var positionX = -(GlobalSingleton.DesignWidth / 2) + size.x / 2 + (size.x * x) + widthBetweenPiece + spaceBetweenEachPiece;
                var positionY = -(GlobalSingleton.DesignHeight / 2) + size.y / 2 + (size.y * y) + widthMod + heightBetweenPiece + spaceBetweenEachPiece;

                sprite.position = new Vector2(positionX, positionY);
                sprite.onInput += HandleInput;
                boardPieceSprites.Add(sprite);

                var pieceComponent = sprite.GetComponent<BoardPiece>();
                pieceComponent.QuestionHelper = QuestionList[(y * columns) + x];
                pieceComponent.Index = (y * columns) + x;
                boardPieces.Add(pieceComponent);
                var pieceTextSprite = sprite.GetComponentInChildren<OTTextSprite>();
                pieceTextSprite.text = pieceComponent.QuestionHelper.Answer.ToString();
            }
        }
    }

    /// <summary>
    /// Clears the equation first so that the next tap starts a new one. It draws a random index and
    /// then redraws a second until the two differ, which needs at least two entries to finish; with
    /// exactly one entry left, that number alone becomes the target.
    /// </summary>
    public override void GetNewQuestionAndAnswer()
    {
        ResetSelectedAnswers();

        var questionIndex1 = UnityEngine.Random.Range(0, GameplayMode.QuestionList.Count);
        MathBuster2.QuestionHelper question1 = GameplayMode.QuestionList[questionIndex1];

        if (QuestionList.Count != 1)
        {
            int questionIndex2;
            do
            {
                questionIndex2 = UnityEngine.Random.Range(0, GameplayMode.QuestionList.Count);
            } while (questionIndex2 == questionIndex1);

            MathBuster2.QuestionHelper question2 = GameplayMode.QuestionList[questionIndex2];

            CurrentQuestionString = GetQuestionString(question1, question2);
        }
        else if (QuestionList.Count == 1)
        {
            CurrentQuestionString = GetQuestionString(question1, null);
        }
        CurrentQuestionTextSprite.text = CurrentQuestionString;
    }

    /// <summary>
    /// Counts the game, sets the score from CompletionTime and TotalGuesses, and then hands over to
    /// the base.
    /// </summary>
    public override void InitiateGameOver()
    {
        GamesPlayed++;
        SetScore(CompletionTime, TotalGuesses);
        base.InitiateGameOver();
    }

    /// <summary>
    /// The first half of the questions use the easier of two difficulty levels and the rest use the
    /// harder one: Insane uses levels 2 and 3, and every other setting uses 0 and 1. With 16
    /// questions, indexes 0-7 get level 0 and indexes 8-15 get level 1.
    /// </summary>
    protected override void GetNewQuestionSet()
    {
        for (var i = 0; i < totalQuestions; i++)
        {
            var halfQuestions = totalQuestions/2;
            if (GlobalSingleton.Difficulty_ArcadeReverse == GlobalSingleton.Arcade_ReverseDifficulty.Insane)
            {
                if (i < halfQuestions)
                {
                    GameplayMode.QuestionList.Add(FindQuestionsAndAnswers(2, i));
                }
                else
                {
                    GameplayMode.QuestionList.Add(FindQuestionsAndAnswers(3, i));
                }
            }
            else
            {
                if (i < halfQuestions)
                {
                    GameplayMode.QuestionList.Add(FindQuestionsAndAnswers(0, i));
                }
                else
                {
                    GameplayMode.QuestionList.Add(FindQuestionsAndAnswers(1, i));
                }
            }
        }
    }

    /// <summary>
    /// Each Find override returns one tile number in lowRange..highRange inclusive, because
    /// Random.Range with int bounds excludes its upper bound. The number is stored as the Question
    /// (value, 0) and as the Answer, and is tagged with the sign that later sets the target's
    /// operation.
    /// </summary>
    protected override MathBuster2.QuestionHelper FindAddition(int lowRange, int highRange)
    {
        var randomResult = UnityEngine.Random.Range(lowRange, highRange + 1);
        return new MathBuster2.QuestionHelper(new Vector2(randomResult, 0), MathBuster2.Sign.Add, randomResult);
    }

    protected override MathBuster2.QuestionHelper FindMultiplication(int lowRange, int highRange)
    {
        var randomResult = UnityEngine.Random.Range(lowRange, highRange + 1);
        return new MathBuster2.QuestionHelper(new Vector2(randomResult, 0), MathBuster2.Sign.Mul, randomResult);
    }

    protected override MathBuster2.QuestionHelper FindSubtraction(int lowRange, int highRange)
    {
        var randomResult = UnityEngine.Random.Range(lowRange, highRange + 1);
        return new MathBuster2.QuestionHelper(new Vector2(randomResult, 0), MathBuster2.Sign.Sub, randomResult);
    }

    protected override MathBuster2.QuestionHelper FindDivision(int lowRange, int highRange)
    {
        var randomResult = UnityEngine.Random.Range(lowRange, highRange + 1);
        return new MathBuster2.QuestionHelper(new Vector2(randomResult, 0), MathBuster2.Sign.Div, randomResult);
    }

    /// <summary>
    /// Builds the target from two numbers using question1's sign, switching the sign where the
    /// result would be negative or not a whole quotient, and sets CurrentAnswer and
    /// currentQuestionSign to match. With one number it returns that number as the target and
    /// leaves currentQuestionSign unchanged. A Div taken from question1 is kept only when question2
    /// is non-zero and divides question1 evenly, so 8 and 4 give "2 (DIVIDE)".
    /// </summary>
    private string GetQuestionString(MathBuster2.QuestionHelper question1, MathBuster2.QuestionHelper question2)
    {
        //only 1 question, just return it's answer
        if (question2 == null)
        {
            CurrentAnswer = question1.Answer;
            return question1.Answer.ToString();
        }
        var questionString = "";

        var randomSign = question1.Sign;
        if (randomSign == MathBuster2.Sign.Sub)
        {
            //ensure no negative results
            if (question1.Answer - question2.Answer < 0)
            {
                if (question1.Answer%question2.Answer != 0)
                {
                    do
                    {
                        randomSign = (MathBuster2.Sign) UnityEngine.Random.Range(0, 3);
                    } while (randomSign == MathBuster2.Sign.Sub);
                }
                else
                {
                    do
                    {
                        randomSign = (MathBuster2.Sign) UnityEngine.Random.Range(0, 4);
                    } while (randomSign == MathBuster2.Sign.Sub);
                }
            }
        }
        else if (randomSign == MathBuster2.Sign.Div)
        {
            // Div is replaced when question2 is 0 or leaves a remainder. For example, 7 and 3 (7 %
            // 3 = 1) redraw from the first three enum values, while 2 and 6 take the branch below.
            if (question2.Answer == 0 || question1.Answer%question2.Answer != 0) //can't divide by 0 or won't be remainder
            {
                // When the first value is smaller, only Add or Mul can be picked, so the result is
                // not negative.
                if (question1.Answer - question2.Answer < 0)
                {
                    randomSign = (MathBuster2.Sign) (UnityEngine.Random.Range(0, 2)*2);
                }
                else
                {
                    randomSign = (MathBuster2.Sign) UnityEngine.Random.Range(0, 3);
                }
            }
        }

        // Any sign without its own case falls to default and builds an Add target.
        switch (randomSign)
        {
            case MathBuster2.Sign.Add:
                questionString = (question1.Answer + question2.Answer) + " (ADD)";
                CurrentAnswer = question1.Answer + question2.Answer;
                break;

            case MathBuster2.Sign.Mul:
                questionString = (question1.Answer*question2.Answer) + " (MULTIPLY)";
                CurrentAnswer = question1.Answer*question2.Answer;
                break;


            case MathBuster2.Sign.Sub:
                questionString = (question1.Answer - question2.Answer) + " (SUBTRACT)";
                CurrentAnswer = question1.Answer - question2.Answer;
                break;


            case MathBuster2.Sign.Div:
                questionString = (question1.Answer/question2.Answer) + " (DIVIDE)";
                CurrentAnswer = question1.Answer/question2.Answer;
                break;

            default:
                questionString = (question1.Answer + question2.Answer) + " (ADD)";
                CurrentAnswer = question1.Answer + question2.Answer;
                break;
        }
        currentQuestionSign = randomSign;
        return questionString;
    }

    /// <summary>
    /// Clears only the equation display, the total and the count; tiles keep their IsSelected flag
    /// and their tint.
    /// </summary>
    private void ResetSelectedAnswers()
    {
        selectedAnswersText.text = string.Empty;
        selectedAnswersTotal = 0;
        selectedAnswersTotalText.text = string.Empty;
        totalPiecesSelected = 0;
    }

    /// <summary>
    /// Subtracts time multiplied by moves from 10000: 60 seconds and 8 moves give 10000 - 480 =
    /// 9520.
    /// </summary>
    private void SetScore(float gameTimer, int totalMoves)
    {
        score = (int) (10000 - (gameTimer*totalMoves));
        GlobalSingleton.Score = new ReverseScore(score, totalMoves, gameTimer);
        Debug.Log("Score set! " + score);
    }

    /// <summary>
    /// Shows the float total after "=", so a division such as 5 / 2 shows "=2.5".
    /// </summary>
    private void SetTotalAnswerText()
    {
        selectedAnswersTotalText.text = "=" + selectedAnswersTotal;
    }

    /// <summary>
    /// Does nothing unless the float total exactly equals CurrentAnswer. On a match, every
    /// selected, unanswered tile is marked answered, dropped from boardPieceSprites, has its
    /// QuestionList entry removed and spins and shrinks away, with DestroySprite sent by name when
    /// it finishes. It then counts one move, plays the sound, may trigger the extra-question
    /// powerup, and draws the next target or ends the game.
    /// </summary>
    private void CheckForCorrectAnswer()
    {
        if (selectedAnswersTotal == CurrentAnswer)
        {
            var boardPiecesToRemove = new List<BoardPiece>();

            foreach (var b in boardPieces)
            {
                Debug.Log("Piece sign: " + b.QuestionHelper.Sign);

                if (b.IsAnswered || !b.IsSelected) continue;

                // pieces can't be removed from boardPieces inside the foreach,
                // so they are collected here and removed afterwards
                b.IsAnswered = true;
                boardPieceSprites.Remove(b.Sprite);
                boardPiecesToRemove.Add(b);

                var index = -1;
                var appliedValue = false;
                // Takes the first entry with an equal Question vector, so two tiles showing the
                // same number each remove one equal entry rather than necessarily their own.
                foreach (var q in QuestionList)
                {
                    if (q.Question == b.QuestionHelper.Question)
                    {
                        index = QuestionList.IndexOf(q);
                        appliedValue = true;
                        break;
                    }
                }
                if (!appliedValue)
                {
                    Debug.Log("Coundn't find question matching piece: " + b.QuestionHelper.Question + " sign: " + b.QuestionHelper.Sign, b);
                    foreach (var q in QuestionList)
                    {
                        Debug.LogWarning("Question: " + q.Question + " Sign: " + q.Sign);
                    }
                }
                QuestionList.RemoveAt(index);

                iTween.RotateTo(b.Sprite.gameObject,
                iTween.Hash("time", 0.2f,
                    "z", UnityEngine.Random.Range(0, 2) == 0 ? 120f : -120f,
                    "easetype", iTween.EaseType.easeInQuad));

                iTween.ScaleTo(b.Sprite.gameObject,
                    iTween.Hash("time", 0.2f,
                        "x", 0f,
                        "y", 0f,
                        "easetype", iTween.EaseType.easeInQuad,
                        "oncomplete", "DestroySprite",
                        "oncompletetarget", gameObject,
                        "oncompleteparams", b.Sprite));
            }

            // Tiles are removed from boardPieces here because the list was being iterated above;
            // the fast streak timer is advanced once per removed tile.
            foreach (var b in boardPiecesToRemove)
            {
                boardPieces.Remove(b);
                experienceManager.EnableOrIncreaseFastStreakTimer();
            }
    
            // TotalGuesses goes up by one for each completed equation, and SetScore later
            // multiplies the time by it.
            TotalGuesses++;
            if (SingletonBehavior<IAudioManager>.Instance.audioEnabled)
            {
                SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
            }

            // The powerup roll happens only when questions remain after this equation's entries
            // are removed, and before GetNewQuestionAndAnswer, so the next target is drawn from
            // the list without any entry the powerup removes.
            if (EnumExtensions.Has(GlobalSingleton.EnabledPowerups, GlobalSingleton.Powerups.ExtraQuestionChance) && QuestionList.Count > 0)
            {
                CheckForExtraQuestionPowerupTrigger();
            } 
             
            Debug.Log("BP left: " + boardPieces.Count);
            Debug.Log("Q's left: " + QuestionList.Count);

            if (QuestionList.Count > 0)
            {
                GetNewQuestionAndAnswer();
            }
            else
            {
                InitiateGameOver();
            }
            
        }
    }

    /// <summary>
    /// Random.Range(0, 100) gives 0..99 and the test uses &lt;=, so a chance of 10 succeeds on 11
    /// of the 100 values. On success only the first unanswered tile in boardPieces is handled. If
    /// some entry has that tile's Answer, the tile is marked answered, the entry is removed and the
    /// tile is taken out of boardPieces. In either case the tile is animated away.
    /// </summary>
    private void CheckForExtraQuestionPowerupTrigger()
    {
        var randomNum = UnityEngine.Random.Range(0, 100);
        if (randomNum <= GameplayMode.ExtraQuestionAnsweredPowerupChance)
        {
            Debug.Log("Extra piece answered");
            BoardPiece pieceAnsweredWithPowerup = null;
            foreach (var piece in boardPieces)
            {
                if (!piece.IsAnswered)
                {
                    MathBuster2.QuestionHelper questionToRemove = null;
                    foreach (var question in GameplayMode.QuestionList)
                    {
                        if (piece.QuestionHelper.Answer == question.Answer)
                        {
                            pieceAnsweredWithPowerup = piece;
                            piece.IsAnswered = true;
                            questionToRemove = question;
                            break;
                        }
                    }
                    GameplayMode.QuestionList.Remove(questionToRemove);

                    iTween.RotateTo(piece.Sprite.gameObject, 
                        iTween.Hash(
                            "time", 0.2f, 
                            "easetype", iTween.EaseType.easeInQuad,
                            "z", UnityEngine.Random.Range(0, 2) == 0 ? 120f : -120f
                            )
                    );

                    iTween.ScaleTo(piece.Sprite.gameObject,
                        iTween.Hash(
                            "time", 0.2f,
                            "easetype", iTween.EaseType.easeInQuad,
                            "x", 0f,
                            "y", 0f,
                            "oncomplete", "RemoveBoardPiece",
                            "oncompleteparams", piece.Sprite,
                            "oncompletetarget", gameObject
                            )
                    );
                    break;
                }
            }
            boardPieces.Remove(pieceAnsweredWithPowerup);
        }
    }

    /// <summary>
    /// Called by iTween, by name, when a shrink animation completes; nothing in this class calls it
    /// directly.
    /// </summary>
    private void DestroySprite(OTSprite sprite)
    {
        OT.DestroyObject(sprite);
    }

    /// <summary>
    /// Picks the operation from index % (totalQuestions / 4): a remainder of 0 gives Add, 1 gives
    /// Sub, 2 gives Mul and anything higher gives Div. With 16 questions the signs repeat Add, Sub,
    /// Mul, Div, so index 7 is Div. Fewer than 4 questions makes the divisor 0, and the modulo
    /// throws DivideByZeroException. An unknown level falls back to Easy.
    /// </summary>
    private MathBuster2.QuestionHelper FindQuestionsAndAnswers(int difficulty, int index)
    {
        var questionDivisor = 4;
        var questionsPerSign = totalQuestions/questionDivisor;

        switch (difficulty)
        {
            case 0: //Easy
            default:
                if (index%questionsPerSign < 1)
                {
                    return FindAddition(1, easyRangeAddSubDiv);
                }
                if (index%questionsPerSign < 2)
                {
                    return FindSubtraction(1, easyRangeAddSubDiv);
                }
                if (index%questionsPerSign < 3)
                {
                    return FindMultiplication(1, multiplyRangeEasy);
                }
                return FindDivision(1, easyRangeAddSubDiv);

            case 1: //Normal
                if (index%questionsPerSign < 1)
                {
                    return FindAddition(1, normalRangeAddSubDiv);
                }
                if (index%questionsPerSign < 2)
                {
                    return FindSubtraction(1, normalRangeAddSubDiv);
                }
                if (index%questionsPerSign < 3)
                {
                    return FindMultiplication(1, multiplyRangeNormal);
                }
                return FindDivision(1, normalRangeAddSubDiv);

            case 2: //Hard

                if (index%questionsPerSign < 1)
                {
                    return FindAddition(1, hardRangeAddSubDiv);
                }
                if (index%questionsPerSign < 2)
                {
                    return FindSubtraction(1, hardRangeAddSubDiv);
                }
                if (index%questionsPerSign < 3)
                {
                    return FindMultiplication(1, multiplyRangeHard);
                }
                return FindDivision(1, hardRangeAddSubDiv);

            case 3: //Insane

                if (index%questionsPerSign < 1)
                {
                    return FindAddition(1, insaneRangeAddSubDiv);
                }
                if (index%questionsPerSign < 2)
                {
                    return FindSubtraction(1, insaneRangeAddSubDiv);
                }
                if (index%questionsPerSign < 3)
                {
                    return FindMultiplication(1, multiplyRangeInsane);
                }
                return FindDivision(1, insaneRangeAddSubDiv);
        }
    }
}
