/*
 * Serializable product purchase state: product data id, sold count and last purchase time.
 */
namespace DSClientData
{
	[System.Serializable]
	public class StoreProductInfo
	{
		public int storeProductDataId;

		public int soldCount;

		public System.DateTime lastPurchaseTime;

		public StoreProductInfo()
		{
		}
	}
}
