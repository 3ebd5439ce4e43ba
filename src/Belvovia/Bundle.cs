/*
 * Runs a time-limited bundle offer. Initialize loads from Persistence whether the bundle was
 * bought and how far its expiry countdown has run, then adds each TimeManager tick's seconds to
 * expiryProgress until it reaches expiryTime. At that point Expired hides the circle button and
 * stops listening to ticks. The finish moment is stored as server time plus the remaining seconds,
 * so progress can be rebuilt in a later session. InitAwake must run before Initialize, because
 * Initialize uses the disposable and circle view set up there.
 */
using System;
using UnityEngine;
using UniRx;
using I2.Loc;
using DG.Tweening;

namespace Belvovia
{
    public class Bundle : MonoBehaviour, InitializerAwake
    {
        public BundleCircleView circleView;
        CloudSavePersistence cloudSave;

        /// <summary>
        /// Same key that CloudLogin writes the server time to at startup, so LoadTime reads
        /// whichever time was saved last.
        /// </summary>
        string CurrentTimeKey = "player/currentTime";
        string bundleBoughtKey;
        string expiryProgressKey;
        string finishExpiryKey;

        DateTime CurrentTime;
        /// <summary>
        /// Length of the countdown in seconds, copied from the model's timeDiscount in Initialize.
        /// </summary>
        public float expiryTime;

        public BoolReactiveProperty bought = new BoolReactiveProperty();
        /// <summary>
        /// Seconds of the countdown already used. It is saved on every change and compared against
        /// expiryTime.
        /// </summary>
        public FloatReactiveProperty expiryProgress = new FloatReactiveProperty();

        CompositeDisposable disposable;

        public BundleModel model;
        public bool expired;

        /// <summary>
        /// Set only when Initialize found the bundle unbought and started the countdown.
        /// BundleItemView hides the store entry while this is false.
        /// </summary>
        public bool init = false;

        Tween tween;

        public void InitAwake(System.Action callback)
        {
            expired = false;
            disposable = new CompositeDisposable();
            cloudSave = MonoBehaviourSingleton<CloudSavePersistence>.Instance;
            circleView.Initialize();

            // These two subscriptions end through TakeUntilDisable, not through disposable, so
            // Initialize's Clear leaves them running.
            FSM.Instance.isMenuSection.TakeUntilDisable(gameObject).Where(x => x == true).Subscribe(_ =>
            {
                OpenMenu();
            });
            FSM.Instance.isMenuSection.TakeUntilDisable(gameObject).Where(x => x == false).Subscribe(_ =>
            {
                CloseMenu();
            });

            if (callback != null)
                callback();
        }
        void OpenMenu()
        {
            // Kills the running slide first so an open and a close issued in quick succession do
            // not fight over the same transform.
            if (tween != null)
                tween.Kill();
            tween = circleView.transform.parent.DOLocalMoveY(500f, 0.3f);
        }
        void CloseMenu()
        {
            if (tween != null)
                tween.Kill();
            tween = circleView.transform.parent.DOLocalMoveY(0, 0.3f);
        }

