/*
 * Runs the pre-game menu where the player reviews their gold and can buy more gold packs, with two
 * tabs that slide in and out. Start wires the button callbacks and slides to the powerup tab.
 * Tapping a gold pack starts an in-app purchase, and the consume-succeeded event later feeds the
 * product id into Purchased, which credits GoldCount. The static IsActive flag is shared with
 * PurchasePowerupMessageBox, which clears it while its dialog is open so this menu's handlers
 * ignore taps. StartGame writes the gold back to saved prefs and loads the chosen mode's scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ChoosePowerups : MonoBehaviour
{
    /// <summary>
    /// Static gate checked by the start, back and add-gold handlers. Start sets it true, and
    /// PurchasePowerupMessageBox.Show and Hide turn it off and on.
    /// </summary>
    public static bool IsActive;
    /// <summary>
    /// Read by StartGame to build the scene name and by SetHelpScreenVisibility for its
    /// Reverse-mode exception. Nothing in this class assigns it.
    /// </summary>
    public static GlobalSingleton.GameMode ModeToLoad;

    public Dictionary<GlobalSingleton.Powerups, int> ActivePowerups = new Dictionary<GlobalSingleton.Powerups, int>(3);
    
    /// <summary>
    /// Gold credited by Purchased for each pack's product id.
    /// </summary>
    public static int PileOfGoldPack = 50000;
    public static int StackOfGoldPack = 200000;
    public static int WallOfGoldPack = 500000;
    public static int VaultOfGoldPack = 1250000;

    /// <summary>
    /// The enum's integer value is used as an index into tabXPositions, so the order of these
    /// members must match that array.
    /// </summary>
    public enum Tab
    {
        ChoosePowerups,
        BuyGold
    }
    /// <summary>
    /// Changes only in TransitionComplete, after the slide finishes. During the 0.4 s move it still
    /// names the previous tab.
    /// </summary>
    public Tab ActiveTab;
    private Tab previousTab;

    private OTSprite startGameButton;
    private OTSprite backButton;
    public OTSprite PileOfGoldButton;
    public OTSprite StackOfGoldButton;
    public OTSprite WallOfGoldButton;
    public OTSprite VaultOfGoldButton;

    public OTSprite GoldButton;
    public OTTextSprite GoldTextSprite;
    public OTAnimatingSprite AddGoldButtonAnimation;

    public PowerupButton[] PowerupButtons;
    public OTScale9Sprite[] PowerupSprites;

    /// <summary>
    /// Target x for tabs_base, one per Tab: ChoosePowerups (0) moves it to 0, and BuyGold (1) moves
    /// it to -480. The -480 matches the 480 offset Awake gives the buy-gold tab.
    /// </summary>
    private readonly int[] tabXPositions = new int[] { 0, -480 }; 
    private const float transitionTime = 0.4f;
    private GameObject tabs_base;

    public bool IsHelpScreenShown;

    public bool InputEnabled = true;

    private int goldCount;
    /// <summary>
    /// The setter also refreshes the on-screen text and tint, so every change, including purchases,
    /// shows at once.
    /// </summary>
    public int GoldCount
    {
        get
        {
            return this.goldCount;
        }
        set
        {
            this.goldCount = value;
            this.GoldCountUpdated();
        }
    }

    /// <summary>
    /// Channels scaled from 0–255 into Unity's 0–1 range, for example 215/255 ≈ 0.84 red. The alpha
    /// is 255/255 = 1.
    /// </summary>
    private readonly Color negativeColor = new Vector4(215, 45, 45, 255) /255f;

    PurchasePowerupMessageBox purchaseMessageBox;

    /// <summary>
    /// Collects every tagged powerup button, loads the saved gold, offsets the buy-gold tab and
    /// subscribes to purchase results. The GoldCount assignment goes through the setter, so
    /// GoldTextSprite must already be assigned in the inspector.
    /// </summary>
    private void Awake()
    {
        GameObject[] powerupButtonGameObjects = GameObject.FindGameObjectsWithTag("PowerupButton");
        GameObject buyGoldTab = GameObject.Find("Tab_BuyGold");

        this.PowerupButtons = new PowerupButton[powerupButtonGameObjects.Length];
        for (int i = 0; i < powerupButtonGameObjects.Length; i++)
        {
            this.PowerupButtons[i] = powerupButtonGameObjects[i].GetComponent<PowerupButton>();
        }

        this.GoldCount = SavedPlayerPrefs.Instance.Gold;

        buyGoldTab.transform.position = new Vector2(480f, 0);

       // The handler is attached once here but detached in OnDisable. After the component is
       // disabled and re-enabled, it no longer hears purchases.
       GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_consumePurchaseSucceededEvent;
    }

    void OnDisable()
    {                
       GoogleIABManager.consumePurchaseSucceededEvent -= GoogleIABManager_consumePurchaseSucceededEvent;
    }

    private void Start()
    {
        Debug.Log("Clearing previous powerups");
        // Resets the powerup selection each time this menu starts, so choices from a previous run
        // never carry into the next game.
        GlobalSingleton.EnabledPowerups = GlobalSingleton.Powerups.None;            
        this.tabs_base = GameObject.Find("Tabs_Base");
        this.purchaseMessageBox = GameObject.Find("PurchasePowerupsMessageBox").GetComponent<PurchasePowerupMessageBox>();
        this.startGameButton = GameObject.Find("ContinueButton").GetComponent<OTSprite>();
        this.startGameButton.onInput = this.StartGame;
        this.backButton = GameObject.Find("BackButton").GetComponent<OTSprite>();
        this.backButton.onInput = this.BackButtonInput;


        // Only reacts on the powerup tab, with no help screen and no open dialog. It plays a
        // sound, slides to the buy-gold tab and plays the button animation.
        this.AddGoldButtonAnimation.onInput = delegate(OTObject owner) 
        {
            if (ChoosePowerups.IsActive && InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap) && this.ActiveTab == ChoosePowerups.Tab.ChoosePowerups && this.IsHelpScreenShown == false)
            {
                SingletonBehavior<IAudioManager>.Instance.PlaySfx("Correct");
                this.TransitionToMenu(ChoosePowerups.Tab.BuyGold);
                this.AddGoldButtonAnimation.Play();
            }
        };
            
        // Returns the button to its first frame once the animation ends, so it looks idle again.
        this.AddGoldButtonAnimation.onAnimationFinish = delegate(OTObject sprite) 
        {
            this.AddGoldButtonAnimation.ShowFrame(0);            
        };

        // Each pack button only starts a purchase. Gold is added later by Purchased, so the id
        // passed here must match a case label there.
        this.PileOfGoldButton.onInput = delegate(OTObject owner)
        {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                Debug.Log("Attempting to purchase Pile of Gold");
                SingletonBehavior<IABManager>.Instance.Purchase("pileofgold");
            }
        };

        this.StackOfGoldButton.onInput = delegate(OTObject owner)
        {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                Debug.Log("Attempting to purchase Stack of Gold");
                SingletonBehavior<IABManager>.Instance.Purchase("stackofgold");
            }
        };

        this.WallOfGoldButton.onInput = delegate(OTObject owner)
        {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                Debug.Log("Attempting to purchase Wall of Gold");
                SingletonBehavior<IABManager>.Instance.Purchase("wallofgold");
            }
        };

        this.VaultOfGoldButton.onInput = delegate(OTObject owner)
        {
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                Debug.Log("Attempting to purchase Vault of Gold");
                // This pack's id ends in "pack", unlike the others, and Purchased matches it
                // exactly.
                SingletonBehavior<IABManager>.Instance.Purchase("vaultofgoldpack");
            }
        };

        this.ActiveTab = Tab.ChoosePowerups;
        // Slides the base to the powerup tab. ActiveTab is set to the same value again when the
        // move completes.
        this.TransitionToMenu(this.ActiveTab);

        IsActive = true;
    }

    /// <summary>
    /// Invoked for each consumed purchase. It forwards only the product id.
    /// </summary>
    void GoogleIABManager_consumePurchaseSucceededEvent (GooglePurchase obj)
    {
        Purchased(obj.productId);
    }

    /// <summary>
    /// Adds the pack's gold and shows a confirmation. For "stackofgold", GoldCount rises by 200000
    /// and the dialog reads "200,000" because of the {0:n0} format. An id matching no case changes
    /// nothing.
    /// </summary>
    private void Purchased(string productId)
    {
        int powerupGoldValue = ChoosePowerups.PileOfGoldPack; 
        switch (productId)
        {
            case "pileofgold":
                powerupGoldValue = ChoosePowerups.PileOfGoldPack;
                Debug.Log(string.Format("Adding [{0}] Gold from purchase to ChoosePowerups>GoldCount", powerupGoldValue));
                this.GoldCount += powerupGoldValue;
                NativeDialogs.Instance.ShowMessageBox("Success", string.Format("Successfully added {0:n0} Gold to your stash.", powerupGoldValue),
                                                      new string[] { "OK" }, delegate(string button) { });
                break;
            case "stackofgold":
                powerupGoldValue = ChoosePowerups.StackOfGoldPack;
                Debug.Log(string.Format("Adding [{0}] Gold from purchase to ChoosePowerups>GoldCount", powerupGoldValue));
                this.GoldCount += powerupGoldValue;
                NativeDialogs.Instance.ShowMessageBox("Success", string.Format("Successfully added {0:n0} Gold to your stash.", powerupGoldValue),
                                                      new string[] { "OK" }, delegate(string button) { });
                break;
            case "wallofgold":
                powerupGoldValue = ChoosePowerups.WallOfGoldPack;
                Debug.Log(string.Format("Adding [{0}] Gold from purchase to ChoosePowerups>GoldCount", powerupGoldValue));
                this.GoldCount += powerupGoldValue;
                NativeDialogs.Instance.ShowMessageBox("Success", string.Format("Successfully added {0:n0} Gold to your stash.", powerupGoldValue),
                                                      new string[] { "OK" }, delegate(string button) { });
                break;
            case "vaultofgoldpack":
                powerupGoldValue = ChoosePowerups.VaultOfGoldPack;
                Debug.Log(string.Format("Adding [{0}] Gold from purchase to ChoosePowerups>GoldCount", powerupGoldValue));
                this.GoldCount += powerupGoldValue;
                NativeDialogs.Instance.ShowMessageBox("Success", string.Format("Successfully added {0:n0} Gold to your stash.", powerupGoldValue),
                                                      new string[] { "OK" }, delegate(string button) { });
                break;
        }
    }
    /// <summary>
    /// The hardware back key closes an open purchase dialog first. Otherwise it leaves to the main
    /// menu from the powerup tab, or slides back from the buy-gold tab. Unlike the on-screen back
    /// button, it ignores IsActive and the help screen.
    /// </summary>
    private void Update()
    {
        if (InputManager.IsBackButtonPressed())
        {
            if (this.purchaseMessageBox.ShowMessage)
            {
                this.purchaseMessageBox.ShowMessage = false;
            }
            else if (this.ActiveTab == Tab.ChoosePowerups)
            {
                Application.LoadLevel("MainMenu");
            }
            else
            {
                this.TransitionToMenu(Tab.ChoosePowerups);
            }
        }
    }

    /// <summary>
    /// Within this class, gold is written to saved prefs only here, just before the scene change.
    /// The scene name is the mode plus "Mode", so Arcade loads "ArcadeMode".
    /// </summary>
    private void StartGame(OTObject owner)
    {
        if (ChoosePowerups.IsActive && 
            InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap) && 
            this.IsHelpScreenShown == false)
        {
            SavedPlayerPrefs.Instance.Gold = this.GoldCount;
            Application.LoadLevel(ChoosePowerups.ModeToLoad.ToString() + "Mode");
        }
    }


    /// <summary>
    /// Same navigation as the hardware back key, but gated on IsActive, a finished tap and a hidden
    /// help screen.
    /// </summary>
    private void BackButtonInput(OTObject owner)                                                  
    {
        if (ChoosePowerups.IsActive && 
            InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap) &&
            this.IsHelpScreenShown == false)
        {
            if (this.ActiveTab == Tab.ChoosePowerups)
            {
                Application.LoadLevel("MainMenu");
            }
            else
            {
                this.TransitionToMenu(Tab.ChoosePowerups);
            }
        }
    }

    /// <summary>
    /// Tweens tabs_base to the tab's x over transitionTime. iTween then calls TransitionComplete on
    /// this object with the tab as its parameter, which is when ActiveTab updates.
    /// </summary>
    public void TransitionToMenu(Tab tab)
    {
        iTween.MoveTo(this.tabs_base, iTween.Hash("time", transitionTime, "x",
            this.tabXPositions[(int)tab], "oncomplete", "TransitionComplete", "oncompletetarget", this.gameObject, "oncompleteparams", tab));
    }

    /// <summary>
    /// Invoked by name through iTween's oncomplete, so renaming it would break the tab switch
    /// without any compile error.
    /// </summary>
    private void TransitionComplete(Tab tab)
    {
        this.ActiveTab = tab;
    }

    /// <summary>
    /// Shows the raw count and turns it red when below zero, gray otherwise.
    /// </summary>
    private void GoldCountUpdated()
    {
        this.GoldTextSprite.text = this.goldCount.ToString();
        if (this.GoldCount < 0)
        {
            this.GoldTextSprite.tintColor = this.negativeColor;
        }
        else
        {
            this.GoldTextSprite.tintColor = Color.gray;
        }
    }

    /// <summary>
    /// Disables the powerup buttons and the back and start buttons while help is shown, and
    /// re-enables them when it hides. Each PowerupSprites entry must carry both PowerupButton and
    /// MenuButton components.
    /// </summary>
    public void SetHelpScreenVisibility(bool isHelpScreenShown)
    {
        this.IsHelpScreenShown = isHelpScreenShown;

        foreach(OTScale9Sprite powerupSprite in this.PowerupSprites)
        {
            // In Reverse mode, the DoubleFastStreak and WrongAnswerBlock buttons are skipped, so
            // their MenuButton state is left as it was.
            if (ModeToLoad == GlobalSingleton.GameMode.Reverse)
            {
                if(powerupSprite.GetComponent<PowerupButton>().Powerup != GlobalSingleton.Powerups.DoubleFastStreak &&
                   powerupSprite.GetComponent<PowerupButton>().Powerup != GlobalSingleton.Powerups.WrongAnswerBlock)
                {
                    powerupSprite.GetComponent<MenuButton>().enabled = !this.IsHelpScreenShown;
                }
            }
            else
            {
                powerupSprite.GetComponent<MenuButton>().enabled = !this.IsHelpScreenShown;
            }
        }

        this.backButton.GetComponent<MenuButton>().enabled = !this.IsHelpScreenShown;
        this.startGameButton.GetComponent<MenuButton>().enabled = !this.IsHelpScreenShown;
    }
}
