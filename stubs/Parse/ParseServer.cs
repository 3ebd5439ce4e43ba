// Stand-in for the Parse server behind the Parse SDK: an in-process server keeping its classes (_User, _Session),
// config and cloud functions as JSON files in a folder: env PARSE_SERVER_DIR, else <data folder>/parse-server.
// Files: _User.json and _Session.json ({objectId or token: record}), config.json ({key: value}, read by ParseConfig;
// seeded on first use with the game's RemoteConfig: this build's version as the live one, so no forced update), and
// clock.json (the engine's world clock's lead). Every time it tells (getServerTime, created/updated times, session
// expiry) is the engine's world clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse
{
    internal static class ParseServer
    {
        internal static string Dir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("PARSE_SERVER_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Engine.DataPath, "parse-server") : dir;
            }
        }

        internal static JObject Read(string file)
        {
            var path = Path.Combine(Dir, file + ".json");
            return File.Exists(path) ? ParseJson(File.ReadAllText(path)) : new JObject();
        }

        internal static JObject Config()
        {
            if (!File.Exists(Path.Combine(Dir, "config.json")))
                Write("config", new JObject { ["RemoteConfig"] = new JObject { ["configID"] = "local", ["liveAppVer"] = Application.version }.ToString(Formatting.None) });
            return Read("config");
        }

        internal static void Write(string file, JObject content)
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, file + ".json"), content.ToString());
        }

        internal static JObject ParseJson(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        // Every call answers at once: a completed task, or a faulted one carrying the ParseException.
        internal static Task<T> Run<T>(Func<T> request)
        {
            try { return Task.FromResult(request()); }
            catch (Exception e) { return Task.FromException<T>(e); }
        }

        internal static Task Run(Action request) => Run(() => { request(); return true; });

        internal static string NewId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, 10).Select(_ => chars[System.Random.Shared.Next(chars.Length)]).ToArray());
        }

        static string Now(DateTime time) => time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);

        internal static string Hash(string objectId, string password) =>
            System.Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(objectId + ":" + password)));

        // Creates or updates an object; returns its id.
        internal static string Save(string className, string objectId, JObject fields)
        {
            var table = Read(className);
            var record = objectId == null ? null : table[objectId] as JObject;
            if (record == null)
            {
                if (objectId != null) throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
                objectId = NewId();
                record = new JObject { ["createdAt"] = Now(Engine.WorldClock) };
                table[objectId] = record;
            }
            foreach (var field in fields.Properties()) record[field.Name] = field.Value;
            record["updatedAt"] = Now(Engine.WorldClock);
            Write(className, table);
            Debug.Log("[Parse] saved " + className + " " + objectId);
            return objectId;
        }

        internal static JObject Get(string className, string objectId) =>
            Read(className)[objectId] as JObject ?? throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");

        internal static IEnumerable<KeyValuePair<string, JObject>> All(string className) =>
            Read(className).Properties().Select(p => new KeyValuePair<string, JObject>(p.Name, (JObject)p.Value));

        internal static string NewSession(string userId)
        {
            var token = "r:" + Guid.NewGuid().ToString("N");
            var sessions = Read("_Session");
            sessions[token] = new JObject { ["user"] = userId, ["createdAt"] = Now(Engine.WorldClock), ["expiresAt"] = Now(Engine.WorldClock.AddYears(1)) };
            Write("_Session", sessions);
            Debug.Log("[Parse] new session for user " + userId);
            return token;
        }

        // The user id of a live session, or InvalidSessionToken.
        internal static string SessionUser(string token)
        {
            var session = token == null ? null : Read("_Session")[token] as JObject;
            if (session == null || DateTime.Parse((string)session["expiresAt"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) < Engine.WorldClock)
                throw new ParseException(ParseException.ErrorCode.InvalidSessionToken, "Invalid session token");
            return (string)session["user"];
        }

        internal static void DeleteSession(string token)
        {
            var sessions = Read("_Session");
            if (token != null && sessions.Remove(token)) Write("_Session", sessions);
        }

        internal static object CallFunction(string name, IDictionary<string, object> parameters)
        {
            Debug.Log("[Parse] cloud function " + name);
            switch (name)
            {
                case "getServerTime":
                    return Now(Engine.WorldClock);
                case "extendSessionToken":
                    var token = ParseUser.CurrentUser?.SessionToken;
                    SessionUser(token);
                    var sessions = Read("_Session");
                    var expires = Engine.WorldClock.AddYears(1);
                    sessions[token]["expiresAt"] = Now(expires);
                    Write("_Session", sessions);
                    return new Dictionary<string, object> { { "status", 0L }, { "message", "Session extended until " + Now(expires) } };
                case "getRandomUserId":
                    var ids = All("_User").Select(u => u.Key).ToList();
                    return ids.Count > 0 ? ids[System.Random.Shared.Next(ids.Count)] : NewId();
                default:
                    throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Invalid function: \"" + name + "\"");
            }
        }

        // JSON as the SDK decodes it: objects as dictionaries, arrays as lists, integers as long.
        internal static object ToNet(JToken token)
        {
            switch (token)
            {
                case JObject o: return o.Properties().ToDictionary(p => p.Name, p => ToNet(p.Value));
                case JArray a: return a.Select(ToNet).ToList();
                case JValue v: return v.Value;
                default: return null;
            }
        }

        internal static T Convert<T>(object value)
        {
            if (value is T result) return result;
            if (value == null) return default(T);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            throw new InvalidCastException("Cannot convert " + value.GetType().Name + " to " + typeof(T).Name);
        }
    }
}
