/*
 * Shows the studio badge while any studio has a pending notification. OnEnable hides the view, and
 * ChangeNotif then decides whether to show it.
 */
using UnityEngine;
using UniRx;

namespace Belvovia {
	public class StudioNotifPresenter : MonoBehaviour {
        
        public StudioNotifView view;
        private CompositeDisposable disposables;
        private string notifKey = "studio/notifcount";

        public SelectStudioPresenter studioPres {
            get { return SelectStudioPresenter.Instance; }
        }
        private void OnEnable(){
			disposables = new CompositeDisposable();
            // The badge stays hidden after each enable until ChangeNotif is called.
            view.Initialize();
		}
     
		private void OnDisable(){
			if (!disposables.IsDisposed){
				disposables.Dispose();
			}
		}

        public void ChangeNotif()
        {
            bool check = false;
            // Stops at the first studio with Notif set; an empty list closes the view.
            for(int i = 0; i < studioPres.studios.Count; i++)
            {
                if(studioPres.studios[i].Notif.Value)
                {
                    check = true;
                    break;
                }
            }

            if(check)
                view.Open();
            else 
                view.Close();
        }

        private static StudioNotifPresenter instance;
        public static StudioNotifPresenter Instance {
            get {
                if(!instance) {
                    instance = FindObjectOfType<StudioNotifPresenter>();
                }

                return instance;
            }
        }
	}
}
