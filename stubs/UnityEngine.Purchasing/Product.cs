// Stand-in for Unity IAP's UnityEngine.Purchasing product types (Unity IAP and the app store are not available here).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    // What the store told of a product it sold; the stand-in has no catalogue, so no price and no currency.
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = string.Empty;
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        // None until the store has sold the product; until then the game shows the price of its own table.
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> m_products = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition definition in definitions)
            {
                m_products[definition.id] = new Product(definition);
            }
        }

        public Product WithID(string id)
        {
            Product product;
            return id != null && m_products.TryGetValue(id, out product) ? product : null;
        }
    }
}
