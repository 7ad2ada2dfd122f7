using UnityEngine;
using Xunit;

public class ArcadeGameTests : Play
{
    [Fact]
    public void ArcadeGamePlayedToGameOverPaysGoldAndShowsTheScore()
    {
        Start("ArcadeMode");
        PlayToGameOver(() => Answer());
        Run("wait 6");
        Assert.Equal("GameOver", Application.loadedLevelName);
        Assert.Equal(GlobalSingleton.Score.Score.ToString(), Text("ScoreValue"));
        Assert.Equal("100%", Text("Accuracy_MovesValue"));
        Assert.Equal((int)(GlobalSingleton.Score.Score * 0.1f), SavedPlayerPrefs.Instance.Gold);
    }
}
