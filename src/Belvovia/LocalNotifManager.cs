/*
 * Schedules device local notifications when the app goes to the background and cancels them when
 * it returns. Scheduling obeys a stored on/off setting and always queues six re-engagement
 * reminders, at 1, 3, 5, 7, 14 and 30 days, with ids 1 to 6. It also gathers completion times for
 * studios in production, evolving talents and evolving shows, then adds only the earliest of
 * these, pushed to at least five minutes out. The ids sent are saved to persistence so the next
 * cancel can remove exactly those notifications. All delays are in milliseconds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using I2.Loc;

namespace Belvovia
{
    /// <summary>
    /// One notification to send. Delay is measured from when it is scheduled, in milliseconds,
    /// matching the constants in LocalNotifManager.
    /// </summary>
    [System.Serializable]
    public class NotifData
    {
        public int id;
        public string title;
        public string message;
        public long delay;

        public NotifData(int _id, string _title, string _message, long _delay)
        {
            this.id = _id;
            this.title = _title;
            this.message = _message;
            this.delay = _delay;
        }
    }

    /// <summary>
    /// Wraps the id list in an object because Unity's JsonUtility cannot serialise a bare List as
    /// the top-level value.
    /// </summary>
    [System.Serializable]
    public class ListNotif
    {
        public List<int> notifId;

        public ListNotif()
        {
            notifId = new List<int>();
        }

        public ListNotif(List<int> input)
        {
            notifId = input;
        }
    }

    public class LocalNotifManager : MonoBehaviour
    {
        /// <summary>
        /// Millisecond units: day is 1000 × 60 × 60 × 24 = 86,400,000, and day * 30 = 2,592,000,000
        /// exceeds int range, which is why these are long.
        /// </summary>
        private const long second = 1000;
        private const long minutes = second * 60;
        private const long hour = minutes * 60;
        private const long day = hour * 24;
        private const string listNotifKey = "Notification/notifId";
        /// <summary>
        /// The 300,000 ms (five-minute) minimum applied to the earliest task notification.
        /// </summary>
        private const long delayFixed = 300000;
        private string notifKey;
        private string pathString;
        public static LocalNotifManager Instance;

        private void Awake()
        {
            notifKey = "Setting/Notification";
            pathString = "Notification/";
            // Cancels notifications left from a previous session before this instance is
            // published.
            CancelAllNotification();
            Instance = this;
        }

        public void ScheduleLocalNotification()
        {
            // Removes the notifications scheduled at the previous pause before sending a fresh
            // set. Task ids are reassigned on every call, so only cancelling by the saved list
            // reliably removes the old ones.
            CancelAllNotification();
            // If the setting has never been saved, notifications are on; a stored false stops
            // here, after the cancel above has already run.
            if (Persistence.Exists(notifKey))
            {
                if (!Utility.ObjectConversion<bool>(Persistence.LoadObject(notifKey)))
                {
                    return;
                }
            }

            List<NotifData> model = new List<NotifData>();

            // The fixed reminders take ids 1 to 6, and task candidates continue numbering from 7.
            int id = 1;
            model.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_1DAY_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_1DAY_MESSAGE), day));
            id++;
            model.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_3DAY_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_3DAY_MESSAGE), day * 3));
            id++;
            model.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_5DAY_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_5DAY_MESSAGE), day * 5));
            id++;
            model.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_7DAY_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_7DAY_MESSAGE), day * 7));
            id++;
            model.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_14DAY_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_14DAY_MESSAGE), day * 14));
            id++;
            model.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_30DAY_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_30DAY_MESSAGE), day * 30));
            id++;

            List<NotifData> tempData = new List<NotifData>();
            int studios = SelectStudioPresenter.Instance.studios.Count;
            for (int i = 0; i < studios; i++)
            {
                Studio item = SelectStudioPresenter.Instance.studios[i];
                if (item.status.Value == StudioStatus.PROGRESS)
                {
                    // The cast truncates the remaining seconds before converting to milliseconds.
                    // For example, 600 - 450.7 = 149.3 becomes 149, giving 149,000 ms.
                    long delay = (long)(item.durationTime.Value - item.durationProgress.Value) * second;
                    tempData.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_COMPLETE_MOVIE_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_COMPLETE_MOVIE_MESSAGE), delay));
                    id++;
                }
            }
            int talents = TalentTablePresenter.Instance.talents.Count;
            for (int i = 0; i < talents; i++)
            {
                Talent item = TalentTablePresenter.Instance.talents[i];
                if (item.status.Value == TalentStatus.EVOLVING)
                {
                    long delay = (long)(item.durationTime.Value - item.durationProgress.Value) * second;
                    // The talent's milestone indexes the TalentMilestone table; an EVO perk
                    // selects the evolve wording, and any other perk type selects the training
                    // wording.
                    if (Database.TalentMilestone[item.milestone].perkTypes == PerkType.EVO)
                    {
                        tempData.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_COMPLETE_EVOLVE_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_COMPLETE_EVOLVE_MESSAGE), delay));
                        id++;
                    }
                    else
                    {
                        tempData.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_COMPLETE_TRAINING_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_COMPLETE_TRAINING_MESSAGE), delay));
                        id++;
                    }
                }
            }
            int shows = TVShowTablePresenter.Instance.shows.Count;
            for (int i = 0; i < shows; i++)
            {
                Show item = TVShowTablePresenter.Instance.shows[i];
                if (item.status.Value == ShowStatus.EVOLVING)
                {
                    long delay = (long)(item.durationTimeEvolving.Value - item.durationProgress.Value) * second;
                    tempData.Add(new NotifData(id, LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_COMPLETE_SHOW_TITLE), LocalizationManager.GetTermTranslation(pathString + Notif.LOCAL_COMPLETE_SHOW_MESSAGE), delay));
                    id++;
                }
            }
            // Only one task notification is sent, the earliest. It keeps the id it got in the
            // loop, so the saved ids can skip numbers (for example 1 to 6, then 9).
            if (tempData.Count > 0)
            {
                NotifData temp = FindEarliestNotif(tempData);
                model.Add(temp);
            }

            SendNotification(model);
        }
        
        /// <summary>
        /// A linear scan keeps the smallest delay; with the strict comparison, a tie keeps the
        /// earlier entry. The list must not be empty. The chosen object is changed in place: a
        /// delay of 120,000 ms is raised to 300,000.
        /// </summary>
        private NotifData FindEarliestNotif(List<NotifData> tempData)
        {
            int count = tempData.Count;
            NotifData result = tempData[0];
            for (int i = 0; i < count; i++)
            {
                if (tempData[i].delay < result.delay)
                    result = tempData[i];
            }

            if (result.delay < delayFixed)
                result.delay = delayFixed;
            return result;
        }

        /// <summary>
        /// Saves every id before sending, so a later CancelAllNotification can find all of them,
        /// including ones sent after this point.
        /// </summary>
        private void SendNotification(List<NotifData> data)
        {
            int count = data.Count;
            List<int> tempId = new List<int>();
            for (int i = 0; i < count; i++)
            {
                tempId.Add(data[i].id);
            }

            ListNotif list = new ListNotif(tempId);

            string jsonList = JsonUtility.ToJson(list);
            Debug.Log("<color=lime>NOTIF COUNT : " + jsonList + "</color>");
            Persistence.SaveToJson<ListNotif>(list,listNotifKey);

            for (int i = 0; i < count; i++)
            {
                // Each notification shares the same colour, icon name and flags; only id, delay,
                // title and message vary.
                LocalNotification.SendNotification(data[i].id, data[i].delay, data[i].title, data[i].message, new Color32(0xff, 0x44, 0x44, 0xff), true, true, true, "app_icon");
            }
        }

        /// <summary>
        /// Cancels each id saved by SendNotification, then calls ClearNotifications. With no saved
        /// list, only ClearNotifications runs. The saved list is not deleted, so a repeat call
        /// cancels the same ids again.
        /// </summary>
        public void CancelAllNotification()
        {
            if (Persistence.Exists(listNotifKey))
            {
                ListNotif list = Persistence.LoadFromJson<ListNotif>(listNotifKey);
                Debug.Log("<color=lightblue>NOTIF COUNT : " + list.notifId.Count + "</color>");
                int count = list.notifId.Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        LocalNotification.CancelNotification(list.notifId[i]);
                    }
                }
            }
            LocalNotification.ClearNotifications();
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and with false when it
        /// returns, so notifications exist only while the game is not in front.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("<color=blue>PAUSE STATUS : " + pauseStatus + "</color>");
            if (pauseStatus)
                ScheduleLocalNotification();
            else
                CancelAllNotification();
        }
    }
}
