using UnityEngine;

public class BalloonAnimationManager : MonoBehaviour
{
}
