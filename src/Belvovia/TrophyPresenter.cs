/*
 * Registers the trophy building with the FSM as a BuildingPresenter. On init it tags its spots as
 * trophy spots, sets up the view manager and closes the menu. Entering the state spawns a
 * still-locked building or replays its entry animation, then pushes the trophy table state. Unlock
 * calls are forwarded to TrophyBuildingView.
 */
namespace Belvovia
{
	using System;
	using UnityEngine;

	public class TrophyPresenter : BuildingPresenter
	{
		public TrophyViewManager viewManager;
		public TrophyBuildingView viewBuilding;
		public TrophyMenuView viewMenu;

		/// <summary>
		/// Set to 0 in InitStart; compared against FSM.buildingNumber and the menu scroll range.
		/// </summary>
		private int buildingNumber;

		public ProminenceTutorialPresenter prominenceTutor;

		public override void InitStart(Action callback)
		{
			base.InitStart(callback);

			buildingNumber = 0;

			for (int i = 0; i < spots.Length; i++) {
				spots [i].buildingType = BuildingType.TROPHY;
			}

			viewManager.OnInit();
			// Keeps the menu open only when the FSM's current building number equals
			// buildingNumber.
			OnCloseMenu();

			if(callback != null)
			{
				callback();
			}
		}

		////////// STATE
		public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			if (!Persistence.Exists (prominenceTutor.startTutorialKey)) {
				prominenceTutor.StartTutorial ();
			}
			if(!viewManager.unlocked)
			{
				viewManager.SpawnBuilding();
			}
			 else {
				// A Pop cause means the state was returned to, so the entry animation is not
				// replayed.
				if (cause != TransitionCause.Pop)
					viewBuilding.PlayAnimation (spots);
			}
			// Pushed on every enter, so the trophy table state follows the building straight away.
			FSM.PushState(FSM.stateTrophyTable, TransitionType.Building, null);
		}

		public override void  AnimBuilding(){
			viewBuilding.PlayAnimation(spots);
		}

		public override void OnExit(TransitionCause cause, TransitionType type)
		{
		}

		///// MENU

		public override void OnOpenMenu(int previous, int next)
		{
			int n = buildingNumber;

			// Opens the menu when buildingNumber lies within the range from previous to next,
			// inclusive, in either direction. For example, previous 2 and next 0 keeps n = 0
			// inside [0,2] and opens it. Equal previous and next never opens it.
			if ((previous < next && Mathf.Clamp(n, previous, next) == n) ||
			    (previous > next && Mathf.Clamp(n, next, previous) == n)) {
			    
				viewMenu.Open();
			}
		}

		public override void OnCloseMenu()
		{
			if (FSM.buildingNumber.Value != buildingNumber) {
				viewMenu.Close();
			}
		}

		public void UnlockTrophy(int order)
		{
			viewBuilding.UnlockTrophy (order);
		}

		public void InitializeDisplayTrophy()
		{
			viewBuilding.Initialize ();
		}

		public void UnlockNewTrophy(int order)
		{
			viewBuilding.UnlockNewTrophy (order);
		}

        // Dependencies
        private static TrophyPresenter instance;
        public static TrophyPresenter Instance
        {
            get
            {
                // Cached after the first FindObjectOfType lookup; stays null while no
                // TrophyPresenter exists.
                if (instance == null)
                {
                    instance = FindObjectOfType<TrophyPresenter>();
                }

                return instance;
            }
        }
    }
}
