/*
 * Drives the TV show building's visuals: a timed spawn sequence, a one-shot tap animation, and the
 * per-show display panels. Spawning and new-show unlocks run as MEC coroutines started by their
 * public wrappers, so their delays are counted by Timing and the caller does not wait. The
 * showDisplay array is indexed by show order, and every unlock, lock, season or upgrade call
 * addresses one panel by that index. PlayAnimation and AnimAgain share the canAnim flag, so the
 * tap animation plays once until AnimAgain re-arms it.
 */
using UnityEngine;
using MovementEffects;
using Spine.Unity;
using I2.Loc;

namespace Belvovia
{
    public class TVShowBuildingView : MonoBehaviour
    {
        public Animator anim;
        public Animator displayAnim;
        public TVShowDisplayEffectView[] showDisplay;
        public AudioClip BuildingFx;
        public SkeletonAnimation spineAnim;

        /// <summary>
        /// Gate for PlayAnimation; it is cleared after one play and set again only by AnimAgain.
        /// </summary>
        private bool canAnim = true;

        public void SpawnBuilding()
        {
            Timing.RunCoroutine(spawnBuilding());
        }

        System.Collections.Generic.IEnumerator<float> spawnBuilding()
        {
            ///awal dinonaktifkan terus diaktifkan
            GetComponent<PropsView>().pageAnim.SetActive(false);

            // The building stays hidden for 0.8 seconds before it is shown and its spawn state
            // restarts from time 0; the Spine overlay follows 0.13 seconds later.
            yield return Timing.WaitForSeconds(0.8f);
            gameObject.SetActive(true);
            anim.Play("spawn", 0, 0f);

            yield return Timing.WaitForSeconds(0.13f);
            spineAnim.gameObject.SetActive(true);
            spineAnim.state.SetAnimation(0, "animation", false);
        }

        public void Initialize()
        {
            for (var i = 0; i < showDisplay.Length; i++)
            {
                // Empty slots in the array are skipped, so an unassigned panel does not throw
                // here.
                if (showDisplay[i] != null)
                {
                    showDisplay[i].gameObject.SetActive(false);
                }
            }
        }

        public void PlayAnimation(SpotView[] spots)
        {
            if (canAnim)
            {
                anim.Play("action", 0, 0f);
                SoundEffect.Instance.PlaySound(BuildingFx);

                for (int i = 0; i < spots.Length; i++)
                {
                    // Only occupied spots make their character jump.
                    if (spots[i].character != null)
                    {
                        spots[i].CharacterJump();
                    }
                }
                canAnim = false;
            }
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

        public void AnimAgain()
        {
            canAnim = true;
        }

        public void UnlockNewShow(int order)
        {
            Timing.RunCoroutine(unlockNewShow(order));
        }

        System.Collections.Generic.IEnumerator<float> unlockNewShow(int order)
        {
            showDisplay[order].WriteText(I2.Loc.LocalizationManager.GetTermTranslation("Extra/UNLOCK"));

            // The animator state name is built from the index, e.g. order 2 plays "Unlock New Show
            // 2", and the panel's spine is switched to the "unlocked" skin.
            displayAnim.Play("Unlock New Show " + order);
            showDisplay[order].PlaySpine("unlocked");

            // The panel is activated only after 0.15 seconds, once the unlock animation has
            // started.
            yield return Timing.WaitForSeconds(0.15f);

            if (showDisplay[order] != null)
            {
                showDisplay[order].gameObject.SetActive(true);
            }
        }

        public void UnlockShow(int order)
        {
            if (showDisplay[order] != null)
            {
                showDisplay[order].gameObject.SetActive(true);
            }
        }

        public void LockShow(int order)
        {
            if (showDisplay[order] != null)
            {
                showDisplay[order].gameObject.SetActive(false);
            }
        }

        public void StartNextSeason(int order, string text)
        {
            showDisplay[order].WriteText(text);
            displayAnim.Play("Unlock New Show " + order);
            showDisplay[order].PlaySpine("next season");
        }

        public void UpgradeShow(int order)
        {
            showDisplay[order].WriteText(I2.Loc.LocalizationManager.GetTermTranslation("Extra/LEVELUP"));

            // The display animator's level-up state starts only when no upgrade spine is showing;
            // a repeat upgrade during one only queues another spine pass.
            if (!showDisplay[order].upgradeAnime.gameObject.activeInHierarchy)
            {
                displayAnim.Play("Level Up Show " + order);
            }

            showDisplay[order].PlayUpgradeSpine();
        }
    }
}
