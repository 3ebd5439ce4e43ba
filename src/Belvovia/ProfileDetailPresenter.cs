/*
 * Builds and drives the director CV list on the profile detail screen. InitAwake creates one
 * ProfileCVItemView per Database.DirectorLevel entry with its model, badge key "director/notif"
 * plus the entry's ID and level text, locks it and initializes it. InitStart binds the level text,
 * initializes each row again and records one row's height as gap. Open wires the back button,
 * unlocks rows up to the player's director total, marks the first unreached row as next level and
 * scrolls the view to the latest unlocked row. Close and a delayed task after Open clear stored
 * badge counts.
 */
using System;
using Bedivere.FSM;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Belvovia
{
    public class ProfileDetailPresenter : MonoBehaviour, InitializerAwake, InitializerStart
    {
        public ProfileDetailView view;

        public ProfileCVItemView[] cvView;
        public ProfileCVItemView prefab;

        [HideInInspector]
        public int latestUnlockedCv;

        public float gap;

        public Transform parent;
        bool updated;
        public AudioClip ButtonClick;

        public void InitAwake(Action callback)
        {

            // Bound with TakeUntilDisable, so the revenue text stops updating once this object is
            // disabled.
            PlayerPersistence.Instance.TotalRevenue.TakeUntilDisable(gameObject).Subscribe(w =>
            {
                view.RevenueText.text = Utility.ToAbbreviation(w);
            });

            cvView = new ProfileCVItemView[Database.DirectorLevel.Count];
            for (int i = 0; i < Database.DirectorLevel.Count; i++)
            {
                cvView[i] = Instantiate(prefab);
                cvView[i].transform.SetParent(this.parent, false);
                cvView[i].unlock = Database.DirectorLevel[i];
                cvView[i].notifKey = "director/notif" + cvView[i].unlock.G2U_ID;
                cvView[i].level_locked.text = Database.DirectorLevel[i].level.ToString();
                cvView[i].Lock();
                cvView[i].Initialize();
            }
            view.Initialize();

            if (callback != null) callback();
        }

        public void InitStart(Action callback)
        {
            PlayerPersistence.Instance.directorLevel.TakeUntilDisable(gameObject).Subscribe(w =>
            {
                view.levelText.text = w.ToString();
            });

            for (int i = 0; i < Database.DirectorLevel.Count; i++)
            {
                cvView[i].Initialize();
            }
            // Needs at least one director level; cvView[0] supplies the row height that
            // ProfileDetailView uses as its scroll step.
            this.gap = this.cvView[0].transform.GetComponent<RectTransform>().rect.height;

            if (callback != null) callback();
        }

        public void UnlockCVView(int index)
        {
            cvView[index].Unlock();
            latestUnlockedCv = index;
        }

        public void UnlockNotif(string type)
        {
            // Finds the first director level whose unlocks equals type and sets its badge to 1,
            // which saves through CheckNotif. The index is used in cvView, built from
            // Database.DirectorLevel, so both lists must share order; with no match FindIndex
            // gives -1 and the indexing throws.
            var index = Array.FindIndex(MonoBehaviourSingleton<Database>.Instance.directorLevel.ToArray(), w => { return w.unlocks == type; });
            this.cvView[index].notifCount.Value = 1;

        }

        public void Open()
        {
            // Ends when the view is disabled, so each Open adds one back-button handler.
            view.previousBtn.OnClickAsObservable().TakeUntilDisable (view.gameObject).Subscribe(_ =>
            {
                SoundEffect.Instance.PlaySound(ButtonClick);
                Close();
                ProfilePanelPresenter.Instance.Open();
            });

            // One second after opening, badges with a saved key are reset to 0, so they show only
            // briefly.
            this.StartCoroutine(delayEmptyNotif());
            if (!updated)
            {
                // Walks levels in order: each whose level is at most TotalDirector is unlocked,
                // and the first above it becomes next level and stops the loop. Example: levels 1,
                // 3, 5 with TotalDirector 3 unlock rows 0 and 1 (latestUnlockedCv 1) and mark row
                // 2.
                for (int i = 0; i < Database.DirectorLevel.Count; i++)
                {
                    if (Database.DirectorLevel[i].level <= PlayerPersistence.Instance.TotalDirector.Value)
                    {
                        UnlockCVView(i);
                    }
                    else
                    {
                        cvView[i].NextLevelUnlock();
                        break;
                    }
                }
            }
            else
            {
                // Only the row at currentRewardIndex is unlocked, and the next row is marked only
                // when it exists.
                UnlockCVView(ProfilePanelPresenter.Instance.currentRewardIndex);
                if(ProfilePanelPresenter.Instance.currentRewardIndex+1 < Database.DirectorLevel.Count)
                    cvView[ProfilePanelPresenter.Instance.currentRewardIndex+1].NextLevelUnlock();
            }

            // If no row was unlocked, latestUnlockedCv keeps its default 0.
            view.Open(latestUnlockedCv, this.gap);
            GlobalGameEvent.OnUIButtonOrderChanged (UITrack.uiCurriculumVitae);
        }

        IEnumerator delayEmptyNotif()
        {
            yield return new WaitForSeconds(1.0f);
            for (int i = 0; i < cvView.Length; i++)
            {
                if (Persistence.Exists("director/notif" + cvView[i].unlock.G2U_ID))
                {
                    cvView[i].notifCount.Value = 0;
                }
            }
        }

        public void Close()
        {
            // Resets every stored badge before closing and recounts, so the closed panel leaves no
            // pending row badges.
            for (int i = 0; i < cvView.Length; i++)
            {
                if (Persistence.Exists("director/notif" + cvView[i].unlock.G2U_ID))
                {
                    cvView[i].notifCount.Value = 0;
                }
            }
            CVNotifPresenter.Instance.CheckNotif();
            view.Close();
        }
        static ProfileDetailPresenter instance;
        /// <summary>
        /// Found with FindObjectOfType on first use or after the cached object is destroyed.
        /// </summary>
        public static ProfileDetailPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<ProfileDetailPresenter>();
                }
                return instance;
            }
        }

    }
}
