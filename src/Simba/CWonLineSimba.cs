using System.Collections.Generic;
using UnityEngine;

public class CWonLineSimba : CWonLine<CSymbolSimba, ESymbolTypeSimba>
{
	/// <summary>
	/// The symbol type this line was counted for; both the constructor and InitWonLineSimba set it.
	/// </summary>
	public ESymbolTypeSimba m_CheckingSymbolType;

	public CWonLineSimba (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<CSymbolSimba> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip, ESymbolTypeSimba _CheckingSymbolType)
		: base (_Cost, _PayLine, _CellIndexes, _Symbols, _ShowTime, _Type, _Audio, _Clip)
	{
		m_CheckingSymbolType = _CheckingSymbolType;
	}

	/// <summary>Takes the place of this line with a longer one of the same symbol on the same cells.</summary>
	public void InitWonLineSimba (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<CSymbolSimba> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip, ESymbolTypeSimba _CheckingSymbolType)
	{
		Init (_Cost, _PayLine, _CellIndexes, _Symbols, _ShowTime, _Type, _Audio, _Clip);
		// Init does not take the checking type, so it is set here, as in the constructor.
		m_CheckingSymbolType = _CheckingSymbolType;
	}
}
