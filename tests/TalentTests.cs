using Xunit;

// Hire, train stats, evolve/train at a milestone, profile rename and rebirth: the Academy of a veteran
// player (director level 13: the Academy is open, five slots) driven through its page; a training's time and a TV show's
// offline coins across a pause and a restart.
public class TalentTests
{
	const string Talents = "Belvovia.TalentTablePresenter.Instance.talents";

	static string Item(int n) => "TalentTablePresenter/view/itemViewList/TalentItemView(Clone)" + (n > 0 ? $"[{n}]" : "");

	// A saved talent in slot n, as the game saves one.
	static string[] Talent(int n, string model, int phy = 0, int milestone = 0) =>
		new[] { $"talent/{n}/G2U_ID={model}", $"talent/{n}/name=Talent {n}", $"talent/{n}/phy={phy}", $"talent/{n}/milestone={milestone}", $"talent/openedTalent/{model}" };

	static GameRun Academy(params string[] keys)
	{
		var run = GameRun.Veteran(new[] { "player/directorLevel=13", "player/totaldirector=13" }.Concat(keys).ToArray());
		run.Do("wait 20", "tap PageSelectionView/Academy", "wait 1");
		Assert.Equal("TalentTablePresenter", run.Current);
		return run;
	}

	static string Get(GameRun run, string path) => run.Get(path)?.ToString();

	// A talent training at milestone 3 (600 s) and Morning News on air (level 10: 50 coins a second).
	static readonly string[] Training = Talent(0, "talent_001", 74, 3).Concat(new[] { "talent/0/talentstatus=2",
		"director/unlockTV Show", "show/show_01/durationProgress=0", "show/show_01/level=10", "show/show_01/status=1" }).ToArray();

	static double Left(GameRun run) => Convert.ToDouble(run.Get(Talents + "[0].durationTime.Value")) - Convert.ToDouble(run.Get(Talents + "[0].durationProgress.Value"));

	static double Offline(GameRun run) => (double)run.Get("Belvovia.PlayerPersistence.Instance.offlineIncome.Value");

	static double Coins(GameRun run) => (double)run.Get("Belvovia.PlayerPersistence.Instance.coin.Value");

	[Fact]
	public void HiringTakesTheNextEmptySlotForItsCostAndTheTalentIsBackAfterARestart()
	{
		var run = Academy("player/coin=5000");
		Assert.Contains("hireCostTxt_empty  \"100\"", run.Do("show " + Item(1)));
		run.Do($"tap {Item(1)}/empty/hireBtn_empty", "wait 1");
		Assert.Equal(4900, Coins(run));
		Assert.Equal("HIRED", Get(run, Talents + "[1].status.Value"));
		Assert.Equal("ACADEMY", Get(run, Talents + "[1].character.spot.buildingType"));
		Assert.Equal("talent_000", run.Saved("talent/1/G2U_ID"));
		Assert.Contains("hireCostTxt_empty  \"1.00 K\"", run.Do("show " + Item(2)));
		var name = Get(run, Talents + "[1].name.Value");

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.Equal(3, again.Get(Talents + ".Count"));
		Assert.Equal("HIRED", Get(again, Talents + "[1].status.Value"));
		Assert.Equal(name, Get(again, Talents + "[1].name.Value"));
		Assert.Equal("EMPTY", Get(again, Talents + "[2].status.Value"));
	}

	[Fact]
	public void AFullAcademyHasNoSlotUntilAnAcademySlotUnlockAndHiringIsRefusedShortOfCoins()
	{
		var run = Academy(Enumerable.Range(0, 5).SelectMany(n => Talent(n, "talent_000")).Append("player/coin=999999").ToArray());
		Assert.Equal(5, run.Get(Talents + ".Count"));
		Assert.Contains("LvlReq  \"14\"", run.Do("show TalentTablePresenter/view/LvlReq"));

		foreach (var key in new[] { "player/directorLevel", "player/totaldirector" })
			File.WriteAllText(Path.Combine(run.DataDir, "Ver_1", key), "{\"type\":\"System.String\",\"value\":\"14\"}");
		var again = new GameRun(run.DataDir);
		again.Do("wait 20", "tap PageSelectionView/Academy", "wait 1");
		Assert.Equal(6, again.Get("Belvovia.PlayerPersistence.Instance.maxTalent"));
		Assert.Equal("EMPTY", Get(again, Talents + "[5].status.Value"));
		Assert.Contains("hireBtn_empty  [button off]", again.Do("show " + Item(5)));
		again.Do($"tap {Item(5)}/empty/hireBtn_empty", "wait 1");
		Assert.Equal(999999, Coins(again));
		Assert.Equal("EMPTY", Get(again, Talents + "[5].status.Value"));
	}

