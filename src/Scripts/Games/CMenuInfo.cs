using TMPro;
using UnityEngine;

/// <summary>
/// The info window (its object is active while it is open) with the pay table, and the game-over and
/// tournament-over menus, whose buttons leave the slot.
/// </summary>
public class CMenuInfo : MonoBehaviour
{
	public CPayTableInfo PayTableInfo = null;
	public GameObject GameOverMenu = null;
	public GameObject TournamentOverMenu = null;
	public TextMeshProUGUI TournamentScoreText = null;

	CSlotMachineBase m_Slot;

	public void Init (CSlotMachineBase _Slot)
	{
		m_Slot = _Slot;
	}

	public CPayTableInfo GetPayTableInfo ()
	{
		return PayTableInfo;
	}

	public void ShowInfoMenu ()
	{
		gameObject.SetActive (true);
	}

	public void OnCloseButtonClick ()
	{
		gameObject.SetActive (false);
	}

	public void ShowGameOverMenu ()
	{
		GameOverMenu.SetActive (true);
	}

	public void ShowTournamentOverMenu (int _Score)
	{
		TournamentScoreText.text = _Score.ToString ();
		TournamentOverMenu.SetActive (true);
	}

	public void OnLobbyButtonClick ()
	{
		m_Slot.ExitToLobby ();
	}

	public void OnFreeCreditsButtonClick ()
	{
		m_Slot.ExitToFreeCredits ();
	}

	public void OnTournamentsButtonClick ()
	{
		m_Slot.ExitToTournaments ();
	}
}
