/*
 * Holds logic-free containers of public string fields for a Google Play receipt, a store receipt
 * envelope and a purchase token.
 */
namespace PurchasingSystem
{	
	public class ReceiptGooglePlay
	{
		public string json;
		public string signature;
	}

    public class ReceiptFull
    {
        public string store;
        public string transactionId;
        public string payload;
    }

	public class PurchaseToken
	{
		public string orderId;
		public string packageName;
		public string productId;
		public string purchaseTime;
		public string purchaseState;
		public string purchaseToken;
	}
}
