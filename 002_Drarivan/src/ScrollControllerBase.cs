using UnityEngine;

public class ScrollControllerBase : MonoBehaviour
{
}
