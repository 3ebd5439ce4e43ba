using Newtonsoft.Json.Linq;
using Xunit;

// Notifications, cloud save, game-service login and the Parse account, analytics, cross-promotion.
public class CloudTests
{
	const string Studio = "SelectStudioPresenter/view/itemViewList/StudioItemView";
	const string Menu = "SplashScreenManager/DebugCloudSaveComparisonMenu/";

	static void MakeMovie(GameRun run) => run.Do("tap " + Studio + "/start/makeAMovieBtn_start", "wait 1", "tap SelectGenrePresenter/view/itemViewList/GenreItemView(Clone)/chooseBtn", "wait 1",
		"tap SelectCastPresenter/view/itemViewList/CastItemView(Clone)/chooseBtn_available", "wait 1", "tap SelectCastPresenter/view/nextBtn", "wait 1", "tap MakingMoviePresenter/view/nextBtn", "wait 2");

	static JObject ParseUser(string dataDir) => (JObject)JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "parse-server", "_User.json"))).Properties().Single().Value;

	// A second install of the same player: a fresh data folder whose local Parse server is the first install's.
	static GameRun SecondInstall(string first, params string[] keys)
	{
		var dir = GameRun.Seed(keys);
		Directory.CreateDirectory(Path.Combine(dir, "parse-server"));
		foreach (var file in Directory.GetFiles(Path.Combine(first, "parse-server"))) File.Copy(file, Path.Combine(dir, "parse-server", Path.GetFileName(file)));
		var run = new GameRun(dir, debugger: true);
		run.Do("wait 3", "tap DebuggerMenu/okBtn", "wait 12");
		return run;
	}

	// A player past the tutorials with revenue 5000 starts a movie: the save goes up to the Parse user.
	static GameRun Uploaded()
	{
		var run = GameRun.Veteran("player/revenue=5000", "player/totalexp=10", "player/coin=777");
		run.Do("wait 20");
		MakeMovie(run);
		return run;
	}

	[Fact]
	public void MakingAMovieUploadsTheSaveAndASecondInstallTakesItFromTheCloudComparison()
	{
		var first = Uploaded();
		first.Do("wait 25", "tap " + Studio + "/finish/finishBtn_finish", "wait 2", "tap LaunchingPresenter/view/claimBtn", "wait 3");
		MakeMovie(first); // uploads again, after the claim took the movie's coins and exp out of the save
		var save = JObject.Parse((string)ParseUser(first.DataDir)["SaveData"]);
		Assert.Equal("Tester", (string)save["player/name"]);
		Assert.Equal("1", (string)save["studio/0/status"]);
		Assert.Null(save["temp/coin"]);
		Assert.Null(save["temp/exp"]);

		var second = SecondInstall(first.DataDir);
		Assert.Contains("\"The cloud save is ahead of the device.\"", second.Do("show " + Menu + "infoTxt"));
		second.Do("tap " + Menu + "useCloudBtn", "wait 16");
		Assert.Equal(first.Saved("player/revenue"), second.Saved("player/revenue"));
		Assert.Equal("Tester", second.Get("Belvovia.PlayerPersistence.Instance.name.Value"));
		Assert.Equal(first.Get("Belvovia.PlayerPersistence.Instance.coin.Value"), second.Get("Belvovia.PlayerPersistence.Instance.coin.Value"));
		Assert.Contains("StoryPanel  (inactive)", second.Do("show StoryPanel"));
	}

	// The comparison goes by revenue first, then exp: equal revenue and more exp on the device keeps the device's save.
	[Fact]
	public void TheDeviceKeepsItsSaveWhenAheadOnTheFirstKeyThatDiffers()
	{
		var second = SecondInstall(Uploaded().DataDir, "player/revenue=5000", "player/totalexp=20", "player/coin=5");
		Assert.Contains("\"The device save is ahead of the cloud.\"", second.Do("show " + Menu + "infoTxt"));
		Assert.Contains("Compare stop, result: -1 from player/totalexp", second.Output);
		second.Do("tap " + Menu + "keepDeviceBtn", "wait 16");
		Assert.Equal("5", second.Saved("player/coin"));
		Assert.Equal("20", second.Saved("player/totalexp"));
	}

	[Fact]
	public void TheSplashSignsInAndTheProfilePanelLogsOutAndInWhileTheParseUserStays()
	{
		const string Profile = "ProfilePanelPresenter/view/";
		var run = GameRun.Veteran();
		run.Do("wait 20");
		Assert.Equal("True", run.Saved("player/loginAttempt"));
		var user = (string)run.Get("Parse.ParseUser.CurrentUser.ObjectId");
		Assert.Equal("local-player", (string)ParseUser(run.DataDir)["authData"]["gpgames"]["id"]);

		run.Do("tap TopUIPresenter/primaryView/profileBtn", "wait 1");
		Assert.Contains("\"Connected\"", run.Do("show " + Profile + "googlePlayLoginStatusText"));
		run.Do("tap " + Profile + "googlePlayBtn", "wait 1");
		Assert.Equal("False", run.Saved("player/loginAttempt"));
		Assert.Contains("[GameAgent] signed out", run.Output);
		Assert.Contains("\"Log in\"", run.Do("show " + Profile + "googlePlayBtnText"));

		// The next start does not sign in until the player logs in again from the profile.
		var again = new GameRun(run.DataDir);
		var start = again.Do("wait 20");
		Assert.Contains("Not Eligible for Login GS.", start);
		Assert.Contains("Parse is already connected.", start);
		Assert.Equal(user, again.Get("Parse.ParseUser.CurrentUser.ObjectId"));
		again.Do("tap TopUIPresenter/primaryView/profileBtn", "wait 1");
		Assert.Contains("\"Disconnected\"", again.Do("show " + Profile + "googlePlayLoginStatusText"));
		again.Do("tap " + Profile + "googlePlayBtn", "wait 2");
		Assert.Equal("True", again.Saved("player/loginAttempt"));
		Assert.Equal("local-player", again.Get("Belvovia.GameServiceManager.Instance.playerModel.id"));
		Assert.Contains("\"Log out\"", again.Do("show " + Profile + "googlePlayBtnText"));
		Assert.DoesNotContain("[Error]", run.Output + again.Output);
	}

	// A Parse user already on the device (signed up anonymously on the Parse demo screen) gets the game-service id linked.
	[Fact]
	public void TheSplashLinksTheGameServiceIdToAParseUserAlreadyLoggedIn()
	{
		var demo = new GameRun(scene: "ParseDemo");
		demo.Do("tap ParseDemo/m_loginMethodDropDown", "tap \"ParseDemo/m_loginMethodDropDown/Dropdown List/Item 1: Anonymous\"", "tap ParseDemo/OnSignUpClicked", "wait 0.1");
		var user = (string)demo.Get("Parse.ParseUser.CurrentUser.ObjectId");

		var run = new GameRun(demo.DataDir);
		Assert.Contains("user logged in but not linked. linking...", run.Do("wait 20"));
		Assert.Equal(user, run.Get("Parse.ParseUser.CurrentUser.ObjectId"));
		Assert.Equal("local-player", (string)ParseUser(run.DataDir)["authData"]["gpgames"]["id"]);
	}

	[Fact]
	public void PauseSchedulesTheRemindersAndTheMovieInProgressAndResumeCancelsThem()
	{
		var run = GameRun.Veteran();
		Assert.Contains("[OneSignal] started for app", run.Do("wait 20"));
		MakeMovie(run);
		run.Do("pause");
		Assert.Equal(7, run.Get("LocalNotification.Scheduled.Count"));
		Assert.Equal(86400000L, run.Get("LocalNotification.Scheduled[0].delayMs")); // a day, then 3, 5, 7, 14 and 30 days
		Assert.Equal(2592000000L, run.Get("LocalNotification.Scheduled[5].delayMs"));
		Assert.Equal("Movie finished", run.Get("LocalNotification.Scheduled[6].title"));
		Assert.Equal(300000L, run.Get("LocalNotification.Scheduled[6].delayMs")); // the movie ends in seconds: announced at the 5-minute floor
		Assert.Contains("[1,2,3,4,5,6,7]", run.Saved("Notification/notifId"));
		run.Do("resume");
		Assert.Equal(0, run.Get("LocalNotification.Scheduled.Count"));
	}

	[Fact]
	public void WithNotificationsOffPauseSchedulesNothing()
	{
		var run = GameRun.Veteran("Setting/Notification=False");
		run.Do("wait 20", "pause");
		Assert.Equal(0, run.Get("LocalNotification.Scheduled.Count"));
	}

	// Each pause adds the play time since the last save to the saved play time, which goes up with the cloud save.
	[Fact]
	public void ThePlayTimeSavedAtEachPauseCountsEverySecondOnce()
	{
		var run = GameRun.Veteran();
		run.Do("wait 20", "pause", "resume", "wait 20", "pause");
		Assert.Equal(Convert.ToDouble(run.Get("UnityEngine.Time.time")), double.Parse(run.Saved("player/playTime"), System.Globalization.CultureInfo.InvariantCulture), 0.5);
	}

	[Fact]
	public void AnalyticsGetsStartLoadingProgressionAndResourceEventsAndKeepsTheFirstTimeProgress()
	{
		var run = GameRun.Veteran("player/exp=99");
		var start = run.Do("wait 20");
		foreach (var e in new[] { "design: START_GAME", "design: TUTORIAL:FirstStart", "design: FINISH_LOADING", "design: LOADING_TIME", "design: TUTORIAL:FirstLoading" })
			Assert.Contains("[GameAnalytics] " + e, start);
		Assert.Contains("[AppsFlyer] started", start);
		Assert.Equal("True", run.Saved("Analytics/Progress_FirstStart"));

		MakeMovie(run);
		var claim = run.Do("wait 25", "tap " + Studio + "/finish/finishBtn_finish", "wait 2", "tap LaunchingPresenter/view/claimBtn", "wait 3");
		foreach (var e in new[] { "resource: Source | COIN | 44 | STUDIO | STUDIO0", "progression: Complete | TOTAl_REVENUE | 44", "progression: Complete | DIRECTOR_LEVEL | 2" })
			Assert.Contains("[GameAnalytics] " + e, claim);
		Assert.Contains("\"totalCoin\":44.0", run.Saved("Analytics/TrackProgression"));
		MakeMovie(run);
		var paused = run.Do("pause");
		Assert.Contains("[GameAnalytics] design: COIN:GAIN | 44", paused);
		Assert.Contains("[GameAnalytics] design: MOVIECOUNT | 2", paused);

		var again = new GameRun(run.DataDir).Do("wait 20");
		Assert.Contains("design: START_GAME", again);
		Assert.DoesNotContain("TUTORIAL:FirstStart", again);
	}

	[Fact]
	public void ConsentAtTheSplashMoreGamesInSettingsAndInterstitialsAfterTheirCoolDowns()
	{
		var run = GameRun.Veteran();
		Assert.Contains("[APCP] consent asked", run.Do("wait 20"));
		string Close(string open, string panel) => run.Do("tap TopUIPresenter/primaryView/" + open, "wait 1", "tap " + panel + "/backgroundView/button", "wait 1");
		Assert.DoesNotContain("[APCP] interstitial", Close("encyclopediaBtn", "EncyclopediaPanelPresenter"));
		run.Do("wait 300");
		Assert.Contains("[APCP] interstitial player_profile shown", Close("profileBtn", "ProfilePanelPresenter"));
		Assert.DoesNotContain("[APCP] interstitial", Close("encyclopediaBtn", "EncyclopediaPanelPresenter")); // the next one after 900 s
		Assert.Contains("[APCP] more games shown", run.Do("tap TopUIPresenter/primaryView/settingBtn", "wait 1", "tap SettingPanelPresenter/view/moreGamesBtn"));
	}
}
