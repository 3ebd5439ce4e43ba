using Xunit;

// Profile (its game-service button: CloudTests), settings, encyclopedia side panels; rate-us, error and leave pop-ups; the debugger menu.
public class PanelTests
{
	const string Top = "TopUIPresenter/primaryView/", Profile = "ProfilePanelPresenter/view/", Settings = "SettingPanelPresenter/view/", Options = "DebuggerMenu/options/";

	// Studio 1, the first genre and the first free talent; the finished movie's launch claimed.
	static void MakeMovie(GameRun run) => run.Do("tap SelectStudioPresenter/view/itemViewList/StudioItemView/start/makeAMovieBtn_start", "wait 1",
		"tap SelectGenrePresenter/view/itemViewList/GenreItemView(Clone)/chooseBtn", "wait 1",
		"tap SelectCastPresenter/view/itemViewList/CastItemView(Clone)/chooseBtn_available", "wait 1", "tap SelectCastPresenter/view/nextBtn", "wait 2",
		"tap MakingMoviePresenter/view/nextBtn", "wait 25", "tap SelectStudioPresenter/view/itemViewList/StudioItemView/finish/finishBtn_finish", "wait 13",
		"tap LaunchingPresenter/view/claimBtn", "wait 1");

	[Fact]
	public void ProfileShowsRevenueLevelCvWithItsUnlockNoteAndAchievements()
	{
		var run = GameRun.Veteran("player/revenue=500", "player/directorLevel=2", "player/totaldirector=2", "director/notifdir_00=1");
		run.Do("wait 20");
		Assert.Equal("CVNotifPresenter/view\n", run.Do("show CVNotifPresenter/view"));
		run.Do("tap " + Top + "profileBtn", "wait 1");
		Assert.Equal("ProfilePanelPresenter", run.Current);
		var panel = run.Do("show ProfilePanelPresenter/view");
		Assert.Contains("Revenue  \"500\"", panel);
		Assert.Contains("CurrentLevel  \"2\"", panel);
		Assert.Contains("NextRewardTitle  \"TALENT SLOT 2\"", panel);

		run.Do("tap " + Profile + "detailButton", "wait 1.5");
		var cv = run.Do("show ProfileDetailPresenter/view/ItemViewList");
		Assert.Contains("(Clone)/unlocked/nameTxt  \"Academy unlocked\"", cv);
		Assert.Contains("(Clone)[1]/nextLevel/nextLevelNameText  \"Second cast slot\"", cv);
		Assert.Contains("(Clone)[2]/locked/lockedNameTxt  \"Comedy genre\"", cv);
		Assert.Equal("0", run.Saved("director/notifdir_00"));
		Assert.Contains("(inactive)", run.Do("show CVNotifPresenter/view"));
		run.Do("tap ProfileDetailPresenter/view/previousBtn", "wait 1", "tap " + Profile + "achievementButton", "wait 1");
		Assert.Contains("achievementTitleTxt", run.Do("show AchievementPresenter/view"));
		run.Do("tap AchievementPresenter/view/previousBtn", "wait 1");

		run.Do("tap " + Profile + "previousBtn", "wait 1");
		Assert.Equal("SelectStudioPresenter", run.Current);
		Assert.DoesNotContain("[Error]", run.Output);
	}

