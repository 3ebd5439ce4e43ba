/*
 * Confirmation screen shown before production starts. Open fills the localized titles with the
 * chosen studio's 1-based number and the chosen genre's name in upper case. It also computes the
 * production time from the player's director level. Initialize maps three child objects into the
 * featuring slot array, and AddView reparents a featuring entry and assigns its data.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Belvovia
{
    public class MakingMovieView : SubMenuView
    {
        public Transform itemViewList;

        public Button         previousBtn;
        public Button         nextBtn;
        public Text           titleStudio;
        public Text           titleGenre;
        public Text           titleProduction;
        public Text           productionTimeTxt;
        public Text           titleStartButtonInfo;
        public Text           titleFeaturing;
        [HideInInspector]
        public FeaturingItemView[] itemView = new FeaturingItemView[3];

        StudioPresenter studioPresenter
        {
            get { return StudioPresenter.Instance; }
        }
        public override void Initialize()
        {
            base.Initialize();
            // Slot order is not child order: slot 0 is the second child, slot 1 the first and slot
            // 2 the third. itemViewList needs at least three children.
            itemView[0] = itemViewList.GetChild(1).GetComponent<FeaturingItemView>();
            itemView[1] = itemViewList.GetChild(0).GetComponent<FeaturingItemView>();
            itemView[2] = itemViewList.GetChild(2).GetComponent<FeaturingItemView>();
        }
        public override void Open()
        {
            base.Open();
            titleStudio.text          = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_MAKINGMOVIE_TITLESTUDIO"), (studioPresenter.studioChosen.studioNumber + 1).ToString());
            titleGenre.text           = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_MAKINGMOVIE_TITLEGENRE"), studioPresenter.genreChosen.name.ToUpper());
            titleProduction.text      = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_MAKINGMOVIE_TITLEPRODUCTION");
            titleStartButtonInfo.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_MAKINGMOVIE_STARTBUTTON_INFO");
            titleFeaturing.text       = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_MAKINGMOVIE_TITLEFEATURING");
            // duration = base × multiplier^(directorLevel − 1). For example, base 60, multiplier
            // 1.5 and level 3 give 60 × 2.25 = 135.
            var duration = Database.MovieDuration[0].duration * (float)System.Math.Pow(Database.MovieDuration[0].durationMultiplier, PlayerPersistence.Instance.directorLevel.Value - 1);
            // The result is capped, so with maxDuration 120 the 135 from the example becomes 120.
            if (duration >= Database.MovieDuration[0].maxDuration)
            {
                duration = Database.MovieDuration[0].maxDuration;
            }
            productionTimeTxt.text = Utility.ToTime(duration);
        }
        public override void Close()
        {
            base.Close();
        }
        public void AddView(FeaturingItemView view, Featuring featuring, Talent talent = null)
        {
            // SetParent without a second argument keeps the world position, unlike
            // SelectCastView.AddView, which passes false.
            view.transform.SetParent(itemViewList);
            view.featuring                = featuring;
            view.talent                   = talent;
        }
    }
}
