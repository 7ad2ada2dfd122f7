// Test helper: plays the game the way the host program does (its scenes and commands), with a
// PlayerPrefs file of its own and the printed lines captured.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private readonly string prefsFile = Path.GetTempFileName();

    protected Play()
    {
        EngineLoop.Reset();
        PlayerPrefs.FilePath = prefsFile;
        UnityEngine.Random.seed = 7;
        Program.RealTime = false;
        // No server listens here: the offline jobs see the leaderboard fail, as with no network.
        HighScoresController.ServerUrl = "http://127.0.0.1:9/";
        GoogleIAB.AnswerPaidForTests(false);
        GlobalSingleton.EnabledPowerups = GlobalSingleton.Powerups.None;
        GameOverScreen.DidWeLevelUpLastGame = false;
        Console.SetOut(Output);
    }

    public virtual void Dispose()
    {
        Console.SetOut(console);
        EngineLoop.Reset();
        File.Delete(prefsFile);
    }

    protected void Start(string scene)
    {
        Program.Start(scene);
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Run(line);
        }
    }

    protected static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<OTTextSprite>().text;
    }

    protected bool Printed(string text)
    {
        return Output.ToString().Contains(text);
    }

    protected static GameplayMode Mode
    {
        get { return (GameplayMode)UnityEngine.Object.FindObjectOfType(typeof(GameplayMode)); }
    }

    /// <summary>
    /// The tiles still on the board and not answered.
    /// </summary>
    protected static BoardPiece[] Tiles()
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(BoardPiece)).Cast<BoardPiece>()
            .Where(p => !p.IsAnswered && p.Sprite != null && p.Sprite.visible).ToArray();
    }

    protected void Tap(BoardPiece piece)
    {
        Program.Tap(piece.gameObject);
    }

    /// <summary>
    /// Taps the tile that answers the shown question (Arcade, Flipped, Practice), or a wrong one.
    /// </summary>
    protected void Answer(bool right = true)
    {
        int answer = Mode.CurrentAnswer;
        Tap(Tiles().First(p => (p.QuestionHelper.Answer == answer) == right));
    }

    /// <summary>
    /// Reverse: taps one tile that makes the target, or two whose result under the shown operator
    /// does.
    /// </summary>
    protected void SolveReverse()
    {
        int target = Mode.CurrentAnswer;
        string text = Mode.CurrentQuestionString;
        BoardPiece[] tiles = Tiles();
        BoardPiece single = tiles.FirstOrDefault(p => p.QuestionHelper.Answer == target);
        if (single != null)
        {
            Tap(single);
            return;
        }
        foreach (BoardPiece a in tiles)
        {
            foreach (BoardPiece b in tiles.Where(b => b != a))
            {
                float x = a.QuestionHelper.Answer, y = b.QuestionHelper.Answer;
                float result = text.Contains("ADD") ? x + y : text.Contains("SUBTRACT") ? x - y
                    : text.Contains("MULTIPLY") ? x * y : y == 0 ? float.NaN : x / y;
                if (result == target)
                {
                    Tap(a);
                    Tap(b);
                    return;
                }
            }
        }
        throw new InvalidOperationException("No tiles make " + text);
    }

    /// <summary>
    /// Waits out the countdown, then answers until the game-over scene is loaded.
    /// </summary>
    protected void PlayToGameOver(Action answer)
    {
        Run("wait 4");
        for (int i = 0; i < 200 && Application.loadedLevelName != "GameOver"; i++)
        {
            answer();
            Run("wait 0.3");
        }
    }
}
