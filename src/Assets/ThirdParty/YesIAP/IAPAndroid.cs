/*
 * Google Play side of the purchase flow, overriding IAPBase hooks. configureBuilder decrypts the
 * stored public key and hands it to the Unity Purchasing builder, or reports
 * INITIALIZATION_INCOMPLETE if the key is empty. The other overrides parse a product's receipt
 * twice: the outer JSON gives the transaction id and a Payload string, and that payload's JSON
 * gives the purchase json and signature. These pieces become either an IAPVerifiedProduct for
 * callbacks or an encrypted verification request body.
 */
using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;

using UnityEngine.Purchasing;

/// <summary>
/// Shape of the inner payload string; field names must match its JSON keys for JsonConvert to fill
/// them.
/// </summary>
public struct GooglePurchaseReceiptPayload {
	public string json;
	public string signature;

	/// <summary>
	/// Order is json then signature, and validationData keeps this order.
	/// </summary>
	public string[] toArrayString() {
		return new string[] {this.json, this.signature};
	}
}

//Google Play IAP specific
public class IAPAndroid : IAPBase {
	public override bool configureBuilder(ConfigurationBuilder builder) {
		string publicKey;
		m_isec.TryDecryptS (IAPSetting.GPublicKey, out publicKey);
		if (string.IsNullOrEmpty (publicKey)) {
			// The callback is invoked and then set to null, so it fires once for this failure, and
			// the builder is left without a key.
			m_initCallback (IAPCode.INITIALIZATION_INCOMPLETE, "GPlay Key is EMPTY!");
			m_initCallback = null;
			return false;
		}
		builder.Configure<IGooglePlayConfiguration> ().SetPublicKey (publicKey);
		return true;
	}

	protected override void sendPurchaseCallback(IAPCode _result, Product _purchasedItem) {
		
		if (_result == IAPCode.SUCCESS) {
			GooglePurchaseReceipt receipt = JsonConvert.DeserializeObject<GooglePurchaseReceipt>(_purchasedItem.receipt);
			GooglePurchaseReceiptPayload payload = JsonConvert.DeserializeObject<GooglePurchaseReceiptPayload>(receipt.Payload);

			IAPVerifiedProduct verifiedProduct = new IAPVerifiedProduct();
			verifiedProduct.productId = _purchasedItem.definition.id;
			verifiedProduct.transactionId = receipt.TransactionID;
			verifiedProduct.validationData = payload.toArrayString();
			
			m_purchaseCallback (_result, "Validation Server return False", verifiedProduct);
		} else {
			m_purchaseCallback (_result, "Validation Server return False", IAPVerifiedProduct.EmptyProduct);
		}

		// Resets the in-flight purchase id and drops the callback after either branch, so this
		// method invokes each callback only once.
		m_purchasingId = string.Empty;
		m_purchaseCallback = null;
	}

	//Restore contain 3 content for this purpose of restore. Order Id, Data, Singatrue
	protected override bool getVerifiedProductFromId(string _productId, out IAPVerifiedProduct _product) {
		_product = IAPVerifiedProduct.EmptyProduct;

		// Looks the product up by store-specific id, but the productId it returns is the
		// definition's id.
		Product productToRestore = m_controller.products.WithStoreSpecificID(_productId);
		// Without a receipt the output stays EmptyProduct and the method returns false.
		if (productToRestore.hasReceipt) {
			GooglePurchaseReceipt receipt = JsonConvert.DeserializeObject<GooglePurchaseReceipt>(productToRestore.receipt);
			GooglePurchaseReceiptPayload payload = JsonConvert.DeserializeObject<GooglePurchaseReceiptPayload>(receipt.Payload);

			_product = new IAPVerifiedProduct();
			_product.productId = productToRestore.definition.id;
			_product.transactionId = receipt.TransactionID;
			_product.validationData = payload.toArrayString();

			return true;
		}
		return false;
	}

	protected override byte[] getVerifyContents(List<Product> _products, bool isRestore, bool isPurchase) {

		IAPVerifyContents json = new IAPVerifyContents ();

		json.userid = m_userId;
		json.os = "googlePlay";
		json.restore = isRestore;

		// Three slots per product, in the order store id, payload json, signature; two products
		// fill indices 0 to 5, with the second starting at 3.
		json.contents = new string[_products.Count * 3];
		for (int index = 0; index < _products.Count; ++index) {
			
			json.contents[index * 3] = _products[index].definition.storeSpecificId;

			GooglePurchaseReceipt receipt = JsonConvert.DeserializeObject<GooglePurchaseReceipt>(_products[index].receipt);
			GooglePurchaseReceiptPayload payload = JsonConvert.DeserializeObject<GooglePurchaseReceiptPayload>(receipt.Payload);

			json.contents[index * 3+1] = payload.json;
			json.contents[index * 3+2] = payload.signature;
		}

		if (IAPSetting.isLogging) {
			Debug.Log (JsonUtility.ToJson (json));
		}

		// The logged string and the encrypted string come from separate ToJson calls on the same
		// object.
		return m_isec.Encrypt (JsonUtility.ToJson (json));
	}

	protected override byte[] getVerifyContent(Product _products, bool isRestore, bool isPurchase) {

		IAPVerifyContents json = new IAPVerifyContents ();

		json.userid = m_userId;
		json.os = "googlePlay";
		json.restore = isRestore;

		// Single-product form of getVerifyContents, using the same three-slot layout.
		json.contents = new string[3];
		json.contents[0] = _products.definition.storeSpecificId;

		GooglePurchaseReceipt receipt = JsonConvert.DeserializeObject<GooglePurchaseReceipt>(_products.receipt);
		GooglePurchaseReceiptPayload payload = JsonConvert.DeserializeObject<GooglePurchaseReceiptPayload>(receipt.Payload);

		json.contents[1] = payload.json;
		json.contents[2] = payload.signature;

		if (IAPSetting.isLogging) {
			Debug.Log (JsonUtility.ToJson (json));
		}

		return m_isec.Encrypt (JsonUtility.ToJson (json));
	}
}
