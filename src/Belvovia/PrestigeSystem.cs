/*
 * Base for components that react to prestige. Each subclass receives Prestige_onPrestige only
 * while enabled, subscribing in OnEnable and unsubscribing in OnDisable.
 */
using UnityEngine;

namespace Belvovia {
    public abstract class PrestigeSystem : MonoBehaviour {
        private void OnEnable() {
            Prestige.onPrestigeE += new Prestige.PrestigeDelegate(Prestige_onPrestige);
        }

        private void OnDisable() {
            Prestige.onPrestigeE -= new Prestige.PrestigeDelegate(Prestige_onPrestige);

        }

        protected abstract void Prestige_onPrestige();

    }
}
