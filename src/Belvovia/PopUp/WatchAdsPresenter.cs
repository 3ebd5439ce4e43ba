/*
 * Popup state that asks the player to watch a video ad, either to unlock a studio or to get a
 * bonus. The caller sets adsType before the FSM enters this state. OnEnter then reads customData
 * as a Studio when adsType is "Studio", and otherwise as a bool that decides whether the bonus
 * duration is shown. It fills the view from localization or BonusPresenter and adds the button
 * subscriptions to disposables, which OnExit empties so that re-entering does not double them. Yes
 * pops the state and starts the ad with the matching callback. Both buttons reset adsType.
 */
using UnityEngine;
using UniRx;
using I2.Loc;
using Bedivere.FSM;
using System;
using MovementEffects;
using Belvovia.Ads;
using Belvovia;
using GameAnalyticsSDK;
using Belvovia.Bonus;

namespace Belvovia.PopUp {
    public class WatchAdsPresenter : PopUpSmallPresenter, InitializerStart {

        public WatchAdsView view;
        public Sprite IconStudio;
        private static Belvovia.PopUp.WatchAdsPresenter instance;

        private BonusPresenter bonusPres { get { return BonusPresenter.Instance; } }

        public AudioClip ButtonClick;
        public AudioClip ButtonNo;

        private Studio studio;
        [HideInInspector]
        public bool skipAds;

        public string adsType = string.Empty;

        /// <summary>
        /// The view is hidden and labelled before the start callback runs.
        /// </summary>
        public void InitStart(Action callback) {
            view.Initialize();
            if (callback != null) { callback(); }
        }


        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type) {
            base.OnEnter(previous, customData, cause, type);
            

            if (adsType == "Studio") {
                studio = customData as Studio;
                view.titleItemTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_SPONSORSHIP_ITEMINFOOPENSTUDIO");
                view.infoItemTxt.text = LocalizationManager.GetTermTranslation("UI/POPUP_SPONSORSHIP_INFOOPENSTUDIO");
                view.itemLogoImg.sprite = IconStudio;
                view.titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_SPONSORSHIP_SPONSORSHIPOPENSTUDIO");
                view.TimeText.transform.parent.gameObject.SetActive(false);
            } else {
                view.TimeText.transform.parent.gameObject.SetActive(true);
                view.titleItemTxt.text = bonusPres.BonusTitle;
                view.infoItemTxt.text = bonusPres.InfoBonus;
                view.itemLogoImg.sprite = bonusPres.bonusIcon;
                view.titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_SPONSORSHIP_SPONSORSHIP");
                // Unboxing throws if customData is null or not a bool, so the non-studio path
                // needs a bool.
                bool displayTimer = (bool)customData;
                if (displayTimer == true) {
                    view.Time.SetActive(true);
                    // For example, a duration of 30 shows "30 Seconds".
                    view.TimeText.text = bonusPres.duration + " Seconds";
                } else {
                    view.Time.SetActive(false);
                    view.TimeText.text = string.Empty;
                }
            }
            defaultThings.Open();
            view.Open();
            view.yesBtn.OnClickAsObservable().Subscribe(_ => {
                Yes();
            }).AddTo(disposables);
            view.noBtn.OnClickAsObservable().Subscribe(_ => {
                No();
            }).AddTo(disposables);
        }

        public override void OnExit(TransitionCause cause, TransitionType type) {
            base.OnExit(cause, type);
            // This empties the button subscriptions added in OnEnter before the view is hidden.
            if (disposables.Count > 0) { disposables.Clear(); }
            view.Close();
        }

        private void Yes() {
            SoundEffect.Instance.PlaySound(ButtonClick);
            // The state is popped before the ad is requested. adsType is still read afterwards
            // because it is reset only at the end.
            FSM.Instance.PopState(TransitionType.PopUp);

            if (adsType == "Studio") {
                AdsManager.Instance.showVideoAds(studio.AfterWatchAds, AdsType.Studio_Unlock);
            } else {        //ini kondisi buat bonus
                GameAnalytics.NewDesignEvent("BUTTON:BONUSCAR:WATCHADS");
                Debug.Log("<color=blue>BONUS CAR WATCH ADS </color>");
                // skipAds is passed only on the bonus path.
                AdsManager.Instance.showVideoAds(bonusPres.AfterWatchAds, AdsType.Bonus_Car, skipAds);
            }
            adsType = string.Empty;
        }

        private void No() {
            SoundEffect.Instance.PlaySound(ButtonNo);
            adsType = string.Empty;
            FSM.Instance.PopState(TransitionType.PopUp);
        }

        /// <summary>
        /// The presenter is found in the scene on first access and then cached; the lookup runs
        /// again if the cached object is destroyed.
        /// </summary>
        public static WatchAdsPresenter Instance {
            get {
                if (!instance) {
                    instance = FindObjectOfType(typeof(WatchAdsPresenter)) as WatchAdsPresenter;
                }
                return instance;
            }
        }
    }
}
