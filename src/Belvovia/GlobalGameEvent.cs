namespace Belvovia
{
    public class GlobalGameEvent
    {
        /* MANAGER */
        /*--------------------------------------------------------------------------------------------------------*/
        public delegate void OnSendCloudSaveDataHandler();
        public static event OnSendCloudSaveDataHandler onSendCloudBuyStoreE;
        public static void OnSendCloudBuyStore() { if (onSendCloudBuyStoreE != null) onSendCloudBuyStoreE(); }
        public static event OnSendCloudSaveDataHandler onSendCloudUnlockBoosterE;
        public static void OnSendCloudUnlockBooster() { if (onSendCloudUnlockBoosterE != null) onSendCloudUnlockBoosterE(); }
        public static event OnSendCloudSaveDataHandler onSendCloudExchangeTrophyE;
        public static void OnSendCloudExchangeTrophy() { if (onSendCloudExchangeTrophyE != null) onSendCloudExchangeTrophyE(); }
        public static event OnSendCloudSaveDataHandler onSendCloudProminenceE;
        public static void OnSendCloudProminence() { if (onSendCloudProminenceE != null) onSendCloudProminenceE(); }
        public static event OnSendCloudSaveDataHandler onSendCloudLevelUpE;
        public static void OnSendCloudLevelUp() { if (onSendCloudLevelUpE != null) onSendCloudLevelUpE(); }
        public static event OnSendCloudSaveDataHandler onSendCloudMakeMovieE;
        public static void OnSendCloudMakeMovie() { if (onSendCloudMakeMovieE != null) onSendCloudMakeMovieE(); }
        public static event OnSendCloudSaveDataHandler onSendCloudNextSeasonTvShowE;
        public static void OnSendCloudNextSeasonTvShow() { if (onSendCloudNextSeasonTvShowE != null) onSendCloudNextSeasonTvShowE(); }

        /* ANALYTIC */
        /*--------------------------------------------------------------------------------------------------------*/
        public delegate void OnSendDesignTutorialHandler(ProgressionEvent id, bool finish);
        public static event OnSendDesignTutorialHandler onSendDesignTutorialE;
        public static void OnSendDesignTutorial(ProgressionEvent id, bool finish = false) { if (onSendDesignTutorialE != null) onSendDesignTutorialE(id, finish); }

        public delegate void OnSendDesignButtonhandler(ButtonEvent id);
        public static event OnSendDesignButtonhandler onSendDesignButtonE;
        public static void OnSendDesignButton(ButtonEvent id) { if (onSendDesignButtonE != null) onSendDesignButtonE(id); }
       
        public delegate void OnStartGameDesignHandler(long timeSecond);
        public static event OnStartGameDesignHandler onStartGameDesignE;
        public static void OnStartGameDesign(long time) { if (onStartGameDesignE != null) onStartGameDesignE(time); }

        public delegate void OnFinishLoadingHandler(long timeSecond);
        public static event OnFinishLoadingHandler onFinishLoadingE;
        public static void OnFinishLoading(long time) { if (onFinishLoadingE != null) onFinishLoadingE(time); }

        public delegate void OnWatchRewardedVideoHandler(AdsType source, bool finish);
        public static event OnWatchRewardedVideoHandler onWatchRewardedVideoE;
        public static void OnWatchRewardedVideo(AdsType source, bool finish) { if (onWatchRewardedVideoE != null) onWatchRewardedVideoE(source, finish); }

        public delegate void OnCurrencyChangeHandler(CostType type, bool spend, double value);
        public static event OnCurrencyChangeHandler onCurrencyChangeE;
        public static void OnCurrencyChange(CostType type, bool spend, double value) { if (onCurrencyChangeE != null) onCurrencyChangeE(type, spend, value); }

        public delegate void OnUiButtonOrderChangedHandler(UITrack uitrack);
        public static event OnUiButtonOrderChangedHandler onUIButtonOrderChangedE;
        public static void OnUIButtonOrderChanged(UITrack uiTrack) { if (onUIButtonOrderChangedE != null) onUIButtonOrderChangedE(uiTrack); }

        public delegate void OnUpdateDirectorLevelHandler(int level);
        public static event OnUpdateDirectorLevelHandler onUpdateDirectorLevelE;
        public static void OnUpdateDirectoreLevel(int level) { if (onUpdateDirectorLevelE != null) onUpdateDirectorLevelE(level); }

        public delegate void OnSendUserProgressionHandler();
        public static event OnSendUserProgressionHandler onSendUserProgressionE;
        public static void OnSendUserProgression() { if (onSendUserProgressionE != null) onSendUserProgressionE(); }

        public delegate void OnSendPotatoProgressHandler(string potato, string movieType);
        public static event OnSendPotatoProgressHandler onSendPotatoProgressE;
        public static void OnSendPotatoProgress(string potato, string movieType) { if (onSendPotatoProgressE != null) onSendPotatoProgressE(potato, movieType); }

        public delegate void OnUnlockTVShowHandler(string name, bool unlock, int level);
        public static event OnUnlockTVShowHandler onUnlockTVShowE;
        public static void OnUnlockTVShow(string name, bool unlock, int level) { if (onUnlockTVShowE != null) onUnlockTVShowE(name, unlock, level); }

        public delegate void OnGetBoosterHandler(string rarity, string boosterId);
        public static event OnGetBoosterHandler onGetBoosterE;
        public static void OnGetBooster(string rarity, string boosterId) { if (onGetBoosterE != null) onGetBoosterE(rarity, boosterId); }

        public delegate void OnProminenceHandler(int currentLevel);
        public static event OnProminenceHandler onProminenceE;
        public static void OnProminence(int currentLevel) { if (onProminenceE != null) onProminenceE(currentLevel); }

        public delegate void OnCompensationHandler(CompensationEvent type, string name, double value);
        public static event OnCompensationHandler onCompensationE;
        public static void OnCompensation(CompensationEvent type, string name, double value) { if (onCompensationE != null) onCompensationE(type, name, value); }

        public delegate void OnProgressionTriggerHandler(ProgressionEvent eventName);
        public static event OnProgressionTriggerHandler onProgressionTrigger;
        public static void OnProgressionTrigger(ProgressionEvent eventName) { if (onProgressionTrigger != null) onProgressionTrigger(eventName); }

        
    }
}
