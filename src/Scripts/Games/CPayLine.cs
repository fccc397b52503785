using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pay line: its cells (one per reel, or a scatter's cells), its number labels at both sides, the line drawn
/// when shown, and outlines round the won cells with the line's win.
/// </summary>
public class CPayLine : MonoBehaviour
{
	public Vector2[] Cells = null;

	int m_LineIndex;
	bool m_IsScatter;
	bool m_IsLabelVisible;
	bool m_IsLabelDark;
	bool m_IsLineVisible;
	List<int> m_OutLines = new List<int> ();
	long m_Cost;
	Vector2 m_LeftLabelPos;
	Vector2 m_RightLabelPos;

	public void Init (CSlotMachineBase _Slot, int _LineIndex, int _LinesCount, Color _Color, Vector2[] _Cells, bool _IsScatter, float _LeftLabelX, float _RightLabelX, bool _IsLeftLabel, bool _IsRightLabel)
	{
		m_LineIndex = _LineIndex;
		m_IsScatter = _IsScatter;
		Cells = _Cells;
		m_IsLabelVisible = !_IsScatter && (_IsLeftLabel || _IsRightLabel);
		if (m_IsLabelVisible && _IsLeftLabel)
			m_LeftLabelPos = new Vector2 (_LeftLabelX, _Slot.CoordToPos (_Cells [0]).y + _Slot.GetLeftLabelPositionYOffset ((int)_Cells [0].y));
		if (m_IsLabelVisible && _IsRightLabel)
			m_RightLabelPos = new Vector2 (_RightLabelX, _Slot.CoordToPos (_Cells [_Cells.Length - 1]).y + _Slot.GetRightLabelPositionYOffset ((int)_Cells [_Cells.Length - 1].y));
	}

	/// <summary>An active line: its labels, and the line itself unless the info menu covers it.</summary>
	public void ShowLine (bool _IsMenuInfoActive)
	{
		m_IsLabelVisible = !m_IsScatter;
		m_IsLineVisible = !_IsMenuInfoActive;
	}

	public void HideLine ()
	{
		m_IsLabelVisible = false;
		m_IsLineVisible = false;
		m_OutLines.Clear ();
	}

	public void ShowOutLines (List<int> _CellIndexes, long _Cost)
	{
		m_IsLineVisible = true;
		m_OutLines = new List<int> (_CellIndexes);
		m_Cost = _Cost;
	}

	public void HideOutLines ()
	{
		m_IsLineVisible = false;
		m_OutLines.Clear ();
	}

	public void SetLabelBaseColor ()
	{
		m_IsLabelDark = false;
	}

	public void SetLabelDarkColor ()
	{
		m_IsLabelDark = true;
	}

	public override string ToString ()
	{
		string Text = (m_IsScatter ? "scatter" : "line " + (m_LineIndex + 1)) + (m_IsLineVisible ? " drawn" : "") + (m_IsLabelDark ? " dark" : "");
		if (m_OutLines.Count > 0) {
			List<string> Outlined = new List<string> ();
			foreach (int Index in m_OutLines)
				Outlined.Add (Cells [Index].x + ":" + Cells [Index].y);
			Text += " won " + m_Cost + " at " + string.Join (" ", Outlined);
		}
		return Text;
	}
}
