/*
 * Practice-mode game-over screen. It reuses the gold-earned text sprites to show the mode and
 * difficulty. For preset difficulties, it records the score in recent and highest-to-lowest local
 * tables keyed by math type and difficulty, then shows the recent one. Custom difficulty skips
 * local scores, and this class submits nothing to the online leaderboard. Accuracy, time and score
 * then count up in sequence like the other modes.
 */
using UnityEngine;
using System.Collections;

public class GameOverScreen_Practice : GameOverScreen {

	public float Accuracy;
	public float CompletionTime;
	public int Score;
	
	private ArcadeScore arcadeScore;

	private OTTextSprite modeText;
	private OTTextSprite modeDifficulty;


	protected override string modeString {
		get {
			return "Practice";
		}
	}
	/// <summary>
	/// Comes from the practice mode's static difficulty rather than the arcade/reverse setting used
	/// by other screens.
	/// </summary>
	protected override string difficultyString { 
		get {
			return GameplayMode_Practice.Difficulty.ToString();
		}
	}
	protected override GameplayScore score { 
		get {
			return this.arcadeScore;
		}
	}
	/// <summary>
	/// The gold-earned sprites are found by name and repurposed, so those objects must exist in the
	/// game-over scene.
	/// </summary>
	protected override void Start()
	{
		base.Start ();

		this.modeText = GameObject.Find("GoldEarnedText").GetComponent<OTTextSprite>();
		this.modeText.tintColor = Color.gray;
		this.modeText.visible = true;
		this.modeText.text = this.modeString;

		this.modeDifficulty = GameObject.Find("GoldEarnedValue").GetComponent<OTTextSprite>();
		this.modeDifficulty.tintColor = Color.gray;
		this.modeDifficulty.visible = true;
		this.modeDifficulty.text = this.difficultyString;

		this.accuracy_movesText.text = "Accuracy";
		this.accuracy_movesValue.text = "0%";
		// Practice scores are read as ArcadeScore, and the cast must precede any use of score.
		this.arcadeScore = (ArcadeScore)GlobalSingleton.Score;
		
		Debug.Log("Practice difficulty: " + GameplayMode_Practice.Difficulty);

		if (GameplayMode_Practice.Difficulty != GlobalSingleton.PracticeDifficulty.Custom) {
			// For math type M and difficulty D, the tables are named "PracticeMDRecent" and
			// "PracticeMD", one table per combination.
			string recentLevelName = "Practice" + GameplayMode_Practice.MathType + GameplayMode_Practice.Difficulty + "Recent";
			LocalScores.AddScore(recentLevelName, LocalScores.LeaderboardType.Recent, "myName", this.score.Score);
					
			string highestToLowestLevelName = "Practice" + GameplayMode_Practice.MathType +  GameplayMode_Practice.Difficulty;
			LocalScores.AddScore(highestToLowestLevelName, LocalScores.LeaderboardType.HighestToLowest, "myName", this.score.Score);

			DisplayLocalScores(LocalScores.GetScoresAsList(recentLevelName, LocalScores.LeaderboardType.Recent));
		} else {
			// Custom settings vary freely, so no table is kept and the recent-score area shows a
			// notice instead.
			GameObject.Find("LocalScore_Recent").GetComponent<OTTextSprite>().text = "N/A in Custom";
		}
	}

	protected override void AnimateScores()
	{
		StartCoroutine(this.BeginAnimation(timeToWaitBeforeAnimatingScores));
	}
	
	/// <summary>
	/// Same timing as the other modes: a delay, then three count-ups of equal length.
	/// </summary>
	private IEnumerator BeginAnimation(float timeToWaitBeforeAnimatingScores)
	{
		yield return new WaitForSeconds(timeToWaitBeforeAnimatingScores);
		
		yield return StartCoroutine(this.AnimateAccuracy(timeToWaitBeforeAnimatingScores));
		yield return StartCoroutine(this.AnimateTime(timeToWaitBeforeAnimatingScores));
		yield return StartCoroutine(this.AnimateScore(timeToWaitBeforeAnimatingScores));
	}
	
	private IEnumerator AnimateAccuracy(float waitTime)
	{
		float elapsedTime = 0f;
		
		while (elapsedTime < waitTime)
		{
			this.Accuracy = Mathf.Lerp(0, this.arcadeScore.Accuracy * 100, elapsedTime / waitTime);
			this.SetAccuracyValue();
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		// Assigned after the loop so the exact percentage shows even though t never reaches 1
		// inside it.
		this.Accuracy = this.arcadeScore.Accuracy * 100;
		this.SetAccuracyValue();
	}

	private IEnumerator AnimateTime(float waitTime)
	{
		float elapsedTime = 0f;
		
		while (elapsedTime < waitTime)
		{
			this.CompletionTime = Mathf.Lerp(0, this.arcadeScore.Time, elapsedTime / waitTime);
			this.SetTimeValue();
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		this.CompletionTime = this.arcadeScore.Time;
		this.SetTimeValue();
	}
	
	private IEnumerator AnimateScore(float waitTime)
	{
		float elapsedTime = 0f;
		
		while (elapsedTime < waitTime)
		{
			// Truncated during the count-up, then set exactly after the loop.
			this.Score = (int)Mathf.Lerp(0, this.arcadeScore.Score, elapsedTime / waitTime);
			this.SetScoreValue();
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		this.Score = this.arcadeScore.Score;
		this.SetScoreValue();
	}
	
	private void SetAccuracyValue()
	{
		// Rounded to a whole percent.
		this.accuracy_movesValue.text = string.Format("{0}%", Accuracy.ToString("F0"));
	}
	
	private void SetTimeValue()
	{
		this.timeValue.text = CompletionTime.ToString("F1");
	}
	
	private void SetScoreValue()
	{
		this.scoreValue.text = this.Score.ToString("F0");
	}
}
