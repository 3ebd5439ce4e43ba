/*
 * Runs the skip-movie tutorial once for a studio and marks it done in Persistence as soon as it
 * starts. Button and studio bindings go into disposable, and the gem-giving step goes into
 * givegemDisposable. finish runs when the studio reaches FINISH or the selected building is no
 * longer 3.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using Belvovia.Bonus;
using UnityEngine.UI;

namespace Belvovia
{
	public class SkipMovieTutorialPresenter : MonoBehaviour
	{
		#region COMPONENT
		public SkipMovieTutorialView view;
		#endregion

		public CompositeDisposable disposable = new CompositeDisposable();
		public CompositeDisposable givegemDisposable = new CompositeDisposable();

		#region VARIABLE
		string tutorialKey = "tutorial/skipmovie";
		int counter = 25;
		#endregion

		public void Initialize (Studio studio)
		{
			if (!Persistence.Exists(tutorialKey))
			{
				disposable.Clear();
				givegemDisposable.Clear();

				view.startTutorial();
				// Saved at the start, so a later Initialize skips the tutorial even if this run
				// never reaches finish.
				SaveTutorial();
				view.skipTextBtn.OnClickAsObservable().Subscribe(_ => {
					view.skipText();
				}).AddTo(disposable);

				// counter starts at 25, matching tutorial_25 from startTutorial, so a click shows
				// tutorial_26. Clearing givegemDisposable inside the handler disposes this very
				// subscription, so it reacts to one click.
				view.smallConvoPanelBtn.OnClickAsObservable().Subscribe(_ => { counter++; givegemDisposable.Clear(); view.SwapText("tutorial_" + counter, false, true, () => {
					view.giveGem(studio.view.Handskip); BonusPresenter.Instance.AppearGem(studio.gemToSkip.Value, new Vector3(0, 2.4f, 0));
				}); }).AddTo(givegemDisposable);

				// Either button toggles which skip hint is visible.
				studio.view.skipGemBtn_progress.OnClickAsObservable().Merge(view.cancelBtn.OnClickAsObservable()).Subscribe(_ => view.SwapHand()).AddTo(disposable);

				studio.status.Where(w => w == StudioStatus.FINISH).Subscribe(_ => { finish(); }).AddTo(disposable);
				
				FSM.Instance.buildingNumber.Where(w => w != 3).Subscribe(_ => { finish(); }).AddTo(disposable);
			}
			else
			{
				SaveTutorial();
			}
        }

		public void finish()
        {
			view.Finish();
			if (!disposable.IsDisposed)
				disposable.Dispose();
			if (!givegemDisposable.IsDisposed)
				givegemDisposable.Dispose();
		}
		
        public void SaveTutorial()
        {
			Persistence.SaveToString(true, tutorialKey);
        }
	}
}
