using UnityEngine;

/// <summary>
/// Buys products through the billing plugin and consumes every paid purchase, which raises
/// GoogleIABManager.consumePurchaseSucceededEvent for the screens that grant the goods.
/// </summary>
public class InAppBillingManager : IABManager
{
    private const string FlippedModeProductId = "unlockflippedmode";
    private const string FlippedModePurchasedKey = "FlippedModePurchased";

    /// <summary>
    /// True once the Flipped mode unlock was consumed; kept in PlayerPrefs across restarts.
    /// </summary>
    public static bool HasPurchasedFlippedMode
    {
        get
        {
            return PlayerPrefs.GetInt(FlippedModePurchasedKey, 0) == 1;
        }
    }

    private void Awake()
    {
        GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += GoogleIABManager_purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_consumePurchaseSucceededEvent;
    }

    private void OnDestroy()
    {
        GoogleIABManager.purchaseSucceededEvent -= GoogleIABManager_purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= GoogleIABManager_purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= GoogleIABManager_consumePurchaseSucceededEvent;
    }

    public override void Purchase(string productId)
    {
        GoogleIAB.purchaseProduct(productId);
    }

    private void GoogleIABManager_purchaseSucceededEvent(GooglePurchase purchase)
    {
        GoogleIAB.consumeProduct(purchase.productId);
    }

    private void GoogleIABManager_purchaseFailedEvent(string error)
    {
        Debug.Log("Purchase failed: " + error);
    }

    private void GoogleIABManager_consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        if (purchase.productId == FlippedModeProductId)
        {
            PlayerPrefs.SetInt(FlippedModePurchasedKey, 1);
            PlayerPrefs.Save();
        }
    }
}
