using UnityEngine;

public class MissionObject : MonoBehaviour
{
}
