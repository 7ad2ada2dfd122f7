/*
 * Shows a full-screen pause overlay with a sound toggle and Continue, Restart and Main Menu
 * buttons. Update toggles the pause on the back or Menu key. Pausing sets Time.timeScale to 0 and
 * clears InputEnabled. Continue, Restart and the toggle restore timeScale to 1 before starting the
 * 0.1 s coroutine that sets InputEnabled again, since WaitForSeconds counts scaled time and would
 * not advance at 0.
 */
using System.Collections;
using UnityEngine;

public class PauseMenu : ExecuteInEditMode_MonoBehavior
{
	public bool InputEnabled = true;
	public GUISkin guiSkin;

	public GUISkin LargeGuiSkin;

	public GUIStyle BoxStyle;

	public bool IsPaused { get; private set; }

	/// <summary>
	/// True means audio is off, the inverse of the audio manager's audioEnabled.
	/// </summary>
	private bool soundToggle;
	private string soundText = "Sound: OFF";

	private int buttonWidth = 256;
	private int buttonHeight = 96;
	private Texture2D texture;

	private bool isSmallScreen;
	private bool isLargeScreen;

	void Start()
	{
		IsPaused = false;

		// Below 480 px wide the screen counts as small and gets no extra button spacing. At 1024
		// px and wider the large skin is used and buttons double to 512 x 192.
		if (Screen.width < 480)
		{
			isSmallScreen = true;
		}
		else if (Screen.width >= 1024)
		{
			isLargeScreen = true;
			buttonWidth *= 2;
			buttonHeight *= 2;

		}
		else
		{
			isSmallScreen = false;
		}

		soundToggle = !SingletonBehavior<IAudioManager>.Instance.audioEnabled;
		soundText = soundToggle ? "Sound: OFF" : "Sound: ON";

		texture = new Texture2D(1, 1);
		texture.SetPixels(new[] { new Color(0.05f, 0.05f, 0.05f, 1) });
		texture.Apply();
	}

	void Update()
	{
		if (InputManager.IsBackButtonPressed() || Input.GetKeyUp(KeyCode.Menu))
		{
			TogglePauseMenu();
		}
	}

	void OnGUI()
	{
		if (isLargeScreen)
		{
			GUI.skin = LargeGuiSkin;
		}
		else
		{
			GUI.skin = guiSkin;
		}

		if (IsPaused)
		{
			ExperienceManager.showXPBar = false;
			int w = Screen.width;
			int h = Screen.height;

			GUI.BeginGroup(new Rect(0f, 0f, w, h));
			GUI.Box(new Rect(0f, 0f, w, h), string.Empty, BoxStyle);

			// Layout example with h = 800, button height 96 and offset 32: the toggle's top is at
			// 208, Continue at 336, Restart at 464 and Main Menu at 592, leaving 32 px gaps.
			bool newSoundToggle = GUI.Toggle(new Rect((w / 2) - (buttonWidth / 2), (h / 2) - (buttonHeight * 2), buttonWidth, buttonHeight), soundToggle, soundText);
			if (newSoundToggle != soundToggle)
			{
				SingletonBehavior<IAudioManager>.Instance.ToggleAudio();
				soundToggle = newSoundToggle;
				soundText = soundToggle ? "Sound: OFF" : "Sound: ON";
				// The sound effect plays only when audio has just been turned on, so it can be
				// heard.
				if (!soundToggle)
				{
					SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
				}
			}

			int extraOffset = isSmallScreen ? 0 : 32;

			if (GUI.Button(new Rect((w / 2) - (buttonWidth / 2), (h / 2) - (buttonHeight * 1) + extraOffset, buttonWidth, buttonHeight), "Continue"))
			{
				SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
				Time.timeScale = 1;
				IsPaused = false;
				StartCoroutine(EnableInput(.1f));
			}
			if (GUI.Button(new Rect((w / 2) - (buttonWidth / 2), (h / 2) + (buttonHeight * 0) + (extraOffset * 2), buttonWidth, buttonHeight), "Restart"))
			{
				SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
				if (GlobalSingleton.Mode == GlobalSingleton.GameMode.Practice)
				{
					Application.LoadLevel("PracticeMode");
				}
				else
				{
					Application.LoadLevel("Powerups");
				}

				Time.timeScale = 1;
				IsPaused = false;
				StartCoroutine(EnableInput(.1f));
			}
			if (GUI.Button(new Rect((w / 2) - (buttonWidth / 2), (h / 2) + (buttonHeight * 1) + (extraOffset * 3), buttonWidth, buttonHeight), "Main Menu"))
			{
				SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
				Time.timeScale = 1;
				IsPaused = false;
				Application.LoadLevel("MainMenu");
			}
			
			GUI.EndGroup();
		}
		else
		{
			// The XP bar is hidden while paused and shown otherwise; this is set on every OnGUI
			// call.
			ExperienceManager.showXPBar = true;
		}
	}

	public void TogglePauseMenu()
	{
		if (IsPaused)
		{
			Debug.Log("Close Pause Menu");
			IsPaused = false;
			Time.timeScale = 1;
			StartCoroutine(EnableInput(.1f));
		}
		else
		{
			Debug.Log("Open Pause Menu");
			// Input is blocked at once on pausing, but on unpausing it is restored only after the
			// short delay.
			InputEnabled = false;
			IsPaused = true;
			
			Time.timeScale = 0;
		}
	}

	private IEnumerator EnableInput(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		InputEnabled = true;
	}
}
