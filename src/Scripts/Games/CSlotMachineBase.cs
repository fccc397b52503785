using UnityEngine;

public abstract class CSlotMachineBase : MonoBehaviour
{
	public const int ReelsCount = 5;
	public const int SymbolsCount = 3;
	public const string AntiCheatCryptoKey = "SlotMachineCasino";
	public const float DisplayAspect = 16.0f / 9.0f;
}
