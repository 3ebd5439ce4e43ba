/*
 * Drives one academy building's visuals through a Unity Animator (its "spawn" and "action" clips)
 * and a Spine skeleton (its "animation" and "Despawn" tracks), and makes every spot that holds a
 * character jump along with the building. PlayAnimation runs once and then stays blocked until
 * AnimAgain resets the canAnim flag.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;
using MovementEffects;

namespace Belvovia
{
	public class AcademyBuildingView : MonoBehaviour
	{
		public Animator anim;
		public SkeletonAnimation spineAnim;

		public AudioClip BuildingFx;

		/// <summary>
		/// Blocks PlayAnimation once it has played. Only AnimAgain sets it back to true.
		/// </summary>
		private bool canAnim = true;

		public void SpawnBuilding(SpotView[] spots) {
		}

		/// <summary>
		/// Hides the page animation and waits 0.8 s before showing and spawning the building. After
		/// 0.13 s into the spawn clip it makes the characters jump and starts the Spine spawn
		/// track.
		/// </summary>
		IEnumerator<float> spawnBuilding(SpotView[] spots)
		{
			this.GetComponent<PropsView>().pageAnim.SetActive(false);
			yield return Timing.WaitForSeconds(0.8f);

			this.gameObject.SetActive(true);
			anim.Play("spawn", 0, 0);

			yield return Timing.WaitForSeconds(0.13f);

			for (int i = 0; i < spots.Length; i++)
			{
				if (spots[i].character != null)
				{
					spots[i].CharacterJump();
				}

			}
			spineAnim.gameObject.SetActive(true);

			spineAnim.state.SetAnimation(0, "animation", false);
		}

		public void PlaySpineDespawn()
		{
			spineAnim.gameObject.SetActive(true);

			spineAnim.state.SetAnimation(0, "Despawn", false);
		}
		public void PlaySpineSpawn()
		{
			spineAnim.gameObject.SetActive(true);

			spineAnim.state.SetAnimation(0, "animation", false);
		}
		public void PlayAnimation(SpotView[] spots)
		{
			if (canAnim)
			{
				anim.Play("action", 0, 0);
				SoundEffect.Instance.PlaySound(BuildingFx);
				for (int i = 0; i < spots.Length; i++)
				{
					if (spots[i].character != null)
					{
						spots[i].CharacterJump();
					}

				}
				canAnim = false;
			}

		}

		public void AnimAgain()
		{
			canAnim = true;
		}
		
	}
}
