/*
 * Presents a secret item popup as an FSM state. OnEnter opens the view with the SecretItemsModel
 * passed as custom data and subscribes its OK and share buttons, keeping the subscriptions in
 * disposables so that OnExit can clear them. The OK button plays a sound, pops the popup state and
 * grants the item. The item's perk goes to Prize, and its id is saved under a "SecretItem/" key
 * and added to SecretItemPersistence's list. On exit the player may also be asked to rate the
 * game, depending on the movie count.
 */
using Syralia.FSM;
using UnityEngine;
using UniRx;
using Belvovia.SecretItem;
namespace Belvovia.PopUp
{
    public class SecretItemPopUpPresenter : PopUpLargePresenter, InitializerAwake
    {
        public SecretItemPopUpView view;
        /// <summary>
        /// Set from customData in OnEnter, and GetSecretItem reads it, so granting depends on an
        /// earlier OnEnter. The `as` cast leaves it null when the custom data is not a
        /// SecretItemsModel.
        /// </summary>
        SecretItemsModel model;

        public PerkModel perkModel;

        public AudioClip secretItemClaim;
        public AudioClip ButtonClick;

        private string saveItemKey = "SecretItem/";
        private static SecretItemPopUpPresenter instance;
        public PlayerPersistence playerPersistence {
            get {
                return PlayerPersistence.Instance;
            }
        }

        /// <summary>
        /// Hides the view at startup, then runs the callback if one was given.
        /// </summary>
        public void InitAwake(System.Action callback)
        {
            view.Initialize();
            if (callback != null)
                callback();
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);
            defaultThings.Open();
            model = customData as SecretItemsModel;            
            view.Open(customData as SecretItemsModel);            
                        
            // AddTo ties the subscription to disposables, which OnExit clears, so clicks are not
            // handled twice after the popup is reopened.
            view.OkBtn.OnClickAsObservable().Subscribe(_ =>
            {
                Ok();
            }).AddTo(disposables);
            view.shareBtn.OnClickAsObservable().Subscribe(_ =>
            {
                Share();
            }).AddTo(disposables);
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
            view.Close();  

            // The rate-us prompt fires only for movie counts from 1 to 30 that are multiples of
            // rateUsMultiplier; with a multiplier of 10 it fires at 10, 20 and 30.
            if (playerPersistence.movieCount.Value <= 30 && playerPersistence.movieCount.Value > 0)
            {
                if(playerPersistence.movieCount.Value % Database.World.rateUsMultiplier == 0)
                {
                    playerPersistence.RateUs();
                }
            }   
        }

        private void Ok()
        {
            SoundEffect.Instance.PlaySound(secretItemClaim);
            FSM.Instance.PopState(TransitionType.PopUp, null);
            GetSecretItem();
        }

        private void Share()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
        }

        public void GetSecretItem()
        {
            SavePerk();

            SaveSecretItem();

            SecretItemPersistence.Instance.SecretItemSave.Add(model.G2U_ID);
        }

        private void SavePerk()
        {
            // Builds a local perk model from the secret item's type, amount and single target id;
            // the perkModel field is not used here.
            PerkModel perkModel = new PerkModel(model.perkType, model.perkAmount, new string[] { model.perkTargetID });
            Prize.Instance.SavePerk(perkModel);
        }

        private void SaveSecretItem()
        {
            // Both the stored value and the key come from the item id, with the key being
            // "SecretItem/" followed by that id.
            Persistence.SaveToString<string>(model.G2U_ID, saveItemKey + model.G2U_ID);
        }

        /// <summary>
        /// Finds the first scene object of this type on first use and caches it. Unity's
        /// destroyed-object check in !instance makes a destroyed cached object trigger a new
        /// search.
        /// </summary>
        public static SecretItemPopUpPresenter Instance {
            get {
                if(!instance)
                    instance = GameObject.FindObjectOfType<SecretItemPopUpPresenter>();
                return instance;
            }
        }
    }
}
