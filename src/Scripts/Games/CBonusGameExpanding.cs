using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Free spins with an expanding symbol (the book slots): as they are won, a paying symbol other than the book is
/// picked and the bonus reels load it; when they end, the reels show their own symbols again.
/// </summary>
public class CBonusGameExpanding<TType> : CBonusGame where TType : struct, Enum
{
	Action<TType> m_SetBonusIconType;
	Action m_LoadSymbolInBonusReel;
	Action m_RestoreSymbolInBonusReel;
	TType m_Book;

	protected void Init (Action<bool, bool> _OnHidedBonusPanel, Action<bool> _SetCurrentReel, Func<int> _GetBonusSpinCount, Func<long> _GetWinSum, GameObject _Background,
		Action<TType> _SetBonusIconType, Action _LoadSymbolInBonusReel, Action _RestoreSymbolInBonusReel, TType _Book)
	{
		m_SetBonusIconType = _SetBonusIconType;
		m_LoadSymbolInBonusReel = _LoadSymbolInBonusReel;
		m_RestoreSymbolInBonusReel = _RestoreSymbolInBonusReel;
		m_Book = _Book;
		Init (_OnHidedBonusPanel, _SetCurrentReel, _GetBonusSpinCount, _GetWinSum, _Background);
	}

	protected override string StartFreeSpins ()
	{
		List<TType> Symbols = new List<TType> ();
		foreach (TType Type in Enum.GetValues (typeof(TType)))
			if (Convert.ToInt32 (Type) >= 0 && !Type.Equals (m_Book))
				Symbols.Add (Type);
		TType Expanding = Symbols [UnityEngine.Random.Range (0, Symbols.Count)];
		m_SetBonusIconType (Expanding);
		m_LoadSymbolInBonusReel ();
		return " " + Expanding;
	}

	protected override void FinishFreeSpins ()
	{
		m_RestoreSymbolInBonusReel ();
	}
}
