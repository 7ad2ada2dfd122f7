/*
 * Runs a two-step practice menu in which the player picks an operation, then a difficulty, before
 * the practice scene loads. A mode button records the operation in GameplayMode_Practice and moves
 * to the difficulty screen. A preset difficulty button then loads the scene directly. The Custom
 * button sets ShowCustomScreen instead, so OnGUI disables the difficulty buttons and draws a panel
 * with low and high range fields. Start on that panel parses both fields, requires low ≤ high,
 * stores the range and loads the scene; Cancel or the back button clears the flag. The chosen mode
 * is shared state, because it sets the upper limit ParseHighValue accepts.
 */
using System;
using UnityEngine;

using MathBuster2;

public class PracticeMenu : MonoBehaviour {
    /// <summary>
    /// Start gives each of these ChooseModeInput as its input handler, and that handler tells the
    /// buttons apart only by GameObject name.
    /// </summary>
    public OTScale9Sprite[] modeButtons;
    public OTScale9Sprite[] difficultyButtons;
    public GUISkin GuiSkin;
    public GUISkin GuiSkinLarge;
	/// <summary>
	/// Height of the custom-range panel, set in Start: 65% of screen height below 480 px width,
	/// otherwise 45%, so a 1024x800 screen gives 360.
	/// </summary>
	public float height;
	/// <summary>
	/// While true, OnGUI draws the custom panel and keeps the difficulty buttons disabled, and
	/// ChooseDifficultyInput ignores presses and releases.
	/// </summary>
	public bool ShowCustomScreen;

	public GUIStyle guiStyleLarge, guiStyleSmall;

	/// <summary>
	/// Holds the enum's default value until a mode button is released; ParseHighValue reads it to
	/// pick its maximum.
	/// </summary>
	private Sign modeChosen;
    private GlobalSingleton.PracticeDifficulty difficultyChosen;

    /// <summary>
    /// Text buffers for the two IMGUI text fields, kept across frames because TextField returns the
    /// edited string on every call; they give a starting range of 0 to 5.
    /// </summary>
    private string lowRangeText = "0";
    private string highRangeText = "5";
    /// <summary>
    /// Written only by ParseLowValue and ParseHighValue, through TryParse's out argument.
    /// </summary>
    private int lowRangeValue;
    private int highRangeValue;

    /// <summary>
    /// Set when a press begins inside ChooseDifficultyInput and cleared on every release, so a
    /// preset is chosen only when this handler saw the press before the release.
    /// </summary>
    private bool wasTouchStarted;

	private string parseErrorString;

	private MainMenu mainMenuScript;

	// Use this for initialization
	void Start () {
		mainMenuScript = GameObject.Find( "Scripts" ).GetComponent<MainMenu>();

        // Puts this menu at x 480 and the difficulty tab at x 960, side by side horizontally.
        transform.position = new Vector2(480, 0f);
        GameObject.Find("ChooseDifficultyTab").transform.position = new Vector2(960, 0f);
        ShowCustomScreen = false;

	    // Once OnGUI runs with the custom screen hidden, it re-enables these buttons on each call.
	    EnableDifficultyButtons(false);

		foreach (OTScale9Sprite button in modeButtons) {
			button.onInput = ChooseModeInput;
		}

	    foreach (OTScale9Sprite button in difficultyButtons)
	    {
	        button.onInput = ChooseDifficultyInput;
	    }

        height = Screen.width < 480 ? Screen.height * 0.65f : Screen.height * 0.45f;

        // The back button only closes the custom panel here; with the panel hidden it does nothing
        // in this class.
        ScreenManager.BackButtonEvent += delegate {
            if ( ShowCustomScreen )
                ShowCustomScreen = !ShowCustomScreen;
        };
	}

