/*
 * Shows or hides its own GameObject for the studio notification badge; Initialize starts it
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia {
	public class StudioNotifView : MonoBehaviour {
        public void Initialize()
        {
            gameObject.SetActive(false);
        }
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
