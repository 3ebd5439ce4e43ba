/*
 * Runs the research crate reveal as a large FSM popup state whose custom data is a Booster.
 * OnEnter may start the research tutorial, shows the first booster entry and counts one loot box
 * claim toward achievements. It then subscribes the claim and skip buttons. Each claim press
 * advances a counter captured by the handler. While entries remain, a MEC coroutine plays the
 * view's transition, waits 0.2 s and opens the next entry; after the last entry, Confirm leaves
 * the state. OnExit disposes the subscriptions and closes the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;

//UniRx
using UniRx;
using UnityEngine;

//MovementEffects
using MovementEffects;

//Bedivere
using Bedivere.DelayedFunction;
using Bedivere.FSM;

using Belvovia.Achievements;

namespace Belvovia.PopUp
{
    public class ResearchPopUpPresenter : PopUpLargePresenter, InitializerAwake
    {
        public ResearchPopUpView view;
        public Booster booster;
        public ResearchFactoryTutorialPresenter researchTutor;

        //Singletone
        private static ResearchPopUpPresenter instance;
        public static ResearchPopUpPresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<ResearchPopUpPresenter>();
                return instance;
            }
        }

        public void InitAwake(Action callback)
        {
            view.Initialize();
            if (callback != null)
                callback();
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);
            // customData must be a Booster; any other value leaves booster null.
            booster = customData as Booster;

            if(researchTutor.OpenCrate)
            {
                researchTutor.PopUpTutorial();
            }

            // A local counter captured by the claim handler, so each time the state is entered the
            // reveal starts again at entry 0.
            int counter = 0;
            view.Open(booster, counter);

            // Counted once per opening, before any entry is claimed.
            AchievementPresenter.Instance.AddPoint(AchievementTypes.LOOTBOX_CLAIM, 1d);
            view.claimBtn.OnClickAsObservable().Subscribe(_ =>
            {
                counter++;

                // Example: with a three-entry boosterArray, the first two presses open entries 1
                // and 2, and the third press reaches 3 and calls Confirm.
                if (counter < booster.boosterArray.Length)
                {
                    Timing.RunCoroutine(nextBooster(counter));
                }
                else
                {
                    Confirm();
                }
            })
                .AddTo(disposables);

            view.skipBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skip();
                view.skipBtn.gameObject.SetActive(false);
            })
                .AddTo(disposables);

            defaultThings.Open();
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            if (this.disposables.Count > 0)
            {
                this.disposables.Clear();
            }
            view.Close();
        }

        /// <summary>
        /// The counter is passed by value, so the coroutine opens the entry that was current when
        /// it started, even if another press comes during the 0.2 s wait.
        /// </summary>
        IEnumerator<float> nextBooster(int counter)
        {
            view.nextBooster();
            yield return Timing.WaitForSeconds(0.2f);
            view.Open(booster, counter);
        }

        public void Confirm()
        {
            // When buildingNumber is 1, the popup clears into building state index 1; otherwise it
            // only pops back.
            if(FSM.Instance.buildingNumber.Value==1)
            {
                FSM.Instance.GoToClearState(FSM.Instance.stateBuilding[1], TransitionType.Building, null);
            }
            else
            {
                FSM.Instance.PopState(TransitionType.PopUp, null);
            }
        }

        public void Cancel()
        {
            FSM.Instance.PopState(TransitionType.PopUp, null);
        }
    }
}
