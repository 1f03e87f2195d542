using UnityEngine;

public class WaterParkFountainAnimation : MonoBehaviour
{
}
