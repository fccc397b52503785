/// <summary>What one symbol type pays: Costs[n] for a run of n (× the line bet; × the total bet for a scatter).</summary>
[System.Serializable]
public class CSymbolPays
{
	public string Name;
	public int MinSize;
	public int[] Costs;
	public bool IsScatter;

	public int GetCost (int _Count)
	{
		if (_Count < MinSize || Costs.Length == 0)
			return 0;
		return Costs [System.Math.Min (_Count, Costs.Length - 1)];
	}
}
