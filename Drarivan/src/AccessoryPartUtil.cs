/*
 * Tests AccessoryPart flag combinations and picks one representative part from them.
 */
using UnityEngine;

public static class AccessoryPartUtil
{
	/// <summary>
	/// Priority is HEAD, EYE, MOUTH, BODYUP, BODYDOWN: EYE combined with BODYUP yields EYE; NONE
	/// when none of the five flags is fully set.
	/// </summary>
	public static AccessoryPart GetMainPart(AccessoryPart parts) {
		return parts switch {
			_ when IsHeadContain(parts)     => AccessoryPart.HEAD,
			_ when IsEyeContain(parts)      => AccessoryPart.EYE,
			_ when IsMouthContain(parts)    => AccessoryPart.MOUTH,
			_ when IsBodyUpContain(parts)   => AccessoryPart.BODYUP,
			_ when IsBodyDownContain(parts) => AccessoryPart.BODYDOWN,
			_ => AccessoryPart.NONE,
		};
	}

	/// <summary>
	/// True only when every bit of HEAD is present in part; the other four checks follow the same
	/// rule.
	/// </summary>
	public static bool IsHeadContain(AccessoryPart part) {
		return (part & AccessoryPart.HEAD) == AccessoryPart.HEAD;
	}

	public static bool IsEyeContain(AccessoryPart part) {
		return (part & AccessoryPart.EYE) == AccessoryPart.EYE;
	}

	public static bool IsMouthContain(AccessoryPart part) {
		return (part & AccessoryPart.MOUTH) == AccessoryPart.MOUTH;
	}

	public static bool IsBodyUpContain(AccessoryPart part) {
		return (part & AccessoryPart.BODYUP) == AccessoryPart.BODYUP;
	}

	public static bool IsBodyDownContain(AccessoryPart part) {
		return (part & AccessoryPart.BODYDOWN) == AccessoryPart.BODYDOWN;
	}
}
