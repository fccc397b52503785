/*
 * Checks Simba's ways mode. Lowering the level cuts the ways and the bet together, and five of a
 * kind pays its figure once per way. A low balance lowers the level by itself, and five wilds pay
 * on their own.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

/// <summary>Simba's own: 243 ways in five levels; the level's coefficient multiplies the bet, and only its ways pay; wilds alone pay too.</summary>
public class SimbaTests : SlotPlay
{
	/// <summary>
	/// Four clicks down go from 243 ways at bet 25 to 3 ways at bet 1, so five kings pay 125 per
	/// way in both rows.
	/// </summary>
	[Theory]
	[InlineData (0, "243", "25", 243 * 125)]
	[InlineData (4, "3", "1", 3 * 125)]
	public void TheWaysLevelSetsTheBetAndTheWaysThatPay (int _LevelsDown, string _Ways, string _Bet, long _Win)
	{
		Open ("Simba", "ST_KING", "ST_KING", "ST_KING", "ST_KING", "ST_KING");
		for (int i = 0; i < _LevelsDown; ++i)
			Run ("click DecActiveLinesLevel", "wait 0.5");
		Assert.Equal (_Ways, Text ("LinesText"));
		Assert.Equal (_Bet, Text ("BetText"));
		Run ("click StartSpin", "wait 5");
		Assert.Equal (1000 - long.Parse (_Bet), Credits);
		Assert.Equal (_Win, Win);
	}

	[Fact]
	public void TheCreditCheckLowersTheLevelAndItsWays ()
	{
		// After one losing 25-credit spin, 5 credits remain and the level drops to 9 ways at bet
		// 3, which the kings then pay.
		ObscuredPrefs.SetLong ("Credits", 30);
		Open ("Simba", "ST_TEN", "ST_JACK", "ST_QUEEN", "ST_KING", "ST_ACE");
		Run ("click StartSpin", "wait 5");
		Assert.Equal ("9", Text ("LinesText"));
		Assert.Equal ("3", Text ("BetText"));
		for (int i = 0; i < 5; ++i)
			SetStrip ("BaseReel" + i, "ST_KING");
		Run ("click StartSpin", "wait 5");
		Assert.Equal (9 * 125, Win);
	}

	[Fact]
	public void AWayOfWildsAlonePays ()
	{
		Open ("Simba", "ST_WILD", "ST_WILD", "ST_WILD", "ST_WILD", "ST_WILD");
		Run ("click StartSpin", "wait 5");
		Assert.Equal (243 * 9000, Win);
	}
}
