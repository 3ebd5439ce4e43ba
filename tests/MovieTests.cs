using System.Text.RegularExpressions;
using Xunit;

// Make a movie, speed it up or skip it, unlock studios 2 and 3: on the studio page, as a player drives it.
public class MovieTests
{
	const string Studios = "SelectStudioPresenter/view/itemViewList/StudioItemView";
	const string Casts = "SelectCastPresenter/view/itemViewList/CastItemView(Clone)";

	// A veteran with three hired talents: a Hollywood Icon, a Movie Star and an Action Star (affinity 3, 3, 3 for Action).
	static GameRun Veteran(params string[] keys) => GameRun.Veteran(new[] {
		"talent/0/G2U_ID=talent_010", "talent/0/name=Ann", "talent/0/level=1", "talent/1/G2U_ID=talent_009", "talent/1/name=Bob",
		"talent/1/level=1", "talent/2/G2U_ID=talent_005", "talent/2/name=Cy", "talent/2/level=1" }.Concat(keys).ToArray());

	static string Item(int studio) => Studios + (studio == 0 ? "" : "[" + studio + "]");

	// Studio page: the studio's make-a-movie button, a genre (0 Action, 1 Drama, 2 Romance), the cast by list position, make.
	static void MakeMovie(GameRun run, int studio, int genre, params int[] cast)
	{
		run.Do("tap " + Item(studio) + "/start/makeAMovieBtn_start", "wait 1", $"tap SelectGenrePresenter/view/itemViewList/GenreItemView(Clone)[{genre}]/chooseBtn", "wait 1");
		foreach (var c in cast) run.Do($"tap {Casts}[{c}]/chooseBtn_available");
		run.Do("tap SelectCastPresenter/view/nextBtn", "wait 1", "tap MakingMoviePresenter/view/nextBtn", "wait 1");
	}

	// The finished movie's Launching pop-up, shown to its end, then claimed.
	static string FinishAndClaim(GameRun run, int studio)
	{
		run.Do("tap " + Item(studio) + "/finish/finishBtn_finish", "wait 10");
		var shown = run.Do("show LaunchingPresenter/view");
		run.Do("tap LaunchingPresenter/view/claimBtn", "wait 2");
		return shown;
	}

	// What a studio card shows: the groups that are on (start, progress, finish, lockedAds) and the studio's number.
	static string Card(GameRun run, int studio)
	{
		var shown = run.Do("show " + Item(studio));
		var groups = Regex.Matches(shown, @"^\S*StudioItemView(?:\[\d\])?/(\w+)/", RegexOptions.Multiline).Select(m => m.Groups[1].Value).Distinct();
		return string.Join(" ", groups) + " " + Regex.Match(shown, @"studioNumber  ""(\d)""").Groups[1].Value;
	}

	static string Status(GameRun run, int studio) => run.Get($"Belvovia.SelectStudioPresenter.Instance.studios[{studio}].status.Value").ToString();
	static double Number(GameRun run, string path) => Convert.ToDouble(run.Get(path));
	static float Progress(GameRun run, int studio) => (float)run.Get($"Belvovia.SelectStudioPresenter.Instance.studios[{studio}].durationProgress.Value");

