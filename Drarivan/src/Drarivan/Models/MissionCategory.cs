/*
 * Mission category codes, each fixed explicitly; NONE is 0.
 */
namespace Drarivan.Models
{
	public enum MissionCategory
	{
		NONE = 0,
		DEFAULT = 1,
		EVENT = 2,
		DAILY = 3,
		SOCIAL = 4,
	}
}
