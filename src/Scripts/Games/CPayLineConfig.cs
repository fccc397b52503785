using UnityEngine;

/// <summary>
/// The pay lines' data: m_Cells[line * ReelsCount * SymbolsCount + row * ReelsCount + reel] is true for the cell
/// a line takes on each reel; m_Colors[line] its colour.
/// </summary>
public class CPayLineConfig : MonoBehaviour
{
	public const int MaxLinesCount = 243;

	public int LinesCount = 0;
	public int CurrentMaxLinesCount = 0;
	public float LeftLabelX = -3.7f;
	public float RighLabelX = 3.7f;
	public bool[] m_Cells = new bool[MaxLinesCount * CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount];
	public Color[] m_Colors = new Color[MaxLinesCount];
	public Color m_ScatterColor;

	public int GetLinesCount ()
	{
		return LinesCount;
	}

	public Color GetLineColor (int _LineIndex)
	{
		return m_Colors [_LineIndex];
	}

	public Color GetScatterColor ()
	{
		return m_ScatterColor;
	}

	public Vector2[] GetLineCells (int _LineIndex)
	{
		Vector2[] Cells = new Vector2[CSlotMachineBase.ReelsCount];
		for (int Reel = 0; Reel < CSlotMachineBase.ReelsCount; ++Reel) {
			for (int Row = 0; Row < CSlotMachineBase.SymbolsCount; ++Row) {
				if (m_Cells [(_LineIndex * CSlotMachineBase.SymbolsCount + Row) * CSlotMachineBase.ReelsCount + Reel])
					Cells [Reel] = new Vector2 (Reel, Row);
			}
		}
		return Cells;
	}
}
