/*
 * Fits the shared won line to CSymbolBookOfRa cells and ESymbolTypeBookOfRa types, adding nothing
 * beyond the base.
 */
using System.Collections.Generic;
using UnityEngine;

public class CWonLineBookOfRa : CWonLine<CSymbolBookOfRa, ESymbolTypeBookOfRa>
{
	/// <summary>
	/// Forwards every argument to the base unchanged.
	/// </summary>
	public CWonLineBookOfRa (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<CSymbolBookOfRa> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip)
		: base (_Cost, _PayLine, _CellIndexes, _Symbols, _ShowTime, _Type, _Audio, _Clip)
	{
	}
}
