using Xunit;

/// <summary>Flaming Fruit's own: three scatters start free spins only where the scene sets IsScatterSupported; wilds alone pay double.</summary>
public class FlamingFruitTests : SlotPlay
{
	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void ThreeScattersStartFreeSpinsOnlyWithIsScatterSupported (bool _IsScatterSupported)
	{
		Open ("FlamingFruit", "ST_SCATTER", "ST_SCATTER", "ST_SCATTER");
		((CSlotMachineFlamingFruit)m_Slot).IsScatterSupported = _IsScatterSupported;
		Run ("click StartSpin", "wait 7");
		Assert.True (Win > 0);
		Run ("wait 8");
		Assert.Equal (_IsScatterSupported, IsBonusGame);
		Assert.Equal (_IsScatterSupported, Active ("BonusGame.Panel"));
	}

	[Fact]
	public void ALineOfWildsAlonePaysDouble ()
	{
		Open ("FlamingFruit", "ST_WILD", "ST_WILD", "ST_WILD", "ST_WILD", "ST_WILD");
		Run ("click StartSpin", "wait 4");
		// 3000, doubled for wilds alone, on each of ten lines at bet 1.
		Assert.Equal (3000 * 2 * 10, Win);
	}
}
