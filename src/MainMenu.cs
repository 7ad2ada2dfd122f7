/*
 * Drives the main menu scene. It wires the tagged menu and back buttons to input handlers, loads
 * the "Powerups" scene for the playable modes, and moves between the play, practice, settings and
 * leaderboards screens. Each move fades one sprite list out and another in, then sends
 * "TransitionMenu" to the ScreenManager on this object. CurrentScreen is the shared state:
 * HandleInput and ExecuteBackNavigation read it to pick the fade pair, and TransitionToMenu
 * updates it. Flipped mode is gated behind a purchase, and Update periodically swaps a title
 * letter for a digit and back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public OTSprite FlippedSprite;
	public OTSprite ArcadeSprite;
	
	/// <summary>
	/// Wait inside UpdateText before a letter is swapped. It is longer than the 3 s between
	/// coroutine starts, so successive swaps overlap in flight while starting 3 s apart.
	/// </summary>
	private const float timeBetweenLetterChanges = 4.75f;
	private const float timeBetweenLetterUpdateCalls = 3f;

	/// <summary>
	/// Each row pairs a title letter (column 0) with the digit (column 1) that briefly replaces it.
	/// UpdateText picks a row at random from the row count.
	/// </summary>
	private readonly char[,] charsToChange = new char[,]
	{
		{'A', '4'},
		{'T', '7'},
		{'B', '8'},
		{'S', '5'}
	};

	private enum Fade
	{
		FadeIn,
		FadeOut
	}

	public enum Screens
	{
		play,
		settings,
		practice1,
		practice2,
		leaderboards
	}

	public static OTTextSprite NextPowerupText;
	public List<OTObject> mainMenuSpritesList;
	public List<OTObject> practiceMenu1SpritesList;
	public List<OTObject> practiceMenu2SpritesList;
	public List<OTObject> settingsSpritesList;
	public List<OTObject> leaderboardsSpritesList;
	public Screens CurrentScreen;
	
	/// <summary>
	/// Handed to ScreenManager.SetScreenManagerPosition before a forward transition. Play and
	/// practice1 share the origin.
	/// </summary>
	private readonly Dictionary<Screens, Vector3> ScreenPosition = new Dictionary<Screens, Vector3>
	{
		{ Screens.play, new Vector3(0, 0, 0) },
		{ Screens.settings, new Vector3(0, -800, 0) },
		{ Screens.practice1, new Vector3(0, 0, 0) },
		{ Screens.practice2, new Vector3(-480, 0, 0) },
		{ Screens.leaderboards, new Vector3(0, 800, 0) }
	};

	private OTTextSprite titleText;
	/// <summary>
	/// Starts at 5, so the first letter-swap coroutine launches after 5 s. Update then resets it to
	/// 3 each time.
	/// </summary>
	private float elapsedTime = 5;
	private LeaderboardsScreen leaderboardsScript;
	private PracticeMenu practiceMenu;
	private ScreenManager screenManager;

	/// <summary>
	/// If flipped mode is already bought, its button shows the arcade image at once. Otherwise the
	/// handler listens for a consumed purchase so the image can change without a scene reload;
	/// OnDisable removes the handler.
	/// </summary>
	void Awake()
	{
		if (InAppBillingManager.HasPurchasedFlippedMode)
		{
			FlippedSprite.image = ArcadeSprite.image;
		}
		else
		{
			GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_consumePurchaseSucceededEvent;
		}
	}

	void OnDisable()
	{
		GoogleIABManager.consumePurchaseSucceededEvent -= GoogleIABManager_consumePurchaseSucceededEvent;
	}

	void GoogleIABManager_consumePurchaseSucceededEvent (GooglePurchase obj)
	{
		// Only the flipped-mode product switches the image. The message box callback does nothing.
		if (obj.productId == "unlockflippedmode")
		{
			FlippedSprite.image = ArcadeSprite.image;
			NativeDialogs.Instance.ShowMessageBox("Success", "Flipped Mode successfully unlocked, shoot for that high score!", new[] {"OK"}, (button) =>
			{
			});
		}
	}

	// Use this for initialization
	void Start()
	{
		titleText = (OTTextSprite) OT.ObjectByName("TitleText");
		NextPowerupText = GameObject.Find("NextPowerup").GetComponent<OTTextSprite>();
		leaderboardsScript = GameObject.Find("Leaderboards").GetComponent<LeaderboardsScreen>();
		practiceMenu = GameObject.Find("Practice").GetComponent<PracticeMenu>();
		screenManager = GetComponent<ScreenManager>();

		// Every MenuButton-tagged object must carry an OTScale9Sprite, and every BackButton an
		// OTSprite, because the GetComponent results are used unchecked.
		GameObject[] menuButtons = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject button in menuButtons)
		{
			var s = button.GetComponent<OTScale9Sprite>();
			s.onInput = HandleInput;
		}

		GameObject[] backButtons = GameObject.FindGameObjectsWithTag("BackButton");
		foreach (GameObject button in backButtons)
		{
			var s = button.GetComponent<OTSprite>();
			s.onInput = BackButtonInput;
		}

		// Resets to play and puts both the screen manager and the main menu at the origin,
		// matching ScreenPosition[play].
		CurrentScreen = Screens.play;

		ScreenManager.SetScreenManagerPosition(Vector3.zero);
		ScreenManager.SetMainMenuPosition(Vector3.zero);
	}

	private void BackButtonInput(OTObject owner)
	{
		// Acts when the click or tap finishes, not when it starts.
		if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
		{
			// ScreenManager is told about the press before navigation runs.
			ScreenManager.BackButtonInput(owner);
			ExecuteBackNavigation();
		}
	}

	private void ExecuteBackNavigation()
	{
		if (ScreenManager.CanNavigate)
		{
			switch (CurrentScreen)
			{
				// Going back from the top screen quits the application.
				case Screens.play:
					Debug.Log("Quitting application");
					Application.Quit();
					break;
				case Screens.practice1:
					TransitionToMenu(CurrentScreen, Screens.play, ScreenManager.Direction.Backward);
					break;
				case Screens.practice2:
					// While the practice menu shows its custom screen, back does nothing here.
					if (!practiceMenu.ShowCustomScreen)
					{
						TransitionToMenu(CurrentScreen, Screens.practice1, ScreenManager.Direction.Backward);
					}
					break;
				case Screens.settings:
					TransitionToMenu(CurrentScreen, Screens.play, ScreenManager.Direction.Backward);
					break;
				case Screens.leaderboards:
					TransitionToMenu(CurrentScreen, Screens.play, ScreenManager.Direction.Backward);
					break;
				default:
					throw new System.NotImplementedException("Make sure to add a case for the CurrentScreen: " + CurrentScreen);
			}
		}
	}

	public void HandleInput(OTObject owner)
	{
		if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
		{
			if (ScreenManager.CanNavigate)
			{
				// Buttons are told apart by GameObject name, and an unmatched name does nothing.
				// The mode buttons set ChoosePowerups.ModeToLoad before loading "Powerups".
				if (owner.name == "ArcadeButton")
				{
					ChoosePowerups.ModeToLoad = GlobalSingleton.GameMode.Arcade;
					Application.LoadLevel("Powerups");
				}
				else if (owner.name == "ReverseButton")
				{
					ChoosePowerups.ModeToLoad = GlobalSingleton.GameMode.Reverse;
					Application.LoadLevel("Powerups");
				}
				else if (owner.name == "FlippedButton")
				{
					// Without the purchase, the button starts a purchase instead of loading.
					// Success arrives through the consume event hooked in Awake.
					if (!InAppBillingManager.HasPurchasedFlippedMode)
					{
						SingletonBehavior<IABManager>.Instance.Purchase("unlockflippedmode");
					}
					else
					{
						ChoosePowerups.ModeToLoad = GlobalSingleton.GameMode.Flipped;
						Application.LoadLevel("Powerups");
					}
				}
				else if (owner.name == "PracticeButton")
				{
					ChoosePowerups.ModeToLoad = GlobalSingleton.GameMode.Practice;
					ScreenManager.SetScreenManagerPosition(ScreenPosition[Screens.practice1]);
					TransitionToMenu(CurrentScreen, Screens.practice1, ScreenManager.Direction.Forward);
				}
				else if (owner.name == "LeaderboardsButton")
				{
					ScreenManager.SetScreenManagerPosition(ScreenPosition[Screens.leaderboards]);
					TransitionToMenu(CurrentScreen, Screens.leaderboards, ScreenManager.Direction.Forward);
				}
				else if (owner.name == "SettingsButton")
				{
					ScreenManager.SetScreenManagerPosition(ScreenPosition[Screens.settings]);
					TransitionToMenu(CurrentScreen, Screens.settings, ScreenManager.Direction.Forward);
				}
			}
		}
	}

	/// <summary>
	/// Picks the list to fade out and the list to fade in from fromScreen and direction, then
	/// stores toScreen and sends direction to ScreenManager's TransitionMenu. Going forward from
	/// play throws unless toScreen is practice1, settings or leaderboards. Forward from practice1
	/// always fades to practice2, whatever toScreen is. Unlisted pairs fade nothing but still
	/// update CurrentScreen and send the message.
	/// </summary>
	public void TransitionToMenu(Screens fromScreen, Screens toScreen, ScreenManager.Direction direction)
	{
		if (direction == ScreenManager.Direction.Forward)
		{
			switch (fromScreen)
			{
				case Screens.play:
					switch (toScreen)
					{
						case Screens.practice1:
							FadeSprites(mainMenuSpritesList, Fade.FadeOut);
							FadeSprites(practiceMenu1SpritesList, Fade.FadeIn);
							break;
						case Screens.settings:
							FadeSprites(mainMenuSpritesList, Fade.FadeOut);
							FadeSprites(settingsSpritesList, Fade.FadeIn);
							break;
						case Screens.leaderboards:
							FadeSprites(mainMenuSpritesList, Fade.FadeOut);
							FadeSprites(leaderboardsSpritesList, Fade.FadeIn);
							// Leaderboard data is refreshed as its sprites begin fading in.
							leaderboardsScript.UpdateLeaderboard();
							break;
						default:
							throw new System.NotImplementedException("Add the 'toScreen' case");
					}
					break;

				case Screens.practice1:
					FadeSprites(practiceMenu1SpritesList, Fade.FadeOut);
					FadeSprites(practiceMenu2SpritesList, Fade.FadeIn);
					break;
				case Screens.settings:
					FadeSprites(mainMenuSpritesList, Fade.FadeOut);
					FadeSprites(settingsSpritesList, Fade.FadeIn);
					break;
			}
		}
		else
		{
			switch (fromScreen)
			{
				case Screens.practice1:
					FadeSprites(practiceMenu1SpritesList, Fade.FadeOut);
					FadeSprites(mainMenuSpritesList, Fade.FadeIn);
					break;
				case Screens.practice2:
					FadeSprites(practiceMenu2SpritesList, Fade.FadeOut);
					FadeSprites(practiceMenu1SpritesList, Fade.FadeIn);
					break;
				case Screens.settings:
					FadeSprites(settingsSpritesList, Fade.FadeOut);
					FadeSprites(mainMenuSpritesList, Fade.FadeIn);
					break;
				case Screens.leaderboards:
					FadeSprites(leaderboardsSpritesList, Fade.FadeOut);
					FadeSprites(mainMenuSpritesList, Fade.FadeIn);
					break;
			}
		}

		CurrentScreen = toScreen;

		screenManager.SendMessage("TransitionMenu", direction);
	}

	/// <summary>
	/// Fading in makes each sprite visible at alpha 0 and tweens it to 1 over 0.4 s; fading out
	/// tweens it to 0 over 0.4 s. Both name a completion method on this object with the sprite as
	/// its argument, so the final state is set exactly. Every element must be an OTSprite for the
	/// casts.
	/// </summary>
	private void FadeSprites(List<OTObject> spritesToFade, Fade fade)
	{
		if (fade == Fade.FadeIn)
		{
			foreach (OTObject o in spritesToFade)
			{
				o.renderer.enabled = true;
				var s = (OTSprite) o;
				s.alpha = 0;

				// One leaderboard sprite and one mode sprite are held at alpha 0: index 1 when
				// index 0 lies within 5 units of x = 0, otherwise index 0. For example,
				// leaderboardSprites[0] at x = 2 gives offset 1, so leaderboardSprites[1] gets no
				// tween. This runs for every list faded in, so both lists need the indexed
				// elements.
				int leaderBoardsOffset = Mathf.Abs(leaderboardsScript.leaderboardSprites[0].position.x) < 5 ? 1 : 0;
				int modeSpriteOffset = Mathf.Abs(leaderboardsScript.modeSprites[0].position.x) < 5 ? 1 : 0;
				if (o != leaderboardsScript.leaderboardSprites[leaderBoardsOffset] && o != leaderboardsScript.modeSprites[modeSpriteOffset])
				{
					iTween.FadeTo(o.gameObject, new Hashtable
					{
						{"alpha", 1f},
						{"time", .4f},
						{"oncomplete", "FadeInComplete"},
						{"oncompleteparams", o},
						{"oncompletetarget", gameObject}
					});
				}
			}
		}
		else
		{
			foreach (OTObject o in spritesToFade)
			{
				iTween.FadeTo(o.gameObject, new Hashtable
				{
					{"alpha", 0f},
					{"time", .4f},
					{"oncomplete", "FadeOutComplete"},
					{"oncompleteparams", o},
					{"oncompletetarget", gameObject}
				});
			}
		}
	}

	private void FadeInComplete(OTSprite sprite)
	{
		sprite.alpha = 1;
	}

	/// <summary>
	/// Disabling the renderer stops hidden sprites from drawing. FadeSprites re-enables it on fade
	/// in.
	/// </summary>
	private void FadeOutComplete(OTSprite sprite)
	{
		sprite.alpha = 0;
		sprite.renderer.enabled = false;
	}

	// Update is called once per frame
	void Update()
	{
		// The hardware back key shares the on-screen back navigation but skips
		// ScreenManager.BackButtonInput.
		if (InputManager.IsBackButtonPressed())
		{
			ExecuteBackNavigation();
		}

		elapsedTime -= Time.deltaTime;

		// Example: the first coroutine starts at 5 s and swaps at 9.75 s. The next starts at 8 s
		// and swaps at 12.75 s, and one more follows every 3 s.
		if (elapsedTime <= 0)
		{
			elapsedTime = timeBetweenLetterUpdateCalls;
			StartCoroutine(UpdateText(timeBetweenLetterChanges));
		}
	}

	IEnumerator UpdateText(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		// Integer Random.Range excludes its maximum, so this gives 2, 3 or 4 tenths, a revert
		// delay of 0.2 to 0.4 s. The row index below is likewise 0 to 3.
		float randomSwitchBackTime = Random.Range(2, 5) / 10.0f;
		int randomInt = Random.Range(0, charsToChange.GetLength(0));
		char randomChar = charsToChange[randomInt, 0];
		// Replace swaps every occurrence of the letter, case-sensitively.
		titleText.text = titleText.text.Replace(randomChar, charsToChange[randomInt, 1]);
		StartCoroutine(RevertText(randomSwitchBackTime, randomInt));
	}

	IEnumerator RevertText(float waitTime, int index)
	{
		yield return new WaitForSeconds(waitTime);
		// Uses the same row index, turning every occurrence of that digit back into its letter.
		titleText.text = titleText.text.Replace(charsToChange[index, 1], charsToChange[index, 0]);
	}
}
