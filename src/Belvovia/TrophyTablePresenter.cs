/*
 * Runs the trophy table screen as an FSM state. InitStart restores saved trophies and the ticket
 * cost, then initializes the trophy and the view. OnEnter on a Building transition opens the view
 * and binds the buy button's state, the buy and prestige clicks and the prestige lock to reactive
 * streams held in disposables; OnExit clears them. It also computes golden ticket income from
 * director level, milestone multipliers and perks, and writes the results into the view.
 */
namespace Belvovia
{
	using System;
	using Bedivere.FSM;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using I2.Loc;
	using MovementEffects;

	public class TrophyTablePresenter : MonoBehaviour, IBFSMState, InitializerStart
	{
		#region Properties
				private FSM FSM {
					get { return FSM.Instance; }
				}
				public double GetCostAmount
		{
			get
			{
				return costAmount;
			}
		}

		public TrophyTableView view;
		public Trophy trophy;
		/// <summary>
		/// Recreated on each OnEnable and disposed on OnDisable; OnEnter adds its subscriptions
		/// here, so OnEnable must run first.
		/// </summary>
		private CompositeDisposable disposables;

		/// <summary>
		/// Static so TrophyTableView.Open can read the last computed value.
		/// </summary>
		public static double incomeGoldenTicket;
		public AudioClip ButtonClick;
		#endregion

		/// <summary>
		/// Loaded from the trophy/cost key when saved, otherwise taken from the first trophy's
		/// ticket cost.
		/// </summary>
		public double costAmount;

		private float directorLevel;
		private float bonusLevelMilestone;
		private double bonusMultiplier;
		private float nextMultiplierLevel;
		private double nextMultiplier;

		private static TrophyTablePresenter instance;

        #region Presenter Initialization
		private string trophyCostKey = "trophy/cost";

        public void InitStart(Action callback)
		{
			Initialize();
			trophy.Initialize();
			view.Initialize();

            if (callback != null) {
                callback();
            }
		}

        private void OnEnable ()
		{
			disposables = new CompositeDisposable ();
		}

		private void OnDisable ()
		{
			if (!disposables.IsDisposed) {
				disposables.Dispose ();
			}
		}

		private void Initialize ()
		{
			// Each saved trophy gets its own item view, which AddView places at sibling index 2.
			for(int i = 0; i < PerkPersistence.Instance.savedTrophy.Count; i++)
			{
				DisplayNewTrophy(PerkPersistence.Instance.savedTrophy[i]);
			}

			if (Persistence.Exists (trophyCostKey)) {
				costAmount = Utility.ObjectConversion<double> (Persistence.LoadObject (trophyCostKey));
			} else {
				costAmount = Database.Trophies[0].ticketCost;
			}
		}
		#endregion

		#region Presenter State
		public void OnEnter (IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			if (type == TransitionType.Building) {
				// Any non-null customData triggers the drop-in animation of the front trophies.
				if (customData != null) {
					AnimateItemView ();
				}
				
				view.Open ();

				// Re-evaluates affordability at the current cost whenever the golden ticket value
				// emits.
				PlayerPersistence.Instance.goldenTicket
                    .Select(_ => PlayerPersistence.Instance.IsEnough(CostType.GOLDEN_TICKET, GetCostAmount))
					.Subscribe(isEnough => view.BuyBtn.interactable = isEnough)
					.AddTo(disposables);

                view.BuyBtn.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        trophy.Confirm(false);
                        GlobalGameEvent.OnUIButtonOrderChanged(UITrack.uiTrophyExchange);
                    })
					.AddTo(disposables);

