/// <summary>
/// Pairs side-length constants with cell-count constants; each PLANE value equals its SIDE value
/// squared, e.g. SIDE_NINE 3 gives PLANE_NINE 9.
/// </summary>
public static class DiamondSize {

	public const int SIDE_ONE			= 1;
	public const int SIDE_FOUR			= 2;
	public const int SIDE_NINE			= 3;
	public const int SIDE_SIXTEEN		= 4;
	public const int SIDE_TWENTYFIVE	= 5;

	public const int PLANE_ONE			= 1;
	public const int PLANE_FOUR			= 4;
	public const int PLANE_NINE			= 9;
	public const int PLANE_SIXTEEN		= 16;
	public const int PLANE_TWENTYFIVE	= 25;

}
