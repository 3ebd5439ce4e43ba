/*
 * Runs the trophy profile screen as a state machine state. InitStart builds the view's rows once;
 * each Building entry tallies saved trophies into rows by perk type, opens the view and subscribes
 * the back button, and the matching exit closes the view and drops that subscription. Other
 * transition types are ignored on both enter and exit.
 */
using Bedivere.FSM;
using System;
using UniRx;
using UnityEngine;

namespace Belvovia
{
    public class TrophyProfilePresenter : MonoBehaviour, IBFSMState, InitializerStart
    {
        public TrophyProfileView view;
        private CompositeDisposable disposables;

        private static TrophyProfilePresenter instance;

        public AudioClip ButtonClick;

        private FSM FSM
        {
            get
            {
                return Belvovia.FSM.Instance;
            }
        }

        public static TrophyProfilePresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<TrophyProfilePresenter>();
                }
                return instance;
            }
        }

        public void InitStart(Action callback)
        {
            view.Initialize();

            if (callback != null)
            {
                callback();
            }
        }

        void OnEnable()
        {
            disposables = new CompositeDisposable();
        }

        void OnDisable()
        {
            if (!disposables.IsDisposed)
            {
                disposables.Dispose();
            }
        }

        public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            switch (type)
            {
                case TransitionType.Building:
                    // Counts are zeroed here for every team row; perkAmount is zeroed by
                    // TrophyProfileView.Close on exit, so both start from zero on the next entry.
                    for (var i = 0; i < Database.TrophiesTeam.Count; i++)
                    {
                        view.views[i].count = 0;
                    }

                    for (var i = 0; i < PerkPersistence.SavedTrophy.Count; i++)
                    {
                        // Rows are indexed by the integer value of the trophy's perkType, so the
                        // view list must have a row at each perk type value; each trophy adds one
                        // to the count and its perkAmount to the row's sum.
                        view.views[(int)PerkPersistence.SavedTrophy[i].perkType].count++;
                        view.views[(int)PerkPersistence.SavedTrophy[i].perkType].perkAmount += PerkPersistence.SavedTrophy[i].perkAmount;
                        view.views[(int)PerkPersistence.SavedTrophy[i].perkType].perkType = PerkPersistence.SavedTrophy[i].perkType.ToString();
                    }

                    view.Open();

                    // The handler is added on every entry and cleared in OnExit, so repeated
                    // entries do not stack back-button handlers.
                    view.previousBtn.OnClickAsObservable().Subscribe(_ =>
                    {
                        FSM.PopState(TransitionType.Building, null);
                        SoundEffect.Instance.PlaySound(ButtonClick);
                    }).AddTo(disposables);

                    break;

            }
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {
            switch (type)
            {
                case TransitionType.Building:
                    view.Close();
                    if (disposables.Count > 0)
                    {
                        disposables.Clear();
                    }
                    break;
            }
        }
    }
}
