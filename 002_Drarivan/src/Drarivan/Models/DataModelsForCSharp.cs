namespace Drarivan.Models
{
	/// <summary>
	/// Numeric values are fixed explicitly, so reordering members keeps the codes the same.
	/// </summary>
	public enum RewardType
	{
		NONE = 0,
		ITEM = 1,
		TRAVELNYACOLOR = 2,
	}

	public enum UIButtonType
	{
		NONE = 0,
		EXCHANGE,
		CATCOIN,
		SHUTTER,
		PRESENT,
		POINT,
		EXPERIENCE,
		RUBY,
		MONEY,
		SHOP,
		ORDER,
		SCOREEVENT,
		UPGRADEEVENT,
		CATCOUNT,
		SPECIALPOINT,
	}

	public enum MissionCategory
	{
		NONE = 0,
		DEFAULT = 1,
		EVENT = 2,
		DAILY = 3,
		SOCIAL = 4,
	}
}
