using Xunit;

// The six building pages, tap anywhere, the tutorials, decorations, notification badges.
public class NavigationTests
{
	const string Fsm = "Belvovia.FSM.Instance";
	const string Player = "Belvovia.PlayerPersistence.Instance";
	const string Talent = "TalentTablePresenter/view/itemViewList/TalentItemView(Clone)";

	// The past-tutorial keys without the ones named.
	static string[] PastTutorialsBut(params string[] keys) => GameRun.PastTutorials.Except(keys).ToArray();

	static GameRun Start(IEnumerable<string> keys)
	{
		var run = new GameRun(GameRun.Seed(keys.ToArray()));
		run.Do("wait 20");
		return run;
	}

	static bool Shown(GameRun run, string path) => !run.Do("show " + path).Contains("(inactive)");

	// A talent_000 at level 10 with 9 physical: it can evolve (into a Stunt Double).
	static readonly string[] Evolvable = { "talent/0/G2U_ID=talent_000", "talent/0/name=Ann", "talent/0/level=10", "talent/0/talentstatus=1",
		"talent/0/phy=9", "talent/0/cha=0", "talent/0/act=0", "talent/0/durationProgress=0", "talent/0/durationTime=0", "talent/0/rollbackmoney=0",
		"talent/0/evolvingleftover=False" };

	// Studio 1, Action, the first cast, make: the movie runs.
	static void MakeMovie(GameRun run) => run.Do("tap SelectStudioPresenter/view/itemViewList/StudioItemView/start/makeAMovieBtn_start", "wait 1",
		"tap SelectGenrePresenter/view/itemViewList/GenreItemView(Clone)/chooseBtn", "wait 1",
		"tap SelectCastPresenter/view/itemViewList/CastItemView(Clone)/chooseBtn_available", "tap SelectCastPresenter/view/nextBtn", "wait 1",
		"tap MakingMoviePresenter/view/nextBtn", "wait 1");

	static void FinishAndClaim(GameRun run, float seconds) => run.Do("wait " + seconds, "tap SelectStudioPresenter/view/itemViewList/StudioItemView/finish/finishBtn_finish",
		"wait 5", "tap LaunchingPresenter/view/claimBtn", "wait 3");

	// The six building pages.
	[Fact]
	public void PageButtonsEnterEachBuildingAndItsTableAndTheBackKeyPopsPanelsThenAsksToLeave()
	{
		var run = Start(GameRun.PastTutorials.Concat(new[] { "player/coin=5000", "director/unlockTrophy", "director/unlockResearch", "director/unlockAcademy",
			"director/unlockStore", "director/unlockTV Show" }));
		var pages = new[] { ("Trophy", "TrophyTablePresenter"), ("Research", "ResearchTablePresenter"), ("Academy", "TalentTablePresenter"),
			("Studio", "SelectStudioPresenter"), ("Store", "StoreTablePresenter"), ("TV Show", "TVShowTablePresenter") };
		string IndicatorsOn() => string.Join(" ", pages.Select(p => p.Item1).Where(p => Shown(run, $"\"PageSelectionView/{p}/indicator\"")));
		Assert.Equal("SelectStudioPresenter", run.Current);
		Assert.Equal("Studio", IndicatorsOn());
		run.Do("swipe BuildingScrollSnapRect left", "wait 2");
		Assert.Equal("StoreTablePresenter", run.Current);
		Assert.Equal("Store", IndicatorsOn());
		for (int i = 0; i < pages.Length; i++)
		{
			run.Do($"tap \"PageSelectionView/{pages[i].Item1}\"", "wait 2");
			Assert.Equal(i, run.Get(Fsm + ".buildingNumber.Value"));
			Assert.Equal(pages[i].Item2, run.Current);
			Assert.Equal(pages[i].Item1, IndicatorsOn());
		}
		Assert.Equal(true, run.Get(Fsm + ".isMenuSection.Value"));
		run.Do("tap CloseMenuIcon/button");
		Assert.Equal(false, run.Get(Fsm + ".isMenuSection.Value"));
		run.Do("tap OpenCloseMenu/OpenCloseButton");
		Assert.Equal(true, run.Get(Fsm + ".isMenuSection.Value"));

		run.Do("key escape");
		Assert.Equal(false, run.Get(Fsm + ".isMenuSection.Value"));
		run.Do("tap TopUIPresenter/primaryView/settingBtn", "wait 1");
		Assert.Equal("SettingPanelPresenter", run.Current);
		run.Do("key escape", "wait 1");
		Assert.Equal("TVShowTablePresenter", run.Current);
		run.Do("key escape", "wait 1");
		Assert.Equal("LeavePresenter", run.Current);
		Assert.True(Shown(run, "LeavePresenter/view"));
		run.Do("key escape", "wait 1");
		Assert.Equal("TVShowTablePresenter", run.Current);
	}

