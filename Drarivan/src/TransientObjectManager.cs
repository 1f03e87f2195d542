using UnityEngine;

/// <summary>
/// An object that stands on the map for a while (mole, hide-and-seek box) and takes itself away.
/// </summary>
public abstract class TransientObjectManager : MonoBehaviour
{
	public abstract void DestoryObject();
}
