/*
 * Runs the research factory tutorial as a chain of button subscriptions on
 * ResearchFactoryTutorialView. InitStart either shows the page hint, when the start key has not
 * been saved, or initializes the bundle and re-saves the key. StartTutorial wires the dialogue,
 * skip and loot-box buttons and steps through lines with a counter. PopUpTutorial replaces those
 * handlers to wait for booster claims and a last line, and Finish drops them. All handlers share
 * one CompositeDisposable, so each stage's Clear removes the previous stage's subscriptions.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;
using System;
using Belvovia.PopUp;

namespace Belvovia
{
    public class ResearchFactoryTutorialPresenter : MonoBehaviour, InitializerStart
    {
        public ResearchFactoryTutorialView view;
        [HideInInspector]
        public bool OpenCrate;
        [HideInInspector]
        public bool Tutorial;

        public string startTutorialKey = "tutorial/researchstart";
        public Bundle bundle;

        /// <summary>
        /// Number of the line on screen; it starts at 45 to match the line movetoResearchTutorial
        /// opens and is not reset by StartTutorial.
        /// </summary>
        private int counter = 45;
        CompositeDisposable disposable = new CompositeDisposable();
        private static ResearchFactoryTutorialPresenter instance;
        /// <summary>
        /// Found lazily with FindObjectOfType and cached; Unity's null check also triggers a new
        /// search once the cached object is destroyed.
        /// </summary>
        public static ResearchFactoryTutorialPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<ResearchFactoryTutorialPresenter>();
                }
                return instance;
            }

        }

        private TVShowTablePresenter tvPres
        {
            get
            {
                return TVShowTablePresenter.Instance;
            }
        }

        public void InitStart(Action callback)
        {
            if (!Persistence.Exists(startTutorialKey))
            {
                view.pageTutorialOpen();
            }
            else
            {
                bundle.Initialize(Database.Bundle[0]);
                SaveStartTutorial();
            }
            // The callback runs in both branches, so initialization continues either way.
            if (callback != null)
                callback();
        }

        public void StartTutorial()
        {
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.ResearchFactory, false);
            disposable.Clear();
            view.movetoResearchTutorial();
            Tutorial = true;
            PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;

            view.skipTextBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skipText();

            }).AddTo(disposable);

            // Each tap advances the counter first. At 46 it shows the masked star-point line. At
            // 48 it hides the dialogue button and, once typed, points at the loot box. Any other
            // value swaps in a plain line.
            view.smallConvoPanelBtn.OnClickAsObservable().Subscribe(_ =>
            {
                counter++;
                if(counter == 46)
                {
                    view.SwapText("tutorial_" + counter, true);
                }else if (counter == 48)
                {
                    view.SwapText("tutorial_" + counter, false, true, () => {
                        view.OpenCrateTutorial();
                    });
                }
                else
                {
                    view.SwapText("tutorial_" + counter, false);
                    
                }
            }).AddTo(disposable);

            // Opening the crate ends this stage: game status returns to NORMAL, the dialogue
            // closes and scrolling is unlocked.
            view.lootBoxButton.OnClickAsObservable().Subscribe(_ =>
            {
                OpenCrate = true;
                PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
                view.finishOpenCrateTutorial();
            }).AddTo(disposable);
        }

        public void PopUpTutorial()
        {
            // Sets 49 so the closing line is tutorial_49; the start key is saved here.
            counter = 49;
            disposable.Clear();
            SaveStartTutorial();
            int boosterCount = 0;
            int boosterlength = ResearchPopUpPresenter.Instance.booster.boosterArray.Length;
            view.claimBtn.OnClickAsObservable().Subscribe(_ =>
            {
                boosterCount++;
                if (boosterCount >= boosterlength)
                {
                    view.openText("tutorial_" + counter, false);
                    view.smallConvoPanelBtn.OnClickAsObservable().Subscribe(w =>
                    {
                        Finish();
                        GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.ResearchFactory,true);
                    }).AddTo(disposable);
                }
            }).AddTo(disposable);
        }

        /// <summary>
        /// Closes the dialogue, clears both flags and drops every subscription, skipping Clear on a
        /// disposed container.
        /// </summary>
        public void Finish()
        {
            view.Finish();
            OpenCrate = false;
            Tutorial = false;
            if (!disposable.IsDisposed)
            {
                disposable.Clear();
            }
        }


        public void SaveStartTutorial()
        {
            Persistence.SaveToString(true, startTutorialKey);
        }
    }
}
