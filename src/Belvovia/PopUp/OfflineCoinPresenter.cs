/*
 * Runs the offline income popup as an FSM state and pays the income out when the state is left.
 * OnEnter opens the shared background and the view, writes the abbreviated
 * playerPersistence.offlineIncome into both coin texts, and binds the claim button to Close. Close
 * only pops the state. The payout runs from OnExit, so leaving the state by any route claims the
 * income.
 */
using System;
using Syralia.FSM;
using DG.Tweening;
using Belvovia;
using Belvovia.Achievements;
using Belvovia.Bonus;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
    public class OfflineCoinPresenter : PopUpSmallPresenter, InitializerStart
    {
        public OfflineCoinView view;
        public AudioClip ButtonClick;

        #region Initializer 
        private static OfflineCoinPresenter instance;

        public static OfflineCoinPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<OfflineCoinPresenter>();
                }
                return instance;
            }
        }
        #endregion

        PlayerPersistence playerPersistence
        {
            get
            {
                return PlayerPersistence.Instance;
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
            view.Open();
            view.coinText.text = view.infoCoinText.text = playerPersistence.offlineIncome.Value.ToAbbreviation();

            view.ClaimButton.OnClickAsObservable()
                   .Subscribe(_ =>
                   {
                       Close();
                   })
                   .AddTo(disposables);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            // Clearing disposes the claim-button subscription made in OnEnter, so the next entry
            // binds exactly one.
            if (disposables.Count > 0) disposables.Clear();

            view.Close();
            Claim();
        }

        public void Close()
        {
            FSM.Instance.PopState(TransitionType.PopUp, null);
        }

        public void Claim()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
            // The bonus receives the income before it is zeroed two lines below; swapping those
            // steps would pay out 0.
            bonusPresenter.AppearBonusOfflineIncome(playerPersistence.offlineIncome.Value);

            // Each claim lowers ProgressCount by exactly one, for example from 3 to 2.
            StudioPresenter.Instance.ProgressCount.Value -= 1;
            playerPersistence.offlineIncome.Value = 0;
        }
    }
}
