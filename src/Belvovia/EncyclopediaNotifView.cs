/*
 * Shows or hides its own GameObject for the encyclopedia notification badge.
 */
using UnityEngine;

namespace Belvovia {
	public class EncyclopediaNotifView : MonoBehaviour {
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
