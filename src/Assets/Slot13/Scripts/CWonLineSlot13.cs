/*
 * A won line of this slot's symbols; its constructor passes every argument unchanged to CWonLine,
 * from cost and pay line to sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class CWonLineSlot13 : CWonLine<CSymbolSlot13, ESymbolTypeSlot13>
{
	public CWonLineSlot13 (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<CSymbolSlot13> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip)
		: base (_Cost, _PayLine, _CellIndexes, _Symbols, _ShowTime, _Type, _Audio, _Clip)
	{
	}
}
