/*
 * Shared base for side panels. Opening a view plays the swipe-in sound, shows the background, and
 * makes both the view's back button and a background click pop the FSM state. Closing clears those
 * subscriptions, plays the swipe-out sound and hides both the view and the background.
 */
using UnityEngine;
using UniRx;
using MovementEffects;
using Bedivere.FSM;

namespace Belvovia
{
	public class SidePanelPresenter : MonoBehaviour
	{

		protected FSM FSM { get { return FSM.Instance; } }
		protected CompositeDisposable disposables;

		public BackgroundPanelView backgroundView;
		public AudioClip ButtonClick;
		public AudioClip SwipeIn;
		public AudioClip SwipeOut;

		/// <summary>
		/// Each enable gets a fresh container for the subscriptions that OpenView adds.
		/// </summary>
		void OnEnable()
		{
			this.disposables = new CompositeDisposable();
		}

		void OnDisable()
		{
		}

		protected void InitializeView<T>(T view) where T : ISidePanelView
		{
			view.Initialize();
		}

		protected void OpenView<T>(T view) where T : ISidePanelView
		{
			view.Open();
			SoundEffect.Instance.PlaySound(SwipeIn);
			this.backgroundView.Open();

			view.PreviousBtn().OnClickAsObservable()
				.Subscribe(_ =>
				{
					FSM.PopState(TransitionType.SidePanel, null);
					SoundEffect.Instance.PlaySound(ButtonClick);
				})
				.AddTo(disposables);

			this.backgroundView.button.OnClickAsObservable()
				.Subscribe(_ =>
				{
					FSM.PopState(TransitionType.SidePanel, null);
					SoundEffect.Instance.PlaySound(ButtonClick);
				})
				.AddTo(disposables);
		}

		protected void CloseView<T>(T view) where T : ISidePanelView
		{
			// The guard skips a disposed container; Clear leaves the container usable for the next
			// OpenView.
			if(!disposables.IsDisposed)
				disposables.Clear();
			view.Close();
			SoundEffect.Instance.PlaySound(SwipeOut);
			this.backgroundView.Close();
		}


	}

}
