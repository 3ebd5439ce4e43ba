/*
 * Works out whether the CV notification badges should be shown and opens or closes every
 * CVNotifView to match. CheckNotif first has AchievementPresenter refresh its own state. It then
 * adds up the pending counts of the profile's CV entries whose per-entry notification key exists
 * in Persistence. If the total is above zero it opens all views, otherwise it closes them. A
 * pending achievement notification then reopens the first view. InitStart runs this check once and
 * then invokes its callback.
 */
using System;
using UnityEngine;
using Belvovia.Achievements;

namespace Belvovia {
	public class CVNotifPresenter : MonoBehaviour, InitializerStart {
		
        /// <summary>
        /// Every entry is opened or closed together. Index 0 also carries the achievement badge, so
        /// the array needs at least one element whenever an achievement notification is pending.
        /// </summary>
        public CVNotifView[] view;
        private bool onlyAchievement = false;
        public ProfileDetailPresenter profilePresenter {
            get { return ProfileDetailPresenter.Instance; }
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

            AchievementPresenter.Instance.CheckNotif();
            for(int i = 0; i < profilePresenter.cvView.Length; i++)
            {
                // An entry counts only if it is non-null and its "director/notif" key plus its
                // unlock ID exists in Persistence. For example, counts of 2 and 3 on two flagged
                // entries give a total of 5.
                if(profilePresenter.cvView[i] != null && Persistence.Exists("director/notif" + profilePresenter.cvView[i].unlock.G2U_ID))
                    count += profilePresenter.cvView[i].notifCount.Value;
            }
            
            if(count > 0){
                for(int i = 0; i < view.Length; i++)
                    view[i].Open();
            }
            else {
                for(int i = 0; i < view.Length; i++)
                    view[i].Close();
            }
            // This runs after the close loop, so a pending achievement shows view[0] even when the
            // CV total was 0.
            if(AchievementPresenter.Instance.Notification)
            {
                view[0].Open();
            }
            
        }
        
        /// <summary>
        /// Cached result of the lookup in Instance.
        /// </summary>
        private static CVNotifPresenter instance;
        public static CVNotifPresenter Instance {
            get {
                // Unity's bool conversion treats a destroyed component as missing, so a destroyed
                // instance triggers a fresh scene search. The property returns null if none
                // exists.
                if(!instance) {
                    instance = FindObjectOfType<CVNotifPresenter>();
                }

                return instance;
            }
        }       
	}
}
