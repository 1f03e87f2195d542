using UnityEngine;

/// <summary>
/// Body colour ids of travellers, in the order of TravelerController's default colour table (Yellow 0 .. AJani2017Green 11).
/// </summary>
public enum TravelerCharacterColorType
{
	Yellow,
	Blue,
	White,
	CocoBrown,
	Pink,
	GoldYellow,
	NavyBlue,
	Mint,
	Red,
	ShadowBlue,
	AJani2017Blue,
	AJani2017Green,
}
