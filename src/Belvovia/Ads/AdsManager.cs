using UnityEngine;

namespace Belvovia.Ads
{
    public class AdsManager : MonoBehaviourSingleton<AdsManager>
    {
        string _id;
        string rewardVideo = "rewardedVideo";
        System.Action callback;
        public bool skipTimer;
        AdsType currentType;

        void Start()
        {
            SSAgent.createInstanceIfNeeded();
            IronSource.Agent.validateIntegration();
        }

        public void showInterstitials()
        {
            if (_id == "[EMPTY]")
            {
                _id = null;
            }

            if (SSAgent.Instance.isInterstitialsAvailable())
            {
                if (SSAgent.Instance.showInterstitials(_id, onInterstitialClosed)) { }
            }
        }

        public bool isVideoAdsAvailable(AdsType id)
        {
            if (_id == "[EMPTY]")
            {
                _id = null;
            }

            return SSAgent.Instance.isVideoAdsAvailable(id.ToString());
        }

        public void showVideoAds(System.Action callback, AdsType id, bool skip = false)
        {
            currentType = id;
            if (callback != null)
            {
                skipTimer = skip;
                LoadingPopUpPresenter.Instance.Open();

                if (SSAgent.Instance.isVideoAdsAvailable(id.ToString()))
                {
                    this.callback = callback;
                    var name = string.Empty;
                    if (id.ToString().Contains("Skip"))
                        name = "Skip";
                    else
                        name = id.ToString();

                    if (SSAgent.Instance.showVideoAds(name, onVideoDone)) { }
                    else
                    {
                        LoadingPopUpPresenter.Instance.Close();
                        FSM.Instance.PushState(FSM.Instance.statePopUpError, TransitionType.PopUp);
                    }
                }
                else
                {
                    LoadingPopUpPresenter.Instance.Close();
                    FSM.Instance.PushState(FSM.Instance.statePopUpError, TransitionType.PopUp);
                }

            }
        }

        public void showBanner()
        {
            var bannerSize = IronSourceBannerSize.BANNER;
            var bannerPosition = IronSourceBannerPosition.BOTTOM;
            SSAgent.Instance.showBanner(bannerSize, bannerPosition, "DefaultBanner");
        }

        public void deleteBanner()
        {
            SSAgent.Instance.deleteBanner();
        }

        private void onVideoDone(bool _success)
        {
            LoadingPopUpPresenter.Instance.Close();
            if (_success)
            {
                GlobalGameEvent.OnWatchRewardedVideo(currentType, true);
                if (callback != null)
                {
                    callback();
                    skipTimer = false;
                    callback = null;
                }
            }
            else
            {
                GlobalGameEvent.OnWatchRewardedVideo(currentType, false);
                FSM.Instance.GoToClearState(FSM.Instance.statePopUpError, TransitionType.PopUp);
            }
        }

        private void onMoreGamesDone()
        {
        }

        private void onInterstitialClosed()
        {

        }
    }
}
