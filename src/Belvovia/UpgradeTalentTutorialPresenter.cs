/*
 * Runs the first-play tutorials for upgrading and hiring talents. Each flow is gated by a
 * persisted key: the flow runs only while its key is absent, and saving the key ends it for good.
 * InitStart decides what starts. The opening conversation begins at once, or when the director
 * level reaches the level that unlocks "Academy". The second-hire flow waits for coin when talent
 * 1 is locked. The third-hire flow hangs off a static event. Steps chain through callbacks handed
 * to the view, and subscriptions live in four CompositeDisposables that are cleared as each stage
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MovementEffects;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belvovia
{
    public class UpgradeTalentTutorialPresenter : MonoBehaviour, InitializerStart
    {
        public UpgradeTalentTutorialView view;

        public EvolveTutorialPresenter evoTutor;
        public PageSelectionView pageSelectionTutorial;
        public PageSelectionView realPageSelection;



        /// <summary>
        /// Persistence keys; Persistence.Exists on a key means that flow is complete, and InitStart
        /// simply re-saves keys that already exist.
        /// </summary>
        String startTutorialKey = "tutorial/upgradetalentstartkey";
        String startSecondHireTutorialKey = "tutorial/upgradesecondtalentstartkey";
        String thirdHireTutorialKey = "tutorial/hirethirdtutorialkey";

        private FSM fsm
        {
            get
            {
                return FSM.Instance;
            }
        }

        private TalentTablePresenter talentPres
        {
            get
            {
                return TalentTablePresenter.Instance;
            }
        }

        /// <summary>
        /// Number of the current "tutorial_N" text. OpeningConvoTutorial resets it to 14 and the
        /// page-selection click sets it to 16, so the next small-convo click shows tutorial_17.
        /// </summary>
        int counter = 21;

        /// <summary>
        /// Holds the opening and first-upgrade subscriptions and the third-hire buttons. It is
        /// emptied with Clear rather than Dispose so later flows can keep adding to it.
        /// </summary>
        CompositeDisposable disposable = new CompositeDisposable();

        /// <summary>
        /// Holds only the "talent 0 passed level 1" watcher, cleared from inside that watcher once
        /// it fires.
        /// </summary>
        CompositeDisposable giveCoinDisposable = new CompositeDisposable();
        /// <summary>
        /// Holds the page-selection click; handlers clear it from within themselves, which is why
        /// they check IsDisposed first.
        /// </summary>
        CompositeDisposable changePageDisposable = new CompositeDisposable();
        /// <summary>
        /// Holds every subscription of the second-hire flow; FinishSecondTalent clears it.
        /// </summary>
        CompositeDisposable secondTalentDisposable = new CompositeDisposable();

        public delegate void HireThirdTalent();
        /// <summary>
        /// Raised through HireThirdTutorial, which does nothing when no handler is attached;
        /// InitStart attaches HireThirdTalentTutorial only while the third-hire key is missing.
        /// </summary>
        public static event HireThirdTalent onHireThird;

        public static void HireThirdTutorial()
        {
            if (onHireThird != null)
            {
                onHireThird();
            }
        }

        /// <summary>
        /// Registers every pending flow, then invokes callback (when non-null) without waiting for
        /// any of them to finish.
        /// </summary>
        public void InitStart(Action callback)
        {   
            // Building already unlocked starts the opening conversation now; otherwise it is
            // deferred until the director level unlocks the Academy.
            if (view.building.unlocked)
            { 
                if (!Persistence.Exists(startTutorialKey))
                {
                    OpeningConvoTutorial();
                }
                else
                {
                    SaveTutorial(startTutorialKey);
                }
            }  
            else
            {
                if (!Persistence.Exists(startTutorialKey))
                {
                    // Requires Database.DirectorLevel to contain an entry whose unlocks is
                    // "Academy"; Array.Find returns null when none matches.
                    int levelToAppear = Array.Find(Database.DirectorLevel.ToArray(), w => w.unlocks == "Academy").level;
                    // Subscribes only when the player has not passed that level. Example: if the
                    // unlock level is 5, a player at 3 starts the tutorial on reaching exactly 5,
                    // while a player at 6 gets no subscription and the key stays unsaved.
                    if (PlayerPersistence.Instance.directorLevel.Value <= levelToAppear)
                    {
                        
                        PlayerPersistence.Instance.directorLevel.Where(w => w == levelToAppear)
                                .Subscribe(_ =>
                                {
                                    // Reports the Evolve progression event before the masked-off
                                    // variant of the opening conversation starts.
                                    GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Evolve);
                                    OpeningConvoTutorial(true);
                                })
                                .AddTo(disposable);
                    }
                }  
                else
                {
                    SaveTutorial(startTutorialKey);
                }
            }

            
            if (!Persistence.Exists(startSecondHireTutorialKey))
            {
                // With talent 1 still locked, waits until coin covers its hire price before arming
                // the level-up button for the hire prompt.
                if (talentPres.talents[1].status.Value == TalentStatus.LOCKED)
                {
                    PlayerPersistence.Instance.coin.Subscribe(coin =>
                    {
                        {
                            if (coin >= talentPres.talents[1].hirePrice.Value)
                            {
                                // Clearing here also disposes this coin subscription, so the
                                // button is armed once, at the first moment the hire becomes
                                // affordable.
                                secondTalentDisposable.Clear();
                                view.levelUpBtn.OnClickAsObservable()
                                        .Subscribe(_ =>
                                        {
                                            // Re-checked at click time: if talent 1 was hired
                                            // meanwhile, the flow is just marked done.
                                            if (talentPres.talents[1].status.Value == TalentStatus.LOCKED)
                                            {
                                                GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.HireSecond);
                                                view.openText("tutorial_30", false, true, () =>
                                                {
                                                    secondTalentDisposable.Clear();
                                                    fsm.isMenuSection.Value = true;
                                                    // The hire flow needs building 2 on screen; from any
                                                    // other building the page-selection step runs first
                                                    // to move there.
                                                    if (fsm.buildingNumber.Value != 2)
                                                    {

                                                        SecondTalentHireInitTutorial();
                                                    }
                                                    else
                                                    {
                                                        StartSecondHireTutorial();
                                                    }
                                                    
                                                }, TutorialConvo.NORMAL);
                                            }
                                            else
                                            {
                                                SaveTutorial(startSecondHireTutorialKey);
                                            }
                                        })
                                        .AddTo(secondTalentDisposable);
                            }
                            
                        }
                    }).AddTo(secondTalentDisposable);
                }
                else
                {
                    // Talent 1 is already hired but the key is missing, so the flow resumes
                    // directly.
                    if (fsm.buildingNumber.Value != 2)
                    {
                        SecondTalentHireInitTutorial();
                    }
                    else
                    {
                        
                        StartSecondHireTutorial();
                    }
                }

                
            }
            else
            {
                SaveTutorial(startSecondHireTutorialKey);
            }
            
            if (!Persistence.Exists(thirdHireTutorialKey))
            {
                onHireThird += HireThirdTalentTutorial;
                // The Count check guards index 2; if the third talent is already unlocked, the
                // event is raised immediately.
                if (talentPres.talents.Count > 2 && talentPres.talents[2].status.Value != TalentStatus.LOCKED)
                {
                    HireThirdTutorial();
                }
            }
            else
            {
                SaveTutorial(thirdHireTutorialKey);
            }
            if (callback != null) callback();
        }

        /// <summary>
        /// Unsubscribes before anything else so the event cannot rerun this tutorial. The key is
        /// saved immediately, before the player dismisses the text.
        /// </summary>
        public void HireThirdTalentTutorial()
        {
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.ThirdSlot);
            onHireThird -= HireThirdTalentTutorial;
            view.skipTextBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skipText();
            }).AddTo(disposable);
            
                view.openText("tutorial_37", true, false, null, TutorialConvo.NORMAL);

                // Closing the small convo reports completion, hands off to the second studio's
                // third-talent tutorial and drops these button subscriptions.
                view.smallConvoButton.OnClickAsObservable().Subscribe(_ =>
                {
                    view.CloseText();
                    GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.ThirdSlot, true);
                    SelectStudioPresenter.Instance.studios[1].TutorialThirdTalent();
                    disposable.Clear();
                }).AddTo(disposable);
            
            
            SaveTutorial(thirdHireTutorialKey);
        }

        /// <summary>
        /// Shows a tutorial copy of the page selector that mirrors which real dots and indicators
        /// are visible, forcing dot 2 on with a hand pointer; clicking it moves to building 2 and
        /// starts the hire step.
        /// </summary>
        void SecondTalentHireInitTutorial()
        {
            view.smallBlackPanel.SetActive(true);
            pageSelectionTutorial.gameObject.SetActive(true);
            // Indexes the tutorial arrays by the real selector's dot count, so both selectors need
            // at least that many entries.
            for (int w = 0; w < realPageSelection.dots.Length; w++)
            {
                pageSelectionTutorial.dots[w].transform.parent.gameObject.SetActive(realPageSelection.dots[w].gameObject.activeInHierarchy);

                pageSelectionTutorial.indicator[w].SetActive(realPageSelection.indicator[w].activeInHierarchy);

                if (w == 2)
                {
                    pageSelectionTutorial.dots[w].gameObject.SetActive(true);
                    view.handPage.SetActive(true);
                }
            }
            view.pageSelectionBtn.OnClickAsObservable().Subscribe(a =>
            {
                view.smallBlackPanel.SetActive(false);
                if (!fsm.isMenuSection.Value)
                {

                    fsm.isMenuSection.Value = true;
                }
               BuildingScrollSnap.Instance.GotoBuilding(2);
                pageSelectionTutorial.gameObject.SetActive(false);
                view.handPage.SetActive(false);
            
                // Blocks talent 0's upgrade so the only available action is hiring talent 1.
                talentPres.talents[0].disableUpgrade();
                
                StartSecondHireTutorial();
                
                // Clear runs from inside this handler and disposes its own subscription, so the
                // click acts once.
                if (!changePageDisposable.IsDisposed)
                {
                    changePageDisposable.Clear();
                }
                
            }).AddTo(changePageDisposable);
        }

        void StartSecondHireTutorial()
        {

            // TUTORIAL status plus the horizontal scroll lock keep the player on the current
            // building during the hire.
            PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;
            if (talentPres.talents[1].status.Value == TalentStatus.LOCKED)
            {
                talentPres.talents[0].disableUpgrade();
                talentPres.talents[1].GetItemView.handHire.SetActive(true);
                
                // Hiring talent 1 through the empty hire button swaps to tutorial_31, whose
                // callback starts the charisma upgrade.
                talentPres.talents[1].GetItemView.hireBtn_empty.OnClickAsObservable().Subscribe(_ =>
                {
                    view.SwapText("tutorial_31", false, MaskingTalent.NONE, true, UpgradeCharismaTutorial); //after hire second Talent
                }).AddTo(secondTalentDisposable);
            }
            else
            {
                // Shows the prompt only when (10 − level) + charisma ≥ 5 and level < 10. Example:
                // level 7, charisma 2 gives 3 + 2 = 5, so it shows; level 9, charisma 0 gives 1,
                // so the key is saved and the flow ends.
                if (((10 - talentPres.talents[1].level.Value) + talentPres.talents[1].charisma.Value >= 5) && (talentPres.talents[1].level.Value < 10))
                {
                    view.openText("tutorial_31", false, true, UpgradeCharismaTutorial, TutorialConvo.NORMAL); //after hire second Talent
                }
                else
                {
                    SaveTutorial(startSecondHireTutorialKey);
                }
            }
        }

        public void UpgradeCharismaTutorial()
        {
            // Tops coin up by the shortfall to tutorialEvolveBonus, spawning the coins at y 1.25
            // in the menu section and 1.5 otherwise.
            if (!PlayerPersistence.Instance.IsEnough(CostType.COIN, Database.World.tutorialEvolveBonus))
            {
                Bonus.BonusPresenter.Instance.AppearCoinManyTutorial(Database.World.tutorialEvolveBonus - PlayerPersistence.Instance.coin.Value, new Vector2(0, 1 + (FSM.Instance.isMenuSection.Value ? 0.25f : 0.5f)));
            }
            talentPres.talents[1].upgradeCharismaOnly();

            PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIALSECONDEVOLVE;
            // UniRx ReactiveProperty emits its current value on subscribe, so a talent already at
            // level 10 finishes at once.
            talentPres.talents[1].level.Where(w => w >= 10).Subscribe(_ =>
            {
                FinishSecondTalent();
            }).AddTo(secondTalentDisposable);

        }

        /// <summary>
        /// Two variants. From the director-level trigger (true), the view is reset and tutorial_14
        /// appears as a popup after 0.5 s, advanced by the level-up button through changeConvo.
        /// Otherwise tutorial_14 shows at once and the small convo button swaps to tutorial_15.
        /// Both paths end in StartTutorial.
        /// </summary>
        public void OpeningConvoTutorial(bool disableMasking = false)
        {
            counter = 14;
   
            view.skipTextBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skipText();
            }).AddTo(disposable);
   
            UnityEngine.UI.Button btn;
            if (disableMasking)
            {
                view.BackToDefault();
                Timing.RunCoroutine(firstConvo(), "firstconvo");
                btn = view.levelUpBtn;
            }
            else
            {
                view.openText("tutorial_" + counter, false, disableMasking, null, TutorialConvo.NORMAL);
                view.handClaim.SetActive(true);
                btn = view.smallConvoButton;
           }
            // Incremented to 15 before the click handler exists, so the swap shows tutorial_15.
            counter++;
            btn.OnClickAsObservable().Subscribe(w =>
            {
                view.handClaim.SetActive(false);
                if (disableMasking)
                {
                    Timing.RunCoroutine(changeConvo(), "changeconvo");
                }
                else
                {
                    view.SwapText("tutorial_" + counter, false, MaskingTalent.NONE, true, StartTutorial);
                }
            }).AddTo(disposable);
        }

        /// <summary>
        /// The 0.45 s pause lets the popup close behind the dark panel before tutorial_15 opens.
        /// </summary>
        IEnumerator<float> changeConvo()
        {
            view.CloseText();
            view.smallBlackPanel.SetActive(true);
            yield return Timing.WaitForSeconds(0.45f);
            view.openText("tutorial_15", false, true, StartTutorial, TutorialConvo.NORMAL);
        }

        IEnumerator<float> firstConvo()
        {
            yield return Timing.WaitForSeconds(0.5f);
            view.openText("tutorial_14", false, true, ()=>
            {
                view.handClaim.SetActive(true);
            }, TutorialConvo.POPUP);
        }

        public void StartTutorial()
        {
            Timing.RunCoroutine(delayStartTutorial());
        }

        /// <summary>
        /// Clears the three earlier groups first, so buttons wired during the opening conversation
        /// stop advancing it.
        /// </summary>
        IEnumerator<float> delayStartTutorial()
        {

            disposable.Clear();
            giveCoinDisposable.Clear();
            changePageDisposable.Clear();
            view.pageTutorialOpen();


            // Moving to building 2 sets counter to 16; the convo handler below then steps 17, 18,
            // 19 with the masks that fit each text.
            view.pageSelectionBtn.OnClickAsObservable().Subscribe(a =>
            {
                BuildingScrollSnap.Instance.GotoBuilding(2);
                if (!fsm.isMenuSection.Value)
                {
                    
                    fsm.isMenuSection.Value = true;
                }
                PlayerPersistence.Instance.gameStatus = GameStatus.TUTORIAL;
                BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;
                view.movetoAcademyTutorial();
                counter = 16;
                pageSelectionTutorial.gameObject.SetActive(false);
                view.handPage.SetActive(false);
                if (!changePageDisposable.IsDisposed)
                {
                    changePageDisposable.Clear();
                }
            }).AddTo(changePageDisposable);

            view.smallConvoButton.OnClickAsObservable().Subscribe(_ =>
            {
                counter++;

                if (counter == 17)
                {
                    view.SwapText("tutorial_" + counter, false, MaskingTalent.BUTTON, false);
                }
                else if (counter == 18)
                {
                    view.SwapText("tutorial_" + counter, false, MaskingTalent.UPGRADE, false);
                }
                else if (counter == 19)
                {
                    // Tutorial_19's close callback enables the upgrade, watches for talent 0
                    // passing level 1, tops up coin to tutorialBonus when short, and limits talent
                    // 0 to physical upgrades.
                    view.SwapText("tutorial_" + counter, false, MaskingTalent.NONE, true, () =>
                    {
                        view.upgradeTalentTutorial();
                        talentPres.talents[0].level.Where(count => count > 1).Subscribe(w =>
                        {
                            view.CloseText();
                            giveCoinDisposable.Clear();
                        })
                        .AddTo(giveCoinDisposable);


                        if (!PlayerPersistence.Instance.IsEnough(CostType.COIN, Database.World.tutorialBonus))
                        {
                            Bonus.BonusPresenter.Instance.AppearCoinManyTutorial(Database.World.tutorialBonus - PlayerPersistence.Instance.coin.Value, new Vector2(0, 1 + (FSM.Instance.isMenuSection.Value ? 0.25f : 0.5f)));
                        }


                        talentPres.talents[0].upgradePhysicalOnly();
                    });
                }
                else
                {
                    view.SwapText("tutorial_" + counter, false, MaskingTalent.NONE, false);
                }
            }).AddTo(disposable);



            // The page and convo handlers are registered before this 0.2 s wait; the skip button
            // and the page overlay come after it.
            yield return Timing.WaitForSeconds(0.2f);

            view.skipTextBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skipText();
            }).AddTo(disposable);

            pageSelectionTutorial.gameObject.SetActive(true);
            for (int w = 0; w < realPageSelection.dots.Length; w++)
            {
                pageSelectionTutorial.dots[w].transform.parent.gameObject.SetActive(realPageSelection.dots[w].gameObject.activeInHierarchy);

                pageSelectionTutorial.indicator[w].SetActive(realPageSelection.indicator[w].activeInHierarchy);

                if (w == 2)
                {
                    pageSelectionTutorial.dots[w].gameObject.SetActive(true);
                    view.handPage.SetActive(true);
                }
            }


            // Talent 0 reaching level 10 ends the first-upgrade tutorial.
            talentPres.talents[0].level.Where(count => count >= 10).Subscribe(_ =>
            {
                Finish();
            }).AddTo(disposable);

        }

        /// <summary>
        /// Returns status to NORMAL and starts evolve tutorial 0. Clearing disposable also removes
        /// the level watcher that called this.
        /// </summary>
        public void Finish()
        {

            PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
            evoTutor.startEvoTutorial(0);
            SaveTutorial(startTutorialKey);
            disposable.Clear();
        }

        /// <summary>
        /// Hides the hire hand, starts evolve tutorial 1 with the extra flag set, saves the
        /// second-hire key and drops all second-hire subscriptions.
        /// </summary>
        public void FinishSecondTalent()
        {
            talentPres.talents[1].GetItemView.handHire.SetActive(false);
            view.CloseText();
            evoTutor.startEvoTutorial(1, true);
            SaveTutorial(startSecondHireTutorialKey);
            secondTalentDisposable.Clear();
        }

        //To save persistence data that tutorial already done so it won't be repeated
        public void SaveTutorial(String tutorial)
        {
            // Stores true under the key; Persistence.Exists on that key then skips the flow on
            // later runs.
            Persistence.SaveToString(true, tutorial);
        }
    }
}
