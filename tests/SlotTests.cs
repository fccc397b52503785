/*
 * Runs each shared slot job against every machine in the Slots rows. Each test rigs the base reels
 * through Open or OpenPaying, drives the scene with timed commands, and reads credits, win and the
 * bonus state from the machine's fields. The balance starts at 1000 unless a test sets Credits in
 * ObscuredPrefs before opening.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>The jobs every slot machine offers (shared/SLOT-JOBS.md): one [Theory] a job, a row a slot.</summary>
public class SlotTests : SlotPlay
{
	/// <summary>Each slot with the strip a reel needs to pay five in a row, five reels' symbols that pay nothing together, and its scatter.</summary>
	public static readonly TheoryData<string, string, string, string> Slots = new TheoryData<string, string, string, string> {
		{ "LuckyLadysCharm", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
		{ "BookOfRa", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_WILD" },
		{ "BookOfRaDeluxe", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_WILD" },
		{ "DolphinAndPearls", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
		{ "DolphinAndPearlsDeluxe", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
		{ "FlamingFruit", "ST_BELL", "ST_LEMON|ST_ORANGE|ST_PLUM|ST_GRAPES|ST_MELON", "ST_SCATTER" },
		{ "GryphonTreasuresDeluxe", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
		{ "PharaohsGold2", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
		{ "PoseidonsTreasures", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_WILD" },
		{ "WildAfrica", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
		{ "WildNightHunter", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
		{ "Simba", "ST_KING,ST_TEN,ST_JACK", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
		{ "Slot13", "ST_KING", "ST_TEN|ST_JACK|ST_QUEEN|ST_KING|ST_ACE", "ST_SCATTER" },
	};

	/// <summary>What a spin takes from the credits: the bet text (bet × lines, or × the ways level's coefficient).</summary>
	long Bet { get { return long.Parse (Text ("BetText")); } }

	/// <summary>
	/// Every base reel gets the same strip, so each line or way reads the paying symbol and any
	/// spin wins.
	/// </summary>
	void OpenPaying (string _Slot, string _Paying)
	{
		Open (_Slot, _Paying, _Paying, _Paying, _Paying, _Paying);
	}

	[Theory, MemberData (nameof (Slots))]
	public void SpinTakesTheBetLandsTheReelsAndPresentsTheWonLines (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		OpenPaying (_Slot, _Paying);
		// The second StartSpin comes mid-spin; credits down by one bet show it takes no second
		// bet.
		Run ("click StartSpin", "wait 1", "click StartSpin");
		Assert.Equal (1000 - Bet, Credits);
		Assert.False (Interactable ("SpinButton"));
		// At 2.5 s the reels still turn, so the stop button shows; by 4.5 s they have landed and
		// it is gone.
		Run ("wait 1.5");
		Assert.True (Active ("StopSpinButton"));
		Run ("wait 2");
		Assert.True (Win > 0);
		Assert.Equal (UserManager.Instance.FormatCredits (Win), Text ("WinText"));
		Assert.True (Active ("TakeButton") && Active ("RiskButton"));
		Assert.False (Active ("StopSpinButton"));
		Assert.Contains (" won ", string.Join ("|", PayLines ()));
	}

	[Theory, MemberData (nameof (Slots))]
	public void StopSpinLandsTheReelsAtOnce (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		OpenPaying (_Slot, _Paying);
		// Stopping at 1.7 s leaves only 0.5 s for the win, where unstopped spins are given 4 s.
		Run ("click StartSpin", "wait 1.7", "click StopSpin", "wait 0.5");
		Assert.True (Win > 0);
	}

	[Theory, MemberData (nameof (Slots))]
	public void TakeAddsTheWinToTheCreditsAndSavesThem (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		OpenPaying (_Slot, _Paying);
		Run ("click StartSpin", "wait 4");
		long Won = Win;
		Run ("click OnTakeButtonClick");
		Assert.Equal (1000 - Bet + Won, Credits);
		Assert.Equal (0, Win);
		Assert.False (Active ("TakeButton"));
		long Taken = Credits;
		// Engine.Reset discards the scene but keeps the prefs, so the saved Credits must equal
		// what Take left.
		Engine.Reset ();
		Assert.Equal (Taken, ObscuredPrefs.GetLong ("Credits"));
	}

	/// <summary>
	/// Drops the card text's last character and returns the rank's index, from 2 as 0 up to A as
	/// 12. For example, "10" plus one character gives 8, and an unknown rank gives -1.
	/// </summary>
	static int Rank (string _Card)
	{
		return Array.IndexOf (new string[] { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" }, _Card.Substring (0, _Card.Length - 1));
	}

	[Theory, MemberData (nameof (Slots))]
	public void RiskDoublesOnAHigherCardLosesOnALowerAndPlaysAgain (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		OpenPaying (_Slot, _Paying);
		Run ("click StartSpin", "wait 4");
		// Plays at most six rounds and stops early once a loss zeroes the win; seed 1 makes the
		// deals repeatable.
		for (int Round = 0; Round < 6 && Win > 0; ++Round) {
			long Stake = Win;
			Run ("wait 0.5", "click OnRiskButtonClick");
			Assert.True (Active ("RiskGame.Panel"));
			Assert.Equal (UserManager.Instance.FormatCredits (Stake), Text ("RiskGame.StakeText"));
			int Dealer = Rank (Text ("RiskGame.DealerCardText"));
			Run ("click SelectCard2");
			Assert.False (Interactable ("TakeButton"));
			Run ("wait 1.5");
			int Player = Rank (Text ("RiskGame.PlayerCardTexts2"));
			// A higher card doubles the stake, a lower one loses it and an equal rank keeps it.
			// For example, a stake of 40 with a K against a dealer Q becomes 80.
			Assert.Equal (Player > Dealer ? Stake * 2 : Player < Dealer ? 0 : Stake, Win);
			// The win is saved after every round, and the close button appears only after a loss.
			Assert.Equal (Win, ObscuredPrefs.GetLong ("WinSum"));
			Assert.Equal (Player < Dealer, Active ("CloseRiskButton"));
		}
		// A remaining win is taken and a lost one closes the panel; either way the panel shuts and
		// the win is 0.
		Run ("wait 0.5", Win > 0 ? "click OnTakeButtonClick" : "click OnCloseRiskButtonClick", "wait 0.5");
		Assert.False (Active ("RiskGame.Panel"));
		Assert.Equal (0, Win);
	}

	[Theory, MemberData (nameof (Slots))]
	public void BetAndLinesStepWhileTheCreditsCoverThem (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		bool Ways = _Slot == "Simba";
		// The credits are chosen so that two bet steps are the most they cover: 20 of 25 on ten
		// lines, or 50 of 60 on Simba's 243 ways.
		ObscuredPrefs.SetLong ("Credits", Ways ? 60 : 25);
		Open (_Slot);
		Assert.Equal (Ways ? "243" : "10", Text ("LinesText"));
		Assert.False (Interactable ("DecBetLineButton"));
		Assert.False (Interactable (Ways ? "IncLinesLevelButton" : "IncLinesButton"));
		Assert.True (Interactable ("IncBetLineButton"));
		Run ("click IncBetLine", "wait 0.5", "click IncBetLine", "wait 0.5");
		Assert.Equal (Ways ? "50" : "20", Text ("BetText"));
		Assert.True (Interactable ("DecBetLineButton"));
		Assert.False (Interactable ("IncBetLineButton"));
		// One line or level down gives 18 or 30 and reopens raising; a bet step down then gives 9
		// or 15.
		Run (Ways ? "click DecActiveLinesLevel" : "click DecActivePayLines", "wait 0.5");
		Assert.Equal (Ways ? "81" : "9", Text ("LinesText"));
		Assert.Equal (Ways ? "30" : "18", Text ("BetText"));
		Assert.True (Interactable (Ways ? "IncLinesLevelButton" : "IncLinesButton"));
		Run ("click DecBetLine", "wait 0.5");
		Assert.Equal (Ways ? "15" : "9", Text ("BetText"));
	}

	[Theory, MemberData (nameof (Slots))]
	public void AutoSpinSpinsAndTakesUntilStopped (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		OpenPaying (_Slot, _Paying);
		Run ("click StartSpin", "wait 0.5", "click OnAutoButtonClick", "wait 60");
		// Every spin pays on these reels, so after a minute of auto play the balance is above
		// 1000.
		Assert.True (Credits > 1000);
		Run ("click OnStopAutoButtonClick", "wait 30");
		// Credits plus the pending win stay unchanged over 30 s, which shows that spinning stopped
		// even if a win was left untaken.
		long Stopped = Credits + Win;
		Run ("wait 30");
		Assert.Equal (Stopped, Credits + Win);
		Assert.True (Interactable ("SpinButton"));
	}

	[Theory, MemberData (nameof (Slots))]
	public void OutOfCreditsRefillsToAThousandAndAsksForTheVideo (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		ObscuredPrefs.SetLong ("Credits", 10);
		// On losing reels the 10 credits run out and come back as 1000; only Flaming Fruit asks
		// for no video.
		Open (_Slot, _Losing.Split ('|'));
		Run ("click StartSpin", "wait 5");
		Assert.Equal (1000, Credits);
		Assert.True (Interactable ("IncBetLineButton"));
		Assert.Equal (_Slot != "FlamingFruit", Engine.Log.Contains ("Ads.Video.Show"));
	}

	[Theory, MemberData (nameof (Slots))]
	public void InfoShowsThePayTableForTheBetKeepsItCurrentAndCloses (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		Open (_Slot);
		Run ("click OnInfoButtonClick");
		Assert.True (Active ("MenuInfo"));
		string Pays = Text ("MenuInfo.PayTableInfo.PayTexts1");
		Run ("wait 0.5", "click IncBetLine");
		// The pay texts follow the bet, so raising the bet must change them while the table is
		// open.
		Assert.NotEqual (Pays, Text ("MenuInfo.PayTableInfo.PayTexts1"));
		Run ("click CMenuInfo.OnCloseButtonClick");
		Assert.False (Active ("MenuInfo"));
	}

	[Theory, MemberData (nameof (Slots))]
	public void ExitsLeaveAfterTheDelayAndShutTheAdsDown (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		Open (_Slot);
		Run ("click OnFreeCreditsButtonClick", "wait 1.5");
		// FreeCredits isn't a registered scene, so loading it fails with this log line and Slot1
		// stays the previous scene.
		Assert.Contains ("Scene 'FreeCredits' couldn't be loaded because it has not been added to the build settings", Engine.Log);
		Assert.Equal ("Slot1", UserManager.Instance.GetPreviorsScene ());
		Run ("click OnTournamentsButtonClick", "wait 1.5");
		Assert.Contains ("LoadScene TournamentsMenu", Engine.Log);
		Run ("click OnLobbyButtonClick", "wait 0.5");
		Assert.Equal ("Slot1", Engine.SceneName);
		// Lobby leaves only after a delay: the scene is still Slot1 at 0.5 s, and by 1.5 s Book of
		// Ra requests a quit while the others load Lobby.
		Run ("wait 1");
		if (_Slot == "BookOfRa")
			Assert.True (Engine.QuitRequested);
		else
			Assert.Equal ("Lobby", Engine.SceneName);
		Assert.Contains ("Ads.Banner.Hide", Engine.Log);
	}

	[Theory, MemberData (nameof (Slots))]
	public void CheatButtonStartsFreeSpinsAndTheOtherTogglesTheDebugPanel (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		Open (_Slot);
		Run ("click OnCheatSwitchEffectButtonClick");
		Assert.True (Active ("DebugPanel"));
		Run ("click OnCheatBonusButtonClick");
		Assert.True (Active ("BonusGame.Panel"));
		Assert.True (IsBonusGame);
		Run ("wait 3.5");
		Assert.True (Active ("BonusGame.Hud"));
		Assert.Equal ((Get<int> ("m_BonusSpinCount")).ToString (), Text ("BonusGame.SpinCountText"));
		Run ("click OnCheatSwitchEffectButtonClick");
		Assert.False (Active ("DebugPanel"));
	}

	[Theory, MemberData (nameof (Slots))]
	public void ScattersOpenFreeSpinsOnTheBonusReelsThatEndWithTheTotal (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		// Three scatters on the first three reels start free spins; after 7 s Take is usable only
		// in Flaming Fruit.
		Open (_Slot, _Scatter, _Scatter, _Scatter);
		Run ("click StartSpin", "wait 7");
		Assert.Equal (_Slot == "FlamingFruit", Interactable ("TakeButton"));
		for (int i = 0; i < 60 && !Active ("BonusGame.Panel"); ++i)
			Run ("wait 1");
		// Slots without bonus reels play free spins on the base reels, so their scatter strips are
		// swapped for losing symbols; when bonus reels exist, the loop doesn't run.
		for (int i = 0; i < 3 && Obj ("BonusReel0") == null; ++i)
			SetStrip ("BaseReel" + i, _Losing.Split ('|') [i]);
		int FreeSpins = Get<int> ("m_BonusSpinCount");
		Assert.StartsWith (FreeSpins + " FREE GAMES", Text ("BonusGame.PanelText"));
		Run ("wait 3.5");
		// Without bonus reels both sides are false; with them, the bonus symbols must show and the
		// base ones hide.
		Assert.Equal (Obj ("BonusReel0") != null, Obj ("BonusReel0") != null && Active ("BonusReel0.Symbol0") && !Active ("BaseReel0.Symbol0"));
		Assert.True (Active ("BonusBackgroundGroup"));
		// The first free spin has started, so the count reads one less.
		Assert.Equal ((FreeSpins - 1).ToString (), Text ("BonusGame.SpinCountText"));
		// Polls for up to 900 s until the FEATURE WIN panel shows; its total must equal the win.
		for (int i = 0; i < 900 && !(Active ("BonusGame.Panel") && Text ("BonusGame.PanelText").StartsWith ("FEATURE WIN")); ++i)
			Run ("wait 1");
		Assert.Equal ("FEATURE WIN " + UserManager.Instance.FormatCredits (Win), Text ("BonusGame.PanelText"));
		Run ("wait 3.5");
		// 3.5 s later the bonus is over, the base reels are back and the total waits to be taken.
		Assert.False (IsBonusGame);
		Assert.True (Active ("BaseReel0.Symbol0"));
		Assert.True (Active ("TakeButton") && Interactable ("TakeButton"));
	}

	[Theory, MemberData (nameof (Slots))]
	public void APendingWinIsCreditedAfterARestart (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		OpenPaying (_Slot, _Paying);
		Run ("click StartSpin", "wait 4");
		long Won = Win;
		// The win is left untaken when the engine resets; reopening credits it and clears the win.
		Engine.Reset ();
		Open (_Slot);
		Assert.Equal (1000 - Bet + Won, Credits);
		Assert.Equal (0, Win);
	}

	[Theory, MemberData (nameof (Slots))]
	public void AnUnfinishedBonusResumesAfterARestart (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		Open (_Slot, _Scatter, _Scatter, _Scatter);
		Run ("click StartSpin");
		for (int i = 0; i < 60 && !Active ("BonusGame.Hud"); ++i)
			Run ("wait 1");
		Run ("wait 1");
		int Left = Get<int> ("m_BonusSpinCount");
		Engine.Reset ();
		Open (_Slot);
		Assert.True (IsBonusGame);
		Assert.True (Obj ("BonusReel0") == null || Active ("BonusReel0.Symbol0"));
		// Reopening resumes the bonus with one spin fewer than was read before the reset.
		Assert.Equal (Left - 1, Get<int> ("m_BonusSpinCount"));
		Assert.True (Active ("BonusBackgroundGroup"));
		Engine.Reset ();
		// A saved count of zero leaves no bonus to resume, so the next open plays the base game.
		ObscuredPrefs.SetInt ("BonusSpinCount", 0);
		Open (_Slot);
		Assert.False (IsBonusGame);
		Assert.True (Active ("BaseReel0.Symbol0"));
	}

	[Theory, MemberData (nameof (Slots))]
	public void TournamentSpinsAreFreeWinsScoreAndTheLastSpinEndsIt (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		// With these arguments one spin is the whole tournament: the count reads 0 after it,
		// credits stay at 1000, and taking ends it with the win as the score.
		SlotScene.StartTournament (1, 100);
		OpenPaying (_Slot, _Paying);
		Assert.True (Active ("TournamentGame.TournamentUI"));
		Run ("click StartSpin", "wait 4");
		Assert.Equal (1000, Credits);
		Assert.Equal ("0", Text ("TournamentGame.SpinCountText"));
		long Won = Win;
		Run ("click OnTakeButtonClick");
		Assert.True (Active ("MenuInfo.TournamentOverMenu"));
		Assert.Equal (Won.ToString (), Text ("MenuInfo.TournamentScoreText"));
		Assert.Equal ((int)Won, UserManager.Instance.GetCurrentTournament ().m_Score);
		Assert.False (ObscuredPrefs.GetBool ("IsTournamentActive"));
	}

	[Theory, MemberData (nameof (Slots))]
	public void TournamentEndsWhenItsTimeRunsOut (string _Slot, string _Paying, string _Losing, string _Scatter)
	{
		// With losing reels and no spin, the over menu is hidden at 1 s and shown by 2.5 s.
		SlotScene.StartTournament (50, 2);
		Open (_Slot, _Losing.Split ('|'));
		Run ("wait 1");
		Assert.False (Active ("MenuInfo.TournamentOverMenu"));
		Run ("wait 1.5");
		Assert.True (Active ("MenuInfo.TournamentOverMenu"));
	}
}
