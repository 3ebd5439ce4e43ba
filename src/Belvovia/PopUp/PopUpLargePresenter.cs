/*
 * Base FSM state for large popups. Each time it is enabled it gets a fresh CompositeDisposable,
 * which it disposes when disabled, and on exit it closes the shared large background, so overrides
 * call base.
 */
using Syralia.FSM;
using UniRx;
using UnityEngine;

namespace Belvovia.PopUp
{
	public class PopUpLargePresenter : MonoBehaviour, IBFSMState
	{
		public DefaultThingsLargeView defaultThings;

		public CompositeDisposable disposables;

		void OnEnable()
		{
			disposables = new CompositeDisposable();
		}

		void OnDisable()
		{
			if (!disposables.IsDisposed)
				disposables.Dispose();
		}


		public virtual void OnEnter (IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
		}

		public virtual void OnExit (TransitionCause cause, TransitionType type)
		{
			defaultThings.Close ();
		}
	}
}
