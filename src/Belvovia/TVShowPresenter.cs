/*
 * Presents the TV show building inside the building state machine. InitStart tags every spot as a
 * TV show spot, initialises the view manager and closes the menu unless this building is current.
 * Entering the state starts the tutorial once, either spawns the locked building or plays its tap
 * animation, and then always pushes the TV show table state. The remaining public methods forward
 * per-show unlock, lock, season and upgrade requests to the building view by show order.
 */
using UnityEngine;
using System;
using MovementEffects;
using Bedivere.FSM;

namespace Belvovia
{
    public class TVShowPresenter : BuildingPresenter
    {
        public TVShowViewManager viewManager;
        public TVShowBuildingView viewBuilding;
        public TVShowMenuView viewMenu;
        private int buildingNumber;

        public TvShowTutorialPresenter tvShowTutor;

        private TVShowTablePresenter tvShowTablePresenter
        {
            get
            {
                return TVShowTablePresenter.Instance;
            }
        }

        private static TVShowPresenter instance;

        public static TVShowPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<TVShowPresenter>();
                }
                return instance;
            }
        }

        public override void InitStart(Action callback)
        {
            base.InitStart(callback);
            // This building's fixed index, compared with the state machine's current building
            // number by the menu methods.
            buildingNumber = 5;

            for (var i = 0; i < spots.Length; i++)
            {
                if (spots[i] != null)
                    spots[i].buildingType = BuildingType.TVSHOW;
            }

            viewManager.OnInit();
            OnCloseMenu();

            if (callback != null)
            {
                callback();
            }
        }

        public override void AnimBuilding()
        {
            // The tap animation plays only while the table presenter allows opening its menu.
            if (TVShowTablePresenter.Instance.canOpenMenu)
            {
                viewBuilding.PlayAnimation(spots);
            }
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            // The tutorial starts whenever its start key has not been persisted yet.
            if (!Persistence.Exists(tvShowTutor.startTutorialKey))
            {
                tvShowTutor.StartTutorial();
            }

            if (!viewManager.unlocked)
            {
                viewManager.SpawnBuilding();
            }
            else
            {
                // A Pop return does not replay the tap animation; other causes do.
                if (cause != TransitionCause.Pop)
                {
                    viewBuilding.PlayAnimation(spots);
                }
            }

            FSM.PushState(FSM.stateTVShowTable, TransitionType.Building, null);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
        }

        public override void OnOpenMenu(int previous, int next)
        {
            // Opens the menu when buildingNumber lies between previous and next inclusive in
            // either direction, e.g. moving from 7 to 3 passes 5 and opens it; when previous
            // equals next neither test holds and the menu stays closed.
            if ((previous < next && Mathf.Clamp(buildingNumber, previous, next) == buildingNumber)
                || (previous > next && Mathf.Clamp(buildingNumber, next, previous) == buildingNumber))
            {
                viewMenu.Open();
            }
        }

        public override void OnCloseMenu()
        {
            if (FSM.buildingNumber.Value != buildingNumber)
            {
                viewMenu.Close();
            }
        }

        public void UnlockShow(int order)
        {
            viewBuilding.UnlockShow(order);
        }

        public void LockShow(int order)
        {
            viewBuilding.LockShow(order);
        }

        public void viewInitialize()
        {
            viewBuilding.Initialize();
        }

        public void UnlockNewShow(int order)
        {
            viewBuilding.UnlockNewShow(order);
        }

        public void StartNextSeason(int order, string text)
        {
            viewBuilding.StartNextSeason(order, text);
        }

        public void UpgradeShow(int order)
        {
            viewBuilding.UpgradeShow(order);
        }
    }
}
