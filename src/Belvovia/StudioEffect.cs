/*
 * Shows a one-shot Spine animation for a studio at a random spot, skinned after its genre, and
 * hides it again after one second.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belvovia {
    public class StudioEffect : MonoBehaviour {
        Spine.Unity.SkeletonAnimation anim;
        /// <summary>
        /// The component is fetched on demand so Initialize can set the skin before Start has run.
        /// </summary>
        public Spine.Unity.SkeletonAnimation Anim {
            get {
                if (anim == null) {
                    anim = GetComponent<Spine.Unity.SkeletonAnimation>();
                }
                return anim;
            }
        }

        public void Start() {
            anim = GetComponent<Spine.Unity.SkeletonAnimation>();
            gameObject.SetActive(false);
        }

        public void Initialize(Genre genre) {
            // The skin name is the genre name in lower case.
            Anim.skeleton.SetSkin(genre.model.genreName.ToLower());
        }

        public void Play() {
            gameObject.SetActive(true);

            anim.state.SetAnimation(0, "animation", false);

            MovementEffects.Timing.RunCoroutine(Stop());

            // The position is random within ±2.5 in x and ±1.4 in y of the parent.
            transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.5f, 2.5f), UnityEngine.Random.Range(-1.4f, 1.4f), 0);
        }

        IEnumerator<float> Stop() {
            yield return MovementEffects.Timing.WaitForSeconds(1);

            gameObject.SetActive(false);
        }
    }
}
