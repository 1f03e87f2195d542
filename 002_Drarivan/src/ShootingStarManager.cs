using UnityEngine;

public class ShootingStarManager : MonoBehaviour
{
}
