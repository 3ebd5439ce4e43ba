/*
 * Opens or closes the trophy badge from a bool; Instance finds the component in the scene lazily.
 */
using UnityEngine;

namespace Belvovia {
	public class TrophyNotifPresenter : MonoBehaviour {
        
        public TrophyNotifView view;
        public void checkNotif(bool openNotif)
        {
            
            if(openNotif)
                Open();
            else 
                Close();
        }

        public void Open()
        {
            view.Open();
        }

        public void Close()
        {
            view.Close();
        }

        private static TrophyNotifPresenter instance;
        public static TrophyNotifPresenter Instance {
            get {
                // A destroyed instance counts as missing, so the scene is searched again; the
                // result is null if none exists.
                if(!instance) {
                    instance = FindObjectOfType<TrophyNotifPresenter>();
                }

                return instance;
            }
        }
	}
}
