/*
 * Starts store purchases and restores through BillingStandIn; when the answer comes, OnPurchased
 * writes a success into PlayerData (ten crystals for the pack, the ad-removal flag otherwise) and
 * saves it, and only then hands the outcome to the caller's callback.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through the store's billing service: the ad removal and its restore, and a
/// pack of crystals. What goes through is kept in PlayerData and saved.
/// </summary>
public class Purchaser : MonoBehaviour
{
    public enum Type
    {
        AdDelete,           // 広告削除
        RestoreAdDelete,    // 広告削除の復元
        Crystal,            // 魔石パック
    }

    public delegate void OnCallbackPurchase(Type type, bool isSuccess, PurchaseFailureReason reason);

    const string ProductIdAdDelete = "ad_delete";
    const string ProductIdCrystal = "crystal_pack";
    const int CrystalPackCount = 10;    // 転生1回分

    public void BuyItem(Type type, OnCallbackPurchase callback)
    {
        // Only Crystal maps to the crystal product; every other type, RestoreAdDelete included,
        // asks for ad_delete.
        BillingStandIn.Buy(type == Type.Crystal ? ProductIdCrystal : ProductIdAdDelete, (isSuccess, reason) =>
        {
            OnPurchased(type, isSuccess, reason, callback);
        });
    }

    public void RestorePurchases(OnCallbackPurchase callback)
    {
        BillingStandIn.Restore((isSuccess, reason) =>
        {
            // Every restore answer is reported as RestoreAdDelete, so a successful one sets the
            // ad-removal flag.
            OnPurchased(Type.RestoreAdDelete, isSuccess, reason, callback);
        });
    }

    void OnPurchased(Type type, bool isSuccess, PurchaseFailureReason reason, OnCallbackPurchase callback)
    {
        // On failure PlayerData is left alone and nothing is saved, but the callback still runs
        // with the reason.
        if (isSuccess)
        {
            PlayerData playerData = PlayerData.GetInstance();
            if (type == Type.Crystal)
            {
                playerData.AddCrystal(CrystalPackCount);
            }
            else
            {
                // Both AdDelete and RestoreAdDelete end here.
                playerData.IsDeletedAd = true;
            }
            playerData.Save(false);
        }
        // The callback runs after the save, so a caller reading PlayerData inside it already sees
        // the new count or flag.
        callback(type, isSuccess, reason);
    }

    public string GetErrorMessage(PurchaseFailureReason reason)
    {
        // Only PurchasingUnavailable has its own text; every other reason, a user cancel among
        // them, gets the generic message.
        switch (reason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                return "当前无法进行购买。请确认设备的购买设置。";
            default:
                return "发生未知错误。请稍后再试。";
        }
    }
}
