/*
 * A confirmation dialog showing the player's gold, a powerup's cost and the resulting balance,
 * with buy and cancel buttons. Its values come from ChoosePowerups.GoldCount and are refreshed
 * whenever PowerupCost changes or the dialog shows. While shown, it clears ChoosePowerups.IsActive
 * and disables every MenuButton so only its own buttons react. Hide restores both.
 */
using UnityEngine;

public class PurchasePowerupMessageBox : MessageBoxComponent {
    private OTTextSprite goldCountText;
    private OTTextSprite balanceCountText;
    private OTTextSprite powerupValueText;
    private OTSprite buyButton;
    private OTSprite cancelButton;
    private readonly Color negativeColor = new Vector4(215, 45, 45, 255) /255f;
    private int balance;
    private int gold;
    private ChoosePowerups choosePowerupsScript;
    private int powerupCost;
    private bool inputEnabled;
    private MenuButton[] menuButtons;

    /// <summary>
    /// The setter refreshes the displayed values, so the lookups in Awake must already have run.
    /// </summary>
    public int PowerupCost
    {
        get
        {
            return this.powerupCost;
        }
        set
        {
            this.powerupCost = value;
            this.UpdateMessageBoxValues();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Collected once and later toggled en masse by Show and Hide.
        this.menuButtons = (MenuButton[])Object.FindObjectsOfTypeIncludingAssets (typeof(MenuButton));
        this.goldCountText = GameObject.Find("GoldValue").GetComponent<OTTextSprite>();
        this.balanceCountText = GameObject.Find("BalanceValue").GetComponent<OTTextSprite>();
        this.powerupValueText = GameObject.Find("PowerupValue").GetComponent<OTTextSprite>();
        this.choosePowerupsScript = GameObject.Find("Tabs_Base").GetComponent<ChoosePowerups>();
        this.buyButton = GameObject.Find("BuyButton").GetComponent<OTSprite>();
        this.cancelButton = GameObject.Find("CancelButton").GetComponent<OTSprite>();
    }

    private void Start()
    {
        this.UpdateMessageBoxValues();
    }

    /// <summary>
    /// Reached from the buy button. It slides the menu to the buy-gold tab and closes the dialog;
    /// no gold is deducted here.
    /// </summary>
    private void AddGoldInput(OTObject owner)
    {
        if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
        {
            this.choosePowerupsScript.TransitionToMenu(ChoosePowerups.Tab.BuyGold);
            this.Hide();
        }
    }

    private void CancelButtonInput(OTObject owner)
    {
        this.Hide();
    }

    /// <summary>
    /// balance = gold - cost. With 300 gold and a 500 cost, it shows -200 in red; 0 or more stays
    /// gray.
    /// </summary>
    private void UpdateMessageBoxValues()
    {
        this.gold = this.choosePowerupsScript.GoldCount;
        this.goldCountText.text = this.gold.ToString();
        this.powerupValueText.text = this.PowerupCost.ToString();

        this.balance = this.gold - this.PowerupCost;
        this.balanceCountText.text = this.balance.ToString();
        if (this.balance >= 0)
        {
            this.balanceCountText.tintColor = Color.gray;
        }
        else
        {
            this.balanceCountText.tintColor = this.negativeColor;
        }
    }

    protected override void Update()
    {
        if (this.ShowMessage)
        {
            // A click counts only if its press began while the dialog was open. The release of the
            // tap that opened it therefore cannot hit a button.
            if (InputManager.IsTouchOrClickStarted(InputManager.Button.MouseLeftClickOrMobileTap))
            {    
                this.inputEnabled = true;                
            }

            // The two hit tests are independent, and either button acts on a completed tap over
            // it.
            if (this.inputEnabled &&
                InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap))
            {
                if (OT.Over(this.cancelButton))
                {
                    this.CancelButtonInput(this.cancelButton);
                }
                if (OT.Over(this.buyButton))
                {
                    this.AddGoldInput(this.buyButton);
                }
            }
        }
        base.Update();
    }

    /// <summary>
    /// Refreshes values so the gold shown matches any purchases made since the last refresh. Show
    /// and Hide switch the first sprite's depth between -900 and 900.
    /// </summary>
    protected override void Show()
    {
        ChoosePowerups.IsActive = false;
        this.UpdateMessageBoxValues();
        this.sprites[0].depth = -900;
        if (this.menuButtons != null)
        {
            foreach (MenuButton button in this.menuButtons)
            {
                button.enabled = false;
            }
        }
        base.Show();
    }

    /// <summary>
    /// Resets inputEnabled so the next opening again needs a fresh press.
    /// </summary>
    protected override void Hide()
    {
        this.inputEnabled = false;
        ChoosePowerups.IsActive = true;
        this.sprites[0].depth = 900;
        if (this.menuButtons != null)
        {
            foreach (MenuButton button in this.menuButtons)
            {
                button.enabled = true;
            }
        }
        base.Hide();
        
    }

    /// <summary>
    /// Only the cost is used; the chosen powerup itself is not stored.
    /// </summary>
    internal void PowerupChosen(GlobalSingleton.Powerups Powerup, int powerupCost)
    {
        this.PowerupCost = powerupCost;
    }
}
