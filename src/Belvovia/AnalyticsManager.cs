using UnityEngine;
using GameAnalyticsSDK;

namespace Belvovia
{
    public class AnalyticsManager : MonoBehaviour
    {

        private long startTime;
        private bool isStart;

        private UserProgressionData userData;
        private string userKey = "Analytics/TrackProgression";
        private string progressionKey = "Analytics/Progress_";

        void OnEnable()
        {
            GlobalGameEvent.onSendDesignTutorialE += OnSendDesignTutorial;
            GlobalGameEvent.onSendDesignButtonE += OnSendDesignButton;
            GlobalGameEvent.onStartGameDesignE += OnStartGame;
            GlobalGameEvent.onFinishLoadingE += OnFinishLoading;
            GlobalGameEvent.onWatchRewardedVideoE += OnWatchRewardedVideo;
            GlobalGameEvent.onCurrencyChangeE += OnCurrencyChanged;
            GlobalGameEvent.onUIButtonOrderChangedE += OnUiButtonOrderChanged;
            GlobalGameEvent.onUpdateDirectorLevelE += OnUpdateDirectorLevel;
            GlobalGameEvent.onSendUserProgressionE += OnSendUserProgression;
            GlobalGameEvent.onSendPotatoProgressE += OnSendPotatoProgress;
            GlobalGameEvent.onUnlockTVShowE += OnUnlockTVShow;
            GlobalGameEvent.onGetBoosterE += OnGetBooster;
            GlobalGameEvent.onProminenceE += OnProminence;
            GlobalGameEvent.onCompensationE += OnCompensatePlayer;
            GlobalGameEvent.onProgressionTrigger += OnProgressionTrigger;
            GlobalGameEvent.onSendCloudMakeMovieE += OnCreateMovie;

            if (!isStart)
                OnStartGame(System.DateTime.Now.Second);

            SetUserProgressionData();
        }

        void OnDisable()
        {
            GlobalGameEvent.onSendDesignTutorialE -= OnSendDesignTutorial;
            GlobalGameEvent.onSendDesignButtonE -= OnSendDesignButton;
            GlobalGameEvent.onStartGameDesignE -= OnStartGame;
            GlobalGameEvent.onFinishLoadingE -= OnFinishLoading;
            GlobalGameEvent.onWatchRewardedVideoE -= OnWatchRewardedVideo;
            GlobalGameEvent.onCurrencyChangeE -= OnCurrencyChanged;
            GlobalGameEvent.onUIButtonOrderChangedE -= OnUiButtonOrderChanged;
            GlobalGameEvent.onUpdateDirectorLevelE -= OnUpdateDirectorLevel;
            GlobalGameEvent.onSendUserProgressionE -= OnSendUserProgression;
            GlobalGameEvent.onSendPotatoProgressE -= OnSendPotatoProgress;
            GlobalGameEvent.onUnlockTVShowE -= OnUnlockTVShow;
            GlobalGameEvent.onGetBoosterE -= OnGetBooster;
            GlobalGameEvent.onProminenceE -= OnProminence;
            GlobalGameEvent.onCompensationE -= OnCompensatePlayer;
            GlobalGameEvent.onProgressionTrigger -= OnProgressionTrigger;
            GlobalGameEvent.onSendCloudMakeMovieE -= OnCreateMovie;
        }

        private void SetUserProgressionData()
        {
            if (Persistence.Exists(userKey))
            {
                var data = Persistence.LoadFromString<string>(userKey);
                userData = JsonUtility.FromJson<UserProgressionData>(data);
            }
            else
            {
                userData = new UserProgressionData();
            }

            userData.SetBuildVer(Application.version);
        }

        private void SaveUserProgression()
        {
            var json = JsonUtility.ToJson(userData);
            Persistence.SaveToString(json, userKey);
        }

        void OnSendDesignButton(ButtonEvent id)
        {
            var design = "BUTTON:" + id.ToString();
            GameAnalytics.NewDesignEvent(design);
        }

        public bool CheckExistProgress(ProgressionEvent eventName)
        {
            if (Persistence.Exists(progressionKey + eventName))
                return true;

            return false;
        }

        public void SaveProgressTrigger(ProgressionEvent eventName)
        {
            Persistence.SaveToString(true, progressionKey + eventName);
            Debug.Log("<color=red>Save : " + eventName + "</color>");
        }

        void OnSendDesignTutorial(ProgressionEvent id, bool finish)
        {
            var design = "TUTORIAL:";
            if (finish)
                design += "FINISH:" + id.ToString();
            else
                design += "START:" + id.ToString();
            GameAnalytics.NewDesignEvent(design);
        }

        void OnFinishLoading(long timeSecond)
        {
            GameAnalytics.NewDesignEvent("FINISH_LOADING");
            var loadingDuration = Time.time;
            GameAnalytics.NewDesignEvent("LOADING_TIME", loadingDuration);

            if (!CheckExistProgress(ProgressionEvent.FirstLoading))
            {
                GameAnalytics.NewDesignEvent("TUTORIAL:" + ProgressionEvent.FirstLoading.ToString());
                SaveProgressTrigger(ProgressionEvent.FirstLoading);
            }
        }

