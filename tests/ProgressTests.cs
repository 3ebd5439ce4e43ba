using System.Globalization;
using Xunit;

// Trophies, prominence, director levels, achievements, compensation: a veteran past the tutorials.
public class ProgressTests
{
	const string P = "Belvovia.PlayerPersistence.Instance.";
	const string Table = "TrophyTablePresenter/view/";
	const string Achievements = "AchievementPresenter/view/itemViewList/AchievementItemView(Clone)";

	static double Num(GameRun run, string path) => Convert.ToDouble(run.Get(path), CultureInfo.InvariantCulture);

	// Morning News on air: 25 coins (and exp) every 5 seconds.
	static readonly string[] OnAir = { "show/show_01/durationProgress=0", "show/show_01/level=1", "show/show_01/status=1" };

	static readonly string[] AtTrophyHouse = { "player/directorLevel=12", "player/totaldirector=12", "player/goldentTicket=30", "player/gem=100", "player/starpoint=0" };

	// Owns one of every trophy, so that whichever is drawn, its perk grows.
	[Fact]
	public void TrophyExchangeSwipedAndConfirmedCountsTheTrophyAndSurvivesARestart()
	{
		var run = GameRun.Veteran(AtTrophyHouse.Concat(Enumerable.Range(0, 6).Select(i => $"trophy/trophy_0{i}=1")).ToArray());
		run.Do("wait 20", "tap PageSelectionView/Trophy", "wait 3");
		Assert.Contains("(inactive)", run.Do("show Trophy/animView"));
		run.Do("tap " + Table + "BuyBtn", "wait 1");
		Assert.Equal(20, Num(run, P + "goldenTicket.Value"));
		var id = run.Saved("temp/trophy");
		Assert.DoesNotContain("(inactive)", run.Do("show Trophy/animView"));

		run.Do("swipe Trophy/animView/SwipeBtn", "wait 8");
		Assert.Equal("TrophyPopUpPresenter", run.Current);
		Assert.Contains((string)run.Get("Belvovia.TrophyTablePresenter.Instance.trophy.modelTemp.itemName"), run.Do("show TrophyPopUpPresenter/view/AwardTxt"));
		run.Do("tap TrophyPopUpPresenter/view/Confirm", "wait 3");
		Assert.Equal("TrophyTablePresenter", run.Current);
		Assert.Equal("2", run.Saved("trophy/" + id));
		Assert.Equal("7", run.Saved("player/trophycount"));
		Assert.Equal("15", run.Saved("trophy/cost"));
		Assert.Equal(10, Num(run, P + "starPoint.Value"));
		var first = (double)run.Get("Belvovia.Database.Trophies[" + id[^1] + "].perkAmount");
		var grown = 2 * first - 1 + 0.05;
		Assert.Equal(grown, (double)run.Get("Belvovia.TrophyTablePresenter.Instance.trophy.currentModel.perkAmount"), 6);

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.Equal(10, Num(again, P + "starPoint.Value"));
		Assert.Equal(15, Num(again, "Belvovia.TrophyTablePresenter.Instance.costAmount"));
		Assert.Equal(grown, (double)again.Get("Belvovia.PerkPersistence.SavedTrophy[" + id[^1] + "].perkAmount"), 6);
	}

