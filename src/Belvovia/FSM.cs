/*
 * Central state machine for the game's screens. One instance, found lazily, holds a field for
 * every presenter state, registers them with the base BFSMSystem and drives transitions. InitAwake
 * registers the states, clears to the studio building and runs the callback. It then follows
 * buildingNumber, so setting that reactive value switches buildings through ChangeState. Other
 * scripts such as BackButton compare these state fields against current and push or pop them.
 */
using Bedivere.FSM;
using UnityEngine;
using Belvovia.PopUp;
using UniRx;
using System;

namespace Belvovia {
    public class FSM : BFSMSystem, InitializerAwake {
        /// <summary>
        /// Indexed by building number: 0 trophy, 1 research, 2 academy, 3 studio, 4 store, 5 TV
        /// show, as filled in InitializeStates; ChangeState and BackButton rely on this order.
        /// </summary>
        public IBFSMState[] stateBuilding = new IBFSMState[6];
        public IBFSMState stateTrophyTable, stateTrophyProfile;
        public IBFSMState stateTalentTable, stateTalentProfile;
        public IBFSMState stateSelectStudio, stateSelectGenre, stateSelectCast, stateMakingMovie, stateWaitingMovie;
        public IBFSMState stateTVShowTable, stateTVShowProfile;
        public IBFSMState stateResearchFactoryTable, stateResearchFactoryProfile;
        public IBFSMState stateStoreTable;
        public IBFSMState statePopUpLaunching, statePopUpEvolve, statePopUpBuyConfirmation, statePopUpLeave, statePopUpWatchAds, statePopUpPrestige, statePopUpOfflineCoin, statePopUpPrestigeClaim;
        public IBFSMState statePopUpTrophy, statePopUpDisband, statePopUpRebirth, statePopUpMentorClaim, statePopUpBundle, statePopUpResearch;
        public IBFSMState statePopUpCloudComparison, statePopUpError, statePopUpUpdate, statePopupCompensation;
        public IBFSMState statePanelProfile, statePanelSetting, statePanelEncyclopedia;
        public delegate void DoneLerpingDelegate();
        /// <summary>
        /// Static, so listeners subscribe without a reference to the instance; it is raised through
        /// DoneLerping.
        /// </summary>
        public static event DoneLerpingDelegate OnDoneLerping;
        public int previousBuildingNumber = 3;
        /// <summary>
        /// Starts at 3, matching the studio building that InitializeStates clears to.
        /// </summary>
        public IntReactiveProperty buildingNumber = new IntReactiveProperty(3);
        /// <summary>
        /// Hidden from the inspector; BackButton sets it back to false when a back press arrives
        /// while a menu section is open.
        /// </summary>
        [HideInInspector]
        public BoolReactiveProperty isMenuSection = new BoolReactiveProperty(false);

        public AudioClip BuildingFX;

        private static FSM instance;
        /// <summary>
        /// The !instance test uses Unity's object comparison, so a destroyed FSM also triggers a
        /// fresh scene search; otherwise the found instance is cached.
        /// </summary>
        public static FSM Instance {
            get {
                if (!instance) {
                    instance = FindObjectOfType<FSM>();
                }
                return instance;
            }
        }

        public void InitAwake(Action callback) {
            InitializeStates(callback);

            // UniRx's ReactiveProperty emits its current value on subscribe, so ChangeState(3)
            // runs once right after the initial clear. The subscription ends when this game object
            // is disabled.
            buildingNumber
                .TakeUntilDisable(gameObject)
                .Subscribe(order => {
                    ChangeState(order);
                });
        }

        /// <summary>
        /// Registers the cloud-comparison and update pop-ups on their own. InitializeStates neither
        /// assigns nor registers these two, so only this method makes them known to the machine.
        /// </summary>
        public void registerEarly(){
            statePopUpCloudComparison = CloudComparisonPresenter.Instance;
            RegisterState(statePopUpCloudComparison);

            statePopUpUpdate = UpdatePopUpPresenter.Instance;
            RegisterState(statePopUpUpdate);
        }


