/*
 * Displays one talent slot as a Unity UI card and keeps it in step with the talent's reactive
 * properties. Open subscribes to talent.status, and each status value drives two calls: ChangeView
 * switches which panel is visible, and ChangeObserver clears the talent's state and evolve
 * subscriptions and binds the ones the new status needs. In the hired state, the isEvolvable flag
 * then swaps the stat training buttons for the evolve button through EvolveView and EvolveListen.
 * Subscriptions are stored in three disposable collections owned by the talent, and Close, which
 * OnDestroy also calls, clears all three. The tutorial methods reorder siblings and fade mask
 * images so that one control at a time stands out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using DG.Tweening;
using I2.Loc;
using UniRx;
using System;
using Parse;

namespace Belvovia
{
	public class TalentItemView : MonoBehaviour {
		public Talent talent;
		public Text IncomeTitleText;
		public Text evoTitleText;

		public Text physicalBtnTitle;
		public Text charismaBtnTitle;
		public Text actingBtnTitle;
		public Text hireBtnTitle;
		public Text progressWatchBtnTitle;

		[Header("------------------Hired------------------")]
		public GameObject hired;
		public GameObject hiredButtons;
		public GameObject level;
		public GameObject handPhy;
		public GameObject handCha;
		public GameObject handAct;

		public Image iconImg_hired;
		public Button toProfileBtn_hired;
		public Text nameTxt_hired;
		public Text clasTxt_hired;
		public Text incomeTxt_hired;
		public Text levelTxt_hired;
		public Text nextLevelTxt_hired;
		public Text leveluplocalization;
		public Text trainEffectText;

		public Text physicalTxt_hired;
		public Text charismaTxt_hired;
		public Text actingTxt_hired;

		public Text costTxt_hired;
		public Button physicalBtn_hired;
		public Button charismaBtn_hired;
		public Button actingBtn_hired;

		public RectTransform physicalBar_hired;
		public RectTransform charismaBar_hired;
		public RectTransform actingBar_hired;
		public RectTransform neutralLeft_hired;
		public RectTransform neutralRight_hired;

		public HoldButton holdPhysicalBtn_hired;
		public HoldButton holdCharismaBtn_hired;
		public HoldButton holdActingBtn_hired;

		public LayoutElement physicalLayout_hired;
		public LayoutElement charismaLayout_hired;
		public LayoutElement actingLayout_hired;

		public Animator levelUpEffect;
		public Animator trainEffect;

		[Header("------------------Empty------------------")]
		public GameObject empty;
		public Text hireCostTxt_empty;
		public Button hireBtn_empty;
		public GameObject handHire;

		[Header("------------------Used-------------------")]
		public GameObject used;
		public Text usedTxt_used;
		public Button usedButton;

		[Header("-----------------Evolve------------------")]
		public GameObject evolveButtons;
		[Header("-----------------Evolve------------------")]
		public GameObject handEvolve;
		public Text evolveCostTxt_evolve;
		public Text evolveButtonTxt;
		public Button evolveBtn_evolve;

		[Header("---------------Evolving-----------------")]
		public GameObject Evolving;
		public Image iconImage_evolving;
		public RectTransform barLine;
		public RectTransform barProgress;
		public Button skipGem;
		public Button skipAds;
		public Text progressingText;
		public Text skipAdsText;
		public Text skipGemText;
		public Text nameTxt_evolving;
		public Text tierTxt_EvolvingTo;
		public Text tierTxt_EvolvingFrom;
		public Text onProgressTxt;

		[Header("---------------Launching-----------------")]
		public GameObject Launching;
		[Header("---------------Launching-----------------")]
		public GameObject handFinishEvolve;
		public Image iconImage_launching;
		public Text nameTxt_launching;
		public Text tierTxt_launching;
		public Text FinishLaunchingTxt;
		public Button finishEvolve;

		[Header("---------------Tutorial (only on tutorial masking panel)-----------------")]
		public Image maskingButton;
		public Image maskingIncome;
		public Image transparentMaskButton;
		public Transform CostParent;
		public Transform EvoBackground;
		public Color defaultColor;
		/// <summary>
		/// The tutorial hand pointers are hidden once these keys exist in Persistence.
		/// </summary>
		private string startTutorialKey="tutorial/evolvestart";
		private string finishEvoTutorialKey="tutorial/evolvefinish";

		/// <summary>
		/// Reads the singleton on every access, so the view always sees the current player coin
		/// stream.
		/// </summary>
		private PlayerPersistence playerPersistence {
			get { return PlayerPersistence.Instance; }
		}

		#region TUTORIAL
		public void MaskingButtons() {
			// The mask's parent goes to the end of its own parent's child list, so it draws over
			// its earlier siblings. The alpha is then snapped to 0 and faded up to 0.682 over
			// 0.133 seconds.
			maskingButton.transform.parent.SetAsLastSibling();
			maskingButton.gameObject.SetActive(true);
			maskingButton.DOFade(0f, 0f);
			maskingButton.DOFade(0.682f, 0.133f);
		}
		public void MaskingEachButton() {
			Timing.RunCoroutine(maskingeachbutton());
		}
		/// <summary>
		/// Spotlights the three stat buttons in turn, one second apart. Each step moves the mask,
		/// then the button, then the cost group to the end of their parent lists, so the button and
		/// its cost are drawn after the mask.
		/// </summary>
		private IEnumerator<float> maskingeachbutton() {
			maskingButton.transform.SetAsLastSibling();
			physicalBtn_hired.transform.SetAsLastSibling();
			CostParent.SetAsLastSibling();
			maskingButton.transform.parent.DOScale(new Vector3(1,1,1),0.133f);
			yield return Timing.WaitForSeconds(1f);
			maskingButton.transform.SetAsLastSibling();
			charismaBtn_hired.transform.SetAsLastSibling();
			CostParent.SetAsLastSibling();
			yield return Timing.WaitForSeconds(1f);
			maskingButton.transform.SetAsLastSibling();
			actingBtn_hired.transform.SetAsLastSibling();
			CostParent.SetAsLastSibling();
		}
		public void MaskingEvo(){
			// The same sibling trick puts the evolve background, next level text and evo title
			// after the income mask. The mask starts fully transparent and fades in from the
			// coroutine.
			maskingIncome.transform.SetAsLastSibling();
			EvoBackground.SetAsLastSibling();
			nextLevelTxt_hired.transform.SetAsLastSibling();
			evoTitleText.transform.SetAsLastSibling();
			maskingIncome.DOFade(0f,0f);
			maskingIncome.gameObject.SetActive(true);	
			Timing.RunCoroutine(maskingevo());
		}
		private IEnumerator<float> maskingevo(){
			// The parent is raised only after the button mask has finished fading out, so the two
			// masks don't show together.
			maskingButton.DOFade(0f,0.133f).OnComplete(delegate {
				maskingIncome.transform.parent.SetAsLastSibling();
			});
			yield return Timing.WaitForSeconds(0.5f);
			maskingIncome.DOFade(0.682f,0.133f);
			// White text stays readable on top of the darkened mask. MaskingCost restores
			// defaultColor.
			evoTitleText.color = Color.white;
		}
		public void MaskingCost(){
			// Undoes the evo spotlight. Once the income mask has faded, the button mask and cost
			// group are raised again, and the coroutine fades the button mask back in after half a
			// second.
			evoTitleText.color = defaultColor;
			evoTitleText.transform.DOScale(new Vector3(1,1,1),0.133f);
			EvoBackground.DOScale(new Vector3(1,1,1),0.133f);
			nextLevelTxt_hired.transform.DOScale(new Vector3(1,1,1),0.133f);
			maskingIncome.DOFade(0f,0.133f).OnComplete(delegate {
				maskingButton.transform.parent.SetAsLastSibling();
				maskingButton.transform.SetAsLastSibling();
				CostParent.SetAsLastSibling();
			});

			Timing.RunCoroutine(maskingcost());
		}
		private IEnumerator<float> maskingcost() {
			yield return Timing.WaitForSeconds(0.5f);
			maskingButton.DOFade(0.682f,0.133f);			
		}
		public void MaskingIncome(){
			// Same pattern as MaskingEvo, but it spotlights the income value and its title.
			maskingIncome.transform.SetAsLastSibling();
			incomeTxt_hired.transform.SetAsLastSibling();
			IncomeTitleText.transform.SetAsLastSibling();
			maskingIncome.DOFade(0f,0f);
			Timing.RunCoroutine(maskingincome());
		}
		private IEnumerator<float> maskingincome() {
			maskingButton.DOFade(0f,0.133f).OnComplete(delegate {
				maskingIncome.transform.parent.SetAsLastSibling();
			});
			yield return Timing.WaitForSeconds(0.5f);
			maskingIncome.DOFade(0.682f,0.133f);
			incomeTxt_hired.color = IncomeTitleText.color = Color.white;
		}
		#endregion

		public void CloseAnim(){
			// Ends the tutorial panel. This view's parent is hidden only after the mask fade
			// completes, and the FSM pops the current state and pushes the talent table state with
			// a Building transition.
			incomeTxt_hired.color = IncomeTitleText.color = defaultColor;
			maskingIncome.DOFade(0f,0.133f).OnComplete(delegate {
				this.transform.parent.gameObject.SetActive(false);
			});	
			FSM.Instance.PopState(TransitionType.Building, null);
			FSM.Instance.PushState(FSM.Instance.stateTalentTable, TransitionType.Building, null);
		}

		public void Open() {
			// A UniRx ReactiveProperty emits its current value on subscribe, so the view is built
			// at once for the present status. This subscription lives in disposablesStatusView,
			// which ChangeObserver never clears, so it lasts until Close.
			talent.status.Subscribe(status => {	
				ChangeView(status);
				ChangeObserver(status);
			}).AddTo(talent.disposablesStatusView);
			// Resets both effect animators to their Idle state so no earlier level-up or training
			// animation shows on open.
			levelUpEffect.gameObject.SetActive(true);
			levelUpEffect.Play("Idle");
			trainEffect.Play("Idle");

			neutralLeft_hired.gameObject.SetActive(false);
			neutralRight_hired.gameObject.SetActive(false);
			physicalLayout_hired.gameObject.SetActive(false);
			charismaLayout_hired.gameObject.SetActive(false);
			actingLayout_hired.gameObject.SetActive(false);
			// Uses totalBarWidth and totalBarHeight, which stay 0 until CalculateTotalSizeBar has
			// been called.
			CalculateBar();

			IncomeTitleText.text = LocalizationManager.GetTermTranslation("UI/MENU_ACADEMY_HIRED_INCOME");
			evoTitleText.text = LocalizationManager.GetTermTranslation("UI/MENU_ACADEMY_HIRED_EVO");
			physicalBtnTitle.text = LocalizationManager.GetTermTranslation("Extra/PHYSICAL");
			charismaBtnTitle.text = LocalizationManager.GetTermTranslation("Extra/CHARISMA");
			actingBtnTitle.text = LocalizationManager.GetTermTranslation("Extra/ACTING");
			hireBtnTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_ACADEMY_EMPTY_BUTTON");
			progressWatchBtnTitle.text = LocalizationManager.GetTermTranslation("Extra/WATCH");

		}
		public void Close() {
			// Only this method guards against a null talent. Open and ChangeObserver read talent
			// directly.
			if (talent != null) {
				if (talent.disposablesStateView.Count > 0) {
					talent.disposablesStateView.Clear();
				}
				if (talent.disposablesStatusView.Count > 0) {
					talent.disposablesStatusView.Clear();
				}
				if (talent.disposablesEvolveView.Count > 0) {
					talent.disposablesEvolveView.Clear();		
				}
			}
		}
		/// <summary>
		/// Toggles only the panel containers. In the hired case it leaves used, hiredButtons and
		/// evolveButtons alone, because the studio and isEvolvable subscriptions set up in
		/// ChangeObserver decide those.
		/// </summary>
		public void ChangeView(TalentStatus status) {
			switch (status) {
				/*==================Hired=================*/
				case TalentStatus.HIRED:
					hired.SetActive(true);
					empty.SetActive(false);
					level.SetActive(true);
					Evolving.SetActive(false);
					Launching.SetActive(false);
					break;
				/*==================Empty=================*/
				case TalentStatus.EMPTY:
					hired.SetActive(false);
					empty.SetActive(true);
					used.SetActive(false);
					hiredButtons.SetActive(false);
					evolveButtons.SetActive(false);
					level.SetActive(false);
					Evolving.SetActive(false);
					Launching.SetActive(false);
					break;
				case TalentStatus.EVOLVING:
					Evolving.SetActive(true);
					evolveButtons.SetActive(false);
					hired.SetActive(false);
					hiredButtons.SetActive(false);
					evolveButtons.SetActive(false);
					empty.SetActive(false);
					level.SetActive(true);
					Launching.SetActive(false);
					break;
				case TalentStatus.FINISHEVOLVING:
					Evolving.SetActive(false);
					evolveButtons.SetActive(false);
					Launching.SetActive(true);
					// The finish-evolve hand shows until the finish tutorial key has been stored.
					if (!Persistence.Exists(finishEvoTutorialKey)) {
						handFinishEvolve.SetActive(true);
					} else {
						handFinishEvolve.SetActive(false);
					}
					hired.SetActive(false);
					empty.SetActive(false);
					level.SetActive(true);
					break;
			}
		}
		/// <summary>
		/// Clearing both collections first disposes every binding from the previous status, so no
		/// earlier subscription keeps writing to panels that are now hidden.
		/// </summary>
		public void ChangeObserver(TalentStatus nextStatus) {
			if (talent.disposablesStateView.Count > 0) {
				talent.disposablesStateView.Clear();
			}
			if (talent.disposablesEvolveView.Count > 0) {
				talent.disposablesEvolveView.Clear();
			}
			leveluplocalization.text = LocalizationManager.GetTermTranslation("Extra/UP");
			switch (nextStatus) {
				/*==================Evolving=================*/
				case TalentStatus.EVOLVING:
					nameTxt_evolving.text = talent.name.Value;
					iconImage_evolving.sprite = talent.icon.Value;
						// The milestone is looked up at the index equal to the number of perks the
						// talent already has. If that milestone is EVO, or leftOverEvolve is set,
						// both tiers are shown, so tier 2 reads as tier 2 to tier 3. Otherwise a
						// training label replaces the tier step.
						if (Database.TalentMilestone [talent.perkModelList.Count].perkTypes == PerkType.EVO || talent.leftOverEvolve) {
							tierTxt_EvolvingTo.gameObject.SetActive (true);
							tierTxt_EvolvingFrom.text = string.Format (LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_FINISHEVO_TIER"), talent.tier.Value.ToString ());
							tierTxt_EvolvingTo.text = string.Format (LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_FINISHEVO_TIER"), (talent.tier.Value + 1).ToString ());
							onProgressTxt.text = LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_EVOLUTION_ONPROGRESS");
						} else {
							tierTxt_EvolvingTo.gameObject.SetActive (false);
							tierTxt_EvolvingFrom.text = LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_TRAINING");
							onProgressTxt.text = LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_EVOLUTION_TRAININGONPROGRESS");
						}
					// Redraws the countdown bar each time durationProgress changes, measured
					// against the current durationTime value.
					talent.durationProgress.Subscribe(progress => {CalculateProgressBar(progress, talent.durationTime.Value);}).AddTo(talent.disposablesStateView);
					levelTxt_hired.text = talent.level.ToString();
					break;
					/*=================Launching=================*/
				case TalentStatus.FINISHEVOLVING:
					nameTxt_launching.text = talent.name.Value;
					iconImage_launching.sprite = talent.icon.Value;
						// The same milestone test as in EVOLVING. On evolve it shows the tier
						// being reached (tier + 1). On training it keeps the current tier.
						if (Database.TalentMilestone [talent.perkModelList.Count].perkTypes == PerkType.EVO || talent.leftOverEvolve) {
							tierTxt_launching.gameObject.SetActive (true);
							tierTxt_launching.text = string.Format (LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_FINISHEVO_TIER"), (talent.tier.Value + 1).ToString ());
							FinishLaunchingTxt.text = LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_LAUNCHING_FINISHEVO");

						} else {
							tierTxt_launching.text = string.Format (LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_FINISHEVO_TIER"), talent.tier.Value.ToString ());
							FinishLaunchingTxt.text = LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_LAUNCHING_FINISHTRAINING");
						}
					levelTxt_hired.text = talent.level.ToString();
					break;
					/*==================Hired=================*/
				case TalentStatus.HIRED:
					// Resets the stat buttons to full scale in case a tutorial or press tween left
					// them changed.
					physicalBtn_hired.transform.localScale = actingBtn_hired.transform.localScale = charismaBtn_hired.transform.localScale = new Vector2(1, 1);
					// Affordability depends on both coin and upgradePrice, so one subscription
					// watches each. Whichever changes last recomputes the same comparison and sets
					// all three buttons at once.
					playerPersistence.coin.Select(coin => coin >= talent.upgradePrice.Value).Subscribe(isEnough => {	
						physicalBtn_hired.interactable = charismaBtn_hired.interactable = actingBtn_hired.interactable = isEnough;				
					}).AddTo(talent.disposablesStateView);
					talent.upgradePrice.Select(upgrade => upgrade <= playerPersistence.coin.Value).Subscribe(isEnough => {	
						physicalBtn_hired.interactable = charismaBtn_hired.interactable = actingBtn_hired.interactable = isEnough;				
					}).AddTo(talent.disposablesStateView);
					talent.name.SubscribeToText(nameTxt_hired).AddTo(talent.disposablesStateView);
					talent.level.Subscribe(level => {
						levelTxt_hired.text = level.ToString();
					}).AddTo(talent.disposablesStateView);
					talent.physical.Subscribe(physical => {
						physicalTxt_hired.text = physical.ToString();
						// Scales the value up to 1.5 in Y over 0.1 seconds and back, as a two-loop
						// yoyo. It then snaps to 1 in case the tween ends short.
						physicalTxt_hired.transform.DOScaleY(1.5f,0.1f).SetLoops(2,LoopType.Yoyo).OnComplete(delegate {
							physicalTxt_hired.transform.DOScaleY(1f,0f);
						});
					}).AddTo(talent.disposablesStateView);
					talent.charisma.Subscribe(charisma => {
						charismaTxt_hired.text = charisma.ToString();
						charismaTxt_hired.transform.DOScaleY(1.5f,0.1f).SetLoops(2,LoopType.Yoyo).OnComplete(delegate {
							charismaTxt_hired.transform.DOScaleY(1f,0f);
						});
					}).AddTo(talent.disposablesStateView);
					talent.acting.Subscribe(acting => {
						actingTxt_hired.text = acting.ToString();
						// Restarts any tweens already on this transform before starting the new
						// pulse.
						actingTxt_hired.transform.DORestart(true);
						actingTxt_hired.transform.DOScaleY(1.5f,0.1f).SetLoops(2,LoopType.Yoyo).OnComplete(delegate {
							actingTxt_hired.transform.DOScaleY(1f,0f);
						});
					}).AddTo(talent.disposablesStateView);	
					talent.income.Subscribe(income => {
						// Values of 1 or more go through the abbreviation helper. Smaller values
						// use one decimal, so 0.7 shows as "0.7".
						if(income >=1){
							incomeTxt_hired.text = Utility.ToAbbreviation(income);
						}else{
							incomeTxt_hired.text = string.Empty + income.ToString("F1");
						}
						incomeTxt_hired.transform.DOScaleY(1.5f,0.1f).SetLoops(2,LoopType.Yoyo).OnComplete(delegate {
							incomeTxt_hired.transform.DOScaleY(1f,0f);
						});
					}).AddTo(talent.disposablesStateView);
					talent.studio.Subscribe(studio => {
						UsedListen(studio);
					}).AddTo(talent.disposablesStateView);
					// Each change of isEvolvable swaps the button group and rebuilds the cost
					// binding.
					talent.isEvolvable.Subscribe(x=>{
						EvolveView(x);
						EvolveListen(x);
					}).AddTo(talent.disposablesStateView);
					talent.isEvolvable.Value = talent.isEvolvable.Value;
					talent.clas.SubscribeToText(clasTxt_hired).AddTo(talent.disposablesStateView);
					talent.icon.Subscribe(sprite => {
						iconImg_hired.sprite = sprite;
					}).AddTo(talent.disposablesStateView);
					break;
					/*==================Empty=================*/
				case TalentStatus.EMPTY:
					// The empty slot's hire button is enabled when coin is at least the current
					// hirePrice. The price here is read when coin changes, not when hirePrice
					// changes.
					playerPersistence.coin.Select(coin => coin >= talent.hirePrice.Value).Subscribe(isEnough => {								
						hireBtn_empty.interactable = isEnough;											
					}).AddTo(talent.disposablesStateView);
					talent.hirePrice.Subscribe(price => {
						hireCostTxt_empty.text = Utility.ToAbbreviation(price);
					}).AddTo(talent.disposablesStateView);
					break;
			}
		}
		/// <summary>
		/// A non-null studio marks the talent as in use. The number shown is one-based, so
		/// studioNumber 0 displays "1".
		/// </summary>
		private void UsedListen(Studio studio) {
			if (studio == null) {
				used.SetActive(false);
			} else {
				used.SetActive(true);
				usedTxt_used.text = (talent.studio.Value.studioNumber + 1).ToString();
			}
		}
		private void EvolveListen(bool isEvolvable) {
			bool b = true;
			// Only the evolve collection is cleared here. The affordability subscription added
			// below goes into disposablesStateView, so it is disposed by the next ChangeObserver
			// or Close, not by this clear.
			if (talent.disposablesEvolveView.Count > 0) {
				talent.disposablesEvolveView.Clear();
			}
			if (isEvolvable == false) {
				// When the talent is not evolvable, the cost label tracks the training
				// upgradePrice.
				talent.upgradePrice.Subscribe(price => {
					costTxt_hired.text = Utility.ToAbbreviation(price);
				}).AddTo(talent.disposablesEvolveView);
			} else if (isEvolvable == b) {
				// The evolve button is enabled when coin is at least EvolvePrice. The hand pointer
				// is hidden when coin is too low, or when coin is enough and the start tutorial
				// key exists. Otherwise it is left as it was.
				playerPersistence.coin.Select(coin => coin >= talent.EvolvePrice).Subscribe(isEnough => {								
						evolveBtn_evolve.interactable = isEnough;
					if (isEnough) {
						if (Persistence.Exists (startTutorialKey)) {
							handEvolve.SetActive (false);
						}
					} else {
						handEvolve.SetActive(false);
					}
					}).AddTo(talent.disposablesStateView);									
				// Written once from the price at the time of the call, not bound to later changes.
				evolveCostTxt_evolve.text = Utility.ToAbbreviation(talent.EvolvePrice);
			}
		}
		public void EvolveView(bool isEvolvable) {
			bool b = true;
			if (isEvolvable == false) {
				hiredButtons.SetActive(true);
				evolveButtons.SetActive(false);
			} else if (isEvolvable == b) {
				hiredButtons.SetActive(false);
				evolveButtons.SetActive(true);
				// The label picks evolve or train by the same milestone test used for the evolving
				// and launching panels.
				if (Database.TalentMilestone [talent.perkModelList.Count].perkTypes == PerkType.EVO || talent.leftOverEvolve) {
					evolveButtonTxt.text = LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_HIRED_BUTTONEVO");
				} else {
					evolveButtonTxt.text = LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_HIRED_BUTTONTRAIN");
				}
			}
			// At or above maxTier the label shows the max milestone text. Otherwise it shows the
			// level cap of the next tier, so a talent at tier 1 shows evoTierModels[2].levelCap.
			if (talent.tier.Value >= TalentTablePresenter.Instance.maxTier) {
				nextLevelTxt_hired.text = LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMYPROFILE_MAXMILESTONE");
			} else {
				nextLevelTxt_hired.text = string.Format ("{0}", TalentTablePresenter.Instance.evoTierModels [talent.tier.Value + 1].levelCap.ToString ());
			}
		}

		public void CalculatePie() {
		}
		/// <summary>
		/// Fills the bar by progress/time and slides the line marker along with it; time is assumed
		/// greater than zero. For progress 30 and time 120 the ratio is 0.25, giving a width of
		/// 110.175, a marker x of 431.2 × 0.25 − 267.5 = −159.7, and a remaining time of 90 passed
		/// to Utility.ToTime.
		/// </summary>
		public void CalculateProgressBar(float progress, float time) {
			barProgress.sizeDelta = new Vector2((progress/time)*440.7f,8f); 
			float part = (431.2f * (progress/time)) + -267.5f;
			barLine.anchoredPosition = new Vector2(part,barLine.anchoredPosition.y);
			progressingText.text = Utility.ToTime(time-progress);
		}
		[Header("---------------Additional-----------------")]
		private float totalBarWidth;
		[Header("---------------Additional-----------------")]
		private float totalBarHeight;
		/// <summary>
		/// Splits the stat bar by each stat's share of the total. Physical and acting get
		/// proportional widths. The charisma bar spans the full width, and its layout element takes
		/// what is left. For physical 2, charisma 1, acting 1 and a width of 400, physical gets
		/// 200, acting 100 and charisma 100.
		/// </summary>
		public void CalculateBar() {
			float parts = talent.physical.Value+talent.charisma.Value+talent.acting.Value;
			// Everything is zeroed and hidden first, so a stat that has dropped to 0 leaves no
			// segment behind. If all stats are 0, the bar stays empty.
			physicalBar_hired.sizeDelta = new Vector2(0,0);
			charismaBar_hired.sizeDelta = new Vector2(0,0);
			actingBar_hired.sizeDelta = new Vector2(0,0);
			neutralLeft_hired.gameObject.SetActive(false);
			neutralRight_hired.gameObject.SetActive(false);

			physicalLayout_hired.gameObject.SetActive(false);
			charismaLayout_hired.gameObject.SetActive(false);
			actingLayout_hired.gameObject.SetActive(false);
			if (parts > 0) {
				physicalBar_hired.sizeDelta = new Vector2(talent.physical.Value / parts * totalBarWidth, totalBarHeight);
				charismaBar_hired.sizeDelta = new Vector2(totalBarWidth, totalBarHeight);
				actingBar_hired.sizeDelta = new Vector2(talent.acting.Value / parts * totalBarWidth, totalBarHeight);
				if (talent.physical.Value > 0) {
					if (physicalLayout_hired.gameObject.activeInHierarchy == false) {
						physicalLayout_hired.gameObject.SetActive(true);
					}
					physicalLayout_hired.preferredWidth = physicalBar_hired.sizeDelta.x;
				}
				if (talent.charisma.Value > 0) {
					if (charismaLayout_hired.gameObject.activeInHierarchy == false) {
						charismaLayout_hired.gameObject.SetActive(true);
					}
					charismaLayout_hired.preferredWidth = totalBarWidth-physicalBar_hired.sizeDelta.x-actingBar_hired.sizeDelta.x;
				}
				if (talent.acting.Value > 0) {
					if (actingLayout_hired.gameObject.activeInHierarchy == false) {
						actingLayout_hired.gameObject.SetActive(true);
					}
					actingLayout_hired.preferredWidth = actingBar_hired.sizeDelta.x;
				}
				// The left divider appears when physical sits next to another non-zero stat. It is
				// placed at the right edge of the physical segment.
				if ((talent.physical.Value > 0 && talent.charisma.Value > 0) || 
					(talent.physical.Value > 0 && talent.acting.Value > 0)) {
					if (neutralLeft_hired.gameObject.activeInHierarchy == false) {
						neutralLeft_hired.gameObject.SetActive(true);
					}
					neutralLeft_hired.localPosition = new Vector3(	physicalBar_hired.localPosition.x + physicalBar_hired.sizeDelta.x,
																	neutralLeft_hired.localPosition.y,
																	neutralLeft_hired.localPosition.z);
				}
				// The right divider mirrors the left one. It is placed at the acting bar's
				// position minus its width, whenever acting sits next to another non-zero stat.
				if ((talent.acting.Value > 0 && talent.charisma.Value > 0) || 
					(talent.acting.Value > 0 && talent.physical.Value > 0)) {
					if (neutralRight_hired.gameObject.activeInHierarchy == false) {
						neutralRight_hired.gameObject.SetActive(true);
					}
					neutralRight_hired.localPosition = new Vector3(	actingBar_hired.localPosition.x - actingBar_hired.sizeDelta.x,
																	neutralRight_hired.localPosition.y,
																	neutralRight_hired.localPosition.z);
				}
			}
		}
		/// <summary>
		/// Must run before CalculateBar while the charisma bar still has its full layout size,
		/// because CalculateBar later sets that bar's size from these values.
		/// </summary>
		public void CalculateTotalSizeBar() {
			totalBarWidth = charismaBar_hired.sizeDelta.x;
			totalBarHeight = charismaBar_hired.sizeDelta.y;
		}

		[Header("---------------AudioClip-----------------")]
		public AudioClip ImportantClaim;
		public void ShowLocked() {
			gameObject.SetActive(true);
		}
		public void HideLocked() {
			gameObject.SetActive(false);
		}
		/// <summary>
		/// Clears the talent's subscriptions when this view is destroyed, so none of them keeps
		/// writing to destroyed UI objects.
		/// </summary>
		void OnDestroy() {
			Close();
		}
	}
}
