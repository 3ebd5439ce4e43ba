/*
 * Base FSM state for small popups. On enable it shrinks the shared white background to half scale
 * and creates a fresh CompositeDisposable, which it disposes on disable. OnExit closes the shared
 * background, so overrides call base.
 */
using Syralia.FSM;
using DG.Tweening;
using UnityEngine;
using UniRx;

namespace Belvovia.PopUp
{
	public class PopUpSmallPresenter : MonoBehaviour, IBFSMState
	{
		public DefaultThingsSmallView defaultThings;

		public CompositeDisposable disposables;

		void OnEnable()
		{
			defaultThings.whitebackground.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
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
