using UnityEngine;

public class ButterflyAnimationManager : MonoBehaviour
{
}
