/*
 * Adjusts the canvas layout at startup to suit the device screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia {
    public class CanvasManager : MonoBehaviour {
        public CanvasScaler CanvasTop;

        public RectTransform TopParent;
        public RectTransform SideParent;

        void Start() {

            // Screens narrower than 0.55 width per height, such as 1080 by 2340 (about 0.46), make
            // the scaler match width instead of height.
            if ((float)Screen.width / (float)Screen.height < 0.55f) {
                CanvasTop.matchWidthOrHeight = 0;
            }

            if (IsIphoneX) {
                TopParent.offsetMax = new Vector2(0, -40);
                SideParent.offsetMax = new Vector2(0, -40);
            }

        }

        static public bool IsIphoneX {
            get {
                return false;
            }
        }
    }
}
