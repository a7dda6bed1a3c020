/*
 * Serializable treasure store record: a store id, product and summon lists that start empty, and
 * an expiry time.
 */
namespace DSClientData
{
	[System.Serializable]
	public class TreasureStoreInfo
	{
		public int storeId;

		public System.Collections.Generic.List<StoreProductInfo> products;

		public System.Collections.Generic.List<StoreSummonInfo> summonProducts;

		public System.DateTime expiredTime;

		public TreasureStoreInfo()
		{
			this.products = new System.Collections.Generic.List<StoreProductInfo>();
			this.summonProducts = new System.Collections.Generic.List<StoreSummonInfo>();
		}
	}
}
