/*
 * Runs the Flipped round: a 4x4 grid of answer tiles against a countdown clock starting at 30
 * seconds. Each correct tap removes the current question, adds 0.75 s, turns the tile edge-on,
 * then gives it a fresh question of the same operation with a wider range and appends that
 * question to the list, so the board keeps refilling; a wrong tap costs 4 s. Update recomputes the
 * remaining time each frame and ends the game when it reaches zero. The final score sums a
 * fast-streak bonus, accuracy and time played.
 */
using MathBuster2;
using MathBuster2.VME;
using Standard.Util.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameplayMode_Flipped : GameplayMode
{
    /// <summary>
    /// Seconds on the clock when play begins; correct and wrong taps move it by the two values
    /// below.
    /// </summary>
    const float timerStart = 30f;
    const float timeForCorrectAnswer = 0.75f;
    const float timeForIncorrectAnswer = 4f;
    const int perAnswerFastStreakBonus = 7;
    const int additionRangeDefault = 3;
    const int subtractionRangeDefault = 3;
    const int multiplicationRangeDefault = 3;
    const int divisionRangeDefault = 3;
    const int squaredRangeDefault = 3;
    /// <summary>
    /// Each operation's range starts at 3 and grows by 2 every time a tile of that operation is
    /// answered.
    /// </summary>
    const int squareRootRangeDefault = 3;

    protected override int rows { get { return 4; } }
    protected override int columns { get { return 4; } }
    public OTTextSprite NextQuestionTextSprite;

    Vector2 nextQuestionFinalPosition;
    Vector2 currentQuestionFinalPosition;

    QuestionHelper nextQuestionHelper;
    public OTTextSprite TimerSprite;
    float completionTime;
    string nextQuestion;

    protected override GlobalSingleton.GameMode mode
    {
        get { return GlobalSingleton.GameMode.Flipped; }
    }

    protected override float goldPercent
    {
        get { return 0.15f; }
    }

    int currentAdditionRange;
    int currentSubtractionRange;
    int currentMultiplicationRange;
    int currentDivisionRange;
    int currentSquaredRange;
    int currentSquareRootRange;
    
    float timePlayed;
    int correctGuesses;
    /// <summary>
    /// Running total of time won and lost, added to the base countdown each frame.
    /// </summary>
    float timeBonusOrPenalty;
    /// <summary>
    /// Accumulated bonus from correct answers, scaled by the fast streak at each answer.
    /// </summary>
    int fastStreakBonus;

    /// <summary>
    /// In this mode the value is the time left on the clock, not the time taken.
    /// </summary>
    public override float CompletionTime
    {
        get { return completionTime; }
        set { completionTime = value; }
    }

    protected override void Start()
    {
        base.Start();

        currentAdditionRange = additionRangeDefault;
        currentSubtractionRange = subtractionRangeDefault;
        currentMultiplicationRange = multiplicationRangeDefault;
        currentDivisionRange = divisionRangeDefault;
        currentSquaredRange = squaredRangeDefault;
        currentSquareRootRange = squareRootRangeDefault;

        // Cleared so the set built below starts from an empty list.
        QuestionList.Clear();

        // Pooling with four pre-made copies of each popup lets time popups be reused rather than
        // created anew on each answer.
        OT.objectPooling = true; // for time popups
        OT.PreFabricate("TimeIncreased", 4);
        OT.PreFabricate("TimeDecreased", 4);

        completionTime = timerStart;
        currentQuestionFinalPosition = new Vector2(0.1f, 220f);
        nextQuestionFinalPosition = new Vector2(0.1f, 310f);

        GetNewQuestionSet();

        boardPieceSprites = new List<OTSprite>(columns * rows);
        CreateBoardPieces();

        for (int i = 0; i < 10; i++)
        {
            QuestionList.Shuffle();
        }

        GetNewQuestionAndAnswer();
        HideTextUntilCountdownFinished();
    }

    protected override void Update()
    {
        if (!isGameOver && !pauseMenu.IsPaused && !preGameCountdown.IsActive)
        {
            timePlayed = Time.time - preGameCountdown.StartTime;
            // Remaining time is the 30 s start, minus time since the countdown began, plus the
            // bonus total; e.g. 10 s in, with two correct answers (+1.5) and one wrong (-4), it is
            // 30 - 10 + 1.5 - 4 = 17.5.
            completionTime = timerStart - Time.time + preGameCountdown.StartTime + timeBonusOrPenalty;

            if (CompletionTime <= 0f)
            {
                InitiateGameOver();
            }
        }

        base.Update();
    }

    protected override void HandleInput(OTObject owner)
    {
        if (!pauseMenu.IsPaused && !preGameCountdown.IsActive && pauseMenu.InputEnabled)
        {
            var piece = owner.GetComponent<BoardPiece>();

            if (InputManager.IsTouchOrClickStarted(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                if (!piece.IsAnswered)
                {
                    if (piece.QuestionHelper.Answer == this.CurrentAnswer)
                    {
                        // Index 0 removes the head of the list, which is the current question.
                        MarkCorrectAnswerAndGetNewPiece(piece, 0);

                        // The powerup may answer a second, random tile, and is only tried while
                        // questions are still queued.
                        if (GlobalSingleton.EnabledPowerups.Has(GlobalSingleton.Powerups.ExtraQuestionChance) && QuestionList.Count > 0)
                        {
                            CheckForExtraQuestionPowerupTrigger(piece);
                        }
                    }
                    else
                    {
                        HandleGeneralInput(piece, false);

                        // The penalty and popup are skipped when wasWrongAnswerJustBlocked is set;
                        // clearing it afterwards makes it cover just this tap.
                        if (!wasWrongAnswerJustBlocked)
                        {
                            timeBonusOrPenalty -= timeForIncorrectAnswer;
                            CreateTimeModifiedSprite(piece, false);
                        }

                        wasWrongAnswerJustBlocked = false;
                    }
                }
            }
        }
    }

    private void MarkCorrectAnswerAndGetNewPiece(BoardPiece b, int? questionToRemove)
    {
        HandleGeneralInput(b, true);

        // The streak is truncated to an int, e.g. a streak of 3 adds 21 points.
        fastStreakBonus += perAnswerFastStreakBonus * (int)experienceManager.CurrentFastStreak;

        // Null means the current question at index 0; the powerup passes the index of the chosen
        // tile's question instead.
        QuestionList.RemoveAt(questionToRemove ?? 0);
        correctGuesses++;
        timePlayed += timeForCorrectAnswer;
        timeBonusOrPenalty += timeForCorrectAnswer;

        CreateTimeModifiedSprite(b, true);

        // The list shrinks by one here and grows back only when the flip below finishes and
        // PieceAnswered appends a replacement.
        if (QuestionList.Count > 0)
        {
            GetNewQuestionAndAnswer();
        }
        else
        {
            throw new InvalidOperationException("No more questions were found, which should never happen in Flipped Mode!");
        }

        var resetPieceDelay = 0.2f;

        // The tile turns 90 degrees about y over 0.2 s, and only then does PieceAnswered give it a
        // new question, so the label swap happens while the tile is edge-on.
        iTween.RotateTo(b.Sprite.gameObject, iTween.Hash("time", resetPieceDelay, "easetype", iTween.EaseType.easeInQuad, "y", 90f, "oncomplete", "PieceAnswered", "oncompleteparams", b, "oncompletetarget", gameObject));
    }

    void PieceAnswered(BoardPiece b)
    {
        GetNewQuestionForThisPiece(b);
    }

    void CreateTimeModifiedSprite(BoardPiece boardPiece, bool isCorrectAnswer)
    {
        var timePopup = OT.CreateObject(isCorrectAnswer ? "TimeIncreased" : "TimeDecreased");
        timePopup.active = true;

        var timeSprite = timePopup.GetComponent<OTTextSprite>();
        // Size and alpha are set on each use because the tweens below leave a popup at 1.25 scale
        // and zero alpha.
        timeSprite.size = Vector2.one;
        timeSprite.alpha = 1f;
        // Shows "+0.75" for a correct answer and "-4" for a wrong one.
        timeSprite.text = isCorrectAnswer ? "+" + timeForCorrectAnswer : "-" + timeForIncorrectAnswer;
        timeSprite.position = boardPiece.Sprite.position;
        var tweenDuration = 1f;

        // Over 1 s the popup flies to the timer, grows and fades out, then DestroyTimeSprite,
        // called by name, removes it.
        iTween.MoveTo(timeSprite.gameObject, iTween.Hash("time", tweenDuration, "easetype", iTween.EaseType.easeInQuad, "x", TimerSprite.position.x, "y", TimerSprite.position.y, "oncomplete", "DestroyTimeSprite", "oncompleteparams", timeSprite, "oncompletetarget", gameObject));
        iTween.ScaleTo(timeSprite.gameObject, iTween.Hash("time", tweenDuration, "easetype", iTween.EaseType.easeInQuad, "x", 1.25f, "y", 1.25f));
        iTween.FadeTo(timeSprite.gameObject, iTween.Hash("time", tweenDuration, "easetype", iTween.EaseType.easeInQuad, "alpha", 0f));
    }

    void DestroyTimeSprite(OTSprite sprite)
    {
        OT.DestroyObject(sprite);
    }

    void GetNewQuestionForThisPiece(BoardPiece b)
    {
        // After game over the tile stays edge-on and no question is added.
        if (!isGameOver)
        {
            switch (b.QuestionHelper.Sign)
            {
                case Sign.Add:
                    // Widening the range before generating makes each replacement harder than the
                    // question it replaces, e.g. addition goes from 3 to 5 after the first
                    // addition tile.
                    currentAdditionRange += 2;
                    break;

                case Sign.Sub:
                    currentSubtractionRange += 2;
                    break;

                case Sign.Mul:
                    currentMultiplicationRange += 2;
                    break;

                case Sign.Div:
                    currentDivisionRange += 2;
                    break;

                case Sign.Squared:
                    currentSquaredRange += 2;
                    break;

                case Sign.SquareRoot:
                    currentSquareRootRange += 2;
                    break;
            }

            var newQuestion = FindQuestionsAndAnswers(b.QuestionHelper.Sign);
            // Appended at the end, so it is asked only after the questions already queued.
            QuestionList.Add(newQuestion);
            b.QuestionHelper = newQuestion;

            var label = b.Sprite.GetComponentInChildren<OTTextSprite>();
            label.text = b.QuestionHelper.Answer.ToString();

            iTween.RotateTo(b.Sprite.gameObject, iTween.Hash("time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "y", 0f));

            // Cleared last, after the label and rotation are reset, so the tile accepts taps
            // again.
            b.IsAnswered = false;
        }
    }

    private void CheckForExtraQuestionPowerupTrigger(BoardPiece b)
    {
        // The integer Random.Range excludes its upper bound, giving 0 to 99; the powerup fires
        // when the roll is at or below ExtraQuestionAnsweredPowerupChance, e.g. a chance of 10
        // fires on 11 of the 100 values.
        var randomAdditionalPowerupPercentage = UnityEngine.Random.Range(0, 100);

        if (randomAdditionalPowerupPercentage <= ExtraQuestionAnsweredPowerupChance)
        {
            // The index is taken from 0 to totalQuestions, so it assumes totalQuestions equals the
            // tile count. A tile still turning after its answer is never picked. The loop never ends
            // if every tile is answered or holds the next question.
            var randomIndex = UnityEngine.Random.Range(0, totalQuestions);
            var chosenPiece = boardPieceSprites[randomIndex].GetComponent<BoardPiece>();
            while (chosenPiece == b || chosenPiece.IsAnswered || chosenPiece.QuestionHelper == nextQuestionHelper)
            {
                randomIndex = UnityEngine.Random.Range(0, totalQuestions);
                chosenPiece = boardPieceSprites[randomIndex].GetComponent<BoardPiece>();
            }

            // The chosen tile is not answered, so its question is in the list. When several
            // questions match, the last match wins.
            var extraQuestionIndex = 3;
            for (int i = 0; i < QuestionList.Count; i++)
            {
                if (QuestionList[i].Answer == chosenPiece.QuestionHelper.Answer)
                {
                    extraQuestionIndex = i;
                }
            }

            MarkCorrectAnswerAndGetNewPiece(chosenPiece, extraQuestionIndex);
        }
    }

    public override void GetNewQuestionAndAnswer()
    {
        if (nextQuestionHelper == null)
        {
            nextQuestionHelper = QuestionList[1];
        }
        else if (QuestionList.Count <= 1)
        {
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

        CurrentAnswer = QuestionList[0].Answer;

        // The current text is placed at the upcoming question's spot and half size, then tweened
        // to its own y and full size over 0.25 s; only y moves, so x stays at the upcoming
        // question's x.
        CurrentQuestionTextSprite.position = nextQuestionFinalPosition;
        iTween.MoveTo(
            CurrentQuestionTextSprite.gameObject, 
            iTween.Hash(
                "time", 0.25f, 
                "easetype", iTween.EaseType.easeInQuad, 
                "y", currentQuestionFinalPosition.y
            )
        );

        CurrentQuestionTextSprite.size = new Vector2(0.5f, 0.5f);
        iTween.ScaleTo(
            CurrentQuestionTextSprite.gameObject,
            iTween.Hash(
                "time", 0.25f, 
                "easetype", iTween.EaseType.easeInQuad,   
                "x", 1.0f,
                "y", 1.0f
            )
        );

        NextQuestionTextSprite.size = new Vector2(0.1f, 0.1f);
        iTween.ScaleTo(
            NextQuestionTextSprite.gameObject,
            iTween.Hash(
                "time", 0.25f, 
                "easetype", iTween.EaseType.easeInQuad, 
                "x", 1.0f,
                "y", 1.0f
            )
        );
    }

    protected override void GetNewQuestionSet()
    {
        for (int i = 0; i < totalQuestions; i++)
        {
            // The operation cycles through Sign values 0 to 5 by index, e.g. 16 questions give
            // values 0-3 three times each and values 4 and 5 twice each.
            var sign = (Sign)(i % 6);
            QuestionList.Add(FindQuestionsAndAnswers(sign));
        }
    }

    QuestionHelper FindQuestionsAndAnswers(Sign sign)
    {
        if (sign == Sign.Add)
        {
            return FindAddition(0, currentAdditionRange);
        }
        else if (sign == Sign.Sub)
        {
            return FindSubtraction(0, currentSubtractionRange);
        }
        else if (sign == Sign.Mul)
        {
            return FindMultiplication(1, currentMultiplicationRange);
        }
        else if (sign == Sign.Div)
        {
            return FindDivision(1, currentDivisionRange);
        }
        else if (sign == Sign.Squared)
        {
            return FindSquared(1, currentSquaredRange);
        }
        else if (sign == Sign.SquareRoot)
        {
            return FindSquareRoot(1, currentSquareRootRange);
        }

        // Reached only for a Sign other than the six handled above.
        throw new Exception("Tried to find a question for a math type unsupported: " + sign);
    }

    protected override void SetScore(float accuracy, float completionTime)
    {
        // Accuracy is worth up to 3333 and each second played 10, e.g. 0.8 accuracy after 45 s
        // gives 2666 + 450 plus the streak bonus; both parts truncate.
        var accuracyScore = (int)(3333f * accuracy);
        var timeScore = (int)(completionTime * 10f);

        score = fastStreakBonus + accuracyScore + timeScore;
        GlobalSingleton.Score = new FlippedScore(score, accuracy, completionTime);

        Debug.Log("Score set! " + score);
    }

    protected override void CreateBoardPieces()
    {
        var sidePadding = 0.1f; // As a percentage of the screen to edge
        var totalSideOffset = GlobalSingleton.DesignWidth * sidePadding;
        var gridCenterWidth = GlobalSingleton.DesignWidth - totalSideOffset;
        // Four columns leave five gaps, so for a design width of 600: side offset 60, gap 12,
        // tiles 135 wide, with columns centred from x -220.5 to 220.5 and a 12-unit gap at each
        // edge.
        var eachOffsetX = totalSideOffset / (columns + 1);
        var widthForEachPiece = gridCenterWidth / columns;

        size = new Vector2(widthForEachPiece, widthForEachPiece);

        for (int r = 0; r < rows; r++)
        {
            var yOffset = eachOffsetX * r;

            for (int c = 0; c < columns; c++)
            {
                var xOffset = eachOffsetX * c;

                // Odd columns are raised by one gap, giving a staggered row.
                var extraYOffset = eachOffsetX * (c % 2);

                var board = OT.CreateSprite("GameplayButton_Arcade");
                board.size = size;

                var xPos = -(GlobalSingleton.DesignWidth / 2) + (size.x / 2f) + (size.x * c) + xOffset + eachOffsetX;
                // Rows are built upward from the bottom edge of the design area.
                var yPos = -(GlobalSingleton.DesignHeight / 2f) + (size.y / 2f) + (size.y * r) + extraYOffset + yOffset + eachOffsetX;
                board.position = new Vector2(xPos, yPos);
                board.onInput += HandleInput;
                boardPieceSprites.Add(board);

                var piece = board.GetComponent<BoardPiece>();
                // Index and question both follow row-major order, so tile r,c takes question r*4+c
                // and the list needs at least 16 entries.
                piece.Index = (r * columns) + c;
                piece.QuestionHelper = QuestionList[(r * columns) + c];

                var label = board.GetComponentInChildren<OTTextSprite>();
                label.text = piece.QuestionHelper.Answer.ToString();
            }
        }
    }

    public override void InitiateGameOver()
    {
        // With no guesses, accuracy is set to 0 instead of dividing by zero.
        if (TotalGuesses == 0)
        {
            accuracy = 0.0f;
        }
        else
        {
            accuracy = (float)correctGuesses / TotalGuesses;
        }

        Debug.Log("total correctGuesses: " + correctGuesses);

        accuracy = Mathf.Clamp(accuracy, 0f, 1f);
        // The time passed in is time played, not the clock remaining in CompletionTime, so longer
        // games earn more time points.
        SetScore(accuracy, timePlayed);

        base.InitiateGameOver();
    }
}
