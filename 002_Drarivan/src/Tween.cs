using UnityEngine;

public class Tween : MonoBehaviour
{
}
