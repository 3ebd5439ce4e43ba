/*
 * Runs the first-matching tutorial dialogue and the training step after it, recording each
 * finished stage as a persisted key. Initialize starts the dialogue, or calls the finish callback
 * at once if the first-matching key already exists. StartTutorial wires the skip and conversation
 * buttons, and the second conversation tap calls finish, which saves the key, invokes the stored
 * callback and arms the claim button. The claim dialogue ends in BacktoAcademy, which mirrors the
 * real page selector into a tutorial overlay. After the page button is pressed it watches the
 * first talent's level until it reaches 25, then saves the training key; InitStart reopens that
 * training dialogue on a later start when the level is between 10 and 24.
 */
using DG.Tweening;
using MovementEffects;
using Parse;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belvovia
{
    public class FirstMatchingTutorialPresenter : MonoBehaviour, InitializerStart
    {
        private FSM fsm { get { return FSM.Instance; } }
        /// <summary>
        /// Persisted flag keys: any value stored under a key marks that stage done, which is all
        /// that Persistence.Exists checks here.
        /// </summary>
        private string startTutorialKey = "tutorial/firstmatch";
        private string secondTrainingKey = "tutorial/secondtraining";
        public FirstMatchingTutorialView view;
        public System.Action callback;
        public Action[] callbackMasking;
        /// <summary>
        /// Number suffix of the current dialogue term: the dialogue opens on tutorial_27, the first
        /// tap moves to 28 and the second tap pushes it to 29, which ends the dialogue.
        /// </summary>
        private int counter = 27;
        private Studio studio;
        /// <summary>
        /// disposable holds the conversation-button, claim-button and level subscriptions;
        /// changePageDisposable holds only the page-button subscription so it can be dropped on its
        /// own.
        /// </summary>
        CompositeDisposable disposable = new CompositeDisposable();
        CompositeDisposable changePageDisposable = new CompositeDisposable();
        public void InitStart(System.Action callback)
        {
            if (Persistence.Exists(startTutorialKey))
            {

                if (!Persistence.Exists(secondTrainingKey))
                {
                    // The training step resumes only for a returning player whose first talent
                    // level is at least 10 and below 25: level 12 reopens tutorial_29, while level
                    // 25 or above does not.
                    if (TalentTablePresenter.Instance.talents[0].level.Value < 25 && TalentTablePresenter.Instance.talents[0].level.Value >= 10)
                    {
                        GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Training);
                        view.openText("tutorial_29", false, false, true, BacktoAcademy);
                    }
                }
                else
                {
                    SaveTutorial(secondTrainingKey);
                }
            }
            // The callback runs on every path, after any dialogue has been opened.
            if (callback != null)
            {
                callback();
            }
        }

        public PageSelectionView pageSelectionTutorial;
        public PageSelectionView realPageSelection;

        public void Initialize(System.Action finishCallback, Action[] callbackMasking, Studio studio)
        {

            if (!Persistence.Exists(startTutorialKey))
            {
                // These are stored only when the dialogue starts; callbackMasking needs at least
                // two entries, one called at open and one at the first tap.
                this.callback = finishCallback;
                this.callbackMasking = callbackMasking;
                this.studio = studio;
                StartTutorial();

            }
            else
            {
                // With the key already present, completion is reported immediately so the caller
                // is not held up, and the key is written again.
                finishCallback();
                SaveTutorial(startTutorialKey);
            }
        }
        public void StartTutorial()
        {
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.FirstMatching);
            // Clearing first drops button subscriptions from any earlier start, so a single tap is
            // not handled twice.
            disposable.Clear();
            view.openText("tutorial_" + counter, false, false, false);
            callbackMasking[0]();
            view.skipTextBtn.OnClickAsObservable().Subscribe(_ => { view.skipText(); }).AddTo(disposable);
            view.smallConvoButton.OnClickAsObservable().Subscribe(_ =>
            {
                counter++;
                // Counter 28 swaps to the second line; counter 29 closes the dialogue and
                // finishes.
                if (counter > 28)
                {
                    view.CloseText();
                    finish();
                }
                else
                {

                    view.SwapText("tutorial_" + counter, studio, false);
                    callbackMasking[1]();
                }
            }).AddTo(disposable);
        }
        public void finish()
        {
            SaveTutorial(startTutorialKey);
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.FirstMatching, true);
            callback();
            if (!disposable.IsDisposed)
            {
                // Clear removes the conversation and skip subscriptions but leaves the composite
                // usable for the claim subscription added next.
                disposable.Clear();
            }
            view.claimBtn.OnClickAsObservable().Subscribe(_ =>
            {
                GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Training);
                // disableMasking is true, so the view hides the conversation button and calls
                // BacktoAcademy once this line has finished.
                view.openText("tutorial_29", false, false, true, BacktoAcademy, TutorialConvo.NORMAL);
            }).AddTo(disposable);
        }

        private void BacktoAcademy()
        {
            pageSelectionTutorial.gameObject.SetActive(true);
            view.smallBlackPanel.SetActive(true);
            // Copies each real dot's parent visibility and indicator state into the overlay; the
            // overlay's dots and indicator arrays must be at least as long as the real dots array.
            for (int i = 0; i < realPageSelection.dots.Length; i++)
            {
                pageSelectionTutorial.dots[i].transform.parent.gameObject.SetActive(realPageSelection.dots[i].gameObject.activeInHierarchy);
                pageSelectionTutorial.indicator[i].SetActive(realPageSelection.indicator[i].activeInHierarchy);
                // Page index 2 is always shown in the overlay, with the hand pointing at it,
                // matching GotoBuilding(2) below.
                if (i == 2)
                {
                    pageSelectionTutorial.dots[i].gameObject.SetActive(true);
                    view.handPage.SetActive(true);
                }
            }
            view.pageSelectionBtn.OnClickAsObservable().Subscribe(a =>
            {                
                TalentTablePresenter.Instance.talents[0].UpgradeAll(false);
                view.smallBlackPanel.SetActive(false);
                if (!fsm.isMenuSection.Value)
                {
                    fsm.isMenuSection.Value = true;
                }
                // The view is held on building 2 with horizontal scrolling off and the status set
                // to TUTORIAL until the level reaches 25.
                BuildingScrollSnap.Instance.GotoBuilding(2);
                PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;
                BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;
                pageSelectionTutorial.gameObject.SetActive(false);
                TalentTablePresenter.Instance.talents[0].level.Where(level => level >= 14).Subscribe(_ =>
                {
                    view.CloseText();
                }).AddTo(disposable);

                // At level 25 the settings above are restored, the training key is saved and
                // disposable is cleared, which also ends the level-14 subscription.
                TalentTablePresenter.Instance.talents[0].level.Where(x => x >= 25).Subscribe(_ =>
                {
                    TalentTablePresenter.Instance.talents[0].UpgradeAll(true);
                    SaveTutorial(secondTrainingKey);
                    GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Training, true);
                    PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
                    BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;
                    disposable.Clear();
                }).AddTo(disposable);
                view.handPage.SetActive(false);
                // Clearing this composite disposes the page-button subscription itself, so the
                // button is handled only once.
                if (!changePageDisposable.IsDisposed)
                {
                    changePageDisposable.Clear();
                }
            }).AddTo(changePageDisposable);
        }

        /// <summary>
        /// The parameter shadows the field of the same name; whichever key is passed in is marked
        /// done.
        /// </summary>
        public void SaveTutorial(string startTutorialKey)
        {            
            Persistence.SaveToString(true, startTutorialKey);
        }
    }
}
