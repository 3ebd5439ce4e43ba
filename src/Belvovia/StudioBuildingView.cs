/*
 * Animates the studio building: its delayed appearance, a one-shot action animation that makes
 * seated characters jump, and per-studio gates with padlocks that close and reopen around a movie.
 * The gate, padlock and backdrop arrays are indexed by studio number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using Spine.Unity;
using UnityEngine;

namespace Belvovia
{
	public class StudioBuildingView : MonoBehaviour
	{
		public Animator anim;
		public Transform[] padlock;
		public Transform[] gate;
		public SpriteRenderer[] backdrop;
        public SkeletonAnimation spineAnim;

        public AudioClip BuildingFx;

		/// <summary>
		/// Lets PlayAnimation run once until AnimAgain resets it.
		/// </summary>
		private bool canAnim = true;

		public void SpawnBuilding()
        {
            Timing.RunCoroutine(spawnBuilding());
        }

        /// <summary>
        /// Uses MEC timing: the object becomes active after 0.8 s, and the Spine animation plays
        /// once, 0.13 s after the spawn state starts.
        /// </summary>
        IEnumerator<float> spawnBuilding()
        {
            yield return Timing.WaitForSeconds(0.8f);

            gameObject.SetActive(true);
            anim.Play("spawn", 0, 0f);

            yield return Timing.WaitForSeconds(0.13f);

            spineAnim.gameObject.SetActive(true);
            spineAnim.state.SetAnimation(0, "animation", false);
        }

        public void PlayAnimation(SpotView[] spots, bool first = false)
        {
            if (canAnim)
            {
                anim.Play("action", 0, 0f);
                if (!first)
                {
                    SoundEffect.Instance.PlaySound(BuildingFx);
                }

                for (int i = 0; i < spots.Length; i++)
                {
                    if (spots[i].character != null)
                    {
                        spots[i].CharacterJumpInStudio();
                    }
                }
                
                
                canAnim = false;
            }
        }

		public void AnimAgain()
		{
			canAnim = true;
		}

		/// <summary>
		/// Over one second the gate shrinks to zero height while the padlock drops two units, fades
		/// out and turns 90 degrees.
		/// </summary>
		public void OpenGate(int order)
		{
			gate[order].DOScaleY(0f, 1f);
			padlock[order].DOLocalMoveY(-2f, 1f);
			padlock[order].GetComponent<SpriteRenderer>().DOFade(0, 1f);
			padlock[order].DORotate(new Vector3(0, 0, 90f), 1f);
		}

		/// <summary>
		/// Resets the padlock to zero scale and opaque white so it pops back in with an
		/// overshooting ease.
		/// </summary>
		public void CloseGate(int order)
		{
			gate[order].DOScaleY(1f, 1f);
			padlock[order].localPosition = new Vector3(0, 0, 0);
			padlock[order].localScale = new Vector3(0, 0, 0);
			padlock[order].localRotation = Quaternion.Euler(0, 0, 0);
			padlock[order].GetComponent<SpriteRenderer>().color = Color.white;
			padlock[order].DOScale(1f, 1f).SetEase(Ease.OutBack);
		}

		/// <summary>
		/// callback runs only after the gate has fully closed; then the gate reopens and the
		/// genre's backdrop is applied.
		/// </summary>
		public void UseStudio(Studio studio, Action callback)
		{
			gate[studio.studioNumber].DOScaleY(1f, 1f).OnComplete(() =>
			{
				callback();
				gate[studio.studioNumber].DOScaleY(0f, 1f);
                backdrop[studio.studioNumber].sprite = Utility.GetIcon("Backdrop/" + studio.genre.Value.model.backdrop);
            });

        }

        public void finishStudio(Studio studio)
        {
            // The permanent-unlock key uses the 1-based number, so studio 2 checks
            // "studio/unlockStudio3permanent".
            if (studio.studioNumber == 0 || Persistence.Exists("studio/unlockStudio"+ (studio.studioNumber+1)+ "permanent"))
            {
                gate[studio.studioNumber].DOScaleY(1f, 1f).OnComplete(() =>
                {
                    gate[studio.studioNumber].DOScaleY(0f, 1f);
                });
            }
            backdrop[studio.studioNumber].sprite = null;
        }
    }
}