	// Three talents matching Action (3+3+3 = 9: a masterpiece, x4) for the level's time; the claim pays coins and exp.
	[Fact]
	public void AMovieRunsItsTimeAndTheLaunchingClaimPaysCoinsAndExp()
	{
		var run = Veteran("player/directorLevel=12", "player/totaldirector=12");
		run.Do("wait 20");
		Assert.Equal("start 1", Card(run, 0));
		MakeMovie(run, 0, 0, 0, 1, 2);
		Assert.Equal("PROGRESS", Status(run, 0));
		Assert.Equal("progress 1", Card(run, 0));
		Assert.Equal(20 * MathF.Pow(1.1f, 11), (float)run.Get("Belvovia.SelectStudioPresenter.Instance.studios[0].durationTime.Value"), 2);
		Assert.Equal("Ann", run.Get("Belvovia.SelectStudioPresenter.Instance.studios[0].featuring.Value[0].name.Value"));
		run.Do("wait 50");
		Assert.Equal("PROGRESS", Status(run, 0));
		run.Do("wait 10");
		Assert.Equal("FINISH", Status(run, 0));
		Assert.Equal("finish 1", Card(run, 0));

		var shown = FinishAndClaim(run, 0);
		Assert.Contains("matchMeterTitleTxt  \"Masterpiece! Match 9/10\"", shown);
		Assert.Contains("matchMeterTxt  \"x4\"", shown);
		double income = Number(run, "Belvovia.SelectStudioPresenter.Instance.studios[0].incomeByDirector.Value");
		Assert.Contains($"incomeTotalTxt  \"{Math.Floor(income / 100) / 10:0.0} K\"", shown); // abbreviated, cut to one decimal
		Assert.Equal(income, Number(run, "Belvovia.PlayerPersistence.Instance.coin.Value"), 3);
		Assert.Equal(income, Number(run, "Belvovia.PlayerPersistence.Instance.TotalExp.Value"), 3);
		Assert.Equal("1", run.Saved("player/moviecount"));
		Assert.Equal("1", run.Saved("Achievement/ach_04/CurrentPoint")); // MASTERPIECE
		Assert.Equal("START", Status(run, 0));
		Assert.Equal("0", run.Saved("studio/0/status"));
		Assert.Null(run.Get("Belvovia.TalentTablePresenter.Instance.talents[0].studio.Value"));
		Assert.DoesNotContain("[Error]", run.Output);
	}

	// Rules: a movie needs a talent and takes no more than the unlocked slots; rate-us comes when the movie count is a
	// multiple of World.rateUsMultiplier (5) up to 20; each match tier counts.
	[Fact]
	public void ACastIsNeededAndRateUsComesAtEveryFifthMovieUpToTwenty()
	{
		var run = Veteran("player/moviecount=4", "player/directorLevel=3", "player/totaldirector=3");
		run.Do("wait 20", "tap " + Item(0) + "/start/makeAMovieBtn_start", "wait 1", "tap SelectGenrePresenter/view/itemViewList/GenreItemView(Clone)[2]/chooseBtn", "wait 1");
		run.Do("tap SelectCastPresenter/view/nextBtn", "wait 1");
		Assert.Same(run.Get("Belvovia.SelectCastPresenter.Instance"), run.Get("Belvovia.FSM.Instance.current"));
		run.Do("tap " + Casts + "[0]/chooseBtn_available", "tap " + Casts + "[2]/chooseBtn_available", "tap " + Casts + "[1]/chooseBtn_available");
		Assert.Contains("titleCast  \"Cast 2/2\"", run.Do("show SelectCastPresenter/view/titleCast")); // level 3: two slots, the third pick refused
		run.Do("tap SelectCastPresenter/view/nextBtn", "wait 1", "tap MakingMoviePresenter/view/nextBtn", "wait 30");
		Assert.Contains("\"Spectacular! Match 4/10\"", FinishAndClaim(run, 0)); // Romance: 3 + 1
		Assert.Equal("5", run.Saved("player/moviecount"));
		Assert.Equal("1", run.Saved("Achievement/ach_11/CurrentPoint")); // SPECTACULAR
		Assert.DoesNotContain("(inactive)", run.Do("show RateUsPresenter/view"));

		run = Veteran("player/moviecount=24", "player/directorLevel=3", "player/totaldirector=3");
		run.Do("wait 20");
		MakeMovie(run, 0, 1, 0, 1);
		run.Do("wait 30");
		Assert.Contains("\"Phenomenal! Match 6/10\"", FinishAndClaim(run, 0)); // Drama: 3 + 3
		Assert.Equal("25", run.Saved("player/moviecount"));
		Assert.Equal("1", run.Saved("Achievement/ach_06/CurrentPoint")); // PHENOMENAL
		Assert.Contains("(inactive)", run.Do("show RateUsPresenter/view"));
	}

