#define DEBUG

using UnityEngine;
using MathBuster2;

public class BoardPiece : MonoBehaviour
{
    public Vector2 Velocity;

    public QuestionHelper QuestionHelper;

    public OTSprite Sprite;

    public bool IsAnswered;

    public int Index;
    public bool IsSelected;
    public bool IsHighlighted;
    public int SelectionIndex;
    OTSprite wrongAnswerSprite;

    void Start()
    {
        Sprite = GetComponent<OTSprite>();
        DebugUtils.Assert(Sprite != null, "'Sprite' wasn't found in BoardPiece: " + this);
    }

    void Update()
    {
        Sprite.position += Velocity * Time.deltaTime;
        if (Sprite.position.x - Sprite.size.x / 2 > GlobalSingleton.DesignWidth / 2)
        {
            // Wraps only once the tile's left edge passes the right border, then places its right
            // edge at the left border, so the tile slides in from off-screen. With the design width
            // of 480 and tile width 100, the centre jumps from past 290 to -290.
            Sprite.position = new Vector2 (-Sprite.size.x / 2 - GlobalSingleton.DesignWidth  / 2, Sprite.position.y);
        }

        if (wrongAnswerSprite != null)
        {
            // The overlay is re-placed every frame so it follows the tile while it fades.
            wrongAnswerSprite.position = Sprite.position;
        }
    }

    public void Destroy()
    {
        if (wrongAnswerSprite != null)
        {
            OT.DestroyObject(wrongAnswerSprite);
        }
        OT.DestroyObject(Sprite);
    }

    public void ResetReverseModeVariables()
    {
        IsSelected = false;
        SelectionIndex = 0;
    }

    public void WrongAnswerBlocked()
    {
        wrongAnswerSprite = OT.CreateSprite("WrongAnswerBlock");
        wrongAnswerSprite.position = Sprite.position;
        iTween.FadeTo(wrongAnswerSprite.gameObject, iTween.Hash(
            "time", 0.5f,
            "alpha", 0f,
            "oncomplete", "BlockComplete",
            "oncompleteparams", wrongAnswerSprite,
            "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Called by iTween on this object after the 0.5 second fade, receiving the overlay created for
    /// that fade.
    /// </summary>
    void BlockComplete(OTSprite sprite)
    {
        OT.DestroyObject(sprite);
    }
}
