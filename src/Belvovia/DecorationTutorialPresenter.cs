/*
 * Runs the decoration tutorial only while its saved key is absent. When it runs, it reports the
 * tutorial as started, opens the view's text with the caller's callback, and saves the key at
 * once. It then wires the skip and level-up buttons. Finish closes the view, hides the finish
 * hand, reports completion and disposes the button subscriptions.
 */
using UnityEngine;
using System;
using UniRx;
using Belvovia.PopUp;

namespace Belvovia
{
    public class DecorationTutorialPresenter : MonoBehaviour
    {
        public DecorationTutorialView view;
        public CompositeDisposable disposable = new CompositeDisposable();

        public void DecorTutorial(Action callback)
        {
            if (!Persistence.Exists(DirectorPopUpPresenter.Instance.tutorialDecorKey))
            {
                GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Decoration, false);
                // Drops any handlers left from an earlier run before the new button subscriptions
                // are added.
                disposable.Clear();

                view.openText("tutorial_38", callback);
                // The key is saved as soon as the text opens, not in Finish, so a started tutorial
                // is not offered again.
                SaveTutorial(DirectorPopUpPresenter.Instance.tutorialDecorKey);

                view.skipTextBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    view.skipText();
                }).AddTo(disposable);

                view.levelUpBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    Finish();
                }).AddTo(disposable);
            }
        }

        public void Finish()
        {
            view.Finish();
            view.handFinish.SetActive(false);
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Decoration, true);
            // Finish may be reached more than once; disposal runs only the first time.
            if (!disposable.IsDisposed)
                disposable.Dispose();
        }

        void SaveTutorial(string key)
        {
            Persistence.SaveToString<bool>(true, key);
        }
    }
}
