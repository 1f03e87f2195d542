/*
 * Holds a serialized list of walk positions and a movement flag for a character object, editable
 * in the Unity inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class RascalCharacterParam : MonoBehaviour
{
  [SerializeField]
  public List<Vector3> m_WalkPoint;
  public bool MoveObjFlag;
}