        void OnStartGame(long timeSecond)
        {
            GameAnalytics.NewDesignEvent("START_GAME");
            startTime = timeSecond;
            isStart = true;

            if (!CheckExistProgress(ProgressionEvent.FirstStart))
            {
                GameAnalytics.NewDesignEvent("TUTORIAL:" + ProgressionEvent.FirstStart.ToString());
                SaveProgressTrigger(ProgressionEvent.FirstStart);
            }
        }

        private void OnUnlockTVShow(string name, bool unlock, int level)
        {
            userData.SetTVShowLevel(name, level);
            if (unlock)
                GameAnalytics.NewDesignEvent("TVSHOW:" + name);
        }

        void OnWatchRewardedVideo(AdsType source, bool finish)
        {
            GameAnalytics.NewDesignEvent("WATCH_VIDEO:" + source.ToString() + ":" + finish);
        }

        void OnCurrencyChanged(CostType type, bool spend, double value)
        {
            switch (type)
            {
                case CostType.COIN:
                    userData.SetCoin(value, spend);
                    break;
                case CostType.GEM:
                    userData.SetGem(value, spend);
                    break;
                case CostType.STARPOINT:
                    userData.SetStarPoint(value, spend);
                    break;
                case CostType.GOLDEN_TICKET:
                    userData.SetGoldenTicket(value, spend);
                    break;
            }
            SaveUserProgression();
        }

        void OnUiButtonOrderChanged(UITrack uitrack)
        {
            GameAnalytics.NewDesignEvent("BUTTON:" + uitrack);
        }

        void OnUpdateDirectorLevel(int level)
        {
            userData.SetHighestLevel(level);
        }

        void OnUpdateTalentLevel()
        {
            var talent = TalentTablePresenter.Instance.talents;
            var n = talent.Count;
            var levels = new int[n];
            for (int i = 0; i < n; i++)
            {
                levels[i] = talent[i].level.Value;
            }

            userData.SetAverageTalentLevel(levels);
        }

        void OnSendPotatoProgress(string potato, string movieType)
        {
            var design = "POTATOMETER:" + potato;
            GameAnalytics.NewDesignEvent(design);
        }

        void OnProminence(int currentLevel)
        {
            userData.OnAddPrestigeOrder();
            GameAnalytics.NewDesignEvent("PRESTIGE:" + userData.prestigeOrder, currentLevel);
        }

        void OnCreateMovie()
        {
            userData.OnCreateMovie();
        }

        void OnSendUserProgression()
        {
            OnUpdateTalentLevel();

            GameAnalytics.NewDesignEvent("BUILDVER:" + userData.buildVer);
            GameAnalytics.NewDesignEvent("COIN:GAIN", (float)userData.totalCoin);
            GameAnalytics.NewDesignEvent("COIN:SPEND", (float)userData.totalCoinSpend);
            GameAnalytics.NewDesignEvent("GEM:GAIN", (float)userData.totalGem);
            GameAnalytics.NewDesignEvent("GEM:SPEND", (float)userData.totalGemSpend);
            GameAnalytics.NewDesignEvent("STARPOINT:GAIN", (float)userData.totalStarPoint);
            GameAnalytics.NewDesignEvent("STARPOINT:SPEND", (float)userData.totalStarPointSpend);
            GameAnalytics.NewDesignEvent("GOLDENTICKET:GAIN", (float)userData.totalGoldenTicket);
            GameAnalytics.NewDesignEvent("GOLDENTICKET:SPEND", (float)userData.totalGoldenTicketSpend);
            GameAnalytics.NewDesignEvent("HIGHESTLEVEL", userData.highestPlayerLevel);
            GameAnalytics.NewDesignEvent("AVERAGETALENT", userData.averageTalentLevel);
            GameAnalytics.NewDesignEvent("MOVIECOUNT", userData.movieCreateCount);
        }

        void OnGetBooster(string rarity, string boosterId)
        {
            var design = "BOOSTER:" + boosterId + ":" + rarity;
            GameAnalytics.NewDesignEvent(design);
        }

        void OnCompensatePlayer(CompensationEvent type, string name, double value)
        {
            var design = "COMPENSATION:";
            switch (type)
            {
                case CompensationEvent.Gem:
                    GameAnalytics.NewDesignEvent(design + type, (float)value);
                    break;
                case CompensationEvent.Mentor_:
                    GameAnalytics.NewDesignEvent(design + type + name, (float)value);
                    break;
            }
        }

        void OnProgressionTrigger(ProgressionEvent eventName)
        {
            var design = "TUTORIAL:";
            design += "FINISH:" + eventName.ToString();
            GameAnalytics.NewDesignEvent(design);
        }
    }
}
