using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through the store's billing service: the ad removal and its restore. A
/// purchase or restore that goes through removes the ads for good (PlayerData.IsDeletedAd, saved).
/// </summary>
public class Purchaser : MonoBehaviour
{
    public enum Type
    {
        AdDelete,           // 広告削除
        RestoreAdDelete,    // 広告削除の復元
    }

    public delegate void OnCallbackPurchase(Type type, bool isSuccess, PurchaseFailureReason reason);

    const string ProductIdAdDelete = "ad_delete";

    public void BuyItem(Type type, OnCallbackPurchase callback)
    {
        BillingStandIn.Buy(ProductIdAdDelete, (isSuccess, reason) =>
        {
            OnPurchased(type, isSuccess, reason, callback);
        });
    }

    public void RestorePurchases(OnCallbackPurchase callback)
    {
        BillingStandIn.Restore((isSuccess, reason) =>
        {
            OnPurchased(Type.RestoreAdDelete, isSuccess, reason, callback);
        });
    }

    void OnPurchased(Type type, bool isSuccess, PurchaseFailureReason reason, OnCallbackPurchase callback)
    {
        if (isSuccess)
        {
            PlayerData playerData = PlayerData.GetInstance();
            playerData.IsDeletedAd = true;
            playerData.Save(false);
        }
        callback(type, isSuccess, reason);
    }

    public string GetErrorMessage(PurchaseFailureReason reason)
    {
        switch (reason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                return "当前无法进行购买。请确认设备的购买设置。";
            default:
                return "发生未知错误。请稍后再试。";
        }
    }
}
