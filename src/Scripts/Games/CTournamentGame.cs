using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;

/// <summary>
/// A tournament round in the slot: the spins and time left, the score; when the time is out it asks the slot to
/// finish (the slot waits while reels spin, wins show or a bonus game runs). Progress goes to UserManager's
/// current tournament.
/// </summary>
public class CTournamentGame : MonoBehaviour
{
	public GameObject TournamentUI = null;
	public TextMeshProUGUI ScoreText = null;
	public TextMeshProUGUI SpinCountText = null;
	public TextMeshProUGUI TimeText = null;
	public TextMeshProUGUI WinText = null;

	CSlotMachineBase m_Slot;
	string m_ID;
	int m_Score;
	int m_SpinCount;
	float m_TimeLeft;
	bool m_IsStarted;
	bool m_IsOver;
	bool m_IsHiddenForBonusGame;

	public void LoadPlayerStates (string _ID, int _Score, int _SpinCount, int _TimeLeft)
	{
		m_ID = _ID;
		m_Score = _Score;
		m_SpinCount = _SpinCount;
		m_TimeLeft = _TimeLeft;
	}

	public void Init (CSlotMachineBase _Slot)
	{
		m_Slot = _Slot;
		TournamentUI.SetActive (false);
	}

	public void StartGame ()
	{
		m_IsStarted = true;
		TournamentUI.SetActive (true);
		UpdateTexts ();
	}

	public void Spin ()
	{
		m_SpinCount--;
		UpdateTexts ();
	}

	public void SetWin (long _Win)
	{
		WinText.text = UserManager.Instance.FormatCredits (_Win);
	}

	public void AddScore (long _Score)
	{
		m_Score += (int)_Score;
		UpdateTexts ();
	}

	public bool CanContinueGame ()
	{
		return m_SpinCount > 0 && m_TimeLeft > 0.0f;
	}

	public void GameOver ()
	{
		m_IsOver = true;
		ObscuredPrefs.SetBool ("IsTournamentActive", false);
		ObscuredPrefs.Save ();
	}

	public int GetScore ()
	{
		return m_Score;
	}

	/// <summary>Hides or shows the tournament's texts; hidden for a bonus game, they come back when it ends.</summary>
	public void SetUIVisible (bool _IsVisible, bool _IsForBonusGame)
	{
		TournamentUI.SetActive (_IsVisible);
		m_IsHiddenForBonusGame = !_IsVisible && _IsForBonusGame;
	}

	public void SavePlayerStates (long _WinSum, bool _IsBonusGameActive, int _BonusIconType, int _BonusSpinCount)
	{
		UserManager.Instance.SetCurrentTournament (new CCurrentTournamentData (m_ID, UserManager.Instance.GetCurrentTournamentType (), UserManager.Instance.GetCurrentTournamentBet (), m_SpinCount, (int)m_TimeLeft, m_Score, (int)_WinSum, _IsBonusGameActive, _BonusIconType, _BonusSpinCount));
	}

	void Update ()
	{
		if (!m_IsStarted || m_IsOver)
			return;
		if (m_IsHiddenForBonusGame && !m_Slot.IsBonusGameActive ())
			SetUIVisible (true, false);
		if (m_TimeLeft > 0.0f) {
			m_TimeLeft -= Time.deltaTime;
			UpdateTexts ();
			return;
		}
		m_Slot.OnTournamentTimeFinushed ();
	}

	void UpdateTexts ()
	{
		ScoreText.text = m_Score.ToString ();
		SpinCountText.text = m_SpinCount.ToString ();
		TimeText.text = ((int)System.Math.Ceiling (m_TimeLeft)).ToString ();
	}
}
