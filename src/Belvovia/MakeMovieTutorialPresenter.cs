/*
 * Runs the make-movie tutorial for a player with no movies yet, tying view buttons, the
 * menu-section flag and the studio status to a chain of dialogue lines. InitStart sets up every
 * subscription in four CompositeDisposable groups and, on a waiting studio, opens the first page.
 * The conversation tap leads to tutorial_11, entering the menu section opens the make-movie step,
 * the make-movie button leads to tutorial_12 and four screen taps, and a finished movie launches
 * the next step. PotatoMeterTutorial's claim button ends the sequence through finish, which levels
 * the player up and clears every group.
 */
using System;
using UniRx;
using UnityEngine;
using Parse;

namespace Belvovia
{
    public class MakeMovieTutorialPresenter : MonoBehaviour, InitializerStart
    {
        private PlayerPersistence player { get { return PlayerPersistence.Instance; } }
        private FSM fsm { get { return FSM.Instance; } }
        private string tutorialStudioKey = "tutorial/makemoviestudio";
        private string tutorialStartStudioKey = "tutorial/startstudio";
        public GameObject PageSelectionAnim;
        /// <summary>
        /// Suffix of the dialogue term; each conversation-panel tap adds one, so the first tap
        /// shows tutorial_11.
        /// </summary>
        private int counter = 10;
        public MakeMovieTutorialView view;
        public Studio studio;
        public AudioSource bgm;
        /// <summary>
        /// Screen taps counted by TapProgress after the make-movie step.
        /// </summary>
        private int tapCounter;
        public bool tutorial;


        CompositeDisposable newPageDisposable = new CompositeDisposable();
        CompositeDisposable finishMovieDisposable = new CompositeDisposable();
        CompositeDisposable makeMovieDisposable = new CompositeDisposable();
        CompositeDisposable levelUpDisposable = new CompositeDisposable();
        public void InitStart(System.Action callback)
        {
            // All of the setup below is skipped once a movie exists; only the callback still runs.
            if (player.movieCount.Value == 0)
            {
                finishMovieDisposable.Clear();
                makeMovieDisposable.Clear();
                levelUpDisposable.Clear();
                if (!Persistence.Exists(tutorialStudioKey))
                {
                    newPageDisposable.Clear();
                    tutorial = true;
                    view.smallConvoPanelBtn.OnClickAsObservable().Subscribe(_ =>
                        {
                            counter++;
                            view.SwapText("tutorial_" + counter, TutorialConvo.SMALL, false, true, () =>
                            {
                                view.handPage.SetActive(true);
                                PageSelectionAnim.SetActive(true);
                            });
                        }).AddTo(newPageDisposable);

                    fsm.isMenuSection.Where(w => w == (true)).Subscribe(_ =>
                    {
                        view.CloseText();
                        view.makeMovieTutorial();
                        PageSelectionAnim.SetActive(false);
                        if (!newPageDisposable.IsDisposed)
                        {
                            // Dispose, unlike Clear, leaves the composite unusable, and anything
                            // added to it afterwards is disposed at once; it also ends the button
                            // subscription above, so both respond only until the menu opens.
                            newPageDisposable.Dispose();
                        }
                    }).AddTo(newPageDisposable);
                }
                else
                {
                    SaveMakeMovieStudio();
                }

                view.makeMovieBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    view.tapProgressingTutorial();
                    tutorial = false;
                    // counter is forced to 11 and then incremented, so this line is always
                    // tutorial_12 whatever earlier taps did.
                    counter = 11;
                    counter++;
                    view.SwapText("tutorial_" + counter, TutorialConvo.SMALL, false, true, () =>
                    {
                        view.handTapProgressing.SetActive(true);
                        // The tap handler is attached only after the line finishes, so taps during
                        // typing are not counted.
                        TapAnywherePresenter.onTapE += TapProgress;
                        SaveMakeMovieStudio();

                    });

                }).AddTo(makeMovieDisposable);

                studio.status.Where(w => w == StudioStatus.FINISH).Subscribe(_ =>
                {
                    view.launchMovieTutorial();
                    view.handTapProgressing.SetActive(false);
                    tutorial = true;
                }).AddTo(finishMovieDisposable);

                view.skipTextBtn.OnClickAsObservable().Subscribe(_ => { view.skipText(); }).AddTo(levelUpDisposable);

                // The opening page runs only for a studio in WAIT status, after the entername step
                // and before startstudio is saved; StartTutorial saves that key, so this runs
                // once.
                if (!Persistence.Exists(tutorialStartStudioKey) && Persistence.Exists("tutorial/entername") && studio.status.Value == StudioStatus.WAIT)
                {
                    StartTutorial();

                    view.pageTutorialOpen();
                    // bgm is stopped right after StartTutorial plays it, so the page opens with no
                    // music.
                    bgm.Stop();
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        public void TapProgress()
        {
            tapCounter++;
            // The fourth tap detaches the handler, closes the text and drops the make-movie button
            // subscription.
            if (tapCounter > 3)
            {
                TapAnywherePresenter.onTapE -= TapProgress;
                view.CloseText();
                if (!makeMovieDisposable.IsDisposed)
                {
                    makeMovieDisposable.Clear();
                }
            }
        }
        public void claimTutorial()
        {
            view.claimTutorial();
            if (!finishMovieDisposable.IsDisposed)
            {
                // Disposing stops the finished-movie subscription from launching that step again.
                finishMovieDisposable.Dispose();
            }        
        }

        public void StartTutorial()
        {
            TopUIPresenter.Instance.Open();
            bgm.Play();
            view.startTutorial();
            SaveStartStudio();

        }

        public void finish()
        {
            // Clear, not Dispose, keeps each group usable; the IsDisposed checks skip groups
            // already disposed in InitStart or claimTutorial.
            player.LevelUp();
            if (!makeMovieDisposable.IsDisposed)
            {
                makeMovieDisposable.Clear();
            }
            if (!levelUpDisposable.IsDisposed)
            {
                levelUpDisposable.Clear();
            }
            if (!finishMovieDisposable.IsDisposed)
            {
                finishMovieDisposable.Clear();
            }
            if (!newPageDisposable.IsDisposed)
            {
                newPageDisposable.Clear();
            }
        }

        public void PotatoMeterTutorial(System.Action callback)
        {
            // Clearing drops the make-movie button subscription before the claim subscription is
            // added to the same group.
            makeMovieDisposable.Clear();
            view.openText("tutorial_13", TutorialConvo.POPUP, false, true, callback);

            // finish clears makeMovieDisposable, which holds this subscription, so the claim is
            // handled only once.
            view.claimBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.Finish();
                view.CloseText();
                finish();
            }).AddTo(makeMovieDisposable);
        }

        private void SaveStartStudio()
        {
            Persistence.SaveToString(true, tutorialStartStudioKey);
        }

        private void SaveMakeMovieStudio()
        {
            Persistence.SaveToString(true, tutorialStudioKey);
        }
    }
}
