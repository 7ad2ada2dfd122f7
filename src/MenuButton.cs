using UnityEngine;

/// <summary>
/// Turns a finished tap or click on the sprite of this GameObject into ButtonClickedEvent while the
/// component is enabled.
/// </summary>
public class MenuButton : MonoBehaviour
{
    public event System.Action ButtonClickedEvent;

    private void Start()
    {
        GetComponent<OTObject>().onInput += HandleInput;
    }

    private void HandleInput(OTObject owner)
    {
        if (enabled && ButtonClickedEvent != null &&
            InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
        {
            ButtonClickedEvent();
        }
    }
}