	[Fact]
	public void HoldingAStatButtonLevelsItUpRepeatedlyAtTheComputedPriceWhileTheCoinsLast()
	{
		var run = Academy("player/coin=90");
		run.Do($"tap {Item(0)}/hiredButtons/charismaBtn_hired", $"tap {Item(0)}/hiredButtons/actingBtn_hired", $"hold {Item(0)}/hiredButtons/physicalBtn_hired 2");
		// price at level L: TVShow[0].baseUpgradePrice 5 x priceMultiplier 1.15^L (first talent: yield factor 1, no perks)
		Func<int, double> price = level => Math.Round(5 * Math.Pow(1.15, level));
		Assert.Equal(1, run.Get(Talents + "[0].charisma.Value"));
		Assert.Equal(1, run.Get(Talents + "[0].acting.Value"));
		Assert.Equal(6, run.Get(Talents + "[0].physical.Value")); // stops when the coins no longer pay the next level
		Assert.Equal(90 - Enumerable.Range(1, 8).Sum(price), Coins(run));
		Assert.True(Coins(run) < price(9));
		Assert.Contains("physicalBtn_hired  [button off]", run.Do($"show {Item(0)}/hiredButtons"));
		Assert.Equal(9.0, run.Get(Talents + "[0].income.Value"));
		Assert.Equal("6", run.Saved("talent/0/phy"));
		Assert.Equal("9", run.Saved("talent/0/level"));
		Assert.Equal("9", run.Saved("talent/highlevel"));
	}

	[Fact]
	public void AnEvolveMilestonePaysWaitsAndEvolvesIntoTheNextTalentWithTheEvolvePopUp()
	{
		var run = Academy("player/coin=1000", "talent/0/G2U_ID=talent_000", "talent/0/name=Ann", "talent/0/phy=9");
		Assert.Contains("evolveButtonTxt  \"Evolve\"", run.Do($"show {Item(0)}/evolveButtons"));
		run.Do($"tap {Item(0)}/evolveButtons/evolveBtn_evolve", "wait 1");
		Assert.Equal(900, Coins(run)); // upgrade price at level 10 (20) x World.evoCostMultiplier 5
		Assert.Equal("EVOLVING", Get(run, Talents + "[0].status.Value"));
		run.Do("wait 9.5");
		Assert.Equal("FINISHEVOLVING", Get(run, Talents + "[0].status.Value"));
		run.Do($"tap {Item(0)}/Launching/finishEvolve", "wait 1.5");
		Assert.Equal("Belvovia.PopUp.EvolvePresenter", run.Get("Belvovia.FSM.Instance.current").GetType().FullName);
		Assert.Equal(1, run.Get(Talents + "[0].tier.Value"));
		Assert.Equal("talent_001", Get(run, Talents + "[0].model.G2U_ID")); // physical 9 meets the Stunt Double's 5
		Assert.Equal(30.0, run.Get(Talents + "[0].income.Value")); // level 10 x tier multiplier 3
		Assert.Equal("True", run.Saved("talent/openedTalent/talent_001"));
		Assert.Equal("1", run.Saved("talent/notiftalent_001")); // marked new in the encyclopedia
		Assert.Contains("starRewardTxts  \"+5\"", run.Do("show EvolvePresenter[1]/view"));
		Assert.Equal("1", run.Saved("Achievement/ach_01/CurrentPoint"));
		Assert.Equal("1", run.Saved("Achievement/ach_05/CurrentPoint"));
		run.Do("tap EvolvePresenter[1]/view/okBtn", "wait 2");
		Assert.Equal("TalentTablePresenter", run.Current);
		Assert.Equal("5", run.Saved("player/starpoint"));
		Assert.Equal("talent_001", run.Saved("talent/0/G2U_ID"));
		Assert.Equal("1", run.Saved("talent/0/milestone"));
	}

	[Fact]
	public void TrainingIsHelpedByTapsWithFingerOfTimeSkippedByGemsOrAnAdAndAddsAPerk()
	{
		var run = Academy(Talent(0, "talent_001", 24, 1).Concat(Talent(1, "talent_001", 24, 1))
			.Concat(new[] { "player/coin=100000", "player/gem=1", "store/fingeroftime" }).ToArray());
		Assert.Equal(75.0, run.Get(Talents + "[0].income.Value")); // level 25 x tier 1 multiplier 3
		run.Do($"tap {Item(0)}/evolveButtons/evolveBtn_evolve", $"tap {Item(1)}/evolveButtons/evolveBtn_evolve", "tap TapAnywherePresenter/view", "tap TapAnywherePresenter/view");
		Assert.Equal(60f, run.Get(Talents + "[0].durationTime.Value"));
		Assert.Equal(2f, run.Get(Talents + "[0].durationProgress.Value"));

		run.Do($"tap {Item(0)}/Evolving/skipGem", "tap BuyConfirmationPresenter/view/yesBtn", "wait 0.5");
		Assert.Equal(0.0, run.Get("Belvovia.PlayerPersistence.Instance.gem.Value"));
		Assert.Equal("FINISHEVOLVING", Get(run, Talents + "[0].status.Value"));
		Assert.Contains("skipGem  [button off]", run.Do($"show {Item(1)}/Evolving"));
		run.Do($"tap {Item(1)}/Evolving/skipAds", "wait 2");
		Assert.Equal("FINISHEVOLVING", Get(run, Talents + "[1].status.Value"));

		run.Do($"tap {Item(0)}/Launching/finishEvolve", $"tap {Item(1)}/Launching/finishEvolve", "wait 1");
		Assert.Equal(112.5, run.Get(Talents + "[0].income.Value")); // the milestone's TALENT_YIELD perk x1.5
		Assert.Equal(1, run.Get(Talents + "[0].tier.Value"));
		Assert.Equal("2", run.Saved("talent/1/milestone"));
		Assert.Equal("2", run.Saved("Achievement/ach_14/CurrentPoint"));
	}

