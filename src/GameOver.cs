/*
 * Adds the mode-specific game-over screen component matching GlobalSingleton.Mode. Reverse also
 * receives this object's inspector GUISkin through a static field. A mode matching no case adds
 * nothing.
 */
using UnityEngine;

public class GameOver : MonoBehaviour
{
    [SerializeField]
    protected GUISkin GUISkin;

    void Awake()
    {
        switch(GlobalSingleton.Mode)
        {
            case GlobalSingleton.GameMode.Arcade:
                gameObject.AddComponent<GameOverScreen_Arcade>();
                break;
            case GlobalSingleton.GameMode.Reverse:
                gameObject.AddComponent<GameOverScreen_Reverse>();
                // Assigned after AddComponent, which has already run the new component's Awake.
                // The skin is therefore available from its Start onward.
                GameOverScreen_Reverse.GUISkin = this.GUISkin;
                break;
            case GlobalSingleton.GameMode.Flipped:
                gameObject.AddComponent<GameOverScreen_Flipped>();
                break;
            case GlobalSingleton.GameMode.Practice:
                gameObject.AddComponent<GameOverScreen_Practice>();
                break;
        }
    }
}
