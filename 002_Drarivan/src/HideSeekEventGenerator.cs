using UnityEngine;

public class HideSeekEventGenerator : MonoBehaviour
{
}
