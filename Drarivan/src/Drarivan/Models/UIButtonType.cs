/*
 * Codes follow declaration order from NONE = 0, so inserting a member shifts later codes.
 */
namespace Drarivan.Models
{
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
}
