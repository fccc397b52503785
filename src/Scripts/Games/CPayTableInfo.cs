using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>The info menu's pay table: one text a symbol with what each run pays for the current bet.</summary>
public class CPayTableInfo : MonoBehaviour
{
	public CSymbolPays[] SymbolPays = null;
	public TextMeshProUGUI[] PayTexts = null;

	public void UpdatePayInfoControls (int _Bet, int _LinesCount)
	{
		for (int i = 0; i < SymbolPays.Length && i < PayTexts.Length; ++i) {
			CSymbolPays Pays = SymbolPays [i];
			long Multiplier = Pays.IsScatter ? (long)_Bet * _LinesCount : _Bet;
			List<string> Runs = new List<string> ();
			for (int Count = Pays.Costs.Length - 1; Count >= Pays.MinSize && Count > 0; --Count)
				Runs.Add (Count + "x " + UserManager.Instance.FormatResult (Pays.GetCost (Count) * Multiplier));
			PayTexts [i].text = Pays.Name + ": " + string.Join ("  ", Runs);
		}
	}
}
