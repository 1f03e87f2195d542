using UnityEngine;

/// <summary>
/// Depth (local z) of the layers drawn on a cat: accessories by their z index and option parts by their order index.
/// A larger index lies nearer the camera (smaller z); the accessory layers lie in front of the option parts.
/// </summary>
public class CharacterLayer
{
	private const float ACCESSORY_Z_STEP = -0.01f;	// アクセサリー1段ごとのZ
	private const float OPTION_Z_STEP = -0.001f;	// オプション1段ごとのZ

	/// <summary>
	/// z of accessory layer zIndex; a negative index (no layer) stays at 0.
	/// </summary>
	public static float TryGetAccessoryZValue(int zIndex)
	{
		if (zIndex < 0)
		{
			return 0f;
		}
		return (zIndex + 1) * ACCESSORY_Z_STEP;
	}

	public float GetOptionZValue(int optionOrderIndex)
	{
		return Mathf.Max(optionOrderIndex, 0) * OPTION_Z_STEP;
	}
}
