/*
 * Runs a settings screen that mixes sprite buttons with immediate-mode GUI panels for credits and
 * for changing the username. Start attaches tap handlers to three sprite buttons and subscribes to
 * the back button and to two events from the HighScoresController on the same object. It then
 * starts a coroutine that fetches the current username. OnGUI draws the credits panel or the
 * username panel, never both, and while either is open it clears inputEnabled and switches off the
 * sprite buttons' input. Every way of closing a panel runs EnableInput, which sets inputEnabled
 * back to true 0.1 s later. A submitted username is checked locally by UpdateUsername, and the
 * controller's result event then updates syncedUsername.
 */
using System.Collections;
using UnityEngine;

public class SettingsScreen : MonoBehaviour {
    /// <summary>
    /// Dividing by 255 scales every channel, so this is dark grey (about 0.25) at full alpha. It
    /// tints the sound button while audio is off.
    /// </summary>
    private readonly Color disabledColor = new Color(64f, 64f, 64f, 255f) / 255f;
    /// <summary>
    /// Live contents of the username text field. It is reset to syncedUsername when local
    /// validation or the server rejects a name.
    /// </summary>
    private string newUsername = string.Empty;
    /// <summary>
    /// Gates every sprite-button handler below. OnGUI clears it each frame a panel is open, and
    /// only EnableInput sets it back to true.
    /// </summary>
    private bool inputEnabled = true;
    
    [SerializeField]  private OTSprite soundButton;
    [SerializeField] private OTSprite changeUsernameButton;
    [SerializeField] private OTSprite creditsButton;
    [SerializeField] private OTSprite restoreFlippedModeButton;

    [SerializeField] private OTTextSprite soundText;
    [SerializeField] private OTTextSprite restoreText;

    [SerializeField] private GUISkin guiSkin;
    [SerializeField] private GUISkin guiSkinLarge;
    [SerializeField] private GUIStyle titleStyle;

    private bool soundEnabled;
    private bool showUsernameGUI = false;
    private bool showCreditsGUI = false;
    /// <summary>
    /// Last name the controller confirmed, set by UsernameFoundEvent and by a result of 1. It stays
    /// null until the first name arrives.
    /// </summary>
    private string syncedUsername;

    private HighScoresController highScoresController;
    
    /// <summary>
    /// Rect of the credits box from the previous Repaint. It is used to centre the box vertically
    /// on the next frame, and it starts as all zeros.
    /// </summary>
    private Rect creditsRect;

    private MainMenu mainMenuScript;

    private void Awake() {
        transform.position = new Vector2(480f, 800f);
    }

