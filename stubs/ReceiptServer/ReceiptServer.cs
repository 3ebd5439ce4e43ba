// Stand-in for the YesIAP receipt-validation server (the staging, prelaunch and live servers that DemoTestScript
// checks): HTTP on a loopback address, serving apps by url name, each with its ISec password.
// GET  /<server>/<app>/alive              -> IAPStatus {status, versions} (JSON).
// POST /<server>/<app>/v<n>/transaction   <- ISec-encrypted IAPVerifyContents {userid, os, restore, contents: [product id,
//                                            purchase JSON, signature]...}
//                                         -> ISec-encrypted list of IAPVerifyResult, per product: SUCCESS when its purchase
//                                            JSON names it with purchaseState 0, PURCHASE_CANCELLED for another state,
//                                            CLIENT_ERROR when it names another product. A body it cannot decrypt or read,
//                                            or a version it does not serve, answers status 550 with {status, message}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class ReceiptServer
{
    static readonly List<string> versions = new List<string> { "1" };
    static HttpListener listener;

    // prefix: e.g. "http://127.0.0.1:18190/"; apps: url name -> password.
    public static void Start(string prefix, Dictionary<string, string> apps)
    {
        listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        var current = listener;
        Task.Run(async () =>
        {
            while (current.IsListening)
            {
                HttpListenerContext context;
                try { context = await current.GetContextAsync(); } catch (Exception) { return; }
                Answer(context, apps);
            }
        });
    }

    public static void Stop() { listener?.Close(); }

    static void Answer(HttpListenerContext context, Dictionary<string, string> apps)
    {
        var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
        var response = context.Response;
        byte[] body = new byte[0];
        if (path.Length < 3 || !apps.TryGetValue(path[1], out var password)) response.StatusCode = 404;
        else if (path.Length == 3 && path[2] == "alive")
            body = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new IAPStatus { status = IAPCode.SUCCESS, versions = versions }));
        else if (path.Length == 4 && path[3] == "transaction" && context.Request.HttpMethod == "POST")
        {
            var sec = new ISec(password);
            var posted = new MemoryStream();
            context.Request.InputStream.CopyTo(posted);
            IAPVerifyContents receipts = null;
            var (code, error) = !versions.Contains(path[2].TrimStart('v')) ? (IAPCode.CLIENT_ERROR, "version " + path[2] + " is not served")
                : !sec.TryDecrypt(posted.ToArray(), out var text) || (receipts = Read(text)) == null ? (IAPCode.CLIENT_DECRYPT, "cannot read the receipts")
                : (IAPCode.SUCCESS, null);
            if (error != null)
            {
                response.StatusCode = 550;
                response.StatusDescription = "Receipt Error";
                body = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { status = code, message = error }));
            }
            else body = sec.Encrypt(JsonConvert.SerializeObject(Enumerable.Range(0, receipts.contents.Length / 3)
                .Select(i => new IAPVerifyResult { productId = receipts.contents[i * 3], result = Verify(receipts.contents[i * 3], receipts.contents[i * 3 + 1]) })));
        }
        else response.StatusCode = 404;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

    static IAPVerifyContents Read(string text)
    {
        try { return JsonConvert.DeserializeObject<IAPVerifyContents>(text) is { contents: not null } r ? r : null; }
        catch (JsonException) { return null; }
    }

    static IAPCode Verify(string productId, string purchase)
    {
        JObject json;
        try { json = JObject.Parse(purchase ?? ""); } catch (JsonException) { return IAPCode.CLIENT_ERROR; }
        return (string)json["productId"] != productId ? IAPCode.CLIENT_ERROR
            : (int?)json["purchaseState"] == 0 ? IAPCode.SUCCESS : IAPCode.PURCHASE_CANCELLED;
    }
}
