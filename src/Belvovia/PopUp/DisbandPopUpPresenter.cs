/*
 * Runs the disband confirmation as an FSM pop-up state. OnEnter takes the Talent from the
 * transition's custom data, opens the shared pop-up backdrop and the view, and adds Okay and
 * Cancel handlers to the base class's disposables. OnExit clears those handlers and hides the
 * view. Confirm moves to a cleared state using element 2 of FSM.Instance.stateBuilding, while
 * Cancel pops back to the previous state.
 */
using UnityEngine;
using Syralia.FSM;
using UniRx;

namespace Belvovia.PopUp
{
	public class DisbandPopUpPresenter : PopUpSmallPresenter, InitializerAwake
	{
		private static DisbandPopUpPresenter instance;
		public DisbandPopUpView view;
		public Talent talent;

		public static DisbandPopUpPresenter Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<DisbandPopUpPresenter>();
				}

				return instance;
			}
		}

		public void InitAwake(System.Action callback)
		{
			view.Initialize();

			if (callback != null) callback();
		}

		public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			base.OnEnter(previous, customData, cause, type);
			// customData must be a Talent; with any other type `as` yields null, which view.Open
			// then dereferences.
			talent = customData as Talent;
			defaultThings.Open();
			view.Open(talent);

			view.OkayBtn.OnClickAsObservable().Subscribe(_ =>
			{
				Confirm();
				return;
			}).AddTo(disposables);

			view.CancelBtn.OnClickAsObservable().Subscribe(_ =>
			{
				Cancel();
				return;
			}).AddTo(disposables);
		}

		public override void OnExit(TransitionCause cause, TransitionType type)
		{
			base.OnExit(cause, type);
			// Clearing the handlers keeps the next OnEnter from adding a second set to the same
			// buttons.
			if (disposables.Count > 0) disposables.Clear();
			view.Close();
		}

		public void Confirm()
		{
			FSM.Instance.GoToClearState(FSM.Instance.stateBuilding[2], TransitionType.Building);
		}

		public void Cancel()
		{
			FSM.Instance.PopState(TransitionType.PopUp);
		}
	}
}
