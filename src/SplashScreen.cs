/*
 * Shows the splash logo and plays its sound once the logo animation reaches frame 3, if audio is
 * enabled. After 3 s the logo and background fade out over 0.5 s, and the end of the logo fade
 * loads the MainMenu scene. A tap or click at any point stops sounds and coroutines and loads
 * MainMenu at once.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour {
    private const float timeToShowLogo = 3f;
    private const float timeToFadeOut = 0.5f;

    public OTAnimatingSprite AnimatedSprite;
    public OTSprite BackgroundSprite;
    
    private bool audioStarted;

    void Start() {
        StartCoroutine(TimeToDisplayLogo(timeToShowLogo));
    }

    void Update() {
        if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap)) {
            SingletonBehavior<IAudioManager>.Instance.StopAllSfx();
            StopAllCoroutines();

            Application.LoadLevel("MainMenu");
        }

        // audioStarted makes sure the sound plays only once, even though this condition is checked
        // every frame.
        if (SingletonBehavior<IAudioManager>.Instance.audioEnabled && !audioStarted && AnimatedSprite.frameIndex >= 3) {
            SingletonBehavior<IAudioManager>.Instance.PlaySfx("SplashSound");
            audioStarted = true;
        }
    }

    private IEnumerator TimeToDisplayLogo(float waitTime) {
        yield return new WaitForSeconds(waitTime);

        GameObject target = AnimatedSprite.gameObject;
        Hashtable args = new Hashtable();

        args.Add("time", timeToFadeOut);
        args.Add("alpha", 0f);
        // iTween calls LoadMainMenu by name on this object when the logo fade ends. The background
        // fade has the same duration and no callback.
        args.Add("oncomplete", "LoadMainMenu");
        args.Add("oncompletetarget", this.gameObject);

        iTween.FadeTo(target, args);

        target = BackgroundSprite.gameObject;
        args = new Hashtable();

        args.Add("time", timeToFadeOut);
        args.Add("alpha", 0f);

        iTween.FadeTo(target, args);
    }

    private void LoadMainMenu() {
        Application.LoadLevel("MainMenu");
    }
}
