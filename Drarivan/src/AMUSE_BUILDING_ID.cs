/// <summary>
/// Identifies amusement buildings, with zero meaning none and one the accessory shop.
/// </summary>
public enum AMUSE_BUILDING_ID {
	NONE = 0,
	ACCESSORYSHOP = 1,
}
