/*
 * Runs the store building as an FSM state with building number 4. Setup tags every spot as STORE,
 * initializes the view manager and closes the menu. Entering starts the external tutorial while
 * its start key is not persisted, spawns or animates the building, and pushes the store table
 * state on top.
 */
using UnityEngine;
using Bedivere.FSM;

namespace Belvovia
{
    public class StorePresenter : BuildingPresenter
    {
        public StoreViewManager viewManager;
        public StoreBuildingView viewBuilding;
        public StoreMenuView viewMenu;

        private int buildingNumber;

        public StoreTutorialPresenter storeTutor;

        private static StorePresenter instance;
        public static StorePresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<StorePresenter>();
                return instance;
            }
        }
        public override void InitStart(System.Action callback)
        {
            base.InitStart(callback);
            buildingNumber = 4;

            for (int i = 0; i < spots.Length; i++)
            {
                spots[i].buildingType = BuildingType.STORE;
            }

            viewManager.OnInit();
            OnCloseMenu();

            if (callback != null) { callback.Invoke(); }
        }

        public override void AnimBuilding()
        {
            viewBuilding.PlayAnimation(spots);
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            //Belvovia - external tutorial start
            if(!Persistence.Exists(storeTutor.startTutorialKey))
            {
                storeTutor.StartTutorial();
            }

            if (!viewManager.unlocked)
            {
                viewManager.SpawnBuilding();
            } else if (cause != TransitionCause.Pop)
            {
                viewBuilding.PlayAnimation(spots);
            }

            FSM.PushState(FSM.stateStoreTable, TransitionType.Building, null);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
        }

        public override void OnOpenMenu(int previous, int next)
        {
     
            // Mathf.Clamp returns the value unchanged only when it lies in the range, so the menu
            // opens whenever a move passes over or lands on building 4 in either direction; e.g. 2
            // to 5 opens it, 5 to 6 does not, and equal previous and next never do.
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
    }
}
