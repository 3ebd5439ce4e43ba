/*
 * Runs the quit-confirmation popup as an FSM state. On entry it opens the shared leave background
 * and the view. It then binds Yes to quitting the application and No to popping back to the
 * previous state, each with a click sound. The button subscriptions go into the inherited
 * disposables and are cleared on exit, so each entry holds one subscription per button.
 */
using System;
using Syralia.FSM;
using DG.Tweening;
using Belvovia;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
	public class LeavePresenter : PopUpSmallPresenter, InitializerAwake
	{
		public LeaveView view;
		public AudioClip ButtonClick;
		public AudioClip ButtonNo;
		private static LeavePresenter instance;
		public static LeavePresenter Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<LeavePresenter>();
				}
				return instance;
			}
		}

		public void InitAwake (Action callback)
		{
			view.Initialize ();

			if (callback != null)
			{
				callback ();
			}
		}

		public override void OnEnter (IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			base.OnEnter (previous, customData, cause, type);

			defaultThings.OpenLeave ();
			view.Open ();

			view.yesBtn.OnClickAsObservable().Subscribe(_=>
				{
					Yes();			
				}).AddTo(disposables);

			view.noBtn.OnClickAsObservable().Subscribe(_=>
				{
					No();			
				}).AddTo(disposables);

		}

		public override void OnExit (TransitionCause cause, TransitionType type)
		{
			base.OnExit (cause, type);

			if(disposables.Count>0)
				disposables.Clear();

			view.Close ();
		}

		void Yes()
		{
			SoundEffect.Instance.PlaySound(ButtonClick);
			// Application.Quit has no effect while running in the Unity editor.
			Application.Quit();
		}

		void No()
		{
			SoundEffect.Instance.PlaySound(ButtonNo);
			FSM.Instance.PopState (TransitionType.PopUp, null);
		}
	}
}
