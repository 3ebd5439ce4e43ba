/*
 * Animates this object into a smaller, raised pose while FSM.Instance.isMenuSection is true, and
 * back to its normal pose when it is false.
 */
using DG.Tweening;
using UniRx;

namespace Belvovia {
    public class CharactersView : UnityEngine.MonoBehaviour {
        private CompositeDisposable disposables;
        private bool started;
        private Tween tweenMove;
        private Tween tweenScaleX;
        private Tween tweenScaleY;

        private void OnEnable() {
            disposables = new CompositeDisposable();
            // Start runs only once per object, so later enables call it here to subscribe again
            // into the new CompositeDisposable. OnDisable disposes that container, which ends both
            // subscriptions while the object is off.
            if (started) Start();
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
            // Running tweens are killed first, so an open and a close started close together do
            // not both drive the transform.
            if (tweenMove != null) tweenMove.Kill();
            if (tweenScaleX != null) tweenScaleX.Kill();
            if (tweenScaleY != null) tweenScaleY.Kill();
            // Opening moves to world y 2.7 in 0.3 s and scales to 0.48 in 0.5 s; closing returns
            // to y 0 and scale 1.
            tweenMove = transform.DOMoveY(2.7f, 0.3f);
            tweenScaleX = transform.DOScaleX(0.48f, 0.5f);
            tweenScaleY = transform.DOScaleY(0.48f, 0.5f);
        }

        private void CloseMenu() {
            if (tweenMove != null) tweenMove.Kill();
            if (tweenScaleX != null) tweenScaleX.Kill();
            if (tweenScaleY != null) tweenScaleY.Kill();
            tweenMove = transform.DOMoveY(0, 0.2f);
            tweenScaleX = transform.DOScaleX(1f, 0.5f);
            tweenScaleY = transform.DOScaleY(1f, 0.5f);
        }
    }
}
