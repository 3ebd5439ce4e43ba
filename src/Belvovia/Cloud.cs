/*
 * Moves this object left by speed each frame. Once its x drops below endPoint, it goes back to
 * startPoint with the same height.
 */
using UnityEngine;

namespace Belvovia {
    public class Cloud : MonoBehaviour {
        public float startPoint;
        public float endPoint;
        public float speed;

        void Update() {
            transform.Translate(-speed, 0, 0);

            if (transform.localPosition.x < endPoint) {
                transform.localPosition = new Vector3(startPoint, transform.localPosition.y, transform.localPosition.z);
            }
        }
    }
}
