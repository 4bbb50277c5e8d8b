// Stand-in for the app store (no store here): every purchase is refused as unpaid. Only a test may make it pay,
// or give it purchases to restore.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class AppStore
    {
        internal static bool pays;
        internal static List<string> owned = new List<string>();
        private static Action<string> listener;

        /// <summary>
        /// Set the game's handler, called with each product bought or restored.
        /// </summary>
        public static void Initialize(Action<string> onPurchased)
        {
            listener = onPurchased;
        }

        public static void Purchase(string productId)
        {
            if (!pays)
            {
                Debug.Log("store: purchase of " + productId + " refused: unpaid");
                return;
            }
            owned.Add(productId);
            listener(productId);
        }

        public static void RestorePurchases()
        {
            Debug.Log("store: " + owned.Count + " purchase(s) to restore");
            owned.ForEach(listener);
        }
    }
}
