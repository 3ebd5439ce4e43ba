/*
 * Shows the generic error pop-up as an FSM state. Entering closes the loading pop-up, opens the
 * shared backdrop and the view, and binds the Okay button. That button plays a click and pops the
 * state, and OnExit clears the binding and hides the view.
 */
using UnityEngine;
using I2.Loc;
using UniRx;
using Syralia.FSM;

namespace Belvovia.PopUp
{
	public class ErrorPopUpPresenter : PopUpSmallPresenter
	{
		private static ErrorPopUpPresenter instance;
		public ErrorPopUpView view;
		public AudioClip ButtonClick;

		public static ErrorPopUpPresenter Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<ErrorPopUpPresenter>();
				}

				return instance;
			}
		}

		public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			base.OnEnter(previous, customData, cause, type);
			// Any loading pop-up is closed before the error is shown.
			LoadingPopUpPresenter.Instance.Close();
			defaultThings.Open();
			view.Open();

			view.OkayButton.OnClickAsObservable().Subscribe(_ =>
			{
				Close();
				return;
			}).AddTo(disposables);

		}

		public override void OnExit(TransitionCause cause, TransitionType type)
		{
			base.OnExit(cause, type);
			// Dropping the Okay subscription here prevents repeated entries from stacking
			// handlers.
			if (disposables.Count > 0) disposables.Clear();
			view.Close();
		}

		public void Close()
		{
			SoundEffect.Instance.PlaySound(ButtonClick);
			FSM.Instance.PopState(TransitionType.PopUp);
		}
	}
}
