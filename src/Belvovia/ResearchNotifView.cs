/*
 * Shows or hides its own GameObject for the research notification badge.
 */
using UnityEngine;

namespace Belvovia {
	public class ResearchNotifView : MonoBehaviour {
        public void Open()
        {
            gameObject.SetActive(true);
        }
        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