	[Fact]
	public void RerollDrawsAgainForGemsAndTheExchangeNeedsTickets()
	{
		var run = GameRun.Veteran("player/directorLevel=12", "player/totaldirector=12", "player/goldentTicket=15", "player/gem=25");
		run.Do("wait 20", "tap PageSelectionView/Trophy", "wait 3", "tap " + Table + "BuyBtn", "wait 1", "swipe Trophy/animView/SwipeBtn", "wait 8");
		var perk = (double)run.Get("Belvovia.Database.Trophies[" + run.Saved("temp/trophy")[^1] + "].perkAmount");
		Assert.Contains($"+{Math.Round((perk - 1) * 100)}% ", run.Do("show TrophyPopUpPresenter/view/InfoTxt")); // +10%, +15%, +20%: no floating-point digits
		run.Do("tap TrophyPopUpPresenter/view/Reroll", "wait 1");
		Assert.Equal(5, Num(run, P + "gem.Value"));
		Assert.DoesNotContain("(inactive)", run.Do("show Trophy/animView"));
		run.Do("swipe Trophy/animView/SwipeBtn", "wait 8");
		Assert.Equal("TrophyPopUpPresenter", run.Current);

		run.Do("tap TrophyPopUpPresenter/view/Confirm", "wait 3");
		Assert.Contains("BuyBtn  [button off]", run.Do("show " + Table + "BuyBtn"));
		run.Do("tap " + Table + "BuyBtn", "wait 1");
		Assert.Equal(5, Num(run, P + "goldenTicket.Value"));
		Assert.Null(run.Saved("temp/trophy"));
	}

	[Fact]
	public void AnExchangeLeftBeforeTheSwipeIsAwardedAtTheNextStart()
	{
		var run = GameRun.Veteran(AtTrophyHouse);
		run.Do("wait 20", "tap PageSelectionView/Trophy", "wait 3", "tap " + Table + "BuyBtn", "wait 1");
		var id = run.Saved("temp/trophy");

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.Equal("1", again.Saved("trophy/" + id));
		Assert.Equal("1", again.Saved("player/trophycount"));
		Assert.Equal("15", again.Saved("trophy/cost"));
		Assert.Equal(10, Num(again, P + "starPoint.Value"));
		Assert.Null(again.Saved("temp/trophy"));
		Assert.Null(again.Saved("temp/star"));
		Assert.Equal(1, again.Get("Belvovia.PerkPersistence.SavedTrophy.Count"));
	}

	[Fact]
	public void ProminenceResetsTheCareerKeepsTheCollectionAndPaysCoinsAndTickets()
	{
		var run = GameRun.Veteran(AtTrophyHouse.Concat(OnAir).Concat(new[] { "player/coin=99999", "player/exp=500", "player/starpoint=7", "trophy/trophy_00=1",
			"research/booster_01=1", "talent/0/G2U_ID=talent_000", "talent/0/name=Ann", "talent/0/level=5", "talent/1/G2U_ID=talent_001", "talent/1/name=Bob", "talent/1/level=3" }).ToArray());
		run.Do("wait 20");
		Assert.Equal(3, run.Get("Belvovia.TalentTablePresenter.Instance.talents.Count"));
		run.Do("tap PageSelectionView/Trophy", "wait 3", "tap " + Table + "prestigeBtn", "wait 2", "tap PrestigePresenter/view/prestigeBtn", "wait 20");
		Assert.Equal("PrestigePopUpPresenter", run.Current);
		Assert.Equal(1, run.Get(P + "directorLevel.Value"));
		Assert.Equal(0, Num(run, P + "exp.Value"));
		Assert.Equal(0, Num(run, P + "coin.Value"));
		Assert.Equal(2, run.Get("Belvovia.TalentTablePresenter.Instance.talents.Count"));
		Assert.Equal("1", run.Saved("talent/0/level"));
		Assert.Null(run.Saved("talent/1/G2U_ID"));
		Assert.Null(run.Saved("show/show_01/durationProgress"));
		Assert.Equal("1", run.Saved("Achievement/ach_07/CurrentPoint"));

		run.Do("tap PrestigePopUpPresenter/view/claimBtn", "wait 3");
		Assert.Equal(1000, Num(run, P + "coin.Value"));
		Assert.Equal(30 + 12 * 1.5, Num(run, P + "goldenTicket.Value"));
		Assert.Equal(100, Num(run, P + "gem.Value"));
		Assert.Equal(7, Num(run, P + "starPoint.Value"));
		Assert.Equal("1", run.Saved("trophy/trophy_00"));
		Assert.Equal("1", run.Saved("research/booster_01"));
		Assert.Equal("12", run.Saved("player/totaldirector"));
		Assert.NotNull(run.Saved("director/unlockTrophy"));
		Assert.Contains("ALL_INCOME", ((System.Collections.IEnumerable)run.Get("Belvovia.PerkPersistence.SavedPerk")).Cast<object>()
			.Select(p => p.GetType().GetField("type").GetValue(p).ToString()));
		Assert.Contains("prestigeBtn  [button off]", run.Do("show " + Table + "prestigeBtn"));
	}

