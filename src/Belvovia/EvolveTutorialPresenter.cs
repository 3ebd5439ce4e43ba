/*
 * Drives the evolve tutorial in two rounds, one for the first talent and one for the second, and
 * keeps progress as existence flags in Persistence. InitStart watches the player's coins and
 * starts the pointer phase once a talent is affordable and evolvable. Pressing evolve records that
 * phase, and InitStartFinishEvo then runs the popup dialogue that ends at the claim button. After
 * the first round's claim, the flow sends the player to building 3 and guides them into starting a
 * movie at the first studio. Three CompositeDisposables keep page-button subscriptions, step
 * handlers and coin watchers apart, so each phase can drop only its own.
 */
using System;
using System.Collections.Generic;
using Belvovia.PopUp;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class EvolveTutorialPresenter : MonoBehaviour, InitializerStart
    {
        public EvolveTutorialView view;
        [HideInInspector]
        public PopUp.EvolveView evolveView;
        public PageSelectionView pageSelectionTutorial;
        public PageSelectionView realPageSelection;

        /// <summary>
        /// Persistence keys count as done once they exist, whatever value they hold: SaveTutorial
        /// stores true, and this class only ever tests Exists.
        /// </summary>
        string startTutorialKey = "tutorial/evolvestart";
        string startSecondTutorialKey = "tutorial/evolvesecondstart";
        string finishEvoTutorialKey = "tutorial/evolvefinish";
        string finishSecondTutorialKey = "tutorial/evolvesecondfinish";
        string upgradeSecondTutorialKey = "tutorial/upgradesecondtalentstartkey";
        /// <summary>
        /// Holds the subscription on a page-selection button. Its handler clears it, so the button
        /// acts once per prompt.
        /// </summary>
        CompositeDisposable changePageDisposable = new CompositeDisposable();
        /// <summary>
        /// Holds the handlers of the current tutorial step: skip, dialogue panel, evolve animation,
        /// claim and studio status. It is cleared whenever a new step begins.
        /// </summary>
        CompositeDisposable disposable = new CompositeDisposable();
        /// <summary>
        /// Holds the coin watchers set up by InitStart. It is cleared on each InitStart, so
        /// repeated calls leave at most one watcher.
        /// </summary>
        CompositeDisposable disposableCheck = new CompositeDisposable();
        /// <summary>
        /// Suffix of the tutorial_N localization key in the finish dialogue. It starts at 21 or 32
        /// and is advanced by the panel and animation taps.
        /// </summary>
        int dialogueCounter;

        #region Building Startup

        FSM fsm
        {
            get
            {
                return FSM.Instance;
            }
        }

        TalentTablePresenter talenttablePres
        {
            get
            {
                return TalentTablePresenter.Instance;
            }
        }

        /// <summary>
        /// Reports whether a finish dialogue is still pending. It returns true while the first
        /// finish key is missing, or when upgradeSecondTutorialKey unlocks the second round and
        /// that round's finish key is missing. When the first finish key exists it is saved again,
        /// so this query also writes to storage.
        /// </summary>
        public bool tutorial()
        {
            if (!Persistence.Exists(finishEvoTutorialKey))
            {
                return true;
            }
            else
            {
                SaveTutorial(finishEvoTutorialKey);

                if (Persistence.Exists(upgradeSecondTutorialKey))
                {
                    if (!Persistence.Exists(finishSecondTutorialKey))
                        return true;
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Makes the same decision as tutorial(), but starts the matching finish dialogue instead
        /// of returning a value. When both rounds are finished it only re-saves their keys.
        /// </summary>
        public void InitStartFinishEvo ()
        {
            if (!Persistence.Exists(finishEvoTutorialKey))
            {
                StartFinishEvoTutorial(false);
            }
            else
            {
                SaveTutorial(finishEvoTutorialKey);

                if (Persistence.Exists(upgradeSecondTutorialKey))
                {
                    if (!Persistence.Exists(finishSecondTutorialKey))
                        StartFinishEvoTutorial(true);
                    else
                    {
                        SaveTutorial(finishSecondTutorialKey);
                    }

                }
            }
        }

        /// <summary>
        /// Caches the popup view for the claim step, then arms a single coin watcher for whichever
        /// start phase is next. isEvolvable is checked only when the coin value emits, not when
        /// isEvolvable itself changes. The callback runs right away, not after the tutorial.
        /// </summary>
        public void InitStart(Action callback)
        {
            evolveView =  PopUp.EvolvePresenter.Instance.view;

            disposableCheck.Clear();
            if (!Persistence.Exists(startTutorialKey))
            {
                // Take(1) ends the watch after the first coin value that reaches talent 0's
                // EvolvePrice while it is evolvable, so this round starts at most once per
                // InitStart.
                PlayerPersistence.Instance.coin.Where(coin => coin >= talenttablePres.talents[0].EvolvePrice && talenttablePres.talents[0].isEvolvable.Value).Take(1).Subscribe(coin =>
                {
                    startEvoTutorial (0, false);
                }).AddTo(disposableCheck);

            }
            else
            {
                SaveTutorial(startTutorialKey);

                // The second round waits for upgradeSecondTutorialKey; without that key nothing is
                // armed.
                if (Persistence.Exists (upgradeSecondTutorialKey)) {
                    if (!Persistence.Exists(startSecondTutorialKey))
                    {
                        PlayerPersistence.Instance.coin.Where(coin => coin >= talenttablePres.talents[1].EvolvePrice && talenttablePres.talents[1].isEvolvable.Value).Take(1).Subscribe(coin =>
                            {
                                startEvoTutorial (1, true);
                            }).AddTo (disposableCheck);
                    }
                    else
                    {
                        SaveTutorial(startSecondTutorialKey);
                    }
                }


            }

            if (callback != null)
            {
                callback();
            }
        }

        public void startEvoTutorial(int index = 0, bool second = false)
        {
            // The pointer is the evolve hand on the chosen talent's item view: index 0 for the
            // first round, 1 for the second.
            StartTutorial(talenttablePres.talents[index].GetItemView.handEvolve, second);
        }

        /// <summary>
        /// Points the player at the evolve button. Outside building 2 it first overlays a copy of
        /// the page dots that mirrors which real dots are visible, lights only dot 2, and waits for
        /// a tap that scrolls to building 2. Inside building 2 it goes straight on.
        /// </summary>
        private void StartTutorial(GameObject handevolve, bool second)
        {
            view.handEvolve = handevolve;
            disposable.Clear();
            view.skipTextBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skipText();
            }).AddTo(disposable);

            if(fsm.buildingNumber.Value != 2)
            {
                view.pageTutorialOpen();
                changePageDisposable.Clear();
                pageSelectionTutorial.gameObject.SetActive(true);
                // Assumes pageSelectionTutorial has at least as many dots as realPageSelection.
                for (int i = 0; i < realPageSelection.dots.Length; i++)
                {
                    pageSelectionTutorial.dots[i].transform.parent.gameObject.SetActive(realPageSelection.dots[i].gameObject.activeInHierarchy);
                    pageSelectionTutorial.dots[i].gameObject.SetActive(false);
                    if (i == 2)
                    {
                        pageSelectionTutorial.dots[i].gameObject.SetActive(true);
                        view.handPage.SetActive(true);
                    }
                }

                view.pageSelectionBtn.OnClickAsObservable().Subscribe(a =>
                {
                        BuildingScrollSnap.Instance.GotoBuilding(2);
                        view.smallConvoBlackPanel.SetActive(false);
                        pageSelectionTutorial.gameObject.SetActive(false);
                        if (!fsm.isMenuSection.Value)
                            fsm.isMenuSection.Value = true;
                        startEvolveTutorial(handevolve, second);
                        // Clearing here removes this very subscription, so a second tap does
                        // nothing until the page prompt is set up again.
                        if (!changePageDisposable.IsDisposed)
                            changePageDisposable.Clear();

                }).AddTo(changePageDisposable);
            }
            else
            {
                if (!fsm.isMenuSection.Value)
                    fsm.isMenuSection.Value = true;
                startEvolveTutorial(handevolve, second);
            }
        }

        /// <summary>
        /// Locks horizontal scrolling and sets the tutorial status. The first round shows dialogue
        /// tutorial_20 with disableMasking set, so the view runs the callback and reveals the hand
        /// only after the text finishes or is skipped. The second round shows the hand with no
        /// dialogue.
        /// </summary>
        public void startEvolveTutorial(GameObject handevolve, bool second)
        {
            PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIALEVOLVE;
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;

            pageSelectionTutorial.gameObject.SetActive(false);

            if (!second)
            {
                view.openText("tutorial_" + 20, TutorialConvo.NORMAL, false, false, true, () =>
                {
                    handevolve.SetActive(true);
                });
            }
            else
            {
                PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIALSECONDEVOLVE;
                handevolve.SetActive(true);
            }
        }

        /// <summary>
        /// On the first press it closes the first-round dialogue and drops its skip handler. On
        /// later presses it records both start keys as done.
        /// </summary>
        public void EvolveButtonPressed()
        {
            if (!Persistence.Exists(startTutorialKey))
            {
                SaveTutorial(startTutorialKey);
                view.FinishStartTutorial();

                if (!disposable.IsDisposed)
                {
                    disposable.Clear();
                }
            }
            else
            {
                SaveTutorial(startTutorialKey);

                if (!Persistence.Exists(startSecondTutorialKey))
                {
                    SaveTutorial(startSecondTutorialKey);
                }
                else
                {
                    SaveTutorial(startSecondTutorialKey);
                }
            }
        }

        /// <summary>
        /// Runs the dialogue that follows an evolve. It first ends the pointer phase: hand hidden,
        /// normal status and scrolling back. The finish key is recorded before the dialogue
        /// appears, so the dialogue is not offered again even if the player leaves it early.
        /// </summary>
        private void StartFinishEvoTutorial (bool second = false)
        {
            disposable.Clear();
            changePageDisposable.Clear();

            if (view.handEvolve != null)
            {
                view.handEvolve.SetActive(false);
            }

            PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;

            view.skipTextBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skipText();
            }).AddTo(disposable);

            if (second)
            {
                talenttablePres.talents[0].enableUpgrade();
                SaveTutorial(finishSecondTutorialKey);
                // The second round uses dialogue 32 onward; the first uses 21 onward.
                dialogueCounter = 32;
            }
            else
            {
                SaveTutorial(finishEvoTutorialKey);
                dialogueCounter = 21;
            }
            view.openText("tutorial_" + dialogueCounter, TutorialConvo.POPUP, false, false, false);

            // Each panel tap advances the counter, but only reaching 22 or 33 swaps the text. That
            // swap hides this panel button. Its callback runs after the text finishes and starts
            // the talent's evolve animation.
            view.smallConvoPanelBtn.OnClickAsObservable().Subscribe(_ =>
            {
                dialogueCounter++;
                if(dialogueCounter == 22 || dialogueCounter == 33)
                {
                    view.SwapText("tutorial_" + dialogueCounter, true, () =>
                    {
                        if(dialogueCounter == 22)
                            view.AnimateEvoPopUp("sickass");
                        else if(dialogueCounter == 33)
                            view.AnimateEvoPopUp("warm");
                    });
                }
            }).AddTo(disposable);

            // Tapping the animation advances the counter once more, e.g. 21 → 22 → 23 in the first
            // round. It shows that line, then points at the claim button and calls
            // evolveView.PopUplast.
            view.evoAnimPanel.OnClickAsObservable().Subscribe(_ =>
            {
                dialogueCounter++;
                view.closeEvoAnim();
                view.SwapText("tutorial_" + dialogueCounter, true, () =>
                {
                    view.TimeToClaim();
                    evolveView.PopUplast();
                });
            }).AddTo(disposable);

            view.claimBtn.OnClickAsObservable().Subscribe(_ =>
            {
                finish(second);
                view.Finish();
            }).AddTo(disposable);
        }

        /// <summary>
        /// Sends the progression event for the round, then clears the step and coin subscriptions.
        /// The first round swaps to tutorial_24 and leads to the studio once that line finishes;
        /// the second round closes the text.
        /// </summary>
        public void finish (bool second)
        {
            if (second)
            {
                view.CloseText();
                GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.HireSecond, true);
            }
            else
            {
                GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Evolve, true);
                view.SwapText("tutorial_" + 24, true, BackToStudio);
            }
            if (!disposable.IsDisposed)
            {
                disposable.Clear();
                disposableCheck.Clear();
            }
        }

        /// <summary>
        /// Repeats the page-dot overlay for building 3: it lights dot 3 and the studio hand, then
        /// waits for one tap on the studio button.
        /// </summary>
        void BackToStudio()
        {
            view.handPage.SetActive(false);
            view.smallConvoBlackPanel.SetActive(true);
            pageSelectionTutorial.gameObject.SetActive(true);
            view.handPageStudio.SetActive(true);
            for (int i = 0; i < realPageSelection.dots.Length; i++)
            {
                pageSelectionTutorial.dots[i].transform.parent.gameObject.SetActive(realPageSelection.dots[i].gameObject.activeInHierarchy);
                if (i == 3)
                {
                    pageSelectionTutorial.dots[i].gameObject.SetActive(true);
                }
            }
            changePageDisposable.Clear();
            view.pageSelectionBtnStudio.OnClickAsObservable().Subscribe(a =>
            {
                view.CloseText();
                view.handPageStudio.SetActive(false);
                view.smallConvoBlackPanel.SetActive(false);
                BuildingScrollSnap.Instance.GotoBuilding(3);
                // Status TUTORIAL with scrolling locked keeps the player on the studio page until
                // PlayActionMovie sees a movie start.
                PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;
                BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;
                PlayActionMovie();
                if (!fsm.isMenuSection.Value)
                    fsm.isMenuSection.Value = true;
                pageSelectionTutorial.gameObject.SetActive(false);

                if (!changePageDisposable.IsDisposed)
                    changePageDisposable.Clear();
            }).AddTo(changePageDisposable);
        }

        /// <summary>
        /// Limits genre choice to genre 0 by disabling every other choose button, and shows the
        /// movie hands. When the first studio reaches PROGRESS it restores normal play and the
        /// genres, then clears disposable, which also ends this subscription.
        /// </summary>
        public void PlayActionMovie()
        {
            List<Genre> genres = SelectGenrePresenter.Instance.genres;  
            for (int i = 1; i < genres.Count; i++)
            {
                genres[i].GetItemView.chooseBtn.interactable = false;
            }

            for (int i = 0; i < view.handMovie.Length; i++)
            {
                view.handMovie[i].SetActive(true);
            }

            SelectStudioPresenter.Instance.studios[0].status
                .Where(w => w == StudioStatus.PROGRESS)
                .Subscribe(_ =>
                {
                    PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
                    BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;
                    for (int i = 0; i < view.handMovie.Length; i++)
                    {
                        view.handMovie[i].SetActive(false);
                    }
                    for (int i = 1; i < genres.Count; i++)
                    {
                        genres[i].GetItemView.chooseBtn.interactable = true;
                    }
                    disposable.Clear();
                })
                .AddTo(disposable);
        }

        /// <summary>
        /// Stores true under the key; callers only test whether the key exists.
        /// </summary>
        private void SaveTutorial(string key)
        {
            Persistence.SaveToString(true, key);
        }

        #endregion
    }
}
