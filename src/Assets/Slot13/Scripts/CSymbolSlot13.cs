using UnityEngine;

/// <summary>Slot 13's symbol: drawn by its SpriteRenderer; under a sticky wild it plays as the wild.</summary>
[RequireComponent (typeof(SpriteRenderer))]
public class CSymbolSlot13 : CSymbol<ESymbolTypeSlot13>
{
	ESymbolTypeSlot13 m_TypeUnderWild;

	public ESymbolTypeSlot13 Type { get { return GetSymbolType (); } }

	public void SetTypeWild ()
	{
		m_TypeUnderWild = GetSymbolType ();
		SetType (ESymbolTypeSlot13.ST_WILD);
	}

	public void RestoreFromTypeWild ()
	{
		SetType (m_TypeUnderWild);
	}

	public void RunAnimScatterPlusOne ()
	{
		ShowWonEffect (EWonType.WT_SCATTER);
	}
}
