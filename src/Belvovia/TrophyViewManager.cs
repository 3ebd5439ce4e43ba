/*
 * Chooses which trophy building is shown. An already unlocked prop shows the colored building;
 * otherwise a grey copy is created under parent. SpawnBuilding plays the grey building's despawn,
 * destroys it after the clip length, reveals the colored building with its spawn trigger and marks
 * it unlocked.
 */
namespace Belvovia
{
	using DG.Tweening;
	using UnityEngine;

	public class TrophyViewManager : MonoBehaviour
	{
		public GameObject 	greyTrophy;
		public GameObject	colorTrophy;
		public Transform 	parent;

        public PropsView	propView;
		[HideInInspector] public TrophyBuildingView buildingGray;
		public TrophyBuildingView buildingColor;

		[HideInInspector] public bool unlocked;
		public void OnInit()
		{
			// OnInit must run before SpawnBuilding, because SetBuilding creates buildingGray.
			unlocked = propView.isUnlock;

			SetBuilding();
		}
		public void SpawnBuilding()
		{
			if (!unlocked) {
				buildingGray.anim.enabled = true;
				buildingGray.anim.SetTrigger ("despawn");
				float animLength = Utility.GetAnimLength (buildingGray.anim, "trophy_despawn");
				// The true argument makes the delay ignore Time.timeScale.
				DOVirtual.DelayedCall (animLength, () => {
					Destroy (buildingGray.gameObject);
					colorTrophy.SetActive (true);
					buildingColor.anim.SetTrigger ("spawn");
					// unlocked becomes true only after the delay has run.
					unlocked = true;
				},true);
				 
			} else {
				colorTrophy.SetActive (true);
				buildingColor.anim.SetTrigger ("spawn");
			}
			propView.pageAnim.SetActive (false);
		}

		private void SetBuilding()
		{
			if (unlocked) {
				colorTrophy.SetActive (true);
			} else {
				colorTrophy.SetActive (false);
				var building = Instantiate (greyTrophy);
				building.transform.SetParent (parent, false);
				buildingGray = building.GetComponent<TrophyBuildingView> ();
			}
		}
	}
}
