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
            case PurchaseFailureReason.ExistingPurchasePending:
                return "上一次购买仍在处理中。请稍后再试。";
            case PurchaseFailureReason.ProductUnavailable:
                return "该商品目前无法购买。";
            case PurchaseFailureReason.SignatureInvalid:
                return "购买信息验证失败。";
            case PurchaseFailureReason.UserCancelled:
                return "购买已取消。";
            case PurchaseFailureReason.PaymentDeclined:
                return "付款未能完成。";
            case PurchaseFailureReason.DuplicateTransaction:
                return "该交易已处理过。";
            default:
                return "发生未知错误。请稍后再试。";
        }
    }
}
