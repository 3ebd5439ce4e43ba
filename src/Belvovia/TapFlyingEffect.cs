/*
 * Flies this object from the pointer toward a target circle, then pulses the circle and hides
 * itself.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace Belvovia {
    public class TapFlyingEffect : MonoBehaviour {
        private Transform myTransform;

        public void Initialize() {
            myTransform = transform;

            gameObject.SetActive(false);
        }

        public void Play(Transform circle, Vector3 Pos) {
            MovementEffects.Timing.RunCoroutine(playEffect(circle, Pos));
        }

        public IEnumerator<float> playEffect(Transform circle, Vector3 MousePos) {
            Vector3 Pos = MousePos;
            // Only x and y come from the pointer; the object keeps its own z.
            myTransform.position = new Vector3(Pos.x, Pos.y, transform.position.z);

            yield return MovementEffects.Timing.WaitForSeconds(0.2f);
            myTransform.DOLocalMove(circle.position, 1f);

            // This wait ends 1.0 s after the start, 0.2 s before the move finishes. The pulse then
            // runs two 0.1 s yoyo loops to 1.2 and back, resets the scale and hides the object.
            yield return MovementEffects.Timing.WaitForSeconds(0.8f);
            circle.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(() => {
                circle.transform.localScale = new Vector3(1f, 1f, 1f);
                gameObject.SetActive(false);
            });
        }
    }
}