	[Fact]
	public void ShowIncomeLevelsTheDirectorUpAndTheLevelsUnlockStaysAfterARestart()
	{
		var run = GameRun.Veteran(OnAir.Concat(new[] { "player/directorLevel=5", "player/totaldirector=5", "player/exp=3830", "player/starpoint=0" }).ToArray());
		run.Do("wait 30");
		Assert.Equal(6, run.Get(P + "directorLevel.Value"));
		Assert.Equal(1000 * Math.Pow(1.4, 5), Num(run, P + "currentTotalExp.Value"), 6);
		Assert.Contains("\"6\"", run.Do("show DirectorPopUpPresenter/view/Level"));
		Assert.Contains("Store unlocked", run.Do("show DirectorPopUpPresenter/view/Title"));
		var bar = run.Do("show DirectorPopUpPresenter/view"); // the level bar: levels 4, 5, 6 (rows 2-4 of the table)
		Assert.Contains("Icon/levelAnim  \"4\"", bar);
		Assert.Contains("Icon[2]/levelAnim  \"6\"", bar);
		Assert.Equal("6", run.Saved("Achievement/ach_02/CurrentPoint"));

		run.Do("tap DirectorPopUpPresenter/view/Okay", "wait 2");
		Assert.Equal(5, Num(run, P + "starPoint.Value"));
		Assert.NotNull(run.Saved("director/unlockStore"));
		run.Do("tap PageSelectionView/Store", "wait 3");
		Assert.Equal("StoreTablePresenter", run.Current);

		var again = new GameRun(run.DataDir);
		again.Do("wait 20", "tap PageSelectionView/Store", "wait 3");
		Assert.Equal(6, again.Get(P + "directorLevel.Value"));
		Assert.Equal(5, Num(again, P + "starPoint.Value"));
		Assert.Equal("StoreTablePresenter", again.Current);
	}

	// Quit while the level-7 pop-up (20 gems) is still open: the reward waits in temp/gem for the next start.
	[Fact]
	public void ALevelRewardLeftOnThePopUpIsPaidAtTheNextStart()
	{
		var run = GameRun.Veteran(OnAir.Concat(new[] { "player/directorLevel=6", "player/totaldirector=6", "player/exp=5370", "player/gem=0" }).ToArray());
		run.Do("wait 30");
		Assert.Equal(7, run.Get(P + "directorLevel.Value"));
		Assert.Equal("20", run.Saved("temp/gem"));

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.Equal(20, Num(again, P + "gem.Value"));
		Assert.Null(again.Saved("temp/gem"));
		Assert.Equal(7, again.Get(P + "directorLevel.Value"));
	}

