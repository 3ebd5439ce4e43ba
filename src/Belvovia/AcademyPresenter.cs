/*
 * Academy building state in the FSM. InitStart marks every spot as an academy spot, sets up the
 * grey or colour building, and hides the menu unless the FSM is already on this building. OnEnter
 * spawns a still-locked building or replays the action animation, then pushes the talent table
 * state. The menu opens when a scroll from one building index to another crosses this building's
 * index.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using MovementEffects;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.EventSystems;
using UniRx;
using Bedivere.FSM;

namespace Belvovia
{
	public class AcademyPresenter : BuildingPresenter
	{

		public AcademyBuildingView viewBuilding;
		public AcademyViewManager viewManager;
		public AcademyMenuView viewMenu;

		public UpgradeTalentTutorialPresenter tutorialUpgradeTalent;

		private int buildingNumber;

		private static AcademyPresenter instance;
		public static AcademyPresenter Instance
		{
			get
			{
				if (!instance)
					instance = FindObjectOfType<AcademyPresenter>();
				return instance;
			}
		}

		public override void InitStart(Action callback)
		{
			base.InitStart(callback);
			// Fixed index of this building. It is matched against scroll ranges in OnOpenMenu and
			// against FSM.buildingNumber in OnCloseMenu.
			buildingNumber = 2;

			for (int i = 0; i < spots.Length; i++)
			{
				spots[i].buildingType = BuildingType.ACADEMY; 
			}

			viewManager.OnInit();
			this.OnCloseMenu();

			if(callback != null)
			{
				callback();
			}
		}
		
		public override void AnimBuilding()
		{
			if(TalentTablePresenter.Instance.canOpenMenu == true)
			{
				viewBuilding.PlayAnimation(spots);
			}
		}

		public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			if (!viewManager.unlocked)
			{
				viewManager.SpawnBuilding();
			}
			else
			{
				// A Pop cause means the FSM is returning here from a state pushed earlier, so the
				// building animation is not replayed.
				if (cause != TransitionCause.Pop)
				{
					viewBuilding.PlayAnimation(spots);
				}
			}
			this.FSM.PushState(this.FSM.stateTalentTable, TransitionType.Building);

		}

		public override void OnExit(TransitionCause cause, TransitionType type)
		{

		}

		public override void OnOpenMenu(int previous, int next)
		{
			// Clamp gives back buildingNumber only when it lies inside the closed range. For
			// example, 1→3 gives Clamp(2,1,3)=2 and opens the menu, 3→5 gives 3 and does not, and
			// previous == next never opens it.
			if ((previous < next && Mathf.Clamp(buildingNumber, previous, next) == buildingNumber) || (previous > next && Mathf.Clamp(buildingNumber, next, previous) == buildingNumber))
			{
				viewMenu.Open();
			}
			
		}

		public override void OnCloseMenu()
		{
			if (this.FSM.buildingNumber.Value != buildingNumber)
			{
				viewMenu.Close();
			}
		}
	}
}
