using UnityEngine;

public class CatBalloonAnimationManager : MonoBehaviour
{
}