	void ChooseModeInput( OTObject owner ) {
		// Acts on release, not on press; a name matching none of the six keeps the previous mode
		// but still stores it and transitions.
		if ( InputManager.IsTouchOrClickFinished( InputManager.Button.MouseLeftClickOrMobileTap ) ) {
			if ( owner.name == "AdditionButton" ) {
				Debug.Log( "AdditionButton" );
                modeChosen = Sign.Add;
            }
			else if ( owner.name == "SubtractionButton" ) {
				Debug.Log( "SubtractionButton" );
			    modeChosen = Sign.Sub;
			}
			else if ( owner.name == "MultiplicationButton" ) {
				Debug.Log( "MultiplicationButton" );
			    modeChosen = Sign.Mul;
			}
			else if ( owner.name == "DivisionButton" ) {
				Debug.Log( "DivisionButton" );
			    modeChosen = Sign.Div;
            }
			else if ( owner.name == "SquaredButton" ) {
				Debug.Log( "SquaredButton" );
			    modeChosen = Sign.Squared;
			}
			else if ( owner.name == "SquareRootButton" ) {
				Debug.Log( "SquareRootButton" );
                modeChosen = Sign.SquareRoot;
			}

		    GameplayMode_Practice.MathType = modeChosen;
		    mainMenuScript.TransitionToMenu(MainMenu.Screens.practice1, MainMenu.Screens.practice2,
		        ScreenManager.Direction.Forward);

		}
	}

