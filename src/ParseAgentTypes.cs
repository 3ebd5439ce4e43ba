using System;
using Parse;

// Result of a ParseAgent call. NONE and OK are older names of SUCCESS.
public enum PFCode
{
	SUCCESS, NONE = SUCCESS, OK = SUCCESS,
	NO_CONNECTION, USER_NO_LOGIN, USER_ALREADY_LOGIN, USER_DATA_NOT_AUTHENTICATED, USER_NOT_LINKED, USER_ALREADY_LINKED,
	MISSING_CREDENTIAL, TRY_CATCH_ERROR, CLOUDFUNC_ERROR, PF_NO_EXCEPTION, PF_ERRORCODE, PF_CANCELLED
}

public delegate void onPFDelegate (PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg);

public delegate void onPFCloudDelegate<T> (PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg, T _data);

public enum ParseAccountType { ANONYMOUS, FACEBOOK, GOOGLE_PLAY_GAMES, GAME_CENTER, XIAO_MI }

// One Parse server of ParseSetting.
[Serializable]
public class ParseServerSet
{
	public string name;
	public string appId;
	public string dotNetKey;
	public string server;
}
