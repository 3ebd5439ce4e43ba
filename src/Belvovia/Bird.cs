/*
 * Moves this object sideways by speed each frame. Once it passes endPoint, it goes back to
 * startPoint at a random height between minHeight and maxHeight and waits a random time before
 * flying again.
 */
using UnityEngine;

namespace Belvovia {
    public class Bird : MonoBehaviour {
        public float startPoint;
        public float endPoint;
        public float speed;
        public float minSpeed;
        public float maxSpeed;
        public float maxDelay;
        public float maxHeight;
        public float minHeight;

        public bool move = true;

        void Update() {
            if (move) {
                transform.Translate(speed, 0, 0);

                // The sign of endPoint picks the direction: a negative endPoint means travel
                // toward lower x, so the wrap happens below it; otherwise it happens above it.
                if (endPoint < 0) {
                    if (transform.localPosition.x < endPoint) {
                        transform.localPosition = new Vector3(startPoint, UnityEngine.Random.Range(minHeight, maxHeight), transform.localPosition.z);

                        MovementEffects.Timing.RunCoroutine(DelaySpawn());
                    }
                } else {
                    if (transform.localPosition.x > endPoint) {
                        transform.localPosition = new Vector3(startPoint, UnityEngine.Random.Range(minHeight, maxHeight), transform.localPosition.z);

                        MovementEffects.Timing.RunCoroutine(DelaySpawn());
                    }
                }
            }
        }

        System.Collections.Generic.IEnumerator<float> DelaySpawn() {
            // Clearing move stops Update from translating or wrapping again until the wait of 0 to
            // maxDelay seconds ends.
            move = false;

            yield return MovementEffects.Timing.WaitForSeconds(UnityEngine.Random.Range(0f, maxDelay));

            move = true;
        }
    }
}
