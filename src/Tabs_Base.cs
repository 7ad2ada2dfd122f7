using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TouchInfo
{
    public Vector2 touchPosition;
    public bool swipeComplete;
    public float timeSwipeStarted;
}
public class PowerupButton : MonoBehaviour {

    #region Variables
    public readonly static int DoubleXP_cost = 3500;
    public readonly static int ExtraQuestionChance_cost = 5000;
    public readonly static int DoubleFastStreak_cost = 4500;
    public readonly static int BonusGold_cost = 2500;
    public readonly static int WrongAnswerBlock_cost = 3500;

    public bool IsEnabled; //is the powerup button in the active powerup? (so we can remove it from the list)
    public bool IsPowerupAvailable; //is the powerup available for purchase?
    public GlobalSingleton.Powerups Powerup; //enumeration of powerup for easy access
    public OTSprite PowerupTexture; //Image of power up icon
    public OTSprite GoldTexture; //Image of the gold coins    
    public OTTextSprite GoldText; //amount of gold
    public OTTextSprite HelpTextQuestionMark; //Image of the question mark
    public GUISkin GUISkin;
    public bool ShowPowerupHelpMessageBox; //are we displaying the help text? then don't let another one!
    private OTScale9Sprite button; //main button for powerup
    private PurchasePowerupMessageBox purchasePowerupMessageBox; //reference to the pop up message box asking if you wanna buy it
    private OTSprite notAvailableSprite; //red x, see if we can buy it
    private float activeXPosition1; //readonly starting position for the active powerup
    private Vector2 startingPosition; //starting location of the powerup, where we'll return it to when we remove the powerup
    private ChoosePowerups choosePowerupsScript;
    /// <summary>
    /// Dividing by 255 turns byte values into Unity's 0 to 1 color range: a dark grey at full
    /// opacity.
    /// </summary>
    private readonly Color disabledColor = new Color(64f, 64f, 64f, 255f) / 255f;

    private int powerupCost = -1;
    #endregion

