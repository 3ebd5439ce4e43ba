/*
 * Slides a round offline-income button up or down with the menu section, and opens the
 * offline-coin popup when the button is pressed. InitAwake first hides the view and wires the
 * claim button. It then subscribes to FSM.Instance.isMenuSection: true starts OpenMenu and false
 * starts CloseMenu, and both subscriptions end when this object is disabled. The two moves share
 * one tween field, so only the latest move runs. Pressing the claim button hides the view and
 * pushes the offline-coin popup state, with this presenter as custom data.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Belvovia
{
    public class CircleOfflinePresenter : MonoBehaviour, InitializerAwake
    {
        public CircleOfflineView view;
        StudioPresenter studioPresenter
        {
            get
            {
                return StudioPresenter.Instance;
            }
        }

        FSM FSM
        {
            get
            {
                return FSM.Instance;
            }
        }

        /// <summary>
        /// Holds the current move tween. It is killed before a new one starts, so an open and a
        /// close never run against each other.
        /// </summary>
        DG.Tweening.Tween tween;
        #region
        private static CircleOfflinePresenter instance;

        public static CircleOfflinePresenter Instance
        {
            get
            {
                // Finds the scene instance on first access. Unity's overloaded bool check also
                // treats a destroyed instance as missing.
                if (!instance)
                {
                    instance = FindObjectOfType<CircleOfflinePresenter>();
                }
                return instance;
            }
        }
        #endregion

        public void InitAwake(Action callback)
        {
            view.Initialize();
            Initialize();
            FSM.Instance.isMenuSection
                            .TakeUntilDisable(gameObject)
                           .Where(x => x == true)
                           .Subscribe(_ => OpenMenu());

            FSM.Instance.isMenuSection
                     .TakeUntilDisable(gameObject)
                    .Where(x => x == false)
                    .Subscribe(_ => CloseMenu());
            if (callback != null)
            {
                callback();
            }
        }

        void OpenMenu()
        {
            if (tween != null) tween.Kill();
            // Slides to local Y 500 over 0.3 seconds; CloseMenu slides it back to 0.
            tween = transform.DOLocalMoveY(500, 0.3f);
        }

        void CloseMenu()
        {
            if (tween != null) tween.Kill();
            tween = transform.DOLocalMoveY(0f, 0.3f);
        }

        public void Initialize()
        {
            // This subscription belongs to the view's CompositeDisposable, not to this object's
            // enabled state.
            this.view.ClaimButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    OpenOfflinePopUp();
                })
                .AddTo(view.disposable);
        }

        void OpenOfflinePopUp()
        {
            view.Close();
            FSM.PushState(FSM.statePopUpOfflineCoin, TransitionType.PopUp, this);
        }
    }
}
