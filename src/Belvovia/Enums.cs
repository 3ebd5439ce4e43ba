namespace Belvovia
{
    // Saved as int ("talent/<n>/status", "show/<id>/status", "studio/<n>/status"): the first values keep their numbers.
    // The last ones are only tested for.
    public enum TalentStatus { EMPTY, HIRED, EVOLVING, FINISHEVOLVING, AVAILABLE = EMPTY, LOCKED = EMPTY }
    public enum ShowStatus { LOCKED, UNLOCKED, EVOLVING, FINISHEVOLVING, UNPURCHASED = UNLOCKED }
    public enum StudioStatus { START, PROGRESS, FINISH, LOCKED_ADS, WAIT = START, ON = 5 }

    // Index of BuildingSpotManager.containable.
    public enum BuildingType { TROPHY, RESEARCH, ACADEMY, STUDIO, TVSHOW, STORE, Studio = STUDIO }

    // Index of Booster.RarityColor.
    public enum RarityType { COMMON, RARE, EPIC, LEGENDARY }

    public enum PerkType
    {
        ALL_INCOME, PER_SHOW, GENRE_MULT, CAST_YIELD, TALENT_COST, TALENT_YIELD, EVO, TV_COST, TV_YIELD, TV_TIME, TV_INCOME,
        TV_REVENUE, TV_SHOW_YIELD, TV_BACKUP, TAP_EFF, FINGER_OF_GOLD, GOLDEN_TICKET, PERKS_MULTIPLIER, PROD_USER_FEEDBACK
    }

    public enum CostType { COIN, GEM, STARPOINT, GOLDEN_TICKET, TROPHY, TV_RATING, IAP, VIDEO_ADS, LIKE_SOCIAL_MEDIA }
    public enum ItemTypes { STUDIO, TALENT, TVSHOW, RESEARCH, STORE, TROPHY, BONUSCAR, LEVELUP, ACHIEVEMENT, EXTRA }
    public enum ItemID { HIRE, UPGRADE, EVOLVE, SKIPEVO, UNLOCKTVSHOW, NEXTSEASON, SKIPNEXTSEASON, RANDOMBOOSTER, RANDOMTROPHY }
    public enum RewardTypes { NONE, COIN, GEMS, POINT, TICKET, TAP, PROMINENCE, MENTOR }
    public enum RewardCategoryTypes { COIN, RAINOFCOIN, OFFLINE, MOVIECOIN, CHANCECOIN, SHOWCOIN, GEM, TICKET, STARPOINT }
    public enum StoreTypes
    {
        COIN_FROM_GEM_0, COIN_FROM_GEM_1, COIN_FROM_GEM_2, SPECIAL_TAP_0, SPECIAL_TAP_1, SPECIAL_TAP_2, SPECIAL_TAP_3,
        BOOSTER, COIN_FROM_VIDEO_ADS, GEM_FACEBOOK, GEM_INSTAGRAM, GEM_TWITTER, FINISH_MOVIE
    }
    public enum BundleRewardType { NONE, GEMS, BOOSTER }
    public enum UnlockTypes { NONE, DECOR }
    public enum BonusType { FREE, ADS }
    public enum AdsType { Studio_Unlock, Skip_Movie, Skip_Evolve, Skip_Season, Bonus_Car }

    public enum AchievementTypes
    {
        REVENUE, LEVEL, TAP, SKIP, NEW_TALENT, EVOLVE_TALENT, TRAINING_TALENT, SEASON_TVSHOW, STORE, BONUSCAR_CLAIM,
        LOOTBOX_CLAIM, TROPHY, PROMINENCE, MASTERPIECE, PHENOMENAL, SPECTACULAR
    }

    public enum GameStatus { LOAD, NORMAL, TUTORIAL, TUTORIALEVOLVE, TUTORIALSECONDEVOLVE, PRESTIGE }

    // Analytics: the names are what is sent and saved.
    public enum ProgressionEvent
    {
        FirstLoading, StoryPage1, StoryPage2, FirstStart, EnterName, FirstMatching, MakeMovie, SkipMovie, SecondSlot, Training,
        HireSecond, Evolve, ThirdSlot, UnlockComedy, UnlockBush, Decoration, TVShow, Store, ResearchFactory, Prominence, GoldenTicket
    }
    public enum UITrack
    {
        uiEnterStore, uiStoreWithPurchase, uiStoreWithoutPurchase, uiBoosterFromFactory, uiBoosterFromStore, uiEncyclopedia,
        uiCurriculumVitae, uiTrophyExchange, uiTrophyReroll, uiAchievement
    }
    public enum ButtonEvent { UILikeFB, UIFollowInstagram, UIFollowTwitter, UIRateApp }
    public enum CompensationEvent { Gem, Mentor_ }

    public enum SplashStep
    {
        FadeInView, Essentials, GDPR, CompareVersion, GetServerTime, ConnectGameService, Authenticate, DataWipeNotif, InitPushNotif,
        LoadMainGame, RunInitialize, EndLoading, GoToGame
    }

    public enum TutorialConvo { NORMAL, POPUP, SMALL, BIG }
    public enum MaskingTalent { NONE, BUTTON, UPGRADE }
    public enum maskingProminence { NONE, PROMINENCEBUTTON, GOLDENTICKETDETAIL }
    public enum AnimationType { FADE }

    // Local notification terms: "Notification/" + name.
    public enum Notif
    {
        LOCAL_1DAY_TITLE, LOCAL_1DAY_MESSAGE, LOCAL_3DAY_TITLE, LOCAL_3DAY_MESSAGE, LOCAL_5DAY_TITLE, LOCAL_5DAY_MESSAGE,
        LOCAL_7DAY_TITLE, LOCAL_7DAY_MESSAGE, LOCAL_14DAY_TITLE, LOCAL_14DAY_MESSAGE, LOCAL_30DAY_TITLE, LOCAL_30DAY_MESSAGE,
        LOCAL_COMPLETE_MOVIE_TITLE, LOCAL_COMPLETE_MOVIE_MESSAGE, LOCAL_COMPLETE_EVOLVE_TITLE, LOCAL_COMPLETE_EVOLVE_MESSAGE,
        LOCAL_COMPLETE_TRAINING_TITLE, LOCAL_COMPLETE_TRAINING_MESSAGE, LOCAL_COMPLETE_SHOW_TITLE, LOCAL_COMPLETE_SHOW_MESSAGE
    }
}
