/*
 * A Unity demo panel that drives a Parse backend wrapper, `ParseAgent`, through sign-up, login,
 * account linking, per-user data save and fetch, user queries and cloud function calls. Button
 * handlers pick the account-specific `ParseAgent` call from the login method chosen in the
 * dropdown and pass one of the private callbacks. Those callbacks and the query continuation only
 * write the shared `msg` string and raise the `m_needUpdateLogin` and `m_needFetchData` flags.
 * `FixedUpdate` consumes the flags to refresh the visible input group and re-fetch data. `Update`
 * copies `msg` onto the screen each frame, so the UI text is written from one place only.
 */
using Parse;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every public `On...Clicked` method is meant to be bound to a UI button, and
/// `OnLoginMethodChanged` is registered on the dropdown in `Start`.
/// </summary>
public class ParseDemoScript : MonoBehaviour
{
    /// <summary>
    /// Receives `msg` on every `Update`, so it always shows the latest status written by any
    /// handler or callback.
    /// </summary>
    public Text m_message;

    /// <summary>
    /// Filled by `UpdateLoginMethod` with the current user's `ObjectId`, or left empty when no user
    /// is available.
    /// </summary>
    public InputField m_objectIdField;
    /// <summary>
    /// Shows the id linked for the selected account type, or is cleared when the Normal method is
    /// selected.
    /// </summary>
    public InputField m_userIdField;

    /// <summary>
    /// Its options are the `LoginMethod` enum names, and the selected index is cast straight back
    /// to `LoginMethod`.
    /// </summary>
    public Dropdown m_loginMethodDropDown;

    /// <summary>
    /// Each `...Obj` group holds the inputs for one login method, and `UpdateLoginMethod` keeps
    /// exactly the selected one active.
    /// </summary>
    public GameObject m_normalLoginObj;
    public InputField m_usernameField;
    public InputField m_passwordField;

    public GameObject m_anonymousObj;
    public InputField m_anonymousIDField;

    public GameObject m_facebookObj;
    public InputField m_fbIdField;
    public InputField m_fbAccessTokenField;

    public GameObject m_gpgamesObj;
    public InputField m_gpgamesIdField;
    public InputField m_gpgamesAccessTokenField;

    public GameObject m_gcenterObj;
    public InputField m_gcenterIdField;
    public InputField m_gcenterPKUrlField;
    public InputField m_gcenterSigField;
    public InputField m_gcenterSaltField;
    public InputField m_gcenterTimeStampField;
    public InputField m_gcenterBundleIDField;

    public GameObject m_xiaomiObj;
    public InputField m_xiaomiIdField;
    public InputField m_xiaomiLoginTokenField;
    /// <summary>
    /// Its state is passed as the boolean argument to every XiaoMi sign-up, login and link call.
    /// </summary>
    public Toggle m_xiaomiDebug;

    /// <summary>
    /// Holds the user's "data" value; fetch writes it here and save reads it back from here.
    /// </summary>
    public InputField m_dataField;
    /// <summary>
    /// Its text is matched for equality against the "data" field of users in `OnFindObjectClicked`.
    /// </summary>
    public InputField m_queryField;

    /// <summary>
    /// Selects which branch every button handler takes; it is set in `Start` and by the dropdown.
    /// </summary>
    protected LoginMethod m_loginMethod;
    /// <summary>
    /// Both flags are raised by callbacks and cleared by `FixedUpdate` only after the deferred work
    /// has run.
    /// </summary>
    protected bool m_needUpdateLogin;
    protected bool m_needFetchData;

