/*
 * Switches the academy between a grey locked building and a colour unlocked one. OnInit reads the
 * unlock flag from the props view; when the academy is locked it hides the colour building and
 * puts an instance of the grey prefab under parent. SpawnBuilding later plays the grey despawn,
 * waits the clip's length, destroys the grey instance and triggers the colour spawn.
 */
using UnityEngine;
using UniRx;
using Spine.Unity;
using DG.Tweening;

namespace Belvovia
{
	public class AcademyViewManager : MonoBehaviour
	{
		public GameObject greyAcademy;
		public GameObject colorAcademy;
		public Transform parent;

		public PropsView propView;

		/// <summary>
		/// Filled by SetBuilding from the grey prefab instance when the academy starts locked.
		/// </summary>
		[HideInInspector]
		public AcademyBuildingView buildingGray;
		public AcademyBuildingView buildingColor;

		[HideInInspector]
		public bool unlocked;

		public void OnInit()
		{

			unlocked = propView.isUnlock;
			SetBuilding();
		}

		public void SpawnBuilding()
		{
			if (!unlocked)
			{
				
				buildingGray.anim.enabled = true;
				buildingGray.anim.SetTrigger("despawn");

				
				// The delay equals the "academy_despawn" clip length, so the grey building
				// disappears only after its animation ends.
				float grayAnimLength = Utility.GetAnimLength(buildingGray.anim, "academy_despawn");

				
				DOVirtual.DelayedCall(grayAnimLength, () =>
				{
					
					Destroy(buildingGray.gameObject);
					this.colorAcademy.SetActive(true);
					this.buildingColor.anim.SetTrigger("spawn");
					// unlocked flips only after the delayed call, once the colour building is
					// showing.
					unlocked = true;
				});
			}
			else
			{
				this.colorAcademy.SetActive(true);
				this.buildingColor.anim.SetTrigger("spawn");
			}

			propView.pageAnim.SetActive(false);
		}

		private void SetBuilding()
		{
			if (unlocked)
			{
				this.colorAcademy.SetActive(true);
			}
			else
			{
				this.colorAcademy.SetActive(false);
				GameObject grayAcademyGameObject = GameObject.Instantiate(greyAcademy);
				grayAcademyGameObject.transform.SetParent(parent, false);
				buildingGray = grayAcademyGameObject.GetComponent<AcademyBuildingView>();
			}

		}

		
	}
}
