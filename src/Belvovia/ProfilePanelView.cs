/*
 * Holds the profile panel's widgets and does its direct UI work: localised labels on Initialize,
 * the slide-in and player name on Open, the slide-out followed by an optional cross-promotion
 * interstitial on Close, and the Google Play button's label and colour. CheckLogin decides from
 * the runtime platform whether that login block is refreshed or hidden. The presenter calls
 * CheckLogin again after each login or logout.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using DG.Tweening;
using UniRx;

namespace Belvovia
{
    public class ProfilePanelView : MonoBehaviour, ISidePanelView
    {
        public Text nextRewardTitle;
        public Text titleText;
        public Text reachLevelTitle;
        public Text detailbtnTitle;
        public Text achievementTitle;
        public Text achievementDetailBtnTitle;
        public Text googlePlayTitle;
        public Text googlePlayLoginStatusText;
        public Text googlePlayBtnText;

        public Button previousBtn;
        public Button detailButton;
        public Button achievementButton;
        public Button googlePlayBtn;

        public RectTransform Background;

        public Text Revenue;

        public Text NextRewardTitle;
        public Text NextRewardLevel;
        public Text CurrentLevel;

        public Text nameTxt;

        public GameObject blocker;

        public GameObject googleIosLoginCenter;
        public RectTransform myRectTrans;

        public Image NextRewardIcon;

        public Color LoginBtnColor;
        public Color LogoutBtnColor;

        /// <summary>
        /// Starts the panel hidden and fills the fixed labels with their I2 Localization
        /// translations.
        /// </summary>
        public void Initialize()
        { 
            gameObject.SetActive(false);

            nextRewardTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_PROFILE_NEXTREWARD");

            titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_PROFILE_TITLE");

            reachLevelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_PROFILE_REACHLEVEL");

            detailbtnTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_PROFILE_DETAILBUTTON");

            achievementTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ACHIEVEMENT_TITLE");

            achievementDetailBtnTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ACHIEVEMENT_OPENBUTTON_INFO");

            googlePlayTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_GOOGLEPLAY_TITLE");
        }

        /// <summary>
        /// Refreshes the login block, starts the background slide to x = 414 over 0.5 s and this
        /// panel's slide to x = 0 over 0.3 s, and shows the stored player name. The object is
        /// activated last.
        /// </summary>
        public void Open()
        {
            CheckLogin();

            Background.DOAnchorPosX(414f, 0.5f);
            myRectTrans.DOAnchorPosX(0f, 0.3f);

            nameTxt.text = PlayerPersistence.Instance.name.Value;

            gameObject.SetActive(true);
        }

        public void CheckLogin()
        {
            // Android and the Windows editor show the connected or disconnected state. iOS and the
            // macOS editor hide the Google block entirely. On any other platform the block is left
            // as it was.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (GameAgent.Instance.isLogined())
                {
                    GooglePlayIsConnected();
                }
                else
                {
                    GooglePlayIsDisconnected();
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                googleIosLoginCenter.SetActive(false);
            }
        }

        /// <summary>
        /// The object is deactivated only when the 0.3 s background slide to x = -455 completes.
        /// The interstitial check runs in parallel after 0.15 s and shows nothing if the
        /// cross-promote manager is not ready.
        /// </summary>
        public void Close()
        {
            Background.DOAnchorPosX(-455f, 0.3f).OnComplete(() => UnactiveMenu());
            MovementEffects.Timing.RunCoroutine(showIntersitial());
        }

        /// <summary>
        /// Logged out: the button label offers LOGIN, and both the button image and the status text
        /// take LoginBtnColor.
        /// </summary>
        public void GooglePlayIsDisconnected()
        {
            googlePlayBtnText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/LOGIN");
            googlePlayLoginStatusText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/DISCONNECTED");
            var color = LoginBtnColor;
            googlePlayBtn.GetComponent<Image>().color = color;
            googlePlayLoginStatusText.color = color;
        }

        /// <summary>
        /// Logged in: the button label offers LOGOUT, and both the button image and the status text
        /// take LogoutBtnColor.
        /// </summary>
        public void GooglePlayIsConnected()
        {
            googlePlayBtnText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/LOGOUT");
            googlePlayLoginStatusText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/CONNECTED");
            var color = LogoutBtnColor;
            googlePlayBtn.GetComponent<Image>().color = color;
            googlePlayLoginStatusText.color = color;
        }

        void UnactiveMenu(){
            gameObject.SetActive(false);
        }

        System.Collections.Generic.IEnumerator<float> showIntersitial()
        {
            yield return MovementEffects.Timing.WaitForSeconds(0.15f);

            if (MonoBehaviourSingleton<Belvovia.CrossPromote.CrossPromoteManager>.Instance.ready)
            {
                MonoBehaviourSingleton<Belvovia.CrossPromote.CrossPromoteManager>.Instance.ShowInterstitialPlayer();
            }
        }

        /// <summary>
        /// These accessors satisfy ISidePanelView, returning the back button and this view's
        /// GameObject.
        /// </summary>
        public Button PreviousBtn()
        {
            return previousBtn;
        }

        public GameObject GameObject()
        {
            return gameObject;
        }
    }
}