	[Fact]
	public void ALockedPageIsRefusedUntilItsUnlockKeyExistsAndAnyPageDuringATutorial()
	{
		var run = Start(PastTutorialsBut("tutorial/researchstart").Concat(new[] { "director/unlockStore", "director/unlockResearch" }));
		run.Do("tap PageSelectionView/Trophy", "wait 2");
		Assert.Equal(3, run.Get(Fsm + ".buildingNumber.Value"));
		Assert.Equal("SelectStudioPresenter", run.Current);
		run.Do("tap PageSelectionView/Store", "wait 2");
		Assert.Equal(4, run.Get(Fsm + ".buildingNumber.Value"));
		Assert.Equal("StoreTablePresenter", run.Current);
		run.Do("tap PageSelectionView/Research", "wait 2"); // the Research Factory tutorial holds the player there
		run.Do("tap PageSelectionView/Studio", "wait 2");
		Assert.Equal(1, run.Get(Fsm + ".buildingNumber.Value"));
		Assert.Equal("ResearchTablePresenter", run.Current);
	}

	// A 300-second movie (director level 30) tapped 40 times, with all three fingers of gold bought (20%, 60 coins).
	[Fact]
	public void TapsSpeedTheMovieShowTheTapEffectCountForTheTapAchievementAndFingerOfGoldPays()
	{
		var run = Start(GameRun.PastTutorials.Concat(new[] { "player/directorLevel=30", "store/specialTap=7", "player/coin=1000" }));
		MakeMovie(run);
		var before = (float)run.Get("Belvovia.SelectStudioPresenter.Instance.studios[0].durationProgress.Value");
		for (int i = 0; i < 40; i++) run.Do("tap TapAnywherePresenter/view");
		var after = (float)run.Get("Belvovia.SelectStudioPresenter.Instance.studios[0].durationProgress.Value");
		Assert.InRange(after - before, 40f, 42f); // a tap is one second (tap effect 1), plus the seconds that passed
		Assert.Contains("TapText  \"-1.0\"", run.Do("show TapEffectCollection"));
		Assert.Equal(40.0, run.Get("Belvovia.Achievements.AchievementPresenter.Instance.tapAchievement.currentPoint.Value"));
		var coins = (double)run.Get(Player + ".coin.Value");
		Assert.True(coins > 1000 && (coins - 1000) % 60 == 0, "finger-of-gold coins: " + coins);
	}

	[Fact]
	public void TapsSpeedAnEvolvingTalentOnlyWithTheFingerOfTime()
	{
		foreach (var bought in new[] { true, false })
		{
			var keys = GameRun.PastTutorials.Concat(Evolvable).Concat(new[] { "player/coin=5000", "director/unlockAcademy" });
			var run = Start(bought ? keys.Append("store/fingeroftime") : keys);
			run.Do("tap PageSelectionView/Academy", "wait 2", $"tap {Talent}/evolveButtons/evolveBtn_evolve", "wait 1");
			var before = (float)run.Get("Belvovia.TalentTablePresenter.Instance.talents[0].durationProgress.Value");
			run.Do("tap TapAnywherePresenter/view", "tap TapAnywherePresenter/view", "tap TapAnywherePresenter/view");
			var after = (float)run.Get("Belvovia.TalentTablePresenter.Instance.talents[0].durationProgress.Value");
			Assert.Equal(bought ? 3f : 0f, after - before);
		}
	}