	void Start () {
        // HighScoresController must sit on the same GameObject, because its events are subscribed
        // to and its coroutines run from here.
        highScoresController = GetComponent<HighScoresController>();
                
		// Each handler acts only on a finished tap or click and only while inputEnabled is true.
		// Here the toggle is followed by a refresh of the label and tint from the audio manager's
		// new state.
		soundButton.onInput = (owner) => {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap)) {
                if (inputEnabled) {
                    SingletonBehavior<IAudioManager>.Instance.ToggleAudio();
                    UpdateSoundButton();
                }
            }            
        };
                                       
        changeUsernameButton.onInput = (owner) => {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap)) {
                if (inputEnabled) {
                    showUsernameGUI = true;
                }
            }
        };
        
        creditsButton.onInput = (owner) => {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap)) {
                // This guard keeps the credits flag from being set while the username panel is
                // open, so only one panel flag is ever raised from here.
                if (inputEnabled && !showUsernameGUI) {
                    showCreditsGUI = true;
                }
            }
        };
        
        ScreenManager.BackButtonEvent += ScreenManager_BackButtonEvent;
        
        highScoresController.UsernameChangedEvent += highScoresController_UsernameChangedEvent;
        highScoresController.UsernameFoundEvent += highScoresController_UsernameFoundEvent;
                
        showUsernameGUI = false;
        showCreditsGUI = false;
        
        // The name arrives later through UsernameFoundEvent, which fills both newUsername and
        // syncedUsername.
        StartCoroutine(highScoresController.GetUsername());
        
        UpdateSoundButton();
    }

    /// <summary>
    /// Closes both panels and, as the Close, OK, Cancel and Enter paths do, starts EnableInput.
    /// </summary>
    private void ScreenManager_BackButtonEvent() {
        showUsernameGUI = false;
        showCreditsGUI = false;
        StartCoroutine(EnableInput(0.1f));
    }
	
    void OnGUI() {
        // The same 1024 px threshold also enlarges the credits buttons further down.
        if (Screen.width >= 1024) {
            GUI.skin = guiSkinLarge;
        } else {
            GUI.skin = guiSkin;
        }

        // Credits is checked first, so it is drawn if both flags were ever set together.
        if (showCreditsGUI == true) {
            inputEnabled = false;
            
            // Set on every GUI pass while the panel is open. The final else turns input back on
            // once neither panel is shown.
            changeUsernameButton.registerInput = false;
            soundButton.registerInput = false;
            creditsButton.registerInput = false;
            
            // Narrow screens use the full width for the box, no vertical padding and 35 px
            // buttons.
            bool mobile = Screen.width < 480;
            
            // Centres the box using last frame's height. For example, a screen 800 tall and a box
            // 600 tall (centre y 300) put the top at 400 - 300 = 100. On the first frame
            // creditsRect is zero, so the top starts at mid-screen.
            float credBoxHeightPos = Screen.height/2 - creditsRect.center.y;
            
            // For example, an 800-wide screen gives a 560-wide box starting at x = 120.
            float credBoxWidth = mobile ? Screen.width : Screen.width*0.7f;
            float credBoxXPos = (Screen.width - credBoxWidth) / 2f;
            
            var buttonHeight = mobile ? 35 : 50;
            var horzButtonWidth = credBoxWidth;

            // Large screens get 100 px buttons at half the box width. For example, a 1200-wide
            // screen gives an 840 box and 420-wide buttons.
            if (Screen.width >= 1024) {
                buttonHeight = 100;
                horzButtonWidth *= 0.5f;
            }
            
            var verticalPadding =  mobile ? 0 : 25;
                    
            GUILayout.BeginArea(new Rect(credBoxXPos, credBoxHeightPos, credBoxWidth, Screen.height));
                GUILayout.BeginVertical(GUI.skin.box);
                // Enter or keypad Enter closes the panel the same way the Close button does,
                // without the sound effect.
                if (Event.current.type == EventType.KeyDown){
                    if(Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter){
                        showCreditsGUI = false;
                        StartCoroutine(EnableInput(0.1f));
                    }
                }

                GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label("Credits");
                    GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(verticalPadding);    
            
            
                GUILayout.BeginVertical();
                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        GUILayout.Label("Development: Alex Sample");
                        GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    
                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        // Each link button plays a confirmation sound and opens its page with
                        // Application.OpenURL.
                        if (GUILayout.Button("Sample Studio", GUILayout.Height(buttonHeight), GUILayout.Width(horzButtonWidth))) {
                            SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
                            Application.OpenURL("http://samplestudio.example");
                        }   
                        GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                GUILayout.EndVertical();
                GUILayout.Space(verticalPadding); 
                
                GUILayout.BeginVertical();
                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        GUILayout.Label("Gold Bar Icon: DesignContest");
                        GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    
                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        if (GUILayout.Button("Design Contest", GUILayout.Height(buttonHeight), GUILayout.Width(horzButtonWidth))) {
                            SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
                            Application.OpenURL("http://www.designcontest.com/");
                        }
                        GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                GUILayout.EndVertical();
                GUILayout.Space(verticalPadding); 
                
                GUILayout.BeginVertical();
                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        GUILayout.Label("Sounds from: freesound");
                        GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    
                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(">sound_author_one");
                        GUILayout.FlexibleSpace();                        
                    GUILayout.EndHorizontal();                    

                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        if (GUILayout.Button("countdown.wav", GUILayout.Height(buttonHeight), GUILayout.Width(horzButtonWidth))) {
                            SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
                            Application.OpenURL("http://www.freesound.org/people/sound_author_one/sounds/82986");
                        }
                        GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    
                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(">sound_author_two");
                        GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    
                    GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        if (GUILayout.Button("sf3-sfx-menu-validate.wav", GUILayout.Height(buttonHeight), GUILayout.Width(horzButtonWidth))) {
                            SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
                            Application.OpenURL("http://www.freesound.org/people/sound_author_two/sounds/50565");
                        }
                        GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();                
                
                GUILayout.EndVertical();
                GUILayout.Space(verticalPadding);                 

                GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Close", GUILayout.Width(150), GUILayout.Height(buttonHeight))) {
                        SingletonBehavior<IAudioManager>.Instance.PlaySfx("BackButton");
                        showCreditsGUI = false;
                        StartCoroutine(EnableInput(0.1f));
                    }
                    GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                
                GUILayout.EndVertical();
                
                // Layout rects are final only during Repaint. After EndVertical, GetLastRect
                // returns the whole box, which feeds the centring above.
                if (Event.current.type == EventType.Repaint) {
                    Rect lastRect = GUILayoutUtility.GetLastRect();

                    if (creditsRect != lastRect) {
                        creditsRect = lastRect;
                    }
                }
            GUILayout.EndArea();
        } else if (showUsernameGUI == true) {
            inputEnabled = false;

            changeUsernameButton.registerInput = false;
            soundButton.registerInput = false;
            creditsButton.registerInput = false;

            // The box starts at 35 % of the screen height and spans 70 % of the width, leaving 15
            // % on each side.
            float ypos = Screen.width < 480 ? Screen.height*0.35f : Screen.height*0.35f;

            GUILayout.BeginArea(new Rect(Screen.width*0.15f, ypos, Screen.width*0.7f, Screen.height));
                GUILayout.BeginVertical(GUI.skin.box);
                // Enter submits the name exactly as OK does.
                if (Event.current.type == EventType.KeyDown){
                    if(Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter){
                        showUsernameGUI = false;
                        UpdateUsername();
                        StartCoroutine(EnableInput(0.1f));
                    }
                }

                GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label("Change Username");
                    GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                
                GUILayout.Space(25);
                
                GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    // The maxLength of 15 stops typing at the same limit that UpdateUsername
                    // enforces.
                    newUsername = GUILayout.TextField(newUsername, 15, GUILayout.Width(200));
                    GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                
                GUILayout.Space(50);

                GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    // The panel flag is cleared before UpdateUsername. A duplicate-name result
                    // from the server then reopens the panel through the event handler.
                    if (GUILayout.Button("OK", GUILayout.Width(100), GUILayout.Height(50))) {
                        SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
                        showUsernameGUI = false;
                        UpdateUsername();
                        StartCoroutine(EnableInput(0.1f));
                    }
                    GUILayout.FlexibleSpace();
                    // Closes the panel without calling UpdateUsername. The typed text stays in
                    // newUsername.
                    if (GUILayout.Button("Cancel", GUILayout.Width(100), GUILayout.Height(50))) {
                        SingletonBehavior<IAudioManager>.Instance.PlaySfx("BackButton");
                        showUsernameGUI = false;
                        StartCoroutine(EnableInput(0.1f));
                    }
                    GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.EndVertical();
            GUILayout.EndArea();
        } else {
            // Sprite buttons register input again, but their handlers still ignore taps until
            // EnableInput's delay ends and inputEnabled is true.
            changeUsernameButton.registerInput = true;
            soundButton.registerInput = true;
            creditsButton.registerInput = true;
       }
    }

    /// <summary>
    /// Coroutine that waits waitTime seconds, then sets inputEnabled to true. Overlapping calls
    /// each just set it to true.
    /// </summary>
    private IEnumerator EnableInput(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        inputEnabled = true;
    }

    /// <summary>
    /// Reads the audio manager's state instead of keeping its own. ON gives a gray tint, and OFF
    /// gives disabledColor.
    /// </summary>
    private void UpdateSoundButton() {
        soundEnabled = SingletonBehavior<IAudioManager>.Instance.audioEnabled;
        soundText.text = soundEnabled ? "Sound: ON" : "Sound: OFF";

        Color buttonTextColor = soundEnabled ? Color.gray : disabledColor;
        soundButton.tintColor = buttonTextColor;
        soundText.tintColor = buttonTextColor;
    }

    /// <summary>
    /// Checks run in order: minimum length, maximum length, letters and digits, then unchanged
    /// name. The first failure shows a dialog and returns, and the first three also restore
    /// syncedUsername. For example, "ab" fails the first check and "User 36" fails the third
    /// because of the space. Only a name that passes every check starts SetUsername, whose result
    /// comes back through UsernameChangedEvent.
    /// </summary>
    private void UpdateUsername() {
        if (newUsername.Length < 3) {
            newUsername = syncedUsername;
            NativeDialogs.Instance.ShowMessageBox("Error", "Usernames must be at least 3 characters long.", new string[] {"OK"}, (button) => {
            });
            return;
        }
        
        if (newUsername.Length > 15) {
            newUsername = syncedUsername;
            NativeDialogs.Instance.ShowMessageBox("Error", "Usernames must be 15 characters or less.", new string[] {"OK"}, (button) => {
            });
            return;
        }

        if (!IsAlphaNumeric(newUsername)) {
            newUsername = syncedUsername;
            NativeDialogs.Instance.ShowMessageBox("Error", "Usernames can only contain letters and numbers (i.e. User36).", new string[] {"OK"}, (button) => {
            });
            return;
        }

        if (newUsername == syncedUsername) {
            NativeDialogs.Instance.ShowMessageBox("Error", "You tried setting your Username to the same thing... sneaky.", new string[] { "I know" }, (button) => {
            });
            return;
        }

        StartCoroutine(highScoresController.SetUsername(newUsername));
    }

    /// <summary>
    /// Null or empty gives false. char.IsLetter and char.IsNumber accept any Unicode letter or
    /// number, so a name like "Élan2" passes.
    /// </summary>
    private bool IsAlphaNumeric(string stringToVerify) {
        if (string.IsNullOrEmpty(stringToVerify)) {
            return false;
        }

        foreach (char character in stringToVerify.ToCharArray()) {
            if (!char.IsLetter(character) && !char.IsNumber(character)) {
                return false;
            }
        }

        return true;
    }

    private void highScoresController_UsernameFoundEvent(string name) {
        newUsername = name;
        syncedUsername = name;
    }

    /// <summary>
    /// Acts only while MainMenu, found on the GameObject named "Scripts", reports the settings
    /// screen. A result of 0 means the name is taken: the panel reopens with the old name. A result
    /// of 1 adopts the submitted name as synced. Any other value shows a generic error and keeps
    /// the typed text.
    /// </summary>
    private void highScoresController_UsernameChangedEvent(int result) {
        if (GameObject.Find("Scripts").GetComponent<MainMenu>().CurrentScreen == MainMenu.Screens.settings) {
            if (result == 0) {
                NativeDialogs.Instance.ShowMessageBox("Failed", "Username already exists, please enter a unique name.", new string[] {"OK"}, (button) => {
                });
                showUsernameGUI = true;
                newUsername = syncedUsername;
            } else if (result == 1) {
                syncedUsername = newUsername;
                NativeDialogs.Instance.ShowMessageBox("Success", "Username update successful!", new string[] { "OK" }, (button) => {
                    // The panel closes only when the message box is dismissed.
                    showUsernameGUI = false;
                });

            } else {
                NativeDialogs.Instance.ShowMessageBox("Error", "Failed to update Username, please try again later.", new string[] {"OK"}, (button) => {
                });
            }
        }
    }    
}
