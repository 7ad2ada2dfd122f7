// Stand-in for the Google Play billing plugin: no billing service here, so every purchase answers unpaid.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased, Canceled, Refunded }

    public string productId;
    public string orderId;
    public GooglePurchaseState purchaseState;
}

public static class GoogleIABManager
{
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
    internal static void PurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
    internal static void ConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
    internal static void ConsumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}

public static class GoogleIAB
{
    private static bool answerPaid;
    private static int orders;
    private static readonly List<GooglePurchase> unconsumed = new List<GooglePurchase>();

    /// <summary>Only a test's own call makes purchases answer paid.</summary>
    public static void AnswerPaidForTests(bool paid)
    {
        answerPaid = paid;
    }

    /// <summary>
    /// The real billing plugin hands the purchase to Google Play and reports the outcome later
    /// through GoogleIABManager's events. This stub answers at once, inside the call, and fails
    /// every purchase unless a test has turned paid answers on.
    /// </summary>
    public static void purchaseProduct(string sku)
    {
        if (!answerPaid)
        {
            Console.WriteLine("billing: " + sku + " not paid");
            GoogleIABManager.PurchaseFailed(sku + " not paid");
            return;
        }
        var purchase = new GooglePurchase { productId = sku, orderId = "order-" + ++orders, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
        unconsumed.Add(purchase);
        GoogleIABManager.PurchaseSucceeded(purchase);
    }

    /// <summary>Consumes a paid purchase of that product not yet consumed; otherwise fails.</summary>
    public static void consumeProduct(string sku)
    {
        var purchase = unconsumed.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.ConsumeFailed(sku + " not owned");
            return;
        }
        unconsumed.Remove(purchase);
        GoogleIABManager.ConsumeSucceeded(purchase);
    }
}
