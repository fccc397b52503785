using Xunit;

/// <summary>Lucky Lady's Charm's pay rules: lines read left to right, a run of wilds pays as wilds, scatters pay anywhere and hold back the reels after them.</summary>
public class LuckyLadysCharmTests : SlotPlay
{
	const string Slot = "LuckyLadysCharm";

	[Theory]
	[InlineData ("ST_TEN|ST_JACK|ST_KING|ST_KING|ST_KING", 0)]
	[InlineData ("ST_WILD|ST_WILD|ST_WILD|ST_KING|ST_TEN", 10 * 250)]
	public void LinesPayFromTheLeft (string _Reels, long _Win)
	{
		Open (Slot, _Reels.Split ('|'));
		Run ("click StartSpin", "wait 4");
		Assert.Equal (_Win, Win);
		Assert.Equal (_Win > 0, Active ("TakeButton"));
		Assert.True (Interactable ("SpinButton"));
	}

	[Fact]
	public void TwoScattersHoldBackTheLastReelsThenPayTheTotalBetWithoutFreeSpins ()
	{
		Open (Slot, "ST_SCATTER,ST_TEN,ST_JACK", "ST_QUEEN", "ST_SCATTER,ST_TEN,ST_JACK", "ST_KING", "ST_ACE");
		Run ("click StartSpin", "wait 4");
		Assert.Equal (0, Win);
		Run ("wait 3");
		Assert.Equal (2 * 1 * 10, Win);
		Assert.True (Interactable ("TakeButton"));
		Run ("wait 12");
		Assert.False (IsBonusGame);
		Assert.False (Active ("BonusGame.Panel"));
	}
}
