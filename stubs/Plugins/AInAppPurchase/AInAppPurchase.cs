// Stands in for the maker's native plugin wrapper AInAppPurchase (the store's billing): see README.md.
using System;

namespace Zenmetor.Plugins.AInAppPurchase
{
    /// <summary>
    /// The store's answers come as these events. Nothing is ever paid: the only receipts are those
    /// that a test hands to RaiseReceiptReceived itself.
    /// </summary>
    public static class AInAppPurchase
    {
        public static event EventHandler<ReceiptReceivedEventArgs> ReceiptReceived;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
        public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;
        public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

        /// <summary>The store account's id; nobody is signed in to a store.</summary>
        public static string UserId
        {
            get { return string.Empty; }
        }

        /// <summary>For a test's own call only: the store answers with this receipt.</summary>
        public static void RaiseReceiptReceived(ReceiptReceivedEventArgs args)
        {
            if (ReceiptReceived != null)
                ReceiptReceived(null, args);
        }

        internal static void RaisePurchaseFailed(string sku)
        {
            if (PurchaseFailed != null)
                PurchaseFailed(null, new ReceiptReceivedEventArgs(sku, null, ResponseOrigin.PURCHASE));
        }
    }

    public enum ResponseOrigin
    {
        PURCHASE,
        RESTORE
    }

    public enum ResponseStatus
    {
        OK
    }

    [Flags]
    public enum ItemType
    {
        Consumable = 1,
        Subscription = 2
    }

    public class Receipt
    {
        public string Sku { get; set; }
        public string Token { get; set; }
        public string Data { get; set; }
        public ItemType Type { get; set; }

        /// <summary>Tells the store the purchase was granted, so it is not offered again.</summary>
        public void Confirm()
        {
        }
    }

    public class ReceiptReceivedEventArgs : EventArgs
    {
        public ReceiptReceivedEventArgs(string sku, Receipt receipt, ResponseOrigin responseOrigin)
        {
            Sku = sku;
            Receipt = receipt;
            ResponseOrigin = responseOrigin;
        }

        public string Sku { get; private set; }
        public Receipt Receipt { get; private set; }
        public ResponseOrigin ResponseOrigin { get; private set; }
    }

    public class ItemDescription
    {
        public string Sku { get; set; }
        public string Price { get; set; }
        public string CurrencyCode { get; set; }
        public decimal? PriceValue { get; set; }
    }

    public class StoreItemsReceivedEventArgs : EventArgs
    {
        public ResponseStatus Status { get; set; }
        public ItemDescription[] Items { get; set; }
    }
}
