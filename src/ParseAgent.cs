using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Parse;

public class ParseAgent : MonoBehaviour {

	/// <summary>
	/// The m_instance.
	/// </summary>
	protected static ParseAgent m_instance;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static ParseAgent Instance {
		get {
			if (m_instance == null) {
				#if UNITY_EDITOR
				if (!Application.isPlaying) {
					return null;
				}
				#endif

				createInstanceIfNeed ();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Creates the instance if need.
	/// </summary>
	public static void createInstanceIfNeed () {
		if (ParseAgent.m_instance == null) {
			GameObject t_go = GameObject.Find ("ParseInitializeBehaviour");

			if (t_go == null) {
				t_go = new GameObject ("ParseInitializeBehaviour");
			}

			// Then Add component.
			m_instance = t_go.AddComponent<ParseAgent> ();

			// load parse setting;
			ParseServerSet t_setting = ParseSetting.CurrentServerSet;

			if (ParseSetting.isLogging) {
				UnityEngine.Debug.Log ("Use Set Name: " + t_setting.name);
			}

			m_instance.init (t_setting.appId, t_setting.dotNetKey, t_setting.server);
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake () {
		if (m_instance != null) {
			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Init the specified _applicationId, _dotNetKey and _serverUrl.
	/// </summary>
	/// <param name="_applicationId">Application identifier.</param>
	/// <param name="_dotNetKey">Dot net key.</param>
	/// <param name="_serverUrl">Server URL.</param>
	private void init (string _applicationId, string _dotNetKey, string _serverUrl) {
		ParseClient.Initialize (new ParseClient.Configuration {
			ApplicationId = _applicationId,
			WindowsKey = _dotNetKey,
			Server = _serverUrl
		});

		ParseInitializeBehaviour.startPlatformHooks (this);
	}

	/// <summary>
	/// Gets a value indicating whether this instance is current user.
	/// </summary>
	/// <value><c>true</c> if this instance is current user; otherwise, <c>false</c>.</value>
	public bool IsCurrentUserAvailable {
		get {
			return ParseUser.CurrentUser != null;
		}
	}

	public bool IsConnectionReachable {
		get {
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}

	public bool IsUserDataAuthenticated {
		get {
			if (ParseUser.CurrentUser == null) {
				return false;
			}

			return ParseUser.CurrentUser.IsAuthenticated;
		}
	}

	public bool IsUserDataAvailable {
		get {
			if (ParseUser.CurrentUser == null) {
				return false;
			}

			return ParseUser.CurrentUser.IsDataAvailable;
		}
	}

	protected bool checkHasInternet (onPFDelegate _callback) {
		if (IsConnectionReachable == false) {
			if (_callback != null) {
				_callback (PFCode.NO_CONNECTION, ParseException.ErrorCode.OtherCause, "No Internet Connection");
			}
			return false;
		}

		return true;
	}

	protected bool checkIsUserLogin (onPFDelegate _callback) {
		if (IsCurrentUserAvailable == false) {
			if (_callback != null) {
				_callback (PFCode.USER_NO_LOGIN, ParseException.ErrorCode.OtherCause, "User no Login");
			}
			return false;
		}

		return true;
	}

	protected bool checkIsNoUser (onPFDelegate _callback) {
		if (IsCurrentUserAvailable == true) {
			if (_callback != null) {
				_callback (PFCode.USER_ALREADY_LOGIN, ParseException.ErrorCode.OtherCause, "User already Login");
			}
			return false;
		}

		return true;
	}

	protected bool checkIsUserAuthenticated (onPFDelegate _callback) {
		if (IsUserDataAuthenticated == false) {
			if (_callback != null) {
				_callback (PFCode.USER_DATA_NOT_AUTHENTICATED, ParseException.ErrorCode.OtherCause, "User Data Not Authenticated");
			}
			return false;
		}

		return true;
	}

	protected bool checkIsUserLinked (ParseAccountType _type, onPFDelegate _callback) {
		if (isUserLinked (_type) == false) {
			if (_callback != null) {
				_callback (PFCode.USER_NOT_LINKED, ParseException.ErrorCode.OtherCause, "User Not Linked to " + _type.ToString ());
			}
			return false;
		}

		return true;
	}

	protected bool checkIsUserUnlinked (ParseAccountType _type, onPFDelegate _callback) {
		if (isUserLinked (_type) == true) {
			if (_callback != null) {
				_callback (PFCode.USER_ALREADY_LINKED, ParseException.ErrorCode.OtherCause, "User already Linked to " + _type.ToString ());
			}
			return false;
		}

		return true;
	}

	public void syncConfigFile (onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		try {
			ParseConfig.GetAsync ().ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public ParseConfig currentParseConfig {
		get {
			return ParseConfig.CurrentConfig;
		}
	}

	public void signUp (string _user, string _password, string _email, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_user) || string.IsNullOrEmpty (_password)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Username cannot be null/empty");
			return;
		}

		ParseUser _user_info = new ParseUser {
			Username = _user,
			Password = _password
		};

		if (!string.IsNullOrEmpty (_email)) {
			_user_info.Email = _email;
		}

		try {
			_user_info.SignUpAsync ().ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signUpAnonymous (onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		try {
			ParseAuthUtils.SignUpAnonymousAsync ().ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signUpAnonymous (string _id, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Anonymous Id is null");
			return;
		}

		try {
			ParseAuthUtils.SignUpAnonymousAsync (_id).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signUpFacebook (string _id, string _accesstoken, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_accesstoken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Facebook Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.SignUpFacebookAsync (_id, _accesstoken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signUpGPGames (string _id, string _accesstoken, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_accesstoken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Google Play Games Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.SignUpGPGamesAsync (_id, _accesstoken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signUpGameCenter (string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleIdentifier, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_publicKeyUrl) || string.IsNullOrEmpty (_signature) || string.IsNullOrEmpty (_salt) || string.IsNullOrEmpty (_timeStamp) || string.IsNullOrEmpty (_bundleIdentifier)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Game Center Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.SignUpGameCenterAsync (_id, _publicKeyUrl, _signature, _salt, _timeStamp, _bundleIdentifier).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signUpXiaoMi (string _id, bool _isDebug, string _loginToken, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_loginToken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Xiao Mi Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.SignUpXiaoMiAsync (_id, _isDebug ? "Debug" : "Release", _loginToken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signIn (string _user, string _password, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_user) || string.IsNullOrEmpty (_password)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Username cannot be null/empty");
			return;
		}
			
		try {
			ParseUser.LogInAsync (_user, _password).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signInAnonymous (string _id, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Anonymous ID");
			return;
		}

		try {
			ParseAuthUtils.LogInAnonymousAsync (_id).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signInFacebook (string _id, string _accesstoken, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_accesstoken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Facebook Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.LogInFacebookAsync (_id, _accesstoken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signInGPGames (string _id, string _accesstoken, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_accesstoken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Google Play Games Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.LogInGPGamesAsync (_id, _accesstoken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}
		
	public void signInGameCenter (string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleIdentifier, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_publicKeyUrl) || string.IsNullOrEmpty (_signature) || string.IsNullOrEmpty (_salt) || string.IsNullOrEmpty (_timeStamp) || string.IsNullOrEmpty (_bundleIdentifier)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Game Center Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.LoginGameCenterAsync (_id, _publicKeyUrl, _signature, _salt, _timeStamp, _bundleIdentifier).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signInXiaoMi (string _id, bool _debug, string _loginToken, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_loginToken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Xiao Mi Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.LogInXiaoMiAsync (_id, _debug ? "Debug" : "Release", _loginToken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signInWithSessionToken (string _sessionToken, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_sessionToken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Session Token Empty!");
			return;
		}

		try {
			ParseUser.BecomeAsync (_sessionToken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void signIn (ParseAccountType _type, Dictionary<string, object> _data, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsNoUser (_callback)) {
			return;
		}

		try {
			ParseAuthUtils.LogInWithAuthDataAsync (ParseDefinition.convertParseTypeToString (_type), _data).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void linkUserFacebook (string _id, string _accesstoken, onPFDelegate _callback) {
		if (!checkIsUserLogin (_callback)) {
			return;
		}

		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserUnlinked (ParseAccountType.FACEBOOK, _callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_accesstoken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Facebook Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.LinkFacebookAsync (_id, _accesstoken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_code != PFCode.SUCCESS) { 
					ParseAuthUtils.UnlinkWithAuthProviderAsync ("facebook"); 
				}

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void linkUserGPGames (string _id, string _accesstoken, onPFDelegate _callback) {
		if (!checkIsUserLogin (_callback)) {
			return;
		}

		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserUnlinked (ParseAccountType.GOOGLE_PLAY_GAMES, _callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_accesstoken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Google Play Games Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.LinkGPGamesAsync (_id, _accesstoken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void linkUserGameCenter (string _id, string _publicKeyUrl, string _signature, string _salt, string _timeStamp, string _bundleIdentifier, onPFDelegate _callback) {
		if (!checkIsUserLogin (_callback)) {
			return;
		}

		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserUnlinked (ParseAccountType.GAME_CENTER, _callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_publicKeyUrl) || string.IsNullOrEmpty (_signature) || string.IsNullOrEmpty (_salt) || string.IsNullOrEmpty (_timeStamp) || string.IsNullOrEmpty (_bundleIdentifier)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Game Center Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.LinkGameCenterAsync (_id, _publicKeyUrl, _signature, _salt, _timeStamp, _bundleIdentifier).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void linkUserXiaoMi (string _id, bool _debug, string _loginToken, onPFDelegate _callback) {
		if (!checkIsUserLogin (_callback)) {
			return;
		}

		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserUnlinked (ParseAccountType.XIAO_MI, _callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id) || string.IsNullOrEmpty (_loginToken)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "Missing Xiao Mi Login Credentials");
			return;
		}

		try {
			ParseAuthUtils.LinkXiaoMiAsync (_id, _debug ? "Debug" : "Release", _loginToken).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void linkUser (ParseAccountType _type, Dictionary<string, object> _data, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserLogin (_callback)) {
			return;
		}

		try {
			ParseAuthUtils.LinkWithAuthDataAsync (ParseDefinition.convertParseTypeToString (_type), _data).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void unlinkUserFacebook (onPFDelegate _callback) {
		if (!checkIsUserLinked (ParseAccountType.FACEBOOK, _callback)) {
			return;
		}

		unlinkUser (ParseAccountType.FACEBOOK, _callback);
	}

	public void unlinkUserGPGames (onPFDelegate _callback) {
		if (!checkIsUserLinked (ParseAccountType.GOOGLE_PLAY_GAMES, _callback)) {
			return;
		}

		unlinkUser (ParseAccountType.GOOGLE_PLAY_GAMES, _callback);
	}

	public void unlinkUserGameCenter (onPFDelegate _callback) {
		if (!checkIsUserLinked (ParseAccountType.GAME_CENTER, _callback)) {
			return;
		}
		unlinkUser (ParseAccountType.GAME_CENTER, _callback);
	}

	public void unlinkUserXiaoMi (onPFDelegate _callback) {
		if (!checkIsUserLinked (ParseAccountType.XIAO_MI, _callback)) {
			return;
		}

		unlinkUser (ParseAccountType.XIAO_MI, _callback);
	}

	public void unlinkUser (ParseAccountType _type, onPFDelegate _callback) {
		if (!checkIsUserLogin (_callback)) {
			return;
		}

		if (!checkHasInternet (_callback)) {
			return;
		}

		try {
			ParseAuthUtils.UnlinkWithAuthProviderAsync (ParseDefinition.convertParseTypeToString (_type)).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public bool isUserLinked (ParseAccountType _type) {
		if (IsCurrentUserAvailable == false) {
			return false;
		}

		return ParseAuthUtils.IsCurrentUserLinked (ParseDefinition.convertParseTypeToString (_type));
	}

	public string getLinkedID (ParseAccountType _type) {
		switch (_type) {
		case ParseAccountType.ANONYMOUS: return ParseAuthUtils.GetAnonymousID ();
		case ParseAccountType.GAME_CENTER: return ParseAuthUtils.GetGameCenterID ();
		case ParseAccountType.GOOGLE_PLAY_GAMES: return ParseAuthUtils.GetGPGamesID ();
		case ParseAccountType.FACEBOOK: return ParseAuthUtils.GetFacebookID ();
		case ParseAccountType.XIAO_MI: return ParseAuthUtils.GetXiaoMiID ();
		}
		return string.Empty;
	}

	public void checkAccountIsNull (ParseAccountType _type, string _id, onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (string.IsNullOrEmpty (_id)) {
			_callback (PFCode.MISSING_CREDENTIAL, ParseException.ErrorCode.OtherCause, "ID is null/empty");
			return;
		}

		try {
			ParseAuthUtils.CheckAccountIsNull (ParseDefinition.convertParseTypeToString (_type), _id).ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_code == PFCode.SUCCESS) { 
					_code = tsk.Result == true ? PFCode.SUCCESS : PFCode.USER_ALREADY_LINKED; 
				}

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void syncCurrentUser (onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserLogin (_callback)) {
			return;
		}

		try {
			string _error;
			ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
			ParseUser.CurrentUser.FetchAsync ().ContinueWith (tsk => {
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public void extendSessionToken (onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserLogin (_callback)) {
			return;
		}

		StartCoroutine (callExtendSessionToken (_callback));
	}
		
	public bool setUserData<T> (string _key, T _data) {
		if (IsConnectionReachable == false) {
			return false;
		}

		if (IsCurrentUserAvailable == false) {
			return false;
		}

		if (IsUserDataAuthenticated == false) {
			return false;
		}

		if (ParseUser.CurrentUser.ContainsKey (_key)) {
			ParseUser.CurrentUser [_key] = _data;
		} else {
			ParseUser.CurrentUser.Add (_key, _data);
		}

		return true;
	}

	public void saveUserData (onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserLogin (_callback)) {
			return;
		}

		if (!checkIsUserAuthenticated (_callback)) {
			return;
		}
			
		try {
			ParseUser.CurrentUser.SaveAsync ().ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				if (_callback != null) {
					_callback (_code, _parseError, _error);
				}
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	public object getUserData (string _key) {
		if (IsConnectionReachable == false) {
			return null;
		}

		if (IsCurrentUserAvailable == false) {
			return null;
		}

		if (IsUserDataAuthenticated == false) {
			return null;
		}

		if (!ParseUser.CurrentUser.ContainsKey (_key)) {
			return null;
		}

		return ParseUser.CurrentUser [_key];
	}

	public void logoutCurrentUser (onPFDelegate _callback) {
		if (!checkHasInternet (_callback)) {
			return;
		}

		if (!checkIsUserLogin (_callback)) {
			return;
		}
			
		try {
			ParseUser.LogOutAsync ().ContinueWith (tsk => {
				string _error = string.Empty;
				ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
				PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

				_callback (_code, _parseError, _error);
			});
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}

	}

	public void callCloudFunction<T> (string _cloudFuncName, Dictionary<string, object> _dataIn, onPFCloudDelegate<T> _callback) {
		if (IsConnectionReachable == false) {
			if (_callback != null) {
				_callback (PFCode.NO_CONNECTION, ParseException.ErrorCode.OtherCause, "No Internet", default(T));
			}
			return;
		}

		StartCoroutine (callCloudCoroutine<T> (_cloudFuncName, _dataIn, _callback));
	}

	protected IEnumerator callExtendSessionToken (onPFDelegate _callback) {
		Task<Dictionary<string, object>> tsk = null;

		try {
			tsk = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("extendSessionToken", null);
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}

		if (tsk == null) {
			yield break;
		}

		while(!tsk.IsCompleted) { 
			yield return null;
		}

		try {
			string _error = string.Empty;
			ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
			PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);

			if (_code == PFCode.SUCCESS) {
				if (ParseSetting.isLogging) {
					UnityEngine.Debug.Log ("CloudCode=> Func Name: extendSessionToken, Result: " + tsk.Result);
				}

				UnityEngine.Debug.Log ("Cloud Status: " + tsk.Result.Count);

				if ((long)tsk.Result ["status"] == 0) {
					_code = PFCode.SUCCESS;
					_error = tsk.Result ["message"].ToString ();
				} else {
					_code = PFCode.CLOUDFUNC_ERROR;
					_parseError = (ParseException.ErrorCode) (long) tsk.Result ["status"];
					_error = tsk.Result ["message"].ToString ();
				}
			}

			_callback (_code, _parseError, _error);
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message);
			}
		}
	}

	protected IEnumerator callCloudCoroutine<T> (string _cloudFuncName, Dictionary<string, object> _dataIn, onPFCloudDelegate<T> _callback) {
		Task<T> tsk = null;

		try {
			tsk = ParseCloud.CallFunctionAsync<T> (_cloudFuncName, _dataIn);
		} catch (Exception ex) {
			if (_callback != null) {
				_callback (PFCode.TRY_CATCH_ERROR, ParseException.ErrorCode.OtherCause, ex.Message, default (T));
			}
		}

		if (tsk == null) {
			yield break;
		}

		while(!tsk.IsCompleted) { 
			yield return null;
		}
			
		string _error = string.Empty;
		ParseException.ErrorCode _parseError = ParseException.ErrorCode.OtherCause;
		PFCode _code = checkTaskComplete (tsk, out _parseError, out _error);
		T _result = default(T);

		if (_code == PFCode.SUCCESS) {
			if (ParseSetting.isLogging) {
				UnityEngine.Debug.Log ("CloudCode=> Func Name: " + _cloudFuncName + ", Result: " + tsk.Result.ToString ());
			}

			_result = tsk.Result;
		}

		_callback (_code, _parseError, _error, _result);
	}

	public static PFCode checkTaskComplete (Task task, out ParseException.ErrorCode _pErrCode, out string errorMsg) {
		errorMsg = string.Empty;
		_pErrCode = ParseException.ErrorCode.OtherCause;

		if (task.IsFaulted) {
			#region Print Debug Messages
			// catch exceiption here.
			if (task.Exception == null) {
				UnityEngine.Debug.LogWarning ("[ParseAgent]Exception");
				return PFCode.PF_NO_EXCEPTION;
			}

			if (task.Exception.InnerExceptions == null) {
				UnityEngine.Debug.LogWarning ("[ParseAgent]InnerExceptions");
				return PFCode.PF_NO_EXCEPTION;
			}

			if (task.Exception.InnerExceptions.Count == 0) {
				UnityEngine.Debug.LogWarning ("[ParseAgent]InnerExceptions Count = 0");
				return PFCode.PF_NO_EXCEPTION;
			}
			#endregion

			try {
				_pErrCode = ((ParseException)task.Exception.InnerExceptions [0]).Code;
				errorMsg = ((Exception)(ParseException) task.Exception.InnerExceptions [0]).Message;
				return PFCode.PF_ERRORCODE;
			} catch (Exception ex) {
				UnityEngine.Debug.LogWarning ("[ParseAgent]Parsing Inner Exception Fail with Message: " + ex.Message);
				return PFCode.PF_NO_EXCEPTION;
			}
		}

		if (task.IsCanceled) {
			errorMsg = "Task Cancelled.";
			return PFCode.PF_CANCELLED;
		}

		return PFCode.SUCCESS;
	}
}
