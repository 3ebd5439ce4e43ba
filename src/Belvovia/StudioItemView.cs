/*
 * Drives one studio card in the studio menu, swapping between start, progress, finish and
 * ad-locked panels as studio.status changes. Open writes the localized labels and subscribes to
 * status; a UniRx reactive property pushes its current value on subscribe, so the matching panel
 * appears at once. Each status change first switches panels, then drops the previous state
 * subscriptions and, for PROGRESS only, binds the icon, cast images and progress bar. Close
 * disposes both subscription groups held on the studio.
 */
using System;
using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
	public class StudioItemView : MonoBehaviour
	{
		public Studio studio;
		public GameObject start;
		public GameObject progress;
		public GameObject finish;
		public GameObject lockedAds;
        public GameObject lockedLevel;

        public Text makeAMovieTitleText;
        public Text finishMovieTitleText;
        public Text lockedAdsStudioInfo;
        public Text progressSkipAdsTitle;
        public Text lockedAdsSkipAdsTitle;

		public Image iconImg_progress;
		public Image iconImg_finish;
		public Text featuringLength;
        public Text titleTxt_start;
		public Text titleTxt_progress;
		public Text titleTxt_lockedAds;
		public Text progressTimeTxt_progress;
		public Text lockedLevelTxt_lockedLevel;
		public Text unlockStudioCost;

        public Text studioTutorialBonus;

        public Text[] studioNumber;
		public Image[] featuringImg_progress;
		public Image progressBar_progress;
		public Image progressLine;
        public int maxCastChosen = 1;

        public Text lockedTextTitle;

        public Text watchAdsBtnTitleText;
        public Text watchAdsBtnInfoText;
        public Text unlockPermanentBtnText;

        public Image[] starProgress;

		public Button makeAMovieBtn_start;
		public Button finishBtn_finish;
		public Button unlockBtn_lockedAds;
		public Button unlockPermanent;

        public Color[] colorText;

        [Header("Skip Variable")]
        public Button skipAdBtn_progress;
        public Button skipGemBtn_progress;

        public Text gemSkipText;
        public Text adSkipText;

        public GameObject Handskip;

        private string tutorialKey = "tutorial/skipmovie";

        public void Open()
		{
            titleTxt_progress.text = titleTxt_lockedAds.text = titleTxt_start.text = LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_START_STUDIOTITLE");
			lockedAdsStudioInfo.text = lockedTextTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_LOCKEDLEVEL_STUDIOINFO");
            watchAdsBtnInfoText.text = LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_LOCKEDADS_SKIPADSINFO");
            watchAdsBtnTitleText.text = LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_LOCKEDADS_SKIPADSTITLE");
            unlockPermanentBtnText.text = LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_LOCKED_UNLOCKPERMANENT");
            makeAMovieTitleText.text = LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_START_STUDIOINFO");
            finishMovieTitleText.text = LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_FINISH_TEXT");
            progressSkipAdsTitle.text = LocalizationManager.GetTermTranslation("Extra/WATCH");
            lockedAdsSkipAdsTitle.text = LocalizationManager.GetTermTranslation("Extra/WATCH");

            for (int i = 0; i < studioNumber.Length; i++)
            {
                // Labels show the 1-based studio number, so index 0 reads "1"; colorText needs an
                // entry for every studio index.
                studioNumber[i].text = (studio.studioNumber + 1).ToString();
                studioNumber[i].color = colorText[studio.studioNumber];
            }
            if (studio.tutorialBonus > 0)
            {
                WriteStudioTutorialBonus();
            }
            else
            {
                studioTutorialBonus.text = string.Empty;
            }

            // The status subscription lives in disposablesStatusView, apart from the per-state
            // group, so ChangeObserver can clear state bindings without ending it.
            studio.status.Subscribe(status =>
			{
				ChangeView(status);
				ChangeObserver(status);
			}).AddTo(studio.disposablesStatusView);

            WriteFeaturingLength();
		}

        public void WriteFeaturingLength()
        {
			// The chosen count always starts at 0, and the maximum counts unlocked cast slots, so
			// a studio with two unlocked slots shows "(0/2)".
			featuringLength.text = "(0/" + CheckMaxChosen().ToString() + ")";
		}

        public void WriteStudioTutorialBonus()
        {
            studioTutorialBonus.text = string.Format(LocalizationManager.GetTermTranslation("UI/MENU_STUDIO_START_TUTORIALBONUS"), studio.tutorialBonus);
        }

		/// <summary>
		/// Clear disposes each held subscription and leaves the groups usable for the next Open.
		/// </summary>
		public void Close()
		{
			if (studio.disposablesStateView != null && studio.disposablesStateView.Count > 0)
				studio.disposablesStateView.Clear();
			
			if (studio.disposablesStatusView != null && studio.disposablesStatusView.Count > 0)
				studio.disposablesStatusView.Clear();
		}

		/// <summary>
		/// Counts the unlocked slots among the three per studio in UnlockPersistence.UnlockSlot,
		/// and also stores the count in maxCastChosen.
		/// </summary>
		public int CheckMaxChosen()
		{
            maxCastChosen = 0;
            for (int i = 0; i < 3; i++)
			{
				if (UnlockPersistence.UnlockSlot[studio.studioNumber, i])
				{
                    maxCastChosen++;
				}
			}

			return maxCastChosen;
		}

		public void ChangeObserver(StudioStatus nextStatus)
		{
			// Bindings from the previous state are disposed first, so no earlier state
			// subscription keeps writing into this card.
			if (studio.disposablesStateView.Count > 0)
				studio.disposablesStateView.Clear();

			// Only PROGRESS adds live bindings; the other listed statuses add none.
			switch (nextStatus)
			{
				case StudioStatus.START:
					break;
				case StudioStatus.PROGRESS:

					studio.icon.Subscribe(icon =>
					{
						iconImg_progress.sprite = icon;
					}).AddTo(studio.disposablesStateView);

					studio.featuring.Subscribe(featuring =>
					{
						ChangeFeaturing(featuring);
					}).AddTo(studio.disposablesStateView);

					studio.durationProgress.Subscribe(progress =>
					{
						CalculateProgressBar(progress, studio.durationTime.Value);
					}).AddTo(studio.disposablesStateView);

					break;
				case StudioStatus.FINISH:
					break;
				case StudioStatus.LOCKED_ADS:
					break;
			}
		}

		public void ChangeView(StudioStatus status)
		{
			// Shows one panel and hides the other four; a status not listed here changes nothing.
			switch (status)
			{
				case StudioStatus.START:
                    CheckActiveView(start, new GameObject[] { progress, finish, lockedAds, lockedLevel});
					break;
				case StudioStatus.PROGRESS:
                    CheckActiveView(progress, new GameObject[] { start, finish, lockedAds, lockedLevel});
					break;
				case StudioStatus.FINISH:
                    CheckActiveView(finish, new GameObject[] {start, progress, lockedAds, lockedLevel});
					break;
				case StudioStatus.LOCKED_ADS:
                    CheckActiveView(lockedAds, new GameObject[] { start, progress, finish, lockedLevel});
					break;
			}
		}

		private void CheckActiveView(GameObject activeView, GameObject[] unactiveView)
		{
			activeView.SetActive(true);

			// The finish icon is bound in every state, and its subscription is held in
			// disposablesStateView.
			studio.icon.Subscribe(icon =>
            {
                iconImg_finish.sprite = icon;
            }).AddTo(studio.disposablesStateView);

			for (int i = 0; i < unactiveView.Length; i++)
            {
				unactiveView[i].SetActive(false);
            }
		}

		/// <summary>
		/// Bar width grows from 0 to 439.7 as progress reaches time, and the marker moves from x =
		/// -271 to 164.1. For progress 30 of time 60 the ratio is 0.5, which gives a width of
		/// 219.85, a marker x of -53.45, and 30 remaining seconds passed to Utility.ToTime.
		/// </summary>
		public void CalculateProgressBar(float progress, float time)
		{
            progressBar_progress.rectTransform.sizeDelta = new Vector2(progress / time * 439.7f, 9f);

            float endPointX = 435.1f * (progress / time) - 271f;

            progressLine.rectTransform.anchoredPosition = new Vector2(endPointX, progressLine.rectTransform.anchoredPosition.y);
			progressTimeTxt_progress.text = Utility.ToTime(time - progress);
		}

		public void ChangeFeaturing(Talent[] featuring)
		{
			// Fills up to three cast images in order and hides unused ones. With two talents,
			// slots 0 and 1 are shown and slot 2 is hidden; talents past the third are not shown.
			for (int i = 0; i <= 2; i++)
			{
				if (i < featuring.Length)
				{
					featuringImg_progress[i].sprite = featuring[i].icon.Value;
					featuringImg_progress[i].gameObject.SetActive(true);
				}
				else
				{
					featuringImg_progress[i].gameObject.SetActive(false);
				}
			}
		}

        void OnDestroy()
        {

        }
    }
}