	[Fact]
	public void TheProfileRenamesTheTalentAndRebirthResetsItForTheRebirthStars()
	{
		var run = Academy(Talent(0, "talent_009", 999, 9).Append("player/starpoint=7").ToArray());
		run.Do($"tap {Item(0)}/toProfileBtn_hired");
		Assert.Equal("TalentProfilePresenter", run.Current);
		run.Do("type TalentProfilePresenter/view/nameInput Bob");
		Assert.Equal("Bob", run.Saved("talent/0/name"));
		run.Do("type TalentProfilePresenter/view/nameInput");
		Assert.Equal("Bob", Get(run, Talents + "[0].name.Value"));
		Assert.Contains("[input \"Bob\"]", run.Do("show TalentProfilePresenter/view/nameInput"));

		run.Do("tap TalentProfilePresenter/view/rebirthBtn");
		Assert.Equal("RebirthPopUpPresenter", run.Current);
		run.Do("tap RebirthPopUpPresenter/view/ConfirmBtn", "wait 2");
		Assert.Equal("TalentTablePresenter", run.Current);
		Assert.Equal("57", run.Saved("player/starpoint")); // + World.rebirthStarReward 50
		Assert.Equal("talent_000", run.Saved("talent/0/G2U_ID"));
		Assert.Equal("0", run.Saved("talent/0/milestone"));
		Assert.Equal(1, run.Get(Talents + "[0].level.Value"));
		Assert.Equal(0, run.Get(Talents + "[0].tier.Value"));
	}

	[Fact]
	public void RebirthNeedsATierAboveZeroAndLevel1000()
	{
		var run = Academy(Talent(0, "talent_000", 5).Concat(Talent(1, "talent_001", 24, 1)).ToArray());
		run.Do($"tap {Item(0)}/toProfileBtn_hired");
		Assert.Contains("rebirthBtn  (inactive)", run.Do("show TalentProfilePresenter/view/rebirthBtn"));
		run.Do("tap TalentProfilePresenter/view/previousBtn", $"tap {Item(1)}/toProfileBtn_hired");
		Assert.Contains("rebirthBtn  [button off]", run.Do("show TalentProfilePresenter/view/rebirthBtn"));
		run.Do("tap TalentProfilePresenter/view/rebirthBtn");
		Assert.Equal("TalentProfilePresenter", run.Current);
	}

	// A pause stops the game: a resume catches the training up by the world clock, and a paused hour pays the show's
	// offline income for that hour.
	[Fact]
	public void AResumeCatchesTheTrainingUpAndOffersTheShowsIncomeForThePausedTime()
	{
		var run = Academy(Training);
		Assert.Equal(600f, run.Get(Talents + "[0].durationTime.Value"));
		var left = Left(run);
		run.Do("wait 100", "pause", "resume", "wait 1");
		Assert.InRange(Left(run), left - 103, left - 100);
		Assert.Contains("progressingText  \"00 : 08 :", run.Do($"show {Item(0)}/Evolving/progressingText"));

		var time = run.Get("UnityEngine.Time.time");
		run.Do("pause", "wait 3600");
		Assert.Equal(time, run.Get("UnityEngine.Time.time")); // no frame ran
		Assert.Equal("EVOLVING", Get(run, Talents + "[0].status.Value"));
		run.Do("resume", "wait 1");
		Assert.Equal("FINISHEVOLVING", Get(run, Talents + "[0].status.Value"));
		Assert.InRange(Offline(run), 50 * 3600, 50 * 3601);
		run.Do("tap CircleOfflinePresenter/view/ClaimButton", "wait 0.5");
		var popUp = run.Do("show OfflineCoinPresenter/view");
		Assert.Contains("coinText  \"180 K\"", popUp);
		Assert.Contains("away for 00d 01h 00m", popUp);
	}

	// Long waits, a pause between them, then a quit and a start at once: the clock goes on from where it stood.
	[Fact]
	public void ARestartRightAfterALongWaitGoesOnWhereTheTrainingStoodWithNoOfflineIncome()
	{
		var run = Academy(Training);
		run.Do("wait 200", "pause", "resume", "wait 200");
		var left = Left(run);
		run.Do("quit");

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.Equal(0, Offline(again));
		Assert.InRange(Left(again), left - 25, left - 10);
	}
}