	[Fact]
	public void SettingSwitchesAreSavedAppliedAndKeptAfterARestart()
	{
		var run = GameRun.Veteran();
		run.Do("wait 20", "tap " + Top + "settingBtn", "wait 1", "tap " + Settings + "sfxSetting", "tap " + Settings + "bgmSetting", "tap " + Settings + "notifBtn");
		Assert.Equal("False", run.Saved("Setting/SFX"));
		Assert.Equal("False", run.Saved("Setting/BGM"));
		Assert.Equal("False", run.Saved("Setting/Notification"));
		Assert.Equal(true, run.Get("Belvovia.SoundEffect.Instance.source.mute"));
		Assert.Equal(true, run.Get("Belvovia.SettingPanelPresenter.Instance.bgmSource.mute"));
		Assert.DoesNotContain("[LocalNotification] #1 in", run.Do("pause", "resume"));

		Assert.Contains("[APCP] more games shown", run.Do("tap " + Settings + "moreGamesBtn", "wait 1"));
		Assert.Contains("OpenURL: mailto:support@studio.example", run.Do("tap " + Settings + "supportBtn"));
		Assert.Contains("Made this game with love.", run.Do("tap " + Settings + "creditSetting", "wait 1", "show SettingPanelPresenter/creditView"));

		var again = new GameRun(run.DataDir);
		again.Do("wait 20", "tap " + Top + "settingBtn", "wait 1");
		Assert.Contains("SFXText  \"Off\"", again.Do("show " + Settings + "SFXText"));
		Assert.Equal(true, again.Get("Belvovia.SoundEffect.Instance.source.mute"));
		Assert.Contains("NotifText  \"Off\"", again.Do("show " + Settings + "NotifText"));
		again.Do("tap " + Settings + "notifBtn");
		Assert.Contains("[LocalNotification] #1 in", again.Do("pause", "resume"));
		Assert.DoesNotContain("[Error]", run.Output + again.Output);
	}

	[Fact]
	public void RestoreOpensTheErrorPopUpAndOkayClosesIt()
	{
		var run = GameRun.Veteran();
		run.Do("wait 20", "tap " + Top + "settingBtn", "wait 1", "tap " + Settings + "restorePurchase", "wait 1");
		Assert.Equal("ErrorPopUpPresenter", run.Current);
		Assert.Contains("infoText  \"Something went wrong. Please try again.\"", run.Do("show ErrorPopUpPresenter/view"));
		run.Do("tap ErrorPopUpPresenter/view/OkayButton", "wait 1");
		Assert.Contains("(inactive)", run.Do("show ErrorPopUpPresenter/view"));
		Assert.Null(run.Current);
	}

	[Fact]
	public void EncyclopediaListsTalentsUpToTheHighestTierAndOpensADiscoveredOnesProfile()
	{
		var run = GameRun.Veteran("talent/openedTalent/talent_000", "talent/openedTalent/talent_001");
		run.Do("wait 20", "tap " + Top + "encyclopediaBtn", "wait 1");
		Assert.Equal("EncyclopediaPanelPresenter", run.Current);
		Assert.Equal(11, run.Get("Belvovia.EncyclopediaPanelPresenter.Instance.castList.Count"));
		var cast = run.Do("show EncyclopediaPanelPresenter/view/encyclopediaCast");
		Assert.Contains("CastTier[1]/EncyclopediaCastView(Clone)/iconImage  [button]", cast);
		Assert.Contains("CastTier[1]/EncyclopediaCastView(Clone)[1]/iconImage  [button off]", cast);
		Assert.Equal(9, cast.Split('\n').Count(l => l.EndsWith("[button off]")));

		run.Do("tap EncyclopediaPanelPresenter/view/encyclopediaCast/CastTier[1]/EncyclopediaCastView(Clone)/iconImage", "wait 1");
		var profile = run.Do("show EncyclopediaCastProfilePresenter/view");
		Assert.Contains("TalentTier  \"Tier 1\"", profile);
		Assert.Contains("<color=purple>ACTION</color>", profile);
		Assert.Contains("encyclopediaCast  (inactive)", run.Do("show EncyclopediaPanelPresenter/view/encyclopediaCast"));
		run.Do("tap EncyclopediaCastProfilePresenter/view/PreviousBtn", "wait 1");
		Assert.DoesNotContain("(inactive)", run.Do("show EncyclopediaPanelPresenter/view/encyclopediaCast"));
		Assert.DoesNotContain("[Error]", run.Output);
	}

