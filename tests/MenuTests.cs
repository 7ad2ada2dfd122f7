/*
 * Plays the menus scene by scene with the host's commands (waits, taps, keys, typing and clicks)
 * and checks what the player would see: sprites on screen, the last GUI drawn, printed sound, box
 * and billing lines, and the loaded scene. Restart reloads the engine on the prefs file already in
 * use, so the sound setting, purchases and gold saved in one run are what the next run reads. Most
 * taps are followed by a wait of 0.5 or 0.6 seconds so a slide has finished before the next check.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu jobs, played from their first scene with the host's commands.
/// </summary>
public class MenuTests : Play
{
    /// <summary>
    /// Quits and starts the program again on the same PlayerPrefs file.
    /// </summary>
    private void Restart(string scene)
    {
        EngineLoop.Reset();
        // Assigning the path to itself after the reset points PlayerPrefs back at the file the
        // earlier run wrote, so its saved values carry over.
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Start(scene);
    }

    /// <summary>
    /// Drawn, fully faded in and on the screen.
    /// </summary>
    private static bool Shown(string name)
    {
        var sprite = GameObject.Find(name).GetComponent<OTObject>();
        Vector3 p = sprite.transform.position;
        // Alpha must be exactly 1, so a sprite still fading in does not count. The position must
        // be within 240 by 400 of the centre, so a screen slid off to the side counts as not
        // shown.
        return sprite.visible && sprite.alpha == 1f && Mathf.Abs(p.x) < 240 && Mathf.Abs(p.y) < 400;
    }

    private static bool Drawn(string entry)
    {
        return GUI.LastDrawn.Contains(entry);
    }

    [Fact]
    public void SplashPlaysItsSoundAfterTheThirdLogoFrameThenShowsTheMenuOrSkipsOnATap()
    {
        Start("Splash");
        // The timeline is as follows. At 0.3 s the logo is before frame 3 and no sound has played.
        // By 0.5 s the sound has played. At 3.2 s the splash is still up, and by 3.6 s the main
        // menu has loaded.
        Run("wait 0.3");
        Assert.True(GameObject.Find("Logo").GetComponent<OTAnimatingSprite>().frameIndex < 3);
        Assert.False(Printed("sound: SplashSound"));
        Run("wait 0.2");
        Assert.True(Printed("sound: SplashSound"));
        Run("wait 2.7");
        Assert.Equal("Splash", Application.loadedLevelName);
        Run("wait 0.4");
        Assert.Equal("MainMenu", Application.loadedLevelName);

        Restart("Splash");
        // On a fresh splash, a tap on the logo loads the main menu at once, with no wait.
        Run("tap Logo");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void MainMenuScreensSlideInAndBackAndIgnoreTapsWhileSliding()
    {
        Start("MainMenu");
        // The title swaps a letter for a digit near 9.8 seconds, and swaps it back soon after.
        Run("wait 9.8");
        Assert.NotEqual("BEAT THE SUMS", Text("TitleText"));
        Run("wait 0.5");
        Assert.Equal("BEAT THE SUMS", Text("TitleText"));
        // The slide to the Practice screen has started, and navigation stays locked until it ends.
        Run("tap PracticeButton");
        Assert.False(ScreenManager.CanNavigate);
        // This back tap lands while the slide is still running and is ignored, so after 0.6 s the
        // Practice screen is the one shown. The second back tap then returns to the title.
        Run("tap BackButton", "wait 0.6");
        Assert.True(Shown("PracticeTitle"));
        Run("tap BackButton", "wait 0.6");
        Assert.True(Shown("TitleText"));

        Run("tap SettingsButton", "wait 0.6");
        Assert.True(Shown("SettingsTitle"));
        // The hardware back key steps out of Settings just as the on-screen back button does
        // elsewhere.
        Run("key back", "wait 0.6");
        Assert.True(Shown("TitleText"));

        Run("tap LeaderboardsButton", "wait 0.6");
        Assert.True(Shown("RefreshButton"));
        Run("tap BackButton", "wait 0.6");
        Assert.True(Shown("TitleText"));
        Assert.False(Shown("RefreshButton"));
        // On the main menu itself the back key quits, which is seen through the
        // Application.quitting event.
        bool quit = false;
        Application.quitting += () => quit = true;
        Run("key back");
        Assert.True(quit);
    }

    [Fact]
    public void FlippedStaysLockedUntilPaidThenIsRememberedAcrossARestart()
    {
        Start("MainMenu");
        Run("tap FlippedButton", "wait 0.2");
        // Without payment the unlock only prints the unpaid billing line: nothing is saved and the
        // menu stays.
        Assert.True(Printed("billing: unlockflippedmode not paid"));
        Assert.False(InAppBillingManager.HasPurchasedFlippedMode);
        Assert.Equal("MainMenu", Application.loadedLevelName);

        // From here the billing call answers paid. Unlocking shows a success box but still stays
        // on the main menu.
        GoogleIAB.AnswerPaidForTests(true);
        Run("tap FlippedButton", "wait 0.2");
        Assert.True(Printed("box: Success | Flipped Mode successfully unlocked"));
        Assert.True(InAppBillingManager.HasPurchasedFlippedMode);
        Assert.Equal("MainMenu", Application.loadedLevelName);

        // Billing is set back to unpaid before the restart, so the unlock seen afterwards can only
        // come from what was saved.
        GoogleIAB.AnswerPaidForTests(false);
        Restart("MainMenu");
        Assert.True(InAppBillingManager.HasPurchasedFlippedMode);
        Assert.NotEqual("FlippedButtonLocked", GameObject.Find("FlippedButton").GetComponent<OTSprite>().image.name);
        // Once unlocked, the button opens the Powerups screen for Flipped mode instead of asking
        // for payment.
        Run("tap FlippedButton");
        Assert.Equal("Powerups", Application.loadedLevelName);
        Assert.Equal(GlobalSingleton.GameMode.Flipped, ChoosePowerups.ModeToLoad);
    }

    [Fact]
    public void PowerupsCostGoldUpToThreeAndStartTheModeWithThem()
    {
        SavedPlayerPrefs.Instance.Gold = 12000;
        Start("MainMenu");
        Run("tap ArcadeButton", "wait 0.5");
        Assert.Equal("12000", Text("GoldCountText"));
        // Double XP and Extra Question together take 8,500 of the 12,000. Extra Question's later
        // refund shows it costs 5,000, so Double XP costs 3,500.
        Run("tap DoubleXPButton", "wait 0.4", "tap ExtraQuestionButton", "wait 0.4");
        Assert.Equal("3500", Text("GoldCountText"));

        // Double Fast Streak costs 4,500 against the 3,500 left. Instead of buying, a box shows
        // the shortfall as a balance of -1,000.
        Run("tap DoubleFastStreakButton", "wait 0.1");
        Assert.True(Shown("MessageBoxTitle"));
        Assert.Equal(new[] { "3500", "4500", "-1000" }, new[] { Text("GoldValue"), Text("PowerupValue"), Text("BalanceValue") });
        Run("tap CancelButton");
        Assert.False(Shown("MessageBoxTitle"));

        // Gold Bonus (2,500) makes the third powerup and leaves 1,000. A fourth choice, Double
        // Fast Streak, then changes nothing and opens no box.
        Run("tap GoldBonusButton", "wait 0.4", "tap DoubleFastStreakButton", "wait 0.4");
        Assert.Equal("1000", Text("GoldCountText"));
        Assert.False(Shown("MessageBoxTitle"));
        // Tapping a chosen powerup again gives its 5,000 back.
        Run("tap ExtraQuestionButton", "wait 0.4");
        Assert.Equal("6000", Text("GoldCountText"));

        // The gold pack purchase is answered unpaid, so the count stays at 6,000.
        Run("tap AddGoldButton", "wait 0.5", "tap PileOfGoldButton");
        Assert.True(Printed("billing: pileofgold not paid"));
        Assert.Equal("6000", Text("GoldCountText"));
        Run("tap BackButton", "wait 0.5", "tap ContinueButton");
        Assert.Equal("ArcadeMode", Application.loadedLevelName);
        Assert.Equal(GlobalSingleton.Powerups.DoubleXP | GlobalSingleton.Powerups.GoldBonus, GlobalSingleton.EnabledPowerups);
        Assert.Equal(6000, SavedPlayerPrefs.Instance.Gold);
    }

    [Fact]
    public void PracticeCustomRangeRejectsHighBelowLowThenStartsWithTilesInRange()
    {
        Start("MainMenu");
        Run("tap PracticeButton", "wait 0.6", "tap MultiplicationButton", "wait 0.6", "tap CustomButton");
        // Field 0 is the low end and field 1 the high end. The range 7 to 3 is refused, and no
        // game loads.
        Run("type 0 7", "type 1 3", "click Start");
        Assert.True(Printed("box: Error | High Range must be greater than or equal to Low Range."));
        Assert.Equal("MainMenu", Application.loadedLevelName);

        Run("type 0 3", "type 1 9", "click Start");
        Assert.Equal("PracticeMode", Application.loadedLevelName);
        Run("wait 4");
        Assert.Equal(3, GameplayMode_Practice.LowRange);
        Assert.Equal(9, GameplayMode_Practice.HighRange);
        // Sixteen tiles are on the board, and every one is a multiplication whose two operands
        // both lie in 3..9 inclusive.
        Assert.Equal(16, Tiles().Length);
        Assert.All(Tiles(), t => Assert.True(t.QuestionHelper.Sign == MathBuster2.Sign.Mul
            && t.QuestionHelper.Question.x >= 3 && t.QuestionHelper.Question.x <= 9
            && t.QuestionHelper.Question.y >= 3 && t.QuestionHelper.Question.y <= 9));
    }

    [Fact]
    public void PauseMenuStopsTimeTogglesSoundAndLeaves()
    {
        Start("ArcadeMode");
        // The back key opens the pause menu, which freezes the game by setting the time scale to
        // 0.
        Run("wait 4", "key back");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Drawn("toggle: Sound: ON [ ]"));
        Run("click Sound: ON", "wait 0.1");
        Assert.True(Drawn("toggle: Sound: OFF [x]"));
        // The read's default is 1, so getting 0 proves the off setting was actually written under
        // AudioEnabled.
        Assert.Equal(0, PlayerPrefs.GetInt("AudioEnabled", 1));
        Run("click Sound: OFF");
        Assert.True(SingletonBehavior<IAudioManager>.Instance.audioEnabled);
        Run("click Continue");
        Assert.Equal(1f, Time.timeScale);
        // Restarting an Arcade game goes back through the Powerups screen rather than reloading
        // the mode.
        Run("key back", "click Restart");
        Assert.Equal("Powerups", Application.loadedLevelName);

        Restart("PracticeMode");
        Run("wait 4", "key back", "click Restart");
        // Practice has no Powerups step. Restart reloads PracticeMode itself, so its scene line
        // appears twice in the output, once from the start and once from the restart.
        Assert.Equal(2, Output.ToString().Split('\n').Count(l => l.Trim() == "scene: PracticeMode"));
        Run("wait 4", "key back", "click Main Menu");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        // The game was paused when Main Menu was clicked, yet leaving puts the time scale back to
        // 1.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SettingsSoundIsRememberedAndCreditsOpenLinksAndClose()
    {
        Start("MainMenu");
        Run("tap SettingsButton", "wait 0.6");
        Assert.Equal("Sound: ON", Text("SoundText"));
        Run("tap SoundButton");
        Assert.Equal("Sound: OFF", Text("SoundText"));

        Restart("Splash");
        Run("wait 4", "tap SettingsButton", "wait 0.6");
        // With sound saved as off, the restarted splash plays no sound, and the settings screen
        // shows the saved setting.
        Assert.False(Printed("sound: SplashSound"));
        Assert.Equal("Sound: OFF", Text("SoundText"));

        // While the credits panel is open, taps on the screen behind it are ignored, so the sound
        // setting stays off.
        Run("tap CreditsButton", "tap SoundButton");
        Assert.True(Drawn("label: Credits"));
        Assert.Equal("Sound: OFF", Text("SoundText"));
        // A credits link is opened through the host, which shows up as a printed url line.
        Run("click Design Contest");
        Assert.True(Printed("url: http://www.designcontest.com/"));
        Run("click Close", "wait 0.2");
        Assert.False(Drawn("label: Credits"));
        Run("tap SoundButton");
        Assert.Equal("Sound: ON", Text("SoundText"));
        // With credits open, the back key both closes them and slides back to the title screen.
        Run("tap CreditsButton", "key back", "wait 0.6");
        Assert.True(Shown("TitleText"));
        Assert.False(Drawn("label: Credits"));
        // The setting made after the credits closed (on) carries into the next visit, where
        // another tap turns it off.
        Run("tap SettingsButton", "wait 0.6", "tap SoundButton");
        Assert.Equal("Sound: OFF", Text("SoundText"));
    }

    [Fact]
    public void PurchaseBoxHoldsPowerupInputReverseLocksTheBlockAndBackKeyStepsOut()
    {
        SavedPlayerPrefs.Instance.Gold = 3000;
        Start("MainMenu");
        // In Reverse mode the Wrong Answer Block is locked. Tapping it opens no purchase box, and
        // only its help button says why.
        Run("tap ReverseButton", "wait 0.5", "tap BlockButton");
        Assert.False(Shown("MessageBoxTitle"));
        Run("tap WrongAnswerBlockHelp");
        Assert.True(Printed("box: Wrong Answer Block | Powerup not available in Reverse Mode"));

        // Double XP costs 3,500 against 3,000, so its box opens and holds every later tap. Gold
        // Bonus, Continue and Back all do nothing, and the gold is untouched.
        Run("tap DoubleXPButton", "tap GoldBonusButton", "tap ContinueButton", "tap BackButton", "wait 0.5");
        Assert.True(Shown("MessageBoxTitle"));
        Assert.Equal("Powerups", Application.loadedLevelName);
        Assert.Equal("3000", Text("GoldCountText"));
        // The back key closes only the box. Gold Bonus then buys for 2,500, leaving 500.
        Run("key back", "tap GoldBonusButton");
        Assert.False(Shown("MessageBoxTitle"));
        Assert.Equal("500", Text("GoldCountText"));

        // Buy in the shortfall box leads to the gold shop. From there each back key steps out one
        // screen: first to the powerups, then to the main menu.
        Run("tap DoubleXPButton", "tap BuyButton", "wait 0.5");
        Assert.False(Shown("MessageBoxTitle"));
        Assert.True(Shown("PileOfGoldButton"));
        Run("key back", "wait 0.5");
        Assert.True(Shown("DoubleXPButton"));
        Run("key back");
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void CustomRangeScreenRejectsBadNumbersAndTakesTheBackPressAlone()
    {
        Start("MainMenu");
        // The Easy tap behind the open custom-range panel is ignored, so no Practice game loads.
        Run("tap PracticeButton", "wait 0.6", "tap MultiplicationButton", "wait 0.6", "tap CustomButton", "tap EasyButton");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Run("type 0 abc", "click Start", "wait 0.1");
        Assert.True(Printed("box: Error | Low Range must be a WHOLE number"));
        // A rejected low value resets its field to 0.
        Assert.True(Drawn("field 0: 0"));
        // 100 is over the limit, and the rejected high value resets its field to 5.
        Run("type 0 2", "type 1 100", "click Start", "wait 0.1");
        Assert.True(Printed("box: Error | High Range must be a WHOLE number (i.e. 5, 12 or 25) and less than 99."));
        Assert.True(Drawn("field 1: 5"));

        // The back key closes only the panel. The difficulty screen stays rather than sliding
        // further back, and the on-screen back button behaves the same way.
        Run("key back", "wait 0.6");
        Assert.False(Drawn("label: Set Custom Range"));
        Assert.True(Shown("DifficultyTitle"));
        Run("tap CustomButton", "tap BackButton", "wait 0.6");
        Assert.False(Drawn("label: Set Custom Range"));
        Assert.True(Shown("DifficultyTitle"));
        Run("tap BackButton", "wait 0.6");
        Assert.True(Shown("PracticeTitle"));
    }
}
