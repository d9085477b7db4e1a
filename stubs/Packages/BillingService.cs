// Stand-in for the in-app billing service: every request answers unpaid, unless a test has
// called SetTestPayment(true).
using System;
using UnityEngine;

namespace Billing
{
    /// <summary>In-app purchase requests; answers synchronously through onResult.</summary>
    public static class BillingService
    {
        public static int requests;
        static bool _testPays;

        /// <summary>For tests only: make later payments succeed (true) or fail again (false).</summary>
        public static void SetTestPayment(bool pays)
        {
            _testPays = pays;
        }

        public static void Pay(string productId, float price, Action<bool> onResult)
        {
            requests++;
            Debug.Log("Billing Pay " + productId + " price " + price + ": " + (_testPays ? "paid" : "unpaid"));
            onResult?.Invoke(_testPays);
        }
    }
}
