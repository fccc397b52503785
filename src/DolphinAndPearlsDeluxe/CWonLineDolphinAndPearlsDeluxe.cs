/*
 * Fits the shared won line to CSymbolDolphinAndPearlsDeluxe cells and
 * ESymbolTypeDolphinAndPearlsDeluxe types, adding nothing beyond the base.
 */
using System.Collections.Generic;
using UnityEngine;

public class CWonLineDolphinAndPearlsDeluxe : CWonLine<CSymbolDolphinAndPearlsDeluxe, ESymbolTypeDolphinAndPearlsDeluxe>
{
	/// <summary>
	/// Every argument goes to the base unchanged.
	/// </summary>
	public CWonLineDolphinAndPearlsDeluxe (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<CSymbolDolphinAndPearlsDeluxe> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip)
		: base (_Cost, _PayLine, _CellIndexes, _Symbols, _ShowTime, _Type, _Audio, _Clip)
	{
	}
}
