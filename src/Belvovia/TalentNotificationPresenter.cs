/*
 * Shows the talent badge when the Notif values of all talents add up to more than zero, otherwise
 * it hides it. The check runs once during InitAwake, before the callback, and CheckNotif can be
 * called again whenever a talent count changes.
 */
using System;
using UnityEngine;

namespace Belvovia {
	public class TalentNotificationPresenter : MonoBehaviour, InitializerAwake {
		
        public TalentNotifView view;

        private TalentTablePresenter tablePresenter {
            get { return  TalentTablePresenter.Instance;}
        }

        public void InitAwake(Action callback)
        {
            CheckNotif();
            if(callback != null)
                callback();
        }

        public void CheckNotif()
        {
            int total = 0;
            for(int i = 0; i < tablePresenter.talents.Count; i++)
            {
                // For example, values of 1 and 0 give 1, so the view opens; an empty list closes
                // it.
                total += tablePresenter.talents[i].Notif.Value;
            }
            if(total > 0) { 
                view.Open();
            }
            else {
                view.Close();
            }
        }

        private static TalentNotificationPresenter instance;
        public static TalentNotificationPresenter Instance {
            get {
                // A destroyed instance triggers a new scene search; the result is null if none
                // exists.
                if(!instance) {
                    instance = FindObjectOfType<TalentNotificationPresenter>();
                }

                return instance;
            }
        }
	}
}
