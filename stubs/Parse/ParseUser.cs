// Stand-in for the Parse SDK's ParseObject, ParseUser and ParseExtensions.FetchAsync, against the in-process
// ParseServer. The logged-in user is cached on the device (<data folder>/parse-current-user.json) as the SDK does,
// so the next run starts logged in. LogInWithAsync/LinkWithAsync/UnlinkFromAsync/IsLinked/AuthData are internal in
// the real SDK; here they are public for the ParseAgent plugin's ParseAuthUtils.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse
{
    public class ParseObject
    {
        static readonly string[] serverFields = { "createdAt", "updatedAt", "_hashed_password" };
        internal readonly string className;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        internal ParseObject(string className) { this.className = className; }

        public string ObjectId { get; set; }
        // Objects here always carry their data (none is created as a bare pointer).
        public bool IsDataAvailable => true;

        public virtual object this[string key]
        {
            get { return fields[key]; }
            set { fields[key] = value; }
        }

        public void Add(string key, object value) { fields.Add(key, value); }
        public bool ContainsKey(string key) { return fields.ContainsKey(key); }
        public Task SaveAsync() { return ParseServer.Run(Save); }

        internal virtual void Save() { ObjectId = ParseServer.Save(className, ObjectId, JObject.FromObject(fields)); }
        internal virtual void Fetch() { Fill(ParseServer.Get(className, ObjectId)); }

        internal void Fill(JObject record)
        {
            fields.Clear();
            foreach (var p in record.Properties())
                if (Array.IndexOf(serverFields, p.Name) < 0) fields[p.Name] = ParseServer.ToNet(p.Value);
        }
    }

    public class ParseUser : ParseObject
    {
        static ParseUser current;
        static bool currentLoaded;
        string password;

        public ParseUser() : base("_User") { }

        public string SessionToken { get; private set; }
        public string Username { get { return Field("username"); } set { fields["username"] = value; } }
        public string Password { set { password = value; } }
        public string Email { get { return Field("email"); } set { fields["email"] = value; } }
        public bool IsAuthenticated => SessionToken != null && CurrentUser != null && CurrentUser.ObjectId == ObjectId;

        public static ParseUser CurrentUser
        {
            get
            {
                if (!currentLoaded)
                {
                    currentLoaded = true;
                    current = File.Exists(CachePath) ? FromCache(ParseServer.ParseJson(File.ReadAllText(CachePath))) : null;
                }
                return current;
            }
        }

        public IDictionary<string, IDictionary<string, object>> AuthData =>
            AuthDataField().ToDictionary(p => p.Key, p => p.Value as IDictionary<string, object>);

        public bool IsLinked(string authType) { return AuthDataField().TryGetValue(authType, out var data) && data != null; }

        public Task SignUpAsync() => ParseServer.Run(() =>
        {
            if (string.IsNullOrEmpty(Username)) throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
            if (string.IsNullOrEmpty(password)) throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
            if (FindUser("username", Username) != null) throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
            if (Email != null && FindUser("email", Email) != null) throw new ParseException(ParseException.ErrorCode.EmailTaken, "Account already exists for this email address.");
            ObjectId = ParseServer.Save(className, null, JObject.FromObject(fields));
            ParseServer.Save(className, ObjectId, new JObject { ["_hashed_password"] = ParseServer.Hash(ObjectId, password) });
            password = null;
            LogIn(this);
        });

        public static Task<ParseUser> LogInAsync(string username, string password) => ParseServer.Run(() =>
        {
            var id = FindUser("username", username);
            if (id == null || (string)ParseServer.Get("_User", id)["_hashed_password"] != ParseServer.Hash(id, password))
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");
            return LogIn(FromServer(id));
        });

        public static Task LogOutAsync() => ParseServer.Run(() =>
        {
            ParseServer.DeleteSession(CurrentUser?.SessionToken);
            SetCurrent(null);
        });

        public static Task<ParseUser> BecomeAsync(string sessionToken) => ParseServer.Run(() =>
        {
            var user = FromServer(ParseServer.SessionUser(sessionToken));
            user.SessionToken = sessionToken;
            SetCurrent(user);
            return user;
        });

        // Logs in the user holding this third-party id, or signs up a new one with it (as the Parse server does).
        public static Task<ParseUser> LogInWithAsync(string authType, IDictionary<string, object> data, CancellationToken cancellationToken = default(CancellationToken)) => ParseServer.Run(() =>
        {
            var id = FindUser("authData." + authType + ".id", AuthId(data));
            var authData = (id == null ? null : ParseServer.Get("_User", id)["authData"] as JObject) ?? new JObject();
            authData[authType] = JObject.FromObject(data);
            var changes = new JObject { ["authData"] = authData };
            if (id == null) changes["username"] = ParseServer.NewId() + ParseServer.NewId();
            return LogIn(FromServer(ParseServer.Save("_User", id, changes)));
        });

        public Task LinkWithAsync(string authType, IDictionary<string, object> data, CancellationToken cancellationToken = default(CancellationToken)) => ParseServer.Run(() =>
        {
            var owner = FindUser("authData." + authType + ".id", AuthId(data));
            if (owner != null && owner != ObjectId) throw new ParseException(ParseException.ErrorCode.AccountAlreadyLinked, "this auth is already used");
            var authData = AuthDataField();
            authData[authType] = new Dictionary<string, object>(data);
            fields["authData"] = authData;
            Save();
        });

        public Task UnlinkFromAsync(string authType, CancellationToken cancellationToken = default(CancellationToken)) => ParseServer.Run(() =>
        {
            var authData = AuthDataField();
            authData.Remove(authType);
            fields["authData"] = authData;
            Save();
        });

        internal override void Save()
        {
            if (SessionToken == null || ParseServer.SessionUser(SessionToken) != ObjectId)
                throw new ParseException(ParseException.ErrorCode.SessionMissing, "Cannot modify user " + ObjectId + ".");
            base.Save();
            if (this == CurrentUser) SetCurrent(this);
        }

        internal override void Fetch()
        {
            if (SessionToken != null) ParseServer.SessionUser(SessionToken);
            base.Fetch();
            if (this == CurrentUser) SetCurrent(this);
        }

        string Field(string key) { return fields.TryGetValue(key, out var value) ? value as string : null; }

        Dictionary<string, object> AuthDataField() =>
            fields.TryGetValue("authData", out var value) && value is Dictionary<string, object> data ? data : new Dictionary<string, object>();

        static string AuthId(IDictionary<string, object> data) =>
            data != null && data.TryGetValue("id", out var id) && id != null ? id.ToString()
                : throw new ParseException(ParseException.ErrorCode.LinkedIdMissing, "A user cannot be linked to an account without an id.");

        static string FindUser(string path, string value) =>
            ParseServer.All("_User").FirstOrDefault(u => (string)u.Value.SelectToken(path) == value).Key;

        static ParseUser FromServer(string id)
        {
            var user = new ParseUser { ObjectId = id };
            user.Fill(ParseServer.Get("_User", id));
            return user;
        }

        static ParseUser LogIn(ParseUser user)
        {
            user.SessionToken = ParseServer.NewSession(user.ObjectId);
            SetCurrent(user);
            return user;
        }

        static string CachePath => Path.Combine(Engine.DataPath, "parse-current-user.json");

        static ParseUser FromCache(JObject cached)
        {
            var user = new ParseUser { ObjectId = (string)cached["objectId"], SessionToken = (string)cached["sessionToken"] };
            user.Fill((JObject)cached["fields"]);
            return user;
        }

        static void SetCurrent(ParseUser user)
        {
            current = user;
            currentLoaded = true;
            if (user == null)
            {
                if (File.Exists(CachePath)) File.Delete(CachePath);
                return;
            }
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(CachePath, new JObject { ["objectId"] = user.ObjectId, ["sessionToken"] = user.SessionToken, ["fields"] = JObject.FromObject(user.fields) }.ToString());
        }
    }

    public static class ParseExtensions
    {
        public static Task<T> FetchAsync<T>(this T obj) where T : ParseObject => ParseServer.Run(() => { obj.Fetch(); return obj; });
    }
}
