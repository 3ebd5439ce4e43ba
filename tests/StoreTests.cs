using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

// Research factory, store, in-app purchases and bundle, mentor, bonus car, rewarded ads.
public class StoreTests
{
	const string List = "StoreTablePresenter/view/itemViewList/";

	// A veteran at director level 12 (store and research unlocked), started.
	static GameRun Veteran(params string[] keys)
	{
		var run = GameRun.Veteran(new[] { "player/directorLevel=12", "player/totaldirector=12" }.Concat(keys).ToArray());
		run.Do("wait 20");
		return run;
	}

	static GameRun Restart(GameRun run)
	{
		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		return again;
	}

	static double Player(GameRun run, string field) => System.Convert.ToDouble(run.Get("Belvovia.PlayerPersistence.Instance." + field + ".Value"));
	// A perk's figure as the research screens write it: +5% for 1.05, -5% for 0.95.
	static string Percent(GameRun run, string amount) => $"{(System.Convert.ToDouble(run.Get("Belvovia." + amount)) - 1) * 100:+0;-0}%";
	static void PayNextPurchase(GameRun run) => run.Call("IAPAgent.SetPurchaseResult", run.Get("IAPCode.OK"));
	static int Perks(GameRun run, string type) => ((System.Collections.IEnumerable)run.Get("Belvovia.PerkPersistence.Instance.savedPerk")).Cast<object>()
		.Count(p => p.GetType().GetField("type").GetValue(p).ToString() == type);

