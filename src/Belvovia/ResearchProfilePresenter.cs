/*
 * Runs the research profile submenu as an FSM state that acts only on additive transitions.
 * OnEnter takes the booster passed as custom data, opens and fills the view, and subscribes the
 * back button to pop the state. OnExit closes the view and clears that subscription, so repeated
 * visits do not stack click handlers.
 */
using Bedivere.FSM;
using Belvovia;
using I2.Loc;
using System;
using UniRx;
using UnityEngine;

namespace Belvovia
{
    /// <summary>
    /// Presenter pada Research Profile menu.
    /// </summary>
    public class ResearchProfilePresenter : MonoBehaviour, IBFSMState, InitializerAwake
    {
        public ResearchProfileView view;

        private static ResearchProfilePresenter instance;

        BoosterModel booster;
        
        /// <summary>
        /// Created on enable and disposed on disable. OnExit uses Clear instead, which disposes the
        /// subscriptions but keeps the container usable.
        /// </summary>
        private CompositeDisposable disposables;

        public AudioClip ButtonClick;

        public static ResearchProfilePresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<ResearchProfilePresenter>();
                }
                return instance;
            }
        }

        FSM FSM
        {
            get
            {
                return Belvovia.FSM.Instance;
            }
        }

        public void InitAwake(System.Action callback)
        {
            view.Initialize();
            
            if (callback != null)
            {
                callback.Invoke();
            }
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

        public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Additive)
            {
                if(customData != null)
                {
                    // A null customData keeps the booster shown last time; data of another type
                    // casts to null.
                    booster =customData as BoosterModel;
                }
                view.Open();
                view.ChangeShow(booster);
                view.previousBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    // Going back pops this state with a Building transition and plays the click
                    // sound.
                    FSM.PopState(TransitionType.Building, null);
                    SoundEffect.Instance.PlaySound(ButtonClick);
                }).AddTo(disposables);
            }
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Additive)
            {
                view.Close();
                if (disposables.Count > 0)
                {
                    disposables.Clear();
                }
            }
        }
    }
}
