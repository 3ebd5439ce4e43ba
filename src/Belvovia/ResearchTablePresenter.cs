/*
 * Runs the research table state. On start it creates an item view for each saved booster. While
 * the table is entered through a building transition, the star and gem buy buttons stay enabled
 * only when the player can afford the lootbox, and their clicks lead into Booster.Buy. Gem
 * purchases first pass through a confirmation popup that carries the cost and a callback doing the
 * charge. Booster reports each draw back through DisplayBooster or DisplayNewBooster, so the table
 * shows the updated or added item.
 */
using Bedivere.FSM;
using DG.Tweening;
using Belvovia.PopUp;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Belvovia
{
    public class ResearchTablePresenter : MonoBehaviour, IBFSMState, InitializerStart
    {
        public ResearchTableView view;
        public AudioClip ButtonClick;
        public Booster booster;

        private CloudSavePersistence cloudSave;

        private CompositeDisposable disposables;
        private Dictionary<string, object> gemConfirmationParam;

        private static ResearchTablePresenter instance;
        public static ResearchTablePresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<ResearchTablePresenter>();
                }
                return instance;
            }
        }

        private ResearchFactoryTutorialPresenter researchTutor
        {
            get
            {
                return ResearchFactoryTutorialPresenter.Instance;
            }
        }

        /// <summary>
        /// Item views are created before the table view sets its texts, and the callback runs
        /// inside Initialize, before view.Initialize.
        /// </summary>
        public void InitStart(Action callback)
        {
            Initialize(callback);
            view.Initialize();
        }

        public void Initialize(Action callback = null)
        {
            for (int i = 0; i < PerkPersistence.Instance.savedBooster.Count; i++)
            {
                DisplayNewBooster(PerkPersistence.Instance.savedBooster[i]);
            }

            if (callback != null) callback();
        }

        /// <summary>
        /// A new container per enable, since the one disposed in OnDisable would not keep new
        /// subscriptions.
        /// </summary>
        private void OnEnable()
        {
            disposables = new CompositeDisposable();
        }

        private void OnDisable()
        {
            if (!disposables.IsDisposed)
            {
                disposables.Dispose();
            }
        }

        public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            // Only a building transition binds the buttons; OnExit clears the bindings, so each
            // entry subscribes afresh without duplicates.
            if (type == TransitionType.Building)
            {
                view.Open();

                PlayerPersistence.Instance.starPoint.Select(star => star >= booster.starCost).Subscribe(isEnough =>
                {
                    view.buyBtn.interactable = isEnough;
                }).AddTo(disposables);

                PlayerPersistence.Instance.gem.Select(gem => gem >= booster.gemCost).Subscribe(isEnough =>
                {
                    view.buyGemBtn.interactable = isEnough;
                }).AddTo(disposables);

                view.buyBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    GlobalGameEvent.OnUIButtonOrderChanged(UITrack.uiBoosterFromFactory);
                    Buy(CostType.STARPOINT, booster.starCost);
                }).AddTo(disposables);

                view.buyGemBtn.OnClickAsObservable().Subscribe(_ =>
                {
                    // The gem button does nothing while the game status is TUTORIAL.
                    if (PlayerPersistence.Instance.gameStatus != GameStatus.TUTORIAL)
                    {
                        GlobalGameEvent.OnUIButtonOrderChanged(UITrack.uiBoosterFromStore);
                        Confirm();
                    }
                }).AddTo(disposables);
            }
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Building)
            {
                // Push means another state covers the table, so the view closes; a Pop reopens it.
                if (cause == TransitionCause.Push)
                {
                    view.Close();
                }
                else if (cause == TransitionCause.Pop)
                {
                    view.Open();
                }
                if (disposables.Count > 0)
                    disposables.Clear();
            }
        }

        public void Confirm()
        {
            // The popup gets the cost under curr and the charge-and-buy action under callback;
            // nothing is charged until that callback runs.
            gemConfirmationParam = new Dictionary<string, object>();
            BuyConfirmationPresenter.Instance.buyType = "Booster";

            Action callback = () =>
            {
                Buy(CostType.GEM, booster.gemCost);
            };

            gemConfirmationParam.Add("curr", booster.gemCost);
            gemConfirmationParam.Add("callback", callback);

            FSM.Instance.PushState(FSM.Instance.statePopUpBuyConfirmation, TransitionType.PopUp, gemConfirmationParam);
        }

        public void Buy(CostType costType, double cost)
        {
            // Nothing happens when UseCost returns false; otherwise the lootbox opens with the
            // research tutorial's flag.
            if (PlayerPersistence.Instance.UseCost(costType, cost, ItemTypes.RESEARCH, ItemID.RANDOMBOOSTER))
            {
                Debug.LogFormat("<color=orange>Total Booster Before Buy: {0}</color>", booster.TotalBooster);
                SoundEffect.Instance.PlaySound(ButtonClick);
                booster.Buy(researchTutor.Tutorial);
            }
        }

        /// <summary>
        /// Replaces the model on the first item view with the same G2U_ID; with no match the call
        /// does nothing.
        /// </summary>
        public void DisplayBooster(BoosterModel booster)
        {
            for (int i = 0; i < view.views.Count; i++)
            {
                if (booster.G2U_ID == view.views[i].booster.G2U_ID)
                {
                    view.views[i].booster = booster;
                    return;
                }
            }
        }

        /// <summary>
        /// Instantiates the Research item view prefab and appends it to the table.
        /// </summary>
        public void DisplayNewBooster(BoosterModel booster)
        {
            ResearchItemView itemView = Utility.InstantiateItemView<ResearchItemView>("Research");
            view.AddView(itemView, booster);
        }
    }
}