    #region MonoBehaviour methods
    private void Start () {
        this.choosePowerupsScript = GameObject.Find("Tabs_Base").GetComponent<ChoosePowerups>();
        this.button = this.GetComponentInChildren<OTScale9Sprite>();
        //set starting position
        this.startingPosition = this.button.position;

        //find objects in scene
        this.purchasePowerupMessageBox
            = GameObject.Find("PurchasePowerupsMessageBox").GetComponent<PurchasePowerupMessageBox>();

        // Slot 0 x position; slots 1 and 2 sit 150 and 300 units to its right.
        this.activeXPosition1 = GameObject.Find("ActivePowerup1").GetComponent<OTScale9Sprite>().position.x;

        //find children objects in scene
        foreach (Transform childObj in this.transform)
        {
            if (childObj.tag == "PowerupTexture")
                this.PowerupTexture = childObj.GetComponentInChildren<OTSprite>();
            else if (childObj.tag == "GoldTexture")
                this.GoldTexture = childObj.GetComponentInChildren<OTSprite>();
            else if (childObj.tag == "GoldCount")
                this.GoldText = childObj.GetComponentInChildren<OTTextSprite>();
        }

        //blockanswerbutton check
        if (ChoosePowerups.ModeToLoad == GlobalSingleton.GameMode.Reverse)
        {
            // In Reverse mode only Wrong Answer Block is locked; its button ignores input and is
            // dimmed with a red cross overlay at the same position.
            if (this.Powerup == GlobalSingleton.Powerups.WrongAnswerBlock)
            {
                this.IsPowerupAvailable = false;
                this.button.registerInput = false;
                var notAvailableGameObj = OT.CreateObject("NotAvailable");
                notAvailableGameObj.active = true;
                notAvailableGameObj.transform.parent = GameObject.Find("Tab_ChoosePowerups").transform.parent;
                this.notAvailableSprite = notAvailableGameObj.GetComponent<OTSprite>();
                notAvailableSprite.position = this.button.position;
                notAvailableSprite.visible = true;
                notAvailableSprite.tintColor = this.disabledColor;

                //Disable the on-input for the block answer Powerup#
                GameObject.Find("BlockButton").GetComponent<MenuButton>().enabled = false;

                //tint button, powerup texture, gold texture, gold text
                this.button.tintColor = this.disabledColor;
                this.PowerupTexture.tintColor = this.disabledColor;
                this.GoldTexture.tintColor = this.disabledColor;
                this.GoldText.tintColor = this.disabledColor;
                GameObject.Find("DoubleFastStreakButton").GetComponent<MenuButton>().enabled = false;
            }
            else
            {
                this.IsPowerupAvailable = true;
            }
        }
        else if (ChoosePowerups.ModeToLoad == GlobalSingleton.GameMode.Practice)
        {
            // Practice mode locks every powerup.
            this.IsPowerupAvailable = false;
        }
        else
        {
            this.IsPowerupAvailable = true;
        }
        //set help text listener
        this.HelpTextQuestionMark.onInput = delegate(OTObject owner)
        {
            // The help popup opens only on a finished tap or click and never while the help screen
            // is shown, so two popups don't stack.
            if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap)
                && this.choosePowerupsScript.IsHelpScreenShown == false)
            {
                switch(this.Powerup)
                {
                    case GlobalSingleton.Powerups.DoubleFastStreak:
                        NativeDialogs.Instance.ShowMessageBox("Double Fast Streak", "Correct answers increase your Fast Streak guage (the star) twice as fast. The higher your Fast Streak guage is filled, the more points/XP you receive.", new[] { "OK" }, b => { });
                        break;
                    case GlobalSingleton.Powerups.DoubleXP:
                        NativeDialogs.Instance.ShowMessageBox("Double XP", "Doubles the amount of experience points you receive for any action (correct answers, fast streak bonuses, etc).", new[] { "OK" }, b => { });
                        break;
                    case GlobalSingleton.Powerups.ExtraQuestionChance:
                        NativeDialogs.Instance.ShowMessageBox("Extra Question Chance", string.Format("Gives you a {0}% chance to automatically answer an extra board piece whenever you answer a question.", GameplayMode.ExtraQuestionAnsweredPowerupChance), new[] { "OK" }, b => { });
                        break;
                    case GlobalSingleton.Powerups.GoldBonus:
                        NativeDialogs.Instance.ShowMessageBox("Gold Bonus", "Receive 50% more Gold per game.", new[] { "OK" }, b => { });
                        break;
                    case GlobalSingleton.Powerups.WrongAnswerBlock:
                        // Wrong Answer Block explains its lock when unavailable instead of
                        // describing its effect.
                        if(!this.IsPowerupAvailable)
                            NativeDialogs.Instance.ShowMessageBox("Wrong Answer Block", "Powerup not available in Reverse Mode (no wrong answers).", new[] { "OK" }, b => { });
                        else
                            NativeDialogs.Instance.ShowMessageBox("Wrong Answer Block", "Blocks 1 incorrect answer per game. The blocked answer doesn't count against your Accuracy bonus at the end of the game.", new[] { "OK" }, b => { });
                        break;
                }
            }
        };

        this.button.onInput = this.HandleInput;

        // Must run after the child search so GoldText refers to this button's own text sprite.
        this.FindPowerupCost();

        //check if gold count is lower than the powerup cost
        if ((this.choosePowerupsScript.GoldCount - this.powerupCost) < 0)
        {
            Debug.Log("Not enough gold to use this powerup, turn it gold. PCost: " + this.powerupCost + "    Gold: " + this.choosePowerupsScript.GoldCount);
            this.button.image = this.choosePowerupsScript.GoldButton.image;
            //turn gold
        }
    }

    #endregion

    #region Button HandleInput
    private void FindPowerupCost()
    {
        //power up prices
        switch (Powerup)
        {
            case GlobalSingleton.Powerups.DoubleXP:
                powerupCost = DoubleXP_cost;
                break;
            case GlobalSingleton.Powerups.DoubleFastStreak:
                powerupCost = DoubleFastStreak_cost;
                break;
            case GlobalSingleton.Powerups.GoldBonus:
                powerupCost = BonusGold_cost;
                break;
            case GlobalSingleton.Powerups.ExtraQuestionChance:
                powerupCost = ExtraQuestionChance_cost;
                break;
            case GlobalSingleton.Powerups.WrongAnswerBlock:
                powerupCost = WrongAnswerBlock_cost;
                break;
            default:
                // Every powerup shown as a button needs a price here, otherwise Start throws.
                throw new NotImplementedException("Powerup not found");

        }
        //set on screen text
        GoldText.text = powerupCost.ToString();
    }
    private void HandleInput(OTObject owner)
    {
        //check if they can use this powerup (have they already bought enough powerups?), is the powerup already in the active list?
        if (InputManager.IsTouchOrClickFinished(InputManager.Button.MouseLeftClickOrMobileTap)
            && true == this.IsPowerupAvailable
            && true == ChoosePowerups.IsActive
            && false == this.choosePowerupsScript.IsHelpScreenShown)
        {
            if (false == this.IsEnabled)
            {
                // At most three powerups can be active, matching the three slot values 0, 1 and 2.
                if(this.choosePowerupsScript.ActivePowerups.Count < 3)
                {//make sure you can use the powerup (less than 3 powerups already enabled)

                    //if the player has enough gold to buy it, then puchase it
                    if ((this.choosePowerupsScript.GoldCount - this.powerupCost) >= 0)
                    {
                        ActivatePowerup(); //bought and successfully enabled the powerup
                    }
                    else //otherwise, ask if they'd like to purchase it 
                    {
                        Debug.Log("Not enough money, show purchase message");
                        // The cost is passed so the prompt can deal with the shortfall for this
                        // specific powerup.
                        this.purchasePowerupMessageBox.PowerupChosen(this.Powerup, this.powerupCost);
                        this.purchasePowerupMessageBox.ShowMessage = true;
                    }
                }
            }
            else //remove the powerup
            {
                // The flag, the gold refund and the ActivePowerups entry are undone together so
                // the three stay in step with IsEnabled.
                GlobalSingleton.EnabledPowerups = GlobalSingleton.EnabledPowerups.RemoveFlag(this.Powerup);
                Debug.Log("enabled powerups: " + GlobalSingleton.EnabledPowerups, this);
                // Removal refunds the full cost, so buying then removing leaves GoldCount
                // unchanged.
                this.choosePowerupsScript.GoldCount += this.powerupCost;
                //move the object itself!
                iTween.MoveTo(button.gameObject,
                   iTween.Hash(
                       "time", .33f,
                       "x", this.startingPosition.x,
                       "y", this.startingPosition.y,
                       "includechildren", false
                   )
                );

                // Removing the key frees its slot value for the next ActivatePowerup.
                this.choosePowerupsScript.ActivePowerups.Remove(this.Powerup);

                this.IsEnabled = false;
            }
        }
    }

        private void ActivatePowerup()
        {

            GlobalSingleton.EnabledPowerups = GlobalSingleton.EnabledPowerups.SetFlag(this.Powerup);
            Debug.Log("enabled powerups: " + GlobalSingleton.EnabledPowerups, this);
            this.choosePowerupsScript.GoldCount -= this.powerupCost;
            //move the object itself!
            var activePowerupXPosition = this.activeXPosition1 + 150 * this.choosePowerupsScript.ActivePowerups.Count;
            if (!this.choosePowerupsScript.ActivePowerups.ContainsValue(0))
            {
                activePowerupXPosition
                    = this.activeXPosition1;
            }
            else if (!this.choosePowerupsScript.ActivePowerups.ContainsValue(1))
            {
                activePowerupXPosition
                    = this.activeXPosition1 + 150;
            }
            else
            {
                activePowerupXPosition
                    = this.activeXPosition1 + 300;
            }
            
            // The button moves on its own, without children, to the chosen slot at y 150 in a
            // third of a second.
            iTween.MoveTo(button.gameObject,
               iTween.Hash(
                   "time", .33f,
                   "x", activePowerupXPosition,
                   "y", 150,
                   "includechildren", false
               )
            );

            // Slot choice must match the position test above; the dictionary value records which
            // slot this powerup holds so a later removal frees it.
            if (!this.choosePowerupsScript.ActivePowerups.ContainsValue(0))
            {
                // Dictionary.Add throws if this powerup is already a key, so this runs only while
                // IsEnabled is false.
                this.choosePowerupsScript.ActivePowerups.Add(this.Powerup, 0);
            }
            else if (!this.choosePowerupsScript.ActivePowerups.ContainsValue(1))
            {
                this.choosePowerupsScript.ActivePowerups.Add(this.Powerup, 1);
            }
            else
            {
                this.choosePowerupsScript.ActivePowerups.Add(this.Powerup, 2);
            }

            this.IsEnabled = true;
        }
    #endregion

    #region Coroutines
    //wait some seconds so user has time to click on something else
    private IEnumerator EnableInput(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.choosePowerupsScript.SetHelpScreenVisibility(false);
    }
    #endregion
}

public class PurchasePowerupButton : MonoBehaviour
{
}
