/*
 * Shows the rate-us prompt until the player rates, tracked by a persisted flag under rateUsKey.
 * SummonRateUs opens the view and subscribes both buttons only when the flag is absent; otherwise
 * it saves the flag again. Rating plays a sound, opens the store page and saves the flag. It then
 * closes the view, disposes the subscriptions and reports a design button event. Choosing later
 * closes and disposes without saving, so the prompt can appear on the next summon. InitAwake must
 * run before SummonRateUs, because it creates the disposable container.
 */
using System;

//UnityEngine
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

//UniRx
using UniRx;

//I2 Localization
using I2.Loc;

//others
using ZenreTra.EventAPI;

namespace Belvovia.PopUp
{
    public class RateUsPresenter : MonoBehaviour, InitializerAwake
    {
        /// <summary>
        /// Created in InitAwake; SummonRateUs adds the button subscriptions to it.
        /// </summary>
        private CompositeDisposable disposables;

        //===Reference===
        public RateUsView view;

        //Audio
        public AudioClip ButtonClick;
        public AudioClip ButtonNo;

        //Player prefs
        private string rateUsKey = "player/rateus";

        //Singletone
        private static RateUsPresenter instance;
        public static RateUsPresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<RateUsPresenter>();
                return instance;
            }
        }

        public void InitAwake(Action callback)
        {
            disposables = new CompositeDisposable();
            view.Initialize();

            if (callback != null)
                callback();
        }

        public void SummonRateUs()
        {
            if (!Persistence.Exists(rateUsKey))
            {
                view.Open();

                view.RateUs.OnClickAsObservable().Subscribe(_ =>
                {
                    RateUs();

                })
                    .AddTo(disposables);

                view.laterButton.OnClickAsObservable().Subscribe(_ =>
                {
                    Later();
                })
                    .AddTo(disposables);
            }
            else
            {
                Save();
            }
        }

        public void RateUs()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
            Application.OpenURL(GlobalConfigurationData.StoreURL);

            // Saving the flag here keeps the prompt from opening again after the store page was
            // shown.
            Save();

            view.Close();

            // Disposing the subscriptions lets the next SummonRateUs subscribe fresh handlers.
            if (this.disposables.Count > 0)
            {
                this.disposables.Clear();
            }

            GlobalGameEvent.OnSendDesignButton(ButtonEvent.UIRateApp);
        }

        /// <summary>
        /// Later leaves the flag unsaved, so a later SummonRateUs opens the prompt again.
        /// </summary>
        private void Later()
        {
            SoundEffect.Instance.PlaySound(ButtonNo);
            view.Close();

            if (this.disposables.Count > 0)
            {
                this.disposables.Clear();
            }
        }

        public void Save()
        {
            Persistence.SaveToString(true, rateUsKey);
        }
    }
}
