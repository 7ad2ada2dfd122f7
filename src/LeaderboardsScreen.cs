using UnityEngine;
using System.Collections;

public class LeaderboardsScreen : MonoBehaviour
{

	// Constants
	private const int scoresPerPage = 10;
	private const string loadingBaseText = "Fetching scores";

    //Transition times
    private const float filterTransitionTime = 0.33f;
    private const float textOffset = 150f;

	// Configuration
	public OTTextSprite PlayerRank;
	public OTTextSprite PlayerName;
	public OTTextSprite PlayerScore;
    public OTSprite PlayerBackground;

	[SerializeField] 
    private Leaderboards.LeaderboardMode leaderboardMode;
    /// <summary>
    /// The filter is static, so it is shared by every instance and kept when the screen is
    /// recreated. The mode is a per-instance serialized field.
    /// </summary>
    private static Leaderboards.LeaderboardFilter leaderboardFilter = Leaderboards.LeaderboardFilter.Today;
	[SerializeField] 
	private int currentPage = 0;

    //Important clickables
    public OTSprite previousButton, nextButton, refreshButton;

    public OTSprite leaderboardLeftButton, leaderboardRightButton, filterLeftButton, filterRightButton;
    public OTTextSprite[] leaderboardSprites, modeSprites;

	// Internal
	private OTTextSprite loadingText;
	private OTTextSprite[] playerRank;
	private OTTextSprite[] playerName;
	private OTTextSprite[] playerScore;

	private OTSprite[] playerBackgroundRectL;
	private OTSprite[] playerBackgroundRectR;

	private HighScoresController highScoresController;

	private void Awake()
	{
		// The screen is moved to this fixed position as soon as it wakes, before any rows are
		// built.
		gameObject.transform.position = new Vector2(480, -800);

		highScoresController = GetComponent<HighScoresController>();
		if(highScoresController == null){
			Debug.LogError("Failed to find HighScoresController object. Make sure to add the HighScoresController script to an object in your scene.");
		}

		previousButton.onInput = new OTObject.ObjectDelegate(ButtonInput);
		nextButton.onInput = new OTObject.ObjectDelegate(ButtonInput);
		refreshButton.onInput = new OTObject.ObjectDelegate(ButtonInput);

		// Initialize Unity3D arrays
		playerRank = new OTTextSprite[scoresPerPage];
		playerName = new OTTextSprite[scoresPerPage];
		playerScore = new OTTextSprite[scoresPerPage];
		playerBackgroundRectL = new OTSprite[scoresPerPage];
		playerBackgroundRectR = new OTSprite[scoresPerPage];


		PlayerRank.visible = false;
		PlayerName.visible = false;
		PlayerScore.visible = false;
		PlayerBackground.visible = false;

        // This requires a scene object named Title_LoadingScores that has an OTTextSprite. If it
        // is missing, Awake throws here and no rows are created.
        loadingText = GameObject.Find("Title_LoadingScores").GetComponent<OTTextSprite>();
        loadingText.text = loadingBaseText;

        // Create score textfields and backgrounds

		float y = PlayerRank.position.y;
		for (int i = 0; i < scoresPerPage; i++)
        {
			playerBackgroundRectL[i] = (Instantiate(PlayerBackground.gameObject) as GameObject).GetComponent<OTSprite>();
			playerBackgroundRectL[i].transform.parent = PlayerBackground.transform.parent;
			playerBackgroundRectL[i].position = new Vector2(-240, y);
			// Even rows get the darker tint and odd rows the lighter one, which gives alternating
			// stripes. Both rectangles in a row use the same colour.
			playerBackgroundRectL[i].tintColor = (i % 2 == 0) 
				? new Color(00f / 255f, 72f / 255f, 107f / 255f)
				: new Color(09f / 255f, 89f / 255f, 128f / 255f);

			playerBackgroundRectR[i] = (Instantiate(PlayerBackground.gameObject) as GameObject).GetComponent<OTSprite>();
            // This depth keeps the right-hand rectangle in front of or behind the other sprites,
            // depending on Orthello's depth order. The left rectangle keeps the template's depth.
            playerBackgroundRectR[i].depth = -6;
			playerBackgroundRectR[i].transform.parent = PlayerBackground.transform.parent;
			// The right-hand rectangle is textOffset (150) wide, with the same height as the
			// template.
			playerBackgroundRectR[i].size = new Vector2(textOffset, playerBackgroundRectR[i].size.y);
			playerBackgroundRectR[i].position = new Vector2(135, y);
			playerBackgroundRectR[i].tintColor = (i % 2 == 0) 
				? new Color(00f / 255f, 72f / 255f, 107f / 255f)
				: new Color(09f / 255f, 89f / 255f, 128f / 255f);

			playerRank[i] = (Instantiate(PlayerRank.gameObject) as GameObject).GetComponent<OTTextSprite>();
			// The clones share the template's parent so they move with the screen. The templates
			// themselves are about to be destroyed.
			playerRank[i].transform.parent = PlayerBackground.transform.parent;
			playerRank[i].position = new Vector2(PlayerRank.position.x, y);

			playerName[i] = (Instantiate(PlayerName.gameObject) as GameObject).GetComponent<OTTextSprite>();
			playerName[i].transform.parent = PlayerBackground.transform.parent;
			playerName[i].position = new Vector2(PlayerName.position.x, y);

			playerScore[i] = (Instantiate(PlayerScore.gameObject) as GameObject).GetComponent<OTTextSprite>();
			playerScore[i].transform.parent = PlayerBackground.transform.parent;
			playerScore[i].position = new Vector2(PlayerScore.position.x, y);

			y -= 53;
		}

		// Delete the static player information placeholders
		OT.DestroyObject(PlayerBackground);
		OT.DestroyObject(PlayerRank);
		OT.DestroyObject(PlayerName);
		OT.DestroyObject(PlayerScore);
	}

