using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;

// Third-party accounts of the ParseAgent plugin: the current user logs in, signs up, links or unlinks with the authData of a
// provider (the type strings of ParseDefinition). Parse signs a new user up when it logs in with authData it does not know,
// so signing up is logging in with new authData.
public static class ParseAuthUtils
{
	public static Task<ParseUser> LogInWithAuthDataAsync (string type, Dictionary<string, object> data)
	{
		return ParseUser.LogInWithAsync (type, data);
	}

	public static Task LinkWithAuthDataAsync (string type, Dictionary<string, object> data)
	{
		return ParseUser.CurrentUser.LinkWithAsync (type, data);
	}

	public static Task UnlinkWithAuthProviderAsync (string type)
	{
		return ParseUser.CurrentUser.UnlinkFromAsync (type);
	}

	public static Task<ParseUser> SignUpAnonymousAsync (string id = null) { return LogInAnonymousAsync (id ?? Guid.NewGuid ().ToString ()); }
	public static Task<ParseUser> LogInAnonymousAsync (string id) { return LogInWithAuthDataAsync ("anonymous", new Dictionary<string, object> { { "id", id } }); }

	public static Task<ParseUser> SignUpFacebookAsync (string id, string token) { return LogInFacebookAsync (id, token); }
	public static Task<ParseUser> LogInFacebookAsync (string id, string token) { return LogInWithAuthDataAsync ("facebook", TokenData (id, token)); }
	public static Task LinkFacebookAsync (string id, string token) { return LinkWithAuthDataAsync ("facebook", TokenData (id, token)); }

	public static Task<ParseUser> SignUpGPGamesAsync (string id, string token) { return LogInGPGamesAsync (id, token); }
	public static Task<ParseUser> LogInGPGamesAsync (string id, string token) { return LogInWithAuthDataAsync ("gpgames", TokenData (id, token)); }
	public static Task LinkGPGamesAsync (string id, string token) { return LinkWithAuthDataAsync ("gpgames", TokenData (id, token)); }

	public static Task<ParseUser> SignUpGameCenterAsync (string id, string publicKeyUrl, string signature, string salt, string timeStamp, string bundleId) { return LoginGameCenterAsync (id, publicKeyUrl, signature, salt, timeStamp, bundleId); }
	public static Task<ParseUser> LoginGameCenterAsync (string id, string publicKeyUrl, string signature, string salt, string timeStamp, string bundleId) { return LogInWithAuthDataAsync ("gcenter", GameCenterData (id, publicKeyUrl, signature, salt, timeStamp, bundleId)); }
	public static Task LinkGameCenterAsync (string id, string publicKeyUrl, string signature, string salt, string timeStamp, string bundleId) { return LinkWithAuthDataAsync ("gcenter", GameCenterData (id, publicKeyUrl, signature, salt, timeStamp, bundleId)); }

	public static Task<ParseUser> SignUpXiaoMiAsync (string id, string env, string token) { return LogInXiaoMiAsync (id, env, token); }
	public static Task<ParseUser> LogInXiaoMiAsync (string id, string env, string token) { return LogInWithAuthDataAsync ("xiaomi", XiaoMiData (id, env, token)); }
	public static Task LinkXiaoMiAsync (string id, string env, string token) { return LinkWithAuthDataAsync ("xiaomi", XiaoMiData (id, env, token)); }

	public static string GetAnonymousID () { return GetLinkedID ("anonymous"); }
	public static string GetFacebookID () { return GetLinkedID ("facebook"); }
	public static string GetGPGamesID () { return GetLinkedID ("gpgames"); }
	public static string GetGameCenterID () { return GetLinkedID ("gcenter"); }
	public static string GetXiaoMiID () { return GetLinkedID ("xiaomi"); }

	public static bool IsCurrentUserLinked (string type)
	{
		return GetLinkedID (type) != string.Empty;
	}

	// True when nobody has an account with this id of the provider yet.
	public static async Task<bool> CheckAccountIsNull (string type, string id)
	{
		var users = await new ParseQuery<ParseUser> ().WhereEqualTo ("authData." + type + ".id", id).FindAsync ();
		return !users.Any ();
	}

	// The id the current user is linked with at the provider ("" if none): authData is { provider: { "id": ..., ... } }.
	static string GetLinkedID (string type)
	{
		var user = ParseUser.CurrentUser;
		var authData = user != null && user.ContainsKey ("authData") ? user ["authData"] as IDictionary<string, object> : null;
		object provider, id;
		if (authData != null && authData.TryGetValue (type, out provider) && provider is IDictionary<string, object> data && data.TryGetValue ("id", out id)) {
			return id.ToString ();
		}
		return string.Empty;
	}

	static Dictionary<string, object> TokenData (string id, string token)
	{
		return new Dictionary<string, object> { { "id", id }, { "access_token", token } };
	}

	static Dictionary<string, object> GameCenterData (string id, string publicKeyUrl, string signature, string salt, string timeStamp, string bundleId)
	{
		return new Dictionary<string, object> { { "id", id }, { "publicKeyUrl", publicKeyUrl }, { "signature", signature }, { "salt", salt }, { "timestamp", timeStamp }, { "bundleId", bundleId } };
	}

	static Dictionary<string, object> XiaoMiData (string id, string env, string token)
	{
		return new Dictionary<string, object> { { "id", id }, { "env", env }, { "access_token", token } };
	}
}
