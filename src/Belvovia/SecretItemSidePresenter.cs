/*
 * Shows the detail card for one secret item and returns to the encyclopedia when its back button
 * is pressed. Start wires that button and hides the view. Open forwards a model to the view, and
 * Close hides the view and calls the encyclopedia presenter's OpenHiddenItem.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class SecretItemSidePresenter: MonoBehaviour
    {
        CompositeDisposable disposable;

        public SecretItemSideProfileView view;

        public EncyclopediaPanelPresenter panelPres;

        private static SecretItemSidePresenter instance;

        public AudioClip ButtonClick;

        private void Start()
        {
            disposable = new CompositeDisposable();

            view.PrevButton.OnClickAsObservable().Subscribe(_ =>
            {
                SoundEffect.Instance.PlaySound(ButtonClick);
                Close();
            }).AddTo(disposable);

            view.Initialize();
        }

        public void Open(SecretMovieModel model)
        {
            view.Open(model);
        }

        public void Close()
        {
            view.Close();
            panelPres.OpenHiddenItem();
        }

        public static SecretItemSidePresenter Instance
        {
            get
            {
                // Performs a lazy scene lookup, repeated if the cached object was destroyed; the
                // result is null when none exists.
                if (!instance)
                {
                    instance = FindObjectOfType<SecretItemSidePresenter>();
                }

                return instance;
            }
        }
    }
}
