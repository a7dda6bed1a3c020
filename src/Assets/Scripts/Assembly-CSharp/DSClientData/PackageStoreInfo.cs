/*
 * Serializable package store record: a store id plus product and summon lists, both created empty
 * in the constructor.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PackageStoreInfo
	{
		public int storeId;

		public System.Collections.Generic.List<StoreProductInfo> products;

		public System.Collections.Generic.List<StoreSummonInfo> summonProducts;

		public PackageStoreInfo()
		{
			this.products = new System.Collections.Generic.List<StoreProductInfo>();
			this.summonProducts = new System.Collections.Generic.List<StoreSummonInfo>();
		}
	}
}
