/*
 * Runs the compensation popup state. On entering, it closes the loading popup, opens the small
 * backdrop and the view, and subscribes OkayButton. The OK handler plays a click sound and pops
 * the FSM state. The resulting OnExit disposes the subscription and closes the view.
 */
using Syralia.FSM;
using Belvovia;
using Belvovia.PopUp;
using UniRx;
using UnityEngine;

namespace Belvovia.PopUp
{
    public class CompensationPopupPresenter : PopUpSmallPresenter
    {
        public CompensationPopupView view;

        public AudioClip ButtonClick;

        private static CompensationPopupPresenter instance;
        /// <summary>
        /// The presenter is found lazily and searched for again after the cached object is
        /// destroyed; the result is null if no presenter is in the scene.
        /// </summary>
        public static CompensationPopupPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(CompensationPopupPresenter)) as CompensationPopupPresenter;
                }
                return instance;
            }
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);
            LoadingPopUpPresenter.Instance.Close();
            defaultThings.Open();
            view.Open();

            // The subscription goes into disposables so that OnExit can remove it; otherwise each
            // new entry would add another handler.
            view.OkayButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    Close();
                }).AddTo(disposables);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
            view.Close();
        }

        /// <summary>
        /// Pops back to the previous state instead of going to a fixed one.
        /// </summary>
        public void Close()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
            FSM.Instance.PopState(TransitionType.PopUp);
        }
    }
}
