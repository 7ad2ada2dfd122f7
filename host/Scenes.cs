// Plays Unity's part: builds each scene in code (the objects, components and fields the scripts look up).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scenes, built in code: 480 x 800 portrait, world origin at the screen centre, y up.
/// Placeholder art is a blank texture named after its sprite; sounds are silent clips.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The name and length of each silent clip given to OTSounds. Each key names both the
    /// OTSoundClip and the AudioClip made for it, and the value is passed to AudioClip.Create as
    /// that clip's length.
    /// </summary>
    static readonly Dictionary<string, float> soundLengths = new Dictionary<string, float>
    {
        { "Correct", 0.3f }, { "BackButton", 0.3f }, { "GameWon", 1.5f }, { "SplashSound", 2f }, { "Countdown", 0.5f }
    };

    /// <summary>
    /// Builds the named scene from nothing: the kept OTSounds object once, an OT object every time,
    /// then the scene's own builder. An unknown name logs an error and leaves a scene holding only
    /// those objects.
    /// </summary>
    public static void Load(string name)
    {
        // The sounds outlive the scene, so one asked for on the frame a scene loads is still heard.
        if (OTSounds.instance == null)
        {
            var sounds = Obj("OTSounds", null, 0, 0);
            UnityEngine.Object.DontDestroyOnLoad(sounds);
            sounds.AddComponent<OTSounds>().soundClips = soundLengths.Select(c => new OTSoundClip { name = c.Key, clip = AudioClip.Create(c.Key, c.Value) }).ToArray();
        }
        // Made before any scene builder runs, so it exists by the time they call OT.AddPrototype.
        Obj("OT", null, 0, 0).AddComponent<OT>();
        switch (name)
        {
            case "Splash": Splash(); break;
            case "MainMenu": MainMenuScene(); break;
            case "Powerups": PowerupsScene(); break;
            case "GameOver": GameOverScene(); break;
            // The four mode scenes share ModeScene, which picks the gameplay component by this
            // name; PracticeMode falls to its last branch.
            case "ArcadeMode": case "ReverseMode": case "FlippedMode": case "PracticeMode": ModeScene(name); break;
            default: Debug.LogError("No scene named " + name); break;
        }
    }

    static void Splash()
    {
        var background = Sprite<OTSprite>("Background", null, 0, 0, 480, 800);
        background.depth = 100;
        // Eight frames at eight frames per second, so the logo's animation takes one second per
        // cycle and starts on its own.
        var logo = Sprite<OTAnimatingSprite>("Logo", null, 0, 0, 256, 256);
        logo.framesCount = 8;
        logo.framesPerSecond = 8;
        logo.playOnStart = true;
        // SplashScreen is handed both sprites it drives.
        var splash = Obj("SplashScreen", null, 0, 0).AddComponent<SplashScreen>();
        splash.AnimatedSprite = logo;
        splash.BackgroundSprite = background;
    }

    /// <summary>
    /// "Scripts" slides to (-x, -y) to show the screen kept at (x, y): play and practice1 at (0, 0),
    /// practice2 at (480, 0), settings at (0, 800), leaderboards at (0, -800). The Practice,
    /// ChooseDifficultyTab, Settings and Leaderboards objects stand 480 to the right of their
    /// screens, so their sprites sit at local x - 480. Screens not on view start hidden.
    /// </summary>
    static void MainMenuScene()
    {
        var scripts = Obj("Scripts", null, 0, 0);

        // The play screen sits at the Scripts origin, so its children's local positions are screen
        // positions while Scripts is at (0, 0).
        var play = Obj("PlayScreen", scripts.transform, 0, 0).transform;
        Text("TitleText", play, 0, 320, "BEAT THE SUMS");
        Text("NextPowerup", play, 0, 270, "");
        var arcade = Button("ArcadeButton", play, 0, 160, 260, 70, "Arcade", "MenuButton");
        Button("ReverseButton", play, 0, 70, 260, 70, "Reverse", "MenuButton");
        var flipped = Button("FlippedButton", play, 0, -20, 260, 70, "Flipped", "MenuButton");
        // The locked art replaces the texture Sprite gave the button; MainMenu receives this
        // button as FlippedSprite below.
        flipped.image = Art("FlippedButtonLocked");
        Button("PracticeButton", play, 0, -110, 260, 70, "Practice", "MenuButton");
        Button("LeaderboardsButton", play, -115, -240, 210, 70, "Leaderboards", "MenuButton");
        Button("SettingsButton", play, 115, -240, 210, 70, "Settings", "MenuButton");

        var practice = Obj("Practice", scripts.transform, 480, 0).transform;
        Text("PracticeTitle", practice, -480, 300, "Choose an Operation");
        string[] modes = { "Addition", "Subtraction", "Multiplication", "Division", "Squared", "SquareRoot" };
        // Two columns at local x -595 and -365 (-115 and 115 around the screen's -480), with rows
        // 100 apart from y 150. Addition lands at (-595, 150), Subtraction at (-365, 150),
        // Multiplication at (-595, 50), and so on down to SquareRoot at (-365, -50).
        var modeButtons = modes.Select((m, i) => Button(m + "Button", practice, -480 + (i % 2 == 0 ? -115 : 115), 150 - 100 * (i / 2), 210, 70, m, null)).ToArray();
        BackButton(practice, -480);

        var difficulty = Obj("ChooseDifficultyTab", scripts.transform, 960, 0).transform;
        Text("DifficultyTitle", difficulty, -480, 300, "Choose a Difficulty");
        string[] levels = { "Easy", "Normal", "Hard", "Insane", "Custom" };
        // One column at local x -480, spaced 90 apart from the top: Easy at y 180, Normal 90, Hard
        // 0, Insane -90, Custom -180.
        var difficultyButtons = levels.Select((d, i) => Button(d + "Button", difficulty, -480, 180 - 90 * i, 260, 70, d, null)).ToArray();
        BackButton(difficulty, -480);
        // PracticeMenu lives on the Practice object but also gets the difficulty tab's buttons, so
        // both practice screens share one component.
        var practiceMenu = practice.gameObject.AddComponent<PracticeMenu>();
        practiceMenu.modeButtons = modeButtons;
        practiceMenu.difficultyButtons = difficultyButtons;
        practiceMenu.guiStyleLarge = new GUIStyle();
        practiceMenu.guiStyleSmall = new GUIStyle();

        var settings = Obj("Settings", scripts.transform, 480, 800).transform;
        Text("SettingsTitle", settings, -480, 300, "Settings");
        // The sound toggle is a bare input sprite, not a Button, so it has no Label child. Its
        // text is the separate SoundText child that SettingsScreen receives, 144 wide for the nine
        // characters of "Sound: ON".
        var sound = Sprite<OTSprite>("SoundButton", settings, -480, 150, 260, 70, true);
        var soundText = Text("SoundText", sound.transform, 0, 0, "Sound: ON");
        var username = Button("UsernameButton", settings, -480, 50, 260, 70, "Change Username", null);
        var credits = Button("CreditsButton", settings, -480, -50, 260, 70, "Credits", null);
        BackButton(settings, -480);
        // Settings and Leaderboards each get their own HighScoresController.
        settings.gameObject.AddComponent<HighScoresController>();
        var settingsScreen = settings.gameObject.AddComponent<SettingsScreen>();
        // Set reaches SettingsScreen's private fields by name, so a renamed field throws
        // MissingFieldException here, while the scene is being built.
        Set(settingsScreen, "soundButton", sound);
        Set(settingsScreen, "soundText", soundText);
        Set(settingsScreen, "changeUsernameButton", username);
        Set(settingsScreen, "creditsButton", credits);
        Set(settingsScreen, "titleStyle", new GUIStyle());

        var leaderboards = Obj("Leaderboards", scripts.transform, 480, -800).transform;
        // Leaderboards stands at (480, -800), so local x -480 is the centre of its screen and the
        // offsets below are measured from that centre.
        float left = -480;
        // Each pair shares one position and starts empty; the two sprites go to LeaderboardsScreen
        // as an array.
        OTTextSprite[] titles = { Text("LeaderboardTitle", leaderboards, left, 290, ""), Text("LeaderboardTitle2", leaderboards, left, 290, "") };
        OTTextSprite[] filters = { Text("FilterTitle", leaderboards, left, 240, ""), Text("FilterTitle2", leaderboards, left, 240, "") };
        Text("Title_LoadingScores", leaderboards, left, 0, "");
        // One row of the score list at y 180: background, rank, name and score. The hidden lists
        // below leave out these four, so they keep visible = true and no MainMenu list contains
        // them.
        var templates = new OTSprite[]
        {
            Sprite<OTSprite>("PlayerBackground", leaderboards, left - 240, 180, 300, 48),
            Text("PlayerRank", leaderboards, left - 190, 180, "1"),
            Text("PlayerName", leaderboards, left - 60, 180, "name"),
            Text("PlayerScore", leaderboards, left + 135, 180, "0")
        };
        // The indices below depend on this order: 0 to 3 are the header arrows and 4 to 6 the
        // paging buttons.
        var leaderboardButtons = new[]
        {
            Button("LeaderboardLeftButton", leaderboards, left - 190, 290, 50, 44, "<", null),
            Button("LeaderboardRightButton", leaderboards, left + 190, 290, 50, 44, ">", null),
            Button("FilterLeftButton", leaderboards, left - 190, 240, 50, 44, "<", null),
            Button("FilterRightButton", leaderboards, left + 190, 240, 50, 44, ">", null),
            Button("PreviousButton", leaderboards, left - 150, -345, 130, 56, "Previous", null),
            Button("RefreshButton", leaderboards, left, -345, 130, 56, "Refresh", null),
            Button("NextButton", leaderboards, left + 150, -345, 130, 56, "Next", null)
        };
        BackButton(leaderboards, left);
        leaderboards.gameObject.AddComponent<HighScoresController>();
        var board = leaderboards.gameObject.AddComponent<LeaderboardsScreen>();
        board.PlayerBackground = templates[0];
        // Text returns an OTTextSprite, which Sprite's constraint makes an OTSprite, so these
        // casts back out of the OTSprite array always succeed.
        board.PlayerRank = (OTTextSprite)templates[1];
        board.PlayerName = (OTTextSprite)templates[2];
        board.PlayerScore = (OTTextSprite)templates[3];
        board.leaderboardLeftButton = leaderboardButtons[0];
        board.leaderboardRightButton = leaderboardButtons[1];
        board.filterLeftButton = leaderboardButtons[2];
        board.filterRightButton = leaderboardButtons[3];
        board.previousButton = leaderboardButtons[4];
        board.refreshButton = leaderboardButtons[5];
        board.nextButton = leaderboardButtons[6];
        board.leaderboardSprites = titles;
        board.modeSprites = filters;

        // Builds one list per hidden screen, in the order practice, difficulty, settings,
        // leaderboards, which hidden[0] to hidden[3] follow below. Each list holds every OTObject
        // under its screen, labels included, except the row templates.
        var hidden = new[] { practice, difficulty, settings, leaderboards }.Select(t => SpritesOf(t).Except(templates).ToList()).ToList();
        foreach (var list in hidden)
        {
            // This only clears visible; the objects stay active, so their scripts still wake and
            // run.
            list.ForEach(s => s.visible = false);
        }
        scripts.AddComponent<ScreenManager>();
        // When this runs as EngineLoop's SceneLoader, MainMenu's Awake waits until the loader
        // returns, so the fields set below are in place before it runs.
        var menu = scripts.AddComponent<MainMenu>();
        menu.ArcadeSprite = arcade;
        menu.FlippedSprite = flipped;
        // The play screen's list is taken whole, titles and labels included, and nothing in it was
        // hidden.
        menu.mainMenuSpritesList = SpritesOf(play);
        menu.practiceMenu1SpritesList = hidden[0];
        menu.practiceMenu2SpritesList = hidden[1];
        menu.settingsSpritesList = hidden[2];
        menu.leaderboardsSpritesList = hidden[3];
    }

    /// <summary>
    /// Two tabs side by side under "Tabs_Base" (the buy-gold tab 480 to the right); Back and
    /// Continue stay on screen; the purchase box sits on top, hidden until needed.
    /// </summary>
    static void PowerupsScene()
    {
        // Made inactive and handed to OT.AddPrototype; at 130 x 110 it matches a powerup button's
        // size.
        var proto = Sprite<OTSprite>("NotAvailable", null, 0, 0, 130, 110, false, null, false);
        proto.depth = -3;
        OT.AddPrototype(proto.gameObject);

        // Both tabs are children of Tabs_Base. The buy-gold tab, at local x 480, starts off the
        // right of the 480-wide view, which spans -240 to 240.
        var tabsBase = Obj("Tabs_Base", null, 0, 0);
        var choose = Obj("Tab_ChoosePowerups", tabsBase.transform, 0, 0).transform;
        Text("PowerupsTitle", choose, 0, 300, "Choose up to 3 Powerups");
        Text("GoldLabel", choose, 20, 360, "Gold:");
        var goldText = Text("GoldCountText", choose, 110, 360, "0");
        // Four frames at eight per second, so the animation cycles every half second;
        // registerInput makes it take taps.
        var addGold = Sprite<OTAnimatingSprite>("AddGoldButton", choose, 200, 360, 50, 50, true);
        addGold.framesCount = 4;
        addGold.framesPerSecond = 8;
        // Starts hidden, at the tab centre and the same size as a powerup button.
        var goldButton = Sprite<OTSprite>("GoldButton", choose, 0, 0, 130, 110);
        goldButton.visible = false;
        Text("ActiveTitle", choose, 0, 230, "Active");
        for (int i = 0; i < 3; i++)
        {
            // Three active slots 150 apart, at x -150, 0 and 150 and y 150, each at depth 10.
            Sprite<OTScale9Sprite>("ActivePowerup" + (i + 1), choose, -150 + 150 * i, 150, 130, 110).depth = 10;
        }
        // Three powerups on a row at y -20, and two below at y -170 with x -80 and 80.
        // ChoosePowerups receives them in this array order.
        var powerupSprites = new[]
        {
            Powerup(choose, GlobalSingleton.Powerups.DoubleXP, "DoubleXPButton", "Double XP", -160, -20),
            Powerup(choose, GlobalSingleton.Powerups.ExtraQuestionChance, "ExtraQuestionButton", "Extra Question", 0, -20),
            Powerup(choose, GlobalSingleton.Powerups.DoubleFastStreak, "DoubleFastStreakButton", "Double Streak", 160, -20),
            Powerup(choose, GlobalSingleton.Powerups.GoldBonus, "GoldBonusButton", "Gold Bonus", -80, -170),
            Powerup(choose, GlobalSingleton.Powerups.WrongAnswerBlock, "BlockButton", "Answer Block", 80, -170)
        };

        var buyGold = Obj("Tab_BuyGold", tabsBase.transform, 480, 0).transform;
        Text("BuyGoldTitle", buyGold, 0, 300, "Buy Gold");
        string[] packs = { "PileOfGold", "StackOfGold", "WallOfGold", "VaultOfGold" };
        // Pack sizes come from ChoosePowerups itself. "{0:n0}" adds group separators, so a pack of
        // 12000 would read "12,000 Gold" under an English culture.
        int[] amounts = { ChoosePowerups.PileOfGoldPack, ChoosePowerups.StackOfGoldPack, ChoosePowerups.WallOfGoldPack, ChoosePowerups.VaultOfGoldPack };
        var packButtons = packs.Select((p, i) => Button(p + "Button", buyGold, 0, 150 - 100 * i, 320, 70, string.Format("{0:n0} Gold", amounts[i]), null)).ToArray();

        // Continue and Back have no parent, so they keep their place whatever happens to
        // Tabs_Base; both carry MenuButton.
        Button("ContinueButton", null, 120, -345, 200, 64, "Start", null, true);
        // Placed where the menu's BackButton helper puts its own, but with no tag and with
        // MenuButton.
        Button("BackButton", null, -180, 360, 100, 50, "Back", null, true);

        var powerups = tabsBase.AddComponent<ChoosePowerups>();
        powerups.GoldTextSprite = goldText;
        powerups.AddGoldButtonAnimation = addGold;
        powerups.GoldButton = goldButton;
        powerups.PowerupSprites = powerupSprites;
        powerups.PileOfGoldButton = packButtons[0];
        powerups.StackOfGoldButton = packButtons[1];
        powerups.WallOfGoldButton = packButtons[2];
        powerups.VaultOfGoldButton = packButtons[3];

        // The purchase box: its background is at depth 900, and every text and button on it is at
        // -950.
        var box = Obj("PurchasePowerupsMessageBox", null, 0, 0).transform;
        Sprite<OTSprite>("MessageBoxBackground", box, 0, 0, 400, 300).depth = 900;
        var rows = new[] { "Gold", "Powerup", "Balance" };
        Text("MessageBoxTitle", box, 0, 110, "Not enough Gold").depth = -950;
        // Three label and value pairs for Gold, Powerup and Balance, at y 60, 20 and -20. Labels
        // sit at x -80 and values at 80.
        for (int i = 0; i < rows.Length; i++)
        {
            Text(rows[i] + "Text", box, -80, 60 - 40 * i, rows[i]).depth = -950;
            Text(rows[i] + "Value", box, 80, 60 - 40 * i, "0").depth = -950;
        }
        Button("BuyButton", box, -90, -90, 150, 56, "Buy Gold", null).depth = -950;
        Button("CancelButton", box, 90, -90, 150, 56, "Cancel", null).depth = -950;
        // Added last, once all of the box's children exist, and given no fields here.
        box.gameObject.AddComponent<PurchasePowerupMessageBox>();
    }

    /// <summary>
    /// One powerup: the object tagged PowerupButton holds the button (which moves to an active
    /// slot when chosen) and, staying behind, its icon, coin, price and help mark (the button
    /// finds the first three by their tags).
    /// </summary>
    static OTScale9Sprite Powerup(Transform parent, GlobalSingleton.Powerups powerup, string buttonName, string label, float x, float y)
    {
        // The holder is named after the enum value, as in "Powerup_DoubleXP", and carries both the
        // PowerupButton tag and the PowerupButton component.
        var holder = Obj("Powerup_" + powerup, parent, x, y, "PowerupButton").transform;
        // The button sits at the holder's origin, takes taps and has MenuButton. It is also what
        // this method returns, so PowerupSprites holds the buttons, not the holders.
        var button = Button(buttonName, holder, 0, 0, 130, 110, label, null, true);
        var component = holder.gameObject.AddComponent<PowerupButton>();
        component.Powerup = powerup;
        // The icon, coin and price take their names from the enum value. They carry the tags
        // PowerupTexture, GoldTexture and GoldCount.
        Sprite<OTSprite>(powerup + "Icon", holder, 0, 28, 40, 40, false, "PowerupTexture");
        Sprite<OTSprite>(powerup + "Coin", holder, -35, -35, 24, 24, false, "GoldTexture");
        Text(powerup + "Price", holder, 15, -35, "0", false, "GoldCount");
        // The "?" takes input on its own, near the top-right corner of the 130 x 110 button.
        component.HelpTextQuestionMark = Text(powerup + "Help", holder, 52, 42, "?", true);
        component.HelpTextQuestionMark.depth = -5;
        return button;
    }

    /// <summary>
    /// A mode scene: question texts, timer, pause menu, countdown, experience, the mode itself and
    /// the Orthello prototypes it creates its tiles and popups from.
    /// </summary>
    static void ModeScene(string scene)
    {
        // The board tile prototype: 108 x 108, taking taps, with BoardPiece and an empty Label
        // child. The same 108 is the size handed to the mode at the end.
        var tile = Sprite<OTSprite>("GameplayButton_Arcade", null, 0, 0, 108, 108, true, null, false);
        tile.gameObject.AddComponent<BoardPiece>();
        Text("Label", tile.transform, 0, 0, "");
        OT.AddPrototype(tile.gameObject);
        // WrongAnswerBlock matches a tile's 108 x 108 and takes depth -60.
        var block = Sprite<OTSprite>("WrongAnswerBlock", null, 0, 0, 108, 108, false, null, false);
        block.depth = -60;
        OT.AddPrototype(block.gameObject);
        // Both text prototypes are inactive and start empty, so their width is Text's 32 minimum.
        OT.AddPrototype(Text("TimeIncreased", null, 0, 0, "", false, null, false).gameObject);
        OT.AddPrototype(Text("TimeDecreased", null, 0, 0, "", false, null, false).gameObject);

        // "0.0" gives the timer a width of 48; only FlippedMode passes it to the mode.
        var timer = Text("Timer", null, 170, 370, "0.0");
        Text("FPS", null, -170, 370, "").gameObject.AddComponent<FPSCounter>();
        // The one text every mode receives, assigned after the branch below.
        var current = Text("CurrentQuestion", null, 0.1f, 220, "");
        Obj("PauseMenu", null, 0, 0).AddComponent<PauseMenu>().BoxStyle = new GUIStyle();
        Text("Countdown", null, 0, 160, "").gameObject.AddComponent<PreGameCountdown>();
        Obj("ExperienceManager", null, 0, 0).AddComponent<ExperienceManager>();

        var gameplay = Obj("Gameplay", null, 0, 0);
        GameplayMode mode;
        // Arcade and Flipped each make a NextQuestion text at y 310, and only Flipped also gets
        // the timer. Reverse gets two texts for the selected answers. Any other name, PracticeMode
        // here, gets GameplayMode_Practice with no extra objects.
        if (scene == "ArcadeMode")
        {
            var arcade = gameplay.AddComponent<GameplayMode_Arcade>();
            arcade.NextQuestionTextSprite = Text("NextQuestion", null, 0.1f, 310, "");
            mode = arcade;
        }
        else if (scene == "FlippedMode")
        {
            var flipped = gameplay.AddComponent<GameplayMode_Flipped>();
            flipped.NextQuestionTextSprite = Text("NextQuestion", null, 0.1f, 310, "");
            flipped.TimerSprite = timer;
            mode = flipped;
        }
        else if (scene == "ReverseMode")
        {
            var reverse = gameplay.AddComponent<GameplayMode_Reverse>();
            reverse.selectedAnswersText = Text("SelectedAnswers", null, 0, 150, "");
            reverse.selectedAnswersTotalText = Text("SelectedAnswersTotal", null, 0, 100, "");
            mode = reverse;
        }
        else
        {
            mode = gameplay.AddComponent<GameplayMode_Practice>();
        }
        mode.CurrentQuestionTextSprite = current;
        // size is set through Set, which searches base types, so this works for any GameplayMode
        // subclass that declares it. The 108 x 108 matches the tile prototype.
        Set(mode, "size", new Vector2(108, 108));
    }

    static void GameOverScene()
    {
        // The recent-score row prototype starts at 32 x 32 from Text's minimum; its size is
        // changed to 120 x 28 before OT.AddPrototype.
        var row = Text("LocalScore_Score", null, 0, 0, "", false, null, false);
        row.size = new Vector2(120, 28);
        OT.AddPrototype(row.gameObject);

        var root = Obj("GameOver", null, 0, 0).transform;
        Text("GameOverTitle", root, 0, 350, "Game Over");
        string[,] table =
        {
            { "GoldEarnedText", "Gold Earned", "GoldEarnedValue" },
            { "Accuracy_MovesText", "Accuracy", "Accuracy_MovesValue" },
            { "TimeText", "Time", "TimeValue" },
            { "ScoreText", "Score", "ScoreValue" }
        };
        // Four rows 50 apart, from y 280 down to 130, with labels at x -100 and values at 100.
        // Only the Accuracy label (i == 1) takes input.
        for (int i = 0; i < table.GetLength(0); i++)
        {
            Text(table[i, 0], root, -100, 280 - 50 * i, table[i, 1], i == 1);
            Text(table[i, 2], root, 100, 280 - 50 * i, "0");
        }
        Text("Rank_TodayText", root, 20, 70, "Today");
        Text("Rank_GlobalText", root, 150, 70, "All Time");
        Text("Rank_RankText", root, -150, 30, "Rank");
        Text("Rank_TodayValue", root, 20, 30, "-");
        Text("Rank_GlobalValue", root, 150, 30, "-");
        Text("TargetScore_Text", root, -150, -10, "Target");
        Text("TargetScore_Today", root, 20, -10, "-");
        Text("TargetScore_AllTime", root, 150, -10, "-");
        Text("LocalScore_Recent", root, -115, -170, "Recent Scores");
        // Both buttons carry MenuButton; HighScoresController and GameOver are added last, on the
        // root.
        Button("Button_MainMenu", root, -110, -360, 190, 56, "Main Menu", null, true);
        Button("Button_PlayAgain", root, 110, -360, 190, 56, "Play Again", null, true);
        root.gameObject.AddComponent<HighScoresController>();
        root.gameObject.AddComponent<GameOver>();
    }

    // Builders. Positions are local to the parent; sizes are in world units (1 unit = 1 pixel).

    static GameObject Obj(string name, Transform parent, float x, float y, string tag = null, bool active = true)
    {
        // The object is made inactive before any component is added, so those components do not
        // wake until it is activated. The prototypes are made this way.
        var go = new GameObject(name);
        if (!active)
        {
            go.SetActive(false);
        }
        if (parent != null)
        {
            go.transform.parent = parent;
        }
        // localPosition is set after parenting so x and y are local to the parent. Assigning
        // transform.parent keeps the world position, so this order matters.
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }

    static T Sprite<T>(string name, Transform parent, float x, float y, float width, float height, bool registerInput = false, string tag = null, bool active = true) where T : OTSprite
    {
        var sprite = Obj(name, parent, x, y, tag, active).AddComponent<T>();
        // Width and height are in world units. The placeholder image takes the object's name, so
        // each sprite's texture name equals its own name.
        sprite.size = new Vector2(width, height);
        sprite.registerInput = registerInput;
        sprite.image = Art(name);
        return sprite;
    }

    static OTTextSprite Text(string name, Transform parent, float x, float y, string text, bool registerInput = false, string tag = null, bool active = true)
    {
        // Width follows the text at 16 per character, with a 32 minimum, and height is always 32.
        // "BEAT THE SUMS" (13 characters) gives 208 x 32; an empty text gives 32 x 32.
        var sprite = Sprite<OTTextSprite>(name, parent, x, y, Math.Max(32, 16 * text.Length), 32, registerInput, tag, active);
        sprite.text = text;
        return sprite;
    }

    /// <summary>
    /// A tappable 9-sliced button with its label as a child text sprite; menuButton adds the
    /// MenuButton component the screens enable, disable or listen to.
    /// </summary>
    static OTScale9Sprite Button(string name, Transform parent, float x, float y, float width, float height, string label, string tag, bool menuButton = false)
    {
        var button = Sprite<OTScale9Sprite>(name, parent, x, y, width, height, true, tag);
        if (menuButton)
        {
            button.gameObject.AddComponent<MenuButton>();
        }
        // The label child is named after the button plus "Label", is centred on it and takes no
        // input.
        Text(name + "Label", button.transform, 0, 0, label);
        return button;
    }

    static void BackButton(Transform screen, float left)
    {
        // Top-left of the screen at local (left - 180, 360), tagged BackButton, without
        // MenuButton.
        Button("BackButton", screen, left - 180, 360, 100, 50, "Back", "BackButton");
    }

    /// <summary>
    /// Every sprite of a screen, so the menu fades labels together with their buttons.
    /// </summary>
    static List<OTObject> SpritesOf(Transform screen)
    {
        // GetComponentsInChildren returns the screen's own components as well as those of all its
        // descendants.
        return screen.GetComponentsInChildren<OTObject>().ToList();
    }

    static Texture2D Art(string name)
    {
        // A 1 x 1 texture with only its name set.
        var texture = new Texture2D(1, 1);
        texture.name = name;
        return texture;
    }

    /// <summary>
    /// Sets a serialized field the script keeps private, as Unity's inspector does.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // Walks up the base types because GetField with NonPublic does not return private fields
        // declared on a base class. The first type in the chain that declares the name wins.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        // No type in the chain declares the field; the exception names the runtime type and the
        // field.
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
