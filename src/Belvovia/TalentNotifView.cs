/*
 * Shows or hides its own GameObject for the talent notification badge; Initialize starts it
 * hidden.
 */
using UnityEngine;

namespace Belvovia {
	public class TalentNotifView : MonoBehaviour {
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
