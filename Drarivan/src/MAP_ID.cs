/// <summary>
/// Integer codes for map grid object and tile types, with predicates classifying which codes block
/// entry or count as system grids.
/// </summary>
public static class MAP_ID
{
	public const int NONE = -1;

	public const int UNDEVELOPED = -1000;

	public const int CATHOUSE = -1001;

	public const int CATWALK = -1002;

	public const int BRIDGE = -1003;

	public const int RESERVE_REMOVED = -1004;

	public const int NOT_GRID = -1005;

	public const int CAT_PARK = -1006;

	public const int NONE_TILE = -1;

	public const int NOT_TILE_GRID = -1100;

	public static bool IsKeepOut(int objectType)
	{
		// Covers all seven codes from -1000 to -1006; NONE and NOT_TILE_GRID are excluded.
		return objectType == UNDEVELOPED || objectType == CATHOUSE || objectType == CATWALK || objectType == CAT_PARK || objectType == BRIDGE || objectType == RESERVE_REMOVED || objectType == NOT_GRID;
	}

	public static bool IsSystemGrid(int objectType)
	{
		return IsKeepOut(objectType) || objectType == 411;
	}
}
