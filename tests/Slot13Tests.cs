using Xunit;

/// <summary>Slot 13's own: in free spins a wild that lands is copied over its cell and plays as a wild in the next spin.</summary>
public class Slot13Tests : SlotPlay
{
	[Fact]
	public void AWildStaysInPlaceForTheNextFreeSpin ()
	{
		Open ("Slot13");
		string[] Reels = { "ST_TEN", "ST_JACK", "ST_WILD,ST_QUEEN,ST_KING", "ST_ACE", "ST_NINE" };
		for (int i = 0; i < Reels.Length; ++i)
			SetStrip ("BonusReel" + i, Reels [i]);
		Run ("click OnCheatBonusButtonClick", "wait 7.5");
		CReelSlot13 Reel = Obj ("BonusReel2").GetComponent<CReelSlot13> ();
		// This is the row where the wild landed on reel 2. Its clone is the copy held over that
		// cell.
		int Row = Reel.m_Symbols.FindIndex (delegate(CSymbolSlot13 s) { return s.Type == ESymbolTypeSlot13.ST_WILD; });
		Assert.NotNull (Obj ("BonusReel2.Symbol" + Row + "(Clone)"));
		Assert.Equal (0, Win);
		// Reel 2 holds a queen, so the kings can pay only through the held wild.
		string[] Next = { "ST_KING", "ST_KING", "ST_QUEEN", "ST_KING", "ST_NINE" };
		for (int i = 0; i < Next.Length; ++i)
			SetStrip ("BonusReel" + i, Next [i]);
		Run ("wait 5");
		Assert.True (Win > 0);
		Assert.NotNull (Obj ("BonusReel2.Symbol" + Row + "(Clone)"));
	}
}
