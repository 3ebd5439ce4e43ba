/*
 * Fills the credits panel with localized texts and icons chosen by array index, then slides it in
 * and out. Initialize must run first because it creates the disposable that Open and Close use.
 * Open subscribes the back button into it and Close clears it, so each open and close pair leaves
 * no button subscription behind.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

namespace Belvovia
{
    public class CreditPanelView : MonoBehaviour
    {
        public CompositeDisposable disposable;
        public Text titleText;
        public Text specialThanksText;
        public Button previous;
        public RectTransform myRectTrans;
        public Text[] nameText;
        public Text[] jobText;
        public Text[] Description;
        public Image[] icon;

        private DG.Tweening.Tween tween;

        public void Initialize()
        {
            disposable = new CompositeDisposable();

            gameObject.SetActive(false);

            titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_CREDITS_TITLE");
            specialThanksText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_CREDITS_SPECIALTHANKS");

            // The term key ends in the array index: nameText[0] reads "..._NAME_0". The inspector
            // order of each array must therefore match the term numbering, and the same applies to
            // jobs, descriptions and icon paths.
            for(var i = 0; i < nameText.Length; i++)
            {
                nameText[i].text = I2.Loc.LocalizationManager.GetTermTranslation("Credits/SIDEPANEL_CREDITS_NAME_" + i);
            }

            for(var i = 0; i < jobText.Length; i++)
            {
                jobText[i].text = I2.Loc.LocalizationManager.GetTermTranslation("Credits/SIDEPANEL_CREDITS_JOB_" + i);
            }

            for(var i = 0; i < Description.Length; i++)
            {
                Description[i].text = I2.Loc.LocalizationManager.GetTermTranslation("Credits/SIDEPANEL_CREDITS_DESCRIPTION_" + i);
            }

            for(var i = 0; i < icon.Length; i++)
            {
                icon[i].sprite = Utility.GetIcon("Icon/Credits/IconCredits_" + i);
            }
        }

        public void Open()
        {
            previous.OnClickAsObservable().Subscribe(_ =>
            {
                Close();
            })
            .AddTo(disposable);

            // Killing the previous tween stops an unfinished close from deactivating the panel
            // after it has been reopened.
            if(tween != null)
                tween.Kill();
            tween = myRectTrans.DOAnchorPosX(-440, 0.3f);
            gameObject.SetActive(true);
        }

        public void Close()
        {
            // Clear disposes the current subscriptions but leaves the composite usable for the
            // next Open, which Dispose would not.
            disposable.Clear();

            if(tween != null)
                tween.Kill();
            // Slides back out to x = 440 and deactivates the panel only when the slide completes.
            tween = myRectTrans.DOAnchorPosX(440, 0.3f).OnComplete(UnactiveMenu);
        }

        void UnactiveMenu()
        {
            gameObject.SetActive(false);
        }
    }
}
