/*
 * Shows the TV show badge when the Notif values of all shows add up to more than zero, otherwise
 * it hides it.
 */
using UnityEngine;

namespace Belvovia {
	public class TVShowNotifPresenter : MonoBehaviour {
        public TVShowNotifView view;

        private TVShowTablePresenter tablePresenter {
            get { return  TVShowTablePresenter.Instance;}
        }

        public void CheckNotif()
        {
            int total = 0;
            for(int i = 0; i < tablePresenter.shows.Count; i++)
            {
                // For example, values of 0, 2 and 0 give 2, so the view opens.
                total += tablePresenter.shows[i].Notif.Value;
            }
            if(total > 0) { 
                view.Open();
            }
            else {
                view.Close();
            }
        }

        private static TVShowNotifPresenter instance;
        public static TVShowNotifPresenter Instance {
            get {
                // A destroyed instance triggers a new scene search; the result is null if none
                // exists.
                if(!instance) {
                    instance = FindObjectOfType<TVShowNotifPresenter>();
                }

                return instance;
            }
        }
    }
}
