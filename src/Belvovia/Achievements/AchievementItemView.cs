/*
 * Holds the widgets of one achievement row and draws its texts, icon, progress bar and completed
 * or incomplete state. Achievement drives it through Progress, ClaimBtn, Notification and the
 * circle and fillCircle arrays, which are indexed by tier. Gem animations are passed to the
 * presenter's shared view, with the claim button as the start point.
 */
using UnityEngine;
using UnityEngine.UI;
using Belvovia;
using I2.Loc;
using Belvovia.Bonus;
using System;



namespace Belvovia.Achievements {
	public class AchievementItemView : MonoBehaviour {

        public Transform[] Gem;
        public Achievement achievement;
		private BonusPresenter bonus {get {return BonusPresenter.Instance;}}
		private AchievementPresenter achievePres { get {return AchievementPresenter.Instance;} }

		public GameObject[] completeAchievement;
		public GameObject[] IncompleteAchievement;

		public Animator[] circle;
		public GameObject[] fillCircle;

		public Image BarImage;
		public Image BarLine;
		public Image achievementIcon;
		public GameObject Tick;
		public GameObject Notification;
		public Button ClaimBtn;
		public Text RewardTxt;
		public Text progressTxt;
		public Text achievementInfoTxt;
		public Text achievementTitleTxt;
        public Text completeTxt;


		/// <summary>
		/// Texts and icon are looked up by the model id. The tick replaces the claim button only
		/// when the achievement is complete and nothing is left to claim.
		/// </summary>
		public void Open(){
			achievementInfoTxt.text = LocalizationManager.GetTermTranslation ("Achievement Info/" + achievement.model.G2U_ID);
			achievementTitleTxt.text = LocalizationManager.GetTermTranslation ("Achievement Name/" + achievement.model.G2U_ID);	
			achievementIcon.sprite = Utility.GetIcon ("Icon/Achievement/" + achievement.model.G2U_ID);
			Tick.SetActive (false);
			CheckAchievementUI(achievement.complete.Value);
			if (achievement.complete.Value && !achievement.claim.Value) {
				Tick.SetActive (true);
                ClaimBtn.gameObject.SetActive(false);
			}
		}

        /// <summary>
        /// The two object groups are always toggled opposite to each other.
        /// </summary>
        public void CheckAchievementUI(bool complete){

			for (int i = 0; i < completeAchievement.Length; i++) {
				completeAchievement[i].SetActive (complete);
			}

			for (int i = 0; i < IncompleteAchievement.Length; i++) {
				IncompleteAchievement [i].SetActive (!complete);
			}
		}

        /// <summary>
        /// For example, with current 30 and total 50 the ratio is 0.6, so the line sits at x 245.76
        /// and the bar is 248.94 wide. The ratio is capped at 1, which also catches infinity when
        /// total is 0 and current is positive.
        /// </summary>
        public void Progress(double current, double total){
			string _curr = current.ToAbbreviation(false);
			string _total = total.ToAbbreviation(false);
			progressTxt.text = _curr + "/" + _total;
            float importanceValue = (float)(current/total);
            if (importanceValue >= 1) { importanceValue = 1; }
			BarLine.rectTransform.anchoredPosition = new Vector2 (importanceValue * 409.6f, BarLine.rectTransform.anchoredPosition.y);
			BarImage.rectTransform.sizeDelta = new Vector2 (importanceValue * 414.9f, BarImage.rectTransform.sizeDelta.y);
		}

        public void AnimateGem(double amount, string id) {
			achievePres.view.AnimateGem (amount, ClaimBtn.transform, id);
		}

	}
}
