using System.Globalization;
using Xunit;

// The TV show building, offline coins: a veteran with the TV Show page unlocked.
public class ShowTests
{
	const string Item = "TVShowTablePresenter/view/tvShowList/itemViewList/ShowItemView(Clone)";
	const string Show = "Belvovia.TVShowTablePresenter.Instance.shows";

	static GameRun Veteran(params string[] keys) =>
		GameRun.Veteran(new[] { "director/unlockTV Show", "player/directorLevel=5" }.Concat(keys).ToArray());

	// Morning News (5 coins a second a level) unlocked at level 10, its first milestone; the last login some time ago.
	static string[] AtMilestone(double hoursAgo) => new[] { "show/show_01/durationProgress=0", "show/show_01/level=10", "show/show_01/status=1",
		"player/lastlogin=" + DateTime.UtcNow.AddHours(-hoursAgo).ToString(CultureInfo.InvariantCulture) };

	static double Num(GameRun run, string path) => Convert.ToDouble(run.Get(path));

	[Fact]
	public void UnlockUpgradeEarnAndNextSeasonSurviveARestart()
	{
		var run = Veteran("player/coin=100000");
		run.Do("wait 20", "tap \"PageSelectionView/TV Show\"", "wait 1", $"tap {Item}/locked/unlockBtn_locked", "wait 0.5");
		Assert.Equal("UNLOCKED", run.Get(Show + "[0].status.Value").ToString());
		Assert.Equal(99500, Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value"));

		run.Do($"hold {Item}/unlocked/upgradeBtn_unlocked 3");
		Assert.Equal(10, run.Get(Show + "[0].level.Value"));
		Assert.Equal(true, run.Get(Show + "[0].isEvolvable.Value"));
		double coin = Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value"), exp = Num(run, "Belvovia.PlayerPersistence.Instance.TotalExp.Value");
		run.Do("wait 5");
		Assert.Equal(coin + 250, Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value"));
		Assert.Equal(exp + 250, Num(run, "Belvovia.PlayerPersistence.Instance.TotalExp.Value"));

		coin = Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value");
		run.Do($"tap {Item}/unlocked/nextSeasonBtn_unlocked", "wait 0.5");
		Assert.Equal("EVOLVING", run.Get(Show + "[0].status.Value").ToString());
		Assert.Equal(coin - 7765, Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value"));
		run.Do("wait 61");
		Assert.Equal("FINISHEVOLVING", run.Get(Show + "[0].status.Value").ToString());
		run.Do($"tap {Item}/launching/finishBtn", "wait 1");
		Assert.Equal(2, run.Get(Show + "[0].season.Value"));
		Assert.Equal("2", run.Saved("show/show_01/season"));
		Assert.Equal("1", run.Saved("Achievement/ach_09/CurrentPoint"));
		Assert.Contains("+TV SHOW INCOME", run.Do($"show {Item}/unlockPerkText"));
		Assert.Equal(1, run.Get(Show + "[0].perkModel.Count"));

		run.Do($"tap {Item}[1]/locked/unlockBtn_locked", "wait 1.5", $"tap {Item}/unlocked/toProfileBtn_unlocked", "wait 0.5");
		Assert.Equal("UNLOCKED", run.Get(Show + "[1].status.Value").ToString());
		Assert.Equal("TVShowProfilePresenter", run.Current);
		Assert.Contains("\"Season 2\"", run.Do("show TVShowProfilePresenter/view/seasonTxt"));

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.Equal(10, again.Get(Show + "[0].level.Value"));
		Assert.Equal(2, again.Get(Show + "[0].season.Value"));
		Assert.Equal(1, again.Get(Show + "[0].milestone"));
		Assert.Equal(1, again.Get(Show + "[0].perkModel.Count"));
		Assert.Equal("UNLOCKED", again.Get(Show + "[1].status.Value").ToString());
		Assert.Equal(3, again.Get(Show + ".Count"));
		Assert.DoesNotContain("[Error]", run.Output + again.Output);
	}

	[Fact]
	public void UnlockIsRefusedWhenShortOfCoins()
	{
		var run = Veteran("player/coin=400");
		run.Do("wait 20", "tap \"PageSelectionView/TV Show\"", "wait 1", $"tap {Item}/locked/unlockBtn_locked", "wait 1");
		Assert.Equal("LOCKED", run.Get(Show + "[0].status.Value").ToString());
		Assert.Equal(400, Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value"));
		Assert.Null(run.Saved("show/show_01/level"));
	}

	[Fact]
	public void TheSeasonWaitIsSkippedByGemsOrByAnAd()
	{
		var run = Veteran("player/coin=100000", "player/gem=5", "show/show_01/durationProgress=0", "show/show_01/level=10", "show/show_01/status=1",
			"show/show_02/durationProgress=0", "show/show_02/level=10", "show/show_02/status=1");
		run.Do("wait 20", "tap \"PageSelectionView/TV Show\"", "wait 1", $"tap {Item}/unlocked/nextSeasonBtn_unlocked", $"tap {Item}[1]/unlocked/nextSeasonBtn_unlocked", "wait 1");
		run.Do($"tap {Item}/progress/skipGemBtn", "wait 0.5", "tap BuyConfirmationPresenter/view/yesBtn", "wait 0.5");
		Assert.Equal("FINISHEVOLVING", run.Get(Show + "[0].status.Value").ToString());
		Assert.Equal(4, Num(run, "Belvovia.PlayerPersistence.Instance.gem.Value"));
		run.Do($"tap {Item}[1]/progress/skipAdsBtn", "wait 3");
		Assert.Equal("FINISHEVOLVING", run.Get(Show + "[1].status.Value").ToString());
	}

	[Fact]
	public void OfflineIncomeOpensFromTheCircleAndIsClaimedOnce()
	{
		var run = Veteran(AtMilestone(1).Append("player/coin=1000").ToArray());
		run.Do("wait 20");
		double income = Num(run, "Belvovia.PlayerPersistence.Instance.offlineIncome.Value");
		Assert.InRange(income, 50 * 3600, 50 * 3660);
		run.Do("tap CircleOfflinePresenter/view/ClaimButton", "wait 0.5");
		Assert.Equal("OfflineCoinPresenter", run.Current);
		double coin = Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value"), exp = Num(run, "Belvovia.PlayerPersistence.Instance.TotalExp.Value");
		run.Do("tap OfflineCoinPresenter/view/ClaimButton", "wait 0.5");
		Assert.Equal(coin + income, Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value"));
		Assert.Equal(exp + income, Num(run, "Belvovia.PlayerPersistence.Instance.TotalExp.Value"));
		Assert.Equal(0, Num(run, "Belvovia.PlayerPersistence.Instance.offlineIncome.Value"));

		run.Do("pause", "wait 1", "resume", "wait 2");
		Assert.Equal(0, Num(run, "Belvovia.PlayerPersistence.Instance.offlineIncome.Value"));
		Assert.Contains("CircleOfflinePresenter/view  (inactive)", run.Do("show CircleOfflinePresenter/view"));
	}

	[Fact]
	public void OfflineIncomeIsCappedCreditedOnPauseAndCountedAgainOnResume()
	{
		var run = Veteran(AtMilestone(5).Append("player/coin=1000").ToArray());
		run.Do("wait 20");
		Assert.Equal(50 * 7200, Num(run, "Belvovia.PlayerPersistence.Instance.offlineIncome.Value"));
		double coin = Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value");
		run.Do("pause");
		Assert.InRange(Num(run, "Belvovia.PlayerPersistence.Instance.coin.Value") - coin, 50 * 7200, 50 * 7200 + 250); // plus a collect, maybe
		Assert.Equal(0, Num(run, "Belvovia.PlayerPersistence.Instance.offlineIncome.Value"));

		File.WriteAllText(Path.Combine(run.DataDir, "Ver_1", "player", "lastlogin"), new Newtonsoft.Json.Linq.JObject { ["type"] = "System.String",
			["value"] = DateTime.UtcNow.AddHours(-1).ToString(CultureInfo.InvariantCulture) }.ToString());
		run.Do("resume", "wait 2");
		Assert.InRange(Num(run, "Belvovia.PlayerPersistence.Instance.offlineIncome.Value"), 50 * 3600, 50 * 3660);
	}
}
