using System;
using System.Collections.Generic;
using Xunit;

/// <summary>Book of Ra's own: in free spins the expanding symbol covers the reels that hold it and pays on every line.</summary>
public class BookOfRaTests : SlotPlay
{
	[Fact]
	public void TheExpandingSymbolPaysOnEveryLineInFreeSpinsAndIsUndoneByTheNextSpin ()
	{
		Open ("BookOfRa");
		Run ("click OnCheatBonusButtonClick");
		string Expanding = ((ESymbolTypeBookOfRa)Get<int> ("m_BonusIconType")).ToString ();
		List<string> Others = new List<string> { "ST_TEN", "ST_JACK", "ST_QUEEN", "ST_KING", "ST_ACE", "ST_SCARAB" };
		Others.Remove (Expanding);
		string Reel = Expanding + "," + Others [0] + "," + Others [1];
		string[] Strips = { Reel, Others [2], Reel, Others [3], Reel };
		for (int i = 0; i < Strips.Length; ++i)
			SetStrip ("BonusReel" + i, Strips [i]);
		CSymbolPays Pays = Obj ("BonusReel0").GetComponent<CReelBookOfRa> ().SymbolPays [(int)Enum.Parse (typeof(ESymbolTypeBookOfRa), Expanding)];
		Run ("wait 8");
		Assert.Contains ("=" + Expanding, ReelText ());
		for (int i = 0; i < 50 && Win < Pays.GetCost (3) * 10; ++i)
			Run ("wait 0.1");
		Assert.Equal (Pays.GetCost (3) * 1 * 10, Win);
		Run ("wait 1");
		Assert.DoesNotContain ("=", ReelText ());
	}

	static string ReelText ()
	{
		return string.Join (" ", Obj ("BonusReel0").GetComponent<CReelBookOfRa> ().m_Symbols);
	}
}
