/*
 * Enumerates six action kinds: a tree repair, four cheer kinds and setting a sign.
 */
namespace Drarivan.Models
{
	public enum UserTravelerActionTypeModel
	{
		REPAIR_TREE,
		CHEER_ROD,
		CHEER_LURE,
		CHEER_SHOVEL,
		CHEER_BOAT,
		SET_SIGN,
	}
}
