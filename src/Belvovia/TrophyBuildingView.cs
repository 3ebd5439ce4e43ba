/*
 * Drives the trophy building's visuals. Entering the building plays a one-shot "action" animation
 * with a sound and makes the characters jump. It also plays Spine spawn and despawn clips, runs a
 * delayed spawn sequence, and shows per-slot trophy effects by order. canAnim lets PlayAnimation
 * run once until AnimAgain re-arms it.
 */
namespace Belvovia
{
	using UnityEngine;
	using System.Collections;
	using Spine;
	using Spine.Unity;
	using MovementEffects;
	using System.Collections.Generic;

	public class TrophyBuildingView : MonoBehaviour
	{
		public Animator anim;
		public SkeletonAnimation spineAnim;

		/// <summary>
		/// Indexed by trophy order; Initialize hides every entry.
		/// </summary>
		public TrophyAnimationEffect[] animEffect;

		bool canAnim = true;

		public AudioClip BuildingFx;

		public void Initialize ()
		{
			for (int i = 0; i < animEffect.Length; i++) {
				animEffect [i].gameObject.SetActive (false);
			}
		}
		public void PlayAnimation (SpotView[] spots)
		{
			if (canAnim) {
				anim.Play ("action", 0, 0);


				SoundEffect.Instance.PlaySound (BuildingFx);

				for (int i = 0; i < spots.Length; i++) {
					// Only spots that hold a character jump; empty spots are skipped.
					if (spots [i].character != null) {
						spots [i].CharacterJump ();				
					}
				}
				canAnim = false;
			}
		}
		public void AnimAgain ()
		{
			canAnim = true;
		}
		public void PlaySpineDespawn ()
		{
			spineAnim.gameObject.SetActive (true);
			spineAnim.state.SetAnimation (0, "Despawn", false);
		}
		public void PlaySpineSpawn ()
		{
			spineAnim.gameObject.SetActive (true);
			spineAnim.state.SetAnimation (0, "animation", false);
		}
 
		public void SpawnBuilding ()
		{
			Timing.RunCoroutine (spawnBuilding ());
		}

		/// <summary>
		/// Runs on MEC Timing. It hides the PropsView page animation, waits 0.8 s, shows the
		/// building and restarts "spawn" from frame 0, then after 0.13 s more starts the Spine
		/// clip. A PropsView must be on the same object.
		/// </summary>
		private IEnumerator<float> spawnBuilding ()
		{
			GetComponent<PropsView>().pageAnim.SetActive(false);
				
			yield return Timing.WaitForSeconds (0.8f);
			gameObject.SetActive (true);
			anim.Play ("spawn", 0, 0);
			yield return Timing.WaitForSeconds (0.13f);
			spineAnim.gameObject.SetActive (true);
			spineAnim.state.SetAnimation (0, "animation", false);
					

		}

		public void UnlockTrophy(int order)
		{
			animEffect[order].gameObject.SetActive (true);
		}
		/// <summary>
		/// The variant depends on whether the effect's parent is active in the hierarchy: an
		/// inactive parent plays the unlock effect and an active one plays the upgrade effect.
		/// order must be a valid index into animEffect.
		/// </summary>
		public void UnlockNewTrophy(int order)
		{
			if(!animEffect[order].transform.parent.gameObject.activeInHierarchy){
				animEffect[order].gameObject.SetActive (true);
				animEffect[order].unlockAnim();
			}else{
				animEffect[order].gameObject.SetActive (true);
				animEffect[order].upgradeAnim();
			}

		}
 
	}
}