        /// <summary>
        /// All fields are assigned before any registration, the initial clear to building 3 needs
        /// the states registered first, and the callback runs last, after the studio is shown.
        /// </summary>
        void InitializeStates(Action callback = null) {
            stateBuilding[0] = TrophyPresenter.Instance;
            stateBuilding[1] = ResearchPresenter.Instance;
            stateBuilding[2] = AcademyPresenter.Instance;
            stateBuilding[3] = StudioPresenter.Instance;
            stateBuilding[4] = StorePresenter.Instance;
            stateBuilding[5] = TVShowPresenter.Instance;

            stateTrophyTable = TrophyTablePresenter.Instance;
            stateTrophyProfile = TrophyProfilePresenter.Instance;
            stateTalentTable = TalentTablePresenter.Instance;
            stateTalentProfile = TalentProfilePresenter.Instance;
            stateSelectStudio = SelectStudioPresenter.Instance;
            stateSelectGenre = SelectGenrePresenter.Instance;
            stateSelectCast = SelectCastPresenter.Instance;
            stateMakingMovie = MakingMoviePresenter.Instance;
            stateTVShowTable = TVShowTablePresenter.Instance;
            stateTVShowProfile = TVShowProfilePresenter.Instance;

            stateStoreTable = StoreTablePresenter.Instance;

            stateResearchFactoryTable = ResearchTablePresenter.Instance;
            stateResearchFactoryProfile = ResearchProfilePresenter.Instance;

            statePopUpLaunching = LaunchingPresenter.Instance;
            statePopUpEvolve = PopUp.EvolvePresenter.Instance;
            statePopUpBuyConfirmation = BuyConfirmationPresenter.Instance;
            statePopUpLeave = LeavePresenter.Instance;
            statePopUpWatchAds = WatchAdsPresenter.Instance;
            statePopUpPrestige = PrestigePresenter.Instance;
            statePopUpOfflineCoin = OfflineCoinPresenter.Instance;
            statePopUpPrestigeClaim = PrestigePopUpPresenter.Instance;

            statePopUpTrophy = TrophyPopUpPresenter.Instance;
            statePopUpDisband = DisbandPopUpPresenter.Instance;
            statePopUpRebirth = RebirthPopUpPresenter.Instance;
            statePopUpMentorClaim = MentorClaimPopUpPresenter.Instance;
            statePopUpBundle = BundlePopUpPresenter.Instance;
            statePopUpResearch = ResearchPopUpPresenter.Instance;
            statePopUpError = ErrorPopUpPresenter.Instance;
            statePopupCompensation = CompensationPopupPresenter.Instance;

            statePanelProfile = ProfilePanelPresenter.Instance;
            statePanelSetting = SettingPanelPresenter.Instance;
            statePanelEncyclopedia = EncyclopediaPanelPresenter.Instance;

            for (int i = 0; i < stateBuilding.Length; i++) {
                RegisterState(stateBuilding[i]);
            }

            RegisterState(stateTrophyTable);
            RegisterState(stateTrophyProfile);
            RegisterState(stateTalentTable);
            RegisterState(stateTalentProfile);
            RegisterState(stateSelectStudio);
            RegisterState(stateSelectGenre);
            RegisterState(stateSelectCast);
            RegisterState(stateMakingMovie);
            RegisterState(stateTVShowTable);
            RegisterState(stateTVShowProfile);
            RegisterState(stateResearchFactoryTable);
            RegisterState(stateResearchFactoryProfile);

            RegisterState(stateStoreTable);

            RegisterState(statePopUpLaunching);
            RegisterState(statePopUpEvolve);
            RegisterState(statePopUpBuyConfirmation);
            RegisterState(statePopUpLeave);
            RegisterState(statePopUpWatchAds);
            RegisterState(statePopUpPrestige);
            RegisterState(statePopUpOfflineCoin);
            RegisterState(statePopUpPrestigeClaim);

            RegisterState(statePopUpTrophy);
            RegisterState(statePopUpDisband);
            RegisterState(statePopUpRebirth);
            RegisterState(statePopUpMentorClaim);
            RegisterState(statePopUpBundle);
            RegisterState(statePopUpResearch);
            RegisterState(statePopUpError);
            RegisterState(statePopupCompensation);

            RegisterState(statePanelProfile);
            RegisterState(statePanelSetting);
            RegisterState(statePanelEncyclopedia);

            GoToClearState(stateBuilding[3], TransitionType.Building, true);

            if (callback != null){
                callback();
            }
        }

        /// <summary>
        /// Values outside 0 to 5 are ignored; for example, setting buildingNumber to 6 leaves the
        /// current state unchanged.
        /// </summary>
        public void ChangeState(int buildingNumber) {

            if (buildingNumber >= 0 && buildingNumber <= 5) {
                GoToClearState(stateBuilding[buildingNumber], TransitionType.Building);
            }
        }

        /// <summary>
        /// Raises the static OnDoneLerping event on behalf of callers that hold the instance.
        /// </summary>
        public void DoneLerping()
        {
            OnDoneLerping();
        }
    }
}
