/*
 * Builds one Achievement entry and one item view for each achievement row in the database, wires
 * live player values into them, and drives the achievements panel. InitAwake prepares the view and
 * then builds the list, so views exist before InitStart binds the gem counter to the toast text.
 * During play, AddPoint routes progress to the entry for a given type, and CheckNotif turns the
 * badge on when any entry has a reward to claim. Open wires the back and platform-achievement
 * buttons each time the panel is shown.
 */
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Belvovia.Achievements
{
    public class AchievementPresenter : MonoBehaviour, InitializerAwake, InitializerStart
    {
        public AchievementView view;
        public List<Achievement> achievements = new List<Achievement>();
        /// <summary>
        /// These entries are cached by Initialize so that AddPoint can update them without a
        /// search; if the database held several rows of one type, the last one wins.
        /// </summary>
        private Achievement coinAchievement;
        private Achievement tapAchievement;
        private Achievement trainTalentAchievement;
        public CVNotifView notif;
        public AudioClip ButtonClick;
        /// <summary>
        /// Set only by CheckNotif: true while at least one item view has a claimable reward.
        /// </summary>
        public bool Notification;

        public AudioClip GemFX;

        private static AchievementPresenter instance;

        public PlayerPersistence playerPersist
        {
            get
            {
                return PlayerPersistence.Instance;
            }
        }

        public void InitAwake(Action callback)
        {
            view.Initialize();
            Initialize(callback);
        }

        public void InitStart(Action callback)
        {
            // The subscription ends when this object is disabled, and until then the toast text is
            // refreshed on every change to the gem value.
            playerPersist.gem.TakeUntilDisable(gameObject).Subscribe(gem =>
            {
                view.diamondToastText.text = Utility.ToAbbreviation(gem);
            });

            if(callback != null)
                callback();
        }

        /// <summary>
        /// Stops at the first view whose claim flag is true; the badge is closed only after every
        /// view has been checked and none qualified. For example, flags false, true, false open the
        /// badge at the second view.
        /// </summary>
        public void CheckNotif()
        {
            for(int i = 0; i < view.views.Count; i++)
            {
                if(view.views[i].achievement.claim.Value)
                {
                    Notification = true;
                    notif.Open();
                    return;
                }
            }

            notif.Close();
            Notification = false;
        }

        private void Initialize(Action callback)
        {
            // Clears the previous entries so that the list matches the database from index 0
            // upward.
            achievements.Clear();

            for(var i = 0; i < Database.Achievement.Count; i++)
            {
                var achView = Utility.InstantiateItemView<AchievementItemView>("Achievement");
                // Each row gets its own item view, and the Achievement built for it is added to
                // achievements and to the view at the same step, so the two lists keep the same
                // order.
                var data = Utility.InstantiateAchievement(Database.Achievement[i], achView, transform);

                achievements.Add(data);
                view.AddView(achView, data);

                if(Database.Achievement[i].achType == AchievementTypes.REVENUE)
                {
                    coinAchievement = data;
                    // The revenue entry is not fed through AddPoint: it takes each new
                    // TotalRevenue total as its current point, for as long as this object exists.
                    playerPersist.TotalRevenue.TakeUntilDestroy(gameObject).Subscribe(revenue =>
                    {
                        coinAchievement.currentPoint.Value = revenue;
                    });
                }
                else if(Database.Achievement[i].achType == AchievementTypes.TAP)
                {
                    tapAchievement = data;
                }
                else if(Database.Achievement[i].achType == AchievementTypes.TRAINING_TALENT)
                {
                    trainTalentAchievement = data;
                }
            }

            if(callback != null)
                callback();
        }

        public void Open()
        {
            // These subscriptions end when the view's object is disabled, which happens once the
            // close slide finishes, so each Open wires the buttons again.
            view.previousBtn.OnClickAsObservable().TakeUntilDisable(view.gameObject).Subscribe(_ =>
            {
                SoundEffect.Instance.PlaySound(ButtonClick);

                Close();

                ProfilePanelPresenter.Instance.Open();
            });
            view.GoogleAchievementBtn.OnClickAsObservable().TakeUntilDisable(view.gameObject).Subscribe(_ =>
            {
                GameAgent.Instance.showAchievementUI();
            });

            view.Open();
        }

        public void Close()
        {
            view.Close();
        }

        /// <summary>
        /// Adds the point.
        /// </summary>
        public void AddPoint(AchievementTypes type, double amount)
        {
            if(type == AchievementTypes.TAP)
            {
                tapAchievement.currentPoint.Value += amount;
            }
            else if(type == AchievementTypes.TRAINING_TALENT)
            {
                trainTalentAchievement.currentPoint.Value += amount;
            }
            else if(type == AchievementTypes.LEVEL)
            {
                var achievement = Array.Find(achievements.ToArray(), (Achievement w) => w.model.achType == type);
                achievement.currentPoint.Value = amount;
            }
            else
            {
                var achievement = Array.Find(achievements.ToArray(), (Achievement w) => w.model.achType == type);
                achievement.currentPoint.Value += amount;
            }
        }

        public static AchievementPresenter Instance
        {
            get
            {
                // A destroyed Unity object compares as false here, so the scene is searched again
                // in that case as well as on first use.
                if(!instance)
                {
                    instance = FindObjectOfType<AchievementPresenter>();
                }

                return instance;
            }
        }
    }
}
