using UnityEngine;

public class BuildingCoverAnimationManager : MonoBehaviour
{
}