	// Story skipped, the name, then the first movie's tutorial to its level-up, and the Academy tutorial with its coin top-up.
	[Fact]
	public void FromTheStartTheNameMovieAndAcademyTutorialsRunInOrderAndSaveTheirKeys()
	{
		var run = new GameRun();
		run.Do("wait 16", "tap StoryPanel", "wait 0.2", "tap StoryPanel", "wait 0.2", "tap StoryPanel", "wait 0.2", "tap StoryPanel/skipBtn", "wait 3",
			"type EnterNameTutorialPresenter/view/AskNamePanel/field Alice", "tap EnterNameTutorialPresenter/view/AskNamePanel/nameBtn", "wait 3");
		Assert.NotNull(run.Saved("tutorial/entername"));
		Assert.NotNull(run.Saved("tutorial/startstudio"));
		run.Do("tap MakeMovieTutorialPresenter/view/smallConvoPanelBtn", "wait 2", "tap PageSelectionView/Studio", "wait 2");
		MakeMovie(run);
		run.Do("wait 2");
		Assert.NotNull(run.Saved("tutorial/makemoviestudio"));
		run.Do("tap TapAnywherePresenter/view", "tap TapAnywherePresenter/view", "tap TapAnywherePresenter/view", "tap TapAnywherePresenter/view");
		FinishAndClaim(run, 20);
		Assert.True((int)run.Get(Player + ".directorLevel.Value") >= 2);
		Assert.Contains("TUTORIAL:FINISH:MakeMovie", run.Output);

		Assert.Null(run.Saved("tutorial/upgradetalentstartkey"));
		run.Do("tap DirectorPopUpPresenter/view/Okay", "wait 2", "tap UpgradeTalentTutorialPresenter/view/pageSelectionBtn", "wait 2");
		Assert.Equal("TalentTablePresenter", run.Current);
		Assert.Equal("TUTORIAL", run.Get(Player + ".gameStatus").ToString());
		for (int i = 0; i < 3; i++) run.Do("tap UpgradeTalentTutorialPresenter/view/smallConvoButton", "wait 2");
		run.Do("wait 1");
		Assert.Equal(250.0, run.Get(Player + ".coin.Value")); // topped up to World.tutorialBonus
		for (int i = 0; i < 9; i++) run.Do($"tap {Talent}/hiredButtons/physicalBtn_hired", "wait 0.3");
		run.Do("wait 2");
		Assert.NotNull(run.Saved("tutorial/upgradetalentstartkey"));
		Assert.Equal("TUTORIALEVOLVE", run.Get(Player + ".gameStatus").ToString());
		run.Do($"tap {Talent}/evolveButtons/evolveBtn_evolve", "wait 1");
		Assert.NotNull(run.Saved("tutorial/evolvestart"));
		Assert.DoesNotContain("[Error]", run.Output);
	}

	// A player who named themselves and left before the first movie's tutorial began gets it on the next start.
	[Fact]
	public void TheFirstMovieTutorialStartsAfterARestartBetweenTheNameAndIt()
	{
		var run = new GameRun();
		run.Do("wait 16");
		for (int i = 0; i < 15; i++) run.Do("tap StoryPanel", "wait 0.2");
		run.Do("wait 3", "tap EnterNameTutorialPresenter/view/bigConvoPanel", "wait 2", "tap EnterNameTutorialPresenter/view/bigConvoPanel", "wait 2",
			"type EnterNameTutorialPresenter/view/AskNamePanel/field Alice", "tap EnterNameTutorialPresenter/view/AskNamePanel/nameBtn", "wait 2");
		Assert.NotNull(run.Saved("tutorial/entername"));
		Assert.Null(run.Saved("tutorial/startstudio"));
		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.NotNull(again.Saved("tutorial/startstudio"));
		Assert.Contains("TUTORIAL:START:MakeMovie", again.Output);
	}

