// Stand-in for the YesIAP plugin's IAPBase (the per-store strategy IAPAndroid derives from), IAPSetting and ISec.
// The stand-in IAPAgent sells from its own in-process store and drives no IAPBase; IAPBase keeps the fields and hooks
// IAPAndroid uses. No Google Play key is set up here (GPublicKey is empty).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Purchasing;

public abstract class IAPBase
{
    protected ISec m_isec;
    protected IStoreController m_controller;
    protected onIAPInitDelegate m_initCallback;
    protected onIAPPurchaseDelegate m_purchaseCallback;
    protected string m_purchasingId;
    protected string m_userId;

    public abstract bool configureBuilder(ConfigurationBuilder builder);
    protected abstract void sendPurchaseCallback(IAPCode _result, Product _purchasedItem);
    protected abstract bool getVerifiedProductFromId(string _productId, out IAPVerifiedProduct _product);
    protected abstract byte[] getVerifyContents(List<Product> _products, bool isRestore, bool isPurchase);
    protected abstract byte[] getVerifyContent(Product _products, bool isRestore, bool isPurchase);
}

public static class IAPSetting
{
    public static string GPublicKey => string.Empty;
    public static bool isLogging => false;
}

// AES-256-CBC with a key derived from the password; the IV is sent ahead of the cipher text.
public class ISec
{
    readonly byte[] key;

    public ISec(string password) { key = SHA256.HashData(Encoding.UTF8.GetBytes(password)); }

    public byte[] Encrypt(string data)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = key;
            var iv = aes.IV;
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(data), iv);
            var result = new byte[iv.Length + cipher.Length];
            iv.CopyTo(result, 0);
            cipher.CopyTo(result, iv.Length);
            return result;
        }
    }

    public bool TryDecrypt(byte[] data, out string result)
    {
        result = null;
        if (data == null || data.Length <= 16) return false;
        try
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                result = Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
                return true;
            }
        }
        catch (CryptographicException) { return false; }
    }

    public bool TryDecryptS(string data, out string result)
    {
        result = null;
        var bytes = new byte[data == null ? 0 : data.Length];
        return Convert.TryFromBase64String(data ?? string.Empty, bytes, out var length) && TryDecrypt(bytes.AsSpan(0, length).ToArray(), out result);
    }
}
