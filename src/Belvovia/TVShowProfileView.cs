/*
 * Fills a TV show profile panel from one Show. Open writes the localized section headings, and
 * ChangeShow fills in that show's name, icon, level, earnings, seasons, next level cap and perk
 * items. ChangeShow also subscribes to the show's duration progress so that CalculateProgressBar
 * redraws the bar and remaining time on every update. Those subscriptions are added to the show's
 * disposablesStatusTwoView, which Close clears.
 */
using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class TVShowProfileView : SubMenuView
    {
        public Text        titleText;
        public Text        levelTitle;
        public Text        nextSeasonTitle;
        public Text        incomeTitle;
        public Text        bonusTitle;
        
        public Text        showTitleTxt;
        public Text        levelTxt;
        public Text        earnsTxt;
        public Text        nextLevelTxt;
        public Text        seasonTxt;
        public Text        progressTimeTxt;
        public Text        nextSeasonTxt;
        public GameObject  HideProgress;
        public GameObject  ShowProgress;
        public Image       showImg;
        public Image       progressBarImg;
        public Button      previousBtn;

        /// <summary>
        /// The show last passed to ChangeShow; Close reads it to clear that show's view
        /// subscriptions.
        /// </summary>
        private Show       showScript;
        public  Transform  bonusGroup;
        public RectTransform   progressLine;

        private TVShowTablePresenter tvShowTablePresenter
        {
            get { return TVShowTablePresenter.Instance; }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Open()
        {
            base.Open();
            titleText.text    = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_TITLE");
            levelTitle.text   = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_LEVEL");
            nextSeasonTitle.text   = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_NEXTSEASON");
            incomeTitle.text  = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_INCOME");
            bonusTitle.text   = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_BONUSTITLE");
            
        }

        public override void Close()
        {
            base.Close();
            // Clearing drops the progress subscription added in ChangeShow, so it stops updating
            // this panel after closing.
            if (!showScript.disposablesStatusTwoView.IsDisposed)
            {
                showScript.disposablesStatusTwoView.Clear();
            }
        }

        public void ChangeShow(Show show)
        {
            showScript = show;
            showTitleTxt.text = show.name;
            showImg.sprite = Utility.GetIcon("TV Show Display" + "/" + show.model.G2U_ID);
            levelTxt.text = show.level.Value.ToString();
            earnsTxt.text = string.Format(Utility.ToAbbreviation(show.yieldPerCollect.Value, false));
            seasonTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_SEASON"),show.season.Value);
            // The next season label is the current season plus one, so season 3 shows 4.
            nextSeasonTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_SEASON"),show.season.Value+1);
            // The lambda reads show.collectTime on each call, so the total time is current
            // whenever progress changes.
            show.durationProgress.Subscribe(progress => { CalculateProgressBar(progress, show.collectTime); }).AddTo(show.disposablesStatusTwoView);

            // The progress group is shown only while the show is EVOLVING, and the alternative
            // group is shown in every other status.
            if (show.status.Value == ShowStatus.EVOLVING)
            {
                ShowProgress.SetActive(true);
                HideProgress.SetActive(false);
            }
            else
            {
                ShowProgress.SetActive(false);
                HideProgress.SetActive(true);
            }

            // A milestone above the milestone count means the show is at max level; otherwise the
            // level cap of the milestone at that index is shown.
            if (show.milestone > Database.ShowMilestone.Count)
            {
                nextLevelTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_MAXLEVEL");
            }
            else
            {
                nextLevelTxt.text = tvShowTablePresenter.showMilestoneModels[show.milestone].levelCap.ToString();
            }
            // This is the model's position in Database.TVShow minus one, so index 2 gives 1, and a
            // model that is not found gives -2.
            int presetMilestone = System.Array.FindIndex(Database.TVShow.ToArray(),w=>w.G2U_ID == show.model.G2U_ID)-1;

            // Each milestone is matched to the bonusGroup child at the same index.
            for (int i = 0; i < Database.ShowMilestone.Count; i++)
            {
                bonusGroup.GetChild(i).GetComponent<ShowPerkItemView>().Initialize(show, i, presetMilestone);
            }
        }

        public void CalculateProgressBar(double progress, double time)
        {
            // Width is the progress fraction of 228 units while the height is kept, so progress 30
            // of time 120 gives 57.
            progressBarImg.rectTransform.sizeDelta = new Vector2((float)(progress / time) * 228, progressBarImg.rectTransform.sizeDelta.y);
            // The marker moves from x 230.2 at zero progress to 454 at full, reaching 286.15 at a
            // quarter.
            float progressLinePosition = 223.8F * (float)(progress / time) + 230.2F;
            progressLine.anchoredPosition = new Vector2(progressLinePosition, progressLine.anchoredPosition.y);
            // Shows the time remaining, so progress 30 of 120 displays 90.
            progressTimeTxt.text          = Utility.ToTime((float)(time - progress));
        }
    }
}
