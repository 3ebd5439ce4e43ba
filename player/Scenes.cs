// The scene builders: what Unity's scene files would hold (the roots, the fixed arrays, the TextAssets, the buttons
// and animation events wired in the editor). The order of the roots is the order of their Awake.
using System;
using System.Linq;
using Belvovia;
using Belvovia.Achievements;
using Belvovia.Ads;
using Belvovia.Bonus;
using Belvovia.CrossPromote;
using Belvovia.Iap;
using Belvovia.Menu;
using Belvovia.PopUp;
using Belvovia.Story;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("SplashScreen", SplashScreen);
            Engine.RegisterScene("MainGame", MainGame);
            DemoScenes.Register();
            // The game's run-time objects (made from prefabs and handed around by code): scenes leave such references empty.
            Engine.LeaveUnset(typeof(CharacterAnimation), typeof(SpotView), typeof(Talent), typeof(Genre), typeof(Show), typeof(Cast),
                typeof(Store), typeof(IAP), typeof(Achievement), typeof(Studio));
            // The evolution animation ends with an event that finishes the evolution.
            Animator.AddClipEvent("evolve", "FinishEvolve");
            // Character and studio-effect prefabs carry their Spine renderers on the root.
            Engine.RegisterPrefab("Character/", go =>
            {
                go.AddComponent<SkeletonAnimation>();
                go.AddComponent<MeshRenderer>();
                go.AddComponent<SkeletonGraphic>();
            });
            Engine.RegisterPrefab("Effect/Studio/", go => go.AddComponent<SkeletonAnimation>());
            // An achievement item has a reward circle per requirement, filled once that reward is claimed; its complete mark
            // shows once the last requirement is met, its progress bar until then.
            Engine.RegisterPrefab("Item View/AchievementItemView", go =>
            {
                var view = go.AddComponent<AchievementItemView>();
                view.circle = Children<Animator>(view, "circle", 5);
                view.fillCircle = Children<Transform>(view, "fillCircle", 5).Select(t => t.gameObject).ToArray();
                var complete = Child<Transform>(view, "complete");
                view.completeAchievement = new[] { complete.gameObject };
                view.completeTxt = Child<Text>(complete, "completeTxt");
                var progress = Child<Transform>(view, "progress");
                view.IncompleteAchievement = new[] { progress.gameObject };
                view.BarImage = Child<Image>(progress, "BarImage");
                view.BarLine = Child<Image>(progress, "BarLine");
                view.progressTxt = Child<Text>(progress, "progressTxt");
            });
            // The TV show item: each status's widgets under its group (unlocked, locked, progress, launching), the upgrade
            // button held to repeat, the unlocked icon animated.
            Engine.RegisterPrefab("Item View/ShowItemView", go =>
            {
                var view = go.AddComponent<ShowItemView>();
                var groups = new[] { "unlocked", "locked", "progress", "launching" }.ToDictionary(n => n, n => Child<Transform>(view, n));
                foreach (var g in groups) typeof(ShowItemView).GetField(g.Key).SetValue(view, g.Value.gameObject);
                foreach (var f in typeof(ShowItemView).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(HoldButton)))
                    if (groups.TryGetValue(f.Name.StartsWith("skip") ? "progress" : f.Name == "finishBtn" ? "launching" : f.Name[(f.Name.IndexOf('_') + 1)..].ToLower(), out var group))
                        f.SetValue(view, Child(group, f.Name, f.FieldType));
                view.holdUpgradeBtn_unlocked = view.upgradeBtn_unlocked.gameObject.AddComponent<HoldButton>();
                view.iconImg_unlocked.gameObject.AddComponent<Animator>();
            });
            // The talent item: each status's widgets under the group that status shows, the stat buttons held to repeat.
            Engine.RegisterPrefab("Item View/TalentItemView", go =>
            {
                var view = go.AddComponent<TalentItemView>();
                foreach (var (group, names) in new[] { ("hired", "iconImg_hired nameTxt_hired clasTxt_hired incomeTxt_hired"),
                    ("hiredButtons", "costTxt_hired physicalBtn_hired charismaBtn_hired actingBtn_hired"), ("level", "levelTxt_hired nextLevelTxt_hired"),
                    ("empty", "hireCostTxt_empty hireBtn_empty"), ("used", "usedTxt_used usedButton"), ("evolveButtons", "evolveCostTxt_evolve evolveButtonTxt evolveBtn_evolve"),
                    ("Evolving", "iconImage_evolving nameTxt_evolving tierTxt_EvolvingFrom tierTxt_EvolvingTo onProgressTxt progressingText skipGem skipGemText skipAds skipAdsText"),
                    ("Launching", "iconImage_launching nameTxt_launching tierTxt_launching FinishLaunchingTxt finishEvolve") })
                {
                    var parent = Child<Transform>(view, group);
                    typeof(TalentItemView).GetField(group).SetValue(view, parent.gameObject);
                    foreach (var f in names.Split(' ').Select(typeof(TalentItemView).GetField)) f.SetValue(view, Child(parent, f.Name, f.FieldType));
                }
                view.holdPhysicalBtn_hired = view.physicalBtn_hired.gameObject.AddComponent<HoldButton>();
                view.holdCharismaBtn_hired = view.charismaBtn_hired.gameObject.AddComponent<HoldButton>();
                view.holdActingBtn_hired = view.actingBtn_hired.gameObject.AddComponent<HoldButton>();
            });
        }

        static void SplashScreen()
        {
            Root<PersistenceManager>();
            Root<GameServiceManager>();
            Root<CrossPromoteManager>();
            Root<PushNotifManager>();
            var splash = Root<SplashScreenManager>();
            splash.isDebuggerOn = Program.Debugger;
            splash.essentials = Child<Essentials>(splash, "Essentials");
            foreach (var menu in new[] { typeof(SplashMenu), typeof(LoadingMenu), typeof(ForceUpdateMenu), typeof(DataWipeNotificationMenu), typeof(DebugCloudSaveComparisonMenu) })
                Child(splash, menu.Name, menu);
            Root<DebuggerMenu>(); // SRDebugger's panel: a root of its own, kept across scenes once shown
            splash.audioController = new GameObject("AudioController");
            var story = Root<StoryAnimation>("StoryPanel");
            story.gameObject.SetActive(false);
            story.story = story.gameObject;
            story.animSequence = Children<StoryAnimationView>(story, "Page", 14);
            story.skipBtn = Child<Button>(story, "skipBtn");
            story.skipBtn.gameObject.SetActive(false);
            splash.storyPanel = story.gameObject;
        }

        static void MainGame()
        {
            var database = Root<Database>();
            foreach (var f in typeof(Database).GetFields().Where(f => f.FieldType == typeof(TextAsset)))
                f.SetValue(database, Resources.Load<TextAsset>("Database/" + f.Name));
            var init = Root<InitializeManager>();
            Type[] services = { typeof(TimeManager), typeof(SoundEffect), typeof(Prize), typeof(AdsManager), typeof(IAPManager), typeof(AnalyticsManager),
                typeof(AppsflyerManager), typeof(LocalNotifManager), typeof(CloudSavePersistence), typeof(StudioPersistence), typeof(SecretItemPersistence),
                typeof(BackButton), typeof(ToastPresenter),
                typeof(CompensationCircleView), typeof(CompensationPopupPresenter), typeof(ErrorPopUpPresenter), typeof(LoadingPopUpPresenter),
                typeof(MentorExpiryPopUpPresenter), typeof(PrestigeEffect), typeof(TapAnywherePresenter), typeof(SecretItemSidePresenter),
                typeof(TutorialPresenter), typeof(EnterNameTutorialPresenter), typeof(SkipMovieTutorialPresenter), typeof(SecondSlotTalentTutorialPresenter),
                typeof(DecorationTutorialPresenter), typeof(StudioNotifPresenter), typeof(TVShowNotifPresenter), typeof(TrophyNotifPresenter),
                typeof(ResearchNotifPresenter), typeof(CanvasManager), typeof(Trophy),
                typeof(PlayerPersistencePrestige), typeof(PerkPersistencePrestige), typeof(SelectStudioPresenterPrestige), typeof(SelectGenrePresenterPrestige),
                typeof(SelectCastPresenterPrestige), typeof(TalentTablePresenterPrestige), typeof(TVShowTablePresenterPrestige), typeof(BuildingPresenterPrestige),
                typeof(StudioBuildingViewPrestige), typeof(TVShowBuildingViewPrestige) };
            Type[] awake = { typeof(PlayerPersistence), typeof(FSM), typeof(GenrePersistence), typeof(BuildingSpotManager), typeof(ProfileDetailPresenter),
                typeof(AchievementPresenter), typeof(PerkPersistence), typeof(TalentTablePresenter), typeof(TalentNotificationPresenter),
                typeof(TVShowTablePresenter), typeof(MentorPresenter), typeof(SelectCastPresenter), typeof(Booster), typeof(Bundle),
                typeof(CircleOfflinePresenter), typeof(StoreAdsCircleView), typeof(TapEffectCollection), typeof(TalentLevelUpEffectCollection),
                typeof(EncyclopediaPanelPresenter), typeof(ProfilePanelPresenter), typeof(SettingPanelPresenter), typeof(Belvovia.EvolvePresenter),
                typeof(Belvovia.PopUp.EvolvePresenter), typeof(LaunchingPresenter), typeof(TrophyPopUpPresenter), typeof(BundlePopUpPresenter),
                typeof(ResearchPopUpPresenter), typeof(RebirthPopUpPresenter), typeof(PrestigePopUpPresenter), typeof(PrestigePresenter),
                typeof(RateUsPresenter), typeof(DirectorPopUpPresenter), typeof(DisbandPopUpPresenter), typeof(LeavePresenter),
                typeof(ResearchProfilePresenter), typeof(TVShowProfilePresenter) };
            Type[] start = { typeof(UnlockPersistence), typeof(SelectStudioPresenter), typeof(SelectGenrePresenter), typeof(TrophyTablePresenter),
                typeof(TopUIPresenter), typeof(TalentPersistence), typeof(PlayerPersistence), typeof(MakingMoviePresenter), typeof(TalentProfilePresenter),
                typeof(TrophyProfilePresenter), typeof(EncyclopediaCastProfilePresenter), typeof(WatchAdsPresenter), typeof(OfflineCoinPresenter),
                typeof(MentorClaimPopUpPresenter), typeof(BuyConfirmationPresenter), typeof(ResearchTablePresenter), typeof(StoreTablePresenter),
                typeof(BonusPresenter), typeof(TapEffectCollection), typeof(PerkPersistence), typeof(TalentTablePresenter), typeof(TVShowTablePresenter),
                typeof(EncyclopediaPanelPresenter), typeof(AchievementPresenter), typeof(CVNotifPresenter), typeof(EncyclopediaNotifPresenter),
                typeof(ProfileDetailPresenter), typeof(ProfilePanelPresenter), typeof(StudioPresenter), typeof(TVShowPresenter), typeof(TrophyPresenter),
                typeof(ResearchPresenter), typeof(AcademyPresenter), typeof(StorePresenter), typeof(PropsPresenter), typeof(BuildingScrollSnap),
                typeof(BuildingScrollSnapView), typeof(CloseMenuIcon), typeof(MenuScrollSnap), typeof(OpenCloseMenu), typeof(EvolveTutorialPresenter),
                typeof(UpgradeTalentTutorialPresenter), typeof(FirstMatchingTutorialPresenter), typeof(MakeMovieTutorialPresenter),
                typeof(TvShowTutorialPresenter), typeof(StoreTutorialPresenter), typeof(ResearchFactoryTutorialPresenter), typeof(ProminenceTutorialPresenter) };
            foreach (var t in services.Concat(awake).Concat(start).Distinct()) Root(t.Name, t);
            Root<ScrollRect>("BuildingScrollSnapRect").gameObject.AddComponent<BuildingScrollSnapRect>();

            // The six building pages, in FSM page order, and their page-selection buttons.
            string[] pages = { "Trophy", "Research", "Academy", "Studio", "Store", "TV Show" };
            PageSelection(Root<PageSelectionView>(), pages);
            Find<TapAnywherePresenter>().building = new BuildingPresenter[] { Find<TrophyPresenter>(), Find<ResearchPresenter>(), Find<AcademyPresenter>(), Find<StudioPresenter>(), Find<StorePresenter>(), Find<TVShowPresenter>() };
            var props = Find<PropsPresenter>();
            props.decors = new[] { "Bush Decoration", "Fountain Decoration" }.Select(n => Child<PropsView>(props, n)).ToArray();

            // The studios: three Studio children of SelectStudioPresenter, their item views and effect views.
            var selectStudio = Find<SelectStudioPresenter>();
            var studios = Children<Studio>(selectStudio, "Studio", 3);
            selectStudio.studios = new System.Collections.Generic.List<Studio>(); // [HideInInspector], yet serialized: an empty list
            selectStudio.view = Child<SelectStudioView>(selectStudio, "view");
            selectStudio.view.itemViewList = Child<Transform>(selectStudio.view, "itemViewList");
            var studioItems = Children<StudioItemView>(selectStudio.view.itemViewList, "StudioItemView", studios.Length);
            selectStudio.studioEffectViewCollection = Child<Transform>(selectStudio, "studioEffectViewCollection");
            var effectViews = Children<StudioEffectView>(selectStudio.studioEffectViewCollection, "StudioEffectView", studios.Length);
            var tapEffects = Find<TapEffectCollection>();
            tapEffects.studios = studios;
            tapEffects.myCanvas = Root<Canvas>();
            Children<Effect>(tapEffects, "Effect", 10);
            Children<Effect>(Find<TalentLevelUpEffectCollection>(), "Effect", 5);
            Find<MakeMovieTutorialPresenter>().studio = studios[0];

            // The studio card: each state's widgets under the group that state shows, the studio's number in each group,
            // the skip tutorial's hand hidden until the tutorial points with it.
            foreach (var item in studioItems)
            {
                foreach (var (group, names) in new[] { ("start", "titleTxt_start makeAMovieTitleText featuringLength studioTutorialBonus makeAMovieBtn_start"),
                    ("progress", "titleTxt_progress iconImg_progress progressTimeTxt_progress progressBar_progress progressLine"
                        + " skipAdBtn_progress progressSkipAdsTitle adSkipText skipGemBtn_progress gemSkipText"),
                    ("finish", "finishMovieTitleText iconImg_finish finishBtn_finish"),
                    ("lockedAds", "titleTxt_lockedAds lockedAdsStudioInfo unlockBtn_lockedAds lockedAdsSkipAdsTitle watchAdsBtnTitleText watchAdsBtnInfoText"
                        + " unlockPermanent unlockPermanentBtnText unlockStudioCost"),
                    ("lockedLevel", "lockedTextTitle lockedLevelTxt_lockedLevel") })
                {
                    var parent = Child<Transform>(item, group);
                    typeof(StudioItemView).GetField(group).SetValue(item, parent.gameObject);
                    foreach (var f in names.Split(' ').Select(typeof(StudioItemView).GetField)) f.SetValue(item, Child(parent, f.Name, f.FieldType));
                }
                item.studioNumber = new[] { item.start, item.progress, item.finish, item.lockedAds, item.lockedLevel }.Select(g => Child<Text>(g.transform, "studioNumber")).ToArray();
                item.featuringImg_progress = Children<Image>(item.progress.transform, "featuringImg_progress", 3);
                item.Handskip = Inactive<Transform>(item.progress.transform, "Handskip").gameObject;
                item.colorText = new[] { Color.white, Color.white, Color.white };
            }

            // Buildings: spots (three per studio, four elsewhere); the others' view managers, each with its coloured
            // building (the presenter's view) and the grey prefab shown while the building is locked.
            foreach (var building in new BuildingPresenter[] { Find<TrophyPresenter>(), Find<ResearchPresenter>(), Find<AcademyPresenter>(), Find<StudioPresenter>(), Find<TVShowPresenter>(), Find<StorePresenter>() })
            {
                building.spots = Children<SpotView>(building, "Spot", building is StudioPresenter ? 9 : 4);
                var managerField = building.GetType().GetField("viewManager");
                if (managerField == null) continue;
                var manager = Child(building, "viewManager", managerField.FieldType);
                managerField.SetValue(building, manager);
                var viewField = building.GetType().GetField("viewBuilding");
                var color = Child(manager, "colorBuilding", viewField.FieldType);
                viewField.SetValue(building, color);
                manager.GetType().GetField("buildingColor").SetValue(manager, color);
                foreach (var f in manager.GetType().GetFields().Where(f => f.FieldType == typeof(GameObject)))
                    f.SetValue(manager, f.Name.StartsWith("grey") ? Prefab(viewField.FieldType).gameObject : color.gameObject);
            }
            var trophyBuilding = Find<TrophyPresenter>().viewBuilding;
            trophyBuilding.animEffect = Children<TrophyAnimationEffect>(trophyBuilding, "animEffect", Rows(database.trophiesText));
            var showBuilding = Find<TVShowPresenter>().viewBuilding;
            showBuilding.showDisplay = Children<TVShowDisplayEffectView>(showBuilding, "showDisplay", Rows(database.tvShowText) - 1);
            var studioBuilding = Root<StudioBuildingView>();
            studioBuilding.padlock = Children<SpriteRenderer>(studioBuilding, "padlock", 3).Select(r => r.transform).ToArray();
            studioBuilding.gate = Children<Transform>(studioBuilding, "gate", 3);
            studioBuilding.backdrop = Children<SpriteRenderer>(studioBuilding, "backdrop", 3);

            // The encyclopedia: its tabs inside the panel, a column per talent tier in the cast tab, and the cast view prefab.
            var encyclopedia = Find<EncyclopediaPanelPresenter>();
            var encyclopediaView = View(encyclopedia);
            encyclopedia.encyclopediaCast = Child<RectTransform>(encyclopediaView, "encyclopediaCast");
            encyclopedia.HiddenItemView = Child<RectTransform>(encyclopediaView, "HiddenItemView");
            encyclopedia.hiddenItemProfileView = Child<RectTransform>(encyclopediaView, "hiddenItemProfileView");
            encyclopedia.profileViewRect = Child<RectTransform>(encyclopediaView, "profileViewRect");
            encyclopedia.CastTier = Children<Transform>(encyclopedia.encyclopediaCast, "CastTier", 4);
            encyclopedia.EncylopediaCastView = Prefab(typeof(EncyclopediaCastView)).gameObject;
            // The profile panel: its Google Play button has the image that the login state colours; its CV and achievement
            // tabs are the presenters' views; the CV list lies in the CV view, each CV item shows its level, icon and name in
            // the locked, unlocked or next-level state.
            var profilePanel = Find<ProfilePanelPresenter>();
            var profileView = (ProfilePanelView)View(profilePanel);
            profileView.googlePlayBtn = Child<Image>(profileView, "googlePlayBtn").gameObject.AddComponent<Button>();
            var profileDetail = Find<ProfileDetailPresenter>();
            profilePanel.profile = (ProfileDetailView)View(profileDetail);
            profilePanel.achievement = (AchievementView)View(Find<AchievementPresenter>());
            profileDetail.parent = profileDetail.view.ItemViewList = Child<Transform>(profileDetail.view, "ItemViewList");
            var cv = profileDetail.prefab = (ProfileCVItemView)Prefab(typeof(ProfileCVItemView));
            foreach (var (state, parts) in new[] { (cv.locked, new Component[] { cv.level_locked, cv.iconImg_locked, cv.lockedNameTxt }),
                (cv.unlocked, new Component[] { cv.level_unlocked, cv.iconImg_unlocked, cv.nameTxt }), (cv.nextLevel, new Component[] { cv.level_next, cv.iconImg_nextlevel, cv.nextLevelNameText }) })
                foreach (var part in parts) part.transform.SetParent(state.transform, false);
            // Settings: the sound switches mute the sound effect player's sources; titles, labels and credits by position.
            var settings = Find<SettingPanelPresenter>();
            var sound = Find<SoundEffect>();
            settings.sfxSource = sound.source = Child<AudioSource>(sound, "source");
            settings.sfxLoopedSource = sound.loopedSource = Child<AudioSource>(sound, "loopedSource");
            var settingsView = (SettingPanelView)View(settings);
            settingsView.TitleText = Children<Text>(settingsView, "TitleText", 10);
            settingsView.ButtonText = Children<Text>(settingsView, "ButtonText", 10);
            var credits = settings.creditView = Child<CreditPanelView>(settings, "creditView");
            foreach (var f in new[] { "nameText", "jobText", "Description" }) typeof(CreditPanelView).GetField(f).SetValue(credits, Children<Text>(credits, f, 6));
            // Side-panel backgrounds and the error pop-up are hidden until opened.
            foreach (var panel in new SidePanelPresenter[] { profilePanel, settings, encyclopedia })
                panel.backgroundView = Inactive<BackgroundPanelView>(panel, "backgroundView");
            View(Find<ErrorPopUpPresenter>()).gameObject.SetActive(false);

            // The tutorials' views with their two conversation boxes (each box holds one element of each array).
            const string small = "smallConvoText nameText smallconvoAnim handNext icon", popUp = "smallConvoPopUpText namePopUp smallconvoAnimPopUp handNextPopUp iconPopUp";
            foreach (var t in new[] { typeof(MakeMovieTutorialPresenter), typeof(EvolveTutorialPresenter), typeof(UpgradeTalentTutorialPresenter), typeof(ProminenceTutorialPresenter) })
                Convo(Convo(View(Find(t)), small), popUp);
            foreach (var t in new[] { typeof(ResearchFactoryTutorialPresenter), typeof(SecondSlotTalentTutorialPresenter), typeof(SkipMovieTutorialPresenter), typeof(StoreTutorialPresenter), typeof(TvShowTutorialPresenter) })
                Convo(View(Find(t)), small);
            Convo(Convo(View(Find<FirstMatchingTutorialPresenter>()), small), "smallConvoTextPopUp nameTextPopUp smallConvoAnimPopUp handNextPopUp iconPopUp");
            var tvShowTutorial = (TvShowTutorialView)View(Find<TvShowTutorialPresenter>());
            tvShowTutorial.showitem = Child<ShowItemView>(Inactive<Transform>(tvShowTutorial, "showItemHolder"), "showitem"); // the masked show item, in its own holder

            // Enter name: the big conversation (its panel is the button that moves it on) and the name panel, whose
            // input field shows its text in the Text the presenter reads.
            var enterName = (EnterNameTutorialView)View(Find<EnterNameTutorialPresenter>());
            enterName.bigConvoPanel = Inactive<Transform>(enterName, "bigConvoPanel").gameObject;
            enterName.bigConvoPanelBtn = enterName.bigConvoPanel.AddComponent<Button>();
            Convo(enterName, "bigConvoText nameText bigconvoAnim handNext icon", enterName.bigConvoPanel.transform);
            enterName.AskNamePanel = Inactive<Transform>(enterName, "AskNamePanel").gameObject;
            enterName.field = Child<InputField>(enterName.AskNamePanel.transform, "field");
            enterName.inputField = Child<Text>(enterName.field, "inputField");
            enterName.field.textComponent = enterName.inputField;
            enterName.nameBtn = Child<Button>(enterName.AskNamePanel.transform, "nameBtn");

            // Making a movie: three Featuring children of the presenter, three featuring item views in its list.
            var makingMovie = Find<MakingMoviePresenter>();
            Children<Featuring>(makingMovie, "Featuring", 3);
            var makingMovieView = (MakingMovieView)View(makingMovie);
            makingMovieView.itemViewList = Child<Transform>(makingMovieView, "itemViewList");
            Children<FeaturingItemView>(makingMovieView.itemViewList, "FeaturingItemView", 3);

            // Profiles: one perk item per milestone row.
            var talentProfile = (TalentProfileView)View(Find<TalentProfilePresenter>());
            talentProfile.bonusGroup = Child<Transform>(talentProfile, "bonusGroup");
            foreach (var perk in Children<TalentPerkItemView>(talentProfile.bonusGroup, "TalentPerkItemView", Rows(database.talentMilestoneText)))
                perk.level_locked = Child<Text>(Child<Transform>(perk, "levelLocked"), "level_locked"); // the level a locked perk needs, in its own box
            talentProfile.starRewardTxt = Child<Text>(Child<Transform>(talentProfile, "rebirthReward"), "starRewardTxt"); // shown with the rebirth button
            var showProfile = (TVShowProfileView)View(Find<TVShowProfilePresenter>());
            showProfile.bonusGroup = Child<Transform>(showProfile, "bonusGroup");
            Children<ShowPerkItemView>(showProfile.bonusGroup, "ShowPerkItemView", Rows(database.showMilestoneText));
            var showTable = (TVShowTableView)View(Find<TVShowTablePresenter>());
            showTable.tvShowList = Child<Transform>(showTable, "tvShowList").gameObject; // the show list is hidden while TV Show is locked
            showTable.itemViewList = Child<Transform>(showTable.tvShowList.transform, "itemViewList");

            // The trophy table's list starts with its two item views; the trophies follow.
            var trophyTable = (TrophyTableView)View(Find<TrophyTablePresenter>());
            trophyTable.itemViewList = Child<Transform>(trophyTable, "itemViewList");
            trophyTable.ItemView1 = Child<TrophyItemView>(trophyTable.itemViewList, "ItemView1");
            trophyTable.ItemView2 = Child<TrophyItemView>(trophyTable.itemViewList, "ItemView2");

            // The award ceremony, swiped up to hand out a trophy, shows only while a trophy is awarded.
            var trophy = Find<Trophy>();
            trophy.animView = Child<AwardCeremonyView>(trophy, "animView");
            trophy.animView.gameObject.SetActive(false);

            // The gem pieces a claimed achievement sends flying to the gem counter, waiting hidden in their holder.
            var achievementView = Find<AchievementPresenter>().view;
            var gems = Child<Transform>(achievementView, "gems");
            achievementView.Gem = Enumerable.Range(0, 10).Select(_ => Inactive<AchievementGem>(gems, "Gem")).ToArray();
            foreach (var gem in achievementView.Gem) gem.myParent = gems;

            // Other arrays the code indexes at fixed positions or by table rows.
            var launching = (LaunchingView)View(Find<LaunchingPresenter>());
            launching.upperTalent = Children<Image>(launching, "upperTalent", 4);
            launching.bottomTalent = Children<Image>(launching, "bottomTalent", 3);
            launching.featuringTxt = Children<Text>(launching, "featuringTxt", 3);
            launching.pointBar = Children<RectTransform>(launching, "pointBar", 4); // one per upperTalent (3 talents and the secret-movie bonus)
            launching.potatoIconSprite = Enumerable.Range(0, 3).Select(_ => new Sprite()).ToArray();
            launching.genreFont = Enumerable.Range(0, Rows(database.genreText)).Select(_ => new Font()).ToArray();
            launching.defaultColor = new[] { Color.white, Color.white, Color.white };
            var booster = Find<Booster>();
            booster.RarityColor = new[] { Color.white, Color.white, Color.white, Color.white };
            booster.animView = Child<LootboxOpeningView>(booster, "animView");
            booster.animView.cardImage = Children<Image>(booster.animView, "cardImage", 3);
            booster.animView.rarityBackground = Children<Image>(booster.animView, "rarityBackground", 3);
            booster.animView.finishAnimBtn = Wire(booster.animView, "finishAnimBtn", booster.animView.FinishReward); // tap to end the opening early
            booster.animView.gameObject.SetActive(false); // the lootbox opening shows only while a box opens
            var researchProfile = (ResearchProfileView)View(Find<ResearchProfilePresenter>());
            researchProfile.RarityColor = Children<Image>(researchProfile, "RarityColor", 4);
            // A line per perk a booster carries, in the booster profile and in the pop-up (beside its level-up mark).
            int perks = Newtonsoft.Json.Linq.JArray.Parse(database.boosterText.text)[0]["Boosters"].Count();
            researchProfile.boostersText = Children<Text>(researchProfile, "boostersText", perks);
            var researchPopUp = (ResearchPopUpView)View(Find<ResearchPopUpPresenter>());
            var perkLines = Children<Transform>(researchPopUp, "perk", perks);
            researchPopUp.upgradedBoosterTxt = perkLines.Select(line => Child<Text>(line, "upgradedBoosterTxt")).ToArray();
            researchPopUp.upgradedBooster = perkLines.Select(line => Child<Transform>(line, "upgradedBooster").gameObject).ToArray();
            // The level-up pop-up's level bar: the level reached and the two before it (the presenter reads a level per slot,
            // from two rows before the level's row: more slots would read past the last level).
            var directorPopUp = (DirectorPopUpView)View(Find<DirectorPopUpPresenter>());
            directorPopUp.Icon = Children<Image>(directorPopUp, "Icon", 3);
            directorPopUp.levelAnim = directorPopUp.Icon.Select(icon => Child<Text>(icon, "levelAnim")).ToArray();
            var bundlePopUp = (BundlePopUpView)View(Find<BundlePopUpPresenter>());
            bundlePopUp.bundleRewardsTitle = Children<Text>(bundlePopUp, "bundleRewardsTitle", 2);
            bundlePopUp.bundleRewardsInfo = Children<Text>(bundlePopUp, "bundleRewardsInfo", 2);
            bundlePopUp.iconRewards = Children<Image>(bundlePopUp, "iconRewards", 2);
            var castProfile = (EncyclopediaCastProfileView)View(Find<EncyclopediaCastProfilePresenter>());
            encyclopedia.profileView = castProfile;
            castProfile.prevEvoImg = Children<Image>(castProfile, "prevEvoImg", 4);
            castProfile.nextEvoImg = Children<Image>(castProfile, "nextEvoImg", 4);
            castProfile.prevBranch = Children<Transform>(castProfile, "prevBranch", 4).Select(t => t.gameObject).ToArray();
            castProfile.nextBranch = Children<Transform>(castProfile, "nextBranch", 4).Select(t => t.gameObject).ToArray();
            Find<BonusPresenter>().showPropAnim = Children<Animator>(Find<BonusPresenter>(), "showPropAnim", Rows(database.tvShowText) - 1);
            Find<LoadingPopUpPresenter>().Loading = Inactive<Transform>(Find<LoadingPopUpPresenter>(), "Loading").gameObject; // shown while a purchase or video runs
            var bonus = Find<BonusPresenter>(); // the bonus cars are Spine animations
            bonus.carAds = Child<BonusCarView>(bonus, "carAds");
            bonus.carAds.gameObject.AddComponent<SkeletonAnimation>();
            bonus.carFree = Child<BonusCarView>(bonus, "carFree");
            bonus.carFree.gameObject.AddComponent<SkeletonAnimation>();
            Find<CVNotifPresenter>().view = Children<CVNotifView>(Find<CVNotifPresenter>(), "view", 1);
            var mentors = Find<MentorPresenter>();
            mentors.mentors = Children<Mentor>(mentors, "Mentor", 3);
            for (int i = 0; i < mentors.mentors.Length; i++)
            {
                mentors.mentors[i].id = i.ToString();
                mentors.mentors[i].ClaimBtn = Child<Button>(Child<Transform>(mentors.mentors[i], "claim"), "ClaimBtn");
                mentors.mentors[i].mentorParent = Child<Transform>(mentors.mentors[i], "mentorParent"); // shown while a mentor is hired
                mentors.mentors[i].Timer = Child<Text>(Child<Transform>(mentors.mentors[i].mentorParent, "timer"), "Timer"); // shown while not claimable
            }

            // Pop-ups that bring their content in piece by piece (a tutorial may stop at the second-last piece).
            foreach (var t in new[] { typeof(LaunchingPresenter), typeof(TrophyPopUpPresenter), typeof(ResearchPopUpPresenter), typeof(PrestigePopUpPresenter),
                typeof(Belvovia.PopUp.EvolvePresenter), typeof(DirectorPopUpPresenter) })
            {
                var view = View(Find(t));
                view.GetType().GetField("popupContent").SetValue(view, Children<Transform>(view, "popupContent", 4).Select(c => c.gameObject).ToArray());
            }
            launching.claimBtn = launching.popupContent[3].AddComponent<Button>(); // the launching pop-up's last piece is its claim button
            launching.claimBtn.name = "claimBtn";
            var evolveNext = Find<Belvovia.PopUp.EvolvePresenter>().view; // the four next evolutions, each image in its own slot
            evolveNext.nextEvoImg = Children<Transform>(evolveNext, "nextEvo", 4).Select(slot => Child<Image>(slot, "nextEvoImg")).ToArray();

            // Buttons the scene wires to methods in the inspector.
            var trophyPopUp = Find<TrophyPopUpPresenter>();
            trophyPopUp.view.Reroll = Wire(trophyPopUp.view, "Reroll", trophyPopUp.Reroll);
            var rebirth = Find<RebirthPopUpPresenter>();
            var rebirthView = (RebirthPopUpView)View(rebirth);
            rebirthView.ConfirmBtn = Wire(rebirthView, "ConfirmBtn", rebirth.Confirm);
            rebirthView.CancelBtn = Wire(rebirthView, "CancelBtn", rebirth.Cancel);
            var research = Find<ResearchPopUpPresenter>();
            research.defaultThings = Child<DefaultThingsLargeView>(research, "defaultThings");
            research.defaultThings.gameObject.AddComponent<Button>().onClick.AddListener(research.Cancel);
            var compensation = Find<CompensationCircleView>();
            compensation.gameObject.AddComponent<Button>().onClick.AddListener(compensation.OnPressed);
            View(Find<CompensationPopupPresenter>()).gameObject.SetActive(false); // the compensation pop-up shows only when pushed
            talentProfile.disbandBtn = Wire(talentProfile, "disbandBtn", Find<TalentProfilePresenter>().Disband);

            // Tutorials watch the real buttons the player presses through their masks (their own buttons act for themselves).
            var makeMovieTutor = Find<MakeMovieTutorialPresenter>().view;
            makeMovieTutor.makeMovieBtn = makingMovieView.nextBtn ??= Child<Button>(makingMovieView, "nextBtn");
            makeMovieTutor.claimBtn = launching.claimBtn;
            Find<UpgradeTalentTutorialPresenter>().view.levelUpBtn = ((DecorationTutorialView)View(Find<DecorationTutorialPresenter>())).levelUpBtn = directorPopUp.Okay ??= Child<Button>(directorPopUp, "Okay");
            var evolveView = Find<Belvovia.PopUp.EvolvePresenter>().view;
            var evolveTutor = Find<EvolveTutorialPresenter>().view;
            evolveTutor.claimBtn = evolveView.okBtn ??= Child<Button>(evolveView, "okBtn");
            evolveTutor.SickAssEvoPopUp = Child<Image>(evolveTutor, "SickAssEvoPopUp").transform; // the two career pop-ups are images
            evolveTutor.WarmBoyEvoPopUp = Child<Image>(evolveTutor, "WarmBoyEvoPopUp").transform;
            Find<FirstMatchingTutorialPresenter>().view.claimBtn = launching.claimBtn;
            var castView = (SelectCastView)View(Find<SelectCastPresenter>());
            Find<SecondSlotTalentTutorialPresenter>().view.nextMovieBtn = castView.nextBtn ??= Child<Button>(castView, "nextBtn");
            var researchTable = (ResearchTableView)View(Find<ResearchTablePresenter>());
            var researchTutor = Find<ResearchFactoryTutorialPresenter>().view;
            researchTutor.lootBoxButton = researchTable.buyBtn ??= Child<Button>(researchTable, "buyBtn");
            researchTutor.claimBtn = researchPopUp.claimBtn ??= Child<Button>(researchPopUp, "claimBtn");
            // Masks lie in a holder of their own, which the tutorial shows and hides.
            researchTutor.maskingPanel = Child<Image>(Inactive<Transform>(researchTutor, "masking"), "maskingPanel");
            var secondSlotTutor = Find<SecondSlotTalentTutorialPresenter>().view;
            secondSlotTutor.maskingCast = Child<Image>(Inactive<Transform>(secondSlotTutor, "masking"), "maskingCast");
            var prominenceTutor = Find<ProminenceTutorialPresenter>().view;
            prominenceTutor.trophyView = trophyTable; // the golden-ticket details are copied from the trophy table
            prominenceTutor.whiteText = Children<Text>(Inactive<Transform>(prominenceTutor, "goldenDetail"), "whiteText", 3);
            var prestigePopUp = Find<PrestigePopUpPresenter>().view;
            prominenceTutor.claimGoldenTicketBtn = prestigePopUp.claimBtn ??= Child<Button>(prestigePopUp, "claimBtn");
            prominenceTutor.exchangeTrophyBtn = trophyTable.BuyBtn ??= Child<Button>(trophyTable, "BuyBtn");
            prominenceTutor.claimTrophyBtn = trophyPopUp.view.Confirm ??= Child<Button>(trophyPopUp.view, "Confirm");
            Root<Camera>("Main Camera").gameObject.tag = "MainCamera"; // finger-of-gold coins fly from the tap through it
            // The decorations have no page button and no street transition: None in the scene (a destroyed object reads as null).
            foreach (var decor in Find<PropsPresenter>().decors)
            {
                decor.BuildingButton = new GameObject("None");
                decor.BuildingButton.SetActive(false);
                decor.streetView = decor.BuildingButton.AddComponent<StreetView>();
                UnityEngine.Object.Destroy(decor.BuildingButton);
            }
            // The page tutorials show their own copy of the page selection over the mask, hidden until then.
            foreach (var t in new[] { typeof(UpgradeTalentTutorialPresenter), typeof(EvolveTutorialPresenter), typeof(FirstMatchingTutorialPresenter), typeof(ProminenceTutorialPresenter) })
                t.GetField("pageSelectionTutorial").SetValue(Find(t), PageSelection(Inactive<PageSelectionView>(Find(t), "pageSelectionTutorial"), pages));

            var topUI = Find<TopUIPresenter>();
            topUI.target = new[] { "ticket", "coin", "gem", "star" }.Select(n => Child<TopUITarget>(topUI, n)).ToArray();

            init.interfaceAwake = awake.Select(t => Find(t).gameObject).ToArray();
            init.interfaceStart = effectViews.Select(v => v.gameObject).Concat(start.Select(t => Find(t).gameObject)).ToArray();
        }

        // A root GameObject carrying one component; named after the component unless a name is given.
        static T Root<T>(string name = null) where T : Component => (T)Root(name ?? typeof(T).Name, typeof(T));
        static Component Root(string name, Type type) => new GameObject(name).AddComponent(type);

        static T Child<T>(Component parent, string name) where T : Component => (T)Child(parent, name, typeof(T));
        static Component Child(Component parent, string name, Type type)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent(type);
        }

        // An inspector prefab: a placeholder asset carrying the component.
        static Component Prefab(Type type) => (Component)typeof(Resources).GetMethod("Load", 1, new[] { typeof(string) })
            .MakeGenericMethod(type).Invoke(null, new object[] { "Prefabs/" + type.Name });

        static Button Wire(Component parent, string name, UnityEngine.Events.UnityAction action)
        {
            var button = Child<Button>(parent, name);
            button.onClick.AddListener(action);
            return button;
        }

        static int Rows(TextAsset table) => Newtonsoft.Json.Linq.JArray.Parse(table.text).Count;

        // The presenter's view, created (once) so that the builder can fill its arrays.
        static Component View(Component presenter)
        {
            var field = presenter.GetType().GetField("view");
            if (field.GetValue(presenter) is Component existing) return existing;
            var view = Child(presenter, "view", field.FieldType);
            field.SetValue(presenter, view);
            return view;
        }

        // A page selection: a button per building page, each with its indicator and dot; only the starting page's
        // indicator is on (page changes move it on).
        static PageSelectionView PageSelection(PageSelectionView view, string[] pages)
        {
            int start = Find<BuildingScrollSnapRect>().startingPage;
            view.buttons = pages.Select(n => Child<Button>(view, n)).ToArray();
            view.images = view.buttons.Select(b => b.image).ToArray();
            view.indicator = view.buttons.Select((b, i) => (i == start ? Child<Image>(b, "indicator") : Inactive<Image>(b, "indicator")).gameObject).ToArray();
            view.dots = view.buttons.Select(b => Child<Image>(b, "dot")).ToArray();
            return view;
        }

        // Two conversation boxes (inactive until a text opens one), each holding one element of each named array.
        static Component Convo(Component view, string arrays, Transform parent = null)
        {
            for (int i = 0; i < 2; i++)
            {
                var box = Inactive<Transform>(parent ?? view.transform, (arrays.Contains("PopUp") ? "convoPopUp" : "convo") + i);
                foreach (var name in arrays.Split(' '))
                {
                    var field = view.GetType().GetField(name);
                    var type = field.FieldType.GetElementType();
                    var array = (Array)field.GetValue(view) ?? Array.CreateInstance(type, 2);
                    var element = Child<Transform>(box, name);
                    array.SetValue(type == typeof(GameObject) ? element.gameObject : element.gameObject.AddComponent(type), i);
                    field.SetValue(view, array);
                }
            }
            return view;
        }

        // A child the scene holds hidden until the game shows it.
        static T Inactive<T>(Component parent, string name) where T : Component
        {
            var c = Child<T>(parent, name);
            c.gameObject.SetActive(false);
            return c;
        }

        static T[] Children<T>(Component parent, string name, int count) where T : Component =>
            Enumerable.Range(0, count).Select(i => Child<T>(parent, name)).ToArray();

        static T Find<T>() where T : Component => (T)Find(typeof(T));
        static Component Find(Type type) => Engine.Roots.Select(g => g.GetComponent(type)).First(c => c != null);
    }
}