        void OnDisable()
        {
            if (disposable != null && !disposable.IsDisposed)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Safe to call again for another model. It clears earlier subscriptions and removes
        /// Progressing before adding anything, so ticks are never counted twice.
        /// </summary>
        public void Initialize(BundleModel bundle)
        {
            bundleBoughtKey = "bundle/" + bundle.G2U_ID + "/bought";
            expiryProgressKey = "bundle/" + bundle.G2U_ID + "/expiryprogress";
            finishExpiryKey = "bundle/" + bundle.G2U_ID + "/finishexpiry";

            model = bundle;
            disposable.Clear();
            TimeManager.onTickE -= Progressing;

            if (Persistence.Exists(bundleBoughtKey))
            {
                bought.Value = Utility.ObjectConversion<bool>(Persistence.LoadObject(bundleBoughtKey));
                SaveBundleBought();

                if (bought.Value)
                {
                    SaveBundleBought();
                }
            }
            else
            {
                bought.Value = false;
            }

            if (!bought.Value)
            {
                // A ReactiveProperty emits its current value on subscribe, so this writes false at
                // once and writes again whenever BuyBundle sets it.
                bought.Subscribe(_ => { SaveBundleBought(); }).AddTo(disposable);

                expiryTime = bundle.timeDiscount;
                circleView.Claim.OnClickAsObservable().Subscribe(_ =>
                {
                    OpenPopUp();
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("BUTTON:BUNDLE:BUNDLE_CIRCLE");
                }).AddTo(disposable);

                // LoadTime adds Progressing to the tick event, so it must stay after the Clear and
                // the unsubscribe above.
                LoadTime();
                init = true;
            }
        }

        public void OpenPopUp()
        {
            // Which Database entry goes to the popup depends only on the expired flag.
            if (expired)
            {
                model = Database.Bundle[0];
            }
            else
            {
                model = Database.Bundle[1];
            }

            FSM.Instance.PushState(FSM.Instance.statePopUpBundle, TransitionType.PopUp, this);
        }

        /// <summary>
        /// The save of bought happens through the subscription made in Initialize. Unsubscribing
        /// from ticks stops the countdown for good.
        /// </summary>
        public void BuyBundle()
        {
            bought.Value = true;
            TimeManager.onTickE -= Progressing;
            circleView.Close();
            StoreTablePresenter.Instance.view.OpenBundle();
        }

        void LoadTime()
        {
            // Both saved times are needed. Example: expiryTime 3600 and a finish time 1200 seconds
            // after the saved current time give progress 3600 - 1200 = 2400. A finish time at or
            // before the current time gives the full 3600.
            if (Persistence.Exists(CurrentTimeKey) && Persistence.Exists(finishExpiryKey))
            {
                CurrentTime = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(CurrentTimeKey));
                var difference = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(finishExpiryKey));

                if (DateTime.Compare(CurrentTime, difference) >= 0)
                {
                    expiryProgress.Value = expiryTime;
                }
                else
                {
                    var timeDifference = difference - CurrentTime;
                    expiryProgress.Value = expiryTime - (float)timeDifference.TotalSeconds;
                }
            }
            else
            {
                // Without saved times it falls back to the stored progress, or 0, then asks the
                // server for the time to record a finish time.
                if (Persistence.Exists(expiryProgressKey))
                {
                    expiryProgress.Value = Utility.ObjectConversion<float>(Persistence.LoadObject(expiryProgressKey));
                }
                else
                {
                    expiryProgress.Value = 0;
                }

                SaveFinishExpiry();
            }

            // Subscribing saves the loaded value at once and then saves again on every tick.
            expiryProgress.Subscribe(_ =>
            {
                SaveExpiryProgress();
            }).AddTo(disposable);

            TimeManager.onTickE += Progressing;
        }

        void Progressing(float deltaTime)
        {
            // Progress can overshoot expiryTime by up to one tick's delta before CheckIfExpired
            // reacts.
            expiryProgress.Value += deltaTime;
            CheckIfExpired();
        }

        void CheckIfExpired()
        {
            if (expiryProgress.Value >= expiryTime)
            {
                Expired();
            }
            else
            {
                // Checking activeInHierarchy first keeps the circle's animation loop from being
                // started again on every tick.
                if (!expired && !bought.Value && !circleView.gameObject.activeInHierarchy)
                    circleView.Open();
            }
        }

        void Expired()
        {
            expired = true;
            if (circleView.gameObject.activeInHierarchy)
            {
                circleView.Close();
            }
            TimeManager.onTickE -= Progressing;
        }

        void SaveExpiryProgress()
        {
            Persistence.SaveToString(expiryProgress.Value, expiryProgressKey);
        }

        void SaveBundleBought()
        {
            Persistence.SaveToString(bought.Value, bundleBoughtKey);
        }

        public void SaveFinishExpiry()
        {
            MonoBehaviourSingleton<TimeManager>.Instance.getServerTime(saveFinishExpiry);
        }

        /// <summary>
        /// On failure nothing is stored, so the next LoadTime takes the fallback branch again.
        /// Example: progress 600 of 3600 stores a finish time 3000 seconds after the server time.
        /// </summary>
        void saveFinishExpiry(bool success, DateTime? timeTemp)
        {
            if (success)
            {
                CurrentTime = timeTemp.Value;
                Persistence.SaveToString(CurrentTime, CurrentTimeKey);
                Persistence.SaveToString(timeTemp.Value.AddSeconds(expiryTime - expiryProgress.Value), finishExpiryKey);
            }
        }
    }
}
