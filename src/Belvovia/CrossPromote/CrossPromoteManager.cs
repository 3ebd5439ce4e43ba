/*
 * Wraps the APCP cross-promotion agent for the rest of the game. Start connects the agent once and
 * begins a 300-second wait before ready turns true. After each interstitial the agent reports as
 * shown, a 900-second wait starts again. The remaining public methods pass through to the agent
 * for more-games, user id and privacy consent calls, each assuming Initialize has created the
 * agent instance.
 */
using System.Collections;
using System.Collections.Generic;
using Appxplore.APCP;
using MovementEffects;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belvovia.CrossPromote
{
    public class CrossPromoteManager : MonoBehaviourSingleton<CrossPromoteManager>
    {
        public bool isInitialized = false;
        public bool ready = false;

        /// <summary>
        /// Both waits are in seconds, and each is counted by the IntersitialReady coroutine.
        /// </summary>
        const float interstitialFirstTime = 300f;
        const float interstitialSubsequentTime = 900f;

        const string PRIVACY_POLICY_URL = "http://www.studio.example/privacy-policy";

        new void Start()
        {
            Initialize();
            Timing.RunCoroutine(IntersitialReady(interstitialFirstTime));
        }

        /// <summary>
        /// Clears ready, then waits and sets it. Earlier runs are not cancelled, so each one sets
        /// ready to true when its own wait ends.
        /// </summary>
        IEnumerator<float> IntersitialReady(float second)
        {
            ready = false;
            yield return Timing.WaitForSeconds(second);
            ready = true;
        }

        /// <summary>
        /// The only guard is isInitialized, which the connect callback sets whether or not the
        /// connection succeeded. Calls made before that callback arrives run the setup again.
        /// </summary>
        void Initialize()
        {
            if (!isInitialized)
            {
                Debug.Log("Starting Cross Promote Manager...");

                APCPAgent.createInstanceIfNeeded();
                APCPAgent.Instance.initClient();

                APCPAgent.Instance.connect((bool connectResult) =>
                {
                    Debug.Log("APCP Connect result: " + connectResult);
                    isInitialized = true;
                });
            }
        }

        public void OnShowMoreGameClicked()
        {
            if (APCPAgent.Instance.showMoreGame(OnMoreGameCallback))
            {

            }
        }

        void OnMoreGameCallback()
        {

        }

        public void ShowInterstitialEncyclopedia()
        {
            // The cooldown restarts only when showInterstitial returns true.
            if (APCPAgent.Instance.showInterstitial("encyclopedia", OnInterstitialCallback))
            {
                Timing.RunCoroutine(IntersitialReady(interstitialSubsequentTime));
            }
        }

        public void ShowInterstitialPlayer()
        {
            if (APCPAgent.Instance.showInterstitial("player_profile", OnInterstitialCallback))
            {
                Timing.RunCoroutine(IntersitialReady(interstitialSubsequentTime));
            }
        }

        void OnInterstitialCallback()
        {

        }

        public void OnSendDeepLinkDataClicked()
        {
            // Opens a fixed custom-scheme link through the operating system.
            Application.OpenURL("testapp://host/page1");
        }

        public void OnGetDeepLinkDataClicked()
        {

        }

        public void OnSetUserId(string id)
        {
            APCPAgent.Instance.setCustomUserId(id);
        }

        /// <summary>
        /// Shows the consent dialog even if connect has not called back yet. The callback runs
        /// after the user responds, and the flag itself is only logged.
        /// </summary>
        public void ShowPrivacyConsent(System.Action callback)
        {
            if (!isInitialized)
            {
                Initialize();
            }

            Debug.Log("Showing Privacy Consent...");

            APCPAgent.Instance.showConsent(PRIVACY_POLICY_URL, (bool flag) => {
                Debug.Log("Privacy clicked : " + flag);
                if (callback != null)
                    callback();
            });
        }
    }
}
