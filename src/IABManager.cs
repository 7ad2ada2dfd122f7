using UnityEngine;

/// <summary>
/// Asks the store for an in-app product.
/// </summary>
public abstract class IABManager : MonoBehaviour
{
    public abstract void Purchase(string productId);
}
