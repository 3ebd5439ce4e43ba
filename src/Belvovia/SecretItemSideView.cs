/*
 * One secret item tile in the encyclopedia. Pressing its icon hides the encyclopedia's hidden-item
 * view, finds the item by id and hands it to SecretItemSidePresenter.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Belvovia
{
    public class SecretItemSideView : MonoBehaviour
    {
        public Image Icon;
        public Image Cover;

        public Button iconButton;
        public CompositeDisposable disposable;

        public string id;

        private void Awake()
        {
            disposable = new CompositeDisposable();
        }

        /// <summary>
        /// Open and Close must alternate: each Open adds a new click subscription, and only Close's
        /// Clear disposes them.
        /// </summary>
        public void Open()
        {
            iconButton.OnClickAsObservable().Subscribe(_ =>
            {
                OpenProfile();
            }).AddTo(disposable);

            gameObject.SetActive(true);
        }

        public void Close()
        {
            disposable.Clear();
            gameObject.SetActive(false);
        }

        public void OpenProfile()
        {
            // Array.Find returns the first item whose G2U_ID equals id, or the type's default when
            // none matches. That value is passed to the side presenter unchanged.
            var secretItem = Array.Find(Database.SecretItems.ToArray(), w => w.G2U_ID == id);

            EncyclopediaPanelPresenter.Instance.HiddenItemView.gameObject.SetActive(false);
            EncyclopediaPanelPresenter.Instance.view.previousBtn.gameObject.SetActive(false);
            // Hides the list and its back button, then slides the hidden-item view to x = 829 over
            // 0.3 s.
            EncyclopediaPanelPresenter.Instance.HiddenItemView.GetComponent<RectTransform>().DOAnchorPosX(829f, 0.3f);

            SecretItemSidePresenter.Instance.Open(secretItem);
        }
    }
}
