// Stand-in for Unity IAP (UnityEngine.Purchasing): the types the YesIAP plugin's IAPAndroid builds on.
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class ConfigurationBuilder
    {
        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        public T Configure<T>() { return (T)(object)googlePlay; }

        class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key) { Debug.Log("[Unity IAP] Google Play public key set"); }
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public class ProductCollection
    {
        readonly Product[] all;

        internal ProductCollection(Product[] products) { all = products; }

        public Product WithStoreSpecificID(string id) { return all.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }

        public string id { get; }
        public string storeSpecificId { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, string receipt) { this.definition = definition; this.receipt = receipt; }

        public ProductDefinition definition { get; }
        public string receipt { get; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }
}
