/// <summary>
/// Free spins that keep the slot so that, once the end panel closes, it restores wild-covered
/// symbols and clears its wild copies.
/// </summary>
public class CBonusGameSlot13 : CBonusGame
{
	CSlotMachineSlot13 m_Slot;

	public void Init (CSlotMachineSlot13 _Slot)
	{
		m_Slot = _Slot;
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup);
	}

	protected override void FinishFreeSpins ()
	{
		m_Slot.RestoreWildTypeInSymbols ();
		m_Slot.ClearWildCopyList (true);
	}
}
