using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slides the main menu between its screens by moving its own GameObject ("Scripts"), the parent of
/// every menu screen, to a target position: the root goes to the given position, so a screen whose
/// content sits at root-local (x, y) is on view when the root is at (-x, -y).
/// Layout (root-local): play and practice1 at (0, 0), practice2 at (480, 0), settings at (0, 800),
/// leaderboards at (0, -800). The Practice, Settings and Leaderboards objects place themselves at
/// (480, 0), (480, 800) and (480, -800) (ChooseDifficultyTab at (960, 0)), with their sprites at
/// local x = -480 inside them.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    public enum Direction
    {
        Forward,
        Backward
    }

    private const float transitionTime = 0.5f;

    public static bool CanNavigate = true;

    public static event System.Action BackButtonEvent;

    private static readonly Stack<Vector3> previousPositions = new Stack<Vector3>();
    private static Vector3 currentPosition;
    private static Vector3 nextPosition;
    private static bool isNextPositionSet;
    private static Vector3 mainMenuPosition;
    private static bool isBackButtonPressed;

    /// <summary>
    /// Where the next forward slide goes. A forward slide with no new position set moves one screen
    /// to the right (practice1 to practice2).
    /// </summary>
    public static void SetScreenManagerPosition(Vector3 position)
    {
        nextPosition = position;
        isNextPositionSet = true;
    }

    /// <summary>
    /// Where a backward slide goes when there is no earlier position to return to.
    /// </summary>
    public static void SetMainMenuPosition(Vector3 position)
    {
        mainMenuPosition = position;
    }

    public static void BackButtonInput(OTObject owner)
    {
        SingletonBehavior<IAudioManager>.Instance.PlaySfx("BackButton");
        isBackButtonPressed = true;
    }

    private void Awake()
    {
        // Statics outlive the scene, so a fresh menu starts idle, without history or old listeners.
        CanNavigate = true;
        previousPositions.Clear();
        currentPosition = transform.position;
        isNextPositionSet = false;
        BackButtonEvent = null;
        isBackButtonPressed = false;
    }

    /// <summary>
    /// The back event (for a back tap or the phone's back key) is raised after MainMenu handled
    /// the press, so MainMenu still sees the custom practice screen open and only the listener
    /// closes it.
    /// </summary>
    private void LateUpdate()
    {
        if (isBackButtonPressed || InputManager.IsBackButtonPressed())
        {
            isBackButtonPressed = false;
            if (BackButtonEvent != null)
            {
                BackButtonEvent();
            }
        }
    }

    /// <summary>
    /// Reached by SendMessage from MainMenu.
    /// </summary>
    private void TransitionMenu(Direction direction)
    {
        Vector3 target;
        if (direction == Direction.Forward)
        {
            target = isNextPositionSet ? nextPosition : currentPosition - new Vector3(GlobalSingleton.DesignWidth, 0, 0);
            isNextPositionSet = false;
            previousPositions.Push(currentPosition);
        }
        else
        {
            target = previousPositions.Count > 0 ? previousPositions.Pop() : mainMenuPosition;
        }

        currentPosition = target;
        CanNavigate = false;
        iTween.MoveTo(gameObject, iTween.Hash("x", target.x, "y", target.y, "time", transitionTime,
            "oncomplete", "TransitionComplete"));
    }

    private void TransitionComplete()
    {
        CanNavigate = true;
    }
}
