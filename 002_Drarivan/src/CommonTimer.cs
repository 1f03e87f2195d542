using UnityEngine;

public class CommonTimer : MonoBehaviour
{
}
