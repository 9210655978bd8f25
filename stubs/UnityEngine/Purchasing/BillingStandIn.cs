// Stands in for the app store's billing service (Unity IAP) behind Purchaser: it answers unpaid, unless a test sets Paid.
using System;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Not Unity API. Answers at once: failure with PurchasingUnavailable, or success when a test has
    /// set Paid (EngineLoop.Reset clears it).
    /// </summary>
    public static class BillingStandIn
    {
        /// <summary>Only a test sets this: purchases and restores then succeed.</summary>
        public static bool Paid;

        public static void Buy(string productId, Action<bool, PurchaseFailureReason> done)
        {
            Debug.Log("Billing stand-in: buy " + productId + (Paid ? ": paid (test)" : ": unavailable"));
            Answer(done);
        }

        public static void Restore(Action<bool, PurchaseFailureReason> done)
        {
            Debug.Log("Billing stand-in: restore" + (Paid ? ": paid (test)" : ": unavailable"));
            Answer(done);
        }

        private static void Answer(Action<bool, PurchaseFailureReason> done)
        {
            if (Paid) done(true, PurchaseFailureReason.Unknown);
            else done(false, PurchaseFailureReason.PurchasingUnavailable);
        }
    }
}
