// Stand-in for the Parse SDK's client side (namespace Parse): ParseClient, ParseInitializeBehaviour, ParseException,
// ParseQuery, ParseConfig and ParseCloud, answered by the in-process ParseServer. Tasks come back completed.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse
{
    public static class ParseClient
    {
        public struct Configuration
        {
            public string ApplicationId { get; set; }
            public string WindowsKey { get; set; }
            public string Server { get; set; }
        }

        public static void Initialize(Configuration configuration)
        {
            Debug.Log("[Parse] app " + configuration.ApplicationId + " at " + configuration.Server + ", served in-process from " + ParseServer.Dir);
        }
    }

    public static class ParseInitializeBehaviour
    {
        // The in-process server needs no platform hooks.
        public static void startPlatformHooks(MonoBehaviour behaviour) { }
    }

    public class ParseException : System.Exception
    {
        public enum ErrorCode
        {
            OtherCause = -1,
            ObjectNotFound = 101,
            ScriptFailed = 141,
            UsernameMissing = 200,
            PasswordMissing = 201,
            UsernameTaken = 202,
            EmailTaken = 203,
            SessionMissing = 206,
            AccountAlreadyLinked = 208,
            InvalidSessionToken = 209,
            LinkedIdMissing = 250
        }

        public ParseException(ErrorCode code, string message) : base(message) { Code = code; }

        public ErrorCode Code { get; }
    }

    public class ParseQuery<T> where T : ParseObject, new()
    {
        readonly Dictionary<string, object> where = new Dictionary<string, object>();

        public ParseQuery() { }
        ParseQuery(ParseQuery<T> source, string key, object value) { where = new Dictionary<string, object>(source.where) { [key] = value }; }

        // A dotted key ("authData.gpgames.id") matches inside nested objects.
        public ParseQuery<T> WhereEqualTo(string key, object value) { return new ParseQuery<T>(this, key, value); }

        public Task<IEnumerable<T>> FindAsync() => ParseServer.Run(() => ParseServer.All(new T().className)
            .Where(o => where.All(w => JToken.DeepEquals(o.Value.SelectToken(w.Key), w.Value == null ? JValue.CreateNull() : JToken.FromObject(w.Value))))
            .Select(o =>
            {
                var result = new T { ObjectId = o.Key };
                result.Fill(o.Value);
                return result;
            }).ToList().AsEnumerable());
    }

    public class ParseConfig
    {
        readonly IDictionary<string, object> properties;

        ParseConfig(IDictionary<string, object> properties) { this.properties = properties; }

        public static ParseConfig CurrentConfig { get; private set; } = new ParseConfig(new Dictionary<string, object>());

        public static Task<ParseConfig> GetAsync() =>
            ParseServer.Run(() => CurrentConfig = new ParseConfig((IDictionary<string, object>)ParseServer.ToNet(ParseServer.Config())));

        // A key the config lacks throws KeyNotFoundException, as in the SDK.
        public T Get<T>(string key) { return ParseServer.Convert<T>(properties[key]); }
    }

    public static class ParseCloud
    {
        public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters) =>
            ParseServer.Run(() => ParseServer.Convert<T>(ParseServer.CallFunction(name, parameters)));
    }
}
