/*
 * Runs the trophy award popup as an FSM state. OnEnter wires the skip and confirm buttons, then
 * opens the view with the trophy model from custom data and the prominence tutorial presenter.
 * Leaving the state closes the view and calls Claim, which saves the trophy, shows the bonus star
 * reward and deletes a temporary "temp/star" entry. Confirm moves to the trophy table state;
 * Reroll confirms a reroll with the trophy, pops the popup and raises a UI-order event.
 */
using Syralia.FSM;
using Belvovia.Bonus;
using UnityEngine;
using UniRx;

namespace Belvovia.PopUp
{
    public class TrophyPopUpPresenter : PopUpLargePresenter, InitializerAwake
    {
        public TrophyPopUpView view;
        public Trophy trophy;
        
        private static TrophyPopUpPresenter instance;

        public void InitAwake(System.Action callback)
        {
            view.Initialize();
            if (callback != null)
                callback();
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);
            // Hides the skip button here as well as inside view.skip.
            view.skipBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skip();
                view.skipBtn.gameObject.SetActive(false);
            }).AddTo(disposables);

            view.Confirm.OnClickAsObservable().Subscribe(_ =>
            {
                Confirm();
            }).AddTo(disposables);

            defaultThings.Open();
            // customData should be a TrophyModel; the `as` cast gives null otherwise.
            view.Open(customData as TrophyModel, ProminenceTutorialPresenter.Instance);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
            view.Close();
            // Claim is tied to exit rather than to a button, so any transition out of this state
            // saves the trophy and grants the stars.
            Claim();
        }

        public void Claim()
        {
            trophy.SaveTrophy();

            // The star appears one world unit above the confirm button.
            BonusPresenter.Instance.AppearBonusStar(
                Database.World.trophyStarReward,
                ItemTypes.TROPHY,
                "DISCOVER TROPHY",
                new Vector2(view.Confirm.transform.position.x, view.Confirm.transform.position.y + 1));
            Persistence.Delete("temp/star");
        }

        public void Confirm()
        {
            SoundEffect.Instance.PlaySound(view.ImportantClaim);
            // Clears the state stack down to the trophy table instead of only popping the popup.
            FSM.Instance.GoToClearState(FSM.Instance.stateTrophyTable, TransitionType.Building, true);
        }

        public void Reroll()
        {
            trophy.Confirm(true);
            FSM.Instance.PopState(TransitionType.PopUp, null);
            GlobalGameEvent.OnUIButtonOrderChanged(UITrack.uiTrophyReroll);
        }

        /// <summary>
        /// Cached after the first FindObjectOfType and looked up again if the cached object was
        /// destroyed.
        /// </summary>
        public static TrophyPopUpPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = GameObject.FindObjectOfType<TrophyPopUpPresenter>();
                }

                return instance;
            }
        }
    }
}