	// Back after three hours: the offline coins take the revenue past two of Tycoon's requirements (1000, 100000) at once.
	// Career Ladder, complete, shows its complete mark instead of its progress.
	[Fact]
	public void OfflineRevenuePassingTwoRequirementsOffersBothRewardsAndNoMore()
	{
		var run = GameRun.Veteran("player/directorLevel=5", "player/totaldirector=5", "player/gem=0", "player/revenue=500", "Achievement/ach_08/CurrentPoint=500",
			"Achievement/ach_02/Complete=True", "Achievement/ach_02/RequirementKey=5",
			"show/show_01/durationProgress=0", "show/show_01/level=3", "show/show_01/status=1",
			"player/lastlogin=" + DateTime.UtcNow.AddHours(-3).ToString(CultureInfo.InvariantCulture));
		run.Do("wait 20", "tap CircleOfflinePresenter/view/ClaimButton", "wait 2", "tap OfflineCoinPresenter/view/ClaimButton", "wait 20");
		run.Do("tap TopUIPresenter/primaryView/profileBtn", "wait 2", "tap ProfilePanelPresenter/view/achievementButton", "wait 2");
		Assert.Contains("achievement_revenue_2", run.Output);
		Assert.DoesNotContain("achievement_revenue_3", run.Output);
		Assert.DoesNotContain("(inactive)", run.Do($"show {Achievements}[2]/complete"));
		Assert.Contains("(inactive)", run.Do($"show {Achievements}[2]/progress"));
		Assert.Contains("(inactive)", run.Do($"show {Achievements}[8]/complete"));

		run.Do($"tap {Achievements}[8]/ClaimBtn", "wait 4");
		Assert.Equal(5, Num(run, P + "gem.Value"));
		Assert.Contains("ClaimBtn  [button]", run.Do($"show {Achievements}[8]/ClaimBtn"));
		run.Do($"tap {Achievements}[8]/ClaimBtn", "wait 4");
		Assert.Equal(15, Num(run, P + "gem.Value"));
		Assert.Contains("ClaimBtn  [button off]", run.Do($"show {Achievements}[8]/ClaimBtn"));
		Assert.Equal("False", run.Saved("Achievement/ach_08/Requirement1"));
		Assert.Null(run.Saved("Achievement/ach_08/Requirement2"));
	}

	// An old un-versioned save: 150 gems and a mentor, read straight from the data folder's root.
	[Fact]
	public void LegacyGemsAndMentorComeBackOnceAtTheCompensationLevel()
	{
		var dir = GameRun.Seed(GameRun.PastTutorials.Concat(OnAir).Concat(new[] { "player/directorLevel=4", "player/totaldirector=4", "player/exp=2600", "player/gem=3" }).ToArray());
		Directory.CreateDirectory(Path.Combine(dir, "player"));
		Directory.CreateDirectory(Path.Combine(dir, "Mentor", "0"));
		File.WriteAllText(Path.Combine(dir, "player", "totalgem"), "{\"type\":\"System.Double\",\"value\":150}");
		File.WriteAllText(Path.Combine(dir, "Mentor", "0", "id"), "{\"type\":\"System.String\",\"value\":\"mentor_00\"}");
		var run = new GameRun(dir);
		Assert.Contains("level 5", run.Do("wait 16", "show SplashScreenManager/DataWipeNotificationMenu/infoTxt"));
		run.Do("tap SplashScreenManager/DataWipeNotificationMenu/okBtn", "wait 3");
		Assert.NotNull(run.Saved("compensate/warning"));
		Assert.Equal("150", run.Saved("compensate/tempGem"));
		Assert.Contains("(inactive)", run.Do("show CompensationPopupPresenter/view"));

		run.Do("wait 40");
		Assert.Equal(5, run.Get(P + "directorLevel.Value"));
		Assert.Equal(153, Num(run, P + "gem.Value"));
		Assert.Equal("mentor_00", run.Saved("Mentor/0/id"));
		Assert.NotNull(run.Saved("compensate/finish"));
		Assert.Equal("CompensationPopupPresenter", run.Current);
		Assert.Contains("150 gems", run.Do("show CompensationPopupPresenter/view/gemNumber"));
		run.Do("tap CompensationPopupPresenter/view/OkayButton", "wait 1");
		Assert.NotEqual("CompensationPopupPresenter", run.Current);

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.Contains("Step GoToGame", again.Output);
		Assert.Equal(153, Num(again, P + "gem.Value"));
		Assert.NotEqual("CompensationPopupPresenter", again.Current);
	}
}
