using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using I2.Loc;

public class GooglePlaySvc : MonoBehaviourSingleton<GooglePlaySvc>
{
    public delegate void GPGameDelegate(string id = "");

    public GooglePlaySvc()
    {
    }

    public void Initialize()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .AddOauthScope("profile")
            .RequestServerAuthCode(false)
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Play Games platform. This will make it the default
        // implementation of Social.Active
        PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// diproses pertama kali di OS untuk pengecekan apakah terhubung dengan akun google
    /// </summary>
    /// <param name="successCallback">Success callback.</param>
    /// <param name="failCallback">Fail callback.</param>
    public void SignIn(GPGameDelegate successCallback, GPGameDelegate failCallback)
    {
        if (PlayGamesPlatform.Instance.IsAuthenticated())
        {
            if (successCallback != null)
            {
                successCallback(PlayGamesPlatform.Instance.GetUserId());
            }
        }
        else
        {
            if (failCallback != null)
            {
                failCallback();
            }
        }
    }

    /// <summary>
    /// diproses di dalam game untuk linked ke akun google
    /// </summary>
    /// <param name="successCallback">Success callback.</param>
    /// <param name="failCallback">Fail callback.</param>
    public void LinkGoogleID(GPGameDelegate successCallback, GPGameDelegate failCallback)
    {
        PlayGamesPlatform.Instance.localUser.Authenticate((bool success, string result) =>
                                      {
            if (success)
            {
                ((PlayGamesPlatform)Social.Active).SetGravityForPopups(Gravity.BOTTOM);

                if (successCallback != null)
                {
                    successCallback(PlayGamesPlatform.Instance.GetUserId());
                }
            }else
            {
                if (failCallback != null)
                {
                    failCallback();
                }
            }
        });
    }
}
