/*
 * Drives the prominence and golden-ticket tutorials by reacting to button clicks through UniRx
 * subscriptions. InitStart runs at startup and either opens the page tutorial or writes the start
 * key again, then calls its callback. StartTutorial steps through lines tutorial_50 to tutorial_53
 * on each tap. The golden-ticket chain goes from the claim button to ForceToTrophyHouse, which may
 * route through a page-selection copy, then to BuyGoldenTicketTutorial and the exchange button.
 * PopUPTutorial then ends in Finish. Three CompositeDisposables group the click handlers, and each
 * is cleared when its phase ends so old handlers stop firing.
 */
namespace Belvovia
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using UniRx;
    using DG.Tweening;

    public class ProminenceTutorialPresenter : MonoBehaviour, InitializerStart
    {
        public ProminenceTutorialView view;
        public PageSelectionView pageSelectionTutorial;
        public PageSelectionView realPageSelection;
        /// <summary>
        /// Line number of the current dialogue; StartTutorial sets it to 50 and each panel tap adds
        /// one.
        /// </summary>
        int counter;

        [HideInInspector]
        public string startTutorialKey = "tutorial/prominencetutorial";

        [HideInInspector]
        public bool BuyTrophyDone;

        private CompositeDisposable disposable = new CompositeDisposable();
        private CompositeDisposable startDisposable = new CompositeDisposable();
        private CompositeDisposable changePageDisposable = new CompositeDisposable();

        private static ProminenceTutorialPresenter instance;

        /// <summary>
        /// `!instance` uses Unity's object test, so a destroyed cached presenter also triggers a
        /// new scene search.
        /// </summary>
        public static ProminenceTutorialPresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<ProminenceTutorialPresenter>();
                return instance;
            }
        }

        private FSM fsm { get { return FSM.Instance; } }

        private TrophyTablePresenter trophyPres { get { return TrophyTablePresenter.Instance; } }
        #region Initial Tutorial Logic

        [HideInInspector]
        public string startGoldenTicketTutorialKey = "tutorial/goldenticket";

        /// <summary>
        /// The golden-ticket key is written again if it already exists, and the callback runs in
        /// both branches.
        /// </summary>
        public void InitStart(Action callback)
        {
            if (Persistence.Exists(startGoldenTicketTutorialKey))
            {
                SaveGoldenTicketTutorial();
            }

            if (!Persistence.Exists(startTutorialKey))
            {
                view.pageTutorialOpen();
            }
            else
            {
                SaveStartTutorial();
            }

            if (callback != null)
                callback.Invoke();
        }

        public void StartTutorial()
        {
            startDisposable.Clear();
            TutorialPresenter.Instance.view.BackToDefault();
            view.movetoTrophyTutorial();
            // The key is saved at once, so the next InitStart goes to the saved branch.
            SaveStartTutorial();
            PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;
            // The skip handler is added to disposable rather than startDisposable, so ending this
            // dialogue leaves it in place. It is removed by BuyGoldenTicketTutorial's Clear or by
            // Finish.
            view.skipTextBtn.OnClickAsObservable().Subscribe(_ => { view.skipText(); }).AddTo(disposable);
            counter = 50;
            view.openText("tutorial_" + counter, TutorialConvo.NORMAL);
            // Trace: tutorial_50 opens, the first tap shows 51 with the golden-ticket-detail mask,
            // the second shows 52 with the prominence-button mask, and the third makes counter 53
            // and ends the dialogue.
            view.smallConvoButton.OnClickAsObservable().Subscribe(_ =>
            {
                counter++;
                if (counter == 51)
                {
                    view.SwapText("tutorial_" + counter, maskingProminence.GOLDENTICKETDETAIL, TutorialConvo.NORMAL);
                }
                else if (counter == 52)
                    view.SwapText("tutorial_" + counter, maskingProminence.PROMINENCEBUTTON, TutorialConvo.NORMAL);

                else if (counter > 52)
                {
                    view.pageSelectionAnim.SetActive(false);
                    GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Prominence, true);
                    view.CloseText();
                    PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
                    // Turns horizontal scrolling of the building strip back on.
                    BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;
                    // Clearing startDisposable removes this handler as well, so later taps do
                    // nothing.
                    startDisposable.Clear();
                }
                else
                    view.SwapText("tutorial_" + counter, maskingProminence.NONE, TutorialConvo.NORMAL);
            }).AddTo(startDisposable);
        }

        #endregion Initial Tutorial Logic

        #region Golden Ticket Logic

        public void startGoldenTicketTutorial(Action callback)
        {
            SaveGoldenTicketTutorial();
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.GoldenTicket, false);
            startDisposable.Clear();
            // The callback passed in is called only from this lambda, after the claim hand is
            // shown.
            view.openText("tutorial_53", TutorialConvo.POPUP, false, true, () =>
            {
                view.handClaimGoldenTicket.SetActive(true);
                callback();
            });
            view.claimGoldenTicketBtn.OnClickAsObservable().Subscribe(_ =>
            {
                ForceToTrophyHouse();
            }).AddTo(disposable);
        }

        private void ForceToTrophyHouse()
        {
            view.handClaimGoldenTicket.SetActive(false);
            // When the current building is not 0, the player first goes through a tutorial copy of
            // the page selection; on building 0 the buy step starts at once.
            if (fsm.buildingNumber.Value != 0)
            {
                changePageDisposable.Clear();
                pageSelectionTutorial.gameObject.SetActive(true);
                view.ForceToTrophy();
                // Mirrors the real dots: each tutorial dot's parent is shown only if the matching
                // real dot is active, and only dot 0 is highlighted. pageSelectionTutorial.dots
                // must be at least as long as realPageSelection.dots.
                for (int i = 0; i < realPageSelection.dots.Length; i++)
                {
                    pageSelectionTutorial.dots[i].transform.parent.gameObject.SetActive(realPageSelection.dots[i].gameObject.activeInHierarchy);
                    pageSelectionTutorial.dots[i].gameObject.SetActive(false);
                    if (i == 0)
                        pageSelectionTutorial.dots[i].gameObject.SetActive(true);
                }
                view.pageSelectionBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    pageSelectionTutorial.gameObject.SetActive(false);
                    BuildingScrollSnap.Instance.GotoBuilding(0);
                    if (!fsm.isMenuSection.Value)
                        fsm.isMenuSection.Value = true;
                    BuyGoldenTicketTutorial();
                    // The IsDisposed check covers the case where Finish has already disposed this
                    // group; clearing makes the handler run only once.
                    if (!changePageDisposable.IsDisposed)
                        changePageDisposable.Clear();
                }).AddTo(changePageDisposable);
            }
            else
            {
                if (!fsm.isMenuSection.Value)
                    fsm.isMenuSection.Value = true;
                BuyGoldenTicketTutorial();
            }
        }

        private void BuyGoldenTicketTutorial()
        {
            // Removes the golden-ticket claim handler and the earlier skip handler, then adds skip
            // back.
            disposable.Clear();
            view.skipTextBtn.OnClickAsObservable().Subscribe(_ => { view.skipText(); }).AddTo(disposable);
            view.SwapText("tutorial_54", maskingProminence.NONE, TutorialConvo.NORMAL, true, () =>
            {
                view.BuyGoldenTicketTutorial();
                PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;
                // The exchange handler lives in disposable, so Finish removes it.
                view.exchangeTrophyBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    for (int i = 0; i < view.handExchangeTrophy.Length; i++)
                        view.handExchangeTrophy[i].SetActive(false);
                    view.CloseText();
                    BuyTrophyDone = true;
                    PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
                }).AddTo(disposable);
            });
        }

        #endregion Golden Ticket Logic

        #region PopUp Logic

        /// <summary>
        /// Unlike the golden-ticket step, the caller's callback runs before the claim hand is
        /// shown.
        /// </summary>
        public void PopUPTutorial(Action callback)
        {
            startDisposable.Clear();
            view.openText("tutorial_55", TutorialConvo.POPUP, false, true, () =>
            {
                callback();
                view.handClaimTrophy.SetActive(true);
            });
            view.claimTrophyBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.CloseText();
                Finish();
            }).AddTo(startDisposable);
        }

        /// <summary>
        /// The groups are disposed rather than cleared. With UniRx a disposed CompositeDisposable
        /// disposes anything added later at once, so no handler added to these groups can stay
        /// active after Finish.
        /// </summary>
        private void Finish()
        {
            PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
            view.handClaimTrophy.SetActive(false);
            view.Finish();
            BuyTrophyDone = false;
            if (!disposable.IsDisposed)
                disposable.Dispose();
            if (!startDisposable.IsDisposed)
                startDisposable.Dispose();
            if (!changePageDisposable.IsDisposed)
                changePageDisposable.Dispose();

            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.GoldenTicket, true);
        }

        #endregion PopUp Logic

        private void SaveStartTutorial()
        {
            // Stores true under the key; InitStart only checks that the key exists.
            Persistence.SaveToString(true, startTutorialKey);
        }

        private void SaveGoldenTicketTutorial()
        {
            Persistence.SaveToString(true, startGoldenTicketTutorialKey);
        }
    }
}
