/*
 * Runs a card gamble against one open dealer card. Init is protected, so a subclass calls it; it
 * stores the owner's four callbacks and closes the panel. ShowPanel deals a random dealer rank,
 * four closed cards and the current win as the stake, and turns selection on. The first card
 * picked draws its own rank, and after RevealTime the result goes to the finished callback.
 * HidePanel ends the round and, after HideTime, closes the panel and calls the hidden callback.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The gamble: the dealer's card is open, the player picks one of four closed cards (SelectCard1..4, as their
/// buttons call); a higher card doubles the win, a lower one loses it, an equal one is a dead heat.
/// Each ShowPanel deals a new round.
/// </summary>
public class CRiskGame : MonoBehaviour
{
	/// <summary>
	/// A card's rank is its index here, so 2 is lowest and A (12) highest; suits never count.
	/// </summary>
	static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
	static readonly string[] Suits = { "S", "H", "D", "C" };
	public const int PlayerCardsCount = 4;

	public GameObject Panel = null;
	public TextMeshProUGUI DealerCardText = null;
	public TextMeshProUGUI[] PlayerCardTexts = null;
	public TextMeshProUGUI StakeText = null;
	public float RevealTime = 1.0f;
	public float HideTime = 0.3f;

	Action m_OnCardSelected;
	Action<ERiskResult> m_OnFinished;
	Action m_OnHided;
	Func<long> m_GetWinSum;
	int m_DealerRank;
	bool m_CanSelect;

	protected void Init (Action _OnCardSelected, Action<ERiskResult> _OnFinished, Action _OnHided, Func<long> _GetWinSum)
	{
		m_OnCardSelected = _OnCardSelected;
		m_OnFinished = _OnFinished;
		m_OnHided = _OnHided;
		m_GetWinSum = _GetWinSum;
		Panel.SetActive (false);
	}

	public void ShowPanel ()
	{
		Panel.SetActive (true);
		m_DealerRank = UnityEngine.Random.Range (0, Ranks.Length);
		DealerCardText.text = CardName (m_DealerRank);
		foreach (TextMeshProUGUI Card in PlayerCardTexts)
			Card.text = "?";
		StakeText.text = UserManager.Instance.FormatCredits (m_GetWinSum ());
		m_CanSelect = true;
	}

	public void HidePanel ()
	{
		m_CanSelect = false;
		StartCoroutine (Hide ());
	}

	public void SelectCard1 ()
	{
		SelectCard (0);
	}

	public void SelectCard2 ()
	{
		SelectCard (1);
	}

	public void SelectCard3 ()
	{
		SelectCard (2);
	}

	public void SelectCard4 ()
	{
		SelectCard (3);
	}

	void SelectCard (int _Index)
	{
		// Only ShowPanel sets this flag, so each deal takes one pick and HidePanel blocks late
		// clicks.
		if (!m_CanSelect)
			return;
		m_CanSelect = false;
		m_OnCardSelected ();
		int Rank = UnityEngine.Random.Range (0, Ranks.Length);
		PlayerCardTexts [_Index].text = CardName (Rank);
		// Example: with a dealer 7 (index 5), ranks 8..A give RR_Won (7 of 13 draws), 2..6 give
		// RR_Lost, and a 7 is a dead heat.
		ERiskResult Result = Rank > m_DealerRank ? ERiskResult.RR_Won : Rank < m_DealerRank ? ERiskResult.RR_Lost : ERiskResult.RR_DeadHeat;
		StartCoroutine (Reveal (Result));
	}

	IEnumerator Reveal (ERiskResult _Result)
	{
		yield return new WaitForSeconds (RevealTime);
		m_OnFinished (_Result);
		// The win is read after the callback, so the stake shows it as the owner left it.
		StakeText.text = UserManager.Instance.FormatCredits (m_GetWinSum ());
	}

	IEnumerator Hide ()
	{
		yield return new WaitForSeconds (HideTime);
		Panel.SetActive (false);
		m_OnHided ();
	}

	static string CardName (int _Rank)
	{
		return Ranks [_Rank] + Suits [UnityEngine.Random.Range (0, Suits.Length)];
	}
}