				view.prestigeBtn.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
						PrestigeClick();
						SoundEffect.Instance.PlaySound(ButtonClick);
					})
					.AddTo(disposables);

				PlayerPersistence.Instance.directorLevel.Subscribe(level => {
					view.lockPrestige(level);
				}).AddTo(disposables);
			}
		}

		public void OnExit (TransitionCause cause, TransitionType type)
		{
			if (type == TransitionType.Building) {
				// Push hides the table while another state covers it; Pop shows it again.
				if (cause == TransitionCause.Push) {
					view.Close ();
				} else if (cause == TransitionCause.Pop) {
					view.Open ();
				}

				// Clear disposes the subscriptions but keeps the container usable for the next
				// OnEnter.
				if(disposables.Count > 0)
				{
					disposables.Clear();
				}
			}
		}
		#endregion

		#region Presenter Method
		/// <summary>
		/// Children from index 2 upward are trophy items, because AddView places each one at index
		/// 2. These are hidden while AnimTrophy drops from y 205 to 51.25 and then to 0 in two 0.5
		/// s tweens, after which they are shown again. ItemView1 previews the item at index 2, and
		/// ItemView2 previews index 3 only when a fourth child exists. At least three children are
		/// required.
		/// </summary>
		public void AnimateItemView()
		{
			for(int i = 2; i < view.itemViewList.childCount; i++)
			{
				view.itemViewList.GetChild(i).gameObject.SetActive(false);
			}

			view.ItemView1.trophyModel = view.itemViewList.GetChild(2).GetComponent<TrophyItemView>().trophyModel;
			view.ItemView2.gameObject.SetActive(false);

			view.ItemView1.Open();

			if (view.itemViewList.childCount > 3)
			{
				view.ItemView2.trophyModel = view.itemViewList.GetChild(3).GetComponent<TrophyItemView>().trophyModel;
				view.ItemView2.Open();
				view.ItemView2.gameObject.SetActive(true);
			}

			view.AnimTrophy.transform.localPosition = new Vector2(0, 205);
			view.AnimTrophy.SetActive(true);
			view.AnimTrophy.transform.DOLocalMoveY(51.25f, 0.5f).OnComplete(() =>
				view.AnimTrophy.transform.DOLocalMoveY(0f, 0.5f).OnComplete(() =>
					{
						view.AnimTrophy.SetActive(false);

						for(int i = 2; i < view.itemViewList.childCount; i++)
						{
							view.itemViewList.GetChild(i).gameObject.SetActive(true);
						}
					}
				)
			);

		}

		public void DisplayTrophy(TrophyModel trophy)
		{
			for (int i = 0; i < view.views.Count; i++) {
				// Matches by G2U_ID. The first match takes the new model and moves to index 2, the
				// front of the items; with no match nothing changes.
				if (trophy.G2U_ID == view.views [i].trophyModel.G2U_ID) {
					view.views[i].trophyModel = trophy;
					view.views[i].transform.SetSiblingIndex(2);
					break;
				}
			}
		}

		public void DisplayNewTrophy(TrophyModel trophy)
		{
			TrophyItemView view = Utility.InstantiateItemView<TrophyItemView>("Trophy");
				this.view.AddView (view, trophy);
		}

		public void Confirm()
		{
			SoundEffect.Instance.PlaySound(ButtonClick);
			// Passes this presenter as the custom data of the pushed pop-up state.
			FSM.PushState (FSM.statePopUpBuyConfirmation, TransitionType.PopUp, this);
		}

		public void GotoGoldenTicket()
		{
			view.GotoGoldenTicket();
		}

		private void PrestigeClick()
		{
			FSM.PushState(FSM.statePopUpPrestige, TransitionType.PopUp, null);
		}
		#endregion

		#region Income Calculation
		/* 
		 * Income from the last milestone is used to calculate
		 * Multiplier Income for the current level
		 */
		public void CalculateIncomeGoldenTicket()
		{
			// Income from the loop's final pass uses milestone m and step k: bonus = 1 + i*k and
			// next = 1 + (i+1)*k at level (i+1)*m.
			incomeGoldenTicket = 0;

			directorLevel = PlayerPersistence.Instance.directorLevel.Value;
			bonusLevelMilestone = Database.Prestige.bonusLevelMilestone;
			// i runs from 0 through floor(level / milestone), and each pass overwrites the values.
			// For example, level 25, milestone 10 and step 0.5 end at i = 2: bonus 2, next
			// multiplier 2.5 at level 30, income 25 * 2 = 50.
			for (int i = 0; i <= directorLevel / bonusLevelMilestone; i++){

			nextMultiplierLevel = (i+1) * bonusLevelMilestone;
			nextMultiplier = 1;
			nextMultiplier += (i+1) * Database.Prestige.milestoneMultiplier;
			bonusMultiplier = 1;
			bonusMultiplier += (i) * Database.Prestige.milestoneMultiplier;
			}
			incomeGoldenTicket = directorLevel * bonusMultiplier;

			// Add Perk Effect
			for(int i = 0; i < PerkPersistence.SavedPerk.Count; i++)
			{
				// Each golden-ticket perk multiplies the income, so several perks stack
				// multiplicatively.
				if(PerkPersistence.SavedPerk[i].type == PerkType.GOLDEN_TICKET)
				{
					incomeGoldenTicket *= PerkPersistence.SavedPerk[i].amount;
				}
			}

			view.goldenTicketTxt.text = Utility.ToAbbreviation(incomeGoldenTicket);
			// Tutorial 
			 view.tutorialLevelText.text = Convert.ToString (directorLevel);
			view.milestoneLevelTxt.text = Convert.ToString (directorLevel);
			view.tutorialNextLevelText.text  = Convert.ToString (nextMultiplierLevel);
			view.nextMilestoneLevelTxt.text = Convert.ToString (nextMultiplierLevel);
			view.nextMilestoneMultiplierTxt.text = "X " + nextMultiplier;
			view.milestoneMultiplierTxt.text = "X " + bonusMultiplier;
			 
		}

		public static TrophyTablePresenter Instance
		{
			get {
				// Uses Unity's object truth test, so a destroyed instance is looked up again.
				if (!instance) {
					instance = FindObjectOfType<TrophyTablePresenter> ();
				}

				return instance;
			}
		}
        #endregion
	}
}