	// The second-hire tutorial waits for the hire price, then starts at the next level-up and tops the coins up for the charisma training.
	[Fact]
	public void TheSecondHireTutorialStartsAtTheLevelUpOnceTheHireIsAffordable()
	{
		var run = Start(PastTutorialsBut("tutorial/upgradesecondtalentstartkey", "tutorial/evolvesecondstart", "tutorial/evolvesecondfinish",
			"tutorial/hirethirdtutorialkey").Concat(new[] { "player/directorLevel=3", "player/exp=1950", "player/coin=500", "director/unlockAcademy" }));
		MakeMovie(run);
		FinishAndClaim(run, 30);
		run.Do("tap DirectorPopUpPresenter/view/Okay", "wait 3");
		Assert.Contains("TUTORIAL:START:HireSecond", run.Output);
		run.Do("tap UpgradeTalentTutorialPresenter/view/pageSelectionBtn", "wait 2");
		Assert.Equal("TalentTablePresenter", run.Current);
		run.Do($"tap {Talent}[1]/empty/hireBtn_empty", "wait 3");
		Assert.Equal("HIRED", run.Get("Belvovia.TalentTablePresenter.Instance.talents[1].status.Value").ToString());
		Assert.Equal(1100.0, run.Get(Player + ".coin.Value")); // topped up to World.tutorialEvolveBonus
		Assert.Null(run.Saved("tutorial/upgradesecondtalentstartkey"));
		for (int i = 0; i < 9; i++) run.Do($"tap {Talent}[1]/hiredButtons/charismaBtn_hired", "wait 0.3");
		run.Do("wait 2");
		Assert.NotNull(run.Saved("tutorial/upgradesecondtalentstartkey"));
		Assert.Equal("TUTORIALSECONDEVOLVE", run.Get(Player + ".gameStatus").ToString());
	}

	// The second movie, with a Stunt Double in an Action movie: the skip tutorial gives the gems for the skip, the launch starts the
	// matching tutorial, whose claim sends the player to train the talent.
	[Fact]
	public void TheSecondMovieRunsTheSkipAndMatchingTutorials()
	{
		var run = Start(PastTutorialsBut("tutorial/skipmovie", "tutorial/firstmatch", "tutorial/secondtraining").Concat(new[] { "player/moviecount=1",
			"talent/0/G2U_ID=talent_001", "talent/0/name=Ann", "talent/0/level=10", "talent/openedTalent/talent_001", "director/unlockAcademy" }));
		MakeMovie(run);
		Assert.NotNull(run.Saved("tutorial/skipmovie"));
		var gems = run.Get("Belvovia.SelectStudioPresenter.Instance.studios[0].gemToSkip.Value");
		run.Do("tap SkipMovieTutorialPresenter/view/smallConvoPanelBtn", "wait 3");
		Assert.Equal(Convert.ToDouble(gems), run.Get(Player + ".gem.Value"));
		run.Do("tap SelectStudioPresenter/view/itemViewList/StudioItemView/progress/skipGemBtn_progress", "wait 1", "tap BuyConfirmationPresenter/view/yesBtn", "wait 2");
		Assert.Equal(0.0, run.Get(Player + ".gem.Value"));

		Assert.Null(run.Saved("tutorial/firstmatch"));
		run.Do("tap SelectStudioPresenter/view/itemViewList/StudioItemView/finish/finishBtn_finish", "wait 5");
		Assert.Contains("TUTORIAL:START:FirstMatching", run.Output);
		run.Do("tap FirstMatchingTutorialPresenter/view/smallConvoButton", "wait 2", "tap FirstMatchingTutorialPresenter/view/smallConvoButton", "wait 2");
		Assert.NotNull(run.Saved("tutorial/firstmatch"));
		run.Do("tap LaunchingPresenter/view/claimBtn", "wait 3", "tap FirstMatchingTutorialPresenter/view/pageSelectionBtn", "wait 2");
		Assert.Equal("TalentTablePresenter", run.Current);
		Assert.Equal("TUTORIAL", run.Get(Player + ".gameStatus").ToString());
	}

