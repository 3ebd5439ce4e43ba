/*
 * Shrinks and lifts the environment while FSM.Instance.isMenuSection is true and restores it when
 * it is false. Each enable also turns on every object listed in objectNeedsToBeActivated.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;

namespace Belvovia {
    public class EnvironmentView : MonoBehaviour {
        private CompositeDisposable disposables;
        private bool started;
        private Tween tweenMove;
        private Tween tweenScaleX;
        private Tween tweenScaleY;

        public Transform myTransform;

        public GameObject[] objectNeedsToBeActivated;

        private void OnEnable() {
            disposables = new CompositeDisposable();
            // Start runs once per object, so later enables call it here to rebuild the
            // subscriptions in the fresh CompositeDisposable that replaces the one OnDisable
            // disposed.
            if (started) Start();

            for (int i = 0; i < objectNeedsToBeActivated.Length; i++) {
                objectNeedsToBeActivated[i].SetActive(true);
            }
        }

        private void OnDisable() {
            if (!disposables.IsDisposed) disposables.Dispose();
        }

        private void Start() {
            started = true;
            FSM.Instance.isMenuSection
                .Where(x => x == true)
                .Subscribe(_ => OpenMenu())
                .AddTo(disposables);

            FSM.Instance.isMenuSection
                .Where(x => x == false)
                .Subscribe(_ => CloseMenu())
                .AddTo(disposables);
        }

        private void OpenMenu() {
            // Killing the previous tweens stops an earlier open or close from still moving or
            // scaling the same transform.
            if (tweenMove != null) tweenMove.Kill();
            if (tweenScaleX != null) tweenScaleX.Kill();
            if (tweenScaleY != null) tweenScaleY.Kill();
            tweenMove = myTransform.DOMoveY(2.7f, 0.3f);
            // Opening scales myTransform to 0.24 over 0.5 s; CloseMenu brings it back to 0.52.
            tweenScaleX = myTransform.DOScaleX(0.24f, 0.5f);
            tweenScaleY = myTransform.DOScaleY(0.24f, 0.5f);
        }

        private void CloseMenu() {
            if (tweenMove != null) tweenMove.Kill();
            if (tweenScaleX != null) tweenScaleX.Kill();
            if (tweenScaleY != null) tweenScaleY.Kill();
            tweenMove = transform.DOMoveY(0, 0.2f);
            tweenScaleX = myTransform.DOScaleX(0.52f, 0.5f);
            tweenScaleY = myTransform.DOScaleY(0.52f, 0.5f);
        }
    }
}
