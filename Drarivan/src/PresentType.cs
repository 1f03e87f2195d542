/*
 * Five present kinds, from NONE at 0 to DECOPARTS at 4.
 */
using UnityEngine;

public enum PresentType
{
	NONE,
	COIN,
	RUBY,
	MINERAL,
	DECOPARTS,
}
