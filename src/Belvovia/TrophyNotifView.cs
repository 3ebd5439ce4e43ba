/*
 * Shows or hides its own GameObject for the trophy notification badge.
 */
using UnityEngine;

namespace Belvovia {
	public class TrophyNotifView : MonoBehaviour {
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