	// Store, Research Factory, Trophy House and TV show: each tutorial starts on the building's first visit and saves its key.
	[Fact]
	public void BuildingTutorialsStartOnTheFirstVisitAndSaveTheirKeys()
	{
		var run = Start(PastTutorialsBut("tutorial/storestart", "tutorial/researchstart", "tutorial/prominencetutorial", "tutorial/tvshowstart")
			.Concat(new[] { "player/directorLevel=11", "player/starpoint=100", "player/coin=100", "director/unlockTrophy", "director/unlockResearch",
				"director/unlockStore", "director/unlockTV Show" }));
		Assert.Null(run.Saved("tutorial/storestart"));
		run.Do("tap PageSelectionView/Store", "wait 2");
		Assert.NotNull(run.Saved("tutorial/storestart"));
		run.Do("tap StoreTutorialPresenter/view/smallConvoButton", "wait 8"); // the last text, then five seconds to scroll the store
		Assert.Equal("NORMAL", run.Get(Player + ".gameStatus").ToString());

		run.Do("tap PageSelectionView/Research", "wait 2");
		Assert.Equal("TUTORIAL", run.Get(Player + ".gameStatus").ToString());
		for (int i = 0; i < 3; i++) run.Do("tap ResearchFactoryTutorialPresenter/view/smallConvoPanelBtn", "wait 3");
		run.Do("tap ResearchTablePresenter/view/buyBtn", "wait 2", "swipe Booster/animView/SwipeBtn", "wait 6");
		Assert.Equal("ResearchPopUpPresenter", run.Current);
		Assert.NotNull(run.Saved("tutorial/researchstart"));
		for (int i = 0; i < 3; i++) run.Do("tap ResearchPopUpPresenter/view/claimBtn", "wait 2");
		run.Do("tap ResearchFactoryTutorialPresenter/view/smallConvoPanelBtn", "wait 2");

		run.Do("tap PageSelectionView/Trophy", "wait 2");
		Assert.NotNull(run.Saved("tutorial/prominencetutorial"));
		for (int i = 0; i < 3; i++) run.Do("tap ProminenceTutorialPresenter/view/smallConvoButton", "wait 3");
		Assert.Equal("NORMAL", run.Get(Player + ".gameStatus").ToString());

		run.Do("tap \"PageSelectionView/TV Show\"", "wait 2");
		Assert.NotNull(run.Saved("tutorial/tvshowstart"));
		run.Do("tap TvShowTutorialPresenter/view/smallConvoButton", "wait 3");
		Assert.Equal(2500.0, run.Get(Player + ".coin.Value")); // topped up to World.tutorialTvShowBonus
		Assert.DoesNotContain("[Error]", run.Output);
	}

