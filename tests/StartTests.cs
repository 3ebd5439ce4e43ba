using Xunit;

// Launch and load, story and name: through the splash chain as the program starts it.
public class StartTests
{
	const string Name = "EnterNameTutorialPresenter/view/AskNamePanel/";

	static void ThroughStory(GameRun run)
	{
		run.Do("wait 16");
		for (int i = 0; i < 15; i++) run.Do("tap StoryPanel", "wait 0.2");
		run.Do("wait 3", "tap EnterNameTutorialPresenter/view/bigConvoPanel", "wait 2", "tap EnterNameTutorialPresenter/view/bigConvoPanel", "wait 2");
	}

	[Fact]
	public void FirstRunLoadsToTheStory()
	{
		var run = new GameRun();
		run.Do("wait 16");
		Assert.DoesNotContain("(inactive)", run.Do("show StoryPanel"));
		Assert.DoesNotContain("[Error]", run.Output);
		Assert.NotNull(run.Saved("player/currentTime"));
	}

	[Fact]
	public void StoryThenANameStartsTheMakeMovieTutorialAndASecondRunOpensTheSavedGame()
	{
		var run = new GameRun();
		ThroughStory(run);
		run.Do("type " + Name + "field");
		Assert.Contains("nameBtn  [button off]", run.Do("show " + Name + "nameBtn"));
		run.Do("type " + Name + "field Alice", "tap " + Name + "nameBtn", "wait 2");
		Assert.Equal("Alice", run.Saved("player/name"));
		Assert.NotNull(run.Saved("tutorial/entername"));
		for (int i = 0; i < 7; i++) run.Do("tap EnterNameTutorialPresenter/view/bigConvoPanel", "wait 2");
		Assert.Contains("TUTORIAL:START:MakeMovie", run.Output);

		var again = new GameRun(run.DataDir);
		again.Do("wait 20");
		Assert.Equal("Alice", again.Get("Belvovia.PlayerPersistence.Instance.name.Value"));
		Assert.Contains("StoryPanel  (inactive)", again.Do("show StoryPanel"));
		Assert.DoesNotContain("[Error]", again.Output);
	}

	[Fact]
	public void SkippingTheStoryGoesStraightToTheName()
	{
		var run = new GameRun();
		run.Do("wait 16", "tap StoryPanel", "wait 0.2", "tap StoryPanel", "wait 0.2", "tap StoryPanel", "wait 0.2", "tap StoryPanel/skipBtn", "wait 3");
		Assert.NotNull(run.Saved("player/skipStory"));
		Assert.Contains(Name + "nameBtn", run.Do("show " + Name.TrimEnd('/')));
	}
}
