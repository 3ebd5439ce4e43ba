/*
 * View of the cast selection screen. Open sets the localized titles, hides the next button and
 * records whether the tutorial hand is showing. ChangeCast pulses the "count/max" title and picks
 * the next button's glow animation. NextObject shows or hides the next button with a pulse and, in
 * tutorial mode, swaps it with the hand. AddView parents a CastItemView and links its Cast and
 * talent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
        using DG.Tweening;
    public class SelectCastView : SubMenuView
    {
        [Header("----Masking Tutorial----")]
        public Text tutorialTitleCast;
        [Header("----Select Cast Properties----")]
        public Transform itemViewList;

        public Text   lockedTitle;
        public Text   lockedRedirectTitle;
        public Text   lockedRedirectInfoTitle;
        public Button previousBtn;
        public Button nextBtn;
        public GameObject nextObject;
        public Animator glowingNextObject;
        public Text titleStudio;

        public Text titleCast;

        public GameObject redirectItemView;
        public Button     redirectBtn;

        public GameObject HandCast;
        /// <summary>
        /// Latched in Open from whether HandCast is active in the hierarchy; NextObject moves the
        /// hand only while this is true.
        /// </summary>
        [HideInInspector]
        public bool tutorial = true;

        public override void Initialize()
        {
            base.Initialize();
            
        }
        public override void Open()
        {
            base.Open();
            lockedTitle.text          = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_CAST_LOCKED_TITLE");
			lockedRedirectTitle.text  = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_CAST_LOCKED_REDIRECTBUTTONTITLE");
			lockedRedirectInfoTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_CAST_LOCKED_REDIRECTBUTTONINFO");

            titleStudio.text          = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_CAST_TITLESTUDIO"), (StudioPresenter.Instance.studioChosen.studioNumber + 1).ToString(), StudioPresenter.Instance.genreChosen.name.ToUpper());
            nextObject.SetActive(false);
            tutorial = HandCast.activeInHierarchy;
        }
        public override void Close()
        {
            base.Close();
        }

        public void OpenRedirect()
        {
            redirectItemView.SetActive(true);
        }
        public void CloseRedirect()
        {
            redirectItemView.SetActive(false);
        }

        /// <summary>
        /// For count 2 with maxCastChosen 2 the button plays the wave animation. For count 1 it
        /// stays on idle. For count 0 there is no pulse and only the title is rewritten.
        /// </summary>
        public void ChangeCast(int count, int maxCastChosen)
        {
            if(count > 0){
                // Scales to 1.5 over 0.2 seconds, and the two yoyo loops bring it back; OnComplete
                // then snaps the scale to exactly 1.
                titleCast.transform.DOScaleY(1.5f, 0.2f).SetLoops(2,LoopType.Yoyo).OnComplete(() =>
                {
                    titleCast.transform.DOScaleY(1, 0);
                });

                if(count < maxCastChosen )
                    {
                        glowingNextObject.Play("idle");
                    }
                    else
                    {
                        glowingNextObject.Play("button_wave_talent_select");
                    }
            }


            // The tutorial mask title always shows the same text as the counter title.
            tutorialTitleCast.text  = titleCast.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_CAST_TITLECAST"), count.ToString(), maxCastChosen.ToString());
        }

        public void NextObject(bool show)
        {
            // Shown after the first pick and hidden after the last, as Cast.Choose decides.
            nextObject.SetActive(show);
            if(tutorial){
                HandCast.SetActive(!show);
            }

            if(show){
                nextObject.transform.DOScaleY(1.5f, 0.1f).SetLoops(2,LoopType.Yoyo).OnComplete(() =>
                {
                    nextObject.transform.DOScaleY(1, 0);
                });
            }
        }

        public void AddView(CastItemView view, Cast cast, Talent talent)
        {
            // Passing false keeps the prefab's local layout values instead of its world position.
            view.transform.SetParent(itemViewList, false);
            view.cast                 = cast;
            view.talent               = talent;
        }
    }
}
