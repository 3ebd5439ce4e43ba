/*
 * Holds the game's configuration tables, each parsed from a JSON TextAsset assigned in the
 * Inspector. On Awake it keeps the screen awake, raises TimeDone and fills every table through
 * Newtonsoft.Json. It then preloads a character prefab into the object pool for each parsed
 * talent, so the talents table must be loaded first. Static properties read the tables through the
 * singleton Instance, so other code can write Database.Talents without holding a reference. The
 * six tables parsed as arrays are exposed only through their first element.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UniRx;

namespace Belvovia
{
    /// <summary>
    /// Reached through the Instance supplied by MonoBehaviourSingleton; every static accessor below
    /// goes through that Instance, so none of them works until this component exists in the scene.
    /// </summary>
    public class
    Database : MonoBehaviourSingleton<Database>
    {
        /// <summary>
        /// These fields are public, so Unity serialises them and shows them in the Inspector, but
        /// LoadDatabase reassigns every one in Awake, so values edited here before play are
        /// replaced by the parsed JSON.
        /// </summary>
        [Header("Properties")] public List<EvoTierModel>            evoTier;
        public                            List<IAPModel>              iap;
        public                            List<TalentsModel>          talents;
        public                            List<TrophyModel>           trophies;
        public                            List<TrophiesTeamModel>     trophiesTeam;
        public                            List<TVShowMilestoneModel>  showMilestone;
        public                            List<TVShowModel>           tvShow;
        public                            List<StoreModel>            stores;
        public                            List<SecretMovieModel>      secretMovie;
        /// <summary>
        /// Parsed as an array although only element 0 is ever read, through World; the JSON must
        /// therefore be an array with at least one object, or World throws
        /// IndexOutOfRangeException.
        /// </summary>
        public                            WorldParameters[]           world;
        public                            List<GenreModel>            genres;
        public                            List<MovieDurationModel>    movieDuration;
        public                            List<MovieMatchModel>       movieMatch;
        public                            List<TalentCostModel>       talentCost;
        /// <summary>
        /// Same single-entry array shape as world: only element 0 is read, through Prestige.
        /// </summary>
        public                            PrestigeModel[]             prestige;
        public                            List<DirectorLevelModel>    directorLevel;
        /// <summary>
        /// Same single-entry array shape: only element 0 is read, through BonusCar.
        /// </summary>
        public                            BonusCarModel[]             bonusCar;
        public                            List<StudioModel>           studioModel;
        public                            List<TalentWaitingModel>    talentWaitingModel;
        public                            List<ShowWaitingModel>      showWaitingModel;
        public                            List<TalentRollbackModel>   talentRollbackModel;
        public                            List<TalentMilestoneModel>  talentMilestoneModel;
        public                            List<BundleModel>           bundleModel;
        public                            List<BoosterModel>          boosterModel;
        /// <summary>
        /// Same single-entry array shape: only element 0 is read, through Lootbox.
        /// </summary>
        public                            LootboxModel[]              lootboxModel;
        public                            List<AchievementModel>       achievementModel;
        public                            List<TutorialModel>         tutorialModel;
        /// <summary>
        /// Same single-entry array shape: only element 0 is read, through AbbrCurrency.
        /// </summary>
        public                            AbbreviationCurrencyModel[] abbrCurrencyModel;
        public                            BalancingVerModel[]           balancingVersionModel;
        
        /// <summary>
        /// Each asset must hold JSON whose top level is an array, because every table, List or
        /// array alike, is deserialised from a JSON array of objects whose keys match the model
        /// type's members.
        /// </summary>
        [Header("Text Assets")]
        public TextAsset evoTierText;
        public TextAsset iapText;
        public TextAsset talentsText;
        public TextAsset trophiesText;
        public TextAsset trophiesTeamText;
        public TextAsset showMilestoneText;
        public TextAsset tvShowText;
        public TextAsset storeText;
        public TextAsset worldText;
        public TextAsset genreText;
        public TextAsset movieDurationText;
        public TextAsset movieMatchText;
        public TextAsset talentCostText;
        public TextAsset prestigeText;
        public TextAsset directorLevelText;
        public TextAsset bonusCarText;
        public TextAsset secretMovieText;
        public TextAsset studioModelText;
        public TextAsset talentWaitingText;
        public TextAsset showWaitingText;
        public TextAsset talentRollbackText;
        public TextAsset talentMilestoneText;
        public TextAsset bundleText;
        public TextAsset boosterText;
        public TextAsset lootboxText;
        public TextAsset achievementText;
        public TextAsset tutorialText;
        public TextAsset abbrCurrencyText;
        public TextAsset balancingVerText;

        /// <summary>
        /// Each accessor returns the very List or element object held by the singleton, not a copy,
        /// so a caller that adds, removes or edits entries changes the data seen by every other
        /// reader.
        /// </summary>
        public static List<EvoTierModel>           EvoTier         => Instance.evoTier;
        public static List<IAPModel>               IAP             => Instance.iap;
        public static List<TalentsModel>           Talents         => Instance.talents;
        public static List<TrophyModel>            Trophies        => Instance.trophies;
        public static List<SecretMovieModel>       SecretItems     => Instance.secretMovie;
        public static List<TrophiesTeamModel>      TrophiesTeam    => Instance.trophiesTeam;
        public static List<TVShowMilestoneModel>   ShowMilestone   => Instance.showMilestone;
        public static List<TVShowModel>            TVShow          => Instance.tvShow;
        public static List<StoreModel>             Store           => Instance.stores;
        /// <summary>
        /// Indexes element 0 on each call: an empty parsed array throws IndexOutOfRangeException,
        /// and a null one throws NullReferenceException. Prestige, BonusCar, Lootbox, AbbrCurrency
        /// and BalancingVersion behave the same way.
        /// </summary>
        public static WorldParameters              World           => Instance.world[0];
        public static List<GenreModel>             Genre           => Instance.genres;
        public static List<MovieDurationModel>     MovieDuration   => Instance.movieDuration;
        public static List<MovieMatchModel>        MovieMatch      => Instance.movieMatch;
        public static List<TalentCostModel>        TalentCost      => Instance.talentCost;
        public static PrestigeModel                Prestige        => Instance.prestige[0];
        public static List<DirectorLevelModel>     DirectorLevel   => Instance.directorLevel;
        public static BonusCarModel                BonusCar        => Instance.bonusCar[0];
        public static List<StudioModel>            Studio          => Instance.studioModel;
        public static List<TalentWaitingModel>     TalentWaiting   => Instance.talentWaitingModel;
        public static List<ShowWaitingModel>       ShowWaiting     => Instance.showWaitingModel;
        public static List<TalentRollbackModel>    TalentRollback  => Instance.talentRollbackModel;
        public static List<TalentMilestoneModel>   TalentMilestone => Instance.talentMilestoneModel;
        public static List<BundleModel>            Bundle          => Instance.bundleModel;
        public static List<BoosterModel>           Booster         => Instance.boosterModel;
        public static LootboxModel                 Lootbox         => Instance.lootboxModel[0];
        public static List<AchievementModel>       Achievement     => Instance.achievementModel;
        public static List<TutorialModel>          Tutorial        => Instance.tutorialModel;
        public static AbbreviationCurrencyModel    AbbrCurrency    => Instance.abbrCurrencyModel[0];
        public static BalancingVerModel            BalancingVersion   => Instance.balancingVersionModel[0];

        /// <summary>
        /// A UniRx reactive flag that subscribers can observe. It starts false, is set true in this
        /// class's Awake, and TimeManager.Start sets it true again.
        /// </summary>
        public               BoolReactiveProperty  TimeDone           = new BoolReactiveProperty(false);

        public void Awake()
        {
            // Stops the device screen from dimming or sleeping for the rest of the session.
            // Setting it in Awake makes it take effect as soon as the game loads.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Set before the tables are parsed, so observers of TimeDone are notified before
            // LoadDatabase runs.
            TimeDone.Value= true;
            // Must come before the loop below, which reads talents; if it ran later, talents would
            // still hold the Inspector value rather than the parsed list.
            LoadDatabase();
            // For each talent, the prefab path is Resources/Character/Talent/ plus a name. A
            // non-empty talentTeam selects a shared team prefab; otherwise the talent's G2U_ID
            // names its own prefab. For example, a talent with talentTeam "" and G2U_ID "T01"
            // loads "Character/Talent/T01".
            for (int i = 0; i < talents.Count; i++)
            {
                if (talents[i].talentTeam != string.Empty)
                {
                    // If no CharacterAnimation asset exists at that path, Resources.Load returns
                    // null and the .gameObject access throws. Awake then stops, leaving later
                    // talents without preloaded prefabs.
                    ObjectPoolController.Preload(Resources.Load<CharacterAnimation>("Character/Talent/" + talents[i].talentTeam).gameObject);
                }
                else
                {
                    ObjectPoolController.Preload(Resources.Load<CharacterAnimation>("Character/Talent/" + talents[i].G2U_ID).gameObject);
                }
            }
        }

        /// <summary>
        /// Parses the assets one after another into their fields. No table depends on another here,
        /// so the order of these lines does not matter. An unassigned TextAsset throws at .text and
        /// malformed JSON makes JsonConvert throw; in both cases every table after that line keeps
        /// its previous value. A JSON document of just null yields a null table.
        /// </summary>
        private void LoadDatabase()
        {
            evoTier         = JsonConvert.DeserializeObject<List<EvoTierModel>>(evoTierText.text);
            iap             = JsonConvert.DeserializeObject<List<IAPModel>>(iapText.text);
            talents         = JsonConvert.DeserializeObject<List<TalentsModel>>(talentsText.text);
            trophies        = JsonConvert.DeserializeObject<List<TrophyModel>>(trophiesText.text);
            trophiesTeam    = JsonConvert.DeserializeObject<List<TrophiesTeamModel>>(trophiesTeamText.text);
            showMilestone   = JsonConvert.DeserializeObject<List<TVShowMilestoneModel>>(showMilestoneText.text);
            tvShow          = JsonConvert.DeserializeObject<List<TVShowModel>>(tvShowText.text);
            stores          = JsonConvert.DeserializeObject<List<StoreModel>>(storeText.text);
            world           = JsonConvert.DeserializeObject<WorldParameters[]>(worldText.text);
            genres          = JsonConvert.DeserializeObject<List<GenreModel>>(genreText.text);
            movieDuration   = JsonConvert.DeserializeObject<List<MovieDurationModel>>(movieDurationText.text);
            movieMatch      = JsonConvert.DeserializeObject<List<MovieMatchModel>>(movieMatchText.text);
            talentCost      = JsonConvert.DeserializeObject<List<TalentCostModel>>(talentCostText.text);
            prestige        = JsonConvert.DeserializeObject<PrestigeModel[]>(prestigeText.text);
            directorLevel   = JsonConvert.DeserializeObject<List<DirectorLevelModel>>(directorLevelText.text);
            bonusCar        = JsonConvert.DeserializeObject<BonusCarModel[]>(bonusCarText.text);
            secretMovie        = JsonConvert.DeserializeObject<List<SecretMovieModel>>(secretMovieText.text);
            studioModel     = JsonConvert.DeserializeObject<List<StudioModel>>(studioModelText.text);
            talentWaitingModel = JsonConvert.DeserializeObject<List<TalentWaitingModel>>(talentWaitingText.text);
            showWaitingModel = JsonConvert.DeserializeObject<List<ShowWaitingModel>>(showWaitingText.text);
            talentRollbackModel = JsonConvert.DeserializeObject<List<TalentRollbackModel>>(talentRollbackText.text);
            talentMilestoneModel = JsonConvert.DeserializeObject<List<TalentMilestoneModel>>(talentMilestoneText.text);
            bundleModel = JsonConvert.DeserializeObject<List<BundleModel>>(bundleText.text);
            boosterModel = JsonConvert.DeserializeObject<List<BoosterModel>>(boosterText.text);
            lootboxModel = JsonConvert.DeserializeObject<LootboxModel[]>(lootboxText.text);
            achievementModel = JsonConvert.DeserializeObject<List<AchievementModel>>(achievementText.text);
            tutorialModel = JsonConvert.DeserializeObject<List<TutorialModel>>(tutorialText.text);
            abbrCurrencyModel = JsonConvert.DeserializeObject<AbbreviationCurrencyModel[]>(abbrCurrencyText.text);
            balancingVersionModel = JsonConvert.DeserializeObject<BalancingVerModel[]>(balancingVerText.text);
        }
    }
}
