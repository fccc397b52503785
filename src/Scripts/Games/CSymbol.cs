using UnityEngine;

/// <summary>
/// One cell of a reel: the symbol type it shows, what that type pays, and its look
/// (base, grayscale or dark, with or without the won animation).
/// </summary>
public class CSymbol<TType> : MonoBehaviour where TType : struct, System.Enum
{
	public const string LookBase = "base";
	public const string LookGray = "gray";
	public const string LookDark = "dark";

	TType m_Type;
	CSymbolPays m_Pays;
	string m_Look = LookBase;
	bool m_IsWonEffect;
	EWonType m_WonType;

	public void SetSymbol (TType _Type, CSymbolPays _Pays)
	{
		m_Type = _Type;
		m_Pays = _Pays;
	}

	public TType GetSymbolType ()
	{
		return m_Type;
	}

	public int GetMinSize ()
	{
		return m_Pays.MinSize;
	}

	public int GetCost (int _Count)
	{
		return m_Pays.GetCost (_Count);
	}

	public void ShowWonEffect (EWonType _Type)
	{
		m_Look = LookBase;
		m_IsWonEffect = true;
		m_WonType = _Type;
	}

	public void HideWonEffect ()
	{
		m_IsWonEffect = false;
	}

	public void SetGrayScaleMode ()
	{
		m_Look = LookGray;
	}

	public void SetBaseColor ()
	{
		m_Look = LookBase;
	}

	public void SetDarkColor ()
	{
		m_Look = LookDark;
	}

	public override string ToString ()
	{
		return m_Type + (m_Look == LookBase ? "" : "(" + m_Look + ")") + (m_IsWonEffect ? "*" + m_WonType : "");
	}
}
