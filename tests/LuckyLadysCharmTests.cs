using Xunit;

/// <summary>Lucky Lady's Charm's pay rules: lines read left to right (or, where the scene says so, right to left), a run of wilds that starts a line pays as wilds when that pays more than the line, scatters pay anywhere and hold back the reels after them.</summary>
public class LuckyLadysCharmTests : SlotPlay
{
	const string Slot = "LuckyLadysCharm";

	[Theory]
	[InlineData (ECheckPayLinesType.CPLT_FromLeftToRight, "ST_WILD|ST_WILD|ST_WILD|ST_KING|ST_TEN")]
	[InlineData (ECheckPayLinesType.CPLT_FromRightToLeft, "ST_TEN|ST_KING|ST_WILD|ST_WILD|ST_WILD")]
	public void ARunOfWildsThatStartsTheLinePaysAsWilds (ECheckPayLinesType _CheckType, string _Reels)
	{
		Open (Slot, _Reels.Split ('|'));
		((CSlotMachineLuckyLadysCharm)m_Slot).CheckType = _CheckType;
		Run ("click StartSpin", "wait 4");
		Assert.Equal (10 * 250, Win);
	}

	[Fact]
	public void TwoScattersHoldBackTheLastReelsThenPayTheTotalBetWithoutFreeSpins ()
	{
		Open (Slot, "ST_SCATTER,ST_TEN,ST_JACK", "ST_QUEEN", "ST_SCATTER,ST_TEN,ST_JACK", "ST_KING", "ST_ACE");
		Run ("click StartSpin", "wait 4");
		// At 4 s the held-back reels have not landed, so nothing has been paid yet.
		Assert.Equal (0, Win);
		Run ("wait 3");
		// Two scatters pay twice the total bet of 1 × 10 lines.
		Assert.Equal (2 * 1 * 10, Win);
		Assert.True (Interactable ("TakeButton"));
		Run ("wait 12");
		Assert.False (IsBonusGame);
		Assert.False (Active ("BonusGame.Panel"));
	}
}
