/*
 * Shows the encyclopedia badge when any cast entry has pending notifications. CheckNotif adds
 * notifCount across castList and opens the view when the sum is above zero, otherwise it closes
 * it. InitStart runs the check once, then invokes its callback.
 */
using System;
using UnityEngine;

namespace Belvovia {
	public class EncyclopediaNotifPresenter : MonoBehaviour, InitializerStart {
		
        public EncyclopediaNotifView view;
        public EncyclopediaPanelPresenter encyclopediaPres {
            get { return  EncyclopediaPanelPresenter.Instance;}
        }


        public void InitStart(Action callback)
        {
            CheckNotif();
            if(callback != null)
                callback();
        }

        public void CheckNotif()
        {
            int count = 0;
            for(int i = 0; i < encyclopediaPres.castList.Count; i++)
            {
                // For example, counts of 0, 1 and 2 give 3, so the view opens.
                count += encyclopediaPres.castList[i].notifCount;
            }
            if(count > 0) { 
                view.Open();
            }
            else {
                view.Close();
            }
        }

        private static EncyclopediaNotifPresenter instance;
        public static EncyclopediaNotifPresenter Instance {
            get {
                // A destroyed instance counts as missing under Unity's bool check, so the scene is
                // searched again; the result is null if none exists.
                if(!instance) {
                    instance = FindObjectOfType<EncyclopediaNotifPresenter>();
                }

                return instance;
            }
        }
	}
}
