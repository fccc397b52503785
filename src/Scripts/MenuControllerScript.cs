/*
 * When the scene starts, hands the menu to its update controller and then has it check the
 * version.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuControllerScript : MonoBehaviour
{
	public Button SlotsButton;
	public Button LeaderboardButton;
	public Button TournamentsHistoryButton;

	public UpdateControllerScript UpdateController;

	void Start ()
	{
		UpdateController.InitUpdateController (this);
		UpdateController.CheckVersion ();
	}
}
