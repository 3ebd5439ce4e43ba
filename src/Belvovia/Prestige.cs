/*
 * Static broadcast point for prestige: OnPrestige invokes every handler on onPrestigeE and does
 * nothing when none are registered.
 */
using UnityEngine;

namespace Belvovia {
    public class Prestige : MonoBehaviour {
        public delegate void PrestigeDelegate();
        public static event PrestigeDelegate onPrestigeE;

        public static void OnPrestige() {
            if (onPrestigeE != null) {
                onPrestigeE();
            }
        }
    }
}
