/*
 * Runs the prominence reward popup as a small FSM popup state. On entering, it wires the skip and
 * claim buttons, opens the shared chrome and opens the view, passing the tutorial presenter so the
 * view can run the staged reveal. Claiming only plays a sound and pops the state. The payout
 * happens in OnExit: it disposes the button subscriptions, closes the view, grants coins and
 * golden tickets at the claim button, and deletes both temp persistence keys. The ticket amount is
 * whatever the goldenTicket field holds when the state exits.
 */
using System;

//UnityEngine
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

//UniRx
using UniRx;

//I2 Localization
using I2.Loc;

//Firstpass
using Bedivere.FSM;
using Bedivere.DelayedFunction;

//others
using Belvovia.Bonus;

namespace Belvovia.PopUp
{
	public class PrestigePopUpPresenter : PopUpSmallPresenter, InitializerAwake
    {
        //===Reference===
        public PrestigePopUpView view;
        public GameObject[] GoldenTicket;

        /// <summary>
        /// Golden tickets paid out by Claim; the value is read when the state exits, not when it
        /// opens.
        /// </summary>
        public double goldenTicket;

        public AudioClip ProminenceClaim;
        public AudioClip goldenTicketStack;

        //Tutorial
        public ProminenceTutorialPresenter tutorPres;
        /// <summary>
        /// Persistence keys deleted right after the coin and ticket payouts in Claim.
        /// </summary>
        public string tempCoin = "temp/coin";
        public string tempTicket = "temp/ticket";

        //Singletone
        private static PrestigePopUpPresenter instance;
        /// <summary>
        /// Finds the scene instance on first access and caches it; FindObjectOfType gives null when
        /// no such component is in the scene.
        /// </summary>
        public static PrestigePopUpPresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<PrestigePopUpPresenter>();
                return instance;
            }
        }

        public void InitAwake(Action callback)
        {
            view.Initialize();

            if (callback != null)
                callback();
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);

            // Skip shows every entry at once, and the button hides itself after one use.
            view.skipBtn.OnClickAsObservable().Subscribe(_ =>
            {
                view.skip();
                view.skipBtn.gameObject.SetActive(false);
            })
            .AddTo(disposables);

            defaultThings.Open();
            view.Open(tutorPres);

            // Claim only plays the claim sound and pops the state; the reward itself is granted
            // from OnExit.
            view.claimBtn.OnClickAsObservable().Subscribe(_ =>
            {
                Close();

            })
            .AddTo(disposables);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);

            // Disposing the subscriptions here keeps the next OnEnter from stacking a second
            // handler on each button.
            if (this.disposables.Count > 0)
            {
                this.disposables.Clear();
            }

            view.Close();

            // Claim runs after the view closes, on every exit from this state, whichever
            // transition caused it.
            Claim();
        }

        private void Close()
        {
            SoundEffect.Instance.PlaySound(ProminenceClaim);
            FSM.Instance.PopState(TransitionType.PopUp, null);
        }

        private void Claim()
        {
            // Sets the status back from the PRESTIGE value that PrestigePresenter sets on
            // confirmation, before the rewards are spawned.
            PlayerPersistence.Instance.gameStatus = GameStatus.NORMAL;
            // Coins spawn at the claim button's position, one batch of
            // Database.Prestige.coinPerProminence.
            BonusPresenter.Instance.AppearCoinMany(Database.Prestige.coinPerProminence, view.claimBtn.transform.position);
            Persistence.Delete(tempCoin);

            GoldenTicketInstantiate(goldenTicket);
            Persistence.Delete(tempTicket);
        }

        public void GoldenTicketInstantiate(double golden)
        {
            SoundEffect.Instance.PlaySound(goldenTicketStack);
            BonusPresenter.Instance.AppearCurrencies(RewardCategoryTypes.TICKET, ItemTypes.TROPHY, "PRESTIGE", golden, view.claimBtn.transform.position, 0);
        }
    }
}
