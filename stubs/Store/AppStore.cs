// Stand-in for the app store's billing: the store's product prices, and purchases that answer unpaid unless a test pays one.
using System;
using System.Collections.Generic;

namespace Store
{
    public static class AppStore
    {
        private static readonly Dictionary<string, string> _prices = new Dictionary<string, string>
        {
            { "star_100", "$0.99" },
            { "star_300", "$2.99" },
            { "star_500", "$4.99" },
            { "star_1000", "$9.99" },
            { "star_3000", "$29.99" },
            { "star_5000", "$49.99" },
            { "like_3000", "$0.99" },
            { "like_9000", "$2.99" },
            { "like_15000", "$4.99" },
            { "like_30000", "$9.99" },
            { "like_90000", "$29.99" },
            { "like_150000", "$49.99" }
        };

        private static readonly HashSet<string> _paidByTest = new HashSet<string>();

        public static string GetPrice(string productId)
        {
            string price;
            return productId != null && _prices.TryGetValue(productId, out price) ? price : string.Empty;
        }

        public static void Purchase(string productId, Action<string, bool> onResult)
        {
            bool paid = productId != null && _paidByTest.Remove(productId);
            if (onResult != null)
            {
                onResult(productId, paid);
            }
        }

        // Test only: the next purchase of this product comes back paid.
        public static void PayNextPurchaseForTest(string productId)
        {
            _paidByTest.Add(productId);
        }
    }
}
