/*
 * A spin sets a target Offset entries on from the current position, wrapped round the strip. While
 * time is left, Update only scrolls what the cells show; when it runs out, the reel jumps to the
 * target, so where it lands never depends on frame times or speed. Init must run first to bind the
 * landing callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A reel: a strip of symbol types scrolled under SymbolsCount visible cells (row 0 at the bottom).
/// A spin lands Offset symbols on from where it started, after its time and stop delay; on landing it reports each
/// visible row with OnSymbolFinished, then the landing once with OnSymbolStopped (StartSpin returns 1).
/// </summary>
public class CReel<TSymbol, TType> : MonoBehaviour where TSymbol : CSymbol<TType> where TType : struct, Enum
{
	public TType[] Strip = null;
	public CSymbolPays[] SymbolPays = null;
	public List<TSymbol> m_Symbols = new List<TSymbol> ();

	/// <summary>
	/// Entries scrolled per second per unit of speed: speed 0.5 over a 0.1 s frame moves 1 entry.
	/// </summary>
	const float ScrollSymbolsPerSpeed = 20.0f;

	int m_ReelIndex;
	TType m_ScatterType;
	Action<int, int, TSymbol> m_OnSymbolFinished;
	Action<int, int, TSymbol> m_OnSymbolStopped;
	int m_Position;
	int m_Target;
	bool m_IsSpinning;
	float m_SpinTimeLeft;
	float m_Speed;
	float m_Scroll;

	protected void Init (int _ReelIndex, TType _ScatterType, Action<int, int, TSymbol> _OnSymbolFinished, Action<int, int, TSymbol> _OnSymbolStopped)
	{
		m_ReelIndex = _ReelIndex;
		m_ScatterType = _ScatterType;
		m_OnSymbolFinished = _OnSymbolFinished;
		m_OnSymbolStopped = _OnSymbolStopped;
		ShowStrip (m_Position);
	}

	public void MoveOn (int _Offset)
	{
		m_Position = Wrap (m_Position + _Offset);
		ShowStrip (m_Position);
	}

	/// <summary>
	/// Tries Offset, Offset + 1 and on over one full turn; the first window with no scatter wins,
	/// otherwise Offset is returned.
	/// </summary>
	public int GetSpinOffsetWithoutScatter (int _Offset)
	{
		for (int i = 0; i < Strip.Length; ++i) {
			if (!HasScatter (Wrap (m_Position + _Offset + i)))
				return _Offset + i;
		}
		return _Offset;
	}

	public int StartSpin (float _SpinTime, float _SpinSpeed, float _StopDelay, int _Offset)
	{
		m_Target = Wrap (m_Position + _Offset);
		m_SpinTimeLeft = _SpinTime + _StopDelay;
		m_Speed = _SpinSpeed;
		m_Scroll = 0.0f;
		m_IsSpinning = true;
		return 1;
	}

	public void StopSpin ()
	{
		// Zero time left lands the reel on the next Update.
		if (m_IsSpinning)
			m_SpinTimeLeft = 0.0f;
	}

	public void ContinueSpin (float _Time, float _Speed)
	{
		if (!m_IsSpinning)
			return;
		// Max means this only ever lengthens the spin.
		m_SpinTimeLeft = Math.Max (m_SpinTimeLeft, _Time);
		m_Speed = _Speed;
	}

	void Update ()
	{
		if (!m_IsSpinning)
			return;
		m_SpinTimeLeft -= Time.deltaTime;
		if (m_SpinTimeLeft > 0.0f) {
			m_Scroll += m_Speed * ScrollSymbolsPerSpeed * Time.deltaTime;
			ShowStrip (Wrap (m_Position + (int)m_Scroll));
			return;
		}
		m_IsSpinning = false;
		// Landing on the target, not the scroll, fixes the result.
		m_Position = m_Target;
		ShowStrip (m_Position);
		for (int Row = 0; Row < CSlotMachineBase.SymbolsCount; ++Row)
			m_OnSymbolFinished (m_ReelIndex, Row, m_Symbols [Row]);
		// The top row then stands for the reel's single stop.
		m_OnSymbolStopped (m_ReelIndex, CSlotMachineBase.SymbolsCount - 1, m_Symbols [CSlotMachineBase.SymbolsCount - 1]);
	}

	void ShowStrip (int _Position)
	{
		for (int Row = 0; Row < m_Symbols.Count; ++Row) {
			m_Symbols [Row].SetSymbol (Strip [Wrap (_Position + Row)], SymbolPays);
		}
	}

	bool HasScatter (int _Position)
	{
		for (int Row = 0; Row < CSlotMachineBase.SymbolsCount; ++Row) {
			if (Strip [Wrap (_Position + Row)].Equals (m_ScatterType))
				return true;
		}
		return false;
	}

	int Wrap (int _Position)
	{
		// C# % keeps the sign, so adding Length brings negatives into range: with length 10, -3
		// gives 7.
		return ((_Position % Strip.Length) + Strip.Length) % Strip.Length;
	}
}
