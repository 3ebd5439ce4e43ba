/*
 * Drives the TV show tutorial as a chain of UniRx subscriptions on the first show's level and
 * status, the dialogue buttons, and the current building number. InitStart offers the tutorial
 * page only when the start key has not been persisted. StartTutorial records that key, opens the
 * first line and wires each later step, with giveCoinDisposable holding whichever handler
 * currently answers the dialogue button. Finish closes the view and disposes all three
 * subscription groups.
 */
using System;
using System.Linq;
using Belvovia.Bonus;
using MovementEffects;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class TvShowTutorialPresenter : MonoBehaviour, InitializerStart
    {
        public TvShowTutorialView view;

        /// <summary>
        /// Persistence key whose presence marks that the tutorial was started.
        /// </summary>
        [HideInInspector] public string startTutorialKey = "tutorial/tvshowstart";

        private TVShowTablePresenter tvPres => TVShowTablePresenter.Instance;

        private readonly CompositeDisposable disposable = new CompositeDisposable();
        private readonly CompositeDisposable giveCoinDisposable = new CompositeDisposable();
        private readonly CompositeDisposable unlockDisposable = new CompositeDisposable();

        private int counter = 41;


        public void InitStart(Action callback)
        {
            if (!Persistence.Exists(startTutorialKey))
            {
                view.pageTutorialOpen();
            }
            else
            {
                SaveStartTutorial();
            }

            // Runs in both branches, so initialization continues whether or not the page opened.
            callback?.Invoke();
        }


        public void StartTutorial()
        {
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.TVShow, false);

            // Cleared first so that a repeated start does not stack duplicate handlers.
            disposable.Clear();
            giveCoinDisposable.Clear();
            unlockDisposable.Clear();

            // handle observable for skip text
            view.skipTextBtn.OnClickAsObservable()
                .Subscribe(_ => { view.skipText(); })
                .AddTo(disposable);

            PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;


            SaveStartTutorial();
            view.movetoTvShowTutorial();

            // The first dialogue press swaps to tutorial_42. Its callback runs from the view's
            // skiptext once that line is shown, which shows the show hand and tops up coins.
            view.smallConvoButton.OnClickAsObservable().Subscribe(_ =>
            {
                view.SwapText("tutorial_42", false, true, () =>
                {
                    view.newTvShowTutorial();

                    // Grants only the shortfall: with a bonus of 100 and 30 coins, 70 coins
                    // appear. The spawn height is 1.25 in the menu section and 1.5 otherwise.
                    if (!PlayerPersistence.Instance.IsEnough(CostType.COIN, Database.World.tutorialTvShowBonus))
                    {
                        BonusPresenter.Instance.AppearCoinManyTutorial(
                            Database.World.tutorialTvShowBonus - PlayerPersistence.Instance.coin.Value,
                            new Vector2(0, 1 + (FSM.Instance.isMenuSection.Value ? 0.25f : 0.5f)));
                    }
                });
            }).AddTo(giveCoinDisposable);


            // When the first show's level emits 1, the view moves to the formatted upgrade line.
            tvPres.shows[0].level.Where(w => w == 1).Subscribe(_ => { view.upgradeTvShowTutorial(); })
                .AddTo(disposable);

            tvPres.shows[0].view.unlockBtn_locked.OnClickAsObservable().Subscribe(_ =>
            {
                // Replaces the tutorial_42 handler, so the next dialogue press unmasks the show
                // item and moves to tutorial_44.
                giveCoinDisposable.Clear();
                view.smallConvoButton.OnClickAsObservable().Subscribe(w =>
                {
                    view.showitem.Unmask();
                    view.SwapText("tutorial_44", false, true, () =>
                    {
                        view.handTvTutor.SetActive(true);
                    });
                }).AddTo(giveCoinDisposable);
            }).AddTo(disposable);

            tvPres.shows[0].status.Where(w => w == ShowStatus.UNLOCKED).Subscribe(_ =>
            {
                PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIALEVOLVE;

                // Clearing its own group makes this a one-time reaction.
                if (!unlockDisposable.IsDisposed) unlockDisposable.Clear();
            }).AddTo(unlockDisposable);


            // Above level 1 the game leaves tutorial status, and building scrolling is allowed
            // again.
            tvPres.shows[0].level.Where(count => count > 1).Subscribe(_ =>
            {
                PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
                BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;
            }).AddTo(disposable);


            // Level 4, or leaving building number 5, ends the tutorial.
            tvPres.shows[0].level.Where(count => count >= 4).Subscribe(_ => { Finish(); })
                .AddTo(disposable);

            // finish if moving to other building
            FSM.Instance.buildingNumber.Where(count => count != 5).Subscribe(_ => { Finish(); })
                .AddTo(disposable);
        }


        public void Finish()
        {
            view.Finish();

            // Dispose, unlike the Clear in StartTutorial, ends each group itself along with its
            // subscriptions.
            if (!disposable.IsDisposed) disposable.Dispose();
            if (!unlockDisposable.IsDisposed) unlockDisposable.Dispose();
       
            if (!giveCoinDisposable.IsDisposed) giveCoinDisposable.Dispose();
        }

        public void SaveStartTutorial()
        {
            Persistence.SaveToString(true, startTutorialKey);
        }
    }
}
