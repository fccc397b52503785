using Xunit;

/// <summary>
/// A wild in a line of another symbol, also as its first symbol, stands in for it and doubles the line (in the slots
/// whose code says so); a line of wilds alone pays the wild's own cost, not doubled, where the code says so (a line of books pays
/// once, as a line; its scatter pay for the total bet comes on top).
/// </summary>
public class WildLineTests : SlotPlay
{
	/// <summary>The slot, its five reels (a line reads from the left), and the win on ten lines at bet 1.</summary>
	public static readonly TheoryData<string, string, long> Lines = new TheoryData<string, string, long> {
		{ "LuckyLadysCharm", "ST_KING|ST_WILD|ST_KING|ST_TEN|ST_TEN", 10 * 2 * 10 },
		{ "DolphinAndPearls", "ST_KING|ST_WILD|ST_KING|ST_TEN|ST_JACK", 10 * 2 * 10 },
		{ "DolphinAndPearlsDeluxe", "ST_WILD|ST_KING|ST_KING|ST_TEN|ST_JACK", 10 * 2 * 10 },
		{ "FlamingFruit", "ST_BELL|ST_WILD|ST_BELL|ST_LEMON|ST_ORANGE", 15 * 2 * 10 },
		{ "GryphonTreasuresDeluxe", "ST_KING|ST_WILD|ST_KING|ST_TEN|ST_JACK", 10 * 2 * 10 },
		{ "GryphonTreasuresDeluxe", "ST_WILD|ST_WILD|ST_WILD|ST_TEN|ST_JACK", 250 * 10 },
		{ "WildAfrica", "ST_KING|ST_WILD|ST_KING|ST_TEN|ST_JACK", 10 * 2 * 10 },
		{ "BookOfRa", "ST_WILD|ST_WILD|ST_WILD|ST_WILD|ST_WILD", 200 * 10 + 200 * 10 },
		{ "BookOfRaDeluxe", "ST_WILD|ST_WILD|ST_WILD|ST_WILD|ST_WILD", 200 * 10 + 200 * 10 },
		{ "PoseidonsTreasures", "ST_WILD|ST_WILD|ST_WILD|ST_WILD|ST_WILD", 200 * 10 + 200 * 10 },
	};

	/// <summary>
	/// Worked numbers: 10 * 2 * 10 is the line pay, doubled by the wild, on ten lines. Three wilds
	/// in GryphonTreasuresDeluxe pay 250 * 10, not doubled. Five books pay 200 per line plus 200 as
	/// a scatter on the total bet of 10.
	/// </summary>
	[Theory, MemberData (nameof (Lines))]
	public void AWildDoublesALineOfAnotherSymbol (string _Slot, string _Reels, long _Win)
	{
		Open (_Slot, _Reels.Split ('|'));
		// The 7 s wait covers the whole spin before Win is read.
		Run ("click StartSpin", "wait 7");
		Assert.Equal (_Win, Win);
	}
}
