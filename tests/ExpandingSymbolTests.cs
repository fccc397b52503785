/*
 * Plays the first free spin of each book slot on rigged bonus reels that hold the expanding symbol
 * on reels 0, 2 and 4 only. Through reflection it checks that reel 0 shows the symbol expanded,
 * that the win is its three-reel pay on ten lines, and that the expansion is undone later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The book slots' own: in free spins the expanding symbol covers the reels that hold it and pays on every line by the number of those reels.</summary>
public class ExpandingSymbolTests : SlotPlay
{
	public static readonly TheoryData<string> Slots = new TheoryData<string> { "BookOfRa", "BookOfRaDeluxe", "PoseidonsTreasures" };

	[Theory, MemberData (nameof (Slots))]
	public void TheExpandingSymbolPaysOnEveryLineInFreeSpinsAndIsUndoneAfterwards (string _Slot)
	{
		Open (_Slot);
		Run ("click OnCheatBonusButtonClick");
		MonoBehaviour Reel0 = Obj ("BonusReel0").GetComponents<MonoBehaviour> () [0];
		Type SymbolType = Reel0.GetType ().GetField ("Strip").FieldType.GetElementType ();
		string Expanding = Enum.ToObject (SymbolType, Get<int> ("m_BonusIconType")).ToString ();
		List<string> Others = new List<string> { "ST_TEN", "ST_JACK", "ST_QUEEN", "ST_KING", "ST_ACE" };
		// If the expanding symbol is one of these five, removing it keeps the four fillers used
		// below distinct from it.
		Others.Remove (Expanding);
		string Reel = Expanding + "," + Others [0] + "," + Others [1];
		// Reels 1 and 3 never hold the expanding symbol, so only the expansion over reels 0, 2 and
		// 4 can pay.
		string[] Strips = { Expanding + "," + Expanding + "," + Others [0], Others [2], Reel, Others [3], Reel };
		for (int i = 0; i < Strips.Length; ++i)
			SetStrip ("BonusReel" + i, Strips [i]);
		// SymbolPays is indexed by the symbol's enum value, the same value read from
		// m_BonusIconType.
		CSymbolPays Pays = ((CSymbolPays[])Reel0.GetType ().GetField ("SymbolPays").GetValue (Reel0)) [(int)Enum.Parse (SymbolType, Expanding)];
		Run ("wait 8");
		Assert.Contains ("=" + Expanding, ReelText (Reel0));
		for (int i = 0; i < 50 && Win < Pays.GetCost (3) * 10; ++i)
			Run ("wait 0.1");
		Run ("wait 1");
		// The expected win is three reels at bet 1 on 10 lines; the polls before and after allow
		// at most 5 s and 4 s.
		Assert.Equal (Pays.GetCost (3) * 1 * 10, Win);
		for (int i = 0; i < 40 && ReelText (Reel0).Contains ("="); ++i)
			Run ("wait 0.1");
		Assert.DoesNotContain ("=", ReelText (Reel0));
	}

	static string ReelText (MonoBehaviour _Reel)
	{
		List<string> Symbols = new List<string> ();
		foreach (object Symbol in (IList)_Reel.GetType ().GetField ("m_Symbols").GetValue (_Reel))
			Symbols.Add (Symbol.ToString ());
		return string.Join (" ", Symbols);
	}
}
