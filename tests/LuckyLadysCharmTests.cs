using Xunit;

/// <summary>Lucky Lady's Charm's pay rules: lines read right to left, scatters pay anywhere, free spins triple.</summary>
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

	[Fact]
	public void FreeSpinsPayTriple ()
	{
		Open (Slot);
		string[] Reels = { "ST_TEN", "ST_TEN", "ST_KING", "ST_WILD", "ST_KING" };
		for (int i = 0; i < Reels.Length; ++i)
			SetStrip ("BonusReel" + i, Reels [i]);
		Run ("click OnCheatBonusButtonClick", "wait 7.5");
		Assert.Equal (10 * 10 * 2 * 3, Win);
	}
}