	// The store item (StoreItemView or IAPItemView) showing this name, or null.
	static string Item(GameRun run, string name)
	{
		var m = Regex.Match(run.Do("show " + List.TrimEnd('/')), @"^(\S+)/nameTxt  """ + Regex.Escape(name) + @"""$", RegexOptions.Multiline);
		return m.Success ? m.Groups[1].Value : null;
	}

	// A saved date moved back, as if that long had passed while the game was closed.
	static void Earlier(GameRun run, string key, double seconds)
	{
		var file = Path.Combine(run.DataDir, "Ver_1", key);
		var date = System.DateTime.Parse(run.Saved(key), CultureInfo.CurrentCulture).AddSeconds(-seconds);
		File.WriteAllText(file, new Newtonsoft.Json.Linq.JObject { ["type"] = "System.String", ["value"] = date.ToString(CultureInfo.CurrentCulture) }.ToString());
	}

	// Stars buy a lootbox; three boosters (the first box's second EPIC), perks, the opening, the pop-up, the profile, a restart.
	[Fact]
	public void ALootboxBoughtWithStarsOpensThreeBoostersThatStayAfterARestart()
	{
		var run = Veteran("player/starpoint=15");
		run.Do("tap PageSelectionView/Research", "wait 1", "tap ResearchTablePresenter/view/buyBtn", "wait 1");
		Assert.Equal(5, Player(run, "starPoint"));
		Assert.Equal("3", run.Saved("player/TotalBooster"));
		Assert.Equal("EPIC", run.Get("Belvovia.Booster.Instance.boosterArray[1].rarity").ToString());
		Assert.True(((System.Collections.ICollection)run.Get("Belvovia.PerkPersistence.Instance.savedPerk")).Count > 0);
		Assert.Contains("buyBtn  [button off]", run.Do("show ResearchTablePresenter/view/buyBtn"));

		run.Do("swipe Booster/animView/SwipeBtn", "wait 6");
		Assert.Equal("ResearchPopUpPresenter", run.Current);
		Assert.Contains("boosterName", run.Do("show ResearchPopUpPresenter/view/boosterName"));
		Assert.Equal("1", run.Saved("Achievement/ach_03/CurrentPoint"));
		for (int i = 0; i < 3; i++) // each booster's second perk, then the next booster
		{
			Assert.Contains($"upgradedBoosterTxt  \"{Percent(run, $"Booster.Instance.boosterArray[{i}].boostersAmount[1]")}", run.Do("show ResearchPopUpPresenter/view/perk[1]"));
			run.Do("tap ResearchPopUpPresenter/view/claimBtn", "wait 1");
		}
		Assert.Equal("ResearchTablePresenter", run.Current);
		run.Do("tap ResearchTablePresenter/view/itemViewList/ResearchItemView(Clone)/profileBtn", "wait 1");
		Assert.Equal("ResearchProfilePresenter", run.Current);
		Assert.Contains($"boostersText  \"{Percent(run, "ResearchProfilePresenter.Instance.booster.boostersAmount[0]")}", run.Do("show ResearchProfilePresenter/view/boostersText"));

		var again = Restart(run);
		Assert.Equal(3, ((System.Collections.ICollection)again.Get("Belvovia.PerkPersistence.Instance.savedBooster")).Count);
		Assert.Equal(3, Regex.Matches(again.Do("show ResearchTablePresenter/view/itemViewList"), @"/profileBtn ").Count);
		Assert.Equal(5, Player(again, "starPoint"));
	}

	// Gems buy through the confirmation; both buttons refuse when short; the opening ends early by its button.
	[Fact]
	public void ALootboxForGemsGoesThroughTheConfirmationAndTheOpeningEndsByItsButton()
	{
		var run = Veteran("player/gem=60");
		run.Do("tap PageSelectionView/Research", "wait 1");
		Assert.Contains("buyBtn  [button off]", run.Do("show ResearchTablePresenter/view/buyBtn"));
		run.Do("tap ResearchTablePresenter/view/buyGemBtn", "wait 1");
		Assert.Equal("BuyConfirmationPresenter", run.Current);
		run.Do("tap BuyConfirmationPresenter/view/yesBtn", "wait 1");
		Assert.Equal(0, Player(run, "gem"));
		Assert.Equal("3", run.Saved("player/TotalBooster"));
		Assert.Contains("buyGemBtn  [button off]", run.Do("show ResearchTablePresenter/view/buyGemBtn"));

		run.Do("swipe Booster/animView/SwipeBtn", "wait 3", "tap Booster/animView/finishAnimBtn", "wait 0.5");
		Assert.Equal("ResearchPopUpPresenter", run.Current);
		Assert.Contains("animView  (inactive)", run.Do("show Booster/animView"));
	}

	// Each kind of store item through the confirmation, the social link once, refusal when short, a restart.
	[Fact]
	public void StoreItemsSpendGemsAndGiveWhatTheirTypeGivesAndStayBoughtAfterARestart()
	{
		var run = Veteran("player/gem=400");
		run.Do("tap PageSelectionView/Store", "wait 1");
		foreach (var name in new[] { "Coin Pouch", "Finger of Time", "Finger of Gold I", "Booster Box" })
		{
			run.Do("tap " + Item(run, name) + "/buyBtn", "wait 1");
			Assert.Equal("BuyConfirmationPresenter", run.Current);
			run.Do("tap BuyConfirmationPresenter/view/yesBtn", "wait 1");
			Assert.Equal("StoreTablePresenter", run.Current);
		}
		Assert.Equal(1800, Player(run, "coin"));
		Assert.Equal("True", run.Saved("store/fingeroftime"));
		Assert.Equal("5", run.Saved("store/specialTap"));
		Assert.Equal(1, Perks(run, "FINGER_OF_GOLD"));
		Assert.Equal("3", run.Saved("player/TotalBooster"));
		Assert.Null(Item(run, "Finger of Time"));
		Assert.Null(Item(run, "Finger of Gold I"));

		Assert.Contains("https://www.facebook.com/", run.Do("tap " + Item(run, "Like us on Facebook") + "/buyBtn", "wait 1"));
		Assert.Equal(400 - 20 - 150 - 100 - 50 + 5, Player(run, "gem"));
		Assert.Null(Item(run, "Like us on Facebook"));

		var gold2 = Item(run, "Finger of Gold II");
		Assert.Contains("buyBtn  [button off]", run.Do("show " + gold2 + "/buyBtn"));
		run.Do("tap " + gold2 + "/buyBtn", "wait 1");
		Assert.Equal("StoreTablePresenter", run.Current);
		Assert.Equal(85, Player(run, "gem"));

		var again = Restart(run);
		again.Do("tap PageSelectionView/Store", "wait 1");
		Assert.Null(Item(again, "Finger of Time"));
		Assert.Null(Item(again, "Finger of Gold I"));
		Assert.Null(Item(again, "Like us on Facebook"));
		Assert.NotNull(Item(again, "Finger of Gold II"));
		Assert.Equal(true, again.Get("Belvovia.StoreTablePresenter.Instance.fingerofTime"));
		Assert.Equal(1, Perks(again, "FINGER_OF_GOLD"));
	}

	// Finish Movies ends every movie filming for its 10 gems, each paying on claim; with none filming it still takes them and closes.
	[Fact]
	public void FinishMoviesEndsEveryMovieFilmingAndEachPaysItsIncome()
	{
		var run = Veteran("player/gem=20", "talent/0/G2U_ID=talent_010", "talent/0/name=Ann", "talent/0/level=1", "talent/1/G2U_ID=talent_009", "talent/1/name=Bob", "talent/1/level=1");
		const string Studio = "SelectStudioPresenter/view/itemViewList/StudioItemView";
		for (int i = 0; i < 2; i++)
			run.Do($"tap {Studio}[{i}]/start/makeAMovieBtn_start", "wait 1", "tap SelectGenrePresenter/view/itemViewList/GenreItemView(Clone)/chooseBtn", "wait 1",
				$"tap SelectCastPresenter/view/itemViewList/CastItemView(Clone)[{i}]/chooseBtn_available", "tap SelectCastPresenter/view/nextBtn", "wait 1", "tap MakingMoviePresenter/view/nextBtn", "wait 1");
		string Buy()
		{
			run.Do("tap PageSelectionView/Store", "wait 1");
			run.Do("tap " + Item(run, "Finish Movies") + "/buyBtn", "wait 1", "tap BuyConfirmationPresenter/view/yesBtn", "wait 1");
			return run.Current;
		}
		Assert.Equal("StoreTablePresenter", Buy());
		Assert.Equal(10, Player(run, "gem"));
		run.Do("tap PageSelectionView/Studio", "wait 1");
		for (int i = 0; i < 2; i++)
		{
			Assert.Contains("finish/finishBtn_finish  [button]", run.Do($"show {Studio}[{i}]"));
			double coin = Player(run, "coin");
			run.Do($"tap {Studio}[{i}]/finish/finishBtn_finish", "wait 10", "tap LaunchingPresenter/view/claimBtn", "wait 2");
			Assert.True(Player(run, "coin") > coin);
		}
		Assert.Equal("StoreTablePresenter", Buy()); // nothing filming: the gems go all the same
		Assert.Equal(0, Player(run, "gem"));
	}

	// The billing stand-in answers unpaid: the error pop-up, and no gems, mentor or bundle.
	[Fact]
	public void UnpaidPurchasesShowTheErrorPopUpAndGrantNothing()
	{
		var run = Veteran();
		run.Do("tap PageSelectionView/Store", "wait 1");
		foreach (var name in new[] { "Bag of Gems", "Agent Mentor" })
		{
			Assert.Contains("not paid", run.Do("tap " + Item(run, name) + "/buyBtn", "wait 1"));
			Assert.Equal("ErrorPopUpPresenter", run.Current);
			run.Do("tap ErrorPopUpPresenter/view/OkayButton", "wait 1");
		}
		run.Do("tap Bundle/circleView/Claim", "wait 1");
		Assert.Equal("BundlePopUpPresenter", run.Current);
		Assert.Contains("ixreria.belvovia.pack_01 not paid", run.Do("tap BundlePopUpPresenter/view/ClaimButton", "wait 1"));
		Assert.Equal("ErrorPopUpPresenter", run.Current);
		Assert.Equal(0, Player(run, "gem"));
		Assert.Null(run.Saved("Mentor/0/id"));
		Assert.Equal("False", run.Saved("bundle/pack_00/bought"));
		Assert.Null(run.Saved("player/TotalBooster"));
	}

	// A test's own call pays the next purchase: gems, then the discounted bundle with its boosters and gems.
	[Fact]
	public void PaidGemsAndTheDiscountedBundleAreGrantedAndTheBundleStaysBought()
	{
		var run = Veteran();
		run.Do("tap PageSelectionView/Store", "wait 1");
		PayNextPurchase(run);
		run.Do("tap " + Item(run, "Bag of Gems") + "/buyBtn", "wait 1");
		Assert.Equal(330, Player(run, "gem"));
		Assert.Equal("StoreTablePresenter", run.Current);

		run.Do("tap Bundle/circleView/Claim", "wait 1");
		Assert.Contains("USD 4.99", run.Do("show BundlePopUpPresenter/view/costTxt"));
		PayNextPurchase(run);
		Assert.Contains("ixreria.belvovia.pack_01 paid", run.Do("tap BundlePopUpPresenter/view/ClaimButton", "wait 1"));
		Assert.Equal(830, Player(run, "gem"));
		Assert.Equal("True", run.Saved("bundle/pack_00/bought"));
		Assert.Equal(new[] { "EPIC", "EPIC", "LEGENDARY" }, Enumerable.Range(0, 3).Select(i => run.Get($"Belvovia.Booster.Instance.boosterArray[{i}].rarity").ToString()));
		Assert.Contains("circleView  (inactive)", run.Do("show Bundle/circleView"));

		var again = Restart(run);
		Assert.Contains("circleView  (inactive)", again.Do("show Bundle/circleView"));
		Assert.Equal(830, Player(again, "gem"));
	}

	// The discount counts down while playing and ends when its time has run out (here: two days away).
	[Fact]
	public void TheBundleDiscountCountsDownAndEndsWhenItsTimeRunsOut()
	{
		var run = Veteran();
		var before = System.Convert.ToSingle(run.Get("Belvovia.StoreTablePresenter.Instance.bundle.expiryProgress.Value"));
		run.Do("wait 10", "tap PageSelectionView/Store", "wait 1");
		Assert.InRange(System.Convert.ToSingle(run.Get("Belvovia.StoreTablePresenter.Instance.bundle.expiryProgress.Value")) - before, 10, 12);
		Assert.Contains("01d 23h 59m", run.Do("show " + List + "BundleItemView(Clone)/discountTimer"));
		run.Do("tap PageSelectionView/Research", "wait 1", "tap PageSelectionView/Store", "wait 1", "tap PageSelectionView/Research", "wait 1");
		before = System.Convert.ToSingle(run.Get("Belvovia.StoreTablePresenter.Instance.bundle.expiryProgress.Value"));
		run.Do("wait 10");
		Assert.InRange(System.Convert.ToSingle(run.Get("Belvovia.StoreTablePresenter.Instance.bundle.expiryProgress.Value")) - before, 9, 11);

		Earlier(run, "bundle/pack_00/finishexpiry", 2 * 24 * 3600);
		var again = Restart(run);
		Assert.Equal(true, again.Get("Belvovia.StoreTablePresenter.Instance.bundle.expired"));
		Assert.Contains("circleView  (inactive)", again.Do("show Bundle/circleView"));
		again.Do("tap PageSelectionView/Store", "wait 1");
		Assert.Contains("BundleItemView(Clone)  (inactive)", again.Do("show " + List + "BundleItemView(Clone)"));
	}

	// A mentor paid in the test: claimable at once, then every MentorClaim seconds, until it expires.
	[Fact]
	public void AMentorIsClaimableEveryMentorClaimSecondsUntilItExpires()
	{
		var run = Veteran();
		run.Do("tap PageSelectionView/Store", "wait 1");
		PayNextPurchase(run);
		run.Do("tap " + Item(run, "Agent Mentor") + "/buyBtn", "wait 1");
		Assert.Equal("mentor_01", run.Saved("Mentor/0/id"));
		run.Do("tap MentorPresenter/Mentor/claim/ClaimBtn", "wait 1");
		Assert.Equal("MentorClaimPopUpPresenter", run.Current);
		run.Do("tap MentorClaimPopUpPresenter/view/ClaimBtn", "wait 1");
		Assert.Equal(20, Player(run, "gem"));
		Assert.Contains("Timer  \"03 : 59 :", run.Do("show MentorPresenter/Mentor/mentorParent/timer/Timer"));
		Assert.Contains("claim  (inactive)", run.Do("show MentorPresenter/Mentor/claim"));

		Earlier(run, "Mentor/0/finishduration", 14400);
		var later = Restart(run);
		Assert.DoesNotContain("(inactive)", later.Do("show MentorPresenter/Mentor/claim/ClaimBtn"));
		later.Do("tap MentorPresenter/Mentor/claim/ClaimBtn", "wait 1", "tap MentorClaimPopUpPresenter/view/ClaimBtn", "wait 1");
		Assert.Equal(40, Player(later, "gem"));

		Earlier(later, "Mentor/0/finishexpiry", 30 * 24 * 3600);
		var expired = Restart(later);
		Assert.DoesNotContain("(inactive)", expired.Do("show MentorExpiryPopUpPresenter/view"));
		Assert.Null(expired.Saved("Mentor/0/id"));
		Assert.Contains("mentorParent  (inactive)", expired.Do("show MentorPresenter/Mentor/mentorParent"));
		Assert.Contains("ixreria.belvovia.mentor_01 not paid", expired.Do("tap MentorExpiryPopUpPresenter/view/OkayBtn", "wait 1"));
		Assert.Equal("ErrorPopUpPresenter", expired.Current);
	}

	// Bonus cars pass at random after the Store unlock; one kind gives free rewards at once (coins, or with a show on air
	// the show accelerator), the other asks for a video first.
	[Fact]
	public void BonusCarsGiveTheirFreeRewardsOrTheRewardOfAVideo()
	{
		var run = Veteran("show/show_01/durationProgress=0", "show/show_01/status=1", "show/show_01/level=1");
		run.Call("UnityEngine.Engine.set_FrameStep", 0.25f);
		bool accelerator = false, video = false;
		for (int car = 0; car < 40 && !(accelerator && video); car++)
		{
			for (int s = 0; s < 200 && run.Do("show BonusPresenter/carAds").Contains("(inactive)"); s++) run.Do("wait 1");
			var kind = run.Get("Belvovia.Bonus.BonusPresenter.Instance.currentType").ToString();
			double coin = Player(run, "coin"), gem = Player(run, "gem");
			run.Do("tap BonusPresenter/carAds/button", "wait 2");
			if (kind == "FREE")
			{
				var toast = run.Do("show ToastPresenter/view/titleTxt");
				accelerator |= toast.Contains("\"Show Accelerator\"");
				if (toast.Contains("\"Show Accelerator\"")) Assert.Equal(2d, run.Get("Belvovia.Bonus.BonusPresenter.Instance.tvShowProductionBonus"));
				else Assert.True(toast.Contains("\"Coin Bag\"") && Player(run, "coin") > coin);
			}
			else
			{
				video = true;
				Assert.Equal("WatchAdsPresenter", run.Current);
				var title = (string)run.Get("Belvovia.Bonus.BonusPresenter.Instance.BonusTitle");
				Assert.Contains("rewarded video Bonus_Car watched", run.Do("tap WatchAdsPresenter/view/yesBtn", "wait 1"));
				Assert.True(Player(run, "coin") > coin || Player(run, "gem") == gem + 5);
				Assert.Contains("titleTxt  \"" + title + "\"", run.Do("show ToastPresenter/view/titleTxt"));
			}
			for (int s = 0; s < 200 && !run.Do("show BonusPresenter/carAds").Contains("(inactive)"); s++) run.Do("wait 1");
		}
		Assert.True(accelerator && video);
	}

	// A sponsored studio is opened by a rewarded video through WatchAds, AdsManager and the ads stand-in.
	[Fact]
	public void AVideoOpensASponsoredStudio()
	{
		var run = Veteran();
		Assert.Equal("LOCKED_ADS", run.Get("Belvovia.SelectStudioPresenter.Instance.studios[2].status.Value").ToString());
		run.Do("tap SelectStudioPresenter/view/itemViewList/StudioItemView[2]/lockedAds/unlockBtn_lockedAds", "wait 1");
		Assert.Equal("WatchAdsPresenter", run.Current);
		Assert.Contains("WATCH_VIDEO:Studio_Unlock:True", run.Do("tap WatchAdsPresenter/view/yesBtn", "wait 1"));
		Assert.Equal("START", run.Get("Belvovia.SelectStudioPresenter.Instance.studios[2].status.Value").ToString());
		Assert.Contains("Loading  (inactive)", run.Do("show LoadingPopUpPresenter/Loading"));
	}
}