    void ChooseDifficultyInput(OTObject owner)
    {
        if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap) && !ShowCustomScreen)
        {
            // Custom acts on any release without needing wasTouchStarted, and it is the only
            // branch that also writes GlobalSingleton.Difficulty_Practice.
            if (owner.name == "CustomButton")
            {
                GameplayMode_Practice.Difficulty = GlobalSingleton.PracticeDifficulty.Custom;
                GlobalSingleton.Difficulty_Practice = GlobalSingleton.PracticeDifficulty.Custom;
                ShowCustomScreen = true;
            }
            else if ( wasTouchStarted )
            {
                if (owner.name == "EasyButton")
                {
                    difficultyChosen = GlobalSingleton.PracticeDifficulty.Easy;
                }
                else if (owner.name == "NormalButton")
                {
                    difficultyChosen = GlobalSingleton.PracticeDifficulty.Normal;
                }
                else if (owner.name == "HardButton")
                {
                    difficultyChosen = GlobalSingleton.PracticeDifficulty.Hard;
                }
                else if (owner.name == "InsaneButton")
                {
                    difficultyChosen = GlobalSingleton.PracticeDifficulty.Insane;
                }
            
                // If the name matches no preset, difficultyChosen keeps its earlier value and the
                // game still starts.
                GameplayMode_Practice.Difficulty = difficultyChosen;
                StartGame();
            }

            wasTouchStarted = false;
        }

        // The press check comes after the release branch, so a press sets the flag only for a
        // later release.
        if (InputManager.IsTouchOrClickStarted(InputManager.Button.MouseLeftClickOrMobileTap) && !ShowCustomScreen)
        {
            wasTouchStarted = true;
        }
    }

    void StartGame() {
        // Loads the scene by name; mode, difficulty and range must be written to
        // GameplayMode_Practice before this call.
        Application.LoadLevel("PracticeMode");
	}

	void OnGUI() {
        // Unity can call OnGUI several times per frame (layout, repaint, input events), so this
        // skin and layout code reruns on each call.
        if (Screen.width >= 1024)
            GUI.skin = GuiSkinLarge;
        else
            GUI.skin = GuiSkin;

        // widthOffset is the width of the Start and Cancel buttons: 150 at 1024 px or wider,
        // otherwise 100.
        int buttonWidth = Screen.width;
        int widthOffset = 100;
        if ( Screen.width >= 1024 ) {
            buttonWidth = Screen.width / 2;
            widthOffset = 150;
        }

		if ( ShowCustomScreen ) {
            EnableDifficultyButtons( false );
			float yOffset = Screen.width < 480 ? Screen.height * 0.25f : Screen.height * 0.25f;
            // An 800 px wide screen gives 0.7 * 800 = 560; a 1200 px screen gives 600. The panel
            // is then centred horizontally.
            float width = Screen.width >= 1024 ? Screen.width / 2 : buttonWidth * 0.7f;
            GUILayout.BeginArea( new Rect( Screen.width / 2 - width / 2, yOffset, width, height ), guiStyleLarge  );
   				GUILayout.BeginVertical( "box" );
   					GUILayout.FlexibleSpace();
				// Narrow screens use guiStyleLarge for the title, guiStyleSmall for labels and 50
				// px buttons; wide screens use the skin title, guiStyleLarge labels and 100 px
				// buttons.
				if (Screen.width < 1024)
				{
					GUILayout.BeginHorizontal();
            		GUILayout.FlexibleSpace();
					GUILayout.Label( "Set Custom Range", guiStyleLarge );
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
					GUILayout.Space( 25f );
		   			
		   			// Enter only validates both fields, resetting bad text and showing dialogs; it
		   			// never starts the game.
		   			if ( Event.current.type == EventType.keyDown ) {
		                if ( Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter ) {
		                    ParseLowValue();
		                    ParseHighValue();
		                }
		            }    

					GUILayout.Label( "Low Range", guiStyleSmall );
					GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						// The field accepts at most 4 characters, so the longest positive entry is
						// 9999.
						lowRangeText = GUILayout.TextField( lowRangeText, 4, GUILayout.Width( 200 ) );
						GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
		            GUILayout.Space( 25f );
					
					GUILayout.Label( "High Range", guiStyleSmall );
					GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						highRangeText = GUILayout.TextField( highRangeText, 4, GUILayout.Width( 200 ) );
						GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
		            GUILayout.Space( 25f );

		            GUILayout.BeginHorizontal();
		            GUILayout.FlexibleSpace();
		            if (GUILayout.Button("Start", GUILayout.Width(widthOffset), GUILayout.Height(50f)))
		            {
						// The || short-circuits, so the high value is not parsed when the low
						// value fails. Returning early must close the horizontal, vertical and
						// area groups opened above, or GUILayout reports unbalanced groups.
						if ( !ParseLowValue() || !ParseHighValue() ) {
							GUILayout.EndHorizontal();
							GUILayout.EndVertical();
							GUILayout.EndArea();
			               	return;
						}

		                // Equal bounds are allowed: low 3 and high 3 start a game, while low 10
		                // and high 3 show the error dialog.
		                if ( lowRangeValue <= highRangeValue ) {
							SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");

		                    GameplayMode_Practice.LowRange = lowRangeValue;
		                    Debug.Log("low range: " + GameplayMode_Practice.LowRange);
		                    GameplayMode_Practice.HighRange = highRangeValue;
		                    Debug.Log("high range: " + GameplayMode_Practice.HighRange);

		                    StartGame();
		                } else {
		                    string errorString = "High Range must be greater than or equal to Low Range.";
                            Debug.LogError(errorString);

                            // The dialog callback does nothing, so the panel stays open for
                            // another try.
                            NativeDialogs.Instance.ShowMessageBox("Error", errorString, new[] { "OK" }, (string button) =>
                            {
		                    });	
		                }
		            }
		            GUILayout.FlexibleSpace();
		            if (GUILayout.Button("Cancel", GUILayout.Width(widthOffset), GUILayout.Height(50f)))
		            {
						SingletonBehavior<IAudioManager>.Instance.PlaySfx("BackButton");
		                // The difficulty buttons come back on the next OnGUI call through the else
		                // branch below.
		                ShowCustomScreen = false;
		            }
		            GUILayout.FlexibleSpace();
		            GUILayout.EndHorizontal();
				}
				else
				{
					GUILayout.BeginHorizontal();
            		GUILayout.FlexibleSpace();
					GUILayout.Label( "Set Custom Range" );
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
					GUILayout.Space( 25f );
		   			
		   			if ( Event.current.type == EventType.keyDown ) {
		                if ( Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter ) {
		                    ParseLowValue();
		                    ParseHighValue();
		                }
		            }    

					GUILayout.Label( "Low Range", guiStyleLarge );
					GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						lowRangeText = GUILayout.TextField( lowRangeText, 4, GUILayout.Width( 200 ) );
						GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
		            GUILayout.Space( 25f );
					
					GUILayout.Label( "High Range", guiStyleLarge );
					GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						highRangeText = GUILayout.TextField( highRangeText, 4, GUILayout.Width( 200 ) );
						GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
		            GUILayout.Space( 25f );

		            GUILayout.BeginHorizontal();
		            GUILayout.FlexibleSpace();
		            if (GUILayout.Button("Start", GUILayout.Width(widthOffset), GUILayout.Height(100f)))
		            {
						// Same validation and early group closing as the narrow-screen branch.
						if ( !ParseLowValue() || !ParseHighValue() ) {
							GUILayout.EndHorizontal();
							GUILayout.EndVertical();
							GUILayout.EndArea();
			               	return;
						}

		                if ( lowRangeValue <= highRangeValue ) {
							SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");

		                    GameplayMode_Practice.LowRange = lowRangeValue;
		                    Debug.Log("low range: " + GameplayMode_Practice.LowRange);
		                    GameplayMode_Practice.HighRange = highRangeValue;
		                    Debug.Log("high range: " + GameplayMode_Practice.HighRange);

		                    StartGame();
		                } else {
		                    string errorString = "High Range must be greater than or equal to Low Range.";
                            Debug.LogError(errorString);

                            NativeDialogs.Instance.ShowMessageBox("Error", errorString, new[] { "OK" }, (string button) =>
                            {
		                    });	
		                }
		            }
		            GUILayout.FlexibleSpace();
		            if (GUILayout.Button("Cancel", GUILayout.Width(widthOffset), GUILayout.Height(100f)))
		            {
						SingletonBehavior<IAudioManager>.Instance.PlaySfx("BackButton");
		                ShowCustomScreen = false;
		            }
		            GUILayout.FlexibleSpace();
		            GUILayout.EndHorizontal();
				}

   					GUILayout.FlexibleSpace();	
   				GUILayout.EndVertical();
   			GUILayout.EndArea();
		} else {
            // Runs on every OnGUI call while the panel is hidden, undoing the disable done in
            // Start.
            EnableDifficultyButtons( true );
        }
	}

    void EnableDifficultyButtons(bool enabled)
    {
        for (int i = 0; i < difficultyButtons.Length; i++)
        {
            // Toggles registerInput on each difficulty button.
            difficultyButtons[i].registerInput = enabled;
        }
    }

    bool ParseHighValue() {
        Debug.Log("highRangeText is: " + highRangeText);

        // TryParse leaves highRangeValue at 0 on failure; the check below replaces it anyway.
        bool isParsedSuccessfully = Int32.TryParse(highRangeText, out highRangeValue);

	    // Add and Sub use GameplayMode_Practice.HighRangeMax; every other mode caps at 99. For
	    // multiplication, "150" is rejected and "99" is accepted because the test is strictly
	    // greater-than.
	    int maxRange = modeChosen == Sign.Add || modeChosen == Sign.Sub ? GameplayMode_Practice.HighRangeMax : 99;

		//parse error
		if ( !isParsedSuccessfully || highRangeValue > maxRange ) {
			// Resets both the value and the visible text to 5, so the field shows valid input
			// after the dialog.
			highRangeValue = 5;
			highRangeText = highRangeValue.ToString();

			parseErrorString = string.Format("High Range must be a WHOLE number (i.e. 5, 12 or 25) and less than {0}.", maxRange);

			NativeDialogs.Instance.ShowMessageBox( "Error", parseErrorString, new[] { "OK" }, delegate( string button ) {
        	} );

			return false;
		}

		Debug.Log("High value parsed successfully: " + highRangeValue);
		return true;
    }

    bool ParseLowValue() {
        Debug.Log("lowRangeText is: " + lowRangeText);

        // TryParse accepts a leading sign, so "-3" parses and is then rejected by the negative
        // check.
        bool isParsedSuccessfully = Int32.TryParse(lowRangeText, out lowRangeValue);

        //parse error
		if ( !isParsedSuccessfully || lowRangeValue < 0 ) {
			// The low value has no upper limit here; the caller's low ≤ high test catches a low
			// value above the high one.
			lowRangeValue = 0;
			lowRangeText = lowRangeValue.ToString();

			parseErrorString = "Low Range must be a WHOLE number (i.e. 4, 7 or 20) and non-negative.";
			
			NativeDialogs.Instance.ShowMessageBox( "Error", parseErrorString, new[] { "OK" }, delegate( string button ) {
        	} );

			return false;
		}

		Debug.Log("Low value parsed successfully: " + lowRangeValue);
		return true;
    }
}
