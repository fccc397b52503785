using UnityEngine;

/// <summary>
/// One cell of a reel: the symbol type it shows, what that type pays, and its look
/// (base, grayscale or dark, with or without the won animation, or showing an expanding symbol).
/// </summary>
public class CSymbol<TType> : MonoBehaviour where TType : struct, System.Enum
{
	public const string LookBase = "base";
	public const string LookGray = "gray";
	public const string LookDark = "dark";

	TType m_Type;
	CSymbolPays[] m_Pays;
	string m_Look = LookBase;
	bool m_IsWonEffect;
	EWonType m_WonType;
	string m_ExpandedAs;

	/// <summary>Shows this type; _Pays is every type's pays, by type.</summary>
	public void SetSymbol (TType _Type, CSymbolPays[] _Pays)
	{
		m_Type = _Type;
		m_Pays = _Pays;
		m_ExpandedAs = null;
	}

	/// <summary>Takes another type's part (its pays too) without the reel moving.</summary>
	protected void SetType (TType _Type)
	{
		m_Type = _Type;
	}

	public TType GetSymbolType ()
	{
		return m_Type;
	}

	public int GetMinSize ()
	{
		return m_Pays [System.Convert.ToInt32 (m_Type)].MinSize;
	}

	public int GetCost (int _Count)
	{
		return m_Pays [System.Convert.ToInt32 (m_Type)].GetCost (_Count);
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

	public void SetDefaultMode ()
	{
		m_Look = LookBase;
	}

	/// <summary>The look of this symbol's type, which an expanding symbol lends to the other cells of its reel.</summary>
	public RuntimeAnimatorController GetAnimatorController ()
	{
		RuntimeAnimatorController Controller = new RuntimeAnimatorController ();
		Controller.name = m_Type.ToString ();
		return Controller;
	}

	public void SetBonusAnimatorController (RuntimeAnimatorController _Controller)
	{
		m_ExpandedAs = _Controller.name;
	}

	public void SetBaseAnimatorController ()
	{
		m_ExpandedAs = null;
	}

	/// <summary>Shows the symbol's own icon again, as the free spins' reels start.</summary>
	public void SetSymbolInIcon ()
	{
		SetBaseAnimatorController ();
	}

	public override string ToString ()
	{
		return m_Type + (m_ExpandedAs == null ? "" : "=" + m_ExpandedAs) + (m_Look == LookBase ? "" : "(" + m_Look + ")") + (m_IsWonEffect ? "*" + m_WonType : "");
	}
}