	[Fact]
	public void RateUsAtTheFifthMovieOpensTheStoreAndSavesTheAnswer()
	{
		var run = GameRun.Veteran("player/moviecount=4");
		run.Do("wait 20");
		MakeMovie(run);
		Assert.Contains("RateUsPresenter/view/RateUs  [button]", run.Do("show RateUsPresenter"));
		Assert.Contains("OpenURL: market://", run.Do("tap RateUsPresenter/view/RateUs"));
		Assert.Equal("True", run.Saved("player/rateus"));
		Assert.Contains("(inactive)", run.Do("show RateUsPresenter/view"));
	}

	[Fact]
	public void LaterLeavesRateUsToBeAskedAgainAnAnsweredOneIsNot()
	{
		var later = GameRun.Veteran("player/moviecount=9");
		later.Do("wait 20");
		MakeMovie(later);
		later.Do("tap RateUsPresenter/view/laterButton");
		Assert.Contains("(inactive)", later.Do("show RateUsPresenter/view"));
		Assert.Null(later.Saved("player/rateus"));

		var answered = GameRun.Veteran("player/moviecount=9", "player/rateus");
		answered.Do("wait 20");
		MakeMovie(answered);
		Assert.Equal(10, answered.Get("Belvovia.PlayerPersistence.Instance.movieCount.Value"));
		Assert.Contains("(inactive)", answered.Do("show RateUsPresenter/view"));
	}

	[Fact]
	public void BackOnTheMainPageAsksToLeaveAndLeaveQuits()
	{
		var run = GameRun.Veteran();
		run.Do("wait 20", "key escape", "wait 1");
		Assert.Equal("LeavePresenter", run.Current);
		run.Do("tap LeavePresenter/view/noBtn", "wait 1");
		Assert.Equal("SelectStudioPresenter", run.Current);
		run.Do("key escape", "wait 1", "tap LeavePresenter/view/yesBtn");
		Assert.Equal(true, run.Get("UnityEngine.Engine.QuitRequested"));
	}

	[Fact]
	public void DebuggerMenuShowsAtTheSplashAndItsCheatsWorkInTheGame()
	{
		var run = new GameRun(GameRun.Seed(GameRun.PastTutorials), debugger: true);
		run.Do("wait 3");
		Assert.Contains("infoTxt  \"Server: ", run.Do("show DebuggerMenu"));
		run.Do("tap DebuggerMenu/okBtn", "wait 8", "tap SplashScreenManager/DebugCloudSaveComparisonMenu/keepDeviceBtn", "wait 15");
		run.Do("tap DebuggerMenu/triggerBtn", "type " + Options + "coinAmount 100", "tap " + Options + "addCoinBtn", "tap " + Options + "addGemBtn",
			"tap " + Options + "addStarBtn", "tap " + Options + "addTicketBtn", "tap " + Options + "levelUpBtn", "wait 2");
		Assert.Equal(100.0, run.Get("Belvovia.PlayerPersistence.Instance.coin.Value"));
		Assert.Equal(5000.0, run.Get("Belvovia.PlayerPersistence.Instance.gem.Value"));
		Assert.Equal(5000.0, run.Get("Belvovia.PlayerPersistence.Instance.starPoint.Value"));
		Assert.Equal(5000.0, run.Get("Belvovia.PlayerPersistence.Instance.goldenTicket.Value"));
		Assert.Equal(2, run.Get("Belvovia.PlayerPersistence.Instance.directorLevel.Value"));
		Assert.Contains("Balancing Version: 1.0.0", run.Do("tap " + Options + "balancingVersionBtn"));
		Assert.Contains("Uploading userData, complete. success : True", run.Do("tap " + Options + "uploadBtn", "wait 2"));
		Assert.Contains("Conflict result", run.Do("tap " + Options + "downloadBtn", "wait 2", "tap " + Options + "compareBtn"));
	}
}