	// Two studios at once, a studio in production survives a restart (studio 2 open by director level 8).
	[Fact]
	public void TwoStudiosFilmAtOnceAndTheirMoviesSurviveARestart()
	{
		var run = Veteran("player/directorLevel=8", "player/totaldirector=8");
		run.Do("wait 20");
		MakeMovie(run, 0, 0, 0, 1);
		MakeMovie(run, 1, 2, 2);
		Assert.Equal("PROGRESS", Status(run, 0));
		Assert.Equal("PROGRESS", Status(run, 1));
		Assert.Equal("Cy", run.Get("Belvovia.SelectStudioPresenter.Instance.studios[1].featuring.Value[0].name.Value"));

		run = new GameRun(run.DataDir);
		run.Do("wait 20");
		Assert.Equal("PROGRESS", Status(run, 0));
		Assert.Equal("PROGRESS", Status(run, 1));
		Assert.Equal("genre_02", run.Get("Belvovia.SelectStudioPresenter.Instance.studios[1].genre.Value.model.G2U_ID"));
		Assert.Same(run.Get("Belvovia.SelectStudioPresenter.Instance.studios[1]"), run.Get("Belvovia.TalentTablePresenter.Instance.talents[2].studio.Value"));
		run.Do("wait 40");
		Assert.Equal("FINISH", Status(run, 0));
		Assert.Equal("FINISH", Status(run, 1));
		Assert.Contains("\"Phenomenal! Match 6/10\"", FinishAndClaim(run, 0));
		FinishAndClaim(run, 1);
		Assert.Equal("START", Status(run, 1));
		Assert.Equal("2", run.Saved("player/moviecount"));
	}

	// Each tap on the studio page films a second more; the gem skip asks through BuyConfirmation and spends the gems.
	[Fact]
	public void TapsSpeedTheMovieAndTheGemSkipFinishesIt()
	{
		var run = Veteran("player/gem=10");
		run.Do("wait 20");
		MakeMovie(run, 0, 0, 0);
		float before = Progress(run, 0);
		run.Do("tap TapAnywherePresenter/view", "tap TapAnywherePresenter/view", "tap TapAnywherePresenter/view");
		Assert.InRange(Progress(run, 0) - before, 3f, 3.2f);

		Assert.Contains("gemSkipText  \"1\"", run.Do("show " + Item(0) + "/progress/gemSkipText"));
		run.Do("tap " + Item(0) + "/progress/skipGemBtn_progress", "wait 1");
		Assert.Contains("costTxt  \"1\"", run.Do("show BuyConfirmationPresenter/view"));
		run.Do("tap BuyConfirmationPresenter/view/yesBtn", "wait 1");
		Assert.Equal("FINISH", Status(run, 0));
		Assert.Equal(9, Number(run, "Belvovia.PlayerPersistence.Instance.gem.Value"));
		Assert.Equal("1", run.Saved("Achievement/ach_10/CurrentPoint")); // SKIP
	}

