/*
 * Sets out what every slot machine supplies to the shared scripts: a grid of 5 reels by 3 rows,
 * cell positions, label offsets, exits and saving.
 */
using UnityEngine;

public abstract class CSlotMachineBase : MonoBehaviour
{
	public const int ReelsCount = 5;
	public const int SymbolsCount = 3;
	public const string AntiCheatCryptoKey = "SlotMachineCasino";
	public const float DisplayAspect = 16.0f / 9.0f;

	public abstract bool IsBonusGameActive ();

	public abstract void ExitToLobby ();

	public abstract void ExitToFreeCredits ();

	public abstract void ExitToTournaments ();

	/// <summary>
	/// Takes a (reel, row) cell, as CPayLine passes it, and CPayLine uses only the y it gives.
	/// </summary>
	public abstract Vector2 CoordToPos (Vector2 _Coord);

	public abstract float GetLeftLabelPositionYOffset (int _SymbolIndex);

	public abstract float GetRightLabelPositionYOffset (int _SymbolIndex);

	public abstract void SavePlayerStates ();

	public abstract void OnTournamentTimeFinushed ();
}
