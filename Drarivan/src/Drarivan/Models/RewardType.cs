/*
 * Kinds of reward: none, an item, or a traveler color.
 */
namespace Drarivan.Models
{
	public enum RewardType
	{
		NONE = 0,
		ITEM = 1,
		TRAVELNYACOLOR = 2,
	}
}
