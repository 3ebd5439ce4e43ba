/*
 * Drives one show's row in the TV show list. It switches among four panels (unlocked, locked,
 * evolving progress, launching) as the show's status changes. Open fills the localized captions
 * and subscribes to show.status. For each status, ChangeView sets which panel is visible, then
 * ChangeObserver drops the previous status's subscriptions and binds new ones to the show's
 * reactive values. Subscriptions go into three collections on the show (status, state, evolve),
 * which Close empties and OnDestroy triggers. Masking and Unmask fade an overlay in and out for a
 * tutorial step and then hand control back to the show table state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using UniRx;

namespace Belvovia
{
	public class ShowItemView : MonoBehaviour
	{
		/// <summary>
		/// Set by TVShowTableView.AddView. Every subscription below reads from it, so it has to be
		/// assigned before Open runs.
		/// </summary>
		public Show show;
		
		#region TEXTS declaration
		/// <summary>
		/// 收益
		/// </summary>
		public Text earnTitleText;
		/// <summary>
		/// 解锁下一季
		/// </summary>
		public Text unlockedNextSeasonTitle;
		/// <summary>
		/// 下一季预告
		/// </summary>
		public Text progressNextSeasonInfoTitle;
		/// <summary>
		/// 下一季即将推出
		/// </summary>
		public Text launchingNextSeasonTitle;
		/// <summary>
		/// 收益
		/// </summary>
		public Text lockedEarnTitle;
		/// <summary>
		/// 解锁电视剧
		/// </summary>
		public Text lockedUnlockBtnTitle;
		/// <summary>
		/// 升级
		/// </summary>
		public Text upgradeBtnTitle;
		/// <summary>
		/// 看视频
		/// </summary>
		public Text progressSkipAdsTitle;
		#endregion
		
		[Header ("-----------------unlocked----------------")]
		public GameObject unlocked;
		public GameObject ShowCutEffect;
		public Image iconImg_unlocked;
		public Text nameTxt_unlocked;
		public Text levelTxt_unlocked;
		public Text earnsTxt_unlocked;
		public Text upgradeCostTxt_unlocked;
		public Text nextSeasonCostText_unlocked;
		public Text seasonText_unlocked;
		public Image progressBar_unlocked;
		public RectTransform progressLine_unlocked;
		public Text progressTimeTxt_unlocked;
		public Text unlockPerkText;
		public Text unlocklocalizeText;
		public Button upgradeBtn_unlocked;
		public Button nextSeasonBtn_unlocked;
		public HoldButton holdUpgradeBtn_unlocked;
		public Button toProfileBtn_unlocked;
		public Text nextLevelTxt_unlocked;
		public Animator ShowAcceleration;
		public Animator UnlockAnim;
		[Header ("------------------locked-----------------")]
		public GameObject locked;
		public Image iconImg_locked;
		public Text nameTxt_locked;
		public Text unlockCostTxt_locked;
		public Text earnsTxt_locked;
		public Button unlockBtn_locked;
		[Header ("------------------progress-----------------")]
		public GameObject progress;
		public Image iconImg_progress;
		public Text levelTxt_progress;
		public Text seasonTxtFrom_progress;
		public Text seasonTxtTo_progress;
		public Text progressTimeTxt_progress;
		public Text nameTxt_progress;
		public Text skipAdsTxt;
		public Text skipGemTxt;
		public RectTransform progressLine_progress;
		public RectTransform progressBar_progress;
		public Button skipAdsBtn;
		public Button skipGemBtn;
		[Header ("------------------launching-----------------")]
		public GameObject launching;
		public Image iconImg_Launching;
		public Text seasonTxt_launching;
		public Text nameTxt_launching;
		public Text levelTxt_launching;
		public Button finishBtn;
		[Header ("------------------AudioClip-----------------")]
		public AudioClip ImportantClaim;
		#region TUTORIAL
		[Header ("------------------Tutorial-----------------")]
        public Image masking;
        public Transform barBackground;
        public Color[] defaultColor;
        #endregion
		
		#region State
		PlayerPersistence playerPersistence {
			get {
				return PlayerPersistence.Instance;
			}
		}
		#endregion
		bool tutorialMaterial;

		/// <summary>
		/// These hold the running tweens for the unlocked bar and its marker. They are kept so a
		/// new collect cycle, or a switch to EVOLVING, can kill them before starting new tweens or
		/// resetting the bar.
		/// </summary>
		Tween progressLineTween;
		Tween progressBarTween;
		
		#region MASKING for TUTORIAL
        /// <summary>
        /// Opens the row, then snaps the overlay to alpha 0 before activating it. The 0.133 s fade
        /// to 0.628 therefore starts from transparent rather than from whatever alpha the overlay
        /// last had.
        /// </summary>
        public void Masking()
        {
			tutorialMaterial = true;
			Open();
            masking.DOFade(0f, 0f);
			masking.gameObject.SetActive (true);
            masking.DOFade(0.628f, 0.133f);
			// Recolours both earnings texts white while the overlay is shown.
			earnTitleText.color = earnsTxt_unlocked.color = Color.white;
        }
		#endregion
		#region UNMASKING
        /// <summary>
        /// Fades the overlay out, and only when the fade completes hides it and the row's parent.
        /// The FSM switch below runs at once and does not wait for the fade.
        /// </summary>
        public void Unmask()
        {
            masking.DOFade(0f, 0.133f).OnComplete(()=>
            {
                masking.gameObject.SetActive (false);
				transform.parent.gameObject.SetActive(false);
            });
			// Pops the current Building state and pushes the state held in stateTVShowTable, both
			// as Building transitions.
			FSM.Instance.PopState(TransitionType.Building);
			FSM.Instance.PushState(FSM.Instance.stateTVShowTable, TransitionType.Building);
        }
		#endregion
		/// <summary>
		/// UniRx reactive properties emit their current value when subscribed, so the row is laid
		/// out at once and again on every later status change.
		/// </summary>
		public void Open()
		{
			lockedEarnTitle.text = earnTitleText.text = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOW_UNLOCKED_EARN");
			unlockedNextSeasonTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOW_UNLOCKED_NEXTSEASONBUTTONINFO");
			progressNextSeasonInfoTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOW_PROGRESS_NEXTSEASONINFO");
			launchingNextSeasonTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOW_LAUNCHING_NEXTSEASONFINISH");
			lockedUnlockBtnTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOW_LOCKED_UNLOCKBUTTONINFO");
			upgradeBtnTitle.text = LocalizationManager.GetTermTranslation("Extra/UPGRADE");
			progressSkipAdsTitle.text = LocalizationManager.GetTermTranslation("Extra/WATCH");
			// Visibility is switched first, then ChangeObserver rebinds the texts of the panel
			// that was just made active.
			show.status.Subscribe (status =>
			{
				ChangeView(status);
				ChangeObserver(status);
			}).AddTo (show.disposablesStatusView);
		}
		/// <summary>
		/// Empties the show's three subscription collections. It does nothing when show is null,
		/// for example if the row is destroyed before AddView assigned it.
		/// </summary>
		public void Close()
		{
			if (show != null) {
				if (show.disposablesStateView.Count > 0) {
					show.disposablesStateView.Clear ();
				}
				if (show.disposablesStatusView.Count > 0) {
					show.disposablesStatusView.Clear ();
				}
				if (show.disposablesEvolveView.Count > 0) {
					show.disposablesEvolveView.Clear ();
				}
			}
		}

		/// <summary>
		/// Clears the state and evolve collections before binding, so only the new status's
		/// observers stay attached. The status collection is left untouched because this method
		/// runs from inside that subscription.
		/// </summary>
		public void ChangeObserver(ShowStatus nextStatus)
		{
			if (show.disposablesStateView.Count > 0) {
				show.disposablesStateView.Clear ();
			}

			if (show.disposablesEvolveView.Count > 0) {
				show.disposablesEvolveView.Clear ();
			}
			unlocklocalizeText.text = LocalizationManager.GetTermTranslation("Extra/UNLOCK");
			switch (nextStatus) {
			case ShowStatus.EVOLVING:
				// Stops any running unlocked-bar tweens so they cannot overwrite the reset below.
				// Kill(false) stops a tween without jumping it to its end value.
				if (progressBarTween != null) {
					progressBarTween.Kill (false);
				}
				if (progressLineTween != null) {
					progressLineTween.Kill (false);
				}
				// Resets the unlocked bar to zero width and its marker to x = -271, the left end
				// used by the progress-bar formulas further down.
				progressBar_unlocked.rectTransform.sizeDelta = new Vector2 (0, progressBar_unlocked.rectTransform.sizeDelta.y);
				progressLine_unlocked.localPosition = new Vector2 (-271, progressLine_unlocked.localPosition.y);
				nameTxt_progress.text = show.name;
				iconImg_progress.sprite = show.icon;
				levelTxt_progress.text = show.level.Value.ToString ();
				// Shows the current season and the one being evolved into; for example, season 3
				// gives 3 and 4, each passed through the localized season format.
				seasonTxtFrom_progress.text = string.Format (LocalizationManager.GetTermTranslation ("UI/MENU_TVSHOWPROFILE_SEASON"), show.season.Value.ToString ());
				seasonTxtTo_progress.text = string.Format (LocalizationManager.GetTermTranslation ("UI/MENU_TVSHOWPROFILE_SEASON"), (show.season.Value + 1).ToString ());
				// Each evolving-progress tick redraws the bar against the value of
				// durationTimeEvolving read at that moment.
				show.durationProgressEvolving.Subscribe (progress =>
				{
					CalculateProgressBarEvolving(progress, show.durationTimeEvolving.Value);
				}).AddTo (show.disposablesStateView);
				break;
			case ShowStatus.FINISHEVOLVING:
				nameTxt_launching.text = show.name;
				levelTxt_launching.text = show.level.Value.ToString ();
				iconImg_Launching.sprite = show.icon;
				// The launching panel already displays the next season number, season + 1.
				seasonTxt_launching.text = string.Format (LocalizationManager.GetTermTranslation ("UI/MENU_TVSHOWPROFILE_SEASON"), (show.season.Value + 1).ToString ());
				break;
			case ShowStatus.UNLOCKED:
				// Two subscriptions keep the upgrade button's enabled state correct whichever side
				// changes. The first reacts to coin changes and reads the current price; the
				// second reacts to price changes and reads the current coin balance.
				playerPersistence.coin.Select(coin => coin >= show.upgradePrice.Value).Subscribe(isEnough =>
				{
					upgradeBtn_unlocked.interactable = isEnough;
				}).AddTo(show.disposablesStateView);
				show.upgradePrice.Select(coin => coin <= playerPersistence.coin.Value).Subscribe(isEnough =>
				{
					upgradeBtn_unlocked.interactable = isEnough;
				}).AddTo(show.disposablesStateView);
				show.level.Subscribe(level => 
				{ 
					levelTxt_unlocked.text = level.ToString(); 
				}).AddTo(show.disposablesStateView);
				show.yieldPerCollect.Subscribe(earns => 
				{
					earnsTxt_unlocked.text = Utility.ToAbbreviation(earns, false); 
					// Scales the earnings text to 1.5 in Y and back, over two yoyo loops of 0.1 s
					// each. On completion a zero-length tween sets the Y scale to exactly 1.
					earnsTxt_unlocked.transform.DOScaleY(1.5f, 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(()=>
					    {
						    earnsTxt_unlocked.transform.DOScaleY(1f, 0f);
					});
				}).AddTo(show.disposablesStateView);
				// Each new durationProgress value restarts the bar animation for the time left in
				// the collect cycle.
				show.durationProgress.Subscribe(progress => 
				{CalculateProgressBarNew(progress, show.collectTime);}).AddTo(show.disposablesStateView);
				show.season.Subscribe(sea => 
				{
					seasonText_unlocked.text = string.Format(LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_SEASON"), sea);
					seasonText_unlocked.transform.DOScaleY(1.5f, 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(()=>
					    {
						    seasonText_unlocked.transform.DOScaleY(1f, 0f);
					    });
				}).AddTo(show.disposablesStateView);
				// isEvolvable chooses between the upgrade and next-season buttons and rebinds the
				// cost text of whichever one is shown.
				show.isEvolvable.Subscribe(x => 
				{
					this.EvolveView(x);
					EvolveListen(x);
				}).AddTo(show.disposablesStateView);
				nameTxt_unlocked.text = show.name;
				iconImg_unlocked.sprite = show.icon;
                break;
			case ShowStatus.LOCKED:
				// In the locked panel the unlock button compares coins against upgradePrice, which
				// therefore serves as the unlock cost. The same price feeds the cost text below.
				playerPersistence.coin.Select(coin => coin >= show.upgradePrice.Value).Subscribe(isEnough =>
				{
					if (unlockBtn_locked != null) {
						unlockBtn_locked.interactable = isEnough;
					}
				}).AddTo(show.disposablesStateView);
				show.upgradePrice.Subscribe(price => 
				{
					unlockCostTxt_locked.text = Utility.ToAbbreviation(price, false); 
				}).AddTo(show.disposablesStateView);
				nameTxt_locked.text = show.name;
				iconImg_locked.sprite = show.icon;
                break;
			}
		}
		
		/// <summary>
		/// Each of the four listed status values leaves exactly one panel active. Any other
		/// ShowStatus value leaves visibility as it was.
		/// </summary>
		public void ChangeView(ShowStatus status)
		{
			switch(status)
			{
			case ShowStatus.UNLOCKED:
				unlocked.SetActive(true);
				launching.SetActive(false);
				progress.SetActive(false);
				locked.SetActive(false);
				break;
			case ShowStatus.LOCKED:
				unlocked.SetActive(false);
				launching.SetActive(false);
				progress.SetActive(false);
				locked.SetActive(true);
				break;
			case ShowStatus.EVOLVING:
				progress.SetActive(true);
				unlocked.SetActive(false);
				launching.SetActive(false);
				locked.SetActive(false);
				break;
			case ShowStatus.FINISHEVOLVING:
				progress.SetActive(false);
				launching.SetActive(true);
				unlocked.SetActive(false);
				locked.SetActive(false);
				break;
			}
		}

		/// <summary>
		/// When not evolvable, binds the upgrade cost text to upgradePrice in the evolve
		/// collection, which is cleared every time isEvolvable changes. When evolvable, writes the
		/// next-season cost once from EvolvePrice and binds the next-season button's enabled state
		/// to whether coins cover that cost. That coin subscription goes into the state collection,
		/// so it lasts until the status changes.
		/// </summary>
		private void EvolveListen(bool isEvolvable)
		{
			bool evolvable = true;
			if (show.disposablesEvolveView.Count > 0) {
				show.disposablesEvolveView.Clear ();
			}
			if (!isEvolvable) {
				show.upgradePrice.Subscribe (price => 
				{
					upgradeCostTxt_unlocked.text = Utility.ToAbbreviation(price, false); 
				}).AddTo (show.disposablesEvolveView);
			} else if (isEvolvable == evolvable) {
				playerPersistence.coin.Select(coin => coin >= show.EvolvePrice).Subscribe(isEnough =>
				{
					nextSeasonBtn_unlocked.interactable = isEnough;
				}).AddTo(show.disposablesStateView);
				nextSeasonCostText_unlocked.text = Utility.ToAbbreviation(show.EvolvePrice, false);
			}
		}

		/// <summary>
		/// Shows exactly one of the upgrade and next-season buttons, then fills the next-level
		/// caption. The caption is the level cap of milestone entry show.milestone, or the
		/// max-milestone text once milestone reaches Database.ShowMilestone.Count. For example,
		/// with 5 entries, milestone 4 shows entry 4's cap and milestone 5 shows the max text.
		/// </summary>
		public void EvolveView(bool isEvolvable)
		{
			bool evolvable = true;
			if (!isEvolvable) 
			{
				upgradeBtn_unlocked.gameObject.SetActive (true);
				nextSeasonBtn_unlocked.gameObject.SetActive (false);
			} else if (isEvolvable == evolvable) 
			{
				upgradeBtn_unlocked.gameObject.SetActive (false);
				nextSeasonBtn_unlocked.gameObject.SetActive (true);
			}
			if (show.milestone >= Database.ShowMilestone.Count) {
				nextLevelTxt_unlocked.text = LocalizationManager.GetTermTranslation("UI/MENU_TVSHOWPROFILE_MAXMILESTONE");
			} else {
				nextLevelTxt_unlocked.text = TVShowTablePresenter.Instance.showMilestoneModels[show.milestone].levelCap.ToString ();
			}
		}
		#region CALCULATE
		/// <summary>
		/// The fraction progress / time scales the bar from 0 to 440 wide and moves the marker from
		/// -271 to 163.2. For example, 30 s of 120 gives width 110, x = 434.2 × 0.25 − 271 =
		/// −162.45, and 90 s shown as remaining.
		/// </summary>
		public void CalculateProgressBarEvolving(double progress, double time)
		{
			progressBar_progress.sizeDelta = new Vector2 ((float)(progress / time) * 440f, progressBar_progress.sizeDelta.y);
			float _linePositionX = 434.2f * (float)(progress / time) - 271f;
			progressLine_progress.localPosition = new Vector2 (_linePositionX, progressLine_progress.localPosition.y);
			progressTimeTxt_progress.text = Utility.ToTime ((float)(time - progress));
		}
		/// <summary>
		/// Uses the same mapping on the unlocked panel, but with slope 434.3. Full progress
		/// therefore puts the marker at 163.3, the end point that CalculateProgressBarNew tweens
		/// to.
		/// </summary>
		public void CalculateProgressBar(double progress, double time)
		{
			progressBar_unlocked.rectTransform.sizeDelta = new Vector2 ((float)(progress / time) * 440f, progressBar_unlocked.rectTransform.sizeDelta.y);
			float _linePositionX = 434.3f * (float)(progress / time) - 271f;
			progressLine_unlocked.localPosition = new Vector2 (_linePositionX, progressLine_unlocked.localPosition.y);
			progressTimeTxt_unlocked.text = Utility.ToTime ((float)(time - progress));
		}

		/// <summary>
		/// Rather than placing the bar from the fraction, starts tweens that grow the bar to 440
		/// wide and slide the marker to 163.3 over the remaining seconds, so both arrive when the
		/// cycle ends. For example, progress 20 of collectTime 60 gives 40 s tweens starting from
		/// the bar's current size. When no time is left, the bar and marker snap back to the empty
		/// position instead.
		/// </summary>
		public void CalculateProgressBarNew(double progress, double time)
		{
			Single updatedTimer = (float)(time - progress);
			float diff = (float)(progress / time);
			if (updatedTimer <= 0f) {
				progressBar_unlocked.rectTransform.sizeDelta = new Vector2 (0, progressBar_unlocked.rectTransform.sizeDelta.y);
				progressLine_unlocked.localPosition = new Vector2 (-271, progressLine_unlocked.localPosition.y);
			} else {
				// Old tweens are killed first so two tweens never drive the same transform at
				// once.
				if (progressBarTween != null) {
					progressBarTween.Kill (false);
				}
				if (progressLineTween != null) {
					progressLineTween.Kill (false);
				}
				progressBarTween = progressBar_unlocked.rectTransform.DOSizeDelta (new Vector2 (440, progressBar_unlocked.rectTransform.sizeDelta.y), updatedTimer, false);
				progressLineTween = progressLine_unlocked.DOLocalMoveX (163.3f, updatedTimer, false);
			}

			progressTimeTxt_unlocked.text = Utility.ToTime (updatedTimer); 
		}
		#endregion
		/// <summary>
		/// Unity calls this when the row's object is destroyed, so the show's subscriptions are
		/// released through Close.
		/// </summary>
		void OnDestroy()
		{
			Close();
		}
	}

}
