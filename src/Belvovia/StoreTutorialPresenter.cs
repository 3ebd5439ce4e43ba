/*
 * Runs the store tutorial once the store building is unlocked. InitStart opens the tutorial page
 * when the persisted key is missing and always calls its callback. StartTutorial saves the key and
 * binds the view's buttons. Finish restores the NORMAL game status and disposes the subscriptions.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace Belvovia
{
	public class StoreTutorialPresenter : MonoBehaviour, InitializerStart
	{
		#region COMPONENT
		public StoreTutorialView view;
		public Bundle bundle;
		#endregion

		#region CACHE
		[HideInInspector] public string startTutorialKey = "tutorial/storestart";
		#endregion

		#region PROPERTY
		private CompositeDisposable disposable = new CompositeDisposable();

		private TVShowTablePresenter tvPres
		{
			get { return TVShowTablePresenter.Instance; }
		}
		
		#endregion

		#region VARIABLE
		int counter = 39;
		#endregion

		#region INTERFACE FUNCTION
		public void InitStart(Action callback)
        {
            // A locked building neither opens the page nor writes the key, but the callback still
            // runs.
            if (view.building.unlocked)
            {
				if (!Persistence.Exists(startTutorialKey))
				{
					view.pageTutorialOpen();
				}
				else
				{
					SaveStartTutorial();
				}
			}

			if (callback != null)
				callback();
        }
        #endregion

        #region CUSTOM FUNCTION
        public void StartTutorial()
        {
			GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Store, false);
			disposable.Clear();
			view.movetoStoreTutorial();
            SaveStartTutorial();
            view.skipTextBtn.OnClickAsObservable().Subscribe(_ => {
                view.skipText();
            }).AddTo(disposable);

			// This local counter shadows the field. The click handler captures it, so it keeps
			// counting across clicks: the first click gives tutorial_40, the next tutorial_41.
			int counter = 39;
            view.smallConvoButton.OnClickAsObservable().Subscribe(_ => {
                counter++;
				if (counter > 39)
                {
					view.SwapText("tutorial_" + counter, false, true, Finish);

					// Once this text shows, a scroll value with y below 0.8 also ends the
					// tutorial.
					view.scroll.OnValueChangedAsObservable().Where(w => w.y < 0.8f).Subscribe(b => { Finish(); }).AddTo(disposable);
				}
                else
                {
					view.SwapText("tutorial_" + counter, false, false);
					PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;
				}
            }).AddTo(disposable);

			// Leaving building 4 ends the tutorial.
			FSM.Instance.buildingNumber.Where(w => w != 4).Subscribe( _ => { Finish(); } ).AddTo(disposable);
		}

		public void Finish()
        {
			view.Finish();
			PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
			if(!disposable.IsDisposed)
				disposable.Dispose();

        }

        public void SaveStartTutorial()
        {
			Persistence.SaveToString(true, startTutorialKey);
        }
        #endregion
    }
}