	// Rules: no gems, no skip; the director's cut (the bonus car's ad bonus) cuts half the time; the ad skip finishes it.
	[Fact]
	public void WithoutGemsTheSkipIsRefusedWhileTheDirectorsCutAndTheAdSkipShortenTheMovie()
	{
		var run = Veteran("player/directorLevel=12", "player/totaldirector=12");
		run.Do("wait 20");
		MakeMovie(run, 0, 0, 0);
		run.Do("tap " + Item(0) + "/progress/skipGemBtn_progress", "wait 1");
		Assert.Contains("(inactive)", run.Do("show BuyConfirmationPresenter/view"));
		Assert.Equal("PROGRESS", Status(run, 0));

		var bonus = run.Get("Belvovia.Bonus.BonusPresenter.Instance");
		bonus.GetType().GetField("RandomBonus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(bonus, "MovieCut");
		float before = Progress(run, 0), time = (float)run.Get("Belvovia.SelectStudioPresenter.Instance.studios[0].durationTime.Value");
		bonus.GetType().GetMethod("AfterWatchAds").Invoke(bonus, null);
		run.Do("wait 0.5");
		Assert.InRange(Progress(run, 0) - before, time / 2, time / 2 + 1);

		run.Do("tap " + Item(0) + "/progress/skipAdBtn_progress", "wait 2");
		Assert.Contains("WATCH_VIDEO:Skip_Movie:True", run.Output);
		Assert.Equal("FINISH", Status(run, 0));
		Assert.DoesNotContain("[Error]", run.Output);
	}

	// A movie's exp takes the director from level 7 to 8; the level-up pop-up's Okay opens studio 2 for good.
	[Fact]
	public void ReachingDirectorLevelEightOpensStudioTwo()
	{
		var run = Veteran("player/directorLevel=7", "player/totaldirector=7", "player/exp=7500");
		run.Do("wait 20");
		Assert.Equal("LOCKED_ADS", Status(run, 1));
		Assert.Equal("lockedAds 2", Card(run, 1));
		MakeMovie(run, 0, 0, 0);
		run.Do("wait 40");
		FinishAndClaim(run, 0);
		Assert.Contains("Title  \"Studio 2 unlocked\"", run.Do("show DirectorPopUpPresenter/view"));
		run.Do("tap DirectorPopUpPresenter/view/Okay", "wait 2");
		Assert.Equal("START", Status(run, 1));
		Assert.Equal("True", run.Saved("studio/unlockStudio2permanent"));
	}

	// A locked studio's ad (WatchAds pop-up) opens it for one movie; after the claim it is locked again.
	[Fact]
	public void AnAdOpensALockedStudioForOneMovie()
	{
		var run = Veteran();
		run.Do("wait 20", "tap " + Item(1) + "/lockedAds/unlockBtn_lockedAds", "wait 1");
		Assert.Contains("titleText  \"Sponsored studio\"", run.Do("show WatchAdsPresenter/view"));
		run.Do("tap WatchAdsPresenter/view/yesBtn", "wait 2");
		Assert.Contains("WATCH_VIDEO:Studio_Unlock:True", run.Output);
		Assert.Equal("START", Status(run, 1));
		MakeMovie(run, 1, 0, 0);
		run.Do("wait 20");
		FinishAndClaim(run, 1);
		Assert.Equal("LOCKED_ADS", Status(run, 1));
		Assert.Equal("False", run.Saved("studio/unlockStudio2"));
	}

	// Studio 2 costs Database.Studio[0].coinPrice (10 K coins), studio 3 [1].gemPrice (200 gems, asked first);
	// short of coins is refused; a bought studio stays open after a restart.
	[Fact]
	public void BuyingAStudioIsRefusedWhenShortAndLastsAfterARestart()
	{
		var run = Veteran("player/coin=9999", "player/gem=200");
		run.Do("wait 20", "tap " + Item(1) + "/lockedAds/unlockPermanent", "wait 1");
		Assert.Equal("LOCKED_ADS", Status(run, 1));
		Assert.Equal(9999, Number(run, "Belvovia.PlayerPersistence.Instance.coin.Value"));

		run.Do("tap " + Item(2) + "/lockedAds/unlockPermanent", "wait 1");
		Assert.Contains("costTxt  \"200\"", run.Do("show BuyConfirmationPresenter/view"));
		run.Do("tap BuyConfirmationPresenter/view/yesBtn", "wait 1");
		Assert.Equal("START", Status(run, 2));
		Assert.Equal(0, Number(run, "Belvovia.PlayerPersistence.Instance.gem.Value"));

		run = new GameRun(run.DataDir);
		run.Do("wait 20");
		Assert.Equal("START", Status(run, 2));
		Assert.Equal("LOCKED_ADS", Status(run, 1));
	}
}
