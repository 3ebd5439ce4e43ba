/*
 * Base class for building presenters that each hold a set of character spots and react to the
 * FSM's building selection. InitStart subscribes to the FSM's building number so that each change
 * calls OnOpenMenu with the previous and new numbers. It also hooks OnCloseMenu to the FSM's
 * lerp-done event, and subclasses supply those handlers and the state callbacks. Characters go
 * into random empty spots, and IsFull tells BuildingSpotManager whether a building can take more.
 */
using System;
using Bedivere.FSM;
using UnityEngine;
using I2.Loc;
using UniRx;

namespace Belvovia
{
    public abstract class BuildingPresenter : MonoBehaviour, IBFSMState, IBuildingMenu, IBuildingContainable, InitializerStart
    {
        protected FSM FSM
        {
            get
            {
                return Belvovia.FSM.Instance;
            }
        }

        /// <summary>
        /// Holds the building-number subscription. It is rebuilt in OnEnable because a disposed
        /// CompositeDisposable cannot take new items, so InitStart must run after OnEnable.
        /// </summary>
        private CompositeDisposable disposables;

        public SpotView[] spots;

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

        public virtual void InitStart(System.Action callback)
        {
            this.FSM.buildingNumber.Subscribe(next =>
            {
                OnOpenMenu(this.FSM.previousBuildingNumber, next);
            }).AddTo(disposables);

            FSM.OnDoneLerping += OnCloseMenu;

            for (int i=0; i<this.spots.Length; i++)
            {
                this.spots[i].Initialize();
            }
        }
        public abstract void AnimBuilding();
        public abstract void OnOpenMenu(int previous, int next);
        public abstract void OnCloseMenu();
        public abstract void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type);
        public abstract void OnExit(TransitionCause cause, TransitionType type);

        public virtual void PutCharacter(CharacterAnimation character)
        {
            // Draws random spots until it finds one with no character, so it needs at least one
            // empty spot to return; BuildingSpotManager checks IsFull before it calls here.
            SpotView placeSpawn;

            do
            {
                placeSpawn = spots[UnityEngine.Random.Range(0, spots.Length)];
            } while (placeSpawn.character != null);
            character.ChangeSpot(placeSpawn);
        }

        public bool IsFull
        {
            get
            {
                // True when every spot holds a character, and also when spots is empty; the loop
                // stops at the first empty spot.
                bool isFull = true;

                for (int i=0; i <spots.Length; i++)
                {
                    if (spots[i].character == null)
                    {
                        isFull = false;
                        break;
                    }
                }

                return isFull;
            }
        }

        // Pindahkan satu karakter acak ke tempat lain
        public void ForceSomeoneToMove(IBuildingContainable buildingDestination)
        {
            // Picks a random spot and passes its character to the destination's PutCharacter, then
            // empties the spot.
            SpotView spot = spots[UnityEngine.Random.Range(0, spots.Length)];
            buildingDestination.PutCharacter(spot.character);
            spot.character = null;
        }
    }
}
