/*
 * Notification badge that Initialize and CloseNotif hide, and that OpenNotif shows only once
 * isFinish has been set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia {
	public class CircleItemViewNotifView : MonoBehaviour {
        
       /// <summary>
       /// Must be true before OpenNotif has any effect; while false, OpenNotif leaves the badge as
       /// it is.
       /// </summary>
       public bool isFinish = false;
       public void Initialize()
       {
            gameObject.SetActive(false);
       }
       public void OpenNotif()
       {
            if(isFinish)
                gameObject.SetActive(true);
       }
       public void CloseNotif()
       {
            gameObject.SetActive(false);
       }
	}
}