	private void Start()
	{
        //Text sprites which we can scroll around
        leaderboardSprites[0].text = Leaderboards.Mode[leaderboardMode];
        // The second label starts invisible. It only appears when a transition slides it in.
        leaderboardSprites[1].alpha = 0;

        modeSprites[0].text = Leaderboards.Filter[leaderboardFilter];
        modeSprites[1].alpha = 0;

        //Leaderboards mode buttons
        leaderboardLeftButton.onInput += (OTObject owner) =>
        {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                //Stop all current coroutines
                base.StopAllCoroutines();

                //First text set the second one we are going to scroll to
                leaderboardSprites[0].text = Leaderboards.Mode[leaderboardMode];
                // The outgoing label is forced back to centre and full opacity, because an
                // interrupted earlier tween may have left it partway through a move or fade.
                leaderboardSprites[0].position = new Vector2(0, leaderboardSprites[0].position.y);
                leaderboardSprites[0].alpha = 1;

                //Decrement the mode
                leaderboardMode--;
                // Mode values are treated as 0 to 3, since the right button wraps past 3 to
                // Arcade. Stepping left from the first value wraps to Level.
                if ((int)leaderboardMode < 0)
                {
                    leaderboardMode = Leaderboards.LeaderboardMode.Level;
                }
                
                //Second text set it the previous mode (on the right side of the sprite)
                leaderboardSprites[1].text = Leaderboards.Mode[leaderboardMode];
                leaderboardSprites[1].position = new Vector2(textOffset, leaderboardSprites[1].position.y);
                leaderboardSprites[1].alpha = 0;

                //Tween our first sprite away to the left
                iTween.MoveTo(leaderboardSprites[0].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "x", leaderboardSprites[0].position.x - textOffset }
                    });

