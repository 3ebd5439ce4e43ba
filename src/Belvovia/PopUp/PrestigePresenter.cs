/*
 * Runs the prestige confirmation popup as a large FSM popup state. OnEnter opens the shared
 * prestige chrome, writes the current director level into the view and subscribes the prestige and
 * later buttons. OnExit disposes those subscriptions and hides the view. Confirming locks every TV
 * show, sets the game status to PRESTIGE and records the director level as prominenceLevel. It
 * then pops the state and starts the prominence effect; choosing later only pops the state.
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

//Firstpass
using Bedivere.FSM;
using Bedivere.DelayedFunction;

//others
using ZenreTra.EventAPI;

namespace Belvovia.PopUp
{
    public class PrestigePresenter : PopUpLargePresenter, InitializerAwake
    {
        //===Reference===
        public PrestigeView view;

        public AudioClip PrestigeConfirm;
        public AudioClip ButtonClick;
        public AudioClip ButtonNo;

        /// <summary>
        /// Director level captured on confirmation; PrestigePopUpView.Open shows it as the level
        /// reached.
        /// </summary>
        public int prominenceLevel;

        //Singletone
        private static PrestigePresenter instance;
        public static PrestigePresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<PrestigePresenter>();
                return instance;
            }
        }

        public void InitAwake(Action callback)
        {
            view.Initialize();

            if (callback != null)
                callback();
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);

            defaultThings.OpenPrestige();

            // Replaces the localized placeholder that PrestigeView.Initialize put in this text.
            view.prestigeAtTxt.text = PlayerPersistence.Instance.directorLevel.Value.ToString();

            view.Open();
            view.prestigeBtn.OnClickAsObservable().Subscribe(_ =>
            {
                OnPrestige();
            })
               .AddTo(disposables);

            view.laterBtn.OnClickAsObservable().Subscribe(_ =>
            {
                Later();
            })
                .AddTo(disposables);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);

            // Disposing here keeps a later OnEnter from subscribing the buttons twice.
            if (this.disposables.Count > 0)
            {
                this.disposables.Clear();
            }

            view.Close();
        }

        private void OnPrestige()
        {
            // Every show is set back to locked before the status changes to PRESTIGE.
            foreach (var item in TVShowTablePresenter.Instance.shows)
            {
                item.status.Value = ShowStatus.LOCKED;
            }

            PlayerPersistence.Instance.gameStatus = GameStatus.PRESTIGE;
            SoundEffect.Instance.PlaySound(PrestigeConfirm);

            // Stored before the state is popped; the reward popup's view reads it from this field.
            prominenceLevel = PlayerPersistence.Instance.directorLevel.Value;

            FSM.Instance.PopState(TransitionType.PopUp, null);
            PrestigeEffect.Instance.ProminenceEffect();
        }

        private void Later()
        {
            SoundEffect.Instance.PlaySound(ButtonNo);
            FSM.Instance.PopState(TransitionType.PopUp, null);
        }

        private void Share()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
        }
    }
}
