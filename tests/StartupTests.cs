/*
 * Starts the app's first scenes against a local promo server that each test feeds a config. The
 * tests cover the block check with its ban list, credit backup and offline fallback; the
 * cross-promo shown on start or on exit; the required and recommended update panels; and how the
 * UserManager instance is found or made. Outcomes are read from object states, the animator's last
 * trigger, prefs, the server's records and printed lines.
 */
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartupTests : Play
{
	/// <summary>
	/// The banned test checks that APP_NAME in the title and description is replaced by
	/// link_app_name.
	/// </summary>
	const string Block = "\"block\": { \"link_app_name\": \"Lucky 2\", \"link_store_url\": \"https://store.example/lucky2\", \"lang_title\": \"APP_NAME moved\", \"lang_desc\": \"Get APP_NAME\", \"lang_open\": \"Install\" }";
	const string Promo = "\"promo\": { \"crosspromo_id\": 7, \"banner_file\": \"banner.png\", \"store_url\": \"https://store.example/promo\" }";

	/// <summary>
	/// The server's 5000 beats the local default of 1000 and is restored; 200 is lower, so 1000
	/// stays.
	/// </summary>
	[Theory]
	[InlineData (5000L, 5000L)]
	[InlineData (200L, 1000L)]
	public void NotBannedRestoresHigherServerCreditsThenLoadsTheLobby (long _ServerCredits, long _Credits)
	{
		StartServer ("{ \"banned_bundle_ids\": [], " + Block + " }");
		Server.SetCredits (SystemInfo.deviceUniqueIdentifier, _ServerCredits);
		Engine.SwitchScene ("CheckBlock");
		Run ("wait 0.5");
		Assert.Equal ("FirstScene", Engine.SceneName);
		Assert.Equal (_Credits, ObscuredPrefs.GetLong ("Credits", 1000L));
	}

	[Fact]
	public void BannedShowsTheBlockTextsAndInstallStoresCreditsAndOpensTheStore ()
	{
		// Listing this app's bundle identifier in banned_bundle_ids bans it.
		StartServer ("{ \"banned_bundle_ids\": [\"" + Application.bundleIdentifier + "\"], " + Block + " }");
		Engine.SwitchScene ("CheckBlock");
		Run ("wait 0.5");
		Assert.True (Obj ("BlockPanel").activeSelf);
		Assert.Equal ("Lucky 2 moved", Obj ("TitleText").GetComponent<Text> ().text);
		Assert.Equal ("Get Lucky 2", Obj ("DescText").GetComponent<Text> ().text);
		// The ban is saved so that a later start without the server still shows the block.
		Assert.True (ObscuredPrefs.GetBool ("BLOCK_IsBlocked"));
		Run ("click InstallLinkAppPressed");
		// Install backs the local 1000 credits up to the server under the device id and opens the
		// store link.
		Assert.Equal (1000L, Server.GetCredits (SystemInfo.deviceUniqueIdentifier));
		Assert.True (Printed ("Application.OpenURL https://store.example/lucky2"));
	}

	[Theory]
	[InlineData (true, "CheckBlock")]
	[InlineData (false, "FirstScene")]
	public void UnreachableServerShowsTheBlockAgainOnlyIfBlockedBefore (bool _WasBlocked, string _Scene)
	{
		// No server is started, so requests go to loopback port 1 as set by Play; only a saved ban
		// keeps the app on the block panel.
		ObscuredPrefs.SetBool ("BLOCK_IsBlocked", _WasBlocked);
		ObscuredPrefs.SetString ("BLOCK_lang_title", "APP_NAME moved");
		ObscuredPrefs.SetString ("BLOCK_link_app_name", "Lucky 2");
		Engine.SwitchScene ("CheckBlock");
		Run ("wait 0.5");
		Assert.Equal (_Scene, Engine.SceneName);
		Assert.Equal (_WasBlocked, Obj ("BlockPanel") != null && Obj ("BlockPanel").activeSelf);
	}

	[Fact]
	public void EscapeQuitsTheBlockCheck ()
	{
		Engine.SwitchScene ("CheckBlock");
		Run ("key Escape");
		Assert.True (Engine.QuitRequested);
	}

	[Fact]
	public void CrossPromoShowsTheBannerRecordsTheClickAndCloses ()
	{
		StartServer ("{ " + Promo + " }");
		Engine.SwitchScene ("FirstScene");
		Run ("wait 0.5");
		// Nothing is triggered at 0.5 s; by 1.5 s the banner is saved as banner.dat with the
		// served bytes, the promo opens and the ad banner is hidden.
		Assert.Null (Obj ("CrossPromo").GetComponent<Animator> ().LastTrigger);
		Run ("wait 1");
		Assert.Equal (BannerBytes, File.ReadAllBytes (Path.Combine (DataDir, "banner.dat")));
		Assert.Equal ("open", Obj ("CrossPromo").GetComponent<Animator> ().LastTrigger);
		Assert.True (Printed ("Ads.Banner.Hide"));
		Run ("click OpenAppButtonPressed");
		Assert.Equal (new long[] { 1 }, Server.Clicks.ToArray ());
		Assert.True (Printed ("Application.OpenURL https://store.example/promo"));
		Run ("click CloseButtonPressed");
		Assert.Equal ("close", Obj ("CrossPromo").GetComponent<Animator> ().LastTrigger);
		// Closing a promo shown on start doesn't quit; only with ShowOnExit does closing quit.
		Assert.False (Engine.QuitRequested);
	}

	[Fact]
	public void AnIncompletePromoShowsNothing ()
	{
		// Without store_url the promo is incomplete, so nothing opens and no banner is saved.
		StartServer ("{ \"promo\": { \"crosspromo_id\": 7, \"banner_file\": \"banner.png\" } }");
		Engine.SwitchScene ("FirstScene");
		Run ("wait 2");
		Assert.Null (Obj ("CrossPromo").GetComponent<Animator> ().LastTrigger);
		Assert.False (File.Exists (Path.Combine (DataDir, "banner.dat")));
	}

	[Fact]
	public void ShowOnExitShowsThePromoOnEscapeAndClosingItQuits ()
	{
		StartServer ("{ " + Promo + " }");
		Engine.SwitchScene ("FirstScene");
		Run ("set CrossPromoControllerScript.ShowOnStart false", "set CrossPromoControllerScript.ShowOnExit true", "wait 2");
		Assert.Null (Obj ("CrossPromo").GetComponent<Animator> ().LastTrigger);
		Run ("key Escape", "wait 0.5");
		Assert.Equal ("open", Obj ("CrossPromo").GetComponent<Animator> ().LastTrigger);
		Run ("click CloseButtonPressed");
		Assert.True (Engine.QuitRequested);
	}

	[Fact]
	public void ShowOnExitQuitsOnEscapeWhenTheServerHasNoPromo ()
	{
		StartServer ("{ }");
		Engine.SwitchScene ("FirstScene");
		// With no promo to show, Escape quits at once.
		Run ("set CrossPromoControllerScript.ShowOnStart false", "set CrossPromoControllerScript.ShowOnExit true", "wait 1", "key Escape", "wait 0.5");
		Assert.True (Engine.QuitRequested);
	}

	[Fact]
	public void RequiredUpdateHidesTheLobbyAndOffersNoPlay ()
	{
		StartServer ("{ }");
		Engine.SwitchScene ("FirstScene");
		// 2.0 is above the app version, so the update is required: the lobby buttons and Play
		// hide, and the image is fetched from the server.
		Run ("set UserManager.RequiredMinVersion 2.0", "set UserManager.UpdateRequiredText Update now",
			"set UserManager.ImageUpdateRequiredUrl " + Server.Url + "banner.png", "set UserManager.SlotUpdateUrl https://store.example/slots", "wait 0.5");
		Assert.True (Obj ("UpdatePanel").activeSelf);
		Assert.False (Obj ("SlotsButton").activeSelf);
		Assert.False (Obj ("PlayAppButton").activeSelf);
		Assert.True (Obj ("MessageImage").activeSelf);
		Assert.Equal ("Update now", Obj ("MessageText").GetComponent<Text> ().text);
		Run ("click UpdateAppButtonPressed");
		Assert.True (Printed ("Application.OpenURL https://store.example/slots"));
		Assert.True (Engine.QuitRequested);
	}

	[Fact]
	public void RecommendedUpdateOffersPlayWhichBringsTheLobbyBackAndIsShownOnce ()
	{
		Engine.SwitchScene ("FirstScene");
		// 1.5 is only recommended, so Play is offered and no image shows; once dismissed, the
		// panel stays hidden on the next lobby load.
		Run ("set UserManager.RecommendedMinVersion 1.5", "set UserManager.UpdateRecommendedText Try 1.5", "wait 0.5");
		Assert.True (Obj ("UpdatePanel").activeSelf);
		Assert.True (Obj ("PlayAppButton").activeSelf);
		Assert.False (Obj ("MessageImage").activeSelf);
		Run ("click PlayAppButtonPressed");
		Assert.False (Obj ("UpdatePanel").activeSelf);
		Assert.True (Obj ("SlotsButton").activeSelf);
		Run ("scene Lobby", "wait 0.5");
		Assert.False (Obj ("UpdatePanel").activeSelf);
		Assert.True (Obj ("SlotsButton").activeSelf);
	}

	[Fact]
	public void AVersionIsComparedPartByPart ()
	{
		Application.version = "1.9";
		try {
			Engine.SwitchScene ("FirstScene");
			// Compared part by part, 9 is less than 10, so 1.9 is below 1.10, although a plain
			// string comparison would put it above.
			Run ("set UserManager.RecommendedMinVersion 1.10", "wait 0.5");
			Assert.True (Obj ("UpdatePanel").activeSelf);
		} finally {
			// Application.version is static, so it is restored for the tests that follow.
			Application.version = "1.0";
		}
	}

	[Fact]
	public void UserManagerIsCreatedWhenTheSceneHasNoneAndKeptAcrossLoads ()
	{
		// CheckBlock has no UserManager, so Instance creates one, which survives the load of
		// FirstScene without a second copy appearing.
		Engine.SwitchScene ("CheckBlock");
		UserManager created = UserManager.Instance;
		Assert.Equal ("(singleton) UserManager", created.gameObject.name);
		Run ("scene FirstScene", "wait 0.5");
		Assert.Same (created, UserManager.Instance);
		Assert.Single (Object.FindObjectsOfType (typeof(UserManager)));
	}

	[Fact]
	public void UserManagerIsTheScenesOwn ()
	{
		// When the scene has its own UserManager, Instance returns that one.
		Engine.SwitchScene ("FirstScene");
		Assert.Same (Obj ("UserManager").GetComponent<UserManager> (), UserManager.Instance);
	}
}
