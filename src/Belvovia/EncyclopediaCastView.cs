/*
 * Shows one talent icon in the encyclopedia grid, together with an unread badge whose count is
 * saved under "talent/notif" plus the id. Open builds the key, loads any saved count, refreshes
 * the badge and subscribes the icon click. OpenProfile clears the count, hides the grid and its
 * back button, and opens the profile presenter. Every badge refresh also saves the count and asks
 * EncyclopediaNotifPresenter to check its own badge again.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using MovementEffects;
using System.Linq;
using System;

namespace Belvovia
{
    public class EncyclopediaCastView : MonoBehaviour
    {
        public CompositeDisposable disposable;

        public GameObject CoverCast;
        public GameObject notification;
        public Image IconSprite;
        public string id;
        public string notifKey;
        public int notifCount;
        public Button iconImage;

        private void Awake()
        {
            // The disposable has to exist before Open adds the click subscription to it.
            disposable = new CompositeDisposable();
            notifCount = 0;
        }

        private void loadNotif()
        {
            if(notification != null)
            {
                // When no value has been saved under the key, the count keeps whatever it already
                // was.
                if(Persistence.Exists(notifKey))
                {
                    notifCount = Persistence.LoadObject(notifKey).ObjectConversion<int>();
                    checkNotif();
                }
            }
        }

        private void checkNotif()
        {
            if(notification != null)
            {
                if(notifCount > 0)
                {
                    notification.SetActive(true);
                }
                else
                {
                    notification.SetActive(false);
                }

                // Runs on each refresh so the shared badge reflects this icon's new count.
                EncyclopediaNotifPresenter.Instance.CheckNotif();
                Persistence.SaveToString(notifCount, notifKey);
            }
        }

        public void Open()
        {
            // id must be set before Open because the storage key is built from it.
            notifKey = "talent/notif" + id;
            loadNotif();
            checkNotif();

            iconImage.OnClickAsObservable().Subscribe(_ =>
            {
                OpenProfile();
            })
            .AddTo(disposable);
            gameObject.SetActive(true);
        }
        /// <summary>
        /// Sets the count to a new value rather than adding to it, then saves it and refreshes the
        /// badge.
        /// </summary>
        public void ChangeNotif(int notif)
        {
            notifCount = notif;
            checkNotif();
        }

        public void Close()
        {
            // Clearing here stops a closed icon from opening the profile and lets Open subscribe
            // again cleanly.
            disposable.Clear();
            gameObject.SetActive(false);
        }

        public void OpenProfile()
        {
            // Viewing the profile marks the talent as seen: the count is saved as 0 and the badge
            // hides.
            notifCount = 0;
            checkNotif();
            SoundEffect.Instance.PlaySound(EncyclopediaCastProfilePresenter.Instance.ButtonClick);

            // The talent whose G2U_ID equals this icon's id is looked up and passed on to the
            // profile presenter.
            var model = Array.Find(Database.Talents.ToArray(), (TalentsModel w) => w.G2U_ID == id);

            EncyclopediaPanelPresenter.Instance.encyclopediaCast.gameObject.SetActive(false);
            EncyclopediaPanelPresenter.Instance.view.previousBtn.gameObject.SetActive(false);
            EncyclopediaCastProfilePresenter.Instance.Open(model);
        }
    }
}
