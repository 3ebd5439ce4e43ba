/*
 * Shows a mentor's reward popup as an FSM state and grants the reward when the state is left.
 * OnEnter takes the Mentor from the transition's custom data, binds the claim button to Close, and
 * fills the view. Close plays a sound and pops the state. OnExit then hides the view and calls
 * Mentor.Claim.
 */
using System;
using Syralia.FSM;
using Belvovia.Bonus;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
    public class MentorClaimPopUpPresenter : PopUpSmallPresenter, InitializerStart
    {
        public MentorClaimPopUpView view;
        Mentor mentor;
        public AudioClip ButtonClick;

        private static MentorClaimPopUpPresenter instance;

        public static MentorClaimPopUpPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<MentorClaimPopUpPresenter>();
                }
                return instance;
            }
        }

        BonusPresenter bonusPresenter
        {
            get
            {
                return BonusPresenter.Instance;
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

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);

            defaultThings.Open();
            // customData must be a Mentor. The as cast gives null for anything else, and both
            // view.Open and Claim dereference the stored mentor.
            mentor = customData as Mentor;

            view.ClaimBtn.OnClickAsObservable()
                  .Subscribe(_ => {
                      Close();
                  })
                  .AddTo(disposables);

            view.Open(mentor);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            if (disposables.Count > 0)
                disposables.Clear();

            view.Close();
            // The claim runs on exit, not in the button handler, so it happens whenever OnExit
            // runs, however the state was left.
            Claim();
        }

        public void Claim()
        {
            mentor.Claim();
        }

        public void Close()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
            FSM.Instance.PopState(TransitionType.PopUp, null);
        }
    }
}
