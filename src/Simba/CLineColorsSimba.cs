using UnityEngine;

/// <summary>The colours of Simba's 243 ways, handed out in turn, and of its scatter line.</summary>
public class CLineColorsSimba : MonoBehaviour
{
	public Color ScatterColor;
	/// <summary>
	/// Used in turn by InitPayLines. It must hold at least one colour, because index 0 is read
	/// before the index wraps.
	/// </summary>
	public Color[] LineColors = null;
}
