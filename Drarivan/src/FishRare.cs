/// <summary>
/// 釣れた魚のレア度
/// </summary>
using UnityEngine;

/// <summary>
/// Lower values are rarer, so SS at 0 sorts first.
/// </summary>
public enum FishRare
{
	SS = 0,
	S  = 1,
	A  = 2,
	B  = 3,
	C  = 4,
	D  = 5,
	E  = 6,
}