                // The completion callback is found by method name on this GameObject. Renaming
                // LeaderboardModeTransitionComplete breaks this call without any compile error.
                iTween.FadeTo(leaderboardSprites[0].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "alpha", 0f },
                        { "oncomplete", "LeaderboardModeTransitionComplete" },
                        { "oncompleteparams", new System.Collections.Hashtable() {{ "index", 0 }, {"alpha", 0f}}},
                        { "oncompletetarget", gameObject }
                 });

                //Tween our second sprite into place from the right
                iTween.MoveTo(leaderboardSprites[1].gameObject, new System.Collections.Hashtable() {        
                        { "time", filterTransitionTime },
                        { "x", 0.1f }               
                    });

                iTween.FadeTo(leaderboardSprites[1].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "alpha", 1f },
                        { "oncomplete", "LeaderboardModeTransitionComplete" },
                        { "oncompleteparams", new System.Collections.Hashtable() {{ "index", 1 }, {"alpha", 1f}}},
                        { "oncompletetarget", gameObject }
                 });

                //Update the leaderboard
                currentPage = 0;
                UpdateLeaderboard();
           }
        };

        leaderboardRightButton.onInput += (OTObject owner) =>
        {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                //Stop all current coroutines
                base.StopAllCoroutines();

                //First text set the second one we are going to scroll to
                leaderboardSprites[0].text = Leaderboards.Mode[leaderboardMode];
                leaderboardSprites[0].position = new Vector2(0, leaderboardSprites[0].position.y);
                leaderboardSprites[0].alpha = 1;

                //Increment the mode (the one we are going to cycle to on the right)
                leaderboardMode++;
                // Adding a mode beyond index 3 needs this bound changed, together with the wrap
                // target in the left-button handler.
                if ((int)leaderboardMode > 3)
                {
                    leaderboardMode = Leaderboards.LeaderboardMode.Arcade;
                }

                //Second text set it the previous mode (on the left side of the sprite)
                leaderboardSprites[1].text = Leaderboards.Mode[leaderboardMode];
                leaderboardSprites[1].position = new Vector2(-textOffset, leaderboardSprites[1].position.y);
                leaderboardSprites[1].alpha = 0;

                //Tween our first sprite away to the right
                iTween.MoveTo(leaderboardSprites[0].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "x", leaderboardSprites[0].position.x + textOffset }
                    });

                iTween.FadeTo(leaderboardSprites[0].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "alpha", 0f },
                        { "oncomplete", "LeaderboardModeTransitionComplete" },
                        { "oncompleteparams", new System.Collections.Hashtable() {{ "index", 0 }, {"alpha", 0f}}},
                        { "oncompletetarget", gameObject }
                 });

                //Tween our second sprite into place from the left
                iTween.MoveTo(leaderboardSprites[1].gameObject, new System.Collections.Hashtable() {        
                        { "time", filterTransitionTime },
                        { "x", 0.1f }               
                    });

                iTween.FadeTo(leaderboardSprites[1].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "alpha", 1f },
                        { "oncomplete", "LeaderboardModeTransitionComplete" },
                        { "oncompleteparams", new System.Collections.Hashtable() {{ "index", 1 }, {"alpha", 1f}}},
                        { "oncompletetarget", gameObject }
                 });

                //Update the leaderboard
                currentPage = 0;
                UpdateLeaderboard();
            }
        };

        filterLeftButton.onInput += (OTObject owner) =>
        {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                //Stop all current coroutines
                base.StopAllCoroutines();

                //First text set the second one we are going to scroll to
                modeSprites[0].text = Leaderboards.Filter[leaderboardFilter];
                modeSprites[0].position = new Vector2(0, modeSprites[0].position.y);
                modeSprites[0].alpha = 1;

                //Decrement the filter (the one we are going to cycle to on the left)
                leaderboardFilter--;
                // Filter values are treated as 0 to 2. Stepping left from Today wraps to AroundMe,
                // and the right button wraps past 2 back to Today.
                if ((int)leaderboardFilter < 0)
                {
                    leaderboardFilter = Leaderboards.LeaderboardFilter.AroundMe;
                }

                //Second text set it the previous mode (on the right side of the sprite)
                modeSprites[1].text = Leaderboards.Filter[leaderboardFilter];
                modeSprites[1].position = new Vector2(textOffset, modeSprites[1].position.y);
                modeSprites[1].alpha = 0;

                //Tween our first sprite away to the left
                iTween.MoveTo(modeSprites[0].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "x", modeSprites[0].position.x - textOffset }
                    });

                iTween.FadeTo(modeSprites[0].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "alpha", 0f },
                        { "oncomplete", "LeaderboardFilterTransitionComplete" },
                        { "oncompleteparams", new System.Collections.Hashtable() {{ "index", 0 }, {"alpha", 0f}}},
                        { "oncompletetarget", gameObject }
                 });

                //Tween our second sprite into place from the right
                iTween.MoveTo(modeSprites[1].gameObject, new System.Collections.Hashtable() {        
                        { "time", filterTransitionTime },
                        { "x", 0.1f }               
                    });

                iTween.FadeTo(modeSprites[1].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "alpha", 1f },
                        { "oncomplete", "LeaderboardFilterTransitionComplete" },
                        { "oncompleteparams", new System.Collections.Hashtable() {{ "index", 1 }, {"alpha", 1f}}},
                        { "oncompletetarget", gameObject }
                 });

                //Update the leaderboard
                UpdateLeaderboard();
            }
        };

        filterRightButton.onInput += (OTObject owner) =>
        {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                //Stop all current coroutines
                base.StopAllCoroutines();

                //First text set the second one we are going to scroll to
                modeSprites[0].text = Leaderboards.Filter[leaderboardFilter];
                modeSprites[0].position = new Vector2(0, modeSprites[0].position.y);
                modeSprites[0].alpha = 1;

                //Increment the mode (the one we are going to cycle to on the right)
                leaderboardFilter++;
                if ((int)leaderboardFilter > 2)
                {
                    leaderboardFilter = Leaderboards.LeaderboardFilter.Today;
                }

                //Second text set it the previous mode (on the left side of the sprite)
                modeSprites[1].text = Leaderboards.Filter[leaderboardFilter];
                modeSprites[1].position = new Vector2(-textOffset, modeSprites[1].position.y);
                modeSprites[1].alpha = 0;

                //Tween our first sprite away to the right
                iTween.MoveTo(modeSprites[0].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "x", modeSprites[0].position.x + textOffset }
                    });

                iTween.FadeTo(modeSprites[0].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "alpha", 0f },
                        { "oncomplete", "LeaderboardFilterTransitionComplete" },
                        { "oncompleteparams", new System.Collections.Hashtable() {{ "index", 0 }, {"alpha", 0f}}},
                        { "oncompletetarget", gameObject }
                 });

                //Tween our second sprite into place from the left
                iTween.MoveTo(modeSprites[1].gameObject, new System.Collections.Hashtable() {        
                        { "time", filterTransitionTime },
                        { "x", 0.1f }               
                    });

                iTween.FadeTo(modeSprites[1].gameObject, new System.Collections.Hashtable() {
                        { "time", filterTransitionTime },
                        { "alpha", 1f },
                        { "oncomplete", "LeaderboardFilterTransitionComplete" },
                        { "oncompleteparams", new System.Collections.Hashtable() {{ "index", 1 }, {"alpha", 1f}}},
                        { "oncompletetarget", gameObject }
                 });

                //Update the leaderboard
                UpdateLeaderboard();
            }
        };
	}

    private void LeaderboardFilterTransitionComplete(Hashtable ht)
    {
        // The callback snaps the sprite to its exact final alpha once the fade ends. The index and
        // alpha values come from the oncompleteparams table of each tween.
        modeSprites[(int)ht["index"]].alpha = (float)ht["alpha"];
    }

    private void LeaderboardModeTransitionComplete(Hashtable ht)
    {
        leaderboardSprites[(int)ht["index"]].alpha = (float)ht["alpha"];
    }
	
	/// <summary>
	/// One handler serves all three paging buttons and tells them apart by GameObject name. The
	/// scene names must match these strings exactly.
	/// </summary>
	private void ButtonInput(OTObject owner)
	{
		if(InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
		{
			// Only a finished tap or click counts, so pressing and dragging does not change the
			// page. As the mode and filter buttons do, the earlier fetch is stopped first.
			StopAllCoroutines();
			if(owner.name == "PreviousButton")
			{
				currentPage = Mathf.Max(currentPage - 1, 0);
				UpdateLeaderboard();
			}
			else if(owner.name == "NextButton")
			{
				currentPage++;
				UpdateLeaderboard();
			}
			else if(owner.name == "RefreshButton")
			{
				UpdateLeaderboard();
			}
		}
    }

	public void UpdateLeaderboard()
	{
		// All rows are hidden before the fetch starts, so rows from a longer earlier page never
		// stay on screen next to a shorter result.
		for(int i = 0; i < scoresPerPage; i++){
			playerBackgroundRectL[i].visible = false;
			playerBackgroundRectR[i].visible = false;
			playerRank[i].visible = false;
			playerName[i].visible = false;
			playerScore[i].visible = false;
		}

		// The loading animation must start before the fetch coroutines. ScoresLoaded stops all
		// coroutines, and it may be called as soon as a fetch finishes. Each load starts its dots
		// from the bare base text.
		loadingText.text = loadingBaseText;
		StartCoroutine(AnimateLoadingText());
        if (leaderboardFilter == Leaderboards.LeaderboardFilter.Today)
        {
            StartCoroutine(highScoresController.GetScoresWithin24Hours(leaderboardMode.ToString(), Mathf.Max(currentPage, 0), scoresPerPage));
        }
        else if (leaderboardFilter == Leaderboards.LeaderboardFilter.AroundMe)
        {
            // The around-me request takes no page, so paging has no effect on which scores this
            // filter fetches.
            StartCoroutine(highScoresController.GetScoresAroundMe(leaderboardMode.ToString(), scoresPerPage));
        }
        else if (leaderboardFilter == Leaderboards.LeaderboardFilter.AllTime)
        {
            StartCoroutine(highScoresController.GetScoresPerPage(leaderboardMode.ToString(), Mathf.Max(currentPage, 0), scoresPerPage));
        }
    }

	
	public void ScoresLoaded(Score[] scores, int totalScoresFound)
	{
		// This stops every coroutine on this component, including the self-restarting
		// AnimateLoadingText chain. Apart from the buttons that start a new load, nothing else
		// ends that loop, so the loading animation keeps running until results arrive here.
		StopAllCoroutines();

		// If the user moves past the last page that has scores, step back a page and attempt
		// another score retrieval. An empty page 0 falls through to "No scores found.".
		if(totalScoresFound <= 0 && currentPage > 0)
		{
			currentPage--;
			UpdateLeaderboard();
			return;
		}

		// No scores found, carry on.
		if(scores.Length <= 0)
		{
			loadingText.text = "No scores found.";
			return;
		}

		// The text is reset before it is hidden, so the next load starts its dots from the bare
		// base text.
		loadingText.text = loadingBaseText;

        // Reenabled based on issue that the loading text doesn't go away
        loadingText.visible = false;

		// This relies on scores.Length being at most scoresPerPage. Row i shows scores[i], and
		// rows past the end of the array stay hidden from UpdateLeaderboard.
		for(int i = 0; i < scores.Length; i++)
		{
			playerRank[i].visible = true;
			playerRank[i].text = scores[i].Rank.ToString();

			playerName[i].visible = true;
			playerName[i].text = scores[i].Username;

			playerScore[i].visible = true;
			playerScore[i].text = scores[i].Points.ToString();
			
			playerBackgroundRectL[i].visible = true;
			playerBackgroundRectR[i].visible = true;
		}
	}

	private IEnumerator AnimateLoadingText()
	{
        loadingText.visible = true;


		// The base length is taken from the constant, not the displayed text.
		int loadingBaseTextLength = loadingBaseText.Length;
		yield return new WaitForSeconds(0.4f);

		loadingText.text += ".";
		// The text shows the base text plus up to four dots. The fifth dot makes the excess 5,
		// which is more than 4, so the text resets to the bare base text.
		if(loadingText.text.Length - loadingBaseTextLength > 4)
		{
			loadingText.text = loadingBaseText;
		}

		// Each tick starts a fresh coroutine instead of looping inside this one. That is why only
		// StopAllCoroutines, not a stored handle, can end the animation.
		StartCoroutine(AnimateLoadingText());
	}
}
