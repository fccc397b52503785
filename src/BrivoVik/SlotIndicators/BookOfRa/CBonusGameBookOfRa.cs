public class CBonusGameBookOfRa : CBonusGame
{
	CSlotMachineBookOfRa m_Slot;

	public void Init (CSlotMachineBookOfRa _Slot)
	{
		m_Slot = _Slot;
		Init (_Slot.OnHidedBonusPanel, _Slot.SetCurrentReel, _Slot.GetBonusSpinCount, _Slot.GetWinSum, _Slot.BonusBackgroundGroup);
	}

	protected override string StartFreeSpins ()
	{
		m_Slot.SetBonusIconType (PickExpandingSymbol (ESymbolTypeBookOfRa.ST_WILD));
		m_Slot.LoadSymbolInBonusReel ();
		return " " + m_Slot.GetBonusIconType ();
	}

	protected override void FinishFreeSpins ()
	{
		m_Slot.RestoreSymbolInBonusReel ();
	}
}
