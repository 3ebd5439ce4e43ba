// Stand-in for the YesIAP plugin's IAPAgent (billing over Unity IAP): an in-process store whose products and
// prices are the priced rows (priceDollar) of the game's Database tables under Resources/Database, product id
// "ixreria.belvovia." + G2U_ID (as IAPManager buys them). A purchase answers unpaid (PURCHASE_CANCELLED) unless a
// test's own call to the stub-only IAPAgent.SetPurchaseResult set the next purchase's answer; a paid purchase stays
// owned until confirmPurchase. Restore returns the owned, unconfirmed purchases.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public delegate void onIAPInitDelegate(IAPCode result, string error);
public delegate void onIAPQueryDelegate(IAPCode result, string error, List<IAPProduct> products, List<IAPVerifiedProduct> ownedItems);
public delegate void onIAPPurchaseDelegate(IAPCode result, string error, IAPVerifiedProduct product);
public delegate void onIAPRestoreDelegate(IAPCode result, string error, List<IAPVerifiedProduct> purchases);

// OK and SUCCESS are both the success code (IAPManager checks OK, the plugin's IAPAndroid and demos SUCCESS).
public enum IAPCode
{
    OK = 0,
    SUCCESS = 0,
    CLIENT_ERROR,
    CLIENT_DECRYPT,
    SERVER_IN_EMPTY,
    SERVER_OUT_EMPTY,
    INITIALIZATION_INCOMPLETE,
    PRODUCTS_ALREDY_LOADED,
    ITEM_ALREADY_PURCHASED,
    PURCHASE_CANCELLED
}

public class IAPAgent
{
    const string ProductPrefix = "ixreria.belvovia.";
    static IAPAgent instance;
    static IAPCode nextPurchase = IAPCode.PURCHASE_CANCELLED;
    readonly List<IAPVerifiedProduct> owned = new List<IAPVerifiedProduct>();
    List<IAPProduct> products;
    string userId = string.Empty;

    public static IAPAgent Instance => instance ?? (instance = new IAPAgent());

    public static void CreateInstanceIfNeeded() { if (instance == null) instance = new IAPAgent(); }

    // Stub-only, for tests: the answer of the next purchase (OK pays it); later purchases answer unpaid again.
    public static void SetPurchaseResult(IAPCode result) { nextPurchase = result; }

    public bool isShopInit { get; private set; }
    public bool isShopLoaded { get; private set; }

    public void init(onIAPInitDelegate callback)
    {
        products = products ?? Catalog();
        isShopInit = true;
        Debug.Log("[IAP] store ready, " + products.Count + " products");
        callback(IAPCode.OK, string.Empty);
    }

    public void requestIAPProduct(onIAPQueryDelegate callback)
    {
        if (!isShopInit) { callback(IAPCode.INITIALIZATION_INCOMPLETE, "Store not initialized", null, null); return; }
        var result = isShopLoaded ? IAPCode.PRODUCTS_ALREDY_LOADED : IAPCode.OK;
        isShopLoaded = true;
        callback(result, string.Empty, new List<IAPProduct>(products), new List<IAPVerifiedProduct>(owned));
    }

    public void purchaseItem(string productId, onIAPPurchaseDelegate callback)
    {
        if (!isShopInit) { callback(IAPCode.INITIALIZATION_INCOMPLETE, "Store not initialized", IAPVerifiedProduct.EmptyProduct); return; }
        if (!products.Exists(p => p.m_id == productId)) { callback(IAPCode.CLIENT_ERROR, "Unknown product " + productId, IAPVerifiedProduct.EmptyProduct); return; }
        var pending = owned.Find(p => p.productId == productId);
        if (pending != null) { callback(IAPCode.ITEM_ALREADY_PURCHASED, string.Empty, pending); return; }
        var result = nextPurchase;
        nextPurchase = IAPCode.PURCHASE_CANCELLED;
        if (result != IAPCode.OK)
        {
            Debug.Log("[IAP] purchase " + productId + " not paid: " + result);
            callback(result, "Purchase not paid", IAPVerifiedProduct.EmptyProduct);
            return;
        }
        var transaction = Guid.NewGuid().ToString("N");
        var receipt = JsonConvert.SerializeObject(new { orderId = transaction, productId, userId, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
        var bought = new IAPVerifiedProduct { productId = productId, transactionId = transaction, validationData = new[] { receipt, string.Empty } };
        owned.Add(bought);
        Debug.Log("[IAP] purchase " + productId + " paid, transaction " + transaction);
        callback(IAPCode.OK, string.Empty, bought);
    }

    public void confirmPurchase(string productId)
    {
        owned.RemoveAll(p => p.productId == productId);
        Debug.Log("[IAP] confirmed " + productId);
    }

    public void restorePurchases(onIAPRestoreDelegate callback)
    {
        callback(IAPCode.OK, string.Empty, new List<IAPVerifiedProduct>(owned));
    }

    public void setUserId(string id) { userId = id; Debug.Log("[IAP] user id " + id); }
    public void clearUserId() { userId = string.Empty; }

    // Xiao Mi accounts are not offered on this platform.
    public void loginXM(Action<bool> callback) { callback(false); }
    public string getXMId() { return string.Empty; }
    public string getLoginToken() { return string.Empty; }

    static List<IAPProduct> Catalog()
    {
        var dir = Path.Combine(Engine.ResourcesPath, "Database");
        if (!Directory.Exists(dir)) return new List<IAPProduct>();
        return Directory.GetFiles(dir).Select(f => JToken.Parse(File.ReadAllText(f))).OfType<JArray>()
            .SelectMany(rows => rows.OfType<JObject>()).Where(row => row["priceDollar"] != null)
            .Select(row => new IAPProduct { m_id = ProductPrefix + (string)row["G2U_ID"], m_name = (string)row["itemName"], m_currencyCode = "USD", m_currencyAmount = (double)row["priceDollar"] })
            .ToList();
    }
}

public class IAPProduct
{
    public string m_id;
    public string m_name;
    public string m_currencyCode;
    public double m_currencyAmount;
}

public class IAPVerifiedProduct
{
    public static readonly IAPVerifiedProduct EmptyProduct = new IAPVerifiedProduct { productId = string.Empty };
    public string productId;
    public string transactionId;
    public string[] validationData;
}

[Serializable]
public class IAPVerifyContents
{
    public string userid;
    public string os;
    public bool restore;
    public string[] contents;
}

public class IAPVerifyResult
{
    public string productId;
    public IAPCode result;
}

[Serializable]
public class IAPStatus
{
    public IAPCode status;
    public List<string> versions;
}

public class GooglePurchaseReceipt
{
    public string TransactionID;
    public string Payload;
}
