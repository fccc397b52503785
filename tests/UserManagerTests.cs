/*
 * Tests UserManager.Instance's formatting of credits, bets and results, checks that saved credits
 * and win sum read back after Engine.Reset, and checks that CountryCode maps languages to codes
 * with "??" as the fallback.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class UserManagerTests : Play
{
	/// <summary>
	/// Credits stay in the unit below their range, so 2,500,000 shows as 2,500K rather than 2.5M,
	/// and the 5000T case has no thousands separator.
	/// </summary>
	[Theory]
	[InlineData (999L, "999")]
	[InlineData (1500L, "1,500")]
	[InlineData (2500000L, "2,500K")]
	[InlineData (3000000000L, "3,000M")]
	[InlineData (4000000000000L, "4,000B")]
	[InlineData (5000000000000000L, "5000T")]
	public void FormatCreditsShowsEachRangeInTheUnitBelow (long _Value, string _Text)
	{
		Assert.Equal (_Text, UserManager.Instance.FormatCredits (_Value));
	}

	[Theory]
	[InlineData (500L, "500")]
	[InlineData (1500L, "1K")]
	[InlineData (2000000L, "2M")]
	[InlineData (3000000000L, "3B")]
	[InlineData (4000000000000L, "4T")]
	public void FormatBetShortensEachRange (long _Value, string _Text)
	{
		Assert.Equal (_Text, UserManager.Instance.FormatBet (_Value));
	}

	[Fact]
	public void FormatResultGroupsThousands ()
	{
		Assert.Equal ("1,234,567", UserManager.Instance.FormatResult (1234567));
	}

	[Fact]
	public void SaveUserStatesKeepsCreditsAndWinAcrossARestart ()
	{
		UserManager.Instance.SetWinSum (250);
		UserManager.Instance.SaveUserStates (1234);
		Engine.Reset ();
		// GetLong would return the default 1000 if nothing were stored, so reading 1234 shows the
		// saved value.
		Assert.Equal (1234L, ObscuredPrefs.GetLong ("Credits", 1000L));
		Assert.Equal (250L, ObscuredPrefs.GetLong ("WinSum"));
		Assert.Equal (0, ObscuredPrefs.GetInt ("BetIndex"));
	}

	[Theory]
	[InlineData (SystemLanguage.Russian, "RU")]
	[InlineData (SystemLanguage.Unknown, "??")]
	[InlineData ((SystemLanguage)999, "??")]
	public void CountryCodeMapsLanguagesAndFallsBackToUnknown (SystemLanguage _Language, string _Code)
	{
		Assert.Equal (_Code, CountryCode.ToCountryCode (_Language));
	}
}
