using Xunit;

/// <summary>In the slots whose code says so, a free spin pays its lines three times over.</summary>
public class FreeSpinTests : SlotPlay
{
	/// <summary>The slot, its five bonus reels (a wild-doubled line of kings from the left), and the first free spin's win at bet 1 on ten lines.</summary>
	public static readonly TheoryData<string, string, long> Spins = new TheoryData<string, string, long> {
		{ "LuckyLadysCharm", "ST_KING|ST_WILD|ST_KING|ST_TEN|ST_TEN", 10 * 2 * 3 * 10 },
		{ "PharaohsGold2", "ST_KING|ST_WILD|ST_KING|ST_TEN|ST_JACK", 10 * 2 * 3 * 10 },
		{ "WildNightHunter", "ST_KING|ST_WILD|ST_KING|ST_TEN|ST_JACK", 10 * 2 * 3 * 10 },
	};

	[Theory, MemberData (nameof (Spins))]
	public void AFreeSpinPaysTriple (string _Slot, string _Reels, long _Win)
	{
		Open (_Slot);
		string[] Reels = _Reels.Split ('|');
		// The strips go in before the cheat so that the first free spin lands them.
		for (int i = 0; i < Reels.Length; ++i)
			SetStrip ("BonusReel" + i, Reels [i]);
		Run ("click OnCheatBonusButtonClick", "wait 7.5");
		// The line pay, doubled by the wild and tripled as a free spin, on ten lines.
		Assert.Equal (_Win, Win);
	}
}
