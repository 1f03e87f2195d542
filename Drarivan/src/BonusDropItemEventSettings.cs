/// <summary>
/// Holds one shared minimum level, set to 10.
/// </summary>
public static class BonusDropItemEventSettings
{
	public static readonly int MIN_LEVEL = 10;
}
