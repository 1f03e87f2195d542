using UnityEngine;

public class SkiLift : MonoBehaviour
{
}
