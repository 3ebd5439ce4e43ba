/*
 * Drives the research building as a state. On start it tags its spots as research spots and
 * prepares the building view. On entry it starts the tutorial if it has not been started, unlocks
 * or animates the building, and pushes the research table state. Menu visibility follows building
 * number 1, which is assigned to this building.
 */
using DG.Tweening;
using Bedivere.FSM;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using MovementEffects;

namespace Belvovia
{
    public class ResearchPresenter : BuildingPresenter
    {
        public ResearchViewManager viewManager;
        public ResearchBuildingView viewBuilding;
        public ResearchMenuView viewMenu;
        private int buildingNumber;
        public Bundle bundle;
        public ResearchFactoryTutorialPresenter researchTutor;

        private static ResearchPresenter instance;
        public static ResearchPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<ResearchPresenter>();
                }
                return instance;
            }
        }

        public override void InitStart(Action callback)
        {
            base.InitStart(callback);
            buildingNumber = 1;
            for(int i=0; i<spots.Length; i++)
            {
                spots[i].buildingType = BuildingType.RESEARCH;
            }
            viewManager.OnInit();
            OnCloseMenu();
            if (callback != null) callback();
        }

        public override void AnimBuilding()
        {
            viewBuilding.PlayAnimation(spots);
        }

        /// <summary>
        /// A locked building gets its unlock spawn instead of the action animation; returning by
        /// Pop neither animates nor re-initializes the bundle, and the table state is pushed in
        /// every case.
        /// </summary>
        public override void OnEnter(IBFSMState previous, System.Object customData, TransitionCause cause, TransitionType type)
        {
            if (!Persistence.Exists(researchTutor.startTutorialKey))
            {
                researchTutor.StartTutorial();
            }
            if (!viewManager.unlocked)
            {
                viewManager.SpawnBuilding();
            }
            else if (cause != TransitionCause.Pop)
            {
                viewBuilding.PlayAnimation(spots);
                bundle.Initialize(Database.Bundle[0]);
            }
            FSM.PushState(FSM.stateResearchFactoryTable, TransitionType.Building, null);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {

        }

        /// <summary>
        /// Opens the menu when building 1 lies within the scrolled range, inclusive, in either
        /// direction: from 0 to 2 it opens, from 3 to 2 it does not, and equal previous and next
        /// open nothing.
        /// </summary>
        public override void OnOpenMenu(int previous, int next)
        {
            if ((previous < next && Mathf.Clamp(buildingNumber, previous, next) == buildingNumber) ||
                (previous > next && Mathf.Clamp(buildingNumber, next, previous) == buildingNumber))
            {
                viewMenu.Open();
            }
        }

        /// <summary>
        /// Hides the menu whenever the FSM's current building is not this one.
        /// </summary>
        public override void OnCloseMenu()
        {
            if (FSM.buildingNumber.Value != buildingNumber)
            {
                viewMenu.Close();
            }
        }
    }
}
