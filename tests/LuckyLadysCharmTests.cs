using Xunit;

/// <summary>Lucky Lady's Charm's pay rules: lines read right to left, scatters pay anywhere.</summary>
public class LuckyLadysCharmTests : SlotPlay
{
	const string Slot = "LuckyLadysCharm";

	[Fact]
	public void ARunFromTheLeftDoesNotPay ()
	{
		Open (Slot, "ST_KING", "ST_KING", "ST_KING", "ST_TEN", "ST_JACK");
		Run ("click StartSpin", "wait 4");
		Assert.Equal (0, Win);
		Assert.False (Active ("TakeButton"));
		Assert.True (Interactable ("SpinButton"));
	}

	[Fact]
	public void TwoScattersPayTheTotalBetWithoutFreeSpins ()
	{
		Open (Slot, "ST_SCATTER,ST_TEN,ST_JACK", "ST_QUEEN", "ST_SCATTER,ST_TEN,ST_JACK", "ST_KING", "ST_ACE");
		Run ("click StartSpin", "wait 4");
		Assert.Equal (2 * 1 * 10, Win);
		Assert.True (Interactable ("TakeButton"));
		Run ("wait 12");
		Assert.False (IsBonusGame);
		Assert.False (Active ("BonusGame.Panel"));
	}
}
