using UnityEngine;

/// <summary>
/// Where a cat riding a decoration part is placed: position, rotation (degrees) and, when set, the direction it faces
/// (CharacterStateBase.SetTransform).
/// </summary>
public class CharaTransform
{
	public Vector3 position;
	public float rotate;
	public Character.DIRECTION? direction;
}
