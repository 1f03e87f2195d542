using UnityEngine;

public class Fireworks : MonoBehaviour
{
}
