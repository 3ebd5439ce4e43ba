using Xunit;

// The plug-in demo scenes as the program starts them (--scene NAME).
public class DemoTests
{
	const string P = "ParseDemo/", Method = P + "m_loginMethodDropDown";

	static string Message(GameRun run) => run.Do("wait 0.1", "show " + P + "m_message");

	static void Choose(GameRun run, string item) => run.Do("tap " + Method, "tap \"" + Method + "/Dropdown List/" + item + "\"");

	static void SignUp(GameRun run, string user, string password) =>
		run.Do("type " + P + "m_normalLoginObj/m_usernameField " + user, "type " + P + "m_normalLoginObj/m_passwordField " + password, "tap " + P + "OnSignUpClicked", "wait 0.1");

	[Fact]
	public void ParseDemoSavesFetchesAndQueriesTheDataFieldAndCallsTheCloud()
	{
		var run = new GameRun(scene: "ParseDemo");
		SignUp(run, "alice", "secret");
		run.Do("type " + P + "m_dataField hello", "tap " + P + "OnSaveDataClicked", "tap " + P + "OnLogoutClicked", "wait 0.1", "type " + P + "m_dataField", "tap " + P + "OnLoginClicked");
		Assert.Contains("Login Result: SUCCESS, Parse Err Code: OtherCause, message: Get Data Directly: hello", Message(run));
		var id = (string)run.Get("Parse.ParseUser.CurrentUser.ObjectId");
		run.Do("type " + P + "m_queryField hello", "tap " + P + "OnFindObjectClicked");
		Assert.Contains("Find Object Result: SUCCESS, Parse Err Code: OtherCause, message: Result: " + id, Message(run));
		run.Do("tap " + P + "OnGetServerDateClicked");
		Assert.Contains("Server Date Result: SUCCESS", Message(run));
		run.Do("tap " + P + "OnQuitClicked");
		Assert.True((bool)run.Get("UnityEngine.Engine.QuitRequested"));
	}

	[Fact]
	public void ParseDemoShowsTheParseErrorsOfAWrongPasswordAndATakenName()
	{
		var run = new GameRun(scene: "ParseDemo");
		SignUp(run, "alice", "secret");
		run.Do("tap " + P + "OnLogoutClicked", "wait 0.1", "type " + P + "m_normalLoginObj/m_passwordField wrong", "tap " + P + "OnLoginClicked");
		Assert.Contains("Login Result: PF_ERRORCODE, Parse Err Code: ObjectNotFound, message: Invalid username/password.", Message(run));
		SignUp(run, "alice", "other");
		Assert.Contains("Sign Up Result: PF_ERRORCODE, Parse Err Code: UsernameTaken", Message(run));
	}

	// ParseAgent runs on the release set of parseSettings (no debug build), and links by ParseDefinition's names.
	[Fact]
	public void ParseDemoUsesTheReleaseServerSetAndLinksAndLogsInByGameServiceIds()
	{
		var run = new GameRun(scene: "ParseDemo");
		Choose(run, "Item 1: Anonymous");
		run.Do("tap " + P + "OnSignUpClicked", "wait 0.1");
		Assert.Contains("[Parse] app belvovia-local at http://127.0.0.1:1337/parse", run.Output);
		Assert.Equal("release", run.Get("ParseSetting.CurrentServerSet.name"));
		var id = (string)run.Get("Parse.ParseUser.CurrentUser.ObjectId");
		Choose(run, "Item 3: GooglePlayGames");
		run.Do("type " + P + "m_gpgamesObj/m_gpgamesIdField g-42", "type " + P + "m_gpgamesObj/m_gpgamesAccessTokenField token", "tap " + P + "OnLinkedClicked", "tap " + P + "OnCheckAccountAvailableClicked");
		Assert.Contains("Check Account Null Result: USER_ALREADY_LINKED", Message(run));
		Assert.Equal(new[] { "anonymous", "gpgames" }, ((IDictionary<string, IDictionary<string, object>>)run.Get("Parse.ParseUser.CurrentUser.AuthData")).Keys.Order());
		run.Do("tap " + P + "OnLogoutClicked", "wait 0.1", "tap " + P + "OnLoginClicked", "wait 0.1");
		Assert.Equal(id, run.Get("Parse.ParseUser.CurrentUser.ObjectId"));
		run.Do("tap " + P + "OnUnlinkedClicked", "tap " + P + "OnIsLinkedClicked");
		Assert.Contains("Check if Account is Linked With GooglePlayGames : False", Message(run));
	}