	// The golden-ticket tutorial: from the first prominence's reward to the Trophy House, through a trophy exchange to its claim.
	[Fact]
	public void TheFirstProminenceLeadsThroughTheGoldenTicketTutorialToATrophy()
	{
		var run = Start(PastTutorialsBut("tutorial/goldenticket").Concat(new[] { "player/directorLevel=25", "player/totaldirector=25", "director/unlockTrophy" }));
		run.Do("tap PageSelectionView/Trophy", "wait 2", "tap TrophyTablePresenter/view/prestigeBtn", "wait 2", "tap PrestigePresenter/view/prestigeBtn", "wait 40");
		Assert.Equal("PrestigePopUpPresenter", run.Current);
		Assert.NotNull(run.Saved("tutorial/goldenticket"));
		run.Do("wait 3", "tap PrestigePopUpPresenter/view/claimBtn", "wait 3", "tap ProminenceTutorialPresenter/view/pageSelectionBtn", "wait 3");
		Assert.Equal("TrophyTablePresenter", run.Current);
		Assert.Equal("TUTORIAL", run.Get(Player + ".gameStatus").ToString());
		run.Do("tap TrophyTablePresenter/view/BuyBtn", "wait 2", "swipe Trophy/animView/SwipeBtn", "wait 8");
		Assert.Equal("NORMAL", run.Get(Player + ".gameStatus").ToString());
		Assert.Equal(true, run.Get("Belvovia.ProminenceTutorialPresenter.Instance.BuyTrophyDone"));
		run.Do("tap TrophyPopUpPresenter/view/Confirm", "wait 3");
		Assert.Contains("TUTORIAL:FINISH:GoldenTicket", run.Output);
		Assert.Equal("TrophyTablePresenter", run.Current);
	}

	// Decorations (and the Decoration tutorial): level 10 brings the bush, which stays after a restart; the fountain waits for level 24.
	[Fact]
	public void ADecorationOpensWithItsDirectorLevelAndStaysAfterARestart()
	{
		const string Bush = "\"PropsPresenter/Bush Decoration\"", Fountain = "\"PropsPresenter/Fountain Decoration\"";
		var run = Start(PastTutorialsBut("tutorial/decoration").Concat(new[] { "player/directorLevel=9", "player/exp=14700" }));
		Assert.False(Shown(run, Bush));
		MakeMovie(run);
		FinishAndClaim(run, 60);
		Assert.Equal(10, run.Get(Player + ".directorLevel.Value"));
		Assert.Contains("TUTORIAL:START:Decoration", run.Output);
		run.Do("tap DirectorPopUpPresenter/view/Okay", "wait 3");
		Assert.NotNull(run.Saved("tutorial/decoration"));
		Assert.Equal("dir_08", run.Saved("director/unlockdir_08"));
		Assert.True(Shown(run, Bush));

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.True(Shown(again, Bush));
		Assert.False(Shown(again, Fountain));
	}

	// The talent badge while an evolution waits to be seen, the encyclopedia badge for the new cast, the research badge while a
	// lootbox is affordable.
	[Fact]
	public void BadgesShowWhileTheirConditionHoldsAndClearWhenSeen()
	{
		var run = Start(GameRun.PastTutorials.Concat(Evolvable).Concat(new[] { "player/coin=5000", "player/starpoint=10", "director/unlockAcademy",
			"director/unlockResearch" }));
		Assert.True(Shown(run, "ResearchNotifPresenter/view"));
		Assert.False(Shown(run, "TalentNotificationPresenter/view"));
		run.Do("tap PageSelectionView/Academy", "wait 2", $"tap {Talent}/evolveButtons/evolveBtn_evolve", "wait 12");
		Assert.True(Shown(run, "TalentNotificationPresenter/view"));
		Assert.False(Shown(run, "EncyclopediaNotifPresenter/view"));
		run.Do($"tap {Talent}/Launching/finishEvolve", "wait 2");
		Assert.False(Shown(run, "TalentNotificationPresenter/view"));
		Assert.True(Shown(run, "EncyclopediaNotifPresenter/view"));
		run.Do("key escape", "wait 2", "tap TopUIPresenter/primaryView/encyclopediaBtn", "wait 2",
			"tap EncyclopediaPanelPresenter/view/encyclopediaCast/CastTier[1]/EncyclopediaCastView(Clone)/iconImage", "wait 2");
		Assert.False(Shown(run, "EncyclopediaNotifPresenter/view"));
		run.Do("key escape", "wait 1", "tap PageSelectionView/Research", "wait 2", "tap ResearchTablePresenter/view/buyBtn", "wait 1");
		Assert.False(Shown(run, "ResearchNotifPresenter/view"));
	}
}
