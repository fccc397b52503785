using Xunit;

/// <summary>Lucky Lady's Charm's pay rules: lines read left to right, a run of wilds pays as wilds when that pays more than the line, scatters pay anywhere and hold back the reels after them.</summary>
public class LuckyLadysCharmTests : SlotPlay
{
	const string Slot = "LuckyLadysCharm";

	[Fact]
	public void ARunOfWildsFromTheLeftPaysAsWilds ()
	{
		Open (Slot, "ST_WILD", "ST_WILD", "ST_WILD", "ST_KING", "ST_TEN");
		Run ("click StartSpin", "wait 4");
		Assert.Equal (10 * 250, Win);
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
