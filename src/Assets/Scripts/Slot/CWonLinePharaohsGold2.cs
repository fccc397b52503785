/*
 * A won line of this slot's symbols; its constructor passes cost, pay line, cell indexes, symbols,
 * show time, win type and sound unchanged to CWonLine.
 */
using System.Collections.Generic;
using UnityEngine;

public class CWonLinePharaohsGold2 : CWonLine<CSymbolPharaohsGold2, ESymbolTypePharaohsGold2>
{
	public CWonLinePharaohsGold2 (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<CSymbolPharaohsGold2> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip)
		: base (_Cost, _PayLine, _CellIndexes, _Symbols, _ShowTime, _Type, _Audio, _Clip)
	{
	}
}
