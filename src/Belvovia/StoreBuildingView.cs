/*
 * Plays a store building's Animator and Spine animations. The spawn sequence hides the PropsView
 * page animation, waits, shows the object and restarts the "spawn" clip, then plays the Spine clip
 * once; the tap action plays only once until AnimAgain re-arms it.
 */
using MovementEffects;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belvovia
{
    public class StoreBuildingView : MonoBehaviour
    {
        public Animator anim;
        public SkeletonAnimation spineAnim;
        private bool canAnim = true;

        public AudioClip BuildingFx;

        public void SpawnBuilding()
        {
            Timing.RunCoroutine(spawnBuilding());
        }

        /// <summary>
        /// The object is activated only after the 0.8 second wait; a PropsView must sit on the same
        /// GameObject.
        /// </summary>
        private IEnumerator<float> spawnBuilding()
        {
            GetComponent<PropsView>().pageAnim.SetActive(false);
            yield return Timing.WaitForSeconds(0.8f);
            gameObject.SetActive(true);
            anim.Play("spawn", 0, 0);
            yield return Timing.WaitForSeconds(0.13f);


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
            // After one play, further calls do nothing until AnimAgain runs; each play also sounds
            // the effect and makes every spot holding a character jump.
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
