/*
 * State-machine state that shows one TV show's profile. It reacts only to Building transitions:
 * entry opens the view for a show and wires the back button to pop the state, and exit closes the
 * view and drops that wiring.
 */
using System;
using UnityEngine;
using UniRx;

namespace Belvovia
{
    public class TVShowProfilePresenter : MonoBehaviour, Bedivere.FSM.IBFSMState, InitializerAwake
    {
        public TVShowProfileView view;

        private Show show;

        /// <summary>
        /// Created fresh in OnEnable and disposed in OnDisable; OnExit only clears it, so it serves
        /// the next entry.
        /// </summary>
        private CompositeDisposable disposables;

        FSM FSM
        {
            get
            {
                return FSM.Instance;
            }
        }

        public AudioClip ButtonClick;

        /// <summary>
        /// Prepares the view once during awake-phase initialization, then reports back through
        /// callback.
        /// </summary>
        public void InitAwake(Action callback)
        {
            view.Initialize();

            if (callback != null)
                callback();

        }

        void OnEnable()
        {
            disposables = new CompositeDisposable();
        }

        void OnDisable()
        {
            if (!disposables.IsDisposed)
            {
                disposables.Dispose();
            }
        }

        public void OnEnter(Bedivere.FSM.IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Building)
            {
                // Null customData keeps the previously shown show, while data that is not a Show
                // sets it to null.
                if (customData != null)
                    show = customData as Show;

                view.Open();
                view.ChangeShow(show);
                // Each entry adds one back-button subscription, which OnExit removes.
                view.previousBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    SoundEffect.Instance.PlaySound(ButtonClick);
                    FSM.PopState(TransitionType.Building);
                }).AddTo(disposables);
            }
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Building)
            {
                view.Close();
                if (disposables.Count > 0)
                {
                    disposables.Clear();
                }
            }
        }

        private static TVShowProfilePresenter instance;
        public static TVShowProfilePresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = GameObject.FindObjectOfType<TVShowProfilePresenter>();
                }

                return instance;
            }
        }
    }
}
