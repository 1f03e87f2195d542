/*
 * An empty Unity component; attached to a GameObject, it adds no behavior of its own.
 */
using UnityEngine;

public class OrderShopMukkuManager : MonoBehaviour
{
}
