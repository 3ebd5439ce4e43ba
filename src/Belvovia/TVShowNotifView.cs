/*
 * Shows or hides its own GameObject for the TV show notification badge.
 */
using UnityEngine;

namespace Belvovia {
	public class TVShowNotifView : MonoBehaviour {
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
