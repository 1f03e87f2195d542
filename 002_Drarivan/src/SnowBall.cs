using UnityEngine;

public class SnowBall : MonoBehaviour
{
}