	[Fact]
	public void IAPDemoQueriesPricedProductsAndABuyAnswersUnpaid()
	{
		var run = new GameRun(scene: "IAPDemo");
		run.Do("tap IAPDemo/OnInitClicked", "tap IAPDemo/OnQueryInventoryClicked");
		Assert.Contains("Query Result: OK, total Product: 9, total Own Products: 0", run.Do("show IAPDemo/m_uiTextMsg"));
		Assert.Equal(4.99, ((IEnumerable<object>)run.Get("IAPAgent.instance.products")).Cast<dynamic>().Single(p => p.m_name == "GEMS_MEDIUM").m_currencyAmount);
		run.Do("tap IAPDemo/m_uiDropDownList", "tap \"IAPDemo/m_uiDropDownList/Dropdown List/Item 1: GEMS_MEDIUM\"", "tap IAPDemo/OnBuyItemClicked");
		Assert.Contains("[IAP] purchase ixreria.belvovia.gems_01 not paid", run.Output);
		Assert.Contains("Result: PURCHASE_CANCELLED", run.Do("show IAPDemo/m_uiTextMsg"));
		run.Do("type IAPDemo/m_uiUserId player-7", "tap IAPDemo/OnSetId", "tap IAPDemo/OnEmptyId");
		Assert.Equal("", run.Get("IAPAgent.instance.userId"));
	}

	[Fact]
	public void IAPDemoRefusesAQueryBeforeInitAndConfirmsAPaidPurchaseSoRestoreHasNothingLeft()
	{
		var run = new GameRun(scene: "IAPDemo");
		run.Do("tap IAPDemo/OnQueryInventoryClicked");
		Assert.Contains("Query Result: INITIALIZATION_INCOMPLETE", run.Do("show IAPDemo/m_uiTextMsg"));
		run.Do("tap IAPDemo/OnInitClicked", "tap IAPDemo/OnQueryInventoryClicked");
		run.Call("IAPAgent.SetPurchaseResult", run.Get("IAPCode.OK"));
		run.Do("tap IAPDemo/OnBuyItemClicked", "tap IAPDemo/OnRestoreClicked");
		Assert.Contains("[IAP] confirmed ixreria.belvovia.gems_00", run.Output);
		Assert.Contains("RestorePurchasesReturn Result: OK, total Product: 0", run.Do("show IAPDemo/m_uiTextMsg"));
	}

	[Fact]
	public void DemoTestChecksTheReceiptServerAndPrintsTheConnectionErrorOnceItIsDown()
	{
		var run = new GameRun(scene: "DemoTest");
		run.Do("tap DemoTest/OnAnalysisClicked", "wait 0.5");
		var shown = run.Do("show DemoTest/m_scrollMsg");
		Assert.Contains("status: <color=#00df00ff>OK</color> , versions:1", shown);
		Assert.Contains("ixreria.belvovia.gems_02 : <color=#00df00ff>OK</color>", shown);
		Assert.Contains("ixreria.belvovia.gems_01 : <color=#800000ff>PURCHASE_CANCELLED</color>", shown);
		run.Call("ReceiptServer.Stop");
		run.Do("tap DemoTest/OnAnalysisClicked", "wait 0.5");
		shown = run.Do("show DemoTest/m_scrollMsg");
		Assert.Contains("Error : Connection refused", shown);
		Assert.Contains("Android=> <color=#800000ff>Connection refused", shown);
	}

	[Fact]
	public void GameServiceDemoLogsInGivesAuthDataShowsAchievementsAndLogsOut()
	{
		var run = new GameRun(scene: "GameServiceDemo");
		Assert.Contains("Login Success, account id : local-player", run.Do("tap GameServiceDemo/OnInitClicked", "tap GameServiceDemo/OnLoginClicked"));
		Assert.Contains("Success : {\"id\":\"local-player\"", run.Do("tap GameServiceDemo/OnGetAuthDataClicked"));
		Assert.Contains("[GameAgent] achievements:", run.Do("tap GameServiceDemo/OnShowAchievementClicked"));
		Assert.Contains("Logout success", run.Do("tap GameServiceDemo/OnLogoutClicked"));
		Assert.Contains("[Error] Error : NOT_LOGIN", run.Do("tap GameServiceDemo/OnGetAuthDataClicked"));
	}
}
