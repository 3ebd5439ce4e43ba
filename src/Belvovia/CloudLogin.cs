/*
 * Runs the startup sign-in flow. Start sets up the GameAgent and ParseAgent, then syncs the
 * config; its callback sets startLoginGooglePlay. FixedUpdate turns that flag into a login attempt
 * with a 40-second timeout. Login, Parse sign-in and server-time callbacks mostly set flags or
 * authDone, and the cloud load and popup run later in FixedUpdate. Every finished path, whether
 * success, failure or timeout, ends with authDone true and, on most paths, cloud.ChangeToMainMenu.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using Parse;
using System.Collections.Generic;
using UniRx;
using Belvovia.PopUp;
using Newtonsoft.Json.Linq;
using MovementEffects;
using UnityEngine.SocialPlatforms;

namespace Belvovia
{
    public class CloudLogin : MonoBehaviourSingleton<CloudLogin>
    {
        public string[] achievement_IDs;
        public CloudSavePersistence cloud;
        protected bool m_isLogin = false;
        protected bool loadData = false;
        protected bool startLoginGooglePlay = false;
        protected bool updateGame = false;
        public BoolReactiveProperty authDone;

        private string googleID = string.Empty;

        string userName;

        /// <summary>
        /// Shared with Bundle, which reads this key to rebuild its expiry countdown.
        /// </summary>
        string currentTimeKey = "player/currentTime";

        JObject jsonDes;
        private string currentVersion;
        private void Start()
        {
            GameAgent.createInstanceIfNeed();
            GameAgent.Instance.m_onAchievementLoaded += onAchievementLoaded;
            GameAgent.Instance.setupClient();

            ParseAgent.createInstanceIfNeed();

            m_isLogin = false;
            currentVersion = Application.version;

            CloudComparisonPresenter.Instance.Init();
            UpdatePopUpPresenter.Instance.Init();
            FSM.Instance.registerEarly();

            ParseAgent.Instance.syncConfigFile(onConfigDone);

            // Server time is requested only when a connection is reachable at startup, so Bundle
            // may find no saved time.
            if (ParseAgent.Instance.IsConnectionReachable)
            {
                getTimeData();
            }
        }

        private void FixedUpdate()
        {
            // Each flag is reset before its action, so every request runs once per set.
            if (loadData)
            {
                loadData = false;
                cloud.Load();
            }

            if (startLoginGooglePlay)
            {
                startLoginGooglePlay = false;
                loginGooglePlayServices();
            }

            if (updateGame)
            {
                updateGame = false;
                FSM.Instance.PushState(FSM.Instance.statePopUpUpdate, TransitionType.PopUp, "update");
            }
        }

        public void loginGooglePlayServices()
        {

            // When already logged in this logs out instead. LogoutDone then sets
            // startLoginGooglePlay on success, so the next FixedUpdate connects again.
            if (m_isLogin)
            {
                GameAgent.Instance.logout(LogoutDone);
                m_isLogin = false;
            }
            else
            {
                GameAgent.Instance.connect(LoginProgress, false);
                // The timeout is cancelled in loginprogress when the connect callback arrives
                // first.
                Invoke("LoginTimeOut", 40f);
            }
        }

        void LogoutDone(GSCode _success)
        {
            // A failed logout leaves m_isLogin true.
            m_isLogin = (_success != GSCode.SUCCESS);
            if (_success == GSCode.SUCCESS)
            {
                startLoginGooglePlay = true;
            }
            else
            {
                cloud.ChangeToMainMenu();
                ParseAgent.Instance.logoutCurrentUser(onLogoutGpDone);
                authDone.Value = true;
            }
        }

        void onConfigDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
        {
            startLoginGooglePlay = true;
        }
        void LoginProgress(GSCode _success)
        {
            Timing.RunCoroutine(loginprogress(_success));
        }

        IEnumerator<float> loginprogress(GSCode _success)
        {
            // m_isLogin is updated at once, but authDone and the menu change wait one second.
            CancelInvoke("LoginTimeOut");
            m_isLogin = _success == GSCode.SUCCESS;
            yield return Timing.WaitForSeconds(1);
            if (m_isLogin)
            {
                googleID = GameAgent.Instance.getAccountId();
                authDone.Value = true;
                cloud.ChangeToMainMenu();
            }
            else
            {
                authDone.Value = true;
                ParseAgent.Instance.logoutCurrentUser(onLogoutGpDone);
                cloud.ChangeToMainMenu();
            }
        }

        private void LoginTimeOut()
        {
            // Acts only if no callback has finished authentication yet, so a late timeout does
            // nothing.
            if (authDone.Value == false)
            {
                cloud.ChangeToMainMenu();
                authDone.Value = true;
            }
            CancelInvoke("LoginTimeOut");
        }

        public void signInCloud(GSCode _result, string auth)
        {
            if (_result == GSCode.SUCCESS)
            {
                // The auth string must be valid JSON; JObject.Parse throws otherwise.
                jsonDes = JObject.Parse(auth);
                string playerName = "ixreria";
                if (playerName != string.Empty)
                {
                    ParseAgent.Instance.signInGPGames(googleID, playerName, onLoginGpDone);
                }
                else
                {
                    ParseAgent.Instance.logoutCurrentUser(onLogoutGpDone);
                    cloud.ChangeToMainMenu();
                    authDone.Value = true;
                }

            }
            else
            {
                ParseAgent.Instance.logoutCurrentUser(onLogoutGpDone);
                cloud.ChangeToMainMenu();
                authDone.Value = true;
            }
        }

        private void onLoginGpDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg)
        {
            // A user who is already logged in is handled the same as a fresh sign-in: the cloud
            // load is flagged.
            if (_result == PFCode.SUCCESS)
            {
                loadData = true;
            }
            else if (_result == PFCode.USER_ALREADY_LOGIN)
            {
                loadData = true;
            }
            else
            {
                ParseAgent.Instance.logoutCurrentUser(onLogoutGpDone);
                cloud.ChangeToMainMenu();
            }
            authDone.Value = true;
        }
        private void onAchievementLoaded(IAchievement[] obj)
        {
            string text = "Achievement Loaded: \n";
            for (int i = 0; i < obj.Length; i++)
            {
                text += obj[i].id + " => Completed : " + obj[i].percentCompleted + "\n";
            }
        }

        public void addAchievementProgress(AchievementTypes type)
        {
            // The enum value indexes achievement_IDs, so that array must list the IDs in
            // AchievementTypes order. Each call reports a fixed progress of 0.3.
            GameAgent.Instance.reportAchievement(achievement_IDs[(int)type], 0.3, onAchievementSubmissionCallback);
        }

        private void onAchievementSubmissionCallback(GSCode _result, string _id)
        {
        }

        void OnDestroy()
        {
        }
        private void onCloudDataReturn(GSCode _result, string _data)
        {
        }

        public void OnLoadGameDataClicked()
        {
            GameAgent.Instance.loadCloudData("0", onCloudDataReturn);
        }

        void getTimeData()
        {
            ParseAgent.Instance.callCloudFunction<string>("getServerTime", new Dictionary<string, object>(), onServerDateDone);
        }

        private void onServerDateDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg, string _date)
        {
            if (_result == PFCode.SUCCESS)
            {
                // Convert.ToDateTime parses with the current culture. The result is stored where
                // Bundle reads its current time.
                Persistence.SaveToString(Convert.ToDateTime(_date), currentTimeKey);
            }
            else
            {
                ParseAgent.Instance.logoutCurrentUser(onLogoutGpDone);
                cloud.ChangeToMainMenu();
                authDone.Value = true;
            }
        }

        private void onLogoutGpDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
        {
        }

        private void onSyncUserDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg)
        {
            // authDone is set before the branch, so it is true on success and on failure.
            authDone.Value = true;
            if (_result == PFCode.SUCCESS)
            {
                loadData = true;
                return;
            }
            cloud.ChangeToMainMenu();
        }
    }
}
