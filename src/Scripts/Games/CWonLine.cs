using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A won line as the slot presents it: its pay line drawn with the won cells outlined, its own symbols in colour
/// and animated, and its sound on the first pass.
/// </summary>
public class CWonLine<TSymbol, TType> where TSymbol : CSymbol<TType> where TType : struct, System.Enum
{
	long m_Cost;
	CPayLine m_PayLine;
	List<int> m_CellIndexes;
	List<TSymbol> m_Symbols;
	float m_ShowTime;
	EWonType m_Type;
	AudioSource m_Audio;
	AudioClip m_Clip;

	public CWonLine (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<TSymbol> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip)
	{
		m_Cost = _Cost;
		m_PayLine = _PayLine;
		m_CellIndexes = _CellIndexes;
		m_Symbols = _Symbols;
		m_ShowTime = _ShowTime;
		m_Type = _Type;
		m_Audio = _Audio;
		m_Clip = _Clip;
	}

	public float GetShowTime ()
	{
		return m_ShowTime;
	}

	public bool IsScatter ()
	{
		return m_Type == EWonType.WT_SCATTER;
	}

	public void ShowWonEffect (bool _IsFirstTime)
	{
		m_PayLine.SetLabelBaseColor ();
		m_PayLine.ShowOutLines (m_CellIndexes, m_Cost);
		foreach (TSymbol Symbol in m_Symbols) {
			Symbol.SetBaseColor ();
			Symbol.ShowWonEffect (m_Type);
		}
		if (_IsFirstTime || m_Type == EWonType.WT_BONUS)
			m_Audio.PlayOneShot (m_Clip);
	}

	public void HideWonEffect (bool _IsHideSymbols = false)
	{
		m_PayLine.HideOutLines ();
		foreach (TSymbol Symbol in m_Symbols)
			Symbol.HideWonEffect ();
	}
}
