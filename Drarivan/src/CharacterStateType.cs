/*
 * Declares three character states, implicitly numbered zero to two.
 */
using UnityEngine;

public enum CharacterStateType 
{
	/// <summary>
	/// Zero, so also the default value.
	/// </summary>
	Free,
	Work,
	Play,
}
