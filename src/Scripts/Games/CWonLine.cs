using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A won line as the slot presents it: its pay line drawn with the won cells outlined, its own symbols in colour
/// and animated, and its sound on the first pass.
/// </summary>
public class CWonLine<TSymbol, TType> where TSymbol : CSymbol<TType> where TType : struct, System.Enum
{
	public long m_ScoreValue;
	public CPayLine m_PayLine;
	public List<int> m_OutLineCells;
	public List<TSymbol> m_Symbols;
	public EWonType m_WonType;
	float m_ShowTime;
	AudioSource m_Audio;
	AudioClip m_Clip;

	public CWonLine (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<TSymbol> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip)
	{
		Init (_Cost, _PayLine, _CellIndexes, _Symbols, _ShowTime, _Type, _Audio, _Clip);
	}

	protected void Init (long _Cost, CPayLine _PayLine, List<int> _CellIndexes, List<TSymbol> _Symbols, float _ShowTime, EWonType _Type, AudioSource _Audio, AudioClip _Clip)
	{
		m_ScoreValue = _Cost;
		m_PayLine = _PayLine;
		m_OutLineCells = _CellIndexes;
		m_Symbols = _Symbols;
		m_ShowTime = _ShowTime;
		m_WonType = _Type;
		m_Audio = _Audio;
		m_Clip = _Clip;
	}

	public float GetShowTime ()
	{
		return m_ShowTime;
	}

	public bool IsScatter ()
	{
		return m_WonType == EWonType.WT_SCATTER;
	}

	public void ShowWonEffect (bool _IsFirstTime)
	{
		m_PayLine.SetLabelBaseColor ();
		m_PayLine.ShowOutLines (m_OutLineCells, m_ScoreValue);
		foreach (TSymbol Symbol in m_Symbols) {
			Symbol.SetBaseColor ();
			Symbol.ShowWonEffect (m_WonType);
		}
		if (_IsFirstTime || m_WonType == EWonType.WT_BONUS)
			m_Audio.PlayOneShot (m_Clip);
	}

	public void HideWonEffect (bool _IsHideSymbols = false)
	{
		m_PayLine.HideOutLines ();
		foreach (TSymbol Symbol in m_Symbols)
			Symbol.HideWonEffect ();
	}
}
