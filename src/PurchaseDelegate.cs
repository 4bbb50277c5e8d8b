using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Class that buys products through the store and gives the player what is bought or restored.
/// </summary>
public class PurchaseDelegate : SingletonMB<PurchaseDelegate>
{
    protected void Awake()
    {
        AppStore.Initialize(OnPurchased);
    }

    /// <summary>
    /// Buy a product through the store.
    /// </summary>
    /// <param name="productId">Store id of the product.</param>
    public void Purchase(string productId)
    {
        AppStore.Purchase(productId);
    }

    /// <summary>
    /// A bought or restored no-ads product removes the ads for good.
    /// </summary>
    private void OnPurchased(string productId)
    {
        if (!productId.EndsWith(".noads"))
            return;

        GameManager.NoAdVersion = true;
        UIManager.Instance.RefreshNoAds();
    }
}
