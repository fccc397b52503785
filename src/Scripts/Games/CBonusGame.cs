/*
 * Drives the free-spins panel and bonus display through callbacks the slot hands to Init. Init
 * must run before anything else, since it stores those callbacks and hides the panel, HUD and
 * background. ShowPanel sets the text for a start, a retrigger or the end. HidePanel closes the
 * panel after ShowTime, updates the bonus display, and then reports back through the first
 * callback. Subclasses hook StartFreeSpins and FinishFreeSpins.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The free spins: the panel that announces them, a retrigger or their total, closed after ShowTime; the bonus reels,
/// background, music and counters (spins left, win) while they run.
/// </summary>
public class CBonusGame : MonoBehaviour
{
	public GameObject Hud = null;
	public TextMeshProUGUI SpinCountText = null;
	public TextMeshProUGUI WinText = null;
	public GameObject Panel = null;
	public TextMeshProUGUI PanelText = null;
	public float ShowTime = 3.0f;

	Action<bool, bool> m_OnHidedBonusPanel;
	Action<bool> m_SetCurrentReel;
	Func<int> m_GetBonusSpinCount;
	Func<long> m_GetWinSum;
	GameObject m_Background;
	bool m_IsShowing;

	protected void Init (Action<bool, bool> _OnHidedBonusPanel, Action<bool> _SetCurrentReel, Func<int> _GetBonusSpinCount, Func<long> _GetWinSum, GameObject _Background)
	{
		m_OnHidedBonusPanel = _OnHidedBonusPanel;
		m_SetCurrentReel = _SetCurrentReel;
		m_GetBonusSpinCount = _GetBonusSpinCount;
		m_GetWinSum = _GetWinSum;
		m_Background = _Background;
		Panel.SetActive (false);
		Hud.SetActive (false);
		m_Background.SetActive (false);
	}

	public void LoadGame ()
	{
		SetBonusVisible (true);
		SetSpinCountText (m_GetBonusSpinCount ());
		SetWinText (m_GetWinSum ());
	}

	public void ShowPanel (bool _IsBonusGameActive, bool _IsBonusGameFinished = false)
	{
		if (_IsBonusGameFinished)
			PanelText.text = "FEATURE WIN " + UserManager.Instance.FormatCredits (m_GetWinSum ());
		else if (_IsBonusGameActive)
			PanelText.text = "FREE GAMES LEFT " + m_GetBonusSpinCount ();
		else
			PanelText.text = m_GetBonusSpinCount () + " FREE GAMES" + StartFreeSpins ();
		Panel.SetActive (true);
		// m_IsShowing keeps a second call from starting another hide coroutine; the running one
		// still closes the panel after its ShowTime.
		if (!m_IsShowing)
			StartCoroutine (HidePanel (_IsBonusGameActive, _IsBonusGameFinished));
		m_IsShowing = true;
	}

	public void SetSpinCountText (int _SpinCount)
	{
		SpinCountText.text = _SpinCount.ToString ();
	}

	public void SetWinText (long _Win)
	{
		WinText.text = UserManager.Instance.FormatCredits (_Win);
	}

	IEnumerator HidePanel (bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		yield return new WaitForSeconds (ShowTime);
		m_IsShowing = false;
		Panel.SetActive (false);
		// After the end panel, the subclass hook runs before the bonus display is hidden. After
		// the start panel, the display is shown with the win reset to 0. A retrigger panel changes
		// nothing.
		if (_IsBonusGameFinished) {
			FinishFreeSpins ();
			SetBonusVisible (false);
		} else if (!_IsBonusGameActive) {
			SetBonusVisible (true);
			SetSpinCountText (m_GetBonusSpinCount ());
			SetWinText (0);
		}
		// The slot's callback runs last, once the display matches the new state.
		m_OnHidedBonusPanel (_IsBonusGameActive, _IsBonusGameFinished);
	}

	/// <summary>What a slot does as its free spins are won; returns what the panel announces with them.</summary>
	protected virtual string StartFreeSpins ()
	{
		return "";
	}

	protected virtual void FinishFreeSpins ()
	{
	}

	void SetBonusVisible (bool _IsVisible)
	{
		// A slot that passes a null reel switcher keeps its reels as they are.
		if (m_SetCurrentReel != null)
			m_SetCurrentReel (_IsVisible);
		m_Background.SetActive (_IsVisible);
		Hud.SetActive (_IsVisible);
		// The background must carry an AudioSource, which plays while the bonus is visible and
		// stops when it is hidden.
		AudioSource Music = m_Background.GetComponent<AudioSource> ();
		if (_IsVisible)
			Music.Play ();
		else
			Music.Stop ();
	}
}