    /// <summary>
    /// Shared status text; many paths assign it, and `Update` is the only place that shows it.
    /// </summary>
    private String msg = String.Empty;
    void Start () {
        // Must run before any `ParseAgent.Instance` access below.
        ParseAgent.createInstanceIfNeed();
        // `AddOptions` appends, so option index matches the enum value only if the dropdown starts
        // with no options. For example, index 0 maps to `LoginMethod.Normal`.
        var methodNames = Enum.GetNames(typeof(LoginMethod));
        m_loginMethodDropDown.AddOptions(new List<string>(methodNames));
        m_loginMethodDropDown.onValueChanged.AddListener(OnLoginMethodChanged);

        m_loginMethod = LoginMethod.Normal;
        // The panel refresh is deferred to the first `FixedUpdate` instead of being done here.
        m_needUpdateLogin = true;

        // When a user session is already present at startup, data is fetched on the first
        // `FixedUpdate` without any button press.
        if (ParseAgent.Instance.IsCurrentUserAvailable)
        {
            m_needFetchData = true;
        }
    }
    void FixedUpdate()
    {
        if (m_needUpdateLogin)
        {
            // The flag is cleared after the call, so a callback that raises it again during the
            // call is not lost on later ticks.
            UpdateLoginMethod();
            m_needUpdateLogin = false;
        }
        if (m_needFetchData)
        {
            // `m_needFetchData` is still true inside this call, so `OnFetchDataClicked` appends
            // its text to the callback's message instead of replacing it. For example, a login
            // gives "Login Result: ..." followed by "Get Data Directly: ...".
            OnFetchDataClicked();
            m_needFetchData = false;
        }
    }
    //======== Callback functions ========//
    private void onSignUpDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("Sign Up Result: {0}, Parse Err Code: {1}, message: {2}",_result,_parseErrorCode, _msg);
        // After sign-up the current user may have changed, so the object id, linked id and data
        // are all refreshed on the next `FixedUpdate`.
        m_needUpdateLogin = true;
        m_needFetchData = true;
    }
    private void onLoginDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("Login Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        m_needUpdateLogin = true;
        m_needFetchData = true;
    }
    private void onLogoutDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("Logout Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        m_needUpdateLogin = true;
        m_needFetchData = true;
    }
    private void onSyncUserDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("SyncUser Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        // Only a data fetch is requested; the re-entered `OnFetchDataClicked` can then read the
        // synced user data.
        m_needFetchData = true;
    }
    private void onSaveDataDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("Save Data Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
    }
    private void onLinkedDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("Linked Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        // Linking changes the linked id shown for the method, so only the login panel is refreshed
        // and data is left alone.
        m_needUpdateLogin = true;
    }
    private void onUnlinkedDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("Unlink Result: {0}, Parse Err Code: {1}, message: {2}", _result, _parseErrorCode, _msg);
        m_needUpdateLogin = true;
    }
    private void onCheckAccountNullReturned(PFCode _result,Parse.ParseException.ErrorCode _parseErrorCode,string _msg)
    {
        // A `SUCCESS` code is shown as "Account is Null", meaning the success case reports that no
        // account exists for the checked id.
        msg = String.Format("Check Account Null Result: {0}, Parse Err Code: {1}, Message: {2}", (_result == PFCode.SUCCESS) ? "Account is Null" : _result.ToString(), _parseErrorCode, _msg);
    }
    // ========== Server Function Call Example ========== //
    private void onServerDateDone(PFCode _result,Parse.ParseException.ErrorCode _parseErrorCode,string _msg,String _date)
    {
        // `Convert.ToDateTime` parses with the current culture. A null string yields
        // `DateTime.MinValue`, and unparseable text throws `FormatException` before `msg` is set.
        DateTime date  = Convert.ToDateTime(_date);
        msg = String.Format("Server Date Result: {0}, Parse Err Code: {1}, message: {2}, date: {3}", _result, _parseErrorCode, _msg, date);
    }
    private void onServerUserIdDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg, String _id)
    {
        msg = String.Format("Server Date Result: {0}, Parse Err Code: {1}, message: {2}, id: {3}", _result, _parseErrorCode, _msg, _id);
    }
    private void onCreateAnnoymousDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("Create Annoymous Result: {0}, Parse Err Code: {1}, message: {2}", _result.ToString(), _parseErrorCode.ToString(), _msg);
    }
    private void onExtendSessionBack(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
    {
        msg = String.Format("Extend Session Token Result: {0}, Parse Err Code: {1}, message: {2}", _result.ToString(), _parseErrorCode.ToString(), _msg);
    }
    //======== User Interactions =========//
    private void UpdateLoginMethod()
    {
        // Each group compares against a different enum value, so at most one group is active at a
        // time.
        m_normalLoginObj.SetActive(m_loginMethod == LoginMethod.Normal);
        m_anonymousObj.SetActive(m_loginMethod == LoginMethod.Anonymous);
        m_facebookObj.SetActive(m_loginMethod == LoginMethod.Facebook);
        m_gpgamesObj.SetActive(m_loginMethod == LoginMethod.GooglePlayGames);
        m_gcenterObj.SetActive(m_loginMethod == LoginMethod.GameCenter);
        m_xiaomiObj.SetActive(m_loginMethod == LoginMethod.XiaoMi);

        // `ParseUser.CurrentUser` is read only when the agent reports a user, so logged-out state
        // maps to null.
        var currentUser = ParseAgent.Instance.IsCurrentUserAvailable ? ParseUser.CurrentUser : null;

        // A logged-out state yields an empty string rather than null for the object id field.
        var id = currentUser == null ? String.Empty : currentUser.ObjectId;

        m_objectIdField.text = id;

        switch (m_loginMethod)
        {
            case LoginMethod.Normal:
                // The Normal username/password login has no linked account id, so the field is
                // cleared.
                m_userIdField.text = String.Empty;
                break;
            case LoginMethod.Anonymous:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.ANONYMOUS);
                break;
            case LoginMethod.Facebook:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.FACEBOOK);
                break;
            case LoginMethod.GooglePlayGames:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.GOOGLE_PLAY_GAMES);
                break;
            case LoginMethod.GameCenter:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.GAME_CENTER);
                break;
            case LoginMethod.XiaoMi:
                m_userIdField.text = ParseAgent.Instance.getLinkedID(ParseAccountType.XIAO_MI);
                break;
        }
    }
    public void OnLoginMethodChanged(int newOption)
    {
        m_loginMethod = (LoginMethod)newOption;
        // The refresh is done immediately here instead of through `m_needUpdateLogin`.
        UpdateLoginMethod();
    }

    public void OnSignUpClicked()
    {
        switch(m_loginMethod)
        {
            case LoginMethod.Normal:
                // The third argument is passed as an empty string.
                ParseAgent.Instance.signUp(m_usernameField.text, m_passwordField.text, String.Empty, onSignUpDone);
                break;
            case LoginMethod.Anonymous:
                // An empty id field selects the `signUpAnonymous` overload that takes no id;
                // otherwise the typed id is used.
                if (String.IsNullOrEmpty(m_anonymousIDField.text))
                {
                    ParseAgent.Instance.signUpAnonymous(onSignUpDone);
                }
                else
                {
                    ParseAgent.Instance.signUpAnonymous(m_anonymousIDField.text, onSignUpDone);
                }
                break;
            case LoginMethod.Facebook:
                ParseAgent.Instance.signUpFacebook(m_fbIdField.text, m_fbAccessTokenField.text, onSignUpDone);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.signUpGPGames(m_gpgamesIdField.text, m_gpgamesAccessTokenField.text, onSignUpDone);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.signUpGameCenter(m_gcenterIdField.text, m_gcenterPKUrlField.text, m_gcenterSigField.text, m_gcenterSaltField.text, m_gcenterTimeStampField.text, m_gcenterBundleIDField.text, onSignUpDone);
                break;
            case LoginMethod.XiaoMi:
                // The debug toggle is passed between the id and the login token, matching the
                // order used by the XiaoMi login and link calls.
                ParseAgent.Instance.signUpXiaoMi(m_xiaomiIdField.text, m_xiaomiDebug.isOn, m_xiaomiLoginTokenField.text, onSignUpDone);
                break;
        }
    }
    public void OnLoginClicked()
    {
        switch (m_loginMethod)
        {
            case LoginMethod.Normal:
                ParseAgent.Instance.signIn(m_usernameField.text, m_passwordField.text, onLoginDone);
                break;
            case LoginMethod.Anonymous:
                // Unlike sign-up, anonymous login always passes the field text, even when it is
                // empty.
                ParseAgent.Instance.signInAnonymous(m_anonymousIDField.text, onLoginDone);
                break;
            case LoginMethod.Facebook:
                ParseAgent.Instance.signInFacebook(m_fbIdField.text, m_fbAccessTokenField.text, onLoginDone);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.signInGPGames(m_gpgamesIdField.text, m_gpgamesAccessTokenField.text, onLoginDone);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.signInGameCenter(m_gcenterIdField.text, m_gcenterPKUrlField.text, m_gcenterSigField.text, m_gcenterSaltField.text,m_gcenterTimeStampField.text,m_gcenterBundleIDField.text, onLoginDone);
                break;
            case LoginMethod.XiaoMi:
                ParseAgent.Instance.signInXiaoMi(m_xiaomiIdField.text, m_xiaomiDebug.isOn,m_xiaomiLoginTokenField.text, onLoginDone);
                break;
        }
    }
    public void OnLogoutClicked()
    {
        ParseAgent.Instance.logoutCurrentUser(onLogoutDone);
    }
    public void OnIsLinkedClicked()
    {
        // Normal login has no account type, so it falls to the default branch and returns early.
        // `isUserLinked` answers synchronously, without a callback.
        ParseAccountType accountType;
        switch (m_loginMethod)
        {
            case LoginMethod.Facebook:
                accountType = ParseAccountType.FACEBOOK;
                break;
            case LoginMethod.GooglePlayGames:
                accountType = ParseAccountType.GOOGLE_PLAY_GAMES;
                break;
            case LoginMethod.GameCenter:
                accountType = ParseAccountType.GAME_CENTER;
                break;
            case LoginMethod.Anonymous:
                accountType = ParseAccountType.ANONYMOUS;
                break;
            case LoginMethod.XiaoMi:
                accountType = ParseAccountType.XIAO_MI;
                break;
            default:
                msg = "Not Supported!";
                return;
        }
        msg = String.Format("Check if Account is Linked With {0} : {1}",m_loginMethod.ToString(),ParseAgent.Instance.isUserLinked(accountType));
    }
    public void OnLinkedClicked()
    {
        // Both Anonymous and Normal fall to "Not Supported!" here, although Anonymous is accepted
        // by `OnIsLinkedClicked`.
        switch (m_loginMethod)
        {
            case LoginMethod.Facebook:
                ParseAgent.Instance.linkUserFacebook(m_fbIdField.text, m_fbAccessTokenField.text, onLinkedDone);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.linkUserGPGames(m_gpgamesIdField.text, m_gpgamesAccessTokenField.text, onLinkedDone);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.linkUserGameCenter(m_gcenterIdField.text, m_gcenterPKUrlField.text, m_gcenterSigField.text, m_gcenterSaltField.text, m_gcenterTimeStampField.text, m_gcenterBundleIDField.text, onLinkedDone);
                break;
            case LoginMethod.XiaoMi:
                ParseAgent.Instance.linkUserXiaoMi(m_xiaomiIdField.text, m_xiaomiDebug.isOn, m_xiaomiLoginTokenField.text, onLinkedDone);
                break;
            default:
                msg = "Not Supported!";
                break;
        }
    }
    public void OnUnlinkedClicked()
    {
        // Unlinking needs only the account type, so no input fields are read.
        switch (m_loginMethod)
        {
            case LoginMethod.Facebook:
                ParseAgent.Instance.unlinkUserFacebook(onUnlinkedDone);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.unlinkUserGPGames(onUnlinkedDone);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.unlinkUserGameCenter(onUnlinkedDone);
                break;
            case LoginMethod.XiaoMi:
                ParseAgent.Instance.unlinkUserXiaoMi(onUnlinkedDone);
                break;
            default:
                msg = "Not Supported!";
                break;
        }
    }
    public void OnCheckAccountAvailableClicked()
    {
        switch(m_loginMethod)
        {
            case LoginMethod.Anonymous:
                // Each branch checks the id typed into the selected method's own id field.
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.ANONYMOUS, m_anonymousIDField.text, onCheckAccountNullReturned);
                break;
            case LoginMethod.Facebook:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.FACEBOOK, m_fbIdField.text, onCheckAccountNullReturned);
                break;
            case LoginMethod.GooglePlayGames:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.GOOGLE_PLAY_GAMES, m_gpgamesIdField.text, onCheckAccountNullReturned);
                break;
            case LoginMethod.GameCenter:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.GAME_CENTER, m_gcenterIdField.text, onCheckAccountNullReturned);
                break;
            case LoginMethod.XiaoMi:
                ParseAgent.Instance.checkAccountIsNull(ParseAccountType.XIAO_MI, m_xiaomiIdField.text, onCheckAccountNullReturned);
                break;
            default:
                msg = "Not Supported!";
                break;
        }
    }
    public void OnGetUserIdClicked()
    {
        ParseAccountType accountType;
        switch (m_loginMethod)
        {
            case LoginMethod.Anonymous:
                accountType = ParseAccountType.ANONYMOUS;
                break;
            case LoginMethod.Facebook:
                accountType = ParseAccountType.FACEBOOK;
                break;
            case LoginMethod.GooglePlayGames:
                accountType = ParseAccountType.GOOGLE_PLAY_GAMES;
                break;
            case LoginMethod.GameCenter:
                accountType = ParseAccountType.GAME_CENTER;
                break;
            case LoginMethod.XiaoMi:
                accountType = ParseAccountType.XIAO_MI;
                break;
            default:
                msg = "Not Supported!";
                return;
        }
        // An id that is null or empty is shown as not linked; otherwise `getLinkedID` is called a
        // second time to print the id.
        msg = "Your Linked Id: " +(String.IsNullOrEmpty(ParseAgent.Instance.getLinkedID(accountType))?"You are not linked to current Service Yet!":ParseAgent.Instance.getLinkedID(accountType));
    }
    public void OnExtendSessionClicked()
    {
        ParseAgent.Instance.extendSessionToken(onExtendSessionBack);
    }
    public void OnFetchDataClicked()
    {
        String tempMsg = "\n";
        // Three outcomes are possible: cached data is read directly, a sync is started that
        // re-enters this method through `onSyncUserDone`, or the field is cleared because no user
        // is logged in.
        if (ParseAgent.Instance.IsCurrentUserAvailable)
        {
            if (ParseAgent.Instance.IsUserDataAvailable)
            {
                // The "data" key is the same one written by `OnSaveDataClicked`.
                var data = ParseAgent.Instance.getUserData("data");

                if (data != null)
                {
                    m_dataField.text = data.ToString();
                }
                else
                {
                    m_dataField.text = String.Empty;
                }
                tempMsg = "Get Data Directly: " + m_dataField.text;
            }
            else
            {
                // The sync is asynchronous. Its callback raises `m_needFetchData`, so the next
                // `FixedUpdate` calls this method again to read the synced value.
                ParseAgent.Instance.syncCurrentUser(onSyncUserDone);
                tempMsg = "Sync User Before Get Data";
            }
        }
        else
        {
            m_dataField.text = String.Empty;
            tempMsg = "Please Login Before Fetch Data";
        }

        // When called from `FixedUpdate` the flag is still set, so the callback's result line
        // stays visible and this text is appended to it; a button press replaces `msg` instead.
        if (m_needFetchData) { msg +=tempMsg; }
        else { msg = tempMsg; }
    }

    public void OnSaveDataClicked()
    {
        // The value is set locally first, so the save that follows includes it; swapping these
        // calls would save the previous value.
        ParseAgent.Instance.setUserData<string>("data", m_dataField.text);

        ParseAgent.Instance.saveUserData(onSaveDataDone);
    }

    public void OnFindObjectClicked()
    {
        // Finds users whose "data" field exactly equals the query text.
        ParseQuery<ParseUser> query = new ParseQuery<ParseUser>().WhereEqualTo("data", m_queryField.text);

        query.FindAsync().ContinueWith(tsk =>
        {
            ParseException.ErrorCode parseErrorCode;
            string _msg;
            // Turns the finished task into the same code, error code and message triple that the
            // `ParseAgent` callbacks receive.
            PFCode code = ParseAgent.checkTaskComplete(tsk, out parseErrorCode, out _msg);
            // The continuation writes only `msg`, leaving the on-screen update to `Update`.
            msg = String.Format("Find Object Result: {0}, Parse Err Code: {1}, message: {2}", code, parseErrorCode, _msg);

            if (code == PFCode.SUCCESS)
            {
                // The results are copied into a list and each `ObjectId` is appended on its own
                // line after the status line.
                var results = new List<ParseUser>(tsk.Result);
                foreach (var result in results)
                {
                    msg += "Result: " + result.ObjectId + "\n";
                }
            }
        });
    }
    
    public void OnGetServerDateClicked()
    {
        // Calls the cloud function with an empty parameter dictionary; its string result arrives
        // as the fourth argument of `onServerDateDone`.
        ParseAgent.Instance.callCloudFunction<String>("getServerTime", new System.Collections.Generic.Dictionary<string, object>(), onServerDateDone);
    }
    public void OnGetRandomUserIdClicked()
    {
        Debug.Log("ONRandomUserIdClicked");
        // Uses the same call pattern as the server date request, with the returned string shown as
        // an id.
        ParseAgent.Instance.callCloudFunction<String>("getRandomUserId", new System.Collections.Generic.Dictionary<string, object>(), onServerUserIdDone);
    }


    public void OnQuitClicked()
    {
        // `Application.Quit` has no effect in the Unity editor; it only closes a built player.
        Application.Quit();
    }
    // Update is called once per frame
    void Update () {
        // Copying `msg` each frame lets callbacks and continuations report status just by
        // assigning the string.
        m_message.text = msg;
    }
}
