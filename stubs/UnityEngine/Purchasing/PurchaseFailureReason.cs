// Stands in for Unity IAP's UnityEngine.Purchasing.PurchaseFailureReason (the enum only).
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        Unknown,
    }
}
